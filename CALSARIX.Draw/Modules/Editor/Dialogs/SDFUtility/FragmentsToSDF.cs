/*
 * Collects chemical fragments from the editor and offers to save them as one SD file: the selected
 * fragments, or, when nothing is selected, every fragment perceived in the canvas molfile.
 * ProcessFragmentsInCanvas takes a copy of the molfile, then ExtractFragments shows a marquee
 * progress dialog and starts a BackgroundWorker. The worker builds a dictionary of molfiles keyed
 * by structure, turns each entry into a record in _resultSDF and stores the count in
 * _fragmentCount. On completion the progress dialog closes, and if any fragments were found the
 * save dialog is shown.
 */
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows.Forms;
using System.Text;
using CALSARIX.Draw;
using CALSARIX.Draw.Nodes;
using CALSARIX.Draw.Chemistry;
using CALSARIX.Draw.Chemistry.IO;

namespace CALSARIX.Draw.Modules.Editor.Dialogs.SDFUtility
{
	public class FragmentsToSDF
	{
		MoleculeIO _molIO = new MoleculeIO();
		SDFHelper _SDHelper = new SDFHelper();
		List<string> _resultSDF;
		string _molfileString;
		SDFProgressDialog _MyProgress;
		int _fragmentCount;

		EditorModule _EditorModule;

		public FragmentsToSDF(EditorModule editor)
		{
			_EditorModule = editor;
		}

		public void ProcessFragmentsInCanvas()
		{
			// The molfile is read here, before the worker starts, so the worker uses this copy.
			_molfileString = _EditorModule.MolfileString;
			ExtractFragments();
		}

		private Dictionary<string, string> GetFragmentsDictionary() // Fragments from selected items
		{
			Dictionary<string, string> fragmentDictionary = new Dictionary<string, string>();
			string molFile = string.Empty;
			int i = 0;
			bool isDuplicateNeeded = false;
			bool respondedConfirmation = false;

			foreach (object obj in _EditorModule.Selection)
			{
				CALSARIX.Draw.ChemGraphicsObject graphicsObject = obj as CALSARIX.Draw.ChemGraphicsObject;
				if (graphicsObject != null)
				{
					if (graphicsObject is CALSARIX.Draw.Chemistry.Fragment)
					{
						i++;
						// Identical structures get identical keys. The first collision asks once
						// whether to keep duplicates, and that answer holds for the rest of the
						// loop.
						molFile = GetKey((graphicsObject as CALSARIX.Draw.Chemistry.Fragment).MolfileString);

						if (fragmentDictionary.ContainsKey(molFile))
						{
							if (!respondedConfirmation)
							{
								isDuplicateNeeded = AskIncludeDuplicates();
								respondedConfirmation = true;
							}
							// Keeping duplicates appends the running fragment number, so a third
							// fragment that matches key K gets the key K3. Declining lets the
							// repeat overwrite the earlier entry, which leaves one record.
							// Fragments whose key is empty are dropped.
							if (isDuplicateNeeded)
								molFile += i.ToString();
						}
						if (molFile != string.Empty)
							fragmentDictionary[molFile] = (graphicsObject as CALSARIX.Draw.Chemistry.Fragment).GetMolfileString(_EditorModule.prefs.molPrefs);
					}
				}
			}
			return fragmentDictionary;
		}

		private Dictionary<string, string> GetFragmentsDictionary(string molfileString)
		{
			Dictionary<string, string> fragmentDictionary = new Dictionary<string, string>();
			CALSARIX.Draw.Chemistry.Molecule mol = _molIO.ReadMoleculeFromString(molfileString);

			CALSARIX.Draw.Chemistry.Fragment.PerceiveFragments(mol);
			string molFile = string.Empty;
			int i = 0;
			bool isDuplicateNeeded = false;
			bool respondedConfirmation = false;

			foreach (CALSARIX.Draw.Chemistry.Molecule fragments in mol.GetChildrenOfType(NodeProperty.OBJECTTYPE_FRAGMENT))
			{
				i++;
				molFile = GetKey(fragments.MolfileString);

				if (fragmentDictionary.ContainsKey(molFile))
				{
					if (!respondedConfirmation)
					{
						isDuplicateNeeded = AskIncludeDuplicates();
						respondedConfirmation = true;
					}
					if (isDuplicateNeeded)
						molFile += i.ToString();
				}
				if (molFile != string.Empty)
					fragmentDictionary[molFile] = fragments.GetMolfileString(_EditorModule.prefs.molPrefs);
			}
			return fragmentDictionary;
		}

		private string GetKey(string molfilestring)
		{
			string key = string.Empty;
			// The key falls back from GetNEMA to SMILES to molecular formula, taking the first
			// non-empty result; it is empty only when all three are empty.
			key = _SDHelper.GetNEMA(molfilestring);
			if(key == string.Empty)
			{
				key = _SDHelper.GetSmilesFromMolfile(molfilestring);
				if(key == string.Empty)
					key = _SDHelper.GetMolFormula(molfilestring);
			}
			return key;
		}

