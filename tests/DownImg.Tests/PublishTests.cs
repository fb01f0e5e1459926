/*
 * Inserts a complete prolist row into a temp database and publishes it against LocalLazada. The
 * tests then check the request path, the encoded XML payload and the state saved back to the row.
 * One test makes the host return an error; the other blanks required fields so that validation
 * stops the publish first.
 */
using System.Data;
using Xunit;

namespace DownImg.Tests
{
    // Publishing a row (发布) through LazadaProductPublisher.PublishProduct, LazadaAPI and the Lazop replacement.
    public class PublishTests : TestDatabase
    {
        private DataRow ReadyRow()
        {
            // The SKU JSON lists color_family Blue and size "S,M"; its first size, S, is the one
            // checked in the SellerSku.
            return InsertRow("pidprefix,lazadacategoryid,pnewtitle,lazadahighlight,lazadadescription,lazadawarrantytype,lazadaattributs,pkuchen,lazadaprice,lazadapackageweight,lazadaskuy,ptags,lazadaskuimages",
                "'UID','10001','Summer dress','<ul><li>cool</li></ul>','desc','No Warranty','[{\"name\":\"brand\",\"value\":\"No Brand\"}]','10','30','500','light blue','dress,summer'," +
                "'[{\"sku\":[{\"name\":\"color_family\",\"value\":\"Blue\"},{\"name\":\"size\",\"value\":\"S,M\"}],\"leftimages\":[\"http://img.example.sg/a.jpg\"]}]'");
        }

        [Fact]
        public void A_lazada_error_ends_the_row_failed_with_its_message_saved()
        {
            using (LocalLazada lz = new LocalLazada())
            {
                lz.Answer = "{\"code\":\"500\",\"type\":\"ISV\",\"message\":\"E\",\"detail\":[{\"field\":\"price\",\"message\":\"Price is invalid\"}]}";
                DataRow row = ReadyRow();
                Assert.Equal(-1, LazadaProductPublisher.PublishProduct(row));
                Assert.Equal("/rest/product/create", lz.LastPath);
                // The body is form-encoded, so '+' is turned back into a space before unescaping.
                string payload = System.Uri.UnescapeDataString(lz.LastBody.Replace('+', ' '));
                // SellerSku joins pidprefix, the row number, lazadaskuy "light blue" as LightBlue,
                // the colour and the size.
                Assert.Contains("<SellerSku>UID" + row["number"] + "-LightBlue-Blue-S</SellerSku>", payload);
                // The stored weight of 500 is sent as 0.500, with three decimals.
                Assert.Contains("<package_weight>0.500</package_weight>", payload);
                // The comma-separated ptags become a JSON array.
                Assert.Contains("<std_search_keywords>[\"dress\",\"summer\"]</std_search_keywords>", payload);
                DataRow back = LoadRow(row["number"].ToString());
                // A Lazada error leaves pstatetype at "2", and pcancsv keeps the field-level
                // detail message.
                Assert.Equal("2", back["pstatetype"].ToString());
                Assert.Contains("Price is invalid", back["pcancsv"].ToString());
            }
        }

        [Fact]
        public void Missing_fields_stop_publishing_before_any_call()
        {
            using (LocalLazada lz = new LocalLazada())
            {
                DataRow row = ReadyRow();
                row["lazadacategoryid"] = "";
                row["lazadapackageweight"] = "";
                Assert.Equal(-1, LazadaProductPublisher.PublishProduct(row));
                // LastPath is still null, which proves no HTTP request was made.
                Assert.Null(lz.LastPath);
                string saved = LoadRow(row["number"].ToString())["pcancsv"].ToString();
                // Both problems are recorded together, so validation does not stop at the first
                // missing field.
                Assert.Contains("没选类目", saved);
                Assert.Contains("包裹重量错误\r\n", saved);
            }
        }
    }
}
