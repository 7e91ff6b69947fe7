/*
 * Uint SMILES option bits, powers of two from 1 to 1024, plus two combined masks.
 */
namespace LandaTia.OEMetaChem {
public class OEMCSMILESFlag {
  public const uint Isotopes = 1;
  public const uint Hydrogens = 2;
  public const uint RGroups = 4;
  public const uint AtomStereo = 8;
  public const uint BondStereo = 16;
  public const uint AtomMaps = 32;
  public const uint Canonical = 64;
  public const uint Kekule = 128;
  public const uint SuperAtoms = 256;
  public const uint ExtBonds = 512;
  public const uint ImpHCount = 1024;
  /// <summary>
  /// 125 is 1+4+8+16+32+64, which leaves out only Hydrogens below Kekule; Default 127 adds it back.
  /// </summary>
  public const uint Isomeric = 125;
  public const uint Default = 127;
  private OEMCSMILESFlag() {}
}

}
