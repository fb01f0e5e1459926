/*
 * A window for choosing a save folder and starting a sync of records from a server into the local
 * database. The folder path is kept in a text file under sysdata in the application directory. It
 * is read when the window is built and rewritten whenever a valid path is chosen or typed. The
 * number of records available to sync is fetched on a background thread, and the start button is
 * enabled only for a positive count while no sync is running. Starting a sync checks the folder
 * and re-queries the count. It then sets the shared progress fields in MainWindow.bkinfo, counts
 * down and closes the window. After that it fetches, confirms and stores batches of links until
 * the count is reached or a step fails.
 */
using System;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Management;
using System.Threading;
using System.Windows.Interop;
using System.IO;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using DownImg;
using System.Web;
using System.Data.SQLite;

namespace DownImg
{
    /// <summary>
    /// TongBuProduct.xaml 的交互逻辑
    /// </summary>
    public partial class TongBuProduct : Window
    {
        public TongBuProduct()
        {
            InitializeComponent();
            // Empty when the settings file does not exist yet.
            textBox2.Text = readSaveFolder();
            // Returns at once; the label and button are updated later from the background query.
            DispalyCanTongbuCount();
        }

        /// <summary>
        /// 选择保存目录
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void button2_Click(object sender, RoutedEventArgs e)
        {
            System.Windows.Forms.FolderBrowserDialog folder = new System.Windows.Forms.FolderBrowserDialog();
            folder.ShowDialog();
            // A cancelled dialog leaves SelectedPath empty, so the current path and the file stay
            // unchanged.
            if (folder.SelectedPath != string.Empty)
            {
                textBox2.Text = folder.SelectedPath;
                textBox2.ToolTip = textBox2.Text;
                Brush br = new SolidColorBrush(Color.FromRgb(205, 197, 140));
                textBox2.BorderBrush = br;
                writeSaveFolder(textBox2.Text);
            }
        }
        /// <summary>
        /// 地址框鼠标离开时校验地址，有效则保存
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void textBox2_MouseLeave(object sender, MouseEventArgs e)
        {
            // An empty or non-existent path is replaced with the "无效路径" text and a red border and
            // is not saved. That text is itself not a directory, so button_Click rejects it until
            // a valid path is entered.
            if (textBox2.Text.Trim() == "" || !System.IO.Directory.Exists(textBox2.Text.Trim()))
            {
                textBox2.Text = "无效路径";
                Brush br = new SolidColorBrush(Color.FromRgb(255, 0, 0));
                textBox2.BorderBrush = br;
                return;
            }
            textBox2.ToolTip = textBox2.Text;
            Brush b = new SolidColorBrush(Color.FromRgb(205, 197, 140));
            textBox2.BorderBrush = b;
            writeSaveFolder(textBox2.Text);
        }
        private string readSaveFolder()
        {
            // The whole file is read and trimmed as the path; a missing file yields "".
            if (System.IO.File.Exists(AppDomain.CurrentDomain.BaseDirectory + "sysdata\\initdata.act"))
            {
                string path = System.AppDomain.CurrentDomain.BaseDirectory;
                FileStream fs = new FileStream(path + "sysdata\\initdata.act", FileMode.OpenOrCreate);
                StreamReader strw = new StreamReader(fs, System.Text.Encoding.Default);
                string strroot = strw.ReadToEnd().Trim();
                strw.Close();
                fs.Close();
                return strroot;
            }
            return "";
        }

