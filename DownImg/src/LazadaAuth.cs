using Newtonsoft.Json.Linq;

namespace DownImg
{
    /// <summary>
    /// Lazada seller authorisation; the token calls go through LazadaAPI.
    /// </summary>
    public static class LazadaAuth
    {
        public static string apiEmail, apiKey, apiAccount;

        //LazadaAPI reads the token as UserSession.access_token: one value under both names
        public static string access_token
        {
            get { return UserSession.access_token; }
            set { UserSession.access_token = value; }
        }

        //授权码换取token，结果含 account, country, access_token
        public static JObject CreateToken(string code)
        {
            return hasToken(LazadaAPI.GetAccess_token(code));
        }

        //刷新token
        public static JObject RefreshToken(string refreshToken)
        {
            return hasToken(LazadaAPI.RefreshAccess_token(refreshToken));
        }

        //Lazada answers errors as {code, type, message} without a token
        private static JObject hasToken(JObject _jo)
        {
            return (_jo == null || _jo["access_token"] == null) ? null : _jo;
        }
    }
}
