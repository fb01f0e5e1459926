/*
 * A WPF settings window that checks and stores several account and storage authorizations. Slow
 * checks run on background threads and post their results back to labels and buttons through the
 * Dispatcher. The constructor sets country-specific captions, then starts three jobs: a Lazada
 * status check, a 1688 status check (started only when MainWindow holds an access token), and
 * loading of stored storage settings. Button handlers check the trimmed input length, disable
 * their button, and hand the input to a worker as its thread argument; most failure paths
 * re-enable the button. Two methods write encrypted JSON, tagged with MainWindow.hardDiskID, under
 * the sysdata folder of the application directory.
 */
using Aliyun.OSS;
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Diagnostics;
using System.Threading;
using System.IO;
using System.Text;
using Newtonsoft.Json.Linq;
using Newtonsoft.Json;

/// <summary>
/// 综合设置窗口
/// </summary>
namespace DownImg
{
    /// <summary>
    /// setting.xaml 的交互逻辑
    /// </summary>
    public partial class Setting : Window
    {
        /// <summary>
        /// Lets worker threads pass a message and a flag through Dispatcher.BeginInvoke; none of
        /// the shown targets reads the flag.
        /// </summary>
        private delegate void Mymydelegate(string _str, bool _isAppend);

        //应用程序目录
        private string startupdirx = AppDomain.CurrentDomain.BaseDirectory;
        //构造函数
        public Setting()
        {
            // InitializeComponent must run first so the named controls exist before their text is
            // set and before worker callbacks try to update them.
            InitializeComponent();
            textBlock6x.Text = "只支持" + AppConfigConst.GetAppCountry + "站";
            //标题
            groupBox.Header = AppConfigConst.GetAppCountry + "站" + "-LAZADA卖家API授权";
            //检查授权
            mFangDiaoYong_Thread();
            //1688
            mFangDiaoYong_ThreadForAut1688();
            //获取以前的登录信息
            Button17_ForfLoadSetting();
        }

        /// <summary>
        /// Shows a pending message and disables both Lazada buttons before the check starts.
        /// queryAutResult re-enables them only when the check reports failure, so after a success
        /// both stay locked for the life of the window.
        /// </summary>
        private void mFangDiaoYong_Thread()
        {
            label01.Content = "正在查询...";
            button2.IsEnabled = false;
            button.IsEnabled = false;
            Thread mythread = new Thread(threadcheck);
            // A background thread does not keep the process alive if the window and application
            // close while the check is still running.
            mythread.IsBackground = true;
            mythread.Start();
        }
        //帮助
        private void textBlock6_MouseMove(object sender, System.Windows.Input.MouseEventArgs e)
        {
        }
        //刷新授权
        private void textBlock6_MouseDown(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            try
            {
                // UseShellExecute = true lets the shell open the target with its default handler;
                // on .NET Core the default is false, and starting a URL that way fails. Any launch
                // exception is swallowed.
                System.Diagnostics.Process.Start(new ProcessStartInfo(AppConfigConst.GetUserManage) { UseShellExecute = true });
            }
            catch { }
        }
        //帮助文档
        private void tips_MouseDown(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            try
            {
                // Same shell-launch pattern; a failure to open the page is silently ignored.
                System.Diagnostics.Process.Start(new ProcessStartInfo("http://203.0.113.10/") { UseShellExecute = true }); 
            }
            catch { }
        }

        public void displayTipsAndChangeButton2(string _text, bool _isAbd)
        {
        }

        public void displayTipsAndChangeButton(string _text, bool _isAbd)
        {
            // Only the text is used; the flag from the delegate is ignored.
            tips1.Text = _text;
        }

        public void displayTips(string _text, bool _isAbd)
        {
            // Shared target for the Taobao and 1688 workers, so their messages overwrite each
            // other in label1.
            label1.Content = _text;
        }

        
        private void GroupBox2_MouseDown(object sender, RoutedEventArgs e)
        {
        }


