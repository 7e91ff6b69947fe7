/*
 * Turns a stereo flag node into one selectable text label on the chiral layer, placed near the
 * upper right of its fragment, molecule or sequence. PreRenderHook refreshes cached label and
 * sequence sizes in sketch units, and GetUpperRightPos(Sequence) reads them, so that hook has to
 * run before GetCanvasObjects for sequence widths to match current preferences. GetCanvasObjects
 * takes the label text from the flag's stereo mode and resolves the owning fragment or molecule.
 * It then gets an anchor from GetPosition and the two GetUpperRightPos overloads, may blank the
 * text in meso cases, and builds the text object. When a UI is attached, a hidden rectangle around
 * the text is added directly to the molecule renderer rather than returned.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using CALSARIX.Draw.Chemistry;
using CALSARIX.Draw.Chemistry.IO;
using CALSARIX.Draw.Nodes;
using CALSARIX.Draw.Utils;

namespace CALSARIX.Draw.Rendering.Chemistry
{
    [EditorBrowsable(EditorBrowsableState.Never)]
    class MolStereoFlagRenderer : ObjectRenderer
    {

        private double labelHeight; //char height in angstrom 

        /// <summary>
        /// Estimated width of one character in sketch units: 70% of the label height, converted
        /// from angstroms. For example, a height of 0.5 gives 0.35 times SKETCH_UNITS_PER_ANGSTROM.
        /// </summary>
        private double textWidth;

        /// <summary>
        /// These three sequence spacings are held in sketch units and are only passed on to
        /// GetSequenceWidth when a sequence is measured.
        /// </summary>
        private double spacing;
        private double blockSpacing;
        private double lineSpacing;

        /// <summary>
        /// The default constructor registers for molecule-level stereo flags. The type-taking
        /// constructor lets a subclass reuse all the drawing logic under another node type.
        /// </summary>
        public MolStereoFlagRenderer() : base(MoleculeStereo.OTYPE)
        {
        }

        public MolStereoFlagRenderer(NodeProperty type) : base(type)
        {
        }

        /// <summary>
        /// Re-reads the sizes from the current preferences on each rendering pass, so sequence
        /// measurements in GetPosition follow preference changes.
        /// </summary>
        public override void PreRenderHook()
        {
            labelHeight = prefs.LabelHeight;
            textWidth = labelHeight * 0.7 * SkcWriter.SKETCH_UNITS_PER_ANGSTROM;
            spacing = prefs.SequenceSpacing * SkcWriter.SKETCH_UNITS_PER_ANGSTROM;
            blockSpacing = prefs.SequenceBlockSpacing * SkcWriter.SKETCH_UNITS_PER_ANGSTROM;
            lineSpacing = prefs.SequenceLineSpacing * SkcWriter.SKETCH_UNITS_PER_ANGSTROM;
        }

        /// <summary>
        /// Accepts any visible StereoFlag, so molecule and fragment flags both pass unless a
        /// subclass narrows the check.
        /// </summary>
        public override bool ShouldRender(Node node)
        {
            return node is StereoFlag && (node as StereoFlag).Visible;
        }

        public override List<CanvasObject> GetCanvasObjects(Node node)
        {

            // This cast throws InvalidCastException if the node is not a StereoFlag.
            StereoFlag stereoFlag = (StereoFlag) node;


            var text = GetText(stereoFlag);

            // An unknown stereo mode or an empty preference label returns null, not an empty list.
            if (string.IsNullOrEmpty(text))
            {
                return null;
            }

            // The owning fragment is looked up first. The cast to Molecule works because Fragment
            // is a Molecule subtype, which the later "is Fragment" checks also rely on.
            var parent = (Molecule)stereoFlag.GetParent(Fragment.OTYPE);

            if (parent != null && parent.Atoms == null)
            {
                //Assume sub SEQ fragment
                return null;
            }

            var spacing = AverageBondLength;
            var yOffset = prefs.ChiralLabelHorizontalOffset; // align with text instead
            var color = molRenderer.prefs.ForeColor;

            // A per-flag pen colour overrides the preference foreground colour; Color.Empty means
            // no colour is set on the flag.
            if (stereoFlag.PenColor != Color.Empty)
            {
                color = stereoFlag.PenColor;
            }

            // font transfer
            var fsize = (int)(prefs.ChiralLabelSize * 10);
            var ffamily = prefs.ChemLabelFont.FontFamily;

            // fsize holds the size in tenths as an integer, and the flag may replace both the
            // family and the size with its own. For example, a preference of 8.5 enters as 85 and,
            // if unchanged, comes back as 8.5f two lines down.
            stereoFlag.GetFontFamilyAndSize(ref ffamily, ref fsize);

            var fontstyle = stereoFlag.GetFontStyle(prefs.ChemLabelFont.Style);
            var fqsize = (float)(fsize / 10.0);

            fqsize = stereoFlag.ScaleFontToBondLength(fqsize, prefs.StandardBondLength);

            // The point stays at its default if GetPosition returns null. The flag's own Xyz is
            // only added when a position was found.
            var pt = new Point3d();

            // Without a fragment ancestor the enclosing molecule is used; with neither, nothing is
            // drawn.
            if (parent == null)
            {
                parent = (Molecule)stereoFlag.GetParent(Molecule.OTYPE);
            }

            if (parent != null)
            {
                Renderer.ValidateFoundationObject(parent);
                var position = GetPosition(stereoFlag, prefs.StandardBondLength);
                
                if (position != null)
                {
                    pt.x = position.x;
                    pt.y = position.y;
                
                    // The flag's Xyz acts as an offset from the computed upper-right anchor, not
                    // as an absolute position.
                    if (stereoFlag.Xyz != null)
                    {
                        pt.x += stereoFlag.Xyz.x;
                        pt.y += stereoFlag.Xyz.y;
                    }
                }
            }
            else
            {
                //no parent, ignore
                return null;
            }

            // Meso handling can only clear the text, never change it. Any exception in this block
            // is swallowed, and the label keeps its stereo text.
            try
            {
                // For a meso molecule the text is cleared when there is no per-fragment meso map
                // at all, or when the map marks this parent as meso.
                if (stereoFlag.Molecule.IsMesoMolecule)
                {
                    if (stereoFlag.Molecule.FragMeso != null && stereoFlag.Molecule.FragMeso.Count > 0 && parent != null)
                    {
                        if (stereoFlag.Molecule.FragMeso.ContainsKey(parent.Id) && stereoFlag.Molecule.FragMeso[parent.Id])
                        { //remove abs
                            text = string.Empty;
                        }
                    }
                    else
                    {
                        text = string.Empty;
                    }

                }
                else
                {
                    // isMesoFrag

                    if (stereoFlag.Molecule.FragMeso != null && stereoFlag.Molecule.FragMeso.Count > 0 &&
                        parent != null)
                    {
                        // In a reaction the parent's molfile is checked directly; otherwise the
                        // per-fragment meso map decides. A non-meso molecule without a meso map
                        // keeps the text.
                        if (stereoFlag.Molecule.IsReaction())
                        {
                            if (CaldaDexAPIIO.CheckForMesoMolecule(parent.MolfileString))
                            {
                                text = string.Empty;
                            }
                        }
                        else
                        {

                            if (stereoFlag.Molecule.FragMeso.ContainsKey(parent.Id) &&
                                stereoFlag.Molecule.FragMeso[parent.Id])
                            {

                                //remove abs
                                text = string.Empty;
                            }
                        }
                    }
                }
            }
            catch
            {
                
            }

            // Text emptied by the meso checks still produces a CanvasText, so a meso flag yields
            // an empty but selectable label rather than no object.
            CanvasText ct = molRenderer.GetTextwithStyleAndFamily(stereoFlag, this, pt.x, pt.y, fqsize, text, CanvasText.VerticalCenter | CanvasText.Left, color, null, fontstyle, ffamily);
                         
            ct.Selectable = true;
            ct.AddTag("stereo flag");

            ct.CanvasLayer = MoleculeRenderer.CHIRAL_LAYER;

            // With a UI attached, the hidden selection rectangle goes straight into molRenderer
            // and is not part of the returned list.
            if (AssociatedUI)
            {
                var textBBox = ct.BBox;
                GenerateBoundingBox(stereoFlag, textBBox);
            }

            return new List<CanvasObject>() {ct};
        }

        

        /// <summary>
        /// Returns the label anchor, or null. When the sequence view is on and the fragment has a
        /// sequence, it uses the first sequence-abbreviation Sgroup whose related unit has a
        /// sequence. Otherwise it uses the upper right of the fragment or of a molecule ancestor.
        /// Either way the anchor is shifted back by the offset.
        /// </summary>
        private Point3d GetPosition(StereoFlag stereoFlag, double offset)
        {
            
            var parent = (Molecule)stereoFlag.GetParent(Fragment.OTYPE);

            //Look for SEQ group indicator, sgroup
            if (prefs.ShowSequenceView && !prefs.TemporaryTurnOffSequenceView && parent != null && parent.HasSequence())
            {
                var sgroups = parent.GetChildrenOfType(Sgroup.OTYPE);

                if (sgroups != null)
                {
                    foreach (Sgroup sg in sgroups)
                    {
                        if (!sg.IsSequenceAbbreviation()) continue;

                        var s_unit = sg.RelatedSeqUnit; // sequence sgroup always has its Party = SU

                        if (s_unit == null) continue;
                            
                        var sequence = s_unit.Sequence;
                        
                        if (sequence == null) continue;
                            
                        Renderer.ValidateFoundationObject(sequence);
                        var position = GetUpperRightPos(sequence);

                        if (position != null)
                        {
                            // With offset 1.5, for example, the sequence anchor moves by -1.5 in x
                            // and -0.75 in y.
                            position.Translate(-offset, -offset/2);
                        }

                        // Returns after the first usable sequence, even when its position is null,
                        // with no fallback to the fragment corner.
                        return position;
                    }
                }
            }

            // get possible fragment, maybe in reaction
            if (parent == null)
            {
                // When there is no fragment ancestor, the last Molecule ancestor returned by
                // GetParentsOfType is used.
                var parents = (stereoFlag.GetParentsOfType(Molecule.OTYPE));

                if (parents != null)
                {
                    parent = parents[parents.Count - 1] as Molecule;
                }
            }

            

            var pos = GetUpperRightPos(parent);

            if (pos != null)
            {
                
                // Fragments get twice the shift of molecules. For example, offset 1.5 moves a
                // fragment anchor by -3 in x and -1.5 in y, but a molecule anchor by -1.5 and
                // -0.75.
                if (parent is Fragment)
                {
                    pos.Translate(-offset * 2, -offset);
                }
                else
                {
                    pos.Translate(-offset, -offset / 2);
                }
                    
            }

            return pos;
        }


        /// <summary>
        /// The anchor for a sequence is its stored position moved right by the rendered sequence
        /// width, measured with the sizes cached in PreRenderHook; y is left unchanged.
        /// </summary>
        private Point3d GetUpperRightPos(Sequence sequence)
        {
            var seqWidth = molRenderer.GetSequenceWidth(sequence, textWidth, spacing, blockSpacing, lineSpacing);
            Point3d sequencePosition = new Point3d(sequence.Xyz);
           
            sequencePosition.x += seqWidth;
            return sequencePosition;
        }

        /// <summary>
        /// Builds a corner from the largest x and the smallest y found. For a fragment it scans
        /// atoms outside contracted superatoms, plus collapsed SUP Sgroup coordinates. For a
        /// molecule it scans fragment bounding boxes. It returns null when nothing qualifies; for
        /// example, atoms at (1,2), (3,5) and (2,0) give (3,0).
        /// </summary>
        private Point3d GetUpperRightPos(Molecule parent)
        {
            if (parent == null)
            {
                return null;
            }

            Point3d upperRight = null;

            if (parent is Fragment)
            {
                var atoms = parent.GetChildrenOfType(Atom.OTYPE);

                if (atoms != null)
                {
                    foreach (Atom atom in atoms)
                    {
                        //visible only
                        if (atom.GetContractedSuperParent() != null)
                        {
                            continue; // skip leaving group atom
                        }


                        var point = atom.Xyz;

                        // The first point seeds the corner, and later points can only widen it.
                        if (upperRight == null)
                        {
                            upperRight = new Point3d(point);
                        }

                        if (upperRight.x < point.x)
                        {
                            upperRight.x = point.x;
                        }

                        if (upperRight.y > point.y)
                        {
                            upperRight.y = point.y;
                        }
                    }
                }

                var sgroups = parent.GetChildrenOfType(Sgroup.OTYPE);

                if (sgroups != null)
                {
                    foreach (Sgroup sg in sgroups)
                    {
                        // Keeps only SUP Sgroups that are contracted and are not leaving groups;
                        // their label coordinate stands in for the atoms they hide.
                        if (!("SUP".Equals(sg.Type) && !sg.ExpandedFlag && !sg.IsLeavingGroup()))
                        {
                            continue;
                        }
                        
                            var point = sg.Coordinate;

                            if (upperRight == null)
                            {
                                upperRight = new Point3d(point);
                            }

                            if (upperRight.x < point.x)
                            {
                                upperRight.x = point.x;
                            }

                            if (upperRight.y > point.y)
                            {
                                upperRight.y = point.y;
                            }

                      

                    }
                }
                

            }
            else
            {
                var fragments = parent.GetChildrenOfType(Fragment.OTYPE);

                if (fragments != null)
                {
                    foreach (Fragment fragment in fragments)
                    {
                        // top fragment, etz
                        if (fragment.GetParent(Rgroup.OTYPE) != null)
                        {
                            continue;
                        }

                        
                        //only consider foundation object now, ignoring sgroup
                        molRenderer.ValidateFoundationObject(fragment);

                        // Uses the Right and Bottom of the fragment's first canvas object.
                        // Fragments inside an Rgroup are skipped, and a fragment with no canvas
                        // object or no bbox contributes nothing.
                        var o = molRenderer.GetFirstCanvasObjectForNode(fragment);

                        if (o != null)
                        {
                            var bbox = o.BBox;

                            if (bbox != null)
                            {
                                if (upperRight == null)
                                {
                                    upperRight = new Point3d(bbox.Right, bbox.Bottom);
                                }

                                if (upperRight.x < bbox.Right)
                                {
                                    upperRight.x = bbox.Right;
                                }

                                if (upperRight.y > bbox.Bottom)
                                {
                                    upperRight.y = bbox.Bottom;
                                }
                            }
                        }
                    }
                }

               
            }


            return upperRight;

        }

        

        /// <summary>
        /// Adds an invisible, unselectable rectangle on the chiral layer, padded on every side by
        /// HighlightBorder times the average bond length; for example, a border of 0.2 with bond
        /// length 1.5 pads by 0.3. Mark style 4 differs from the style 1 used for Sgroup text.
        /// </summary>
        void GenerateBoundingBox(Node textObj, BoundingBox boundingBox)
        {
            // always for bbox, only the atom selection will use above one. 
            var spare = prefs.HighlightBorder * AverageBondLength; //angstrom
            var background = new CanvasRectangle((boundingBox.Right + spare), (boundingBox.Top + spare), (boundingBox.Left - spare), (boundingBox.Bottom - spare), Color.Empty, molRenderer.ContrastingColor);
            background.SelectMarkStyle = 4;
            background.Selectable = false;
            background.Visible = false;
            background.CanvasLayer = MoleculeRenderer.CHIRAL_LAYER;

            molRenderer.Add(background, this);
        }

        /// <summary>
        /// Maps the stereo mode to its preference label text. A molecule-level flag on a molecule
        /// with an Rgroup uses RgStereoMode instead. Any other mode returns an empty string, which
        /// GetCanvasObjects treats as nothing to draw.
        /// </summary>
        protected string GetText(StereoFlag stereoFlag)
        {
            var mode = stereoFlag.StereoMode;

            if (stereoFlag is MoleculeStereo && stereoFlag.Molecule != null && stereoFlag.Molecule.HasRgroup())
            {
                mode = stereoFlag.RgStereoMode;
            }

            switch (mode)
            {
                case StereoFlag.StereoModeEnum.Abs:
                    return prefs.AbsStereoLabelText;
                case StereoFlag.StereoModeEnum.Or:
                    return prefs.OrStereoLabelText;
                case StereoFlag.StereoModeEnum.And:
                    return prefs.AndStereoLabelText;
                case StereoFlag.StereoModeEnum.Mixed:
                    return prefs.MixedStereoLabelText;
                default:
                    return "";
            }
        }
    }
}
