namespace CALSARIX.Draw.Chemistry
{
	using System;
	using System.Xml;
	using System.Collections;
	using System.Runtime ;
	using System.Windows.Forms ;
	using System.Drawing.Imaging ;
	using System.Security ;

	using CALSARIX.Draw.Utils ;
	using CALSARIX.Draw.Nodes ;
	using CALSARIX.Draw.Nodes;
	using CALSARIX.Draw.Utils.Abbreviations ;


	/// <summary>
	/// Summary description for Sgroup.
	/// </summary>
	public partial class Sgroup : ChemObject
	{
		/// <summary>
		/// class descriptor
		/// </summary>
		public static  NodeProperty OTYPE = NodeProperty.Create ( "sgroup");
		
		/// <summary>
		/// sgroup type (10 char)
		/// </summary>
		public static NodeProperty TYPE = NodeProperty.Create ("sgroup type") ;
		
		/// <summary>
		/// sgroup subtype (10 char)
		/// </summary>
		public static NodeProperty SUBTYPE = NodeProperty.Create ( "sgroup subtype") ;
		
		/// <summary>
		/// sgroup number
		/// </summary>
		public static NodeProperty NUMBER = NodeProperty.Create ( "sgroup number") ;

		/// <summary>
		/// abbreviation label expansion (bool)
		/// </summary>
		public static NodeProperty EXPANDEDFLAG = NodeProperty.Create ( "expanded") ;
		
		/// <summary>
		/// abbreviation label is flipped when ABBR elements appears like super atoms (bool)
		/// </summary>
		public static NodeProperty FLIPPEDFLAG = NodeProperty.Create("flipped") ;

		/// <summary>
		/// sgroup as a residue: true ( this sgroup has to be flipped when 
		/// sequence info is not available; false otherwise
		/// </summary>
		public static NodeProperty FLIPRES = NodeProperty.Create("flipResidue");
                
		/// <summary>
		/// superatom class
		/// </summary>
		public static NodeProperty SUPERATOMCLASS = NodeProperty.Create ( "superatom class") ;

		/// <summary>
		/// natreplace (used by SdTranslator)
		/// </summary>
		public static NodeProperty NATREPLACE = NodeProperty.Create("natreplace") ;

		/// <summary>
		/// sequence id (used by SdTranslator)
		/// </summary>
		public static NodeProperty SEQUENCEID = NodeProperty.Create("sequence id") ;

		/// <summary>
		/// sgroup is pseudoatom, pseudoatom code number
		/// </summary>
		public static NodeProperty PSEUDOATOMCODE = NodeProperty.Create ( "pseudoatom code") ;

		/// <summary>
		/// 	abbreviation class and expansion.
		///		Abbreviation class is stored for reading and writing abbreviations
		///		to standard abbreviation file.
		///	</summary>
		public static NodeProperty ABBREVIATIONREPRESENTATIONTYPE = NodeProperty.Create ( "abbreviaton representation type") ;
		/// <summary>
		/// display name of the abbreviation
		/// </summary>
		public static NodeProperty DISPLAYNAME = NodeProperty.Create ( "displayname") ;
		
		/// <summary>
		/// This flag effects how abbreviations with more than two neighbors at an attachment 
		/// atom are displayed.  When this is set to false (the default), a side chain is
		/// displayed so the neighbors surrounds the attachment atom.
		/// When true, the other neighbors appear in linear order.
		/// Programmatic structures usually leave this false.
		/// Draw User Structures use this to distinguish between what user
		/// specifically drew (e.g. relative stereo with carbon bearing 4 substituents)
		/// vs. structures like FMOCCl (with #1 Chlorine bearing 2).
		/// This doesn't use the SIDECHAINDUMMYBONDS property.
		/// </summary>
		public static NodeProperty ISSIDECHAIN = NodeProperty.Create("issidechain");

		/// <summary>
		/// This flag effects the orientation of a multiple sidechain.
		/// When this is set to false (the default), the attachment atoms
		/// line up (make colinear lines).
		/// When true, the sidechains will rotate about the attachment point
		/// to align with the next one.
		/// Programmatic structures usually leave this false.
		/// </summary>
		public static NodeProperty SIDECHAINORIENTATION = NodeProperty.Create("sidechainorientation");
		
		
		/// <summary>
		/// 3-leter representation key for ABBREV sgroups.
		/// </summary>
		public static NodeProperty THREELETTERDISPLAY=NodeProperty.Create ("3 letter display");

		/// <summary>
		/// Post68 Superatom extension,Attachment point string node indicating with respect to which atom the attachment point order was given. 
		/// </summary>
		public static NodeProperty SUPERATOMATTACHMENTPOINT=NodeProperty.Create("superatom attachment point");

