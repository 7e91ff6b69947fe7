/*
 * Decides which heading entries of a canvas context popup become active, based on the current
 * selection and `childObject`. `AddMenuItemsToPopup` walks the offered menu components and matches
 * each `DrawMenuItem`'s `MenuName` against the title constants. It then tests the inherited
 * `selectedObjectsHash` (one entry per node type) and `childObject`, and hands each qualifying
 * component to `AddToActiveMenuItems` with the node type it heads. After the loop,
 * `DisplayMenuItems` shows the menu at the stored event position. `getSelectedObjectsOfGivenType`
 * gathers the distinct selected rendered nodes of one type, and `ReagentFragment` reports a
 * reagent selection, which suppresses some atom and bond headings.
 */
namespace CALSARIX.Draw.Modules.Editor.Tools
{
    using Gui;
    using Chemistry;
    using System.ComponentModel;
    using System.Collections;
    using Editor;
    using EventArgs = System.EventArgs;
    using Rendering;

	[System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]		
	public class SubTitleTool : EditorTool
    {
        /// <summary>
        /// Empty array returned by `HandledObjectTypes`, so this tool reports no node types of its
        /// own.
        /// </summary>
        internal static Nodes.NodeProperty[] toolObjectTypes = new Nodes.NodeProperty[] { };

        /// <summary>
        /// Heading names are compared to `DrawMenuItem.MenuName` with `string.Equals`, an exact,
        /// case-sensitive match.
        /// </summary>
        public const string ATOMTITLE = "atomTitle";
        public const string BONDTITLE = "bondTitle";
        public const string MOLECULETITLE = "moleculeTitle";
        public const string TEXTTITLE = "textTitle";
        public const string GRAPHICSTITLE = "graphicsTitle";
        public const string OBJECTTITLE = "objectTitle";
        public const string OLEOBJECTTITLE = "oleObjectTitle";
        public const string SGROUPTITLE = "sgroupTitle";
        public const string THREEDOBJECTTITLE = "3DObjectTitle";
        public const string RGROUPTTITLE = "RgroupTitle";

        public SubTitleTool(GenericEditorModule editor, Widget w)
            : base(editor, w)
        {
        }

        public override Nodes.NodeProperty[] HandledObjectTypes => toolObjectTypes;

