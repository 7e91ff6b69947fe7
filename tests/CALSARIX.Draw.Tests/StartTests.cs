using CALSARIX.Draw.Utils;
using Xunit;

namespace CALSARIX.Draw.Tests
{
    /// <summary>The program's start: the licence (no licence, a made-up key).</summary>
    public class StartTests
    {
        [Fact]
        public void SetLicenseRefusesMalformedKey()
        {
            Assert.False(LicenseKey.SetLicense("MADEUPKEY"));
            Assert.False(LicenseKey.SetLicense("AB"));
            Assert.Equal(LicenseKey.License.Empty, LicenseKey.GetLicense());
        }
    }
}
