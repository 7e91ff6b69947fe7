/*
 * Positions and queries abbreviation and sequence Sgroups. When an abbreviation's label text
 * changes length, RepositionStructureOnTextChange walks the group's crossing bonds and shifts each
 * outside neighbour sideways through TranslateConnectedAtom. That method gathers the reachable
 * part of the structure with GetConnectedPartOfAtoms and the recursive IncludeSamePartOfAtoms,
 * moves it, and then clears the cached bracket point lists of other Sgroups that own moved atoms.
 * Static helpers decide whether an atom or bond is hidden in a contracted abbreviation, compute
 * bracket endpoints and flood-fill the atoms between brackets. Further members find extreme atoms,
 * measure label heights across the lines of a sequence, and classify data Sgroups by their field
 * description.
 */
using System;
using System.Collections;

using CALSARIX.Draw.Chemistry;
using CALSARIX.Draw.Nodes;
using CALSARIX.Draw.Renderer;
using CALSARIX.Draw.Utils;
using System.Linq;
using CALSARIX.Draw.Utils.Abbreviations;
using System.ComponentModel;

namespace CALSARIX.Draw.Chemistry
{
	public partial class Sgroup : ChemObject
	{
		/// <summary>
		/// Shifts structure hanging off an abbreviation horizontally after its label text grew or
		/// shrank by textLengthDiff characters. Only TYPE_ABBREV groups are handled; any other type
		/// returns at once.
		/// </summary>
		public void RepositionStructureOnTextChange(int textLengthDiff, double labelHeight)
		{
			if (Type != TYPE_ABBREV)
			{
				return;
			}

			Point3d superTerminalCoord = DataCoord;
			// Crossing bonds are the Bond children of this Sgroup; each one is handled on its own.
			ArrayList crossingBonds = GetChildrenOfType(Bond.OTYPE);
			if (crossingBonds != null && crossingBonds.Count > 0)
			{
				for (int i = 0; i < crossingBonds.Count; i++)
				{
					Bond cb = (Bond)crossingBonds[i];
					Atom attachAtom;
					// The end atom that is not a child of this group is the one that may move.
					if (cb.GetAtom(0).HasParent(this))
					{
						cb.GetAtom(0);
						attachAtom = cb.GetAtom(1);
					}
					else
					{
						cb.GetAtom(1);
						attachAtom = cb.GetAtom(0);
					}

					// A neighbour hidden inside another contracted abbreviation is judged by that
					// abbreviation's label position, not by its own coordinates.
					Sgroup sgroup = attachAtom.GetContractedSuperParent();
					Point3d attachAtomCoord;
					if (sgroup != null)
					{
						attachAtomCoord = sgroup.DataCoord;
					}
					else
					{
						attachAtomCoord = attachAtom.Xyz;
					}

					bool translate;
					// Bonds in a crossing group move their neighbour only when it is not in a
					// sequence. Other bonds move it only when it lies roughly to the right of
					// DataCoord, as tested by IsHorizontalToRight, so neighbours above, below or
					// to the left stay put.
					if (IsBondInCrossingGroup(cb))
					{
						translate = attachAtom.GetSequenceParent() == null;
					}
					else
					{
						translate = IsHorizontalToRight(superTerminalCoord, attachAtomCoord);
					}

					if (translate)
					{
						// Half a label height per changed character: textLengthDiff 2 with
						// labelHeight 0.3 gives deltax 0.3, and a negative diff moves the
						// neighbour left. endAtLineEnd true stops the move at wrapping sequence
						// bonds.
						double deltax = labelHeight * (textLengthDiff * 0.5);
						this.TranslateConnectedAtom(attachAtom, cb, deltax, 0, true);
					}
				}
			}
		}

		/// <summary>
		/// True when pb lies right of pa within a narrow band: the direction from pa to pb must
		/// have positive x and a y component strictly between -0.4 and 0.4. Example: a direction of
		/// (0.95, 0.32) passes, while (0.71, 0.71) fails, as does any leftward direction.
		/// </summary>
		bool IsHorizontalToRight(Point3d pa, Point3d pb)
		{
			Point3d unitVector = Point3d.UnitVector(pa, pb);

			if (unitVector.y < 0.4 && unitVector.y > -0.4 && unitVector.x > 0)
			{
				return true;
			}
			return false;
		}

		/// <summary>
		/// Overload that lets atoms belonging to this group into the moved part.
		/// </summary>
		void TranslateConnectedAtom(Atom atom, Bond conBond, double deltax, double deltay, bool endAtLineEnd)
		{
			TranslateConnectedAtom(atom, conBond, deltax, deltay, endAtLineEnd, true);
		}

