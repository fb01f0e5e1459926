/*
 * Loads every row of the Jgongshi table from SQLite into a lazily cached DataSet and treats each
 * row as a pricing template. Lookups pick a template by name or by jnumber, and fall back to a
 * default row when nothing matches. calcResultX takes a template, a source price and a weight. It
 * computes a shipping cost from the template's jyunfeigs rules and a final price from its jjiagegs
 * formula. Both formulas are run as JavaScript once their Chinese placeholders have been replaced
 * with numbers. reCalcPrice applies this to a product row, and the calculations lock on the shared
 * DataSet.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using System.Data;
using System.Data.SQLite;
using MSScriptControl;

namespace DownImg
{
    public class JJmod
    {

        /// <summary>
        /// Cached template data; stays null until ds is first read or jmRefresh runs.
        /// </summary>
        private static DataSet _ds = null;
        public JJmod() { }

        public static DataRow cdr = null;
        public static DataRow ddr = null;


        /// <summary>
        /// Loads the data lazily on first access, so every lookup below reads the same cached
        /// DataSet until jmRefresh or the setter replaces it.
        /// </summary>
        public static DataSet ds
        {
            get { if (_ds == null) _ds = jmfilldata(); return _ds; }
            set { _ds = value; }
        }


        /// <summary>
        /// Reloads from the database so that template edits become visible to later lookups and
        /// price calculations.
        /// </summary>
        public static void jmRefresh()
        {
            _ds = jmfilldata();
        }


        /// <summary>
        /// Returns a single table with every column of Jgongshi; the rest of the class reads it
        /// only as Tables[0].
        /// </summary>
        public static DataSet jmfilldata()
        {
            string strSQL = "select * from Jgongshi";
            return SQLiteHelper.ExecuteDataSet(SQLiteHelper.CreateCommand(strSQL, new SQLiteParameter[0]));
        }

        /// <summary>
        /// Returns the first row flagged jisdefault "1" or named 系统预置 (system preset), in table
        /// order. If neither exists it returns row 0, so the table must have at least one row.
        /// </summary>
        public static DataRow getDefaultDR()
        {
            foreach(DataRow dr in ds.Tables[0].Rows)
            {
                if (dr["jisdefault"].ToString() == "1" || dr["jname"].ToString() == "系统预置")
                {
                    return dr;
                }
            }

            return ds.Tables[0].Rows[0];
        }

        /// <summary>
        /// Exact, case-sensitive match on jname; returns the first match, or null so that callers
        /// can fall back to the default.
        /// </summary>
        public static DataRow getCurrentDrByName(string _jname)
        {
            foreach (DataRow dr in ds.Tables[0].Rows)
            {
                if (dr["jname"].ToString() == _jname)
                {
                    return dr;
                }
            }

     
            return null;
        }

        /// <summary>
        /// Matches jnumber against the given string form of the ID; returns null when no row
        /// matches.
        /// </summary>
        public static DataRow getCurrentDrByID(string _id)
        {
            foreach (DataRow dr in ds.Tables[0].Rows)
            {
                if (dr["jnumber"].ToString() == _id)
                {
                    return dr;
                }
            }


            return null;
        }

        /// <summary>
        /// Never returns null when the table is non-empty: a blank or whitespace name, or a name
        /// with no matching row, resolves to getDefaultDR.
        /// </summary>
        public static DataRow getCanuseJjmodData(string _jname)
        {
            if (_jname == null || _jname.Trim() == "")
            {
                return getDefaultDR();
            }
            else
            {
                DataRow dr = getCurrentDrByName(_jname);
                if (dr == null) dr = getDefaultDR();
                return dr;
            }
        }

        /// <summary>
        /// Maps jnumber to a display name and adds "(默认模板)" (default template) to rows flagged
        /// jisdefault "1". A duplicate jnumber makes Dictionary.Add throw.
        /// </summary>
        public static Dictionary<string, string> getAllIdAndName()
        {
            Dictionary<string, string> re = new Dictionary<string, string>();
            foreach (DataRow dr in ds.Tables[0].Rows)
            {
                if (dr["jisdefault"].ToString() == "1")
                {
                    re.Add(dr["jnumber"].ToString(), dr["jname"].ToString() + "(默认模板)");
                }
                else
                { 
                    re.Add(dr["jnumber"].ToString(), dr["jname"].ToString());
                }
            }

            return re;
        }


        public static string[] getJmName()
        {
            List<string> _jmNameList = new List<string>();
            foreach (DataRow dr in ds.Tables[0].Rows)
            {
                _jmNameList.Add(dr["jname"].ToString());
            }

            return _jmNameList.ToArray();
        }

        /// <summary>
        /// Chooses the price input by the product's source: for "1688" the original price plus the
        /// package weight, for "SMT" the pchenbenjia column with weight "0". Each of the seven
        /// strings from calcResultX is turned into an int. Any other source, a null template or a
        /// failed calculation gives null.
        /// </summary>
        public static int[] reCalcPrice(DataRow cjmDR,DataRow _drx)
        {
            if (cjmDR == null) return null;
            // Locks on the cached DataSet, which calcResultX also locks on, so calculations are
            // serialized; the lock is re-entrant on the same thread.
            lock (ds)
            {

                if (_drx["pfromtype"].ToString() == "1688")
                {
                    string[] _temp1 = calcResultX(cjmDR, _drx["porigprice"].ToString(), _drx["lazadapackageweight"].ToString(), "1688");
                    if (_temp1 == null) { return null; }
                    return new int[] { Convert.ToInt32(_temp1[0]), Convert.ToInt32(_temp1[1]), Convert.ToInt32(_temp1[2]), Convert.ToInt32(_temp1[3]), Convert.ToInt32(_temp1[4]), Convert.ToInt32(_temp1[5]), Convert.ToInt32(_temp1[6]) };
                }
                else if (_drx["pfromtype"].ToString().Trim() == "SMT")
                {
                    string[] _temp1 = calcResultX(cjmDR, _drx["pchenbenjia"].ToString(), "0", "SMT");
                    if (_temp1 == null) { return null; }
                    return new int[] { Convert.ToInt32(_temp1[0]), Convert.ToInt32(_temp1[1]), Convert.ToInt32(_temp1[2]), Convert.ToInt32(_temp1[3]), Convert.ToInt32(_temp1[4]), Convert.ToInt32(_temp1[5]), Convert.ToInt32(_temp1[6]) };
                }
                return null;
            }
        }

        /// <summary>
        /// Looks the template up by name; an unknown name yields a null row, which makes the
        /// overload below return null.
        /// </summary>
        public static string[] calcResultX(string _jmname, string _origPrice, string _weight,string _type)
        {
            DataRow cjmdr = getCurrentDrByName(_jmname);
            return calcResultX(cjmdr, _origPrice, _weight, _type);
        }

        //价格再次过度 因为图片 需要在 文字价格基础上 上浮 55% 此函数 用于再次计算
        public static string[] calcResultX(DataRow _cjmDR, string _origPrice, string _weight, string _type)
        {
            // A null template gives null. The result has seven slots and only indices 0 (final
            // price), 3 (MSRP) and 6 (image price) are filled; the others stay "0".
            if (_cjmDR == null) return null;
            string[] re = new string[]{"0","0","0","0","0","0","0"};
            lock (ds)
            {
                try
                {
                    // Both branches return null when freight or price comes out below 0.5. Since
                    // the evaluators return 0 on any failure, a bad formula surfaces here as null.
                    if (_type == "1688")
                    {
                        double _pPrice = Convert.ToDouble(_origPrice);
                        double _weightx = Convert.ToDouble(_weight);


                        double _cj_gj_yunfei = expressCalcGjyunfei(_cjmDR["jyunfeigs"].ToString(), _weight);
                        if (_cj_gj_yunfei < 0.5) return null;
                        // Freight is passed in formatted "#.#", one decimal place, so the price
                        // formula sees the rounded value. For example 12.34 becomes "12.3".
                        double _last_jiage = expressCalcJiage(_cjmDR["jjiagegs"].ToString(), _origPrice, _cj_gj_yunfei.ToString("#.#"), _cjmDR["jliyunbi"].ToString(), _weight);
                        if (_last_jiage < 0.5) return null;

                        // Example: final price 100 and jliyunbi 1.2 give 100 × 1.55 × 1.2 = 186.
                        re[6] = (_last_jiage * 1.55 * Convert.ToDouble(_cjmDR["jliyunbi"].ToString())).ToString("#");

                        // jMSRPtype "2" adds a fixed amount to the price; any other value
                        // multiplies it by jMSRPjiajabi. For example 100 with jiajabi 1.5 gives
                        // "150".
                        if(_cjmDR["jMSRPtype"].ToString() == "2")
                        {
                             re[3] = (_last_jiage + Convert.ToDouble(_cjmDR["jMSRPjiajashou"].ToString())).ToString("#");
                        }
                        else
                        {
                            re[3] = (_last_jiage * Convert.ToDouble(_cjmDR["jMSRPjiajabi"].ToString())).ToString("#");
                        }

                        re[0] = (_last_jiage).ToString("#");
                        return re;
                    }
                    else if (_type == "SMT")
                    {
                        double _pPrice = Convert.ToDouble(_origPrice);
                        // SMT prices below 0.1 are rejected before the formula runs; freight and
                        // weight are both fed as "0".
                        if (_pPrice < 0.1) return null;
                        double _last_jiage = expressCalcJiage(_cjmDR["jjiagegs"].ToString(), _origPrice, "0", _cjmDR["jliyunbi"].ToString(), "0");
                        if (_last_jiage < 0.5) return null;


                        re[6] = (_last_jiage * 1.55 * Convert.ToDouble(_cjmDR["jliyunbi"].ToString())).ToString("#");


                        
                        if (_cjmDR["jMSRPtype"].ToString() == "2")
                        {
                            re[3] = (_last_jiage + Convert.ToDouble(_cjmDR["jMSRPjiajashou"].ToString())).ToString("#");
                        }
                        else
                        {
                            re[3] = (_last_jiage * Convert.ToDouble(_cjmDR["jMSRPjiajabi"].ToString())).ToString("#");
                        }


                        re[0] = (_last_jiage).ToString("#");
                        return re;
                    }
                }
                catch
                {

                }

                return null;
            }
        }


        /// <summary>
        /// Returns 0 when the weight cannot be parsed, the rules are empty, no range matches, or an
        /// exception occurs. Otherwise it returns the value of the first matching rule.
        /// </summary>
        public static double expressCalcGjyunfei(string _express, string _weight)
        {
            double _weight2 = -1;
            if (double.TryParse(_weight, out _weight2))
            {
                try
                {
                    // Normalizes full-width commas and parentheses to ASCII so that the rule regex
                    // can match input typed with a Chinese keyboard.
                    _express = _express.Replace(" ", "").Replace("，", ",").Replace("（", "(").Replace("）", ")");
                    if (_express == "") return 0;

                    // Each line has the form {low,high}{formula}. Example: "{0,0.5}{重量*20+10}"
                    // with weight "0.3" matches because 0 ≤ 0.3 < 0.5. The formula becomes
                    // "0.3*20+10", which evaluates to 16.
                    Regex regularx = new Regex(@"\{(?<lowp>\d.*?),(?<highp>\d.*?)\}\{(?<onegs>.+?)\}", RegexOptions.Compiled);
                    string[] jssx = _express.Split(new char[] { '\n' }, StringSplitOptions.RemoveEmptyEntries);
                    foreach (string one in jssx)
                    {
                        Match mx = regularx.Match(one);
                        if (mx.Success)
                        {
                            double _lowp = -1;
                            double _highp = -1;
                            if (double.TryParse(mx.Groups["lowp"].Value.Trim(), out _lowp) && double.TryParse(mx.Groups["highp"].Value.Trim(), out _highp))
                            {
                                // The range is half-open, so a weight equal to high falls through
                                // to the next line. Lines are checked in order and the first hit
                                // wins.
                                if (_weight2 >= _lowp && _weight2 < _highp)
                                {
                                    return expressCalcJiage(mx.Groups["onegs"].Value.Trim(), "0", "0", "0", _weight);
                                }
                            }
                        }
                    }

                }
                catch
                {
                    return 0;
                }
            }
            return 0;
        }




        /// <summary>
        /// Placeholders: 重量 is weight, 采购成本 is purchase cost, 国际运费 is international freight and 利润率
        /// is profit rate. Each is replaced textually by the given string, and the result is
        /// evaluated as JavaScript. Any failure returns 0.
        /// </summary>
        public static double expressCalcJiage(string _express, string _jinhoujia, string _goujiyufei, string _liyunli, string _weight)
        {
            try
            {
                // Commas are removed outright, so a thousands separator such as "1,200" becomes
                // 1200.
                _express = _express.Replace(" ", "").Replace(",", "").Replace("（", "(").Replace("）", ")");
                if (_express == "") return 0;


                // The first pass keeps digits, operators and the individual characters of the
                // placeholder words. Inside the brackets, ")-/" is a range, which also keeps ",",
                // "-" and ".". Characters of the words left on their own survive this pass.
                Regex regulara = new Regex(@"[^0-9\.\*\+\(\)-/采购成本国际运费利润率重量]+");
                _express = regulara.Replace(_express, "");
                _express = _express.Replace("重量", _weight).Replace("采购成本", _jinhoujia).Replace("国际运费", _goujiyufei).Replace("利润率", _liyunli);

                // After substitution, this second pass removes every remaining non-numeric,
                // non-operator character, including stray placeholder characters, before Eval.
                Regex regular = new Regex(@"[^0-9\.\*\+\(\)-/]+");
                _express = regular.Replace(_express, "");
                ScriptControl sa = new ScriptControl { Language = "JavaScript" };
                // A new ScriptControl is created per call; the Eval result is converted through
                // its string form.
                return Convert.ToDouble(sa.Eval(_express).ToString());
            }
            catch
            {
                return 0;
            }
        }


        /// <summary>
        /// Works like expressCalcJiage with a different placeholder set: 进货价 (purchase price), 利润
        /// (profit) and 重量 (weight).
        /// </summary>
        public static double expressCalc(string _express, string _price, string _profit,string _weight)
        {
            try
            {
                _express = _express.Replace(" ", "").Replace(",", "").Replace("（", "(").Replace("）", ")");
                if (_express == "") return 0;


                Regex regulara = new Regex(@"[^0-9\.\*\+\(\)-/进货价利润重量]+");
                _express = regulara.Replace(_express, "");
                // 进货价 and 利润 share no characters, so the order of these replacements does not
                // affect the result.
                _express = _express.Replace("进货价", _price).Replace("利润",_profit).Replace("重量",_weight);

                Regex regular = new Regex(@"[^0-9\.\*\+\(\)-/]+");
                _express = regular.Replace(_express, "");
                ScriptControl sa = new ScriptControl { Language = "JavaScript" };
                return Convert.ToDouble(sa.Eval(_express).ToString());
            }
            catch
            {
                return 0;
            }
        }

    }
}
