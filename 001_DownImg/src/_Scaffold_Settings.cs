// TEMPORARY compile scaffold (settings); replaced by the real classes.
using System;
using Newtonsoft.Json.Linq;
namespace DownImg
{
    public static class LazadaAuth
    {
        public static string apiEmail, apiKey, apiAccount, access_token;
        public static JObject RefreshToken(string t) { throw new NotImplementedException(); }
        public static JObject CreateToken(string c) { throw new NotImplementedException(); }
    }
    public static class UserSession
    {
        public static string access_token;
        public static JObject GetCategoryTree() { throw new NotImplementedException(); }
    }
    public static class AuthWebService
    {
        public static JObject GetLazadaToken() { throw new NotImplementedException(); }
        public static string Save1688LongToken(JObject j) { throw new NotImplementedException(); }
        public static string Get1688LongToken() { throw new NotImplementedException(); }
    }
    public static class XUNpsB
    {
        public static string YQIsUYjdCs() { throw new NotImplementedException(); }
        public static JObject LJQs71i2Nh() { throw new NotImplementedException(); }
        public static JObject ar9suTjJsX() { throw new NotImplementedException(); }
        public static bool aP8s1fH0rh(out string m) { throw new NotImplementedException(); }
        public static bool H0kslDAjQm(object c) { throw new NotImplementedException(); }
        public static bool XGTsgf0lyp() { throw new NotImplementedException(); }
        public static bool d9jswgC3gA(out string m) { throw new NotImplementedException(); }
        public static bool tGCsP2Rb8A(string c) { throw new NotImplementedException(); }
    }
    public static partial class XVVbF0
    {
        public static string wxuPOFu9gi;
        public static string f66Pjn5x3C() { throw new NotImplementedException(); }
    }
    public static partial class XWFSHY
    {
        public static string wxn6BCGxXt, wO261jaFmd, umC6HPq01E;
        public static void P7aW6jr89o(string u) { throw new NotImplementedException(); }
        public static string ku2WvOIrME(string a, object b, object c, string id, string pwd) { throw new NotImplementedException(); }
        public static bool MgXWc2qEf1(string id, string pwd) { throw new NotImplementedException(); }
        public static bool nLaWYYjE3i() { throw new NotImplementedException(); }
    }
}
