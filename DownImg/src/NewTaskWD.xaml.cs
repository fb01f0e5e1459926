/*
 * Lets the user paste product links and either register them as new tasks or start collecting data
 * for tasks already checked in the task list. On opening, the window restores the saved image
 * folder and fills the pricing-module and tags-table choices. It also checks the account balance
 * on a background thread, and that result decides whether the add button is enabled. Adding runs
 * asynDownData on a worker thread: it validates and de-duplicates lines, charges the balance for
 * the row count, inserts rows into prolist and records the links in rlinkrecord for later
 * duplicate checks. Collecting splits the checked rows into batches of up to 5500, each run on its
 * own thread that starts one thread per verified link. Worker threads reach the UI through
 * Dispatcher.BeginInvoke and the shared MainWindow.bkinfo, and set tasks.isBulking while they run.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Media;

using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

using HtmlAgilityPack;
using System.Management;
using System.Windows.Input;


namespace DownImg
{
    /// <summary>
    /// NewTaskWD.xaml 的交互逻辑
    /// </summary>
    public partial class NewTaskWD : Window
    {
        /// <summary>
        /// Rows inserted successfully by asynDownData; this code only increments it, so it counts
        /// inserts since the window opened, and downdatastart reports it.
        /// </summary>
        int needDownDataCount = 0;
        /// <summary>
        /// Rows processed by DownDataByGroupDo, summed over all batch threads; reset at the start
        /// of each add or collect run.
        /// </summary>
        int haveDownDataCount = 0;
        /// <summary>
        /// Checked task rows gathered by button1X_Click and later sliced into batches by
        /// asynStartDownData; the add loop appends to it and does not clear it.
        /// </summary>
        List<DataRow> drList = new List<DataRow>();
        public NewTaskWD()
        {
            // InitializeComponent must run first because every following step writes to controls
            // it creates.
            InitializeComponent();


            // 获取上次保存的地址
            textBox2.Text = readSaveFolder();

            // 加载计价模块下拉选项框
            addJjmod();
            addTagsTable();

            //检查余额子线程
            Thread thread = new Thread(getBalance);
            // Background threads do not keep the process alive once the windows are closed.
            thread.IsBackground = true;
            thread.Start();

            //检测当前更新授权是否完结？

            SomeAuthorize.ReadlongTokenFromNet();
            
        }

        private void getBalance()
        {
            try
            {
                // The reply is parsed in two layers: an outer JSON object whose "d" property is
                // itself a JSON string holding "rcode" and "msg".
                string s1 = XWFSHY.uLhWzFtvBA();
                JObject jo1 = (Newtonsoft.Json.Linq.JObject)JsonConvert.DeserializeObject(s1);
                string Myjsonstr = (jo1["d"]).ToString();


                JObject j = (Newtonsoft.Json.Linq.JObject)JsonConvert.DeserializeObject(Myjsonstr);
                //返回码
                string rcodeVal = (j["rcode"]).ToString();
                //返回的消息
                string messageVal = (j["msg"]).ToString();

                // Only on "CheckSucceed" is msg decrypted and parsed as a third JSON object
                // carrying balance, service end time and server time; any other code leaves the
                // statics and the buttons untouched.
                if (rcodeVal == "CheckSucceed")
                {
                    // Conversion and parse failures throw here and land in the empty catch, so the
                    // window silently keeps the button state it had from XAML.
                    JObject j2 = (Newtonsoft.Json.Linq.JObject)JsonConvert.DeserializeObject(XXTEA2.Decrypt(messageVal, ""));

                    MainWindow.leftjifen = Convert.ToInt32((j2["myBalance"]).ToString());
                    MainWindow.serverEndTime = (j2["myServertime"]).ToString();
                    MainWindow.serverNowTime = (j2["mynowtime"]).ToString();//服务器当前时间

                    // Controls may only be touched on the dispatcher thread, so canaddlinks is
                    // queued there; CloseWD is reused only because it matches a parameterless void
                    // method.
                    this.Dispatcher.BeginInvoke(new CloseWD(canaddlinks));

                }

            }
            catch { }
        }


        #region 读写保存的 文件保存地址

        // 读取保存本地图片的文件夹地址
        private string readSaveFolder()
        {
            // Reads only when the settings file exists, so OpenOrCreate never creates it here; a
            // missing file yields an empty path, which button1_Click then rejects as invalid.
            if (File.Exists(AppDomain.CurrentDomain.BaseDirectory + "sysdata\\initdata.act"))
            {
                string path = AppDomain.CurrentDomain.BaseDirectory;
                FileStream fs1 = new FileStream(path + "sysdata\\initdata.act", FileMode.OpenOrCreate);
                StreamReader sw1 = new StreamReader(fs1, Encoding.Default);
                // Trim removes a trailing newline or spaces that would make Directory.Exists fail
                // for a saved path.
                string v = sw1.ReadToEnd().Trim();
                sw1.Close();
                fs1.Close();
                return v;
            }
            else
            {
                return "";
            }
        }
        // 修改保存本地图片的文件夹地址
        private void writeSaveFolder(string _path)
        {
            // The sysdata folder must already exist, otherwise the FileStream constructor throws.
            FileStream fs = new FileStream(AppDomain.CurrentDomain.BaseDirectory + "sysdata\\initdata.act", FileMode.OpenOrCreate);
            StreamWriter sw = new StreamWriter(fs, Encoding.Default);

            // 清空原有的数据内容
            fs.Seek(0, SeekOrigin.Begin);
            // Truncating before writing stops a shorter new path from leaving the tail of a longer
            // old one behind in the file.
            fs.SetLength(0);

            sw.Write(_path);
            sw.Close();
            fs.Close();
        }

        #endregion

        #region  计价模块、服装表 = 下拉选择

        private void addJjmod()
        {
            // A Dictionary as ItemsSource gives KeyValuePair items, so Key is the stored value and
            // Value the displayed text.
            Dictionary<string, string> kvd = JJmod.getAllIdAndName();
            comboBox1.ItemsSource = kvd;
            comboBox1.SelectedValuePath = "Key";
            comboBox1.DisplayMemberPath = "Value";

            // Preselects the module whose id matches the jnumber column of the default module row.
            comboBox1.SelectedValue = JJmod.getDefaultDR()["jnumber"].ToString();
        }

        private void addTagsTable()
        {
            // Uses the same kname column as value and display, so the selected value is the table
            // name itself.
            comboBox2.ItemsSource = tagsTable.tagsTables.DefaultView;
            comboBox2.SelectedValuePath = "kname";
            comboBox2.DisplayMemberPath = "kname";
        }

        #endregion


        // 开始采集数据
        void button1_Click(object sender, RoutedEventArgs e)
        {
            // Silently ignores the click when no task data is loaded or no user is logged in.
            if (tasks.ds == null) return;

            if (String.IsNullOrEmpty(MainWindow.lgUserName)) return;

            string links = textBox1.Text.Trim();
            if (links == "") return;

            // The marker text written into the box is not a directory, so the path stays rejected
            // until a real folder is chosen or typed.
            if (textBox2.Text.Trim() == "" || !Directory.Exists(textBox2.Text.Trim()))
            {
                textBox2.Text = "无效路径";
                Brush brush = new SolidColorBrush(Color.FromRgb(255, 0, 0));
                textBox2.BorderBrush = brush;
                return;
            }

            StartNewTask.saveFolder = textBox2.Text;

            reLoadData.keepOldTDT = false; //重载数据时不保留原数据TDT的数据
            reLoadData.defaultweight = numericUpDown6.Value; //默认重量

            // 000 ------ 决定是否要下载宝贝全部图片
            MainWindow.downAllImg = checkBox1.IsChecked == true ? true : false;

            ((System.Windows.Controls.Button)sender).IsEnabled = false;  // 控制点了添加后无法再次提交


            string _saveFolder = StartNewTask.saveFolder;

            // 添加任务时的 相关信息
            string _checkLinks = "";
            // Passed to the worker as a string flag; asynDownData compares it literally with
            // "needCheckRepead".
            _checkLinks = checkBox3.IsChecked == true ? "needCheckRepead" : "unCheckRepead";
            string _jujiaMname = "";
            string _jujiaDianhao = "";
            string _productPrfix = "";

            // Falls back to the default module row when the selected id matches no row.
            DataRow jdr = JJmod.getCurrentDrByID(comboBox1.SelectedValue.ToString());
            
            if (jdr != null)
            {
                _jujiaMname = (jdr)["jname"].ToString();
                _jujiaDianhao = (jdr)["jdianhao"].ToString();
                _productPrfix = (jdr)["jprfix"].ToString();
            }
            else
            {
                _jujiaMname = JJmod.getDefaultDR()["jname"].ToString();
                _jujiaDianhao = JJmod.getDefaultDR()["jdianhao"].ToString();
                _productPrfix = JJmod.getDefaultDR()["jprfix"].ToString();
            }
            
            string _tagsTableName = "";
            // The tags table is optional and stays empty when nothing is chosen.
            if (comboBox2.SelectedItem != null) _tagsTableName = comboBox2.SelectedValue.ToString();

            Thread thd = new Thread(asynDownData);
            thd.IsBackground = true;
            // Element order must match the index layout documented above asynDownData, which reads
            // the array by position.
            thd.Start(new string[] { links, _jujiaMname, _tagsTableName, _jujiaDianhao, _productPrfix, _saveFolder, _checkLinks });

            // Cleared right away; the worker later fills the box with its duplicate summary.
            textBox1.Text = "";
        }




        private delegate void ShowTip(string _str);
        public void showTip(string _str)
        {
            this.label3.Content = _str;
        }
        private delegate void ShowAddedLinkCount(int _cLindex0, int _cLindex, int _allLcount);
        private delegate void ShowRepeadLinks(List<string> _listr, int _cLindex0, int _cLindex, int _allLcount);
        /// <summary>
        /// Arguments arrive as duplicates within the pasted text, duplicates of earlier tasks and
        /// valid rows. Example: 10 lines, 2 repeated in the text and 3 already recorded give 5
        /// valid rows, and the message reports 5 valid and 5 filtered links.
        /// </summary>
        public void showReapedLinks(List<string> _listr, int _selfReaped, int oldRepeadLinkC, int _drowcount)
        {
            string textStr = "添加成功后任务列表中只显示了最近添加的任务，要显示全部任务时 点一下任务列表界面右边栏下边位置的‘刷新’。";
            textStr += "\r\n" + string.Format("{0}条有效链接，过虑出{1}条重复的链接。", _drowcount, _selfReaped + oldRepeadLinkC);
            // The earlier-duplicate list is appended only when such links exist, so the user can
            // copy them and re-add with the check turned off.
            if (oldRepeadLinkC > 0)
            {
                textStr += "\r\n--以下链接与之前添加过的重复了------\r\n---若一定要添加，可以复制出下面的链接 重新添加并将本界面左下边 ‘自动去重复’不勾选。\r\n";
                textStr += string.Join("\r\n", _listr.ToArray());
            }
                
            // Replaces the user's pasted links with this summary, in grey to set it apart from
            // input.
            textBox1.Text = textStr;
            Brush brush = new SolidColorBrush(Color.FromRgb(100, 100, 100));
            textBox1.Foreground = brush;
        }
        private delegate void AddOneDataRow(DataRow _DR, int _cLindex, int _allLcount);
        /// <summary>
        /// The row argument is not used; a total below 1 means nothing was added, so the add button
        /// comes back. Otherwise progress shows "i/n" with an integer percentage, for example 3 of
        /// 7 gives 42.
        /// </summary>
        public void addOneDataRowDO(DataRow _DR, int _cLindex, int _allLcount)
        {
            if (_allLcount < 1)
            {
                button1.Visibility = Visibility.Visible;
                button1X.Visibility = Visibility.Hidden;
                button1.IsEnabled = true;
                button1X.IsEnabled = false;
            }
            else
            {
                this.textBlock2.Text = _cLindex.ToString() + "/" + _allLcount.ToString();
                this.progressBar1.Value = 100 * _cLindex / _allLcount;
            }
            
        }

        /// <summary>
        /// Parameterless delegate shared by closewindow, canaddlinks and canDownData.
        /// </summary>
        private delegate void CloseWD();
        public void closewindow()
        {
            this.Close();
        }
        /// <summary>
        /// After a successful add the add button is swapped for the collect button.
        /// </summary>
        public void canDownData()
        {
            button1.Visibility = Visibility.Hidden;
            button1.IsEnabled = false;
            button1X.Visibility = Visibility.Visible;
            button1X.IsEnabled = true;
        }

        
        //剩余采集链接数 检查
        public void canaddlinks()
        {
            // Enables adding only when both times parse, the balance is positive and the end time
            // is not before the server time.
            DateTime dt1, dt2;
            bool have1 = DateTime.TryParse(MainWindow.serverEndTime, out dt1);
            bool have2 = DateTime.TryParse(MainWindow.serverNowTime, out dt2);

            bool b1 = false; //有效期未尽
            this.label3.Content = string.Format("剩余可采集链接数：{0}条。", MainWindow.leftjifen);

            if (have1 && have2 && DateTime.Compare(dt1, dt2) >= 0)
            {
                b1 = true;

                // Days truncates partial days, so an end time 2 days and 5 hours ahead shows 2
                // days.
                TimeSpan t1 = dt1.Subtract(dt2).Duration();//日期间隔
                int rq1 = t1.Days; //日期间隔天数

                // Remaining days appear in the label only within the last week; otherwise the end
                // time is put in the tooltip.
                if (rq1 < 7)
                {
                    this.label3.Content = string.Format("剩余可采集链接数：{0}条/{1}天。", MainWindow.leftjifen, rq1);
                }
                else
                {
                    this.label3.ToolTip = string.Format("剩余可采集链接{0}条({1})", MainWindow.leftjifen, MainWindow.serverEndTime); ;
                }
            }
            else
            {
                // An unparseable or past end time is shown as 0 days left.
                this.label3.Content =
                    string.Format("剩余可采集链接数：{0}条/{1}天。", MainWindow.leftjifen, 0);
            }

            // Both operands are bool, so the non-short-circuit & gives the same result as &&.
            if (MainWindow.leftjifen > 0 & b1)
            {
                button1X.Visibility = Visibility.Hidden;
                button1X.IsEnabled = false;
                button1.Visibility = Visibility.Visible;
                button1.IsEnabled = true;
            }
            else
            {
                // In both branches the add button stays visible, only its enabled state differs.
                button1X.Visibility = Visibility.Hidden;
                button1X.IsEnabled = false;
                button1.Visibility = Visibility.Visible;
                button1.IsEnabled = false;
            }
        }

        


        private delegate void RefreshTasksDS();
        public void downdatastart()
        {
            // Label and progress show the cumulative insert count as a complete "n/n" at 100
            // percent.
            this.label3.Content = string.Format("已添加{0}条链接", needDownDataCount);
            this.textBlock2.Text = needDownDataCount + "/" + needDownDataCount;
            this.progressBar1.Value = 100;

            // With no inserted rows the task list is left as it is.
            if (needDownDataCount == 0)
            {
                return;
            }
            this.label3.Content = string.Format("成功添加{0}条链接 并已选中，可以开始采集数据了", needDownDataCount);
            // 清除图片详情，刷新tasks页面的内容
            MainWindow.Cpinfo = null;
            MainWindow.CchooseImg = null;

            // Marks all rows checked and limits the list to the newest rows before refilling it,
            // so the newly added tasks appear selected.
            if (MainWindow.Ctasks != null) {
                tasks.isCheckedAll = true;
                tasks.partData = needDownDataCount;

                MainWindow.Ctasks.filldata(0);
            }
        }

        // SQL 字符串值中的单引号转义
        private static string sqlEscape(object _v)
        {
            // Doubles single quotes so values can sit inside quoted SQL literals, for example it's
            // becomes it''s; null becomes an empty string.
            return _v == null ? "" : _v.ToString().Replace("'", "''");
        }

        //【异步】开始添加链接数据
        // _data是整个界面的信息字符串数组，[0]是 链接相关；[1]是计价模块名;[2]是服装表名;[3]是店铺代号;[4]是本地编号前缀; [5]采集图片本地保存位置; [6] 是否要检查重复任务
        #region 异步开始添加链接数据
        public void asynDownData(Object _data)
        {
            // Every return path below resets this flag before leaving.
            tasks.isBulking = true;//开始批量操作了

            List<string> goodLinks = new List<string>();    //最终，得到的 无重复值的 链接的 各个部分列表
            List<string> reapedLinks = new List<string>();    //与之前添加过的任务重复的链接列表

            haveDownDataCount = 0;
            int needDowncLindex = 0;  //自动除去的重复链接数

            string[] _objs = (string[])_data;
            // Splitting only on '\n' leaves a trailing '\r' on each line; the Trim calls below
            // remove it from both fields.
            string[] arrList = _objs[0].Split(new[] { '\n' }, StringSplitOptions.RemoveEmptyEntries); // 线程内才开始分割

            MainWindow.bkinfo.idisplay = true;
            MainWindow.bkinfo.ibulkType = "检查链接中";
            MainWindow.bkinfo.ipbvalue = 0;
            MainWindow.bkinfo.ibulkstate = "0/" + arrList.Length;
            MainWindow.bkinfo.ibulkErrowCount = 0; 


            DataTable dt = new DataTable();
            dt.Columns.Add("Poriglink", typeof(string));
            dt.Columns.Add("Prelalink", typeof(string));
            dt.Columns.Add("Pjisangongshi", typeof(string));
            dt.Columns.Add("Padddate", typeof(string));
            dt.Columns.Add("Pstatetype", typeof(string));
            dt.Columns.Add("Ppid", typeof(string));
            dt.Columns.Add("Pfromtype", typeof(string));
            dt.Columns.Add("Ptagstable", typeof(string));
            dt.Columns.Add("Pusername", typeof(string));
            dt.Columns.Add("PZUPC", typeof(string));
            dt.Columns.Add("Pidprefix", typeof(string));
            dt.Columns.Add("Plocalimgpath", typeof(string));
            dt.Columns.Add("Pisparent", typeof(string));

            // Iterates from the last line to the first, so rows are inserted in reverse input
            // order and, for repeated links, the last occurrence is kept.
            for (int i = arrList.Length - 1; i >= 0; i--)
            {
                // Each line holds the product link and an optional related link separated by a
                // comma.
                string[] strNarr = arrList[i].Split(new[] { ',' }, StringSplitOptions.RemoveEmptyEntries);
                if (strNarr.Length < 1) continue;       // 没有获取到有效信息

                if (String.IsNullOrEmpty(strNarr[0].Trim())) continue;

                //重新检查链接类型
                string[] _ctypeLData = StartNewTask.checkLinktype(strNarr[0].Trim());
                // checkLinktype returns null for an unrecognised link; its result is used as
                // source type [0], product id [1] and normalised link [2].
                if (_ctypeLData == null)
                {
                    MainWindow.bkinfo.ibulkErrowCount++; 
                    continue;
                }

                //检查是否已有相同任务，已有的话 跳过
                if (goodLinks.Contains(_ctypeLData[2]))
                {
                    needDowncLindex++;
                    continue;
                }
                else
                {
                    // The link joins goodLinks before the history check, so links skipped as
                    // earlier duplicates are still written to rlinkrecord at the end.
                    goodLinks.Add(_ctypeLData[2]);

                    if (_objs[6] == "needCheckRepead")      //检查重复
                    {
                        if (checkrecord(_ctypeLData[2]))
                        {
                            reapedLinks.Add(_ctypeLData[2]);
                            continue;
                        }
                    }

                }
                //跳过重复链接---------------完---

                string relaLink2 = "";
                if (strNarr.Length > 1)
                {
                    relaLink2 = strNarr[1].Trim();
                }

                // Local image folder is the chosen folder plus source type and product id joined
                // without a separator.
                string myImgLocalPath = _objs[5] + "\\" + _ctypeLData[0] + _ctypeLData[1];

                //密钥-----------序列号 ----账户绑定--关联密钥----//
                string _jiamiMiaoshuStr2 = XXTEA2.Encrypt(_ctypeLData[1], MainWindow.lgUserName + _ctypeLData[0]);

                DataRow myWriteDR = dt.NewRow();
                myWriteDR["Poriglink"] = _ctypeLData[2];
                myWriteDR["Prelalink"] = relaLink2;
                myWriteDR["Pjisangongshi"] = _objs[1];
                myWriteDR["Padddate"] = DateTime.Now.ToString();
                myWriteDR["Pstatetype"] = "0";
                myWriteDR["Ppid"] = _ctypeLData[1];
                myWriteDR["Pfromtype"] = _ctypeLData[0];
                myWriteDR["Ptagstable"] = _objs[2];
                myWriteDR["Pusername"] = MainWindow.lgUserName;
                myWriteDR["PZUPC"] = _jiamiMiaoshuStr2;
                myWriteDR["Pidprefix"] = _objs[4];
                myWriteDR["Plocalimgpath"] = myImgLocalPath;

                myWriteDR["Pisparent"] = "1";

                dt.Rows.Add(myWriteDR);

            }//获得有效而且自动一去重复的连接

            int cL = dt.Rows.Count;

            // The balance is checked against the valid row count before anything is charged or
            // inserted.
            if (cL > MainWindow.leftjifen)
            {
                this.Dispatcher.BeginInvoke(new ShowTip(showTip), "余额不足，添加失败");   
                tasks.isBulking = false;//结束批量操作了
                return; 
            }

            // Resets the progress display to 0 of cL, or restores the add button when cL is 0.
            this.Dispatcher.BeginInvoke(new AddOneDataRow(addOneDataRowDO), null, 0, cL);

            this.Dispatcher.BeginInvoke(new ShowRepeadLinks(showReapedLinks), reapedLinks, needDowncLindex, reapedLinks.Count, cL);

            if (cL < 1)
            {
                tasks.isBulking = false;//结束批量操作了
                return;      //没有有效链接  就返回
            }

            // 扣费 
            try
            {

                // The charge reply has the same two-layer JSON shape as the balance check, and
                // only "ReduceSucceed" continues with the decrypted new balance.
                string s2 = XWFSHY.aci6DvmQTO(cL);

                JObject jo2 = (Newtonsoft.Json.Linq.JObject)JsonConvert.DeserializeObject(s2);
                string jsonstr2 = (jo2["d"]).ToString();


                JObject j2 = (Newtonsoft.Json.Linq.JObject)JsonConvert.DeserializeObject(jsonstr2);
                //返回码
                string rcodeVal2 = (j2["rcode"]).ToString();
                //返回的消息
                string messageVal2 = (j2["msg"]).ToString();

                if (rcodeVal2 == "ReduceSucceed")
                {
                    string balanceInfo = XXTEA2.Decrypt(messageVal2, "");

                    MainWindow.leftjifen = Convert.ToInt32(balanceInfo);

                }//扣费 完成
                else
                {
                    // On a failed or throwing charge no rows are inserted and the window stays as
                    // it is.
                    tasks.isBulking = false;
                    return;
                }
            }
            catch {
                tasks.isBulking = false; return;
                // 扣费 失败
            }
            for (int i = 0; i < cL; i++)
            {
                DataRow mydr = dt.Rows[i];

                // The Pisparent value is written to the lazadaisparent column; the column list and
                // value list must stay in the same order.
                string _info0 =
                   "INSERT INTO prolist (poriglink,lazadaisparent,prelalink,pjisangongshi,padddate,pstatetype,ppid,pfromtype,ptagstable,pusername,pZUPC, pidprefix,plocalimgpath)  values ('" +
                   sqlEscape(mydr["Poriglink"]) + "','" +
                   sqlEscape(mydr["Pisparent"]) + "','" +
                   sqlEscape(mydr["Prelalink"]) + "','" +
                   sqlEscape(mydr["Pjisangongshi"]) + "','" +
                   sqlEscape(mydr["Padddate"]) + "','" +
                   sqlEscape(mydr["Pstatetype"]) + "','" +
                   sqlEscape(mydr["Ppid"]) + "','" +
                   sqlEscape(mydr["Pfromtype"]) + "','" +
                   sqlEscape(mydr["Ptagstable"]) + "','" +
                   sqlEscape(mydr["Pusername"]) + "','" +
                   sqlEscape(mydr["PZUPC"]) + "','" +
                   sqlEscape(mydr["Pidprefix"]) + "','" +
                   sqlEscape(mydr["Plocalimgpath"]) + "')";

                // A failed insert is retried once after 400 ms; a second failure only counts an
                // error and the loop goes on.
                try
                {
                    SQLiteHelper.ExecuteNonQuery(_info0);
                    needDownDataCount++;
                }
                catch
                {
                    // 采集时被阻止了
                    System.Threading.Thread.Sleep(400);
                    try
                    {
                        SQLiteHelper.ExecuteNonQuery(_info0);
                        needDownDataCount++;
                    }
                    catch
                    {
                        MainWindow.bkinfo.ibulkErrowCount++;
                    }
                }


                // Progress is pushed every 20 rows, so for 45 rows the updates show 1, 21 and 41;
                // downdatastart later shows completion.
                if (i % 20 == 0)
                {

                    this.Dispatcher.BeginInvoke(new AddOneDataRow(addOneDataRowDO), null, i + 1, cL);
                    MainWindow.bkinfo.ipbvalue = 100 * (i + 1) / cL;
                    MainWindow.bkinfo.ibulkstate = string.Format("{0}/{1}", i + 1, cL);
                }
            }

            // BeginInvoke returns at once, so these pauses space out the UI updates.
            Thread.Sleep(500);

            this.Dispatcher.BeginInvoke(new RefreshTasksDS(downdatastart));

            Thread.Sleep(2000);
            this.Dispatcher.BeginInvoke(new CloseWD(canDownData));

            tasks.isBulking = false;//结束批量操作了

            // Link records are written after isBulking is cleared; duplicate-key failures are
            // ignored one by one.
            foreach (string _item in goodLinks)
            {
                string _infosql = "INSERT INTO rlinkrecord (rusername,rlink) values ('" + sqlEscape(MainWindow.lgUserName) + "','" + sqlEscape(_item) + "')";
                try { SQLiteHelper.ExecuteNonQuery(_infosql); }
                catch { }// 任务记录插入时可能发生重复，不处理
            }
        }

        // 测试 检查
        private void button3_Click(object sender, RoutedEventArgs e)
        {
            // Runs a duplicate check on a fixed link and discards the result.
            checkrecord("http://detail.1688.com/offer/42112860280.html");
            
        }

        /// <summary>
        /// Returns true only when the current user already recorded this exact normalised link; any
        /// database error counts as not recorded.
        /// </summary>
        private bool checkrecord(string _p)
        {
            string _infosql = "SELECT COUNT(*) FROM rlinkrecord WHERE rlink='" + sqlEscape(_p) + "' And rusername='" + sqlEscape(MainWindow.lgUserName) + "'";
            try 
            {
                if (0 < Convert.ToInt32(SQLiteHelper.ExecuteScalar(_infosql)))
                {
                    return true; //重复的任务波以跳过
                }
            }
            catch { 
                
            }
            return false;
        }

        #endregion

        #region 分组线程开始采集数据
        //【按组】开始采集数据
        public void DownDataByGroupDo(Object _groupDownDRL)
        {
            // Each batch thread sets and clears this flag itself.
            tasks.isBulking = true;//开始批量操作了

            List<DataRow> _drl = (List<DataRow>)_groupDownDRL;

            for (int g = 0; g < _drl.Count; g++)
            {
                DataRow mydr = _drl[g];
                string[] _ctypeLData = StartNewTask.checkLinktype(mydr["poriglink"].ToString());
                if (_ctypeLData != null)
                {
                    //密钥-----------序列号 ----账户绑定--关联密钥----//
                    string _jiamiMiaoshuStr2 = XXTEA2.Encrypt(_ctypeLData[1], MainWindow.lgUserName + _ctypeLData[0]);
                    // Starts a link only when both the stored product id and the stored check
                    // value match values recomputed from the link and the current user name.
                    if (mydr["pZUPC"].ToString() == _jiamiMiaoshuStr2 && mydr["ppid"].ToString() == _ctypeLData[1])
                    {
                        // Each verified link gets its own background thread; the loop does not
                        // wait for it.
                        Thread thd_eachlink = new Thread(StartNewTask.startOneLink);
                        thd_eachlink.IsBackground = true;
                        thd_eachlink.Start(mydr);
                    }
                    else MainWindow.bkinfo.ibulkErrowCount++;
                }
                else MainWindow.bkinfo.ibulkErrowCount++; 

                haveDownDataCount++;

                // Percentage and count refer to all checked rows across batches, since
                // haveDownDataCount is shared by every batch thread.
                MainWindow.bkinfo.ipbvalue = 100 * haveDownDataCount / drList.Count;
                MainWindow.bkinfo.ibulkstate = string.Format("{0}/{1}", haveDownDataCount, drList.Count);

                // Pause per link depends on source and on whether all images are fetched; for a
                // non-WISH link with a wait value of 10 and all images on, it is 4200 ms.
                if (mydr["pfromtype"].ToString() == "WISH")
                {
                    if (MainWindow.downAllImg) Thread.Sleep(3100);
                    else Thread.Sleep(900);
                }
                else
                {
                    // Values above 45 restart at 1, capping the extra wait at 4500 ms.
                    if (MainWindow.downImgWaitTime > 45) MainWindow.downImgWaitTime = 1;
                    if (MainWindow.downAllImg) Thread.Sleep(3200 + 100 * MainWindow.downImgWaitTime);
                    else Thread.Sleep(2600);
                }
            }

            // Restores the base wait once this batch has finished.
            MainWindow.downImgWaitTime = 1;
            tasks.isBulking = false;//结束批量操作了
        }
        #endregion



        // 选择文件夹
        private void button2_Click(object sender, RoutedEventArgs e)
        {
            System.Windows.Forms.FolderBrowserDialog fbd = new System.Windows.Forms.FolderBrowserDialog();
            // The returned result is ignored; SelectedPath stays empty when no folder was chosen,
            // which the check below relies on.
            fbd.ShowDialog();
            if (fbd.SelectedPath != string.Empty)
            {
                textBox2.Text = fbd.SelectedPath;
                textBox2.ToolTip = textBox2.Text;
                Brush brush = new SolidColorBrush(Color.FromRgb(205, 197, 140));

                textBox2.BorderBrush = brush;
                // A chosen folder is saved immediately, so it is restored the next time the window
                // opens.
                writeSaveFolder(textBox2.Text);
            }
        }

        // 文本框失焦时验证保存有效目录
        private void textBox2_MouseLeave(object sender, System.Windows.Input.MouseEventArgs e)
        {
            // Runs every time the pointer leaves the box, saving a valid folder each time or
            // replacing invalid text with the marker.
            if (textBox2.Text.Trim() == "" || !Directory.Exists(textBox2.Text.Trim()))
            {
                textBox2.Text = "无效路径";
                Brush brush = new SolidColorBrush(Color.FromRgb(255, 0, 0));
                textBox2.BorderBrush = brush;
            }
            else
            {
                textBox2.ToolTip = textBox2.Text;
                Brush brush = new SolidColorBrush(Color.FromRgb(205, 197, 140));
                textBox2.BorderBrush = brush;
                writeSaveFolder(textBox2.Text);
            }
        }

        
        private void checkBox1_Checked(object sender, RoutedEventArgs e)
        {

        }

        private void checkBox1_Unchecked(object sender, RoutedEventArgs e)
        {

        }


        #region 勾选了数据，然后点击开始采集数据时
        
        // 开始采集数据
        void button1X_Click(object sender, RoutedEventArgs e)
        {
            // Collects rows whose pchecked column is true; ends quietly when no data or no checked
            // row exists.
            if (tasks.ds == null || tasks.ds.Tables[0] == null || tasks.ds.Tables[0].Rows.Count < 1) return;

            for (int i = 0; i < tasks.ds.Tables[0].Rows.Count; i++)
            {
                DataRow dr = tasks.ds.Tables[0].Rows[i];
                if (Convert.ToBoolean(dr["pchecked"]))
                {
                    drList.Add(dr);
                }
            }

            if (drList.Count < 1) return; //没有真确的数据行


            this.label3.Content = "数据采集中，采集完成前不要做其它操作。";

            // Binds the progress bar and counter to ipbvalue and ibulkstate of MainWindow.bkinfo,
            // which the batch threads update.
            this.progressBar1.SetBinding(ProgressBar.ValueProperty, new Binding("ipbvalue") { Source = MainWindow.bkinfo, Mode = BindingMode.OneWay });
            this.textBlock2.SetBinding(TextBlock.TextProperty, new Binding("ibulkstate") { Source = MainWindow.bkinfo, Mode = BindingMode.OneWay });

            //  000 ------ 决定是否要下载宝贝全部图片
            reLoadData.keepOldTDT = false; //重载数据时不保留原数据TDT的数据
            reLoadData.defaultweight = numericUpDown6.Value; //默认重量

            MainWindow.downAllImg = checkBox1.IsChecked == true ? true : false;
            MainWindow.markcolortext = checkBox2.IsChecked == true ? true : false;

            ((System.Windows.Controls.Button)sender).IsEnabled = false;  // 控制点了添加后无法再次提交
            Thread thread = new Thread(asynStartDownData);
            thread.IsBackground = true;
            thread.Start();
        }
        public void asynStartDownData()
        {
            tasks.isBulking = true;//开始批量操作了

            haveDownDataCount = 0;

            MainWindow.bkinfo.idisplay = true;
            MainWindow.bkinfo.ibulkType = "采集数据中";
            MainWindow.bkinfo.ipbvalue = 0;
            MainWindow.bkinfo.ibulkstate = "0/" + drList.Count.ToString();
            MainWindow.bkinfo.ibulkErrowCount = 0; 

            int _maxCL = 5500;          //每批次最大多少条
            // Ceiling division: 12000 rows give 2 full batches plus a remainder, so 3 batches of
            // 5500, 5500 and 1000.
            int _groupCC = drList.Count / _maxCL;   //多少批次
            if (drList.Count % _maxCL > 0) _groupCC++;

            List<DataRow>[] _drlGroup = new List<DataRow>[_groupCC];

            for (int i = 0; i < _groupCC; i++)
            {
                // The last batch takes only what remains, so GetRange never reads past the end of
                // drList.
                _drlGroup[i] = drList.GetRange(i * _maxCL, drList.Count > (i + 1) * _maxCL ? _maxCL : drList.Count - i * _maxCL);//获取当前循环值

                Thread thd_eachGroup = new Thread(DownDataByGroupDo);
                thd_eachGroup.IsBackground = true;
                thd_eachGroup.Start(_drlGroup[i]);

                // Batch threads start 2.1 seconds apart and then run concurrently.
                Thread.Sleep(2100);
            }
        }

        #endregion

    }


    
    /// <summary>
    /// Holds new links, a pricing module name and a DataSet exactly as passed to the constructor.
    /// </summary>
    class newtaskdata
    {
        public string newlinks;
        public string jjmodname;
        public DataSet ds;

        public newtaskdata(string _newlinks, string _jjmodname, DataSet _ds)
        {
            this.newlinks = _newlinks;
            this.jjmodname = _jjmodname;
            this.ds = _ds;
        }
    }

}
