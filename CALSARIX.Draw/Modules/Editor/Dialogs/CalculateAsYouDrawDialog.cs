/*
 * Keeps a tool window of molecule values (PSA, ALogP, stereo centre count, hydrogen donor and
 * acceptor counts, formula weight, exact mass and formula) in step with the editor's molecule. The
 * values are recalculated through CaldaDexAPIIO whenever UndoManager_StateChanged or UpdateFields
 * runs while the window is visible. The constructor restores the tick states from a user key. The
 * Paste handler writes those states back and builds one RTF text from the ticked values, which it
 * wraps in a new molecule and hands to the hover tool for placement. The text boxes and the
 * formula box's Tag are the state shared between refresh and paste, so a paste copies the values
 * from the last visible refresh.
 */
using System;
using System.Collections;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using CALSARIX.Draw.Modules.Editor.Actions.Calcs;
using CALSARIX.Draw.Nodes;
using CALSARIX.Draw.Undo;
using CALSARIX.Draw.Utils;
using CALSARIX.Draw.Chemistry;
using CALSARIX.Draw.Chemistry.IO;
using CALSARIX.Draw.Modules.Editor.Tools;
using CALSARIX.Draw.Rendering;

namespace CALSARIX.Draw.Modules.Editor.Dialogs
{
    /// <summary>
    /// Floating panel that recomputes molecule values whenever the undo state changes and pastes
    /// the ticked ones onto the drawing as one text object. Which boxes are ticked is saved under a
    /// user key.
    /// </summary>
    public class CalculateAsYouDrawDialog : Form
    {
        /// <summary>
        /// Supplies the molecule that is measured, the renderer whose font and coordinates the
        /// paste uses, and the focus target on Hide. It is set at the end of the constructor and
        /// read by all three event handlers.
        /// </summary>
        internal EditorModule Editor;

        #region Script constants

        /// <summary>
        /// Script text that declares, inside a CalculateAsYouDraw namespace, four finders and four
        /// counters. The finders select atoms by configuration: any value not equal to
        /// A_CONFIG_NONE, S, R or potential. Each counter returns the Count of its finder's result.
        /// </summary>
        public const string Stereo = "namespace CalculateAsYouDraw { " +
            "public function StereoCenters(mol) {\n" +
            "   return mol.Find(A_CONFIG, A_CONFIG_NONE, NE);\n" +
            "}\n" +
            "\n" +
            "public function SCenters(mol) {\n" +
            "   return mol.Find(A_CONFIG, A_CONFIG_S);\n" +
            "}\n" +
            "\n" +
            "public function RCenters(mol) {\n" +
            "   return mol.Find(A_CONFIG, A_CONFIG_R);\n" +
            "}\n" +
            "\n" +
            "public function PCenters(mol) {\n" +
            "   return mol.Find(A_CONFIG, A_CONFIG_POTENTIAL);\n" +
            "}\n" +
            "\n" +
            "public function StereoCenterCount(mol) {\n" +
            "   return StereoCenters(mol).Count();\n" +
            "}\n" +
            "\n" +
            "public function SCenterCount(mol) {\n" +
            "   return SCenters(mol).Count();\n" +
            "}\n" +
            "\n" +
            "public function RCenterCount(mol) {\n" +
            "   return RCenters(mol).Count();\n" +
            "}\n" +
            "\n" +
            "public function PCenterCount(mol) {\n" +
            "   return PCenters(mol).Count();\n" +
            "}\n" +
            " } ";
        #endregion

