using System.ComponentModel;

namespace CALSARIX.Draw.Chemistry.IO
{
	[EditorBrowsable( EditorBrowsableState.Never )]
	public class MoleculePrefs
	{
		/// <summary>
		/// Whether D and T groups are translated when molecules are read
		/// </summary>
		public static bool ReadDandT = false;

		/// <summary>
		/// PiBondWriting holds one of these two values; the default is PI_BOND_WRITE, so aromatic
		/// bonds are written as bonds unless changed.
		/// </summary>
		public const int PI_RADICALS_WRITE = 0;
		public const int PI_BOND_WRITE = 1;

		/// <summary>
		/// Writing options for MOLfiles
		/// </summary>
		public int PiBondWriting = PI_BOND_WRITE;

		/// <summary>
		/// Displaying implicit and groups.
		/// </summary>
		public static bool DisplayImplicitAndGroup = false;

		public bool WriteSequenceMolfileAsFullCTAB = false;
		/// <summary>
		/// Static fields are shared by every instance, while these are per instance.
		/// </summary>
		public bool ForceV3000 = false;
	}
}
