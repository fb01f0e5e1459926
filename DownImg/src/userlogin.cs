using System;
using System.Net;
using System.IO;
using System.Text;
using System.Timers;
using System.Windows;
using System.Windows.Input;
using System.Windows.Controls;
using Newtonsoft.Json.Linq;
using Newtonsoft.Json;
using System.Text.RegularExpressions;
using System.Diagnostics;
using System.Security.Cryptography;

namespace DownImg
{
    public partial class userlogin : UserControl
    {
        /// <summary>
        /// Non-null only while a login attempt is pending; button2_Click refuses to start another
        /// while it is set, and the paths that end an attempt stop it and set it back to null.
        /// </summary>
        private System.Windows.Forms.Timer myLoginTimer = null;
        /// <summary>
        /// Counts ticks that arrive while MainWindow.lgUserName is already set; once it passes 10
        /// (the 11th such tick, about 33 seconds at 3000 ms) the timer is given up.
        /// </summary>
        private int tryloginTimes = 0;
        /// <summary>
        /// Consecutive rejected logins; reset to 0 after a successful login, and the fourth
        /// rejection in a row exits the application.
        /// </summary>
        private int loginErrowTimes = 0;
        public userlogin()
        {
            InitializeComponent();
            label1.Content = "LORREVO -" + AppConfigConst.GetAppCountry + "版- 登陆";
            MainWindow.hardDiskID = PublicFunctions.GetHardDiskID();
            // IDs longer than 200 characters are cut to their first 160, e.g. 250 characters
            // become 160 while 180 stays unchanged; the result is both sent to the server and
            // saved in userinfo.act.
            if(MainWindow.hardDiskID.Length>200)
                MainWindow.hardDiskID = MainWindow.hardDiskID.Substring(0,160);
            // Only prefills the form; nothing is sent to the server until button2_Click starts an
            // attempt.
            autoLogin();
        }

        private void autoLogin()
        {
            usenametb.Focus();
            DBoprations.CreateCateTable();
            if (File.Exists(AppDomain.CurrentDomain.BaseDirectory + "\\sysdata\\userinfo.act"))
            {
                // Any failure reading, decrypting or parsing the file, including a missing key in
                // the JSON, is swallowed and leaves the form as filled so far.
                try
                {
                    string path = AppDomain.CurrentDomain.BaseDirectory;
                    var fs = new FileStream(path + "\\sysdata\\userinfo.act", FileMode.Open);
                    StreamReader strd = new StreamReader(fs, System.Text.Encoding.Default);
                    string loginuserstr = strd.ReadToEnd().Trim();
                    strd.Close();
                    fs.Close();
                    // The file holds one encrypted JSON object with uname, uepwd and uharddiskid,
                    // the same fields startLogin writes after a successful login.
                    string decstr = XXTEA2.Decrypt(loginuserstr, "");
                    JObject tmpJobj = JsonConvert.DeserializeObject(decstr) as JObject;
                    // The user name is restored even when the stored disk ID differs, so on
                    // another machine only the password has to be typed again.
                    usenametb.Text = tmpJobj["uname"].ToString();
                    if(tmpJobj["uharddiskid"].ToString() == MainWindow.hardDiskID){
                        // A 12-character placeholder of letters and digits, so it passes
                        // startLogin's length and character checks; the credential actually sent
                        // is the stored hash kept in Tag.
                        usepwdtb.Password= "123456abcdef";
                        // Tag is assigned after Password so that usepwdtb_PasswordChanged, which
                        // empties Tag on any password change, cannot wipe the stored hash.
                        usepwdtb.Tag = tmpJobj["uepwd"].ToString();
                        textBlock1.Content = "请登陆";
                    }
                }
                catch{}
            }
        }

