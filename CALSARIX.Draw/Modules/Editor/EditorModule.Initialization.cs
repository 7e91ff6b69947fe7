/*
 * Builds the editor module's window when the program starts. It reads preferences and stored user
 * keys, places the menu and toolbars taken from the module's widget tree into four dock containers
 * inside one panel, opens the first drawing tab, and copies two embedded files into the
 * application data folder when they are missing. The activation and closing handlers restore and
 * save the window and toolbar layout. Saved layout strings name toolbars by their text, and the
 * two Cook methods swap those names for runtime Guids and back. The rest of the file keeps a
 * rotation marker next to a qualifying selection after each content update, and shows the
 * molecular weight computed by a background worker.
 */
using System;
using System.Collections;
using System.Windows.Forms;
using System.ComponentModel;
using System.Drawing.Printing;
using Guid = System.Guid;
using System.Drawing;
using System.IO;
using System.Collections.Generic;
using System.IO.IsolatedStorage;
using CALSARIX.Draw.Modules.Editor.Dialogs;
using System.Drawing.Drawing2D;
using CALSARIX.Draw.Editor.Gui;
using CALSARIX.Draw.Chemistry.IO;
using System.Reflection;
using CALSARIX.Draw.Modules.Editor.Tools;
using System.ComponentModel.Design;

namespace CALSARIX.Draw.Modules.Editor
{
    public partial class EditorModule : GenericEditorModule, Interfaces.IEditor, CALSARIX.Draw.Modules.Editor.Tools.IFolderKeeper, Interfaces.IMoleculeRendererHolder
    {
        /// <summary>
        /// Scales label sizes for atoms and sgroups. An atom with Size 0 gets a size from the
        /// preferred label font size times 10 times the factor, and any other atom has its own size
        /// scaled; either result is cut to an int and raised to at least 1. For example, font size
        /// 10 and factor 1.5 give 150, and size 120 with factor 0.001 gives 0.12, which casts to 0
        /// and becomes 1. Only sgroups with Size 0 are changed; an sgroup that already has a size
        /// keeps it.
        /// </summary>
        private void ResizeAtomsandSgroups(double scale_factor, CALSARIX.Draw.Chemistry.Molecule mol)
        {
            // GetChildrenOfType may return null here, so each list is checked before it is walked.
            ArrayList atoms = mol.GetChildrenOfType(CALSARIX.Draw.Chemistry.Atom.OTYPE);
            if (atoms != null)
            {
                foreach (CALSARIX.Draw.Chemistry.Atom atom in atoms)
                {
                    if (atom.Size == 0)
                        atom.Size = Math.Max(1, (int)(prefs.AtomLabelFontSize * 10 * scale_factor));
                    else
                        atom.Size = Math.Max(1, (int)(atom.Size * scale_factor));
                }
            }
            ArrayList sgroups = mol.GetChildrenOfType(CALSARIX.Draw.Chemistry.Sgroup.OTYPE);
            if (sgroups != null)
            {
                foreach (CALSARIX.Draw.Chemistry.Sgroup group in sgroups)
                {
                    if (group.Size == 0)
                    {
                        group.Size = Math.Max(1, (int)(prefs.AtomLabelFontSize * 10 * scale_factor));
                    }
                }
            }
        }

        /// <summary>
        /// The setter replaces the whole settings object and calls InitGrid to apply it. Changing
        /// fields on the object the getter returns does not run InitGrid.
        /// </summary>
        public GridSettings Grid
        {
            get
            {
                return _grid;
            }
            set
            {
                _grid = value;
                InitGrid();
            }
        }

        /// <summary>
        /// Reads and writes the visible flag inside the current grid settings object, so replacing
        /// Grid also changes what this returns.
        /// </summary>
        public bool GridVisible
        {
            get
            {
                return _grid._visible;
            }

            set
            {

                _grid._visible = value;
                // loop on document asking them to update

                TD.SandDock.DockControl[] docs = null;

                // Every document tab's Tag must hold a ScrollableMoleculeRendererContainer whose
                // canvas is a MoleculeRenderer, because the chained casts below dereference it for
                // each open document. With no dock manager or no documents, only the active
                // renderer is refreshed.
                if (SandDockManager != null)
                    docs = this.SandDockManager.GetDockControls(TD.SandDock.DockSituation.Document);
                if (docs != null && docs.Length > 0)
                    foreach (TD.SandDock.DockControl doc in docs)
                        ((((TD.SandDock.TabbedDocument)doc).Tag as ScrollableMoleculeRendererContainer).DrawingPanel.RendererCanvas as CALSARIX.Draw.Rendering.MoleculeRenderer).GridVisible = value;
                Renderer?.Refresh();
            }
        }
        /// <summary>
        /// Rebuilds the marker only when the screen point differs from the last one or no marker
        /// exists yet. The marker is a square from two pixels before to two pixels after the point
        /// on each axis, converted to object coordinates: point (100,50) gives corners (98,48) and
        /// (102,52). An existing marker is moved; otherwise a new red rectangle is built.
        /// </summary>
        public void SetRotationMarkerFromScreenPoint(System.Drawing.Point Rot, CALSARIX.Draw.Rendering.Canvas canvas)
        {
            if (!rotation_marker_center.Equals(Rot) || rotation_marker == null)
            {
                //update is necessary
                rotation_marker_center = Rot;
                if (rotation_marker != null)
                    rotation_marker.SetRectanglePoints(canvas.objectx(Rot.X - 2), canvas.objecty(Rot.Y - 2),
                    canvas.objectx(Rot.X + 2), canvas.objecty(Rot.Y + 2));
                else
                    rotation_marker = new
    CALSARIX.Draw.Rendering.CanvasRectangle(canvas.objectx(Rot.X - 2), canvas.objecty(Rot.Y - 2),
    canvas.objectx(Rot.X + 2), canvas.objecty(Rot.Y + 2), Color.Red, Color.Red);

            }
        }

