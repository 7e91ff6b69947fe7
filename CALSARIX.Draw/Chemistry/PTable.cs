using System;
using System.Collections;
using System.Globalization;
using System.IO;

namespace CALSARIX.Draw.Chemistry
{
	/// <summary>
	/// The periodic table: atom types (the atomic number for elements, higher numbers for
	/// pseudo-elements such as D, T, A, Q, *, L), their symbols, masses, valences, isotope ranges
	/// and places in the table grid. Each instance reads the element table shipped with the
	/// library (resource PeriodicTable.txt), so colours set on one instance stay with it.
	/// </summary>
	public class PTable
	{
		public const int H = 1, C = 6, UNQ = 119, UNP = 120, POL = 124;
		public const string NitrogenSymbol = "N", OxygenSymbol = "O", SulfurSymbol = "S",
			ClorineSymbol = "Cl", BromineSymbol = "Br", IodineSymbol = "I";

		/// <summary>Valence property values as shown: 0 is "off", 15 means a valence of zero.</summary>
		public static readonly string[] ValenceSymbols =
			{ "off", "1", "2", "3", "4", "5", "6", "7", "8", "9", "10", "11", "12", "13", "14", "0" };

		private static PTable singleton;
		public static PTable Singleton { get { return singleton ?? (singleton = new PTable("Default")); } }
		public static readonly IPTableHolder DefaultPTableHolder = new DefaultPTableHolderClass();

		private readonly AtomicElement[] elements = new AtomicElement[300];
		private readonly int size;
		public readonly string Name;

		public PTable(string name)
		{
			Name = name;
			using (Stream s = typeof(PTable).Assembly.GetManifestResourceStream("CALSARIX.Draw.Foundation.Chemistry.PeriodicTable.txt"))
			using (StreamReader r = new StreamReader(s))
			{
				string line;
				while ((line = r.ReadLine()) != null)
				{
					if (line.Length == 0 || line[0] == '#')
						continue;
					string[] f = line.Split(new[] { ' ' }, 12);
					int[] n = new int[11];
					for (int i = 0; i < 11; i++)
						if (i != 1 && i != 2)
							n[i] = int.Parse(f[i], CultureInfo.InvariantCulture);
					elements[n[0]] = new AtomicElement(n[0], f[1], double.Parse(f[2], CultureInfo.InvariantCulture),
						n[3], n[4], n[5], n[6], n[7], n[8], n[9], n[10], f.Length > 11 ? f[11] : string.Empty);
				}
			}
			while (size < elements.Length && elements[size] != null)
				size++;
		}

		/// <summary>Number of types from 0 on that all have an entry.</summary>
		public int InstanceSize() { return size; }

		public AtomicElement InstanceElementAt(int type)
		{
			return (type >= 0 && type < elements.Length) ? elements[type] : null;
		}

		/// <summary>The type of a symbol (exact spelling), or -1.</summary>
		public int InstanceGetAtomTypeFromSymbol(string symbol)
		{
			for (int i = 0; i < elements.Length; i++)
				if (elements[i] != null && elements[i].symbol == symbol)
					return i;
			return -1;
		}

		/// <summary>The symbol of a type, or an empty string for a type with no entry.</summary>
		public string InstanceGetAtomSymbolFromType(int type)
		{
			AtomicElement e = InstanceElementAt(type);
			return e == null ? string.Empty : e.symbol;
		}

		/// <summary>Types whose symbol matches the text regardless of case, exact matches first, then those it begins.</summary>
		public ArrayList InstanceGetAtomTypeVectorFromSymbol(string text)
		{
			ArrayList exact = new ArrayList(), starts = new ArrayList();
			for (int i = 1; i < elements.Length && !string.IsNullOrEmpty(text); i++)
			{
				if (elements[i] == null)
					continue;
				if (string.Equals(elements[i].symbol, text, StringComparison.OrdinalIgnoreCase))
					exact.Add(i);
				else if (elements[i].symbol.StartsWith(text, StringComparison.OrdinalIgnoreCase))
					starts.Add(i);
			}
			exact.AddRange(starts);
			return exact;
		}

