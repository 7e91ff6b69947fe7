using System;
using System.Linq;

namespace CytaTor
{
    /// <summary>
    /// A monomer groups atoms and bonds, by index, within its molecule, along with brackets that
    /// mark its extent. It has an id and a parent id for nesting.
    /// </summary>
    public abstract class Monomer : IDisposable
    {
        /// <summary>
        /// Define the types of monomers.
        /// </summary>
        public enum MonomerType
        {
            /// <summary>
            /// The enum order gives UNK the value 0, so it is the default for an unset field.
            /// Appending new members keeps the existing values stable.
            /// </summary>
            UNK, /// The monomer type has not been defined and is unknown.
            MON, /// Monomeric unit usually used as a branch.
            MER  /// The monomer is part of the main chain of a polymer.
        }
        
        public abstract void Dispose();
        /// <summary>
        /// Retrieve the molecule that contains this monomer.
        /// </summary>
        /// <returns>
        /// The molecule that contains this monomer.
        /// </returns>
        public abstract Molecule GetMolecule();
        /// <summary>
        /// Retrieve the id of this monomer.
        /// </summary>
        /// <returns>
        /// The id of this monomer.
        /// </returns>
        public abstract int GetID();
        /// <summary>
        /// Retrieve the id of this monomer's parent monomer. If this monomer
        /// is not part of another monomer or if the parent of this monomer
        /// is known, this will return 0.
        /// </summary>
        /// <returns>
        /// The id of this monomer's parent monomer.
        /// </returns>
        public abstract int GetParentID();
        /// <summary>
        /// Retrieve the type of this monomer.
        /// </summary>
        /// <returns>
        /// The type of this monomer (UNK, MON, or MER).
        /// </returns>
        public abstract MonomerType GetMonomerType();
        /// <summary>
        /// Retrieve the number of bonds that make up this monomer.
        /// </summary>
        /// <returns>
        /// The number of bonds that make up this monomer.
        /// </returns>
        public abstract int GetNumBonds();
        /// <summary>
        /// Retrieve the number of atoms that make up this monomer.
        /// </summary>
        /// <returns>
        /// The number of atoms that make up this monomer.
        /// </returns>
        public abstract int GetNumAtoms();
        /// <summary>
        /// Retrieve the atoms that make up this monomer.
        /// </summary>
        /// <returns>
        /// The atoms that make up this monomer.
        /// </returns>
        public abstract int[] GetAtoms();
        /// <summary>
        /// Retrieve the bonds that make up this monomer.
        /// </summary>
        /// <returns>
        /// The bonds that make up this monomer.
        /// </returns>
        public abstract int[] GetBonds();
        /// <summary>
        /// Retrieve an atom that makes up this monomer.
        /// </summary>
        /// <param name='index'>
        /// The index of the atom to retrieve.
        /// </param>
        /// <returns>
        /// An atom that makes up this monomer.
        /// </returns>
        public abstract int GetAtom(int index);
        /// <summary>
        /// Retrieve an bond that makes up this monomer.
        /// </summary>
        /// <param name='index'>
        /// The index of the bond to retrieve.
        /// </param>
        /// <returns>
        /// An bond that makes up this monomer.
        /// </returns>
        public abstract int GetBond(int index);
        /// <summary>
        /// Retrieve the number of brackets that mark the extent of this
        /// monomer.
        /// </summary>
        /// <returns>
        /// The number of brackets that mark the extent of this monomer.
        /// </returns>
        public abstract int GetNumBrackets();
        /// <summary>
        /// Retrieve the X coordinate of the first corner of one of the
        /// brackets that mark the extent of this monomer.
        /// </summary>
        /// <param name='index'>
        /// The index of the bracket.
        /// </param>
        /// <returns>
        /// The X coordinate of the first corner of a bracket.
        /// </returns>
        public abstract double GetBracketX1(int index);
        /// <summary>
        /// Retrieve the X coordinate of the second corner of one of the
        /// brackets that mark the extent of this monomer.
        /// </summary>
        /// <param name='index'>
        /// The index of the bracket.
        /// </param>
        /// <returns>
        /// The X coordinate of the second corner of a bracket.
        /// </returns>
        public abstract double GetBracketX2(int index);
        /// <summary>
        /// Retrieve the Y coordinate of the first corner of one of the
        /// brackets that mark the extent of this monomer.
        /// </summary>
        /// <param name='index'>
        /// The index of the bracket.
        /// </param>
        /// <returns>
        /// The Y coordinate of the first corner of a bracket.
        /// </returns>
        public abstract double GetBracketY1(int index);
        /// <summary>
        /// Retrieve the Y coordinate of the second corner of one of the
        /// brackets that mark the extent of this monomer.
        /// </summary>
        /// <param name='index'>
        /// The index of the bracket.
        /// </param>
        /// <returns>
        /// The Y coordinate of the second corner of a bracket.
        /// </returns>
        public abstract double GetBracketY2(int index);
        /// <summary>
        /// Set the id of this monomer.
        /// </summary>
        /// <param name='id'>
        /// The id to set.
        /// </param>
        public abstract void SetID(int id);
        /// <summary>
        /// Set the id of this monomer's parent monomer.
        /// </summary>
        /// <param name='id'>
        /// The id to set for the parent monomer.
        /// </param>
        public abstract void SetParentID(int id);
        /// <summary>
        /// Set the type of this monomer (UNK, MON, or MER)
        /// </summary>
        /// <param name='type'>
        /// The type to set for this monomer.
        /// </param>
        public abstract void SetMonomerType(MonomerType type);
        /// <summary>
        /// Adds a collection of atoms to the monomer.
        /// </summary>
        /// <param name="atomIndices">
        /// An array of atom indices to be added to the monomer.
        /// </param>
        public abstract void AddAtoms(int[] atomIndices);
        /// <summary>
        /// Adds an individual atom to the monomer.
        /// </summary>
        /// <param name='atom'>
        /// The atom index to be added to the monomer.
        /// </param>
        public abstract void AddAtom(int atom);
        /// <summary>
        /// Adds a collection of atoms to the monomer.
        /// </summary>
        /// <param name="bondIndices">
        /// An array of atom indices to be added to the monomer.
        /// </param>
        public abstract void AddBonds(int[] bondIndices);
        /// <summary>
        /// Adds an individual bond to the monomer.
        /// </summary>
        /// <param name='bond'>
        /// The bond index to be added to the monomer.
        /// </param>
        public abstract void AddBond(int bond);
        /// <summary>
        /// Adds a bracket to the monomer that respresents the extents of
        /// this monomer.
        /// </summary>
        /// <param name='x1'>
        /// An x coordinate of one corner of the bracket.
        /// </param>
        /// <param name='y1'>
        /// A y coordinate of one corner of the bracket.
        /// </param>
        /// <param name='x2'>
        /// An x coordinate of one corner of the bracket.
        /// </param>
        /// <param name='y2'>
        /// A y coordinate of one corner of the bracket.
        /// </param>
        public abstract void AddBracket(double x1, double y1, double x2, double y2);
        /// <summary>
        /// Calculates brackets based on the location of the atoms in this
        /// monomer. The padding factor is used to alter the space around the
        /// monomer. A value of 0.0 will result in a bracket that just barely
        /// touches the closest atoms to the brackets. A smaller number such
        /// as 0.15 will give a bracket that gives a little breathing room.
        /// A larger number will be apropriate for large groups of
        /// elipsed atoms.
        /// </summary>
        /// <param name='paddingFactor'>
        /// A factor to add whitespace around the monomer.
        /// </param>
        public abstract void AddAutoBrackets(double paddingFactor);
        /// <summary>
        /// Removes all atoms from the monomer.
        /// </summary>        
        public abstract void ClearAtoms();
        /// <summary>
        /// Removes all bonds from the monomer.
        /// </summary>        
        public abstract void ClearBonds();
        /// <summary>
        /// Replaces an existing bracket coordinate
        /// </summary>
        /// <param name='index'>
        /// The index of the bracket.
        /// </param>
        /// <param name='x1'>
        /// The X coordinate of the first corner of a bracket.
        /// </param>
        /// <param name='y1'>
        /// The Y coordinate of the first corner of a bracket.
        /// </param>
        /// <param name='x2'>
        /// The X coordinate of the second corner of a bracket.
        /// </param>
        /// <param name='y2'>
        /// The Y coordinate of the second corner of a bracket.
        /// </param>
        public abstract void SetBracketCoordinates(int index,
                                        double x1, double y1, double x2, double y2);
    }
}
