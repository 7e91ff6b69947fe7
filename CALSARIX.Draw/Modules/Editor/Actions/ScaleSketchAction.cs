/*
 * Scales a drawing from a dialog where the user gives either a percentage or a target bond length
 * in the unit of the standard bond length. ActionPerformed reads the dialog and picks the
 * fragments to scale: the selected ones, or else every fragment of the molecule. It passes each
 * outermost one to ScaleSketch around the lower-left corner of the main bounding box, then scales
 * the non-structure objects by the average of the fragment factors. All of these changes sit
 * inside one undo block. ScalePreferences and ScalePreferencesWithoutSave are static helpers that
 * scale display preferences without needing an action instance.
 */
namespace CALSARIX.Draw.Modules.Editor.Actions
{
    using CALSARIX.Draw.Chemistry;
    using CALSARIX.Draw.Interfaces;
    using CALSARIX.Draw.Modules.Editor;
    using CALSARIX.Draw.Modules.Editor.Dialogs;
    using CALSARIX.Draw.Nodes;
    using CALSARIX.Draw.Renderer;
    using CALSARIX.Draw.Renderer.Preferences;
    using CALSARIX.Draw.Renderer.Preferences.TypeEditors;
    using CALSARIX.Draw.Rendering;
    using CALSARIX.Draw.Utils;
    using System;
    using System.Collections;
    using System.Drawing;
    using System.Drawing.Drawing2D;
    using System.Windows.Forms;

    public class ScaleSketchAction : EditorAction, IMenuPopupListener
    {
        public ScaleSketchAction(GenericEditorModule editor, Widget w) : base(editor, w)
        {

        }

        ToolStripMenuItem _MenuItem;

        /// <summary>
        /// Writes a scaled standard bond length back to prefs, truncated rather than rounded to two
        /// decimals: 1.0 cm at factor 1.237 gives 123.7, cut to 123, so 1.23 cm. The label font is
        /// scaled only when scale_atoms is set and the current size is at least 1. The new font is
        /// kept only if its point size rounds to 1 or more.
        /// </summary>
        static public void ScalePreferences(DisplayPreferences prefs, double scale_factor, bool scale_atoms)
        {
            NumberUnit NewUnit = new NumberUnit();
            prefs.StandardBondLengthWithUnit.CopyTo(NewUnit);
            NewUnit.Number *= scale_factor;
            NewUnit.Number = ((int)(NewUnit.Number * 100)) / 100.0D;
            prefs.SetStandardBondLengthWithUnit(NewUnit);
            if (scale_atoms && ((int)prefs.ChemLabelFont.Size) > 0)
            {

                System.Drawing.Font newFont = new System.Drawing.Font(prefs.ChemLabelFont.FontFamily, (float)(prefs.ChemLabelFont.Size * scale_factor * 100) / 100, prefs.ChemLabelFont.Style);
                if (Math.Round(newFont.SizeInPoints) >= 1)
                {
                    prefs.ChemLabelFont = newFont;
                }
            }
        }

        /// <summary>
        /// Under the same conditions as ScalePreferences, changes prefs only through ChemLabelFont;
        /// no bond-length setter is called on prefs here.
        /// </summary>
        static public void ScalePreferencesWithoutSave(DisplayPreferences prefs, double scale_factor, bool scale_atoms)
        {
            NumberUnit NewUnit = new NumberUnit();
            prefs.StandardBondLengthWithUnit.CopyTo(NewUnit);
            NewUnit.Number *= scale_factor;
            NewUnit.Number = ((int)(NewUnit.Number * 100)) / 100.0D;
            if (scale_atoms && ((int)prefs.ChemLabelFont.Size) > 0)
            {

                System.Drawing.Font newFont = new System.Drawing.Font(prefs.ChemLabelFont.FontFamily, (float)(prefs.ChemLabelFont.Size * scale_factor * 100) / 100, prefs.ChemLabelFont.Style);
                if (Math.Round(newFont.SizeInPoints) >= 1)
                {
                    prefs.ChemLabelFont = newFont;
                }
            }
        }

