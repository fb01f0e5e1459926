/*
 * Checks that link recognition returns the source tag, item id and normalised link, or null for
 * unsupported input, and that XXTEA2 text encrypted under a key comes back only with that key. The
 * tests also check that a wrong key, text that is not Base64, or an empty plaintext each give an
 * empty string.
 */
using Xunit;

namespace DownImg.Tests
{
    // Link recognition (StartNewTask.checkLinktype) and the per-row key pZUPC (XXTEA2).
    public class LinkAndKeyTests
    {
        [Fact]
        public void CheckLinktype_gives_source_id_and_normalised_link()
        {
            // Surrounding spaces and the query string are dropped, and http becomes https in the
            // third element.
            Assert.Equal(new[] { "1688", "42112860280", "https://detail.1688.com/offer/42112860280.html" },
                StartNewTask.checkLinktype("  http://detail.1688.com/offer/42112860280.html?spm=a26 "));
            Assert.Equal("SMT", StartNewTask.checkLinktype("https://www.aliexpress.com/item/1005001.html")[0]);
            Assert.Equal("WISH", StartNewTask.checkLinktype("https://www.wish.com/product/5a1b2c")[0]);
        }

        [Fact]
        public void CheckLinktype_refuses_unknown_and_empty_links()
        {
            Assert.Null(StartNewTask.checkLinktype("https://item.taobao.com/item.htm?id=1"));
            // A link with no scheme and a non-numeric id is refused outright.
            Assert.Null(StartNewTask.checkLinktype("detail.1688.com/offer/abc.html"));
            Assert.Null(StartNewTask.checkLinktype(""));
            Assert.Null(StartNewTask.checkLinktype(null));
        }

        [Fact]
        public void PZUPC_binds_a_row_to_its_user_and_source()
        {
            // The same text and key always encrypt to the same output, so the concatenated user
            // and source key pins a row to both.
            string z = XXTEA2.Encrypt("42112860280", "alice" + "1688");
            Assert.Equal(z, XXTEA2.Encrypt("42112860280", "alice1688"));
            Assert.NotEqual(z, XXTEA2.Encrypt("42112860280", "bob1688"));
            Assert.Equal("42112860280", XXTEA2.Decrypt(z, "alice1688"));
            // A wrong key yields an empty string rather than an exception.
            Assert.Equal("", XXTEA2.Decrypt(z, "bob1688"));
        }

        [Fact]
        public void Empty_key_is_a_key_like_any_other_and_bad_text_decrypts_to_empty()
        {
            string z = XXTEA2.Encrypt("{\"myBalance\":3}", "");
            Assert.Equal("{\"myBalance\":3}", XXTEA2.Decrypt(z, ""));
            Assert.Equal("", XXTEA2.Decrypt(z, "k"));
            Assert.Equal("", XXTEA2.Decrypt("not base64!", ""));
            Assert.Equal("", XXTEA2.Encrypt("", "k"));
        }
    }
}
