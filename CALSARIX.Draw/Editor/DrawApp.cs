/*
 * DrawApp is the editor's main window: each constructor first settles on an XML configuration
 * document (a command-line switch or file, an install-folder file, a caller's stream, or an
 * embedded resource) and then calls InitBlock. InitBlock turns that document into a widget tree,
 * creates the modules it names through reflection in Init, loads display preferences and shows the
 * window while a per-user named mutex keeps startup serialized. Most other members reach the
 * editor through GetModule(typeof(EditorModule)), so they need Init to have created that module.
 * Closing runs through DrawApp_FormClosing and the Dispose override, which read forceQuit and
 * _CloseReason to choose between prompting, hiding the window for reuse and really disposing the
 * modules. The popup members gather menu items into per-object submenus, and DisplayPopup attaches
 * those submenus and places the menu and the formatting toolbar on screen.
 */
using System;
using System.Reflection;
using System.IO;
using System.Runtime.InteropServices;
using System.Text; 
using System.Xml;
using System.Xml.Serialization;
using System.Windows.Forms;
using System.Collections;
using System.ComponentModel;
using System.Diagnostics;
using System.Threading;
using System.Drawing;
using System.Drawing.Printing;
using System.Security.Principal;

using CALSARIX.Draw.Editor.Properties;
using CALSARIX.Draw.Renderer;
using CALSARIX.Draw.Renderer.Preferences;
using CALSARIX.Draw.Rendering;
using CALSARIX.Draw.Chemistry;
using CALSARIX.Draw.Chemistry.IO;
using CALSARIX.Draw.Interfaces;
using CALSARIX.Draw.Modules;
using CALSARIX.Draw.Modules.Editor;
using CALSARIX.Draw.Modules.Editor.Actions;
using CALSARIX.Draw.Modules.Editor.Dialogs;
using CALSARIX.Draw.Modules.Editor.Tools;
using CALSARIX.Draw.Nodes;
using CALSARIX.Draw.Utils;
using CALSARIX.Draw.Gui;
using CALSARIX.Draw.Editor.Facade;
using CALSARIX.Draw.Renditor;
using License = CALSARIX.Draw.Utils.LicenseKey.License;

