/*
 * Builds and queries a molecule's node tree. Atoms, bonds, abbreviation groups, stereo data and
 * rings are all child nodes, and every addition goes through the AddChild override, which keeps
 * the single MoleculeStereo child and the stereo-perception flag current. GetChildrenOfType caches
 * the atom and bond lists. The distance and nearest-object searches, sprout positions and
 * fused-ring placement read those lists. Bond-length histograms put scaled squared lengths into
 * integer buckets. FindRings rebuilds all Ring children on each call: it numbers the atoms, seeds
 * three-atom paths and completes them by depth-first search in PropagateRing.
 */
using System;
using System.Collections;
using System.Drawing;
using System.Text;

using CALSARIX.Draw.Nodes;
using CALSARIX.Draw.Utils;
using CALSARIX.Draw.Chemistry;
using CALSARIX.Draw.Chemistry.IO;
using System.Xml.Serialization;

namespace CALSARIX.Draw.Chemistry
{
	public partial class Molecule : ChemObject, IStructureHandle
	{
        private double _paper_width = 8.5;
        private double _paper_height = 11;

        /// <summary>
        /// New molecules start in the And stereo mode.
        /// </summary>
        private Molecule.StereoChemistryModeEnum _stereoChemistryMode = StereoChemistryModeEnum.And;

        [XmlIgnore]
        private double _avg_bond_length = -1;
        [XmlIgnore]
        private Node.Ages _avg_bond_ages = new Node.Ages();

        [XmlIgnore]
        private double _med_bond_length_2 = -1;
        [XmlIgnore]
        private Node.Ages _med_bond_2_ages = new Node.Ages();


        /// <summary>
        /// These start as NaN. NaN compares unequal to every value, itself included, so any test
        /// for "not computed yet" must use double.IsNaN rather than ==.
        /// </summary>
        [XmlIgnore]
        private double _lastModeBondLength = Double.NaN;
        [XmlIgnore]
        private double _lastMedianBondLength = Double.NaN;
        [XmlIgnore]
        private double _lastModeBondLengthWithoutAbbreviations = Double.NaN;
        [XmlIgnore]
        private double _lastMedianBondLengthWithoutAbbreviations = Double.NaN;
        [XmlIgnore]
        private Node.Ages _mbl_ages = new Node.Ages();

        /// <summary>
        /// Starts true. AddChild and RemoveChild set MustPerceiveStereo again whenever an atom or
        /// bond enters or leaves the molecule.
        /// </summary>
        private bool _mustPerceiveStereo = true;

        /// <summary>
        /// Squared bond lengths are multiplied by this factor before doubletoint turns them into an
        /// integer histogram key. Lengths whose scaled squares map to the same integer are counted
        /// together.
        /// </summary>
        [XmlIgnore]
        private double BOND_CHUNKING_FACTOR = 0.01;

        /// <summary>
        /// -1 until a caller stores a value through LastModifyChemText.
        /// </summary>
        [XmlIgnore]
        private int _lastModifyChemText = -1;
        internal bool AddMoleculeEnableForceStereoModeUpdate = true;

        /// <summary>
        /// Color.Empty stands for "no colour set", not for black.
        /// </summary>
        private Color _foreColor = Color.Empty;
        private Color _highlightColor = Color.Blue;

        private bool _atomValenceDisplay = true;
        private double _textBorder = .1;
        private double _dashSpacing = 0.1;
        private double _doubleBondWidth = 0.18;
        private double _wedgeWidth = 0.1;

        /// <summary>
        /// CIP labels drawn at stereo centres, in pairs for absolute, And and Or centres. For
        /// example, an Or centre shows "(R)" or "(S)".
        /// </summary>
        private bool _keepRSLabelsInSketch = true;
        private String _RLabelAtAbsCenter = "R";
        private String _SLabelAtAbsCenter = "S";
        private String _RLabelAtAndCenter = "R*";
        private String _SLabelAtAndCenter = "S*";
        private String _RLabelAtOrCenter = "(R)";
        private String _SLabelAtOrCenter = "(S)";

		/// <summary>
		/// Every molecule built this way owns one MoleculeStereo child from the start, added
		/// through the AddChild override below.
		/// </summary>
		public Molecule()
			: base(OTYPE)
		{
            MoleculeStereo stereo = new MoleculeStereo();
            AddChild(stereo);
		}

        /// <summary>
        /// UpdateNeeded is assigned after AddChild. The override copies the flag from any
        /// MoleculeStereo it replaces, so setting it afterwards makes the argument win.
        /// </summary>
        public Molecule(bool stereoUpdate)
			: base(OTYPE)
		{
            MoleculeStereo stereo = new MoleculeStereo();
            AddChild(stereo);
            stereo.UpdateNeeded = stereoUpdate;
		}

        /// <summary>
        /// Chains to the default constructor, so this molecule also gets its MoleculeStereo child
        /// before the table holder is stored.
        /// </summary>
        public Molecule(IPTableHolder pth)
            : this()
        {
            PTableHolder = pth;
        }

        /// <summary>
        /// Unlike the other constructors, this one creates no MoleculeStereo child.
        /// </summary>
        public Molecule(NodeProperty objectType)
            : base(objectType)
        {
        }

