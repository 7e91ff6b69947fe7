/*
 * Holds the editor's working state and some of its behaviour: retyping a bond when a bond tool is
 * applied to an existing bond, loading file system providers from add-in DLLs, placing the window
 * and toolbars from preferences, and spreading an element's color to every place it is shown. The
 * bond retyping uses three shared pieces of state: tracingBond, the snapshot in TypeCycledBondCopy
 * and the TypeCycledBondAtomsSwapped flag. ChangeTracingBond sets all three before it edits the
 * bond. RestoreTracingBond later uses them to undo that edit, and ClearTracingBond forgets them
 * and keeps the edit. Window layout runs in two stages: a named layout preset is applied first,
 * then any saved positions are applied over it.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Printing;
using System.IO;
using System.Reflection;
using System.Windows.Forms;
using System.Runtime.InteropServices;


using CALSARIX.Draw.Chemistry;
using CALSARIX.Draw.Chemistry.IO;
using CALSARIX.Draw.Editor.EditorControl;
using CALSARIX.Draw.Editor.EditorControl.actions;
using CALSARIX.Draw.Editor.Facade;
using CALSARIX.Draw.Editor.Gui;
using CALSARIX.Draw.Foundation;
using CALSARIX.Draw.HeadlessRenderer;
using CALSARIX.Draw.Interfaces;
using CALSARIX.Draw.Modules;
using CALSARIX.Draw.Modules.Editor.Actions;
using CALSARIX.Draw.Modules.Editor.Actions.Calcs;
using CALSARIX.Draw.Modules.Editor.Dialogs;
using CALSARIX.Draw.Modules.Editor.Tools;
using CALSARIX.Draw.Renderer;
using CALSARIX.Draw.Renderer.Preferences;
using CALSARIX.Draw.Rendering;
using CALSARIX.Draw.Utils;
using CALSARIX.Draw.Nodes;


using Color = System.Drawing.Color;
using Point = System.Drawing.Point;
using Font = System.Drawing.Font;

namespace CALSARIX.Draw.Modules.Editor
{
    [ToolboxItem(false)]
	[EditorBrowsable(EditorBrowsableState.Never)]
    public partial class EditorModule : GenericEditorModule, CALSARIX.Draw.Interfaces.IEditor, IFolderKeeper, IMoleculeRendererHolder
    {
        /// <summary>
        /// The bond last edited by ChangeTracingBond. While it is non-null, RestoreTracingBond can
        /// copy the snapshot back onto it.
        /// </summary>
        private CALSARIX.Draw.Chemistry.Bond tracingBond;
        /// <summary>
        /// True only when ChangeTracingBond swapped the bond's two atoms. RestoreTracingBond swaps
        /// them back once and then clears this flag.
        /// </summary>
        private bool TypeCycledBondAtomsSwapped;
        internal bool EnableDragOutline;

        /// <summary>
        /// Stays null until the first add-in provider is created. Code that reads it must allow for
        /// null when no add-in DLL yields a provider.
        /// </summary>
        internal List<FileSystemProvider> FileSystemProviders;

        private PeriodicTableDialog periodicTableDialog;
        private DSVisualizerDlg dsDialog;

        #region Events

        public delegate void SequenceTemplateEventHandler(object sender, SequenceTemplateEventArgs e);
        public event SequenceTemplateEventHandler SequenceTemplateChanged;
        /// <summary>
        /// Does nothing when the event has no subscribers. Otherwise each call sends a new event
        /// argument carrying the modification type.
        /// </summary>
        internal void InvokeSequenceModified(SequenceTemplateEventArgs.SequenceModificationType t)
        { 
            if(SequenceTemplateChanged != null)
                SequenceTemplateChanged(this, new SequenceTemplateEventArgs(t)); 
        }

        #endregion

        /// <summary>
        /// Forwards to the drawing panel seen as a MoleculeRendererContainer. With no panel, the
        /// getter returns Mode.Empty and the setter ignores the value.
        /// </summary>
        internal ZoomAction.Mode ZoomMode { 
            get {
                if (this.DrawingPanel != null)
                    return ((this.DrawingPanel as MoleculeRendererContainer).ZoomMode);
                else
                    return (ZoomAction.Mode.Empty);
            }
            set {
                if(this.DrawingPanel != null)
                    (this.DrawingPanel as MoleculeRendererContainer).ZoomMode = value;
            }
        }

        /// <summary>
        /// Drops the record of the last edited bond without undoing the edit, so the bond keeps its
        /// new properties and a later RestoreTracingBond returns false.
        /// </summary>
        internal void ClearTracingBond()
        {
            this.tracingBond = null;
            TypeCycledBondAtomsSwapped = false;
        }

        /// <summary>
        /// Undoes the last ChangeTracingBond and returns true, or returns false when there is
        /// nothing recorded. The record is cleared afterwards, so a second call in a row returns
        /// false.
        /// </summary>
        internal bool RestoreTracingBond()
        {
            if (this.tracingBond != null)
            {
                // The snapshot holds the properties copied before ChangeTracingBond edited them.
                // The atoms are swapped back only if that call swapped them.
                tracingBond.CopyProperties(TypeCycledBondCopy);
                if (TypeCycledBondAtomsSwapped)
                {
                    tracingBond.Swap(false, false);
                    TypeCycledBondAtomsSwapped = false;
                }
                this.tracingBond = null;
                return true;
            }
            return false;
        }

        /// <summary>
        /// Default bond tool: a single, non-stereo chain bond with no alternate display and no
        /// multi end points. These arguments select the order-cycling branch of the main overload.
        /// </summary>
        internal void ChangeTracingBond(CALSARIX.Draw.Chemistry.Atom nearAtom, CALSARIX.Draw.Chemistry.Atom pickedAtom)
        {
            //
            // DEFAULT BOND TYPING CASE
            //
            ChangeTracingBond(nearAtom, pickedAtom, Bond.BondTypeEnum.SINGLE,
                Bond.StereoBondTypeEnum.Empty, Bond.BondTopologyEnum.CHAIN, false, Bond.MultiEndPointsEnum.Empty);
        }

        /// <summary>
        /// Finds the bond between the two atoms, snapshots it and records it as tracingBond, then
        /// edits it according to the requested tool. Single, double and triple tools have their own
        /// branches, and any other tool with no multi end points sets the given properties
        /// outright. With multi end points, no branch applies: the bond is still recorded and
        /// snapshotted, but nothing is changed on it.
        /// </summary>
        internal void ChangeTracingBond
            (
                    CALSARIX.Draw.Chemistry.Atom nearAtom, CALSARIX.Draw.Chemistry.Atom pickedAtom,
                    Bond.BondTypeEnum bondOrder,
                    Bond.StereoBondTypeEnum bondStereo,
                    Bond.BondTopologyEnum bondTopology,
                    bool BondAlternate,
                    Bond.MultiEndPointsEnum multiEndPoints
            )
        {
            CALSARIX.Draw.Chemistry.Bond newBond = pickedAtom.FindBondToAtom(nearAtom);
            bool boolChange = false;

            // The snapshot must be taken before any edit so that RestoreTracingBond can bring back
            // the old values. The swap flag is reset because this call may not swap the atoms.
            this.tracingBond = newBond;
            TypeCycledBondCopy.CopyProperties(this.tracingBond);
            TypeCycledBondAtomsSwapped = false;

            // Single-bond tool. If the bond has any extra property (stereo, a non-chain topology,
            // alternate display, alternate double, aromatic or query flags, or a ring bond type),
            // those are cleared and the order becomes single. Otherwise the order cycles. For
            // example, a plain single bond clicked three times becomes double, then triple, then
            // single; a wedge bond loses its stereo and becomes a plain single bond on the first
            // click.
            if (bondOrder == Bond.BondTypeEnum.SINGLE && bondStereo == Bond.StereoBondTypeEnum.Empty
            && bondTopology == Bond.BondTopologyEnum.CHAIN && !BondAlternate && multiEndPoints == Bond.MultiEndPointsEnum.Empty)
            {
                if (tracingBond.Stereo != Bond.StereoBondTypeEnum.Empty)
                {
                    boolChange = true;
                    tracingBond.Stereo = Bond.StereoBondTypeEnum.Empty;
                }
                if (tracingBond.Topology != Bond.BondTopologyEnum.CHAIN)
                {
                    boolChange = true;
                    tracingBond.Topology = Bond.BondTopologyEnum.CHAIN;
                }
                if (tracingBond.AltStereoDisplay == true)
                {
                    tracingBond.AltStereoDisplay = false;
                    boolChange = true;
                }
                if (tracingBond.Alternate_Double == true)
                {
                    boolChange = true;
                    tracingBond.Alternate_Double = false;
                }
                if (tracingBond.Prop_Aromatic == true)
                {
                    boolChange = true;
                    tracingBond.Prop_Aromatic = false;
                }
                if (tracingBond.Rxn_Aromatic != CALSARIX.Draw.Chemistry.Bond.RxnAromaticEnum.unknown)
                {
                    tracingBond.Rxn_Aromatic = CALSARIX.Draw.Chemistry.Bond.RxnAromaticEnum.unknown;
                    boolChange = true;
                }
                if (tracingBond.Rxn_Order != CALSARIX.Draw.Chemistry.Bond.RxnOrderEnum.unknown)
                {
                    boolChange = true;
                    tracingBond.Rxn_Order = CALSARIX.Draw.Chemistry.Bond.RxnOrderEnum.unknown;
                }
                if (tracingBond.Ring_Bond_Type != CALSARIX.Draw.Chemistry.Bond.RingBondTypeEnum.Empty)
                {
                    boolChange = true;
                    tracingBond.Ring_Bond_Type = CALSARIX.Draw.Chemistry.Bond.RingBondTypeEnum.Empty;
                }
                if (boolChange == true)
                {
                    // A click that cleared extra properties does not also advance the order, so
                    // the user sees the plain bond first.
                    tracingBond.Order = Bond.BondTypeEnum.SINGLE; //this will reset preceding changes
                }
                else if (tracingBond.Order == Bond.BondTypeEnum.DOUBLE)
                {
                    tracingBond.Order = Bond.BondTypeEnum.TRIPLE;
                }
                else if (tracingBond.Order == Bond.BondTypeEnum.SINGLE)
                {
                    tracingBond.Order = Bond.BondTypeEnum.DOUBLE;
                }
                else
                {
                    // Triple and every other order go back to single, which closes the cycle.
                    tracingBond.Order = Bond.BondTypeEnum.SINGLE;
                }
            }
            //
            // DOUBLE BOND TYPING CASE
            //
            else if (bondOrder == Bond.BondTypeEnum.DOUBLE && bondStereo == Bond.StereoBondTypeEnum.Empty
            && bondTopology == Bond.BondTopologyEnum.CHAIN && !BondAlternate && multiEndPoints == Bond.MultiEndPointsEnum.Empty)
            {
                // Hitting the same tool a second time changes double bond placement
                if (tracingBond.Order == Bond.BondTypeEnum.DOUBLE)
                {
                    // A repeat click on a double bond moves the second line rather than changing
                    // the order. Center goes to Second_Right, and Second_Right, Second_Left or any
                    // other value goes to Center, so repeat clicks toggle between Center and
                    // Second_Right.
                    Bond.DoubleBondPlacementEnum current_placement = tracingBond.Double_Placement;
                    Bond.DoubleBondPlacementEnum new_placement;
                    switch (current_placement)
                    {
                        case Bond.DoubleBondPlacementEnum.Center:
                            new_placement = Bond.DoubleBondPlacementEnum.Second_Right;
                            break;
                        case Bond.DoubleBondPlacementEnum.Second_Left:
                            new_placement = Bond.DoubleBondPlacementEnum.Center;
                            break;
                        case Bond.DoubleBondPlacementEnum.Second_Right:
                            new_placement = Bond.DoubleBondPlacementEnum.Center;
                            break;
                        default:
                            new_placement = Bond.DoubleBondPlacementEnum.Center;
                            break;
                    }
                    tracingBond.Double_Placement = new_placement;
                }
                else
                {
                    // The bond is not double yet. Unlike the single branch, the extra properties
                    // are cleared without tracking whether any changed, and the order is always
                    // set to double.
                    if (tracingBond.Stereo != Bond.StereoBondTypeEnum.Empty)
                    {
                        tracingBond.Stereo = Bond.StereoBondTypeEnum.Empty;
                    }
                    if (tracingBond.Topology != Bond.BondTopologyEnum.CHAIN)
                    {
                        tracingBond.Topology = Bond.BondTopologyEnum.CHAIN;
                    }
                    if (tracingBond.AltStereoDisplay == true)
                    {
                        tracingBond.AltStereoDisplay = false;
                    }
                    if (tracingBond.Alternate_Double == true)
                    {
                        tracingBond.Alternate_Double = false;
                    }
                    if (tracingBond.Prop_Aromatic == true)
                    {
                        tracingBond.Prop_Aromatic = false;
                    }
                    if (tracingBond.Rxn_Aromatic != CALSARIX.Draw.Chemistry.Bond.RxnAromaticEnum.unknown)
                    {
                        tracingBond.Rxn_Aromatic = CALSARIX.Draw.Chemistry.Bond.RxnAromaticEnum.unknown;
                    }
                    if (tracingBond.Rxn_Order != CALSARIX.Draw.Chemistry.Bond.RxnOrderEnum.unknown)
                    {
                        tracingBond.Rxn_Order = Bond.RxnOrderEnum.unknown;
                    }
                    if (tracingBond.Ring_Bond_Type != CALSARIX.Draw.Chemistry.Bond.RingBondTypeEnum.Empty)
                    {
                        tracingBond.Ring_Bond_Type = Bond.RingBondTypeEnum.Empty;
                    }
                    tracingBond.Order = Bond.BondTypeEnum.DOUBLE;
                }
            }
            //
            // TRIPLE BOND TYPING CASE
            //
            else if (bondOrder == Bond.BondTypeEnum.TRIPLE && bondStereo == Bond.StereoBondTypeEnum.Empty
            && bondTopology == Bond.BondTopologyEnum.CHAIN && !BondAlternate && multiEndPoints == Bond.MultiEndPointsEnum.Empty)
            {
                // Triple-bond tool: clears every extra property and sets the order to triple.
                // Repeat clicks leave the bond triple, with no cycling.
                if (tracingBond.Stereo != Bond.StereoBondTypeEnum.Empty)
                {
                    tracingBond.Stereo = Bond.StereoBondTypeEnum.Empty;
                }
                if (tracingBond.Topology != Bond.BondTopologyEnum.CHAIN)
                {
                    tracingBond.Topology = Bond.BondTopologyEnum.CHAIN;
                }
                if (tracingBond.AltStereoDisplay == true)
                {
                    tracingBond.AltStereoDisplay = false;
                }
                if (tracingBond.Alternate_Double == true)
                {
                    tracingBond.Alternate_Double = false;
                }
                if (tracingBond.Prop_Aromatic == true)
                {
                    tracingBond.Prop_Aromatic = false;
                }
                if (tracingBond.Rxn_Aromatic != CALSARIX.Draw.Chemistry.Bond.RxnAromaticEnum.unknown)
                {
                    tracingBond.Rxn_Aromatic = CALSARIX.Draw.Chemistry.Bond.RxnAromaticEnum.unknown;
                }
                if (tracingBond.Rxn_Order != CALSARIX.Draw.Chemistry.Bond.RxnOrderEnum.unknown)
                {
                    tracingBond.Rxn_Order = CALSARIX.Draw.Chemistry.Bond.RxnOrderEnum.unknown;
                }
                if (tracingBond.Ring_Bond_Type != CALSARIX.Draw.Chemistry.Bond.RingBondTypeEnum.Empty)
                {
                    tracingBond.Ring_Bond_Type = CALSARIX.Draw.Chemistry.Bond.RingBondTypeEnum.Empty;
                }
                tracingBond.Order = Bond.BondTypeEnum.TRIPLE;
            }
            //
            // ALL OTHER BONDS PROPERTIES CASES
            //
            else if (multiEndPoints == CALSARIX.Draw.Chemistry.Bond.MultiEndPointsEnum.Empty)
            {
                // Any other tool overwrites order, stereo, topology and alternate display with the
                // requested values, and resets the remaining query and ring properties.
                tracingBond.Order = bondOrder;
                tracingBond.Stereo = bondStereo;
                tracingBond.Topology = bondTopology;
                tracingBond.AltStereoDisplay = BondAlternate;
                tracingBond.Alternate_Double = false;
                tracingBond.Prop_Aromatic = false;
                tracingBond.Rxn_Aromatic = CALSARIX.Draw.Chemistry.Bond.RxnAromaticEnum.unknown;
                tracingBond.Rxn_Order = CALSARIX.Draw.Chemistry.Bond.RxnOrderEnum.unknown;
                tracingBond.Ring_Bond_Type = CALSARIX.Draw.Chemistry.Bond.RingBondTypeEnum.Empty;

                // For a coordination bond, or a stereo bond other than EITHER drawn without
                // alternate display, the bond's start atom matters. The bond is swapped so that
                // pickedAtom ends up at index 0.
                if (bondOrder == CALSARIX.Draw.Chemistry.Bond.BondTypeEnum.COORDINATION_BOND
                || (tracingBond.Stereo != CALSARIX.Draw.Chemistry.Bond.StereoBondTypeEnum.Empty
                     && tracingBond.Stereo != CALSARIX.Draw.Chemistry.Bond.StereoBondTypeEnum.EITHER
                     && BondAlternate == false))
                {
                    if ((tracingBond.GetAtom(0) != pickedAtom))
                    {
                        // Swap's return value becomes the flag, so RestoreTracingBond undoes the
                        // swap only if one actually happened.
                        TypeCycledBondAtomsSwapped = tracingBond.Swap(false, false);
                    }
                }
            }
        }

        /// <summary>
        /// Exposes the docking manager under a lowercase name for callers outside this type.
        /// </summary>
        public TD.SandDock.SandDockManager sandDockManager
        {
            get { return SandDockManager; }
        }

        /// <summary>
        /// Scans two add-in folders in turn: the mapped install add-in folder and an AddIns folder
        /// under the application data path. Providers from both folders are added to the same list
        /// in that order.
        /// </summary>
        private void InitFileSystemProviders()
        {
            InitFileSystemProviders(DrawUtil.MapDirectory("%MDLDRAW%AddIns"));
            InitFileSystemProviders(DrawUtil.ApplicationDataPathString + Path.DirectorySeparatorChar.ToString() + "AddIns");
        }

        /// <summary>
        /// A missing directory is skipped silently. Each DLL file is loaded, and each type in it
        /// that implements an interface with the provider interface's name is created with no
        /// arguments, initialised with this editor and added to the list. Errors are logged per DLL
        /// and per type, so one failing add-in does not stop the rest from loading.
        /// </summary>
        private void InitFileSystemProviders(string path)
        {
            DirectoryInfo directory = new DirectoryInfo(path);
            if (!directory.Exists)
                return;

            foreach (FileSystemInfo entry in directory.GetFileSystemInfos())
            {
                FileInfo file = entry as FileInfo;
                if (file == null || !DrawUtil.IsMimeType(file, "dll"))
                    continue;

                try
                {
                    Assembly addinAssembly = Assembly.LoadFrom(entry.FullName);
                    // GetInterface matches on the simple name only. A type implementing another
                    // interface with the same name passes this check, the cast below then throws,
                    // and the error is logged.
                    string providerInterfaceName = typeof(FileSystemProvider).Name;
                    // If GetTypes throws because some types cannot load, the outer handler catches
                    // it and the whole DLL is skipped.
                    foreach (Type type in addinAssembly.GetTypes())
                    {
                        Type providerInterface = type.GetInterface(providerInterfaceName);
                        if (providerInterface == null)
                            continue;

                        try
                        {
                            // The empty argument array needs a public parameterless constructor.
                            // Abstract types, or types without such a constructor, throw here and
                            // are logged by the inner handler.
                            FileSystemProvider provider = (FileSystemProvider)Activator.CreateInstance(type, new object[0]);
                            provider.Init(this);
                            // The list is created on the first success, which keeps it null when
                            // no provider loads.
                            if (FileSystemProviders == null)
                                FileSystemProviders = new List<FileSystemProvider>();
                            FileSystemProviders.Add(provider);
                        }
                        catch (Exception ex)
                        {
                            string message = string.Format("Unable to create an instance of class ({0}) from DLL ({1}) due to following errors: ", providerInterface.Name, addinAssembly.FullName);
                            Log.Error(ex, message);
                        }
                    }
                }
                catch (Exception ex)
                {
                    string message = string.Format("Unable to load DLL ({0}) due to following errors: ", entry.FullName);
                    Log.Error(ex, message);
                }
            }
        }

        #region Commands

        //Toolbar Commands
        public const string FGCOLOR = "fgcolor";
        /// <summary>
        /// Keys naming the toolbar commands; each is a plain string constant.
        /// </summary>
        public const string FORMATPAINTER = "formatpainter";
        public const string EXTENDCANVASSWITCH = "extendcanvasswitch";
        public const string BGCOLOR = "bgcolor";
        public const string LINESTYLE = "linestyle";
        public const string LINETHICKNESS = "linethickness";
        public const string FILLSTYLE = "fillstyle";
        public const string ARROWSTYLE = "arrowstyle";
        public const string SYMBOL = "symbol";

        private GenericEditorAction newStructureAction;
        private GenericEditorAction saveStructureAction;
        private GenericEditorAction loadAction;
        private GenericEditorAction printAction;
        private GenericEditorAction clearAllAction;
        private GenericEditorAction undoAction;
        private GenericEditorAction redoAction;
        private GenericEditorAction cutAction;
        private GenericEditorAction copyAction;
        private GenericEditorAction pasteAction;

        private GenericEditorAction formatPainterAction;

        internal GenericEditorAction ExtendCanvasSwitchAction;

        #endregion

        #region Toolbar

        //TOPDOCK TOOLBARS
        public TextControlModule textControlModule;


        //TOPDOCK TOOLBARS COMPLETED

        //LEFTDOCK TOOLBAR

        protected ToolStripButton mtbButtonSymbol;

        protected SandBarSingleButton mtbButtonCut;
        protected SandBarSingleButton mtbButtonCopy;
        protected SandBarSingleButton mtbButtonPaste;
        protected SandBarSingleButton mtbButtonUndo;
        protected SandBarSingleButton mtbButtonRedo;
        protected SandBarSingleButton mtbButtonPrint;
        protected SandBarSingleButton mtbButtonSave;
        protected SandBarSingleButton mtbButtonClearAll;



        //LEFTDOCK TOOLBAR COMPLETED

        public string lastToolbarCommand;

        #region Properties

        // used in refreshing the Toolbar
        public bool have_graphics;
        public bool have_lines;
        public bool have_arrows;
        public bool have_text;
        public bool have_text_full;
        public bool have_equilibrium_arrows;
        public bool have_colored_fg;
        public bool have_colored_bg;
        public bool have_bonds;
        public bool have_failed_arrows;
        public int preselected_failed_arrow;

        internal TD.SandBar.ToolBar mainToolstrip;

        //Top Docked ToolBars
        internal LineThicknessDropDownMenuItem lineThicknessMenu;
        internal FillStyleDropDownMenuItem fillStyleMenu;
        internal SymbolDropDownMenuItem SymbolButton;
        public CALSARIX.Draw.Gui.InsertSymbolMenu insertSymbolMenu;
        internal LineStyleDropDownMenuItem lineStyleMenu;
        internal ArrowStyleDropDownMenuItem arrowStyleMenu;
        internal SandBarSingleButton FormatPainter;
        internal SandBarSingleButton ExtendCanvasSwitch;

        //Left Docked Toolbar
        internal SandBarSingleButton colorPickerFG;
        internal SandBarSingleButton colorPickerBG;
        internal LineThicknessDropDownMenuItem lineThicknessButton;
        internal LineStyleDropDownMenuItem lineStyleButton;
        internal FillStyleDropDownMenuItem fillStyleButton;
        private ArrowStyleDropDownMenuItem arrowStyleButton;

        #endregion


        #endregion


        #region Drawing attributes

        /*
         * Current Graphics (and text) attributes. The foreground and background colors default
         * to black and white respectively.The default fillstyle is for graphics is no fill.
         */
        public Color graphicsFGColor = Color.Black;
        public Color graphicsBGColor = Color.White;
        public ChemGraphicsObject.FillStyles graphicsFillStyle = ChemGraphicsObject.FillStyles.NONE;
        public bool IsTemplateDownloadFromHubChecked;

        public bool AllPurposeDrawingToolSelctionFlag;
        /// <summary>
        /// The constant below is a settings key name. It is not the value of the mode flag above
        /// it.
        /// </summary>
        private bool enableEnhancedTemplateMode;
        private const string EnhancedTemplateMode = "enableMultipleAttachmentTemplateMode";

        #endregion

        private ChemObject currentObject = null;    //stores the current graphics or text object being viewed in the displayed attributes GroupBox

        private HeadlessRenderer.HeadlessRenderer headlessRenderer;

        private FormattingToolbar _formattingToolbar = null;

        private bool _rulerVisible;
        public CanvasRectangle rotation_marker;
        public Point rotation_marker_center;

        #region dockable windows

        //LayoutSystem has Status Bar and Left, Top, Right, Bottom Dock areas
        //These dock areas house docut windows
        //the title bar of the layout system is replaced with the menubar of the app.

        internal Panel FloatingWindowsDockingArea;

        internal ResizableToolbar paletteBar;
        internal AtomToolStrip AtomToolStrip;
        internal BondToolStrip BondToolStrip;
        internal ArrowToolStrip ArrowToolStrip;

        #region docking

        internal TD.SandBar.SandBarManager sandBarManager;
        private TD.SandBar.ToolBarContainer leftSandBarDock;
        private TD.SandBar.ToolBarContainer rightSandBarDock;
        private TD.SandBar.ToolBarContainer bottomSandBarDock;
        private TD.SandBar.ToolBarContainer topSandBarDock;

        /// <summary>
        /// The Container attributes in the toolbar layout strings refer to docks by these names,
        /// for example "LeftDock" and "TopDock".
        /// </summary>
        private const string leftSandBarDockGuid = "LeftDock";
        private const string rightSandBarDockGuid = "Rightdock";
        private const string bottomSandBarDockGuid = "BottomDock";
        private const string topSandBarDockGuid = "TopDock";

        #endregion

        #endregion

        #region Setup Window Layout

        /// <summary>
        /// Applies the named layout presets first and the saved positions second, so saved
        /// positions overwrite the preset. Window placement comes before toolbar placement in each
        /// stage. Preference values that are null or empty leave the current placement as it is.
        /// </summary>
        protected override void SetWindowLayout()
        {
            SetWindowLayout(prefs.WindowLayoutType);
            SetToolbarLayout(prefs.ToolbarLayoutType);
            SetWindowLocations(prefs.WindowLocations);
            SetToolbarLocations(prefs.ToolbarLocations);
        }
        /// <summary>
        /// A layout type ("Classic" or "Default", any case) places the main window or the toolbars
        /// at that layout's positions; no type leaves them where they are.
        /// </summary>
        private void SetWindowLayout(string type)
        {
            // The comparison ignores case, and any non-empty value other than "classic" selects
            // the default preset. For example, "CLASSIC" gives the classic positions, and "Modern"
            // gives the default ones.
            if (!string.IsNullOrEmpty(type))
                SetWindowLocations(string.Compare(type, "classic", true) == 0 ? classicWindowLocations : defaultWindowLocations);
        }

        private void SetToolbarLayout(string type)
        {
            if (!string.IsNullOrEmpty(type))
                SetToolbarLocations(string.Compare(type, "classic", true) == 0 ? classicToolbarsLocations : defaultToolbarsLocations);
        }

        /// <summary>Saved positions ("Main Form:x=..,y=..,w=..,h=.." / toolbar layout XML) override the layout's.</summary>
        private void SetWindowLocations(string locations)
        {
            // x and y only satisfy the ref parameters; their values are not read afterwards here.
            int x = 0, y = 0;
            if (!string.IsNullOrEmpty(locations))
                RestoreWindowsPositions(locations, true, ref x, ref y);
        }

        private void SetToolbarLocations(string locations)
        {
            if (!string.IsNullOrEmpty(locations))
                RestoreToolbarsPositions(locations);
        }
        /// <summary>
        /// Both presets hold the same main-window rectangle, so the chosen layout type changes only
        /// where the toolbars go.
        /// </summary>
        private const string classicWindowLocations = "Main Form:x=100,y=100,w=1400,h=793";
        private const string defaultWindowLocations = "Main Form:x=100,y=100,w=1400,h=793";

        private const string defaultToolbarsLocations = "<?xml version=\"1.0\" encoding=\"utf-16\"?>" +
                                                        "<Layout>" +
                                                        "  <Toolbar Guid=\"Tools\" DockLine=\"0\" DockOffset=\"31\" Visible=\"True\" DockMode=\"Floating\" FloatingX=\"368\" FloatingY=\"350\" FloatingWidth=\"58\" FloatingHeight=\"334\" />" +
                                                        "  <Toolbar Guid=\"Arrows\" DockLine=\"3\" DockOffset=\"814\" Visible=\"False\" Container=\"TopDock\" />" +
                                                        "  <Toolbar Guid=\"Bonds\" DockLine=\"3\" DockOffset=\"0\" Visible=\"True\" Container=\"TopDock\" />" +
                                                        " <Toolbar Guid=\"Atoms\" DockLine=\"3\" DockOffset=\"0\" Visible=\"True\" Container=\"TopDock\" />" +
                                                        "  <Toolbar Guid=\"File/Text Toolbar\" DockLine=\"0\" DockOffset=\"0\" Visible=\"True\" Container=\"TopDock\" />" +
                                                        "</Layout>";

        private const string classicToolbarsLocations = "<?xml version=\"1.0\" encoding=\"utf-16\"?>" +
                                                        "<Layout>" +
                                                        "  <Toolbar Guid=\"Tools\" DockLine=\"0\" DockOffset=\"0\" Visible=\"True\" Container=\"LeftDock\" />" +
                                                        "  <Toolbar Guid=\"Arrows\" DockLine=\"3\" DockOffset=\"814\" Visible=\"False\" Container=\"TopDock\" />" +
                                                        "  <Toolbar Guid=\"Bonds\" DockLine=\"3\" DockOffset=\"0\" Visible=\"True\" Container=\"TopDock\" />" +
                                                        " <Toolbar Guid=\"Atoms\" DockLine=\"3\" DockOffset=\"0\" Visible=\"True\" Container=\"TopDock\" />" +
                                                        "  <Toolbar Guid=\"Default\" DockLine=\"4\" DockOffset=\"0\" Visible=\"True\" Container=\"TopDock\" />" +
                                                        " <Toolbar Guid=\"File/Text Toolbar\" DockLine=\"0\" DockOffset=\"0\" Visible=\"True\" Container=\"TopDock\" />" +
                                                        "</Layout>";

        #endregion

        #region Automation


        #endregion

        #region Status Bar
        private ToolStripDropDownButton ZoomDropDown;
        private ToolStripButton zoomoutbutton;
        private ToolStripButton zoominbutton;
        private ToolStripStatusLabel MouseLocationStatusStripLabel;
        private ToolStripStatusLabel CurrentToolStatusStripLabel;
        private ToolStripStatusLabel MolWeightToolLabel;
        private ToolStripStatusLabel MolWeightValueStatusStripLabel;
        #endregion


        // used in resetting the Text tool control positions and size
        public int text_reset_counter;
        internal bool FromFormattingToolbar;

        #region Sequence variables

        public SequenceEditorTool SequenceEditorToolInstance = null;
        public bool IsAnySequenceTemplateAddedOrDeleted = false;

        #endregion

        #region Templates and Sequence Mode dockable windows

        const string PersistencyHiddenBondTypes = "Persistency.HiddenBondTypes";
        internal SequenceModeEx SeqModeUI;
        internal TD.SandDock.DockContainer TemplatesAndSequenceDockContainer;  //dockcontainer for templateholder and sequencemode
        public TD.SandDock.DockableWindow SequenceModeDockWindow;
        private TD.SandDock.DockableWindow TemplatesDockWindow;



        internal TemplatesHolder TemplatesHolderWindow;


        #endregion

        #region Molecule Import/Export

        internal MoleculeIO MolIO;

        #endregion

        #region Template Management

        public TemplateGroupSelector TemplGroupSelector;

        TemplateStore templateStore;


        private Dictionary<string, Molecule> reagentTemplates;
        private List<string> reagentTemplatesList;
        private AutoCompleteStringCollection reagentTemplatesLibrary;
        public const string TEMPLATES = "Templates";

        #endregion

        #region Checks

        #region Variables

        internal ArrayList CheckTypeList;
        internal ArrayList CheckKindList;
        internal Hashtable CheckKindActionList;
        internal Dictionary<string, CheckKind> CheckKindDictonary;

        #endregion

        #region Property Accessors

        private PTMList _PTMList;

        #endregion

        #endregion

        #region Cheshires

        private Hashtable AddinCheshires;

        #endregion

        #region ApiObjectFactory
        ApiObjectFactory _ApiObjectFactory;
        #endregion

        bool _threeLetterMode;

        #region Path Settings

        private Uri cheshireScriptDirectory;

        #endregion

        #region Sequence tags

        internal bool SequenceTemplateModified;

        #endregion

        #region Rendering

        bool _lastCheckValencePreferenceState;
        #endregion

        #region Reference to Renderer
        private MoleculeRenderer _privateRenderer;
        #endregion

        #region zoom

        private ZoomAction za;

        #endregion

        #region Move Panel Init
        /// <summary>
        /// Win32 SendMessage import; the constants below are the standard Win32 message and
        /// system-command values passed to it.
        /// </summary>
        [DllImport("User32.dll")]
        private static extern int SendMessage(int hWnd, int Msg, int wParam, int lParam);

        private const int WM_NCLBUTTONDBLCLK = 0xA3;
        private const int WM_LBUTTONUP = 0x202;
        private const int WM_SYSCOMMAND = 0x0112;
        private const int SC_MOVE = 0xF010; //There are more, i picked only what's needed
        #endregion

        private DisplayPreferences _prefs;


        public event ResizeEventHandler ButtonSizeChangedEvent;
        protected virtual void OnButtonSizeChangedEvent(ResizeEventArgs e)
        {
            if (ButtonSizeChangedEvent != null)
                ButtonSizeChangedEvent(this, e);
        }

        /// <summary>
        /// Unlike the ButtonSize setter, this raises the event with the current size even when it
        /// has not changed, so listeners can be made to repaint.
        /// </summary>
        private void ForceResizeEvent()
        {
            if (ButtonSizeChangedEvent != null)
                OnButtonSizeChangedEvent(new ResizeEventArgs(ButtonSize));
        }

        internal int ButtonSize
        {
            set
            {
                // Only raise event if there is a change in size
                int oldButtonSize = buttonsize;
                // The new size is stored before the event is raised, so handlers that read
                // ButtonSize see the new value.
                buttonsize = value;
                if (oldButtonSize != value)
                    OnButtonSizeChangedEvent(new ResizeEventArgs(value));
            }
            get { return buttonsize; }
        }

        public Size OldOleSize { get { return _OldOleSize; } 
            set { _OldOleSize = value; }
        }

        internal PeriodicTableDialog PeriodicTableDialog
        {
            get { return periodicTableDialog; }
            set { periodicTableDialog = value; }
        }

        /// <summary>
        /// Gives an element a new symbol color and pushes it to three places: the matching periodic
        /// table button (if the dialog exists), the matching atom toolbar button, and the saved
        /// color preferences. In the preferences, a matching entry is updated, or removed when the
        /// color is Color.Empty; with no match a new entry is appended. For example, setting N to
        /// blue with no entry appends one, and setting it back to Color.Empty later removes it.
        /// </summary>
        internal void SetAtomColor(Color c, AtomicElement ae)
        {
            ae.SymbolColor = c;

            PeriodicTableControl periodicTable = null;
            if (PeriodicTableDialog != null)
                periodicTable = PeriodicTableDialog.periodicTableControl;

            if (periodicTable != null)
            {
                foreach (Control control in periodicTable.Controls)
                {
                    // Only the first button whose text equals the symbol is recolored; the loop
                    // then stops.
                    if (control is Button && control.Text.Equals(ae.symbol))
                    {
                        (control as Button).ForeColor = c;
                        periodicTable.Refresh();
                        break;
                    }
                }
            }

            foreach (TD.SandBar.ToolbarItemBase item in AtomToolStrip.Items)
            {
                AtomButtonItem atomButton = item as AtomButtonItem;
                if (atomButton != null && atomButton.Symbol.Equals(ae.symbol))
                {
                    item.ForeColor = c;
                    // The atom button is repainted at the current button size so the new color
                    // appears at once.
                    atomButton.PaintButton(ButtonSize);
                    break;
                }
            }

            List<DisplayPreferences.AtomColor> atomColors = prefs.AtomColors;
            // An index loop is used so the edited entry can be written back at the same position.
            // That keeps the change in the list whether AtomColor is a value type or a reference
            // type.
            for (int i = 0; i < atomColors.Count; i++)
            {
                DisplayPreferences.AtomColor atomColor = atomColors[i];
                if (atomColor.Symbol.Equals(ae.symbol))
                {
                    if (ae.SymbolColor == Color.Empty)
                    {
                        // Removing during the loop is safe here only because the method returns
                        // right after it, with no further iteration.
                        atomColors.Remove(atomColor);
                    }
                    else
                    {
                        atomColor.Color = ae.SymbolColor;
                        atomColors[i] = atomColor;
                    }
                    // Marks the preferences as changed. Returning here means only the first entry
                    // with this symbol is handled and no duplicate is appended.
                    prefs.Touch();
                    return;
                }
            }

            atomColors.Add(new DisplayPreferences.AtomColor(ae.symbol, ae.SymbolColor));
            prefs.Touch();
        }

        internal bool QuietInitTool;

        #region Sequence Mode functionality
        
        #region SandDock related
        internal TD.SandDock.ControlLayoutSystem LayoutSystemOnMouseDown = null;

        internal TD.SandDock.TabbedDocument SequenceEditTab = null;
        internal SequenceUnit SequenceStructureUnit = null;
        internal List<SequenceUnit> SequenceStructureUnits = null;
        internal TD.SandDock.TabbedDocument SequenceStructureTab = null;
        internal TD.SandDock.ControlLayoutSystem OriginalLayoutSystemOnMouseDown = null;
        internal GenericEditorTool SequenceToolToReturn = null;
        #endregion

        #region Sequence Dialogs
        private SequenceAttachmentDialog attachDialog;
        private SequenceCustomModDialog seqCustomDialog;

        const string CMListfilename = "CustomModificationsLlist.xml";
        internal CMList CMlist;
        #endregion

        #region Sequence TabMenus

        private const string savemenuitem = "Save ";
        private const string saveasmenuitem = "Save As";
        private const string renamemenuitem = "Rename ";
        private const string closemenuitem = "Close";
        private const string closeallmenuitem = "Close All";
        private const string closeallbutthismenuitem = "Close Other Tabs";
        private const string opencontainingfoldermenuitem = "Open Containing Folder";
        private const string newtabmenuitem = "New Tab";
        private const string newtab1menuitem = "New Tab Before";
        private const string newtab2menuitem = "New Tab After";
        private const string newtab3menuitem = "New Tab At End of Row";
        private TD.SandDock.TabbedDocument mouseOverTab;
        private ContextMenuStrip tabsmenustrip;
        #endregion

        #region Sequence states
        private TD.SandDock.TabbedDocument oldtab=null;
        private GenericEditorTool _oldtool = null;
                #endregion

        #region Sequence structures within Folders
        public FolderArrayListCollection SequenceFolders;
        #endregion

        #region Sequence Chain Editor Dialogs
        private InformationDialog chainInfoDialog;
        private ChainEditDialog chainEditDialog;
        private SequenceZoomDialog expandStructureDialog;
        private InformationDialog mutationInfoDialog;
        #endregion

        #region headless renderers for sequence structures and mutant selector
        HeadlessRenderer.HeadlessRenderer _moleculebuttonHeadlessRenderer;
        HeadlessRenderer.HeadlessRenderer _sequenceHeadlessRenderer;
        #endregion

        internal bool AutoConvertArrow;

        

        #region Sequence Tab Handling


        #endregion

        #endregion

        #region Format Painter Init
        private System.Collections.ArrayList _exceptionTemplates;
        private FormatPainterSettings _FormatPainterSettings;
        #endregion
    }
}