        private void writeSaveFolder(string _path)
        {
            // Uses the same Default encoding as readSaveFolder, so non-ASCII paths read back
            // unchanged.
            FileStream fs = new FileStream(AppDomain.CurrentDomain.BaseDirectory + "sysdata\\initdata.act", FileMode.OpenOrCreate);
            StreamWriter streamWriter = new StreamWriter(fs, System.Text.Encoding.Default);
            fs.Seek(0, SeekOrigin.Begin);
            // Truncates before writing so a shorter path does not leave trailing characters of the
            // old one.
            fs.SetLength(0);
            streamWriter.Write(_path);
            streamWriter.Close();
            fs.Close();
        }
        public void DispalyCanTongbuCount()
        {
            // The count query runs on a background thread, and its result is passed to the UI
            // thread through the Dispatcher.
            Thread th = new Thread(() =>
            {
                string count = TongbuClient.GetCanTongbuCount();
                if (string.IsNullOrEmpty(count))
                {
                    count = "查询出错";
                }
                this.Dispatcher.BeginInvoke(new Action<string>(b =>
                {
                    label2.Content = count;
                    // The label is always updated, but this code only enables the button. It does
                    // so only when no sync is running and the text parses as an integer above
                    // zero.
                    if (MainWindow.bkinfo.iIsTongbuIng) return;
                    if (b == "查询出错") return;
                    int countval = 0;
                    if (int.TryParse(b, out countval))
                    {
                        if (countval > 0) button.IsEnabled = true;
                    }
                }), count);
            });
            th.IsBackground = true;
            th.Start();
        }
        private void button_Click(object sender, RoutedEventArgs e)
        {
            // A click while a sync is already running is ignored.
            if (MainWindow.bkinfo.iIsTongbuIng) return;
            if (textBox2.Text.Trim() == "" || !System.IO.Directory.Exists(textBox2.Text.Trim()))
            {
                textBox2.Text = "无效路径";
                textBox2.BorderBrush = Brushes.Red;
                return;
            }
            StartNewTask.saveFolder = textBox2.Text;

            // Re-enabled only on a query error; after a successful start it stays disabled while
            // the window counts down and closes.
            button.IsEnabled = false;
            Thread th = new Thread(new ParameterizedThreadStart(a =>
            {
                string count = TongbuClient.GetCanTongbuCount();
                if (string.IsNullOrEmpty(count))
                {
                    this.Dispatcher.BeginInvoke(new Action(() => { label2.Content = "查询出错"; button.IsEnabled = true; }));
                    return;
                }
                int countval = 0;
                if (int.TryParse(count, out countval))
                {
                    // A zero or unparsable count ends the thread before any shared progress state
                    // is touched; the count or the error is shown, and after an error the button
                    // is enabled again for a retry.
                    if (countval == 0) { this.Dispatcher.BeginInvoke(new Action(() => { label2.Content = count; })); return; }
                    // The progress counters are reset and the total is set before the running flag
                    // is raised.
                    MainWindow.bkinfo.iDownedTongbuConut = 0;
                    MainWindow.bkinfo.iAllTongbuConut = countval;
                    MainWindow.bkinfo.iIsTongbuIng = true;
                }
                else
                {
                    this.Dispatcher.BeginInvoke(new Action(() => { label2.Content = "查询出错"; button.IsEnabled = true; }));
                    return;
                }

                // Counts down 3, 2, 1, 0 one second apart, closing the window at 0. The sync loop
                // below no longer touches the window.
                for (int i = 3; i >= 0; i--)
                {
                    this.Dispatcher.BeginInvoke(new Action<int>((int b) =>
                    {
                        labelTip.Content = string.Format("同步开始，{0}秒后自动关闭此窗口", b);
                        if (b < 1)
                        {
                            Close();
                        }
                    }), i);
                    Thread.Sleep(1000);
                }


                // The counter moves only in steps of 30 per confirmed batch, and any failure sets
                // it to countval to leave the loop. For example, with countval 75 the counter goes
                // 0, 30, 60, 90, so there are three batches and the reported progress is 30, 60,
                // 75.
                for (int i = 0; i < countval; )
                {
                    try
                    {
                        JObject jarr = TongbuClient.GetTongbuLinks();
                        // One retry on a null response before ending the sync.
                        if (jarr == null) jarr = TongbuClient.GetTongbuLinks();
                        if (jarr == null)
                        {
                            i = countval;
                        }
                        else
                        {
                            string stendpos = jarr["endpos"].ToString();

                            // The batch's endpos is sent back to confirm it, and its rows are
                            // stored only after the confirmation returns data.
                            JObject data = TongbuClient.ConfirmTongbuPos(stendpos);
                            if (data == null) data = TongbuClient.ConfirmTongbuPos(stendpos);

                            if (data != null)
                            {
                                JArray rows = (JArray)jarr["links"];
                                InsertTongbuDataToLacal(rows);
                                i += 30;
                            }
                            else
                            {
                                i = countval;
                            }
                        }
                        // Clamped so the reported progress never exceeds the total.
                        MainWindow.bkinfo.iDownedTongbuConut = i < countval ? i : countval;
                        Thread.Sleep(2000);
                    }
                    catch
                    {
                        i = countval;
                    }

                }
                // Reached on every path after the flag was raised, which allows a new sync to
                // start.
                MainWindow.bkinfo.iIsTongbuIng = false;
            }));
            th.IsBackground = true;
            th.Start();
        }



        /// <summary>
        /// 保存到Sellersku_notdown 表
        /// </summary>
        /// <param name="_ja"></param>
        private void InsertTongbuDataToLacal(JArray _ja)
        {
            // Each item's "mdata" is URL-decoded as UTF-8, parsed as JSON, and its "datas" array
            // is passed to DBoprations.JsonToDataRow. Exceptions are swallowed per item so one bad
            // item does not stop the rest.
            foreach (JToken jt in _ja)
            {
                try
                {
                    string strdd = HttpUtility.UrlDecode(jt["mdata"].ToString(), Encoding.UTF8);
                    JObject reJson = (JObject)JsonConvert.DeserializeObject(strdd);
                    JArray datas = (JArray)reJson["datas"];
                    int imsg = DBoprations.JsonToDataRow(datas, null);
                    if (imsg > 0)
                    {

                    }
                }
                catch { }
            }
        }
    }


}
