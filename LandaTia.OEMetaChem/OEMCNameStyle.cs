namespace LandaTia.OEMetaChem {
public class OEMCNameStyle {
  /// <summary>
  /// DEFAULT and LANDATIA share 0, so an unset style means the toolkit's own style.
  /// </summary>
  public const uint DEFAULT = 0;
  public const uint LANDATIA = 0;
  public const uint TRADITIONAL = 1;
  public const uint SYSTEMATIC = 2;
  public const uint IUPAC = 3;
  public const uint CAS = 4;
  public const uint CASINDEX = 5;
  public const uint AUTONOM = 6;
  public const uint IUPAC79 = 7;
  public const uint IUPAC93 = 8;
  public const uint ACDNAME = 9;
  /// <summary>
  /// UNKNOWN is 99, clear of the real style codes 0 to 9.
  /// </summary>
  public const uint UNKNOWN = 99;
  private OEMCNameStyle() {}
}

}
