using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics.CodeAnalysis;

using System.Drawing;
using System.Text;
using System.Windows.Forms;

using CALSARIX.Draw.Chemistry;
using CALSARIX.Draw.Nodes;

using CALSARIX.Draw.Rendering;
using CALSARIX.Draw.Utils;

namespace CALSARIX.Draw.Modules.Editor.Tools
{
    /// <summary>
    /// Tool for Deleting Atom-Atom mapping.
    /// </summary>
    [EditorBrowsable(EditorBrowsableState.Never)]
    public class DeleteAtomAtomMappingTool : EditorTool
    {
        [CleanupHint(CleanupHint.Hint.SetNull)]
        private ArrayList selectedAtoms = new ArrayList();

        [CleanupHint(CleanupHint.Hint.SetNull)]
        private ArrayList lastSelectedObjects;

        [CleanupHint(CleanupHint.Hint.SetNull)]
        private CanvasPolygon lasso;

        internal static NodeProperty[] toolObjectTypes = new NodeProperty[] { CALSARIX.Draw.Chemistry.Atom.OTYPE };

        /// <summary>
        /// Creates a new Tool object.
        /// </summary>
        /// <param name="editor">The editor in which to use the tool.</param>
        /// <param name="w">The controls of the tool.</param>
        public DeleteAtomAtomMappingTool(GenericEditorModule editor, Widget w)
            : base(editor, w)
        {
        }

        /// <summary>
        /// Prepares objects for highlighting (making them selectable). Displays informative messages.
        /// </summary>
        /// <returns>True if highlighting was activated (that is, if the tool selection changed); false if highlighting was already on.</returns>
        public override bool Init()
        {
            // The warning shows only when the tool was newly activated and the editor has tabs, so
            // re-selecting the tool or a plain molecule view stays silent.
            bool ret = base.Init();
            if (ret && Editor.HasTabs && !Editor.Molecule.IsReaction())
            {
                System.Windows.Forms.MessageBox.Show(Editor.Integrator as System.Windows.Forms.Form, CALSARIX.Draw.Utils.ResourceFormatter.GetString("Delete_AAMap_NotRxn"), "Delete Atom-Atom Mapping", MessageBoxButtons.OK, MessageBoxIcon.Warning);
            }
            return ret;
        }

        /// <summary>
        /// Gets the node objects that are affected by the tool.
        /// </summary>
        /// <value>The node properties.</value>
        /// <returns>An array containing the node properties.</returns>
        public override NodeProperty[] HandledObjectTypes
        {
            get
            {
                return toolObjectTypes;
            }
        }

        /// <summary>
        /// Processes the mouse-pressed event.
        /// </summary>
        /// <param name="e">Describes the mouse event.</param>
        /// <param name="canvasObject">The object over which the event occurred.</param>
        /// <returns>Always false.</returns>
        public override bool MousePressed(MouseEventArgs e, CanvasObject canvasObject)
        {
            return MousePressed(e, canvasObject.TheCanvas);
        }

        public override bool MousePressed(MouseEventArgs e, CALSARIX.Draw.Rendering.Canvas d)
        {
            d.Cursor = System.Windows.Forms.Cursors.Cross;
            Highlighting = false;
            Editor.UnselectAll();

            this.lastSelectedObjects = null;

            // A fresh lasso starts at the press point in object coordinates; its fill is
            // Color.Empty so only the outline is drawn, and it is not selectable so hit tests
            // never pick it up.
            this.lasso = new CALSARIX.Draw.Rendering.CanvasPolygon(Color.Empty, d.ContrastingColor);
            this.lasso.Selectable = false;
            this.lasso.AddPoint(d.objectx(e.X), d.objecty(e.Y));

            return false;
        }

