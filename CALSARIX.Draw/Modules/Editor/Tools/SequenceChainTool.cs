/*
 * Lets the user drag across a rendered sequence to mark a contiguous run of its units as a chain.
 * A press records the start point in object coordinates. Each drag finds the sequence under that
 * start point and the units nearest the start and the current pointer. On the first success it
 * creates a temporary chain inside an undo block, and on later drags it re-spans that chain. On
 * release a dialog asks for chain type, colour and name: accepting commits the undo block,
 * optionally cutting the sequence bonds at both chain ends and restoring their leaving groups,
 * while cancelling, an unclassifiable chain or a lost chain destroys the chain and aborts the
 * block; the chain field carries the in-progress chain between events and layout metrics come from
 * the linked SequenceEditorTool.
 */
namespace CALSARIX.Draw.Modules.Editor.Tools
{
    using System;
    using System.Drawing;
    using System.Windows.Forms;
    using CALSARIX.Draw.Modules.Editor.Dialogs;
    using CALSARIX.Draw.Nodes;
    using CALSARIX.Draw.Chemistry;
    using CALSARIX.Draw.Rendering;
    using CALSARIX.Draw.Utils;

    /// <summary>
    /// a tool for selecting a range of atoms from a sequence and marking
    /// them as a "chain" of monomers.  
    /// </summary>
    public class SequenceChainTool : EditorTool
    {
        // static data specific to this class

        private static readonly NodeProperty[] toolObjectTypes =
            new NodeProperty[] {Chain.OTYPE, SequenceUnit.OTYPE};	// a chain is dragged from a unit (SequenceEditorTool routes unit presses here)

        /// <summary>
        /// construct an instance of this tool for editor e and widget w.
        /// </summary>
        // public constructors

        public SequenceChainTool(GenericEditorModule editor, Widget w) : base(editor, w)
        {
        }

        // inherited virtual functions from EditorTool

        public override NodeProperty[] HandledObjectTypes => toolObjectTypes;

        /// <summary>
        /// Starts a gesture by converting the press position from screen to object coordinates;
        /// UpdateChain later locates the sequence from this stored point, not from the drag
        /// position.
        /// </summary>
        public override bool MousePressed(MouseEventArgs e, CALSARIX.Draw.Rendering.Canvas canvas)
        {
            if (e != null)
            {
                xStart = Editor.Renderer.objectx(e.X);
                yStart = Editor.Renderer.objecty(e.Y);
            }

            // Forget any chain left from an earlier gesture, so the first successful drag creates
            // a new one and opens its own undo block.
            chain = null;

            // Returning false means the press itself changes nothing visible; the chain appears
            // only once dragging starts.
            return false;
        }

        /// <summary>
        /// Presses on a canvas object are treated exactly like presses on its canvas, so a drag may
        /// start on top of a sequence unit.
        /// </summary>
        public override bool MousePressed(MouseEventArgs e, CanvasObject canvasObject)
        {
            return MousePressed(e, canvasObject.TheCanvas);
        }

        /// <summary>
        /// Any exception from UpdateChain is swallowed here, and the drag then reports that nothing
        /// changed.
        /// </summary>
        public override bool MouseDragged(MouseEventArgs e, CALSARIX.Draw.Rendering.Canvas d)
        {
            try
            {
                return UpdateChain(e);
            }
            catch
            {
                //when sequence has been deleted, explicitly remove the chain.
                if (chain != null)
                {
                    // A chain whose ends are still set is kept as it is; only a chain that lost an
                    // end is destroyed and its undo block aborted.
                    if (chain.Start == null || chain.Stop == null)
                    {
                        chain.Destroy();
                        chain = null;
                        Editor.AbortUndoBlock();
                    }
                }

                return false;
            }
        }

        public override bool MouseDragged(MouseEventArgs e, CanvasObject o)
        {
            return MouseDragged(e, o.TheCanvas);
        }