        public override void AddMenuItemsToPopup(ArrayList currentMenuItems,
            EventArgs ev, CanvasObject canvasObject, Canvas canvas)
        {
            // With no `menuItems` the method does nothing at all, not even displaying the menu.
            if (this.menuItems != null)
            {
                this.ClearActiveMenuItems();
                for (int i = 0; i < currentMenuItems.Count; i++)
                {
                    System.ComponentModel.Component component = (System.ComponentModel.Component)currentMenuItems[i];
                    // Components that are not `DrawMenuItem` keep an empty name, which matches
                    // none of the constants, so they are never made active.
                    string menuName = string.Empty;
                    if (component is DrawMenuItem)
                        menuName = ((DrawMenuItem)component).MenuName;

                    // Evaluated on every iteration, even for headings that never use `molecule`; a
                    // canvas that is not a `MoleculeRenderer` makes this cast throw.
                    Molecule molecule = ((MoleculeRenderer)canvas).Molecule;

                    if (menuName.Equals(ATOMTITLE))
                    {
                        // With no `childObject`, the heading depends on the selection alone, and
                        // any reagent selection hides it.
                        if (this.childObject == null)
                        {
                            if (!this.ReagentFragment(this.selectedObjectsHash))
                            {
                                // Selected atoms alone do not qualify; the heading appears only
                                // when bonds or a fragment are selected with them.
                                if (this.selectedObjectsHash[Atom.OTYPE] != null)
                                {
                                    if (this.selectedObjectsHash[Bond.OTYPE] != null || this.selectedObjectsHash[Fragment.OTYPE] != null)
                                        this.AddToActiveMenuItems(component, Atom.OTYPE);
                                }
                                else
                                {
                                    // A selected fragment without atoms qualifies; any other
                                    // selection lacking atoms and fragments hides the heading.
                                    if (this.selectedObjectsHash[Fragment.OTYPE] != null)
                                        this.AddToActiveMenuItems(component, Atom.OTYPE);
                                    else
                                    {
                                        // `Count` of a `Hashtable` is never negative, so this
                                        // means an empty selection, where the heading appears if
                                        // the molecule has any atom.
                                        if (this.selectedObjectsHash.Count <= 0)
                                        {
                                            if (molecule.AtomCount > 0)
                                                this.AddToActiveMenuItems(component, Atom.OTYPE);
                                        }
                                    }
                                }
                            }
                        }
                        else if (this.selectedObjectsHash[Atom.OTYPE] != null && !(this.childObject is Atom))
                        {
                            // Reached when atoms are selected and `childObject` is something other
                            // than an atom.
                            if (!this.ReagentFragment(this.selectedObjectsHash))
                                this.AddToActiveMenuItems(component, Atom.OTYPE);
                        }
                        else if (this.childObject is Fragment)
                        {
                            // A fragment `childObject` must contain atoms and must not be a
                            // reagent fragment as judged by `CheckForReagentFragment`.
                            if (((Fragment)this.childObject).AtomCount > 0 && (!this.CheckForReagentFragment()))
                                this.AddToActiveMenuItems(component, Atom.OTYPE);
                        }
                    }

                    else if (menuName.Equals(BONDTITLE))
                    {
                        // Same decision tree as the atom heading with the roles of atoms and bonds
                        // swapped; an empty selection needs `molecule.BondCount` above zero.
                        if (this.childObject == null)
                        {
                            if (!this.ReagentFragment(this.selectedObjectsHash))
                            {
                                if (this.selectedObjectsHash[Bond.OTYPE] != null)
                                {
                                    if (this.selectedObjectsHash[Atom.OTYPE] != null || this.selectedObjectsHash[Fragment.OTYPE] != null)
                                        this.AddToActiveMenuItems(component, Bond.OTYPE);
                                }
                                else
                                {
                                    if (this.selectedObjectsHash[Fragment.OTYPE] != null)
                                        this.AddToActiveMenuItems(component, Bond.OTYPE);
                                    else
                                    {
                                        if (this.selectedObjectsHash.Count <= 0)
                                        {
                                            if (molecule.BondCount > 0)
                                                this.AddToActiveMenuItems(component, Bond.OTYPE);
                                        }
                                    }
                                }
                            }
                        }
                        else if (this.selectedObjectsHash[Bond.OTYPE] != null && !(this.childObject is Bond))
                        {
                            if (!this.ReagentFragment(this.selectedObjectsHash))
                                this.AddToActiveMenuItems(component, Bond.OTYPE);
                        }
                        else if (this.childObject is Fragment)
                        {
                            if (((Fragment)this.childObject).BondCount > 0 && (!this.CheckForReagentFragment()))
                                this.AddToActiveMenuItems(component, Bond.OTYPE);
                        }
                    }

                    else if (menuName.Equals(MOLECULETITLE))
                    {
                        if (this.childObject == null)
                        {
                            // A selected fragment qualifies only if some selected canvas object
                            // renders an atom or a bond that lies outside a contracted
                            // abbreviation.
                            if (this.selectedObjectsHash[Fragment.OTYPE] != null)
                            {
                                ArrayList atoms = SubTitleTool.getSelectedObjectsOfGivenType(canvas, typeof(Atom));
                                ArrayList bonds = SubTitleTool.getSelectedObjectsOfGivenType(canvas, typeof(Bond));
                                if (atoms.Count > 0 || bonds.Count > 0)
                                    this.AddToActiveMenuItems(component, Fragment.OTYPE);
                            }
                            else
                            {
                                if (this.selectedObjectsHash.Count <= 0)
                                {
                                    // With nothing selected, the heading appears when the molecule
                                    // has a child of fragment type.
                                    if (molecule.GetChild(Fragment.OTYPE) != null)
                                        this.AddToActiveMenuItems(component, Fragment.OTYPE);
                                }
                            }
                        }
                        else if (this.childObject is Fragment || this.childObject is FragmentGroup)
                        {
                            // Same atom-or-bond test as above, applied when `childObject` is a
                            // fragment or fragment group.
                            ArrayList atoms = SubTitleTool.getSelectedObjectsOfGivenType(canvas, typeof(Atom));
                            ArrayList bonds = SubTitleTool.getSelectedObjectsOfGivenType(canvas, typeof(Bond));
                            if (atoms.Count > 0 || bonds.Count > 0)
                                this.AddToActiveMenuItems(component, Fragment.OTYPE);
                        }
                        else
                        {
                            // Any other `childObject` needs a fragment in the selection.
                            if (this.selectedObjectsHash[Fragment.OTYPE] != null)
                                this.AddToActiveMenuItems(component, Fragment.OTYPE);
                        }
                    }

                    else if (menuName.Equals(GRAPHICSTITLE))
                    {
                        // A reagent fragment skips the graphics heading only; later headings are
                        // still checked and the menu is still displayed.
                        if (this.CheckForReagentFragment())
                            continue;
                        // Stays true unless the special case below turns it off or an exception
                        // occurs.
                        bool showGraphics = true;

                        try
                        {
                            // Only a selection of exactly three node types with a `childObject` is
                            // examined further.
                            if (this.selectedObjectsHash.Count == 3 && this.childObject != null)
                            {
                                var ctypes = this.childObject.ChildrenTypes;
                                if (ctypes != null && ctypes.Count > 0)
                                {
                                    bool ellipse = false;
                                    bool chemline = false;
                                    // Scanning stops at the first named type other than the two
                                    // below. For example, `[Graphics_ellipse, chem_line, X]` sets
                                    // both flags and hides the heading, while `[Graphics_ellipse,
                                    // X, chem_line]` never sets `chemline` and leaves it shown.
                                    // Entries that are not `NodeProperty` or have empty names are
                                    // skipped without stopping.
                                    foreach (var o in ctypes)
                                    {
                                        Nodes.NodeProperty prop = o as Nodes.NodeProperty;
                                        if (prop != null && !string.IsNullOrEmpty(prop.PropertyName))
                                        {
                                            if (prop.PropertyName.Equals("Graphics_ellipse"))
                                                ellipse = true;
                                            else if (prop.PropertyName.Equals("chem_line"))
                                                chemline = true;
                                            else
                                                break;
                                        }
                                    }
                                    if (ellipse && chemline)
                                        showGraphics = false;
                                }                                
                            }
                        }
                        catch
                        {
                            // Any failure while reading `ChildrenTypes` leaves the heading
                            // eligible.
                            showGraphics = true;
                        }

                        if (showGraphics)
                        {
                            // Shape types that by themselves do not justify the graphics heading.
                            Nodes.NodeProperty[] plainShapeTypes = new Nodes.NodeProperty[]
					        {
						        GraphicsRectangle.OTYPE,
						        GraphicsRoundedRectangle.OTYPE,
						        GraphicsPolygon.OTYPE,
						        GraphicsEllipse.OTYPE,
						        GraphicsLine.OTYPE,
						        GraphicsArc.OTYPE,
						        GraphicsCircularArc.OTYPE,
						        GraphicsSpline.OTYPE,
						        GraphicsBracketRect.OTYPE
					        };
                            // Counts how many of these shape types occur as keys in the selection.
                            int plainShapeCount = 0;
                            for (int j = 0; j < plainShapeTypes.Length; j++)
                            {
                                if (this.selectedObjectsHash[plainShapeTypes[j]] != null)
                                    plainShapeCount++;
                            }
                            if (this.childObject == null)
                            {
                                // The heading needs at least one selected type outside the
                                // plain-shape list. Example: keys {rectangle, ellipse} give 2 > 2,
                                // which is false, so the heading is hidden; adding an atom key
                                // gives 3 > 2, so it is shown.
                                if (this.selectedObjectsHash.Count > plainShapeCount)
                                    this.AddToActiveMenuItems(component, GraphicsObject.OTYPE);
                            }
                            else if ((this.childObject is GraphicsGenericLine || this.childObject is GraphicsShape || this.childObject is ChemObject) && this.selectedObjectsHash.Count > plainShapeCount)
                            {
                                // With a line, shape or chemistry `childObject`, the same count
                                // rule applies.
                                this.AddToActiveMenuItems(component, GraphicsObject.OTYPE);
                            }
                        }
                    }

                    else if (menuName.Equals(OBJECTTITLE))
                        this.AddToActiveMenuItems(component, Nodes.Node.OTYPE);

                    else if (menuName.Equals(THREEDOBJECTTITLE))
                    {
                        // Needs exactly one selected node and a `Feature3D` `childObject`.
                        if (this.Editor.Selection.Count == 1 && this.childObject is Feature3D)
                            this.AddToActiveMenuItems(component, Feature3D.OTYPE);
                    }

                    else if (menuName.Equals(RGROUPTTITLE))
                    {
                        // Needs exactly one selected node and an `Rgroup` `childObject`.
                        if (this.Editor.Selection.Count == 1 && this.childObject is Rgroup)
                            this.AddToActiveMenuItems(component, Rgroup.OTYPE);
                    }

                    else if (menuName.Equals(OLEOBJECTTITLE))
                    {
                        // Any single selected node enables the OLE heading; its type is not
                        // checked here.
                        if (this.Editor.Selection.Count == 1)
                            this.AddToActiveMenuItems(component, OleObj.OTYPE);
                    }
                    else if (menuName.Equals(SGROUPTITLE))
                    {
                        if (this.Editor.Selection.Count == 1)
                        {
                            // A single selected `Sgroup` enables its heading unless its `Type` is
                            // `"DAT"`.
                            Sgroup node = this.Editor.Selection[0] as Sgroup;
                            if (node != null)
                            {
                                if (!node.Type.Equals("DAT"))
                                    this.AddToActiveMenuItems(component, Sgroup.OTYPE);
                            }
                        }
                    }
                }
                // Runs once after all items are evaluated, even if none was made active, at the
                // coordinates held in `event_Renamed`.
                this.DisplayMenuItems(this.event_Renamed.X, this.event_Renamed.Y, true);
            }
        }

