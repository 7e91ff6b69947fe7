/*
 * Hosts a chemical structure display that opens a shared editor window (DrawApp) on double-click
 * or from its Edit menu, then takes the edited structure back when the editor is hidden. A static
 * table maps each EditorTag to one DrawApp, so several Renditors with the same tag share one
 * editor; the DrawApp's Renditor property marks which one currently owns it. Edit copies the
 * molecule and preferences into the editor through Init_draw_BeforeShowing and SetData, while this
 * control shows a hatched overlay, a wait cursor and no context menu. _draw_VisibleChanged undoes
 * that overlay state when the editor hides, and FireEditorReturned releases ownership. Depending
 * on bDoAuxThreading and whether the host form is modal, the editor is built on this thread, as a
 * modal dialog, or on one static background STA thread.
 */
using CALSARIX.Draw.Chemistry;
using CALSARIX.Draw.Editor;
using CALSARIX.Draw.Modules.Editor;
using CALSARIX.Draw.Nodes;
using CALSARIX.Draw.Renderer;
using CALSARIX.Draw.Renderer.Preferences;
using CALSARIX.Draw.Rendering;
using CALSARIX.Draw.Undo;
using CALSARIX.Draw.Utils;
using System;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.IO;
using System.Runtime.InteropServices;
using System.Threading;
using System.Windows.Forms;

namespace CALSARIX.Draw.Renditor
{
    [ToolboxBitmap(typeof(DrawApp), "Renditor.ico")]
    [Guid("FCE57399-E34B-45ce-881B-5FDFF3583307")]
    [ComVisible(true)]
    [ClassInterface(ClassInterfaceType.AutoDispatch)]
    [ComSourceInterfaces(typeof(IRenditorEvents))]

    public class Renditor : CALSARIX.Draw.Renderer.Renderer, CALSARIX.Draw.Interfaces.IRenditor
    {

        /// <summary>
        /// Stream handed to every DrawApp constructor as its XML configuration; it may be null.
        /// </summary>
        public System.IO.Stream XMLConfig;
        private bool _useLocalXMLConfig = false;
        public object EditorTag;
        /// <summary>
        /// True while an editor is open for this control; OnPaint then draws the hatch and
        /// _menu_Popup disables the menu items.
        /// </summary>
        protected bool _showHatched = false;
        /// <summary>
        /// Context menu item wired to _editMenu_Click; EditingEnabled adds it to or removes it from
        /// the menu.
        /// </summary>
        protected System.Windows.Forms.ToolStripMenuItem _editMenu;
        protected System.Windows.Forms.ToolStripMenuItem _clearMenu;
        /// <summary>
        /// Hash code of the thread that constructed the control, compared in
        /// RenditorEvent_StructureChanged to decide whether the COM event can be raised directly.
        /// </summary>
        private readonly int m_nMyThreadHasCode;
        private DrawApp _draw;

        [DllImport("user32.dll")]
        public static extern bool SetForegroundWindow(IntPtr hWnd);
        public event EditorReturnedHandler EditorReturned;
        /// <summary>
        /// Chooses the threading path: when set, non-modal editors are built on the shared
        /// auxiliary thread and structure events are marshalled back to the constructing thread.
        /// </summary>
        private bool bDoAuxThreading;

        /// <summary>
        /// Hides the editor without validating, and only when one exists and is visible; the
        /// resulting VisibleChanged then clears the hatched state.
        /// </summary>
        public virtual void CancelEditor()
        {
            if (TheDrawApp != null && TheDrawApp.Visible)
            {
                TheDrawApp.CancelEditing(null, false);
            }
        }

        public bool UseLocalXMLConfig
        {
            get { return _useLocalXMLConfig; }
            set { _useLocalXMLConfig = value; }
        }

        private bool _editingEnabled = true;

