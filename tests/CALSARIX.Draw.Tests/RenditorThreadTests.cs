using System.Threading;
using Xunit;

namespace CALSARIX.Draw.Tests
{
    public class RenditorThreadTests
    {
        // Under Mono the editor the Renditor opens runs on the Renditor's own thread: Mono's X11 driver hangs a second
        // UI thread (File > Open with a path longer than its box).
        [Fact]
        public void RenditorEditorRunsOnTheRenditorsThread()
        {
            Thread editor = null;
            EditorTests.InRenditorEditor(null, draw => editor = Thread.CurrentThread);
            Assert.Same(Thread.CurrentThread, editor);
        }
    }
}