        private void button2_Click(object sender, RoutedEventArgs e)
        {
            // IsChecked is a nullable bool, so only an explicit false stops here; an indeterminate
            // (null) state is let through.
            if (checkBox1.IsChecked == false) 
            {
                return;
            }
            if (myLoginTimer != null)
            {
                return;
            }
            textBlock1.Content = "正在登陆......";
            // A WinForms timer raises Tick on the UI thread, so startLogin and its synchronous
            // request run there about 3000 ms after the click.
            myLoginTimer = new System.Windows.Forms.Timer();
            myLoginTimer.Tick += new EventHandler(myLoginTimer_Elapsed2);
            myLoginTimer.Interval = 3000;
            myLoginTimer.Start();
        }

        private void myLoginTimer_Elapsed2(object sender, EventArgs myEventArgs)
        {
            // An empty lgUserName means no login has succeeded yet, so this tick performs the
            // attempt; otherwise the tick only counts toward the 10-tick limit.
            if (string.IsNullOrEmpty(MainWindow.lgUserName))
            {
                if (myLoginTimer != null)
                {
                    // The timer is stopped and cleared before startLogin runs, so one click
                    // produces one login attempt.
                    myLoginTimer.Stop();
                    myLoginTimer = null;
                }
                startLogin();
            }
            else
            {
                tryloginTimes++;
                if (tryloginTimes > 10)
                {
                    textBlock1.Content = "网络错误，请手动登陆";
                    if (myLoginTimer != null)
                    {
                        myLoginTimer.Stop();
                        myLoginTimer = null;
                    }
                }
            }
        }

