using Xunit;
namespace DownImg.Tests
{
    public class Probe
    {
        [Fact]
        public void Loads() { Assert.Equal("", DownImg.AppConfigConst.GetAppCountry ?? ""); }
    }
}