		// These properties are also available as CALSARIX structures, but are created
		// as separate nodes here.
		/// <summary>
		/// DAT node
		/// </summary>
		public static NodeProperty TEXT = NodeProperty.Create ( "text") ;
		/// <summary>
		/// DAT node
		/// </summary>
		public static NodeProperty BRACKETPOINTLIST1 = NodeProperty.Create ( "bracket p1") ;
		/// <summary>
		/// DAT node
		/// </summary>
		public static NodeProperty BRACKETPOINTLIST2 = NodeProperty.Create ( "bracket p2") ;
		/// <summary>
		/// DAT node
		/// </summary>
		public static NodeProperty BRACKETPOINTLIST3 = NodeProperty.Create ( "bracket p3") ;
		/// <summary>
		/// DAT node
		/// </summary>
		public static NodeProperty BRACKETBONDS = NodeProperty.Create ( "bracket bonds", 1) ; // this will be list of bonds
		/// <summary>
		/// DAT node
		/// </summary>
		public static NodeProperty BRACKETWIDTH = NodeProperty.Create ( "bracket width") ;
		/// <summary>
		/// DAT node
		/// </summary>
		public static NodeProperty BRACKETSTYLE = NodeProperty.Create ( "bracket style") ;
		/// <summary>
		/// DAT node
		/// </summary>
		public static NodeProperty CONNECTIVITY = NodeProperty.Create ( "connectivity") ;
		/// <summary>
		/// used to store component information recovered from NameExpert connected component structure metadata
		/// string will a string value compatable with CALSARIX structure.  ie, a connectivity map of the component compound in the component.
		/// </summary>
		public static NodeProperty COMPONENTORDER = NodeProperty.Create ("component order") ;
		/// <summary>
		/// DAT node
		/// </summary>
		public static NodeProperty MACCSLABEL = NodeProperty.Create ( "maccs label") ;
		/// <summary>
		/// DAT node
		/// </summary>
		public static NodeProperty BONDVECTORBOND = NodeProperty.Create ( "bond vector bond") ;
		/// <summary>
		/// DAT node
		/// </summary>
		public static NodeProperty BONDVECTORCOORDLIST = NodeProperty.Create ( "bond vector coord list") ;
		/// <summary>
		/// DAT node, a string going to field DataText
		/// </summary>
		public static NodeProperty DATATEXT = NodeProperty.Create ( "data text") ;
		/// <summary>
		/// DAT node, a string going to field DataQueryLine
		/// </summary>
		public static NodeProperty QUERYLINE = NodeProperty.Create ( "data query line") ;
		/// <summary>
		/// DAT node, character: =,>,<,${}, ...
		/// </summary>
		public static NodeProperty DATAOPERATOR = NodeProperty.Create ( "data operator") ;
		/// <summary>
		/// DAT node, a string going to field DataFieldDescription
		/// </summary>
		public static NodeProperty FIELDDESCRIPTION = NodeProperty.Create ( "field description") ;
		/// <summary>
		/// DAT node, a string going to field DataFieldType
		/// empty(default: C), I, R, C, L, D, or F
		///   I = Integer
		///   R = Real
		///   C = Character/text, list of Properties
		///   L = Logical, bool
		///   F = Formula, Extended CALSARIX structure, object
		/// </summary>
		public static NodeProperty FIELDTYPE = NodeProperty.Create ( "field type") ;
		/// <summary>
		/// DAT node, a string going to field DataFieldUnit
		/// format: EntryName constituent [parent constituent]
		///   EntryName: the name of the unit family, e.g. Mass, not SI Units
		///   constituents: Our structure text definitions (cf, datauntc.h)
		///     example, A<Angstroms>:[E:angstroms;U:exponent]
		/// </summary>
		public static NodeProperty FIELDUNIT = NodeProperty.Create ( "field unit") ;
		/// <summary>
		/// DAT node, a collection of floats
		/// </summary>
		public static NodeProperty DATACOORD = NodeProperty.Create ( "data coord") ;
		/// <summary>
		/// DAT node, 0,1,2
		///   0: DataCoord is set with abolute 2D coordinate
		///   1: DataCoord is set relative to a bond
		///   2: DataCoord is set when the parent atom is relocated 
		/// </summary>
		public static NodeProperty DATARELATIVEPLACEMENTFLAG = NodeProperty.Create ( "data relative placement") ;
		/// <summary>
		/// DAT node, integer, not much idea of it. %10
		/// 0(data char following lines, default), 1 (Standard label offsets one character height and 1/2 height and centers horizontally )
		/// </summary>
		public static NodeProperty DATARENDERFLAG = NodeProperty.Create ( "data render") ;
		/// <summary>
		/// DAT node, char, default "~" (title)
		///   a single character to distinguish between forward and reverse lookup
		///   e.g. "^S" = forward Entity Name lookup, "^!S" = reverse Entity name lookup
		/// </summary>
		public static NodeProperty DATATAGCHAR = NodeProperty.Create ( "data tag char") ;
		/// <summary>
		/// DAT node, integer, % 6
		///   <= 0 (data following lines, default)
		///    1 Lower Left
		///    2 Lower Center
		///    3 Lower Right
		///    4 Upper Left
		///    5 Upper Center
		///    6 Upper Right
		///    7 Center Left
		///    8 Center
		///    9 Center Right
		/// </summary>
		public static NodeProperty DATAALIGNMENT = NodeProperty.Create ( "data alignment") ;