		/// <summary>
		/// Moves atom and the part reachable from it without crossing conBond by (deltax, deltay).
		/// Nothing moves when atom is null, or when endAtLineEnd is set and conBond is a wrapping
		/// sequence bond; cyclic bonds are a subset of those. Afterwards, Sgroups other than this
		/// one that own a moved atom have both bracket point lists set to null, while this group's
		/// own lists are left as they are.
		/// </summary>
		void TranslateConnectedAtom(Atom atom, Bond conBond, double deltax, double deltay, bool endAtLineEnd, bool includeThis)
		{
			if (atom == null)
			{
				return;
			}

			bool isWrappingSequenceBond = IsWrappingSequenceBond(conBond, 0.7, 0);
			bool isCyclicBond = isWrappingSequenceBond && AppearsToBeCyclicBond(conBond);
			if (endAtLineEnd && (isWrappingSequenceBond || isCyclicBond))
			{
				return;
			}

			// Two lookups with the atoms in opposite order; a Cross-polarity result from either
			// one stops the move when atom belongs to a sequence.
			AttachmentPointSgroup apSgroup = GetAttachmentPointSgroup(conBond.GetOtherAtom(atom), atom);
			if (apSgroup != null && apSgroup.LeavingGroupPolarity == AttachmentPointSgroup.LeavingGroupPolarityEnum.Cross && atom.GetSequenceParent() != null)
			{
				return;
			}

			AttachmentPointSgroup apSgroupOtherAtom = GetAttachmentPointSgroupOfGivenAtom(atom, conBond.GetOtherAtom(atom));
			if (apSgroupOtherAtom != null && apSgroupOtherAtom.LeavingGroupPolarity == AttachmentPointSgroup.LeavingGroupPolarityEnum.Cross && atom.GetSequenceParent() != null)
			{
				return;
			}

			// The part is collected before any coordinate changes. IncludeSamePartOfAtoms rejects
			// atoms whose parent is the picked bond, so atom itself is moved explicitly on the
			// next line rather than through the list.
			ArrayList connectedSub = GetConnectedPartOfAtoms(conBond, atom, endAtLineEnd, includeThis);

			atom.Translate(deltax, deltay);

			// Translate connected sub
			ArrayList relatedParents = null;
			// Each Sgroup other than this one that owns a moved atom is gathered once, so its
			// brackets are invalidated only after every atom has moved.
			foreach (Atom a in connectedSub)
			{
				a.Translate(deltax, deltay);
				ArrayList parents = a.GetParentsOfType(OTYPE);
				if (parents != null)
				{
					foreach (Sgroup other in parents)
					{
						if (other != this)
						{
							if (relatedParents == null)
							{
								relatedParents = new ArrayList();
							}

							if (relatedParents.IndexOf(other) < 0)
							{
								relatedParents.Add(other);
							}
						}
					}
				}
			}

			if (relatedParents != null)
			{
				foreach (Sgroup sgroup in relatedParents)
				{
					ArrayList bkList1 = sgroup.GetArrayListProperty(BRACKETPOINTLIST1);
					ArrayList bkList2 = sgroup.GetArrayListProperty(BRACKETPOINTLIST2);

					// Only lists that are present are set to null; groups without bracket points
					// get no property write.
					if (bkList1 != null)
					{
						sgroup.SetProperty(BRACKETPOINTLIST1, null);
					}

					if (bkList2 != null)
					{
						sgroup.SetProperty(BRACKETPOINTLIST2, null);
					}
				}
			}
		}

		/// <summary>
		/// Overload that lets atoms belonging to this group into the result.
		/// </summary>
		public ArrayList GetConnectedPartOfAtoms(Bond pickedBond, Atom selectedAtom, bool endAtLineEnd)
		{
			return GetConnectedPartOfAtoms(pickedBond, selectedAtom, endAtLineEnd, true);
		}

		// GetConnectedPartOfAtoms를 종단 bond를 제외하고, 종단 bond 후의 모든 atom과 sgroup을 ArrayList에 담아 return 한다.
		public ArrayList GetConnectedPartOfAtoms(Bond pickedBond, Atom selectedAtom, bool endAtLineEnd, bool includeThis)
		{
			// Returns null only for a null atom; otherwise a possibly empty list. Each bond of
			// selectedAtom other than pickedBond seeds a recursive walk. With endAtLineEnd,
			// wrapping sequence bonds are skipped unless this group runs in reverse direction, and
			// cyclic wrapping bonds are always skipped.
			if (selectedAtom == null)
			{
				return null;
			}
			ArrayList selectedAtoms = new ArrayList();
			ArrayList conBonds = selectedAtom.Bonds;
			if (conBonds != null)
			{
				for (int i = 0, size = conBonds.Count; i < size; i++)
				{
					Bond conBond = (Bond)conBonds[i];

					bool isWrappingSequenceBond = IsWrappingSequenceBond(conBond, 0.7, 0);
					bool isCyclicBond = isWrappingSequenceBond && AppearsToBeCyclicBond(conBond);

					if (conBond != pickedBond)
					{
						if (endAtLineEnd && isWrappingSequenceBond && !IsReverseDirectionalSequence(this))
						{
							continue;
						}
						if (isCyclicBond)
						{
							continue;
						}

						Atom otherAtom = conBond.GetOtherAtom(selectedAtom);

						//According to ChemDraw3.2, in the case of the pair ('cross') connection,
						//those two atoms shoud be considered invisible to 'GetConnectedPartOfAtoms'
						ArrayList apSgroups = selectedAtom.GetParentsOfType(AttachmentPointSgroup.OTYPE);
						// A Cross-polarity attachment point group of selectedAtom whose attachment
						// and leaving atoms both sit on this bond hides the far side, provided its
						// second atom is in a sequence and is one of this bond's ends; the walk
						// then does not enter that branch.
						if (apSgroups != null && apSgroups.Count > 0)
						{
							foreach (AttachmentPointSgroup apsgroup in apSgroups)
							{
								if (conBond.HasChild(apsgroup.AttachmentAtom) && conBond.HasChild(apsgroup.LeavingAtom))
								{
									if (apsgroup.LeavingGroupPolarity.Equals(AttachmentPointSgroup.LeavingGroupPolarityEnum.Cross))
									{
										if (apsgroup.AtomCount > 1)
										{
											Atom caAtom = (Atom)apsgroup.Atoms[1];
											if (caAtom.GetSequenceParent() != null)
											{
												if (caAtom == otherAtom || caAtom == selectedAtom)
												{
													otherAtom = null;
													break;
												}
											}
										}
									}
								}
							}
						}

						if (otherAtom != null)
						{
							IncludeSamePartOfAtoms(otherAtom, selectedAtoms, pickedBond, endAtLineEnd, includeThis);
						}
					}
				}
			}
			return selectedAtoms;
		}

		// GetConnectedPartOfAtoms의 보조메소드로서,
		// 선택된 Atom과 연결된 Atom과 Sgroup을 ArrayList에 담아 return 한다.

