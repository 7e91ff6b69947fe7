/*
 * Holds much of the editor's state and the members that route work to its helpers: toolbars, the
 * scrollable renderer container, the formatting toolbar and headless renderers. Atom colours flow
 * from the periodic table into the renderer, the periodic table dialog and the atom toolstrip.
 * Image and metafile output copies the live renderer preferences into a headless renderer before
 * painting, and temporarily swaps a transparent background to white for some formats. Ruler,
 * scroll and unit members look up the container in the active tabbed document on every access, so
 * they follow tab switches and do nothing when no document is open. Dispose unhooks event handlers
 * and releases toolbar parts in a fixed order around base.Dispose.
 */
using System;
using System.IO.Compression;
using System.Text;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.ComponentModel;
using System.Resources;

using System.Drawing;
using System.Drawing.Printing;

using System.Windows.Forms;

using TD.SandDock;




using CALSARIX.Draw.Rendering;
using CALSARIX.Draw.Nodes;
using CALSARIX.Draw.Chemistry;
using CALSARIX.Draw.Chemistry.IO;
using CALSARIX.Draw.Renderer.Preferences;
using CALSARIX.Draw.Editor.Gui;
using CALSARIX.Draw.HeadlessRenderer;

using CALSARIX.Draw.Modules.Editor.Actions;
using CALSARIX.Draw.Modules.Editor.Tools;
using CALSARIX.Draw.Utils;
using CALSARIX.Draw.Modules.Editor.Dialogs;
using CALSARIX.Draw.Editor;
using CALSARIX.Draw.Renderer;
using CALSARIX.Draw.Renditor;
using CALSARIX.Draw.Interfaces;



using CALSARIX.Draw.TextServicesWrapper;

namespace CALSARIX.Draw.Modules.Editor
{
	public partial class EditorModule : GenericEditorModule, IEditor, Tools.IFolderKeeper, IMoleculeRendererHolder
	{
            
            // Used to cache bond info for selection, copy and paste
            private CALSARIX.Draw.Chemistry.Bond TypeCycledBondCopy = new CALSARIX.Draw.Chemistry.Bond();
                    // extension names supported in open/import/save/export
            private List<string> SupportedFileFormats = new List<string>
                        ( new string[] { ".skc", ".mol", ".rxn", ".smi", ".cdx", ".xml", ".uniprot", ".txt", ".helm" } );
            /// <summary>
            /// The DoWork and RunWorkerCompleted handlers are attached once in the constructor, so
            /// every later run of this worker reuses those same subscriptions.
            /// </summary>
            private System.ComponentModel.BackgroundWorker _ShowMolWeightWorker = new System.ComponentModel.BackgroundWorker();
            
            /// <summary>
            /// Wraps the dsDialog field. It can still be null after construction, because the
            /// constructor swallows any exception thrown while building the dialog.
            /// </summary>
            public CALSARIX.Draw.Modules.Editor.Dialogs.DSVisualizerDlg DSVisualizerDialog
            {
                get { return dsDialog; }
                set { dsDialog = value; }
            }
            #region EditorDataChangedEventHandler
            #region EditorDataChangedEvent
            /// <summary>
            /// The event stays null until something subscribes, so any code raising it has to check
            /// for null first.
            /// </summary>
            public event EditorDataChangedEventHandler EditorDataChanged;		
			#endregion
			#endregion
            #region Properties
            /// <summary>
            /// Dispose(true) sets this to null, so callers that touch it after disposal get null.
            /// </summary>
            public MRUManager mruManager = new MRUManager();
            private int buttonsize = 16;
            #endregion
            /// <summary>
            /// Reloads the renderer's atom colours from ThePTable, then repaints the element
            /// buttons with each element's SymbolColor looked up in EditorModulePtable.
            /// DrawingPanel must be a MoleculeRendererContainer whose RendererCanvas is a
            /// MoleculeRenderer; otherwise an as-cast yields null and the first call throws.
            /// </summary>
            internal void RefreshAtomColors()
            {
                ((DrawingPanel as MoleculeRendererContainer).RendererCanvas as MoleculeRenderer).InitAtomColors(ThePTable);
                PeriodicTableControl control = null;
                #region PeriodicTableDialog
                // When the periodic table dialog has not been created, only the atom toolstrip
                // below is recoloured.
                if (PeriodicTableDialog != null)
                {
                    control = PeriodicTableDialog.periodicTableControl;

                    #region Periodic Table Control colors
                    if (control != null)
                    {
                        // Only Button children are recoloured, and each button's Text is read as
                        // an element symbol.
                        foreach (Control child in control.Controls)
                        {
                            if (child is System.Windows.Forms.Button)
                            {
                                int atomicNumber = EditorModulePtable.InstanceGetAtomTypeFromSymbol(child.Text);
                                // The element lookup runs only for a positive atomic number, so a
                                // button whose text gives 0 or less keeps its current colour.
                                if (atomicNumber > 0)
                                {
                                    CALSARIX.Draw.Chemistry.AtomicElement element = EditorModulePtable.InstanceElementAt(atomicNumber);
                                    ((child as System.Windows.Forms.Button)).ForeColor = element.SymbolColor;
                                }
                            }
                        }
                    }
                    #endregion
                }
                #endregion

                #region Tool Palette atom colors
                // update the atom coloring in the Toolstrip
                foreach (TD.SandBar.ToolbarItemBase toolstripItem in AtomToolStrip.Items)
                {
                    // Other toolbar items carry no symbol and are skipped.
                    if (toolstripItem is AtomButtonItem)
                    {
                        int atomicNumber = EditorModulePtable.InstanceGetAtomTypeFromSymbol(((AtomButtonItem)toolstripItem).Symbol);
                        if (atomicNumber > 0)
                        {
                            CALSARIX.Draw.Chemistry.AtomicElement element = EditorModulePtable.InstanceElementAt(atomicNumber);
                            if (element != null)
                            {
                                // Setting ForeColor alone leaves the button image unchanged, so
                                // PaintButton redraws it at ButtonSize with the new colour.
                                toolstripItem.ForeColor = element.SymbolColor;
                                ((AtomButtonItem)toolstripItem).PaintButton(ButtonSize);
                            }
                        }
                    }
                }
                #endregion
            }
              
