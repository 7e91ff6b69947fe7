using System;
using System.IO.Compression;
using System.Collections;
using System.Xml.Serialization;
using System.Xml.Schema;

using CALSARIX.Draw.Nodes;
using CALSARIX.Draw.Chemistry.IO;
using CALSARIX.Draw.Utils;
using System.Text;

namespace CALSARIX.Draw.Chemistry
{
	/// <summary>
	/// Contains Functions for saving S-groups and for attaching and detaching bonds
	/// </summary>
		#region Functions for saving Sgroups
	public partial class Sgroup : ChemObject
	{
		/// <summary>
		/// Writes the lines for this sgroup in the CTV2.0 format
		/// </summary>
		/// <param name="i">Index of this sgroup</param>
		/// <param name="sgroup"></param>
		/// <param name="atomNumbers">Hashtable that maps Atom's to ints</param>
		/// <param name="bondNumbers">Hashtable that maps Bond's to ints</param>
		/// <param name="molecule">Molecule being written</param>
		/// <param name="lineEnd">Character(s) used to separate lines</param>
		/// <returns></returns>
		/// <example>
		/// Writing out all of the 'st' elements for all Sgroups:
		/// <code>
		/// for(int i = 0; i &lt; sgroups.Length; i++)
		/// {
		/// Sgroup sgroup = sgroups[i];
		/// if (sgroup != null)
		/// {
		/// writer.Write(Sgroup.WriteCTV2(i, sgroup, atomNumbers, bondNumbers, molecule, "\n"));
		/// }
		/// }
		/// </code>
		/// </example>
		public static string WriteCTV2(int i, Sgroup sgroup, Hashtable atomNumbers, Hashtable bondNumbers, Molecule molecule, String lineEnd)
		{
			StringBuilder buff = new StringBuilder();

			string type = sgroup.GetStringProperty(Sgroup.TYPE);
			ArrayList atoms = sgroup.GetChildrenOfType(Atom.OTYPE);
			ArrayList atomsToWrite = null;
			if (atoms != null)
			{
				atomsToWrite = (ArrayList)atoms.Clone();
				if (atomsToWrite != null)
				{
					// This walks backward so that Remove does not shift the indexes still to be
					// visited. In a Fragment, atoms that are not descendants of it are dropped.
					for (int ix = atomsToWrite.Count - 1; ix >= 0; ix--)
					{
						Atom atom = (Atom)atomsToWrite[ix];
						if (molecule is Fragment && !molecule.HasDescendant(atom, Fragment.OTYPE))
						{
							atomsToWrite.Remove(atom);
						}
					}
				}
			}

			// For a data group, the end atoms of each child bond are added to the atom list, each
			// atom once. This can create the list when the group has no child atoms.
			if (string.Compare(type, Sgroup.TYPE_DATA, true) == 0)
			{
				ArrayList bonds = sgroup.GetChildrenOfType(Bond.OTYPE);
				if (bonds != null)
				{
					for (int ix = 0; ix < bonds.Count; ix++)
					{
						Bond bond = (Bond)bonds[ix];
						if (atomsToWrite == null)
						{
							atomsToWrite = new ArrayList();
						}
						Object bondEndAtom = bond.GetAtom(0);
						if (!atomsToWrite.Contains(bondEndAtom))
						{
							atomsToWrite.Add(bondEndAtom);
						}
						bondEndAtom = bond.GetAtom(1);
						if (!atomsToWrite.Contains(bondEndAtom))
						{
							atomsToWrite.Add(bondEndAtom);
						}
					}
				}
			}

			if (atomsToWrite != null)
			{
				if (molecule is Fragment)
				{
					atomsToWrite = RemoveOutsideFragmentObj(atomsToWrite, molecule as Fragment);
				}

				// Atoms are written 15 per line. With 32 atoms batchCount is 2, and the lines hold
				// 15, 15 and 2. An exact multiple such as 30 gives an extra j whose count test is
				// false, so no empty line is written.
				int batchCount = atomsToWrite.Count / 15;
				for (int j = 0; j <= batchCount; j++)
				{
					if (atomsToWrite.Count - 15 * j > 0)
					{
						buff.Append("M  SAL");
						buff.Append(f4d.Form(i + 1));
						if (j == batchCount)
						{
							buff.Append(f3d.Form(atomsToWrite.Count - 15 * batchCount));
						}
						else
						{
							buff.Append(f3d.Form(15));
						}
						for (int k = j * 15; k < (j * 15) + 15; k++)
						{
							if (k >= atomsToWrite.Count) break;
							Atom atom = (Atom)atomsToWrite[k];
							if (atom != null)
							{
								// Every atom written must be a key in atomNumbers. If one is
								// missing, the unboxing cast throws.
								int atomNumber = (int)atomNumbers[atom];
								buff.Append(f4d.Form(atomNumber));
							}
						}
						buff.Append(lineEnd);
					}
				}
			}

			// The bonds that cross an abbreviation's boundary are added as children before the
			// bond list is read. This mutates the sgroup while it is being written.
			UpdateSuperSgroupBondList(sgroup);
			ArrayList bonds2 = sgroup.GetChildrenOfType(Bond.OTYPE);
			if (bonds2 != null)
			{
				if (molecule is Fragment)
				{
					bonds2 = RemoveOutsideFragmentObj(bonds2, molecule as Fragment);
				}
				bonds2 = new ArrayList(bonds2); foreach (object b in bonds2.ToArray()) if (!bondNumbers.Contains(b)) bonds2.Remove(b);   // only the bonds the ctab writes (a group written without its neighbours)

				// Bonds are written 15 per line, the same way as the atom lines.
				int batchCount = bonds2.Count / 15;
				for (int j = 0; j <= batchCount; j++)
				{
					if (bonds2.Count - 15 * j > 0)
					{
						buff.Append("M  SBL");
						buff.Append(f4d.Form(i + 1));
						if (j == batchCount)
						{
							buff.Append(f3d.Form(bonds2.Count - 15 * batchCount));
						}
						else
						{
							buff.Append(f3d.Form(15));
						}
						for (int k = j * 15; k < (j * 15) + 15; k++)
						{
							if (k >= bonds2.Count) break;
							Bond bond = (Bond)bonds2[k];
							if (bond != null)
							{
								int bondNumber = (int)bondNumbers[bond];
								buff.Append(f4d.Form(bondNumber));
							}
						}
						buff.Append(lineEnd);
					}
				}
			}

			// A multiple group lists its parent atoms 15 per line. A new header starts at each
			// multiple of 15, and the line ends at index 14 mod 15 or at the last atom.
			if (sgroup.GetStringProperty(Sgroup.TYPE) == Sgroup.TYPE_MULTI)
			{
				ArrayList parents = sgroup.GetParentsOfType(Atom.OTYPE);
				if (parents != null && parents.Count > 0)
				{
					int count = parents.Count;
					for (int ix = 0; ix < count; ix++)
					{
						if ((ix % 15) == 0)
						{
							buff.Append("M  SPA");
							buff.Append(f4d.Form(i + 1));
							int number = System.Math.Min(count - ix, 15);
							buff.Append(f3d.Form(number));
						}

						Atom parent = (Atom)parents[ix];
						if (parent != null)
						{
							int atomNumber = (int)atomNumbers[parent];
							buff.Append(f4d.Form(atomNumber));
						}

						if (ix == count - 1 || ((ix % 15) == 14))
						{
							buff.Append(lineEnd);
						}
					}
				}
			}

			// The property read as the head list comes from CROSSINGBONDLIST and the tail list
			// from HEADCROSSINGBONDLIST. The tail bonds are written first. The line is written
			// only when both lists are non-empty.
			ArrayList headCrossingBondList = sgroup.GetArrayListProperty(Sgroup.CROSSINGBONDLIST);
			ArrayList tailCrossingBondList = sgroup.GetArrayListProperty(Sgroup.HEADCROSSINGBONDLIST);

			if (headCrossingBondList != null && headCrossingBondList.Count > 0 &&
				tailCrossingBondList != null && tailCrossingBondList.Count > 0)
			{
				buff.Append("M  CRS");
				buff.Append(f4d.Form(i + 1));
				buff.Append(f3d.Form(tailCrossingBondList.Count + headCrossingBondList.Count));
				for (int ix = 0; ix < tailCrossingBondList.Count; ix++)
				{
					Bond bond = (Bond)tailCrossingBondList[ix];
					int bondNumber = (int)bondNumbers[bond];
					buff.Append(f4d.Form(bondNumber));
				}
				for (int ix = 0; ix < headCrossingBondList.Count; ix++)
				{
					Bond bond = (Bond)headCrossingBondList[ix];
					int bondNumber = (int)bondNumbers[bond];
					buff.Append(f4d.Form(bondNumber));
				}
				buff.Append(lineEnd);
			}

			// One bracket line is written per index where both point lists have an entry. The
			// second list is assumed to be at least as long as the first.
			ArrayList bracketPoint1List = sgroup.GetArrayListProperty(Sgroup.BRACKETPOINTLIST1);
			if (bracketPoint1List != null)
			{
				ArrayList bracketPoint2List = sgroup.GetArrayListProperty(Sgroup.BRACKETPOINTLIST2);
				if (bracketPoint2List != null)
				{
					for (int ix = 0; ix < bracketPoint1List.Count; ix++)
					{
						if (bracketPoint1List[ix] != null && bracketPoint2List[ix] != null)
						{
							buff.Append("M  SDI");
							buff.Append(f4d.Form(i + 1));
							buff.Append(f3d.Form(4));
							buff.Append(f10.Form(DrawUtil.GetPoint3dFromArrayList(bracketPoint1List, ix).x * SkcWriter.ANGSTROMS_PER_OBJECT_UNIT));
							// The Y values are negated to convert from screen coordinates, where Y
							// points down, to file coordinates. All values are scaled to
							// angstroms.
							buff.Append(f10.Form(-DrawUtil.GetPoint3dFromArrayList(bracketPoint1List, ix).y * SkcWriter.ANGSTROMS_PER_OBJECT_UNIT));
							buff.Append(f10.Form(DrawUtil.GetPoint3dFromArrayList(bracketPoint2List, ix).x * SkcWriter.ANGSTROMS_PER_OBJECT_UNIT));
							buff.Append(f10.Form(-DrawUtil.GetPoint3dFromArrayList(bracketPoint2List, ix).y * SkcWriter.ANGSTROMS_PER_OBJECT_UNIT));
							buff.Append(lineEnd);
						}
					}
				}
			}

			// A multiple group writes its multiplier as its label instead of the TEXT property.
			// The label is cut to 69 characters.
			string text = sgroup.GetStringProperty(Sgroup.TEXT);
			if (sgroup.GetStringProperty(Sgroup.TYPE) == Sgroup.TYPE_MULTI)
			{
				text = sgroup.MultGroupMultiplier.ToString();
			}
			if (text.Length > 0)
			{
				if (text.Length > 69)
				{
					text = text.Substring(0, 69);
				}
				buff.Append("M  SMT");
				buff.Append(f4d.Form(i + 1));
				buff.Append(" ");
				buff.Append(text);
				buff.Append(lineEnd);
			}

			// Bond vectors are written only for a collapsed abbreviation. UpdateBondVectorCoord
			// must run first so the coordinate list lines up by index with the bonds.
			if (sgroup.Type == Sgroup.TYPE_ABBREV && !sgroup.ExpandedFlag)
			{
				ArrayList bonds3 = sgroup.Bonds;
				if (bonds3 != null)
				{
					sgroup.UpdateBondVectorCoord();
					ArrayList bondVectorCoordList = sgroup.BondVectorCoordList;
					if (bondVectorCoordList != null)
					{
						StringBuilder sbt = new StringBuilder();
						for (int j = 0; j < bonds3.Count; j++)
						{
							if (bonds3[j] == null || !bondNumbers.Contains(bonds3[j])) continue;   // only the bonds the ctab writes
							sbt.Length = 0;
							sbt.Append("M  SBV");
							sbt.Append(f4d.Form(i + 1));
							Bond sbond = (Bond)bonds3[j];
							int bondNumber = (int)bondNumbers[sbond];
							sbt.Append(f4d.Form(bondNumber));
							sbt.Append(f10.Form(DrawUtil.GetPoint3dFromArrayList(bondVectorCoordList, j).x * SkcWriter.ANGSTROMS_PER_OBJECT_UNIT));
							sbt.Append(f10.Form(-DrawUtil.GetPoint3dFromArrayList(bondVectorCoordList, j).y * SkcWriter.ANGSTROMS_PER_OBJECT_UNIT));
							sbt.Append(lineEnd);
							string sbtsLine = sbt.ToString();
							buff.Append(sbtsLine);
						}
					}
				}
			}

			ArrayList attachGroupList = sgroup.GetChildrenOfType(AttachmentPointSgroup.OTYPE);
			if (attachGroupList != null && sgroup.Type == TYPE_ABBREV)
			{
				// The static lock serializes the attachment-point output across threads.
				lock (thisLock)
				{
					for (int ix = attachGroupList.Count; ix > 0; ix -= 6)
					{
						int pairsInThisLine = ix > 6 ? 6 : ix;
						buff.Append("M  SAP");
						buff.Append(f4d.Form(i + 1));
						buff.Append(f3d.Form(pairsInThisLine));
						for (int j = 0; j < pairsInThisLine; j++)
						{
							AttachmentPointSgroup aps = (AttachmentPointSgroup)attachGroupList[attachGroupList.Count - ix + j];
							int attachAtomNum = (int)atomNumbers[aps.AttachmentAtom];
							buff.Append(f4d.Form(attachAtomNum));
							if (aps.Atoms.Count > 1)
							{
								// The second atom of an attachment point is the leaving atom. When
								// there is none, 0 is written in its place.
								int lvgGrpNum = atomNumbers.Contains(aps.Atoms[1]) ? (int)atomNumbers[aps.Atoms[1]] : 0;   // a leaving atom not in the ctab is written as none
								buff.Append(f4d.Form(lvgGrpNum));
							}
							else
							{
								buff.Append(f4d.Form(0));
							}
							buff.Append(' ');
							// The leaving group ID is written as a single character cast from its
							// numeric value, so that value must fit in one char.
							buff.Append(((char)aps.LeavingGroupID).ToString());
							buff.Append(aps.GetLeavingGroupPolarityString());
						}
						buff.Append(lineEnd);
					}
				}
			}

			// The superatom class is skipped when it is empty or "NONE", in any case. Longer text
			// is split into lines of 69 characters each.
			if (string.Compare(type, Sgroup.TYPE_ABBREV, true) == 0)
			{
				string superatomLabel = sgroup.SuperatomClass;
				if (superatomLabel != null && superatomLabel.Length > 0 && string.Compare(superatomLabel, "NONE", true) != 0)
				{
					while (superatomLabel.Length > 0)
					{
						buff.Append("M  SCL");
						buff.Append(f4d.Form(i + 1));
						buff.Append(" ");
						int len = 69;
						if (superatomLabel.Length > len)
						{
							buff.Append(superatomLabel.Substring(0, len));
							buff.Append(lineEnd);
							superatomLabel = superatomLabel.Substring(len, superatomLabel.Length - len);
						}
						else
						{
							buff.Append(superatomLabel);
							buff.Append(lineEnd);
							break;
						}
					}
				}
			}

			// The data field type is padded to 2 characters. If there is no query line, 2 blanks
			// are written in its place.
			Format f2s = new Format("%-2s");
			if (string.Compare(type, Sgroup.TYPE_DATA, true) == 0)
			{
				buff.Append("M  SDT");
				buff.Append(f4d.Form(i + 1));
				buff.Append(" ");
				buff.Append(f30s.Form(sgroup.GetStringProperty(Sgroup.FIELDDESCRIPTION)));
				buff.Append(f2s.Form(sgroup.GetStringProperty(Sgroup.FIELDTYPE).Trim()));
				buff.Append(f20s.Form(sgroup.GetStringProperty(Sgroup.FIELDUNIT)));
				if (sgroup.GetStringProperty(Sgroup.QUERYLINE) != string.Empty)
				{
					buff.Append(sgroup.GetStringProperty(Sgroup.QUERYLINE));
				} else
				{
					buff.Append("  ");
				}
				buff.Append(sgroup.GetStringProperty(Sgroup.DATAOPERATOR));
				buff.Append(lineEnd);
			}
			if (string.Compare(type, Sgroup.TYPE_DATA, true) == 0)
			{
				buff.Append("M  SDD");
				buff.Append(f4d.Form(i + 1));
				buff.Append(" ");
				// If there is no stored position, zero coordinates are written.
				Point3d dataCoord = (Point3d)sgroup.GetProperty(Sgroup.DATACOORD);
				if (dataCoord != null)
				{
					buff.Append(f10.Form(dataCoord.x * SkcWriter.ANGSTROMS_PER_OBJECT_UNIT));
					buff.Append(f10.Form(-dataCoord.y * SkcWriter.ANGSTROMS_PER_OBJECT_UNIT));
				}
				else
				{
					string zero = f10.Form(0.0);
					buff.Append(zero);
					buff.Append(zero);
				}
				buff.Append("    ");
				buff.Append("D");
				// If the flag was never set, relative placement "R" is used.
				if (sgroup.GetProperty(Sgroup.DATARELATIVEPLACEMENTFLAG) == null || sgroup.DataRelativePlacementFlag)
				{
					buff.Append("R");
				}
				else
				{
					buff.Append("A");
				}
				buff.Append("    ");
				buff.Append("ALL");
				buff.Append("  ");
				buff.Append("1");
				buff.Append("    ");
				string tag = sgroup.GetStringProperty(Sgroup.DATATAGCHAR);
				int alignment = sgroup.DataAlignment;
				// When a tag character is present, the alignment written is one less than the
				// stored value. Without a tag, a blank is written and the stored alignment is used
				// as is.
				if (tag != String.Empty)
				{
					buff.Append(tag);
					if (alignment != 0)
					{
						buff.Append(f3d.Form(alignment - 1));
					}
				}
				else
				{
					buff.Append(" ");
					if (alignment != 0)
					{
						buff.Append(f3d.Form(alignment));
					}
				}
				buff.Append(lineEnd);
			}

			if (string.Compare(type, Sgroup.TYPE_DATA, true) == 0)
			{
				string dataText = sgroup.GetStringProperty(Sgroup.DATATEXT);
				// Data text is written in chunks of 69 characters. Every chunk except the last
				// goes on a continuation line, and the last chunk goes on the final line. For
				// example, 150 characters give chunks of 69, 69 and 12.
				while (dataText != null && dataText.Length > 0)
				{
					if (dataText.Length > 69)
					{
						string printText = dataText.Substring(0, 69);
						buff.Append("M  SCD");
						buff.Append(f4d.Form(i + 1));
						buff.Append(" ");
						buff.Append(printText);
						buff.Append(lineEnd);
						dataText = dataText.Substring(69, dataText.Length - 69);
					}
					else
					{
						buff.Append("M  SED");
						buff.Append(f4d.Form(i + 1));
						buff.Append(" ");
						buff.Append(dataText);
						buff.Append(lineEnd);
						break;
					}
				}
			}

			return(buff.ToString());
		}

