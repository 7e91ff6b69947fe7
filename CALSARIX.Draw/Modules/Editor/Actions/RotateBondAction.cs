/*
 * Aligns one selected bond vertically or horizontally by rotating its whole fragment about the
 * bond's midpoint. MenuPopup enables the menu item only when exactly one bond is selected.
 * ActionPerformed finds that bond the same way and passes it, with the mode taken from the widget,
 * to the static rotation routine. That routine wraps the rotation in a single undo block and then
 * refreshes the canvas.
 */
using System;
using System.Windows.Forms;
using CALSARIX.Draw.Chemistry;
using CALSARIX.Draw.Editor.EditorControl.actions;
using CALSARIX.Draw.Foundation;
using CALSARIX.Draw.Interfaces;
using CALSARIX.Draw.Nodes;
using CALSARIX.Draw.Rendering;
using CALSARIX.Draw.Renderer;
using CALSARIX.Draw.Utils;

namespace CALSARIX.Draw.Modules.Editor.Actions
{
    public class RotateBondAction : EditorAction, IMenuPopupListener
    {
        private ToolStripMenuItem menuItem;
        public ToolStripMenuItem MenuItem
        {
            get { return menuItem; }
            set { menuItem = value; }
        }

        /// <summary>
        /// Read from the widget's "mode" attribute. The value "vertical" selects vertical alignment
        /// and any other string selects horizontal. It stays null when no widget is given.
        /// </summary>
        private string mode;

        public RotateBondAction(GenericEditorModule editor, Widget w) : base(editor, w)
        {
            if (w != null)
            {
                mode = w.GetAttributeValue("mode");
            }
        }


        public void MenuPopup(object sender, EventArgs e)
        {
            Bond bond = null;
            if (Editor.HasTabs)
            {
                // Without tabs the bond stays null, so the menu item is disabled.
                bond = FindSingleSelectedBond(Editor);
            }
            menuItem.Enabled = (bond != null);
        }

        /// <summary>
        /// Scans the selection and skips nodes that are not bonds. It returns null when no bond or
        /// two or more bonds are selected, so a non-null result means exactly one bond. Example: a
        /// selection of {atom, bond1} gives bond1, and {bond1, bond2} gives null.
        /// </summary>
        public static Bond FindSingleSelectedBond(EditorModule editor)
        {
            Bond bond = null;
            if (editor == null)
            {
                return null;
            }
            foreach (Node node in editor.Selection)
            {
                if (node is Bond)
                {
                    if (bond != null)
                    {
                        return null;
                    }
                    bond = (Bond) node;
                }
            }
            return bond;
        }

        public static void RotateFragmentAlignBond(Bond bond, string mode, EditorModule editor, Canvas canvas)
        {
            if (editor == null || canvas == null)
            {
                return;
            }
            // The whole containing fragment is rotated, so its atoms keep their positions relative
            // to each other. A bond with no parent fragment is left untouched.
            Fragment fragment = (Fragment) bond.GetParent(Fragment.OTYPE);
            if (fragment == null)
            {
                return;
            }
            // Groups the rotation into one undo step labelled with the mode. The finally block
            // closes the step even if the rotation throws.
            editor.BeginUndoBlock("Rotate bond to be " + mode);
            try
            {
                Atom a = bond.GetAtom(0);
                Atom b = bond.GetAtom(1);
                double midX = (a.Xyz.x + b.Xyz.x)/2;
                double midY = (a.Xyz.y + b.Xyz.y)/2;
                Point3d mid = new Point3d(midX, midY);
                // Has the midpoint's x and y with z = -1, and is passed to Angle as a reference
                // point out of the drawing plane.
                Point3d perp = new Point3d(mid.x, mid.y, -1);
                double menthod;
                if (mode.Equals("vertical")) //if align vertical
                {
                    // In vertical mode the target is the point on the vertical line through the
                    // midpoint, at the chosen atom's distance from the midpoint. Example: a=(0,0)
                    // and b=(2,2) give mid (1,1). b has y >= 1, so the distance is √2 ≈ 1.414 and
                    // the target is (1, 2.414). The fragment is turned by the angle from b to that
                    // target about mid.
                    Atom atomLow = a.Xyz.y >= midY ? a : b;
                    double midAtomDis = Math.Sqrt(Math.Pow(atomLow.Xyz.x - midX, 2) + Math.Pow(atomLow.Xyz.y - midY, 2));
                    Point3d upAtom = new Point3d(midX, midY + midAtomDis);
                    Point3d lowerAtom = new Point3d(atomLow.Xyz.x, atomLow.Xyz.y);
                    menthod = mid.Angle(lowerAtom, upAtom, perp);

                }
                else //if align horizontal
                {
                    // In horizontal mode the atom whose x is not greater than the midpoint's is
                    // chosen. The target lies the same distance to the left of the midpoint.
                    Atom atomLeft = a.Xyz.x > midX ? b : a; //get left atom
                    double midAtomDis = Math.Sqrt(Math.Pow(atomLeft.Xyz.x - midX, 2) + Math.Pow(atomLeft.Xyz.y - midY, 2));
                    Point3d leftAtom = new Point3d(midX - midAtomDis, midY);
                    Point3d rightAtom = new Point3d(atomLeft.Xyz.x, atomLeft.Xyz.y);
                    menthod = mid.Angle(rightAtom, leftAtom, perp);
                }
                // The PI/180 factor converts Angle's result from degrees to radians, and the value
                // is negated before rotating about the midpoint.
                fragment.Rotate(mid, -menthod * Math.PI / 180);
            }
            finally
            {
                editor.EndUndoBlock();
            }
            canvas.Refresh();
        }

        /// <summary>
        /// Does nothing unless the selection holds exactly one bond.
        /// </summary>
        public override void ActionPerformed(object sender, EventArgs action)
        {
            Bond bond = FindSingleSelectedBond(Editor);
            if (bond == null)
            {
                return;
            }
            RotateFragmentAlignBond(bond, mode, Editor, Editor.DrawingPanel.RendererCanvas);
        }


    }
}
