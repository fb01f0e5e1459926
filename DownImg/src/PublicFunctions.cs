using System;
using System.Configuration;
using System.Management;
using System.Net;
using System.Text;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace DownImg
{
    public static class PublicFunctions
    {
        private static readonly Random random = new Random();
        private static readonly string[] imgProxyList = (ConfigurationManager.AppSettings["ImgProxyList"] ?? "").Split(new char[] { ',' }, StringSplitOptions.RemoveEmptyEntries);
        /// <summary>
        /// Image download proxy ("host:port"), the first of the setting ImgProxyList; "" for none.
        /// </summary>
        public static string cimgipport = imgProxyList.Length > 0 ? imgProxyList[0].Trim() : "";

        /// <summary>
        /// The proxy after _currentProxy in ImgProxyList (the first one when _currentProxy is not in
        /// the list), or "" when the list is empty.
        /// </summary>
        public static string getOtherImgProxyStr(string _currentProxy)
        {
            if (imgProxyList.Length == 0) return "";
            int i = Array.FindIndex(imgProxyList, p => p.Trim() == _currentProxy);
            return imgProxyList[(i + 1) % imgProxyList.Length].Trim();
        }

        /// <summary>
        /// Six random lower-case letters and digits, used in file and folder names.
        /// </summary>
        public static string CreateRandomCode()
        {
            const string chars = "abcdefghijklmnopqrstuvwxyz0123456789";
            StringBuilder sb = new StringBuilder();
            lock (random)
            {
                for (int i = 0; i < 6; i++) sb.Append(chars[random.Next(chars.Length)]);
            }
            return sb.ToString();
        }

        public static string upFirstcharWithoutBlank(string _str)
        {
            return XXKHKZ.upperFirstWords(_str);
        }

        /// <summary>
        /// Serial number of the first disk that reports one, or "unknow".
        /// </summary>
        public static string GetHardDiskID()
        {
            try
            {
                foreach (string wmiClass in new string[] { "Win32_DiskDrive", "Win32_PhysicalMedia" })
                {
                    using (ManagementObjectSearcher searcher = new ManagementObjectSearcher("SELECT SerialNumber FROM " + wmiClass))
                    {
                        foreach (ManagementObject mo in searcher.Get())
                        {
                            string sn = (mo["SerialNumber"] ?? "").ToString().Trim();
                            if (sn != "") return sn;
                        }
                    }
                }
            }
            catch { }
            return "unknow";
        }

        /// <summary>
        /// Calls the vendor web service method _methodName with _data and returns the answer's "d"
        /// (e.g. {rcode, msg}), or null on failure.
        /// </summary>
        public static JObject WebBackJsonData(JObject _data, string _methodName)
        {
            return PostWebService(MainWindow.serverUrl + _methodName, MainWindow.lgUserName, _data);
        }

        /// <summary>
        /// The same call, answered as the raw text {"d":"{rcode, msg}"} that the callers parse; rcode
        /// is netErrow when the call failed.
        /// </summary>
        public static string WebBackJsonText(JObject _data, string _methodName)
        {
            JObject d = WebBackJsonData(_data, _methodName);
            return d == null ? "{\"d\":\"{rcode:'netErrow',msg:'netErrow'}\"}" : new JObject { ["d"] = d.ToString() }.ToString();
        }

        /// <summary>
        /// POSTs the envelope userlogin uses: arg1 = time + user, arg2 = arg1 signed, arg3 = the data
        /// encrypted.
        /// </summary>
        internal static JObject PostWebService(string _url, string _userName, JObject _data)
        {
            try
            {
                string arg1 = DateTime.Now.GetDateTimeFormats('r')[0] + _userName;
                JObject envelope = new JObject();
                envelope["arg1"] = arg1;
                envelope["arg2"] = XXTEA2.Encrypt(arg1, "YOUR_XXTEA_SIGN_KEY");
                envelope["arg3"] = XXTEA2.Encrypt(_data.ToString(Formatting.None), "YOUR_XXTEA_DATA_KEY");
                using (WebClient wc = new WebClient())
                {
                    wc.Encoding = Encoding.UTF8;
                    wc.Headers[HttpRequestHeader.ContentType] = "application/json; charset=utf-8";
                    string back = wc.UploadString(_url, envelope.ToString(Formatting.None));
                    return JObject.Parse(JObject.Parse(back)["d"].ToString());
                }
            }
            catch
            {
                return null;
            }
        }
    }
}