		/// <summary>
		/// This keeps only the objects that are direct children or descendants of the fragment.
		/// Null entries are dropped, and the result is always a new list.
		/// </summary>
		private static ArrayList RemoveOutsideFragmentObj(ArrayList objList, Fragment frag)
		{
			ArrayList result = new ArrayList();
			foreach (ChemObject obj in objList)
			{
				if (obj != null)
				{
					if (frag.HasChild(obj) || frag.HasDescendant(obj, Fragment.OTYPE))
					{
						result.Add(obj);
					}
				}
			}

			return result;
		}

		/// <summary>
		/// For an abbreviation, this adds as a child every bond from one of its atoms to an atom
		/// outside it. The outer atom must have some sgroup parent list that does not contain this
		/// group; an atom with no sgroup parents is skipped.
		/// </summary>
		private static void UpdateSuperSgroupBondList(Sgroup sgroup)
		{
			if (sgroup != null && string.Compare(sgroup.Type, TYPE_ABBREV, true) == 0)
			{
				ArrayList atoms = sgroup.GetChildrenOfType(Atom.OTYPE);
				if (atoms != null)
				{
					for (int ix = 0; ix < atoms.Count; ix++)
					{
						Atom a = (Atom)atoms[ix];
						ArrayList bondList = a.Bonds;
						if (bondList != null)
						{
							for (int iy = 0; iy < bondList.Count; iy++)
							{
								Bond b = (Bond)bondList[iy];
								Atom otherAtom = b.GetOtherAtom(a);
								if (otherAtom != null)
								{
									ArrayList otherAtomParents = otherAtom.GetParentsOfType(Sgroup.OTYPE);
									if (otherAtomParents != null && otherAtomParents.IndexOf(sgroup) < 0)
									{
										if (!sgroup.HasChild(b))
										{
											sgroup.AddChild(b);
										}
									}
								}
							}
						}
					}
				}
			}
		}