        /// <summary>
        /// Builds a histogram that maps a bucket key to the number of bonds whose scaled squared
        /// length falls in it. A Fragment counts BondsAll instead of its direct children. With one
        /// bond, that bond is counted whatever its MultiEndPoints. With several bonds, only bonds
        /// whose MultiEndPoints is Empty are counted. Returns null when there are no bonds or the
        /// single bond's length is NaN. Example: squared lengths 225, 230 and 400 scale to 2.25,
        /// 2.3 and 4.0. The first two share a key whenever doubletoint maps both to the same
        /// integer, and that key then gets a count of 2.
        /// </summary>
        private Hashtable GetHashedDistanceSquared()
        {
            Hashtable hashVector = null;
            ArrayList bonds = GetChildrenOfType(Bond.OTYPE);
            if (this is Fragment)
                bonds = (this as Fragment).BondsAll;
            if (bonds != null && bonds.Count > 0)
            {
                double distanceSquared;
                if (bonds.Count == 1)
                {
                    distanceSquared = BondDistanceSquared(bonds[0] as Bond);
                    if (!double.IsNaN(distanceSquared))
                    {
                        hashVector = new Hashtable(1);
                        hashVector.Add(doubletoint(distanceSquared * BOND_CHUNKING_FACTOR), 1);
                    }
                }
                else
                {
                    hashVector = new Hashtable();
                    for (int i = 0; i < bonds.Count; i++)
                    {
                        if ((bonds[i] as Bond).MultiEndPoints == Bond.MultiEndPointsEnum.Empty)
                        {
                            distanceSquared = BondDistanceSquared(bonds[i] as Bond);
                            if (!double.IsNaN(distanceSquared))
                            {
                                int ichunk = doubletoint(distanceSquared * BOND_CHUNKING_FACTOR);
                                if (hashVector[ichunk] == null)
                                    hashVector.Add(ichunk, 1);
                                else
                                    hashVector[ichunk] = (int)hashVector[ichunk] + 1;
                            }
                        }
                    }
                }
            }
            return hashVector;
        }

        /// <summary>
        /// Same histogram, but only two-atom bonds count, and only when each end atom has no
        /// abbreviation parent or one whose ExpandedFlag is set. Bonds hidden inside a contracted
        /// abbreviation therefore do not skew the result. There is no Fragment branch here, and
        /// distances are not screened for NaN.
        /// </summary>
        private Hashtable GetHashedDistanceSquaredWithoutAbbreviations()
        {
            Hashtable hashVector = null;
            ArrayList bonds = GetChildrenOfType(Bond.OTYPE);
            if (bonds != null && bonds.Count > 0)
            {
                double distanceSquared;
                ArrayList bondsNew = new ArrayList();
                foreach (Bond b in bonds)
                {
                    if (b.AtomCount == 2)
                    {
                        Sgroup sp1 = (b.Atoms[0] as Atom).GetAbbrevSgroupParent();
                        Sgroup sp2 = (b.Atoms[1] as Atom).GetAbbrevSgroupParent();
                        if (sp1 == null || sp1.ExpandedFlag)
                        {
                            if (sp2 == null || sp2.ExpandedFlag)
                            {
                                bondsNew.Add(b);
                            }
                        }
                    }
                }
                // From here the code matches GetHashedDistanceSquared, applied to the filtered
                // list.
                bonds = bondsNew;
                if (bonds != null && bonds.Count > 0)
                {
                    if (bonds.Count == 1)
                    {
                        distanceSquared = BondDistanceSquared(bonds[0] as Bond);
                        hashVector = new Hashtable(1);
                        hashVector.Add(doubletoint(distanceSquared * BOND_CHUNKING_FACTOR), 1);
                    }
                    else
                    {
                        hashVector = new Hashtable();
                        for (int i = 0; i < bonds.Count; i++)
                        {
                            if ((bonds[i] as Bond).MultiEndPoints == Bond.MultiEndPointsEnum.Empty)
                            {
                                distanceSquared = BondDistanceSquared(bonds[i] as Bond);
                                int ichunk = doubletoint(distanceSquared * BOND_CHUNKING_FACTOR);
                                if (hashVector[ichunk] == null)
                                    hashVector.Add(ichunk, 1);
                                else
                                    hashVector[ichunk] = (int)hashVector[ichunk] + 1;
                            }
                        }
                    }
                }
            }
            return hashVector;
        }

        /// <summary>
        /// Prefers the bond's fastAtomList when it holds two atoms and otherwise reads Atoms. Only
        /// x and y are compared, so this is the squared 2D length. Example: atoms at (0,0) and
        /// (3,4) give 25. A bond with fewer than two atoms gives 0.
        /// </summary>
        private double BondDistanceSquared(Bond bond)
        {
            Atom atom1 = null;
            Atom atom2 = null;

            if (bond.fastAtomList != null && bond.fastAtomList.Length >= 2)
            {
                atom1 = bond.fastAtomList[0];
                atom2 = bond.fastAtomList[1];
            }
            else if (bond.AtomCount >= 2)
            {
                atom1 = (Atom)bond.Atoms[0];
                atom2 = (Atom)bond.Atoms[1];
            }

            if (atom1 != null && atom2 != null)
            {
                return atom1.Xyz.Distancesq(atom2.Xyz.x, atom2.Xyz.y);
            }
            else return 0;
        }


        #region Properties

        [XmlIgnore]
        public virtual int LastModifyChemText
        {
            get { return _lastModifyChemText; }
            set { _lastModifyChemText = value; }
        }

        [XmlIgnore]
        public virtual ArrayList Rgroups
        {
            get
            {
                return GetChildrenOfType(Rgroup.OTYPE);
            }
        }