        private void startLogin()
        {
            // Cleared first so a failed attempt leaves no stale user name; it is set again only
            // when the reply is LoginSucceed and its details parse.
            MainWindow.lgUserName = "";
            // The field itself is overwritten with the trimmed text, so the checks below and the
            // saved name all use the trimmed value.
            usenametb.Text = usenametb.Text.Trim();
            if (usenametb.Text == "")
            {
                textBlock1.Content = "请输入账号";
                usenametb.Focus();
                if (myLoginTimer != null)
                {
                    myLoginTimer.Stop();
                    myLoginTimer = null;
                }
                return;
            }
            // After trimming, 4 to 20 characters pass; e.g. "abc" (3) or a 21-character name is
            // rejected with the same message as an unknown account.
            if (usenametb.Text.Length < 4 || usenametb.Text.Length > 20)
            {
                textBlock1.Content = "账号不存在";
                usenametb.Focus();
                if (myLoginTimer != null)
                {
                    myLoginTimer.Stop();
                    myLoginTimer = null;
                }
                return;
            }
            // Allows only CJK unified ideographs U+4E00 to U+9FFF, ASCII letters and digits; this
            // also keeps quotes and backslashes out of the JSON concatenated for userinfo.act.
            Regex rgnm = new Regex(@"^[\u4E00-\u9FFFA-Za-z0-9]+$");
            if (!rgnm.IsMatch(usenametb.Text))
            {
                textBlock1.Content = "账号不存在";
                usenametb.Focus();
                if (myLoginTimer != null)
                {
                    myLoginTimer.Stop();
                    myLoginTimer = null;
                }
                return;
            }
            if (usepwdtb.Password.Trim() == "")
            {
                textBlock1.Content = "请输入密码";
                usepwdtb.Focus();
                if (myLoginTimer != null)
                {
                    myLoginTimer.Stop();
                    myLoginTimer = null;
                }
                return;
            }
            // Password rules, checked on the trimmed text: 6 to 20 characters, only letters,
            // digits and underscore; a failure also clears the box.
            if (usepwdtb.Password.Trim().Length < 6 || usepwdtb.Password.Trim().Length > 20)
            {
                textBlock1.Content = "密码错误";
                usepwdtb.Password = "";
                usepwdtb.Focus();
                if (myLoginTimer != null)
                {
                    myLoginTimer.Stop();
                    myLoginTimer = null;
                }
                return;
            }
            Regex rg = new Regex(@"^[A-Za-z0-9_]+$");
            if (!rg.IsMatch(usepwdtb.Password.Trim()))
            {
                textBlock1.Content = "密码错误";
                usepwdtb.Password = "";
                usepwdtb.Focus();
                if (myLoginTimer != null)
                {
                    myLoginTimer.Stop();
                    myLoginTimer = null;
                }
                return;
            }           
            JObject _jsondata = new JObject();
            _jsondata["uname"] = usenametb.Text.Trim();
            // A Tag longer than 3 characters is the stored hash set by autoLogin and is sent as
            // is; an empty Tag (after any edit) or a null one means the typed password is hashed
            // by MD5Encrypt.
            if (usepwdtb.Tag != null)
            {
                if (usepwdtb.Tag.ToString().Length > 3)
                {
                    _jsondata["uepwd"] = usepwdtb.Tag.ToString();
                }
                else
                {
                    _jsondata["uepwd"] = MD5Encrypt(usepwdtb.Password.Trim());
                }
            }
            else
            {
                _jsondata["uepwd"] = MD5Encrypt(usepwdtb.Password.Trim());
            }
            _jsondata["author"] = AppConfigConst.GetAuthor;
            // The reply carries a JSON string under "d", which is parsed a second time to read
            // rcode and msg; userloginDO returns this same shape with rcode netErrow when the
            // request fails.
            string _result = (JsonConvert.DeserializeObject(userloginDO(_jsondata)) as JObject)["d"].ToString();
            JObject jbobj = JsonConvert.DeserializeObject(_result) as JObject;
            string rcode = jbobj["rcode"].ToString();
            string msg = jbobj["msg"].ToString();
            if (rcode == "LoginSucceed")
            {
                // Shared login state is set before the details are parsed; the catch below clears
                // lgUserName again if anything in them is missing or malformed.
                MainWindow.lgUserName = _jsondata["uname"].ToString();
                MainWindow.lgUserPWDMD5 = _jsondata["uepwd"].ToString();
                try
                {
                    JObject tmpJobj = new JObject();
                    // On success msg is itself encrypted JSON with version, balance, service end
                    // time, server time, server type, user rank and author flag.
                    tmpJobj = JsonConvert.DeserializeObject(XXTEA2.Decrypt(msg, "")) as JObject;
                    string Version_no = tmpJobj["VERSION"].ToString();
                    MainWindow.leftjifen = Convert.ToInt32(tmpJobj["BALANCE"].ToString());
                    MainWindow.serverEndTime = tmpJobj["ServerEndTime"].ToString();
                    MainWindow.serverNowTime = tmpJobj["NowTime"].ToString();
                    MainWindow.ServerType = Convert.ToInt32(tmpJobj["SERVERTYPE"].ToString());
                    MainWindow.UserType = tmpJobj["urank"].ToString();
                    MainWindow.Author= Convert.ToBoolean(tmpJobj["author"]);
                    DateTime dt1, dt2;
                    // Both times come from the server, so the local clock plays no part; the end
                    // time gets a second chance through Convert.ToDateTime when TryParse fails.
                    bool tryisdt1 = DateTime.TryParse(MainWindow.serverEndTime, out dt1);
                    bool tryisdt2 = DateTime.TryParse(MainWindow.serverNowTime, out dt2);
                    if (!tryisdt1)
                    {
                        try
                        {
                            dt1 = Convert.ToDateTime(MainWindow.serverEndTime);
                            tryisdt1 = true;
                        }
                        catch { }
                    }
                    // Login continues only when both times parse and the end is not before now;
                    // equal times make Compare return 0 and still pass.
                    if (tryisdt1 && tryisdt2 && DateTime.Compare(dt1, dt2) >= 0)
                    { 
                        textBlock1.Content = "已登陆";
                    }
                    else
                    {
                        textBlock1.Content = "软件服务时间已到期，点我联系客服";
                        textBlock1.Cursor = Cursors.Hand;
                        // Clicking the message afterwards opens the support page through
                        // TextBlock1_MouseDown.
                        textBlock1.MouseDown += TextBlock1_MouseDown;
                        if (myLoginTimer != null)
                        {
                            myLoginTimer.Stop();
                            myLoginTimer = null;
                        }
                        return;
                    }
                    // Expiry is checked before authorization, so an expired account only ever sees
                    // the expiry message.
                    if (!MainWindow.Author)
                    {
                        textBlock1.Content = "该账号未对" + AppConfigConst.GetAppCountry + "站软件授权，点我联系客服";
                        textBlock1.Cursor = Cursors.Hand;
                        textBlock1.MouseDown += TextBlock1_MouseDown;
                        if (myLoginTimer != null)
                        {
                            myLoginTimer.Stop();
                            myLoginTimer = null;
                        }
                        return;
                    }

                    // Any difference from the built-in version number takes the update path,
                    // whether the server version is older or newer.
                    if (Version_no != AppConfigConst.GetAppVersionNo)
                    {
                        if (myLoginTimer != null)
                        {
                            myLoginTimer.Stop();
                            myLoginTimer = null;
                        }
                        string path = AppDomain.CurrentDomain.BaseDirectory;
                        // Files staged in the updata folder replace same-named files in the base
                        // directory; a file that cannot be deleted or moved is skipped and the
                        // rest are still processed.
                        if (Directory.Exists(path+ "\\updata\\"))
                        {
                            string[] mfiles = Directory.GetFiles(path + "\\updata\\") as string[];
                            if (mfiles.Length > 0)
                            {
                                foreach (string mfile in mfiles)
                                {
                                    try
                                    {
                                        string fileName = System.IO.Path.GetFileName(mfile);
                                        if (File.Exists(path + "\\" + fileName))
                                        {
                                            File.Delete(path + "\\" + fileName);
                                        }
                                        File.Move(mfile, path + "\\" + fileName);
                                    }
                                    catch { }
                                }
                            }
                        }
                        // fnupdate_my.exe is tried before fnupdata.exe; the dialog is closed with
                        // false before the updater starts.
                        if (System.IO.File.Exists(path + "\\fnupdate_my.exe"))
                        {
                            Window LoginWindow = Window.GetWindow(this);
                            LoginWindow.DialogResult = false;
                            LoginWindow.Close();
                            string fileMainName = Process.GetCurrentProcess().MainModule.FileName;
                            try
                            {
                                System.Diagnostics.Process.Start(path + "\\fnupdate_my.exe");
                                Application.Current.Shutdown();
                                // The last backslash-separated segment is the executable name,
                                // e.g. C:\app\x.exe gives x.exe, and taskkill /f ends every
                                // process running under that image name.
                                string[] sArray = fileMainName.Split('\\');
                                RunCmd("taskkill /im \"" + sArray[sArray.Length-1] + "\" /f ");
                            }
                            catch
                            {
                            }
                        }
                        else if (System.IO.File.Exists(path + "\\fnupdata.exe"))
                        {
                            Window LoginWindow = Window.GetWindow(this);
                            LoginWindow.DialogResult = false;
                            LoginWindow.Close();
                            string fileMainName = Process.GetCurrentProcess().MainModule.FileName;
                            try
                            {
                                System.Diagnostics.Process.Start(path + "\\fnupdata.exe");
                                Application.Current.Shutdown();
                                string[] sArray = fileMainName.Split('\\');
                                RunCmd("taskkill /im \"" + sArray[sArray.Length - 1] + "\" /f ");
                            }
                            catch
                            {
                            }
                        }
                        else
                        {
                            // With no updater present, the login completes as if the versions
                            // matched.
                            backLoginData();
                            Window LoginWindow = Window.GetWindow(this);
                            LoginWindow.DialogResult = true;
                            LoginWindow.Close();
                        }
                    }
                    else
                    {
                        // Location reporting is started first and finishes on its own; closing
                        // with DialogResult true tells the code that showed the dialog that login
                        // succeeded.
                        backLoginData();
                        Window LoginWindow = Window.GetWindow(this);
                        LoginWindow.DialogResult = true;
                        LoginWindow.Close();
                    }
                }
                catch
                {
                    // Any exception while reading the decrypted details undoes the login and ends
                    // this attempt.
                    MainWindow.lgUserName = "";
                    textBlock1.Content = "网络错误，请尝试重新登陆";
                    if (myLoginTimer != null)
                    {
                        myLoginTimer.Stop();
                        myLoginTimer = null;
                    }
                    return;
                }
                // Reached after every success branch that does not return above, including those
                // that start an updater.
                loginErrowTimes = 0;
                // This write sits outside the try, so an IO error here is not caught in this
                // method.
                var fs = new FileStream(AppDomain.CurrentDomain.BaseDirectory + "\\sysdata\\userinfo.act", FileMode.OpenOrCreate);
                StreamWriter sw = new StreamWriter(fs, System.Text.Encoding.Default);
                // Seeking to 0 and truncating with SetLength(0) ensures a shorter new content
                // leaves no old bytes behind it.
                fs.Seek(0, SeekOrigin.Begin);
                fs.SetLength(0);
                // Built by concatenation, with the same three fields autoLogin reads back; uepwd
                // is the MD5 hex or the stored Tag, never the plain password.
                string tosavedata = "{\"uname\": \"" + _jsondata["uname"] + "\", \"uepwd\": \"" + _jsondata["uepwd"] + "\", \"uharddiskid\": \"" + MainWindow.hardDiskID + "\"}";
                sw.Write(XXTEA2.Encrypt(tosavedata, "YOUR_XXTEA_DATA_KEY"));
                sw.Flush();
                sw.Close();
                fs.Close();
            }
            else if (rcode == "netErrow")
            {
                textBlock1.Content = "网络错误，请尝试重新登陆";
                if (myLoginTimer != null)
                {
                    myLoginTimer.Stop();
                    myLoginTimer = null;
                }
            }
            else
            {
                // The fourth consecutive rejection (counter above 3) disables the button and exits
                // the application.
                loginErrowTimes++;
                if (loginErrowTimes > 3)
                {
                    button2.IsEnabled = false;
                    textBlock1.Content = "账号或密码错误,自动退出";
                    // Invoking an empty delegate at Background priority lets pending rendering
                    // run, so the message is drawn before Sleep blocks the UI thread for 2
                    // seconds.
                    Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Background, new Action(delegate { }));
                    System.Threading.Thread.Sleep(2000);
                    Window LoginWindow = Window.GetWindow(this);
                    LoginWindow.DialogResult = false;
                    LoginWindow.Close();
                    Application.Current.Shutdown();
                }
                else
                {
                    textBlock1.Content = "账号或密码错误";
                    if (myLoginTimer != null)
                    {
                        myLoginTimer.Stop();
                        myLoginTimer = null;
                    }
                }
            }
        }

