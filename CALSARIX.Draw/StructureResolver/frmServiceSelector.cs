/*
 * Lets the user pick chem-text services in a two-list ListBuilder, and add or edit service
 * definitions through a modal frmServices window, opened with false for New and true for Edit.
 * When that window returns OK, the handler writes Dialog.strServices to the services file, parses
 * the same text as XML and rebuilds both lists from it, keeping earlier selections selected. OK
 * and Cancel only set the form's result, and the caller reads the chosen names from listBuilder1.
 */
using System;
using System.Windows.Forms;
using CALSARIX.Draw.Modules.Editor.Dialogs;
using System.Xml;
using System.IO;

namespace CALSARIX.Draw.StructureResolver
{
    public class frmServiceSelector : Form
    {
        /// <summary>
        /// Must be set before New or Edit is used. A service is listed when this is one of the
        /// space-separated names in its types attribute.
        /// </summary>
        public string strChemTextType;

        /// <summary>
        /// Shared dialog object; its strServices text is the service XML that both handlers save
        /// and parse again, and it is passed on to frmServices.
        /// </summary>
        private StructureResolverDialog Dialog;

        private System.ComponentModel.IContainer components;
        private Button btnOk;
        private Button btnCancel;
        private Button btnNew;
        protected internal ListBuilder listBuilder1;
        private Button btnEdit;

        public frmServiceSelector(StructureResolverDialog dialog)
        {
            Dialog = dialog;
            InitializeComponent();
        }

        /// <summary>
        /// After OK the chosen names are left in listBuilder1.lstSelected; Cancel needs no handler
        /// because its DialogResult is set in InitializeComponent.
        /// </summary>
        private void btnOk_Click(object sender, EventArgs e)
        {
            DialogResult = DialogResult.OK;
            Close();
        }

        private void btnNew_Click(object sender, EventArgs e)
        {
			using (frmServices frm = new frmServices(false, Dialog))
			{
				frm.Icon = this.Icon;
				frm.Text = "New Service Definition";

				if (frm.ShowDialog(this) == DialogResult.OK)
				{
					// The path is the converter path and the settings file name joined as plain
					// strings, so any separator must already be part of one of them.
					StreamWriter sw = new StreamWriter(StructureResolverDialog.StructureConverterPath +
						Editor.Properties.Settings.Default.ServicesFile);
					sw.WriteLine(Dialog.strServices);
					sw.Close();

					// Build XML document from the string - not 100% sure this is the best way to do it, but it works.
					TextReader reader = new StringReader(Dialog.strServices);
					XmlDocument doc = new XmlDocument();
					doc.Load(reader);

					// now build the service list in the ListBuilder control
					listBuilder1.lstAvailable.Items.Clear();

					// Keeps a copy of the current selection so it survives clearing lstSelected
					// below.
					ListBox lstTempSelected = new ListBox();

					for (int i = 0; i < listBuilder1.lstSelected.Items.Count; i++)
					{
						lstTempSelected.Items.Add(listBuilder1.lstSelected.Items[i]);
					}

					listBuilder1.lstSelected.Items.Clear();

					XmlNodeList xmlNodeListLoop = default(XmlNodeList);
					xmlNodeListLoop = doc.DocumentElement.SelectSingleNode("Services").SelectNodes("Service");
					for (int i = 0; i < xmlNodeListLoop.Count; i++)
					{
						// Exact, case-sensitive match of strChemTextType against the types
						// attribute split on single spaces: for types="a b", "a" matches and "A"
						// does not. A Service without a types or name attribute makes GetNamedItem
						// return null and this line throw.
						if (Array.IndexOf(xmlNodeListLoop.Item(i).Attributes.GetNamedItem("types").InnerText.Split(' '), strChemTextType) >= 0)
						{
							string value = xmlNodeListLoop.Item(i).Attributes.GetNamedItem("name").InnerText;
							// Example: selected {X}, and the XML lists X and Y for this type; X
							// goes back to lstSelected and Y to lstAvailable, while a formerly
							// selected name no longer listed for this type ends up in neither
							// list.
							if (!lstTempSelected.Items.Contains(value))
							{
								listBuilder1.lstAvailable.Items.Add(value);
								//Else, it was already selected before, we just want to re-add it
							}
							else
							{
								listBuilder1.lstSelected.Items.Add(value);
							}
						}
					}
					lstTempSelected.Dispose();
				}
			}
        }

