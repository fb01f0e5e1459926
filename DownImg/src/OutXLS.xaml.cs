/*
 * Exports a list of product rows to batches of .xlsx workbooks and imports rows from such a
 * workbook back into the prolist table. Export runs on a background thread started by
 * buttonOut_Click. For each row, thOutdataStart fills one row of table 0 of tDS and one row per
 * seller SKU from getSSkus into table 1. Every countInGroup rows, and at the last row, it writes
 * the data, link and SKU workbooks and clears both tables. Import runs on another background
 * thread. It reads column D of the first sheet as JSON and passes each row's "datas" array to
 * JsonToDataRowX, which runs one INSERT per row. Both threads report progress through
 * Dispatcher.BeginInvoke, and the import save folder is kept in sysdata\initdata.act between runs.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System.Data;
using OfficeOpenXml;

namespace DownImg
{
    /// <summary>
    /// OutXLS.xaml 的交互逻辑
    /// </summary>
    public partial class OutXLS : Window
    {
        /// <summary>
        /// Path of the workbook being imported; buttonIn_Click sets it from textBoxInDir just
        /// before the import thread reads it.
        /// </summary>
        public string InXlsPath = "";
        /// <summary>
        /// Export target folder; only buttonDir_Click sets it, and buttonOut_Click refuses to start
        /// while it is empty.
        /// </summary>
        public string SavePath = "";
        public string SavePathDir = "";

        /// <summary>
        /// Rows to export, handed in by the list constructor; the export thread reads it by index
        /// while running.
        /// </summary>
        List<DataRow> OutXlsDRL = new List<DataRow>();

        /// <summary>
        /// Holds two work tables that tabeAddColums builds: table 0 gets one row per exported
        /// record, and table 1 gets one row per seller SKU. The export thread fills and clears them
        /// batch by batch, so they only ever hold the current batch.
        /// </summary>
        public DataSet tDS = new DataSet();

        public string LinkXlsxSavePathDir = "";
        public string LinkXlsxName = "";
        /// <summary>
        /// Full paths of the three workbooks for the current batch; they are recomputed whenever a
        /// batch starts and read when that batch is saved.
        /// </summary>
        public string CurrentLinkXlsxName = ""; //当前链接名字
        public string SkuXlsxSavePathDir = "";
        public string SkuXlsxName = "";
        public string CurrentSkuXlsxName = "";  //当前行链接名字
        public string DataXlsxSavePathDir = "";
        public string DataXlsxName = "";
        public string CurrentDataXlsxName = "";  //当前行数据名字

        /// <summary>
        /// Batch size. Each group of this many source rows goes to its own set of three workbooks,
        /// whose names carry the first and last row numbers.
        /// </summary>
        int countInGroup = 2000;  //每个文档2000行

        /// <summary>
        /// Export counters passed to completeOneDataRowTips as error/completed/total; the fields
        /// ending in 2 are the import counterparts used by completeOneDataRowTipsX.
        /// </summary>
        public int allrow = 0;
        public int errowblerow = 0;
        public int completedrow = 0;
        public int allrow2 = 0;
        public int errowblerow2 = 0;
        public int completedrow2 = 0;
        /// <summary>
        /// The parameterless constructor builds no tables and leaves OutXlsDRL empty, so
        /// buttonOut_Click returns at once on its Count check.
        /// </summary>
        public OutXLS()
        {
            InitializeComponent();

        }
        public OutXLS(List<DataRow> _outCsvDRL)
        {
            InitializeComponent();
            OutXlsDRL = _outCsvDRL;
            allrow = OutXlsDRL.Count;
            // Shows the counters as error/completed/total, so it starts at 0/0/N.
            label1.Content = string.Format("{0}/{1}/{2}", errowblerow, completedrow, allrow);
            // Pre-fills the import save folder from the value writeSaveFolder last stored.
            textBox2.Text = readSaveFolder();
            // With no rows, export is disabled, and the tables are only built when there is
            // something to export.
            if (allrow < 1)
            {
                buttonOut.IsEnabled = false;
            }
            else
            {
                tabeAddColums();

            }
        }
        /// <summary>
        /// Rebuilds tDS from scratch with two tables, whose column order the export thread relies
        /// on. Table 0 holds account, number, link, product JSON and time. Table 1 holds account,
        /// number, seller SKU, link and time. Writes go by index, so tr[3] must stay the
        /// product-data column.
        /// </summary>
        private void tabeAddColums()
        {
            tDS.Tables.Clear();
            DataTable tableP = new DataTable();
            tDS.Tables.Add(tableP);

            tDS.Tables[0].Columns.Add("导出账号", typeof(string));
            tDS.Tables[0].Columns.Add("原编号", typeof(string));
            tDS.Tables[0].Columns.Add("源链接", typeof(string));
            tDS.Tables[0].Columns.Add("产品数据", typeof(string));
            tDS.Tables[0].Columns.Add("导出时间", typeof(string));

            DataTable tableL = new DataTable();
            tDS.Tables.Add(tableL);

            tDS.Tables[1].Columns.Add("导出账号", typeof(string));
            tDS.Tables[1].Columns.Add("原编号", typeof(string));
            tDS.Tables[1].Columns.Add("Seller-Sku", typeof(string));
            tDS.Tables[1].Columns.Add("源链接", typeof(string));
            tDS.Tables[1].Columns.Add("导出时间", typeof(string));


        }

        private void buttonDir_Click(object sender, RoutedEventArgs e)
        {
            // Windows Forms folder picker; the path is trimmed and is taken only when the dialog
            // returns OK, so a cancel keeps the previous SavePath.
            System.Windows.Forms.FolderBrowserDialog dialog = new System.Windows.Forms.FolderBrowserDialog();
            dialog.ShowNewFolderButton = true;
            System.Windows.Forms.DialogResult result = dialog.ShowDialog();
            if (result == System.Windows.Forms.DialogResult.OK)
            {
                SavePath = dialog.SelectedPath.Trim();
                textBoxOutDir.Text = SavePath;
                textBoxOutDir.BorderBrush = System.Windows.Media.Brushes.Gray;


            }
        }

        private void buttonOut_Click(object sender, RoutedEventArgs e)
        {
            // Guards against a missing or empty row list, which would otherwise start a thread
            // with nothing to write.
            if(OutXlsDRL == null) { return; }
            if(OutXlsDRL.Count<1) { return; }
            if(string.IsNullOrEmpty(SavePath))
            {
                // A red border and a placeholder in the box mark the missing folder; SavePath
                // itself stays empty, so pressing again still refuses.
                textBoxOutDir.BorderBrush = System.Windows.Media.Brushes.Red;
                textBoxOutDir.Text = "请选择";
                
            }
            else
            {
                progressBarOut.Value = 0;
                if (OutXlsDRL.Count > 0)
                {
                    labelT1.Content = "数据导出中...";
                    // Disabling the button keeps a second export thread from sharing tDS and the
                    // counters with the first.
                    buttonOut.IsEnabled = false;

                    Thread th = new Thread(thOutdataStart);
                    // A background thread does not keep the process alive if the window's
                    // application exits during an export.
                    th.IsBackground = true;
                    th.Start();

                }

            }

        }
        public void thOutdataStart()
        {
            // The total is read again here, since the thread runs later than the constructor that
            // first set it.
            allrow = OutXlsDRL.Count;
            try
            {
                for (int i = 0; i < allrow; i++)
                {
                    DataRow odr = OutXlsDRL[i];
                    // One timestamp per source row, shared by its data row and all of its SKU
                    // rows.
                    string strDateTime = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss");
                    // A new batch starts at rows 0, 2000, 4000 and so on, and gets a new set of
                    // file names.
                    if (i % countInGroup == 0)
                    {
                        try
                        {
                            // "000#" pads to at least four digits: row index 0 gives "0001", and
                            // 12344 gives "12345" with no padding.
                            string startPunber = (i + 1).ToString("000#");
                            // The end number is the batch's last 1-based row, capped at the total.
                            // With 4500 rows: i=0 gives 2000 (2500>0), i=2000 gives 4000
                            // (2500>2000), i=4000 gives 4500 (2500>4000 is false).
                            string endPunber = ((OutXlsDRL.Count - countInGroup) > i ? (i + countInGroup) : OutXlsDRL.Count).ToString("000#");
                            // Names are a second-resolution timestamp plus the row range, for
                            // example 20240101120000-0001-2000; each of the three workbooks adds
                            // its own suffix.
                            string csvSaveBaseName = DateTime.Now.ToString("yyyyMMddHHmmss") + "-" + startPunber + "-" + endPunber;

                            CurrentDataXlsxName = SavePath + "\\" + csvSaveBaseName + "-数据记录表.xlsx";
                            CurrentSkuXlsxName = SavePath + "\\" + csvSaveBaseName + "-货源记录表.xlsx";
                            CurrentLinkXlsxName = SavePath + "\\" + csvSaveBaseName + "-链接记录表.xlsx";
                        }
                        catch
                        {
                            this.Dispatcher.BeginInvoke(new Action(() =>
                            {
                                labelT1.Content = "写文件出错，已停止导出";
                            }));
                            return;
                        }

                    }
                    //先排进表             
                    DataRow tr = tDS.Tables[0].NewRow();
                    // Column 3 starts as "-" and is replaced with the JSON of the row only when
                    // DataRowToJson returns an object.
                    tr[0] = MainWindow.lgUserName;
                    tr[1] = odr["number"].ToString();
                    tr[2] = odr["poriglink"].ToString();
                    tr[3] = @"-";
                    tr[4] = strDateTime;
                    tDS.Tables[0].Rows.Add(tr);

                    // Names of the fields passed to DataRowToJson together with the row.
                    List<string> columns = new List<string>() { "number", "pchecked", "lazadaisparent", "lazadaparentid", "lazadazhusku", "lazadafujiaskucount", "lazadapublishdate", "ptagstable", "pstate", "poldshipfee", "punfanyiimgs", "pcancsv", "lazadapublishdate", "pjisangongshi", "lazadapublishresult", "pUPC", "pZUPC" };
                    JObject objkeypan = DBoprations.DataRowToJson(odr, columns);
                    if (objkeypan != null)
                    { tr[3] = JsonConvert.SerializeObject(objkeypan); }

                    //Sku链接   
                    List<string> skus = getSSkus(odr);
                    foreach (string sskuo in skus)
                    {
                        DataRow trx = tDS.Tables[1].NewRow();
                        trx[0] = MainWindow.lgUserName;
                        trx[1] = odr["number"].ToString();
                        trx[2] = sskuo;
                        trx[3] = odr["poriglink"].ToString();
                        trx[4] = strDateTime;
                        tDS.Tables[1].Rows.Add(trx);
                    }
                    //保存
                    if ((i + 1) % countInGroup == 0 || i == OutXlsDRL.Count - 1)  //保存
                    {
                        //第一个表
                        if (tDS != null && tDS.Tables[0].Rows.Count > 0)
                        {
                            // The save runs when the batch is full ((i+1) divisible by 2000) or at
                            // the last row. Table 0 feeds both the data and the link workbook, so
                            // it is cleared only after both are written.
                            string durl = CurrentDataXlsxName;
                            // An existing file is deleted first, because ExcelPackage opened on an
                            // existing file would load that workbook instead of starting an empty
                            // one.
                            if (File.Exists(durl)) File.Delete(durl);

                            using (ExcelPackage dp = new ExcelPackage(new FileInfo(durl)))
                            {
                                ExcelWorksheet dw = dp.Workbook.Worksheets.Add("Sheet1");
                                // Row 1 gets the column names, and data starts at row 2; EPPlus
                                // cells are 1-based, so column index ci goes to cell ci+1.
                                for (int dii = 0; dii < tDS.Tables[0].Columns.Count; dii++)        //写标题
                                {
                                    dw.Cells[1, dii + 1].Value = tDS.Tables[0].Columns[dii].ColumnName.ToString();
                                }
                                int startR = 2;
                                for (int ri = 0; ri < tDS.Tables[0].Rows.Count; ri++)  //写内容
                                {
                                    for (int ci = 0; ci < tDS.Tables[0].Columns.Count; ci++)
                                    {
                                        // Every value is written as text through ToString, so the
                                        // workbook holds no numeric or date cells.
                                        dw.Cells[startR + ri, ci + 1].Value = tDS.Tables[0].Rows[ri][ci].ToString();
                                    }
                                }
                                dp.Save();
                            }
                            // The link workbook repeats table 0 but leaves column D blank. Its
                            // header there is "-" instead of "产品数据", so the import check on D1
                            // rejects this file.
                            string lurl = CurrentLinkXlsxName;
                            if (File.Exists(lurl)) File.Delete(lurl);
                            using (ExcelPackage lp = new ExcelPackage(new FileInfo(lurl)))
                            {
                                ExcelWorksheet lw = lp.Workbook.Worksheets.Add("Sheet1");
                                for (int lii = 0; lii < tDS.Tables[0].Columns.Count; lii++)        //写标题
                                {
                                    lw.Cells[1, lii + 1].Value = tDS.Tables[0].Columns[lii].ColumnName.ToString();
                                }
                                lw.Cells[1, 4].Value = "-";  //把第四块空出来
                                int startR = 2;
                                for (int ri = 0; ri < tDS.Tables[0].Rows.Count; ri++)  //写内容
                                {
                                    for (int ci = 0; ci < tDS.Tables[0].Columns.Count; ci++)
                                    {
                                        if (ci == 3) { continue; }  //第四列空出来
                                        lw.Cells[startR + ri, ci + 1].Value = tDS.Tables[0].Rows[ri][ci].ToString();
                                    }
                                    // Called once per row with that row's number from column 1,
                                    // while the link workbook is being built.
                                    DBoprations.savePupcToDBprolist(tDS.Tables[0].Rows[ri][1].ToString());
                                }
                                lp.Save();
                            }
                            tDS.Tables[0].Rows.Clear();

                        }
                        if (tDS != null && tDS.Tables[1].Rows.Count > 0)
                        {
                            // The SKU workbook is written from table 1 whenever it has rows, in
                            // the same save step as the other two.
                            string lurl = CurrentSkuXlsxName;
                            if (File.Exists(lurl)) File.Delete(lurl);
                            using (ExcelPackage lp = new ExcelPackage(new FileInfo(lurl)))
                            {
                                ExcelWorksheet lw = lp.Workbook.Worksheets.Add("Sheet1");
                                for (int lii = 0; lii < tDS.Tables[1].Columns.Count; lii++)        //写标题
                                {
                                    lw.Cells[1, lii + 1].Value = tDS.Tables[1].Columns[lii].ColumnName.ToString();
                                }

                                int startR = 2;
                                for (int ri = 0; ri < tDS.Tables[1].Rows.Count; ri++)  //写内容
                                {
                                    for (int ci = 0; ci < tDS.Tables[1].Columns.Count; ci++)
                                    {
                                        lw.Cells[startR + ri, ci + 1].Value = tDS.Tables[1].Rows[ri][ci].ToString();
                                    }
                                }
                                lp.Save();
                            }
                            // Clearing after the save keeps the next batch's workbook from
                            // repeating earlier rows.
                            tDS.Tables[1].Rows.Clear();
                        }
                    }
                    // Counts every row that got past this point, whether or not its batch has been
                    // saved yet.
                    completedrow++;
                    // Arguments go in the order errors, completed, total, matching the parameters
                    // of completeOneDataRowTips.
                    this.Dispatcher.BeginInvoke(new DelgOneDRcompleteShowTips(completeOneDataRowTips), errowblerow, completedrow, allrow);

                }
            }
            catch
            {
                // Any exception ends the loop at that row. Rows of an unsaved batch are not
                // written, and the export button stays disabled.
                this.Dispatcher.BeginInvoke(new Action(() =>
                {
                    labelT1.Content = "导出出错，已停止导出";
                }));
            }
        }
        /// <summary>
        /// Runs on the UI thread. Once errors plus completed reach the total, it shows 100 and the
        /// done message. Otherwise it uses integer percent: 150 of 400 gives 100*150/400 = 37. The
        /// total is never 0 here, because the export only starts with at least one row.
        /// </summary>
        public void completeOneDataRowTips(int _ELindex, int _CLindex, int _allLcount)
        {
            if (_CLindex + _ELindex >= _allLcount)
            {
                progressBarOut.Value = 100;
                labelT1.Content = "导出完成";


            }
            else
            {
                progressBarOut.Value = 100 * _CLindex / _allLcount;
            }
            label1.Content = string.Format("{0}/{1}/{2}", _ELindex, _CLindex, _allLcount);

        }

        /// <summary>
        /// 获取到一个完整的字符串sku文件名，线程模式
        /// </summary>
        /// <param name="_copyDR"></param>
        /// <returns></returns>
        internal static List<string> getSSkus(DataRow _copyDR)
        {
            List<string> buildFullnamelist = new List<string>();           

            // An empty or missing SKU-image field yields the single name "-".
            if (_copyDR["lazadaskuimages"] == null || string.IsNullOrEmpty(_copyDR["lazadaskuimages"].ToString().Trim())) { buildFullnamelist.Add("-"); return buildFullnamelist; }

            // A value that is not a JSON array throws here, outside the per-element try, so the
            // exception reaches the caller's catch.
            JArray skuStructlist = (JArray)JsonConvert.DeserializeObject(_copyDR["lazadaskuimages"].ToString());

            foreach (JToken ojt in skuStructlist)
            {
                try
                {
                    // Elements whose "sku" is missing, has no values or is an empty array add
                    // nothing.
                    if(ojt["sku"] ==null) { continue; }
                    if(!ojt["sku"].HasValues) { continue; }
                        if(((JArray)ojt["sku"]).Count <1 ) { continue; }

                    JArray skulist = (JArray)ojt["sku"];
                    // && binds tighter than ||, so this matches exactly two entries named
                    // color_family and size, in either order. Every other shape takes the
                    // concatenation branch below.
                    if (skulist.Count == 2 && (skulist[0]["name"].ToString() == "color_family" && skulist[1]["name"].ToString() == "size" || skulist[1]["name"].ToString() == "color_family" && skulist[0]["name"].ToString() == "size"))
                    {
                        //颜色在前
                        JToken job1 = skulist[0];
                        // The two entries are sorted into colour and size roles, so the name
                        // always puts the colour before the size.
                        JToken job2 = skulist[1];
                        JToken jobColor;
                        JToken jobsize;
                        if (job1["name"].ToString() == "color_family" && job2["name"].ToString() == "size")
                        {
                            jobColor = job1;
                            jobsize = job2;
                        }
                        else
                        {
                            jobColor = job2;
                            jobsize = job1;
                        }
                        // Sizes are split on commas and newlines, and empty pieces are dropped.
                        // "S, M" gives "S" and " M", and the Trim below turns the second into "M".
                        string[] skusizes = jobsize["value"].ToString().Split(new[] { ',', '\n' }, StringSplitOptions.RemoveEmptyEntries);
                        if (skusizes.Length != 0)
                        {
                            foreach (string s in skusizes)
                            {
                                string sizec = s.Trim();
                                // Removes every run of non-alphanumeric characters. Colour "Light
                                // Blue" with size "M" gives the tag LightBlue-M.
                                Regex rez = new Regex(@"[^a-zA-Z0-9]+");
                                string imgtagStr = rez.Replace(jobColor["value"].ToString(), "") + "-" + rez.Replace(sizec, "");
                                // The name is prefix + number, then lazadaskuy with symbols turned
                                // to spaces and passed through upFirstcharWithoutBlank, then the
                                // colour-size tag.
                                string newSName = _copyDR["pidprefix"].ToString() + _copyDR["number"].ToString() + "-" + PublicFunctions.upFirstcharWithoutBlank(rez.Replace(_copyDR["lazadaskuy"].ToString(), " ")).Trim() + "-" + imgtagStr; ;

                                // All spaces are removed. The two "--" passes shrink a run of up
                                // to four dashes to one: "----" becomes "--", then "-".
                                newSName = newSName.Replace(" ", "");
                                newSName = newSName.Replace("--", "-");
                                newSName = newSName.Replace("--", "-");
                                buildFullnamelist.Add(newSName);
                            }
                        }
                        else { buildFullnamelist.Add("-"); }
                    }
                    else {

                        // Otherwise the values of all sku entries are joined in order, and symbols
                        // are stripped from the result: "Red" and "XL" give "RedXL".
                        string colorSizehead = string.Empty;
                        foreach (JToken x in (JArray)ojt["sku"])
                        {
                            colorSizehead += x["value"].ToString();
                        }
                        Regex rez = new Regex(@"[^a-zA-Z0-9]+");
                        string newSName = _copyDR["pidprefix"].ToString() + _copyDR["number"].ToString() + "-" + PublicFunctions.upFirstcharWithoutBlank(rez.Replace(_copyDR["lazadaskuy"].ToString(), " ")).Trim() + "-" + rez.Replace(colorSizehead, "");
                        newSName = newSName.Replace(" ", "");
                        newSName = newSName.Replace("--", "-");
                        newSName = newSName.Replace("--", "-");
                        buildFullnamelist.Add(newSName);
                    }


                }
                catch { buildFullnamelist.Add("--"); }

            }
            if (buildFullnamelist.Count > 0)
            {
                return buildFullnamelist;
            }
            else
            {
                // If the array had no usable elements, "--" is returned, so the caller still
                // writes one SKU row.
                buildFullnamelist.Add("--");
                return buildFullnamelist;
            }

        }

        private void button2_Click(object sender, RoutedEventArgs e)
        {
            System.Windows.Forms.FolderBrowserDialog dialog = new System.Windows.Forms.FolderBrowserDialog();
            dialog.ShowNewFolderButton = true;
            // The dialog result is ignored. A non-empty SelectedPath is taken as the choice and
            // saved at once.
            dialog.ShowDialog();
            if (dialog.SelectedPath != string.Empty)
            {
                textBox2.Text = dialog.SelectedPath;
                textBox2.ToolTip = textBox2.Text;
                textBox2.BorderBrush = System.Windows.Media.Brushes.Gray;
                writeSaveFolder(textBox2.Text);
            }
        }

        private void textBox2_MouseLeave(object sender, System.Windows.Input.MouseEventArgs e)
        {
            // Leaving the box checks that the folder exists. A bad value is overwritten with a
            // placeholder; a good one is saved.
            if (textBox2.Text.Trim() == "" || !System.IO.Directory.Exists(textBox2.Text.Trim()))
            {
                textBox2.Text = "无效路径";
                textBox2.BorderBrush = System.Windows.Media.Brushes.Red;
            }
            else
            {
                textBox2.ToolTip = textBox2.Text;
                textBox2.BorderBrush = System.Windows.Media.Brushes.Gray;
                writeSaveFolder(textBox2.Text);
            }
        }

        private string readSaveFolder()
        {
            // Returns the stored folder trimmed, or "" when the file does not exist yet; the value
            // is not checked as a directory here.
            if (File.Exists(AppDomain.CurrentDomain.BaseDirectory + "sysdata\\initdata.act"))
            {
                string strpath = AppDomain.CurrentDomain.BaseDirectory;
                FileStream fs = new FileStream(strpath + "sysdata\\initdata.act", FileMode.OpenOrCreate);
                StreamReader m_streamReader = new StreamReader(fs, Encoding.Default);
                //从数据流中读取每一行，直到文件的最后一行
                string content = m_streamReader.ReadToEnd().Trim();

                m_streamReader.Close();
                fs.Close();
                return content;
            }
            return "";
        }
        private void writeSaveFolder(string _path)
        {
            // The sysdata folder must already exist, since FileStream creates the file but not its
            // directory.
            FileStream fs = new FileStream(AppDomain.CurrentDomain.BaseDirectory + "sysdata\\initdata.act", FileMode.OpenOrCreate);
            StreamWriter m_streamWriter = new StreamWriter(fs, Encoding.Default);
            //开始写入
            fs.Seek(0, SeekOrigin.Begin);
            // Truncating before writing means a shorter path leaves no tail from an earlier,
            // longer one.
            fs.SetLength(0);
            m_streamWriter.Write(_path);
            //关闭流
            m_streamWriter.Close();
            fs.Close();
        }



        private void buttonDir2_Click(object sender, RoutedEventArgs e)
        {
            System.Windows.Forms.OpenFileDialog dialog = new System.Windows.Forms.OpenFileDialog();
            dialog.Title = "选择文件";
            dialog.Filter = "XLSX Files (*.xlsx)|*.xlsx|XLS Files (*.xls)|*.xls";
            dialog.RestoreDirectory = true;
            System.Windows.Forms.DialogResult result = dialog.ShowDialog();
            if (result == System.Windows.Forms.DialogResult.OK)
            {
                // Only the path is stored here. The file is checked for existence when
                // buttonIn_Click runs.
                textBoxInDir.Text = dialog.FileName;
                
            }
            else { }
        }

        private void buttonIn_Click(object sender, RoutedEventArgs e)
        {
            if (textBox2.Text.Trim() == "" || !System.IO.Directory.Exists(textBox2.Text.Trim()))
            {
                textBox2.Text = "无效路径";
                textBox2.BorderBrush = System.Windows.Media.Brushes.Red;
            }
            else
            {
                // The folder is stored in StartNewTask.saveFolder before the thread starts,
                // because JsonToDataRowX builds plocalimgpath from it.
                StartNewTask.saveFolder = textBox2.Text;
            if (textBoxInDir.Text.Trim()=="" || !System.IO.File.Exists(textBoxInDir.Text.Trim()))
            {
                textBoxInDir.Text = "无效路径";
                    textBoxInDir.BorderBrush = System.Windows.Media.Brushes.Red;
            }
            else
            {
                    InXlsPath = textBoxInDir.Text.Trim();
                    // The button comes back only on the early-stop paths below, not after a full
                    // import.
                    buttonIn.IsEnabled = false;
                    labelT11.Content = "导入中...";
                    Thread th = new Thread(() =>
                    {
                        try
                        {
                            using (ExcelPackage threadP = new ExcelPackage(new FileInfo(InXlsPath)))
                            {
                                // EPPlus 4 on .NET Core counts sheets from 0 unless told otherwise.
                                threadP.Compatibility.IsWorksheets1Based = true;
                                ExcelWorksheet worksheet = threadP.Workbook.Worksheets[1]; //第一个sheet
                                // Only a sheet whose D1 holds the data-workbook header is
                                // accepted. An empty D1 throws on ToString and ends in the
                                // read-error message.
                                if (worksheet.Cells[1, 4].Value.ToString() == "产品数据")
                                {
                                    int maxrow = worksheet.Dimension.End.Row;

                                    // The first row is the header, so the total is the last used
                                    // row minus one; a sheet with only a header stops below.
                                    allrow2 = maxrow - 1;
                                    completedrow2 = 0;
                                    errowblerow2 = 0;
                                    if (maxrow > 1)
                                    {
                                        // Each row counts as either completed or error, so errors
                                        // plus completed reach allrow2 at the last row and
                                        // completeOneDataRowTipsX shows the done message.
                                        for (int irow = 2; irow <= maxrow; irow++) //从第二行开始
                                        {
                                            // A null cell reads as "", which fails to parse below
                                            // and counts as an error.
                                            string strJcontent = Convert.ToString(worksheet.Cells[irow, 4].Value);
                                            try
                                            {
                                                // Column D must be a JSON object whose "datas"
                                                // property is an array of single-property objects;
                                                // anything else throws and counts as an error.
                                                JObject Jo = (JObject)JsonConvert.DeserializeObject(strJcontent);
                                                JArray datas = (JArray)Jo["datas"];
                                                int rtX = JsonToDataRowX(datas, null);
                                                // A zero or negative result counts as an error.
                                                if (rtX > 0)
                                                { completedrow2++; }
                                                else
                                                { errowblerow2++; }
                                            }
                                            catch
                                            {
                                                errowblerow2++;
                                            }
                                            // Passed as errors, completed, total, the same order
                                            // as in the export.
                                            this.Dispatcher.BeginInvoke(new DelgOneDRcompleteShowTips(completeOneDataRowTipsX), errowblerow2, completedrow2, allrow2);

                                        }
                                    }
                                    else 
                                    {
                                        this.Dispatcher.BeginInvoke(new Action(() =>
                                        {
                                            labelT11.Content = "表格中无数据，已停止导入";
                                            buttonIn.IsEnabled = true;
                                        }));
                                        return;
                                    }

                                }
                                else
                                {
                                    // The message and the button re-enable are queued as two
                                    // separate dispatcher calls, which run in the order they were
                                    // queued.
                                    this.Dispatcher.BeginInvoke(new Action(() =>
                                    {
                                        labelT11.Content = "表格格式错误，已停止导入";
                                    }));
                                    this.Dispatcher.BeginInvoke(new Action(() =>
                                    {
                                        buttonIn.IsEnabled = true;
                                    }));
                                    return;

                                }
                            }
                        }
                        catch
                        {
                            this.Dispatcher.BeginInvoke(new Action(() =>
                            {
                                labelT11.Content = "读取文件出错，检查文件是否被其它软件打开着";
                            }));
                            this.Dispatcher.BeginInvoke(new Action(() =>
                            {
                                buttonIn.IsEnabled = true;
                            }));
                            return;
                        }
                    });
                    th.IsBackground = true;
                    th.Start();

                }
            }
        }
        /// <summary>
        /// Import twin of completeOneDataRowTips, driving the import progress bar and labels.
        /// allrow2 is at least 1 whenever it is called.
        /// </summary>
        public void completeOneDataRowTipsX(int _ELindex, int _CLindex, int _allLcount)
        {
            if (_CLindex + _ELindex >= _allLcount)
            {
                progressBarIn.Value = 100;
                labelT11.Content = "导入完成";


            }
            else
            {
                progressBarIn.Value = 100 * _CLindex / _allLcount;
            }
            label11.Content = string.Format("{0}/{1}/{2}", _ELindex, _CLindex, _allLcount);

        }

        /// <summary>
        /// 将一组键值对写入 prolist 表
        /// </summary>
        /// <param name="_JkeyValuePairs"></param>
        /// <param name="_excolumns"></param>
        /// <returns></returns>
        public int JsonToDataRowX(JArray _JkeyValuePairs, List<string> _excolumns)
        {
            // -2 marks a missing or empty array; the import counts any result of 0 or less as an
            // error.
            if (_JkeyValuePairs == null) return -2;
            if (_JkeyValuePairs.Count < 1) return -2;

            // Default exclusions: these columns are never copied from the array. pZUPC is in the
            // list, so the value appended after the loop is the only pZUPC column.
            if (_excolumns == null) _excolumns = new List<string>() { "number", "pchecked", "pbrand", "lazadaisparent", "lazadaparentid", "lazadazhusku", "lazadafujiaskucount", "lazadapublishdate", "ptagstable", "pstate", "pcancsv", "lazadapublishdate", "pjisangongshi", "lazadapublishresult", "pUPC", "pZUPC" };

            string _pid = "";
            string _from = "";

            string _cols = "";
            string _vals = "";

            foreach (JObject jk in _JkeyValuePairs)
            {
                // Only the first property of each object is used, and extra properties are
                // ignored. An element that is not an object throws the cast and fails the whole
                // row.
                List<JProperty> tem = jk.Properties().ToList();
                if (tem.Count < 1) { continue; }

                string _c = tem[0].Name.Trim();

                if (_excolumns.Contains(_c)) { continue; }
                // A name is pasted into the SQL text only if it looks like an identifier (a letter
                // or underscore, then letters, digits or underscores); other names are skipped.
                if (!Regex.IsMatch(_c, "^[A-Za-z_][A-Za-z0-9_]*$")) { continue; }
                string _v = tem[0].Value.ToString().Trim();

                // Three columns are overwritten: a new local image path under the save folder
                // (file time plus a random code), the current user name, and the fixed state type
                // "12".
                if (_c == "plocalimgpath") _v = StartNewTask.saveFolder + "\\" + DateTime.Now.ToFileTime() + PublicFunctions.CreateRandomCode();
                if (_c == "pusername") _v = MainWindow.lgUserName;
                if (_c == "pstatetype") _v = "12";    //导入数据为OMV


                // ppid and pfromtype are kept to build pZUPC after the loop; if either is absent,
                // its value stays "".
                if (_c == "ppid") { _pid = _v; }
                if (_c == "pfromtype") { _from = _v; }

                _cols += string.Format("{0},", _c);
                // Values go in single quotes with each ' doubled, so a value such as O'Neil stays
                // one SQL literal.
                _vals += string.Format("'{0}',", _v.Replace("'", "''"));

            }

            //补充pZUPC
            _cols += string.Format("{0},", "pZUPC");
            // With [{"ppid":"7"},{"pfromtype":"2"}] this gives columns ppid,pfromtype,pZUPC and
            // values '7','2' plus the Encrypt of "7" keyed by user name + "2".
            _vals += string.Format("'{0}',", XXTEA2.Encrypt(_pid, MainWindow.lgUserName + _from).Replace("'", "''"));  //按 pid,username + from的编码值
            // Trim(',') drops the trailing comma left by each append. The column list is never
            // empty, because pZUPC is always added.
            string sqnonquery = "INSERT INTO prolist (" + _cols.Trim(',') + ") VALUES (" + _vals.Trim(',') + ")";
            try
            {
                // Returns what ExecuteNonQuery reports, and -1 if it throws, so the import thread
                // can count the row as done or as an error.
                return SQLiteHelper.ExecuteNonQuery(sqnonquery);
            }
            catch
            {
                return -1;
            }

        }

        /// <summary>
        /// Only the int, int, int signature matters for binding; the values land in the handler's
        /// parameters in the order passed (errors, completed, total).
        /// </summary>
        private delegate void DelgOneDRcompleteShowTips(int _CLindex, int _ALindex, int _allLcount);
        private delegate void DelgShowTips(string tips);

    }
}
