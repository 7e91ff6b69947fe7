/*
 * Restores a leaving group on a sequence residue's attachment point. RestoreLeavingGroup resolves
 * the residue's template through SearchTemplate and finds the template's attachment points with
 * the same leaving group ID. For each match it passes that point's second atom and its leaving
 * Sgroup to AddLeavingGroupTo. That method gathers the group's atoms and bonds into a temporary
 * molecule and places it beside the connecting atom according to polarity and sequence direction.
 * It then merges the molecule into the target, bonds it to the connecting atom and rewires the
 * residue, leaving-group and attachment Sgroups. The shorter overload targets the editor's own
 * molecule.
 */
using System.Collections;
using System.ComponentModel;
using System.Drawing.Drawing2D;
using System.Windows.Forms;
using CALSARIX.Draw;
using CALSARIX.Draw.Chemistry;
using CALSARIX.Draw.Nodes;
using CALSARIX.Draw.Rendering;
using CALSARIX.Draw.Utils;

namespace CALSARIX.Draw.Modules.Editor.Tools
{
	/// <summary>
	/// Helpers for restoring leaving groups on sequence residues.
	/// </summary>

	[EditorBrowsable(EditorBrowsableState.Never)]
	public class SequenceSupport
	{
		public static void RestoreLeavingGroup(
			Sgroup seqSgroup, AttachmentPointSgroup attachSgroup, Atom conAtom, EditorModule editor, Molecule mol,
			string tempGroupName, double labelHeight)
		{
			// A null result means no abbreviation was found for the residue; nothing is then
			// added.
			Molecule molecule = SearchTemplate(seqSgroup, true, tempGroupName, editor.TemplateStore);
			if (molecule != null)
			{
				Sgroup parentSgroup = molecule.GetMainAbbrev();
				if (parentSgroup != null)
				{
					ArrayList attachSgroups = parentSgroup.GetChildrenOfType(AttachmentPointSgroup.OTYPE);
					if (attachSgroups != null)
					{
						foreach (AttachmentPointSgroup sgroup in attachSgroups)
						{
							// Every matching point adds one group, so several matches add several
							// groups. AtomCount > 1 guarantees that index 1 exists.
							if ((sgroup.LeavingGroupID == attachSgroup.LeavingGroupID) && (sgroup.AtomCount > 1))
							{
								Atom oneLeavingGroupAtom = (Atom)sgroup.Atoms[1];
								Sgroup leavingGroup = oneLeavingGroupAtom.GetLeavingSgroupParent();
								// Atoms without a leaving Sgroup parent, and groups with no atoms,
								// are skipped.
								if ((leavingGroup != null) && (leavingGroup.AtomCount > 0))
								{
									AddLeavingGroupTo(seqSgroup, attachSgroup, conAtom, leavingGroup, oneLeavingGroupAtom, mol, editor, labelHeight);
								}
							}
						}
					}
				}
			}

		}

		public static void RestoreLeavingGroup(
			Sgroup seqSgroup, AttachmentPointSgroup attachSgroup, Atom conAtom, EditorModule editor,
			string tempGroupName, double labelHeight)
		{

			// Same as the full overload, with editor.Molecule as the target.
			RestoreLeavingGroup(seqSgroup, attachSgroup, conAtom, editor, editor.Molecule, tempGroupName, labelHeight);
		}