        /// <summary>
        /// Create a rotation marker if required
        /// </summary>
        public bool createRotationMarker()
        {
            // The box is emptied first so it is rebuilt only from the current selection. The
            // method returns true only when the marker has been placed on the canvas.
            RotateBox.Reset();

            // No marker unless FindTool finds a lasso tool, a drawing panel exists and that panel
            // has a canvas.
            if (this.FindTool(typeof(CALSARIX.Draw.Modules.Editor.Tools.LassoTool)) == null)
                return false;

            if (this.DrawingPanel == null)
                return false;

            CALSARIX.Draw.Rendering.Canvas canvas = this.DrawingPanel.RendererCanvas;
            if (canvas == null)
                return false;

            // hasBox turns true the first time an object enlarges RotateBox and then stays true
            // for the rest of the loop. atom_count counts distinct atoms, and exception_count
            // counts selected objects that are something other than a single atom.
            double prevHeight, prevWidth;
            bool hasBox = false;
            ArrayList children = canvas.CanvasObjects;
            int atom_count = 0;
            int exception_count = 0;
            ArrayList visited_atoms = new ArrayList();

            for (int i = 0; i < children.Count; i++)
            {
                CALSARIX.Draw.Rendering.CanvasObject co = (CALSARIX.Draw.Rendering.CanvasObject)children[i];
                if (co.Selected == false)
                    continue;
                CALSARIX.Draw.Rendering.BoundingBox theBbox = co.BBox;

                // Leaves out unselected objects, objects that cannot rotate, bonds and NoStruct
                // objects. The last clause is true only for a Fragment that has a NoStruct child,
                // so such fragments are left out as well.
                if (co.IsRotateable() == false || co.RenderedObject is CALSARIX.Draw.Chemistry.Bond || co.RenderedObject is CALSARIX.Draw.Chemistry.NoStruct || !((co.RenderedObject as CALSARIX.Draw.Chemistry.Fragment) == null || (co.RenderedObject as CALSARIX.Draw.Chemistry.Fragment).GetChild(CALSARIX.Draw.Chemistry.NoStruct.OTYPE) == null))
                    continue;

                // An empty box may report infinite sizes, so they are read as 0. That makes the
                // first bounding box incorporated count as growth.
                prevHeight = Double.IsInfinity(RotateBox.Height) ? 0 : RotateBox.Height;
                prevWidth = Double.IsInfinity(RotateBox.Width) ? 0 : RotateBox.Width;

                RotateBox.IncorporateBoundingBox(theBbox);
                if (prevHeight < RotateBox.Height || prevWidth < RotateBox.Width)
                    hasBox = true;
                if (co.RenderedObject != null)
                {
                    // An atom counts only once the box has grown, and visited_atoms stops the same
                    // atom from counting twice when it is also reached through its fragment.
                    if (co.RenderedObject is CALSARIX.Draw.Chemistry.Atom)
                    {
                        // count only atoms having the bounding box bigger than the previous one
                        if (hasBox)
                        {
                            CALSARIX.Draw.Chemistry.Atom a = co.RenderedObject as CALSARIX.Draw.Chemistry.Atom;
                            if (!visited_atoms.Contains(a))
                            {
                                visited_atoms.Add(a);
                                atom_count++;
                            }
                        }
                    }
                    else if (co.RenderedObject is CALSARIX.Draw.Chemistry.Fragment)
                    {
                        CALSARIX.Draw.Chemistry.Fragment che_fr = co.RenderedObject as CALSARIX.Draw.Chemistry.Fragment;
                        // A fragment counts as an atom only when its sole child type is Atom and
                        // it holds exactly one atom. Any other fragment, such as one with several
                        // atoms or bonds, adds to exception_count.
                        if (che_fr != null && che_fr.ChildrenTypes != null && che_fr.ChildrenTypes.Count == 1 && che_fr.ChildrenTypes[0] == CALSARIX.Draw.Chemistry.Atom.OTYPE && che_fr.GetChildrenOfType(CALSARIX.Draw.Chemistry.Atom.OTYPE).Count == 1)
                        {
                            if (hasBox)
                            {
                                ArrayList child_atoms = che_fr.GetChildrenOfType(CALSARIX.Draw.Chemistry.Atom.OTYPE);
                                // count atoms only once and if the first expert didn't counted it
                                if (atom_count > 1)
                                    atom_count++;
                                else if (child_atoms != null && child_atoms.Count > 0)
                                {
                                    foreach (CALSARIX.Draw.Chemistry.Atom a in child_atoms)
                                    {
                                        if (!visited_atoms.Contains(a))
                                        {
                                            visited_atoms.Add(a);
                                            atom_count++;
                                        }
                                    }
                                }
                            }
                        }
                        else
                            exception_count++;
                    }
                    else if (co.RenderedObject is CALSARIX.Draw.Chemistry.Sgroup)
                    {
                        CALSARIX.Draw.Chemistry.Sgroup che_sg = co.RenderedObject as CALSARIX.Draw.Chemistry.Sgroup;
                        // Only a contracted sgroup of type "SUP" passes. An expanded one, or any
                        // other type, adds to exception_count.
                        if (che_sg == null || che_sg.Type.Equals("SUP") == false || che_sg.ExpandedFlag == true)
                            exception_count++;
                    }
                    else if (co.RenderedObject is CALSARIX.Draw.Chemistry.FragmentStereo)
                    {
                        // noop, Fragment already counted
                    }
                    else
                        exception_count++;
                }
                else
                    exception_count++;
            }


            // A second pass grows the box with selected objects that cannot rotate, so the marker
            // sits beyond them too. Two or more such objects count as one exception.
            int non_rotateable_count = 0;
            for (int i = 0; i < children.Count; i++)
            {
                CALSARIX.Draw.Rendering.CanvasObject co = (CALSARIX.Draw.Rendering.CanvasObject)children[i];
                if (co.Selected == false)
                    continue;
                if (co.IsRotateable() == true)
                    continue;
                RotateBox.IncorporateBoundingBox(co.BBox);
                non_rotateable_count++;
            }
            if (non_rotateable_count > 1)
                exception_count++;

            // The marker appears when anything other than lone atoms was selected, or when at
            // least two distinct atoms were. For example, one selected atom gives atom_count 1 and
            // no exceptions, so no marker; one multi-atom fragment gives exception_count 1, so a
            // marker.
            bool condition = (exception_count > 0);

            if (condition == false && atom_count >= 2)
                condition = true;
            if (condition == false)
                return false;

            // Infinite edges mean nothing was incorporated into the box. Otherwise the marker
            // point is 5 screen pixels right of the box's right edge and 5 pixels above its bottom
            // edge: a right edge at x 200 and a bottom edge at y 300 give (205,295).
            if (!double.IsInfinity(RotateBox.Right) && !double.IsInfinity(RotateBox.Bottom))
            {
                Point Rot = new Point((int)canvas.screenx(RotateBox.Right) + 5, (int)canvas.screeny(RotateBox.Bottom) - 5);
                SetRotationMarkerFromScreenPoint(Rot, canvas);
                // Made non-selectable so selection tools do not pick up the marker itself.
                rotation_marker.Selectable = false;
                canvas.Add(rotation_marker, null);
            }
            else
                return false;
            return true;
        }

