/*
 * Checks the editor's molecule for bad valences with CaldaDexAPIIO.CheckforBadValence. If the
 * count is above zero and a marked-up molfile comes back, that copy temporarily replaces the
 * molecule. The copy takes the original's first reaction arrow properties and graphics objects,
 * and it is aligned on the original's chemical centre. While the copy is shown, the status labels
 * are updated and the action event is fired under temporary display preferences; the original
 * molecule is then put back. A CancelEventArgs caller can suppress the check and is told through
 * Cancel when valences were exceeded. The OK command clears highlighted atoms and hides the
 * properties dialog.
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
using CALSARIX.Draw.Gui;

namespace CALSARIX.Draw.Modules.Editor.Actions.Calcs
{
	[EditorBrowsable(EditorBrowsableState.Never)]
	public class ValenceCheckAction : ChemistryAction
	{
		/// <summary>
		/// Set when valences are exceeded and copied into CancelEventArgs.Cancel at the end of
		/// ActionPerformed.
		/// </summary>
		private bool StopActionPerformedLoop;

		/// <summary>
		/// Static script strings assigned by every constructor call, so each new instance writes
		/// the same values.
		/// </summary>
		public static string VALCNTSCRPT = String.Empty;
		public static string VALEXPTSCRPT = String.Empty;

		/// <summary>
		/// Widget command names. The first three are registered as updateable labels; OK is handled
		/// in CommandPerformed.
		/// </summary>
		public const string EXCEEDTEXT = "exceedText";
		public const string CORRECTTEXT = "correctText";
		public const string RXNERROR = "rxnerror";
		public const string OK = "ok";

		// The valenceExceeded bool helps to avoid the correctMessage label to be displayed.
		private bool valenceExceeded = false;

		public ValenceCheckAction(GenericEditorModule editor, Widget w) : base(editor, w)
		{
			string[] updCmds = { EXCEEDTEXT, CORRECTTEXT, RXNERROR };
			UpdateableCmds = updCmds;
			try
			{
				VALCNTSCRPT = "CALSARIXDrawValenceCheck(\"\");\n";
				VALEXPTSCRPT = "CALSARIXDrawValenceCheck(\"export\");\n";
			}
			catch { Console.WriteLine("Unable to read script"); }
		}

		public override void ActionPerformed(Object editor, EventArgs action)
		{
			int valcnt = 0;
			var molecule = Editor.Molecule;
			// Captured before any swap; the marked-up copy is shifted so its chemical centre
			// matches this point.
			var cofS = molecule.ChemicalCenter;
			
			ReactionArrow rxnArrow = null;
			ArrayList rxnArrows = molecule.GetChildrenOfType(ReactionArrow.OTYPE);
			// Only the first reaction arrow is used for copying properties onto the copy.
			if (rxnArrows != null && rxnArrows.Count > 0)
				rxnArrow = rxnArrows[0] as ReactionArrow;
			
			// Check to see if the sender is the checkstructure menu item. If it's not, skip the script.
			var ce = action as CancelEventArgs;

			// Return shortly if no changes has been made since the last update.
			if (ce == null || ce != null && !ce.Cancel)
			{
				StopActionPerformedLoop = false;
				bool Success = false;
				valenceExceeded = false;
				String initialExceedCount = null;
				this.Editor.CheckAbbreviationsAreValid();
				String molString = this.Editor.MolfileString;
				// Serializes the valence check among all callers locking on the ChemistryAction
				// type.
				lock (typeof(ChemistryAction))
				{
					string countStr = String.Empty;
					string tempStr = String.Empty;
					bool bSuccess = CaldaDexAPIIO.CheckforBadValence(molString, this.Editor.Molecule.IsReaction(), out countStr, out tempStr);
					if (bSuccess)
					{
						// Parses the text before the first space of countStr as the exceeded
						// count, so "3 atoms" gives 3. countStr must contain a space.
						String subTotal = countStr.Substring(0, countStr.IndexOf(" "));
						if (Int32.Parse(subTotal) > 0)
						{
							valcnt = Int32.Parse(subTotal);
							valenceExceeded = true;
							StopActionPerformedLoop = true;

							if (!String.IsNullOrEmpty(tempStr))
							{
								var mol1 = this.Editor.Molecule;
								var tempObjList = new ArrayList();
								foreach (NodeProperty np in GraphicsObject.AllGraphicsObjectTypes)
								{
									ArrayList objectArray = mol1.GetChildrenOfType(np);
									if (objectArray != null)
										tempObjList.AddRange(objectArray);
								}
								mol1.isReplacedWithClone = true;
								var mol2 = this.Editor.MolIO.ReadMoleculeFromString(tempStr);
								mol2.isReplacedWithClone = true;
								//Copy the reaction arrow position of the origmol to mol2
								if (rxnArrow != null)
								{
									var mol2RxnArrow = mol2.GetChild(ReactionArrow.OTYPE) as ReactionArrow;
									mol2RxnArrow.CopyProperties(rxnArrow);
                  mol2RxnArrow.Layout = true;
								}

								if (this.Editor.Renderer.Preferences.PromptInvalidValence && mol2.AtomCount > 0)
									this.Editor.GetExceededValenceAtoms(mol2.Atoms);

								// The view is kept while the highlighted copy stands in, as in the other molecule swaps.
								bool never = Editor.Renderer.NeverResetOnAddMolecule;
								Editor.Renderer.NeverResetOnAddMolecule = true;
								this.Editor.Molecule = mol2;
								Editor.Renderer.NeverResetOnAddMolecule = never;

								// Worked example: if cofS is (4,2) and cofE is (1,1), newCenter
								// becomes (3,1) and the copy is shifted by that amount.
								var cofE = mol2.ChemicalCenter;
								var newCenter = new Point3d(cofS);
								newCenter.Subtract(cofE);

								Editor.Molecule.Translate(newCenter.x, newCenter.y);

								// The gathered objects are added after the translation, so they
								// keep the positions they had in the original.
								if (tempObjList.Count > 0)
								{
									foreach (GraphicsObject graphicsObject in tempObjList)
										mol2.AddChild(graphicsObject);
								}
								this.Editor.Renderer.Refresh();
							}
							else
							{
								Console.WriteLine("CytaTor couldn't unload molecule successfully!");
							}
						}
						else
						{
							valenceExceeded = false;
							StopActionPerformedLoop = false;
						}
					}
					else
					{
						// Success is set only when the service call fails; it makes the RXNERROR
						// label show countStr and hides CORRECTTEXT.
						Success = true;
						initialExceedCount = countStr;
						Console.WriteLine("count was not successful");
					}
				}

				// Each updateable label is updated in turn. A widget whose component is not a
				// Label returns from the whole method, which also skips the event firing and the
				// restore of the original molecule.
				if (UpdateableCmds != null)
				{
					foreach (String cmd in UpdateableCmds)
					{
						Widget w = GetUpdateableWidget(cmd);

						String wcmd = w.Command;
						if (!(w.Component is Label))
							return;

						Label wlab = (Label)w.Component;
						HighlightInfo highlightInfo = (HighlightInfo)this.Editor.Molecule.GetChild(HighlightInfo.OTYPE);
						if (highlightInfo != null)
						{
							ArrayList atomArray = highlightInfo.GetChildrenOfType(Atom.OTYPE);
							// Exceed label text is rebuilt as the count plus everything from the
							// first space of the current text; "0 atoms exceed" with valcnt 5
							// becomes "5 atoms exceed". If valences were exceeded but no
							// highlighted atoms exist, the labels are left as they are.
							if (this.valenceExceeded == true && atomArray != null && atomArray.Count > 0)
							{
								if (EXCEEDTEXT.Equals(wcmd))
								{
									String exceedText = wlab.Text;
									String resultExceedText = valcnt.ToString() + exceedText.Substring(exceedText.IndexOf(" "), exceedText.Length - exceedText.IndexOf(" "));
									wlab.Text = resultExceedText;
									wlab.Visible = true;
								}
								else if (CORRECTTEXT.Equals(wcmd))
								{
									wlab.Visible = false;
								}
								else if (RXNERROR.Equals(wcmd))
								{
									wlab.Visible = false;
								}
							}
						}
						// Without exceeded valences, the exceed label is hidden and exactly one of
						// CORRECTTEXT and RXNERROR is shown, chosen by whether the call failed.
						if (highlightInfo == null || this.valenceExceeded == false)
						{
							if (EXCEEDTEXT.Equals(wcmd))
							{
								wlab.Visible = false;
							}
							else if (CORRECTTEXT.Equals(wcmd))
							{
								if (Success)
								{
									wlab.Visible = false;
								}
								else
								{
									wlab.Visible = true;
								}
							}
							else if (RXNERROR.Equals(wcmd))
							{
								if (Success == false)
								{
									wlab.Visible = false;
								}
								else
								{
									if (initialExceedCount != null)
										wlab.Text = initialExceedCount;
									wlab.Visible = true;
								}
							}
						}
					}
				}

				// While the event fires, scaling is forced to ScaleToStdBondAbs and the highlight
				// dot width to 0.1, with change events suppressed around each change. Both values
				// are restored afterwards, and the Reset redraws with the temporary width.
				if (valenceExceeded == true)
				{
					DisplayPreferences prefs = this.Editor.Renderer.Preferences;
					prefs.EnablePropertiesChangedEvent(false);
					StructureScalingMode scalingMode = prefs.StructureScalingMode;
					bool scalingChanged = false;
					if (scalingMode != StructureScalingMode.ScaleToStdBondAbs)
					{
						scalingChanged = true;
						prefs.StructureScalingMode = StructureScalingMode.ScaleToStdBondAbs;
					}
					double atomLabelWidth = this.Editor.Renderer.Preferences.AtomHighlightDotWidth;
					this.Editor.Renderer.Preferences.AtomHighlightDotWidth = 0.1;
					prefs.EnablePropertiesChangedEvent(true);
					this.Editor.Renderer.Reset(); // the canvas objects are drawn again with the dot width
					this.FireActionPerformedEvent(this.Editor, action);
					prefs.EnablePropertiesChangedEvent(false);
					if (scalingChanged)
					{
						prefs.StructureScalingMode = scalingMode;
					}
					this.Editor.Renderer.Preferences.AtomHighlightDotWidth = atomLabelWidth;
					prefs.EnablePropertiesChangedEvent(true);
				}
				else
				{
					this.FireActionPerformedEvent(this.Editor, action);
				}
			}
			if (ce != null)
			{
				if (StopActionPerformedLoop)
				{
					ce.Cancel = true;
				}
			}
			// Puts the original molecule back if a copy was swapped in, reapplying the valence
			// prompt to it and keeping the view through NeverResetOnAddMolecule.
			if (molecule != Editor.Molecule)
			{
				if (Editor.Renderer.Preferences.PromptInvalidValence && molecule.AtomCount > 0)
					Editor.GetExceededValenceAtoms(molecule.Atoms);

				bool never = Editor.Renderer.NeverResetOnAddMolecule;
				Editor.Renderer.NeverResetOnAddMolecule = true;
				this.Editor.Molecule = molecule;
				Editor.Renderer.NeverResetOnAddMolecule = never;
			}
			return;
		}
		public override void CommandPerformed(CommandEventArgs ce)
		{
			String cmd = ce.Command;
			if (OK.Equals(cmd))
			{
				// Highlighted atoms are only cleared when the last check found exceeded valences;
				// the dialog is hidden either way.
				if (valenceExceeded)
				{
					HighlightInfo highlightInfo = (HighlightInfo)this.Editor.Molecule.GetChild(HighlightInfo.OTYPE);
					if (highlightInfo != null)
					{
						ArrayList atomArray = highlightInfo.GetChildrenOfType(Atom.OTYPE);
						if (atomArray != null && atomArray.Count > 0)
						{
							// Walking from the end keeps the remaining indices valid if the list
							// shrinks as children are removed.
							for (int atmIdx = atomArray.Count - 1; atmIdx >= 0; atmIdx--)
							{
								var atm = (Atom)atomArray[atmIdx];
								highlightInfo.RemoveChild(atm);
							}
						}
						this.Editor.Renderer.Refresh();
					}
				}
				closeDialog(ce);
			}
		}
		private void closeDialog(CommandEventArgs ce)
		{
			// Looks for a PropertiesDialog above the command's widget. Without one nothing
			// happens; otherwise a visible dialog is hidden, not closed.
			var widgetTree = Widget.GetAncestortWidgetOfType(ce.Widget, typeof(PropertiesDialog));
			if (widgetTree != null)
			{
				PropertiesDialog pd = (PropertiesDialog)widgetTree.Component;
				if (pd != null)
				{
					if (pd.Visible)
					{
						pd.Visible = false;
					}
				}
			}
		}
	}
}
