/*
 * Holds the XML-serializable abbreviation records and a registry of Abbreviation objects.
 * AbbrevElement stores a chime string and builds a Molecule from it on first read, while setting
 * the Molecule rewrites the string. AbbrevList and SequenceTemplateDefinition wrap ArrayLists for
 * XmlSerializer. StandardAbbreviationContent keeps AbbreviationList and four Hashtables in step on
 * add, remove and clear. Its three secondary tables map one-letter, pseudo-atom and star-atom
 * names to display names, which then resolve through the display-name table.
 * ExportContentsAsSDString writes the sequence abbreviations as V3000 template blocks, numbering
 * them from an index that the caller owns.
 */
#pragma warning disable 1591
namespace CALSARIX.Draw.Utils.Abbreviations
{
using System;
using System.Collections;
using System.ComponentModel;
using CALSARIX.Draw.Chemistry;
using CALSARIX.Draw.Chemistry.IO;
using CALSARIX.Draw.Utils;
using System.Xml;
using System.Xml.Serialization;

	[Serializable]
	[EditorBrowsable(EditorBrowsableState.Never)]
	public class AbbrevElement
	{
		private string _ChimeString  = String.Empty;
		private string _displayName  = null;
		private string _fullName = null;
		private bool _isQueryOnly = false;
		private string _class = null;

        /// <summary>
        /// Get/Set Display Name
        /// </summary>
		public string DisplayName
		{
			get { return _displayName; }
			set { _displayName = value; }
		}

        public string FullName
        {
            get { return _fullName; }
            set { _fullName = value; }
        }

        public bool IsQueryOnly
        {
            get { return _isQueryOnly; }
            set { _isQueryOnly = value; }
        }

        public string ChimeString
        {
            get { return _ChimeString; }
            set { _ChimeString = value; }
        }

        public string Class
        {
            get { return _class; }
            set { _class = value; }
        }

        /// <summary>
        /// Cache of the molecule parsed from _ChimeString, where null means it has not been built
        /// yet. Assigning ChimeString later does not clear this cache, so a molecule that is
        /// already built stays in use.
        /// </summary>
        private volatile Molecule _molecule = null;
        /// <summary>
        /// Only the chime string goes into the XML, and the molecule is rebuilt from it on the
        /// first read after deserialization.
        /// </summary>
        [XmlIgnore]
       
        public Molecule Molecule
        {
            get
            {
                // The molecule is parsed on the first access only, and later reads return the
                // cached instance.
                if (_molecule == null)
                {
                    MoleculeIO io = new MoleculeIO();
                    _molecule = io.ReadMoleculeFromChimeString(_ChimeString);
                    io = null;
                }
                return _molecule;
            }
            set
            {
                _molecule = value;
                // The setter regenerates the string from the new molecule so that serialization
                // writes the structure that was just assigned.
                _ChimeString = MoleculeIO.GenerateChimeString(_molecule);
            }
        }
	}

	[Serializable]
	[EditorBrowsable(EditorBrowsableState.Never)]
	public class AbbrevList
	{
		/// <summary>
		/// Each item is written as a repeated AbbrevElement element directly inside the list
		/// element, with no extra wrapper element around the collection.
		/// </summary>
		[XmlElement(typeof(AbbrevElement))]
		public ArrayList AbbrevElements = new ArrayList();
	}

	[Serializable]
	[EditorBrowsable(EditorBrowsableState.Never)]
	public class SequenceTemplateDefinition
	{
		/// <summary>
		/// Same flat layout as AbbrevList: each toolbar entry becomes its own sibling element.
		/// </summary>
		[XmlElement(typeof(AbbreviationToolbarContents))]
		public ArrayList SequenceToolbarTypes = new ArrayList();
	}

	[EditorBrowsable(EditorBrowsableState.Never)]
    public class StandardAbbreviationContent
    {
        protected string _class = null;
        public string Class
        {
            set { _class = value; }
            get { return _class; }
        }
        public ArrayList AbbreviationList = new ArrayList();

        /// <summary>
        /// Display name maps to the Abbreviation object. The other three tables map a secondary
        /// name to a display-name string, not to the object.
        /// </summary>
        protected Hashtable _displayNameHash = null;
        protected Hashtable _oneLetterHash = null;
        protected Hashtable _pseudoAtomHash = null;
        protected Hashtable _starAtomHash = null;

        public StandardAbbreviationContent(string className)
        {
            _class = className;
            _displayNameHash = new Hashtable();
            _oneLetterHash = new Hashtable();
            _pseudoAtomHash = new Hashtable();
            _starAtomHash = new Hashtable();
        }

        /// <summary>
        /// Empties the four lookup tables and AbbreviationList, so Count (taken from the
        /// display-name table) stays equal to AbbreviationList.Count.
        /// </summary>
        public void ClearContent()
        {
            this.AbbreviationList.Clear();
            _displayNameHash.Clear();
            _oneLetterHash.Clear();
            _pseudoAtomHash.Clear();
            _starAtomHash.Clear();
        }

