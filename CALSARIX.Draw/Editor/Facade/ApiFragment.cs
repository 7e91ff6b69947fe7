/*
 * Exposes a Fragment's atoms and bonds as read-only collections taken from the base's _Atoms and
 * _Bonds.
 */
using System.Collections.ObjectModel;

using CALSARIX.Draw.Utils;
using CALSARIX.Draw.Chemistry;

namespace CALSARIX.Draw.Editor.Facade
{
	#region Fragment

	public class ApiFragment : ApiObject { 
		internal ApiFragment( Fragment fragment ) : base( fragment ) {}

		public ApiFragment()
			: this( new Fragment() )
		{
		}

		#region Properties

		public ReadOnlyCollection<ApiAtom> Atoms
		{
			get { return _Atoms; }
		}

		public ReadOnlyCollection<ApiBond> Bonds
		{
			get { return _Bonds; }
		}

		/// <summary>
		/// The bond is added to the fragment's Molecule rather than to the Fragment itself.
		/// </summary>
		public void AddBond( ApiBond b )
		{
			(_chemgraphicobject as Fragment).Molecule.AddChild(b._chemgraphicobject);
		}


		#endregion Properties
	} // class Fragment

	#endregion
} // namespace CALSARIX.Draw.Editor.Facade
