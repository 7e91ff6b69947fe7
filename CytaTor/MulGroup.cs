using System;
using System.Linq;

namespace CytaTor
{
    /// <summary>
    /// A multigroup is a repeated set of atoms with a repeat count or a variable repeat string. It
    /// holds three separate index lists (internal atoms, unique atoms and link bonds) plus
    /// brackets.
    /// </summary>
    public abstract class MulGroup : IDisposable
    {        
        public abstract void Dispose();
        /// <summary>
        /// Retrieve the molecule that contains this multigroup.
        /// </summary>
        /// <returns>
        /// The molecule that contains this multigroup.
        /// </returns>
        public abstract Molecule GetMolecule();
        /// <summary>
        /// Retrieve the id of this multigroup.
        /// </summary>
        /// <returns>
        /// The id of this multigroup.
        /// </returns>
        public abstract int GetID();
        /// <summary>
        /// Retrieve the id of this multigroup's parent multigroup. If this
        /// multigroup is not part of another multigroup or if the parent of
        /// this multigroup is known, this will return 0.
        /// </summary>
        /// <returns>
        /// The id of this multigroup's parent monomer.
        /// </returns>
        public abstract int GetParentID();
        /// <summary>
        /// Retrieve the number of bonds that are belong to this multigroup.
        /// </summary>
        /// <returns>
        /// The number of bonds that are belong to this multigroup.
        /// </returns>
        public abstract int GetNumInternalBonds();
        /// <summary>
        /// Retrieve the number atoms that are belong to this multigroup.
        /// </summary>
        /// <returns>
        /// The number of atoms that are belong to this multigroup.
        /// </returns>
        public abstract int GetNumInternalAtoms();
        /// <summary>
        /// Retrieve the number of unique atoms in the multigroup. Unique atoms
        /// are the first atom in the multigroup that are not connected to
        /// other atoms in the multigroup. For example, decane has 10 carbon
        /// atoms, but there is only one unique atom, the terminal carbon; all
        /// the other atoms have attachments other atoms in the multigroup.
        /// </summary>
        /// <returns>
        /// The number of unique atoms that are belong to this multigroup.
        /// </returns>
        public abstract int GetNumUniqueAtoms();
        /// <summary>
        /// Retrieve the number of bonds that link this multigroup to the rest
        /// of the molecule.
        /// </summary>
        /// <returns>
        /// The linked bonds that link this multigroup to the rest of the
        /// molecule.
        /// </returns>
        public abstract int GetNumLinkBonds();
        /// <summary>
        /// Retrieve the atoms that are connected to this multigroup.
        /// </summary>
        /// <returns>
        /// The atoms that are connected to this multigroup.
        /// </returns>
        public abstract int[] GetInternalAtoms();
        /// <summary>
        /// Retrieve the unique atoms of this multigroup. Unique atoms
        /// are the first atom in the multigroup that are not connected to
        /// other atoms in the multigroup. For example, decane has 10 carbon
        /// atoms, but there is only one unique atom, the terminal carbon; all
        /// the other atoms have attachments other atoms in the multigroup.
        /// </summary>
        /// <returns>
        /// The atoms that are connected to this multigroup.
        /// </returns>
        public abstract int[] GetUniqueAtoms();
        /// <summary>
        /// Retrieve the bonds that are connected to this multigroup.
        /// </summary>
        /// <returns>
        /// The bonds that are connected to this multigroup.
        /// </returns>
        public abstract int[] GetInternalBonds();
        /// <summary>
        /// Retrieve the bonds that bond this multigroup to the rest of the
        /// molecule.
        /// </summary>
        /// <returns>
        /// The link bonds that connect this multigroup to the molecule.
        /// </returns>
        public abstract int[] GetLinkBonds();
        /// <summary>
        /// Retrieve an atom that is connected to this multigroup.
        /// </summary>
        /// <param name='index'>
        /// The index of the atom to retrieve.
        /// </param>
        /// <returns>
        /// An atom that is connected to this multigroup.
        /// </returns>
        public abstract int GetInternalAtom(int index);
        /// <summary>
        /// Retrieve a unique atoms of this multigroup. Unique atoms
        /// are the first atom in the multigroup that are not connected to
        /// other atoms in the multigroup. For example, decane has 10 carbon
        /// atoms, but there is only one unique atom, the terminal carbon; all
        /// the other atoms have attachments other atoms in the multigroup.
        /// </summary>
        /// <param name='index'>
        /// The index of the atom to retrieve.
        /// </param>
        /// <returns>
        /// An atom that is connected to this multigroup.
        /// </returns>
        public abstract int GetUniqueAtom(int index);
        /// <summary>
        /// Retrieve an bond that is connected to this multigroup.
        /// </summary>
        /// <param name='index'>
        /// The index of the bond to retrieve.
        /// </param>
        /// <returns>
        /// An bond that is connected to this multigroup.
        /// </returns>
        public abstract int GetInternalBond(int index);
        /// <summary>
        /// Retrieve an bond that links this multigroup to the molecule.
        /// </summary>
        /// <param name='index'>
        /// The index of the bond to retrieve.
        /// </param>
        /// <returns>
        /// An bond that links this multigroup to the molecule.
        /// </returns>
        public abstract int GetLinkBond(int index);
        /// <summary>
        /// Retrieve the number of times this multigroup is repeated.
        /// </summary>
        /// <returns>
        /// The number of times this multigroup is repeated.
        /// </returns>
        public abstract int GetRepeatCount();
        /// <summary>
        /// Determines if this multigroup has a variable repeat.
        /// </summary>
        /// <returns>
        /// True if the multigroup has a variable repeat; false otherwise.
        /// </returns>
        public abstract bool HasVariableRepeat();
        /// <summary>
        /// Retrieve the variable repeat string of this multigroup.
        /// </summary>
        /// <returns>
        /// The variable repeat string of this multigroup.
        /// </returns>
        public abstract string GetVariableRepeat();
        /// <summary>
        /// Retrieve the number of brackets that mark the extent of this
        /// multigroup.
        /// </summary>
        /// <returns>
        /// The number of brackets that mark the extent of this multigroup.
        /// </returns>
        public abstract int GetNumBrackets();
        /// <summary>
        /// Retrieve the X coordinate of the first corner of one of the
        /// brackets that mark the extent of this multigroup.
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
        /// brackets that mark the extent of this multigroup.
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
        /// brackets that mark the extent of this multigroup.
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
        /// brackets that mark the extent of this multigroup.
        /// </summary>
        /// <param name='index'>
        /// The index of the bracket.
        /// </param>
        /// <returns>
        /// The Y coordinate of the second corner of a bracket.
        /// </returns>
        public abstract double GetBracketY2(int index);
        /// <summary>
        /// Set the id of this multigroup.
        /// </summary>
        /// <param name='id'>
        /// The id to set.
        /// </param>
        public abstract void SetID(int id);
        /// <summary>
        /// Set the id of this multigroup's parent multigroup.
        /// </summary>
        /// <param name='id'>
        /// The id to set for the parent monomer.
        /// </param>
        public abstract void SetParentID(int id);
        /// <summary>
        /// Adds a collection of atoms to the group.
        /// </summary>
        /// <param name="atomIndices">
        /// An array of atom indices to be added to the group.
        /// </param>
        public abstract void AddInternalAtoms(int[] atomIndices);
        /// <summary>
        /// Adds an individual atom to the group.
        /// </summary>
        /// <param name='atom'>
        /// The atom index to be added to the group.
        /// </param>
        public abstract void AddInternalAtom(int atom);
        /// <summary>
        /// Adds a collection of unique atoms to the group.
        /// Unique atoms are the first atom in the multigroup that are
        /// not connected to other atoms in the multigroup. For example,
        /// decane has 10 carbon atoms, but there is only one unique atom,
        /// the terminal carbon; all the other atoms have attachments other 
        /// atoms in the multigroup.
        /// </summary>
        /// <param name="atomIndices">
        /// An array of unique atom indices to be added to the group.
        /// </param>
        public abstract void AddUniqueAtoms(int[] atomIndices);
        /// <summary>
        /// Adds an individual unique atom to the group.
        /// Unique atoms are the first atom in the multigroup that are
        /// not connected to other atoms in the multigroup. For example,
        /// decane has 10 carbon atoms, but there is only one unique atom,
        /// the terminal carbon; all the other atoms have attachments other 
        /// atoms in the multigroup.
        /// </summary>
        /// <param name='atom'>
        /// The unique atom index to be added to the group.
        /// </param>
        public abstract void AddUniqueAtom(int atom);
        /// <summary>
        /// Adds a collection of link bonds to the group.
        /// Link atoms join this multigroup to the rest of the molecule.
        /// </summary>
        /// <param name="linkBondIndices">
        /// An array of link bond indices to be added to the group.
        /// </param>
        public abstract void AddLinkBonds(int[] linkBondIndices);
        /// <summary>
        /// Adds an individual link bonds to the group.
        /// Link atoms join this multigroup to the rest of the molecule.
        /// </summary>
        /// <param name='bond'>
        /// The bond index to be added to the group.
        /// </param>
        public abstract void AddLinkBond(int bond);
        /// <summary>
        /// Sets the repeat count for this multigroup.
        /// </summary>
        /// <param name='count'>
        /// The number of times this multigroup is repeated.
        /// </param>
        public abstract void SetRepeatCount(int count);
        /// <summary>
        /// Sets the variable repeat string for this multigroup.
        /// </summary>
        /// <param name='varRepeatStr'>
        /// Variable repeat string.
        /// </param>
        public abstract void SetVariableRepeat(string varRepeatStr);
        /// <summary>
        /// Adds a bracket to the multigroup that respresents the extents of
        /// this multigroup.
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
        /// Calculates the brackets surrounding the multigroup based on the
        /// location of the atoms in this multigroup. The padding factor is
        /// used to alter the space around the multigroup. A value of 0.0 will
        /// result in a bracket that just barely touches the closest atoms to
        /// the brackets. A smaller number such as 0.15 will give a bracket
        /// that gives a little breathing room. A larger number will be
        /// apropriate for large groups of atoms.
        /// </summary>
        /// <param name='paddingFactor'>
        /// A factor to add whitespace around the multigroup.
        /// </param>
        public abstract void AddAutoBrackets(double paddingFactor);
        /// <summary>
        /// Removes all atoms from the multigroup.
        /// </summary>   
        public abstract void ClearInternalAtoms();
        /// <summary>
        /// Removes all unique atoms from the multigroup.
        /// Unique atoms are the first atom in the multigroup that are not
        /// connected to other atoms in the multigroup. For example, decane has
        /// 10 carbon atoms, but there is only one unique atom, the terminal
        /// carbon; all the other atoms have attachments other atoms in the
        /// group.
        /// </summary>     
        public abstract void ClearUniqueAtoms();
        /// <summary>
        /// Removes all link bonds from the multigroup.
        /// Link bonds join a multigroup to the rest of the molecule.
        /// </summary>   
        public abstract void ClearLinkBonds();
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
        public abstract void SetBracketCoordinates(
                               int index, double x1, double y1, double x2, double y2);
    }
}
