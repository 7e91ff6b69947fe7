/*
 * Editor helpers that cover four jobs: they build cached 24 by 24 headless renderers, expand a
 * sequence abbreviation into a full structure, apply on-load conversions and arrow defaults, and
 * read a list of exception templates from a file. GetAbbrevExpandedStructure chains library
 * lookups, expansion, rescaling and, when two sequence residues come out, places one residue
 * beside the other. Most steps read Renderer.prefs or prefs, and several results are cached in
 * instance fields on first use. The file also holds small types: grid options, an edge overlay
 * form, sequence event arguments and scroll bars that cannot be selected.
 */
using System;
using System.IO;
using System.Collections;
using System.Drawing;
using System.Drawing.Text;
using System.Windows.Forms;

using CALSARIX.Draw.Chemistry;
using CALSARIX.Draw.Chemistry.IO;
using CALSARIX.Draw.Gui;
using CALSARIX.Draw.HeadlessRenderer;
using CALSARIX.Draw.Interfaces;
using CALSARIX.Draw.Modules.Editor.Dialogs;
using CALSARIX.Draw.Nodes;
using CALSARIX.Draw.Rendering;
using CALSARIX.Draw.Renderer.Preferences;
using CALSARIX.Draw.Utils;
using CALSARIX.Draw.Utils.Abbreviations;


using GuiResizeEventArgs = CALSARIX.Draw.Editor.Gui.ResizeEventArgs;

using CALSARIX.Draw.Editor.EditorControl;
using System.Linq;

namespace CALSARIX.Draw.Modules.Editor
{
	public partial class EditorModule : GenericEditorModule, IEditor, Tools.IFolderKeeper, IMoleculeRendererHolder
	{
		/// <summary>
		/// Plain holder for grid options with public, mutable fields; callers read and write the
		/// fields directly.
		/// </summary>
		public class GridSettings 
		{
			public int _type = 0; // square 
			public bool _visible = false;		
			public bool _snap2Grid = false;
			public bool _stdBondLength = true;
			/// <summary>
			/// _size has no initializer, so it stays 0.0 until a caller assigns it.
			/// </summary>
			public double _size;
			public bool _drawLines = true;
			public System.Drawing.Color _color = System.Drawing.Color.LightGray;
		}

        /// <summary>
        /// Built on first read and cached, so later reads return the same instance with the same
        /// preferences. Highlight and atom box borders are zeroed, stereo label texts are emptied,
        /// labels and sequence view are switched off, and the fragment border is set to .06.
        /// </summary>
        internal HeadlessRenderer.HeadlessRenderer MoleculeButtonHeadlessRenderer
        {
            get
            {
                if (_moleculebuttonHeadlessRenderer == null)
                {
                    _moleculebuttonHeadlessRenderer = new HeadlessRenderer.HeadlessRenderer(this);
                    _moleculebuttonHeadlessRenderer.ParentComponent = this.Parent;
                    _moleculebuttonHeadlessRenderer.Preferences.HighlightBorder = 0; // no highlight border
                    _moleculebuttonHeadlessRenderer.Preferences.AtomBoxBorder = 0; // no atom border search highlight border
                    _moleculebuttonHeadlessRenderer.Preferences.FragmentBorder = .06; // template border
                    _moleculebuttonHeadlessRenderer.Preferences.DisplayChiralStereoLabels = StereoLabelsDisplayMode.Off; // no labels
                    _moleculebuttonHeadlessRenderer.Preferences.AbsStereoLabelText = String.Empty;
                    _moleculebuttonHeadlessRenderer.Preferences.AndStereoLabelText = String.Empty;
                    _moleculebuttonHeadlessRenderer.Preferences.OrStereoLabelText = String.Empty;
                    _moleculebuttonHeadlessRenderer.Preferences.MixedStereoLabelText = String.Empty;
                    _moleculebuttonHeadlessRenderer.Preferences.ShowSequenceView = false;
                    // An empty Molecule is painted once at 24 by 24 pixels before the renderer is
                    // returned, so even the first caller gets a renderer that has already painted.
                    _moleculebuttonHeadlessRenderer.PaintMolecule(new Molecule(), 24, 24, TextRenderingHint.ClearTypeGridFit, false);
                }
                return _moleculebuttonHeadlessRenderer;
            }
        }

