using System.Threading;
using System.Windows.Forms;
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

        // The host's loop ends when its main form, the Renditor's, is closed after the editor was used: the editor the
        // Renditor's Dispose closes on the host's thread must not pump away the quit message (the DemoRenditorSimple demo never ended).
        [Fact]
        public void HostLoopEndsWhenItsFormIsClosedAfterTheEditor()
        {
            bool ended = true;
            var host = new ApplicationContext();
            var fallback = new System.Windows.Forms.Timer { Interval = 20000 };
            fallback.Tick += (s, e) => { ended = false; fallback.Stop(); host.MainForm = null; Application.ExitThread(); };
            var start = new System.Windows.Forms.Timer { Interval = 10 };
            start.Tick += (s, e) =>
            {
                start.Stop();
                EditorTests.InRenditorEditor(null, draw => { }, (renditor, validated) => host.MainForm = renditor.FindForm());
                fallback.Start();
            };
            start.Start();
            Application.Run(host);
            fallback.Dispose();
            start.Dispose();
            Assert.True(ended);
        }
    }
}
