namespace CALSARIX.Draw.Chemistry
{
	using System;
	using System.Collections;
	using CALSARIX.Draw.Nodes;
	using CALSARIX.Draw.Utils;
	using CALSARIX.Draw.Utils.Abbreviations;

	public partial class Sgroup : ChemObject
	{
		/// <summary>
		/// Copies a sequence into retMol with its attachment points, atoms, stereo text, and parent
		/// sgroups other than abbrev. Bonds are added only when they stay inside the sequence or
		/// leave it, never when they run into abbrev.
		/// </summary>
		private static void AddSequenceToMol(Molecule retMol, Sgroup otherSeq, Sgroup abbrev)
		{
			retMol.AddChild(otherSeq);
			// need to add the crossing attachment pts too
			ArrayList attachmentPts = otherSeq.GetChildrenOfType(AttachmentPointSgroup.OTYPE);

			if (attachmentPts != null)
			{
				foreach (AttachmentPointSgroup attachmentPoint in attachmentPts)
				{
					retMol.AddChild(attachmentPoint);
				}
			}

			foreach (Atom atom in otherSeq.Atoms)
			{
				// only add the atom and the bonds it uses for
				// sgroup parents
				retMol.AddChild(atom);

				ChemText chemtext = atom.GetParent(ChemText.OTYPE) as ChemText;
				if (chemtext != null)
				{
					StereoGroup stereoGroup = chemtext.GetParent(StereoGroup.OTYPE) as StereoGroup;
					if (stereoGroup != null)
					{
						retMol.AddChild(chemtext);
						retMol.AddChild(stereoGroup);
					}
				}

				// The abbreviation being replaced is skipped, so it is not carried into the
				// result.
				foreach (Sgroup sg in atom.GetParentsOfType(OTYPE))
				{
					if (sg != abbrev)
					{
						retMol.AddChild(sg);
					}
				}

				ArrayList bonds = atom.Bonds;

				if (bonds != null)
				{
					foreach (Bond bond in bonds)
					{
						// can't add the bond if its not in the atom,
						// if it is, then we have to make sure that
						// the bond really belongs in the sequence
						// or that its attached to the abbreviation
						if (!otherSeq.HasChild(bond))
						{
							retMol.AddChild(bond);
						}
						else
						{
							Atom otherSeqChild = bond.GetOtherAtom(atom);

							// add all bonds not connected to the abbreviation
							if (!abbrev.HasChild(otherSeqChild))
							{
								retMol.AddChild(otherSeqChild);
								retMol.AddChild(bond);
							}
						}
					}
				}
			}
		}

		/// <summary>
		/// True only for the unit at index 0; false when no sequence unit is related.
		/// </summary>
		public bool IsFirstSequnece
		{
			get
			{
				var seqUnit = RelatedSeqUnit;
				if (seqUnit != null)
				{
					if (seqUnit.Index == 0)
					{
						return true;
					}
				}
				return false;
			}
		}

		public bool IsLastSequnece
		{
			get
			{
				var seqUnit = RelatedSeqUnit;
				if (seqUnit != null)
				{
					var seq = seqUnit.Sequence;
					if (seq != null)
					{
						// The last unit is the one whose index equals count - 1; false when the
						// unit has no sequence.
						if (seq.SequenceList.Count - 1 == seqUnit.Index)
						{
							return true;
						}
					}
				}
				return false;
			}
		}

		/// <summary>
		///  More close to the definition of IsLinker defined in MDLDRAW-841:
		///  HELM linker need:
		///    1. Expanded sequence class name contains "LINKER";
		///    2. Expanded sequence contains at least 2 attachment points;
		///  However, compatibility is transparent to the guests out this function.
		///  A(p)-L-G(p)
		///  </summary>
		/// <returns>true if it is a linker, otherwise false</returns>
		public bool IsSequenceLinker()
		{
			// Both rules must hold: the class contains the linker marker and there are at least
			// two attachment points.
			if (SuperatomClass.Contains(CLASS_LINKER))
			{
				var attachmentPoints = GetChildrenOfType(AttachmentPointSgroup.OTYPE);
				if (attachmentPoints != null && attachmentPoints.Count >= 2)
				{
					return true;
				}
			}

			return false;
		}

		/// <summary>
		///  determines if the given sgroup contains
		///  a cross attachment point defind by the two atoms
		///  the linker defines, for example R1-R1 on a sugar
		///  </summary>
		///  <returns>true if there is one defined in the sgroup, false otherwise</returns>
		public bool IsCrossAttachmentPoint(Atom attachAtom, Atom leavingAtom)
		{
			var attachmentPointSgs = GetChildrenOfType(AttachmentPointSgroup.OTYPE);
			if (attachmentPointSgs != null)
			{
				foreach (AttachmentPointSgroup attachSgroup in attachmentPointSgs)
				{
					// Only Cross polarity counts; a Left or Right point on the same atom pair
					// returns false.
					if (attachSgroup.AttachmentAtom == attachAtom &&
					    attachSgroup.LeavingAtom == leavingAtom &&
					    attachSgroup.LeavingGroupPolarity == AttachmentPointSgroup.LeavingGroupPolarityEnum.Cross)
					{
						return true;
					}
				}
			}

			return false;
		}

