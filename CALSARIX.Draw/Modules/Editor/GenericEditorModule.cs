/*
 * Base UserControl for editor-style modules that routes work to the drawing tab the
 * SandDockManager reports as active. InitModule builds the widget tree and the keyboard shortcut
 * table from a configuration node. DrawingPanel, UndoManager and the per-tab file name
 * dictionaries all resolve through CurrentSMRC or the active tabbed document. Tools and actions
 * are cached per exact type and also recorded in dispose lists, so Dispose can release them. A
 * tool switch goes through GenericTool_Quiet, which cleans up the old tool, installs the new one
 * in every document tab, and restores the previous handler if Init fails.
 */
#region System imports;

using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing.Printing;
using System.IO;
using System.IO.IsolatedStorage;
using System.Reflection;
using System.Runtime.Serialization;
using System.Diagnostics;

using CALSARIX.Draw.Editor.EditorControl.actions;
using CALSARIX.Draw.Gui;
using CALSARIX.Draw.Interfaces;
using CALSARIX.Draw.Modules.Editor.Actions;
using CALSARIX.Draw.Nodes;
using CALSARIX.Draw.Rendering.WindowLessRichEdit;
using CALSARIX.Draw.Utils;
using CALSARIX.Draw.Modules.Editor.Tools;
using SD = System.Windows.Forms;
using TD.SandDock;
#endregion System imports;

#region Renderer imports

using CALSARIX.Draw.Undo;

#endregion Renderer imports

namespace CALSARIX.Draw.Modules.Editor
{
	/// <summary>
	///        Summary description for GenericEditModule, which is the base class for both
	///        EditorModule and FilterModule
	/// </summary>
	[EditorBrowsable(EditorBrowsableState.Never)]
	public abstract class GenericEditorModule : SD.UserControl, IModule, ISerializable, IControlHolder
	{
        /// <summary>The structure validation (chemistry check) settings, as the Renditor names them.</summary>
        public static class StructureCheck
        {
            /// <summary>
            /// NONE and ALL map directly onto the Renditor's Off and On validation modes, and no
            /// other mode is exposed here.
            /// </summary>
            public const CALSARIX.Draw.Renditor.Renditor.StructureValidationMode NONE = CALSARIX.Draw.Renditor.Renditor.StructureValidationMode.Off;
            public const CALSARIX.Draw.Renditor.Renditor.StructureValidationMode ALL = CALSARIX.Draw.Renditor.Renditor.StructureValidationMode.On;
        }

        /// <summary>Lays out the docked windows and toolbars (the editor module applies its preferences).</summary>
        protected virtual void SetWindowLayout() { }

        /// <summary>Redraws the rulers of the current document (the editor module has them).</summary>
        public virtual void RefreshRulers() { }


        public const string NEW = "new";
        public const string OPEN = "open";
        public const string SAVE = "save";
        public const string PRINT = "print";
        public const string CLEARALL = "clearall";
        public const string UNDO = "undo";
        public const string REDO = "redo";
        public const string CUT = "cut";
        public const string COPY = "copy";
        public const string PASTE = "paste";

        public PrinterSettings PrinterSettings = new PrinterSettings();

        //local filesystem provider
        private FileSystemProvider _localfsprovider;

        //the page settings
        private PageSettings _pageSettings;

        /// <summary>
        /// Kept here so that the EditorCursor getter returns the last cursor set, even when no tab
        /// received it.
        /// </summary>
        private SD.Cursor _cursor = SD.Cursors.Default;

        /// <summary>
        /// The current preferences file name; PreferencesFileName puts "default.xml" back whenever
        /// an empty string is assigned.
        /// </summary>
        private string _prefsFileName = "default.xml";
        private string _InitialPrefsFileName = "default.xml";
        private string _CorporatePrefsFileName = string.Empty;

        #region Isolated storage related Pref Keys

        /// <summary>
        /// Created lazily by the IsolatedStorage property, then disposed and cleared in Dispose.
        /// </summary>
        private IsolatedStorageFile isolatedStorage;
        private string dataPath;

        /// <summary>
        /// User key under which DataPath stores the chosen data directory.
        /// </summary>
        private const string DataDirectory = "DataDirectory";

        #endregion Isolated storage related Pref Keys

        /// <summary>
        /// Created on first access and cached afterwards. Init runs only when this module also
        /// implements IEditor; otherwise the provider is returned without Init. SetFileNameOnly
        /// uses it for new unnamed documents.
        /// </summary>
        internal FileSystemProvider LocalDiscFileSystemProvider
        {
            get
            {
                if(_localfsprovider == null)
                {
                    _localfsprovider = new LocalDiscFileSystemProvider();
                    if(this is IEditor)
                    {
                        _localfsprovider.Init(this as IEditor);
                    }
                }
                return _localfsprovider;
            }
        }

        #region Action hooks

        public void RunBeforeAction(object sender, EventArgs e)
        {
            // Forwards the hook to whatever tool is current when the action starts.
            GenericTool.RunBeforeAction(sender, e);
        }

