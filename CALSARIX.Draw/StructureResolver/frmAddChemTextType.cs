/*
 * Collects a name, type, pattern and space-separated service list for one ChemText entry and
 * checks them against the XML held by the StructureResolverDialog. OK runs inputCheck against
 * Dialog.strSettings, and only an empty result copies the text boxes into the public fields and
 * sets DialogResult to OK. The services button opens frmServiceSelector with its selected list
 * taken from txtServices and its available list drawn from Service nodes in Dialog.strServices
 * whose types include the typed type. On OK in the picker, the selection is written back to
 * txtServices and strServices. Each edit of txtType turns the services button on or off.
 */
using System;
using System.Windows.Forms;
using System.IO;
using System.Xml;
using CALSARIX.Draw.Modules.Editor.Dialogs;


namespace CALSARIX.Draw.StructureResolver
{
	/// <summary>
	/// Serves both add and edit. The mode comes from the form Text containing "Add", and the public
	/// fields are read by the caller after OK.
	/// </summary>
	public class frmAddChemTextType : Form
	{
		private System.ComponentModel.IContainer components;
		private Button btnCancel;
		private Button btnOK;
		private Label lblName;
		protected internal TextBox txtName;
		protected internal TextBox txtType;
		private Label lblType;
		protected internal TextBox txtPattern;
		private Label lblPattern;
		protected internal Button btnServices;
		protected internal TextBox txtServices;
		private Label lblServices;
        /// <summary>
        /// In edit mode, the caller must preset the name and type fields to the entry's current
        /// values. inputCheck uses them to let the entry keep its own name and type.
        /// btnServices_Click passes the typed type to the picker and leaves strChemTextType as it is.
        /// </summary>
        public string strChemTextName, strChemTextType, strPattern, strServices;
		/// <summary>
		/// Provides strSettings (ChemTextDetectionSettings/ChemText nodes) and strServices
		/// (Services/Service nodes), and is handed on to the service picker.
		/// </summary>
		private StructureResolverDialog Dialog = null;

        public frmAddChemTextType(StructureResolverDialog dialog)
		{
			Dialog = dialog;
			InitializeComponent();
		}

		private void btnOK_Click(object sender, EventArgs e)
		{
			string inputErrorString = inputCheck();
			if (inputErrorString == "")
			{
				this.strChemTextName = this.txtName.Text;
				this.strChemTextType = this.txtType.Text;
				this.strPattern = this.txtPattern.Text;
				this.Close();
				this.DialogResult = DialogResult.OK;
			}
			else
			{
				MessageBox.Show("Errors found in user input: " + inputErrorString,
				                "ChemText Definition", MessageBoxButtons.OK, MessageBoxIcon.Hand);
			}
		}

		/// <summary>
		/// Returns "" when valid, otherwise CRLF-separated messages. Checks are case-insensitive.
		/// Every ChemText node needs both type and name attributes, or this throws.
		/// </summary>
		private string inputCheck()
		{
			string inputErrorString = "";
			// The non-short-circuit | still gives one message when either box or both are empty.
			if (txtType.Text == "" | txtName.Text == "")
				inputErrorString += "Name and Type cannot be null\r\n";
			// For example, "inchi key" fails here while "inchikey" passes.
			if (txtType.Text.Contains(" "))
				inputErrorString += "Type cannot contain spaces\r\n";
	
			TextReader reader = new StringReader(Dialog.strSettings);
			XmlDocument masterDoc = new XmlDocument();
			masterDoc.Load(reader);
	
			// get all ChemTexts in the file and search for unique input type/returntype
			XmlNodeList chemtexts = masterDoc.DocumentElement.SelectSingleNode
				("ChemTextDetectionSettings").SelectNodes("ChemText");
			// InitializeComponent sets Text to "Add ChemText Type", so the form checks in add mode
			// unless the caller replaces Text.
			if (this.Text.Contains("Add"))
			{
				// Every clashing node adds its own message, so a name and type that both match one
				// node give two lines.
				for (int i = 0; i < chemtexts.Count; i++)
				{
					if (chemtexts.Item(i).Attributes.GetNamedItem("type").InnerText.ToLower()
					    == txtType.Text.ToLower())
						inputErrorString += "Type MUST be unique\r\n";
					if (chemtexts.Item(i).Attributes.GetNamedItem("name").InnerText.ToLower()
					    == txtName.Text.ToLower())
						inputErrorString += "Name MUST be unique\r\n";
				}
			}
			else
			{
				for (int i = 0; i < chemtexts.Count; i++)
				{
					// Editing an entry typed "cas" and leaving it as "CAS" passes, because the
					// comparison with the original is case-insensitive. Changing it to another
					// entry's type fails.
					if ((chemtexts.Item(i).Attributes.GetNamedItem("type").InnerText.ToLower()
					    == txtType.Text.ToLower()) && strChemTextType.ToLower() != txtType.Text.ToLower())
						inputErrorString += "Type MUST be unique\r\n";
					// A clash is allowed only when the text equals the entry's original value.
					if ((chemtexts.Item(i).Attributes.GetNamedItem("name").InnerText.ToLower()
					    == txtName.Text.ToLower()) && strChemTextName.ToLower() != txtName.Text.ToLower() )
						inputErrorString += "Name MUST be unique\r\n";
				}	
			}
			return inputErrorString;
		}