        /// <summary>
        /// Designer container that Dispose releases when it is not null.
        /// </summary>
        private System.ComponentModel.IContainer components;
        /// <summary>
        /// Captioned "&amp;Paste" and wired to button1_Click.
        /// </summary>
        private Button button1;
        /// <summary>
        /// Captioned "&amp;Hide"; its handler hides the window instead of closing it.
        /// </summary>
        private Button OKButton;
        private Label label1;
        private Label label2;
        private Label label3;
        private Label label4;
        private Label label5;
        /// <summary>
        /// These read-only boxes hold the displayed values, and a paste copies their current text
        /// rather than calculating again.
        /// </summary>
        private TextBox textBoxPSA;
        private TextBox textBoxALogP;
        private TextBox textBoxStereoCenterCount;
        private TextBox textBoxHDonorCnt;
        private TextBox textBoxHAcceptorCnt;
        /// <summary>
        /// The designer starts every tick box checked, so a box stays ticked unless the saved key
        /// says otherwise.
        /// </summary>
        private CheckBox checkBoxPSA;
        private CheckBox checkBoxALogP;
        private CheckBox checkBoxStereoCenterCnt;
        private CheckBox checkBoxHDonorCnt;
        private CheckBox checkBoxHAcceptorCnt;
        private Label label6;
        private Label label7;
        /// <summary>
        /// Shows the formula as cooked RTF in the panel's font, while its Tag keeps the uncooked
        /// RTF for pasting.
        /// </summary>
        private RichTextBox richTextBoxFormula;
        private TextBox textBoxFormulaWeight;
        private CheckBox checkBoxFormulaWeight;
        private CheckBox checkBoxFormula;
        private CheckBox checkBoxExactMass;
        private TextBox textBoxExactMass;
        private Label label8;

        /// <summary>
        /// The controls are built before the saved key is read, so the restored states land on
        /// boxes that already exist. Nothing is calculated here, and the fields stay empty until
        /// the first visible update.
        /// </summary>
        public CalculateAsYouDrawDialog(EditorModule editor)
        {
            //
            // Required for Windows Form Designer support
            //
            InitializeComponent();
            // The saved value looks like "PSA:True;ALogP:False;...", as written by button1_Click.
            // Boxes with no entry keep their designer default, which is checked.
            string userKey = DrawUtil.GetUserKey("Persistency.CalculateAsYouDraw.Paste");
            // A null or empty key leaves every box at its designer default.
            if (userKey != null && userKey.Length > 0)
            {
                // For example, "PSA:False;ALogP:True" splits into "PSA:False" and "ALogP:True",
                // which untick PSA and keep ALogP ticked.
                string[] userKeyItems = userKey.Split(';');
                if (userKeyItems != null && userKeyItems.Length > 0)
                {
                    foreach (string userKeyItem in userKeyItems)
                    {
                        // Entries that do not split into exactly a name and a value are skipped.
                        // Unknown names fall through the switch without effect.
                        string[] parts = userKeyItem.Split(':');
                        // An entry such as "PSA:True:x" splits into three parts and is ignored, as
                        // is a trailing empty entry.
                        if (parts.Length == 2)
                        {
                            // The value must parse as a Boolean ("True" or "False",
                            // case-insensitive), or Convert.ToBoolean throws here inside the
                            // constructor.
                            bool isChecked = Convert.ToBoolean(parts[1]);
                            // These names are the saved keys, not the pasted captions. "H Donor
                            // Count" is stored, but "Hydrogen Donor Count" is pasted, so the two
                            // must change together with button1_Click.
                            switch (parts[0])
                            {
                                case "PSA":
                                    checkBoxPSA.Checked = isChecked;
                                    break;

                                case "ALogP":
                                    checkBoxALogP.Checked = isChecked;
                                    break;

                                case "Stereo Center Count":
                                    checkBoxStereoCenterCnt.Checked = isChecked;
                                    break;

                                case "H Donor Count":
                                    checkBoxHDonorCnt.Checked = isChecked;
                                    break;

                                case "H Acceptor Count":
                                    checkBoxHAcceptorCnt.Checked = isChecked;
                                    break;

                                case "Formula":
                                    checkBoxFormula.Checked = isChecked;
                                    break;

                                case "Weight":
                                    checkBoxFormulaWeight.Checked = isChecked;
                                    break;

                                case "ExactMass":
                                    checkBoxExactMass.Checked = isChecked;
                                    break;
                            }
                        }
                    }
                }
            }
            this.Editor = editor;
        }

        /// <summary>
        /// Runs the same refresh as an undo state change, so it also does nothing while the window
        /// is hidden.
        /// </summary>
        public void UpdateFields()
        {
            UndoManager_StateChanged(null, null);
        }

