/*
 * Lets the user click a bond to change it. Pressing opens an undo block and hands the event to the
 * base tool; releasing edits the picked bond and closes the block, so each click makes one undo
 * step. The edit reverses a dative coordination arrow, cycles the order of a plain bond, or swaps
 * a wedge or either bond. After a change the tool re-aromatizes a ring molecule, ages both atoms,
 * redraws, and passes over-valent atoms to the editor.
 */
using System.Collections;
using System.Windows.Forms;
using System.ComponentModel;
using CALSARIX.Draw.Chemistry;
using CALSARIX.Draw.Gui;

using CALSARIX.Draw.Nodes;
using CALSARIX.Draw.Rendering;
using EditorModule = CALSARIX.Draw.Modules.Editor.GenericEditorModule;

namespace CALSARIX.Draw.Modules.Editor.Tools {
    /// <summary>
    /// <c>BondOrderTool</c> is a tool that is used to toggle the order of a <c>Bond</c>
    /// that the user interacts with.
    /// </summary>
    [EditorBrowsable(EditorBrowsableState.Never)]
    public class BondOrderTool:EditorTool
    {
        /// <summary>
        /// HandledObjectTypes returns this shared array, so the tool only handles bonds.
        /// </summary>
        internal static NodeProperty[] toolObjectTypes = new NodeProperty[]{Chemistry.Bond.OTYPE};
        public BondOrderTool(EditorModule editor, Widget w):base(editor, w)
        {
        }
        
        public override NodeProperty[] HandledObjectTypes
        {
            get
            {
                return toolObjectTypes;
            }
        }
        
        /// <summary> The mouse was pressed down and the bond order should be incremented by one.
        /// 
        /// </summary>
        /// <param name="e">the mouse event
        /// </param>
        /// <param name="canvasObject">the canvas object
        /// </param>
        /// <returns> <code>true</code> if bond order is successfully changed
        /// </returns>
        public override bool MousePressed(System.Windows.Forms.MouseEventArgs e, CanvasObject canvasObject)
        {
            // This block is closed in the canvas MouseReleased overload, so everything one click
            // changes is undone together.
            if (Editor != null)
            {
                Editor.BeginUndoBlock("bond order change");
            }
            return base.MousePressed(e, canvasObject);
        }
        
        public override bool MouseReleased(System.Windows.Forms.MouseEventArgs e, CanvasObject canvasObject)
        {
            // Forwards to the canvas overload so both release paths share the edit and the closing
            // of the undo block.
            return MouseReleased(e, canvasObject.TheCanvas);
        }
        
        public override bool MouseReleased(System.Windows.Forms.MouseEventArgs e, Canvas canvas)
        {
            
            bool b;
            if (pickedBond != null)
            {
                if (pickedBond.Ring_Bond_Type == Bond.RingBondTypeEnum.SPIROBOND)
                {
                    b = false;
                }
                else if ((pickedBond.Order == Bond.BondTypeEnum.COORDINATION_BOND)
                    && (pickedBond.ZeroOrderBondDisplay == Bond.ZeroOrderBondDisplayEnum.DATIVE ||
                    Editor.prefs.CoordinationBondDefaultDisplay == Renderer.Preferences.DisplayPreferences.CoordinationBondDefaultDisplayType.DATIVE
                    && pickedBond.ZeroOrderBondDisplay == Bond.ZeroOrderBondDisplayEnum.Empty))
                {
                    // manually reverse arrow
                    pickedBond.Swap(false, false);
                    // The bond is a coordination bond shown as dative, either explicitly or, when
                    // it has no per-bond display, through the dative default preference. Because
                    // && binds tighter than ||, the preference only counts when the bond's display
                    // is Empty.
                    b = true;
                }
                else if (pickedBond.Stereo == Bond.StereoBondTypeEnum.Empty)
                {
                    pickedBond.CycleBondOrder();
                    b = true;
                }
                else if (pickedBond.Stereo == Bond.StereoBondTypeEnum.UP || pickedBond.Stereo == Bond.StereoBondTypeEnum.DOWN
                    || pickedBond.Stereo == Bond.StereoBondTypeEnum.EITHER)
                {
                    // Up, down and either wedges are swapped rather than cycled; any other stereo
                    // value leaves b false and nothing changes.
                    pickedBond.Swap(true, false);
                    b = true;
                }
                else
                {
                    b = false;
                }
                if (b)
                {
                    // For a bond inside a ring, the parent molecule's rings are re-aromatized
                    // after the edit.
                    if (pickedBond.GetParentsOfType(Ring.OTYPE) != null)
                    {
                        ((Molecule) pickedBond.GetParent(Molecule.OTYPE)).MakeRingsAromatic();
                    }
                    foreach (object atom in pickedBond.Atoms)
                    {
                        ((Atom) atom).AgeUp();
                    }
                    b = true;
                    // Over-valent atoms are collected before UpdateContents redraws, and the
                    // editor is asked to resolve them only when there is at least one.
                    ICollection exceededValenceAtoms = Editor.GetExceededValenceAtoms(pickedBond);
                    canvas.UpdateContents();
                    if (exceededValenceAtoms != null && exceededValenceAtoms.Count > 0)
                    {
                        Editor.DoValenceChange(exceededValenceAtoms);
                    }
                }
            }
            else
            {
                b = false;
            }
            // Runs whether or not anything changed, balancing the BeginUndoBlock in MousePressed.
            if (Editor != null)
            {
                Editor.EndUndoBlock();
            }
            return b;
        }
    }
}