		/// <summary>
		/// Grammar change for CTV2
		/// </summary>
		/// <param name="sgroups"></param>
		/// <param name="atomNumbers"></param>
		/// <param name="bondNumbers"></param>
		/// <param name="molecule"></param>
		/// <param name="lineEnd"></param>
		/// <returns></returns>
		/// <example>
		/// <code>
		/// String text = Sgroup.WriteSgroupBlockCTV2(sgroups, atomNumbers, bondNumbers, molecule, "\n");
		/// writer.Write(text);
		/// </code>
		/// </example>
		public static string WriteSgroupBlockCTV2(ArrayList sgroups, Hashtable atomNumbers, Hashtable bondNumbers,
																											Molecule molecule, string lineEnd)
		{
			// First make a list that doesn't include link node sgroups
			ArrayList allButLinknodes = new ArrayList();

			// Link node groups are left out. The 1-based position in this filtered list becomes
			// the group number on every line, so the lines only agree with each other if they all
			// use this same list.
			if (sgroups != null)
			{
				for (int i = 0; i < sgroups.Count; i++)
				{
					Sgroup sg = (Sgroup)sgroups[i];
					if (sg != null)
					{
						if (string.Compare(sg.Type, Sgroup.TYPE_LINKNODE, true) != 0)
						{
							allButLinknodes.Add((Sgroup)sgroups[i]);
						}
					}
				}
			}

			if (allButLinknodes.Count > 0)
			{
				StringBuilder buff = new StringBuilder();

				AppendSgroupPropertiesI(buff, allButLinknodes, Sgroup.TYPE, "M  STY", "String", lineEnd);
				// Sgroup label section
				for (int i = 0; i <= allButLinknodes.Count / 8; i++)
				{
					if (allButLinknodes.Count - i * 8 <= 0) break;
					buff.Append("M  SLB");
					buff.Append(f3d.Form(Math.Abs(allButLinknodes.Count - i * 8) >= 8 ? 8 : Math.Abs(allButLinknodes.Count - i * 8)));
					for (int j = i * 8; j < (i + 1) * 8; j++)
					{
						if (j >= allButLinknodes.Count) break;
						if ((Sgroup)allButLinknodes[j] != null)
						{
							buff.Append(f4d.Form(j + 1));
							buff.Append(f4d.Form(j + 1));
						}
					}
					buff.Append(lineEnd);
				}

				// component order section (for multiple group)
				AppendSgroupProperties(buff, allButLinknodes, COMPONENTORDER, "M  SNC", "int", lineEnd);

				// unrestricted/restricted section
				AppendSgroupProperties(buff, allButLinknodes, SUBTYPE, "M  SST", "String", lineEnd);

				// head/tail style connectivity section
				AppendSgroupProperties(buff, allButLinknodes, CONNECTIVITY, "M  SCN", "String", lineEnd);

				// This collects (parent index, child index) pairs, both 1-based. The element at i
				// is the child of the group it contains, so parentSubType holds the contained
				// group and child holds the container. There is at most one pair per group,
				// assuming each group has a single sgroup container.
				int parentCount = 0;
				int[] parentSubType = new int[allButLinknodes.Count];
				int[] child = new int[allButLinknodes.Count];
				for (int i = 0; i < allButLinknodes.Count; i++)
				{
					Sgroup sgr = (Sgroup)allButLinknodes[i];
					if (sgr != null)
					{
						ArrayList childList = sgr.GetChildrenOfType(Sgroup.OTYPE);
						if (childList != null)
						{
							for (int j = 0; j < childList.Count; j++)
							{
								Sgroup sButLinknode = (Sgroup)childList[j];
								if (sButLinknode != null)
								{
									if (allButLinknodes.Contains(sButLinknode))
									{
										parentSubType[parentCount] = allButLinknodes.IndexOf(sButLinknode) + 1;
										child[parentCount] = i + 1;
										parentCount++;
									}
								}
							}
						}
					}
				}
				// Sort Parent/SubType list
				if (parentCount > 0)
				{
					// A simple exchange sort on the first column keeps the paired entries
					// together.
					for (int i = 0; i < parentCount; i++)
					{
						for (int j = i + 1; j < parentCount; j++)
						{
							if (parentSubType[i] > parentSubType[j])
							{
								int parentSubTypeSwap = parentSubType[i];
								int childSwap = child[i];
								parentSubType[i] = parentSubType[j];
								child[i] = child[j];
								parentSubType[j] = parentSubTypeSwap;
								child[j] = childSwap;
							}
						}
					}

					// Parent/Sub-type List
					for (int i = 0; i <= parentCount / 8; i++)
					{
						if (parentCount - i * 8 <= 0) break;
						buff.Append("M  SPL");
						buff.Append(f3d.Form(Math.Abs(parentCount - i * 8) >= 8 ? 8 : Math.Abs(parentCount - i * 8)));
						for (int j = i * 8; j < (i + 1) * 8; j++)
						{
							if (j >= parentCount) break;
							buff.Append(f4d.Form(parentSubType[j]));
							buff.Append(f4d.Form(child[j]));
						}
						buff.Append(lineEnd);
					}
				}

				AppendSgroupProperties(buff, allButLinknodes, BRACKETSTYLE, "M  SBT", "int", lineEnd);

				// Atoms and Bonds
				bool[] expandedAbbreviation = new bool[allButLinknodes.Count];
				for (int ix = 0; ix < allButLinknodes.Count; ix++)
				{
					Sgroup sgroup = (Sgroup)allButLinknodes[ix];
					if (sgroup != null)
					{
						if (string.Compare(sgroup.Type, TYPE_ABBREV, true) == 0 && sgroup.ExpandedFlag)
						{
							expandedAbbreviation[ix] = true;
						}
						buff.Append(Sgroup.WriteCTV2(ix, sgroup, atomNumbers, bondNumbers, molecule, lineEnd));
					}
				}

				// Expanded abbreviation 
				if (expandedAbbreviation != null)
				{
					int l = 0;
					while (l < expandedAbbreviation.Length)
					{
						int blockStart = l;
						int blockEnd = expandedAbbreviation.Length;
						int expandedAbbreviationSgroupCount = 0;
						int maxNumOfSgrId = 15;
						for (int j = 1; j <= 2; j++)
						{
							// Write first row and update blockEnd
							StringBuilder row = new StringBuilder();
							string lastWrittenRow = string.Empty;
							int expandedAbbreviationSgroupCountInRow = 0;
							bool stopChecking = false;
							row.Append("M  SDS EXP");
							if (j == 1)
							{
								// The first pass writes the total group count as a placeholder
								// header. Only the row from the second pass is output.
								row.Append(f3d.Form(expandedAbbreviation.Length));
							}
							else
							{
								row.Append(f3d.Form(expandedAbbreviationSgroupCount));
							}
							int k = blockStart;
							for (; !stopChecking && k < blockEnd; k++)
							{
								// Check if this is an expanded abbreviation sgroup
								if (expandedAbbreviation[k])
								{
									row.Append(f4d.Form(k + 1));
									expandedAbbreviationSgroupCountInRow++;
									// Check if need to stop writing this row or this block
									bool stopWritingThisRow = row.ToString().Length > 80;
									bool stopWritingThisBlock = expandedAbbreviationSgroupCountInRow > maxNumOfSgrId;
									stopChecking = stopWritingThisRow || stopWritingThisBlock;
									if (stopChecking)
									{
										// Remember blockEnd
										blockEnd = k;
										// Remember blockStart
										l = k;
										// Reset maxNumOfSgrId
										maxNumOfSgrId = stopWritingThisBlock ? (expandedAbbreviationSgroupCountInRow - 1) : expandedAbbreviationSgroupCountInRow;
										break;
									}
									if (j == 1)
									{
										expandedAbbreviationSgroupCount++;
									}
									// Remember lastWrittenRow
									lastWrittenRow = row.ToString();
								}
							}
							// Remember blockStart if all sgroups are processed
							if (j == 1 && !stopChecking)
							{
								l = k;
							}
							// Write last row
							if (j == 2 && expandedAbbreviationSgroupCount > 0)
							{
								buff.Append(lastWrittenRow);
								buff.Append(lineEnd);
							}
						}
					}
				}

				// Purity data groups are destroyed after they are written. They appear in this
				// output but are removed from the model.
				for (int ix = allButLinknodes.Count - 1; ix >= 0; ix--)
				{
					Sgroup sgroup = (Sgroup)allButLinknodes[ix];
					if (sgroup != null)
					{
						if (string.Compare(sgroup.Type, Sgroup.TYPE_DATA, true) == 0)
						{
							if (string.Compare(sgroup.FieldDescription, "CALSARIX_PURITY", true) == 0)
							{
								sgroup.RemoveFromParents();
								sgroup.Destroy();
							}
						}
					}
				}
				return (buff.ToString());
			}

			// This returns null, not an empty string, when there are no groups to write.
			return null;
		}