		/// <summary>
		/// True when some sgroup in sgs other than sg holds the atom.
		/// </summary>
		private static bool HasSeqChild(ArrayList sgs, Sgroup sg, Atom atom)
		{
			foreach (Sgroup child in sgs)
			{
				if (child != sg && child.HasChild(atom))
				{
					return true;
				}
			}

			return false;
		}

		/// <summary>
		/// The first bonded atom pair decides the result. The answer is false when that pair
		/// belongs to a Cross attachment point, so a cross link is not treated as backbone.
		/// </summary>
		public bool HasBackBoneTo(Sgroup otherSg)
		{
			if (AtomCount > 0 && otherSg.AtomCount > 0)
			{
				foreach (Atom myAtom in Atoms)
				{
					foreach (Atom otherAtom in otherSg.Atoms)
					{
						if (otherAtom.HasBondToAtom(myAtom))
						{
							ArrayList sgs = myAtom.GetParentsOfType(AttachmentPointSgroup.OTYPE);
							if (sgs != null)
							{
								foreach (AttachmentPointSgroup sg in sgs)
								{
									if (sg.HasChild(otherAtom) && sg.LeavingGroupPolarity == AttachmentPointSgroup.LeavingGroupPolarityEnum.Cross)
									{
										return false;
									}
								}
							}

							return true;
						}
					}
				}
			}
			return false;
		}

		public bool HasSeqPositionData
		{
			get
			{
				if (AtomCount > 0)
				{
					// Only the first atom is checked, on the premise that position data covers all
					// atoms of the group.
					ArrayList parentSgs = (Atoms[0] as Atom).GetParentsOfType(OTYPE);
					if (parentSgs != null)
					{
						foreach (Sgroup parentSg in parentSgs)
						{
							if (parentSg.IsSequencePositionData)
							{
								return true;
							}
						}
					}
				}
				return false;
			}
		}
		public bool IsInBackBone()
		{
			ArrayList attachmentPointSgs = GetChildrenOfType(AttachmentPointSgroup.OTYPE);
			if (attachmentPointSgs != null)
			{
				foreach (AttachmentPointSgroup attachSgroup in attachmentPointSgs)
				{
					// A backbone point needs both an attachment atom and a leaving atom, with Left
					// or Right polarity; Cross points never count.
					if (attachSgroup.AtomCount >= 2)
					{
						if (attachSgroup.LeavingGroupPolarity == AttachmentPointSgroup.LeavingGroupPolarityEnum.Left ||
						    attachSgroup.LeavingGroupPolarity == AttachmentPointSgroup.LeavingGroupPolarityEnum.Right)
						{
							return true;
						}
					}
				}
			}
			return false;
		}

		/// <summary>
		///  Calculate the flipped vector if an abbreviation is flipped 180 degree.
		/// </summary>
		/// <returns>the vector</returns>
		private double CalculateFlippedVector()
		{
			// Stays 0 when the group is not a sequence abbreviation or lacks two distinct
			// attachment atoms.
			double retDeltaXYZ = 0;
			if (IsSequenceAbbreviation() == true)
			{
				var attachAtom = GetFirstAttachPoint();
				var leavingAtom = GetSecondAttachPoint();

				if (leavingAtom != null && attachAtom != null && leavingAtom != attachAtom)
				{
					// line by y = k*x + b
					var point1 = attachAtom.Xyz;
					var point2 = leavingAtom.Xyz;
					// Slope of the line through the first and second attachment atoms; the atoms
					// on either side of this line decide whether the abbreviation reads flipped.
					double k = (point1.y - point2.y) / (point1.x - point2.x);
					// A vertical line would divide by zero, so the run is replaced by 0.00001,
					// giving a very steep but finite slope.
					if (point1.x == point2.x) // y = x / 10^-5
					{
						k = (point1.y - point2.y) / 0.00001;
					}
					// A horizontal line gives k = 0, and the perpendicular below divides by k, so
					// k is set to a tiny nonzero value instead.
					if (point1.y == point2.y)
					{
						k = 0.00001;
					}
					double b = point1.y - k * point1.x;
					// Reduce a lot of time.
					if (Atoms != null)
					{
						var tmpRotatedPoint = new Point3d();
						for (int i = 0, j = Atoms.Count; i < j; i++)
						{
							var atom = (Atom)Atoms[i];
							if (atom != attachAtom && atom != leavingAtom)
							{
								var originalXyz = atom.Xyz;
								// vertical line by y = k' * x + b ( k' = -1 / k )
								double b1 = originalXyz.y + (1 / k) * originalXyz.x;
								// Intersection point coordinates by two lines.
								tmpRotatedPoint.x = (b1 - b) * k / (Math.Pow(k, 2) + 1);
								// Foot of the perpendicular from the atom onto the attachment
								// line, e.g. k = 1, b = 0 and atom (0, 2) give b1 = 2 and foot (1,
								// 1).
								tmpRotatedPoint.y = (b + Math.Pow(k, 2) * b1) / (Math.Pow(k, 2) + 1);
								// The minimal distance from a point to a line.
								double minDistance = tmpRotatedPoint.Distance(originalXyz);
								// For a vertical line, left and right are compared on x; otherwise
								// above and below are compared on y. Atoms lying on the line add
								// nothing.
								if (point1.x == point2.x)
								{
									if (point1.y > point2.y)
									{
										if (originalXyz.x > tmpRotatedPoint.x)
											retDeltaXYZ += minDistance;
										else if (originalXyz.x < tmpRotatedPoint.x)
											retDeltaXYZ -= minDistance;
									}
									else if (point1.y < point2.y)
									{
										if (originalXyz.x > tmpRotatedPoint.x)
											retDeltaXYZ -= minDistance;
										else if (originalXyz.x < tmpRotatedPoint.x)
											retDeltaXYZ += minDistance;
									}
								}
								else if (point1.x < point2.x)
								{
									if (originalXyz.y > tmpRotatedPoint.y)
										retDeltaXYZ += minDistance;
									else if (originalXyz.y < tmpRotatedPoint.y)
										retDeltaXYZ -= minDistance;
								}
								else if (point1.x > point2.x)
								{
									if (originalXyz.y > tmpRotatedPoint.y)
										retDeltaXYZ -= minDistance;
									else if (originalXyz.y < tmpRotatedPoint.y)
										retDeltaXYZ += minDistance;
								}
							}
						}
					}

				}
			}
			return retDeltaXYZ;
		}