        //保存登录信息
        private void Button16_SaveSetting(string a, string b, string c)
        {
            // Writes only when all three values are non-empty, for example ("x@y", "", "s")
            // returns without writing and without any message.
            bool chekStatus = !string.IsNullOrEmpty(a) && !string.IsNullOrEmpty(b) && !string.IsNullOrEmpty(c);
            if (chekStatus)
            {
                try
                {                   
                    JObject obj = new JObject();
                    obj["lzdeamail"] = a.Trim();
                    obj["lzdapikey"] = b.Trim();
                    obj["lzdstorel"] = c.Trim();
                    obj["whdid"] = MainWindow.hardDiskID;

                    // OpenOrCreate keeps an existing file, so the Seek and SetLength(0) truncate
                    // it; without them a shorter payload would leave trailing bytes of the old
                    // content.
                    FileStream fs1 = new FileStream(MainWindow.startupdirx + @"\sysdata\refuser.act", FileMode.OpenOrCreate);
                    StreamWriter sw = new StreamWriter(fs1, Encoding.Default);
                    fs1.Seek(0, SeekOrigin.Begin);
                    fs1.SetLength(0);
                    // The key is a fixed prefix plus MainWindow.lgUserName, so reading this file
                    // back needs the same user name. Any I/O or encryption exception is swallowed
                    // and nothing is reported.
                    String strUser = XXTEA2.Encrypt(JsonConvert.SerializeObject(obj), "YOUR_XXTEA_KEY" 
                    + MainWindow.lgUserName);
                    sw.Write(strUser);
                    sw.Flush();
                    sw.Close();
                    fs1.Close();
                }
                catch { }
            }
        }

        //对话框内编辑发生改变
        private void textBoxAPIcode_TextChanged(object sender, TextChangedEventArgs e)
        {
        }

       

        /// <summary>
        /// 保存阿里OSS，存储空间
        /// </summary>
        /// <param name="b"></param>
        private void test_addosssetting(object b)
        {
            string[] Kv = ((string[])b);
            //检测
            OssClient client = new OssClient(@"http://" + Kv[5], Kv[0], Kv[1]);
            try
            {
                // Makes a network request; false leads to the invalid-settings message, and any
                // exception leads to the network-error message.
                bool exists = client.DoesBucketExist(Kv[4]);
                if (exists)
                {
                    // The MainWindow statics are set before the save, so if saving fails the new
                    // values still stay in memory for this session.
                    MainWindow.myOSSkey = Kv[0];
                    MainWindow.myOSSpwd = Kv[1];
                    MainWindow.myOSSbucketName = Kv[4];
                    MainWindow.myOSSendpoint = Kv[5];
                    MainWindow.myOSSdir = Kv[3];

                    // Only an exact "Y" counts; "y" or any other value clears the selection.
                    if (Kv[6] == "Y")
                    {
                        MainWindow.myOSSselected = true;
                    }
                    else
                    {
                        MainWindow.myOSSselected = false;
                    }

                    if (!Save_myOSSSetting(Kv))
                    {
                        // Worker threads cannot touch controls directly, so every message goes
                        // through BeginInvoke to the UI thread.
                        this.Dispatcher.BeginInvoke(new Mymydelegate(displayTipsAndChangeButton2), "当前空间有效，但保存失败", true);
                        return;
                    }

                    //提示，并，保存
                    this.Dispatcher.BeginInvoke(new Mymydelegate(displayTipsAndChangeButton2), "当前空间有效，并已保存", false);
                }
                else 
                { 
                    this.Dispatcher.BeginInvoke(new Mymydelegate(displayTipsAndChangeButton2), "无效设置，请检查后重试", true);
                }
            }
            catch {
                this.Dispatcher.BeginInvoke(new Mymydelegate(displayTipsAndChangeButton2), "网络错误，稍后重试", true);
            }
        }

