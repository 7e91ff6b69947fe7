/*
 * Tree-node and list-view item subclasses carry file name, file path and read-only flags for
 * resource entries, and TemplateSupport places template molecules against atoms of a target
 * molecule. Placement starts by choosing a fuse atom in the template: the atom of a free
 * attachment point of its main abbreviation, or else an atom taken from the template. The template
 * is then copied and sized by the target's bond length, and AlignTemplateToPoints translates and
 * rotates the copy. CreateTemplateAtAtom only returns the aligned copy, while
 * AddTemplateToMolecule and SproutTemplate merge it through AddMolecule. SproutTemplate also bonds
 * a new atom to the fuse atom through AddBond and reports that atom in the caller's list.
 */
using System;
using CALSARIX.Draw.Foundation;
using System.ComponentModel;

namespace CALSARIX.Draw.Modules.Editor.Tools
{

    /// <summary>
    /// Some resource paths may be treenodes, some listview items, we need a common interface
    /// on them to make things simpler later.  Also, using inheritance makes cloning them
    /// later much easier.  If you add a new type of ListViewItem/TreeNode path here, make
    /// sure you add another case to the CopyResources bit in ResourcesDialog
    /// <seealso cref="ResourcesDialog"/>
    /// </summary>
    [EditorBrowsable(EditorBrowsableState.Never)]
    public class PathTreeNode : System.Windows.Forms.TreeNode
    {
        /// <summary>
        /// Both file fields start null and no constructor sets them, so callers assign FilePath and
        /// FileName after creating the node.
        /// </summary>
        private string filePath = null;
        private string fileName = null;
        /// <summary>
        /// Public field, false by default; every AbbreviationTreeNode constructor turns it on.
        /// </summary>
        public bool ReadOnly = false;

        public string FilePath
        {
            get { return filePath; }
            set { filePath = value; }
        }
        public string FileName
        {
            get { return fileName; }
            set { fileName = value; }
        }

        public PathTreeNode(string text)
            : base(text)
        {
            return;
        }

        public PathTreeNode()
        {
            return;
        }

        /// <summary>
        /// Clones through TreeNode.Clone, then copies FileName onto the result. The type test means
        /// the copy is skipped, not failed, when the base clone is not a PathTreeNode.
        /// </summary>
        public override object Clone()
        {
            object n = base.Clone();
            if (n is PathTreeNode) (n as PathTreeNode).FileName = FileName;

            return n;
        }
    }
    /// <summary>
    /// Allow abbreviation node type to contain moltype and forceThreeLetter.
    /// TreeNodes yet to be drawn don't have coordinates, ergo get the
    /// attributes from the file.
    /// </summary>
    [EditorBrowsable(EditorBrowsableState.Never)]
    public class AbbreviationTreeNode : PathTreeNode
    {

        protected string _molType;
        protected bool _forceThreeLetter;
        protected string _extraTemplates;

        public string MolType
        {
            get { return _molType; }
            set { _molType = value; }
        }
        public bool ForceThreeLetter
        {
            get { return _forceThreeLetter; }
            set { _forceThreeLetter = value; }
        }
        public string ExtraTemplates
        {
            get { return _extraTemplates; }
            set { _extraTemplates = value; }
        }
        /// <summary>
        /// Stores the three abbreviation attributes as given, null strings included, and marks the
        /// node read-only.
        /// </summary>
        public AbbreviationTreeNode(string text, string molType, string extraTemplates, bool forceThreeLetter)
            : base(text)
        {
            this.MolType = molType;
            this.ExtraTemplates = extraTemplates;
            this.ForceThreeLetter = forceThreeLetter;
            ReadOnly = true;
            return;
        }
        /// <summary>
        /// Like the parameterless constructor, this leaves MolType and ExtraTemplates null and
        /// ForceThreeLetter false, but still sets ReadOnly.
        /// </summary>
        public AbbreviationTreeNode(string text) : base(text)
        {
            ReadOnly = true;
        }

        public AbbreviationTreeNode()
        {
            ReadOnly = true;
        }

    }


