/*
 * Renders the stereo group labels that a ChemText node attaches to its atoms: the absolute, AND
 * and OR labels taken from preferences, plus an optional purity line. ShouldRender decides
 * visibility and may assign a stereo group number. GetCanvasObjects applies the display-mode
 * filter in DoDisplay and passes the node to FindStereoGroupText, which builds the label strings.
 * DrawStereoGroupText then creates, colors and positions the text next to each attached atom, away
 * from its stereo bond. Placement reads the canvas objects already made for the atom, so atoms
 * must be rendered before their labels.
 */
using System;
using System.Drawing;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows.Forms;

using CALSARIX.Draw.Chemistry;
using CALSARIX.Draw.Nodes;
using CALSARIX.Draw.Rendering.Chemistry;
using CALSARIX.Draw.Utils;

namespace CALSARIX.Draw.Rendering.Chemistry
{
    [EditorBrowsable( EditorBrowsableState.Never )]
    internal class ChemTextRenderer : ObjectRenderer
    {
        /// <summary>
        /// Label height from preferences, copied again at the start of each render pass by
        /// PreRenderHook.
        /// </summary>
        private double labelHeight;

        public ChemTextRenderer() : base( ChemText.OTYPE )
        {
        }

        public override void PreRenderHook()
        {
            labelHeight = prefs.LabelHeight;
        }

        /// <summary>
        /// Tells whether this renderer should render the supplied object.
        /// Should be overridden by subclasses to add additional behavior.
        /// </summary>
        public override bool ShouldRender(Node node)
        {
            ChemText text = node as ChemText;
            if (text == null)
                return false;

            // A non-absolute stereo group without a positive number gets one here, before any
            // label text that includes the number is built.
            StereoGroup stereoGroup = (StereoGroup)text.GetParent(StereoGroup.OTYPE);
            if (stereoGroup != null)
            {
                if (stereoGroup.Type != StereoGroup.StereoGroupType.Absolute)
                {
                    if (stereoGroup.Number <= 0)
                        stereoGroup.SetNumber();
                }
            }

            // Text on an atom hidden in a contracted abbreviation is made invisible as well as
            // skipped, while the sequence-view case below only skips it and leaves Visible
            // unchanged.
            Atom atom = (Atom)text.GetChild(Atom.OTYPE);
            if (atom != null && Sgroup.ObjectInContractedAbbrev(atom, prefs.DisplaySulfurInCysSequence))
            {
                text.Visible = false;
                return false;
            }

            if (atom != null && atom.GetSequenceParent() != null && prefs.ShowSequenceView && !prefs.TemporaryTurnOffSequenceView)
            {
                return false;
            }

            // Every text that passes both checks is marked visible, which undoes an earlier
            // hiding.
            text.Visible = true;
            return true;
        }

        public override List<CanvasObject> GetCanvasObjects(Node node)
        {
            List<CanvasObject> retValue = new List<CanvasObject>();

            ChemText text = (ChemText)node;
            // Texts filtered out by the display mode return an empty list, and so do texts that
            // are not inside a stereo group.
            if (!DoDisplay(text))
                return retValue;

            StereoGroup stereoGroup = (StereoGroup)text.GetParent(StereoGroup.OTYPE);

            if (stereoGroup != null)
            {
                retValue.AddRange(FindStereoGroupText(text, stereoGroup));
            }

            return retValue;
        }

