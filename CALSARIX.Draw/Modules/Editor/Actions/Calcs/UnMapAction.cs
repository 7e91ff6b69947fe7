/*
 * Clears the atom-to-atom mapping of a reaction by passing the editor's molfile to
 * CaldaDexAPIIO.ClearReactionMapping and loading the returned molfile as a new molecule. The new
 * molecule is moved onto the old centre and recorded as one undo step. Before the call,
 * ActionPerformed warns when there are several reaction arrows, collects every graphics object and
 * creates temporary data Sgroups. Afterwards it adds those objects to the new molecule, removes
 * the temporary sketch-feature Sgroups and copies the old arrow's properties onto the new arrow.
 */
using System;
using System.Collections;
using System.ComponentModel;
using System.Windows.Forms;
using CALSARIX.Draw.Chemistry;
using CALSARIX.Draw.Chemistry.IO;
using CALSARIX.Draw.Modules.Editor.Dialogs;
using CALSARIX.Draw.Nodes;
using CALSARIX.Draw.Renderer.Preferences;
using CALSARIX.Draw.Rendering;
using CALSARIX.Draw.Utils;

namespace CALSARIX.Draw.Modules.Editor.Actions.Calcs
{
	[EditorBrowsable(EditorBrowsableState.Never)]
	public class UnMapAction : ChemistryAction
	{
		/// <summary>
		/// Flag to eliminate the prompting tabs about the rxn arrows for Unmap Action execution.
		/// </summary>
		private static bool bWarn = true;

		public UnMapAction(GenericEditorModule editor, Widget w) : base(editor, w) { }

		public override void ActionPerformed(Object editor, EventArgs action)
		{
			Molecule mol = Editor.Molecule;

			if (bWarn)
			{
				ArrayList rxnArrows = mol.GetChildrenOfType(ReactionArrow.OTYPE);
				// The prompt only appears with more than one arrow; answering No cancels the whole
				// action.
				if (rxnArrows != null && rxnArrows.Count > 1)
				{
					var diag = new MsgBoxEx(Editor.Integrator as Form,
																	ResourceFormatter.GetString("AutoMap_Rxn_Warn") + ResourceFormatter.GetString("YesNo_Question"),
																	"UnMap Multiple Reactions", MsgBoxEx.YES_NO);
					var res = diag.ShowDialog(Editor);
					bWarn = !diag.DontWarn;
					if (res == DialogResult.No)
						return;
				}
			}

			// Molecules that are not reactions are left untouched, although the warning above may
			// still have been shown.
			if (mol.IsReaction())
			{
				Editor.CheckAbbreviationsAreValid();
				// Graphics objects of every type are gathered from the current molecule so they
				// can be added to the molecule that BaseActionPerformed puts in its place.
				var tempObjList = new ArrayList();
				foreach (NodeProperty np in GraphicsObject.AllGraphicsObjectTypes)
				{
					ArrayList objectArray = Editor.Molecule.GetChildrenOfType(np);
					if (objectArray != null)
					{
						tempObjList.AddRange(objectArray);
					}
				}
				var prevrxnarrow = Editor.Molecule.GetChild(ReactionArrow.OTYPE) as ReactionArrow;
				// These Sgroups must exist before BaseActionPerformed reads MolfileString, so the
				// features travel inside the molfile.
				Editor.Molecule.CreateTemporaryDataSgroupForSketchFeature();
				Editor.Molecule.CreateDataSgroupForConfigLabels();
				BaseActionPerformed(editor, action);
				if (tempObjList.Count > 0)
				{
					foreach (GraphicsObject gobj in tempObjList)
					{
						Editor.Molecule.AddChild(gobj);
					}
				}
				// The sketch-feature Sgroups came back inside the returned molfile, so they are
				// stripped from the new molecule as well.
				Editor.Molecule.RemoveTemporaryDataSgroupForSketchFeature();
				var newrxnarrow = Editor.Molecule.GetChild(ReactionArrow.OTYPE) as ReactionArrow;
				if (newrxnarrow != null && prevrxnarrow != null) {
					//Copy the position and layout
					newrxnarrow.CopyProperties(prevrxnarrow);
				}
				Editor.Renderer.Refresh();
			}
		}
		public void BaseActionPerformed(Object editor, EventArgs action)
		{
			string molstring = String.Empty;

			/* The known features are written with the molfile that clears the reaction
				 * mappings, and are removed from the Molecule afterwards
				 */
			string molfile = Editor.MolfileString;
			Editor.Molecule.RemoveTemporaryDataSgroupForSketchFeature();
			Editor.Molecule.RemoveDataSgroupForConfigLabels();
			bool bSuccess = CaldaDexAPIIO.ClearReactionMapping(molfile, out molstring);
			// On failure the editor molecule is not replaced.
			if (bSuccess)
			{
				var newMol = Editor.MolIO.ReadMoleculeFromString(molstring);
				var origMol = Editor.Molecule;

				// The old centre minus the new centre gives the shift that puts the new molecule
				// where the old one was.
				Point3d origPointOfMass = Editor.Molecule.Center;

				if (Editor.Renderer.Preferences.PromptInvalidValence && newMol.AtomCount > 0)
					Editor.GetExceededValenceAtoms(newMol.Atoms);

				Editor.Molecule = newMol;

				Point3d newPointOfMass = Editor.Molecule.Center;

				origPointOfMass.Subtract(newPointOfMass);
				Editor.Molecule.Translate(origPointOfMass.x, origPointOfMass.y);

				Editor.BeginUndoBlock("Chemistry Action");

				Editor.UndoManager.FireUndoableEdit(newMol,
								new SetMoleculeUndoableEdit(Editor, origMol, Editor.Molecule));

				Editor.EndUndoBlock();

				// When atom numbers are on, AtomNumberAction is forced so they are shown for the
				// new molecule.
				if (Editor.DrawingPanel.RendererCanvas.DisplayAtomNumber)
				{
					Editor.GetAction(typeof(AtomNumberAction)).PerformAction("ForceAction", null);
				}

				Editor.Renderer.Refresh();
			}
		}

		public override void MenuPopup(Object sender, EventArgs e)
		{
			// The menu item is enabled only when a molecule is loaded and it is a reaction.
			MenuItem.Enabled = Editor != null && Editor.Molecule != null && Editor.Molecule.IsReaction();
		}
	}
}
