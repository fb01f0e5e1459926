/*
 * A window that switches the app's SQLite connection to another database file chosen by the user
 * and rewrites that file's prolist rows for the current user. Picking a file fills newdbPath; the
 * import button either goes back to the default data\prodata.db or starts a background thread that
 * points SQLiteHelper at the new file, updates each row, and reports progress to the UI through
 * the Dispatcher. The reset button and the default-path case both delete sysdata\daoyupath.act,
 * and a successful import writes the chosen path into it.
 */
using System;
using System.Data;
using System.IO;
using System.Text;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Shapes;
using System.Windows.Threading;

namespace DownImg
{
    /// <summary>
    /// daoyu.xaml 的交互逻辑
    /// </summary>
    public partial class daoyu : Window
    {
        /// <summary>
        /// Full path of the chosen .db file; stays empty until a file is picked, and the import
        /// thread reads it when building image paths.
        /// </summary>
        string newdbPath = "";


        /// <summary>
        /// Matches completeOneDataRowTips so the worker thread can queue UI updates with
        /// Dispatcher.BeginInvoke.
        /// </summary>
        private delegate void DelgOneDRcompleteShowTips(int _CLindex, int _ALindex, string _A);

        public daoyu()
        {
            InitializeComponent();

            string sfullPath = System.AppDomain.CurrentDomain.BaseDirectory;
            // The reset button is enabled only when the current connection string differs from the
            // one built for the default database beside the executable.
            string constr = "Data Source=" + sfullPath + "data\\prodata.db;Pooling=true;FailIfMissing=false";
            if (SQLiteHelper.ConnectionString == constr)
            {
                button2.IsEnabled = false;
            }
            else
            {
                button2.IsEnabled = true;
            }
        }
        public void completeOneDataRowTips(int _CLindex, int _ALindex, string _A)
        {
            // Clamps the done count so the bar never passes 100%.
            if (_CLindex > _ALindex) _CLindex = _ALindex;
            if (_ALindex > 0)
            {
                // Integer percentage, e.g. 3 of 8 rows gives 300 / 8 = 37; the zero guard skips
                // this when there are no rows.
                this.progressBar.Value = 100 * _CLindex / _ALindex;
            }
            this.textBlock.Text = String.Format("{0}/{1}", _CLindex, _ALindex);
            this.label1.Content = _A;
        }
        private void button_Click(object sender, RoutedEventArgs e)
        {
            System.Windows.Forms.OpenFileDialog file = new System.Windows.Forms.OpenFileDialog();
            file.InitialDirectory = "D:\\";
            file.Filter = "database (*.db)|*.db|All files (*.*)|*.*";
            file.FilterIndex = 1;
            file.RestoreDirectory = true;
            if (file.ShowDialog() == System.Windows.Forms.DialogResult.OK)
            {
                newdbPath = file.FileName;
                this.textBox.Text= newdbPath;
                // Overwrites the full path just set, so the box ends up showing only the file's
                // folder.
                this.textBox.Text = System.IO.Path.GetDirectoryName(newdbPath);
            }
        }

        private void button1_Click(object sender, RoutedEventArgs e)
        {
            // Does nothing until an existing file has been chosen.
            if (string.IsNullOrEmpty(newdbPath)) return;
            if (!System.IO.File.Exists(newdbPath)) return;

            string sfullPath = System.AppDomain.CurrentDomain.BaseDirectory;
            string defaultDbPath = sfullPath + "data\\prodata.db";

            // Choosing the default database itself only switches back to it, refreshes the task
            // list and drops the saved import path, with no row rewriting.
            if (newdbPath == defaultDbPath)
            {
                this.label1.Content = "导入完成";
                SQLiteHelper.changeConnectionStringStrTo(defaultDbPath);
                if (MainWindow.Ctasks != null)
                {
                    MainWindow.Ctasks.filldata(0);
                }

                if (File.Exists(System.AppDomain.CurrentDomain.BaseDirectory + "sysdata\\daoyupath.act"))
                {
                    File.Delete(System.AppDomain.CurrentDomain.BaseDirectory + "sysdata\\daoyupath.act");
                }
            }
            else
            {
                SQLiteHelper.changeConnectionStringStrTo(newdbPath);
                // Row rewriting runs on a background thread so the window stays responsive; it
                // ends with the process if the app closes.
                Thread pnotifyMVThread = new Thread(getNewData);
                pnotifyMVThread.IsBackground = true;
                pnotifyMVThread.Start();
            }
        }

        private static string sqlText(object _value)
        {
            // Doubles single quotes for use inside a SQL string literal, e.g. O'Brien becomes
            // O''Brien.
            return _value.ToString().Replace("'", "''");
        }