        public void RunAfterAction(object sender, EventArgs e)
        {
            // The after-action hook is skipped when there is no active tab or its panel has no
            // canvas.
            if(DrawingPanel != null && DrawingPanel.RendererCanvas != null)
            {
                GenericTool.RunAfterAction(sender, e);
            }
        }

        #endregion Action hooks

        /// <summary>
        ///        Set Cursor
        /// </summary>
        public SD.Cursor EditorCursor
        {
            set
            {
                // The cursor is stored even when SandDockManager is null, so a later get still
                // reports it.
                _cursor = value;

                //cursor must be set to all tabs, otherwise the cursor will change, when entering a new tab
                if(SandDockManager != null)
                {
                    //Get all tabs
                    DockControl[] t = SandDockManager.GetDockControls();
                    if(t != null)
                    {
                        //go thu all tabs and set cursor
                        foreach(DockControl d in t)
                        {
                            // Only dock controls whose Tag is a renderer container get the cursor;
                            // any other dock control is left unchanged.
                            ScrollableMoleculeRendererContainer c = d.Tag as ScrollableMoleculeRendererContainer;
                            if(c != null)
                            {
                                c.DrawingPanel.Cursor = _cursor;
                            }
                        }
                    }
                }
            }
            get { return _cursor; }
        }

        /// <summary>
        /// Page settings of the current tab
        /// </summary>
        public virtual PageSettings PageSettings
        {
            get
            {
                // Created lazily. If the PageSettings constructor throws, the exception is
                // swallowed and null is returned. The next get then tries again, because the field
                // is still null.
                if(_pageSettings == null)
                {
                    try
                    {
                        _pageSettings = new PageSettings();
                    }
                    catch
                    {
                    }
                }

                return _pageSettings;
            }
            set { _pageSettings = value; }
        }

        #region Preferences Path Built-Up

        internal IsolatedStorageFile IsolatedStorage
        {
            get
            {
                if(isolatedStorage == null)
                {
                    // Fetched once from DrawUtil and reused until Dispose releases it.
                    isolatedStorage = DrawUtil.GetIsolatedStore();
                }

                return isolatedStorage;
            }
        }

        internal string DataPath
        {
            get
            {
                // The user key is read again on every get, so a value changed outside this
                // property is picked up. A missing or empty key falls back to the Desktop folder
                // and is written back, so later reads find a stored value.
                dataPath = DrawUtil.GetUserKey(DataDirectory);
                if(dataPath == null || dataPath.Length <= 0)
                {
                    dataPath = Environment.GetFolderPath(Environment.SpecialFolder.Desktop);
                    DrawUtil.SetUserKey(DataDirectory, dataPath);
                }

                return dataPath;
            }
            set
            {
                // Compares with the value cached by the last get or set and writes the user key
                // only when it differs.
                if(value != dataPath)
                {
                    dataPath = value;
                    DrawUtil.SetUserKey(DataDirectory, dataPath);
                }
            }
        }

        internal string PreferencesFileName
        {
            get { return _prefsFileName; }
            set
            {
                //assigning empty string always resets the filename to the default xml file name
                if(string.Empty.Equals(value))
                {
                    _prefsFileName = "default.xml";
                    return;
                }

                // A null value fails the empty-string check and is stored as null.
                _prefsFileName = value;
            }
        }

        bool _prefsModified;

        internal bool PreferencesModified
        {
            get { return _prefsModified; }
            set { _prefsModified = value; }
        }

        internal string InitialPreferencesFileName
        {
            get { return _InitialPrefsFileName; }
            set { _InitialPrefsFileName = value; }
        }

        internal string CorporatePreferencesFileName
        {
            get { return _CorporatePrefsFileName; }
            set { _CorporatePrefsFileName = value; }
        }

        internal bool HasCorporateDefault;
        internal bool UseCorporateDefault;
        internal bool HasPropertiesChanged;

        internal string PreferencesPathFileName
        {
            // The two parts are joined by plain concatenation, so any path separator has to come
            // from DefaultPreferencesPathString.
            get { return DrawUtil.DefaultPreferencesPathString + PreferencesFileName; }
        }

        #endregion Preferences Path Built-Up

        #region while printing: reroute print command to renderer

        /// <summary>
        /// This methods handles the printing of the application contents
        /// that calls this method when printing is invoked
        /// </summary>
        /// <param name="sender">The object from which this event originated</param>
        /// <param name="e">Some additional event data</param>
        public void DoPrint(object sender, PrintPageEventArgs e)
        {
            // Paints the active canvas onto the page graphics. An active tab with a drawing panel
            // is required here, because DrawingPanel is null otherwise.
            DrawingPanel.RendererCanvas.Paint(e.Graphics);
        }
        #endregion while printing: reroute print command to renderer

        #region ISerializeable implementation

