/*
 * Lets the user view and change the basis of a selected 3D pharmacophore feature through one menu
 * entry that works as a two-step toggle. The first ActionPerformed call finds a Feature3D in the
 * selection, selects its current basis objects (or, for point features, its allowed
 * exclusion-sphere atoms) and switches the editor to EditBasis3DTool, remembering the previous
 * tool. The second call, made while that tool is active, writes the new selection back into the
 * feature inside one undo block and restores the previous tool. MenuPopup labels the entry "Edit
 * Basis" or "Set Basis" and enables it according to the feature type and what is selected. The
 * feature being edited is held in _current3DObj between these calls.
 */
namespace CALSARIX.Draw.Modules.Editor.Actions
{
    using CALSARIX.Draw.Chemistry;
    using CALSARIX.Draw.Interfaces;
    using CALSARIX.Draw.Nodes;
    using CALSARIX.Draw.Rendering;
    using CALSARIX.Draw.Modules.Editor.Tools;
    using System;
    using System.Collections;
    using System.ComponentModel;
    using System.Windows.Forms;

    [EditorBrowsable(EditorBrowsableState.Never)]
    public class EditBasis3DAction : EditorAction, IMenuPopupListener
    {
        /// <summary>
        /// Feature3D.Type codes this action handles; point features keep their atoms in an
        /// exclusion-sphere property rather than as basis children.
        /// </summary>
        private const int PharmacophorePointType = -16;
        private const int PharmacophoreTriangleType = -4;
        private const int PharmacophoreBondVectorType = -7;
        private const int PharmacophoreCentroidType = -5;

        [CleanupHint(CleanupHint.Hint.SetNull)]
        private Feature3D _current3DObj;
        private ToolStripMenuItem menuItem;

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="editor"></param>
        /// <param name="w"></param>
        public EditBasis3DAction(GenericEditorModule editor, Widget w)
            : base(editor, w)
        {
        }

        /// <summary>
        /// Performs the action.
        /// </summary>
        /// <param name="editor">Editor object.</param>
        /// <param name="action">Event object.</param>
        public override void ActionPerformed(object editor, EventArgs action)
        {
            // The same tool instance is fetched in both steps; whether it is the editor's active
            // tool is what tells the first step from the second.
            EditBasis3DTool _tool = this.Editor.GetTool(typeof(EditBasis3DTool), true) as EditBasis3DTool;
            if (_tool != null)
            {
                // Second step: the user has finished choosing objects, so the current selection
                // becomes the feature's new basis.
                if (this.Editor.GenericTool == _tool)
                {
                    //commit changes
                    this.Editor.BeginUndoBlock("set basis");

                    //clear existing basis
                    if (_current3DObj.Type == PharmacophorePointType)
                    {
                        // Point features: the selected atoms, without duplicates and without basis
                        // object 0, are stored as the allowed-atom list, and with none left the
                        // property is removed. E.g. selecting basis atom A plus atoms B and C
                        // stores [B, C].
                        ArrayList atoms = new ArrayList();
                        ChemObject removeAtom = _current3DObj.GetBasisObject(0);
                        if (this.Editor.Selection != null)
                        {
                            foreach (Node selectedNode in this.Editor.Selection)
                            {
                                if (selectedNode is Atom && !atoms.Contains(selectedNode) && selectedNode != removeAtom)
                                {
                                    atoms.Add(selectedNode);
                                }
                            }
                        }
                        if (atoms.Count > 0)
                        {
                            _current3DObj.SetProperty(Feature3D.EXCLUSION_SPHERE_ALLOWED_ATOMS, atoms);
                        }
                        else
                        {
                            _current3DObj.RemoveProperty(Feature3D.EXCLUSION_SPHERE_ALLOWED_ATOMS);
                        }
                    }
                    else
                    {
                        // Other features: all existing basis children are removed, walking
                        // backwards; the index check skips any position beyond the list's current
                        // length if the list has shrunk during removal.
                        ArrayList basisToRemove = _current3DObj.GetChildrenOfType(Feature3DBasisObject.OTYPE);
                        if (basisToRemove != null)
                        {
                            for (int i = basisToRemove.Count - 1; i >= 0; i--)
                            {
                                if (i < basisToRemove.Count)
                                {
                                    Node refO = (Node)basisToRemove[i];
                                    _current3DObj.RemoveChild(Feature3DBasisObject.OTYPE, refO);
                                }
                            }
                        }

                        // Every selected atom or Feature3D is then added as a basis child, in
                        // selection order; other node kinds are ignored.
                        if (this.Editor.Selection != null)
                        {
                            foreach (Node selectedNode in this.Editor.Selection)
                            {
                                if (selectedNode is Atom || selectedNode is Feature3D)
                                {
                                    _current3DObj.AddChild(Feature3DBasisObject.OTYPE, selectedNode);
                                }
                            }
                        }
                    }
                    // Both calls run inside the undo block, before EndUndoBlock, together with the
                    // basis change.
                    this._current3DObj.SeparateFragmentsOnDestroy();
                    Fragment.Add3DToFragment(this.Editor.Molecule);

                    this.Editor.EndUndoBlock();

                    //back to the old tool
                    this.Editor.GenericTool = _tool.OldTool;
                }
                else
                {
                    //remember old object
                    _current3DObj = null;
                    // First step: the last Feature3D found in the selection is the one edited;
                    // with none found, the tool is not switched and only the view is refreshed.
                    if (this.Editor.Selection != null)
                    {
                        foreach (Node selectedNode in this.Editor.Selection)
                        {
                            if (selectedNode is Feature3D)
                            {
                                _current3DObj = selectedNode as Feature3D;
                            }
                        }
                    }
                    // The whole selection is cleared so it can be replaced by the feature's
                    // current basis, which the user then adjusts before the second step.
                    if (_current3DObj != null)
                    {
                        //unselect all and select the basis objects of the found 3Dobject
                        foreach (Node selectedNode in this.Editor.Selection)
                        {
                            this.Editor.UnselectObject(selectedNode);
                        }

                        if (_current3DObj != null)
                        {
                            if (_current3DObj.Type == PharmacophorePointType)
                            {
                                // Point features show their allowed exclusion-sphere atoms instead
                                // of basis objects; a missing property selects nothing.
                                ArrayList atoms = _current3DObj.GetProperty(Feature3D.EXCLUSION_SPHERE_ALLOWED_ATOMS) as ArrayList;
                                if (atoms != null)
                                {
                                    foreach (Node n in atoms)
                                    {
                                        this.Editor.SelectObject(n);
                                    }
                                }
                            }
                            else
                            {
                                ArrayList basisObjects = _current3DObj.BasisObjects;
                                if (basisObjects != null)
                                {
                                    foreach (Node n in basisObjects)
                                    {
                                        this.Editor.SelectObject(n);
                                    }
                                }
                            }
                        }
                        // The active tool is saved before switching so the commit step can restore
                        // it.
                        _tool.OldTool = this.Editor.GenericTool;
                        //set 3D object to tool
                        _tool.Current3DObj = _current3DObj;

                        //switch to 3D tool
                        this.Editor.GenericTool = _tool;
                    }
                }

                //update changes
                this.Editor.Renderer.Refresh();
            }
        }

