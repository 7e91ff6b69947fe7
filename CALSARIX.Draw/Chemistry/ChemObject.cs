using System;
using System.ComponentModel;
using System.Collections;
using System.Xml.Serialization;

using System.Drawing;
using CALSARIX.Draw.Chemistry.IO;
using CALSARIX.Draw.Nodes;


using CALSARIX.Draw.Utils;

namespace CALSARIX.Draw.Chemistry
{
	/// <summary>
	/// ChemObject is a special node type for storing chemically-interesting pieces of information.
	/// These could be Atoms, Bonds, Fragments, Ring objects, etc.
	/// </summary>
	[EditorBrowsable(EditorBrowsableState.Never)]
	public class ChemObject : ChemGraphicsObject
	{
        public static NodeProperty OTYPE_STEXT = NodeProperty.Create("stext");
        public static NodeProperty OTYPE_STEREO_PURITY = NodeProperty.Create("stereo purity");

        /// <summary>
        /// Get the number of atoms contained by this node
        /// </summary>
        [XmlIgnore]
        public virtual int AtomCount
        {
            get
            {
                ArrayList tt = GetChildrenOfType(Atom.OTYPE);
                // A null child list is treated as zero items.
                if (tt != null) return tt.Count;
                return 0;
            }
        }

        /// <summary>
        /// Get the number of bonds contained by this node.
        /// </summary>
        [XmlIgnore]
        public virtual int BondCount
        {
            get
            {
                ArrayList tt = GetChildrenOfType(Bond.OTYPE);
                if (tt != null) return tt.Count;
                return 0;
            }
        }

        /// <summary>
        /// Get the number of Sgroups contained by this node.
        /// </summary>
        [XmlIgnore]
        public virtual int SgroupCount
        {
            get
            {
                ArrayList tt = GetChildrenOfType(Sgroup.OTYPE);
                if (tt != null) return tt.Count;
                return 0;
            }
        }
        /// <summary>
        /// Get the list of atoms contained by this node (Actually an ArrayList of Atoms)
        /// </summary>
        [XmlIgnore]
        public virtual ArrayList Atoms
        {
            get { return GetChildrenOfType(Atom.OTYPE); }
        }

        /// <summary>
        /// Get the list of bonds contained by this node (Actually an ArrayList of Bond objects)
        /// </summary>
        [XmlIgnore]
        public virtual ArrayList Bonds
        {
            get { return GetChildrenOfType(Bond.OTYPE); }
        }

        [XmlIgnore]
        public virtual ArrayList Sgroups
        {
            get { return GetChildrenOfType(CALSARIX.Draw.Chemistry.Sgroup.OTYPE); }
        }

        /// <summary>
        /// Get the molecule for this atom. If no parent,
        /// returns null
        /// </summary>
        [XmlIgnore]
        public virtual Molecule Molecule
        {
            get { return (Molecule)GetParent(Molecule.OTYPE); }
        }

        /// <summary>
        /// Get the fragment for this atom. The fragment may
        /// be the Molecule instance. If no parent,
        /// returns null
        /// </summary>
        [XmlIgnore]
        public virtual Fragment Fragment
        {
            get { return (Fragment)GetParent(Fragment.OTYPE); }
        }

        /// <summary>
        /// Get the sgroup for this atom.
        /// </summary>
        [XmlIgnore]
        public virtual Sgroup Sgroup
        {
            get { return (Sgroup)GetParent(Sgroup.OTYPE); }
        }

        /// <summary>
        /// Get the rgroup name for this atom.
        /// </summary>
        [XmlIgnore]
        public virtual Rgroup Rgroup
        {
            get { return (Rgroup)GetParent(Rgroup.OTYPE); }
        }
		
        
        [XmlIgnore]
        public int MolfileIndex
        {
            get
            {
                Molecule mol = (Molecule)GetParent(Molecule.OTYPE);
                // The index is 1-based for molfile output. An object with no parent Molecule gets
                // -1.
                if (mol != null)
                    return mol.GetObjectIndex(this) + 1;
                else
                    return -1;
            }
        }
		
        [XmlIgnore]
        internal bool sgroupchanged = true;

        internal bool ForcePropertyChange = false;

        public void SetSgroupChangedFlagExplicitely()
        {
            sgroupchanged = true;           
        }
        
        public void ClearSgroupChangedFlagExplicitely()
        {
            sgroupchanged = false;			
        }

        /// <summary>
        /// Clears the flag on this node and every ChemObject descendant. The child != this check
        /// keeps a node that lists itself from recursing forever.
        /// </summary>
        public void RemoveSgroupchangedRecursive()
        {
            ClearSgroupChangedFlagExplicitely();
            if (ChildrenTypes != null)
            {
                foreach (NodeProperty p in ChildrenTypes)
                {
                    ArrayList children = GetChildrenOfType(p);
                    if (children != null)
                    {
                        foreach (object child in children)
                        {
                            if (child is ChemObject && child != this)
                            {
                                ChemObject chem_child = child as ChemObject;
                                chem_child.RemoveSgroupchangedRecursive();
                            }

                        }

                    }
                }
            }
        }