		ArrayList IncludeSamePartOfAtoms(Atom atom, ArrayList selectedAtoms, Bond pickedBond, bool endAtLineEnd, bool includeThis)
		{
			// Depth-first walk that adds atom and everything reachable from it, sharing
			// selectedAtoms as both result and visited set. Already-listed atoms and atoms whose
			// parent is pickedBond stop the walk. With includeThis false, children of this group
			// stop it too and are neither added nor walked through.
			if (atom != null && selectedAtoms.IndexOf(atom) < 0 && !atom.HasParent(pickedBond))
			{
				if (!includeThis && HasChild(atom))
				{
					return selectedAtoms;
				}

				if (selectedAtoms != null)
				{
					selectedAtoms.Add(atom);
				}

				// A remembered attachment point group must be neither Left nor Right polarity and
				// have at least two atoms; if several qualify, the last one wins.
				ArrayList parents = atom.GetParentsOfType(AttachmentPointSgroup.OTYPE);

				AttachmentPointSgroup apSgroup = null;
				if (parents != null)
				{
					foreach (AttachmentPointSgroup apsgroup in parents)
					{
						if (!apsgroup.LeavingGroupPolarity.Equals(AttachmentPointSgroup.LeavingGroupPolarityEnum.Left) &&
							!apsgroup.LeavingGroupPolarity.Equals(AttachmentPointSgroup.LeavingGroupPolarityEnum.Right) && apsgroup.AtomCount > 1)
						{
							apSgroup = apsgroup;
						}
					}
				}

				ArrayList conBonds = atom.Bonds;

				if (conBonds != null)
				{
					// Bonds without exactly two atoms are destroyed first. The loop runs
					// backwards, and the index check guards against the list getting shorter as
					// bonds are destroyed.
					for (int i = conBonds.Count - 1; i >= 0; i--)
					{
						if (i < conBonds.Count)
						{
							Bond conBond = (Bond) conBonds[i];
							if (conBond.AtomCount != 2) conBond.Destroy();
						}
					}

					for (int i = 0, size = conBonds.Count; i < size; i++)
					{
						Bond conBond = (Bond)conBonds[i];
						conBond.GetOtherAtom(atom);
						if (conBond.AtomCount != 2)
						{
							conBond.Destroy();
							continue;
						}
						bool isWrappingSequenceBond = IsWrappingSequenceBond(conBond, 0.7, 0);
						bool isCyclicBond = isWrappingSequenceBond && AppearsToBeCyclicBond(conBond);

						if (conBond != pickedBond)
						{
							// Unlike GetConnectedPartOfAtoms, wrapping sequence bonds are skipped
							// whenever endAtLineEnd is set, whatever the sequence direction.
							if (endAtLineEnd && isWrappingSequenceBond)
							{
								continue;
							}

							if (isCyclicBond)
							{
								continue;
							}

							// The far atom is not entered when it is one of the remembered group's
							// first two atoms and belongs to a sequence.
							bool anotherAtomBelongsToSameAAg = false;
							if (apSgroup != null)
							{
								if (apSgroup.Atoms[0] == conBond.GetOtherAtom(atom) && (apSgroup.Atoms[0] as Atom).GetSequenceParent() != null
									|| apSgroup.Atoms[1] == conBond.GetOtherAtom(atom) && (apSgroup.Atoms[1] as Atom).GetSequenceParent() != null)
								{
									anotherAtomBelongsToSameAAg = true;
								}
							}

							if (anotherAtomBelongsToSameAAg == false)
							{
								if (!selectedAtoms.Contains(conBond.GetOtherAtom(atom)))
									IncludeSamePartOfAtoms(conBond.GetOtherAtom(atom), selectedAtoms, pickedBond, endAtLineEnd, includeThis);
							}
						}
					}
				}
			}
			return selectedAtoms;
		}

		/// <summary>
		/// Resets the bracket coordinates of every other Sgroup that is a child of any Fragment
		/// ancestor of this group; this group's own bracket is not reset.
		/// </summary>
		public void UpdateConnectedSgroupBracket()
		{
			ArrayList parents = GetAncestors(Fragment.OTYPE);
			if (parents != null)
			{
				foreach (Fragment fragment in parents)
				{
					ArrayList sgroups = fragment.GetChildrenOfType(OTYPE);
					if (sgroups != null)
					{
						foreach (Sgroup sgroup in sgroups)
						{
							if (sgroup != this)
							{
								sgroup.ResetBracketCoordinate();
							}
						}
					}
				}
			}
		}

		/// <summary>
		/// Centroid of the group's atoms plus both ends of each crossing bond, with each atom
		/// counted once. Example: atoms at (0,0) and (2,0) and a crossing bond reaching (4,0) give
		/// (2,0,0). With no atoms, the freshly built Point3d is returned unchanged.
		/// </summary>
		internal virtual Point3d AverageBasisAtomPos(Sgroup sgroup)
		{
			Point3d avgBasisAtomPosition = new Point3d();
			ArrayList crossingBonds = sgroup.GetChildrenOfType(Bond.OTYPE);
			ArrayList basisAtoms = sgroup.GetChildrenOfType(Atom.OTYPE);
			if (crossingBonds != null)
			{
				for (int i = 0, size = crossingBonds.Count; i < size; i++)
				{
					Bond cb = (Bond)crossingBonds[i];
					if (basisAtoms.IndexOf(cb.GetAtom(0)) < 0)
					{
						basisAtoms.Add(cb.GetAtom(0));
					}
					if (basisAtoms.IndexOf(cb.GetAtom(1)) < 0)
					{
						basisAtoms.Add(cb.GetAtom(1));
					}
				}
			}
			if (basisAtoms != null)
			{
				int basisAtomCount = basisAtoms.Count;
				if (basisAtomCount > 0)
				{
					for (int i = 0; i < basisAtomCount; i++)
					{
						Atom atom = (Atom)basisAtoms[i];
						avgBasisAtomPosition.Add(atom.Xyz);
					}
					avgBasisAtomPosition.x /= basisAtomCount;
					avgBasisAtomPosition.y /= basisAtomCount;
					avgBasisAtomPosition.z /= basisAtomCount;
				}
			}

			return avgBasisAtomPosition;
		}