        /// <summary>
        /// Returns false for a null abbreviation or a null display name, and for a display name
        /// that is already present, which also shows a modal dialog. Secondary names are registered
        /// only when they are non-empty and not already taken. The first abbreviation added keeps
        /// such a key, and a later one sharing that key is still added but can't be reached through
        /// it.
        /// </summary>
        public bool AddAbbreviation(Abbreviation abbr)
        {
            if (abbr != null && abbr.DisplayName != null)
            {
                // if another abbreviation is already defined with that name, 
                // return
                if (_displayNameHash.ContainsKey(abbr.DisplayName))
                {
                    // ShowDialog blocks the caller until the user closes the form, so this path
                    // needs a UI thread.
                    DuplicateAbbreviationForm dupForm = new DuplicateAbbreviationForm();
                    if (dupForm != null)
                    {
                        dupForm.DuplicateName = abbr.DisplayName;
                        dupForm.ShowDialog();
                    }
                    return false;
                }
                else
                {
                    this.AbbreviationList.Add(abbr);
                    _displayNameHash.Add(abbr.DisplayName, abbr);

                    if (abbr.GetOneLetterDisplayName() != null && abbr.GetOneLetterDisplayName().Length > 0 && !_oneLetterHash.ContainsKey(abbr.GetOneLetterDisplayName()))
                    {
                        _oneLetterHash.Add(abbr.GetOneLetterDisplayName(), abbr.DisplayName);
                    }

                    if (abbr.PseudoAtomName != null && abbr.PseudoAtomName.Length > 0 && !_pseudoAtomHash.ContainsKey(abbr.PseudoAtomName))
                    {
                        _pseudoAtomHash.Add(abbr.PseudoAtomName, abbr.DisplayName);
                    }

                    if (abbr.StarAtomName != null && abbr.StarAtomName.Length > 0 && !_starAtomHash.ContainsKey(abbr.StarAtomName))
                    {
                        _starAtomHash.Add(abbr.StarAtomName, abbr.DisplayName);
                    }

                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Precondition: DisplayName must not be null, because its Length is read before anything
        /// else. Removal is keyed by display name, and the secondary entries are removed using the
        /// names held by the abbreviation passed in.
        /// </summary>
        public void RemoveAbbreviation(Abbreviation abbrevToRemove)
        {
            if (abbrevToRemove != null && abbrevToRemove.DisplayName.Length > 0)
            {
                if (_displayNameHash.ContainsKey(abbrevToRemove.DisplayName))
                {
                    if (this.AbbreviationList.Contains(abbrevToRemove))
                    {
                        this.AbbreviationList.Remove(abbrevToRemove);
                    }
                    _displayNameHash.Remove(abbrevToRemove.DisplayName);

                    if (abbrevToRemove.GetOneLetterDisplayName() != null && abbrevToRemove.GetOneLetterDisplayName().Length > 0 && _oneLetterHash.ContainsKey(abbrevToRemove.GetOneLetterDisplayName()))
                    {
                        _oneLetterHash.Remove(abbrevToRemove.GetOneLetterDisplayName());
                    }

                    if (abbrevToRemove.PseudoAtomName != null && abbrevToRemove.PseudoAtomName.Length > 0 && _pseudoAtomHash.ContainsKey(abbrevToRemove.PseudoAtomName))
                    {
                        _pseudoAtomHash.Remove(abbrevToRemove.PseudoAtomName);
                    }

                    if (abbrevToRemove.StarAtomName != null && abbrevToRemove.StarAtomName.Length > 0 && _starAtomHash.ContainsKey(abbrevToRemove.StarAtomName))
                    {
                        _starAtomHash.Remove(abbrevToRemove.StarAtomName);
                    }
                }
            }
        }

        /// <summary>
        /// Only the display name is checked, so a different object with the same name also reports
        /// true.
        /// </summary>
        public bool HasAbbreviation(Abbreviation abbrev)
        {
            if (abbrev != null && _displayNameHash.ContainsKey(abbrev.DisplayName))
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Taken from the display-name table, which AddAbbreviation, RemoveAbbreviation and
        /// ClearContent keep in step with AbbreviationList.
        /// </summary>
        public int Count
        {
            get { return _displayNameHash.Count; }
        }

        /// <summary>
        /// Each of these properties returns a new copy of the keys. Changing the copy leaves the
        /// tables untouched, and its order is Hashtable order, not insertion order.
        /// </summary>
        public ArrayList DisplayNames
        {
            get { return new ArrayList(_displayNameHash.Keys); }
        }

        public ArrayList OneLetterDisplayNames
        {
            get { return new ArrayList(_oneLetterHash.Keys); }
        }

        public ArrayList PseudoAtomNames
        {
            get { return new ArrayList(_pseudoAtomHash.Keys); }
        }

        public ArrayList StarAtomNames
        {
            get { return new ArrayList(_starAtomHash.Keys); }
        }

        public Abbreviation GetAbbreviation(string displayName)
        {
            return GetAbbreviation(displayName, true);
        }

        /// <summary>
        /// The name is trimmed before lookup, so " Ala " finds "Ala". When includeDForm is false, a
        /// match whose IsDForm is true is returned as null.
        /// </summary>
        public Abbreviation GetAbbreviation(string displayName, bool includeDForm)
        {
            Abbreviation abbr = null;
            if (displayName != null && displayName.Trim().Length > 0 && _displayNameHash != null)
            {
                displayName = displayName.Trim();
                if (_displayNameHash.ContainsKey(displayName))
                {
                    abbr = (Abbreviation)(_displayNameHash[displayName]);
                    if (!includeDForm && abbr.IsDForm) abbr = null;
                }
            }
            return abbr;
        }

        /// <summary>
        /// Two-step lookup: the trimmed key gives a display name, and that name is resolved through
        /// GetAbbreviation. For example, key "A" mapped to "Ala" returns the Abbreviation stored
        /// under "Ala". It returns null if either step misses.
        /// </summary>
        protected Abbreviation GetAbbreviationFromHashLookup(string key, Hashtable getFrom, bool includeDForm)
        {
            Abbreviation abbr = null;
            if (key != null && key.Trim().Length > 0 && getFrom != null && getFrom.Count > 0)
            {
                key = key.Trim();
                if (getFrom.ContainsKey(key))
                {
                    abbr = this.GetAbbreviation((string)getFrom[key], includeDForm);
                    if (abbr != null && !includeDForm && abbr.IsDForm) abbr = null;
                }
            }
            return abbr;
        }

        /// <summary>
        /// The single-argument overloads pass includeDForm as true, so D-form abbreviations are
        /// included.
        /// </summary>
        public Abbreviation GetAbbreviationByOneLetterDisplayName(string oneLetterDisplayName)
        {
            return GetAbbreviationByOneLetterDisplayName(oneLetterDisplayName, true);
        }

        public Abbreviation GetAbbreviationByOneLetterDisplayName(string oneLetterDisplayName, bool includeDForm)
        {
            return GetAbbreviationFromHashLookup(oneLetterDisplayName, _oneLetterHash, includeDForm);
        }

        public Abbreviation GetAbbreviationByPseudoAtomName(string pseudoAtomName)
        {
            return GetAbbreviationByPseudoAtomName(pseudoAtomName, true);
        }

        public Abbreviation GetAbbreviationByPseudoAtomName(string pseudoAtomName, bool includeDForm)
        {
            return GetAbbreviationFromHashLookup(pseudoAtomName, _pseudoAtomHash, includeDForm);
        }

        public Abbreviation GetAbbreviationByStaratomName(string starAtomName)
        {
            return GetAbbreviationByStaratomName(starAtomName, true);
        }

        public Abbreviation GetAbbreviationByStaratomName(string starAtomName, bool includeDForm)
        {
            return GetAbbreviationFromHashLookup(starAtomName, _starAtomHash, includeDForm);
        }

        /// <summary>
        /// Only abbreviations that have MolFileContent and whose main Sgroup is a sequence
        /// abbreviation are written. Each one gets a template header with the current index, and
        /// then the index is incremented. Because index is passed by ref, numbering can continue
        /// across several calls. An empty list returns String.Empty.
        /// </summary>
        public string ExportContentsAsSDString(ref int index)
        {
            if (AbbreviationList.Count > 0)
            {
                // The buffer is created with "\r\n", the same separator used for the lines
                // appended below.
                V3000StringBuffer molOutput = new V3000StringBuffer("\r\n");
                foreach (Abbreviation anAbbr in AbbreviationList)
                {
                    if (anAbbr.MolFileContent != null)
                    {
                        Molecule m = anAbbr.MolFileContent;
                        
						Sgroup sg = m.GetMainAbbrev();
                        if (sg != null && sg.IsSequenceAbbreviation() && m != null)
                        {
							molOutput.Append(V3000MolfileWriter.lineStart);
							molOutput.Append(V3000MolfileWriter.GetTemplateHeader(anAbbr, m, index));
							index++;

							// The chiral flag is set on a clone, so the Molecule stored in the
							// abbreviation is not modified by exporting it.
							m = m.Clone() as Molecule;
							m.CheckAndSetChiralFlag(false, true); 

							// The CTAB is generated from the clone after its chiral flag is set,
							// and each block ends with an extra "\r\n" so the next template starts
							// on a new line.
							molOutput.AppendBlock(V3000MolfileWriter.GenerateCTAB(m, null, string.Empty, null, false, "\r\n"));
							molOutput.Append("\r\n");
                        }
                    }
                }
                return molOutput.ToString();
            }

            return String.Empty;
        }
    }
}