        /// <summary>
        /// The flag is checked by Edit, so while it is false double-clicks and the Edit item do
        /// nothing.
        /// </summary>
        [Description("Specifies whether this Renditor enables editing. If <c>true<c>, the end-user can launch an Editor by double-clicking and also right-click to get a context menu that allows edit and copy. If false, structures can only be rendered. Default: true")]
        public bool EditingEnabled
        {
            get
            {
                return _editingEnabled;
            }
            set
            {
                // Menu membership changes only on a real change of value, so the same item is
                // never added twice; once re-added it goes to the end of the menu.
                if (_editingEnabled != value)
                {
                    if (this.ContextMenuStrip != null && this.ContextMenuStrip.Items != null)
                    {
                        if (value)
                        {
                            this.ContextMenuStrip.Items.Add(_editMenu);
                        }
                        else
                        {
                            this.ContextMenuStrip.Items.Remove(_editMenu);
                        }
                    }
                    _editingEnabled = value;
                }
            }
        }

        [Description("Specifies whether this Renditor enables clearing. Default: true")]
        public bool ClearingEnabled
        {
            // Reports false when the Clear item does not exist, and the setter then does nothing,
            // so the value is not remembered.
            get
            {
                return _clearMenu != null && _clearMenu.Enabled;
            }
            set
            {
                if (_clearMenu != null)
                {
                    _clearMenu.Enabled = value;
                }
            }
        }

        private string _renditorName;
        private StructureValidationMode _structureValidation = StructureValidationMode.On;

        /// <summary>
        /// Specifies whether or not to turn on/off the structure validation (Chemistry check warning).
        /// </summary>
        public enum StructureValidationMode
        {
            /// <summary>
            /// Structure validation is on.
            /// </summary>
            On = 1,

            /// <summary>
            /// Structure validation is off.
            /// </summary>
            Off = 0
        }

        [Category("Validation")]
        [Description("Specifies whether or not to turn on/off the structure validation (Chemistry check warning). Default: On")]
        [DefaultValue(StructureValidationMode.On)]
        public StructureValidationMode StructureValidation
        {
            get
            {
                return _structureValidation;
            }
            set
            {
                _structureValidation = value;
            }
        }

        public string RenditorName
        {
            get
            {
                // Falls back to the control's Name, which the constructor sets to "Renditor".
                if (_renditorName != null)
                {
                    return _renditorName;
                }
                return Name;
            }
            set
            {
                _renditorName = value;
            }
        }

        /// <summary>
        /// The shorter constructors chain down to the four-argument one, with no tag and the
        /// "default.xml" preferences file.
        /// </summary>
        public Renditor()
            : this(null)
        {
        }

        public Renditor(string name)
            : this(name, null)
        {
        }

        public Renditor(string name, object editortag)
            : this(name, editortag, "default.xml")
        {
        }

        private EventHandler _eventHandler;

        /// <summary>
        /// Only a non-null name or tag overrides the defaults; a null tag is later replaced by this
        /// control itself in Edit or InitDrawApp.
        /// </summary>
        public Renditor(string name, object editortag, string prefsFileName)
            : base(prefsFileName)
        {
            _eventHandler = new EventHandler(_draw_VisibleChanged);
            if (editortag != null)
            {
                EditorTag = editortag;
            }
            if (name != null)
            {
                _renditorName = name;
            }

            // The Edit and Clear items are added after whatever the base renderer already put into
            // its context menu.
            _editMenu = new System.Windows.Forms.ToolStripMenuItem();
            _editMenu.Text = "Edit";
            _editMenu.Click += new EventHandler(_editMenu_Click);
            ContextMenuStrip.Items.Add(_editMenu);

            _clearMenu = new System.Windows.Forms.ToolStripMenuItem();
            _clearMenu.Text = "Clear";
            _clearMenu.Click += new EventHandler(_clearMenu_Click);
            ContextMenuStrip.Items.Add(_clearMenu);

            Name = "Renditor";
            // A double-click goes through the same handler as the Edit menu item, so it is subject
            // to EditingEnabled too.
            DoubleClick += new EventHandler(_editMenu_Click);
            m_nMyThreadHasCode = System.Threading.Thread.CurrentThread.GetHashCode();
            // Preference holds executable file names separated by '|'; each one is compared with
            // this process's executable name, ignoring case.
            string[] apps = Preferences.AppsNeedingAuxThreading.Split('|');
            FileInfo fi = new FileInfo(System.Windows.Forms.Application.ExecutablePath);
            string myExe = fi.Name;
            foreach (string app in apps)
            {
                if (string.Compare(myExe, app, true) == 0)
                {
                    bDoAuxThreading = true;
                    break;
                }
            }
            // Mono's X11 driver serves one UI thread only, so there the editor runs on this thread.
            bDoAuxThreading = Type.GetType("Mono.Runtime") == null;
            this.StructureChanged += new EventHandler(RenditorEvent_StructureChanged);
            // The tray icon is static on DrawApp, so hiding it here affects every editor in the
            // process.
            DrawApp.DrawSystemTrayIcon.Hide();
        }