namespace CALSARIX.Draw.Editor
{
	/// <summary>
	/// The attribute hides the type from editor IntelliSense listings; at runtime the form also
	/// serves as the integrator object that Init passes to every module's InitModule.
	/// </summary>
	[System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
	public class DrawApp : Form, IIntegrator, IApp, IPopupMenu
	{
		/// <summary>
		/// Filled from the root widget's "name" attribute in Init; until then it is empty, so
		/// message boxes shown before Init carry no caption.
		/// </summary>
		private string applicationName = string.Empty;
		/// <summary>
		/// Copied into every GiveFeedbackEventArgs during drag and drop, so setting it false lets
		/// drag code supply its own cursors.
		/// </summary>
		private bool useDefaultCursors = true;
		/// <summary>
		/// Only the string[] constructor replaces this initial value, through DrawUtil.GetLicense
		/// and, after the trial dialog, LicenseKey.GetLicense; the other constructors test it while
		/// it still holds License.Empty.
		/// </summary>
		private License license = License.Empty;

		/// <summary>
		/// Suffixes that mark an argument as a structure file; EndsWithExt matches them
		/// case-sensitively, so callers must lower-case the argument first if they want "A.MOL" to
		/// count.
		/// </summary>
		private static string[] exts = new string[] { ".mol", ".rxn", ".smi", ".iupac", ".cdx", ".skc", ".sd", ".sdf" };

        /// <summary>
        /// Used by StartClone to queue itself on the UI thread with BeginInvoke when called from
        /// another thread.
        /// </summary>
        internal delegate void StartCloneDelegate(string[] args);

        /// <summary>
        /// Found once by EnableWindowMenu and cached, so the menu text is searched only while this
        /// is still null.
        /// </summary>
        private MenuItem WindowMenu;

		private System.ComponentModel.Container components;
		/// <summary>
		/// Consumed once by InitBlock, which builds the widget tree from it; AnalyzeArgs and the
		/// string[] constructor only fill it while it is still null, so the first source that
		/// succeeds wins.
		/// </summary>
		private System.Xml.XmlDocument configDOM;
		/// <summary>
		/// Non-null when the editor is hosted by a renditor: IsStandalone is then false and
		/// DrawApp_FormClosing cancels every close that is not forced.
		/// </summary>
		private CALSARIX.Draw.Interfaces.IRenditor renditor;
		/// <summary>
		/// Makes the splash-owner, Activate and splash-close block in InitBlock run at most once
		/// per window.
		/// </summary>
		private bool m_bLayoutCalled;

		#region Init and Finalization
		/// <summary>
		/// A splash screen is shown only for a window without a renditor.
		/// </summary>
		private void InitBlock()
		{
			InitBlock( renditor == null );
		}
		
		/// <summary>
		/// Add-ins are always merged on this path.
		/// </summary>
		private void InitBlock( bool ShowSplashScreen )
		{
			InitBlock( ShowSplashScreen, true );
		}

		/// <summary>
		/// No licence has been read yet here, so the choice between the two embedded resources uses
		/// the field's initial value.
		/// </summary>
		public DrawApp()
		{
			if( license == License.IXLARIX )
				configDOM = GetDefaultXMLConfig( defaultixlarixxml ); 
			else
				configDOM = GetDefaultXMLConfig( defaultxml );
			InitBlock();
		}

		/// <summary>
		/// The argument is not read: this always uses the built-in default config, shows no splash,
		/// merges add-ins and leaves the FormClosing handler uninstalled.
		/// </summary>
		public DrawApp(bool ShowSplashscreen)
		{
			configDOM = GetDefaultXMLConfig( defaultxml );
			InitBlock( false, true, false );
		}

        public DrawApp(DrawApp drawapp)
            : this(drawapp, (DrawInstanceList)null) { }

        /// <summary>
        /// Builds an extra window that shares the other window's configuration document object
        /// rather than parsing it again; it shows a splash, does not merge add-ins, and installs
        /// the FormClosing handler.
        /// </summary>
        public DrawApp(DrawApp drawapp, DrawInstanceList l)
        {
            if (l != null)
            {
                drawInstanceList = l;

                if (drawInstanceList != null) {
                    // The list's memory collector starts only when a list is passed in; with a
                    // null list drawInstanceList stays null and CloseAllForms treats the window as
                    // a single instance.
                    drawInstanceList.StartMemoryCollector();
                }
            }
            configDOM = drawapp.configDOM;
			InitBlock(true, false);
		}    

        /// <summary>
        /// Requires drawInstanceList to be set; the list creates the new window from this one.
        /// </summary>
        public DrawApp AddWindow() 
        {
            return drawInstanceList.AddInstance(this);
        }


		protected override void OnGiveFeedback( GiveFeedbackEventArgs gfbevent )
		{
			gfbevent.UseDefaultCursors = useDefaultCursors;
			base.OnGiveFeedback(gfbevent);
		}

		#endregion Init
        
		#region IApp
		public string ApplicationName
		{
			get { return applicationName; }
		}
		#endregion

		/// <summary>
		/// With no renditor the install-folder step of the target constructor is skipped, so the
		/// stream is used, or the embedded resource when the stream is null, and a splash is shown.
		/// </summary>
		public DrawApp( System.IO.Stream s )
			: this(null, s)
		{}

		/// <summary>
		/// return license object
		/// </summary>
		public License License
		{
			get { return license; }
		}

		/// <summary>
		/// Exit the application
		/// </summary>
		public void AppExit()
		{
		    // Any exception, for example from a form already disposed, is swallowed so AppExit can
		    // be called more than once.
		    try
		    {
		        // The tray icon is static and shared by every window, so hiding it here removes it
		        // for all of them.
		        DrawSystemTrayIcon.Hide();
		        // Disposed before Application.Exit: under Mono, Exit holds its forms lock while it disposes
		        // each form, and Dispose waits for finalizers, which need that lock to finalize a form never
		        // disposed (Mono's file dialogs leave theirs to the finalizer).
		        Dispose();
		        Application.Exit();
		    }
		    catch (Exception)
		    {
		        //DrawApp has been released already.
		    }
		   
		}

  		/// <summary>
  		/// Command-line entry point: it reads the licence, parses arguments, may only print or
  		/// preview and return without building a window, enforces licence rules when standalone,
  		/// then settles the config and builds the window with InitBlock.
  		/// </summary>
  		public DrawApp( string[] args )
		{
   
			try
			{
				// GetLicense can fail in its type initializer; a FileNotFoundException inside it
				// ends the start-up, anything else is rethrown.
				license = DrawUtil.GetLicense();
			}
			catch (TypeInitializationException vjefe) 
			{
				if(vjefe.InnerException != null && 
                   vjefe.InnerException is FileNotFoundException) 
				{
                    // The message appears only when the missing file is the named library, but the
                    // form is disposed and the application asked to exit for any missing file.
                    if( ((FileNotFoundException)vjefe.InnerException).FileName == "vjslib" ) 
                        MessageBox.Show( ResourceFormatter.GetString( "Missing_VJSharp" ), 
                            ResourceFormatter.GetString( "Missing_VJSharp_Title" ) );
								
					base.Dispose();
					Application.Exit();
					return;
				} 
				else 
				{
					throw vjefe;
				}
			}

			bool print=false, printpreview=false;

			// Cleared before parsing because AnalyzeArgs keeps only the first structure file and
			// stores a script only into these fields.
			datafilename=facadescript=null;
			AnalyzeArgs(args, out print, out printpreview);

			// Printing builds no window: the PrintPage handler reads datafilename and renders it,
			// and the constructor returns. Without a structure file the print switch is ignored
			// and start-up continues normally.
			if (print) 
			{
				if (datafilename != null) 
				{
					PrintDocument pd = new PrintDocument();
					pd.DocumentName = "Velnorio Draw";
					pd.PrintPage += new PrintPageEventHandler(doc_PrintPage);
					pd.Print();
					return;
				}
			}

			// Same as printing but shown modally in a preview dialog; the constructor returns once
			// the dialog is closed.
			if (printpreview) 
			{
				if (datafilename != null) 
				{
					PrintPreviewDialog previewDlg = new PrintPreviewDialog();
					PrintDocument pd = new PrintDocument();
					pd.DocumentName = "Velnorio Draw";
					pd.PrintPage += new PrintPageEventHandler(doc_PrintPage);
					previewDlg.Document = pd;
					previewDlg.ShowDialog();
					return;
				}
			}
			
			// If sketcher is standalone, display error message as appropriate
			
			bool draw_exit = false;
			
			// In this constructor renditor is always null, so IsStandalone depends only on the
			// -Embedding switch parsed above.
			if (IsStandalone) 
			{
				// For a trial licence, Cancel ends start-up, OK re-reads the licence so the UI
				// reflects any new key, and any other result continues with the trial licence.
				if (license == License.ValidTrial) 
				{
					TrialDialog trialInfoWindow = new TrialDialog();
					
					DialogResult exitOption = trialInfoWindow.ShowDialog();
					// Cleared once the dialog has been shown here, whatever the user chose.
					EditorModule.CanShowTrialDialog = false;
					
					if (exitOption == DialogResult.Cancel) 
					{
						draw_exit = true;
					} 
					else if (exitOption == DialogResult.OK) 
					{
						// need to update license and reflect it on UI
						license = LicenseKey.GetLicense();
					}
					
				} 
				else if (license == License.Empty || license == License.ExpiredTrial) // both are no licence
				{
					// draw_exit only skips the rest of the constructor, so no config is loaded and
					// InitBlock never runs for this form.
					draw_exit = true;
					MessageBox.Show(ResourceFormatter.GetString("Bad_or_No_License_Msg"),
						ResourceFormatter.GetString("No_Lic_Title"),
						MessageBoxButtons.OK,
						MessageBoxIcon.Error);
				}
				else if ( license == License.DRAW_EMBED )
				{
					draw_exit = true;
					MessageBox.Show(ResourceFormatter.GetString("Bad_or_No_License_Msg"),
						ResourceFormatter.GetString("Embed_Lic_Title"),
						MessageBoxButtons.OK,
						MessageBoxIcon.Error);
				}
			} else {
                if (drawInstanceList != null) {
                    drawInstanceList.IsSingleProcessMode = false;
                }
            }
								
			// If check-out was successful or not required, complete initialization
			if (!draw_exit) 
			{
				// An install-folder config is read only under DEMO or DRAW_EE, only when no
				// command-line switch already set one, and any failure beyond the ones
				// GetXMLConfigFromFile reports itself is only logged.
				if ( license != License.IXLARIX )
				{
					// Begin complete GetConfig logic
					string configFile = DrawUtil.GetInstallDirectoryFileOrFolder( defaultxml );
				
					if (configDOM == null && File.Exists( configFile )) 
					{
						if ( license == License.DEMO || license == License.DRAW_EE )
						{
							try 
							{
								configDOM = GetXMLConfigFromFile( configFile );
							} 
							catch(System.Exception E)
							{
								Log.Error(E,"Could not load " + configFile);
							}
						}
					} 
				}
				// The embedded resource is the last fallback, so a window can start with no config
				// file on disk.
				if (configDOM == null)
				{
					if (license == License.IXLARIX)
						configDOM = GetDefaultXMLConfig( defaultixlarixxml ); 
					else
						configDOM = GetDefaultXMLConfig( defaultxml );
				}
				// An OLE start from a file ("fromole") builds the window without a splash; every
				// other path lets InitBlock decide from the renditor, which is null here, so a
				// splash is shown.
				if (embeddedFromFile)
					InitBlock(false);
				else
				{
				    InitBlock(); // init, load, and show window
				}
				
			}
		}

		/// <summary>
		/// Plain EndsWith on each suffix; for example "c:\x\a.sdf" matches and "a.SDF" does not.
		/// </summary>
		private static bool EndsWithExt(String s)
		{
		
			for ( int i = 0, n = exts.Length; i < n; i++ )
			{
			  if ( s.EndsWith( exts[i] ) )
					return true;
			}

			return false;
		}


		/// <summary>
		/// Arguments are matched without case. The first structure file wins; config switches apply
		/// only while no config is loaded and never under the Ixlarix licence. A print switch
		/// without a structure file is ignored by the caller.
		/// </summary>
		private void AnalyzeArgs( string[] args, out bool print, out bool printpreview)
		{
     
			// Both outputs are set before the early return, so callers always get false for an
			// empty or null list.
			print = false;
			printpreview = false;

			if (args == null || args.Length == 0)
				return;
			
			for (int i = 0; i < args.Length; i++)
			{
				string arg = args[i];
				// The lower-cased copy is used only for matching; the original text is kept for
				// file paths, except for the script path, which is stored lower-cased.
				string k = arg.ToLower();

				// ignore Config file params if license is Ixlarix
                if ( license != License.IXLARIX )
                {
				    // A config switch sets configDOM only if nothing loaded one earlier, so of
				    // "-isismode -ixlarixmode" only the first applies. Matching here does not skip
				    // the chain below, so such an argument, or an .xml path, is also printed there
				    // as an invalid parameter.
				    if ((configDOM == null) && k.Equals("-ixlarixmode"))
					    configDOM = GetDefaultXMLConfig( defaultixlarixxml ); 
				    else if ((configDOM == null) && k.Equals("-isismode"))
					    configDOM = GetDefaultXMLConfig( defaultxml ); 
				    else if (configDOM == null && k.EndsWith(".xml"))
				    {
    	                // A config file named on the command line is honoured only for DEMO or
    	                // DRAW_EE licences; GetXMLConfigFromFile may still return null after
    	                // reporting the problem.
    	                if ( license == License.DEMO || license == License.DRAW_EE )
		    			    configDOM = GetXMLConfigFromFile( arg ); 
				    }
                }
                                
				// Only the first structure file is kept: for "a.mol b.mol" the second fails this
				// test, matches nothing below and is printed as invalid.
				if (datafilename == null && EndsWithExt(k))
					datafilename = arg;
				else if (arg.ToUpper().Equals("-EMBEDDING"))
					isEmbedding = true;
				else if (k.Equals("fromole"))
					embeddedFromFile = true;
				else if (k.Equals("-p") || k.Equals("-print"))
					print = true;
				else if(k.EndsWith(".facadescript"))
					facadescript=k;
				else if (k.Equals("-printpreview"))
					printpreview = true;
				else 
					Console.WriteLine("invalid parameter " + arg);
			}
		}

		/// <summary>
		/// Each page event re-reads datafilename and draws it across the whole page bounds from the
		/// top-left corner; HasMorePages is never set, so one page is printed, and an unreadable
		/// file gives a blank page.
		/// </summary>
		public void doc_PrintPage(object sender, PrintPageEventArgs e) 
		{
			int fmt=1;
			MoleculeIO mio=new MoleculeIO();
			Molecule m=mio.ReadMolecule(datafilename,out fmt);
			if (m != null) 
			{
				CALSARIX.Draw.HeadlessRenderer.HeadlessRenderer r = new CALSARIX.Draw.HeadlessRenderer.HeadlessRenderer();
				r.ParentComponent = this;
				r.AutoSizeStructure = false;
				r.Type = CALSARIX.Draw.Renderer.RendererType.WIN32; // this has no meaning for printing, but z<0 order causes problems if SMART is used.
				// PageBounds covers the full sheet, margins included, so the drawing is not kept
				// inside the printer margins.
				System.Drawing.Size size = new System.Drawing.Size(e.PageBounds.Width,e.PageBounds.Height);
				System.Drawing.Point p = new System.Drawing.Point(0, 0);
				r.PaintMolecule(e.Graphics, m, CALSARIX.Draw.HeadlessRenderer.StructureType.StructureHandle, size, p);
			}
		}

		/// <summary>
		/// With a renditor (a Renditor control only when UseLocalXMLConfig is set) the install-folder or Ixlarix config, if present, is tried first and any failure is
		/// swallowed. After that the stream is used, and only when no stream is given the built-in
		/// resource.
		/// </summary>
		public DrawApp( IRenditor r, System.IO.Stream s )
		{
			// Stored before anything else because InitBlock reads it to decide on the splash, so a
			// hosted editor starts without one.
			renditor = r;

			try
			{
			    // A renditor that is not a Renditor control gives null from the ?. access, and
			    // null != false is true, so such hosts always try the install-folder config; a
			    // Renditor control does so only when UseLocalXMLConfig is true.
			    if (renditor != null && (renditor as global::CALSARIX.Draw.Renditor.Renditor)?.UseLocalXMLConfig != false)
			    {
			        if ( license == License.IXLARIX ) 
			            configDOM = GetDefaultXMLConfig( defaultixlarixxml );
			        else
			        {
			            string xmlPath = DrawUtil.GetInstallDirectoryFileOrFolder( defaultxml );
			            // A missing file is skipped silently here; a malformed one makes
			            // GetXMLConfigFromFile show an error and return null, which leaves the
			            // stream fallback below.
			            if ( File.Exists( xmlPath ) ) configDOM = GetXMLConfigFromFile( xmlPath );
			        }
			    }
			}
			catch { }

			if (configDOM == null) 
			{
				if (s != null) 
				{
					try 
					{
					   // A stream that fails to parse only produces a message, leaving configDOM
					   // null for InitBlock.
					   configDOM = GetXMLConfigFromStream( s );
					} 
					catch 
					{
					    MessageBox.Show(this,
								ResourceFormatter.GetString("No_Config_Msg"),
								applicationName,
								MessageBoxButtons.OK,
								MessageBoxIcon.Error);
					}

				} 
				else 
				{
					try
					{ 
						if ( license == License.IXLARIX )
							configDOM = GetDefaultXMLConfig( defaultixlarixxml );
						else
							configDOM = GetDefaultXMLConfig( defaultxml );
					}
					catch( Exception ex )
					{
					   MessageBox.Show(this,
								ResourceFormatter.GetString("No_Config_Msg") + '\n'  + ex.Message,
								applicationName, 
								MessageBoxButtons.OK,
								MessageBoxIcon.Error);
					}

				}
			}
			// Runs even when every source failed and configDOM is still null.
			InitBlock();
		}

		/// <summary>
		/// Returns null after showing an error when the file is missing or is not well-formed XML;
		/// other exceptions, such as I/O errors while reading, propagate to the caller.
		/// </summary>
		private System.Xml.XmlDocument GetXMLConfigFromFile( string filename ) 
		{
			if ( !File.Exists( filename ) )
			{
				MessageBox.Show(this,
					ResourceFormatter.GetString("Config_File_Exist", filename),
					applicationName, 
					MessageBoxButtons.OK,
					MessageBoxIcon.Error);
				return null;
			}
			

			XmlDocument configDom = new XmlDocument();

			try
			{
				XmlTextReader reader = new XmlTextReader( filename );
				reader.EntityHandling = EntityHandling.ExpandEntities;
				// With no resolver, entity references declared inside the document are expanded
				// but external DTDs and entities are not fetched.
				reader.XmlResolver = null;
				configDom.Load(reader);
			}
			catch (XmlException xe)
			{
				MessageBox.Show(this,
					ResourceFormatter.GetString("Config_File_Exist", filename) + '\n' + xe.Message,
					applicationName, 
					MessageBoxButtons.OK,
					MessageBoxIcon.Error);
				return null;
			}

			return configDom;
		}

        /// <summary>
        /// Reads the config and restores a seekable stream's position so the caller can read it
        /// again; a parse error propagates. The document may then be swapped for a replacement
        /// found through the compatibility folders below.
        /// </summary>
        private System.Xml.XmlDocument GetXMLConfigFromStream ( Stream s )
		{
			long pos= s.CanSeek ? s.Position : 0;
			XmlTextReader reader = new XmlTextReader( s );
			reader.EntityHandling = EntityHandling.ExpandEntities;
			reader.XmlResolver = null;
			XmlDocument configDom = new XmlDocument();
			configDom.Load(reader);
			if (s.CanSeek) s.Position = pos;

			// hook for compatibility examinations
			string USER_Hook = "%MDLDRAW%XmlConfig";
			string USER_Compatibility = USER_Hook + System.IO.Path.DirectorySeparatorChar + "Compatibility";
			// The placeholder path is resolved by DrawUtil.MapDirectory; the Old and New folders
			// below are its subfolders.
			USER_Compatibility = DrawUtil.MapDirectory(USER_Compatibility);
			string USER_NewConfig = USER_Compatibility+System.IO.Path.DirectorySeparatorChar+"New";
			string USER_OldConfig = USER_Compatibility+System.IO.Path.DirectorySeparatorChar+"Old";
			DirectoryInfo Old_di = new DirectoryInfo( USER_OldConfig );
			if ((Old_di!=null) && Old_di.Exists) {
				System.IO.FileSystemInfo[] FSInfo = Old_di.GetFileSystemInfos();
				if ((FSInfo!=null) && (FSInfo.Length > 0)) {
					// Inside this loop "File" is the FileSystemInfo, not System.IO.File. The first
					// file in Old whose whole InnerXml text equals the loaded config selects the
					// file with the same name in New; for example Old\a.xml matching selects
					// New\a.xml.
					foreach(FileSystemInfo File in FSInfo) {
						XmlTextReader B_reader = new XmlTextReader( File.FullName );
						B_reader.EntityHandling = EntityHandling.ExpandEntities;
						B_reader.XmlResolver = null;
						XmlDocument B_configDom = new XmlDocument();
						B_configDom.Load(B_reader);
						// An exact string comparison: any difference in whitespace, attribute
						// order or content means no match.
						if ( B_configDom.InnerXml.Equals(configDom.InnerXml) ) {
							//a compatibility version found 
							XmlTextReader nr= new XmlTextReader(new FileStream(USER_NewConfig+System.IO.Path.DirectorySeparatorChar+File.Name, FileMode.Open, FileAccess.Read));
							nr.EntityHandling = EntityHandling.ExpandEntities;
							nr.XmlResolver = null;
							XmlDocument nc=new XmlDocument();
							nc.Load(nr);
							configDom = nc;
							break;
						} //if
					} //foreach
				} //FsInfo
			} //Old_di

			return configDom;
		}

		/// <summary>
		/// Loads a config compiled into this assembly, whose resource name is the namespace prefix
		/// plus the given name; any exception while reading is written to the console and yields
		/// null, so callers test for null instead of catching.
		/// </summary>
		private System.Xml.XmlDocument GetDefaultXMLConfig( string s ) 
		{
			XmlDocument configDom = new XmlDocument();

			Stream configXml
				= Assembly.GetExecutingAssembly().GetManifestResourceStream(
					"CALSARIX.Draw.Editor." + s );
			try
			{
				XmlTextReader reader = new XmlTextReader( configXml );
				reader.EntityHandling = EntityHandling.ExpandEntities;
				configDom.Load(reader);
			}
			catch (Exception ex)
			{
				System.Console.Write(ex);
				configDom = null;
			}

			return configDom;
		}

		/// <summary>
		/// A close the user started only hides the window and keeps its modules, so it can be shown
		/// again. Any other reason unhooks the last-resort handler, disposes every module, drops
		/// the list and disposes the form; GetModule then returns null.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
            // AppExit's Dispose() ends up here as well, so after a user close it only hides the
            // window too.
            if (_CloseReason == CloseReason.UserClosing)
            {
                this.Hide();
            }
            else
            {
                AppDomain.CurrentDomain.UnhandledException -= lastResortEventHandler;
                if (disposing)
                {
                    if (this.Modules != null)
                    {
                        foreach (object o in this.Modules)
                        {
                            ((IModule) o).Dispose();
                        }
                        this.Modules = null;
                    }

                    if (components != null)
                    {
                        components.Dispose();
                    }
                }
                base.Dispose(disposing);
            }

			// The collect, pump and wait cycle runs three times so objects freed by one round of
			// finalizers and queued messages are collected in the next; this runs even when the
			// window is only hidden, but not on a forced close (see DrawApp_FormClosing).
			if (forceQuit)
				return;
			GC.WaitForPendingFinalizers();
			Application.DoEvents();
			GC.Collect();
			GC.WaitForPendingFinalizers();
			Application.DoEvents();
			GC.Collect();
			GC.WaitForPendingFinalizers();
			Application.DoEvents();
			GC.Collect();
        }
				
        /// <summary>
        /// One tray icon, created when the type is first used and shared by every DrawApp in the
        /// process.
        /// </summary>
        private static DrawSystemTrayIcon _DrawSystemTrayIcon = new DrawSystemTrayIcon();

        public static DrawSystemTrayIcon DrawSystemTrayIcon {
            get {
                return _DrawSystemTrayIcon;
            }
        }

		#region Windows Form Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.SuspendLayout();
			// 
			// DrawApp
			// 
			this.AutoScaleMode = AutoScaleMode.None;
		    ClientSize = new System.Drawing.Size(243, 227);
            this.Name = "DrawApp";
            this.Text = "CALSARIX Draw";
            this.Load += new System.EventHandler(this.DrawApp_Load);
            this.ResumeLayout(false);

		}
		#endregion