        //Only used for calculating ChemObject.Size when the user loads a .skc file
        private double _sizeFactor;

        public virtual double SizeFactor
        {
            get
            {
                return _sizeFactor;
            }
        }

        /// <summary>
        /// This is a HACK to fix the problem with Collections
        /// not updating when children are changed.  The callee is
        /// responsible for calling ageup() ... this sucks.
        /// </summary>
        public override void AgeUp(int which)
        {
            //Check DisableAgeUp for undoing the addition of backbone/sidechains to structure
            if (Molecule != null && Molecule.DisableAgeUp)
            {
                return;
            }
            base.AgeUp(which);
        }

        /// <summary>
        /// Get the Mol file version of this node. Partial molfiles are possible
        /// if this node type doesn't stand by itself - e.g. arrows
        /// </summary>
        [XmlIgnore]
        public virtual string MolfileString
        {
            get
            {
                return CALSARIX.Draw.Chemistry.IO.MoleculeIO.GenerateMolfileString((Molecule)GetParent(Molecule.OTYPE), defaultMolPrefs);
            }
        }

        private static MoleculePrefs defaultMolPrefs = new MoleculePrefs();
		
        protected float defaultFontSize = 12.0f;

        /// <summary>
        /// Default constructor
        /// </summary>
        public ChemObject() : base(Node.OTYPE)
        {
        }

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="type">The type to assign to this node</param>
        public ChemObject(NodeProperty type) : base(type)
        {
        }

        /// <summary>
        /// Make a duplicate of this node. 
        /// </summary>
        /// <returns>The new node instance that is under the caller's control.</returns>
        public override object Clone()
        {
            // The clone gets the generic node type rather than this object's type. Subclasses
            // override Clone to keep their own type.
            ChemObject newObj = new ChemObject(Node.OTYPE);
            newObj.CopyProperties(this);
            return newObj;
        }

        /// <summary>
        /// Copy properties from another node to this instance.
        /// </summary>
        /// <param name="newObj">The node to make a deep copy of</param>
        public override void CopyProperties(Node newObj)
        {
            // Copying from a node that is not a ChemObject does nothing at all, not even the base
            // copy.
            if (!(newObj is ChemObject)) return;
            base.CopyProperties(newObj);
        }

        /// <summary>
        /// Get the atom at the given index among this node's atoms, or null if out of range.
        /// </summary>
        public virtual Atom GetAtom(int i)
        {
            // Negative or too-large indexes return null and never throw.
            if (i >= 0)
            {
                ArrayList tt = GetChildrenOfType(Atom.OTYPE);
                if (tt != null && i < tt.Count) return (Atom)tt[i];
            }
            return null;
        }

        /// <summary>
        /// Get the bond at the given index among this node's bonds, or null if out of range.
        /// </summary>
        public virtual Bond GetBond(int i)
        {
            if (i >= 0)
            {
                ArrayList tt = GetChildrenOfType(Bond.OTYPE);
                if (tt != null && i < tt.Count) return (Bond)tt[i];
            }
            return null;
        }

        /// <summary>
        /// Get the Sgroup at the given index among this node's Sgroups, or null if out of range.
        /// </summary>
        public virtual Sgroup GetSgroup(int i)
        {
            if (i >= 0)
            {
                ArrayList tt = GetChildrenOfType(CALSARIX.Draw.Chemistry.Sgroup.OTYPE);
                if (tt != null && i < tt.Count) return (Sgroup)tt[i];
            }
            return null;
        }
      	
        public void GetFontFamilyAndSize(ref FontFamily font_family, ref int decipoints)
        {
            GetFontFamilyAndSize(ref font_family, ref decipoints, Size);
        }

        public void GetFontFamilyAndSize(ref FontFamily font_family, ref int decipoints, int size)
        {
            string name = Font_Name;

            // A size of zero or less keeps the caller's decipoints.
            if (size > 0)
            {
                decipoints = size;
            }

            // An empty name leaves font_family unchanged. Font_Name never returns null, so the
            // null test never fails here.
            if (name != null && name.Length == 0) return;
		  
            try
            {
                if (name.Equals(TERMINAL))
                {
                    font_family = FontFamily.GenericSansSerif;
                    // Terminal is mapped to the generic sans serif family and only two sizes are
                    // allowed. Anything below 140 decipoints becomes 90, and anything from 140 up
                    // becomes 140.
                    if (decipoints < 140)
                    {
                        decipoints = 90;
                    }
                    else
                    {
                        decipoints = 140;
                    }
                }
                else if (name.Equals(COURIER))
                {
                    font_family = FontFamily.GenericMonospace;
                }
                else
                {
                    // An unknown family name throws ArgumentException. That exception is caught
                    // below, and font_family keeps the value the caller passed in.
                    font_family = new FontFamily(name);
                }
            }
            catch (Exception)
            {
                Console.WriteLine("Exception Font name is " + name);
            }
        }