		private string GetSDFRecordWithProperties(string molfile, Dictionary<string, string> molProperties)
		{
			StringBuilder molPropertyBlock = new StringBuilder();
			foreach (string propKey in molProperties.Keys)
			{
				// Each property becomes an SD data item: a > <name> header line followed by its
				// value. The record ends with the $$$$ terminator.
				molPropertyBlock.Append(string.Format("\r\n> <{0}>\r\n{1}", propKey, molProperties[propKey]));
			}
			return molfile + molPropertyBlock.ToString() + "\n$$$$\r\n";
		}

		private bool AskIncludeDuplicates()
		{
			bool answer = false;
			// This runs on the worker thread. Invoke runs the message box on the progress dialog's
			// thread and blocks until it is answered, and the closure carries the answer back.
			_MyProgress.Invoke((MethodInvoker)delegate
			{
				_MyProgress.SendToBack();
				answer = MessageBox.Show(_MyProgress, "Do you want to include duplicate structures in the file?", "Save Fragments", MessageBoxButtons.YesNo, MessageBoxIcon.Question) == DialogResult.Yes;
				_MyProgress.BringToFront();
			});
			return answer;
		}

		private void ExtractFragments()
		{
			_resultSDF = new List<string>();
			BackgroundWorker bgw = new BackgroundWorker();
			bgw.DoWork += new DoWorkEventHandler(bgw_DoWork);
			bgw.RunWorkerCompleted += new RunWorkerCompletedEventHandler(bgw_RunWorkerCompleted);

			_MyProgress = new SDFProgressDialog();
			_MyProgress.Text = "Process SDF";
			_MyProgress.lblProgress.Text = "Processing fragments... Please wait...";
			_MyProgress.StartPosition = FormStartPosition.CenterScreen;
			_MyProgress.progressBar1.Style = ProgressBarStyle.Marquee;
			_MyProgress.Show();
			_MyProgress.BringToFront();
			// DoEvents lets the progress dialog paint. The method returns while the worker runs.
			Application.DoEvents();

			bgw.RunWorkerAsync();
			Application.DoEvents();
		}

		private string SaveSDF()
		{
			string strFile = string.Empty;
			SaveFileDialog saveFileDialog1 = new SaveFileDialog()
			{
				DefaultExt = "*.rtf",
				Filter = "SD Files (*.sdf)|*.sdf",
				Title = "Save As...",
				ValidateNames = true,
				CheckPathExists = true,
				AutoUpgradeEnabled = true,
				AddExtension = true
			};

			// Returns the saved path, or an empty string on cancel or on a failed export; a failed
			// export is reported in a message box.
			DialogResult result = saveFileDialog1.ShowDialog();
			switch (result)
			{
				case DialogResult.OK:
					try
					{
						_SDHelper.Export(saveFileDialog1.FileName, _resultSDF.ToArray());
						strFile = saveFileDialog1.FileName;
					}
					catch (System.Exception ex)
					{
						strFile = string.Empty;
						MessageBox.Show("The file could not be saved.\r\n" + ex.Message, "Save Fragments", MessageBoxButtons.OK, MessageBoxIcon.Error);
					}
					break;
				case DialogResult.Cancel:
					strFile = string.Empty;
					break;
			}
			return strFile;
		}

		void bgw_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
		{
			// When the worker is started from the UI thread, this runs on that thread. e.Error
			// holds any exception thrown by the worker.
			_MyProgress.Close();
			if (e.Error != null)
				MessageBox.Show(e.Error.Message, "Sketch to SDF", MessageBoxButtons.OK, MessageBoxIcon.Error);
			else if (_fragmentCount > 0)
				SaveSDF();
			else
				MessageBox.Show("Processing completed, no sketch fragments found.", "Sketch to SDF", MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
		}

		void bgw_DoWork(object sender, DoWorkEventArgs e)
		{
			ProcessFragments();
		}

		private void ProcessFragments()
		{
			Dictionary<string, string> fragmentDictionary = new Dictionary<string, string>();
			// Any selection, even one without fragments, takes the selection path, and a selection
			// with no fragments ends in the no-fragments message.
			if (_EditorModule.Selection.Count > 0)
				fragmentDictionary = GetFragmentsDictionary();
			else
				fragmentDictionary = GetFragmentsDictionary(_molfileString);

			_fragmentCount = fragmentDictionary.Count;
			Dictionary<string, string> molprped = new Dictionary<string, string>();
			foreach (string fragment in fragmentDictionary.Keys)
			{
				// Each molfile is parsed and written again with the editor's preferences. The
				// empty property dictionary gives records with no data items.
				_resultSDF.Add(GetSDFRecordWithProperties(_molIO.ReadMoleculeFromString(fragmentDictionary[fragment]).GetMolfileString(_EditorModule.prefs.molPrefs), molprped));
			}
		}
	}
}