        protected DrawApp TheDrawApp
        {
            get
            {
                return _draw;
            }
        }

        [EditorBrowsable(EditorBrowsableState.Never)]
        private StructureScalingMode oldScalingMode = StructureScalingMode.ScaleToStdBond;
        /// <summary>
        /// Contains the value of <c>Preferences.StructureScalingMode</c> for the <c>Renditor</c> before it was launched.
        /// Needed because Renditor must override StructureScalingMode for cloned structures.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        public StructureScalingMode OldScalingMode
        {
            get
            {
                return oldScalingMode;
            }
            set
            {
                oldScalingMode = value;
            }
        }

        /// <summary>
        /// Always builds a new DrawApp and puts it in the table under EditorTag, replacing any
        /// editor already stored there; Edit later looks it up by that tag.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        public void InitDrawApp()
        {
            if (EditorTag == null)
                EditorTag = this;

            _draw = new DrawApp(this, XMLConfig);
            table[EditorTag] = _draw;
        }

        [EditorBrowsable(EditorBrowsableState.Never)]
        protected override void WndProc(ref Message m)
        {
            // On the auxiliary-threading path, message 2 makes this control close an editor it
            // still owns and drop its reference before the base handling runs.
            if (bDoAuxThreading)
            {
                if (m.Msg == 2 && _draw != null && _draw.Renditor == this)
                {
                    _draw.Close(true);
                    _draw = null;
                }
                base.WndProc(ref m);
            }
            else
            {
                base.WndProc(ref m);
            }
        }


        /// <summary>
        /// Adopts a newly built DrawApp, passes on the base preferences file name when there is
        /// one, and registers it in the shared table under the current EditorTag.
        /// </summary>
        private void Init_draw_TheFirstTime(DrawApp justCreatedInstance)
        {
            _draw = justCreatedInstance;
            if (base.PreferencesFileName != null)
                _draw.PreferencesFileName = base.PreferencesFileName;

            table[EditorTag] = _draw;
        }

        /// <summary>
        /// Must run on the editor's thread, which is why the auxiliary path calls it inside the
        /// delegate and the reuse path calls it through _draw.Invoke.
        /// </summary>
        private void Init_draw_BeforeShowing(Molecule m)
        {
            _draw.VisibleChanged += _eventHandler;

            Preferences.CopyTo(_draw.Preferences);

            // The renditor's own scaling mode is saved so RestorePreferences and a later takeover
            // can put it back, because the editor copy is forced to fit-box scaling.
            OldScalingMode = Preferences.StructureScalingMode;
            _draw.Preferences.StructureScalingMode = StructureScalingMode.ScaleToFitBox;
            _draw.Preferences.ShowMolWeightInStatusBar = false;

            SetData(m);

            // Ownership is set last, after the data has been loaded.
            _draw.Renditor = this;

        }

        private void _clearMenu_Click(object sender, EventArgs e)
        {
            Clear(sender, e);
        }

        /// <summary>
        /// Setting Molecule to null empties the display; subclasses may override to add to this.
        /// </summary>
        protected virtual void Clear(object sender, EventArgs e)
        {
            Molecule = null;
        }

        private void _editMenu_Click(object sender, EventArgs e)
        {
            Edit(sender, e);
        }