		/// <summary>
		/// Decides whether a node is hidden inside a contracted abbreviation. With displaySinCys, a
		/// sulfur atom whose sequence parent is a Cys sequence counts as outside. Abbreviation and
		/// data Sgroups themselves never count as inside. An atom counts when any parent Sgroup is
		/// an abbreviation with ExpandedFlag false, and a bond counts as BondInContractedAbbrev
		/// decides; any other node is outside.
		/// </summary>
		public static bool ObjectInContractedAbbrev(Node obj, bool displaySinCys)
		{
			string type;

			if (displaySinCys && obj is Atom && (obj as Atom).Type == (int)ELEMENTS.SULFUR)
			{
				Sgroup parentOfBasisAtom = (obj as Atom).GetSequenceParent();
				if (parentOfBasisAtom != null && parentOfBasisAtom.IsCysSequence)
				{
					return false;
				}
			}
			string objType = (string)obj.GetProperty(TYPE);
			if (TYPE_ABBREV.Equals(objType) || TYPE_DATA.Equals(objType))
			{
				return false;
			}

			if (obj is Atom)
			{
				ArrayList parentSgroups = obj.GetParentsOfType(OTYPE);
				if (parentSgroups != null)
				{
					for (int i = 0; i < parentSgroups.Count; i++)
					{
						Sgroup parent = (Sgroup)parentSgroups[i];
						type = parent.Type;
						if (CALSARIX.Draw.Chemistry.Sgroup.TYPE_ABBREV.Equals(type) && !parent.ExpandedFlag)
						{
							return true;
						}
					}
				}
			}

			if (obj is Bond && BondInContractedAbbrev(obj as Bond))
			{
				return true;
			}
			return false;
		}

		public static bool ObjectInContractedAbbrev(Node obj)
		{
			return ObjectInContractedAbbrev(obj, false);
		}

		/// <summary>
		/// True when either end atom is inside a contracted abbreviation and the bond is not a
		/// connecting bond. Bonds held as children of a non-nested abbreviation therefore stay
		/// outside.
		/// </summary>
		public static bool BondInContractedAbbrev(Bond bond)
		{
			ArrayList atoms = bond.Atoms;
			if (atoms != null)
			{
				foreach (Atom atom in atoms)
				{
					if (ObjectInContractedAbbrev(atom) && !IsConnectingBond(bond))
					{
						return true;
					}
				}
			}
			return false;
		}

		/// <summary>
		/// True when another contracted abbreviation contains all of this group's atoms and is
		/// either an ancestor of this group or has more atoms than it. Non-abbreviation groups
		/// always return false.
		/// </summary>
		public bool AbbrevNestedInContractedAbbrev()
		{
			string type = (string)GetProperty(TYPE);
			if (!TYPE_ABBREV.Equals(type))
			{
				return false;
			}

			Atom atom = (Atom)GetChild(Atom.OTYPE);
			if (atom != null)
			{
				ArrayList sgs = atom.GetParentsOfType(OTYPE);
				if (sgs != null)
				{
					ArrayList result = new ArrayList();
					// Candidates are copied so that the removals below never touch the atom's own
					// parent list.
					for (int i = sgs.Count - 1; i >= 0; i--)
					{
						Sgroup sgroup = (Sgroup)sgs[i];
						result.Add(sgroup);
					}

					for (int i = result.Count - 1; i >= 0; i--)
					{
						Sgroup sg = (Sgroup)result[i];
						if (sg == this || !TYPE_ABBREV.Equals(sg.Type) || sg.ExpandedFlag)
						{
							result.RemoveAt(i);
						}
					}

					// The first pass drops this group, non-abbreviations and expanded groups. The
					// second drops any candidate missing one of this group's atoms. The third
					// drops non-ancestors with no more atoms than this group, so an equal-sized
					// sibling does not count.
					if (result.Count > 0)
					{
						ArrayList atoms = GetChildrenOfType(Atom.OTYPE);
						for (int i = result.Count - 1; i >= 0; i--)
						{
							Sgroup sg = (Sgroup)result[i];
							for (int j = 0, size = atoms.Count; j < size; j++)
							{
								atom = (Atom)atoms[j];
								if (!sg.HasChild(atom))
								{
									result.RemoveAt(i);
									break;
								}
							}
						}

						for (int i = result.Count - 1; i >= 0; i--)
						{
							Sgroup sg = (Sgroup)result[i];
							if (!HasParent(sg) && sg.AtomCount <= AtomCount)
							{
								result.RemoveAt(i);
							}
						}
					}

					if (result.Count > 0)
					{
						return true;
					}
				}
			}
			return false;
		}

		/// <summary>
		/// True when some parent of the bond is an abbreviation Sgroup that is not itself nested in
		/// a contracted abbreviation; ExpandedFlag is not checked here.
		/// </summary>
		public static bool IsConnectingBond(Bond bond)
		{
			ArrayList parents = bond.GetParentsOfType(OTYPE);
			if (parents != null)
			{
				for (int i = 0; i < parents.Count; i++)
				{
					Sgroup parent = (Sgroup)parents[i];
					String type = parent.Type;
					if (TYPE_ABBREV.Equals(type) && !parent.AbbrevNestedInContractedAbbrev())
					{
						return true;
					}
				}
			}
			return false;
		}

		/// <summary>
		/// Counts must match and every atom of sg1 must be a child of sg2. Two empty groups return
		/// false.
		/// </summary>
		public static bool HasSameAtoms(Sgroup sg1, Sgroup sg2)
		{
			if (sg1.AtomCount == 0 || sg1.AtomCount != sg2.AtomCount)
			{
				return false;
			}
			foreach (Atom atom in sg1.Atoms)
			{
				if (!sg2.HasChild(atom))
				{
					return false;
				}
			}
			return true;
		}

