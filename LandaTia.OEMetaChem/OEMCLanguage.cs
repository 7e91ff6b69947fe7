/*
 * Uint language codes in a holder class with a private constructor, numbered 0 to 19 with UNKNOWN
 * at 99.
 */
namespace LandaTia.OEMetaChem {
public class OEMCLanguage {
  /// <summary>
  /// ENGLISH and AMERICAN both equal 0, so a code of 0 cannot tell which of the two was meant.
  /// </summary>
  public const uint ENGLISH = 0;
  public const uint AMERICAN = 0;
  public const uint BRITISH = 1;
  public const uint INTERNATIONAL = 2;
  public const uint CHINESE = 3;
  public const uint DANISH = 4;
  public const uint DUTCH = 5;
  public const uint FRENCH = 6;
  public const uint GERMAN = 7;
  public const uint GREEK = 8;
  public const uint HUNGARIAN = 9;
  public const uint IRISH = 10;
  public const uint ITALIAN = 11;
  public const uint JAPANESE = 12;
  public const uint POLISH = 13;
  public const uint PORTUGUESE = 14;
  public const uint ROMANIAN = 15;
  public const uint RUSSIAN = 16;
  public const uint SLOVAK = 17;
  public const uint SPANISH = 18;
  public const uint SWEDISH = 19;
  public const uint UNKNOWN = 99;
  private OEMCLanguage() {}
}

}