		/// <summary>
		///  Convert the Sgroup of internal sequence to full Sgroup.
		/// </summary>
		/// <param name="sgroupIn">The sgroup internal sequence</param>
		/// <param name="mol">The container of sequence</param>
		/// <param name="bondLength">The bond length of local molecule</param>
		/// <returns>The full sequence sgroup, or the given sgroup if it is not converted</returns>
		public static Sgroup ConvertInternalToFullSequence(Sgroup sgroupIn, Molecule mol, double bondLength)
		{
			// check to see if its an inline sequence
			if (sgroupIn.SuperatomClass.Length > 0 &&
					sgroupIn.DisplayName.Length > 0 &&
					sgroupIn.AtomCount == 1 &&
					sgroupIn.IsSequenceAbbreviation())
			{
				// It's also built in led1 sequence.
				if (sgroupIn.RelatedSeqUnit == null || !sgroupIn.RelatedSeqUnit.IsModified)
				{
					Abbreviation abbreviation = GetAbbreviationWithDisplayName(sgroupIn.DisplayName,
					                                                           sgroupIn.SuperatomClass,
					                                                           true, mol); // Abbreviation
					// Falls back to Text and then to the one-letter name, so a group still
					// resolves after the naming mode has changed.
					if (abbreviation == null && sgroupIn.Text != null)
					{
						// If user used single letter naming mode and then changing to longer naming mode
						abbreviation = GetAbbreviationWithDisplayName(sgroupIn.Text, sgroupIn.SuperatomClass, true, mol);
					}
					if (abbreviation == null && sgroupIn.Text != null)
					{
						// If use default long naming mode and then changing to single letter naming mode
						// and the sgroupIn doesn't contain any information about single letter name
						abbreviation = GetAbbreviationWithOneLetterDisplayName(sgroupIn.Text, sgroupIn.SuperatomClass, true, mol);
					}
					if (abbreviation != null)
					{
						Molecule tmpMol = abbreviation.MolFileContent;
						if (tmpMol != null)
						{
							Sgroup mainAbbrev = tmpMol.GetMainAbbrev();

							// A template whose main abbreviation has only one atom has nothing to
							// expand into.
							if (mainAbbrev != null && mainAbbrev.AtomCount > 1)
							{
								bool isNeedRotate = false;
								// The template is turned by pi only when both left/right tests
								// agree that the monomer is mirrored. The copy keeps the shared
								// template from being rotated in place.
								if (LeftIsRight(sgroupIn, bondLength) && RightIsLeft(sgroupIn, bondLength))
								{
									// Assumes flip left to right if both conditions are satisfied
									tmpMol = tmpMol.Copy; // Avoid stepping from the stool to the pitfall (unknown reason)
									tmpMol.Rotate(tmpMol.GetMainAbbrev().DataCoord, 3.141592654);
									isNeedRotate = true;
								}
 
								// for each attachment group calculate the delta
								Hashtable attachChange = new Hashtable();

								// Records each leaving atom's offset from the template's data
								// point, keyed by leaving group ID, so free leaving atoms can be
								// placed at the same offset after expansion.
								ArrayList currentFreeAttachGroups = sgroupIn.GetFreeAttachmentGroups();
								ArrayList templateFreeAttachGroups = mainAbbrev.GetFreeAttachmentGroups();
								if (templateFreeAttachGroups != null && templateFreeAttachGroups.Count > 0 &&
								    currentFreeAttachGroups != null && currentFreeAttachGroups.Count > 0)
								{
									foreach (AttachmentPointSgroup currentAp in currentFreeAttachGroups)
									{
										if (currentAp.AttachmentAtom != null && currentAp.LeavingAtom != null)
										{
											AttachmentPointSgroup templateAp = null;

											foreach (AttachmentPointSgroup tempAp in templateFreeAttachGroups)
											{
												if (tempAp.LeavingGroupID == currentAp.LeavingGroupID)
												{
													templateAp = tempAp;
													break;
												}
											}
											if (templateAp != null && templateAp.AttachmentAtom != null &&
											    templateAp.LeavingAtom != null)
											{
												var diff = new Point3d(templateAp.LeavingAtom.Xyz);
												diff.Subtract(mainAbbrev.DataCoord);

												// Hashtable.Add throws on a duplicate key, so two
												// free points with the same leaving group ID would
												// fail here.
												attachChange.Add(currentAp.LeavingGroupID, diff);
											}
										}
									}
								}

								Sgroup exsg = ReplaceAbbrevWithTemplate(sgroupIn, tmpMol, mol, bondLength);
								if (exsg != null && attachChange.Count > 0)
								{
									ArrayList newAttachGroups = exsg.GetChildrenOfType(AttachmentPointSgroup.OTYPE);
									if (newAttachGroups != null && newAttachGroups.Count > 0)
									{
										foreach (AttachmentPointSgroup newAp in newAttachGroups)
										{
											Point3d p = attachChange[newAp.LeavingGroupID] as Point3d;
											if (p != null && newAp.AttachmentAtom != null && newAp.LeavingAtom != null)
											{
												// After the pi rotation, Cross offsets are mirrored
												// in y and Left/Right offsets in x, so leaving atoms
												// sit on the side they had before.
												if (isNeedRotate)
												{
													if (newAp.LeavingGroupPolarity == AttachmentPointSgroup.LeavingGroupPolarityEnum.Cross)
													{
														p.y *= -1;
													}
													else if (newAp.LeavingGroupPolarity == AttachmentPointSgroup.LeavingGroupPolarityEnum.Right)
													{
														p.x *= -1;
													}
													else if (newAp.LeavingGroupPolarity == AttachmentPointSgroup.LeavingGroupPolarityEnum.Left)
													{
														p.x *= -1;
													}
												}
												// The offset is turned back into an absolute
												// position relative to the expanded group's data
												// point.
												p.Add(exsg.DataCoord);
												newAp.LeavingAtom.Xyz = p;
											}
										}
									}
								}
								// If it can be mapped back and the undo menu is pressed, 
								// it will cause crossed attachment point to lose the second link orders.
								ArrayList childs = exsg.GetChildrenOfType(AttachmentPointSgroup.OTYPE);
								if (childs != null)
								{
									foreach (AttachmentPointSgroup ap in childs)
									{
										ap.RemoveOrphanAttachmentOrders();
										// for those marked leaving group implicit atoms
										ap.RemoveResidueAttachmentOrder(ap.LeavingAtom);
										// for those marked attachment atom implicit atoms
										ap.RemoveResidueAttachmentOrder(ap.AttachmentAtom);
									}
								}

								return exsg;
							}
						}
					}
				}
			}
			return sgroupIn;
		}
		/// <summary>
		/// Uses the abbreviation's own average bond length as the x limit.
		/// </summary>
		public static bool LeftIsRight(Sgroup testThis)
		{
			if (testThis == null)
			{
				return false;
			}
			return LeftIsRight(testThis, GetAbbrevAverageBondLength(testThis));
		}
		/// <summary>
		/// True when the left attachment point lies on the right side. For a one-atom group, the
		/// leaving atom must be to the right of the midpoint and within 6 × |xLimit| in x, unless
		/// its abbreviation is collapsed. For larger groups, the attachment atoms, then the leaving
		/// atoms, then the neighbouring sequences' centres must all be reversed.
		/// </summary>
		public static bool LeftIsRight(Sgroup testThis, double xLimit)
		{
			if (testThis == null)
			{
				return false;
			}

			// find the left and the right attachment points
			var retVal = false;
			AttachmentPointSgroup leftEnd = testThis.GetLeftAttachmentPointSgroup(), rightEnd = testThis.GetRightAttachmentPointSgroup();
			if (leftEnd != null && leftEnd.AttachmentAtom != null)
			{
				if (testThis.AtomCount == 1)
				{
					if (leftEnd.LeavingAtom == null)
					{
						return retVal;
					}
					var startVector = new Point3d(leftEnd.LeavingAtom.Xyz);
					startVector.Subtract(leftEnd.AttachmentAtom.Xyz);
					Sgroup attachPoint = leftEnd.LeavingAtom.GetAbbrevSgroupParent();
					var tmpXYZ = attachPoint != null
					             	? attachPoint.DataCoord
					             	: leftEnd.LeavingAtom.Xyz;
					// The midpoint is the right attachment atom when one exists; otherwise it is
					// the group's centre.
					double xMid = rightEnd != null && rightEnd.AttachmentAtom != null
					              	? rightEnd.AttachmentAtom.Xyz.x
					              	: testThis.GetCenterPosition().x;

					if (tmpXYZ.x > xMid)
					{
						// Avoid calc error during generate sketch in Analysis page.
						if ((attachPoint != null && attachPoint.ExpandedFlag == false) || (startVector.x > 0 && startVector.x < 6 * (xLimit < 0 ? -xLimit : xLimit)))
						{
							retVal = true;
						}
					}
				}
				else if (rightEnd != null && rightEnd.AttachmentAtom != null && leftEnd.AttachmentAtom.Xyz.x > rightEnd.AttachmentAtom.Xyz.x)
				{
					if (leftEnd.LeavingAtom != null && rightEnd.LeavingAtom != null)
					{
						if (leftEnd.LeavingAtom.Xyz.x > rightEnd.LeavingAtom.Xyz.x)
						{
							Sgroup lmSeq = leftEnd.LeavingAtom.GetSequenceParent();
							Sgroup rmSeq = rightEnd.LeavingAtom.GetSequenceParent();
							if (lmSeq == null || rmSeq == null || lmSeq.GetCenterPosition().x > rmSeq.GetCenterPosition().x)
							{
								retVal = true;
							}
						}
					}
					else
					{
						// With a leaving atom missing, reversed attachment atoms alone are enough.
						retVal = true;
					}
				}
			}
			return retVal;
		}

