/*
 * Declares an abstract, disposable mapper: flags and a target molecule or reaction are set,
 * queries are added, counted or cleared, and mappings are pulled one at a time.
 */
using System;

namespace CytaTor
{

	public abstract class ExactMap : IDisposable {
		public abstract void Dispose();

		public abstract void SetFlexMatchString(string flexMatchStr);
		public abstract void SetPrePerceivedTargetFlag(bool flag);
		public abstract void SetExpandNonstandardTemplates(bool flag);

		public abstract void SetTarget(Molecule mol);
		public abstract void SetTargetReaction(Reaction rxn);

		public abstract void AddQuery(Molecule mol);
		public abstract void AddQueryReaction(Reaction rxn);

		public abstract int GetNumQueries();
		public abstract void ClearQueries();

		public abstract int CanMap();
		public abstract bool CanMapQuery(int queryIndex);

		public abstract Molecule GetQuery(int queryIndex);

		/// <summary>
		/// Returns a bool and hands back the query index plus int arrays of mapped atoms and bonds
		/// through out parameters.
		/// </summary>
		public abstract bool GetNextMapping(out int queryIndex, out int[] mappedAtoms, out int[] mappedBonds);
	}

}
