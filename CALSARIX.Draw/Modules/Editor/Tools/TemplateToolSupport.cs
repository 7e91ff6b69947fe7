/*
 * Places a copy of a template molecule into the edited molecule from mouse events. A press adds a
 * scaled copy centred on the click point. A drag rotates it about that point in 15-degree steps. A
 * release does one of three things: sprouts the template off a picked atom, fuses it onto a picked
 * bond, or fuses the placed copy's overlapping atoms into the molecule. The handlers share fields
 * for the press position, the added copy, the picked atom or bond, the drag flags and the rotation
 * frame. The press opens an undo block that the release handlers end or abort. After placement,
 * rings are recomputed, valence overflows are passed to the editor, and the new items are selected
 * if the preferences ask for it.
 */
using System;
using System.Text;
using System.Data;
using System.Collections;
using System.Windows.Forms;
using System.ComponentModel;
using CultureInfo = System.Globalization.CultureInfo;

using CALSARIX.Draw.Gui;
using CALSARIX.Draw.Chemistry;
using CALSARIX.Draw.Renderer;
using CALSARIX.Draw.Renderer.Preferences;
using CALSARIX.Draw.Utils;
using CALSARIX.Draw.Rendering;
using CALSARIX.Draw.Nodes;
using CALSARIX.Draw.Utils.Abbreviations;

namespace CALSARIX.Draw.Modules.Editor.Tools
{
    /// <summary> Supports EditorTools that place a Molecule representing the Template.
    /// </summary>
    [EditorBrowsable(EditorBrowsableState.Never)]
    public abstract class TemplateToolSupport : EditorTool
    {
        /// <summary>
        /// Screen pixel position of the mouse press. It is converted to canvas coordinates on press
        /// and is the origin of the 4-pixel drag threshold in CallOnMouseDragged.
        /// </summary>
        protected int xdown, ydown;

        /// <summary>
        /// Set false on press and true once the pointer has moved 4 or more pixels along either
        /// axis. On release it separates a click, which sprouts onto an atom or fuses onto a bond,
        /// from a rotated placement.
        /// </summary>
        protected internal bool isDrag = false;
        /// <summary>
        /// When true and pickedFragment is set, drag and release events go to translateTool instead
        /// of the template logic. The release handlers clear it; nothing here sets it.
        /// </summary>
        protected bool isDragging = false;
        /// <summary>
        /// When true, the empty-release path in CallOnMouseReleased does not switch back to the
        /// select tool.
        /// </summary>
        protected bool bAddedToRgroup = false;
        /// <summary>
        /// Fragment being moved through translateTool. Both release handlers set it back to null
        /// when the move ends.
        /// </summary>
        [CleanupHint(CleanupHint.Hint.SetNull)]
        protected Fragment pickedFragment = null;

        /// <summary>
        /// Source template. Every placement works on its Copy result, so this molecule itself is
        /// never added to the edited molecule.
        /// </summary>
        [CleanupHint(CleanupHint.Hint.SetNull)]
        internal Molecule templateMolecule = null;

        /// <summary>
        /// Target molecule, taken from the renderer on each press. Later drag and release steps add
        /// and fuse into it.
        /// </summary>
        [CleanupHint(CleanupHint.Hint.SetNull)]
        protected Molecule molecule = null;
        /// <summary>
        /// Copy added on press and rotated on drag. On release its atoms and bonds are gathered for
        /// valence checks and selection, then its children are removed and the field is cleared.
        /// </summary>
        [CleanupHint(CleanupHint.Hint.SetNull)]
        protected Molecule addedTemplate = null;

        /// <summary>
        /// Receives drag and release events while a fragment is being moved.
        /// </summary>
        protected TranslateObjectTool translateTool = null;

        /// <summary>
        /// Backing field of FuseAtom. The getter rebuilds it on every read.
        /// </summary>
        private Atom fuseAtom = null;

        /// <summary>
        /// Current drag rotation in degrees, snapped to multiples of 15. Each drag step rotates by
        /// the difference from the previous value, and AdjustAllAfterAddingTemplate resets it to 0.
        /// </summary>
        protected double theta = 0.0;
        /// <summary>
        /// Canvas point of the press, used as the pivot for drag rotation.
        /// </summary>
        protected Point3d centerOfRotation = new Point3d();
        /// <summary>
        /// Point one unit above the pivot in y. Angles are measured from this direction.
        /// </summary>
        protected Point3d verticalPoint = new Point3d();
        /// <summary>
        /// Point one unit behind the pivot in z. It gives the axis for angle measurement, so
        /// rotation stays in the viewing plane.
        /// </summary>
        protected Point3d norm = new Point3d();
        /// <summary>
        /// Reused holder for the mouse position in canvas coordinates during a drag.
        /// </summary>
        protected Point3d mousePoint = new Point3d();

        /// <summary>
        /// Backing field of FuseBond. Once it holds a bond, the getter returns that bond until the
        /// setter replaces it.
        /// </summary>
        private Bond fuseBond = null;


        /// <summary>
        /// Passes the editor and widget to the base tool; all other state comes from the field
        /// initializers.
        /// </summary>
        protected TemplateToolSupport(GenericEditorModule editor, Widget w) : base(editor, w)
        {
        }

        /// <summary>
        /// Picks the template atom used for attaching. First choice is the attachment atom of the
        /// main abbreviation's lowest-numbered free attachment-point group. If the main
        /// abbreviation has attachment-point groups but none gives an atom, the result is null.
        /// Without a main abbreviation, or when it has no such groups, the template's first atom is
        /// used. With no template the result is null. The getter recomputes on each read, so a
        /// value given to the setter is replaced at the next get.
        /// </summary>
        public virtual Atom FuseAtom
        {
            get
            {
                // Cleared first so a result from an earlier template is never returned.
                fuseAtom = null;
                if (templateMolecule != null)
                {
                    Sgroup mainAbbrevSgroup = templateMolecule.GetMainAbbrev();
                    if (mainAbbrevSgroup != null)
                    {
                        AttachmentPointSgroup freeApSgroup = mainAbbrevSgroup.GetFreeAttachGroupWithLowestNum();
                        if (freeApSgroup != null)
                        {
                            fuseAtom = freeApSgroup.AttachmentAtom;
                        }
                        if (fuseAtom == null)
                        {
                            // Attachment-point groups exist but none is free. Returning null here
                            // makes AddTemplateToMolecule anchor the copy on a NoStruct or on its
                            // centre instead of on its atom centroid.
                            ArrayList children = mainAbbrevSgroup.GetChildrenOfType(AttachmentPointSgroup.OTYPE);
                            if (children != null && children.Count > 0)
                            {
                                return null;
                            }
                        }
                    }
                    if (fuseAtom == null)
                    {
                        // Fallback when no attachment point applies; this stays null for a
                        // template without atoms.
                        fuseAtom = templateMolecule.GetChild(Atom.OTYPE) as Atom;
                    }
                }
                return fuseAtom;
            }
            set { fuseAtom = value; }
        }

        /// <summary>
        /// Lazily takes the template's first bond when no bond is cached yet. FuseTemplateToBond
        /// uses it to pick which template bond lies along the clicked bond.
        /// </summary>
        public virtual Bond FuseBond
        {
            get
            {
                if (fuseBond == null && templateMolecule != null)
                {
                    fuseBond = templateMolecule.GetChild(Bond.OTYPE) as Bond;
                }
                return fuseBond;
            }
            set { fuseBond = value; }
        }

        /// <summary>
        /// Setting the template also hands it to the tool's button when that button is a
        /// MoleculeButton, so the button and the tool refer to the same molecule.
        /// </summary>
        public virtual Molecule TemplateMolecule
        {
            get
            {
                return templateMolecule;
            }

            set
            {
                templateMolecule = value;
                if (this.Button is MoleculeButton)
                {
                    (this.Button as MoleculeButton).Molecule = value;
                }
            }
        }

        /// <summary>
        /// Hook called with each copy right after it joins the target molecule and before it is
        /// moved to the click point. The default does nothing.
        /// </summary>
        protected virtual void AdjustNewTemplate(Molecule template)
        {
        }

