/*
 * Checks and repairs which atoms belong to sequence residue abbreviations after an edit, and
 * reports whether a modified residue or chain still has the attachment points its sequence
 * position needs. VerifySequenceStructure is the entry point: it marks the residue modified,
 * regrows each abbreviation's atom set through followandadd or UpdateSequenceStructure, then
 * creates cross attachment points and reads back the first and second attachment sgroups to choose
 * a result. GetOtherCrosslinkedResidue and GetListOfCrosslinkedResidue walk attachment points and
 * bonds to find residues joined other than as sequence neighbours. The remaining members tag
 * residues as modified with a MOD class prefix and compare a residue with its library template.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using CALSARIX.Draw.Chemistry.IO;
using CALSARIX.Draw.Nodes;
using CALSARIX.Draw.Utils;
using CALSARIX.Draw.Utils.Abbreviations;

namespace CALSARIX.Draw.Chemistry
{
	public partial class Sgroup:ChemObject
	{
		/// <summary>
		/// Atom type that IsDifferentStructureFromTemplate excludes from its leaving-atom type
		/// check, so a type change on such an atom is not counted as a difference.
		/// </summary>
		private const int AtomTypeRGroup = 259;
		/// <summary>
		/// Atom type that IsNonDefaultStereoStructure requires before it looks at an atom's stereo
		/// group.
		/// </summary>
		private const int AtomTypeCarbon = 6;

		#region verification

		/// <summary>
		/// Verifies sequence abbreviation structure
		/// </summary>
		/// <param name="structureMol">Molecule: structure molecule</param>
		/// <param name="unit">SequenceUnit: used for single residue sequence modification</param>
		/// <param name="unitList">List: used for multiple residue sequence modification</param>
		/// <returns></returns>
		public static SequenceVerificationEnum VerifySequenceStructure(Molecule structureMol, SequenceUnit unit, List<SequenceUnit> unitList)
		{
			Sgroup abbrev = null;

			// Any R-group in the structure stops verification at once with Other.
			if (structureMol.HasRgroup())
				return Sgroup.SequenceVerificationEnum.Other;
			// A non-null unit selects the single-residue path; otherwise a unitList of two or more
			// units selects the chain path, and anything else falls through to Other at the end.
			if (unit != null)
			{
				abbrev = structureMol.GetMainAbbrev();
				// if abbreviation of unit is not found, it must be a crosslink, just return the finding
				if (abbrev != null)
				{
					// The MOD prefix is applied before the atom set is regrown below.
					abbrev.SetSequenceModified();

					ArrayList atoms = abbrev.Atoms;
					// c is read once, so the loop visits only the first c atoms even if
					// followandadd adds atoms to the sgroup.
					int c = atoms.Count;
					for (int i = 0; i < c; i++)
					{
						Atom atom = (Atom)atoms[i];
						if (atom != null && atom.BondCount != 0)
						{
							// Each bond from a residue atom is classified by whether the bond and
							// the atom at its far end belong to the abbreviation.
							foreach (Bond bond in atom.Bonds)
							{
								Atom bondedAtom = bond.GetOtherAtom(atom);
								// check for N/C-Terminal modifications
								// remove attachment points if there is no structure attached (PDB link)
								if (!abbrev.HasChild(bond) && !abbrev.HasChild(bondedAtom))
								{
									AttachmentPointSgroup attach = atom.GetParent(AttachmentPointSgroup.OTYPE) as AttachmentPointSgroup;
									// An attachment atom whose neighbour lies outside has lost its
									// partner, so a point with at most one atom is destroyed; an
									// atom with no attachment point instead pulls the outside
									// fragment into the residue.
									if (attach != null && attach.AttachmentAtom == atom)
									{
										if (attach.AtomCount <= 1)
										{
											attach.Destroy();
										}
									}
									else
										if (attach == null)
										{
											followandadd(abbrev, atoms, bondedAtom, null);
										}
								}
								if (!abbrev.HasChild(bond) && !abbrev.HasChild(bondedAtom))
								{
									followandadd(abbrev, atoms, bondedAtom, null);
								}
								// A bond that is in the sgroup but whose far atom is not, on an
								// atom with no attachment point, now leads to new structure: the
								// bond is dropped and the fragment beyond it is absorbed.
								if (abbrev.HasChild(bond) && !abbrev.HasChild(bondedAtom) && (abbrev.GetAttachmentPointSgroup(atom) == null))
								{
									abbrev.RemoveChild(bond);
									followandadd(abbrev, atoms, bondedAtom, null);
								}
							}
						}
					}
					// Cross attachment points are created after the atom set is regrown and before
					// the attachment sgroups are read back.
					CreateSequenceCrossAttachmentPoint(structureMol);

					SequenceModificationElement.PositionEnum p = unit.GetCurrentPosition();

					// Both attachment sgroups 1 and 2 give Valid; a C-terminal unit needs only the
					// first and gives NTerminalOnly; an N-terminal unit needs only the second and
					// gives CTerminalOnly; any other mix falls to Other at the end.
					if ((abbrev.GetNthAttachSgroup(1) != null) && (abbrev.GetNthAttachSgroup(2) != null))
						return Sgroup.SequenceVerificationEnum.Valid;
					if ((p == SequenceModificationElement.PositionEnum.CTerminal) && (abbrev.GetNthAttachSgroup(1) != null))
						return Sgroup.SequenceVerificationEnum.NTerminalOnly;
					if ((p == SequenceModificationElement.PositionEnum.NTerminal) && (abbrev.GetNthAttachSgroup(2) != null))
						return Sgroup.SequenceVerificationEnum.CTerminalOnly;
				}
				else
				{
					// crosslink
					ArrayList abbrevList = new ArrayList();
					// A crosslink needs exactly two sequence abbreviations; for example, three
					// residues in the structure return Other.
					ArrayList sgs = structureMol.GetChildrenOfType(Sgroup.OTYPE);
					foreach (Sgroup sg in sgs)
						if (sg.IsSequenceAbbreviation())
							abbrevList.Add(sg);
					if (abbrevList.Count != 2)
						return Sgroup.SequenceVerificationEnum.Other;

					// Only the first residue is asked for a partner; null means the link does not
					// reach another residue.
					if ((abbrevList[0] as Sgroup).GetOtherCrosslinkedResidue() == null)
						return Sgroup.SequenceVerificationEnum.InvalideCrossLink;

					// The edited unit must know its crosslinked unit so that each residue can be
					// matched to one of the two units below.
					SequenceUnit crossLinkedUnit = unit.GetCrosslinkedUnit();
					if (crossLinkedUnit == null)
						return Sgroup.SequenceVerificationEnum.Other;

					// Each residue is regrown against the list holding both, so the bond between
					// them is kept as a crosslink and the other residue is not absorbed.
					foreach (Sgroup sgin in abbrevList)
					{
						UpdateSequenceStructure(sgin, abbrevList, structureMol);
						sgin.UpdateConnectingBond();
					}

					CreateSequenceCrossAttachmentPoint(structureMol);
					foreach (Sgroup sgin in abbrevList)
					{
						// A residue missing an attachment point passes only when its unit sits at
						// the matching end: no first point needs the N-terminal position, and no
						// second point needs the C-terminal position.
						if ((sgin.GetFirstAttachPoint() == null) || (sgin.GetSecondAttachPoint() == null))
						{
							SequenceUnit otherUnit = null;
							// Residues are matched to their units by identity first and by display
							// text only when neither unit is linked to the residue.
							if (sgin.RelatedSeqUnit == unit || sgin == unit.RelatedAbbrev)
								otherUnit = unit;
							else
								if (sgin.RelatedSeqUnit == crossLinkedUnit || sgin == crossLinkedUnit.RelatedAbbrev)
									otherUnit = crossLinkedUnit;
							else
							if (sgin.Text == unit.RelatedAbbrev.Text)
								otherUnit = unit;
							else
								if (sgin.Text == crossLinkedUnit.RelatedAbbrev.Text)
									otherUnit = crossLinkedUnit;

							// A residue that matches neither unit cannot be checked, so the result
							// is Other.
							if (otherUnit == null)
								return Sgroup.SequenceVerificationEnum.Other;
							SequenceModificationElement.PositionEnum otherPosition = otherUnit.GetCurrentPosition();

							if ((sgin.GetFirstAttachPoint() == null) && (otherPosition != SequenceModificationElement.PositionEnum.NTerminal))
								return Sgroup.SequenceVerificationEnum.Other;
							if ((sgin.GetSecondAttachPoint() == null) && (otherPosition != SequenceModificationElement.PositionEnum.CTerminal))
								return Sgroup.SequenceVerificationEnum.Other;
						}
					}
					return Sgroup.SequenceVerificationEnum.Valid;
				}
			}
			else
				if (unitList != null && unitList.Count > 1)
				{
					// chain modification
					// verify that the sequence selected matches current sequence
					ArrayList sgs = structureMol.GetChildrenOfType(Sgroup.OTYPE);
					// The first and last residues are those whose neighbour before, or after, is
					// absent or a leaving group; if several qualify, the last one in list order
					// wins.
					Sgroup firstPepSg = null, lastPepSg = null;
					ArrayList seqAbbrevs = new ArrayList();
					int currLength = 0;
					if (sgs != null)
						foreach (Sgroup sg in sgs)
							if (sg.IsSequenceAbbreviation())
								seqAbbrevs.Add(sg);

					foreach (Sgroup sg in seqAbbrevs)
					{
						Sgroup abbA = sg.GetAbbrevPrevious();
						if ((abbA == null) || (abbA.IsLeavingGroup()))
							firstPepSg = sg;
                        Sgroup abbB = sg.GetAbbrevAfter();
						if ((abbB == null) || abbB.IsLeavingGroup())
							lastPepSg = sg;
					}
					if ((firstPepSg != null) && (lastPepSg != null))
					{
						// Counts residues by walking forward from the first until null or a
						// non-sequence sgroup; for example, A-B-C followed by a leaving group
						// gives 3.
						Sgroup jnext = firstPepSg;
						while ((jnext != null) && jnext.IsSequenceAbbreviation())
						{
							currLength++;
							jnext = jnext.GetAbbrevAfter();
						}
					}
					// The chain must match the selection; for example, three residues against four
					// selected units return InvalideCrossLink.
					if (currLength != unitList.Count)
						return Sgroup.SequenceVerificationEnum.InvalideCrossLink;

					// update connection bonds between sequence, this is necessary when we are adding to the middle of
					// an existing sequence. since original abbrev breaks it into two (old)
					if ((firstPepSg == null) || (lastPepSg == null))
						return Sgroup.SequenceVerificationEnum.NoAbbreviation;

					// seqAbbrevs is passed as the sequence list, so bonds to neighbouring residues
					// become chain bonds instead of being absorbed.
					for (int i = 0; i < seqAbbrevs.Count; i++)
					{
						Sgroup sg = seqAbbrevs[i] as Sgroup;
						UpdateSequenceStructure(sg, seqAbbrevs, structureMol);
						sg.UpdateConnectingBond();

						// A crosslink-class residue whose partner is gone is relabelled MOD, and
						// the unit at the same index i in unitList loses its disulfides; an index
						// past the end of unitList skips the disulfide step.
						if (sg.SuperatomClass.StartsWith(CLASS_XLINK_IDENTIFIER))
						{
							if (sg.GetOtherCrosslinkedResidue() == null)
							{
								// For example, a class made of CLASS_XLINK_IDENTIFIER plus a
								// suffix becomes MOD plus the same suffix.
								sg.SuperatomClass = "MOD" + sg.SuperatomClass.Substring(CLASS_XLINK_IDENTIFIER.Length);
								// remove disulfide bond to the amino acid since it is been modified
								if (i >= unitList.Count) continue;
								SequenceUnit unitcysteine = unitList[i];
								if ((unitcysteine != null) && (unitcysteine.GetDisulfide() != null))
								{
									// Every disulfide parent of the unit is destroyed, not only
									// the one GetDisulfide returned.
									ArrayList disulfides = unitcysteine.GetParentsOfType(Disulfide.OTYPE);
									if (disulfides != null)
										for (int k = disulfides.Count - 1; k >= 0; k--)
											(disulfides[k] as Disulfide).Destroy();
								}
							}
						}
					}
					// The chain takes its position from the first unit when that unit is
					// N-terminal, otherwise from the last unit; for example, a chain ending the
					// sequence yields CTerminal from its last unit.
					SequenceModificationElement.PositionEnum p = unitList[0].GetCurrentPosition();
					if (p != SequenceModificationElement.PositionEnum.NTerminal)
						p = unitList[unitList.Count - 1].GetCurrentPosition();

					// This follows the single-residue rule, but attachment 1 is read on the first
					// residue and attachment 2 on the last.
					if ((firstPepSg.GetNthAttachSgroup(1) != null) && (lastPepSg.GetNthAttachSgroup(2) != null))
						return Sgroup.SequenceVerificationEnum.Valid;
					if ((p == SequenceModificationElement.PositionEnum.CTerminal) && (firstPepSg.GetNthAttachSgroup(1) != null))
						return Sgroup.SequenceVerificationEnum.NTerminalOnly;
					if ((p == SequenceModificationElement.PositionEnum.NTerminal) && (lastPepSg.GetNthAttachSgroup(2) != null))
						return Sgroup.SequenceVerificationEnum.CTerminalOnly;
				}
			return Sgroup.SequenceVerificationEnum.Other;
		}
		/// <summary>
		/// Regrows every residue in seqList, each against the same list.
		/// </summary>
		public static void UpdateSequenceStructure(ArrayList seqList, Molecule structureMol)
		{
			foreach (Sgroup sg in seqList)
			{
				UpdateSequenceStructure(sg, seqList, structureMol);
			}

		}
		/// <summary>
		/// Regrows one residue's atom set: it absorbs new structure bonded to the residue, drops
		/// bonds that now lead outside, and turns bonds to other residues in seqList into chain
		/// bonds with cross attachment points. With a null seqList there is no residue check, so
		/// every outside neighbour fragment is absorbed.
		/// </summary>
		public static void UpdateSequenceStructure(Sgroup abbrev, ArrayList seqList, Molecule structureMol)
		{
			ArrayList atoms = abbrev.Atoms;
			int c = atoms.Count;
			for (int i = 0; i < c; i++)
			{
				Atom atom = (Atom)atoms[i];
				if (atom != null && atom.BondCount != 0)
				{
					foreach (Bond bond in atom.Bonds)
					{
						Atom bondedAtom = bond.GetOtherAtom(atom);
						// remove attachment points if there is no structure attached (PDB link)
						if (!abbrev.HasChild(bond) && !abbrev.HasChild(bondedAtom))
						{
							AttachmentPointSgroup attach = atom.GetParent(AttachmentPointSgroup.OTYPE) as AttachmentPointSgroup;
							if (attach != null && attach.AttachmentAtom == atom)
							{
								if (attach.AtomCount <= 1)
								{
									attach.Destroy();
								}
							}
						}
						if (!abbrev.HasChild(bond) && !abbrev.HasChild(bondedAtom))
						{
							// A neighbour inside another listed residue is left alone here and
							// handled by the merge step below.
							if (seqList == null || !seqList.Contains(bondedAtom.GetAbbrevSgroupParent()))
							{
								// An atom with no attachment point absorbs the new fragment; an
								// atom with one only takes the bond, and only when the far atom is
								// the leaving atom of a point attached to this atom.
								if (abbrev.GetAttachmentPointSgroup(atom) == null)
								{
									followandadd(abbrev, atoms, bondedAtom, seqList);
								}
								else
								{
									AttachmentPointSgroup sgp = abbrev.GetAttachmentPointSgroupWithLeavingAtom(bondedAtom);
									if (sgp != null && sgp.AttachmentAtom == atom)
										abbrev.AddChild(bond);
									
								}
							}
						}
						if (abbrev.HasChild(bond) && !abbrev.HasChild(bondedAtom) && (abbrev.GetAttachmentPointSgroup(atom) == null))
						{
							// This is the same drop-and-absorb rule as in VerifySequenceStructure,
							// except that bonds into listed residues are kept.
							if (seqList == null || !seqList.Contains(bondedAtom.GetAbbrevSgroupParent()))
							{
								abbrev.RemoveChild(bond);
								followandadd(abbrev, atoms, bondedAtom, seqList);
							}
						}

						// merge with outside sequences if o/o filter is on
						if (!abbrev.HasChild(bond) && !abbrev.HasChild(bondedAtom) && seqList != null && seqList.Contains(bondedAtom.GetAbbrevSgroupParent()) && !abbrev.IsLeavingGroup())
						{
							bondedAtom.GetAbbrevSgroupParent();
							// The bond to the neighbouring residue becomes part of this residue;
							// the condition above excludes leaving groups.
							abbrev.AddChild(bond);
							AttachmentPointSgroup attach = abbrev.GetAttachmentPointSgroup(atom);
							// A new cross point is made when the atom has no point, or has a full
							// point whose leaving atom is a different atom. The residue atom is
							// added first and the neighbour second, and GetOtherCrosslinkedResidue
							// reads the second atom as the partner.
							if (attach == null || (attach.AtomCount > 1 && attach.LeavingAtom != bondedAtom))
							{
								AttachmentPointSgroup crsp = new AttachmentPointSgroup();
								abbrev.AddChild(crsp);
								structureMol.AddChild(crsp);
								crsp.AddChild(atom);
								crsp.AddChild(bondedAtom);
								// The new point gets an ID above all existing point IDs in this
								// residue.
								crsp.LeavingGroupID = abbrev.GetNextAttachmentGroupID();
								crsp.LeavingGroupPolarity = AttachmentPointSgroup.LeavingGroupPolarityEnum.Cross;
							}
							// Any merge marks the residue as crosslinked.
							abbrev.SetSequenceCrosslink();
						}
					}
				}
			}

		}

		/// <summary>
		/// Returns an ID above every attachment point ID in this sgroup, with a floor of 65. No
		/// points, or a highest ID of 66, return 67; a highest ID of 70 returns 71.
		/// </summary>
		public int GetNextAttachmentGroupID()
		{
			ArrayList attachmentPoints = this.GetChildrenOfType(AttachmentPointSgroup.OTYPE);
			int id = 65;
			if (attachmentPoints != null)
			{
				foreach (AttachmentPointSgroup asg in attachmentPoints)
				{
					if (id < asg.LeavingGroupID)
					{
						id = asg.LeavingGroupID;
					}
				}
			}
			if (id <= 65)
				return (id + 2);
			else
				return (id + 1);
		}

		/// <summary>
		/// Adds the atom and all atoms connected to it to the sgroup
		/// </summary>
		/// <param name="sgroup"></param>
		/// <param name="atoms"></param>
		/// <param name="atom"></param>
		/// <param name="seqList"></param>
		private static void followandadd(Sgroup sgroup, ArrayList atoms, Atom atom, ArrayList seqList)
		{
			if (!atoms.Contains(atom))
			{
				if (seqList == null || !seqList.Contains(atom.GetSequenceParent()))
				{
					sgroup.AddChild(atom);
					foreach (Bond bond in atom.Bonds)
						followandadd(sgroup, atoms, bond.GetOtherAtom(atom), seqList);
				}
			}
		}

		// finds the residue cross-linked to this one
		public Sgroup GetOtherCrosslinkedResidue()
		{
			// Attachment points are checked first and the first partner found is returned;
			// Atoms[1] of a point is its second atom, the far side of the link.
			ArrayList attachmentPoints = this.GetChildrenOfType(AttachmentPointSgroup.OTYPE);
			if (attachmentPoints != null)
			{
				foreach (AttachmentPointSgroup asg in attachmentPoints)
				{
					// A Cross point names the partner directly when its second atom lies in
					// another residue. Otherwise, if that atom is in a leaving group and has more
					// than one bond, the partner is the residue owning the attachment point whose
					// leaving atom is at the far end of another of those bonds.
					if ((asg.LeavingGroupPolarity == AttachmentPointSgroup.LeavingGroupPolarityEnum.Cross) && (asg.AtomCount > 1))
					{
						Atom atom = (Atom)asg.Atoms[1];
						if (atom != null && atom.GetSequenceParent() != null && atom.GetSequenceParent() != this)
							return atom.GetSequenceParent();
						if (atom != null && atom.GetLeavingSgroupParent() != null && atom.BondCount > 1)
						{
							foreach (Bond bond in atom.Bonds)
							{
								if (!bond.HasChild(asg.AttachmentAtom))
								{
									Atom atom2 = bond.GetOtherAtom(atom);
									if (atom2.GetParent(AttachmentPointSgroup.OTYPE) != null)
									{
										AttachmentPointSgroup attach = atom2.GetParent(AttachmentPointSgroup.OTYPE) as AttachmentPointSgroup;
										if (attach.LeavingAtom == atom2 && attach.AttachmentAtom.GetSequenceParent() != null)
											return attach.AttachmentAtom.GetSequenceParent();
									}
								}
							}
						}
					}
					else
						if ((asg.LeavingGroupPolarity == AttachmentPointSgroup.LeavingGroupPolarityEnum.Left) && (asg.AtomCount > 1))
						{
							// Left and Right points normally join sequence neighbours, so the
							// residue behind one counts as a partner only if either side is a
							// linker, if the pair is a cyclic dipeptide, or if the pair is
							// adjacent neither by SequenceID within the fragment nor by unit
							// Index.
							Atom atom = (Atom)asg.Atoms[1];
							if ((atom != null) && (atom.GetSequenceParent() != null))
							{
								Sgroup jsg = atom.GetSequenceParent();
								if (jsg.IsSequenceLinker() || IsSequenceLinker())
									return jsg;

								bool isCyclicDipeptide = IsCyclicDiPeptide(this, jsg);	// cyclc dipeptides are weird

								// For example, SequenceIDs 4 and 5 in the same fragment differ by
								// 1, so that neighbour is skipped, while 4 and 7 return it. Two
								// residues with no unit on the far side and both IDs at zero are
								// also skipped.
								if ((!isCyclicDipeptide && ((jsg.RelatedSeqUnit == null && jsg.SequenceID == 0 && SequenceID == 0) ||
								    (jsg.Fragment == Fragment && Math.Abs(jsg.SequenceID - SequenceID) == 1))) ||
									(!isCyclicDipeptide && jsg.RelatedSeqUnit != null && RelatedSeqUnit != null && Math.Abs(jsg.RelatedSeqUnit.Index - RelatedSeqUnit.Index) == 1))
									continue;
								else
									return jsg;
							}
						}
						else
						{
							if ((asg.LeavingGroupPolarity == AttachmentPointSgroup.LeavingGroupPolarityEnum.Right) && (asg.AtomCount > 1))
							{
								Atom atom = (Atom)asg.Atoms[1];
								if (atom != null)
								{
									Sgroup jsg = atom.GetSequenceParent();
									if (jsg != null)
									{
										if (jsg.IsSequenceLinker() || IsSequenceLinker())
											return jsg;

										bool isCyclicDipeptide = IsCyclicDiPeptide(this, jsg);	// cyclc dipeptides are weird

										// This is the Left test written in negated form: it
										// returns only when neither the IDs nor the unit indexes
										// show adjacency.
										if (isCyclicDipeptide ||
											((jsg.RelatedSeqUnit != null || jsg.SequenceID != 0 || SequenceID != 0) &&
											 (jsg.Fragment != Fragment || Math.Abs(jsg.SequenceID - SequenceID) != 1)))
										{
											if (isCyclicDipeptide ||
												jsg.RelatedSeqUnit == null || RelatedSeqUnit == null ||
											 Math.Abs(jsg.RelatedSeqUnit.Index - RelatedSeqUnit.Index) != 1)
												return jsg;
										}
									}
								}
							}
						}
				}
				// If no point yields a partner, a sequence abbreviation falls back to its bonds: a
				// bond to a residue, with no attachment point on either end atom, counts as a
				// crosslink.
				if (IsSequenceAbbreviation())
				{
					if (BondCount > 0)
					{
						foreach (Bond bond in Bonds)
						{
                            if (bond.AtomCount >= 2)
							{
								Atom a0 = bond.GetAtom(0);
								Atom a1 = bond.GetAtom(1);
								// a is the end atom inside this sgroup, or the second atom when
								// the first is not inside.
								Atom a = HasChild(a0) ? a0 : a1;
								Atom na = bond.GetOtherAtom(a);
								Sgroup jsg = na.GetSequenceParent();
								if (GetAttachmentPointSgroup(a) == null &&
									jsg != null && jsg.GetAttachmentPointSgroup(na) == null)
									return jsg;
							}
					
						}

					}
				}
			}
			return null;
		}

		/// <summary>
		/// Collects partners by the same rules as GetOtherCrosslinkedResidue, without duplicates,
		/// and returns null instead of an empty list when none is found. Unlike that method, it
		/// adds a Cross point's second-atom residue even when that residue is this one, and it adds
		/// a linker neighbour before running the adjacency test.
		/// </summary>
		public ArrayList GetListOfCrosslinkedResidue()
		{
			ArrayList residues = null;
			ArrayList attachmentPoints = this.GetChildrenOfType(AttachmentPointSgroup.OTYPE);
			if (attachmentPoints != null)
			{
				foreach (AttachmentPointSgroup asg in attachmentPoints)
				{
					if ((asg.LeavingGroupPolarity == AttachmentPointSgroup.LeavingGroupPolarityEnum.Cross) && (asg.AtomCount > 1))
					{
						Atom atom = (Atom)asg.Atoms[1];
						if (atom != null && atom.GetSequenceParent() != null)
						{
							if (residues == null)
								residues = new ArrayList();
							if (!residues.Contains(atom.GetSequenceParent()))
								residues.Add(atom.GetSequenceParent());
						}
						if (atom != null && atom.GetLeavingSgroupParent() != null && atom.BondCount > 1)
						{
							foreach (Bond bond in atom.Bonds)
							{
								if (!bond.HasChild(asg.AttachmentAtom))
								{
									Atom atom2 = bond.GetOtherAtom(atom);
									if (atom2.GetParent(AttachmentPointSgroup.OTYPE) != null)
									{
										AttachmentPointSgroup attach = atom2.GetParent(AttachmentPointSgroup.OTYPE) as AttachmentPointSgroup;
										if (attach.LeavingAtom == atom2 && attach.AttachmentAtom.GetSequenceParent() != null)
										{
											if (residues == null)
												residues = new ArrayList();
											if (!residues.Contains(attach.AttachmentAtom.GetSequenceParent()))
												residues.Add(attach.AttachmentAtom.GetSequenceParent());
										}
									}
								}
							}
						}
					}
					else
						if ((asg.LeavingGroupPolarity == AttachmentPointSgroup.LeavingGroupPolarityEnum.Left) && (asg.AtomCount > 1))
						{
							Atom atom = (Atom)asg.Atoms[1];
							if ((atom != null) && (atom.GetSequenceParent() != null))
							{
								Sgroup jsg = atom.GetSequenceParent();
								if (jsg.IsSequenceLinker() || IsSequenceLinker())
								{
									if (residues == null)
										residues = new ArrayList();
									if (!residues.Contains(jsg))
										residues.Add(jsg);
								}

								bool isCyclicDipeptide = IsCyclicDiPeptide(this, jsg);	// cyclc dipeptides are weird

								if ((isCyclicDipeptide || ((jsg.RelatedSeqUnit != null || jsg.SequenceID != 0 || SequenceID != 0) &&
								    (jsg.Fragment != Fragment || Math.Abs(jsg.SequenceID - SequenceID) != 1))) &&
									(isCyclicDipeptide || jsg.RelatedSeqUnit == null || RelatedSeqUnit == null ||
									 Math.Abs(jsg.RelatedSeqUnit.Index - RelatedSeqUnit.Index) != 1))
								{
									if (residues == null)
										residues = new ArrayList();
									if (!residues.Contains(jsg))
										residues.Add(jsg);
								}
							}
						}
						else
						{
							if ((asg.LeavingGroupPolarity == AttachmentPointSgroup.LeavingGroupPolarityEnum.Right) && (asg.AtomCount > 1))
							{
								Atom atom = (Atom)asg.Atoms[1];
								if (atom != null)
								{
									Sgroup jsg = atom.GetSequenceParent();
									if (jsg != null)
									{
										if (jsg.IsSequenceLinker() || IsSequenceLinker())
										{
											if (residues == null)
												residues = new ArrayList();
											if (!residues.Contains(jsg))
												residues.Add(jsg);
										}

										bool isCyclicDipeptide = IsCyclicDiPeptide(this, jsg);	// cyclc dipeptides are weird

										if (isCyclicDipeptide ||
											((jsg.RelatedSeqUnit != null || jsg.SequenceID != 0 || SequenceID != 0) &&
											 (jsg.Fragment != Fragment || Math.Abs(jsg.SequenceID - SequenceID) != 1)))
										{
											if (isCyclicDipeptide ||
												jsg.RelatedSeqUnit == null || RelatedSeqUnit == null ||
											 Math.Abs(jsg.RelatedSeqUnit.Index - RelatedSeqUnit.Index) != 1)
											{
												if (residues == null)
													residues = new ArrayList();
												if (!residues.Contains(jsg))
													residues.Add(jsg);
											}
										}
									}
								}
							}
						}
				}
				if (IsSequenceAbbreviation())
				{
					if (BondCount > 0)
					{
						foreach (Bond bond in Bonds)
						{
							Atom a0 = bond.GetAtom(0);
							Atom a1 = bond.GetAtom(1);
							Atom a = HasChild(a0) ? a0 : a1;
							Atom na = bond.GetOtherAtom(a);
							Sgroup jsg = na.GetSequenceParent();
							if (GetAttachmentPointSgroup(a) == null &&
								jsg != null && jsg.GetAttachmentPointSgroup(na) == null)
							{
								if (residues == null)
									residues = new ArrayList();
								if (!residues.Contains(jsg))
									residues.Add(jsg);
							}
						}
					}
				}
			}
			return residues;
		}

		#endregion
		#region sequence modified


		/// <summary>
		/// True when the superatom class starts with MOD or with the crosslink prefix.
		/// </summary>
		public bool IsSequenceModified
		{
			get
			{
				return SuperatomClass.StartsWith("MOD") || SuperatomClass.StartsWith(CLASS_XLINK_IDENTIFIER);
			}
		}
		/// <summary>
		/// Prefixes MOD on a sequence abbreviation and returns the sgroup that now stands for the
		/// residue. A contracted one-atom residue not named Mod is first converted to full
		/// structure and its unit is repointed to the new sgroup, so callers must use the return
		/// value. A crosslinked residue has its crosslink prefix swapped for MOD.
		/// </summary>
		public Sgroup SetSequenceModified()
		{
			if (IsSequenceAbbreviation() && (!IsSequenceModified))
			{
				//Check if we are dealing with 1 atom abbreviation
				if ((!ExpandedFlag) && (AtomCount == 1) && (((Atom)(Atoms[0])).Name != "Mod"))
				{
					SequenceUnit unit = this.RelatedSeqUnit;
					Sgroup sgNew = ConvertInternalToFullSequence(this, this.GetParent(Molecule.OTYPE) as Molecule);
					if (sgNew != this)  // converted from internal, it will cause problems with all other updates if we don't
					{
						if (unit != null)
							unit.RelatedAbbrev = sgNew;

						if (!sgNew.IsSequenceModified)
							sgNew.SuperatomClass = "MOD" + sgNew.SuperatomClass;
						return sgNew;
					}
				}

				if (!IsSequenceModified)
					SuperatomClass = "MOD" + SuperatomClass;
			}
			else
				if (IsSequenceModified && SuperatomClass.StartsWith(Sgroup.CLASS_XLINK_IDENTIFIER))
					SuperatomClass = "MOD" + SuperatomClass.Substring(Sgroup.CLASS_XLINK_IDENTIFIER.Length);
			return this;
		}
		/// <summary>
		/// A residue that differs from its template, or that carries attached structure, is marked
		/// modified on its unit, or on the sgroup itself when the unit is missing or already
		/// modified. Otherwise, if it has no partner or only itself as partner, a modified unit is
		/// reverted using labelHeight.
		/// </summary>
		public void RefreshSequenceModified(double labelHeight)
		{
			if (Sgroup.IsDifferentStructureFromTemplate(this, Molecule))
			{
				SequenceUnit relatedUnit = this.RelatedSeqUnit;
				if (relatedUnit != null)
				{
					if (!relatedUnit.IsModified)
						relatedUnit.SetModified();
				}
				else
					this.SetSequenceModified();
				return;
			}
			ArrayList others = GetAttachedStructure();
			if (others != null && others.Count > 0)
			{
				SequenceUnit unit = this.RelatedSeqUnit;
				if (unit != null && (!unit.IsModified))
					unit.SetModified();
				else
					this.SetSequenceModified();
				return;
			}
			else
			{
				if ((GetOtherCrosslinkedResidue() == null) || (GetOtherCrosslinkedResidue() == this))
				{

					SequenceUnit unit = this.RelatedSeqUnit;
					if ((unit != null) && (unit.IsModified))
						unit.RemoveModification(labelHeight);
				}
			}
		}
		/// <summary>
		/// Replaces this residue with a single-atom abbreviation named after the first atom of
		/// abbrev, then expands and repositions it. The unit is repointed and marked modified, and
		/// it is aged only on the first change. If no replacement happens, only the MOD prefix is
		/// applied.
		/// </summary>
		public Sgroup MakeSequenceModificationSingleAtom(Sgroup abbrev, double bondLength, double labelHeight)
		{
			if (IsSequenceAbbreviation())
			{
				SequenceUnit unit = this.RelatedSeqUnit;
				Sgroup sgNew = Sgroup.ReplaceAbbreviationWithSingleAtom(this, ((Atom)(abbrev.Atoms[0])).Name, this.Molecule);
				if (sgNew != this)   // if conversion is success, then create sequence abbreviation
				{
					sgNew.RepositionStructureOnExpandContract(true, labelHeight, false);
					sgNew.ExpandedFlag = true;
					if (unit != null)
					{
						unit.RelatedAbbrev = sgNew;
						if (!unit.ModifiedFlag)
						{
							unit.ModifiedFlag = true;
							unit.AgeUp();
						}
					}

					if (!sgNew.IsSequenceModified)
						sgNew.SuperatomClass = "MOD" + sgNew.SuperatomClass;
					return sgNew;
				}
				if (!IsSequenceModified)
					SuperatomClass = "MOD" + SuperatomClass;
			}
			return this;
		}
		/// <summary>
		/// Looks up the residue's template by display name, first under its original class and then
		/// under CLASS_HELMAMINOACID; if no template is found, the result is false.
		/// </summary>
		public static bool IsDifferentStructureFromTemplate(Sgroup sgroup, Molecule m)
		{

			CALSARIX.Draw.Utils.Abbreviations.Abbreviation abbrev = Sgroup.GetAbbreviationWithDisplayName(
			        sgroup.DisplayName, Sgroup.GetOriginalSuperAtomClassName(sgroup.SuperatomClass), true, m);
			
			if (abbrev == null)
			{
				abbrev = Sgroup.GetAbbreviationWithDisplayName(
				        sgroup.DisplayName, Sgroup.CLASS_HELMAMINOACID, true, m);
			}
			if (abbrev != null)
			{
				Molecule seq = new Molecule();
				seq.AddAbbrevSequenceOnly(sgroup);
				Molecule compare = abbrev.MolFileContent;
				if (compare != null)
				{
					// The template is cloned before its attachment points and leaving groups are
					// destroyed below.
					compare = compare.Clone() as Molecule;
					Sgroup compareAbbrev = compare.GetMainAbbrev();
					ArrayList attachs = compare.GetChildrenOfType(AttachmentPointSgroup.OTYPE);
					if (attachs != null)
					{
						// Each template point with a leaving atom is matched to the residue's
						// point with the same ID. A missing leaving atom, a changed leaving atom
						// type (checked only for default stereo and skipped for R-groups and atoms
						// inside a residue), or a leaving atom with more than one bond means the
						// residue changed.
						for (int i = attachs.Count - 1; i >= 0; i--)
						{
							AttachmentPointSgroup asg = attachs[i] as AttachmentPointSgroup;
							if (asg.LeavingAtom != null)     // not cross linkage
							{
								AttachmentPointSgroup asgOrg = sgroup.GetAttachmentPointSgroup(asg.LeavingGroupID);
								if ((!sgroup.IsNonDefaultStereoSequence) && asgOrg != null)
								{
									if (asgOrg.LeavingAtom == null ||
										(asgOrg.LeavingAtom.GetSequenceParent() == null &&
										 asgOrg.LeavingAtom.Type != AtomTypeRGroup &&
										 asg.LeavingAtom.Type != asgOrg.LeavingAtom.Type))
										return true;
								}
								if (asgOrg != null && asgOrg.LeavingAtom != null &&
									asgOrg.LeavingAtom.GetSequenceParent() == null &&
									asgOrg.LeavingAtom.BondCount > 1)
									return true;
							}
							asg.Destroy();
						}
						// A different bond count also means a change, unless the residue has
						// non-default stereo; this runs only when the template had attachment
						// points.
						if (!sgroup.IsNonDefaultStereoSequence && compareAbbrev != null && sgroup.BondCount != compareAbbrev.BondCount)
							return true;
					}

					ArrayList leaving = compare.GetChildrenOfType(Sgroup.OTYPE);
					if (leaving != null)
					{
						for (int i = leaving.Count - 1; i >= 0; i--)
						{
							// i is checked against Count again in case destroying an sgroup
							// shortens the list.
							if (leaving.Count > i)
							{
								Sgroup lsg = leaving[i] as Sgroup;
								if (lsg.IsLeavingGroup())
								{
									lsg.ExpandedFlag = false;
									lsg.Destroy();
								}
							}
						}
					}

					if (sgroup.IsNonDefaultStereoSequence)
					{
						// Each template stereo group takes the residue's stereo type, so stereo
						// type alone cannot make the keys differ.
						ArrayList child = compare.GetChildrenOfType(StereoGroup.OTYPE);
						if (child != null)
						{
							for (int i = child.Count - 1; i >= 0; i--)
							{
								if (child.Count > i)
								{
									StereoGroup st = child[i] as StereoGroup;
									if (st.Type != sgroup.NonDefaultStereoType)
										st.Type = sgroup.NonDefaultStereoType;
								}
							}
						}
					}
					try
					{
						String key1 = String.Empty;
						String key2 = String.Empty;
                        // Different GetNEMAKey results for template and residue mean a change; an
                        // exception while building the keys is ignored and checking continues.
                        key1 = CaldaDexAPIIO.GetNEMAKey(compare);
                        key2 = CaldaDexAPIIO.GetNEMAKey(seq);
                        if (String.Compare(key1, key2, false) != 0) return true;
					}
					catch
					{

					}

					//check sgroup_data
					try
					{
						// A data sgroup anywhere in the molecule that has an atom at exactly the
						// same x and y as a residue atom also counts as a change; exceptions here
						// are ignored and the result is false.
						ArrayList data = m.GetChildrenOfType(Sgroup.OTYPE);
						if (data != null && data.Count > 0)
						{
							bool apply = false;
							for (int i = data.Count - 1; i >= 0; i--)
							{
								if (data.Count > i)
								{
									Sgroup lsg = data[i] as Sgroup;
									if (lsg != null && Sgroup.TYPE_DATA.Equals(lsg.Type))
									{
										// Skip over layout changes
										foreach (Atom sgroupatom in lsg.Atoms)
										{
											foreach (Atom atoms in sgroup.Atoms)
											{
												if (sgroupatom.Xyz.x == atoms.Xyz.x && sgroupatom.Xyz.y == atoms.Xyz.y)
												{
													apply = true;
													break;
												}
											}
										}
									}
								}
								if (apply)
									break;
							}
							if (apply)
								return apply;
						}
					}
					catch { }
				}
			}
			return false;
		}
		/// <summary>
		/// Finds the first carbon stereocentre with at least three bonds whose stereo type is
		/// neither Absolute nor And, stores that type in NonDefaultStereoType and returns true. A
		/// stereocentre with no ChemText parent counts too and records And; one whose text has no
		/// stereo group is skipped.
		/// </summary>
		public bool IsNonDefaultStereoStructure()
		{
			if (Atoms != null)
			{
				foreach (Atom atom in Atoms)
					if (atom.Type == AtomTypeCarbon && atom.BondCount >= 3 && atom.IsStereoCenter())
					{
						ChemText ctext = (ChemText)atom.GetParent(ChemText.OTYPE);
						if (ctext != null)
						{
							StereoGroup group = (StereoGroup)ctext.GetParent(StereoGroup.OTYPE);
							if (group == null)
								continue;
							StereoGroup.StereoGroupType tp = group.Type;
                            if (tp == StereoGroup.StereoGroupType.Absolute || tp == StereoGroup.StereoGroupType.And)
								continue;
							NonDefaultStereoType = tp;
							return true;
						}
						NonDefaultStereoType = StereoGroup.StereoGroupType.And;
						return true;
					}
			}
			return false;
		}

		#endregion
	}
}
