/*
 * Loads chemistry abbreviation templates from XML and indexes them for lookup. Abbreviation turns
 * one XML element's attributes into names, flags and a formula weight, resolves its molfile path,
 * and reads the referenced molecule lazily on first access. AbbreviationToolbarContents builds a
 * list of Abbreviations from a toolbar element, or from an already filled AbbreviationList through
 * initializeFromURL, and registers each new one with a StandardAbbreviationLoader. It keeps three
 * hashtables keyed by display name, one-letter name and pseudo-atom name. Lookups by one-letter or
 * pseudo-atom name go through the display-name table, so one of the initialize methods must build
 * these maps before any Get call can return a result.
 */
using System;
using System.IO;
using System.ComponentModel;
using System.Collections;
using System.Xml;
using System.Drawing.Printing;
using System.Drawing.Drawing2D;
using System.Xml.Serialization;
using System.Globalization;

using CALSARIX.Draw.Chemistry;
using CALSARIX.Draw.Chemistry.IO;
using CALSARIX.Draw.Utils;

namespace CALSARIX.Draw.Utils.Abbreviations
{
	//================================================================================
	// a single abbreviation
	// 
	// MolType, which category this abbreviation belongs to, such as sequence,nucleoside,nucleotide for NA drawing; 
	//      peptides, amino acids, fatty acids and monomers for bio drawing et al.
	// DisplayName, what will be displayed, such as Gly(fatty acid), Me(amino acids), Hex(monomers)
	// PseudoAtomName, what will be internally represent in molecules by pseudo atom, such as Gly(fatty acid), Me(Amino acids), C6(monomers)
	// FullName, the full name for the abbreviation
	// Comment, any comments for this abbreviation
	// ClassName, which category a display name belongs to
	// IsQueryOnly, whether or not it is a query only template
	// IsDForm, the same display name can have a D version, such as Gly() and D-Gly()
	// FormulaWeight, the formula weight of the abbreviation; it's negative infinity if it's missing or can't be read
	// MolFile, the molfile for the abbreviation, if the molfile's filepart is relative path,
	//      then it's always relative to the "MDLDRAW\" subdirectory in your APPDATA
	//================================================================================
    [Serializable,EditorBrowsable(EditorBrowsableState.Never)]
	public class Abbreviation : ICloneable
	{
        /// <summary>
        /// XML attribute names read by initializeFromXmlElement; they are public static and not
        /// readonly, so changing one at runtime changes what every later parse looks for.
        /// </summary>
        public static string DISPLAYNAME = "displayName";
        public static string STARATOMNAME = "starAtomName";
        public static string PSEUDOATOMNAME = "pseudoatomName";
        public static string ONELETTERDISPLAYNAME = "oneLetterDisplayName";
        public static string FULLNAME = "fullName";
        public static string COMMENT = "comment";
        public static string ISQUERYONLY = "isQueryOnly";
        public static string FORMULAWEIGHT = "formulaWeight";
        public static string MOLFILE = "molfile";
        public static string ISDFORM = "isDForm";
        public static string CLASSNAME = "class";
				
		/// <summary>
		/// Set from the caller rather than from the element; it is also the fallback for _className
		/// when the element has no class attribute.
		/// </summary>
		protected String _molType;
        protected String _displayName;
        protected String _starAtomName;
        protected String _pseudoAtomName;
		protected String _fullName;
		protected String _oneLetterDisplayName;
		protected String _comment;
        protected String _molFile;
        /// <summary>
        /// Only set and read through OriginalMolfile; initializeFromXmlElement leaves it untouched.
        /// </summary>
        protected String _originalMolFile;
		protected bool _isQueryOnly;
		/// <summary>
		/// Cache for the molecule read from _molFile; the MolFileContent getter fills it on demand
		/// and UpdateMolfileContent clears it.
		/// </summary>
		protected Molecule _molFileContent;
        /// <summary>
        /// Set to "No DisplayName" when parsing finds no display name; initializeFromXmlElement
        /// returns false whenever this is non-null.
        /// </summary>
        protected string _errorMessage;
        protected bool _isDForm = false;
        protected string _className = null;

		/// <summary>
		/// Negative infinity marks a missing or unreadable weight, so callers must test for it
		/// before using the value in arithmetic.
		/// </summary>
		protected double _formulaWeight = Double.NegativeInfinity;
        /// <summary>
        /// Static and shared by every Abbreviation: each parse of an element without a display name
        /// appends that instance here, and nothing in this class removes entries, so the list grows
        /// across all loads in the process.
        /// </summary>
        protected static ArrayList _noDisplayNameAbbreviations = new ArrayList();
        protected string _natreClassName = string.Empty;
        protected string _natreDisplayName = string.Empty;
        private string _natreplaceName = string.Empty;
        protected string _templateDate = string.Empty;

        /// <summary>
        /// Per-instance reader used only by the MolFileContent getter; MemberwiseClone copies share
        /// it.
        /// </summary>
        MoleculeIO mio = new MoleculeIO();

        /// <summary>
        /// Parses at construction and discards the success flag, so callers check ErrorMessage or
        /// DisplayName afterwards.
        /// </summary>
        public Abbreviation(string molType, XmlElement theElement)
		{
			initializeFromXmlElement(molType, theElement);
		}
        /// <summary>
        /// XmlSerializer needs a parameterless constructor to read AbbreviationList items; fields
        /// stay at their defaults, with FormulaWeight at negative infinity.
        /// </summary>
        public Abbreviation()
        {
        }