        /// <summary>
        /// Finishes the gesture: it applies the final pointer position, lets the user classify the
        /// chain in a dialog, and then either commits or discards the work of the whole drag as one
        /// undo step.
        /// </summary>
        public override bool MouseReleased(MouseEventArgs e, CALSARIX.Draw.Rendering.Canvas canvas)
        {
            bool refresh = true;
            try
            {
                // If no chain exists, nothing was created during the drag, and the release
                // position is not used to create one.
                if (chain != null)
                {
                    refresh = UpdateChain(e);
                }
            }
            catch
            {
                //when sequence have been deleted, explicitly remove the chain
                if (chain != null)
                {
                    if (chain.Start == null || chain.Stop == null)
                    {
                        chain.Destroy();
                        chain = null;
                    }
                }
            }

            // The catch above clears a broken chain without aborting, so this single check aborts
            // the undo block whether the chain was never made or was just destroyed.
            if (chain == null)
            {
                Editor.AbortUndoBlock();
                return refresh;
            }

            //get the enclose sequence class name and add it in the chain
            if (chain != null)
            {
                DialogResult result = DialogResult.OK;
                // An empty class name means the chain cannot be typed, so it is discarded before
                // the dialog is shown.
                string type = Chain.SequenceClassForChainTools(chain);
                if (type.Equals(""))
                {
                    chain.Destroy();
                    chain = null;
                    Editor.AbortUndoBlock();
                    return refresh;
                }

                // The dialog is seeded with the sequence class, and its owner is the integrator
                // only when that object is a Form.
                var dialog = new ChainTextDialog(Editor.Integrator as Form, type);
                if (dialog != null)
                {
                    result = dialog.ShowDialog();
                }

                if (result == DialogResult.OK)
                {
                    // typeListUI holds display names and typeList holds the stored values at the
                    // same indices, so a name's UI index selects its stored type.
                    int indexOfType = Chain.typeListUI.IndexOf(dialog.TypeValue);
                    if (indexOfType < 0)
                    {
                        indexOfType = dialog.AddANewChainType;
                        string newType = dialog.TypeValue;
                        // An unknown name becomes a new type: the display name goes into the UI
                        // lists, and the same name with the CHAIN: prefix goes into the stored
                        // lists, keeping both lists index-aligned.
                        chain.Type = "CHAIN:" + newType;
                        Chain.typeListUI.Add(newType);
                        Chain.typeList.Add("CHAIN:" + newType);
                        // The per-kind list is chosen by the first matching bit of
                        // typeListStatus_curr, tested in the order AA, DNA, RNA; if none matches,
                        // only the general lists receive the new type.
                        if ((Chain.typeListStatus_curr & Chain.SEQUENCE_TYPE_AA) == Chain.SEQUENCE_TYPE_AA)
                        {
                            Chain.typeListUI_AA.Add(newType);
                            Chain.typeList_AA.Add("CHAIN:" + newType);
                        }
                        else if ((Chain.typeListStatus_curr & Chain.SEQUENCE_TYPE_DNA) == Chain.SEQUENCE_TYPE_DNA)
                        {
                            Chain.typeListUI_DNA.Add(newType);
                            Chain.typeList_DNA.Add("CHAIN:" + newType);
                        }
                        else if ((Chain.typeListStatus_curr & Chain.SEQUENCE_TYPE_RNA) == Chain.SEQUENCE_TYPE_RNA)
                        {
                            Chain.typeListUI_RNA.Add(newType);
                            Chain.typeList_RNA.Add("CHAIN:" + newType);
                        }
                    }
                    else
                    {
                        // Existing type: copy the stored, prefixed value at the matching index,
                        // e.g. UI index 2 selects typeList[2].
                        chain.Type = (string)Chain.typeList[indexOfType];
                    }

                    chain.Color = dialog.ColorValue;
                    chain.Name = dialog.NameValue;

                    // break the sequence at the chain's ends and restore the leaving groups
                    if (dialog.ToBreakTheSequence)
                    {
                        // The start's first attachment group links it to the preceding unit; its
                        // leaving atom belongs to whichever unit sits on the other side of the
                        // bond.
                        if (chain.Start.RelatedAbbrev != null && chain.Start.RelatedAbbrev.GetNthAttachSgroup(1) != null)
                        {
                            var leftAttachPoint = chain.Start.RelatedAbbrev.GetNthAttachSgroup(1);

                            var localAttc = leftAttachPoint.AttachmentAtom;
                            var leavingAtomHere = leftAttachPoint.LeavingAtom;

                            var parentVerbatimSgroup = leavingAtomHere.GetSequenceParent();

                            // check if the sequence is broken
                            if (parentVerbatimSgroup != null && parentVerbatimSgroup.RelatedSeqUnit != null && parentVerbatimSgroup.RelatedSeqUnit.SequenceIndex == chain.Start.SequenceIndex - 1)
                            {
                                // The cut is made only when that neighbour is exactly the unit at
                                // index Start-1, so a chain starting at the sequence head, or a
                                // link to a unit elsewhere, is left untouched.
                                var rightAttachPoint = parentVerbatimSgroup.GetNthAttachSgroup(2);
                                var bondPrevious = chain.Start.RelatedAbbrev.GetBondPrevious();
                                if (null != bondPrevious)
                                {
                                    bondPrevious.Destroy();
                                }

                                // After the linking bond is removed, the start unit gets its
                                // leaving group back, scaled by label height times the sequence
                                // bond length.
                                SequenceSupport.RestoreLeavingGroup(chain.Start.RelatedAbbrev, leftAttachPoint, localAttc, Editor, null,
                                    Editor.Renderer.Preferences.LabelHeight * GetSequenceBondLength());

                                // The neighbour's leaving group is restored only if its outgoing
                                // attachment atom is the atom this unit used as its leaving atom,
                                // which confirms the two units were bonded to each other.
                                if (rightAttachPoint != null && rightAttachPoint.AttachmentAtom == leavingAtomHere)
                                {
                                    SequenceSupport.RestoreLeavingGroup(parentVerbatimSgroup, rightAttachPoint, leavingAtomHere, Editor, null,
                                        Editor.Renderer.Preferences.LabelHeight * GetSequenceBondLength());
                                }
                            }
                        }

                        // Same as the start side, mirrored: the stop's second attachment group
                        // links it forward, and the cut is made only when the neighbour is the
                        // unit at index Stop+1.
                        if (chain.Stop.RelatedAbbrev != null && chain.Stop.RelatedAbbrev.GetNthAttachSgroup(2) != null)
                        {
                            var rightAttachPoint = chain.Stop.RelatedAbbrev.GetNthAttachSgroup(2);

                            var localAttc = rightAttachPoint.AttachmentAtom;
                            var leavingAtomHere = rightAttachPoint.LeavingAtom;

                            var parentVerbatimSgroup = leavingAtomHere.GetSequenceParent();

                            // check if the sequence is broken
                            if (parentVerbatimSgroup != null && parentVerbatimSgroup.RelatedSeqUnit != null && parentVerbatimSgroup.RelatedSeqUnit.SequenceIndex == chain.Stop.SequenceIndex + 1)
                            {
                                var leftAttachPoint = parentVerbatimSgroup.GetNthAttachSgroup(1);
                                var bondNext = chain.Stop.RelatedAbbrev.GetBondNext();
                                if (null != bondNext)
                                {
                                    bondNext.Destroy();
                                }

                                // The stop unit is restored first, then the following unit through
                                // its first attachment group, under the same matching-atom check.
                                SequenceSupport.RestoreLeavingGroup(chain.Stop.RelatedAbbrev, rightAttachPoint, localAttc, Editor, null,
                                    Editor.Renderer.Preferences.LabelHeight * GetSequenceBondLength());

                                if (leftAttachPoint != null && leftAttachPoint.AttachmentAtom == leavingAtomHere)
                                {
                                    SequenceSupport.RestoreLeavingGroup(parentVerbatimSgroup, leftAttachPoint, leavingAtomHere, Editor, null,
                                        Editor.Renderer.Preferences.LabelHeight * GetSequenceBondLength());
                                }
                            }
                        }
                    }

                    // Committing here makes chain creation, type registration and any bond cuts
                    // undo as one step.
                    Editor.EndUndoBlock();
                }
                else
                {
                    // Cancelling destroys the chain; the field itself is cleared below for every
                    // path that reaches it.
                    chain.Destroy();
                    Editor.AbortUndoBlock();
                }
            }

            chain = null;
            return refresh;
        }