        public void GetObjectData(SerializationInfo info, StreamingContext context)
        {
            // The serialization constructor reads back these same three keys with the same types,
            // so names and types must stay in step on both sides.
            info.AddValue("DrawingPanel", DrawingPanel, typeof(CanvasContainer));
            info.AddValue("parentModule", parentModule, typeof(IModule));
            info.AddValue("Shortcuts", Shortcuts, typeof(Hashtable));
            Console.WriteLine("Serialized DrawingPanel");
        }

        protected GenericEditorModule(SerializationInfo info, StreamingContext context)

        {
            DrawingPanel = (CanvasContainer)info.GetValue("DrawingPanel", typeof(CanvasContainer));
            parentModule = (IModule)info.GetValue("parentModule", typeof(IModule));
            Shortcuts = (Hashtable)info.GetValue("Shortcuts", typeof(Hashtable));
            Console.WriteLine("Serialized DrawingPanel");
        }

        #endregion ISerializeable implementation

        #region IModule overrides

        public abstract object Data
        {
            get;
            set;
        }


        public abstract bool OKToDoClosing();

        public abstract bool SaveConfiguration();

        public virtual void InitModule(IIntegrator integrator, IModule parent, Node moduleRoot)
        {
            // Layout is suspended before the widget tree is built from the configuration node.
            SuspendLayout();
            this.integrator = integrator;

            parentModule = parent;
            control = new XMLControls();
            SplashScreen.SplashScreen.SetReferencePoint();
            // A failure while building widgets is only shown in a message box. Initialization then
            // continues with the shortcut section.
            try
            {
                control.InitWidgetTree(moduleRoot as Widget, this);
            }
            catch(Exception ex)
            {
                System.Windows.Forms.MessageBox.Show(ex + " " + ex.StackTrace);
            }
            SplashScreen.SplashScreen.SetReferencePoint();

            // Last Scetion needed for Shortcuts
            ArrayList moduleList = moduleRoot.ChildrenTypes;
            Node shortcuts = moduleRoot.GetChild (XMLControls.SHORTCUTS);
            // Shortcuts stays null when the node has no shortcuts section or no shortcut children.
            if (shortcuts != null)
            {
                ArrayList shortcutList = shortcuts.GetChildrenOfType(XMLControls.SHORTCUT);
                if (shortcutList != null)
                {
                    Shortcuts = new Hashtable();
                    foreach (object o in shortcutList)
                    {
                        Widget ws = (Widget) o;
                        string keyString = ws.GetAttributeValue("char");
                        // Only entries whose "char" attribute is exactly one character are used.
                        // For example, char="a" with method and class attributes becomes
                        // Shortcuts['a']. A later entry with the same character overwrites an
                        // earlier one.
                        if (keyString.Length == 1)
                        {
                            string key = ws.GetAttributeValue("method");
                            string className = ws.GetAttributeValue("class");
                            char charCode = keyString[0];
                            EditorShortcut shortcut = new EditorShortcut(this, charCode, key, className);
                            Shortcuts[charCode] = shortcut;
                        }
                    }
                }
            }
        }

        public virtual void InitModule2()
        {
            // Installs the default tool through the quiet setter, so GenericToolChange is not
            // raised. DefaultTool has to be set before this runs.
            if (DefaultTool != null) GenericTool_Quiet = DefaultTool;
        }

        public virtual void InitModulePostPreferenceLoading() { }

		#endregion

		#region Rich Edit Specific

		/// <summary>
		/// Returns the active text host of the current canvas, or null when there is no drawing
		/// panel.
		/// </summary>
		public CTxtWinHostF GetActiveControl() 
		{
			CHostInstaller ins = GetHostInstaller();
			if (ins == null) return null;

            return (CTxtWinHostF)ins.GetActiveHst();
		}

		public CHostInstaller GetHostInstaller()
		{
            if (DrawingPanel == null) return null;
		    return DrawingPanel.RendererCanvas.HostInstaller;
		}

		#endregion

		#region generic Undo handling

		public ArrayList TranslatedSelection
		{
            get { return this.translatedSelection; }
            set { this.translatedSelection = value; }
		}

		/// <summary>
		/// Resolves to the undo manager of the active tab's drawing panel. It is null when there is
		/// no dock manager, no active document, or an active document whose Tag is not a renderer
		/// container.
		/// </summary>
		public DrawUndoManager2 UndoManager
        {
			get 
			{
                if (SandDockManager != null && SandDockManager.ActiveTabbedDocument != null)
                {
					ScrollableMoleculeRendererContainer smrc = (SandDockManager.ActiveTabbedDocument).Tag as ScrollableMoleculeRendererContainer;
					if (smrc != null)
					{
						return smrc.DrawingPanel.UndoManager;
					}
					return null;
				}
				return null;
			}

			set
			{
				// The setter expects an active tabbed document whose Tag is a renderer container.
				if (SandDockManager != null)
				{
					((SandDockManager.ActiveTabbedDocument).Tag as ScrollableMoleculeRendererContainer).DrawingPanel.UndoManager = value;
				}
			}
		}