        /// <summary>
        /// Same lazy, cached pattern as the molecule button renderer, but only the highlight border
        /// is changed; all other preferences keep their defaults.
        /// </summary>
        internal HeadlessRenderer.HeadlessRenderer SequenceHeadlessRenderer
        {
            get
            {
                if (_sequenceHeadlessRenderer == null)
                {
                    _sequenceHeadlessRenderer = new HeadlessRenderer.HeadlessRenderer(this);
                    _sequenceHeadlessRenderer.ParentComponent = this.Parent;
                    _sequenceHeadlessRenderer.Preferences.HighlightBorder = 0; // no highlight border
                    _sequenceHeadlessRenderer.PaintMolecule(new Molecule(), 24, 24, TextRenderingHint.ClearTypeGridFit, false);
                }
                return _sequenceHeadlessRenderer;
            }
        }

        /// <summary>
        /// Returns the expanded Molecule for an abbreviation, or null when expansion yields
        /// nothing. A one-atom sequence abbreviation without modification is first swapped for the
        /// main abbreviation of a matching library entry. The structure is then expanded, either
        /// from the unit's group modification or from the abbreviation. Finally it is rescaled, and
        /// when exactly two sequence residues result, one residue is moved next to the other.
        /// </summary>
        internal Molecule GetAbbrevExpandedStructure(Sgroup Relatedabbrev, SequenceUnit unit)
        {
            Molecule mol = null;
            // originalAbbrev keeps the caller's Sgroup, because abbrev may be replaced by the
            // library entry's main abbreviation, while the reverse-direction test and
            // GetExpandedStructureMol still need the original.
            Sgroup originalAbbrev = Relatedabbrev;
            Sgroup abbrev = Relatedabbrev;

            //expand abbreviation to match a known long name
            if (Relatedabbrev.AtomCount == 1 && Relatedabbrev.IsSequenceAbbreviation())
            {
                // The lookup runs only when there is no related sequence unit or that unit is not
                // modified; otherwise abbrev stays the caller's Sgroup.
                if (abbrev.RelatedSeqUnit == null || !abbrev.RelatedSeqUnit.IsModified) //no modification
                {
                    if (abbrev.SuperatomClass.Length > 0 && abbrev.DisplayName.Length > 0)
                    {
                        // Three lookups run in order: DisplayName as display name, then Text as
                        // display name, then Text as a one-letter name. The first non-null result
                        // wins, and the later lookups are skipped.
                        Abbreviation bv = Sgroup.GetAbbreviationWithDisplayName(abbrev.DisplayName, abbrev.SuperatomClass, true, Relatedabbrev.Molecule);
                        if (bv == null && abbrev.Text != null)
                            bv = Sgroup.GetAbbreviationWithDisplayName(abbrev.Text, abbrev.SuperatomClass, true, Relatedabbrev.Molecule);
                        if (bv == null && abbrev.Text != null)
                            bv = Sgroup.GetAbbreviationWithOneLetterDisplayName(abbrev.Text, abbrev.SuperatomClass, true, Relatedabbrev.Molecule);
                        if (bv != null)
                        {
                            Molecule molfile = bv.MolFileContent;
                            if (molfile != null)
                            {
                                if (Sgroup.IsReverseDirectionalSequence(originalAbbrev))
                                {
                                    // The rotation by about pi radians (half a turn) around the
                                    // main abbreviation's coordinate is applied to molfile.Copy,
                                    // not to bv.MolFileContent itself.
                                    molfile = molfile.Copy;
                                    molfile.Rotate(molfile.GetMainAbbrev().DataCoord, 3.141592654);
                                }
                                abbrev = molfile.GetMainAbbrev();
                            }

                        }
                    }
                }
            }

            // A group modification on the unit takes precedence: the structure is built from it at
            // the current label height, and any abbrev chosen above is not used.
            if (unit != null && unit.GetGroupModification() != null)                
            {
                mol = Sgroup.GetGroupModifiedExpandedStructureMol(unit.GetGroupModification(),  Renderer.prefs.LabelHeight);
            }
            else
            {
                mol = Sgroup.GetExpandedStructureMol(abbrev, originalAbbrev);
            }
            // A failed expansion returns null straight to the caller, and no scaling is done.
            if (mol == null) return mol;

            // abbrev now refers to the expanded molecule's main abbreviation; whether it exists
            // decides between plain scaling and the two-residue merge below.
            abbrev = mol.GetMainAbbrev();
            double modeBondLength = mol.ModeBondLength;
            if (abbrev != null)
            {
                // The attachment point uses the molecule's mode bond length when it is positive,
                // otherwise the standard bond length. For example, a mode of 0 with a standard of
                // 1.5 gives 1.5. Only after this is the average bond length scaled to standard.
                abbrev.SetAttachmentPoint(modeBondLength > 0 ? modeBondLength : Renderer.prefs.StandardBondLength);
                mol.ScaleAverageBondLengthTo(Renderer.prefs.StandardBondLength);
                abbrev.ExpandedFlag = true;
            }
            else
            {
                // With no main abbreviation, the work moves to the molecule's Sgroups, of which
                // only sequence abbreviations are kept.
                ArrayList abbs = mol.GetChildrenOfType(Sgroup.OTYPE);
                if (abbs != null && abbs.Count > 0)
                {
                    // The list is cloned so removals do not change the list returned by
                    // GetChildrenOfType, and it is walked backwards so removing an entry does not
                    // shift entries not yet visited.
                    abbs = abbs.Clone() as ArrayList;
                    for (int i = abbs.Count - 1; i >= 0; i--)
                    {
                        Sgroup curr = abbs[i] as Sgroup;
                        if (!curr.IsSequenceAbbreviation())
                        {
                            abbs.Remove(curr);
                        }
                    }
                    //M if we have more than one nucleotide, merge the expanded sequence pieces
                    if (abbs.Count == 2 && (unit == null || unit.GetGroupModification() == null))
                    {
                        Sgroup first = abbs[0] as Sgroup;
                        Sgroup next = abbs[1] as Sgroup;

                        // The crosslink partner comes from the unit directly, or else through the
                        // other crosslinked residue of the unit's related abbreviation. It stays
                        // null when no unit is passed, which rules out the first three placement
                        // cases.
                        SequenceUnit crosslinkedUnit = null;
                        if (unit != null)
                        {
                            crosslinkedUnit = unit.GetCrosslinkedUnit();
                            if (crosslinkedUnit == null)
                            {
                                Sgroup crosslinkrelatedAbbrev = unit.RelatedAbbrev.GetOtherCrosslinkedResidue();
                                if (crosslinkrelatedAbbrev != null)
                                    crosslinkedUnit = crosslinkrelatedAbbrev.RelatedSeqUnit;
                            }
                        }
                       

                        // first's second attach atom and next's first attach atom must both exist
                        // for any placement; the other pair is used by the crosslink cases.
                        Atom firstrattachatom = first.GetSecondAttachPoint();
                        Atom nextlattachatom = next.GetFirstAttachPoint();
                        Atom firstlattachatom = first.GetFirstAttachPoint();
                        Atom nextrattachatom = next.GetSecondAttachPoint();

                        ArrayList firstbonds = first.Bonds;

                        // The joining bond is the first bond of first that next also contains; if
                        // none is found, bond stays null and nothing is removed or re-added.
                        Bond bond = null;
                        if (firstbonds != null)
                        {
                            foreach (Bond firstBond in firstbonds)
                            {
                                if (next.HasChild(firstBond))
                                {
                                    bond = firstBond;
                                    break;
                                }
                            }
                        }
                        // The joining bond is taken out of mol before the rescale and added back
                        // right after, so the rescale runs on mol without it.
                        if (bond != null)
                            mol.RemoveChild(bond);
                        // A mode bond length above 100 is rescaled back to modeBondLength as read
                        // before this step. Otherwise mol is scaled by standard over average: a
                        // standard of 1.5 and an average of 3 give a factor of 0.5.
                        if (mol.ModeBondLength > 100)
                            mol.ScaleModeBondLengthTo(modeBondLength);
                        else
                            mol.PrivateScale(Renderer.prefs.StandardBondLength / mol.AverageBondLength);
                        if (bond != null)
                            mol.AddChild(bond);
                        // Both ExpandedFlag values are cleared while the attached structures are
                        // read and the residues are moved, then restored after placement.
                        bool firstflag = first.ExpandedFlag;
                        bool nextflag = next.ExpandedFlag;
                        first.ExpandedFlag = next.ExpandedFlag = false;
                        ArrayList firstattachstructure = first.GetAttachedStructure();
                        ArrayList nextattachstructure = next.GetAttachedStructure();

                        // Without both link atoms no residue moves, and the code goes straight to
                        // restoring the flags.
                        if (firstrattachatom != null && nextlattachatom != null)
                        {
                            // Four placement cases are tried in order. In the first, the
                            // crosslinked unit is one index below the unit, and first is moved to
                            // the right of next. In the second, the unit is one below the
                            // crosslinked unit, and next is moved. In the third, the leaving atoms
                            // match and the crosslinked index is lower. The fourth decides by
                            // centre positions.
                            if (firstlattachatom != null && nextrattachatom != null && crosslinkedUnit != null &&
                                (unit == null || crosslinkedUnit.Index == unit.Index-1))
                            {
                                double x = 0;
                                double y = 0;
                                if (nextrattachatom.HasBondToAtom(firstlattachatom))
                                {
                                    // The offset puts firstlattachatom three mode bond lengths to
                                    // the right of nextrattachatom, at the same y. For example,
                                    // nextr at x 10, a mode of 1.5 and firstl at x 2 give x = 10 +
                                    // 4.5 − 2 = 12.5. If neither bond test holds, x and y stay 0
                                    // and nothing moves.
                                    x = nextrattachatom.Xyz.x + modeBondLength * 3 - firstlattachatom.Xyz.x;
                                    y = nextrattachatom.Xyz.y - firstlattachatom.Xyz.y;
                                }
                                else if (nextlattachatom.HasBondToAtom(firstrattachatom))
                                {
                                    x = nextlattachatom.Xyz.x + modeBondLength * 3 - firstrattachatom.Xyz.x;
                                    y = nextlattachatom.Xyz.y - firstrattachatom.Xyz.y;
                                }
                                first.Translate(x, y);
                                // Atoms outside both residues move with first when any of their
                                // bonds belongs to first or when they are in first's attached
                                // structure, so substituents stay with their residue.
                                foreach (Atom atom in mol.Atoms)
                                {
                                    bool isattached = false;
                                    if (!first.HasChild(atom) && !next.HasChild(atom) && atom.BondCount > 0)
                                    {
                                        foreach (Bond b in atom.Bonds)
                                        {
                                            if (first.HasChild(b))
                                            {
                                                atom.Translate(x, y);
                                                isattached = true;
                                            }
                                        }
                                    }
                                    //if atom doesn't belong to the structure and may be attached to first structure
                                    if (!isattached && firstattachstructure != null && firstattachstructure.Contains(atom))
                                    {
                                        atom.Translate(x, y);
                                    }
                                }
                            }
                            else if (firstlattachatom != null && nextrattachatom != null && crosslinkedUnit != null &&
                                      (unit == null || unit.Index == crosslinkedUnit.Index - 1))
                            {
                                // Mirror of the case above: next is shifted so that
                                // nextlattachatom sits three mode bond lengths to the right of
                                // firstrattachatom, at the same y.
                                double x = 0;
                                double y = 0;
                                if (firstrattachatom.HasBondToAtom(nextlattachatom))
                                {
                                    x = firstrattachatom.Xyz.x + modeBondLength * 3 - nextlattachatom.Xyz.x;
                                    y = firstrattachatom.Xyz.y - nextlattachatom.Xyz.y;
                                }
                                else if (firstlattachatom.HasBondToAtom(nextrattachatom))
                                {
                                    x = firstlattachatom.Xyz.x + modeBondLength * 3 - nextrattachatom.Xyz.x;
                                    y = firstlattachatom.Xyz.y - nextrattachatom.Xyz.y;
                                }

                                next.Translate(x, y);
                                foreach (Atom atom in mol.Atoms)
                                {
                                    bool isattached = false;
                                    if (!first.HasChild(atom) && !next.HasChild(atom) && atom.BondCount > 0)
                                    {
                                        foreach (Bond b in atom.Bonds)
                                        {
                                            if (next.HasChild(b))
                                            {
                                                atom.Translate(x, y);
                                                isattached = true;
                                            }
                                        }
                                        //if atom doesn't belong to the structure and may be attached to next structure
                                        if (!isattached && nextattachstructure != null && nextattachstructure.Contains(atom))
                                        {
                                            atom.Translate(x, y);
                                        }
                                    }
                                }
                            }
                            else if (firstlattachatom != null && nextrattachatom != null && crosslinkedUnit != null &&
                                next.GetAttachmentPointSgroup(nextrattachatom).LeavingAtom == first.GetAttachmentPointSgroup(firstlattachatom).LeavingAtom &&
                                (unit == null || crosslinkedUnit.Index < unit.Index))
                            {
                                double x = nextrattachatom.Xyz.x + modeBondLength * 3 - firstlattachatom.Xyz.x;
                                double y = nextrattachatom.Xyz.y - firstlattachatom.Xyz.y;
                                first.Translate(x, y);
                                foreach (Atom atom in mol.Atoms)
                                {
                                    bool isattached = false;
                                    if (!first.HasChild(atom) && !next.HasChild(atom) && atom.BondCount > 0)
                                    {
                                        foreach (Bond b in atom.Bonds)
                                        {
                                            if (first.HasChild(b))
                                            {
                                                atom.Translate(x, y);
                                                isattached = true;
                                            }
                                        }
                                        //if atom doesn't belong to the structure and may be attached to first structure
                                        if (!isattached && firstattachstructure != null && firstattachstructure.Contains(atom))
                                        {
                                            atom.Translate(x, y);
                                        }
                                    }
                                }
                            }
                            else
                            {
                                // Fallback: the residue whose centre lies further left stays in
                                // place, and the other residue is shifted to its right.
                                if (first.GetCenterPosition().x < next.GetCenterPosition().x)
                                {
                                    Atom rightmestatom = first.GetRightmostAtom();
                                    // x is max(first's rightmost atom, firstr + 3 mode lengths)
                                    // minus next's anchor. The anchor is next's second attach atom
                                    // when next runs in reverse, else its first. For example,
                                    // rightmost 8, firstr 6 and mode 1.5 give max(8, 10.5) = 10.5,
                                    // and with an anchor at 1 the shift is 9.5.
                                    double x = Math.Max(rightmestatom.Xyz.x, firstrattachatom.Xyz.x + +modeBondLength * 3) - (Sgroup.IsReverseDirectionalSequence(next) ? nextrattachatom.Xyz.x : nextlattachatom.Xyz.x);
                                    double y = firstrattachatom.Xyz.y - nextlattachatom.Xyz.y;
                                    next.Translate(x, y);
                                    //move all remaining atoms
                                    foreach (Atom atom in mol.Atoms)
                                    {
                                        bool isattached = false;
                                        if (!first.HasChild(atom) && !next.HasChild(atom) && atom.BondCount > 0)
                                        {
                                            foreach (Bond b in atom.Bonds)
                                            {
                                                if (next.HasChild(b))
                                                {
                                                    atom.Translate(x, y);
                                                    isattached = true;
                                                }
                                            }

                                            //if atom doesn't belong to the structure and may be attached to next structure
                                            if (!isattached && nextattachstructure != null && nextattachstructure.Contains(atom))
                                            {
                                                atom.Translate(x, y);
                                            }
                                        }
                                    }
                                }
                                else if (nextrattachatom != null && firstlattachatom != null)
                                {
                                    Atom rightmestatom = next.GetRightmostAtom();
                                    double x = Math.Max(rightmestatom.Xyz.x, nextrattachatom.Xyz.x + modeBondLength * 3) - (Sgroup.IsReverseDirectionalSequence(first) ? firstrattachatom.Xyz.x : firstlattachatom.Xyz.x);
                                    double y = nextrattachatom.Xyz.y - firstlattachatom.Xyz.y;
                                    first.Translate(x, y);
                                    //move all remaining atoms
                                    foreach (Atom atom in mol.Atoms)
                                    {
                                        bool isattached = false;
                                        if (!first.HasChild(atom) && !next.HasChild(atom) && atom.BondCount > 0)
                                        {
                                            foreach (Bond b in atom.Bonds)
                                            {
                                                if (first.HasChild(b))
                                                {
                                                    atom.Translate(x, y);
                                                    isattached = true;
                                                }
                                            }
                                            //if atom doesn't belong to the structure and may be attached to first structure
                                            if (!isattached && firstattachstructure != null && firstattachstructure.Contains(atom))
                                            {
                                                atom.Translate(x, y);
                                            }
                                        }
                                    }
                                }
                            }
                        }
                        // The flags cleared before placement are restored to the values read then.
                        first.ExpandedFlag = firstflag;
                        next.ExpandedFlag = nextflag;
                    }
                            
                    // Every kept sequence abbreviation gets its attachment point at the standard
                    // bond length and is marked expanded, whether or not the merge ran.
                    foreach (Sgroup abbr in abbs)
                    {
                        if (abbr.IsSequenceAbbreviation())
                        {
                            abbr.SetAttachmentPoint(Renderer.prefs.StandardBondLength);
                            abbr.ExpandedFlag = true;
                        }
                    }
                    // Bracket information is removed from every Sgroup that is not an
                    // abbreviation; abbreviations keep theirs.
                    foreach (Sgroup sg in mol.Sgroups)
                    {
                        if (!sg.IsAbbreviation())
                            sg.RemoveBracketsInfo();
                    }
                }
            }
            return mol;
        }