		/// <summary>
		/// Two bracket endpoints across the bond from insideAtom to outsideAtom, centred 40% of the
		/// way from inside to outside. Half the molecule's average bond length, or 0.425 when that
		/// is zero, is halved again as the offset passed to NormalToLine, and the endpoints sit on
		/// either side of the reference point. Example: inside (0,0), outside (1,0) and average
		/// length 1 give reference (0.4,0) and a 0.25 offset.
		/// </summary>
		public static ArrayList GetBracketPositions(Molecule mol, Atom insideAtom, Atom outsideAtom, Sgroup theSgroup)
		{
			Point3d outPoint = outsideAtom.Xyz;
			Point3d inPoint = insideAtom.Xyz;

			double refpointx = inPoint.x + 0.4 * (outPoint.x - inPoint.x);
			double refpointy = inPoint.y + 0.4 * (outPoint.y - inPoint.y);

			double bondLength = 0.5 * mol.AverageBondLength;
			if (bondLength == 0)
			{
				bondLength = 0.425;
			}

			Point3d normal = Point3d.NormalToLine(outPoint.x, outPoint.y, inPoint.x, inPoint.y, 0.5 * bondLength);

			double bp1x = refpointx + normal.x;
			double bp1y = refpointy + normal.y;

			double bp2x = refpointx - normal.x;
			double bp2y = refpointy - normal.y;

			Point3d p1 = new Point3d(bp1x, bp1y);
			Point3d p2 = new Point3d(bp2x, bp2y);

			return new ArrayList() { p1, p2 };
		}

		/// <summary>
		/// Returns an empty list for null InsideAtoms; otherwise it returns the union of the flood
		/// fills from each inside atom, each fill stopping at OutsideAtoms.
		/// </summary>
		public static ArrayList FindAtomsWithinBrackets(ArrayList InsideAtoms, ArrayList OutsideAtoms)
		{
			ArrayList Atoms = new ArrayList();

			if (InsideAtoms == null)
			{
				return Atoms;
			}

			foreach (Atom insideatom in InsideAtoms)
			{
				PropagateInsideness(Atoms, insideatom, InsideAtoms, OutsideAtoms);
			}
			return Atoms;
		}

		public override void AddChild(Node newChild)
		{
			base.AddChild(newChild);
		}

		/// <summary>
		/// Recursive flood fill over bonds. Each neighbour not in OutsideAtoms is added before
		/// recursing, so the list doubles as the visited set and rings end the recursion. Atoms in
		/// MultiEndAtomParents are recursed into directly, and the starting atom is appended last
		/// if no path has reached it yet. A null OutsideAtoms lets the fill cover the whole
		/// connected structure.
		/// </summary>
		static void PropagateInsideness(ArrayList Atoms, Atom insideatom, ArrayList InsideAtoms, ArrayList OutsideAtoms)
		{
			if (insideatom.Bonds != null)
			{
				foreach (Bond otherbond in insideatom.Bonds)
				{
					Atom otheratom = otherbond.GetOtherAtom(insideatom);
					if (OutsideAtoms == null || !OutsideAtoms.Contains(otheratom))
					{
						if (!Atoms.Contains(otheratom))
						{
							Atoms.Add(otheratom);
							PropagateInsideness(Atoms, otheratom, InsideAtoms, OutsideAtoms);
						}
					}
				}
			}

			if (insideatom.MultiEndAtomParents != null)
			{
				foreach (Atom otheratom in insideatom.MultiEndAtomParents)
				{
					PropagateInsideness(Atoms, otheratom, InsideAtoms, OutsideAtoms);
				}
			}

			if (!Atoms.Contains(insideatom))
			{
				Atoms.Add(insideatom);
			}
		}

		// get the left most atom of the sgroup

		public Atom GetLeftmostAtom()
		{
			// Smallest x among Atoms, with ties keeping the earlier atom; null for an empty group.
			Atom leftAtom = null;

			if (Atoms != null && AtomCount > 0)
			{
				foreach (Atom atom in Atoms)
				{
					if (leftAtom == null)
					{
						leftAtom = atom;
					}
					else
					{
						if (atom.Xyz.x < leftAtom.Xyz.x)
						{
							leftAtom = atom;
						}
					}
				}

				return leftAtom;
			}
			return null;
		}

		/// <summary>
		/// Largest x among Atoms, with ties keeping the earlier atom; null for an empty group.
		/// </summary>
		public Atom GetRightmostAtom()
		{
			Atom rightAtom = null;

			if (Atoms != null && AtomCount > 0)
			{
				foreach (Atom atom in Atoms)
				{
					if (rightAtom == null)
					{
						rightAtom = atom;
					}
					else
					{
						if (atom.Xyz.x > rightAtom.Xyz.x)
						{
							rightAtom = atom;
						}
					}
				}

				return rightAtom;
			}
			return null;
		}

		/// <summary>
		/// Distance from DataCoord up to the highest related atom, where a smaller y is higher.
		/// Crossing bonds contribute their end that lies inside this group. If that atom is the
		/// first of a multi-atom attachment point group and has a bond, the length of its first
		/// bond is added. Contracted sequence abbreviations report 0. Example: DataCoord y 5, top
		/// atom y 3 and bond length 1.5 give 3.5.
		/// </summary>
		public double GetUpperHeightSequence()
		{
			Point3d p3d = DataCoord;
			Atom atom = GetTopmostAtom();

			ArrayList bonds = GetChildrenOfType(Bond.OTYPE);
			if (bonds != null)
			{
				foreach (Bond bo in bonds)
				{
					Atom aa = bo.GetAtom(0).HasParent(this) ? bo.GetAtom(0) : bo.GetAtom(1);
					if (aa.Xyz.y < atom.Xyz.y)
					{
						atom = aa;
					}
				}
			}

			if (atom != null)
			{
				Bond bond = atom.GetBond(0);
				double lengthAdjust = 0;

				AttachmentPointSgroup apsgroup = atom.GetParent(AttachmentPointSgroup.OTYPE) as AttachmentPointSgroup;
				if (bond != null && apsgroup != null && apsgroup.Atoms[0] == atom && apsgroup.AtomCount > 1)
				{
					lengthAdjust = bond.Length();
				}

				if (IsSequenceAbbreviation() && !ExpandedFlag)
				{
					return 0;
				}

				return p3d.y - atom.Xyz.y + lengthAdjust;
			}
			return 0;
		}