        public FontStyle GetFontStyle(FontStyle preferencesStyle)
        {
            FontStyle style = preferencesStyle;

            if (HasProperty(BOLD))
            {
                // Each style flag overrides the preference only when it is explicitly set on this
                // object. Unset flags keep whatever preferencesStyle has.
                style = Bold ? style | FontStyle.Bold : style & ~FontStyle.Bold;
            }

            if (HasProperty(ITALIC))
            {
                style = Italic ? style | FontStyle.Italic : style & ~FontStyle.Italic;
            }

            if (HasProperty(UNDERLINE))
            {
                style = Underline ? style | FontStyle.Underline : style & ~FontStyle.Underline;
            }

            return style;
        }

        public void SetFontStyleFlag(FontStyle flag, bool val, Font pref_font)
        {
            if (flag == FontStyle.Bold)
            {
                SetBooleanProperty(BOLD, val);
            }
            else if (flag == FontStyle.Italic)
            {
                SetBooleanProperty(ITALIC, val);
            }
            else if (flag == FontStyle.Underline)
            {
                SetBooleanProperty(UNDERLINE, val);
            }
			
            FillUnsetFontProperties(pref_font);
        }

        [XmlIgnore]
        public string Font_Name
        {
            get
            {
                string s = GetStringProperty(FONT_NAME);
                if (s == null || s.Length == 0) return String.Empty;
                return s;
            }
        }

        private void FillUnsetFontProperties(Font pref_font)
        {
            // Only properties not already set are filled from the preference font, so explicit
            // settings survive. A null font fills nothing.
            if (pref_font == null) return;
            if (!HasProperty(FONT_NAME))
            {
                SetProperty(FONT_NAME, pref_font.Name);
            }

            if (!HasProperty(SIZE))
            {
                // The point size of the preferred font is converted to decipoints, times
                // SizeFactor when that is positive. For example, 12pt with a factor of 1 gives
                // 120.
                Size = (int)(pref_font.Size * 10 * ((SizeFactor > 0) ? SizeFactor : 1));
            }

            if (!HasProperty(BOLD))
            {
                SetBooleanProperty(BOLD, pref_font.Bold);
            }

            if (!HasProperty(ITALIC))
            {
                SetBooleanProperty(ITALIC, pref_font.Italic);
            }

            if (!HasProperty(UNDERLINE))
            {
                SetBooleanProperty(UNDERLINE, pref_font.Underline);
            }
        }

        public void SetFontName(String font_name, Font pref_font)
        {
       
            SetProperty(FONT_NAME, font_name);

            FillUnsetFontProperties(pref_font);
        }

        public void SetFontSizeDecipoints(int size, Font pref_font)
        {

            Size = size;

            FillUnsetFontProperties(pref_font);
        }

        public void SetFont(string font_name, int size, bool bold, bool italic, bool underline)
        {
            SetProperty(FONT_NAME, font_name);
            // The incoming size is divided by POINTS_PER_OBJECT_UNIT. GetFontSize multiplies by
            // the same constant, so the two round-trip apart from integer truncation.
            Size = (int)(size / SkcWriter.POINTS_PER_OBJECT_UNIT);
            // A false flag is written only when the property already exists, so an unset style
            // stays unset and keeps following preferences.
            if (bold || HasProperty(BOLD)) SetBooleanProperty(BOLD, bold);
            if (italic || HasProperty(ITALIC)) SetBooleanProperty(ITALIC, italic);
            if (underline || HasProperty(UNDERLINE)) SetBooleanProperty(UNDERLINE, underline);
        }

        public void CopyFont(ChemObject other)
        {
            if (other.HasProperty(FONT_NAME))
            {
                SetProperty(FONT_NAME, other.Font_Name);
            }

            if (other.HasProperty(SIZE))
            {
                Size = other.Size;
            }

            if (other.HasProperty(BOLD))
            {
                SetBooleanProperty(BOLD, other.Bold);
            }

            if (other.HasProperty(ITALIC))
            {
                SetBooleanProperty(ITALIC, other.Italic);
            }

            if (other.HasProperty(UNDERLINE))
            {
                SetBooleanProperty(UNDERLINE, other.Underline);
            }

        }

        public bool HaveAnyFontProperty()
        {
            if (HasProperty(FONT_NAME))
                return true;

            if (HasProperty(SIZE))
                return true;

            if (HasProperty(BOLD))
                return true;

            if (HasProperty(ITALIC))
                return true;

            if (HasProperty(UNDERLINE))
                return true;

            return false;
        }

        public void RemoveFont()
        {
            if (HasProperty(FONT_NAME))
            {
                RemoveProperty(FONT_NAME);
            }

            if (HasProperty(SIZE))
            {
                RemoveProperty(SIZE);
            }

            if (HasProperty(BOLD))
            {
                RemoveProperty(BOLD);
            }

            if (HasProperty(ITALIC))
            {
                RemoveProperty(ITALIC);
            }

            if (HasProperty(UNDERLINE))
            {
                RemoveProperty(UNDERLINE);
            }
        }	

        [XmlIgnore]
        public virtual int Size
        {
            get
            {
                return GetIntegerProperty(SIZE);
            }
            set
            {
                SetIntegerProperty(SIZE, value);
            }
        }

