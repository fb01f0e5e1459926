/*
 * Opens links in the browser and manages the user's own Aliyun OSS space. ku2WvOIrME tests a key
 * pair against a bucket. MgXWc2qEf1 saves keys together with the current space and switches
 * MainWindow to them. nLaWYYjE3i reads the saved settings back. While the user has no space saved,
 * bucket and endpoint fall back to the program's own space. These methods share ossDomain and
 * MainWindow's myOSS fields.
 */
using System.Diagnostics;
using System.IO;
using System.Text;
using Aliyun.OSS;
using Newtonsoft.Json.Linq;

namespace DownImg
{
    //Setting's members of XWFSHY: browser link and the user's own OSS space
    public static partial class XWFSHY
    {
        //OSS key id, secret, and where the shown setting comes from
        public static string wxn6BCGxXt, wO261jaFmd, umC6HPq01E;
        /// <summary>
        /// This is set from the settings file and written back unchanged when keys are saved.
        /// </summary>
        private static string ossDomain = "";

        //在浏览器中打开
        public static void P7aW6jr89o(string _url)
        {
            try
            {
                // UseShellExecute lets the system's default handler open the URL; a failure to
                // start is ignored.
                Process.Start(new ProcessStartInfo(_url) { UseShellExecute = true });
            }
            catch { }
        }

        //the user's saved space, else the program's own one
        private static string ossBucket { get { return MainWindow.myOSSbucketName ?? MainWindow.bucketName; } }
        /// <summary>
        /// A null user setting means none is saved, so the program's endpoint is used.
        /// </summary>
        private static string ossEndpoint { get { return MainWindow.myOSSendpoint ?? MainWindow.endpoint; } }

        //测试密钥：bucket/endpoint null = 当前空间；成功返回空间地址，失败返回""
        public static string ku2WvOIrME(string _name, object _bucket, object _endpoint, string _id, string _pwd)
        {
            // Because of the `as string` casts, any argument that is not a string, not only null,
            // falls back to the current space.
            string bucket = (_bucket as string) ?? ossBucket;
            string endpoint = (_endpoint as string) ?? ossEndpoint;
            try
            {
                return new OssClient("http://" + endpoint, _id, _pwd).DoesBucketExist(bucket) ? "http://" + bucket + "." + endpoint + "/" : "";
            }
            catch { return ""; }
        }

        //保存密钥到 myalbum.act 并启用
        public static bool MgXWc2qEf1(string _id, string _pwd)
        {
            // Positions in the array: id, secret, domain, folder, bucket, endpoint, and "Y" or "N"
            // for whether the user's space is selected.
            string[] kv = { _id, _pwd, ossDomain, MainWindow.myOSSdir ?? "", ossBucket, ossEndpoint, MainWindow.myOSSselected ? "Y" : "N" };
            if (!Setting.Save_myOSSSetting(kv)) return false;
            MainWindow.myOSSkey = _id;
            MainWindow.myOSSpwd = _pwd;
            // Bucket and endpoint are stored as resolved values, so a fallback to the program's
            // space becomes the user's saved setting.
            MainWindow.myOSSbucketName = kv[4];
            MainWindow.myOSSendpoint = kv[5];
            return true;
        }

        //读取 myalbum.act（Setting.Save_myOSSSetting 所写）
        public static bool nLaWYYjE3i()
        {
            string fpath = MainWindow.startupdirx + @"\sysdata\myalbum.act";
            if (!File.Exists(fpath)) return false;
            try
            {
                // Decrypt gives "" for a wrong key or damaged text; JObject.Parse then throws and
                // the catch returns false.
                JObject jo = JObject.Parse(XXTEA2.Decrypt(File.ReadAllText(fpath, Encoding.Default).Trim(), "YOUR_XXTEA_KEY"));
                // Settings saved with a different hardDiskID are rejected before any field is
                // loaded.
                if (jo["osshdid"].ToString() != MainWindow.hardDiskID) return false;
                wxn6BCGxXt = MainWindow.myOSSkey = jo["ossid"].ToString();
                wO261jaFmd = MainWindow.myOSSpwd = jo["osspwd"].ToString();
                ossDomain = jo["ossdomain"].ToString();
                MainWindow.myOSSdir = jo["ossdir"].ToString();
                MainWindow.myOSSbucketName = jo["ossbucketname"].ToString();
                MainWindow.myOSSendpoint = jo["ossendpoint"].ToString();
                MainWindow.myOSSselected = jo["ossisdefault"].ToString() == "Y";
                // Marks the shown setting as coming from the user's own file.
                umC6HPq01E = "fromuser";
                return true;
            }
            catch { return false; }
        }
    }
}