		#region Modules
		/// <summary>
		/// Kept in config order: Init adds modules in that order and InitModule2 and
		/// SaveConfiguration walk them the same way.
		/// </summary>
		ArrayList Modules = new ArrayList();

		public void AddModule(IModule module)
		{
			Modules.Add(module);
		}

		/// <summary>
		/// Returns the first module that is an instance of the given type, subclasses and
		/// implemented interfaces included, or null when there is none or after Dispose has cleared
		/// the list.
		/// </summary>
		public IModule GetModule(Type moduleType)
		{
			if (Modules != null)
				foreach (IModule module in Modules)
					if ( moduleType.IsInstanceOfType( module ) )
						return module;

			return null;
		}

		/// <summary>
		/// Null when the config created no EditorModule; many members below use it without a check.
		/// </summary>
		public EditorModule EditorModule
		{
			get
			{
				return GetModule(typeof(EditorModule)) as EditorModule;
			}
		}

		/// <summary>
		/// Sizes the form from the root widget, creates each "module" child by class name (with an
		/// optional assembly), adds it to the list and, when it is a control, to this form before
		/// InitModule runs. After every module exists, InitModule2 runs on all of them so the
		/// second phase can see its siblings.
		/// </summary>
		private void Init( Widget rootWidget ) 
        {
            try
            {
                // A missing or non-numeric attribute makes int.Parse throw, which is ignored, so
                // the designer size stays.
                Width = int.Parse( rootWidget.GetAttributeValue( "width" ) );
            }
            catch
            {}

            try
            {
                Height = int.Parse( rootWidget.GetAttributeValue( "height" ) );
            }
            catch
            {}

			applicationName = rootWidget.GetAttributeValue( "name" );
						
			SuspendLayout();

			NodeProperty nodeproperty = NodeProperty.Create( "module" );

			ArrayList children = rootWidget.GetChildrenOfType( nodeproperty );
			
			if ( children != null )
			{
				foreach( Widget child in children )
				{

					string className = child.GetAttributeValue("class");
					IModule module = null;
					Control moduleControl = null;

					try
					{
						Type type;
						string assembly = child.GetAttributeValue("assembly");
						if (assembly != null && assembly.Length > 0)
							type = Type.GetType(className + ", " + assembly);
						else
							type = Type.GetType(className);
						
						// An unknown class gives a null type and Activator throws; a class that is
						// not an IModule gives null here, AddModule stores null, InitModule throws
						// a NullReferenceException and the catch removes that null again.
						module = Activator.CreateInstance( type ) as IModule;

						moduleControl = module as Control;
						AddModule( module );
						if ( moduleControl != null )
						{
							Controls.Add( moduleControl );
						}
						module.InitModule( this, null, child );
					}
					catch( Exception e )
					{
						// A failed module is logged and taken out of the list and the controls, so
						// start-up continues with the others.
						Log.Error( e, "Error instantiating " + className );
						Modules.Remove( module );
						if ( moduleControl != null )
							Controls.Remove( moduleControl );
					}

				}
			}

			// Runs only for modules that survived the first pass.
			for ( int i = 0; i < Modules.Count; i++ )
				(Modules[i] as IModule).InitModule2();

			ResumeLayout();

		}
		#endregion

		#region PopUpMenu

        /// <summary>
        /// Submenus for each kind of object, one per type property name; AddPopupMenuItem fills
        /// them and DisplayPopup attaches the non-empty ones to the popup, after the plain items.
        /// </summary>
        private ToolStripMenuItem atomSubTitle;
        private ToolStripMenuItem bondSubTitle;
        private ToolStripMenuItem moleculeSubTitle;
        private ToolStripMenuItem graphicsSubTitle;
        private ToolStripMenuItem textSubTitle;

		private ContextMenuStrip popupMenu;

		/// <summary>
		/// Empties each submenu and forgets it, then empties the popup itself; the next popup must
		/// register its submenus again before adding their items.
		/// </summary>
		public void ClearPopup()
		{
            if (atomSubTitle != null) {
                atomSubTitle.DropDown.Items.Clear();
                atomSubTitle = null;
            }
            if (bondSubTitle != null) {
                bondSubTitle.DropDown.Items.Clear();
                bondSubTitle = null;
            }
            if (moleculeSubTitle != null) {
                moleculeSubTitle.DropDown.Items.Clear();
                moleculeSubTitle = null;
            }
            if (graphicsSubTitle != null) {
                graphicsSubTitle.DropDown.Items.Clear();
                graphicsSubTitle = null;
            }
            if (textSubTitle != null) {
                textSubTitle.DropDown.Items.Clear();
                textSubTitle = null;
            }
			if (popupMenu != null)
				popupMenu.Items.Clear();
		}

		
		/// <summary>
		/// A subtitle item registers the submenu for its property name; later items with that name
		/// go into that submenu, and titles for it are dropped. Items for other names, or for a
		/// kind whose submenu is not yet registered, go straight into the popup. Subtitles that are
		/// not ToolStripMenuItems and items that are not ToolStripItems are ignored.
		/// </summary>
		public void AddPopupMenuItem(System.ComponentModel.Component item, string nodePropertyName, bool isSubTitle, bool isTitle)
		{
			if (popupMenu == null)
				popupMenu = new ContextMenuStrip() ;

			if(isSubTitle && item is ToolStripMenuItem) {
				// String == compares values, so any string equal to the property name selects the
				// submenu.
				if(nodePropertyName == CALSARIX.Draw.Chemistry.Atom.OTYPE.PropertyName) {
                    atomSubTitle = (ToolStripMenuItem)item;
                } else if(nodePropertyName == CALSARIX.Draw.Chemistry.Bond.OTYPE.PropertyName) {
                    bondSubTitle = (ToolStripMenuItem)item;
                } else if(nodePropertyName == CALSARIX.Draw.Chemistry.Fragment.OTYPE.PropertyName) {
                    moleculeSubTitle = (ToolStripMenuItem)item;
                } else if(nodePropertyName == CALSARIX.Draw.Chemistry.GraphicsSkText.OTYPE.PropertyName) {
                    textSubTitle = (ToolStripMenuItem)item;
                } else if(nodePropertyName == CALSARIX.Draw.Chemistry.GraphicsObject.OTYPE.PropertyName) {
                    graphicsSubTitle = (ToolStripMenuItem)item;
                }
			} else if (!isSubTitle && item is ToolStripItem) {
				if(nodePropertyName == CALSARIX.Draw.Chemistry.Atom.OTYPE.PropertyName && atomSubTitle != null) {
					if(!isTitle) {
                        AddMenuItemToMenu(atomSubTitle, (ToolStripItem)item);
                    }
				} else if(nodePropertyName == CALSARIX.Draw.Chemistry.Bond.OTYPE.PropertyName && bondSubTitle != null) {
					if(!isTitle) {
                        AddMenuItemToMenu(bondSubTitle, (ToolStripItem)item);
                    }
				} else if(nodePropertyName == CALSARIX.Draw.Chemistry.Fragment.OTYPE.PropertyName && moleculeSubTitle != null) {
					if(!isTitle) {
                        AddMenuItemToMenu(moleculeSubTitle, (ToolStripItem)item);
                    }
				} else if(nodePropertyName == CALSARIX.Draw.Chemistry.GraphicsSkText.OTYPE.PropertyName && textSubTitle != null) {
					if(!isTitle) {
                        AddMenuItemToMenu(textSubTitle, (ToolStripItem)item);
                    }
				} else if(nodePropertyName == CALSARIX.Draw.Chemistry.GraphicsObject.OTYPE.PropertyName && graphicsSubTitle != null) {
					if(!isTitle) {
                        AddMenuItemToMenu(graphicsSubTitle, (ToolStripItem)item);
                    }
				}else {
				    AddMenuItem((ToolStripItem)item);
				}
				 
			}
            
		}