		public static bool IsYDifferentOnLeftAttachment(Sgroup test, double bondLength)
		{
			// A third of the molecule's mode bond length; the bondLength argument is not used. A
			// zero y offset always gives false.
			var yLimit = (test.Molecule.ModeBondLength) / 3;
			// find the left and the right attachment points
			AttachmentPointSgroup leftEnd = test.GetLeftAttachmentPointSgroup();
			if (leftEnd != null && leftEnd.AttachmentAtom != null)
			{
				if (leftEnd.LeavingAtom == null)
				{
					return false;
				}
				var vector = new Point3d(leftEnd.LeavingAtom.Xyz);
				vector.Subtract(leftEnd.AttachmentAtom.Xyz);
				double yDistance = vector.y > 0 ? vector.y : -vector.y;
				if (yDistance == 0)
					return false;
				else
					return yDistance > yLimit;
			}
			return false;
		}

		public static bool IsYDifferentOnRightAttachment(Sgroup test, double bondLength)
		{
			var yLimit = (test.Molecule.ModeBondLength) / 3;
			AttachmentPointSgroup rightEnd = test.GetRightAttachmentPointSgroup();
			if (rightEnd != null && rightEnd.AttachmentAtom != null)
			{
				if (rightEnd.LeavingAtom == null)
				{
					return false;
				}
				var vector = new Point3d(rightEnd.LeavingAtom.Xyz);
				vector.Subtract(rightEnd.AttachmentAtom.Xyz);
				double yDistance = vector.y > 0 ? vector.y : -vector.y;
				if (yDistance == 0)
					return false;
				else
					return yDistance > yLimit;
			}
			return false;
		}

