// CombinatorialReaction.cs
// CombinatorialReaction class (base of PPCombinatorialReaction, written from its overrides)

using System;

namespace CytaTor
{
    /// <summary>
    /// Abstract combinatorial reaction: added reactions are run on the added targets and the products read back by index.
    /// </summary>
    public abstract class CombinatorialReaction : IDisposable
    {
        // Codes of the native engine, passed across as ints; the repo names none of their members.
        public enum MultipleMapBehavior { }
        // The same native option as PerformReaction.MultipleReactionBehavior, with its members.
        public enum MultipleReactionBehavior { PerformFirstReaction, PerformEachReaction, PerformAllReactions, PerformAllCombinations }

        public abstract void Dispose();
        public abstract void AddReaction(Reaction rxn);
        public abstract void AddTarget(Molecule mol);
        public abstract int ExecuteReaction();
        public abstract int GetNumOutputMolecules();
        public abstract void GetIthOutputMolecule(int i, Molecule mol);
        public abstract void SetMultipleMapBehavior(MultipleMapBehavior behavior);
        public abstract void SetMultipleReactionBehavior(MultipleReactionBehavior behavior);
    }
}
