using System;
using System.ComponentModel;
using System.Collections;
using System.Xml.Serialization;

namespace CALSARIX.Draw.Nodes {

	/// <summary>
	/// <p>The NodeProperty class is how UserProgram 'registers' the names of 
	/// the target properties (along with distinguishing options like whether
	/// the properties are 'transient' or 'temporary') with the system.  It 
	/// is the overhead that needs to be surmounted to be able to send 'global
	/// broadcasts' to everyone else saying "This happened!".  When a UserProgram 
	/// is ReceiveMessage()-ed with a message, it is this NodeProperty that has
	/// characterized the
	/// message.</p>
	/// <p>The important thing to note here is that each NodeProperty is an
	/// <b>ABSOLUTE WORD</b> that contains an association between it's 
	/// <see cref="NodeProperty.PropertyName"/> and it's 
	/// <see cref="NodeProperty.KeyValue"/>.  That means that there can never
	/// and will never be another NodeProperty that has the same
	/// KeyValue but different PropertyName.  It also means that the KeyValue
	/// is <b> DERIVED EXCLUSIVELY FROM THE PROPERTYNAME </b>.  That means
	/// that for all practical purposes, the <see cref="Node.PropSubscribed"/>
	/// might just as well contain a String instead of the KeyValue integer.</p>
	/// </summary>
	[EditorBrowsable(EditorBrowsableState.Never)]
	public class NodeProperty {
			
		/// <summary>
		/// This hashtable is where each NodeProperty gets cached so
		/// it will exist as a valid object with the routine NodeProperty.Create.
		/// </summary>
		static Hashtable RegisteredProps = new Hashtable(300);

		#region PROPERTY FLAG CONSTANTS

		//--------------------
		// PROPERTY FLAGS
		//--------------------
		/// <summary>
		/// This constant is used to Create() a NodeProperty that is of the most
		/// common type -   NORMAL.
		/// </summary>
		public const sbyte PROPERTY_NORMAL = 0;
		/// <summary>
		/// This constant is used to Create() a NodeProperty that is TRANSIENT -
		/// it is a property that is frequently changed but the messages related to the
		/// changes have no import to 'applications' other than providing info for rubberbanding.
		/// </summary>
		public const sbyte PROPERTY_TRANSIENT = 1;
		/// <summary>
		/// This constant is used to Create() a NodeProperty that is not saved in 
		/// disk files and is skipped when undo/redo ops are constructed.  This 
		/// type of property should never be subscribed by user programs.
		/// </summary>
		public const sbyte PROPERTY_TEMPORARY = 2;
		/// <summary>
		/// This flag is for internal usage - it says that the NodeProperty being
		/// created can map to both normal and temporary properties of the same name.
		/// </summary>
		public const sbyte PROPERTY_ANY = 4;
		/// <summary>Flags of a property read from and written back to sketch files: saved like a normal one.</summary>
		public const sbyte SKC = PROPERTY_NORMAL;
		/// <summary>Data kinds a property is created with; they set no flag.</summary>
		public enum PropertyDataType : sbyte { Boolean = PROPERTY_NORMAL }

		#endregion

		#region PROPERTY DATA

		/// <summary>The name of this property.</summary>
		public string PropertyName;
		/// <summary>True if this property was created with the PROPERTY_TRANSIENT flag.</summary>
		[XmlIgnore]
		public bool IsTransient;
		/// <summary>True if this property was created with the PROPERTY_TEMPORARY flag.</summary>
		[XmlIgnore]
		public bool IsTemporary;
		/// <summary>The key value of this property.</summary>
		[XmlIgnore]
		public int KeyValue;

		#endregion


		#region STANDARD OBJECT TYPES

		//-------------------------
		// OBJECT TYPES
		//
		// It is critical to get both the spelling and the NodeProperty alization correct!
		// If not, the PROPERTY_CHANGED messages will not pass.
		//-------------------------



