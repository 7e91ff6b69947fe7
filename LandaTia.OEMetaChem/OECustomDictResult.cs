/*
 * Uint status codes; the duplicate codes, 2 and 4, occupy separate bits.
 */
namespace LandaTia.OEMetaChem {
public class OECustomDictResult {
  public const uint Success = 0;
  public const uint Failure = 1;
  public const uint DuplicateName = 2;
  public const uint DuplicateMol = 4;
  private OECustomDictResult() {}
}

}
