/*
 * Reads a molfile's counts, atom and bond blocks by fixed column positions. It finds every single
 * bond whose removal splits the structure in two, writes a smaller molfile for each side and asks
 * CaldaDexAPIIO for that piece's formula and mass. Setting MolFileString is the only trigger:
 * Recompute clears the grid, adds rows through AddRow, then sorts them by m/z, highest first.
 * Reach collects one side of a cut by searching outward while ignoring the cut bond. SubMolfile
 * renumbers those atoms from 1 and keeps only bonds with both ends inside. Rows whose library
 * calls fail are left out without notice.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Text;
using System.Text.RegularExpressions;
using System.Windows.Forms;
using CALSARIX.Draw.Chemistry.IO;

namespace CALSARIX.Draw.Modules.Editor.Dialogs.MSFragmentation
{
	/// <summary>
	/// Modeless mass spectrometry fragmentation table. For the structure it is given (a V2000
	/// molfile) it lists the molecular ion (when IsMolecularIon) and, for every acyclic single
	/// bond, the two fragments a cleavage of that bond gives, with formula and m/z (charge 1).
	/// Formula and mass come from CaldaDexAPIIO; a fragment's open valence is not filled with
	/// hydrogen, so one H is taken off the piece as read.
	/// </summary>
	public class MassSpecFragmentationDialog : Form
	{
		/// <summary>
		/// Mass taken off the library's result once per open valence in AddRow.
		/// </summary>
		private const double HydrogenMass = 1.007825;

		private readonly DataGridView grid;
		private readonly Label statusLabel;
		private string molfile = string.Empty;

		public MassSpecFragmentationDialog(EditorModule editor)
		{
			grid = new DataGridView
			{
				Dock = DockStyle.Fill, ReadOnly = true, AllowUserToAddRows = false, AllowUserToDeleteRows = false,
				RowHeadersVisible = false, AutoSizeColumnsMode = DataGridViewAutoSizeColumnsMode.Fill,
				SelectionMode = DataGridViewSelectionMode.FullRowSelect
			};
			grid.Columns.Add("Cleavage", "Cleavage");
			grid.Columns.Add("Atoms", "Fragment atoms");
			grid.Columns.Add("Formula", "Formula");
			grid.Columns.Add("Mz", "m/z");
			grid.Columns["Mz"].ValueType = typeof(double);
			statusLabel = new Label { Dock = DockStyle.Bottom, Height = 22 };
			Controls.Add(grid);
			Controls.Add(statusLabel);
			Text = "MS Fragmentation";
			ClientSize = new System.Drawing.Size(520, 360);
			ShowInTaskbar = false;
			IsMolecularIon = true;
		}

		/// <summary>When true the first row is the molecular ion of the whole structure.</summary>
		public bool IsMolecularIon { get; set; }

		/// <summary>The structure to fragment; setting it recomputes the table.</summary>
		public string MolFileString
		{
			get { return molfile; }
			set { molfile = value ?? string.Empty; Recompute(); }
		}

		private void Recompute()
		{
			grid.Rows.Clear();
			statusLabel.Text = string.Empty;
			if (molfile.Length == 0) return;
			// Carriage returns are removed, so CRLF and LF input split into the same lines. Index
			// 3 is the counts line.
			string[] lines = molfile.Replace("\r", string.Empty).Split('\n');
			if (lines.Length < 4 || lines[3].Contains("V3000"))
			{
				statusLabel.Text = "Only V2000 molfiles can be fragmented.";
				return;
			}
			// Field returns 0 for a blank or non-numeric field, so an unreadable counts line gives
			// no fragment rows.
			int atomCount = Field(lines[3], 0), bondCount = Field(lines[3], 3);
			// A file shorter than its counts claim leaves the grid empty and the status label
			// blank.
			if (lines.Length < 4 + atomCount + bondCount) return;
			var symbols = new string[atomCount];
			for (int i = 0; i < atomCount; i++)
				symbols[i] = lines[4 + i].Length >= 34 ? lines[4 + i].Substring(31, 3).Trim() : "?";
			var bonds = new List<int[]>();
			for (int i = 0; i < bondCount; i++)
			{
				string l = lines[4 + atomCount + i];
				// Each bond is stored as zero-based first atom, zero-based second atom and bond
				// type.
				bonds.Add(new[] { Field(l, 0) - 1, Field(l, 3) - 1, Field(l, 6) });
			}

			if (IsMolecularIon)
				AddRow("M+", Enumerable(atomCount), molfile, 0);
			for (int b = 0; b < bonds.Count; b++)
			{
				if (bonds[b][2] != 1) continue;
				List<int> side1 = Reach(bonds[b][0], b, bonds, atomCount);
				// Example: for ethanol written as C1-C2-O3, cutting C2-O3 gives side1 = {0,1},
				// which does not contain index 2, so the bond is kept and side2 = {2}. The name
				// becomes "C2-O3", and the rows list atoms "1,2" and "3". For a ring bond, the
				// search reaches the far end the other way round and the bond is skipped.
				if (side1.Contains(bonds[b][1])) continue; // ring bond
				List<int> side2 = Reach(bonds[b][1], b, bonds, atomCount);
				string name = symbols[bonds[b][0]] + (bonds[b][0] + 1) + "-" + symbols[bonds[b][1]] + (bonds[b][1] + 1);
				foreach (List<int> side in new[] { side1, side2 })
					AddRow(name, side, SubMolfile(lines, bonds, atomCount, side), 1);
			}
			// Mz holds doubles, so the sort is numeric rather than textual.
			grid.Sort(grid.Columns["Mz"], System.ComponentModel.ListSortDirection.Descending);
			// The count includes the molecular ion row when there is one.
			statusLabel.Text = grid.Rows.Count + " ions";
		}

		private void AddRow(string cleavage, List<int> atoms, string sub, int openValences)
		{
			string formula, mass;
			double m;
			if (!CaldaDexAPIIO.GetMolecularFormula(sub, out formula) || !CaldaDexAPIIO.GetMolecularMass(sub, out mass)
				|| !double.TryParse(mass, NumberStyles.Float, CultureInfo.InvariantCulture, out m))
				return;
			// Each open valence removes one H from the formula text and one hydrogen mass from m.
			// The formula then gets a trailing + for the single charge.
			for (int i = 0; i < openValences; i++) formula = RemoveHydrogen(formula);
			m -= openValences * HydrogenMass;
			// Atom numbers are shown 1-based, as in the molfile.
			List<string> numbers = atoms.ConvertAll(a => (a + 1).ToString());
			grid.Rows.Add(cleavage, string.Join(",", numbers.ToArray()), formula + "+", Math.Round(m, 4));
		}

		private static List<int> Enumerable(int n)
		{
			var l = new List<int>();
			for (int i = 0; i < n; i++) l.Add(i);
			return l;
		}

		private static int Field(string line, int start)
		{
			int v;
			// The three-character field must lie wholly inside the line, otherwise the result is
			// 0.
			return line.Length >= start + 3 && int.TryParse(line.Substring(start, 3).Trim(), out v) ? v : 0;
		}

		/// <summary>Atoms reachable from start without crossing bond skip.</summary>
		private static List<int> Reach(int start, int skip, List<int[]> bonds, int atomCount)
		{
			var seen = new bool[atomCount];
			var result = new List<int> { start };
			seen[start] = true;
			// result also serves as the search queue: k walks it while new atoms are appended.
			// Each step scans every bond, so the cost is atoms reached times bond count. The final
			// sort gives SubMolfile and the grid ascending atom order.
			for (int k = 0; k < result.Count; k++)
				for (int b = 0; b < bonds.Count; b++)
				{
					if (b == skip) continue;
					int other = bonds[b][0] == result[k] ? bonds[b][1] : bonds[b][1] == result[k] ? bonds[b][0] : -1;
					if (other >= 0 && other < atomCount && !seen[other]) { seen[other] = true; result.Add(other); }
				}
			result.Sort();
			return result;
		}

		/// <summary>A V2000 molfile of the given atoms and the bonds between them.</summary>
		private static string SubMolfile(string[] lines, List<int[]> bonds, int atomCount, List<int> atoms)
		{
			var index = new Dictionary<int, int>();
			// Maps each kept original index to its new 1-based number, in the sorted order that
			// Reach returned.
			for (int i = 0; i < atoms.Count; i++) index[atoms[i]] = i + 1;
			var bondLines = new List<string>();
			for (int b = 0; b < bonds.Count; b++)
				if (index.ContainsKey(bonds[b][0]) && index.ContainsKey(bonds[b][1]))
				{
					string l = lines[4 + atomCount + b];
					// Only the first six columns, the two atom numbers, are rewritten. The rest of
					// the original bond line is copied unchanged.
					bondLines.Add(string.Format("{0,3}{1,3}", index[bonds[b][0]], index[bonds[b][1]]) + (l.Length > 6 ? l.Substring(6) : string.Empty));
				}
			var sb = new StringBuilder();
			// The three header lines are copied, and the counts line is rebuilt with the new atom
			// and bond counts.
			sb.Append(lines[0]).Append('\n').Append(lines[1]).Append('\n').Append(lines[2]).Append('\n');
			sb.Append(string.Format("{0,3}{1,3}", atoms.Count, bondLines.Count)).Append("  0  0  0  0  0  0  0  0999 V2000\n");
			// Atom lines are copied whole, so a kept atom's coordinates and atom-block fields stay
			// as they were.
			foreach (int a in atoms) sb.Append(lines[4 + a]).Append('\n');
			foreach (string l in bondLines) sb.Append(l).Append('\n');
			sb.Append("M  END\n");
			return sb.ToString();
		}

		/// <summary>"C6H6" -> "C6H5", "CH4O" -> "CH3O", "C2H" -> "C2".</summary>
		private static string RemoveHydrogen(string formula)
		{
			// Matches an H that is not followed by a lowercase letter, so two-letter symbols
			// starting with H are not touched. Only the first match is changed. Example: "C2H5"
			// gives n = 5 and becomes "C2H4", and H2 becomes a bare "H".
			Match m = Regex.Match(formula, @"H(\d*)(?![a-z])");
			if (!m.Success) return formula;
			int n = m.Groups[1].Value.Length > 0 ? int.Parse(m.Groups[1].Value) : 1;
			string repl = n - 1 > 1 ? "H" + (n - 1) : n - 1 == 1 ? "H" : string.Empty;
			return formula.Substring(0, m.Index) + repl + formula.Substring(m.Index + m.Length);
		}
	}
}
