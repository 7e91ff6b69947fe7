/*
 * Dialog for editing a data Sgroup's field description, search operator, data value and tag, where
 * the tag is a one-character text plus a position picked in TagComboBox. The constructor builds
 * the controls and then fills TagComboBox from TagPositionLabels. The two static helpers convert
 * between a combo index and a stored position value through the parallel label and value arrays.
 * ResetValues clears the text fields and sets the operator back to none.
 */
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using CALSARIX.Draw.Gui;
using CALSARIX.Draw.Editor.Gui;

namespace CALSARIX.Draw.Modules.Editor.Dialogs
{
    public class SimpleDataSgroupDialog : PropertiesDialog		
    {
        private System.ComponentModel.IContainer components;
        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.Label label2;
        private System.Windows.Forms.Button buttonOK;
        private System.Windows.Forms.Button buttonCancel;
        private System.Windows.Forms.Label label3;
        internal System.Windows.Forms.TextBox textBoxFieldDesc;
        internal System.Windows.Forms.TextBox textBoxTag;
        internal System.Windows.Forms.TextBox textBoxData;
        private System.Windows.Forms.GroupBox groupBox1;
        internal System.Windows.Forms.ComboBox TagComboBox;
        internal System.Windows.Forms.ComboBox OperatorComboBox;
        
        protected override void Dispose( bool disposing )
        {
            if( disposing )
            {
                if( (components != null) )
                    components.Dispose();
            }
            base.Dispose( disposing );
        }

        #region Windows Form Designer generated code

        private void InitializeComponent()
        {
            this.textBoxFieldDesc = new System.Windows.Forms.TextBox();
            this.label1 = new System.Windows.Forms.Label();
            this.label2 = new System.Windows.Forms.Label();
            this.textBoxData = new System.Windows.Forms.TextBox();
            this.buttonOK = new System.Windows.Forms.Button();
            this.buttonCancel = new System.Windows.Forms.Button();
            this.label3 = new System.Windows.Forms.Label();
            this.textBoxTag = new System.Windows.Forms.TextBox();
            this.TagComboBox = new System.Windows.Forms.ComboBox();
            this.groupBox1 = new System.Windows.Forms.GroupBox();
            this.OperatorComboBox = new System.Windows.Forms.ComboBox();
            this.groupBox1.SuspendLayout();
            this.SuspendLayout();
            // 
            // textBoxFieldDesc
            // 
            this.textBoxFieldDesc.Location = new System.Drawing.Point(95, 10);
            this.textBoxFieldDesc.MaxLength = 30;
            this.textBoxFieldDesc.Name = "textBoxFieldDesc";
            this.textBoxFieldDesc.Size = new System.Drawing.Size(187, 20);
            this.textBoxFieldDesc.TabIndex = 0;
            // 
            // label1
            // 
            this.label1.AutoSize = true;
            this.label1.Location = new System.Drawing.Point(4, 13);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(85, 13);
            this.label1.TabIndex = 1;
            this.label1.Text = "Field Description";
            // 
            // label2
            // 
            this.label2.AutoSize = true;
            this.label2.Location = new System.Drawing.Point(4, 61);
            this.label2.Name = "label2";
            this.label2.Size = new System.Drawing.Size(30, 13);
            this.label2.TabIndex = 2;
            this.label2.Text = "Data";
            // 
            // textBoxData
            // 
            this.textBoxData.Location = new System.Drawing.Point(95, 61);
            this.textBoxData.Name = "textBoxData";
            this.textBoxData.Size = new System.Drawing.Size(187, 20);
            this.textBoxData.TabIndex = 2;
            // 
            // buttonOK
            // 
            this.buttonOK.DialogResult = System.Windows.Forms.DialogResult.OK;
            this.buttonOK.Location = new System.Drawing.Point(63, 147);
            this.buttonOK.Name = "buttonOK";
            this.buttonOK.Size = new System.Drawing.Size(75, 23);
            this.buttonOK.TabIndex = 4;
            this.buttonOK.Text = "&OK";
            this.buttonOK.UseVisualStyleBackColor = true;
            // 
            // buttonCancel
            // 
            this.buttonCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.buttonCancel.Location = new System.Drawing.Point(156, 147);
            this.buttonCancel.Name = "buttonCancel";
            this.buttonCancel.Size = new System.Drawing.Size(75, 23);
            this.buttonCancel.TabIndex = 5;
            this.buttonCancel.Text = "&Cancel";
            this.buttonCancel.UseVisualStyleBackColor = true;
            // 
            // label3
            // 
            this.label3.AutoSize = true;
            this.label3.Location = new System.Drawing.Point(4, 35);
            this.label3.Name = "label3";
            this.label3.Size = new System.Drawing.Size(85, 13);
            this.label3.TabIndex = 6;
            this.label3.Text = "Search Operator";
            // 
            // textBoxTag
            // 
            this.textBoxTag.Location = new System.Drawing.Point(88, 19);
            this.textBoxTag.MaxLength = 1;
            this.textBoxTag.Name = "textBoxTag";
            this.textBoxTag.Size = new System.Drawing.Size(22, 20);
            this.textBoxTag.TabIndex = 0;
            // 
            // TagComboBox
            // 
            this.TagComboBox.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.TagComboBox.FormattingEnabled = true;
            this.TagComboBox.Location = new System.Drawing.Point(127, 18);
            this.TagComboBox.MaxDropDownItems = 10;
            this.TagComboBox.Name = "TagComboBox";
            this.TagComboBox.Size = new System.Drawing.Size(142, 21);
            this.TagComboBox.TabIndex = 1;
            this.TagComboBox.Text = "Auto";
            // 
            // groupBox1
            // 
            this.groupBox1.Controls.Add(this.textBoxTag);
            this.groupBox1.Controls.Add(this.TagComboBox);
            this.groupBox1.Location = new System.Drawing.Point(7, 87);
            this.groupBox1.Name = "groupBox1";
            this.groupBox1.Size = new System.Drawing.Size(275, 51);
            this.groupBox1.TabIndex = 3;
            this.groupBox1.TabStop = false;
            this.groupBox1.Text = "Tag";
            // 
            // OperatorComboBox
            // 
            this.OperatorComboBox.FormattingEnabled = true;
            this.OperatorComboBox.Items.AddRange(new object[] {
            "none",
            ">",
            ">=",
            "<",
            "<=",
            "<>",
            "between",
            "contains",
            "like"});
            this.OperatorComboBox.Location = new System.Drawing.Point(95, 34);
            this.OperatorComboBox.MaxDropDownItems = 9;
            this.OperatorComboBox.Name = "OperatorComboBox";
            this.OperatorComboBox.Size = new System.Drawing.Size(121, 21);
            this.OperatorComboBox.TabIndex = 1;
            this.OperatorComboBox.Text = "none";
            // 
            // SimpleDataSgroupDialog
            // 
            this.AcceptButton = this.buttonOK;
            this.CancelButton = this.buttonCancel;
            this.ClientSize = new System.Drawing.Size(294, 181);
            this.Controls.Add(this.OperatorComboBox);
            this.Controls.Add(this.groupBox1);
            this.Controls.Add(this.label3);
            this.Controls.Add(this.buttonCancel);
            this.Controls.Add(this.buttonOK);
            this.Controls.Add(this.textBoxData);
            this.Controls.Add(this.label2);
            this.Controls.Add(this.label1);
            this.Controls.Add(this.textBoxFieldDesc);
            this.Name = "SimpleDataSgroupDialog";
            this.Text = "Data Sgroup Properties";
            this.groupBox1.ResumeLayout(false);
            this.groupBox1.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();

        }		
        #endregion