        /// <summary>
        /// Runs after each content update. When no marker qualifies, an existing one is destroyed.
        /// Any exception is swallowed, so a failure only leaves the marker missing.
        /// </summary>
        private void EditorModule_AfterContentsUpdate(object sender, EventArgs e)
        {
            try
            {
                if (!createRotationMarker())
                {
                    if (rotation_marker != null)
                        rotation_marker.Destroy();
                }
            }
            catch (Exception)
            {
                //Do nothing. 
                //In this case, the rotation marker is not created.
            }
        }

        /// <summary>
        /// True when FindTool finds any one of the lasso, molecule-select or rectangle-select
        /// tools.
        /// </summary>
        private bool IsAnySelectionToolActive()
        {
            if (FindTool(typeof(Tools.LassoTool)) != null || FindTool(typeof(Tools.MoleculeSelectTool)) != null || FindTool(typeof(Tools.RectangleSelectTool)) != null)
                return true;
            return false;
        }
        public bool IsLoadingFile
        {
            get;
            set;
        }
        public bool LibraryNamesUpdated
        {
            get;
            set;
        }

        /// <summary>
        /// Runs on the worker thread with the molecule passed as the argument, and reports the
        /// weight as a string. The result stays "0.0" for a null or empty molecule, when
        /// GetMolecularWeight returns false, or when anything throws. Abbreviations are converted
        /// on that same argument molecule before it is weighed.
        /// </summary>
        void _ShowMolWeightWorker_DoWork(object sender, DoWorkEventArgs e)
        {
            try
            {
                CALSARIX.Draw.Chemistry.Molecule m = e.Argument as CALSARIX.Draw.Chemistry.Molecule;

                // We return a string here because the async thread doesn't like localization setting in the StatusStrip controls,
                // when we set the 'Text' property we would get an error: [run-ms] Culture is not supported
                // this mean for sure we could change this behavior by setting the controls AutoLocalize to false, but also the 
                // MolWeightLabelLocalizableString won't be localized situation that case that we have chosen to not.
                // Any future changes around this should be tested with a non en-US culture.
                e.Result = "0.0";

                if (m != null && !m.IsEmpty())
                {
                    if (m.HasAbbreviationToConvert())
                        m.ConvertSequenceRepresentationOnExport();

                    string outputMessage = string.Empty;

                    if (CALSARIX.Draw.Chemistry.IO.CaldaDexAPIIO.GetMolecularWeight(m, 2, out outputMessage))
                        e.Result = outputMessage;
                }
            }
            catch
            {
                // No specific cleanup required.
                e.Result = "0.0";
            }
        }