        private delegate void UTSDelegate(ChemGraphicsObject graphicsObject);

        /// <summary>
        /// Acts only when the preference is not No and mol has objects in the highlight colour. In
        /// Ask mode the user sees a Yes/No prompt naming the colour by its name, or by
        /// Color.ToString() when it has none. Any other mode converts without asking.
        /// </summary>
        internal void ConvertColorToHighlight(Molecule mol)
        {
            if (prefs.ConvertHighlightColorToHighlightOnLoad != ConvertHighlightColorToHighlightOnLoadMode.No && mol.HasObjectsOfHighlightColor(prefs.HighlightColor))
            {
                var result = DialogResult.Yes;
                if (prefs.ConvertHighlightColorToHighlightOnLoad == ConvertHighlightColorToHighlightOnLoadMode.Ask)
                {
                    string hilitecolorname = prefs.HighlightColor.IsNamedColor ? prefs.HighlightColor.Name : prefs.HighlightColor.ToString();
                    result = System.Windows.Forms.MessageBox.Show((Integrator as Form), "Some objects color matches the highlight color (" + hilitecolorname + "). Convert to a highlight?",
                    "Convert to Highlight", MessageBoxButtons.YesNo, MessageBoxIcon.Question);
                }

                if (result == DialogResult.Yes)
                {
                    mol.ConvertColorToHighlight(prefs.HighlightColor);
                }
            }
        }

