using Xunit;

namespace CALSARIX.Draw.Tests
{
    public class CheshireTests
    {
        [Fact]
        public void CheshireLicenceCheckRefuses()
        {
            Assert.Equal(0, new WeltaTix.Cheshire.CheshireLic().CCatIsLicensed());
        }
    }
}
