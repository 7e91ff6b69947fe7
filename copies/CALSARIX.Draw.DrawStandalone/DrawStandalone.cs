/*
 * Starts the drawing editor from the command line and also serves as a COM object that OLE clients
 * use to open, convert and render structure data. Main reads the first argument to choose one
 * path: a hidden speed-start instance, a preload, print mode, license registration, or a normal or
 * OLE launch. In single-process mode a later launch hands its arguments to the first process over
 * IPC and exits at once. COM calls arrive on other threads, so Load and LoadFromOLE store their
 * data in instance fields and marshal OnOLELoad onto the UI thread through the hidden invoker
 * form. The conversion methods build an offscreen Renderer and keep it in rndr, where
 * LoadOLE_EMFFromFile reads it later.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Runtime.InteropServices;

using System.Drawing;
using System.Windows.Forms;
using System.Collections;
using CALSARIX.Draw.Editor;
using CALSARIX.Draw.Renderer;

using System.Security.Permissions;
using Microsoft.Win32;

namespace CALSARIX.Draw.DrawStandalone
{
    /// <summary>
    /// COM clients reach this class through this GUID, and RegisterForCOMClients reads the same
    /// attribute at runtime, so changing it changes the registered class id. AutoDispatch exposes
    /// the public members through late-bound IDispatch.
    /// </summary>
    [ComVisible(true), ClassInterface(ClassInterfaceType.AutoDispatch),
    Guid("37EB7D95-3ABB-466c-B9D3-73CA89D74DBA")
    ]
    public class DrawStandalone: IDrawInstanceHook
    {
        /// <summary>
        /// Flag 0 returns the process's GDI object count and flag 1 its USER object count. Only the
        /// error report in Main uses it.
        /// </summary>
        [DllImport("user32.dll")]
        public static extern int GetGuiResources(IntPtr hProcess,
            int uiFlags);
        /// <summary>
        /// Takes the handle as an int, so Activate13 narrows the IntPtr handle with ToInt32.
        /// </summary>
        [DllImport("User32.dll")]
        private static extern int SetForegroundWindow(int hWnd);

        [DllImport("user32.dll", SetLastError = true)]
        private static extern int BringWindowToTop(int hWnd);

        /// <summary>
        /// Set by the -EMBEDDING switch, and gates the registry lookup of the OLE load mode.
        /// OnOLELoad clears it after a load.
        /// </summary>
        private static bool oleReady = false;
        /// <summary>
        /// Shared by Main, the IPC callback and every COM object. It owns the editor windows and
        /// the single-process flag.
        /// </summary>
        private static CALSARIX.Draw.Editor.DrawInstanceList instanceList = new CALSARIX.Draw.Editor.DrawInstanceList();
        /// <summary>
        /// Hidden form made on the main STA thread. COM calls on other threads use its Invoke to
        /// run work on the UI thread.
        /// </summary>
        private static Form invoker = null;
        private static string _SpeedStartKey = "SpeedStart";
        private static SingleDrawInstance _SingleDrawInstance;

        /// <summary>
        /// Runs on a new STA thread started by IPCDrawObject when a later launch forwards its
        /// arguments, so this process opens them in a new window.
        /// </summary>
        public static void SecondDrawInstanceStarted(string[] args)
        {
            instanceList.Start(args);
        }
        
        [STAThread]
        static int Main(string[] args)
        {
            // Initializes OLE for this STA thread before any window, COM registration or OLE call
            // is made.
            Application.OleRequired();
            // Print, DDE and ixlarixmode launches never join the shared single process, so each
            // runs its own process.
            bool bSingleProcess   = IsSingleProcessAvailable(args);
            // Same test as in IsSingleProcessAvailable: exactly two arguments whose first is -p,
            // -print or -printpreview, compared case-insensitively. For example "-print a.skc"
            // sets it, but "-print" alone does not.
            bool bEMFWMFPrintMode = false;
           
            if (args.Length == 2 && (String.Compare(args[0], "-p", true) == 0 ||
                                     String.Compare(args[0], "-print", true) == 0 ||
                                     String.Compare(args[0], "-printpreview", true) == 0))
                bEMFWMFPrintMode = true;
            
            // Needs both permissive arguments and single-process mode turned on. A later launch
            // has already forwarded its arguments inside the SingleDrawInstance constructor, so it
            // returns 0 without making any window.
            if (bSingleProcess && instanceList.IsSingleProcessMode)
            {
                _SingleDrawInstance = new SingleDrawInstance(args);
                if (!_SingleDrawInstance._First)
                    return 0;
            }
            else
            {
                // Otherwise this process runs on its own: single-process mode is turned off and
                // the tray icon is hidden.
                instanceList.IsSingleProcessMode = false;
                // We want only one taskbar icon ...don't create one if not in single mode.
                CALSARIX.Draw.Editor.DrawApp.DrawSystemTrayIcon.Hide();
            }

            Application.EnableVisualStyles();

            invoker = new Form();
            // Reading Handle creates the window handle now, so IsHandleCreated is true and Invoke
            // works when COM calls arrive.
            IntPtr h = invoker.Handle;

            int nResult = 0;
            try{
                // -speedstart builds a hidden app with the splash screen suppressed, then restores
                // the splash flag for later windows.
                if (args.Length == 1 && string.Compare(args[0], "-speedstart", true) == 0)
                {
                    instanceList.IsSingleProcessMode = true;
                    CALSARIX.Draw.Editor.DrawApp.HideSplashScreen = true;
                    CALSARIX.Draw.Editor.DrawApp newApp = new CALSARIX.Draw.Editor.DrawApp(args);
                    instanceList.StartHiddenInstance(newApp, CloseReason.UserClosing);
                    CALSARIX.Draw.Editor.DrawApp.HideSplashScreen = false;
                }
                else
                if ((args.Length == 1) && string.Compare(args[0], "-preload", true) == 0)
                {
                    // -preload builds an app with false and keeps no reference to it. Main then
                    // returns 0.
                    CALSARIX.Draw.Editor.DrawApp preloadApp = new CALSARIX.Draw.Editor.DrawApp(false);
                }
                else
                    if (bEMFWMFPrintMode)
                    {
                        // In print mode the app gets the print arguments. The weak handle keeps no
                        // strong reference to it.
                        GCHandle ghDrawApp = GCHandle.Alloc(new CALSARIX.Draw.Editor.DrawApp(args), GCHandleType.Weak);
                    }
                    else
                        if ((args.Length == 2) && (String.Compare(args[0], "-register", true) == 0))
                        {
                            string key = args[1];
                            // The result is shown to the user, but Main returns 0 whether or not
                            // the key was accepted.
                            bool started = CALSARIX.Draw.Utils.LicenseKey.SetLicense(key);
                            if (started)
                                MessageBox.Show("License key validated. Product registered");
                            else
                                MessageBox.Show("License key is not valid. Product not registered. \nYou may need to put the key in quotes so some characters of the key don't get stripped (like ^)");
                        }
                        else
                        {
                            // A normal launch first stops any preloaded process, then registers
                            // the COM class.
                            ElriTia.SpeedStart.KillPreload();
                            // we need to Register the Class for the OLE connection whether or not there is an Ole Command
                            // otherwise the registry isn't updated
                            RegisterForCOMClients();

                            // The first argument alone decides OLE readiness, and only OLE
                            // launches read the load mode below.
                            if ((args.Length > 0) && (String.Compare(args[0], "-EMBEDDING", true) == 0))
                                oleReady = true;
                            
                            // Stays 0 unless every registry level exists and LoadFromOLE is set.
                            // The cast needs a DWORD value; any other type throws, and the catch
                            // below reports it.
                            int iOleMode = 0;
                            if (oleReady)
                                using (RegistryKey softkey = Registry.CurrentUser.OpenSubKey("Software"))
                                {
                                    if (softkey != null)
                                        using (RegistryKey draw = softkey.OpenSubKey("Velnorio Technologies, Inc."))
                                        {
                                            if (draw != null)
                                                using (RegistryKey key = draw.OpenSubKey("BrisaNo"))
                                                {
                                                    if (key != null)
                                                    {
                                                        Object oErrorHandOffMode = key.GetValue("LoadFromOLE");
                                                        if (oErrorHandOffMode != null)
                                                            iOleMode = (int) oErrorHandOffMode;
                                                    }
                                                }
                                        }
                                }

                            // Mode 1 starts the instance list with no app and returns 0 at once.
                            if (iOleMode == 1)
                            {
                                instanceList.Start();
                                return nResult;
                            }

                            // Other modes build an app from the arguments.
                            GCHandle ghDrawApp = GCHandle.Alloc(new CALSARIX.Draw.Editor.DrawApp(args), GCHandleType.Weak);
                            // A standalone app whose license is none of the five listed kinds
                            // makes Main return 777 and start nothing. Otherwise mode 0 starts the
                            // list with the app, and other values start it empty.
                            if ((((CALSARIX.Draw.Editor.DrawApp) ghDrawApp.Target).IsStandalone) &&
                                ((CALSARIX.Draw.Editor.DrawApp) ghDrawApp.Target).License != CALSARIX.Draw.Utils.LicenseKey.License.Concurrent &&
                                ((CALSARIX.Draw.Editor.DrawApp) ghDrawApp.Target).License != CALSARIX.Draw.Utils.LicenseKey.License.Draw3_D_View &&
                                ((CALSARIX.Draw.Editor.DrawApp) ghDrawApp.Target).License != CALSARIX.Draw.Utils.LicenseKey.License.Draw2D_View &&
                                ((CALSARIX.Draw.Editor.DrawApp) ghDrawApp.Target).License != CALSARIX.Draw.Utils.LicenseKey.License.DrawFree &&
                                ((CALSARIX.Draw.Editor.DrawApp) ghDrawApp.Target).License != CALSARIX.Draw.Utils.LicenseKey.License.Enterprise
                            )
                                nResult = 777;
                            else
                            {
                                if (iOleMode == 0)
                                    instanceList.Start(ghDrawApp);
                                else if (iOleMode == 1)
                                    instanceList.StartHiddenInstance((CALSARIX.Draw.Editor.DrawApp)ghDrawApp.Target);
                                else
                                    instanceList.Start();
                            }
                        }
            }
            catch (Exception e)
            {
                // The error box reports the GDI and USER handle counts, the message and the stack
                // trace, and Main returns 1.
                int gdiCount = GetGuiResources(System.Diagnostics.Process.GetCurrentProcess().Handle, 0);
                int userCount = GetGuiResources(System.Diagnostics.Process.GetCurrentProcess().Handle, 1);

                String msg = "Exception in CALSARIX Draw. GDI Handles: " + gdiCount + "; User handles " + userCount + "  ." + e.Message;
                String st = "Stack Trace: " + e.StackTrace;
                msg = msg + Environment.NewLine + st;
                System.Windows.Forms.MessageBox.Show(msg);
                nResult = 1;
            }

            return nResult;
        }

        /// <summary>
        /// These rules must match the print-mode test in Main; a process is single-process capable
        /// only if it is none of print, DDE or ixlarixmode.
        /// </summary>
        private static bool IsSingleProcessAvailable(string[] args)
        {
            // DDE and ixlarixmode only check the first argument, whatever the count, but print
            // mode needs exactly two. For example ["-handleDDE", "x"] gives false, while ["-p"]
            // gives true.
            bool bIxlarixMode = args.Length > 0 && String.Compare(args[0], "-ixlarixmode", true) == 0;
            bool bEMFWMFPrintMode = args.Length == 2 && (String.Compare(args[0], "-p", true) == 0 ||
                                                         String.Compare(args[0], "-print", true) == 0 ||
                                                         String.Compare(args[0], "-printpreview", true) == 0);
            bool bHandleDDE = args.Length > 0 && String.Compare(args[0], "-handleDDE", true) == 0;
            return !bIxlarixMode && !bEMFWMFPrintMode && !bHandleDDE;
        }

        private static bool GetSpeedStartRegKey()
        {
            // Defaults to "False" when unset. bool.Parse accepts only true or false, in any letter
            // case, and throws on other text.
            string reg = CALSARIX.Draw.Utils.DrawUtil.GetUserKey(_SpeedStartKey, false.ToString());
            return bool.Parse(reg);
        }

        private static void SetSpeedStartRegKey(bool value)
        {
            // Writes only when the setting is absent or empty, so a stored "True" stays even when
            // false is passed.
            string reg = CALSARIX.Draw.Utils.DrawUtil.GetUserKey(_SpeedStartKey);
            if (reg== null || reg.Length==0)
                    CALSARIX.Draw.Utils.DrawUtil.SetUserKey(_SpeedStartKey, value.ToString());
        }

        // Reads a structure file and returns it as SKC bytes.
        public byte[] LoadOLE_BytesFromFile([System.Runtime.InteropServices.In]
											[MarshalAs(UnmanagedType.BStr)] string file)
        {
            byte[] bs = null;
            try
            {
                // Replaces any earlier renderer. LoadOLE_EMFFromFile later returns this one's
                // metafile.
                rndr = new CALSARIX.Draw.Renderer.Renderer();
                int w = 1500;
                int h = 1500;
                // The renderer is sized to the first screen's working area. The 1500 by 1500
                // default is used only if that screen is null.
                Screen s = Screen.AllScreens[0];
                if (s != null)
                {
                    Rectangle r2 = s.WorkingArea;
                    w = r2.Width;
                    h = r2.Height;
                }
                rndr.Width = w;
                rndr.Height = h;
                rndr.Visible = false;

                int dataFormatHint = CALSARIX.Draw.Chemistry.IO.MoleculeIO.GetHint(file);
                // The flag is held while the file loads and the view fits the molecule's bounding
                // box. The file name is then assigned again, and the flag is cleared before
                // serializing.
                rndr.IsBitmapFromOLE = true;
                rndr.FileName = file;
                rndr.AdjustSizeToMoleculeBoundingBox();
                rndr.FileName = file;

                rndr.IsBitmapFromOLE = false;
                // Only SKC, molfile and CDX inputs give bytes; any other format returns null.
                // Errors show a message box and also return null.
                if (dataFormatHint == CALSARIX.Draw.Chemistry.IO.MoleculeIO.HINT_SKC ||
                    dataFormatHint == CALSARIX.Draw.Chemistry.IO.MoleculeIO.HINT_MOLFILE || 
                    dataFormatHint == CALSARIX.Draw.Chemistry.IO.MoleculeIO.HINT_CDX)
                    bs = CALSARIX.Draw.Chemistry.IO.SkcWriter.GenerateSkcByteArray(rndr.Molecule,defaultMolPrefs);
            } catch (Exception e)
            {
                System.Windows.Forms.MessageBox.Show(e.Message);
            }
            return bs;
        }

        // Converts an in-memory CDX byte array into SKC bytes.
        public byte[] Render([System.Runtime.InteropServices.In]
			[MarshalAs(UnmanagedType.SafeArray, SafeArraySubType=VarEnum.VT_UI1)] byte[] arCDData,
			 [System.Runtime.InteropServices.In]
			 [MarshalAs(UnmanagedType.I4)] int DataFormatHint)
        {
            byte[] bs = null;
            try{
                // Only hint 7 is handled, and its bytes are parsed as CDX. Any other hint, or an
                // error, returns null.
                if (DataFormatHint == 7)
                {
                    System.IO.MemoryStream cdxstream = new System.IO.MemoryStream(arCDData);
                    CALSARIX.Draw.Chemistry.Molecule mol = new CALSARIX.Draw.Chemistry.IO.MoleculeIO().ReadCDXMolecule(cdxstream);
                    bs= CALSARIX.Draw.Chemistry.IO.SkcWriter.GenerateSkcByteArray(mol,defaultMolPrefs);
                }
            }
            catch (Exception e)
            {
                System.Windows.Forms.MessageBox.Show(e.Message);
            }
            return bs;
        }

        // Takes SK data and creates an EMF.
        public byte[] LoadOLE_EMFFromData([System.Runtime.InteropServices.In]
			[MarshalAs(UnmanagedType.SafeArray, SafeArraySubType=VarEnum.VT_UI1)] byte[] arSKData)
        {
            byte[] bs = null;
            try
            {
                // Like LoadOLE_BytesFromFile, this replaces rndr with a hidden renderer sized to
                // the first screen.
                rndr = new CALSARIX.Draw.Renderer.Renderer();
                int w = 1500;
                int h = 1500;
                Screen myScreen = Screen.AllScreens[0];
                if (myScreen != null)
                {
                    Rectangle r2 = myScreen.WorkingArea;
                    w = r2.Width;
                    h = r2.Height;
                }

                rndr.Width = w;
                rndr.Height = h;
                rndr.Visible = false;
                rndr.IsBitmapFromOLE = true;
                // The SK bytes are parsed, the size fits the bounding box, and the bytes are
                // parsed again while the OLE flag is still set.
                rndr.Molecule = CALSARIX.Draw.Chemistry.IO.MoleculeIO.ReadSkc(arSKData);
                rndr.AdjustSizeToMoleculeBoundingBox();
                rndr.Molecule = CALSARIX.Draw.Chemistry.IO.MoleculeIO.ReadSkc(arSKData);
                rndr.IsBitmapFromOLE = false;

                // The renderer's metafile becomes EMF bytes. Errors show a message box and return
                // null.
                bs = CALSARIX.Draw.ClipboardAccess.Clipboard.GetEnghancedMetafileBytes(rndr.Metafile);

            } catch (Exception e)
            {
                System.Windows.Forms.MessageBox.Show(e.Message);
            }
            return bs;
        }

        // Returns the EMF of the last rendered structure (see above)
        public byte[] LoadOLE_EMFFromFile()
        {
            byte[] bs = null;
            // rndr stays null until one of the two renderer methods above has run. After that this
            // returns the metafile from whichever ran last.
            if (rndr != null)
            {
                try
                {
                    bs= CALSARIX.Draw.ClipboardAccess.Clipboard.GetEnghancedMetafileBytes(rndr.Metafile);
                }
                catch (Exception e)
                {
                    System.Windows.Forms.MessageBox.Show(e.Message);
                }
            }
            return bs;
        }

         /// <summary>
         /// The obsolete members keep the COM interface stable. IsClosingFromOLE always returns
         /// false, CloseFromOLE and the ParentHWND setter do nothing, and CloseInstance forwards to
         /// HandleOleClose.
         /// </summary>
         [Obsolete]
        public bool IsClosingFromOLE()
        {
            return false;
        }
        [Obsolete]
        public void CloseFromOLE()
        {
        }
        [Obsolete]
        public int ParentHWND
        {
            set {}
        }
        [Obsolete]
        public void CloseInstance(int parentHWND)
        {
            HandleOleClose();
        }
        /// <summary>
        /// Clears the window reference before asking the list to close the OLE instance tied to
        /// this object, so a later Load opens a fresh window.
        /// </summary>
        public void HandleOleClose()
        {
            // shutdown instance
            oleDrawApp = null;
            instanceList.CloseOLEInstance(this);
        }
        /// <summary>
        /// Drops the window reference without closing the window.
        /// </summary>
        public void ReleaseHook() 
        {
            if (oleDrawApp != null) 
            {
                oleDrawApp = null;
            }
        }
        /// <summary>
        /// Runs on the UI thread through invoker.Invoke. Both callers check first that oleDrawApp
        /// is not null.
        /// </summary>
        public void Activate13()
        {
            SetForegroundWindow(oleDrawApp.Handle.ToInt32());
        }

        public void LoadFromOLE(Object oCaller,
                                [System.Runtime.InteropServices.In]
			[MarshalAs(UnmanagedType.SafeArray, SafeArraySubType=VarEnum.VT_UI1)] byte[] arSKData,
                                [System.Runtime.InteropServices.In]
			[MarshalAs(UnmanagedType.SafeArray, SafeArraySubType=VarEnum.VT_UI1)] byte[] arCTData)
        {
            // While a window is already open for this object, a new load only brings that window
            // forward and ignores the new data.
            if (oleDrawApp != null) 
            {
                invoker.Invoke(new MethodInvoker(this.Activate13));
                return;
            }
           
            // MethodInvoker takes no arguments, so the data reaches OnOLELoad through these
            // fields.
            OLESKData = arSKData;
            OLECTData = arCTData;
            OLECaller = oCaller;

            // Waits at most 1000 times 100 ms, which is 100 seconds, for the invoker form to
            // exist.
            for (int i=0; invoker == null && i<1000; i++)
            {
                System.Threading.Thread.Sleep(100);
            }

            try{
                if (invoker.IsHandleCreated)
                {
                    // Invoke blocks until OnOLELoad finishes on the UI thread, so oleDrawApp is
                    // already set when it is checked next.
                    invoker.Invoke(new MethodInvoker(this.OnOLELoad));
                    // bring app to front
                    if (oleDrawApp != null)
                        oleDrawApp.BringToFront();
                }
            }
            catch (Exception e)
            {
                Console.WriteLine(e.StackTrace);
                System.Windows.Forms.MessageBox.Show(e.Message);
            }finally
            {
                // The handoff fields are cleared even after an error, so the next LoadFromOLE
                // starts empty.
                this.OLESKData = null;
                this.OLECTData = null;
                this.OLECaller = null;
            }
        }

        public void Load(Object oCaller, 
		[System.Runtime.InteropServices.In]
			[MarshalAs(UnmanagedType.SafeArray, SafeArraySubType=VarEnum.VT_UI1)] byte[] Data,
		[System.Runtime.InteropServices.In]
			[MarshalAs(UnmanagedType.I4)] int DataFormatHint)
        {
            if (oleDrawApp != null) 
            {
                invoker.Invoke(new MethodInvoker(this.Activate13));
                return;
            }
            OLECaller = oCaller;

            // Only hint 7 keeps the data, as CDX. Other hints leave OLECDData null, so OnOLELoad
            // finds nothing new from this call.
            OLECDData = (DataFormatHint == 7) ? Data : null;

            for (int i=0; invoker == null && i<1000; i++)
            {
                System.Threading.Thread.Sleep(100);
            }

            try{
                if (invoker.IsHandleCreated) 
                {
                    invoker.Invoke(new MethodInvoker(this.OnOLELoad));
                    // bring app to front
                    if (oleDrawApp != null)
                        oleDrawApp.BringToFront();
                }
            }
            catch (Exception e)
            {
                Console.WriteLine(e.StackTrace);
                System.Windows.Forms.MessageBox.Show(e.Message);
            }
        }

        private void OnOLELoad()
        {
            // Does nothing unless at least one handoff buffer holds data.
            if (OLECTData !=null || OLESKData !=null || OLECDData!=null) 
            {
                // The list size is taken before AddOLEInstance. Data loads only when the list grew
                // or the app is not standalone.
                int instanceListSize = instanceList.Size;
                DrawApp drawApp = null;
                // We should never come in here twice
                if (oleDrawApp != null) 
                {
                    oleDrawApp.Activate();
                    return;
                }

                drawApp = instanceList.AddOLEInstance(this);
                drawApp.Show();
                drawApp.BringToFront();
                drawApp.Activate();

                oleDrawApp = drawApp;
                if (instanceListSize != instanceList.Size || drawApp.IsStandalone == false)
                {
                    CALSARIX.Draw.Modules.Editor.EditorModule em = drawApp.GetModule(typeof (CALSARIX.Draw.Modules.Editor.EditorModule)) as CALSARIX.Draw.Modules.Editor.EditorModule;
                    if (em != null)
                    {
                        bool opened = false;
                        // Tries SK data, then CDX, then CT data. Each later try runs only if no
                        // earlier one opened.
                        if (OLESKData != null && OLESKData.Length > 0)
                        {
                            CALSARIX.Draw.Modules.Editor.Actions.LoadAction load =
                                    em.GetAction(typeof (CALSARIX.Draw.Modules.Editor.Actions.LoadAction)) as CALSARIX.Draw.Modules.Editor.Actions.LoadAction;
                            if (load != null)
                            {
                                opened = load.LoadSKfile(OLESKData);
                            }
                        }

                        if (!opened && OLECDData != null && OLECDData.Length>0)
                        {
                           CALSARIX.Draw.Modules.Editor.Actions.LoadAction load =
                                   em.GetAction(typeof (CALSARIX.Draw.Modules.Editor.Actions.LoadAction)) as CALSARIX.Draw.Modules.Editor.Actions.LoadAction;
                           if (load != null)
                           {
                               opened= load.LoadCDXFile(OLECDData);
                           }
                        }

                        if (!opened && OLECTData != null && OLECTData.Length > 0)
                        {
                            CALSARIX.Draw.Modules.Editor.Actions.LoadAction load =
                                    em.GetAction(typeof (CALSARIX.Draw.Modules.Editor.Actions.LoadAction)) as CALSARIX.Draw.Modules.Editor.Actions.LoadAction;
                            if (load != null)
                            {
                                // The buffered CT bytes become molfile text using
                                // DrawUtil.Encoding. This branch counts as opened whatever
                                // LoadMolfile does.
                                System.IO.MemoryStream memoryStream = new System.IO.MemoryStream(OLECTData);
                                string buffer = CALSARIX.Draw.ClipboardAccess.Clipboard.BufferedMolfileToMolfile(memoryStream, CALSARIX.Draw.Utils.DrawUtil.Encoding);
                                load.LoadMolfile(buffer);
                                opened = true;
                            }
                        }

                        // The editor module keeps the COM caller. Clearing the undo history keeps
                        // the loaded content from being an undoable step.
                        em.oCaller = OLECaller;
                        em.UndoManager.DiscardAllEdits();
                    }
                }
                // Cleared after a load attempt, whether or not an editor module was found.
                oleReady = false;
            }
        }

        /// <summary>
        /// Reads the class's own GUID attribute and registers the type as a class object for COM
        /// clients of this running process.
        /// </summary>
        private static void RegisterForCOMClients()
        {
            System.Runtime.InteropServices.GuidAttribute attribute =
                    (System.Runtime.InteropServices.GuidAttribute)Attribute.GetCustomAttribute(
							(System.Reflection.MemberInfo) typeof(DrawStandalone),
                            typeof(System.Runtime.InteropServices.GuidAttribute));

            Guid myGUID = new Guid(attribute.Value);
            RegistrationServices reg = new RegistrationServices();
            reg.RegisterTypeForComClients(typeof(DrawStandalone), ref myGUID);
        }

        /// <summary>
        /// Shared by the SKC serializers in LoadOLE_BytesFromFile and Render.
        /// </summary>
        private CALSARIX.Draw.Chemistry.IO.MoleculePrefs defaultMolPrefs= new CALSARIX.Draw.Chemistry.IO.MoleculePrefs();
        /// <summary>
        /// Handoff buffers and caller filled by Load or LoadFromOLE and read by OnOLELoad on the UI
        /// thread.
        /// </summary>
        private byte[] OLESKData = null;
        private byte[] OLECTData = null;
        private byte[] OLECDData = null;
        private object OLECaller = null;
        /// <summary>
        /// The editor window tied to this COM object. It stays non-null from OnOLELoad until
        /// HandleOleClose or ReleaseHook clears it.
        /// </summary>
        private CALSARIX.Draw.Editor.DrawApp oleDrawApp = null;
        /// <summary>
        /// The last offscreen renderer, replaced by each call to LoadOLE_BytesFromFile or
        /// LoadOLE_EMFFromData.
        /// </summary>
        private CALSARIX.Draw.Renderer.Renderer rndr;
    }
}
