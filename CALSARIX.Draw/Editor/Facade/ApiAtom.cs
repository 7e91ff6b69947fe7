/*
 * Wraps a chemistry Atom, stored in the base's _chemgraphicobject, behind editor API properties.
 * Every accessor first casts that object with "as Atom" and falls back quietly when it is not an
 * Atom: getters return 0 or null, and setters do nothing. Most nullable properties map to optional
 * atom properties. Their getter returns null unless HasProperty reports the key, and assigning
 * null calls RemoveProperty instead of writing a value. So "not set" stays distinct from a stored
 * zero.
 */
using System;
using System.Collections;

using CALSARIX.Draw.Utils;
using CALSARIX.Draw.Chemistry;

namespace CALSARIX.Draw.Editor.Facade
{
	#region ApiAtom
	public class ApiAtom : ApiObject
	{
		/// <summary>
		/// Wraps an existing Atom, so edits through this object change that Atom directly.
		/// </summary>
		internal ApiAtom( Atom atom ) : base( atom )
		{
		}

		/// <summary>
		/// Starts from a fresh Atom, so every optional property below reads null until it is
		/// assigned.
		/// </summary>
		public ApiAtom() : this( new Atom() )
		{
		}

		#region Properties
		/// <summary>
		/// Returns 0 when the wrapped object is not an Atom, so a caller cannot tell that case from
		/// a type that really is 0.
		/// </summary>
		public int Type
		{
			get 
			{
				Atom atom = _chemgraphicobject as Atom;
				if( atom != null )
					return atom.Type;
				return 0;
			}
			set
			{
				Atom atom = _chemgraphicobject as Atom;
				if( atom != null )
					atom.Type = value;
			}
		}

		/// <summary>
		/// Shows the pattern shared by the nullable properties. Charge = 2 stores 2, and the getter
		/// then finds CHARGE and returns 2. Charge = null removes CHARGE, and the getter then
		/// returns null rather than a leftover 2 or a default 0.
		/// </summary>
		public int? Charge
		{
			get 
			{
				Atom atom = _chemgraphicobject as Atom;
				if( atom != null && atom.HasProperty( Atom.CHARGE ) )
					return atom.Charge;
				return null;
			}
			set
			{
				Atom atom = _chemgraphicobject as Atom;
				if( atom != null )
				{
					if( value.HasValue )
					{
						atom.Charge = value.Value;
					}
					else
						atom.RemoveProperty( Atom.CHARGE );
				}
			}
		}

		/// <summary>
		/// Null comes back both when the wrapped object is not an Atom and when the atom's own Name
		/// is null.
		/// </summary>
		public string Name
		{
			get 
			{
				Atom atom = _chemgraphicobject as Atom;
				if( atom != null )
					return atom.Name;
				return null;
			}
			set
			{
				Atom atom = _chemgraphicobject as Atom;
				if( atom != null )
					atom.Name = value;
			}
		}

		public int? Radical
		{
			get 
			{
				Atom atom = _chemgraphicobject as Atom;
				if( atom != null && atom.HasProperty( Atom.RADICAL ) )
					return atom.Radical;
				return null;
			}
			set
			{
				Atom atom = _chemgraphicobject as Atom;
				if( atom != null )
				{
					if( value.HasValue )
					{
						atom.Radical = value.Value;
					}
					else
						atom.RemoveProperty( Atom.RADICAL );
				}
			}
		}

		public int? Isotope
		{
			get 
			{
				Atom atom = _chemgraphicobject as Atom;
				if( atom != null && atom.HasProperty( Atom.ISOTOPE ) )
					return atom.Isotope;
				return null;
			}
			set
			{
				Atom atom = _chemgraphicobject as Atom;
				if( atom != null )
				{
					if( value.HasValue )
					{
						atom.Isotope = value.Value;
					}
					else
						atom.RemoveProperty( Atom.ISOTOPE );
				}
			}
		}

