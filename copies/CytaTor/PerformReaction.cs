/*
 * Declares an abstract, disposable reaction runner that takes added reactions, runs them on a
 * molecule, and hands back results by index through caller-supplied Molecule objects.
 */
using System;


  
namespace CytaTor
{
    public abstract class PerformReaction : System.IDisposable
    {

        /// <summary>
        /// Explicit values keep each behavior's number fixed when cast to or from int.
        /// </summary>
        public enum MultipleReactionBehavior {
            PerformFirstReaction = 0,
            PerformEachReaction = 1,
            PerformAllReactions = 2,
            PerformAllCombinations = 3
        }

        public abstract void Dispose();

        public abstract void AddReaction(Reaction rxn);

        public abstract int ExecuteReaction(Molecule mol);

        public abstract int GetNumOutputMolecules();

        public abstract void GetIthOutputMolecule(int i, Molecule mol);

        public abstract void SetMultipleReactionBehavior(MultipleReactionBehavior behavior); 
    }

}