        /// <summary>
        /// Linear search of TagPositionValues; 6 gives index 5 ("Center"), and any unmatched value
        /// falls back to 0 ("Auto").
        /// </summary>
        internal static int ComboboxIndexofTagAlignmentValue(int v)
        {
            for (int i = 0; i < TagPositionValues.Length; i++)
            {
                if (TagPositionValues[i] == v)
                {
                    return i;
                }
            }
            return 0;
        }

        /// <summary>
        /// Only negative indexes are clamped, so -1 (no selection) yields 1, the "Auto" value.
        /// </summary>
        internal static int TagAlignmentValueOfComboboxIndex(int i)
        {
            if (i < 0)
            {
                i = 0;
            }
            return TagPositionValues[i];
        }

        /// <summary>
        /// Parallel arrays: the label at index i names the value at index i, so their order must
        /// stay in step.
        /// </summary>
        public static string[] TagPositionLabels = new string[] { "Auto", "Top Left", "Top Center", "Top Right", "Middle Left", "Center", "Middle Right", "Bottom Left", "Bottom Center", "Bottom Right" };
        public static int[] TagPositionValues = new int[] { 1, 2, 3, 4, 5, 6, 7, 8, 9, 10 };

        public SimpleDataSgroupDialog():base()
        {
            this.InitializeComponent();
            // Added after InitializeComponent, so combo indexes line up with TagPositionValues.
            this.TagComboBox.Items.AddRange(TagPositionLabels);
        }

        internal void ResetValues()
        { 
            this.textBoxTag.Text = this.textBoxFieldDesc.Text = this.textBoxData.Text = string.Empty;

            // Selects the "none" entry of the operator list.
            this.OperatorComboBox.SelectedItem = "none";
        }

    }
}
