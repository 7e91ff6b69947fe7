/*
 * Models one atom of a drawn chemical structure as a node whose state is kept mostly in
 * NodeProperty entries, linked by parent/child edges to its bonds, sgroups, stereo and
 * configuration labels, fragment and molecule. Edits go through SetProperty, which ages the atom;
 * the AgeUp override then ages its bonds and asks the molecule to perceive stereo again. A name
 * change also rebuilds atom lists, R-group labels, stereo-group membership and ring-bond types.
 * Chemistry and geometry helpers derive valence, implicit hydrogens, stereo-centre status and
 * parity, and positions for new bonds and attachment points from the neighbours' coordinates.
 * Write emits the atom into a sketch stream, and the static writers build V2000 molfile atom lines
 * and property blocks from a list of atoms and their 1-based file numbers, using the shared format
 * patterns declared at the top.
 */
namespace CALSARIX.Draw.Chemistry
{
    using CALSARIX.Draw.Chemistry.IO;
    using CALSARIX.Draw.Nodes;
    using CALSARIX.Draw.Utils;
    using System;
    using System.Collections;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.Drawing;
    using System.IO;
    using System.Text;
    using System.Xml.Serialization;

    /// <summary>
    /// Atom keeps nearly all its state as NodeProperty entries and reaches its neighbours through
    /// the node graph. Bonds are its Bond parents, and stereo labels, configuration labels,
    /// sgroups, the fragment and the molecule are other parents. A ring atom may also hold atoms
    /// and bonds as children. EditorBrowsableState.Never only hides the type from IntelliSense; it
    /// stays fully usable from code.
    /// </summary>
    [EditorBrowsable(EditorBrowsableState.Never)]
    public sealed class Atom : ChemObject
    {
        /// <summary>
        /// OTYPE is the node-type key for atoms. GetParent, GetParentsOfType and GetChildrenOfType
        /// calls with OTYPE pick the atoms out of a node's relatives, as IsMetallocene,
        /// StereoParity, BondsAll and the molfile writers do.
        /// </summary>
        public static NodeProperty OTYPE = NodeProperty.Create("atom");
        /// <summary>
        /// Radical codes stored under RADICAL. Write emits only codes 1 to 3, and WriteCTv2 turns
        /// MONORADICAL on an uncharged atom into charge code 4. WritePropertiesBlockV2 writes a
        /// stored 4 as 0 in M  RAD.
        /// </summary>
        public const int DIRADICAL = 1;
        public const int CARBON_TYPE = PTable.C;
        public const int ATOM_C = CARBON_TYPE; // the editor's name
        /// <summary>LonePairStyle values as the renderer draws them: 1 line, 2 two dots; 3 (orbital) is not drawn.</summary>
        public const int LP_Style_Off = 0, LP_Style_Line = 1, LP_Style_TwoPoint = 2, LP_Style_Orbital = 3;
        internal int idNumber;
        /// <summary>
        /// LINE, TWOPOINT and ORBITAL repeat lone-pair style values 1, 2 and 3 under shorter names;
        /// the LP_Style constants hold the same numbers.
        /// </summary>
        public const int LINE = 1;
        /// <summary>
        /// ISOTOPE_NIM and ISOTOPE_EXPLICIT are marker values stored in Isotope, not mass offsets.
        /// Write stores either one as byte 0, and WritePropertiesBlockV2 adds nothing to the table
        /// mass for them. WriteCTv2 writes 0 for them because they lie outside -3..4.
        /// </summary>
        public const int ISOTOPE_NIM = 100;
        public const int ISOTOPE_EXPLICIT = 200;
        public CALSARIX.Draw.Utils.Point3d CysCoord;
        /// <summary>
        /// Backing field of AttachmentPoint. It lives outside the property list, so the copy
        /// constructor does not carry it, and CopyProperties copies it explicitly.
        /// </summary>
        private bool _attachmentPoint;
        public const int MONORADICAL = 2;
        public const int TWOPOINT = 2;
        public const int TRIPLETDIRADICAL = 3;
        public const int ORBITAL = 3;
        /// <summary>
        /// Side names used by GetLonePairDirection; the list it returns holds these same string
        /// instances.
        /// </summary>
        public const string RIGHT = "RIGHT";
        public const string LEFT = "LEFT";
        public const string TOP = "TOP";
        public const string BOTTOM = "BOTTOM";
        internal static NodeProperty HPOSITION = NodeProperty.Create("atom h pos");
        public static NodeProperty FIXED_POSITION = NodeProperty.Create("fixed position");
        internal static NodeProperty ATTACHMENT_LENGTH = NodeProperty.Create("attchment length");
        public static NodeProperty TEMPLATE_ATTACHMENT = NodeProperty.Create("template attchment");
        public static NodeProperty CAN_REVERSE_LABEL = NodeProperty.Create("can reverse label");
        public static NodeProperty NUM_SIZE = NodeProperty.Create("num size");
        public static NodeProperty NAME = NodeProperty.Create("name");
        public static NodeProperty ISOTOPE = NodeProperty.Create("isotope");
        public static NodeProperty SYMBOL = NodeProperty.Create("symbol");
        public static NodeProperty CHARGE = NodeProperty.Create("charge");
        public static NodeProperty HYDROGENCOUNT = NodeProperty.Create("hydrogen count");
        public static NodeProperty HYDROGENCOUNT_MIN = NodeProperty.Create("hydrogen count min");
        public static NodeProperty HYDROGENCOUNT_MAX = NodeProperty.Create("hydrogen count max");
        public static NodeProperty TYPE = NodeProperty.Create("atom type", 1);
        public static NodeProperty VALENCE = NodeProperty.Create("valence");
        public static NodeProperty STEREOCAREBOX = NodeProperty.Create("stereo care box");
        public static NodeProperty REACTIONCOMPONENTTYPE = NodeProperty.Create("reaction component type");
        public static NodeProperty REACTIONCOMPONENTNUMBER = NodeProperty.Create("reaction component number");
        public static NodeProperty ATOMATOMMAPPINGNUMBER = NodeProperty.Create("atom-atom mapping number");
        public static NodeProperty INVERSIONRETENTIONFLAG = NodeProperty.Create("inversion retention flag");
        public static NodeProperty EXACTCHANGEFLAG = NodeProperty.Create("exact change flag");
        public static NodeProperty CHANGEFLAG = NodeProperty.Create("change flag");
        public static NodeProperty DISPLAYHYDROGENS = NodeProperty.Create("display hydrogens");
        public static NodeProperty SUBSTITUTIONCOUNT = NodeProperty.Create("substitution count");
        public static NodeProperty RINGBONDCOUNT = NodeProperty.Create("ring bond count");
        public static NodeProperty NPOS = NodeProperty.Create("npos");
        public static NodeProperty RGROUPATTACHMENTPOINT = NodeProperty.Create("rgroup attachment point");
        public static NodeProperty UNSATURATED = NodeProperty.Create("unsaturated atom");
        public static NodeProperty ATOMNAMELIST = NodeProperty.Create("atom name list");
        public static NodeProperty ATOMLISTLOGIC = NodeProperty.Create("atom list logic");
        public static NodeProperty RADICAL = NodeProperty.Create("radical");
        public static NodeProperty LONEPAIRS_STYLE = NodeProperty.Create("lone pair style");
        public static NodeProperty LONE_PAIRS = NodeProperty.Create("lone pairs");
        public static NodeProperty DELTA = NodeProperty.Create("delta");
        public static NodeProperty ALIAS = NodeProperty.Create("atom alias");
        public static NodeProperty VALUE = NodeProperty.Create("value");
        public static NodeProperty IN_RING = NodeProperty.Create("in ring", 1);
        public static NodeProperty STEREO_CONFIG = NodeProperty.Create("stereo config");
        public static NodeProperty RGROUP_LABELLOCATION = NodeProperty.Create("rgroup label location");
        public static NodeProperty RGROUP_ATTACHMENT_ORDER = NodeProperty.Create("rgroup attachment order");
        public static NodeProperty RGROUP_ATTACHMENT_DIRECTION = NodeProperty.Create("rgroup attachment direction");
        public static NodeProperty RGROUP_ATTACHMENT_AT_LOW = NodeProperty.Create("rgroup attachment at low");
        public static NodeProperty RING_ATOM = NodeProperty.Create("ring atom");
        public static NodeProperty MULTIEND_ATOM = NodeProperty.Create("multiend atom");
        public static NodeProperty MULTIEND_DEFINED = NodeProperty.Create("multiend atom defined");
        public static NodeProperty MULTIEND_COLOR = NodeProperty.Create("multiend color");
        public static NodeProperty DISPLAYNUMBER = NodeProperty.Create("display number");
        /// <summary>
        /// These two keys hold hide flags, as Write shows by mapping them to display-flag bits 4
        /// and 8. A true value hides that part of the label.
        /// </summary>
        public static NodeProperty DONT_DISPLAYVALENCE = NodeProperty.Create("display valence");
        public static NodeProperty DONT_DISPLAYVALUE = NodeProperty.Create("display value");
        public static NodeProperty CEXPLICIT = NodeProperty.Create("C EXPLICIT");
        public static NodeProperty MARGINWIDTH = NodeProperty.Create("margin width");
        public static NodeProperty DOTWIDTH = NodeProperty.Create("dot width");
        public static NodeProperty NUMBER = NodeProperty.Create("atom number");
        public static NodeProperty SHOWCONFIG = NodeProperty.Create("show stereo config");
        /// <summary>
        /// Stores a point in angstroms with y negated. Translate shifts it along with _xyz, and
        /// Write emits it as Atom_Orig_coords when it is set.
        /// </summary>
        private static NodeProperty ORIGINALCOORDS = NodeProperty.Create("ATOM ORIGINAL COORDS");
        /// <summary>
        /// printf-style patterns shared by the molfile writers: %3d and %4d for numbers and counts,
        /// %-3s and %-4s for left-justified symbols, %4s for right-justified text, %10.4f for
        /// coordinates and %2d for the mass-difference column.
        /// </summary>
        private static Format f3d = new Format("%3d");
        private static Format f4d = new Format("%4d");
        private static Format f4s = new Format("%4s");
        private static Format f4sr = new Format("%-4s");
        private static Format f3s = new Format("%-3s");
        private static Format f10 = new Format("%10.4f");
        private static Format f2d = new Format("%2d");
        /// <summary>
        /// Stored coordinates in object units. Xyz may return a computed position instead, so code
        /// that must move or write the stored point (the copy constructor, Translate, Write and
        /// WriteCTv2) uses _xyz directly.
        /// </summary>
        internal CALSARIX.Draw.Utils.Point3d _xyz = new CALSARIX.Draw.Utils.Point3d();
        /// <summary>
        /// Offset that Xyz adds to the computed position of a contracted Cys residue atom. Write
        /// and WriteCTv2 replace it with a new Point3d before writing.
        /// </summary>
        private CALSARIX.Draw.Utils.Point3d _add_xyz = new CALSARIX.Draw.Utils.Point3d();
        /// <summary>
        /// In the one-bond case GetSensibleSproutPosition returns one 120-degree candidate and
        /// keeps the other here. The next call returns and clears it, so two sprouts in a row go to
        /// both sides of the bond.
        /// </summary>
        private CALSARIX.Draw.Utils.Point3d nextSensibleSproutPosition;
        /// <summary>
        /// Bonds whose indices Write emits as Abbrev_atch when the atom has no R-group labels.
        /// R-group atoms write all their Bond parents instead.
        /// </summary>
        [XmlIgnore]
        internal System.Collections.ArrayList Abbrev_atch;
        [XmlIgnore]
        internal CALSARIX.Draw.Nodes.Node CNode;
        internal System.Collections.ArrayList CList;
        /// <summary>
        /// Replaced by a new list on every GetLonePairDirection call, which returns this field. A
        /// caller that keeps an earlier result holds the old list, and the next call does not
        /// change that list in place.
        /// </summary>
        private List<string> loneDirections = new List<string>();
        /// <summary>
        /// Embedded graphics objects. When not null, Write emits them between Begsketch and
        /// Endsketch, followed by the stereo labels of any embedded atoms.
        /// </summary>
        internal System.Collections.ArrayList Objects;
        /// <summary>
        /// Result of the previous ValenceCheck made through ValenceCheckWithMemory. It starts true,
        /// so the first failure after construction is reported.
        /// </summary>
        private bool _lastValenceCheck = true;

        /// <summary>
        /// Uses the shared default periodic-table holder; AddAtom passes the molecule's holder
        /// instead.
        /// </summary>
        public Atom() : this(PTable.DefaultPTableHolder)
        {
        }

        public Atom(IPTableHolder ptableholder) : base(OTYPE)
        {
            // ObjectPTableHolder is assigned before Name is set. The Name setter runs the full
            // NAME handling of SetPropertyWithoutContractionCheck: a type lookup through
            // ParentMoleculePTable and the R-group, stereo and leaving-group checks, here on an
            // atom that has no parents yet.
            base.ObjectPTableHolder = ptableholder;
            this.Name = "C";
            // Type is set to 6 after the name lookup, so a new atom has type 6 whatever the table
            // returns for "C".
            this.Type = 6;
        }

        /// <summary>
        /// Point3d values are copied so that the two atoms do not share coordinate objects.
        /// </summary>
        public Atom(Atom atom) : base(OTYPE)
        {
            // The copy shares the source's periodic-table holder object.
            base.ObjectPTableHolder = atom.ObjectPTableHolder;
            ArrayList properties = atom.Properties;
            if (properties != null)
            {
                // Properties are copied through SetProperty, so they take the same side effects,
                // such as NAME parsing and type lookup.
                for (int k = properties.Count - 1; k >= 0; k--)
                {
                    CALSARIX.Draw.Nodes.NodeProperty property = (CALSARIX.Draw.Nodes.NodeProperty) properties[k];
                    // GetProperty is used instead of the raw list value, so the XYZ key yields
                    // Xyz, which can be a computed Cys position; the stored _xyz is copied again
                    // after the loop.
                    object propertyValue = atom.GetProperty(property);
                    if (propertyValue is Point3d)
                    {
                        propertyValue = new Point3d((Point3d) propertyValue);
                    }
                    this.SetProperty(property, propertyValue);
                }
            }
            // The stored coordinates are copied field by field from _xyz after the property loop.
            // They override any XYZ value the loop wrote, and a computed position of the source
            // does not end up in the copy.
            this._xyz.x = atom._xyz.x;
            this._xyz.y = atom._xyz.y;
            this._xyz.z = atom._xyz.z;
        }

        public override object Clone()
        {
            // The copy constructor has already copied the property list.
            Atom atom = new Atom(this);
            // CopyProperties copies from its argument into the object it is called on, so this
            // fills the clone from the original, including AttachmentPoint. The clone has no
            // molecule parent yet, so setting its AttachmentPoint to true does not clear the flag
            // on the original.
            atom.CopyProperties(this);
            return atom;
        }

        /// <summary>
        /// Without a group label, this creates an ABS group holding a new label for this atom. A
        /// label already in a non-ABS group is moved to a new ABS group only when force is set.
        /// </summary>
        public void AddToAbsStereoGroup(bool force)
        {
            // The label must also be added to the fragment and its stereo flag, or fragment-level
            // moves would leave it behind.
            if (base.GetParent(ChemText.OTYPE) == null)
            {
                // The atom must already sit in a molecule; otherwise the Molecule casts give null
                // and AddChild throws. Unlike AddToAndStereoGroup, no existing ABS group is looked
                // up, so each call creates a new one.
                StereoGroup node = new StereoGroup(StereoGroup.StereoGroupType.Absolute);
                ChemText text = new ChemText();
                ((Molecule) base.GetParent(Molecule.OTYPE)).AddChild(node);
                ((Molecule) base.GetParent(Molecule.OTYPE)).AddChild(text);
                Fragment fragment = base.GetParent(Fragment.OTYPE) as Fragment;
                if (fragment != null)
                {
                    fragment.AddChild(text);
                }
                // The atom becomes a child of the label, and the label a child of the group.
                // GetParent(ChemText.OTYPE) on the atom, then GetParent(StereoGroup.OTYPE) on the
                // label, is how the rest of the class reads group membership.
                text.AddChild(this);
                node.AddChild(text);
                StereoFlag fragmentStereoFlag = this.FragmentStereoFlag;
                if (fragmentStereoFlag != null)
                {
                    fragmentStereoFlag.AddChild(text);
                }
            }
            else if (force)
            {
                // parent is not null here, since the null case took the first branch.
                ChemText parent = base.GetParent(ChemText.OTYPE) as ChemText;
                StereoGroup oldGroup = (StereoGroup) parent.GetParent(StereoGroup.OTYPE);
                if ((oldGroup != null) && (oldGroup.Type != StereoGroup.StereoGroupType.Absolute))
                {
                    // The existing label object is moved, so its text, its Explicit flag and any
                    // other atoms it holds go with it to the new ABS group.
                    oldGroup.RemoveChild(parent);
                    StereoGroup absGroup = new StereoGroup(StereoGroup.StereoGroupType.Absolute);
                    ((Molecule) base.GetParent(Molecule.OTYPE)).AddChild(absGroup);
                    absGroup.AddChild(parent);
                }
            }
        }

        /// <summary>
        /// Reuses the molecule's implicit AND group when it has one.
        /// </summary>
        public void AddToAndStereoGroup()
        {
            // An atom that already has a label is left alone, whatever group the label is in.
            if (base.GetParent(ChemText.OTYPE) == null)
            {
                StereoGroup parent = this.Molecule.GetImplicitAndGroup();
                if (parent == null)
                {
                    parent = new StereoGroup(StereoGroup.StereoGroupType.And);
                    this.Molecule.AddChild(parent);
                }
                // The label is added to the molecule, the fragment, the AND group and the
                // fragment's stereo flag in the same way as in AddToAbsStereoGroup.
                ChemText node = new ChemText();
                this.Molecule.AddChild(node);
                Fragment fragment = base.GetParent(Fragment.OTYPE) as Fragment;
                if (fragment != null)
                {
                    fragment.AddChild(node);
                }
                node.AddChild(this);
                parent.AddChild(node);
                StereoFlag fragmentStereoFlag = this.FragmentStereoFlag;
                if (fragmentStereoFlag != null)
                {
                    fragmentStereoFlag.AddChild(node);
                }
            }
        }

        /// <summary>
        /// Keeps stereo group membership in step with stereo-centre status. A new centre joins ABS
        /// in mode 0 and the implicit AND group otherwise. An atom that stops being a centre leaves
        /// any group whose label is not explicit.
        /// </summary>
        public void CheckStereoStatus()
        {
            Node parent = base.GetParent(ChemText.OTYPE);
            // IsStereoCenter depends on bonds, hydrogens and wedges, so this is meant to run after
            // anything that can change them; the NAME branch of SetPropertyWithoutContractionCheck
            // calls it after a rename.
            if ((parent == null) && this.IsStereoCenter())
            {
                // StereoChemistryMode 0 sends a new centre to ABS; every other value sends it to
                // AND.
                if (this.Molecule.StereoChemistryMode == 0)
                {
                    this.AddToAbsStereoGroup(false);
                    return;
                }
                this.AddToAndStereoGroup();
                return;
            }
            if ((parent != null) && !this.IsStereoCenter())
            {
                this.RemoveFromStereoGroup(false);
            }
        }

        /// <summary>
        /// Creates an atom with the molecule's periodic-table holder and makes it a child of a
        /// fragment and of the molecule. With frag null, a new fragment is created and added to the
        /// molecule first, so each call without a fragment gives a separate one.
        /// </summary>
        public static Atom AddAtom(Molecule molecule, Fragment frag)
        {
            Atom atom = new Atom(molecule.PTableHolder);
            Fragment fragment;
            if (frag == null)
            {
                fragment = new Fragment();
                molecule.AddChild(fragment);
            }
            else
            {
                fragment = frag;
            }
            fragment.AddChild(atom);
            molecule.AddChild(atom);
            return atom;
        }

        public static Atom AddAtom(Molecule molecule, Fragment frag, CALSARIX.Draw.Utils.Point3d coordinates)
        {
            // A new carbon's Xyz is its stored _xyz, so Set writes the stored coordinates after
            // the atom has joined its fragment and molecule.
            Atom atom = AddAtom(molecule, frag);
            atom.Xyz.Set(coordinates);
            return atom;
        }

        /// <summary>
        /// Wraps the atom in a new DAT sgroup whose field description is fieldName and whose data
        /// text is dataText, placed relative to the atom at offset (0, 0). Without a molecule
        /// parent the sgroup is still created and holds the atom, but it is not added to any
        /// molecule. HasDataLabel and RemoveDataLabel find it again by field name.
        /// </summary>
        public void AttachDataLabel(string dataText, string fieldName)
        {
            Sgroup child = new Sgroup {
                Type = "DAT",
                FieldDescription = fieldName,
                DataRelativePlacementFlag = true,
                DataCoord = new CALSARIX.Draw.Utils.Point3d(0.0, 0.0)
            };
            Molecule parent = (Molecule) base.GetParent(Molecule.OTYPE);
            if (parent != null)
            {
                parent.AddChild(child);
            }
            child.AddChild(this);
            child.DataText = dataText;
        }

        /// <summary>
        /// Counts bond slots in use, including R-group attachment points. An attachment value of 1
        /// or 2 counts as one slot, and 3 (both) counts as two. Example: two single bonds with
        /// attachment 3 give 4.
        /// </summary>
        public int CurrentBondCount()
        {
            ArrayList bonds = this.Bonds;
            int count = 0;
            if (bonds != null)
            {
                count = this.BondOrderCount;
            }
            int rgroup = this.RgroupAttachmentPoint;
            rgroup = (rgroup > 1) ? (rgroup - 1) : rgroup;
            count += rgroup;
            // An atom of type 0x114 with nothing attached still counts as having one bond.
            if ((this.Type == 0x114) && (count == 0))
            {
                count++;
            }
            return count;
        }

        /// <summary>
        /// Adds charge, one slot for any radical, and the same attachment-point slots as
        /// CurrentBondCount. Example: two single bonds, charge +1 and a radical give 4.
        /// </summary>
        public int CurrentValence()
        {
            ArrayList bonds = this.Bonds;
            int valence = 0;
            if (bonds != null)
            {
                valence = this.BondOrderCount;
            }
            // Charge is added with its sign: two single bonds with charge -1 give 1.
            valence += this.Charge;
            // Any positive radical code adds exactly one, whatever its value.
            if (this.Radical > 0)
            {
                valence++;
            }
            int rgroup = this.RgroupAttachmentPoint;
            rgroup = (rgroup > 1) ? (rgroup - 1) : rgroup;
            valence += rgroup;
            return valence;
        }

        /// <summary>
        /// Free valence for the given type. It is clamped to zero when the table reports a negative
        /// code or when bonds already exceed the valence.
        /// </summary>
        public int FreeValence(int type)
        {
            int bondCount = this.CurrentBondCount();
            int freevalence = 0;
            // PTable.Valence receives the element type, charge, radical, current bond count and
            // any user-set Valence. It returns the valence to fill and reports a status through
            // freevalence, of which only the sign is read here.
            int valence = PTable.Valence(type, this.Charge, this.Radical, bondCount, this.Valence, ref freevalence);
            if (freevalence < 0)
            {
                return 0;
            }
            // Example: valence 4 with three bond slots in use gives 1; with five in use it gives
            // -1, which is clamped to 0.
            int free = valence - bondCount;
            if (free < 0)
            {
                free = 0;
            }
            // A metallocene-bound atom with no double or aromatic bond gives up one more slot to
            // the ring bond.
            if ((free > 0) && this.IsMetallocene())
            {
                ArrayList bonds = this.GetParentsOfType(Bond.OTYPE);
                if (bonds != null)
                {
                    foreach (Bond bond in bonds)
                    {
                        if ((bond.Order == Bond.BondTypeEnum.DOUBLE) || (bond.Order == Bond.BondTypeEnum.AROMATIC))
                        {
                            return free;
                        }
                    }
                    // Example: a metallocene-bound atom with free valence 2 and only single bonds
                    // returns 1.
                    return free - 1;
                }
            }
            return free;
        }