        /// <summary>
        /// The getter lists the 1-based positions of atoms, then of bonds, that have a
        /// HighlightInfo parent. The bond part is introduced by ";" only if a bond is highlighted.
        /// Examples: highlighted atoms 2 and 5 and bond 1 give "2,5;1"; atoms 2 and 5 alone give
        /// "2,5"; bond 3 alone gives ";3"; nothing highlighted gives an empty string.
        /// </summary>
        [XmlIgnore]
        public virtual string HighlightChildren
        {
            get
            {
                lock (this)
                {
                    StringBuilder str = new StringBuilder();
                    string sep = string.Empty;
                    ArrayList atoms = GetChildrenOfType(Atom.OTYPE);

                    if (atoms != null)
                    {
                        for (int i = 1; i <= atoms.Count; i++)
                        {
                            if (((Atom)atoms[i - 1]).GetParent(HighlightInfo.OTYPE) != null)
                            {
                                str.Append(sep);
                                str.Append(i);
                                sep = ",";
                            }
                        }
                    }
                    // The separator before the first highlighted bond is ";". After that, commas
                    // separate the bond positions.
                    sep = ";";
                    ArrayList bonds = GetChildrenOfType(Bond.OTYPE);
                    if (bonds != null)
                    {
                        for (int i = 1; i <= bonds.Count; i++)
                        {
                            if (((Bond)bonds[i - 1]).GetParent(HighlightInfo.OTYPE) != null)
                            {
                                str.Append(sep);
                                str.Append(i);
                                sep = ",";
                            }
                        }
                    }
                    return str.ToString();
                }
            }

            // The setter takes the same lock as the getter and hands the string to
            // SetHighlightChildren2.
            set
            {
                lock (this)
                {
                    SetHighlightChildren2(value, null, true);
                }
            }
        }

        /// <summary>
        /// Returns null, not an empty list, when no atom is a stereo centre. The IndexOf check
        /// keeps an atom from appearing twice even if the atom list holds it twice.
        /// </summary>
        [XmlIgnore]
        public virtual ArrayList ArrayListOfStereoCenters
        {
            get
            {
                ArrayList stereoList = null;
                ArrayList atoms = GetChildrenOfType(Atom.OTYPE);
                if (atoms != null)
                {
                    for (int i = 0; i < atoms.Count; i++)
                    {
                        Atom a = (Atom)atoms[i];
                        if (a != null && a.IsStereoCenter())
                        {
                            if (stereoList == null)
                                stereoList = new ArrayList();
                            if (stereoList.IndexOf(a) < 0)
                                stereoList.Add(a);
                        }
                    }
                }
                return stereoList;
            }
        }

        #endregion

		#region Methods

		/// <summary>
		/// The molfile text is regenerated on every read, so repeated reads repeat the full export.
		/// </summary>
		[XmlIgnore]
		public override string MolfileString
		{
			get { return MoleculeIO.GenerateMolfileString(this); }
		}

        public virtual string GetMolfileString(MoleculePrefs prefs)
        {
            return MoleculeIO.GenerateMolfileString(this, prefs);
        }

		/// <summary>
		/// Atom and bond lists are looked up once and kept in atomVector and bondVector. The type
		/// token is matched by reference. Callers receive the cached list itself, so changing it
		/// changes the cache. A null result is not cached and is looked up again on the next call.
		/// Every other type is queried afresh.
		/// </summary>
		public override ArrayList GetChildrenOfType(NodeProperty typeName)
		{
			if (ReferenceEquals(typeName, Atom.OTYPE))
			{
				if (atomVector == null)
				{
					atomVector = base.GetChildrenOfType(Atom.OTYPE);
				}
				return atomVector;
			}
			else if (ReferenceEquals(typeName, Bond.OTYPE))
			{
				if (bondVector == null)
				{
					bondVector = base.GetChildrenOfType(Bond.OTYPE);
				}
				return bondVector;
			}
			return base.GetChildrenOfType(typeName);
		}

        /// <summary>
        /// Walks the bond list from the end and re-checks i against Count on each step. This keeps
        /// the index in range if destroying a bond shrinks the same list. Two-atom bonds have their
        /// cache reset; bonds with any other atom count are destroyed.
        /// </summary>
        public virtual void MakeFastBondAtomLists()
        {
            ArrayList bonds = GetChildrenOfType(Bond.OTYPE);
            if (bonds != null && bonds.Count > 0)
            {
                for (int i = bonds.Count - 1; i >= 0; i--)
                {
                    if (i < bonds.Count)
                    {
                        Bond b = (Bond)bonds[i];
                        if (b.AtomCount == 2)
                            b.ResetCache();
                        else
                            b.Destroy();
                    }
                }
            }
        }

		/// <summary>
		/// The match must be strictly closer than d in 3D. The search itself already skips atoms
		/// inside contracted abbreviations.
		/// </summary>
		public virtual Atom FindNearestAtomWithin(Point3d p, double d)
		{
			Atom a = FindNearestAtom(p);
			if (a != null && p.Distance(a.Xyz) < d)
			{
				return a;
			}
			return null;
		}


		/// <summary>
		/// Same as FindNearestAtomWithin, but both the search and the cutoff use only x and y, so z
		/// differences are ignored.
		/// </summary>
		public virtual Atom FindNearestAtomWithin2D(Point3d p, double d)
		{
			Atom a = FindNearestAtom2D(p);
			if (a != null && p.Distance(a.Xyz.x, a.Xyz.y) < d)
			{
				return a;
			}
			return null;
		}

		public virtual Ring FindNearestRingWithin(Point3d p, double d)
		{
			Ring r = FindNearestRing(p);
			if (r != null && p.Distance(r.Xyz) < d)
			{
				return r;
			}
			return null;
		}

		public virtual Atom FindNearestAtom(Atom a)
		{
			return FindNearestAtom(a.Xyz);
		}

