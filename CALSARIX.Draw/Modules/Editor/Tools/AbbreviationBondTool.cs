/*
 * Implements a mouse tool that draws bonds from abbreviation groups, from atoms that are
 * attachment points of abbreviations, and from sequence units, to another abbreviation, to a
 * nearby atom, or to a new atom that follows the cursor. A press picks the start object and opens
 * an undo block. Drag steps replace the temporary bond and atom as the target changes, choosing
 * attachment points with a ranked direction test. A release either aborts the undo block or
 * commits the bond: it updates attachment info on both ends, may ask the user for an attachment
 * point, and between two abbreviations calls Disulfide.CreateDisulfide, SetSequenceCrosslink and
 * the lactam/lactone merge. All handlers share the picked/near fields, which initialiseEditing
 * resets between gestures.
 */
using CALSARIX.Draw.Chemistry;
using CALSARIX.Draw.Nodes;
using CALSARIX.Draw.Rendering;
using CALSARIX.Draw.Utils;
using System;
using System.Collections;
using System.ComponentModel;
using System.Windows.Forms;
using static CALSARIX.Draw.Modules.Editor.DeleteSupport;

namespace CALSARIX.Draw.Modules.Editor.Tools
{
    /// <summary>
    /// Tool state lives in instance fields that MousePressed fills, each drag step refines and
    /// MouseReleased reads. The tool declines all work in sequence chain edit mode, on right-button
    /// gestures and on presses made with Control held.
    /// </summary>
    [EditorBrowsable(EditorBrowsableState.Never)]
    public class AbbreviationBondTool : EditorTool
    {
        /// <summary>
        /// Sequence unit under the press. Its related abbreviation becomes pickedAbbrev, and its
        /// TemporaryCrosslinkUnit marker shows Start or StartBad until initialiseEditing sets it
        /// back to None.
        /// </summary>
        [CleanupHint(CleanupHint.Hint.SetNull)]
        protected SequenceUnit pickedSequenceUnit;
        /// <summary>
        /// Sequence unit the drag is over, set by MouseDragged(CanvasObject) and cleared by
        /// ObjectExited. While it is set, MouseDragged(Canvas) keeps nearAbbrev instead of
        /// detecting it again, and the unit's marker shows EndGood or EndBad.
        /// </summary>
        [CleanupHint(CleanupHint.Hint.SetNull)]
        protected SequenceUnit endSequenceUnit;
        /// <summary>
        /// Screen position of the press. Drag and release both compare against it, so a movement
        /// under 4 pixels on both axes counts as a click.
        /// </summary>
        public int xdown;
        public int ydown;

        /// <summary>
        /// Abbreviation the gesture started on. The field can be swapped for a different Sgroup
        /// object, because ConvertInternalToFullSequence during a drag and SetSequenceCrosslink on
        /// release both return the group that replaces it.
        /// </summary>
        [CleanupHint(CleanupHint.Hint.SetNull)]
        private Sgroup pickedAbbrev;
        /// <summary>
        /// Atom on the picked side that the temporary bond is anchored to. It is cleared at the
        /// start of every drag step and recomputed from attachment groups or from position.
        /// </summary>
        [CleanupHint(CleanupHint.Hint.SetNull)]
        private Atom pickedAbbrevAtom;
        /// <summary>
        /// Attachment point group chosen on the picked side. It is set together with
        /// pickedAbbrevAtom by SetAttachmentAtomsAndGroups or GetBestAttachAtom, and the user's
        /// choice may replace it on release.
        /// </summary>
        [CleanupHint(CleanupHint.Hint.SetNull)]
        private AttachmentPointSgroup pickedAttachGroup;
        /// <summary>
        /// Abbreviation the drag currently targets. Without an end sequence unit it is recomputed
        /// on each MouseDragged(Canvas) step from the object under the cursor.
        /// </summary>
        [CleanupHint(CleanupHint.Hint.SetNull)]
        private Sgroup nearAbbrev;
        /// <summary>
        /// Existing atom within atomSnapTolerance of the cursor that a bond was drawn to. It is
        /// only searched for when no target abbreviation is set.
        /// </summary>
        [CleanupHint(CleanupHint.Hint.SetNull)]
        private Atom nearAtom;
        /// <summary>
        /// Atom of the target abbreviation that the bond ends on; the counterpart of
        /// pickedAbbrevAtom.
        /// </summary>
        [CleanupHint(CleanupHint.Hint.SetNull)]
        private Atom nearAbbrevAtom;
        /// <summary>
        /// Attachment point group chosen on the target side. It is filled only when the best-pair
        /// search or GetBestAttachAtom runs for nearAbbrev.
        /// </summary>
        [CleanupHint(CleanupHint.Hint.SetNull)]
        private AttachmentPointSgroup nearAttachGroup;
        /// <summary>
        /// Temporary atom that follows the cursor when the bond has no existing target. It is
        /// created once per drag and only moved afterwards. On release it survives only if the
        /// commit path clears this field before the final cleanup, which otherwise destroys it.
        /// </summary>
        [CleanupHint(CleanupHint.Hint.SetNull)]
        public Atom newAtom;
        /// <summary>
        /// Temporary bond of the current drag step. Drag steps destroy and rebuild it when the
        /// target changes, and MouseReleased either commits it or destroys it.
        /// </summary>
        [CleanupHint(CleanupHint.Hint.SetNull)]
        public Bond newBond;
        /// <summary>
        /// Cached by setAverageBondLength when something is picked; it sets the atom snap distance
        /// that drag steps use.
        /// </summary>
        internal double averageBondLength;
        /// <summary>
        /// Radius in object coordinates within which FindNearestAtomWithin snaps the cursor to an
        /// existing atom; it is 0.3 times averageBondLength.
        /// </summary>
        internal double atomSnapTolerance;
        /// <summary>
        /// Recorded at press time, so every later drag and release handler of the same gesture
        /// ignores it when Control was held, even if the key is let go meanwhile.
        /// </summary>
        protected bool controlPressedOnMouseDown;

        /// <summary>
        /// Read from the editor's BondChooserTool on every access, so a change in the chooser
        /// applies from the next drag step on. Bonds between two sequences override it with SINGLE.
        /// </summary>
        public Bond.BondTypeEnum BondOrder
        {
            get
            {
                BondChooserTool bondChooer = (BondChooserTool)(this.Editor.GetTool(typeof(BondChooserTool)));
                return bondChooer.BondOrder;
            }
        }

        /// <summary>
        /// Stereo setting of the BondChooserTool. It is passed to addBond for atom-level bonds; the
        /// Sgroup.Attach calls do not take it.
        /// </summary>
        public Bond.StereoBondTypeEnum BondStereo
        {
            get
            {
                BondChooserTool bondChooer = (BondChooserTool)(this.Editor.GetTool(typeof(BondChooserTool)));
                return bondChooer.BondStereo;
            }
        }

        /// <summary>
        /// When true, drawn bonds get AltStereoDisplay set. Like the other settings, it is fetched
        /// from BondChooserTool on each read.
        /// </summary>
        public bool BondAlternate
        {
            get
            {
                BondChooserTool bondChooer = (BondChooserTool)(this.Editor.GetTool(typeof(BondChooserTool)));
                return bondChooer.BondAlternate;
            }
        }

        /// <summary>
        /// The node types handled by this tool (at the tool's level - the operations
        /// may modify other node types!).
        /// </summary>
        public override NodeProperty[] HandledObjectTypes
        {
            // In sequence chain edit mode the tool claims no node types and returns the shared
            // empty array none instead of toolObjectTypes.
            get
            {
                if (Editor.IsSequenceChainEditMode)
                {
                    return none;
                }
                else
                {
                    return toolObjectTypes;
                }
            }
        }

        /// <summary>
        /// Sgroups, atoms and sequence units, the three kinds of start object that MousePressed
        /// accepts.
        /// </summary>
        internal static Draw.Nodes.NodeProperty[]
            toolObjectTypes = new NodeProperty[]
            {
                Sgroup.OTYPE,
                Atom.OTYPE,
                SequenceUnit.OTYPE
            };

        /// <summary>
        /// Shared zero-length array, so HandledObjectTypes returns an empty array rather than null.
        /// </summary>
        internal static Draw.Nodes.NodeProperty[]
            none = new NodeProperty[] { };

        /// <summary>
        /// Sequence abbreviations expanded from their one-atom form during a drag so that an
        /// atom-level bond can be built. MouseReleased converts them back on commit, and
        /// initialiseEditing clears the list.
        /// </summary>
        internal ArrayList temporaryExpandeSeqList = new ArrayList();

        public AbbreviationBondTool(GenericEditorModule editor, Widget w) : base(editor, w)
        {
        }