		private static void AppendSgroupPropertiesI(StringBuilder buffer, ArrayList sgroupIdVector, NodeProperty prop, string propTitle, string propType, string lineEnd)
		{
			for (int i = 0; i <= sgroupIdVector.Count / 8; i++)
			{
				if (sgroupIdVector.Count - i * 8 <= 0) return;
				buffer.Append(propTitle);
				buffer.Append(f3d.Form(Math.Abs(sgroupIdVector.Count - i * 8) >= 8 ? 8 : Math.Abs(sgroupIdVector.Count - i * 8)));
				for (int j = i * 8; j < (i + 1) * 8; j++)
				{
					if (j >= sgroupIdVector.Count) break;
					Sgroup sgr = (Sgroup)sgroupIdVector[j];
					if (sgr != null)
					{
						if (propType == "int")
						{
							int intProp = sgr.GetIntegerProperty(prop);
							buffer.Append(f4d.Form(j + 1));
							buffer.Append(f4d.Form(intProp));
						}
						else if (propType == "String")
						{
							string strProp = sgr.GetStringProperty(prop);
							buffer.Append(f4d.Form(j + 1));
							buffer.Append(f4s.Form(strProp));
						}
					}
				}
				buffer.Append(lineEnd);
			}

		}

		private static void AppendSgroupProperties(StringBuilder buffer, ArrayList sgroupIdVector, NodeProperty prop, string propTitle, string propType, string lineEnd)
		{
			int count = 0;
			// Only groups that have the property are listed, by their 1-based number, 8 per line.
			int[] sgroupsWithProperty = new int[sgroupIdVector.Count];
			for (int i = 0; i < sgroupIdVector.Count; i++)
			{
				Sgroup sgr = (Sgroup)sgroupIdVector[i];
				if (sgr != null)
				{
					if (sgr.GetProperty(prop) != null)
					{
						sgroupsWithProperty[count] = i + 1;
						count++;
					}
				}
			}
			if (count > 0)
			{
				for (int i = 0; i <= count / 8; i++)
				{
					if (count - i * 8 <= 0) return;
					buffer.Append(propTitle);
					buffer.Append(f3d.Form(Math.Abs(count - i * 8) >= 8 ? 8 : Math.Abs(count - i * 8)));
					for (int j = i * 8; j < (i + 1) * 8; j++)
					{
						if (j >= count) break;
						Sgroup sgr = (Sgroup)sgroupIdVector[sgroupsWithProperty[j] - 1];
						if (sgr != null)
						{
							buffer.Append(f4d.Form(sgroupsWithProperty[j]));
							if (propType == "int")
							{
								int intProp = sgr.GetIntegerProperty(prop);
								buffer.Append(f4d.Form(intProp));
							}
							else if (propType == "String")
							{
								string strProp = sgr.GetStringProperty(prop);
								buffer.Append(" ");
								buffer.Append(f3s.Form(strProp));
							}
						}
					}
					buffer.Append(lineEnd);
				}
			}
		}

