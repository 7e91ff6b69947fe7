/*
 * Adds data (DAT) Sgroups to a molecule from a context menu, and edits existing ones. InitWidget
 * reads the tool widget's child widgets once and fills the field-name, name-mapping and operator
 * tables. Mouse releases record the picked node. AddMenuItemsToPopup then enables only the attach
 * or edit items that fit the clicked object and the current selection. menuItem_click shows
 * SimpleDataSgroupDialog and, on OK, copies its values into an Sgroup inside an undo block. For a
 * new group it adds the chosen atoms, bonds or Sgroups and places the label to the right of the
 * picked object's existing data labels.
 */
using System;
using System.Collections;
using System.Windows.Forms;
using System.Collections.Generic;
using System.ComponentModel;

using CALSARIX.Draw.Chemistry;
using CALSARIX.Draw.Gui;
using CALSARIX.Draw.Modules.Editor;
using CALSARIX.Draw.Modules.Editor.Dialogs;
using CALSARIX.Draw.Nodes;
using CALSARIX.Draw.Rendering;
using CALSARIX.Draw.Utils;

namespace CALSARIX.Draw.Modules.Editor.Tools
{
    /// <summary>
    /// This tool allows the users to attach data to a named DAT Sgroup.
    /// </summary>
    [EditorBrowsable(EditorBrowsableState.Never)]
    public class SimpleDataSGroupTool : EditorTool
    {
        /// <summary>
        /// Node types this tool reports through HandledObjectTypes: atoms, bonds, fragments and
        /// Sgroups.
        /// </summary>
        internal static NodeProperty[] toolObjectTypes = new NodeProperty[] { Atom.OTYPE, Bond.OTYPE, Fragment.OTYPE, Sgroup.OTYPE };

        /// <summary>
        /// Widget type names that InitWidget and InitDataFieldName compare against to decide how
        /// each child widget is read.
        /// </summary>
        public static NodeProperty OPERATOR = NodeProperty.Create("operator");
        public static NodeProperty FIELDNAME = NodeProperty.Create("fieldname");
        public static NodeProperty LISTVALUE = NodeProperty.Create("listvalue");

        /// <summary>
        /// Target strings that menuItem_click stores in currentTarget and
        /// AddChildrenToNewDataSgroup compares against, followed by the widget attribute names read
        /// during initialisation.
        /// </summary>
        public const string ATOM = "atom";
        public const string BOND = "bond";
        public const string SKETCH = "sketch";
        public const string FRAGMENT = "fragment";
        public const string COLLECTION = "collection";
        public const string SGROUP = "sgroup";
        public const string FILE = "file";
        public const string NAME = "name";
        public const string VALUE = "value";
        public const string READABLENAME = "readablename";
        public const string TYPE = "type";
        public const string UNIT = "unit";
        public const string TARGET = "target";

        private const string OK = "OK";
        private const string CANCEL = "Cancel";


        /// <summary>
        /// Menu names matched against DrawMenuItem.MenuName, both to filter the popup and to
        /// dispatch the click.
        /// </summary>
        public const string ATTACHMOL = "attachMol";
        public const string ATTACHFRAG = "attachFrag";
        public const string ATTACHATOM = "attachAtom";
        public const string ATTACHBOND = "attachBond";
        public const string ATTACHCOL = "attachCol";
        public const string ATTACHSGROUP = "attachSgroup";
        public const string ATTACH = "attach";
        public const string EDITSGROUP = "edit";

        /// <summary>
        /// Sgroup passed to the second constructor; the attach path sets it back to null before
        /// creating a new group.
        /// </summary>
        [CleanupHint(CleanupHint.Hint.SetNull)]
        internal Sgroup sgroup;

        /// <summary>
        /// Created on the first menu click that needs it and reused afterwards; the mouse handlers
        /// hide it when it is visible.
        /// </summary>
        internal SimpleDataSgroupDialog dialog;
        /// <summary>
        /// Gap added to the right of the rightmost existing data label when SetSgroupCoords places
        /// a new one.
        /// </summary>
        internal static double spacing = 0.2125;

        /// <summary>
        /// Rendered node from the last mouse release on an object; the edit path casts it to
        /// Sgroup, and the attach path uses it for fragment targets and label placement.
        /// </summary>
        [CleanupHint(CleanupHint.Hint.SetNull)]
        internal Node pickedObject = null;

        [CleanupHint(CleanupHint.Hint.NoChange)]
        private Widget toolWidget;

        /// <summary>
        /// DataFieldName entries built from the widget tree, in the order they were read.
        /// </summary>
        [CleanupHint(CleanupHint.Hint.NoChange)]
        internal ArrayList fieldNames = new ArrayList();

        [CleanupHint(CleanupHint.Hint.NoChange)]
        internal ArrayList currentFieldNames = new ArrayList();