        /// <summary>
        /// Copies attributes from theElement into the fields, normalizes the two flags, parses the
        /// weight and resolves the molfile path, then returns true unless _errorMessage is set. A
        /// null element changes nothing. XmlElement.GetAttribute returns an empty string, not null,
        /// for a missing attribute, so the emptiness tests below are the ones that decide.
        /// </summary>
        public bool initializeFromXmlElement(string molType, XmlElement theElement)
		{ 
			if (theElement != null)
			{ 
				_molType = molType;
				_displayName = theElement.GetAttribute(DISPLAYNAME);
                _starAtomName = theElement.GetAttribute(STARATOMNAME);
                _pseudoAtomName = theElement.GetAttribute(PSEUDOATOMNAME);
                _oneLetterDisplayName = theElement.GetAttribute(ONELETTERDISPLAYNAME);
                _fullName = theElement.GetAttribute(FULLNAME);
                _comment = theElement.GetAttribute(COMMENT);
                _className = theElement.GetAttribute(CLASSNAME);
                // Example: an element without a class attribute parsed with molType "Peptides"
                // gets ClassName "Peptides".
                if (String.IsNullOrEmpty(_className))
                    _className = _molType;

				// Flag rule used for both IsQueryOnly and IsDForm: after trimming, "1" or a
				// case-insensitive "yes" or "true" gives true; anything else, including "0", "no"
				// or a missing attribute, gives false. Example: " Yes " trims to "Yes" and
				// matches.
				_isQueryOnly = false;
                String _isQueryOnlyString = theElement.GetAttribute(ISQUERYONLY);
                if(_isQueryOnlyString != null && _isQueryOnlyString.Trim().Length>0)
                {
                    _isQueryOnlyString = _isQueryOnlyString.Trim();
                    if(_isQueryOnlyString.Equals("1") ||
                        String.Compare(_isQueryOnlyString, "yes", true) == 0 ||
                        String.Compare(_isQueryOnlyString, "true", true) == 0 )
                    {
                        _isQueryOnly = true;
                    }
                }

                // Reset before reading the attribute so a reused instance does not keep a D-form
                // flag from an earlier element.
                _isDForm = false;
                String _isDFormString = theElement.GetAttribute(ISDFORM);
                if (_isDFormString != null && _isDFormString.Trim().Length > 0)
                {
                    _isDFormString = _isDFormString.Trim();
                    if (_isDFormString.Equals("1") ||
                        String.Compare(_isDFormString, "yes", true) == 0 ||
                        String.Compare(_isDFormString, "true", true) == 0)
                    {
                        _isDForm = true;
                    }
                }

				// Invariant culture makes the period the decimal separator whatever the user's
				// locale, so "12.5" reads as 12.5 everywhere; text such as "abc" throws, and the
				// catch puts negative infinity back.
				_formulaWeight = Double.NegativeInfinity;
				String formulaWeightString = theElement.GetAttribute(FORMULAWEIGHT);
				if (formulaWeightString != null && formulaWeightString.Trim().Length > 0)
				{
					try
					{
						_formulaWeight = Convert.ToDouble(formulaWeightString,
							CultureInfo.InvariantCulture);						
					}
					catch(Exception e)
					{
						_errorMessage = e.Message;
						_errorMessage = null;

						_formulaWeight = Double.NegativeInfinity;
					}
				}

				// GetElementsByTagName searches all descendants, not only direct children, and
				// only the first molfile element found is used.
				if (theElement.HasChildNodes)
				{
					XmlNodeList nodes = theElement.GetElementsByTagName(MOLFILE);
					if (nodes != null && nodes.Count > 0)
					{
						XmlElement e = (XmlElement)nodes[0];
						if (e != null)
						{
						    // The path text first goes through DrawUtil.ReplaceMDLDRAW. If that
						    // gives a non-empty path with no file behind it, the placeholder
						    // prefix is prepended and the text resolved again. The second path
						    // replaces the first only when its file exists, otherwise the first is
						    // kept. The file itself is not read here.
						    _molFile = DrawUtil.ReplaceMDLDRAW(e.InnerText);
                            if (_molFile != null && _molFile.Length > 0 && !File.Exists(_molFile))
                            {
                                String tmp = DrawUtil.ReplaceMDLDRAW("%MDLDRAW%" + _molFile);
                                if (File.Exists(tmp))
                                {
                                    _molFile = tmp;
                                }
                            }
						}
					}
				}

                // An empty display name records the error and registers the instance in the static
                // list, leaving the one-letter name as parsed. Otherwise a missing one-letter name
                // defaults to the display name, so "Gly" with no one-letter attribute also answers
                // to "Gly" in one-letter lookups.
                if(_displayName == null || _displayName.Length == 0)
				{
					_errorMessage = "No DisplayName";
                    _noDisplayNameAbbreviations.Add(this);
                }
                else if (_oneLetterDisplayName == null || _oneLetterDisplayName.Length == 0)
                {
                    _oneLetterDisplayName = _displayName;
                }
			}
        	return (_errorMessage == null);
		}

        /// <summary>
        /// Returns the shared static list itself, not a copy, so a caller that adds or removes
        /// entries changes it for all instances.
        /// </summary>
        public static ArrayList GetNoDisplayNameAbbreviations
        {
            get { return _noDisplayNameAbbreviations; }
        }

        public String MolType
	    {
		    get { return _molType; }
		    set { _molType = value; }
	    }
	    public String DisplayName
	    {
		    get { return _displayName; }
		    set { _displayName = value; }
	    }
	    public String StarAtomName
	    {
		    get { return _starAtomName; }
		    set { _starAtomName = value; }
	    }
        public String PseudoAtomName
	    {
		    get { return _pseudoAtomName; }
		    set { _pseudoAtomName = value; }
	    }

        /// <summary>
        /// When true, OneLetterDisplayName returns the display name instead;
        /// GetOneLetterDisplayName still returns the stored value.
        /// </summary>
        public bool ForceThreeLetterDisplay { get; set; }