		/// <summary>
		/// Each undo wrapper reads UndoManager again on every call, so it acts on whichever tab is
		/// active at that moment. Each one does nothing when there is no manager. Running is
		/// cleared after an end or abort.
		/// </summary>
		public void AbortUndoBlock()
		{
			if (UndoManager != null)
			{
				UndoManager.AbortUndoBlock();
				UndoManager.Running = false;
			}
		}

		public void EndUndoBlock(string s)
		{
			if (UndoManager != null)
			{
				UndoManager.EndUndoBlock(s);
				UndoManager.Running = false;
			}
		}

		public void EndUndoBlock()
		{
			EndUndoBlock(null);
		}

		/// <summary>
		/// Running is set before the block opens, and EndUndoBlock or AbortUndoBlock clears it
		/// again.
		/// </summary>
		public void BeginUndoBlock(string s)
		{
			if (UndoManager != null)
			{
				UndoManager.Running = true;
				UndoManager.BeginUndoBlock(s);
			}
		}

		public void BeginUndoBlock(string s, DrawCompoundEdit edit)
		{
			if (UndoManager != null)
			{
				UndoManager.Running = true;
				UndoManager.BeginUndoBlock(s, edit);
			}
		}

		public void ReOpenUndoBlock(string s)
		{
			if (UndoManager != null)
			{
				UndoManager.Running = true;
				UndoManager.ReOpenLastUndoBlock(s);
			}
		}
		#endregion

		#region generic tool handling & dispose for tools (wedges) & dialogs (non window)

		GenericEditorTool CurrentTool;

		internal GenericEditorTool GenericTool_Quiet
		{
			get { return CurrentTool;}
			set
			{
				// OldTool always records the tool that was current before this set. SwapTool uses
				// it to switch back.
				OldTool = CurrentTool;
				if (OldTool == value)
				{
					// Re-selecting the current tool only calls ReInit and skips cleanup. It then
					// still goes through installation and Init below.
					if (OldTool != null) OldTool.ReInit();
				}
				else
				{
					// The match is on the exact ConfigTemplateTool type. When the outgoing tool is
					// a sequence tool, either directly or inside a MultiTool, the template is
					// applied to that tool and the selected residues are replaced. The method then
					// returns without switching, so CurrentTool is unchanged.
					if (value != null && value.GetType().Equals(Type.GetType("CALSARIX.Draw.Modules.Editor.Tools.ConfigTemplateTool")))
					{
						ConfigTemplateTool t = value as ConfigTemplateTool;
						SequenceToolBase sq = null;
						if (OldTool is SequenceToolBase)
						{
							sq = OldTool as SequenceToolBase;
						}
						else if (OldTool is MultiTool)
						{
							sq = (SequenceTool) ((OldTool as MultiTool).FindTool(typeof(SequenceEditorTool)));
						}
						if (sq != null)
						{
							sq.SetTemplate(t.TemplateMolecule, t.Button);
							if (DrawingPanel != null) sq.ReplaceSelectedResidues(t.TemplateMolecule, DrawingPanel.RendererCanvas);
							return; // Do NOT reset to LassoTool
						}
					}

					if (OldTool != null)
					{
						// The outgoing tool is cleaned up and its button unchecked before the new
						// tool is installed.
						OldTool.CleanUp();
						if (OldTool.Button != null) OldTool.Button.Checked = false;
					}
				}

				bool init = true;
				// This captures the handler in use before the switch, taken from the panel when
				// there is one and otherwise from CurrentTool, which still holds the old tool
				// here. It is restored if Init fails.
				object problemTool = (DrawingPanel != null) ? DrawingPanel.ActionHandler : CurrentTool;

				// The new tool becomes the action handler of every document tab and becomes
				// CurrentTool before its Init runs.
				SetToolHandlerInTabs(value);
				CurrentTool = value;
				
				try
				{
					// A null value throws at this call and so also takes the failure path below.
					init = value.Init();
				}
				catch(Exception e)
				{
					Log.Error(e);
					init = false;
				}

				// On success the tool's button is pushed, if it has one.
				if (init)
				{
					if (value.Button != null)
					{
						value.PushButton();
					}
				}
				else
				{
					//activate old tool
					SetToolHandlerInTabs(problemTool);
					CurrentTool = problemTool as GenericEditorTool;
				}
			}

		}

		private void SetToolHandlerInTabs(object value)
		{
			// Only dock controls in the Document situation are updated. The value must be a
			// CanvasAdapter or null, because the cast below throws for any other type.
			DockControl[] t = SandDockManager.GetDockControls(DockSituation.Document);
			foreach (DockControl d in t)
			{
				ScrollableMoleculeRendererContainer c = d.Tag as ScrollableMoleculeRendererContainer;
				if (c != null)
				{
					c.DrawingPanel.ActionHandler = (CanvasAdapter)value;
				}
			}
		}

		public event GenericToolChangeEventHandler GenericToolChange;

