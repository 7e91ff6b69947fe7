using System;
using System.Windows.Forms;

namespace CALSARIX.Draw.Utils
{
    /// <summary>Shows the wait cursor until disposed (using (new CWaitCursor()) { ... }), then restores the previous one.</summary>
    public class CWaitCursor : IDisposable
    {
        private readonly Cursor previous;

        public CWaitCursor()
        {
            previous = Cursor.Current;
            Cursor.Current = Cursors.WaitCursor;
        }

        public void Dispose()
        {
            Cursor.Current = previous;
        }
    }
}
