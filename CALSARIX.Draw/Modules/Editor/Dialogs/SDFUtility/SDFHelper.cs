using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using System.Windows.Forms;
using System.Xml;
using CALSARIX.Draw.Chemistry;
using CALSARIX.Draw.Chemistry.IO;
using CALSARIX.Draw.Editor.Properties;
using CALSARIX.Draw.StructureResolver;
using CALSARIX.Draw.Utils;

namespace CALSARIX.Draw.Modules.Editor.Dialogs.SDFUtility
{
	/// <summary>
	/// Record work of the SDF viewer, search and export: splits SD files into records, takes a
	/// record's molfile and data items, computes values with the chemistry engine, fills the
	/// property and thumbnail lists, and looks structures up in DiscoveryGate through the
	/// structure resolver's configured NEMA-key service (answers are kept in MolDictionary).
	/// </summary>
	public class SDFHelper
	{
		const string SDGroup = "Data From SD File", DrawGroup = "Data Calculated by Draw", DGGroup = "Data From DG Web Service";
		static readonly string DictionaryPath = DrawUtil.ApplicationDataPathString + "SDFUtilityDGService\\MoleculeDictionary.xml";

		/// <summary>DiscoveryGate answers by NEMA key; written back by the viewer on closing.</summary>
		public static SerializableDictionary<string, MoleculeDictionaryEntry> MolDictionary = LoadDictionary();
		public static bool MolDictionaryUpdates;

		public bool ShowSDFileData = true, ShowDrawCalculatedData = true, ShowDGServiceData = true;
		string[] _records = new string[0];

		static SerializableDictionary<string, MoleculeDictionaryEntry> LoadDictionary()
		{
			var d = new SerializableDictionary<string, MoleculeDictionaryEntry>();
			try
			{
				if (File.Exists(DictionaryPath))
					using (XmlReader r = XmlReader.Create(DictionaryPath))
					{
						r.MoveToContent();
						d.ReadXml(r);
					}
			}
			catch { }
			return d;
		}

		static void OnUi(Control c, MethodInvoker a)
		{
			if (c != null && c.InvokeRequired) c.Invoke(a); else a();
		}

		/// <summary>Reads the file into records, each ending with its "$$$$" line.</summary>
		public string[] SDFLoader(string path, SDFProgressDialog progress)
		{
			var records = new List<string>();
			try
			{
				var sb = new StringBuilder();
				foreach (string line in File.ReadLines(path))
				{
					sb.AppendLine(line);
					if (line.StartsWith("$$$$"))
					{
						records.Add(sb.ToString());
						sb.Length = 0;
						if (progress != null && progress.Cancel) break;
					}
				}
				if (sb.ToString().Trim().Length > 0) records.Add(sb.ToString());
			}
			catch (Exception ex)
			{
				Log.Error(ex);
			}
			return _records = records.ToArray();
		}

		/// <summary>Writes the records, already SD-formatted, one after the other.</summary>
		public void Export(string fileName, string[] records)
		{
			File.WriteAllText(fileName, string.Concat(records));
		}

		/// <summary>
		/// Numbers of a range such as "1,3-5,8-": "-b" starts at min and "a-" ends at max; numbers
		/// are yielded as written (not clipped), text that is no number is skipped.
		/// </summary>
		public static IEnumerable<int> ParseRange(string range, int min, int max)
		{
			foreach (string part in (range ?? "").Split(new[] { ',', ';' }, StringSplitOptions.RemoveEmptyEntries))
			{
				string[] ends = part.Split('-');
				int a = min, b = max;
				if (ends.Length == 1 && int.TryParse(ends[0], out a))
					yield return a;
				else if (ends.Length == 2 && (ends[0].Trim().Length == 0 || int.TryParse(ends[0], out a))
				         && (ends[1].Trim().Length == 0 || int.TryParse(ends[1], out b)))
					for (int i = a; a <= b ? i <= b : i >= b; i += a <= b ? 1 : -1)
						yield return i;
			}
		}

		/// <summary>End of the structure part of a record, or -1 for a record without one.</summary>
		static int MolEnd(string record)
		{
			string up = record.ToUpper();
			int i = record.Contains("$RGP") ? up.IndexOf("$END MOL") : -1;
			if (i >= 0) return i + 8;
			i = up.IndexOf("M  END");
			return i >= 0 ? i + 6 : -1;
		}

		/// <summary>The molfile (or RG file) of a record; a no-structure molfile when it has none.</summary>
		public string GetMolFromRecord(string record)
		{
			int end = MolEnd(record);
			return end < 0 ? NoStructure() : TrimMolfileString(record.Substring(0, end));
		}

		/// <summary>Drops the blank line a split leaves in front of a molfile's header.</summary>
		public string TrimMolfileString(string molfile)
		{
			if (molfile.StartsWith("\r\n\r\n")) molfile = molfile.Substring(2);
			if (molfile.StartsWith("\n\n")) molfile = molfile.Substring(1);
			return molfile;
		}

