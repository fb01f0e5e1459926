using Newtonsoft.Json.Linq;

namespace DownImg
{
    /// <summary>
    /// Calls to the vendor's web service for the stored Lazada and 1688 tokens.
    /// </summary>
    public static class AuthWebService
    {
        //{rcode, msg}; null on a network failure
        public static JObject GetLazadaToken()
        {
            return PublicFunctions.WebBackJsonData(new JObject { ["country"] = AppConfigConst.GetAuthor }, "GetLazadaToken");
        }

        //raw answer {"d":"{rcode, msg}"}
        public static string Save1688LongToken(JObject _tokenjson)
        {
            return rawAnswer(PublicFunctions.WebBackJsonData(_tokenjson, "Save1688LongToken"));
        }

        public static string Get1688LongToken()
        {
            return rawAnswer(PublicFunctions.WebBackJsonData(new JObject(), "Get1688LongToken"));
        }

        private static string rawAnswer(JObject _d)
        {
            return _d == null ? "{\"d\":\"{rcode:'netErrow',msg:'netErrow'}\"}" : new JObject { ["d"] = _d.ToString() }.ToString();
        }
    }
}
