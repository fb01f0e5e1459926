using System;
using System.Collections.Generic;
using System.Security.Cryptography;
using System.Text;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace DownImg.Tests
{
    // Request signing of the 1688 open API and of Flickr.
    public class SigningTests
    {
        [Fact]
        public void Sign1688_is_hmac_sha1_over_path_and_sorted_name_value_pairs()
        {
            Dictionary<string, string> p = new Dictionary<string, string> { { "productId", "42112860280" }, { "access_token", "tok" } };
            string sign = SomeAuthorize.sign1688("param2/1/com.alibaba.product/alibaba.cross.productInfo/123", p, "secret");
            byte[] h = new HMACSHA1(Encoding.UTF8.GetBytes("secret")).ComputeHash(Encoding.UTF8.GetBytes("param2/1/com.alibaba.product/alibaba.cross.productInfo/123access_tokentokproductId42112860280"));
            Assert.Equal(Convert.ToHexString(h), sign);
        }

        [Fact]
        public void Flickr_auth_url_carries_md5_of_secret_and_sorted_pairs()
        {
            FlickrAuth.ApiKey = "key1";
            FlickrAuth.ApiSecret = "abc";
            string url = new FlickrAuth().AuthGetTokenURL("frob9");
            string expected = Convert.ToHexString(MD5.HashData(Encoding.UTF8.GetBytes("abcapi_keykey1frobfrob9permswrite"))).ToLowerInvariant();
            Assert.StartsWith("https://www.flickr.com/services/auth/?perms=write&api_key=key1&frob=frob9&", url);
            Assert.EndsWith("api_sig=" + expected, url);
        }
    }
}