        /// <summary>
        /// Decides what the gesture starts from, in this order: a SUP abbreviation, an atom that is
        /// an attachment point of an abbreviation, or a sequence unit whose related abbreviation is
        /// then used. It returns false on every path; the effect of a press is the picked state and
        /// the undo block it opens.
        /// </summary>
        public override bool MousePressed(MouseEventArgs e, CanvasObject o)
        {
            
            // A chain-type SequenceEditorTool that is active owns the gesture, so this tool picks
            // nothing.
            SequenceTool st = Editor.GetSequenceToolIfActive();
            if (st != null && st is SequenceEditorTool && (st as SequenceEditorTool).ToolType == SequenceEditorTool.SequenceToolTypeEnum.CHAIN)
            {
                return false;
            }

            if (Editor.IsSequenceChainEditMode)
            {
                return false;
            }
            // Presses are ignored while the undo manager is running, which leaves the previous
            // state untouched.
            if (!this.Editor.UndoManager.Running)
            {
                // Right-button or Control presses pick nothing. The stored flag makes the drag and
                // release handlers bail out for the same gesture.
                controlPressedOnMouseDown = (Control.ModifierKeys & Keys.Control) != 0;
                if (e.Button == MouseButtons.Right || controlPressedOnMouseDown)
                {
                    return false;
                }
                // Clears what an earlier gesture left behind, including crosslink markers on
                // sequence units, before anything new is picked.
                initialiseEditing(e);

                // Allow bond tools only to interact with SUP groups - not MIX,FOR, etc.
                // This allows for a stark contrast between a SUP and a MIX group
                // that is intuitive.
                Sgroup sg = o.GetRenderedSgroup();
                // A group made of several abbreviations can only be picked while it has a free
                // attachment group. A single abbreviation is picked even when it has none.
                if (sg != null && sg.Type.Equals("SUP"))
                {
                    ArrayList freeAtSgrps = sg.GetFreeAttachmentGroups();
                    if (!sg.IsSingleAbbreviation())
                    {
                        if (freeAtSgrps == null || freeAtSgrps.Count == 0)
                        {
                            return false;
                        }
                    }
                    pickedAbbrev = sg;
                }
                else
                {
                    // An atom counts only if one of its abbreviation parents has an attachment
                    // point for it. pickedAtom is nulled first and restored at the first such
                    // parent, so a plain atom leaves pickedAtom null.
                    this.pickedAtom = o.GetRenderedAtom();
                    if (this.pickedAtom != null)
                    {
                        Atom tempAtom = this.pickedAtom;
                        this.pickedAtom = null;
                        ArrayList al = tempAtom.GetAbbrevSgroupParents();
                        if (al != null && al.Count > 0)
                        {
                            foreach (object abbrevSgroup in al)
                            {
                                if ((abbrevSgroup as Sgroup).GetAttachmentPointSgroup(tempAtom) != null)
                                {
                                    this.pickedAtom = tempAtom;
                                    break;
                                }
                            }
                        }
                    }
                }

                // The undo block opens only when something was picked; MouseReleased later ends it
                // on commit or aborts it.
                if (this.pickedAtom != null || this.pickedAbbrev != null)
                {
                    this.Editor.BeginUndoBlock("draw abbreviation bond");
                    setAverageBondLength();
                }
                else
                {
                    // Fallback: a sequence unit with a related abbreviation starts a crosslink
                    // gesture. Its marker shows Start when the abbreviation has a free attachment
                    // group and StartBad when it has none, and a separate undo block is opened.
                    this.pickedSequenceUnit = o.GetRenderedOfType(typeof(SequenceUnit)) as SequenceUnit;
                    if (this.pickedSequenceUnit != null)
                    {
                        this.pickedAbbrev = this.pickedSequenceUnit.RelatedAbbrev;
                        if (this.pickedAbbrev != null)
                        {
                            this.Editor.BeginUndoBlock("create disulfide/crosslink");
                            ArrayList freeAtSgrps = this.pickedAbbrev.GetFreeAttachmentGroups();
                            if (freeAtSgrps != null && freeAtSgrps.Count > 0)
                            {
                                this.pickedSequenceUnit.TemporaryCrosslinkUnit = SequenceUnit.CrossLinkStateEnum.Start;
                            }
                            else
                            {
                                this.pickedSequenceUnit.TemporaryCrosslinkUnit = SequenceUnit.CrossLinkStateEnum.StartBad;
                            }
                        }
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// A press on empty canvas only records the position and resets state. Nothing is picked
        /// and no undo block opens, so later drag steps create no bond.
        /// </summary>
        public override bool MousePressed(MouseEventArgs e, Canvas c)
        {
            controlPressedOnMouseDown = (Control.ModifierKeys & Keys.Control) != 0;
            if (e.Button == MouseButtons.Right || controlPressedOnMouseDown)
            {
                return false;
            }
            initialiseEditing(e);
            return false;
        }
        /// <summary>
        /// Every bond drawn to an existing atom or to the free-end atom goes through this virtual
        /// hook, so a subclass can change how such bonds are created. The result may be null.
        /// </summary>
        public virtual Bond addBond(Molecule molecule, Atom atom1, Atom atom2, Bond.BondTypeEnum order, Bond.StereoBondTypeEnum stereo)
        {
            return molecule.AddBond(atom1, atom2, order, stereo);
        }

        /// <summary>
        /// Resets per-gesture state; it is called on presses and at the end of releases. Markers on
        /// both sequence units are set back to None before the references are dropped, since
        /// afterwards nothing could reach them. It only drops the references to newAtom and newBond
        /// without destroying them, and it leaves pickedAbbrevAtom and nearAbbrevAtom alone;
        /// MouseDragged(Canvas) clears those at each step.
        /// </summary>
        public virtual void initialiseEditing(MouseEventArgs e)
        {
            this.xdown = e.X;
            this.ydown = e.Y;

            if (this.pickedSequenceUnit != null)
            {
                this.pickedSequenceUnit.TemporaryCrosslinkUnit = SequenceUnit.CrossLinkStateEnum.None;
            }

            if (endSequenceUnit != null)
            {
                endSequenceUnit.TemporaryCrosslinkUnit = SequenceUnit.CrossLinkStateEnum.None;                
            }

            pickedAbbrev = null;
            pickedAtom = null;
            nearAtom = null;
            nearAbbrev = null;
            pickedAttachGroup = null;
            nearAttachGroup = null;
            pickedSequenceUnit = null;
            endSequenceUnit = null;
            temporaryExpandeSeqList.Clear();
            newAtom = null;
            newBond = null;
        }

        /// <summary>
        /// With an editor the length comes from Renderer.ObjectLength; without one it falls back to
        /// 0.7. Example: 0.7 gives a snap tolerance of 0.3 × 0.7 = 0.21.
        /// </summary>
        public virtual void setAverageBondLength()
        {
            if (this.Editor != null)
            {
                this.averageBondLength = Editor.Renderer.ObjectLength;
            }
            else
            {
                this.averageBondLength = 0.7;
            }
            this.atomSnapTolerance = 0.3 * this.averageBondLength;
        }

        /// <summary>
        /// Rebuilds the temporary bond for the current cursor position. Three cases are tried in
        /// order: a target abbreviation other than the picked one (abbreviation-to-abbreviation
        /// bond), an existing atom within snap distance, or a free-end atom at the cursor. Canvas
        /// drags call it directly, and MouseDragged(CanvasObject) calls it after updating
        /// endSequenceUnit and nearAbbrev. It returns true and refreshes the renderer when the
        /// drawing changed.
        /// </summary>
        public override bool MouseDragged(MouseEventArgs e, Canvas c)
        {
            if (e.Button == MouseButtons.Right || controlPressedOnMouseDown)
            {
                return false;

            }
            // Example: with a press at (100,100) and the cursor at (103,97), both differences are
            // below 4, so nothing happens. At (104,100) the step proceeds.
            if (Math.Abs(xdown - e.X) < 4 && Math.Abs(ydown - e.Y) < 4)
            {
                return false; // drag is too small
            }

            bool changed = false;
            // The target atom and both attachment choices are derived again on every step, so
            // choices made for an earlier target are not reused.
            this.nearAtom = null;
            pickedAbbrevAtom = null;
            nearAbbrevAtom = null;
            pickedAttachGroup = null;
            nearAttachGroup = null;
            // Cursor position converted from screen to object coordinates. It is used for atom
            // snapping and for placing the free-end atom.
            CALSARIX.Draw.Utils.Point3d p = new CALSARIX.Draw.Utils.Point3d(c.objectx(e.X), c.objecty(e.Y));

            // When the previous step bonded to an abbreviation, that abbreviation is remembered so
            // the free-end branch can remove the old bond once the cursor has left it. With an end
            // sequence unit set, nearAbbrev came from that unit and is kept.
            Sgroup oldNearAbbrev = null;
            if (endSequenceUnit == null)
            {
                if (nearAbbrev != null && newBond != null)
                {
                    oldNearAbbrev = nearAbbrev;
                }
                nearAbbrev = null;
            }

            CanvasObject o = c.FindObjectUnderMouse(e.X, e.Y);
            // Targets are SUP sequence abbreviations outside the LGRP class and single
            // abbreviations. Any other group of class LGRP ends the step with no change.
            if (o != null && endSequenceUnit == null)
            {
                Sgroup sg = o.GetRenderedSgroup();
                if (sg != null)
                {
                    if ("SUP".Equals(sg.Type) && sg.IsSequenceAbbreviation() && !"LGRP".Equals(sg.SuperatomClass))
                    {
                        nearAbbrev = sg;
                    }
                    else if (sg.IsSingleAbbreviation())
                    {
                        nearAbbrev = sg;
                    }
                    else if (sg.SuperatomClass.Equals("LGRP"))
                    {
                        return false;
                    }
                }
            }
            else
            {
                // Reached when nothing is under the cursor or an end sequence unit is set. A bond
                // drawn from a picked atom to an existing object, with no free-end atom, is
                // removed, and the step reports a change.
                if (this.pickedAbbrev == null && newBond != null && newAtom == null)
                {
                    DetachNewBond();
                    return true;
                }
            }            
            // Abbreviation target: the previous temporary bond and atom are removed first, so at
            // most one temporary bond exists at a time.
            if (nearAbbrev != null && nearAbbrev != pickedAbbrev)
            {
                DetachNewBond();
                DetachNewAtom();
                // The start was an attachment-point atom, so the ranked search pairs its
                // attachment group with a free group of the target. A bond is made only when both
                // atoms were found and are not already bonded. The group-based Attach is tried
                // first, and the atom-based Attach runs when it returns null. The step counts as
                // changed even when no bond results.
                if (this.pickedAtom != null)
                {
                    SetBestAttachmentPointsBetweenAbbrevs(this.pickedAtom, nearAbbrev);
                    if (pickedAbbrevAtom != null && nearAbbrevAtom != null && !pickedAbbrevAtom.HasBondToAtom(nearAbbrevAtom))
                    {
                        Sgroup sg = this.pickedAtom.GetAbbrevSgroupParent();
                        if (pickedAttachGroup != null && nearAttachGroup != null)
                        {
                            newBond = sg.Attach(pickedAttachGroup, nearAttachGroup,  BondOrder, false);
                            if(newBond == null)
                            {
                                newBond = sg.Attach(nearAbbrevAtom, BondOrder, pickedAbbrevAtom, false);
                            }
                        }
                        else
                        {
                            newBond = sg.Attach(nearAbbrevAtom, BondOrder, pickedAbbrevAtom, false);
                        }
                    }
                    changed = true;
                }
                else if (pickedAbbrev != null && pickedAbbrev != nearAbbrev)
                {
                    // The start was an abbreviation. How the attachment atoms are found depends on
                    // which sides are sequence abbreviations.
                    ArrayList freeAtSgrpsAtPicked = pickedAbbrev.GetFreeAttachmentGroups();
                    ArrayList freeAtSgrpsAtNear = nearAbbrev.GetFreeAttachmentGroups();
                    bool isSequence = pickedAbbrev.IsSequenceAbbreviation() && nearAbbrev.IsSequenceAbbreviation();
                    if (isSequence)
                    {
                        // When the target sits directly after or before the picked abbreviation,
                        // each side still in its one-atom form (AtomCount at most 1) is converted
                        // to full form with the standard bond length. Its sequence unit is pointed
                        // at the new group, and the group is listed once in
                        // temporaryExpandeSeqList so it can be collapsed on release.
                        if (pickedAbbrev.GetAbbrevAfter() == nearAbbrev || pickedAbbrev.GetAbbrevPrevious() == nearAbbrev)
                        {
                            if (pickedAbbrev.AtomCount <= 1)
                            {
                                SequenceUnit su = pickedAbbrev.RelatedSeqUnit;
                                pickedAbbrev = Sgroup.ConvertInternalToFullSequence(pickedAbbrev, pickedAbbrev.Molecule, this.Editor.Renderer.prefs.StandardBondLength);
                                if (su != null)
                                {
                                    su.RelatedAbbrev = pickedAbbrev;
                                }                                
                                if (!temporaryExpandeSeqList.Contains(pickedAbbrev))
                                {
                                    temporaryExpandeSeqList.Add(pickedAbbrev);
                                }
                            }
                            if (nearAbbrev.AtomCount <= 1)
                            {
                                SequenceUnit su = nearAbbrev.RelatedSeqUnit;
                                nearAbbrev = Sgroup.ConvertInternalToFullSequence(nearAbbrev, nearAbbrev.Molecule, this.Editor.Renderer.prefs.StandardBondLength);
                                if (su != null)
                                {
                                    su.RelatedAbbrev = nearAbbrev;
                                }
                                if (!temporaryExpandeSeqList.Contains(nearAbbrev))
                                {
                                    temporaryExpandeSeqList.Add(nearAbbrev);
                                }
                            }
                        }
                        // The ranked pairing runs only when both sides have a free attachment
                        // group. Otherwise pickedAbbrevAtom stays null and no bond is made below.
                        if (freeAtSgrpsAtPicked != null && freeAtSgrpsAtPicked.Count > 0 && freeAtSgrpsAtNear != null && freeAtSgrpsAtNear.Count > 0)
                        {
                            this.SetBestAttachmentPointsBetweenAbbrevs(pickedAbbrev, nearAbbrev);
                        }
                        // For a crosslink drag the end unit shows EndGood when both attachment
                        // atoms were found, and EndBad when either one is missing.
                        if (endSequenceUnit != null && pickedAbbrevAtom != null)
                        {
                            if (nearAbbrevAtom != null)
                            {
                                endSequenceUnit.TemporaryCrosslinkUnit = SequenceUnit.CrossLinkStateEnum.EndGood;
                            }
                            else
                            {
                                endSequenceUnit.TemporaryCrosslinkUnit = SequenceUnit.CrossLinkStateEnum.EndBad;
                            }
                        }
                        else if (endSequenceUnit != null)
                        {
                            endSequenceUnit.TemporaryCrosslinkUnit = SequenceUnit.CrossLinkStateEnum.EndBad;
                        }
                    }
                    else if (pickedAbbrev.IsSequenceAbbreviation())
                    {
                        // Mixed case: the sequence side gets the free attachment atom that best
                        // faces the other group's DataCoord, while the plain abbreviation is
                        // bonded through its first atom.
                        nearAbbrevAtom = nearAbbrev.GetAtom(0);
                        pickedAbbrevAtom = GetBestAttachAtom(pickedAbbrev, nearAbbrev.DataCoord);
                    }
                    else if (nearAbbrev.IsSequenceAbbreviation())
                    {
                        nearAbbrevAtom = GetBestAttachAtom(nearAbbrev, pickedAbbrev.DataCoord);
                        pickedAbbrevAtom = pickedAbbrev.GetAtom(0);
                    }
                    else
                    {
                        // Neither side is a sequence: both first atoms are used and no attachment
                        // groups are recorded, so the atom-based Attach runs below.
                        nearAbbrevAtom = nearAbbrev.GetAtom(0);
                        pickedAbbrevAtom = pickedAbbrev.GetAtom(0);
                    }
                    // Between two sequence abbreviations the order is forced to SINGLE, whatever
                    // the chooser says. The group-based Attach is preferred, with the atom-based
                    // one as fallback.
                    if (pickedAbbrevAtom != null && nearAbbrevAtom != null)
                    {
                        if (pickedAttachGroup != null && nearAttachGroup != null)
                        {
                            Bond.BondTypeEnum bondType = this.BondOrder;
                            if (pickedAbbrev.IsSequenceAbbreviation() && nearAbbrev.IsSequenceAbbreviation())
                            {
                                bondType = Bond.BondTypeEnum.SINGLE;
                            }
                            newBond = pickedAbbrev.Attach(pickedAttachGroup, nearAttachGroup, bondType, false, false);
                            if (newBond == null)
                            {
                                newBond = pickedAbbrev.Attach(nearAbbrevAtom, bondType, pickedAbbrevAtom, false);
                            }
                        }
                        else
                        {
                            newBond = pickedAbbrev.Attach(nearAbbrevAtom, BondOrder, pickedAbbrevAtom, false);
                        }
                    }
                    changed = true;
                }
            }
            else if(this.pickedSequenceUnit == null)
            {
                // Runs only when no sequence unit was picked, so a crosslink drag that is not over
                // a target abbreviation builds nothing. An atom belonging to a leaving group ends
                // the step without change, so leaving atoms never become bond ends.
                this.nearAtom = this.Editor.Molecule.FindNearestAtomWithin(p, this.atomSnapTolerance);
                if(this.nearAtom != null && this.nearAtom.GetLeavingSgroupParent() != null)
                {
                    return false;
                }
                // An atom becomes the target unless it sits in a contracted abbreviation (judged
                // with DisplaySinCys), is the picked atom itself, or is the temporary free-end
                // atom. In those cases control falls through to the free-end branch.
                if (this.nearAtom != null && !Sgroup.ObjectInContractedAbbrev(nearAtom, this.Editor.Molecule.DisplaySinCys) &&
                    this.nearAtom != this.pickedAtom && this.newAtom != this.nearAtom)
                {
                    DetachNewBond();

                    DetachNewAtom();
                    if (pickedAtom != null)
                    {
                        // No second bond is drawn between the same pair, and if both atoms belong
                        // to sequences the order is SINGLE. The bond is registered with the
                        // molecule and with the picked atom's fragment, and changed is true only
                        // when addBond returned a bond.
                        if (!pickedAtom.HasBondToAtom(nearAtom))
                        {
                            Bond.BondTypeEnum bondType = BondOrder;
                            if(pickedAtom.GetSequenceParent() != null && nearAtom.GetSequenceParent() != null)
                            {
                                bondType = Bond.BondTypeEnum.SINGLE;
                            }

                            this.newBond = addBond(this.Editor.Molecule, pickedAtom, this.nearAtom, bondType, BondStereo);
                            if (newBond!=null)
                            {
                                if (BondAlternate)
                                {
                                    newBond.AltStereoDisplay = BondAlternate;
                                }
                                this.Editor.Molecule.AddChild(this.newBond);
                                Fragment frag = this.pickedAtom.GetParent(Fragment.OTYPE) as Fragment;
                                if (frag != null)
                                {
                                    frag.AddChild(this.newBond);
                                }
                            }
                            changed = (this.newBond != null);

                        }
                    }
                    else if (this.pickedAbbrev != null)
                    {
                        // From an abbreviation: the attachment atom facing the target atom is
                        // chosen, which also records pickedAttachGroup. The bond is added to the
                        // abbreviation, and the step counts as changed even when the pair was
                        // already bonded.
                        this.DetachNewBond();
                        this.pickedAbbrevAtom = this.GetBestAttachAtom(this.pickedAbbrev, this.nearAtom.Xyz);
                        if (this.pickedAbbrevAtom != null && !this.pickedAbbrevAtom.HasBondToAtom(this.nearAtom))
                        {
                                                    this.newBond = addBond(this.Editor.Molecule, this.pickedAbbrevAtom, this.nearAtom, this.BondOrder, this.BondStereo);
                        }
                        if(this.newBond!=null)
                        {
                            if (BondAlternate)
                            {
                                newBond.AltStereoDisplay = BondAlternate;
                            }
                            pickedAbbrev.AddChild(this.newBond);
                        }
                        changed = true;
                    }
                }
                else
                {
                    // Free-end branch: on the first such step a new atom is created at the cursor
                    // and bonded; on later steps only its position is updated.
                    if (this.newAtom == null)
                    {
                        // When moving off an abbreviation target, the bond drawn to it in the
                        // previous step is removed.
                        if (oldNearAbbrev != null) DetachNewBond();
                        if (pickedAbbrev != null)
                        {
                            // Sequence abbreviations get no free-end atom; only other
                            // abbreviations can grow a bond into empty space.
                            if (!pickedAbbrev.IsSequenceAbbreviation())
                            {
                                Fragment frag = (Fragment)this.pickedAbbrev.GetParent(Fragment.OTYPE);
                                
                                    this.newAtom = Atom.AddAtom(this.Editor.Molecule, frag, p);
                                    // The attachment atom is chosen once, against the new atom's
                                    // starting position, and is not evaluated again while the atom
                                    // moves.
                                    this.pickedAbbrevAtom = this.GetBestAttachAtom(this.pickedAbbrev,
                                       this.newAtom.Xyz);
                                DetachNewBond();
                                if (this.pickedAbbrevAtom != null)
                                {
                                    this.newBond = addBond(this.Editor.Molecule, this.pickedAbbrevAtom,
                                                                       this.newAtom, this.BondOrder, this.BondStereo);
                                    if (newBond != null && BondAlternate)
                                    {
                                        newBond.AltStereoDisplay = BondAlternate;
                                    }
                                }
                                pickedAbbrev.AddChild(this.newBond);                                    
                            }                            
                        }
                        else if (this.pickedAtom != null)
                        {
                            // From an attachment-point atom, the new atom joins the picked atom's
                            // fragment.
                            Fragment frag = (Fragment)this.pickedAtom.GetParent(Fragment.OTYPE);
                            this.newAtom = Atom.AddAtom(this.Editor.Molecule, frag, p);

                            Bond.BondTypeEnum bondType = BondOrder;
                            // nearAtom can still be set here when it was excluded as a target
                            // above. Only then, with both atoms in sequences, is SINGLE forced.
                            if (pickedAtom.GetSequenceParent() != null && nearAtom != null && nearAtom.GetSequenceParent() != null)
                            {
                                bondType = Bond.BondTypeEnum.SINGLE;
                            }

                            this.newBond = addBond(this.Editor.Molecule, this.pickedAtom,
                                                               this.newAtom, bondType, this.BondStereo);
                            if (this.newBond != null && BondAlternate)
                            {
                                newBond.AltStereoDisplay = BondAlternate;
                            }
                        }
                    }
                    else
                    {
                        // Later steps move the existing temporary atom to the cursor and report
                        // the coordinate change through changedXYZ.
                        this.newAtom.Xyz.Set(p);
                        this.newAtom.changedXYZ();
                    }
                    changed = true;
                }
            }
            
            // Any bond present after a changing step is added to the molecule and, when known, to
            // the fragment of the picked abbreviation or of the picked atom's abbreviation parent.
            if (changed)
            {
                if (this.newBond != null)
                {
                    Fragment frag = null;
                    if (this.pickedAbbrev != null)
                    {
                        frag = this.pickedAbbrev.Fragment;
                    }
                    else if (this.pickedAtom != null)
                    {
                        Sgroup abbrev = this.pickedAtom.GetAbbrevSgroupParent();
                        if (abbrev != null)
                        {
                            frag = abbrev.Fragment;
                        }
                    }
                    this.Editor.Molecule.AddChild(this.newBond);
                    if (frag != null)
                    {
                        frag.AddChild(this.newBond);
                    }
                }
                this.Editor.Renderer.Refresh();
            }
            return changed;
        }

        /// <summary>
        /// Drops the temporary bond and forgets the target abbreviation; used when the cursor moves
        /// from one sequence abbreviation to another.
        /// </summary>
        protected void DetachFromAbbrev()
        {
            DetachNewBond();
            this.nearAbbrev = null;
        }

        /// <summary>
        /// Destroys the temporary free-end atom through DeleteSupport.destroyAtom and clears the
        /// field; does nothing when no such atom exists.
        /// </summary>
        protected void DetachNewAtom()
        {
            if (this.newAtom != null)
            {
                destroyAtom(this.newAtom, this.Editor);
                this.newAtom = null;
            }
        }

        /// <summary>
        /// Destroys the temporary bond through destroyBond and clears the field, so the next drag
        /// step starts without a bond.
        /// </summary>
        protected void DetachNewBond()
        {
            if (this.newBond != null)
            {
                this.destroyBond(this.newBond, this.Editor);

                this.newBond = null;
            }
        }

        /// <summary>
        /// Removes a bond and tidies up around it. It returns false without touching anything when
        /// the bond has no Fragment parent, and also returns false when an exception is logged.
        /// Unless the bond belongs to a SUP group of class LGRP, the sequence tool from
        /// GetSequenceTool is first asked to remove it as a sequence bond.
        /// </summary>
        private bool destroyBond(Bond bondChild, EditorModule editor)
        {
            Fragment parent = (Fragment)bondChild.GetParent(Fragment.OTYPE);
            if (parent == null)
            {
                return false;
            }
            bool destroyed = true;
            try
            {
                if (editor != null)
                {
                    ArrayList parents = bondChild.GetParentsOfType(Sgroup.OTYPE);
                    if (parents != null)
                    {
                        bool enableSequenceUnit = true;
                        foreach (Sgroup parentSgroup in parents)
                        {
                            if ("SUP".Equals(parentSgroup.Type))
                            {
                                string superAtomClass = parentSgroup.SuperatomClass;
                                if (superAtomClass != null && superAtomClass.Length > 0 &&
                                    superAtomClass.Equals("LGRP"))
                                {
                                    enableSequenceUnit = false;
                                    break;
                                }
                            }
                        }
                        if (enableSequenceUnit)
                        {
                            // GetSequenceTool comes from the static import of DeleteSupport; the
                            // sequence tool is used only when one is returned.
                            GenericEditorTool selectedTool = GetSequenceTool(editor);
                            if (selectedTool != null)
                                (selectedTool as SequenceTool).RemoveSequenceBond(bondChild, null);
                        }
                    }
                }

                // The endpoint bond counts are read before the bond is destroyed. An endpoint
                // named "C" whose recorded count is below 1 is destroyed as well.
                Atom a0 = bondChild.GetAtom(0);
                int a0bondCount = a0.BondCount;
                Atom a1 = bondChild.GetAtom(1);
                int a1bondCount = a1.BondCount;
                bondChild.Destroy(false);
                if (a1bondCount < 1 && a1.Name.Equals("C"))
                {
                    a1.Destroy();
                }

                if (a0bondCount < 1 && a0.Name.Equals("C"))
                {
                    a0.Destroy();
                }
            }
            catch (Exception ex)
            {
                Log.Error(ex, string.Empty);
                destroyed = false;
            }
            finally
            {
                // Runs on success and on failure: the bond is destroyed, and a fragment left with
                // no atoms is removed from its parents.
                bondChild.Destroy(false);
                ArrayList children2 = parent.GetChildrenOfType(Atom.OTYPE);
                if (parent != null && (children2 == null || children2.Count == 0))
                {
                    parent.RemoveFromParents();
                }
            }
            return destroyed;
        }

        /// <summary>
        /// Handles a drag step over a canvas object. It works out which abbreviation or sequence
        /// unit is under the cursor, updates nearAbbrev and endSequenceUnit, and then delegates to
        /// MouseDragged(Canvas) for the bond itself. If the object has no canvas, nothing happens
        /// and false is returned.
        /// </summary>
        public override bool MouseDragged(MouseEventArgs e, CanvasObject o)
        {
            bool changed = false;
            if (e.Button == MouseButtons.Right || controlPressedOnMouseDown)
            {
                return false;
            }

            if (Editor.IsSequenceChainEditMode)
            {
                return false;
            }
            if (o.TheCanvas != null)
            {
                Canvas c = o.TheCanvas;
                Sgroup sg = o.GetRenderedSgroup();
                if (sg == null)
                {
                    // Over a plain atom other than the temporary one, a leaving-group atom stops
                    // the step. Otherwise the temporary bond and atom are removed, and the atom's
                    // Sgroup parent is treated as the object under the cursor.
                    Atom atUnderMouse = o.GetRenderedAtom();
                    if (atUnderMouse != null && atUnderMouse != newAtom)
                    {
                        if (atUnderMouse.GetLeavingSgroupParent() != null)
                        {
                            return false;
                        }
                        DetachNewBond();
                        DetachNewAtom();
                        sg = atUnderMouse.GetParent(Sgroup.OTYPE) as Sgroup;
                    }
                }

                // A group of class LGRP ends the step. Moving from one sequence abbreviation to
                // another drops the bond and the target of the previous one.
                if (sg != null && sg != pickedAbbrev)
                {
                    if (sg.SuperatomClass.Equals("LGRP"))
                    {
                        return false;
                    }

                    if (sg != null && sg.IsSequenceAbbreviation() && sg.GetFreeAttachmentGroups() != null)
                    {
                        if(sg != nearAbbrev && nearAbbrev != null)
                        {
                            DetachFromAbbrev();
                        }                        
                    }                    
                }
                else
                {
                    // Over an object that is neither the picked abbreviation nor inside a group, a
                    // bond drawn from an atom to an earlier target with no free-end atom is
                    // removed.
                    if (this.pickedAbbrev == null && sg == null && newBond != null && (newAtom == null))
                    {
                        DetachNewBond();
                    }
                }
                // Over a sequence unit, an earlier end unit has its marker reset unless it is the
                // start unit, and the new unit with its related abbreviation becomes the target.
                // Because endSequenceUnit is now set, the delegated step keeps this nearAbbrev.
                SequenceUnit sgUnit = o.GetRenderedOfType(typeof(SequenceUnit)) as SequenceUnit;
                if (sgUnit != null )
                {
                    if (endSequenceUnit != null && endSequenceUnit != sgUnit && endSequenceUnit != pickedSequenceUnit)
                    {
                        endSequenceUnit.TemporaryCrosslinkUnit = SequenceUnit.CrossLinkStateEnum.None;
                    }
                    endSequenceUnit = sgUnit;                   
                    nearAbbrev = endSequenceUnit.RelatedAbbrev;
                }

                changed = MouseDragged(e, c);

            }//if

            if (changed)
            {
                this.Editor.Renderer.Refresh();
            }
            return changed;
        }

        /// <summary>
        /// Merges the two attachment atoms of a new abbreviation-to-abbreviation bond into one ring
        /// closure by deleting one of them. Only pairs qualify where both atoms are IsNorO and not
        /// both Type 7, or where a Type 16 atom meets a Type 8 atom; a Type 7 end with more than 3
        /// bonds stops the merge. The partner attachment point is looked up through the
        /// pickedAbbrev and nearAbbrev fields, so these must match pickedSg and nearSg, as they do
        /// when MouseReleased calls it.
        /// </summary>
        internal void CreateLactamLactone(Sgroup pickedSg, Atom pickedSgAtom, Sgroup nearSg, Atom nearSgAtom)
        {
            if (pickedSgAtom == null || nearSgAtom == null) return;
            if ((pickedSgAtom.IsNorO && nearSgAtom.IsNorO &&
               (pickedSgAtom.Type != 7 || nearSgAtom.Type != 7)) ||
               (pickedSgAtom.Type == 16 && nearSgAtom.Type == 8) ||
               (nearSgAtom.Type == 16 && pickedSgAtom.Type == 8))
            {
                if (pickedSgAtom.Type == 7 && pickedSgAtom.CurrentBondCount() > 3) return;
                if (nearSgAtom.Type == 7 && nearSgAtom.CurrentBondCount() > 3) return;
                Atom destroyAtom = null;
                Sgroup destroySg = null;
                Atom destroyAtomPartner = null;
                // The near atom is deleted when the picked atom IsToCarbonyl and the near atom is
                // Type 8 with at most 2 bonds inside an attachment point group, or whenever the
                // picked atom is not Type 8; otherwise the picked atom is deleted. Example: picked
                // Type 7 with near Type 8 deletes the near atom; picked Type 8 with near Type 7
                // deletes the picked atom.
                if ((pickedSgAtom.IsToCarbonyl && nearSgAtom.Type == 8 &&
                        nearSgAtom.GetParent(AttachmentPointSgroup.OTYPE) != null &&
                        nearSgAtom.BondCount <= 2) ||
                        pickedSgAtom.Type != 8)
                {// Atom which is not a carbonyl should be destroyed on
                    // the basis that this is a view that looks nicer with
                    // all rings showing
                    destroyAtom = nearSgAtom;//Atom for destruction
                    destroySg = nearSg;//Abbreviation Sgroup from which destroyAtom will be removed
                    destroyAtomPartner = pickedSgAtom;//Atom on the surviving Abbrev. which will accept REMOVE_ATOM polarity
                }
                else
                {
                    destroyAtom = pickedSgAtom;//Atom for destruction
                    destroySg = pickedSg;//Abbreviation Sgroup from which destroyAtom will be removed
                    destroyAtomPartner = nearSgAtom;//Atom on the surviving Abbrev. which will accept REMOVE_ATOM polarity
                }
                if (destroyAtom == null) return;
                // parentAtom is the first neighbour that belongs to destroySg and is reached
                // through a bond outside destroySg. Without such a neighbour nothing is changed.
                Atom parentAtom = null;
                foreach (Bond b in destroyAtom.Bonds)
                {
                    if (!destroySg.HasChild(b))
                    {
                        Atom tempAtom = b.GetOtherAtom(destroyAtom);//A neighbor atom of destroyAtom.
                        if (destroySg.HasChild(tempAtom))//Has to be to eliminate terminal atoms from consideration
                        {
                            parentAtom = tempAtom;
                            break;
                        }
                    }
                }
                if (parentAtom != null)
                {
                    // destroyAtom's own attachment point is re-pointed at parentAtom and the
                    // partner's leaving atom is replaced by parentAtom, so both attachment points
                    // meet at the surviving atom.
                    AttachmentPointSgroup destroyAp = destroySg.GetAttachmentPointSgroup(destroyAtom);
                    if (destroyAp != null)
                    {
                        destroyAp.ReplaceChild(destroyAp.AttachmentAtom, parentAtom);
                    }
                    //Need to eliminate REM-ATM AP - since AP of 1 has to have 2 atoms
                    AttachmentPointSgroup destroyPartnerAp = (pickedAbbrev == destroySg) ?
                                                             nearAbbrev.GetAttachmentPointSgroup(destroyAtomPartner) :
                                                             pickedAbbrev.GetAttachmentPointSgroup(destroyAtomPartner);
                    if (destroyPartnerAp != null)
                    {
                        //Remove the Leaving Atom of the AP on the surviving Abbrev
                        destroyPartnerAp.ReplaceChild(destroyPartnerAp.LeavingAtom, parentAtom);
                    }

                    // The bond to the old leaving atom is re-anchored on parentAtom before
                    // destroyAtom is destroyed, so that bond is not lost with the atom. Without an
                    // attachment point at destroyAtom there is no such bond to re-anchor.
                    Bond b2 = destroyAp == null ? null : destroyAtom.GetBondTo(destroyAp.LeavingAtom);
                    if (b2 != null)
                    {
                        b2.ReplaceChild(destroyAtom, parentAtom);
                        b2.ResetCache();
                    }
                    destroyAtom.Destroy();//Delete the atom on the destroyed Abbrev
                }
            }
        }

        /// <summary>
        /// A release over empty canvas never commits. A temporary bond is destroyed and the undo
        /// block aborted; without a bond, the block is aborted when something was picked. State is
        /// then reset for the next gesture.
        /// </summary>
        public override bool MouseReleased(MouseEventArgs e, Canvas canvas)
        {
            if (e.Button == MouseButtons.Right || controlPressedOnMouseDown)
            {
                return false;
            }
            if (this.newBond != null)
            {
                this.newBond.Destroy();
                this.Editor.AbortUndoBlock();
                this.Editor.Renderer.Refresh();
                this.Editor.EndUndoBlock();
            }
            else
            {
                if (this.pickedAtom != null || this.pickedAbbrev != null)
                {
                    this.Editor.AbortUndoBlock();
                }
            }
            initialiseEditing(e);
            return false;
        }

        /// <summary>
        /// Commits the drawn bond. Releasing back on the start object cancels, and a click without
        /// a drag may create a default bond through BondTool.GetNewBond. Attachment points are then
        /// confirmed, possibly through a dialog, attachment info is updated on both ends, and
        /// between two abbreviations the crosslink steps run before the undo block ends and
        /// fragments are perceived again. Returns true only when a bond was committed.
        /// </summary>
        public override bool MouseReleased(MouseEventArgs e, CanvasObject o)
        {
            if(e.Button == MouseButtons.Right || controlPressedOnMouseDown)
            {
                return false;
            }
            if (Editor.IsSequenceChainEditMode)
            {
                return false;
            }

            if (o != null)
            {
                if (this.pickedAbbrev != null)
                {
                    // A release over the picked abbreviation or its sequence unit, or with the
                    // target equal to the start, cancels the gesture and aborts the undo block.
                    if (o.GetRenderedSgroup() == this.pickedAbbrev || 
                        (this.pickedAbbrev.RelatedSeqUnit != null && 
                        o.GetRenderedOfType(typeof(SequenceUnit)) == this.pickedAbbrev.RelatedSeqUnit) 
                        || this.pickedAbbrev == this.nearAbbrev)
                    {
                        if (this.newBond != null)
                        {
                            DetachNewBond();
                        }
                        this.Editor.AbortUndoBlock();
                        initialiseEditing(e);
                        return false;
                    }
                }
                // A click (under 4 pixels of movement on both axes) on a single abbreviation or on
                // an attachment-point atom asks BondTool.GetNewBond for a bond from that atom,
                // which also sets newAtom through its out parameter.
                if (Math.Abs(xdown - e.X) < 4 && Math.Abs(ydown - e.Y) < 4)
                {
                    if (pickedAbbrev != null && o.GetRenderedSgroup() == this.pickedAbbrev && pickedAbbrev.IsSingleAbbreviation())
                    {
                        Bond bond = BondTool.GetNewBond(this.Editor, this.pickedAbbrev.Atoms[0] as Atom, this.atomSnapTolerance, this.BondOrder, out this.newAtom, this.BondStereo, this.BondAlternate, 0);
                        if (bond != null)
                        {
                            this.newBond = bond;                            
                        }
                    }
                    if (this.pickedAtom != null)
                    {
                        ArrayList parentSgs = pickedAtom.GetAbbrevSgroupParents();
                        if (parentSgs != null && parentSgs.Count > 0)
                        {
                            foreach (object sgObj in parentSgs)
                            {
                                if ((sgObj as Sgroup).GetAttachmentPointSgroup(pickedAtom) != null)
                                {
                                    Bond bond = BondTool.GetNewBond(this.Editor, this.pickedAtom, this.atomSnapTolerance, this.BondOrder, out this.newAtom, this.BondStereo, this.BondAlternate, 0);
                                    if (bond != null)
                                    {
                                        this.newBond = bond;
                                    }
                                }
                            }
                        }
                    }
                }
            }

            // A bond with fewer than 2 atoms counts as no action, and the undo block is aborted.
            if (this.newBond != null && this.newBond.AtomCount < 2)
            {
                this.Editor.AbortUndoBlock();// no action
        }
            else
            {
                if (this.newBond != null)
                {
                    // On an abbreviation that is not expanded, or on a crosslink start, with more
                    // than one free attachment group, the user picks one through
                    // GetSequenceAttachment. Example: 2 free groups open the dialog, while 1 keeps
                    // the automatic choice. Choosing a different group moves the bond's end onto
                    // that group's attachment atom; cancelling destroys the bond, aborts the undo
                    // block and ends the gesture.
                    if ((this.pickedAbbrev != null && !pickedAbbrev.ExpandedFlag) || this.pickedSequenceUnit != null)
                    {
                        ArrayList freeAttachSgroups = this.pickedAbbrev.GetFreeAttachmentGroups();
                        if (freeAttachSgroups != null && freeAttachSgroups.Count > 1)
                        {
                            int AtID;
                            if (Editor.GetSequenceAttachment(pickedAbbrev, out AtID) == DialogResult.OK)
                            {
                                AttachmentPointSgroup attPoint = pickedAbbrev.GetAttachmentPointSgroup(AtID);
                                if (attPoint != this.pickedAttachGroup)
                                {
                                    // Drag steps after the first clear pickedAbbrevAtom: a bond drawn out to a free
                                    // end atom is then known by its other atom.
                                    if (this.pickedAbbrevAtom == null && this.newAtom != null) this.pickedAbbrevAtom = this.newBond.GetOtherAtom(this.newAtom);
                                    if (this.pickedAbbrevAtom != null)
                                    {
                                        this.newBond.ReplaceChild(this.pickedAbbrevAtom, attPoint.AttachmentAtom);
                                    }
                                    this.pickedAttachGroup = attPoint;
                                    this.pickedAbbrevAtom = attPoint.AttachmentAtom;
                                }
                            }
                            else
                            {
                                if(this.newBond !=null)
                                {
                                    this.newBond.Destroy();
                                }
                                this.Editor.AbortUndoBlock();
                                initialiseEditing(e);
                                return false;
                            }
                        }
                    }
                    // The same choice is offered for the target side; a crosslink end unit
                    // triggers it even when its abbreviation is expanded.
                    if ((this.nearAbbrev != null && !this.nearAbbrev.ExpandedFlag) || endSequenceUnit != null)
                    {
                        ArrayList freeAttachSgroups = this.nearAbbrev.GetFreeAttachmentGroups();
                        if (freeAttachSgroups != null && freeAttachSgroups.Count > 1)
                        {
                            int AtID;

                            if (Editor.GetSequenceAttachment(nearAbbrev, out AtID) == DialogResult.OK)
                            {
                                AttachmentPointSgroup attPoint = nearAbbrev.GetAttachmentPointSgroup(AtID);
                                if (attPoint != this.nearAttachGroup)
                                {
                                    this.newBond.ReplaceChild(this.nearAbbrevAtom, attPoint.AttachmentAtom);                                    
                                    this.nearAttachGroup = attPoint;
                                    this.nearAbbrevAtom = attPoint.AttachmentAtom;
                                }
                            }
                            else
                            {
                                if (this.newBond != null)
                                {
                                    this.newBond.Destroy();
                                }
                                this.Editor.AbortUndoBlock();
                                initialiseEditing(e);
                                return false;
                            }
                        }
                    }
                    // The bond is made a child of the start abbreviation if it is not one already.
                    if (this.pickedAbbrev != null && !this.pickedAbbrev.HasChild(this.newBond))
                    {
                        this.pickedAbbrev.AddChild(this.newBond);
                    }
                    
                    // If no start atom was recorded and the free-end atom lies in an attachment
                    // point group whose attachment atom is a different atom, that attachment atom
                    // becomes the start atom, and the group becomes the start group if none was
                    // set.
                    if((this.pickedAbbrevAtom == null) && this.newAtom != null)
                    {
                        AttachmentPointSgroup ap = this.newAtom.GetParent(AttachmentPointSgroup.OTYPE) as AttachmentPointSgroup;
                        if(ap != null && ap.AttachmentAtom != this.newAtom)
                        {
                            this.pickedAbbrevAtom = ap.AttachmentAtom;
                            if(this.pickedAttachGroup == null)
                            {
                                pickedAttachGroup = ap;
                            }
                        }
                    }

                    // The start was an attachment-point atom. If a target abbreviation exists but
                    // the release is over some other object, the bond is dropped and the gesture
                    // cancelled. Otherwise attachment info is updated for the start group and for
                    // the abbreviation holding the bond's other atom, using a recorded attachment
                    // group when there is one and the atom otherwise.
                    if (this.pickedAtom != null)
                    {
                        if (this.nearAbbrev != null && this.newBond !=null && o.GetRenderedSgroup() != this.nearAbbrev)
                        {
                            DetachNewBond();
                            this.Editor.AbortUndoBlock();
                            initialiseEditing(e);
                            return false;
                        }
                        Sgroup abbrev = this.pickedAtom.GetAbbrevSgroupParent();
                        if (abbrev != null)
                        {
                            if (this.pickedAttachGroup != null)
                            {
                                abbrev.UpdateAttachmentInfo(this.pickedAttachGroup, this.newBond, true);                                
                            }
                            else
                            {
                                // Without a recorded group the info is derived from the atom, and
                                // the molecule's sequence structure is refreshed afterwards.
                                abbrev.UpdateAttachmentInfoFrom(this.pickedAtom, this.newBond, false);
                                Sgroup.UpdateSequenceStructure(abbrev, this.Editor.Molecule.Sgroups, this.Editor.Molecule);
                            }                           
                        }
                        Atom a = this.newBond.GetOtherAtom(this.pickedAtom);
                        if (a != null && a.GetAbbrevSgroupParent() != null)
                        {
                            if (nearAttachGroup != null)
                            {
                                a.GetAbbrevSgroupParent().UpdateAttachmentInfo(this.nearAttachGroup, this.newBond, true);
                            }
                            else
                            {
                                a.GetAbbrevSgroupParent().UpdateAttachmentInfoFrom(a, this.newBond, true);
                            }
                        }
                    }
                    else if (this.pickedAbbrev != null)
                    {
                        // The start was an abbreviation. A recorded group is used when there is
                        // one; for a free-end bond without a start atom, the free group facing the
                        // new atom is used, or else the lowest-numbered free group.
                        if (this.pickedAbbrevAtom != null)
                        {
                            if (pickedAttachGroup != null)
                            {
                                pickedAbbrev.UpdateAttachmentInfo(this.pickedAttachGroup, this.newBond, true);
                            }
                        }                        
                        else if (this.newAtom != null)
                        {
                            AttachmentPointSgroup freeAttachGroup = pickedAbbrev.GetFreeAttachGroupWithDirectionMatch(this.newAtom.Xyz);
                            if (freeAttachGroup == null)
                            {
                                freeAttachGroup = pickedAbbrev.GetFreeAttachGroupWithLowestNum();
                            }

                            if (freeAttachGroup != null)
                            {
                                this.pickedAbbrev.UpdateAttachmentInfo(freeAttachGroup, this.newBond, true);                                
                            }
                        }
                    }
                    // The target was an existing atom, so both ends update their attachment info,
                    // each preferring its recorded group.
                    if (this.nearAtom != null && this.nearAtom != this.newAtom)
                    {
                        Sgroup abbrev = this.nearAtom.GetAbbrevSgroupParent();
                        if (abbrev != null)
                        {
                            if (nearAttachGroup != null)
                            {
                                abbrev.UpdateAttachmentInfo(this.nearAttachGroup, this.newBond, true);                                                               
                            }
                            else
                            {
                                
                                abbrev.UpdateAttachmentInfoFrom(this.nearAtom, this.newBond, true);
                            }
                        }
                            Atom a = this.newBond.GetOtherAtom(this.nearAtom);
                            if (a != null)
                            {
                                Sgroup abbrev2 = a.GetAbbrevSgroupParent();
                                if (abbrev2 != null)
                                {                                   
                                    if (pickedAttachGroup != null)
                                    {
                                        abbrev2.UpdateAttachmentInfo(this.pickedAttachGroup, this.newBond, true);
                                    }
                                    else
                                    {
                                        abbrev2.UpdateAttachmentInfoFrom(a, this.newBond, true);
                                    }
                                }
                            }
                        }
                        else if (this.nearAbbrev != null && this.nearAbbrevAtom != null)
                        {
                            // The target was an abbreviation, so the bond is added to it and its
                            // recorded group gets the attachment info.
                            if (!this.nearAbbrev.HasChild(this.newBond))
                            {
                                this.nearAbbrev.AddChild(this.newBond);
                            }
                            if (this.nearAttachGroup != null)
                            {
                                this.nearAbbrev.UpdateAttachmentInfo(nearAttachGroup, this.newBond, true);
                            }
                        }
                        else
                        {
                            // Free-end bond: clearing newAtom keeps the new atom in the molecule,
                            // since the cleanup after EndUndoBlock destroys newAtom only while the
                            // field is set.
                            this.newAtom = null;
                        }

                     // If the start atom is an attachment atom of a sequence group whose leaving
                     // atom is the bond's other end, that group becomes pickedAbbrev, so an
                     // atom-level bond between sequences also goes through the crosslink steps
                     // below. The next block does the same for the target atom.
                     if (newBond != null && pickedAtom != null)
                    {

                        Sgroup seqGroup = pickedAtom.GetSequenceParent();
                        if (seqGroup != null)
                        {
                            AttachmentPointSgroup point = seqGroup.GetAttachmentPointSgroup(pickedAtom);
                            if (point != null && point.LeavingAtom == newBond.GetOtherAtom(pickedAtom))
                            {
                                pickedAbbrev = seqGroup;
                            }
                        }
                    }
                    if (newBond != null && nearAtom != null)
                    {
                        Sgroup seqGroup = nearAtom.GetSequenceParent();
                        if (seqGroup != null)
                        {
                            AttachmentPointSgroup point = seqGroup.GetAttachmentPointSgroup(nearAtom);
                            if (point != null && point.LeavingAtom == newBond.GetOtherAtom(nearAtom))
                            {
                                nearAbbrev = seqGroup;
                            }
                        }
                    }
                    // Both ends are abbreviations. Missing sequence units are taken from
                    // RelatedSeqUnit, a disulfide is created when both units exist, and missing
                    // attachment groups are looked up from the picked and near atoms.
                    if (newBond != null && this.pickedAbbrev != null && this.nearAbbrev != null)
                    {                        
                        if (this.pickedSequenceUnit == null)
                        {
                            pickedSequenceUnit = pickedAbbrev.RelatedSeqUnit;
                        }
                       
                        if (this.endSequenceUnit == null)
                        {
                            endSequenceUnit = nearAbbrev.RelatedSeqUnit;
                        }
                        if (this.pickedSequenceUnit != null && this.endSequenceUnit != null)
                        {
                            Disulfide.CreateDisulfide(pickedSequenceUnit, endSequenceUnit, this.Editor.Molecule, false);
                        //perform sequence merge before molecule structure change
                        //due to abbrevs are changed with the molecule structure change
                        if (Editor.Renderer.prefs.RenumberSequenceOnCrosslinking && pickedSequenceUnit.Sequence != endSequenceUnit.Sequence)
                                Sequence.MergeSequenceID(pickedSequenceUnit.Sequence, endSequenceUnit.Sequence);
                        }
                        if (pickedAttachGroup == null && pickedAtom != null)
                        {
                            pickedAttachGroup = pickedAbbrev.GetAttachmentPointSgroup(pickedAtom);
                        }
                        if (nearAttachGroup == null && nearAtom != null)
                        {
                            nearAttachGroup = nearAbbrev.GetAttachmentPointSgroup(nearAtom);
                        }
                        // Crosslink conversion runs when either end has REMOVE_ATOM or NONE
                        // polarity, or when both ends share the same polarity. A pair with two
                        // different polarities, neither REMOVE_ATOM nor NONE, or with an end that
                        // has no attachment point (a one-atom abbreviation), keeps the plain bond
                        // and gets no SetSequenceCrosslink or lactam/lactone step.
                        if (pickedAttachGroup != null && nearAttachGroup != null &&
                            (pickedAttachGroup.LeavingGroupPolarity == AttachmentPointSgroup.LeavingGroupPolarityEnum.Cross ||
                            pickedAttachGroup.LeavingGroupPolarity == AttachmentPointSgroup.LeavingGroupPolarityEnum.None ||
                            nearAttachGroup.LeavingGroupPolarity == AttachmentPointSgroup.LeavingGroupPolarityEnum.Cross ||
                            nearAttachGroup.LeavingGroupPolarity == AttachmentPointSgroup.LeavingGroupPolarityEnum.None ||
                            nearAttachGroup.LeavingGroupPolarity == pickedAttachGroup.LeavingGroupPolarity))
                        {
                            // Both units are flagged as modified. SetSequenceCrosslink returns the
                            // groups to use from now on, so the fields are reassigned and the bond
                            // is added to both; the start atom is whichever bond atom the new
                            // pickedAbbrev contains. The lactam/lactone merge runs only for
                            // abbreviation-to-abbreviation drags, where neither pickedAtom nor
                            // nearAtom was set.
                            if (this.pickedSequenceUnit != null && this.endSequenceUnit != null)
                            {
                                this.pickedSequenceUnit.ModifiedFlag = true;
                                this.endSequenceUnit.ModifiedFlag = true;
                            }

                            pickedAbbrev = pickedAbbrev.SetSequenceCrosslink(this.Editor.Renderer.prefs.StandardBondLength);
                            nearAbbrev = nearAbbrev.SetSequenceCrosslink(this.Editor.Renderer.prefs.StandardBondLength);
                            pickedAbbrev.AddChild(this.newBond);
                            nearAbbrev.AddChild(this.newBond);

                            if (this.pickedAbbrev.HasChild(this.newBond.GetAtom(0)))
                            {
                                this.pickedAbbrevAtom = newBond.GetAtom(0);
                                this.nearAbbrevAtom = newBond.GetOtherAtom(pickedAbbrevAtom);
                            }
                            else
                            {
                                this.pickedAbbrevAtom = newBond.GetAtom(1);
                                this.nearAbbrevAtom = newBond.GetOtherAtom(pickedAbbrevAtom);
                            }
                            if(this.pickedAtom == null && this.nearAtom == null)
                            {
                                this.CreateLactamLactone(this.pickedAbbrev, pickedAbbrevAtom, 
                                    nearAbbrev, nearAbbrevAtom);
                            }
                        }
                    //expand single monomers
                    if (temporaryExpandeSeqList != null && temporaryExpandeSeqList.Count > 0)
                    {
                            // A two-unit sequence whose units are bonded both ways (the first
                            // attachment atom of each to the second of the other) keeps its
                            // expanded form. Otherwise the listed groups are collapsed back.
                            bool doubleMonomerToExpand = false;
                            if (pickedSequenceUnit != null && endSequenceUnit != null && pickedSequenceUnit.Sequence == endSequenceUnit.Sequence
                                && pickedSequenceUnit.Sequence.SequenceList.Count == 2)
                            {
                                Atom pickedAPAtom = pickedAbbrev.GetFirstAttachPoint();
                                Atom pickedAPAtom2 = pickedAbbrev.GetSecondAttachPoint();
                                if (pickedAPAtom != null && pickedAPAtom.HasBondToAtom(nearAbbrev.GetSecondAttachPoint()) &&
                                    pickedAPAtom2 != null && pickedAPAtom2.HasBondToAtom(nearAbbrev.GetFirstAttachPoint()))
                                {
                                    doubleMonomerToExpand = true;
                                }
                            }
                            if (!doubleMonomerToExpand)
                            {
                                for (int i = temporaryExpandeSeqList.Count - 1; i >= 0; i--)
                                {
                                    Sgroup sg = temporaryExpandeSeqList[i] as Sgroup;
                                    // The list is walked from its end. Because && binds tighter
                                    // than ||, a group is converted back when IsSequenceModified
                                    // is false, or when it is neither end of the new bond and has
                                    // more than one atom.
                                    if (sg != pickedAbbrev && sg != nearAbbrev && sg.AtomCount > 1 || !sg.IsSequenceModified)
                                    {
                                        sg = Sgroup.ConvertFullToInternalSequence(sg, sg.Molecule);
                                    }
                                }
                            }
                        }
                    }
                    // Ending the undo block opened at the press commits the bond. The field is
                    // then cleared so the bond stays in the molecule, a leftover free-end atom is
                    // destroyed, fragments are perceived again and the gesture is reset.
                    this.Editor.EndUndoBlock();

                    this.newBond = null;
                if (this.newAtom != null)
                {
                        DeleteSupport.destroyAtom(this.newAtom, this.Editor);
                    this.newAtom = null;
                }
                Fragment.PerceiveFragments(this.Editor.Molecule);
                this.Editor.Renderer.Refresh();
                initialiseEditing(e);
                return true;
            }
                else
                {
                    // With no bond, the undo block is aborted when something was picked.
                    if (this.pickedAtom != null || this.pickedAbbrev != null)
                {
                    this.Editor.AbortUndoBlock();
                }
            }
            }
            // Shared cleanup for the paths that did not commit: any remaining free-end atom is
            // destroyed, state is reset, and false is returned.
            this.newBond = null;
            if (this.newAtom != null)
            {
                DeleteSupport.destroyAtom(this.newAtom, this.Editor);
                this.newAtom = null;
            }
            initialiseEditing(e);
            return false;
        }

        /// <summary>
        /// Records a chosen pairing by setting both attachment atoms and both groups together.
        /// </summary>
        protected void SetAttachmentAtomsAndGroups(AttachmentPointSgroup pickedAttach, AttachmentPointSgroup nearAttach)
        {
            this.pickedAbbrevAtom = pickedAttach.AttachmentAtom;
            this.nearAbbrevAtom = nearAttach.AttachmentAtom;
            this.pickedAttachGroup = pickedAttach;
            this.nearAttachGroup = nearAttach;
        }

        /// <summary>
        /// Tries each free group of the start abbreviation against the target's free groups,
        /// keeping the best rank across all of them, and stops once rank 1 is found. Returns true
        /// when any pair was recorded, and false, with the fields untouched, when either side has
        /// no free group. The parameters shadow the fields of the same name, but the ranking reads
        /// the pickedAbbrev field for position.
        /// </summary>
        private bool SetBestAttachmentPointsBetweenAbbrevs(Sgroup pickedAbbrev, Sgroup nearAbbrev)
        {
            int priorityNum = int.MaxValue;

            ArrayList freeAtSgrpsAtPicked = pickedAbbrev.GetFreeAttachmentGroups();
            if (freeAtSgrpsAtPicked != null && freeAtSgrpsAtPicked.Count > 0)
            {
                foreach (AttachmentPointSgroup pickedAttach in freeAtSgrpsAtPicked)
                {
                    priorityNum = this.SetBestAttachmentPointsBetweenAbbrevs(pickedAttach, nearAbbrev, freeAtSgrpsAtPicked, priorityNum);
                    if (priorityNum == 1)
                    {
                        break;
                    }
                }
            }
            return !(priorityNum == int.MaxValue);
        }

        /// <summary>
        /// The start is an attachment-point atom, so only the group from its first abbreviation
        /// parent that has an attachment point for it is ranked, as a one-element list.
        /// </summary>
        private bool SetBestAttachmentPointsBetweenAbbrevs(Atom theAtom, Sgroup nearAbbrev)
        {
            int priorityNum = int.MaxValue;

            if (theAtom != null)
            {
                ArrayList atAbbrevsAtPicked = theAtom.GetAbbrevSgroupParents();
                if (atAbbrevsAtPicked != null)
                {
                    foreach (Object sgObj in atAbbrevsAtPicked)
                    {
                        AttachmentPointSgroup pickedAttach = (sgObj as Sgroup).GetAttachmentPointSgroup(theAtom);
                        if (pickedAttach != null)
                        {
                            ArrayList freeAtSgrpsAtPicked = new ArrayList();                                                       
                            freeAtSgrpsAtPicked.Add(pickedAttach);
                            priorityNum = this.SetBestAttachmentPointsBetweenAbbrevs(pickedAttach, nearAbbrev, freeAtSgrpsAtPicked, priorityNum);
                            break;
                        }
                    }
                }
            }
            return !(priorityNum == int.MaxValue);
        }

        /// <summary>
        /// Ranks pairings of pickedAttach with each free group of nearAbbrev; lower is better. A
        /// pair whose groups match in direction and each point toward the other group's position
        /// returns 1 at once. Other matching pairs score 2 (picked points toward near), 3 (near
        /// points toward picked), 4 (picked is the lowest-numbered free group), 5 (near is) or 6;
        /// non-matching pairs score 7 to 11 by the same tests. A pair is recorded only when
        /// strictly better than priorityNum, so among equal pairs the first wins.
        /// </summary>
        private int SetBestAttachmentPointsBetweenAbbrevs(AttachmentPointSgroup pickedAttach, Sgroup nearAbbrev, ArrayList FreeAtGrpsAtPicked, int priorityNum)
        {
            ArrayList freeAtSgrpsAtNear = nearAbbrev.GetFreeAttachmentGroups();
            // The start position is the picked abbreviation's DataCoord, or the attachment atom's
            // position when the gesture started on an atom.
            CALSARIX.Draw.Utils.Point3d pickedAbbrevXYZ = (this.pickedAbbrev != null) ? this.pickedAbbrev.DataCoord : pickedAttach.AttachmentAtom.Xyz;
            if (freeAtSgrpsAtNear != null && freeAtSgrpsAtNear.Count > 0)
            {
                foreach (AttachmentPointSgroup nearAttach in freeAtSgrpsAtNear)
                {
                    if (pickedAttach.IsDirectionMatch(nearAttach))
                    {                        
                        if (pickedAttach.IsDirectionMatchWithPoint(nearAbbrev.DataCoord, CrossLGExists(FreeAtGrpsAtPicked)) && nearAttach.IsDirectionMatchWithPoint(pickedAbbrevXYZ, CrossLGExists(freeAtSgrpsAtNear)))
                        {                            
                            SetAttachmentAtomsAndGroups(pickedAttach, nearAttach);
                            priorityNum = 1;
                            return priorityNum;
                        }
                        else if (priorityNum > 2 && pickedAttach.IsDirectionMatchWithPoint(nearAbbrev.DataCoord, CrossLGExists(FreeAtGrpsAtPicked)))
                        {
                            // Example: the first pair scores 6; a later matching pair whose picked
                            // group points at the target scores 2 and replaces it; a third pair
                            // scoring 5 is then ignored because 5 is not below 2.
                            SetAttachmentAtomsAndGroups(pickedAttach, nearAttach);
                            priorityNum = 2;
                        }
                        else if (priorityNum > 3 && nearAttach.IsDirectionMatchWithPoint(pickedAbbrevXYZ, CrossLGExists(freeAtSgrpsAtNear)))
                        {
                            SetAttachmentAtomsAndGroups(pickedAttach, nearAttach);
                            priorityNum = 3;
                        }
                        else if (priorityNum > 4 && this.pickedAbbrev != null && this.pickedAbbrev.GetFreeAttachGroupWithLowestNum() == pickedAttach)
                        {
                            SetAttachmentAtomsAndGroups(pickedAttach, nearAttach);
                            priorityNum = 4;
                        }
                        else if (priorityNum > 5 && nearAbbrev.GetFreeAttachGroupWithLowestNum() == nearAttach)
                        {
                            SetAttachmentAtomsAndGroups(pickedAttach, nearAttach);                            
                            priorityNum = 5;
                        }
                        else if (priorityNum > 6)
                        {
                            SetAttachmentAtomsAndGroups(pickedAttach, nearAttach);
                            priorityNum = 6;
                        }
                    }
                    else
                    {
                        if (priorityNum > 7 && pickedAttach.IsDirectionMatchWithPoint(nearAbbrev.DataCoord, CrossLGExists(FreeAtGrpsAtPicked)))
                        {
                            SetAttachmentAtomsAndGroups(pickedAttach, nearAttach);
                            priorityNum = 7;
                        }
                        else if (priorityNum > 8 && nearAttach.IsDirectionMatchWithPoint(pickedAbbrevXYZ, CrossLGExists(freeAtSgrpsAtNear)))
                        {
                            SetAttachmentAtomsAndGroups(pickedAttach, nearAttach);
                            priorityNum = 8;
                        }
                        else if (priorityNum > 9 && this.pickedAbbrev != null && this.pickedAbbrev.GetFreeAttachGroupWithLowestNum() == pickedAttach)
                        {
                            SetAttachmentAtomsAndGroups(pickedAttach, nearAttach);
                            priorityNum = 9;
                        }
                        else if (priorityNum > 10 && nearAbbrev.GetFreeAttachGroupWithLowestNum() == nearAttach)
                        {
                            SetAttachmentAtomsAndGroups(pickedAttach, nearAttach);
                            priorityNum = 10;
                        }
                        else if (priorityNum > 11)
                        {
                            SetAttachmentAtomsAndGroups(pickedAttach, nearAttach);
                            priorityNum = 11;
                        }
                    }
                }
            }
            return priorityNum;
        }

        /// <summary>
        /// True when any listed group has Cross polarity, and false for an empty list. The flag is
        /// passed to IsDirectionMatchWithPoint.
        /// </summary>
        private bool CrossLGExists(ArrayList freeAttachSgroups)
        {
            foreach (AttachmentPointSgroup attPoint in freeAttachSgroups)
            {
                if (attPoint.LeavingGroupPolarity == AttachmentPointSgroup.LeavingGroupPolarityEnum.Cross)
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// A single abbreviation answers with its first atom and records no group. Otherwise the
        /// free group facing pos is used, or failing that the lowest-numbered free group, and the
        /// chosen group is stored in pickedAttachGroup or nearAttachGroup according to which field
        /// abbrev equals. Returns null when there is no free group.
        /// </summary>
        private Atom GetBestAttachAtom(Sgroup abbrev, CALSARIX.Draw.Utils.Point3d pos)
        {
            if (abbrev.IsSingleAbbreviation())
            {
                return abbrev.Atoms[0] as Atom;
            }
            else
            {
                AttachmentPointSgroup AtSg = abbrev.GetFreeAttachGroupWithDirectionMatch(pos);
                if (AtSg != null)
                {
                    if (abbrev == this.pickedAbbrev)
                    {
                        this.pickedAttachGroup = AtSg;
                    }
                    else if (abbrev == this.nearAbbrev)
                    {
                        this.nearAttachGroup = AtSg;
                    }
                    return AtSg.AttachmentAtom;
                }
                else
                {
                    AtSg = abbrev.GetFreeAttachGroupWithLowestNum();
                    if (AtSg != null)
                    {
                        if (abbrev == this.pickedAbbrev)
                        {
                            this.pickedAttachGroup = AtSg;
                        }
                        else if (abbrev == this.nearAbbrev)
                        {
                            this.nearAttachGroup = AtSg;
                        }
                        return AtSg.AttachmentAtom;
                    }
                }
            }
            return null;
        }

        /// <summary>
        /// In sequence chain edit mode highlighting is off. Otherwise highlighting is turned off
        /// for an unselected object inside a Fragment while Control is not held, and the base class
        /// then handles the event.
        /// </summary>
        public override bool ObjectEntered(MouseEventArgs e, CanvasObject canvasObject)
        {
            if (Editor.IsSequenceChainEditMode)
            {
                Highlighting = false;
                return false;
            }

            if (canvasObject != null &&(System.Windows.Forms.Control.ModifierKeys & Keys.Control) == 0 &&
               (Fragment)canvasObject.GetRenderedOfType(typeof(Fragment)) !=null && 
                !canvasObject.Selected)
            {
                Highlighting = false;
            }
            return base.ObjectEntered(e, canvasObject);
        }        

        /// <summary>
        /// Leaving the end sequence unit, unless it is the start unit, clears its marker and drops
        /// it and nearAbbrev as the target, so the next drag step detects the target again.
        /// </summary>
        public override bool ObjectExited(DragEventArgs e, CanvasObject o)
        {
            SequenceUnit sgUnit = o.GetRenderedOfType(typeof(SequenceUnit)) as SequenceUnit;
            if (sgUnit != null && sgUnit == endSequenceUnit && sgUnit != pickedSequenceUnit)
            {
                endSequenceUnit.TemporaryCrosslinkUnit = SequenceUnit.CrossLinkStateEnum.None;
                endSequenceUnit = null;
                nearAbbrev = null;
            }
            return base.ObjectExited(e, o);
        }

	/// <summary>
	/// Runs the base initialisation and, when it succeeds, clears the editor's selection.
	/// </summary>
	public override bool Init() 
	{
		bool ok = base.Init();

		if (ok) 
        {
			this.Editor.UnselectAll();
		}

		return ok;
	}

}
}