		/// <summary>The element's mass rounded to a whole number (the base of isotope shifts); 0 if unknown.</summary>
		public int InstanceAtomTypeCalcMass(int type)
		{
			AtomicElement e = InstanceElementAt(type);
			return e == null ? 0 : (int)Math.Round(e.mass);
		}

		public int InstanceAtomTypeCalcIsoMin(int type) { AtomicElement e = InstanceElementAt(type); return e == null ? 0 : e.isoMin; }

		public int InstanceAtomTypeCalcIsoMax(int type) { AtomicElement e = InstanceElementAt(type); return e == null ? 0 : e.isoMax; }

		public int InstanceAtomTypeCalcRowNum(int type) { AtomicElement e = InstanceElementAt(type); return e == null ? -1 : e.drow; }

		public int InstanceAtomTypeCalcColNum(int type) { AtomicElement e = InstanceElementAt(type); return e == null ? -1 : e.dcol; }

		public int[] InstanceAtomTypeCalcValences(int type)
		{
			AtomicElement e = InstanceElementAt(type);
			return e == null ? new int[AtomicElement.MAX_VALENCE_STATES] : e.valences;
		}

		/// <summary>Free valence of an uncharged atom of this type with the given bond count.</summary>
		public int InstanceFreeValence(int type, int bondCount)
		{
			int free = 0;
			int valence = Valence(type, 0, 0, bondCount, 0, ref free);
			return (free < 0 || valence < bondCount) ? 0 : valence - bondCount;
		}

		/// <summary>How far a valence lies above the nearest allowed valence not above it (0 or less: allowed).</summary>
		public int InstanceLeastOverValence(int type, int valence)
		{
			AtomicElement e = InstanceElementAt(type);
			if (e == null || e.valences[0] == 0)
				return 0;
			int nearest = e.valences[0];
			foreach (int v in e.valences)
				if (v != 0 && v <= valence)
					nearest = v;
			return valence - nearest;
		}

		/// <summary>
		/// The valence of an atom: the explicit one if set (15 meaning zero), otherwise the least
		/// allowed valence that holds the bonds, taken from the isoelectronic element (type minus
		/// charge) and less the slots a radical takes. freevalence gets the slots left, -1 when the
		/// type has no fixed valence (any is accepted), -4 when the bonds exceed every allowed valence.
		/// </summary>
		public static int Valence(int type, int charge, int radical, int bondCount, int valence, ref int freevalence)
		{
			if (valence != 0)
			{
				int v = (valence == 15) ? 0 : valence;
				freevalence = v - bondCount;
				return v;
			}
			PTable t = Singleton;
			AtomicElement e = (charge != 0 && type > 0 && type < ELEMENT_COUNT && type - charge >= 1 && type - charge < ELEMENT_COUNT)
				? t.InstanceElementAt(type - charge) : t.InstanceElementAt(type);
			if (e == null || e.valences[0] == 0)
			{
				freevalence = -1;
				return bondCount;
			}
			int used = (radical == 2) ? 1 : (radical == 1 || radical == 3) ? 2 : 0;
			foreach (int v in e.valences)
			{
				if (v != 0 && v - used >= bondCount)
				{
					freevalence = v - used - bondCount;
					return v - used;
				}
			}
			freevalence = -4;
			return bondCount + used;
		}

		private const int ELEMENT_COUNT = 119;

		/// <summary>Main-group number (1-8) of the atom's element, 0 for others.</summary>
		public static int AtomCalcPtGroup(Atom atom)
		{
			AtomicElement e = Singleton.InstanceElementAt(atom.Type);
			if (e == null || atom.Type < 1 || atom.Type >= ELEMENT_COUNT || (e.drow <= 1 && e.dcol >= 2))
				return 0;
			return e.dcol <= 1 ? e.dcol + 1 : (e.dcol >= 12 ? e.dcol - 9 : 0);
		}

		public static int GetAtomTypeFromSymbol(string symbol)
		{
			return Singleton.InstanceGetAtomTypeFromSymbol(symbol);
		}

		public static string GetValenceSymbol(int valence)
		{
			return ValenceSymbols[valence];
		}

		/// <summary>Label of an R-group attachment point (1 or 2).</summary>
		public static string GetAttachmentLabel(int attachmentPoint)
		{
			return "R" + attachmentPoint;
		}
	}
}