        /// <summary>
        /// Get the Font Size for this ChemObject, given a default Font Size.
        /// </summary>
        /// <param name="defaultFontSize"></param>
        /// <returns></returns>
        public virtual float GetFontSize(float defaultFontSize)
        {
            float fontSize = defaultFontSize;
            if (HasProperty(SIZE))
            {
                // the units are decipoints, but in fact, we don't use them internally
                fontSize = (float)(Size * CALSARIX.Draw.Chemistry.IO.SkcWriter.POINTS_PER_OBJECT_UNIT);
            }

            return fontSize;
        }

        /// <summary>
        /// Set the font size, probably in Points, but may be something else...
        /// </summary>
        /// <param name="fontSize">The new size to assign</param>
        public virtual void SetFontSize(float fontSize)
        {
            
            // Only zero has an effect, and it clears the stored size. Any other value is ignored.
            if (fontSize == 0)
            {
                if (HasProperty(SIZE))
                {
                    RemoveProperty(SIZE);
                }
            }
        }

        /// <summary>
        /// Return the font size for this node, relative to a "standard" bond length.
        /// Useful for getting labels and atoms to scale based on a global style.
        /// </summary>
        /// <param name="startWith"></param>
        /// <param name="standardBondLength"></param>
        /// <returns></returns>
        public virtual float ScaleFontToBondLength(float startWith, double standardBondLength)
        {
            float size = startWith;
            if (size > 0 && Molecule != null)
            {
                Molecule mol = Molecule;
                if (mol.ScaleLabelsToBondLength && mol.BondCount > 0)
                {
                    double meanBondLength;
                    // Molecules that contain a sequence use the median that leaves out
                    // abbreviations.
                    if (mol.HasSequence())
                    {
                        meanBondLength = mol.MedianBondLengthWithoutAbbreviations;
                    }
                    else meanBondLength = mol.MedianBondLength;
                    // This comparison with NaN is always true, because NaN never equals anything.
                    // So a NaN median passes through into factor, and factor < 0.8 || factor > 1.2
                    // is then false, which leaves size unchanged.
                    if (meanBondLength != Double.NaN)
                    {
                        double factor = meanBondLength / standardBondLength;
                        // Labels are scaled only when the median bond length is off by more than
                        // 20%. For example, a median of 30 against a standard of 20 gives factor
                        // 1.5, so a 10pt label becomes 15pt.
                        if (factor < 0.8 || factor > 1.2)
                        {
                            size *= (float)factor;
                        }
                    }
                }
            }
            return size;
        }

        public float DefaultFontSize
        {
            get { return defaultFontSize; }
        }

        [XmlIgnore]
        public bool Bold
        {
            get
            {
                return GetBooleanProperty(BOLD);
            }
        }

        [XmlIgnore]
        public bool Italic
        {
            get
            {
                return GetBooleanProperty(ITALIC);
            }
        }

        [XmlIgnore]
        public bool Underline
        {
            get
            {
                return GetBooleanProperty(UNDERLINE);
            }
        }

        /// <summary>
        /// Get a unique molfile for a test - allows users to consistently identify molecules between sketch file versions.
        /// </summary>
        /// <param name="collectionName"></param>
        /// <returns></returns>
        public string GetMolfileStringWithCollection(string collectionName)
        {
            Molecule mol = (Molecule)this.GetParent(Molecule.OTYPE);
            // Atoms, bonds and Sgroups are written as a single-object V3000 molfile tagged with
            // the collection. Any other object writes the whole parent molecule.
            if (this is Atom || this is Bond || this is Sgroup)
            {
                ArrayList l = new ArrayList(1);
                l.Add(this);
                return MoleculeIO.GenerateV3000MolfileStringWithCollection(mol, l, collectionName, this.TypeName, false, defaultMolPrefs);
            }
            return CALSARIX.Draw.Chemistry.IO.MoleculeIO.GenerateMolfileString(mol, defaultMolPrefs);
        }

        /// <summary>
        /// Get the contracted abbrev Sgroup holding the current ChemObject,
        /// or null if not in a contracted Abbrev Sgroup
        /// </summary>
        /// <returns></returns>
        public Sgroup GetContractedSuperParent()
        {
            Sgroup outer = null;
            ArrayList parents = this.GetParentsOfType(Sgroup.OTYPE);
            if (parents != null)
            {
                // Parents are checked in the order GetParentsOfType returns them. The first
                // contracted SUP that is not nested inside another contracted abbreviation wins.
                for (int i = 0; i < parents.Count; i++)
                {
                    Sgroup sg = (Sgroup)parents[i];
                    if (sg != null && "SUP".Equals(sg.GetStringProperty(Sgroup.TYPE)))
                    {
                        if (!sg.GetBooleanProperty(Sgroup.EXPANDEDFLAG) && !sg.AbbrevNestedInContractedAbbrev())
                        {
                            outer = sg;
                            break;
                        }
                    }
                }
            }
            return outer;
        }

        /// <summary>
        /// Get the abbrev Sgroup holding the current ChemObject,
        /// or null if not in an Abbrev Sgroup
        /// </summary>
        /// <returns></returns>
        public Sgroup GetAbbrevSgroupParent()
        {
            ArrayList parents = this.GetParentsOfType(Sgroup.OTYPE);
            if (parents != null)
            {
                foreach (Sgroup sgroup in parents)
                {
                    // Type.Equals is called on each parent Sgroup, so a parent whose Type is null
                    // throws here.
                    if (sgroup.Type.Equals("SUP"))
                    {
                        return sgroup;
                    }
                }
            }

            return null;
        }