        /// <summary>
        /// SgroupCrossingBond
        /// </summary>
        public static NodeProperty CROSSINGBONDLIST = NodeProperty.Create("crossing bond list");
        /// <summary>
        /// SgroupCrossingBond
        /// </summary>
        public static NodeProperty HEADCROSSINGBONDLIST = NodeProperty.Create("head crossing bond list");
        /// <summary>
        /// SgroupMultipleGroup
        /// </summary>
        public static NodeProperty MULTIPLE_GROUP_MULTIPLIER = NodeProperty.Create("mult group mult");
        /// <summary>
        /// SgroupMultipleGroup
        /// </summary>
        public static NodeProperty MULTIPLE_GROUP_VARIABLE_REPEAT = NodeProperty.Create("mult group variable repeat");
        /// <summary>
        /// SgroupLinkNode
        /// </summary>
        public static NodeProperty LINKNODE_MAX_VALUE = NodeProperty.Create("linknode max value");
        /// <summary>
        /// SgroupLinkNode
        /// </summary>
        public static NodeProperty LINKNODE_MIN_VALUE = NodeProperty.Create("linknode min value");
        /// <summary>
        /// DAT node
        /// </summary>
        public static NodeProperty ATTACH_DATA = NodeProperty.Create("attach data to object");

        /// <summary>
        /// Expansice node(s)
        /// </summary>
        public static NodeProperty NEST_LEVEL = NodeProperty.Create("nesting level");

        /// <summary>
		/// Space  coordiantes of arrow, for DagGraphics
		/// array of points
		/// will store what is enough to compute ... 
		/// </summary>
		public static NodeProperty COORDINATE = NodeProperty.Create("coordinate") ;

        /// <summary>
        /// Sorts attachment points by LeavingGroupID in ascending order.
        /// </summary>
        internal class AttachSgroupComparer : IComparer
        {
            int IComparer.Compare(
                object o1, object o2)
            {
                if (o1 is AttachmentPointSgroup
                    &&
                    o2 is AttachmentPointSgroup)
                {   // to make sure the attachment points are in placement order
                    int pos1 = (o1 as AttachmentPointSgroup).LeavingGroupID;
                    int pos2 = (o2 as AttachmentPointSgroup).LeavingGroupID;
                    // The subtraction gives a negative, zero or positive result, as IComparer
                    // expects.
                    return pos1 - pos2;
                }
                else
                    return 0;
            }
        }
		#region Sgroup Types

		[ Flags ]
		public enum AbbrevChangeMarks
		{
			NoChange								= 0 ,
			PreviousChange_FullStructure			= 1 ,
			InternalChange							= 2 ,
			AttachmentChangeToAtom					= 4 ,
			AttachmentChangeToAbbrev				= 8 ,
			AttachmentChangeToAtomNotAtAttachmentPoint = 16 ,
			OverlappedAbbrev						= 32
		} ;

		public enum SequenceVerificationEnum
		{
			Valid				= 0 ,
			NTerminalOnly		= 1 ,
			CTerminalOnly		= 2 ,
			NoTerminal			= 3 ,
			NoAbbreviation		= 4 ,
			InvalideCrossLink	= 5 ,
			Other				= 6
		} ;

		#endregion 

		#region Properties

		private static string _configPath = "%MDLDRAW%/std_abbrev_defs.xml";

		private static object thisLock = new object();

		/// <summary>
		/// line width
		/// </summary>
		private static double _lineWidth = 1;

		private static    double        FLIP_CUTOFF = 0.1 ;
		public static     string        DefaultFontName = "Arial" ;
		public static     int            DefaultFontDecipointSize = 90  ;
        private static CALSARIX.Draw.Utils.Format f3d = new Format("%3d");
        private static CALSARIX.Draw.Utils.Format f4d = new Format("%4d");
        private static CALSARIX.Draw.Utils.Format f4s = new Format("%4s");
        private static CALSARIX.Draw.Utils.Format f3s = new Format("%-3s");
        private static CALSARIX.Draw.Utils.Format f10 = new Format("%10.4f");
        private static CALSARIX.Draw.Utils.Format f30s = new Format("%-30s");
        private static CALSARIX.Draw.Utils.Format f20s = new Format("%-20s");
        private static CALSARIX.Draw.Utils.Format f2s = new Format("%-2s");

		#endregion

		protected static CALSARIX.Draw.Utils.Abbreviations.StandardAbbreviationLoader _stloader = null;

