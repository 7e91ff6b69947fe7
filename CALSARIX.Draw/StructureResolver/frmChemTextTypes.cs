/*
 * Shows and edits a list of ChemText detection entries kept as an XML string in the shared
 * StructureResolverDialog's strSettings. The constructor parses that string into a five-column
 * grid: selected, name, services, type and patterns. Add, Edit and double-click open
 * frmAddChemTextType and copy its str fields into a row, and Delete removes the current row after
 * confirmation. OK serializes the grid back into XML, stores it in strSettings and writes it to
 * StructureConverterPath plus Settings.Default.SettingsFile. Cancel reloads the grid from
 * strSettings, which discards unsaved edits. The string "No Data" stands for an empty list in both
 * directions.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Text;
using System.Windows.Forms;
using System.Xml;
using System.IO;
using CALSARIX.Draw.Editor.Properties;
using CALSARIX.Draw.Modules.Editor.Dialogs;

namespace CALSARIX.Draw.StructureResolver
{
    public class frmChemTextTypes : Form
    {
        /// <summary>
        /// Shared owner of strSettings. The grid is read from it on construction and on Cancel, and
        /// replaces it on OK.
        /// </summary>
        private StructureResolverDialog Dialog;
        private IContainer components;
        private Button btnNew;
        private Button btnCancel;
        private Button btnOk;
        protected internal DataGridView dgvSettings;
        private Button btnEdit;
        private Button btnDelete;
        /// <summary>
        /// Column order fixes the cell indexes used throughout: 0 selected, 1 name, 2 services, 3
        /// type (hidden), 4 patterns (hidden). The HeaderText of each column also becomes its XML
        /// attribute name.
        /// </summary>
        private DataGridViewCheckBoxColumn Column1;
        private DataGridViewTextBoxColumn ChemTextName;
        private DataGridViewTextBoxColumn services;
        private DataGridViewTextBoxColumn Type;
        private DataGridViewTextBoxColumn pattern;
        
        public frmChemTextTypes(StructureResolverDialog dialog) 
        {
            Dialog = dialog;
            InitializeComponent();

            // Must come after InitializeComponent, because dgvSettings is created there.
            readXMLintoDGV(dialog.strSettings);
        }

        /// <summary>
        /// New entries get an empty services cell, because the add form's services controls are
        /// disabled. The selected cell gets the string "False", which is written back as the
        /// attribute text "False".
        /// </summary>
        private void btnAdd_Click(object sender, EventArgs e)
        {
            frmAddChemTextType MyForm = new frmAddChemTextType(Dialog);
            MyForm.Text = "Add ChemText Type";
            MyForm.txtServices.Enabled = false;
            MyForm.btnServices.Enabled = false;
            if (MyForm.ShowDialog() == DialogResult.OK)
            {
                // Rows.Add appends at the end, and AllowUserToAddRows is false, so no trailing
                // placeholder row exists and Count - 1 is the new row.
                dgvSettings.Rows.Add();
                dgvSettings.Rows[dgvSettings.Rows.Count - 1].Cells[0].Value = "False";
                dgvSettings.Rows[dgvSettings.Rows.Count - 1].Cells[1].Value = MyForm.strChemTextName;
                dgvSettings.Rows[dgvSettings.Rows.Count - 1].Cells[2].Value = "";
                dgvSettings.Rows[dgvSettings.Rows.Count - 1].Cells[3].Value = MyForm.strChemTextType;
                dgvSettings.Rows[dgvSettings.Rows.Count - 1].Cells[4].Value = MyForm.strPattern;

            }
        }

        // itterate thru the module settings
        private Boolean readXMLintoDGV(String xmltext)
        {
            // "No Data" leaves the grid as it is. The method returns true in every case.
            if (xmltext != "No Data")
            {
                TextReader tr = new StringReader(xmltext);

                XmlDocument doc = new XmlDocument();
                // A null XmlResolver stops the document from fetching external DTDs or entities
                // while loading.
                doc.XmlResolver = null;
                doc.Load(tr);
                // Expects the root element to have a ChemTextDetectionSettings child with ChemText
                // children. If that child or any of the five attributes is missing, the lookups
                // return null and the code throws a NullReferenceException.
                XmlNode Settings = doc.DocumentElement.SelectSingleNode("ChemTextDetectionSettings");
                XmlNodeList Services = Settings.SelectNodes("ChemText");
                // Clearing first makes a reload replace the rows instead of appending, and keeps
                // row i aligned with node i.
                if (dgvSettings.Rows.Count > 0)
                    dgvSettings.Rows.Clear();
                for (int i = 0; i < Services.Count; i++)
                {
                    dgvSettings.Rows.Add();
                    dgvSettings.Rows[i].Cells[0].Value = Services.Item(i).Attributes.GetNamedItem("selected").InnerText;
                    dgvSettings.Rows[i].Cells[1].Value = Services.Item(i).Attributes.GetNamedItem("name").InnerText;
                    dgvSettings.Rows[i].Cells[2].Value = Services.Item(i).Attributes.GetNamedItem("services").InnerText;
                    dgvSettings.Rows[i].Cells[3].Value = Services.Item(i).Attributes.GetNamedItem("type").InnerText;
                    dgvSettings.Rows[i].Cells[4].Value = Services.Item(i).Attributes.GetNamedItem("patterns").InnerText;

                }
            }
            return true;

        }

        /// <summary>
        /// Each row becomes one ChemText element with one attribute per column, named by
        /// HeaderText. "chemtextname" is renamed to "name" so the attributes match what
        /// readXMLintoDGV reads: selected, name, services, type and patterns. For example, a row
        /// (True, A, s1, t, p) becomes ChemText selected="True" name="A" services="s1" type="t"
        /// patterns="p". An empty grid stores "No Data" and returns false.
        /// </summary>
        private Boolean WriteDGVintoXML(DataGridView dgv)
        {
            if (dgv.RowCount > 0)
            {
                MemoryStream mstream = new MemoryStream();
                XmlTextWriter writer = new XmlTextWriter(mstream, System.Text.Encoding.UTF8);
                writer.Formatting = Formatting.Indented;
                writer.WriteStartDocument(true);
                writer.WriteComment("Velnorio Draw Clipboard Assistant Settings");
                writer.WriteStartElement("VelnorioDrawStructureResolver");

                writer.WriteStartElement("ChemTextDetectionSettings");
                for (int i = 0; i < dgv.RowCount; i++)
                {
                    if (dgv.Rows[i] != null)
                    {
                        writer.WriteStartElement("ChemText");
                        for (int j = 0; j < dgv.ColumnCount; j++)
                        {
                            // Null cells are written as empty attributes, so every element carries
                            // all five attributes and a later read finds them all.
                            if (dgv.Rows[i].Cells[j].Value != null)
                            {
                                writer.WriteAttributeString(dgv.Columns[j].HeaderText.Replace("chemtextname", "name"), dgv.Rows[i].Cells[j].Value.ToString());
                            }
                            else
                            {
                                writer.WriteAttributeString(dgv.Columns[j].HeaderText.Replace("chemtextname", "name"), "");
                            }
                        }   
                        writer.WriteEndElement();
                    }
                }
                writer.WriteEndElement();
                writer.WriteEndElement();

                // Flushing pushes buffered output into the memory stream, and rewinding makes the
                // reader start at the first byte rather than at the end.
                writer.Flush();
                mstream.Position = 0;
                string settingsText = GetStringFromStream(mstream);
                writer.Close();
                
                Dialog.strSettings = settingsText;
                return true;
            }
            else
            {
                Dialog.strSettings = "No Data";
                return false;
            }
        }

        /// <summary>
        /// Reads the stream as text from its current position to the end. Disposing the reader also
        /// closes the stream.
        /// </summary>
        private string GetStringFromStream(Stream stream)
        {
            using (StreamReader r = new StreamReader(stream))
            {
                return r.ReadToEnd();
            }
        }

        private void btnOk_Click(object sender, EventArgs e)
        {
            // write the datagridview to the xml text
            WriteDGVintoXML(dgvSettings);
            // write the plugin settings to the file
            StreamWriter sw = new StreamWriter(StructureResolverDialog.StructureConverterPath + Settings.Default.SettingsFile);
            sw.WriteLine(Dialog.strSettings);
            sw.Close();

            Close();
        }

        /// <summary>
        /// Pre-fills both the text boxes and the str fields of the edit form from the current row.
        /// The row is changed only when the form returns OK; the selected cell is never altered
        /// here.
        /// </summary>
        private void btnEdit_Click(object sender, EventArgs e)
        {
            if (dgvSettings.CurrentRow == null)
                return;
            frmAddChemTextType MyForm = new frmAddChemTextType(Dialog);
            MyForm.Icon = this.Icon;
            MyForm.Text = "Edit ChemText Type";
            MyForm.txtName.Text = dgvSettings.CurrentRow.Cells[1].Value.ToString();
            MyForm.txtType.Text = dgvSettings.CurrentRow.Cells[3].Value.ToString();
            MyForm.txtPattern.Text = dgvSettings.CurrentRow.Cells[4].Value.ToString();
            MyForm.txtServices.Text = dgvSettings.CurrentRow.Cells[2].Value.ToString();
            MyForm.strChemTextName = dgvSettings.CurrentRow.Cells[1].Value.ToString();
            MyForm.strChemTextType = dgvSettings.CurrentRow.Cells[3].Value.ToString();
            MyForm.strPattern = dgvSettings.CurrentRow.Cells[4].Value.ToString();
            MyForm.strServices = dgvSettings.CurrentRow.Cells[2].Value.ToString();
            if (MyForm.ShowDialog() == DialogResult.OK)
            {
                dgvSettings.CurrentRow.Cells[1].Value = MyForm.strChemTextName;
                dgvSettings.CurrentRow.Cells[3].Value = MyForm.strChemTextType;
                dgvSettings.CurrentRow.Cells[4].Value = MyForm.strPattern; 
                dgvSettings.CurrentRow.Cells[2].Value = MyForm.strServices;

            }
        }

        /// <summary>
        /// Same edit flow as btnEdit_Click, started by double-clicking cell content, which has
        /// already made that row current.
        /// </summary>
        private void dgvServices_CellContentDoubleClick(object sender, DataGridViewCellEventArgs e)
        {
            frmAddChemTextType MyForm = new frmAddChemTextType(Dialog);
            MyForm.Text = "Edit ChemText Type";
            MyForm.txtName.Text = dgvSettings.CurrentRow.Cells[1].Value.ToString();
            MyForm.txtType.Text = dgvSettings.CurrentRow.Cells[3].Value.ToString();
            MyForm.txtPattern.Text = dgvSettings.CurrentRow.Cells[4].Value.ToString();
            MyForm.txtServices.Text = dgvSettings.CurrentRow.Cells[2].Value.ToString();
            MyForm.strChemTextName = dgvSettings.CurrentRow.Cells[1].Value.ToString();
            MyForm.strChemTextType = dgvSettings.CurrentRow.Cells[3].Value.ToString();
            MyForm.strPattern = dgvSettings.CurrentRow.Cells[4].Value.ToString();
            MyForm.strServices = dgvSettings.CurrentRow.Cells[2].Value.ToString();
            if (MyForm.ShowDialog() == DialogResult.OK)
            {
                dgvSettings.CurrentRow.Cells[1].Value = MyForm.strChemTextName;
                dgvSettings.CurrentRow.Cells[3].Value = MyForm.strChemTextType;
                dgvSettings.CurrentRow.Cells[4].Value = MyForm.strPattern;
                dgvSettings.CurrentRow.Cells[2].Value = MyForm.strServices;

            }
        }

        private void btnDelete_Click(object sender, EventArgs e)
        {
            if (dgvSettings.CurrentRow == null)
                return;
            DialogResult answer = MessageBox.Show("Are you sure you want to delete the selected ChemText definition?",
                 "Delete ChemText Type Definition", MessageBoxButtons.OKCancel, MessageBoxIcon.Exclamation);
            // The row index is captured before the check, and the row is removed only when the
            // user confirms with OK.
            int rowIndex = dgvSettings.CurrentRow.Index;
            if (answer == DialogResult.OK)
            {
                dgvSettings.Rows.RemoveAt(rowIndex);
            }
        }

        /// <summary>
        /// Reloads the grid from the last saved strSettings so that a later showing starts clean.
        /// The button's Cancel DialogResult then closes the form.
        /// </summary>
        private void btnCancel_Click(object sender, EventArgs e)
        {
            readXMLintoDGV(Dialog.strSettings);
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }
        private void InitializeComponent()
        {
            this.dgvSettings = new System.Windows.Forms.DataGridView();
            this.btnNew = new System.Windows.Forms.Button();
            this.btnCancel = new System.Windows.Forms.Button();
            this.btnOk = new System.Windows.Forms.Button();
            this.btnEdit = new System.Windows.Forms.Button();
            this.btnDelete = new System.Windows.Forms.Button();
            this.Column1 = new System.Windows.Forms.DataGridViewCheckBoxColumn();
            this.ChemTextName = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.services = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.Type = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.pattern = new System.Windows.Forms.DataGridViewTextBoxColumn();
            ((System.ComponentModel.ISupportInitialize)(this.dgvSettings)).BeginInit();
            this.SuspendLayout();
            // 
            // dgvSettings
            // 
            this.dgvSettings.AllowUserToAddRows = false;
            this.dgvSettings.AllowUserToResizeColumns = false;
            this.dgvSettings.AllowUserToResizeRows = false;
            this.dgvSettings.AutoSizeColumnsMode = System.Windows.Forms.DataGridViewAutoSizeColumnsMode.AllCells;
            this.dgvSettings.ColumnHeadersHeightSizeMode = System.Windows.Forms.DataGridViewColumnHeadersHeightSizeMode.AutoSize;
            this.dgvSettings.ColumnHeadersVisible = false;
            this.dgvSettings.Columns.AddRange(new System.Windows.Forms.DataGridViewColumn[] {
            this.Column1,
            this.ChemTextName,
            this.services,
            this.Type,
            this.pattern});
            this.dgvSettings.Location = new System.Drawing.Point(13, 13);
            this.dgvSettings.MultiSelect = false;
            this.dgvSettings.Name = "dgvSettings";
            this.dgvSettings.RowHeadersVisible = false;
            this.dgvSettings.RowTemplate.Height = 24;
            this.dgvSettings.SelectionMode = System.Windows.Forms.DataGridViewSelectionMode.FullRowSelect;
            this.dgvSettings.Size = new System.Drawing.Size(500, 216);
            this.dgvSettings.TabIndex = 0;
            this.dgvSettings.CellContentDoubleClick += new System.Windows.Forms.DataGridViewCellEventHandler(this.dgvServices_CellContentDoubleClick);
            // 
            // btnNew
            // 
            this.btnNew.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.btnNew.Location = new System.Drawing.Point(13, 235);
            this.btnNew.Name = "btnNew";
            this.btnNew.Size = new System.Drawing.Size(75, 23);
            this.btnNew.TabIndex = 1;
            this.btnNew.Text = "&Add...";
            this.btnNew.UseVisualStyleBackColor = true;
            this.btnNew.Click += new System.EventHandler(this.btnAdd_Click);
            // 
            // btnCancel
            // 
            this.btnCancel.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.btnCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.btnCancel.Location = new System.Drawing.Point(438, 235);
            this.btnCancel.Name = "btnCancel";
            this.btnCancel.Size = new System.Drawing.Size(75, 23);
            this.btnCancel.TabIndex = 2;
            this.btnCancel.Text = "Cancel";
            this.btnCancel.UseVisualStyleBackColor = true;
            this.btnCancel.Click += new System.EventHandler(this.btnCancel_Click);
            // 
            // btnOk
            // 
            this.btnOk.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.btnOk.Location = new System.Drawing.Point(357, 235);
            this.btnOk.Name = "btnOk";
            this.btnOk.Size = new System.Drawing.Size(75, 23);
            this.btnOk.TabIndex = 3;
            this.btnOk.Text = "OK";
            this.btnOk.UseVisualStyleBackColor = true;
            this.btnOk.Click += new System.EventHandler(this.btnOk_Click);
            // 
            // btnEdit
            // 
            this.btnEdit.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.btnEdit.Location = new System.Drawing.Point(94, 235);
            this.btnEdit.Name = "btnEdit";
            this.btnEdit.Size = new System.Drawing.Size(75, 23);
            this.btnEdit.TabIndex = 4;
            this.btnEdit.Text = "&Edit...";
            this.btnEdit.UseVisualStyleBackColor = true;
            this.btnEdit.Click += new System.EventHandler(this.btnEdit_Click);
            // 
            // btnDelete
            // 
            this.btnDelete.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.btnDelete.Location = new System.Drawing.Point(175, 235);
            this.btnDelete.Name = "btnDelete";
            this.btnDelete.Size = new System.Drawing.Size(75, 23);
            this.btnDelete.TabIndex = 5;
            this.btnDelete.Text = "&Delete";
            this.btnDelete.UseVisualStyleBackColor = true;
            this.btnDelete.Click += new System.EventHandler(this.btnDelete_Click);
            // 
            // Column1
            // 
            this.Column1.FillWeight = 100.2012F;
            this.Column1.HeaderText = "selected";
            this.Column1.Name = "Column1";
            this.Column1.Width = 5;
            // 
            // ChemTextName
            // 
            this.ChemTextName.AutoSizeMode = System.Windows.Forms.DataGridViewAutoSizeColumnMode.AllCells;
            this.ChemTextName.FillWeight = 99.52231F;
            this.ChemTextName.HeaderText = "chemtextname";
            this.ChemTextName.Name = "ChemTextName";
            this.ChemTextName.ReadOnly = true;
            this.ChemTextName.Width = 5;
            // 
            // services
            // 
            this.services.AutoSizeMode = System.Windows.Forms.DataGridViewAutoSizeColumnMode.Fill;
            this.services.HeaderText = "services";
            this.services.Name = "services";
            this.services.ReadOnly = true;
            // 
            // Type
            // 
            this.Type.HeaderText = "type";
            this.Type.Name = "Type";
            this.Type.Visible = false;
            this.Type.Width = 5;
            // 
            // pattern
            // 
            this.pattern.HeaderText = "patterns";
            this.pattern.Name = "pattern";
            this.pattern.Visible = false;
            this.pattern.Width = 5;
            // 
            // frmChemTextTypes
            // 
            this.AcceptButton = this.btnOk;
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.CancelButton = this.btnCancel;
            this.ClientSize = new System.Drawing.Size(525, 270);
            this.Controls.Add(this.btnDelete);
            this.Controls.Add(this.btnEdit);
            this.Controls.Add(this.btnOk);
            this.Controls.Add(this.btnCancel);
            this.Controls.Add(this.btnNew);
            this.Controls.Add(this.dgvSettings);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedToolWindow;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "frmChemTextTypes";
            this.ShowIcon = false;
            this.SizeGripStyle = System.Windows.Forms.SizeGripStyle.Hide;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = "ChemText Detection Settings";
            ((System.ComponentModel.ISupportInitialize)(this.dgvSettings)).EndInit();
            this.ResumeLayout(false);

        }
    }
}