        //保存用户的oss信息
        internal static bool Save_myOSSSetting(string[] kv)
        {
            // A null array returns false. An array with fewer than seven items throws on indexing,
            // which is caught and also returns false.
            if (kv != null)
            {
                try
                {
                    JObject obj = new JObject();
                    obj["ossid"] = kv[0];
                    obj["osspwd"] = kv[1];
                    obj["ossdomain"] = kv[2]; 
                    obj["ossdir"] = kv[3];
                    obj["ossbucketname"] = kv[4];
                    obj["ossendpoint"] = kv[5];
                    obj["ossisdefault"] = kv[6];
                    obj["osshdid"] = MainWindow.hardDiskID;

                    // Same truncate-then-write pattern as the login file, but the key here does
                    // not depend on the user name.
                    FileStream fs1 = new FileStream(MainWindow.startupdirx + @"\sysdata\myalbum.act", FileMode.OpenOrCreate);
                    StreamWriter sw = new StreamWriter(fs1, Encoding.Default);
                    fs1.Seek(0, SeekOrigin.Begin);
                    fs1.SetLength(0);
                    String strOSSS = XXTEA2.Encrypt(JsonConvert.SerializeObject(obj), "YOUR_XXTEA_KEY");
                    sw.Write(strOSSS);
                    sw.Flush();
                    sw.Close();
                    fs1.Close();
                    // True is returned only after the write, flush and close all succeed.
                    return true;
                }
                catch { }
            }
            return false;
        }

        //自定义oss选中
        private void rad_myOSS_Checked(object sender, RoutedEventArgs e)
        {
        }

        //21年淘宝联盟授权，将空间选到阿里
        private void rad_taobao_Checked(object sender, RoutedEventArgs e)
        {
        }

        //打开淘宝联盟关联
        private void tips_MouseDown_tbrelate(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            try
            {
                // No separator is added, so MainWindow.domeUrl is expected to end with a slash.
                System.Diagnostics.Process.Start(new ProcessStartInfo(MainWindow.domeUrl + "instructiondoc.aspx?spread=A10") { UseShellExecute = true });
            }
            catch { }
        }

        //联盟-帮助
        private void textBlock_TaoBaoTipsdHelp_MouseDown(object sender, RoutedEventArgs e)
        {
            try
            {
                System.Diagnostics.Process.Start(new ProcessStartInfo(XUNpsB.YQIsUYjdCs()) { UseShellExecute = true });
            }
            catch { }
        }

        /// <summary>
        /// 我的淘宝联盟授权
        /// </summary>
        private void textBox17_tarbaoidTextChanged(object sender, TextChangedEventArgs e)
        {
            // Any edit re-enables button3, which is the only way it comes back after an
            // authorization attempt, because displayTips does not touch it.
            button3.IsEnabled = true;
        }

        /// <summary>
        /// 授权淘宝联盟
        /// </summary>
        private void StartAutTAOBao(object sender, RoutedEventArgs e)
        {
            string adzoneID = textBox.Text.Trim();
            // Input shorter than 10 trimmed characters is ignored silently; the trimmed text is
            // passed as the thread's object argument.
            if (adzoneID.Length >= 10)
            {
                button3.IsEnabled = false;
                label1.Content = "检查授权有效性......";
                Thread mythread = new Thread(StartAutTAOBAOThread);
                mythread.IsBackground = true;
                mythread.Start(adzoneID);
            }
        }

        /// <summary>
        /// 刷新淘宝联盟
        /// </summary>
        private void ReFashToken(object sender, RoutedEventArgs e)
        {
            // Checked on the UI thread, so a missing record is reported at once without starting a
            // worker.
            JObject obj = XUNpsB.LJQs71i2Nh();
            if (obj == null)
            {
                label1.Content = "须先授权";
                return;
            }
            Thread mythread = new Thread(reFashTaoobao);
            mythread.IsBackground = true;
            mythread.Start();
        }

        //1688授权
        private void mFangDiaoYong_ThreadForAut1688()
        {
            try
            {
                // A null or empty token only updates the label; no thread is started.
                bool chekStatus = string.IsNullOrEmpty(MainWindow.user1688AccessToken);
                if (chekStatus)
                {
                    label1.Content = "1688未授权";
                    return;
                }
                Thread myThread = new Thread(forAut1688);
                myThread.IsBackground = true;
                myThread.Start();
            }
            catch { }
        }

