namespace CALSARIX.Draw.Chemistry
{
	/// <summary>Atom types (see PTable) named in code; UNKNOWN is the first type after the elements.</summary>
	public enum ELEMENTS
	{
		UNKNOWN = 119, STAR = 259, NITROGEN = 7, OXYGEN = 8, SULFUR = 16, SELENIUM = 34
	}

	/// <summary>Stereo descriptors of small molecules.</summary>
	public static class CIP_Descriptor
	{
		/// <summary>Stereo modes of a fragment; UNDEFINED is the mode of a fragment without stereo groups.</summary>
		public static class SMALLMOL_STEREOMODE
		{
			public const StereoFlag.StereoModeEnum UNDEFINED = StereoFlag.StereoModeEnum.Empty;
		}
	}
}
