/*
 * Splits an SD file into records, pulls the molfile block out of each one and writes it to its own
 * .mol file in an output folder. MolfileWriter reads the file into Records and hands them to
 * CreateMolFiles, which opens an optional log and calls CreateMolFile once per record. Each file
 * is named after an SD data field, a generated number or a name computed from the structure, and a
 * clash with an existing file gets a numbered suffix. The fields LogPath, filename, path and
 * MolfileString are shared between calls and overwritten for every record, so one instance should
 * not run two exports at once. GetValidSDFNameFields lists the data fields that can be used as
 * file names.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.IO;

using CALSARIX.Draw.Nodes;
using CALSARIX.Draw.Chemistry;
using CALSARIX.Draw.Utils;
using System.Windows.Forms;
using CALSARIX.Draw.Renderer;
using CALSARIX.Draw.Chemistry.IO;
using CALSARIX.Draw.StructureConversion;


namespace CALSARIX.Draw.Modules.Editor.Dialogs.SDFUtility
{
	public class SDFMolfileWriter
	{
		/// <summary>
		/// Used only by FixMolfileString, which loads the text into it as a check and then clears
		/// it again.
		/// </summary>
		protected internal Renderer.Renderer ren = new Renderer.Renderer();
		StructureConverter sc = new StructureConverter();
		string filename = string.Empty;
		string path = string.Empty;
		/// <summary>
		/// An empty value means no logging; CreateMolFiles sets it and every step that logs reads
		/// it.
		/// </summary>
		string LogPath = string.Empty;
		string MolfileString = string.Empty;
		/// <summary>
		/// Filled by both file-reading methods, and each of them replaces the list.
		/// </summary>
		List<string> Records;
		/// <summary>
		/// Next suffix number to try when a file name is already taken; it is reset to 2 for each
		/// clash.
		/// </summary>
		int DuplicateName_Count = 0;



		/// <summary>
		/// Returns a status message rather than throwing: any failure while reading becomes "Export
		/// Failed: " plus the exception message.
		/// </summary>
		public string MolfileWriter(string SDFFilePath, string SDFNameField, string OutputPath, string logfilename, ToolStripLabel progress)
		{

			try
			{
				StringBuilder currentSDFString = new StringBuilder();
				this.Records = new List<string>();
				using (StreamReader reader = System.IO.File.OpenText(SDFFilePath))
				{
					// The whole record so far is searched for the "$$$$" terminator after each
					// line, so lines after the last terminator are never added to a record.
					while (reader.Peek() >= 0)
					{
						currentSDFString.AppendLine(reader.ReadLine());

						if (currentSDFString.ToString().Contains("$$$$"))
						{
							this.Records.Add(currentSDFString.ToString());
							currentSDFString = new StringBuilder();
							Console.Write(".");
						}
						// Pumps the UI message queue so the window stays responsive during long
						// reads.
						Application.DoEvents();

					}
				}

				return CreateMolFiles(Records.ToArray(), SDFFilePath, SDFNameField, OutputPath, logfilename, progress);
			}
			catch (Exception ex)
			{

				return "Export Failed: " + ex.Message;
			}
		}
		/// <summary>
		/// Writes the log header, then processes the records in order; the count passed by
		/// reference grows only when a file is actually written.
		/// </summary>
		public string CreateMolFiles(string[] currentSDFStringArray, string SDFFilePath, string SDFNameField, string OutputPath, string logfilename, ToolStripLabel progress)
		{


			int length = currentSDFStringArray.Length;
			int count = 0;
			// The non-short-circuit & evaluates both sides; logging starts only when the folder
			// exists and the log name is not "nolog".
			if (Directory.Exists(OutputPath) & logfilename != "nolog")
			{
				// Joins folder and name without doubling a trailing backslash.
				if (OutputPath.EndsWith("\\"))
				{
					LogPath = OutputPath + logfilename;
				}
				else
				{
					LogPath = OutputPath + Path.DirectorySeparatorChar + logfilename;
				}
				if (File.Exists(LogPath))
				{
					File.Delete(LogPath);
				}
				// Any earlier log of the same name is replaced rather than appended to.
				System.IO.File.WriteAllText(LogPath, "SDFMolfileWriter Log: parsing file " + SDFFilePath + " (Started: " + DateTime.Now.ToShortDateString() + " " + DateTime.Now.ToLongTimeString() + ")\r\n");
			}
			else
			{
				LogPath = string.Empty;
			}

			// The log header has already been written at this point, but no completion lines
			// follow.
			if (currentSDFStringArray.Length == 0)
			{
				return "Export Failed: Invalid SDF, 0 structures written to Molfile";
			}
			else
			{

				for (int pos = 0; pos < length; pos++)
				{
					// A non-empty result stops the whole export at once; failures inside a record
					// are logged and return empty, so the loop skips that record.
					string result = CreateMolFile(currentSDFStringArray, pos, progress, SDFNameField, OutputPath, ref count);
					if (result != string.Empty)
					{
						return result;
					}
				}

			}

			if (LogPath != string.Empty)
			{
				System.IO.File.AppendAllText(LogPath, "Export Succeeded: " + count.ToString() + " structures converted to Molfile\r\n");
				System.IO.File.AppendAllText(LogPath, "SDFMolfileWriter Log: parsing file " + SDFFilePath + " (Completed: " + DateTime.Now.ToShortDateString() + " " + DateTime.Now.ToLongTimeString() + ")\r\n");
			}
			// The number reported is files written, which can be smaller than the number of
			// records.
			return "Export Succeeded: " + count.ToString() + " structures converted to Molfile";
		}
		/// <summary>
		/// Runs without a progress label or a shared counter: each record gets a fresh count of 0,
		/// so with "*numberGen" three records become 0.mol, 0(2).mol and 0(3).mol. Logging happens
		/// only if LogPath was set by an earlier call.
		/// </summary>
		public void CreateMolFiles(string[] currentSDFStringArray, string SDFNameField, string OutputPath, bool createFolder = false)
		{
			int length = currentSDFStringArray.Length;

			for (int pos = 0; pos < length; pos++)
			{
				CreateMolFile(currentSDFStringArray, pos, SDFNameField, OutputPath, createFolder);
			}

		}
		public void CreateMolFile(string[] currentSDFStringArray, int MolPosition, string SDFNameField, string OutputPath, bool createFolder = false)
		{
			int count = 0;
			CreateMolFile(currentSDFStringArray, MolPosition, new ToolStripLabel(), SDFNameField, OutputPath, ref count, createFolder);

		}
		/// <summary>
		/// Writes one record, chosen by index, and returns an empty string unless the output folder
		/// is missing. Extraction and naming errors are thrown inside the try and written to the
		/// log by the catch below, so they never reach the caller.
		/// </summary>
		public string CreateMolFile(string[] currentSDFStringArray, int MolPosition, ToolStripLabel progress, string SDFNameField, string OutputPath, ref int count, bool createFolder = false)
		{
			int length = currentSDFStringArray.Length;


			try
			{
				// Reports a 1-based position, e.g. index 4 of 10 shows "5 of 10".
				progress.Text = "Generating Molfiles... " + (MolPosition + 1) + " of " + length;


				// An empty result means FixMolfileString failed; that case is routed to the "Error
				// reading molfile" exception further down.
				MolfileString = GetMolecule(currentSDFStringArray[MolPosition]);


				string totalfilename = string.Empty;

				if (MolfileString != string.Empty)
				{

					// A name field starting with "*" picks a generated name, compared without
					// regard to case; any other value is looked up as an SD data field of this
					// record.
					if (SDFNameField.ToLower() == "*numbergen")
					{
						// Uses the number of files written so far, so the first file written is
						// "0".
						filename = count.ToString();

					}
					else if (SDFNameField.ToLower() == "*nema" | SDFNameField.ToLower() == "*smiles" | SDFNameField.ToLower() == "*iupac" | SDFNameField.ToLower() == "*inchikey")
					{
						filename = GetName(MolfileString, SDFNameField.ToLower(), OutputPath);



					}
					else
					{
						filename = GetFileName(currentSDFStringArray[MolPosition], SDFNameField);


					}

					// Caps long names, e.g. a 250-character name becomes its first 190 characters
					// plus "...", 193 in all.
					if (filename.Length > 200)
					{
						filename = filename.Substring(0, 190) + "...";
					}

					// Removes characters that are not allowed in Windows file names, so names
					// taken from field data or SMILES can still be used as paths.
					filename = filename.Replace(":", "").Replace("*", "").Replace("?", "").Replace("<", "").Replace(">", "").Replace("|", "").Replace(@"\", "").Replace("/", "");

					totalfilename = filename;

					if (createFolder)
					{
						// The subfolder comes from the record's SCSR_CLASS field; if the field is
						// missing it is empty, and Path.Combine then returns OutputPath unchanged.
						string nemafolder = ToFolderName(GetFolderName(currentSDFStringArray[MolPosition], "SCSR_CLASS"));

						OutputPath = Path.Combine(OutputPath, nemafolder);
					}

					if (OutputPath.EndsWith("\\"))
					{
						path = OutputPath + filename + ".mol";
					}
					else
					{
						path = OutputPath + Path.DirectorySeparatorChar + filename + ".mol";
					}

					//Check to see if a file already exists of a similar name
					if (System.IO.File.Exists(path))
					{
						// Finds a free name by counting up, e.g. with aspirin.mol and
						// aspirin(2).mol already present, the file becomes aspirin(3).mol.
						DuplicateName_Count = 2;

						if (filename.Length > 200)
						{
							filename = filename.Substring(0, 190) + "...";
						}

						while (System.IO.File.Exists(path))
						{
							totalfilename = filename + "(" + DuplicateName_Count + ")";
							path = OutputPath + Path.DirectorySeparatorChar + totalfilename + ".mol";
							DuplicateName_Count = DuplicateName_Count + 1;
						}
					}

					// At this point totalfilename is the final name without an extension; an empty
					// name only reaches the throw below when no suffix was added.
					if (totalfilename != string.Empty)
					{
						filename = totalfilename + ".mol";
					}

					if (filename != string.Empty)
					{

						//remove invalid file characters
						filename = filename.Replace(":", "").Replace("*", "").Replace("?", "").Replace("<", "").Replace(">", "").Replace("|", "").Replace(@"\", "").Replace("/", "");

						// The class subfolder is created on demand; a plain output folder must
						// already exist, or the export stops with "Invalid Path".
						if (createFolder)
						{
							if (!System.IO.Directory.Exists(OutputPath))
							{
								Directory.CreateDirectory(OutputPath);
							}
						}

						if (Directory.Exists(OutputPath))
						{
							if (OutputPath.EndsWith("\\"))
							{
								path = OutputPath + filename;
							}
							else
							{
								path = OutputPath + Path.DirectorySeparatorChar + filename;
							}



							//save molfilestring to file

							try
							{
								// A failed write is logged and that record is skipped, and count
								// is not increased, so the next record reuses its number.
								System.IO.File.WriteAllText(path, MolfileString);
								if (LogPath != string.Empty)
								{
									System.IO.File.AppendAllText(LogPath, "Record " + (count + 1) + " Molfile saved as: " + path + "\r\n");
								}
								count = count + 1;
							}
							catch (Exception ex)
							{
								Application.DoEvents();
								if (LogPath != string.Empty)
								{
									System.IO.File.AppendAllText(LogPath, ex.Message + " " + path + "\r\n");
								}
							}
						}
						else
						{
							return "Export Failed: Invalid Path";
						}

					}

					else
					{

						// The outer catch below turns this into a log line and the loop continues
						// with the next record.
						throw new Exception("Export Failed for record " + (MolPosition + 1) + ": Filename field missing from SDF record");
					}

				}
				else
				{

					throw new Exception("Export Failed for record " + (MolPosition + 1) + ": Error reading molfile from SDF");
				}

			}


			catch (Exception ex)
			{
				// Every per-record failure ends here and is logged only, so the caller still gets
				// an empty string.
				Application.DoEvents();
				if (LogPath != string.Empty)
				{
					System.IO.File.AppendAllText(LogPath, ex.Message + "\r\n");
				}
			}



			Application.DoEvents();

			return string.Empty;

		}
		/// <summary>
		/// Reads one SD data field's value from a record, compared without regard to case; it
		/// returns an empty string when the field is absent.
		/// </summary>
		public string GetFolderName(string SDFRecord, string SDFFolderField)
		{

			string folderName = "";

			// Skips past "M  END" and its line break, turns each "> <" header into a "|"
			// separator, drops the newlines and splits; e.g. "> <ID>\r\n42" becomes the piece
			// "ID>42", whose parts are "ID" and "42".
			string[] lineArray = SDFRecord.Substring(SDFRecord.ToUpper().IndexOf("M  END") + 7).Replace("> <", "|").Replace(">  <", "|").Replace(">     <", "|").Substring(1).Replace("\r", "").Replace("\n", "").Split(Convert.ToChar("|"));
			for (int i = 0; i < lineArray.Length; i++)
			{
				try
				{
					string[] flds = lineArray[i].Split(Convert.ToChar(">"));

					if (flds[0].Replace("<", "").Trim().ToLower() == SDFFolderField.ToLower())
					{
						folderName = flds[1].Replace("$$$$", "").Trim();
						if (folderName.Contains("\n"))
						{
							folderName = folderName.Replace("\n", "|").Split(Convert.ToChar("|"))[1];
						}

						break;

					}
				}
				catch (Exception ex)
				{
					if (LogPath != string.Empty)
					{
						System.IO.File.AppendAllText(LogPath, ex.Message + "\r\n");
					}
				}

			}


			return folderName;
		}
		/// <summary>
		/// Strips every character the platform does not allow in file names, then trailing dots and
		/// spaces.
		/// </summary>
		private static string ToFolderName(string name)
		{
			foreach (char c in Path.GetInvalidFileNameChars())
			{
				name = name.Replace(c.ToString(), "");
			}
			return name.Trim().TrimEnd('.', ' ');
		}
		/// <summary>
		/// Reads the file the same way MolfileWriter does, then works out which field names can be
		/// used for naming.
		/// </summary>
		public string[] GetValidSDFNameFields(string SDFFilePath)
		{

			StringBuilder currentSDFString = new StringBuilder();
			this.Records = new List<string>();
			using (StreamReader reader = System.IO.File.OpenText(SDFFilePath))
			{
				while (reader.Peek() >= 0)
				{
					currentSDFString.AppendLine(reader.ReadLine());

					if (currentSDFString.ToString().Contains("$$$$"))
					{
						this.Records.Add(currentSDFString.ToString());
						currentSDFString = new StringBuilder();

					}
					Application.DoEvents();

				}
			}

			return GetValidSDFNameFields(Records.ToArray());
		}
		/// <summary>
		/// Candidate labels come from the first record; the later passes remove some of them, and
		/// the five generated-name options are always appended at the end.
		/// </summary>
		public string[] GetValidSDFNameFields(string[] SdfStringArray)
		{

			string labelName = string.Empty;
			string[] lineArray;
			string[] data = SdfStringArray;
			List<string> SDFLabels = new List<string>();


			// Splits the data block after "M  END" into "LABEL>value" pieces, the same way
			// GetFolderName does; labels are kept in upper case.
			string record = data[0].Substring(data[0].ToUpper().IndexOf("M  END") + 7).Replace("> <", "|").Replace(">  <", "|").Replace(">     <", "|").Replace("$$$$", "");

			record = record.Substring(1).Replace("\r", "").Replace("\n", "");

			foreach (string lbl in record.Split(Convert.ToChar("|")))
			{
				lineArray = lbl.Split(Convert.ToChar(">"));
				labelName = lineArray[0];
				if (labelName.Trim() != "")
				{
					SDFLabels.Add(labelName.ToUpper());
				}
			}


			//clean label typos
			for (int i = 1; i < data.Length; i++)
			{
				try
				{
					record = data[i].Substring(data[i].ToUpper().IndexOf("M  END") + 7);
					for (int j = 0; j < SDFLabels.Count; j++)
					{
						// Keeps only labels that every later record also contains as "<LABEL>";
						// stepping j back keeps the index in place after a removal.
						if (!record.ToUpper().Contains("<" + SDFLabels[j] + ">"))
						{
							SDFLabels.RemoveAt(j);
							j--;
						}

						Application.DoEvents();

					}
				}
				catch { }

				Application.DoEvents();
			}


			//CHECK TO SEE IF THESE ARE DUPLICATED FIELDS (great long load time)
			for (int i = 0; i < data.Length; i++)
			{
				try
				{
					int counter = 0;
					record = data[i].Substring(data[i].ToUpper().IndexOf("M  END") + 7).Replace("> <", "|").Replace(">  <", "|").Replace(">     <", "|");

					record = record.Substring(1).Replace("\r", "").Replace("\n", "");

					lineArray = record.Split(Convert.ToChar("|"));

					for (int k = 0; k < lineArray.Length; k++)
					{
						try
						{
							string[] flds = lineArray[k].Split(Convert.ToChar(">"));
							if (SDFLabels.Contains(flds[0].ToUpper()))
							{
								counter = 0;
								for (int j = 0; j < data.Length; j++)
								{
									// Searches every record for this "LABEL>value" text, without
									// regard to case; once two records contain it, the label is
									// dropped, so the labels left tend to tell records apart. With
									// n records this is roughly n² string searches.
									if (data[j].ToUpper().Contains(lineArray[k].ToUpper()))
									{
										counter = counter + 1;
										if (counter >= 2)
										{
											SDFLabels.Remove(flds[0].ToUpper());
										}
									}
								}
							}
						}
						catch { }
						Application.DoEvents();
					}
				}
				catch { }
				Application.DoEvents();
			}

			// The "*" prefix marks generated names; CreateMolFile compares them in lower case.
			SDFLabels.Add("*InChIKey");
			SDFLabels.Add("*IUPAC");
			SDFLabels.Add("*NEMA");
			SDFLabels.Add("*numberGen");
			SDFLabels.Add("*SMILES");
			return SDFLabels.ToArray();
		}
		public string GetMolecule(string SDFRecord, bool isFixMolStr = true)
		{

			return GetMolFromRecord(SDFRecord, isFixMolStr);

		}

		/// <summary>
		/// Removes one leading line break when the text starts with two, e.g. "\r\n\r\nTitle"
		/// becomes "\r\nTitle".
		/// </summary>
		protected internal string TrimMolfileString(string MolfileString)
		{
			if (MolfileString.StartsWith("\r\n\r\n"))
			{
				MolfileString = MolfileString.Substring(2);
			}
			if (MolfileString.StartsWith("\n\n"))
			{
				MolfileString = MolfileString.Substring(1);
			}
			return MolfileString;
		}
		protected internal string FixMolfileString(string MolfileString, bool isFixMolStr)
		{
			// Text that uses only "\n" line endings is converted to "\r\n" endings, with leading
			// whitespace trimmed first.
			if (!MolfileString.TrimStart().Contains("\r\n"))
			{
				MolfileString = MolfileString.TrimStart().Replace("\n", "\r\n");
			}

			try
			{
				if (isFixMolStr)
				{
					// Loading the text into the renderer acts as a check: if its MolfileString
					// reads back as null, a line break is put in front of the text. An exception
					// makes the result empty, which the callers treat as an unreadable record.
					ren.MolfileString = MolfileString;
					if (ren.MolfileString == null)
					{
						MolfileString = "\r\n" + MolfileString;
					}
				}
			}
			catch
			{
				MolfileString = "";
			}

			// Clears the renderer so the next record starts from an empty state.
			ren.MolfileString = "";

			return MolfileString;
		}
		/// <summary>
		/// Builds the molfile text for a record that has no structure block: a molecule holding one
		/// fragment and a NoStruct node at a new Point3d.
		/// </summary>
		protected internal string nostructure()
		{
			NoStruct nostruct = new NoStruct(NoStruct.OTYPE);
			nostruct.Xyz = new Point3d();
			Fragment f = new Fragment();
			Molecule mol = new Molecule();
			f.AddChild(nostruct);
			mol.AddChild(f);
			mol.AddChild(nostruct);
			return mol.MolfileString;
		}
		protected internal string GetMolFromRecord(string Record, bool isFixMolfileStr)
		{
			string newMolFileStr = string.Empty;

			// R-group files are cut after "$END MOL" plus one character (8 + 1); plain molfiles
			// are cut right after the 6 characters of "M  END".
			if (Record.Contains("$RGP") == true)
			{
				newMolFileStr = TrimMolfileString(Record.Substring(0, Record.ToUpper().IndexOf("$END MOL") + 9));
			}
			else if (Record.Contains("M  END") == true)
			{
				newMolFileStr = TrimMolfileString(Record.Substring(0, Record.ToUpper().TrimEnd().IndexOf("M  END") + 6));
			}
			else
			{
				//if no structure use nostructure
				newMolFileStr = nostructure();
			}

			//fix mol string newline pumbers
			newMolFileStr = FixMolfileString(newMolFileStr, isFixMolfileStr);

			return newMolFileStr;


		}
		/// <summary>
		/// Looks up a field value the same way GetFolderName does; an empty result leads to the
		/// "Filename field missing" exception in CreateMolFile.
		/// </summary>
		public string GetFileName(string SDFRecord, string SDFNameField)
		{

			string filename = "";

			string[] lineArray = SDFRecord.Substring(SDFRecord.ToUpper().IndexOf("M  END") + 7).Replace("> <", "|").Replace(">  <", "|").Replace(">     <", "|").Substring(1).Replace("\r", "").Replace("\n", "").Split(Convert.ToChar("|"));
			for (int i = 0; i < lineArray.Length; i++)
			{
				try
				{
					string[] flds = lineArray[i].Split(Convert.ToChar(">"));

					if (flds[0].Replace("<", "").Trim().ToLower() == SDFNameField.ToLower())
					{
						filename = flds[1].Replace("$$$$", "").Trim();
						if (filename.Contains("\n"))
						{
							filename = filename.Replace("\n", "|").Split(Convert.ToChar("|"))[1];
						}

						break;

					}
				}
				catch (Exception ex)
				{
					if (LogPath != string.Empty)
					{
						System.IO.File.AppendAllText(LogPath, ex.Message + "\r\n");
					}
				}

			}


			return filename;
		}
		/// <summary>
		/// Expects the lower-cased name option; any other value gives an empty name.
		/// </summary>
		private string GetName(string MolfileString, string NameType, string OutputPath)
		{
			string filename = string.Empty;

			switch (NameType)
			{
				case "*nema":
					filename = CaldaDexAPIIO.GetNEMAKey(MolfileString);
					break;
				case "*iupac":
					filename = LandaTiaIO.MolfileStringToIUPAC(MolfileString, true);
					break;
				case "*inchikey":
					filename = GetInChIKey(MolfileString, true);
					break;
				case "*smiles":
					filename = CaldaDexAPIIO.MolfileStringToSMILES(MolfileString);
					break;
			}

			return filename;
		}
		/// <summary>
		/// Writes a single record to a path given by the caller; a failed write shows a message box
		/// instead of throwing.
		/// </summary>
		public void CreateMolFile(string sdfRecord, string filename)
		{
			MolfileString = GetMolecule(sdfRecord);


			if (MolfileString != string.Empty)
			{
				try
				{
					System.IO.File.WriteAllText(filename, MolfileString);
				}
				catch { MessageBox.Show("An error occured while saving the Mol file...", "Error", MessageBoxButtons.OK, MessageBoxIcon.Hand); }
			}
		}
		/// <summary>
		/// Returns the value of the named data field, or an empty string if the record does not
		/// have it.
		/// </summary>
		public string GetFieldData(string SDFRecord, string SDFNameField)
		{

			string filename = "";

			string[] lineArray = SDFRecord.Substring(SDFRecord.ToUpper().IndexOf("M  END") + 7).Replace("> <", "|").Replace(">  <", "|").Replace(">     <", "|").Substring(1).Replace("\r", "").Replace("\n", "").Split(Convert.ToChar("|"));
			for (int i = 0; i < lineArray.Length; i++)
			{
				try
				{
					string[] flds = lineArray[i].Split(Convert.ToChar(">"));

					if (flds[0].Replace("<", "").Trim().ToLower() == SDFNameField.ToLower())
					{
						filename = flds[1].Replace("$$$$", "").Trim();
						if (filename.Contains("\n"))
						{
							filename = filename.Replace("\n", "|").Split(Convert.ToChar("|"))[1];
						}

						break;

					}
				}
				catch (Exception ex)
				{
					if (LogPath != string.Empty)
					{
						System.IO.File.AppendAllText(LogPath, ex.Message + "\r\n");
					}
				}

			}


			return filename;
		}
		/// <summary>
		/// An empty or null key becomes "Error". With partialInChI set, only the text before the
		/// first hyphen is kept, e.g. "AAAA-BBBB-C" gives "AAAA".
		/// </summary>
		public string GetInChIKey(string molfileString, bool partialInChI)
		{
			string inchikey = string.Empty;

			inchikey = CaldaDexAPIIO.MolfileStringToInChIKey(molfileString);

			if (string.IsNullOrEmpty(inchikey))
			{
				inchikey = "Error";
			}
			else if (partialInChI)
			{

				inchikey = inchikey.Split("-".ToCharArray())[0];

			}

			return inchikey;
		}
		public string GetInChI(string molfileString)
		{
			string inchi = string.Empty;

			inchi = CaldaDexAPIIO.MolfileStringToInChIString(molfileString, false);

			return inchi;
		}
	}
}