            /// <returns>true if event was handled</returns>
            internal bool WheelScroll(MouseEventArgs e)
            {
                // A negative Delta means the wheel turned toward the user, which moves the view
                // down (+1). A positive Delta moves it up (-1).
                int upOrDown = e.Delta < 0 ? 1 : -1;  
                // The step per wheel event is three 120ths of Maximum, using integer division. For
                // example, Maximum 1000 gives 1000/120 = 8, then 8*3 = 24 per event. Any Maximum
                // below 120 gives a step of 0, so the wheel does not move the view.
                int newOffset = ScrollableMoleculeRendererContainer.vscroll.Value + upOrDown * ((ScrollableMoleculeRendererContainer.vscroll.Maximum / 120) * 3);
                // The upper limit is the largest Value the scrollbar lets a user reach. With
                // Maximum 1000 and LargeChange 200 the offset is clamped to 800.
                int max = ScrollableMoleculeRendererContainer.vscroll.Maximum - ScrollableMoleculeRendererContainer.vscroll.LargeChange;
                if (newOffset > max)
                {
                    newOffset = max;
                }
                // The lower clamp runs after the upper one. If LargeChange is larger than Maximum,
                // max is negative and the offset still ends at 0.
                if (newOffset < 0)
                {
                    newOffset = 0;
                }
                ScrollableMoleculeRendererContainer.vscroll.Value = newOffset;
                // The display centre is read before the vertical origin moves and written back
                // afterwards, so the renderer gets the same centre again once ControlOrigin.Y
                // equals the new scroll value. ControlOrigin.X is kept.
                CALSARIX.Draw.Utils.Point3d c = Renderer.CenterOfDisplay;
                if (Renderer.MatrixHelper != null)
                {
                    Renderer.MatrixHelper.ControlOrigin = new PointF(Renderer.MatrixHelper.ControlOrigin.X, ScrollableMoleculeRendererContainer.vscroll.Value);
                }
                Renderer.CenterOfDisplay = c;
                // Rulers are refreshed so their position markers match the new offset. The method
                // reports the wheel event as handled in every case.
                ScrollableMoleculeRendererContainer.RefreshRulers();
                return true;
            }
            #region Toolbars
            /// <summary>
            /// Builds a templates toolbar for a folder group and links the two both ways:
            /// result.FolderGroup and group.Toolbar. It hooks drag handling to TemplGroupSelector,
            /// places the toolbar by template display style and records it in TemplatesToolStrips.
            /// group must not be null, because group.Toolbar is assigned before any check.
            /// </summary>
            internal ResizableTemplatesToolbar AddResizeableTemplatesToolbar(string text, Group group)
            {
                ResizableTemplatesToolbar result = new ResizableTemplatesToolbar(this);

                result.Closable = false;
                result.DockLine = 4;
                result.Text = text;
                result.AllowDrop = true;
                result.FolderGroup = group;
                // RemoveResizeableTemplatesToolbar later finds this toolbar through
                // FolderGroup.Name, so that link must stay set.
                group.Toolbar = result;

                // DragEnter and DragOver share one handler, so the drop feedback is worked out the
                // same way on entry and while moving.
                result.DragEnter += new System.Windows.Forms.DragEventHandler(TemplGroupSelector.toolbar_DragEnterOrOver);
                result.DragOver += new System.Windows.Forms.DragEventHandler(TemplGroupSelector.toolbar_DragEnterOrOver);
                result.DragDrop += new System.Windows.Forms.DragEventHandler(TemplGroupSelector.toolbar_DragDrop);

                // The toolbar resizes its buttons whenever ButtonSizeChangedEvent fires.
                ButtonSizeChangedEvent += new ResizeEventHandler(result.ResizeCallBack);
                // The Modern style docks the toolbar at the top; any other style hands it to
                // TemplatesHolderWindow. If the chosen host is null, the toolbar is still added to
                // the list but is not shown anywhere.
                if (prefs.DefaultTemplateStyle == CALSARIX.Draw.Renderer.Preferences.TemplatesDisplayStyle.Modern)
                {
                    if (topSandBarDock != null)
                    {
                        topSandBarDock.Controls.Add(result);
                    }
                }
                else if (TemplatesHolderWindow != null)
                {
                    TemplatesHolderWindow.AddTemplateGroup(result);
                }
                TemplatesToolStrips.Add(result);
                return result;
            }
            /// <summary>
            /// Finds the toolbar by group Name, not by reference, and removes only the first match.
            /// The toolbar is detached only from topSandBarDock; a toolbar held by
            /// TemplatesHolderWindow is just dropped from the list. A null group does nothing.
            /// </summary>
            internal void RemoveResizeableTemplatesToolbar(Group group)
            {
                if (group != null)
                {
                    if (TemplatesToolStrips != null)
                    {
                        for (int i = 0; i < TemplatesToolStrips.Count; i++)
                        {
                            // The explicit cast throws InvalidCastException if the list holds a
                            // ResizableToolbar that is not a ResizableTemplatesToolbar.
                            ResizableTemplatesToolbar toRemove = (ResizableTemplatesToolbar)TemplatesToolStrips[i];
                            if (toRemove != null)
                            {
                                if (toRemove.FolderGroup != null && toRemove.FolderGroup.Name == group.Name)
                                {
                                    if (topSandBarDock != null && topSandBarDock.Controls.Contains(toRemove))
                                    {
                                        topSandBarDock.Controls.Remove(toRemove);
                                    }
                                    // Removing from the list shifts the later indices down.
                                    TemplatesToolStrips.Remove(toRemove);
                                    // Stopping right after the removal keeps the loop off the
                                    // shifted indices.
                                    break;
                                }
                            }
                        }
                    }
                }
            }
                        