		/// <summary>
		/// Writes out a string for the abbreviation superatom sgroup lines in the CTV2.0 format
		/// </summary>
		/// <param name="sgroups"></param>
		/// <param name="atomNumbers"></param>
		/// <param name="molecule"></param>
		/// <param name="lineEnd"></param>
		/// <returns></returns>
		/// <example>
		/// Writing out all of the superatom lines:
		/// 
		/// <code>
		/// writer.Write(Sgroup.WriteCTSuperSgroupLineV2(sgroups, atomNumbers, molecule, "\n"));
		/// </code>
		/// </example>
		public static string WriteCTSuperSgroupLineV2(ArrayList sgroups, Hashtable atomNumbers, Molecule molecule, String lineEnd)
		{
			if (sgroups != null)
			{
				StringBuilder buff = new StringBuilder();
				// The bond list of every group is refreshed, even groups that are not
				// abbreviations. A label line is written only for an abbreviation with at most one
				// crossing bond.
				for (int i = 0; i < sgroups.Count; i++)
				{
					Sgroup sgroup = (Sgroup)sgroups[i];
					UpdateSuperSgroupBondList(sgroup);
					if (sgroup != null && string.Compare(sgroup.Type, TYPE_ABBREV, true) == 0)
					{
						ArrayList bonds = sgroup.GetChildrenOfType(Bond.OTYPE);
						if (bonds == null || bonds.Count <= 1)
						{
							string text = sgroup.GetStringProperty(Sgroup.TEXT);

							if (text != string.Empty)
							{
								Bond b = (Bond)sgroup.GetChild(Bond.OTYPE);
								int atomNum = 0, atomNum2 = 0;
								if (b != null)
								{
									Atom at = b.GetAtom(0);
									Atom at2 = b.GetAtom(1);
									// The inner atom is written first and the outer atom second.
									if (at.HasParent(sgroup))
									{
										atomNum = (int)atomNumbers[at];
										atomNum2 = (int)atomNumbers[at2];
									} else
									{
										atomNum = (int)atomNumbers[at2];
										atomNum2 = (int)atomNumbers[at];
									}
								}
								else
								{
									ArrayList atoms = sgroup.GetChildrenOfType(Atom.OTYPE);
									if (atoms != null)
									{
										if (molecule is Fragment)
										{
											atoms = RemoveOutsideFragmentObj(atoms, molecule as Fragment);
										}
										atomNum = (int)atomNumbers[atoms[0]];
										atomNum2 = 0;
									}
								}
								// Equal numbers, such as when there is no bond and no atoms, mean
								// there is nothing to write.
								if (atomNum != atomNum2)
								{
									buff.Append("G  ");
									buff.Append(f3d.Form(atomNum));
									buff.Append(f3d.Form(atomNum2));
									buff.Append(lineEnd);
									buff.Append(text);
									buff.Append(lineEnd);
								}
							}
						}
					}
				}
				return (buff.ToString());
			}
			return null;
		}

