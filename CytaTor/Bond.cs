// Bond.cs
// Bond class (base of PPBond, written from its overrides)

using System;

namespace CytaTor
{
    /// <summary>
    /// Abstract bond between two atoms of a Molecule. Implementations hold a native handle that Dispose frees.
    /// </summary>
    public abstract class Bond : IDisposable
    {
        // Codes of the native engine, passed across as ints; the repo names none of their members.
        public enum BondType { }
        /// <summary>
        /// All six enums here are empty, so default(BondStereo) and the other defaults are 0, and
        /// any other value can only come from a cast of a native code.
        /// </summary>
        public enum BondStereo { }
        public enum BondQueryTest { }
        public enum BondProperty { }
        public enum HydrogenBondDisplay { }
        public enum CoordinationBondDisplay { }

        /// <summary>
        /// Each GetBond or FindBond call on a PPAtom creates a new bond wrapper that owns its own
        /// native bond, so the caller should dispose each Bond it gets that way.
        /// </summary>
        public abstract void Dispose();
        public abstract int GetIndexInMolecule();
        /// <summary>
        /// Both ends come back as the abstract Atom. Code that needs the native handle casts to
        /// PPAtom, as PPAtom.FindBond does with its argument.
        /// </summary>
        public abstract Atom GetAtom1();
        public abstract Atom GetAtom2();
        public abstract BondType GetBondType();
        public abstract void SetBondType(BondType type);
        public abstract CoordinationBondDisplay GetCoordinationBondDisplayType();
        public abstract void SetCoordinationBondDisplayType(CoordinationBondDisplay displayType);
        public abstract HydrogenBondDisplay GetHydrogenBondDisplayType();
        public abstract void SetHydrogenBondDisplayType(HydrogenBondDisplay displayType);
        public abstract BondStereo GetStereo();
        public abstract void SetStereo(BondStereo stereo);
        public abstract void InvertStereo();
        public abstract BondStereo GetStereoFromCoordinates();
        public abstract bool HasStereo();
        public abstract bool Is(BondProperty bondProperty);
        public abstract string GetLabel();
        public abstract void SetLabel(string label);
        public abstract void AppendLabel(string label);
        public abstract void RemoveLabel();
        /// <summary>
        /// The color is set as three separate ints but read back as one array from
        /// GetHighlightColor, the same shape the Atom members use.
        /// </summary>
        public abstract void SetHighlightColor(int r, int g, int b);
        public abstract int[] GetHighlightColor();
        public abstract void ClearHighlightColor();
        public abstract bool HasProperties();
        public abstract PropertyCollection GetProperties();
        /// <summary>
        /// ClearTest, GetTestType, GetTestFlags, SetTestFlags and GetTestDescription address a
        /// query test by int index, while AddTest and AddTestWithFlags take a test type instead.
        /// </summary>
        public abstract int GetNumTests();
        public abstract void ClearAllTests();
        public abstract void ClearTest(int testIndex);
        public abstract BondQueryTest GetTestType(int testIndex);
        public abstract int GetTestFlags(int testIndex);
        public abstract void AddTest(BondQueryTest testType);
        public abstract void AddTestWithFlags(BondQueryTest testType, int flags);
        public abstract void SetTestFlags(int testIndex, int flags);
        public abstract string GetTestDescription(int testIndex);
    }
}
