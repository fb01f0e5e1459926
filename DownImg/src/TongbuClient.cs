using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace DownImg
{
    /// <summary>
    /// Sync calls to the vendor's server. Only an answer with rcode "Succeed" counts; a refusal or
    /// a network error gives null.
    /// </summary>
    public static class TongbuClient
    {
        //可同步数量，msg 为数字文本
        public static string GetCanTongbuCount()
        {
            JObject d = callTongbu(new JObject(), "GetCanTongbuCount");
            return d == null || d["msg"] == null ? null : d["msg"].ToString();
        }

        //下一批链接，msg 为 {endpos, links:[{mdata}]}
        public static JObject GetTongbuLinks()
        {
            JObject d = callTongbu(new JObject(), "GetTongbuLinks");
            if (d == null || d["msg"] == null) return null;
            try
            {
                return d["msg"] as JObject ?? (JObject)JsonConvert.DeserializeObject(d["msg"].ToString());
            }
            catch
            {
                return null;
            }
        }

        //确认已取到的位置
        public static JObject ConfirmTongbuPos(string _endpos)
        {
            return callTongbu(new JObject { ["endpos"] = _endpos }, "ConfirmTongbuPos");
        }

        private static JObject callTongbu(JObject _data, string _method)
        {
            JObject d = PublicFunctions.WebBackJsonData(_data, _method);
            return d != null && (string)d["rcode"] == "Succeed" ? d : null;
        }
    }
}
