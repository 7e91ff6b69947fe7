/*
 * Runs a clean on the editor's molecule through RunScript and swaps the result into the editor in
 * place of the original. Data Sgroups get relative placement, lone-pair settings are copied across
 * from the original, and the new molecule is moved back onto the old centre. Sgroup brackets are
 * then repositioned and the XYZ property is stripped from config labels. The swap is recorded as
 * one undo step, and any fragments reported back through mfComps are selected and flagged in a
 * warning dialog.
 */
using System;
using System.Collections;
using System.ComponentModel;
using System.Linq;
using CALSARIX.Draw.Chemistry;
using CALSARIX.Draw.Modules.Editor.Dialogs;
using CALSARIX.Draw.Rendering.Chemistry;
using CALSARIX.Draw.Utils;
using CALSARIX.Draw.Interfaces;

namespace CALSARIX.Draw.Modules.Editor.Actions.Calcs
{
	[EditorBrowsable(EditorBrowsableState.Never)]
	public class RelativeCleanAction : CleanAction
	{
		/// <summary>
		/// Created on first need inside RunAction and reused on later runs of the same action.
		/// </summary>
		SgroupRendererHelper helper;
		public RelativeCleanAction(GenericEditorModule editor, Widget w) : base(editor, w) { }

		public override void ActionPerformed(Object editor, EventArgs action)
		{
			// Does nothing unless the clean instance is initialized; the wait cursor is disposed
			// when RunAction returns or throws.
			if (Editor.EditorCheshireAccess.CleanIsInitializedInstance)
			{
				Molecule molecule = Editor.Molecule;
				
				using (CALSARIX.Draw.Utils.CWaitCursor waitCursor = new CALSARIX.Draw.Utils.CWaitCursor())
				{
					RunAction(molecule);
				}
			}
		}

		protected void RunAction(Molecule mol) 
		{
			Editor.DrawingPanel.RendererCanvas.UpdateCachedData_All();

			ArrayList mfComps;
			Molecule cleanedMol = null;

			// mfComps is filled by RunScript. A null result, or the same instance as mol, leaves
			// the editor unchanged.
			cleanedMol = RunScript(mol, out mfComps);

			if (cleanedMol != null && cleanedMol != mol)
			{
				ArrayList Sglist = cleanedMol.GetChildrenOfType(Sgroup.OTYPE);
				if (Sglist != null)
				{
					foreach (Sgroup sgroup in Sglist)
					{
						// Data Sgroups placed absolutely are switched to relative placement with a
						// zero offset.
						if (ConstDef.SGP_DAT.Equals(sgroup.Type) && !sgroup.DataRelativePlacementFlag)
						{
							sgroup.DataRelativePlacementFlag = true;
							sgroup.DataCoord = new Utils.Point3d(0, 0);
						}
					}
				}

				// The centre is read before the swap so the new molecule can be moved back onto
				// it. For example, if the old centre is (10,5) and the new one is (12,3), Subtract
				// leaves (-2,2) in orgCenter and Translate shifts the molecule to centre (10,5).
				Point3d orgCenter = Editor.Molecule.Center;

				if (Editor.Renderer.Preferences.PromptInvalidValence && cleanedMol.AtomCount > 0)
					Editor.GetExceededValenceAtoms(cleanedMol.Atoms);

				try
				{
					// Lone-pair counts and styles are copied from non-carbon atoms of the original
					// to atoms in the cleaned molecule with the same name and idNumber. Any
					// exception is swallowed, which leaves the cleaned molecule without the copied
					// values.
					var lonepairs = mol.Atoms.Cast<Atom>().Where(atm => atm.Name != "C" && atm.LonePairStyle > 0);
					if (lonepairs != null)
					{
						foreach (Atom lonepair in lonepairs)
						{
							foreach(Atom atm in mol.Atoms)
							{
								if (!atm.Name.Equals(ConstDef.SYM_C) && atm.LonePairStyle > 0)
								{
									foreach (Atom atm2 in cleanedMol.Atoms)
									{
										if (!atm2.Name.Equals(ConstDef.SYM_C) && atm.Name.Equals(atm2.Name) && atm.idNumber.Equals(atm2.idNumber))
										{
											atm2.LonePairs = atm.LonePairs;
											atm2.LonePairStyle = atm.LonePairStyle;
											break;
										}
									}
								}
							}
							// The outer loop only gates the copy on at least one such atom
							// existing; the break limits it to a single pass.
							break;
						}
					}
				}
				catch
				{
				}
				
				// IsLoadingFile stays set until after EndUndoBlock. NeverResetOnAddMolecule is
				// forced on only for the assignment and then restored to the caller's value.
				Editor.IsLoadingFile = true;
				bool neverResetOnAddMolecule = Editor.Renderer.NeverResetOnAddMolecule;
				Editor.Renderer.NeverResetOnAddMolecule = true;

				Editor.Molecule = cleanedMol;
				Editor.Renderer.NeverResetOnAddMolecule = neverResetOnAddMolecule;

				Point3d newCenter = Editor.Molecule.Center;

				orgCenter.Subtract(newCenter);
				Editor.Molecule.Translate(orgCenter.x, orgCenter.y);

				Editor.BeginUndoBlock("Clean");

				Editor.UndoManager.FireUndoableEdit(cleanedMol, new SetMoleculeUndoableEdit(Editor, mol, Editor.Molecule));

#region New Code to adjust the sngroup properies after clean
				ArrayList cleanedMolSGs = Editor.Molecule.Sgroups;
				if (cleanedMolSGs != null && cleanedMolSGs.Count > 0)
				{
					if (helper == null)
						helper = new SgroupRendererHelper(Editor);

					if (helper != null)
					{
						foreach (Sgroup sg in cleanedMolSGs)
						{
							if (sg.Type != ConstDef.SGP_DAT && sg.Type != ConstDef.SGP_SUP)
							{
								// Brackets of Sgroups that are neither data nor superatom are
								// reset and recomputed unless the Sgroup has exactly four bonds
								// and two points in BracketPointList1.
								if (sg.Bonds == null || sg.Bonds.Count != 4 || sg.BracketPointList1 == null || sg.BracketPointList1.Count != 2)
								{
									sg.ResetBracketCoordinate();
									helper.UpdateBracketsPosition(sg, null, false);
								}
							}
						}
					}
				}
#endregion
				RefreshStereoConfigurationLabels(Editor.Molecule);

				Editor.EndUndoBlock();
				Editor.IsLoadingFile = false;
				Editor.Renderer.Refresh();

				if (mfComps.Count > 0)
				{
					foreach (Fragment mf in mfComps)
						Editor.SelectObject(mf);

					string warnMsg = ResourceFormatter.GetString("CleanErrorConfirm");
					MsgBoxEx message = new MsgBoxEx(Editor.Integrator as System.Windows.Forms.Form, warnMsg, "Clean Error", MsgBoxEx.OK, false);
					message.ShowDialog(Editor);
				}
			}
		}


		/// <summary>
		/// Removes the XYZ property from every ConfigLabel child of mol; a molecule with no labels
		/// is left as is.
		/// </summary>
		void RefreshStereoConfigurationLabels(Molecule mol)
		{
			ArrayList cfglabelList = mol.GetChildrenOfType(ConfigLabel.OTYPE);
			if (cfglabelList != null)
			{
				foreach (object cfglabelObject in cfglabelList)
				{
					ConfigLabel cfgLabel = (ConfigLabel)cfglabelObject;
					cfgLabel.RemoveProperty(ChemGraphicsObject.XYZ);
				}
			}
		}

	}
}