        /// <summary>
        /// Builds the drag rotation frame at the click point and zeroes theta. Example: a click at
        /// (5, 2) gives pivot (5, 2, 0), vertical reference (5, 3, 0) and axis point (5, 2, -1).
        /// The template argument is not read.
        /// </summary>
        protected virtual void AdjustAllAfterAddingTemplate(Molecule template, double canvasX, double canvasY)
        {
            // Set CenterOfRotation point, point for vertical reference.
            centerOfRotation.Set(canvasX, canvasY, 0);
            verticalPoint.Set(canvasX, canvasY + 1, 0);
            norm.Set(canvasX, canvasY, -1);  // Work in the viewing plane.
            theta = 0.0;
        }

        // used for temporary template manipulation
        public void ResetAtomProperties(Molecule template, int newSize)
        {
            // An empty template skips the atom loop, but its Sgroups are still processed below.
            if (template.AtomCount > 0)
            {
                foreach (Atom atom in template.Atoms)
                {
                    if (atom.Xyz.z > 0) atom.Xyz.z = 1.0;
                    else if (atom.Xyz.z < 0) atom.Xyz.z = -1.0;

                    if (newSize == 0)
                    {
                        atom.SetProperty(ChemObject.SIZE, null);
                    }
                    else
                    {
                        atom.Size = newSize;
                    }
                }
            }

            // Sgroups are resized as well, so abbreviation labels match the resized atoms.
            ArrayList sgroups = template.GetChildrenOfType(Sgroup.OTYPE);
            if (sgroups != null)
            {
                foreach (Sgroup s in sgroups)
                {
                    if (newSize == 0)
                    {
                        s.SetProperty(ChemObject.SIZE, null);
                    }
                    else
                    {
                        s.Size = newSize;
                    }
                }
            }
        }

        /// <summary>
        /// Copies the template, clears its sizes, and scales it so its mode bond length equals the
        /// renderer's ObjectLength. The copy is then put on the canvas, added to the molecule,
        /// passed to AdjustNewTemplate and translated so an anchor point lands on (px, py). The
        /// anchor is the atom centroid when FuseAtom is non-null, the NoStruct's XYZ property when
        /// a NoStruct exists, and the molecule Center otherwise. Example: centroid (3, 4) and click
        /// (10, 10) give a shift of (7, 6). Returns null without a template.
        /// </summary>
        public virtual Molecule AddTemplateToMolecule(Molecule molecule, double px, double py)
        {
            Molecule retval = null;
            if (TemplateMolecule != null)
            {
                // Read from the source template; only whether it is null matters here, as it picks
                // the anchor.
                Atom fuseAtom = FuseAtom;

                // All later steps change the copy, so the source template keeps its coordinates
                // and sizes for the next placement.
                Molecule newTemplate = TemplateMolecule.Copy;
                ResetAtomProperties(newTemplate, 0);

                double defaultBondLength = this.Editor.Renderer.ObjectLength;
                newTemplate.ScaleModeBondLengthTo(defaultBondLength);

                if (fuseAtom != null)
                {
                    // Each branch puts the copy on the canvas before AddMolecule; the returned
                    // molecule is the one adjusted and moved.
                    this.Editor.Renderer.PutChildrenOnCanvas(newTemplate);
                    retval = molecule.AddMolecule(newTemplate);
                    AdjustNewTemplate(retval);

                    Point3d centroid = Fragment.GetAtomCoordinateCenter(retval);
                    retval.Translate(px - centroid.x, py - centroid.y);
                }
                else
                {
                    NoStruct ns = (NoStruct)newTemplate.GetChild(NoStruct.OTYPE);
                    if (ns != null)
                    {
                        this.Editor.Renderer.PutChildrenOnCanvas(newTemplate);
                        retval = molecule.AddMolecule(newTemplate);
                        AdjustNewTemplate(retval);
                        this.Editor.Renderer.UpdateContents();
                        // The note's stored position is the anchor, so the note lands exactly
                        // under the cursor.
                        Point3d centroid = (Point3d)ns.GetProperty(Atom.XYZ);
                        retval.Translate(px - centroid.x, py - centroid.y);
                    }
                    else
                    {
                        this.Editor.Renderer.PutChildrenOnCanvas(newTemplate);
                        retval = molecule.AddMolecule(newTemplate);
                        AdjustNewTemplate(retval);
                        Point3d centroid = retval.Center;
                        retval.Translate(px - centroid.x, py- centroid.y);
                    }
                }
            }
            return retval;
        }

        /// <summary>
        /// Fuses the atoms in currentAtoms with molecule atoms that lie within tolerance of them,
        /// and returns the result of Molecule.FuseMolecule. With PromptOnFuse on, it counts the
        /// overlaps beyond the default atoms and asks the user. On No, only defaultAtoms are fused,
        /// and the result is false when there are none. Example: 3 overlaps with 1 default atom
        /// leave 2, so the user is asked; 1 overlap with 1 default leaves 0, so all atoms fuse
        /// without a prompt.
        /// </summary>
        public bool FuseMolecule(Molecule molecule, ArrayList currentAtoms, double tolerance, ArrayList fusedAtoms,
            ArrayList defaultAtoms)
        {
            if (this.Editor.Renderer.Preferences.PromptOnFuse)
            {
                int overlappedAtomCount = molecule.GetOverlappedAtomCount(currentAtoms, tolerance, false);
                // A null default list counts as zero, so every overlap counts toward the prompt.
                int defaultCount = defaultAtoms == null ? 0 : defaultAtoms.Count;

                int answer = overlappedAtomCount - defaultCount;
                if (answer > 0)
                {
                    DialogResult result = MessageBox.Show(this.Editor.Integrator as Form,
                        ResourceFormatter.GetString("Promp_on_Fuse"), "Overlapped atom(s)",
                        MessageBoxButtons.YesNo, MessageBoxIcon.Question);
                    if (result == DialogResult.No)
                    {
                        // Declining keeps only the intended junction, for instance the sprout or
                        // bond atoms, instead of merging every overlapping atom.
                        return (defaultAtoms != null) && molecule.FuseMolecule(defaultAtoms, tolerance, fusedAtoms);
                    }
                }
            }
            return molecule.FuseMolecule(currentAtoms, tolerance, fusedAtoms);

        }