		/// <summary>Use Create("default") for this.</summary>
		public static NodeProperty OBJECTTYPE_DEFAULT      = Create("default");
		/// <summary>Use Create("rxn arrow") for this.</summary>
		public static NodeProperty OBJECTTYPE_RXNARROW     = Create("rxn arrow");
		/// <summary>Use Create("rxn plus") for this.</summary>
		public static NodeProperty OBJECTTYPE_RXNPLUS      = Create("rxn plus");
		/// <summary>Use Create("molecule") for this.</summary>
		public static NodeProperty OBJECTTYPE_MOLECULE     = Create("molecule");
		/// <summary>Use Create("fragment") for this.</summary>
		public static NodeProperty OBJECTTYPE_FRAGMENT     = Create("fragment");
		/// <summary>Use Create("atom") for this.</summary>
		public static NodeProperty OBJECTTYPE_ATOM         = Create("atom");
		/// <summary>Use Create("bond") for this.</summary>
		public static NodeProperty OBJECTTYPE_BOND         = Create("bond");
        /// <summary>Use Create("sgroup") for this.</summary>
        public static NodeProperty OBJECTTYPE_SGROUP       = Create("sgroup");
        /// <summary>Use Create("sgroup inside atoms") for this.</summary>
        public static NodeProperty OBJECTTYPE_INSIDE_ATOMS = Create("sgroup inside atoms");
        /// <summary>Use Create("sgroup outside atoms") for this.</summary>
        public static NodeProperty OBJECTTYPE_OUTSIDE_ATOMS= Create("sgroup outside atoms");
        /// <summary>Use Create("chiral") for this.</summary>
        public static NodeProperty OBJECTTYPE_CHIRAL       = Create("chiral");
        /// <summary>Use Create("canvasobj") for this.</summary>
        public static NodeProperty OBJECTTYPE_CANVASOBJ    = Create("canvasobj");
        /// <summary>Use Create("canvas") for this.</summary>
        public static NodeProperty OBJECTTYPE_CANVAS       = Create("canvas");
        /// <summary>Use Create("ring", NodeProperty.PROPERTY_TRANSIENT) for this.</summary>
        public static NodeProperty OBJECTTYPE_RING			= Create("ring", NodeProperty.PROPERTY_TRANSIENT);
        /// <summary>Use Create("stext") for this.</summary>
        public static NodeProperty OBJECTTYPE_STEXT			= Create("stext");
        /// <summary>Use Create("rgroup logic info") for this.</summary>
        public static NodeProperty OBJECTTYPE_RGROUPLOGICINFO = Create("rgroup logic info");
        /// <summary>Use Create("rgroup logic item") for this.</summary>
        public static NodeProperty OBJECTTYPE_RGROUPLOGICITEM = Create("rgroup logic item");
        /// <summary>Use Create("rgroup fragment info") for this.</summary>
        public static NodeProperty OBJECTTYPE_RGROUPFRAGMENTINFO = Create("rgroup fragment info");
        /// <summary>Use Create("rgroup info") for this.</summary>
        public static NodeProperty OBJECTTYPE_RGROUPNUMBERINFO = Create("rgroup info");
        /// <summary>Use Create("highlight info") for this.</summary>
        public static NodeProperty OBJECTTYPE_HIGHLIGHTINFO = Create("highlight info");
        /// <summary>Use Create("3d feature") for this.</summary>
        public static NodeProperty OBJECTTYPE_FEATURE3D			= Create("3d feature");
        /// <summary>Use Create("3d feature basis object") for this.</summary>
        public static NodeProperty OBJECTTYPE_FEATURE3DBASISOBJECT = Create("3d feature basis object");
        /// <summary>Use Create("query") for this.</summary>
        public static NodeProperty OBJECTTYPE_QUERY				= Create("query");
        /// <summary>Use Create("querylet") for this.</summary>
        public static NodeProperty OBJECTTYPE_QUERYLET			= Create("querylet");
        /// <summary>Use Create("querylet_group") for this.</summary>
        public static NodeProperty OBJECTTYPE_QUERYLET_GROUP	= Create("querylet_group");
        /// <summary>Use Create("report") for this.</summary>
        public static NodeProperty OBJECTTYPE_REPORT			= Create("report");
        /// <summary>Use Create("report_group") for this.</summary>
        public static NodeProperty OBJECTTYPE_REPORT_GROUP		= Create("report_group");
        /// <summary>Use Create("report_section") for this.</summary>
        public static NodeProperty OBJECTTYPE_REPORTSECTION		= Create("report_section");
        /// <summary>Use Create("rxn_mol") for this.</summary>
        public static NodeProperty OBJECTTYPE_MOLNODE			= Create("rxn_mol");
        /// <summary>Use Create("rxnschem_group") for this.</summary>
        public static NodeProperty OBJECTTYPE_RXNSCHEM_GROUP	= Create("rxnschem_group");
        /// <summary>Use Create("todays_group") for this.</summary>
        public static NodeProperty OBJECTTYPE_TODAYS_GROUP	= Create("todays_group");
        /// <summary>Use Create("months_group") for this.</summary>
        public static NodeProperty OBJECTTYPE_MONTHS_GROUP	= Create("months_group");
        /// <summary>Use Create("saved_group") for this.</summary>
        public static NodeProperty OBJECTTYPE_SAVED_GROUP	= Create("saved_group");
        /// <summary>Use Create("category") for this.</summary>
        public static NodeProperty OBJECTTYPE_CATEGORY			= Create("category");
        /// <summary>Use Create("field") for this.</summary>
        public static NodeProperty OBJECTTYPE_FIELD				= Create("field");
        /// <summary>Use Create("imagecache") for this.</summary>
        public static NodeProperty OBJECTTYPE_IMAGECACHE		= Create("imagecache");
        /// <summary>Use Create("htmlcache") for this.</summary>
        public static NodeProperty OBJECTTYPE_HTMLCACHE=Create("htmlcache");
        /// <summary>Use Create("file") for this.</summary>
        public static NodeProperty OBJECTTYPE_FILE				= Create("file");
        /// <summary>Use Create("modeinfo") for this.</summary>
        public static NodeProperty OBJECTTYPE_MODEINFO			= Create("modeinfo");
        /// <summary>Use Create("mode") for this.</summary>
        public static NodeProperty OBJECTTYPE_MODE              = Create("mode");
        /// <summary>Use Create("defaults") for this.</summary>
        public static NodeProperty OBJECTTYPE_DEFAULTS          = Create("defaults");
        /// <summary>Use Create("window") for this.</summary>
        public static NodeProperty OBJECTTYPE_WINDOW            = Create("window");
        /// <summary>Use Create("font") for this.</summary>
        public static NodeProperty OBJECTTYPE_FONT              = Create("font");

