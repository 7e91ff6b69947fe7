/*
 * Declares an abstract, disposable record in which every member is abstract, so all behaviour
 * lives in a subclass. Callers read and write its fields through paired Get and Set methods, read
 * a count of owners and then per-owner values keyed by an index, and choose its attachment through
 * three Attach methods: atom, bond or molecule.
 */
using System;

namespace CytaTor
{

	/// <summary>
	/// Meets IDisposable only by declaring Dispose abstract, so each subclass decides what disposal
	/// releases.
	/// </summary>
	public abstract class CustomData : IDisposable {
		public abstract void Dispose();
		public abstract string GetName();
		public abstract string GetValue();
		public abstract string GetVariable();
		public abstract double GetX();
		public abstract double GetY();
		public abstract double GetZ();
		public abstract int GetNumOwners();
		/// <summary>
		/// All three owner getters take the same int ownerIndex argument; the shown code sets no
		/// range for it.
		/// </summary>
		public abstract int GetOwnerType(int ownerIndex);
		public abstract string GetOwnerSgroupType(int ownerIndex);
		public abstract int GetOwnerIndex(int ownerIndex);
		public abstract int GetID();
		public abstract string GetQueryType();
		public abstract string GetQueryOp();
		public abstract string GetFieldType();
		public abstract string GetUnits();
		public abstract string GetDisplay();
		public abstract string GetPlacement();
		public abstract string GetDisplayUnits();
		/// <summary>
		/// Unlike the int display position below, the display character count is a string here and
		/// in SetNumDisplayChars.
		/// </summary>
		public abstract string GetNumDisplayChars();
		public abstract int GetDisplayPos();

		public abstract void SetID(int id);
		public abstract void SetDisplayPos(int displayPos);

		public abstract void SetXYZ(double x, double y, double z);

		public abstract void AttachToAtom(int index);
		public abstract void AttachToBond(int index);
		public abstract void AttachToMolecule();

		public abstract void SetName(string name);
		public abstract void SetValue(string value);
		public abstract void SetVariable(string variable);
		public abstract void SetQueryType(string queryType);
		public abstract void SetQueryOp(string queryOp);
		public abstract void SetFieldType(string fieldType);
		public abstract void SetUnits(string units);
		public abstract void SetDisplay(string display);
		public abstract void SetPlacement(string placement);
		public abstract void SetDisplayUnits(string displayUnits);
		public abstract void SetNumDisplayChars(string numDisplayChars);
	}

}