		public static double GetAbbrevAverageBondLength(Sgroup sg)
		{
			double avgBondLength = 0;
			if (sg == null)
				return 0;
			// Groups of one or two atoms have too few bonds for their own average, so the
			// fragment's or the molecule's average is used. The result is 0 when none is
			// available.
			if (sg.AtomCount > 2)
			{
				avgBondLength = sg.AverageBondLength;
			}
			else if (sg.Fragment != null)
			{
				avgBondLength = sg.Fragment.AverageBondLength;
			}
			else if (sg.Molecule != null)
			{
				avgBondLength = sg.Molecule.AverageBondLength;
			}
			return avgBondLength;
		}

		public static bool RightIsLeft(Sgroup testThis)
		{
			if (testThis == null)
			{
				return false;
			}
			return RightIsLeft(testThis, GetAbbrevAverageBondLength(testThis));
		}
		/// <summary>
		/// Mirror of LeftIsRight: the right attachment point plays the role of leftEnd. Here the
		/// right attachment atom is used as the midpoint only when the group is expanded.
		/// </summary>
		public static bool RightIsLeft(Sgroup testThis, double xLimit)
		{
			if (testThis == null)
			{
				return false;
			}

			// find the left and the right attachment points
			var retVal = false;
			AttachmentPointSgroup leftEnd = testThis.GetRightAttachmentPointSgroup(), rightEnd = testThis.GetLeftAttachmentPointSgroup();
			if (leftEnd != null && leftEnd.AttachmentAtom != null)
			{
				if (testThis.AtomCount == 1)
				{
					if (leftEnd.LeavingAtom == null)
					{
						return retVal;
					}
					var vector = new Point3d(leftEnd.AttachmentAtom.Xyz);
					vector.Subtract(leftEnd.LeavingAtom.Xyz);
					Sgroup attachPoint = leftEnd.LeavingAtom.GetAbbrevSgroupParent();
					var tmpXYZ = attachPoint != null
												? attachPoint.DataCoord
												: leftEnd.LeavingAtom.Xyz;
					double xMid = rightEnd != null && rightEnd.AttachmentAtom != null && testThis.ExpandedFlag
						? rightEnd.AttachmentAtom.Xyz.x
					          : testThis.GetCenterPosition().x;

					if (tmpXYZ.x < xMid)
					{
						// Avoid calc error during generate sketch in Analysis page.
						if ((attachPoint != null && attachPoint.ExpandedFlag == false) ||
								(vector.x > 0 && vector.x < 6 * (xLimit < 0 ? -xLimit : xLimit)))
							retVal = true;
					}

				}
				else if (rightEnd != null && rightEnd.AttachmentAtom != null && rightEnd.AttachmentAtom.Xyz.x > leftEnd.AttachmentAtom.Xyz.x)
				{
					if (rightEnd.LeavingAtom != null && leftEnd.LeavingAtom != null)
					{
						if (rightEnd.LeavingAtom.Xyz.x > leftEnd.LeavingAtom.Xyz.x)
						{
							Sgroup rmSeq = rightEnd.LeavingAtom.GetSequenceParent();
							Sgroup lmSeq = leftEnd.LeavingAtom.GetSequenceParent();
							if (rmSeq == null || lmSeq == null || rmSeq.GetCenterPosition().x > lmSeq.GetCenterPosition().x)
							{
								retVal = true;
							}
						}
					}
					else
					{
						retVal = true;
					}
				}
			}
			return retVal;
		}

		public static Sgroup ConvertInternalToFullSequence(Sgroup sgroupIn, Molecule mol)
		{
			return ConvertInternalToFullSequence(sgroupIn, mol, 0);
		}