		/// <summary>
		/// Smallest y among Atoms, which is the top atom in these coordinates; ties keep the
		/// earlier atom.
		/// </summary>
		public Atom GetTopmostAtom()
		{
			Atom topAtom = null;

			if (Atoms != null && AtomCount > 0)
			{
				foreach (Atom atom in Atoms)
				{
					if (topAtom == null)
					{
						topAtom = atom;
					}
					else
					{
						if (atom.Xyz.y < topAtom.Xyz.y)
						{
							topAtom = atom;
						}
					}
				}

				return topAtom;
			}
			return null;
		}

		/// <summary>
		/// Mirror of GetUpperHeightSequence downward: it takes the largest y and measures atom y
		/// minus DataCoord y. Example: DataCoord y 5 and bottom atom y 8 with no adjustment give 3.
		/// </summary>
		public double GetLowerHeightSequence()
		{
			Point3d p3d = DataCoord;
			Atom atom = GetBottomAtom();
			ArrayList bonds = GetChildrenOfType(Bond.OTYPE);
			if (bonds != null)
			{
				foreach (Bond bo in bonds)
				{
					Atom aa = bo.GetAtom(0).HasParent(this) ? bo.GetAtom(0) : bo.GetAtom(1);
					if (aa.Xyz.y > atom.Xyz.y)
					{
						atom = aa;
					}
				}
			}

			if (atom != null)
			{
				Bond bond = atom.GetBond(0);
				double lengthAdjust = 0;

				AttachmentPointSgroup apsgroup = atom.GetParent(AttachmentPointSgroup.OTYPE) as AttachmentPointSgroup;
				if (bond != null && apsgroup != null && apsgroup.Atoms[0] == atom && apsgroup.AtomCount > 1)
				{
					lengthAdjust = bond.Length();
				}

				if (IsSequenceAbbreviation() && !ExpandedFlag)
				{
					return 0;
				}

				return atom.Xyz.y - p3d.y + lengthAdjust;
			}
			return 0;
		}

		/// <summary>
		/// Maximum upper height over the abbreviations from the first to the last of the current
		/// line, following GetAbbrevAfter. This group is skipped, and the result never drops below
		/// 0.
		/// </summary>
		public double GetUpperHeightCurrentLineSequence()
		{
			Sgroup firstAbbr = GetFirstOfCurrentLineSequence();
			Sgroup lastAbbr = GetLastOfCurrentLineSequence();

			Sgroup iter = firstAbbr;
			double tempHeight = 0;
			while (iter != null)
			{
				double currentHeight = iter.GetUpperHeightSequence();
				if (currentHeight > tempHeight && iter != this)
				{
					tempHeight = currentHeight;
				}

				if (iter == lastAbbr)
				{
					break;
				}

				iter = iter.GetAbbrevAfter();
			}

			return tempHeight;
		}

		/// <summary>
		/// Same maximum for the line after this one, bounded by that line's own last abbreviation;
		/// 0 when there is no next line.
		/// </summary>
		public double GetUpperHeightNextLineSequence()
		{
			double tempHeight = 0;
			Sgroup nextLineFirst = GetFirstOfNextLineSequence();
			if (nextLineFirst != null)
			{
				Sgroup nextLineLast = nextLineFirst.GetLastOfCurrentLineSequence();
				Sgroup iter = nextLineFirst;
				while (iter != null)
				{
					double currentHeight = iter.GetUpperHeightSequence();
					if (currentHeight > tempHeight && iter != this)
					{
						tempHeight = currentHeight;
					}

					if (iter == nextLineLast)
					{
						break;
					}

					iter = iter.GetAbbrevAfter();
				}
			}

			return tempHeight;
		}

		/// <summary>
		/// Lower-height counterpart of GetUpperHeightCurrentLineSequence, over the same range with
		/// the same floor of 0.
		/// </summary>
		public double GetLowerHeightCurrentLineSequence()
		{
			Sgroup firstAbbr = GetFirstOfCurrentLineSequence();
			Sgroup lastAbbr = GetLastOfCurrentLineSequence();

			Sgroup iter = firstAbbr;
			double tempHeight = 0;
			while (iter != null)
			{
				double currentHeight = iter.GetLowerHeightSequence();
				if (currentHeight > tempHeight && iter != this)
				{
					tempHeight = currentHeight;
				}

				if (iter == lastAbbr)
				{
					break;
				}

				iter = iter.GetAbbrevAfter();
			}

			return tempHeight;
		}

		/// <summary>
		/// The previous line ends where the current line's first abbreviation is reached, so that
		/// line's last member is never looked up; 0 when there is no previous line.
		/// </summary>
		public double GetLowerHeightPreviousLineSequence()
		{
			double tempHeight = 0;
			Sgroup prevLineFirst = GetFirstOfPreviousLineSequence();
			if (prevLineFirst != null)
			{
				Sgroup currentLineFirst = GetFirstOfCurrentLineSequence();
				Sgroup iter = prevLineFirst;
				while (iter != null && iter != currentLineFirst)
				{
					double currentHeight = iter.GetLowerHeightSequence();
					if (currentHeight > tempHeight && iter != this)
					{
						tempHeight = currentHeight;
					}

					iter = iter.GetAbbrevAfter();
				}
			}
			return tempHeight;
		}

		/// <summary>
		/// Largest y among Atoms, which is the bottom atom in these coordinates; ties keep the
		/// earlier atom.
		/// </summary>
		public Atom GetBottomAtom()
		{
			Atom bottomAtom = null;

			if (Atoms != null && AtomCount > 0)
			{
				foreach (Atom atom in Atoms)
				{
					if (bottomAtom == null)
					{
						bottomAtom = atom;
					}
					else
					{
						if (atom.Xyz.y > bottomAtom.Xyz.y)
						{
							bottomAtom = atom;
						}
					}
				}

				return bottomAtom;
			}
			return null;
		}