		private void btnServices_Click(object sender, EventArgs e)
		{
			String[] strServiceList;
            frmServiceSelector serviceForm = new frmServiceSelector(Dialog);
            serviceForm.Icon = Icon;
			// The start is refreshed from the read-only box, so a second opening shows the result
			// of the first.
			strServices = this.txtServices.Text;
            string chemTextType = this.txtType.Text;
            serviceForm.strChemTextType = chemTextType;
			// Without this check, splitting "" would add one empty item to the selected list.
			if (strServices!="")
			{
				// Services are stored space-separated, so a service name cannot contain a space.
				strServiceList = strServices.Split(Convert.ToChar(" "));
				for (int i=0; i<strServiceList.Length; i++)
				{
					serviceForm.listBuilder1.lstSelected.Items.Add(strServiceList[i]);
				}
			}	
	
			TextReader reader = new StringReader(Dialog.strServices);
			XmlDocument masterDoc = new XmlDocument();
			masterDoc.Load(reader);
	
			// get all ChemText nodes in the file and add to available list if the type matches
			XmlNodeList chemtexts = masterDoc.DocumentElement.SelectSingleNode
				("Services").SelectNodes("Service");
			for (int i = 0; i < chemtexts.Count; i++)
			{
				// "types" holds space-separated type names; only a whole name matches.
				if (Array.IndexOf(chemtexts.Item(i).Attributes.GetNamedItem("types").InnerText.Split(' '), chemTextType) >= 0)
				{
					string configName = chemtexts.Item(i).Attributes.GetNamedItem("name").InnerText;
					// A name already selected is kept out of the available list, so it never shows
					// in both. Selected names that don't match the type stay selected.
					if (! serviceForm.listBuilder1.lstSelected.Items.Contains(configName))
					{
                        serviceForm.listBuilder1.lstAvailable.Items.Add(configName);
					}
				}
			}
	
			// On Cancel, txtServices is unchanged and strServices still equals it, because it was
			// copied from the box above.
			if (serviceForm.ShowDialog() == DialogResult.OK)
			{
				this.txtServices.Text = "";
                for (int i = 0; i < serviceForm.listBuilder1.lstSelected.Items.Count; i++ )
				{
					// Each name gets a leading space, trimmed below. For example, A and B give " A
					// B", which becomes "A B".
					txtServices.Text = txtServices.Text + " " + serviceForm.listBuilder1.lstSelected.Items[i].ToString();
				}
				this.txtServices.Text = txtServices.Text.Trim();
				strServices = txtServices.Text;
			}
		}

		/// <summary>
		/// The button's initial state comes from the designer, so this only takes effect once the
		/// type text changes.
		/// </summary>
		private void txtType_TextChanged(object sender, EventArgs e)
		{
			// The services list is filtered by type, so the picker needs a type first.
			if (txtType.Text.Length > 0)
				btnServices.Enabled = true;
			else
				btnServices.Enabled = false;
		}

		#region Windows Form Designer generated code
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

