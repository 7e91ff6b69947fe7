// Atom.cs
// Atom class (base of PPAtom, written from its overrides)

using System;

namespace CytaTor
{
    /// <summary>
    /// Abstract atom of a Molecule, reached by its index in the molecule. Implementations hold a native handle that Dispose frees.
    /// </summary>
    public abstract class Atom : IDisposable
    {
        // Codes of the native engine, passed across as ints; the repo names none of their members.
        public enum AtomType { }
        /// <summary>
        /// AtomQueryTest is the kind of query test that AddTest, AddTestNumber, AddTestRange and
        /// AddTestString take and that GetTestType returns for a test index.
        /// </summary>
        public enum AtomQueryTest { }
        /// <summary>
        /// AtomStereo is what GetStereo, SetStereo and GetStereoFromCoordinates exchange, so the
        /// stereo read off the coordinates can be compared with the stored one.
        /// </summary>
        public enum AtomStereo { }
        /// <summary>
        /// EnhancedStereoType travels together with an int group number that SetEnhancedStereoGroup
        /// and GetEnhancedStereoGroup set and read on their own.
        /// </summary>
        public enum EnhancedStereoType { }
        public enum HybridizationType { }
        public enum Chirality { }
        public enum AtomProperty { }

        public abstract void Dispose();
        public abstract Molecule GetMolecule();
        public abstract int GetIndexInMolecule();
        public abstract void SetLabel(string label);
        public abstract string GetLabel();
        public abstract void AppendLabel(string label);
        public abstract bool HasLabel();
        public abstract void RemoveLabel();
        /// <summary>
        /// The highlight colour goes in as three separate ints, r, g and b, but comes back from
        /// GetHighlightColor as a single int array.
        /// </summary>
        public abstract void SetHighlightColor(int r, int g, int b);
        public abstract int[] GetHighlightColor();
        public abstract void ClearHighlightColor();
        public abstract int GetNumber();
        public abstract void SetNumber(int number);
        public abstract int GetMapping();
        public abstract void SetMapping(int number);
        public abstract int GetNumAtoms();
        public abstract int GetNumBonds();
        /// <summary>
        /// Neighbours are reached by int index, the way the molecule reaches this atom, while
        /// FindBond and GetBond(Atom) look a bond up by the atom at its other end.
        /// </summary>
        public abstract Atom GetAtom(int atomIndex);
        public abstract Bond GetBond(int bondIndex);
        public abstract Bond FindBond(Atom atom);
        public abstract Bond GetBond(Atom atom);
        /// <summary>
        /// The atom kind can be given three ways: the AtomType code, a free label string through
        /// SetNonStandardType, and the element number, which has only a getter.
        /// </summary>
        public abstract AtomType GetAtomType();
        public abstract void SetAtomType(AtomType type);
        public abstract void SetNonStandardType(string label);
        public abstract string GetNonStandardType();
        public abstract bool HasNonStandardType();
        public abstract int GetElementNumber();
        public abstract int GetSumBondOrder();
        public abstract int GetCharge();
        public abstract void SetCharge(int number);
        public abstract int GetRadical();
        public abstract void SetRadical(int number);
        public abstract HybridizationType GetHybridization();
        public abstract double GetWeight();
        public abstract void SetWeight(double weight);
        public abstract double GetAtomicWeight();
        public abstract double GetMostCommonIsotopeWeight();
        public abstract AtomStereo GetStereo();
        public abstract void SetStereo(AtomStereo stereo);
        public abstract double GetVDWRadius();
        public abstract double GetCovalentRadius();
        public abstract int GetValence(int minValence);
        public abstract bool IsLegalValence();
        /// <summary>
        /// Hydrogens are counted in total and split into explicit and implicit; only the implicit
        /// count has a setter, and EstimateNumImplicitHydrogens and
        /// GetNumUserDefinedImplicitHydrogens give two further readings of it.
        /// </summary>
        public abstract int GetNumHydrogens();
        public abstract int GetNumExplicitHydrogens();
        public abstract int GetNumImplicitHydrogens();
        public abstract void SetNumImplicitHydrogens(int n);
        public abstract int EstimateNumImplicitHydrogens();
        public abstract int GetNumUserDefinedImplicitHydrogens();
        public abstract int GetNumLonePairs();
        public abstract int GetNumLonePairsForDraw();
        public abstract int GetNumPiElectrons();
        /// <summary>
        /// Coordinates are read one axis at a time but written only all together through SetXYZ.
        /// </summary>
        public abstract double GetX();
        public abstract double GetY();
        public abstract double GetZ();
        public abstract void SetXYZ(double x, double y, double z);
        public abstract void InvertStereo();
        public abstract void ClearStereo();
        public abstract AtomStereo GetStereoFromCoordinates();
        public abstract bool CanHaveStereo();
        public abstract bool HasStereo();
        public abstract bool HasPseudoStereo();
        public abstract bool HasUnknownPseudoStereo();
        public abstract bool HasMesoStereo();
        public abstract bool Is(AtomProperty atomProp);
        /// <summary>
        /// Enhanced stereo is held as a type plus a group number, set by two separate calls.
        /// </summary>
        public abstract void SetEnhancedStereoType(EnhancedStereoType type);
        public abstract void SetEnhancedStereoGroup(int n);
        public abstract EnhancedStereoType GetEnhancedStereoType();
        public abstract int GetEnhancedStereoGroup();
        public abstract bool HasEnhancedStereo();
        public abstract Chirality GetChirality();
        public abstract int GetSymmetryClass();
        public abstract int GetCanonicalIndex();
        public abstract bool HasProperties();
        public abstract PropertyCollection GetProperties();
        /// <summary>
        /// Query tests are addressed by testIndex. Each add call carries a different payload: none,
        /// one number, a range of two numbers, or a string. The matching Set calls change the test
        /// already at that index.
        /// </summary>
        public abstract int GetNumTests();
        public abstract void ClearAllTests();
        public abstract void ClearTest(int testIndex);
        public abstract AtomQueryTest GetTestType(int testIndex);
        public abstract int GetTestNumber(int testIndex);
        /// <summary>
        /// GetTestNumber2 reads the second number of a test, the one that SetTestRange and
        /// SetTestNumber2 write.
        /// </summary>
        public abstract int GetTestNumber2(int testIndex);
        public abstract void AddTest(AtomQueryTest testType);
        public abstract void AddTestNumber(AtomQueryTest testType, int number1);
        public abstract void AddTestRange(AtomQueryTest testType, int number1, int number2);
        public abstract void AddTestString(AtomQueryTest testType, string str);
        public abstract void SetTestNumber(int testIndex, int number);
        public abstract void SetTestNumber2(int testIndex, int number2);
        public abstract void SetTestRange(int testIndex, int number1, int number2);
        public abstract void SetTestString(int testIndex, string str);
        public abstract string GetTestDescription(int testIndex);
        public abstract string GetTestString(int testIndex);
    }
}
