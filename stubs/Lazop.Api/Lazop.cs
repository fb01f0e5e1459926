// Stands in for the Lazada Open Platform SDK (Lazop.Api): builds, signs (HMAC-SHA256) and sends
// an API call with HttpClient and hands back the response body. Failures come back as an
// error body, never as an exception.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net.Http;
using System.Security.Cryptography;
using System.Text;
using System.Text.Json;

namespace Lazop.Api
{
    public interface ILazopClient
    {
        LazopResponse Execute(LazopRequest request);

        LazopResponse Execute(LazopRequest request, string accessToken);
    }

    public class LazopResponse
    {
        /// <summary>
        /// Only the raw body is kept. The Lazop SDK's response also exposes Type, Code, Message and
        /// IsError(), which callers of this class cannot use.
        /// </summary>
        public string Body { get; set; }
    }

    public class LazopRequest
    {
        internal string ApiName;
        internal string HttpMethod = "POST";
        internal readonly Dictionary<string, string> Parameters = new Dictionary<string, string>();
        internal readonly List<Tuple<string, string, byte[]>> Files = new List<Tuple<string, string, byte[]>>();

        public LazopRequest()
        {
        }

        public LazopRequest(string apiName)
        {
            ApiName = apiName;
        }

        public void SetApiName(string apiName)
        {
            ApiName = apiName;
        }

        public void SetHttpMethod(string httpMethod)
        {
            HttpMethod = httpMethod;
        }

        public void AddApiParameter(string key, string value)
        {
            Parameters[key] = value;
        }

        /// <summary>
        /// Takes the file as raw bytes and sends the parameter name as its file name, where the
        /// Lazop SDK takes a FileItem.
        /// </summary>
        public void AddFileParameter(string key, byte[] content)
        {
            Files.Add(Tuple.Create(key, key, content));
        }
    }

    public class LazopClient : ILazopClient
    {
        private static readonly HttpClient http = new HttpClient();
        private readonly string serverUrl;
        private readonly string appKey;
        private readonly string appSecret;

        public LazopClient(string serverUrl, string appKey, string appSecret)
        {
            this.serverUrl = serverUrl;
            this.appKey = appKey;
            this.appSecret = appSecret;
        }

        public LazopResponse Execute(LazopRequest request)
        {
            return Execute(request, null);
        }

        public LazopResponse Execute(LazopRequest request, string accessToken)
        {
            LazopResponse response = new LazopResponse();
            try
            {
                SortedDictionary<string, string> p = new SortedDictionary<string, string>(request.Parameters, StringComparer.Ordinal);
                p["app_key"] = appKey;
                p["timestamp"] = DateTimeOffset.UtcNow.ToUnixTimeMilliseconds().ToString();
                p["sign_method"] = "sha256";
                if (!string.IsNullOrEmpty(accessToken))
                {
                    p["access_token"] = accessToken;
                }
                p["sign"] = Sign(request.ApiName, p, appSecret);

                string url = serverUrl + request.ApiName;
                HttpResponseMessage r;
                if (request.Files.Count > 0)
                {
                    MultipartFormDataContent form = new MultipartFormDataContent();
                    foreach (KeyValuePair<string, string> kv in p)
                    {
                        form.Add(new StringContent(kv.Value ?? ""), "\"" + kv.Key + "\"");
                    }
                    foreach (Tuple<string, string, byte[]> f in request.Files)
                    {
                        ByteArrayContent fc = new ByteArrayContent(f.Item3);
                        fc.Headers.TryAddWithoutValidation("Content-Disposition", "form-data; name=\"" + f.Item1 + "\"; filename=\"" + Path.GetFileName(f.Item2) + "\"");
                        fc.Headers.TryAddWithoutValidation("Content-Type", "application/octet-stream");
                        form.Add(fc);
                    }
                    r = http.PostAsync(url, form).GetAwaiter().GetResult();
                }
                else if (string.Equals(request.HttpMethod, "GET", StringComparison.OrdinalIgnoreCase))
                {
                    StringBuilder q = new StringBuilder();
                    foreach (KeyValuePair<string, string> kv in p)
                    {
                        q.Append(q.Length == 0 ? "?" : "&").Append(Uri.EscapeDataString(kv.Key)).Append('=').Append(Uri.EscapeDataString(kv.Value ?? ""));
                    }
                    r = http.GetAsync(url + q).GetAwaiter().GetResult();
                }
                else
                {
                    r = http.PostAsync(url, new FormUrlEncodedContent(p)).GetAwaiter().GetResult();
                }

                using (r)
                {
                    string body = r.Content.ReadAsStringAsync().GetAwaiter().GetResult();
                    response.Body = r.IsSuccessStatusCode ? body : ErrorBody("HTTP " + (int)r.StatusCode + " " + r.ReasonPhrase);
                }
            }
            catch (Exception ex)
            {
                response.Body = ErrorBody(ex.Message);
            }
            return response;
        }

        // sign = upper-case hex HMAC-SHA256(appSecret, apiName + name1 + value1 + name2 + value2 ...),
        // names in ordinal order, pairs with an empty name or value left out.
        private static string Sign(string apiName, SortedDictionary<string, string> p, string appSecret)
        {
            StringBuilder sb = new StringBuilder(apiName);
            foreach (KeyValuePair<string, string> kv in p)
            {
                if (!string.IsNullOrEmpty(kv.Key) && !string.IsNullOrEmpty(kv.Value))
                {
                    sb.Append(kv.Key).Append(kv.Value);
                }
            }
            using (HMACSHA256 h = new HMACSHA256(Encoding.UTF8.GetBytes(appSecret ?? "")))
            {
                return Convert.ToHexString(h.ComputeHash(Encoding.UTF8.GetBytes(sb.ToString())));
            }
        }

        private static string ErrorBody(string message)
        {
            Dictionary<string, object> e = new Dictionary<string, object>();
            e["type"] = "ISP";
            e["code"] = "HttpError";
            e["message"] = message;
            e["detail"] = new object[] { new Dictionary<string, string> { { "message", message } } };
            return JsonSerializer.Serialize(e);
        }
    }
}