		private
		static void AddLeavingGroupTo(Sgroup seqSgroup, AttachmentPointSgroup attachSgroup, Atom conAtom,
			Sgroup leavingGroup, Atom leavingAtom, Molecule currentMol, EditorModule editor, double labelHeight)
		{
			// Collects the group, the leaving atom and each group atom exactly once; HasChild
			// prevents a duplicate when the leaving atom is also among the group's atoms.
			Molecule anotherNewMol = new Molecule();
			anotherNewMol.AddChild(leavingGroup);
			anotherNewMol.AddChild(leavingAtom);

			foreach (Atom anAtom in leavingGroup.Atoms)
			{
				if (!anotherNewMol.HasChild(anAtom))
				{
					anotherNewMol.AddChild(anAtom);
				}
			}

			// Adds each bond touching a group atom, unless it is already present or is itself a
			// child of the leaving Sgroup.
			foreach (Atom possibleLeavingAtom in leavingGroup.Atoms)
			{
				ArrayList bonds = possibleLeavingAtom.GetParentsOfType(Bond.OTYPE);
				if (bonds != null)
				{
					foreach (Bond aBond in bonds)
					{
						if (!anotherNewMol.HasChild(aBond)
							&& !leavingGroup.HasChild(aBond))
						{
							anotherNewMol.AddChild(aBond);
						}
					}
				}
			}

			double bondLen = editor.Renderer.Preferences.StandardBondLength;
			AttachmentPointSgroup.LeavingGroupPolarityEnum polarity = attachSgroup.LeavingGroupPolarity;
			double offsetX = 0.0;
			double offsetY = 0.0;

			bool isReverseSeq = Sgroup.IsReverseDirectionalSequence(seqSgroup);

			// Left on a forward sequence, or Right on a reverse one, gives offsetX = -bondLen.
			// Right forward or Left reverse also allows for label width: with bondLen 1.5,
			// labelHeight 0.4 and Text "Ala", offsetX = 1.5 + 0.4 * 1.5 = 2.1. Cross gives offsetY
			// = bondLen; any other polarity leaves both offsets at zero.
			if (
				((polarity == AttachmentPointSgroup.LeavingGroupPolarityEnum.Left) && !isReverseSeq)
				||
				((polarity == AttachmentPointSgroup.LeavingGroupPolarityEnum.Right) && isReverseSeq)
				)
			{
				offsetX = -bondLen;
			}
			else if (((polarity == AttachmentPointSgroup.LeavingGroupPolarityEnum.Right) && !isReverseSeq)
				 || ((polarity == AttachmentPointSgroup.LeavingGroupPolarityEnum.Left) && isReverseSeq)
				)
			{
				offsetX = bondLen + labelHeight * (seqSgroup.Text.Length * 0.5);
			}

			else if (polarity == AttachmentPointSgroup.LeavingGroupPolarityEnum.Cross)
			{
				offsetY = bondLen;
			}

			double x, y;

			// Expanded or multi-atom residues place the group relative to the connecting atom, and
			// Cross uses the atom's sprout position instead of the offsets. Otherwise the group is
			// placed relative to the residue's DataCoord.
			if (seqSgroup.ExpandedFlag || seqSgroup.AtomCount > 1)
			{
				if (polarity == AttachmentPointSgroup.LeavingGroupPolarityEnum.Cross)
				{
					Point3d sproutLocation = conAtom.GetSensibleSproutPosition(Bond.BondTypeEnum.SINGLE, bondLen);
					x = sproutLocation.x;
					y = sproutLocation.y;
				}
				else
				{
					x = conAtom.Xyz.x + offsetX;
					y = conAtom.Xyz.y + offsetY;
				}
			}
			else
			{
				x = seqSgroup.DataCoord.x + offsetX;
				y = seqSgroup.DataCoord.y + offsetY;
			}

			// add newly cooked up mol to current mol
			Atom newlyAddedLeavingAtom = TemplateSupport.AddTemplateToMolecule(currentMol, anotherNewMol, x, y).Atoms[0] as CALSARIX.Draw.Chemistry.Atom;

			// Don't want to add to sequenceResidue because the leaving groups might attach to the same
			// seq group explanding... which will make this structure look like
			/*
				            this
				           /
				 Structure - leaving group atom for above "this"
				           \
				            that
				           /
				 Structure - leaving group atom for above "that"
				           \
			*/

			//add the leaving group Sgroup instead..
			Sgroup leavingSgroup = (Sgroup)newlyAddedLeavingAtom.GetParent(Sgroup.OTYPE);
			if (leavingSgroup != null)
			{
				leavingSgroup.RemoveChild(newlyAddedLeavingAtom);
				leavingSgroup.AddChild(newlyAddedLeavingAtom);
			}

			// A single bond joins the placed leaving atom to conAtom. It is also made a child of
			// the residue Sgroup.
			Bond connectedBond = Edit.AddBond(currentMol, newlyAddedLeavingAtom, conAtom, Bond.BondTypeEnum.SINGLE);

			seqSgroup.AddChild(connectedBond);
			if (leavingSgroup != null)
			{
				// Only an expanded residue changes the leaving Sgroup's flag; a collapsed residue
				// leaves it as it was.
				if (seqSgroup.ExpandedFlag)
					leavingSgroup.ExpandedFlag = true;

				leavingSgroup.AddChild(connectedBond);
				// Registers the leaving Sgroup with the connecting atom's molecule and fragment
				// when each exists.
				if (conAtom.Molecule != null)
				{
					conAtom.Molecule.AddChild(leavingSgroup);
				}

				if (conAtom.Fragment != null)
				{
					conAtom.Fragment.AddChild(leavingSgroup);
				}
			}

			//remove current connections in attachment sgroups if any
			//keep the first connecting bond
			if (attachSgroup.AtomCount >= 2)
			{
				// Drops the atom at index 1 and keeps the first. The next line appends the newly
				// bonded leaving atom in its place.
				attachSgroup.RemoveChild((Atom)attachSgroup.Atoms[1]);
			}

			attachSgroup.AddChild(connectedBond.GetOtherAtom(conAtom));
			
			// Removes every Molecule parent of the new atom except currentMol.
			ArrayList molecules = newlyAddedLeavingAtom.GetParentsOfType(Molecule.OTYPE);
			if (molecules != null)
			{
				for (int i = molecules.Count - 1; i >= 0; i--)
				{
					Molecule molc = molecules[i] as Molecule;
					if (molc != currentMol)
					{
						newlyAddedLeavingAtom.RemoveParent(molc);
					}
				}
			}
		}

      /// <summary>
      /// Requires a non-empty SuperatomClass. A set DisplayName is looked up with that class;
      /// otherwise Text is matched as a three-letter or one-letter name against the original class
      /// name. Returns the abbreviation's MolFileContent, or null when nothing matches.
      /// </summary>
      public static Molecule SearchTemplate(Sgroup seqSgroup, bool exact, string templateGroupName,TemplateStore tempStore)
		{
			Utils.Abbreviations.Abbreviation abbrvtn = null;
			if (seqSgroup.SuperatomClass.Length > 0)
			{
				if (seqSgroup.DisplayName.Length > 0)
				{
					abbrvtn = Sgroup.GetAbbreviationWithDisplayName(seqSgroup.DisplayName, seqSgroup.SuperatomClass,
						true,seqSgroup.Molecule);
				}
				else
				{
					if (seqSgroup.ThreeLetterDisplay)
					{
						abbrvtn = Sgroup.GetAbbreviationWithDisplayName(seqSgroup.Text,
							Sgroup.GetOriginalSuperAtomClassName(seqSgroup.SuperatomClass), true,seqSgroup.Molecule);
					}
					else
					{
						abbrvtn = Sgroup.GetAbbreviationWithOneLetterDisplayName(seqSgroup.Text,
							Sgroup.GetOriginalSuperAtomClassName(seqSgroup.SuperatomClass), true,seqSgroup.Molecule);
                    }
				}
			}

			if (abbrvtn != null)
			{
				return abbrvtn.MolFileContent;
			}
			
			return null;


		}
	}
}