		public int? RingBondCount
		{
			get 
			{
				Atom atom = _chemgraphicobject as Atom;
				if( atom != null && atom.HasProperty( Atom.RINGBONDCOUNT ) )
					return atom.RingBondCount;
				return null;
			}
			set
			{
				Atom atom = _chemgraphicobject as Atom;
				if( atom != null )
				{
					if( value.HasValue )
					{
						atom.RingBondCount = value.Value;
					}
					else
						atom.RemoveProperty( Atom.RINGBONDCOUNT );
				}
			}
		}

		public int? SubstitutionCount
		{
			get 
			{
				Atom atom = _chemgraphicobject as Atom;
				if( atom != null && atom.HasProperty( Atom.SUBSTITUTIONCOUNT ) )
					return atom.SubstitutionCount;
				return null;
			}
			set
			{
				Atom atom = _chemgraphicobject as Atom;
				if( atom != null )
				{
					if( value.HasValue )
					{
						atom.SubstitutionCount = value.Value;
					}
					else
						atom.RemoveProperty( Atom.SUBSTITUTIONCOUNT );
				}
			}
		}

		public int? HydrogenCount
		{
			get 
			{
				Atom atom = _chemgraphicobject as Atom;
				if( atom != null && atom.HasProperty( Atom.HYDROGENCOUNT ) )
					return atom.HydrogenCount;
				return null;
			}
			set
			{
				Atom atom = _chemgraphicobject as Atom;
				if( atom != null )
				{
					if( value.HasValue )
					{
						atom.HydrogenCount = value.Value;
					}
					else
						atom.RemoveProperty( Atom.HYDROGENCOUNT );
				}
			}
		}

		/// <summary>
		/// Read-only and not nullable: a non-Atom yields 0, the same as an atom with no implicit
		/// hydrogens.
		/// </summary>
		public int ImplicitHydrogenCount
		{
			get 
			{
				Atom atom = _chemgraphicobject as Atom;
				if( atom != null )
					return atom.ImplicitHydrogenCount;
				return 0;
			}
		}

		/// <summary>
		/// Hands back whatever AtomNameList returns. The setter replaces that list wholesale
		/// instead of merging entries.
		/// </summary>
		public ArrayList NameList
		{
			get 
			{
				Atom atom = _chemgraphicobject as Atom;
				if( atom != null )
					return atom.AtomNameList;
				return null;
			}
			set
			{
				Atom atom = _chemgraphicobject as Atom;
				if( atom != null )
					atom.AtomNameList = value;
			}
		}

		/// <summary>
		/// Uses the same optional-property pattern with a bool, so it has three states: true,
		/// false, or null when UNSATURATED is absent.
		/// </summary>
		public bool? IsUnsaturated
		{
			get 
			{
				Atom atom = _chemgraphicobject as Atom;
				if( atom != null && atom.HasProperty( Atom.UNSATURATED ) )
					return atom.Unsaturated;
				return null;
			}
			set
			{
				Atom atom = _chemgraphicobject as Atom;
				if( atom != null )
				{
					if( value.HasValue )
					{
						atom.Unsaturated = value.Value;
					}
					else
						atom.RemoveProperty( Atom.UNSATURATED );
				}
			}
		}

		public int? Valence
		{
			get 
			{
				Atom atom = _chemgraphicobject as Atom;
				if( atom != null && atom.HasProperty( Atom.VALENCE ) )
					return atom.Valence;
				return null;
			}
			set
			{
				Atom atom = _chemgraphicobject as Atom;
				if( atom != null )
				{
					if( value.HasValue )
					{
						atom.Valence = value.Value;
					}
					else
						atom.RemoveProperty( Atom.VALENCE );
				}
			}
		}

		/// <summary>
		/// The DisplayHydrogens accessors convert between this enum and Atom.HDisplayEnum by
		/// underlying number. Each member only keeps its meaning if both enums number their members
		/// the same way (OFF = 0 up to NONE = 4 here).
		/// </summary>
		public enum HDisplayEnum {OFF, HETERO, HETEROTERMINAL, ALL, NONE};