        /// <summary>
        /// Processes the mouse-dragged event, performing content-sensitive selection for the chemical objects.
        /// </summary>
        /// <param name="e">Describes the mouse event.</param>
        /// <param name="d">The drawing object in which the event occurred.</param>
        /// <returns>Always true.</returns>
        public override bool MouseDragged(MouseEventArgs e, CALSARIX.Draw.Rendering.Canvas d)
        {
            // The lasso is taken off the canvas before a point is added and put back afterwards,
            // so the canvas redraws the polygon with its new shape.
            if (this.lasso != null)
            {
                d.Remove(this.lasso);
            }

            // Negative mouse coordinates are clamped to zero so a drag past the top or left edge
            // keeps the lasso on the canvas.
            this.lasso.AddPoint(d.objectx(e.X > 0 ? e.X : 0), d.objecty(e.Y > 0 ? e.Y : 0));

            d.Add(this.lasso);

            // The search is recursive, so atoms inside a molecule are found even though the
            // molecule is the canvas object that was hit.
            ArrayList containedObjects = d.FindObjectsContainedBy(this.lasso, true);//true is a recursive search down the chemistry

            this.selectedAtoms.Clear();

            if (containedObjects != null && containedObjects.Count > 0)
            {
                // The loop runs backwards over a copy because each entry is removed as it is
                // visited; containedObjects itself keeps every contained object.
                ArrayList pending = (ArrayList)containedObjects.Clone();
                for (int i = pending.Count - 1; i >= 0; i--)
                {//get down to atoms
                    CALSARIX.Draw.Chemistry.Atom ato = ((CanvasObject)pending[i]).GetRenderedAtom();
                    // Atoms without a mapping number (zero) are not selected, so the lasso only
                    // highlights atoms the release would change.
                    if (ato != null && ato.AtomAtomMappingNumber != 0)
                    {
                        this.selectedAtoms.Add(ato);
                    }//only do this for atoms
                    pending.RemoveAt(i);
                }
            }

            // Objects the previous drag step selected but the lasso no longer contains are
            // unselected, so shrinking the lasso drops them.
            if (this.lastSelectedObjects != null)
            {
                foreach (CanvasObject child in this.lastSelectedObjects)
                {
                    if (containedObjects == null || !containedObjects.Contains(child))
                    {
                        Editor.UnselectObject(child.GetRenderedAtom());
                    }
                }
            }

            Editor.SelectObjects(selectedAtoms);

            this.lastSelectedObjects = containedObjects;

            return true;
        }

        /// <summary>
        /// Processes the mouse-dragged event.
        /// </summary>
        /// <param name="e">Describes the mouse event.</param>
        /// <param name="canvasObject">The object being dragged.</param>
        /// <returns>Always true.</returns>
        public override bool MouseDragged(MouseEventArgs e, CanvasObject canvasObject)
        {
            return MouseDragged(e, canvasObject.TheCanvas);
        }

        /// <summary>
        /// Processes the mouse-released event.
        /// </summary>
        /// <param name="e">Describes the mouse event.</param>
        /// <param name="o">The object over which the event occurred.</param>
        /// <returns>Always true.</returns>
        public override bool MouseReleased(MouseEventArgs e, CanvasObject o)
        {
            // Removing the clicked atom's mapping and the lasso selection's mappings share one
            // undo block, so a single undo restores both.
            if (this.Editor != null)
                this.Editor.BeginUndoBlock("delete atom-atom mapping");

            CALSARIX.Draw.Rendering.Canvas d = o.TheCanvas;
            CALSARIX.Draw.Chemistry.Atom draggedAtom = o.GetRenderedAtom();

            RemoveMapping(d, draggedAtom);
            this.removeSelectionMapping(d);

            if (this.Editor != null)
                this.Editor.EndUndoBlock();
            Highlighting = true;
            // redrawAll is set because removing one number can clear it on several atoms,
            // including the partner atom on the other side of the arrow.
            this.Editor.Molecule.redrawAll = true;

            d.UpdateContents();

            return true;
        }

        /// <summary>
        /// Processes the mouse-released event.
        /// </summary>
        /// <param name="e">Describes the mouse event.</param>
        /// <param name="d">The drawing object over which the event occurred.</param>
        /// <returns>Always true.</returns>
        public override bool MouseReleased(MouseEventArgs e, CALSARIX.Draw.Rendering.Canvas d)
        {
            if (this.Editor != null)
                this.Editor.BeginUndoBlock("delete atom-atom mapping");

            this.removeSelectionMapping(d);

            if (this.Editor != null)
                this.Editor.EndUndoBlock();

            Highlighting = true;
            d.UpdateContents();
            return true;

        }

