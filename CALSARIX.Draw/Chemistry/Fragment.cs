/*
 * Splits a molecule's node graph into connected fragments and keeps Sgroups, 3D features, stereo
 * texts, reagent details and R-group or fragment-group memberships attached to the right fragment.
 * PerceiveFragments and RebuildFragments seed a new Fragment at each unvisited atom and fill it
 * through the recursive PropagateFragmentSearch, sharing one visited table across seeds. They then
 * merge fragments joined by ring bonds or 3D features through AddFragment, assign Sgroups in
 * AddSgroupToFragment and repair group memberships. RebuildFragments stores the old reagent
 * fragments in two static tables through CollectReagentDetailsIfAny, and the two
 * AddReagentFragmentToMolecule overloads read them later in the same rebuild. Instance members
 * move, scale and rotate children, manage the FragmentStereo child, build Sequence objects from
 * sequence Sgroups, and write SKC output in two passes: PrepareSkObjects, then Write.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.IO;
using System.Xml.Serialization;

using CALSARIX.Draw.Utils;
using CALSARIX.Draw.Nodes;
using CALSARIX.Draw.Chemistry.IO;
using CALSARIX.Draw.Chemistry;

namespace CALSARIX.Draw.Chemistry
{
    /// <summary>
    /// Definition of the Fragment class.
    /// </summary>
    [EditorBrowsable(EditorBrowsableState.Never)]
    public class Fragment : Molecule
    {
        /// <summary>
        /// OTYPE is the type box for this class.
        /// </summary>
        public static NodeProperty OTYPE = NodeProperty.Create("fragment");
        /// <summary>
        /// Node property key with the Boolean data type, created once for the class in the same way
        /// as OTYPE.
        /// </summary>
        public static NodeProperty CANVASBOUNDINGBOX = NodeProperty.Create("fragment canvas bbox",
            (sbyte)NodeProperty.PropertyDataType.Boolean);

        /// <summary>
        /// Maps the first atom of each old reagent fragment to that fragment.
        /// CollectReagentDetailsIfAny fills it at the start of RebuildFragments, and
        /// AddReagentFragmentToMolecule(Atom, Fragment) reads it while new fragments are seeded.
        /// Because it is static, every molecule shares it and each rebuild replaces it.
        /// </summary>
        private static Dictionary<Atom, Fragment> reagentFragwithAtoms = null;
        /// <summary>
        /// Old reagent fragments that had no atoms, such as text-only reagents, in ReagentIndex
        /// order. AddReagentFragmentToMolecule(Molecule) reads it once all atom-based fragments
        /// have been rebuilt.
        /// </summary>
        private static List<Fragment> reagentFragwithoutAtoms = null;

        /// <summary>
        /// The ReactionType property.
        /// </summary>
        ReactionSupport.ObjectReactionType _rxnType;

        /// <summary>
        /// The IsGroup property. Set in the Sgroup.AddChild method.
        /// </summary>
        private bool _isGroup;

        /// <summary>
        /// Base label size shared by every fragment. ScaleAtomLabel multiplies it by 10 for atoms
        /// whose Size is still below 1.
        /// </summary>
        public static int _atomLabelFontSize;
        /// <summary>
        /// Static value, so one size is shared by all fragments rather than stored per instance.
        /// </summary>
        public static double _chiralLabelSize;

        /// <summary>
        /// Set by the containing fragment's PrepareSkObjects pass: the fragment or atom that lists
        /// this fragment among its SKC objects.
        /// </summary>
        internal Node CNode;
        /// <summary>
        /// The object list that holds this fragment during SKC output. PrepareSkObjects rebinds it
        /// to the outer list when the fragment adds itself there.
        /// </summary>
        internal ArrayList CList;
        /// <summary>
        /// SKC object list rebuilt by each PrepareSkObjects call and read by Write. It is null
        /// until the first prepare pass.
        /// </summary>
        internal ArrayList Objects;

        /// <summary>
        /// ReactionType Property.
        /// </summary>
        [XmlIgnore]
        public ReactionSupport.ObjectReactionType ReactionType
        {
            // Only stored here. CopyProperties carries it into clones.
            get { return _rxnType; }
            set
            {
                _rxnType = value;
            }
        }

        /// <summary>
        /// StereoFlag Property.
        /// </summary>
        public FragmentStereo StereoFlag
        {
            // Reading this property can change the child list. When no FragmentStereo child
            // exists, a new one is created and attached through AddChild, so the getter does not
            // return null. Callers that only want to inspect the fragment still create the child.
            get
            {
                FragmentStereo sf = GetChild(FragmentStereo.OTYPE) as FragmentStereo;
                if (sf == null)
                {
                    sf = new FragmentStereo();
                    AddChild(sf);
                }
                return sf;
            }
        }

        /// <summary>
        /// Returns an array of Atom objects and all sub-fragment's atom obj
        /// </summary>
        [XmlIgnore]
        public ArrayList AtomsAll
        {
            // Recursive: returns this fragment's atoms followed by every sub-fragment's AtomsAll.
            // Without sub-fragments it returns the Atoms result as is. It returns null only when
            // neither this fragment nor any sub-fragment yields atoms. Example: 3 own atoms plus
            // sub-fragments with 2 and 0 atoms gives a list of 5.
            get
            {
                ArrayList atoms = Atoms;
                ArrayList fragments = GetChildrenOfType(OTYPE);
                if (fragments != null)
                {
                    // Works on a copy, so the appended sub-fragment atoms do not go into the list
                    // instance that Atoms returned.
                    atoms = (atoms != null ? atoms.Clone() as ArrayList : null);
                    foreach (Fragment f in fragments)
                    {
                        ArrayList subAtoms = f.AtomsAll;
                        if (subAtoms != null && subAtoms.Count > 0)
                        {
                            if (atoms == null)
                            {
                                atoms = new ArrayList();
                            }
                            atoms.AddRange(subAtoms);
                        }
                    }
                }
                return atoms;
            }
        }

        /// <summary>
        /// Returns an array of Bond objects and all sub-fragment's bond obj
        /// </summary>
        [XmlIgnore]
        public ArrayList BondsAll
        {
            // Same recursion as AtomsAll, applied to bonds: own bonds first, then each
            // sub-fragment's BondsAll in child order, or null when none are found anywhere.
            get
            {
                ArrayList bonds = Bonds;
                ArrayList fragments = GetChildrenOfType(OTYPE);
                if (fragments != null)
                {
                    // Copying the list before AddRange keeps the sub-fragment bonds out of the
                    // list instance obtained from Bonds.
                    bonds = (bonds != null ? bonds.Clone() as ArrayList : null);
                    foreach (Fragment f in fragments)
                    {
                        ArrayList subBonds = f.BondsAll;
                        if (subBonds != null && subBonds.Count > 0)
                        {
                            if (bonds == null)
                            {
                                bonds = new ArrayList();
                            }
                            bonds.AddRange(subBonds);
                        }
                    }
                }
                return bonds;
            }
        }

        /// <summary>
        /// Returns the number of atom in the fragment and its sub fragment
        /// </summary>
        [XmlIgnore]
        public virtual int AtomCountAll
        {
            // Counts the combined list from AtomsAll. AddRange does not remove duplicates, so an
            // atom reachable through two sub-fragments is counted once for each path. No atoms at
            // all gives 0.
            get
            {
                ArrayList atoms = AtomsAll;
                if (atoms != null)
                {
                    return atoms.Count;
                }
                return 0;
            }
        }

        /// <summary>
        /// Returns the number of bonds in the fragment and its sub fragment
        /// </summary>
        [XmlIgnore]
        public virtual int BondCountAll
        {
            get
            {
                // Same as AtomCountAll, but over BondsAll. Null gives 0.
                ArrayList bonds = BondsAll;
                if (bonds != null)
                {
                    return bonds.Count;
                }
                return 0;
            }
        }

        /// <summary>
        /// Side chains start with no orientation until a caller sets one.
        /// </summary>
        private SideChainOrientationEnum _sideChainOrientation = SideChainOrientationEnum.NONE;
        private string _reactionItem = string.Empty;

        //SKC related properties
        internal NodeProperty SKCPROP_MOL_TYPE = NodeProperty.Create("Fragment.MolType skc-property", NodeProperty.SKC);

        /// <summary>
        /// Fragment constructor.
        /// </summary>
        public Fragment() : base(Fragment.OTYPE)
        {
            // Only this public constructor attaches a FragmentStereo at creation. The protected
            // constructor leaves subclasses without one until StereoFlag is first read.
            FragmentStereo sf = new FragmentStereo();
            AddChild(sf);
        }

        /// <summary>
        /// Fragment constructor.
        /// </summary>
        /// <param name="oType">Type Fragment</param>
        protected Fragment(NodeProperty oType) : base(oType)
        { }

        /// <summary>
        /// Creates a clone of this object
        /// </summary>
        /// <returns>Cloned object</returns>
        public override object Clone()
        {
            // A fresh Fragment gets its own FragmentStereo from the constructor, and then
            // CopyProperties pulls the values from this instance into it.
            Fragment newobj = new Fragment();
            newobj.CopyProperties(this);
            return newobj;
        }

        /// <summary>
        /// Copy  the properties of the object passed
        /// </summary>
        /// <param name="newObj">The object whose properties need to be copied</param>
        public override void CopyProperties(Node newObj)
        {
            // The argument is the source: its values are written into this instance. A source that
            // is not a Fragment is ignored completely, including the base Molecule copy.
            Fragment oldObj = newObj as Fragment;
            if (oldObj == null)
            {
                   return;
            }
            
            // Only the stereo flag's position is copied, as a new Point3d built from the source's.
            // Reading this.StereoFlag creates the local flag if it is missing.
            if ((newObj as Fragment).StereoFlag != null)
            {
                if ((newObj as Fragment).StereoFlag.Xyz != null)
                {
                    this.StereoFlag.Xyz = new Point3d((newObj as Fragment).StereoFlag.Xyz);
                }
            }
            // Reaction and reagent fields are set before the base copy, so they are already in
            // place when Molecule.CopyProperties runs.
            ReactionType = oldObj.ReactionType;
            IsReagent = oldObj.IsReagent;
            ReagentIndex = oldObj.ReagentIndex;
            ReactionItem = oldObj.ReactionItem;

            base.CopyProperties(newObj);
        }

        /// <summary>
        /// Marks a fragment that stands for a group of other fragments sharing its atoms.
        /// UpdateFragmentGroup, UpdateFragmentGroupI and NeedFragmentPerception act on it.
        /// </summary>
        internal bool IsGroup
        {
            get { return this._isGroup; }
            set { this._isGroup = value; }
        }

        internal SideChainOrientationEnum SideChainOrientation
        {
            get { return _sideChainOrientation; }
            set { _sideChainOrientation = value; }
        }

        /// <summary>
        /// Get the FragmentGroup
        /// </summary>
        /// <returns></returns>
        public FragmentGroup GetFragmentGroup()
        {
            // The first FragmentGroup parent, or null when the fragment belongs to none.
            return GetParent(FragmentGroup.OTYPE) as FragmentGroup;
        }

        /// <summary>
        /// Adds a child to the group's children list.
        /// </summary>
        /// <param name="newChild">Child to add</param>
        public override void AddChild(Node newChild)
        {
            // Adding a FragmentStereo when one already exists replaces the existing one. Its
            // ChemText children move to the new flag, the new flag's mode is refreshed and it
            // takes the old position, and then the old flag is destroyed.
            if (newChild is FragmentStereo)
            {
                ChemGraphicsObject sf = GetChild(FragmentStereo.OTYPE) as ChemGraphicsObject;
                if (sf != null)
                {
                    ArrayList chemTexts = sf.GetChildrenOfType(ChemText.OTYPE);
                    if (chemTexts != null)
                    {
                        foreach (ChemText t in chemTexts)
                        {
                            newChild.AddChild(t);
                        }
                    }
                    (newChild as FragmentStereo).UpdateStereoModeFragOnly();
                    (newChild as ChemGraphicsObject).Xyz = sf.Xyz;

                    sf.Destroy();
                }
            }

            // An atom that already has a ChemText parent brings that text along. The text joins
            // the stereo flag's children and the fragment itself. Reading StereoFlag here can
            // create a flag, which re-enters AddChild through the branch above.
            if (newChild is Atom)
            {
                Node chemText = newChild.GetParent(ChemText.OTYPE);
                if (chemText != null)
                {
                    FragmentStereo sf = this.StereoFlag;
                    if (sf != null)
                    {
                        if (!sf.HasChild(chemText))
                        {
                            sf.AddChild(chemText);
                        }
                    }

                    // The recursive call adds a ChemText, not an Atom, so this branch does not run
                    // again.
                    AddChild(chemText);
                }
            }
            // A ConfigLabel parent of an atom or bond becomes a child of this fragment too, so the
            // label moves with the structure.
            if (newChild is Atom || newChild is Bond)
            {
                Node confLabel = newChild.GetParent(ConfigLabel.OTYPE);
                if (confLabel != null)
                {
                    AddChild(confLabel);
                }
            }

            // For a LINKNODE Sgroup, its InsideSgroup and OutsideSgroup children are added to the
            // fragment before the Sgroup itself.
            if (newChild is Sgroup && ((Sgroup)newChild).Type == "LINKNODE")
            {
                InsideSgroup iSgroup = newChild.GetChild(InsideSgroup.OTYPE) as InsideSgroup;
                if (iSgroup != null)
                {
                    AddChild(iSgroup);
                }
                OutsideSgroup oSgroup = newChild.GetChild(OutsideSgroup.OTYPE) as OutsideSgroup;
                if (oSgroup != null)
                {
                    AddChild(oSgroup);
                }
            }

            // The base list is updated last, after all companion objects have been attached.
            base.AddChild(newChild);
        }

        /// <summary>
        /// Adds a parent to the group's parent list.
        /// </summary>
        /// <param name="newParent">Parent to add</param>
        public override void AddParent(Node newParent)
        {
            // Adds nothing to the base behaviour.
            base.AddParent(newParent);
        }

        /// <summary>
        /// Remove a parent from the group's parent list.
        /// </summary>
        /// <param name="estrangedParent">Parent to remove</param>
        public override void RemoveParent(Node estrangedParent)
        {
            // Adds nothing to the base behaviour.
            base.RemoveParent(estrangedParent);
        }

        /// <summary>
        /// This method is used to move the group.
        /// </summary>
        /// <param name="dx">delta x</param>
        /// <param name="dy">delta y</param>
        public override void Translate(double dx, double dy)
        {
            // Every child of every type goes through TranslateWithCheck, so each child must be a
            // ChemGraphicsObject or the cast in the loop throws. Sub-fragments are translated
            // recursively through their own override.
            foreach (NodeProperty type in ChildrenTypes)
            {
                ArrayList children = GetChildrenOfType(type);
                if (children != null && children.Count > 0)
                {
                    foreach (ChemGraphicsObject child in children)
                    {
                        TranslateWithCheck(child, dx, dy);
                    }
                }
            }
        }

        /// <summary>
        /// This method is used to resize the group.
        /// </summary>
        /// <param name="originx">X coordinate of origin</param>
        /// <param name="originy">Y coordinate of origin</param>
        /// <param name="ratiox">Resize ratio along X</param>
        /// <param name="ratioy">Resize ratio along Y</param>
        public override void Resize(double originx, double originy, double ratiox, double ratioy)
        {
            // Only direct atoms are scaled here. Atoms inside a contracted abbreviation keep their
            // positions, and sub-fragment atoms are handled when the sub-fragment list is resized
            // further down.
            ArrayList atoms = GetChildrenOfType(Atom.OTYPE);
            if (atoms != null)
            {
                foreach (Atom a in atoms)
                {
                    // Without a parent molecule, DisplaySinCys is taken as false.
                    if (!Sgroup.ObjectInContractedAbbrev(a, this.Molecule != null ? this.Molecule.DisplaySinCys : false))
                    {
                        // an atom's x online is:
                        // ox - ratiox * (ox - atomx) = ox - ratiox*ox + ratiox*atomx
                        double offx = (originx - ratiox * (originx - a.Xyz.x)) - a.Xyz.x;
                        // Example: with origin x 10, ratio 2 and an atom at x 15, the offset is
                        // (10 - 2*(10-15)) - 15 = 5, which puts the atom at x 20. Y uses its own
                        // origin and ratio the same way.
                        double offy = (originy - ratioy * (originy - a.Xyz.y)) - a.Xyz.y;
                        a.Translate(offx, offy);
                    }
                }
            }
            // Sgroups scale themselves with the same origin and ratios.
            ArrayList sgroups = GetChildrenOfType(Sgroup.OTYPE);
            if (sgroups != null)
            {
                foreach (Sgroup a in sgroups)
                {
                    a.Resize(originx, originy, ratiox, ratioy);

                    if (a.Type == "SUP")
                    {
                        // force regeneration of the label
                        a.Size = 0;
                    }
                }
            }
            // Reaction arrows held by this fragment scale themselves.
            ArrayList reactionArrows = GetChildrenOfType(ReactionArrow.OTYPE);
            if (reactionArrows != null)
            {
                foreach (ReactionArrow a in reactionArrows)
                {
                    a.Resize(originx, originy, ratiox, ratioy);
                }
            }
            // Text children scale with the same origin and ratios.
            ArrayList chemTexts = GetChildrenOfType(ChemText.OTYPE);
            if (chemTexts != null)
            {
                foreach (ChemText a in chemTexts)
                {
                    a.Resize(originx, originy, ratiox, ratioy);
                }
            }

            // Sub-fragments repeat this whole procedure for their own children.
            ArrayList fragments = GetChildrenOfType(Fragment.OTYPE);
            if (fragments != null)
            {
                foreach (Fragment a in fragments)
                {
                    a.Resize(originx, originy, ratiox, ratioy);
                }
            }

            // The stereo flag is not moved here. It only gets AgeUp.
            FragmentStereo sf = this.StereoFlag;
            if (sf != null)
            {
                sf.AgeUp();
            }
        }

        /// <summary>
        /// Multiplies the label size of each direct atom that is not inside a contracted
        /// abbreviation. A size below 1 starts from _atomLabelFontSize * 10, and results below 2
        /// are raised to 2. Example: size 0, base 12, ratio 0.5 gives 120 * 0.5 = 60. Sub-fragment
        /// atoms are not touched.
        /// </summary>
        public void ScaleAtomLabel(double ratio)
        {
            ArrayList atoms = GetChildrenOfType(Atom.OTYPE);

            if (atoms != null)
            {
                foreach (Atom atm in atoms)
                {
                    if (!Sgroup.ObjectInContractedAbbrev(atm, this.Molecule != null ? this.Molecule.DisplaySinCys : false))
                    {
                        int fontsize = atm.Size;
                        // Label size not yet specified...
                        if (fontsize < 1)
                        {
                            fontsize = _atomLabelFontSize * 10;
                        }
                        int scaledsize = (int)(fontsize * ratio);
                        if (scaledsize < 2)
                        {
                            scaledsize = 2;
                        }
                        atm.Size = scaledsize;
                    }
                }
            }
        }
        /// <summary>
        /// SUP Sgroups that are not expanded and DAT Sgroups with relative placement stay where
        /// they are. Other Sgroups use the four-argument Translate overload. ConfigLabel and
        /// StereoFlag objects only get AgeUp, and everything else uses the ordinary Translate.
        /// </summary>
        private void TranslateWithCheck(ChemGraphicsObject obj, double dx, double dy)
        {
            if (obj is Sgroup)
            {
                Sgroup sgb = obj as Sgroup;
                if ((sgb.Type == "SUP" && !sgb.ExpandedFlag)
                    || (sgb.Type == "DAT" && sgb.DataRelativePlacementFlag))
                {
                    return;
                }
                (obj as Sgroup).Translate(dx, dy, 0, false);
                return;
            }
            else if ((obj is ConfigLabel) || (obj is StereoFlag))
            {
                obj.AgeUp();
            }
            else
            {
                obj.Translate(dx, dy);
            }
        }

        /// <summary>
        /// RotateWithCheck.
        /// </summary>
        /// <param name="obj"></param>
        /// <param name="centerOfRotation"></param>
        /// <param name="theta"></param>
        private void RotateWithCheck(ChemGraphicsObject obj, Point3d centerOfRotation, double theta)
        {
            // Applies the same Sgroup exclusions as TranslateWithCheck. A FragmentStereo only gets
            // AgeUp, and every other object rotates about the given centre.
            if (obj is Sgroup)
            {
                Sgroup sgb = obj as Sgroup;
                if ((sgb.Type == "SUP" && !sgb.ExpandedFlag)
                    || (sgb.Type == "DAT" && sgb.DataRelativePlacementFlag))
                {
                    return;
                }
            }

            if (obj is FragmentStereo)
            {
                obj.AgeUp();
                return;
            }

            obj.Rotate(centerOfRotation, theta);
        }

        /// <summary>
        /// Rotate a structure.
        /// </summary>
        /// <param name="centerOfRotation">Center of Rotation</param>
        /// <param name="theta">Theta</param>
        public override void Rotate(Point3d centerOfRotation, double theta)
        {
            // The first element of each child list decides whether the list is skipped, so this
            // relies on each list holding a single type. Sub-fragment lists are not rotated from
            // here.
            foreach (NodeProperty type in ChildrenTypes)
            {
                ArrayList children = GetChildrenOfType(type);
                if (children != null && children.Count > 0)
                {
                    // For ReactionArrow, rotation is handled at the level of the fragments.
                    // Calling Rotate() elsewhere causes two problems:
                    // 1. ReactionArrow may first be rotated one way and then another
                    // 2. ReactionArrow XYZ assignments ignore ArrowLength and JustificationAxis
                    ChemGraphicsObject child = children[0] as ChemGraphicsObject;
                    if (!(child is Fragment))
                    {
                        RotateWithCheck(child, centerOfRotation, theta);
                        for (int i = 1; i < children.Count; i++)
                        {
                            RotateWithCheck(children[i] as ChemGraphicsObject, centerOfRotation, theta);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// RotateX method which modifys the 3rd dimentional
        /// coordinates due to rotation
        /// </summary>
        /// <param name="theta">Theta angle of rotation</param>
        public override void RotateX(Point3d centerOfRotation, double theta)
        {
            // Only Atom children are rotated about the X axis. Other children in a list, such as
            // bonds or Sgroups, are left as they are, a FragmentStereo list only gets AgeUp, and
            // sub-fragment lists are skipped.
            foreach (NodeProperty type in ChildrenTypes)
            {
                ArrayList children = GetChildrenOfType(type);
                if (children != null && children.Count > 0)
                {
                    // For ReactionArrow, rotation is handled at the level of the fragments.
                    // Calling Rotate() elsewhere causes two problems:
                    // 1. ReactionArrow may first be rotated one way and then another
                    // 2. ReactionArrow XYZ assignments ignore ArrowLength and JustificationAxis
                    ChemGraphicsObject child = children[0] as ChemGraphicsObject;
                    if (!(child is Fragment))
                    {
                        // This check looks only at the first child of the list.
                        if (child is FragmentStereo)
                        {
                            child.AgeUp();
                        }
                        else
                        {
                            for (int i = 0; i < children.Count; i++)
                            {
                                if (children[i] is Atom)
                                {
                                    (children[i] as Atom).RotateX(centerOfRotation, theta);
                                }
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// RotateY: for 3D rotation.
        /// </summary>
        /// <param name="centerOfRotation"></param>
        /// <param name="theta"></param>
        public override void RotateY(Point3d centerOfRotation, double theta)
        {
            // Same structure as RotateX, but rotating atoms about the Y axis.
            foreach (NodeProperty type in ChildrenTypes)
            {
                ArrayList children = GetChildrenOfType(type);
                if (children != null && children.Count > 0)
                {
                    // For ReactionArrow, rotation is handled at the level of the fragments.
                    // Calling Rotate() elsewhere causes two problems:
                    // 1. ReactionArrow may first be rotated one way and then another
                    // 2. ReactionArrow XYZ assignments ignore ArrowLength and JustificationAxis
                    ChemGraphicsObject child = children[0] as ChemGraphicsObject;
                    if (!(child is Fragment))
                    {
                        // As in RotateX, the first element decides whether the list is treated as
                        // a stereo flag.
                        if (child is FragmentStereo)
                        {
                            child.AgeUp();
                        }
                        else
                        {
                            for (int i = 0; i < children.Count; i++)
                            {
                                if (children[i] is Atom)
                                {
                                    (children[i] as Atom).RotateY(centerOfRotation, theta);
                                }
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Destroys all the lists that are part of this object as well as all the
        /// descendants. This method is called from within the AddChild() method.
        /// </summary>
        public override void Destroy()
        {
            // Reading StereoFlag creates a flag when none exists, so a flag may be created just
            // before it is destroyed.
            FragmentStereo sf = this.StereoFlag;
            if (sf != null)
            {
                sf.Destroy();
            }

            // Every child list is destroyed type by type before the base Molecule teardown runs.
            ArrayList types = this.ChildrenTypes;
            if (types != null)
            {
                for (int i = 0; i < types.Count; i++)
                {
                    NodeProperty aType = (NodeProperty)types[i];
                    this.DestroyChildrenOfType(aType);
                }
            }
            base.Destroy();
        }

        /// <summary>
        /// Both overloads end in GentleDestroy, and the boolean argument has no effect on it.
        /// </summary>
        public void DestroyOnly()
        {
            DestroyOnly(true);
        }

        public void DestroyOnly(bool keepFragmentGroup)
        {
            GentleDestroy();
        }

        /// <summary>
        /// Removes the fragment while keeping its children alive. Children are unlinked with
        /// RemoveAllChildren rather than destroyed, and the stereo flag is destroyed.
        /// </summary>
        public void GentleDestroy()
        {
            // Captured before the children are removed, because the fragment-group link goes
            // through this fragment.
            FragmentGroup parentFragmentGroup = GetFragmentGroup(); // maintain exchanger as fragment parent for atoms

            //  For the reconstructed fragment, only one atom should be added to its 
            //     original fragmentgroup as not to create a loop
            if (parentFragmentGroup != null && AtomCount > 0)
            {
                // One atom is enough to keep a connection from the group to the structure once
                // this fragment is gone.
                Atom atom = (Atom)Atoms[0];
                parentFragmentGroup.AddChild(atom);
            }

            StereoFlag.Destroy();
            RemoveAllChildren();

            base.Destroy();
        }

        /// <summary>
        /// This method is supposed to return true in the case when this object
        /// just lost the last child, and does not have any more reason to live.
        /// When preparing to return false, this method can take care of any
        /// clean up of appropriate lists that may depend on the child just lost.
        /// If true is returned, then you should not do anything else, because the
        /// obect no longer exists.
        /// </summary>
        /// <param name="lostChild">The child object that was lost.</param>
        /// <returns>True if ALL the children are gone.</returns>
        public override bool LostWillToLiveAfterLosingChild(Node lostChild)
        {
            // When a sub-fragment is lost and nothing else is left, the fragment reports that it
            // should be removed. In every other case the base rule decides.
            if (lostChild is Fragment)
            {
                if (!HasChild())
                {
                    return true;
                }
            }

            return base.LostWillToLiveAfterLosingChild(lostChild);
        }

        /// <summary>
        /// Removes a child from the List and cleans up manages the relationship with any
        /// parents
        /// </summary>
        /// <param name="estrangedChild">Child to remove</param>
        public override void RemoveChild(Node estrangedChild)
        {
            // The child is removed first. The cleanup below runs only when an Sgroup was removed.
            base.RemoveChild(estrangedChild);

            // If there are no children left, then this
            // object should be removed altogether from the scene.

            if (estrangedChild is Sgroup)
            {
                // Fragments attached to a ReactionArrow are kept even when empty.
                if (this.GetParent(ReactionArrow.OTYPE) == null)
                {
                    // The fragment counts as empty only when it has no bonds, atoms or Sgroups and
                    // no ReactionPlus, NoStruct, Chiral or ReagentText child.
                    if (this.BondCount == 0 && this.AtomCount == 0 && this.SgroupCount == 0 &&
                        this.GetChild(ReactionPlus.OTYPE) == null && this.GetChild(NoStruct.OTYPE) == null &&
                        this.GetChild(Chiral.OTYPE) == null && this.GetChild(ReagentText.OTYPE) == null)
                    {
                        ArrayList children = GetChildrenOfType(Fragment.OTYPE);
                        // With more than one sub-fragment the empty fragment stays in place as
                        // their container.
                        if (children == null || children.Count <= 1)
                        {
                            // A single sub-fragment moves up to this fragment's own parent
                            // fragment, if there is one, before this fragment is gently destroyed.
                            Node a_Subfrag = GetChild(Fragment.OTYPE);
                            if (a_Subfrag != null)
                            {
                                Node frag = GetParent(Fragment.OTYPE);
                                if (frag != null)
                                {
                                    frag.AddChild(a_Subfrag);
                                }
                            }
                            this.GentleDestroy();
                        }
                    }
                }
            }
        }


        /// <summary>
        ///     Find all the linkers in this fragments and build sequence for them.
        /// </summary>
        /// <param name="molParent"></param>
        /// <returns></returns>
        internal ArrayList BuildLinkerSequence(Molecule molParent)
        {
            // Creates one Sequence for each linker Sgroup, in child order, seeded with that
            // Sgroup. It returns null when there are no Sgroups or no linkers. Each sequence is
            // attached to molParent when that is given.
            ArrayList retseqs = null;
            ArrayList tsgs = this.GetChildrenOfType(Sgroup.OTYPE);
            if (tsgs == null)
            {
                return null;
            }
            Sequence s = null;

            foreach (Sgroup sg in tsgs)
            {
                if (sg.IsSequenceLinker())
                {
                    s = new Sequence();
                    if (molParent != null)
                    {
                        molParent.AddChild(s);
                    }
                    s.CreateSequenceUnit(sg);
                    if (retseqs == null)
                    {
                        retseqs = new ArrayList();
                    }
                    retseqs.Add(s);
                }
            }
            return retseqs;

        }

        /// <summary>
        /// Build sequence for the fragment
        /// </summary>
        internal ArrayList BuildSequence(Molecule thisParent)
        {
            // Follows chains of sequence abbreviations into Sequence objects. A shared visited
            // table keeps each Sgroup in at most one sequence. Each chain starts at the lowest-ID
            // unvisited abbreviation or, failing that, the upper-left one, and grows along
            // neighbouring abbreviations until it meets a visited Sgroup, a linker, the start
            // again or no neighbour.
            Sgroup up = null;
            Hashtable ht_visitedSgs = new Hashtable();
            ArrayList retseqs = null;
            ArrayList tsgs = this.GetChildrenOfType(Sgroup.OTYPE);
            if (tsgs == null)
            {
                return retseqs;
            }
            
            // Without a parent molecule the bond length is 0, and it is passed into the direction
            // and position checks.
            double bondLength = this.Molecule != null ? this.Molecule.AverageBondLength : 0;
            foreach (Sgroup sg in tsgs)
            {
                if (sg.IsSequenceAbbreviation() && !ht_visitedSgs.Contains(sg) && !sg.IsSequenceLinker())
                {
                    // The start is chosen independently of sg: sg only triggers a new chain when
                    // it has not been visited yet.
                    up = this.GetFirstSeqence(ht_visitedSgs);
                    if (up == null)
                    {
                        up = this.GetUpperLeftSeqence(ht_visitedSgs, bondLength);
                    }

                    // When neither search finds a start, this Sgroup is skipped.
                    if (up == null)
                    {
                        continue;
                    }

                    Sequence s = new Sequence();
                    if (retseqs == null)
                    {
                        retseqs = new ArrayList();
                    }

                    retseqs.Add(s);
                    // The sequence joins the owning molecule and also thisParent when that is a
                    // different molecule. Without an owning molecule it is attached to neither.
                    Molecule tm = this.GetParent(Molecule.OTYPE) as Molecule;
                    if (tm != null)
                    {
                        tm.AddChild(s);
                        if (tm != thisParent)
                        {
                            thisParent.AddChild(s);
                        }
                    }

                    Sgroup current = up;
                    Sgroup ns = null;
                    // The sequence takes its position from the first unit's DataCoord when it has
                    // none yet.
                    if (s.Xyz == null)
                    {
                        s.Xyz = current.DataCoord;
                    }

                    s.CreateSequenceUnit(current);

                    if (current != null)
                    {
                        ht_visitedSgs.Add(current, true);
                    }

                    // link sgroup correctly
                    bool isReverse = Sgroup.IsReverseDirectionalSequenceII(current, bondLength);

                    // Stops once the walk comes back to the starting Sgroup, which closes a cyclic
                    // chain.
                    while (current != null && ns != up)
                    {
                        // always start with abbrev after
                        ns = isReverse ? current.GetAbbrevPrevious() : current.GetAbbrevAfter();
                        // Reaching the start again means the chain has been fully traversed.
                        if (ns == up)
                        {
                            break;
                        }
                        // When the preferred direction gives nothing usable, the opposite
                        // neighbour is tried.
                        if (ns == null || !ns.IsSequenceAbbreviation())
                        {
                            ns = isReverse ? ns = current.GetAbbrevAfter() : current.GetAbbrevPrevious();
                        }

                        if (ns != null)
                        {
                            // A visited neighbour or a linker ends the chain, which keeps two
                            // sequences from sharing units.
                            if (ht_visitedSgs.Contains(ns) || ns.IsSequenceLinker())
                            {
                                break;
                            }
                            if (!ht_visitedSgs.Contains(ns))
                            {
                                ht_visitedSgs.Add(ns, true);
                            }
                            // Only abbreviations become units, but a neighbour that is not an
                            // abbreviation is still marked visited and the walk continues from it.
                            if (ns.IsSequenceAbbreviation())
                            {
                                s.CreateSequenceUnit(ns);
                            }
                        }

                        current = ns;
                    }
                }
            }
            return retseqs;
        }

        /// <summary>
        /// Rebuild fragment structure, this is needed after the reaction arrow is rotated.
        /// </summary>
        public static void RebuildFragments(Molecule molecule)
        {
            // Rebuilds all fragments of a molecule from scratch. The old fragments are detached,
            // reagent details are stored, new fragments are grown from connectivity, memberships
            // move from old fragments to new ones, the old fragments are gently destroyed, and 3D
            // features, model flags and Sgroups are assigned again.
            if (molecule == null)
            {
                return;
            }
            
            ArrayList oldFrags = molecule.GetChildrenOfType(Fragment.OTYPE);
            if (oldFrags != null)
            {
                // A copy is iterated because RemoveChild changes the molecule's child list.
                oldFrags = (ArrayList)oldFrags.Clone();
                foreach (Fragment f in oldFrags)
                {
                    molecule.RemoveChild(f);
                }
            }

            // Must run after the old fragments are detached but before new ones are created, since
            // the reagent tables are read while seeding. The old fragments are still intact at
            // this point.
            CollectReagentDetailsIfAny(molecule, oldFrags);

            Hashtable visited = new Hashtable();
            ArrayList atoms = molecule.Atoms;
            if (atoms != null)
            {
                // look for new fragments
                for (int i = 0; i < atoms.Count; i++)
                {
                    Atom atom = (Atom)atoms[i];
                    // Each atom not yet reached from an earlier seed starts a new fragment, so
                    // atoms joined by bonds end up in the same fragment.
                    if (visited[atom] == null)
                    {
                        Fragment newFragment = new Fragment();

                        molecule.AddChild(newFragment);
                        PropagateFragmentSearch(atom, newFragment, visited, molecule);

                        // Only the seed atom is looked up in the reagent table, so a reagent is
                        // restored when its stored first atom is the atom that seeds the new
                        // fragment.
                        AddReagentFragmentToMolecule(atom, newFragment);
                    }
                }

                // Reagents without atoms are added once all atom-based fragments exist.
                AddReagentFragmentToMolecule(molecule);

                foreach (Atom at in atoms)
                {
                    ArrayList fns = at.GetParentsOfType(Fragment.OTYPE);
                    // An atom with two fragment parents belongs to one old fragment and one new
                    // fragment. The old fragment is recognised by no longer being a child of the
                    // molecule.
                    if (fns.Count == 2)
                    {
                        Fragment thisfn;
                        Fragment otherfn;
                        if (molecule.HasChild((Node)fns[0]))
                        {
                            thisfn = (Fragment)fns[1];
                            otherfn = (Fragment)fns[0];
                        }
                        else
                        {
                            thisfn = (Fragment)fns[0];
                            otherfn = (Fragment)fns[1];
                        }
                        // FragmentGroup and Rgroup memberships of the old fragment are given to
                        // the new one.
                        ArrayList ident_fg = thisfn.GetParentsOfType(FragmentGroup.OTYPE);
                        if (ident_fg != null)
                        {
                            foreach (FragmentGroup fg in ident_fg)
                            {
                                fg.AddChild(otherfn);
                            }
                        }

                        ArrayList ident_rgs = thisfn.GetParentsOfType(Rgroup.OTYPE);
                        if (ident_rgs != null)
                        {
                            foreach (Rgroup rg in ident_rgs)
                            {
                                rg.AddChild(otherfn);
                            }
                        }

                        // The rotated-model flag is carried from the old fragment to the new one.
                        if (thisfn.IsARotatedModel)
                        {
                            otherfn.IsARotatedModel = true;
                        }
                    }
                }
            }

            // Each NoStruct gets its own new fragment. If it was in an old fragment, that
            // fragment's FragmentGroup and Rgroup memberships are copied to the new one.
            ArrayList noStructList = molecule.GetChildrenOfType(NoStruct.OTYPE);
            if (noStructList != null)
            {
                //// all noStruct objects must be placed in a new fragment
                foreach (NoStruct ns in noStructList)
                {
                    ArrayList nsFrags = ns.GetParentsOfType(OTYPE);

                    Fragment existingFragment = null;
                    if (nsFrags != null && nsFrags.Count > 0)
                    {
                        foreach (Fragment f in nsFrags)
                        {
                            if (oldFrags.Contains(f))
                            {
                                existingFragment = f;
                                break;
                            }
                        }
                    }
                    Fragment noStructFragment = new Fragment();
                    noStructFragment.AddChild(ns);
                    molecule.AddChild(noStructFragment);
                    if (existingFragment != null)
                    {
                        ArrayList ident_fg = existingFragment.GetParentsOfType(FragmentGroup.OTYPE);
                        if (ident_fg != null)
                        {
                            foreach (FragmentGroup fg in ident_fg)
                            {
                                fg.AddChild(noStructFragment);
                            }
                        }

                        ArrayList ident_rg = existingFragment.GetParentsOfType(Rgroup.OTYPE);
                        if (ident_rg != null)
                        {
                            foreach (Rgroup rg in ident_rg)
                            {
                                rg.AddChild(noStructFragment);
                            }
                        }
                    }
                }
            }

            // ReactionPlus objects
            ArrayList rplusList = molecule.GetChildrenOfType(ReactionPlus.OTYPE);
            // Each ReactionPlus joins the FragmentGroups and Rgroups of the first fragment parent
            // it has inside this molecule.
            if (rplusList != null)
            {
                foreach (ReactionPlus rp in rplusList)
                {
                    // For any reaction plus, assign them to the first parent fragment
                    Fragment rfrag = rp.GetParentInGivenParent(Fragment.OTYPE, molecule) as Fragment;
                    if (rfrag != null)
                    {
                        ArrayList ident_fg = rfrag.GetParentsOfType(FragmentGroup.OTYPE);
                        if (ident_fg != null)
                        {
                            foreach (FragmentGroup fg in ident_fg)
                            {
                                fg.AddChild(rp);
                            }
                        }

                        ArrayList ident_rg = rfrag.GetParentsOfType(Rgroup.OTYPE);
                        if (ident_rg != null)
                        {
                            foreach (Rgroup rgg in ident_rg)
                            {
                                rgg.AddChild(rp);
                            }
                        }
                    }
                }
            }

            // Each Feature3D joins only the FragmentGroups of its first fragment parent within the
            // molecule; Rgroups are not involved.
            ArrayList feature3DList = molecule.GetChildrenOfType(Feature3D.OTYPE);
            if (feature3DList != null)
            {
                foreach (Feature3D f3 in feature3DList)
                {
                    // For any feature3d, assign them to the first parent fragment                   
                    Fragment rfrag = f3.GetParentInGivenParent(Fragment.OTYPE, molecule) as Fragment;
                        
                    if (rfrag != null)
                    {
                        ArrayList ident_fg = rfrag.GetParentsOfType(FragmentGroup.OTYPE);
                        if (ident_fg != null)
                        {
                            foreach (FragmentGroup fg in ident_fg)
                            {
                                fg.AddChild(f3);
                            }
                        }
                    }
                }
            }

            // Rings
            ArrayList ringBonds = Molecule.FindRingBonds(molecule);
            // Two fragments linked by a ring bond are merged, and the static AddFragment picks
            // which one survives.
            if (ringBonds != null && ringBonds.Count > 0)
            {
                foreach (Bond b in ringBonds)
                {
                    Atom at1 = b.GetAtom(0);
                    Atom at2 = b.GetAtom(1);
                    Fragment frag1 = (Fragment)at1.GetParentInGivenParent(OTYPE, molecule);
                    Fragment frag2 = (Fragment)at2.GetParentInGivenParent(OTYPE, molecule);
                    if (frag1 != null & frag2 != null && frag1 != frag2)
                    {
                        AddFragment(frag1, frag2);
                    }
                }
            }

            // Taken before the old fragments are destroyed, so the list passed to Set3DModel holds
            // the rebuilt fragments.
            ArrayList newFragList = molecule.GetChildrenOfType(Fragment.OTYPE);
            
            if (oldFrags != null)
            {
                // Old fragments are removed gently, leaving atoms, bonds and other moved children
                // alive in the new fragments.
                foreach (Fragment of in oldFrags)
                {
                    of.GentleDestroy();
                }
            }

            Add3DToFragment(molecule);
            Set3DModel(newFragList, molecule);
            AddSgroupToFragment(molecule.GetChildrenOfType(Sgroup.OTYPE), molecule);
        }

        /// <summary>
        /// Restores reagent fragments that had no atoms, only when the molecule is a reaction and
        /// the table is non-empty. A reagent with a ReagentText is rebuilt as a new reagent
        /// fragment, and one without it is re-added directly. Exceptions are logged rather than
        /// passed on.
        /// </summary>
        private static void AddReagentFragmentToMolecule(Molecule mol)
        {
            if (mol == null)
            {
                return;
            }
            if (!mol.IsReaction())
            {
                return;
            }
            if (reagentFragwithoutAtoms == null)
            {
                return;
            }
            if (reagentFragwithoutAtoms.Count <= 0)
            {
                return;
            }
            try
            {
                foreach (Fragment frag in reagentFragwithoutAtoms)
                {
                    ReagentText txt = frag.GetChild(ReagentText.OTYPE) as ReagentText;
                    if (txt != null)
                    {
                        Fragment newFragment = new Fragment()
                        {
                            IsReagent = true,
                            ReagentIndex = frag.ReagentIndex
                        };
                        Fragment newGhostFrag = new Fragment();
                        // The text is placed relative to the new fragment's bounding box: its X
                        // plus 1.2 times its width, at its Y.
                        txt.Xyz = new Point3d(newFragment.BBox.X + newFragment.BBox.Width * 1.2, newFragment.BBox.Y);

                        newFragment.Name = frag.Name;
                        newFragment.Comments = frag.Comments;
                        // Example: name A and comment B give the text A,B; only a name gives A;
                        // only a comment gives B. When both are empty the text keeps its current
                        // value.
                        if (!(string.IsNullOrEmpty(frag.Name)) && !(string.IsNullOrEmpty(frag.Comments)))
                        {
                            txt.Text = frag.Name + "," + frag.Comments;
                        }
                        else if (!string.IsNullOrEmpty(frag.Name))
                        {
                            txt.Text = frag.Name;
                        }
                        else if (!string.IsNullOrEmpty(frag.Comments))
                        {
                            txt.Text = frag.Comments;
                        }

                        newGhostFrag.IsReagent = true;
                        newGhostFrag.AddChild(txt);

                        // Merging the ghost fragment moves the ReagentText into newFragment, and
                        // AddFragment then gently destroys the ghost.
                        newFragment.AddFragment(newGhostFrag);

                        // The text and the fragment are both added to the molecule directly.
                        mol.AddChild(txt);
                        mol.AddChild(newFragment);
                    }
                    else
                    {
                        mol.AddChild(frag);
                    }
                    
                }
            }
            catch (Exception ex)
            {
                Log.Error(ex);
            }
        }
        /// <summary>
        /// Restores reagent status on the new fragment seeded from this atom when the atom is a
        /// stored key. The new fragment takes the reagent index, name and comments. If the old
        /// reagent had a ReagentText, the text is updated and moved in through a ghost fragment.
        /// Exceptions are logged.
        /// </summary>
        private static void AddReagentFragmentToMolecule(Atom atom, Fragment fragment)
        {
            if (fragment == null)
            {
                return;
            }
            if (reagentFragwithAtoms == null)
            {
                return;
            }
            if (reagentFragwithAtoms.Count <= 0)
            {
                return;
            }

            try
            {
                if (reagentFragwithAtoms.ContainsKey(atom))
                {
                    Fragment reagentFragment = reagentFragwithAtoms[atom];
                    ReagentText txt = reagentFragment.GetChild(ReagentText.OTYPE) as ReagentText;
                    if (txt != null)
                    {
                        fragment.Name = reagentFragment.Name;
                        fragment.Comments = reagentFragment.Comments;
                        // Same label rule as for reagents without atoms: name and comment joined
                        // by a comma, or whichever of the two is present.
                        if (!(string.IsNullOrEmpty(fragment.Name)) && !(string.IsNullOrEmpty(fragment.Comments)))
                        {
                            txt.Text = fragment.Name + "," + fragment.Comments;
                        }
                        else if (!string.IsNullOrEmpty(fragment.Name))
                        {
                            txt.Text = fragment.Name;
                        }
                        else if (!string.IsNullOrEmpty(fragment.Comments))
                        {
                            txt.Text = fragment.Comments;
                        }

                        Fragment newGhostFrag = new Fragment();
                        newGhostFrag.IsReagent = true;

                        newGhostFrag.AddChild(txt);

                        fragment.AddFragment(newGhostFrag);
                    }

                    // Set even when the old reagent had no ReagentText, so the index and flag
                    // survive the rebuild.
                    fragment.IsReagent = true;
                    fragment.ReagentIndex = reagentFragment.ReagentIndex;
                }
            }
            catch (Exception ex)
            {
                Log.Error(ex);
            }
        }
        /// <summary>
        /// Both tables are cleared at the start, so a rebuild of a non-reaction or of a molecule
        /// without reagents cannot reuse data from an earlier molecule. Reagent fragments are
        /// sorted by ReagentIndex and split into those with atoms, keyed by their first atom, and
        /// those without.
        /// </summary>
        private static void CollectReagentDetailsIfAny(Molecule mol, ArrayList oldFrags)
        {
            reagentFragwithAtoms = null;
            reagentFragwithoutAtoms = null;
            if (mol == null)
            {
                return;
            }
            if (!mol.IsReaction())
            {
                return;
            }
            if (oldFrags == null)
            {
                return;
            }
            if (oldFrags.Count <= 0)
            {
                return;
            }
            
            try
            {
                // Example: reagents with indices 2 (with atoms) and 1 (text only) give a map with
                // one entry and a list with one entry, processed in the order 1, 2.
                List<Fragment> orderedList =
                    oldFrags.Cast<Fragment>().Where(d => d.IsReagent).OrderBy(d => d.ReagentIndex).ToList();
                if (orderedList != null && orderedList.Count > 0)
                {
                    // Both static tables are replaced only when at least one reagent is found.
                    // With no reagents they stay null.
                    reagentFragwithAtoms = new Dictionary<Atom, Fragment>();
                    reagentFragwithoutAtoms = new List<Fragment>();
                    foreach (var item in orderedList)
                    {
                        ArrayList atoms = item.Atoms;
                        if (atoms != null && atoms.Count > 0)
                        {
                            // Two reagents with the same first atom make Dictionary.Add throw. The
                            // catch below logs it, and the tables keep only the entries made so
                            // far.
                            reagentFragwithAtoms.Add(atoms[0] as Atom, item);
                        }
                        else
                        {
                            reagentFragwithoutAtoms.Add(item);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                Log.Error(ex);
            }
        }

        /// <summary>
        /// Determines which sGroups are in which fragment and assigns each
        /// group to its parent fragment.
        /// </summary>
        /// <param name="sgroups"></param>
        public static void AddSgroupToFragment(ArrayList sgroups, Molecule molecule)
        {
            // Sgroup assignment is skipped while the reaction arrow is in layout mode.
            ReactionArrow ra = molecule.GetChild(ReactionArrow.OTYPE) as ReactionArrow;
            if (ra != null && ra.Layout)
            {
                return;
            }
            if (sgroups != null)
            {
                // Reorders the passed list in place so that nested Sgroups come before the Sgroups
                // that contain them. When slot i receives a moved child, i is stepped back so that
                // the same slot is checked again. Example: [P, C] with C inside P becomes [C, P],
                // and the loop then restarts at C.
                for (int i = 0; i < sgroups.Count; i++)
                {
                    Node unor = sgroups[i] as Node;
                    ArrayList groups = unor.GetChildrenOfType(Sgroup.OTYPE);
                    if (groups != null && groups.Count > 0)
                    {
                        foreach (Node un in groups)
                        {
                            int ind = sgroups.IndexOf(un);
                            if (ind >= 0)
                            {
                                if (ind > i)
                                {
                                    sgroups.RemoveAt(ind);
                                    sgroups.Insert(i, un);
                                }
                            }

                        }
                    }
                    if (unor != (Node)sgroups[i])
                    {
                        i--;
                    }
                }

                // Fragments left with Sgroups but no atoms are removed before reassignment. The
                // index check guards against the list shrinking while fragments are destroyed.
                ArrayList allFragments = molecule.GetChildrenOfType(Fragment.OTYPE);
                if (allFragments != null)
                {
                    for (int i = allFragments.Count - 1; i >= 0; i--)
                    {
                        if ((i) < allFragments.Count)
                        {
                            Fragment frag = allFragments[i] as Fragment;
                            if (frag.AtomCount <= 0 && frag.SgroupCount > 0)
                            {
                                frag.DestroyOnly();
                            }
                        }
                    }
                }

                // Each Sgroup is detached from every top-level fragment of the molecule, so the
                // assignment below starts from a clean state.
                foreach (Sgroup sgroup in sgroups)
                {
                    ArrayList sgroupParents = sgroup.GetParentsOfType(Fragment.OTYPE);
                    if (sgroupParents != null)
                    {
                        for (int i = sgroupParents.Count - 1; i >= 0; i--)
                        {
                            if (i < sgroupParents.Count)
                            {
                                Node sgroupFrag = (Node)sgroupParents[i];
                                if (molecule.HasChild(sgroupFrag))
                                {
                                    sgroupFrag.RemoveChild(sgroup);
                                }
                            }
                        }
                    }
                }

                // Each Sgroup is placed according to the top-level fragments it touches. SUP
                // Sgroups are placed in one surviving fragment. Bonded Sgroups touching a single
                // fragment, and DAT, SUP or LINKNODE Sgroups touching exactly one, go into that
                // fragment. Other Sgroups spanning several fragments nest those fragments under
                // one fragment.
                foreach (Sgroup sgroup in sgroups)
                {
                    string sgType = sgroup.GetStringProperty(Sgroup.TYPE);
                    ArrayList sgFragments = GetSgroupFragments(sgroup, molecule);

                    if ("SUP".Equals(sgroup.Type))
                    {

                        // For SUP, every fragment after the first whose atoms all belong to the
                        // Sgroup is dropped from the candidates. A fragment without atoms also
                        // counts as contained.
                        for (int i = sgFragments.Count - 1; i >= 1; i--)
                        {
                            bool isIdentical = true;
                            ArrayList fragAtoms = (sgFragments[i] as Fragment).GetChildrenOfType(Atom.OTYPE);
                            if (fragAtoms != null)
                            {
                                foreach (Atom at in fragAtoms)
                                {
                                    isIdentical = sgroup.HasChild(at);
                                    if (!isIdentical)
                                    {
                                        break;
                                    }
                                }
                            }
                            if (isIdentical)
                            {
                                sgFragments.RemoveAt(i);
                            }
                        }

                        // A SUP without bonds goes to the parent fragment of its only candidate,
                        // unless that parent sits under a ReactionArrow. With bonds it goes
                        // straight into the candidate.
                        if (sgFragments.Count == 1)
                        {
                            Fragment frag = (Fragment)sgFragments[0];
                            if (sgroup.BondCount == 0)
                            {
                                Fragment oldFrag = frag.GetParent(OTYPE) as Fragment;
                                if (oldFrag != null && oldFrag.GetParent(ReactionArrow.OTYPE) == null)
                                {
                                    oldFrag.AddChild(sgroup);
                                }
                                else
                                {
                                    frag.AddChild(sgroup);
                                }
                            }
                            else
                            {
                                frag.AddChild(sgroup);
                            }
                        }
                    }
                    else if (((sgroup.BondCount > 0 && sgFragments.Count == 1)) || (("DAT".Equals(sgroup.Type) || "SUP".Equals(sgroup.Type) || "LINKNODE".Equals(sgType)) && sgFragments.Count > 0))
                    {
                        // When a DAT, SUP or LINKNODE Sgroup touches several fragments, this
                        // branch attaches it to none of them.
                        if (sgFragments.Count == 1)
                        {
                            ((Fragment)sgFragments[0]).AddChild(sgroup);
                        }
                    }
                    else if (!("DAT".Equals(sgroup.Type) || "SUP".Equals(sgroup.Type)))
                    {
                        // The fragment holding the Sgroup's first bond becomes dominant. It
                        // receives the Sgroup, and every other candidate that is not already below
                        // it is nested under it.
                        if (sgroup.BondCount > 0 && sgFragments.Count > 1)
                        {
                            Bond firstBond = sgroup.Bonds[0] as Bond;
                            Fragment dominantFrag = null;
                            foreach (Fragment f in sgFragments)
                            {
                                if (f.HasChild(firstBond))
                                {
                                    dominantFrag = f;
                                    break;
                                }
                            }

                            if (dominantFrag != null)
                            {
                                dominantFrag.AddChild(sgroup);
                                foreach (Fragment f in sgFragments)
                                {
                                    if (dominantFrag != f && !dominantFrag.HasDescendant(f, OTYPE))
                                    {
                                        dominantFrag.AddFragmentAsChild(f, molecule);
                                    }
                                }
                            }
                        }
                        else
                        {
                            // handles strange circumstances of an Sgroup containing Sgroups containing Atoms?
                            ArrayList children = sgroup.GetChildrenOfType(Sgroup.OTYPE);
                            // Creates a new container fragment in the molecule for the Sgroup.
                            // Fragments of its child Sgroups and its own candidate fragments are
                            // nested under the container, unless one of their parents is already
                            // inside it.
                            if ((children != null && children.Count > 0) || sgFragments.Count > 0)
                            {
                                Fragment dummyFragment = new Fragment();
                                molecule.AddChild(dummyFragment);
                                dummyFragment.AddChild(sgroup);
                                if (children != null && children.Count > 0)
                                {
                                    foreach (Sgroup child in children)
                                    {
                                        ArrayList fragments = child.GetParentsOfType(OTYPE);
                                        if (fragments != null)
                                        {
                                            foreach (Fragment fragment_i in fragments)
                                            {
                                                if (molecule.HasChild(fragment_i) && dummyFragment != fragment_i)
                                                {
                                                    dummyFragment.AddFragmentAsChild(fragment_i, molecule);
                                                }
                                            }
                                        }
                                    }
                                }
                                foreach (Fragment frag in sgFragments)
                                {
                                    bool subFragmentNotProcessed = true;
                                    ArrayList frags1 = frag.GetParentsOfType(OTYPE);
                                    if (frags1 != null)
                                    {
                                        foreach (Fragment fragP in frags1)
                                        {
                                            if (dummyFragment.HasDescendant(fragP, OTYPE))
                                            {
                                                subFragmentNotProcessed = false;
                                            }
                                        }
                                    }
                                    if (subFragmentNotProcessed)
                                    {
                                        dummyFragment.AddFragmentAsChild(frag, molecule);
                                    }
                                }
                            }
                        }
                    }
                }

                ArrayList unBondedArrayList = null;
                foreach (Sgroup sgroup in sgroups)
                {
                    // Collects non-DAT Sgroups with atoms but no bonds whose fragment is
                    // top-level, or whose only parent fragment sits under a ReactionArrow.
                    if (sgroup.Type != "DAT" && sgroup.AtomCount > 0 && sgroup.BondCount <= 0)
                    {
                        Fragment frag = sgroup.GetParentInGivenParent(OTYPE, molecule) as Fragment;
                        if (frag != null && (frag.GetParent(OTYPE) == null || ((frag.GetParentsOfType(OTYPE).Count <= 1) && frag.GetParent(OTYPE).GetParent(ReactionArrow.OTYPE) != null)))
                        {
                            if(unBondedArrayList == null)
                            {
                                unBondedArrayList = new ArrayList();
                            }
                            unBondedArrayList.Add(sgroup);
                        }
                    }
                }

                // For each pair in different fragments where one Sgroup contains the other's first
                // atom, the fragment of the larger Sgroup takes the other fragment as a child. On
                // a tie or smaller size, fj takes fi unless fi already holds fj.
                if (unBondedArrayList != null && unBondedArrayList.Count > 1)
                {
                    for (int i = 0; i < unBondedArrayList.Count; i++)
                    {
                        Sgroup sgi = unBondedArrayList[i] as Sgroup;
                        Atom ati = sgi.Atoms[0] as Atom;
                        Fragment fi = sgi.GetParentInGivenParent(OTYPE, molecule) as Fragment;
                        for (int j = i + 1; j < unBondedArrayList.Count; j++)
                        {
                            Sgroup sgj = unBondedArrayList[j] as Sgroup;
                            Atom atj = sgj.Atoms[0] as Atom;
                            Fragment fj = sgj.GetParentInGivenParent(OTYPE, molecule) as Fragment;
                            if (fi == fj)
                            {
                                continue;
                            }
                            if (sgj.HasChild(ati) || sgi.HasChild(atj))
                            {
                                if (sgi.AtomCount > sgj.AtomCount)
                                {
                                    fi.AddFragmentAsChild(fj, molecule);
                                }
                                else if (fi != null && !fi.HasChild(fj))
                                {
                                    fj.AddFragmentAsChild(fi, molecule);
                                }
                            }
                        }
                    }
                }

                // DAT Sgroups that still have no fragment inside the molecule join the fragment of
                // their parent Sgroup.
                foreach (Sgroup sgroup in sgroups)
                {
                    if (sgroup.Type == "DAT" && sgroup.GetParentInGivenParent(OTYPE, molecule) == null)
                    {
                        Sgroup parentgroup = sgroup.GetParent(Sgroup.OTYPE) as Sgroup;
                        if (parentgroup != null)
                        {
                            Node parentfrag = parentgroup.GetParentInGivenParent(Fragment.OTYPE, molecule) as Fragment;
                            if (parentfrag != null)
                            {
                                parentfrag.AddChild(sgroup);
                            }
                        }
                    }
                }
                
                // Contracted SUP Sgroups merge their fragments last, after every Sgroup has been
                // placed. The index check guards against the list shrinking during the merge.
                for (int i = sgroups.Count - 1; i >= 0; i--)
                {
                    if (i < sgroups.Count)
                    {
                        Sgroup sgbr = sgroups[i] as Sgroup;
                        if (sgbr.Type.Equals("SUP") && !sgbr.ExpandedFlag)
                        {
                            sgbr.MergeFragmentsOnContract();
                        }
                    }
                }

            }
        }



        /// <summary>
        /// Builds the list of molecule-level fragments that hold the Sgroup's bonds, then its
        /// atoms, then its parent Sgroups, then its child Sgroups, without duplicates and in the
        /// order they are found. The first entry comes from the bonds whenever there are any. An
        /// empty list is returned, not null.
        /// </summary>
        private static ArrayList GetSgroupFragments(Sgroup sgroup, Molecule molecule)
        {
            ArrayList sgFragments = new ArrayList();

            if (sgroup.BondCount > 0)
            {
                foreach (Bond b in sgroup.Bonds)
                {
                    ArrayList frags = b.GetParentsOfType(Fragment.OTYPE);

                    if (frags != null && frags.Count > 0)
                    {
                        foreach (Fragment frag in frags)
                        {
                            if (molecule.HasChild(frag) &&  !sgFragments.Contains(frag))
                            {
                                sgFragments.Add(frag);
                            }
                        }
                    }
                }
            }

            if (sgroup.AtomCount > 0)
            {
                foreach (Atom at in sgroup.Atoms)
                {
                    ArrayList frags = at.GetParentsOfType(Fragment.OTYPE);
                    if (frags != null && frags.Count > 0)
                    {
                        foreach (Fragment frag in frags)
                        {
                            if (molecule.HasChild(frag) && !sgFragments.Contains(frag))
                            {
                                sgFragments.Add(frag);
                            }
                        }
                    }
                }
            }

            ArrayList childrenWithParents = sgroup.GetParentsOfType(Sgroup.OTYPE);
            if (childrenWithParents != null)
            {
                foreach (Sgroup sg_i in childrenWithParents)
                {
                    ArrayList frags = sg_i.GetParentsOfType(Fragment.OTYPE);
                    if (frags != null && frags.Count > 0)
                    {
                        foreach (Fragment frag in frags)
                        {
                            if (molecule.HasChild(frag) && !sgFragments.Contains(frag))
                            {
                                sgFragments.Add(frag);
                            }
                        }
                    }
                }
            }

            ArrayList allChildren = sgroup.GetChildrenOfType(Sgroup.OTYPE);
            if (allChildren != null)
            {
                foreach (Sgroup child in allChildren)
                {
                    ArrayList frags = child.GetParentsOfType(Fragment.OTYPE);
                    if (frags != null && frags.Count > 0)
                    {
                        foreach (Fragment frag in frags)
                        {
                            if (molecule.HasChild(frag) && !sgFragments.Contains(frag))
                            {
                                sgFragments.Add(frag);
                            }
                        }
                    }
                }
            }
            return sgFragments;
        }

        /// <summary>
        /// Returns the first unvisited sequence abbreviation of the fragment.
        /// </summary>
        /// <param name="visited"></param>
        public Sgroup GetFirstSeqence(Hashtable visited)
        {
            // Returns the lowest SequenceID among unvisited sequence abbreviations, scanning
            // children only up to the first abbreviation whose ID is 0 or less. Without such a
            // match it falls back to open ends. A left-open forward abbreviation is chosen, with
            // later ones that are not also right-open replacing it. A right-open reverse one is
            // chosen only when nothing was picked yet, or when it is not left-open and no
            // left-open pick exists.
            ArrayList coords = GetChildrenOfType(Sgroup.OTYPE);
            Sgroup up = null;
            if (coords != null && coords.Count > 0)
            {
                foreach (Sgroup sg in coords)
                {
                    if (sg.IsSequenceAbbreviation() && sg.SequenceID <= 0)
                    {
                        break;
                    }

                    if (sg.IsSequenceAbbreviation())
                    {
                        if (visited == null || visited[sg] == null)
                        {
                            if (up == null)
                            {
                                up = sg;
                            }
                            else
                            {
                                if (up.SequenceID > sg.SequenceID)
                                {
                                    up = sg;
                                }
                            }
                        }
                    }
                }
            }
            // An ID-based choice takes priority over the open-end rules below.
            if (up != null)
            {
                return up;
            }
            Sgroup tm = null;
            foreach (Sgroup sg in coords)
            {
                if (sg.IsSequenceAbbreviation() && !visited.Contains(sg))
                {
                    bool isReverse = Sgroup.IsReverseDirectionalSequence(sg);
                    bool isLeft = sg.IsSequenceLeftOpen();
                    bool isRight = sg.IsSequenceRightOpen();
                    if (isLeft && !isReverse)
                    {
                        if (tm == null || !isRight)
                        {
                            up = sg;
                            tm = sg;
                        }
                    }
                    else if (isRight & isReverse)
                    {
                        if (up == null || (tm == null && !isLeft))
                        {
                            up = sg;
                        }
                    }
                }
            }
            return up;
        }



        /// <summary>
        /// Returns the sequence abbreviation with the highest sequence id.
        /// </summary>
        public Sgroup GetLastSeqence()
        {
            // Returns the highest SequenceID among sequence abbreviations, but null as soon as one
            // of them has an ID of 0 or less. Example: IDs 3, 7, 5 give 7, while 3 followed by 0
            // gives null.
            ArrayList coords = GetChildrenOfType(Sgroup.OTYPE);
            Sgroup up = null;
            if (coords != null && coords.Count > 0)
            {
                foreach (Sgroup sg in coords)
                {
                    if (sg.IsSequenceAbbreviation() && sg.SequenceID <= 0)
                    {
                        return null;
                    }
                    if (sg.IsSequenceAbbreviation())
                    {
                        if (up == null)
                        {
                            up = sg;
                        }
                        else if (up.SequenceID < sg.SequenceID)
                        {
                            up = sg;
                        }
                    }
                }
            }
            return up;

        }
        /// <summary>
        /// Returns the sequence abbreviation with the lowest sequence id.
        /// </summary>
        public Sgroup GetFirstSeqence()
        {
            // Lowest-ID counterpart of GetLastSeqence, with the same rule that any ID of 0 or less
            // gives null. Unlike the overload above, visited Sgroups are not skipped.
            ArrayList coords = GetChildrenOfType(Sgroup.OTYPE);
            Sgroup up = null;
            if (coords != null && coords.Count > 0)
            {
                foreach (Sgroup sg in coords)
                {
                    if (sg.IsSequenceAbbreviation() && sg.SequenceID <= 0)
                    {
                        return null;
                    }
                    if (sg.IsSequenceAbbreviation())
                    {
                        if (up == null)
                        {
                            up = sg;
                        }
                        else
                        {
                            if (up.SequenceID > sg.SequenceID)
                            {
                                up = sg;
                            }
                        }
                    }
                }
            }
            return up;
        }
        /// <summary>
        /// Finds the unvisited non-linker sequence abbreviation with the smallest centre y,
        /// allowing a tolerance of BaseSequenceHeight / 10. Within that tolerance the smaller x
        /// wins. Example: with a tolerance of 2, centres (5, 10) and (3, 11) differ by 1 in y, so
        /// (3, 11) is chosen for its smaller x.
        /// </summary>
        public Sgroup GetUpperLeftSeqence(Hashtable visited, double bondLength)
        {
            ArrayList coords = GetChildrenOfType(Sgroup.OTYPE);
            Sgroup up = null;
            if (coords != null && coords.Count > 0)
            {
                Point3d tp = null;
                foreach (Sgroup sg in coords)
                {
                    if (sg.IsSequenceAbbreviation())
                    {
                        if (visited == null || visited[sg] == null)
                        {
                            if (!sg.IsSequenceLinker())
                            {
                                Point3d c = sg.GetCenterPosition();
                                if (tp == null)
                                {
                                    tp = new Point3d(c);
                                    up = sg;
                                }
                                else
                                {
                                    if (tp.y > (c.y + Sgroup.BaseSequenceHeight / 10.0)
                                        || (tp.x > c.x && Math.Abs(tp.y - c.y) < Sgroup.BaseSequenceHeight / 10.0))
                                    {
                                        tp = new Point3d(c);
                                        up = sg;
                                    }
                                }
                            }
                        }
                    }
                }
                // From that Sgroup the walk moves backwards along the chain (forwards for reverse
                // chains) while the neighbour is a non-linker abbreviation. It stops before a
                // neighbour that has a larger y beyond the tolerance, or that sits in the same row
                // with a larger x.
                if (up != null)
                {
                    Sgroup current = up;
                    Sgroup ns = Sgroup.IsReverseDirectionalSequence(current, bondLength) ? current.GetAbbrevAfter() : current.GetAbbrevPrevious();
                    while (true)
                    {
                        if (ns == null)
                        {
                            break;
                        }
                        if (ns.IsSequenceAbbreviation() && !ns.IsSequenceLinker())
                        {
                            up = ns;
                            ns = Sgroup.IsReverseDirectionalSequence(ns, bondLength) ? ns.GetAbbrevAfter() : ns.GetAbbrevPrevious();
                            if (ns == null)
                            {
                                break;
                            }
                            Point3d p1 = ns.GetCenterPosition();
                            Point3d p2 = up.GetCenterPosition();

                            if (p1.y > p2.y + Sgroup.BaseSequenceHeight / 10.0 || (p1.y >= p2.y - Sgroup.BaseSequenceHeight / 10.0 && p1.x > p2.x))
                            {
                                break;
                            }
                        }
                        else
                        {
                            break;
                        }
                    }
                }
            }
            return up;
        }
        // 3D
        public static void Add3DToFragment(Molecule molecule)
        {
            // Features are sorted by how deeply they nest other features, so features on plain
            // atoms are handled before features built on them. Each feature's basis objects decide
            // which top-level fragments it touches. Those fragments are merged into the first one,
            // and the feature moves into that fragment.
            ArrayList f3ds = molecule.GetChildrenOfType(Feature3D.OTYPE);
            if (f3ds != null)
            {
                f3ds = (ArrayList)f3ds.Clone();
                f3ds.Sort(new ComparerOf3dNestings());

                foreach (Feature3D obj in f3ds)
                {
                    ArrayList bObjs = obj.BasisObjects;

                    // For an exclusion sphere, the allowed atoms plus the first basis object are
                    // used instead of the basis list. A copy is taken, so the stored property is
                    // not extended.
                    if (obj.Type == Feature3D.CALSARIX3D_EXCLUSION_SPHERE)
                    {
                        ArrayList allowedAtoms = obj.GetProperty(Feature3D.EXCLUSION_SPHERE_ALLOWED_ATOMS) as ArrayList;
                        if (allowedAtoms != null && allowedAtoms.Count > 0)
                        {
                            allowedAtoms = allowedAtoms.Clone() as ArrayList;
                            if (bObjs != null && bObjs.Count > 0)
                            {
                                allowedAtoms.Add(bObjs[0]);
                            }
                            bObjs = allowedAtoms;
                        }
                    }

                    if (bObjs != null)
                    {
                        ArrayList touchedFragments = new ArrayList();
                        foreach (Node n in bObjs)
                        {
                            Fragment f = n.GetParentInGivenParent(Fragment.OTYPE, molecule) as Fragment;
                            // only place the frag once into the list
                            if (f != null && !touchedFragments.Contains(f))
                            {
                                touchedFragments.Add(f);
                            }
                        }

                        if (touchedFragments.Count > 1)
                        {
                            Fragment dominantFragment = touchedFragments[0] as Fragment;
                            // Merges run from the last touched fragment down to the second. The
                            // index check guards against the list changing during a merge.
                            for (int i = touchedFragments.Count - 1; i >= 1; i--)
                            {
                                if (i < touchedFragments.Count)
                                {
                                    Fragment f = touchedFragments[i] as Fragment;
                                    AddFragment(dominantFragment, f);
                                }
                            }
                        }
                        if (touchedFragments.Count >= 1)
                        {
                            Fragment dominantFragment = touchedFragments[0] as Fragment;
                            Node parent = obj.GetParentInGivenParent(Fragment.OTYPE, molecule);
                            // The feature is re-parented only when its current fragment differs
                            // from the dominant one, and it is removed from the old fragment after
                            // being added to the new.
                            if (parent == null || parent != dominantFragment)
                            {
                                dominantFragment.AddChild(obj);
                                if (parent != null)
                                {
                                    parent.RemoveChild(obj);
                                }
                            }
                        }
                    }
                }
            }
        }

        // structures that are built as 3D models should show as 2D in OTHER orientations
        // so here we check for that to set the structure as a model now back in plain 2D
        private static void Set3DModel(ArrayList fragments, Molecule mol)
        {
            // Only for molecules marked as models: each fragment in which every atom, sub-fragment
            // atoms included, has original coordinates is flagged as a model too.
            if (mol.IsAModel)
            {
                if (fragments != null)
                {
                    foreach (Fragment f in fragments)
                    {
                        if (f.AllHasOrigCoords())
                        {
                            f.IsAModel = true;
                        }
                    }
                }
            }

        }
        /// <summary>
        /// Returns false when AtomsAll gives null, and false at the first atom without
        /// OriginalCoords.
        /// </summary>
        public bool AllHasOrigCoords()
        {
            ArrayList atoms = AtomsAll;
            if (atoms != null)
            {
                foreach (Atom a in atoms)
                {
                    if (a.OriginalCoords == null)
                    {
                        return false;
                    }
                }
                return true;
            }
            return false;
        }

        /// <summary>
        /// Nests child under this fragment without creating a loop. It returns early when child is
        /// already below this. Child is detached from parents that lie below this, and direct
        /// children of this that are also below child are released, so they stay reachable only
        /// through child.
        /// </summary>
        private void AddFragmentAsChild(Fragment child, Molecule molecule)
        {
            if (HasDescendant(child, OTYPE))
            {
                return;
            }

            ArrayList fParentList = child.GetParentsOfType(OTYPE);
            if (fParentList != null)
            {
                for (int i = fParentList.Count - 1; i >= 0; i--)
                {
                    if (i < fParentList.Count)
                    {
                        Fragment f = fParentList[i] as Fragment;
                        if (f.HasDescendant(this, OTYPE))
                        {
                            f.RemoveChild(child);
                        }
                    }
                }
            }

            ArrayList fChildrenList = child.GetDescendants(OTYPE, OTYPE);
            if (fChildrenList != null)
            {
                foreach (Fragment f in fChildrenList)
                {
                    if (f.HasParent(this))
                    {
                        this.RemoveChild(f);
                    }
                }
            }

            // If a sub-fragment of child is already below this, the nesting is handed to that
            // sub-fragment's parent that lies below this, which ends the call here.
            ArrayList children = child.GetChildrenOfType(OTYPE);
            if (children != null)
            {
                foreach (Fragment f in children)
                {
                    if (this.HasDescendant(f, OTYPE))
                    {
                        ArrayList parents = f.GetParentsOfType(OTYPE);
                        if (parents != null)
                        {
                            foreach (Fragment g in parents)
                            {
                                if (this.HasDescendant(g, OTYPE))
                                {
                                    g.AddFragmentAsChild(child, molecule);
                                    return;
                                }
                            }
                        }
                    }
                }
            }

            // Top-level parents of child that hang under a ReactionArrow or an Rgroup get this
            // fragment in place of child, so child remains reachable from them through this.
            if (fParentList != null)
            {
                for (int i = fParentList.Count - 1; i >= 0; i--)
                {
                    Fragment f = fParentList[i] as Fragment;
                    if (molecule.HasChild(f) && f.GetParent(ReactionArrow.OTYPE) != null)
                    {
                        f.RemoveChild(child);
                        f.AddChild(this);
                    }
                    else if (molecule.HasChild(f) && f.GetParent(Rgroup.OTYPE) != null)
                    {
                        f.RemoveChild(child);
                        f.AddChild(this);
                    }
                }
            }
            Node rg = null;
            // An Rgroup that holds child directly holds this fragment instead.
            if ((rg = child.GetParent(Rgroup.OTYPE)) != null)
            {
                rg.RemoveChild(child);
                rg.AddChild(this);
            }
            AddChild(child);
        }

        /// <summary>
        /// Builds the fragments of the molecule when needed and assigns the
        /// 3D features, Sgroups and R-group members to them.
        /// </summary>
        /// <param name="molecule">fragment's molecule parent</param>
        public static void PerceiveFragments(Molecule molecule)
        {
            // Rebuilds fragments only when NeedFragmentPerception says so. Otherwise it only
            // merges fragments split across ring bonds. In both cases it then updates fragment
            // groups, 3D features, model flags, Sgroup placement, R-group children, stereo and CYS
            // sequence display.
            if (molecule == null)
            {
                return;
            }
            if (NeedFragmentPerception(molecule))
            {
                Hashtable visited = new Hashtable();
                ArrayList atoms = molecule.Atoms;
                if (atoms != null)
                {
                    for (int i = 0; i < atoms.Count; i++)
                    {
                        Atom atom = (Atom)atoms[i];
                        if (visited[atom] == null)
                        {
                            Fragment newFragment = new Fragment();

                            molecule.AddChild(newFragment);
                            PropagateFragmentSearch(atom, newFragment, visited, molecule);
                        }
                    }
                }
                else if (molecule.GetChild(NoStruct.OTYPE) != null)
                {
                    //// did not find any atoms so a noStruct fragment
                    Fragment newFragment = new Fragment();
                    // A molecule without atoms gets a single fragment holding the first NoStruct
                    // child only.
                    molecule.AddChild(newFragment);
                    newFragment.AddChild(molecule.GetChild(NoStruct.OTYPE));
                }
                else if (molecule.GetChild(ReagentText.OTYPE) != null)
                {
                    //// did not find any atoms so a ReagentText fragment
                    Fragment newFragment = new Fragment();
                    // Failing that, a single fragment holds the first ReagentText child.
                    molecule.AddChild(newFragment);
                    newFragment.AddChild(molecule.GetChild(ReagentText.OTYPE));
                }
                
                ArrayList us = molecule.GetChildrenOfType(Sgroup.OTYPE);
                if (us != null)
                {
                    // Each Sgroup merges its fragments on contraction.
                    foreach (Sgroup sg in us)
                    {
                        sg.MergeFragmentsOnContract();
                    }
                }
            }
            else
            {
                // aromatic ring bonds usually have the second atom
                // in the adjoining fragment
                ArrayList ringBonds = Molecule.FindRingBonds(molecule);
                if (ringBonds != null && ringBonds.Count > 0)
                {
                    foreach (Bond b in ringBonds)
                    {
                        Atom at1 = b.GetAtom(0);
                        Atom at2 = b.GetAtom(1);
                        Fragment frag1 = (Fragment)at1.GetParentInGivenParent(OTYPE, molecule);
                        Fragment frag2 = (Fragment)at2.GetParentInGivenParent(OTYPE, molecule);
                        if (frag1 != null & frag2 != null && frag1 != frag2)
                        {
                            AddFragment(frag1, frag2);
                        }
                    }
                }
            }

            ArrayList newfrags = molecule.GetChildrenOfType(Fragment.OTYPE);

            // Passing false means group fragments are left as they are while a reaction arrow is
            // in layout mode.
            UpdateFragmentGroup(molecule, false);
            Add3DToFragment(molecule);
            Set3DModel(newfrags, molecule);
            AddSgroupToFragment(molecule.GetChildrenOfType(Sgroup.OTYPE), molecule);
            RestoreRgroupChildren(molecule);
            molecule.RebuildAndUpdateStereo(false);

            //Just in case we have CYS sequences
            molecule.ConvertCysSequenceRepresentationOnRead();
        }

        /// <summary>
        /// Replaces fragments marked as groups by a fragment group holding the
        /// fragments that share their atoms.
        /// </summary>
        public static void UpdateFragmentGroup(Molecule mol, bool force)
        {
            // Each group fragment with atoms collects the other top-level fragments that share its
            // atoms. With two or more, a FragmentGroup replaces the group fragment. With exactly
            // one, that member is destroyed and the group flag is cleared, keeping the group
            // fragment.
            ArrayList fragments = mol.GetChildrenOfType(OTYPE);
            if (fragments == null)
            {
                return;
            }
            ReactionArrow arrow = mol.GetChild(ReactionArrow.OTYPE) as ReactionArrow;
            if (arrow != null && arrow.Layout && !force)
            {
                return;
            }
            for (int i = fragments.Count - 1; i >= 0; i--)
            {
                Fragment groupFrag = (Fragment)fragments[i];
                if (groupFrag.IsGroup && groupFrag.AtomCount > 0)
                {
                    ArrayList memberFrags = new ArrayList();
                    foreach (Atom atom in groupFrag.Atoms)
                    {
                        foreach (Fragment f in atom.GetParentsOfType(OTYPE))
                        {
                            if (f != groupFrag && mol.HasChild(f) && memberFrags.IndexOf(f) < 0)
                            {
                                memberFrags.Add(f);
                            }
                        }
                    }
                    if (memberFrags.Count > 1)
                    {
                        // With force, a grouping is skipped when any non-DAT Sgroup on a member's
                        // atoms spans no more fragments than the members plus one. Example: 3
                        // members and an Sgroup spanning 4 fragments gives 4 >= 4, so it is
                        // skipped; spanning 5 would not skip.
                        if (force)
                        {
                            bool skip = false;
                            for (int j = memberFrags.Count - 1; j >= 0; j--)
                            {
                                ArrayList sgroups = GetSgroupFromAtom(memberFrags[j] as Fragment);
                                if (sgroups != null)
                                {
                                    foreach (Sgroup sg in sgroups)
                                    {
                                        ArrayList sgFragments = GetSgroupFragments(sg, mol);
                                        if (memberFrags.Count + 1 >= sgFragments.Count)
                                        {
                                            skip = true;
                                            break;
                                        }
                                    }
                                }
                                if (skip)
                                {
                                    break;
                                }
                            }
                            if (skip)
                            {
                                continue;
                            }
                        }

                        FragmentGroup fragmentGroup = new FragmentGroup();
                        mol.AddChild(fragmentGroup);
                        foreach (Fragment member in memberFrags)
                        {
                            ArrayList parentTypes = groupFrag.ParentsTypes;
                            if (parentTypes != null)
                            {
                                foreach (NodeProperty type in parentTypes)
                                {
                                    ArrayList parents = groupFrag.GetParentsOfType(type);
                                    if (parents != null)
                                    {
                                        for (int k = 0; k < parents.Count; k++)
                                        {
                                            Node parent = (Node)parents[k];
                                            // Each member takes the group fragment's place among a
                                            // Fragment, Rgroup or RgroupFragmentInfo parent's
                                            // fragment children.
                                            if (parent is Fragment || parent is Rgroup || parent is RgroupFragmentInfo)
                                            {
                                                // keep the position of the group among its siblings
                                                ArrayList siblings = parent.GetChildrenOfType(OTYPE);
                                                // Example: siblings [A, G, B, C] with group G at
                                                // index 1: B and C are removed, the member M is
                                                // added, and B and C are re-added, giving [A, G, M,
                                                // B, C]. If G is not found, the index is -1, so
                                                // every sibling is moved after the member.
                                                int index = siblings.IndexOf(groupFrag);
                                                ArrayList following = new ArrayList();
                                                for (int m = siblings.Count - 1; m > index; m--)
                                                {
                                                    Fragment sibling = siblings[m] as Fragment;
                                                    parent.RemoveChild(sibling);
                                                    following.Insert(0, sibling);
                                                }
                                                parent.AddChild(member);
                                                if (following.Count > 0)
                                                {
                                                    parent.AddArrayListOfChildren(OTYPE, following, false);
                                                }
                                            }
                                            // Rgroup parents also hold the new FragmentGroup,
                                            // once.
                                            if (parent is Rgroup && !fragmentGroup.HasParent(parent))
                                            {
                                                parent.AddChild(fragmentGroup);
                                            }
                                        }
                                    }
                                }
                            }
                            fragmentGroup.AddChild(member);
                        }
                        // The group fragment is removed gently once all members have been placed,
                        // so its atoms stay with the members.
                        groupFrag.GentleDestroy();
                    }
                    else if (memberFrags.Count == 1)
                    {
                        (memberFrags[0] as Fragment).GentleDestroy();
                        groupFrag.IsGroup = false;
                    }
                }
            }
        }

        /// <summary>
        /// Returns the distinct non-DAT Sgroups containing any atom of the fragment, or null when
        /// there are no atoms or no such Sgroups.
        /// </summary>
        private static ArrayList GetSgroupFromAtom(Fragment frag)
        {
            ArrayList sgroups = null;
            if (frag.AtomCount <= 0)
            {
                return null;
            }
            foreach (Atom atom in frag.Atoms)
            {
                ArrayList parents = atom.GetParentsOfType(Sgroup.OTYPE);
                if (parents != null)
                {
                    foreach (Sgroup sg in parents)
                    {
                        if (sg.Type != "DAT")
                        {
                            if (sgroups == null)
                            {
                                sgroups = new ArrayList();
                            }
                            if (!sgroups.Contains(sg))
                            {
                                sgroups.Add(sg);
                            }
                        }
                    }
                }
            }
            return sgroups;
        }

        /// <summary>
        /// Reduced form of UpdateFragmentGroup that handles only the single-member case. Fragments
        /// in a direct parent or child relation with the group fragment are not counted as members.
        /// </summary>
        public static void UpdateFragmentGroupI(Molecule mol)
        {
            ArrayList fragments = mol.GetChildrenOfType(OTYPE);
            if (fragments == null)
            {
                return;
            }
            for (int i = fragments.Count - 1; i >= 0; i--)
            {
                Fragment groupFrag = (Fragment)fragments[i];
                if (groupFrag.IsGroup && groupFrag.AtomCount > 0)
                {
                    ArrayList memberFrags = new ArrayList();
                    foreach (Atom atom in groupFrag.Atoms)
                    {
                        foreach (Fragment f in atom.GetParentsOfType(OTYPE))
                        {
                            if (f != groupFrag && mol.HasChild(f) && !groupFrag.HasChild(f) && !f.HasChild(groupFrag) && memberFrags.IndexOf(f) < 0)
                            {
                                memberFrags.Add(f);
                            }
                        }
                    }
                    if (memberFrags.Count == 1)
                    {
                        (memberFrags[0] as Fragment).GentleDestroy();
                        groupFrag.IsGroup = false;
                    }
                }
            }
        }

        /// <summary>
        /// Returns true when the molecule has no fragments, or when a non-reagent group fragment
        /// has no sub-fragments. A group fragment whose first atom also belongs to another
        /// top-level fragment returns false at once, even if a later group fragment would have
        /// needed perception.
        /// </summary>
        private static bool NeedFragmentPerception(Molecule molecule)
        {
            ArrayList fragments = molecule.GetChildrenOfType(OTYPE);
            if (fragments == null || fragments.Count <= 0)
            {
                return true;
            }
            bool needed = false;
            foreach (Fragment frag in fragments)
            {
                if (frag.IsGroup && !frag.IsReagent)
                {
                    ArrayList subFrags = frag.GetChildrenOfType(OTYPE);
                    if (subFrags == null || subFrags.Count <= 0)
                    {
                        needed = true;
                        break;
                    }
                    if (frag.AtomCount > 0)
                    {
                        foreach (Fragment f in (frag.Atoms[0] as Atom).GetParentsOfType(OTYPE))
                        {
                            if (f != frag && molecule.HasChild(f))
                            {
                                return false;
                            }
                        }
                    }
                }
            }
            return needed;
        }

        /// <summary>
        /// Returns the first fragment parent of obj that appears in currentFrags, or null when the
        /// list or the parents are missing.
        /// </summary>
        private static Fragment GetCurrentFragParent(ChemObject obj, ArrayList currentFrags)
        {
            if (currentFrags != null)
            {
                ArrayList parents = obj.GetParentsOfType(OTYPE);
                if (parents != null)
                {
                    foreach (Fragment f in parents)
                    {
                        if (currentFrags.IndexOf(f) >= 0)
                        {
                            return f;
                        }
                    }
                }
            }
            return null;
        }

        // Determines which frag should be considered the top parent frag.
        public Fragment GetTopFragParent()
        {
            // Climbs fragment parents up to the highest one that is not attached to a
            // ReactionArrow. When the direct parent already hangs under an arrow, or there is no
            // parent fragment, the fragment itself is returned.
            Fragment curr_frag = GetParent(OTYPE) as Fragment;
            if (curr_frag != null && curr_frag.GetParent(ReactionArrow.OTYPE) != null)
            {
                curr_frag = null;
            }

            while (curr_frag != null)
            {
                Node f_par = curr_frag.GetParent(OTYPE);
                if (f_par != null && f_par.GetParent(ReactionArrow.OTYPE) == null)
                {
                    curr_frag = f_par as Fragment;
                }
                else
                {
                    break;
                }
            }

            if (curr_frag == null)
            {
                return this;
            }
            else
            {
                return curr_frag;
            }
        }

        /// <summary>
        /// Adds the atom, its bonds and all connected atoms to the fragment.
        /// </summary>
        /// <returns>Number of atoms added</returns>
        public static int PropagateFragmentSearch(Atom atom, Node fragment, Hashtable visited, Molecule molecule)
        {
            // Depth-first search that adds the atom, its bonds and every atom reachable through
            // bonds or multi-end child atoms to the fragment. It returns the number of atoms
            // added. Hashtable.Add throws for a key already present, so callers must pass an atom
            // that is not yet visited. Example: chain A-B-C seeded at A returns 3.
            int atomCount = 1;
            visited.Add(atom, true);
            // If the atom sits in a FragmentGroup but has no fragment in this molecule yet, the
            // fragment takes the atom's place in that group.
            FragmentGroup thisFrGroup = (FragmentGroup)atom.GetParentInGivenParent(FragmentGroup.OTYPE, molecule);
            if (thisFrGroup != null)
            {
                if (atom.GetParentInGivenParent(OTYPE, molecule) == null)
                {
                    if (!thisFrGroup.HasChild(fragment))
                    {
                        thisFrGroup.AddChild(fragment);
                        thisFrGroup.RemoveChild(atom);
                    }
                }
            }

            fragment.AddChild(atom);
            ArrayList atomBonds = atom.BondsAll;
            if (atomBonds != null)
            {
                // The bond count is read once before the loop.
                for (int i = atomBonds.Count, j = 0; j < i; j++)
                {
                    Bond bond = (Bond)atomBonds[j];
                    Atom other = bond.GetOtherAtom(atom);
                    // Each bond is added once, even though both of its atoms reach it.
                    if (visited[bond] == null)
                    {
                        fragment.AddChild(bond);
                        visited.Add(bond, true);
                    }
                    // Recursion depth grows with the length of the longest unbranched path in the
                    // structure.
                    if (other != null && visited[other] == null)
                        atomCount += PropagateFragmentSearch(other, fragment, visited, molecule);
                }
            }
            //If the multi end atom object has child atoms they are propagated too
            if (atom.MultiEndAtom && atom.AtomCount > 0)
            {
                // Child atoms of a multi-end atom join the same fragment even without a bond.
                ArrayList children = atom.GetChildrenOfType(Atom.OTYPE);
                if (children != null)
                {
                    foreach (Atom at in children)
                    {
                        if (!visited.Contains(at))
                        {
                            atomCount += PropagateFragmentSearch(at, fragment, visited, molecule);
                        }
                    }
                }
            }

            return atomCount;
        }

        private static void RestoreRgroupChildren(Molecule mol)
        {
            // Atoms held directly by an Rgroup or RgroupFragmentInfo are replaced by the fragments
            // that contain them. All atoms are removed afterwards, including those without a
            // fragment.
            ArrayList RgList = mol.GetChildrenOfType(Rgroup.OTYPE);
            if (RgList != null)
            {
                foreach (Rgroup rg in RgList)
                {
                    ArrayList atoms = rg.GetChildrenOfType(Atom.OTYPE);
                    if (atoms != null)
                    {
                        //restore the fragment of each atom to the R-group
                        foreach (Atom at in atoms)
                        {
                            Fragment fromAtomFg = (Fragment)at.GetParentInGivenParent(Fragment.OTYPE, mol);
                            if (fromAtomFg != null)
                            {
                                rg.AddChild(fromAtomFg);
                            }
                        }

                        //remove excess atoms which are relocated into other frags
                        for (int i = atoms.Count - 1; i >= 0; i--)
                        {
                            // The index check guards against the list shrinking while atoms are
                            // removed.
                            if (i < atoms.Count)
                            {
                                Atom at = atoms[i] as Atom;
                                rg.RemoveChild(at);
                            }
                        }

                    }
                }
            }

            ArrayList RgFragSiteList = mol.GetChildrenOfType(RgroupFragmentInfo.OTYPE);
            if (RgFragSiteList != null)
            {
                foreach (RgroupFragmentInfo rgInfo in RgFragSiteList)
                {
                    ArrayList atoms = rgInfo.GetChildrenOfType(Atom.OTYPE);
                    if (atoms != null)
                    {
                        //restore the fragment of each atom to the R-group info
                        foreach (Atom at in atoms)
                        {
                            Fragment fromAtomFg = (Fragment)at.GetParentInGivenParent(Fragment.OTYPE, mol);
                            if (fromAtomFg != null)
                            {
                                rgInfo.AddChild(fromAtomFg);
                            }
                        }

                        //remove excess atoms which are relocated into other frags
                        for (int i = atoms.Count - 1; i >= 0; i--)
                        {
                            if (i < atoms.Count)
                            {
                                Atom at = atoms[i] as Atom;
                                rgInfo.RemoveChild(at);
                            }
                            
                        }
                    }
                }

            }

        }

        /// <summary>
        /// Find the center of selection object by atoms coordinates
        /// </summary>
        /// <param name="chemObject">selection object</param>
        public static Point3d GetAtomCoordinateCenter(ChemObject chemObject)
        {
            // For a Fragment all atoms, sub-fragments included, are averaged; other objects use
            // only their direct atoms. Example: atoms at (0, 0) and (2, 4) give (1, 2).
            ArrayList atoms;
            if (chemObject is Fragment)
            {
                atoms = ((Fragment)chemObject).AtomsAll;
            }
            else
            {
                atoms = chemObject.GetChildrenOfType(Atom.OTYPE);
            }
            Point3d p = new Point3d();
            if (atoms != null && atoms.Count > 0)
            {
                int count = atoms.Count;
                foreach (Atom a in atoms)
                {
                    p.Add(a.Xyz);
                }
                if (count > 1)
                {
                    p.Scale(1.0 / count);
                }
            }
            else
            {
                // Without atoms, the centre is the position of the first NoStruct, then of the
                // first ReagentText, and otherwise the newly constructed Point3d.
                NoStruct noStruct = (NoStruct)chemObject.GetChild(NoStruct.OTYPE);
                if (noStruct != null)
                {
                    return (Point3d)noStruct.GetProperty(ChemGraphicsObject.XYZ);
                }

                ReagentText Reagent = (ReagentText)chemObject.GetChild(ReagentText.OTYPE);
                if (Reagent != null)
                {
                    return (Point3d)Reagent.GetProperty(ChemGraphicsObject.XYZ);
                }
            }
            return p;
        }

        public override Point3d ChemicalCenter
        {
            get
            {
                // Averages positions over atoms, NoStruct, ReactionPlus, ReactionArrow,
                // sub-fragments and ReagentText. Each sub-fragment counts as one item at its own
                // centre, whatever its size. Example: atoms at x 0 and 4 plus a sub-fragment
                // centred at x 8 give (0 + 4 + 8) / 3 = 4.
                Point3d point = new Point3d();
                int nitems = 0;
                NodeProperty[] nps = new NodeProperty[]{Atom.OTYPE,NoStruct.OTYPE, ReactionPlus.OTYPE, ReactionArrow.OTYPE, OTYPE, ReagentText.OTYPE};
                foreach (NodeProperty type in nps)
                {
                    ArrayList children = GetChildrenOfType(type);
                    if (children != null && children.Count > 0)
                    {
                        for (int i = 0; i < children.Count; i++)
                        {
                            ChemObject co_i = (ChemObject)children[i];
                            if (co_i is Fragment)
                            {
                                point.Add(((Fragment)co_i).ChemicalCenter);
                            }
                            else
                            {
                                point.Add(co_i.Xyz);
                            }
                            nitems++;
                        }
                    }
                }
                if (nitems > 0)
                {
                    point.Scale(1.0 / nitems);
                }
                return point;
            }
        }

        public override bool Has3dFeature()
        {
            // Only direct atoms are checked, not atoms of sub-fragments.
            ArrayList al = Atoms;
            if (al != null)
            {
                foreach (Atom a in al)
                {
                    if (a.GetParent(Feature3D.OTYPE) != null)
                    {
                        return true;
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// Checks if the fragment has a name with Rn and whether or not n matches rgroupNumber
        /// </summary>
        public virtual bool HasRgroupNumber(int rgroupNumber)
        {
            // Splits each atom name at every capital R and compares the digits that follow with
            // rgroupNumber. Example: name R1R12 and 12: the text after the first R is 1R12, which
            // gives 1 and leaves R12; the text after that R is 12, which matches. A bare R parses
            // nothing and does not match.
            ArrayList atoms = this.AtomsAll;
            if (atoms == null)
            {
                return false;
            }
            int count = atoms.Count;
            for (int i = 0; i < count; i++)
            {
                Atom atom = (Atom)atoms[i];
                string str = atom.Name;
                int rpos;
                while ((rpos = str.IndexOf("R")) >= 0)
                {
                    str = str.Substring(rpos + 1, str.Length - (rpos + 1));
                    string num_value;
                    if (str.IndexOf("R") >= 0)
                    {
                        num_value = str.Substring(0, str.IndexOf("R"));
                        str = str.Substring(str.IndexOf("R"), str.Length - str.IndexOf("R"));
                    }
                    else
                    {
                        num_value = str;
                    }
                    int parsedNumber;
                    if (Int32.TryParse(num_value, out parsedNumber) && parsedNumber == rgroupNumber)
                    {
                        return true;
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// Read by NeedFragmentPerception, CollectReagentDetailsIfAny and Write, and copied by
        /// CopyProperties.
        /// </summary>
        internal bool IsReagent
        {
            get { return this._isReagent; }
            set { this._isReagent = value; }
        }
        private bool _isReagent;

        /// <summary>
        /// Sort key for stored reagents. Write outputs it as a 16-bit word.
        /// </summary>
        public int ReagentIndex
        {
            get { return this._reagentIndex; }
            set { this._reagentIndex = value; }
        }
        private int _reagentIndex;

        /// <summary>
        /// Empty by default and copied by CopyProperties.
        /// </summary>
        internal string ReactionItem
        { 
            get {return _reactionItem;}
            set { _reactionItem = value; }
        }


        /// <summary>
        /// Wrapper around AddFragment() to simplify code with the special ReactionArrowDrag fragments
        /// </summary>
        /// <param name="frag1">ReactionArrowDrag?</param>
        /// <param name="frag2">destroyed?</param>
        /// <returns>Removed or destroyed fragment</returns>
        public static Fragment AddFragment(Fragment frag1, Fragment frag2)
        {
            // If frag2 has sub-fragments, frag1 is merged into frag2 and frag2 is returned.
            // Otherwise frag2 is merged into frag1 and frag1 is returned. The returned fragment is
            // the one that survives; the other is gently destroyed.
            if (frag2 != null && frag2.GetChild(OTYPE) != null)
            {
                frag2.AddFragment(frag1);
                return frag2;
            }
            else
            {
                frag1.AddFragment(frag2);
                return frag1;
            }
        }

        /// <summary>
        /// Combines the passed fragment with the receiving (dominantFragment) 
        /// leaving the combined fragment in this (dominantFragment).
        /// </summary>
        /// <param name="frag">Fragment to add to this one</param>
        public virtual void AddFragment(Fragment frag)
        {
            // Moves the contents of frag into this fragment and removes frag. Sub-fragments move
            // first, then every other child except the stereo flag. Children are added to this
            // fragment's molecule when they are not already there, and this fragment joins frag's
            // FragmentGroup.
            if (frag == null || frag == this)
            {
                return;
            }
            Molecule molecule = (Molecule)GetParent(Molecule.OTYPE);
            ArrayList types = frag.ChildrenTypes;
            if (types != null)
            {
                if (types.Contains(Fragment.OTYPE))
                {
                    ArrayList frags = frag.GetChildrenOfType(Fragment.OTYPE);
                    if (frags != null)
                    {
                        frags.Clone();
                        for (int m = frags.Count - 1; m >= 0; m--)
                        {
                            // Each sub-fragment is detached from all its parents before being
                            // added to the molecule and to this fragment.
                            Fragment sfrag = (Fragment)frags[m];
                            sfrag.RemoveFromParents();
                            molecule.AddChild(sfrag);
                            AddChild(sfrag);
                        }
                    }
                }
                for (int i = 0; i < types.Count; i++)
                {
                    NodeProperty type = (NodeProperty)types[i];
                    if (type != FragmentStereo.OTYPE && type != Fragment.OTYPE)
                    {
                        ArrayList children = frag.GetChildrenOfType(type);
                        if (children != null)
                        {
                            // Iterates backwards because RemoveChild shrinks frag's list.
                            for (int j = children.Count - 1; j >= 0; j--)
                            {
                                Node child = (Node)children[j];
                                frag.RemoveChild(child);
                                Molecule childMol = (Molecule)child.GetParent(Molecule.OTYPE);
                                if (molecule != null)
                                {
                                    if (childMol == null)
                                    {
                                        molecule.AddChild(child);
                                    }
                                    else if (molecule != childMol)
                                    {
                                        if (!molecule.HasChild(child))
                                        {
                                            molecule.AddChild(child);
                                        }
                                    }
                                }
                                if (!HasChild(child))
                                {
                                    AddChild(child);
                                }
                                if (child is Atom)
                                {
                                    Node confText = child.GetParent(ChemText.OTYPE);
                                    if (confText != null)
                                    {
                                        Node stereoGroup = confText.GetParent(StereoGroup.OTYPE);
                                        // When the atom came from a different molecule, its
                                        // ChemText and that text's StereoGroup are added to this
                                        // molecule too.
                                        if (molecule != null && molecule != childMol)
                                        {
                                            if (!molecule.HasChild(confText))
                                            {
                                                molecule.AddChild(confText);
                                            }
                                            if (!molecule.HasChild(stereoGroup))
                                            {
                                                molecule.AddChild(stereoGroup);
                                            }
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
                FragmentGroup frG = frag.GetFragmentGroup();
                if (frG != null)
                {
                    frG.AddChild(this);
                }
                // frag is detached from all parents before the gentle destroy, so its moved
                // children are not destroyed with it.
                frag.RemoveFromParents();
                frag.GentleDestroy();

            }
        }

        /// <summary>
        /// Moves each Sgroup of oldFrag whose atoms are all children of this fragment into this
        /// fragment. Sgroups without an atom list stay in oldFrag.
        /// </summary>
        public virtual void CleanSuperSgroup(Fragment oldFrag)
        {
            ArrayList sgroups = oldFrag.GetChildrenOfType(Sgroup.OTYPE);
            if (sgroups != null)
            {
                for (int i = sgroups.Count - 1; i >= 0; i--)
                {
                    Sgroup sg = (Sgroup)sgroups[i];
                    string sgType = sg.GetStringProperty(Sgroup.TYPE);
                    ArrayList atoms = sg.GetChildrenOfType(Atom.OTYPE);
                    if (atoms != null)
                    {
                        bool change = true;
                        ArrayList comas = null;
                        for (int j = 0, n = atoms.Count; j < n; j++)
                        {
                            Atom at = (Atom)atoms[j];
                            if (!this.HasChild(at))
                            {
                                change = false;
                                continue;
                            }
                            else
                            {
                                if (comas == null)
                                {
                                    comas = new ArrayList();
                                }
                                comas.Add(at);
                            }
                        }
                        if (change)
                        {
                            oldFrag.RemoveChild(sg);
                            this.AddChild(sg);
                        }
                    }
                }
            }
        }

        //Returns Color.Empty if the atoms and bonds have no common color
        public Color GetColor()
        {
            // Returns the pen colour shared by every direct atom and bond. It returns Color.Empty
            // when any of them has Color.Empty, when two colours differ by ARGB value, or when
            // there are no atoms or bonds. Comparing by ARGB treats a named colour and an equal
            // ARGB value as the same.
            Color col = Color.Empty;
            if (Atoms != null)
            {
                foreach (Atom a in Atoms)
                {
                    if (a.PenColor == Color.Empty)
                    {
                        return Color.Empty;
                    }
                    if (col != Color.Empty)
                    {
                        if (col.ToArgb() != a.PenColor.ToArgb())
                        {
                            return Color.Empty;
                        }
                    }
                    col = a.PenColor;
                }
            }
            if (Bonds != null)
            {
                foreach (Bond b in Bonds)
                {
                    if (b.PenColor == Color.Empty)
                    {
                        return Color.Empty;
                    }
                    if (col != Color.Empty)
                    {
                        if (col.ToArgb() != b.PenColor.ToArgb())
                        {
                            return Color.Empty;
                        }
                    }
                    col = b.PenColor;
                }
            }
            return col;
        }

        //Checks if a racemic flag has been defined that covers this fragment. Should be so even
        //if the fragment is preceded by "n" such that all the molecule's fragments are required.
        public bool IsRacemicStructure()
        {
            // Inside a reaction or an Rgroup the fragment itself is checked, and otherwise its
            // parent molecule. With no molecule parent the result is false.
            Molecule molecule = (Molecule)GetParent(Molecule.OTYPE);
            ReactionArrow ra = ((molecule != null) ? ReactionSupport.GetArrow(molecule) : null);
            Rgroup rg = (Rgroup)GetParent(Rgroup.OTYPE);
            Molecule parent;
            if (ra != null)
            {
                parent = this;
            }
            else if (rg != null)
            {
                parent = this;
            }
            else
            {
                parent = molecule;
            }
            return (parent != null) ? parent.IsRacemicMolecule() : false;
        }

        /// <summary>
        /// Picks the holder as IsRacemicStructure does. For a fragment holder, any Chiral child
        /// counts. For a molecule holder, a Chiral child counts when it has no fragment or, outside
        /// a reaction, when its fragment is not in an Rgroup.
        /// </summary>
        public override bool IsChiralFlagSet()
        {
            Molecule molecule = (Molecule)GetParent(Molecule.OTYPE);
            ReactionArrow ra = ((molecule != null) ? ReactionSupport.GetArrow(molecule) : null);
            Rgroup rg = (Rgroup)GetParent(Rgroup.OTYPE);
            Molecule parent;
            if (ra != null)
            {
                parent = this;
            }
            else if (rg != null)
            {
                parent = this;
            }
            else
            {
                parent = molecule;
            }
            ArrayList chirals = ((parent != null) ? parent.GetChildrenOfType(Chiral.OTYPE) : null);


            if (!(parent is Fragment))
            {
                bool found = false;
                if (chirals != null)
                {
                    for (int i = 0, n = chirals.Count; i < n; i++)
                    {
                        Chiral chiral = (Chiral)chirals[i];
                        Fragment chiralFrag = (Fragment)chiral.GetParent(OTYPE);
                        if (chiralFrag == null)
                        {
                            found = true;
                            break;
                        }
                        if (ra == null)
                        {
                            Rgroup rG = (Rgroup)chiralFrag.GetParent(Rgroup.OTYPE);
                            if (rG == null)
                            {
                                found = true;
                                break;
                            }
                        }
                    }
                }
                return found;
            }
            else if (chirals != null && chirals.Count > 0)
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Molfile of the fragment effectively
        /// </summary>
        [XmlIgnore]
        public override string MolfileString
        {
            get
            {
                // Builds a separate Molecule from this fragment, rebuilds its stereo and writes
                // that molecule as a molfile, so each read repeats the work.
                Molecule aMol = new Molecule();
                aMol.AddMolecule(this, false);
                aMol.RebuildAndUpdateStereo(true);

                return MoleculeIO.GenerateMolfileString(aMol);
            }
        }

        /// <summary>
        /// Returns molfile of the fragment with the custom preferences.
        /// </summary>
        /// <param name="prefs">Fragment preferences</param>
        public override string GetMolfileString(MoleculePrefs prefs)
        {
            // Same as MolfileString, but the output follows the given preferences.
            Molecule aMol = new Molecule();
            aMol.AddMolecule(this, false);
            aMol.RebuildAndUpdateStereo(true);

            return MoleculeIO.GenerateMolfileString(aMol, prefs);
        }

        /// <summary>
        /// Sets stereo according to mode
        /// </summary>
        /// <param name="mode">Stereo mode</param>
        public void SetStereo(StereoFlag.StereoModeEnum mode)
        {
            // Applies the mode without forcing changes inside contracted abbreviations.
            SetStereo(mode, false);
        }

        /// <summary>
        /// Tags possible stereo centres and allene centres with ChemText objects and sets their
        /// stereo group from mode. Atoms inside a contracted abbreviation are skipped unless
        /// forceChangeToContracted is set. With that flag and an And or Or mode, single-atom
        /// sequence abbreviations are first converted to full sequences.
        /// </summary>
        public override void SetStereo(StereoFlag.StereoModeEnum mode, bool forceChangeToContracted)
        {
            FragmentStereo sf = this.StereoFlag;
            Molecule molparent = GetParent(Molecule.OTYPE) as Molecule;
            if (sf == null)
            {
                sf = new FragmentStereo();
                AddChild(sf);
                if (molparent != null)
                {
                    MoleculeStereo ms = molparent.StereoFlag;
                    if (ms != null)
                    {
                        ms.AddChild(sf);
                        molparent.AddChild(sf);
                    }
                }
                RebuildStereo();
            }

            if (forceChangeToContracted)
            {
                if (mode == CALSARIX.Draw.Chemistry.StereoFlag.StereoModeEnum.And || mode == CALSARIX.Draw.Chemistry.StereoFlag.StereoModeEnum.Or)
                {
                    if (this.Sgroups != null)
                    {
                        // A copy is iterated because converting an abbreviation can change the
                        // Sgroup list.
                        ArrayList sgList = this.Sgroups.Clone() as ArrayList;
                        for (int i = 0; i < sgList.Count; i++)
                        {
                            Sgroup sg = sgList[i] as Sgroup;
                            if (sg.IsSequenceAbbreviation() && sg.AtomCount == 1)
                            {
                                Sgroup.ConvertInternalToFullSequence(sg, molparent);
                            }
                        }
                    }
                }
            }

            ArrayList atoms = Atoms;
            if (atoms != null)
            {
                foreach (Atom atom in atoms)
                {
                    if (forceChangeToContracted || atom.GetContractedSuperParent() == null)
                    {
                        if (atom.IsPossibleStereoCenter() || atom.IsAlleneCenter() )
                        {
                            if (atom.GetParent(ChemText.OTYPE) == null) // only if not already there
                            {
                                // A new text is added to the fragment, the molecule and the stereo
                                // flag, so it is found by the tagging pass below.
                                ChemText ch = new ChemText();
                                ch.AddChild(atom);
                                AddChild(ch);
                                if (molparent != null)
                                {
                                    molparent.AddChild(ch);
                                }
                                sf.AddChild(ch);
                            }
                        }
                    }
                }
            }
            ArrayList texts = sf.GetChildrenOfType(ChemText.OTYPE);

            if (texts != null && texts.Count > 0)
            {
                // Only texts whose atom is outside contracted abbreviations, or all texts when
                // forced, get the new stereo group type.
                ArrayList tagged = new ArrayList(texts.Count);
                for (int i = 0; i < texts.Count; i++)
                {
                    ChemText ch = texts[i] as ChemText;
                    Atom atom = ch.GetChild(Atom.OTYPE) as Atom;
                    if (atom != null)
                    {
                        if (forceChangeToContracted || atom.GetContractedSuperParent() == null)
                        {
                            tagged.Add(ch);
                        }
                    }
                }

                // The flag's own mode is set only on the forced path; otherwise it is derived in
                // UpdateStereoModeFragOnly.
                if (forceChangeToContracted)
                {
                    sf.StereoMode = mode;
                }

                ChemText.SetStereos(tagged, StereoGroup.GetStereoGroupType(mode), GetParent(Molecule.OTYPE) as Molecule);
                sf.Relocate();
                sf.UpdateStereoModeFragOnly();
            }
        }

        //Sets all texts from each atoms to be included in the stereoflag.
        public override void  RebuildStereo()
        {
            // Clears the stereo flag's children and adds back the ChemText parent of each direct
            // atom, once.
            FragmentStereo sf = this.StereoFlag;
            if (sf != null && Atoms != null)
            {
                sf.RemoveAllChildren();
                foreach (Atom atom in Atoms)
                {
                    ChemText txt = (ChemText)atom.GetParent(ChemText.OTYPE);
                    if (txt != null && !sf.HasChild(txt))
                    {
                        sf.AddChild(txt);
                    }
                }
            }
        }

        /// <summary>
        /// First SKC pass. Sub-fragments are prepared recursively into this fragment's Objects,
        /// followed by atoms, bonds, the Chiral child and 3D features. NoStruct and ReagentText
        /// prepare themselves into the outer list. The fragment adds itself to the outer list only
        /// when there is something to write.
        /// </summary>
        public virtual void PrepareSkObjects(SkcWriter w, ArrayList al)
        {
            Objects = new ArrayList();
            ArrayList fragments = GetChildrenOfType(Fragment.OTYPE);
            ArrayList atoms = GetChildrenOfType(Atom.OTYPE);
            ArrayList bonds = GetChildrenOfType(Bond.OTYPE);
            ArrayList noStruct = GetChildrenOfType(NoStruct.OTYPE);
            ArrayList reagentText = GetChildrenOfType(ReagentText.OTYPE);
            Node chiral = GetChild(Chiral.OTYPE);
            // ChemText doesn't go directly into Objects. If the atom
            // has a parent text object, then that text object gets the write after the atom.
            if (fragments != null)
            {
                foreach (Fragment frag in fragments)
                {
                    // Sub-fragments record this fragment as their container and this fragment's
                    // Objects as their list before preparing.
                    frag.CNode = this;
                    frag.CList = Objects; // the list of which this is an element
                    frag.PrepareSkObjects(w, Objects);
                } // for fragments
            }
            if (atoms != null)
            {
                foreach (Atom atom in atoms)
                {
                    Objects.Add(atom);
                    atom.CNode = this;
                    atom.CList = Objects; // up the list of which this is an element
                }
            }
            if (bonds != null)
            {
                foreach (Bond bond in bonds)
                {
                    Objects.Add(bond);
                }
            }
            if (noStruct != null)
            {
                foreach (NoStruct ns in noStruct)
                {
                    ns.PrepareSkObjects(w, al);
                }
            }
            if (reagentText != null)
            {
                foreach (ReagentText rt in reagentText)
                {
                    rt.PrepareSkObjects(w, al);
                }
            }
            if (chiral != null)
            {
                Objects.Add(chiral);
            }

            ArrayList feature3d = GetChildrenOfType(Feature3D.OTYPE);
            if (feature3d != null)
            {
                foreach (Feature3D f3d in feature3d)
                {
                    Objects.Add(f3d);
                }
            }

            // CList is switched to the outer list at this point, replacing any value a containing
            // fragment set earlier.
            if (Objects.Count > 0 || (noStruct != null && noStruct.Count > 0) || (reagentText != null && reagentText.Count > 0))
            {
                CList = al;
                CList.Add(this);
            }
        }

        /// <summary>
        /// Second SKC pass, writing the fragment once as a mol record. An empty fragment that is
        /// not a reagent is marked written but produces no output. Model flags are written only
        /// when every atom has original coordinates.
        /// </summary>
        public override void Write(SkcWriter w, ArrayList al)
        {
            if (SkcWritten) return;
            SkcWritten = true;
            if((!(Objects != null && Objects.Count > 0)))
            {
                if(!IsReagent)
                {
                    return;
                }
            }
            w.WriteObjectProperty(SkcWriter.SkObjectsType.mol);
            if (HasProperty(IS_A_MODEL))
            {
                // and giving info on the orig coords
                if (AllHasOrigCoords())
                {
                    w.WriteByteProperty(SkcWriter.SkPropertiesType.Is_A_Model, (byte)(IsAModel ? 1 : 0));
                    if (HasProperty(IS_A_ROTATED_MODEL))
                    {
                        // set the orig coords with rotated or usual orientation
                        w.WriteByteProperty(SkcWriter.SkPropertiesType.Model_Rotated, (byte)(IsARotatedModel ? 1 : 0));
                    }
                }
            }
            if(IsReagent)
            {
                w.WritePropertyList(SkcWriter.SkPropertiesType.ISREAGENT, new object[]{(byte)(IsReagent ? 1 : 0)});
                w.WriteWordProperty(SkcWriter.SkPropertiesType.REAGENTINDEX, (short)ReagentIndex);
                if (!(string.IsNullOrEmpty(Name)))
                {
                    w.WriteStringProperty(SkcWriter.SkPropertiesType.REAGENTNAME, Name, true);
                }
                if (!(string.IsNullOrEmpty(Comments)))
                {
                    w.WriteStringProperty(SkcWriter.SkPropertiesType.REAGENTCOMMENT, Comments, true);
                }
            }
            // Writes the indices of the previous and next reaction attachments in the outer list.
            // With no previous attachment the value is the list count inside an Rgroup and -1
            // otherwise. Example: 5 entries, inside an Rgroup, no attachments gives 5 and -1.
            w.WritePropertyList(SkcWriter.SkPropertiesType.RxnAtch, new object[]{(short)(RxnAtchPrevious == null ? (GetParent(Rgroup.OTYPE) != null ? (short)(al.Count) : (short)(-1)) : al.IndexOf(RxnAtchPrevious)), (short)(RxnAtchNext == null ? -1 : al.IndexOf(RxnAtchNext))});
            if (HasProperty(SKCPROP_MOL_TYPE))
            {
                w.WriteByteProperty(SkcWriter.SkPropertiesType.Mol_type, (byte)GetIntegerProperty(SKCPROP_MOL_TYPE));
            }
            w.WriteProperty(SkcWriter.SkPropertiesType.Begsketch);
            // Totobjs counts only entries of Objects; ChemTexts written after the loop are not
            // included.
            w.WriteWordProperty(SkcWriter.SkPropertiesType.Totobjs, (short)Objects.Count);
            if (HasProperty(Molecule.BASE_FORM_BOX_SETTING))
            {
                w.WriteByteProperty(SkcWriter.SkPropertiesType.SKPACKDT_BASEFORMBOXSETTING, (byte)BaseFormBoxSetting);
            }
            for (int i = 0; i < Objects.Count; ++i)
            {
                ChemGraphicsObject co = (ChemGraphicsObject)Objects[i];
                // Objects already written elsewhere, for example by a nested fragment, are
                // skipped.
                if (!co.SkcWritten)
                {
                    co.Write(w, Objects);
                }
            }
            // There might be texts belonging to atoms not contained in the Objects list - time to fetch them out
            foreach (ChemGraphicsObject co in Objects)
            {
                if (co is Atom)
                {
                    // Atom texts are written after all listed objects, inside the same sketch
                    // block.
                    ChemText ctxt = co.GetParent(ChemText.OTYPE) as ChemText;
                    if (ctxt != null)
                    {
                        ctxt.Write(w, Objects);
                    }
                }
            }
            w.WriteProperty(SkcWriter.SkPropertiesType.Endsketch);
        }

        /// <summary>
        /// Orders 3D features by how deeply they nest other 3D features.
        /// </summary>
        private class ComparerOf3dNestings : IComparer
        {
            /// <summary>
            /// Caches each feature's nesting value for the lifetime of this comparer, which serves
            /// a single sort.
            /// </summary>
            private Hashtable hash = new Hashtable();

            /// <summary>
            /// A feature with no Feature3D in its basis scores 0, and otherwise 1 plus the deepest
            /// score among its Feature3D bases. Example: a sphere on atoms scores 0, a plane built
            /// on that sphere 1, and a feature built on the plane 2.
            /// </summary>
            private int CountNestings(Feature3D f3d)
            {
                if (hash[f3d] == null)
                {
                    int nested = 0;
                    int depth = 0;
                    if (f3d.BasisObjects != null)
                    {
                        foreach (Node basis in f3d.BasisObjects)
                        {
                            if (basis is Feature3D)
                            {
                                nested = 1;
                                depth = Math.Max(depth, CountNestings((Feature3D)basis));
                            }
                        }
                    }
                    hash[f3d] = nested + depth;
                }
                return (int)hash[f3d];
            }

            public int Compare(object x, object y)
            {
                // Negative when x nests less deeply than y, so an ascending sort handles the
                // shallowest features first.
                return CountNestings((Feature3D)x) - CountNestings((Feature3D)y);
            }
        }
    }
}