            /// <summary>
            /// Filled by AddResizeableTemplatesToolbar and read back by index in
            /// RemoveResizeableTemplatesToolbar.
            /// </summary>
            internal List<ResizableToolbar> TemplatesToolStrips = new List<ResizableToolbar>();
                        
            
			#endregion



            private System.Drawing.Size _OldOleSize = Size.Empty;

      internal List<AbbreviationToolStrip> AbbrevationToolbarList = new List<AbbreviationToolStrip>();
      public int preselected_line_thickness = -1;
      public int preselected_line_style = -1;
      public int preselected_fill_style = -1;
      public int preselected_arrow_style = -1;
      public int preselected_arrow_direction = -1;
      public int graphics_line_thickness = -1;
      public int graphics_line_style = -1;
      public int graphics_fill_style = -1;
      public int graphics_arrow_style = -1;
      public int graphics_arrow_direction = -1;
      public int graphics_failed_arrow = -1;
      public bool graphicsTransparent = true;

      /// <summary>
      /// Both strings are read from resources once, when the editor instance is created, and cannot
      /// be reassigned afterwards.
      /// </summary>
      private readonly string IDS_WINDOW_DEFAULT_COLOR = ResourceFormatter.GetString("Window_background_color_system_settings");
      private readonly string IDS_TEXT_DEFAULT_COLOR = ResourceFormatter.GetString("Text_default_color_system_settings");

      /// <summary>
      /// Starts as a fresh DisplayPreferences object, so it is never null before anything loads
      /// preferences into it.
      /// </summary>
      public CALSARIX.Draw.Renderer.Preferences.DisplayPreferences recentLoadedPreferences = new CALSARIX.Draw.Renderer.Preferences.DisplayPreferences();
      internal bool bWarnMultipleRemoveAbbr = true;

      // Toolstrip and image sizes used in various oleserver functions.
      public int toolStripImageSize = 16;

      /// <summary>
      /// Backs ToolStripZoomImageSize and starts at 96, unlike the toolstrip image size of 16.
      /// </summary>
      private int zoomImageSize = 96;

      /// <summary>
      /// Structure validation starts switched on. StructureValidation reads and writes this field
      /// directly.
      /// </summary>
      private CALSARIX.Draw.Renditor.Renditor.StructureValidationMode _structureValidation = CALSARIX.Draw.Renditor.Renditor.StructureValidationMode.On;

      #region Grid
      /// <summary>
      /// A GridSettings instance is created with the editor, so grid code always has an object to
      /// work on.
      /// </summary>
      private EditorModule.GridSettings _grid = new EditorModule.GridSettings();
      #endregion

      #region Rotate
      /// <summary>
      /// Created up front so rotation code can use the box without a null check.
      /// </summary>
      public BoundingBox RotateBox = new BoundingBox();
      #endregion

      #region DocumentBorder
      /// <summary>
      /// Starts as _UNDEFINED until a border display style is assigned.
      /// </summary>
      private CALSARIX.Draw.Rendering.Canvas.DocumentBorderDisplayStyle documentBorderDisplay = CALSARIX.Draw.Rendering.Canvas.DocumentBorderDisplayStyle._UNDEFINED;
      #endregion

      /// <summary>
      /// Creates the periodic table and molecule reader/writer that other members depend on, sets a
      /// default size, tries to build the visualizer dialog, and wires the molecular-weight worker.
      /// </summary>
      public EditorModule()
        {
            // EditorModulePtable must exist before RefreshAtomColors, which looks up symbols and
            // elements in it.
            EditorModulePtable = new CALSARIX.Draw.Chemistry.PTable("Editor");
            // MoleculeIO is given this editor as its owner.
            MolIO = new CALSARIX.Draw.Chemistry.IO.MoleculeIO(this);
            Size = new Size(464, 304);
            // With Fill docking, the 464x304 size only holds until a parent control lays the
            // editor out.
            Dock = System.Windows.Forms.DockStyle.Fill;
            try
            {
                // Any exception from the dialog constructor is caught and ignored, so the editor
                // is still built and DSVisualizerDialog keeps its previous value.
                DSVisualizerDialog = new DSVisualizerDlg();
            }
            catch
            {

            }
            // The handlers are attached once here. Attaching them again would make each run call
            // every handler twice.
            _ShowMolWeightWorker.DoWork += new DoWorkEventHandler(_ShowMolWeightWorker_DoWork);
            _ShowMolWeightWorker.RunWorkerCompleted += new RunWorkerCompletedEventHandler(_ShowMolWeightWorker_RunWorkerCompleted);
        }

        /// <summary>
        /// Starts true for a new editor instance.
        /// </summary>
        internal bool firstactivation = true;

        public List<string> SequenceTabTagList = new List<string>();
        private TD.SandDock.SandDockManager WindowDockManager = new TD.SandDock.SandDockManager();
        /// <summary>
        /// Readonly, so the same holder object is kept for the editor's whole life.
        /// </summary>
        private readonly CALSARIX.Draw.Chemistry.IPTableHolder _pTableHolder = new CALSARIX.Draw.Chemistry.DefaultPTableHolderClass();
        /// <summary>
        /// Obtained through the static GetCheshireAccess factory when the field is initialised.
        /// </summary>
        internal CheshireAccess EditorCheshireAccess = CheshireAccess.GetCheshireAccess();
        /// <summary>
        /// Holds two entries, both starting at -1.
        /// </summary>
        private int[] selection_ages = new int[] { -1, -1 };
        private bool WarnColorSaving = true;

