/*
 * Declares an abstract, disposable expander whose six bool options each have a Set and Get pair,
 * followed by one ExpandTemplateAtoms call that takes a Molecule and returns a bool.
 */
using System;

namespace CytaTor {

	public abstract class ExpandSCSRTemplates : IDisposable {
		public abstract void Dispose();

		public abstract void SetDeleteAllLeavingGroups(bool deleteAllLeavingGroups);
		public abstract bool GetDeleteAllLeavingGroups();

		public abstract void SetRemoveSuperatoms(bool removeSuperatoms);
		public abstract bool GetRemoveSuperatoms();

		public abstract void SetExpandLocalOnly(bool expandLocalOnly);
		public abstract bool GetExpandLocalOnly();

		public abstract void SetExpandNonstandardOnly(bool expandNonstandardOnly);
		public abstract bool GetExpandNonstandardOnly();

		public abstract void SetSubstructureMode(bool substructureMode);
		public abstract bool GetSubstructureMode();

		public abstract void SetRemoveTerminalPhosphates(bool removeTerminalPhosphates);
		public abstract bool GetRemoveTerminalPhosphates();
		
		/// <summary>
		/// Molecule is a reference type, so any expansion a subclass performs can change the
		/// caller's own instance.
		/// </summary>
		public abstract bool ExpandTemplateAtoms(Molecule mol);
	}

}
