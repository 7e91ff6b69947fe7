// Reaction.cs
// Reaction classes

using System;

namespace CytaTor
{
    /// <summary>
    /// Abstract base that declares reaction operations with no bodies. A concrete subclass must
    /// supply every member, including Dispose from IDisposable, so what happens on a bad index or
    /// an empty reaction is decided there.
    /// </summary>
    public abstract class Reaction : IDisposable
    {
        #region Constructor Methods

        /// <summary>
        /// Protected, so instances only come from subclasses; the constructor itself does no work.
        /// </summary>
        protected Reaction()
        {
        }

        #endregion

        #region Abstract Methods

        // Dispose Method
        public abstract void Dispose();

        /// <summary>
        /// Returns the base Reaction type rather than the subclass type, so a caller that needs the
        /// concrete type must cast the copy.
        /// </summary>
        public abstract Reaction Clone();

        public abstract void Clear();

        public abstract void ClearReaction();

        public abstract void ClearReactionMapping();

        public abstract bool IsEmpty();

        public abstract int GetNumAtoms();

        public abstract int GetNumBonds();

        public abstract int GetNumReactants();

        public abstract int GetNumProducts();

        public abstract int GetNumReagents();

        /// <summary>
        /// The singular and plural add methods each take a single Molecule argument; how the two
        /// differ is left to the implementation.
        /// </summary>
        public abstract void AddReactant( Molecule reactantMol );

        public abstract void AddProduct( Molecule productMol );

        public abstract void AddReagent( Molecule reagentMol );

        public abstract void AddReactants( Molecule reactantsMol );

        public abstract void AddProducts( Molecule productsMol );

        public abstract void AddReagents( Molecule reagentsMol );

        public abstract Molecule GetReactant( int index );

        public abstract Molecule GetProduct( int index );

        public abstract Molecule GetReagent( int index );

        /// <summary>
        /// The plural getters return one Molecule, not a collection, matching the plural adders
        /// that also take one Molecule.
        /// </summary>
        public abstract Molecule GetReactants();

        public abstract Molecule GetProducts();

        public abstract Molecule GetReagents();

        public abstract PropertyCollection GetProperties();

        public abstract int GetNumReactantAtoms();

        public abstract int GetNumReactantBonds();

        public abstract int GetNumProductAtoms();
        
        public abstract int GetNumProductBonds();

        #endregion
    }
}