		/// <summary>Molfile of an empty drawing, used for records without a structure.</summary>
		public string NoStructure()
		{
			return new SDFMolfileWriter().nostructure();
		}

		/// <summary>Adds the record's data items ("&gt; &lt;name&gt;" then value lines); the first of a name wins.</summary>
		public void GetSDFData(string record, Dictionary<string, string> data)
		{
			string name = null;
			var value = new StringBuilder();
			foreach (string raw in record.Substring(Math.Max(0, MolEnd(record))).Split('\n'))
			{
				string line = raw.TrimEnd('\r');
				if (line.StartsWith("$$$$")) break;
				int a, b;
				if (name == null)
				{
					if (line.StartsWith(">") && (a = line.IndexOf('<')) > 0 && (b = line.IndexOf('>', a)) > a)
					{
						name = line.Substring(a + 1, b - a - 1);
						value.Length = 0;
					}
				}
				else if (line.Length == 0)
				{
					if (!data.ContainsKey(name)) data[name] = value.ToString();
					name = null;
				}
				else
					value.Append(value.Length > 0 ? "\r\n" : "").Append(line);
			}
			if (name != null && !data.ContainsKey(name)) data[name] = value.ToString();
		}

		/// <summary>
		/// Shows a record: its structure in the renderer and, as the data switches allow, its SD
		/// items, the values Draw calculates and the DiscoveryGate data or availability.
		/// </summary>
		public void GetSDFData(string record, ListView lv, CALSARIX.Draw.Renderer.Renderer renderer, bool dgServiceEnabled, Label dgAvailable, Label toolTip)
		{
			string molfile = GetMolFromRecord(record);
			OnUi(renderer, () => renderer.MolfileString = molfile);
			if (ShowSDFileData)
			{
				var data = new Dictionary<string, string>();
				GetSDFData(record, data);
				AddRows(lv, SDGroup, data);
			}
			if (ShowDrawCalculatedData)
			{
				var calc = new Dictionary<string, string>();
				AddDrawValues(molfile, calc);
				AddRows(lv, DrawGroup, calc);
			}
			if (dgServiceEnabled)
			{
				if (ShowDGServiceData) WebServiceMoleculeQuery(molfile, dgAvailable, toolTip, lv);
				else IsAvailableinDG(molfile, dgAvailable, toolTip);
			}
		}

		static void AddRows(ListView lv, string group, Dictionary<string, string> values)
		{
			OnUi(lv, () =>
			{
				foreach (var kv in values)
				{
					if (lv.Items.ContainsKey(kv.Key)) continue;
					ListViewItem item = new ListViewItem(kv.Key) { Name = kv.Key, Group = lv.Groups[group] };
					item.SubItems.Add(kv.Value);
					lv.Items.Add(item);
				}
			});
		}

		void AddDrawValues(string molfile, Dictionary<string, string> values)
		{
			string s = GetMolFormula(molfile);
			if (s.Length > 0 && !values.ContainsKey("MolFormula")) values["MolFormula"] = s;
			try
			{
				if (!values.ContainsKey("MolWeight") && CaldaDexAPIIO.GetMolecularWeight(molfile, out s)) values["MolWeight"] = s;
			}
			catch (Exception ex) { Log.Error(ex); }
		}

		/// <summary>Values for export: those Draw calculates and, with the service on, DiscoveryGate's.</summary>
		public void GetMolProperties(string molfile, Dictionary<string, string> values, bool dgServiceEnabled)
		{
			AddDrawValues(molfile, values);
			MoleculeDictionaryEntry entry;
			if (dgServiceEnabled && LookupDG(molfile, out entry))
				foreach (var kv in DGValues(entry))
					if (!values.ContainsKey(kv.Key)) values[kv.Key] = kv.Value;
		}

		static Dictionary<string, string> DGValues(MoleculeDictionaryEntry entry)
		{
			var d = new Dictionary<string, string>();
			d["Available"] = entry.Available ? "Yes" : "No";
			if (!string.IsNullOrEmpty(entry.AvailableSource)) d["AvailableSource"] = entry.AvailableSource;
			return d;
		}

		/// <summary>
		/// Asks the resolver service configured for NEMA keys (DiscoveryGate) about the structure;
		/// answers are kept by key. False when no service answered.
		/// </summary>
		static bool LookupDG(string molfile, out MoleculeDictionaryEntry entry)
		{
			string key = new SDFHelper().GetNEMA(molfile);
			entry = default(MoleculeDictionaryEntry);
			if (key.Length == 0) return false;
			lock (MolDictionary)
				if (MolDictionary.TryGetValue(key, out entry)) return true;
			string[] answer = null;
			try
			{
				string file = StructureResolverDialog.StructureConverterPath + Settings.Default.ServicesFile;
				XmlDocument doc = new XmlDocument();
				doc.LoadXml(File.Exists(file) ? File.ReadAllText(file) : Settings.Default.ServicesXML);
				foreach (XmlElement s in doc.DocumentElement.SelectSingleNode("Services").SelectNodes("Service"))
					if (answer == null && s.GetAttribute("assembly") != "internal" && (" " + s.GetAttribute("types") + " ").Contains(" nemakey "))
					{
						string[] r = new DynamicInvocation().invokeProcess("NameLookup", s.GetAttribute("assembly"), s.GetAttribute("namespace"), key, "nemakey", s.GetAttribute("token"));
						if (r != null && r.Length > 2) answer = r;
					}
			}
			catch (Exception ex) { Log.Error(ex); }
			if (answer == null) return false;
			entry.Available = !string.IsNullOrEmpty(answer[0]);
			entry.AvailableSource = answer[1];
			entry.LastLookupDate = DateTime.Now;
			lock (MolDictionary) MolDictionary[key] = entry;
			MolDictionaryUpdates = true;
			try { Directory.CreateDirectory(DrawUtil.ApplicationDataPathString + "SDFUtilityDGService"); } catch { }
			return true;
		}

