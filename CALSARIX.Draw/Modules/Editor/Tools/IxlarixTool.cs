/*
 * Lets the user tag selected atoms with a symbol from configurable palettes read from the
 * "ixlarix" child of the tool's widget. Group and element definitions are loaded into ArraySymbols
 * the first time a palette or a symbol check needs them. Choosing a menu item either clears the
 * tags at once ("Off") or opens a modal dialog with one toggle button per element of the named
 * group. Clicking a button writes that symbol as the ALIAS of each selected atom inside one undo
 * block, then closes the dialog. Static helpers let other code ask, through the last constructed
 * instance, whether an alias is one of these symbols.
 */
using System;
using System.ComponentModel;
using System.Collections;
using CALSARIX.Draw.Nodes;
using CALSARIX.Draw.Rendering;
using CALSARIX.Draw.Chemistry;
using CALSARIX.Draw.Editor;
using CALSARIX.Draw.Gui;
using CALSARIX.Draw.Utils;

namespace CALSARIX.Draw.Modules.Editor.Tools
{
    [System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
    public class IxlarixTool : AtomAnnotationTool
    {
        /// <summary>
        /// Configuration node holding the group definitions; GetIxlarix reads from it.
        /// </summary>
        Widget ixlarixObj;
        /// <summary>
        /// One palette. Its name is matched against a menu item's MenuName, and its elements become
        /// buttons; an element whose symbol is "separator" becomes a divider.
        /// </summary>
        struct IxlarixGroup
        {
            public string Name;
            public IxlarixGroupElement[] Elements;
        }

        struct IxlarixGroupElement
        {
            public string Symbol;
            public string Label;
        }

        /// <summary>
        /// List of IxlarixGroup values, filled once by GetIxlarix and null until then.
        /// </summary>
        ArrayList ArraySymbols;

        /// <summary>
        /// The most recently built instance. The static IsIxlarixGenericGroup helpers depend on
        /// it and return false until one exists.
        /// </summary>
        static IxlarixTool singleton;
        public Widget RootAnnotationConfigNode;

        const string IXLARIX = "ixlarix";
        const string OFF = "Off";
        const string IXLARIXTWO = "ixlarixtwo";

        /// <summary>
        /// The palette dialog being shown. It is replaced on each CreatePaletteDialog call and
        /// closed from ActionPerformed.
        /// </summary>
        internal PropertiesDialog dialog = null;
        private const int IXLARIX_SEPARATOR_HEIGHT = 6;

        public IxlarixTool(GenericEditorModule editor, Widget w): base(editor, w)
        {
            // Each construction replaces the instance that the static helpers use.
            singleton = this;

            var xbnt = NodeProperty.Create(IXLARIX);
            this.ixlarixObj = w.GetChild(xbnt) as Widget;
        }

        /// <summary>
        /// Shows the "ixlarix" menu item only for atoms with at most one bond, and the
        /// "ixlarixtwo" item only when some atom has more bonds.
        /// </summary>
        public override void AddMenuItemsToPopup(ArrayList currentMenuItems, EventArgs ev, CanvasObject canvasObject, Canvas canvas)
        {
            Molecule molecule = ((MoleculeRenderer)canvas).Molecule;
            this.UpdateAtoms();

            if (this.atoms != null && this.atoms.Count > 0 && currentMenuItems != null)
            {
                this.ClearActiveMenuItems();

                for (int i = 0; i < currentMenuItems.Count; ++i)
                {
                    var menuItem = (Component)currentMenuItems[i];
                    string name = string.Empty;

                    // Items that are not DrawMenuItem keep an empty name and are never added.
                    if (menuItem is DrawMenuItem)
                    {
                        name = ((DrawMenuItem)menuItem).MenuName;
                    }
                    //new atoms will not have bonds, we only want to provide this option in the context of new atom addition
                    bool newAtoms = true;
                    // Any selected atom with more than one bond marks the selection as existing
                    // atoms. This same check is repeated for every menu item.
                    for (int j = 0; j < this.atoms.Count; j++)
                    {
                        var atomBonds = ((Atom)this.atoms[j]).Bonds;
                        if (atomBonds != null && atomBonds.Count > 1)
                            newAtoms = false;
                    }

                    if (name.Equals(IXLARIX))
                    {
                        if (newAtoms)
                        {
                            //for NEW atoms
                            this.AddToActiveMenuItems(menuItem, Atom.OTYPE);
                        }
                    }
                    else
                    {
                        //for EXISTING atoms
                        if (name.Equals(IXLARIXTWO) && !newAtoms)
                        {
                            this.AddToActiveMenuItems(menuItem, Atom.OTYPE);
                        }
                    }
                }

                if (ev is System.Windows.Forms.MouseEventArgs)
                {
                    this.DisplayMenuItems(((System.Windows.Forms.MouseEventArgs)ev).X, ((System.Windows.Forms.MouseEventArgs)ev).Y, false);
                }
                else
                    this.DisplayMenuItems(0, 0, false);
            }
        }

        /// <summary>
        /// Fills the dialog with the first group whose name equals command, then blocks in
        /// ShowDialog until a button closes it. If no group matches, an empty dialog is shown.
        /// ArraySymbols must already be loaded, which menuItem_click ensures.
        /// </summary>
        public virtual PropertiesDialog CreatePaletteDialog(string command, string title)
        {
            this.dialog = new PropertiesDialog(this.Editor.Integrator as System.Windows.Forms.Form, title);

            this.dialog.SuspendLayout();

            for (int i = 0; i < ArraySymbols.Count; i++)
            {
                IxlarixGroup group = (IxlarixGroup)ArraySymbols[i];
                if (group.Name.Equals(command))
                {
                    this.CreateIxlarixPalette(group);
                    break;
                }
            }

            this.dialog.ResumeLayout(false);
            this.dialog.ShowDialog();

            return this.dialog;
        }


        /// <summary>
        /// "Off" clears the tags of every selected atom without a dialog. Any other command loads
        /// the groups if needed and opens the palette titled with the menu text.
        /// </summary>
        public override void menuItem_click(object sender, System.EventArgs e)
        {
            string command = ((DrawMenuItem)sender).MenuName;
            if (command.Equals(OFF))
            {
                // Set the property for each atom in the selection list.
                this.Editor.BeginUndoBlock("set property for ixlarix off");
                if (this.atoms != null)
                {
                    foreach (Atom atom in this.atoms)
                        this.SetPropertyForIxlarix(atom, OFF);
                }
                this.Editor.EndUndoBlock();
                TheCanvas.Refresh();
            }
            else
            {
                if (this.ArraySymbols == null) GetIxlarix(this.ixlarixObj);
                string title = ((DrawMenuItem)sender).Text;
                this.CreatePaletteDialog(command, title);
            }
        }

        /// <summary>
        /// Button handler: the button's Tag holds the element symbol. The Off button gets no Tag,
        /// so null reaches SetPropertyForIxlarix and removes the tag. Command only labels the undo
        /// block.
        /// </summary>
        void ActionPerformed(System.Object sender, System.EventArgs e)
        {
            var toggleButton = sender as ToggleButton;
            String command = toggleButton.Command;
            // Set the property for each atom in the selection list.
            this.Editor.BeginUndoBlock("set property for ixlarix " + command);

            for (int i = 0; i < this.atoms.Count; i++)
            {
                var atom = (Atom)this.atoms[i];
                this.SetPropertyForIxlarix(atom, toggleButton.Tag as string);
            }

            this.Editor.EndUndoBlock();
            if (this.dialog != null)
            {
                this.dialog.DialogResult = System.Windows.Forms.DialogResult.Cancel; // ends ShowDialog; under Mono, Visible = false alone leaves the editor disabled
                this.dialog.Visible = false;
            }

            TheCanvas.UpdateContents();
            TheCanvas.ParentComponent.Refresh();
        }

        /// <summary>
        /// Builds the buttons for one group and sizes the dialog: the width is the widest measured
        /// label and the height is the sum of button and separator heights. Entry widths are scaled
        /// by 1.1 but the Off width is not. Example: labels measuring 100 and 80 pixels give a
        /// width of 110.
        /// </summary>
        void CreateIxlarixPalette(IxlarixGroup group)
        {
            var graphicsForDialog = dialog.CreateGraphics();

            ToggleButton button = null;

            int maxWidth = 0;
            int dialogHeight = 0;
            string selectedValue = null;

            // Only a single selected atom preselects the button that matches its ALIAS. With
            // several atoms, or an empty alias, Off is preselected instead. An alias that is not
            // in the group selects nothing.
            if (atoms != null && atoms.Count == 1)
                selectedValue = (atoms[0] as Atom).GetProperty(Atom.ALIAS) as string;

            // Add bottom to top so they appear top to bottom.

            for (int i = group.Elements.Length - 1; i >= 0; i--)
            {
                if (group.Elements[i].Symbol.Equals("separator"))
                {
                    var separator = new System.Windows.Forms.Panel();

                    separator.BackColor = System.Drawing.SystemColors.InactiveBorder;
                    separator.Height = IXLARIX_SEPARATOR_HEIGHT;
                    separator.Dock = System.Windows.Forms.DockStyle.Top;

                    // Add separator height to dialog height

                    dialogHeight += IXLARIX_SEPARATOR_HEIGHT;

                    this.dialog.Controls.Add(separator);
                }
                else
                {
                    string label = group.Elements[i].Symbol + " : " + group.Elements[i].Label;
                    button = new ToggleButton(label);
                    button.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
                    button.Tag = group.Elements[i].Symbol;

                    if (group.Elements[i].Symbol == selectedValue)
                    {
                        button.Selected = true;
                    }

                    // Figure width needed for this button.
                    var size = graphicsForDialog.MeasureString(label, button.Font);
                    int width = (int)(size.Width * 1.1);
                    if (width > maxWidth)
                        maxWidth = width;

                    // Add button height to dialog height

                    dialogHeight += button.Height;

                    button.Dock = System.Windows.Forms.DockStyle.Top;
                    button.Click += ActionPerformed;

                    this.dialog.Controls.Add(button);
                }
            }

            // The Off button is added after all entries, so under the same docking order the loop
            // relies on, it sits above them.
            button = new ToggleButton(OFF);
            button.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            if (selectedValue == null || selectedValue.Length == 0)
                button.Selected = true;

            // Figure width needed for this button.

            var sizeForOff = graphicsForDialog.MeasureString(OFF, button.Font);
            // Disposed once the last measurement is done; no later code here uses it.
            graphicsForDialog.Dispose();

            int widthForOff = (int)sizeForOff.Width;
            if (widthForOff > maxWidth)
                maxWidth = widthForOff;

            // Add button height to dialog height

            dialogHeight += button.Height;

            button.Dock = System.Windows.Forms.DockStyle.Top;
            button.Click += ActionPerformed;

            this.dialog.Controls.Add(button);
            this.dialog.ClientSize = new System.Drawing.Size(maxWidth, dialogHeight);
        }

        /// <summary>
        /// Null or "Off" removes ALIAS only when the current alias is one of the palette symbols,
        /// so other aliases are left alone. For any other value, the existing annotation is removed
        /// first, then the atom is named C and given the symbol as its alias.
        /// </summary>
        void SetPropertyForIxlarix(Node childObject, string valueString)
        {
            // If valueString is null or OFF, delete the property.
            if ((valueString == null) || (valueString.Equals(OFF)))
            {
                if (this.IsIxlarixGenericGroupInstance(
                    (string)childObject.GetProperty(Atom.ALIAS)))
                    childObject.RemoveProperty(Atom.ALIAS);

                return;
            }

            AtomAnnotationTool.RemoveAtomAnnotation(this.TheCanvas, (Atom)childObject);

            childObject.SetProperty(Atom.NAME, "C");
            childObject.SetProperty(Atom.ALIAS, valueString);
        }

        /// <summary>
        /// Returns false until an IxlarixTool has been constructed.
        /// </summary>
        public static bool IsIxlarixGenericGroup(string symbol)
        {
            if (singleton != null)
                return singleton.IsIxlarixGenericGroupInstance(symbol);
            else
                return false;
        }

        public static bool IsIxlarixGenericGroup(ArrayList atoms)
        {
            if (singleton != null)
                return singleton.IsIxlarixGenericGroupInstance(atoms);
            else
                return false;
        }

        /// <summary>
        /// Returns true as soon as one atom's ALIAS matches a palette symbol; a null or empty list
        /// gives false.
        /// </summary>
        bool IsIxlarixGenericGroupInstance(ArrayList atoms)
        {
            if (atoms != null)
            {
                bool returnVal = false;
                for (int i = 0; i < atoms.Count; i++)
                {
                    Atom theAtom = (Atom)atoms[i];
                    if (this.IsIxlarixGenericGroupInstance((string)theAtom.GetProperty(Atom.ALIAS)))
                    {
                        returnVal = true;
                        return returnVal;
                    }
                }
                return returnVal;
            }
            else
                return false;
        }

        /// <summary>
        /// Loads the groups if needed, then searches every element of every group. A null symbol
        /// matches nothing, because Equals(null) is false.
        /// </summary>
        bool IsIxlarixGenericGroupInstance(string symbol)
        {
            if (this.ArraySymbols == null) GetIxlarix(this.ixlarixObj);

            for (int i = 0; i < ArraySymbols.Count; i++)
            {
                IxlarixGroup group = (IxlarixGroup)ArraySymbols[i];
                for (int j = 0; j < group.Elements.Length; j++)
                {
                    string ms = group.Elements[j].Symbol;
                    if (ms.Equals(symbol))
                    {
                        return true;
                    }
                }
            }

            return false;
        }

        /// <summary>
        /// Reads the name attribute of each "group" child, plus the symbol and label attributes of
        /// each of its "element" children, keeping document order. It runs once; later calls find
        /// ArraySymbols set and do nothing.
        /// </summary>
        void GetIxlarix(Widget rootObject)
        {
            if (ArraySymbols == null)
            {
                var xnpGroup = NodeProperty.Create("group");
                ArrayList groups = rootObject.GetChildrenOfType(xnpGroup);
                var xnpElement = NodeProperty.Create("element");

                ArraySymbols = new ArrayList(groups.Count);

                for (int i = 0; i < groups.Count; i++)
                {
                    var group = groups[i] as Widget;
                    IxlarixGroup bg;
                    bg.Name = group.GetAttributeValue("name");

                    ArrayList elements = group.GetChildrenOfType(xnpElement);
                    IxlarixGroupElement[] bge = new IxlarixGroupElement[elements.Count];
                    for (int j = 0; j < elements.Count; j++)
                    {
                        Widget element = elements[j] as Widget;
                        bge[j].Symbol = element.GetAttributeValue("symbol");
                        bge[j].Label = element.GetAttributeValue("label");
                    }

                    bg.Elements = bge;

                    ArraySymbols.Add(bg);
                }
            }
        }
    }
}
