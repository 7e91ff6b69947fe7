using System;
using System.Collections.ObjectModel;

using CALSARIX.Draw.Utils;
using CALSARIX.Draw.Chemistry;
using CALSARIX.Draw.Nodes;

namespace CALSARIX.Draw.Editor.Facade
{
	#region Structure
	/// <summary>
	/// This contains molecule object
	/// </summary>
	public class ApiStructure : ApiObject
	{
		/// <summary>
		/// Wraps a Molecule; IsEmpty, IsReaction and the arrow methods cast directly and throw on
		/// any other type.
		/// </summary>
		internal ApiStructure( Molecule mol ) : base( mol ) {}

		public ApiStructure()
			: this( new Molecule() )
		{
		}

		#region Properties

		public ReadOnlyCollection<ApiFragment> Fragments
		{
			get { return _Fragments; }
		}

		public ReadOnlyCollection<ApiAtom> Atoms
		{
			get { return _Atoms; }
		}

		public ReadOnlyCollection<ApiBond> Bonds
		{
			get { return _Bonds; }
		}

		public bool IsEmpty
		{
			get { return ((Molecule)_chemgraphicobject).IsEmpty(); }
		}

		public bool IsReaction
		{
			get { return ((Molecule)_chemgraphicobject).IsReaction(); }
		}

		#endregion Properties

		/// <summary>
		/// Searches only the molecule's direct children, type by type, and returns the first whose
		/// Tag equals the given tag; null tag or no match gives null.
		/// </summary>
		public ApiObject FindObjectByTag( object tag )
		{
			if (tag != null)
			{
				foreach (NodeProperty typ in _chemgraphicobject.ChildrenTypes)
				{
					foreach (ChemGraphicsObject child in _chemgraphicobject.GetChildrenOfType(typ))
					{
						// tag.Equals is called on the argument, so a child with a null Tag is
						// fine, and equality follows the tag's own type.
						if (tag.Equals(child.Tag))
						{
							return ApiObjectFactory.GetAPIObject(child);
						}
					}
				}
			}
			return null;
		}

		#region Multisteps Schemes
		/// <summary>
		/// Checks whether molecule can be converted properly from Graphical Arrows to Chemical Arrows Only checks 1 level, ie no checks for substeps
		/// </summary>
		public bool CanConvertGraphicalArrowToChemicalArrow( bool allowothergraphicsobjects )
		{
			// Call this before ConvertGraphicalArrowToChemicalArrow with the same flag; conversion
			// itself does not report failure.
			return ((Molecule)this._chemgraphicobject).CanConvertGraphicalArrowToChemicalArrow( allowothergraphicsobjects );
		}

		/// <summary>
		/// Converts Graphical Arrows to Chemical Arrows Only checks 1 level, ie no checks for substeps
		/// </summary>
		public void ConvertGraphicalArrowToChemicalArrow( bool allowothergraphicsobjects )
		{
			((Molecule)this._chemgraphicobject).ConvertGraphicalArrowToChemicalArrow( allowothergraphicsobjects );
		}

		#endregion Multisteps Schemes
	} // class Structure
	#endregion
} // namespace CALSARIX.Draw.Editor.Facade