        /// <summary>
        /// Opens the support page in the default browser through the shell; failures are ignored.
        /// </summary>
        private void TextBlock1_MouseDown(object sender, MouseButtonEventArgs e)
        {
            try
            {
                System.Diagnostics.Process.Start(new System.Diagnostics.ProcessStartInfo(MainWindow.domeUrl91 + "download1") { UseShellExecute = true });
            }
            catch{}
        }

        private void myTimer_Elapsed(object sender, ElapsedEventArgs e)
        {
            Application.Current.Shutdown();
        }

        /// <summary>
        /// Posts the login JSON and returns the raw response body; any exception returns a reply in
        /// the same "d"-wrapped shape with rcode netErrow, which startLogin handles as a network
        /// error.
        /// </summary>
        private string userloginDO(JObject _jsondata)
        {
            try
            {
                // arg1 is the current time in the "r" (RFC1123) pattern followed by the user name;
                // arg2 is that same text encrypted with the login signing key.
                string arg1data = DateTime.Now.GetDateTimeFormats('r')[0].ToString() + _jsondata["uname"];
                string arg1 = (arg1data);
                string arg2 = (XXTEA2.Encrypt(arg1data, "YOUR_XXTEA_SIGN_KEY_LOGIN"));
                // These fields are added to the caller's own JObject, so they remain in _jsondata
                // after the call returns.
                _jsondata["uhardiskid"] = MainWindow.hardDiskID;
                _jsondata["uip"] = "203.0.113.1";
                _jsondata["uaddress"] = "批量版V35";
                string jsonData = JsonConvert.SerializeObject(_jsondata);
                string arg3 = (XXTEA2.Encrypt(jsonData, "YOUR_XXTEA_DATA_KEY"));
                // The body is a single-quoted object literal holding the three strings, encoded as
                // UTF-8 with its byte count as ContentLength.
                string sendPara = "{'arg1':'" + arg1 + "','arg2':'" + arg2 + "','arg3':'" + arg3 + "'}";
                byte[] requestbytes = Encoding.UTF8.GetBytes(sendPara);
                HttpWebRequest request = WebRequest.Create(MainWindow.serverUrl + "BukClientLoginVision") as HttpWebRequest;
                request.UserAgent = "User-Agent:Mozilla/4.0 (compatible; MSIE 6.0; Windows NT 5.2; .NET CLR 1.0.3705";
                request.ContentType = "application/json; charset=utf-8";
                request.Timeout = 30000;
                request.Method = "POST";
                request.KeepAlive = true;
                request.ContentLength = requestbytes.Length;
                Stream stream = request.GetRequestStream();
                stream.Write(requestbytes, 0, requestbytes.Length);
                stream.Close();
                WebResponse response = request.GetResponse();
                Stream resStream = response.GetResponseStream();
                StreamReader reader = new StreamReader(resStream, Encoding.UTF8);
                string responseData = reader.ReadToEnd();
                reader.Close();
                resStream.Close();
                response.Close();
                return responseData;
            }
            catch
            {
                return "{\"d\":\"{rcode:\'netErrow\',msg:\'netErrow\'}\"}";
            }
        }
        /// <summary>
        /// Hashes the Encoding.Default bytes of strText; BitConverter gives pairs like "AB-CD", and
        /// removing the dashes leaves 32 uppercase hex digits.
        /// </summary>
        public string MD5Encrypt(string strText)
        {
            MD5 md5 = new MD5CryptoServiceProvider();
            byte[] result = md5.ComputeHash(Encoding.Default.GetBytes(strText));
            return System.BitConverter.ToString(result).Replace("-", "");
        }