        private void aboutAut1688()
        {
            try
            {
                JObject obj1 = XUNpsB.ar9suTjJsX();
                if (obj1 == null)
                {
                    label1.Content = "须先授权";
                    return;
                }

                // Convert.ToDateTime parses with the current culture. A missing field or an
                // unparsable value throws, is caught, and leaves the label unchanged.
                DateTime timeExpress = Convert.ToDateTime(obj1["expressTime"].ToString());
                DateTime xTime = DateTime.Now;
                // Compare is positive when now is later than the expiry: with expiry 10:00 and now
                // 10:05 the label reads "须刷新", while at exactly 10:00 it reads "已授权".
                int iResourceMonayFlag = System.DateTime.Compare(xTime, timeExpress);
                bool chekStatus = iResourceMonayFlag > 0;
                if (chekStatus)
                {
                    label1.Content = "须刷新";
                    return;
                }
                label1.Content = "已授权";
            }
            catch { }
        }

        private void GetAccess_token(object sender, RoutedEventArgs e)
        {
            XWFSHY.P7aW6jr89o(XVVbF0.f66Pjn5x3C());
        }


        //开始授权Lazada账户
        private void sheng_MouseDown(object sender, RoutedEventArgs e)
        {
            // Requires at least 10 trimmed characters; shorter codes do nothing. Both buttons are
            // disabled until AutherResult reports.
            bool chekStatus = textBoxAPIcode.Text.Trim().Length >= 10;
            if (chekStatus)
            {
                label01.Content = "正在验证...";
                button2.IsEnabled = false;
                button.IsEnabled = false;
                Thread mythread = new Thread(AutherResult);
                mythread.IsBackground = true;
                mythread.Start(textBoxAPIcode.Text.Trim());
            }
        }


        /// <summary>
        /// 更换OSS容器
        /// </summary>
        private void StartAutOSS(object sender, RoutedEventArgs e)
        {
            // Both boxes need at least 5 trimmed characters; the pair is packed into one
            // KeyValuePair because a parameterized thread takes a single object.
            bool checkStatus = textBox38.Text.Trim().Length >= 5;
            if (checkStatus)
            {
                bool chekStatus2 = textBox35.Text.Trim().Length >= 5;
                if (chekStatus2)
                {
                    label37.Content = "正在验证...";
                    button36.IsEnabled = false;
                    Thread mythread = new Thread(checkTaobaoid);
                    mythread.IsBackground = true;
                    mythread.Start(new KeyValuePair<string, string>(textBox38.Text.Trim(), textBox35.Text.Trim()));
                }
            }
        }

        //读取用户OSS信息
        private void Button17_ForfLoadSetting()
        {
            // Thread creation or start errors are swallowed, so the window still opens without
            // stored settings.
            try
            {
                Thread myThread = new Thread(ForLoad_OSSsetting);
                myThread.IsBackground = true;
                myThread.Start();
            }
            catch { }
        }


        //线程
        private void threadcheck()
        {
            string displayMessages = "";
            // The message comes back as an out value alongside the status, and both are marshalled
            // to queryAutResult.
            bool autStatus = XUNpsB.aP8s1fH0rh(out displayMessages);
            Dispatcher.BeginInvoke(new Action<string, bool>(queryAutResult), displayMessages, autStatus);
        }

        //授权后的提示信息
        private void queryAutResult(string t, bool f)
        {
            label01.Content = t;
            // Buttons are re-enabled only on failure, allowing a new authorization attempt.
            if (!f)
            {
                button2.IsEnabled = true;
                button.IsEnabled = true;
            }
        }

        //检查授权信息
        private void StartAutTAOBAOThread(object 授权码)
        {
            // Both outcomes go to displayTips; button3 is left disabled either way.
            if (XUNpsB.H0kslDAjQm(授权码))
            {
                this.Dispatcher.BeginInvoke(new Mymydelegate(displayTips), "授权有效并保存", true);
            }
            else
            {
                this.Dispatcher.BeginInvoke(new Mymydelegate(displayTips), "授权失败", true);
            }
        }