		public HDisplayEnum? DisplayHydrogens
		{
			set 
			{
				Atom atom = _chemgraphicobject as Atom;
				if( atom != null )
				{
					if( value.HasValue )
					{
						atom.DisplayHydrogens = (Atom.HDisplayEnum)value.Value;
					}
					else
						atom.RemoveProperty( Atom.DISPLAYHYDROGENS );
				}
			}
			get 
			{
				Atom atom = _chemgraphicobject as Atom;
				if( atom != null && atom.HasProperty( Atom.DISPLAYHYDROGENS ) )
					return (HDisplayEnum)atom.DisplayHydrogens;
				return null;
			}
		}

		/// <summary>
		/// Only the x and y parts of Xyz are exposed, and a non-Atom reads as 0 on each axis.
		/// </summary>
		public double X
		{
			get
			{
				Atom atom = _chemgraphicobject as Atom;
				if( atom != null )
					return atom.Xyz.x;
				return 0;
			}
			set
			{
				Atom atom = _chemgraphicobject as Atom;
				if( atom != null )
					atom.Xyz.x = value;
			}
		}

		public double Y
		{
			get
			{
				Atom atom = _chemgraphicobject as Atom;
				if( atom != null )
					return atom.Xyz.y;
				return 0;
			}
			set
			{
				Atom atom = _chemgraphicobject as Atom;
				if( atom != null )
					atom.Xyz.y = value;
			}
		}

		/// <summary>
		/// Number, AtomAtomMappingNumber, StereoCareBox and Stereo_Config all follow the Charge
		/// pattern, each keyed by its own Atom constant.
		/// </summary>
		public int? Number
		{
			get 
			{
				Atom atom = _chemgraphicobject as Atom;
				if( atom != null && atom.HasProperty( Atom.NUMBER ) )
					return atom.Number;
				return null;
			}
			set
			{
				Atom atom = _chemgraphicobject as Atom;
				if( atom != null )
				{
					if( value.HasValue )
					{
						atom.Number = value.Value;
					}
					else
						atom.RemoveProperty( Atom.NUMBER );
				}
			}
		}

		public int? AtomAtomMappingNumber
		{
			get 
			{
				Atom atom = _chemgraphicobject as Atom;
				if( atom != null && atom.HasProperty( Atom.ATOMATOMMAPPINGNUMBER ) )
					return atom.AtomAtomMappingNumber;
				return null;
			}
			set
			{
				Atom atom = _chemgraphicobject as Atom;
				if( atom != null )
				{
					if( value.HasValue )
					{
						atom.AtomAtomMappingNumber = value.Value;
					}
					else
						atom.RemoveProperty( Atom.ATOMATOMMAPPINGNUMBER );
				}
			}
		}

		public int? StereoCareBox
		{
			get 
			{
				Atom atom = _chemgraphicobject as Atom;
				if( atom != null && atom.HasProperty( Atom.STEREOCAREBOX ) )
					return atom.StereoCareBox;
				return null;
			}
			set
			{
				Atom atom = _chemgraphicobject as Atom;
				if( atom != null )
				{
					if( value.HasValue )
					{
						atom.StereoCareBox = value.Value;
					}
					else
						atom.RemoveProperty( Atom.STEREOCAREBOX );
				}
			}
		}

		public int? Stereo_Config
		{
			get
			{
				Atom atom = _chemgraphicobject as Atom;
				if( atom != null && atom.HasProperty( Atom.STEREO_CONFIG ) )
					return atom.Stereo_Config;
				return null;
			}
			set
			{
				Atom atom = _chemgraphicobject as Atom;
				if( atom != null )
				{
					if( value.HasValue )
					{
						atom.Stereo_Config = value.Value;
					}
					else
						atom.RemoveProperty( Atom.STEREO_CONFIG );
				}
			}
		}
		#endregion Properties
	} // class ApiAtom
	#endregion
} // namespace CALSARIX.Draw.Editor.Facade