        /// <summary>
        /// ReleaseTemplateSelector runs on both the Dispose and finalizer paths. The managed
        /// teardown runs only when disposing: it unhooks events, disposes toolbar parts and clears
        /// references, then calls base.Dispose, and after that disposes the line, style and arrow
        /// menus. Dispose(true) expects integrator to be a DrawApp; otherwise the as-cast yields
        /// null and removing the Activated handlers throws.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            CALSARIX.Draw.Modules.Editor.Tools.TemplateSelector.ReleaseTemplateSelector(Integrator as System.Windows.Forms.Form);
            if (disposing)
            {
                // Unregister event handlers to avoid memory leaks.
                GenericToolChange -= new GenericToolChangeEventHandler(this.EditorModule_GenericToolChange);
                // Removing a delegate that was never subscribed does nothing, so both tool-change
                // handlers can be removed without checking which one is attached.
                GenericToolChange -= new GenericToolChangeEventHandler(this.OnGenericToolChange);
                (integrator as DrawApp).Activated -= new EventHandler(EditorModule_Activated);
                (integrator as DrawApp).Activated -= new EventHandler(HandleClipboardChange);


                // Release toolbar components which might otherwise be delayed by GC.
                if (_formattingToolbar != null)
                {
                    _formattingToolbar.Dispose();
                    _formattingToolbar = null;
                }
                if (insertSymbolMenu != null)
                {
                    // The ItemClicked handler is removed before the menu is disposed, so the menu
                    // no longer holds a delegate back to this editor.
                    insertSymbolMenu.ItemClicked -= new ToolStripItemClickedEventHandler(insertSymbolMenu_ItemClicked);
                    insertSymbolMenu.Dispose();
                    insertSymbolMenu = null;
                }
                if (TemplGroupSelector != null)
                {
                    TemplGroupSelector.Dispose();
                    TemplGroupSelector = null;
                }

                if (textControlModule != null)
                {
                    textControlModule.Dispose();
                    textControlModule = null;
                }
                // Clearing these fields drops the editor's references to its actions, lists and
                // containers so they can be garbage-collected with it.
                MultiTools = null;
                newStructureAction = null;
                saveStructureAction = null;
                printAction = null;
                loadAction = null;
                clearAllAction = null;
                formatPainterAction = null;
                ExtendCanvasSwitchAction = null;
                undoAction = null;
                redoAction = null;
                cutAction = null;
                copyAction = null;
                pasteAction = null;
                CheckKindList = null;
                CheckTypeList = null;
                CheckKindDictonary = null;
                FloatingWindowsDockingArea = null;
                ScrollableMoleculeRendererContainer = null;
                mainToolstrip = null;
                mruManager = null;
                // integrator is cleared only after its Activated handlers were removed above,
                // because that removal reads integrator.
                integrator = null;
            }
            // The SandDockManager handlers are removed only when sandBarManager is still set, and
            // sandBarManager is disposed and cleared in the same step.
            if (disposing && sandBarManager != null)
            {
                SandDockManager.ActiveTabbedDocumentChanged -= new EventHandler(SandDockManager_ActiveTabbedDocumentChanged);
                SandDockManager.DockControlActivated -= new DockControlEventHandler(SandDockManager_DockControlActivated);
                sandBarManager.Dispose();
                sandBarManager = null;
            }

            // The remaining button and menu cleanup runs after the base class has disposed.
            base.Dispose(disposing);

            if (disposing)
            {
                if (lineThicknessButton != null)
                {
                    // The check is on the button, but the menu is used inside it, so the menu must
                    // be non-null whenever the button is. The same holds for the style and arrow
                    // pairs below.
                    lineThicknessMenu.Activate -= new EventHandler(lineThicknessMenu_ItemClicked);
                    lineThicknessButton.Dispose();
                    lineThicknessButton = null;
                    lineThicknessMenu.Dispose();
                    lineThicknessMenu = null;
                }

                if (lineStyleButton != null)
                {
                    lineStyleMenu.Activate -= new EventHandler(lineStyleMenu_ItemClicked);
                    lineStyleButton.Dispose();
                    lineStyleButton = null;
                    lineStyleMenu.Dispose();
                    lineStyleMenu = null;
                }

                if (arrowStyleButton != null)
                {
                    arrowStyleMenu.Activate -= new EventHandler(arrowStyleMenu_ItemClicked);
                    arrowStyleButton.Dispose();
                    arrowStyleButton = null;
                    arrowStyleMenu.Dispose();
                    arrowStyleMenu = null;
                }
            }
        }

        #region Tool
        /// <summary>
        /// Typed view over GenericTool: the getter returns null when the current tool is not an
        /// EditorTool.
        /// </summary>
        public CALSARIX.Draw.Modules.Editor.Tools.EditorTool Tool
        {
            get
            {

                return GenericTool as CALSARIX.Draw.Modules.Editor.Tools.EditorTool;
            }
            set
            {
                GenericTool = value;
            }
        }
        #endregion

        #region TextEditor
        #region TextEditor
        #endregion
        #endregion

        #region AbbreviationTool
        public void CheckAbbreviationsAreValid()
        {
            // GetTool looks up the tool by type. The explicit cast throws if it returns an object
            // of another type, and the check does nothing when no such tool is present.
            ExpandContractAbbreviationTool tool = (ExpandContractAbbreviationTool)GetTool(typeof(ExpandContractAbbreviationTool));
            if (tool != null)
            {
                tool.CheckAbbreviationsAreValid(this.Molecule);
            }
        }
        #endregion

        #region Selection
        /// <summary>
        /// Returns null, not an empty molfile, when the selection is null or empty. Overrides can
        /// change how the string is built.
        /// </summary>
        public virtual string SelectionAsMolfileString
        {
            get
            {
                System.Collections.ArrayList selection = Selection;

                if (selection == null || selection.Count == 0)
                {
                    return null;
                }
                return GetSelectionAsMolfileString(selection);
            }
        }
        #endregion


