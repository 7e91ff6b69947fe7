/*
 * Hooks a window through its IWin32Window and calls OnHookup or OnUnhook only when the hooked
 * state changes; static helpers split WM_COMMAND parameters.
 */
using System;
using System.Windows.Forms;

namespace CALSARIX.Draw.Utils.Win32Util
{

	public class CMsgHook : CHwndMessageHook
	{

        private IWin32Window hookedIWin32 = null;
        public IWin32Window HookedWindow
        {
            get { return hookedIWin32; }
        }
 
        public virtual bool HookWindow(IWin32Window IWnd)
		{
 			// Reading the state first makes the callbacks fire only on a real transition.
 			bool wasAlreadyHooked = this.IsHooked() ;

			bool hooked ;
			if(IWnd != null) 
			{
				hooked = base.HookWindow(IWnd.Handle) ;
				if(this.IsHooked() && !wasAlreadyHooked) 
				{
					hookedIWin32 = IWnd ;
					this.OnHookup(hookedIWin32) ;
				}
			}
			else
			{
				hooked = base.HookWindow(IntPtr.Zero) ;
				if(!this.IsHooked() & wasAlreadyHooked) 
				{
					this.OnUnhook(hookedIWin32) ;
					hookedIWin32 = null ;
				}
			}

			return hooked ;
		}

        /// <summary>
        /// WM_COMMAND carries the id in wParam's low word, the notification code in its high word,
        /// and the control handle in lParam.
        /// </summary>
        public static ushort xWMCMD_ID(UInt32 wParam, IntPtr lParam)
		{
			return (ushort)(Win32.LOWORD((int)wParam)) ;
		}
		public static ushort xWMCMD_CMD(UInt32 wParam, IntPtr lParam)
		{
			return (ushort)(Win32.HIWORD((int)wParam)) ;
		}
		public static IntPtr xWMCMD_WND(UInt32 wParam, IntPtr lParam)
		{
			return lParam ;
		}
	}
}