        /// <summary>
        /// Looks up the editor shared under EditorTag and follows one of three cases: visible and
        /// owned by another Renditor (take it over), visible and owned by this one (nothing
        /// happens), or not visible (build or reuse it).
        /// </summary>
        protected virtual void Edit(object sender, EventArgs e)
        {
            if (_editingEnabled)
            {
                if (EditorTag == null)
                {
                    EditorTag = this;
                }

                _draw = (DrawApp)table[EditorTag];

                // The editor always gets a copy, so edits never change this control's Molecule
                // until it is handed back through RenditorMolecule.
                Molecule m = Molecule != null ? Molecule.Copy : null;

                // If the DrawApp for this EditorTag is already created and visible
                if (_draw != null && _draw.Visible)
                {
                    // If this Renditor doesn't currently "own" the DrawApp
                    if (_draw.Renditor != this)
                    {
                        // Before a takeover, the previous owner gets the editor's current
                        // structure back through RenditorMolecule, which undoes the translation
                        // that SetData applied.
                        _draw.Renditor.RenditorMolecule = _draw.Data as Molecule;

                        _draw.Hide();
                        _draw.Preferences.CopyTo(_draw.Renditor.Preferences);

                        // The previous owner's scaling mode is reset from its OldScalingMode,
                        // because the copied preferences carry the editor's forced ScaleToFitBox.
                        _draw.Renditor.Preferences.StructureScalingMode = ((Renditor)_draw.Renditor).OldScalingMode;

                        // Subscribing here lets this control clear its hatch when the shared
                        // editor is hidden later.
                        _draw.VisibleChanged += _eventHandler;

                        _draw.Renditor = this;

                        Preferences.CopyTo(_draw.Preferences);


                        OldScalingMode = Preferences.StructureScalingMode;
                        _draw.Preferences.StructureScalingMode = StructureScalingMode.ScaleToFitBox;
                        _draw.Preferences.ShowMolWeightInStatusBar = false;

                        SetData(m);
                        ShowDraw();

                        _showHatched = true;
                        bak_cursor = Cursor;
                        Cursor = Cursors.WaitCursor;
                        contextmenustrip = ContextMenuStrip;
                        ContextMenuStrip = null;
                        if (_draw.WindowState == FormWindowState.Minimized)
                        {
                            _draw.WindowState = FormWindowState.Normal;
                        }
                        Invalidate();
                        return;
                    }
                }
                else
                {
                    // Paints the hatch at once through CreateGraphics, since the editor may take
                    // time to appear before the next OnPaint.
                    using (Graphics g = CreateGraphics())
                    {
                        using (Brush b = new HatchBrush(HatchStyle.Percent20, Color.DarkGray, Color.Empty))
                            g.FillRectangle(b, 0, 0, Width, Height);
                    }

                    _showHatched = true;
                    bak_cursor = Cursor;
                    Cursor = Cursors.WaitCursor;
                    contextmenustrip = ContextMenuStrip;
                    ContextMenuStrip = null;

                    //*** BEGIN Special X-Platform handling code

                    // Without auxiliary threading, the DrawApp is built and shown on this thread
                    bool byPassXPlatform = !bDoAuxThreading;
                    if (byPassXPlatform)
                    {
                        // When the DrawApp doesn't exist yet:
                        if (_draw == null)
                        {
                            // The first editor under this tag is built on the calling thread and
                            // stored in the table.
                            Init_draw_TheFirstTime(new DrawApp(this, XMLConfig));
                        }
                        else
                        {
                            // If "our" _draw instance is different than one in the table,
                            //    we have to build in the context of this thread.
                            // An example of that is a modal renditor. The table will contain
                            //    the "regular" movable _draw but the modal thread will be managing
                            //       its own modal DrawApp.
                            if (_draw.InvokeRequired)
                            {
                                _draw = null;
                                // The tabled editor belongs to another thread, so a new one is
                                // built here and replaces it under the same tag.
                                Init_draw_TheFirstTime(new DrawApp(this, XMLConfig));
                            }
                            else 
                            {
                                _draw.Renditor = this;
                            }
                        }

                        Init_draw_BeforeShowing(m);

                        ShowDraw();
                        return;
                    }

                    //*** END Special X-Platform handling code

                    // if we're non-modal, then we use the existing (or new) DrawApp

                    Form f = FindForm();
                    if (f != null && f.Modal)
                    {
                        // To make modal work, we change the Editor tag, so the modal one just "gets created"
                        object savedEditorTag = EditorTag;
                        try
                        {
                            // A tag unique to this control makes the table lookup empty, so the
                            // modal dialog always gets its own DrawApp; ShowDraw shows it with
                            // ShowDialog and does not return until it closes.
                            EditorTag = "modal_" + GetHashCode();
                            Init_draw_TheFirstTime(new DrawApp(this, XMLConfig));
                            Init_draw_BeforeShowing(m);
                            ShowDraw();
                        }
                        finally
                        {
                            // The temporary modal editor is disposed and removed from the table
                            // before the original tag is restored, so it is never reused.
                            if (table[EditorTag] != null)
                            {
                                ((DrawApp)table[EditorTag]).Dispose();
                                table.Remove(EditorTag);
                            }
                            EditorTag = savedEditorTag;
                        }
                    }
                    else
                    {
                        // _draw may be null if the user has closed the DrawApp.
                        // OR, it might exist BUT MIGHT NOT BE RUNNING ON THE EVENT THREAD

                        //CASE = _draw doesn't exist yet
                        if (_draw == null || _draw.IsDisposed)
                        {
                            // The lock makes sure only one caller creates the shared auxiliary
                            // thread; later calls find auxInvoker already set and skip straight to
                            // the Invoke.
                            lock (auxSync)
                            {
                                if (auxInvoker == null)
                                {
                                    // The thread runs its own message loop with Application.Run,
                                    // so controls created on it stay responsive for the life of
                                    // the process.
                                    auxThread = new Thread(() =>
                                    {
                                        System.Windows.Forms.Application.EnableVisualStyles();
                                        System.Windows.Forms.Application.OleRequired();

                                        // Forcing the handle binds auxInvoker to this thread, so
                                        // Invoke calls on it are run there.
                                        auxInvoker = new Control();
                                        IntPtr hwnd = auxInvoker.Handle;     // Create underlying HWND

                                        System.Windows.Forms.Application.Run();
                                    });
                                    // STA apartment and OLE initialization are needed for Windows
                                    // Forms features such as the clipboard on this thread.
                                    auxThread.SetApartmentState(ApartmentState.STA);
                                    auxThread.Name = "VelnorioDraw Renditor auxThread";
                                    auxThread.IsBackground = true;
                                    auxThread.Start();

                                    while (auxInvoker == null || !auxInvoker.IsHandleCreated) // its window is made just after it is set
                                    {
                                        Thread.Sleep(10);
                                    }
                                }
                            }
                            // The whole editor, including its handle, is created and set up on the
                            // auxiliary thread so it belongs to that thread's message loop.
                            auxDrawAppStart ads = (System.IO.Stream xmlConfig, Molecule molecule) =>
                            {
                                DrawApp d = new DrawApp(this, xmlConfig);
                                IntPtr hwnd = d.Handle;
                                Init_draw_TheFirstTime(d);
                                Init_draw_BeforeShowing(molecule);
                                d.Show();
                            };
                            // Invoke blocks the caller until the editor is built and shown on the
                            // auxiliary thread.
                            auxInvoker.Invoke(ads, XMLConfig, m);
                        }
                        else
                        {
                            // The existing editor is reused: setup is marshalled to its thread,
                            // then ShowDraw decides how to show it.
                            _draw.Renditor = this;
                            _draw.Invoke(new Init_draw_BeforeShowingDelegate(Init_draw_BeforeShowing), m);
                            ShowDraw();
                        }
                    }
                }
            }
        }
        [EditorBrowsable(EditorBrowsableState.Never)]
        protected delegate void FormShowDelegate();
        /// <summary>
        /// Shows the editor in one of three ways: as an owned dialog over a modal host form, which
        /// blocks; by marshalling Show and the foreground call onto the editor's thread; or
        /// directly followed by SetForegroundWindow.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        protected virtual void ShowDraw()
        {
            if (_draw != null)
            {
                Form f = FindForm();
                if (f != null && f.Modal)
                {
                    _draw.ShowDialog(f);
                }
                else if (_draw.InvokeRequired)
                {
                    _draw.Invoke(new FormShowDelegate(_draw.Show));
                    _draw.Invoke(new FormShowDelegate(MakeVisible));
                }
                else
                {
                    _draw.Show();
                    SetForegroundWindow(_draw.Handle);

                }
            }
        }
        private void MakeVisible()
        {
            SetForegroundWindow(_draw.Handle);
        }
        [EditorBrowsable(EditorBrowsableState.Never)]
        protected override void _menu_Popup(object sender, EventArgs e)
        {
            // While an editor is open, edit, copy and paste are turned off and the base popup
            // logic is skipped.
            if (this._showHatched)
            {
                this._editMenu.Enabled = this._copyMenu.Enabled = this._pasteMenu.Enabled = false;
            }
            else
            {
                base._menu_Popup(sender, e);
                _editMenu.Enabled = true;
            }
        }