        /// <summary>
        /// Attaches a copy of the template to targetAtom through a new single bond. The copy is
        /// sized to the target atom and scaled to a bond length. A clone of the target atom is
        /// added to the copy and bonded to the copy's FuseAtom. The copy is then moved so that
        /// clone sits on the real target atom, with the template atom pointing at the best sprout
        /// position. Finally it is fused, or attached through a superatom parent, then selected and
        /// drawn. Returns the added molecule, or null without a template or when the sequence
        /// dialog is cancelled.
        /// </summary>
        protected virtual Molecule SproutTemplate(Molecule molecule, Atom targetAtom)
        {
            Molecule retval = null;
            if (TemplateMolecule != null)
            {
                Atom templateAtom = FuseAtom;
                // Stays 0 when FuseAtom is not found in the atom list, so the copy's first atom is
                // used instead.
                int index = 0;
                Atom targetAtomClone = null;

                // Perform a linear search and get the index.
                int numAtoms;
                // The position of FuseAtom in the source list is later used with GetAtom on the
                // copy to find the matching cloned atom.
                ArrayList sproutAtoms = templateMolecule.Atoms;
                numAtoms = sproutAtoms.Count;
                for (int i = 0; i < numAtoms; i++)
                {
                    if ((Atom)sproutAtoms[i] == templateAtom)
                    {
                        index = i;
                        break;
                    }
                }

                retval = templateMolecule.Copy;
                // The sprouted atoms take the target atom's size, so they match their new
                // neighbours.
                ResetAtomProperties( retval, targetAtom.Size );
                // Attachment points are kept only when the main abbreviation has both a left and a
                // right attach point; otherwise they are all removed.
                RemoveExtraAttachmentPointSgroups(retval);

                Atom templateAtomClone = retval.GetAtom(index);

                // Default bond length is the renderer's standard length; the block below can
                // replace it with the picked fragment's own length.
                double bondLength = this.Editor.Renderer.ObjectLength;

                // See if we need to shift the bond length
                bool shouldKeepBondLength = false;
                // With standard-length sprouting off, the copy is scaled to the mode bond length
                // of the fragment of the pickedAtom field, not of the targetAtom parameter. The
                // flag then stops a second scaling to the standard length.
                if (!this.Editor.prefs.SproutBondsAtStandardBondLength)
                {
                    Fragment frag = pickedAtom.Fragment;
                    if (frag != null && frag.Bonds != null)
                    {
                        // If we got here, there's no need to set the scale again.
                        bondLength = frag.ModeBondLength;
                        retval.ScaleModeBondLengthTo(frag.ModeBondLength);
                        shouldKeepBondLength = true;
                    }
                }

                if ( !shouldKeepBondLength )
                    retval.ScaleModeBondLengthTo(bondLength);

                // Default place for the new neighbour of the target atom, one bondLength away. The
                // sequence handling below can replace it.
                Point3d bestSproutPosition = molecule.GetBestSproutPosition(targetAtom, bondLength);

                // Attachment-point groups holding the target atom, captured before sequence
                // handling destroys any. Later they decide whether the superatom reattaches at the
                // original atom.
                ArrayList removeMe = targetAtom.GetParentsOfType(AttachmentPointSgroup.OTYPE);
                Sgroup sequence = targetAtom.GetSequenceParent();
                AttachmentPointSgroup newAtSgroup = null;
                if (sequence != null)
                {
                    // get the attachment point for the right end of the chain, all by default
                    newAtSgroup = sequence.GetFreeAttachGroupWithLowestNum();

                    ArrayList freeAtsgroups = sequence.GetFreeAttachmentGroups();
                    // A collapsed sequence with more than one free attachment point asks the user
                    // which one to use. OK may move the target to that point's attachment atom.
                    // Cancel returns null before anything is added, and the mouse release handler
                    // then ends the undo block.
                    if (!sequence.ExpandedFlag && freeAtsgroups != null && freeAtsgroups.Count > 1)
                    {
                        int api;
                        if (Editor.GetSequenceAttachment(sequence, out api) == DialogResult.OK)
                        {
                            newAtSgroup = sequence.GetAttachmentPointSgroup(api);
                            if (newAtSgroup.AttachmentAtom != targetAtom)
                            {
                                targetAtom = newAtSgroup.AttachmentAtom;
                            }
                        }
                        else
                        {
                            return null;
                        }
                    }
                    else if (sequence.ExpandedFlag && freeAtsgroups != null && freeAtsgroups.Count == 1)
                    {
                        newAtSgroup = freeAtsgroups[0] as AttachmentPointSgroup;
                    }
                    // join to the end of the sequence if the attachment is the right-hand
                    if (newAtSgroup != null && newAtSgroup.AttachmentAtom == targetAtom && newAtSgroup.AtomCount == 2)
                    {
                        Atom leavingAtom = newAtSgroup.Atoms[1] as Atom;
                        if (leavingAtom.GetLeavingSgroupParent() != null && leavingAtom.Xyz != null)
                        {
                            bestSproutPosition = leavingAtom.Xyz;

                            Atom firstAtom = newAtSgroup.GetAtom(0);
                            Atom secondAtom = newAtSgroup.GetAtom(1);
                            // The leaving atom is removed only when it has at most one bond, the
                            // first atom's name is neither "*" nor "S", and the second atom's name
                            // is "H". The first atom's abbreviation attachment point is looked up
                            // before anything is destroyed.
                            if (leavingAtom.BondCount <= 1 && firstAtom != null && !firstAtom.Name.Equals("*")
                                && !firstAtom.Name.Equals("S") && secondAtom != null && secondAtom.Name.Equals("H"))
                            {
                                AttachmentPointSgroup sequenceAtSgroup = null;
                                ArrayList sequenceParents = firstAtom.GetAbbrevSgroupParents();
                                if (sequenceParents != null && sequenceParents.Count > 0)
                                {
                                    foreach (Sgroup parent in sequenceParents)
                                    {
                                        if (parent.GetAttachmentPointSgroup(firstAtom) != null)
                                        {
                                            sequenceAtSgroup = parent.GetAttachmentPointSgroup(firstAtom);
                                            break;
                                        }
                                    }
                                }
                                // remove any hydrogen + R1 from R-chain of Sequence
                                if (leavingAtom != null)
                                {
                                    // The leaving-group parent is read before the atom is
                                    // destroyed, then the group itself goes, followed by the
                                    // abbreviation attachment point found above.
                                    Sgroup leavingSgroup = leavingAtom.GetLeavingSgroupParent();
                                    leavingAtom.Destroy();
                                    if (leavingSgroup != null)
                                    {
                                        leavingSgroup.Destroy();
                                        if (sequenceAtSgroup != null)
                                        {
                                            sequenceAtSgroup.Destroy();
                                        }
                                    }
                                }
                            }
                        }
                    }
                }

                // Get the target atom available -- remove a hydrogen from the leaving
                // group if it's in the right-hand group of a sequence.
                MakeTargetAtomAvailable(targetAtom, newAtSgroup);

                // if there's a trailing *, remove it
                if (sequence != null)
                {
                    // When the sequence's lowest free point faces right, the abbreviation
                    // definition with the same display name and class is looked up. Its
                    // right-facing attachment point with a matching leaving-group ID sets the
                    // sprout position. That position keeps the target's x, and its y is the
                    // target's y plus the definition's attachment-minus-leaving y offset. Example:
                    // definition attachment y 2, leaving y 1, target (4, 6) gives (4, 7). With
                    // several matches the last one wins.
                    AttachmentPointSgroup apsg = sequence.GetFreeAttachGroupWithLowestNum();
                    if (apsg != null && apsg.LeavingGroupPolarity == AttachmentPointSgroup.LeavingGroupPolarityEnum.Right)
                    {
                        // also there might be a branch abbreviation on the right-hand side, and
                        // forcing the amino-acid to point towards it rather than away looks bad, so fix it here.
                        Abbreviation ab = Sgroup.GetAbbreviationWithDisplayName(sequence.DisplayName,
                           sequence.SuperatomClass, true, molecule);
                        if (ab != null)
                        {
                            Molecule sequenceAbbrevMol = ab.MolFileContent;
                            if (sequenceAbbrevMol != null)
                            {
                                Sgroup mainAbbrev = sequenceAbbrevMol.GetMainAbbrev();
                                if (mainAbbrev != null)
                                {
                                    if (mainAbbrev.IsSequenceAbbreviation())
                                    {
                                        ArrayList atGroups =
                                            mainAbbrev.GetAttachGroupsInDirection(AttachmentPointSgroup.LeavingGroupPolarityEnum.Right);
                                        if (atGroups != null && atGroups.Count > 0)
                                            foreach (AttachmentPointSgroup atsg in atGroups)
                                            {
                                                if (atsg.LeavingGroupID == apsg.LeavingGroupID && atsg.AttachmentAtom != null &&
                                                    atsg.LeavingAtom != null)
                                                {
                                                    bestSproutPosition = new Point3d(targetAtom.Xyz.x,
                                                       atsg.AttachmentAtom.Xyz.y - atsg.LeavingAtom.Xyz.y + targetAtom.Xyz.y);
                                                }
                                            }
                                    }
                                }
                            }
                        }
                    }
                }

                // Position in the copy where a new neighbour of the template atom fits best, at
                // the same bond length.
                Point3d bestSproutPositionClone = retval.GetBestSproutPosition(templateAtomClone, bondLength);

                // create the new atom
                targetAtomClone = new Atom(targetAtom);
                targetAtomClone.Xyz.Set(bestSproutPositionClone);

                retval.AddChild(targetAtomClone);

                // create the new bond
                Bond newBond = TemplateSupport.AddBond(retval, templateAtomClone, targetAtomClone, Bond.BondTypeEnum.SINGLE, Bond.StereoBondTypeEnum.Empty);

                // join any sgroups that the target atom is part of
                ArrayList targetAtomSgroups = templateAtomClone.GetAbbrevSgroupParents();
                if (targetAtomSgroups != null)
                    foreach (Sgroup sgroup in targetAtomSgroups)
                        sgroup.AddChild(newBond);


                // Moves the target clone onto the real target atom and turns the copy so the
                // template atom lies toward bestSproutPosition.
                AlignTemplateToPoints(retval, targetAtomClone, targetAtom.Xyz, templateAtomClone, bestSproutPosition);

                // From here on retval is the molecule returned by AddMolecule, and every later
                // step uses it.
                retval = molecule.AddMolecule(retval);

                ArrayList moleculeNewAtoms = retval.Atoms;
                // Snapshots are taken before fusing, which can merge or remove atoms; the
                // selection step below works from them.
                ArrayList currentAtoms = moleculeNewAtoms.Clone() as ArrayList;

                ArrayList newBonds = (ArrayList)retval.GetChildrenOfType(Bond.OTYPE).Clone();

                // Proper fusing of sproutNewAtoms here
                Sgroup targetAtomParent = null;
                // Looks for a superatom parent of type "SUP" that is collapsed, or that has an
                // attachment point for pickedAtom. This choice decides between geometric fusing
                // and superatom attachment.
                if (targetAtom != null)
                {
                    targetAtomParent = null;
                    ArrayList spg = targetAtom.GetParentsOfType(Sgroup.OTYPE);
                    if (spg != null)
                    {
                        foreach (Sgroup parent in spg)
                        {
                            if (parent.Type.Equals("SUP") && (!parent.ExpandedFlag || parent.GetAttachmentPointSgroup(pickedAtom) != null))
                            {
                                targetAtomParent = parent;
                                break;
                            }
                        }
                    }
                }
                // Without such a parent, the target clone lies on the target atom and is merged by
                // an overlap fuse. The tolerance is a tenth of the bond length, so 1.5 gives 0.15.
                // With prompting on, the clone is the only default atom, so declining still joins
                // the template through it.
                if (targetAtomParent == null)
                {
                    ArrayList defaultAtoms = null;
                    if (this.Editor.Renderer.Preferences.PromptOnFuse)
                    {
                        defaultAtoms = new ArrayList();
                        defaultAtoms.Add(targetAtomClone);
                    }
                    FuseMolecule(molecule, moleculeNewAtoms, bondLength / 10.0, null, defaultAtoms);
                    molecule.FindRings();
                    molecule.MakeRingsAromatic();
                }
                else
                {
                    // Fuse a single bond between the leaving group that is
                    // associated with the attachment atom, and the leaf atom
                    // of the sproutNewBond.
                    Atom leafAtom = retval.GetAtom(retval.AtomCount - 1);

                    Bond atomBond = leafAtom.Bonds[0] as Bond;
                    // check if we're attached to an expanded sequence
                    Atom neighbor = atomBond.GetOtherAtom(leafAtom);
                    atomBond.Destroy();
                    leafAtom.Destroy();

                    if (neighbor != null)
                    {
                        AttachmentPointSgroup neighborAttSgroup = null;
                        // When exactly one attachment point held the original target and it
                        // belongs to this parent, the attach call also receives the target atom
                        // and true. Otherwise the plain single-bond attach is used.
                        if (removeMe != null && removeMe.Count == 1)
                        {
                            foreach (AttachmentPointSgroup atsg in removeMe)
                            {
                                if (atsg.HasParent(targetAtomParent))
                                {
                                    neighborAttSgroup = atsg;
                                    break;
                                }
                            }
                        }
                        if (neighborAttSgroup != null)
                        {
                            // if attached to an expanded sequence, then manually create the AP sgroup
                            // to preserve the R position on the template
                            targetAtomParent.Attach(neighbor, Bond.BondTypeEnum.SINGLE, targetAtom, true);
                        }
                        else
                        {
                            targetAtomParent.Attach(neighbor, Bond.BondTypeEnum.SINGLE);
                        }
                    }

                    // now if there's an unconnected structure, then reattach it
                    ArrayList superatomEAGs = targetAtomParent.GetEmptyAttachmentGroups();
                    if (superatomEAGs != null)
                    {
                        foreach (AttachmentPointSgroup apsg in superatomEAGs)
                        {
                            SequenceSupport.RestoreLeavingGroup(
                                targetAtomParent, apsg, apsg.AttachmentAtom, this.Editor, null, this.Editor.Renderer.Preferences.LabelHeight);
                        }
                    }
                }

                // The following code will do the actual syncing of the atom/bond rendered visuals
                if (this.Editor.Renderer.Preferences.SelectLastDrawnItems)
                {
                    this.Editor.Renderer.UpdateContents();
                    for (int currAt = 0, NumAt = currentAtoms.Count; currAt < NumAt; currAt++)
                    {
                        Atom selectAtom = (Atom)currentAtoms[currAt];
                        if (selectAtom != targetAtomClone)
                        {
                            this.Editor.SelectObject(selectAtom);
                        }
                    }

                    for (int currBd = 0, NumBd = newBonds.Count; currBd < NumBd; currBd++)
                    {
                        Bond selectBond = (Bond)newBonds[currBd];
                        this.Editor.SelectObject(selectBond);
                    }
                }

                // flush any changes to the canvas
                this.Editor.Renderer.PutChildrenOnCanvas(molecule);

                this.Editor.Renderer.Refresh();
            }
            return retval;
        }