        /// <summary>
        /// Resizes the molecule about (origin_x, origin_y) with one factor on both axes, then
        /// resizes labels when scale_atoms is set. A Fragment supplies its AtomsAll list, and any
        /// other molecule supplies its Atom children. A size of 0 marks a default-sized label,
        /// which gets an explicit size only when scale_default_labels is set: AtomLabelFontSize ×
        /// 10 × factor, so 10 at factor 1.5 gives 150. Explicit sizes are multiplied, so 120 at 0.5
        /// gives 60, and every new size is at least 1.
        /// </summary>
        static public void ScaleSketch(Molecule molecule, DisplayPreferences prefs, double origin_x, double origin_y, double scale_factor, bool scale_atoms, bool scale_default_labels)
        {
            molecule.Resize(origin_x, origin_y, scale_factor, scale_factor);

            if (scale_atoms)
            {
                ArrayList Atoms;
                if (molecule as Fragment != null)
                {
                    Atoms = (molecule as Fragment).AtomsAll;
                }
                else
                {
                    Atoms = molecule.GetChildrenOfType(Atom.OTYPE);
                }
                if (Atoms != null)
                {
                    foreach (Atom atom in Atoms)
                    {
                        if (atom.Size == 0)
                        {
                            if (scale_default_labels)
                            {
                                atom.Size = Math.Max(1, (int)((prefs.AtomLabelFontSize * 10) * scale_factor));
                            }
                        }
                        else
                        {
                            atom.Size = Math.Max(1, (int)(atom.Size * scale_factor));
                        }
                    }
                }


                // Sgroups are changed only while their size is still the default 0 and
                // scale_default_labels is set; explicit Sgroup sizes stay as they are.
                ArrayList Sgroups = molecule.GetChildrenOfType(Sgroup.OTYPE);
                if (Sgroups != null)
                {
                    foreach (Sgroup sg in Sgroups)
                    {
                        if (sg.Size == 0 && scale_default_labels)
                        {
                            sg.Size = Math.Max(1, (int)((prefs.AtomLabelFontSize * 10) * scale_factor));
                        }
                    }
                }
            }

        }