        public void RefreshStructure()
        {
            if (this.Renderer != null)
            {
                this.Renderer.Refresh();
            }
        }

        /// <summary>
        /// The hint comes from MoleculeIO for the handle's file name alone.
        /// </summary>
        public int GetHint(CALSARIX.Draw.Editor.EditorControl.actions.FileLocation handle)
        {
            return MoleculeIO.GetHint(handle.Filename);
        }

        /// <summary>
        /// For every child type of Molecule, each object with a nonzero ArrowDir and no
        /// ARROW_SZ_LENGTH property gets its head size from prefs, and reaction arrows are resized.
        /// The renderer is refreshed once at the end.
        /// </summary>
        internal void ForceArrowProperties()
        {
            foreach (NodeProperty prop in Molecule.ChildrenTypes)
            {
                ArrayList arrowlist = Molecule.GetChildrenOfType(prop);
                foreach (ChemGraphicsObject arrow in arrowlist)
                {
                    if (arrow.ArrowDir != 0)
                    {
                        if (!arrow.HasProperty(ChemGraphicsObject.ARROW_SZ_LENGTH))
                        {
                            ChemGraphicsObject.ArrowSizeStruct sz = Dialogs.ArrowSettings.NumberUnitsToArrowSizeStruct(prefs.ArrowHeadWidthWithUnit, prefs.ArrowHeadLengthWithUnit);
                            ChemGraphicsObject.SizeStruct doubleShaftSpacing =
                                Dialogs.ArrowSettings.NumberUnitsToSizeStruct(prefs.ArrowDoubleShaftSpacingWithUnit);
                            if (ChemGraphicsObject.ArrowNeededShaftSpace(arrow.ArrowDir, arrow.ArrowStyle))
                            {
                                // For direction and style pairs that need shaft space, the head
                                // width is widened by the double shaft spacing and the shaft space
                                // is set from the unit-based preference.
                                sz.WidthValue += prefs.ArrowDoubleShaftSpacing;
                                arrow.ArrowShaftSpace = doubleShaftSpacing;
                            }
                            arrow.ArrowSize = sz;

                        }
                    }

                    // Reaction arrows are resized whenever the preference is not 2; for example, a
                    // preference of 3 sets the size to three times Renderer.ObjectLength.
                    if (arrow is CALSARIX.Draw.Chemistry.ReactionArrow && prefs.RxnArrowLength != 2)
                    {
                        (arrow as CALSARIX.Draw.Chemistry.ReactionArrow).SetSize(prefs.RxnArrowLength * Renderer.ObjectLength);
                    }
                }
            }
            Renderer.Refresh();
        }