		public bool RepeatPatternFlipped
		{
			get
			{
				ArrayList headcross = GetArrayListProperty(HEADCROSSINGBONDLIST);
				ArrayList tailcross = GetArrayListProperty(CROSSINGBONDLIST);
				// Flip state is defined only for a four-bond group with exactly two head crossing
				// bonds and one or two tail crossing bonds; any other shape reports not flipped.
				if (BondCount == 4 && headcross != null && tailcross != null && headcross.Count == 2)
				{
					if (tailcross.Count == 1 || tailcross.Count == 2)
					{
						bool topHead = FirstBondAboveSecondBond(headcross[0] as Bond, headcross[1] as Bond);
						Bond bond2 = null;
						if (tailcross.Count == 2)
						{
							bond2 = tailcross[1] as Bond;
						}
						else
						{
							foreach (Bond b in Bonds)
							{
								if (!headcross.Contains(b) && !tailcross.Contains(b))
								{
									bond2 = b;
									break;
								}
							}
						}
						if (bond2 != null)
						{
							// Flipped means the head pair and the tail pair have opposite
							// above/below order: if the first head bond is above the second but
							// the first tail bond is below its partner, the pattern is flipped.
							bool topLeft = FirstBondAboveSecondBond(tailcross[0] as Bond, bond2);
							return !(topHead == topLeft);
						}
					}
				}
				// Also reached when no partner bond is found for a single tail crossing bond.
				return false;
			}

			set
			{
				ArrayList headcross = GetArrayListProperty(HEADCROSSINGBONDLIST);
				ArrayList tailcross = GetArrayListProperty(CROSSINGBONDLIST);
				// Same shape rules as the getter; other shapes are left unchanged.
				if (BondCount == 4 && headcross != null && tailcross != null && headcross.Count == 2)
				{
					if (tailcross.Count == 1 || tailcross.Count == 2)
					{
						// Orders the bonds by the y coordinate of their inside atoms, where the
						// getter uses FirstBondAboveSecondBond.
						bool topHead = _ycoordofinsideatom(headcross[0] as Bond) > _ycoordofinsideatom(headcross[1] as Bond);
						Bond bond2 = null;
						if (tailcross.Count == 2)
						{
							bond2 = tailcross[1] as Bond;
						}
						else
						{
							foreach (Bond b in Bonds)
							{
								if (!headcross.Contains(b) && !tailcross.Contains(b))
								{
									bond2 = b;
									break;
								}
							}
						}
						bool topLeft = _ycoordofinsideatom(tailcross[0] as Bond) > _ycoordofinsideatom(bond2);
						// topHead == topLeft means not flipped, so when that equals the requested
						// value the state is wrong and the tail order is reversed. Otherwise
						// nothing is written.
						if ((topHead == topLeft) == value)
						{
							// With one tail crossing bond, the list is replaced by the other bond
							// rather than reordered, so the single tail bond moves to the opposite
							// side.
							if (tailcross.Count == 1)
							{
								ArrayList newcross = new ArrayList(1);
								newcross.Add(bond2);
								SetProperty(CROSSINGBONDLIST, newcross);
							}
							else
							{
								// Swapping the two tail bonds inverts the above/below relation
								// that the getter reads.
								ArrayList newcross = new ArrayList(2);
								newcross.Add(bond2);
								newcross.Add(tailcross[0] as Bond);
								SetProperty(CROSSINGBONDLIST, newcross);
							}
						}
					}
				}
			}
		}

        /// <summary>
        /// Checks wether abbreviation with text is available in Granular BASE group.
        /// </summary>
        /// <param name="sgroup"></param>
        /// <returns></returns>
        internal static bool IsAvailableInGranularBaseTemplateGroup(Sgroup sgroup)
        {
            // An abbreviation with no text can never match a template.
            if (string.IsNullOrEmpty(sgroup.Text))
                return false;

            // Looks only in the base class of templates, with a lookup by display name.
            return GetAbbreviationWithDisplayName(sgroup.Text, CLASS_BASE, false, null) != null ? true : false;
        }
	}

	/// <summary>
	/// Summary description for AttachmentPointSgroup.
	/// </summary>
	[ System.ComponentModel.EditorBrowsable ( System.ComponentModel.EditorBrowsableState.Never ) ]
	public class AttachmentPointSgroup: ChemObject
	{
		public static NodeProperty OTYPE = NodeProperty.Create ( "attachmentPointSgroup" ) ;

		/// <summary>
		/// The ID of the leaving group atom.  This ID should correspond to the position within the item
		/// of the attachment atom (keep in mind that the atom counting starts at 1).
		/// </summary>
		public static NodeProperty LEAVINGGROUPID = NodeProperty.Create( "leaving group id") ;

		public enum LeavingGroupPolarityEnum
		{
			None  = 0,
			Left  = 1,
			Right = 2,
			Cross = 3,
		}

		/// <summary>
		/// The orientation of the leaving group.  This property is not used on oeAtoms but on
		/// oeDataGenericObject objects with attachment point flags.
		/// </summary>
		public static NodeProperty LEAVINGGROUPPOLARITY = 
			NodeProperty.Create( "leaving group polarity") ;