        /// <summary>
        /// Read and cleared in RunWorkerCompleted, where a true value starts another update through
        /// UndoManager_StateChanged.
        /// </summary>
        bool _molWeightStale;

        /// <summary>
        /// Writes the same string to the canvas's MolecularWeight and to the status label. When the
        /// panel, canvas or label is missing nothing is shown, but the stale check still runs.
        /// </summary>
        void _ShowMolWeightWorker_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            if (DrawingPanel != null && DrawingPanel.RendererCanvas != null && MolWeightValueStatusStripLabel != null)
                DrawingPanel.RendererCanvas.MolecularWeight = MolWeightValueStatusStripLabel.Text = e.Result as string ;
            // a change made while the worker ran was not weighed: the shown weight would stay that of an older molecule
            if (_molWeightStale) { _molWeightStale = false; UndoManager_StateChanged(this, null); }
        }

        /// <summary>
        /// The value is stored even when no renderer exists, and it is passed on to the current
        /// renderer only when there is one.
        /// </summary>
        public CALSARIX.Draw.Rendering.Canvas.DocumentBorderDisplayStyle DocumentBorderDisplay
        {
            get
            {
                return documentBorderDisplay;
            }
            set
            {
                documentBorderDisplay = value;
                if (Renderer != null)
                    Renderer.DocumentBorderDisplay = value;
            }
        }


