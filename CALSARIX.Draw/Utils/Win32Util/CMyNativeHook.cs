using System ;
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

        // Mono runs a control's own window procedure before any NativeWindow assigned to the same
        // handle, so such a hook could neither see a message first nor consume it. A managed
        // control is therefore subclassed through its WindowTarget, which sees every message first.
        sealed class Target : IWindowTarget
        {
            internal IWindowTarget next ;
            internal CMyNativeHook hook ;
            public void OnHandleChange(IntPtr newHandle) { next.OnHandleChange(newHandle) ; }
            public void OnMessage(ref Message m) { hook.WndProc(ref m) ; }
        }
        Target target ;
        Control targetCtrl ;

        internal void Subclass(IntPtr hwnd)
        {
            targetCtrl = Control.FromHandle(hwnd) ;
            if(targetCtrl == null) { AssignHandle(hwnd) ; return ; }
            target = new Target { next = targetCtrl.WindowTarget, hook = this } ;
            targetCtrl.WindowTarget = target ;
        }

        internal void Release()
        {
            if(target == null) { ReleaseHandle() ; return ; }
            if(targetCtrl.WindowTarget == target) targetCtrl.WindowTarget = target.next ;
            target = null ;
            targetCtrl = null ;
        }

        /// <summary>The window's own procedure (the control's previous target when subclassed through it).</summary>
        internal new void DefWndProc(ref Message m)
        {
            if(target != null) target.next.OnMessage(ref m) ;
            else base.DefWndProc(ref m) ;
        }

        protected override void WndProc(ref Message m)
        {
            // With no hook attached, this behaves as a plain NativeWindow.
            if(pFirstMsgHook == null)
            {
                DefWndProc(ref m) ;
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
            Release() ;
        }
    }
}