        /// <summary>
        /// Finds the first "SUP" parent of the target that is collapsed or that has an attachment
        /// point for the target. A given attachment point is used directly; without one, only a
        /// collapsed parent supplies its lowest free point. If that point holds more than one atom,
        /// its leaving atom is removed. An expanded parent with no given point, or no superatom
        /// parent at all, leaves the atom unchanged.
        /// </summary>
        private void MakeTargetAtomAvailable(Atom targetAtom, AttachmentPointSgroup ats)
        {
            Sgroup targetAtomParent = null;
            ArrayList spg = targetAtom.GetParentsOfType(Sgroup.OTYPE);
            if (spg != null)
            {
                foreach (Sgroup parent in spg)
                {
                    if (parent.Type.Equals("SUP") && (!parent.ExpandedFlag || parent.GetAttachmentPointSgroup(targetAtom) != null))
                    {
                        targetAtomParent = parent;
                        break;
                    }
                }
            }
            if (targetAtomParent != null)
            {
                // This case deals with a single bond being broken because
                // two superatoms, clxts for example, are being joined.
                AttachmentPointSgroup leavingAtomInfo = ats != null ? ats :
                    (targetAtomParent.ExpandedFlag ? null : targetAtomParent.GetFreeAttachGroupWithLowestNum());
                if (leavingAtomInfo != null && leavingAtomInfo.AtomCount > 1)
                {
                    leavingAtomInfo.RemoveLeavingAtom();
                }
            }
        }
        /// <summary>
        /// Translates the template so templateOrigin lands on targetOrigin, then rotates it about
        /// targetOrigin. The angle is measured at targetOrigin from templateAt2 to targetAt2, with
        /// the point raised to z = 1 as the axis. Angle returns degrees, which are converted to
        /// radians, so 90 degrees becomes π/2.
        /// </summary>
        protected virtual void AlignTemplateToPoints(Molecule template, Atom templateOrigin, Point3d targetOrigin, Atom templateAt2, Point3d targetAt2)
        {
            double xtrans = targetOrigin.x - templateOrigin.Xyz.x;
            double ytrans = targetOrigin.y - templateOrigin.Xyz.y;

            template.Translate(xtrans, ytrans);

            Point3d p1 = new Point3d(targetOrigin);
            p1.z = 1.0;

            double angle = targetOrigin.Angle(templateAt2.Xyz, targetAt2, p1) * (Math.PI / 180.0);
            template.Rotate(targetOrigin, angle);
        }