		/// <summary>
		/// A data Sgroup counts when its description starts with FIELDNAME_NON_STRUCT_DIFF,
		/// ignoring case, and contains one of the chain or peptide keywords, matched
		/// case-sensitively, unless it also contains FIELDNAME_SIDECHAIN.
		/// </summary>
		public bool IsChainData
		{
			get
			{
				if (Type.Equals(TYPE_DATA))
				{
					if (FieldDescription.StartsWith(FIELDNAME_NON_STRUCT_DIFF, true, null))
					{
						if (FieldDescription.Contains("chain") || FieldDescription.Contains("peptide") || FieldDescription.Contains("propeptide")
							|| FieldDescription.Contains("signal peptide") || FieldDescription.Contains("transit peptide") || FieldDescription.Contains("CHAIN:"))
						{
							return !FieldDescription.Contains(FIELDNAME_SIDECHAIN);
						}
					}
					return false;
				}
				return false;
			}
		}

		//added for uniprot issue
		public bool IsChainDataUniprot
		{
			// Same keyword test as IsChainData, but without the "CHAIN:" keyword and without
			// excluding side-chain descriptions.
			get
			{
				if (Type.Equals(TYPE_DATA))
				{
					if (FieldDescription.StartsWith(FIELDNAME_NON_STRUCT_DIFF, true, null))
					{
						if (FieldDescription.Contains("chain") || FieldDescription.Contains("peptide") || FieldDescription.Contains("propeptide")
							|| FieldDescription.Contains("signal peptide") || FieldDescription.Contains("transit peptide"))
						{
							return true;
						}
					}
					return false;
				}
				return false;
			}
		}

		/// <summary>
		/// True when a chain data Sgroup parenting this sequence abbreviation's first atom also
		/// owns an atom of otherSeq; false for non-sequence or empty groups.
		/// </summary>
		public bool SharesChainWith(Sgroup otherSeq)
		{
			if (IsSequenceAbbreviation() && AtomCount > 0)
			{
				ArrayList seqDataSgroups = (Atoms[0] as Atom).GetParentsOfType(OTYPE);
				if (seqDataSgroups != null)
				{
					foreach (Sgroup curSg in seqDataSgroups)
					{
						if (curSg != this && curSg.IsChainData && curSg.AtomCount > 0)
						{
							foreach (Atom atom in curSg.Atoms)
							{
								if (otherSeq.HasChild(atom))
								{
									return true;
								}
							}
						}
					}
				}
			}
			return false;
		}

		public bool IsStandardCentralLibraryAminoAcidsDNARNA
		{
			get
			{
				// The table is keyed by the superatom class with CLASS_CENTRALLIBRARY appended;
				// true only when that table exists and lists DisplayName.
				StandardAbbreviationContent sac = StandardAbbreviations.GetStandardAbbreviationContent(SuperatomClass + CLASS_CENTRALLIBRARY);
				if (sac != null)
				{
					if (sac.GetAbbreviation(DisplayName, true) != null)
					{
						return true;
					}
				}
				return false;
			}
		}

		public bool IsStandardAminoAcidsDNARNA
		{
			get
			{
				// Case-insensitive match against three-letter amino acid codes for L or D amino
				// acid classes and one-letter nucleotide codes for DNA or RNA. Any other class
				// counts as standard.
				if (SuperatomClass.Equals(CLASS_AMINOACID) || SuperatomClass.Equals(CLASS_D_AMINOACID))
				{
					if (String.Compare("ala", DisplayName, true) == 0 || String.Compare("cys", DisplayName, true) == 0
						|| String.Compare("asp", DisplayName, true) == 0 || String.Compare("glu", DisplayName, true) == 0
						|| String.Compare("phe", DisplayName, true) == 0 || String.Compare("gly", DisplayName, true) == 0
						|| String.Compare("his", DisplayName, true) == 0 || String.Compare("ile", DisplayName, true) == 0
						|| String.Compare("lys", DisplayName, true) == 0 || String.Compare("leu", DisplayName, true) == 0
						|| String.Compare("met", DisplayName, true) == 0 || String.Compare("asn", DisplayName, true) == 0
						|| String.Compare("ser", DisplayName, true) == 0 || String.Compare("pro", DisplayName, true) == 0
						|| String.Compare("gln", DisplayName, true) == 0 || String.Compare("arg", DisplayName, true) == 0
						|| String.Compare("thr", DisplayName, true) == 0 || String.Compare("val", DisplayName, true) == 0
						|| String.Compare("trp", DisplayName, true) == 0 || String.Compare("tyr", DisplayName, true) == 0
						|| String.Compare("pyl", DisplayName, true) == 0 || String.Compare("sec", DisplayName, true) == 0)
					{
						return true;
					}
					return false;
				}
				else if (SuperatomClass.Equals(CLASS_DNA) || SuperatomClass.Equals(CLASS_RNA))
				{
					if (String.Compare("A", DisplayName, true) == 0 || String.Compare("C", DisplayName, true) == 0
						|| String.Compare("G", DisplayName, true) == 0 || String.Compare("T", DisplayName, true) == 0
						|| String.Compare("U", DisplayName, true) == 0)
					{
						return true;
					}
					return false;
				}
				return true;
			}
		}

		public bool IsStandardHELMAminoAcids
		{
			get
			{
				// For L or D amino acids, DisplayName must appear either in the HELM amino acid
				// table's display names or in helmList; every other class returns false.
				if (SuperatomClass.Equals(CLASS_AMINOACID) || SuperatomClass.Equals(CLASS_D_AMINOACID))
				{
					if (StandardAbbreviations != null && StandardAbbreviations.StandardAbbreviationContentTable != null)
					{
						StandardAbbreviationContent content = StandardAbbreviations.StandardAbbreviationContentTable[CLASS_HELMAMINOACID] as StandardAbbreviationContent;
						if (content != null)
						{
							if (content.DisplayNames.Contains(DisplayName))
							{
								return true;
							}
						}
					}
					if (helmList.Contains(DisplayName))
					{
						return true;
					}
				}
				return false;
			}
		}