        private void getNewData()
        {
            DataSet tds;
            try
            {
                string cmdText = "SELECT * FROM prolist";
                // Reads from the newly connected file, because the connection string was switched
                // before this thread started.
                tds = SQLiteHelper.ExecuteDataSet(cmdText);

                int ALindex = tds.Tables[0].Rows.Count;
                if (ALindex > 0)
                {
                    string strsql = "";
                    string xnewPath = System.IO.Path.GetDirectoryName(newdbPath);
                    int errCount = 0;
                    for (int index = 0; index < ALindex; index++)
                    {
                        try
                        {
                            System.Data.DataRow _drow = tds.Tables[0].Rows[index];
                            _drow["pjisangongshi"] = "系统预置";
                            _drow["pusername"] = MainWindow.lgUserName;
                            // pZUPC is recomputed from the row's Ppid, keyed by the logged-in user
                            // name joined with the row's Pfromtype.
                            _drow["pZUPC"] = XXTEA2.Encrypt(tds.Tables[0].Rows[index]["Ppid"].ToString(), MainWindow.lgUserName + tds.Tables[0].Rows[index]["Pfromtype"]);

                            string imgStr = _drow["plocalimgpath"].ToString();
                            string imgFolder = Directory.GetParent(imgStr).ToString();
                            // Moves the image path into the new database's folder, e.g.
                            // C:\old\img\a.jpg with parent C:\old\img becomes E:\pack\a.jpg when
                            // the file sits in E:\pack.
                            _drow["plocalimgpath"] = imgStr.Replace(imgFolder, xnewPath);
                            strsql = "UPDATE prolist SET plocalimgpath='" + sqlText(_drow["plocalimgpath"]) + "', pZUPC='" + sqlText(_drow["pZUPC"]) + "',pusername='" + sqlText(_drow["pusername"]) + "',pjisangongshi='" + sqlText(_drow["pjisangongshi"]) + "'  WHERE number = '" + sqlText(_drow["number"]) + "'";
                            // Progress is posted before the UPDATE runs, so the label shows the
                            // row being written.
                            this.Dispatcher.BeginInvoke(new DelgOneDRcompleteShowTips(completeOneDataRowTips), index+1, ALindex, _drow["number"].ToString());
                            int tint_rows = SQLiteHelper.ExecuteNonQuery(strsql);
                        }
                        catch (Exception _e)
                        {
                            // A failing row is only counted; the loop goes on with the next one
                            // and the total appears in the final message.
                            errCount++;
                        }
                    }
                    if (MainWindow.Ctasks != null)
                    {
                        MainWindow.Ctasks.filldata(0);
                    }
                    // Saves the imported path only after every row was attempted.
                    writeSaveFolder(newdbPath);
                    this.Dispatcher.BeginInvoke(new DelgOneDRcompleteShowTips(completeOneDataRowTips), ALindex, ALindex, errCount > 0 ? string.Format("导入完成，{0}条出错", errCount) : "导入完成");
                }
                else
                {
                    // An empty prolist is treated like a read failure: the connection goes back to
                    // its reset value and an error message is shown.
                    SQLiteHelper.resetConnectionStringStr();
                    tds = null;
                    this.Dispatcher.BeginInvoke(new DelgOneDRcompleteShowTips(completeOneDataRowTips), 0, 0, "表结构错误");
                    return;
                }

            }
            catch (Exception _e)
            {
                SQLiteHelper.resetConnectionStringStr();
                tds = null;
                this.Dispatcher.BeginInvoke(new DelgOneDRcompleteShowTips(completeOneDataRowTips), 0, 0, "表结构错误");
            }
        }

        private void writeSaveFolder(string _path)
        {
            // OpenOrCreate followed by SetLength(0) empties an existing file, so a shorter path
            // leaves no old bytes behind.
            FileStream fileStream = new FileStream(System.AppDomain.CurrentDomain.BaseDirectory + "sysdata\\daoyupath.act", FileMode.OpenOrCreate);
            //将数据写入到指定文件
            StreamWriter streamWriter = new StreamWriter(fileStream, Encoding.Default);
            fileStream.Seek(0, SeekOrigin.Begin);
            fileStream.SetLength(0);
            streamWriter.Write(_path);
            streamWriter.Close();
            fileStream.Close();
        }

        private void button2_Click(object sender, RoutedEventArgs e)
        {
            string sfullPath = System.AppDomain.CurrentDomain.BaseDirectory;
            string constr =  "Data Source=" + sfullPath + "data\\prodata.db;Pooling=true;FailIfMissing=false";
            // Already on the default database: nothing to reset, so the button is just disabled.
            if (SQLiteHelper.ConnectionString == constr)
            {
                button2.IsEnabled = false;
            }
            else
            {
                this.label1.Content = "复位完成";
                string newpath = sfullPath + "data\\prodata.db";
                // Switches back to the default file, refreshes the task list and deletes the saved
                // path, the same steps as importing the default file.
                SQLiteHelper.changeConnectionStringStrTo(newpath);
                if (MainWindow.Ctasks != null)
                {
                    MainWindow.Ctasks.filldata(0);
                }
                if (File.Exists(System.AppDomain.CurrentDomain.BaseDirectory + "sysdata\\daoyupath.act"))
                {
                    File.Delete(System.AppDomain.CurrentDomain.BaseDirectory + "sysdata\\daoyupath.act");
                }
            }
           
        }
    }
}
