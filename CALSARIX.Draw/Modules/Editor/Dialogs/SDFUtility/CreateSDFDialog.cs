/*
 * Builds an SD file from structure files the user picks, or from a folder path typed into the
 * input box, writing one record per readable non-reaction structure. The TextChanged handlers on
 * the two text boxes validate input and output, post messages through the error provider, and
 * recompute whether Create is enabled through EnableOK. Browsing for input fills _InputFiles and
 * shows a shortened list of names, while typing a folder path fills _InputFiles from that folder.
 * Create converts each file to molfile text, appends it to one buffer and writes the buffer, then
 * sets OutputFile and DialogResult for the caller.
 */
using System;
using System.IO;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Text;
using System.Windows.Forms;
using CALSARIX.Draw.Nodes;
using CALSARIX.Draw;
using CALSARIX.Draw.Chemistry;
using CALSARIX.Draw.Chemistry.IO;

namespace CALSARIX.Draw.Modules.Editor.Dialogs.SDFUtility
{
	public class CreateSDFDialog : Form
	{
		private string[] _InputFiles;
		/// <summary>
		/// True while the input browse handler writes its shortened name list, so the input box's
		/// TextChanged handler does not validate that list as a path.
		/// </summary>
		private bool _IsBusy;
		/// <summary>
		/// True only when the output path came from the save dialog and has not been edited since.
		/// In that case Create skips its own overwrite prompt, because the save dialog already asks
		/// by default.
		/// </summary>
		private bool _IsBrowseButtonClickDone;

		/// <summary>
		/// Set to the written path only after a successful Create, and read together with
		/// DialogResult.
		/// </summary>
		public string OutputFile = string.Empty;

		public EditorModule _editor;

		private IContainer components;
		private TextBox _InputFilesTextBox;
		private Label label1;
		private Button _FileBrowseButton;
		private Button _OutputBrowseButton;
		private Label label2;
		private TextBox _OutputLocationTextBox;
		private Button _CancelButton;
		private Button _CreateSDFButton;
		private ErrorProvider errorProvider1;
		private ToolTip toolTip1;

		public CreateSDFDialog()
		{
			InitializeComponent();
		}

		private void _FileBrowseButton_Click(object sender, EventArgs e)
		{
			_IsBusy = true;
			if (errorProvider1.GetError(_InputFilesTextBox) != string.Empty)
				errorProvider1.SetError(_InputFilesTextBox, string.Empty);

			OpenFileDialog ofd = new OpenFileDialog();
			ofd.Multiselect = true;
			ofd.Title = "Select Files...";
			ofd.Filter = "Structure Files (*.mol, *.skc, *.smi, *.cdx)|*.mol; *.skc; *.smi; *.cdx|Molfiles (*.mol)|*.mol|Sketch files (*.skc)|*.skc|ChemDraw files (*.cdx)|*.cdx|SMILES files (*.smi)|*.smi";
			ofd.DefaultExt = "*.mol";
			if (ofd.ShowDialog() == DialogResult.OK)
			{
				// Only the first 51 names are gathered for display, but every selected path stays
				// in _InputFiles. The joined list is cut to 50 characters, so names totalling 80
				// characters show their first 50 followed by " [More...]".
				_InputFiles = ofd.FileNames;
				string fileNames = string.Empty;
				List<string> Filenames = new List<string>();
				int i = 0;
				foreach (string s in _InputFiles)
				{
					Filenames.Add(Path.GetFileName(s));
					i++;
					if (i == 51)
						break;
				}
				fileNames = string.Join(", ", Filenames.ToArray());
				if (fileNames.Length > 50)
					this._InputFilesTextBox.Text = fileNames.Substring(0, 50) + " [More...]";
				else
					this._InputFilesTextBox.Text = fileNames;
			}
			_IsBusy = false;
			this._CreateSDFButton.Enabled = EnableOK();
		}

		private void _OutputBrowseButton_Click(object sender, EventArgs e)
		{
			SaveFileDialog sfd = new SaveFileDialog();
			sfd.Title = "Provide Output Location and File Name...";
			sfd.Filter = "SDfiles (*.sdf)|*.sdf";
			sfd.DefaultExt = "*.sdf";
			if (sfd.ShowDialog() == DialogResult.OK)
			{
				// Setting Text fires TextChanged, which clears the flag, so the flag must be set
				// after this assignment.
				this._OutputLocationTextBox.Text = sfd.FileName;
				_IsBrowseButtonClickDone = true;
			}
		}

