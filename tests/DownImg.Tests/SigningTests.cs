/*
 * Recomputes each expected signature with HMACSHA1 or MD5 and compares it with the app's output.
 * For 1688 this is uppercase hex HMAC-SHA1, keyed by the secret, over the path plus the name/value
 * pairs sorted by name; Flickr's api_sig is lowercase hex MD5 of the secret plus the sorted pairs.
 * The translation sign is MD5 of app id, text, salt and key. Parallel runs are disabled for the
 * assembly because these tests and LocalLazada set static fields.
 */
using System;
using System.Collections.Generic;
using System.Net;
using System.Security.Cryptography;
using System.Text;
using Newtonsoft.Json.Linq;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace DownImg.Tests
{
    // Request signing of the 1688 open API, of Flickr, of the translation service and of the AE photo bank.
    public class SigningTests
    {
        [Fact]
        public void Sign1688_is_hmac_sha1_over_path_and_sorted_name_value_pairs()
        {
            Dictionary<string, string> p = new Dictionary<string, string> { { "productId", "42112860280" }, { "access_token", "tok" } };
            string sign = SomeAuthorize.sign1688("param2/1/com.alibaba.product/alibaba.cross.productInfo/123", p, "secret");
            // access_token sorts before productId, so the signed text ends
            // "access_tokentokproductId42112860280".
            byte[] h = new HMACSHA1(Encoding.UTF8.GetBytes("secret")).ComputeHash(Encoding.UTF8.GetBytes("param2/1/com.alibaba.product/alibaba.cross.productInfo/123access_tokentokproductId42112860280"));
            // Convert.ToHexString gives uppercase hex, so the app must too.
            Assert.Equal(Convert.ToHexString(h), sign);
        }

        [Fact]
        public void Flickr_auth_url_carries_md5_of_secret_and_sorted_pairs()
        {
            FlickrAuth.ApiKey = "key1";
            FlickrAuth.ApiSecret = "abc";
            string url = new FlickrAuth().AuthGetTokenURL("frob9");
            // The sorted names are api_key, frob and perms, giving "abc" + "api_keykey1" +
            // "frobfrob9" + "permswrite".
            string expected = Convert.ToHexString(MD5.HashData(Encoding.UTF8.GetBytes("abcapi_keykey1frobfrob9permswrite"))).ToLowerInvariant();
            // The URL lists perms first; only the signed text is sorted.
            Assert.StartsWith("https://www.flickr.com/services/auth/?perms=write&api_key=key1&frob=frob9&", url);
            Assert.EndsWith("api_sig=" + expected, url);
        }

        [Fact]
        public void AE_auth_link_names_the_app_key_as_client_id()
        {
            JObject keys = new JObject { ["appkey"] = "key1", ["appseceret"] = "abc", ["redirecturi"] = "http://back.example/" };
            string link = new SomeAuthorize().AEgetAuthLink(keys);
            // Only the prefix is checked, so the signature value itself is not verified here.
            Assert.StartsWith("http://authhz.alibaba.com/auth/authorize.htm?client_id=key1&site=aliexpress&redirect_uri=http://back.example/&state=ASCYY&_aop_signature=", link);
        }

        [Fact]
        public void AE_album_check_gives_no_keys_when_the_album_list_cannot_be_read()
        {
            IWebProxy proxy = WebRequest.DefaultWebProxy;
            // A proxy on loopback port 1 makes every request through the default proxy fail, so
            // the album list cannot be read.
            WebRequest.DefaultWebProxy = new WebProxy("http://127.0.0.1:1");
            UpIMG.jAeKeys["TBappsecret"] = "abc";
            try
            {
                JObject keys = new JObject { ["appkey"] = "key1", ["appseceret"] = "abc", ["accesstoken"] = "old", ["refreshtoken"] = "r1", ["albumid"] = "7" };
                Assert.Null(UpIMG.checkAlbumID(keys));
            }
            finally
            {
                // The proxy and jAeKeys are static, so they are restored even if the assertion
                // fails.
                WebRequest.DefaultWebProxy = proxy;
                UpIMG.jAeKeys.Remove("TBappsecret");
            }
        }

        [Fact]
        public void Translation_request_carries_md5_of_appid_text_salt_and_key()
        {
            using (LocalLazada baidu = new LocalLazada())
            {
                XWFSHY.translateUrl = baidu.BaseUrl;
                XWFSHY.translateAppId = "20150630";
                XWFSHY.translateKey = "k9";
                // The two dst values come back joined by CRLF.
                baidu.Answer = "{\"trans_result\":[{\"dst\":\"red\"},{\"dst\":\"dress\"}]}";
                Assert.Equal("red\r\ndress", XWFSHY.BaiduFY("红色 连衣裙", "zh", "en", true));
                // The salt is taken from the captured query because the test does not choose it.
                string expected = Convert.ToHexString(MD5.HashData(Encoding.UTF8.GetBytes("20150630红色 连衣裙" + baidu.LastQuery["salt"] + "k9"))).ToLowerInvariant();
                // QueryString is already decoded, so the original Chinese text compares directly.
                Assert.Equal("红色 连衣裙", baidu.LastQuery["q"]);
                Assert.Equal("20150630", baidu.LastQuery["appid"]);
                Assert.Equal(expected, baidu.LastQuery["sign"]);
            }
        }
    }
}