        /// <summary>
        /// Return all parent Sgroups that are of type SUP - can be
        /// handy for handling highlighting of SGroup parent objects.
        /// Returns null if no parent SUP Sgroups.
        /// </summary>
        /// <returns></returns>
        public ArrayList GetAbbrevSgroupParents()
        {
            ArrayList rc = null;
            ArrayList parents = this.GetParentsOfType(Sgroup.OTYPE);
            if (parents != null)
            {
                foreach (Sgroup sgroup in parents)
                {
                    if (sgroup.Type.Equals("SUP"))
                    {
                        if (rc == null) rc = new ArrayList();
                        rc.Add(sgroup);
                    }
                }
            }
            return rc;
        }

        /// <summary>
        /// Return all parent Sgroups that are of type MUL - can be
        /// handy for handling highlighting of SGroup parent objects.
        /// Returns null if no parent MUL Sgroups.
        /// </summary>
        /// <returns></returns>
        public ArrayList GetMultSgroupParents()
        {
            ArrayList rc = null;
            ArrayList parents = this.GetParentsOfType(Sgroup.OTYPE);
            if (parents != null)
            {
                foreach (Sgroup sgroup in parents)
                {
                    if (sgroup.Type.Equals("MUL"))
                    {
                        if (rc == null) rc = new ArrayList();
                        rc.Add(sgroup);
                    }
                }
            }
            return rc;
        }

        /// <summary>
        /// Get the leaving group Sgroup holding the current ChemObject,
        /// or null if not in an Abbrev Sgroup
        /// </summary>
        /// <returns></returns>
        public Sgroup GetLeavingSgroupParent()
        {
            ArrayList parents = this.GetParentsOfType(Sgroup.OTYPE);
            if (parents != null)
            {
                foreach (Sgroup sgroup in parents)
                {
                    if (sgroup.SuperatomClass.Equals("LGRP"))
                    {
                        return sgroup;
                    }
                }
            }

            return null;
        }

        /// <summary>
        /// Get the sequence abbreviation Sgroup holding the current ChemObject,
        /// or null if not in one
        /// </summary>
        /// <returns></returns>
        public Sgroup GetSequenceParent()
        {
            ArrayList parents = this.GetParentsOfType(Sgroup.OTYPE);
            if (parents != null)
            {
                foreach (Sgroup sgroup in parents)
                {
                    if (sgroup.IsSequenceAbbreviation())
                    {
                        return sgroup;
                    }
                }
            }

            return null;
        }

        /// <summary>
        /// Get the collection Sgroup holding the current ChemObject specified by name and subname
        /// or null if not in the collection
        /// </summary>
        /// <returns></returns>
        public Collection GetCollectionParent(string name, string subname)
        {
            ArrayList parents = this.GetParentsOfType(Collection.OTYPE);
            if (parents != null)
            {
                foreach (Collection collection in parents)
                {
                    // Name and subname are matched without regard to case.
                    if (string.Compare(name, collection.Name, true) == 0 &&
                        string.Compare(subname, collection.SubName, true) == 0)
                        return collection;
                }
            }

            return null;
        }

        /// <summary>
        /// Return all parent Sgroups that are of type DAT - can be
        /// handy for handling highlighting of SGroup parent objects.
        /// Returns null if no parent DAT Sgroups.
        /// </summary>
        /// <returns></returns>
        public ArrayList GetDataSgroups()
        {
            ArrayList rc = null;
            ArrayList parents = this.GetParentsOfType(Sgroup.OTYPE);
            if (parents != null)
            {
                foreach (Sgroup sgroup in parents)
                {
                    if (sgroup.Type.Equals("DAT"))
                    {
                        if (rc == null) rc = new ArrayList();
                        rc.Add(sgroup);
                    }
                }
            }
            return rc;
        }

		public const string TERMINAL="Terminal";
		public const string COURIER="Courier";

		private static int[] firstElements = new int[] {6, 1, 7, 8, 16, 15};	

		#region Redefinition to provide postcondition of returning well-defined (not NaN) values
		/// <summary>
		/// Reading a property must not alter the sgroupchanged flag. The flag is saved before the
		/// base getter runs and restored after it, so any side effect the getter has on the flag is
		/// undone and a read never marks the Sgroup state dirty.
		/// </summary>
		public override int GetIntegerProperty(NodeProperty propertyName)
		{
			bool oldFlag = this.sgroupchanged;
			int i = base.GetIntegerProperty(propertyName);
			this.sgroupchanged = oldFlag;
			return i;
		}

		public override bool GetBooleanProperty(NodeProperty propertyName)
		{
			bool oldFlag = this.sgroupchanged;
			bool b = base.GetBooleanProperty(propertyName);
			this.sgroupchanged = oldFlag;
			return b;
		}

		public override double GetDoubleProperty(NodeProperty propertyName)
		{
			bool oldFlag = this.sgroupchanged;
			double x = base.GetDoubleProperty(propertyName);
			this.sgroupchanged = oldFlag;
			return x;
		}