        /// <summary>
        /// Decides from DisplayChiralStereoLabels whether the label is shown and keeps
        /// chemText.Display in step, writing it only when the value changes. Off hides every label.
        /// Enhanced hides ABS labels, OR labels in an OR enantiomer and AND labels in an AND
        /// enantiomer. Classic hides ABS labels in an absolute group and AND labels in an AND
        /// enantiomer. Every other case shows the label.
        /// </summary>
        private bool DoDisplay(ChemText chemText)
        {
            //Show the No Labels
            if (prefs.DisplayChiralStereoLabels == CALSARIX.Draw.Renderer.Preferences.StereoLabelsDisplayMode.Off)
            {
                if (chemText.Display)
                    chemText.Display = false;

                return false;
            }

            //Show Rotatable (only OR & AND labels)
            if (prefs.DisplayChiralStereoLabels == CALSARIX.Draw.Renderer.Preferences.StereoLabelsDisplayMode.Enhanced)
            {
                if (chemText.IsAbsLabel() || chemText.IsOrLabelInOrEnantiomer() ||
                    chemText.IsAndLabelInAndEnantiomer())
                {
                    if (chemText.Display)
                        chemText.Display = false;

                    return false;
                }
            }

            //Hid the ABS in ABS mixture
            if (prefs.DisplayChiralStereoLabels == CALSARIX.Draw.Renderer.Preferences.StereoLabelsDisplayMode.Classic)
            {
                if (chemText.IsAbsLabelInAbsolute() || chemText.IsAndLabelInAndEnantiomer())
                {
                    if (chemText.Display)
                        chemText.Display = false;

                    return false;
                }
            }

            if (!chemText.Display)
                chemText.Display = true;

            return true;
        }

        /// <summary>
        /// Builds the label and purity strings and hands them to DrawStereoGroupText. Purity is
        /// "100%" for a pure group, the group's EXCESSDATA string for a partial one and empty
        /// otherwise; an empty purity means no second line is drawn.
        /// </summary>
        private List<CanvasObject> FindStereoGroupText(ChemText chemText, StereoGroup stereoGroup)
        {
            string chemTextNum = string.Empty;
            StereoGroup.StereoGroupType stereoGroupType = stereoGroup.Type;
            StereoGroup.StereoGroupPurity stereoGroupPurity = stereoGroup.Purity;
            string chemTextPurity = string.Empty;

            if (stereoGroupPurity == StereoGroup.StereoGroupPurity.Pure)
                chemTextPurity = "100%";
            else if (stereoGroupPurity == StereoGroup.StereoGroupPurity.Partial)
                chemTextPurity = stereoGroup.GetStringProperty(StereoGroup.EXCESSDATA);

            // AND and OR labels are the preference prefix followed by the group number, so a
            // prefix "and" with group 2 gives "and2". Absolute groups use the prefix alone, and
            // any other type leaves the label empty.
            if (stereoGroupType == StereoGroup.StereoGroupType.And)
            {
                chemTextNum = prefs.StereoAndLabel;
                int number = stereoGroup.Number;
                if (number <= 0)
                    stereoGroup.SetNumber();

                chemTextNum += number;
            }
            else if (stereoGroupType == StereoGroup.StereoGroupType.Or)
            {
                chemTextNum = prefs.StereoOrLabel;
                chemTextNum += stereoGroup.Number;
            }
            else if (stereoGroupType == StereoGroup.StereoGroupType.Absolute)
            {
                chemTextNum = prefs.StereoAbsLabel;
            }

            return DrawStereoGroupText(chemText, chemTextNum, chemTextPurity, stereoGroup);
        }