        /// <summary>
        /// Raw stored one-letter name, unaffected by ForceThreeLetterDisplay; RemoveAbbreviation
        /// uses this, while the indexing methods use the property.
        /// </summary>
        public String GetOneLetterDisplayName()
        {
            return _oneLetterDisplayName;
        }

        public String OneLetterDisplayName
	    {
            // The one-letter hash keys are built from this getter, so setting
            // ForceThreeLetterDisplay before an abbreviation is indexed makes its one-letter key
            // equal to its display name.
            get { return ForceThreeLetterDisplay ? _displayName : _oneLetterDisplayName ; }
            set { _oneLetterDisplayName = value; }
	    }

	    public String FullName
	    {
		    get { return _fullName; }
		    set { _fullName = value; }
	    }
	    public String Comment
	    {
		    get { return _comment; }
		    set { _comment = value; }
	    }
        public String ClassName
        {
            get { return _className; }
            set { _className = value; }
        }
	    public bool IsQueryOnly
	    {
		    get { return _isQueryOnly; }
		    set { _isQueryOnly = value; }
	    }
        /// <summary>
        /// Read-only; only parsing of the isDForm attribute assigns it.
        /// </summary>
        public bool IsDForm
        {
            get { return _isDForm; }
        }
		/// <summary>
		/// No setter; only initializeFromXmlElement assigns the weight.
		/// </summary>
		public double FormulaWeight
		{
			get { return _formulaWeight; }
		}
	    public String MolFile
	    {
		    get { return _molFile; }
		    set { _molFile = value; }
	    }
        public String OriginalMolfile
        {
            get { return _originalMolFile; }
            set { _originalMolFile = value; }
        }
        /// <summary>
        /// Reading this triggers the lazy molfile load, so it can touch the disk; it is false when
        /// MolFile is null or the reader yields null.
        /// </summary>
        public bool MolFileContentRead
        {
            get { return MolFileContent != null; }
        }

        /// <summary>
        /// Excluded from XML serialization; the molecule is rebuilt from MolFile when asked for.
        /// </summary>
        [XmlIgnore]
	    public Molecule MolFileContent
	    {
		    get 
		    {
			    // Reads once and caches the result; a null result is not cached, so every later
			    // access tries the read again. Assigning null forces the next access to reread the
			    // file.
			    if (_molFileContent == null && _molFile != null)
			    {
                    _molFileContent = mio.ReadMolecule(_molFile);
			    }
			    return _molFileContent;
		    }
		    set { _molFileContent = value; }
	    }

        /// <summary>
        /// True only when the molfile's directory path contains the fixed folder text; a null
        /// MolFile gives a null directory and so false.
        /// </summary>
        public bool HasCustomizedStructure
        {
             get {
                string _dir = Path.GetDirectoryName(MolFile);
                return _dir != null && _dir.Contains("Custom Sequence Templates");
            }
        }

        /// <summary>
        /// Writes mol to _molFile as molfile text. It clears the cached molecule first, so the next
        /// MolFileContent access rereads the file just written instead of returning mol itself.
        /// Nothing is written when _molFile is null. Any failure in directory creation, file access
        /// or text generation is printed to the console and swallowed, so the caller gets no error
        /// and the cache stays cleared.
        /// </summary>
        public void UpdateMolfileContent(Molecule mol)
        {
            MolFileContent = null;
            if (_molFile != null)
            {
                // save to file
                try
                {
                    // create the directory if necessary
                    string dirName = Path.GetDirectoryName(_molFile);
                    if (!Directory.Exists(dirName))
                    {
                        Directory.CreateDirectory(dirName);
                    }
                    // FileMode.Create overwrites an existing file or makes a new one;
                    // FileShare.None blocks other opens while writing.
                    FileStream output = new FileStream(_molFile, FileMode.Create, FileAccess.ReadWrite, FileShare.None);
                    using (StreamWriter outputWriter = new StreamWriter(output, DrawUtil.Encoding))
                    {
                        // generate the file contents from molecule
                        string fileContent = MoleculeIO.GenerateMolfileString(mol);

                        // write the contents
                        outputWriter.Write(fileContent);
                    }
                    output.Close();
                }
                catch (Exception e)
                {
                    Console.WriteLine(e.Message);
                    Console.WriteLine(e.StackTrace);
                }
            }
        }

        public string ErrorMessage
        {
            get { return _errorMessage; }
        }
        
        /// <summary>
        /// These three values are XmlIgnore and start as empty strings; only their setters change
        /// them.
        /// </summary>
        [XmlIgnore]
        public string NatreClassName
        {
            get { return _natreClassName; }
            set { _natreClassName = value; }
        }
        [XmlIgnore]
        public string NatreDisplayName
        {
            get { return _natreDisplayName; }
            set { _natreDisplayName = value; }
        }
        [XmlIgnore]
        public string NatreplaceName
        {
            get { return _natreplaceName; }
            set { _natreplaceName = value; }
        }

        public string TemplateDate
        {
            get { return _templateDate; }
            set { _templateDate = value; }
        }

		#region ICloneable Members
		/// <summary>
		/// Shallow copy: the clone shares the cached Molecule, the MoleculeIO reader and all
		/// strings, so editing the shared Molecule affects both.
		/// </summary>
		public object Clone()
		{ 
			return MemberwiseClone();
		}
		#endregion
	}
	//================================================================================


    [Serializable,EditorBrowsable(EditorBrowsableState.Never)]
	public class AbbreviationToolbarContents : ICloneable
	{
        /// <summary>
        /// Attribute names read from a toolbar element, plus the tag name of its abbreviation
        /// children.
        /// </summary>
        public static string TOOLBARTYPE_NAME = "name";
        public static string TOOLBARTYPE_CLASS = "class";
        public static string TOOLBARTYPE_EDITABLE = "editable";
        public static string ABBREVIATION = "abbreviation";
        
