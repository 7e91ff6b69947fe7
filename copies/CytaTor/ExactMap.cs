/*
 * Abstract, disposable contract for a mapper that takes a target molecule or reaction and a set of
 * query molecules or reactions. It reports each mapping as a query index plus arrays of atom and
 * bond indices.
 */
using System;

namespace CytaTor
{
    public abstract class ExactMap: IDisposable
    {
        public abstract void Dispose();
        public abstract void SetFlexMatchString(string flexMatchStr);
        public abstract void SetPrePerceivedTargetFlag(bool flag);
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
        /// Because of the out parameters, every implementation must assign queryIndex, mappedAtoms
        /// and mappedBonds before it returns, including when it returns false.
        /// </summary>
        public abstract bool GetNextMapping(out int queryIndex, out int[] mappedAtoms, out int[] mappedBonds);
    
    } // end class ExactMap
}
