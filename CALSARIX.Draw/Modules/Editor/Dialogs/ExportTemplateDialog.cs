using System;
using System.ComponentModel;
using System.Drawing;
using System.Text;
using System.Windows.Forms;
using System.IO;

using CALSARIX.Draw.Chemistry;
using CALSARIX.Draw.Chemistry.IO;
using CALSARIX.Draw.Modules.Editor;
using CALSARIX.Draw.Nodes;
using CALSARIX.Draw.Editor.Properties;
using CALSARIX.Draw.Utils;
using CALSARIX.Draw.Utils.Abbreviations;

namespace CALSARIX.Draw.Modules.Editor.Dialogs
{
    [EditorBrowsable(EditorBrowsableState.Never)]
    public class ExportTemplateDialog : Form 
	{
        internal EditorModule Editor;
        private SaveFileDialog exportTemplateDialog;
		private System.ComponentModel.IContainer components;
		private CheckedListBox checkedListBox1;
		private Label label1;
		private Button exportButton;
		private Button cancelButton;

		/// <summary>
		/// This leaves Editor null. Exporting dereferences Editor, so the EditorModule overload
		/// must be used for a working dialog.
		/// </summary>
		public ExportTemplateDialog()
		{
			InitializeComponent();
		}

        public ExportTemplateDialog(EditorModule editor)
        {
            // initilize components
            InitializeComponent();
            // dialog title
            this.Text = "Export Sequence Templates";
            this.Editor = editor;
        }

        /// <summary>
        /// Updates the contents of check list with contents of StandardAbbreviationContentTable
        /// </summary>
        void UpdateContents()
        {
            // clear list
            this.checkedListBox1.Items.Clear();
            // check if standard abbreviations is alive
            if (Sgroup.StandardAbbreviations != null)
            {
                // check the availability of tables in the standard abbreviations object
                if (Sgroup.StandardAbbreviations.StandardAbbreviationContentTable != null)
                {
                    // setup enumerator
                    System.Collections.IEnumerator en = Sgroup.StandardAbbreviations.StandardAbbreviationContentTable.Keys.GetEnumerator();
                    // move thru
                    while (en.MoveNext())
                    {
                        // get the keys out
                        string key = (string)en.Current;
                        // do custom event for AA
                        if( key.Equals("HELM-AA"))
                        {
                            // add to the list
                            this.checkedListBox1.Items.Add("AA (HELM)", true);
                        }
                        // do correct mapping of hub libraries
                        else if( key.Contains("-HUB"))
                        {
                            // Any key containing "-HUB" is shown with " (Central Library)" in its
                            // place. For example, "X-HUB" is shown as "X (Central Library)".
                            string libraryName = key.Replace("-HUB", " (Central Library)");
                            // add to the list
                            this.checkedListBox1.Items.Add(libraryName, true);
                        }
                        else if( key.Equals("SAG") || key.Equals("LINKER"))
                        {
                            // add to the list but uncheck if user does not want to select
                            this.checkedListBox1.Items.Add(key, false);
                        }
                        else
                        {
                            // add item to the list
                            this.checkedListBox1.Items.Add(key, true);
                        }
                    }
                    // refresh
                    this.checkedListBox1.Invalidate();
                }
            }
        }

        /// <summary>
        /// checks if data has been checked and uses sgroup standard abbreviations to export
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void exportButton_Click(object sender, EventArgs e)
        {
            // The save dialog is created once and reused, so its filter and options are set only
            // on first use.
            if (this.exportTemplateDialog == null)
            {
                this.exportTemplateDialog = new SaveFileDialog();
                this.exportTemplateDialog.RestoreDirectory = true;
                this.exportTemplateDialog.AddExtension = true;
                this.exportTemplateDialog.Filter = "molfiles(*.mol)|*.mol|All files (*.*)|*.*";
            }
            // This is reset on every export, so the dialog opens in the editor's data path each
            // time.
            this.exportTemplateDialog.InitialDirectory = this.Editor.DataPath;
            if (this.exportTemplateDialog.ShowDialog() == DialogResult.OK)
            {
                ExportTemplates();
                MessageBox.Show(this, "Successfully exported the Template Library", "Export Library",
                    MessageBoxButtons.OK, MessageBoxIcon.Information);
                this.Close();
            }
        }