        /// <summary>
        /// For each attached atom that already has canvas objects, emits the label text, an
        /// optional purity text and a hidden selectable rectangle, then moves all of them off the
        /// atom. Atoms without canvas objects get nothing, so the label relies on the atom having
        /// been rendered first.
        /// </summary>
        private List<CanvasObject> DrawStereoGroupText(ChemText chemText, string chemTextNum, string chemTextPurity, StereoGroup stereoGroup)
        {
            List<CanvasObject> retValue = new List<CanvasObject>();

            // Get the atom to which this text is assigned and the atom's bonds
            ArrayList atoms = chemText.GetChildrenOfType(Atom.OTYPE);
            if (atoms != null)
            {
                for (int atomIndex = 0; atomIndex < atoms.Count; atomIndex++)
                {
                    Atom atom = (Atom)atoms[atomIndex];
                    if (atom != null)
                    {
                        List<CanvasObject> canvasObjects = GetCanvasObjectsForNode(atom);
                        if ((canvasObjects != null) && (canvasObjects.Count >= 1))
                        {
                            // Get the stereo bond
                            Bond stereoBond = atom.StereoBond;
                            // Placement is relative to the stereo bond, falling back to the atom's
                            // first bond. With no bond at all, the label is moved as if the bond
                            // pointed straight along +y.
                            if (stereoBond == null)
                                stereoBond = atom.GetBond(0);
                            Atom otherAtom;

                            if (stereoBond != null)
                                otherAtom = stereoBond.GetOtherAtom(atom);
                            else
                                otherAtom = null;

                            Point3d atomPoint = atom.Xyz;

                            //set the color for the stereo group labels
                            //the default color
                            Color color = molRenderer.prefs.ForeColor;
                            StereoGroup.StereoGroupType chemTextType = stereoGroup.Type;
                            // An explicit group pen color wins. Otherwise type colors apply only
                            // in the two display modes that show labels, and in any other mode the
                            // foreground color stays.
                            if (stereoGroup.PenColor != Color.Empty)
                            {
                                color = stereoGroup.PenColor;
                            }
                            else if (prefs.StereoGroupDisplay == CALSARIX.Draw.Renderer.Preferences.StereoGroupDisplayMode.LabelsAndBonds || prefs.StereoGroupDisplay == CALSARIX.Draw.Renderer.Preferences.StereoGroupDisplayMode.LabelsOnly)
                            {
                                if (chemTextType == StereoGroup.StereoGroupType.And)
                                {
                                    color = prefs.StereoAndColor;
                                    if (prefs.AutoFadeStereoLabelText)
                                    {
                                        // With auto-fade, the color is lightened once for each
                                        // group number listed before this group's number, at most
                                        // four times because fadeLimit starts at 1 and stops the
                                        // loop at 5. For example, the list 1, 2, 3 with group 3
                                        // lightens twice, and a number missing from the list
                                        // lightens once per entry, up to four.
                                        int number = stereoGroup.Number;
                                        object[] stereoGroupNumArray = StereoGroup.GetGroupNumberList(molRenderer.Molecule, StereoGroup.StereoGroupType.And);
                                        if (stereoGroupNumArray != null && stereoGroupNumArray.Length > 0)
                                        {
                                            int fadeLimit = 1;
                                            for (int i = 0; i < stereoGroupNumArray.Length; i++)
                                            {
                                                if ((int)stereoGroupNumArray[i] == number || fadeLimit >= 5)
                                                    break;

                                                color = ControlPaint.Light(color);
                                                fadeLimit++;
                                            }
                                        }
                                    }
                                }
                                else if (chemTextType == StereoGroup.StereoGroupType.Or)
                                {
                                    color = prefs.StereoOrColor;
                                    if (prefs.AutoFadeStereoLabelText)
                                    {
                                        // Same fading rule as for AND groups, counted over the OR
                                        // group numbers.
                                        int number = stereoGroup.Number;
                                        object[] stereoGroupNumArray = StereoGroup.GetGroupNumberList(molRenderer.Molecule, StereoGroup.StereoGroupType.Or);
                                        if (stereoGroupNumArray != null && stereoGroupNumArray.Length > 0)
                                        {
                                            int fadeLimit = 1;
                                            for (int i = 0; i < stereoGroupNumArray.Length; i++)
                                            {
                                                if ((int)stereoGroupNumArray[i] == number || fadeLimit >= 5)
                                                    break;

                                                color = ControlPaint.Light(color);
                                                fadeLimit++;
                                            }
                                        }
                                    }
                                }
                                else if (chemTextType == StereoGroup.StereoGroupType.Absolute)
                                {
                                    color = prefs.StereoAbsColor;
                                }
                            }

                            // Set the font and put it in a CanvasText
                            FontFamily fontFamily = prefs.ChemLabelFont.FontFamily;
                            FontStyle fontStyle = chemText.GetFontStyle(prefs.ChemLabelFont.Style);
                            int fontTenths = 0;
                            chemText.GetFontFamilyAndSize(ref fontFamily, ref fontTenths);

                            // Create the text
                            double defaultSize = molRenderer.Preferences.AtomLabelFontSize * 0.67;
                            if (chemText.Size > 0)
                                defaultSize = chemText.Size / 10.0;

                            BoundingBox boundingBox = new BoundingBox();
                            CanvasText canvasChemText = new CanvasText(atomPoint.x, atomPoint.y, (float)defaultSize, molRenderer, chemTextNum, CanvasText.Center, fontFamily, fontStyle, color);
                            // The node's coordinate starts at the atom and receives the same
                            // translations as the text below, so it ends at the label's final
                            // position.
                            chemText.Coordinate.Set(atomPoint);
                            canvasChemText.Selectable = false;
                            retValue.Add(canvasChemText);

                            BoundingBox chemTextBoundingBox = canvasChemText.BBox;
                            boundingBox.IncorporateBoundingBox(chemTextBoundingBox);

                            //part B
                            CanvasText canvasChemTextPurity = null;
                            // The purity line is drawn only when the purity string is non-empty
                            // and PurityDefinedForCenter is set. It is offset in y by 0.4 of the
                            // font size, converted with SkcWriter.POINTS_PER_ANGSTROM, and uses
                            // the label's font and color.
                            if (chemTextPurity != null && chemTextPurity.Length > 0 && prefs.PurityDefinedForCenter)
                            {
                                canvasChemTextPurity = new CanvasText(atomPoint.x, atomPoint.y + (defaultSize * 0.4 * Draw.Chemistry.IO.SkcWriter.POINTS_PER_ANGSTROM), (float)defaultSize, molRenderer, chemTextPurity, CanvasText.Center, fontFamily, fontStyle, color);
                                canvasChemTextPurity.Selectable = false;
                                retValue.Add(canvasChemTextPurity);
                                BoundingBox chemTextPurityBoundingBox = canvasChemTextPurity.BBox;
                                boundingBox.IncorporateBoundingBox(chemTextPurityBoundingBox);
                            }

                            // The highlight rectangle pads the combined text box on every side by
                            // half of HighlightBorder times the average bond length. It is hidden
                            // but selectable and lives on the chem-text layer.
                            double borderRad = (prefs.HighlightBorder * AverageBondLength) / 2.0;
                            CanvasRectangle outerRectangle = new CanvasRectangle(boundingBox.Right + borderRad, boundingBox.Top + borderRad, boundingBox.Left - borderRad, boundingBox.Bottom - borderRad, Color.Empty, molRenderer.ContrastingColor);
                            outerRectangle.SelectMarkStyle = 1;
                            outerRectangle.Selectable = true;
                            outerRectangle.Visible = false;
                            outerRectangle.CanvasLayer = MoleculeRenderer.CHEMTEXT_LAYER;
                            retValue.Add(outerRectangle);

                            //part C
                            BoundingBox rectangleForText = outerRectangle.BBox;

                            // The distance to move is the half-diagonal of the label rectangle
                            // plus the half-diagonal of the atom's first canvas object, each box
                            // first shrunk by the full border on both axes. This pushes the label
                            // away from the atom by roughly their combined half-diagonals.
                            double border = prefs.HighlightBorder * AverageBondLength;
                            double outerRectHeight = rectangleForText.Top - rectangleForText.Bottom - (border * 2);
                            double outerRectWidth = rectangleForText.Right - rectangleForText.Left - (border * 2);
                            double strLabelHeight = chemTextBoundingBox.Top - chemTextBoundingBox.Bottom - (border * 2);

                            double strLabelHypo = Math.Sqrt((outerRectHeight / 2.0) * (outerRectHeight / 2.0) + (outerRectWidth / 2.0) * (outerRectWidth / 2.0));

                            // This box belongs to the atom's first canvas object, which exists
                            // because the atom passed the count check above.
                            BoundingBox attAtomBoundingBox = molRenderer.GetFirstCanvasObjectForNode(atom).BBox;

                            double atomRectHeight = attAtomBoundingBox.Top - attAtomBoundingBox.Bottom - (border * 2);
                            double atomRectWidth = attAtomBoundingBox.Right - attAtomBoundingBox.Left - (border * 2);

                            double atomRectLabelHypo = Math.Sqrt((atomRectHeight / 2.0) * (atomRectHeight / 2.0) + (atomRectWidth / 2.0) * (atomRectWidth / 2.0));

                            double hypo = strLabelHypo + atomRectLabelHypo;

                            Point3d bondLine;
                            if (otherAtom != null)
                                bondLine = otherAtom.Xyz;
                            else
                                bondLine = new Point3d(atomPoint.x, atomPoint.y + 5);

                            // directionAxis points along +y from the atom and referenceAxis lies
                            // one unit along z from it; Angle gives degrees, as the conversion
                            // below shows, between the bond direction and +y.
                            Point3d directionAxis = new Point3d(atomPoint.x, atomPoint.y + 5);
                            Point3d referenceAxis = new Point3d(atomPoint.x, atomPoint.y, 1);
                            double angle = atomPoint.Angle(bondLine, directionAxis, referenceAxis);

                            // The label is moved by minus the sine part in x and minus the cosine
                            // part in y. With an angle of 0, opposite is 0 and the label moves by
                            // -(hypo + rectangle height / 3) in y; with 180 the cosine is negative
                            // and the move in y is positive.
                            double oppositeLine = hypo * Math.Sin(DrawUtil.DegreesToRadians(angle));
                            // Adjacent is hypo*sin/tan = hypo*cos(angle); taken as the cosine, since the
                            // division by tan is 0/0 (NaN, no bounding box) for a bond along the reference axis.
                            double adjacentLine = hypo * Math.Cos(DrawUtil.DegreesToRadians(angle));

                            // The extra third pushes further in the direction already taken. A
                            // positive adjacent adds a third of the rectangle height; a negative
                            // one subtracts a third of the main label height when a purity line
                            // exists, and a third of the rectangle height otherwise.
                            adjacentLine += adjacentLine > 0 ? outerRectHeight / 3.0 : canvasChemTextPurity != null ? -strLabelHeight / 3.0 : -outerRectHeight / 3.0;

                            if (canvasChemText != null)
                            {
                                canvasChemText.Translate(-oppositeLine, -adjacentLine);
                                chemText.Coordinate.Translate(-oppositeLine, -adjacentLine);
                                outerRectangle.Translate(-oppositeLine, -adjacentLine);

                                // The node's XYZ property is an offset added after the automatic
                                // placement. A missing one is stored as (0, 0), so later renders
                                // find it.
                                Point3d point = (Point3d)chemText.GetProperty(ChemGraphicsObject.XYZ);
                                if (point == null)
                                {
                                    point = new Point3d(0.0, 0.0);
                                    chemText.SetProperty(ChemGraphicsObject.XYZ, point);
                                }

                                canvasChemText.Translate(point.x, point.y);
                                chemText.Coordinate.Translate(point.x, point.y);
                                outerRectangle.Translate(point.x, point.y);

                                // The purity line gets the same two moves, so it keeps its place
                                // relative to the label.
                                if (canvasChemTextPurity != null)
                                {
                                    canvasChemTextPurity.Translate(-oppositeLine, -adjacentLine);
                                    canvasChemTextPurity.Translate(point.x, point.y);
                                }

                                // The final highlight box size is written back to the node.
                                chemText.BoxWidth = outerRectangle.BBox.Width;
                                chemText.BoxHeight = outerRectangle.BBox.Height;
                            }
                        }
                    }
                }
            }

            return retValue;
        }
    }
}