		private void InitializeComponent()
		{
			this.btnCancel = new System.Windows.Forms.Button();
			this.btnOK = new System.Windows.Forms.Button();
			this.lblName = new System.Windows.Forms.Label();
			this.txtName = new System.Windows.Forms.TextBox();
			this.txtType = new System.Windows.Forms.TextBox();
			this.lblType = new System.Windows.Forms.Label();
			this.txtPattern = new System.Windows.Forms.TextBox();
			this.lblPattern = new System.Windows.Forms.Label();
			this.btnServices = new System.Windows.Forms.Button();
			this.txtServices = new System.Windows.Forms.TextBox();
			this.lblServices = new System.Windows.Forms.Label();
			this.SuspendLayout();
			// 
			// btnCancel
			// 
			this.btnCancel.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
			this.btnCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.btnCancel.Location = new System.Drawing.Point(196, 116);
			this.btnCancel.Name = "btnCancel";
			this.btnCancel.Size = new System.Drawing.Size(75, 23);
			this.btnCancel.TabIndex = 0;
			this.btnCancel.Text = "Cancel";
			this.btnCancel.UseVisualStyleBackColor = true;
			// 
			// btnOK
			// 
			this.btnOK.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
			this.btnOK.Location = new System.Drawing.Point(115, 116);
			this.btnOK.Name = "btnOK";
			this.btnOK.Size = new System.Drawing.Size(75, 23);
			this.btnOK.TabIndex = 1;
			this.btnOK.Text = "OK";
			this.btnOK.UseVisualStyleBackColor = true;
			this.btnOK.Click += new System.EventHandler(this.btnOK_Click);
			// 
			// lblName
			// 
			this.lblName.AutoSize = true;
			this.lblName.Location = new System.Drawing.Point(13, 13);
			this.lblName.Name = "lblName";
			this.lblName.Size = new System.Drawing.Size(35, 13);
			this.lblName.TabIndex = 2;
			this.lblName.Text = "Name";
			// 
			// txtName
			// 
			this.txtName.Location = new System.Drawing.Point(66, 10);
			this.txtName.Name = "txtName";
			this.txtName.Size = new System.Drawing.Size(209, 20);
			this.txtName.TabIndex = 3;
			// 
			// txtType
			// 
			this.txtType.Location = new System.Drawing.Point(66, 36);
			this.txtType.Name = "txtType";
			this.txtType.Size = new System.Drawing.Size(209, 20);
			this.txtType.TabIndex = 5;
			this.txtType.TextChanged += new System.EventHandler(this.txtType_TextChanged);
			// 
			// lblType
			// 
			this.lblType.AutoSize = true;
			this.lblType.Location = new System.Drawing.Point(13, 39);
			this.lblType.Name = "lblType";
			this.lblType.Size = new System.Drawing.Size(31, 13);
			this.lblType.TabIndex = 4;
			this.lblType.Text = "Type";
			// 
			// txtPattern
			// 
			this.txtPattern.Location = new System.Drawing.Point(66, 62);
			this.txtPattern.Name = "txtPattern";
			this.txtPattern.Size = new System.Drawing.Size(209, 20);
			this.txtPattern.TabIndex = 7;
			// 
			// lblPattern
			// 
			this.lblPattern.AutoSize = true;
			this.lblPattern.Location = new System.Drawing.Point(13, 65);
			this.lblPattern.Name = "lblPattern";
			this.lblPattern.Size = new System.Drawing.Size(52, 13);
			this.lblPattern.TabIndex = 6;
			this.lblPattern.Text = "Pattern(s)";
			// 
			// btnServices
			// 
			this.btnServices.Location = new System.Drawing.Point(248, 88);
			this.btnServices.Margin = new System.Windows.Forms.Padding(0);
			this.btnServices.Name = "btnServices";
			this.btnServices.Size = new System.Drawing.Size(27, 20);
			this.btnServices.TabIndex = 8;
			this.btnServices.Text = "...";
			this.btnServices.UseVisualStyleBackColor = true;
			this.btnServices.Click += new System.EventHandler(this.btnServices_Click);
			// 
			// txtServices
			// 
			this.txtServices.BackColor = System.Drawing.SystemColors.Window;
			this.txtServices.Location = new System.Drawing.Point(66, 88);
			this.txtServices.Margin = new System.Windows.Forms.Padding(0);
			this.txtServices.Name = "txtServices";
			this.txtServices.ReadOnly = true;
			this.txtServices.Size = new System.Drawing.Size(182, 20);
			this.txtServices.TabIndex = 10;
			// 
			// lblServices
			// 
			this.lblServices.AutoSize = true;
			this.lblServices.Location = new System.Drawing.Point(13, 91);
			this.lblServices.Name = "lblServices";
			this.lblServices.Size = new System.Drawing.Size(48, 13);
			this.lblServices.TabIndex = 9;
			this.lblServices.Text = "Services";
			// 
			// frmAddChemTextType
			// 
			this.AcceptButton = this.btnOK;
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.CancelButton = this.btnCancel;
			this.ClientSize = new System.Drawing.Size(283, 151);
			this.Controls.Add(this.lblServices);
			this.Controls.Add(this.btnServices);
			this.Controls.Add(this.txtPattern);
			this.Controls.Add(this.lblPattern);
			this.Controls.Add(this.txtType);
			this.Controls.Add(this.lblType);
			this.Controls.Add(this.txtName);
			this.Controls.Add(this.lblName);
			this.Controls.Add(this.btnOK);
			this.Controls.Add(this.btnCancel);
			this.Controls.Add(this.txtServices);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedToolWindow;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "frmAddChemTextType";
			this.ShowIcon = false;
			this.ShowInTaskbar = false;
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
			this.Text = "Add ChemText Type";
			this.ResumeLayout(false);
			this.PerformLayout();

		}
		#endregion
	}
}