    /// <summary>
    /// Some resource paths may be treenodes, some listview items, we need a common interface
    /// on them to make things simpler later.  Also, using inheritance makes cloning them
    /// later much easier.  If you add a new type of ListViewItem/TreeNode path here, make
    /// sure you add another case to the CopyResources bit in ResourcesDialog
    /// </summary>
    [EditorBrowsable(EditorBrowsableState.Never)]
    public class PathListViewItem : System.Windows.Forms.ListViewItem
    {
        private string filePath = null;
        private string fileName = null;
        /// <summary>
        /// Spelled Readonly here, unlike ReadOnly on PathTreeNode, so code that handles both types
        /// must use each spelling.
        /// </summary>
        public bool Readonly = false;
        private CALSARIX.Draw.Gui.MoleculeButton.ButtonState state;

        public CALSARIX.Draw.Gui.MoleculeButton.ButtonState State
        {
            get { return state; }
            set { state = value; }
        }

        public CALSARIX.Draw.Chemistry.Molecule Molecule
        {
            get
            {
                // The Tag must be an ArrayList with at least two entries, and its second entry is
                // the molecule. A null Tag, another Tag type or a shorter list gives null, while a
                // second entry that is not a Molecule makes the cast throw InvalidCastException.
                if (this.Tag != null && this.Tag is System.Collections.ArrayList && ((System.Collections.ArrayList)Tag).Count >= 2)
                    return (CALSARIX.Draw.Chemistry.Molecule)((System.Collections.ArrayList)this.Tag)[1];
                return null;
            }
        }
        public string FilePath
        {
            get { return filePath; }
            set { filePath = value; }
        }

        public string FileName
        {
            get { return fileName; }
            set { fileName = value; }
        }

        public PathListViewItem(string text)
            : base(text)
        {
            return;
        }

        public PathListViewItem()
        {
            return;
        }

        /// <summary>
        /// Copies the name, path, pseudoatom code, representation type and Readonly flag after
        /// ListViewItem.Clone. As in PathTreeNode, the type test only guards these casts.
        /// </summary>
        public override object Clone()
        {
            object n = base.Clone();
            if (n is PathListViewItem)
            {
                (n as PathListViewItem).FileName = FileName;
                (n as PathListViewItem).FilePath = FilePath;
                (n as PathListViewItem).PseudoatomCode = PseudoatomCode;
                (n as PathListViewItem).AbbreviationRepresentationType = AbbreviationRepresentationType;
                (n as PathListViewItem).Readonly = Readonly;
            }

            return n;
        }

        private string _pseudoatomCode;
        public string PseudoatomCode
        {
            get { return _pseudoatomCode; }
            set { _pseudoatomCode = value; }
        }

        private string _abbreviationRepresentationType;
        public string AbbreviationRepresentationType
        {
            get { return _abbreviationRepresentationType; }
            set { _abbreviationRepresentationType = value; }
        }
    }

    /// <summary>
    /// Support function for working with abbreviation templates in abbreviation list and editor
    /// <seealso cref="AbbreviationListDialog"/>
    /// <seealso cref="AbbreviationEditor"/>
    /// </summary>
    [EditorBrowsable(EditorBrowsableState.Never)]
    public class TemplateSupport
    {
        /// <summary>
        /// Prefers the attachment atom of the lowest-numbered free attachment group in the main
        /// abbreviation Sgroup. If the abbreviation has attachment points but none yields an atom,
        /// the method returns null instead of falling back, so callers must cope with a missing
        /// fuse atom. Templates without an abbreviation use the Atom child from GetChild.
        /// </summary>
        public static CALSARIX.Draw.Chemistry.Atom GetFuseAtom(CALSARIX.Draw.Chemistry.Molecule template)
        {
            CALSARIX.Draw.Chemistry.Atom fuseAtom = null;
            CALSARIX.Draw.Chemistry.Sgroup sGroup = template.GetMainAbbrev();

            if (sGroup != null)
            {
                CALSARIX.Draw.Chemistry.AttachmentPointSgroup attachmentPointSGroup = sGroup.GetFreeAttachGroupWithLowestNum();

                if (attachmentPointSGroup != null)
                    fuseAtom = attachmentPointSGroup.AttachmentAtom;

                if (fuseAtom == null)
                {
                    System.Collections.ArrayList attachmentPoints = sGroup.GetChildrenOfType(CALSARIX.Draw.Chemistry.AttachmentPointSgroup.OTYPE);
                    if (attachmentPoints != null && attachmentPoints.Count > 0)
                        return null;
                }
            }

            if (fuseAtom == null)
                fuseAtom = (CALSARIX.Draw.Chemistry.Atom)template.GetChild(CALSARIX.Draw.Chemistry.Atom.OTYPE);
            return fuseAtom;
        }