		/// <summary>
		/// Check if there are any bonds that would make the sgroup a sequence
		/// and not an abbreviation.
		/// </summary>
		public static void AddMissingAttachmentInfo(Sgroup sgroupIn, Molecule mol, bool isNonDefaultStereo)
		{
			// Any bond leaving the group without an attachment point gets a new Cross attachment
			// point holding both atoms, with the next free group ID.
			if (sgroupIn.IsSequenceAbbreviation() && sgroupIn.AtomCount > 0)
			{
				foreach (Atom atom in sgroupIn.Atoms)
				{
					if (atom.BondCount > 0)
					{
						bool isImplicit = false;
						foreach (Bond bond in atom.Bonds)
						{
							Atom otherAtom = bond.GetOtherAtom(atom);
							if (otherAtom != null && sgroupIn.HasChild(otherAtom) == false)
							{
								// its not in the sequence
								if (sgroupIn.GetAttachmentPointSgroup(atom) == null)
								{
									var tmpAps = new AttachmentPointSgroup();
									sgroupIn.AddChild(tmpAps);
									mol.AddChild(tmpAps);
									tmpAps.AddChild(atom);
									tmpAps.AddChild(otherAtom);
									tmpAps.LeavingGroupID = sgroupIn.GetNextAttachmentGroupID();
									tmpAps.LeavingGroupPolarity = AttachmentPointSgroup.LeavingGroupPolarityEnum.Cross;
								}
								// The implict atom should be removed from the monomer.
								isImplicit = false;
								break;
							}
							// For some special stereo parent atom account and bond account, e.g. U2217_GP
							if (isNonDefaultStereo && IsImplicitAttachmentPoint(atom))
							{
								isImplicit = true;
							}
						}
						// Add implict atom to attachment_point
						if (isImplicit && sgroupIn.GetAttachmentPointSgroup(atom) == null)
						{
							var tmpAps = new AttachmentPointSgroup();
							sgroupIn.AddChild(tmpAps);
							mol.AddChild(tmpAps);
							tmpAps.AddChild(atom);
							tmpAps.LeavingGroupID = sgroupIn.GetNextAttachmentGroupID();
							tmpAps.LeavingGroupPolarity = AttachmentPointSgroup.LeavingGroupPolarityEnum.Cross;
						}
					}
				}

				if (isNonDefaultStereo)
				{
					sgroupIn.IsNonDefaultStereoSequence = true;
				}
			}
		}

		public static bool IsImplicitAttachmentPoint(Atom atom)
		{
			// The implicit attachment points means that its attachment point can be implicit
			// attachment point according to its valence (e.g. sodium atom, halogen atom,
			// hydrogen atom) or according to element (e.g. C in caboxyl.).

			// For example, sodium cation can not form bond directly, so its attachment point is always
			// implicit. Halogen atom's valence is 1, in PubChem data's sometimes X isn't distinguish
			// by consistent number. Therefore, we use Z ~ X from RGroup3 to X ~ Z to store to PubChem
			// data.
			if (atom.Type == (int)ELEMENTS.OXYGEN ||  // oxygen
			    atom.Type == (int)ELEMENTS.SULFUR || // sulfur
			    atom.Type == (int)ELEMENTS.SELENIUM)   // selenium
			{
				// Oxygen, sufur and selenium, if valence = 1, it also is the implicit attachment point
				// of a monomer. Otherwise, it may be defined as regular atom in a sequence.
				if (atom.BondOrderCount <= 1)
				{
					return true;
				}
			}
			if (atom.Type == (int)ELEMENTS.NITROGEN) // nitrogen
			{
				// Nitrogen's attachment point still need more algorithm on checking. A valence = 3
				// nitrogen may also be an implicit attachment point.
				if (atom.BondOrderCount <= 2)
				{
					return true;
				}
			}
			return false;
		}

		public static Sgroup ConvertToInternalSequence(Sgroup sgroupIn, Molecule mol)
		{
			return ConvertToInternalSequence(sgroupIn, mol, 0);
		}

		public static Sgroup ConvertToInternalSequence(Sgroup sgroupIn, Molecule mol, double bondLength)
		{
			// A group without a class is returned untouched.
			if (sgroupIn.SuperatomClass.Length <= 0)
			{
				return sgroupIn;
			}

			// hold if for disconnect
			// Converting from (T->U or U->C AND C#'s are active) DisplayName is empty so set it here
			// The only time the DisplayName is not empty is when it is a new sequence placed by removing
			// the old and placing a new one starting with '[' again converting to the inside format
			// take the next else branch
			if (sgroupIn.DisplayName == null || sgroupIn.DisplayName.Length <= 0)
			{
				SetDisplayNameAndDisplayMode(sgroupIn);
			}
			else
			{
				// make sure class name is in the right place!!
				CheckSequenceTextForClassName(sgroupIn);
			}

			// A Cys sequence inside a fragment is expanded and swapped into the sequence
			// dictionary, but the original sgroupIn is what is returned.
			if (sgroupIn.IsCysSequence && sgroupIn.GetParent(Fragment.OTYPE) != null)
			{
				Sgroup newSeq = ConvertInternalToFullSequence(sgroupIn, mol, bondLength);
				if (mol.SequenceDictionary != null)
					mol.ReplaceSequence(sgroupIn, newSeq);
			}
			return sgroupIn;
		}