		#endregion

        /// <summary>EXTERNAL CTOR - DO NOT USE!</summary>
		public NodeProperty() {}

        /// <summary>This ctor is for use by the Create( , ) function when a new NodeProperty is needed.</summary>
        public NodeProperty(string thePropName, sbyte thePropFlags) {
			this.PropertyName = thePropName;
			// Each flag is tested as its own bit, so PROPERTY_TRANSIENT | PROPERTY_TEMPORARY
			// (value 3) sets both booleans. PROPERTY_ANY (4) sets neither.
			this.IsTransient = (thePropFlags & NodeProperty.PROPERTY_TRANSIENT) == NodeProperty.PROPERTY_TRANSIENT;
			this.IsTemporary = (thePropFlags & NodeProperty.PROPERTY_TEMPORARY) == NodeProperty.PROPERTY_TEMPORARY;
			// This constructor hashes the name exactly as given, with no space replacement and no
			// interning. A name containing spaces is therefore registered under a different key
			// than Create would compute for it.
			this.KeyValue    = thePropName.GetHashCode();

			//--------------------------------------------------------------------------------
			// cache this new property in the registry so that we can have only
			// one of it in the system.
			//--------------------------------------------------------------------------------
			NodeProperty.RegisteredProps[this.KeyValue] = this;
		}

