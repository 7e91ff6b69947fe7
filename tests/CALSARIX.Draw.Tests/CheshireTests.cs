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

        // With no engine to start, asking whether the InChI or formula scripts are loaded answers false.
        [Fact]
        public void InChIAndFormulaReportNotInitializedWithoutAnEngine()
        {
            CheshireAccess access = CheshireAccess.GetCheshireAccess();
            Assert.False(access.IsInChIInitializedInstance);
            Assert.False(access.IsFormulaInitializedInstance);
        }
    }
}