        protected String _name;
        protected String _class;
        // this is flag for custom templates, who can't be deleted or edited
        protected bool _editable = true;
  
        public String Name
        {
            get { return _name; }
            set { _name = value; }
        }
        public String Class
        {
            get { return _class; }
            set { _class = value; }
        }

        /// <summary>
        /// Defaults to true; initializeFromXmlElement only ever sets it to false, when the editable
        /// attribute is present and DrawUtil.StringToBoolean returns false for it.
        /// </summary>
        public bool Editable
        {
            get { return _editable; }
            set { _editable = value; }
        }

        /// <summary>
        /// The XmlElement attribute lets XmlSerializer read and write the list items as
        /// Abbreviation elements; the lookup tables are not filled by that, so they stay empty
        /// until initializeFromURL rebuilds them.
        /// </summary>
        [XmlElement(typeof(Abbreviation))]
        public ArrayList AbbreviationList = new ArrayList();

        /// <summary>
        /// A value is one Abbreviation, or an ArrayList of them once a second abbreviation with the
        /// same display name is added. Example: adding "Ala" stores the Abbreviation; adding
        /// another "Ala" replaces it with a list of both; a third is appended to that list. Readers
        /// must test for ArrayList before casting.
        /// </summary>
        protected Hashtable _displayNameHash = new Hashtable();
        /// <summary>
        /// Maps a one-letter name to a display-name string, or to an ArrayList of display-name
        /// strings when several share it; getting the abbreviations takes a second lookup in
        /// _displayNameHash.
        /// </summary>
        protected Hashtable _oneLetterHash = new Hashtable();
        /// <summary>
        /// Maps a pseudo-atom name to the display name of the first abbreviation that used it;
        /// later ones with the same pseudo-atom name are not recorded.
        /// </summary>
        protected Hashtable _pseudoAtomHash = new Hashtable();

        /// <summary>
        /// Registry checked for duplicates and told about each accepted abbreviation;
        /// initializeFromXmlElement stores nothing when it is null, and the other add paths call it
        /// directly.
        /// </summary>
        internal StandardAbbreviationLoader _abbrevLoader = null;

        public AbbreviationToolbarContents(XmlElement theElement, StandardAbbreviationLoader loader)
		{ 
            // The loader is set before parsing because initializeFromXmlElement consults it for
            // every child.
            _abbrevLoader = loader;
			initializeFromXmlElement(theElement);
		}

        /// <summary>
        /// quietOnDuplicate suppresses the modal dialog shown for each duplicate; duplicates are
        /// skipped either way.
        /// </summary>
        public AbbreviationToolbarContents(XmlElement theElement, StandardAbbreviationLoader loader, bool quietOnDuplicate)
        {
            _abbrevLoader = loader;
            initializeFromXmlElement(theElement, quietOnDuplicate);
        }

        /// <summary>
        /// Parameterless constructor for XmlSerializer; _abbrevLoader stays null and the tables
        /// stay empty until initializeFromURL is called.
        /// </summary>
        public AbbreviationToolbarContents()
		{
		}

