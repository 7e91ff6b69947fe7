/*
 * Runs automatic atom-atom mapping on a reaction drawn in the editor and swaps in the mapped
 * structure. ActionPerformed may first warn when more than one reaction arrow is present. It then
 * saves the graphics objects and the current reaction arrow, adds temporary data S-groups, and
 * calls BaseActionPerformed. BaseActionPerformed takes the molfile text and passes it to
 * CaldaDexAPIIO.DoReactionMapping; on success it replaces the editor's molecule as one undoable
 * edit. ActionPerformed then adds the saved graphics objects back, copies the old arrow's
 * properties onto the new arrow and turns mapping display on. MenuPopup enables the menu item only
 * for reactions.
 */
using CALSARIX.Draw.Modules.Editor.Dialogs;
using CALSARIX.Draw.Utils;
using System.Collections;
using System.ComponentModel;
using System.Windows.Forms;
using CALSARIX.Draw.Chemistry.IO;
using CALSARIX.Draw.Chemistry;
using CALSARIX.Draw.Nodes;
using CALSARIX.Draw.Renderer.Preferences;
using System;
using CALSARIX.Draw.Rendering;

namespace CALSARIX.Draw.Modules.Editor.Actions.Calcs
{
    using Molecule = CALSARIX.Draw.Chemistry.Molecule;
    using Point3d = CALSARIX.Draw.Utils.Point3d;

    /// <summary>
    /// AutoMapAction provides atom-atom mapping related actions
    /// </summary>
    [EditorBrowsableAttribute(EditorBrowsableState.Never)]
    public class AutoMapAction : ChemistryAction
    {
        /// <summary>
        /// Whether to warn before mapping multiple reactions
        /// </summary>
        private static bool bWarn = true;

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="editor">editor with the atom action</param>
        /// <param name="w">widget with the action</param>
        public AutoMapAction(GenericEditorModule editor, Widget w)
            : base(editor ,w)
        {
        }

        /// <summary>
        /// Performs Auto Map action
        /// </summary>
        /// <param name="editor">editor to perform this action</param>
        /// <param name="action">The action event</param>
        public override void ActionPerformed(object editor, System.EventArgs action)
        {
            Molecule mol = this.Editor.Molecule;
            // bWarn is static, so once the user ticks the dialog's don't-warn option, the warning
            // is skipped for every AutoMapAction instance for the rest of the process.
            if (bWarn)
            {
                ArrayList arrowlst = mol.GetChildrenOfType(ReactionArrow.OTYPE);
                // The warning appears only with two or more arrows; with one arrow or none,
                // mapping goes straight on.
                if (arrowlst != null && arrowlst.Count > 1)
                {
                    MsgBoxEx mb = new MsgBoxEx(this.Editor.Integrator as Form, ResourceFormatter.GetString("AutoMap_Rxn_Warn")
                        + ResourceFormatter.GetString("YesNo_Question"), "AutoMap Multiple Reactions", 2);
                    DialogResult dr = mb.ShowDialog(this.Editor);
                    // The don't-warn choice is stored whichever button was pressed; only No stops
                    // the mapping.
                    bWarn = !mb.DontWarn;
                    if (dr == DialogResult.No)
                        return;
                }
            }
            if (mol.IsReaction())
            {
                this.Editor.CheckAbbreviationsAreValid();
                ArrayList nodelist = new ArrayList();
                // Graphics objects of every registered type are collected before the molecule can
                // be replaced, so they can be added back to whatever molecule the editor holds
                // afterwards.
                foreach (NodeProperty type in CALSARIX.Draw.Chemistry.GraphicsObject.AllGraphicsObjectTypes)
                {
                    ArrayList tmplist = this.Editor.Molecule.GetChildrenOfType(type);
                    if (tmplist != null)
                        nodelist.AddRange(tmplist);
                }
                // The current arrow is kept so its properties can be copied onto the arrow of the
                // mapped molecule.
                ReactionArrow arrow = this.Editor.Molecule.GetChild(ReactionArrow.OTYPE) as ReactionArrow;
                // These temporary data S-groups are removed again in
                // BaseActionPerformed, after the molfile is written.
                this.Editor.Molecule.CreateTemporaryDataSgroupForSketchFeature();
                this.Editor.Molecule.CreateDataSgroupForConfigLabels();
                BaseActionPerformed(editor, action);
                if (nodelist.Count > 0)
                {
                    foreach (GraphicsObject go in nodelist)                                    // Restore graphics objects
                        this.Editor.Molecule.AddChild(go);
                }
                // BaseActionPerformed removed these S-groups only from the molecule that existed
                // before mapping, but the molfile was taken while they were present, so they are
                // removed again from the molecule that is current now.
                this.Editor.Molecule.RemoveTemporaryDataSgroupForSketchFeature();
                ReactionArrow newarrow = this.Editor.Molecule.GetChild(ReactionArrow.OTYPE) as ReactionArrow;
                // Properties are copied only when both an old and a new arrow exist.
                if (newarrow != null && arrow != null)
                    newarrow.CopyProperties(arrow);
                // Display is switched on only if it was Off, so any other display mode the user
                // chose is kept.
                if (this.Editor.Renderer.Preferences.AtomAtomDisplayMode == AtomAtomMappingDisplayMode.Off)
                    this.Editor.Renderer.Preferences.AtomAtomDisplayMode = AtomAtomMappingDisplayMode.On;
                this.Editor.Renderer.Refresh();
            }
        }