        /// <summary>
        /// Starts a placement. It clears the selection, opens the "add template" undo block,
        /// records the press, resets the drag flag and picked atom and bond, and converts the press
        /// to canvas coordinates. It then adds a template copy there and sets the rotation frame at
        /// that point. The canvas must be a MoleculeRenderer because its molecule becomes the
        /// target. Returns false.
        /// </summary>
        protected virtual bool CallOnMousePressed(System.Windows.Forms.MouseEventArgs e, Canvas d)
        {
            this.Editor.UnselectAll();
            if (this.Editor != null)
            {
                this.Editor.BeginUndoBlock("add template");
            }

            xdown = e.X;
            ydown = e.Y;

            isDrag = false;
            pickedAtom = null;
            pickedBond = null;

            MoleculeRenderer r = d as MoleculeRenderer;
            molecule = r.Molecule;
            double px = d.objectx(xdown);
            double py = d.objecty(ydown);
            addedTemplate = AddTemplateToMolecule(molecule, px, py);
            AdjustAllAfterAddingTemplate(addedTemplate, px, py);

            return false;
        }

        /// <summary>
        /// Forwards to translateTool during a fragment move. Otherwise it ignores moves under 4
        /// pixels on both axes: from (100, 100), (103, 97) is ignored and (104, 100) starts a drag.
        /// A drag rotates the placed copy about the press point. The angle to the mouse is snapped
        /// to 15 degrees and the copy is rotated by the change since the last step. Example: theta
        /// 30 and a mouse angle of 52 snap to 45, a 15-degree turn.
        /// </summary>
        protected virtual bool CallOnMouseDragged(System.Windows.Forms.MouseEventArgs e, Canvas d)
        {
            if (isDragging && pickedFragment != null)
            {
                return translateTool.MouseDragged(e, this.Editor.Renderer.GetFirstCanvasObjectForNode(pickedFragment));
            }
            else if (!isDragging)
            {
                if (Math.Abs(xdown - e.X) < 4 && Math.Abs(ydown - e.Y) < 4)
                {
                    return false;
                }

                isDrag = true;

                if (addedTemplate != null)
                {
                    if (pickedAtom != null)
                    {
                        Sgroup parent = pickedAtom.GetAbbrevSgroupParent();
                        // With a picked atom, the copy is added again in three cases. With no
                        // abbreviation parent, or an expanded one where the atom has no attachment
                        // point, the picked atom is also dropped so release does not sprout. With
                        // a single abbreviation the picked atom is kept. In every other case the
                        // copy is destroyed and the drag ends.
                        if (parent == null || (parent.ExpandedFlag && parent.GetAttachmentPointSgroup(pickedAtom) == null))
                        {
                            addedTemplate = molecule.AddMolecule(addedTemplate);
                            this.Editor.Renderer.PutChildrenOnCanvas(molecule);
                            pickedAtom = null;
                        }
                        else
                            if (parent.IsSingleAbbreviation())
                        {
                            addedTemplate = molecule.AddMolecule(addedTemplate);
                            this.Editor.Renderer.PutChildrenOnCanvas(molecule);
                        }
                        else
                        {
                            addedTemplate.Destroy();
                            addedTemplate = null;
                            pickedAtom = null;
                            return false;
                        }
                    }
                    double oldTheta = theta;
                    // At exactly 180 degrees the previous angle is re-measured from the copy's
                    // current centre rather than trusted, then snapped to 15 degrees.
                    if (theta == 180.0)
                    {
                        oldTheta = 15.0 * Math.Round(centerOfRotation.Angle(addedTemplate.Center, verticalPoint,
                                                                              norm) / 15.0);
                    }
                    mousePoint.Set((double)d.objectx(e.X), (double)d.objecty(e.Y), 0);

                    theta = 15.0 * Math.Round(centerOfRotation.Angle(mousePoint, verticalPoint, norm) / 15.0);

                    addedTemplate.Rotate(centerOfRotation, (theta - oldTheta) * (Math.PI / 180.0));

                    // Bonds are realigned after each incremental rotation.
                    addedTemplate.AlignBonds(true);
                }
                return true;
            }
            return false;
        }

        /// <summary>
        /// A fragment being moved goes to translateTool; any other object hands the event to
        /// MouseDragged with the object's canvas.
        /// </summary>
        protected virtual bool CallOnMouseDragged(System.Windows.Forms.MouseEventArgs e, CanvasObject o)
        {
            // is it a frag being dragged?
            if (o.RenderedObject is Fragment && isDragging)
            {
                return translateTool.MouseDragged(e, o);
            }
            else
            {
                return MouseDragged(e, o.TheCanvas);
            }
        }

        /// <summary>
        /// Selects the fragments, reaction arrows, reaction pluses, Rgroups, NoStruct notes and
        /// Rgroup logic items of a placed molecule; a kind with a null list is skipped. The release
        /// handler uses it when a plain atom and bond selection would miss parts of the template.
        /// </summary>
        protected void selectMolecule(Molecule addedTemplate)
        {
            ArrayList fragments = addedTemplate.GetChildrenOfType(Fragment.OTYPE);
            if (fragments != null)
            foreach (Fragment f in fragments)
            {
                this.Editor.SelectObject(f);
            }

            ArrayList arrows = addedTemplate.GetChildrenOfType(ReactionArrow.OTYPE);
            if (arrows != null)
            {
                for (int i = arrows.Count, j = 0; j < i; j++)
                {
                    ReactionArrow re = (ReactionArrow)arrows[j];
                    this.Editor.SelectObject(re);
                }
            }
            ArrayList pluses = addedTemplate.GetChildrenOfType(ReactionPlus.OTYPE);
            if (pluses != null)
            {
                for (int i = pluses.Count, j = 0; j < i; j++)
                {
                    ReactionPlus rp = (ReactionPlus)pluses[j];
                    this.Editor.SelectObject(rp);
                }
            }
            ArrayList rgroups = addedTemplate.GetChildrenOfType(Rgroup.OTYPE);
            if (rgroups != null)
            {
                for (int i = rgroups.Count, j = 0; j < i; j++)
                {
                    Rgroup rg = (Rgroup)rgroups[j];
                    this.Editor.SelectObject(rg);
                }
            }
            ArrayList notes = addedTemplate.GetChildrenOfType(NoStruct.OTYPE);
            if (notes != null)
            {
                for (int i = notes.Count, j = 0; j < i; j++)
                {
                    ChemObject co = (ChemObject)notes[j];
                    this.Editor.SelectObject(co);
                }
            }

            ArrayList rgroupLogics = addedTemplate.GetChildrenOfType(RgroupLogicItem.OTYPE);
            if (rgroupLogics != null)
            {
                for (int i = rgroupLogics.Count, j = 0; j < i; j++)
                {
                    ChemObject rgl = (ChemObject)rgroupLogics[j];
                    this.Editor.SelectObject(rgl);
                }
            }
        }