		public GenericEditorTool GenericTool
		{
			get { return GenericTool_Quiet; }
			set
			{
				// UpcomingTool is recorded before the switch, so it holds the requested tool even
				// when the switch does not take effect.
				UpcomingTool = value;

				GenericTool_Quiet = value;

				// The event fires only when the switch took effect. A failed Init, or a template
				// applied to the sequence tool, leaves a different CurrentTool, so no event is
				// raised.
				if (GenericToolChange != null && GenericTool_Quiet == value)
				{
					GenericToolChange (value);
				}
			}
		}

		/// <summary>
		/// Returns the current tool when it is an instance of the type, otherwise the matching tool
		/// inside a current MultiTool, and otherwise null. A null current tool yields null.
		/// </summary>
		public object FindTool(Type toolClass)
		{
			GenericEditorTool t = GenericTool;
			object result = null;
			if (toolClass.IsInstanceOfType(t)) 
			{
				result = t;
			}
			else if (t is MultiTool)
			{
				result = (t as MultiTool).FindTool(toolClass);
			}
			return result;
		}

		public TextTool GetTextToolIfActive()
		{
			return FindTool(typeof(TextTool)) as TextTool;
		}

        public GenericEditorTool GetLassoTool()
        {
            // The lasso tool is looked up in MultiTools under the key "LassoTool" and is null when
            // no such entry exists.
            return MultiTools["LassoTool"] as GenericEditorTool;
        }

        public SequenceTool GetSequenceToolIfActive()
        {
            SequenceTool result;
            // SequenceEditorTool, a SequenceTool subtype, is looked for first; only when it is
            // absent is any SequenceTool accepted.
            result = FindTool(typeof (SequenceEditorTool)) as SequenceEditorTool;
            if (result == null)
            {
                result = FindTool(typeof (SequenceTool)) as SequenceTool;
            }
            return result;
        }

        public BondTool GetBondToolIfActive()
        {
            BondTool result;
            // Returns the BondTool that is current or is part of the current MultiTool, or null.
            result = FindTool(typeof (BondTool)) as BondTool;
            if (result == null)
            {
                result = FindTool(typeof (BondTool)) as BondTool;
            }
            return result;
        }

        internal ArrayList DialogsForDispose = new ArrayList();
        /// <summary>
        /// Add a dialog for dispose-on-close-handling
        /// </summary>
		internal void AddDialog(System.IDisposable dialog)
		{
            // Each dialog is listed once and is disposed by Dispose.
            if (DialogsForDispose.Contains(dialog) == false)
            {
                DialogsForDispose.Add(dialog);
            }
        }

        internal ArrayList ToolsForDispose = new ArrayList();

        protected Hashtable Tools = new Hashtable();
        internal Hashtable MultiTools = new Hashtable();
        
		public void AddTool(GenericEditorTool tool)
		{
			// The dispose list keeps every distinct instance. The Tools map is keyed by exact
			// runtime type, so a second tool of the same type replaces the lookup entry, while
			// both instances stay in the dispose list.
			if (ToolsForDispose.Contains(tool) == false)
			{
				ToolsForDispose.Add(tool);
			}
            Tools[tool.GetType()] = tool;
		}

		public GenericEditorTool GetTool(Type t)
		{
			return GetTool(t, false);
		}

		public GenericEditorTool GetTool(Type t, bool CreateIfNotFound)
		{
			GenericEditorTool tool = Tools[t] as GenericEditorTool;
			if (tool == null && CreateIfNotFound)
			{
                // Activator needs a constructor that takes this module plus one further reference
                // parameter, which receives null. Without such a constructor, CreateInstance
                // throws. The new tool is registered, so later lookups return the same instance.
                object[] args = new object[] { this, null };
                tool = Activator.CreateInstance(t, args) as GenericEditorTool;
                AddTool(tool);
			}
			return tool;
		}

		public virtual object GetMutliToolFor(Type toolClass)
		{
			// Every value in MultiTools is cast to MultiTool. Hashtable order is not fixed, so
			// when several MultiTools contain the type, which one is returned is not defined.
			foreach (object o in MultiTools.Values)
			{
				MultiTool mt = (MultiTool) o;
				if (mt.FindTool(toolClass) != null)
				{
					return mt;
				}
			}
			return null;
		}

        internal ArrayList ActionsForDispose = new ArrayList();

        private Hashtable Actions = new Hashtable();

        public void AddAction(GenericEditorAction action)
        {
            if (ActionsForDispose.Contains(action) == false)
            {
                ActionsForDispose.Add(action);
            }
            // Actions follow the same rules as tools: one dispose entry per instance and one
            // lookup entry per exact type.
            Actions[action.GetType()] = action;
        }

        public GenericEditorAction GetAction(Type t)
        {
            return GetAction(t, false);
        }

        public GenericEditorAction GetAction(Type t, bool CreateIfNotFound)
        {
            GenericEditorAction action = Actions[t] as GenericEditorAction;
            if(action == null && CreateIfNotFound)
            {
                // Same constructor requirement as GetTool: this module plus one reference
                // parameter, which receives null.
                object[] args = new object[] { this, null };
                action = Activator.CreateInstance(t, args) as GenericEditorAction;
                AddAction(action);
            }
            return action;
        }