		/// <summary>
		/// -1 means no temporary number has been assigned.
		/// </summary>
		private int _tempAtomNumber = -1 ;

		private int _tempBondNumber = -1 ;

		[System.Xml.Serialization.XmlIgnore]
		public int LeavingGroupID
		{
			get { return GetIntegerProperty(LEAVINGGROUPID ) ; }
			set { SetIntegerProperty(LEAVINGGROUPID , value ) ; }

		}

		[System.Xml.Serialization.XmlIgnore]
		public LeavingGroupPolarityEnum LeavingGroupPolarity
		{
			get { return ( LeavingGroupPolarityEnum ) GetIntegerProperty(LEAVINGGROUPPOLARITY ) ; }
			set { SetIntegerProperty(LEAVINGGROUPPOLARITY , ( int ) value ) ; }

		}

		[System.Xml.Serialization.XmlIgnore]
		public int TempAtomNumber
		{
			get { return _tempAtomNumber; }
			set { _tempAtomNumber = value; }
		}

		[System.Xml.Serialization.XmlIgnore]
		public int TempBondNumber
		{
			get { return _tempBondNumber; }
			set { _tempBondNumber = value; }
		}

		[System.Xml.Serialization.XmlIgnore]
		public Atom AttachmentAtom  
		{
			// The attachment atom is by convention the first atom child; GetChildrenOfType keeps
			// that order for residues that connect backwards.
			get { 
				Atom returnval = null ;
				if (( Atoms != null ) && ( Atoms.Count > 0 ) )
					returnval =  Atoms[0] as Atom ; 
				return returnval  ;
			}
		}

		[System.Xml.Serialization.XmlIgnore]
		public Atom LeavingAtom  
		{
			get { 
				Atom returnval = null ;
				// Null until the point has a second atom child.
				if (( Atoms != null ) && ( Atoms.Count > 1 ) ) 
					returnval =  Atoms[1] as Atom ;
				return returnval  ;
			}
		}

		/// <summary>
		/// constructor
		/// </summary>
		public AttachmentPointSgroup(): base( OTYPE )
		{
		}

		/// <summary>
		/// clone object function
		/// </summary>
		/// <returns></returns>
		public override object Clone()
		{
			AttachmentPointSgroup group = new AttachmentPointSgroup() ;
			group.CopyProperties(this);
			return group ;
		}

		/// <summary>
		/// copy attachment point sgroup's properities
		/// </summary>
		/// <param name="newObj"></param>
		public override void CopyProperties(Node newObj)
		{
			// Copies from the argument into this instance. For an argument that is not an
			// attachment point, the method returns early and even the base properties are not
			// copied.
			AttachmentPointSgroup asgroup = newObj as AttachmentPointSgroup ;
			if (asgroup==null)
				return ;
			TempAtomNumber			 = asgroup.TempAtomNumber ;
			TempBondNumber			 = asgroup.TempBondNumber ;
			base.CopyProperties(newObj);
		}

		/// <summary>
		/// attachment point sgroup add child
		/// </summary>
		/// <param name="newChild"></param>
		public override void AddChild(Node newChild)
		{
			// A child that is not an atom is still added; it is only reported on the console.
			base.AddChild(newChild);
			if ( !( newChild is Atom ) )
			{
				Console.Out.WriteLine("Odd addition");
			}
		}


		/// <summary>
		/// attachment point sgroup get children of type
		/// </summary>
		/// <param name="TypeName"></param>
		/// <returns></returns>
		public override ArrayList GetChildrenOfType(NodeProperty TypeName)
		{
			// If this looks like a residue which connects backwards, make sure
			// that its atoms are listed in the correct order.
			ArrayList returnval = base.GetChildrenOfType(TypeName);
			// If the first atom lies outside the parent sgroup and the second lies inside it, the
			// two are swapped. This keeps the inside atom at index 0 (AttachmentAtom) and the
			// outside atom at index 1 (LeavingAtom).
			if (TypeName == Atom.OTYPE && returnval != null && returnval.Count == 2)
			{
				Sgroup asg = (Sgroup)this.GetParent(Sgroup.OTYPE);
				if (asg != null && !(returnval[0] as Atom).HasParent(asg) && 
					(returnval[1] as Atom).HasParent(asg))
				{
					Atom a1 = returnval[1] as Atom;
					Atom a0 = returnval[0] as Atom;
					returnval.Clear();
					returnval.Add(a1);
					returnval.Add(a0);
				}
			}
			return returnval;
		}

		
		/// <summary>
		/// attachment point sgroup replace child with node
		/// </summary>
		/// <param name="estrangedChild"></param>
		/// <param name="newChild"></param>
		public sealed override void ReplaceChild(CALSARIX.Draw.Nodes.Node estrangedChild, CALSARIX.Draw.Nodes.Node newChild)
		{
			base.ReplaceChild(estrangedChild, newChild);
		}