		public override ArrayList GetArrayListProperty(NodeProperty propertyName)
		{
			bool oldFlag = this.sgroupchanged;
			ArrayList l = base.GetArrayListProperty(propertyName);
			this.sgroupchanged = oldFlag;
			return l;
		}
		#endregion
	}

	/// <summary>
	/// TagData is a special kind of ChemObject that doesn't get saved
	/// to the SKC file. It's useful for applications that need to add things
	/// that they define if the TagData entity isn't meant for serialization.
	/// </summary>
	[EditorBrowsable(EditorBrowsableState.Never)]
    public class TagData : ChemObject
	{
		public static NodeProperty OTYPE = NodeProperty.Create("tag data");

        public TagData() : base(OTYPE)
        {
            // TagData is marked as not written to the sketch file, so it exists only in memory.
            this.writeToSketch = false;
        }

		public override object Clone()
		{
			TagData tagData = new TagData();
			tagData.CopyProperties(this);
			return tagData;
		}
	}

	/// <summary>
	/// Encapsulates the chiral point in a sketch file.
	/// </summary>
	[EditorBrowsable(EditorBrowsableState.Never)]
    public class Chiral : ChemObject
	{
		/// <summary>
		/// Chiral's node type
		/// </summary>
		public static NodeProperty OTYPE = NodeProperty.Create("chiral");
	
		public Chiral() : base(OTYPE)
		{
		}

		/// <summary>
		/// Clone some other Chiral
		/// </summary>
		/// <returns></returns>
		public override object Clone()
		{
			Chiral clone = new Chiral();
			clone.CopyProperties(this);
			return clone;
		}

		/// <summary>
		/// Write out a Chiral to a sketch file
		/// </summary>
		/// <param name="w"></param>
		/// <param name="al"></param>
		public override void Write(SkcWriter w, ArrayList al)
		{
			w.WriteObjectProperty(SkcWriter.SkObjectsType.chiral);
			base.Write( w, al );

			Point3d p = this.Xyz;
			// A missing position is written as (0, 0). The point is stored as a degenerate box
			// whose two corners are the same.
			short x = (short)SkcWriter.objx2skx((p != null) ? p.x : 0);
			short y = (short)SkcWriter.objy2sky((p != null) ? p.y : 0);
			w.WritePropertyList(SkcWriter.SkPropertiesType.Obj_coords, 
				new Object[] {x, y, x, y} );

			// Marks the object as written, so the same object is not written again.
			SkcWritten = true;
		}
	}

	/// <summary>
	/// Collection encapsulates a collection object in a sketch file.
	/// </summary>
	[EditorBrowsable(EditorBrowsableState.Never)]
    public class Collection : ChemObject
	{
		/// <summary>
		/// Collection's node type
		/// </summary>
		public static NodeProperty OTYPE = NodeProperty.Create("collection");

		/// <summary>
		/// Helper constant for a master collection defined by our apps - this is a hack!
		/// </summary>
		public const string NAME_MDLDRAW = "XMDLDRAW";
		
		/// <summary>
		/// Helper constant for collection of attributes affecting stero flags, WITHOUT HASHES! DO NOT USE!
		/// </summary>
		public const string SUB_STEREO = "stereo";
		
		/// <summary>
		/// Assume a standard collection is being created. If not, use a variant constructor. 
		/// </summary>
		public Collection() : base(OTYPE)
		{
		}

        public Collection(NodeProperty prop) : base(prop)
        {
        }

		/// <summary>
		/// Assume a standard collection is being created. If not, use a variant constructor. 
		/// </summary>
		public Collection(string name, string subname) : base(OTYPE)
		{
			this.Name = name;
			this.SubName = subname;
		}

		/// <summary>
		/// Clone some other collection
		/// </summary>
		/// <returns></returns>
		public override object Clone()
		{
			Collection clone = new Collection();
			clone.CopyProperties(this);
			return clone;
		}

		/// <summary>
		/// Copy properties from a another node and its children to us. Subclassers
		/// should call the base method before doing their own CopyProperties steps, in case
		/// the user has redefined OverwriteChildren, they don't want to be mucking 
		/// up the other node with our copying!
		/// </summary>
		/// <param name="newObj">Some other collection</param>
		public override void CopyProperties(Node newObj)
		{
			Collection collection = newObj as Collection;
			if (collection == null)
			{
				return;
			}
			// Name and SubName are held in fields rather than node properties, so they are copied
			// here explicitly before the base copy runs.
			this.Name = collection.Name;
			this.SubName = collection.SubName;
			base.CopyProperties(newObj);
		}
		
		private string _name;
		
		private string _subname;
		
		/// <summary>
		/// Get the name of this collection
		/// </summary>
		public virtual string Name
		{
			get
			{
				return this._name;
			}
			set
			{
				_name = value;
			}
		}
		
		/// <summary>
		/// Get the subname of this collection.
		/// </summary>
		public virtual string SubName
		{
			get
			{
				return this._subname;
			}
			set
			{
				_subname = value;
			}
		}
	}