        /// <summary>
        /// Uses the atom's own Type. The overload taking a type lets a caller test another element
        /// against the current bonds without changing the atom.
        /// </summary>
        public int FreeValence()
        {
            return this.FreeValence(this.Type);
        }

        /// <summary>
        /// True when some parent ring atom that is not a multi-end atom has an inorganic first
        /// bond.
        /// </summary>
        private bool IsMetallocene()
        {
            // Parent atoms are atoms that hold this one as a child, such as ring atoms.
            ArrayList parents = this.GetParentsOfType(OTYPE);
            if (parents != null)
            {
                foreach (Atom atom in parents)
                {
                    if (atom.Ring_Atom && !atom.MultiEndAtom)
                    {
                        // Only the first bond of each ring atom is examined.
                        Bond bond = atom.GetBond(0);
                        if ((bond != null) && (bond.Ring_Bond_Type == Bond.RingBondTypeEnum.INORGANIC))
                        {
                            return true;
                        }
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// Compares every property except coordinates. A property whose value is null on this atom
        /// is not compared.
        /// </summary>
        public bool EqualsIgnoreCoordinates(Atom atom)
        {
            ArrayList properties = this.Properties;
            ArrayList otherProperties = atom.Properties;
            // otherProperties is dereferenced without a null check, so the other atom must have a
            // property list whenever this one does.
            if ((properties != null) && (properties.Count == otherProperties.Count))
            {
                for (int i = properties.Count - 1; i >= 0; i--)
                {
                    CALSARIX.Draw.Nodes.NodeProperty property = (CALSARIX.Draw.Nodes.NodeProperty) properties[i];
                    // The keys are shared static instances, so a reference comparison is enough to
                    // skip the coordinate keys.
                    if (!object.ReferenceEquals(property, XYZ) && !object.ReferenceEquals(property, SKETCHCOORDINATE))
                    {
                        object objB = this.GetProperty(property);
                        object objA = atom.GetProperty(property);
                        // Only this atom's non-null values are compared, using Equals of the
                        // value's own type.
                        if ((objB != null) && !objB.Equals(objA))
                        {
                            return false;
                        }
                    }
                }
            }
            return true;
        }

        /// <summary>
        /// Returns null for a negative or too-large index and for an atom without bonds, rather
        /// than throwing.
        /// </summary>
        public override Bond GetBond(int i)
        {
            ArrayList bonds = this.Bonds;
            if ((i < 0) || (bonds == null) || (i >= bonds.Count))
            {
                return null;
            }
            return (Bond) bonds[i];
        }

        /// <summary>
        /// Bonds is null for an atom with no bonds, so this may only be called on a bonded atom. It
        /// returns -1 for a bond that is not attached.
        /// </summary>
        public int GetBondIndex(Bond b)
        {
            return this.Bonds.IndexOf(b);
        }

        public bool HasBondToAtom(Atom a)
        {
            return this.FindBondToAtom(a) != null;
        }

        /// <summary>
        /// Compares the far end of each bond with a, so passing this atom itself finds no bond.
        /// </summary>
        public Bond FindBondToAtom(Atom a)
        {
            int bondCount = this.BondCount;
            for (int i = 0; i < bondCount; i++)
            {
                Bond bond = this.GetBond(i);
                if (bond.GetOtherAtom(this) == a)
                {
                    return bond;
                }
            }
            return null;
        }

        /// <summary>
        /// Tests bond membership instead of the far end. With this atom as the argument it returns
        /// the first bond, where FindBondToAtom returns null.
        /// </summary>
        public Bond GetBondTo(Atom otherAtom)
        {
            ArrayList bonds = this.Bonds;
            if (bonds != null)
            {
                foreach (Bond bond in bonds)
                {
                    if (bond.HasChild(otherAtom))
                    {
                        return bond;
                    }
                }
            }
            return null;
        }

        /// <summary>
        /// True only for exactly two bonds of the same order and stereo lying within 5 degrees of a
        /// straight line, with the angle measured in the xy plane.
        /// </summary>
        public bool HasBondsOfSameTypeInParallel()
        {
            ArrayList bonds = this.Bonds;
            if ((bonds == null) || (bonds.Count != 2))
            {
                return false;
            }
            Bond firstBond = bonds[0] as Bond;
            Atom firstAtom = firstBond.GetOtherAtom(this);
            Bond secondBond = bonds[1] as Bond;
            Atom secondAtom = secondBond.GetOtherAtom(this);
            if ((firstAtom == null) || (secondAtom == null))
            {
                return false;
            }
            // A saved value stays 0 for a coordinate that was already 0, and such a coordinate is
            // not restored, which leaves it at 0 as before.
            double z = 0.0;
            double firstZ = 0.0;
            double secondZ = 0.0;
            // Nonzero z values are cleared for the angle computation and then restored, so atom
            // coordinates are left unchanged.
            if (this.Xyz.z != 0.0)
            {
                z = this.Xyz.z;
                this.Xyz.z = 0.0;
            }
            if (firstAtom.Xyz.z != 0.0)
            {
                firstZ = firstAtom.Xyz.z;
                firstAtom.Xyz.z = 0.0;
            }
            if (secondAtom.Xyz.z != 0.0)
            {
                secondZ = secondAtom.Xyz.z;
                secondAtom.Xyz.z = 0.0;
            }
            // Angle at this atom between the two neighbours, in degrees; from 175 up to 180 counts
            // as a straight line.
            double angle = this.Xyz.Angle(firstAtom.Xyz, secondAtom.Xyz);
            if (z != 0.0)
            {
                this.Xyz.z = z;
            }
            if (firstZ != 0.0)
            {
                firstAtom.Xyz.z = firstZ;
            }
            if (secondZ != 0.0)
            {
                secondAtom.Xyz.z = secondZ;
            }
            if (angle < 175.0)
            {
                return false;
            }
            if (firstBond.Order != secondBond.Order)
            {
                return false;
            }
            // Order and stereo must both match, so two plain single bonds in a straight line
            // return true.
            return firstBond.Stereo == secondBond.Stereo;
        }

        /// <summary>
        /// Clears the second-attachment flag from each of this atom's bonds whose far atom has no
        /// R-group label, so the flag stays only on bonds that lead to an R-group atom. Flagged
        /// bonds without a far atom are left as they are.
        /// </summary>
        public void DeleteSecondAttachment()
        {
            ArrayList bonds = this.Bonds;
            if (bonds != null)
            {
                for (int i = 0, count = bonds.Count; i < count; i++)
                {
                    Bond bond = (Bond) bonds[i];
                    if (bond.Rgroup_Second_Attach_Flag)
                    {
                        Atom otherAtom = bond.GetOtherAtom(this);
                        if (otherAtom != null)
                        {
                            ArrayList labels = otherAtom.GetArrayListProperty(RGROUP_LABELLOCATION);
                            if ((labels == null) || (labels.Count <= 0))
                            {
                                bond.RemoveProperty(Bond.RGROUP_SECOND_ATTACH_FLAG);
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Marks a coordinate change with AgeUp(1), the value the Xyz and AdditionalXyz setters
        /// also pass. The AgeUp override then ages each bond and asks the molecule to perceive
        /// stereo again.
        /// </summary>
        public void changedXYZ()
        {
            this.AgeUp(1);
        }

        /// <summary>
        /// Runs allene detection on the molecule's molfile string and returns true when this atom
        /// is listed with descriptor M or P. Keys are used as indexes into Molecule.Atoms, and a
        /// key past its end is skipped. Molecules with a sequence are skipped, HasAnyAlleneCenters
        /// is checked before the molfile string is built, and any exception is logged and gives
        /// false.
        /// </summary>
        public bool IsAlleneCenter()
        {
            if (this.Molecule != null)
            {
                try
                {
                    if (!this.Molecule.HasSequence() && CaldaDexAPIIO.HasAnyAlleneCenters(this.Molecule))
                    {
                        string sMol = string.Empty;
                        Dictionary<int, string> alleneCenters = CaldaDexAPIIO.GetAlleneCenters(this.Molecule.MolfileString, out sMol);
                        if ((alleneCenters != null) && (alleneCenters.Count > 0))
                        {
                            foreach (int atomIndex in alleneCenters.Keys)
                            {
                                if (this.Molecule.Atoms.Count > atomIndex)
                                {
                                    string descriptor = alleneCenters[atomIndex];
                                    // The == operator on strings compares values, so interning the
                                    // literals does not change the test.
                                    if (string.Intern("M") == descriptor || string.Intern("P") == descriptor)
                                    {
                                        if (((Atom) this.Molecule.Atoms[atomIndex]).equals(this))
                                        {
                                            return true;
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
                catch (Exception exception)
                {
                    Log.Error(exception);
                }
            }
            return false;
        }

        /// <summary>
        /// True when axial-stereo detection lists this atom and at least one of its bonds is UP or
        /// DOWN, whichever end the wedge starts from. List entries are used as indexes into
        /// Molecule.Atoms, and entries past its end are skipped. Any exception is swallowed and
        /// gives false.
        /// </summary>
        public bool IsAxialStereo()
        {
            try
            {
                if ((this.Molecule != null) && (!this.Molecule.HasSequence() && CaldaDexAPIIO.HasAnyAxialStereo(this.Molecule)))
                {
                    List<int> axialStereoAtoms = CaldaDexAPIIO.GetAxialStereoAtoms(this.Molecule);
                    if (axialStereoAtoms.Count > 0)
                    {
                        foreach (int atomIndex in axialStereoAtoms)
                        {
                            if (this.Molecule.Atoms.Count <= atomIndex)
                            {
                                continue;
                            }
                            Atom atom = (Atom) this.Molecule.Atoms[atomIndex];
                            if ((atom.Bonds != null) && (this == atom))
                            {
                                foreach (Bond bond in atom.Bonds)
                                {
                                    if (bond != null)
                                    {
                                        Bond.StereoBondTypeEnum stereo = bond.Stereo;
                                        if ((stereo == Bond.StereoBondTypeEnum.UP) || (stereo == Bond.StereoBondTypeEnum.DOWN))
                                        {
                                            return true;
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
            }
            catch
            {
            }
            return false;
        }

        /// <summary>
        /// True for carbon (type 6) with a double bond to oxygen; aromatic or other bond orders to
        /// oxygen do not count.
        /// </summary>
        public bool IsCarbonyl
        {
            get
            {
                if (this.Type != 6)
                {
                    return false;
                }
                ArrayList bonds = this.Bonds;
                if (bonds != null)
                {
                    foreach (Bond bond in bonds)
                    {
                        if ((bond.Order == Bond.BondTypeEnum.DOUBLE) && (bond.GetOtherAtom(this).Type == (int) ELEMENTS.OXYGEN))
                        {
                            return true;
                        }
                    }
                }
                return false;
            }
        }

        /// <summary>
        /// True for a two-entry list without NOT logic whose entries are each N or O, compared
        /// case-insensitively. A list of N and N also passes; duplicates are only removed when a
        /// list is built from a bracketed name.
        /// </summary>
        public bool IsNOList
        {
            get
            {
                ArrayList atomNames = this.GetArrayListProperty(ATOMNAMELIST);
                if ((atomNames != null) && ((atomNames.Count == 2) && !this.AtomListLogic))
                {
                    foreach (string name in atomNames)
                    {
                        if ((string.Compare(name, "N", true) != 0) && (string.Compare(name, "O", true) != 0))
                        {
                            return false;
                        }
                    }
                    return true;
                }
                return false;
            }
        }

        /// <summary>
        /// Plain oxygen or nitrogen, or an N/O atom list accepted by the same rule as IsNOList.
        /// </summary>
        public bool IsNorO
        {
            get
            {
                if ((this.Type == (int) ELEMENTS.OXYGEN) || (this.Type == (int) ELEMENTS.NITROGEN))
                {
                    return true;
                }
                ArrayList atomNames = this.GetArrayListProperty(ATOMNAMELIST);
                if ((atomNames != null) && ((atomNames.Count == 2) && !this.AtomListLogic))
                {
                    foreach (string name in atomNames)
                    {
                        if ((string.Compare(name, "N", true) != 0) && (string.Compare(name, "O", true) != 0))
                        {
                            return false;
                        }
                    }
                    return true;
                }
                return false;
            }
        }

        /// <summary>
        /// Without a wedge that starts at this atom, the answer is false.
        /// </summary>
        public bool IsPossibleStereoCenter()
        {
            return this.IsPossibleStereoCenter(false);
        }

        /// <summary>
        /// Only C, N, O, Si, P or S in point groups 4..6 qualify. For C, Si or group 4, a double or
        /// triple bond rules the atom out. A wedge that starts here confirms it; without one,
        /// includeEitherUnmarked decides.
        /// </summary>
        public bool IsPossibleStereoCenter(bool includeEitherUnmarked)
        {
            int type = this.Type;
            if (!this.IsStereoAtomType())
            {
                return false;
            }
            int ptGroup = PTable.AtomCalcPtGroup(this);
            if ((ptGroup < 4) || (ptGroup > 6))
            {
                return false;
            }
            ArrayList bonds = this.Bonds;
            if (bonds != null)
            {
                // Carbon, silicon or any group-4 atom with a double or triple bond is ruled out.
                // For other types, multiple bonds are allowed at this point.
                if ((type == 6) || (type == 14) || (ptGroup == 4))
                {
                    foreach (Bond bond in bonds)
                    {
                        if ((bond.Order == Bond.BondTypeEnum.DOUBLE) || (bond.Order == Bond.BondTypeEnum.TRIPLE))
                        {
                            return false;
                        }
                    }
                }
                foreach (Bond bond2 in bonds)
                {
                    if (bond2 != null)
                    {
                        Bond.StereoBondTypeEnum stereo = bond2.Stereo;
                        if (((stereo != Bond.StereoBondTypeEnum.UP) && (stereo != Bond.StereoBondTypeEnum.DOWN)) || (!(bond2.AtomCount > 0) || (this != bond2.GetAtom(0))))
                        {
                            continue;
                        }
                        return true;
                    }
                }
            }
            // Example: a carbon with four single bonds and no wedge starting from it returns
            // includeEitherUnmarked.
            return includeEitherUnmarked;
        }

        /// <summary>
        /// Same test without requiring a wedge, for an atom about to receive one. Non-carbon atoms
        /// outside group 4 pass before the bonds are checked.
        /// </summary>
        public bool IsPossibleStereoCenterWhenStereoBondAdded()
        {
            int type = this.Type;
            if (!this.IsStereoAtomType())
            {
                return false;
            }
            int ptGroup = PTable.AtomCalcPtGroup(this);
            if ((ptGroup < 4) || (ptGroup > 6))
            {
                return false;
            }
            ArrayList bonds = this.Bonds;
            if (bonds != null)
            {
                // Atoms other than carbon or silicon that are outside group 4 return true here,
                // before their bond orders are examined.
                switch (type)
                {
                    case 6:
                    case 14:
                        break;

                    default:
                        if (ptGroup != 4)
                        {
                            // Example: a type-7 atom in group 5 returns true even when it has a
                            // double bond.
                            return true;
                        }
                        break;
                }
                foreach (Bond bond in bonds)
                {
                    if ((bond.Order == Bond.BondTypeEnum.DOUBLE) || (bond.Order == Bond.BondTypeEnum.TRIPLE))
                    {
                        return false;
                    }
                }
            }
            // An atom with no bonds also passes.
            return true;
        }

        /// <summary>
        /// Any atom with at least one R-group label number counts, whatever its name; Name is not
        /// examined.
        /// </summary>
        public bool IsRgroupAtom()
        {
            ArrayList labels = this.GetArrayListProperty(RGROUP_LABELLOCATION);
            return ((labels != null) && (labels.Count > 0));
        }

        public bool IsStereoAtomType()
        {
            // Atomic numbers 6, 7, 8, 14, 15 and 16 (0x10).
            switch (this.Type)
            {
                case 6:
                case 7:
                case 8:
                case 14:
                case 15:
                case 0x10:
                    return true;
            }
            return false;
        }

        /// <summary>
        /// Requires a wedge that starts at this atom, like IsPossibleStereoCenter().
        /// </summary>
        public bool IsStereoCenter()
        {
            return this.IsStereoCenter(false);
        }

        /// <summary>
        /// A centre needs at most one hydrogen. Point group 5 needs 3 neighbours with total order
        /// 3, or 4 with total order 5. Point group 6 needs 3 with order 4, or 4 with order 6.
        /// Implicit hydrogens count towards both.
        /// </summary>
        public bool IsStereoCenter(bool includeEitherUnmarked)
        {
            if (!this.IsPossibleStereoCenter(includeEitherUnmarked))
            {
                return false;
            }
            int implicitHydrogens = this.ImplicitHydrogenCount;
            if ((this.HydrogenCount + implicitHydrogens) <= 1)
            {
                int ptGroup = PTable.AtomCalcPtGroup(this);
                int bondOrders = this.BondOrderCount + implicitHydrogens;
                int neighbours = this.BondCount + implicitHydrogens;
                // Example: a group-5 atom with three single bonds and no hydrogens has 3
                // neighbours and order 3 and passes. With one more double bond, 4 neighbours and
                // order 5 also pass.
                if (ptGroup == 5)
                {
                    if (((neighbours != 3) || (bondOrders != 3)) && ((neighbours != 4) || (bondOrders != 5)))
                    {
                        return false;
                    }
                    return true;
                }
                // Example: a group-6 atom with two single bonds and one double bond has 3
                // neighbours and order 4 and passes.
                if (ptGroup == 6)
                {
                    if (((neighbours != 3) || (bondOrders != 4)) && ((neighbours != 4) || (bondOrders != 6)))
                    {
                        return false;
                    }
                    return true;
                }
                // The remaining case, group 4, needs nothing beyond the hydrogen test.
                return true;
            }
            return false;
        }

        /// <summary>
        /// Returns UNKNOWN for a non-centre, EITHER when no wedge starts here, and otherwise ODD or
        /// EVEN from the sign of (p1 x p2) . p3 after p0 is moved to the origin.
        /// </summary>
        public StereoParityEnum StereoParity
        {
            get
            {
                if (!this.IsStereoCenter(true))
                {
                    return StereoParityEnum.UNKNOWN;
                }
                if (this.StereoBond == null)
                {
                    return StereoParityEnum.EITHER;
                }
                // neighbours and points are parallel lists: entry k of each belongs to the same
                // bond, and the sort below keeps them paired.
                ArrayList neighbours = new ArrayList();
                ArrayList points = new ArrayList(4);
                // count starts as the bond count and grows by one when an implied fourth point is
                // added.
                int count = this.Bonds.Count;
                for (int i = 0; i < count; i++)
                {
                    Bond bond = (Bond) this.Bonds[i];
                    Atom otherAtom = bond.GetOtherAtom(this);
                    neighbours.Add(otherAtom);
                    // Object units are converted to angstroms and y is negated, so the handedness
                    // matches molfile orientation and not screen orientation.
                    Point3d point = new Point3d(otherAtom.Xyz.x * SkcWriter.ANGSTROMS_PER_OBJECT_UNIT, -otherAtom.Xyz.y * SkcWriter.ANGSTROMS_PER_OBJECT_UNIT, otherAtom.Xyz.z * SkcWriter.ANGSTROMS_PER_OBJECT_UNIT);
                    // Only the wedge that starts at this atom lifts its far end out of the plane:
                    // +1 for UP and -1 for DOWN. All other neighbours keep their scaled z.
                    if (bond == this.StereoBond)
                    {
                        // Example: a wedge to a neighbour at scaled (1, 0, 0) makes its point (1,
                        // 0, 1) for UP or (1, 0, -1) for DOWN.
                        if (bond.Stereo == Bond.StereoBondTypeEnum.UP)
                        {
                            point.z = 1.0;
                        }
                        else if (bond.Stereo == Bond.StereoBondTypeEnum.DOWN)
                        {
                            point.z = -1.0;
                        }
                    }
                    points.Add(point);
                }
                Molecule molecule = this.Molecule;
                if (molecule == null)
                {
                    return StereoParityEnum.UNKNOWN;
                }
                // Neighbours missing from this list get IndexOf -1 and sort first.
                ArrayList atoms = molecule.GetChildrenOfType(OTYPE);
                // This bubble sort orders neighbours by their index in the molecule's atom list.
                // points must be swapped in step, or the parity would be computed for the wrong
                // order.
                for (int pass = 0; pass < count - 1; pass++)
                {
                    bool swapped = false;
                    for (int j = 1; j < count - pass; j++)
                    {
                        Atom previous = (Atom) neighbours[j - 1];
                        Atom current = (Atom) neighbours[j];
                        if (atoms.IndexOf(previous) > atoms.IndexOf(current))
                        {
                            neighbours[j] = previous;
                            neighbours[j - 1] = current;
                            object temp = points[j];
                            points[j] = points[j - 1];
                            points[j - 1] = temp;
                            swapped = true;
                        }
                    }
                    if (!swapped)
                    {
                        break;
                    }
                }
                // Fewer than three neighbours cannot define a handedness.
                if (points.Count < 3)
                {
                    return StereoParityEnum.UNKNOWN;
                }
                // The fourth point is 4 * centre - sum, so the four points average to the centre.
                // Example: a flat drawing centred at the origin with the wedge end at z = 1 puts
                // the implied point at z = -1, on the other side of the plane.
                if (points.Count == 3)
                {
                    Point3d sum = new Point3d(0.0, 0.0, 0.0);
                    for (int k = 0; k < count; k++)
                    {
                        sum.Add((Point3d) points[k]);
                    }
                    // The centre is scaled the same way as the neighbours, so the implied point
                    // lies in the same coordinate space.
                    Point3d implicitPoint = new Point3d(this.Xyz.x * SkcWriter.ANGSTROMS_PER_OBJECT_UNIT, -this.Xyz.y * SkcWriter.ANGSTROMS_PER_OBJECT_UNIT, this.Xyz.z * SkcWriter.ANGSTROMS_PER_OBJECT_UNIT);
                    implicitPoint.Scale(4.0);
                    implicitPoint.Subtract(sum);
                    points.Add(implicitPoint);
                    count++;
                }
                // A copy is needed because points[0] itself is zeroed inside the loop.
                Point3d origin = new Point3d((Point3d) points[0]);
                // Only the first four points take part in the product, so with more than four
                // neighbours the extra ones are ignored.
                for (int m = 0; m < count; m++)
                {
                    ((Point3d) points[m]).Subtract(origin);
                }
                // Example: after the shift, p1 = (1,0,0), p2 = (0,1,0) and p3 = (0,0,1) give a
                // cross product of (0,0,1) and a dot of 1, so ODD; swapping p1 and p2 flips the
                // sign and gives EVEN.
                Point3d cross = ((Point3d) points[1]).Cross((Point3d) points[2]);
                double dot = cross.Dot((Point3d) points[3]);
                // A zero product means the points are coplanar, which falls through to UNKNOWN.
                if (dot > 0.0)
                {
                    return StereoParityEnum.ODD;
                }
                if (dot < 0.0)
                {
                    return StereoParityEnum.EVEN;
                }
                return StereoParityEnum.UNKNOWN;
            }
        }

        /// <summary>
        /// A transition metal is an atom in table rows 3..5, columns 2..11, or rows 0..1, columns
        /// 2..16. Type 0x116 and the alias "M" also count.
        /// </summary>
        public bool IsTransitionMetal()
        {
            int type = this.Type;
            // Row and column come from the parent molecule's periodic table for the atom's type.
            int row = ParentMoleculePTable.InstanceAtomTypeCalcRowNum(type);
            int col = ParentMoleculePTable.InstanceAtomTypeCalcColNum(type);
            if ((((row >= 3) && (row <= 5)) && ((col >= 2) && (col <= 11))) || (((row == 0) || (row == 1)) && ((col >= 2) && (col <= 0x10))))
            {
                return true;
            }
            // Example: an atom of any type whose alias is "M" returns true here.
            if ((type != 0x116) && (this.Alias != "M"))
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// Zero or NaN angles do nothing, so no empty undo events are recorded.
        /// </summary>
        public override void Rotate(CALSARIX.Draw.Utils.Point3d centerOfRotation, double theta)
        {
            if ((theta != 0.0) && !double.IsNaN(theta))
            {
                // The stored point is rotated in place around the centre. The atom is aged, an
                // undo step is recorded with a new Point3d built from the centre and the angle,
                // and dependent objects are aged so they redraw.
                this.Xyz.RotateAround(centerOfRotation, theta);
                this.changedXYZ();
                if (Node.UNDOABLE && base.Undoable)
                {
                    undoManager.FireRotateEvent(this, new CALSARIX.Draw.Utils.Point3d(centerOfRotation), theta);
                }
                this.NotifyInterestedObjects();
            }
        }

        /// <summary>
        /// Same guard and sequence as Rotate, using Point3d.RotateX and a RotateX undo event.
        /// </summary>
        public override void RotateX(CALSARIX.Draw.Utils.Point3d centerOfRotation, double theta)
        {
            if ((theta != 0.0) && !double.IsNaN(theta))
            {
                this.Xyz.RotateX(centerOfRotation, theta);
                this.changedXYZ();
                if (Node.UNDOABLE && base.Undoable)
                {
                    undoManager.FireRotateXEvent(this, new CALSARIX.Draw.Utils.Point3d(centerOfRotation), theta);
                }
                this.NotifyInterestedObjects();
            }
        }

        /// <summary>
        /// Same guard and sequence as Rotate, using Point3d.RotateY and a RotateY undo event.
        /// </summary>
        public override void RotateY(CALSARIX.Draw.Utils.Point3d centerOfRotation, double theta)
        {
            if ((theta != 0.0) && !double.IsNaN(theta))
            {
                this.Xyz.RotateY(centerOfRotation, theta);
                this.changedXYZ();
                if (Node.UNDOABLE && base.Undoable)
                {
                    undoManager.FireRotateYEvent(this, new CALSARIX.Draw.Utils.Point3d(centerOfRotation), theta);
                }
                this.NotifyInterestedObjects();
            }
        }

        /// <summary>
        /// Scales about the origin, not about a centre. Unlike Translate and the rotations, no undo
        /// event is fired, and a factor of 1 still ages the atom and notifies its bonds, neighbours
        /// and superatoms.
        /// </summary>
        public override void Scale(double scaleFactor)
        {
            this.Xyz.x *= scaleFactor;
            this.Xyz.y *= scaleFactor;
            this.Xyz.z *= scaleFactor;
            this.changedXYZ();
            this.NotifyInterestedObjects();
        }

        /// <summary>
        /// Moving an atom clears the cached label position of any superatom containing it, drops
        /// the brackets of expanded ones, and ages up bonds and neighbours so they are redrawn.
        /// </summary>
        private void NotifyInterestedObjects()
        {
            // Only SUP sgroups are touched; other sgroup types keep their data positions.
            ArrayList sgroups = this.GetParentsOfType(Sgroup.OTYPE);
            if (sgroups != null)
            {
                foreach (Sgroup group in sgroups)
                {
                    if ("SUP".Equals(group.Type))
                    {
                        group.DataCoord = null;
                        group.AgeUp();
                        if (group.ExpandedFlag)
                        {
                            group.RemoveBracketsInfo();
                        }
                    }
                }
            }
            ArrayList bonds = this.Bonds;
            if (bonds != null)
            {
                foreach (Bond bond in bonds)
                {
                    // Each bond is aged with the default argument and each neighbour with
                    // AgeUp(1), the coordinate-change value.
                    bond.AgeUp();
                    Atom otherAtom = bond.GetOtherAtom(this);
                    if (otherAtom != null)
                    {
                        otherAtom.AgeUp(1);
                    }
                }
            }
        }

        /// <summary>
        /// Resets the memory to "passed", so the next failing ValenceCheckWithMemory call reports
        /// false again.
        /// </summary>
        public void ResetValenceCheck()
        {
            this._lastValenceCheck = true;
        }

        /// <summary>
        /// A label is created only for non-empty text. Clearing the text leaves the existing label
        /// with empty text.
        /// </summary>
        public void SetStereoConfig(string text)
        {
            // text must not be null, since its Length is read before any label check.
            ConfigLabel parent = base.GetParent(ConfigLabel.OTYPE) as ConfigLabel;
            if ((parent == null) && (text.Length > 0))
            {
                // The atom must sit in a molecule for the Molecule cast that follows to give a
                // usable target.
                parent = new ConfigLabel();
                ((Molecule) base.GetParent(Molecule.OTYPE)).AddChild(parent);
                Fragment fragment = base.GetParent(Fragment.OTYPE) as Fragment;
                if (fragment != null)
                {
                    fragment.AddChild(parent);
                }
                // The atom becomes a child of the label; GetStereoConfig and ShowConfiguration
                // find it again through GetParent(ConfigLabel.OTYPE).
                parent.AddChild(this);
            }
            if (parent != null)
            {
                parent.Text = text;
            }
        }

        /// <summary>
        /// Returns an empty string when the atom has no configuration label.
        /// </summary>
        public string GetStereoConfig()
        {
            ConfigLabel parent = base.GetParent(ConfigLabel.OTYPE) as ConfigLabel;
            if (parent != null)
            {
                return parent.Text;
            }
            return "";
        }

        /// <summary>
        /// Moves this atom's stereo label, and with it the group membership, to newCenterAtom. The
        /// new atom is added before this one is removed, so the label holds an atom throughout.
        /// Nothing happens when the atom has no label or the label is in no group.
        /// </summary>
        public void StereoCenterChanged(Atom newCenterAtom)
        {
            ChemText parent = base.GetParent(ChemText.OTYPE) as ChemText;
            if (((parent != null) && ((StereoGroup) parent.GetParent(StereoGroup.OTYPE)) != null))
            {
                parent.AddChild(newCenterAtom);
                parent.RemoveChild(this);
            }
        }

        /// <summary>
        /// Returns false when the atom is over-valent. With autoCorrect it first tries to lower
        /// bond orders until the excess is gone.
        /// </summary>
        public bool ValenceCheck(bool autoCorrect)
        {
            bool valid = true;
            // Element lookups below use type - Charge. Example: a type-7 atom with charge +1 is
            // checked against the valences of type 6.
            int type = this.Type;
            int freevalence = 0;
            // valence is the value PTable.Valence computes for the current bonds, charge and
            // radical. The stored Valence property is only passed in as an input.
            int valence = PTable.Valence(this.Type, this.Charge, this.Radical, this.CurrentBondCount(), this.Valence, ref freevalence);
            // Negative freevalence values are status codes from PTable.Valence. -1 means any
            // valence is accepted. -2 counts as valid. -4 is corrected only when autoCorrect is
            // set. Any other code below -1 fails.
            if (freevalence < -1)
            {
                // Example: freevalence -4 with autoCorrect falls through to the correction below;
                // -4 without autoCorrect returns false; -2 returns true either way.
                if (!autoCorrect || (freevalence != -4))
                {
                    return (freevalence == -2);
                }
            }
            if (freevalence == -1)
            {
                return true;
            }
            // The element is looked up by type minus charge, so the charge must leave at least
            // type 1.
            if ((type - this.Charge) < 1)
            {
                return false;
            }
            // Charged atoms above type 20 in point group 2 are accepted when (type+2) mod 8 falls
            // in 3..7. Example: type 30 gives 32 mod 8 = 0, so it is not accepted here.
            if (((this.Charge != 0) && (type > 20)) && (PTable.AtomCalcPtGroup(this) == 2))
            {
                // Math.Max guards against a negative type. Example: a type of 37 gives 39 mod 8 =
                // 7, which is accepted.
                int remainder = Math.Abs((Math.Max(this.Type, 0) + 2) % 8);
                if ((remainder >= 3) && (remainder <= 7))
                {
                    return true;
                }
            }
            // excess is how far the computed valence exceeds the nearest allowed valence. When it is
            // zero or less, the atom is valid as drawn.
            int excess = ParentMoleculePTable.InstanceLeastOverValence(type - this.Charge, valence);
            // Example: a computed valence of 5 against a nearest allowed valence of 4 gives an
            // excess of 1.
            if (excess > 0)
            {
                AtomicElement element = ParentMoleculePTable.InstanceElementAt(type - this.Charge);
                if (element != null)
                {
                    // valences holds up to four allowed values, ended by 0. If a higher allowed
                    // valence exists beyond the current one, the atom is still legal.
                    int[] valences = element.valences;
                    int i = 0;
                    // Example: valences {2, 4, 6, 0} and valence 4 stop at i = 2, where 6 > 4, so
                    // a higher valence exists and true is returned.
                    while ((i < 4) && (valences[i] != 0) && (valences[i] <= valence))
                    {
                        i++;
                    }
                    if ((i < 4) && (valences[i] != 0))
                    {
                        return true;
                    }
                }
                // Without autoCorrect an over-valent atom fails here, and no bond is changed.
                if (!autoCorrect)
                {
                    return false;
                }
                ArrayList bonds = this.Bonds;
                if (bonds != null)
                {
                    // The first pass skips single bonds and newly added bonds. It leaves aromatic
                    // bonds alone unless the excess could not be absorbed by the bonds still
                    // ahead. orderLeft tracks the order left in the remaining bonds.
                    int count = bonds.Count;
                    int orderLeft = valence;
                    for (int j = 0; (j < count) && (excess > 0); j++)
                    {
                        Bond bond = (Bond) bonds[j];
                        Bond.BondTypeEnum order = bond.Order;
                        orderLeft -= (int) order;
                        // Example: excess 1 with count 3, at j = 0 with orderLeft 2 after
                        // subtracting the first bond, gives 1 > 2 - 2, so even an aromatic first
                        // bond is demoted.
                        if ((order != Bond.BondTypeEnum.SINGLE) && ((!bond.Prop_Aromatic || (excess > (orderLeft - ((count - j) - 1)))) && !bond.Newly_Added))
                        {
                            // Demotes by the excess but never below SINGLE. Example: a TRIPLE with
                            // excess 1 becomes DOUBLE; with excess 2 or more it becomes SINGLE.
                            Bond.BondTypeEnum newOrder = (excess >= (((int) order) - 1)) ? Bond.BondTypeEnum.SINGLE : ((Bond.BondTypeEnum) Enum.ToObject(typeof(Bond.BondTypeEnum), ((int) order) - excess));
                            bond.Order = newOrder;
                            // excess falls by the order actually removed. Example: a DOUBLE with
                            // excess 1 becomes SINGLE, and excess drops to 0, which ends the loop.
                            excess -= ((int) order) - ((int) newOrder);
                        }
                    }
                    // The second pass also demotes aromatic bonds when excess remains after the
                    // first pass.
                    if (excess > 0)
                    {
                        for (int k = 0; (k < count) && (excess > 0); k++)
                        {
                            Bond b = (Bond) bonds[k];
                            Bond.BondTypeEnum order = b.Order;
                            orderLeft -= (int) order;
                            if ((order != Bond.BondTypeEnum.SINGLE) && !b.Newly_Added)
                            {
                                Bond.BondTypeEnum newOrder = (excess >= (((int) order) - 1)) ? Bond.BondTypeEnum.SINGLE : ((Bond.BondTypeEnum) Enum.ToObject(typeof(Bond.BondTypeEnum), ((int) order) - excess));
                                b.Order = newOrder;
                                excess -= ((int) order) - ((int) newOrder);
                            }
                        }
                    }
                }
                // Bonds that were already demoted stay demoted even when false is returned.
                if (excess > 0)
                {
                    valid = false;
                    return valid;
                }
                return true;
            }
            return valid;
        }

        /// <summary>
        /// Normalised sum over all neighbours, with no axis filter.
        /// </summary>
        public CALSARIX.Draw.Utils.Point3d VectorSumOfBonds()
        {
            return this.VectorSumOfBonds(true, false);
        }

        /// <summary>
        /// The sum of unit vectors pointing from each neighbour towards this atom, which points
        /// away from the existing bonds. A neighbour inside a contracted superatom is taken at the
        /// group's label position. horizontalOnly keeps only neighbours that are axis-aligned with
        /// this atom.
        /// </summary>
        public CALSARIX.Draw.Utils.Point3d VectorSumOfBonds(bool normalise, bool horizontalOnly)
        {
            CALSARIX.Draw.Utils.Point3d ret = new CALSARIX.Draw.Utils.Point3d();
            ArrayList bonds = this.Bonds;
            if (bonds != null)
            {
                foreach (Bond bond in bonds)
                {
                    Atom otherAtom = bond.GetOtherAtom(this);
                    if (otherAtom == null)
                    {
                        continue;
                    }
                    Point3d xyz = otherAtom.Xyz;
                    Sgroup contractedSuperParent = otherAtom.GetContractedSuperParent();
                    if (contractedSuperParent != null)
                    {
                        // The label position of the contracted superatom is used instead of the
                        // hidden atom's own position.
                        xyz = contractedSuperParent.DataCoord;
                    }
                    if (horizontalOnly)
                    {
                        // Example: a neighbour straight above or beside the atom is kept; one at
                        // 45 degrees is skipped.
                        if ((Math.Abs((double) (xyz.y - this.Xyz.y)) < CALSARIX.Draw.Utils.Point3d.ZERO_INTERVAL) || (Math.Abs((double) (xyz.x - this.Xyz.x)) < CALSARIX.Draw.Utils.Point3d.ZERO_INTERVAL))
                        {
                            CALSARIX.Draw.Utils.Point3d p = CALSARIX.Draw.Utils.Point3d.UnitVector(xyz, this.Xyz);
                            ret.Add(p);
                        }
                        continue;
                    }
                    CALSARIX.Draw.Utils.Point3d d2 = CALSARIX.Draw.Utils.Point3d.UnitVector(xyz, this.Xyz);
                    ret.Add(d2);
                }
            }
            // Example: neighbours at offsets (-1, 0) and (0, -1) give unit vectors (1, 0) and (0,
            // 1), a sum of (1, 1) before normalising.
            if (normalise)
            {
                ret.Normalise();
            }
            return ret;
        }

        /// <summary>
        /// Here horizontalOnly keeps the bonds that are not axis-aligned, and those vectors point
        /// towards the neighbours.
        /// </summary>
        public CALSARIX.Draw.Utils.Point3d VectorSumOfBonds1(bool normalise, bool horizontalOnly)
        {
            CALSARIX.Draw.Utils.Point3d ret = new CALSARIX.Draw.Utils.Point3d();
            ArrayList bonds = this.Bonds;
            if (bonds != null)
            {
                int count = bonds.Count;
                for (int i = 0; i < count; i++)
                {
                    Atom otherAtom = ((Bond) bonds[i]).GetOtherAtom(this);
                    if (otherAtom != null)
                    {
                        if (horizontalOnly)
                        {
                            if ((Math.Abs((double) (otherAtom.Xyz.y - this.Xyz.y)) > CALSARIX.Draw.Utils.Point3d.ZERO_INTERVAL) || (Math.Abs((double) (otherAtom.Xyz.x - this.Xyz.x)) > CALSARIX.Draw.Utils.Point3d.ZERO_INTERVAL))
                            {
                                CALSARIX.Draw.Utils.Point3d p = CALSARIX.Draw.Utils.Point3d.UnitVector(this.Xyz, otherAtom.Xyz);
                                ret.Add(p);
                            }
                        }
                        else
                        {
                            // Without horizontalOnly this matches VectorSumOfBonds, except that a
                            // neighbour inside a contracted superatom keeps its own position.
                            CALSARIX.Draw.Utils.Point3d d2 = CALSARIX.Draw.Utils.Point3d.UnitVector(otherAtom.Xyz, this.Xyz);
                            ret.Add(d2);
                        }
                    }
                }
            }
            if (normalise)
            {
                ret.Normalise();
            }
            return ret;
        }

        /// <summary>
        /// Starts from all four sides and removes each side occupied by a bond. What remains are
        /// the free sides for lone pairs.
        /// </summary>
        public List<string> GetLonePairDirection()
        {
            // Sides are removed by comparing raw x and y with each neighbour; z is ignored.
            this.loneDirections = new List<string> { 
                RIGHT, LEFT, TOP, BOTTOM
             };
            ArrayList bonds = this.Bonds;
            if (bonds != null)
            {
                int count = bonds.Count;
                for (int i = 0; i < count; i++)
                {
                    Atom otherAtom = ((Bond) bonds[i]).GetOtherAtom(this);
                    if (otherAtom != null)
                    {
                        if (this.Xyz.x < otherAtom.Xyz.x)
                        {
                            // Example: with a single bond to a neighbour at larger x, that
                            // neighbour removes RIGHT at smaller y, TOP at larger y, and RIGHT at
                            // equal y.
                            if ((this.Xyz.y > otherAtom.Xyz.y) && (count != 1))
                            {
                                this.loneDirections.Remove(BOTTOM);
                            }
                            else if ((this.Xyz.y < otherAtom.Xyz.y) && (count != 2))
                            {
                                this.loneDirections.Remove(TOP);
                            }
                            else
                            {
                                this.loneDirections.Remove(RIGHT);
                            }
                        }
                        else if (this.Xyz.x > otherAtom.Xyz.x)
                        {
                            // Any neighbour at smaller x removes LEFT, whatever its y.
                            this.loneDirections.Remove(LEFT);
                        }
                        else if (this.Xyz.x == otherAtom.Xyz.x)
                        {
                            if (this.Xyz.y > otherAtom.Xyz.y)
                            {
                                this.loneDirections.Remove(TOP);
                            }
                            else if (this.Xyz.y < otherAtom.Xyz.y)
                            {
                                // A neighbour at the same x and larger y removes BOTTOM, or RIGHT
                                // once BOTTOM is already gone.
                                if (this.loneDirections.Contains(BOTTOM))
                                {
                                    this.loneDirections.Remove(BOTTOM);
                                }
                                else
                                {
                                    this.loneDirections.Remove(RIGHT);
                                }
                            }
                        }
                    }
                }
            }
            // The returned list is the loneDirections field itself.
            return this.loneDirections;
        }

        /// <summary>
        /// The preferred length for a new bond. Lengths within 1% of each other are grouped. The
        /// most common group wins when one repeats; otherwise the longest length is used. Example:
        /// 1.0, 1.0 and 1.5 give 1.0; 1.0 and 1.2 give 1.2.
        /// </summary>
        internal double SproutBondLength
        {
            get
            {
                // An atom with no bonds gives 0, so callers supply their own default length.
                if (this.BondCount == 0)
                {
                    return 0.0;
                }
                if (this.BondCount == 1)
                {
                    return ((Bond) this.Bonds[0]).Length();
                }
                double length;
                try
                {
                    int maxCount = 0;
                    double mostCommon = 0.0;
                    double longest = 0.0;
                    Dictionary<double, int> counts = new Dictionary<double, int>();
                    foreach (Bond bond in this.Bonds)
                    {
                        double bondLength = bond.Length();
                        if (bondLength > longest)
                        {
                            longest = bondLength;
                        }
                        bool found = false;
                        // A length joins a group when it lies strictly within 1% of the group's
                        // first length, not of its average. Example: with a group keyed at 1.0,
                        // 1.005 joins it and 1.015 starts a new group.
                        foreach (double key in counts.Keys)
                        {
                            if ((bondLength > 0.99 * key) && (bondLength < 1.01 * key))
                            {
                                int count = counts[key] + 1;
                                counts[key] = count;
                                if (count > maxCount)
                                {
                                    maxCount = count;
                                    mostCommon = key;
                                }
                                found = true;
                                break;
                            }
                        }
                        if (!found)
                        {
                            counts.Add(bondLength, 1);
                            // Until some group reaches two members, mostCommon is the first length
                            // seen; it is only used once maxCount exceeds 1.
                            if (maxCount == 0)
                            {
                                mostCommon = bondLength;
                                maxCount = 1;
                            }
                        }
                    }
                    // Example: 1.0, 1.5 and 1.5 give 1.5; 1.0, 1.2 and 1.4 give the longest, 1.4.
                    length = (maxCount > 1) ? mostCommon : longest;
                }
                catch
                {
                    // If the grouping throws, the first bond's length is used.
                    length = ((Bond) this.Bonds[0]).Length();
                }
                return length;
            }
        }

        /// <summary>
        /// Places a template atom bondLength away from this atom, opposite its bonds. The direction
        /// is snapped to a multiple of 90 degrees, where GetSensibleSproutPosition snaps to 15.
        /// </summary>
        internal CALSARIX.Draw.Utils.Point3d GetSproutPositionForSCSRTemplateSave(Bond.BondTypeEnum bondOrder, double bondLength)
        {
            CALSARIX.Draw.Utils.Point3d position = this.VectorSumOfBonds();
            position.SnapToAngle(DrawUtil.DegreesToRadians(90.0));
            position.Scale(bondLength);
            position.Add(this.Xyz);
            return position;
        }

        /// <summary>
        /// Position for a new bond. With no bonds, the bond goes out at -30 degrees. With one bond,
        /// it goes 120 degrees from that bond (180 when a triple bond is involved), on the side
        /// away from the next atom, which gives a zigzag. With two bonds, it goes opposite their
        /// vector sum. With more bonds, it goes into a free angle.
        /// </summary>
        public CALSARIX.Draw.Utils.Point3d GetSensibleSproutPosition(Bond.BondTypeEnum bondOrder, double bondLength)
        {
            int bondCount = this.BondCount;
            CALSARIX.Draw.Utils.Point3d position = null;
            if (bondCount == 0)
            {
                // Example: at the origin with bondLength 1 the new point is (0.866, -0.5).
                position = new CALSARIX.Draw.Utils.Point3d(this.Xyz);
                position.x += bondLength * Math.Cos(DrawUtil.DegreesToRadians(-30.0));
                position.y += bondLength * Math.Sin(DrawUtil.DegreesToRadians(-30.0));
            }
            else if ((bondCount == 1) && (this.GetBond(0).GetOtherAtom(this) != null))
            {
                // The other 120-degree candidate from the previous call is returned once, so a
                // second sprout goes to the other side.
                if (this.nextSensibleSproutPosition != null)
                {
                    // The saved position is returned without looking at bondOrder or bondLength,
                    // so a second call with a different length gets the position computed for the
                    // first call.
                    CALSARIX.Draw.Utils.Point3d next = this.nextSensibleSproutPosition;
                    this.nextSensibleSproutPosition = null;
                    return next;
                }
                Bond bond = this.GetBond(0);
                Atom otherAtom = bond.GetOtherAtom(this);
                double cos;
                double sin;
                // A triple bond, new or existing, turns the angle to 180 degrees so the chain
                // stays straight.
                if ((bondOrder == Bond.BondTypeEnum.TRIPLE) || (bond.Order == Bond.BondTypeEnum.TRIPLE))
                {
                    cos = Math.Cos(Math.PI);
                    sin = Math.Sin(Math.PI);
                }
                else
                {
                    cos = Math.Cos(Math.PI * 2.0 / 3.0);
                    sin = Math.Sin(Math.PI * 2.0 / 3.0);
                }
                CALSARIX.Draw.Utils.Point3d first = new CALSARIX.Draw.Utils.Point3d(otherAtom.Xyz);
                first.Subtract(this.Xyz);
                CALSARIX.Draw.Utils.Point3d second = new CALSARIX.Draw.Utils.Point3d(first);
                double dx = first.x;
                double dy = first.y;
                // first and second are the bond vector turned by +angle and -angle.
                first.x = (dx * cos) - (dy * sin);
                first.y = (dx * sin) + (dy * cos);
                second.x = (dx * cos) + (dy * sin);
                second.y = (dy * cos) - (dx * sin);
                first.ScaleTo(bondLength);
                second.ScaleTo(bondLength);
                first.Add(this.Xyz);
                second.Add(this.Xyz);
                Atom farAtom = null;
                // farAtom is the next atom along the chain, found only when the neighbour has
                // exactly two bonds.
                if (otherAtom.BondCount == 2)
                {
                    farAtom = otherAtom.GetBond(0).GetOtherAtom(otherAtom);
                    if (farAtom == this)
                    {
                        farAtom = otherAtom.GetBond(1).GetOtherAtom(otherAtom);
                    }
                }
                // Without a far atom, the +angle candidate is returned and the -angle one is
                // saved.
                if (farAtom == null)
                {
                    this.nextSensibleSproutPosition = second;
                    position = first;
                }
                else if (farAtom.Xyz.Distancesq(first) < farAtom.Xyz.Distancesq(second))
                {
                    // The candidate nearer the far atom is saved and the farther one returned, so
                    // two sprouts in a row cover both sides.
                    this.nextSensibleSproutPosition = first;
                    position = second;
                }
                else
                {
                    this.nextSensibleSproutPosition = second;
                    position = first;
                }
            }
            else if ((bondCount == 2) && (this.GetBond(0).GetOtherAtom(this) != null))
            {
                // Example: neighbours at offsets (1, 0) and (0, 1) give a normalised sum of about
                // (-0.707, -0.707), pointing away from both.
                position = this.VectorSumOfBonds();
                // Snapping to 15 degrees keeps new bonds on the usual drawing angles.
                position.SnapToAngle(DrawUtil.DegreesToRadians(15.0));
                position.Scale(bondLength);
                position.Add(this.Xyz);
            }
            else
            {
                // A normal of z=1 gives signed angles in 0..360 measured from the first neighbour.
                CALSARIX.Draw.Utils.Point3d normal = new CALSARIX.Draw.Utils.Point3d(this.Xyz.x, this.Xyz.y, 1.0);
                Atom firstAtom = null;
                bool has90 = false;
                bool has120 = false;
                bool has240 = false;
                bool has180 = false;
                double angle = 120.0;
                double[] angles = new double[bondCount];
                // Angles are measured from the first neighbour, which gets 0.
                for (int i = 0; i < bondCount; i++)
                {
                    Atom neighbour = this.GetBond(i).GetOtherAtom(this);
                    if (neighbour == null)
                    {
                        continue;
                    }
                    if (i == 0)
                    {
                        firstAtom = neighbour;
                        angles[i] = 0.0;
                        continue;
                    }
                    angle = this.Xyz.Angle(firstAtom.Xyz, neighbour.Xyz, normal);
                    // Insertion into angles keeps it sorted as angles are added, which the
                    // largest-gap search depends on.
                    for (int j = 0; j <= i; j++)
                    {
                        if (j == i)
                        {
                            angles[j] = angle;
                        }
                        else if (angle < angles[j])
                        {
                            for (int k = i; k > j; k--)
                            {
                                angles[k] = angles[k - 1];
                            }
                            angles[j] = angle;
                            break;
                        }
                    }
                    // Each neighbour sets at most one of has90, has120 and has240, and the 180
                    // test is separate. The tolerance is 15 degrees either side.
                    if (Math.Abs(angle - 90.0) < 15.0)
                    {
                        has90 = true;
                    }
                    else if (Math.Abs(angle - 120.0) < 15.0)
                    {
                        has120 = true;
                    }
                    else if (Math.Abs(angle - 240.0) < 15.0)
                    {
                        has240 = true;
                    }
                    if (Math.Abs(angle - 180.0) < 15.0)
                    {
                        has180 = true;
                    }
                }
                // Preferred in order: straight across from a 90-degree neighbour, then 120, then
                // 240, then 90 for an attachment point. Failing all of these, the middle of the
                // widest gap between neighbours is used.
                if (has90 && !has180)
                {
                    // Example: neighbours at 0, 90 and 225 degrees set has90 but not has180, so
                    // the new bond goes at 180.
                    angle = 180.0;
                }
                else if (!has90 && !has120)
                {
                    angle = 120.0;
                }
                else if (!has90 && !has240)
                {
                    angle = 240.0;
                }
                else if (!has90 && (this.RgroupAttachmentPoint != 0))
                {
                    angle = 90.0;
                }
                else
                {
                    // Example: neighbours at 0, 130 and 250 with no attachment point reach this
                    // search. The gaps are 130, 120 and 110 (250 round to 360), so the bond goes
                    // at 65.
                    double largestGap = 0.0;
                    for (int i = 0; i < bondCount; i++)
                    {
                        double start = angles[i];
                        // The wrap-around gap from the last angle back to the first is included by
                        // adding 360.
                        double end = angles[(i + 1) % bondCount];
                        if (end < start)
                        {
                            end += 360.0;
                        }
                        double gap = end - start;
                        if (gap > largestGap)
                        {
                            largestGap = gap;
                            angle = (end + start) / 2.0;
                        }
                    }
                }
                // A throwaway atom reuses Rotate to turn a bond-length vector along the first
                // neighbour by the chosen angle.
                Atom probe = new Atom(this.ObjectPTableHolder);
                // The probe is never added to a molecule; only its final coordinates are used.
                probe.Xyz.Set(firstAtom.Xyz);
                probe.Xyz.Subtract(this.Xyz);
                probe.Xyz.ScaleTo(bondLength);
                probe.Xyz.Add(this.Xyz);
                probe.Rotate(this.Xyz, angle * Math.PI / 180.0);
                position = new CALSARIX.Draw.Utils.Point3d(probe.Xyz);
            }
            return position;
        }

        public override void CopyProperties(CALSARIX.Draw.Nodes.Node newObj)
        {
            // Copies from newObj into this atom: AttachmentPoint first, then the base properties.
            // A non-Atom argument copies nothing at all, not even the base properties.
            Atom atom = newObj as Atom;
            if (atom != null)
            {
                this.AttachmentPoint = atom.AttachmentPoint;
                base.CopyProperties(newObj);
            }
        }

        /// <summary>
        /// Data children are destroyed first. Atoms of a multi-end group (type 0x103) are aged up
        /// so they redraw, and R-group definitions left without an atom are removed.
        /// </summary>
        public override void Destroy()
        {
            // Tag children are destroyed back to front before the atom itself goes.
            ArrayList tags = this.GetChildrenOfType(TagData.OTYPE);
            if (tags != null)
            {
                for (int i = tags.Count - 1; i >= 0; i--)
                {
                    TagData data = (TagData) tags[i];
                    if (data != null)
                    {
                        data.Destroy();
                    }
                }
            }
            if ((((this.Type == (int) ELEMENTS.STAR) && this.MultiEndAtom) && (this.Atoms != null)) && (this.Atoms.Count > 0))
            {
                foreach (Atom atom in this.Atoms)
                {
                    atom.AgeUp();
                }
            }
            this.RemoveRelatedSgroup();
            // The labels are read and removed before the definition check, so this atom no longer
            // counts as carrying them.
            ArrayList vectorProperty = this.GetArrayListProperty(RGROUP_LABELLOCATION);
            if (vectorProperty != null)
            {
                this.RemoveProperty(RGROUP_LABELLOCATION);
                this.CheckRgroupDefinition(vectorProperty);
            }
            // base.Destroy runs last, so the lookups above still see the atom's parents.
            base.Destroy();
        }

        /// <summary>
        /// A ring atom is removed when its last member goes. A plain ring atom is also removed when
        /// it loses a child that was not replaced.
        /// </summary>
        public override bool LostWillToLiveAfterLosingChild(CALSARIX.Draw.Nodes.Node lostChild)
        {
            if (this.Ring_Atom)
            {
                if (this.MultiEndAtom)
                {
                    if (this.AtomCount < 1)
                    {
                        return true;
                    }
                }
                else
                {
                    ChemObject chemObject = lostChild as ChemObject;
                    if ((chemObject == null) || !chemObject.Replaced)
                    {
                        return true;
                    }
                }
            }
            // Atoms that are not ring atoms, and ring atoms that pass the checks above, defer to
            // the base rule.
            return base.LostWillToLiveAfterLosingChild(lostChild);
        }

        /// <summary>
        /// Deletes an R-group definition once no atom carries that label.
        /// </summary>
        private void CheckRgroupDefinition(ArrayList rgroupVector)
        {
            if (rgroupVector != null)
            {
                Molecule parent = (Molecule) base.GetParent(Molecule.OTYPE);
                if (parent != null)
                {
                    for (int i = 0; i < rgroupVector.Count; i++)
                    {
                        // Entries are boxed ints, as stored by AddItemToVectorProperty in the NAME
                        // branch of SetPropertyWithoutContractionCheck.
                        int labelNum = (int) rgroupVector[i];
                        if (((parent != null) && parent.IsRgroupDefined(labelNum)) && !parent.IsRgroupAtomDefined(labelNum))
                        {
                            Rgroup.DeleteRgroupDef(parent.GetRgroup(labelNum));
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Markush ring bonds on a transition metal become inorganic. Inorganic bonds between two
        /// non-metals go back to Markush and trigger a full redraw.
        /// </summary>
        private void UpdateInorganicBond()
        {
            bool isMetal = this.IsTransitionMetal();
            ArrayList bonds = this.Bonds;
            if (bonds != null)
            {
                for (int i = 0, count = bonds.Count; i < count; i++)
                {
                    Bond bond = (Bond) bonds[i];
                    Bond.RingBondTypeEnum ringBondType = bond.Ring_Bond_Type;
                    if (ringBondType == Bond.RingBondTypeEnum.MARKUSH)
                    {
                        if (isMetal)
                        {
                            bond.Ring_Bond_Type = Bond.RingBondTypeEnum.INORGANIC;
                            Atom otherAtom = bond.GetOtherAtom(this);
                            if ((otherAtom != null) && otherAtom.Ring_Atom)
                            {
                                // A ring atom at the other end is aged so it redraws with the new
                                // bond type.
                                otherAtom.AgeUp();
                            }
                        }
                    }
                    else if ((ringBondType == Bond.RingBondTypeEnum.INORGANIC) && !isMetal && !bond.GetOtherAtom(this).IsTransitionMetal())
                    {
                        bond.Ring_Bond_Type = Bond.RingBondTypeEnum.MARKUSH;
                        Molecule parent = (Molecule) base.GetParent(Molecule.OTYPE);
                        if (parent != null)
                        {
                            // Turning a bond back to MARKUSH asks for a redraw of the whole
                            // molecule, while the opposite change only ages the neighbour.
                            parent.redrawAll = true;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// XYZ is served from Xyz, so callers, the copy constructor included, get the computed
        /// position of a contracted Cys residue instead of _xyz.
        /// </summary>
        public override object GetProperty(CALSARIX.Draw.Nodes.NodeProperty propertyName)
        {
            if (propertyName == XYZ)
            {
                return this.Xyz;
            }
            return base.GetProperty(propertyName);
        }

        /// <summary>
        /// Removes the bond from the list Bonds returns; an atom without bonds is left as is.
        /// </summary>
        public void RemoveBond(Bond b)
        {
            ArrayList bonds = this.Bonds;
            if (bonds != null)
            {
                bonds.Remove(b);
            }
        }

        /// <summary>
        /// Destroys each DAT sgroup among the atom's parents whose field description equals
        /// fieldName, walking the list backwards.
        /// </summary>
        public void RemoveDataLabel(string fieldName)
        {
            ArrayList parentsOfType = this.GetParentsOfType(Sgroup.OTYPE);
            if (parentsOfType != null)
            {
                for (int i = parentsOfType.Count - 1; i >= 0; i--)
                {
                    Sgroup group = (Sgroup) parentsOfType[i];
                    if (group.Type.Equals("DAT") && (group.FieldDescription == fieldName))
                    {
                        group.Destroy();
                    }
                }
            }
        }

        /// <summary>
        /// The field description is compared with ==, so case matters.
        /// </summary>
        public bool HasDataLabel(string fieldName)
        {
            ArrayList parentsOfType = this.GetParentsOfType(Sgroup.OTYPE);
            if (parentsOfType != null)
            {
                for (int i = parentsOfType.Count - 1; i >= 0; i--)
                {
                    Sgroup group = (Sgroup) parentsOfType[i];
                    if (group.Type.Equals("DAT") && (group.FieldDescription == fieldName))
                    {
                        return true;
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// Both the data text and the field description must match.
        /// </summary>
        public bool HasDataLabel(string dataText, string fieldName)
        {
            ArrayList parentsOfType = this.GetParentsOfType(Sgroup.OTYPE);
            if (parentsOfType != null)
            {
                for (int i = parentsOfType.Count - 1; i >= 0; i--)
                {
                    Sgroup group = (Sgroup) parentsOfType[i];
                    if (group.Type.Equals("DAT") && (group.DataText == dataText) && (group.FieldDescription == fieldName))
                    {
                        return true;
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// First DAT parent whose field description is exactly "SMMX:seqid" in a case-sensitive
        /// compare, or null.
        /// </summary>
        public Sgroup GetSeqIDDataSgroup()
        {
            ArrayList parentsOfType = this.GetParentsOfType(Sgroup.OTYPE);
            if (parentsOfType != null)
            {
                foreach (Sgroup group in parentsOfType)
                {
                    if ((group.Type == "DAT") && (string.Compare(group.FieldDescription, "SMMX:seqid", false) == 0))
                    {
                        return group;
                    }
                }
            }
            return null;
        }

        /// <summary>
        /// First DAT parent flagged as mutation data, or null.
        /// </summary>
        public Sgroup GetMutationDataSgroup()
        {
            ArrayList parentsOfType = this.GetParentsOfType(Sgroup.OTYPE);
            if (parentsOfType != null)
            {
                foreach (Sgroup group in parentsOfType)
                {
                    if ((group.Type == "DAT") && group.IsMutationData)
                    {
                        return group;
                    }
                }
            }
            return null;
        }

        /// <summary>
        /// True when any sgroup parent has type "MUL".
        /// </summary>
        public bool HasMultGroupParent()
        {
            ArrayList parentsOfType = this.GetParentsOfType(Sgroup.OTYPE);
            if (parentsOfType != null)
            {
                foreach (Sgroup group in parentsOfType)
                {
                    if ("MUL".Equals(group.Type))
                    {
                        return true;
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// True when the atom has a LINKNODE sgroup parent and also sits in some InsideSgroup.
        /// </summary>
        public bool HasLinknodeParent()
        {
            ArrayList parentsOfType = this.GetParentsOfType(Sgroup.OTYPE);
            if (parentsOfType != null)
            {
                foreach (Sgroup group in parentsOfType)
                {
                    if ("LINKNODE".Equals(group.Type) && (base.GetParent(InsideSgroup.OTYPE) != null))
                    {
                        return true;
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// True when some bracket-type sgroup containing this atom does not contain atom.
        /// </summary>
        public bool HasBracketSgroupParentWithoutGivenAtom(Atom atom)
        {
            ArrayList parentsOfType = this.GetParentsOfType(Sgroup.OTYPE);
            if (parentsOfType != null)
            {
                foreach (Sgroup group in parentsOfType)
                {
                    if (group.IsBracketSgroupType() && !group.HasChild(atom))
                    {
                        return true;
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// Destroys the label only when its group is ABS, and only when force is set or the label
        /// is not explicit; labels in other groups stay.
        /// </summary>
        public void RemoveFromAbsStereoGroup(bool force)
        {
            ChemText parent = base.GetParent(ChemText.OTYPE) as ChemText;
            if (((parent != null) && (force || !parent.Explicit)) && (((StereoGroup) parent.GetParent(StereoGroup.OTYPE)) != null))
            {
                StereoGroup group = (StereoGroup) parent.GetParent(StereoGroup.OTYPE);
                if ((group != null) && (group.Type == StereoGroup.StereoGroupType.Absolute))
                {
                    parent.Destroy();
                }
            }
        }

        /// <summary>
        /// Detaches instead of destroying: the label leaves its group and the atom leaves the
        /// label, whatever the Explicit flag. The label object survives without the atom.
        /// </summary>
        public void RemoveFromStereogroup()
        {
            ChemText parent = base.GetParent(ChemText.OTYPE) as ChemText;
            if (parent != null)
            {
                StereoGroup group = (StereoGroup) parent.GetParent(StereoGroup.OTYPE);
                if (group != null)
                {
                    group.RemoveChild(parent);
                    parent.RemoveChild(this);
                }
            }
        }

        /// <summary>
        /// Destroys the label object itself, in any group type, when force is set or the label is
        /// not explicit.
        /// </summary>
        public void RemoveFromStereoGroup(bool force)
        {
            ChemText parent = base.GetParent(ChemText.OTYPE) as ChemText;
            if (((parent != null) && (force || !parent.Explicit)) && (((StereoGroup) parent.GetParent(StereoGroup.OTYPE)) != null))
            {
                parent.Destroy();
            }
        }

        public void RemoveRelatedSgroup()
        {
            ArrayList parentsOfType = this.GetParentsOfType(Sgroup.OTYPE);
            if (parentsOfType != null)
            {
                for (int i = parentsOfType.Count - 1; i >= 0; i--)
                {
                    Sgroup group = (Sgroup) parentsOfType[0];
                    if (group == null)
                    {
                        break;
                    }
                    string sgroupType = group.GetStringProperty(Sgroup.TYPE);
                    if (sgroupType.Equals("DAT"))
                    {
                        ArrayList childAtoms = group.GetChildrenOfType(OTYPE);
                        ArrayList childBonds = group.GetChildrenOfType(Bond.OTYPE);
                        if (((childAtoms == null) || (childAtoms.Count == 0)) && ((childBonds == null) || (childBonds.Count == 0)))
                        {
                            group.Destroy();
                        }
                    }
                }
            }
            // The link node is found through the atom's InsideSgroup or OutsideSgroup. The outside
            // lookup runs second, so it wins when both exist.
            Sgroup parent = null;
            InsideSgroup inside = (InsideSgroup) base.GetParent(InsideSgroup.OTYPE);
            if (inside != null)
            {
                parent = (Sgroup) inside.GetParent(Sgroup.OTYPE);
            }
            OutsideSgroup outside = (OutsideSgroup) base.GetParent(OutsideSgroup.OTYPE);
            if (outside != null)
            {
                parent = (Sgroup) outside.GetParent(Sgroup.OTYPE);
            }
            // A link node is destroyed together with both of its parts, the outside part first.
            if ((parent != null) && parent.GetStringProperty(Sgroup.TYPE).Equals("LINKNODE"))
            {
                OutsideSgroup child = (OutsideSgroup) parent.GetChild(OutsideSgroup.OTYPE);
                if (child != null)
                {
                    child.Destroy();
                }
                InsideSgroup insideChild = (InsideSgroup) parent.GetChild(InsideSgroup.OTYPE);
                if (insideChild != null)
                {
                    insideChild.Destroy();
                }
                parent.Destroy();
            }
        }

        /// <summary>
        /// LINKNODE destroys the link node reached through the atom's InsideSgroup, together with
        /// that part and the atom's OutsideSgroup. DAT and SUP make the atom leave each matching
        /// sgroup, and an sgroup then left with no atoms or bonds is destroyed. Any other type does
        /// nothing.
        /// </summary>
        public void RemoveRelatedSgroup(string sgroupType)
        {
            if (sgroupType.Equals("LINKNODE"))
            {
                InsideSgroup parent = (InsideSgroup) base.GetParent(InsideSgroup.OTYPE);
                if (parent != null)
                {
                    Sgroup linkNode = (Sgroup) parent.GetParent(Sgroup.OTYPE);
                    if ((linkNode != null) && linkNode.GetStringProperty(Sgroup.TYPE).Equals("LINKNODE"))
                    {
                        OutsideSgroup outside = (OutsideSgroup) base.GetParent(OutsideSgroup.OTYPE);
                        if (outside != null)
                        {
                            outside.Destroy();
                        }
                        parent.Destroy();
                        linkNode.Destroy();
                    }
                }
            }
            else
            {
                ArrayList parentsOfType = this.GetParentsOfType(Sgroup.OTYPE);
                if (parentsOfType != null)
                {
                    // Matching sgroups are visited from the end of the parent list.
                    for (int i = parentsOfType.Count - 1; i >= 0; i--)
                    {
                        Sgroup sgroup = (Sgroup) parentsOfType[i];
                        if (sgroup.GetStringProperty(Sgroup.TYPE).Equals(sgroupType))
                        {
                            if (sgroupType.Equals("DAT") || sgroupType.Equals("SUP"))
                            {
                                sgroup.RemoveChild(this);
                                ArrayList childAtoms = sgroup.GetChildrenOfType(OTYPE);
                                ArrayList childBonds = sgroup.GetChildrenOfType(Bond.OTYPE);
                                if (((childAtoms == null) || (childAtoms.Count == 0)) && ((childBonds == null) || (childBonds.Count == 0)))
                                {
                                    sgroup.Destroy();
                                }
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Acts only for a defined multi-end atom. It colours every other atom in its markush-set
        /// DAT sgroups with c, then ages the other multi-end atoms in its fragment so they redraw.
        /// </summary>
        internal void SetColorToAtomsOfMultiEndAtomGroup(Color c)
        {
            if (this.MultiEndAtomDefined)
            {
                ArrayList parentsOfType = this.GetParentsOfType(Sgroup.OTYPE);
                if (parentsOfType != null)
                {
                    foreach (Sgroup group in parentsOfType)
                    {
                        if (group.Type == "DAT" && group.FieldDescription.Equals("SMMX:CALSARIX_MARKUSH_SET"))
                        {
                            foreach (Atom atom in group.GetChildrenOfType(OTYPE))
                            {
                                if (atom != this)
                                {
                                    atom.PenColor = c;
                                }
                            }
                        }
                    }
                }
                if ((base.GetParent(Fragment.OTYPE) as Fragment) != null)
                {
                    foreach (Atom atom in ((Fragment)base.GetParent(Fragment.OTYPE)).GetChildrenOfType(OTYPE))
                    {
                        if ((atom != this) && atom.MultiEndAtom)
                        {
                            atom.AgeUp();
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Every change ages the atom up. For content properties (not coordinates or display
        /// styling), the change is ignored when the atom sits in a contracted abbreviation (unless
        /// forced) or is a named, defined multi-end atom. Otherwise the sgroup is marked changed.
        /// </summary>
        public override void SetProperty(CALSARIX.Draw.Nodes.NodeProperty propertyName, object propertyValue)
        {
            this.AgeUp();
            // The excluded keys cover coordinates, styling, R-group attachment and multi-end
            // flags. Writing them does not set sgroupchanged and skips both early returns.
            if ((propertyName != Node.PROP_PROPERTIES_CHANGED) && (propertyName != XYZ) && (propertyName != RGROUPATTACHMENTPOINT) && (propertyName != PEN_COLOR) && (propertyName != FILL_COLOR) && (propertyName != PEN_WIDTH) && (propertyName != COLOR) && (propertyName != FONT_NAME) && (propertyName != BOLD) && (propertyName != SIZE) && (propertyName != ITALIC) && (propertyName != UNDERLINE) && (propertyName != SHOWCONFIG) && (propertyName != ZLAYER) && (propertyName != MULTIEND_ATOM) && (propertyName != MULTIEND_DEFINED))
            {
                // An early return stores nothing, although the atom has already been aged.
                if (Sgroup.ObjectInContractedAbbrev(this, (this.Molecule != null) ? this.Molecule.DisplaySinCys : false) && !this.ForcePropertyChange)
                {
                    return;
                }
                // Transient keys and RING_ATOM still pass for a named, defined multi-end atom.
                if (this.MultiEndAtom && this.MultiEndAtomDefined && (this.Name != string.Empty) && !propertyName.IsTransient && (propertyName != RING_ATOM))
                {
                    return;
                }
                // sgroupchanged is only raised here, not cleared.
                this.sgroupchanged = true;
            }
            this.SetPropertyWithoutContractionCheck(propertyName, propertyValue);
        }

        /// <summary>
        /// Writes without the contraction and multi-end guards, and without the AgeUp call that
        /// SetProperty makes first. XYZ, NAME and ALIAS get extra handling; every other key goes
        /// straight to the base.
        /// </summary>
        public void SetPropertyWithoutContractionCheck(CALSARIX.Draw.Nodes.NodeProperty propertyName, object propertyValue)
        {
            if (propertyName == XYZ)
            {
                if (propertyValue is string)
                {
                    // Text values, such as a saved property, are parsed with Point3d.FromString.
                    propertyValue = Point3d.FromString((string) propertyValue);
                }
                // The given object is stored, not copied, and the Xyz setter ages the atom with
                // AgeUp(1).
                this.Xyz = (CALSARIX.Draw.Utils.Point3d)propertyValue;
            }
            else if (propertyName == NAME)
            {
                string name = (string) propertyValue;
                char ch = ' ';
                if ((name != null) && (name.Length > 0))
                {
                    ch = name[0];
                }
                // A name such as "[C,N]" or "NOT [C,N]" becomes an atom list. Duplicates are
                // dropped, the name is set to "L", and the NOT form sets the list logic flag.
                if (((ch == '[') && name.Contains(",")) || ((char.ToUpper(ch) == 'N') && (string.Compare(name, 0, "NOT", 0, 3, true) == 0)))
                {
                    ArrayList list = null;
                    bool notList = false;
                    if (ch == '[')
                    {
                        // Example: "[C,N]" becomes "C,N".
                        name = name.Substring(1, (name.Length - 1) - 1);
                    }
                    else
                    {
                        notList = true;
                        int bracket = name.IndexOf("[");
                        // Example: "NOT [C,N]" keeps the text after "[" up to the last character,
                        // "C,N".
                        name = name.Substring(bracket + 1, (name.Length - 1) - (bracket + 1));
                    }
                    // Example: "NOT []" gives an empty list; "[]" has no comma and is stored as an
                    // ordinary name.
                    if (string.IsNullOrEmpty(name))
                    {
                        list = new ArrayList();
                    }
                    else
                    {
                        string[] strArray = name.Split(new char[] { ',' });
                        if (strArray.Length != 0)
                        {
                            list = new ArrayList();
                            // Example: "[C,N,C]" gives the list C, N.
                            foreach (string symbol in strArray)
                            {
                                if (!list.Contains(symbol))
                                {
                                    list.Add(symbol);
                                }
                            }
                        }
                    }
                    if (list != null)
                    {
                        this.AtomNameList = list;
                        this.AtomListLogic = notList;
                        // base.SetProperty stores "L" directly, so the NAME handling does not run
                        // again.
                        base.SetProperty(NAME, "L");
                        if (notList)
                        {
                            this.Type = 0x10f;
                        }
                        this.Type = 270;
                    }
                }
                else
                {
                    base.SetProperty(NAME, (string)propertyValue);
                    // D and T carry their own mass, so any separate isotope is dropped.
                    if (this.Name == "D" || this.Name == "T")
                    {
                        this.RemoveProperty(ISOTOPE);
                    }
                    // The type comes from the full given text, not from the name after any
                    // trimming.
                    int type = ParentMoleculePTable.InstanceGetAtomTypeFromSymbol((string) propertyValue);
                    this.Type = type;
                    this.UpdateInorganicBond();
                }
                // The labels are captured before they change, so that R-group definitions left
                // without an atom can be deleted afterwards.
                ArrayList rgroupVector = this.GetArrayListProperty(RGROUP_LABELLOCATION);
                // In the list branch name holds the bracket contents, not "L". Example: "R12" adds
                // label 12 when the atom has none, and "Cl" removes all labels. Renaming R1 to R2
                // keeps label 1, because a label is only added when none exist.
                if (!name.StartsWith("R"))
                {
                    this.RemoveProperty(RGROUP_LABELLOCATION);
                }
                else
                {
                    string s = name.Substring(1);
                    if ((this.GetArrayListProperty(RGROUP_LABELLOCATION) == null) && int.TryParse(s, out int result))
                    {
                        this.AddItemToVectorProperty(RGROUP_LABELLOCATION, result);
                    }
                }
                this.CheckRgroupDefinition(rgroupVector);
                // The new element may gain or lose stereo-centre status, so group membership is
                // checked again.
                this.CheckStereoStatus();
                // Renaming to anything other than H or O removes the leaving group this atom
                // belonged to.
                if ((this.Type != 1) && (this.Type != (int) ELEMENTS.OXYGEN))
                {
                    Sgroup leavingGroup;
                    if ((leavingGroup = this.GetLeavingSgroupParent()) != null)
                    {
                        leavingGroup.ExpandedFlag = true;
                        leavingGroup.Destroy();
                    }
                }
                // If this atom is the leaving atom of an attachment point, the sequence of the
                // attachment atom is marked changed.
                AttachmentPointSgroup parent = base.GetParent(AttachmentPointSgroup.OTYPE) as AttachmentPointSgroup;
                if ((parent != null) && (parent.LeavingAtom == this))
                {
                    Atom attachmentAtom = parent.AttachmentAtom;
                    if ((attachmentAtom != null) && (attachmentAtom.GetSequenceParent() != null))
                    {
                        attachmentAtom.GetSequenceParent().sgroupchanged = true;
                    }
                }
            }
            else if (propertyName == ALIAS)
            {
                // An alias of "M" can turn the atom into a metal, so ring-bond types are
                // rechecked.
                base.SetProperty(propertyName, propertyValue);
                this.UpdateInorganicBond();
            }
            else
            {
                // Other keys go straight to the base with no extra side effects here.
                base.SetProperty(propertyName, propertyValue);
            }
        }

        /// <summary>
        /// When a bond is removed, this atom leaves its abbreviation's attachment group as long as
        /// more than two atoms remain. Its stereo label goes with it when the atom is no longer a
        /// stereo centre.
        /// </summary>
        public override void RemoveParent(CALSARIX.Draw.Nodes.Node estrangedParent)
        {
            // The base removal runs first, so the checks below see the atom without that parent.
            base.RemoveParent(estrangedParent);
            Bond bond = estrangedParent as Bond;
            if (bond != null)
            {
                Sgroup abbrevSgroup = this.GetAbbrevSgroupParent();
                ArrayList bondSgroups = bond.GetAbbrevSgroupParents();
                if ((abbrevSgroup != null) && (bondSgroups != null))
                {
                    foreach (Sgroup group in bondSgroups)
                    {
                        if (group == abbrevSgroup)
                        {
                            AttachmentPointSgroup attachment = group.GetAttachmentPointSgroup(this);
                            if ((attachment != null) && (attachment.Atoms != null) && (attachment.AtomCount > 2))
                            {
                                // The attachment group keeps at least two atoms; with exactly two,
                                // this atom stays listed.
                                attachment.Atoms.Remove(this);
                            }
                        }
                    }
                }
                if ((base.GetParent(ChemText.OTYPE) != null) && !this.IsStereoCenter())
                {
                    // If the atom can no longer be a stereo centre and the lost bond was a wedge,
                    // the label is destroyed outright.
                    if (!this.IsPossibleStereoCenter() && bond.IsStereoBond())
                    {
                        base.GetParent(ChemText.OTYPE).Destroy();
                    }
                    else
                    {
                        // Otherwise only a non-explicit label in an ABS group is removed.
                        this.RemoveFromAbsStereoGroup(false);
                    }
                }
            }
            Sgroup sgroup = estrangedParent as Sgroup;
            // Losing an SUP group, or a DAT group for residue order or atom configuration, does
            // not count as an sgroup change.
            if (!this.sgroupchanged && (sgroup != null) && !sgroup.Type.Equals("SUP"))
            {
                // DAT groups for residue attachment order or atom configuration, like SUP groups,
                // leave sgroupchanged as it is.
                if (sgroup.Type.Equals("DAT"))
                {
                    string fieldDescription = sgroup.GetStringProperty(Sgroup.FIELDDESCRIPTION);
                    if ((fieldDescription == null) || (!fieldDescription.Equals("CALSARIX_RESIDUE_ATTACHMENT_ORDER") && !fieldDescription.Equals("SDRAW_ATOM_CONFIG")))
                    {
                        this.sgroupchanged = true;
                    }
                }
                else
                {
                    this.sgroupchanged = true;
                }
            }
            // A leaving atom that loses a bond marks the attachment atom's sequence as changed, as
            // renaming does.
            if (!this.sgroupchanged && (bond != null) && (this.GetLeavingSgroupParent() != null))
            {
                AttachmentPointSgroup parent = base.GetParent(AttachmentPointSgroup.OTYPE) as AttachmentPointSgroup;
                if ((parent != null) && (parent.LeavingAtom == this))
                {
                    Atom attachmentAtom = parent.AttachmentAtom;
                    if ((attachmentAtom != null) && (attachmentAtom.GetSequenceParent() != null))
                    {
                        attachmentAtom.GetSequenceParent().sgroupchanged = true;
                    }
                }
            }
            // Leaving a stereo label redraws the atom and resets the position of its configuration
            // label.
            if (estrangedParent is ChemText)
            {
                this.AgeUp();
                ConfigLabel label = base.GetParent(ConfigLabel.OTYPE) as ConfigLabel;
                if (label != null)
                {
                    label.ResetPosition = true;
                }
            }
        }

        public override void AddParent(CALSARIX.Draw.Nodes.Node newParent)
        {
            base.AddParent(newParent);
            Sgroup sgroup = newParent as Sgroup;
            // Joining an sgroup marks a change only while the atom belongs to a sequence, and not
            // for SUP groups or the residue attachment-order data.
            if (!this.sgroupchanged && (sgroup != null) && (this.GetSequenceParent() != null) && !sgroup.Type.Equals("SUP") && (sgroup.FieldDescription != "CALSARIX_RESIDUE_ATTACHMENT_ORDER"))
            {
                this.sgroupchanged = true;
            }
            if (newParent is ChemText)
            {
                this.AgeUp();
            }
            // A new bond changes SensibleAttachmentDirection for an attachment-point atom, so the
            // atom is aged to redraw.
            if ((newParent is Bond) && (this.RgroupAttachmentPoint != 0))
            {
                this.AgeUp();
            }
            if (!this.sgroupchanged && (newParent is Bond) && (this.GetLeavingSgroupParent() != null))
            {
                AttachmentPointSgroup parent = base.GetParent(AttachmentPointSgroup.OTYPE) as AttachmentPointSgroup;
                if ((parent != null) && (parent.LeavingAtom == this))
                {
                    Atom attachmentAtom = parent.AttachmentAtom;
                    if ((attachmentAtom != null) && (attachmentAtom.GetSequenceParent() != null))
                    {
                        attachmentAtom.GetSequenceParent().sgroupchanged = true;
                    }
                }
            }
        }

        /// <summary>
        /// Aging up also ages every bond and makes the molecule perceive stereo again, because both
        /// depend on atom data.
        /// </summary>
        public override void AgeUp(int which)
        {
            // When CanSkipAgeUp says so, the atom, its bonds and the molecule are all left
            // untouched.
            if (this.CanSkipAgeUp(which))
            {
                return;
            }
            base.AgeUp(which);
            if (this.BondCount > 0)
            {
                foreach (Bond bond in this.Bonds)
                {
                    // Bonds get the same which value as the atom.
                    bond.AgeUp(which);
                }
            }
            if (this.Molecule != null)
            {
                this.Molecule.MustPerceiveStereo = true;
            }
        }

        /// <summary>
        /// Id followed by Name with no separator, for example "5C" for carbon with Id 5.
        /// </summary>
        public override string ToString()
        {
            return (string.Empty + this.Id + this.Name);
        }

        public override void Translate(double xtrans, double ytrans)
        {
            // A 2D shift leaves z unchanged.
            this.Translate(xtrans, ytrans, 0.0);
        }

        /// <summary>
        /// OriginalCoords are kept in angstroms with y flipped, so a shift is scaled and y is
        /// negated to match.
        /// </summary>
        public override void Translate(double xtrans, double ytrans, double ztrans)
        {
            // _xyz is moved directly, bypassing the Xyz setter, and changedXYZ ages the atom once.
            // A zero shift still ages the atom and records an undo event, unlike the rotations.
            this._xyz.x += xtrans;
            this._xyz.y += ytrans;
            this._xyz.z += ztrans;
            if (this.OriginalCoords != null)
            {
                // Example: a shift of (1, 1, 0) adds (k, -k, 0) to the original coordinates, with
                // k = ANGSTROMS_PER_OBJECT_UNIT.
                this.OriginalCoords.x += xtrans * SkcWriter.ANGSTROMS_PER_OBJECT_UNIT;
                this.OriginalCoords.y += -ytrans * SkcWriter.ANGSTROMS_PER_OBJECT_UNIT;
                this.OriginalCoords.z += ztrans * SkcWriter.ANGSTROMS_PER_OBJECT_UNIT;
            }
            this.changedXYZ();
            if (Node.UNDOABLE && base.Undoable)
            {
                undoManager.FireTranslationEvent(this, xtrans, ytrans, ztrans);
            }
            this.NotifyInterestedObjects();
        }

        /// <summary>
        /// The shift is measured from Xyz, which for a contracted Cys residue is the computed
        /// position, so _xyz ends at pt only when Xyz equals _xyz.
        /// </summary>
        public void TranslateTo(CALSARIX.Draw.Utils.Point3d pt)
        {
            this.Translate(pt.x - this.Xyz.x, pt.y - this.Xyz.y, pt.z - this.Xyz.z);
        }

        /// <summary>
        /// A failure is reported only on the first failing check after a pass. Repeated failures
        /// return true until a check passes again or ResetValenceCheck is called. Example: the
        /// sequence fail, fail, pass, fail is reported as false, true, true, false.
        /// </summary>
        public bool ValenceCheckWithMemory(bool autoCorrect)
        {
            bool result = true;
            bool valid = this.ValenceCheck(autoCorrect);
            if (valid || this._lastValenceCheck)
            {
                result = valid;
            }
            // The memory is updated on every call, pass or fail.
            this._lastValenceCheck = valid;
            return result;
        }

        /// <summary>
        /// Writes the atom record in the sketch format. Values are offset or coded as that format
        /// expects.
        /// </summary>
        public override void Write(SkcWriter w, ArrayList al)
        {
            // molecule may be null, and the display defaults below then come from the atom alone.
            Molecule molecule = (Molecule) base.GetParent(Molecule.OTYPE);
            w.WriteObjectProperty(SkcWriter.SkObjectsType.atom);
            // The generic object properties are written before any atom-specific ones.
            base.Write(w, al);
            w.WriteObjectFontProperty(this);
            // AdditionalXyz is reset before writing, so a Cys offset does not carry past a save;
            // the setter also ages the atom.
            this.AdditionalXyz = new Point3d();
            // The stored _xyz is written, not the computed Xyz.
            Point3d coords = this._xyz;
            // A type-272 atom is placed at its sgroup's data position.
            if ((this.Type == 272) && (this.Sgroup != null))
            {
                coords = this.Sgroup.DataCoord;
            }
            float x = SkcWriter.objx2skx(coords.x);
            float y = SkcWriter.objy2sky(coords.y);
            w.WritePropertyList(SkcWriter.SkPropertiesType.Atom_coords, new object[] { x, y });
            // The z record is written only for a nonzero z.
            if (coords.z != 0.0)
            {
                w.WriteFloatProperty(SkcWriter.SkPropertiesType.Atom_zcoord, SkcWriter.objz2skz(coords.z));
            }
            if (this.OriginalCoords != null)
            {
                Point3d originalCoords = this.OriginalCoords;
                w.Write3FloatProperty(SkcWriter.SkPropertiesType.Atom_Orig_coords, (float) originalCoords.x, (float) originalCoords.y, (float) originalCoords.z);
            }
            if (this.Number != 0)
            {
                w.WriteWordProperty(SkcWriter.SkPropertiesType.Atom_number, (short) this.Number);
            }
            // List atoms write type 271 for NOT and 270 otherwise. In binary mode, the raw record
            // is tag 24, then length 3+2n, then n, then n types. Example: 2 names give length 7.
            if (this.AtomNameList != null)
            {
                ArrayList atomNameList = this.AtomNameList;
                // Convert.ToByte throws an OverflowException for more than 255 names.
                byte count = Convert.ToByte(atomNameList.Count);
                string label = this.AtomListLabel;
                if (this.AtomListLogic)
                {
                    w.WriteWordProperty(SkcWriter.SkPropertiesType.Atom_type, 271);
                }
                else
                {
                    w.WriteWordProperty(SkcWriter.SkPropertiesType.Atom_type, 270);
                }
                // WriterMode 0 writes the list record straight to the underlying BinaryWriter; any
                // other mode writes the types as text in Atom_list.
                if (w.WriterMode == 0)
                {
                    BinaryWriter writer = (BinaryWriter) w.writer;
                    writer.Write((byte) 24);
                    writer.Write((short) (3 + 2 * count));
                    writer.Write(count);
                    for (byte i = 0; i < count; i++)
                    {
                        short atomType = Convert.ToInt16(ParentMoleculePTable.InstanceGetAtomTypeFromSymbol((string) atomNameList[i]));
                        writer.Write(atomType);
                    }
                }
                else
                {
                    StringBuilder builder = new StringBuilder();
                    for (byte i = 0; i < count; i++)
                    {
                        // Each type is followed by a space, the last one included.
                        builder.AppendFormat("{0} ", ParentMoleculePTable.InstanceGetAtomTypeFromSymbol((string) atomNameList[i]));
                    }
                    w.WriteStringProperty(SkcWriter.SkPropertiesType.Atom_list, builder.ToString(), false);
                }
                // The symbol record holds the bracketed label from AtomListLabel.
                w.WriteStringProperty(SkcWriter.SkPropertiesType.Atom_symbol, label, true);
            }
            else if (this.Rgroup_LabelLocation != null)
            {
                // R-group atoms write type 275, the label count and each label as one array.
                // Example: labels 1 and 3 write 275, 2, 1, 3.
                ArrayList typeValues = new ArrayList();
                typeValues.Add((short) 275);
                typeValues.Add((short) this.Rgroup_LabelLocation.Count);
                for (int i = 0, count = this.Rgroup_LabelLocation.Count; i < count; i++)
                {
                    typeValues.Add((short) DrawUtil.GetIntFromArrayList(this.Rgroup_LabelLocation, i));
                }
                w.WritePropertyArray(SkcWriter.SkPropertiesType.Atom_type, typeValues.ToArray());
            }
            else
            {
                // Carbon (type 6) omits the type record, and type 272 omits the symbol.
                if (this.Type != 6)
                {
                    w.WriteWordProperty(SkcWriter.SkPropertiesType.Atom_type, (short) this.Type);
                }
                if (this.Type != 272)
                {
                    w.WriteStringProperty(SkcWriter.SkPropertiesType.Atom_symbol, this.Name, true);
                }
            }
            if ((this.Alias != null) && (this.Alias.Length > 0))
            {
                w.WriteStringProperty(SkcWriter.SkPropertiesType.Atom_alias, this.Alias, true);
            }
            if (this.Charge != 0)
            {
                // Charge is stored offset by 16. Example: -1 is written as 15.
                w.WriteByteProperty(SkcWriter.SkPropertiesType.Atom_chg, (byte) (16 + this.Charge));
            }
            // Only radical codes 1 to 3 are written.
            if ((this.Radical > 0) && (this.Radical < 4))
            {
                w.WriteByteProperty(SkcWriter.SkPropertiesType.Atom_rad, (byte) this.Radical);
            }
            // Lone-pair style and count are written only when positive.
            if (this.LonePairStyle > 0)
            {
                w.WriteByteProperty(SkcWriter.SkPropertiesType.Atom_LonePairStyle, (byte) this.LonePairStyle);
            }
            if (this.LonePairs > 0)
            {
                w.WriteByteProperty(SkcWriter.SkPropertiesType.Atom_LonePairs, (byte) this.LonePairs);
            }
            if (this.Isotope != 0)
            {
                // Isotope is stored offset by 19. Explicit or NIM markers are written as 0.
                int isotope = ((this.Isotope == ISOTOPE_EXPLICIT) || (this.Isotope == ISOTOPE_NIM)) ? -19 : this.Isotope;
                w.WriteByteProperty(SkcWriter.SkPropertiesType.Atom_msdif, (byte) (19 + isotope));
            }
            // A user valence of 0 means none and is not written.
            if (this.Valence != 0)
            {
                w.WriteByteProperty(SkcWriter.SkPropertiesType.Atom_valence, (byte) this.Valence);
            }
            if (this.RingBondCount != 0)
            {
                // Ring bond and substitution counts are stored offset by 3.
                w.WriteByteProperty(SkcWriter.SkPropertiesType.Atom_rbcount, (byte) (this.RingBondCount + 3));
            }
            if (this.SubstitutionCount != 0)
            {
                w.WriteByteProperty(SkcWriter.SkPropertiesType.Atom_substcount, (byte) (this.SubstitutionCount + 3));
            }
            // HydrogenCount -1 means explicitly no hydrogens and is written as a bare flag.
            if (this.HydrogenCount == -1)
            {
                w.WriteProperty(SkcWriter.SkPropertiesType.Atom_h0bit);
            }
            if (this.Unsaturated)
            {
                w.WriteProperty(SkcWriter.SkPropertiesType.Atom_unsat);
            }
            if ((this.Value != null) && (this.Value.Length > 0))
            {
                w.WriteStringProperty(SkcWriter.SkPropertiesType.Atom_value, this.Value, true);
            }
            // Each display flag comes from the atom when set, or from the molecule default
            // otherwise. The bits are 4 hide valence, 8 hide value, 2 show number, 32 show carbon.
            bool hideValence = (this.Dont_DisplayValence || (molecule == null)) ? this.Dont_DisplayValence : !molecule.AtomValenceDisplay;
            // Example: the atom's flag off with molecule AtomValenceDisplay false gives
            // hideValence true; the atom's flag on gives true whatever the molecule says.
            bool showCarbon = (this.Cexplicit || (molecule == null)) ? this.Cexplicit : molecule.CarbonLabelDisplay;
            if (hideValence || this.Dont_DisplayValue || this.DisplayNumber || showCarbon)
            {
                byte flags = 0;
                if (hideValence)
                {
                    flags |= 4;
                }
                if (this.Dont_DisplayValue)
                {
                    flags |= 8;
                }
                if (this.DisplayNumber)
                {
                    flags |= 2;
                }
                if (showCarbon)
                {
                    flags |= 32;
                }
                // Example: hidden valence with a shown number gives 4 | 2 = 6.
                w.WriteWordProperty(SkcWriter.SkPropertiesType.Atom_displflags, flags);
            }
            // OFF (-1) is not written; other positions are written as their enum value.
            if (this.HPosition != HPositionEnum.OFF)
            {
                w.WriteByteProperty(SkcWriter.SkPropertiesType.Atom_hpos, Convert.ToByte((int) this.HPosition));
            }
            if (this.RgroupAttachmentPoint != 0)
            {
                w.WriteByteProperty(SkcWriter.SkPropertiesType.Atom_rgroupAtch, (byte) this.RgroupAttachmentPoint);
            }
            if (this.Npos != 0)
            {
                w.WriteByteProperty(SkcWriter.SkPropertiesType.Atom_npos, this.Npos);
            }
            if (this.FixedPosition)
            {
                w.WriteByteProperty(SkcWriter.SkPropertiesType.Atom_fixed, 1);
            }
            if (this.ExactChangeFlag)
            {
                w.WriteProperty(SkcWriter.SkPropertiesType.Atom_exact_change);
            }
            if (this.InversionRetentionFlag != 0)
            {
                w.WriteByteProperty(SkcWriter.SkPropertiesType.Atom_rxn_stereo, (byte) this.InversionRetentionFlag);
            }
            if (this.TemplateAttchment)
            {
                w.WriteProperty(SkcWriter.SkPropertiesType.Atom_tplatchpt);
            }
            if (this.AtomAtomMappingNumber != 0)
            {
                w.WriteWordProperty(SkcWriter.SkPropertiesType.Atom_aamap_num, (short) this.AtomAtomMappingNumber);
            }
            if (this.DisplayHydrogens != HDisplayEnum.NONE)
            {
                w.WriteByteProperty(SkcWriter.SkPropertiesType.Atom_hshow, Convert.ToByte((int) this.DisplayHydrogens));
            }
            else if (molecule != null)
            {
                // When the atom has no hydrogen display of its own, the molecule mode is written
                // per atom.
                switch (molecule.HydrogenDisplayMode)
                {
                    // All writes 3, the value of HDisplayEnum.ALL.
                    case Renderer.Preferences.HydrogenDisplayMode.All:
                        w.WriteByteProperty(SkcWriter.SkPropertiesType.Atom_hshow, 3);
                        break;

                    case Renderer.Preferences.HydrogenDisplayMode.Hetero:
                        // Hetero writes 1 only for atoms that are neither carbon nor hydrogen.
                        if ((this.Type != 6) && (this.Type != 1))
                        {
                            w.WriteByteProperty(SkcWriter.SkPropertiesType.Atom_hshow, 1);
                        }
                        break;

                    case Renderer.Preferences.HydrogenDisplayMode.Terminal:
                        // Terminal writes 2 for atoms with exactly one bond.
                        if (this.BondCount == 1)
                        {
                            w.WriteByteProperty(SkcWriter.SkPropertiesType.Atom_hshow, 2);
                        }
                        break;

                    case Renderer.Preferences.HydrogenDisplayMode.HeteroOrTerminal:
                        // HeteroOrTerminal writes 2 for heteroatoms or terminal atoms, the same
                        // code as Terminal.
                        if (((this.Type != 6) && (this.Type != 1)) || (this.BondCount == 1))
                        {
                            w.WriteByteProperty(SkcWriter.SkPropertiesType.Atom_hshow, 2);
                        }
                        break;

                    case Renderer.Preferences.HydrogenDisplayMode.Off:
                        // Off writes 0 for every atom.
                        w.WriteByteProperty(SkcWriter.SkPropertiesType.Atom_hshow, 0);
                        break;
                }
            }
            if (this.HasProperty(MARGINWIDTH))
            {
                w.WriteWordProperty(SkcWriter.SkPropertiesType.Atom_margin_width, this.MarginWidth);
            }
            else if ((molecule != null) && (molecule.TextBorder > 0.0))
            {
                // A molecule text border is converted to margin units by *720/3. Example: 0.5
                // gives 120.
                w.WriteWordProperty(SkcWriter.SkPropertiesType.Atom_margin_width, (short) (molecule.TextBorder * 720.0 / 3.0));
            }
            // Converted with Convert.ToInt16, which throws for values outside the short range.
            int attachmentLength = this.AttachmentLength;
            if (attachmentLength != 0)
            {
                w.WriteWordProperty(SkcWriter.SkPropertiesType.Atom_AttachLen, Convert.ToInt16(attachmentLength));
            }
            if (this.HasProperty(DOTWIDTH))
            {
                w.WriteWordProperty(SkcWriter.SkPropertiesType.Atom_DotWidth, this.DotWidth);
            }
            if (this.HasProperty(NUM_SIZE))
            {
                w.WriteByteProperty(SkcWriter.SkPropertiesType.Atom_NumSize, (byte) this.NumSize);
            }
            if (this.CanReverseLabel)
            {
                w.WriteProperty(SkcWriter.SkPropertiesType.Atom_can_reverse);
            }
            // R-group atoms write all their Bond parents instead of Abbrev_atch. The first element
            // is the count as a byte, and each index is the bond's position in al, the write-order
            // list, or -1 for a bond missing from it.
            if ((this.Abbrev_atch != null) || (this.Rgroup_LabelLocation != null))
            {
                if (this.Rgroup_LabelLocation != null)
                {
                    ArrayList parentBonds = this.GetParentsOfType(Bond.OTYPE);
                    if (parentBonds != null)
                    {
                        ArrayList bondIndices = new ArrayList(parentBonds.Count + 1);
                        bondIndices.Add((byte) parentBonds.Count);
                        foreach (Bond bond in parentBonds)
                        {
                            bondIndices.Add((short) al.IndexOf(bond));
                        }
                        w.WritePropertyArray(SkcWriter.SkPropertiesType.Abbrev_atch, bondIndices.ToArray());
                    }
                }
                else
                {
                    ArrayList attachIndices = new ArrayList(this.Abbrev_atch.Count + 1);
                    attachIndices.Add((byte) this.Abbrev_atch.Count);
                    foreach (Bond bond in this.Abbrev_atch)
                    {
                        attachIndices.Add((short) al.IndexOf(bond));
                    }
                    w.WritePropertyArray(SkcWriter.SkPropertiesType.Abbrev_atch, attachIndices.ToArray());
                }
            }
            if ((this.Rgroup_LabelLocation != null) && (this.Rgroup_LabelLocation.Count > 0) && (this.BondCount >= 2))
            {
                Bond secondBond = null;
                Atom firstAtom = null;
                Atom secondAtom = null;
                // The last bond with the second-attachment flag gives the second atom; the last
                // bond without it gives the first atom.
                foreach (Bond bond in this.Bonds)
                {
                    if (bond.Rgroup_Second_Attach_Flag)
                    {
                        secondBond = bond;
                        secondAtom = bond.GetOtherAtom(this);
                    }
                    else
                    {
                        firstAtom = bond.GetOtherAtom(this);
                    }
                }
                if ((secondBond != null) && (firstAtom != null) && (secondAtom != null))
                {
                    // Writes the at-low flag when the first attachment atom comes after the second
                    // in the write order.
                    int first = al.IndexOf(firstAtom) + 1;
                    int second = al.IndexOf(secondAtom) + 1;
                    // Example: a first atom at position 9 and a second at 2 give 10 > 3, so the
                    // at-low flag is written.
                    if ((first >= 0) && (second >= 0) && (first > second))
                    {
                        w.WriteByteProperty(SkcWriter.SkPropertiesType.Atom_rgroupAtLow, 1);
                    }
                }
            }
            if (this.Objects != null)
            {
                // Embedded objects are written as a nested sketch with their own object count.
                w.WriteProperty(SkcWriter.SkPropertiesType.Begsketch);
                w.WriteWordProperty(SkcWriter.SkPropertiesType.Totobjs, (short) this.Objects.Count);
                foreach (ChemGraphicsObject obj in this.Objects)
                {
                    // A failure while writing one embedded object is caught, so the remaining
                    // objects are still written.
                    try
                    {
                        obj.Write(w, this.Objects);
                    }
                    catch
                    {
                    }
                }
                // Stereo labels of embedded atoms are written after all objects, so they can refer
                // to them.
                foreach (ChemGraphicsObject obj in this.Objects)
                {
                    if (obj is Atom)
                    {
                        ChemText text = obj.GetParent(ChemText.OTYPE) as ChemText;
                        if (text != null)
                        {
                            text.Write(w, this.Objects);
                        }
                    }
                }
                w.WriteProperty(SkcWriter.SkPropertiesType.Endsketch);
            }
        }

        /// <summary>
        /// Builds one V2000 atom line. Coordinates are in angstroms with y negated, and each query
        /// field is encoded the way the molfile atom block expects.
        /// </summary>
        public static string WriteCTv2(Atom atom, string lineEnd)
        {
            StringBuilder builder = new StringBuilder();
            atom.AdditionalXyz = new Point3d();
            // Each coordinate takes 10 characters with 4 decimals.
            builder.Append(f10.Form(atom._xyz.x * SkcWriter.ANGSTROMS_PER_OBJECT_UNIT));
            builder.Append(f10.Form(-atom._xyz.y * SkcWriter.ANGSTROMS_PER_OBJECT_UNIT));
            builder.Append(f10.Form(atom._xyz.z * SkcWriter.ANGSTROMS_PER_OBJECT_UNIT));
            builder.Append(" ");
            // A missing name writes three spaces so the columns stay aligned.
            string name = atom.GetStringProperty(NAME);
            if (name != null)
            {
                // R-group atoms are written as "R#", and their labels go in the M  RGP lines.
                if (name.StartsWith("R") && (atom.GetArrayListProperty(RGROUP_LABELLOCATION) != null))
                {
                    name = "R#";
                }
                builder.Append(f3s.Form(name));
            }
            else
            {
                builder.Append("   ");
            }
            int isotope = atom.Isotope;
            // The mass difference column only allows -3..4. Any other value is written as 0, and
            // the exact mass is given by M  ISO instead.
            if ((isotope < -3) || (isotope > 4))
            {
                // Example: isotope 2 is written as 2, while isotope 5 or a marker value of 100 is
                // written as 0.
                isotope = 0;
            }
            builder.Append(f2d.Form(isotope));
            int charge = atom.Charge;
            if (charge != 0)
            {
                // Charge code is 4 - charge. Example: +1 gives 3, -1 gives 5, +3 gives 1, -3 gives
                // 7. Charges outside +/-3 give 0, which leaves them to M  CHG.
                if (((4 - charge) <= 7) && ((4 - charge) >= 1))
                {
                    charge = 4 - charge;
                }
                else
                {
                    charge = 0;
                }
            }
            else if (atom.Radical == 2)
            {
                // An uncharged MONORADICAL writes charge code 4; a charged radical keeps its
                // charge code.
                charge = 4;
            }
            builder.Append(f3d.Form(charge));
            // StereoParity values 0 to 3 are written as they are.
            builder.Append(f3d.Form((int) atom.StereoParity));
            // A hydrogen count of 0 falls back to the query minimum. -1 means explicitly none and
            // is written as 1. Any other n is written as n+1.
            int hydrogenCount = atom.HydrogenCount;
            if (hydrogenCount == 0)
            {
                hydrogenCount = atom.HydrogenCount_Min;
            }
            if (hydrogenCount != 0)
            {
                // Example: HydrogenCount 2 writes 3; HydrogenCount 0 with a query minimum of 1
                // writes 2; both 0 writes 0.
                hydrogenCount = (hydrogenCount == -1) ? 1 : (hydrogenCount + 1);
            }
            builder.Append(f3d.Form(hydrogenCount));
            builder.Append(f3d.Form(atom.StereoCareBox));
            builder.Append(f3d.Form(atom.Valence));
            // The H0 column is set only when hydrogen count code 1 (no hydrogens) was written.
            builder.Append(f3d.Form((hydrogenCount == 1) ? 1 : 0));
            // The reaction fields and mapping number are written as stored, with no range check.
            builder.Append(f3d.Form(atom.ReactionComponentType));
            builder.Append(f3d.Form(atom.ReactionComponentNumber));
            builder.Append(f3d.Form(atom.AtomAtomMappingNumber));
            builder.Append(f3d.Form(atom.InversionRetentionFlag));
            builder.Append(f3d.Form(atom.ExactChangeFlag ? 1 : 0));
            // lineEnd is appended as given, so the caller chooses the line separator.
            builder.Append(lineEnd);
            return builder.ToString();
        }

        /// <summary>
        /// Writes the entries in molfile "M  XXX" lines. Each entry is 8 characters (two %4d
        /// fields), and a line holds at most 8 entries. Example: 10 entries become one line of 8
        /// and one line of 2.
        /// </summary>
        private static void AppendCountedLines(StringBuilder builder, string prefix, int count, string entries, string lineEnd)
        {
            while (count > 0)
            {
                // Exactly 8 entries go through the else branch and make a single line.
                if (count > 8)
                {
                    builder.Append(prefix);
                    builder.Append(f3d.Form(8L));
                    // 8 entries of 8 characters are 64 characters.
                    builder.Append(entries.Substring(0, 64));
                    builder.Append(lineEnd);
                    count -= 8;
                    entries = entries.Substring(64);
                }
                else
                {
                    // The final line's count comes from the leftover text length. count and
                    // entries must describe the same number of 8-character entries.
                    int remaining = entries.Length / 8;
                    // Example: 2 entries left are 16 characters, so remaining is 2.
                    if (remaining > 0)
                    {
                        builder.Append(prefix);
                        builder.Append(f3d.Form(remaining));
                        builder.Append(entries);
                        builder.Append(lineEnd);
                        count -= remaining;
                        entries = string.Empty;
                    }
                }
            }
        }

        /// <summary>
        /// Writes the V2000 properties block for the given atoms. atomNumbers must hold the 1-based
        /// file number of every atom. Alias and value lines come first, one per atom. The counted
        /// CHG/RAD/ISO/RBC/SUB/UNS groups follow, and AAL lines come last.
        /// </summary>
        public static string WritePropertiesBlockV2(ArrayList atoms, Hashtable atomNumbers, string lineEnd)
        {
            StringBuilder builder = new StringBuilder();
            int chargeCount = 0;
            StringBuilder charges = null;
            int radicalCount = 0;
            StringBuilder radicals = null;
            int isotopeCount = 0;
            StringBuilder isotopes = null;
            int substitutionCount = 0;
            StringBuilder substitutions = null;
            int ringBondCount = 0;
            StringBuilder ringBonds = null;
            int unsaturatedCount = 0;
            StringBuilder unsaturated = null;
            for (int i = 0; i < atoms.Count; i++)
            {
                Atom atom = (Atom) atoms[i];
                int number = (int) atomNumbers[atom];
                string alias = atom.GetStringProperty(ALIAS);
                if (!alias.Equals(string.Empty))
                {
                    // An alias takes two lines: "A  " with the atom number, then the alias text on
                    // its own line.
                    builder.Append("A  ");
                    builder.Append(f3d.Form(number));
                    builder.Append(lineEnd);
                    builder.Append(alias);
                    builder.Append(lineEnd);
                }
                string value = atom.GetStringProperty(VALUE);
                if (!value.Equals(string.Empty))
                {
                    // A value takes one line: "V  ", the atom number, a space and the text.
                    builder.Append("V  ");
                    builder.Append(f3d.Form(number));
                    builder.Append(" ");
                    builder.Append(value);
                    builder.Append(lineEnd);
                }
                int charge = atom.Charge;
                if (charge != 0)
                {
                    chargeCount++;
                    if (charges == null)
                    {
                        charges = new StringBuilder();
                    }
                    // Each entry is the atom number then the value, %4d each, which gives the
                    // 8-character entries AppendCountedLines expects.
                    charges.Append(f4d.Form(number));
                    // The charge is written as is, without the 4 - charge coding of the atom line.
                    charges.Append(f4d.Form(charge));
                }
                int radical = atom.Radical;
                if (radical != 0)
                {
                    radicalCount++;
                    if (radicals == null)
                    {
                        radicals = new StringBuilder();
                    }
                    radicals.Append(f4d.Form(number));
                    // Radical value 4 is written as 0 in M  RAD.
                    radicals.Append(f4d.Form((radical == 4) ? 0 : radical));
                }
                int isotope = atom.Isotope;
                // Aliased atoms get no M  ISO entry.
                if ((isotope != 0) && (atom.GetProperty(ALIAS) == null))
                {
                    isotopeCount++;
                    if (isotopes == null)
                    {
                        isotopes = new StringBuilder();
                    }
                    isotopes.Append(f4d.Form(number));
                    string name = atom.GetStringProperty(NAME);
                    // The mass is looked up from the type for NAME, not from Type.
                    int atomType = atom.ParentMoleculePTable.InstanceGetAtomTypeFromSymbol(name);
                    // ISOTOPE_EXPLICIT and ISOTOPE_NIM are markers, not offsets, so they add
                    // nothing to the mass.
                    if ((isotope == ISOTOPE_EXPLICIT) || (isotope == ISOTOPE_NIM))
                    {
                        isotope = 0;
                    }
                    // The absolute mass is the element's table mass plus the stored offset.
                    // Example: offset 1 on a mass-12 element writes 13.
                    int mass = isotope + atom.ParentMoleculePTable.InstanceAtomTypeCalcMass(atomType);
                    isotopes.Append(f4d.Form(mass));
                }
                int ringBond = atom.RingBondCount;
                if (ringBond != 0)
                {
                    ringBondCount++;
                    if (ringBonds == null)
                    {
                        ringBonds = new StringBuilder();
                    }
                    ringBonds.Append(f4d.Form(number));
                    ringBonds.Append(f4d.Form(ringBond));
                }
                int substitution = atom.SubstitutionCount;
                if (substitution != 0)
                {
                    substitutionCount++;
                    if (substitutions == null)
                    {
                        substitutions = new StringBuilder();
                    }
                    substitutions.Append(f4d.Form(number));
                    // The substitution count is capped at 6 in the file.
                    if (substitution > 6)
                    {
                        substitution = 6;
                    }
                    substitutions.Append(f4d.Form(substitution));
                }
                if (atom.Unsaturated)
                {
                    unsaturatedCount++;
                    if (unsaturated == null)
                    {
                        unsaturated = new StringBuilder();
                    }
                    unsaturated.Append(f4d.Form(number));
                    // Each unsaturated atom writes the value 1.
                    unsaturated.Append(f4d.Form(1L));
                }
            }
            if (chargeCount > 0)
            {
                // charges is not null here, because a positive count means at least one entry was
                // appended; the same holds for each group below.
                AppendCountedLines(builder, "M  CHG", chargeCount, charges.ToString(), lineEnd);
            }
            if (radicalCount > 0)
            {
                AppendCountedLines(builder, "M  RAD", radicalCount, radicals.ToString(), lineEnd);
            }
            if (isotopeCount > 0)
            {
                AppendCountedLines(builder, "M  ISO", isotopeCount, isotopes.ToString(), lineEnd);
            }
            if (ringBondCount > 0)
            {
                AppendCountedLines(builder, "M  RBC", ringBondCount, ringBonds.ToString(), lineEnd);
            }
            if (substitutionCount > 0)
            {
                AppendCountedLines(builder, "M  SUB", substitutionCount, substitutions.ToString(), lineEnd);
            }
            if (unsaturatedCount > 0)
            {
                AppendCountedLines(builder, "M  UNS", unsaturatedCount, unsaturated.ToString(), lineEnd);
            }
            for (int i = 0; i < atoms.Count; i++)
            {
                Atom atom = (Atom) atoms[i];
                ArrayList labels = atom.GetArrayListProperty(RGROUP_LABELLOCATION);
                // An AAL line is written only for a two-bond R-group atom whose first attachment
                // atom has the higher file number. The order would otherwise be lost. Each
                // neighbour is paired with attachment 1 or 2.
                if ((labels != null) && (labels.Count > 0) && (atom.BondCount == 2))
                {
                    Bond secondBond = null;
                    Atom firstAtom = null;
                    Atom secondAtom = null;
                    foreach (Bond bond in atom.Bonds)
                    {
                        if (bond.Rgroup_Second_Attach_Flag)
                        {
                            secondBond = bond;
                            secondAtom = bond.GetOtherAtom(atom);
                        }
                        else
                        {
                            firstAtom = bond.GetOtherAtom(atom);
                        }
                    }
                    if ((secondBond != null) && (firstAtom != null) && (secondAtom != null))
                    {
                        int first = (int) atomNumbers[firstAtom];
                        int second = (int) atomNumbers[secondAtom];
                        if (first > second)
                        {
                            builder.Append("M  AAL");
                            builder.Append(f4d.Form((int) atomNumbers[atom]));
                            // Example: atom 5 with first neighbour 9 and second neighbour 2 writes
                            // "M  AAL   5  2   9   1   2   2".
                            builder.Append(f3d.Form(2L));
                            builder.Append(f4d.Form(first));
                            builder.Append(f4d.Form(1L));
                            builder.Append(f4d.Form(second));
                            builder.Append(f4d.Form(2L));
                            builder.Append(lineEnd);
                        }
                    }
                }
            }
            return builder.ToString();
        }

        /// <summary>
        /// Writes the RGP, APO and, for R-group files, LOG lines. A label list with several entries
        /// yields one RGP entry per label.
        /// </summary>
        public static string WriteRgAtomPropertiesV2(ArrayList atoms, Hashtable atomNumbers, string lineEnd, Molecule molecule, bool isRGFile)
        {
            StringBuilder builder = new StringBuilder();
            StringBuilder entries = new StringBuilder();
            int count = 0;
            foreach (Atom atom in atoms)
            {
                string name = atom.GetStringProperty(NAME);
                // Only atoms whose name starts with R and that carry labels contribute; other
                // atoms with labels are skipped.
                if ((name != null) && name.StartsWith("R"))
                {
                    ArrayList labels = atom.GetArrayListProperty(RGROUP_LABELLOCATION);
                    if (labels != null)
                    {
                        for (int i = 0; i < labels.Count; i++)
                        {
                            int label = DrawUtil.GetIntFromArrayList(labels, i);
                            // Example: atom 4 with labels 1 and 2 adds the entries (4, 1) and (4,
                            // 2).
                            int number = (int) atomNumbers[atom];
                            entries.Append(f4d.Form(number));
                            entries.Append(f4d.Form(label));
                            count++;
                        }
                    }
                }
            }
            if (count > 0)
            {
                AppendCountedLines(builder, "M  RGP", count, entries.ToString(), lineEnd);
            }
            int apoCount;
            // APO entries use 1-based positions in atoms, not atomNumbers.
            string apo = GetAPOString(atoms, out apoCount);
            // This runs even when apoCount is 0, and then writes nothing.
            AppendCountedLines(builder, "M  APO", apoCount, apo, lineEnd);
            Molecule parent = molecule;
            // For a fragment, the LOG lines are gated on the enclosing molecule.
            if (molecule is Fragment)
            {
                parent = (Molecule) molecule.GetParent(Molecule.OTYPE);
            }
            if ((parent != null) && isRGFile)
            {
                // The LOG lines read the R-groups of molecule itself, even when the check used its
                // parent.
                string log = GetLOGString(molecule, lineEnd);
                if (!log.Equals(string.Empty))
                {
                    builder.Append(log);
                }
            }
            return builder.ToString();
        }

        /// <summary>
        /// Writes M  LIN lines with at most 4 link nodes per line. A link node is keyed by the atom
        /// inside it, and duplicate sgroups are counted once. File numbers here are the 1-based
        /// positions in atoms.
        /// </summary>
        public static string WriteLinkAtomPropertiesV2(ArrayList atoms, ArrayList sgroups, string lineEnd)
        {
            StringBuilder builder = new StringBuilder();
            int count = 0;
            Hashtable linkNodes = null;
            if (sgroups != null)
            {
                // Sgroups are scanned from the end of the list.
                for (int i = sgroups.Count - 1; i >= 0; i--)
                {
                    Sgroup sgroup = (Sgroup) sgroups[i];
                    string type = sgroup.GetStringProperty(Sgroup.TYPE);
                    if ((type != null) && (string.Compare(type, "LINKNODE", true) == 0))
                    {
                        if (linkNodes == null)
                        {
                            linkNodes = new Hashtable();
                        }
                        if (!linkNodes.ContainsValue(sgroup))
                        {
                            // The key is the first atom of the link node's inside part;
                            // Hashtable.Add throws when two link nodes share that atom.
                            linkNodes.Add((Atom) sgroup.GetChild(InsideSgroup.OTYPE).GetChild(OTYPE), sgroup);
                            count++;
                        }
                    }
                }
                if (count > 0)
                {
                    // Hashtable does not keep insertion order, so the LIN entries can come out in
                    // any order.
                    IEnumerator keys = linkNodes.Keys.GetEnumerator();
                    // One shared enumerator spans all lines, so each line resumes where the
                    // previous line stopped. Example: 6 nodes give lines of 4 and 2.
                    for (int line = 0; line <= count / 4; line++)
                    {
                        if ((count - line * 4) > 0)
                        {
                            builder.Append("M  LIN");
                            int remaining = Math.Abs(count - line * 4);
                            // Each line's count is the smaller of the entries left and 4.
                            builder.Append(f3d.Form((remaining >= 4) ? 4 : remaining));
                            int written = 0;
                            while (keys.MoveNext())
                            {
                                Atom atom = (Atom) keys.Current;
                                Sgroup linkNode = (Sgroup) linkNodes[atom];
                                // Each entry holds the inside atom, LinkNodeMaxValue, then the
                                // first two outside atoms, all as 1-based positions in atoms; an
                                // atom missing from atoms gives 0.
                                builder.Append(f4d.Form(atoms.IndexOf(atom) + 1));
                                builder.Append(f4d.Form(linkNode.LinkNodeMaxValue));
                                ArrayList outsideAtoms = linkNode.GetChild(OutsideSgroup.OTYPE).GetChildrenOfType(OTYPE);
                                if (outsideAtoms != null)
                                {
                                    builder.Append(f4d.Form(atoms.IndexOf(outsideAtoms[0]) + 1));
                                    builder.Append(f4d.Form(atoms.IndexOf(outsideAtoms[1]) + 1));
                                }
                                written++;
                                if (written >= 4)
                                {
                                    break;
                                }
                            }
                            builder.Append(lineEnd);
                        }
                    }
                }
            }
            return builder.ToString();
        }

        /// <summary>
        /// Collects (position, attachment value) pairs for atoms with a positive attachment point
        /// and counts them in apoNum. Positions are 1-based indexes in atoms. Example: the third
        /// atom with value 3 adds "   3   3".
        /// </summary>
        private static string GetAPOString(ArrayList atoms, out int apoNum)
        {
            apoNum = 0;
            StringBuilder builder = new StringBuilder();
            if (atoms != null)
            {
                for (int i = 0; i < atoms.Count; i++)
                {
                    int attachmentPoint = ((Atom) atoms[i]).RgroupAttachmentPoint;
                    if (attachmentPoint > 0)
                    {
                        apoNum++;
                        builder.Append(f4d.Form(i + 1));
                        builder.Append(f4d.Form(attachmentPoint));
                    }
                }
            }
            return builder.ToString();
        }

        /// <summary>
        /// Writes one M  LOG line per logic item. An R-group with no items gets the default "0 0
        /// &gt;0". A frequency containing "*" becomes "&gt;0". Otherwise frequency n becomes
        /// "&lt;n+1". Example: "2" is written as "&lt;3".
        /// </summary>
        private static string GetLOGString(Molecule molecule, string lineEnd)
        {
            StringBuilder builder = new StringBuilder();
            // Only the Rgroup children of molecule are read.
            ArrayList rgroups = molecule.GetChildrenOfType(Rgroup.OTYPE);
            if (rgroups != null)
            {
                for (int i = 0; i < rgroups.Count; i++)
                {
                    Rgroup rgroup = (Rgroup) rgroups[i];
                    ArrayList items = rgroup.GetChildrenOfType(RgroupLogicItem.OTYPE);
                    if (items != null)
                    {
                        foreach (RgroupLogicItem item in items)
                        {
                            // After "M  LOG  1" come the R-group number, the if-then R-group and
                            // RestH, each %4d, then the occurrence text.
                            builder.Append("M  LOG  1");
                            builder.Append(f4d.Form(rgroup.Number));
                            builder.Append(f4d.Form(item.IfThenRgroupNumber));
                            builder.Append(f4d.Form(item.RestH));
                            string frequency = item.GetStringProperty(RgroupLogicItem.FREQUENCY);
                            string occurence = item.GetStringProperty(RgroupLogicItem.OCCURENCE);
                            // An occurrence string, when set, is written as is and wins over
                            // frequency.
                            if ((occurence != null) && (occurence.Length > 0))
                            {
                                builder.Append("   ");
                                builder.Append(occurence);
                            }
                            else if ((frequency != null) && (frequency.Length > 0))
                            {
                                if (frequency.IndexOf("*") >= 0)
                                {
                                    builder.Append("   >0");
                                }
                                else
                                {
                                    // int.Parse throws for a frequency that is not a number and
                                    // contains no "*".
                                    int limit = int.Parse(frequency) + 1;
                                    // %4s right-justifies, so "<3" becomes "  <3".
                                    builder.Append(f4s.Form("<" + limit));
                                }
                            }
                            else
                            {
                                builder.Append("   >0");
                            }
                            builder.Append(lineEnd);
                        }
                    }
                    else
                    {
                        builder.Append("M  LOG  1");
                        builder.Append(f4d.Form(rgroup.Number));
                        builder.Append(f4d.Form(0L));
                        builder.Append(f4d.Form(0L));
                        builder.Append("   >0");
                        builder.Append(lineEnd);
                    }
                }
            }
            return builder.ToString();
        }

        /// <summary>
        /// Writes the M  ALS lines, with up to 16 names per line. Example: 20 names give lines of
        /// 16 and 4. An empty list still writes one line with count 0.
        /// </summary>
        public static string GetALSLineString(ArrayList atoms, Hashtable atomNumbers, string lineEnd)
        {
            StringBuilder builder = null;
            for (int i = 0; i < atoms.Count; i++)
            {
                Atom atom = (Atom) atoms[i];
                ArrayList names = atom.GetArrayListProperty(ATOMNAMELIST);
                if (names != null)
                {
                    int count = names.Count;
                    int number = (int) atomNumbers[atom];
                    if (builder == null)
                    {
                        builder = new StringBuilder();
                    }
                    for (int line = 0; line <= count / 16; line++)
                    {
                        // line == 0 lets an empty list still write its line with count 0.
                        if (((count - line * 16) > 0) || (line == 0))
                        {
                            int lineCount = (Math.Abs(count - line * 16) >= 16) ? 16 : Math.Abs(count - line * 16);
                            builder.Append("M  ALS");
                            builder.Append(f4d.Form(number));
                            builder.Append(f3d.Form(lineCount));
                            if (atom.AtomListLogic)
                            {
                                // T marks a NOT list and F a plain list.
                                builder.Append(" T ");
                            }
                            else
                            {
                                builder.Append(" F ");
                            }
                            for (int j = line * 16; j < lineCount + line * 16; j++)
                            {
                                // %-4s left-justifies each name in 4 characters.
                                builder.Append(f4sr.Form((string) names[j]));
                            }
                            builder.Append(lineEnd);
                        }
                    }
                }
            }
            if (builder == null)
            {
                return string.Empty;
            }
            return builder.ToString();
        }

        /// <summary>
        /// This is the older atom list block. It holds at most 5 element types, and longer lists
        /// are truncated.
        /// </summary>
        public static string GetAtomListBlockString(ArrayList atoms, Hashtable atomNumbers, string lineEnd)
        {
            StringBuilder builder = null;
            for (int i = 0; i < atoms.Count; i++)
            {
                Atom atom = (Atom) atoms[i];
                ArrayList names = atom.GetArrayListProperty(ATOMNAMELIST);
                if (names != null)
                {
                    int number = (int) atomNumbers[atom];
                    int count = names.Count;
                    if (builder == null)
                    {
                        builder = new StringBuilder();
                    }
                    // Each line holds the atom number (%3d), T or F for the NOT logic, the count
                    // (%3d), then each type (%4d).
                    builder.Append(f3d.Form(number));
                    if (atom.AtomListLogic)
                    {
                        builder.Append(" T  ");
                    }
                    else
                    {
                        builder.Append(" F  ");
                    }
                    // Example: 7 names write count 5 and the first five types.
                    builder.Append(f3d.Form((count > 5) ? 5 : count));
                    for (int j = 0; (j < count) && (j < 5); j++)
                    {
                        int atomType = atom.ParentMoleculePTable.InstanceGetAtomTypeFromSymbol((string) names[j]);
                        builder.Append(f4d.Form(atomType));
                    }
                    builder.Append(lineEnd);
                }
            }
            if (builder == null)
            {
                return string.Empty;
            }
            return builder.ToString();
        }
        #region Properties

        /// <summary>
        /// Atom lists, A, Q, and hydrogen, substitution, unsaturation or ring-bond constraints mark
        /// this atom as a query.
        /// </summary>
        internal override bool HasQueryFeature
        {
            get
            {
                string name = this.Name;
                if ((name.Equals("L") || name.Equals("A")) || name.Equals("Q"))
                {
                    return true;
                }
                return (((this.HasProperty(HYDROGENCOUNT) || this.HasProperty(SUBSTITUTIONCOUNT)) || this.HasProperty(UNSATURATED)) || this.HasProperty(RINGBONDCOUNT));
            }
        }

        [XmlIgnore]
        public HPositionEnum HPosition
        {
            // A missing value gives OFF. A stored value that is not an HPositionEnum makes the
            // cast throw, which is logged to the console and also gives OFF.
            get
            {
                HPositionEnum auto = HPositionEnum.OFF;
                object property = this.GetProperty(HPOSITION);
                try
                {
                    if (property != null)
                    {
                        auto = (HPositionEnum) property;
                    }
                    return auto;
                }
                catch (Exception)
                {
                    Console.WriteLine("Failed to set Hposition");
                }
                return auto;
            }
            set
            {
                this.SetProperty(HPOSITION, value);
            }
        }

        [XmlIgnore]
        public bool FixedPosition
        {
            get
            {
                return this.GetBooleanProperty(FIXED_POSITION);
            }
            set
            {
                this.SetProperty(FIXED_POSITION, value);
            }
        }

        /// <summary>
        /// A length of 0 is not written by Write; other values must fit a short.
        /// </summary>
        [XmlIgnore]
        public int AttachmentLength
        {
            get
            {
                return this.GetIntegerProperty(ATTACHMENT_LENGTH);
            }
            set
            {
                this.SetIntegerProperty(ATTACHMENT_LENGTH, value);
            }
        }

        [XmlIgnore]
        public bool TemplateAttchment
        {
            get
            {
                return this.GetBooleanProperty(TEMPLATE_ATTACHMENT);
            }
            set
            {
                this.SetProperty(TEMPLATE_ATTACHMENT, value);
            }
        }

        [XmlIgnore]
        public bool CanReverseLabel
        {
            get
            {
                return this.GetBooleanProperty(CAN_REVERSE_LABEL);
            }
            set
            {
                this.SetProperty(CAN_REVERSE_LABEL, value);
            }
        }

        /// <summary>
        /// Write emits NumSize only when the property exists, truncated to a byte.
        /// </summary>
        [XmlIgnore]
        public short NumSize
        {
            get
            {
                return (short) this.GetIntegerProperty(NUM_SIZE);
            }
            set
            {
                this.SetProperty(NUM_SIZE, value);
            }
        }

        /// <summary>
        /// Setting Name runs the full NAME handling: atom-list parsing, type lookup, R-group
        /// labels, and the stereo and leaving-group checks.
        /// </summary>
        [XmlIgnore]
        public string Name
        {
            get
            {
                return this.GetStringProperty(NAME);
            }
            set
            {
                this.SetProperty(NAME, value);
            }
        }

        /// <summary>
        /// Holds a mass offset from the element's table mass, or the marker ISOTOPE_NIM or
        /// ISOTOPE_EXPLICIT. WriteCTv2 writes offsets -3 to 4 in the atom line, and
        /// WritePropertiesBlockV2 writes offset plus mass in M  ISO.
        /// </summary>
        [XmlIgnore]
        public int Isotope
        {
            get
            {
                return this.GetIntegerProperty(ISOTOPE);
            }
            set
            {
                this.SetIntegerProperty(ISOTOPE, value);
            }
        }

        [XmlIgnore]
        public string Symbol
        {
            get
            {
                return this.GetStringProperty(SYMBOL);
            }
            set
            {
                this.SetProperty(SYMBOL, value);
            }
        }

        /// <summary>
        /// Charge feeds the valence checks, where element lookups use Type - Charge, and the
        /// molfile charge codes.
        /// </summary>
        [XmlIgnore]
        public int Charge
        {
            get
            {
                return this.GetIntegerProperty(CHARGE);
            }
            set
            {
                this.SetIntegerProperty(CHARGE, value);
            }
        }

        /// <summary>
        /// 0 means unset. -1 means explicitly none, which Write marks with Atom_h0bit and WriteCTv2
        /// writes as 1.
        /// </summary>
        [XmlIgnore]
        public int HydrogenCount
        {
            get
            {
                return this.GetIntegerProperty(HYDROGENCOUNT);
            }
            set
            {
                this.SetIntegerProperty(HYDROGENCOUNT, value);
            }
        }

        /// <summary>
        /// The value WriteCTv2 falls back to when HydrogenCount is 0.
        /// </summary>
        [XmlIgnore]
        public int HydrogenCount_Min
        {
            get
            {
                return this.GetIntegerProperty(HYDROGENCOUNT_MIN);
            }
            set
            {
                this.SetIntegerProperty(HYDROGENCOUNT_MIN, value);
            }
        }

        [XmlIgnore]
        public int HydrogenCount_Max
        {
            get
            {
                return this.GetIntegerProperty(HYDROGENCOUNT_MAX);
            }
            set
            {
                this.SetIntegerProperty(HYDROGENCOUNT_MAX, value);
            }
        }

        /// <summary>
        /// Setting Type does not change Name; ElementType sets both.
        /// </summary>
        [XmlIgnore]
        public int Type
        {
            get
            {
                return this.GetIntegerProperty(TYPE);
            }
            set
            {
                this.SetIntegerProperty(TYPE, value);
            }
        }

        /// <summary>
        /// A user-set valence passed to PTable.Valence; 0 means none.
        /// </summary>
        [XmlIgnore]
        public int Valence
        {
            get
            {
                return this.GetIntegerProperty(VALENCE);
            }
            set
            {
                this.SetIntegerProperty(VALENCE, value);
            }
        }

        [XmlIgnore]
        public int StereoCareBox
        {
            get
            {
                return this.GetIntegerProperty(STEREOCAREBOX);
            }
            set
            {
                this.SetIntegerProperty(STEREOCAREBOX, value);
            }
        }

        [XmlIgnore]
        public int ReactionComponentType
        {
            get
            {
                return this.GetIntegerProperty(REACTIONCOMPONENTTYPE);
            }
            set
            {
                this.SetIntegerProperty(REACTIONCOMPONENTTYPE, value);
            }
        }

        [XmlIgnore]
        public int ReactionComponentNumber
        {
            get
            {
                return this.GetIntegerProperty(REACTIONCOMPONENTNUMBER);
            }
            set
            {
                this.SetIntegerProperty(REACTIONCOMPONENTNUMBER, value);
            }
        }

        [XmlIgnore]
        public int AtomAtomMappingNumber
        {
            get
            {
                return this.GetIntegerProperty(ATOMATOMMAPPINGNUMBER);
            }
            set
            {
                this.SetIntegerProperty(ATOMATOMMAPPINGNUMBER, value);
            }
        }

        [XmlIgnore]
        public int InversionRetentionFlag
        {
            get
            {
                return this.GetIntegerProperty(INVERSIONRETENTIONFLAG);
            }
            set
            {
                this.SetIntegerProperty(INVERSIONRETENTIONFLAG, value);
            }
        }

        [XmlIgnore]
        public bool ExactChangeFlag
        {
            get
            {
                return this.GetBooleanProperty(EXACTCHANGEFLAG);
            }
            set
            {
                this.SetBooleanProperty(EXACTCHANGEFLAG, value);
            }
        }

        [XmlIgnore]
        public int ChangeFlag
        {
            get
            {
                return this.GetIntegerProperty(CHANGEFLAG);
            }
            set
            {
                this.SetIntegerProperty(CHANGEFLAG, value);
            }
        }

        [XmlIgnore]
        public HDisplayEnum DisplayHydrogens
        {
            get
            {
                HDisplayEnum none = HDisplayEnum.NONE;
                object property = this.GetProperty(DISPLAYHYDROGENS);
                try
                {
                    if (property != null)
                    {
                        none = (HDisplayEnum) property;
                    }
                    return none;
                }
                catch (Exception)
                {
                    Console.WriteLine("Failed to set Hdisplay");
                }
                return none;
            }
            set
            {
                this.SetProperty(DISPLAYHYDROGENS, value);
            }
        }

        /// <summary>
        /// Written capped at 6 in M  SUB and offset by 3 in Write.
        /// </summary>
        [XmlIgnore]
        public int SubstitutionCount
        {
            get
            {
                return this.GetIntegerProperty(SUBSTITUTIONCOUNT);
            }
            set
            {
                this.SetIntegerProperty(SUBSTITUTIONCOUNT, value);
            }
        }

        [XmlIgnore]
        public int RingBondCount
        {
            get
            {
                return this.GetIntegerProperty(RINGBONDCOUNT);
            }
            set
            {
                this.SetIntegerProperty(RINGBONDCOUNT, value);
            }
        }

        /// <summary>
        /// Stored as an integer and truncated to a byte when read.
        /// </summary>
        [XmlIgnore]
        public byte Npos
        {
            get
            {
                return (byte) this.GetIntegerProperty(NPOS);
            }
            set
            {
                this.SetIntegerProperty(NPOS, value);
            }
        }

        /// <summary>
        /// If this value is zero, then, this atom does not have attachment points.
        /// If not, this atom is the attachment atom with attachment point value that's the same as this value.
        /// </summary>
        [XmlIgnore]
        public int RgroupAttachmentPoint
        {
            // CurrentBondCount and CurrentValence count 1 or 2 as one slot and 3 as two, and
            // GetAttachmentDirection turns the second point of value 3 by 25 degrees.
            get
            {
                return this.GetIntegerProperty(RGROUPATTACHMENTPOINT);
            }
            set
            {
                this.SetIntegerProperty(RGROUPATTACHMENTPOINT, value);
            }
        }

        [XmlIgnore]
        public bool Unsaturated
        {
            get
            {
                return this.GetBooleanProperty(UNSATURATED);
            }
            set
            {
                // false removes the property instead of storing false, so HasQueryFeature stops
                // treating the atom as a query.
                if (value)
                {
                    this.SetBooleanProperty(UNSATURATED, value);
                }
                else
                {
                    this.RemoveProperty(UNSATURATED);
                }
            }
        }

        /// <summary>
        /// The setter stores the list as given, without the duplicate removal done when a bracketed
        /// name is parsed.
        /// </summary>
        [XmlIgnore]
        public System.Collections.ArrayList AtomNameList
        {
            get
            {
                return this.GetArrayListProperty(ATOMNAMELIST);
            }
            set
            {
                this.SetProperty(ATOMNAMELIST, value);
            }
        }

        /// <summary>
        /// Builds "[A,B]" or "NOT [..]". A NOT list always excludes H, and H is prepended to the
        /// label when it is not already in the list.
        /// </summary>
        public string AtomListLabel
        {
            get
            {
                ArrayList atomNameList = this.AtomNameList;
                if (atomNameList == null)
                {
                    return null;
                }
                bool atomListLogic = this.AtomListLogic;
                StringBuilder builder = new StringBuilder();
                if (atomListLogic)
                {
                    bool hasHydrogen = false;
                    for (int j = 0; j < atomNameList.Count; j++)
                    {
                        // H is found by exact, case-sensitive match.
                        if ("H".Equals(atomNameList[j]))
                        {
                            hasHydrogen = true;
                            break;
                        }
                    }
                    if (hasHydrogen)
                    {
                        // Example: a NOT list of C and N gives "NOT [H,C,N]"; a NOT list of H and
                        // C gives "NOT [H,C]".
                        builder.Append("NOT [");
                    }
                    else
                    {
                        builder.Append("NOT [H,");
                    }
                }
                else
                {
                    builder.Append("[");
                }
                for (int i = 0; i < atomNameList.Count; i++)
                {
                    if (i != 0)
                    {
                        builder.Append(",");
                    }
                    builder.Append(atomNameList[i]);
                }
                builder.Append("]");
                return builder.ToString();
            }
        }

        [XmlIgnore]
        public bool AtomListLogic
        {
            get
            {
                return this.GetBooleanProperty(ATOMLISTLOGIC);
            }
            set
            {
                this.SetBooleanProperty(ATOMLISTLOGIC, value);
            }
        }

        /// <summary>
        /// Radical codes as in the constants: 1, 2 or 3.
        /// </summary>
        [XmlIgnore]
        public int Radical
        {
            get
            {
                return this.GetIntegerProperty(RADICAL);
            }
            set
            {
                this.SetIntegerProperty(RADICAL, value);
            }
        }

        [XmlIgnore]
        public int LonePairStyle
        {
            get
            {
                return this.GetIntegerProperty(LONEPAIRS_STYLE);
            }
            set
            {
                this.SetIntegerProperty(LONEPAIRS_STYLE, value);
            }
        }

        [XmlIgnore]
        public int LonePairs
        {
            get
            {
                return this.GetIntegerProperty(LONE_PAIRS);
            }
            set
            {
                this.SetIntegerProperty(LONE_PAIRS, value);
            }
        }

        [XmlIgnore]
        public int Delta
        {
            get
            {
                return this.GetIntegerProperty(DELTA);
            }
            set
            {
                this.SetIntegerProperty(DELTA, value);
            }
        }

        [XmlIgnore]
        public string Alias
        {
            get
            {
                return this.GetStringProperty(ALIAS);
            }
            set
            {
                this.SetProperty(ALIAS, value);
            }
        }

        /// <summary>
        /// Written as a V line in the molfile and as Atom_value in Write.
        /// </summary>
        [XmlIgnore]
        public string Value
        {
            get
            {
                return this.GetStringProperty(VALUE);
            }
            set
            {
                this.SetProperty(VALUE, value);
            }
        }

        [XmlIgnore]
        public bool In_Ring
        {
            get
            {
                return this.GetBooleanProperty(IN_RING);
            }
            set
            {
                this.SetBooleanProperty(IN_RING, value);
            }
        }

        [XmlIgnore]
        public int Stereo_Config
        {
            get
            {
                return this.GetIntegerProperty(STEREO_CONFIG);
            }
            set
            {
                this.SetIntegerProperty(STEREO_CONFIG, value);
            }
        }

        [XmlIgnore]
        public System.Collections.ArrayList Rgroup_LabelLocation
        {
            get
            {
                return this.GetArrayListProperty(RGROUP_LABELLOCATION);
            }
            set
            {
                this.SetProperty(RGROUP_LABELLOCATION, value);
            }
        }

        /// <summary>
        /// Example: labels 1 and 3 give "R1R3" with no separator; no labels give an empty string.
        /// </summary>
        public string RGroupLabel
        {
            get
            {
                StringBuilder builder = new StringBuilder();
                ArrayList rgroup_LabelLocation = this.Rgroup_LabelLocation;
                if (rgroup_LabelLocation != null)
                {
                    for (int i = 0; i < rgroup_LabelLocation.Count; i++)
                    {
                        int intFromArrayList = VectorUtil.GetIntFromArrayList(rgroup_LabelLocation, i);
                        builder.Append("R");
                        builder.Append(intFromArrayList.ToString());
                    }
                }
                return builder.ToString();
            }
        }

        [XmlIgnore]
        public ArrayList Rgroup_Attachment_Order
        {
            get
            {
                return this.GetArrayListProperty(RGROUP_ATTACHMENT_ORDER);
            }
            set
            {
                this.SetProperty(RGROUP_ATTACHMENT_ORDER, value);
            }
        }

        /// <summary>
        /// Cast directly, so a stored value that is not a Point3d throws.
        /// </summary>
        [XmlIgnore]
        public Point3d Rgroup_Attachment_Direction
        {
            get
            {
                return (Point3d) this.GetProperty(RGROUP_ATTACHMENT_DIRECTION);
            }
            set
            {
                this.SetProperty(RGROUP_ATTACHMENT_DIRECTION, value);
            }
        }

        [XmlIgnore]
        public bool Rgroup_Attachment_At_Low
        {
            get
            {
                return this.GetBooleanProperty(RGROUP_ATTACHMENT_AT_LOW);
            }
            set
            {
                this.SetBooleanProperty(RGROUP_ATTACHMENT_AT_LOW, value);
            }
        }

        [XmlIgnore]
        public bool Ring_Atom
        {
            get
            {
                return this.GetBooleanProperty(RING_ATOM);
            }
            set
            {
                this.SetBooleanProperty(RING_ATOM, value);
            }
        }

        [XmlIgnore]
        public bool MultiEndAtom
        {
            get
            {
                return this.GetBooleanProperty(MULTIEND_ATOM);
            }
            set
            {
                this.SetBooleanProperty(MULTIEND_ATOM, value);
            }
        }

        [XmlIgnore]
        public bool MultiEndAtomDefined
        {
            get
            {
                return this.GetBooleanProperty(MULTIEND_DEFINED);
            }
            set
            {
                this.SetBooleanProperty(MULTIEND_DEFINED, value);
            }
        }

        /// <summary>
        /// Accepts a stored Color or a string, which is parsed with ParseFromString; anything else
        /// gives Color.Empty.
        /// </summary>
        [XmlIgnore]
        public Color MultiEnd_Color
        {
            get
            {
                Color empty = Color.Empty;
                object property = this.GetProperty(MULTIEND_COLOR);
                if (property is Color)
                {
                    return (Color) property;
                }
                if (property is string)
                {
                    return ChemGraphicsObject.ParseFromString((string) property);
                }
                return empty;
            }
            set
            {
                // Setting Color.Empty removes the property instead of storing it.
                if (value == Color.Empty)
                {
                    if (this.HasProperty(MULTIEND_COLOR))
                    {
                        this.RemoveProperty(MULTIEND_COLOR);
                    }
                }
                else
                {
                    this.SetProperty(MULTIEND_COLOR, value);
                }
            }
        }

        [XmlIgnore]
        public bool DisplayNumber
        {
            get
            {
                return this.GetBooleanProperty(DISPLAYNUMBER);
            }
            set
            {
                this.SetBooleanProperty(DISPLAYNUMBER, value);
            }
        }

        [XmlIgnore]
        public bool Dont_DisplayValence
        {
            get
            {
                return this.GetBooleanProperty(DONT_DISPLAYVALENCE);
            }
            set
            {
                this.SetBooleanProperty(DONT_DISPLAYVALENCE, value);
            }
        }

        [XmlIgnore]
        public bool Dont_DisplayValue
        {
            get
            {
                return this.GetBooleanProperty(DONT_DISPLAYVALUE);
            }
            set
            {
                this.SetBooleanProperty(DONT_DISPLAYVALUE, value);
            }
        }

        [XmlIgnore]
        public bool Cexplicit
        {
            get
            {
                return this.GetBooleanProperty(CEXPLICIT);
            }
            set
            {
                this.SetBooleanProperty(CEXPLICIT, value);
            }
        }

        [XmlIgnore]
        public short MarginWidth
        {
            get
            {
                return (short) this.GetIntegerProperty(MARGINWIDTH);
            }
            set
            {
                this.SetIntegerProperty(MARGINWIDTH, value);
            }
        }

        [XmlIgnore]
        public short DotWidth
        {
            get
            {
                return (short) this.GetIntegerProperty(DOTWIDTH);
            }
            set
            {
                this.SetIntegerProperty(DOTWIDTH, value);
            }
        }

        [XmlIgnore]
        public int Number
        {
            get
            {
                return this.GetIntegerProperty(NUMBER);
            }
            set
            {
                this.SetIntegerProperty(NUMBER, value);
            }
        }

        /// <summary>
        /// Turning the flag on for a stereo centre creates a configuration label when there is
        /// none; turning it off leaves any label in place.
        /// </summary>
        [XmlIgnore]
        public bool ShowConfiguration
        {
            get
            {
                return this.GetBooleanProperty(SHOWCONFIG);
            }
            set
            {
                this.SetBooleanProperty(SHOWCONFIG, value);
                if (value && this.IsStereoCenter())
                {
                    ConfigLabel parent = base.GetParent(ConfigLabel.OTYPE) as ConfigLabel;
                    if (parent == null)
                    {
                        // The atom must sit in a molecule for the Molecule cast that follows.
                        parent = new ConfigLabel();
                        ((Molecule) base.GetParent(Molecule.OTYPE)).AddChild(parent);
                        Fragment fragment = base.GetParent(Fragment.OTYPE) as Fragment;
                        if (fragment != null)
                        {
                            fragment.AddChild(parent);
                        }
                        parent.AddChild(this);
                    }
                }
            }
        }

        /// <summary>
        /// A residue atom (type 16) in a contracted Cys sequence is drawn below the sequence
        /// centre, by 2/3 of the standard bond length or else by one bond of another atom in the
        /// sequence. AdditionalXyz is then added.
        /// </summary>
        public override CALSARIX.Draw.Utils.Point3d Xyz
        {
            get
            {
                // p starts as the stored point and is replaced only for a type-16 atom in a
                // contracted Cys sequence while DisplaySinCys is set.
                CALSARIX.Draw.Utils.Point3d p = this._xyz;
                if (this.Type == (int) ELEMENTS.SULFUR)
                {
                    Sgroup sgroup = this.GetSequenceParent();
                    if (sgroup != null)
                    {
                        // For a non-contracted sequence group, the coords of atom have to be calculated
                        if (this.Molecule != null && this.Molecule.DisplaySinCys && !sgroup.ExpandedFlag && sgroup.IsCysSequence)
                        {
                            // From here p is the point GetCenterPosition returned, so the shifts
                            // below change that point, not _xyz.
                            p = sgroup.GetCenterPosition();
                            if (this.Molecule !=null)
                            {
                                if (this.Molecule.StandardBondLength > 0)
                                {
                                    p.y -= this.Molecule.StandardBondLength*2/3;
                                }
                                else
                                {
                                    foreach (Atom otheratom in sgroup.Atoms)
                                    {
                                        if ((otheratom != this) && ! otheratom.HasBondToAtom(this))
                                        {
                                            // The fallback uses the first bond of the first other
                                            // atom in the sequence that is not bonded to this one.
                                            p.y -= otheratom.GetBond(0).Length();
                                            break;
                                        }
                                    }
                                }
                            }
                            p.Add(AdditionalXyz);
                        }
                    }
                }
                return p;
            }
            set
            {
                // The setter stores the given object and ages the atom with AgeUp(1).
                this._xyz = value;
                this.AgeUp(1);
            }
        }

        public Point3d AdditionalXyz
        {
            get
            {
                return this._add_xyz;
            }
            set
            {
                // Stores the given object and ages the atom with AgeUp(1), like the Xyz setter.
                this._add_xyz = value;
                this.AgeUp(1);
            }
        }

        [XmlIgnore]
        public Point3d OriginalCoords
        {
            get
            {
                // Cast directly; null when no original coordinates are stored.
                return (Point3d) this.GetProperty(ORIGINALCOORDS);
            }
            set
            {
                this.SetProperty(ORIGINALCOORDS, value);
            }
        }

        /// <summary>
        /// Sets the type and a matching name. Out-of-range types become "*" when they match the
        /// wildcard type, and "?" otherwise.
        /// </summary>
        [XmlIgnore]
        public int ElementType
        {
            set
            {
                this.Type = value;
                string symbol = null;
                // Example: a type inside the table gives its element symbol, the wildcard type
                // gives "*", and any other value gives "?". Setting Name afterwards runs the NAME
                // handling, which sets Type again from the symbol.
                if ((value >= 0) && (value < ParentMoleculePTable.InstanceSize()))
                {
                    symbol = ParentMoleculePTable.InstanceElementAt(value).symbol;
                }
                else if (value == ParentMoleculePTable.InstanceGetAtomTypeFromSymbol("*"))
                {
                    symbol = "*";
                }
                else
                {
                    symbol = "?";
                }
                this.Name = symbol;
            }
        }

        [XmlIgnore]
        public override ArrayList Bonds
        {
            get
            {
                // null, not an empty list, for an atom without bonds, so callers check for null.
                return this.GetParentsOfType(Bond.OTYPE);
            }
        }

        /// <summary>
        /// Bonds plus the bonds held by a ring atom, and for a member of a ring atom, the ring
        /// atom's bonds too. The lists are cloned before merging, so cached parent lists are not
        /// changed.
        /// </summary>
        [XmlIgnore]
        public ArrayList BondsAll
        {
            get
            {
                ArrayList bonds = this.Bonds;
                if (this.Ring_Atom)
                {
                    ArrayList childrenOfType = this.GetChildrenOfType(Bond.OTYPE);
                    if (childrenOfType != null)
                    {
                        if (bonds != null)
                        {
                            // Example: a ring atom with 2 parent bonds and 3 child bonds gives a
                            // new list of 5.
                            bonds = (ArrayList) bonds.Clone();
                            int j = 0;
                            int count = childrenOfType.Count;
                            while (j < count)
                            {
                                bonds.Add(childrenOfType[j]);
                                j++;
                            }
                        }
                        else
                        {
                            bonds = childrenOfType;
                        }
                    }
                }
                // Only the first atom parent is checked, and only when it is a ring atom that
                // lists this atom among its children.
                Atom parent = (Atom) this.GetParent(OTYPE);
                if (((parent != null) && parent.Ring_Atom) && (parent.GetChildrenOfType(OTYPE).IndexOf(this) >= 0))
                {
                    ArrayList parentBonds = parent.Bonds;
                    if (parentBonds != null)
                    {
                        if (bonds != null)
                        {
                            bonds = (ArrayList) bonds.Clone();
                            int i = 0;
                            int count = parentBonds.Count;
                            while (i < count)
                            {
                                bonds.Add(parentBonds[i]);
                                i++;
                            }
                        }
                        else
                        {
                            bonds = parentBonds;
                        }
                    }
                }
                return bonds;
            }
        }

        [XmlIgnore]
        public override int BondCount
        {
            get
            {
                // 0 when Bonds is null.
                int count = 0;
                ArrayList bonds = this.Bonds;
                if (bonds != null)
                {
                    count = bonds.Count;
                }
                return count;
            }
        }

        /// <summary>
        /// Sum of bond orders. DOUBLE counts 2 and TRIPLE counts 3. Coordination bonds, hydrogen
        /// bonds, and bonds to type 0x114 atoms count 0. Every other bond, including aromatic ones,
        /// counts 1. Two or more aromatic bonds add 1 extra. Example: two aromatic bonds and one
        /// single bond give 4.
        /// </summary>
        [XmlIgnore]
        public int BondOrderCount
        {
            get
            {
                if (this.BondCount <= 0)
                {
                    return 0;
                }
                int orderSum = 0;
                int aromaticCount = 0;
                foreach (Bond bond in this.Bonds)
                {
                    // Example: two aromatic bonds and a double bond give 1 + 1 + 2, plus 1 extra,
                    // so 5.
                    Bond.BondTypeEnum order = bond.Order;
                    if (order == Bond.BondTypeEnum.DOUBLE)
                    {
                        orderSum += 2;
                    }
                    else if (order == Bond.BondTypeEnum.TRIPLE)
                    {
                        orderSum += 3;
                    }
                    else
                    {
                        // These bonds add nothing and, because of the continue, are not counted as
                        // aromatic either.
                        if ((bond.Order == Bond.BondTypeEnum.COORDINATION_BOND) || (bond.Order == Bond.BondTypeEnum.HYDROGEN_BOND))
                        {
                            continue;
                        }
                        Atom otherAtom = bond.GetOtherAtom(this);
                        if ((otherAtom != null) && (otherAtom.Type == 0x114))
                        {
                            continue;
                        }
                        orderSum++;
                    }
                    if (bond.Order == Bond.BondTypeEnum.AROMATIC)
                    {
                        aromaticCount++;
                    }
                }
                if (aromaticCount > 1)
                {
                    orderSum++;
                }
                return orderSum;
            }
        }

        public bool HasXSymmetricBonds
        {
            get
            {
                // Looks only at x components: true for exactly two bonds when the x parts of the
                // two bond vectors sum to less than 1% of the first bond's length.
                ArrayList bonds = this.Bonds;
                if ((bonds != null) && (bonds.Count == 2))
                {
                    Bond bond = (Bond) bonds[0];
                    Bond bond2 = (Bond) bonds[1];
                    Atom otherAtom = bond.GetOtherAtom(this);
                    Atom secondOtherAtom = bond2.GetOtherAtom(this);
                    Point3d p = Point3d.Vector(this.Xyz, otherAtom.Xyz);
                    Point3d d2 = Point3d.Vector(this.Xyz, secondOtherAtom.Xyz);
                    if ((p.x + d2.x) < (bond.Length() / 100.0))
                    {
                        return true;
                    }
                }
                return false;
            }
        }

        public bool IsToCarbonyl
        {
            get
            {
                // True when any neighbour is a carbonyl carbon.
                ArrayList bonds = this.Bonds;
                if (bonds != null)
                {
                    foreach (object bond in bonds)
                    {
                        if (((Bond) bond).GetOtherAtom(this).IsCarbonyl)
                        {
                            return true;
                        }
                    }
                }
                return false;
            }
        }

        public bool HasAllSingleBond
        {
            get
            {
                // An atom with no bonds gives false.
                if (this.BondCount <= 0)
                {
                    return false;
                }
                foreach (object bond in this.Bonds)
                {
                    if (((Bond) bond).Order != Bond.BondTypeEnum.SINGLE)
                    {
                        return false;
                    }
                }
                return true;
            }
        }

        public ArrayList MultiEndAtomAnyParents
        {
            // Defined multi-end parent atoms whose first bond parent is a one-to-any bond; null
            // rather than an empty list when none match.
            get
            {
                ArrayList parents = null;
                if (this.GetParentsOfType(OTYPE) != null)
                {
                    foreach (Atom atom in this.GetParentsOfType(OTYPE))
                    {
                        if (((atom.MultiEndAtom && atom.MultiEndAtomDefined) && (atom.GetParent(Bond.OTYPE) != null)) && (((Bond) atom.GetParent(Bond.OTYPE)).MultiEndPoints == Bond.MultiEndPointsEnum.ANY))
                        {
                            if (parents == null)
                            {
                                parents = new ArrayList();
                            }
                            parents.Add(atom);
                        }
                    }
                }
                return parents;
            }
        }
        //查找连线型MultiEndPoints 的所有父节点
        public ArrayList MultiEndAtomAllParents
        {
            // Same filter with one-to-all bonds; null when none match.
            get
            {
                ArrayList parents = null;
                if (this.GetParentsOfType(OTYPE) != null)
                {
                    foreach (Atom atom in this.GetParentsOfType(OTYPE))
                    {
                        if (((atom.MultiEndAtom && atom.MultiEndAtomDefined) && (atom.GetParent(Bond.OTYPE) != null)) && (((Bond) atom.GetParent(Bond.OTYPE)).MultiEndPoints == Bond.MultiEndPointsEnum.ALL))
                        {
                            if (parents == null)
                            {
                                parents = new ArrayList();
                            }
                            parents.Add(atom);
                        }
                    }
                }
                return parents;
            }
        }
        //返回一个连线型类型的MultiEndPoints
        public Bond GetAllMultiEndPointBond()
        {
            if (this.BondCount > 0)
            {
                foreach (Bond bond in this.Bonds)
                {
                    if (bond.MultiEndPoints == Bond.MultiEndPointsEnum.ALL)
                    {
                        return bond;
                    }
                }
            }
            return null;
        }

        public ArrayList MultiEndAtomParents
        {
            // All defined multi-end parent atoms, whatever their bond; null when none.
            get
            {
                ArrayList parents = null;
                if (this.GetParentsOfType(OTYPE) != null)
                {
                    foreach (Atom atom in this.GetParentsOfType(OTYPE))
                    {
                        if (atom.MultiEndAtom && atom.MultiEndAtomDefined)
                        {
                            if (parents == null)
                            {
                                parents = new ArrayList();
                            }
                            parents.Add(atom);
                        }
                    }
                }
                return parents;
            }
        }

        /// <summary>
        /// Only the first Bond parent is examined.
        /// </summary>
        public bool HasOneToAnyBond
        {
            get
            {
                return ((base.GetParent(Bond.OTYPE) != null) && (((Bond) base.GetParent(Bond.OTYPE)).MultiEndPoints == Bond.MultiEndPointsEnum.ANY));
            }
        }

        public bool HasOneToAllBond
        {
            get
            {
                return ((base.GetParent(Bond.OTYPE) != null) && (((Bond) base.GetParent(Bond.OTYPE)).MultiEndPoints == Bond.MultiEndPointsEnum.ALL));
            }
        }

        /// <summary>
        /// First sgroup parent flagged as Markush group data, or null.
        /// </summary>
        public Sgroup GetMarkushGroupData()
        {
            ArrayList parentsOfType = this.GetParentsOfType(Sgroup.OTYPE);
            if (parentsOfType != null)
            {
                foreach (Sgroup group in parentsOfType)
                {
                    if (group.IsMarkushGroupData)
                    {
                        return group;
                    }
                }
            }
            return null;
        }

        [XmlIgnore]
        public Point3d SensibleSproutDirection
        {
            // Unit direction for a new bond: away from the single neighbour, the normalised
            // away-from-bonds sum, or (1, 0, 0) with no bonds. It is null when the only bond has
            // no far atom.
            get
            {
                int bondCount = this.BondCount;
                if (bondCount == 1)
                {
                    Atom otherAtom = this.GetBond(0).GetOtherAtom(this);
                    if (otherAtom != null)
                    {
                        return Point3d.UnitVector(otherAtom.Xyz, this.Xyz);
                    }
                }
                else
                {
                    if (bondCount > 1)
                    {
                        // If the bonds nearly cancel (sum below 0.3), the alternative sum is used
                        // to find a direction.
                        Point3d d = this.VectorSumOfBonds(false, false);
                        if (d.Length < 0.3)
                        {
                            return this.VectorSumOfBonds1(true, true);
                        }
                        d.Normalise();
                        return d;
                    }
                    if (bondCount == 0)
                    {
                        return new Point3d(1.0, 0.0, 0.0);
                    }
                }
                return null;
            }
        }

        [XmlIgnore]
        public Point3d SensibleSproutDirectionForLone
        {
            // Same as SensibleSproutDirection, but without the fallback for bonds that nearly
            // cancel.
            get
            {
                int bondCount = this.BondCount;
                if (bondCount == 1)
                {
                    Atom otherAtom = this.GetBond(0).GetOtherAtom(this);
                    if (otherAtom != null)
                    {
                        return Point3d.UnitVector(otherAtom.Xyz, this.Xyz);
                    }
                }
                else
                {
                    if (bondCount > 1)
                    {
                        Point3d d = this.VectorSumOfBonds(false, false);
                        d.Normalise();
                        return d;
                    }
                    if (bondCount == 0)
                    {
                        return new Point3d(1.0, 0.0, 0.0);
                    }
                }
                return null;
            }
        }

        /// <summary>
        /// attachNum is 1 or 2 for the first or second attachment point.
        /// </summary>
        public Point3d GetAttachmentDirection(int attachNum)
        {
            Point3d sensibleAttachmentDirection = this.SensibleAttachmentDirection;
            // With two attachment points (value 3), the second is turned 25 degrees from the first
            // so they do not overlap.
            if ((this.RgroupAttachmentPoint == 3) && (attachNum == 2))
            {
                return Point3d.Rotate(sensibleAttachmentDirection, DrawUtil.DegreesToRadians(25.0));
            }
            return sensibleAttachmentDirection;
        }

        /// <summary>
        /// The attachment point is placed 1.2 average bond lengths from the atom. A direction near
        /// zero is replaced with the direction opposite a sensible sprout.
        /// </summary>
        public Point3d GetAttachmentPosition(Point3d sproutDirection, double avgBondLength)
        {
            if ((Math.Abs(sproutDirection.x) <= (Point3d.ZERO_INTERVAL / SkcWriter.ANGSTROMS_PER_OBJECT_UNIT)) && (Math.Abs(sproutDirection.y) <= (Point3d.ZERO_INTERVAL / SkcWriter.ANGSTROMS_PER_OBJECT_UNIT)))
            {
                sproutDirection = this.GetSensibleSproutPosition(Bond.BondTypeEnum.SINGLE, 1.0);
                sproutDirection.Subtract(this.Xyz);
                sproutDirection.Scale(-1.0);
            }
            double length = Math.Sqrt((sproutDirection.x * sproutDirection.x) + (sproutDirection.y * sproutDirection.y));
            // Example: avgBondLength 1 and direction (3, 4) give scale 0.24 and offset (0.72,
            // 0.96), of length 1.2. Only x and y enter the length.
            double scale = (avgBondLength * 1.2) / length;
            sproutDirection.Scale(scale);
            Point3d origin = new Point3d();
            origin.Set(this.Xyz);
            origin.Add(sproutDirection);
            return origin;
        }

        /// <summary>
        /// A stored direction is returned as a copy. With no bonds, the direction is up-left. With
        /// one bond, it is 120 degrees from the bond direction.
        /// </summary>
        [XmlIgnore]
        public Point3d SensibleAttachmentDirection
        {
            get
            {
                if (this.HasProperty(RGROUP_ATTACHMENT_DIRECTION))
                {
                    return new Point3d((Point3d) this.GetProperty(RGROUP_ATTACHMENT_DIRECTION));
                }
                int bondCount = this.BondCount;
                if (bondCount == 0)
                {
                    // (-0.866, 0.5) already has unit length and points 150 degrees from +x.
                    Point3d attDir = new Point3d(-0.866, 0.5, 0.0);
                    attDir.Normalise();
                    return attDir;
                }
                if (bondCount == 1)
                {
                    Atom otherAtom = this.GetBond(0).GetOtherAtom(this);
                    if (otherAtom == null)
                    {
                        return this.SensibleSproutDirection;
                    }
                    Point3d p = Point3d.UnitVector(otherAtom.Xyz, this.Xyz);
                    Point3d normal = Point3d.NormalToLine(p.x, p.y);
                    double cos = Math.Cos(DrawUtil.DegreesToRadians(120.0));
                    double sin = Math.Sin(DrawUtil.DegreesToRadians(120.0));
                    p.Negate();
                    // The result is -p turned 120 degrees towards normal, with cos 120 = -0.5 and
                    // sin 120 = 0.866.
                    return new Point3d(((p.x * cos) + (normal.x * sin)), ((p.y * cos) + (normal.y * sin)), 0.0);
                }
                return this.SensibleSproutDirection;
            }
        }

        /// <summary>
        /// An explicit hydrogen count wins. Otherwise the free valence is used.
        /// </summary>
        [XmlIgnore]
        public int ImplicitHydrogenCount
        {
            get
            {
                int hydrogenCount = this.HydrogenCount;
                if (hydrogenCount != 0)
                {
                    return hydrogenCount;
                }
                return this.FreeValence();
            }
        }

        /// <summary>
        /// The first UP or DOWN bond whose first atom is this atom, so only wedges that start here
        /// count.
        /// </summary>
        [XmlIgnore]
        public Bond StereoBond
        {
            get
            {
                ArrayList bonds = this.Bonds;
                Bond bond = null;
                if (bonds != null)
                {
                    for (int i = 0; i < bonds.Count; i++)
                    {
                        Bond candidate = (Bond) bonds[i];
                        if (candidate == null)
                        {
                            continue;
                        }
                        Bond.StereoBondTypeEnum stereo = candidate.Stereo;
                        if (((stereo != Bond.StereoBondTypeEnum.UP) && (stereo != Bond.StereoBondTypeEnum.DOWN)) || (!(candidate.AtomCount > 0) || (this != candidate.GetAtom(0))))
                        {
                            continue;
                        }
                        bond = candidate;
                        break;
                    }
                }
                return bond;
            }
        }

        /// <summary>
        /// Setting true clears the first other atom in the molecule that also has the flag, so at
        /// most one attachment point remains.
        /// </summary>
        [XmlIgnore]
        public bool AttachmentPoint
        {
            get
            {
                return this._attachmentPoint;
            }
            set
            {
                this._attachmentPoint = value;
                if (value)
                {
                // Clearing the other atom through its own setter with false does not recurse,
                // since false skips this branch; only the first other flagged atom is cleared.
                Molecule parent = (Molecule) this.GetParent(Molecule.OTYPE);
                if (parent != null)
                {
                    ArrayList childrenOfType = parent.GetChildrenOfType(OTYPE);
                    if (childrenOfType != null)
                    {
                        foreach (Atom atom in childrenOfType)
                        {
                            if (atom.AttachmentPoint && !this.Equals(atom))
                            {
                                atom.AttachmentPoint = false;
                                break;
                            }
                        }
                    }
                }
            }
            }
        }

        /// <summary>
        /// The fragment's stereo flag, or null when the atom has no fragment or the fragment has
        /// none.
        /// </summary>
        public StereoFlag FragmentStereoFlag
        {
            get
            {
                Fragment parent = base.GetParent(Fragment.OTYPE) as Fragment;
                if (parent != null)
                {
                    FragmentStereo stereoFlag = parent.StereoFlag;
                    if (stereoFlag != null)
                    {
                        return stereoFlag;
                    }
                }
                return null;
            }
        }
        #endregion

        #region Nested type: HDisplayEnum

        /// <summary>
        /// Values match the Atom_hshow byte that Write emits. NONE (4) is not written; Write then
        /// derives a value from the molecule's HydrogenDisplayMode.
        /// </summary>
        public enum HDisplayEnum
        {
            OFF = 0,
            HETERO = 1,
            HETEROTERMINAL = 2,
            ALL = 3,
            NONE = 4,
        }
        #endregion

        #region Nested type: HPositionEnum

        /// <summary>
        /// OFF (-1) is the default when no position is stored.
        /// </summary>
        public enum HPositionEnum
        {
            /// <summary>
            /// Write emits Atom_hpos for every value except OFF.
            /// </summary>
            OFF = -1,
            AUTO = 0,
            RIGHT = 1,
            LEFT = 2,
            TOP = 3,
            BOTTOM = 4,
            DOT = 5,
            CIRCLE = 6,
        }
        #endregion

        #region Nested type: StereoParityEnum

        /// <summary>
        /// WriteCTv2 writes the parity column by casting this value to int.
        /// </summary>
        public enum StereoParityEnum
        {
            UNKNOWN = 0,
            ODD = 1,
            EVEN = 2,
            EITHER = 3
        }

        #endregion
    }
}