        /// <summary>
        /// Gives the current object's position in the molecule counted from 1, so an object at
        /// index 0 yields 1. It returns -1 when there is no current object or no molecule.
        /// </summary>
        public int SelectionMolfileIndex
        {
            get
            {
                if (currentObject != null && Molecule != null)
                {
                    // adding 1 -- because it starts form 0
                    return Molecule.GetObjectIndex(currentObject) + 1;
                }

                return -1;
            }
        }

        #region Pseudoatoms
        /// <summary>
        /// Reads and writes availablePseudoAtoms directly. Setting it does not rebuild anything
        /// here.
        /// </summary>
        public System.Collections.ArrayList AvailabelPseudoAtoms
        {
            get { return availablePseudoAtoms; }
            set { availablePseudoAtoms = value; }
        }

        #endregion
        #region ToolstripImageSize
        /// <summary>
        /// Reads and writes toolStripImageSize directly. A new value is not pushed to any toolbar
        /// here.
        /// </summary>
        public int ToolStripImageSize
        {
            get { return toolStripImageSize; }
            set
            {
                toolStripImageSize = value;
            }
        }

        public int ToolStripZoomImageSize
        {
            get { return zoomImageSize; }
            set
            {
                zoomImageSize = value;
            }
        }
        /// <summary>
        /// Plain wrapper over enableEnhancedTemplateMode with no side effects.
        /// </summary>
        internal bool EnableEnhancedTemplateMode
        {
            get { return enableEnhancedTemplateMode; }
            set { enableEnhancedTemplateMode = value; }
        }

        #endregion

        #region StructureValidation
        public CALSARIX.Draw.Renditor.Renditor.StructureValidationMode StructureValidation
        {
            get { return _structureValidation; }
            set { _structureValidation = value; }
        }
        #endregion

        // this should be called from command adapter only.
        public void ReplaceMolfileString(string molfileString)
        {
            // The old molecule is kept so the undo edit below can put it back.
            Molecule oldMolecule = Molecule;
                        
            // must ask the molecule to clean up
            if (Molecule != null)
            { 
                // The outgoing molecule is flagged as replaced before the swap.
                Molecule.isReplacedWithClone = true; 
            }

            // The parsed molecule is used right away, so the string must parse to a non-null
            // molecule or the next line throws.
            Molecule mol = MolIO.ReadMoleculeFromString(molfileString);
            mol.isReplacedWithClone = true;
            // Fragments are worked out before the molecule is assigned, so the editor receives it
            // with fragments already set.
            Fragment.PerceiveFragments(mol);

            Molecule = mol;
            
            // The undo edit is recorded after the assignment and holds both the old and new
            // molecule objects, so undo returns to the molecule that was shown before the call.
            UndoManager.FireUndoableEdit(Molecule, new SetMoleculeUndoableEdit(this, oldMolecule, Molecule));
        }

        #region V3000Properties
        public string V3000MolfileStringWithSelectionAsCollection
        {
            get
            {
                // With a current object, the molfile carries a one-item collection under a fixed
                // collection name, typed with currentObject.TypeName. Without one, the whole
                // molecule is written as a plain molfile. Both paths use prefs.molPrefs.
                if (currentObject != null)
                {
                    System.Collections.ArrayList coll = new System.Collections.ArrayList(1);
                    coll.Add(currentObject);
                    return MoleculeIO.GenerateV3000MolfileStringWithCollection(Molecule, coll, "XMDLDRAW/SELECTION", currentObject.TypeName, false, prefs.molPrefs);
                }

                return MoleculeIO.GenerateMolfileString(Molecule, prefs.molPrefs);
            }
        }
        #endregion

        #region Current Tool support

        /// <summary>
        /// Always clears the current object first, so passing null, a canvas object with nothing
        /// rendered, or any type other than Atom, Bond or Sgroup leaves currentObject null.
        /// </summary>
        public void SetCurrentObject(CALSARIX.Draw.Rendering.CanvasObject canvasObject)
        {
            currentObject = null;
            if (canvasObject != null && canvasObject.RenderedObject != null)
            {
                if (canvasObject.RenderedObject is CALSARIX.Draw.Chemistry.Atom ||
                    canvasObject.RenderedObject is CALSARIX.Draw.Chemistry.Bond ||
                    canvasObject.RenderedObject is CALSARIX.Draw.Chemistry.Sgroup)
                {
                    currentObject = canvasObject.RenderedObject as CALSARIX.Draw.Chemistry.ChemObject;
                }
            }



        }

        #endregion


        #region Image Generation

        /// <summary>
        /// Return the current molecule as an image
        /// </summary>
        /// <returns>A bitmap made of the current molecule</returns>
        /// 
        public System.Drawing.Bitmap GetImage()
        {
            // The structure box is scaled to screen units with screendistance, and the casts to
            // int truncate, so a width of 120.7 becomes 120.
            CALSARIX.Draw.Rendering.BoundingBox bbox = Renderer.GetStructureBoundingBox();
            if (bbox != null)
            {
                if (!bbox.HasInfiniteBound)
                {
                    return GetImage((int)Renderer.screendistance(bbox.Width), (int)Renderer.screendistance(bbox.Height));
                }
            }
            // When there is no box, or the box has an infinite bound, a 1x1 bitmap is returned
            // instead of null.
            return new Bitmap(1, 1);
        }

        /// <summary>
        /// Paint the current molecule on an image of specified size
        /// </summary>
        public System.Drawing.Bitmap GetImage(int w, int h)
        {
            // The headless renderer is created on first use and then reused, including by
            // SendMoleculeToMetafile.
            if (headlessRenderer == null)
            {
                headlessRenderer = new HeadlessRenderer.HeadlessRenderer();
            }
            // Preferences are copied on each call so the image follows the current display
            // settings. The scaling mode is then overridden after the copy so the copy does not
            // undo it.
            Renderer.Preferences.CopyTo(headlessRenderer.Preferences);
            headlessRenderer.Preferences.StructureScalingMode = CALSARIX.Draw.Renderer.Preferences.StructureScalingMode.ScaleToStdBondAbs;
            CALSARIX.Draw.Rendering.BoundingBox box = Renderer.GetStructureBoundingBox();
            Molecule paintMol = Molecule.Copy;
            return headlessRenderer.PaintMolecule(paintMol, w, h, false);
        }