        /// <summary>
        /// Neither sender nor e is read, which is why UpdateFields can pass null for both.
        /// </summary>
        internal void UndoManager_StateChanged(object sender, StateChangedEventArgs e)
        {
            // While hidden, nothing is recalculated and every field keeps the value from the last
            // visible update.
            if (Visible == false)
            {
                return;
            }
            // A null molecule or one with no atoms clears every field instead of leaving the
            // previous molecule's values on show.
            if (Editor.Molecule != null && Editor.Molecule.AtomCount > 0)
            {
                // The same variable receives each API result in turn, so every value must be
                // copied into its box before the next call overwrites it.
                string result;

                // Without the clone below, modifiedMol is the very object held by Editor.Molecule,
                // and every API call reads it directly.
                Molecule modifiedMol = Editor.Molecule;
                // Only a molecule that has both an abbreviation to convert and a sequence is
                // cloned. The sequence IDs are then cleared on the clone, not on Editor.Molecule
                // itself.
                if (modifiedMol.HasAbbreviationToConvert() && modifiedMol.HasSequence())    // converting HELM notations to display molecules needs a convertabbrev before values can be calculated.
                {
                    modifiedMol = (Molecule)modifiedMol.Clone();
                    // A null list is tolerated and leaves the clone's groups untouched.
                    ArrayList sgroups = modifiedMol.GetChildrenOfType(Sgroup.OTYPE);
                    if (sgroups != null)
                    {
                        foreach (Sgroup thisGroup in sgroups)
                        {
                            // The test only skips writes that would change nothing; either way
                            // every group ends with a SequenceID of 0.
                            if (thisGroup.SequenceID != 0)
                            {
                                thisGroup.SequenceID = 0;   // repairs sequenceIDs for Monomer/CHEM elements so data collection is correct
                            }
                        }
                    }
                }

                // Each value follows the same three steps: the API writes a string, LocalizeNumber
                // adapts it, and the box shows it. The return values of these calls are not read.
                CaldaDexAPIIO.GetPolarSurfaceArea(modifiedMol, out result);
                result = MolValuesAction.LocalizeNumber(result);
                textBoxPSA.Text = result;

                CaldaDexAPIIO.GetAlogP(modifiedMol, out result);
                result = MolValuesAction.LocalizeNumber(result);
                textBoxALogP.Text = result;

                CaldaDexAPIIO.GetNumDonors(modifiedMol, out result);
                result = MolValuesAction.LocalizeNumber(result);
                textBoxHDonorCnt.Text = result;

                CaldaDexAPIIO.GetNumAcceptors(modifiedMol, out result);
                result = MolValuesAction.LocalizeNumber(result);
                textBoxHAcceptorCnt.Text = result;

                int stereoCount = 0;
                CaldaDexAPIIO.GetStereoCount(modifiedMol, out stereoCount);
                // The stereo count comes back as an int, so it is turned into a string to go
                // through the same localization as the other values.
                result = MolValuesAction.LocalizeNumber(stereoCount.ToString());
                textBoxStereoCenterCount.Text = result;

                // Only the weight call is guarded. If it throws, this box keeps the previous
                // molecule's weight while the other fields refresh.
                try
                {
                    CaldaDexAPIIO.GetMolecularWeight(modifiedMol, out result);
                    result = MolValuesAction.LocalizeNumber(result);
                    textBoxFormulaWeight.Text = result;
                }
                catch
                {
                    // ignored

                }

                // Exact mass is fetched after the guarded weight call, so it still refreshes when
                // the weight call throws.
                CaldaDexAPIIO.GetMolecularMass(modifiedMol, out result);
                result = MolValuesAction.LocalizeNumber(result);
                textBoxExactMass.Text = result;

                string molFormula;
                string rtfFormula;

                // When no formula is returned, both the box and its Tag keep the previous formula.
                if (CaldaDexAPIIO.GetMolecularFormula(modifiedMol, out molFormula))
                {
                    // The plain formula string is turned into RTF here, and that RTF is used for
                    // both the display and the paste.
                    rtfFormula = MolValuesAction.ConvertToRTFFormat(molFormula);
                    // Tag holds the RTF before it is cooked, so the paste can cook it again with
                    // the drawing's text font instead of the panel's font.
                    richTextBoxFormula.Tag = rtfFormula;
                    // The display cooks with true and the panel's font, while the paste cooks the
                    // same Tag with false and the drawing's initial text font.
                    richTextBoxFormula.Rtf = MolValuesAction.CookRtf(rtfFormula, true, richTextBoxFormula.Font);
                }
            }
            else
            {
                // Every box is blanked, so a paste of an empty drawing puts captions with no
                // values.
                textBoxPSA.Text = string.Empty;
                textBoxALogP.Text = string.Empty;
                textBoxHDonorCnt.Text = string.Empty;
                textBoxHAcceptorCnt.Text = string.Empty;
                textBoxStereoCenterCount.Text = string.Empty;
                textBoxFormulaWeight.Text = string.Empty;
                textBoxExactMass.Text = string.Empty;
                // With Formula ticked, a paste after this point passes an empty string to CookRtf.
                richTextBoxFormula.Tag = string.Empty;
                richTextBoxFormula.Rtf = string.Empty;
            }
        }

