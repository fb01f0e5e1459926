/*
 * Asserts what ColorMatch.getENcolor3 returns for a Chinese colour text, given the English names
 * already chosen.
 */
using System.Collections.Generic;
using Xunit;

namespace DownImg.Tests
{
    // Colour matching of collected 1688 SKUs (ColorMatch with the shipped colour table).
    public class ColourTests
    {
        [Fact]
        public void Colours_take_the_longest_known_name_not_chosen_yet()
        {
            // 酒红色 also contains 红色, so Wine Red rather than Red shows the longer match wins. The
            // third call expects an empty string once Red is already taken.
            Assert.Equal("Wine Red", ColorMatch.getENcolor3("酒红色", new List<string>()));
            Assert.Equal("Red", ColorMatch.getENcolor3("红色", new List<string>()));
            Assert.Equal("", ColorMatch.getENcolor3("红色", new List<string> { "Red" }));
            Assert.Equal("", ColorMatch.getENcolor3("", new List<string>()));
        }
    }
}
