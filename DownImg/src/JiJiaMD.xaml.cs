/*
 * Edits the rows of the Jgongshi table, one per template. Each row holds a tiered shipping
 * formula, a price formula, a SKU prefix, stock, package size and list-price settings. The
 * constructor copies the first table of JJmod.ds into cDTB and builds one clickable label per row.
 * Clicking a label highlights it and loads that row into the editors through displayData. Create,
 * save and delete each run SQL through SQLiteHelper and change cDTB and the labels only after that
 * call succeeds. Formulas are evaluated with sample inputs through JJmod.expressCalcJiage, where a
 * result at or below zero counts as an error, and they are normalised before saving.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Text.RegularExpressions;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media;

namespace DownImg
{
    public partial class JiJiaMD : Window
    {
        /// <summary>
        /// Local copy of the template rows. Every lookup in this window filters it by jname, so the
        /// name acts as the key and must be unique; button3_Click checks that against the database
        /// before inserting. It starts as an empty table and stays empty if the constructor returns
        /// early.
        /// </summary>
        private DataTable cDTB = new DataTable();
        public JiJiaMD()
        {
            InitializeComponent();
            // Without loaded data the window still opens, but with no template labels. cDTB then
            // keeps the empty table from its initializer, and the header label is left unchanged.
            if (JJmod.ds == null)
            {
                return;
            }
            label.Content = AppConfigConst.GetAppCurrCH + "ⓘ";
            // DataTable is a reference type, so this shares the table held in JJmod.ds. Rows
            // added, edited or removed in this window are therefore also seen through JJmod.ds.
            cDTB = JJmod.ds.Tables[0];
            // Must run after cDTB is assigned, because the label list is built from its rows.
            addJjmod();
        }

        //界面载入时调用
        private void addJjmod()
        {
            // Builds one label per row, in table order. The label text is the template name, which
            // the click handler later uses to find the row again.
            if (cDTB.Rows.Count > 0)
            {
                for (int j = 0; j < cDTB.Rows.Count; j++)
                {
                    Label oneLabel = new Label();
                    oneLabel.Content = cDTB.Rows[j]["jname"].ToString() ;
                    oneLabel.Style = Resources["LableMouseOver"] as Style;
                    // Every template label, whether built here or by button3_Click, shares this
                    // handler, which resolves the row from the label's text.
                    oneLabel.MouseLeftButtonDown +=new MouseButtonEventHandler(oneLabel_MouseLeftButtonDown);
                    stackPanel1.Children.Add(oneLabel);
                }
            }
        }

        //模板标签点击
        private void oneLabel_MouseLeftButtonDown(object sender,RoutedEventArgs e)
        {
            // Resets every child to grey before highlighting the clicked label, so only one label
            // looks selected at a time. The cast assumes stackPanel1 holds nothing but Label
            // children, and a different child type would throw here.
            foreach (Label la in this.stackPanel1.Children)
            {
                Brush backCol = new SolidColorBrush(Color.FromRgb(209, 209, 209));
                la.Background = backCol;
            }
            Brush backCol1 = new SolidColorBrush(Color.FromRgb(100, 200, 200));
            ((Label)sender).Background = backCol1;
            // Finds the row through a DataTable filter expression. sqlEsc doubles single quotes,
            // so a name such as it's becomes 'it''s' and the filter still parses. If several rows
            // carry the name, only the first is shown.
            DataRow[] drs = cDTB.Select("jname='"+ sqlEsc(((Label)sender).Content.ToString())+"'" );
            if (drs.Length > 0)
            {
                // cNameText records the selected template. Save and delete both read the name from
                // this box, not from the highlighted label.
                cNameText.Text = drs[0]["jname"].ToString();
                // Clears the shipping-formula draft so that buttonYfgs_Click refills it from the
                // newly selected template the next time the popup opens.
                tbNewxyfgs.Text = "";
                displayData(drs[0]);
            }
        }

        //绑定数据到界面上
        private void displayData(DataRow _cDR)
        {
            if (_cDR == null) return;
            // The numeric columns are read as text and parsed with Convert.ToDecimal. An empty or
            // non-numeric value, including a DBNull that ToString turns into an empty string,
            // throws a FormatException here.
            MBpkgLength.Value = Convert.ToDecimal(_cDR["jpkglength"].ToString());
            MBpkgWidth.Value = Convert.ToDecimal(_cDR["jpkgwidth"].ToString());
            MBpkgHight.Value = Convert.ToDecimal(_cDR["jpkghight"].ToString());
            MBkucheng.Value = Convert.ToDecimal(_cDR["jkuchen"].ToString());
            MBprfix.Text = _cDR["jprfix"].ToString();
            MBjiajabi.Value = Convert.ToDecimal(_cDR["jMSRPjiajabi"].ToString());
            MBjiajashu.Value = Convert.ToDecimal(_cDR["jMSRPjiajashou"].ToString());
            // A jMSRPtype of "2" checks the add-an-amount option. Any other value, including the
            // "1" written for new templates, checks the multiply option. button1_Click writes the
            // same two codes back.
            if (_cDR["jMSRPtype"].ToString() == "2")
            {
                yuanjiaTypeJia.IsChecked = true;
            }
            else
            {
                yuanjiaTypeCheng.IsChecked = true;
            }
            MBliyunbi.Value = Convert.ToDecimal(_cDR["jliyunbi"].ToString());
            yungfeiGongshi.Text = _cDR["jyunfeigs"].ToString();
            jiageGongshi.Text = _cDR["jjiagegs"].ToString();
        }

        //单引号转义，用于SQL语句和筛选条件中的字符串
        private static string sqlEsc(string _str)
        {
            // Doubling a single quote is the escape in both SQLite string literals and DataTable
            // filter expressions, so one helper serves both uses. Null passes through unchanged.
            if (_str == null) return _str;
            return _str.Replace("'", "''");
        }

        #region 两个弹窗的开关
        /// <summary>
        /// _errow fills the tip text and _saved fills the second text block; callers pass an empty
        /// string for the one they don't use. The cast requires _target to be a Button, which holds
        /// for the click handlers that call this method.
        /// </summary>
        private void showPop(string _errow, string _saved, object _target)
        {
            tipText.Text = _errow;
            textBlock2XB.Text = _saved;
            Pop_tip.PlacementTarget = (Button)_target;
            Pop_tip.Placement = System.Windows.Controls.Primitives.PlacementMode.Right;
            Pop_tip.IsOpen = true;
        }


        #endregion

        //按钮 新建一个模板
        private void button3_Click(object sender, RoutedEventArgs e)
        {
            if (cDTB == null)
            {
                showPop("初始化失败，请重试", "", sender);
                return;
            }
            // Caps the number of templates at 10, counted from the local table, not from the
            // database.
            if (cDTB.Rows.Count >= 10)
            {
                showPop("计价模板不能多于10个", "", sender);
                return;
            }
            // The name is trimmed first, so a name made only of whitespace is treated as empty.
            string _Name = textBox15.Text.Trim();
            if (_Name == "")
            {
                showPop("请输入新模板名称", "", sender);
                return;
            }
            // Checks for duplicates in the database. Because rows are found by name everywhere in
            // this window, two rows sharing a name would leave only the first one reachable.
            string sql = "SELECT COUNT(*) FROM Jgongshi WHERE jname='" + sqlEsc(_Name) + "'";
            int ss = Convert.ToInt32(SQLiteHelper.ExecuteScalar(sql));
            if (ss > 0)
            {
                showPop("名称重复了", "", sender);
                return;
            }
            // Default shipping formula for new templates. It has one line per weight tier in the
            // form {low,high}{expression}, the same shape that yfgsCheckX parses and
            // adaptGjyunfeiGS rebuilds.
            string yfgs = "{0,100}{[重量]*1.27536+15.79392}" + "\r\n" +
                "{100,510}{([重量]-100)*0.04187+28.429}" + "\r\n" +
                "{510,1010}{([重量]-510)*0.06087+60.8724}" + "\r\n" +
                "{1010,1000000}{([重量]-1010)*0.06341+95.2241}";
            // Default price formula for new templates. It uses the bracketed placeholders that
            // adaptJiageGS preserves.
            string jggs = "([采购成本]+[国际运费])/1.55/(1-0.15-[利润率])";
            string _newGuid = "";
            try
            {
                string tsql = "INSERT INTO Jgongshi (jname, jyunfeigs,jjiagegs) VALUES ('"
                    + sqlEsc(_Name) + "','" + yfgs + "','" + jggs + "')";
                // Appending select last_insert_rowid() returns the new row's id from the same
                // call, and that id becomes jnumber in the local row. An exception or an empty id
                // aborts before cDTB or the labels change, so the screen never shows a row the
                // insert did not confirm.
                _newGuid = SQLiteHelper.InsertAndReturnID(tsql + ";select last_insert_rowid();");
            }
            catch (Exception e1)
            {
                showPop("新建失败A，请重试", "", sender);
                return;
            }
            if (_newGuid == "")
            {
                showPop("新建失败B，请重试", "", sender);
                return;
            }
            //新增一行到表里
            DataRow newdr = cDTB.NewRow();
            // The INSERT sets only the name and the two formulas. The other local fields get the
            // defaults below so that displayData can parse every numeric column when the new
            // template is shown.
            newdr["jnumber"] = _newGuid;
            newdr["jname"] = _Name;
            newdr["jyunfeigs"] = yfgs;
            newdr["jjiagegs"] = jggs;
            newdr["jprfix"] = "UID";
            newdr["jlastHuohao"] = "0";
            newdr["jkuchen"] = "100";
            newdr["jpkghight"] = "5";
            newdr["jpkgwidth"] = "10";
            newdr["jpkglength"] = "20";
            newdr["jMSRPtype"] = "1";
            newdr["jMSRPjiajabi"] = "3";
            newdr["jMSRPjiajashou"] = "10";
            newdr["jliyunbi"] = "1";
            newdr["jisdefault"] = "0";
            // The row is added before its label exists so that the simulated click below can find
            // it by name.
            cDTB.Rows.Add(newdr);
            //添加到标签里
            Label oneLabel = new Label();
            oneLabel.Content = _Name;
            oneLabel.Style = Resources["LableMouseOver"] as Style;
            oneLabel.MouseLeftButtonDown += new MouseButtonEventHandler(oneLabel_MouseLeftButtonDown);
            // After the label is added, the click handler is called directly. This highlights the
            // new template and loads its fields, as if the user had clicked it.
            stackPanel1.Children.Add(oneLabel);
            //显示
            oneLabel_MouseLeftButtonDown(oneLabel, new RoutedEventArgs());
        }


        private void comboBox1_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {

        }

        //保存按钮
        private void button1_Click(object sender, RoutedEventArgs e)
        {
            // An empty name means nothing is selected, for example just after the window opens or
            // after a delete.
            if (cNameText.Text == "")
            {
                showPop("没有要保存的模板", "", sender);
                return;
            }
            string _Name = cNameText.Text;

            // Both formulas are checked as typed, then normalised and written back to their boxes.
            // The text that is stored therefore matches what the boxes show after saving.
            string _yunfeigs = yungfeiGongshi.Text;
            string _jiage_gs = jiageGongshi.Text ;
            //检查运费公式是否正确
            if (!yfgsCheck(_yunfeigs))
            {
                // A red border marks the failing box. On success a different colour is set, so a
                // red mark from an earlier failed save is cleared.
                Brush coler = new SolidColorBrush(Color.FromRgb(255, 0, 0));
                yungfeiGongshi.BorderBrush = coler;
                showPop("运费计算公式错误", "", sender);
                return;
            }
            else
            {
                Brush coler = new SolidColorBrush(Color.FromRgb(205, 197, 140));
                yungfeiGongshi.BorderBrush = coler;
            }
            // adaptGjyunfeiGS rebuilds the tier list. It removes spaces, converts full-width
            // commas and parentheses, filters each expression through adaptJiageGS and joins the
            // lines with CRLF. Lines that don't match the tier pattern would be dropped, but
            // yfgsCheck has already rejected such input at this point.
            yungfeiGongshi.Text = adaptGjyunfeiGS(yungfeiGongshi.Text);
            _yunfeigs = yungfeiGongshi.Text;
            //检查价格公式是否正确
            if (!chekjggs(_jiage_gs))
            {
                Brush coler = new SolidColorBrush(Color.FromRgb(255, 0, 0));
                jiageGongshi.BorderBrush = coler;
                showPop("折扣价计算公式错误", "", sender);
                return;
            }
            else
            {
                Brush coler = new SolidColorBrush(Color.FromRgb(205, 197, 140));
                jiageGongshi.BorderBrush = coler;
            }
            // chekjggs ran on the text before normalisation. adaptJiageGS then strips every
            // character outside its allowed set and rewraps the placeholders.
            jiageGongshi.Text = adaptJiageGS(jiageGongshi.Text);
            _jiage_gs = jiageGongshi.Text;

            string _prfix = MBprfix.Text;
            string _kucheng = MBkucheng.Value.ToString();
            string _plgth = MBpkgLength.Value.ToString();
            string _pwid = MBpkgWidth.Value.ToString();
            string _phgth = MBpkgHight.Value.ToString();

            // Stores "1" when the multiply option is checked and "2" otherwise. This is the
            // reverse of the mapping used in displayData.
            string _yuanjiaType = yuanjiaTypeCheng.IsChecked == true ? "1" : "2";
            string _yuanjiabi = MBjiajabi.Value.ToString();
            string _yuanjiashu = MBjiajashu.Value.ToString();

            string _liyunbi = MBliyunbi.Value.ToString();

            // The update is keyed on jname, the same key used to search cDTB. The name, prefix and
            // formulas pass through sqlEsc, so quotes in them stay inside their literals.
            string s = "UPDATE Jgongshi SET jprfix = '" + sqlEsc(_prfix) + "', jkuchen = '"
                + _kucheng + "',jpkghight = '" + _phgth+ "',jpkgwidth = '" + _pwid
                + "',jpkglength = '" + _plgth + "',jMSRPtype = '" + _yuanjiaType
                + "',jMSRPjiajabi = '" + _yuanjiabi + "',jMSRPjiajashou = '" + _yuanjiashu
                + "',jliyunbi = '" + _liyunbi 
                + "',jyunfeigs = '" + sqlEsc(_yunfeigs) + "',jjiagegs = '" + sqlEsc(_jiage_gs)
                + "' WHERE jname = '" + sqlEsc(_Name) + "'";

            // The local row changes only when the database reports at least one affected row. The
            // success popup appears only when the local row was also found.
            if (SQLiteHelper.ExecuteNonQuery(s) > 0)
            {
                //更新本地数据
                DataRow[] _drs = cDTB.Select("jname='" + sqlEsc(_Name) + "'");
                if (_drs.Length > 0)
                {
                    _drs[0]["jyunfeigs"] = _yunfeigs;
                    _drs[0]["jjiagegs"] = _jiage_gs;
                    _drs[0]["jprfix"] = _prfix;
                    _drs[0]["jkuchen"] = _kucheng;
                    _drs[0]["jpkghight"] = _phgth;
                    _drs[0]["jpkgwidth"] = _pwid;
                    _drs[0]["jpkglength"] = _plgth;
                    _drs[0]["jMSRPtype"] = _yuanjiaType;
                    _drs[0]["jMSRPjiajabi"] = _yuanjiabi;
                    _drs[0]["jMSRPjiajashou"] = _yuanjiashu;
                    _drs[0]["jliyunbi"] = _liyunbi;

                    // An empty first argument with text in the second shows a success message
                    // rather than an error.
                    showPop("", "已保存", sender);
                }

            }
            else
            {
                showPop("保存失败，请重试", "", sender);
            }
        }

        //按钮     
        private void buttonYfgs_Click(object sender, RoutedEventArgs e)
        {
            // Refills the popup editor from the main box only when the editor is empty. A draft
            // therefore survives closing and reopening the popup, until another template is
            // clicked.
            if (string.IsNullOrEmpty(tbNewxyfgs.Text ))
            {
                tbNewxyfgs.Text = yungfeiGongshi.Text;
            }
            Pop_setGjyunfeigs.PlacementTarget =yungfeiGongshi;
            Pop_setGjyunfeigs.Placement = System.Windows.Controls.Primitives.PlacementMode.Bottom;
            Pop_setGjyunfeigs.IsOpen = true;
        }

        #region 弹窗设置运费公式

        private void btyfgsok_Click(object sender, RoutedEventArgs e)
        {
            // Validates the trimmed draft. On success it copies the draft into the main box and
            // closes the popup; otherwise the popup stays open with the message in lbyfgstips.
            // Nothing reaches the database until button1_Click.
            if (string.IsNullOrEmpty(tbNewxyfgs.Text)) return;
            string _rstr = yfgsCheckX(tbNewxyfgs.Text.Trim ());
            lbyfgstips.Content = _rstr;
            // The draft is applied only on the exact success string returned by yfgsCheckX.
            if (_rstr == "设置正确")
            {
                yungfeiGongshi.Text = tbNewxyfgs.Text;
                Pop_setGjyunfeigs.IsOpen = false;
            }
        }



        private void btyfgschick_Click(object sender, RoutedEventArgs e)
        {
            if (string.IsNullOrEmpty(tbNewxyfgs.Text)) return;
            // Shows the same check result as the OK button but leaves the main box and the popup
            // unchanged, so a draft can be tested before it is applied.
            lbyfgstips.Content = yfgsCheckX(tbNewxyfgs.Text);
        }

        #endregion
       /// <summary>
       /// 运费公式检查,检查格式是否正确，
       /// </summary>
        private bool yfgsCheck(string _express)
        {
            // Returns true only when yfgsCheckX returns its success text. That literal must stay
            // identical here, in yfgsCheckX and in btyfgsok_Click.
            if (yfgsCheckX(_express) == "设置正确")
            {
                return true;
            }
            else
                return false;
        }


        private string yfgsCheckX(string _express)
        {
            // Receives the midpoint of the current tier; -1 is only a starting value.
            double _check = -1;
            // Normalises spaces and full-width punctuation before parsing, so the check accepts
            // the same text that adaptGjyunfeiGS later rewrites.
            _express = _express.Replace(" ", "").Replace("，", ",").Replace("（", "(").Replace("）", ")");
            if (_express == "") return "无内容";
            // Each line must contain {low,high}{expression}, where low and high start with a
            // digit. The lazy groups stop at the first comma and the first closing brace. For
            // example, {100,510}{([重量]-100)*0.04187+28.429} gives low 100, high 510 and the
            // expression in between. The match is not anchored, so text around the pattern is
            // ignored.
            Regex re = new Regex(@"\{(?<lowp>\d.*?),(?<highp>\d.*?)\}\{(?<onegs>.+?)\}", RegexOptions.Compiled);
            // Splitting on LF alone leaves a trailing CR on every line but the last, and the
            // unanchored match tolerates that. A blank line inside CRLF text leaves a lone CR,
            // which fails the match and is reported as a bad line. A final CRLF yields an empty
            // piece, which RemoveEmptyEntries drops.
            string[] sArray = _express.Split(new char[] { '\n' }, StringSplitOptions.RemoveEmptyEntries);
            foreach (string i in sArray)
            {
                if (string.IsNullOrEmpty(i))
                {
                    continue;
                }
                Match ma = re.Match(i);
                if (ma.Success)
                {
                    double _lowp = -1;
                    double _highp = -1;
                    if (double.TryParse(ma.Groups["lowp"].Value.Trim(), out _lowp) &&
                        double.TryParse(ma.Groups["highp"].Value.Trim(), out _highp))
                    {
                        // Only the midpoint of each tier is tested. For {100,510} the expression
                        // is evaluated at 305, passed as the last argument with the other three
                        // set to "0". A result at or below zero, or a bound that fails to parse as
                        // double, rejects the line, and the first bad line ends the check. Tiers
                        // are not compared with each other.
                        _check = (_lowp + _highp) / 2;
                        double _jige = JJmod.expressCalcJiage(ma.Groups["onegs"].Value.Trim(), "0", "0", "0", _check.ToString());
                        if (_jige <= 0 ) 
                            return "行 "+i+" 格式错误";
                    }
                    else
                    {
                        return "行 " + i + " 格式错误";
                    }
                }
                else
                {
                    return "行 " + i + " 格式错误";
                }
            }
            // Reached only when every line matched and evaluated above zero. Callers compare
            // against this exact text.
            return "设置正确";
        }

        private string adaptGjyunfeiGS(string _oldgs)
        {
            // Applies the same normalisation as yfgsCheckX, so the same lines match here.
            _oldgs = _oldgs.Replace(" ", "").Replace("，", ",").Replace("（", "(").Replace("）", ")");
            if (_oldgs == "") return _oldgs; 

            List<string> newcahr = new List<string>();
            Regex re = new Regex(@"\{(?<lowp>\d.*?),(?<highp>\d.*?)\}\{(?<onegs>.+?)\}", RegexOptions.Compiled);
            string[] sArray = _oldgs.Split(new char[] { '\n' }, StringSplitOptions.RemoveEmptyEntries);
            foreach (string i in sArray)
            {
                Match ma = re.Match(i);
                if (ma.Success)
                {
                    // The bounds are kept as captured; only the expression is rewritten.
                    newcahr.Add("{" + ma.Groups["lowp"].Value + "," + ma.Groups["highp"].Value + "}{"
                        + adaptJiageGS(ma.Groups["onegs"].Value) + "}");
                }
            }
            // Lines are rejoined with CRLF, so text that used LF alone comes back with CRLF.
            return string.Join("\r\n", newcahr.ToArray());
        }

        private string adaptJiageGS(string _oldgs)
        {
            // ASCII commas are removed from a single expression, and full-width parentheses become
            // ASCII ones.
            string onegs = _oldgs.Replace(" ", "").Replace(",", "").Replace("（", "(").Replace("）", ")");
            if (onegs == "") return "";
            Regex re = new Regex(@"[^0-9\.\*\+\(\)-/\u91c7\u8d2d\u6210\u672c\u56fd\u9645\u8fd0\u8d39\u5229\u6da6\u7387\u91cd\u91cf]+");
            // Brackets are then put back around each placeholder name, so existing brackets are
            // never doubled. For example, "( 采购成本 +[国际运费])/1.55" loses its spaces and brackets,
            // becoming "(采购成本+国际运费)/1.55", and ends as "([采购成本]+[国际运费])/1.55".
            onegs = re.Replace(onegs, "").Replace("采购成本", "[采购成本]").Replace("国际运费", "[国际运费]").Replace("利润率", "[利润率]").Replace("重量", "[重量]");
            return onegs;
        }

        private void comboBox1_Drop(object sender, DragEventArgs e)
        {

        }

        //删除按钮
        private void button4_Click(object sender, RoutedEventArgs e)
        {
            // Refuses when fewer than two templates are loaded, so at least one remains after any
            // delete.
            if (cDTB.Rows.Count < 2)
            {
                showPop("计价模板至少要有1个", "", sender);
                return;
            }
            if(cNameText.Text == "")
            {
                showPop("没有选中的模板", "", sender);
                return;
            }
            // The template named 系统预置 cannot be deleted; it is protected by its name alone.
            if (cNameText.Text == "系统预置")
            {
                showPop("预置模板不能删", "", sender);
                return;
            }
            string _Name = cNameText.Text;
            string s = "DELETE FROM Jgongshi  WHERE jname = '" + sqlEsc(_Name) + "'";

            // The database delete runs first. The local row and its label are removed only after
            // the database reports an affected row.
            if (SQLiteHelper.ExecuteNonQuery(s) > 0)
            {
                //更新本地数据
                DataRow[] _drs = cDTB.Select("jname='" + sqlEsc(_Name) + "'");
                if (_drs.Length > 0)
                {
                   cDTB.Rows.Remove(_drs[0]);
                }
                //标签页删除对应条目
                foreach (Label la in this.stackPanel1.Children)
                {
                    // Removes the first label whose text equals the name. The break is required
                    // because changing Children while the foreach is enumerating it would throw on
                    // the next iteration.
                    if (la.Content.ToString() == _Name)
                    {
                        this.stackPanel1.Children.Remove(la);
                        break;
                    }
                }
                // Clearing the name leaves nothing selected, so save and delete refuse until
                // another label is clicked. The edit fields still show the deleted template's
                // values.
                cNameText.Text = "";
                showPop("", "已删除", sender);
            }
            else
            {
                showPop("删除失败，请重试", "", sender);
            }
        }

        private void textBox1_MouseLeave(object sender, MouseEventArgs e)
        {
        }

        #region 各种选项卡前面的小问号
        /// <summary>
        /// 弹出选项卡前面的小问号 的解释窗口
        /// </summary>
        /// <param name="_str">要显示的内容</param>
        /// <param name="_target">箭头指向的对象</param>
        private void showExplainPop(string _str, object _target)
        {
            // Shared by the help-label handlers below. The cast requires the target to be a Label.
            explainText.Text = _str;
            Pop_explain.PlacementTarget = (Label)_target;
            Pop_explain.Placement = System.Windows.Controls.Primitives.PlacementMode.Right;
            Pop_explain.IsOpen = true;
        }

        private void label14_MouseEnter(object sender, MouseEventArgs e)
        {

        }


        private void label21_MouseUp(object sender, MouseButtonEventArgs e)
        {
            string _str = "可选项，英文或数字组合，\r\n发布产品时 作为SKU编号的前缀";
            // Each help handler passes the clicked label as the anchor, which satisfies the Label
            // cast in showExplainPop.
            showExplainPop(_str, sender);
        }

        private void label5_MouseUp(object sender, MouseButtonEventArgs e)
        {
            string _str = "自动计算折扣价格时用\r\n例如 此处设为0.4，则折扣价中有40%是自己可赚的钱。\r\n这个40%是扣了平台佣金后的，不用再扣佣金";
            showExplainPop(_str, sender);
        }

        private void label10_MouseUp(object sender, MouseButtonEventArgs e)
        {
            string _str = "自动计算WISH价格时用\r\n例如 此处设为1.5倍，某个速卖通或WISH的产品价格为20$（含运费），" +
                "则计算出的新的WISH价格（含运费）为 30$（30=20*1.5）。";
            showExplainPop(_str, sender);
        }

        private void label22_MouseUp(object sender, MouseButtonEventArgs e)
        {
            string _str = "计算原价（不打折的价格）用，相对于折扣价的倍数。\r\n" +
                "例如 此处设为1.5，某个源产品经计算后的折扣价是100，则 原价为150（150=100*1.5）。";
            showExplainPop(_str, sender);
        }

        private void label23_MouseUp(object sender, MouseButtonEventArgs e)
        {
            string _str = "计算原价（不打折的价格）用，相对于折扣价 加上一定金额。\r\n" +
               "例如 此处设为50，某个源产品经计算后的折扣价是80，则 原价为130（130=80+50）。";
            showExplainPop(_str, sender);
        }

        private void label14_MouseUp(object sender, MouseButtonEventArgs e)
        {
            string _str = "计算国际运费用。\r\n主要依重量来计算，计算出的结果会作为 折扣价计算公式 的输入项。" +
                "\r\n计算结果以人民币计，汇率转换在折扣价计算公式中处理。";
            showExplainPop(_str, sender);
        }

        private void label1_MouseUp(object sender, MouseButtonEventArgs e)
        {
            string _str = "按重量计算国际运费时用，重量以克计(非千克)" +
                "\r\n相关参数可参照着自行设置，保存时软件会检查正确与否";
            showExplainPop(_str, sender);
        }

        private void label20_MouseUp(object sender, MouseButtonEventArgs e)
        {
            string _str = "计算折扣价格时用\r\n" +
                "软件预置公式为“([采购成本] +[国际运费])/ 1.55 / (1 - 0.15 - [利润率]) ”\r\n" +
                "其中采购成本和国际运费可以是任意货币单位；1.55是马币兑人民币汇率； 0.15是平台佣金；" +
                "\r\n相关参数可参照着自行设置，保存时软件会检查正确与否";
            // The formula quoted in this help text is the one that button3_Click gives new
            // templates. It is not the one buttonJggsReset_Click restores.
            showExplainPop(_str, sender);
        }
        #endregion

        private void numericUpDown8_ValueChanged(object sender, RoutedPropertyChangedEventArgs<decimal> e)
        {

        }

        private void numericUpDown9_ValueChanged(object sender, RoutedPropertyChangedEventArgs<decimal> e)
        {

        }

        private void yuanjiaTypeCheng_Checked(object sender, RoutedEventArgs e)
        {
            
        }

        private void yuanjiaTypeJia_Checked(object sender, RoutedEventArgs e)
        {
            
        }
        //编辑或者校验价格公式
        private void buttonJggsSet_Click(object sender, RoutedEventArgs e)
        {
            // The button toggles. In read-only mode it unlocks the box and its caption becomes 校验;
            // in edit mode it validates the formula and locks the box again only on success.
            if (jiageGongshi.IsReadOnly)   //未允许编辑
            {
                jiageGongshi.IsReadOnly = false;
                jiageGongshi.Focus();
                buttonJggsSet.Content = "校验";
            }
            else
            {
                if (string.IsNullOrEmpty(jiageGongshi.Text))
                {
                    Brush coler1 = new SolidColorBrush(Color.FromRgb(255, 0, 0));
                    jiageGongshi.BorderBrush = coler1;
                    // An empty formula is marked red without any message, and the box stays
                    // editable.
                    return;
                }
                // Evaluates the formula with fixed sample arguments "100", "50", "0.5" and "10";
                // any result above zero passes. These are the same samples chekjggs uses, so a
                // formula that passes here also passes at save time.
                double _testJiage = JJmod.expressCalcJiage(jiageGongshi.Text, "100", "50","0.5", "10");
                if (_testJiage > 0)  //校验公式正确
                {
                    Brush coler = new SolidColorBrush(Color.FromRgb(205, 197, 140));
                    jiageGongshi.BorderBrush = coler;
                    jiageGongshi.IsReadOnly = true;
                    buttonJggsSet.Content = "编辑";
                }
                else
                {
                    Brush coler = new SolidColorBrush(Color.FromRgb(255, 0, 0));
                    jiageGongshi.BorderBrush = coler;
                    // An error reuses the help popup, anchored below the formula box instead of to
                    // a label.
                    explainText.Text = "公式中有错误 ，请重新编辑";
                    Pop_explain.PlacementTarget = jiageGongshi;
                    Pop_explain.Placement = System.Windows.Controls.Primitives.PlacementMode.Bottom;
                    Pop_explain.IsOpen = true;
                }
            }
        }


        /// <summary>
        /// 折扣价公式检查
        /// </summary>
        private bool chekjggs(string _express)
        {
            if (string.IsNullOrEmpty(_express))
            {
                return false;
            }
            // Evaluates jiageGongshi.Text with the same samples as buttonJggsSet_Click. _express
            // is used only for the empty check, so the two agree only while the caller passes that
            // box's text, as button1_Click does.
            double _testJiage = JJmod.expressCalcJiage(jiageGongshi.Text, "100", "50","0.5", "10");
            if (_testJiage > 0)  //校验公式正确
            {
                return true;
            }
            else
            {
                return false;
            }
        }

        //重置折扣价格公式
        private void buttonJggsReset_Click(object sender, RoutedEventArgs e)
        {
            // Only changes the box. The formula is stored when the template is saved, after the
            // same check and normalisation as typed input.
            jiageGongshi.Text = "([采购成本]+[国际运费])*0.62/(1-0.15)/(1-[利润率])";
        }

        private void btyfgsreset_Click(object sender, RoutedEventArgs e)
        {
            // Fills the popup draft, not the main box, with a tier table: tiers of 10 up to 2000,
            // then tiers of 500 up to 20000. Every expression is [重量]*0 plus a constant, so each
            // tier evaluates to that constant whatever the weight. The final CRLF leaves an empty
            // piece, which the split drops. The OK button must still be pressed to apply the
            // table.
            tbNewxyfgs.Text = "{0,10}{[重量]*0+8.476784}" + "\r\n" +
                "{10,20}{[重量]*0+9.125104}" + "\r\n" +
                "{20,30}{[重量]*0+9.757216}" + "\r\n" +
                "{30,40}{[重量]*0+10.389328}" + "\r\n" +
                "{40,50}{[重量]*0+11.02144}" + "\r\n" +
                "{50,60}{[重量]*0+11.653552}" + "\r\n" +
                "{60,70}{[重量]*0+12.285664}" + "\r\n" +
                "{70,80}{[重量]*0+12.917776}" + "\r\n" +
                "{80,90}{[重量]*0+13.549888}" + "\r\n" +
                "{90,100}{[重量]*0+14.117168}" + "\r\n" +
                "{100,110}{[重量]*0+14.327872}" + "\r\n" +
                "{110,120}{[重量]*0+14.538576}" + "\r\n" +
                "{120,130}{[重量]*0+14.733072}" + "\r\n" +
                "{130,140}{[重量]*0+14.943776}" + "\r\n" +
                "{140,150}{[重量]*0+15.15448}" + "\r\n" +
                "{150,160}{[重量]*0+15.365184}" + "\r\n" +
                "{160,170}{[重量]*0+15.575888}" + "\r\n" +
                "{170,180}{[重量]*0+15.770384}" + "\r\n" +
                "{180,190}{[重量]*0+15.981088}" + "\r\n" +
                "{190,200}{[重量]*0+16.191792}" + "\r\n" +
                "{200,210}{[重量]*0+16.402496}" + "\r\n" +
                "{210,220}{[重量]*0+16.6132}" + "\r\n" +
                "{220,230}{[重量]*0+16.823904}" + "\r\n" +
                "{230,240}{[重量]*0+17.0184}" + "\r\n" +
                "{240,250}{[重量]*0+17.229104}" + "\r\n" +
                "{250,260}{[重量]*0+17.439808}" + "\r\n" +
                "{260,270}{[重量]*0+17.650512}" + "\r\n" +
                "{270,280}{[重量]*0+17.861216}" + "\r\n" +
                "{280,290}{[重量]*0+18.055712}" + "\r\n" +
                "{290,300}{[重量]*0+18.282624}" + "\r\n" +
                "{300,310}{[重量]*0+18.47712}" + "\r\n" +
                "{310,320}{[重量]*0+18.687824}" + "\r\n" +
                "{320,330}{[重量]*0+18.898528}" + "\r\n" +
                "{330,340}{[重量]*0+19.093024}" + "\r\n" +
                "{340,350}{[重量]*0+19.303728}" + "\r\n" +
                "{350,360}{[重量]*0+19.514432}" + "\r\n" +
                "{360,370}{[重量]*0+19.725136}" + "\r\n" +
                "{370,380}{[重量]*0+19.93584}" + "\r\n" +
                "{380,390}{[重量]*0+20.146544}" + "\r\n" +
                "{390,400}{[重量]*0+20.34104}" + "\r\n" +
                "{400,410}{[重量]*0+20.551744}" + "\r\n" +
                "{410,420}{[重量]*0+20.762448}" + "\r\n" +
                "{420,430}{[重量]*0+20.973152}" + "\r\n" +
                "{430,440}{[重量]*0+21.183856}" + "\r\n" +
                "{440,450}{[重量]*0+21.378352}" + "\r\n" +
                "{450,460}{[重量]*0+21.605264}" + "\r\n" +
                "{460,470}{[重量]*0+21.79976}" + "\r\n" +
                "{470,480}{[重量]*0+22.010464}" + "\r\n" +
                "{480,490}{[重量]*0+22.221168}" + "\r\n" +
                "{490,500}{[重量]*0+22.415664}" + "\r\n" +
                "{500,510}{[重量]*0+24.976528}" + "\r\n" +
                "{510,520}{[重量]*0+25.138608}" + "\r\n" +
                "{520,530}{[重量]*0+25.300688}" + "\r\n" +
                "{530,540}{[重量]*0+25.44656}" + "\r\n" +
                "{540,550}{[重量]*0+25.60864}" + "\r\n" +
                "{550,560}{[重量]*0+25.77072}" + "\r\n" +
                "{560,570}{[重量]*0+25.9328}" + "\r\n" +
                "{570,580}{[重量]*0+26.09488}" + "\r\n" +
                "{580,590}{[重量]*0+26.25696}" + "\r\n" +
                "{590,600}{[重量]*0+26.41904}" + "\r\n" +
                "{600,610}{[重量]*0+26.726992}" + "\r\n" +
                "{610,620}{[重量]*0+26.889072}" + "\r\n" +
                "{620,630}{[重量]*0+27.051152}" + "\r\n" +
                "{630,640}{[重量]*0+27.213232}" + "\r\n" +
                "{640,650}{[重量]*0+27.375312}" + "\r\n" +
                "{650,660}{[重量]*0+27.521184}" + "\r\n" +
                "{660,670}{[重量]*0+27.683264}" + "\r\n" +
                "{670,680}{[重量]*0+27.845344}" + "\r\n" +
                "{680,690}{[重量]*0+28.007424}" + "\r\n" +
                "{690,700}{[重量]*0+28.169504}" + "\r\n" +
                "{700,710}{[重量]*0+28.347792}" + "\r\n" +
                "{710,720}{[重量]*0+28.509872}" + "\r\n" +
                "{720,730}{[重量]*0+28.671952}" + "\r\n" +
                "{730,740}{[重量]*0+28.817824}" + "\r\n" +
                "{740,750}{[重量]*0+28.979904}" + "\r\n" +
                "{750,760}{[重量]*0+29.141984}" + "\r\n" +
                "{760,770}{[重量]*0+29.304064}" + "\r\n" +
                "{770,780}{[重量]*0+29.466144}" + "\r\n" +
                "{780,790}{[重量]*0+29.628224}" + "\r\n" +
                "{790,800}{[重量]*0+29.774096}" + "\r\n" +
                "{800,810}{[重量]*0+30.098256}" + "\r\n" +
                "{810,820}{[重量]*0+30.260336}" + "\r\n" +
                "{820,830}{[重量]*0+30.422416}" + "\r\n" +
                "{830,840}{[重量]*0+30.584496}" + "\r\n" +
                "{840,850}{[重量]*0+30.746576}" + "\r\n" +
                "{850,860}{[重量]*0+30.892448}" + "\r\n" +
                "{860,870}{[重量]*0+31.054528}" + "\r\n" +
                "{870,880}{[重量]*0+31.216608}" + "\r\n" +
                "{880,890}{[重量]*0+31.378688}" + "\r\n" +
                "{890,900}{[重量]*0+31.540768}" + "\r\n" +
                "{900,910}{[重量]*0+31.719056}" + "\r\n" +
                "{910,920}{[重量]*0+31.881136}" + "\r\n" +
                "{920,930}{[重量]*0+32.027008}" + "\r\n" +
                "{930,940}{[重量]*0+32.189088}" + "\r\n" +
                "{940,950}{[重量]*0+32.351168}" + "\r\n" +
                "{950,960}{[重量]*0+36.743536}" + "\r\n" +
                "{960,970}{[重量]*0+36.905616}" + "\r\n" +
                "{970,980}{[重量]*0+37.051488}" + "\r\n" +
                "{980,990}{[重量]*0+37.213568}" + "\r\n" +
                "{990,1000}{[重量]*0+37.375648}" + "\r\n" +
                "{1000,1010}{[重量]*0+37.699808}" + "\r\n" +
                "{1010,1020}{[重量]*0+37.861888}" + "\r\n" +
                "{1020,1030}{[重量]*0+38.023968}" + "\r\n" +
                "{1030,1040}{[重量]*0+38.16984}" + "\r\n" +
                "{1040,1050}{[重量]*0+38.33192}" + "\r\n" +
                "{1050,1060}{[重量]*0+38.494}" + "\r\n" +
                "{1060,1070}{[重量]*0+38.65608}" + "\r\n" +
                "{1070,1080}{[重量]*0+38.81816}" + "\r\n" +
                "{1080,1090}{[重量]*0+38.98024}" + "\r\n" +
                "{1090,1100}{[重量]*0+39.126112}" + "\r\n" +
                "{1100,1110}{[重量]*0+39.3044}" + "\r\n" +
                "{1110,1120}{[重量]*0+39.46648}" + "\r\n" +
                "{1120,1130}{[重量]*0+39.62856}" + "\r\n" +
                "{1130,1140}{[重量]*0+39.79064}" + "\r\n" +
                "{1140,1150}{[重量]*0+39.95272}" + "\r\n" +
                "{1150,1160}{[重量]*0+40.1148}" + "\r\n" +
                "{1160,1170}{[重量]*0+40.27688}" + "\r\n" +
                "{1170,1180}{[重量]*0+40.422752}" + "\r\n" +
                "{1180,1190}{[重量]*0+40.584832}" + "\r\n" +
                "{1190,1200}{[重量]*0+40.746912}" + "\r\n" +
                "{1200,1210}{[重量]*0+41.071072}" + "\r\n" +
                "{1210,1220}{[重量]*0+41.233152}" + "\r\n" +
                "{1220,1230}{[重量]*0+41.379024}" + "\r\n" +
                "{1230,1240}{[重量]*0+41.541104}" + "\r\n" +
                "{1240,1250}{[重量]*0+41.703184}" + "\r\n" +
                "{1250,1260}{[重量]*0+41.865264}" + "\r\n" +
                "{1260,1270}{[重量]*0+42.027344}" + "\r\n" +
                "{1270,1280}{[重量]*0+42.189424}" + "\r\n" +
                "{1280,1290}{[重量]*0+42.351504}" + "\r\n" +
                "{1290,1300}{[重量]*0+42.497376}" + "\r\n" +
                "{1300,1310}{[重量]*0+42.675664}" + "\r\n" +
                "{1310,1320}{[重量]*0+42.837744}" + "\r\n" +
                "{1320,1330}{[重量]*0+42.999824}" + "\r\n" +
                "{1330,1340}{[重量]*0+43.161904}" + "\r\n" +
                "{1340,1350}{[重量]*0+43.323984}" + "\r\n" +
                "{1350,1360}{[重量]*0+43.486064}" + "\r\n" +
                "{1360,1370}{[重量]*0+43.631936}" + "\r\n" +
                "{1370,1380}{[重量]*0+43.794016}" + "\r\n" +
                "{1380,1390}{[重量]*0+43.956096}" + "\r\n" +
                "{1390,1400}{[重量]*0+44.118176}" + "\r\n" +
                "{1400,1410}{[重量]*0+44.442336}" + "\r\n" +
                "{1410,1420}{[重量]*0+44.604416}" + "\r\n" +
                "{1420,1430}{[重量]*0+44.750288}" + "\r\n" +
                "{1430,1440}{[重量]*0+44.912368}" + "\r\n" +
                "{1440,1450}{[重量]*0+45.074448}" + "\r\n" +
                "{1450,1460}{[重量]*0+45.236528}" + "\r\n" +
                "{1460,1470}{[重量]*0+45.398608}" + "\r\n" +
                "{1470,1480}{[重量]*0+45.560688}" + "\r\n" +
                "{1480,1490}{[重量]*0+45.70656}" + "\r\n" +
                "{1490,1500}{[重量]*0+45.86864}" + "\r\n" +
                "{1500,1510}{[重量]*0+46.046928}" + "\r\n" +
                "{1510,1520}{[重量]*0+46.209008}" + "\r\n" +
                "{1520,1530}{[重量]*0+46.371088}" + "\r\n" +
                "{1530,1540}{[重量]*0+46.533168}" + "\r\n" +
                "{1540,1550}{[重量]*0+46.695248}" + "\r\n" +
                "{1550,1560}{[重量]*0+46.857328}" + "\r\n" +
                "{1560,1570}{[重量]*0+47.0032}" + "\r\n" +
                "{1570,1580}{[重量]*0+47.16528}" + "\r\n" +
                "{1580,1590}{[重量]*0+47.32736}" + "\r\n" +
                "{1590,1600}{[重量]*0+47.48944}" + "\r\n" +
                "{1600,1610}{[重量]*0+47.8136}" + "\r\n" +
                "{1610,1620}{[重量]*0+47.959472}" + "\r\n" +
                "{1620,1630}{[重量]*0+48.121552}" + "\r\n" +
                "{1630,1640}{[重量]*0+48.283632}" + "\r\n" +
                "{1640,1650}{[重量]*0+48.445712}" + "\r\n" +
                "{1650,1660}{[重量]*0+48.607792}" + "\r\n" +
                "{1660,1670}{[重量]*0+48.769872}" + "\r\n" +
                "{1670,1680}{[重量]*0+48.931952}" + "\r\n" +
                "{1680,1690}{[重量]*0+49.077824}" + "\r\n" +
                "{1690,1700}{[重量]*0+49.239904}" + "\r\n" +
                "{1700,1710}{[重量]*0+49.418192}" + "\r\n" +
                "{1710,1720}{[重量]*0+49.580272}" + "\r\n" +
                "{1720,1730}{[重量]*0+49.742352}" + "\r\n" +
                "{1730,1740}{[重量]*0+49.904432}" + "\r\n" +
                "{1740,1750}{[重量]*0+50.066512}" + "\r\n" +
                "{1750,1760}{[重量]*0+50.212384}" + "\r\n" +
                "{1760,1770}{[重量]*0+50.374464}" + "\r\n" +
                "{1770,1780}{[重量]*0+50.552752}" + "\r\n" +
                "{1780,1790}{[重量]*0+50.698624}" + "\r\n" +
                "{1790,1800}{[重量]*0+50.860704}" + "\r\n" +
                "{1800,1810}{[重量]*0+51.184864}" + "\r\n" +
                "{1810,1820}{[重量]*0+51.330736}" + "\r\n" +
                "{1820,1830}{[重量]*0+51.492816}" + "\r\n" +
                "{1830,1840}{[重量]*0+51.654896}" + "\r\n" +
                "{1840,1850}{[重量]*0+51.816976}" + "\r\n" +
                "{1850,1860}{[重量]*0+51.979056}" + "\r\n" +
                "{1860,1870}{[重量]*0+52.141136}" + "\r\n" +
                "{1870,1880}{[重量]*0+52.287008}" + "\r\n" +
                "{1880,1890}{[重量]*0+52.449088}" + "\r\n" +
                "{1890,1900}{[重量]*0+52.611168}" + "\r\n" +
                "{1900,1910}{[重量]*0+57.019744}" + "\r\n" +
                "{1910,1920}{[重量]*0+57.181824}" + "\r\n" +
                "{1920,1930}{[重量]*0+57.343904}" + "\r\n" +
                "{1930,1940}{[重量]*0+57.489776}" + "\r\n" +
                "{1940,1950}{[重量]*0+57.651856}" + "\r\n" +
                "{1950,1960}{[重量]*0+57.813936}" + "\r\n" +
                "{1960,1970}{[重量]*0+57.976016}" + "\r\n" +
                "{1970,1980}{[重量]*0+58.138096}" + "\r\n" +
                "{1980,1990}{[重量]*0+58.300176}" + "\r\n" +
                "{1990,2000}{[重量]*0+58.462256}" + "\r\n" +
                "{2000,2500}{[重量]*0+66.955248}" + "\r\n" +
                "{2500,3000}{[重量]*0+79.532656}" + "\r\n" +
                "{3000,3500}{[重量]*0+88.025648}" + "\r\n" +
                "{3500,4000}{[重量]*0+100.603056}" + "\r\n" +
                "{4000,4500}{[重量]*0+109.112256}" + "\r\n" +
                "{4500,5000}{[重量]*0+121.689664}" + "\r\n" +
                "{5000,5500}{[重量]*0+130.182656}" + "\r\n" +
                "{5500,6000}{[重量]*0+142.760064}" + "\r\n" +
                "{6000,6500}{[重量]*0+151.253056}" + "\r\n" +
                "{6500,7000}{[重量]*0+163.846672}" + "\r\n" +
                "{7000,7500}{[重量]*0+172.339664}" + "\r\n" +
                "{7500,8000}{[重量]*0+184.917072}" + "\r\n" +
                "{8000,8500}{[重量]*0+193.426272}" + "\r\n" +
                "{8500,9000}{[重量]*0+206.00368}" + "\r\n" +
                "{9000,9500}{[重量]*0+214.496672}" + "\r\n" +
                "{9500,10000}{[重量]*0+227.07408}" + "\r\n" +
                "{10000,10500}{[重量]*0+239.79736}" + "\r\n" +
                "{10500,11000}{[重量]*0+248.14448}" + "\r\n" +
                "{11000,11500}{[重量]*0+260.86776}" + "\r\n" +
                "{11500,12000}{[重量]*0+269.231088}" + "\r\n" +
                "{12000,12500}{[重量]*0+281.954368}" + "\r\n" +
                "{12500,13000}{[重量]*0+290.317696}" + "\r\n" +
                "{13000,13500}{[重量]*0+303.024768}" + "\r\n" +
                "{13500,14000}{[重量]*0+311.388096}" + "\r\n" +
                "{14000,14500}{[重量]*0+324.111376}" + "\r\n" +
                "{14500,15000}{[重量]*0+332.458496}" + "\r\n" +
                "{15000,15500}{[重量]*0+345.181776}" + "\r\n" +
                "{15500,16000}{[重量]*0+353.545104}" + "\r\n" +
                "{16000,16500}{[重量]*0+366.252176}" + "\r\n" +
                "{16500,17000}{[重量]*0+374.615504}" + "\r\n" +
                "{17000,17500}{[重量]*0+387.338784}" + "\r\n" +
                "{17500,18000}{[重量]*0+395.702112}" + "\r\n" +
                "{18000,18500}{[重量]*0+408.425392}" + "\r\n" +
                "{18500,19000}{[重量]*0+416.772512}" + "\r\n" +
                "{19000,19500}{[重量]*0+429.495792}" + "\r\n" +
                "{19500,20000}{[重量]*0+437.842912}" + "\r\n";
        }


        private void label_MouseUp(object sender, MouseButtonEventArgs e)
        {
            string _str = "马来西亚的法定货币以及部分国家的流通货币,国际标准代码是 MYR，货币符号为 RM";
            // Help text for the currency label, using the same Label anchor as the other help
            // handlers.
            showExplainPop(_str, sender);
        }
    }
}