        /// <summary>
        /// Looks first for a Bond under the template's HighlightInfo child, then for a Bond child
        /// of the template itself; returns null if neither exists.
        /// </summary>
        public static CALSARIX.Draw.Chemistry.Bond getFuseBond(CALSARIX.Draw.Chemistry.Molecule template)
        {
            CALSARIX.Draw.Chemistry.Bond fuseBond = null;
            CALSARIX.Draw.Nodes.Node highlightInfo = template.GetChild(CALSARIX.Draw.Chemistry.HighlightInfo.OTYPE);
            if (highlightInfo != null)
            {
                fuseBond = (CALSARIX.Draw.Chemistry.Bond)highlightInfo.GetChild(CALSARIX.Draw.Chemistry.Bond.OTYPE);
            }

            if (fuseBond == null)
            {
                fuseBond = (CALSARIX.Draw.Chemistry.Bond)template.GetChild(CALSARIX.Draw.Chemistry.Bond.OTYPE);
            }

            return fuseBond;
        }

        /// <summary>
        /// Returns a copy of the template aligned on tarGetAtom without adding it to molecule. A
        /// null template gives null, and a template with no atoms gives its copy unmoved.
        /// </summary>
        public static CALSARIX.Draw.Chemistry.Molecule CreateTemplateAtAtom(CALSARIX.Draw.Chemistry.Molecule molecule, CALSARIX.Draw.Chemistry.Molecule template, CALSARIX.Draw.Chemistry.Atom tarGetAtom)
        {
            CALSARIX.Draw.Chemistry.Molecule newMol = null;

            if (template != null)
            {
                newMol = template.Copy;

                if (template.AtomCount <= 0)
                    return newMol;

                CALSARIX.Draw.Chemistry.Atom fuseAtom = GetFuseAtom(template);
                int fuseIndex = 0;
                System.Collections.ArrayList atoms = template.Atoms;

                // The fuse atom is located by its position in the original template and fetched at
                // that index in the copy, which relies on Copy keeping atom order. If GetFuseAtom
                // returned null, no atom matches and index 0 is used.
                for (int i = 0, iLim = atoms.Count; i < iLim; ++i)
                {
                    if ((CALSARIX.Draw.Chemistry.Atom)atoms[i] == fuseAtom)
                    {
                        fuseIndex = i;
                        break;
                    }
                }

                CALSARIX.Draw.Chemistry.Atom fuseAtomNew = newMol.GetAtom(fuseIndex);

                double bondLen = 1;

                // The target's first bond sets the scale. An isolated target falls back to the
                // molecule's ModeBondLength.
                CALSARIX.Draw.Chemistry.Bond tarGetBond = tarGetAtom.GetBond(0);

                if (tarGetBond != null)
                {
                    bondLen = tarGetBond.Length();
                }
                else
                {
                    bondLen = molecule.ModeBondLength;
                }

                int tarGetAtomBondCount = tarGetAtom.BondCount;

                int newFuseAtomBondCount = fuseAtomNew.BondCount;

                //We want to keep the direction when there is only one bond
                CALSARIX.Draw.Utils.Point3d origin2Pt = null;
                // Keeps the straight-through direction when the target is a chain end and the
                // template's fuse atom is branched. It does the same when both sides have one bond
                // and either bond is triple, which keeps triple-bonded ends linear. Each clause
                // tests tarGetAtomBondCount == 1 first, so GetBond(0) is never called on an
                // unbonded target here.
                if ((tarGetAtomBondCount == 1 && newFuseAtomBondCount > 1) ||
                    (tarGetAtomBondCount == 1 && newFuseAtomBondCount == 1 && tarGetAtom.GetBond(0).Order == CALSARIX.Draw.Chemistry.Bond.BondTypeEnum.TRIPLE) ||
                                    (tarGetAtomBondCount == 1 && newFuseAtomBondCount == 1 && fuseAtomNew.GetBond(0).Order == CALSARIX.Draw.Chemistry.Bond.BondTypeEnum.TRIPLE))
                {
                    // Scales the vector between the neighbour and the target by bondLen and
                    // offsets it from the target, so the point lies on the line of the existing
                    // bond.
                    origin2Pt = CALSARIX.Draw.Utils.Point3d.Vector(tarGetAtom.GetBond(0).GetOtherAtom(tarGetAtom).Xyz, tarGetAtom.Xyz);
                    origin2Pt.Scale(bondLen);
                    origin2Pt.Add(tarGetAtom.Xyz);
                }
                else
                {
                    // Every other case, including a target with no bonds or several bonds, uses
                    // the molecule's best sprout position.
                    origin2Pt = molecule.GetBestSproutPosition(tarGetAtom, bondLen);
                }

                //Take into account when the template is single bonded but the target is not
                CALSARIX.Draw.Utils.Point3d templateOrigin2Pt = null;
                // With a single bond, the marker point lies along the fuse atom's only bond,
                // scaled by bondLen from the fuse atom, so that bond direction is what gets turned
                // toward origin2Pt.
                if (newFuseAtomBondCount == 1)
                {
                    CALSARIX.Draw.Chemistry.Atom fuseAtomNeighbor = fuseAtomNew.GetBond(0).GetOtherAtom(fuseAtomNew);
                    templateOrigin2Pt = CALSARIX.Draw.Utils.Point3d.Vector(fuseAtomNew.Xyz, fuseAtomNeighbor.Xyz);
                    templateOrigin2Pt.Scale(bondLen);
                    templateOrigin2Pt.Add(fuseAtomNew.Xyz);
                }
                else
                {
                    CALSARIX.Draw.Utils.Point3d lastSProutPosition = newMol.GetBestSproutPosition(fuseAtomNew, bondLen);
                    // Otherwise the template's free sprout position is mirrored through the fuse
                    // atom, which puts the marker on the opposite side from the free position.
                    // Example: a fuse atom at (1, 1) and a sprout at (2, 1) give (0, 1). z is
                    // forced to 0.
                    templateOrigin2Pt = new CALSARIX.Draw.Utils.Point3d(2 * fuseAtomNew.Xyz.x - lastSProutPosition.x,
                                                                   2 * fuseAtomNew.Xyz.y - lastSProutPosition.y,
                                                                0);
                }

                // A temporary atom marks templateOrigin2Pt, because AlignTemplateToPoints takes an
                // atom. It is added to the copy so the translation inside the alignment moves it
                // too, and it is destroyed right after.
                CALSARIX.Draw.Chemistry.Atom newAtomTemplate = new CALSARIX.Draw.Chemistry.Atom(molecule.PTableHolder);
                newAtomTemplate.Xyz = templateOrigin2Pt;
                newMol.AddChild(newAtomTemplate);
                // Puts the fuse atom on the target and rotates the copy about it by the angle
                // between the marker and origin2Pt.
                AlignTemplateToPoints(newMol, fuseAtomNew, tarGetAtom.Xyz, newAtomTemplate, origin2Pt);
                newAtomTemplate.Destroy();
            }

            return newMol;
        }

