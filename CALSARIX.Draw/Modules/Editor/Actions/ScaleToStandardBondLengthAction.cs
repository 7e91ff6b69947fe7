/*
 * Rescales structures so each fragment's most common bond length matches the preferred standard
 * bond length, as one undo step. ActionPerformed picks the fragments to scale from the selection,
 * or takes all fragments of the molecule, resizes each about the bottom-left corner of the main
 * molecule's bounding box, then resizes the non-structure objects by the average scale. MenuPopup
 * enables the entry only when the editor has tabs.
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

    public class ScaleToStandardBondLengthAction : EditorAction, IMenuPopupListener
    {
        public ScaleToStandardBondLengthAction(GenericEditorModule editor, Widget w)
            : base(editor, w)
        {
        }
        public override void ActionPerformed(object sender, EventArgs e)
        {
            // Selected fragments are collected and selected atoms counted; other node kinds are
            // ignored.
            ArrayList frags = null;
            int selectedAtoms = 0;

            ArrayList selection = this.Editor.Selection;

            double target = 0;
            double scale = 1.0;
            double fDelX = 0;
            double fDelY = 0;

            if (selection != null)
            {
                foreach (Node n in selection)
                {
                    if (n is Fragment)
                    {
                        if (frags == null)
                        {
                            frags = new ArrayList();
                        }
                        frags.Add(n);
                    }
                    else if (n is Atom)
                    {
                        selectedAtoms++;
                    }
                }
            }

            scale = 1.0d;

            //scale sketch with fulcrum unique for sketch
            BoundingBox bb = this.Editor.Renderer.MainMoleculeBoundingBox;
            // Every resize uses this one fulcrum, so all scaled pieces are measured from the same
            // corner.
            fDelX = bb.Left;
            fDelY = bb.Bottom;

            this.Editor.BeginUndoBlock("scale to Standard Bond Length");

            // With no fragment selected, or with at least as many selected atoms as the molecule
            // has, every fragment of the molecule is scaled instead, except empty ones under a
            // reaction arrow; the index check skips positions beyond the list's current length.
            if (frags == null || selectedAtoms >= this.Editor.Molecule.AtomCount)
            {
                frags = this.Editor.Molecule.GetChildrenOfType(Fragment.OTYPE);

                if (frags != null && frags.Count > 0)
                {
                    for (int i = frags.Count - 1; i >= 0; i--)
                    {
                        if (i < frags.Count)
                        {
                            Node n = frags[i] as Node;
                            if (n.GetParent(ReactionArrow.OTYPE) != null && (n as Fragment).AtomCount <= 0)
                            {
                                frags.Remove(n);
                            }
                        }
                    }
                }
            }
            if (frags != null)
            {
                // The label font size is copied into a static field of Fragment before any resize
                // runs.
                Fragment._atomLabelFontSize = this.Editor.Renderer.prefs.AtomLabelFontSize;
                double totalScale = 0.0;
                foreach (Fragment f in frags)
                {
                    // Fragments whose parent fragment is also in the list are skipped here.
                    Node parent = f.GetParent(Fragment.OTYPE);
                    if (frags.Contains(parent))
                        continue;
                    // Example: standard length 1.5 and most common length 0.75 give scale 2. A
                    // fragment without bonds reuses the scale left by the previous fragment, or
                    // 1.0 for the first.
                    if (f.BondCountAll > 0)
                    {
                        target = f.ModeBondLength;
                        scale = (this.Editor.Renderer.Preferences.StandardBondLength) / target;

                    }
                    totalScale += scale;
                    f.Resize(fDelX, fDelY, scale, scale);
                }
                // The sum is divided by the full list count, skipped entries included, and
                // replaces scale only when positive; the non-structure objects then use it, with
                // the last argument true when nothing is selected.
                totalScale /= frags.Count;
                if (totalScale > 0)
                    scale = totalScale;
            }
            this.Editor.Molecule.ResizNonStructureObjact(
                fDelX, fDelY, scale, scale, selection == null || selection.Count == 0);

            this.Editor.EndUndoBlock();
            this.Editor.Refresh();
            this.Editor.Renderer.Refresh();
        }
        public ToolStripMenuItem MenuItem
        {
            get { return _MenuItem; }
            set
            {
                _MenuItem = value;
            }
        }

        public void MenuPopup(object sender, EventArgs e)
        {
            MenuItem.Enabled = this.Editor.HasTabs;
        }
        private ToolStripMenuItem _MenuItem;
    }
}