        delegate void __SetCursorDelegate(Cursor cursor);
        /// <summary>
        /// The editor may be hidden on the auxiliary thread, so the cursor change is posted back to
        /// this control's thread with BeginInvoke.
        /// </summary>
        private void __SetCursor(Cursor cursor)
        {
            if (this.InvokeRequired)
            {
                this.BeginInvoke(new __SetCursorDelegate(__SetCursor), new object[] { cursor });
            }
            else
            {
                this.Cursor = cursor;
            }
        }

        /// <summary>
        /// Runs when the editor hides: removes the hatch, unsubscribes so the next Edit can
        /// subscribe again without a second handler, and restores the cursor and context menu saved
        /// in Edit.
        /// </summary>
        private void _draw_VisibleChanged(object sender, EventArgs e)
        {
            // Showing the editor raises VisibleChanged as well, so only a change to hidden does
            // the cleanup.
            if (sender != null && sender is System.Windows.Forms.Control && !(sender as Control).Visible)
            {
                _showHatched = false;
                this.Invalidate();

                if (_draw != null)
                {
                    _draw.VisibleChanged -= _eventHandler;
                }

                if (bak_cursor != null)
                {
                    __SetCursor(bak_cursor);
                    bak_cursor = null;
                }

                ContextMenuStrip = contextmenustrip;
            }
        }
        private Cursor bak_cursor;
        protected System.Windows.Forms.ContextMenuStrip contextmenustrip;