        internal bool initializeFromXmlElement(XmlElement theElement)
        {
            return initializeFromXmlElement(theElement, false);
        }

		
		/// <summary>
		/// Clears Name, Class and the three lookup tables, then rebuilds them from theElement.
		/// AbbreviationList itself is not cleared, so entries already in it stay and count toward
		/// the result. Returns true only when the element is non-null and AbbreviationList ends up
		/// non-empty.
		/// </summary>
		internal bool initializeFromXmlElement(XmlElement theElement, bool quietOnDuplicate)
		{ 
			Name = null;
			Class = null;

			_displayNameHash.Clear();
			_oneLetterHash.Clear();
			_pseudoAtomHash.Clear();

            if (theElement != null)
            {
				Name = theElement.GetAttribute(TOOLBARTYPE_NAME);
                Class = theElement.GetAttribute(TOOLBARTYPE_CLASS);
                String editableString = theElement.GetAttribute(TOOLBARTYPE_EDITABLE);
                if (editableString != null && editableString.Length > 0)
                {
                    if (!DrawUtil.StringToBoolean(editableString))
                    {
                        Editable = false;
                    }
                }

				if (Name != null)
				{
					XmlNodeList abbreviationElementList = theElement.GetElementsByTagName(ABBREVIATION);
					if (abbreviationElementList != null)
					{
                        // Each child's molType is its own class attribute, else the toolbar's
                        // class, else the toolbar's name. Example: toolbar name "Peptides" with no
                        // class and a child with no class gives molType "Peptides".
                        foreach (XmlElement abbreviationElement in abbreviationElementList)
                        {
                            String abbrevClass = abbreviationElement.GetAttribute(TOOLBARTYPE_CLASS);
                            if (abbrevClass == null || abbrevClass.Length <=0)
                            {
                                abbrevClass = Class != null && Class.Length > 0 ? Class : Name;
                            }
                            Abbreviation anAbbreviation = new Abbreviation(abbrevClass, abbreviationElement);
						    if (anAbbreviation != null && anAbbreviation.DisplayName != null)
						    {
                                // Without a loader the child is parsed but neither registered nor
                                // stored.
                                if (_abbrevLoader != null)
                                {
                                    // A child the loader already knows under this toolbar's name
                                    // and class is dropped; quietOnDuplicate only decides whether
                                    // the dialog appears.
                                    if (_abbrevLoader.IsAbbreviationDefined(anAbbreviation, Name, Class))
                                    {
                                        if (!quietOnDuplicate)
                                        {
                                            DuplicateAbbreviationForm newForm = new DuplicateAbbreviationForm();
                                            if (newForm != null)
                                            {
                                                newForm.DuplicateName = abbrevClass + "/" + anAbbreviation.DisplayName;
                                                newForm.ShowDialog();
                                            }
                                        }
                                    }
                                    else
                                    {
                                        // Accepted children are registered with the loader before
                                        // being appended to the list and indexed in the lookup
                                        // tables.
                                        _abbrevLoader.AddAbbreviationToStandardAbbreviaitonContent(anAbbreviation, Name, Class);
                                        AbbreviationList.Add(anAbbreviation);
                                        if (_displayNameHash.ContainsKey(anAbbreviation.DisplayName))
                                        {
                                            if (_displayNameHash[anAbbreviation.DisplayName] is ArrayList)
                                            {
                                                (_displayNameHash[anAbbreviation.DisplayName] as ArrayList).Add(anAbbreviation);
                                            }
                                            else
                                            {
                                                ArrayList abbrevsWithName = new ArrayList();
                                                abbrevsWithName.Add((Abbreviation)_displayNameHash[anAbbreviation.DisplayName]);
                                                abbrevsWithName.Add(anAbbreviation);
                                                _displayNameHash[anAbbreviation.DisplayName] = abbrevsWithName;
                                            }
                                        }
                                        else
                                        {
                                            _displayNameHash.Add(anAbbreviation.DisplayName, anAbbreviation);
                                        }

                                        // Keyed by the OneLetterDisplayName property, which
                                        // honours ForceThreeLetterDisplay.
                                        if (anAbbreviation.OneLetterDisplayName != null
                                            && anAbbreviation.OneLetterDisplayName.Length > 0)
                                        {
                                            if (_oneLetterHash.ContainsKey(anAbbreviation.OneLetterDisplayName))
                                            {
                                                if (_oneLetterHash[anAbbreviation.OneLetterDisplayName] is ArrayList)
                                                {
                                                    (_oneLetterHash[anAbbreviation.OneLetterDisplayName] as ArrayList).Add(anAbbreviation.DisplayName);
                                                }
                                                else
                                                {
                                                    ArrayList namesWithLetter = new ArrayList();
                                                    namesWithLetter.Add((string)_oneLetterHash[anAbbreviation.OneLetterDisplayName]);
                                                    namesWithLetter.Add(anAbbreviation.DisplayName);
                                                    _oneLetterHash[anAbbreviation.OneLetterDisplayName] = namesWithLetter;
                                                }
                                            }
                                            else
                                            {
                                                _oneLetterHash.Add(anAbbreviation.OneLetterDisplayName, anAbbreviation.DisplayName);
                                            }
                                        }

                                        // The first pseudo-atom name wins; the ContainsKey test
                                        // keeps Hashtable.Add from throwing on a repeat.
                                        if (anAbbreviation.PseudoAtomName != null
                                            && anAbbreviation.PseudoAtomName.Length > 0
                                            && !_pseudoAtomHash.ContainsKey(anAbbreviation.PseudoAtomName))
                                        {
                                            _pseudoAtomHash.Add(anAbbreviation.PseudoAtomName, anAbbreviation.DisplayName);
                                        }
                                    }
                                }
						    }
                        }
					}

                    if (AbbreviationList.Count > 0)
                    {
                        return true;
                    }
				}
			}

			return false;
		}

        /// <summary>
        /// Rebuilds the lookup tables from an AbbreviationList that is already filled, registers
        /// each entry the loader does not yet know, and rewrites molfile paths. Unlike
        /// initializeFromXmlElement it keeps every entry, including those the loader already knows,
        /// and it does not clear the tables first. loader must be non-null when the list has
        /// entries. Returns true when at least one display name was indexed.
        /// </summary>
        public bool initializeFromURL(StandardAbbreviationLoader loader)
        {
            _abbrevLoader = loader;

            if (AbbreviationList != null)
            {
                foreach (Abbreviation anAbbreviation in AbbreviationList)
                {
                    if (_displayNameHash.ContainsKey(anAbbreviation.DisplayName))
                    {
                        if (_displayNameHash[anAbbreviation.DisplayName] is ArrayList)
                        {
                            (_displayNameHash[anAbbreviation.DisplayName] as ArrayList).Add(anAbbreviation);
                        }
                        else
                        {
                            ArrayList abbrevsWithName = new ArrayList();
                            abbrevsWithName.Add((Abbreviation)_displayNameHash[anAbbreviation.DisplayName]);
                            abbrevsWithName.Add(anAbbreviation);
                            _displayNameHash[anAbbreviation.DisplayName] = abbrevsWithName;
                        }
                    }
                    else
                    {
                        _displayNameHash.Add(anAbbreviation.DisplayName, anAbbreviation);
                    }

                    if (anAbbreviation.OneLetterDisplayName != null
                        && anAbbreviation.OneLetterDisplayName.Length > 0)
                    {
                        if (_oneLetterHash.ContainsKey(anAbbreviation.OneLetterDisplayName))
                        {
                            if (_oneLetterHash[anAbbreviation.OneLetterDisplayName] is ArrayList)
                            {
                                (_oneLetterHash[anAbbreviation.OneLetterDisplayName] as ArrayList).Add(anAbbreviation.DisplayName);
                            }
                            else
                            {
                                ArrayList namesWithLetter = new ArrayList();
                                namesWithLetter.Add((string)_oneLetterHash[anAbbreviation.OneLetterDisplayName]);
                                namesWithLetter.Add(anAbbreviation.DisplayName);
                                _oneLetterHash[anAbbreviation.OneLetterDisplayName] = namesWithLetter;
                            }
                        }
                        else
                        {
                            _oneLetterHash.Add(anAbbreviation.OneLetterDisplayName, anAbbreviation.DisplayName);
                        }
                    }

                    if (anAbbreviation.PseudoAtomName != null
                        && anAbbreviation.PseudoAtomName.Length > 0
                        && !_pseudoAtomHash.ContainsKey(anAbbreviation.PseudoAtomName))
                    {
                        _pseudoAtomHash.Add(anAbbreviation.PseudoAtomName, anAbbreviation.DisplayName);
                    }

                    if (!_abbrevLoader.IsAbbreviationDefined(anAbbreviation, Name, Class))
                    {
                        _abbrevLoader.AddAbbreviationToStandardAbbreviaitonContent(anAbbreviation, Name, Class);
                    }

                    // Stored paths containing the fixed folder text are rebased: the part a fixed
                    // number of characters past the marker is appended to
                    // DrawUtil.ApplicationDataPathString. The longer marker is tested first, and
                    // the shorter test then runs on the result as well.
                    if (anAbbreviation.MolFile != null && anAbbreviation.MolFile.Contains("Seltezo Draw 4.1"))
                    {
                        string _relativePath = anAbbreviation.MolFile.Substring(anAbbreviation.MolFile.IndexOf("Seltezo Draw 4.1") + 18);
                        anAbbreviation.MolFile = DrawUtil.ApplicationDataPathString + _relativePath;
                    }

                    if (anAbbreviation.MolFile != null && anAbbreviation.MolFile.Contains("Seltezo Draw"))
                    {
                        string _relativePath = anAbbreviation.MolFile.Substring(anAbbreviation.MolFile.IndexOf("Seltezo Draw")+14);
                        anAbbreviation.MolFile = DrawUtil.ApplicationDataPathString + _relativePath;
                    }

                    // Any remaining placeholder is expanded through DrawUtil.ReplaceMDLDRAW; paths
                    // without it are left as they are.
                    if (anAbbreviation.MolFile != null && anAbbreviation.MolFile.IndexOf("%MDLDRAW%") >= 0)
                    {
                        anAbbreviation.MolFile = DrawUtil.ReplaceMDLDRAW(anAbbreviation.MolFile);
                    }
                }
            }

            return _displayNameHash.Count > 0;
        }

