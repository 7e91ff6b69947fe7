/*
 * Edits the properties of the Sgroup held by a BracketTool: bracket type, repeat pattern, flip,
 * SRU label, component order, multiple-group repeat count or variable repeat list, and bracket
 * style. Each control's change handler writes its value straight into brackettool.sgroup, inside
 * an undo block unless the editor's undo manager is already running, and then revalidates and
 * refreshes the renderer. UpdateDialog works in the other direction, copying Sgroup values into
 * the controls with DisableCallbacks set so that those handlers do not write them back.
 * BracketTypes, BracketTypesSTY, BracketTypesSST and EnumBracketType are parallel tables that
 * share one index, so reordering any one of them breaks the type mapping.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

using CALSARIX.Draw.Nodes;
using CALSARIX.Draw.Modules.Editor.Tools;
using CALSARIX.Draw.Rendering;

using CALSARIX.Draw.Chemistry;


namespace CALSARIX.Draw.Modules.Editor.Dialogs
{
    /// <summary>
    /// When the user closes the form, the close is cancelled and the form is hidden, so one
    /// instance stays with its tool and is reused for later Sgroups.
    /// </summary>
    public class BracketToolDialog2 : System.Windows.Forms.Form
    {
        /*
        * Instances
        */
        internal CALSARIX.Draw.Modules.Editor.Tools.BracketTool brackettool;
        /// <summary>
        /// Cleared while a handler writes to the Sgroup and set again afterwards; UpdateDialog does
        /// nothing while it is false, so writes made from the dialog are not copied back into the
        /// controls partway through an edit.
        /// </summary>
        bool UpdateDialogEnabled = true;

        private System.Windows.Forms.Label label1;
        internal System.Windows.Forms.ComboBox BracketTypeComboBox;

        private System.Windows.Forms.Label SRULabel;
        private System.Windows.Forms.Label label3;
        private System.Windows.Forms.Label label4;
        private System.Windows.Forms.TextBox SRULabelTextBox;
        internal System.Windows.Forms.ComboBox PolymerRepeatPatternComboBox;
        internal System.Windows.Forms.ComboBox BracketStyleComboBox;
        internal System.Windows.Forms.Button ApplyButton;
        private System.Windows.Forms.ErrorProvider errorProvider1;
        private System.Windows.Forms.Label OrderLabel;
        private System.Windows.Forms.Label MultipleSgroupLabel;
        /// <summary>
        /// Range 1 to 32767 is set in InitializeComponent, so a fixed repeat count from this
        /// control is never 0; the value 0 is how a variable repeat is marked on the Sgroup.
        /// </summary>
        private System.Windows.Forms.NumericUpDown MultipleSgroupNmericUpDown;
        internal System.Windows.Forms.RadioButton radioButtonNoFlip;
        internal System.Windows.Forms.RadioButton radioButtonFlip;
        internal System.Windows.Forms.Button Cancel;
        public TextBox ComponentOrderTextField;
        private Button button1;
        internal ToolTip toolTip1;
        public TextBox MultipleVariableText;
        private Label MultipleVaiableLabel;
        private Label MultipleQueryLabel;
        private ErrorProvider errorProvider2;
        /// <summary>
        /// Has no CheckedChanged handler of its own; both radio buttons sit directly on the form,
        /// so checking this one unchecks radio_repeatCount, and that change reaches
        /// radioButton2_CheckedChanged.
        /// </summary>
        private RadioButton radio_variableRepeat;
        private RadioButton radio_repeatCount;

        /*
        * Bracket types.
        */
        private static string[] BracketTypes = {
               "anypolymer (anyp)",
               "component (c)",
               "copolymer(co)",
               "copolymer, alternating (alt)",
               "copolymer, block (blk)",
               "copolymer, random (ran)",
               "crosslink (xl)",
               "generic ( )",
               "graft (grf)",
               "mer (mer)",
               "mixture, ordered (f)",
               "mixture, unordered (mix)",
               "modification (mod)",
               "monomer (mon)",
               "multiple Sgroup (#)",
               "SRU (n)" };

        // sgroup type strings corresponding to the bracket types.
        private static string[] BracketTypesSTY = {
               "ANY",
               "COM",
               "COP",
               "COP",
               "COP",
               "COP",
               "CRO",
               "GEN", // type GEN comes after type CRO in the list
               "GRA",
               "MER",
               "FOR",
               "MIX",
               "MOD",
               "MON",
               "MUL",
               "SRU" };

        // sgroup Subtype strings corresponding to the copolymer bracket types.
        private static string[] BracketTypesSST = {
               null,
               null,
               null,
               "ALT",
               "BLO",
               "RAN" };

        /// <summary>
        /// The index in this array is the Sgroup's BracketStyle value (0 square, 1 round);
        /// UpdateSgroupBracketStyle writes SelectedIndex as that value, and the undo label in
        /// BracketStyleComboBox_SelectedIndexChanged indexes this array with it.
        /// </summary>
        private static string[] BracketStyles = {
               "square [ ] ",
               "round ( )" };

        /// <summary>
        /// Order matches PolymerRepeatPatternsValues entry for entry; index 2, the "either,
        /// unknown" pattern, is the one that disables the flip radio buttons.
        /// </summary>
        private static string[] PolymerRepeatPatterns = {
               "head to tail (ht)",
               "head to head (hh)",
               "either, unknown (eu)" };

        /// <summary>
        /// The strings stored in Sgroup.Connectivity; UpdateDialog maps them back to combo indexes
        /// by hard-coded positions (HH to 1, EU to 2, anything else to 0), so those positions must
        /// not change.
        /// </summary>
        private static string[] PolymerRepeatPatternsValues = {
               "HT",
               "HH",
               "EU" };

        /// <summary>
        /// Maps an Sgroup's Type and Subtype to its display string in BracketTypes. For example,
        /// Type "COP" is first found at index 2; Subtype "BLO" is found at index 4 in
        /// BracketTypesSST, which gives "copolymer, block (blk)". An unknown Type falls back to
        /// index 0, "anypolymer (anyp)".
        /// </summary>
        public static String SgroupType(Sgroup s)
        {
            // Array.IndexOf returns the first match, so every "COP" resolves to the plain
            // copolymer entry at index 2 until the subtype narrows it.
            int idx = Array.IndexOf(BracketTypesSTY, s.Type);
            if (idx == (int)EnumBracketType.copolymer) {
                string subtype = s.Subtype;
                if(subtype != null && subtype.Length > 0) {
                    // BracketTypesSST lines up with BracketTypes (nulls at 0 to 2, ALT, BLO and
                    // RAN at 3 to 5), so a subtype hit is a BracketTypes index as it stands; an
                    // unmatched subtype keeps index 2.
                    int subidx = Array.IndexOf(BracketTypesSST, subtype);
                    if(subidx >= 0) {
                        idx = subidx;
                    }
                }
            }
            // A type not in BracketTypesSTY would give -1 and cause an out-of-range index on the
            // next line, so it is shown as any polymer instead.
            if(idx < 0) {
                idx = (int)EnumBracketType.anyPolymer;
            }
            return BracketTypes[idx];
        }

        /// <summary>
        /// Constructor taking a BracketTool as a parameter.
        /// </summary>
        /// <param name="tool">tool</param>
        public BracketToolDialog2(BracketTool tool)
            : this()
        {
            // Runs after the private constructor, so change handlers raised while that constructor
            // sets the default selections find brackettool still null and skip their Sgroup work.
            brackettool = tool;
        }
        /*
        * Constructor.
        * Initialize the dialog.
        */
        private BracketToolDialog2()
        {
            // Must run first; the controls used below are created there.
            InitializeComponent();
            // add the bracket types to the combo box.
            this.BracketTypeComboBox.Items.AddRange(BracketTypes);
            // Makes the drop-down tall enough to show all 16 types without scrolling, for example
            // 13 × 16 = 208 pixels for a 13-pixel item height.
            this.BracketTypeComboBox.DropDownHeight = BracketTypeComboBox.ItemHeight * BracketTypes.Length;
            // default selection is the last entry, 'SRU'.
            this.BracketTypeComboBox.SelectedIndex = BracketTypes.Length - 1;

            // Index 0 selects the square style and, two lines down, the head-to-tail pattern as
            // defaults.
            this.BracketStyleComboBox.Items.AddRange(BracketStyles);
            this.BracketStyleComboBox.SelectedIndex = 0;

            this.PolymerRepeatPatternComboBox.Items.AddRange(PolymerRepeatPatterns);
            this.PolymerRepeatPatternComboBox.SelectedIndex = 0;
        }

        /*
        * On text changed in the bracket type combo box.
        * Get the sgroup for the current object.
        * If there is a valid sgroup, update it with the data from the dialog.
        */
        private void BracketTypeComboBox_TextChanged(object sender, System.EventArgs e)
        {
            // Any change of type makes Cancel meaningful again after Apply has disabled it.
            Cancel.Enabled = true;
            UpdateDialogEnabled = false;

            if (brackettool != null)
            {
                int idx = BracketTypeComboBox.SelectedIndex;  // cache this var for efficiency
                bool isSru = idx == (int)EnumBracketType.SRU;
                bool isCom = idx == (int)EnumBracketType.component;
                bool isMul = idx == (int)BracketToolDialog2.EnumBracketType.multipleSgroup;
                // Indexes 1, 7, 9 to 11, 13 and 14 are component, generic, mer, both mixtures,
                // monomer and multiple, the same types (COM, GEN, MER, FOR, MIX, MON, MUL) from
                // which UpdateSgroupType removes connectivity, so these types get no
                // repeat-pattern controls.
                bool isMulGroup = idx == (int)EnumBracketType.component || idx == (int)EnumBracketType.noType || (idx >= 9 && idx <= 11) || idx == (int)EnumBracketType.monomer || idx == (int)EnumBracketType.multipleSgroup;
                PolymerRepeatPatternComboBox.Visible = label4.Visible = !isMulGroup;
                if (PolymerRepeatPatternComboBox.Visible)
                {
                    if (brackettool.sgroup != null)
                    {
                        // Flip and No Flip are offered only when the Sgroup carries a
                        // crossing-bond list; without a current Sgroup they stay hidden.
                        radioButtonFlip.Visible = radioButtonNoFlip.Visible = brackettool.sgroup.HasProperty(Sgroup.CROSSINGBONDLIST);
                    }
                    else
                    {
                        radioButtonFlip.Visible = radioButtonNoFlip.Visible = false;
                    }
                }
                else
                {
                    radioButtonFlip.Visible = radioButtonNoFlip.Visible = false;
                }
                // The SRU label box, the order field and the multiple-group fields share one area
                // of the form, so each branch shows one group and hides the others.
                if (isSru)
                {
                    SRULabel.Visible = SRULabelTextBox.Visible = true;
                    OrderLabel.Visible = ComponentOrderTextField.Visible = false;
                    radio_repeatCount.Visible = MultipleSgroupLabel.Visible = MultipleSgroupNmericUpDown.Visible = false;
                    radio_variableRepeat.Visible = MultipleVaiableLabel.Visible = MultipleVariableText.Visible = MultipleQueryLabel.Visible = false;
                    // DisableCallbacks is true when UpdateDialog drives the selection; the SRU box
                    // then keeps the Sgroup's own label instead of being reset to "n", which would
                    // also write "n" back through SRULabelTextBox_TextChanged.
                    if (!DisableCallbacks)
                    {
                        // default text is 'n'
                        SRULabelTextBox.Text = "n";
                    }
                }
                else if (isCom)
                {
                    SRULabel.Visible = SRULabelTextBox.Visible = false;
                    radio_repeatCount.Visible = MultipleSgroupLabel.Visible = MultipleSgroupNmericUpDown.Visible = false;
                    radio_variableRepeat.Visible = MultipleVaiableLabel.Visible = MultipleVariableText.Visible = MultipleQueryLabel.Visible = false;
                    OrderLabel.Visible = ComponentOrderTextField.Visible = true;
                    // A ComponentOrder of 0 is shown as "none", the same convention used by
                    // UpdateDialog and ComponentOrderValidating.
                    if (brackettool.sgroup != null && !DisableCallbacks)
                    {
                        int ordstr = brackettool.sgroup.ComponentOrder;
                        switch (ordstr)
                        {
                            case 0:
                                ComponentOrderTextField.Text = "none";
                                break;
                            default:
                                ComponentOrderTextField.Text = ordstr.ToString();
                                break;
                        }
                    }
                }
                else if (isMul)
                {
                    SRULabel.Visible = SRULabelTextBox.Visible = false;
                    OrderLabel.Visible = ComponentOrderTextField.Visible = false;
                    radio_repeatCount.Visible = MultipleSgroupLabel.Visible = MultipleSgroupNmericUpDown.Visible = true;
                    radio_variableRepeat.Visible = MultipleVaiableLabel.Visible = MultipleVariableText.Visible = MultipleQueryLabel.Visible = true;
                    // Starts multiple groups in fixed-count mode; if the button was not already
                    // checked, its CheckedChanged handler enables the count control and writes the
                    // count to the Sgroup.
                    radio_repeatCount.Checked = true;
                }
                else
                {
                    SRULabel.Visible = SRULabelTextBox.Visible = false;
                    OrderLabel.Visible = ComponentOrderTextField.Visible = false;
                    radio_repeatCount.Visible = MultipleSgroupLabel.Visible = MultipleSgroupNmericUpDown.Visible = false;
                    radio_variableRepeat.Visible = MultipleVaiableLabel.Visible = MultipleVariableText.Visible = MultipleQueryLabel.Visible = false;
                }
                // This is the action.  
                // Update sgroup when the user changes the control.
                if (!DisableCallbacks && brackettool.sgroup != null)
                {
                    // Read before UpdateSgroupType runs, so the undo label can name both the old
                    // type and the new one.
                    string curval = SgroupType(brackettool.sgroup);
                    // If an undo block is already open, this change joins it instead of opening a
                    // nested one; the same pattern is repeated in every handler below.
                    bool createundoblock = !brackettool.Editor.UndoManager.Running;
                    if (createundoblock)
                    {
                        brackettool.Editor.BeginUndoBlock("Edit bracket. set type from " + curval + " to " + BracketTypeComboBox.Text);
                    }
                    UpdateSgroupType(brackettool.sgroup);
                    if (createundoblock)
                    {
                        brackettool.Editor.EndUndoBlock();
                    }
                    brackettool.Editor.Renderer.ValidateAllObjects();
                    if (brackettool.Editor.Renderer != null)
                        brackettool.Editor.Renderer.Refresh();
                }
                UpdateDialogEnabled = true;
            }
        }

        /// <summary>
        /// True only when the first character is an ASCII letter, for example "x" or "N"; "1" and
        /// the empty string give false. The length is not checked here; callers check it.
        /// </summary>
        private bool ValidSRULabel
        {
            get
            {
                bool valid = false;
                if (SRULabelTextBox.Text.Length > 0)
                {
                    // Must be A-Z or a-z at this point
                    char c = SRULabelTextBox.Text[0];
                    if ((c >= 'a' && c <= 'z') || (c >= 'A' && c <= 'Z'))
                    {
                        valid = true;
                    }
                }
                return valid;
            }
        }

        private void SRULabelTextBox_TextChanged(object sender, System.EventArgs e)
        {
            if (!DisableCallbacks)
            {
                UpdateDialogEnabled = false;
                bool error = false;
                // single character is valid
                if (BracketTypeComboBox.SelectedIndex == (int)BracketToolDialog2.EnumBracketType.SRU)

                {
                    // The MaxLength of 1 limits typing only, so text set from code can be longer;
                    // anything other than exactly one character is an error.
                    if (SRULabelTextBox.Text.Length != 1)
                    {
                        error = true;
                    }
                    else
                    {
                        error = !ValidSRULabel;
                    }
                }
                if (error)
                {
                    // On error the Sgroup keeps its previous label. When the selected type is not
                    // SRU, no check runs and the text is written as it stands.
                    errorProvider1.SetError(SRULabelTextBox, "Please enter a single letter (A-Z) for the SRU Label.");
                }
                else
                {
                    // update sgroup when the user changes the control.
                    string str = SRULabelTextBox.Text;
                    if (brackettool != null && brackettool.sgroup != null)
                    {
                        bool createundoblock = !brackettool.Editor.UndoManager.Running;
                        if (createundoblock)
                        {
                            brackettool.Editor.BeginUndoBlock("Edit Sgroup SRU label to " + str);
                        }
                        brackettool.sgroup.Text = str;
                        if (createundoblock)
                        {
                            brackettool.Editor.EndUndoBlock();
                        }
                        brackettool.Editor.Renderer.ValidateAllObjects();
                        if (brackettool.Editor.Renderer != null)
                            brackettool.Editor.Renderer.Refresh();
                    }
                    errorProvider1.SetError(SRULabelTextBox, string.Empty);
                }
                UpdateDialogEnabled = true;
            }
            // Set even when callbacks are disabled, so a label copied in by UpdateDialog also
            // re-enables Cancel.
            Cancel.Enabled = true;
        }

        private void PolymerRepeatPatternChanged(System.Object sender, System.EventArgs e)
        {
            // update sgroup when the user changes the control.
            Cancel.Enabled = true;
            if (!DisableCallbacks)
            {
                UpdateDialogEnabled = false;
                if (brackettool != null && brackettool.sgroup != null)
                {
                    bool createundoblock = !brackettool.Editor.UndoManager.Running;
                    if (createundoblock)
                    {
                        // Connectivity is null when no pattern was set before, so the undo label
                        // says "set to" instead of "changed from".
                        string curval = brackettool.sgroup.Connectivity;
                        if (curval == null)
                        {
                            brackettool.Editor.BeginUndoBlock("Edit bracket. repeat pattern set to " + PolymerRepeatPatternComboBox.Text);
                        }
                        else
                        {
                            brackettool.Editor.BeginUndoBlock("Edit bracket. repeat pattern changed from " + curval + " to " + PolymerRepeatPatternComboBox.Text);
                        }
                    }
                    // The combo uses a drop-down list, so once it is filled its index is 0 to 2
                    // and selects one of HT, HH and EU.
                    brackettool.sgroup.Connectivity = PolymerRepeatPatternsValues[PolymerRepeatPatternComboBox.SelectedIndex];
                    if (createundoblock)
                    {
                        brackettool.Editor.EndUndoBlock();
                    }
                    brackettool.Editor.Renderer.ValidateAllObjects();
                    if (brackettool.Editor.Renderer != null)
                        brackettool.Editor.Renderer.Refresh();
                }
                UpdateDialogEnabled = true;
            }
            // Enable/disable regardless of whether or not cbs are enabled when new patterns are applied.
            radioButtonNoFlip.Enabled = radioButtonFlip.Enabled = PolymerRepeatPatternComboBox.SelectedIndex != 2; // EU
        }

        private void FlipNoFlipCheckedChanged(object sender, EventArgs e)
        {
            // update sgroup when the user changes the control.
            Cancel.Enabled = true;
            if (!DisableCallbacks)
            {
                UpdateDialogEnabled = false;
                if (brackettool != null && brackettool.sgroup != null)
                {
                    RadioButton rb = sender as RadioButton;
                    // CheckedChanged fires on both the button being unchecked and the one being
                    // checked; acting only on the checked one gives one undo block per switch.
                    if (rb != null && rb.Checked)
                    {
                        bool createundoblock = !brackettool.Editor.UndoManager.Running;
                        if (createundoblock)
                        {
                            brackettool.Editor.BeginUndoBlock("Edit bracket. flip set to " + rb.Text);
                        }
                        // Flipped is true only when the Flip button is the one now checked.
                        brackettool.sgroup.RepeatPatternFlipped = (rb == this.radioButtonFlip);
                        if (createundoblock)
                        {
                            brackettool.Editor.EndUndoBlock();
                        }
                        brackettool.Editor.Renderer.ValidateAllObjects();
                    }
                }
                UpdateDialogEnabled = true;
            }
        }

        /// <summary>
        /// Callback for repeat count change.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void RepeatCountValueChanged(object sender, EventArgs e)
        {
            // update sgroup when the user changes the control.
            Cancel.Enabled = true;
            if (!DisableCallbacks)
            {
                UpdateDialogEnabled = false;
                if (brackettool != null && brackettool.sgroup != null)
                {
                    bool createundoblock = !brackettool.Editor.UndoManager.Running;
                    if (createundoblock)
                    {
                        brackettool.Editor.BeginUndoBlock("Edit bracket. change repeat count");
                    }
                    // A fixed count and a variable repeat exclude each other: setting the count
                    // clears the variable-repeat string.
                    brackettool.sgroup.MultGroupMultiplier = (int)MultipleSgroupNmericUpDown.Value;
                    brackettool.sgroup.MultGroupVariableRepeat = string.Empty;
                    if (createundoblock)
                    {
                        brackettool.Editor.EndUndoBlock();
                    }
                    brackettool.Editor.Renderer.ValidateAllObjects();
                    if (brackettool.Editor.Renderer != null)
                        brackettool.Editor.Renderer.Refresh();
                }
                UpdateDialogEnabled = true;
            }
        }

        /// <summary>
        /// Receives the list already normalized by MultipleVariableText_TextChanged, for example
        /// "3,5,6-8".
        /// </summary>
        private void UpdateMultipleRepeatNumber(string repeatString)
        {
            // update sgroup when the user changes the control.
            Cancel.Enabled = true;
            if (!DisableCallbacks)
            {
                UpdateDialogEnabled = false;
                if (brackettool != null && brackettool.sgroup != null)
                {
                    bool createundoblock = !brackettool.Editor.UndoManager.Running;
                    if (createundoblock)
                    {
                        brackettool.Editor.BeginUndoBlock("Edit bracket. change repeat count");
                    }
                    // A multiplier of 0 marks variable-repeat mode; UpdateDialog tests the
                    // multiplier first and looks at the variable string only when the multiplier
                    // is 0 or less.
                    brackettool.sgroup.MultGroupMultiplier = 0;
                    brackettool.sgroup.MultGroupVariableRepeat = repeatString;
                    if (createundoblock)
                    {
                        brackettool.Editor.EndUndoBlock();
                    }
                    brackettool.Editor.Renderer.ValidateAllObjects();
                    if (brackettool.Editor.Renderer != null)
                        brackettool.Editor.Renderer.Refresh();
                }
                UpdateDialogEnabled = true;
            }
        }

        private void BracketStyleValueChanged(object sender, System.EventArgs e)
        {
        }

        /*
        * If it's a valid sgroup, we're ok.
        */
        private void OKButton_Click(object sender, System.EventArgs e)
        {
            // check sgroup.
            bool valid = true;
            // SgroupIsValid returns a message, and an empty string means the Sgroup is valid.
            string val = brackettool.SgroupIsValid();
            if (val.Length > 0)
            {
                valid = false;
            }
            else if (BracketTypeComboBox.SelectedIndex == (int)EnumBracketType.SRU && !ValidSRULabel)
            {
                valid = false;
            }
            else if (BracketTypeComboBox.SelectedIndex == (int)EnumBracketType.component)
            {
                // check order.
                try
                {
                    // Text that does not parse, such as "none", throws and is caught, which leaves
                    // valid true; only a number outside 0 to 32767 fails here.
                    int ord = Convert.ToInt32(ComponentOrderTextField.Text);
                    if (ord < 0 || ord > 32767)
                    {
                        valid = false;
                    }
                }
                catch
                {
                }
            }
            if (valid)
            {
                // Releasing the Sgroup ends editing of it; later control changes find no Sgroup
                // and touch nothing until the tool sets a new one.
                brackettool.sgroup = null;
                if (BracketTypeComboBox.SelectedIndex == (int)EnumBracketType.component)
                {
                    // Prepares the next component's number, for example "3" becomes "4"; see
                    // IncrementOrder for the limits.
                    IncrementOrder();
                }
                // After Apply there is nothing to revert; the next control change enables Cancel
                // again.
                Cancel.Enabled = false;
                brackettool.RemoveHighlight();
            }
            // HideOnApply applies once: it is cleared before the dialog is hidden.
            if (brackettool.HideOnApply)
            {
                brackettool.HideOnApply = false;
                brackettool.HideTheDialog();
            }
        }

        private void CancelPressed(object sender, System.EventArgs e)
        {
            // A button press both shows the warning and reverts the Sgroup.
            DoCancel(true, true);
        }

        /// <summary>
        /// warn decides whether a missing Sgroup is reported in a message box; userclosing decides
        /// whether the Sgroup is reverted or deleted. Highlight removal, repaint and a pending
        /// HideOnApply happen in every case.
        /// </summary>
        private void DoCancel(bool warn, bool userclosing)
        {
            // There is nothing to cancel when no Sgroup is current or when the Sgroup is no longer
            // a child of the editor's molecule.
            if (brackettool.sgroup == null || (brackettool.Editor != null && brackettool.Editor.Molecule != null && !brackettool.Editor.Molecule.HasChild(brackettool.sgroup)))
            {
                // warning message because if you press the escape key in a 
                // running program you don't want the program to exit.
                if (warn)
                {
                    // The message box is owned by the editor's Integrator when that is a Form;
                    // otherwise the cast gives null and the box has no owner.
                    MessageBox.Show(brackettool.Editor.Integrator as Form, "No valid Sgroup to perform Cancel operation.", "Cancel", MessageBoxButtons.OK, MessageBoxIcon.Information);
                }
            }
            else
            {
                if (userclosing)
                {
                    // For an Sgroup created by this tool, cancel removes it completely: children
                    // first, then the group from its parents, all in one undo block.
                    if (brackettool.DeleteSgroupOnCancel)
                    {
                        Node group = brackettool.sgroup;
                        brackettool.Editor.BeginUndoBlock("cancel Sgroup creation");
                        group.RemoveAllChildren();
                        group.RemoveFromParents();
                        brackettool.Editor.EndUndoBlock();
                        brackettool.sgroup = null;
                    }
                    else
                    {
                        brackettool.Editor.BeginUndoBlock("reset Sgroup values");
                        // restore original values
                        brackettool.sgroup.CopyProperties1(brackettool._sgrouporiginal);
                        brackettool.Editor.EndUndoBlock();
                    }
                }
            }
            if (brackettool != null && brackettool.Editor != null && brackettool.Editor.Renderer != null)
            {
                brackettool.Editor.Renderer.ValidateAllObjects();
                if (brackettool.Editor.Renderer != null)
                    brackettool.Editor.Renderer.Refresh();
            }
            brackettool.RemoveHighlight();
            if (brackettool.HideOnApply)
            {
                brackettool.HideOnApply = false;
                brackettool.HideTheDialog();
            }
        }

        /// <summary>
        /// Text that does not parse, such as "none", counts as 0 and is left unchanged. Only orders
        /// 1 to 998 are incremented, so 998 becomes 999 while 999 stays as it is.
        /// </summary>
        internal void IncrementOrder()
        {
            int lordnum;
            try
            {
                lordnum = Convert.ToInt32(ComponentOrderTextField.Text);
            }
            catch
            {
                lordnum = 0;
            }
            if (lordnum > 0 && lordnum < 999)
            {
                lordnum++;
                ComponentOrderTextField.Text = lordnum.ToString();
            }
        }

        #region Callbacks to update dialog when changed in canvas

        /// <summary>
        /// property names the Sgroup property that changed; null refreshes every control. The SRU
        /// label and multiple-group fields are refreshed whatever the property is.
        /// </summary>
        public void UpdateDialog(NodeProperty property)
        {
            Sgroup sgroup = brackettool.sgroup;
            if (sgroup == null)
            {
                return;
            }
            // only do this if the EnabledCallbacks flag is true.
            if (UpdateDialogEnabled)
            {
                // While this flag is set, UpdateSgroup does nothing, so control changes made here
                // are not written back into the Sgroup.
                UpdatingDialog = true;
                // Layout is held while several controls change visibility through the type
                // handler, and resumed once at the end.
                this.SuspendLayout();
                if (property == null || property == Sgroup.TYPE || property == Sgroup.SUBTYPE)
                {
                    if (sgroup.Type != null && sgroup.Type.Length > 0)
                    {
                        int index = -1;
                        string type = sgroup.Type;
                        string subtype = sgroup.Subtype;

                        // A copolymer with a subtype is found in BracketTypesSST, whose index is a
                        // BracketTypes index; every other type is found in BracketTypesSTY, so
                        // "COP" without a subtype selects index 2.
                        if (type.Equals("COP") && subtype != null && subtype.Length > 0)
                        {
                            index = Array.IndexOf(BracketTypesSST, subtype);
                        }
                        else
                        {
                            index = Array.IndexOf(BracketTypesSTY, type);
                        }
                        // A type or subtype not found in the tables leaves the combo box as it is.
                        if (index > -1)
                        {
                            // The type handler still runs and rearranges the controls, but with
                            // DisableCallbacks set it does not write to the Sgroup or reset the
                            // SRU label.
                            this.DisableCallbacks = true;
                            this.BracketTypeComboBox.SelectedIndex = index;
                            this.DisableCallbacks = false;
                        }
                    }
                }
                if (property == null || property == Sgroup.CONNECTIVITY)
                {
                    string conn = sgroup.Connectivity;
                    // Null, empty, "HT" and any unknown value all select index 0, head to tail.
                    int index = 0;
                    if (conn != null && conn.Length > 0)
                    {
                        if (conn.Equals("HH"))
                        {
                            index = 1;
                        }
                        else if (conn.Equals("EU"))
                        {
                            index = 2;
                        }
                    }
                    this.DisableCallbacks = true;
                    this.PolymerRepeatPatternComboBox.SelectedIndex = index;
                    this.DisableCallbacks = false;
                }
                if (property == null || property == Sgroup.COMPONENTORDER)
                {
                    // The order field is filled only for component Sgroups; 0 is shown as "none".
                    if (sgroup.Type.Equals("COM"))
                    {
                        this.DisableCallbacks = true;
                        if (sgroup.ComponentOrder == 0)
                        {
                            this.ComponentOrderTextField.Text = "none";
                        }
                        else
                        {
                            this.ComponentOrderTextField.Text = sgroup.ComponentOrder.ToString();
                        }
                        this.DisableCallbacks = false;
                    }
                }
                if (sgroup.Type.Equals("SRU"))
                {
                    if (sgroup.Text != null && sgroup.Text.Length > 0)
                    {
                        this.DisableCallbacks = true;
                        this.SRULabelTextBox.Text = sgroup.Text;
                        this.DisableCallbacks = false;
                    }
                }
                else if (sgroup.Type.Equals("MUL"))
                {
                    // A positive multiplier selects fixed-count mode; otherwise a non-empty
                    // variable-repeat string selects variable mode, and if both are empty the
                    // controls keep their values.
                    if (sgroup.MultGroupMultiplier > 0)
                    {
                        DisableCallbacks = true;
                        this.radio_repeatCount.Checked = true;
                        MultipleSgroupNmericUpDown.Value = sgroup.MultGroupMultiplier;
                        DisableCallbacks = false;
                    }
                    else if (sgroup.MultGroupVariableRepeat.Length > 0)
                    {
                        DisableCallbacks = true;
                        this.radio_variableRepeat.Checked = true;
                        MultipleVariableText.Text = sgroup.MultGroupVariableRepeat;
                        DisableCallbacks = false;
                    }
                }
                if (property == null || property == Sgroup.BRACKETSTYLE)
                {
                    this.DisableCallbacks = true;
                    // BracketStyle is used directly as the combo index: 0 square, 1 round.
                    this.BracketStyleComboBox.SelectedIndex = sgroup.BracketStyle;
                    this.DisableCallbacks = false;
                }
                this.ResumeLayout();
                UpdatingDialog = false;
            }
        }

        /// <summary>
        /// Set by UpdateDialog around every control change it makes; each handler checks it and
        /// skips writing to the Sgroup, so copying values in does not create undo blocks.
        /// </summary>
        bool DisableCallbacks = false;
        /// <summary>
        /// True for the whole of UpdateDialog; UpdateSgroup checks it so that the two directions of
        /// copying do not feed each other.
        /// </summary>
        bool UpdatingDialog = false;

        /// <summary>
        /// Pushes the dialog's current state into the tool's Sgroup: first type with its dependent
        /// properties, then repeat pattern, then bracket style.
        /// </summary>
        public void UpdateSgroup()
        {
            this.SuspendLayout();
            if (!UpdatingDialog)
            {
                // brackettool.sgroup must be set here; HasProperty is called on it without a null
                // check.
                Sgroup sgroup = brackettool.sgroup;

                bool crossingbondpresent = sgroup.HasProperty(Sgroup.CROSSINGBONDLIST);
                // The flip buttons need both a visible repeat-pattern combo and a crossing-bond
                // list on the Sgroup.
                radioButtonFlip.Visible = radioButtonNoFlip.Visible = (PolymerRepeatPatternComboBox.Visible && crossingbondpresent);

                // The type goes first, because UpdateSgroupRepeatPattern decides from the type
                // just written whether connectivity is kept.
                UpdateSgroupType(sgroup);
                UpdateSgroupRepeatPattern(sgroup);
                UpdateSgroupBracketStyle(sgroup);

                this.ResumeLayout();
            }
        }

        private void UpdateSgroupRepeatPattern(Sgroup sgroup)
        {
            string connectivity;
            switch (this.PolymerRepeatPatternComboBox.SelectedIndex)
            {
                // Any unexpected index, including -1, falls through to head to tail.
                case 0:
                default:
                    connectivity = "HT";
                    break;
                case 1:
                    connectivity = "HH";
                    break;
                case 2:
                    connectivity = "EU";
                    break;
            }
            // Flip has no meaning for the "either, unknown" pattern, so the radio buttons are
            // disabled at index 2.
            radioButtonNoFlip.Enabled = radioButtonFlip.Enabled = PolymerRepeatPatternComboBox.SelectedIndex != 2;
            // These types carry no connectivity: an existing value is removed and the method
            // returns, and none is added.
            if (sgroup.Type.Equals("COM") || sgroup.Type.Equals("GEN") || sgroup.Type.Equals("MER") || sgroup.Type.Equals("FOR") || sgroup.Type.Equals("MIX") || sgroup.Type.Equals("MON") || sgroup.Type.Equals("MUL"))
            {
                if (sgroup.HasProperty(Sgroup.CONNECTIVITY))
                {
                    sgroup.RemoveProperty(Sgroup.CONNECTIVITY);
                    return;
                }
            }
            else if (!connectivity.Equals(sgroup.Connectivity))
            {
                // Written only when it differs, so an unchanged pattern causes no property change.
                sgroup.Connectivity = connectivity;
            }
        }

        private void UpdateSgroupType(Sgroup sgroup)
        {
            // -1 means no type is selected, and then the Sgroup is left alone.
            if (this.BracketTypeComboBox.SelectedIndex >= 0)
            {
                string type = BracketTypesSTY[this.BracketTypeComboBox.SelectedIndex];   //cache these value for calcs in debug mode
                // Type is assigned only on a real change; the later checks read sgroup.Type again,
                // so they see the value just set.
                if (!sgroup.Type.Equals(type))
                {
                    sgroup.Type = type;
                }
                if (type.Equals("COP"))
                {
                    string subtype = BracketTypesSST[this.BracketTypeComboBox.SelectedIndex];
                    if (sgroup.Subtype == null || !sgroup.Subtype.Equals(type))
                    {
                        // For the plain copolymer entry at index 2, BracketTypesSST holds null, so
                        // a plain copolymer gets a null subtype.
                        sgroup.Subtype = subtype;
                    }
                }
                else if (sgroup.Subtype != null && sgroup.Subtype.Length >= 0)
                {
                    // Subtypes belong only to copolymers and are dropped for every other type.
                    sgroup.RemoveProperty(Sgroup.SUBTYPE);
                }
                if (sgroup.Type.Equals("SRU"))
                {
                    // An SRU Sgroup takes its label from the text box; other types lose any TEXT
                    // property.
                    if (sgroup.Text == null || !sgroup.Text.Equals(this.SRULabelTextBox.Text))
                    {
                        sgroup.Text = this.SRULabelTextBox.Text;
                    }
                }
                else if (sgroup.HasProperty(Sgroup.TEXT))
                {
                    sgroup.RemoveProperty(Sgroup.TEXT);
                }
                // The same seven types without a repeat pattern as in UpdateSgroupRepeatPattern;
                // other types get the pattern currently chosen in the combo if they have none.
                if (sgroup.Type.Equals("COM") || sgroup.Type.Equals("GEN") || sgroup.Type.Equals("MER") || sgroup.Type.Equals("FOR") || sgroup.Type.Equals("MIX") || sgroup.Type.Equals("MON") || sgroup.Type.Equals("MUL"))
                {
                    //If the Sgroup has connectivity property, remove it because it does not apply to this Sgroup type
                    if (sgroup.HasProperty(Sgroup.CONNECTIVITY))
                    {
                        sgroup.RemoveProperty(Sgroup.CONNECTIVITY);
                    }
                }
                else if (!sgroup.HasProperty(Sgroup.CONNECTIVITY))
                {
                    //If the Sgroup does not have connectivity property, create one with the default PolymerRepeatPatternsValues value
                    sgroup.Connectivity = PolymerRepeatPatternsValues[this.PolymerRepeatPatternComboBox.SelectedIndex];
                }
                // Text that does not parse, for example "none", throws and is stored as order 0.
                if (sgroup.Type.Equals("COM"))
                {
                    try
                    {
                        string text = this.ComponentOrderTextField.Text;
                        sgroup.ComponentOrder = Convert.ToInt32(text);
                    }
                    catch
                    {
                        sgroup.ComponentOrder = 0;
                    }
                }
                else if (sgroup.HasProperty(Sgroup.COMPONENTORDER))
                {
                    sgroup.RemoveProperty(Sgroup.COMPONENTORDER);
                }
                if (sgroup.Type.Equals("MUL"))
                {
                    // radioButton2_CheckedChanged enables the count control only in fixed-count
                    // mode, so Enabled tells which of the two values to store.
                    if (this.MultipleSgroupNmericUpDown.Enabled)
                    {
                        sgroup.MultGroupMultiplier = (int)this.MultipleSgroupNmericUpDown.Value;
                        return;
                    }
                    sgroup.MultGroupVariableRepeat = this.MultipleVariableText.Text;
                    return;
                }
                else if (sgroup.HasProperty(Sgroup.MULTIPLE_GROUP_MULTIPLIER))
                {
                    // A non-multiple Sgroup loses its multiplier. The early returns above mean
                    // this runs only for non-MUL types.
                    sgroup.RemoveProperty(Sgroup.MULTIPLE_GROUP_MULTIPLIER);
                }
            }
        }

        private void UpdateSgroupBracketStyle(Sgroup sgroup)
        {
            //Only update Bracket Style from GUI.
            //If there is no bracket style, then it does not need to be deleted
            if (this.BracketStyleComboBox.SelectedIndex != sgroup.BracketStyle)
            {
                // The combo index is stored as the style value, and only when it differs from the
                // current one.
                sgroup.BracketStyle = this.BracketStyleComboBox.SelectedIndex;
            }
        }
        #endregion

        private void BracketToolDialog2_FormClosing(object sender, FormClosingEventArgs e)
        {
            // Only a close started by the user reverts the Sgroup and keeps the form alive; other
            // close reasons let the form close.
            bool userclosing = e.CloseReason == CloseReason.UserClosing;
            // No warning here: closing with no current Sgroup should simply hide the dialog.
            DoCancel(false, userclosing);

            // clicking x is same as hitting escape.
            if (userclosing)
            {
                brackettool.RemoveInvalidSgroups();
                // set sgroup to null.
                if (brackettool.sgroup != null)
                {
                    brackettool.sgroup = null;
                }
                brackettool.RemoveHighlight();
                // Cancelling the close and hiding keeps this form instance, with its tool link,
                // for later use.
                e.Cancel = true;
                if (Owner != null)
                {
                    // added this to get Editor to regain focus when dialog is hidden.
                    Owner.Focus();
                }
                this.Hide();
            }
        }
        private void ComponentOrderValidating(object sender, System.ComponentModel.CancelEventArgs e)
        {
            // update sgroup when the user changes the control.
            Cancel.Enabled = true;
            if (!DisableCallbacks)
            {
                UpdateDialogEnabled = false;
                if (brackettool != null && brackettool.sgroup != null)
                {
                    // -1 marks invalid input; 0 means no order, shown as "none".
                    int comporder = -1;
                    // "none" is compared without regard to case, so "None" and "NONE" also clear
                    // the order.
                    if (string.Compare("none", ComponentOrderTextField.Text, true) == 0)
                    {
                        comporder = 0;
                    }
                    else
                    {
                        try
                        {
                            comporder = Convert.ToInt32(ComponentOrderTextField.Text);
                            // A typed 0 is rewritten to "none", so 0 and "none" look the same.
                            if (comporder == 0)
                            {
                                ComponentOrderTextField.Text = "none";
                            }
                            // Range check: for example "40000" gives -1. Text that does not parse,
                            // such as "abc", throws, is caught, and leaves the value at -1.
                            if (comporder < 0 || comporder > 32767)
                            {
                                comporder = -1;
                            }
                        }
                        catch
                        {
                        }
                    }
                    if (comporder == -1)
                    {
                        errorProvider1.SetError(ComponentOrderTextField, "order can be \"none\" or a number in [1;32767].");
                    }
                    else
                    {
                        errorProvider1.SetError(ComponentOrderTextField, string.Empty);
                        int curorder = brackettool.sgroup.ComponentOrder;
                        int myorder = comporder;
                        // The Sgroup is written only when the order really changes, so leaving the
                        // field without an edit adds no undo step.
                        if (curorder != myorder)
                        {
                            bool createundoblock = !brackettool.Editor.UndoManager.Running;
                            if (createundoblock)
                            {
                                // The undo label says set, remove or change, depending on whether
                                // the old or the new order is 0.
                                if (curorder == 0)
                                {
                                    brackettool.Editor.BeginUndoBlock("Edit bracket. set order label to " + myorder);
                                }
                                else if (myorder == 0)
                                {
                                    brackettool.Editor.BeginUndoBlock("Edit bracket. remove order label (was " + curorder + ")");
                                }
                                else
                                {
                                    brackettool.Editor.BeginUndoBlock("Edit bracket. change order label from " + brackettool.sgroup.ComponentOrder + " to " + ComponentOrderTextField.Text);
                                }
                            }
                            brackettool.sgroup.ComponentOrder = myorder;
                            if (createundoblock)
                            {
                                brackettool.Editor.EndUndoBlock();
                            }
                            brackettool.Editor.Renderer.ValidateAllObjects();
                            if (brackettool.Editor.Renderer != null)
                                brackettool.Editor.Renderer.Refresh();
                        }
                    }
                }
                UpdateDialogEnabled = true;
            }
        }

        private void BracketStyleComboBox_SelectedIndexChanged(object sender, EventArgs e)
        {
            // update sgroup when the user changes the control.
            Cancel.Enabled = true;
            if (!DisableCallbacks)
            {
                UpdateDialogEnabled = false;
                if (brackettool != null && brackettool.sgroup != null)
                {
                    bool createundoblock = !brackettool.Editor.UndoManager.Running;
                    if (createundoblock)
                    {
                        // The old style name is taken from BracketStyles using the Sgroup's stored
                        // style as the index.
                        brackettool.Editor.BeginUndoBlock("Edit bracket. change bracket style from " + BracketToolDialog2.BracketStyles[brackettool.sgroup.BracketStyle] + "to " + BracketStyleComboBox.Text);
                    }
                    brackettool.sgroup.BracketStyle = this.BracketStyleComboBox.SelectedIndex;
                    if (createundoblock)
                    {
                        brackettool.Editor.EndUndoBlock();
                    }
                    brackettool.Editor.Renderer.ValidateAllObjects();
                    if (brackettool.Editor.Renderer != null)
                        brackettool.Editor.Renderer.Refresh();
                }
                UpdateDialogEnabled = true;
            }
        }

        private void button1_Click(object sender, EventArgs e)
        {
            // OK only hides the dialog; unlike Apply, it does not release the Sgroup or remove the
            // highlight.
            brackettool.HideTheDialog();
        }

        /// <summary>
        /// Checks a comma list of integers and integer ranges and writes it, tidied, to the Sgroup.
        /// For example, " 3, 5 ,6 - 8" becomes "3,5,6-8". "5-" and "-5" fail because one side of
        /// the range does not parse.
        /// </summary>
        private void MultipleVariableText_TextChanged(object sender, EventArgs e)
        {
            string text = MultipleVariableText.Text;
            // Empty text shows a hint and leaves the Sgroup's variable repeat as it was.
            if (text == string.Empty)
            {
                errorProvider2.SetError(MultipleVariableText, "Enter comma-delimited list of number or range.(e.g. 3,5,6-8)");
                return;
            }
            string[] tokens = text.Split(new char[] { ',' });
            bool formatValid = true;
            string newValue = string.Empty;

            foreach (string token in tokens)
            {
                string t = token.Trim();
                if (newValue != string.Empty)
                {
                    newValue += ",";
                }
                int index = t.IndexOf('-');
                // A dash counts as a range only when something follows it; "5-" goes to the
                // single-number branch below, where it fails to parse.
                if (index >= 0 && t.Length > index + 1)
                {
                    string rangeStart = t.Substring(0, index);
                    string rangeEnd = t.Substring(index + 1, t.Length - index - 1);
                    rangeStart = rangeStart.Trim();
                    rangeEnd = rangeEnd.Trim();
                    int n1, n2;
                    if (!int.TryParse(rangeStart, out n1) || !int.TryParse(rangeEnd, out n2))
                    {
                        errorProvider2.SetError(MultipleVariableText, "Only number or number range(e.g. 3-5) is allowed");
                        formatValid = false;
                        break;
                    }
                    else
                    {
                        newValue = newValue + rangeStart + "-" + rangeEnd;
                    }
                }
                else
                {
                    int n;
                    // An empty token, as in "3,,5", is accepted and kept, giving "3,,5".
                    if (t != string.Empty && !int.TryParse(t, out n))
                    {
                        errorProvider2.SetError(MultipleVariableText, "Only number or number range(e.g. 3-5) is allowed");
                        formatValid = false;
                        break;
                    }
                    else
                    {
                        newValue += t;
                    }
                }
            }
            // A trailing comma, as in "3,", leaves the Sgroup unchanged and sets no error.
            if (formatValid && newValue.Length > 0 && !newValue.EndsWith(","))
            {
                errorProvider2.Clear();
                UpdateMultipleRepeatNumber(newValue);
            }
        }

        private void radioButton2_CheckedChanged(object sender, EventArgs e)
        {
            if (radio_variableRepeat.Checked == true)
            {
                MultipleVariableText.Enabled = true;
                if (MultipleVariableText.Text.Length <= 0)
                {
                    errorProvider2.SetError(MultipleVariableText, "Enter comma-delimited list of number or range.(e.g. 3,5,6-8)");
                }
                MultipleSgroupNmericUpDown.Enabled = false;
                // Switching to variable mode writes the text already in the box, so the Sgroup
                // follows the mode at once.
                this.MultipleVariableText_TextChanged(sender, e);
            }
            else
            {
                errorProvider2.Clear();
                MultipleVariableText.Enabled = false;
                MultipleSgroupNmericUpDown.Enabled = true;
                // Switching back writes the current count, which also clears the variable-repeat
                // string.
                this.RepeatCountValueChanged(sender, e);
            }
        }

        /// <summary>
        /// The member order matches BracketTypes and BracketTypesSTY index for index; noType is the
        /// "generic ( )" entry, with type GEN.
        /// </summary>
        private enum EnumBracketType
        {
            anyPolymer = 0,
            component,
            copolymer,
            copolymerAlt,
            copolymerBlk,
            copolymerRand,
            crossLink,
            noType,
            graft,
            mer,
            mixtureOrdered,
            mixtureUnordered,
            modification,
            monomer,
            multipleSgroup,
            SRU
        }

        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.Container components = null;

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            // components holds the two error providers and the tooltip, which are disposed with
            // the form.
            if (disposing && components != null)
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
            this.components = new System.ComponentModel.Container();
            this.label1 = new System.Windows.Forms.Label();
            this.BracketTypeComboBox = new System.Windows.Forms.ComboBox();
            this.SRULabel = new System.Windows.Forms.Label();
            this.label3 = new System.Windows.Forms.Label();
            this.label4 = new System.Windows.Forms.Label();
            this.PolymerRepeatPatternComboBox = new System.Windows.Forms.ComboBox();
            this.BracketStyleComboBox = new System.Windows.Forms.ComboBox();
            this.SRULabelTextBox = new System.Windows.Forms.TextBox();
            this.ApplyButton = new System.Windows.Forms.Button();
            this.errorProvider1 = new System.Windows.Forms.ErrorProvider(this.components);
            this.OrderLabel = new System.Windows.Forms.Label();
            this.MultipleSgroupLabel = new System.Windows.Forms.Label();
            this.MultipleSgroupNmericUpDown = new System.Windows.Forms.NumericUpDown();
            this.radioButtonFlip = new System.Windows.Forms.RadioButton();
            this.radioButtonNoFlip = new System.Windows.Forms.RadioButton();
            this.Cancel = new System.Windows.Forms.Button();
            this.ComponentOrderTextField = new System.Windows.Forms.TextBox();
            this.button1 = new System.Windows.Forms.Button();
            this.toolTip1 = new System.Windows.Forms.ToolTip(this.components);
            this.MultipleVaiableLabel = new System.Windows.Forms.Label();
            this.MultipleVariableText = new System.Windows.Forms.TextBox();
            this.MultipleQueryLabel = new System.Windows.Forms.Label();
            this.errorProvider2 = new System.Windows.Forms.ErrorProvider(this.components);
            this.radio_variableRepeat = new System.Windows.Forms.RadioButton();
            this.radio_repeatCount = new System.Windows.Forms.RadioButton();
            ((System.ComponentModel.ISupportInitialize)(this.errorProvider1)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.MultipleSgroupNmericUpDown)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.errorProvider2)).BeginInit();
            this.SuspendLayout();
            // 
            // label1
            // 
            this.label1.AutoSize = true;
            this.label1.Location = new System.Drawing.Point(13, 6);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(71, 13);
            this.label1.TabIndex = 0;
            this.label1.Text = "Bracket Type";
            // 
            // BracketTypeComboBox
            // 
            this.BracketTypeComboBox.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.BracketTypeComboBox.FormattingEnabled = true;
            this.BracketTypeComboBox.Location = new System.Drawing.Point(16, 25);
            this.BracketTypeComboBox.Name = "BracketTypeComboBox";
            this.BracketTypeComboBox.Size = new System.Drawing.Size(143, 21);
            this.BracketTypeComboBox.TabIndex = 1;
            this.BracketTypeComboBox.SelectedValueChanged += new System.EventHandler(this.BracketTypeComboBox_TextChanged);
            // 
            // SRULabel
            // 
            this.SRULabel.AutoSize = true;
            this.SRULabel.Location = new System.Drawing.Point(280, 6);
            this.SRULabel.Name = "SRULabel";
            this.SRULabel.Size = new System.Drawing.Size(59, 13);
            this.SRULabel.TabIndex = 2;
            this.SRULabel.Text = "SRU Label";
            // 
            // label3
            // 
            this.label3.AutoSize = true;
            this.label3.Location = new System.Drawing.Point(251, 71);
            this.label3.Name = "label3";
            this.label3.Size = new System.Drawing.Size(70, 13);
            this.label3.TabIndex = 3;
            this.label3.Text = "Bracket Style";
            // 
            // label4
            // 
            this.label4.AutoSize = true;
            this.label4.Location = new System.Drawing.Point(16, 70);
            this.label4.Name = "label4";
            this.label4.Size = new System.Drawing.Size(119, 13);
            this.label4.TabIndex = 4;
            this.label4.Text = "Polymer Repeat Pattern";
            // 
            // PolymerRepeatPatternComboBox
            // 
            this.PolymerRepeatPatternComboBox.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.PolymerRepeatPatternComboBox.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.PolymerRepeatPatternComboBox.FormattingEnabled = true;
            this.PolymerRepeatPatternComboBox.Location = new System.Drawing.Point(19, 89);
            this.PolymerRepeatPatternComboBox.Name = "PolymerRepeatPatternComboBox";
            this.PolymerRepeatPatternComboBox.Size = new System.Drawing.Size(140, 21);
            this.PolymerRepeatPatternComboBox.TabIndex = 6;
            this.PolymerRepeatPatternComboBox.SelectedIndexChanged += new System.EventHandler(this.PolymerRepeatPatternChanged);
            // 
            // BracketStyleComboBox
            // 
            this.BracketStyleComboBox.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.BracketStyleComboBox.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.BracketStyleComboBox.FormattingEnabled = true;
            this.BracketStyleComboBox.Location = new System.Drawing.Point(254, 90);
            this.BracketStyleComboBox.Name = "BracketStyleComboBox";
            this.BracketStyleComboBox.Size = new System.Drawing.Size(93, 21);
            this.BracketStyleComboBox.TabIndex = 7;
            this.BracketStyleComboBox.SelectedIndexChanged += new System.EventHandler(this.BracketStyleComboBox_SelectedIndexChanged);
            // 
            // SRULabelTextBox
            // 
            this.SRULabelTextBox.Location = new System.Drawing.Point(283, 25);
            this.SRULabelTextBox.MaxLength = 1;
            this.SRULabelTextBox.Name = "SRULabelTextBox";
            this.SRULabelTextBox.Size = new System.Drawing.Size(46, 20);
            this.SRULabelTextBox.TabIndex = 8;
            this.SRULabelTextBox.Text = "n";
            this.SRULabelTextBox.TextChanged += new System.EventHandler(this.SRULabelTextBox_TextChanged);
            // 
            // ApplyButton
            // 
            this.ApplyButton.DialogResult = System.Windows.Forms.DialogResult.OK;
            this.ApplyButton.Location = new System.Drawing.Point(150, 138);
            this.ApplyButton.Name = "ApplyButton";
            this.ApplyButton.Size = new System.Drawing.Size(71, 23);
            this.ApplyButton.TabIndex = 9;
            this.ApplyButton.Text = "&Apply";
            this.toolTip1.SetToolTip(this.ApplyButton, "Create/Select an Sgroup");
            this.ApplyButton.UseVisualStyleBackColor = true;
            this.ApplyButton.Click += new System.EventHandler(this.OKButton_Click);
            // 
            // errorProvider1
            // 
            this.errorProvider1.ContainerControl = this;
            // 
            // OrderLabel
            // 
            this.OrderLabel.AutoSize = true;
            this.OrderLabel.Location = new System.Drawing.Point(282, 6);
            this.OrderLabel.Name = "OrderLabel";
            this.OrderLabel.Size = new System.Drawing.Size(33, 13);
            this.OrderLabel.TabIndex = 11;
            this.OrderLabel.Text = "Order";
            this.OrderLabel.Visible = false;
            // 
            // MultipleSgroupLabel
            // 
            this.MultipleSgroupLabel.AutoSize = true;
            this.MultipleSgroupLabel.Location = new System.Drawing.Point(181, 6);
            this.MultipleSgroupLabel.Name = "MultipleSgroupLabel";
            this.MultipleSgroupLabel.Size = new System.Drawing.Size(73, 13);
            this.MultipleSgroupLabel.TabIndex = 13;
            this.MultipleSgroupLabel.Text = "Repeat Count";
            this.MultipleSgroupLabel.Visible = false;
            // 
            // MultipleSgroupNmericUpDown
            // 
            this.MultipleSgroupNmericUpDown.Location = new System.Drawing.Point(184, 26);
            this.MultipleSgroupNmericUpDown.Maximum = new decimal(new int[] {
            32767,
            0,
            0,
            0});
            this.MultipleSgroupNmericUpDown.Minimum = new decimal(new int[] {
            1,
            0,
            0,
            0});
            this.MultipleSgroupNmericUpDown.Name = "MultipleSgroupNmericUpDown";
            this.MultipleSgroupNmericUpDown.Size = new System.Drawing.Size(65, 20);
            this.MultipleSgroupNmericUpDown.TabIndex = 15;
            this.MultipleSgroupNmericUpDown.Value = new decimal(new int[] {
            1,
            0,
            0,
            0});
            this.MultipleSgroupNmericUpDown.Visible = false;
            this.MultipleSgroupNmericUpDown.ValueChanged += new System.EventHandler(this.RepeatCountValueChanged);
            // 
            // radioButtonFlip
            // 
            this.radioButtonFlip.AutoSize = true;
            this.radioButtonFlip.Cursor = System.Windows.Forms.Cursors.Default;
            this.radioButtonFlip.Location = new System.Drawing.Point(166, 72);
            this.radioButtonFlip.Name = "radioButtonFlip";
            this.radioButtonFlip.Size = new System.Drawing.Size(41, 17);
            this.radioButtonFlip.TabIndex = 16;
            this.radioButtonFlip.TabStop = true;
            this.radioButtonFlip.Text = "Flip";
            this.radioButtonFlip.UseVisualStyleBackColor = true;
            this.radioButtonFlip.Visible = false;
            this.radioButtonFlip.CheckedChanged += new System.EventHandler(this.FlipNoFlipCheckedChanged);
            // 
            // radioButtonNoFlip
            // 
            this.radioButtonNoFlip.AutoSize = true;
            this.radioButtonNoFlip.Location = new System.Drawing.Point(166, 96);
            this.radioButtonNoFlip.Name = "radioButtonNoFlip";
            this.radioButtonNoFlip.Size = new System.Drawing.Size(58, 17);
            this.radioButtonNoFlip.TabIndex = 17;
            this.radioButtonNoFlip.TabStop = true;
            this.radioButtonNoFlip.Text = "No Flip";
            this.radioButtonNoFlip.UseVisualStyleBackColor = true;
            this.radioButtonNoFlip.Visible = false;
            this.radioButtonNoFlip.CheckedChanged += new System.EventHandler(this.FlipNoFlipCheckedChanged);
            // 
            // Cancel
            // 
            this.Cancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.Cancel.Location = new System.Drawing.Point(282, 138);
            this.Cancel.Name = "Cancel";
            this.Cancel.Size = new System.Drawing.Size(71, 23);
            this.Cancel.TabIndex = 18;
            this.Cancel.Text = "&Cancel";
            this.Cancel.UseVisualStyleBackColor = true;
            this.Cancel.Click += new System.EventHandler(this.CancelPressed);
            // 
            // ComponentOrderTextField
            // 
            this.ComponentOrderTextField.Location = new System.Drawing.Point(283, 21);
            this.ComponentOrderTextField.Name = "ComponentOrderTextField";
            this.ComponentOrderTextField.Size = new System.Drawing.Size(65, 20);
            this.ComponentOrderTextField.TabIndex = 19;
            this.ComponentOrderTextField.Visible = false;
            this.ComponentOrderTextField.Validating += new System.ComponentModel.CancelEventHandler(this.ComponentOrderValidating);
            // 
            // button1
            // 
            this.button1.Location = new System.Drawing.Point(19, 138);
            this.button1.Name = "button1";
            this.button1.Size = new System.Drawing.Size(71, 23);
            this.button1.TabIndex = 20;
            this.button1.Text = "&OK";
            this.toolTip1.SetToolTip(this.button1, "Hide Dialog");
            this.button1.UseVisualStyleBackColor = true;
            this.button1.Click += new System.EventHandler(this.button1_Click);
            // 
            // MultipleVaiableLabel
            // 
            this.MultipleVaiableLabel.AutoSize = true;
            this.MultipleVaiableLabel.Location = new System.Drawing.Point(272, 6);
            this.MultipleVaiableLabel.Name = "MultipleVaiableLabel";
            this.MultipleVaiableLabel.Size = new System.Drawing.Size(83, 13);
            this.MultipleVaiableLabel.TabIndex = 13;
            this.MultipleVaiableLabel.Text = "Variable Repeat";
            this.MultipleVaiableLabel.Visible = false;
            // 
            // MultipleVariableText
            // 
            this.MultipleVariableText.Location = new System.Drawing.Point(277, 25);
            this.MultipleVariableText.Name = "MultipleVariableText";
            this.MultipleVariableText.Size = new System.Drawing.Size(65, 20);
            this.MultipleVariableText.TabIndex = 19;
            this.MultipleVariableText.Visible = false;
            this.MultipleVariableText.TextChanged += new System.EventHandler(this.MultipleVariableText_TextChanged);
            this.MultipleVariableText.Validating += new System.ComponentModel.CancelEventHandler(this.ComponentOrderValidating);
            // 
            // MultipleQueryLabel
            // 
            this.MultipleQueryLabel.AutoSize = true;
            this.MultipleQueryLabel.Location = new System.Drawing.Point(284, 47);
            this.MultipleQueryLabel.Name = "MultipleQueryLabel";
            this.MultipleQueryLabel.Size = new System.Drawing.Size(63, 13);
            this.MultipleQueryLabel.TabIndex = 13;
            this.MultipleQueryLabel.Text = "(Query only)";
            this.MultipleQueryLabel.Visible = false;
            // 
            // errorProvider2
            // 
            this.errorProvider2.ContainerControl = this;
            // 
            // radio_variableRepeat
            // 
            this.radio_variableRepeat.AutoSize = true;
            this.radio_variableRepeat.Location = new System.Drawing.Point(260, 6);
            this.radio_variableRepeat.Name = "radio_variableRepeat";
            this.radio_variableRepeat.Size = new System.Drawing.Size(14, 13);
            this.radio_variableRepeat.TabIndex = 22;
            this.radio_variableRepeat.TabStop = true;
            this.radio_variableRepeat.UseVisualStyleBackColor = true;
            this.radio_variableRepeat.Visible = false;
            // 
            // radio_repeatCount
            // 
            this.radio_repeatCount.AutoSize = true;
            this.radio_repeatCount.Location = new System.Drawing.Point(168, 6);
            this.radio_repeatCount.Name = "radio_repeatCount";
            this.radio_repeatCount.Size = new System.Drawing.Size(14, 13);
            this.radio_repeatCount.TabIndex = 23;
            this.radio_repeatCount.TabStop = true;
            this.radio_repeatCount.UseVisualStyleBackColor = true;
            this.radio_repeatCount.Visible = false;
            this.radio_repeatCount.CheckedChanged += new System.EventHandler(this.radioButton2_CheckedChanged);
            // 
            // BracketToolDialog2
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.CancelButton = this.Cancel;
            this.ClientSize = new System.Drawing.Size(359, 172);
            this.Controls.Add(this.radio_repeatCount);
            this.Controls.Add(this.radio_variableRepeat);
            this.Controls.Add(this.button1);
            this.Controls.Add(this.MultipleVariableText);
            this.Controls.Add(this.ComponentOrderTextField);
            this.Controls.Add(this.Cancel);
            this.Controls.Add(this.radioButtonNoFlip);
            this.Controls.Add(this.radioButtonFlip);
            this.Controls.Add(this.MultipleSgroupNmericUpDown);
            this.Controls.Add(this.MultipleQueryLabel);
            this.Controls.Add(this.MultipleVaiableLabel);
            this.Controls.Add(this.MultipleSgroupLabel);
            this.Controls.Add(this.OrderLabel);
            this.Controls.Add(this.ApplyButton);
            this.Controls.Add(this.SRULabelTextBox);
            this.Controls.Add(this.BracketStyleComboBox);
            this.Controls.Add(this.PolymerRepeatPatternComboBox);
            this.Controls.Add(this.label4);
            this.Controls.Add(this.label3);
            this.Controls.Add(this.SRULabel);
            this.Controls.Add(this.BracketTypeComboBox);
            this.Controls.Add(this.label1);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedToolWindow;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "BracketToolDialog2";
            this.ShowIcon = false;
            this.ShowInTaskbar = false;
            this.SizeGripStyle = System.Windows.Forms.SizeGripStyle.Hide;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = "Sgroup Bracket Properties";
            this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.BracketToolDialog2_FormClosing);
            ((System.ComponentModel.ISupportInitialize)(this.errorProvider1)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.MultipleSgroupNmericUpDown)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.errorProvider2)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();

        }
    }
}