        /// <summary>
        /// Builds the RTF and the key string together in one pass over the eight boxes. The order
        /// is fixed and differs from the panel: weight and exact mass come before formula. For
        /// example, with only PSA ticked showing 12.3 and a plain 10 pt font, the body after the
        /// header becomes "\fs20 PSA:12.3\par }".
        /// </summary>
        private void button1_Click(object sender, EventArgs e) // paste button
        {
            System.Text.StringBuilder RTF = new System.Text.StringBuilder();
			System.Text.StringBuilder Keystring = new System.Text.StringBuilder();

            // The font is read once for the header; the formula line reads the same preference
            // again for its own cooking.
            Font font = Editor.Renderer.prefs.TextControlInitialFont;
            // This builds a minimal RTF document in the drawing's initial text font. The font name
            // goes in verbatim.
            RTF.Append("{\\rtf1\\ansi\\deff0{\\fonttbl{\\f0\\fswiss\\fcharset0 " + font.Name);
            // Closes the font table and starts a paragraph in font 0, the only font declared.
            RTF.Append(";}}\\uc1\\pard\\f0");
            // Bold, underline and italic are carried over in that order; no other font style is
            // written.
            if (font.Bold)
            {
                RTF.Append("\\b");
            }
            if (font.Underline)
            {
                RTF.Append("\\ul");
            }
            if (font.Italic)
            {
                RTF.Append("\\i");
            }
            // \fs is measured in half-points, so a 10.5 pt font gives \fs21. The cast truncates,
            // so 10.25 pt also gives \fs20.
            RTF.Append("\\fs" + (int)(font.Size * 2) + " ");

            // This flag decides whether anything is pasted at all.
            bool hasAtLeastOneChecked = false;

            // Every box's state is recorded, ticked or not, so all eight are restored next time.
            // Only ticked values go into the RTF.
            Keystring.Append("PSA:" + checkBoxPSA.Checked.ToString());
            if (checkBoxPSA.Checked)
            {
                hasAtLeastOneChecked = true;
                // Each value ends with \par, so each lands on its own line in the pasted text.
                RTF.Append("PSA:" + textBoxPSA.Text + "\\par ");
            }
			// Each later entry starts with ';', so with all boxes ticked the key reads
			// "PSA:True;ALogP:True;...;Formula:True" and splits cleanly in the constructor.
			// Boolean.ToString gives "True" or "False", which Convert.ToBoolean reads back.
			Keystring.Append(";ALogP:" + checkBoxALogP.Checked.ToString());
            if (checkBoxALogP.Checked)
            {
                hasAtLeastOneChecked = true;
                RTF.Append("ALogP:" + textBoxALogP.Text + "\\par ");
            }
			Keystring.Append(";Stereo Center Count:" + checkBoxStereoCenterCnt.Checked.ToString());
            if (checkBoxStereoCenterCnt.Checked)
            {
                hasAtLeastOneChecked = true;
                RTF.Append("Stereo Center Count:" + textBoxStereoCenterCount.Text + "\\par ");
            }
			Keystring.Append(";H Donor Count:" + checkBoxHDonorCnt.Checked.ToString());
            if (checkBoxHDonorCnt.Checked)
            {
                hasAtLeastOneChecked = true;
                RTF.Append("Hydrogen Donor Count:" + textBoxHDonorCnt.Text + "\\par ");
            }
			Keystring.Append(";H Acceptor Count:" + checkBoxHAcceptorCnt.Checked.ToString());
            if (checkBoxHAcceptorCnt.Checked)
            {
                hasAtLeastOneChecked = true;
                RTF.Append("Hydrogen Acceptor Count:" + textBoxHAcceptorCnt.Text + "\\par ");
            }
			Keystring.Append(";Weight:" + checkBoxFormulaWeight.Checked.ToString());
            if (checkBoxFormulaWeight.Checked)
            {
                hasAtLeastOneChecked = true;
                RTF.Append("Formula Weight:" + textBoxFormulaWeight.Text + "\\par ");
            }
			Keystring.Append(";ExactMass:" + checkBoxExactMass.Checked.ToString());
            if (checkBoxExactMass.Checked)
            {
                hasAtLeastOneChecked = true;
                RTF.Append("Exact Mass:" + textBoxExactMass.Text + "\\par ");
            }
			Keystring.Append(";Formula:" + checkBoxFormula.Checked.ToString());
            if (checkBoxFormula.Checked)
            {
                hasAtLeastOneChecked = true;
                // The uncooked RTF in Tag is cooked again with the drawing's font, so the
                // formula's own formatting comes from ConvertToRTFFormat's output rather than from
                // the panel's display.
                RTF.Append("Formula:" + MolValuesAction.CookRtf((string)richTextBoxFormula.Tag, false, Editor.Renderer.prefs.TextControlInitialFont) + "\\par ");
            }

            // Closes the group opened by the "{\rtf1" header.
            RTF.Append("}");

            // If nothing is ticked, no text object is created and no undo block is opened.
            if (hasAtLeastOneChecked)
            {
                // The structure append below is recorded inside this undo block under the given
                // label.
                Editor.BeginUndoBlock("pasting Calculate as you draw values");
                // Control.MousePosition is in screen coordinates, and PointToClient maps it into
                // the drawing panel. When Paste is clicked with the mouse, the point lies over
                // this window and can fall outside the panel's visible area.
                Point mouseLoc = Editor.DrawingPanel.PointToClient(Control.MousePosition);
                // The text is anchored where the mouse is now, converted from panel pixels to
                // drawing coordinates. Both corners are the same point.
                Point3d p = new Point3d(Editor.Renderer.objectx(mouseLoc.X), Editor.Renderer.objecty(mouseLoc.Y));
                Point3d[] points = new Point3d[2];
                // Each corner gets its own clone of p rather than sharing the same object.
                points[0] = p.Clone();
                points[1] = p.Clone();
                GraphicsSkText txt = new GraphicsSkText
                {
                    Coords = points,
                    AutoResizeFlag = true,
                    rtf_text = RTF.ToString()
                };

                // The text is wrapped in a new Molecule so that it can go through
                // AppendStructureToEditor like any other structure.
                Molecule mol = new Molecule(Editor);
                mol.AddChild(txt);
                ArrayList ids;
                Point3d testP;
                // The ids produced here are what the hover tool receives to move the new text.
                StructureHoverTool.AppendStructureToEditor(mol, Editor, out ids, out testP);
                // The panel is redrawn so that the appended text shows before the hover tool takes
                // over.
                Editor.Renderer.Refresh();
                GenericEditorTool oldTool = Editor.GenericTool;
                // The previous tool is handed to the hover tool, and the new text follows the
                // mouse from the current position.
                Editor.GenericTool = new StructureHoverTool(oldTool, mol, ids, mouseLoc.X, mouseLoc.Y);
            }
			// This is saved even when nothing was pasted, so unticking every box is remembered
			// too.
			DrawUtil.SetUserKey("Persistency.CalculateAsYouDraw.Paste", Keystring.ToString());
        }