        public object GetToolOrAction(Type t)
        {
            // Looks up tools first, then actions, and creates neither.
            object o = GetTool(t);
            if(o == null) o = GetAction(t);
            return o;
        }

        public void SetDefaultTool(GenericEditorTool t)
		{
			DefaultTool = t;
		}

		private GenericEditorTool defaultTool = null;

		public GenericEditorTool DefaultTool
		{
            get { return this.defaultTool; }
            set { this.defaultTool = value; }
		}

		internal GenericEditorTool OldTool = null;

        protected GenericEditorTool UpcomingTool = null;

		public void SwapTool(bool dontunselect)
		{
			if (dontunselect)
			{
				// The flag is set only for the duration of this swap.
				DontUnselectDuringToolInit = true;
				SwapTool();
				DontUnselectDuringToolInit = false;
			} 
			else
			{
				SwapTool();
			}
		}

		public void SwapTool()
		{
			// Hack to not recreate 
			if (DrawingPanel.ActionHandler == GetLassoTool() && OldTool != null)
			{
				GenericTool = OldTool;
			}
			else
			{
				GenericTool = GetLassoTool();
			}
		}

		internal bool DontUnselectDuringToolInit = false;

        #endregion

        #region variables

        protected IIntegrator integrator;
        protected IModule parentModule;
        private XMLControls control;
        /// <summary>
        /// Maps a single character to its EditorShortcut; it is filled by InitModule and read by
        /// ProcessDialogChar.
        /// </summary>
        private Hashtable Shortcuts;
        internal SandDockManager SandDockManager;
        /// <summary>
        /// The container of the active tab; DrawingPanel reads and writes through it.
        /// </summary>
        internal ScrollableMoleculeRendererContainer CurrentSMRC;
        private ArrayList translatedSelection;
        private System.ComponentModel.Container components;
        #endregion

        #region Contructor & Dispose

        protected GenericEditorModule()
        {
            // This call is required by the Windows.Forms Designer.
            InitializeComponent();
        }

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if(disposing)
            {
                GenericToolChange = null;
                defaultTool = null;
                // Tools, actions and dialogs are disposed in that order. Their lists are then set
                // to null, so adding tools or actions after Dispose would throw.
                foreach(GenericEditorTool e in ToolsForDispose)
                {
                    e.Dispose();
                }
                ToolsForDispose = null;
                Tools = null;
                foreach (GenericEditorAction action in ActionsForDispose)
                {
                    action.Dispose();
                }
                ActionsForDispose = null;
                Actions = null;
                foreach(IDisposable o in DialogsForDispose)
                {
                    o.Dispose();
                }
                DialogsForDispose = null;

                //Cleanup Isolated Store
                if(isolatedStorage != null)
                {
                    isolatedStorage.Dispose();
                    isolatedStorage = null;
                }

                if(components != null)
                {
                    components.Dispose();
                }

                Shortcuts = null;
                control = null;
            }
            base.Dispose(disposing);
            // This runs after the base disposal and clears the panel of CurrentSMRC, if one is
            // set.
            if(disposing) DrawingPanel = null;
        }
        #endregion

        #region Component Designer generated code

        /// <summary>
        /// This method is required for Windows Forms designer support.
        /// </summary>
        private void InitializeComponent()
        {
            this.Name = "EditorModule";
        }

        #endregion

        /// <summary>
        /// Keyed by the path string exactly as given to GetAssembly.
        /// </summary>
        private Hashtable assemblies = new Hashtable();

        /// <summary>
        /// File locations and display names are kept per tab and keyed by the tab's DockControl.
        /// </summary>
        protected Dictionary<DockControl, FileLocation> filenames = new Dictionary<DockControl, FileLocation>();

        protected Dictionary<DockControl, string> filenameswithoutpath = new Dictionary<DockControl, string>();

        /// <summary>
        /// Number used for the next unnamed document; it starts at 1 and ResetDocumentCount sets it
        /// back to 1.
        /// </summary>
        private int documentcount = 1;

        protected override bool ProcessDialogChar(char charCode)
        {
            // Shortcuts stays null when the configuration had no shortcut section. The character
            // then goes straight to the base handling.
            EditorShortcut e = Shortcuts != null ? Shortcuts[charCode] as EditorShortcut : null;
            // A matching shortcut runs and returns true, which consumes the character.
            if (e!= null)
            {
                e.RunShortcut();
                return true;
            }
            return base.ProcessDialogChar(charCode);
        }

        /// <summary>
        /// Toogle Debug output
        /// </summary>
        public void ToggleDebug()
        {
            Log.LogErrors = ! Log.LogErrors;
            System.Windows.Forms.MessageBox.Show("Log errors: " + Log.LogErrors, "Toggle debug"); 
        }

