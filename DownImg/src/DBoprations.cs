/*
 * Static helpers that build SQL text by string concatenation and run it through SQLiteHelper
 * against the prolist, dscmodel, Jgongshi and Category tables. Savers read named columns from a
 * DataRow and write them back with an UPDATE keyed on that row's number column. Inserters build
 * their column and value lists either from a DataRow or from a JSON array of one-property objects.
 * Single quotes in values are doubled, through SqlText or an inline Replace, so that text survives
 * inside SQL literals. Most methods swallow exceptions and return -1, or null for queries, and
 * several return -2 for rejected input, so callers must check the result.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Data;
using System.Data.SQLite;
using System.Windows;
using System.Windows.Controls;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace DownImg
{
    /// <summary>
    /// Holds only static members and keeps no state of its own. Some queries read
    /// MainWindow.lgUserName and StartNewTask.saveFolder, so those must be set before these methods
    /// are called.
    /// </summary>
    public class DBoprations
    {
        /// <summary>
        /// Doubles each single quote so the value can sit inside a '...' SQL literal; for example,
        /// O'Neil becomes O''Neil. A null value becomes the empty string rather than throwing.
        /// </summary>
        private static string SqlText(string _value)
        {
            return _value == null ? "" : _value.Replace("'", "''");
        }

        /// <summary>
        /// 返回所有creating数据Dataset
        /// </summary>
        /// <returns></returns>
        public static DataSet queryFujiaSkuDS(string _number, string _statetype)
        {
            // Selects child rows (lazadaisparent '0') whose lazadaparentid equals _number, that
            // are in the given state type and belong to the logged-in user, sorted by ascending
            // number.
            string strSQL = "SELECT  * FROM prolist WHERE  pstatetype='" + SqlText(_statetype) + "' And lazadaisparent='0' And lazadaparentid='" + SqlText(_number) + "' And pusername='"+SqlText(MainWindow .lgUserName)+ "' ORDER BY number ASC";
            // Any failure while building or running the command yields null rather than an empty
            // DataSet, so callers must test for null.
            try
            {
                SQLiteCommand mycmd1 = SQLiteHelper.CreateCommand(strSQL);
                return SQLiteHelper.ExecuteDataSet(mycmd1);
            }
            catch { return null; }
        }

        /// <summary>
        /// DataRow为Json返回，排除指定的列
        /// </summary>
        /// <param name="_myRow"></param>
        /// <param name="_excolumns"></param>
        /// <returns></returns>
        public static JObject DataRowToJson(DataRow _myRow, List<string> _excolumns)
        {
            // A null row, or a row with no table, gives null. A null exclusion list means no
            // column is excluded.
            if (_myRow == null) return null;
            if (_myRow.Table == null) return null;
            if (_excolumns == null) _excolumns = new List<string>();
            JObject myOb = new JObject();
            // Each column becomes its own one-property object in an array, so column order is
            // kept. For example, columns number=5 and ptitle=Hat give
            // {"datas":[{"number":"5"},{"ptitle":"Hat"}]}. Every value goes through ToString, so
            // DBNull becomes the empty string.
            JArray myJA = new JArray();
            foreach(DataColumn _dc in _myRow.Table .Columns)
            {
                if (_excolumns.Contains(_dc.ColumnName)) continue;
                JObject _SJOb = new JObject();
                _SJOb.Add(_dc.ColumnName,_myRow[_dc.ColumnName].ToString());
                myJA.Add(_SJOb);
            }
            myOb["datas"] = myJA;
            return myOb;
        }

        /// <summary>
        /// JsonToDataRow
        /// </summary>
        /// <param name="_JkeyValuePairs"></param>
        /// <param name="_excolumns"></param>
        /// <returns></returns>
        public static int JsonToDataRow(JArray _JkeyValuePairs, List<string> _excolumns)
        {
            // Returns -2 for a null or empty array and -1 if the INSERT throws; otherwise it
            // returns what SQLiteHelper.ExecuteNonQuery returns.
            if (_JkeyValuePairs == null) return -2;
            if (_JkeyValuePairs.Count < 1) return -2;
            // With no list given, this default leaves the key and bookkeeping columns out of the
            // INSERT, so the new row does not reuse the source number. pZUPC is in the list
            // because it is computed after the loop.
            if (_excolumns == null) _excolumns = new List<string>() { "number", "pchecked", "pbrand", "lazadaisparent", "lazadaparentid", "lazadazhusku", "lazadafujiaskucount", "lazadapublishdate", "ptagstable", "pstate", "pcancsv", "lazadapublishdate", "pjisangongshi", "lazadapublishresult", "pUPC", "pZUPC" };
            string ppidStr = "";
            string pfromtype = "";
            string strcol = "";
            string strval = "";
            // Expects the shape of DataRowToJson's datas array. Each element is cast to JObject
            // outside the try, and only its first property is used. Elements with no properties
            // are skipped.
            foreach (JObject _KyValuePair in _JkeyValuePairs)
            {
                List<JProperty> firstKeyValuePair = _KyValuePair.Properties().ToList();
                if (firstKeyValuePair.Count < 1) continue;
                string keyName = (firstKeyValuePair[0].Name).Trim();
                if (_excolumns.Contains(keyName)) {
                    continue; }
                string keyValue = ((firstKeyValuePair[0].Value).ToString()).Trim();
                // Some keys are not copied as given. plocalimgpath gets a fresh folder path under
                // StartNewTask.saveFolder, built from the current file time plus
                // PublicFunctions.CreateRandomCode. pusername becomes the logged-in user, and
                // pstatetype is forced to 6. Each rewrite happens only if that key is present in
                // the JSON.
                if (keyName == "plocalimgpath") keyValue = StartNewTask.saveFolder + "\\" + DateTime.Now.ToFileTime() + PublicFunctions.CreateRandomCode();
                if (keyName == "pusername") keyValue = MainWindow.lgUserName;
                if (keyName == "pstatetype") keyValue = "6";
                // ppid and pfromtype are kept for the pZUPC value added after the loop; if either
                // key is absent, it stays empty.
                if (keyName == "ppid") ppidStr = keyValue;
                if (keyName == "pfromtype") pfromtype = keyValue;

                // Column names are wrapped in double quotes with inner double quotes doubled, and
                // values go through SqlText inside single quotes. Every piece ends with a comma,
                // which Trim(',') strips before the statement is assembled.
                strcol += string.Format("\"{0}\",", keyName.Replace("\"", "\"\""));
                strval += string.Format("'{0}',", SqlText(keyValue));

            }
            // pZUPC is always appended. Its value is XXTEA2.Encrypt of ppid, with the user name
            // followed by pfromtype as the second argument; for example, user name abc and
            // pfromtype 1 give abc1.
            strcol += string.Format("{0},", "pZUPC");
            strval += string.Format("'{0}',", SqlText(XXTEA2.Encrypt(ppidStr, MainWindow.lgUserName + pfromtype)));
            string strSQL = "INSERT INTO prolist (" + strcol.Trim(',') + ") VALUES (" + strval.Trim(',') + ")";
           try
            {
                return SQLiteHelper.ExecuteNonQuery(strSQL);
            }
            catch
            {
                return -1;
            }
            
        }


        /// <summary>
        /// 复制DataRow的数据到DBprolist表（除number和pchecked外）
        /// </summary>
        /// <param name="_myRowView"></param>
        /// <returns></returns>
        public static int copyRowToDBprolist(DataRow _myRowView)
        {
            string strCol = "";
            string strVal = "";
            // Copies every column except number and pchecked, so the stored copy gets its own
            // number. Values go through ToString, so DBNull is written as '' rather than NULL.
            for (int i = 0; i < _myRowView.Table.Columns.Count; i++)
            {
                string _column = _myRowView.Table.Columns[i].ColumnName;
                if ((_column == "number") || (_column == "pchecked")) continue;
                string _cellVal = _myRowView[i] == null ? "" : _myRowView[i].ToString().Replace("'", "''");
                
                strCol += string.Format("{0},", _column);
                strVal += string.Format("'{0}',", _cellVal);
            }
            string strSQL = "INSERT INTO prolist (" + strCol.Trim(',') + ") VALUES (" + strVal.Trim(',') + ")";
            try
            {
                // Returns what SQLiteHelper.ExecuteNonQuery returns, or -1 on any exception during
                // execution.
                return SQLiteHelper.ExecuteNonQuery(strSQL);
            }
            catch
            {
                return -1;
            }
        }

        /// <summary>
        /// Writes back only the named columns of a row, matched by the row's number. Blank names,
        /// number and pchecked are skipped. Returns -2 for a null row, an empty array or no usable
        /// column. A name missing from the row's table throws to the caller, because that lookup is
        /// outside the try.
        /// </summary>
        public static int SavePartRowToDBprolist(DataRow _myRow,string[] _columns)
        {
            if (_myRow == null) return -2;
            if (_columns.Length < 1) return -2;
            string upStr = "";
            int colcount = 0;
            for (int i = 0; i < _columns.Length; i++)
            {
                string _column =_columns[i].Trim();
                if (string.IsNullOrEmpty(_column)||(_column == "number") || (_column == "pchecked")) continue;
                string _cellVal = _myRow[_column].ToString().Replace("'", "''");
                if (_cellVal != null)
                {
                    colcount++;
                    upStr += string.Format("{0}='{1}',", _column, _cellVal);
                }
            }
            if (colcount < 1) return -2;
            
            // For example, columns {"pstate", " pnewtitle", "number"} give UPDATE prolist SET
            // pstate='..',pnewtitle='..' WHERE number = '<row number>'.
            upStr = "UPDATE prolist SET " + upStr.Trim(',') + "  WHERE number = '" + _myRow["number"].ToString() + "'";
            try
            {
                return SQLiteHelper.ExecuteNonQuery(upStr);
            }
            catch
            {
                return -1;
            }
        }


        /// <summary>
        /// 保存所有数据到DBPRolist(除number和pchecked外）
        /// </summary>
        /// <param name="_myRowView"></param>
        /// <returns></returns>
        public static int saveRowToDBprolist(DataRow _myRowView)
        {
            string strCol = "";
            // Rewrites every column except number and pchecked on the stored row with the same
            // number. DBNull values are stored as empty strings.
            for (int i = 0; i < _myRowView.Table.Columns.Count; i++)
            {
                string _column = _myRowView.Table.Columns[i].ColumnName;
                if ((_column == "number") || (_column == "pchecked")) continue;
                string _cellVal = _myRowView[i].ToString().Replace("'", "''");
                if (_cellVal != null)
                {
                    strCol += string.Format("{0}='{1}',",_column, _cellVal);
                }  
            }
            strCol = "UPDATE prolist SET " + strCol.Trim(',') + "  WHERE number = '" + _myRowView["number"].ToString() + "'";
            try
            {
                return SQLiteHelper.ExecuteNonQuery(strCol);
            }
            catch
            {
                return -1;
            }
        }

        /// <summary>
        ///  设置DBPRolist pUPC字段为1
        /// </summary>
        /// <param name="_number"></param>
        /// <returns></returns>
        public static int savePupcToDBprolist(string _number)
        {
            string strCol = "";
            // The number goes through SqlText, so a null number is compared as the empty string.
            strCol = "UPDATE prolist SET pUPC='1'  WHERE number = '" + SqlText(_number) + "'";
            try
            {
                return SQLiteHelper.ExecuteNonQuery(strCol);
            }
            catch
            {
                return -1;
            }
        }
        /// <summary>
        ///  保存SKUY，新标题，数据到DBPRolist pnewtitle,pnewtitleX,lazadaskuy,lazadafujiaskucount字段
        /// </summary>
        /// <param name="_myRowView"></param>
        /// <returns></returns>
        public static int saveSkuyToDBprolist(DataRow _myRowView)
        {
            string strCol = "";
            // Each value is read from the row and its quotes are doubled inline. A missing column
            // throws here, before the try, so the error reaches the caller instead of becoming -1.
            strCol = "UPDATE prolist SET pnewtitle='" + _myRowView["pnewtitle"].ToString().Replace("'", "''") + "', pnewtitleX='" + _myRowView["pnewtitleX"].ToString().Replace("'", "''") + "', lazadaskuy='" + _myRowView["lazadaskuy"].ToString().Replace("'", "''") + "', lazadafujiaskucount='" + _myRowView["lazadafujiaskucount"].ToString().Replace("'", "''") + "' WHERE number = '" + _myRowView["number"].ToString() + "'";
            try
            {
                return SQLiteHelper.ExecuteNonQuery(strCol);
            }
            catch
            {
                return -1;
            }
        }

        /// <summary>
        /// 保存描述至DBPRolist lazadadescription字段
        /// </summary>
        /// <param name="_myRowView"></param>
        /// <returns></returns>
        public static int saveDescToDBprolist(DataRow _myRowView)
        {
            string strCol = "";
            // Only lazadadescription changes. As in the other savers, the statement is built
            // outside the try, so only execution errors become -1.
            strCol = "UPDATE prolist SET lazadadescription='" + _myRowView["lazadadescription"].ToString().Replace("'", "''")  + "'  WHERE number = '" + _myRowView["number"].ToString() + "'";
            try
            {
                return SQLiteHelper.ExecuteNonQuery(strCol);
            }
            catch
            {
                return -1;
            }
        }

        /// <summary>
        /// imgurl to DBPRolist pimgurl字段
        /// </summary>
        /// <param name="_myRowView"></param>
        /// <returns></returns>
        public static int saveImgurlToDBprolist(DataRow _myRowView)
        {
            string strCol = "";
            // A row lacking pimgurl or number throws to the caller, because the statement is built
            // before the try.
            strCol = "UPDATE prolist SET pimgurl='" + _myRowView["pimgurl"].ToString().Replace("'", "''") + "'  WHERE number = '" + _myRowView["number"].ToString() + "'";
            try
            {
                return SQLiteHelper.ExecuteNonQuery(strCol);
            }
            catch
            {
                return -1;
            }
        }



        /// <summary>
        /// 保存pstate到数据表
        /// </summary>
        /// <param name="_myRowView"></param>
        /// <returns></returns>
        public static int saveStateToDBprolist(DataRow _myRowView)
        {
            string strCol = "";
            // Persists pstate alone. This returns -1 only when execution fails.
            strCol = "UPDATE prolist SET pstate='" + _myRowView["pstate"].ToString().Replace("'", "''") + "'  WHERE number = '" + _myRowView["number"].ToString() + "'";
            try
            {
                return SQLiteHelper.ExecuteNonQuery(strCol);
            }
            catch
            {
                return -1;
            }
        }

        /// <summary>
        /// 保存绑定的imgurl至数据表，lazadaskuimages,pnewimgsurl,pimgurl,pstate,pupedimg字段
        /// </summary>
        /// <param name="_myRowView"></param>
        /// <returns></returns>
        public static int saveNewimgsurlToDBprolist(DataRow _myRowView)
        {
            string strCol = "";
            // All five columns are written in one statement, so the image fields and pstate are
            // updated together.
            strCol = "UPDATE prolist SET lazadaskuimages='" + _myRowView["lazadaskuimages"].ToString().Replace("'", "''") + "', pnewimgsurl='" + _myRowView["pnewimgsurl"].ToString().Replace("'", "''") + "', pimgurl='" + _myRowView["pimgurl"].ToString().Replace("'", "''") + "', pstate='" + _myRowView["pstate"].ToString().Replace("'", "''")+"',pupedimg='"+ _myRowView["pupedimg"].ToString().Replace("'", "''") + "' WHERE number = '" + _myRowView["number"].ToString() + "'";
            try
            {
                return SQLiteHelper.ExecuteNonQuery(strCol);
            }
            catch
            {
                return -1;
            }
        }

        /// <summary>
        /// 保存翻译后的color size信息至数据表，pcolors,pfanyidcolors,psizes字段
        /// </summary>
        /// <param name="_myRowView"></param>
        /// <returns></returns>
        public static int saveNewColorSizeToDBprolist(DataRow _myRowView)
        {
             string strCol = "";
            // The three color and size columns are written together in one statement keyed on
            // number.
            strCol = "UPDATE prolist SET pcolors='" + _myRowView["pcolors"].ToString().Replace("'", "''") + "', pfanyidcolors='" + _myRowView["pfanyidcolors"].ToString().Replace("'", "''") + "',psizes='" + _myRowView["psizes"].ToString().Replace("'", "''") + "' WHERE number = '" + _myRowView["number"].ToString() + "'";
            try
            {
                return SQLiteHelper.ExecuteNonQuery(strCol);
            }
            catch
            {
                return -1;
            }
        }

        /// <summary>
        /// 保存新模板
        /// </summary>
        /// <param name="_myDRow"></param>
        /// <param name="_dname"></param>
        /// <returns></returns>
        public static int saveTagsModel(DataRow _myDRow, string _dname)
        {
            //判断是否已存在该模板
            try
            {
                // The trimmed name is counted first. A count above 0 returns -2 with nothing
                // written, so an existing template is never overwritten. A null name throws inside
                // the try and gives -1.
                string strCol = "SELECT COUNT(*) FROM dscmodel WHERE  dname = '" + SqlText(_dname.Trim()) + "'";
                int count = Convert.ToInt32(SQLiteHelper.ExecuteScalar(strCol));
                if (count > 0)
                {
                    return -2;
                }

                // The template stores the row's pnewtitle as dtitle, pdescription as ddscription
                // and ptags as dtags.
                strCol = "INSERT INTO dscmodel (dname, dtitle,ddscription,dtags ) VALUES ('" + SqlText(_dname.Trim()) + "','" + _myDRow["pnewtitle"].ToString().Replace("'", "''") + "','" + _myDRow["pdescription"].ToString().Replace("'", "''") + "','" + _myDRow["ptags"].ToString().Replace("'", "''") + "')";
                return SQLiteHelper.ExecuteNonQuery(strCol);
            }
            catch
            {
                return -1;
            }
        }

        /// <summary>
        /// 获取模板名称
        /// </summary>
        /// <returns></returns>
        public static string[] getNameFromTagsModel()
        {
            DataSet ds;
            try
            {
                List<string> nameL = new List<string>();
                string strCol = "SELECT dname FROM dscmodel ";
                ds = SQLiteHelper.ExecuteDataSet(strCol);
                // Names come back in query order. An empty table gives null rather than an empty
                // array, and any exception also gives null.
                if (ds.Tables[0].Rows.Count > 0)
                {
                    for (int i = 0; i < ds.Tables[0].Rows.Count; i++)
                    {
                        nameL.Add(ds.Tables[0].Rows[i]["dname"].ToString());
                    }
                    ds = null;
                    return nameL.ToArray();
                }
                else
                {
                    ds = null;
                    return null;
                }
            }
            catch
            {
                ds = null;
                 return null;
            }
        }

        /// <summary>
        /// 根据名称获取标题、描述和标签，顺序
        /// </summary>
        /// <param name="_name"></param>
        /// <returns></returns>
        public static string[] getContentByNameFromTagsModel(string _name)
        {
            DataSet ds;
            try
            {
                // Slot 0 is dtitle, slot 1 is ddscription and slot 2 is dtags, taken from the
                // first matching row only. No match, or any exception, gives null.
                string[] content = new string[] { "", "", "" };
                string strCol = "SELECT * FROM dscmodel WHERE dname = '" + SqlText(_name.Trim())+"'";
                ds = SQLiteHelper.ExecuteDataSet(strCol);
                if (ds.Tables[0].Rows.Count > 0)
                {
                    content[0] = ds.Tables[0].Rows[0]["dtitle"].ToString();
                    content[1] = ds.Tables[0].Rows[0]["ddscription"].ToString();
                    content[2] = ds.Tables[0].Rows[0]["dtags"].ToString();
                    ds = null;
                    return content;
                }
                else
                {
                    ds = null;
                    return null;
                }
            }
            catch
            {
                ds = null;
                return null;
            }
        }

        /// <summary>
        /// 根据名称删除该模板
        /// </summary>
        /// <param name="_name"></param>
        /// <returns></returns>
        public static int deleteOneFromTagsModel(string _name)
        {
            try
            {
                // Deletes every row with that trimmed name. A null name throws inside the try and
                // returns -1.
                string strCol = "DELETE  FROM dscmodel WHERE dname = '" + SqlText(_name.Trim()) + "'";
                return SQLiteHelper.ExecuteNonQuery(strCol);
            }
            catch
            {
                return -1;
            }
        }

        /// <summary>
        /// 保存货号更新数据至数据表,jlastHuohao字段
        /// </summary>
        /// <param name="_myJjmodRow"></param>
        /// <returns></returns>
        public static int saveLastHuohaoToDB(DataRow _myJjmodRow)
        {
            string strCol = "";
            // Unlike the prolist savers, this one targets Jgongshi and keys on jname, whose quotes
            // are doubled as well.
            strCol = "UPDATE Jgongshi SET jlastHuohao='" + _myJjmodRow["jlastHuohao"].ToString().Replace("'", "''") + "'  WHERE jname = '" + _myJjmodRow["jname"].ToString().Replace("'", "''") + "'";
            try
            {
                return SQLiteHelper.ExecuteNonQuery(strCol);
            }
            catch
            {
                return -1;
            }
        }

        /// <summary>
        ///  保存已复刻状态到数据表
        /// </summary>
        /// <param name="_myCopyedRow"></param>
        /// <returns></returns>
        public static int saveCoyedToDB(DataRow _myCopyedRow)
        {
            string strCol = "";
            // Writes pcancsv, pstatetype, lazadazhusku and pstate together for the row's number.
            strCol = "UPDATE prolist SET pcancsv ='" + _myCopyedRow["pcancsv"].ToString().Replace("'", "''") + "',pstatetype='" + _myCopyedRow["pstatetype"].ToString().Replace("'", "''") + "',lazadazhusku='" + _myCopyedRow["lazadazhusku"].ToString().Replace("'", "''") + "',pstate='" + _myCopyedRow["pstate"].ToString().Replace("'", "''") + "'  WHERE number = '" + _myCopyedRow["number"].ToString() + "'";
            try
            {
                return SQLiteHelper.ExecuteNonQuery(strCol);
            }
            catch
            {
                return -1;
            }
        }

        /// <summary>
        ///  保存标题和标签数据表
        /// </summary>
        /// <param name="_myCopyedRow"></param>
        /// <returns></returns>
        public static int saveTitleAndRecmtagsToDB(DataRow _myCopyedRow)
        {
            string strCol = "";
            // Updates the four title and tag columns in one statement. pnewtitle and pnewtitleX
            // are the same pair that saveSkuyToDBprolist writes.
            strCol = "UPDATE prolist SET pnewtitle ='" + _myCopyedRow["pnewtitle"].ToString().Replace("'", "''") + "',pnewtitleX ='" + _myCopyedRow["pnewtitleX"].ToString().Replace("'", "''") + "',ptags = '" + _myCopyedRow["ptags"].ToString().Replace("'", "''") + "',precmtags='" + _myCopyedRow["precmtags"].ToString().Replace("'", "''") + "'  WHERE number = '" + _myCopyedRow["number"].ToString() + "'";
            try
            {
                return SQLiteHelper.ExecuteNonQuery(strCol);
            }
            catch
            {
                return -1;
            }
        }

        /// <summary>
        ///  保存英文关键词数据表
        /// </summary>
        /// <param name="_myCopyedRow"></param>
        /// <returns></returns>
        public static int saveRecmtagsToDB(DataRow _myCopyedRow)
        {
            string strCol = "";
            // Writes only precmtags, one of the four columns that saveTitleAndRecmtagsToDB sets.
            strCol = "UPDATE prolist SET precmtags='" + _myCopyedRow["precmtags"].ToString().Replace("'", "''")  + "'  WHERE number = '" + _myCopyedRow["number"].ToString() + "'";
            try
            {
                return SQLiteHelper.ExecuteNonQuery(strCol);
            }
            catch
            {
                return -1;
            }
        }

        /// <summary>
        ///  不存在时创建分类翻译表Category
        /// </summary>
        public static void CreateCateTable()
        {
            // count(1) returns a single row, and the table is created only when that value reads
            // "0".
            string sql2 = @"select count(1)  from sqlite_master where type='table' and name = 'Category';  ";
            DataSet ds = SQLiteHelper.ExecuteDataSet(SQLiteHelper.CreateCommand(sql2));

            // If the query gives null or no rows, nothing is created. Exceptions are not caught
            // here and reach the caller.
            if (ds != null && ds.Tables.Count > 0 && ds.Tables[0].Rows.Count > 0 && ds.Tables[0].Rows[0][0].ToString()=="0")
            {
                // No key or unique constraint is declared, and GetChinesCate reads the first
                // matching row.
                string sql3 = @"CREATE TABLE Category(
			CateName VARCHAR,ChineseName VARCHAR); ";
                SQLiteHelper.ExecuteNonQuery(SQLiteHelper.CreateCommand(sql3));
            }

        }

        /// <summary>
        /// Returns the ChineseName of the first Category row whose CateName matches. The SELECT is
        /// not inside a try, so its exceptions reach the caller; only the insert on a miss is
        /// guarded.
        /// </summary>
        public static string GetChinesCate(string CateName)
        {
            string strSQL = "SELECT  * FROM Category WHERE  CateName='" + SqlText(CateName) + "' ";

            DataSet ds = SQLiteHelper.ExecuteDataSet(SQLiteHelper.CreateCommand(strSQL));
            if (ds != null && ds.Tables.Count > 0 && ds.Tables[0].Rows.Count > 0)
            {
                return ds.Tables[0].Rows[0]["ChineseName"].ToString();
            }
            else
            {
                // Translates from the app's language into "zh" and caches the result. If the
                // insert fails, the translation is still returned but not cached.
                string value=XWFSHY.BaiduFY(CateName,AppConfigConst.GetAppLanguage,"zh",false);
                // Both the category name and the translated value go through SqlText, so a null
                // translation is stored as ''.
                string strSQL1 = "Insert into Category(CateName,ChineseName) values ('" + SqlText(CateName) + "','" + SqlText(value) + "')";
              try
               {
                    SQLiteHelper.ExecuteNonQuery(strSQL1);
                  return value;
                }
              catch(Exception)
               {
                return value;
               }
               
            }
        }
    }



}