        public override void InitModule(Interfaces.IIntegrator integrator, Interfaces.IModule parent, Nodes.Node moduleRoot)
        {
            // A new display preferences object is created and its change event hooked before the
            // rest of setup runs.
            _prefs = new CALSARIX.Draw.Renderer.Preferences.DisplayPreferences();
            _prefs.PropertiesChangedEvent += new EventHandler(_prefs_PropertiesChangedEvent);

            // Toolbar image size comes from a stored user key and defaults to 16. A non-numeric
            // stored value makes Convert.ToInt32 throw out of InitModule.
            string key = CALSARIX.Draw.Utils.DrawUtil.GetUserKey("ToolStripImageSize");
            int imageSize = 16;
            if (key != null && key.Length > 0)
            {
                imageSize = Convert.ToInt32(key);
            }
            ToolStripImageSize = ButtonSize = imageSize;

            // Now check if the Enhanced Template mode is activated
            string enhTemplModeVal = (moduleRoot as Widget).GetAttributeValue(EnhancedTemplateMode);
            if (enhTemplModeVal != null && enhTemplModeVal.Length > 0)
            {
                EnableEnhancedTemplateMode = CALSARIX.Draw.Utils.DrawUtil.StringToBoolean(enhTemplModeVal);
            }

            _formattingToolbar = new FormattingToolbar(this);

            base.InitModule(integrator, parent, moduleRoot);

            this.ForceResizeEvent();

            // Registers this module as the integrator's data source. Both Activated handlers below
            // need the integrator to be a DrawApp.
            integrator.DataSourceModule = this;

            (integrator as CALSARIX.Draw.Editor.DrawApp).Activated += HandleClipboardChange;
            (integrator as CALSARIX.Draw.Editor.DrawApp).Activated += EditorModule_Activated;

            // Created here because the main toolbar block below registers the font and font size
            // combo boxes with it.
            textControlModule = new TextControlModule(this);


            // This panel fills the module and later holds all four toolbar dock containers.
            FloatingWindowsDockingArea = new Panel();
            FloatingWindowsDockingArea.Dock = System.Windows.Forms.DockStyle.Fill;
            this.Controls.Add(FloatingWindowsDockingArea);

           
          
            // The module tree must hold a menu strip widget, since it is cast and docked without a
            // check. The strip is moved onto the main form and becomes its MainMenuStrip.
            MenuStrip theMenu = (MenuStrip)(moduleRoot.GetChild(CALSARIX.Draw.Gui.XMLControls.MENUSTRIP) as Widget).Component;
            theMenu.Dock = DockStyle.Top;
            ((Form)integrator).Controls.Add(theMenu);
            ((Form)integrator).MainMenuStrip = theMenu;

            // The atom and bond toolbars are used only when the tree defines them, and they start
            // hidden.
            Widget componentAtom = (Widget)moduleRoot.GetChild(CALSARIX.Draw.Gui.XMLControls.ATOMTOOLBAR);
            if (componentAtom != null)
            {
                AtomToolStrip = (AtomToolStrip)componentAtom.Component;
                AtomToolStrip.Visible = false;
            }

            Widget componentBond = (Widget)moduleRoot.GetChild(CALSARIX.Draw.Gui.XMLControls.BONDTOOLBAR);
            if (componentBond != null)
            {
                BondToolStrip = (BondToolStrip)componentBond.Component;
                BondToolStrip.Visible = false;
            }

            // When the tree has no arrow toolbar, a hidden and disabled one is built so the top
            // dock and layout code still have one.
            Widget componentArrow = (Widget)moduleRoot.GetChild(CALSARIX.Draw.Gui.XMLControls.ARROWTOOLBAR);
            if (componentArrow != null)
            {
                ArrowToolStrip = (ArrowToolStrip)componentArrow.Component;
                ArrowToolStrip.Visible = false;
            }
            else
            {
                ArrowToolStrip = new ArrowToolStrip(this, new Widget(CALSARIX.Draw.Gui.XMLControls.ARROWTOOLBAR));
                ArrowToolStrip.Text = "Arrows";
                ArrowToolStrip.Visible = false;
                ArrowToolStrip.Enabled = false;
            }

            // Every item on the main toolbar sends its Activate event to mainToolstrip_Click.
            // Items that are not SandBarSingleButton are treated as ToolbarItemBase.
            Widget componentStrip = (Widget)moduleRoot.GetChild(CALSARIX.Draw.Gui.XMLControls.MAINTOOLSTRIP);
            if (componentStrip != null)
            {
                mainToolstrip = (TD.SandBar.ToolBar)componentStrip.Component;
                mainToolstrip.Name = "File/Text/Lines";
                mainToolstrip.Dock = System.Windows.Forms.DockStyle.Top;

                EventHandler clickHandler = new EventHandler(mainToolstrip_Click);
                foreach (object o in mainToolstrip.Items)
                {
                    if (o is SandBarSingleButton)
                        ((SandBarSingleButton)o).Activate += clickHandler;
                    else
                        ((TD.SandBar.ToolbarItemBase)o).Activate += clickHandler;
                }

                Widget fontcombobox = (Widget)componentStrip.GetChild(CALSARIX.Draw.Gui.XMLControls.FONTCOMBOBOX);
                if (fontcombobox != null)
                    textControlModule.RegisterFontComboBox((Gui.FontComboBox)fontcombobox.Component);

                Widget fontsizecombobox = (Widget)componentStrip.GetChild(CALSARIX.Draw.Gui.XMLControls.FONTSIZECOMBOBOX);
                if (fontsizecombobox != null)
                    textControlModule.RegisterFontSizeComboBox((Gui.FontSizeComboBox)fontsizecombobox.Component);
            }

            // The palette strip is required, since it is cast without a check, and it goes into
            // the left dock.
            Widget paletteStrip = (Widget)moduleRoot.GetChild(CALSARIX.Draw.Gui.XMLControls.PALETTESTRIP);
            paletteBar = (ResizableToolbar)paletteStrip.Component;


            SplashScreen.SplashScreen.SetReferencePoint();

            // Now create the toolstrip manager

            SplashScreen.SplashScreen.SetStatus("Initializing SandBar");
            // One toolbar manager owns all four containers and is tied to the main form, with its
            // context menu turned off.
            sandBarManager = new TD.SandBar.SandBarManager();
            sandBarManager.EnableContextMenu = false;
            sandBarManager.Renderer = new Office2003RendererWithOwnerDraw();
            sandBarManager.OwnerForm = this.integrator as Form;

            leftSandBarDock = new TD.SandBar.ToolBarContainer();
            rightSandBarDock = new TD.SandBar.ToolBarContainer();
            bottomSandBarDock = new TD.SandBar.ToolBarContainer();
            topSandBarDock = new TD.SandBar.ToolBarContainer();

            // left
            this.leftSandBarDock.Controls.Add(this.paletteBar);

            this.leftSandBarDock.Dock = System.Windows.Forms.DockStyle.Left;
            // Each container's Tag is a fixed dock name string. The Cook methods swap it for the
            // container's runtime Guid so saved layouts stay valid between runs.
            this.leftSandBarDock.Tag = leftSandBarDockGuid;
            this.leftSandBarDock.Manager = this.sandBarManager;
            this.leftSandBarDock.Name = "leftSandBarDock";
            this.leftSandBarDock.TabIndex = 0;

            // right
            this.rightSandBarDock.Dock = System.Windows.Forms.DockStyle.Right;
            this.rightSandBarDock.Tag = rightSandBarDockGuid;
            this.rightSandBarDock.Manager = this.sandBarManager;
            this.rightSandBarDock.Name = "rightSandBarDock";
            this.rightSandBarDock.TabIndex = 1;

            // bottom
            this.bottomSandBarDock.Dock = System.Windows.Forms.DockStyle.Bottom;
            this.bottomSandBarDock.Tag = bottomSandBarDockGuid;
            this.bottomSandBarDock.Manager = this.sandBarManager;
            this.bottomSandBarDock.Name = "bottomSandBarDock";
            this.bottomSandBarDock.TabIndex = 2;

            // top
            this.topSandBarDock.Controls.Add(this.ArrowToolStrip);
            this.topSandBarDock.Controls.Add(this.BondToolStrip);
            // In Classic style the template toolbars sit in the top dock. Otherwise they go into a
            // separate templates window, and the group selector's user folder is refreshed after
            // they are added.
            if (prefs.DefaultTemplateStyle == CALSARIX.Draw.Renderer.Preferences.TemplatesDisplayStyle.Classic)
            {
                if (TemplatesToolStrips.Count > 0)
                {
                    foreach (ResizableTemplatesToolbar t in TemplatesToolStrips)
                    {
                        this.topSandBarDock.Controls.Add(t);
                    }
                }
            }
            else
            {
                CreateSequenceAndTemplatesDockWindow();
                if (TemplatesToolStrips.Count > 0)
                {
                    foreach (ResizableTemplatesToolbar t in TemplatesToolStrips)
                    {
                        TemplatesHolderWindow.AddTemplateGroup(t);
                    }
                }
                TemplGroupSelector.UpdateUserFolder();
            }

            // The top dock is filled in this order: arrow, bond, any classic template toolbars,
            // atom, then the main toolbar.
            this.topSandBarDock.Controls.Add(this.AtomToolStrip);
            this.topSandBarDock.Controls.Add(this.mainToolstrip);

            this.topSandBarDock.Dock = System.Windows.Forms.DockStyle.Top;
            this.topSandBarDock.Tag = topSandBarDockGuid;
            this.topSandBarDock.Manager = this.sandBarManager;
            this.topSandBarDock.Name = "topSandBarDock";
            this.topSandBarDock.TabIndex = 3;


            FloatingWindowsDockingArea.Controls.Add(this.leftSandBarDock);
            FloatingWindowsDockingArea.Controls.Add(this.rightSandBarDock);
            FloatingWindowsDockingArea.Controls.Add(this.bottomSandBarDock);
            FloatingWindowsDockingArea.Controls.Add(this.topSandBarDock);

            SplashScreen.SplashScreen.SetReferencePoint();


            SplashScreen.SplashScreen.SetStatus("Initializing Editor Drawing Area");

            // Renderer is used on the next line, so the first drawing tab is created before it.
            CreateNewTab();

            this.Renderer.RendererCheshireAccess = EditorCheshireAccess;

            // Copies the embedded abbreviation file into the application data folder only when it
            // is not there yet, so an existing file is never overwritten. The path is a plain join
            // of two strings, so the folder string must end with a separator. Failures are written
            // to the console and startup goes on.
            if (prefs.ApplicationDataPathString != null && prefs.ApplicationDataPathString.Length > 0
                && prefs.DisplayAbbreviationsFileString != null && prefs.DisplayAbbreviationsFileString.Length > 0)
            {
                try
                {
                    string applicationDataPath = prefs.ApplicationDataPathString + prefs.DisplayAbbreviationsFileString;

                    if (!File.Exists(applicationDataPath))
                    {
                        using (Stream str = System.Reflection.Assembly.GetCallingAssembly().GetManifestResourceStream("CALSARIX.Draw.Editor.displayAbbreviations.xml"))
                        {
                            using (StreamReader sr = new StreamReader(str))
                            {
                                using (StreamWriter sw = new StreamWriter(applicationDataPath))
                                {
                                    sw.Write(sr.ReadToEnd());
                                }
                            }
                        }
                    }
                }
                catch (Exception ee)
                {
                    Console.WriteLine("exception while trying to check displayAbbreviations.xml is available: " + ee.ToString());
                }
            }

            if (prefs.ApplicationDataPathString != null && prefs.ApplicationDataPathString.Length > 0
&& prefs.PriorityTemplateFileString != null && prefs.PriorityTemplateFileString.Length > 0)
            {
                try
                {
                    string applicationDataPath = prefs.ApplicationDataPathString + prefs.PriorityTemplateFileString;

                    if (!File.Exists(applicationDataPath))
                    {
                        // The resource name is a fixed prefix plus the configured file name, so
                        // the configured name must match an embedded resource exactly.
                        using (Stream str = System.Reflection.Assembly.GetCallingAssembly().GetManifestResourceStream("CALSARIX.Draw.Editor." + prefs.PriorityTemplateFileString))
                        {
                            using (StreamReader sr = new StreamReader(str))
                            {
                                using (StreamWriter sw = new StreamWriter(applicationDataPath))
                                {
                                    sw.Write(sr.ReadToEnd());
                                }
                            }
                        }
                    }
                }
                catch (Exception ef)
                {
                    Console.WriteLine("exception while trying to check PriorityTemplate.txt is available: " + ef.ToString());
                }
            }

           
            SplashScreen.SplashScreen.SetReferencePoint();



            this.GenericToolChange += new GenericToolChangeEventHandler(OnGenericToolChange);

             SplashScreen.SplashScreen.SetReferencePoint();

            // Make sure that the file systems are initialized now.
            (integrator as Form).Closing += new System.ComponentModel.CancelEventHandler(EditorModule_Closing);
            InitFileSystemProviders();

            SplashScreen.SplashScreen.SetStatus("Editor Module Loaded");
            ResumeLayout();
        }