		private void _CreateSDFButton_Click(object sender, EventArgs e)
		{
			// Only hand-typed paths get this overwrite prompt; answering No leaves the dialog
			// open.
			if (!_IsBrowseButtonClickDone)
				if (File.Exists(this._OutputLocationTextBox.Text))
					if (MessageBox.Show(Path.GetFileName(this._OutputLocationTextBox.Text) + " " + "already exists" + "\n" + "Do you want to replace it?", "Create SDF", MessageBoxButtons.YesNo, MessageBoxIcon.Question) == DialogResult.No)
						return;

			MoleculeIO moleculeIO = new MoleculeIO();
			StringBuilder sb = new StringBuilder();
			foreach (string file in _InputFiles ?? new string[0])
			{
				string molFile = string.Empty;
				try
				{
					string extn = Path.GetExtension(file);
					// The match ignores case: any other extension leaves molFile
					// empty and the file is skipped.
					switch (extn.ToLowerInvariant())
					{
						case ".mol":
							{
								// With ForceV3000 the molfile is parsed and rewritten using the
								// editor's preferences; otherwise the file text is copied as is,
								// minus trailing whitespace.
								if(_editor != null && _editor.prefs.ForceV3000)
									molFile = moleculeIO.ReadMolecule(file).GetMolfileString(_editor.prefs.molPrefs);
								else
									molFile = File.ReadAllText(file).TrimEnd();
								break;
							}
						case ".cdx":
							{
								CALSARIX.Draw.Chemistry.Molecule m = moleculeIO.ReadCDXMolecule(new MemoryStream(File.ReadAllBytes(file)));
								if (m.IsReaction())
									break;

								if (_editor != null && _editor.prefs.ForceV3000)
									molFile = m.GetMolfileString(_editor.prefs.molPrefs);
								else
									molFile = m.MolfileString;
								break;
							}
						case ".skc":
							{
								CALSARIX.Draw.Chemistry.Molecule m = moleculeIO.ReadMolecule(file);
								if (m.IsReaction())
									break;

								if (_editor != null && _editor.prefs.ForceV3000)
									molFile = m.GetMolfileString(_editor.prefs.molPrefs);
								else
									molFile = m.MolfileString;
								break;
							}
						case ".smi":
							{
								if (_editor != null && _editor.prefs.ForceV3000)
									molFile = moleculeIO.ReadMoleculeFromSmilesString(File.ReadAllText(file)).GetMolfileString(_editor.prefs.molPrefs);
								else
									molFile = moleculeIO.ReadMoleculeFromSmilesString(File.ReadAllText(file)).MolfileString;
								break;
							}
					}
				}
				catch
				{
					// A read or parse failure skips only this file, and the rest of the batch
					// continues.
					molFile = null;
				}
				if (!string.IsNullOrEmpty(molFile))
				{
					// A lone \n or \r becomes \r\n, so "A\nB\r\nC" becomes "A\r\nB\r\nC", while
					// existing \r\n pairs are kept.
					sb.Append(System.Text.RegularExpressions.Regex.Replace(molFile, @"((?<!\r)\n)|(\r(?!\n))", "\r\n"));
					// A terminator is added only when the text lacks one, so input that already
					// ends in $$$$ gets no second terminator.
					if (!molFile.EndsWith("$$$$"))
					{
						sb.Append("\n$$$$\r\n");
					}
					else
					{
						sb.Append("\r\n");
					}
				}
			}
			if (sb.Length > 0)
			{
				File.WriteAllText(_OutputLocationTextBox.Text, sb.ToString());
				OutputFile = _OutputLocationTextBox.Text;
				// The Yes or No answer becomes the dialog's result and tells the caller whether to
				// open OutputFile.
				DialogResult = MessageBox.Show("SD file created, Do you want to view this now?", "View SD File...", MessageBoxButtons.YesNo, MessageBoxIcon.Question);
				Close();
			}
			else
				MessageBox.Show("Please provide valid input files to create SD file", "Invalid Files...", MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
		}

		private void _CancelButton_Click(object sender, EventArgs e)
		{
			this.Close();
		}

		private void _OutputLocationTextBox_TextChanged(object sender, EventArgs e)
		{
			_IsBrowseButtonClickDone = false;
			if (errorProvider1.GetError(this._OutputLocationTextBox) != string.Empty)
				errorProvider1.SetError(this._OutputLocationTextBox, string.Empty);
			this._CreateSDFButton.Enabled = EnableOK();
			try
			{
				// The path needs an existing directory, a file name, and an extension of exactly
				// .sdf or .sd. The comparison is case-sensitive, so .SDF is rejected.
				if (string.IsNullOrEmpty(this._OutputLocationTextBox.Text) || !Directory.Exists(Path.GetDirectoryName(_OutputLocationTextBox.Text))
					|| string.IsNullOrEmpty(Path.GetFileName(_OutputLocationTextBox.Text)) ||
					(Path.GetExtension(_OutputLocationTextBox.Text) != ".sdf" && Path.GetExtension(_OutputLocationTextBox.Text) != ".sd"))
				{
					errorProvider1.SetError(this._OutputLocationTextBox, "Please provide a valid location and a file name");
					this._CreateSDFButton.Enabled = EnableOK();
					return;
				}

				// A path rooted without a drive, such as \dir\out.sdf, has the root \ and is
				// rejected, as is a drive that does not exist. Invalid path characters make the
				// Path calls throw into the catch below.
				string drive = Path.GetPathRoot(_OutputLocationTextBox.Text);
				if(drive == @"\" || !Directory.Exists(drive))
				{
					errorProvider1.SetError(this._OutputLocationTextBox, "Please provide a valid drive location");
					this._CreateSDFButton.Enabled = EnableOK();
					return;
				}
			}
			catch
			{
				errorProvider1.SetError(this._OutputLocationTextBox, "Please provide a valid location and a file name");
				this._CreateSDFButton.Enabled = EnableOK();
			}
		}

		private void _InputFilesTextBox_TextChanged(object sender, EventArgs e)
		{
			if (_IsBusy)
				return;
			if (errorProvider1.GetError(this._InputFilesTextBox) != string.Empty)
				errorProvider1.SetError(this._InputFilesTextBox, string.Empty);
			this._CreateSDFButton.Enabled = EnableOK();
			try
			{
				// Text that is not a rooted path, such as the name list written by browsing,
				// passes without error and leaves _InputFiles unchanged.
				if(string.IsNullOrEmpty(this._InputFilesTextBox.Text) || ((Path.IsPathRooted(_InputFilesTextBox.Text) && !Directory.Exists(Path.GetDirectoryName(_InputFilesTextBox.Text)))))
				{
					errorProvider1.SetError(this._InputFilesTextBox, "Please provide valid files or location");
					this._CreateSDFButton.Enabled = EnableOK();
					return;
				}

				if(Path.IsPathRooted(_InputFilesTextBox.Text) && Directory.Exists(Path.GetDirectoryName(_InputFilesTextBox.Text)))
				{
					try
					{
						// A rooted path is taken as a folder and replaced by all of its top-level
						// files; Create later skips unsupported extensions. A path naming a file
						// throws here and is reported.
						_InputFiles = Directory.GetFiles(_InputFilesTextBox.Text);
					}
					catch
					{
						errorProvider1.SetError(this._InputFilesTextBox, "Please provide valid files or location");
						this._CreateSDFButton.Enabled = EnableOK();
						return;
					}
				}
			}
			catch
			{
				errorProvider1.SetError(this._InputFilesTextBox, "Please provide valid files or location");
				this._CreateSDFButton.Enabled = EnableOK();
			}
		}

		private bool EnableOK()
		{
			if (!string.IsNullOrEmpty(_InputFilesTextBox.Text) && !string.IsNullOrEmpty(_OutputLocationTextBox.Text) &&
				errorProvider1.GetError(this._InputFilesTextBox) == string.Empty && errorProvider1.GetError(this._OutputLocationTextBox) == string.Empty)
			{
				return true;
			}
			return false;
		}

		protected override void Dispose(bool disposing)
		{
			if (disposing && (components != null))
				components.Dispose();
			base.Dispose(disposing);
		}

		/// <summary>
		/// Create starts disabled until validation enables it. Enter triggers Create, and Escape or
		/// Cancel closes the dialog with a Cancel result.
		/// </summary>
		private void InitializeComponent()
		{
			this.components = new Container();
			this._InputFilesTextBox = new TextBox();
			this.label1 = new Label();
			this._FileBrowseButton = new Button();
			this._OutputBrowseButton = new Button();
			this.label2 = new Label();
			this._OutputLocationTextBox = new TextBox();
			this._CreateSDFButton = new Button();
			this._CancelButton = new Button();
			this.errorProvider1 = new ErrorProvider(this.components);
			this.toolTip1 = new ToolTip(this.components);
			((ISupportInitialize)(this.errorProvider1)).BeginInit();
			this.SuspendLayout();
			// 
			// _InputFilesTextBox
			// 
			this._InputFilesTextBox.Location = new Point(7, 28);
			this._InputFilesTextBox.Name = "_InputFilesTextBox";
			this._InputFilesTextBox.Size = new Size(309, 20);
			this._InputFilesTextBox.TabIndex = 0;
			this.toolTip1.SetToolTip(this._InputFilesTextBox, "To select all files from a folder, paste the complete folder path");
			this._InputFilesTextBox.TextChanged += new EventHandler(this._InputFilesTextBox_TextChanged);
			// 
			// label1
			// 
			this.label1.AutoSize = true;
			this.label1.Location = new Point(7, 11);
			this.label1.Name = "label1";
			this.label1.Size = new Size(116, 13);
			this.label1.TabIndex = 2;
			this.label1.Text = "Select Structure Files...";
			// 
			// _FileBrowseButton
			// 
			this._FileBrowseButton.Location = new Point(326, 26);
			this._FileBrowseButton.Name = "_FileBrowseButton";
			this._FileBrowseButton.Size = new Size(67, 23);
			this._FileBrowseButton.TabIndex = 3;
			this._FileBrowseButton.Text = "Browse";
			this._FileBrowseButton.UseVisualStyleBackColor = true;
			this._FileBrowseButton.Click += new EventHandler(this._FileBrowseButton_Click);
			// 
			// _OutputBrowseButton
			// 
			this._OutputBrowseButton.Location = new Point(326, 68);
			this._OutputBrowseButton.Name = "_OutputBrowseButton";
			this._OutputBrowseButton.Size = new Size(67, 23);
			this._OutputBrowseButton.TabIndex = 6;
			this._OutputBrowseButton.Text = "Browse";
			this._OutputBrowseButton.UseVisualStyleBackColor = true;
			this._OutputBrowseButton.Click += new EventHandler(this._OutputBrowseButton_Click);
			// 
			// label2
			// 
			this.label2.AutoSize = true;
			this.label2.Location = new Point(7, 53);
			this.label2.Name = "label2";
			this.label2.Size = new Size(163, 13);
			this.label2.TabIndex = 5;
			this.label2.Text = "Output Location and File Name...";
			// 
			// _OutputLocationTextBox
			// 
			this._OutputLocationTextBox.Location = new Point(7, 70);
			this._OutputLocationTextBox.Name = "_OutputLocationTextBox";
			this._OutputLocationTextBox.Size = new Size(309, 20);
			this._OutputLocationTextBox.TabIndex = 4;
			this._OutputLocationTextBox.TextChanged += new EventHandler(this._OutputLocationTextBox_TextChanged);
			// 
			// _CreateSDFButton
			// 
			this._CreateSDFButton.Enabled = false;
			this._CreateSDFButton.Image = global::CALSARIX.Draw.Editor.Properties.Resources.SDFile_16x16;
			this._CreateSDFButton.ImageAlign = ContentAlignment.MiddleLeft;
			this._CreateSDFButton.Location = new Point(237, 108);
			this._CreateSDFButton.Name = "_CreateSDFButton";
			this._CreateSDFButton.Size = new Size(75, 23);
			this._CreateSDFButton.TabIndex = 7;
			this._CreateSDFButton.Text = "Create";
			this._CreateSDFButton.TextAlign = ContentAlignment.MiddleRight;
			this._CreateSDFButton.TextImageRelation = TextImageRelation.ImageBeforeText;
			this._CreateSDFButton.UseVisualStyleBackColor = true;
			this._CreateSDFButton.Click += new EventHandler(this._CreateSDFButton_Click);
			// 
			// _CancelButton
			// 
			this._CancelButton.DialogResult = DialogResult.Cancel;
			this._CancelButton.Image = global::CALSARIX.Draw.Editor.Properties.Resources.cancel;
			this._CancelButton.ImageAlign = ContentAlignment.MiddleLeft;
			this._CancelButton.Location = new Point(318, 108);
			this._CancelButton.Name = "_CancelButton";
			this._CancelButton.Size = new Size(75, 23);
			this._CancelButton.TabIndex = 7;
			this._CancelButton.Text = "Cancel";
			this._CancelButton.TextAlign = ContentAlignment.MiddleRight;
			this._CancelButton.TextImageRelation = TextImageRelation.ImageBeforeText;
			this._CancelButton.UseVisualStyleBackColor = true;
			this._CancelButton.Click += new EventHandler(this._CancelButton_Click);
			// 
			// errorProvider1
			// 
			this.errorProvider1.ContainerControl = this;
			// 
			// CreateSDFDialog
			// 
			this.AcceptButton = this._CreateSDFButton;
			this.AutoScaleDimensions = new SizeF(6F, 13F);
			this.AutoScaleMode = AutoScaleMode.Font;
			this.CancelButton = this._CancelButton;
			this.ClientSize = new Size(398, 143);
			this.Controls.Add(this._CreateSDFButton);
			this.Controls.Add(this._CancelButton);
			this.Controls.Add(this._OutputBrowseButton);
			this.Controls.Add(this.label2);
			this.Controls.Add(this._OutputLocationTextBox);
			this.Controls.Add(this._FileBrowseButton);
			this.Controls.Add(this.label1);
			this.Controls.Add(this._InputFilesTextBox);
			this.FormBorderStyle = FormBorderStyle.FixedDialog;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "CreateSDFDialog";
			this.ShowIcon = false;
			this.ShowInTaskbar = false;
			this.SizeGripStyle = SizeGripStyle.Hide;
			this.StartPosition = FormStartPosition.CenterParent;
			this.Text = "Create SD File";
			((ISupportInitialize)(this.errorProvider1)).EndInit();
			this.ResumeLayout(false);
			this.PerformLayout();
		}
	}
}