        /// <summary>
        /// Finishes a placement. Without a copy, a picked atom or bond, or a fragment move, it
        /// refreshes, ends the undo block and may switch tools. A pick in a reagent fragment
        /// returns at once. A fragment move is completed through translateTool. Otherwise a click
        /// on an atom sprouts or fuses the template, a click on a bond fuses it to the bond, and a
        /// drag or free placement fuses the copy's overlaps. Rings, valence checks, selection, the
        /// undo block and tool switching then follow.
        /// </summary>
        protected virtual bool CallOnMouseReleased(System.Windows.Forms.MouseEventArgs e, Canvas d)
        {
            if (!isDragging && addedTemplate == null && pickedAtom == null && pickedBond == null)
            {
                this.Editor.Renderer.Refresh();
                if (this.Editor != null)
                {
                    this.Editor.EndUndoBlock();
                }

                // Holding Shift, or having added into an Rgroup, keeps this tool active.
                if (!bAddedToRgroup && this.Editor.Renderer.Preferences.AutoResetToSelectTool &&
                    (Control.ModifierKeys != Keys.Shift))
                {
                    this.Editor.SwapTool(true);
                }

                return false;
            }

            // An atom or bond in a reagent fragment returns true at once, before any template
            // logic runs.
            if (pickedAtom != null)
            {
                if (this.Editor.CheckForReagentFragment(pickedAtom))
                {
                    return true;
                }
            }
            else if (pickedBond != null)
            {
                if (this.Editor.CheckForReagentFragment(pickedBond))
                {
                    return true;
                }
            }

            Highlighting = true;
            // Ends a fragment move: the release goes to translateTool, the undo block is closed
            // and rings are recomputed.
            if (isDragging && pickedFragment != null)
            {
                bool retval = translateTool.MouseReleased(e, this.Editor.Renderer.GetFirstCanvasObjectForNode(pickedFragment));
                isDragging = false;
                pickedFragment = null;

                if (this.Editor != null)
                {
                    this.Editor.EndUndoBlock();
                }
                molecule.FindRings();
                molecule.MakeRingsAromatic();
                return retval;
            }

            // Copies of the placed atom and bond lists, taken before fusing changes the molecule;
            // they feed the valence check and the selection.
            ArrayList addedAtoms = null;
            ArrayList addedBonds = null;
            if (addedTemplate != null)
            {
                ArrayList atoms = addedTemplate.GetChildrenOfType(Atom.OTYPE);
                if (atoms != null)
                {
                    addedAtoms = atoms.Clone() as ArrayList;
                }
                ArrayList bonds = addedTemplate.GetChildrenOfType(Bond.OTYPE);
                if (bonds != null)
                {
                    addedBonds = bonds.Clone() as ArrayList;
                }
            }

            DisplayPreferences p = ((MoleculeRenderer)d).Preferences;
            ICollection beforeCountergrowth = null;

            // A click on an atom that does not have exactly one bond, or that belongs to a
            // sequence, sprouts the template. The temporary copy is emptied first, and the
            // sprouted molecule is emptied and destroyed afterwards, so only the atoms merged into
            // the target remain.
            if (pickedAtom != null && (pickedAtom.BondCount != 1 || pickedAtom.GetSequenceParent() != null))
            {
                if (!isDrag)
                {
                    // Make sure template is no longer child of temp molecule -- may be permanently added to facade molecule
                    addedTemplate.RemoveAllChildren();
                    addedTemplate = null;
                    Molecule sproutedMol = SproutTemplate(molecule, pickedAtom);
                    if (sproutedMol != null)
                    {
                        sproutedMol.RemoveAllChildren();
                        sproutedMol.Destroy();
                        sproutedMol = null; 
                    }
                    else
                    {
                        // A cancelled sprout ends the undo block and stops.
                        if (this.Editor != null)
                        {
                            this.Editor.EndUndoBlock();
                        }
                        return false;
                    }

                    // update the sequence formula if necessary
                    if (pickedAtom != null)
                    {
                        Sgroup parent = pickedAtom.GetSequenceParent();
                        if (parent != null)
                        {
                            Sgroup.UpdateSequenceStructure(parent, Editor.Molecule.Sgroups, this.Editor.Molecule);
                        }
                    }

                    // update stereo status after 17175
                    pickedAtom.CheckStereoStatus();

                    if (this.Editor != null)
                    {
                        this.Editor.EndUndoBlock();
                    }

                    if (p.AutoResetToSelectTool && Control.ModifierKeys != Keys.Shift)
                    {
                        this.Editor.SwapTool(true);
                    }

                    // Atoms at the picked atom's position are checked for exceeded valence; the
                    // first non-null result is kept.
                    if (pickedAtom != null)
                    {
                        foreach (Atom a in Editor.Molecule.Atoms)
                        {
                            if (a.Xyz.Equals(pickedAtom.Xyz))
                            {
                                beforeCountergrowth = Editor.GetExceededValenceAtoms(a);
                                if (beforeCountergrowth != null)
                                {
                                    break;
                                }
                            }
                        }
                    }
                    this.Editor.Renderer.UpdateContents();

                    // Valence changes are applied only after the renderer update, so the view is
                    // current.
                    if (beforeCountergrowth != null && beforeCountergrowth.Count > 0)
                    {
                        Editor.DoValenceChange(beforeCountergrowth);
                    }
                    pickedAtom = null;
                    return true;
                }
            }

            // Reached by a click on an atom with exactly one bond outside any sequence. The copy
            // is added again and fused at a tenth of the standard bond length, with the picked
            // atom as the prompt default. Reactions and Rgroup templates are not fused.
            if (pickedAtom != null && !isDrag)
            {
                addedTemplate = molecule.AddMolecule(addedTemplate);
                if (addedTemplate != null && !addedTemplate.IsReaction() && !addedTemplate.HasRgroup())
                {
                    ArrayList defaultAtoms = null;
                    if (this.Editor.Renderer.Preferences.PromptOnFuse)
                    {
                        defaultAtoms = new ArrayList();
                        defaultAtoms.Add(pickedAtom);
                    }
                    FuseMolecule(molecule, addedTemplate.Atoms, this.Editor.Renderer.ObjectLength / 10.0, 
                                 null, defaultAtoms);
                    // update bond length for Sgroup with connecting bonds
                    ArrayList parents = pickedAtom.GetAbbrevSgroupParents();
                    if (parents != null)
                    {
                        foreach (Sgroup p1 in parents)
                        {
                            p1.UpdateConnectingBond();
                        }
                    }
                }
                pickedAtom = null;
            }

            else if (pickedBond != null)
            {
                // A click on a bond fuses the template along it and finishes there. A drag over a
                // bond aborts the undo block instead.
                if (!isDrag)
                {
                    FuseTemplateToBond(molecule, pickedBond);
                    if (this.Editor != null)
                    {
                        this.Editor.EndUndoBlock();
                    }

                    if (p.AutoResetToSelectTool && Control.ModifierKeys != Keys.Shift)
                    {
                        this.Editor.SwapTool(true);
                    }

                    // evaluate valence checks pickedbond
                    ArrayList subarray = new ArrayList();
                    if (pickedBond != null)
                    {
                        subarray.Add(pickedBond);
                    }
                    if (pickedAtom != null)
                    {
                        // if both pickedBond and pickedAtoms are overlapping at the same co-ordinates
                        // they should be checked for valence whether they are in the same ring
                        foreach (Atom a in Editor.Molecule.Atoms)
                        {
                            if (a.Xyz.Equals(pickedAtom.Xyz))
                            {
                                subarray.Add(a);
                            }
                        }

                    }
                    if (subarray.Count > 0)
                    {
                        beforeCountergrowth = Editor.GetExceededValenceAtoms(subarray);
                    }
                    this.Editor.Renderer.UpdateContents();
                    if (beforeCountergrowth != null && beforeCountergrowth.Count > 0)
                    {
                        Editor.DoValenceChange(beforeCountergrowth);
                    }
                    pickedBond = null;
                    return true;
                }
                else
                {
                    this.Editor.AbortUndoBlock();
                }
            }
            else if (addedTemplate != null && addedTemplate != null &&
                     !addedTemplate.IsReaction() && !addedTemplate.HasRgroup() && !addedTemplate.HasSuperSgroup())
            {
                FuseMolecule(molecule, addedTemplate.Atoms, this.Editor.Renderer.ObjectLength / 10.0, null, null);
                // update bond length for Sgroup with connecting bonds
                if (pickedAtom != null)
                {
                    ArrayList parents = pickedAtom.GetAbbrevSgroupParents();
                    if (parents != null)
                    {
                        foreach (Sgroup p1 in parents)
                        {
                            p1.UpdateConnectingBond();
                        }
                    }
                }
            }

            // Rings and aromaticity are recomputed for every path that reaches here.
            molecule.FindRings();
            molecule.MakeRingsAromatic();

            // evaluate valence checks all atoms added
            ICollection afterCountergrowth = null;
            if (this.Editor != null)
            {
                // The placed bonds and atoms and the picked atom or bond are checked together; an
                // empty set gives no check.
                ArrayList subarray = new ArrayList();
                if (addedBonds != null && addedBonds.Count > 0)
                {
                    subarray.AddRange(addedBonds);
                }
                if (addedAtoms != null && addedAtoms.Count > 0)
                {
                    subarray.AddRange(addedAtoms);
                }
                if (pickedAtom != null)
                {
                    subarray.Add(pickedAtom);
                }
                if (pickedBond != null)
                {
                    subarray.Add(pickedBond);
                }
                afterCountergrowth = subarray.Count == 0 ? null : this.Editor.GetExceededValenceAtoms(subarray);
            }

            // flush changes to canvas
            this.Editor.Renderer.PutChildrenOnCanvas(molecule);
            this.Editor.Renderer.Refresh();

            if (p.SelectLastDrawnItems)
            {
                // Reactions, Rgroup templates, templates without atoms and templates with more
                // than one fragment are selected object by object through selectMolecule.
                if (addedTemplate != null && (addedTemplate.IsReaction() || addedTemplate.HasRgroup()
                    || addedAtoms == null || addedTemplate.GetChildrenOfType(Fragment.OTYPE).Count > 1) )
                {
                    selectMolecule(addedTemplate);
                }
                else
                {
                    // The fragment holding the first placed atom decides the selection. If it has
                    // more atoms than were placed, the template joined existing structure, and
                    // only its placed atoms and bonds are selected. Example: a 6-atom ring fused
                    // onto a fragment that now has 10 atoms selects just those 6. Otherwise the
                    // whole fragment is selected.
                    if (addedAtoms != null && addedAtoms.Count > 0)
                    {
                        // this block of code deals with real molecule attachments in TemplateMolecules
                        // it assumes that only one fragment will ever be in the TemplateMolecule
                        // and thus, forces selection of the entire fragment if this is the case
                        Fragment container = (Fragment)((Atom)addedAtoms[0]).GetParent(
                            CALSARIX.Draw.Chemistry.Fragment.OTYPE);
                        int totalAtoms = 0;
                        if (container != null)
                        {
                            ArrayList containerAtoms = container.GetChildrenOfType(Atom.OTYPE);
                            if (containerAtoms != null)
                            {
                                totalAtoms = containerAtoms.Count;
                            }
                        }
                        d.UpdateContents();
                        if (container == null || totalAtoms > addedAtoms.Count)
                        {

                            for (int i = 0, j = addedAtoms.Count; i < j; i++)
                            {
                                Atom a = (Atom)addedAtoms[i];
                                if (container == null || container.HasChild(a))
                                {
                                    this.Editor.SelectObject(a);
                                }
                            }
                            if (addedBonds != null)
                            {
                                for (int i = 0, j = addedBonds.Count; i < j; i++)
                                {
                                    Bond b = (Bond)addedBonds[i];
                                    if (container == null || container.HasChild(b))
                                    {
                                        this.Editor.SelectObject(b);
                                    }
                                }
                            }
                        }
                        else if (container != null)
                        {
                            this.Editor.SelectObject(container);
                        }
                    }
                }
            }

            if (this.Editor != null)
            {
                this.Editor.EndUndoBlock();
            }

            // The copy is emptied so it no longer holds the placed objects.
            if (addedTemplate != null)
            {
                // Make sure template is no longer child of temp molecule -- may be permanently added to facade molecule
                addedTemplate.RemoveAllChildren();
                addedTemplate = null;
            }

            if (p.AutoResetToSelectTool && Control.ModifierKeys != Keys.Shift)
            {
                this.Editor.SwapTool(true);
            }

            this.Editor.Renderer.UpdateContents();

            // now that all the post processing has been completed, actually allow the
            // user to lose focus of the application. Having the attached atoms selected
            // and their valence scratched out at the same time seems a bit much.
            if (afterCountergrowth != null && afterCountergrowth.Count > 0)
            {
                Editor.DoValenceChange(afterCountergrowth);
            }
            return true;
        }