		/// <summary>
		/// Checks all atoms of a bond to see which part of the molecule they are currently attached to
		/// and then detaches that atom or bond from the one in which this sgroup is in
		/// </summary>
		/// <remarks>
		/// Assume the bond does not fall inside any abbreviation groups
		/// </remarks>
		/// <param name="toDetach">
		/// Bond to be detached
		/// </param>
		/// <returns>
		/// If any changes were made to this sgroup or not
		/// </returns>
		public bool Detach(Bond toDetach)
		{
			if (toDetach != null)
			{
				// The first atom of the bond that is not a child of this group is the atom
				// detached from. Only that atom is acted on.
				foreach (Atom toCheck in toDetach.Atoms)
				{
					ArrayList childrenAtoms = GetChildrenOfType(Atom.OTYPE);
					bool bFound = false;
					if (childrenAtoms != null)
					{
						foreach (Atom relevantAtom in childrenAtoms)
						{
							if (toCheck == relevantAtom)
							{
								bFound = true;
							}
						}
						if (!bFound)
						{
							return Detach(toDetach, toCheck);
						}
					}
				}
			}
			return false;
		}

		/// <summary>
		/// Checks if the bond needs to be detached from other abbreviation sgroup, then
		/// checks to see if the atom is currently attached to this S-groups parent molecule
		/// or a child abbreviation sgroup and attaches it properly
		/// </summary>
		/// <param name="toDetach">
		/// Bond to be detached
		/// </param>
		/// <param name="detachFrom">
		/// Atom that connects to the molecule or child sgorup
		/// </param>
		/// <returns>
		/// If any changes were made to this sgroup or not
		/// </returns>
		public bool Detach(Bond toDetach, Atom detachFrom)
		{
			ArrayList parents = toDetach.GetAbbrevSgroupParents();
			if (parents != null)
			{
				foreach (Object parent in parents)
				{
					if ((Sgroup)parent == this)
					{
						AttachmentPointSgroup detachFromAttach = GetAttachmentPointSgroup(detachFrom);
						// A change is made only when the attachment point holds at least 2 atoms.
						// If the atom belongs to another abbreviation, the detach continues there
						// using this group's attachment atom.
						if (detachFromAttach != null && detachFromAttach.Atoms != null && detachFromAttach.AtomCount >= 2)
						{
							detachFromAttach.Atoms.Remove(detachFrom);
							RemoveChild(toDetach);
							Sgroup newParent = detachFrom.GetAbbrevSgroupParent();
							if (newParent != null)
							{
								return newParent.Detach(toDetach, detachFromAttach.AttachmentAtom);
							}
							return true;
						}
					}
				}
			}
			return false;
		}