		/// <summary>Shows whether the structure is available in DiscoveryGate.</summary>
		public void IsAvailableinDG(string molfile, Label available, Label toolTip)
		{
			MoleculeDictionaryEntry entry;
			bool answered = LookupDG(molfile, out entry);
			OnUi(available, () =>
			{
				available.Text = answered ? (entry.Available ? "Available" : "Not Available") : "";
				toolTip.Text = !answered ? "External Data Webservice: unavailable"
					: entry.Available ? "Available in DiscoveryGate: " + entry.AvailableSource : "Not available in DiscoveryGate";
				available.Visible = answered;
			});
		}

		/// <summary>Shows availability and adds the DiscoveryGate rows of the structure.</summary>
		public void WebServiceMoleculeQuery(string molfile, Label available, Label toolTip, ListView lv)
		{
			IsAvailableinDG(molfile, available, toolTip);
			MoleculeDictionaryEntry entry;
			if (LookupDG(molfile, out entry)) AddRows(lv, DGGroup, DGValues(entry));
		}

		/// <summary>Same probe the structure resolver makes before it calls Internet services.</summary>
		public bool InternetConnectionExists()
		{
			return StructureResolverDialog.InternetConnectionExists();
		}

		/// <summary>One 96-pixel picture per record loaded by SDFLoader, labelled with its number.</summary>
		public void ShowThumbNailImages(ListView lv)
		{
			var images = new ImageList { ImageSize = new System.Drawing.Size(96, 96), ColorDepth = ColorDepth.Depth32Bit };
			var items = new List<ListViewItem>();
			var painter = new CALSARIX.Draw.HeadlessRenderer.HeadlessRenderer();
			MoleculeIO io = new MoleculeIO();
			for (int i = 0; i < _records.Length; i++)
			{
				try { images.Images.Add(painter.PaintMolecule(io.ReadMoleculeFromString(GetMolFromRecord(_records[i])), 96, 96)); }
				catch (Exception ex) { Log.Error(ex); images.Images.Add(new System.Drawing.Bitmap(96, 96)); }
				items.Add(new ListViewItem((i + 1).ToString(), i));
			}
			OnUi(lv, () =>
			{
				lv.LargeImageList = images;
				lv.Items.AddRange(items.ToArray());
			});
		}

		public void CopySelectedListViewToClipboard(ListView lv)
		{
			CopySelected(lv, true);
		}

		public void CopySelectedValuesToClipboard(ListView lv)
		{
			CopySelected(lv, false);
		}

		static void CopySelected(ListView lv, bool withNames)
		{
			var sb = new StringBuilder();
			foreach (ListViewItem item in lv.SelectedItems)
				sb.AppendLine(withNames ? item.Text + "\t" + item.SubItems[1].Text : item.SubItems[1].Text);
			if (sb.Length > 0) System.Windows.Forms.Clipboard.SetText(sb.ToString());
		}

		public bool GetMolecularMass(string molfile, out string mass)
		{
			mass = string.Empty;
			try { return CaldaDexAPIIO.GetMolecularMass(molfile, out mass); }
			catch (Exception ex) { Log.Error(ex); return false; }
		}

		public bool GetPolarSurfaceArea(string molfile, out string area)
		{
			area = string.Empty;
			try { return CaldaDexAPIIO.GetPolarSurfaceArea(molfile, out area); }
			catch (Exception ex) { Log.Error(ex); return false; }
		}

		public string GetNEMA(string molfile)
		{
			try { return CaldaDexAPIIO.GetNEMAKey(molfile) ?? string.Empty; }
			catch (Exception ex) { Log.Error(ex); return string.Empty; }
		}

		public string GetSmilesFromMolfile(string molfile)
		{
			try { return CaldaDexAPIIO.MolfileStringToSMILES(molfile) ?? string.Empty; }
			catch (Exception ex) { Log.Error(ex); return string.Empty; }
		}

		public string GetMolFormula(string molfile)
		{
			string formula;
			try { return CaldaDexAPIIO.GetMolecularFormula(molfile, out formula) && formula != null ? formula : string.Empty; }
			catch (Exception ex) { Log.Error(ex); return string.Empty; }
		}
	}
}