		/// <summary>
		/// attachment point sgroup replace child
		/// </summary>
		/// <param name="estrangedType"></param>
		/// <param name="estrangedChild"></param>
		/// <param name="newChild"></param>
		public override void ReplaceChild(NodeProperty estrangedType, Node estrangedChild, Node newChild)
		{
			// The leaving atom at index 1 has its residue attachment order data removed while it
			// is still a child, before the base call detaches it.
			if (estrangedChild is Atom && AtomCount > 1 && estrangedChild == Atoms[1])
				RemoveResidueAttachmentOrder(estrangedChild as Atom);
			base.ReplaceChild(estrangedType, estrangedChild, newChild);
		}

		/// <summary>
		/// attachment point sgroup remove child 
		/// </summary>
		/// <param name="newChild"></param>
		public override void RemoveChild(Node newChild)
		{
			// Same cleanup as ReplaceChild; it must run before the base removal changes Atoms.
			if (newChild is Atom && AtomCount > 1 && newChild == Atoms[1])
				RemoveResidueAttachmentOrder(newChild as Atom);
			base.RemoveChild(newChild);
		}

		/// <summary>
		/// attachment point sgroup remove residue attachment order
		/// </summary>
		/// <param name="theAtom"></param>
		public void RemoveResidueAttachmentOrder(Atom theAtom)
		{
			// Orphans are cleared first so that empty order groups from earlier removals are not
			// left behind.
			RemoveOrphanAttachmentOrders();
			if (theAtom != null)
			{
				Sgroup lastorder = null;
				// The loop stops when a lookup returns the same group as the previous pass. This
				// prevents an endless loop if a removal did not detach the group from the atom.
				for (Sgroup order = null; (order = GetAtomAttachmentOrderSgroup(theAtom)) != null && order != lastorder;
					lastorder = order)
				{
					(this.GetParent(Molecule.OTYPE) as Molecule).RemoveChild(order);
					order.RemoveAllChildren();
				}
			}
		}

		/// <summary>
		/// attachment point sgroup remove orphan attachmnet orders
		/// </summary>
		public void RemoveOrphanAttachmentOrders()
		{
			// Without a parent molecule there is nothing to clean up.
			Molecule mol = this.GetParent(Molecule.OTYPE) as Molecule;
			if (mol != null)
			{
				ArrayList sgroups = mol.GetChildrenOfType(Sgroup.OTYPE);
				if (sgroups != null)
				{
					// Walks backwards through the groups; an order group with no atoms is an
					// orphan.
					for (int i = sgroups.Count - 1; i >= 0; i--)
					{
						Sgroup sgroup = (Sgroup)sgroups[i];
						if (string.Compare(sgroup.Type, "DAT", true) == 0)
						{
							string fielddesc = sgroup.GetStringProperty(Sgroup.FIELDDESCRIPTION);
							if (fielddesc != null && fielddesc.Equals("CALSARIX_RESIDUE_ATTACHMENT_ORDER"))
							{
								ArrayList atoms = sgroup.GetChildrenOfType(Atom.OTYPE);
								if (atoms == null || atoms.Count == 0)
								{
									mol.RemoveChild(sgroup);
									// After each removal the scan restarts on a fresh child list,
									// so the recursion depth grows with the number of orphans.
									RemoveOrphanAttachmentOrders() ;
									return  ;
								}
							}
						}
					}
				}
			}
		}

		/// <summary>
		/// attachment point sgroup get atom attachment order sgroup
		/// </summary>
		/// <param name="theAtom"></param>
		/// <returns></returns>
		protected Sgroup GetAtomAttachmentOrderSgroup(Atom theAtom)
		{
			Sgroup returnval = null;
			ArrayList sgroups = theAtom.GetParentsOfType(Sgroup.OTYPE);
			if (sgroups != null && sgroups.Count > 0)
			{
				foreach (Sgroup sgroup in sgroups)
				{
					if (string.Compare(sgroup.Type, "DAT", true) == 0)
					{
						string fielddesc = sgroup.GetStringProperty(Sgroup.FIELDDESCRIPTION);
						if (fielddesc != null && fielddesc.Equals("CALSARIX_RESIDUE_ATTACHMENT_ORDER"))
						{
							string atomid = sgroup.GetStringProperty(Sgroup.DATATEXT);
							// The data text must be a single character whose code equals this
							// point's LeavingGroupID. For example, ID 2 matches text made of the
							// one character with code 2; longer text never matches.
							if (atomid != null && atomid.Length == 1 && atomid[0] == (ushort)LeavingGroupID)
							{
								returnval = sgroup;
								break;
							}
						}
					}
				}
			}
			return returnval;
		}

		/// <summary>
		/// attachment point sgroup set leaving group polarity with string
		/// </summary>
		/// <param name="polarity"></param>
		public void SetLeavingGroupPolarityString(string polarity)
		{
			LeavingGroupPolarity = String2LeavingGroupPolarity(polarity);
		}

