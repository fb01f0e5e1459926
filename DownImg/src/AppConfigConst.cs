using System.Configuration;

namespace DownImg
{
    /// <summary>
    /// Constants of the Singapore version ("LAZADA_SG"). The two addresses come from App.config.
    /// </summary>
    public static class AppConfigConst
    {
        public static string GetAPIUrl = ConfigurationManager.AppSettings["LazadaApiUrl"];
        // The callers add "站" or "版" themselves.
        public static string GetAppCountry = "新加坡";
        public static string GetAuthor = "sg";
        public static string GetAppCurrCH = "新加坡元";
        public static string GetAppLanguage = "en";
        public static string GetAppVersionNo = "3.5";
        public static string GetUserManage = ConfigurationManager.AppSettings["VendorServer"] + "usermanage.aspx";
    }
}