		/// <summary>
		/// Removed the Bond if needed from its attachment point that is told to detach,
		/// then checks if the new attachment atom is from a child superatom sgroup or molecule,
		/// and then does proper adjust
		/// </summary>
		/// <param name="pickedAttach">
		/// Attachment point sgroup to be detach from
		/// </param>
		/// <param name="nearAttach">
		/// Attachment point sgroup that is attaching to
		/// </param>
		/// <param name="bondOrder">
		/// Bond order
		/// </param>
		/// <param name="removeLG">
		/// If we should remove any leaving groups on these 2 attachment point sgroups
		/// </param>
		/// <returns>
		/// Returns the bond if successful, otherwise return null
		/// </returns>
		public Bond Attach(AttachmentPointSgroup pickedAttach, AttachmentPointSgroup nearAttach, Bond.BondTypeEnum bondOrder, bool removeLG)
		{
			return Attach(pickedAttach, nearAttach, bondOrder, removeLG, true);
		}

		/// <summary>
		/// Removed the Bond if needed from its attachment point that is told to detach,
		/// then checks if the new attachment atom is from a child superatom sgroup or molecule,
		/// and then does proper adjust
		/// </summary>
		/// <param name="pickedAttach">
		/// Attachment point sgroup to be detach from
		/// </param>
		/// <param name="nearAttach">
		/// Attachment point sgroup that is attaching to
		/// </param>
		/// <param name="bondOrder">
		/// Bond order
		/// </param>
		/// <param name="removeLG">
		/// If we should remove any leaving groups on these 2 attachment point sgroups
		/// </param>
		/// <param name="addBond">
		/// If we should add the Bond created to the appropriate sgroups after it is created
		/// </param>
		/// <returns>
		/// Returns the bond if successful, otherwise return null
		/// </returns>
		public Bond Attach(AttachmentPointSgroup pickedAttach, AttachmentPointSgroup nearAttach, Bond.BondTypeEnum bondOrder, bool removeLG, bool addBond)
		{
			Bond bond = null;
			// Both attachment atoms and the parent molecule must be present
			Molecule parentMolecule = (Molecule)GetParent(Molecule.OTYPE);
			if (pickedAttach != null && pickedAttach.AttachmentAtom != null &&
				nearAttach != null && nearAttach.AttachmentAtom != null &&
				parentMolecule != null)
			{
				// The bond is always created in the parent molecule. With addBond, it is also
				// added to this group and to the abbreviation groups that own each end atom.
				bond = parentMolecule.AddBond(pickedAttach.AttachmentAtom, nearAttach.AttachmentAtom, bondOrder);
				if (bond != null && addBond)
				{
					AddChild(bond);
				}
				Sgroup pickAppAtomParent = pickedAttach.AttachmentAtom.GetAbbrevSgroupParent();
				if (pickAppAtomParent != null && addBond)
				{
					pickAppAtomParent.AddChild(bond);
				}
				Sgroup nearAppAtomParent = nearAttach.AttachmentAtom.GetAbbrevSgroupParent();
				if (nearAppAtomParent != null && addBond)
				{
					nearAppAtomParent.AddChild(bond);
				}

				// The leaving atom is destroyed, and the partner atom becomes the new second atom
				// of the attachment point.
				if (removeLG)
				{
					if (pickedAttach.LeavingAtom != null)
					{
						Atom lvg = pickedAttach.LeavingAtom;
						pickedAttach.RemoveLeavingAtom();
						lvg.Destroy();
					}
					pickedAttach.AddChild(nearAttach.AttachmentAtom);// Fix up the attachment point
				}
			}
			return bond;
		}