        /// <summary>
        /// Keeps separators out of the first slot and never puts two in a row; an exception from
        /// adding the item is printed and the item is skipped.
        /// </summary>
        private void AddMenuItem(ToolStripItem item) {
            if(item is ToolStripSeparator && popupMenu.Items != null) {
                if(popupMenu.Items.Count <= 0) {
                    return;
                }
                ToolStripItem lastItem = popupMenu.Items[popupMenu.Items.Count - 1];
                if(lastItem != null && lastItem is ToolStripSeparator) {
                    return;
                }
            }
            try {
                popupMenu.Items.Add(item);
            } catch(Exception ex) {
                Console.WriteLine(ex.StackTrace);
            }
        }

        /// <summary>
        /// Same separator rules as AddMenuItem, applied to a submenu's drop-down.
        /// </summary>
        private void AddMenuItemToMenu(ToolStripMenuItem menu, ToolStripItem item) {
            if(item is ToolStripSeparator && menu.DropDown.Items != null) {
                if(menu.DropDown.Items.Count <= 0) {
                    return;
                }
                ToolStripItem lastItem = menu.DropDown.Items[menu.DropDown.Items.Count - 1];
                if(lastItem != null && lastItem is ToolStripSeparator) {
                    return;
                }
            }
            try {
                menu.DropDown.Items.Add(item);
            } catch(Exception ex) {
                Console.WriteLine(ex.StackTrace);
            }
        }

		/// <summary>
		/// Submenus are appended in this fixed order after the popup's plain items.
		/// </summary>
		private void AddSubmenuToPopup()
		{
            ProcessSubmenuForPopup(moleculeSubTitle);
            ProcessSubmenuForPopup(atomSubTitle);
            ProcessSubmenuForPopup(bondSubTitle);
            ProcessSubmenuForPopup(textSubTitle);
            ProcessSubmenuForPopup(graphicsSubTitle);
		}

        /// <summary>
        /// Drops a trailing separator, then attaches the submenu after a separator only if it still
        /// has items; an empty or unregistered submenu adds nothing.
        /// </summary>
        private bool ProcessSubmenuForPopup(ToolStripMenuItem mItem) {
            bool menusAdded = false;
            if(mItem != null) {
                int mItemSize = mItem.DropDown.Items.Count;
                if(mItemSize > 0 && ((mItem.DropDown.Items[mItemSize - 1]) is ToolStripSeparator)) {
                    mItem.DropDown.Items.RemoveAt(mItemSize - 1);
                }
                if(mItem.DropDown.Items.Count > 0) {
                    AddSeparatorToPopup();
                    popupMenu.Items.Add(mItem);
                    menusAdded = true;
                }
            }
            return menusAdded;
        }

		/// <summary>
		/// Needs popupMenu to exist; adds nothing to an empty popup or after an existing separator.
		/// </summary>
		public void AddSeparatorToPopup()
		{
            int count = popupMenu.Items.Count;
            if(count >= 1 && (!(popupMenu.Items[count - 1] is ToolStripSeparator))) {
                popupMenu.Items.Add(new ToolStripSeparator());
            }
		}

        /// <summary>
        /// Same rule as AddSeparatorToPopup for a submenu's drop-down.
        /// </summary>
        public void AddSeparatorTo(ToolStripMenuItem menu) {
            int count = menu.DropDown.Items.Count;
            if(count >= 1 && (!(menu.DropDown.Items[count - 1] is ToolStripSeparator))) {
                menu.DropDown.Items.Add(new ToolStripSeparator());
            }
        }

        /// <summary>
        /// Attaches the submenus, removes a trailing separator and shows the popup. With a
        /// selection, the formatting toolbar is placed above or below the menu so the two do not
        /// overlap; an empty popup is never shown.
        /// </summary>
        public void DisplayPopup(Control control, int xcoord, int ycoord) {
            AddSubmenuToPopup();
            Point screen = control.PointToScreen(new Point(xcoord, ycoord));
            // Positions are compared with 0 and with the working-area height of the screen holding
            // the control.
            Rectangle bounds = Screen.GetWorkingArea(control);

            if(popupMenu != null) {
                int count = popupMenu.Items.Count;
                if(count >= 1) {
                    if(popupMenu.Items[count - 1] is ToolStripSeparator) {
                        popupMenu.Items.RemoveAt(count - 1);
                    }
                    // Only with a selection is room reserved for the formatting toolbar; otherwise
                    // formatHeight is 0 and only the menu is placed.
                    bool bObjectSelected = (EditorModule.Selection != null) && (EditorModule.Selection.Count > 0);
                    int cmHeight = popupMenu.Height;
                    int formatHeight = bObjectSelected ? 175 : 0; // 160 + 15 hotspot
                    // Menu below the click and toolbar above it. Example: screen.Y 500, menu 300
                    // high, area 1040 high: 800 < 1040 and 500 - 175 = 325 >= 0, so this branch
                    // applies and the toolbar goes to y 325.
                    if(screen.Y + cmHeight < bounds.Height && screen.Y - formatHeight >= 0) {
                        popupMenu.Show(control, new Point(xcoord, ycoord));
                        if(bObjectSelected) {
                            EditorModule.FormattingToolbarFadeTempoDisabled = true;
                            EditorModule.ShowFormattingToolbar(screen.X, screen.Y - 160 - 15);
                        }
                    } else {
                        // Menu above the click and toolbar 15 below it. Example: screen.Y 800,
                        // menu 300, area 1040: the first test fails (1100), but 500 >= 0 and 975 <
                        // 1040, so the menu's top goes to client y minus 300.
                        if(screen.Y - cmHeight >= 0 && screen.Y + formatHeight < bounds.Height) {
                            popupMenu.Show(control, new Point(xcoord, ycoord - cmHeight)); 
                            if(bObjectSelected) {
                                EditorModule.FormattingToolbarFadeTempoDisabled = true;
                                EditorModule.ShowFormattingToolbar(screen.X, screen.Y + 15);
                            }				
                        } else {
                            // handle it in an unobstrusive way, so that the menu is always visible. For example;
                            if(cmHeight + formatHeight < bounds.Height) {
                                // Neither side fits: in the upper half the toolbar goes to the top
                                // edge and the menu directly below it; in the lower half the menu
                                // is placed so that it and the toolbar band together end at the
                                // bottom edge.
                                if(screen.Y < bounds.Height / 2) {
                                    Point pt = new Point(screen.X, formatHeight);
                                    pt = control.PointToClient(pt);
                                    popupMenu.Show(control, pt);
                                    if(bObjectSelected) {
                                        EditorModule.FormattingToolbarFadeTempoDisabled = true;
                                        EditorModule.ShowFormattingToolbar(screen.X, 0);  
                                    }
                                } else {
                                    // Example: area 1040, menu 300, selection: the menu's top is
                                    // at 1040 - 175 - 300 = 565 and the toolbar at 1040 - 175 + 15
                                    // = 880.
                                    Point pt = new Point(screen.X, bounds.Height - formatHeight - cmHeight);
                                    pt = control.PointToClient(pt);
                                    popupMenu.Show(control, pt );
                                    if(bObjectSelected) {
                                        EditorModule.FormattingToolbarFadeTempoDisabled = true;
                                        EditorModule.ShowFormattingToolbar(screen.X, bounds.Height - formatHeight + 15);
                                    }
                                }
                            } else {
                                // not enough space to show both: show the menu only
                                popupMenu.Show(control, new Point(xcoord, ycoord - popupMenu.Height)); 
                            }
                        }
                    }
                }
            }
        }		
		#endregion

		private void renderer1_Load(object sender, EventArgs e)
		{
		
		}

		/// <summary>
		/// Raises the <see cref="E:System.Windows.Forms.Form.VisibleChanged"/> event.
		/// </summary>
		/// <param name="e"></param>
		protected override void OnVisibleChanged(EventArgs e)
		{
			// Hiding this window also hides every owned form, such as floating palettes; showing
			// it does not re-show them here.
			base.OnVisibleChanged(e);

			if (!Visible && OwnedForms != null)
			{
				for (int i=0; i < OwnedForms.Length; i++)
					OwnedForms[i].Visible = Visible;
			}
		}

		/// <summary>
		/// With one window, or no list, this is a plain Close. Otherwise this window closes first
		/// and, unless it is embedding, every other window is brought forward and closed from the
		/// end of the list back; an embedding window closes only itself.
		/// </summary>
		public void CloseAllForms()
		{
            //If there is only one instance, or DrawInstancelist is null, just call close function.
            if (drawInstanceList == null || drawInstanceList.Size < 2)
            {
                this.Close();
                return; 
            }

			// Works on a copy so the loop does not depend on changes to the instance list while
			// windows close.
			ArrayList forms = drawInstanceList.Instances.Clone() as ArrayList;
			int index = -1;

			for (int i = 0; i < forms.Count; i++)
			{
				DrawApp f = (DrawApp)forms[i];
				if (this.Equals(f))
				{
				    if(!f.isEmbedding) index = i;
					f.Close();
					break;
				}
			}
			if (index > -1)
			{
                    int startIndex = forms.Count - 1;
                    for (int i = startIndex; i >= 0; i--)
                    {
                        if (i != index)
                        {
                            DrawApp otherForm = (DrawApp)forms[i];
                            otherForm.BringToForeground();
                            otherForm.Close();
                        }
                    }
			}
		}

