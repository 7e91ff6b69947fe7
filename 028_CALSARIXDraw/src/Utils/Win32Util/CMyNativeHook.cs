using System.Windows.Forms ;

namespace CALSARIX.Draw.Utils.Win32Util
{
    /// <summary>
    /// This class hooks into a NativeWindow and also allows to unhook by
    /// destroying the handle to the window when WM_NCDESTROY message arrives,
    /// processing the message and then restoring the handle so the application
    /// can take control again.
    /// </summary>
    class CMyNativeHook : NativeWindow
    {
        // first hook for this window
        CHwndMessageHook	pFirstMsgHook ;
        // true once the hooks are being removed while the
        // handle is kept for the release to continue
        bool doPreserveHandle ;

        internal CMyNativeHook()
        {
            pFirstMsgHook = null ;
            doPreserveHandle = false ;
        }

        internal CHwndMessageHook FirstMsgHook
        {
            get { return pFirstMsgHook ; }
            set { pFirstMsgHook = value ; }
        }

        internal bool PreserveHandle
        {
            get { return doPreserveHandle ; }
        }

        protected override void WndProc(ref Message m)
        {
            // With no hook attached, this behaves as a plain NativeWindow.
            if(pFirstMsgHook == null)
            {
                base.WndProc(ref m) ;
                return;
            }

            // Every message other than WM_NCDESTROY goes through the hook chain, starting at the
            // first hook.
            if(m.Msg != Win32.WM_NCDESTROY)
            {
                pFirstMsgHook.CallHookWindowProc(ref m) ;
                return ;
            }

            CMsgHookMap map = CMsgHookMap.Instance;

            // Here we want to remove all message hooks for m.HWnd
            // and then continue processing
            // of this message and release handle

            doPreserveHandle = true ;
            // PreserveHandle already reads true while the hooks are removed.
            map.RemoveAll(pFirstMsgHook.HookedHWND) ;
            // WM_NCDESTROY still reaches the default procedure before ReleaseHandle detaches this
            // wrapper from the window.
            DefWndProc(ref m) ;
            ReleaseHandle() ;
        }
    }
}