	/// <summary>
	/// Helper class to do minor tweaks to our chemistry objects. We want to also
	/// support constructors that don't care about enforcing chemical valences,
	/// etc. Edit shouldn't be used for ANY serious purpose yet
	/// </summary>
	[EditorBrowsable(EditorBrowsableState.Never)]
    public class Edit : ChemObject
	{ 
		/// <summary>
		/// For rounding to a hexagonal grid snap tolerance
		/// </summary>
		static double sixtyDegrees = DrawUtil.DegreesToRadians (60);
		
		/// <summary>
		/// Helper
		/// </summary>
		static double sin60 = Math.Sin (sixtyDegrees);
		
		/// <summary>
		/// Helper
		/// </summary>
		static double hexagonWidth = 2 * sin60;

		public Edit() : base(NodeProperty.Create("blah"))
		{
			InitBlock();
		}
		
		/// <summary>
		/// Initialization
		/// </summary>
		void InitBlock()
		{
			// Recomputes the same values as the static initializers. hexagonWidth is not
			// recomputed here.
			sixtyDegrees = DrawUtil.DegreesToRadians (60);
			sin60 = Math.Sin (sixtyDegrees);
		}
		
		/// <summary>
		/// Useful if a structure is imported from you-know-where, and you don't want
		/// any floating point wierdness. 
		/// </summary>
		/// <param name="mol">The molecule to adjust to a hexagonal grid</param>
		public static void Regularize (Molecule mol)
		{
			// A bond length of zero would make the 1/modeBondLength scaling divide by zero, so 1.0
			// is used in its place.
			double mbl = mol.ModeBondLength;
			if (mbl == 0.0d)
				mbl = 1.0d;
			ArrayList atoms = mol.GetChildrenOfType(Atom.OTYPE);
			if (atoms != null && atoms.Count > 0)
			{
				// The first atom is the grid origin and stays where it is. Only atoms from index 1
				// onward are snapped. Each one uses a tolerance of 0.15 bond lengths.
				int nAtoms = atoms.Count;
				Atom firstOne = (Atom) atoms[0];
				for (int i = 1; i < nAtoms; i++)
				{
					CoerceToHexagonalGrid ((Atom) atoms[i], firstOne.Xyz,
						mbl, 0.15d);
				}
			}
		}
		
		/// <summary>
		/// Move the given atom so that its position lies along the hexagonal grid that is overlayed on top of it.
		/// </summary>
		/// <param name="a"></param>
		/// <param name="origin">A fixed reference point upon which the entire grid's center lies</param>
		/// <param name="modeBondLength">The pick a bond length that is 'representative'</param>
		/// <param name="snapTolerance">The amount by which an atom must be off to be snapped into place. In multiples of modeBondLength.</param>
		public static void CoerceToHexagonalGrid (Atom a, Point3d origin, double modeBondLength,
			double snapTolerance)
		{
			// The vector from the origin is scaled into units of the bond length. With a bond
			// length of 1.5 and an offset of (3, 0), the scaled offset is (2, 0).
			Point3d originVector = Point3d.Vector (origin, a.Xyz);
			originVector.Scale (1/modeBondLength);
			if (AtomLiesOnVerticalGrid(a, DrawUtil.DegreesToRadians(10.0)))
			{
				// On a vertical grid, columns are hexagonWidth apart, which is 2*sin60 or about
				// 1.732 bond lengths, while rows are one bond length apart. Both are snapped to
				// the nearest half step. For example, xMul 1.04 gives xDet 1.0 and a distance of
				// 0.04.
				double xMul = originVector.x/hexagonWidth;
				double xDet = 0.5d * Math.Round (2 * xMul);
				double yMul = originVector.y;
				double yDet = 0.5d * Math.Round (2 * yMul);
				// The atom moves only when both axes are already within snapTolerance of a grid
				// point. Otherwise its position is left exactly as it was.
				if ( Math.Abs (yMul - yDet) < snapTolerance &&
					Math.Abs (xMul - xDet) < snapTolerance)
				{
					a.Xyz.x = origin.x + modeBondLength * hexagonWidth * xDet;
					a.Xyz.y = origin.y + modeBondLength * yDet;
				}
			}
			else
			{
				// On a horizontal grid the axes are swapped: x steps by one bond length and y
				// steps by hexagonWidth.
				double xMul = originVector.x;
				double xDet = 0.5d * Math.Round (2 * xMul);
				double yMul = originVector.y/hexagonWidth;
				double yDet = 0.5d * Math.Round (2 * yMul);
				if ( Math.Abs (yMul - yDet) < snapTolerance &&
					Math.Abs (xMul - xDet) < snapTolerance)
				{
					a.Xyz.x = origin.x + modeBondLength * xDet;
					a.Xyz.y = origin.y + modeBondLength * hexagonWidth * yDet;
				}				
			}
		}
		