        /// <summary>
        /// Merges another toolbar's templates into this one. Each entry the loader does not yet
        /// know under the other toolbar's name and class is registered and added here, and known
        /// entries are skipped. The Abbreviation objects are shared, not copied. The display-name
        /// and one-letter tables are updated and the pseudo-atom table is left as it is.
        /// _abbrevLoader on this instance must be non-null.
        /// </summary>
        internal void AddMoreTemplatesIfNew(AbbreviationToolbarContents otherContent)
        {
            if (AbbreviationList != null && otherContent.AbbreviationList != null)
            {
                foreach (Abbreviation anAbbreviation in otherContent.AbbreviationList)
                {
                    if (!_abbrevLoader.IsAbbreviationDefined(anAbbreviation, otherContent.Name, otherContent.Class))
                    {
                        _abbrevLoader.AddAbbreviationToStandardAbbreviaitonContent(anAbbreviation, otherContent.Name, otherContent.Class);
                        AbbreviationList.Add(anAbbreviation);
                        // internal fast mapping of displayName -> Abbreviation
                        if (_displayNameHash.ContainsKey(anAbbreviation.DisplayName))
                        {
                            if (_displayNameHash[anAbbreviation.DisplayName] is ArrayList)
                            {
                                (_displayNameHash[anAbbreviation.DisplayName] as ArrayList).Add(anAbbreviation);
                            }
                            else
                            {
                                ArrayList abbrevsWithName = new ArrayList();
                                abbrevsWithName.Add((Abbreviation)_displayNameHash[anAbbreviation.DisplayName]);
                                abbrevsWithName.Add(anAbbreviation);
                                _displayNameHash[anAbbreviation.DisplayName] = abbrevsWithName;
                            }
                        }
                        else
                        {
                            _displayNameHash.Add(anAbbreviation.DisplayName, anAbbreviation);
                        }

                        // internal fast mapping of oneLetterDisplayName -> displayName
                        if (anAbbreviation.OneLetterDisplayName != null
                            && anAbbreviation.OneLetterDisplayName.Length > 0)
                        {
                            if (_oneLetterHash.ContainsKey(anAbbreviation.OneLetterDisplayName))
                            {
                                if (_oneLetterHash[anAbbreviation.OneLetterDisplayName] is ArrayList)
                                {
                                    (_oneLetterHash[anAbbreviation.OneLetterDisplayName] as ArrayList).Add(anAbbreviation.DisplayName);
                                }
                                else
                                {
                                    ArrayList namesWithLetter = new ArrayList();
                                    namesWithLetter.Add((string)_oneLetterHash[anAbbreviation.OneLetterDisplayName]);
                                    namesWithLetter.Add(anAbbreviation.DisplayName);
                                    _oneLetterHash[anAbbreviation.OneLetterDisplayName] = namesWithLetter;
                                }
                            }
                            else
                            {
                                _oneLetterHash.Add(anAbbreviation.OneLetterDisplayName, anAbbreviation.DisplayName);
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Appends newAbbrev and indexes it by display name and one-letter name, without consulting
        /// the loader or the pseudo-atom table; a repeated display name is accepted and grouped
        /// into an ArrayList.
        /// </summary>
        internal void AddNewAbbreviation(Abbreviation newAbbrev)
        {
            if (AbbreviationList != null)
            {
                AbbreviationList.Add(newAbbrev);
                // internal fast mapping of displayName -> Abbreviation
                if (_displayNameHash.ContainsKey(newAbbrev.DisplayName))
                {
                    if (_displayNameHash[newAbbrev.DisplayName] is ArrayList)
                    {
                        (_displayNameHash[newAbbrev.DisplayName] as ArrayList).Add(newAbbrev);
                    }
                    else
                    {
                        ArrayList abbrevsWithName = new ArrayList();
                        abbrevsWithName.Add((Abbreviation)_displayNameHash[newAbbrev.DisplayName]);
                        abbrevsWithName.Add(newAbbrev);
                        _displayNameHash[newAbbrev.DisplayName] = abbrevsWithName;
                    }
                }
                else
                {
                    _displayNameHash.Add(newAbbrev.DisplayName, newAbbrev);
                }

                // internal fast mapping of oneLetterDisplayName -> displayName
                if (newAbbrev.OneLetterDisplayName != null
                    && newAbbrev.OneLetterDisplayName.Length > 0)
                {
                    if (_oneLetterHash.ContainsKey(newAbbrev.OneLetterDisplayName))
                    {
                        if (_oneLetterHash[newAbbrev.OneLetterDisplayName] is ArrayList)
                        {
                            (_oneLetterHash[newAbbrev.OneLetterDisplayName] as ArrayList).Add(newAbbrev.DisplayName);
                        }
                        else
                        {
                            ArrayList namesWithLetter = new ArrayList();
                            namesWithLetter.Add((string)_oneLetterHash[newAbbrev.OneLetterDisplayName]);
                            namesWithLetter.Add(newAbbrev.DisplayName);
                            _oneLetterHash[newAbbrev.OneLetterDisplayName] = namesWithLetter;
                        }
                    }
                    else
                    {
                        _oneLetterHash.Add(newAbbrev.OneLetterDisplayName, newAbbrev.DisplayName);
                    }
                }

            }
        }

        /// <summary>
        /// Does nothing unless this exact instance is in AbbreviationList. For the display-name
        /// entry it removes the instance from a list entry, or drops the key when the entry holds a
        /// single abbreviation; a list entry stays a list even when it shrinks to one or zero
        /// items.
        /// </summary>
        internal void RemoveAbbreviation(Abbreviation abbrevToRemove)
        {
            if (AbbreviationList != null && AbbreviationList.Contains(abbrevToRemove))
            {
                AbbreviationList.Remove(abbrevToRemove);
                // internal fast mapping of displayName -> Abbreviation
                if (_displayNameHash[abbrevToRemove.DisplayName] is ArrayList)
                {
                    (_displayNameHash[abbrevToRemove.DisplayName] as ArrayList).Remove(abbrevToRemove);
                }
                else
                {
                    _displayNameHash.Remove(abbrevToRemove.DisplayName);
                }

                // internal fast mapping of oneLetterDisplayName -> displayName
                if (abbrevToRemove.GetOneLetterDisplayName() != null
                    && abbrevToRemove.GetOneLetterDisplayName().Length > 0)
                {
                    if (_oneLetterHash[abbrevToRemove.GetOneLetterDisplayName()] is ArrayList)
                    {
                        (_oneLetterHash[abbrevToRemove.GetOneLetterDisplayName()] as ArrayList).Remove(abbrevToRemove.DisplayName);
                    }
                    else
                    {
                        _oneLetterHash.Remove(abbrevToRemove.GetOneLetterDisplayName());
                    }
                }
                // internal fast mapping of pseudoAtomName -> displayName
                if (abbrevToRemove.PseudoAtomName != null
                    && abbrevToRemove.PseudoAtomName.Length > 0
                    && _pseudoAtomHash.ContainsKey(abbrevToRemove.PseudoAtomName))
                {
                    _pseudoAtomHash.Remove(abbrevToRemove.PseudoAtomName);
                }
            }
        }

        /// <summary>
        /// Defaults to including D-form abbreviations.
        /// </summary>
        public Abbreviation GetAbbreviation(String displayName)
        {
            return GetAbbreviation(displayName, true);
        }

        /// <summary>
        /// Trims the name and returns the single stored abbreviation or the first of a list; a
        /// null, blank or unknown name gives null. With includeDForm false only that first match is
        /// tested, and null comes back if it is D-form, without looking at later entries.
        /// </summary>
        public Abbreviation GetAbbreviation(String displayName, bool includeDForm)
        {
            Abbreviation returnAbbrev = null;
            if (displayName != null && displayName.Trim().Length > 0)
            {
                displayName = displayName.Trim();
                if (_displayNameHash != null)
                {
                    if (_displayNameHash.ContainsKey(displayName))
                    {
                        if (_displayNameHash[displayName] is ArrayList && (_displayNameHash[displayName] as ArrayList).Count > 0)
                        {
                            returnAbbrev = (_displayNameHash[displayName] as ArrayList)[0] as Abbreviation;
                        }
                        else 
                        {
                            returnAbbrev = _displayNameHash[displayName] as Abbreviation;
                        }                        
                        if (returnAbbrev != null && !includeDForm && returnAbbrev.IsDForm)
                        {
                            returnAbbrev = null;
                        }
                    }
                }
            }

            return returnAbbrev;
        }

        public ArrayList GetAbbreviationList(String displayName)
        {
            return GetAbbreviationList(displayName, true);
        }

        /// <summary>
        /// Returns the stored ArrayList itself, not a copy, so a caller that modifies it changes
        /// the table. A name that maps to one abbreviation rather than a list gives null here,
        /// while GetAbbreviation returns it.
        /// </summary>
        public ArrayList GetAbbreviationList(String displayName, bool includeDForm)
        {
            ArrayList returnAbbrev = null;
            if (displayName != null && displayName.Trim().Length > 0)
            {
                displayName = displayName.Trim();
                if (_displayNameHash != null)
                {
                    if (_displayNameHash.ContainsKey(displayName))
                    {
                        if (_displayNameHash[displayName] is ArrayList && (_displayNameHash[displayName] as ArrayList).Count > 0)                            
                        {
                            returnAbbrev = (ArrayList) _displayNameHash[displayName];
                        }
                        else
                        {
                            returnAbbrev = null;
                        }
                        if (!includeDForm && returnAbbrev != null && returnAbbrev.Count > 0 && (returnAbbrev[0] as Abbreviation).IsDForm)
                        {
                            returnAbbrev = null;
                        }
                    }
                }
            }

            return returnAbbrev;
        }

        /// <summary>
        /// Two-step lookup for the one-letter and pseudo-atom tables: the key maps to a display
        /// name, the first one when several share the key, and GetAbbreviation then resolves that
        /// name. Example: a one-letter entry holding "Gly" and "Gla" resolves through "Gly".
        /// </summary>
        protected Abbreviation GetAbbreviationFromHashLookup(String key, Hashtable getFrom, bool includeDForm)
        {
            Abbreviation returnAbbrev = null;
            if (key != null && key.Trim().Length > 0)
            {
                key = key.Trim();
                if (getFrom != null && getFrom.Count > 0)
                {
                    if (getFrom.ContainsKey(key))
                    {
                        if (getFrom[key] is ArrayList && (getFrom[key] as ArrayList).Count > 0)
                        {
                            returnAbbrev = GetAbbreviation((string)(getFrom[key] as ArrayList)[0], includeDForm);
                        }
                        else
                        {
                            returnAbbrev = GetAbbreviation(getFrom[key] as string, includeDForm);
                        }
                        if (returnAbbrev != null && !includeDForm && returnAbbrev.IsDForm)
                        {
                            returnAbbrev = null;
                        }
                    }
                }
            }

            return returnAbbrev;
        }
        public Abbreviation GetAbbreviationByOneLetterDisplayName(String oneLetterDisplayName)
        {
            return GetAbbreviationByOneLetterDisplayName(oneLetterDisplayName, true);
        }
        public Abbreviation GetAbbreviationByOneLetterDisplayName(String oneLetterDisplayName, bool includeDForm)
        {
            return GetAbbreviationFromHashLookup(oneLetterDisplayName, _oneLetterHash, includeDForm);
        }

        public ArrayList GetAbbreviationListByOneLetterDisplayName(String oneLetterDisplayName)
        {
            return GetAbbreviationListByOneLetterDisplayName(oneLetterDisplayName, true);
        }
        /// <summary>
        /// Collects every abbreviation under every display name mapped to the one-letter key, in
        /// stored order. A blank or unknown key gives an empty list. The D-form filter tests only
        /// the first collected item, and when it matches the result is null rather than empty.
        /// </summary>
        public ArrayList GetAbbreviationListByOneLetterDisplayName(String oneLetterDisplayName, bool includeDForm)
        {
            ArrayList returnAbbrev = new ArrayList();
            if (oneLetterDisplayName != null && oneLetterDisplayName.Trim().Length > 0)
            {
                oneLetterDisplayName = oneLetterDisplayName.Trim();
                if (_oneLetterHash != null && _oneLetterHash.Count > 0)
                {
                    if (_oneLetterHash.ContainsKey(oneLetterDisplayName))
                    {
                        if (_oneLetterHash[oneLetterDisplayName] is ArrayList)
                        {
                            foreach (string one_name in (_oneLetterHash[oneLetterDisplayName] as ArrayList))
                            {
                                if (_displayNameHash[one_name] is ArrayList)
                                {
                                    returnAbbrev.AddRange(_displayNameHash[one_name] as ArrayList);
                                }
                                else
                                {
                                    returnAbbrev.Add(_displayNameHash[one_name]);
                                }
                            }
                        }
                        else
                        {
                            string one_name = (string)_oneLetterHash[oneLetterDisplayName];
                            if (_displayNameHash[one_name] is ArrayList)
                            {
                                returnAbbrev.AddRange(_displayNameHash[one_name] as ArrayList);
                            }
                            else
                            {
                                returnAbbrev.Add(_displayNameHash[one_name]);
                            }
                        }

                        if (returnAbbrev != null && !includeDForm && returnAbbrev.Count > 0 && (returnAbbrev[0] as Abbreviation).IsDForm)
                        {
                            returnAbbrev = null;
                        }
                    }
                }
            }

            return returnAbbrev;
        }

        public Abbreviation GetAbbreviationByPseudoAtomName(String pseudoAtomName)
        {
            return GetAbbreviationByPseudoAtomName(pseudoAtomName, true);
        }
        public Abbreviation GetAbbreviationByPseudoAtomName(String pseudoAtomName, bool includeDForm)
        {
            return GetAbbreviationFromHashLookup(pseudoAtomName, _pseudoAtomHash, includeDForm);
        }

        /// <summary>
        /// Each call copies the current keys into a new ArrayList; Hashtable key order is
        /// unspecified, so callers cannot rely on it.
        /// </summary>
        [XmlIgnore]
        public ArrayList DisplayNames
        {
            get { return new ArrayList(_displayNameHash.Keys); }
        }

        [XmlIgnore]
        public ArrayList OneLetterDisplayNames
        {
            get { return new ArrayList(_oneLetterHash.Keys); }
        }

        [XmlIgnore]
        public ArrayList PseudoAtomNames
        {
            get { return new ArrayList(_pseudoAtomHash.Keys); }
        }

        /// <summary>
        /// Counts list entries, which can exceed DisplayNames.Count when abbreviations share a
        /// display name.
        /// </summary>
        [XmlIgnore]
        public int Count
        {
            get { return AbbreviationList.Count; }
        }
        #region ICloneable Members
		/// <summary>
		/// Shallow copy: the clone shares AbbreviationList, the three tables and the loader with
		/// the original, so adding or removing through either changes both.
		/// </summary>
		public object Clone()
		{ 
			return MemberwiseClone();
		}
		#endregion
	}
	//================================================================================
}