        /// <summary>
        /// Copies the template, shifts it so the fuse atom sits at (px, py), merges it through
        /// molecule.AddMolecule and returns that result. Example: a fuse atom at (3, 4) and the
        /// point (10, 10) translate the copy by (7, 6). Without a fuse atom the copy keeps its
        /// coordinates, and a null template returns null.
        /// </summary>
        public static CALSARIX.Draw.Chemistry.Molecule AddTemplateToMolecule(CALSARIX.Draw.Chemistry.Molecule molecule, CALSARIX.Draw.Chemistry.Molecule template, double px, double py)
        {
            CALSARIX.Draw.Chemistry.Molecule newMol = null;
            if (template != null)
            {
                CALSARIX.Draw.Chemistry.Atom fuseAtom = GetFuseAtom(template);
                CALSARIX.Draw.Chemistry.Molecule mFrag = template.Copy;

                if (fuseAtom != null)
                {
                    mFrag.Translate(px - fuseAtom.Xyz.x, py - fuseAtom.Xyz.y);
                }

                newMol = molecule.AddMolecule(mFrag);
            }
            return newMol;
        }


        /// <summary>
        /// Joins the template to tarGetAtom through a new atom bonded to the fuse atom. The new
        /// atom is laid over the target, and the template is turned toward the target's best sprout
        /// position. newAtoms must not be null when the template has atoms; an empty template is
        /// merged unchanged.
        /// </summary>
        public static CALSARIX.Draw.Chemistry.Molecule SproutTemplate(CALSARIX.Draw.Chemistry.Molecule molecule, CALSARIX.Draw.Chemistry.Molecule template,
            CALSARIX.Draw.Chemistry.Atom tarGetAtom, System.Collections.ArrayList newAtoms)
        {
            CALSARIX.Draw.Chemistry.Molecule newMol = null;

            if (template != null)
            {
                CALSARIX.Draw.Chemistry.Molecule newTemplate = template.Copy;

                if (template.AtomCount <= 0)
                {
                    newMol = molecule.AddMolecule(newTemplate);
                    return newMol;
                }

                CALSARIX.Draw.Chemistry.Atom fuseAtom = GetFuseAtom(template);
                int fuseIndex = 0;
                CALSARIX.Draw.Chemistry.Atom fuseAtomNew = null;
                System.Collections.ArrayList atoms = template.Atoms;
                for (int i = 0, iLim = atoms.Count; i < iLim; ++i)
                {
                    if ((CALSARIX.Draw.Chemistry.Atom)atoms[i] == fuseAtom)
                    {
                        fuseIndex = i;
                        break;
                    }
                }

                // Uses the same index mapping as CreateTemplateAtAtom, falling back to index 0
                // when no fuse atom was found.
                fuseAtomNew = newTemplate.GetAtom(fuseIndex);

                double bondLen = 1;

                CALSARIX.Draw.Chemistry.Bond tarGetBond = tarGetAtom.GetBond(0);

                if (tarGetBond != null)
                {
                    bondLen = tarGetBond.Length();
                }
                else
                {
                    bondLen = molecule.ModeBondLength;
                }

                //We determine if the sprout target is part of a abbreviation sgroup
                //We will have to remove the bond between tarGetAtom and the first atom of the sgroup attachment point
                CALSARIX.Draw.Chemistry.Sgroup sgroup = (CALSARIX.Draw.Chemistry.Sgroup)tarGetAtom.GetParent(CALSARIX.Draw.Chemistry.Sgroup.OTYPE);

                // When the target belongs to an Sgroup, the bond from the target to the last atom
                // of its lowest-numbered free attachment group is removed and destroyed, provided
                // that group holds more than one atom.
                if (sgroup != null)
                {
                    CALSARIX.Draw.Chemistry.AttachmentPointSgroup attachmentPointSGroup = sgroup.GetFreeAttachGroupWithLowestNum();

                    if (attachmentPointSGroup != null && attachmentPointSGroup.AtomCount > 1)
                    {
                        CALSARIX.Draw.Chemistry.Atom atom = (CALSARIX.Draw.Chemistry.Atom)attachmentPointSGroup.Atoms[attachmentPointSGroup.AtomCount - 1];

                        if (atom != null)
                        {
                            System.Collections.ArrayList bonds = tarGetAtom.Bonds;

                            foreach (CALSARIX.Draw.Chemistry.Bond bond in bonds)
                            {
                                if (bond.Atoms.Contains(atom))
                                {
                                    bonds.Remove(bond);
                                    bond.Destroy();
                                    // Stops right after the removal, because continuing a foreach
                                    // over the ArrayList just changed would throw
                                    // InvalidOperationException.
                                    break;
                                }
                            }
                        }
                    }
                }

                CALSARIX.Draw.Utils.Point3d sproutPosition = molecule.GetBestSproutPosition(tarGetAtom, bondLen);

                CALSARIX.Draw.Utils.Point3d lastSProutPosition = newTemplate.GetBestSproutPosition(fuseAtomNew, bondLen);
                // The new atom is built from tarGetAtom and becomes the template atom that
                // overlays the target after alignment.
                CALSARIX.Draw.Chemistry.Atom newAtom = new CALSARIX.Draw.Chemistry.Atom(tarGetAtom);
                newAtom.Xyz = lastSProutPosition;
                newTemplate.AddChild(newAtom);
                // AddBond returns an existing bond instead, so a single bond is created only if
                // the two atoms are not already bonded.
                AddBond(newTemplate, fuseAtomNew, newAtom, CALSARIX.Draw.Chemistry.Bond.BondTypeEnum.SINGLE, CALSARIX.Draw.Chemistry.Bond.StereoBondTypeEnum.Empty);
                newAtoms.Add(newAtom);

                // Here the new atom is the origin and the fuse atom is the second point, so the
                // template lands with the new atom on the target and reaches toward
                // sproutPosition.
                AlignTemplateToPoints(newTemplate, newAtom, tarGetAtom.Xyz, fuseAtomNew, sproutPosition);

                newMol = molecule.AddMolecule(newTemplate);
            }
            return newMol;
        }