        /// <summary>
        /// Spacing for restored leaving groups: 80% of the renderer's object length, e.g. 20 gives
        /// 16.
        /// </summary>
        public double GetSequenceBondLength()
        {
            return (Editor.Renderer.ObjectLength) * .8;
        }

        public override bool MouseReleased(MouseEventArgs e, CanvasObject o)
        {
            return MouseReleased(e, o.TheCanvas);
        }

        // private methods

        /// <summary>
        /// update the chain based on the new mouse position given as new MouseEvent
        /// @return true if we have created or updated the chain.
        /// </summary>
        private bool UpdateChain(MouseEventArgs e)
        {
            // The sequence is always looked up from the press point, so a drag that began off a
            // sequence never creates or changes a chain.
            Sequence currentSeq = GetSequenceHere(xStart, yStart);
            // The undo block is opened only when the chain is first built, so presses and drags
            // that never hit a unit leave no undo entry.
            if (chain == null)
            {
                // The undo block is opened only when the chain is created. If the chain is lost,
                // MouseReleased aborts it.
                if (currentSeq != null)
                {
                    double ex = Editor.Renderer.objectx(e.X);
                    double ey = Editor.Renderer.objecty(e.Y);
                    // The hit tolerance is the highlight border, in units of the standard bond
                    // length, added on every side of the sequence box.
                    double border = Editor.Renderer.prefs.HighlightBorder *
                                    Editor.Renderer.prefs.StandardBondLength;
                    // A pointer outside the start sequence, including over a different sequence,
                    // leaves the chain as it is.
                    if (!IsInsideSequence(currentSeq, ex, ey, border)) //user release mouse out of sequence
                    {
                        return false;
                    }

                    // Both ends are resolved afresh on every event from the fixed start point and
                    // the current pointer, so dragging backwards simply swaps which unit becomes
                    // Start.
                    SequenceUnit u1 = FindNearstUnit(currentSeq, xStart, yStart);
                    SequenceUnit u2 = FindNearstUnit(currentSeq, ex, ey);
                    if (u1 != null && u2 != null)
                    {
                        // The chain is attached to the molecule and registered with its sequence
                        // inside the undo block, so aborting the block removes both.
                        Editor.BeginUndoBlock("add chain");
                        chain = new Chain();
                        Editor.Renderer.Molecule.AddChild(chain);
                        chain.Sequence = currentSeq;
                        // Placeholder type until MouseReleased assigns the type chosen in the
                        // dialog.
                        chain.Type = "Temporary";
                        SetChainUnits(chain, currentSeq, u1, u2);
                        chain.Sequence.AddChain(chain);
                        chain.AgeUp();
                        Editor.Refresh();
                        return true;
                    }
                }
            }
            else if (currentSeq != null)
            {
                // The chain already exists: only its span is recomputed, and no new undo block is
                // opened.
                double ex = Editor.Renderer.objectx(e.X);
                double ey = Editor.Renderer.objecty(e.Y);
                double border = Editor.Renderer.prefs.HighlightBorder *
                                Editor.Renderer.prefs.StandardBondLength;
                if (!IsInsideSequence(currentSeq, ex, ey, border)) //user release mouse out of sequence
                {
                    return false;
                }

                SequenceUnit u1 = FindNearstUnit(currentSeq, xStart, yStart);
                SequenceUnit u2 = FindNearstUnit(currentSeq, ex, ey);
                if (u1 != null && u2 != null)
                {
                    SetChainUnits(chain, currentSeq, u1, u2);
                    chain.AgeUp();
                    Editor.Refresh();
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Clears the gesture when the tool is put away; a chain still pending is destroyed, but
        /// its block is closed with EndUndoBlock rather than aborted.
        /// </summary>
        public override void CleanUp()
        {
            xStart = yStart = 0.0;

            if (chain != null)
            {
                chain.Destroy();
                chain = null;
                Editor.EndUndoBlock();
            }
        }

        /// <summary>
        /// Resets the start point and pending chain so the next press starts from a clean state.
        /// </summary>
        public override bool Init()
        {
            xStart = yStart = 0.0;
            chain = null;
            return true;
        }

        /// <summary>
        /// Returns the first sequence whose padded bounding box contains the point, or null when
        /// the linked SequenceEditorTool is not set, because its layout metrics are needed to
        /// measure sequences.
        /// </summary>
        private Sequence GetSequenceHere(double x, double y)
        {
            if (SequenceTool == null)
            {
                return null;
            }

            var sequences = Editor.Molecule.GetChildrenOfType(Sequence.OTYPE);
            if (sequences != null)
            {
                double border = Editor.Renderer.prefs.HighlightBorder *
                                Editor.Renderer.prefs.StandardBondLength;
                foreach (Sequence seq in sequences)
                {
                    // Sequences with fewer than two units are never offered for chaining.
                    if (seq.SequenceList.Count < 2)
                    {
                        continue;
                    }

                    if (IsInsideSequence(seq, x, y, border))
                    {
                        return seq;
                    }
                }
            }

            return null;
        }

        /// <summary>
        /// Tests the point against the sequence box, whose top-left is Xyz and whose size comes
        /// from the renderer. The box is widened by border on all sides and its edges are excluded:
        /// with x=10, width 50 and border 2, only x strictly between 8 and 62 passes.
        /// </summary>
        private bool IsInsideSequence(Sequence sequence, double x, double y, double border)
        {
            double width = Editor.Renderer.GetSequenceWidth(sequence, SequenceTool.textWidth,
                                SequenceTool.spacing, SequenceTool.blockSpacing, SequenceTool.lineSpacing);
            double height = Editor.Renderer.GetSequenceHeight(sequence, SequenceTool.textWidth,
                                SequenceTool.spacing, SequenceTool.blockSpacing, SequenceTool.lineSpacing);
            if (x > sequence.Xyz.x - border && x < sequence.Xyz.x + width + border &&
                y > sequence.Xyz.y - border && y < sequence.Xyz.y + height + border)
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// Orders the two units by their position in SequenceList, so that Start never comes after
        /// Stop; when both are the same unit, the chain covers that single unit.
        /// </summary>
        private void SetChainUnits(Chain chain, Sequence currentSeq, SequenceUnit unit1, SequenceUnit unit2)
        {
            if (unit1 != null && unit2 != null)
            {
                int m = currentSeq.SequenceList.IndexOf(unit1);
                int n = currentSeq.SequenceList.IndexOf(unit2);
                if (m < n)
                {
                    chain.Start = unit1;
                    chain.Stop = unit2;
                }
                else
                {
                    chain.Start = unit2;
                    chain.Stop = unit1;
                }
            }
        }

        /// <summary>
        /// Maps a point to a unit by cutting the sequence box into an even grid of rows and columns
        /// and asking the sequence for the unit in that cell; it returns null outside the grid or
        /// on an empty cell.
        /// </summary>
        private SequenceUnit FindNearstUnit(Sequence seq, double x, double y)
        {
            // A wrap size of 0 means no wrapping, so the whole sequence forms one line.
            int wrapsize = Editor.Renderer.prefs.SequenceGroupWrapSize == 0 ? seq.SequenceList.Count :
                Editor.Renderer.prefs.SequenceGroupWrapSize;
            // The line number of the last unit serves as the row count, and a short single line
            // has only as many columns as it has units.
            int rowNum = seq.GetLineNumber(seq.SequenceList[seq.SequenceList.Count - 1], wrapsize);
            int colNum = wrapsize > seq.SequenceList.Count ? seq.SequenceList.Count : wrapsize;
            double width = Editor.Renderer.GetSequenceWidth(seq, SequenceTool.textWidth,
                              SequenceTool.spacing, SequenceTool.blockSpacing, SequenceTool.lineSpacing);
            double height = Editor.Renderer.GetSequenceHeight(seq, SequenceTool.textWidth,
                              SequenceTool.spacing, SequenceTool.blockSpacing, SequenceTool.lineSpacing);
            var sPoint = seq.Xyz;
            // Rows are 1-based and columns 0-based; with 3 rows, height 30 and y 14 below the top,
            // the row is (int)1.4+1=2. The int cast truncates toward zero, so points slightly
            // above the top, inside the border, still land in row 1.
            int row = (int)(rowNum * (y - sPoint.y) / height) + 1;
            // Adding half the spacing shifts column edges to the gaps between letters; with 10
            // columns, width 100, spacing 4 and x 37 from the left, (37+2)*10/100=3.9 gives column
            // 3.
            int column = (int)(colNum * (x - sPoint.x + SequenceTool.spacing / 2.0) / width);
            // Column colNum itself is allowed through, and any cell without a unit makes
            // FindSequenceUnitAt return null.
            if (row > 0 && row <= rowNum && column >= 0 && column <= colNum)
            {
                SequenceUnit unit = seq.FindSequenceUnitAt(row, column, wrapsize);
                if (unit != null)
                {
                    return unit;
                }
            }

            return null;
        }

        // data members
        internal SequenceEditorTool SequenceTool;

        /// <summary>
        /// The chain built during the current drag; it is null between gestures and after any
        /// discard.
        /// </summary>
        private Chain chain;
        /// <summary>
        /// The press position in object coordinates, which anchors one end of the chain for the
        /// whole drag.
        /// </summary>
        private double xStart; // objects x position start
        private double yStart; // objects y position start
    }
}