		/// <summary>
		/// At an attachment atom and the atom that specifies this abbreviation sgroup, and bond order.
		/// this abbreviation sgroup must contain the sproutAtom
		/// </summary>
		/// <param name="toAttach">
		/// Atom to attach
		/// </param>
		/// <param name="bondOrder">
		/// Bond order
		/// </param>
		/// <param name="sproutAtom">
		/// Atom that is contained in this abbreviation sgroup
		/// </param>
		/// <param name="removeLG">
		/// If we should remove the leaving group
		/// </param>
		public Bond Attach(Atom toAttach, Bond.BondTypeEnum bondOrder, Atom sproutAtom, bool removeLG)
		{
			Bond bond = null;
			Molecule parentMolecule = (Molecule)GetParent(Molecule.OTYPE);
			if (toAttach != null && sproutAtom != null &&
				parentMolecule != null)
			{
				bond = parentMolecule.AddBond(toAttach, sproutAtom, bondOrder);
				if (bond != null)
				{
					AddChild(bond);
				}
				Sgroup toAttachParent = toAttach.GetAbbrevSgroupParent();
				if (toAttachParent != null)
				{
					toAttachParent.AddChild(bond);
				}
				ArrayList atts = sproutAtom.GetParentsOfType(AttachmentPointSgroup.OTYPE);
				if (atts != null && atts.Count > 0)
				{
					// A free attachment point whose direction matches the new atom is preferred.
					// Otherwise the lowest leaving group ID at the sprout atom is used, and a
					// two-atom point qualifies only if its second atom is in a leaving group.
					AttachmentPointSgroup matchingDirection = GetFreeAttachGroupWithDirectionMatch(toAttach.Xyz);
					AttachmentPointSgroup lowest = null;
					if (matchingDirection != null && atts.Contains(matchingDirection))
					{
						lowest = matchingDirection;
					}
					else
					{
						foreach (AttachmentPointSgroup att in atts)
						{
							if (att != null && att.AttachmentAtom == sproutAtom)
							{
								if (att.AtomCount == 2)
								{
									if (((Atom)att.Atoms[1]).GetLeavingSgroupParent() != null && (lowest == null || lowest.LeavingGroupID > att.LeavingGroupID))
									{
										lowest = att;
									}
								}
								else
								{
									if (lowest == null || lowest.LeavingGroupID > att.LeavingGroupID)
									{
										lowest = att;
									}
								}
							}
						}
					}
					if (removeLG && lowest != null)
					{
						if (lowest.AtomCount == 2)
						{
							Atom lvg = (Atom)lowest.Atoms[1];
							lowest.RemoveLeavingAtom();
							lvg.Destroy();
						}
						lowest.AddChild(toAttach);
					}
				}
			}
			return bond;
		}

		/// <summary>
		/// At an attachment atom and the leaving group polarity that will be removed, 
		/// and the bond order.
		/// </summary>
		/// <param name="toAttach">
		/// Atom to attach
		/// </param>
		/// <param name="bondOrder">
		/// Bond order
		/// </param>
		/// <param name="lg">
		/// The leaving group that will be removed
		/// </param>
		/// <param name="removeLG">
		/// If we should remove the leaving group
		/// </param>
		public Bond Attach(Atom toAttach, Bond.BondTypeEnum bondOrder, AttachmentPointSgroup.LeavingGroupPolarityEnum lg, bool removeLG)
		{
			ArrayList attachList = GetFreeAttachmentGroups();
			if (attachList != null)
			{
				foreach (AttachmentPointSgroup freeAttachPoint in attachList)
				{
					if (freeAttachPoint.LeavingGroupPolarity == lg)
					{
						return Attach(toAttach, bondOrder, freeAttachPoint.AttachmentAtom, removeLG);
					}
				}
			}
			return null;
		}

		/// <summary>
		/// At an attachment atom and the leaving group(first letter of a string) that will be removed, 
		/// and the bond order.
		/// </summary>
		/// <param name="toAttach">
		/// Atom to attach
		/// </param>
		/// <param name="bondOrder">
		/// Bond order
		/// </param>
		/// <param name="lg">
		/// The leaving group that will be removed
		/// </param>
		/// <param name="removeLG">
		/// If we should remove the leaving group
		/// </param>
		public Bond Attach(Atom toAttach, Bond.BondTypeEnum bondOrder, string lg, bool removeLG)
		{
			return Attach(toAttach, bondOrder, AttachmentPointSgroup.String2LeavingGroupPolarity(lg), removeLG);
		}

		/// <summary>
		/// At an attachment atom and the bond order. The atom will be attached to the free attachment
		/// point with the lowest leaving group id, or if there aren't any the first atom 
		/// </summary>
		/// <param name="toAttach">
		/// Atom to attach
		/// </param>
		/// <param name="bondOrder">
		/// Bond order
		/// </param>
		public Bond Attach(Atom toAttach, Bond.BondTypeEnum bondOrder)
		{
			Bond bond = null;
			AttachmentPointSgroup freeApp = GetFreeAttachGroupWithLowestNum();
			if (freeApp != null)
			{
				bond = Attach(toAttach, bondOrder, freeApp.AttachmentAtom, true);
			}
			else if (AtomCount > 0 && GetChildrenOfType(AttachmentPointSgroup.OTYPE) == null)
			{
				bond = Attach(toAttach, bondOrder, Atoms[0] as Atom, true);
			}

			return bond;
		}
	}
	#endregion Functions for saving Sgroups
}