        void EditorModule_Activated(object sender, EventArgs e)
        {
            // Runs once per activation cycle. The trial dialog shows only in standalone mode,
            // once, and while the license is a valid trial. Closing sets firstactivation back to
            // true, so the next activation restores the layout again.
            if(firstactivation && !IsDisposed)
            {
                if (integrator.IsStandalone && CanShowTrialDialog && Draw.Utils.LicenseKey.GetLicense() == Utils.LicenseKey.License.ValidTrial)
                {
                    TrialDialog td = new TrialDialog();
                    td.ShowDialog();
                    CanShowTrialDialog = false;
                }

                RestoreWindowsLocations();
                firstactivation = false; }
        }

        void EditorModule_Closing(object sender, System.ComponentModel.CancelEventArgs e)
        {
            // The formatting toolbar is removed from the manager before positions are saved.
            if (sandBarManager != null && _formattingToolbar != null)
                 sandBarManager.RemoveToolbar(_formattingToolbar);
            
            SaveWindowsLocations();
            firstactivation = true;

            if (AtomToolStrip != null)
                AtomToolStrip.SavePersistency();
        }

        

        private void RestoreWindowsLocations()
        {
            // Saved positions are used only when the stored screen configuration string equals the
            // current one from GetScreenSizes. Otherwise the main form gets x=100, y=100, 1400 by
            // 793, and toolbars get the classic layout, which also replaces the toolbar layout
            // when only the window entry is empty.
            string p = CALSARIX.Draw.Utils.DrawUtil.GetUserKey("Persistency.Screens");
            string winpos = null;
            string toolpos = null;
            if (!string.IsNullOrEmpty(p))
            {
                if (p.Equals(GetScreenSizes()))
                {
                    winpos = CALSARIX.Draw.Utils.DrawUtil.GetUserKey("Persistency.WindowsPositions");
                    toolpos = CALSARIX.Draw.Utils.DrawUtil.GetUserKey("Persistency.ToolbarsPositions");
                }
            }
            if (string.IsNullOrEmpty(winpos))
            {
                winpos = "Main Form:x=100,y=100,w=1400,h=793";
                toolpos = classicToolbarsLocations;
            }

            RestoreWindowsAndToolbarsLocations(winpos, toolpos, true);

        }

