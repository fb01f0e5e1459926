// Stands in for the Aliyun OSS .NET SDK (Aliyun.OSS): signed PUT of an object and a bucket check
// over HttpClient, signed with "OSS keyId:Base64(HMAC-SHA1)".
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Security.Cryptography;
using System.Text;

namespace Aliyun.OSS
{
    public class ObjectMetadata
    {
        public long ContentLength { get; set; }

        public string ContentType { get; set; }

        public IDictionary<string, string> UserMetadata { get; } = new Dictionary<string, string>();
    }

    public class OssClient
    {
        // Header values go out as UTF-8 so that user metadata such as a Chinese user name can be sent.
        private static readonly HttpClient http = new HttpClient(new SocketsHttpHandler { RequestHeaderEncodingSelector = (n, r) => Encoding.UTF8 });
        private readonly Uri endpoint;
        private readonly string accessKeyId;
        private readonly string accessKeySecret;

        public OssClient(string endpoint, string accessKeyId, string accessKeySecret)
        {
            this.endpoint = new Uri(endpoint);
            this.accessKeyId = accessKeyId;
            this.accessKeySecret = accessKeySecret;
        }

        // Throws on a network failure or a non-2xx answer.
        public void PutObject(string bucketName, string key, Stream content, ObjectMetadata metadata)
        {
            MemoryStream ms = new MemoryStream();
            content.CopyTo(ms);
            HttpRequestMessage req = new HttpRequestMessage(HttpMethod.Put, BucketUrl(bucketName) + string.Join("/", key.Split('/').Select(Uri.EscapeDataString)));
            req.Content = new ByteArrayContent(ms.ToArray());
            string contentType = metadata == null ? "" : metadata.ContentType ?? "";
            if (contentType != "")
            {
                req.Content.Headers.TryAddWithoutValidation("Content-Type", contentType);
            }
            SortedDictionary<string, string> ossHeaders = new SortedDictionary<string, string>(StringComparer.Ordinal);
            if (metadata != null)
            {
                foreach (KeyValuePair<string, string> kv in metadata.UserMetadata)
                {
                    ossHeaders["x-oss-meta-" + kv.Key.ToLowerInvariant()] = kv.Value;
                }
            }
            using (HttpResponseMessage r = Send(req, "PUT", contentType, ossHeaders, "/" + bucketName + "/" + key))
            {
                if (!r.IsSuccessStatusCode)
                {
                    // A failed upload throws InvalidOperationException here, where the Aliyun SDK
                    // throws its own OssException. PutObject also returns nothing here, while the
                    // SDK returns a PutObjectResult.
                    throw new InvalidOperationException("OSS PutObject failed: " + (int)r.StatusCode + " " + r.Content.ReadAsStringAsync().GetAwaiter().GetResult());
                }
            }
        }

        // true on 2xx; false when OSS answers 4xx (no such bucket, or these keys may not read it);
        // a network failure or a server error throws.
        public bool DoesBucketExist(string bucketName)
        {
            HttpRequestMessage req = new HttpRequestMessage(HttpMethod.Get, BucketUrl(bucketName) + "?acl");
            using (HttpResponseMessage r = Send(req, "GET", "", new SortedDictionary<string, string>(), "/" + bucketName + "/?acl"))
            {
                int code = (int)r.StatusCode;
                if (code >= 200 && code < 300) return true;
                if (code >= 400 && code < 500) return false;
                // Throws InvalidOperationException where the Aliyun SDK would throw OssException.
                throw new InvalidOperationException("OSS DoesBucketExist failed: " + code);
            }
        }

        private string BucketUrl(string bucketName)
        {
            return endpoint.Scheme + "://" + bucketName + "." + endpoint.Authority + "/";
        }

        private HttpResponseMessage Send(HttpRequestMessage req, string verb, string contentType, SortedDictionary<string, string> ossHeaders, string resource)
        {
            string date = DateTime.UtcNow.ToString("r");
            StringBuilder toSign = new StringBuilder();
            toSign.Append(verb).Append("\n\n").Append(contentType).Append('\n').Append(date).Append('\n');
            foreach (KeyValuePair<string, string> kv in ossHeaders)
            {
                req.Headers.TryAddWithoutValidation(kv.Key, kv.Value);
                toSign.Append(kv.Key).Append(':').Append(kv.Value).Append('\n');
            }
            toSign.Append(resource);
            string signature;
            using (HMACSHA1 h = new HMACSHA1(Encoding.UTF8.GetBytes(accessKeySecret ?? "")))
            {
                signature = Convert.ToBase64String(h.ComputeHash(Encoding.UTF8.GetBytes(toSign.ToString())));
            }
            req.Headers.TryAddWithoutValidation("Date", date);
            req.Headers.TryAddWithoutValidation("Authorization", "OSS " + accessKeyId + ":" + signature);
            return http.SendAsync(req).GetAwaiter().GetResult();
        }
    }
}