        /// <summary>
        /// A fragment move ends through translateTool with the default cursor restored; any other
        /// object hands the release to MouseReleased with the object's canvas.
        /// </summary>
        protected virtual bool CallOnMouseReleased(System.Windows.Forms.MouseEventArgs e, CanvasObject o)
        {
            Highlighting = true;

            if (isDragging && pickedFragment != null)
            {
                isDragging = false;
                pickedFragment = null;
                this.Editor.EditorCursor = Cursors.Default;
                return translateTool.MouseReleased(e, o);
            }
            else
            {
                return MouseReleased(e, o.TheCanvas);
            }
        }

        /// <summary>
        /// Lays a copy of the template along targetBond. The copy's FuseBond is scaled to the
        /// target bond's length and aligned end to end with it. The ends are swapped if that
        /// overlaps the molecule less, and the copy is rotated 180 degrees when it sits on the same
        /// side as the ring or molecule centre. It is then added, fused, valence-checked, drawn and
        /// selected. Nothing happens without a template, or when the template has no bond list.
        /// </summary>
        protected virtual void FuseTemplateToBond(Molecule molecule, Bond targetBond)
        {
            if (TemplateMolecule != null)
            {
                Bond templateBond = FuseBond;
                int index = 0;
                Atom targetAtom1 = targetBond.GetAtom(0);
                Atom targetAtom2 = targetBond.GetAtom(1);
                Bond templateBondClone = null;
                Atom templateAtom1 = null, templateAtom2 = null;

                // The target bond's own length sets the scale and the fusing tolerance, so the
                // template matches the local geometry.
                double bondLength = targetBond.Length();

                // Perform a linear search and get the index.
                ArrayList buildingBondsCollection = templateMolecule.Bonds;
                if (buildingBondsCollection != null)
                {
                    int numBonds = buildingBondsCollection.Count;

                    // Finds FuseBond's position in the source bond list so GetBond can fetch the
                    // matching bond of the copy; an unmatched bond leaves index 0.
                    for (int i = 0; i < numBonds; i++)
                    {
                        if ((Bond)buildingBondsCollection[i] == templateBond)
                        {
                            index = i;
                            break;
                        }
                    }

                    Molecule bondedMolecule = templateMolecule.Copy;

                    // Size is averaged with integer division, so sizes 10 and 13 give 11.
                    ResetAtomProperties( bondedMolecule, (targetAtom1.Size + targetAtom2.Size) / 2 );
                    RemoveExtraAttachmentPointSgroups(bondedMolecule);

                    templateBondClone = bondedMolecule.GetBond(index);

                    templateAtom1 = templateBondClone.GetAtom(0);
                    templateAtom2 = templateBondClone.GetAtom(1);

                    bondedMolecule.Scale(templateBondClone, bondLength);

                    AlignTemplateToPoints(bondedMolecule, templateAtom1, targetAtom1.Xyz, templateAtom2, targetAtom2.Xyz);

                    // The aligned copy is scored by counting its atoms near existing atoms. Above
                    // 2, the reversed alignment is tried. It is kept unless the original had fewer
                    // overlaps, so ties keep the reversed one. Example: 4 then 3 keeps reversed; 3
                    // then 5 restores the original; a score of 2 never tries reversing.
                    int dontFlipScore = OverlapScore(bondedMolecule, molecule);
                    if (dontFlipScore > 2)
                    {
                        AlignTemplateToPoints(bondedMolecule, templateAtom1, targetAtom2.Xyz, templateAtom2, targetAtom1.Xyz);
                        // if they're the same, keep the default "do flip"
                        if (dontFlipScore < OverlapScore(bondedMolecule, molecule))
                        {
                            // the alternate is better, go with that (undo the flip).
                            AlignTemplateToPoints(bondedMolecule, templateAtom1, targetAtom1.Xyz, templateAtom2, targetAtom2.Xyz);
                        }
                    }

                    // Flip 180 Degrees if needed
                    Point3d xyzTargetAtom1 = targetAtom1.Xyz;
                    Point3d xyzTargetAtom2 = targetAtom2.Xyz;
                    Point3d bondedMolCenter = Fragment.GetAtomCoordinateCenter(bondedMolecule);

                    // Determine which side the modeVal center is on
                    Point3d modeCenter;
                    // The side reference is the average of the centres of the rings holding the
                    // bond, or the molecule's atom centre when none are found. The summed centres
                    // are divided by the number of ring parents.
                    ArrayList parents = targetBond.GetParentsOfType(Ring.OTYPE);
                    Point3d bonded1 = new Point3d();
                    int parentCount = 0;
                    if (parents != null)
                    {
                        for (int j = 0; j < parents.Count; j++)
                        {
                            Ring bondRing = (Ring)parents[j];
                            if (bondRing != null)
                            {
                                Point3d ringCenter = bondRing.RingCenter();
                                if (ringCenter != null)
                                {
                                    bonded1.Add(ringCenter);
                                    parentCount++;
                                }
                            }
                        }
                        parentCount = parents.Count;
                    }
                    if (parentCount != 0)
                    {
                        bonded1.Scale(1 / (double)parentCount);
                        modeCenter = bonded1;
                    }
                    else
                    {
                        modeCenter = Fragment.GetAtomCoordinateCenter(molecule);
                    }

                    // These terms describe the line through the two target atoms, a'x + b'y + c' =
                    // 0, with a' = dy, b' = -dx and c' = y1·dx - x1·dy. A positive product of the
                    // values at the copy's centre and at the reference centre puts both on the
                    // same side, so the copy is turned 180 degrees about the bond midpoint.
                    // Example: bond (0,0)-(1,0) gives -y; centres at y 0.8 and 0.5 multiply to
                    // 0.4, so it flips.
                    double x1minx2 = xyzTargetAtom2.x - xyzTargetAtom1.x;
                    double y1miny2 = xyzTargetAtom2.y - xyzTargetAtom1.y;
                    double aPrime = y1miny2;
                    double bPrime = -x1minx2;
                    double cPrime = xyzTargetAtom1.y * x1minx2 - xyzTargetAtom1.x * y1miny2;
                    if (x1minx2 != 0)
                    {
                        /* 
                        * Rotation is unnecessary IF: 
                        * 
                        * 1. Relationship of points are on the same side
                        * of the point defined by: 
                        * 
                        *     (aPrime * xBondedMolCenter + bPrime *
                        * yBondedMolCenter + cPrime)
                        * 
                        * and
                        * 
                        *     (aPrime * xModeCenter + bPrime *
                        * yModeCenter + cPrime)
                        * 
                        * OR
                        * 
                        * 2. Points are in the same relative vertical
                        * position with respect to the birth bond. 
                        */

                        if ((aPrime * bondedMolCenter.x + bPrime * bondedMolCenter.y + cPrime) * (aPrime * modeCenter.x + bPrime * modeCenter.y + cPrime) > 0)
                        {
                            // Rotate about the midpoint of the connecting bond
                            Point3d midpoint = new Point3d((xyzTargetAtom1.x + xyzTargetAtom2.x) / (double)2.0,
                                                           (xyzTargetAtom1.y + xyzTargetAtom2.y) / (double)2.0);

                            bondedMolecule.Rotate(midpoint, ((double)180.0 * (Math.PI / 180.0)));
                        }
                    }
                    // Vertical case with (x1 - x2) == 0
                    else if ((bondedMolCenter.x - xyzTargetAtom1.x) *
                        (modeCenter.x - xyzTargetAtom1.x) > 0)
                    {
                        Point3d midpoint = new Point3d((xyzTargetAtom1.x + xyzTargetAtom2.x) / (double)2.0,
                                                       (xyzTargetAtom1.y + xyzTargetAtom2.y) / (double)2.0);
                        bondedMolecule.Rotate(midpoint, (double)-180.0 * (Math.PI / (double)180.0));
                    }

                    // ========================
                    // fuse the new structure
                    // ========================
                    ArrayList fuseAtoms;
                    ArrayList fuseBonds;


                    // Atom and bond lists are copied before adding and fusing, and are used for
                    // selection afterwards.
                    fuseAtoms = (ArrayList)(bondedMolecule.Atoms.Clone());
                    fuseBonds = (ArrayList)(bondedMolecule.Bonds.Clone());

                    bondedMolecule = molecule.AddMolecule(bondedMolecule);
                    ArrayList addedAtoms = bondedMolecule.Atoms;

                    // With prompting on, the copy's two bond atoms are the defaults, so declining
                    // still joins the template along the bond.
                    ArrayList defaultAtoms = null;
                    if (this.Editor.Renderer.Preferences.PromptOnFuse)
                    {
                        defaultAtoms = new ArrayList();
                        defaultAtoms.Add(templateAtom1);
                        defaultAtoms.Add(templateAtom2);
                    }

                    FuseMolecule( molecule, addedAtoms, bondLength / 10.0, null, defaultAtoms );
                    // With the invalid-valence prompt off, the molecule's valence check runs
                    // directly after fusing.
                    if (!this.Editor.Renderer.Preferences.PromptInvalidValence)
                    {
                        molecule.ValenceCheck(true);
                    }
                    this.Editor.Renderer.PutChildrenOnCanvas(molecule);
                    molecule.FindRings();
                    molecule.MakeRingsAromatic();

                    MoleculeRenderer p = this.Editor.Renderer;
                    // Selection skips the copy's fused bond and any atom that has it as a parent,
                    // so only the newly drawn part is highlighted.
                    if (p.Preferences.SelectLastDrawnItems)
                    {
                        p.UpdateContents();
                        if (fuseAtoms != null)
                        {
                            for (int currAt = 0, numAt = fuseAtoms.Count; currAt < numAt; currAt++)
                            {
                                Atom selectAtom = (Atom)fuseAtoms[currAt];
                                if (!selectAtom.HasParent(templateBondClone))
                                {
                                    this.Editor.SelectObject(selectAtom);
                                }
                            }
                        }

                        if (fuseBonds != null)
                        {
                            for (int currBd = 0, numBd = fuseBonds.Count; currBd < numBd; currBd++)
                            {
                                Bond selectBond = (Bond)fuseBonds[currBd];

                                if (selectBond != templateBondClone)
                                {
                                    this.Editor.SelectObject(selectBond);
                                }
                            }
                        }
                    }

                    // Destroy the attached Molecule that was added to the currently
                    // existing Molecule by Molecule.AddMolecule.  This fixes double deletion
                    // bugs when hitting the <delete> key after we've added a new molecule
                    // without clearing the newly added molecule from the selection buffer.
                    bondedMolecule.RemoveAllChildren();
                    bondedMolecule = null;

                }
            }
        }