        /// <summary>
        /// Acts only when mol is non-null and can be converted. With AutoConvertArrow set there is
        /// no prompt; otherwise No leaves mol unchanged.
        /// </summary>
        internal void ConvertGraphicalArrowToChemicalArrowIfNeededAndRequested(CALSARIX.Draw.Chemistry.Molecule mol)
        {
            if ((mol != null) && mol.CanConvertGraphicalArrowToChemicalArrow(false))
            {
                var result = DialogResult.Yes;
                if (!AutoConvertArrow)
                    result = System.Windows.Forms.MessageBox.Show("The structure contains a graphical arrow.\nConvert arrow to Reaction Arrow?\n(You can enable auto conversion in the Options Menu.)",
                    "OBTAVIK Draw", MessageBoxButtons.YesNo);
                if (result == DialogResult.Yes)
                {
                    mol.ConvertGraphicalArrowToChemicalArrow(false);
                }
            }
        }

        private static ArrayList availablePseudoAtoms = null;

        /// <summary>
        /// Loaded on first read. If the file is missing or holds no lines that count, the field
        /// stays null and every later read tries the file again.
        /// </summary>
        public ArrayList TemplatesExceptional
        {
            get
            {
                if (_exceptionTemplates == null)
                {
                   ReadExceptionTemplate();
                }
                return _exceptionTemplates;
            }
        }
        