		/// <summary>
		/// Loads the command-line file into the editor, then applies the one-shot 100 % zoom
		/// request (clearing it) or the default zoom. Reassigning FileName to itself reruns its
		/// setter so the title shows the new zoom.
		/// </summary>
		internal void LoadStructure()
        {
		    EditorModule em = GetModule(typeof(EditorModule)) as EditorModule;
		    if (em != null) 
		    {
		        LoadAction loadaction = em.GetAction(typeof(LoadAction)) as LoadAction;
		        if (datafilename != null)
		        {
		            loadaction.LoadFile(datafilename);
		        }
		        if(em.ZoomDocTo100Percent){
		            em.AdjustZoomTo100Percent();
		            em.ZoomDocTo100Percent = false;
		        }
		        else{
		            em.AdjustZoomToDefault();
		        }
		        this.FileName = this.FileName;
		    }
        }

		/// <summary>
		/// Runs the script named on the command line against the editor once the window exists and
		/// redraws the structure; with no script or no EditorModule nothing happens.
		/// </summary>
		internal void RunQAScript()
		{
            EditorModule editmod = GetModule(typeof(EditorModule)) as EditorModule;
			if ( editmod != null && facadescript != null )
			{
				FacadeScriptRunner fsr = new FacadeScriptRunner( editmod );
				string[] script = File.ReadAllLines(facadescript);
				fsr.RunScript(script);
				editmod.RefreshStructure();
			}
		}


		#region 171851: ActiveX - A more robust solution for multiple instances shutting down
		private IDrawInstanceHook _OleHook;

		internal IDrawInstanceHook OleHook
		{
			get { return _OleHook; }
			set { _OleHook = value; }
		}

		/// <summary>
		/// Releases OLE hooking.
		/// </summary>
		public void LiquidateHook()
		{
			if (OleHook != null)
			{
				OleHook.ReleaseHook();
				OleHook = null;
			}
		}
		#endregion

		#region Multiple Windows/IMDLDraw Logic

       /// <summary>
       /// Runs on the UI thread, waiting for it with Invoke. forceQuit is set before Close so
       /// DrawApp_FormClosing skips every prompt and Dispose skips its collect cycle;
       /// base.Dispose(true) calls Form's own Dispose(bool), not the override above.
       /// </summary>
       internal void Close(bool forceQuit)
        {
             if (this.InvokeRequired) {
                this.Invoke(new CloseDelegate(this.Close),forceQuit);
                return;
             }
            this.forceQuit = forceQuit;
            // Done before Close, as the comment notes, so the template selector's navigation
            // cannot block the close.
            TemplateSelector.ReleaseTemplateSelector(this); //In-order to prevent hanging, we need to release the TemplateSelector navigation.
            RemoveClosingListener();
            base.Close();
            base.Dispose(true);
        }
        internal delegate void CloseDelegate(bool forceQuit);
        /// <summary>
        /// One delegate instance is kept so RemoveClosingListener can detach exactly what
        /// InstallClosingListener attached.
        /// </summary>
        private CancelEventHandler _closingListener = null;
        public StatusStrip StatusBar { get; set; }
        /// <summary>
        /// Stored so Dispose can detach the same delegate that InitBlock attached to
        /// AppDomain.UnhandledException.
        /// </summary>
        private UnhandledExceptionEventHandler lastResortEventHandler = null;

        private void DoClosing(object sender, CancelEventArgs e)
        {
        }

        /// <summary>
        /// Each call attaches the cached delegate once more; RemoveClosingListener detaches one
        /// attachment per call.
        /// </summary>
        private void InstallClosingListener()
        {
            if (_closingListener == null)
            {
                _closingListener = new CancelEventHandler(DoClosing);
            }
            Closing += _closingListener;
        }

        internal void RemoveClosingListener()
        {
            if (_closingListener != null)
            {
                Closing -= _closingListener;
            }
        }

		public void CancelEditing(CancelEventArgs e)
		{
			CancelEditing(e, false);

		}

		/// <summary>
		/// With an OLE hook the host is told first; an embedding window then cancels the close,
		/// clears the editor, hides, drops the hook and starts the background-process timer, while
		/// a non-embedding one lets the close proceed. Without a hook the window only hides. A
		/// Renditor control is told the editor returned in every case.
		/// </summary>
		public void CancelEditing(CancelEventArgs e, bool validated)
		{	
			EditorModule em = GetModule(typeof(EditorModule)) as EditorModule;			
			if (OleHook != null)
			{
				OleHook.OnEditingCanceled();

				if( isEmbedding )
				{
					e.Cancel = true;

				    // DoCleaning runs before Hide so the hidden, reused window holds no document,
				    // undo history or tool state.
				    DoCleaning();

					Hide();
					LiquidateHook();
					em.Cursor = Cursors.Default;

				    CloseBackgroundDrawInstance();
				}
				else
				{
					e.Cancel = false;
				}
			}
			else
			{
				Hide();
			}
            if (Renditor != null && Renditor is CALSARIX.Draw.Renditor.Renditor)
            {
                CALSARIX.Draw.Renditor.Renditor renditor = Renditor as CALSARIX.Draw.Renditor.Renditor;
                if(renditor != null)
                    renditor.FireEditorReturned(validated);
            }
		}

	    /// <summary>
	    /// Starts a timer that later checks for a leftover background process; a timer already
	    /// running is left as it is, and any failure is ignored.
	    /// </summary>
	    internal void CloseBackgroundDrawInstance()
	    {
	        try
	        {
	            if(_CheckDrawInstanceTimer == null)
	            {
	                _CheckDrawInstanceTimer = new System.Windows.Forms.Timer();
	            }
                if (!_CheckDrawInstanceTimer.Enabled)
                {
                    _CheckDrawInstanceTimer.Interval = GetTimeInterval();
                    _CheckDrawInstanceTimer.Tick += new EventHandler(_CheckDrawInstanceTimer_Tick);
                    _CheckDrawInstanceTimer.Start();       
                }
	        }
	        catch
	        {
	        //ignore, the close will error-out anyway.
	        }
	    }

	    /// <summary>
	    /// Reads CloseTimeInterval from the "default.xml" preferences; a missing, zero or negative
	    /// value, or any load error, gives 3600000 ms, one hour, as the timer interval.
	    /// </summary>
	    private int GetTimeInterval()
	    {
	        int time = 0;
	        try
	        {
	            DisplayPreferences displayPrefs = DrawApp.LoadPreferences("default.xml");
	            if(displayPrefs != null)
	            {
	                time = displayPrefs.CloseTimeInterval;
	            }
	            time = time <= 0 ? 3600000 : time;
	        }
	        catch
	        {
	            time = 3600000;
	        }
	        return time;
	    }

	    /// <summary>
	    /// On each tick, every process with the fixed name and no main window is killed after the
	    /// timer is stopped and disposed; one that has a main window only shortens the next check
	    /// to 120000 ms. Errors are logged, never thrown out of the timer.
	    /// </summary>
	    private void _CheckDrawInstanceTimer_Tick(object sender, EventArgs e)
	    {
	        try
	        {
	            if (this != null && !this.IsDisposed && !this.Disposing)
	            {
	                System.Diagnostics.Process[] PList
	                    = System.Diagnostics.Process.GetProcessesByName("OBTAVIKDraw");
	                foreach (System.Diagnostics.Process Proc in PList)
	                {
	                    if (Proc.ProcessName == "OBTAVIKDraw"
	                        && Proc.MainWindowHandle == IntPtr.Zero)
	                    {//Close the drawinstance.
	                        _CheckDrawInstanceTimer.Stop();
                            _CheckDrawInstanceTimer.Dispose();
	                        Proc.Kill();
	                    }
	                    else if (Proc.ProcessName == "OBTAVIKDraw"
	                        && Proc.MainWindowHandle != IntPtr.Zero)
	                    {//Check it again after 2 minutes.
	                        _CheckDrawInstanceTimer.Interval = 120000;
	                    }
	                }
	            }
	        }
	        catch (Exception ex)
	        {
	            Log.Error(ex);
	        }
	    }
       
		/// <summary>
		/// Saves all the necessary modules configuration to persistence
		/// </summary>
		/// <returns></returns>
		public bool SaveConfiguration()
		{
			foreach(object o in Modules)
			{
				if (!((IModule)o).SaveConfiguration()) 
				{
					return false;
				}
			}
			return true;
		}


		/// <summary>
		/// Only logs; an AppDomain.UnhandledException handler cannot keep the process from
		/// terminating.
		/// </summary>
		public void LastResortHandler(object sender, UnhandledExceptionEventArgs args)
		{
            Log.Error((Exception)args.ExceptionObject, "Unhandled Exception");
		}

		/// <summary>
		/// Copies files from the install folder's "Journal Settings" into the user preferences
		/// folder: new files always, existing ones only when the source's UTC write time is newer,
		/// clearing read-only first. Failures skip the file; a missing source folder or an
		/// uncreatable target folder ends the method.
		/// </summary>
		private void CopyJournalPreferences()
		{
			string journalFolder = DrawUtil.GetInstallDirectoryFileOrFolder( "Journal Settings" );
			string preferencesFolder = DrawUtil.DefaultPreferencesPathString;
			if ( !Directory.Exists( journalFolder ) )
				return;

			if ( !Directory.Exists( preferencesFolder ) )
			{
				try
				{
					Directory.CreateDirectory( preferencesFolder );
				}
				catch ( Exception )
				{
					return;
				}
			}

			// The read-only flag is cleared on the folder before copying into it.
			FileAttributes attributes = File.GetAttributes( preferencesFolder ) & ~FileAttributes.ReadOnly;
			File.SetAttributes( preferencesFolder, attributes );

			foreach ( string sourceFile in Directory.GetFiles( journalFolder ) )
			{
				FileInfo sourceInfo = new FileInfo( sourceFile );
				// The name is appended directly, so DefaultPreferencesPathString must end with a
				// directory separator.
				string targetFile = preferencesFolder + sourceInfo.Name;
				if ( !File.Exists( targetFile ) )
				{
					try
					{
						File.Copy( sourceFile, targetFile, false );
					}
					catch ( Exception )
					{
					}
				}
				else
				{
					DateTime targetTime = File.GetLastWriteTimeUtc( targetFile );
					DateTime sourceTime = File.GetLastWriteTimeUtc( sourceFile );
					if ( targetTime.CompareTo( sourceTime ) < 0 )
					{
						try
						{
							attributes = File.GetAttributes( targetFile ) & ~FileAttributes.ReadOnly;
							File.SetAttributes( targetFile, attributes );
							File.Copy( sourceFile, targetFile, true );
						}
						catch ( Exception )
						{
						}
					}
				}
			}
		}

		private void InitBlock(bool ShowSplashScreen, bool MergeAddIns) 
		{
            // The FormClosing handler is installed on this path.
            InitBlock(ShowSplashScreen, MergeAddIns, true);
        }