        /// <summary>
        /// Counts atoms of mol1 that have an atom of mol2 within half of mol2's average bond
        /// length. When mol2's average is zero or less, mol1's average is used. Example: an average
        /// of 1.5 gives a tolerance of 0.75.
        /// </summary>
        protected virtual int OverlapScore(Molecule mol1, Molecule mol2)
        {
            int overlaps = 0;

            double tolerance = mol2.AverageBondLength / 2.0f;
            if (tolerance <= 0)
                tolerance = mol1.AverageBondLength / 2.0f;

            ArrayList allAtoms = mol1.Atoms;
            for (int i = 0; i < allAtoms.Count; i++)
            {
                Atom a = (Atom)allAtoms[i];
                if (mol2.FindNearestAtomWithin(a.Xyz, tolerance) != null)
                    overlaps++;
            }

            return overlaps;
        }

        /// <summary>
        /// True only when the molecule is non-null and its main abbreviation has both a left and a
        /// right attach point; anything else returns false.
        /// </summary>
        protected bool MoleculeIsValidSequence(Molecule toTest)
        {
            bool retval = false;
            if (toTest != null && toTest != null)
            {
                Sgroup mainAbbrev = toTest.GetMainAbbrev();
                if (mainAbbrev != null && mainAbbrev.GetLeftAttachPoint() != null
                     && mainAbbrev.GetRightAttachPoint() != null)
                {
                    retval = true;
                }
            }
            return retval;
        }

        /// <summary>
        /// Unless the molecule is a valid sequence, destroys every attachment-point Sgroup of its
        /// main abbreviation. The list is fetched again after each Destroy, and the loop stops when
        /// it is null or empty. A molecule without a main abbreviation is left alone.
        /// </summary>
        protected void RemoveExtraAttachmentPointSgroups(Molecule toModify)
        {
            Sgroup mainAbbrev = toModify.GetMainAbbrev();
            if (mainAbbrev != null && !MoleculeIsValidSequence(toModify))
            {
                ArrayList sgapn = mainAbbrev.GetChildrenOfType(AttachmentPointSgroup.OTYPE);
                while (sgapn != null && sgapn.Count > 0)
                {
                    (sgapn[0] as AttachmentPointSgroup).Destroy();
                    sgapn = mainAbbrev.GetChildrenOfType(AttachmentPointSgroup.OTYPE);
                }
            }
        }

        /// <summary>
        /// Applies the sequence test to the source template rather than to a copy.
        /// </summary>
        protected bool TemplateMoleculeIsValidSequence
        {
            get
            {
                return MoleculeIsValidSequence(templateMolecule);
            }
        }
    }
}