        private void ReadExceptionTemplate()
        {
            try
            {
                // The path is a plain concatenation of the two preference strings, with no
                // separator added between them.
                string filepath = prefs.ApplicationDataPathString + prefs.PriorityTemplateFileString;
                if (!File.Exists(filepath))
                    return;
                using (StreamReader stream = new StreamReader(filepath))
                {
                    if (stream != null)
                    {
                        String line;
                        while ((line = stream.ReadLine()) != null)
                        {
                            // Lines starting with // are skipped. Every other line is added once,
                            // with duplicates ignored, and an empty line is kept as an empty
                            // string entry.
                            if (line.StartsWith("//"))
                            {
                                continue;
                            }
                            else
                            {
                                if (_exceptionTemplates == null)
                                {
                                    _exceptionTemplates = new ArrayList();
                                }
                                if (!_exceptionTemplates.Contains(line))
                                {
                                    _exceptionTemplates.Add(line);
                                }
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // Any exception is logged and not rethrown; entries read before the failure stay
                // in the list.
                Log.Error(ex);
            }
        }
        
        /// <summary>
        /// Browsable(false) keeps this and the following properties out of property grids.
        /// </summary>
        [System.ComponentModel.Browsable(false)]
        public bool HasAnyFormatsToApply { get; set; }

        [System.ComponentModel.Browsable(false)]
        public FormatPainterSettings FormatSettings
        {
            get { return _FormatPainterSettings; }
            set
            {
                _FormatPainterSettings = value;
            }
        }

        [System.ComponentModel.Browsable(false)]
        public bool IsSavingSCSRTemplate { get; set; }

        [System.ComponentModel.Browsable(false)]
        public bool IsCalculatorRunning { get; set; }

        private delegate void Activate();

        public delegate void ResizeEventHandler(object sender, CALSARIX.Draw.Editor.Gui.ResizeEventArgs e);
        /// <summary>
        /// Static, so one value is shared by all editor instances; it starts true.
        /// </summary>
        public static bool CanShowTrialDialog = true;

		/* draws the edges for the overlay windows */
		internal sealed class EdgeOverlay : Form
		{
			/// <summary>
			/// A borderless 32 by 32 form showing an image, kept out of the taskbar and placed
			/// manually; SetAndShow moves it to one edge of a rectangle given its dock side.
			/// </summary>
			DockStyle dock;
			EditorModule editor;
			System.ComponentModel.IContainer components;

			public EdgeOverlay(DockStyle d, string imagefile, EditorModule ed) : base()
			{
				Size = new Size(32, 32);
				dock = d;
				editor = ed;
				BackgroundImage = XMLControls.LoadImage(imagefile);
				ControlBox = false;
				FormBorderStyle = FormBorderStyle.None;
				MaximizeBox = false; 
				MinimizeBox = false;
				Name = "Overlay";
				ShowIcon = false;
				ShowInTaskbar = false;
				StartPosition = FormStartPosition.Manual;
				Text = "Overlay top area";
			}

			protected override void Dispose( bool disposing )
			{
				if( disposing )
				{
					if(components != null)
					{
						components.Dispose();
					}
				}
				base.Dispose( disposing );
			}

            /// <summary>
            /// Centres the overlay along the chosen edge, inset 24 pixels. For Top with r = (100,
            /// 50, 400, 300), x = 100 + 200 − 16 = 284 and y = 74. Other dock values leave Location
            /// unchanged. The form is shown with the editor as owner only when hidden, and its size
            /// is then reset to 32 by 32.
            /// </summary>
            internal void SetAndShow(Rectangle r)
            {
                int w = 32;
                int h = 32;
                int d = 24;
                switch (dock)
                {
                    case DockStyle.Top:
                        Location = new Point(r.X + r.Width / 2 - w / 2, r.Y + d);
                        break;

                    case DockStyle.Bottom:
                        Location = new Point(r.X + r.Width / 2 - w / 2, r.Y + r.Height - h - d);
                        break;

                    case DockStyle.Left:
                        Location = new Point(r.X + d, r.Location.Y + r.Height / 2 - h / 2);
                        break;

                    case DockStyle.Right:
                        Location = new Point(r.X + r.Width - w - d, r.Location.Y + r.Height / 2 - h / 2);
                        break;
                }
                if (!Visible)
                {
                    Show(editor);
                }
                Size = new Size(w, h);
            }
		}

		public delegate void EditorDataChangedEventHandler(EditorModule module, object data);
        

        /// <summary>
        /// Static node property created once with the name "tag" and shared by all instances.
        /// </summary>
        private static CALSARIX.Draw.Nodes.NodeProperty TAG_PROP = CALSARIX.Draw.Nodes.NodeProperty.Create("tag", 1);

        /// <summary>
        /// One shared read-only empty list; calling Add or Remove on it throws
        /// NotSupportedException.
        /// </summary>
        private static ArrayList emptyList = ArrayList.ReadOnly(new ArrayList());
    }

    /// <summary>
    /// Carries the kind of sequence template change; the value is set once in the constructor and
    /// is read-only afterwards.
    /// </summary>
    public class SequenceTemplateEventArgs : EventArgs
    {
        private SequenceModificationType _SequenceModification;

        public SequenceModificationType SequenceModification { get { return _SequenceModification; } }

        public SequenceTemplateEventArgs(SequenceModificationType t)
        {
            _SequenceModification = t;
        }

        public enum SequenceModificationType { Empty, Added, Removed, Modified }
    }

    /// <summary>
    /// Clearing ControlStyles.Selectable keeps this scroll bar from receiving focus; the horizontal
    /// class below does the same.
    /// </summary>
    internal class NonSelectableVScroll : VScrollBar 
    {
        public NonSelectableVScroll()
        {
            SetStyle(ControlStyles.Selectable, false);
        }
    }

    internal class NonSelectableHScroll : HScrollBar 
    {
        public NonSelectableHScroll()
        {
            SetStyle(ControlStyles.Selectable, false);
        }
    }
    
}
