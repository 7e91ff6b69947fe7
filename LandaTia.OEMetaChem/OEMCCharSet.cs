/*
 * Uint character-set codes in a holder class; UNKNOWN at 99 sits apart from 0–4.
 */
namespace LandaTia.OEMetaChem {
public class OEMCCharSet {
  public const uint DEFAULT = 0;
  public const uint ASCII = 1;
  public const uint HTML = 2;
  public const uint UTF8 = 3;
  public const uint UTF8MARKUP = 4;
  public const uint UNKNOWN = 99;
  private OEMCCharSet() {}
}

}
