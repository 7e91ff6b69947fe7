/*
 * Applies the reactions added to it to a molecule; ExecuteReaction returns a count, and each
 * output is read back by its index.
 */
using System;

namespace CytaTor {
    public abstract class PerformReaction : IDisposable {
        public enum MultipleReactionBehavior {
            PerformFirstReaction,
            PerformEachReaction,
            PerformAllReactions,
            PerformAllCombinations
        }

        public abstract void Dispose();
        public abstract void AddReaction(Reaction rxn);
        public abstract int ExecuteReaction(Molecule mol);
        public abstract int GetNumOutputMolecules();
        /// <summary>
        /// Writes the output into the Molecule the caller passes in rather than returning a new
        /// one.
        /// </summary>
        public abstract void GetIthOutputMolecule(int i, Molecule mol);
        public abstract void SetMultipleReactionBehavior(MultipleReactionBehavior behavior);
    }
}