        /// <summary>
        /// Any edit empties Tag, so startLogin hashes the typed password instead of reusing the
        /// saved hash.
        /// </summary>
        private void usepwdtb_PasswordChanged(object sender, RoutedEventArgs e)
        {
            usepwdtb.Tag = "";
        }

        /// <summary>
        /// Cancels any pending attempt, closes the dialog with false and exits the application.
        /// </summary>
        private void textBlock1X_MouseDown(object sender, MouseButtonEventArgs e)
        {
            if (myLoginTimer != null)
            {
                myLoginTimer.Stop();
                myLoginTimer = null;
            }
            Window LoginWindow = Window.GetWindow(this);
            LoginWindow.DialogResult = false;
            LoginWindow.Close();
            Application.Current.Shutdown();
        }

        private void button1_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // Opens this page in the default browser through the shell; errors are ignored.
                System.Diagnostics.Process.Start(new System.Diagnostics.ProcessStartInfo(MainWindow.domeUrl91rj + "loginUp.aspx") { UseShellExecute = true });
            }
            catch { }
        }

        /// <summary>
        /// Reports balance, user name, disk ID, IP and address to the record endpoint; the reply is
        /// read and discarded and any error is swallowed.
        /// </summary>
        private void backLoginDataDO()
        {
            // A disk ID of "unknow" gets the user name appended, so the reported ID differs per
            // account.
            if (MainWindow.hardDiskID == "unknow") MainWindow.hardDiskID += MainWindow.lgUserName;
            JObject _jsondata = new JObject();
            _jsondata["ubalance"] = MainWindow.leftjifen.ToString();
            _jsondata["uname"] = MainWindow.lgUserName;
            _jsondata["uhardiskid"] = MainWindow.hardDiskID;
            _jsondata["uip"] = MainWindow.myip;
            _jsondata["uaddress"] = MainWindow.myaddress;
            try
            {
                // Unlike the login request, arg1 here is only the timestamp, and it is encrypted
                // with a separate record signing key.
                string arg1 = DateTime.Now.GetDateTimeFormats('r')[0].ToString();
                string arg2 = XXTEA2.Encrypt(arg1, "YOUR_XXTEA_SIGN_KEY_RECORD");
                string jsonData = XXTEA2.Encrypt(JsonConvert.SerializeObject(_jsondata), "YOUR_XXTEA_DATA_KEY");
                string sendPara = "{'arg1':'" + arg1 + "','arg2':'" + arg2 + "','arg3':'" + jsonData + "'}";
                byte[] requestbytes = Encoding.UTF8.GetBytes(sendPara);
                HttpWebRequest request = WebRequest.Create(MainWindow.serverUrl + "LoginDataRecord") as HttpWebRequest;
                request.UserAgent = "User-Agent:Mozilla/4.0 (compatible; MSIE 6.0; Windows NT 5.2; .NET CLR 1.0.3705";
                request.ContentType = "application/json; charset=utf-8";
                request.Timeout = 30000;
                request.Method = "POST";
                request.KeepAlive = true;
                request.ContentLength = requestbytes.Length;
                Stream stream = request.GetRequestStream();
                stream.Write(requestbytes, 0, requestbytes.Length);
                stream.Close();
                WebResponse response = request.GetResponse();
                Stream resStream = response.GetResponseStream();
                StreamReader reader = new StreamReader(resStream, Encoding.UTF8);
                string responseData = reader.ReadToEnd();
                reader.Close();
                resStream.Close();
                response.Close();
            }
            catch
            {}
        }
        /// <summary>
        /// Starts the chain that ends in backLoginDataDO; it may return before the report is sent,
        /// because the first lookup is asynchronous.
        /// </summary>
        private void backLoginData()
        {
            getMypos();
        }
        /// <summary>
        /// Starts an asynchronous download; if starting it throws, the synchronous getMypos2
        /// fallback runs instead.
        /// </summary>
        private void getMypos()
        {
            try
            {
                WebClient wc = new WebClient();
                Uri ts = new Uri("http://whois.pconline.com.cn/ipJson.jsp", UriKind.RelativeOrAbsolute);
                wc.OpenReadCompleted += new OpenReadCompletedEventHandler(wc_OpenReadCompleted);
                wc.OpenReadAsync(ts);
            }
            catch {
                getMypos2();
            }
        }
        void wc_OpenReadCompleted(object sender, OpenReadCompletedEventArgs e)
        {
            try
            {
                // Reading e.Result throws when the download failed, which sends control to
                // getMypos2 through the catch.
                StreamReader sr = new StreamReader(e.Result, Encoding.Default);
                string myjson = sr.ReadToEnd();
                sr.Close();
                // Takes the text from the "{" after "(" up to and including the "}" before ")";
                // e.g. f({"ip":"x"}); has "({" at 1 and "})" at 11, so Substring(2, 10) gives
                // {"ip":"x"}.
                string jsontext2 = myjson.Substring(myjson.IndexOf("({") + 1, myjson.IndexOf("})") - myjson.IndexOf("({"));
                JObject tmpJobj = new JObject();
                tmpJobj = JsonConvert.DeserializeObject(jsontext2) as JObject;
                MainWindow.myip = tmpJobj["ip"].ToString();
                MainWindow.myaddress = tmpJobj["addr"].ToString();
                backLoginDataDO();
            }
            catch {
                getMypos2();
            }

        }
        
        /// <summary>
        /// Synchronous fallback: asks one service for the IP, then a second service for details on
        /// it; backLoginDataDO runs once whether both steps succeed or either fails.
        /// </summary>
        private void getMypos2()
        {
            try
            {
                HttpWebRequest request = WebRequest.Create("http://yrip.co/api/ip.php") as HttpWebRequest;
                request.UserAgent = "User-Agent:Mozilla/4.0 (compatible; MSIE 6.0; Windows NT 5.2; .NET CLR 1.0.3705";
                request.Timeout = 20000;
                request.Method = "GET";
                WebResponse response = request.GetResponse();
                Stream resStream = response.GetResponseStream();
                StreamReader reader = new StreamReader(resStream, Encoding.Default);
                string responseData = reader.ReadToEnd();
                reader.Close();
                resStream.Close();
                response.Close();
                JObject tmpJobj = new JObject();
                tmpJobj = JsonConvert.DeserializeObject(responseData) as JObject;
                // myip is set after the first step, so if the second request fails the report
                // still carries this IP.
                MainWindow.myip = tmpJobj["ip"].ToString();
                HttpWebRequest request2 = WebRequest.Create("http://ip.taobao.com/service/getIpInfo.php?ip=" + tmpJobj["ip"].ToString()) as HttpWebRequest;
                request2.UserAgent = "User-Agent:Mozilla/4.0 (compatible; MSIE 6.0; Windows NT 5.2; .NET CLR 1.0.3705";
                request2.Timeout = 20000;
                request2.Method = "GET";
                WebResponse response2 = request2.GetResponse();
                Stream resStream2 = response2.GetResponseStream();
                StreamReader reader2 = new StreamReader(resStream2, Encoding.Default);
                string responseData2 = reader2.ReadToEnd();
                reader2.Close();
                resStream2.Close();
                response2.Close();
                JObject tmpJobj2 = new JObject();
                tmpJobj2 = JsonConvert.DeserializeObject(responseData2) as JObject;
                // The second service's ip replaces the first, and the address is region and city
                // joined, then a space and the ISP.
                MainWindow.myip = tmpJobj2["data"]["ip"].ToString();
                MainWindow.myaddress = tmpJobj2["data"]["region"].ToString() + tmpJobj2["data"]["city"].ToString() + " " + tmpJobj2["data"]["isp"].ToString();
                backLoginDataDO();
            }
            catch
            {
                backLoginDataDO();
            }
        }

        private void label2_MouseDown(object sender, MouseButtonEventArgs e)
        {
            // Marks the event handled so it does not bubble to parent elements.
            e.Handled = true;
            try
            {
                System.Diagnostics.Process.Start(new System.Diagnostics.ProcessStartInfo(MainWindow.domeUrl + "contract.aspx") { UseShellExecute = true });
            }
            catch { }
        }
        /// <summary>
        /// Runs command through cmd /c without a window and returns its standard output; ReadToEnd
        /// blocks until the command closes its output.
        /// </summary>
        public string RunCmd(string command)
        {
            Process p = new Process();
            p.StartInfo.FileName = "cmd.exe";
            p.StartInfo.Arguments = "/c " + command;
            p.StartInfo.UseShellExecute = false;//不使用系统外壳程序启动  
            p.StartInfo.RedirectStandardInput = true;//重定向输入  
            p.StartInfo.RedirectStandardOutput = true;
            p.StartInfo.RedirectStandardError = true;//重定向标准错误输出  
            p.StartInfo.CreateNoWindow = true;
            p.Start();//启动程序  
            return p.StandardOutput.ReadToEnd();
        }
    }
}