        private void btnEdit_Click(object sender, EventArgs e)
        {
			// After OK the steps are the same as in btnNew_Click; only the frmServices mode and
			// the window title differ.
			using (frmServices frm = new frmServices(true, Dialog))
			{
				frm.Icon = this.Icon;
				frm.Text = "Edit Service Definitions";
				if (frm.ShowDialog(this) == DialogResult.OK)
				{
					StreamWriter sw = new StreamWriter(StructureResolverDialog.StructureConverterPath +
						Editor.Properties.Settings.Default.ServicesFile);
					sw.WriteLine(Dialog.strServices);
					sw.Close();

					// Build XML document from the string - not 100% sure this is the best way to do it, but it works.
					TextReader reader = new StringReader(Dialog.strServices);
					XmlDocument doc = new XmlDocument();
					doc.Load(reader);

					// now build the service list in the ListBuilder control
					listBuilder1.lstAvailable.Items.Clear();

					ListBox lstTempSelected = new ListBox();

					for (int i = 0; i < listBuilder1.lstSelected.Items.Count; i++)
					{
						lstTempSelected.Items.Add(listBuilder1.lstSelected.Items[i]);
					}

					listBuilder1.lstSelected.Items.Clear();

					XmlNodeList xmlNodeListLoop = default(XmlNodeList);
					xmlNodeListLoop = doc.DocumentElement.SelectSingleNode("Services").SelectNodes("Service");
					for (int i = 0; i < xmlNodeListLoop.Count; i++)
					{
						if (Array.IndexOf(xmlNodeListLoop.Item(i).Attributes.GetNamedItem("types").InnerText.Split(' '), strChemTextType) >= 0)
						{
							string value = xmlNodeListLoop.Item(i).Attributes.GetNamedItem("name").InnerText;
							if (!lstTempSelected.Items.Contains(value))
							{
								listBuilder1.lstAvailable.Items.Add(value);
								//Else, it was already selected before, we just want to re-add it
							}
							else
							{
								listBuilder1.lstSelected.Items.Add(value);
							}
						}
					}
					lstTempSelected.Dispose();
				}
			}
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            btnOk = new Button();
            btnCancel = new Button();
            btnNew = new Button();
            btnEdit = new Button();
            listBuilder1 = new ListBuilder();
            SuspendLayout();
            // 
            // btnOk
            // 
            btnOk.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
            btnOk.Location = new System.Drawing.Point(609, 282);
            btnOk.Name = "btnOk";
            btnOk.Size = new System.Drawing.Size(75, 23);
            btnOk.TabIndex = 6;
            btnOk.Text = "OK";
            btnOk.UseVisualStyleBackColor = true;
            btnOk.Click += new EventHandler(btnOk_Click);
            // 
            // btnCancel
            // 
            btnCancel.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
            btnCancel.DialogResult = DialogResult.Cancel;
            btnCancel.Location = new System.Drawing.Point(690, 282);
            btnCancel.Name = "btnCancel";
            btnCancel.Size = new System.Drawing.Size(75, 23);
            btnCancel.TabIndex = 5;
            btnCancel.Text = "Cancel";
            btnCancel.UseVisualStyleBackColor = true;
            // 
            // btnNew
            // 
            btnNew.Anchor = AnchorStyles.Bottom | AnchorStyles.Left;
            btnNew.Location = new System.Drawing.Point(6, 282);
            btnNew.Name = "btnNew";
            btnNew.Size = new System.Drawing.Size(118, 23);
            btnNew.TabIndex = 4;
            btnNew.Text = "&New Service...";
            btnNew.UseVisualStyleBackColor = true;
            btnNew.Click += new EventHandler(btnNew_Click);
            // 
            // btnEdit
            // 
            btnEdit.Anchor = AnchorStyles.Bottom | AnchorStyles.Left;
            btnEdit.Location = new System.Drawing.Point(152, 282);
            btnEdit.Name = "btnEdit";
            btnEdit.Size = new System.Drawing.Size(113, 23);
            btnEdit.TabIndex = 8;
            btnEdit.Text = "&Edit Services...";
            btnEdit.UseVisualStyleBackColor = true;
            btnEdit.Click += new EventHandler(btnEdit_Click);
            // 
            // listBuilder1
            // 
            listBuilder1.Location = new System.Drawing.Point(6, 0);
            listBuilder1.Margin = new Padding(4);
            listBuilder1.Name = "listBuilder1";
            listBuilder1.Size = new System.Drawing.Size(762, 230);
            listBuilder1.TabIndex = 7;
            // 
            // frmServiceSelector
            // 
            AutoScaleMode = AutoScaleMode.Inherit;
            ClientSize = new System.Drawing.Size(767, 314);
            Controls.Add(btnEdit);
            Controls.Add(listBuilder1);
            Controls.Add(btnOk);
            Controls.Add(btnCancel);
            Controls.Add(btnNew);
            FormBorderStyle = FormBorderStyle.FixedToolWindow;
            Name = "frmServiceSelector";
            ShowIcon = false;
            ShowInTaskbar = false;
            StartPosition = FormStartPosition.CenterParent;
            Text = "Chem Text Service Selector";
            ResumeLayout(false);
        }
    }
}
