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

        // Two Renditors given the same EditorTag share one editor: disposing the one that is not editing leaves the other's
        // open editor, and its File > Done gives the edited structure back (the disposal closed the shared editor).
        [Fact]
        public void DisposingARenditorKeepsTheEditorAnotherWithTheSameTagIsUsing()
        {
            bool open = false, returned = false;
            EditorTests.InRenditorEditor(EditorTests.Ethane, draw =>
            {
                new CALSARIX.Draw.Renditor.Renditor { EditorTag = "shared" }.Dispose();
                open = !draw.IsDisposed && draw.Visible;
                EditorTests.Mouse(draw.EditorModule.DrawingPanel, "OnMouseDown", 20, 20);
                EditorTests.Mouse(draw.EditorModule.DrawingPanel, "OnMouseMove", 60, 30);
                EditorTests.Mouse(draw.EditorModule.DrawingPanel, "OnMouseUp", 80, 32);
            }, (renditor, validated) => returned = validated && renditor.MolfileString.Contains("  4  2"), renditor => renditor.EditorTag = "shared");
            Assert.True(open);
            Assert.True(returned);
        }
    }
}