        /// <summary>
        /// Copies the editor's preferences back into this control and restores the scaling mode
        /// saved before editing; _draw must not be null here.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        public void RestorePreferences()
        {
            _draw.Preferences.CopyTo(Preferences);
            Preferences.StructureScalingMode = OldScalingMode;
        }

        [EditorBrowsable(EditorBrowsableState.Never)]
        protected override void OnPaint(System.Windows.Forms.PaintEventArgs e)
        {
            base.OnPaint(e);
            // The hatch is drawn after the base rendering so it covers the structure.
            if (_showHatched)
            {
                using (Brush b = new HatchBrush(HatchStyle.Percent20, Color.DarkGray, Color.Empty))
                {
                    e.Graphics.FillRectangle(b, 0, 0, Width, Height);
                }
            }
        }
        delegate void InvokeComEventDelegate(object sender, EventArgs e);

        /// <summary>
        /// Raises ComStructureChanged on the constructing thread when auxiliary threading is on;
        /// from any other thread it posts itself back with BeginInvoke and fires there.
        /// </summary>
        protected void RenditorEvent_StructureChanged(object sender, EventArgs e)
        {
            if (bDoAuxThreading)
            {
                if (System.Threading.Thread.CurrentThread.GetHashCode() == m_nMyThreadHasCode)
                {
                    if (ComStructureChanged != null)
                    {
                        // We are in the correct thread, so just fire the event
                        ComStructureChanged();
                    }
                }
                else
                {
                    // VB threading issues - Send a message (raise event) to thread that talks to VB
                    InvokeComEventDelegate d = new InvokeComEventDelegate(RenditorEvent_StructureChanged);
                    BeginInvoke(d, sender, e);
                }
            }
            else
            {
                if (ComStructureChanged != null)
                {
                    ComStructureChanged();
                }
            }
        }