        /// <summary>
        /// Return the molecule as a metafile on the given windows hdc 
        /// </summary>
        internal System.Drawing.Imaging.Metafile SendMoleculeToMetafile(CALSARIX.Draw.Chemistry.Molecule mol, int w, int h, IntPtr ipHdc)
        {
            // This overload and the next two pass everything to the six-parameter version. Where
            // not supplied, they use StructureHandle as the data type and null for skdata.
            return SendMoleculeToMetafile(mol, HeadlessRenderer.StructureType.StructureHandle, w, h, ipHdc, null);
        }

        internal System.Drawing.Imaging.Metafile SendMoleculeToMetafile(CALSARIX.Draw.Chemistry.Molecule mol, int w, int h, IntPtr ipHdc, byte[] skdata)
        {
            return SendMoleculeToMetafile(mol, HeadlessRenderer.StructureType.StructureHandle, w, h, ipHdc, skdata);
        }

        private System.Drawing.Imaging.Metafile SendMoleculeToMetafile(object data, HeadlessRenderer.StructureType dataType, int w, int h, IntPtr ipHdc)
        {
            return SendMoleculeToMetafile(data, dataType, w, h, ipHdc, null);
        }

        /// <summary>
        /// Uses the shared headless renderer with the current display preferences, but always on a
        /// white background and with auto-sizing turned off. The result is returned as a metafile
        /// for the given device context.
        /// </summary>
        private System.Drawing.Imaging.Metafile SendMoleculeToMetafile(object data, HeadlessRenderer.StructureType dataType, int w, int h, IntPtr ipHdc, byte[] skdata)
        {
            if (headlessRenderer == null)
                headlessRenderer = new HeadlessRenderer.HeadlessRenderer();
            headlessRenderer.ParentComponent = this;
            Renderer.Preferences.CopyTo(headlessRenderer.Preferences);
            headlessRenderer.Preferences.StructureScalingMode = CALSARIX.Draw.Renderer.Preferences.StructureScalingMode.ScaleToStdBondAbs;
            headlessRenderer.Preferences.BackColor = System.Drawing.Color.White;
            headlessRenderer.AutoSizeStructure = false;
            // skdata is attached only when it is shorter than 65000 bytes. Longer or null data is
            // ignored and the metafile is still painted.
            if (skdata != null && (skdata.Length) < 65000)
            { headlessRenderer.skdata = skdata; }
            System.Drawing.Imaging.Metafile mf = headlessRenderer.PaintMolecule(data, dataType, ipHdc,
                                                                                    w, h, true /* return as metafile */);
            // The renderer is shared, so skdata is cleared after painting to keep it out of the
            // next call.
            headlessRenderer.skdata = null;
            return mf;
        }
        #endregion

        #region Image saving

        /// <summary>
        /// Refreshes cached canvas data and then writes the molecule to a file through a new
        /// headless renderer and a device context from this control. For a transparent background,
        /// .bmp and .png files are rendered on white, and the background is put back afterwards.
        /// </summary>
        public bool SaveAsImage(string filename, int w, int h)
        {
            DrawingPanel.RendererCanvas.UpdateCachedData_All();
            filename.ToLower();
            CALSARIX.Draw.HeadlessRenderer.HeadlessRenderer hr = new CALSARIX.Draw.HeadlessRenderer.HeadlessRenderer();
            hr.ParentComponent = (integrator as Form);
            
            Graphics g = CreateGraphics();
            IntPtr ipHdc = g.GetHdc();
            
            Color prefsBackColor = Color.Empty;
            if (filename != null)
            {
                // prefs.BackColor decides whether to swap, but the swap is made on
                // Renderer.Preferences. For example, with prefs Transparent and "a.PNG", the
                // renderer draws white during the save and is then set back to Transparent. For
                // ".jpg" nothing is swapped.
                if (Color.Transparent.Equals(prefs.BackColor))
                {
                    if (filename.EndsWith(".bmp", true, CultureInfo.InvariantCulture) || filename.EndsWith(".png", true, System.Globalization.CultureInfo.InvariantCulture))
                    {
                        prefsBackColor = prefs.BackColor;
                        Renderer.Preferences.BackColor = System.Drawing.Color.White;
                    }
                }
            }
            bool retVal = false;
            // The extension test ignores case. The SVG path builds the picture from the molfile
            // string and does not use w or h.
            if (filename.EndsWith(".svg", true, CultureInfo.InvariantCulture))
            {
                // SVG output goes through CaldaDexAPIIO from the molfile string; other extensions
                // use the headless renderer with the device context.
                retVal = CaldaDexAPIIO.CreateCalPicture(Molecule.MolfileString, filename, Molecule.IsReaction(), 4);
            }
            else
            {
                retVal = hr.SaveMoleculeAsImage(Molecule, filename, ipHdc, w, h, Renderer.Preferences);
            }
            // Color.Empty marks that no swap took place. Transparent is a different value, so the
            // background is restored only when it was swapped.
            if (prefsBackColor != Color.Empty)
            {
                Renderer.Preferences.BackColor = prefsBackColor;
            }

            // The device context must be released before the Graphics object is disposed.
            g.ReleaseHdc(ipHdc);
            g.Dispose();
            return retVal;
        }

        
        /// <summary>
        /// The image size comes from the structure box at the current screen scale, truncated to
        /// whole pixels.
        /// </summary>
        public bool SaveAsImage(string filename)
        {
            int w, h;
            CALSARIX.Draw.Rendering.BoundingBox bbox = Renderer.GetStructureBoundingBox();
            w = (int)Renderer.screendistance(bbox.Width);
            h = (int)Renderer.screendistance(bbox.Height);
            return SaveAsImage(filename, w, h);
        }
        /// <summary>
        /// Works like SaveAsImage but returns the image. Any transparent background is swapped to
        /// white whatever the output format, then restored.
        /// </summary>
        public System.Drawing.Image GetCanvasAsImage()
        {
            int w, h;
            CALSARIX.Draw.Rendering.BoundingBox bbox = Renderer.GetStructureBoundingBox();
            w = (int)Renderer.screendistance(bbox.Width);
            h = (int)Renderer.screendistance(bbox.Height);
            DrawingPanel.RendererCanvas.UpdateCachedData_All();
            CALSARIX.Draw.HeadlessRenderer.HeadlessRenderer hr = new CALSARIX.Draw.HeadlessRenderer.HeadlessRenderer();
            hr.ParentComponent = (integrator as Form);

            Graphics g = CreateGraphics();
            IntPtr ipHdc = g.GetHdc();

            Color prefsBackColor = Color.Empty;
            if (Color.Transparent.Equals(prefs.BackColor))
            {
                prefsBackColor = prefs.BackColor;
                Renderer.Preferences.BackColor = System.Drawing.Color.White;
            }
            System.Drawing.Image retVal = hr.GetMoleculeAsImage(Molecule, ipHdc, w, h, Renderer.Preferences);
            if (prefsBackColor != Color.Empty)
            {
                Renderer.Preferences.BackColor = prefsBackColor;
            }

            g.ReleaseHdc(ipHdc);
            g.Dispose();
            return retVal;
        }
        #endregion


