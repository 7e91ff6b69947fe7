/*
 * Hosts the process entry point of the drawing editor and a COM-visible class that OLE containers
 * use to embed, render and edit chemical structures. Main may first run a one-time configuration
 * tool. It then decides from the command-line arguments whether to join a single running process,
 * print, register a licence key or start an editor, and it registers the class for COM clients.
 * The rendering methods build a hidden Renderer in rndr and return SKC bytes or enhanced-metafile
 * bytes. LoadFromOLE and Load store the incoming data in fields and marshal OnOLELoad onto the UI
 * thread through the static invoker form; OnOLELoad then opens an editor through an OleHelper
 * hook, which later reports the finished or cancelled edit back to the container by late-bound
 * calls.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Text;
using System.Windows.Forms;
using System.Xml.Serialization;
using CALSARIX.Draw.Chemistry;
using CALSARIX.Draw.Chemistry.IO;
using CALSARIX.Draw.ClipboardAccess;
using CALSARIX.Draw.Editor;
using CALSARIX.Draw.Modules.Editor;
using CALSARIX.Draw.Modules.Editor.Actions;
using CALSARIX.Draw.Rendering;
using CALSARIX.Draw.Renderer;
using CALSARIX.Draw.Renderer.Preferences;
using CALSARIX.Draw.Undo;
using CALSARIX.Draw.Utils;
using Microsoft.Win32;
using Clipboard = CALSARIX.Draw.ClipboardAccess.Clipboard;

namespace CALSARIX.Draw.DrawStandalone
{
	/// <summary>
	/// Standalone class is a simple ole implementation for a program like MSWORD
	/// </summary>
    [ComVisible(true)]
    [Guid("37EB7D95-3ABB-466c-B9D3-73CA89D74DBA")]
    [ClassInterface(ClassInterfaceType.AutoDispatch)]
    public class DrawStandalone
	{
        /// <summary>
        /// Set in Main when the first argument is -EMBEDDING in any case, and cleared at the end of
        /// OnOLELoad.
        /// </summary>
        private static bool oleReady=false;
        /// <summary>
        /// Single-process guard created in Main; when it reports that this process is not the first
        /// one, Main returns 0 at once.
        /// </summary>
        private static SingleDrawInstance _SingleDrawInstance;
        /// <summary>
        /// Shared by every DrawStandalone object and OleHelper hook; OnOLELoad compares its Size
        /// before and after InitDrawApp to tell whether a new editor window was added.
        /// </summary>
        private static DrawInstanceList instanceList = new DrawInstanceList();
		/// <summary>
		/// Hidden form whose handle Main forces into existence; COM calls marshal onto the UI
		/// thread through it, and LoadFromOLE and Load wait up to 1000 × 100 ms (100 seconds) for
		/// it to be assigned.
		/// </summary>
		private static Form invoker = null;
		/// <summary>
		/// The OLE data fields carry the bytes from LoadFromOLE or Load across the Invoke into
		/// OnOLELoad, because the delegate passes only the hook.
		/// </summary>
		private byte[] OLESKData=null;
		private byte[] OLECTData=null;
		private byte[] OLECDData=null;
		private byte[] OLEemfData=null;
		/// <summary>
		/// Last OleHelper created by LoadFromOLE or Load; while its Activate succeeds, a further
		/// load call only brings the existing window forward.
		/// </summary>
		private IDrawInstanceHook hook=null;

		//dll import for DIAGNOSTICS
		[DllImport("user32.dll")]
		static extern int GetGuiResources(IntPtr hProcess, int uiFlags);

        /// <summary>
        /// Takes the window handle as an int; OleHelper.ActivateImpl calls it with the editor
        /// window's handle.
        /// </summary>
        [DllImport("User32.dll")]
        private static extern int SetForegroundWindow(int hWnd);

        #region Constructors/Destructors
        /// <summary>
        /// Initializes a new instance of the <see cref="DrawStandalone"/> class.
        /// </summary>
        public DrawStandalone()
        {
        }
        #endregion

        #region Public Methods
        /// <summary>
        /// Passes the arguments of a later launch straight to the shared instanceList.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        public static void SecondDrawInstanceStarted(string[] args)
        {
            DrawStandalone.instanceList.Start(args);
        }
        #endregion

        #region Private Methods
        /// <summary>
        /// Replaced by each rendering call; LoadOLE_EMFFromFile returns the metafile of whichever
        /// renderer the last call left here.
        /// </summary>
        private CALSARIX.Draw.Renderer.Renderer rndr = null;
        /// <summary>
        /// Written into SKC output for molfile and CDX input, since those carry no display
        /// preferences of their own.
        /// </summary>
        private MoleculePrefs defaultMolPrefs = new MoleculePrefs();
        /// <summary>
        /// Editor window from the last OnOLELoad; ShowObjectInEditor, LoadFromOLE and Load bring it
        /// forward.
        /// </summary>
        private DrawApp oleDrawApp = null;
       
		/// <summary>
		/// The main entry point for the application.
		/// </summary>
		[STAThread]
		private static int Main(string[] args)
		{
		    // A failure in profiling or in the configuration step is only written to the console,
		    // and startup continues.
		    try
		    {
		        // enable the profile optimization for the process
		        StartProfile();

                #region upgraded by ClickOnce
                // The configuration tool runs only when the marker file and the tool executable
                // both exist in the current directory and the trimmed marker text is not exactly
                // "configured". For example, the text "reconfigure" runs the tool and then writes
                // "configured" whatever the tool returns.
                FileInfo doneFile = new FileInfo("ClickOnceConfigured.txt");
                if (doneFile.Exists)
                {
                    FileInfo toolFile = new FileInfo("SeltezoDrawConfigTool.exe");
                    if (toolFile.Exists)
                    {
                        string op = null;
                        try
                        {
                            // A read failure leaves op null, which counts as not configured, so
                            // the tool still runs.
                            using (StreamReader doneFileReader = new StreamReader("ClickOnceConfigured.txt"))
                            {
                                op = doneFileReader.ReadToEnd().Trim();
                            }
                        }
                        catch (Exception)
                        {
                        }
                        if (!"configured".Equals(op))
                        {
                            // The tool is loaded into this process, and its non-public static Main
                            // is invoked by reflection with an empty argument array; its return
                            // value is cast to int.
                            Assembly toolAsm = Assembly.LoadFile(toolFile.FullName);
                            if (toolAsm != null)
                            {
                                Type progType = toolAsm.GetType("SeltezoDrawConfigTool.Program");
                                if (progType != null)
                                {
                                    MethodInfo mainMethod = progType.GetMethod("Main", BindingFlags.NonPublic | BindingFlags.Static);
                                    if (mainMethod != null)
                                    {
                                        int res = (int)mainMethod.Invoke(null, new object[] { new string[] {} });
                                        // The marker becomes "configured" when the tool returns 0
                                        // or op was "reconfigure", so the tool is skipped next
                                        // time. Otherwise Main exits with the tool's result before
                                        // any UI starts; for example, an empty marker and a tool
                                        // result of 2 end the process with exit code 2.
                                        if (res == 0 || "reconfigure".Equals(op))
                                        {
                                            try
                                            {
                                                using (StreamWriter doneFileWriter = new StreamWriter("ClickOnceConfigured.txt"))
                                                {
                                                    doneFileWriter.Write("configured");
                                                }
                                            }
                                            catch (Exception)
                                            {
                                            }
                                        }
                                        else
                                        {
                                            return res;
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
                #endregion
            }
            catch (Exception ex)
		    {
		        Console.WriteLine(ex);
            }

            // Initializes OLE on this STA thread before any form or COM registration; the returned
            // apartment state is not used further.
            System.Threading.ApartmentState initialOleApartmentState = Application.OleRequired();

			// printFile repeats the print test of IsSingleProcessAvailable: exactly two arguments,
			// with a first argument of -p, -print or -printpreview in any case.
			bool singleProcessAvailable = IsSingleProcessAvailable(args);
			bool printFile = (args.Length == 2 && 
				(string.Compare(args[0], "-p", true) == 0 || string.Compare(args[0], "-print", true) == 0 || 
				string.Compare(args[0], "-printpreview", true) == 0));

			// The single-process path is taken only when the arguments allow it and the instance
			// list is already in single-process mode.
			if (singleProcessAvailable && instanceList.IsSingleProcessMode)
            {
                _SingleDrawInstance = new SingleDrawInstance(args);
                if (!_SingleDrawInstance._First)
                {
                    return 0;
                }
            }
            else
            {
                // Print, ixlarixmode and handleDDE launches run as separate instances without a
                // tray icon.
                instanceList.IsSingleProcessMode = false; //avoid showing the system tray icon for this instance
                DrawApp.DrawSystemTrayIcon.Hide();
            }

			Application.EnableVisualStyles();

			invoker = new Form(); // used for cross thread operations
			IntPtr ignore = invoker.Handle; // needed to force handle creation 
      	 	int exitValue = 0;
			try 
			{
				// The DrawApp is reached only through app.Target in the licence check below.
				GCHandle app;
				// Print launches only construct a DrawApp with the arguments; the licence check
				// and the instance start below are skipped.
				if (printFile)
					app = GCHandle.Alloc(new DrawApp(args), GCHandleType.Weak);
				else if ((args.Length == 2) && (String.Compare(args[0], "-register", true) == 0))
				{
					// For -register, the second argument is the key; the dialog reports the result
					// of SetLicense, and the process exits with 0 without opening an editor.
					string key =  args[1];
					bool bIsLicenseOK = CALSARIX.Draw.Utils.LicenseKey.SetLicense(key);
					if(bIsLicenseOK)
					{
						MessageBox.Show("License key validated. Product registered");
					}
					else
					{
						MessageBox.Show("License key is not valid. Product not registered. \nYou may need to put the key in quotes so some characters of the key don't get stripped (like ^)");
					}

					return 0; //already closed that anyway so we can leave here
				}
				else
				{
					// The class factory is registered in every launch that reaches this branch,
					// embedded or not, so COM clients can create DrawStandalone in this process.
					RegisterForCOMClients();

					// When activate with Ole, the application will not be shown  
                    // System tray icon does not belong to Ole activated instance
                    if (args.Length > 0 &&  String.Compare(args[0], "-EMBEDDING", true) == 0)
						oleReady = true;

				    // LoadFromOLE is read only for embedded launches, as a value under the current
				    // user's software key; a missing key or value leaves 0. For example, a value
				    // of 1 calls instanceList.Start() without a DrawApp, and Main returns 0.
				    int loadFromOLE = 0;
                    if (oleReady)
                    {
                        RegistryKey softwareKey = Registry.CurrentUser.OpenSubKey("Software");
                        if (softwareKey != null)
                        {
                            RegistryKey companyKey = softwareKey.OpenSubKey("Seltezo Software Inc.");
                            if (companyKey != null)
                            {
                                RegistryKey settingsKey = companyKey.OpenSubKey("Seltezo Draw");
                                if (settingsKey != null)
                                {
                                    Object value = settingsKey.GetValue("LoadFromOLE");
                                    if (value != null)
                                    {
                                        // The value must be a DWORD; any other registry type
                                        // throws in the cast and ends in the error dialog below
                                        // with exit code 1.
                                        loadFromOLE = (int)value;
                                    }
                                }
                            }
                        }
                    }

                    if (loadFromOLE == 1)
                    {
                        instanceList.Start();
                        return exitValue;
                    }

                    app = GCHandle.Alloc(new DrawApp(args), GCHandleType.Weak);

					// Any listed licence, or a non-standalone app, starts the instance. Other
					// licences end with exit code 777.
					// (The list named Viewer, EnterpriseViewerOnly, Draw2d, None, Checked, Full, which LicenseKey lacks:
					// it now names the six editions DrawApp lets through.)
					if (!((DrawApp)app.Target).IsStandalone || 
						(((DrawApp)app.Target).License == CALSARIX.Draw.Utils.LicenseKey.License.DEMO || 
						((DrawApp)app.Target).License == CALSARIX.Draw.Utils.LicenseKey.License.DRAW_AC || 
						((DrawApp)app.Target).License == CALSARIX.Draw.Utils.LicenseKey.License.DRAW_SE || ((DrawApp)app.Target).License == CALSARIX.Draw.Utils.LicenseKey.License.DRAW_BST || 
						((DrawApp)app.Target).License == CALSARIX.Draw.Utils.LicenseKey.License.ValidTrial) ||
						((DrawApp)app.Target).License == CALSARIX.Draw.Utils.LicenseKey.License.DRAW_EE)
					{
					    // With loadFromOLE 0 the new DrawApp is handed to the instance list; any
					    // other value not handled above starts the list without it.
					    if (loadFromOLE == 0)
						    instanceList.Start(app);
					    else if (loadFromOLE == 1)
					        instanceList.StartHiddenInstance((DrawApp)app.Target);
					    else 
					        instanceList.Start();
					}
					else //cancel the app execution for unknown license
						exitValue =  777;
				}
			}
			catch( Exception ex)
			{
				// The dialog shows the process's GDI (flag 0) and USER (flag 1) handle counts
				// together with the exception message and stack trace; the exit code becomes 1.
				int gdiHandles = GetGuiResources(Process.GetCurrentProcess().Handle, 0);
				int userHandles = GetGuiResources(Process.GetCurrentProcess().Handle, 1);
				string fullException = ("Exception in CALSARIX Draw. GDI Handles: " + gdiHandles + "; User handles " + userHandles + "  ." + ex.Message );
				string stackStr = ("Stack Trace: " + ex.StackTrace );
                fullException += Environment.NewLine + stackStr;

                MessageBox.Show(fullException);
				exitValue = 1;
			}

			return exitValue;
		}

		/// <summary>
		/// Draw: quick startup - JIT compilation and preload.
		/// Root profile folder and default profile filename are set in code instead of registry.
		/// </summary>
		private static void StartProfile()
		{
			try
			{
				// ProfileOptimization records JIT activity in Startup.Profile under a folder in
				// the roaming application-data directory and uses it on later starts; if either
				// call throws, startup goes on without the profile.
				String rootDir = Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData);
                if (rootDir != null) rootDir += Path.DirectorySeparatorChar + "OBTAVIK" + Path.DirectorySeparatorChar + "OBTAVIK Draw" + Path.DirectorySeparatorChar;
                System.Runtime.ProfileOptimization.SetProfileRoot(rootDir);
				System.Runtime.ProfileOptimization.StartProfile("Startup.Profile");
			}
			catch
			{
				// ignored - just not the best performance probably
			}
		}

		/// <summary>
		/// Reads the Release value under the 32-bit LocalMachine view of the NDP v4 Full key; the
		/// result is true only when that value is at least 378675, and a missing value converts to
		/// 0 and gives false.
		/// </summary>
		private static bool CheckForDotNet45()
		{
			using (RegistryKey ndpKey = RegistryKey.OpenBaseKey(RegistryHive.LocalMachine,RegistryView.Registry32).OpenSubKey("SOFTWARE\\Microsoft\\NET Framework Setup\\NDP\\v4\\Full\\"))
			{
				var releaseKey = Convert.ToInt32(ndpKey.GetValue("Release"));
				if (releaseKey > 0)
				{
					if (releaseKey >= 378675)
					{
						return true;
					}
				}
				return false;
			}
		}

		private static bool IsSingleProcessAvailable(string[] args)
		{
			// Ixlarix, print and handleDDE launches are never single-process.
			bool fIxlarixMode = (args.Length > 0 && String.Compare(args[0], "-ixlarixmode", true) == 0);
			// Only args[0] is tested, in any case; the print test also needs exactly two
			// arguments, so "-p" alone still counts as single-process eligible.
			bool printFile = (args.Length == 2 && 
				(String.Compare(args[0], "-p", true) == 0 || String.Compare(args[0], "-print", true) == 0 || 
				String.Compare(args[0], "-printpreview", true) == 0));
			bool fLaunchFrommacro = (args.Length > 0 && String.Compare(args[0], "-handleDDE", true) == 0);
			return !(fIxlarixMode || printFile || fLaunchFrommacro);
		}

        #endregion

        #region IMolDrawOle Members (implication of OLE server interface)

        /// <summary>
        /// part of OLE or Isis InfoLogix
        /// </summary>
        /// <param name="file"></param>
        /// <returns></returns>
        public byte[] LoadOLE_BytesFromFile([In, MarshalAs(UnmanagedType.BStr)]String file)
        {
            // Returns SKC bytes for the file, or null for an unsupported format or after an error,
            // which is shown in a message box.
            Byte[] bytes=null;
            try
            {
                rndr = new CALSARIX.Draw.Renderer.Renderer();
                int width = 1500;
                int height = 1500;
                // The hidden renderer takes the working area of the first entry in
                // Screen.AllScreens, falling back to 1500 × 1500; the same sizing is repeated in
                // GetFormattedMol and in both EMF loaders.
                Screen mainScreen = Screen.AllScreens[0];
                if (mainScreen != null)
                {
                    Rectangle workingArea = mainScreen.WorkingArea;
                    width = workingArea.Width;
                    height = workingArea.Height;
                }
                rndr.Width = width;
                rndr.Height = height;
                rndr.Visible = false;

                // Only molfile, CDX and SKC hints produce bytes; any other hint leaves the result
                // null.
                int hint = MoleculeIO.GetHint(file);
			
                // FileName is assigned once with IsBitmapFromOLE set, around the bounding-box fit,
                // and again after the flag is cleared, so the renderer ends up holding the file in
                // its normal mode.
                rndr.IsBitmapFromOLE = true;

                rndr.FileName = file;
                rndr.AdjustSizeToMoleculeBoundingBox();

                rndr.FileName = file;
                rndr.IsBitmapFromOLE = false;

                // Molfile and CDX input are written with defaultMolPrefs.
                if (hint == MoleculeIO.HINT_MOLFILE || hint==MoleculeIO.HINT_CDX)
                {
                    bytes = SkcWriter.GenerateSkcByteArray(rndr.Molecule, defaultMolPrefs);
                }
                else if (hint == MoleculeIO.HINT_SKC)
                {
                    // For SKC input, the renderer's molecule preferences are also serialized to
                    // XML and embedded; a serialization failure leaves an empty string, and the
                    // bytes are still written.
                    String strChemDrawPreferences = String.Empty;
			
                    XmlSerializer xmlser = PreferenceConverter.GetXmlSerializer();
                    try
                    {
                        lock(xmlser)
                        { 
                            // The XML is written to memory and read back as text from position 0.
                            MemoryStream stream=new MemoryStream();
                            xmlser.Serialize(stream,rndr.Preferences.molPrefs); 
                            stream.Position=0;
                            StreamReader reader = new StreamReader(stream);
                            strChemDrawPreferences = reader.ReadToEnd();
                        }
                    }
                    catch {} 
                    bytes = SkcWriter.GenerateSkcByteArray(rndr.Molecule,rndr.Preferences.molPrefs,strChemDrawPreferences);
                }
            }
            catch(Exception e)
            {
                MessageBox.Show(e.Message);
            }
            return bytes;
        }

        [EditorBrowsableAttribute(EditorBrowsableState.Never)]
        public Byte[] Render([In, MarshalAs(UnmanagedType.SafeArray, SafeArraySubType=VarEnum.VT_UI1)] byte[] arCDData, [In, MarshalAs(UnmanagedType.I4)] int DataFormatHint)
        {
            // Hint 7 reads CDX bytes and hint 1 reads buffered molfile bytes; both return SKC
            // bytes written with defaultMolPrefs. Any other hint returns null, and an error is
            // shown in a dialog before null is returned.
            Byte[] bytes=null;
            try
            {
                if(DataFormatHint == 7)
                {
                    MemoryStream msCD = new MemoryStream(arCDData);
                    Molecule mol = new MoleculeIO().ReadCDXMolecule(msCD);
                    bytes = SkcWriter.GenerateSkcByteArray(mol,defaultMolPrefs);
                }
                else if(DataFormatHint == 1)
                {
                    MemoryStream msCT = new MemoryStream(arCDData);
                    String strMolfile = Clipboard.BufferedMolfileToMolfile(msCT, DrawUtil.Encoding); //to fix the utf8 problem
                    Molecule mol = new MoleculeIO().ReadMoleculeFromString(strMolfile);
    				
                    // This static flag is set here and in LoadOLE_EMFFromDataForI4XL and is never
                    // reset in this class, so it holds for every later call in the process.
                    DrawUtil.I4XLDonotPerceiveStereo = true;

                    // Sequences are scaled, centred and laid out through a temporary renderer with
                    // the sequence view turned off. Other molecules are fitted through
                    // GetFormattedMol.
                    if(mol.HasSequence())
                    {
                        DisplayPreferences prefs = new DisplayPreferences();
                        MoleculeRenderer renderer = new MoleculeRenderer();
                        // The bond length is scaled to the standard length before centring. The
                        // sequence view is off only while AddMolecule runs, and the laid-out
                        // molecule is taken back from the renderer before Reset and Clear.
                        mol.ScaleModeBondLengthTo(prefs.StandardBondLength);
                        mol.CenterSequence();
                        renderer.InitializeRenderers();
                        renderer.Type = Canvas.MainEditorType;
                        renderer.prefs = prefs;
                        renderer.prefs.TemporaryTurnOffSequenceView = true; 
                        if (mol != null) renderer.AddMolecule(mol);
                        renderer.prefs.TemporaryTurnOffSequenceView = false;
                        mol = renderer.Molecule;
                        renderer.Reset();
                        renderer.Clear();
                    }
                    else
                        mol = GetFormattedMol(mol);

                    bytes = SkcWriter.GenerateSkcByteArray(mol,defaultMolPrefs);
                }
            }
            catch(Exception e)
            {
                MessageBox.Show(e.Message,"OBTAVIK Draw", MessageBoxButtons.OK, MessageBoxIcon.Error);                
            }
            return bytes;
        }

        /// <summary>
        /// Fits the molecule in a new hidden renderer stored in rndr, with auto-size off and stereo
        /// perception disabled, and returns the renderer's molecule, which is not necessarily the
        /// instance passed in. Errors are shown in a dialog.
        /// </summary>
        private Molecule GetFormattedMol( Molecule mol )
        {
            try
            {
                rndr = new CALSARIX.Draw.Renderer.Renderer();
                int width = 1500;
                int height = 1500;
                Screen mainScreen = Screen.AllScreens[0];
                if (mainScreen != null)
                {
                    Rectangle workingArea = mainScreen.WorkingArea;
                    width = workingArea.Width;
                    height = workingArea.Height;
                }
                rndr.Width = width;
                rndr.Height = height;
                rndr.Visible = false;

                // Auto-size is saved, turned off during the fit and restored afterwards; the
                // molecule is assigned once under IsBitmapFromOLE and again after the fit.
                bool autoSize = rndr.AutoSizeStructure;
                rndr.AutoSizeStructure = false;
                rndr.IsBitmapFromOLE = true;
                if(mol != null)
                {
                    mol.MustPerceiveStereo = false;
                }
                rndr.Molecule = mol;
                rndr.AdjustSizeToMoleculeBoundingBox();
                rndr.Molecule = mol;
                rndr.IsBitmapFromOLE = false;
                rndr.AutoSizeStructure = autoSize;
            }
            catch(Exception e)
            {
                MessageBox.Show(e.Message,"OBTAVIK Draw", MessageBoxButtons.OK, MessageBoxIcon.Error);              
            }
            return rndr.Molecule;
        }

        [EditorBrowsableAttribute(EditorBrowsableState.Never)]
        public Byte[] LoadOLE_EMFFromData([In, MarshalAs(UnmanagedType.SafeArray, SafeArraySubType=VarEnum.VT_UI1)]byte[] arSKData)
        {
            // Turns SKC bytes into enhanced-metafile bytes; returns null after an error, which is
            // shown in a message box.
            Byte[] bytes=null;
            try
            {
                rndr = new CALSARIX.Draw.Renderer.Renderer();
                int width = 1500;
                int height = 1500;
                Screen mainScreen = Screen.AllScreens[0];
                if (mainScreen != null)
                {
                    Rectangle workingArea = mainScreen.WorkingArea;
                    width = workingArea.Width;
                    height = workingArea.Height;
                }
                rndr.Width = width;
                rndr.Height = height;
                rndr.Visible = false;

                bool autoSize=rndr.AutoSizeStructure;
                rndr.AutoSizeStructure=false;

                rndr.IsBitmapFromOLE = true;
                // ReadSkc also returns the preferences XML stored with the structure in gmpsData.
                rndr.Molecule = MoleculeIO.ReadSkc(arSKData,out string gmpsData);

                if (rndr.Molecule != null)
                {
                    // The meso check runs only when ReadSkc produced a molecule.
                    rndr.Molecule.CheckForMesoMolecule();
                }
				
                // Stored preferences are updated through Format.GeUpdatedPreferencesValues,
                // deserialized and copied onto the renderer before the fit, so the picture uses
                // the saved style; any failure here is ignored, and the renderer keeps its
                // defaults.
                if (!String.IsNullOrEmpty(gmpsData))
                {
                    try 
                    {
                        XmlSerializer xmlser = PreferenceConverter.GetXmlSerializer();
                        DisplayPreferences prefsFromMol = null;
						gmpsData = Format.GeUpdatedPreferencesValues(gmpsData);
                        MemoryStream stream= new MemoryStream(Encoding.UTF8.GetBytes(gmpsData));
                        prefsFromMol=(DisplayPreferences)xmlser.Deserialize(stream);
                        if (prefsFromMol != null) 
                        {
                            prefsFromMol.CopyTo(rndr.Preferences);
                        }
                    }
                    catch {}

                }
				
                rndr.AdjustSizeToMoleculeBoundingBox();
                rndr.IsBitmapFromOLE = false;
                rndr.AutoSizeStructure=autoSize;
                // rndr keeps this renderer, so a following LoadOLE_EMFFromFile returns the same
                // picture again.
                bytes = Clipboard.GetEnghancedMetafileBytes(rndr.Metafile); 
            } 
            catch(Exception e)
            {
                MessageBox.Show(e.Message);
            }
            return bytes;
        }

        [EditorBrowsableAttribute(EditorBrowsableState.Never)]
		public Byte[] LoadOLE_EMFFromDataForI4XL([In, MarshalAs(UnmanagedType.SafeArray, SafeArraySubType=VarEnum.VT_UI1)]byte[] arSKData)
		{
			// Follows the same steps as LoadOLE_EMFFromData, but also sets the static stereo flag
			// and clears MustPerceiveStereo on the loaded molecule.
			Byte[] bytes=null;
			try
			{
                rndr = new CALSARIX.Draw.Renderer.Renderer();
                int width = 1500;
		        int height = 1500;
		        Screen mainScreen = Screen.AllScreens[0];
                if (mainScreen != null)
                {
                    Rectangle workingArea = mainScreen.WorkingArea;
                    width = workingArea.Width;
                    height = workingArea.Height;
                }
                rndr.Width = width;
		        rndr.Height = height;
				rndr.Visible = false;
				
				// Must not perceive in Excel on reload, else it will show just 2D structure 
				DrawUtil.I4XLDonotPerceiveStereo = true; // Atom numbering problem from Excel

                bool autoSize=rndr.AutoSizeStructure;
                rndr.AutoSizeStructure=false;

                rndr.IsBitmapFromOLE = true;
                rndr.Molecule = new Molecule();
                rndr.Molecule.MustPerceiveStereo = false;
				
				rndr.Molecule=MoleculeIO.ReadSkc(arSKData,out string gmpsData);

                if (rndr.Molecule != null)
                {
                    rndr.Molecule.CheckForMesoMolecule();
                    // Set again on the molecule returned by ReadSkc.
                    rndr.Molecule.MustPerceiveStereo = false;
                }
				
                if (!String.IsNullOrEmpty(gmpsData))
                {
                    try 
                    {
                        XmlSerializer xmlser = PreferenceConverter.GetXmlSerializer();
                        DisplayPreferences prefsFromMol = null;
						gmpsData = Format.GeUpdatedPreferencesValues(gmpsData);
                        MemoryStream stream= new MemoryStream(Encoding.UTF8.GetBytes(gmpsData));
                        prefsFromMol=(DisplayPreferences)xmlser.Deserialize(stream);
                        if (prefsFromMol != null) 
                        {
                            prefsFromMol.CopyTo(rndr.Preferences);
                        }
                    }
                    catch {}
                }
				
                rndr.AdjustSizeToMoleculeBoundingBox();
                rndr.IsBitmapFromOLE = false;
                rndr.AutoSizeStructure=autoSize;
                bytes = Clipboard.GetEnghancedMetafileBytes(rndr.Metafile); 
			} 
			catch(Exception e)
			{
				MessageBox.Show(e.Message);
			}
			return bytes;
		}

        [EditorBrowsableAttribute(EditorBrowsableState.Never)]
        public Byte[] LoadOLE_EMFFromFile()
        {
            // Returns the metafile of the renderer left in rndr by the last rendering call on this
            // object, or null when none has run.
            Byte[] bytes=null;
            try
            {
                if (rndr != null)
                {
                    bytes = Clipboard.GetEnghancedMetafileBytes(rndr.Metafile);
                }
            }
            catch(Exception e)
            {
                MessageBox.Show(e.Message);
            }
            return bytes;
        }

        [EditorBrowsableAttribute(EditorBrowsableState.Never)]
        [Obsolete]
        public bool IsClosingFromOLE()
        {
            // Always returns false; together with CloseFromOLE and ParentHWND it has no effect.
            return false;
        }

        [EditorBrowsableAttribute(EditorBrowsableState.Never)]
        [Obsolete]
        public void CloseFromOLE()
        {
        }



        /// <summary>
        /// parent property to see the IDrawobject
        /// This method is left in just for COM Compatibility.
        /// </summary>
		[EditorBrowsableAttribute(EditorBrowsableState.Never)]
        [Obsolete]
        public int ParentHWND
        {
            set
            {

            }
        }

        [EditorBrowsableAttribute(EditorBrowsableState.Never)]
        [Obsolete]
        public void CloseInstance(int parentHWND)
        {
            // parentHWND is ignored; closing goes through the current hook.
            HandleOleClose();
        }

        [EditorBrowsableAttribute(EditorBrowsableState.Never)]
        public void HandleOleClose()
        {
            // Does nothing before the first load. Otherwise the hook drops its window reference,
            // so its Activate returns false from then on, and the next load creates a new window.
            if (hook != null) hook.Close();
        }

        public void ShowObjectInEditor(Object oCaller)
        { //called from OLE, after double click handled


            // oleDrawApp is set only by OnOLELoad, so this call does nothing before a load.
            if (oleDrawApp != null)
            {
                oleDrawApp.Show();             
                oleDrawApp.BringToForeground();                
                oleDrawApp.Activate();
            }
        }

        /// <summary>
        /// Loads the structure data passed in from the OLE container
        /// </summary>
        public void LoadFromOLE(Object oCaller, [In, MarshalAs(UnmanagedType.SafeArray, SafeArraySubType=VarEnum.VT_UI1)]byte[] arSKData, [In, MarshalAs(UnmanagedType.SafeArray, SafeArraySubType=VarEnum.VT_UI1)] byte[] arCTData, [In, MarshalAs(UnmanagedType.SafeArray, SafeArraySubType=VarEnum.VT_UI1)]byte[] aremfData)
        {
            // Activate returns true only while the hook still holds a window, so the data of a
            // second load for an already open editor is ignored.
            if (hook != null && hook.Activate())  //activating the window may be enough
                return;

            // These fields are read by OnOLELoad on the UI thread.
            OLESKData=arSKData;
            OLECTData=arCTData;
            OLEemfData=aremfData;


            // Polls at most 1000 times, 100 ms apart, and only while invoker is still unassigned.
            for (int i = 0; invoker == null && i < 1000; ++i)
                System.Threading.Thread.Sleep(100);

			try 
            {
                if (invoker.IsHandleCreated)
                {
                    // Invoke blocks until OnOLELoad has finished on the UI thread; hook is
                    // replaced with a new OleHelper in the same expression, even when OnOLELoad
                    // returns early.
                    invoker.Invoke(new OnOLELoadDelegate(this.OnOLELoad), new object[] {hook = new OleHelper(oCaller)});

                    if (oleDrawApp != null)
                    {
                        oleDrawApp.BringToForeground(); //the form has been activated already in OnOLEload
                        EditorModule edMod = oleDrawApp.GetModule(typeof(EditorModule)) as EditorModule;
                        if (edMod != null)
                        {
                            // The size of the container's previous metafile picture is stored on
                            // the editor module as OldOleSize, but only when metafile data was
                            // passed in.
                            if (aremfData != null && aremfData.Length > 0)
                            {
                                Stream memoryStream = new MemoryStream(aremfData);
                                Metafile newMeta = new Metafile(memoryStream);
                                edMod.OldOleSize = newMeta.Size;
                            }
                        }
                    }
                }
			}
			catch (Exception e) 
            {
                Console.WriteLine(e.StackTrace);
				MessageBox.Show( e.Message );
			}
			finally 
            {
                // Clearing the data fields keeps a later Load, which sets only OLECDData, from
                // loading stale SKC or molfile data.
                OLESKData=null;
                OLECTData=null;
                OLEemfData=null;
            }
        }

		[EditorBrowsableAttribute(EditorBrowsableState.Never)]
		public void Load(Object oCaller, [In, MarshalAs(UnmanagedType.SafeArray, SafeArraySubType=VarEnum.VT_UI1)]byte[] Data, [In, MarshalAs(UnmanagedType.I4)] int DataFormatHint)
        {
            if (hook != null && hook.Activate())  //activating the window may be enough
                return;

			// Only hint 7 (CDX) is stored; any other hint clears OLECDData, and OnOLELoad then
			// returns without loading.
			switch(DataFormatHint)
			{
				case 7: //cdx chem draw exchange format
					OLECDData=Data;
					break;
				default:
					OLECDData=null;
					break;
			}

            // Waits at most 100 seconds for invoker, as in LoadFromOLE.
            for (int i = 0; invoker == null && i < 1000; ++i) 
                System.Threading.Thread.Sleep(100);

            try 
            {
                if (invoker.IsHandleCreated)
                {
                    // Runs OnOLELoad on the UI thread with a new hook, the same way LoadFromOLE
                    // does.
                    invoker.Invoke(new OnOLELoadDelegate(this.OnOLELoad), new object[] {hook = new OleHelper(oCaller)});

                    if (oleDrawApp != null)
                    {
                        oleDrawApp.BringToForeground(); //the for has been activated already in OnOLEload
                    }
                }
            }
            catch (Exception e) 
            {
                Console.WriteLine(e.StackTrace);
                MessageBox.Show( e.Message );
            }


		}
        #endregion

        #region EventHandlers

        /// <summary>
        /// Links one editor window to the container object in oCaller. InitDrawApp creates or
        /// reuses the window. OnEditingFinished and OnEditingCanceled call the container by late
        /// binding and then release it, after which they return false.
        /// </summary>
        internal class OleHelper : IDrawInstanceHook
		{
			internal Object oCaller=null;
            private DrawApp oleDrawApp = null;

			internal OleHelper(Object oCaller)
				: base()
			{
				this.oCaller = oCaller;
			} 

			//Called on UI thread
            public DrawApp InitDrawApp()
            {
                // A second call on the same helper activates the existing window instead of adding
                // an instance.
                if (oleDrawApp != null)
                {
                    oleDrawApp.Activate();
                    return oleDrawApp;
                }

                oleDrawApp = instanceList.AddOLEInstance(this);

                return oleDrawApp;
            }

            //Called also on none-UI thread
            private void ActivateImpl()
            {
                // Passes the window handle as an int to the user32 SetForegroundWindow.
                DrawStandalone.SetForegroundWindow(oleDrawApp.Handle.ToInt32());
            }

            public bool Activate()
            {
                if (oleDrawApp == null) return false;

                // Calls from other threads are marshalled through invoker, so the window handle is
                // read on the UI thread. The result is true once a window exists, whatever
                // SetForegroundWindow returns.
                if (DrawStandalone.invoker.InvokeRequired)
                {
                     DrawStandalone.invoker.Invoke( new MethodInvoker(ActivateImpl));
                }
                else
                {
                    ActivateImpl();
                }

                return true;
            }

            public void Close()
            {
                // The window reference is dropped before the instance list is asked to close the
                // OLE instance.
                ReleaseHook();
                instanceList.CloseOLEInstance(this);
            }

            public void ReleaseHook()
            {
                if (oleDrawApp != null)
                {
                    oleDrawApp = null; 
                }
            }
			
			/// <summary>
			/// Calls ReleaseClipboardContainer on the container and releases the COM object; the
			/// result is true only when both succeed. On an exception the error is written to the
			/// console, and oCaller stays set.
			/// </summary>
			public bool OnEditingCanceled()
			{
				if (oCaller != null)
				{
					try 
					{
						oCaller.GetType().InvokeMember("ReleaseClipboardContainer",
							BindingFlags.InvokeMethod, null, oCaller, null);

						Marshal.ReleaseComObject(oCaller); 
                        oCaller = null;

                        return true;
					}
					catch (Exception e)
					{
                        Console.WriteLine(e.Message + "\n" + e.StackTrace);
					}
				}
                return false;
			}

            /// <summary>
            /// parms are passed to the container's UpdateEmbeddedObject before the container is
            /// released. On failure the error is logged through Log.Error, false is returned and
            /// oCaller stays set.
            /// </summary>
            public bool OnEditingFinished(Object [] parms)
            {
                if (oCaller != null)
                {
                    try 
                    {
                        oCaller.GetType().InvokeMember("UpdateEmbeddedObject",
                            BindingFlags.InvokeMethod, null, oCaller, parms);

                        oCaller.GetType().InvokeMember("ReleaseClipboardContainer",
                            BindingFlags.InvokeMethod, null, oCaller, null);

                        Marshal.ReleaseComObject(oCaller); 
                        oCaller = null;

                        return true;
                    }
                    catch (Exception e)
                    {
                        Log.Error(e, "OnEditingFinished");
                    }
                }
                return false;
            }

            /// <summary>
            /// Reads the container's boolean CalledFromPowerpoint property; the result is false
            /// with no caller or on any failure, including a non-boolean value.
            /// </summary>
            public bool CalledFromPowerpoint()
            {
                if (oCaller != null)
                {
                    try 
                    {
                        Type callerType = oCaller.GetType();
                        return (bool) callerType.InvokeMember("CalledFromPowerpoint",
                            BindingFlags.GetProperty, null, oCaller, new object[] {});
                    }
                    catch (Exception e)
                    {
                        Console.WriteLine(e.Message + "\n" + e.StackTrace);
                    }
                }
                return false;
            }
		}
        #endregion



		/// <summary>
		/// Matches OnOLELoad so it can be passed to Control.Invoke with the hook as its only
		/// argument.
		/// </summary>
		delegate void OnOLELoadDelegate( IDrawInstanceHook hook);

        private static void RegisterForCOMClients() 
        {
            // note: we use a GuidAttribute because CLR Reflection can not get a value on a Guid
            object[] customAttributes = typeof(DrawStandalone).GetCustomAttributes(typeof(GuidAttribute), false);

            // Takes the class id from the type's own GuidAttribute and registers a class factory
            // for DrawStandalone, so COM activation of that class is served by this running
            // process.
            GuidAttribute attribute = (GuidAttribute)customAttributes[0];
            
            Guid classGuid = new Guid(attribute.Value); 

            RegistrationServices regSvc = new RegistrationServices();
            try { regSvc.RegisterTypeForComClients(typeof(DrawStandalone), ref classGuid); }
            catch (NotImplementedException) { } // Mono has no COM: there are no COM clients to serve
        }

		/// <summary>
		/// Returns at once when no data is stored, leaving oleReady unchanged.
		/// </summary>
		void OnOLELoad(IDrawInstanceHook hook) 
		{
			if (OLECTData == null &&
				OLESKData == null &&
				(OLECDData == null))
				return;


			// The count is taken before InitDrawApp. For example, a Size of 2 that becomes 3 marks
			// a new window and loads the data; for a standalone app, a reused window leaves 2, and
			// nothing is loaded.
			int closingCount=instanceList.Size; //have to get the count now

            // Runs on the UI thread, since OnOLELoad is reached only through invoker.Invoke.
            DrawApp app = hook.InitDrawApp();
            app.Show(); //oleDrawApp - form should be visible before starting to load not after !!!

            app.BringToForeground();
            app.Activate();

            oleDrawApp = app; //save diff reference to oleDrawApp
       
            if (closingCount != instanceList.Size || !app.IsStandalone)  // in case of user close Draw,instance needs to be shut down
			{			 
                EditorModule edMod = app.GetModule(typeof(EditorModule)) as EditorModule;

				if (edMod != null)
				{
					// Formats are tried in order SKC, CDX, molfile, each only when the previous
					// one did not succeed and its data is not empty. The molfile counts as a
					// success once LoadMolfile returns. For example, a failed SKC load with
					// molfile data present loads the molfile.
					bool succeeded = false;
                    if (OLESKData != null && OLESKData.Length > 0)
                    {
                        LoadAction act = edMod.GetAction(typeof(LoadAction)) as LoadAction;
                        if (act != null)
                            succeeded = act.LoadSKCFile(OLESKData);
                    }
                    if (!succeeded && OLECDData != null && OLECDData.Length > 0)
                    {
                        LoadAction act = edMod.GetAction(typeof(LoadAction)) as LoadAction;
                        if (act != null)
                            succeeded = act.LoadCDXFile(OLECDData);
                    }
                    if (!succeeded && OLECTData != null && OLECTData.Length > 0 )
					{
                        LoadAction act = edMod.GetAction(typeof(LoadAction)) as LoadAction;
                        if (act != null)
                        {
                            MemoryStream msCT=new MemoryStream(OLECTData);
							String strMolfile = Clipboard.BufferedMolfileToMolfile(msCT, DrawUtil.Encoding); //to fix the utf8 problem
                            act.LoadMolfile(strMolfile);
                            succeeded = true;
                        }
					}
	
                    // The view is zoomed as after File > Open, so the structure is in view.
                    edMod.AdjustZoomToDefault();
                    // The undo history is discarded so Undo cannot take the editor back to an
                    // empty canvas.
                    edMod.UndoManager.DiscardAllEdits();

                    app.BringToForeground(); //Otherwise focus is lost, and keyboard is not useable
                    app.Activate();
				}
			}

			// Cleared after every load that gets past the empty-data check.
			oleReady = false;
		}
    }
}