        /// <summary>
        /// Each step falls back to its defaults when it throws, and a toolbar fallback is saved at
        /// once. Afterwards every disabled ResizableToolbar is hidden, whatever the layout said.
        /// </summary>
        private void RestoreWindowsAndToolbarsLocations(string WindowPositions, string ToolbarPositions, bool absolute)
        {
            int formx = 0;
            int formy = 0;
            try
            {
                RestoreWindowsPositions(WindowPositions, absolute, ref formx, ref formy);
            }
            catch
            {
                RestoreWindowsPositions("Main Form:x=100,y=100,w=1400,h=793", absolute, ref formx, ref formy);
            }
            try
            {
                RestoreToolbarsPositions(ToolbarPositions);
            }
            catch
            {
                RestoreToolbarsPositions(classicToolbarsLocations);
                SaveToolbarPositions();
            }

            //restore visibility states
            foreach (TD.SandBar.ToolBar bar in sandBarManager.GetToolBars())
            {
                if (bar is CALSARIX.Draw.Editor.Gui.ResizableToolbar && !bar.Enabled)
                    bar.Visible = false;
            }

        }

        /// <summary>
        /// Turns the invariant layout back into runtime Guids before handing it to the manager,
        /// then restores which bond buttons are hidden. Any exception is swallowed, and the
        /// toolbars keep their current state.
        /// </summary>
        private void RestoreToolbarsPositions(string ToolbarPositions)
        {
            try
            {
                if (!string.IsNullOrEmpty(ToolbarPositions))
                {
                    //Put the right guids in place of the toolbars names

                    string unguided = CookLayoutStringFromInvariant(ToolbarPositions);
                    sandBarManager.SetLayout(unguided);
                }
                BondToolStrip.RestoreButtonsVisibilityStatus(PersistencyHiddenBondTypes);
            }
            catch (Exception)
            {
                //ignore, it will be classic state
            }
        }

        /// <summary>
        /// The string holds entries separated by '|', and only the "Main Form:" entry is used. A
        /// "[maximized]" ending maximizes the form; otherwise x, y, w and h set a manual position
        /// and size. formx and formy receive the form's location even when absolute is false.
        /// </summary>
        private void RestoreWindowsPositions(string WindowPositions, bool absolute, ref int formx, ref int formy)
        {
            foreach (string w in WindowPositions.Split('|'))
            {
                if (w.StartsWith("Main Form:"))
                {
                    CALSARIX.Draw.Editor.DrawApp da = integrator as CALSARIX.Draw.Editor.DrawApp;
                    if (absolute)
                    {
                        string ww = w.Substring("Main Form:".Length);
                        if (ww.EndsWith("[maximized]"))
                            da.WindowState = FormWindowState.Maximized;
                        else
                        {
                            System.Drawing.Point loc;
                            System.Drawing.Size size;
                            Parsexywh(ww, out loc, out size);
                            da.StartPosition = FormStartPosition.Manual;
                            da.Size = size;
                            da.Location = loc;
                        }
                    }
                    formx = da.Location.X;
                    formy = da.Location.Y;
                }
            }
        }

