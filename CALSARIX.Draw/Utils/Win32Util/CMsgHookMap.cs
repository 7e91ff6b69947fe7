/*
 * Keeps one process-wide table that maps each window handle to a single native hook object and
 * chains message-hook objects onto that window. Add subclasses the window for its first hook and
 * chains any later ones onto the existing native hook. Remove unlinks a hook from the singly
 * linked chain that starts at the native hook's FirstMsgHook. When the last hook leaves, Remove
 * also unsubclasses the window and drops the table entry. RemoveAll keeps unhooking the head of
 * the chain until Lookup finds nothing.
 */
using System;
using System.Collections;
using System.Runtime.InteropServices;

namespace CALSARIX.Draw.Utils.Win32Util
{
    internal class CMsgHookMap
    {
        /// <summary>
        /// Volatile so that the double-checked test in Instance never sees a half-built instance
        /// from another thread.
        /// </summary>
        private static volatile CMsgHookMap _instance = null;
        /// <summary>
        /// Filled only by the private constructor, so every instance method relies on Instance
        /// having run first; keys are handles, values are CMyNativeHook.
        /// </summary>
        private static Hashtable mapHwndToHook;

        private static object syncRoot = new Object();

        [DllImport("user32", EntryPoint = "IsWindow")]
        public static extern int IsWindow(IntPtr IWnd);

        private CMsgHookMap()
        {
            mapHwndToHook = new Hashtable();
        }

        private static CMsgHookMap CreateInstance()
        {
            return new CMsgHookMap();
        }

        public static CMsgHookMap Instance
        {
            get
            {
                if (_instance == null)
                {
                    lock (syncRoot)
                    {
                        if (_instance == null)
                        {
                            _instance = CreateInstance();
                        }
                    }
                }
                return _instance;
            }
        }

        internal void Add(IntPtr hwnd, CHwndMessageHook pMsgHook)
        {
            CMyNativeHook pNativeHook = LookupNativeHook(hwnd);
            // Only the first hook for a handle creates the native hook and subclasses the window.
            if (pNativeHook == null)
            {
                pNativeHook = new CMyNativeHook();
                mapHwndToHook[hwnd] = pNativeHook;
                pMsgHook.SubclassWindow(hwnd, pNativeHook);
            }
            else pMsgHook.ChainHook(hwnd, pNativeHook);
        }

        internal void Remove(CHwndMessageHook pMsgHook)
        {
            IntPtr hwnd = pMsgHook.HookedHWND;
            CMyNativeHook pNativeHook = LookupNativeHook(hwnd);
            if (pNativeHook != null)
            {
                // Removing the head promotes the next hook; if there is none, the chain is empty
                // and the window is unsubclassed.
                if (pNativeHook.FirstMsgHook == pMsgHook)
                {
                    if (pMsgHook.nextHook != null)
                    {
                        pNativeHook.FirstMsgHook = pMsgHook.nextHook;
                        pMsgHook.UnChainHook();
                    }
                    else
                    {
                        pNativeHook.FirstMsgHook = null;
                        pMsgHook.UnSubclassWindow();
                        mapHwndToHook.Remove(hwnd);
                    }
                }
                else
                {
                    // Walks the chain to find the hook whose nextHook is the one being removed,
                    // then links around it.
                    CHwndMessageHook pPrevHook = pNativeHook.FirstMsgHook;
                    while (pPrevHook != null)
                    {
                        if (pPrevHook.nextHook == pMsgHook)
                            break;
                        else
                        {
                            pPrevHook = pPrevHook.nextHook;
                        }
                    }
                    pPrevHook.nextHook = pMsgHook.nextHook;
                    pMsgHook.UnChainHook();
                }
            }
        }

        internal void RemoveAll(IntPtr hwnd)
        {
            CHwndMessageHook msgHook;
            // The loop ends only when Lookup returns null, so each HookWindow(IntPtr.Zero) call
            // must take the head off this handle's chain.
            while ((msgHook = Lookup(hwnd)) != null)
            {
                msgHook.HookWindow(IntPtr.Zero);
            }
        }

        internal CMyNativeHook LookupNativeHook(IntPtr handle)
        {
            CMyNativeHook pNativeHook = null;

            // A zero handle is never looked up and yields null, as does a stored value that is not
            // a CMyNativeHook.
            if (handle != IntPtr.Zero)
            {
                Object hook = mapHwndToHook[handle];
                if (hook != null)
                    pNativeHook = hook as CMyNativeHook;
            }

            return pNativeHook;
        }

        internal CHwndMessageHook Lookup(IntPtr hwnd)
        {
            CHwndMessageHook pMsgHook = null;
            CMyNativeHook pNativeHook = LookupNativeHook(hwnd);
            if (pNativeHook != null)
            {
                pMsgHook = pNativeHook.FirstMsgHook;
            }
            return pMsgHook;
        }
    }
}