        /// <summary>
        /// Get Assembly given the path to the DLL
        /// </summary>
        /// <param name="path"></param>
        /// <returns></returns>
        public Assembly GetAssembly(string path)
        {
            // Each path is loaded once. A newly loaded assembly is cached and reported through
            // DrawUtil.NoteAddIn; later calls with the same path string return the cached one.
            Assembly result = (Assembly) assemblies[path];
            if (result == null)
            {
                result = Assembly.LoadFrom(path);
                if (result != null)
                {
                    assemblies[path] = result;
                    DrawUtil.NoteAddIn(result);
                }
            }
            return result;
        }

        //--
        // IControlHolder
        // Support Class for Event/Property Serialisation and Cleanup
        //

        private ArrayList controls = null;

        private ArrayList commands = null;

        /// <summary>
        /// Controls and commands are kept in parallel lists, so equal indexes pair them up.
        /// Duplicate commands are allowed.
        /// </summary>
        public void AddControl(System.ComponentModel.Component control, string command)
        {
            if (this.controls == null) this.controls = new ArrayList();
            if (this.commands == null) this.commands = new ArrayList();
            this.controls.Add(control);
            this.commands.Add(command);
        }

        public System.ComponentModel.Component GetControl(string command)
        {
            // Needs at least one earlier AddControl call, because the lists are created there.
            // With duplicate commands, the first match wins.
            if (this.commands.IndexOf(command) >= 0)
            {
                return this.controls[this.commands.IndexOf(command)] as System.ComponentModel.Component;
            }
            return null;
        }

        public void RemoveControl(string command)
        {
            // Only the first entry for the command is removed, from both lists at the same index.
            // Like GetControl, this needs AddControl to have run first.
            int ix = this.commands.IndexOf(command);
            if (ix >= 0)
            {
                this.controls.RemoveAt(ix);
                this.commands.RemoveAt(ix);
            }
        }

        internal static void CleanupEditorObjectForcibly(System.Collections.ArrayList recurringSync, object o)
		{
            // The list records every object already visited, and a repeat visit returns at once.
            // This stops cycles between tools and actions from recursing without end.
            if (recurringSync.Contains(o) == false)
            {
                recurringSync.Add(o);
            }
            else
            {
                return;
            }
            // Instance fields from GetFields include inherited public and protected ones. Private
            // fields declared in base classes are not returned; FlattenHierarchy has no effect on
            // instance fields.
            FieldInfo[] pis = o.GetType().GetFields(BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance | BindingFlags.FlattenHierarchy);
			foreach (FieldInfo fi in pis)
			{
                // Action and tool fields are handed to their own CleanupForcibly with the same
                // visited list. Other fields are changed only when they carry a CleanupHint, and
                // fields without one are left alone.
                if (typeof(GenericEditorAction).IsAssignableFrom(fi.FieldType))
                {
                    GenericEditorAction gea = (GenericEditorAction)fi.GetValue(o);
                    if (gea != null)
                    {
                        gea.CleanupForcibly(recurringSync);
                    }
                } else
				if (typeof(GenericEditorTool).IsAssignableFrom(fi.FieldType))
				{
					GenericEditorTool get = (GenericEditorTool) fi.GetValue(o);
					if (get != null) 
					{
				 		get.CleanupForcibly(recurringSync);
					}
				} 
				else
				{
					CleanupHint chfi = (CleanupHint ) Attribute.GetCustomAttribute(fi, typeof(CleanupHint), true);
					if (chfi != null)
					{
						switch(chfi.hint)
						{
                            case CleanupHint.Hint.NoChange: break;
							// Setting fails, for example on a value-type field or a value of the
							// wrong type. The exception is ignored and the field keeps its value.
							case CleanupHint.Hint.SetNull:
								try
								{
									fi.SetValue(o, null);
								} catch(Exception)
								{
								}
								break;
							case CleanupHint.Hint.SetValue:
								try
								{
									fi.SetValue(o, chfi.value);
								} catch(Exception)
								{
								}
								break;
							case CleanupHint.Hint.ClearList:
								object fio = fi.GetValue(o);
                                if (fio != null)
                                {
                                    try
                                    {
                                        // Calls a public parameterless Clear on the field's
                                        // runtime type. When no such method exists, GetMethod
                                        // returns null and the resulting exception is ignored.
                                        fio.GetType().GetMethod("Clear", new Type[] { }).Invoke(fio, BindingFlags.InvokeMethod | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance, null, new object[] { }, null);
                                    }
                                    catch (Exception)
                                    {
                                    }
                                }
								break;
						}
					}
				}
			}
		}

        #region properties implementation

        public CanvasContainer DrawingPanel
        {
            get
            {
                // Null when there is no active container. The setter does nothing in that case,
                // and any value that is not a MoleculeRendererContainer is stored as null.
                return CurrentSMRC != null ? CurrentSMRC.DrawingPanel : null;
            }
            set
            {
                if(CurrentSMRC != null)
                {
                    CurrentSMRC.DrawingPanel = value as MoleculeRendererContainer;
                }
            }
        }