        /// <summary>
        /// Returns any existing bond between a and b untouched, without applying bondOrder or
        /// stereo. Otherwise it creates a bond with the molecule's UndoableEditListener and adds it
        /// to mol.
        /// </summary>
        public static CALSARIX.Draw.Chemistry.Bond AddBond(CALSARIX.Draw.Chemistry.Molecule mol, CALSARIX.Draw.Chemistry.Atom a, CALSARIX.Draw.Chemistry.Atom b, CALSARIX.Draw.Chemistry.Bond.BondTypeEnum bondOrder, CALSARIX.Draw.Chemistry.Bond.StereoBondTypeEnum stereo)
        {
            CALSARIX.Draw.Chemistry.Bond bond = a.FindBondToAtom(b);

            if (bond == null)
            {
                CALSARIX.Draw.Chemistry.Fragment fragA = (CALSARIX.Draw.Chemistry.Fragment)a.GetParent(CALSARIX.Draw.Chemistry.Fragment.OTYPE);
                CALSARIX.Draw.Chemistry.Fragment fragB = (CALSARIX.Draw.Chemistry.Fragment)b.GetParent(CALSARIX.Draw.Chemistry.Fragment.OTYPE);

                // When a has a Fragment, the fragments are combined through Fragment.AddFragment,
                // and b is added to fragA if it has no fragment of its own. Without fragA, the new
                // bond is added only to mol.
                if (fragA != null)
                {
                    CALSARIX.Draw.Chemistry.Fragment.AddFragment(fragA, fragB);
                    if (fragB == null)
                        fragA.AddChild(b);
                }

                bond = new CALSARIX.Draw.Chemistry.Bond(a, b, bondOrder, stereo, mol.UndoableEditListener);

                if (bond != null)
                {
                    mol.AddChild(bond);

                    if (fragA != null)
                        fragA.AddChild(bond);
                }
            }

            return bond;
        }

