/*
 * Declares the abstract reaction contract: reactants and products held as Molecule objects, counts
 * of atoms and bonds on each side, clearing and cloning, and a property collection, with disposal
 * through IDisposable. Reactants and products can be reached singly by index or all together as
 * one Molecule.
 */
using System;

namespace CytaTor
{
	public abstract class Reaction : IDisposable
	{
		public abstract void Dispose();

		public abstract Reaction Clone();
		public abstract void Clear();
		public abstract void ClearReaction();
		public abstract void ClearReactionMapping();

		public abstract bool IsEmpty();
		public abstract int GetNumAtoms();
		public abstract int GetNumBonds();
		public abstract int GetNumReactants();
		public abstract int GetNumProducts();

		public abstract void AddReactant( Molecule reactantMol );
		public abstract void AddProduct( Molecule productMol );
		public abstract void AddReactants( Molecule reactantsMol );
		public abstract void AddProducts( Molecule productsMol );

		public abstract Molecule GetReactant( int index );
		public abstract Molecule GetProduct( int index );
		public abstract Molecule GetReactants( );
		public abstract Molecule GetProducts( );
		public abstract PropertyCollection GetProperties();

		public abstract int GetNumReactantAtoms();
		public abstract int GetNumReactantBonds();
		public abstract int GetNumProductAtoms();
		public abstract int GetNumProductBonds();
    }
}