        // current attachment target type
        internal string currentTarget = string.Empty;

        // mapping of names to readable names and back.
        [CleanupHint(CleanupHint.Hint.NoChange)]
        internal Hashtable fieldMappingTable = new Hashtable();

        // the allowable operators that we can query against
        [CleanupHint(CleanupHint.Hint.NoChange)]
        internal ArrayList OperatorCombos = new ArrayList();

        internal string lastOpeValue = string.Empty;

        [CleanupHint(CleanupHint.Hint.ClearList)]
        internal ArrayList selectedAtomsAndBonds = new ArrayList();
        internal string selectedData = string.Empty;

        /// <summary>
        /// Returns the shared static array, so every instance reports the same four types.
        /// </summary>
        public override NodeProperty[] HandledObjectTypes
        {
            get { return toolObjectTypes; }
        }

        /// <summary>
        /// Keeps the widget so that InitWidget can read its children later.
        /// </summary>
        public SimpleDataSGroupTool(GenericEditorModule editor, Widget w) : base(editor, w)
        {
            toolWidget = w;
        }

        /// <summary>
        /// Also records an existing Sgroup for this tool instance.
        /// </summary>
        public SimpleDataSGroupTool(GenericEditorModule editor, Widget w, Sgroup sgroup) : base(editor, w)
        {
            toolWidget = w;
            this.sgroup = sgroup;
        }

