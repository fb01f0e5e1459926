/*
 * Each test opens a LocalLazada that LazadaAPI's calls reach through the Lazop client. The test
 * sets the answer the server gives in Answer. It then reads back the method, path, query and body
 * of the last request. UserSession.access_token is static, so a token set in one test stays set
 * for later code.
 */
using System;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using Newtonsoft.Json.Linq;
using Xunit;

namespace DownImg.Tests
{
    // LazadaAPI through the Lazop replacement: path, parameters and signature of each call.
    public class LazadaApiTests
    {
        [Fact]
        public void GetCategoryAttributes_sends_a_signed_get_and_parses_the_answer()
        {
            using (LocalLazada lz = new LocalLazada())
            {
                lz.Answer = "{\"code\":\"0\",\"data\":[{\"name\":\"brand\",\"label\":\"Brand\"}]}";
                JObject r = LazadaAPI.GetCategoryAttributes("10001");
                Assert.Equal("brand", r["data"][0]["name"].ToString());
                Assert.Equal("GET", lz.LastMethod);
                Assert.Equal("/rest/category/attributes/get", lz.LastPath);
                Assert.Equal("10001", lz.LastQuery["primary_category_id"]);
                Assert.Equal("100200", lz.LastQuery["app_key"]);
                Assert.Equal("sha256", lz.LastQuery["sign_method"]);
                // The call is expected to go out without an access token.
                Assert.Null(lz.LastQuery["access_token"]);
                // Rebuilds the signature the way Lazop's Sign does. It takes the API name without
                // the /rest prefix, then every parameter except sign, as name plus value in
                // ordinal key order. Here that order is app_key, primary_category_id, sign_method,
                // timestamp. The result is HMAC-SHA256 with testsecret in upper-case hex.
                string signed = "/category/attributes/get" + string.Concat(lz.LastQuery.AllKeys.Where(k => k != "sign").OrderBy(k => k, StringComparer.Ordinal).Select(k => k + lz.LastQuery[k]));
                string expected = Convert.ToHexString(new HMACSHA256(Encoding.UTF8.GetBytes("testsecret")).ComputeHash(Encoding.UTF8.GetBytes(signed)));
                Assert.Equal(expected, lz.LastQuery["sign"]);
            }
        }

        [Fact]
        public void CreateProduct_posts_the_payload_with_the_session_token()
        {
            using (LocalLazada lz = new LocalLazada())
            {
                UserSession.access_token = "tok-1";
                LazadaAPI.CreateProduct("<Request/>");
                Assert.Equal("POST", lz.LastMethod);
                Assert.Equal("/rest/product/create", lz.LastPath);
                Assert.Contains("access_token=tok-1", lz.LastBody);
                // payload travels in a form-encoded POST body, so it is matched in its escaped
                // form.
                Assert.Contains("payload=" + Uri.EscapeDataString("<Request/>"), lz.LastBody);
            }
        }

        [Fact]
        public void LazadaShangchuantu_uploads_the_file_and_returns_its_address_or_the_local_path()
        {
            string f = Path.GetTempFileName();
            File.WriteAllBytes(f, new byte[] { 1, 2, 3 });
            using (LocalLazada lz = new LocalLazada())
            {
                lz.Answer = "{\"code\":\"0\",\"data\":{\"image\":{\"url\":\"https://img.example.sg/a.jpg\"}}}";
                Assert.Equal("https://img.example.sg/a.jpg", LazadaAPI.LazadaShangchuantu(f));
                Assert.Equal("/rest/image/upload", lz.LastPath);
                // The file is sent as multipart form data under the field name image.
                Assert.Contains("name=\"image\"", lz.LastBody);
                lz.Answer = "{\"code\":\"IllegalAccessToken\"}";
                // Any answer without code 0 makes the upload return the local path it was given.
                Assert.Equal(f, LazadaAPI.LazadaShangchuantu(f));
            }
        }

        [Fact]
        public void Calls_give_null_for_a_body_that_is_not_json_and_an_upload_gives_back_a_missing_file()
        {
            using (LocalLazada lz = new LocalLazada())
            {
                lz.Answer = "not json";
                // A body that is not JSON must give null rather than an exception.
                Assert.Null(LazadaAPI.GetCategory());
            }
            // With no server running, a missing file's path is expected to come back unchanged.
            Assert.Equal("/no/such.jpg", LazadaAPI.LazadaShangchuantu("/no/such.jpg"));
        }
    }
}
