/*
 * Re-downloads the missing images of product rows and drives a window that either re-downloads
 * images or re-collects product data in bulk. reDownimg works out which named images from
 * porigimgsurl are not yet in the row's folder. It then downloads them in groups of three, one
 * thread per group, keeping shared counters and writing progress into the row. The reLoadData
 * window starts one of two background passes over the selected rows, and both check each row's
 * link and PZUPC first. After an image pass with enough pending rows, it can show itself again
 * with a countdown that starts another image pass.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Shapes;
using TAlex.WPF.Controls;
using System.IO;
using System.Threading;
using System.Net;

namespace DownImg
{
    /// <summary>
    /// Handles one row. dimgs[0] is the number of images to fetch, dimgs[1] counts successful
    /// downloads, and dimgs[2] counts all entries in porigimgsurl. These fields are shared by all
    /// group threads of the instance.
    /// </summary>
    internal class reDownimg
    {
        private System.Data.DataRow cDRW;
        private string[,] urlAndNames;
        public string myimgproxystr0 = "";
        public string savePath = "";
        private int[] dimgs = new int[3];
        /// <summary>
        /// Group size. Each download thread handles this many consecutive entries of urlAndNames.
        /// </summary>
        private int fenzhou = 3;
        public reDownimg(System.Data.DataRow _currDRW)
        {
            cDRW = _currDRW;
            // savePath stays empty unless plocalimgpath holds text.
            if (_currDRW != null && _currDRW["plocalimgpath"] != null && _currDRW["plocalimgpath"].ToString().Trim() != "") savePath = _currDRW["plocalimgpath"].ToString();
        }

        /// <summary>
        /// Asks PublicFunctions for another proxy string and stores it as the current one. Returns
        /// a proxy using default credentials, or null if anything throws.
        /// </summary>
        private WebProxy changedImgProxy()
        {
            try
            {
                myimgproxystr0 = PublicFunctions.getOtherImgProxyStr(myimgproxystr0);
                WebProxy proxy = new WebProxy(myimgproxystr0);
                proxy.Credentials = CredentialCache.DefaultCredentials;
                return proxy;
            }
            catch { return null; }
        }

        private WebClientWithOutTime initedWC()
        {
            WebClientWithOutTime wc = new WebClientWithOutTime();
            // No proxy is set while myimgproxystr0 is empty. The reload window sets it to
            // PublicFunctions.cimgipport before starting.
            if (!string.IsNullOrEmpty(myimgproxystr0))
            {
                WebProxy proxy = new WebProxy(myimgproxystr0);
                proxy.Credentials = CredentialCache.DefaultCredentials;
                wc.Proxy = proxy;
            }
            wc.Headers.Add("User-Agent", "Chrome");
            return wc;
        }

        /// <summary>
        /// Returns how many images are missing, or 0 when the row is null or nothing needs
        /// fetching. It starts the group threads and returns without waiting for them. For example,
        /// 7 missing images start groups 0, 1 and 2, which begin at entries 0, 3 and 6.
        /// </summary>
        public int reDownImgStart()
        {
            if (cDRW == null) return 0;
            urlAndNames = getNeedDownUrlAndName(cDRW);
            if (urlAndNames == null) return 0;
            int total = urlAndNames.GetLength(0);
            dimgs[0] = total;
            // One slot more than needed when total is a multiple of three. With 6 images the array
            // length is 3, but only groups 0 and 1 start.
            Thread[] threads = new Thread[total / fenzhou + 1];
            for (int g = 0; g * fenzhou < total; g++)
            {
                // desdownAimg uses only the group index from this item and reads its URLs and
                // names from urlAndNames.
                DownAContentImg item = new DownAContentImg(urlAndNames[g * fenzhou, 1], savePath + "\\" + urlAndNames[g * fenzhou, 0] + ".jpg", g);
                threads[g] = new Thread(desdownAimg);
                threads[g].IsBackground = true;
                threads[g].Start(item);
            }
            return total;
        }

        public void desdownAimg(object data)
        {
            DownAContentImg item = (DownAContentImg)data;
            // Each group works on [index*3, index*3+3), cut off at the end of the array.
            int start = item.index * fenzhou;
            int end = start + fenzhou;
            if (end > urlAndNames.GetLength(0)) end = urlAndNames.GetLength(0);
            // Staggers group start-up: group 2 waits 1 s, group 3 waits 1.5 s.
            Thread.Sleep(500 * item.index);
            // One client per group thread, disposed when the group is done.
            WebClientWithOutTime wc = initedWC();
            for (int f = start; f < end; f++)
            {
                string checkFile = savePath + "\\" + urlAndNames[f, 0] + ".jpg";
                if (File.Exists(checkFile))
                {
                    try
                    {
                        FileInfo fi = new FileInfo(checkFile);
                        // Files of 2 KB or less are deleted so the check below treats them as
                        // missing.
                        if (fi.Length < 2048L) fi.Delete();
                    }
                    catch { }
                }
                if (!File.Exists(checkFile))
                {
                    // Each image gets up to three attempts. Only a successful download increments
                    // dimgs[1].
                    for (int tryNo = 0; tryNo < 3; tryNo++)
                    {
                        try
                        {
                            wc.DownloadFile(urlAndNames[f, 1], checkFile);
                            Interlocked.Increment(ref dimgs[1]);
                            break;
                        }
                        catch { }
                    }
                    // Short pause after each image that had to be fetched, whether or not it
                    // succeeded.
                    Thread.Sleep(100);
                }
                // Several group threads update the same row, so the writes are serialised on its
                // table.
                lock (cDRW.Table)
                {
                    try
                    {
                        // Shows remaining and total, for example 7 needed, 2 done and 10 entries
                        // give "[5/10]".
                        cDRW["pupedimg"] = string.Format("[{0}/{1}]", dimgs[0] - dimgs[1], dimgs[2]);
                        // Reached only once every needed image has downloaded. If any image fails
                        // all three attempts, the row never gets the finished state from this
                        // pass.
                        if (!(dimgs[0] > dimgs[1]))
                        {
                            cDRW["pupedimg"] = "[0/0]";
                            if (cDRW["pnewimgsurl"] != null) Thread.Sleep(2500);
                            cDRW["pstate"] = "重下图片完毕";
                            DBoprations.saveStateToDBprolist(cDRW);
                            // Image processing is skipped for WISH rows and when there is no save
                            // path.
                            if (!string.IsNullOrEmpty(savePath) && cDRW["pfromtype"] != null && cDRW["pfromtype"].ToString() != "WISH")
                            {
                                // Appending a separator makes GetDirectoryName return the folder
                                // itself, without the trailing backslash.
                                string dir = System.IO.Path.GetDirectoryName(savePath + "\\");
                                // Processing runs only while the 原图CI subfolder is absent.
                                if (Directory.Exists(dir) && !Directory.Exists(dir + "\\原图CI"))
                                {
                                    ConvertImage.cutImg(dir, true, false);
                                    ConvertImage.cutImg(dir, true, true);
                                    ConvertImage.cutImg(dir, true, false);
                                    ConvertImage.AdjustToLarger(dir);
                                }
                            }
                        }
                    }
                    catch { }
                }
            }
            wc.Dispose();
        }

        /// <summary>
        /// Builds the name-to-URL map, then drops every name that already exists as a .jpg over 2
        /// KB in the folder, or as any .jpg in its 原图CI or Trash subfolders. Smaller top-level .jpg
        /// files are deleted. A missing folder is created. Returns rows of [name, url], or null
        /// when nothing is left to fetch.
        /// </summary>
        public string[,] getNeedDownUrlAndName(System.Data.DataRow _dr)
        {
            if (_dr == null) return null;
            if (_dr["plocalimgpath"] == null || _dr["plocalimgpath"].ToString().Trim() == "") return null;
            Dictionary<string, string> urlNames = getUrlAndName(_dr);
            if (urlNames == null) return null;

            List<string> haveFiles = new List<string>();
            string dir = System.IO.Path.GetDirectoryName(_dr["plocalimgpath"].ToString() + "\\");
            if (Directory.Exists(dir))
            {
                foreach (FileInfo fi in new DirectoryInfo(dir).GetFiles("*.jpg"))
                {
                    if (fi.Length > 2048L) haveFiles.Add(fi.FullName);
                    else
                    {
                        try { File.Delete(fi.FullName); } catch { }
                    }
                }
                if (Directory.Exists(dir + "\\原图CI")) haveFiles.AddRange(Directory.GetFiles(dir + "\\原图CI", "*.jpg"));
                if (Directory.Exists(dir + "\\Trash")) haveFiles.AddRange(Directory.GetFiles(dir + "\\Trash", "*.jpg"));
                for (int i = 0; i < haveFiles.Count; i++)
                {
                    string name = System.IO.Path.GetFileNameWithoutExtension(haveFiles[i]);
                    // Matching uses the file name without extension against the tnm name taken
                    // from the URL list.
                    if (urlNames.ContainsKey(name)) urlNames.Remove(name);
                }
            }
            else
            {
                Directory.CreateDirectory(_dr["plocalimgpath"].ToString());
            }
            if (urlNames.Count < 1) return null;

            // Row order follows the dictionary's enumeration.
            string[,] result = new string[urlNames.Count, 2];
            int row = 0;
            foreach (KeyValuePair<string, string> kv in urlNames)
            {
                result[row, 0] = kv.Key;
                result[row, 1] = kv.Value;
                row++;
            }
            return result;
        }

        /// <summary>
        /// porigimgsurl is a comma-separated list of entries shaped like
        /// "https:&lt;path&gt;?tnm=name". Such an entry maps name to "http:&lt;path&gt;". Entries
        /// without a tnm part, with a repeated name, or whose URL contains "rating" are skipped.
        /// dimgs[2] still counts every entry.
        /// </summary>
        public Dictionary<string, string> getUrlAndName(System.Data.DataRow _dr)
        {
            if (_dr == null) return null;
            if (_dr["porigimgsurl"] == null || _dr["porigimgsurl"].ToString().Trim() == "") return null;
            string[] urls = _dr["porigimgsurl"].ToString().Split(new string[] { "," }, StringSplitOptions.RemoveEmptyEntries);
            if (urls.Length < 1) return null;
            dimgs[2] = urls.Length;
            Dictionary<string, string> urlNames = new Dictionary<string, string>();
            for (int i = 0; i < urls.Length; i++)
            {
                string[] parts = urls[i].Split(new string[] { "?tnm=" }, StringSplitOptions.RemoveEmptyEntries);
                if (parts.Length > 1 && !urlNames.ContainsKey(parts[1].Trim()) && !parts[0].Contains("rating"))
                {
                    urlNames.Add(parts[1].Trim(), parts[0].Replace("https:", "http:"));
                }
            }
            return urlNames.Count > 0 ? urlNames : null;
        }
    }

    /// <summary>
    /// reLoadData.xaml 的交互逻辑
    /// </summary>
    public partial class reLoadData : Window
    {
        /// <summary>
        /// Selected rows. Both passes and the countdown restart use this list.
        /// </summary>
        private List<System.Data.DataRow> reLoadDRL = new List<System.Data.DataRow>();
        /// <summary>
        /// These static options are read by the worker threads here. defaultweight is also written
        /// by the RePrice window.
        /// </summary>
        public static bool keepOldTDT = true;
        public static decimal defaultweight = 590;
        public static bool reLoadAll = false;
        public static bool autoReDownImg = false;
        public static int needReDownCount = 0;
        public reLoadData()
        {
            InitializeComponent();
        }
        public reLoadData(List<System.Data.DataRow> _reLoadDRL)
        {
            InitializeComponent();
            this.reLoadDRL = _reLoadDRL;
            label1.Content = string.Format("选中{0}行", _reLoadDRL.Count);
        }

        private void button1_Click(object sender, RoutedEventArgs e)
        {
            if (reLoadDRL.Count < 1) return;
            // Resets StartNewTask.waitDownImgCount, which the reload throttling below reads.
            StartNewTask.waitDownImgCount = 0;
            if (radioButton3.IsChecked == true)
            {
                // In auto mode the window is hidden rather than closed, so reDownStart can show it
                // again for the countdown.
                if (checkBox.IsChecked == true) { autoReDownImg = true; this.Hide(); }
                else { autoReDownImg = false; this.Close(); }

                needReDownCount = 0;
                // reDownimg here is this window's method, not the class of the same name.
                Thread th = new Thread(reDownimg); th.IsBackground = true; th.Start(reLoadDRL); return;
            }
            
            reLoadAll = (radioButton2.IsChecked == true);
            keepOldTDT = (checkBox1.IsChecked==true);
            defaultweight = numericUpDown6.Value;
            MainWindow.downAllImg = (checkBox2.IsChecked == true);
            MainWindow.markcolortext= false;
            
            // The window closes right away, and the paged reload keeps running on background
            // threads.
            Thread th1 = new Thread(reLoadDo); th1.IsBackground = true; th1.Start(reLoadDRL);
            this.Close();
        }
        /// <summary>
        /// For each row, the link must be recognised and both PZUPC and ppid must match what
        /// checkLinktype yields. Rows that fail are counted as errors. A matching row gets a
        /// reDownimg instance, and the loop pauses 500 ms per missing image, so 12 images mean a 6
        /// s pause.
        /// </summary>
        public void reDownimg(object _reLoadDRL)
        {
            tasks.isBulking = true;
            List<System.Data.DataRow> _ErrorDRL = (List<System.Data.DataRow>)_reLoadDRL;
            MainWindow.bkinfo.idisplay = true; MainWindow.bkinfo.ibulkType = "图片下载中"; MainWindow.bkinfo.ipbvalue = 0; MainWindow.bkinfo.ibulkstate = "0/" + _ErrorDRL.Count; MainWindow.bkinfo.ibulkErrowCount = 0;
            for (int i = 0; i < _ErrorDRL.Count; i++)
            {
                string[] sss = StartNewTask.checkLinktype(_ErrorDRL[i]["poriglink"].ToString());
                if (sss != null)
                {
                    string p = XXTEA2.Encrypt(sss[1], MainWindow.lgUserName + sss[0]);
                    if (_ErrorDRL[i]["pZUPC"].ToString() == p && (_ErrorDRL[i]["ppid"] + "") == sss[1])
                    {
                        // The local variable's type is the reDownimg class. It is given the
                        // current image proxy.
                        reDownimg rdi = new reDownimg(_ErrorDRL[i]);rdi.myimgproxystr0 = PublicFunctions.cimgipport;
                        int a = rdi.reDownImgStart();
                        if (a > 0)
                        {
                            _ErrorDRL[i]["pcancsv"] = "下载图片中";
                            needReDownCount ++;
                            Thread.Sleep(500 * a);
                        }
                        else
                        {
                            // An empty pcancsv marks a row that had nothing to fetch.
                            _ErrorDRL[i]["pcancsv"] = ""; 
                        }
                    }
                    else { MainWindow.bkinfo.ibulkErrowCount++; }
                }
                else { MainWindow.bkinfo.ibulkErrowCount++; }
                MainWindow.bkinfo.ipbvalue = 100 * (i + 1) / _ErrorDRL.Count;
                MainWindow.bkinfo.ibulkstate = string.Format("{0}/{1}", i + 1, _ErrorDRL.Count);
            }
            tasks.isBulking = false;

            // Another automatic pass is offered only when more than 10 rows still had images to
            // fetch.
            if ((autoReDownImg == true) && (needReDownCount > 10))
            {
                try { this.Dispatcher.BeginInvoke(new ShowWD(reDownStart)); } catch { }
            }
        }
        private delegate void ShowTip(string _str);
        /// <summary>
        /// Updates the countdown text. At "1" it hides the window, resets the pending count and
        /// starts another image pass over the same rows. That pass may raise the countdown again,
        /// so the cycle repeats until 10 or fewer rows remain or the window is closed.
        /// </summary>
        public void showTip(string _str)
        {
            try
            {
                label.Visibility = Visibility.Visible;
                label.Content = _str+" 秒后会重新开始下载 还未下载的图片, 关此窗可取消";
                if (_str == "1") { 
                    label.Visibility = Visibility.Hidden;
                    this.Hide();
                    needReDownCount = 0;
                    Thread th = new Thread(reDownimg); th.IsBackground = true; th.Start(reLoadDRL); 
                }
            }
            catch { }
        }

        private delegate void ShowWD();
        /// <summary>
        /// Starts the countdown thread before ShowDialog, because ShowDialog blocks until the
        /// window is closed or hidden.
        /// </summary>
        public void reDownStart()
        {
            try
            {
                Thread th = new Thread(ticksDo); th.IsBackground = true; th.Start();
                this.Owner = Application.Current.MainWindow;this.ShowDialog();
            }
            catch { }
        }
        /// <summary>
        /// Counts down from 60 once per second after a 1.5 s delay. It stops early when the window
        /// closing clears autoReDownImg or fewer than 10 rows are pending.
        /// </summary>
        public void ticksDo()
        {
            try
            {
                Thread.Sleep(1500);
                for (int i = 60; i > 0; i--)
                {
                    if (autoReDownImg == false) return;
                    if (needReDownCount < 10) return;
                    this.Dispatcher.BeginInvoke(new ShowTip(showTip), i + "");
                    Thread.Sleep(1000);
                }
                
            }
            catch { }
        }
        /// <summary>
        /// Both counters are shared by the page threads of one reload pass.
        /// </summary>
        int haveDownDataCount = 0;
        int runningPageCount = 0;
        /// <summary>
        /// Splits the rows into pages of 5000, one thread per page, started 2.1 s apart. For
        /// example, 12000 rows give pages of 5000, 5000 and 2000. It leaves clearing
        /// tasks.isBulking to the page threads.
        /// </summary>
        public void reLoadDo(object _reLoadDRL)
        {
            tasks.isBulking = true;
            List<System.Data.DataRow> _ErrorDRL = (List<System.Data.DataRow>)_reLoadDRL;
            MainWindow.bkinfo.idisplay = true; MainWindow.bkinfo.ibulkType = "重新采集数据中"; MainWindow.bkinfo.ipbvalue = 0; MainWindow.bkinfo.ibulkstate = "0/" + _ErrorDRL.Count; MainWindow.bkinfo.ibulkErrowCount = 0;

            int pageSize = 5000;
            int pageCount = _ErrorDRL.Count / pageSize;
            if (_ErrorDRL.Count % pageSize > 0) pageCount++;
            List<System.Data.DataRow>[] lSDRR = new List<System.Data.DataRow>[pageCount];
            runningPageCount = pageCount;
            for (int i = 0; i < pageCount; i++)
            {
                lSDRR[i] = _ErrorDRL.GetRange(i * pageSize, (_ErrorDRL.Count > (i + 1) * pageSize) ? pageSize : (_ErrorDRL.Count - i * pageSize));
                Thread th = new Thread(ReDownDataByGroupDo);
                th.IsBackground = true;
                th.Start(lSDRR[i]);

                Thread.Sleep(2100);
            }

        }

        /// <summary>
        /// Skips rows that already have a new price, unless reload-all is chosen. It also skips
        /// rows without a link or pjisangongshi, and counts rows failing the link or PZUPC check as
        /// errors. Each remaining row is re-collected by StartNewTask.startOneLink on its own
        /// thread, then the loop waits before the next row.
        /// </summary>
        public void ReDownDataByGroupDo(object _groupDownDRL)
        {
            tasks.isBulking = true;
            List<System.Data.DataRow> _ErrorDRL = (List<System.Data.DataRow>)_groupDownDRL;
            for (int i = 0; i < _ErrorDRL.Count; i++)
            {
                try
                {
                    // This counter is shared by all page threads. Progress is
                    // measured against the full selection.
                    int haveDown = Interlocked.Increment(ref haveDownDataCount);
                    MainWindow.bkinfo.ipbvalue = 100 * haveDown / reLoadDRL.Count;
                    MainWindow.bkinfo.ibulkstate = string.Format("{0}/{1}", haveDown, reLoadDRL.Count);
                    if ((_ErrorDRL[i]["pnewprice"].ToString().Trim() != "") && (reLoadAll == false)) { continue; }
                    if ((_ErrorDRL[i]["poriglink"].ToString().Trim() == "") || (_ErrorDRL[i]["pjisangongshi"].ToString().Trim() == "")) { continue; }
                    string[] sss = StartNewTask.checkLinktype(_ErrorDRL[i]["poriglink"].ToString().Trim());
                    if (sss == null) { MainWindow.bkinfo.ibulkErrowCount++; continue; }
                    string p = XXTEA2.Encrypt(sss[1], MainWindow.lgUserName + sss[0]);
                    if (_ErrorDRL[i]["pZUPC"].ToString() != p || (_ErrorDRL[i]["ppid"] + "") != sss[1]) { MainWindow.bkinfo.ibulkErrowCount++; continue; }
                    Thread th = new Thread(StartNewTask.startOneLink); th.IsBackground = true; th.Start(_ErrorDRL[i]);
                    // WISH rows wait only 0.9 s when not all images are downloaded.
                    if (_ErrorDRL[i]["pfromtype"].ToString() == "WISH" && MainWindow.downAllImg == false) { Thread.Sleep(900); }
                    else
                    {
                        // Otherwise the wait is 60 times downImgWaitTime ms plus 0.9 s.
                        Thread.Sleep(60 * MainWindow.downImgWaitTime);
                        Thread.Sleep(900);
                        // An extra wait grows with waitDownImgCount, for example 4 gives 4100 ms.
                        // At 66 or more the count is reset instead.
                        if (StartNewTask.waitDownImgCount < 66) { Thread.Sleep(StartNewTask.waitDownImgCount * 500 + 2100); }
                        else { StartNewTask.waitDownImgCount = 0; }
                    }
                }
                catch { }
            }
            // Only the last page thread to finish ends the bulk operation.
            if (Interlocked.Decrement(ref runningPageCount) == 0) tasks.isBulking = false;
        }

        private void checkBox2_Checked(object sender, RoutedEventArgs e)
        {

        }

        private void checkBox2_Unchecked(object sender, RoutedEventArgs e)
        {

        }

        /// <summary>
        /// Image re-download mode ignores the reload options, and the auto-repeat option is offered
        /// only for 10 or more rows.
        /// </summary>
        private void radioButton3_Checked(object sender, RoutedEventArgs e)
        {
            checkBox1.IsEnabled = false;
            checkBox2.IsEnabled = false; checkBox2.IsChecked = false;

            numericUpDown6.IsEnabled = false;
            if ((reLoadDRL == null) || (reLoadDRL.Count < 10))
            {
                checkBox.IsEnabled = false;
            }
            else
            {
                checkBox.IsEnabled = true;
            }
        }

        private void radioButton3_Unchecked(object sender, RoutedEventArgs e)
        {
            checkBox1.IsEnabled = true;
            checkBox2.IsEnabled = true;
            numericUpDown6.IsEnabled = true;
            checkBox.IsEnabled = false;
        }

        /// <summary>
        /// Clearing these stops a running countdown and prevents a further automatic pass.
        /// </summary>
        private void Window_Closing(object sender, System.ComponentModel.CancelEventArgs e)
        {
            autoReDownImg = false;
            needReDownCount = 0;
        }
    }
}