        /// <summary>
        /// Only drops the widget reference when disposing; the shared tables are left as they are.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                toolWidget = null;
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Guards InitWidget so it runs once per instance and does not add the same field names and
        /// operators a second time.
        /// </summary>
        bool widgetInit;
        /// <summary>
        /// Walks the direct children of the tool widget and sends each one to the initialiser for
        /// its type name; children of any other type are ignored, and a null child list does
        /// nothing.
        /// </summary>
        public void InitWidget()
        {
            if (!widgetInit)
            {
                this.widgetInit = true;
                ArrayList children = toolWidget.GetChildrenOfType(Node.XML_CHILD_ORDER);
                if (children != null)
                {
                    int l = children.Count;
                    for (int i = 0; i < l; i++)
                    {
                        Widget taskWidget = (Widget)children[i];
                        NodeProperty type = taskWidget.TypeName;
                        // Type names are compared with ==, which matches the NodeProperty
                        // instances created in the static fields.
                        if (type == FIELDNAME)
                        {
                            InitDataFieldName(taskWidget);
                        }
                        else if (type == LISTVALUE)
                        {
                            InitListValue(taskWidget);
                        }
                        else if (type == OPERATOR)
                        {
                            InitOperator(taskWidget);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Builds a DataFieldName from the widget's name, readable name, unit and target
        /// attributes, registers it, and then reads its list-value children.
        /// </summary>
        public void InitDataFieldName(Widget widget)
        {
            string name = widget.GetAttributeValue(NAME);
            string readable = widget.GetAttributeValue(READABLENAME);
            string units = widget.GetAttributeValue(UNIT);
            string target = widget.GetAttributeValue(TARGET);
            DataFieldName fieldName = new DataFieldName(name, readable, units, target);

            // The component is set before the children are read, because InitListValue finds its
            // DataFieldName through the parent widget's component.
            widget.Component = fieldName;

            AddToFieldNames(fieldName);

            // Only LISTVALUE children of a field name are read; operator or nested field-name
            // widgets below it are skipped.
            ArrayList myChildren = widget.GetChildrenOfType(Node.XML_CHILD_ORDER);
            if (myChildren != null)
            {
                int l = myChildren.Count;
                for (int i = 0; i < l; i++)
                {
                    Widget taskWidget = (Widget)myChildren[i];
                    if (taskWidget.TypeName == LISTVALUE)
                    {
                        InitListValue(taskWidget);
                    }
                }
            }
        }

        /// <summary>
        /// Stores the operator text as the widget component and appends it to OperatorCombos,
        /// keeping duplicates.
        /// </summary>
        public void InitOperator(Widget widget)
        {
            string op = widget.GetAttributeValue(VALUE);
            widget.Component = op;
            AddToOperators(op);
        }

        /// <summary>
        /// Adds a list value to the DataFieldName of its parent widget. With no parent widget the
        /// value is only stored on the widget; a parent of another kind only writes a message to
        /// the console.
        /// </summary>
        public void InitListValue(Widget widget)
        {
            string value = widget.GetAttributeValue(VALUE);
            widget.Component = value;

            // When called straight from InitWidget, the parent is the tool widget, whose component
            // may not be a DataFieldName.
            Widget parentWidget = Widget.GetParentWidget(widget);
            if (parentWidget != null)
            {
                object parentWidgetComponent = parentWidget.Component;
                if (parentWidgetComponent is DataFieldName)
                {
                    ((DataFieldName)parentWidgetComponent).AddListValue(value);
                }
                else
                {
                    Console.Out.WriteLine("Error adding listValue.");
                }
            }
        }

        /// <summary>
        /// Registers a field name in the list and in both directions of the mapping table, so a
        /// lookup by internal name gives the readable name and a lookup by readable name gives the
        /// internal one.
        /// </summary>
        public virtual void AddToFieldNames(DataFieldName fieldName)
        {
            fieldNames.Add(fieldName);
            string name = fieldName.Name;
            string readableName = fieldName.ReadableName;
            // Later entries overwrite earlier ones with the same key. If name and readable name
            // are equal, the second assignment leaves a single entry mapping that string to
            // itself.
            fieldMappingTable[name] = readableName;
            fieldMappingTable[readableName] = name;
        }

        public virtual void AddToOperators(string op)
        {
            OperatorCombos.Add(op);
        }

        /// <summary>
        /// Assigns the same list and table references to the other tool, so later additions on
        /// either side are seen by both; currentFieldNames is not passed on.
        /// </summary>
        public virtual void CopyFieldNamesTo(DataSGroupTool anotherToolInstance)
        {
            anotherToolInstance.fieldNames = fieldNames;
            anotherToolInstance.fieldMappingTable = fieldMappingTable;
            anotherToolInstance.OperatorCombos = OperatorCombos;
        }

        /// <summary>
        /// Records which node was released on so that a later menu click can act on it; returning
        /// false leaves further handling to the caller.
        /// </summary>
        public override bool MouseReleased(MouseEventArgs e, CanvasObject picked_canvas_object)
        {
            base.MouseReleased(e, picked_canvas_object);
            // RenderedObject is read without a null check, so the caller must pass a canvas
            // object.
            pickedObject = picked_canvas_object.RenderedObject;
            return false;
        }

        public override bool MouseReleased(MouseEventArgs e, Canvas canvas)
        {
            // A release on empty canvas has no child object; one left from an earlier release on
            // an object would keep Attach Data to Molecule from being offered.
            childObject = null;
            base.MouseReleased(e, canvas);
            // A release on empty canvas closes an open dialog, after first moving focus to the
            // editor's main form.
            if (dialog != null && dialog.Visible)
            {
                ((Form)Editor.Integrator).Focus();
                dialog.Hide();
            }
            return false;
        }

        /// <summary>
        /// Any press on an object also closes a visible dialog. It returns false without calling
        /// the base handler.
        /// </summary>
        public override bool MousePressed(MouseEventArgs e, CanvasObject canvasObject)
        {
            if (dialog != null && dialog.Visible)
            {
                ((Form)Editor.Integrator).Focus();
                dialog.Hide();
            }
            return false;
        }

        /// <summary>
        /// Rebuilds the active menu from currentMenuItems, keeping only entries whose name fits the
        /// clicked object (childObject) and the selection, and then shows the popup. Nothing
        /// happens for a null list or when CheckForReagentFragment returns true.
        /// </summary>
        public override void AddMenuItemsToPopup(ArrayList currentMenuItems, EventArgs ev, CanvasObject canvasObject, Canvas canvas)
        {
            if (currentMenuItems != null)
            {
                // ClearActiveMenuItems runs first, so items from an earlier popup do not carry
                // over.
                if (!CheckForReagentFragment())
                {
                    ClearActiveMenuItems();
                    for (int i = 0; i < currentMenuItems.Count; i++)
                    {
                        Component currentMenuItem = (Component)currentMenuItems[i];
                        string menuItemName = string.Empty;
                        if (currentMenuItem is DrawMenuItem)
                        {
                            menuItemName = ((DrawMenuItem)currentMenuItem).MenuName;
                        }
                        // The canvas is assumed to be a MoleculeRenderer. Its molecule supplies
                        // the atom, bond and fragment counts used when nothing was clicked.
                        Molecule mol = ((MoleculeRenderer)canvas).Molecule;

                        // A clicked object makes the choice depend mainly on its type. Without
                        // one, the choice depends on the selection and on what the molecule holds.
                        if (childObject != null)
                        {
                            // Only the first matching branch applies. For a clicked DAT group only
                            // Edit is offered. Attach to Sgroup is offered for groups of any type
                            // except SUP, LINKNODE and DAT. A clicked Fragment with Attach to
                            // Fragment takes the earlier branch, so the later Attach to Fragment
                            // branch only covers atoms, bonds and fragment groups while a fragment
                            // is selected.
                            if (childObject is Sgroup && ((Sgroup)childObject).Type.Equals("DAT") && menuItemName.Equals(EDITSGROUP))
                            {
                                AddToActiveMenuItems(currentMenuItem, Sgroup.OTYPE);
                            }
                            else if (childObject is Sgroup && menuItemName.Equals(ATTACHSGROUP) && !((Sgroup)childObject).Type.Equals("SUP") && !((Sgroup)childObject).Type.Equals("LINKNODE") && !((Sgroup)childObject).Type.Equals("DAT"))
                            {
                                AddToActiveMenuItems(currentMenuItem, Sgroup.OTYPE);
                            }
                            else if (childObject is Atom && menuItemName.Equals(ATTACHATOM))
                            {
                                AddToActiveMenuItems(currentMenuItem, Atom.OTYPE);
                            }
                            else if (childObject is Bond && menuItemName.Equals(ATTACHBOND))
                            {
                                AddToActiveMenuItems(currentMenuItem, Bond.OTYPE);
                            }
                            else if (childObject is Fragment && menuItemName.Equals(ATTACHFRAG))
                            {
                                AddToActiveMenuItems(currentMenuItem, Fragment.OTYPE);
                            }
                            else if (childObject is Fragment && menuItemName.Equals(ATTACHCOL))
                            {
                                // On a clicked fragment, Attach to Collection needs at least one
                                // selected atom or bond that is not hidden in a contracted
                                // abbreviation.
                                ArrayList selectedAtomNodes = GetSelectedObjectsOfGivenType(canvas, typeof(Atom));
                                ArrayList selectedBondNodes = GetSelectedObjectsOfGivenType(canvas, typeof(Bond));
                                if (selectedAtomNodes.Count > 0 || selectedBondNodes.Count > 0)
                                {
                                    AddToActiveMenuItems(currentMenuItem, Node.OTYPE);
                                }
                            }
                            else if (menuItemName.Equals(ATTACHFRAG) && (childObject is Atom || childObject is Bond || childObject is FragmentGroup) && selectedObjectsHash[Fragment.OTYPE] != null)
                            {
                                AddToActiveMenuItems(currentMenuItem, Fragment.OTYPE);
                            }
                        }
                        else
                        {
                            // Allow attachment of the other types to the sketch.
                            if (menuItemName.Equals(ATTACHATOM))
                            {
                                // Attach to Atom is offered when atoms are selected, or when
                                // nothing at all is selected and the molecule has atoms; a
                                // selection holding only other types hides it.
                                if (selectedObjectsHash[Atom.OTYPE] != null)
                                {
                                    AddToActiveMenuItems(currentMenuItem, Atom.OTYPE);
                                }
                                else if (mol.AtomCount > 0 && selectedObjectsHash.Count <= 0)
                                {
                                    AddToActiveMenuItems(currentMenuItem, Atom.OTYPE);
                                }
                            }
                            else if (menuItemName.Equals(ATTACHBOND))
                            {
                                if (selectedObjectsHash[Bond.OTYPE] != null)
                                {
                                    AddToActiveMenuItems(currentMenuItem, Bond.OTYPE);
                                }
                                else if (mol.BondCount > 0 && selectedObjectsHash.Count <= 0)
                                {
                                    AddToActiveMenuItems(currentMenuItem, Bond.OTYPE);
                                }
                            }
                            else if (menuItemName.Equals(ATTACHFRAG))
                            {
                                if (selectedObjectsHash[Fragment.OTYPE] != null)
                                {
                                    AddToActiveMenuItems(currentMenuItem, Fragment.OTYPE);
                                }
                                else if (mol.GetChild(Fragment.OTYPE) != null && selectedObjectsHash.Count <= 0)
                                {
                                    AddToActiveMenuItems(currentMenuItem, Fragment.OTYPE);
                                }
                            }
                            else if (menuItemName.Equals(ATTACHMOL))
                            {
                                // Attach to Molecule needs an empty selection and at least one
                                // atom.
                                if (selectedObjectsHash.Count == 0 && mol.AtomCount > 0)
                                {
                                    AddToActiveMenuItems(currentMenuItem, Molecule.OTYPE);
                                }
                            }
                            else if (menuItemName.Equals(ATTACHCOL))
                            {
                                // The hash is keyed by node type, so Count above 1 means at least
                                // two kinds of node are selected. With a fragment among them,
                                // atoms or bonds are enough; without one, both atoms and bonds
                                // must be selected.
                                if (selectedObjectsHash.Count > 1)
                                {
                                    // Allow the attachment of a collection of atoms and bonds.
                                    ArrayList selectedAtomNodes = GetSelectedObjectsOfGivenType(canvas, typeof(Atom));
                                    ArrayList selectedBondNodes = GetSelectedObjectsOfGivenType(canvas, typeof(Bond));
                                    if (selectedObjectsHash[Fragment.OTYPE] != null)
                                    {
                                        if (selectedAtomNodes.Count > 0 || selectedBondNodes.Count > 0)
                                        {
                                            AddToActiveMenuItems(currentMenuItem, Node.OTYPE);
                                        }
                                    }
                                    else if (selectedAtomNodes.Count > 0 && selectedBondNodes.Count > 0)
                                    {
                                        AddToActiveMenuItems(currentMenuItem, Node.OTYPE);
                                    }

                                }
                            }
                        }
                    }

                    // Keyboard or other non-mouse events open the popup at 0,0.
                    if (ev is MouseEventArgs)
                    {
                        DisplayMenuItems(((MouseEventArgs)ev).X, ((MouseEventArgs)ev).Y, false);
                    }
                    else
                    {
                        DisplayMenuItems(0, 0, false);
                    }
                }
            }
        }

        /// <summary>
        /// Collects the distinct selected nodes of one type from the canvas objects. A node drawn
        /// by several selected canvas objects is listed once, and nodes for which
        /// Sgroup.ObjectInContractedAbbrev returns true are skipped.
        /// </summary>
        public static ArrayList GetSelectedObjectsOfGivenType(Canvas canvas, Type type)
        {
            ArrayList canvasObjects = canvas.CanvasObjects;
            ArrayList selectedObjectsOfGivenType = new ArrayList();

            int l = canvasObjects.Count;
            for (int i = 0; i < l; i++)
            {
                CanvasObject canvasObject = (CanvasObject)canvasObjects[i];
                // GetRenderedOfType is called again inside the test to get the node; both calls
                // use the same canvas object and type.
                if (canvasObject.GetRenderedOfType(type) != null && canvasObject.Selected)
                {
                    Node renderedNode = canvasObject.GetRenderedOfType(type);
                    // IndexOf makes the scan quadratic in the number of selected nodes; for
                    // example, a bond drawn by two selected canvas objects is added on the first
                    // one and skipped on the second.
                    if (selectedObjectsOfGivenType.IndexOf(renderedNode) < 0 && !Sgroup.ObjectInContractedAbbrev(renderedNode))
                    {
                        selectedObjectsOfGivenType.Add(renderedNode);
                    }
                }
            }
            return selectedObjectsOfGivenType;
        }

        // Handles the user clicking on a query attachment popup menu item.
        public override void menuItem_click(object sender, EventArgs e)
        {
            string menuName = string.Empty;
            // Runs before any menu dispatch, so both Edit and the attach items refuse to run while
            // more than one Sgroup is selected.
            ArrayList sgroups = (ArrayList)Editor.GetSelectedObjectsHash()[Sgroup.OTYPE];
            // Ensure that they are selecting only one Sgroup to attach data to.
            if (sgroups != null)
            {
                // One selected Sgroup, or none, passes the check.
                if (sgroups.Count > 1)
                {
                    MessageBox.Show((IWin32Window)Editor.Integrator, "Please select one bracket or any collection of atoms, bonds and fragments to attach data to.");
                    return;
                }
            }
            if (sender is DrawMenuItem)
            {
                menuName = ((DrawMenuItem)sender).MenuName;
            }

            // Edit path: fills the dialog from the picked Sgroup and writes it back only when the
            // user presses OK.
            if (menuName.Equals(EDITSGROUP))
            {
                // The dialog is reused across clicks, so its controls still hold values from the
                // last use until they are filled or reset.
                if (dialog == null)
                {
                    dialog = new SimpleDataSgroupDialog();
                }
                // pickedObject is the node from the last release on an object; the popup offered
                // Edit only when the clicked object was a DAT Sgroup.
                Sgroup sgroup = pickedObject as Sgroup;
                UpdateDialogFromSgroup(sgroup, this.dialog);

                if (dialog.ShowDialog() == DialogResult.OK)
                {
                    // The property update sits in one undo block so a single undo reverts it;
                    // objects are validated before the refresh so the changed label is redrawn.
                    Editor.BeginUndoBlock("edit data sgroup properties");
                    UpdateSgroupFromDialog(sgroup, dialog);
                    Editor.EndUndoBlock();
                    Editor.Renderer.ValidateAllObjects();
                    Editor.Renderer.Refresh();
                }
            }
            else if (menuName.Equals(ATTACHMOL) || menuName.Equals(ATTACHFRAG) || menuName.Equals(ATTACHATOM) || menuName.Equals(ATTACHBOND) || menuName.Equals(ATTACHCOL) || menuName.Equals(ATTACHSGROUP))
            {
                // The menu name fixes currentTarget, which AddChildrenToNewDataSgroup reads after
                // the dialog closes.
                if (menuName.Equals(ATTACHATOM))
                {
                    currentTarget = ATOM;
                }
                else if (menuName.Equals(ATTACHBOND))
                {
                    currentTarget = BOND;
                }
                else if (menuName.Equals(ATTACHFRAG))
                {
                    currentTarget = FRAGMENT;
                }
                else if (menuName.Equals(ATTACHMOL))
                {
                    currentTarget = SKETCH;
                }
                else if (menuName.Equals(ATTACHCOL))
                {
                    currentTarget = COLLECTION;
                }
                else if (menuName.Equals(ATTACHSGROUP))
                {
                    currentTarget = SGROUP;
                }

                // Clears any Sgroup given to the constructor before a new group is built.
                if (sgroup != null)
                {
                    sgroup = null;
                }

                if (dialog == null)
                {
                    dialog = new SimpleDataSgroupDialog();
                }
                // ResetValues runs before every attach dialog, so values left from an earlier edit
                // do not reach the new group.
                dialog.ResetValues();
                if (dialog.ShowDialog() == DialogResult.OK)
                {
                    // Nothing changes in the molecule when the dialog is cancelled.
                    Molecule molecule = Editor.Molecule;
                    ArrayList oldSgroups = molecule.GetChildrenOfType(Sgroup.OTYPE);
                    // The new group is numbered by how many Sgroups exist before it; for example,
                    // three existing groups give Sgroup(3), and none gives Sgroup(0).
                    int numsgroup = 0;
                    if (oldSgroups != null && oldSgroups.Count > 0)
                    {
                        numsgroup = oldSgroups.Count;
                    }

                    Editor.BeginUndoBlock("Create new Data Sgroup");

                    // new data sgroup.
                    Sgroup newSgroup = new Sgroup(numsgroup);
                    // The group is added to the molecule and typed DAT before its members are
                    // added and before the dialog values are copied in.
                    molecule.AddChild(newSgroup);
                    newSgroup.Type = "DAT";

                    // Members come from the selection, the clicked object or the whole molecule,
                    // depending on currentTarget.
                    AddChildrenToNewDataSgroup(pickedObject, molecule, newSgroup);

                    // set dialog values on new sgroup
                    UpdateSgroupFromDialog(newSgroup, dialog);

                    // The label position is set last, once the group is in the molecule and holds
                    // its members.
                    oldSgroups = SetSgroupCoords(pickedObject, oldSgroups, newSgroup);

                    // Closing the undo block before changing the selection keeps the selection
                    // change out of the undo step; only the new group is left selected.
                    Editor.EndUndoBlock();
                    Editor.UnselectAll();
                    newSgroup.Selected = true;
                    Editor.Renderer.Refresh();
                }
            }
        }

        /// <summary>
        /// Copies text, operator, tag character and tag alignment from the Sgroup into the dialog
        /// controls. The alignment value is turned into a combo index by SimpleDataSgroupDialog.
        /// </summary>
        private void UpdateDialogFromSgroup(Sgroup sgroup, SimpleDataSgroupDialog dialog)
        {
            dialog.textBoxFieldDesc.Text = sgroup.FieldDescription;
            dialog.textBoxData.Text = sgroup.DataText;
            dialog.OperatorComboBox.SelectedItem = sgroup.DataOperator;
            dialog.textBoxTag.Text = sgroup.DataTagChar;
            // The stored alignment is a number, while the combo box works by position, so it is
            // converted both ways.
            int index = SimpleDataSgroupDialog.ComboboxIndexofTagAlignmentValue(sgroup.DataAlignment);
            dialog.TagComboBox.SelectedIndex = index;
        }

        /// <summary>
        /// Writes the dialog values into the Sgroup and sets its type to DAT again, then keeps the
        /// tag data and the query line in step with the new values.
        /// </summary>
        private void UpdateSgroupFromDialog(Sgroup sgroup, SimpleDataSgroupDialog dialog)
        {
            sgroup.SetProperty(Sgroup.TYPE, "DAT");
            sgroup.FieldDescription = dialog.textBoxFieldDesc.Text;
            sgroup.DataText = dialog.textBoxData.Text;
            sgroup.DataOperator = dialog.OperatorComboBox.SelectedItem as string;
            sgroup.DataTagChar = dialog.textBoxTag.Text;
            int tagAlign = SimpleDataSgroupDialog.TagAlignmentValueOfComboboxIndex(dialog.TagComboBox.SelectedIndex);
            sgroup.DataAlignment = tagAlign;

            // A non-empty tag character creates tag data; an empty one removes any tag data left
            // from before.
            if (sgroup.DataTagChar.Length > 0)
            {
                sgroup.CreateTagData();
            }
            else
            {
                sgroup.RemoveTagData();
            }

            // Set query Sgroup flags and values

            if (dialog.OperatorComboBox.SelectedIndex == 0)
            {
                // Operator index 0 removes the query line; any other operator sets it to "IQ".
                sgroup.RemoveProperty(Sgroup.QUERYLINE);
            }
            else
            {
                sgroup.QueryLine = "IQ";
            }
        }

        // Loop through the parents of the picked atom or bond and get any data sgroups.
        private ArrayList SetSgroupCoords(Node pickedObject, ArrayList sgroups, Sgroup newSgroup)
        {
            // Places the new group's label to the right of the widest existing data label among
            // the picked node's parent DAT groups. double.MinValue marks that none was found.
            double coordX = double.MinValue;
            double coordY = 0.0;
            if (pickedObject != null)
            {
                // When a node was picked, the passed-in list is replaced by that node's parent
                // Sgroups, and this list is returned to the caller.
                sgroups = pickedObject.GetParentsOfType(Sgroup.OTYPE);
                if (sgroups != null && Editor != null && Editor.Renderer != null)
                {
                    for (int i = 0; i < sgroups.Count; i++)
                    {
                        Sgroup s = (Sgroup)sgroups[i];
                        // Non-DAT parents are skipped, so brackets and other groups do not move
                        // the label.
                        if ("DAT".Equals(s.GetProperty(Sgroup.TYPE)))
                        {
                            // DATACOORD is cast to Point3d without a null check, so each parent
                            // DAT group must already have a data coordinate.
                            Point3d sgdatacoord = (Point3d)s.GetProperty(Sgroup.DATACOORD);
                            List<CanvasObject> dataCanvasObjects = Editor.Renderer.GetCanvasObjectsForNode(s);
                            if (dataCanvasObjects != null)
                            {
                                for (int j = 0; j < dataCanvasObjects.Count; j++)
                                {
                                    CanvasObject co = dataCanvasObjects[j];

                                    // Only get information from data Sgroup text objects
                                    // not from other data Sgroup lines or graphics.
                                    if (co is CanvasText)
                                    {
                                        BoundingBox bb = co.BBox;
                                        // Right edge of a label: its data x plus the text width.
                                        // For example, labels at x 1.0 with width 0.5 and at x 2.0
                                        // with width 0.3 give edges 1.5 and 2.3, and the second
                                        // one wins, along with its y.
                                        double distanceX = sgdatacoord.x + bb.Width;
                                        // Get the coordinates at the right of the Sgroup dataCoord.
                                        if (distanceX > coordX)
                                        {
                                            coordX = distanceX;
                                            coordY = sgdatacoord.y;
                                        }
                                    }
                                } //end for for canvas objects
                            } //end if datacanvasobjects compared to null
                        } // end if we have a data sgroup so not an atom or bond
                    } // end for loop through all sgroups
                } //end if sgroups compared to null
            }

            // With no label found the new one goes to (0, 0). Otherwise it goes to the widest edge
            // plus the gap; in the example above that is 2.3 + 0.2125 = 2.5125.
            if (coordX == double.MinValue)
            {
                coordX = 0;
            }
            else
            {
                coordX += spacing;
            }

            // Set the data coordinates.
            newSgroup.SetProperty(Sgroup.DATACOORD, new Point3d(coordX, coordY));
            // The coordinate is marked as relative placement.
            newSgroup.DataRelativePlacementFlag = true;
            return sgroups;
        }

        /// <summary>
        /// Adds the members for the chosen target. Selected nodes come first; a clicked node of the
        /// right kind is used next; for atom, bond and Sgroup targets, when nothing was clicked,
        /// every node of that kind in the molecule is used.
        /// </summary>
        private void AddChildrenToNewDataSgroup(Node pickedObject, Molecule molecule, Sgroup newSgroup)
        {
            // Targets are compared by reference, which works because currentTarget is only ever
            // set from these same constants.
            if (currentTarget == ATOM)
            {
                ArrayList allAtoms = (ArrayList)Editor.GetSelectedObjectsHash()[Atom.OTYPE];
                // if nothing selected, see if they clicked on an atom...
                if (allAtoms == null && childObject != null && childObject is Atom)
                {
                    // The clicked atom is used alone when no atom is selected. A click on some
                    // other kind of node leaves the list null, so no atoms are added.
                    allAtoms = new ArrayList();
                    allAtoms.Add(childObject);
                }
                else if (allAtoms == null && childObject == null && molecule.AtomCount > 0)
                {
                    // With no selection and no click, every atom of the molecule becomes a member.
                    allAtoms = molecule.Atoms;
                }
                AddAllObjectsToSgroup(newSgroup, allAtoms);
            }
            else if (currentTarget == SGROUP)
            {
                // For the Sgroup target, AddAllObjectsToSgroup makes the new data group a child of
                // each target group rather than adding that group to it.
                ArrayList allSgroups = (ArrayList)Editor.GetSelectedObjectsHash()[Sgroup.OTYPE];
                // if nothing selected, see if they clicked on an sgroup...
                if (allSgroups == null && childObject != null && childObject is Sgroup)
                {
                    allSgroups = new ArrayList(1);
                    allSgroups.Add(childObject);
                }
                else if (allSgroups == null && childObject == null && molecule.SgroupCount > 0)
                {
                    allSgroups = molecule.Sgroups;
                }
                AddAllObjectsToSgroup(newSgroup, allSgroups);
            }
            else if (currentTarget == BOND)
            {
                // Same order as for atoms: selected bonds, then the clicked bond, then all bonds
                // when nothing was clicked.
                ArrayList allBonds = (ArrayList)Editor.GetSelectedObjectsHash()[Bond.OTYPE];
                allBonds = (ArrayList)Editor.GetSelectedObjectsHash()[Bond.OTYPE];
                if (allBonds == null && childObject != null && childObject is Bond)
                {
                    allBonds = new ArrayList();
                    allBonds.Add(childObject);
                }
                else if (allBonds == null && childObject == null && molecule.BondCount > 0)
                {
                    allBonds = molecule.Bonds;
                }
                AddAllObjectsToSgroup(newSgroup, allBonds);
            }
            else if (currentTarget == FRAGMENT)
            {
                // With no selection, the picked fragment's atoms and bonds are added, or all atoms
                // and bonds of the molecule when no fragment was picked.
                if (selectedObjectsHash.Count <= 0)
                {
                    // With nothing selected, a fragment picked by the last release supplies its
                    // atoms and bonds; any other picked node, or none, gives the whole molecule.
                    Fragment fragment = pickedObject as Fragment;
                    if (fragment != null)
                    {
                        AddAllObjectsToSgroup(newSgroup, fragment.Atoms);
                        AddAllObjectsToSgroup(newSgroup, fragment.Bonds);
                    }
                    else
                    {
                        AddAllObjectsToSgroup(newSgroup, molecule.Atoms);
                        AddAllObjectsToSgroup(newSgroup, molecule.Bonds);
                    }
                }
                else
                {
                    // With a selection, only the atoms and bonds of the selected fragments are
                    // added; a selection without fragments adds nothing.
                    ArrayList allFrags = (ArrayList)selectedObjectsHash[Fragment.OTYPE];
                    if (allFrags != null)
                    {
                        int l = allFrags.Count;
                        for (int i = 0; i < l; i++)
                        {
                            Fragment frag = (Fragment)allFrags[i];
                            AddAllObjectsToSgroup(newSgroup, frag.Atoms);
                            AddAllObjectsToSgroup(newSgroup, frag.Bonds);
                        }
                    }
                }
            }
            else if (currentTarget == SKETCH)
            {
                // The molecule target always takes every atom and bond, whatever is selected.
                AddAllObjectsToSgroup(newSgroup, molecule.Atoms);
                AddAllObjectsToSgroup(newSgroup, molecule.Bonds);
            }
            else if (currentTarget == COLLECTION)
            {
                // The collection target takes the selected atoms and bonds; a missing type is null
                // and is skipped.
                AddAllObjectsToSgroup(newSgroup, (ArrayList)selectedObjectsHash[Atom.OTYPE]);
                AddAllObjectsToSgroup(newSgroup, (ArrayList)selectedObjectsHash[Bond.OTYPE]);
            }
            // Runs after the members are added, passing every Sgroup of the molecule, the new one
            // included.
            Fragment.AddSgroupToFragment(Editor.Molecule.GetChildrenOfType(Sgroup.OTYPE), Editor.Molecule);
        }

        /// <summary>
        /// Adds nodes from the list to the Sgroup, skipping nodes it already holds; a null group or
        /// list does nothing.
        /// </summary>
        private static void AddAllObjectsToSgroup(CALSARIX.Draw.Chemistry.Sgroup sgroup, ArrayList selectedAtomsAndBonds)
        {
            if (sgroup == null)
            {
                return;
            }
            if (selectedAtomsAndBonds == null)
            {
                return;
            }
            // The parameter is a separate list from the field of the same name.
            int s = selectedAtomsAndBonds.Count;
            for (int i = 0; i < s; i++)
            {
                CALSARIX.Draw.Nodes.Node node = (CALSARIX.Draw.Nodes.Node)selectedAtomsAndBonds[i];
                // A bond brings both of its end atoms when it has exactly two. A listed Sgroup
                // does the opposite: the new group is added as its child. Nodes of any other type
                // are ignored.
                if (node is Atom && !sgroup.HasChild(node))
                {
                    sgroup.AddChild((Atom)node);
                }
                else if (node is Bond && !sgroup.HasChild(node))
                {
                    Bond bond = (Bond)node;
                    sgroup.AddChild(bond);
                    // The end atoms are added without the HasChild check used for the bond itself.
                    if (bond.AtomCount == 2)
                    {
                        sgroup.AddChild(bond.GetAtom(0));
                        sgroup.AddChild(bond.GetAtom(1));
                    }
                }
                else if (node is Sgroup && !sgroup.HasChild(node))
                {
                    ((Sgroup)node).AddChild(sgroup);
                }
            }
        }
    }
}