        public ToolStripMenuItem MenuItem
        {
            get { return menuItem; }
            set
            {
                menuItem = value;
            }
        }

        /// <summary>
        /// Sets the menu text and enabled state: in the edit step it checks whether the selection
        /// forms a valid basis for the feature type, otherwise it picks the last selected Feature3D
        /// as the candidate for editing.
        /// </summary>
        public void MenuPopup(object sender, EventArgs e)
        {
            EditBasis3DTool _tool = this.Editor.GetTool(typeof(EditBasis3DTool), true) as EditBasis3DTool;
            if (_tool != null)
            {
                //Something is selected already
                if (this.Editor.GenericTool == _tool && _current3DObj != null)
                {
                    menuItem.Text = "Set Basis";
                    int atomCnt = 0;
                    // Triangle and bond-vector features need at least two basis items, each an
                    // atom or a point or centroid feature; any other node resets the count to zero
                    // and stops the scan. E.g. two atoms and a centroid count 3 and enable, while
                    // two atoms followed by any other node kind give 0.
                    if (_current3DObj.Type == PharmacophoreTriangleType || _current3DObj.Type == PharmacophoreBondVectorType)
                    {
                        if (this.Editor.Selection != null)
                        {
                            foreach (Node selectedNode in this.Editor.Selection)
                            {
                                if (selectedNode is Atom)
                                {
                                    atomCnt++;
                                }
                                else if (selectedNode is Feature3D)
                                {
                                    //accept Centroids and points as basis
                                    if ((selectedNode as Feature3D).IsPoint || (selectedNode as Feature3D).IsCentroid)
                                    {
                                        atomCnt++;
                                        continue;
                                    }
                                    atomCnt = 0;
                                    break;
                                }
                                else
                                {
                                    atomCnt = 0;
                                    break;
                                }
                            }
                            if (atomCnt >= 2)
                            {
                                menuItem.Enabled = true;
                                return;
                            }
                        }
                    }
                    else if (_current3DObj.Type == PharmacophoreCentroidType)
                    {
                        // Centroid features need at least three selected nodes, all of them atoms.
                        if (this.Editor.Selection != null)
                        {
                            foreach (Node selectedNode in this.Editor.Selection)
                            {
                                if (selectedNode is Atom)
                                {
                                    atomCnt++;
                                }
                                else
                                {
                                    atomCnt = 0;
                                    break;
                                }
                            }
                            if (atomCnt >= 3)
                            {
                                menuItem.Enabled = true;
                                return;
                            }
                        }
                    }
                    else if (_current3DObj.Type == PharmacophorePointType)
                    {
                        // Point features accept any selection, including an empty one, because it
                        // only becomes the allowed-atom list.
                        menuItem.Enabled = true;
                        return;
                    }
                    // Reached for any other feature type or for a selection that failed the checks
                    // above.
                    menuItem.Enabled = false;
                }
                else
                {
                    // Outside the edit step the candidate is recomputed from the selection on
                    // every popup, so _current3DObj follows the latest selection.
                    _current3DObj = null;
                    if (this.Editor.Selection != null)
                    {
                        foreach (Node selectedNode in this.Editor.Selection)
                        {
                            if (selectedNode is Feature3D)
                            {
                                _current3DObj = selectedNode as Feature3D;
                            }
                        }
                    }
                    menuItem.Text = "Edit Basis";
                    //We have found a 3DObject and we are not yet editing a 3D basis
                    if (_current3DObj != null)
                    {
                        // Only the four handled feature types can be edited; any other type
                        // disables the entry.
                        if (_current3DObj.Type == PharmacophoreBondVectorType
                            || _current3DObj.Type == PharmacophoreTriangleType
                            || _current3DObj.Type == PharmacophoreCentroidType
                            || _current3DObj.Type == PharmacophorePointType
                            )
                        {
                            menuItem.Enabled = true;
                            return;
                        }
                    }
                    menuItem.Enabled = false;
                }
            }
        }
    }
}
