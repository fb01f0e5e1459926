/*
 * Backs the authorisation checks of the Setting window. The Lazada and 1688 checks are passed on
 * to SomeAuthorize. The Taobao affiliate authorisation is kept in memory in tbAuth after the
 * vendor's server answers rcode "Succeed". Only H0kslDAjQm sets tbAuth, so LJQs71i2Nh and
 * XGTsgf0lyp give null or false until that call succeeds in the current run.
 */
using System.IO;
using Newtonsoft.Json.Linq;

namespace DownImg
{
    /// <summary>
    /// The checks behind the Setting window: Lazada, Taobao affiliate and 1688 authorisation.
    /// </summary>
    public static class XUNpsB
    {
        //淘宝联盟授权（本次登录中）
        private static JObject tbAuth;

        //联盟帮助页
        public static string YQIsUYjdCs()
        {
            return MainWindow.domeUrl + "instructiondoc.aspx";
        }

        //null: 须先授权
        public static JObject LJQs71i2Nh()
        {
            return tbAuth;
        }

        //本地1688 token，expressTime 为须刷新的时间（写入后9小时，同 autoRefreshLongToken）
        public static JObject ar9suTjJsX()
        {
            JObject jtoken = SomeAuthorize.read1688longToken();
            if (jtoken == null) return null;
            // The time comes from the token file's last write time, not from the token itself.
            // Example: a file written at 08:00 gives an expressTime of 17:00 that day.
            jtoken["expressTime"] = File.GetLastWriteTime(MainWindow.startupdirx + @"\sysdata\mylongretoken.act").AddHours(9).ToString("yyyy-MM-dd HH:mm:ss");
            return jtoken;
        }

        //Lazada授权状态
        public static bool aP8s1fH0rh(out string _msg)
        {
            return SomeAuthorize.AutoReadAndRefreshLazadaTokenToNet(out _msg);
        }

        //淘宝联盟推广位授权，服务器确认后保存
        public static bool H0kslDAjQm(object _adzoneid)
        {
            JObject pauth = new JObject { ["adzoneid"] = (string)_adzoneid };
            // tbAuth is replaced only after the server confirms, so a refusal keeps the previous
            // authorisation.
            if (!vendorSucceed(PublicFunctions.WebBackJsonData(pauth, "SetTaobaoToken"))) return false;
            tbAuth = pauth;
            return true;
        }

        //刷新淘宝联盟授权
        public static bool XGTsgf0lyp()
        {
            // Without a saved authorisation no request is sent and the result is false.
            return tbAuth != null && vendorSucceed(PublicFunctions.WebBackJsonData(tbAuth, "RefreshTaobaoToken"));
        }

        //1688授权状态
        public static bool d9jswgC3gA(out string _msg)
        {
            return SomeAuthorize.AutoRefreshLongTokenWithNet(out _msg);
        }

        //用授权码授权Lazada账户
        public static bool tGCsP2Rb8A(string _apiCode)
        {
            if (!SomeAuthorize.FirstGetToken(_apiCode)) return false;
            // The account is recorded only after the token exchange succeeds.
            XVVbF0.wxuPOFu9gi = LazadaAuth.apiAccount;
            return true;
        }

        private static bool vendorSucceed(JObject _back)
        {
            // Casting a missing rcode to string gives null, which counts as failure.
            return _back != null && (string)_back["rcode"] == "Succeed";
        }
    }
}