        /// <summary>
        /// Deletes the AAM numbers of the selected atoms.
        /// </summary>
        /// <param name="d">The canvas.</param>
        private void removeSelectionMapping(CALSARIX.Draw.Rendering.Canvas d)
        {
            // The lasso is taken off the canvas and dropped here so that the next press always
            // starts a new one.
            if (this.lasso != null && d != null)
            {
                d.Remove(lasso);
                lasso = null;
            }

            // The editor selection is read here, not the tool's own list, so this covers whatever
            // is selected at release time; items that are not atoms are skipped.
            ArrayList selectedAtoms = this.Editor.Selection;
            if (selectedAtoms != null && selectedAtoms.Count > 0)
            {
                foreach (object o in selectedAtoms)
                {
                    CALSARIX.Draw.Chemistry.Atom ato = o as CALSARIX.Draw.Chemistry.Atom;
                    if (ato != null)
                    {
                        RemoveMapping(d, ato);
                    }
                }
            }
            if (d != null)
            {
                d.Cursor = System.Windows.Forms.Cursors.Default;

                // Unselecting follows the removal, because the loop above reads the selection.
                Editor.UnselectAll();
            }
        }

        /// <summary>
        /// Removes the mapping from a particular atom.
        /// </summary>
        /// <remarks>
        /// We specifically want to allow for AAM numbers that appear on a mixture of reactant/product atoms.
        /// </remarks>
        /// <param name="d">(CALSARIX.Draw.Rendering.Canvas)</param>
        /// <param name="a">(CALSARIX.Draw.Chemistry.Atom)</param>       
        public static void RemoveMapping(CALSARIX.Draw.Rendering.Canvas d, CALSARIX.Draw.Chemistry.Atom a)
        {
            if (a != null)
            {
 
                // Zero means the atom has no mapping, and nothing is done in that case.
                int replaceeMap = a.AtomAtomMappingNumber;

                if (replaceeMap != 0)
                {
                    // The canvas is cast to MoleculeRenderer without a check, so d must be a
                    // MoleculeRenderer whenever the atom has a mapping number.
                    MoleculeRenderer renderer = (MoleculeRenderer)d;
                    ReactionArrow arrow = (ReactionArrow)renderer.Molecule.GetChild(ReactionArrow.OTYPE);
                    if (arrow != null)
                    {
                        // The reaction is cleaned up first so that the reactant/product test below
                        // works on the current arrow layout.
                        arrow.CleanUpReaction(renderer.Molecule);
                    }

                    ReactionSupport.ObjectReactionType replaceeOnReactant = AtomAtomMappingTool.isAtomOnReactantOrProduct(a, renderer);
                    bool multiDupInRxt = AtomAtomMappingTool.multipleMappingsIsPresent(a, renderer, replaceeMap, replaceeOnReactant);

                    // If the number is not repeated on the atom's side of the reaction, it is
                    // cleared from every atom, so its partner on the other side loses it too. If
                    // the same number appears on several atoms of that side, only this atom loses
                    // it, so the other pairings survive.
                    if (!multiDupInRxt)
                    {

                        RemoveAAMapNum(d, replaceeMap); //updates all atoms with that AAM

                    }
                    else
                    {
                        a.RemoveProperty(Atom.ATOMATOMMAPPINGNUMBER);
                    }
                }
            }
        }

        /// <summary>
        /// Clears the given mapping number from every atom of the renderer's molecule; a number
        /// that no atom carries changes nothing.
        /// </summary>
        public static void RemoveAAMapNum(CALSARIX.Draw.Rendering.Canvas d, int deletedAAMap)
        {
            ArrayList c = ((MoleculeRenderer)d).Molecule.Atoms;

            // The count is read once, so this loop assumes RemoveProperty never adds or removes
            // atoms.
            int count = c.Count;
            for (int i = 0; i < count; i++)
            {
                CALSARIX.Draw.Chemistry.Atom atom = (CALSARIX.Draw.Chemistry.Atom)c[i];
                if (atom != null && atom.AtomAtomMappingNumber == deletedAAMap)
                {
                    atom.RemoveProperty(Atom.ATOMATOMMAPPINGNUMBER);
                }
            }
        }

        /// <summary>
        /// Initializes the tool selection.
        /// </summary>
        public void init()
        {
            Canvas c = Editor.Renderer;
            Editor.UnselectAll();
        }
    }
}
