/*
 * Shows a small borderless, top-most window on its own STA thread with its own message loop while
 * the calling thread goes on starting the editor. Static fields hold the single window and thread,
 * and the window is reached only through BeginInvoke, because its controls belong to the splash
 * thread. Status text and timing points also go to Trace output, whether or not the window is up.
 */
using System;
using System.Diagnostics;
using System.Drawing;
using System.Threading;
using System.Windows.Forms;

namespace CALSARIX.Draw.SplashScreen
{
    /// <summary>
    /// The start-up splash window. It runs on its own thread so it stays responsive while the
    /// editor builds its UI; SetStatus shows the current step, SetReferencePoint records the
    /// time of each step (Trace output), CloseForm ends it.
    /// </summary>
    public class SplashScreen : Form
    {
        static SplashScreen _form;
        static Thread _thread;
        static readonly Stopwatch _clock = new Stopwatch();
        static int _points;
        static readonly ManualResetEvent _shown = new ManualResetEvent(false);
        readonly Label _status;

        SplashScreen(Icon icon)
        {
            FormBorderStyle = FormBorderStyle.None;
            StartPosition = FormStartPosition.CenterScreen;
            ShowInTaskbar = false;
            TopMost = true;
            Size = new Size(360, 140);
            BackColor = Color.White;
            if (icon != null) Icon = icon;
            Label title = new Label { Text = "CALSARIX Draw", Font = new Font(FontFamily.GenericSansSerif, 16f, FontStyle.Bold), Dock = DockStyle.Top, Height = 80, TextAlign = ContentAlignment.MiddleCenter };
            _status = new Label { Dock = DockStyle.Bottom, Height = 30, TextAlign = ContentAlignment.MiddleLeft };
            Controls.Add(_status);
            Controls.Add(title);
        }

        /// <summary>The splash window while it is shown, else null.</summary>
        public static Form SplashForm => _form;

        public static void ShowSplashScreen(Icon icon)
        {
            // A second call while a thread is recorded does nothing. CloseForm clears the thread,
            // so a later call can show a new window.
            if (_thread != null) return;
            _clock.Restart();
            _shown.Reset();
            _thread = new Thread(() =>
            {
                _form = new SplashScreen(icon);
                _form.Shown += (s, e) => _shown.Set();
                Application.Run(_form);
                _form = null;
            });
            _thread.IsBackground = true;
            _thread.SetApartmentState(ApartmentState.STA);
            _thread.Start();
            // Blocks the caller until the window has been shown, or for at most five seconds. This
            // way BeginInvoke in SetStatus and CloseForm normally has a window handle to post to.
            _shown.WaitOne(5000);
        }

        public static void SetStatus(string status)
        {
            Trace.WriteLine("Splash: " + status);
            SplashScreen f = _form;
            if (f == null || f.IsDisposed) return;
            // Posts the text change to the splash thread. If the window is going away, the
            // InvalidOperationException is swallowed so start-up carries on.
            try { f.BeginInvoke((MethodInvoker)(() => f._status.Text = status)); } catch (InvalidOperationException) { }
        }

        public static void SetReferencePoint()
        {
            _points++;
            // _clock is restarted in ShowSplashScreen, so each point reports milliseconds since
            // the splash was requested.
            Trace.WriteLine("Splash reference point " + _points + " at " + _clock.ElapsedMilliseconds + " ms");
        }

        public static void CloseForm()
        {
            SplashScreen f = _form;
            if (f != null && !f.IsDisposed)
                try { f.BeginInvoke((MethodInvoker)f.Close); } catch (InvalidOperationException) { }
            _thread = null;
        }
    }
}