        /// <summary>
        /// Hides the window without changing any tick or value. While it is hidden, undo changes no
        /// longer refresh the fields.
        /// </summary>
        private void OKButton_Click(object sender, EventArgs e)
        {
            // Focus goes back to the editor before hiding. Hide keeps the form and its ticks
            // alive, unlike Close.
            Editor.Focus();
            Hide();
        }
        #region components

        /// <summary>
        /// Release the resources used by this object.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            // Only the managed container is released, and only when disposing; base.Dispose then
            // handles the form's own resources.
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            button1 = new Button();
            OKButton = new Button();
            label1 = new Label();
            label2 = new Label();
            label3 = new Label();
            label4 = new Label();
            label5 = new Label();
            textBoxPSA = new TextBox();
            textBoxALogP = new TextBox();
            textBoxStereoCenterCount = new TextBox();
            textBoxHDonorCnt = new TextBox();
            textBoxHAcceptorCnt = new TextBox();
            checkBoxPSA = new CheckBox();
            checkBoxALogP = new CheckBox();
            checkBoxStereoCenterCnt = new CheckBox();
            checkBoxHDonorCnt = new CheckBox();
            checkBoxHAcceptorCnt = new CheckBox();
            label6 = new Label();
            label7 = new Label();
            richTextBoxFormula = new RichTextBox();
            textBoxFormulaWeight = new TextBox();
            checkBoxFormulaWeight = new CheckBox();
            checkBoxFormula = new CheckBox();
            checkBoxExactMass = new CheckBox();
            textBoxExactMass = new TextBox();
            label8 = new Label();
            SuspendLayout();
            // 
            // button1
            // 
            button1.Location = new Point(302, 241);
            button1.Name = "button1";
            button1.Size = new Size(65, 25);
            button1.TabIndex = 0;
            button1.Text = "&Paste";
            button1.UseVisualStyleBackColor = true;
            button1.Click += button1_Click;
            // 
            // OKButton
            // 
            OKButton.Location = new Point(226, 241);
            OKButton.Name = "OKButton";
            OKButton.Size = new Size(65, 25);
            OKButton.TabIndex = 1;
            OKButton.Text = "&Hide";
            OKButton.UseVisualStyleBackColor = true;
            OKButton.Click += OKButton_Click;
            // 
            // label1
            // 
            label1.AutoSize = true;
            label1.Location = new Point(23, 14);
            label1.Name = "label1";
            label1.Size = new Size(35, 17);
            label1.TabIndex = 2;
            label1.Text = "PSA";
            label1.TextAlign = ContentAlignment.MiddleRight;
            // 
            // label2
            // 
            label2.AutoSize = true;
            label2.Location = new Point(21, 39);
            label2.Name = "label2";
            label2.Size = new Size(50, 17);
            label2.TabIndex = 3;
            label2.Text = "ALogP";
            label2.TextAlign = ContentAlignment.MiddleRight;
            // 
            // label3
            // 
            label3.AutoSize = true;
            label3.Location = new Point(18, 67);
            label3.Name = "label3";
            label3.Size = new Size(137, 17);
            label3.TabIndex = 4;
            label3.Text = "Stereo Center Count";
            label3.TextAlign = ContentAlignment.MiddleRight;
            // 
            // label4
            // 
            label4.AutoSize = true;
            label4.Location = new Point(18, 94);
            label4.Name = "label4";
            label4.Size = new Size(154, 17);
            label4.TabIndex = 5;
            label4.Text = "Hydrogen Donor Count";
            label4.TextAlign = ContentAlignment.MiddleRight;
            // 
            // label5
            // 
            label5.AutoSize = true;
            label5.Location = new Point(19, 122);
            label5.Name = "label5";
            label5.Size = new Size(171, 17);
            label5.TabIndex = 6;
            label5.Text = "Hydrogen Acceptor Count";
            label5.TextAlign = ContentAlignment.MiddleRight;
            // 
            // textBoxPSA
            // 
            textBoxPSA.Location = new Point(187, 7);
            textBoxPSA.Name = "textBoxPSA";
            textBoxPSA.ReadOnly = true;
            textBoxPSA.Size = new Size(136, 22);
            textBoxPSA.TabIndex = 7;
            // 
            // textBoxALogP
            // 
            textBoxALogP.Location = new Point(187, 35);
            textBoxALogP.Name = "textBoxALogP";
            textBoxALogP.ReadOnly = true;
            textBoxALogP.Size = new Size(136, 22);
            textBoxALogP.TabIndex = 8;
            // 
            // textBoxStereoCenterCount
            // 
            textBoxStereoCenterCount.Location = new Point(187, 63);
            textBoxStereoCenterCount.Name = "textBoxStereoCenterCount";
            textBoxStereoCenterCount.ReadOnly = true;
            textBoxStereoCenterCount.Size = new Size(136, 22);
            textBoxStereoCenterCount.TabIndex = 9;
            // 
            // textBoxHDonorCnt
            // 
            textBoxHDonorCnt.Location = new Point(187, 91);
            textBoxHDonorCnt.Name = "textBoxHDonorCnt";
            textBoxHDonorCnt.ReadOnly = true;
            textBoxHDonorCnt.Size = new Size(136, 22);
            textBoxHDonorCnt.TabIndex = 10;
            // 
            // textBoxHAcceptorCnt
            // 
            textBoxHAcceptorCnt.Location = new Point(187, 119);
            textBoxHAcceptorCnt.Name = "textBoxHAcceptorCnt";
            textBoxHAcceptorCnt.ReadOnly = true;
            textBoxHAcceptorCnt.Size = new Size(136, 22);
            textBoxHAcceptorCnt.TabIndex = 11;
            // 
            // checkBoxPSA
            // 
            checkBoxPSA.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Right;
            checkBoxPSA.AutoSize = true;
            checkBoxPSA.Checked = true;
            checkBoxPSA.CheckState = CheckState.Checked;
            checkBoxPSA.Location = new Point(345, 10);
            checkBoxPSA.Name = "checkBoxPSA";
            checkBoxPSA.Size = new Size(18, 17);
            checkBoxPSA.TabIndex = 12;
            checkBoxPSA.UseVisualStyleBackColor = true;
            // 
            // checkBoxALogP
            // 
            checkBoxALogP.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Right;
            checkBoxALogP.AutoSize = true;
            checkBoxALogP.Checked = true;
            checkBoxALogP.CheckState = CheckState.Checked;
            checkBoxALogP.Location = new Point(345, 38);
            checkBoxALogP.Name = "checkBoxALogP";
            checkBoxALogP.Size = new Size(18, 17);
            checkBoxALogP.TabIndex = 13;
            checkBoxALogP.UseVisualStyleBackColor = true;
            // 
            // checkBoxStereoCenterCnt
            // 
            checkBoxStereoCenterCnt.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Right;
            checkBoxStereoCenterCnt.AutoSize = true;
            checkBoxStereoCenterCnt.Checked = true;
            checkBoxStereoCenterCnt.CheckState = CheckState.Checked;
            checkBoxStereoCenterCnt.Location = new Point(345, 66);
            checkBoxStereoCenterCnt.Name = "checkBoxStereoCenterCnt";
            checkBoxStereoCenterCnt.Size = new Size(18, 17);
            checkBoxStereoCenterCnt.TabIndex = 14;
            checkBoxStereoCenterCnt.UseVisualStyleBackColor = true;
            // 
            // checkBoxHDonorCnt
            // 
            checkBoxHDonorCnt.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Right;
            checkBoxHDonorCnt.AutoSize = true;
            checkBoxHDonorCnt.Checked = true;
            checkBoxHDonorCnt.CheckState = CheckState.Checked;
            checkBoxHDonorCnt.Location = new Point(345, 94);
            checkBoxHDonorCnt.Name = "checkBoxHDonorCnt";
            checkBoxHDonorCnt.Size = new Size(18, 17);
            checkBoxHDonorCnt.TabIndex = 15;
            checkBoxHDonorCnt.UseVisualStyleBackColor = true;
            // 
            // checkBoxHAcceptorCnt
            // 
            checkBoxHAcceptorCnt.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Right;
            checkBoxHAcceptorCnt.AutoSize = true;
            checkBoxHAcceptorCnt.Checked = true;
            checkBoxHAcceptorCnt.CheckState = CheckState.Checked;
            checkBoxHAcceptorCnt.Location = new Point(345, 122);
            checkBoxHAcceptorCnt.Name = "checkBoxHAcceptorCnt";
            checkBoxHAcceptorCnt.Size = new Size(18, 17);
            checkBoxHAcceptorCnt.TabIndex = 16;
            checkBoxHAcceptorCnt.UseVisualStyleBackColor = true;
            // 
            // label6
            // 
            label6.AutoSize = true;
            label6.Location = new Point(21, 206);
            label6.Name = "label6";
            label6.Size = new Size(85, 17);
            label6.TabIndex = 17;
            label6.Text = "Mol Formula";
            label6.TextAlign = ContentAlignment.MiddleRight;
            // 
            // label7
            // 
            label7.AutoSize = true;
            label7.Location = new Point(20, 150);
            label7.Name = "label7";
            label7.Size = new Size(107, 17);
            label7.TabIndex = 18;
            label7.Text = "Formula Weight";
            label7.TextAlign = ContentAlignment.MiddleRight;
            // 
            // richTextBoxFormula
            // 
            richTextBoxFormula.Location = new Point(187, 202);
            richTextBoxFormula.Name = "richTextBoxFormula";
            richTextBoxFormula.ReadOnly = true;
            richTextBoxFormula.Size = new Size(136, 30);
            richTextBoxFormula.TabIndex = 22;
            richTextBoxFormula.Text = "";
            // 
            // textBoxFormulaWeight
            // 
            textBoxFormulaWeight.Location = new Point(187, 146);
            textBoxFormulaWeight.Name = "textBoxFormulaWeight";
            textBoxFormulaWeight.ReadOnly = true;
            textBoxFormulaWeight.Size = new Size(136, 22);
            textBoxFormulaWeight.TabIndex = 23;
            // 
            // checkBoxFormulaWeight
            // 
            checkBoxFormulaWeight.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Right;
            checkBoxFormulaWeight.AutoSize = true;
            checkBoxFormulaWeight.Checked = true;
            checkBoxFormulaWeight.CheckState = CheckState.Checked;
            checkBoxFormulaWeight.Location = new Point(345, 149);
            checkBoxFormulaWeight.Name = "checkBoxFormulaWeight";
            checkBoxFormulaWeight.Size = new Size(18, 17);
            checkBoxFormulaWeight.TabIndex = 24;
            checkBoxFormulaWeight.UseVisualStyleBackColor = true;
            // 
            // checkBoxFormula
            // 
            checkBoxFormula.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Right;
            checkBoxFormula.AutoSize = true;
            checkBoxFormula.Checked = true;
            checkBoxFormula.CheckState = CheckState.Checked;
            checkBoxFormula.Location = new Point(345, 205);
            checkBoxFormula.Name = "checkBoxFormula";
            checkBoxFormula.Size = new Size(18, 17);
            checkBoxFormula.TabIndex = 25;
            checkBoxFormula.UseVisualStyleBackColor = true;
            // 
            // checkBoxExactMass
            // 
            checkBoxExactMass.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Right;
            checkBoxExactMass.AutoSize = true;
            checkBoxExactMass.Checked = true;
            checkBoxExactMass.CheckState = CheckState.Checked;
            checkBoxExactMass.Location = new Point(345, 176);
            checkBoxExactMass.Name = "checkBoxExactMass";
            checkBoxExactMass.Size = new Size(18, 17);
            checkBoxExactMass.TabIndex = 28;
            checkBoxExactMass.UseVisualStyleBackColor = true;
            // 
            // textBoxExactMass
            // 
            textBoxExactMass.Location = new Point(187, 174);
            textBoxExactMass.Name = "textBoxExactMass";
            textBoxExactMass.ReadOnly = true;
            textBoxExactMass.Size = new Size(136, 22);
            textBoxExactMass.TabIndex = 27;
            // 
            // label8
            // 
            label8.AutoSize = true;
            label8.Location = new Point(21, 177);
            label8.Name = "label8";
            label8.Size = new Size(79, 17);
            label8.TabIndex = 26;
            label8.Text = "Exact Mass";
            label8.TextAlign = ContentAlignment.MiddleRight;
            // 
            // CalculateAsYouDrawDialog
            // 
            BackgroundImageLayout = ImageLayout.None;
            ClientSize = new Size(379, 278);
            ControlBox = false;
            Controls.Add(checkBoxExactMass);
            Controls.Add(textBoxExactMass);
            Controls.Add(label8);
            Controls.Add(checkBoxFormula);
            Controls.Add(checkBoxFormulaWeight);
            Controls.Add(textBoxFormulaWeight);
            Controls.Add(richTextBoxFormula);
            Controls.Add(label7);
            Controls.Add(label6);
            Controls.Add(checkBoxHAcceptorCnt);
            Controls.Add(checkBoxHDonorCnt);
            Controls.Add(checkBoxStereoCenterCnt);
            Controls.Add(checkBoxALogP);
            Controls.Add(checkBoxPSA);
            Controls.Add(textBoxHAcceptorCnt);
            Controls.Add(textBoxHDonorCnt);
            Controls.Add(textBoxStereoCenterCount);
            Controls.Add(textBoxALogP);
            Controls.Add(textBoxPSA);
            Controls.Add(label5);
            Controls.Add(label4);
            Controls.Add(label3);
            Controls.Add(label2);
            Controls.Add(label1);
            Controls.Add(OKButton);
            Controls.Add(button1);
            FormBorderStyle = FormBorderStyle.FixedToolWindow;
            KeyPreview = true;
            MaximizeBox = false;
            MinimizeBox = false;
            Name = "CalculateAsYouDrawDialog";
            RightToLeftLayout = true;
            ShowInTaskbar = false;
            SizeGripStyle = SizeGripStyle.Hide;
            Text = "Calculate As You Draw...";
            ResumeLayout(false);
            PerformLayout();
        }

        #endregion
   }
}
