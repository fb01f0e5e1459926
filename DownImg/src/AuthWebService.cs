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
            return PublicFunctions.WebBackJsonText(_tokenjson, "Save1688LongToken");
        }

        public static string Get1688LongToken()
        {
            return PublicFunctions.WebBackJsonText(new JObject(), "Get1688LongToken");
        }
    }
}
