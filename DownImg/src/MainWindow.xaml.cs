using System;
using System.Collections.Generic;
using System.Configuration;
using System.Data;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Imaging;
using ImageEditorEx.ImgEditorControl;
using Newtonsoft.Json.Linq;

namespace DownImg
{
    /// <summary>
    /// The main window: menu, bulk-job status bar and the task list. Its statics hold the session values.
    /// </summary>
    public partial class MainWindow : Window
    {
        public static string startupdirx = AppDomain.CurrentDomain.BaseDirectory;
        public static string serverUrl = ConfigurationManager.AppSettings["VendorServer"] + "ws/";
        public static string domeUrl = ConfigurationManager.AppSettings["VendorServer"];
        public static string domeUrl91 = domeUrl, domeUrl91rj = domeUrl;
        public static string my1688id = ConfigurationManager.AppSettings["My1688Id"];
        public static string my1688key = ConfigurationManager.AppSettings["My1688Key"];
        public static string lgUserName = "", lgUserNameMD5, lgUserPWDMD5, hardDiskID, UserType, myip, myaddress, serverEndTime, serverNowTime;
        public static string user1688AccessToken, myOSSdir, myOSSkey, myOSSpwd, myOSSendpoint, myOSSbucketName;
        // the program's own OSS space (空间A of 图片上传): host without scheme, bucket, keys
        public static string endpoint = ConfigurationManager.AppSettings["OssEndpoint"], bucketName = ConfigurationManager.AppSettings["OssBucket"];
        public static int leftjifen, downImgWaitTime, ServerType;
        public static bool downAllImg, markcolortext, myOSSselected, Author;
        public static object CchooseImg, Cpinfo, CpinfoX, CattachSku;
        public static JObject someKeys = new JObject { ["OSSkey"] = ConfigurationManager.AppSettings["OssKey"] ?? "", ["OSSsecret"] = ConfigurationManager.AppSettings["OssSecret"] ?? "" };
        public static BulkInfo bkinfo = new BulkInfo();
        public static tasks Ctasks;
        /// <summary>
        /// Raised by the task list; source 2 (its 编辑 button) opens the selected row's picture in the editor.
        /// </summary>
        public static readonly RoutedEvent NameChangedEvent = EventManager.RegisterRoutedEvent("NameChanged", RoutingStrategy.Bubble, typeof(RoutedEventHandler), typeof(MainWindow));

        public MainWindow()
        {
            InitializeComponent();
            Title = "DownImg - " + lgUserName;
            lgUserNameMD5 = BitConverter.ToString(MD5.Create().ComputeHash(Encoding.UTF8.GetBytes(lgUserName))).Replace("-", "");
            // tasks binds to Application.Current.MainWindow, so this window must be it first.
            Application.Current.MainWindow = this;
            AddHandler(NameChangedEvent, new RoutedEventHandler(MainWindow_NameChanged));
            // the user's own OSS space saved in 设置 (空间B of 图片上传)
            XWFSHY.nLaWYYjE3i();
            Ctasks = new tasks(this);
            Row2.Content = Ctasks;
        }

        private void MenuItem_Click(object sender, RoutedEventArgs e)
        {
            Window w;
            switch (((MenuItem)sender).Tag.ToString())
            {
                case "daoyu": w = new daoyu(); break;
                case "Setting": w = new Setting(); break;
                case "UpLoadImg": w = new UpLoadImg(tasks.ds == null ? new List<DataRow>() : tasks.ds.Tables[0].Select("pchecked=true").ToList()); break;
                case "upImgSetting": w = new upImgSetting(); break;
                default: w = new TongBuProduct(); break;
            }
            w.Owner = this;
            w.ShowInTaskbar = false;
            w.ShowDialog();
        }

        private void MainWindow_NameChanged(object sender, RoutedEventArgs e)
        {
            // The raiser passes 2 as the source; WPF keeps it as OriginalSource.
            if (!Equals(e.OriginalSource, 2) || Ctasks == null || Ctasks.mySelectedElement == null) return;
            string imgPath = firstLocalImg(Ctasks.mySelectedElement.Row);
            if (imgPath == null)
            {
                MessageBox.Show("没有本地图片");
                return;
            }
            ImgEditor editor = new ImgEditor();
            editor.Startupdirx = startupdirx;
            editor.LoadLogeImg();
            editor.LoadImage(imgPath);
            Window w = new Window { Title = "编辑图片 " + imgPath, Content = editor, Width = 1000, Height = 700, Owner = this, ShowInTaskbar = false, WindowStartupLocation = WindowStartupLocation.CenterOwner };
            editor.EditImgOk += (s, a) =>
            {
                try
                {
                    JpegBitmapEncoder encoder = new JpegBitmapEncoder();
                    encoder.Frames.Add(BitmapFrame.Create(a.MyRenderTargetBitmap));
                    using (FileStream fs = new FileStream(a.ImgPath, FileMode.Create))
                    {
                        encoder.Save(fs);
                    }
                    w.Close();
                }
                catch (Exception ex)
                {
                    MessageBox.Show("保存图片失败：" + ex.Message);
                }
            };
            w.ShowDialog();
        }

        /// <summary>
        /// The first local file of pnewimgsurl (the product pictures in order, local paths until
        /// uploaded), else the first .jpg in the row's plocalimgpath folder; null when there is none.
        /// </summary>
        private static string firstLocalImg(DataRow _dr)
        {
            foreach (string p in _dr["pnewimgsurl"].ToString().Split(new char[] { ',' }, StringSplitOptions.RemoveEmptyEntries))
            {
                if (!p.Trim().StartsWith("http") && File.Exists(p.Trim())) return p.Trim();
            }
            string dir = _dr["plocalimgpath"].ToString().Trim();
            if (dir == "" || !Directory.Exists(dir)) return null;
            return Directory.GetFiles(dir, "*.jpg").OrderBy(f => f).FirstOrDefault();
        }
    }
}
