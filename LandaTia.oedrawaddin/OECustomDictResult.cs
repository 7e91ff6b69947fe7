/*
 * Three named integer result codes, 0 through 2, set once and never reassigned.
 */
namespace LandaTia.oedrawaddin {

public class OECustomDictResult {
  public OECustomDictResult() {
  }
  public static readonly int Success = 0;
  public static readonly int DuplicateName = 1;
  public static readonly int DuplicateMol = 2;
}

}