		/// <summary>
		/// leaving gorup polarity from enum to string
		/// </summary>
		/// <param name="val"></param>
		/// <returns></returns>
		public static string LeavingGroupPolarity2String(LeavingGroupPolarityEnum val)
		{
			// None and any unknown value are written as "x", so reading them back yields Cross,
			// not None.
			string returnval = String.Empty ;

			switch ( val )
			{
				case LeavingGroupPolarityEnum.Left:
					returnval = "l" ;
					break ;
				case LeavingGroupPolarityEnum.Right:
					returnval = "r" ;
					break ;
				case LeavingGroupPolarityEnum.Cross:
					returnval = "x" ;
					break ;
				default:
					returnval = "x" ;
					break ;
			}

			return returnval ;
		}
		/// <summary>
		/// leaving gorup polarity from enum to integer
		/// </summary>
		/// <param name="val"></param>
		/// <returns></returns>
		public static int LeavingGroupPolarity2Integer(LeavingGroupPolarityEnum val)
		{
			// The integer codes swap left and right relative to the enum values: Left gives 2 and
			// Right gives 1. Cross gives 3, and None gives 0.
			int returnval = 0;

			switch ( val )
			{
				case LeavingGroupPolarityEnum.Left:
					returnval = 2 ;
					break ;
				case LeavingGroupPolarityEnum.Right:
					returnval = 1 ;
					break ;
				case LeavingGroupPolarityEnum.Cross:
					returnval = 3 ;
					break ;
			}

			return returnval ;
		}

		/// <summary>
		/// leaving group polarity from string to enum
		/// </summary>
		/// <param name="strVal"></param>
		/// <returns></returns>
		public static LeavingGroupPolarityEnum String2LeavingGroupPolarity(string strVal)
		{
			string stringval = String.Empty ;
			LeavingGroupPolarityEnum returnval = LeavingGroupPolarityEnum.None ;

			// A null input is treated as empty. Matching is exact and case-sensitive after
			// trimming, so "L" or any unknown text gives None.
			if (strVal!=null)
				stringval = strVal.Trim() ;
			switch ( stringval ) 
			{
				case "l" :
					returnval = LeavingGroupPolarityEnum.Left ;
					break ;
				case "r" :
					returnval = LeavingGroupPolarityEnum.Right ;
					break ;
				case "x" :
					returnval = LeavingGroupPolarityEnum.Cross ;
					break ;
			}
			return returnval ;
		}

		public string GetLeavingGroupPolarityString()
		{
			return LeavingGroupPolarity2String(LeavingGroupPolarity) ;
		}

		public bool IsDirectionMatch(AttachmentPointSgroup otherAttachGroup)
		{
			// Complementary directions match: Left with Right, Right with Left, and Cross with
			// Cross. None never matches anything.
			if ((LeavingGroupPolarity == AttachmentPointSgroup.LeavingGroupPolarityEnum.Left
				&& otherAttachGroup.LeavingGroupPolarity 
				== AttachmentPointSgroup.LeavingGroupPolarityEnum.Right) ||
				(LeavingGroupPolarity == AttachmentPointSgroup.LeavingGroupPolarityEnum.Right
				&& otherAttachGroup.LeavingGroupPolarity 
				== AttachmentPointSgroup.LeavingGroupPolarityEnum.Left) ||
				(LeavingGroupPolarity == AttachmentPointSgroup.LeavingGroupPolarityEnum.Cross
				&& otherAttachGroup.LeavingGroupPolarity 
				== AttachmentPointSgroup.LeavingGroupPolarityEnum.Cross))
			{
				return true ;
			}

			return false ;
		}

		/// <summary>
		/// Returns true if this attachment point's polarity sugests that the given atom is along the positive axis.
		/// </summary>
		/// <param name="pos"></param>
		/// <returns></returns>
		public bool IsDirectionMatchWithPoint(CALSARIX.Draw.Utils.Point3d pos, bool crossLGExists)
		{
			// Only a superatom group has a direction. For any other parent, or no parent, the
			// result is false.
			Sgroup group = (Sgroup)this.GetParent(Sgroup.OTYPE);
			if (group != null && group.Type.Equals("SUP")) 
			{
				// p is the vector from the group's data coordinate to pos.
				CALSARIX.Draw.Utils.Point3d p = CALSARIX.Draw.Utils.Point3d.Vector(group.DataCoord, pos);
				if (crossLGExists)
				{
					// When a cross leaving group exists, the plane is split into four wedges along
					// the diagonals. Right owns the wedge around +x, Left the wedge around -x, and
					// Cross both the wedge around +y and the wedge around -y. For example,
					// p=(1,0.5) gives Right, and p=(0.5,2) gives Cross.
					if ((LeavingGroupPolarity == AttachmentPointSgroup.LeavingGroupPolarityEnum.Right
						&& p.y < p.x && p.y >= -p.x) 
						|| (LeavingGroupPolarity == AttachmentPointSgroup.LeavingGroupPolarityEnum.Left
						&& p.y >= p.x && p.y < -p.x)
						|| (LeavingGroupPolarity == AttachmentPointSgroup.LeavingGroupPolarityEnum.Cross
						&& p.y >= p.x && p.y > -p.x)
						|| (LeavingGroupPolarity == AttachmentPointSgroup.LeavingGroupPolarityEnum.Cross
						&& p.y < p.x && p.y < -p.x))
					{
						return true ;
					}
				}
				else
				{
					// Without a cross leaving group, the sign of x decides the side; x = 0 counts
					// as Right.
					if ((LeavingGroupPolarity == AttachmentPointSgroup.LeavingGroupPolarityEnum.Right
						&& p.x >= 0)
						||(LeavingGroupPolarity == AttachmentPointSgroup.LeavingGroupPolarityEnum.Left
						&& p.x < 0))
					{
						return true ;
					}
				}
			}

			return false ;
		}

