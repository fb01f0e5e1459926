/*
 * Manages OAuth-style access tokens for Lazada, 1688 and AliExpress. It exchanges authorization
 * codes and refresh tokens over HTTP, and uploads or fetches token records through the app's own
 * web service (AuthWebService, PublicFunctions.WebBackJsonData). It caches 1688 token JSON in
 * XXTEA2-encrypted files under sysdata, keyed with MainWindow.lgUserName. Results land in shared
 * statics: LazadaAuth.apiAccount/access_token and MainWindow.user1688AccessToken, which several
 * background threads may overwrite. The 1688 paths treat a token as due for refresh nine hours
 * after its last refresh, judged either by the server's Trefreshdate or by the cache file's last
 * write time. Most methods swallow exceptions and report failure as false, null or an empty
 * string.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Security;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using System.Text;
using System.Threading;
using System.Windows;

namespace DownImg
{
    /// <summary>
    /// Static helpers plus three instance methods for the AliExpress flow; the class keeps no state
    /// of its own and works only through the statics of other classes.
    /// </summary>
    class SomeAuthorize
    {
        /// <summary>
        /// Loads Lazada API credentials from the encrypted refuser.act file and returns true only
        /// if they are usable on this machine. Both lzdeamail and lzdapikey must be non-empty, and
        /// whdid must equal MainWindow.hardDiskID. A missing file returns false before any I/O. A
        /// missing JSON key makes the indexer yield null, so ToString throws and the catch returns
        /// false.
        /// </summary>
        public static bool readLazadaApiInfoX()
        {
            if (!File.Exists(MainWindow.startupdirx + @"\sysdata\refuser.act")) return false;
            try
            {
                FileStream fs = new FileStream(MainWindow.startupdirx + @"\sysdata\refuser.act", FileMode.Open);
                StreamReader r = new StreamReader(fs, System.Text.Encoding.Default);
                string fwordx = r.ReadToEnd().Trim();
                r.Close();
                fs.Close();
                // The decryption key ends with the logged-in user name, so a file written under
                // another login does not decrypt to valid JSON here.
                string jconfig = XXTEA2.Decrypt(fwordx, "LAZADA_CONFIG_KEY_PLACEHOLDER" + MainWindow.lgUserName);
                JObject pjx = (JObject)JsonConvert.DeserializeObject(jconfig);
                if (string.IsNullOrEmpty(pjx["lzdeamail"].ToString()) || string.IsNullOrEmpty(pjx["lzdapikey"].ToString())) return false;
                // Binds the stored credentials to the disk ID; a file copied from another machine
                // fails this check even if it decrypts.
                if (pjx["whdid"].ToString() != MainWindow.hardDiskID) return false;
                LazadaAuth.apiEmail = pjx["lzdstorel"].ToString();
                LazadaAuth.apiEmail = pjx["lzdeamail"].ToString();
                LazadaAuth.apiKey = pjx["lzdapikey"].ToString();
                return true;
            }
            catch { return false; }
        }

        /// <summary>
        /// Fetches the current Lazada token record from the web service and decides whether it can
        /// be used as is, must be refreshed, or needs a fresh authorization. The message in _outmsg
        /// is meant for display and carries the account name where known. It returns true only on
        /// the two "authorized" paths, after setting LazadaAuth.apiAccount and access_token.
        /// </summary>
        public static bool AutoReadAndRefreshLazadaTokenToNet(out string _outmsg)
        {
            try
            {
                JObject jback = AuthWebService.GetLazadaToken();
                if (jback == null)
                {
                    _outmsg = "自动查询出错";
                    return false;
                }
                // The service answers with rcode (Fail, NoAuth or Succeed) and msg; for Succeed,
                // msg holds the encrypted token record.
                string _returncode = jback["rcode"].ToString();
                string _returnvalue = jback["msg"].ToString();
                if (_returncode == "Fail")
                {
                    _outmsg = "查询出错";
                    return false;
                }
                else if (_returncode == "NoAuth")
                {
                    // For NoAuth, the service's own message is shown prefixed with the configured
                    // country site.
                    _outmsg = AppConfigConst.GetAppCountry + "站," + _returnvalue;
                    return false;
                }
                else if (_returncode == "Succeed")
                {
                    JObject p_lazJson = (JObject)JsonConvert.DeserializeObject(XXTEA2.Decrypt(_returnvalue, ""));
                    DateTime dtlastrefreshtime, dtdatenow;
                    // Both timestamps come from the server record, so the local clock plays no
                    // part in the expiry checks. If either fails to parse, control falls through
                    // to the generic query-error result.
                    if (DateTime.TryParse(p_lazJson["Tlastrefreshtime"].ToString(), out dtlastrefreshtime)
                        && DateTime.TryParse(p_lazJson["Tdatenow"].ToString(), out dtdatenow)
                        )
                    {
                        // Refresh-token expiry: if now is later than lastrefresh +
                        // Trefreshtokenexpires seconds, no refresh is possible and the user must
                        // re-authorize with the named account.
                        if (dtdatenow.CompareTo(dtlastrefreshtime.AddSeconds(Convert.ToDouble(p_lazJson["Trefreshtokenexpires"].ToString()))) > 0)
                        {
                            _outmsg = "用此号重新授权 " + p_lazJson["Tapiaccount"].ToString();
                            return false;
                        }

                        // Access tokens are refreshed 1800 seconds (30 minutes) early. With
                        // Ttokenexpires 86400 and a last refresh at 10:00, any Tdatenow after
                        // 09:30 the next day takes this branch.
                        if (dtdatenow.CompareTo(dtlastrefreshtime.AddSeconds(Convert.ToDouble(p_lazJson["Ttokenexpires"].ToString()) - 1800)) > 0)
                        {
                            // The refresh is done locally and the new token is uploaded to the
                            // service. The statics below are filled from the record fetched before
                            // the refresh.
                            if (RefreshLazadaTokenToNet(p_lazJson["Trefreshtoken"].ToString()))
                            {
                                LazadaAuth.apiAccount = p_lazJson["Tapiaccount"].ToString();
                                LazadaAuth.access_token = p_lazJson["Ttoken"].ToString();
                                _outmsg = "授权正常 " + p_lazJson["Tapiaccount"].ToString();
                                return true;
                            }
                            else
                            {
                                _outmsg = "用此号重新授权 " + p_lazJson["Tapiaccount"].ToString();
                                return false;
                            }
                        }
                        else
                        {
                            LazadaAuth.apiAccount = p_lazJson["Tapiaccount"].ToString();
                            LazadaAuth.access_token = p_lazJson["Ttoken"].ToString();
                            _outmsg = "授权正常 " + p_lazJson["Tapiaccount"].ToString();
                            return true;
                        }
                    }
                }
                _outmsg = "查询出错";
                return false;
            }
            catch { _outmsg = "查询出错"; return false; }
        }
        /// <summary>
        /// Asks LazadaAuth for a new token with the refresh token, then stores the result on the
        /// service under SetLazadaToken. It succeeds only if both steps do. An exception here is
        /// not caught locally; it propagates to the caller's catch.
        /// </summary>
        private static bool RefreshLazadaTokenToNet(string _refreshtoken)
        {
            JObject pm = LazadaAuth.RefreshToken(_refreshtoken);
            if (pm == null) return false;
            JObject pback = PublicFunctions.WebBackJsonData(pm, "SetLazadaToken");
            if ((pback == null) || (pback["rcode"].ToString() != "Succeed")) return false;
            return true;
        }
        /// <summary>
        /// Handles the first Lazada authorization. It exchanges the code for a token, checks the
        /// account and country, uploads the token, and only then sets the LazadaAuth statics. Any
        /// failure returns false and leaves those statics unchanged.
        /// </summary>
        public static bool FirstGetToken(string _code)
        {
            try
            {
                JObject p_lazJson = LazadaAuth.CreateToken(_code);
                if (p_lazJson == null) return false;

                // Once an account is known, a code issued for a different account is refused, so
                // one install stays bound to a single Lazada account.
                if (!string.IsNullOrEmpty(LazadaAuth.apiAccount) && LazadaAuth.apiAccount != p_lazJson["account"].ToString())
                {
                    MessageBox.Show("!!!用此账号重新授权 " + LazadaAuth.apiAccount);
                    return false;
                }
                // The token's country, lower-cased, must equal AppConfigConst.GetAuthor, which
                // limits authorization to the one configured site.
                if (p_lazJson["country"].ToString().ToLower() != AppConfigConst.GetAuthor)
                {
                    MessageBox.Show("目前只支持" + AppConfigConst.GetAppCountry + "站的授权，请重新取授权码！ ");
                    return false;
                }

                JObject pback = PublicFunctions.WebBackJsonData(p_lazJson, "SetLazadaToken");
                if ((pback == null) || (pback["rcode"].ToString() != "Succeed")) return false;
                LazadaAuth.apiAccount = p_lazJson["account"].ToString();
                LazadaAuth.access_token = p_lazJson["access_token"].ToString();

                return true;
            }
            catch { return false; }
        }
        /// <summary>
        /// Starts a background thread that runs AutoRefreshLongTokenWithNet and discards its
        /// message. IsBackground lets the process exit without waiting for the network call.
        /// </summary>
        public static void ReadlongTokenFromNet()
        {
            try
            {
                Thread the2 = new Thread(() =>
                {
                    string msg = "";
                    AutoRefreshLongTokenWithNet(out msg);
                });
                the2.IsBackground = true;
                the2.Start();
            }
            catch { }
        }
        /// <summary>
        /// First-time 1688 authorization through the "Cross" redirect URI. It exchanges the code
        /// for a token, stores refresh and access tokens on the service, and on success sets
        /// MainWindow.user1688AccessToken and writes the full response to mylongretoken.act.
        /// </summary>
        public static bool Get1688TokenToNetFirst(object _Authcode)
        {
            string jsonretoken = Get1688TokenFirstCross(_Authcode);
            // Treats a response of ten characters or fewer as failure, which covers the empty
            // string returned when the request throws.
            if (jsonretoken.Length > 10)
            {
                try
                {
                    JObject jbackdata = (JObject)JsonConvert.DeserializeObject(jsonretoken);
                    string p_refreshcode = jbackdata["refresh_token"].ToString();
                    string p_access_token = jbackdata["access_token"].ToString();
                    // The service upload is the gate: the static and the local cache are updated
                    // only after the service accepts the token pair.
                    if (save1688MyLongTokenToNet(p_refreshcode, p_access_token))
                    {
                        MainWindow.user1688AccessToken = p_access_token;
                        save1688MyLongToken(jsonretoken);
                        return true;
                    }
                }
                catch { return false; }
            }
            return false;
        }
        /// <summary>
        /// Exchanges a 1688 authorization code for a token via the authorization_code grant and
        /// returns the raw JSON response, or "" on any error. The redirect_uri here uses http,
        /// matching Get1688AthorizeLinkCross. OAuth requires the token request's redirect URI to
        /// equal the one used when the code was issued.
        /// </summary>
        public static string Get1688TokenFirstCross(object _obj)
        {
            string _code = (string)_obj;
            // The client id and secret are read from MainWindow and sent in the query string. The
            // code is appended without URL-encoding.
            string apiurl = "https://gw.open.1688.com/openapi/http/1/system.oauth2/getToken/" + MainWindow.my1688id + "?grant_type=authorization_code&need_refresh_token=true&client_id=" + MainWindow.my1688id + "&client_secret=" + MainWindow.my1688key + "&redirect_uri=http://gw.open.1688.com/auth/authCode.htm&code=" + _code;
            try
            {
                HttpWebRequest request = (HttpWebRequest)System.Net.WebRequest.Create(apiurl);
                request.UserAgent = @"User-Agent:Mozilla/4.0 (compatible; MSIE 6.0; Windows NT 5.2; .NET CLR 1.0.3705";
                request.Credentials = CredentialCache.DefaultCredentials;
                request.Method = "POST";
                // The timeout is in milliseconds, so a request is abandoned after 8 seconds.
                request.Timeout = 8000;
                WebResponse response = request.GetResponse();
                return new StreamReader(response.GetResponseStream(), System.Text.Encoding.UTF8).ReadToEnd();
            }
            catch { return ""; }
        }

        /// <summary>
        /// Two-step variant: first takes a refresh token from the authorization code, then
        /// immediately uses it for a refresh grant whose result goes to the service. An empty
        /// refresh token stops the chain early with false.
        /// </summary>
        public static bool refresh1688TokenToNetFirst(object _Authcode)
        {
            string refreshcode = get1688TokenFirst(_Authcode);
            if (string.IsNullOrEmpty(refreshcode)) return false;
            return refresh1688TokenToNet(refreshcode);
        }
        /// <summary>
        /// Runs the 1688 refresh_token grant and uploads the new access token to the service
        /// together with the refresh code that was passed in. MainWindow.user1688AccessToken
        /// changes only if the upload succeeds. It writes no local file, unlike refresh1688Token.
        /// </summary>
        public static bool refresh1688TokenToNet(string _refreshcode)
        {
            string apiurl = "https://gw.open.1688.com/openapi/param2/1/system.oauth2/getToken/" + MainWindow.my1688id + "?grant_type=refresh_token&client_id=" + MainWindow.my1688id + "&client_secret=" + MainWindow.my1688key + "&refresh_token=" + _refreshcode;
            try
            {
                HttpWebRequest request = (HttpWebRequest)System.Net.WebRequest.Create(apiurl);
                request.UserAgent = @"User-Agent:Mozilla/4.0 (compatible; MSIE 6.0; Windows NT 5.2; .NET CLR 1.0.3705";
                request.Credentials = CredentialCache.DefaultCredentials;
                request.Method = "POST";
                request.Timeout = 8000;
                WebResponse response = request.GetResponse();
                string jsonretoken = new StreamReader(response.GetResponseStream(), System.Text.Encoding.UTF8).ReadToEnd();
                JObject jbackdata = (JObject)JsonConvert.DeserializeObject(jsonretoken);
                // If the response lacks access_token, the indexer yields null and ToString throws,
                // so a 1688 error reply ends in the catch as false.
                string p_access_token = jbackdata["access_token"].ToString();
                if (save1688MyLongTokenToNet(_refreshcode, p_access_token))
                {
                    MainWindow.user1688AccessToken = p_access_token;
                    return true;
                }
                else return false;
            }
            catch { return false; }
        }

        /// <summary>
        /// Uploads a 1688 token pair to the service as {"Tokenjson":{"refreshCode":…,
        /// "access_token":…}}. Values with fewer than five characters after trimming are rejected
        /// before any call, which also covers empty strings. A null argument throws at Trim, since
        /// that check sits outside the try.
        /// </summary>
        public static bool save1688MyLongTokenToNet(string _refreshCode, string _access_token)
        {
            if (_refreshCode.Trim().Length < 5 || _access_token.Trim().Length < 5) return false;
            JObject pTokenjson = new JObject();
            pTokenjson.Add("refreshCode", _refreshCode.Trim());
            pTokenjson.Add("access_token", _access_token.Trim());

            JObject pmd = new JObject();
            pmd.Add("Tokenjson", pTokenjson);
            try
            {
                string jretoken = AuthWebService.Save1688LongToken(pmd);
                // The reply is parsed twice: the outer JSON's "d" property is itself a JSON string
                // holding rcode and msg.
                string jdretoken = ((JObject)JsonConvert.DeserializeObject(jretoken))["d"].ToString();
                JObject jtkback = (JObject)JsonConvert.DeserializeObject(jdretoken);
                string _rcode = jtkback["rcode"].ToString();
                string _dretrun = jtkback["msg"].ToString();
                if (_rcode == "Succeed")
                {
                    return true;
                }
                else return false;
            }
            catch { return false; }
        }

        /// <summary>
        /// Background, fire-and-forget loader that copies the stored 1688 access token from the
        /// service into MainWindow.user1688AccessToken, with no expiry check. Any error is
        /// swallowed and leaves the static unchanged.
        /// </summary>
        public static void AsynSetAccessTokenFromNet()
        {
            Thread the2 = new Thread(() =>
            {
                try
                {
                    JObject jbackdata = get1688MyLongTokenFromNet();
                    if (jbackdata == null) return;
                    string p_returncode = jbackdata["rcode"].ToString();
                    string p_returnvalue = jbackdata["msg"].ToString();
                    if (p_returncode == "Succeed")
                    {
                        // msg decrypts to JSON whose Tjsontoken is again a JSON string, so a
                        // second parse is needed to reach access_token.
                        JObject JsonDataX = (JObject)JsonConvert.DeserializeObject(XXTEA2.Decrypt(p_returnvalue, ""));
                        JObject p_retokenjson = (JObject)JsonConvert.DeserializeObject(JsonDataX["Tjsontoken"].ToString());
                        MainWindow.user1688AccessToken = p_retokenjson["access_token"].ToString();
                    }
                }
                catch { }
            });
            the2.IsBackground = true;
            the2.Start();
        }


        /// <summary>
        /// Fetches the 1688 token record from the service and unwraps the "d" envelope. It returns
        /// the inner object with rcode and msg, or null if the call or either parse fails.
        /// </summary>
        public static JObject get1688MyLongTokenFromNet()
        {
            try
            {
                string jPdretoken = AuthWebService.Get1688LongToken();
                string itemdback = ((JObject)JsonConvert.DeserializeObject(jPdretoken))["d"].ToString();
                return (JObject)JsonConvert.DeserializeObject(itemdback);
            }
            catch { return null; }
        }

        /// <summary>
        /// Checks the 1688 token record held by the service. If it was refreshed more than nine
        /// hours ago it is refreshed and re-uploaded; otherwise its access token is put into
        /// MainWindow.user1688AccessToken. _outmsg tells the caller whether authorization is in
        /// place, none exists yet (FailNuon), or the query failed.
        /// </summary>
        public static bool AutoRefreshLongTokenWithNet(out string _outmsg)
        {
            try
            {
                JObject jbackdata = get1688MyLongTokenFromNet();
                if (jbackdata == null)
                {
                    _outmsg = "查询出错";
                    return false;
                }
                string p_returncode = jbackdata["rcode"].ToString();
                string p_returnvalue = jbackdata["msg"].ToString();
                if (p_returncode == "Succeed")
                {
                    JObject JsonDataX = (JObject)JsonConvert.DeserializeObject(XXTEA2.Decrypt(p_returnvalue, ""));
                    JObject p_retokenjson = (JObject)JsonConvert.DeserializeObject(JsonDataX["Tjsontoken"].ToString());
                    DateTime dtrefreshdate, dtdatenow;
                    if (DateTime.TryParse(JsonDataX["Trefreshdate"].ToString(), out dtrefreshdate)
                        && DateTime.TryParse(JsonDataX["Tdatenow"].ToString(), out dtdatenow))
                    {
                        // Nine-hour window by the server's own clock. With Trefreshdate 08:00 and
                        // Tdatenow 17:30 the threshold is 17:00, so this branch refreshes. A
                        // failed refresh falls through to the query-error message.
                        if (dtdatenow.CompareTo(dtrefreshdate.AddHours(9)) > 0)
                        {
                            // The refresh code stored on the service is reused;
                            // refresh1688TokenToNet sends it back to the service with the new
                            // access token.
                            if (refresh1688TokenToNet(p_retokenjson["refreshCode"].ToString()))
                            {
                                _outmsg = "1688授权正常";
                                return false;
                            }
                        }
                        else
                        {
                            MainWindow.user1688AccessToken = p_retokenjson["access_token"].ToString();
                            _outmsg = "1688授权正常";
                            return false;
                        }
                    }
                }
                else if (p_returncode == "FailNuon")
                {
                    _outmsg = "还没添加1688授权";
                    return false;
                }
                _outmsg = "查询出错";
                return false;
            }
            catch { _outmsg = "查询出错"; return false; }

        }

        /// <summary>
        /// Local-cache version of the nine-hour rule, using the last write time of
        /// mylongretoken.act as the time of the last refresh. Each save1688MyLongToken call resets
        /// that clock. When there is no cache file, nothing happens.
        /// </summary>
        public static void autoRefreshLongToken()
        {
            if (!File.Exists(MainWindow.startupdirx + @"\sysdata\mylongretoken.act")) return;
            try
            {
                FileInfo fileInfo = new FileInfo(MainWindow.startupdirx + @"\sysdata\mylongretoken.act");
                DateTime dtstart = fileInfo.LastWriteTime;
                // Subtracting nine hours from now and comparing turns the check into "last write
                // is over nine hours old". With a last write at 08:00 and now at 18:00, dtnow is
                // 09:00, which is later than 08:00, so a refresh starts.
                DateTime dtnow = DateTime.Now.AddHours(-9);
                if (dtnow.CompareTo(dtstart) > 0)
                {
                    Thread the2 = new Thread(() =>
                    {
                        // The refresh reads its refresh token from myretoken.act, a different file
                        // from the one whose age was just checked.
                        refresh1688Token();
                    });
                    the2.IsBackground = true;
                    the2.Start();
                }
                else
                {
                    JObject jbackdata = read1688longToken();
                    if (jbackdata != null) MainWindow.user1688AccessToken = jbackdata["access_token"].ToString();
                }
            }
            catch { }
        }

        /// <summary>
        /// Reads the refresh token from the cached first-token file myretoken.act and passes it to
        /// the refresh overload. It returns false if the file is missing or unreadable, or if it
        /// has no refresh_token.
        /// </summary>
        public static bool refresh1688Token()
        {
            JObject retokens = read1688MyToken();
            if (retokens == null) return false;
            try
            {
                return refresh1688Token(retokens["refresh_token"].ToString());
            }
            catch { return false; }
        }

        /// <summary>
        /// Runs the 1688 refresh_token grant directly, with no service upload. It sets
        /// MainWindow.user1688AccessToken and overwrites mylongretoken.act with the full response.
        /// It takes object so a thread start delegate can pass the refresh token.
        /// </summary>
        public static bool refresh1688Token(object _obj)
        {
            string refreshcode = (string)_obj;
            string apiurl = "https://gw.open.1688.com/openapi/param2/1/system.oauth2/getToken/" + MainWindow.my1688id + "?grant_type=refresh_token&client_id=" + MainWindow.my1688id + "&client_secret=" + MainWindow.my1688key + "&refresh_token=" + refreshcode;
            try
            {
                HttpWebRequest request = (HttpWebRequest)System.Net.WebRequest.Create(apiurl);
                request.UserAgent = @"User-Agent:Mozilla/4.0 (compatible; MSIE 6.0; Windows NT 5.2; .NET CLR 1.0.3705";
                request.Credentials = CredentialCache.DefaultCredentials;
                request.Method = "POST";
                request.Timeout = 8000;
                WebResponse response = request.GetResponse();
                string jsonretoken = new StreamReader(response.GetResponseStream(), System.Text.Encoding.UTF8).ReadToEnd();
                JObject jbackdata = (JObject)JsonConvert.DeserializeObject(jsonretoken);
                MainWindow.user1688AccessToken = jbackdata["access_token"].ToString();
                save1688MyLongToken(jsonretoken);
                return true;
            }
            catch { return false; }
        }
        /// <summary>
        /// Same authorization_code exchange as Get1688TokenFirstCross but with an https redirect
        /// URI. It returns only the refresh_token, or "" if the request fails or the field is
        /// absent.
        /// </summary>
        public static string get1688TokenFirst(object _obj)
        {
            string _code = (string)_obj;
            string apiurl = "https://gw.open.1688.com/openapi/http/1/system.oauth2/getToken/" + MainWindow.my1688id + "?grant_type=authorization_code&need_refresh_token=true&client_id=" + MainWindow.my1688id + "&client_secret=" + MainWindow.my1688key + "&redirect_uri=https://gw.open.1688.com/auth/authCode.htm&code=" + _code;
            try
            {
                HttpWebRequest request = (HttpWebRequest)System.Net.WebRequest.Create(apiurl);
                request.UserAgent = @"User-Agent:Mozilla/4.0 (compatible; MSIE 6.0; Windows NT 5.2; .NET CLR 1.0.3705";
                request.Credentials = CredentialCache.DefaultCredentials;
                request.Method = "POST";
                request.Timeout = 8000;
                WebResponse response = request.GetResponse();
                string jsonretoken = new StreamReader(response.GetResponseStream(), System.Text.Encoding.UTF8).ReadToEnd();
                JObject jbackdata = (JObject)JsonConvert.DeserializeObject(jsonretoken);
                return jbackdata["refresh_token"].ToString();
            }
            catch { return ""; }
        }
        /// <summary>
        /// Local-only first authorization. It exchanges the code, caches the full response in
        /// myretoken.act, then immediately refreshes with its refresh_token so that
        /// mylongretoken.act and the access-token static are filled. It returns the result of that
        /// refresh.
        /// </summary>
        public static bool get1688Token(object _obj)
        {
            string _code = (string)_obj;
            string apiurl = "https://gw.open.1688.com/openapi/http/1/system.oauth2/getToken/" + MainWindow.my1688id + "?grant_type=authorization_code&need_refresh_token=true&client_id=" + MainWindow.my1688id + "&client_secret=" + MainWindow.my1688key + "&redirect_uri=https://gw.open.1688.com/auth/authCode.htm&code=" + _code;
            try
            {
                HttpWebRequest request = (HttpWebRequest)System.Net.WebRequest.Create(apiurl);
                request.UserAgent = @"User-Agent:Mozilla/4.0 (compatible; MSIE 6.0; Windows NT 5.2; .NET CLR 1.0.3705";
                request.Credentials = CredentialCache.DefaultCredentials;
                request.Method = "POST";
                request.Timeout = 8000;
                WebResponse response = request.GetResponse();
                string jsonretoken = new StreamReader(response.GetResponseStream(), System.Text.Encoding.UTF8).ReadToEnd();
                JObject jbackdata = (JObject)JsonConvert.DeserializeObject(jsonretoken);
                save1688MyToken(jsonretoken);
                return refresh1688Token(jbackdata["refresh_token"].ToString());
            }
            catch { return false; }
        }
        /// <summary>
        /// Decrypts mylongretoken.act with the user-specific key and parses it. It returns null if
        /// the file is missing, unreadable, or not a JSON object under this user's key.
        /// </summary>
        public static JObject read1688longToken()
        {
            if (!File.Exists(MainWindow.startupdirx + @"\sysdata\mylongretoken.act")) return null;
            try
            {
                FileStream fs = new FileStream(MainWindow.startupdirx + @"\sysdata\mylongretoken.act", FileMode.Open);
                StreamReader r = new StreamReader(fs, System.Text.Encoding.Default);
                string fwordx = r.ReadToEnd().Trim();
                r.Close();
                fs.Close();
                string jconfig = XXTEA2.Decrypt(fwordx, "TOKEN_FILE_KEY_PLACEHOLDER" + MainWindow.lgUserName);
                return (JObject)JsonConvert.DeserializeObject(jconfig);
            }
            catch { return null; }
        }

        /// <summary>
        /// Encrypts _config with the user-specific key and replaces the contents of
        /// mylongretoken.act; null or empty input is ignored. Errors, such as a missing sysdata
        /// folder, are swallowed.
        /// </summary>
        public static void save1688MyLongToken(string _config)
        {
            if (string.IsNullOrEmpty(_config)) return;
            try
            {

                FileStream fs = new FileStream(MainWindow.startupdirx + @"\sysdata\mylongretoken.act", FileMode.OpenOrCreate);
                StreamWriter sw = new StreamWriter(fs, System.Text.Encoding.Default);
                // OpenOrCreate keeps any existing bytes, so the stream is rewound and truncated to
                // zero first. Otherwise a shorter new ciphertext would leave the tail of the old
                // one and corrupt the next decrypt.
                fs.Seek(0, SeekOrigin.Begin);
                fs.SetLength(0);
                sw.Write(XXTEA2.Encrypt(_config, "TOKEN_FILE_KEY_PLACEHOLDER" + MainWindow.lgUserName));
                sw.Flush();
                sw.Close();
                fs.Close();
            }
            catch { }
        }


        /// <summary>
        /// Decrypts myretoken.act, which holds the response from the first authorization_code
        /// exchange. This file is the source of the refresh token for refresh1688Token().
        /// </summary>
        public static JObject read1688MyToken()
        {
            if (!File.Exists(MainWindow.startupdirx + @"\sysdata\myretoken.act")) return null;
            try
            {
                FileStream fs = new FileStream(MainWindow.startupdirx + @"\sysdata\myretoken.act", FileMode.Open);
                StreamReader r = new StreamReader(fs, System.Text.Encoding.Default);
                string fwordx = r.ReadToEnd().Trim();
                r.Close();
                fs.Close();
                string jconfig = XXTEA2.Decrypt(fwordx, "TOKEN_FILE_KEY_PLACEHOLDER" + MainWindow.lgUserName);
                return (JObject)JsonConvert.DeserializeObject(jconfig);
            }
            catch { return null; }
        }

        /// <summary>
        /// Encrypts _config and replaces the contents of myretoken.act, truncating before writing
        /// for the same reason as save1688MyLongToken. Empty input is ignored and errors are
        /// swallowed.
        /// </summary>
        public static void save1688MyToken(string _config)
        {
            if (string.IsNullOrEmpty(_config)) return;
            try
            {
                FileStream fs = new FileStream(MainWindow.startupdirx + @"\sysdata\myretoken.act", FileMode.OpenOrCreate);
                StreamWriter sw = new StreamWriter(fs, System.Text.Encoding.Default);
                fs.Seek(0, SeekOrigin.Begin);
                fs.SetLength(0);
                sw.Write(XXTEA2.Encrypt(_config, "TOKEN_FILE_KEY_PLACEHOLDER" + MainWindow.lgUserName));
                sw.Flush();
                sw.Close();
                fs.Close();
            }
            catch { }
        }

        /// <summary>
        /// Builds the 1688 authorize URL that pairs with Get1688TokenFirstCross, using the same
        /// http redirect URI. It puts no signature in _aop_signature.
        /// </summary>
        public static string Get1688AthorizeLinkCross()
        {
            return "https://auth.1688.com/oauth/authorize?client_id=" + MainWindow.my1688id + "&site=1688&redirect_uri=http://gw.open.1688.com/auth/authCode.htm&state=5505&_aop_signature=&state=5505";
        }

        /// <summary>
        /// Builds a signed authorize URL. The four query parameters are signed with sign1688 using
        /// MainWindow.my1688key, and the resulting hex signature is appended as _aop_signature.
        /// </summary>
        public static string get1688AthorizeLink()
        {
            Dictionary<string, string> sPara = new Dictionary<string, string>();
            sPara.Add("client_id", MainWindow.my1688id);
            sPara.Add("site", "china");
            sPara.Add("state", "5505");
            sPara.Add("redirect_uri", "http://gw.open.1688.com/auth/authCode.htm");

            // The values signed must equal the ones placed in the URL below; changing one without
            // the other breaks the signature.
            string sign = sign1688("", sPara, MainWindow.my1688key);
            sPara.Clear();
            return "http://gw.open.1688.com/auth/authorize.htm?client_id=" + MainWindow.my1688id + "&site=china&redirect_uri=http://gw.open.1688.com/auth/authCode.htm&state=5505&_aop_signature=" + sign;
        }

        /// <summary>
        /// Computes the Alibaba-style request signature. Each parameter becomes key+value, the
        /// pieces are sorted with the default string comparer and concatenated after urlPath, and
        /// the result is HMAC-SHA1 hashed with the UTF-8 key. For get1688AthorizeLink the order is
        /// client_id…, redirect_uri…, sitechina, state5505. The output is 40 uppercase hex
        /// characters.
        /// </summary>
        public static string sign1688(string urlPath, Dictionary<string, string> paramDic, string _sgKey2)
        {
            byte[] bytes = Encoding.UTF8.GetBytes(_sgKey2);// appsecret 
            List<string> paramValuesSort = new List<string>();
            foreach (KeyValuePair<string, string> item in paramDic)
            {
                paramValuesSort.Add(item.Key + item.Value);
            }
            paramValuesSort.Sort();
            string query = urlPath;
            foreach (string param in paramValuesSort)
            {
                query = query + param;
            }
            HMACSHA1 myHMACSHA1 = new HMACSHA1(bytes);
            myHMACSHA1.ComputeHash(Encoding.UTF8.GetBytes(query));
            byte[] hash = myHMACSHA1.Hash;
            // BitConverter yields "AB-CD-…", so the dashes are removed to give contiguous hex.
            return System.BitConverter.ToString(hash).Replace("-", String.Empty).ToUpper();
        }

        /// <summary>
        /// Certificate callback that accepts a server only when .NET reports no SSL policy errors
        /// at all.
        /// </summary>
        private static bool CheckValidationResult(object sender, X509Certificate certificate, X509Chain chain, SslPolicyErrors errors)
        {
            return errors == SslPolicyErrors.None; //只接受有效证书 
        }

        /// <summary>
        /// Same signing scheme as sign1688, but the HMAC key is the TBappsecret value from
        /// UpIMG.jAeKeys. It throws if that key is absent.
        /// </summary>
        public static string sign(string urlPath, Dictionary<string, string> paramDic)
        {
            byte[] bytes = Encoding.UTF8.GetBytes(UpIMG.jAeKeys["TBappsecret"].ToString());// appsecret 
            List<string> paramValuesSort = new List<string>();
            foreach (KeyValuePair<string, string> item in paramDic)
            {
                paramValuesSort.Add(item.Key + item.Value);
            }
            paramValuesSort.Sort();
            string query = urlPath;
            foreach (string param in paramValuesSort)
            {
                query = query + param;
            }
            HMACSHA1 myHMACSHA1 = new HMACSHA1(bytes);
            myHMACSHA1.ComputeHash(Encoding.UTF8.GetBytes(query));
            byte[] hash = myHMACSHA1.Hash;
            return System.BitConverter.ToString(hash).Replace("-", String.Empty).ToUpper();
        }

        /// <summary>
        /// Builds a signed AliExpress authorize URL from the appkey, redirecturi and appseceret
        /// fields of _jkeys. The redirect URI is signed and appended exactly as given, without
        /// encoding.
        /// </summary>
        public string AEgetAuthLink(JObject _jkeys)
        {
            string appkeyx = _jkeys["appkey"].ToString();
            string redirecturix = _jkeys["redirecturi"].ToString();
            Dictionary<string, string> sPara = new Dictionary<string, string>();
            sPara.Add("client_id", appkeyx);
            sPara.Add("site", "aliexpress");
            sPara.Add("redirect_uri", redirecturix);
            sPara.Add("state", "ASCYY");
            string signx = sign1688("", sPara, _jkeys["appseceret"].ToString());
            return "http://authhz.alibaba.com/auth/authorize.htm?client_id=" + appkeyx + "&site=aliexpress&redirect_uri=" + redirecturix + "&state=ASCYY&_aop_signature=" + signx;
        }

        /// <summary>
        /// Exchanges an AliExpress authorization code (authcode in _jkeys) for a token by posting a
        /// form body. No exception is caught here, so network, HTTP or parse failures reach the
        /// caller.
        /// </summary>
        public JObject AEgetToken(JObject _jkeys)
        {
            string url = "https://gw.api.alibaba.com/openapi/http/1/system.oauth2/getToken/" + _jkeys["appkey"].ToString();
            string userAgnet = "Mozilla/4.0 (compatible; MSIE 6.0; Windows NT 5.2; SV1; .NET CLR 1.1.4322; .NET CLR 2.0.50727)";

            HttpWebRequest request = null;
            // This sets the process-wide ServicePointManager callback, so it governs certificate
            // checks for every later HTTPS request in the app, not just this one.
            ServicePointManager.ServerCertificateValidationCallback = new RemoteCertificateValidationCallback(CheckValidationResult);

            request = WebRequest.Create(url) as HttpWebRequest;
            request.ProtocolVersion = HttpVersion.Version10;
            request.Method = "POST";
            request.ContentType = "application/x-www-form-urlencoded";
            request.UserAgent = userAgnet;
            request.Timeout = 20000;
            byte[] uploadData;
            // The form body is encoded as GB2312 to bytes and its values are not URL-encoded. The
            // redirect_uri here is fixed and differs from the configurable one used in
            // AEgetAuthLink.
            uploadData = Encoding.GetEncoding("gb2312").GetBytes("grant_type=authorization_code&need_refresh_token=true" + "&client_id=" + _jkeys["appkey"].ToString() + "&client_secret=" + _jkeys["appseceret"].ToString()
             + "&redirect_uri=http://authcallback.example/&code=" + _jkeys["authcode"].ToString());

            using (Stream _Stream = request.GetRequestStream())
            {
                _Stream.Write(uploadData, 0, uploadData.Length);
            }
            HttpWebResponse response = (HttpWebResponse)request.GetResponse();
            // The response is decoded with the system default code page rather than the charset
            // the server declares.
            StreamReader reader = new StreamReader(response.GetResponseStream(), Encoding.Default);
            string jsonback = reader.ReadToEnd().ToString();
            return (JObject)JsonConvert.DeserializeObject(jsonback);
        }

        /// <summary>
        /// Runs the AliExpress refresh_token grant with the refreshtoken field of _jkeys. It shares
        /// AEgetToken's process-wide certificate callback, HTTP/1.0, GB2312 form encoding and
        /// uncaught exceptions, with a 30-second timeout.
        /// </summary>
        public JObject AEgetReToken(JObject _jkeys)
        {
            string url = "https://gw.api.alibaba.com/openapi/param2/1/system.oauth2/getToken/" + _jkeys["appkey"].ToString();
            string userAgnet = "Mozilla/4.0 (compatible; MSIE 6.0; Windows NT 5.2; SV1; .NET CLR 1.1.4322; .NET CLR 2.0.50727)";

            HttpWebRequest request = null;
            ServicePointManager.ServerCertificateValidationCallback = new RemoteCertificateValidationCallback(CheckValidationResult);

            request = WebRequest.Create(url) as HttpWebRequest;
            request.ProtocolVersion = HttpVersion.Version10;
            request.Method = "POST";
            request.ContentType = "application/x-www-form-urlencoded";
            request.UserAgent = userAgnet;
            request.Timeout = 30000;
            byte[] uploadData;
            uploadData = Encoding.GetEncoding("gb2312").GetBytes("grant_type=refresh_token&client_id=" + _jkeys["appkey"].ToString() + "&client_secret=" + _jkeys["appseceret"].ToString()
              + "&refresh_token=" + _jkeys["refreshtoken"].ToString());

            using (Stream _Stream = request.GetRequestStream())
            {
                _Stream.Write(uploadData, 0, uploadData.Length);
            }
            HttpWebResponse response = (HttpWebResponse)request.GetResponse();
            StreamReader reader = new StreamReader(response.GetResponseStream(), Encoding.Default);
            string jsonback = reader.ReadToEnd().ToString();
            return (JObject)JsonConvert.DeserializeObject(jsonback);
        }

    }
}