        /// <summary>
        /// Prefers the integrator itself when it is a Form. Otherwise it uses the editor as a Form,
        /// or the Form of its top-level control. It returns null when neither exists.
        /// </summary>
        public static Form GetTopForm(EditorModule editor)
        {
            Form retVal = null;
           
            retVal = editor.Integrator as Form;
            if (retVal == null)
            {
                Control containerControl = editor;
                if (containerControl == null)
                {
                    containerControl = editor.Integrator as Control; 
                }
                
                if (containerControl != null)
                {
                    retVal = containerControl as Form;
                    if (retVal == null)
                    {
                        // TopLevelControl is null while the editor has no parent, so the result is
                        // null then.
                        retVal = containerControl.TopLevelControl as Form;
                    }
                }
            }
            return retVal;
        }

        /// <summary>
        /// Return the form in which the editor is embedded
        /// </summary>
        public Form GetTopForm()
        {
            return GetTopForm(this); 
        }

        /// <summary>
        /// Get the scrollable container control within the tabbed document
        /// </summary>
        internal ScrollableMoleculeRendererContainer ScrollableMoleculeRendererContainer
        {
            get
            {
                // The container is looked up again on every access: it is the first control of the
                // active tabbed document. The result is null when there is no manager, no active
                // document or no controls, or when the first control is another type.
                if (SandDockManager != null)
                {
                    if (SandDockManager.ActiveTabbedDocument != null)
                    {
                        if (SandDockManager.ActiveTabbedDocument.Controls.Count > 0)
                        {
                            return SandDockManager.ActiveTabbedDocument.Controls[0] as ScrollableMoleculeRendererContainer;
                        }
                    }
                }
                return null;
            }
            set
            {
                if (SandDockManager != null)
                {
                    if (SandDockManager.ActiveTabbedDocument != null)
                    {
                        // The setter appends to the active document's controls. The getter returns
                        // the new control only if it ends up at index 0.
                        SandDockManager.ActiveTabbedDocument.Controls.Add(value);

                    }
                }
            }
        }

        /// <summary>
        /// Refresh the position indicators in the rulers
        /// </summary>
        public override void RefreshRulers()
        {
            // The property is read once into a local, because each read repeats the lookup and
            // could return a different container after a tab switch.
            ScrollableMoleculeRendererContainer scrollableContainer = ScrollableMoleculeRendererContainer;
            if (scrollableContainer != null)
            {
                scrollableContainer.RefreshRulers(false);
            }
        }

        /// <summary>
        /// Refresh the rulers
        /// </summary>
        /// <param name="fullrefresh">Set to true to recreate the rulers</param>
        public void RefreshRulers(bool fullrefresh)
        {
            ScrollableMoleculeRendererContainer scrollableContainer = ScrollableMoleculeRendererContainer;
            if (scrollableContainer != null)
            {
                scrollableContainer.RefreshRulers(fullrefresh);
            }
        }

        #region rulerUnit

        /// <summary>
        /// The measuring unit for the rulers
        /// </summary>
        private CALSARIX.Draw.Renderer.Preferences.Units RulerUnit
        {
            get
            {
                // Returns Units.Empty when no container is available.
                if (ScrollableMoleculeRendererContainer != null)
                {
                    return ScrollableMoleculeRendererContainer.RulerUnit;
                }
                return CALSARIX.Draw.Renderer.Preferences.Units.Empty;
            }
            set
            {
                if (ScrollableMoleculeRendererContainer != null)
                {
                    ScrollableMoleculeRendererContainer.RulerUnit = value;
                }

            }
        }
        #endregion

        #region ruler margins
        /// <summary>
        /// Set the print margins that are shown on the rulers
        /// </summary>
        private System.Drawing.Printing.Margins RulerMargins
        {
            set
            {
                // Setter only. The margins are dropped when no container is available.
                if (ScrollableMoleculeRendererContainer != null)
                {
                    ScrollableMoleculeRendererContainer.RulerMargins = value;
                }
            }
        }
        #endregion

        #region FormattingToolbar
        /// <summary>
        /// Like the formatting toolbar members below, the getter returns false and the setter does
        /// nothing when _formattingToolbar is null. That is also the case after Dispose has cleared
        /// it.
        /// </summary>
        internal bool FormattingToolbarEnabled
        {
            get
            {
                if (_formattingToolbar == null)
                {
                    return false;
                }
                return _formattingToolbar.FormattingToolbarEnabled;
            }
            set
            {
                if (_formattingToolbar != null)
                {
                    _formattingToolbar.FormattingToolbarEnabled = value;
                }
            }
        }

