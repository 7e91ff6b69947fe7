using System.Collections;

namespace CALSARIX.Draw
{
	/// <summary>
	/// </summary>
	public interface ISkObject
	{
		/// <summary> Every object must write itself.
		/// </summary>
		void Write(CALSARIX.Draw.Chemistry.IO.SkcWriter w, ArrayList al);

		/// <summary>
		/// A short number given to each object as it is written.
		/// </summary>
		short SkNumber { get; set; }
	}
}