        /// <summary>
        /// The getter returns Molecule itself; a null value is ignored, so the setter never clears
        /// the structure.
        /// </summary>
        public Molecule RenditorMolecule
        {
            get
            {
                return this.Molecule;
            }
            set
            {
                if (value != null)
                {
                    Molecule m = value;

                    if (_draw != null)
                    {
                        Point3d trans = _draw.RenditorTranslation;

                        if (trans != null)
                        {
                            // Reverses the shift SetData applied. For example, a translation of
                            // (300, 250) makes the returned molecule move by (-300, -250) back to
                            // where it started.
                            m.Translate(-trans.x, -trans.y);
                        }
                    }

                    Molecule = m;
                }
            }
        }

        /// <summary>
        /// Loads a molecule into the editor's EditorModule at actual-size scale, moves it near the
        /// document's top-left corner, clears undo history and resets the document as File &gt; New
        /// would.
        /// </summary>
        protected void SetData(Molecule m)
        {
            EditorModule em = _draw.GetModule(typeof(EditorModule)) as EditorModule;
            Canvas c = em.Renderer;

            c.OverallScale = c.ActualSizeScale;

            bool showSeqDisabled = false;

            if (!string.IsNullOrEmpty(MolfileString))
            {
                // These checks read this control's MolfileString, not m: TEMPLATE, SCL or CLASS
                // selects the Sequence Tool unless the default drawing tool is Automatic.
                if (MolfileString.Contains("TEMPLATE") || MolfileString.Contains("SCL") || MolfileString.Contains("CLASS"))
                {
                    if (em.prefs.DefaultDrawingTool != DefaultDrawingTool.Automatic)
                    {
                        em.ActivateToolBarButton("Sequence Tool");
                    }

                    // For these content markers the sequence view is turned off and the
                    // translation step below is skipped.
                    if (MolfileString.Contains("ESTATE=E") || MolfileString.Contains("SDS EXP"))
                    {
                        em.prefs.ShowSequenceView = false;
                        showSeqDisabled = true;
                    }
                }
            }

            if (!showSeqDisabled)
            {
                BoundingBox bb = null;
                if (m != null)
                {
                    bb = em.GetStructureBoundingBox(m);
                }
                else
                {
                    bb = null;
                }

                if (bb != null)
                {
                    // Reference corner is the left edge and the smaller of top and bottom; the
                    // target point is one twentieth of the document's width and height in object
                    // units. With left 100, top 50, bottom 200 and a target of (400, 300), the
                    // translation is (300, 250).
                    Point3d center = new Point3d(bb.Left, Math.Min(bb.Top, bb.Bottom));
                    Point3d point = new Point3d((c.DocumentWidth * Canvas.OBJECTUNITSPERINCH) / 20.0, (c.DocumentHeight * Canvas.OBJECTUNITSPERINCH) / 20.0);
                    Point3d translation = new Point3d((point.x - center.x), (point.y - center.y));
                    // The translation is stored on the editor so RenditorMolecule can undo it when
                    // the structure comes back.
                    _draw.RenditorTranslation = translation;
                    m.Translate(translation.x, translation.y);
                }
                else
                {
                    _draw.RenditorTranslation = null;
                }
            }

            // Any error while discarding undo history is ignored so loading still goes on.
            try
            {
                em.UndoManager.DiscardAllEdits();
            }
            catch (Exception) { }
            _draw.Data = m;
            // a fresh document, as File > New gives: no name of a file opened before (Save asks for one)
            em.ResetDocumentCount();
            em.FileName = null;
            em.AdjustZoomToDefault();
            em.Renderer.UpdateContents();
        }
        [Description("Launches the Editor. For example, a web page button can have a JavaScript callback that starts the Editor without the end-user having to double-click the Renditor.")]
        public virtual void FireEditor()
        {
            Edit(null, null);
            ShowDraw();
        }
        [Description("By default does nothing, but a class that specializes the Renditor can use this method to add functionality when the user clicks the Done button.")]
        public virtual void DrawDone()
        {

        }