        internal bool FormattingToolbarSupported
        {

            get
            {
                if (_formattingToolbar == null)
                {
                    return false;
                }
                return _formattingToolbar.FormattingToolbarSupported;
            }
        }

        internal bool FormattingToolbarFadingEnabled
        {
            get
            {
                if (_formattingToolbar == null)
                {
                    return false;
                }
                return _formattingToolbar.FormattingToolbarFadingEnabled;
            }
            set
            {
                if (_formattingToolbar != null)
                {
                    _formattingToolbar.FormattingToolbarFadingEnabled = value;
                }
            }
        }
        internal bool FormattingToolbarDynamicLocation
        {
            get
            {
                if (_formattingToolbar == null)
                {
                    return false;
                }
                return _formattingToolbar.FormattingToolbarDynamicLocation;
            }
            set
            {
                if (_formattingToolbar != null)
                {
                    _formattingToolbar.FormattingToolbarDynamicLocation = value;
                }
            }
        }
        #endregion

        #region Show/HideFormattingToolbar
        internal void ShowFormattingToolbar()
        {
            if (_formattingToolbar != null)
            {
                _formattingToolbar.ShowFormattingToolbar();
            }
        }

        internal void ShowFormattingToolbar(int x, int y)
        {
            if (_formattingToolbar != null)
            {
                _formattingToolbar.ShowFormattingToolbar(x, y);
            }
        }

        internal void HideFormattingToolbar()
        {
            if (_formattingToolbar != null)
            {
                _formattingToolbar.HideFormattingToolbar();
            }
        }

        internal void UpdateFormattingToolStrip()
        {
            // The toolbar is refreshed only while it is visible.
            if (_formattingToolbar != null && _formattingToolbar.Visible)
            {
                _formattingToolbar.UpdateFormattingToolbar();
            }
        }

        internal bool FormattingToolbarFadeTempoDisabled
        {
            get
            {
                if (_formattingToolbar == null)
                {
                    return false;
                }
                return _formattingToolbar.FormattingToolbarFadeTempoDisabled;
            }
            set
            {
                if (_formattingToolbar != null)
                {
                    _formattingToolbar.FormattingToolbarFadeTempoDisabled = value;
                }
            }
        }

        internal bool FormattingToolbarEnabled_TemporaryChange
        {
            get
            {
                if (_formattingToolbar == null)
                {
                    return false;
                }
                return _formattingToolbar.FormattingToolbarEnabled_TemporaryChange;
            }
            set
            {
                if (_formattingToolbar != null)
                {
                    _formattingToolbar.FormattingToolbarEnabled_TemporaryChange = value;
                }
            }
        }

        #endregion
        #region Ruler Visible

        /// <summary>
        /// Sets or Gets whether rulers should be shown
        /// </summary>
        public bool RulerVisible
        {
            get
            {
                // The getter reads the container without a null check, so it needs an active
                // tabbed document that holds one.
                return ScrollableMoleculeRendererContainer.RulerVisible;
            }
            set
            {
                if (ScrollableMoleculeRendererContainer != null)
                {
                    ScrollableMoleculeRendererContainer.RulerVisible = value;
                }
                else
                {
                    // With no container, the value is kept in _rulerVisible instead.
                    _rulerVisible = value;
                }
            }
        }
        #endregion

        #region Resize
        private CALSARIX.Draw.Renderer.Preferences.DisplayPreferences _resizeprefs = new CALSARIX.Draw.Renderer.Preferences.DisplayPreferences();

       

        /// <summary>
        /// Same as the three-parameter overload with scale_atoms set to true.
        /// </summary>
        public bool AfterResize(double ratiox, double ratioy)
        {
            return AfterResize(ratiox, ratioy, true);
        }
        public bool AfterResize(double ratiox, double ratioy, bool scale_atoms)
        {
            // Ratios within 0.1 of each other count as uniform. For example, 1.5 and 1.45 take
            // this branch and ask the user, while 2.0 and 1.0 do not.
            if (Math.Abs(ratiox - ratioy) < 0.1)
            {

                MsgBoxExSimple msgbox = new MsgBoxExSimple(Integrator as Form, "Do you want to update the setting to apply this change in scale to all newly drawn structures in this sketch?", "Scale new structure to the same size?", MsgBoxExSimple.BUTTONS.YesNo);
                if (msgbox.ShowDialog(this) == DialogResult.Yes)
                {

                    // On Yes the preferences are scaled by ratiox and marked as modified, and
                    // atoms are not resized here. The true result tells callers the preferences
                    // changed.
                    Modules.Editor.Actions.ScaleSketchAction.ScalePreferences(Renderer.Preferences, ratiox, scale_atoms);
                    PreferencesModified = true;
                    return true;
                }
                else
                {
                    if (scale_atoms)
                    {
                        // On No, atoms and Sgroups are scaled by ratiox alone, and only when
                        // scale_atoms is set.
                        ResizeAtomsandSgroups(ratiox, Molecule);
                    }
                    return false;
                }

            }
            else
            {
                if (scale_atoms)
                {
                    // For non-uniform ratios the scale is their mean. For example, 2.0 and 1.0
                    // give 1.5. The preferences stay unchanged, so the method returns false.
                    double val = (ratiox + ratioy) / 2;
                    ResizeAtomsandSgroups(val, Molecule);
                }
                return false;

            }
        }
            #endregion       

            #region EditorEvents
            /// <summary>
            /// Starts at -1 before any tab has been deselected.
            /// </summary>
            private int deselectedtab = -1;
        #endregion
        #region ViewStructureDialog
        /// <summary>
        /// Created with the editor, so code that adds structure dialogs to this list always has a
        /// list to add to.
        /// </summary>
        System.Collections.ArrayList viewStructureDialogs = new System.Collections.ArrayList();
      #endregion


    }
}