		/// <summary>
		/// Compares squared distances, which gives the same order as true distances without a
		/// square root. Skipped are atoms whose Xyz is not unequal to p under Point3d's !=
		/// operator, and atoms in a contracted abbreviation as judged with DisplaySinCys. Returns
		/// null when no atom qualifies.
		/// </summary>
		public virtual Atom FindNearestAtom(Point3d p)
		{
			ArrayList atoms = GetChildrenOfType(Atom.OTYPE);
            Atom result = null;
            double dist = double.PositiveInfinity;

            if (atoms != null)
            {
				int count = atoms.Count;
				for (int i = 0; i < count; i++)
				{
					Atom testatom = (Atom)atoms[i];
					if (testatom.Xyz != p)
					{
						double testdist = p.Distancesq(testatom.Xyz);
						if (testdist < dist && !Sgroup.ObjectInContractedAbbrev(testatom, DisplaySinCys))
						{
							result = testatom;
							dist = testdist;
						}
					}
				}
			}
			return result;
		}

		/// <summary>
		/// The distance is measured from the group's DataCoord, and only "SUP" groups are
		/// candidates.
		/// </summary>
		public virtual Sgroup FindNearestAbbreviationWithin(Point3d p, double d)
		{
			Sgroup s = FindNearestAbbreviation(p);
			if (s != null && p.Distance(s.DataCoord) < d)
			{
				return s;
			}
			return null;
		}

		/// <summary>
		/// Only Sgroups of type "SUP" are considered, and the search uses the plain 3D distance to
		/// DataCoord.
		/// </summary>
		public virtual Sgroup FindNearestAbbreviation(Point3d p)
		{
            ArrayList sgroups = GetChildrenOfType(Sgroup.OTYPE);
            Sgroup result = null;
            double dist = double.PositiveInfinity;
            if (sgroups != null)
            {
				int count = sgroups.Count;
				for (int i = 0; i < count; i++)
				{
					Sgroup testsgroup = (Sgroup)sgroups[i];
					if (testsgroup.DataCoord != p)
					{
						double testdist = p.Distance(testsgroup.DataCoord);
						if (testdist < dist && testsgroup.Type == "SUP")
						{
							result = testsgroup;
							dist = testdist;
						}
					}
				}
			}
			return result;
		}

		/// <summary>
		/// Uses the 2D distance. An atom inside a contracted abbreviation is still eligible when
		/// AtomInSingleContractedAbbreviation accepts it.
		/// </summary>
		public virtual Atom FindNearestAtom2D(Point3d p)
		{
            ArrayList atoms = GetChildrenOfType(Atom.OTYPE);
            Atom result = null;
            double dist = double.PositiveInfinity;

            if (atoms != null)
            {
				int count = atoms.Count;
				for (int i = 0; i < count; i++)
				{
					Atom testatom = (Atom)atoms[i];
					Point3d testPoint = testatom.Xyz;
					if (testPoint != p)
					{
						double testdist = p.Distance(testPoint.x, testPoint.y);
						if (testdist < dist)
						{
							if (!Sgroup.ObjectInContractedAbbrev(testatom, DisplaySinCys) ||
								(Sgroup.ObjectInContractedAbbrev(testatom, DisplaySinCys) && Sgroup.AtomInSingleContractedAbbreviation(testatom)))
							{
								result = testatom;
								dist = testdist;
							}
						}
					}
				}
			}
			return result;
		}

		/// <summary>
		/// Nearest ring by 3D distance to each ring's Xyz, with no abbreviation filtering. Returns
		/// null when there are no rings.
		/// </summary>
		public virtual Ring FindNearestRing(Point3d p)
		{
			ArrayList rings = GetChildrenOfType(Ring.OTYPE);
			Ring result = null;
			double rdist = double.PositiveInfinity;
			if (rings != null)
			{
				int count = rings.Count;
				for (int i = 0; i < count; i++)
				{
					Ring testring = (Ring)rings[i];
					if (testring.Xyz != p)
					{
						double testdist = p.Distance(testring.Xyz);
						if (testdist < rdist)
						{
							result = testring;
							rdist = testdist;
						}
					}
				}
			}
			return result;
		}

        /// <summary>
        /// Starts from a copy of the abbreviation's DataCoord. It takes the first member atom that
        /// is neither the sulfur nor bonded to it and lowers y by half the length of that atom's
        /// first bond. Then it adds the sulfur's AdditionalXyz. Example: DataCoord (2,3) and a bond
        /// length of 1.5 give (2,2.25) before the offset. If no such atom exists, y is left
        /// unchanged.
        /// </summary>
        public Point3d GetSulfurInCysPos(Sgroup cys, Atom sulfur)
        {
            Point3d pnt = cys.DataCoord.Clone();
            foreach (Atom a in cys.Atoms)
            {
                if (a != sulfur && !a.HasBondToAtom(sulfur))
                {
                    pnt.y -= a.GetBond(0).Length() / 2.0; 
                    break;
                }
            }
            pnt.Add(sulfur.AdditionalXyz);
            return pnt;
        }