        /// <summary>
        /// Order matters: the mutex is taken first, modules are created from configDOM, preferences
        /// and templates are loaded once the EditorModule exists, and only then is the mutex
        /// released and the window brought forward. Every constructor ends here, so this is where a
        /// window is actually built.
        /// </summary>
        private void InitBlock(bool ShowSplashScreen, bool MergeAddIns, bool installformclosinglistener)
		{
			Mutex splashMutex = null;
			if (ShowSplashScreen) 
			{
				try 
				{
					// The name joins product name, version, session id and user SID, so windows
					// started by the same user in the same session wait for each other here, while
					// other users or sessions do not.
					string mname = System.Windows.Forms.Application.ProductName + "_"
						+ System.Windows.Forms.Application.ProductVersion + "_"
						+ Process.GetCurrentProcess().SessionId + "_"
						+ WindowsIdentity.GetCurrent().User + "_" + "init0";
					splashMutex = new Mutex(false, mname);
					splashMutex.WaitOne();
				} 
				catch (Exception ex) 
				{
					Log.Error(ex);
					// If the mutex cannot be used, start-up goes on without a splash and without
					// the wait.
					ShowSplashScreen = false; // doesn't work in TS session of physical desktop
				}
			}


			// The handler is stored at the same time so Dispose can detach it.
			AppDomain.CurrentDomain.UnhandledException += lastResortEventHandler = new UnhandledExceptionEventHandler(LastResortHandler);

			// Set ApplicationIcon to the Window Icon

			Stream s = Assembly.GetCallingAssembly().GetManifestResourceStream("CALSARIX.Draw.Editor.DrawApp.CALSARIXDraw.ico");
			// The same icon serves the splash screen and the window.
			Icon icon = new Icon(s);
			s.Dispose();

			// splash

			if ( ShowSplashScreen )
			{
				SplashScreen.SplashScreen.ShowSplashScreen( icon );
			}
			SplashScreen.SplashScreen.SetReferencePoint();
			this.SuspendLayout();

			InitializeComponent();

			SplashScreen.SplashScreen.SetReferencePoint();
			Icon = icon;

			InstallClosingListener();

			// The status strip exists before the modules are initialised but is added to the
			// form's controls only after them.
			StatusBar = new StatusStrip();			
			StatusBar.Dock = DockStyle.Bottom;
			StatusBar.AutoSize = false; // its own height: Mono grows an auto-sized strip holding fixed-width labels on every layout

			SplashScreen.SplashScreen.SetReferencePoint();
			Cursor = Cursors.WaitCursor;
			// The widget tree comes from configDOM, merging add-ins when asked; Init then creates
			// the modules it lists.
			Widget rootWidget = XMLControls.CreateWidgetTreeImpl( configDOM, MergeAddIns );
			Init( rootWidget ); //splash
			Cursor = Cursors.Default;

			Controls.Add(StatusBar);
            if (ShowSplashScreen)
            {
                SplashScreen.SplashScreen.SetReferencePoint();
            }

            // Runs before the display preferences below are loaded.
            CopyJournalPreferences();

			XmlNode displayPrefNode = null;

			EditorModule editmods = (EditorModule) GetModule( typeof(EditorModule) );

			if ( editmods != null)
			{
				// The preferences action supplies the config node holding the default display
				// preferences; without an EditorModule or that action nothing below is loaded.
				PreferencesAction pa = (PreferencesAction) editmods.GetAction( typeof(PreferencesAction) );
				if( pa != null )
					displayPrefNode = pa.DisplayPreferencesNode;
			}

			// Load default display preferences from config
			if( displayPrefNode != null )
			{
				// Order of sources: the @file preferences first, then, only if that failed, the
				// @corporate ones, and finally the settings written inline in the node. Example:
				// @file loads, so the corporate name is recorded and HasCorporateDefault set, but
				// its file is not read.
				XmlNode fileAttrib = displayPrefNode.SelectSingleNode( "@file" );
				XmlNode corporateAttrib = displayPrefNode.SelectSingleNode( "@corporate" );
				bool loadedPrefs = false;

				EditorModule editmod = (EditorModule) GetModule( typeof(EditorModule) );
				
				if ( fileAttrib != null )
				{
					editmod.InitialPreferencesFileName = fileAttrib.Value;
					// _loadPreferences records the file name on the editor even when loading
					// fails.
					loadedPrefs = _loadPreferences( fileAttrib.Value );
				}

				if( corporateAttrib != null )
				{
					editmod.HasCorporateDefault = true;
					editmod.CorporatePreferencesFileName = corporateAttrib.Value;
					if ( !loadedPrefs )
					{
						loadedPrefs = _loadCorporatePreferences( corporateAttrib.Value );
						editmod.UseCorporateDefault = loadedPrefs;
					}
				}
				if ( !loadedPrefs )
				{
					// fall back to the default settings from the config file
					XmlSerializer ser = PreferenceConverter.GetXmlSerializer();

					try
					{
						DisplayPreferences dispPrefs = null;
						// The serializer may be shared, so access to it is serialized on the
						// instance itself.
						lock (ser)
						{ 
							dispPrefs = (DisplayPreferences) ser.Deserialize( new XmlNodeReader( displayPrefNode ) );
						}
						if ( dispPrefs != null )
						{
							dispPrefs.CopyTo( editmod.prefs );
							editmod.PreferencesModified = false;
							editmod.InitModulePostPreferenceLoading();
						}
					}
					catch ( Exception ex )
					{
						// The message shows the node's text so the user can see which settings
						// failed.
						object[] param = {displayPrefNode.InnerText};
						MessageBox.Show(ResourceFormatter.GetString("PrefLoad_Error",param));
						Log.Error(ex,"Unable to load preferences");
					}
				}
			}

			EditorModule editmodule = (EditorModule) GetModule( typeof(EditorModule) );
			if (editmodule != null)
			{
				// Template loading is started here; OnHandleDestroyed waits for it to finish
				// before the window handle goes away.
				TemplateStore ts = editmodule.TemplateStore;

				if(ts!=null)
					ts.StartLoading(EditorModule);
			}

			// Reading Handle creates the window handle if needed, and Invoke then sets the splash
			// owner on the thread that owns it.
			if (!m_bLayoutCalled)
			{
				m_bLayoutCalled = true;
				if (SplashScreen.SplashScreen.SplashForm != null)
				{
					if (Handle != IntPtr.Zero) 
					{
						SetSplashscreenOwnerDelegate _d = (f) => {
							SplashScreen.SplashScreen.SplashForm.Owner = f;
						};
						object[] args = {this};
						Invoke(_d, args);
					}
					else 
					{
						SplashScreen.SplashScreen.SplashForm.Owner = this;
					}
				}
				Activate();

				// Only a splash this call showed is closed here.
				if(ShowSplashScreen) 
				{
					SplashScreen.SplashScreen.CloseForm();
				}
			}

			ResumeLayout( true ); 

			// Each abbreviation loaded without a display name adds a line "MolFile : MolType :
			// FullName", and all lines are shown in one message box.
			ArrayList noDisplayNameAbbreviations = CALSARIX.Draw.Utils.Abbreviations
				.Abbreviation.GetNoDisplayNameAbbreviations;
			
			if ( noDisplayNameAbbreviations != null && noDisplayNameAbbreviations.Count > 0 )
			{
				string display = string.Empty;
				foreach( CALSARIX.Draw.Utils.Abbreviations.Abbreviation abbrev in noDisplayNameAbbreviations )
				{
					if ( display.Length > 0 )
						display += "\n";
					display += abbrev.MolFile;
					display += " : " + abbrev.MolType;
					display += " : " + abbrev.FullName;
				}
				MessageBox.Show( display, "DrawApp_ErrorLoadAbbrev" );
			}

			// The Window menu starts hidden.
			EnableWindowMenu( false );

			if (installformclosinglistener)
			{
				InstallFormClosingHandler();
			}

			// Released only after the window is fully built, letting the next waiting instance
			// continue.
			if(splashMutex != null)
				splashMutex.ReleaseMutex();

			BringToForeground();

            // In sequence mode with a central library, templates are downloaded when auto-sync is
            // on, and the sequence toolbar is refreshed either way; Preferences needs the
            // EditorModule's drawing panel.
            if ((Preferences.DefaultDrawingTool == DefaultDrawingTool.SequenceTool) && (Preferences.SupportCentralizedLibrary) && (Preferences.AutoSyncMonomerLibarary))
	        {
                ((EditorModule)this.GetModule(typeof(EditorModule))).SequenceEditorToolInstance.DownloadTemplatesFromHub(true);
	        }
            if (Preferences.DefaultDrawingTool == DefaultDrawingTool.SequenceTool && Preferences.SupportCentralizedLibrary)
	        {
	            EditorModule editm = GetModule(typeof(EditorModule)) as EditorModule;
	            if (editm.SeqModeUI != null)
	            {
	                editm.SeqModeUI.PopulateCentralLibraryToolbarTypes();
	                editm.SeqModeUI.UpdateContents(false);                   
	            }
	        }
		}
		#endregion

        /// <summary>
        /// The null check keeps the handler from being attached twice; UninstallFormClosingHandler
        /// clears the field so it can be installed again.
        /// </summary>
        private void InstallFormClosingHandler() {
            if (_formClosingEventHandler == null) {
				_formClosingEventHandler = new FormClosingEventHandler(this.DrawApp_FormClosing);
                this.FormClosing += this._formClosingEventHandler;
            }
        }

