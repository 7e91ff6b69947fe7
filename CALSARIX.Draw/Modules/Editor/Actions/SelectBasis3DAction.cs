/*
 * Replaces the selection with the basis of a selected 3D pharmacophore feature, so the user can
 * see which objects define it. ActionPerformed takes the first Feature3D in the selection, clears
 * the selection, then selects the feature's basis objects, or for point features the atoms in its
 * allowed exclusion-sphere list. MenuPopup enables the entry only when exactly one Feature3D is
 * selected.
 */
namespace CALSARIX.Draw.Modules.Editor.Actions
{
    using CALSARIX.Draw.Chemistry;
    using CALSARIX.Draw.Interfaces;
    using CALSARIX.Draw.Nodes;
    using CALSARIX.Draw.Rendering;
    using System;
    using System.Collections;
    using System.Windows.Forms;

    public class SelectBasis3DAction : EditorAction, IMenuPopupListener
    {
        /// <summary>
        /// Type code of point features, whose atoms are kept in a property instead of as basis
        /// objects.
        /// </summary>
        private const int PharmacophorePointType = -16;

        private ToolStripMenuItem menuItem;

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="editor"></param>
        /// <param name="w"></param>
        public SelectBasis3DAction(GenericEditorModule editor, Widget w)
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
            if (this.Editor.Selection != null)
            {
                // The first Feature3D in the selection is used; the loop stops there.
                Feature3D _current3DObj = null;
                //remember old object
                foreach (Node selectedNode in this.Editor.Selection)
                {
                    if (selectedNode is Feature3D)
                    {
                        _current3DObj = selectedNode as Feature3D;
                        break;
                    }
                }

                //unselect all and select the basis objects of the found 3Dobject
                foreach (Node selectedNode in this.Editor.Selection)
                {
                    // The selection is cleared even when no Feature3D was found, which then leaves
                    // nothing selected.
                    this.Editor.UnselectObject(selectedNode);
                }

                if (_current3DObj != null)
                {
                    // Either list may be null, in which case nothing is selected.
                    ArrayList basisObjects = 
                        _current3DObj.Type == PharmacophorePointType ? 
                        _current3DObj.GetProperty(Feature3D.EXCLUSION_SPHERE_ALLOWED_ATOMS) as ArrayList :
                        _current3DObj.BasisObjects;

                    if (basisObjects != null)
                    {
                        foreach (Node n in basisObjects)
                        {
                            this.Editor.SelectObject(n);
                        }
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

        public void MenuPopup(object sender, EventArgs e)
        {
            //the 3d basis can only be set if there is one 3dobject selected
            if (this.Editor.Selection != null)
            {
                // Other selected nodes do not matter; only the Feature3D count must be exactly
                // one, so two selected features disable the entry.
                int count3dObj = 0;
                foreach (Node selectedNode in this.Editor.Selection)
                {
                    if (selectedNode is Feature3D)
                    {
                        count3dObj++;
                    }
                }

                if (count3dObj == 1)
                {
                    menuItem.Enabled = true;
                    return;
                }
            }
            menuItem.Enabled = false;
        }
    }
}