        //Aligns a structure so that two of its atoms lie on two target points
        public static void AlignTemplateToPoints(CALSARIX.Draw.Chemistry.Molecule template, CALSARIX.Draw.Chemistry.Atom templateOrigin,
            CALSARIX.Draw.Utils.Point3d targetOrigin, CALSARIX.Draw.Chemistry.Atom templateAt2, CALSARIX.Draw.Utils.Point3d targetAt2)
        {
            //We first move the structure at the sprout location
            double dx1 = targetOrigin.x - templateOrigin.Xyz.x;
            // The translation puts templateOrigin exactly on targetOrigin, and the later rotation
            // about targetOrigin leaves that point fixed.
            double dy1 = targetOrigin.y - templateOrigin.Xyz.y;
            template.Translate(dx1, dy1);

            // zVector copies targetOrigin and sets z to 1, giving a point off the drawing plane
            // that Angle receives together with the two points.
            CALSARIX.Draw.Utils.Point3d zVector = new CALSARIX.Draw.Utils.Point3d(targetOrigin);
            zVector.z = 1;
            double angle = targetOrigin.Angle(templateAt2.Xyz, targetAt2, zVector);
            // Angle yields degrees here, which are converted to radians for Rotate; for example,
            // 90 becomes about 1.571.
            double radAngle = angle * Math.PI / 180;
            // A rotation keeps distances, so templateAt2 is only turned. It stays at its own
            // distance from targetOrigin and lands on targetAt2 only if those distances already
            // match.
            template.Rotate(targetOrigin, radAngle);
        }
    }
}