		/// <summary>
		/// Answer whether this atom is 'nearly' aligned to a vertical grid containing
		/// snapTolerance  
		/// </summary>
		/// <param name="atom">The atom to test</param>
		/// <param name="angleTolerance">Angle which all valence bonds to this atom have to be within to be 'on' a grid</param>
		/// <returns>Is this atom aligned with vertical hex grid?</returns>
		public static bool AtomLiesOnVerticalGrid (Atom atom, double angleTolerance)
		{
			// The method returns true as soon as one bond is aligned. An atom with no bonds always
			// returns false, so it is snapped with the horizontal layout.
			int nBonds = atom.BondCount;
			for (int i = 0; i < nBonds; i++)
			{
				Atom neighborAtom = atom.GetBond(i).GetOtherAtom(atom);
				if (neighborAtom != null)
				{
					Point3d vectorAtom = Point3d.UnitVector (atom.Xyz, neighborAtom.Xyz);
					// The bond direction is folded into the range [0, 60°) by the modulo. It
					// counts as aligned when it is close to 0 or close to 60°. Atan2 takes (x, y)
					// here, so the angle is measured from the y axis.
					double thetaAtom = Math.Abs (Math.Atan2(vectorAtom.x,vectorAtom.y) % sixtyDegrees);
					if (thetaAtom < angleTolerance || Math.Abs (thetaAtom - sixtyDegrees) < angleTolerance)
						return true;
				}				
			}
			return false;
		}
		
		
		/// <summary>
		/// Assume Bond b is located in a ring (locally assume the ring in in a planar surface)
		/// and draw a vector towards the center
		/// </summary>
		/// <param name="bond">A bond</param>
		/// <returns>A Vector, or null if no rings handle this atom</returns>
		public static Point3d GenerateRingCenterDirection (Bond bond)
		{
			ArrayList ringContainers = bond.GetParentsOfType(Ring.OTYPE);
			Point3d bondMidPoint = bond.MidPoint ();
			// A direction is returned only when the bond belongs to exactly one ring. A bond
			// shared by fused rings has no single center, so the method returns null.
			if (ringContainers != null && ringContainers.Count == 1)
			{
				// The vector runs from the ring center toward the bond midpoint, that is, it
				// points away from the center.
				return Point3d.Vector (((Ring) ringContainers[0]).RingCenter(), bondMidPoint);
			}
			return null;
		}
		
		/// <summary>
		/// Add an atom to this structure
		/// </summary>
		/// <param name="molecule">The molecule to add an atom to</param>
		/// <param name="frag">The fragment to add the atom too, if any</param>
		/// <returns>The atom</returns>
		public static Atom AddAtom (Molecule molecule, Fragment frag)
		{
			Atom a = new Atom (molecule.PTableHolder);
			Fragment fragTo = null;
			// With no fragment given, a new empty fragment is created and added to the molecule,
			// so each call without a fragment starts a separate fragment.
			if (frag == null)
			{
				fragTo = new Fragment ();
				molecule.AddChild (fragTo);
			}
			else 
			{
				fragTo = frag;
			}
			
			// The atom is added to both the molecule and the fragment, so both of them list it as
			// a child.
			molecule.AddChild (a);
			fragTo.AddChild (a);
			
			return a;
		}
		
		/// <summary>
		/// Add an atom at a location
		/// </summary>
		/// <param name="molecule">The molecule to add the atom too</param>
		/// <param name="frag">The fragment, if any</param>
		/// <param name="coordinates">The x-y-z coordinates</param>
		/// <returns>The new atom</returns>
		public static Atom AddAtom (Molecule molecule, Fragment frag, Point3d coordinates)
		{
			Atom a = AddAtom (molecule, frag);
			// The coordinates are assigned after the atom is already parented.
			a.Xyz = coordinates;
			return a;
		}
		
		/// <summary>
		/// Add a bond without recalculating structure
		/// </summary>
		/// <param name="molecule">The structure the bond will ->be part of</param>
		/// <param name="a">The bond's first atom</param>
		/// <param name="b">The bond's second atom</param>
		/// <returns>The bond</returns>
		public static Bond AddBond (Molecule molecule, Atom a, Atom b)
		{
			// The bond is single and has no stereo.
			return molecule.AddBond(a, b, Bond.BondTypeEnum.SINGLE, Bond.StereoBondTypeEnum.Empty);
		}
		

		
		/// <summary>
		/// Add a bond without recalculating structure
		/// </summary>
		/// <param name="molecule">The molecule to add the bond to</param>
		/// <param name="a">The first atom</param>
		/// <param name="b">The second bond</param>
		/// <param name="order">Order, see Chemistry/Constants.cs for options</param>
		/// <returns>The bond</returns>
		public static Bond AddBond (Molecule molecule, Atom a, Atom b, 
			Bond.BondTypeEnum order)
		{
			return molecule.AddBond (a, b, order, Bond.StereoBondTypeEnum.Empty);
		}
		
		/// <summary>
		/// Add a bond without recalculating structure
		/// </summary>
		/// <param name="molecule">The molecule to add the bond to</param>
		/// <param name="a">The first atom</param>
		/// <param name="b">The second bond</param>
		/// <param name="order">Order, see Chemistry/Constants.cs for options</param>
		/// <returns>The bond</returns>
		public static Bond AddBond (Molecule molecule, Atom a, Atom b, 
			Bond.BondTypeEnum order, Bond.StereoBondTypeEnum stereo)
		{
			return molecule.AddBond (a, b, order, stereo);
		}
	}
}
