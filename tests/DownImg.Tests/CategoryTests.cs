/*
 * Checks, against a small category tree parsed from JSON, which nodes
 * LazadaData.createCategoryQueryList puts into the static LazadaData.list, and in what order.
 */
using Newtonsoft.Json.Linq;
using Xunit;

namespace DownImg.Tests
{
    // LazadaData's flattening of the category tree into selectable leaves.
    public class CategoryTests
    {
        [Fact]
        public void Leaves_get_their_path_from_the_top_category_down()
        {
            // The node under Broken has a category_id but no leaf flag. The expected ids 11, 12,
            // 14 show that such a node is dropped and that nodes come depth-first.
            LazadaData.Lcategory = JArray.Parse("[{\"name\":\"Fashion\",\"children\":[{\"name\":\"Women\",\"children\":[{\"name\":\"Dresses\",\"category_id\":11,\"leaf\":true}]},{\"name\":\"Bags\",\"category_id\":12,\"leaf\":true}]},{\"name\":\"Broken\",\"children\":[{\"name\":\"NoLeafFlag\",\"category_id\":13}]},{\"name\":\"Toys\",\"children\":[{\"name\":\"Kites\",\"category_id\":14,\"leaf\":true}]}]");
            LazadaData.createCategoryQueryList();
            Assert.Equal(new[] { "11", "12", "14" }, LazadaData.list.ConvertAll(l => l.LeafId));
            Assert.Equal("Fashion >> Women >> Dresses", LazadaData.list[0].LeafPath);
            Assert.Equal("Fashion >> Bags", LazadaData.list[1].LeafPath);
            // The name is expected lower-cased even though the JSON holds Dresses.
            Assert.Equal("dresses", LazadaData.list[0].LeafName);
        }
    }
}
