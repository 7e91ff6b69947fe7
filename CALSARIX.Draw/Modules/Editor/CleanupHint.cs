/*
 * Marks a field with the treatment CleanupEditorObjectForcibly applies when it tears an editor
 * object down: leave it, set it null, assign the stored value, or call Clear.
 */
#region imports

using System;

#endregion

namespace CALSARIX.Draw.Modules.Editor
{
	#region attribute classes

	class CleanupHint : Attribute
	{
		#region enums

		public enum Hint
		{
			NoChange,
			SetNull,
			SetValue,
			ClearList
		}


		#endregion



		#region members

		public Hint hint;
		public object value;

		#endregion

		#region ctor's

		public CleanupHint(Hint hint)
		{
			this.hint = hint;

		}

		public CleanupHint(Hint hint, object value)
		{
			this.hint = hint;
			this.value = value;
		}

		#endregion
	}




	#endregion

}
