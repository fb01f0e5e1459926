/*
 * Takes the selected product data rows and either rewrites their local image paths into OSS-style
 * relative paths or starts bulk image uploading to the chosen image space. Clicking the button
 * stores the chosen mode in the static imgSpaceTyple and runs checkImgSpaceState on a background
 * thread, which reports to the window by queuing dispalySpaceState calls on the Dispatcher. A
 * passing check sends true, and dispalySpaceState then starts startManyDRupimgX. That method
 * splits the rows into groups of 5000 with one thread per group, and each group starts one thread
 * per row through startOneDRupimgX. The "CLOSEWD" message closes the dialog, while the background
 * threads keep reporting progress through MainWindow.bkinfo.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Media;
using System.Threading;
using System.Windows.Forms;
namespace DownImg
{
    /// <summary>
    /// UpLoadImg.xaml 的交互逻辑
    /// </summary>
    public partial class UpLoadImg : Window
    {

        /// <summary>
        /// Static, so the static startOneDRupimgX and checkImgSpaceState2 read the mode the dialog
        /// last chose. The value also survives across dialog instances, so checkedDefaultAlbum sees
        /// the previous choice.
        /// </summary>
        public static string imgSpaceTyple = "ALIYUN";
        /// <summary>
        /// Set only in the local-replace branch of button1_Click, always ending in a backslash.
        /// checkImgSpaceState matches and replaces this text inside each path.
        /// </summary>
        public static string localImgDir = "";
        /// <summary>
        /// Replacement prefix for localImgDir, always ending in a forward slash.
        /// </summary>
        public static string ossImgDir = "";
        /// <summary>
        /// Rows handled so far across all group threads. It is reset in startManyDRupimgX,
        /// incremented with Interlocked, and drives both the progress bar and the clearing of
        /// tasks.isBulking.
        /// </summary>
        int haveUpedImgCount = 0;

        List<System.Data.DataRow> upimgDRL = new List<System.Data.DataRow>();

        /// <summary>
        /// Leaves upimgDRL as the empty list; the selection label and default album are not set up.
        /// </summary>
        public UpLoadImg() {
             InitializeComponent();
        }

        /// <summary>
        /// The caller's list is kept by reference, so the rows edited here are the caller's DataRow
        /// objects.
        /// </summary>
        public UpLoadImg(List<System.Data.DataRow> _upimgDRDRL)
        {

            InitializeComponent();
            this.upimgDRL = _upimgDRDRL;
            this.label2.Content = string.Format("选中{0}行", this.upimgDRL.Count);
            this.checkedDefaultAlbum();
        }
        /// <summary>
        /// Disables the second OSS option when no OSS key is configured. It pre-selects that option
        /// when the last mode was "ALIYUN_2" or MainWindow marks it selected, even if it was just
        /// disabled.
        /// </summary>
        private void checkedDefaultAlbum()
        {

            if ( string.IsNullOrEmpty(MainWindow.myOSSkey))
            {
                this.radioButton3.IsEnabled = false;
            }
            if (imgSpaceTyple == "ALIYUN_2" || MainWindow.myOSSselected)
            {
                this.radioButton3.IsChecked = true;
            }
        }

        /// <summary>
        /// Maps the checked radio button to a mode string and hands off to the background check. If
        /// no option is checked, imgSpaceTyple keeps its previous value.
        /// </summary>
        private void button1_Click(object sender, RoutedEventArgs e)
        {

            // Every failure path below and in checkImgSpaceState re-enables the button, so the
            // user can retry.
            this.button1.IsEnabled = false;//避免重复点击

            //判断是本地还是 oss

            if (this.radioButton1.IsChecked == true)//本地替换
            {
                if ( string.IsNullOrEmpty(this.textBox1.Text) )
                {
                    this.TIPS.Content = "没选本地放图片的文件夹";
                    this.button1.IsEnabled = true;
                    return;
                }
                // Trim strips backslashes from both ends, then exactly one is appended: "D:\imgs\\
                // " becomes "D:\imgs\". The normalized value is written back so the user sees what
                // will be matched.
                localImgDir = this.textBox1.Text.Trim().Trim(new char[] { '\\' }) + "\\";
                this.textBox1.Text = localImgDir;
                if (string.IsNullOrEmpty(this.textBox2.Text))
                {
                    this.TIPS.Content = "没填OSS放图片的文件夹";
                    this.button1.IsEnabled = true;
                    return;
                }
                // Same normalization with slashes: "/shop/img" becomes "shop/img/".
                ossImgDir =  this.textBox2.Text.Trim().Trim(new char[] { '/' }) + "/";
                this.textBox2.Text = ossImgDir;
                this.TIPS.Content = "---";
                // "AX" selects the path-rewrite branch of checkImgSpaceState, which saves rows and
                // returns without starting any upload.
                imgSpaceTyple = "AX";///本地图片换成OSS路径
                ////保存空间本地，和OSS目录名
            }
            else if (this.radioButton4.IsChecked == true) {

                imgSpaceTyple = "LAZADA_SG";
            }
            else if (this.radioButton2.IsChecked == true)//UP到aliyun
            {
                imgSpaceTyple = "ALIYUN";
            }
            else if (this.radioButton3.IsChecked == true)//UP到aliyunB
            {
                imgSpaceTyple = "ALIYUN_2";
            }

            // Runs on a background thread so network calls, message boxes and Sleep don't freeze
            // the window. IsBackground lets the process exit while the check is running.
            Thread thread3 = new Thread(new ThreadStart(this.checkImgSpaceState));
            thread3.IsBackground = true;
            thread3.Start();
        }

        //调用委托
        private delegate void ImgSpaceState(bool a, string c);

        /// <summary>
        /// Always reached through Dispatcher.BeginInvoke, so it runs on the UI thread. Passing true
        /// is the only trigger for the upload run: it colors the text blue and starts
        /// startManyDRupimgX. Any false message is shown in red.
        /// </summary>
        public void dispalySpaceState(bool _a,  string _c) 
        {
            if (_a) {
                Thread thread = new Thread(new ThreadStart(this.startManyDRupimgX));
                thread.IsBackground = true;
                thread.Start();
                Brush brush = new SolidColorBrush(Color.FromRgb(0, 0, 255));
                this.TIPS.Foreground = brush;
            }
            else {
                Brush brush = new SolidColorBrush(Color.FromRgb(255, 0, 0));
                this.TIPS.Foreground = brush;
            }
            this.TIPS.Content = _c;
            // The text is first shown, then the window closes. The upload threads are background
            // threads and are not tied to this window.
            if (_c == "CLOSEWD" ) {
                this.Close();
            }
        }

        //每次点击替换都检查
        public void checkImgSpaceState() {


            // BeginInvoke is asynchronous, so status messages are queued and shown in the order
            // posted.
            this.Dispatcher.BeginInvoke(new ImgSpaceState(this.dispalySpaceState), new object[] {false, "正在检查图片空间状态......" });

            // Checks the album list up to three times: once directly, again after
            // UpIMG.getWaitTime, then after a token refresh and another wait. A non-null result at
            // any step falls through to the success message at the end.
            if (imgSpaceTyple == "AE")
            {
                if (UpIMG.jAeKeys == null || UpIMG.jAeKeys["TBappkey"] == null || UpIMG.jAeKeys["TBappsecret"] == null || UpIMG.jAeKeys["TBaccessToken"] == null)
                {
                    //空的
                    UpIMG.getWaitTime();

                }
                //空间验证
                if (UpIMG.AEgetAlbumList() == null)
                {

                    UpIMG.getWaitTime();
                    if (UpIMG.AEgetAlbumList() == null)
                    {
                        string _a = UpIMG.refreshAcToken();
                        // Only the exact "RFOK" result is treated as a successful refresh. Any
                        // other value fails straight away.
                        if (_a == "RFOK")
                        {
                            UpIMG.getWaitTime();
                            if (UpIMG.AEgetAlbumList() == null)
                            {
                                this.Dispatcher.BeginInvoke(new ImgSpaceState(this.dispalySpaceState), new object[] { false, "空间A不可用，换个时间试试吧" }); ;
                                this.Dispatcher.BeginInvoke(new Action(() => this.button1.IsEnabled = true));
                                return;//刷新正常，完不可用
                            }
                        }
                        else {
                            this.Dispatcher.BeginInvoke(new ImgSpaceState(this.dispalySpaceState), new object[] { false, "空间A不可用，换个时间试试吧" }); ;
                            this.Dispatcher.BeginInvoke(new Action(() => this.button1.IsEnabled = true));
                            return;
                        }
                    }
                }
            }
            else if (imgSpaceTyple == "AX")
            {
                //替换路径，修改数据行更新情况
                int errRows = 0;
                // Rewrites each row's image list in place and saves it. Progress is posted after
                // each saved row as "i/total", so rows skipped at the continue below post no
                // progress.
                for (int i = 0; i < upimgDRL.Count; i++)
                {
                    System.Data.DataRow x = upimgDRL[i];
                    int imgAllCounter = 0;//一共有几个图
                    int counter = 0;//计数器，用于统计是否全部替换完毕
                    int counter2 = 0;//符合的计数器，

                    // Any failure on a row, such as a missing column or a failed save, is counted and
                    // the loop moves on to the next one.
                    try { 
                    //图片数量统计
                        string a1 = x["pnewimgsurl"].ToString();
                        // Empty segments are dropped: "a.jpg,,b.jpg" gives two entries, and the
                        // later Join writes the row back without the empty one.
                        string[] arr = a1.Split(new char[] { ',' }, StringSplitOptions.RemoveEmptyEntries);
                        foreach (string _a2 in arr)
                        {
                            if (!_a2.StartsWith("http"))
                            {
                                imgAllCounter ++;
                            }
                        }
                        // A row whose entries all start with "http" has nothing to replace and is
                        // neither changed nor saved.
                        if (imgAllCounter < 1)
                        {
                            continue;//都是网址，不用换了。跳出本次，走下次
                        }

                        // counter collects entries that are web links or were just replaced;
                        // counter2 collects local paths outside localImgDir, which are left
                        // unchanged.
                        for (int i2 = 0; i2 < arr.Length; i2++)
                        {
                            if (!arr[i2].Trim().StartsWith("http"))
                            {
                                if (arr[i2].Contains(localImgDir))
                                {
                                    // Example with localImgDir "D:\imgs\" and ossImgDir
                                    // "shop/img/": "D:\imgs\a\1.jpg" becomes "shop/img/a\1.jpg",
                                    // then "shop/img/a/1.jpg".
                                    arr[i2] = arr[i2].Replace(localImgDir, ossImgDir).Replace("\\", "/");//多一层保险，所以反斜杠也反能换
                                    counter ++;
                                }
                                else {
                                    counter2++;
                                }

                            }
                            else {
                                counter ++;//已经是网址，加计数
                            }

                            // Rewritten for every entry, so the final value describes the whole
                            // row. For one link, one replaced path and one outside path it ends as
                            // "上传图片[1/2/3]" and "[2/3]".
                            x["pstate"] = string.Format("上传图片[{0}/{1}/{2}]", counter2, counter, arr.Length);
                            x["pupedimg"] = string.Format("[{0}/{1}]", counter, arr.Length);
                        }

                    x["pnewimgsurl"] = string.Join(",", arr);
                    //保存数据行
                     if (DBoprations.saveNewimgsurlToDBprolist(x) < 1) errRows++;

                     //反射已替换了
                     this.Dispatcher.BeginInvoke(new ImgSpaceState(this.dispalySpaceState), new object[] { false, (i + 1).ToString() + "/" + upimgDRL.Count.ToString() });
                    }
                    catch {
                        errRows++;
                    }
                }
                //所有数据行处理结束
                 this.Dispatcher.BeginInvoke(new ImgSpaceState(this.dispalySpaceState), new object[] { false, errRows > 0 ? errRows.ToString() + "行替换出错，其余已替换" : upimgDRL.Count.ToString() + "行 已全替换完成" });
                 this.Dispatcher.BeginInvoke(new Action(() => this.button1.IsEnabled = true));
                    // Returns without posting true or "CLOSEWD", so no upload starts and the
                    // dialog stays open to show the summary.
                    return;
                


            }
            else if (imgSpaceTyple == "LAZADA_SG")
            {
                //无需检查，直接上传
            }
            else if (imgSpaceTyple == "ALIYUN")
            {
                //无需检查，直接上传
            }
            else if (imgSpaceTyple == "ALIYUN_2")
            {
                //检查OSS密钥
                Aliyun.OSS.OssClient cclinet = new Aliyun.OSS.OssClient("http://" + MainWindow.myOSSendpoint, MainWindow.myOSSkey, MainWindow.myOSSpwd);
                // The client is built from MainWindow settings with an http scheme. A missing
                // bucket and any exception, such as bad credentials or an unreachable endpoint,
                // both end in the same failure message.
                try
                {
                    bool a = cclinet.DoesBucketExist(MainWindow.myOSSbucketName);
                    if (!a)
                    {
                        this.Dispatcher.BeginInvoke(new ImgSpaceState(this.dispalySpaceState), new object[] { false, "空间B不可用，请检查设置项" }); ;
                        this.Dispatcher.BeginInvoke(new Action(() => this.button1.IsEnabled = true));
                        return;
                    }



                }
                catch
                {
                    this.Dispatcher.BeginInvoke(new ImgSpaceState(this.dispalySpaceState), new object[] { false, "空间B不可用，请检查设置项" }); ;
                    this.Dispatcher.BeginInvoke(new Action(() => this.button1.IsEnabled = true));
                    return;
                }
            }
            else if (imgSpaceTyple == "FLICKR")
            {

                // The click handler above never sets this mode; the branch runs only if
                // imgSpaceTyple holds "FLICKR" from elsewhere. The token comes from the saved
                // "flickrToken" file, and an empty one starts the browser authorization flow.
                FlickrAuth.ApiKey = "YOUR_FLICKR_API_KEY";
                FlickrAuth.ApiSecret = "YOUR_FLICKR_API_SECRET";
                FlickrAuth fa = new FlickrAuth();
                FlickrAuth.AuthToken = fa.readSaveFile("flickrToken");

                if (string.IsNullOrEmpty(FlickrAuth.AuthToken.Trim()))
                {

                    try
                    {
                        string authFrob = fa.AuthGetFrob();

                        System.Xml.XmlDocument xmlFrob = new System.Xml.XmlDocument();

                        xmlFrob.LoadXml( authFrob );
                        // The frob is read from the XML reply at /rsp/frob. A missing node throws,
                        // which the catch below reports as an authorization error.
                        string frob = xmlFrob.SelectSingleNode("/rsp/frob/text()").Value;
                        FlickrAuth.AuthFrob = frob;
                        string guideURL = fa.AuthGetTokenURL(frob);
                        // UseShellExecute makes the OS open the URL in the default browser instead
                        // of trying to run it as a program.
                        System.Diagnostics.Process.Start(new System.Diagnostics.ProcessStartInfo(guideURL) { UseShellExecute = true });

                        // This message box is raised from the worker thread and blocks the check
                        // until the user answers. "No" aborts silently, just re-enabling the
                        // button.
                        if (System.Windows.MessageBox.Show("网页授权后点确定", "网页授权", MessageBoxButton.YesNo, MessageBoxImage.Asterisk) == MessageBoxResult.Yes)
                        {

                            // Exchanges the authorized frob for a token and saves it, so later
                            // runs skip the browser step.
                            string authToken = fa.AuthGetToken(frob);

                            xmlFrob.LoadXml( authToken);
                            string _token = xmlFrob.SelectSingleNode("/rsp/auth/token/text()").Value;
                            FlickrAuth.AuthToken = _token;
                            fa.writeSaveFile("flickrToken", _token);
                        }
                        else
                        {
                            this.Dispatcher.BeginInvoke(new Action(() => this.button1.IsEnabled = true));
                            return;
                        }
                    }
                    catch
                    {

                        this.Dispatcher.BeginInvoke(new ImgSpaceState(this.dispalySpaceState), new object[] { false, "授权出错" });

                        this.Dispatcher.BeginInvoke(new Action(() => this.button1.IsEnabled = true));
                        return;
                    }

                }
                else {
                    //用背景图显示空间状态是否正常
                    string burdaryPath = System.AppDomain.CurrentDomain.BaseDirectory + "sysimgs\\burdary.jpg";

                    // Probes the saved token by uploading the bundled sysimgs\burdary.jpg under a
                    // time-plus-random name. A result starting with "http" counts as a working
                    // space; anything else repeats the authorization flow.
                    string showName = System.DateTime.Now.ToString("MMddhhmmss") + ConvertImage.CreateRandomCode() + ".jpg";

                    string dspay = UpIMG.upImgToFlickr(burdaryPath, showName, null, null);

                    if (dspay.StartsWith("http")) {
                        //空间正常，直接上传
                    }
                    else {

                        //tokwn过期啦。重新请求
                        try
                        {
                            string authFrob = fa.AuthGetFrob();

                            System.Xml.XmlDocument xmlFrob = new System.Xml.XmlDocument();

                            xmlFrob.LoadXml(authFrob);

                            string frob = xmlFrob.SelectSingleNode("/rsp/frob/text()").Value;

                            FlickrAuth.AuthFrob = frob;

                            string guideURL = fa.AuthGetTokenURL(frob);

                            System.Diagnostics.Process.Start(new System.Diagnostics.ProcessStartInfo(guideURL) { UseShellExecute = true });

                            if (System.Windows.MessageBox.Show("网页授权后点确定", "网页授权", MessageBoxButton.YesNo, MessageBoxImage.Asterisk) == MessageBoxResult.Yes)
                            {
                                string authToken = fa.AuthGetToken(frob);

                                xmlFrob.LoadXml(authToken);
                                string _token = xmlFrob.SelectSingleNode("/rsp/auth/token/text()").Value;
                                FlickrAuth.AuthToken = _token;
                                fa.writeSaveFile("flickrToken", _token);
                            }
                            else
                            {
                                this.Dispatcher.BeginInvoke(new Action(() => this.button1.IsEnabled = true));
                                return;
                            }
                        }
                        catch
                        {
                            this.Dispatcher.BeginInvoke(new ImgSpaceState(this.dispalySpaceState), new object[] { false, "授权出错" });

                            this.Dispatcher.BeginInvoke(new Action(() => this.button1.IsEnabled = true));
                            return;
                        }
       
                    }
                }
            }

            // Reached by every mode that did not return earlier. The true flag makes
            // dispalySpaceState start the upload run.
            this.Dispatcher.BeginInvoke(new ImgSpaceState(this.dispalySpaceState), new object[] { true, "图片空间状态正常， 开始上传图片......" });

            // Gives the user two seconds to read the success message before the close message is
            // queued.
            Thread.Sleep(2000);

            this.Dispatcher.BeginInvoke(new ImgSpaceState(this.dispalySpaceState), new object[] { false, "CLOSEWD" });
        }

        /// <summary>
        /// Thread entry for one row. It reads the static mode when the thread runs, and it catches
        /// everything so that a failing row cannot end the process through an unhandled thread
        /// exception.
        /// </summary>
        public static void startOneDRupimgX(object _cDR)
        {
            try
            {
                UpIMG ii = new UpIMG((System.Data.DataRow)_cDR, imgSpaceTyple);
                ii.startOneDRupimg();
            }
            catch
            {
            }
        }


        //循环行传图，独立方法
        public void startManyDRupimgX() 
        {
            // Sets up the shared progress in MainWindow.bkinfo before any group thread starts, so
            // the bar begins at 0 of the total.
            tasks.isBulking = true;
            haveUpedImgCount = 0;

            MainWindow.bkinfo.idisplay = true;
            MainWindow.bkinfo.ibulkType = "图片上传中";
            MainWindow.bkinfo.ipbvalue = 0;
            MainWindow.bkinfo.ibulkstate = "0/" + upimgDRL.Count.ToString();
            MainWindow.bkinfo.ibulkErrowCount = 0;

            int groupSize = 5000;
            // Ceiling division: 12000 rows give (11999/5000)+1 = 3 groups. With 0 rows, -1/5000
            // truncates to 0, giving one empty group.
            int groups = (upimgDRL.Count - 1) / groupSize + 1;

            List<System.Data.DataRow>[] upimgList = new List<System.Data.DataRow>[groups];
            for (int i = 0; i < groups; i++)
            {
                // The last group takes the remainder: for 12000 rows, i = 2 gives 12000 - 10000 =
                // 2000. GetRange copies the list but not the rows, so the row threads edit the
                // same DataRow objects.
                upimgList[i] = upimgDRL.GetRange(i * groupSize, (upimgDRL.Count > (i + 1) * groupSize ? groupSize : (upimgDRL.Count - i * groupSize)));
                Thread thread2 = new Thread(new ParameterizedThreadStart(this.UpLoadImgByGroupDo));
                thread2.IsBackground = true;
                thread2.Start(upimgList[i]);
                // Staggers the group starts two seconds apart.
                Thread.Sleep(2000);
            }

            MainWindow.bkinfo.ibulkType = "图片上传中";
        }


        //多行，循环
        public void UpLoadImgByGroupDo(object _groupUpDRL)
        {
            // Each group thread sets the flag on entry; the group that finishes the last row clears it.
            tasks.isBulking = true;
            // The cast assumes the thread was started with a List of DataRow, as startManyDRupimgX
            // does.
            List<System.Data.DataRow> drl = (List<System.Data.DataRow>)_groupUpDRL;

            if (drl.Count > 0)
            {

                for (int i = 0; i < drl.Count; i++)
                {
                    // Counts entries that are not web links; only these need uploading.
                    string prodimgLinks = drl[i]["pnewimgsurl"].ToString();
                    string[] imgL = prodimgLinks.Split(new char[] { ',' }, StringSplitOptions.RemoveEmptyEntries);//图片链接中逗号分隔
                    int imgCount = 0;//实际有多少张图链接
                    foreach (string t in imgL)
                    {
                        if (!t.StartsWith("http"))
                        {
                            imgCount++;
                        }
                    }
                    // Counted before the skip check, so rows with nothing to upload still move the
                    // progress forward.
                    Interlocked.Increment(ref this.haveUpedImgCount);
                    // Integer percentage over all rows: 3 of 12 handled gives 25.
                    MainWindow.bkinfo.ipbvalue = 100 * this.haveUpedImgCount / ( this.upimgDRL.Count );
                    MainWindow.bkinfo.ibulkstate = string.Format("{0}/{1}", this.haveUpedImgCount, this.upimgDRL.Count);
                    if (imgCount < 1)
                    {
                        continue;
                    }

                    // One detached thread per row; it is never joined, so this loop does not wait
                    // for uploads to finish.
                    Thread t2 = new Thread(new ParameterizedThreadStart(UpLoadImg.startOneDRupimgX));
                    t2.IsBackground = true;
                    t2.Start(drl[i]);

                    // Paces rows by image count: a row with 4 local images waits 4 × 200 + 200 =
                    // 1000 ms before the next row starts.
                    Thread.Sleep(imgCount * 200+200);

                }

            }
            // The counter tracks rows dispatched, so the flag clears once every group has started
            // its last row, not when the row threads finish.
            if (this.haveUpedImgCount >= this.upimgDRL.Count) tasks.isBulking = false;
        }

        //每个图片上传之前就检查一遍
        public static void startOneDRupimgX2(object _cDR)
        {
            // Runs the full space check before each row and uploads only when it passes.
            // Exceptions from the upload are not caught here.
            if (checkImgSpaceState2())
            {
                UpIMG ii = new UpIMG((System.Data.DataRow)_cDR, imgSpaceTyple);
                ii.startOneDRupimg();
            }
        }


        //无state
        public static bool checkImgSpaceState2()
        {



            // Same decisions as checkImgSpaceState but returns a result instead of posting
            // messages. "TTK" always fails, and modes without a branch here, such as "ALIYUN_2"
            // and "AX", reach the final true without any check.
            if (imgSpaceTyple == "AE")
            {
                if (UpIMG.jAeKeys == null || UpIMG.jAeKeys["TBappkey"] == null || UpIMG.jAeKeys["TBappsecret"] == null || UpIMG.jAeKeys["TBaccessToken"] == null)
                {
                    //空的
                    UpIMG.getWaitTime();

                }

                //空间验证
                if (UpIMG.AEgetAlbumList() == null)
                {

                    UpIMG.getWaitTime();
                    if (UpIMG.AEgetAlbumList() == null)
                    {
                        // A refresh result other than "RFOK", or an album list still null after a
                        // successful refresh, reports the space as unusable.
                        string _a = UpIMG.refreshAcToken();
                        if (_a == "RFOK")
                        {
                            UpIMG.getWaitTime();
                            if (UpIMG.AEgetAlbumList() == null)
                            {

                                return false;//刷新正常，完不可用
                            }
                        }
                        else {
                            
                            return false;
                        }
                    }
                }
            }
            else if (imgSpaceTyple == "LAZADA_SG")
            {

                // This mode needs no check.
                return true;

            }
            else if (imgSpaceTyple == "TTK")
            {

                return false;//目前无

            }
            else if (imgSpaceTyple == "ALIYUN")
            {

                return true;
            }
            else if (imgSpaceTyple == "FLICKR")
            {

                // Same token load and browser authorization as in checkImgSpaceState, with each
                // failure or a "No" answer returned as false.
                FlickrAuth.ApiKey = "YOUR_FLICKR_API_KEY";
                FlickrAuth.ApiSecret = "YOUR_FLICKR_API_SECRET";
                FlickrAuth fa = new FlickrAuth();
                FlickrAuth.AuthToken = fa.readSaveFile("flickrToken");//读取

                if (string.IsNullOrEmpty(FlickrAuth.AuthToken.Trim()))
                {

                    try
                    {
                        string authFrob = fa.AuthGetFrob();

                        System.Xml.XmlDocument xmlFrob = new System.Xml.XmlDocument();

                        xmlFrob.LoadXml(authFrob);
                        string frob = xmlFrob.SelectSingleNode("/rsp/frob/text()").Value;
                        FlickrAuth.AuthFrob = frob;
                        string guideURL = fa.AuthGetTokenURL(frob);
                        // Opens the authorization page in the default browser; the message box
                        // below then blocks the calling thread until the user answers.
                        System.Diagnostics.Process.Start(new System.Diagnostics.ProcessStartInfo(guideURL) { UseShellExecute = true });

                        if (System.Windows.MessageBox.Show("网页授权后点确定", "网页授权", MessageBoxButton.YesNo, MessageBoxImage.Asterisk) == MessageBoxResult.Yes)
                        {

                            string authToken = fa.AuthGetToken(frob);

                            xmlFrob.LoadXml(authToken);
                            string _token = xmlFrob.SelectSingleNode("/rsp/auth/token/text()").Value;
                            FlickrAuth.AuthToken = _token;
                            fa.writeSaveFile("flickrToken", _token);
                        }
                        else
                        {
                            return false;
                        }
                    }
                    catch
                    {
                        return false;
                    }

                }
                else
                {
                    //用背景图显示空间状态是否正常
                    string burdaryPath = System.AppDomain.CurrentDomain.BaseDirectory + "sysimgs\\burdary.jpg";

                    string showName = System.DateTime.Now.ToString("MMddhhmmss") + ConvertImage.CreateRandomCode() + ".jpg";

                    // The probe upload doubles as the token test; a result not starting with
                    // "http" starts re-authorization.
                    string dspay = UpIMG.upImgToFlickr(burdaryPath, showName, null, null);

                    if (dspay.StartsWith("http"))
                    {
                        //空间正常
                    }
                    else
                    {    
                        //token过期啦，重新请求
                        try
                        {
                            string authFrob = fa.AuthGetFrob();

                            System.Xml.XmlDocument xmlFrob = new System.Xml.XmlDocument();

                            xmlFrob.LoadXml(authFrob);

                            string frob = xmlFrob.SelectSingleNode("/rsp/frob/text()").Value;

                            FlickrAuth.AuthFrob = frob;

                            string guideURL = fa.AuthGetTokenURL(frob);

                            System.Diagnostics.Process.Start(new System.Diagnostics.ProcessStartInfo(guideURL) { UseShellExecute = true });

                            if (System.Windows.MessageBox.Show("网页授权后点确定", "网页授权", MessageBoxButton.YesNo, MessageBoxImage.Asterisk) == MessageBoxResult.Yes)
                            {
                                string authToken = fa.AuthGetToken(frob);

                                xmlFrob.LoadXml(authToken);
                                string _token = xmlFrob.SelectSingleNode("/rsp/auth/token/text()").Value;
                                FlickrAuth.AuthToken = _token;
                                fa.writeSaveFile("flickrToken", _token);
                            }
                            else
                            {
                                return false;
                            }
                        }
                        catch
                        {
                            return false;
                        }
                    }
                }
            }
            // Reached after a successful album check, a successful probe or new authorization, or
            // any mode without its own branch.
            return true;

        }

        private void button_Click(object sender, RoutedEventArgs e)
        {
        }

    }
}