        /// <summary>
        /// Returns the distinct selected nodes of the given type in canvas order, or an empty list
        /// when there are none.
        /// </summary>
        public static ArrayList getSelectedObjectsOfGivenType(Canvas canvas, System.Type type)
        {
            ArrayList canvasChildren = canvas.CanvasObjects;
            ArrayList listOfObjects = new ArrayList();
            int count = canvasChildren.Count;
            for (int i = 0; i < count; i++)
            {
                CanvasObject canvasObject = (CanvasObject)canvasChildren[i];
                // `GetRenderedOfType` yields the node of the requested type drawn by this canvas
                // object; null means this object does not render one.
                Nodes.Node renderedNode = canvasObject.GetRenderedOfType(type);
                if (renderedNode != null)
                {
                    if (canvasObject.Selected)
                    {
                        // The same node can be reached from more than one canvas object, so
                        // duplicates are dropped. `IndexOf` is a linear search, which makes the
                        // scan quadratic in the number of selected matches.
                        if (listOfObjects.IndexOf(renderedNode) < 0)
                        {
                            // Nodes hidden inside a contracted abbreviation are left out.
                            if (!Sgroup.ObjectInContractedAbbrev(renderedNode))
                                listOfObjects.Add(renderedNode);
                        }
                    }
                }
            }
            return listOfObjects;
        }

        /// <summary>
        /// Reports whether the selection is a reagent: a selected reagent text, or a fragment entry
        /// that is a reagent fragment.
        /// </summary>
        private bool ReagentFragment(Hashtable selectedObjectsHash)
        {
            // A null or empty selection is never a reagent.
            if (selectedObjectsHash == null)
                return false;

            if (selectedObjectsHash.Count == 0)
                return false;

            try
            {
                if (selectedObjectsHash[ReagentText.OTYPE] != null)
                    return true;

                // Only the single value stored under the fragment key is tested; a value that is
                // not a `Fragment` yields null from `as` and counts as non-reagent.
                Fragment f = selectedObjectsHash[Fragment.OTYPE] as Fragment;
                if (f != null)
                {
                    if (f.IsReagent)
                        return true;
                }
            }
            catch
            { }

            // Reached when neither test matched or when an exception was swallowed above.
            return false;
        }
    }
}