        public event StructureChangedEventHandler ComStructureChanged;

        private void InitializeComponent()
        {
            this.SuspendLayout();
            base.Name = "Renditor";
            this.ResumeLayout(false);

        }
        delegate void __BringParentToFrontDelegate();
        /// <summary>
        /// Posts the request to the top-level control's thread when called from another thread.
        /// </summary>
        private void __BringParentToFront()
        {
            if (this.TopLevelControl != null)
            {
                if (this.TopLevelControl.InvokeRequired)
                {
                    this.TopLevelControl.BeginInvoke(new __BringParentToFrontDelegate(__BringParentToFront), null);
                }
                else
                {
                    this.TopLevelControl.BringToFront();
                }
            }
        }
        delegate void __FireEditorReturnedDelegate(object sender, EditorReturnedEventArgs e);
        /// <summary>
        /// Raises EditorReturned on this control's thread, posting itself there with BeginInvoke
        /// when needed; it does nothing when there are no subscribers.
        /// </summary>
        private void __FireEditorReturned(object sender, EditorReturnedEventArgs e)
        {
            if (EditorReturned != null)
            {
                if (this.InvokeRequired)
                {
                    this.BeginInvoke(new __FireEditorReturnedDelegate(__FireEditorReturned), new object[] { sender, e });
                }
                else
                {
                    EditorReturned(sender, e);
                }
            }
        }
        /// <summary>
        /// Brings the host window forward, reports whether the edit was validated, then releases
        /// this control's claim on the editor so a later Edit looks it up in the table again.
        /// </summary>
        protected internal void FireEditorReturned(bool b)
        {
            __BringParentToFront();
            __FireEditorReturned(TheDrawApp, new EditorReturnedEventArgs(b));
            if (_draw != null)
            {
                _draw.Renditor = null;
                _draw = null;
            }
        }

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                // The shared editor under this tag is closed unless another Renditor with the
                // same tag is using it.
                if (EditorTag != null)
                {
                    // A null owner counts as this control, so an editor nobody holds is closed as
                    // well.
                    if (table[EditorTag] != null && (((DrawApp)table[EditorTag]).Renditor ?? this) == this)
                    {
                        ((DrawApp)table[EditorTag]).Close(true);
                        table.Remove(EditorTag);
                    }
                }
            }
            base.Dispose(disposing);
            // After base disposal, an editor still referenced and owned by this control is closed
            // unless it is already disposed.
            if (disposing)
            {
                if (_draw != null && _draw.Renditor == this)
                {
                    if (!_draw.IsDisposed)
                        _draw.Close(true);
                    _draw = null;
                }
            }
        }

        /// <summary>
        /// Maps EditorTag to DrawApp for every Renditor in the process; the modal path adds entries
        /// under temporary tags and removes them again.
        /// </summary>
        private static System.Collections.Hashtable table = new System.Collections.Hashtable();
        private static object auxSync = new object();
        private static Thread auxThread = null;
        /// <summary>
        /// Control whose handle lives on auxThread; it is set once and kept for the life of the
        /// process, and the rest of the code uses it to marshal work onto that thread.
        /// </summary>
        private static Control auxInvoker = null;

        /// <summary>
        /// Explicit interface property that forwards both get and set to the base renderer's
        /// Preferences.
        /// </summary>
        DisplayPreferences CALSARIX.Draw.Interfaces.IRenditor.Preferences
        {
            set
            {
                base.Preferences = value;
            }
            get
            {
                return base.Preferences;
            }
        }
        private delegate void auxDrawAppStart(Stream xmlConfig, Molecule molecule);
        private delegate void Init_draw_BeforeShowingDelegate(Molecule m);

    }

    /// <summary>
    /// Sent with EditorReturned; Validated holds the flag passed to FireEditorReturned.
    /// </summary>
    public class EditorReturnedEventArgs : EventArgs
    {
        public bool Validated;

        internal EditorReturnedEventArgs(bool b)
        {
            Validated = b;
        }
    }
}