		public bool IsMutationData
		{
			get
			{
				// Internal data whose description contains FIELDNAME_SEQ_MUTATION.
				if (Type.Equals(TYPE_DATA))
				{
					if (FieldDescription.StartsWith(FIELDNAME_NON_STRUCT_DIFF, true, null))
					{
						return FieldDescription.Contains(FIELDNAME_SEQ_MUTATION);
					}
				}
				return false;
			}
		}

		public bool IsSequencePositionData
		{
			get
			{
				// Unlike the neighbouring tests, this one checks neither Type nor the prefix.
				return FieldDescription.Contains(FIELDNAME_SEQ_POSITION);
			}
		}
		public String GetSideChainData()
		{
			// Returns the text after the prefix plus FIELDNAME_SIDECHAIN, assuming the description
			// starts with both; the method does not check this.
			return FieldDescription.Substring((FIELDNAME_NON_STRUCT_DIFF + FIELDNAME_SIDECHAIN).Length);
		}


		public bool IsModificationData
		{
			get
			{
				// Internal data whose description contains FIELDNAME_SEQ_MODIFICATION.
				if (Type.Equals(TYPE_DATA))
				{
					if (FieldDescription.StartsWith(FIELDNAME_NON_STRUCT_DIFF, true, null))
					{
						return FieldDescription.Contains(FIELDNAME_SEQ_MODIFICATION);
					}
				}
				return false;
			}
		}

		public bool IsGroupModificationData
		{
			get
			{
				// Internal data whose description contains FIELDNAME_SEQ_GROUP.
				if (Type.Equals(TYPE_DATA))
				{
					if (FieldDescription.StartsWith(FIELDNAME_NON_STRUCT_DIFF, true, null))
					{
						return FieldDescription.Contains(FIELDNAME_SEQ_GROUP);
					}
				}
				return false;
			}
		}

		public bool IsInternalData
		{
			get
			{
				// The case-insensitive prefix test alone, applied only to data Sgroups.
				if (Type.Equals(TYPE_DATA))
				{
					return FieldDescription.StartsWith(FIELDNAME_NON_STRUCT_DIFF, true, null);
				}
				return false;
			}
		}

		public bool IsMarkushGroupData
		{
			get
			{
				// Internal data whose description contains FIELDNAME_MARKUSH_GROUP.
				if (Type.Equals(TYPE_DATA))
				{
					if (FieldDescription.StartsWith(FIELDNAME_NON_STRUCT_DIFF, true, null))
					{
						return FieldDescription.Contains(FIELDNAME_MARKUSH_GROUP);
					}
				}
				return false;
			}
		}

		/// <summary>
		/// Picks the sequence parent with the smallest positive SequenceID among this group's
		/// atoms; parents with IDs 4, 2 and 0 give the one with ID 2. If none has a positive ID,
		/// the method walks backwards with GetAbbrevPrevious from the first atom's sequence parent
		/// while each group's first atom belongs to this group, returning the earliest one reached.
		/// parentList stops the walk on a cycle.
		/// </summary>
		public Sgroup GetStartAbbreviation()
		{
			Sgroup ret = null;
			if (AtomCount > 0)
			{
				for (int i = 0; i < AtomCount; i++)
				{
					Sgroup parent = (Atoms[i] as Atom).GetSequenceParent();
					if (parent != null)
					{
						if (ret == null && parent.SequenceID > 0 || (parent.SequenceID > 0 && ret.SequenceID > parent.SequenceID))
						{
							ret = parent;
						}
					}
				}

				if (ret == null)
				{
					Sgroup parent = (Atoms[0] as Atom).GetSequenceParent();
					if (parent != null)
					{
						ArrayList parentList = new ArrayList();
						while (parent != null && HasChild(parent.Atoms[0] as Atom) && !parentList.Contains(parent))
						{
							parentList.Add(parent);
							ret = parent;
							parent = parent.GetAbbrevPrevious();
						}
					}
				}
			}
			return ret;
		}

		public Sgroup GetAbbreviationFromData()
		{
			// Sequence parent of the first atom, or null for an empty group.
			if (AtomCount > 0)
			{
				return (Atoms[0] as Atom).GetSequenceParent();
			}
			return null;
		}

		/// <summary>
		/// Mirror of GetStartAbbreviation: it takes the largest positive SequenceID, or else walks
		/// forward with GetAbbrevAfter from the last atom's sequence parent, still testing each
		/// group's first atom.
		/// </summary>
		public Sgroup GetEndAbbreviation()
		{
			Sgroup ret = null;
			if (AtomCount > 0)
			{
				for (int i = AtomCount - 1; i >= 0; i--)
				{
					Sgroup parent = (Atoms[i] as Atom).GetSequenceParent();
					if (parent != null)
					{
						if (ret == null && parent.SequenceID > 0 || (parent.SequenceID > 0 && ret.SequenceID < parent.SequenceID))
						{
							ret = parent;
						}
					}
				}

				if (ret == null)
				{
					Sgroup parent = (Atoms[AtomCount - 1] as Atom).GetSequenceParent();
					if (parent != null)
					{
						ArrayList parentList = new ArrayList();
						while (parent != null && HasChild(parent.Atoms[0] as Atom) && !parentList.Contains(parent))
						{
							parentList.Add(parent);
							ret = parent;
							parent = parent.GetAbbrevAfter();
						}
					}
				}
			}
			return ret;
		}

		public String GetTypeNonStructDiff()
		{
			// Description with the FIELDNAME_NON_STRUCT_DIFF prefix cut off by length, assuming
			// the prefix is present.
			return FieldDescription.Substring(FIELDNAME_NON_STRUCT_DIFF.Length);
		}
	}
}