        public XMLControls Control
        {
            get
            {
                return control;
            }
        }

        public bool IsThreeLetterDisplay { get; set; }

        public IIntegrator Integrator
        {
            get { return integrator; }
        }

        public System.Windows.Forms.Form ApplicationForm
        {
            get
            {
                // Null when the integrator is not a Form.
                return integrator as System.Windows.Forms.Form;
            }
        }

        public IModule ParentModule
        {
            get
            {
                return parentModule;
            }
        }


        public bool NeedsSaving
        {
            get
            {
                // Without an active undo manager the document counts as unmodified.
                if (UndoManager == null) return false;
                return UndoManager.NeedsSaving;
            }
        }

        private void SetStructureNameInTabAndWindowTitle()
        {
            try
            {
                if (filenameswithoutpath.ContainsKey(SandDockManager.ActiveTabbedDocument))
                {
                    string filename = filenameswithoutpath[SandDockManager.ActiveTabbedDocument];
                    string cuttedTitle = filename;
                    // Names longer than 12 characters are cut to their first 10 plus "...". For
                    // example, "molecule_final.mol" becomes "molecule_f...", while a 12-character
                    // name is kept whole. The tooltip and the window title always show the full
                    // name.
                    if (filename != null && filename.Length > 12)
                    {
                        cuttedTitle = cuttedTitle.Substring(0, 10) + "...";
                    }
                    //Set tab
                    if(filename != null)
                    {
                        SandDockManager.ActiveTabbedDocument.Text = cuttedTitle + (NeedsSaving ? " *" : string.Empty);
                        //Set tab tooltip
                        SandDockManager.ActiveTabbedDocument.ToolTipText = filename + (NeedsSaving ? " *" : string.Empty);
                        //Set main window title
                        integrator.FileName = filename + (NeedsSaving ? " [modified]" : string.Empty);
                    }
                }

                //If we edit the residue rename the tab
                if (this is EditorModule && SandDockManager.ActiveTabbedDocument == (this as EditorModule).SequenceEditTab)
                {
                    SandDockManager.ActiveTabbedDocument.Text = "Edit Residue" + (NeedsSaving ? " *" : string.Empty);
                }
            }
            catch{}
        }

        public void ResetNeedsSaving()
        {
            if (UndoManager != null)
            {
                // The modified state is cleared first so that the refreshed titles drop " *" and "
                // [modified]".
                UndoManager.ResetNeedsSaving();
            }
            //Set tab and window title
            SetStructureNameInTabAndWindowTitle();
        }

        public virtual void UpdateNeedsSavingState(object sender, StateChangedEventArgs e)
        {
            if (SandDockManager.ActiveTabbedDocument != null)
            {
                //Set tab and window title
                SetStructureNameInTabAndWindowTitle();

                EditorModule em = this as EditorModule;
                if (em != null) em.RefreshRulers();
            }
            else
            {
                // With no active document, the main window's file name is cleared.
                integrator.FileName = string.Empty;
            }
        }

        //Sets both file name on disk and the file name without path for the in order to save last file, used to catch default value
        public FileLocation FileName
        {
            get 
            {
                // The Dictionary indexer throws when the active tab has no entry yet.
                return filenames[SandDockManager.ActiveTabbedDocument];
            }
            set
            {
                // Assigning a name also clears the modified state.
                SetFileNameOnly(value);
                ResetNeedsSaving();
            }
        }

        //Sets both file name on disk and the file name without path for the in order to save last file, used to catch default value
        internal void SetFileNameOnly(FileLocation loc)
        {
            if(loc != null)
            {
                filenames[SandDockManager.ActiveTabbedDocument] = loc;
                // Only the part after the last DirectorySeparatorChar is kept. For example, with
                // '\\' as the separator, "C:\\data\\a.mol" has its last separator at index 7 and
                // gives "a.mol". A separator at index 0 or 1 keeps the whole string.
                int lastdelimiter = loc.Filename.LastIndexOf(Path.DirectorySeparatorChar);
                filenameswithoutpath[SandDockManager.ActiveTabbedDocument] = (lastdelimiter > 1) ? loc.Filename.Substring(lastdelimiter + 1) : loc.Filename;
            }
            else
            {
                //generate a new a file name
                string newfilename = NewFileFileName + documentcount.ToString();
                filenameswithoutpath[SandDockManager.ActiveTabbedDocument] = newfilename;
                filenames[SandDockManager.ActiveTabbedDocument] = new FileLocation(newfilename, LocalDiscFileSystemProvider);
                documentcount++;
            }

            //Set tab and window title
            SetStructureNameInTabAndWindowTitle();
        }

        //Used by save as, so that while selecting a new file name the register window will show the default file name
        internal void ResetDocumentCount()
        {
            // The next unnamed document is numbered 1 again.
            documentcount = 1;
        }
        public const string NewFileFileName = "Unnamed";
        #endregion preoperties implemenation
    }
}