        public void UninstallFormClosingHandler() {
            if (_formClosingEventHandler != null) {
                this.FormClosing -= this._formClosingEventHandler;
                _formClosingEventHandler = null;
            }
        }
        internal CloseReason CloseReason
        {
            get { return _CloseReason; }
            set { _CloseReason = value;}
        }
	    /// <summary>
	    /// Set by DrawApp_FormClosing only with no instance list or in single-process mode, read by
	    /// Dispose to choose hiding over disposing, and reset by Start.
	    /// </summary>
	    private CloseReason _CloseReason = CloseReason.None;
        private FormClosingEventHandler _formClosingEventHandler = null;
	    internal DrawInstanceList drawInstanceList = null;
        /// <summary>
        /// Runs on the UI thread. A standalone window asks every module whether it may close, and
        /// any veto cancels. A hosted or OLE window saves configuration, may ask whether to
        /// transfer the structure, then sends it back, cancels editing or cancels the close. Forced
        /// closes skip all of this.
        /// </summary>
        private void DrawApp_FormClosing(object sender, FormClosingEventArgs e)
        {
            // A user key turns on a message box showing every close reason.
            if (DrawUtil.StringToBoolean(DrawUtil.GetUserKey("DebugClosing")))
            {
                 MessageBox.Show("Form closing. " + e.CloseReason);
            }
            if(this.InvokeRequired)
            {
                this.Invoke(new FormClosingDelegate(this.DrawApp_FormClosing), new object[] {sender,e}  );
                return;
            }
            // A minimized window is restored first so any prompt below is visible.
            if (WindowState == FormWindowState.Minimized)
            {
                WindowState = FormWindowState.Normal;
            }

            if (!forceQuit)
            {
                EditorModule em = GetModule(typeof(EditorModule)) as EditorModule;
                // The module veto applies only without a renditor and either without an OLE hook
                // or when standalone; every other case takes the transfer path.
                if ((Renditor == null) && (OleHook == null || IsStandalone))
                {
                    foreach (object o in Modules)
                    {
                        if (!((IModule) o).OKToDoClosing())
                        {
                            e.Cancel = true;
                            break;
                        }
                    }
                }
                else
                {
                    DoneAction doneAction = em.GetAction(typeof (DoneAction)) as DoneAction;
                    var saveConfigurationSuccess = SaveConfiguration();
                    // If any module fails to save its configuration, the close is cancelled before
                    // the user is asked anything.
                    if (!saveConfigurationSuccess)
                    {
                        e.Cancel = true;
                        return;
                    }

                    DialogResult dr = DialogResult.No;
                    // The question appears only with an OLE container id, or a visible window with
                    // a renderer, and only when the molecule is not empty and changed since the
                    // last DoneAction. Otherwise dr stays No, so the editing is cancelled without
                    // asking; the default button is No.
                    if (oleContID != 0 || ((em.Renderer != null) && Visible))
                    {
                        if (!em.Molecule.IsEmpty() && !doneAction.NothingChanged())
                        {
                            string msg = ResourceFormatter.GetString("Transfer_Struct");
                            string caption = ApplicationName;
                            MessageBoxButtons buttons = MessageBoxButtons.YesNoCancel;

                            dr = MessageBox.Show(this, msg, caption, buttons, MessageBoxIcon.Question,
                                MessageBoxDefaultButton.Button2);
                        }
                    }

                    switch (dr)
                    {
                        case DialogResult.Yes:
                            doneAction.ActionPerformed(this, null);

                            break;

                        case DialogResult.No:

                            CancelEditing(e, isValidated);

                            break;

                        case DialogResult.Cancel:
                            e.Cancel = true;
                            break;
                    }

                    // An embedding window is never closed here; CancelEditing or the done action
                    // leaves it hidden for reuse.
                    if (isEmbedding)
                    {
                        e.Cancel = true;
                    }
                }
                // The flag applies to one close only and is reset after it, even if the close was
                // cancelled.
                isValidated = false;
            }

            // A hosted window survives every close that is not forced, so the host can show it
            // again.
            if (Renditor != null)
            {
                if (!forceQuit)
                    e.Cancel = true;
            }
            else
            {
                //If there are multiple instances, the last instance will be used to determine if Application.Exit should be called or not.
                //This is done in the DrawInstanceList.
                if (drawInstanceList == null || drawInstanceList.IsSingleProcessMode)
                    _CloseReason = e.CloseReason;

            }

            if (e.CloseReason == CloseReason.WindowsShutDown)
            {
                try
                {
                    UninstallFormClosingHandler();
                }
                catch
                {
                }
                e.Cancel = false; //After calling this event, we can now exit. We cannot allow Windows to cancel the exit.
            }
            // A forced close (a Renditor's Dispose) may run on the host's thread after its loop was told to quit;
            // under Mono a pump there takes that quit message, and the host never ends.
            if (!forceQuit)
                Application.DoEvents();
        }

        /// <summary>
        /// Set only through Close(bool); read by DrawApp_FormClosing and Dispose to skip prompts
        /// and the collect cycle.
        /// </summary>
        internal bool forceQuit = false;
        /// <summary>
        /// Passed on to CancelEditing and so to the Renditor's FireEditorReturned; cleared after
        /// each close.
        /// </summary>
        internal bool isValidated = false;
        private System.Windows.Forms.Timer _CheckDrawInstanceTimer = null;
	    internal delegate void FormClosingDelegate(object sender, FormClosingEventArgs e);
	    private delegate void SetSplashscreenOwnerDelegate(Form f);
		#region Command Line and OLE members
		/// <summary>
		/// Set by AnalyzeArgs and StartClone; LoadStructure, RunQAScript and Start read them.
		/// </summary>
		string datafilename, facadescript;
		public bool IsStandalone
		{
			// True only with no renditor and no -Embedding start.
			get { return renditor == null && !isEmbedding; }
		}

		public CALSARIX.Draw.Interfaces.IRenditor Renditor
		{
			get { return renditor; }
			// Assigning a concrete Renditor control also copies its StructureValidation into the
			// EditorModule; before modules exist that step does nothing. The constructors set the
			// field directly and bypass it.
			set
			{
				renditor = value; 
				if ( renditor is CALSARIX.Draw.Renditor.Renditor )
					SetStructureValidation( renditor as CALSARIX.Draw.Renditor.Renditor );
			}
		}

		private void SetStructureValidation( CALSARIX.Draw.Renditor.Renditor rendit )
		{
			EditorModule em = GetModule(typeof(EditorModule)) as EditorModule;
			if ( em != null )
				em.StructureValidation = rendit.StructureValidation;
		}

		/// <summary>
		/// Set from the "-embedding" and "fromole" command-line arguments.
		/// </summary>
		bool isEmbedding, embeddedFromFile;
		IModule dataSourceModule;
		string filename;

		internal delegate void InvokeDelegate();

		/// <summary>
		/// FileName getter
		/// </summary>
		public string FileName
		{
			get { return filename; }
			// Sets the window title to name, application name and zoom. Example: "a.mol" with
			// ControlZoom 1.5 gives " @ 150%", so the title is "a.mol - <app> " followed by that
			// text; an empty name shows the application name alone.
			set
			{ 
				filename = value;
                EditorModule em = GetModule(typeof(EditorModule)) as EditorModule;
                string zoom = string.Empty;
                if(em != null && em.Renderer != null && em.Renderer.MatrixHelper != null)
                {
                    int iZoom = (int)Math.Round(em.Renderer.MatrixHelper.ControlZoom*100f);
                    zoom = " @ " + iZoom + "%";
                }
				if ( filename.Length > 0 )
					this.Text = filename + " - "  + applicationName + ' ' + zoom;
				else
					this.Text = applicationName;
			}
		}

		public bool IsEmbedding
		{
			get { return isEmbedding; }
		}

		// indicates whether we've embedded from a file in which case the OLE structure 
		// is a valid structure
		public bool IsEmbeddedFromFile
		{
			get
			{
				return embeddedFromFile;
			}
		}

		public Form ApplicationForm
		{
			get { return this; }
		}

		/// <summary>
		/// Get IModule containing data ?
		/// </summary>
		public IModule DataSourceModule
		{
			get { return dataSourceModule; }
			set { dataSourceModule = value; }
		}

		public bool UseDefaultCursors
		{
			get { return useDefaultCursors; }
			set { useDefaultCursors = value; }
		}

		public string DrawInstallDirectory
		{
			get { return DrawUtil.GetInstallDirectory(); }
		}

		internal string PreferencesFileName
		{
			// Write-only: it loads the file at once and discards whether that worked.
			set { _loadPreferences( value ); }
		}

		/// <summary>
		/// Records the file name on the editor, then on success copies the loaded settings into
		/// em.prefs, marks them unmodified and runs the post-load initialisation; needs the
		/// EditorModule.
		/// </summary>
		private bool _loadPreferences( string fileName )
		{
			DisplayPreferences prefs = LoadPreferences( fileName );
			EditorModule em = GetModule(typeof(EditorModule)) as EditorModule;
			em.PreferencesFileName = fileName;
			if ( prefs != null )
			{
				prefs.CopyTo( em.prefs );
				em.PreferencesModified = false;
				em.InitModulePostPreferenceLoading();
				return true;
			}
			return false;
		}

		/// <summary>
		/// Like _loadPreferences but reads through the renderer's URL loader and leaves
		/// PreferencesModified untouched.
		/// </summary>
		private bool _loadCorporatePreferences( string corporatePrefsFilename )
		{
			DisplayPreferences prefs = CALSARIX.Draw.Renderer.Renderer.LoadPreferencesFromURL( corporatePrefsFilename );
			EditorModule em = GetModule(typeof(EditorModule)) as EditorModule;
			em.CorporatePreferencesFileName = corporatePrefsFilename;
			if ( prefs != null )
			{
				prefs.CopyTo( em.prefs );
				em.InitModulePostPreferenceLoading();
				return true;
			}
			return false;
		}

		public static DisplayPreferences LoadPreferences( string fileName )
		{
			return CALSARIX.Draw.Renderer.Renderer.LoadPreferences( fileName );
		}

		/// <summary>
		/// Needs the EditorModule's DrawingPanel to be a MoleculeRendererContainer; otherwise the
		/// as-cast yields null and the access throws.
		/// </summary>
		public DisplayPreferences Preferences
		{
			get { return (EditorModule.DrawingPanel as MoleculeRendererContainer).Preferences; }
			set { (EditorModule.DrawingPanel as MoleculeRendererContainer).Preferences = value; }
		}

		/// <summary>
		/// Cleared whenever Data is assigned.
		/// </summary>
		public Point3d RenditorTranslation;

		/// <summary>
		/// Get and set data
		/// </summary>
		public object Data
        {
            // Data is read from the single DataSourceModule but written to every module, and
            // writing also clears RenditorTranslation.
            get
			{
                if ( DataSourceModule != null )
                {
                    return DataSourceModule.Data;
                }
                else
                {
                    return null;
                }
            }
            set
			{
                foreach (Object o in this.Modules)
                {
                    ((IModule) o).Data = value;
                }
                RenditorTranslation = null;
            }
        }


		#region IIntegrator Members


        /// <summary>
        /// Resets the editor for reuse: clears the renderer, selection and old tool, installs a new
        /// molecule, drops undo history and forces cleanup of the template selector and of the
        /// actions and tools queued for disposal, then runs the same collect cycle as Dispose.
        /// </summary>
        internal void DoCleaning()
        {
            if (EditorModule.Renderer != null)
                EditorModule.Renderer.Clear();
            EditorModule.TranslatedSelection = null;
            EditorModule.OldTool = null;
            if (EditorModule.Molecule != null)
                EditorModule.Molecule = new Molecule(EditorModule);
            if (EditorModule.UndoManager != null)
                EditorModule.UndoManager.DiscardAllEdits();
            ArrayList notDisposedObjects = new ArrayList();
            EditorModule.TemplGroupSelector.Handler.CleanupForcibly(notDisposedObjects);
            foreach (GenericEditorAction editorAction in EditorModule.ActionsForDispose)
            {
                editorAction.CleanupForcibly(notDisposedObjects);
            }
            foreach (GenericEditorTool editorAction in EditorModule.ToolsForDispose)
            {
                editorAction.CleanupForcibly(notDisposedObjects);
            }
            GC.WaitForPendingFinalizers();
            Application.DoEvents();
            GC.Collect();
            GC.WaitForPendingFinalizers();
            Application.DoEvents();
            GC.Collect();
            GC.WaitForPendingFinalizers();
            Application.DoEvents();
            GC.Collect();
        }
        
        #endregion

		#endregion

		protected override void OnHandleDestroyed(EventArgs e)
		{
			// Waits for the template loading started in InitBlock before the handle is destroyed.
			if (EditorModule != null)
			{
                if (EditorModule != null)
			    EditorModule.TemplateStore.WaitUntilLoaded();
			}
			base.OnHandleDestroyed (e);
		}

