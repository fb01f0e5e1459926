/*
 * Helpers used during collection: balance checks and charges on the vendor's server, Baidu
 * translation, and shaping of text for keywords, SKUs and sizes. The two public translation
 * wrappers differ only in what they return when translation fails.
 */
using System;
using System.Collections.Generic;
using System.Configuration;
using System.Linq;
using System.Net;
using System.Security.Cryptography;
using System.Text;
using System.Text.RegularExpressions;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace DownImg
{
    //采集任务用到的成员：余额、扣费、翻译、关键词、SKU和尺码
    public static partial class XWFSHY
    {
        //查询余额：成功时 rcode 为 CheckSucceed，msg 为加密的 {myBalance,myServertime,mynowtime}
        public static string uLhWzFtvBA()
        {
            // Returns the raw answer text; decoding msg is left to the caller.
            return PublicFunctions.WebBackJsonText(new JObject { ["uname"] = MainWindow.lgUserName, ["uhardiskid"] = MainWindow.hardDiskID }, "CheckBalance");
        }

        //按新链接数扣费：成功时 rcode 为 ReduceSucceed，msg 为加密的新余额
        public static string aci6DvmQTO(int _count)
        {
            return PublicFunctions.WebBackJsonText(new JObject { ["uname"] = MainWindow.lgUserName, ["uhardiskid"] = MainWindow.hardDiskID, ["linkcount"] = _count }, "ReduceBalance");
        }

        //百度翻译的地址、appid和密钥（设置 TranslateUrl、TranslateAppId、TranslateKey）
        public static string translateUrl = ConfigurationManager.AppSettings["TranslateUrl"], translateAppId = ConfigurationManager.AppSettings["TranslateAppId"] ?? "", translateKey = ConfigurationManager.AppSettings["TranslateKey"] ?? "";

        //百度翻译：sign 为 appid+q+salt+密钥 的MD5（小写）；译文各段以换行连接，失败时返回null
        private static string translate(string _text, string _from, string _to)
        {
            // Null or empty text is never sent.
            if (string.IsNullOrEmpty(_text)) return null;
            try
            {
                // The salt is a new five-digit number for each request, and the same value must
                // appear in both the sign and the URL.
                string salt = new Random().Next(10000, 99999).ToString();
                // The sign is computed on the unescaped text, while the query carries the escaped
                // text.
                string sign = Convert.ToHexString(MD5.HashData(Encoding.UTF8.GetBytes(translateAppId + _text + salt + translateKey))).ToLowerInvariant();
                string url = translateUrl + "?q=" + Uri.EscapeDataString(_text) + "&from=" + _from + "&to=" + _to + "&appid=" + translateAppId + "&salt=" + salt + "&sign=" + sign;
                using (WebClient wc = new WebClientWithOutTime())
                {
                    wc.Encoding = Encoding.UTF8;
                    // An answer without trans_result, such as an error answer, gives null, the
                    // same as a network failure.
                    JArray arr = JObject.Parse(wc.DownloadString(url))["trans_result"] as JArray;
                    if (arr == null || arr.Count < 1) return null;
                    // Example: two result segments "a" and "b" give "a\r\nb".
                    return string.Join("\r\n", arr.Select(t => t["dst"].ToString()));
                }
            }
            catch { return null; }
        }

        //翻译，失败时返回原文
        public static string BaiduFY(string _text, string _from, string _to, bool _b)
        {
            // A failed translation returns the input unchanged, so the caller cannot tell a
            // failure from a text that was already in the target language.
            return translate(_text, _from, _to) ?? _text;
        }

        //翻译，失败时返回""
        public static string xHqWMKLNQg(string _text, string _from, string _to)
        {
            return translate(_text, _from, _to) ?? "";
        }

        //搜索关键词：前 _n 个关键词加引号后以逗号连接，外面由调用者加 []
        public static string C9tWsVviXK(string[] _keywords, int _n)
        {
            // Blank keywords are dropped before counting. Example: {" red ","","shoe","bag"} with
            // _n 2 gives "red" and "shoe", each in quotes, joined by a comma. JsonConvert.ToString
            // escapes quotes and backslashes inside a keyword.
            return string.Join(",", _keywords.Select(k => k.Trim()).Where(k => k != "").Take(_n).Select(k => JsonConvert.ToString(k)));
        }

        //SKU中间部分，与导出表格的 SKU 相同
        public static string ATjWj6oy0m(string _text)
        {
            return PublicFunctions.upFirstcharWithoutBlank(_text);
        }

        //尺码换成 Lazada 的写法：大写，2XL→XXL，XXXL→3XL …，去重
        public static string[] XG6WapF8Cf(string[] _sizes)
        {
            List<string> re = new List<string>();
            foreach (string s in _sizes)
            {
                string t = s.Trim().ToUpper();
                if (t == "2XL") t = "XXL";
                else if (Regex.IsMatch(t, "^X{3,7}L$")) t = (t.Length - 1) + "XL";
                // Duplicates are compared after normalising, so "2XL" and "XXL" give one entry,
                // kept in first-seen order.
                if (t != "" && !re.Contains(t)) re.Add(t);
            }
            return re.ToArray();
        }
    }
}