        private static void Parsexywh(string windowString, out System.Drawing.Point loc, out System.Drawing.Size s)
        {
            // Splitting on '=' and ',' turns "x=100,y=100,w=1400,h=793" into
            // x,100,y,100,w,1400,h,793. Each key consumes the next token as its value, other
            // tokens are skipped, and a missing key leaves its value at 0.
            string[] ss = windowString.Split('=', ',');
            loc = new System.Drawing.Point();
            s = new System.Drawing.Size();
            for (int i = 0; i < ss.Length; i++)
            {
                string token = ss[i];
                if (token.Equals("x"))
                {
                    i++;
                    loc.X = Convert.ToInt32(ss[i]);
                }
                else if (token.Equals("y"))
                {
                    i++;
                    loc.Y = Convert.ToInt32(ss[i]);
                }
                else if (token.Equals("w"))
                {
                    i++;
                    s.Width = Convert.ToInt32(ss[i]);
                }
                else if (token.Equals("h"))
                {
                    i++;
                    s.Height = Convert.ToInt32(ss[i]);
                }
            }
        }

        string CookLayoutStringFromInvariant(string s)
        {

            TD.SandBar.ToolBar[] bars = sandBarManager.GetToolBars();
            //<Toolbar Guid="mapping" DockLine="0" DockRow="6" DockPixel="0" Visible="True" RowSize="32" />

            string[] sr = s.Split('>');

            foreach (string cur in sr)
            {
                string t = cur.Trim();
                // Each piece after splitting on '>' is one element. The toolbar name starts right
                // after the 14 characters of "<Toolbar Guid=" and its opening quote. It ends two
                // characters before DockLine, which drops the closing quote and the space. For
                // '<Toolbar Guid="palette" DockLine=', e is 24 and the length is 24-2-0-15 = 7,
                // which gives "palette".
                int i0 = t.IndexOf("<Toolbar Guid=");
                if (i0 >= 0)
                {

                    int e = t.IndexOf("DockLine");
                    if (e > i0 + 16)
                    {
                        // <Toolbar Guid="palette" DockLine="DockRow="3" DockPixel="0" Visible="False" RowSize="34 " />
                        //             01234567890123456789012
                        string g = t.Substring(i0 + 14+1, e - 2 - i0 - 14-1);
                        bool found = false;
                        foreach (TD.SandBar.ToolBar toolbar in bars)
                        {
                            if (toolbar is CALSARIX.Draw.Editor.Gui.ResizableToolbar && toolbar.Text.Length > 0 && toolbar.Text.Equals(g))
                            {
                                found = true;
                                break;
                            }
                        }
                        if (found == false)
                        {
                            s.Remove(s.IndexOf(t), t.Length);
                        }
                    }
                }
            }
            // replace bar names with guids

            foreach (TD.SandBar.ToolBar toolbar in bars)
            {
                // Names are swapped by plain substring replacement, so a toolbar name must not
                // appear inside other text in the layout. An abbreviation or sequence toolbar
                // whose name is missing from the string is marked as needing an initial location.
                if (!(toolbar is CALSARIX.Draw.Editor.Gui.ResizableToolbar) || toolbar.Text == null || toolbar.Text.Length <= 0) continue;

                Guid guid = toolbar.Guid;

                if (s.IndexOf(toolbar.Text) < 0)
                {
                    // new toolbar
                    if (toolbar is Dialogs.AbbreviationToolStrip)
                        (toolbar as Dialogs.AbbreviationToolStrip).NeedInitialLocation = true;
                    else if (toolbar is Dialogs.SequenceToolStrip)
                        (toolbar as Dialogs.SequenceToolStrip).NeedInitialLocation = true;
                }
                s = s.Replace(toolbar.Text, guid.ToString());
            }

            // The fixed dock names in the string are swapped for the containers' runtime Guids.
            s = s.Replace(leftSandBarDockGuid, leftSandBarDock.Guid.ToString());
            s = s.Replace(rightSandBarDockGuid, rightSandBarDock.Guid.ToString());
            s = s.Replace(bottomSandBarDockGuid, bottomSandBarDock.Guid.ToString());
            s = s.Replace(topSandBarDockGuid, topSandBarDock.Guid.ToString());

            return s;
        }

        /// <summary>
        /// Does the reverse of CookLayoutStringFromInvariant. Each ResizableToolbar's Guid becomes
        /// its text, and each container's Guid becomes its fixed dock name, so a saved layout names
        /// toolbars rather than Guids.
        /// </summary>
        string CookLayoutStringToInvariant(string s)
        {

            // replace guids by name
            foreach (TD.SandBar.ToolBar current in sandBarManager.GetToolBars())
            {
                if (current is CALSARIX.Draw.Editor.Gui.ResizableToolbar)
                {

                    Guid guid = current.Guid;
                    s = s.Replace(guid.ToString(), ((CALSARIX.Draw.Editor.Gui.ResizableToolbar)current).Text);
                }
            }

            s = s.Replace(leftSandBarDock.Guid.ToString(), leftSandBarDockGuid);
            s = s.Replace(rightSandBarDock.Guid.ToString(), rightSandBarDockGuid);
            s = s.Replace(bottomSandBarDock.Guid.ToString(), bottomSandBarDockGuid);
            s = s.Replace(topSandBarDock.Guid.ToString(), topSandBarDockGuid);

            return s;
        }



    }



}