        /// <summary>
        /// Performs the reaction mapping and replaces the molecule
        /// </summary>
        /// <param name="editor">editor to perform this action</param>
        /// <param name="action">The action event</param>
        public void BaseActionPerformed(object editor, System.EventArgs action)
        {
            string mapPPMolstr = string.Empty;
            // The molfile text is taken before the temporary S-groups are removed, so the text
            // sent for mapping includes them.
            string molfile = this.Editor.MolfileString;
            this.Editor.Molecule.RemoveTemporaryDataSgroupForSketchFeature();
            this.Editor.Molecule.RemoveDataSgroupForConfigLabels();
            // On failure nothing below runs, so the editor keeps its molecule and no undo entry is
            // made.
            if (CaldaDexAPIIO.DoReactionMapping(molfile, out mapPPMolstr))
            {
                Molecule curMol = this.Editor.MolIO.ReadMoleculeFromString(mapPPMolstr);
                Molecule oldMol = this.Editor.Molecule;
                Point3d oldCenter = this.Editor.Molecule.Center;
                // Valence is checked on the mapped atoms only when the preference asks for it and
                // the molecule has atoms.
                if (this.Editor.Renderer.Preferences.PromptInvalidValence && curMol.AtomCount > 0)
                    this.Editor.GetExceededValenceAtoms(curMol.Atoms);
                this.Editor.Molecule = curMol;
                Point3d newCenter = this.Editor.Molecule.Center;
                // The new molecule is shifted so its center lands where the old one was: old
                // center (5, 3) and new center (1, 1) give a translation of (4, 2).
                oldCenter.Subtract(newCenter);
                this.Editor.Molecule.Translate(oldCenter.x, oldCenter.y);
                this.Editor.BeginUndoBlock("Chemistry Action");
                // The edit records both the old and the new molecule inside its own block, so one
                // undo restores the unmapped structure.
                this.Editor.UndoManager.FireUndoableEdit(curMol, new SetMoleculeUndoableEdit(this.Editor, oldMol, this.Editor.Molecule));
                this.Editor.EndUndoBlock();
                // Atom numbers are recomputed for the new molecule when they are being shown.
                if (this.Editor.DrawingPanel.RendererCanvas.DisplayAtomNumber)
                    this.Editor.GetAction(typeof(AtomNumberAction)).PerformAction("ForceAction", null);
                this.Editor.Renderer.Refresh();
            }
        }

        /// <summary>
        /// Fired when the menu holding Auto Map pops up
        /// </summary>
        /// <param name="sender">The object sending the action</param>
        /// <param name="e">The event containing the action</param>
        public override void MenuPopup(object sender, System.EventArgs e)
        {
            MenuItem.Enabled = (Editor != null && Editor.Molecule != null && Editor.Molecule.IsReaction());
        }                            
    }
}