		/// <summary>
		/// Returns the positions of a's neighbours first, followed by `divisions` candidate points
		/// on a circle of radius bondLength around a. Any candidate within tolerance of an existing
		/// atom is moved onto that atom. Example: with divisions 6, theta is 60 degrees and the
		/// candidates lie at 60, 120 and so on up to 360 degrees from the first bond. The last
		/// candidate therefore lies along the first bond and snaps to that neighbour when it is
		/// close enough.
		/// </summary>
		public virtual ArrayList GetSproutPositions(Atom a, double bondLength, int divisions, double tolerance)
		{
			ArrayList pos = new ArrayList();
			int neighbourCount = a.BondCount;

			// get the neighbours
			for (int i = 0; i < neighbourCount; i++)
			{
				Atom b = a.GetBond(i).GetOtherAtom(a);
				if (b != null)
				{
					pos.Add(new Point3d(b.Xyz));
				}
			}

			// now add more sprout points 
			// first get a unit vector to start at
			Point3d direction = null;  // it is always along the first bond
			// An isolated atom has no bond to orient from, so the circle starts along +x.
			if (neighbourCount == 0)
			{
				direction = new Point3d(1, 0, 0);
			}
			else
			{
				Atom b = a.GetBond(0).GetOtherAtom(a);
				if (b != null)
					direction = Point3d.UnitVector(a.Xyz, b.Xyz);
			}
            direction.SnapToAngle(DrawUtil.DegreesToRadians(15));

			// get the normal to direction
			Point3d normal = Point3d.NormalToLine(direction.x, direction.y);

			// scale the vectors by the desired bond length
			direction.Scale(bondLength);
			// normal is scaled together with direction, so both rotation axes have length
			// bondLength and every candidate lies exactly bondLength from a.
			normal.Scale(bondLength);

			// calculate the angle step
			double theta = 2 * Math.PI / (divisions);

			// calculate pos by vector addition
			double angle = theta;
			for (int i = 0; i < divisions; i++)
			{
				// c holds the sine and d the cosine. Each candidate is direction rotated by angle
				// towards normal.
				double c = Math.Sin(angle), d = Math.Cos(angle);
				double newx = direction.x * d + normal.x * c;
				double newy = direction.y * d + normal.y * c;
				Point3d newPos = new Point3d();
				newPos.x = newx;
				newPos.y = newy;
				newPos.Add(a.Xyz);

				// see if there is an atom close to the new position - if so, snap to it
				Atom tempAtom = FindNearestAtomWithin(newPos, tolerance);
				if (tempAtom != null)
				{
					newPos.Set(tempAtom.Xyz);
				}

				pos.Add(newPos);
				angle += theta;
			}

			return pos;
		}

        /// <summary>
        /// Delegates to the atom's own single-bond placement. Returns null for a null atom.
        /// </summary>
        public virtual Point3d GetBestSproutPosition(Atom a, double bondLength)
        {
            if (a != null)
                return a.GetSensibleSproutPosition(Bond.BondTypeEnum.SINGLE, bondLength);
            return null;
        }

        /// <summary>
        /// If a and b are already bonded, the existing bond is returned unchanged, without updating
        /// its order or stereo. Otherwise, when b belongs to a different fragment of this molecule,
        /// the fragments are merged. An atom with no fragment joins b's. The new bond is added to
        /// b's fragment only when b has one.
        /// </summary>
        public virtual Bond AddBond(Atom a, Atom b, Bond.BondTypeEnum bondOrder, Bond.StereoBondTypeEnum stereo)
        {
            Bond bond = a.FindBondToAtom(b);
            if (bond == null)
            {
                Fragment fragA = (Fragment)a.GetParentInGivenParent(Fragment.OTYPE, this);
                Fragment fragB = (Fragment)b.GetParentInGivenParent(Fragment.OTYPE, this);
                if (fragB != null && fragB != fragA)
                {
                    Fragment.AddFragment(fragB, fragA);
                    if (fragA == null)
                        fragB.AddChild(a);
                }

                bond = new Bond();
                bond.Order = bondOrder;
                bond.Stereo = stereo;
                // The undo listener is assigned before AddChild, so the insertion itself can be
                // recorded.
                bond.UndoableEditListener = UndoableEditListener;
                AddChild(bond);

                // start the bond at the more connected atom unless the bond direction matters
                if (bond.Order != Bond.BondTypeEnum.COORDINATION_BOND && !bond.IsStereoBond() &&
                    b.BondCount > 1 && b.BondCount > a.BondCount)
                {
                    bond.AddChild(b);
                    bond.AddChild(a);
                }
                else
                {
                    bond.AddChild(a);
                    bond.AddChild(b);
                }

                if (fragB != null)
                    fragB.AddChild(bond);

                // Both end atoms are aged, so age-based caches that depend on them can see the
                // change.
                a.AgeUp();
                b.AgeUp();
            }
            return bond;
        }

        public virtual Bond AddBond(Atom a, Atom b, Bond.BondTypeEnum bondOrder)
        {
            return AddBond(a, b, bondOrder, Bond.StereoBondTypeEnum.Empty);
        }

        /// <summary>
        /// The new atom has only its element type. Its position is left at whatever Atom's
        /// constructor sets.
        /// </summary>
        public virtual Atom AddAtom(int elementType)
        {
            Atom a = new Atom();
            a.ElementType = elementType;
            AddChild(a);
            return a;
        }