        /// <summary>internal use only!</summary>
        public NodeProperty(string thePropName, sbyte thePropFlags, int theHash) {
			//
			// internal use only!
			//
			this.PropertyName = thePropName;
			this.IsTransient = (thePropFlags & NodeProperty.PROPERTY_TRANSIENT) == NodeProperty.PROPERTY_TRANSIENT;
			this.IsTemporary = (thePropFlags & NodeProperty.PROPERTY_TEMPORARY) == NodeProperty.PROPERTY_TEMPORARY;
			this.KeyValue    = theHash;

			//--------------------------------------------------------------------------------
			// cache this new property in the registry so that we can have only
			// one of it in the system.
			//--------------------------------------------------------------------------------
			NodeProperty.RegisteredProps[theHash] = this;
		}

        /// <summary>for debugging...</summary>
		public override string ToString() {
			// A property built through the parameterless constructor has no name, so "-none-"
			// stands in for it.
			string retVal = "NodeProperty:" + ((this.PropertyName != null) ? this.PropertyName : "-none-");
			if (this.IsTemporary) retVal += " -TEMPORARY-";
			if (this.IsTransient) retVal += " -TRANSIENT-";
			return retVal;
		}

		#region PUBLIC METHODS
	
        /// <summary>Create a new NodeProperty - static ctor</summary>
		public static NodeProperty Create(string thePropName) {
			// A name-only call always asks for PROPERTY_NORMAL. If the name is already registered,
			// the existing instance is returned with whatever flags it was first given.
			return NodeProperty.Create(thePropName, NodeProperty.PROPERTY_NORMAL);
		}

        /// <summary>Create a new NodeProperty - static ctor</summary>
		public static NodeProperty Create(string thePropName, sbyte thePropFlags) {
			// Spaces become underscores before hashing, so "rxn arrow" and "rxn_arrow" give the
			// same key and return the same registered instance. Names are stored in their
			// underscored form, so GetPropertyName returns "rxn_arrow" even for a property created
			// as "rxn arrow".
			if (thePropName.IndexOf(' ') >= 0) {
				thePropName = thePropName.Replace(' ', '_');
			}
			// Interning makes every registered name share one string instance per spelling. The
			// key is the string hash of that normalized name, so it depends only on the name and
			// never on the flags.
			thePropName = string.Intern(thePropName);
			int keyValue = thePropName.GetHashCode();
			// The lookup and the insert happen under one lock, so two threads creating the same
			// name at once still end up with one registered instance.
			lock(typeof(NodeProperty)){
				// The static OBJECTTYPE fields call Create during type initialization. This check
				// covers a registry that is not yet assigned at that point.
				if (NodeProperty.RegisteredProps != null) {
					NodeProperty theNP = (NodeProperty)NodeProperty.RegisteredProps[keyValue];
					// The first registration of a name wins. A later Create with different flags
					// returns the existing instance with its original IsTransient and IsTemporary
					// values, and the new flags are ignored.
					if (theNP != null) {
						return theNP;
					}
				}
			
				// This constructor stores itself in the registry under keyValue, so the lookup
				// above finds it on the next call.
				return new NodeProperty(thePropName, thePropFlags, keyValue);
			}
		}

		//--------------------
		// LOOK UP ROUTINES
		//--------------------
        /// <summary>If you are a UserProgram, you will likely never need to have access to the NodeProperty object but you will need the Message.Property.PropertyName.  This routine lets you get the name, given a KeyValue.</summary>
		public static string GetPropertyName(int theKeyValue) {
			// The lookup key must be a hash produced by registration. An unknown key yields a
			// fixed message string instead of null or an exception, so callers cannot tell a
			// registered name apart from a missing one by a null check.
			NodeProperty np = (NodeProperty)NodeProperty.RegisteredProps[theKeyValue];
			if (np != null) {
				return np.PropertyName;
			} else {
				return "error - Key not registered!";
			}
		}

        /// <summary>This routine gets the NodeProperty object for you.</summary>
		public static NodeProperty GetProperty(int theKeyValue) {
			// Returns null when the key has not been registered. No entry is created here.
			return (NodeProperty)NodeProperty.RegisteredProps[theKeyValue];
		}
	
		#endregion
	}
}