        private void reFashTaoobao()
        {
            if (XUNpsB.XGTsgf0lyp())
            {
                this.Dispatcher.BeginInvoke(new Mymydelegate(displayTips), "已刷新并保存", true);
            }
            else
            {
                this.Dispatcher.BeginInvoke(new Mymydelegate(displayTips), "刷新失败，重试或重授权", true);
            }
        }

        private void forAut1688()
        {
            string strTemp = "";
            // The returned status is discarded; whatever message comes back is shown as is.
            XUNpsB.d9jswgC3gA(out strTemp);
            Dispatcher.BeginInvoke(new Mymydelegate(displayTips), strTemp, true);

        }

        //Lazada授权
        private void AutherResult(object APIcode)
        {
            // On success the message gets XVVbF0.wxuPOFu9gi appended and the buttons stay
            // disabled; only failure re-enables them.
            if (XUNpsB.tGCsP2Rb8A((string)APIcode))
            {
                Dispatcher.BeginInvoke(new Action<string>(auLazadaSucceed), "授权成功 " + XVVbF0.wxuPOFu9gi);
            }
            else
            {
                Dispatcher.BeginInvoke(new Action<string>(auLazadaFaile), "授权失败，请重试");
            }
        }

        private void auLazadaSucceed(string t)
        {
            label01.Content = t;
        }

        private void auLazadaFaile(string t)
        {
            label01.Content = t;
            button2.IsEnabled = true;
            button.IsEnabled = true;
        }

        /// <summary>
        /// 授权保存OSS
        /// </summary>
        /// <param name="d"></param>
        private void checkTaobaoid(object d)
        {
            KeyValuePair<string, string> para = (KeyValuePair<string, string>)d;
            // A probe call; a null or empty return is treated as invalid credentials and stops
            // before anything is saved.
            string retVal = XWFSHY.ku2WvOIrME("测试", null, null, para.Key, para.Value);
            if (string.IsNullOrEmpty(retVal))
            {
                Dispatcher.BeginInvoke(new Action<string>(sttextAuLazadaFaile_OSS), "无效ID或密码");
                return;
            }

            // The static fields take the new pair only after the save succeeds, so a failed save
            // keeps the previous values.
            bool result = XWFSHY.MgXWc2qEf1(para.Key, para.Value);
            if (result)
            {
                XWFSHY.wxn6BCGxXt = para.Key;
                XWFSHY.wO261jaFmd = para.Value;
                Dispatcher.BeginInvoke(new Action<string>(succeedAut_OSS), "已保存");
            }
            else
            {
                // Same effect as sttextAuLazadaFaile_OSS: shows the message and re-enables
                // button36.
                Dispatcher.BeginInvoke(new Action<string>(sttextAuLazadaFaile), "保存失败，请重试");
                return;
            }

        }

        //联盟操作失败
        private void sttextAuLazadaFaile_OSS(string t)
        {
            label37.Content = t;
            button36.IsEnabled = true;
        }

        //联盟操作成功
        private void succeedAut_OSS(string t)
        {
            // button36 stays disabled after a successful save.
            label37.Content = t;
        }

        //联盟操作失败
        private void sttextAuLazadaFaile(string t)
        {
            label37.Content = t;
            button36.IsEnabled = true;
        }

        //一些设置
        private void ForLoad_OSSsetting()
        {
            // When loading fails, or the source marker is not "fromuser", nothing is shown and the
            // boxes stay empty.
            bool succeed = XWFSHY.nLaWYYjE3i();
            if (succeed)
            {
                if (XWFSHY.umC6HPq01E == "fromuser")
                {
                    Dispatcher.BeginInvoke(new Action<string>(setOSSoList), "有设置过，可更换。");
                }
            }
        }

        private void setOSSoList(string t)
        {
            label37.Content = t;
            // Runs on the UI thread through the Dispatcher; only the key box is filled, and
            // textBox35 stays empty.
            textBox38.Text = XWFSHY.wxn6BCGxXt;
        }
    }
}
