namespace CALSARIX.Draw.Utils
{
	/// <summary>
	/// Marks an object that holds a structure (Molecule); callers hand it around and cast it back.
	/// </summary>
	public interface IStructureHandle
	{
	}
}