        /// <summary>
        /// Copies a sequence abbreviation and its surroundings into this molecule: the group, its
        /// attachment points and its "DAT" subgroups, then each member atom. An atom's ChemText and
        /// StereoGroup come along only when both exist.
        /// </summary>
        public void AddAbbrevSequence(Sgroup abbrev)
        {
            AddChild(abbrev);

            ArrayList attachmentPoints = abbrev.GetChildrenOfType(AttachmentPointSgroup.OTYPE);
            if (attachmentPoints != null)
            {
                foreach (AttachmentPointSgroup ap in attachmentPoints)
                    AddChild(ap);
            }

            ArrayList sgroups = abbrev.GetChildrenOfType(Sgroup.OTYPE);
            if (sgroups != null)
            {
                foreach (Sgroup sg in sgroups)
                {
                    if (sg.Type == "DAT")
                        AddChild(sg);
                }
            }

            foreach (Atom atom in abbrev.Atoms)
            {
                AddChild(atom);
                ChemText text = atom.GetParent(ChemText.OTYPE) as ChemText;
                if (text != null)
                {
                    StereoGroup stereoGroup = text.GetParent(StereoGroup.OTYPE) as StereoGroup;
                    if (stereoGroup != null)
                    {
                        AddChild(text);
                        AddChild(stereoGroup);
                    }
                }

                ArrayList bonds = atom.Bonds;
                if (bonds != null)
                {
                    foreach (Bond bond in bonds)
                    {
                        // A bond the abbreviation does not own is added by itself, and its outer
                        // atom is not added here.
                        if (!abbrev.HasChild(bond))
                        {
                            AddChild(bond);
                        }
                        else
                        {
                            // For a bond the abbreviation owns, the atom at the other end, the
                            // bond and that atom's leaving group are added.
                            Atom other = bond.GetOtherAtom(atom);
                            AddChild(other);
                            AddChild(bond);
                            Sgroup leavingGroup = other.GetLeavingSgroupParent();
                            if (leavingGroup != null)
                                AddChild(leavingGroup);

                            // When the other atom has no sequence parent, everything reached from
                            // it across the bond is pulled in as well: each atom, its abbreviation
                            // parent and all of its bonds.
                            if (other.GetSequenceParent() == null)
                            {
                                ArrayList connected = abbrev.GetConnectedPartOfAtoms(bond, bond.GetOtherAtom(atom), true);
                                if (connected != null)
                                {
                                    foreach (Atom connectedAtom in connected)
                                    {
                                        AddChild(connectedAtom);
                                        Sgroup abbrevParent = connectedAtom.GetAbbrevSgroupParent();
                                        if (abbrevParent != null)
                                            AddChild(abbrevParent);
                                        ArrayList connectedBonds = connectedAtom.Bonds;
                                        if (connectedBonds != null)
                                        {
                                            foreach (Bond connectedBond in connectedBonds)
                                                AddChild(connectedBond);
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
        /// A narrower copy than AddAbbrevSequence. It adds the group, its atoms, their ChemText and
        /// StereoGroup pairs, and the bonds that leave the abbreviation together with the outer
        /// atom of each. Attachment points, "DAT" groups and connected parts are not copied.
        /// </summary>
        public void AddAbbrevSequenceOnly(Sgroup abbrev)
        {
            AddChild(abbrev);
            foreach (Atom atom in abbrev.Atoms)
            {
                AddChild(atom);
                ChemText text = atom.GetParent(ChemText.OTYPE) as ChemText;
                if (text != null)
                {
                    StereoGroup stereoGroup = text.GetParent(StereoGroup.OTYPE) as StereoGroup;
                    if (stereoGroup != null)
                    {
                        AddChild(text);
                        AddChild(stereoGroup);
                    }
                }

                ArrayList bonds = atom.Bonds;
                if (bonds != null)
                {
                    foreach (Bond bond in bonds)
                    {
                        if (!abbrev.HasChild(bond))
                        {
                            AddChild(bond);
                            if (!abbrev.HasChild(bond.GetOtherAtom(atom)))
                                AddChild(bond.GetOtherAtom(atom));
                        }
                    }
                }
            }
        }

        /// <summary>
        /// A molecule keeps a single MoleculeStereo. An incoming one takes over the old one's
        /// FragmentStereo children and UpdateNeeded flag, and the old one is destroyed. The old one
        /// has to be looked up before base.AddChild runs, while it is still the child that GetChild
        /// finds.
        /// </summary>
        public override void AddChild(Node newChild)
        {
            if (newChild is MoleculeStereo)
            {
                // carry the fragment stereo of the old molecule stereo over to the new one
                MoleculeStereo oldStereo = GetChild(MoleculeStereo.OTYPE) as MoleculeStereo;
                if (oldStereo != null)
                {
                    ArrayList fragmentStereos = oldStereo.GetChildrenOfType(FragmentStereo.OTYPE);
                    if (fragmentStereos != null)
                    {
                        foreach (FragmentStereo fs in fragmentStereos)
                            newChild.AddChild(fs);
                    }
                    (newChild as MoleculeStereo).UpdateNeeded = oldStereo.UpdateNeeded;
                    oldStereo.Destroy();
                }
            }

            base.AddChild(newChild);

            if (newChild is Atom || newChild is Bond)
                MustPerceiveStereo = true;

            // A fragment's FragmentStereo is placed under the molecule's stereo node and also
            // added as a direct child of this molecule.
            if (newChild is Fragment)
            {
                FragmentStereo fragmentStereo = (newChild as Fragment).StereoFlag;
                MoleculeStereo moleculeStereo = this.StereoFlag;
                if (moleculeStereo != null && fragmentStereo != null)
                {
                    moleculeStereo.AddChild(fragmentStereo);
                    AddChild(fragmentStereo);
                }
            }
        }

        /// <summary>
        /// Removing an atom or bond also marks stereo for re-perception, matching AddChild.
        /// </summary>
        public override void RemoveChild(Node estrangedChild)
        {
            base.RemoveChild(estrangedChild);
            if (estrangedChild is Atom || estrangedChild is Bond)
                MustPerceiveStereo = true;
        }

        /// <summary>
        /// StereoFlag is read before base.Destroy, while the stereo node can still be found through
        /// this molecule. The node is destroyed only if no parent of this molecule's type still
        /// holds it.
        /// </summary>
        public override void Destroy()
        {
            MoleculeStereo stereo = this.StereoFlag;
            base.Destroy();
            if (stereo != null && stereo.GetParent(OTYPE) == null)
                stereo.Destroy();
        }

        /// <summary>
        /// Places a regular ring of `size` atoms fused onto an existing bond, on the side where
        /// `side` lies. The two cross products turn the raw bond-to-side vector into the in-plane
        /// perpendicular of the bond. The points are the bond's first atom, size-2 new vertices at
        /// angles 2πi/size about the centre, and the bond's second atom. Example: for size 6 and
        /// bondLength 1.5, the apothem is 0.75/tan(30°), about 1.299.
        /// </summary>
        public virtual ArrayList GenerateFusionRingPoints(Bond fusion, Point3d side, Point3d ringCenter, double bondLength, int size)
        {
            ArrayList points = new ArrayList();

            // direction from the fusion bond towards the side the new ring goes on
            Point3d toSide = Point3d.Vector(fusion.MidPoint(), side);
            toSide.Normalise();
            Point3d bondVec = Point3d.Vector(fusion.GetAtom(0).Xyz, fusion.GetAtom(1).Xyz);
            Point3d normal = bondVec.Cross(toSide);
            normal.Normalise();
            toSide = normal.Cross(bondVec);
            toSide.Normalise();

            // distance from the bond midpoint to the ring center
            double apothem = 0.5 * bondLength / Math.Tan(Math.PI / size);
            toSide.Scale(apothem);
            Point3d center = fusion.MidPoint();
            center.Add(toSide);

            // radial runs from the centre to the first fusion atom, with the circumradius as its
            // length. tangential is perpendicular to it in the ring plane and has the same length,
            // so cos and sin trace the circumscribed circle.
            Point3d radial = Point3d.UnitVector(center, fusion.GetAtom(0).Xyz);
            radial.Scale(center.Distance(fusion.GetAtom(0).Xyz));
            Point3d tangential = radial.Cross(normal);
            tangential.Normalise();
            tangential.Scale(radial.Length);

            points.Add(new Point3d(fusion.GetAtom(0).Xyz));
            for (int i = 1; i < size - 1; i++)
            {
                Point3d pnt = new Point3d();
                double angle = 2 * Math.PI * i / size;
                double sin = Math.Sin(angle);
                double cos = Math.Cos(angle);
                pnt.x = radial.x * cos + tangential.x * sin + center.x;
                pnt.y = radial.y * cos + tangential.y * sin + center.y;
                pnt.z = radial.z * cos + tangential.z * sin + center.z;
                points.Add(pnt);
            }
            points.Add(new Point3d(fusion.GetAtom(1).Xyz));

            // ringCenter is an optional output. When it is given, it receives the computed centre.
            if (ringCenter != null)
                ringCenter.Set(center);

            return points;
        }


		/// <summary>
		/// Tests only ring[1] to ring[depth - 2]. ring[0] is left out because arriving at it is the
		/// closure test in PropagateRing. ring[depth - 1] is already excluded by the back-step
		/// check there.
		/// </summary>
		private bool ringContains(Atom[] ring, Atom testatom, int depth)
		{
			for (int i = 1; i < depth - 1; i++)
			{
				if (ring[i] == testatom) return true;
			}
			return false;
		}

		/// <summary>
		/// Extends the path ring[0..depth] depth-first from current, writing ring[depth] and
		/// ringBonds[depth] in place. It returns depth only when a step closes back to `a` exactly
		/// at depth maxDepth-1, which makes a ring of maxDepth atoms; otherwise it returns 0.
		/// Example: FindRings seeds depth 2 for r = 6, the recursion fills ring[3] to ring[5], and
		/// closure at depth 5 returns 5 with the closing bond in ringBonds[5].
		/// </summary>
		private int PropagateRing(Atom a, Atom current, Atom[] ring, Bond[] ringBonds, int depth, int maxDepth)
		{
			if (maxDepth != 0 && depth >= maxDepth)
				return 0;
			ring[depth] = current;
			ArrayList bonds = current.Bonds;
			if (bonds != null)
			{
				int count = bonds.Count;
				for (int i = 0; i < count; i++)
				{
					Bond bond = (Bond)bonds[i];
					Atom neighbour = bond.GetOtherAtom(current);
					if (neighbour != null)
					{
						ringBonds[depth] = bond;
						// Stepping straight back to the previous path atom would make a two-atom
						// loop, so that neighbour is skipped.
						if (depth == 0 || neighbour != ring[depth - 1])
						{
							if (depth == 0 || !ringContains(ring, neighbour, depth))
							{
								// see if we are back at the start
								if (depth == maxDepth - 1 && neighbour == a) return depth;
								// Reaching the start before the target depth would close a smaller
								// ring than requested, so that path does not count as a match.
								if (depth != maxDepth - 1 && neighbour == a) return 0;

								// propagate the test to the next level 
								int found = PropagateRing(a, neighbour, ring, ringBonds, depth + 1, maxDepth);
								if (found != 0)
									return found;
							}
						}
					}
				}
			}
			return 0;
		}

		/// <summary>
		/// The default search covers rings of 3 to 8 atoms and leaves out atoms and bonds in
		/// collapsed sequences.
		/// </summary>
		public virtual int FindRings()
		{
            return FindRings(3, 8, false);
		}

        public virtual int FindRings(bool includeSequenceAtoms)
        {
            return FindRings(3, 8, includeSequenceAtoms);
        }

        /// <summary>
        /// Write-only switch. While it is set, FindRings returns at once and leaves existing rings
        /// in place.
        /// </summary>
        [XmlIgnore]
        public bool DisableFindRings
        {
            set { _disableFindRings = value; }
        }

        [XmlIgnore]
        public bool DisableAgeUp
        {
            get { return _disableAgeUp; }
            set { _disableAgeUp = value; }
        }

        /// <summary>
        /// Rebuilds all Ring children from scratch and returns 0 on every path. Old rings are
        /// destroyed, and their links are removed from the atoms and bonds taking part. The
        /// aromatic property is cleared from every bond. Then each atom pair of bonds is tried for
        /// every size from startSize to stopSize. Atoms and bonds inside a collapsed sequence take
        /// part only when includeSequenceAtoms is set.
        /// </summary>
        public virtual int FindRings(int startSize, int stopSize, bool includeSequenceAtoms)
        {
            if (_disableFindRings)
                return 0;

            // The path arrays are sized stopSize because PropagateRing writes indices up to r-1,
            // and r is at most stopSize.
            Atom[] ring = new Atom[stopSize];
            Bond[] ringBonds = new Bond[stopSize];

            DestroyChildrenOfType(Ring.OTYPE);
            ArrayList atoms = new ArrayList();
            ArrayList bonds = new ArrayList();

            ArrayList atmList = GetChildrenOfType(Atom.OTYPE);
            if (atmList != null)
            {
                for (int i = 0; i < atmList.Count; i++)
                {
                    Atom a = (Atom)atmList[i];
                    if (a.GetSequenceParent() == null || a.GetSequenceParent().ExpandedFlag || includeSequenceAtoms)
                    { 
                        atoms.Add(a);
                        ArrayList rns = a.GetParentsOfType(Ring.OTYPE);
                        if(rns != null)
                        {
                            // Walks backwards so that the loop stays in range if removing a parent
                            // shrinks this list.
                            for (int c = rns.Count - 1; c >= 0; c--)
                            {
                                Ring ra = rns[c] as Ring;
                                if (ra != null)
                                {
                                    a.RemoveParent(ra);
                                }
                            }
                        }
                    }
                } 
            }

            ArrayList bndList = GetChildrenOfType(Bond.OTYPE);
            if (bndList != null)
            {
                for (int i = 0; i < bndList.Count; i++)
                {
                    Bond b = (Bond)bndList[i];
                    if (b.GetSequenceParent() == null || b.GetSequenceParent().ExpandedFlag || includeSequenceAtoms)
                    {
                        bonds.Add(b);
                        ArrayList rns = b.GetParentsOfType(Ring.OTYPE);
                        if (rns != null)
                        {
                            for (int c = rns.Count - 1; c >= 0; c--)
                            {
                                Ring ra = rns[c] as Ring;
                                if (ra != null)
                                {
                                    b.RemoveParent(ra);
                                }
                            }
                        }
                    }
                } 
            }
            RemovePropertyFromChildren(Bond.OTYPE, Bond.PROP_AROMATIC);

            if (atoms == null)
                return 0;
            int count = atoms.Count;

            // mark the atoms with identifiers
            for (int i = 0; i < count; i++)
            {
                Atom a = (Atom)atoms[i];
                // Atoms are numbered 1..n by list position. The seed test below uses these
                // numbers, and In_Ring is cleared before marking when markAtomsThatAreInRings is
                // set.
                a.idNumber = i + 1;
                if (markAtomsThatAreInRings)
                {
                    a.In_Ring = false;
                }
            }
            for (int i = 0; i < count; i++)
            {
                Atom a = (Atom)atoms[i];
                ArrayList bnds = a.Bonds;
                if (bnds != null)
                {
                    int bcount = bnds.Count;

                    // go through each size
                    for (int r = startSize; r <= stopSize; r++)
                    {
                        // for each pair of bonds - see if there is a ring
                        for (int j = 0; j < bcount; j++)
                        {
                            Bond b0 = (Bond)bnds[j];
                            ringBonds[0] = b0;

                            for (int k = j + 1; k < bcount; k++)
                            {
                                Bond b1 = (Bond)bnds[k];
                                ringBonds[1] = b1;
                                // The seed path is ring[0]-a-ring[2]. PropagateRing then walks
                                // from ring[2] and must come back to ring[0] after r atoms.
                                ring[0] = b0.GetOtherAtom(a);
                                ring[1] = a;
                                ring[2] = b1.GetOtherAtom(a);
                                // a must have a lower number than both seed neighbours. This alone
                                // does not make each ring unique: numbered 1,5,2,6 around a
                                // four-membered ring, both atom 1 and atom 2 pass. The
                                // MoleculeContainsRing test is applied as well before a Ring is
                                // created.
                                if (ring[0] != null && ring[1] != null && ring[2] != null &&
                                    a.idNumber < ring[0].idNumber && a.idNumber < ring[2].idNumber && // these two do the 'first atom' test
                                    PropagateRing(ring[0], ring[2], ring, ringBonds, 2, r) != 0 &&
                                    !MoleculeContainsRing(ring, ringBonds, r))
                                {
                                    // The new Ring receives its r atoms and r bonds in path order.
                                    // Each ring bond is then aged.
                                    Ring newring = new Ring();
                                    newring.AddArrayOfChildren(r, ring);
                                    newring.AddArrayOfChildren(r, ringBonds);

                                    for (int l = 0; l < r; l++)
                                    {
                                        ringBonds[l].AgeUp();
                                    }

                                    if (markAtomsThatAreInRings)
                                    {
                                        for (int l = 0; l < r; l++)
                                        {
                                            ring[l].In_Ring = true;
                                        }
                                    }

                                    // The ring is attached to its fragment before it becomes a
                                    // child of the molecule.
                                    newring.AddToFragment();
                                    AddChild(newring);
                                }
                            }
                        }
                    }
                }
            }
            GetChildrenOfType(Ring.OTYPE);
            return 0;
        }

		#endregion
	}
}