		public void RemoveLeavingAtom()
		{
			// Needs both an attachment atom and a leaving atom; with fewer, nothing happens.
			if (AtomCount >= 2)
			{
				Atom leaving = LeavingAtom;
				// The residue order data goes first, while the leaving atom is still reachable
				// through this point.
				RemoveResidueAttachmentOrder(leaving);
				Sgroup leavingsgroup = leaving.GetLeavingSgroupParent();
				if (leavingsgroup != null)
				{
					// An expanded leaving group is collapsed before it is destroyed.
					if (leavingsgroup.ExpandedFlag)
						leavingsgroup.ExpandedFlag = false;
					leavingsgroup.Destroy();
				}
				else
				{
					// A leaving atom with more than one bond carries further atoms, so the whole
					// part on its side of the bond to the attachment atom is destroyed.
					if (leaving.BondCount > 1)
					{
						ArrayList atomlist = (this.GetParent(Sgroup.OTYPE) as Sgroup).GetConnectedPartOfAtoms(AttachmentAtom.GetBondTo(leaving), leaving, true);
						if (atomlist != null)
						{
							foreach (object o in atomlist)
							{
								(o as Atom).Destroy();
							}
						}
					}
					else
					{
						leaving.Destroy();
					}
				}
			}
		}

		/// <summary>
		/// attachment point sgroup lost parent and discard it
		/// </summary>
		/// <param name="lostChild"></param>
		/// <returns></returns>
		public override bool LostWillToLiveAfterLosingChild(Node lostChild)
		{
			// An attachment point with no atoms left has nothing to describe and asks to be
			// discarded.
			if (AtomCount <= 0)
			{
				return true;
			}
			return base.LostWillToLiveAfterLosingChild(lostChild);
		}

		/// <summary>
		/// override to destroy the object
		/// </summary>
		/// <param name="estrangedParent"></param>
		public override void RemoveParent(Node estrangedParent)
		{
			bool destroy = false;
			// The parent count is read before the base removal. When the sgroup being removed is
			// the last sgroup parent, this point detaches from its other parents and destroys
			// itself.
			if (estrangedParent is Sgroup)
			{
				ArrayList atomparents = GetParentsOfType(Sgroup.OTYPE);
				if (atomparents != null && atomparents.Count == 1)
				{
					destroy = true;
				}

			}
			base.RemoveParent(estrangedParent);
			if (destroy)
			{
				RemoveFromParents();
				Destroy();
			}
		}
	}

	/// <summary>
	/// Summary description for InsideSgroup.
	/// </summary>
	[ System.ComponentModel.EditorBrowsable ( System.ComponentModel.EditorBrowsableState.Never ) ]
	public class InsideSgroup: ChemObject
	{
		public static NodeProperty OTYPE = NodeProperty.Create ( "insideSgroup" ) ;

		/// <summary>
		/// constructor
		/// </summary>
		public InsideSgroup(): base( OTYPE )
		{
		}

		/// <summary>
		/// clone object function
		/// </summary>
		/// <returns></returns>
		public override object Clone()
		{
			InsideSgroup group = new InsideSgroup() ;
			group.CopyProperties(this);
			return group ;
		}
	}

	/// <summary>
	/// Summary description for OutsideSgroup.
	/// </summary>
	[ System.ComponentModel.EditorBrowsable ( System.ComponentModel.EditorBrowsableState.Never ) ]
	public class OutsideSgroup: ChemObject
	{
		public static NodeProperty OTYPE = NodeProperty.Create ( "outsideSgroup" ) ;

		/// <summary>
		/// constructor
		/// </summary>
		public OutsideSgroup(): base( OTYPE )
		{
		}

		/// <summary>
		/// clone object function
		/// </summary>
		/// <returns></returns>
		public override object Clone()
		{
			OutsideSgroup group = new OutsideSgroup() ;
			group.CopyProperties(this);
			return group ;
		}
	}

}