        /// <summary>
        /// Searches nested menus recursively: an open drop-down of a menu item, drop-down button or
        /// split button counts when it contains the mouse, has focus or holds an open child that
        /// does; an open combo box counts by its own bounds or focus. Closed entries are skipped.
        /// </summary>
        private bool MouseIsOnMenu(ToolStripItemCollection items) {
            foreach(ToolStripItem subitem in items) 
            {
                if(subitem is ToolStripMenuItem) 
                {
                    ToolStripMenuItem submenuitem = (ToolStripMenuItem)subitem;
                    if(!submenuitem.DropDown.Visible) 
                    {
                        continue ;
                    }
                    if(!(submenuitem.DropDown.Bounds.Contains(Control.MousePosition) || 
                          submenuitem.DropDown.Focused || MouseIsOnMenu(submenuitem.DropDown.Items))) 
                    {
                        continue ;
                    }
                    return true;
                } 
                else if(subitem is ToolStripDropDownButton) 
                {
                    ToolStripDropDownButton dropDownButton = (ToolStripDropDownButton)subitem;
                    if(!dropDownButton.DropDown.Visible)
                    {
                        continue;
                    }
                    if(!(dropDownButton.DropDown.Bounds.Contains(Control.MousePosition) ||
						dropDownButton.DropDown.Focused || MouseIsOnMenu(dropDownButton.DropDown.Items)))
                    {
                        continue;
                    }
                    return true;
                } 
                else if(subitem is ToolStripComboBox) 
                {
                    ToolStripComboBox comboBox = (ToolStripComboBox)subitem;
                    if(!comboBox.DroppedDown) 
                    {
                        continue;
                    }
                    if(!(comboBox.Bounds.Contains(Control.MousePosition) || comboBox.Focused)) 
                    {
                        continue;
                    }
                    return true;
                } 
                else if(subitem is ToolStripSplitButton) 
                {
                    ToolStripSplitButton splitButton = (ToolStripSplitButton)subitem;
                    if(!splitButton.DropDown.Visible)
                    {
                        continue;
                    }
                    if(!(splitButton.DropDown.Bounds.Contains(Control.MousePosition) ||
                        splitButton.DropDown.Focused || MouseIsOnMenu(splitButton.DropDown.Items))) 
                    {
                        continue;
                    }
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Restores a minimized window, then sets TopMost and clears it again so the window jumps
        /// above others without staying on top, and finally activates it.
        /// </summary>
        public void BringToForeground()
        {
            if (WindowState == FormWindowState.Minimized)
            {
                WindowState = FormWindowState.Normal;
            }
            TopMost = true;
            Focus();
            BringToFront();
            TopMost = false;
            Activate();
        }

        /// <summary>
        /// Names of the embedded config resources; defaultxml is also the file name looked for in
        /// the install folder.
        /// </summary>
        private const string defaultxml = "SeltezoDraw-net.xml";
        private const string defaultixlarixxml = "XmlConfig.Ixlarix.SeltezoDrawIxlarix-net.xml";

        /// <summary>
        /// Looks for a top-level classic menu item titled exactly "&amp;Window" and caches it; a
        /// form without a classic Menu, or without that item, is left unchanged.
        /// </summary>
        internal void EnableWindowMenu( bool enable )
		{
			if ( WindowMenu == null && Menu != null ) 
			{
				foreach ( MenuItem mi in Menu.MenuItems ) 
				{
					if ( mi.Text.Equals( "&Window" ) )
					{
						WindowMenu = mi;
						break;
					}
				}
			}

			if ( WindowMenu != null ) 
			{
				WindowMenu.Visible = enable;
			}
		}
		/// <summary>Hot keys of this window; floating palettes pass their keystrokes to it.</summary>
		public HotKeyProcessor Processor { get; } = new HotKeyProcessor();

		/// <summary>A floating palette becomes an owned window: it stays above this window and hides with it.</summary>
		internal void AddFloater(Form floater)
		{
			AddOwnedForm(floater);
		}

		/// <summary>
		/// Non-zero makes DrawApp_FormClosing consider asking about transfer, and selects which
		/// windows InsertCALSARIXDrawOLEObject pastes into.
		/// </summary>
		private int oleContID = 0;
		/// <summary>
		/// Created on the first OLEServerID assignment; each assignment appends, so duplicates are
		/// kept.
		/// </summary>
		private ArrayList oleSvrIDs = null;
		public int OLEContainerID
		{
			set
			{
				oleContID = value;
			}
		}

		public int OLEServerID
		{
			set
			{
				if (oleSvrIDs == null)
					oleSvrIDs = new ArrayList();
				oleSvrIDs.Add(value);
			}
		}

		/// <summary>
		/// Linear search; with no ids registered the answer is false.
		/// </summary>
		public bool IsOLEServer(int contID)
		{
			if (oleSvrIDs == null) return false;
			foreach (int i in oleSvrIDs)
				if (i == contID) return true;
			return false;
		}

		/// <summary>
		/// Every window registered as server for this window's container id pastes the data through
		/// its PasteAction, this window included if it matches; needs drawInstanceList.
		/// </summary>
		public void InsertCALSARIXDrawOLEObject(byte[] data)
		{
			foreach (DrawApp form in drawInstanceList.Instances)
			{
				if (form.IsOLEServer(oleContID))
				{
					EditorModule emod = form.GetModule(typeof(EditorModule)) as EditorModule;
					if (emod != null)
					{
						PasteAction pact = emod.GetAction(typeof(PasteAction)) as PasteAction;
						if (pact != null)
							pact.LoadCALSARIXDrawOLEObject(data);
					}
				}
			}
		}

		/// <summary>
		/// Resets the view and loads the file or script given in the arguments.
		/// </summary>
		public void Start(string[] args)
		{
		    // The close reason is reset so a hide from an earlier user close does not decide what
		    // the next Dispose does.
		    _CloseReason = CloseReason.None;
			ResetUI();
			// Arguments are handled only when there is exactly one: ["a.mol"] loads the file,
			// while ["a.mol", "-p"] only clears the view. Print flags are parsed but not acted on.
			if (args.Length == 1)
			{
				this.Cursor = Cursors.WaitCursor;
				bool fprint=false, fpreview=false;
				// Cleared so the first-file rule in AnalyzeArgs applies to this call's argument.
				datafilename=null;
				AnalyzeArgs(args, out fprint, out fpreview);
				if (!string.IsNullOrEmpty(datafilename))
				{
					EditorModule emod = GetModule(typeof(EditorModule)) as EditorModule;
					LoadAction ldact = emod.GetAction(typeof(LoadAction)) as LoadAction;
					System.ComponentModel.CancelEventArgs cea = new System.ComponentModel.CancelEventArgs();
					using (new CWaitCursor())
					{
						if (ldact != null)
							ldact.LoadFile(datafilename, cea);
						// A cancelled load keeps the current zoom and undo history; a successful
						// one resets zoom and drops the undo steps created by loading.
						if (!cea.Cancel)
						{
							emod.AdjustZoomToDefault();
							emod.UndoManager.DiscardAllEdits();
						}
					}
				}
				this.Cursor = Cursors.Default;
				if (facadescript != null)
				{
					EditorModule emod = GetModule(typeof(EditorModule)) as EditorModule;
					FacadeScriptRunner fsr = new FacadeScriptRunner(emod);
					// Reads the whole script into a string array before running it, as RunQAScript
					// does.
					StreamReader sr = new StreamReader(facadescript);
					string line;
					ArrayList al = new ArrayList();
					while ((line = sr.ReadLine()) != null)
						al.Add(line);
					sr.Close();
					string[] sa = (string[])al.ToArray(typeof(string));
					fsr.RunScript(sa);
					emod.RefreshStructure();
				}
			}
		}

		/// <summary>
		/// Launcher for the Draw App with the given args.
		/// </summary>
		/// <param name="args"></param>
        internal void StartClone(string[] args) // called from app for matching token
		{
            // BeginInvoke only queues the call, so a caller on another thread returns before the
            // file is loaded.
            if ( this.InvokeRequired ) 
			{
                this.BeginInvoke( new StartCloneDelegate( this.StartClone ), new object[] { args } );
                return;
            }

            EditorModule em = EditorModule;
            LoadAction ld = EditorModule.GetAction( typeof(LoadAction) ) as LoadAction;
			// A single argument with a known suffix opens in a new tab of this window; anything
			// else opens a new window. The suffix test is case-sensitive here, so "A.MOL" goes to
			// a new window, whose Start lower-cases it and loads it there.
			if ( args.Length == 1 && EndsWithExt( args[0] ) && ld != null ) 
			{
				em.CreateNewTab();

				CancelEventArgs cea = new CancelEventArgs();
				using ( new CWaitCursor() )
				{
					ld.LoadFile( datafilename = args[0], cea );
					if ( !cea.Cancel )
					{
						em.AdjustZoomToDefault();
						em.UndoManager.DiscardAllEdits();
					}
				}

				this.Cursor = Cursors.Default;

			} 
			else 
			{
                // The new window is reset by Start, loads the argument and is then made active.
                DrawApp form = drawInstanceList.AddInstance(this);
				form.Start( args );
				form.MakeActive();
			}
		}

       
		/// <summary>
		/// Internal invocation for clearing the current document and resetting
		/// the data source.
		/// </summary>
		internal void ResetUI()
		{
	                
			//you can not access specific properties from the clone.
			if ( this.InvokeRequired ) 
			{
				// Queued with BeginInvoke, so an off-thread caller continues before the reset
				// runs.
				this.BeginInvoke( new InvokeDelegate( this.ResetUI ) );
				return;
			}
			
            // Clears the document through the ClearAllAction, then drops undo history, resets the
            // document counter, clears the editor's file name and repaints; needs the
            // EditorModule.
            EditorModule editmod = GetModule(typeof(EditorModule)) as EditorModule;
            ClearAllAction clearaction = editmod.GetAction(typeof(ClearAllAction)) as ClearAllAction;
            if (clearaction != null)
            {
                clearaction.ActionPerformed(null, null);
            }
            editmod.UndoManager.DiscardAllEdits();
			editmod.ResetDocumentCount();
			editmod.FileName = null;
			editmod.Invalidate();

		}


		/// <summary>
		/// Makes this form the active form obeying max/min rules
		/// </summary>

		public void MakeActive()
		{
			// Runs on the UI thread and waits for it. Hiding and showing again, restoring a
			// minimized window and BringToForeground together put this window on top.
			if ( this.InvokeRequired ) 
			{
				this.Invoke( new InvokeDelegate( this.MakeActive ) );
				return;
			}

            Focus();

			Hide();

			Show();

			if ( this.WindowState == FormWindowState.Minimized )
			{
				this.WindowState = FormWindowState.Normal;
			}

            BringToForeground();

			Activate();

		}

		// Seed the clone with an empty doc. Just a fresh molecule, but no fresh view...
		internal void CleanUpAndHide() // from app for clone match
		{
		   // Undo history is dropped before the molecule is replaced, so nothing can be undone
		   // into the old document.
		   EditorModule em = EditorModule;
         if( em != null )
		   {
		      em.UndoManager.DiscardAllEdits();
            em.Molecule = new Molecule( em );
		   }
	      Hide(); 
		}

		private void DrawApp_Load(object sender, System.EventArgs e)
		{

            // A fully transparent window is not pulled to the foreground when it loads.
            if (this.Opacity > 0)
            {
                BringToForeground();
            }

		}
	}
}