        /// <summary>
        /// Opens the dialog in percent mode at 100 %, with the bond-length box ranged by the unit
        /// of the current standard bond length, and applies the chosen scale only on OK.
        /// </summary>
        public override void ActionPerformed(object sender, EventArgs action)
        {
            ScaleSketchDialog dlg = new ScaleSketchDialog();
            dlg.radioButton8.Checked = true;
            dlg.numericUpDown1.Enabled = true;
            dlg.numericUpDown1.Select(0, 100);
            dlg.numericUpDownEx1.Enabled = false;
            DisplayPreferences prefs = Editor.Renderer.Preferences;
            NumberUnit old_unit = prefs.StandardBondLengthWithUnit;
            double old_scale;
            string suffix;
            // Limits are set per unit. The inch minimum 1/127 in and the cm minimum 0.02 cm are
            // the same length, and both maxima equal 25 cm.
            if (old_unit.Unit == Units.Inch)
            {
                old_scale = old_unit.NumberInInch;
                suffix = "in";
                // decimal(1, 0, 0, false, 1) is 1 with one decimal place, an increment of 0.1.
                dlg.numericUpDownEx1.Increment = new decimal(1, 0, 0, false, 1);
                dlg.numericUpDownEx1.Minimum = Convert.ToDecimal(1.0 / 127.0);
                dlg.numericUpDownEx1.Maximum = Convert.ToDecimal(25.0 / 2.54);
            }
            else if (old_unit.Unit == Units.Point)
            {
                old_scale = old_unit.NumberInPoint;
                suffix = "pt";
                dlg.numericUpDownEx1.Increment = 1;
                dlg.numericUpDownEx1.Minimum = Convert.ToDecimal(Math.Max(1, 0));
                dlg.numericUpDownEx1.Maximum = Convert.ToDecimal(708);
            }
            else
            {
                old_scale = old_unit.NumberInCm;
                suffix = "cm";
                dlg.numericUpDownEx1.Increment = new decimal(1, 0, 0, false, 1);
                dlg.numericUpDownEx1.Minimum = Convert.ToDecimal(0.02);
                dlg.numericUpDownEx1.Maximum = Convert.ToDecimal(25.0);
            }
            dlg.numericUpDown1.SetValue(100);
            dlg.numericUpDown1.suffix = " %";
            dlg.numericUpDown1.ForceUpdateEditText();
            dlg.numericUpDownEx1.SetValue(Convert.ToDecimal(old_scale));
            dlg.numericUpDownEx1.suffix = " " + suffix;
            dlg.numericUpDownEx1.ForceUpdateEditText();

            if (dlg.ShowDialog() == DialogResult.OK)
            {

                #region Collect the selected fragments and count the selected atoms
                ArrayList listFragments = null;
                int atomCnt = 0;
                ArrayList selobj = Editor.Selection;
                if (selobj != null)
                {
                    foreach (Node selectedobj in selobj)
                    {
                        if (selectedobj as Fragment != null)
                        {
                            if (listFragments == null)
                            {
                                listFragments = new ArrayList();
                            }
                            listFragments.Add(selectedobj);
                        }
                        else if (selectedobj is Atom)
                        {
                            atomCnt++;
                        }
                    }
                }
                #endregion

                // scale_same is the uniform factor for the whole drawing. In percent mode 150
                // gives 1.5; in bond mode it is target over current length, so 0.6 over 0.5 cm
                // gives 1.2. stdLength stays 0 in percent mode.
                double stdLength = 0;
                double scale_x = 1;
                double scale_same = 1;
                if (dlg.PercentBaseScale)
                {
                    scale_x = Convert.ToDouble(dlg.numericUpDown1.Value) / 100.0D;
                    scale_same = scale_x;
                }
                else if (dlg.BondBaseScale)
                {
                    stdLength = Convert.ToDouble(dlg.numericUpDownEx1.Value);
                    scale_same = stdLength / old_unit.Number;
                }
                bool scale_atoms = dlg.checkBox1.Checked;
                bool zoomSelected = true;
                // Opened before AfterResize, so the labels it resizes on "No" are undone with the scale.
                Editor.BeginUndoBlock("scale sketch");
                // When fragments are selected but fewer atoms than the molecule holds, AfterResize
                // is skipped and zoomSelected becomes false. That false value later makes
                // ScaleSketch give default-sized labels an explicit size.
                if ((null != listFragments) && (atomCnt < Editor.Molecule.AtomCount))
                {
                    zoomSelected = false;
                }
                else
                {
                    zoomSelected = Editor.AfterResize(scale_same, scale_same, scale_atoms);	// width, height, zoomAtoms
                    // On "No" AfterResize has resized the labels already; ScaleSketch must not resize them again.
                    scale_atoms &= zoomSelected;
                }

                // With no fragment selected, every fragment of the molecule is scaled except those
                // that have no atoms and sit under a reaction arrow.
                if (listFragments == null)
                {
                    listFragments = Editor.Molecule.GetChildrenOfType(Fragment.OTYPE);

                    #region remove fragment which has no atom from the list for scale sketch
                    if (listFragments != null)
                    {

                        for (int i = (listFragments.Count - 1); i >= 0; i--)
                        {
                            if (i < listFragments.Count)
                            {
                                Node fragObject = listFragments[i] as Node;
                                ReactionArrow reactArrow = fragObject.GetParent(ReactionArrow.OTYPE) as ReactionArrow;

                                if (reactArrow != null && ((Fragment)fragObject).AtomCount <= 0)
                                {
                                    listFragments.Remove(fragObject);
                                }
                            }
                        }
                    }
                    #endregion
                }

                // All fragments scale around this single point, the box's left and bottom, so the
                // gaps between them scale too.
                BoundingBox box = Editor.Renderer.MainMoleculeBoundingBox;
                double bbox_x = box.Left;
                double bbox_y = box.Bottom;

                try
                {
                    if (listFragments != null)
                    {
                        double sum_scale = 0;
                        int scaled_count = 0;

                        foreach (Fragment frag in listFragments)
                        {
                            // A fragment whose parent fragment is also listed is skipped, so only
                            // the outermost listed fragments reach ScaleSketch.
                            Node fragParent = frag.GetParent(Fragment.OTYPE);
                            if ((fragParent == null) || (!listFragments.Contains(fragParent)))
                            {
                                // In bond mode each fragment gets its own factor, so that its most
                                // common bond length becomes the target. ModeBondLength 300 means
                                // 30 pt, about 1.058 cm, and a 1.0 cm target then gives about
                                // 0.945. A fragment without bonds keeps the factor left by the
                                // previous fragment, or 1 for the first.
                                if (dlg.BondBaseScale && frag.BondCountAll > 0)
                                {
                                    NumberUnit fragAvgBondLength = new NumberUnit((double)frag.ModeBondLength / 10.0, Units.Point);
                                    fragAvgBondLength.ConvertUnit(old_unit.Unit);
                                    scale_x = stdLength / fragAvgBondLength.Number;
                                }
                                sum_scale += scale_x;
                                scaled_count++;
                                ScaleSketch(frag, prefs, bbox_x, bbox_y, scale_x, scale_atoms, !zoomSelected);
                            }
                        }
                        // Divides by the fragments actually scaled; skipped nested ones are not
                        // counted.
                        sum_scale /= scaled_count;
                        // If no fragment was scaled, 0/0 yields NaN, which fails this test, so
                        // scale_x keeps its earlier value.
                        if (sum_scale > 0)
                        {
                            scale_x = sum_scale;
                        }
                    }

                    // avoid rounding error.
                    if (dlg.BondBaseScale && scale_x == 1.0)
                    {
                        scale_x = scale_same;
                    }

                    // Non-structure objects are scaled by the averaged factor about the same
                    // origin; the last argument is true only when nothing is selected.
                    Editor.Molecule.ResizNonStructureObjact(bbox_x, bbox_y, scale_x, scale_x, selobj == null || selobj.Count == 0);
                }
                finally
                {
                    // Runs even if scaling throws, so the undo block opened before AfterResize is
                    // always closed.
                    Editor.EndUndoBlock();
                }
                Editor.Renderer.Refresh();
            }
        }

        public ToolStripMenuItem MenuItem
        {
            get
            {
                return _MenuItem;
            }
            set
            {
                _MenuItem = value;
            }
        }

        /// <summary>
        /// Enabled whenever the editor has tabs, whether or not anything is selected.
        /// </summary>
        public void MenuPopup(object sender, EventArgs e)
        {
            MenuItem.Enabled = Editor.HasTabs;
        }
    }
}
