/*
 * Captures formatting from the selected chemistry, or from the whole drawing when nothing chemical
 * is selected, into a FormatPainterSettings object and arms the editor to apply it.
 * ActionPerformed records the average bond length and fore colour, then CopyPenSettings and
 * CopyAtomSettings fill pen and atom fields through the same settings reference before it is
 * stored on the editor. Bond pen values fall back to defaults wherever bonds disagree, while atom
 * values come from the atoms read last. Once the settings are stored, HasAnyFormatsToApply is set
 * and the hand cursor is put on the editor, its drawing panel, its canvas and the current cursor.
 */
using System;
using System.ComponentModel;
using System.Windows.Forms;
using System.Drawing;
using CALSARIX.Draw.Chemistry;
using CALSARIX.Draw.Nodes;

namespace CALSARIX.Draw.Modules.Editor.Actions
{
    [EditorBrowsable(EditorBrowsableState.Never)]
    public class FormatPainterAction : EditorAction
    {
        public FormatPainterAction(GenericEditorModule editor, Widget w)
            : base(editor, w)
        {
        }

        public override void ActionPerformed(object sender, EventArgs action)
        {
            // A missing or empty drawing captures nothing, and the editor's earlier format
            // settings and cursor stay as they are.
            if (Editor.Molecule != null && !Editor.Molecule.IsEmpty())
            {
                Molecule mol = Editor.ChemistrySelected()
                    ? Editor.GetSelectionAsMolecule(Editor.Selection)
                    : Editor.Molecule;

                // A null molecule here also leaves the editor's current settings and cursor
                // untouched.
                if (mol != null)
                {
                    var settingsFormattingData = new FormatPainterSettings();

                    settingsFormattingData.AverageBondLength = mol.AverageBondLength;
                    settingsFormattingData.ForeColor = mol.ForeColor;
                    CopyPenSettings(mol, ref settingsFormattingData);
                    CopyAtomSettings(mol, ref settingsFormattingData);
                    Editor.FormatSettings = settingsFormattingData;
                    Editor.HasAnyFormatsToApply = true;
                    Editor.Cursor = Cursors.Hand;
                    Editor.DrawingPanel.Cursor = Cursors.Hand;
                    Editor.DrawingPanel.RendererCanvas.Cursor = Cursors.Hand;
                    System.Windows.Forms.Cursor.Current = Cursors.Hand;
                }
            }
        }

        /// <summary>
        /// Defaults (black, solid, width 0, points) are written first, so a molecule with no bonds
        /// still gets them. The first bond seeds all four fields, and each later bond resets a
        /// field to its default as soon as its value differs. Once reset, a field stays at its
        /// default, so it keeps a bond value only if every bond shares it. Example: widths 1, 1, 2
        /// give 1 after two bonds and 0 after the third.
        /// </summary>
        void CopyPenSettings(Molecule mol, ref FormatPainterSettings formats)
        {
            formats.PenColor = Color.Black;
            formats.PenStyle = System.Drawing.Drawing2D.DashStyle.Solid;
            formats.PenWidth = 0;
            formats.PenWidthUnit = ChemGraphicsObject.PenWidthUnits.Points;

            int nodeCounter = 0;
            // A null bond list skips the loop and keeps the defaults set above.
            if (mol.GetChildrenOfType(NodeProperty.OBJECTTYPE_BOND) != null)
            {
                foreach (ChemGraphicsObject bond in mol.GetChildrenOfType(NodeProperty.OBJECTTYPE_BOND))

                {
                    if (nodeCounter == 0)
                    {
                        formats.PenWidth = bond.PenWidth;
                        formats.PenColor = bond.PenColor;
                        formats.PenStyle = bond.PenStyle;
                        formats.PenWidthUnit = bond.PenWidthUnit;
                    }
                    else
                    {
                        if (formats.PenWidth != bond.PenWidth)
                        {
                            formats.PenWidth = 0;
                        }

                        if (formats.PenColor != bond.PenColor)
                        {
                            formats.PenColor = Color.Black;
                        }

                        if (formats.PenStyle != bond.PenStyle)
                        {
                            formats.PenStyle = System.Drawing.Drawing2D.DashStyle.Solid;
                        }

                        if (formats.PenWidthUnit != bond.PenWidthUnit)
                        {
                            formats.PenWidthUnit = ChemGraphicsObject.PenWidthUnits.Points;
                        }
                    }

                    nodeCounter++;
                }
            }
        }

        /// <summary>
        /// The carbon-explicit flag is read only from atoms named C, so it reflects the last
        /// carbon. The other four fields come from the last Atom of any element, and entries that
        /// are not Atom are skipped. With no atoms, these fields keep whatever a new settings
        /// object starts with.
        /// </summary>
        void CopyAtomSettings(Molecule mol, ref FormatPainterSettings formats)
        {
            // Reads atoms from mol, which is the selection or the whole drawing; if several
            // atoms are present the last one wins.
            if (mol.GetChildrenOfType(NodeProperty.OBJECTTYPE_ATOM) != null)
            foreach (object obj in mol.GetChildrenOfType(NodeProperty.OBJECTTYPE_ATOM))
            {
                ChemGraphicsObject chemObj = obj as ChemGraphicsObject;
                if (chemObj is Atom)
                {
                    if ((chemObj as Atom).Name == "C")
                    {
                        formats.AtomCarbonExplicit = (chemObj as Atom).Cexplicit;
                    }
                    formats.AtomDisplayHydrogens = (chemObj as Atom).DisplayHydrogens;
                    formats.AtomHPosition = (chemObj as Atom).HPosition;
                    formats.AtomSize = (chemObj as Atom).Size;
                    formats.AtomPenColor = (chemObj as Atom).PenColor;
                }
            }
        }
    }
}
