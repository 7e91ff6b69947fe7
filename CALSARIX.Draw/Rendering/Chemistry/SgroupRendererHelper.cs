/*
 * Computes bracket end points for an Sgroup and stores them on that Sgroup, appending one entry
 * per bracket to its parallel BRACKETPOINTLIST1, BRACKETPOINTLIST2 and BRACKETBONDS properties.
 * UpdateBracketsPosition is the entry point. Without crossing bonds, it brackets each child bond
 * of the Sgroup for every Sgroup sharing that bond, and adds brackets on the edges of a fragment
 * bounding box when there is one child bond or none. With crossing bonds, given as one list per
 * side, it places one bracket per side: across two bonds, across one bond, or on the bounding-box
 * edge. The holder given to the constructor supplies the renderer, whose preferences and per-node
 * canvas objects drive all placement.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using CALSARIX.Draw.Chemistry;
using CALSARIX.Draw.Interfaces;
using CALSARIX.Draw.Nodes;
using CALSARIX.Draw.Renderer.Preferences;
using CALSARIX.Draw.Utils;

namespace CALSARIX.Draw.Rendering.Chemistry
{
	class SgroupRendererHelper
	{
		/// <summary>
		/// When true, bracket ends lie on the normal to the bond through the anchor point; when
		/// false, brackets are axis-aligned and set vertical or horizontal from the bond direction.
		/// </summary>
		private static bool BRACKETNORMALTOBOND = false;

		/// <summary>
		/// Supplies the renderer used for display preferences, node validation and the canvas
		/// objects that bounding boxes are built from.
		/// </summary>
		private IMoleculeRendererHolder holder;

		#region Helper methods

		/// <summary>
		/// Widens fragmentBoundingBox to take in the box of every canvas object drawn for each
		/// node. Each node is validated first so its canvas objects are current. Every entry is
		/// cast to Node, so callers may pass atoms or Sgroups. Null canvas objects and null boxes
		/// are skipped, and an empty list leaves the box unchanged.
		/// </summary>
		protected void IncorporateIntoBoundingBox(ArrayList nodes, BoundingBox fragmentBoundingBox)
		{
			for (int i = 0, ic = nodes.Count; i < ic; i++)
			{
				Node n = (Node)nodes[i];
				holder.Renderer.ValidateFoundationObject(n);
				List<CanvasObject> cos = GetCanvasObjectsForNode(n);
				if (cos != null)
				{
					for (int j = 0, jc = cos.Count; j < jc; j++)
					{
						CanvasObject co = cos[j];
						if (co != null)
						{
							BoundingBox nodeBoundingBox = co.BBox;
							if (nodeBoundingBox != null)
							{
								fragmentBoundingBox.IncorporateBoundingBox(nodeBoundingBox);
							}
						}
					}
				}
			}
		}

		/// <summary>
		/// Never returns null: a null node, or a renderer with nothing for the node, yields a new
		/// empty list, so callers can loop without checks.
		/// </summary>
		protected List<CanvasObject> GetCanvasObjectsForNode(Node n)
		{
			List<CanvasObject> ret = null;
			if (n != null)
			{
				ret = holder.Renderer.GetCanvasObjectsForNode(n);
			}
			if (ret == null)
			{
				return new List<CanvasObject>();
			}
			else
			{
				return ret;
			}
		}

		#endregion

		#region constructors
		public SgroupRendererHelper(IMoleculeRendererHolder h)
		{
			this.holder = h;
		}
		#endregion

		#region UpdateBracketsPosition methods

		/// <summary>
		/// Scales the bracket width, a percentage, by the distance between the two ends. For
		/// example, ends (0,0) and (0,2) at width 10 give 2 × 10 / 100 = 0.2. A non-positive width
		/// counts as 10.
		/// </summary>
		protected internal virtual double CalcActualBracketWidthFromCoords(int iBracketWidth, Point3d p1, Point3d p2)
		{
			double actualBracketWidth;
			double dDistance = p1.Distance(p2);
			double dBracketWidth = iBracketWidth;
			if (dBracketWidth <= 0)
			{
				// Brackets can be pre-set by the client to have
				// a particular width, which for no reason can be
				// returned here as 0. The user therefore has no
				// simple way of setting the brackets back to 
				// the standard, so:
				dBracketWidth = 10;
			}
			actualBracketWidth = (dDistance * dBracketWidth) / 100;
			return actualBracketWidth;
		}

		/// <summary>
		/// Same as the full overload with no crossing bonds and brackets drawn for non-crossing
		/// cases.
		/// </summary>
		public virtual void UpdateBracketsPosition(Sgroup sgroup)
		{
			this.UpdateBracketsPosition(sgroup, null);
		}

		public virtual void UpdateBracketsPosition(Sgroup sgroup, ArrayList[] CrossingBonds)
		{
			this.UpdateBracketsPosition(sgroup, CrossingBonds, true);
		}

		/// <summary>
		/// When CrossingBonds is not null, entries 0 and 1 are each read as the bond list for one
		/// side, so both must be non-null.
		/// </summary>
		public virtual void UpdateBracketsPosition(Sgroup sgroup, ArrayList[] CrossingBonds, bool drawnoncrossingbondbracket)
		{
			DisplayPreferences prefs = holder.Renderer.prefs;
			int iNumberBonds;
			// Leaving groups get no brackets at all.
			if (sgroup.IsLeavingGroup())
			{
				return;
			}
			// The simple path is taken when no crossing-bond lists are given or both lists are
			// empty; it always returns before the crossing-bond section.
			bool nobracketcuttingbonds = CrossingBonds == null || CrossingBonds[0].Count + CrossingBonds[1].Count == 0;
			if (nobracketcuttingbonds)
			{
				// Bonds that are children of the Sgroup are the bonds its brackets cut.
				ArrayList brackets = sgroup.GetChildrenOfType(Bond.OTYPE);
				if (brackets != null && brackets.Count > 0)
				{
					iNumberBonds = brackets.Count;

					#region bubble sort for a & sec postions of brackets on x axis
					// Sorts the bonds in place by the x of their midpoints, ascending, so brackets
					// are handled left to right.
					if (iNumberBonds > 1)
					{
						for (int j = 0; j < iNumberBonds; j++)
							for (int i = j + 1; i < iNumberBonds; i++)
								if ((brackets[j] as Bond).MidPoint().x > (brackets[i] as Bond).MidPoint().x)
								{
									Bond lambda1 = brackets[j] as Bond;
									brackets[j] = brackets[i];
									brackets[i] = lambda1;
								}
					}
					#endregion
					//loop through bonds
					for (int iCounter = 0; iCounter < iNumberBonds; iCounter++)
					{
						Bond bond = (Bond)brackets[iCounter];


						//route cut bond between different sgroups properly
						ArrayList lstPSgs = new ArrayList();
						// Every Sgroup holding this bond, plus this one, gets its own bracket on
						// the bond. CreateOrUpdateCrossingBondBracket spaces these brackets along
						// the bond so they do not overlap.
						ArrayList lstsgs = bond.GetParentsOfType(Sgroup.OTYPE);
						if (lstsgs != null)
							lstPSgs.AddRange(lstsgs);
						if (!lstPSgs.Contains(sgroup))
							lstPSgs.Add(sgroup);
						foreach (Sgroup thisSgroup in lstPSgs)
						{
							if (thisSgroup.Type == "DAT")
								continue;

							//corsss bonds not apply to containingcrossingbonds
							if (thisSgroup.BondCount == 4 && thisSgroup.HasProperty(Sgroup.CROSSINGBONDLIST))
								continue;

							//Do not operate on previusly created bracketbondlists
							ArrayList lstBrackBonds = thisSgroup.GetArrayListProperty(Sgroup.BRACKETBONDS);
							// An Sgroup that already has bracket points but no BRACKETBONDS list
							// is left as it is.
							ArrayList ary1 = thisSgroup.GetArrayListProperty(Sgroup.BRACKETPOINTLIST1);
							if (lstBrackBonds == null && ary1 != null)
								continue;

							// If the bond already has a recorded bracket, that bracket is updated
							// in place rather than another being appended.
							bool createpair = true;
							if (lstBrackBonds != null && lstBrackBonds.IndexOf(bond) != -1)
								createpair = false;

							// The child atom is the end that lies inside this Sgroup; if neither
							// end does, atom 1 is used as the inside end.
							Atom childatom = thisSgroup.HasChild(bond.GetAtom(0)) ? bond.GetAtom(0) : bond.GetAtom(1);
							Atom parentatom = bond.GetOtherAtom(childatom);
							if (parentatom != null)
								CreateOrUpdateCrossingBondBracket(thisSgroup, prefs, bond,
									childatom,
									parentatom, createpair
									);
						}
					}

					//create bracket inside other brackets, inside only the Sgroup
					if (iNumberBonds == 1 & drawnoncrossingbondbracket)
					{
						#region create brackets based on the media/ max coords(new)

						// With a single cut bond and exactly one recorded bracket, a second
						// bracket goes on one edge of the fragment box to close the pair.
						ArrayList lstbrackpoints = sgroup.GetArrayListProperty(Sgroup.BRACKETBONDS);
						if (lstbrackpoints != null && lstbrackpoints.Count == 1)
						{
							Bond theBond = (Bond)brackets[0];
							Atom inside = sgroup.HasChild(theBond.GetAtom(0)) ? theBond.GetAtom(0) : theBond.GetAtom(1);
							Atom outside = theBond.GetOtherAtom(inside);

							// A positive x step from the inside atom to the outside atom means the
							// cut bond leaves to the right, so the box bracket goes on the left.
							// For example, inside (0,0) and outside (1,0) give x = 1, which puts a
							// left bracket only.
							bool uselft = Point3d.Vector(inside.Xyz, outside.Xyz).x > 0;
							CreateBracketsForFragment(sgroup, prefs, uselft, !uselft);
						}
						#endregion


					}
				}
				else
				{
					// With no child bonds, both box-edge brackets are drawn, provided the Sgroup
					// has atoms.
					if (sgroup.AtomCount > 0 & drawnoncrossingbondbracket)
						CreateBracketsForFragment(sgroup, prefs);
				}

				return;
			}


			#region Brackets crossing 2 bonds circumstance if shown track
			if (CrossingBonds[0].Count + CrossingBonds[1].Count > 0)
			{
				// inLeft takes the midpoint x of side 0's first bond. firstmasLeft becomes true
				// when side 1's midpoint lies further right. If side 0 is empty, side 1 is
				// compared with x = 0. If side 1 is empty, the value stays true.
				double inLeft = 0;
				bool firstmasLeft = true;

				for (int iside = 0; iside < 2; iside++)
				{
					ArrayList cbo = CrossingBonds[iside];
					if (cbo.Count > 0)
					{
						Bond theBond = (Bond)cbo[0];
						// Only the midpoint is used here, so the bond's atom order does not
						// matter.
						Atom inside = theBond.GetAtom(0);
						Atom outside = theBond.GetAtom(1);


						// An atom inside a contracted abbreviation is placed at its super parent's
						// DataCoord, since that is where it is drawn.
						Point3d pin = (Sgroup.ObjectInContractedAbbrev(inside, prefs.DisplaySulfurInCysSequence) ?
																								  inside.GetContractedSuperParent().DataCoord :
																								   inside.Xyz);

						Point3d pout = (Sgroup.ObjectInContractedAbbrev(outside, prefs.DisplaySulfurInCysSequence) ?
																								  outside.GetContractedSuperParent().DataCoord :
																								  outside.Xyz);

						Point3d p1 = Point3d.Mid(pin, pout);

						Point3d p2 = theBond.MidPoint();
						Console.WriteLine("p1: " + p1 + " p2:" + p2);
						if (iside == 0)
							inLeft = p1.x;
						else
							firstmasLeft = p1.x > inLeft;

					}
				}

				// Each side is handled on its own. Two bonds get one bracket across both, one bond
				// gets per-Sgroup brackets as in the simple path, and any other count puts a
				// box-edge bracket on that side (side 0 left, side 1 right).
				for (int iside = 0; iside < 2; iside++)
				{
					ArrayList cbo = CrossingBonds[iside];
					if (cbo.Count == 2)
					{
						Bond theBond1 = (cbo[0] as Bond);
						Atom insideAtom1 = sgroup.HasChild(theBond1.GetAtom(0)) ? theBond1.GetAtom(0) : theBond1.GetAtom(1);
						Atom outsideAtom1 = theBond1.GetOtherAtom(insideAtom1);
						Bond theBond2 = (Bond)cbo[1];
						Atom insideAtom2 = sgroup.HasChild(theBond2.GetAtom(0)) ? theBond2.GetAtom(0) : theBond2.GetAtom(1); ;
						Atom outsideAtom2 = theBond2.GetOtherAtom(insideAtom2);
						// The left flag passed here is worked out again inside the callee from the
						// bond directions.
						CreateCrossingBondBracket(sgroup, prefs,
							theBond1, insideAtom1, outsideAtom1,
							theBond2, insideAtom2, outsideAtom2,
							 firstmasLeft ? (iside == 0) : (iside == 1)
							);
					}
					else if (cbo.Count == 1)
					{
						Bond theBond = (Bond)cbo[0];

						//route cut bond between different sgroups properly
						ArrayList lstPSgs = new ArrayList();
						ArrayList lstsgs = theBond.GetParentsOfType(Sgroup.OTYPE);
						if (lstsgs != null)
							lstPSgs.AddRange(lstsgs);
						if (!lstPSgs.Contains(sgroup))
							lstPSgs.Add(sgroup);
						foreach (Sgroup thisSgroup in lstPSgs)
						{
							if (thisSgroup.Type == "DAT")
								continue;

							//Do not operate on previusly created bracketbondlists
							ArrayList lstBrackBonds = thisSgroup.GetArrayListProperty(Sgroup.BRACKETBONDS);
							bool createpair = true;
							if (lstBrackBonds != null && lstBrackBonds.IndexOf(theBond) != -1)
								createpair = false;

							Atom childatom = thisSgroup.HasChild(theBond.GetAtom(0)) ? theBond.GetAtom(0) : theBond.GetAtom(1);
							Atom parentatom = theBond.GetOtherAtom(childatom);
							if (parentatom != null)
								CreateOrUpdateCrossingBondBracket(thisSgroup, prefs, theBond,
									childatom,
									parentatom, createpair
									);
						}
					}
					else
					{
						// Side 0 maps to the left edge of the fragment box and side 1 to the right
						// edge.
						if (iside == 0)
							CreateBracketsForFragment(sgroup, prefs, true, false);
						else if (iside == 1)
							CreateBracketsForFragment(sgroup, prefs, false, true);
					}
				}
			}
			#endregion
		}

		/// <summary>
		/// Places a bracket across the first bond of atom a, beyond a on the side away from its
		/// neighbour b. The anchor is a + 0.4·(a − b). For a at (1,0) and b at (0,0), the anchor is
		/// (1.4,0); the bond points along +x, so the bracket is vertical, from (1.4,−h) to (1.4,h).
		/// </summary>
		private void CreateBracketOutsideBond(Sgroup sgroup,
			DisplayPreferences prefs,
			Atom a)
		{
			Point3d LeftTop, RightBottom, pt1;
			Atom b = a.GetBond(0).GetOtherAtom(a);

			Point3d vector = a.Xyz.Clone();
			vector.Subtract(b.Xyz);

			Point3d secVector = a.Xyz.Clone();
			secVector.Add(vector);

			pt1 = a.Xyz.Clone();
			pt1.x += (vector.x * 2 / 5);
			pt1.y += (vector.y * 2 / 5);
			// The half-length h is half the molecule's average bond length, or 0.425 when that is
			// zero. The Sgroup must have a Molecule parent for the cast.
			double defaultBondLength = 0.5 * ((Molecule)sgroup.GetParent(Molecule.OTYPE)).AverageBondLength;
			if (defaultBondLength == 0)
				defaultBondLength = 0.425;
			if (BRACKETNORMALTOBOND)
			{
				//Find both bracket ends position
				Point3d np = Point3d.NormalToLine(a.Xyz.x, a.Xyz.y, secVector.x, secVector.y, 0.8 * defaultBondLength);


				double x2 = pt1.x + np.x;
				double y2 = pt1.y + np.y;
				double x3 = pt1.x - np.x;
				double y3 = pt1.y - np.y;
				RightBottom = new Point3d(x2, y2);
				LeftTop = new Point3d(x3, y3);
			}
			else
			{
				// tx and ty are the bond vector a − b. The largest component and its sign choose
				// one of four axis-aligned layouts.
				double tx = secVector.x - a.Xyz.x;
				double ty = secVector.y - a.Xyz.y;
				if (tx > 0 && tx > Math.Abs(ty))
				{
					RightBottom = new Point3d(pt1.x, pt1.y - defaultBondLength);
					LeftTop = new Point3d(pt1.x, pt1.y + defaultBondLength);
				}
				else if (ty < 0 && -ty > Math.Abs(tx))
				{
					RightBottom = new Point3d(pt1.x - defaultBondLength, pt1.y);
					LeftTop = new Point3d(pt1.x + defaultBondLength, pt1.y);
				}
				else if (tx < 0 && -tx > Math.Abs(ty))
				{
					LeftTop = new Point3d(pt1.x, pt1.y - defaultBondLength);
					RightBottom = new Point3d(pt1.x, pt1.y + defaultBondLength);
				}
				else
				{
					LeftTop = new Point3d(pt1.x - defaultBondLength, pt1.y);
					RightBottom = new Point3d(pt1.x + defaultBondLength, pt1.y);
				}

			}

			// A new empty Bond fills the BRACKETBONDS slot, so the three lists stay index-aligned.
			sgroup.AddItemToVectorProperty(Sgroup.BRACKETPOINTLIST1, RightBottom);
			sgroup.AddItemToVectorProperty(Sgroup.BRACKETPOINTLIST2, LeftTop);
			sgroup.AddItemToVectorProperty(Sgroup.BRACKETBONDS, new Bond());
		}

		private void CreateBracketsForFragment(Sgroup sgroup,
			DisplayPreferences prefs)
		{
			CreateBracketsForFragment(sgroup, prefs, true, true);
		}

		/// <summary>
		/// Brackets around the box of the given atoms only, grown by the fragment border; a null
		/// list leaves the box as newly constructed.
		/// </summary>
		private void CreateBracketsForAtomList(Sgroup sgroup,
		DisplayPreferences prefs, ArrayList atomlist, bool left, bool right)
		{
			BoundingBox fragmentBoundingBox = new BoundingBox();
			ArrayList fragment = atomlist;
			if (fragment != null)
			{
				IncorporateIntoBoundingBox(fragment, fragmentBoundingBox);

			}
			// The border is FragmentBorder times StandardBondLength, and Grow is passed twice that
			// size.
			double fragmentBorderSize = prefs.FragmentBorder * prefs.StandardBondLength;
			fragmentBoundingBox.Grow(fragmentBorderSize * 2);

			CreateBracketsForBoundingBox(sgroup, prefs, fragmentBoundingBox, left, right);
		}

		/// <summary>
		/// Builds one box over every distinct fragment that holds an Sgroup atom. The box covers
		/// each fragment's atoms and its contracted super-Sgroup children. It also covers the
		/// Sgroups of sibling fragments, so that all brackets share the same coordinates.
		/// </summary>
		private void CreateBracketsForFragment(Sgroup sgroup,
			DisplayPreferences prefs, bool left, bool right)
		{
			ArrayList lstParfrag = new ArrayList();

			foreach (object o in sgroup.Atoms)
			{
				Fragment ss = (Fragment)((Atom)o).GetParent(Fragment.OTYPE);
				if (ss != null && lstParfrag.IndexOf(ss) < 0)
				{
					lstParfrag.Add(ss);
				}
			}

			BoundingBox fragmentBoundingBox = new BoundingBox();

			foreach (Fragment ss in lstParfrag)
			{
				// For a "SUP" Sgroup, while sequence view is on and not turned off for the moment,
				// any fragment with a sequence ends the method with no brackets added, even
				// partway through the loop.
				if ("SUP".Equals(sgroup.Type))
				{
					if (prefs.ShowSequenceView && !prefs.TemporaryTurnOffSequenceView)
					{
						if (ss.HasSequence())
							return;
					}
				}
				ArrayList fragment = ss.Atoms;
				if (fragment != null)
				{
					IncorporateIntoBoundingBox(fragment, fragmentBoundingBox);
					ArrayList contractedsupersgroupchildren = ss.GetContractedSuperSgroupChildren();
					if (contractedsupersgroupchildren != null)
						IncorporateIntoBoundingBox(contractedsupersgroupchildren, fragmentBoundingBox);
				}


				//draw bracket for other sgroups too. have same eact coords to show neatly
				//having all sg brakcets on diff levels is hard and not needed
				ArrayList lstallfragmentsatoms = null;
				if (sgroup.GetParent(Fragment.OTYPE) != null)
				{
					ArrayList lstotherfragments = sgroup.GetParent(Fragment.OTYPE).GetChildrenOfType(Fragment.OTYPE);
					if (lstotherfragments != null)
					{
						lstallfragmentsatoms = new ArrayList();
						foreach (Fragment thefra in lstotherfragments)
						{
							if (thefra.GetChildrenOfType(Sgroup.OTYPE) != null)
								lstallfragmentsatoms.AddRange(thefra.GetChildrenOfType(Sgroup.OTYPE));

						}

					}
				}


				if (lstallfragmentsatoms != null)
				{
					IncorporateIntoBoundingBox(lstallfragmentsatoms, fragmentBoundingBox);
				}
			}


			double fragmentBorderSize = prefs.FragmentBorder * prefs.StandardBondLength;
			fragmentBoundingBox.Grow(fragmentBorderSize * 2);

			CreateBracketsForBoundingBox(sgroup, prefs, fragmentBoundingBox, left, right);
		}

		/// <summary>
		/// Adds a bracket on the left edge (lr 0) and/or the right edge (lr 1) of the box. For the
		/// left edge, list 1 gets (Left,Top) and list 2 gets (Left,Bottom). For the right edge,
		/// list 1 gets (Right,Bottom) and list 2 gets (Right,Top). Each bracket has an empty Bond
		/// in BRACKETBONDS.
		/// </summary>
		private void CreateBracketsForBoundingBox(Sgroup sgroup,
			DisplayPreferences prefs, BoundingBox fragmentBoundingBox, bool left, bool right)
		{
			//both ends
			Point3d LeftTop, RightBottom;
			int iBracketWidth;

			for (int lr = 0; lr <= 1; lr++)
			{

				if (!((lr == 0) && left || (lr == 1) && right))
				{
					continue;
				}
				if (lr == 0)
				{
					RightBottom = new Point3d(fragmentBoundingBox.Left, fragmentBoundingBox.Bottom);
					LeftTop = new Point3d(fragmentBoundingBox.Left, fragmentBoundingBox.Top);
				}
				else
				{
					LeftTop = new Point3d(fragmentBoundingBox.Right, fragmentBoundingBox.Bottom);
					RightBottom = new Point3d(fragmentBoundingBox.Right, fragmentBoundingBox.Top);
				}

				sgroup.AddItemToVectorProperty(Sgroup.BRACKETPOINTLIST1, LeftTop);
				sgroup.AddItemToVectorProperty(Sgroup.BRACKETPOINTLIST2, RightBottom);

				sgroup.AddItemToVectorProperty(Sgroup.BRACKETBONDS, new Bond());

				iBracketWidth = sgroup.BracketWidth;
				_ = sgroup.BracketStyle;

				if (iBracketWidth <= 0)
				{
					// Brackets can be pre-set by the client to have
					// a particular width, which for no reason can be
					// returned here as 0. The user therefore has no
					// simple way of setting the brackets back to 
					// the standard, so:
					iBracketWidth = 10;
				}

				CalcActualBracketWidthFromCoords(iBracketWidth, LeftTop, RightBottom);

			}
			return;
		}

		/// <summary>
		/// Orders Sgroups by ascending atom count, so smaller Sgroups get brackets nearer the
		/// inside atom.
		/// </summary>
		private class MyComparer : IComparer
		{
			int IComparer.Compare(object x, object y)
			{
				return ((Sgroup)x).AtomCount - ((Sgroup)y).AtomCount;
			}
		}

		/// <summary>
		/// Places one bracket that spans both bonds. left is set from the unit vector running from
		/// the midpoint of the inside coordinates to the midpoint of the outside coordinates: a
		/// negative x counts as left.
		/// </summary>
		private void CreateCrossingBondBracket(Sgroup sgroup,
		DisplayPreferences prefs,
		Bond bond1, Atom insideAtom1, Atom outsideAtom1,
		Bond bond2, Atom insideAtom2, Atom outsideAtom2,
		bool left)
		{
			Point3d LeftTop, RightBottom;

			Point3d outsideCoord1 = Sgroup.ObjectInContractedAbbrev(outsideAtom1, prefs.DisplaySulfurInCysSequence) ?
				outsideAtom1.GetContractedSuperParent().DataCoord : outsideAtom1.Xyz;
			Point3d insideCoord1 = Sgroup.ObjectInContractedAbbrev(insideAtom1, prefs.DisplaySulfurInCysSequence) ?
				insideAtom1.GetContractedSuperParent().DataCoord : insideAtom1.Xyz;
			Point3d outsideCoord2 = Sgroup.ObjectInContractedAbbrev(outsideAtom2, prefs.DisplaySulfurInCysSequence) ?
				outsideAtom2.GetContractedSuperParent().DataCoord : outsideAtom2.Xyz;
			Point3d insideCoord2 = Sgroup.ObjectInContractedAbbrev(insideAtom2, prefs.DisplaySulfurInCysSequence) ?
				insideAtom2.GetContractedSuperParent().DataCoord : insideAtom2.Xyz;

			left = (Point3d.UnitVector(Point3d.Mid(insideCoord1, insideCoord2), Point3d.Mid(outsideCoord1, outsideCoord2))).x < 0;


			// Parents of bond1 are counted, without "DAT" Sgroups, and without "SUP" Sgroups when
			// the abbreviation indicator is hidden.
			ArrayList lstparentsgroups = bond1.GetParentsOfType(Sgroup.OTYPE);
			if (lstparentsgroups != null)
			{
				for (int i = lstparentsgroups.Count - 1; i >= 0; i--)
				{
					if (i < lstparentsgroups.Count)
					{
						Sgroup a = lstparentsgroups[i] as Sgroup;
						if (a.Type == "DAT")
						{
							lstparentsgroups.RemoveAt(i);
							continue;
						}

						if (!prefs.ShowAbbrevIndicator)
						{
							if (a.Type == "SUP")
							{
								lstparentsgroups.RemoveAt(i);
								continue;
							}
						}
					}
				}
			}
			// The count is parents − 1, capped at 2 above three parents, and 0 for a null list.
			// The anchor lies (2 + n)/5 of the way from each inside to each outside coordinate.
			// For example, n = 0 gives 0.4, n = 2 gives 0.8, and an empty list gives n = −1, or
			// 0.2.
			int iNumberParentsgroups = lstparentsgroups == null ? 0 :
				(lstparentsgroups.Count > 3 ? 2 : lstparentsgroups.Count - 1);
			{
				double newX = insideCoord1.x + (((2 + iNumberParentsgroups) * (outsideCoord1.x - insideCoord1.x) / 5));
				double newY = insideCoord1.y + (((2 + iNumberParentsgroups) * (outsideCoord1.y - insideCoord1.y) / 5));
				double newX1 = insideCoord2.x + (((2 + iNumberParentsgroups) * (outsideCoord2.x - insideCoord2.x) / 5));
				double newY1 = insideCoord2.y + (((2 + iNumberParentsgroups) * (outsideCoord2.y - insideCoord2.y) / 5));

				double defaultBondLength = 0.5 * ((Molecule)sgroup.GetParent(Molecule.OTYPE)).AverageBondLength;
				if (defaultBondLength == 0)
					defaultBondLength = 0.425;

				// m is the unit vector from the second anchor to the first, scaled by the
				// half-length. One end is pushed past the first anchor and the other past the
				// second. Both ends share the first anchor's shifted x, and the swap keeps y4 ≤
				// ye.
				Point3d m = Point3d.UnitVector(newX1, newY1, newX, newY);
				m.Scale(defaultBondLength);
				// left decides which end goes to list 1: the upper end when left, the lower end
				// otherwise.
				if (left)
				{
					double x4 = newX + m.x;
					double y4 = newY + m.y;
					double xe = x4;
					double ye = newY1 - m.y;
					if (y4 > ye)
					{
						double t = y4;
						y4 = ye;
						ye = t;
					}
					RightBottom = new Point3d(x4, y4);
					LeftTop = new Point3d(xe, ye);
				}
				else
				{
					double x4 = newX + m.x;
					double y4 = newY + m.y;
					double xe = x4;
					double ye = newY1 - m.y;
					if (y4 > ye)
					{
						double t = y4;
						y4 = ye;
						ye = t;
					}
					LeftTop = new Point3d(x4, y4);
					RightBottom = new Point3d(xe, ye);
				}

				sgroup.AddItemToVectorProperty(Sgroup.BRACKETPOINTLIST1, LeftTop);
				sgroup.AddItemToVectorProperty(Sgroup.BRACKETPOINTLIST2, RightBottom);

				// For a two-bond bracket, the BRACKETBONDS entry is a list holding both bonds, not
				// a single bond.
				ArrayList lstBracketBonds = new ArrayList(2);
				lstBracketBonds.Add(bond1);
				lstBracketBonds.Add(bond2);

				if (!sgroup.HasProperty(Sgroup.BRACKETBONDS))
				{
					sgroup.SetProperty(Sgroup.BRACKETBONDS, new ArrayList());
				}
				sgroup.AddItemToVectorProperty(Sgroup.BRACKETBONDS, lstBracketBonds);
			}
		}

		/// <summary>
		/// Always appends a new bracket and never updates one.
		/// </summary>
		private void CreateCrossingBondBracket(Sgroup sgroup,
			DisplayPreferences prefs,
			Bond bond, Atom insideAtom, Atom outsideAtom)
		{
			CreateOrUpdateCrossingBondBracket(sgroup, prefs, bond, insideAtom, outsideAtom, true);
		}

		/// <summary>
		/// Places or updates the bracket that this Sgroup draws on one cut bond. Several Sgroups
		/// sharing the bond are spaced along it in order of size. The half-length grows when other
		/// overlapping Sgroups need room. With create false and existing points, the entry for the
		/// bond is replaced rather than appended.
		/// </summary>
		private void CreateOrUpdateCrossingBondBracket(Sgroup sgroup,
			DisplayPreferences prefs,
			Bond bond, Atom insideAtom, Atom outsideAtom, bool create)
		{
			Point3d LeftTop, RightBottom;
			int iBracketWidth;

			Point3d outsideCoord = Sgroup.ObjectInContractedAbbrev(outsideAtom, prefs.DisplaySulfurInCysSequence) ?
			outsideAtom.GetContractedSuperParent().DataCoord : outsideAtom.Xyz;
			Point3d insideCoord = Sgroup.ObjectInContractedAbbrev(insideAtom, prefs.DisplaySulfurInCysSequence) ?
				insideAtom.GetContractedSuperParent().DataCoord : insideAtom.Xyz;

			// The bond's parent list is cloned, so the filtering below changes only the copy.
			ArrayList lstparentsgroups =
				bond.GetParentsOfType(Sgroup.OTYPE).Clone() as ArrayList;
			if (lstparentsgroups != null)
			{
				for (int i = lstparentsgroups.Count - 1; i >= 0; i--)
				{
					if (i < lstparentsgroups.Count)
					{
						Sgroup a = lstparentsgroups[i] as Sgroup;
						if (a.Type == "DAT")
						{
							lstparentsgroups.RemoveAt(i);
							continue;
						}

						if (!prefs.ShowAbbrevIndicator)
						{
							if (a.Type == "SUP")
							{
								lstparentsgroups.RemoveAt(i);
								continue;
							}
						}
					}
				}
			}
			// The group count is taken before Sgroups without the inside atom are removed, so it
			// still includes them in the spacing.
			int iNumberGreoups = lstparentsgroups.Count;
			for (int i = iNumberGreoups - 1; i >= 0; i--)
			{
				
				if (!(lstparentsgroups[i] as Sgroup).HasChild(insideAtom))
				{
					

					lstparentsgroups.RemoveAt(i);
					
				}
				
			}

			// After sorting by atom count, this Sgroup's index sets its anchor at (index +
			// 1)/(count + 1) along the inside-to-outside line. For example, with two groups, index
			// 0 sits at 1/3 and index 1 at 2/3. If this Sgroup was removed, the index is −1 and
			// the anchor is the inside atom.
			lstparentsgroups.Sort(new MyComparer());
			int iCurSgroupIndex = lstparentsgroups.IndexOf(sgroup);
			{
				double newX = insideCoord.x + (((outsideCoord.x - insideCoord.x) * (iCurSgroupIndex + 1) / (iNumberGreoups + 1)));
				double newY = insideCoord.y + (((outsideCoord.y - insideCoord.y) * (iCurSgroupIndex + 1) / (iNumberGreoups + 1)));

				{
					double defaultBondLength = 0.5 * ((Molecule)sgroup.GetParent(Molecule.OTYPE)).AverageBondLength;
					if (defaultBondLength == 0)
						defaultBondLength = 0.425;
					// Despite its name, the list collects every Sgroup that shares an atom with
					// this one.
					ArrayList lstThisSgroupAtoms = new ArrayList();
					foreach (Atom thiSgAtom in sgroup.Atoms)
					{
						ArrayList thisatompsugroups = thiSgAtom.GetParentsOfType(Sgroup.OTYPE);
						foreach (Sgroup thisgypsgroup in thisatompsugroups)
						{
							if (!lstThisSgroupAtoms.Contains(thisgypsgroup))
							{
								lstThisSgroupAtoms.Add(thisgypsgroup);
							}
						}
					}

					// The chosen atom is atom 0 of each bond, or atom 1 when the outside atom
					// belongs to this Sgroup. Sgroups containing it are dropped from the list.
					foreach (Bond lquB in sgroup.Bonds)
					{
						Atom atomFromPar = lquB.GetAtom(0);
						if (sgroup.Atoms.Contains(outsideAtom))
						{
							atomFromPar = lquB.GetAtom(1);
						}
						for (int i = lstThisSgroupAtoms.Count - 1; i >= 0; i--)
							if ((lstThisSgroupAtoms[i] as Sgroup).Atoms.Contains(atomFromPar))
								lstThisSgroupAtoms.RemoveAt(i);
					}
					// Hack for needS group line placement

					int needssgroups = (lstThisSgroupAtoms.Count + 1) - lstparentsgroups.Count + iCurSgroupIndex;


					if (needssgroups > 0)
						defaultBondLength += needssgroups * (defaultBondLength / 3);

					if (BRACKETNORMALTOBOND == true)
					{
						//Find both bracket ends position
						Point3d np = Point3d.NormalToLine(outsideCoord.x, outsideCoord.y, insideCoord.x, insideCoord.y, 0.8 * defaultBondLength);
						double x2 = newX + np.x;
						double y2 = newY + np.y;

						double x3 = newX - np.x;
						double y3 = newY - np.y;

						RightBottom = new Point3d(x2, y2);
						LeftTop = new Point3d(x3, y3);
					}
					else
					{
						// Bond vector
						double dx = Math.Abs(outsideCoord.x - insideCoord.x);
						// angle45 is the bond's angle from horizontal, from 0 to π/2. At least π/4
						// counts as steep, and above 1.4 rad as near vertical. The sign of the
						// unit vector's x sets which end is LeftTop.
						double angle45 = Math.Atan2(Math.Abs(outsideCoord.y - insideCoord.y), dx);

						Point3d np = Point3d.UnitVector(insideCoord, outsideCoord);

						if (angle45 >= Math.PI / 4)
						{
							if (angle45 > 1.4)
							{
								if (np.x < 0)
								{
									Console.WriteLine("vertical left");
									LeftTop = new Point3d(newX + 70, newY + defaultBondLength);
									RightBottom = new Point3d(newX - 70, newY - defaultBondLength);
								}
								else
								{
									Console.WriteLine("vertical right");
									LeftTop = new Point3d(newX + 70, newY - defaultBondLength);
									RightBottom = new Point3d(newX - 70, newY + defaultBondLength);
								}
							}
							else
							{
								if (np.x < 0)
								{
									Console.WriteLine("vertical left");
									LeftTop = new Point3d(newX, newY + defaultBondLength);
									RightBottom = new Point3d(newX, newY - defaultBondLength);
								}
								else
								{
									Console.WriteLine("vertical right");
									LeftTop = new Point3d(newX, newY - defaultBondLength);
									RightBottom = new Point3d(newX, newY + defaultBondLength);
								}
							}
						}
						else 
						{
							if (np.x < 0)
							{
								Console.WriteLine("vertical left");
								LeftTop = new Point3d(newX, newY + defaultBondLength);
								RightBottom = new Point3d(newX, newY - defaultBondLength);
							}
							else
							{
								Console.WriteLine("vertical right");
								LeftTop = new Point3d(newX, newY - defaultBondLength);
								RightBottom = new Point3d(newX, newY + defaultBondLength);
							}
						}
					}

					// In create mode, or when the Sgroup has no point list yet, the bracket is
					// appended to all three parallel lists.
					if ((create || sgroup.BracketPointList1 == null))
					{
						sgroup.AddItemToVectorProperty(Sgroup.BRACKETPOINTLIST1, LeftTop);
						sgroup.SetProperty(Sgroup.BRACKETPOINTLIST1, sgroup.GetProperty(Sgroup.BRACKETPOINTLIST1));

						sgroup.AddItemToVectorProperty(Sgroup.BRACKETPOINTLIST2, RightBottom);
						sgroup.SetProperty(Sgroup.BRACKETPOINTLIST2, sgroup.GetProperty(Sgroup.BRACKETPOINTLIST2));

						sgroup.AddItemToVectorProperty(Sgroup.BRACKETBONDS, bond);
						sgroup.SetProperty(Sgroup.BRACKETBONDS, sgroup.GetProperty(Sgroup.BRACKETBONDS));
					}
					else
					{
						//update the correct bracket
						int indexofbond;
						// When updating, a lone bracket is always entry 0; otherwise the entry is
						// found by the bond's position in BRACKETBONDS. An index out of range,
						// including −1, changes nothing.
						if (sgroup.BracketPointList1.Count == 1)
							indexofbond = 0;
						else indexofbond = sgroup.GetArrayListProperty(Sgroup.BRACKETBONDS).IndexOf(bond);

						if (indexofbond >= 0 && indexofbond <= sgroup.BracketPointList1.Count - 1)
						{
							// Copies of the point lists are edited and assigned back, so the
							// property setters receive new list objects.
							ArrayList t = sgroup.BracketPointList1.Clone() as ArrayList;
							t[indexofbond] = LeftTop;
							sgroup.BracketPointList1 = t;
							t = sgroup.BracketPointList2.Clone() as ArrayList;
							t[indexofbond] = RightBottom;
							sgroup.BracketPointList2 = t;
						}
					}
				}
			}

			iBracketWidth = sgroup.BracketWidth;
			_ = sgroup.BracketStyle;

			if (iBracketWidth <= 0)
			{
				// Brackets can be pre-set by the client to have
				// a particular width, which for no reason can be
				// returned here as 0. The user therefore has no
				// simple way of setting the brackets back to 
				// the standard, so:
				iBracketWidth = 10;
			}

			CalcActualBracketWidthFromCoords(iBracketWidth, LeftTop, RightBottom);
		}
		#endregion
	}
}