		/// <summary>
		/// Convert the Sgroup of full sequence to internal.
		/// </summary>
		/// <param name="sgroupIn">The sgroup need be converted</param>
		/// <param name="mol">The container of the sequence</param>
		/// <returns>The converted sgroup</returns>
		public static Sgroup ConvertFromInternalSequence(Sgroup sgroupIn, Molecule mol)
		{
			// check to see if its an inline sequence
			if (sgroupIn.DisplayName.Length > 0 && sgroupIn.AtomCount == 1)
			{
				Abbreviation abbreviation = GetAbbreviationWithDisplayName(sgroupIn.DisplayName,
				                                                           sgroupIn.SuperatomClass,
				                                                           true, mol); // Abbreviation

				if (abbreviation != null)
				{
					// change output to the internal representation

					var holdAbbrevAtom = sgroupIn.Atoms[0] as Atom;
					// in converting we are checking a cys or others disconnect from known sequence
					// so remove seq info and just use sg with info
					// is it a sequence
					if (sgroupIn.SequenceID != 0)
					{
						if (!sgroupIn.SuperatomClass.StartsWith("MOD") &&
						    !sgroupIn.SuperatomClass.StartsWith(CLASS_XLINK_IDENTIFIER))
						{
							if (sgroupIn.AtomCount > 1)
							{
								sgroupIn = ConvertFullToInternalSequence(sgroupIn, mol);
							}

							if (sgroupIn.AtomCount <= 1)
							{
								// just change ok
								// but we lose the attachment atom due to the input rules
								// so we need to set a data point
								Atom sgAtom = sgroupIn.Atoms[0] as Atom;

								// set the force flag for the property change
								// the atom does not know it exists in the sequence
								// updateable behaviour not on for sequence!!
								sgAtom.ForcePropertyChange = true;
								sgAtom.Name = sgroupIn.DisplayName;

								// 259 is the star atom type, so the collapsed atom takes the star
								// symbol while showing the display name.
								sgAtom.Type = (int)ELEMENTS.STAR; // '*'
								// make sure all ap's are toggled back to their internal normal
								// representation - leaving atom is a dummy atom on
								// a bond only to set attachment point
								// take resulting atom only!! i.e "R" not "[*:1]" -z
								ArrayList freeAps = sgroupIn.GetFreeAttachmentGroups();
								if (freeAps != null)
								{
									// Runs in reverse because Destroy may remove entries from the
									// group's attachment list during the loop.
									for (int i = freeAps.Count - 1; i >= 0; i--)
									{
										var ap = freeAps[i] as AttachmentPointSgroup;
										if (ap.AtomCount > 1 && ap.LeavingAtom.GetLeavingSgroupParent() != null)
										{
											ap.RemoveLeavingAtom();
										}
										ap.Destroy();
									}
								}
							}
						}
						else // it is so leave it as it is but make sure it is a mod sequence if 
						{
							if (sgroupIn.AtomCount <= 1)
							{
								sgroupIn = ConvertInternalToFullSequence(sgroupIn, mol);
							}
						}
					}
						// it is a disconnect
					else
					{
						if (sgroupIn.SuperatomClass.StartsWith(CLASS_XLINK_IDENTIFIER))
						{
							// Strips the crosslink prefix, which is taken here to be five
							// characters long.
							sgroupIn.SuperatomClass = sgroupIn.SuperatomClass.Substring(5);
						}
						if (abbreviation.PseudoAtomName.Length > 0)
						{

							// ExpandedFlag is set for the rename and then restored, so the name
							// change applies to the collapsed atom.
							if (!sgroupIn.ExpandedFlag)
							{
								sgroupIn.ExpandedFlag = true;
								holdAbbrevAtom.Name = abbreviation.PseudoAtomName;
								sgroupIn.ExpandedFlag = false;
							}
							else
							{
								holdAbbrevAtom.Name = abbreviation.PseudoAtomName;
							}
							// this one has a star atom, need to remove it from the data dictionary
							Sgroup collectsvs = GetStarAtomDataSgroup(holdAbbrevAtom);
							if (collectsvs != null)
							{
								collectsvs.Destroy();
							}
						}
						else if (abbreviation.StarAtomName.Length > 0) //then we need to check if the atom has the datafield or not in the data fields dictionary
						{
							// make sure its a P not a R (if not expanded or mols )
							if (!sgroupIn.ExpandedFlag)
							{
								sgroupIn.ExpandedFlag = true;
								holdAbbrevAtom.Name = sgroupIn.ParentMoleculePTable.InstanceGetAtomSymbolFromType(259);
								sgroupIn.ExpandedFlag = false;
							}
							else
							{
								holdAbbrevAtom.Name = sgroupIn.ParentMoleculePTable.InstanceGetAtomSymbolFromType(259);
							}

							// check that it has the data parent
							Sgroup collectsvs = GetStarAtomDataSgroup(holdAbbrevAtom);
							// if it doesn't contain it, add it and the data groups!!!
							if (collectsvs == null)
							{
								// Creates a hidden star-atom data sgroup carrying the
								// abbreviation's star name. A name containing % or _ uses the
								// IQLIKE pattern operator.
								collectsvs = new Sgroup();
								(holdAbbrevAtom.GetParent(Molecule.OTYPE) as Molecule).AddChild(collectsvs);
								collectsvs.AddChild(holdAbbrevAtom);
								collectsvs.SetProperty(TYPE, TYPE_DATA);
								collectsvs.DataRenderFlag = false;
								collectsvs.SetProperty(FIELDDESCRIPTION, FIELDNAME_STARATOM);
								collectsvs.SetProperty(DATATEXT, abbreviation.StarAtomName);
								collectsvs.SetProperty(DATACOORD, new Point3d(-0.12, -0.6));
								collectsvs.DataRelativePlacementFlag = true;
								if (abbreviation.StarAtomName.IndexOf("%") >= 0 || abbreviation.StarAtomName.IndexOf("_") >= 0)
								{
									collectsvs.SetProperty(DATAOPERATOR, "IQLIKE");
								}
							}
						}
						else
						{
							// oneface cys -does not have data name in list
							sgroupIn = ConvertInternalToFullSequence(sgroupIn, mol);
						}
					}
				}
			}
			// disconnect types
			else if (sgroupIn.SequenceID == 0)
			{
				if (sgroupIn.SuperatomClass.StartsWith(CLASS_XLINK_IDENTIFIER))
				{
					sgroupIn.SuperatomClass = sgroupIn.SuperatomClass.Substring(5);
				}
			}
			// single sequences, not connected with another base or amino acid
			else
			{
				if (!sgroupIn.SuperatomClass.StartsWith("MOD") && !sgroupIn.SuperatomClass.StartsWith(CLASS_XLINK_IDENTIFIER))
				{
					if (sgroupIn.AtomCount > 1)
					{
						sgroupIn = ConvertFullToInternalSequence(sgroupIn, mol, true);
					}

					if (sgroupIn.AtomCount == 1)
					{
						// just change ok
						// but we lose the attachment atom due to the input rules
						// so we need to set a data point
						Atom sgAtom = sgroupIn.Atoms[0] as Atom;

						// set the force flag for the property change
						// the atom does not know it exists in the sequence
						// updateable behaviour not on for sequence!!
						sgAtom.ForcePropertyChange = true;
						sgAtom.Name = sgroupIn.DisplayName;

						// make sure all ap's are toggled back to their internal normal
						// representation - leaving atom is a dummy atom on
						// a bond only to set attachment point
						// take resulting atom only!! i.e "R" not "[*:1]" -z
						ArrayList freeAps = sgroupIn.GetFreeAttachmentGroups();
						if (freeAps != null)
						{
							for (int i = freeAps.Count - 1; i >= 0; i--)
							{
								var ap = freeAps[i] as AttachmentPointSgroup;
								if (ap.AtomCount > 1 && ap.LeavingAtom.GetLeavingSgroupParent() != null)
								{
									ap.RemoveLeavingAtom();
								}
								ap.Destroy();
							}
						}
					}
				}
			}
			return sgroupIn;
		}
		/// <summary>
		/// Attaches a data sgroup holding the sequence's coordinates to every atom of the group.
		/// Nothing happens when there is no sequence unit or sequence.
		/// </summary>
		public static void StoreSequencePositionOnAtom(Sgroup seqSgroup)
		{
			if (seqSgroup == null)
			{
				return;
			}
			var seqUnit = seqSgroup.RelatedSeqUnit;
			if (seqUnit == null || seqUnit.Sequence == null)
			{
				return;
			}
			Point3d p0 = seqUnit.Sequence.Xyz;

			// Add a sgroup to store position data.
			// add also a data tag which points at the sequence number too since we now have a Xyz
			// data point to go along with the sequence
			var sgDat = new Sgroup();
			sgDat.Type = TYPE_DATA;
			Molecule mol = seqSgroup.Molecule;
			if (mol != null)
			{
				mol.AddChild(sgDat);
			}
			if (seqSgroup.AtomCount > 0)
			{
				foreach (Atom atom in seqSgroup.Atoms)
				{
					// Build sgroup position data.
					sgDat.AddChild(atom);
				}
			}
			sgDat.DataCoord = p0;
			sgDat.DataRelativePlacementFlag = false;
			sgDat.FieldDescription = "SMMX:sequence position data";
		}
		/// <summary>
		/// Moves the side-chain orientation from the group onto a new data sgroup and then clears
		/// it on the group; errors are logged, not thrown.
		/// </summary>
		public static void StoreSideChainOnAtom(Sgroup seqSgroup)
		{
			if (seqSgroup == null)
			{
				return;
			}
			try
			{
				var sgDat = new Sgroup();
				sgDat.Type = TYPE_DATA;
				Molecule mol = seqSgroup.Molecule;
				if (mol != null)
				{
					mol.AddChild(sgDat);
				}
				if (seqSgroup.AtomCount > 0)
				{
					foreach (Atom atom in seqSgroup.Atoms)
					{
						// Build sgroup position data.
						sgDat.AddChild(atom);
					}
				}
				sgDat.DataRelativePlacementFlag = false;
				sgDat.FieldDescription = "SMMX:SIDECHAIN:" + seqSgroup.SideChainOrientation;

				sgDat.IsSideChain = false;
				sgDat.SideChainOrientation = seqSgroup.SideChainOrientation;
				sgDat.DataCoord = seqSgroup.DataCoord;
				seqSgroup.IsSideChain = false;
				seqSgroup.SideChainOrientation = String.Empty;
			}
			catch (Exception e)
			{
				Log.Error(e, "StoreSideChainOnAtom");
			}
		}
	}
}