        /// <summary>
        /// IMPORTANT:- this method also has hardcoded values. Beware of changing them
        /// Exports the selected templates as a mol file
        /// </summary>
        private void ExportTemplates()
        {
            // StandardAbbreviations itself is not checked here. It must already be non-null, as it
            // was when UpdateContents filled the list.
            if (Sgroup.StandardAbbreviations.StandardAbbreviationContentTable != null)
            {
                // now sort to build molfile sdf string
                StringBuilder exportString = new StringBuilder();
                // build dummy least file
                string simpleMolFile = V3000MolfileWriter.GenerateSimpleMolfileString(new Molecule(), null, string.Empty, null, false, "\r\n");
                // append first bits
                exportString.AppendLine(simpleMolFile);
                // insert template data
                exportString.Insert(exportString.ToString().IndexOf("M  END"), GetTemplateBlockString());
                // check that there is some content
                if (exportString.Length > 0)
                {
                    try
                    {
                        // create file and write
                        using (StreamWriter sw = new StreamWriter(new FileStream(this.exportTemplateDialog.FileName, FileMode.Create, FileAccess.Write, FileShare.None), DrawUtil.Encoding))
                        {
                            sw.Write(exportString.ToString());
                        }
                    }
                    catch (Exception ex)
                    {
                        // Write errors are reported here and not rethrown, so the caller cannot
                        // see them.
                        MessageBox.Show(this, "Error while exporting the templates." + ex.Message, this.Editor.Integrator.ApplicationName, MessageBoxButtons.OK, MessageBoxIcon.Warning);
                    }
                }
                else
                {
                    MessageBox.Show(this, "File is empty or could not be saved", "Export Template", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                }
            }
        }

        /// <summary>
        /// Takes list and uses it to export the selected templates
        /// </summary>
        /// <returns>string containing concatenated and correctly named templates</returns>
        private string GetTemplateBlockString()
        {
            // The list is Sorted, so CheckedItems, and with them the exported template blocks,
            // follow alphabetical display order rather than the key order of the table.
            int halfTemplateCount = 1;
            StringBuilder concatenatedTemplate = new StringBuilder();
            concatenatedTemplate.Append("M  V30 BEGIN TEMPLATE");
            concatenatedTemplate.Append("\r\n");

            // iterate the list
            foreach (object checkedItem in this.checkedListBox1.CheckedItems)
            {
                // lookup this SA content to export
                string standardAbbreviationType = (string)checkedItem;

                // check that this is HELM-AA, fudge to allow export
                if (standardAbbreviationType.Equals("AA (HELM)"))
                {
                    // Must match the "AA (HELM)" label given to the HELM-AA key in UpdateContents.
                    standardAbbreviationType = "HELM-AA";
                }
                // map central library names back to their keys
                else if (standardAbbreviationType.Contains("(Central Library)"))
                {
                    // Reverses the display mapping from UpdateContents, so "X (Central Library)"
                    // becomes "X-HUB" again. The two mappings must stay in step, or ContainsKey
                    // fails and the class is silently left out of the export.
                    standardAbbreviationType = standardAbbreviationType.Replace(" (Central Library)", "-HUB").Trim();
                }

                if (Sgroup.StandardAbbreviations.StandardAbbreviationContentTable.ContainsKey(standardAbbreviationType))
                {
                    // An entry of another type gives null through "as" and is skipped.
                    StandardAbbreviationContent SAcontent = Sgroup.StandardAbbreviations.StandardAbbreviationContentTable[standardAbbreviationType] as StandardAbbreviationContent;
                    if (SAcontent != null)
                    {
                        // One counter, starting at 1, is passed by reference to every checked
                        // class, so any numbering it carries continues from class to class instead
                        // of restarting.
                        concatenatedTemplate.Append((SAcontent.ExportContentsAsSDString(ref halfTemplateCount)));
                    }
                }
            }
            // now append template end
            concatenatedTemplate.Append("M  V30 END TEMPLATE");
            concatenatedTemplate.Append("\r\n");
            // return to caller
            return concatenatedTemplate.ToString();
        }

        private void checkedListBox1_ItemCheck(object sender, ItemCheckEventArgs e)
        {
            // ItemCheck fires before the state changes, so CheckedItems.Count still holds the old
            // count. A count of 1 with an uncheck means the last ticked class is being cleared, so
            // export is disabled; any other change enables it again.
            if (this.checkedListBox1.CheckedItems.Count == 1)
            {
                // if the new value gets unchecked disable export button
                if (e.NewValue == CheckState.Unchecked)
                {
                    this.exportButton.Enabled = false;
                }
            }
            else
            {
                this.exportButton.Enabled = true;
            }
        }

        /// <summary>
        /// Check contents
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void ExportTemplateDialog_Load(object sender, EventArgs e)
        {
            UpdateContents();
        }

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose( bool disposing )
        {
            if( disposing )
            {
                if (components != null) 
                {
                    components.Dispose();
                }
            }
            base.Dispose( disposing );
        }

        #region Windows Form Designer generated code
        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(ExportTemplateDialog));
			this.checkedListBox1 = new CheckedListBox();
			this.label1 = new Label();
			this.exportButton = new Button();
			this.cancelButton = new Button();
			this.SuspendLayout();
			// 
			// checkedListBox1
			// 
			this.checkedListBox1.CheckOnClick = true;
			this.checkedListBox1.Font = new Font("Microsoft Sans Serif", 9.75F, FontStyle.Regular, GraphicsUnit.Point, ((Byte)(0)));
			this.checkedListBox1.FormattingEnabled = true;
			this.checkedListBox1.Location = new Point(8, 34);
			this.checkedListBox1.Name = "checkedListBox1";
			this.checkedListBox1.Size = new Size(292, 157);
			this.checkedListBox1.Sorted = true;
			this.checkedListBox1.TabIndex = 0;
			this.checkedListBox1.ItemCheck += new ItemCheckEventHandler(this.checkedListBox1_ItemCheck);
			// 
			// label1
			// 
			this.label1.AutoSize = true;
			this.label1.Font = new Font("Microsoft Sans Serif", 9.75F, FontStyle.Regular, GraphicsUnit.Point, ((Byte)(0)));
			this.label1.Location = new Point(9, 11);
			this.label1.Name = "label1";
			this.label1.Size = new Size(290, 16);
			this.label1.TabIndex = 1;
			this.label1.Text = "Choose Sequence Template Classes to export.";
			// 
			// exportButton
			// 
			this.exportButton.AccessibleName = "";
			this.exportButton.Image = (Image)(resources.GetObject("exportButton.Image"));
			this.exportButton.Location = new Point(74, 197);
			this.exportButton.Name = "exportButton";
			this.exportButton.Size = new Size(81, 26);
			this.exportButton.TabIndex = 2;
			this.exportButton.Text = "&Export";
			this.exportButton.TextAlign = ContentAlignment.MiddleRight;
			this.exportButton.TextImageRelation = TextImageRelation.ImageBeforeText;
			this.exportButton.UseVisualStyleBackColor = true;
			this.exportButton.Click += new EventHandler(this.exportButton_Click);
			// 
			// cancelButton
			// 
			this.cancelButton.DialogResult = DialogResult.Cancel;
			this.cancelButton.Image = Resources.cancel;
			this.cancelButton.Location = new Point(161, 197);
			this.cancelButton.Name = "cancelButton";
			this.cancelButton.Size = new Size(81, 26);
			this.cancelButton.TabIndex = 3;
			this.cancelButton.Text = "&Cancel";
			this.cancelButton.TextAlign = ContentAlignment.MiddleRight;
			this.cancelButton.TextImageRelation = TextImageRelation.ImageBeforeText;
			this.cancelButton.UseVisualStyleBackColor = true;
			// 
			// ExportTemplateDialog
			// 
			this.AcceptButton = this.exportButton;
			this.AutoScaleDimensions = new SizeF(6F, 13F);
			this.AutoScaleMode = AutoScaleMode.Font;
			this.CancelButton = this.cancelButton;
			this.ClientSize = new Size(312, 228);
			this.Controls.Add(this.cancelButton);
			this.Controls.Add(this.exportButton);
			this.Controls.Add(this.label1);
			this.Controls.Add(this.checkedListBox1);
			this.FormBorderStyle = FormBorderStyle.FixedDialog;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "ExportTemplateDialog";
			this.ShowIcon = false;
			this.ShowInTaskbar = false;
			this.StartPosition = FormStartPosition.CenterScreen;
			this.Text = "Export Sequence Templates";
			this.Load += new EventHandler(this.ExportTemplateDialog_Load);
			this.ResumeLayout(false);
			this.PerformLayout();

        }
        #endregion
    }
}
