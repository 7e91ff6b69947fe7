/*
 * Looks up sequence abbreviations and collapses, expands and labels the Sgroups that use them. The
 * static StandardAbbreviations property loads a StandardAbbreviationLoader on first use and caches
 * it. The lookup helpers search a molecule's own SequenceTemplateList first and fall back to that
 * loader, using class names stripped of their "MOD" and XLINK prefixes.
 * SetDisplayNameAndDisplayMode and CheckSequenceTextForClassName fix the case of Text and
 * DisplayName for amino-acid classes. ConvertFullToInternalSequence collapses an expanded residue
 * to one star atom after a series of early returns, and the two Get...ExpandedStructureMol methods
 * copy a residue and its neighbourhood into a cloned molecule whose outside attachment atoms
 * become star atoms.
 */
using System;
using System.Collections;
using System.IO;
using System.Xml.Serialization;
using CALSARIX.Draw.Nodes;
using CALSARIX.Draw.Utils;
using CALSARIX.Draw.Utils.Abbreviations;


namespace CALSARIX.Draw.Chemistry
{
	/// <summary>
	/// This class defines a superatom in a molecule. It includes all types of superatoms.
	/// </summary>
	public partial class Sgroup : ChemObject
	{
		#region Proterties and memvars

        /// <summary>
		/// Sequence abbreviation template. This template list load from configuration file.
		/// </summary>
        [XmlIgnore]
        public static StandardAbbreviationLoader StandardAbbreviations
        {
            get
            {
                // The loader is cached in _stloader only when it yields at least one toolbar type,
                // so an empty load leaves _stloader null and every later get tries the whole load
                // again.
                if (_stloader == null)
                {
                    StandardAbbreviationLoader loader = null;
                    string configPath = ConfigPath;
                    // Folder for custom sequence templates under the application data path; a
                    // directory separator is appended so the list file name can be concatenated
                    // directly in the existence test below.
                    string customAbbrevPath = DrawUtil.ApplicationDataPathString + @"Custom Sequence Templates" +
                                              Path.DirectorySeparatorChar;
                    // When the custom list file exists, the loader is constructed from
                    // SequenceTemplateListfilename exactly as given, and AddMoreTypes then merges
                    // in the types read from ConfigPath; otherwise only ConfigPath is loaded.
                    if (File.Exists(customAbbrevPath + StandardAbbreviationLoader.SequenceTemplateListfilename))
                    {
                        loader = new StandardAbbreviationLoader(StandardAbbreviationLoader.SequenceTemplateListfilename);
                        loader.AddMoreTypes(configPath);
                    }
                    else
                    {
                        loader = new StandardAbbreviationLoader(configPath);
                    }
                    
                    // A loader with ToolbarTypesCount of zero is dropped rather than cached, so
                    // the getter returns null in that case.
                    if (loader != null && loader.ToolbarTypesCount > 0)
                    {
                        _stloader = loader;
                    }
                }

                return _stloader;
            }
            // Assigning null here makes the next get rebuild the loader from the files.
            set { _stloader = value; }
        }

        #endregion  // Properties and memvars

        #region Sequence

        /// <summary>
        /// Get abbreviation from standard abbreviation list.
        /// </summary>
        /// <param name="name"></param>
        /// <param name="sclName"></param>
        /// <returns></returns>
        public static Abbreviation GetAbbreviationWithDisplayName(string name, string sclName, bool includeDForm, Molecule molecule)
        {
            // Templates stored on the molecule win over the standard list. The template's
            // MolFileContent.Name must start with sclName; one character after the class name is
            // skipped, and the text up to the next "/" is compared case-insensitively with name.
            // For example, Name "AA/Ala/A" with sclName "AA" leaves "Ala/A", whose prefix "Ala"
            // matches name "ala". The first matching template in list order is returned.
            if (molecule != null && molecule.SequenceTemplateList != null)
            {
                foreach (Abbreviation abv in molecule.SequenceTemplateList)
                {
                    string monomerClassName = abv.MolFileContent.Name;
                    if (monomerClassName.StartsWith(sclName))
                    {
                        monomerClassName = monomerClassName.Substring(sclName.Length + 1);
                        // IndexOf("/") > 0 requires a non-empty segment before the slash; a
                        // remainder with no slash, or one starting with a slash, never matches
                        // here.
                        if (monomerClassName.IndexOf("/") > 0 && monomerClassName.Substring(0, monomerClassName.IndexOf("/")).ToUpper().Equals(name.ToUpper()))
                        {
                            return abv;
                        }
                    }
                }
            }

            Abbreviation abbrev = null;
			if (StandardAbbreviations != null)
			{
                // Only the standard-list fallback strips the MOD/XLINK prefixes; the
                // molecule-local search above compares against sclName as passed in.
                abbrev = StandardAbbreviations.GetAbbreviationWithDisplayName(name, GetOriginalSuperAtomClassName(sclName), includeDForm);
			}
			return abbrev;
        }

        /// <summary>
        /// Same two-stage search as GetAbbreviationWithDisplayName, but a local template matches
        /// when its name remainder ends with name, ignoring case. For example, remainder "Ala/A"
        /// matches name "a". Because this is a suffix test, any remainder ending in those letters
        /// also matches, and the first one in list order is returned.
        /// </summary>
        public static Abbreviation GetAbbreviationWithOneLetterDisplayName(string name, string sclName, bool includeDForm, Molecule molecule)
        {
            if (molecule != null && molecule.SequenceTemplateList != null)
            {
                foreach (Abbreviation abv in molecule.SequenceTemplateList)
                {
                    string monomerClassName = abv.MolFileContent.Name;
                    if (monomerClassName.StartsWith(sclName))
                    {
                        monomerClassName = monomerClassName.Substring(sclName.Length + 1);
                        if (monomerClassName.ToUpper().EndsWith(name.ToUpper()))
                        {
                            return abv;
                        }
                    }
                }
            }

            Abbreviation abbrev = null;
            if (StandardAbbreviations != null)
            {
                abbrev = StandardAbbreviations.GetAbbreviationWithOneLetterDisplayName(name, GetOriginalSuperAtomClassName(sclName), includeDForm);
            }
            return abbrev;
        }

        /// <summary>
        /// Consults only the standard list; no molecule is involved, so local templates are never
        /// searched. The result is null when the loader could not be built.
        /// </summary>
        public static Abbreviation GetAbbreviationWithStaratomName(string name, string sclName, bool includeDForm)
        {
            Abbreviation abbrev = null;
            if (StandardAbbreviations != null)
            {
                abbrev = StandardAbbreviations.GetAbbreviationWithStaratomName(name, GetOriginalSuperAtomClassName(sclName), includeDForm);
            }
            return abbrev;
        }

        /// <summary>
        /// Like GetAbbreviationWithStaratomName but matches on the pseudoatom name; it is also
        /// restricted to the standard list.
        /// </summary>
        public static Abbreviation GetAbbreviationWithPseudoatomName(string name, string sclName, bool includeDForm)
        {
            Abbreviation abbrev = null;
            if (StandardAbbreviations != null)
            {
                abbrev = StandardAbbreviations.GetAbbreviationWithPseudoatomName(name, GetOriginalSuperAtomClassName(sclName), includeDForm);
            }
            return abbrev;
        }

        public static void CheckSequenceTextForClassName(Sgroup sgroupIn)
		{
            // The outer test ignores case, but the inner one requires the exact case of
            // CLASS_AMINOACID. A class that differs only in case therefore enters this branch,
            // changes nothing, and never reaches the D-amino-acid test.
            if (string.Compare(sgroupIn.SuperatomClass, CLASS_AMINOACID, true) == 0)
            {
                // Applies only when Text starts with an ASCII lowercase letter. Single-letter text
                // is uppercased, so "a" becomes "A", while longer text such as "ala" keeps its
                // case.
                if (string.Compare(sgroupIn.SuperatomClass, CLASS_AMINOACID, false) == 0
                    && sgroupIn.Text != null && sgroupIn.Text.Length >= 1
                    && sgroupIn.Text[0] >= 'a' && sgroupIn.Text[0] <= 'z')
                {
                    if (sgroupIn.Text.Length == 1)
                    {
                        sgroupIn.Text = sgroupIn.Text.ToUpper();
                    }

                    // The atom's Name and the DisplayName are written back with their current
                    // values; ForcePropertyChange is set on the atom only for the duration of its
                    // Name assignment.
                    if (sgroupIn.DisplayName != null && sgroupIn.DisplayName.Length > 0)
                    {
                        var oldDisplayName = sgroupIn.DisplayName;
                        if (sgroupIn.AtomCount == 1 && (sgroupIn.Atoms[0] as Atom).Name == sgroupIn.DisplayName)
                        {
                            (sgroupIn.Atoms[0] as Atom).ForcePropertyChange = true;
                            (sgroupIn.Atoms[0] as Atom).Name = oldDisplayName;
                            (sgroupIn.Atoms[0] as Atom).ForcePropertyChange = false;
                        }
                        sgroupIn.DisplayName = oldDisplayName;
                    }
                }
            }
            else if (string.Compare(sgroupIn.SuperatomClass, CLASS_D_AMINOACID, true) == 0)
            {
                // Despite the variable names, Text and DisplayName are lowercased for D-amino
                // acids, e.g. "Ala" becomes "ala". Both must be non-null here because ToLower is
                // called on them before any null test.
                string upperText = sgroupIn.Text.ToLower();
                if (sgroupIn.Text != null && string.Compare(sgroupIn.Text, upperText, false) != 0)
                {
                    sgroupIn.Text = upperText;
                }

                string upperDisplay = sgroupIn.DisplayName.ToLower();
                if (string.Compare(sgroupIn.DisplayName, upperDisplay, false) != 0)
                {
                    sgroupIn.DisplayName = upperDisplay;
                }

                // A single-atom group's atom name is brought in line with the lowercased display
                // name, again with ForcePropertyChange raised around the assignment.
                if (sgroupIn.AtomCount == 1 && (sgroupIn.Atoms[0] as Atom).Name != sgroupIn.DisplayName)
                {
                    (sgroupIn.Atoms[0] as Atom).ForcePropertyChange = true;
                    (sgroupIn.Atoms[0] as Atom).Name = upperDisplay;
                    (sgroupIn.Atoms[0] as Atom).ForcePropertyChange = false;
                }
            }
        }

        /// <summary>
        /// Strips a leading "MOD" first and then a leading CLASS_XLINK_IDENTIFIER, in that order,
        /// so "MOD" followed by the XLINK prefix loses both, while XLINK followed by "MOD" loses
        /// only the XLINK prefix. For example, "MODAA" returns "AA". classname must not be null.
        /// </summary>
        internal static string GetOriginalSuperAtomClassName(string classname)
        {
            if (classname.StartsWith("MOD"))
            {
                classname = classname.Substring("MOD".Length);
            }

            if (classname.StartsWith(CLASS_XLINK_IDENTIFIER))
            {
                classname = classname.Substring(CLASS_XLINK_IDENTIFIER.Length);
            }

            return classname;
		}

		// Display name and display mode entry based on its text and super atom class
		public static void SetDisplayNameAndDisplayMode(Sgroup sgroupIn)
		{
            // Does nothing for null or empty Text or SuperatomClass, and for leaving groups.
            if (sgroupIn != null && sgroupIn.Text != null && sgroupIn.Text.Length > 0 && sgroupIn.SuperatomClass != null && sgroupIn.SuperatomClass.Length > 0 && !sgroupIn.IsLeavingGroup())
            {
                // ChemDoc uses rigid abbreviations so XLINKprefix can always be stripped (residue names, etc. do not include XLINK)
                string superatomClass = GetOriginalSuperAtomClassName(sgroupIn.SuperatomClass);

                // If the Text matches the display name of an abbreviation, use it
                Abbreviation abbrev = GetAbbreviationWithDisplayName(sgroupIn.Text, superatomClass, true, sgroupIn.Molecule);
                // When no three-letter match exists, a one-letter match is tried. For a single
                // atom whose Type lies strictly between 0 and ELEMENTS.UNKNOWN, the atom's name is
                // then replaced with the abbreviation's full DisplayName. A three-letter match
                // instead turns on ThreeLetterDisplay; nothing in this method turns it off.
                if (abbrev == null)
                {
                    abbrev = GetAbbreviationWithOneLetterDisplayName(sgroupIn.Text, superatomClass, true, sgroupIn.Molecule);
                    if (abbrev != null && sgroupIn.AtomCount == 1 && (sgroupIn.Atoms[0] as Atom).Type > 0 && (sgroupIn.Atoms[0] as Atom).Type < (int)ELEMENTS.UNKNOWN)
                    {
                        (sgroupIn.Atoms[0] as Atom).ForcePropertyChange = true;
                        (sgroupIn.Atoms[0] as Atom).Name = abbrev.DisplayName;
                        (sgroupIn.Atoms[0] as Atom).ForcePropertyChange = false;
                    }
                }
                else
                {
                    sgroupIn.ThreeLetterDisplay = true;
                }

                // If the stored DisplayName is not a valid abbreviation, see if the Text is one.
                // (This is necessary because having the wrong DisplayName (corresponding to a
                // different abbreviation) shouldn't prevent collapsing down into the correct
                // abbreviation. Another reason is for sequence residues DisplayName is going to
                // be the same as the stored Name, while the Text of abbreviation superatoms can
                // be turn to lowercase, and its Name is actually the Text, so we should recover
                // the Text to make it as the DisplayName.)
                if (abbrev == null)
                {
                    // Second attempt after normalising Text. Residues of the exact amino-acid
                    // class with a non-zero SequenceID get title case, so "ALA" becomes "Ala" and
                    // "a" becomes "A". The D-amino-acid class is lowercased, and both lookups are
                    // then repeated with the new Text.
                    if (string.Compare(superatomClass, CLASS_AMINOACID, false) == 0 && sgroupIn.SequenceID != 0)
                    {
                        if (sgroupIn.Text != null && sgroupIn.Text.Length <= 1)
                        {
                            sgroupIn.Text = sgroupIn.Text.ToUpper();
                        }
                        else if (sgroupIn.Text != null)
                        {
                            // Text has at least two characters here, so Substring(1) is safe.
                            sgroupIn.Text = sgroupIn.Text.ToUpper().Substring(0, 1) + sgroupIn.Text.ToLower().Substring(1);
                        }
                    }
                    else if (string.Compare(superatomClass, CLASS_D_AMINOACID, false) == 0 && sgroupIn.Text != null)
                    {
                        sgroupIn.Text = sgroupIn.Text.ToLower();
                    }
                    abbrev = GetAbbreviationWithDisplayName(sgroupIn.Text, superatomClass, true, sgroupIn.Molecule);
					if (abbrev == null)
                    {
                        abbrev = GetAbbreviationWithOneLetterDisplayName(sgroupIn.Text, superatomClass, true, sgroupIn.Molecule);
                    }

                    if (abbrev == null)
                    {
                        // As a last resort, an amino acid with SequenceID zero or below is looked
                        // up by one-letter name in the D-amino-acid class. A hit moves the Sgroup
                        // into that class.
                        if (sgroupIn.SequenceID <= 0 && string.Compare(superatomClass, CLASS_AMINOACID, false) == 0)
                        {
                            abbrev = GetAbbreviationWithOneLetterDisplayName(sgroupIn.Text, CLASS_D_AMINOACID, true, sgroupIn.Molecule);
                            if (abbrev != null)
                            {
                                sgroupIn.SuperatomClass = CLASS_D_AMINOACID;
                            }
                        }
                    }
                }

                // set DisplayName to that of the matching abbreviation, if any,
                // else keep it the way it was
                if (abbrev != null)
                {
                    // With no match, an existing DisplayName is kept and only an empty one is
                    // filled from Text.
                    sgroupIn.DisplayName = abbrev.DisplayName;
                }
                else
                {
                    if (sgroupIn.DisplayName == null || sgroupIn.DisplayName.Length == 0)
                    {
                        sgroupIn.DisplayName = sgroupIn.Text;
                    }
                }
            }
        }

        // convert full sequence structure to a collapsed sequence abbreviation
        public static Sgroup ConvertFullToInternalSequence(Sgroup sgroupIn, Molecule mol)
		{
			// Non-forced form: all the early-return checks of the three-argument overload apply.
			return Sgroup.ConvertFullToInternalSequence(sgroupIn, mol, false);
		}


		/// <summary>
		/// force skips only the first two checks, the class/modification test and the attach-point
		/// geometry test. Crosslink, highlight, ExpandedFlag, stereo and template checks still
		/// apply.
		/// </summary>
		public static Sgroup ConvertFullToInternalSequence(Sgroup sgroupIn, Molecule mol, bool force)
		{
			// check if it is chain structure vs chain abbreviation (follow one direction vs two direction)
			// check if it bond order is correct
			if (!force && (sgroupIn.SuperatomClass.Length <= 0 || !sgroupIn.IsSequenceAbbreviation() || sgroupIn.IsSequenceModified || sgroupIn.IsCysSequence))
			{
				// Groups with an empty class, groups that are not sequence abbreviations, modified
				// sequences and Cys sequences stay expanded unless forced.
				return sgroupIn;
			}

			// A multi-atom residue other than DNA or RNA stays expanded when its two attach points
			// differ vertically by more than a fifth of the average bond length. For example, an
			// average of 1.0 gives a threshold of 0.2, so attach points at y 0.0 and 0.5 keep the
			// full structure.
			if (!force && sgroupIn.AtomCount > 1 && sgroupIn.IsSequenceAbbreviation())
			{ 
				Atom leftAttachPoint = sgroupIn.GetFirstAttachPoint();
				Atom rightAttachPoint = sgroupIn.GetSecondAttachPoint();
				// the bond is chain structure and it need follow two direction to display
				// need display as full sequence structure
				if (sgroupIn.SuperatomClass != CLASS_DNA && sgroupIn.SuperatomClass != CLASS_RNA &&
                    leftAttachPoint != null && rightAttachPoint != null &&
                    Math.Abs(leftAttachPoint.Xyz.y - rightAttachPoint.Xyz.y) > GetAbbrevAverageBondLength(sgroupIn) / 5 )
				{
					return sgroupIn;
				}
			}


			// A crosslinked residue is collapsed only when it has a positive SequenceID and is not
			// modified. The partner found here is used again later for the cyclic dipeptide test.
			var otherCrosslinkedResidue = sgroupIn.GetOtherCrosslinkedResidue();
			if (otherCrosslinkedResidue != null)
			{
				if (sgroupIn.SequenceID <= 0 || sgroupIn.IsSequenceModified)
				{
					return sgroupIn;
				}
			}

			// DisplayName must be filled first, because the template lookup below searches by
			// DisplayName.
			if (sgroupIn.DisplayName == null || sgroupIn.DisplayName.Length <= 0)
			{
				SetDisplayNameAndDisplayMode(sgroupIn);
			}

			// If any atom or bond of the group is part of the molecule's highlight, the group is
			// returned unchanged.
			if (sgroupIn.Molecule != null)
			{
				HighlightInfo highlightInfo = (HighlightInfo)sgroupIn.Molecule.GetChild(HighlightInfo.OTYPE);
				if (highlightInfo != null)
				{
					if (sgroupIn.Atoms != null && sgroupIn.Atoms.Count > 0)
					{
						foreach (Atom node in sgroupIn.Atoms)
						{
							if (highlightInfo.HasChild(node))
							{
								return sgroupIn;
							}
						}
					}
					if (sgroupIn.Bonds != null && sgroupIn.Bonds.Count > 0)
					{
						foreach (Bond node in sgroupIn.Bonds)
						{
							if (highlightInfo.HasChild(node))
							{
								return sgroupIn;
							}
						}
					}
				}
			}

            // && binds tighter than ||, so this admits any multi-atom group, or a single-atom
            // group whose atom is named "Mod". Groups already flagged as expanded are left alone.
            if (sgroupIn.AtomCount > 1 || sgroupIn.AtomCount == 1 && (sgroupIn.Atoms[0] as Atom).Name == "Mod")		// convert left side atoms
			{
				if (!sgroupIn.ExpandedFlag)
				{
					Abbreviation abbrev = null;
					if (StandardAbbreviations != null)
					{
						// Returns unchanged when no template matches DisplayName, or when the
						// template's molecule is mol itself. If the loader is null, abbrev stays
						// null and the code goes straight to replacement without the template
						// checks.
						abbrev = StandardAbbreviations.GetAbbreviationWithDisplayName(sgroupIn.DisplayName, GetOriginalSuperAtomClassName(sgroupIn.SuperatomClass), true);

						// check for whether it is the abbrevlist monomer
						// if it is, no need for apply template
						if (abbrev == null || abbrev.MolFileContent == mol)
						{
							return sgroupIn;
						}
					}
					double originalLinkingPolarity = 0;
					double newLinkingPolarity = 0;
					if (abbrev != null)
					{
						//calculate the linking polarity
						Molecule molFileContent = abbrev.MolFileContent;
						// determine whether the sequence will look the same when flipped, store the result in its SGroup
						if (molFileContent != null)
						{
							// The template's polarity comes from its first sequence-abbreviation
							// Sgroup. The current group's polarity is computed only when the
							// template's is non-zero, because a zero value disables the flip
							// decision below.
							ArrayList childrenOfType = molFileContent.GetChildrenOfType(Sgroup.OTYPE);
							if (childrenOfType != null && childrenOfType.Count > 0)
							{
								foreach (Sgroup sgroup in childrenOfType)
								{
									if (sgroup.IsSequenceAbbreviation())
									{
										originalLinkingPolarity = sgroup.CalculateFlippedVector();
										break;
									}
								}
							}
							if (originalLinkingPolarity != 0)
							{
								newLinkingPolarity = sgroupIn.CalculateFlippedVector();
							}
						}

						// if the current one is customerized D-Pen or Thr, then should not change in convert
						if (sgroupIn.IsNonDefaultStereoSequence)
						{
							return sgroupIn;
						}

						if (sgroupIn.Fragment != null 
                            && sgroupIn.Fragment.StereoFlag.StereoMode != CIP_Descriptor.SMALLMOL_STEREOMODE.UNDEFINED 
                            && molFileContent.StereoFlag.StereoMode != CIP_Descriptor.SMALLMOL_STEREOMODE.UNDEFINED 
                            && sgroupIn.Fragment.StereoFlag.StereoMode != molFileContent.StereoFlag.StereoMode)
						{
							return sgroupIn;
                        }

                        //if this is cyclic peptide, only paste it to canonical form
                        if (otherCrosslinkedResidue != null && IsCyclicDiPeptide(sgroupIn, otherCrosslinkedResidue))
                        {
                            return sgroupIn;
                        }

                    }


				    {
					    // The group's atoms are replaced by a single star atom. UpdateNeeded is
					    // cleared before the molecule's stereo is rebuilt.
					    Sgroup newSgroup = ReplaceAbbreviationWithSingleAtom(sgroupIn, sgroupIn.ParentMoleculePTable.InstanceGetAtomSymbolFromType((int)ELEMENTS.STAR), mol);
						if (mol.StereoFlag != null)
						{
							mol.StereoFlag.UpdateNeeded = false;
							mol.RebuildAndUpdateStereo(false);
						}


						// Flipped only when the two polarities have opposite signs and both exceed
						// FLIP_CUTOFF in magnitude. For example, template above +FLIP_CUTOFF and
						// current below -FLIP_CUTOFF sets the flag. Values inside the band, or
						// with the same sign, leave FlippedFlag as it is; this method never clears
						// it.
						if (newSgroup != null && originalLinkingPolarity != 0 )
						{
							if (originalLinkingPolarity > FLIP_CUTOFF && newLinkingPolarity < -FLIP_CUTOFF) 
							{
								newSgroup.FlippedFlag = true;
							}
							else if (originalLinkingPolarity < -FLIP_CUTOFF && newLinkingPolarity > FLIP_CUTOFF)  
							{
								newSgroup.FlippedFlag = true;
							}
						}
						// The returned group is the replacement, not sgroupIn; callers must use
						// the return value.
						return newSgroup;
					}

				}
			}
			// Reached for single-atom groups not named "Mod" and for groups already flagged as
			// expanded.
			return sgroupIn;
		}

		#region Attachment Point Sgroup
		// Since we no longer save original left attachment atom and right atom (type == 11, maximal type 
		// and type == 1, hydrogen type). We'll directly calculate it according to the leaving atom's reverse direction(left
		// atom to old left, right  atom to old right. if it is vertial, the top atom is left and bottom one right). 
		// We need to make sure if it is findle left and right, the nh and cooh can be poped up correctly.
		public void SetAttachmentPoint(double standardBondLength)
		{
			// check for cross attachment point first. Like 1) right becomes left, 2) left becomes right
			ArrayList attachmentListTemp = GetChildrenOfType(AttachmentPointSgroup.OTYPE);
			// Only leaving atoms outside any sequence are moved. vtemp starts as attachment minus
			// leaving position and is then pushed one standard bond length along x for Left and
			// Right, or along y for Cross, with the sign reversed for reverse-directional
			// sequences. For example, attachment (2,0), leaving (3,0), Left, not reversed gives
			// (-1,0) and then (-2,0).
			if (attachmentListTemp != null)
			{
				foreach (AttachmentPointSgroup aps in attachmentListTemp)
				{
                    Atom attachmentAtom = aps.AttachmentAtom;
                    Atom leavingAtom = aps.LeavingAtom;
                    // AttachmentAtom is read without a null test, so it must be set whenever
                    // LeavingAtom is.
                    if (leavingAtom != null && leavingAtom.GetSequenceParent() == null)
					{
						Point3d vtemp = new Point3d(attachmentAtom.Xyz.x - leavingAtom.Xyz.x,
							attachmentAtom.Xyz.y - leavingAtom.Xyz.y);
						bool reverseDirectionalSequence = IsReverseDirectionalSequence(this);
						if (aps.LeavingGroupPolarity == AttachmentPointSgroup.LeavingGroupPolarityEnum.Left) // left attachment point
						{
							if (reverseDirectionalSequence)
							{
								vtemp.x += standardBondLength;
							}
							else
							{
								vtemp.x -= standardBondLength;
							}
						}
						else if (aps.LeavingGroupPolarity == AttachmentPointSgroup.LeavingGroupPolarityEnum.Right)
						{
							if (reverseDirectionalSequence)
							{
								vtemp.x -= standardBondLength;
							}
							else
							{
								vtemp.x += standardBondLength;
							}
						}
						else if  (aps.LeavingGroupPolarity == AttachmentPointSgroup.LeavingGroupPolarityEnum.Cross)
						{
							if (reverseDirectionalSequence)
							{
								vtemp.y += standardBondLength;
							}
							else
							{
								vtemp.y -= standardBondLength;
							}
						}
                        // The offset is applied through the bond between the two atoms only when
                        // they are directly bonded; otherwise nothing moves.
                        if (leavingAtom.HasBondToAtom(attachmentAtom))
                            TranslateConnectedAtom(leavingAtom, leavingAtom.GetBondTo(attachmentAtom), vtemp.x, vtemp.y, true);
                    }
				}
			}
        }
        #endregion

        #endregion

        #region create cross attachment point
        // "So when we copy and paste sequences to a new location, it doesn¡¯t have the orange heart. 
        // Can you convert those Sgroups to generic sequence when saving as a v3 moldata file? (bond end 
        // must connect to the right or left attachment atom). 
        public static void CreateSequenceCrossAttachmentPoint(Molecule mol)
		{
			// Adds a Cross attachment point to each suitable atom of every multi-atom sequence
			// abbreviation. O, S, Se and N-lists qualify only with exactly one single bond.
			// Nitrogen qualifies when all its bonds are single and it has at most one bond, or the
			// group's Text is not "Arg".
			if (mol.SgroupCount > 0)
			{
				foreach (Sgroup sgroup in mol.Sgroups)
				{
					if (sgroup.IsSequenceAbbreviation() && sgroup.AtomCount > 1)
					{
						foreach (Atom atom in sgroup.Atoms)
						{
							if ( (atom.BondCount <= 2 && 
								(atom.Type == (int)ELEMENTS.OXYGEN || atom.Type == (int)ELEMENTS.SULFUR || atom.Type == (int)ELEMENTS.SELENIUM || atom.IsNOList) &&
								(atom.BondCount == 1 && (atom.Bonds[0] as Bond).Order == Bond.BondTypeEnum.SINGLE))
								|| (atom.Type == (int)ELEMENTS.NITROGEN && atom.HasAllSingleBond && (atom.BondCount <= 1 || sgroup.Text != "Arg") ) )
							{
								// Atoms that already carry an attachment point are skipped, so
								// running this twice adds nothing new.
								if (sgroup.GetAttachmentPointSgroup(atom) == null)
								{
									// The new attachment Sgroup is attached to the sequence group
									// and the molecule before the atom is added. Its ID comes from
									// the sequence group's next free attachment ID.
									AttachmentPointSgroup newAttachmentSgroup = new AttachmentPointSgroup();
									sgroup.AddChild(newAttachmentSgroup);
									mol.AddChild(newAttachmentSgroup);
									newAttachmentSgroup.AddChild(atom);
									newAttachmentSgroup.LeavingGroupID = sgroup.GetNextAttachmentGroupID();
									newAttachmentSgroup.LeavingGroupPolarity = AttachmentPointSgroup.LeavingGroupPolarityEnum.Cross;
								}
							}
						}
					}
				}
			}
		}
		#endregion

		#region Molecules

        /// <summary>
        /// Builds a molecule holding the expanded structures of the modified sequence units of a group modification.
        /// </summary>
        /// <param name="group"></param>
        /// <param name="labelHeight"></param>
        /// <returns>
        /// Here we will not return just the external bonds.
        /// We will return the expanded sequence, 
        /// so the user can modify it independently of the original.
        /// </returns>
        public static Molecule GetGroupModifiedExpandedStructureMol(GroupModification group, double labelHeight)
        {
			// Gathers every modified SequenceUnit's related abbreviation into one molecule,
			// together with its attachment points, atoms, ChemText in stereo groups, other
			// abbreviation parents and bonds. When the unit list is null, an empty molecule is
			// returned without cloning or repositioning.
			Molecule expandedMol = new Molecule();
			ArrayList sequenceLinkList = group.GetChildrenOfType(SequenceUnit.OTYPE);
			if (sequenceLinkList != null)
			{
				foreach (SequenceUnit link in sequenceLinkList)
				{
					if (link.IsModified)
					{
						Sgroup abbreviation = link.RelatedAbbrev; // abbrevs and links are 1-to-1
						expandedMol.AddChild(abbreviation);
						ArrayList attPoints = abbreviation.GetChildrenOfType(AttachmentPointSgroup.OTYPE);
						if (attPoints != null)
						{
							foreach (AttachmentPointSgroup point in attPoints)
							{
								expandedMol.AddChild(point);
							}
						}
						
						foreach (Atom atom in abbreviation.Atoms)
						{
							expandedMol.AddChild(atom);
							ChemText text = atom.GetParent(ChemText.OTYPE) as ChemText;
							if (text != null)
							{
                                StereoGroup stereoGroup = text.GetParent(StereoGroup.OTYPE) as StereoGroup;
								if (stereoGroup != null)
								{
									expandedMol.AddChild(text);
									expandedMol.AddChild(stereoGroup);
								}
							}
							foreach (Sgroup p in atom.GetAbbrevSgroupParents())
								if (p != abbreviation)
									expandedMol.AddChild(p);

							System.Collections.ArrayList attachedBonds = atom.Bonds;
							if (attachedBonds != null)
							{
								foreach (Bond bond in attachedBonds)
								{
									// Bonds not owned by the abbreviation are copied as they are,
									// and the rest of the loop body is skipped for them.
									if (!abbreviation.HasChild(bond))
									{
										expandedMol.AddChild(bond);
										continue;
									}

									// When the neighbour belongs to another sequence, only that
									// atom and the bond are taken, and the walk stops there.
									if (bond.GetOtherAtom(atom).GetSequenceParent() != null)
									{
										Atom otherAtom = bond.GetOtherAtom(atom);    // it is in another superatom
										expandedMol.AddChild(otherAtom);
										expandedMol.AddChild(bond);
										continue;
									}
									else
									{
										expandedMol.AddChild(bond);
									}

									// A neighbour in a leaving group gets a fresh, expanded Sgroup
									// copying the leaving group's Type, class and Text.
									Sgroup leavinggroup = bond.GetOtherAtom(atom).GetLeavingSgroupParent();
									if (leavinggroup != null)
									{
										Sgroup newParent = new Sgroup();
										expandedMol.AddChild(newParent);
										expandedMol.AddChild(bond.GetOtherAtom(atom));
										newParent.Type = leavinggroup.Type;
										newParent.SuperatomClass = leavinggroup.SuperatomClass;
										newParent.Text = leavinggroup.Text;
										newParent.ExpandedFlag = true;
										newParent.AddChild(bond.GetOtherAtom(atom));
									}

									// All atoms reachable through this bond inside the
									// abbreviation are added, with their abbreviation parents and
									// every bond they carry.
									System.Collections.ArrayList connectedAtoms = abbreviation.GetConnectedPartOfAtoms(bond, bond.GetOtherAtom(atom), true);
									expandedMol.AddChild(bond.GetOtherAtom(atom));
									if (connectedAtoms != null)
									{
										foreach (Atom connectedAtom in connectedAtoms)
										{
											expandedMol.AddChild(connectedAtom);
											Sgroup connectedAtomAbbrevSgroup = connectedAtom.GetAbbrevSgroupParent();
											if (connectedAtomAbbrevSgroup != null)
												expandedMol.AddChild(connectedAtomAbbrevSgroup);

											System.Collections.ArrayList connectedAtomBonds = connectedAtom.Bonds;
											if (connectedAtomBonds != null)
											{
												foreach (Bond connectedAtomBond in connectedAtomBonds)
												{
													expandedMol.AddChild(connectedAtomBond);
												}
											}
										}
									}
								}
							}
						}
					}
				}

				// Clone here, to not change the structure of the original GM.

				expandedMol = expandedMol.Clone() as Molecule;


				// Reposition work runs on the clone, so the Sgroups found here belong to the copy.
				ArrayList sgroupsForReposition = expandedMol.GetChildrenOfType(OTYPE);

				// change the bond directions
				if (sgroupsForReposition != null)
				{
                    foreach (Sgroup sgroup in sgroupsForReposition)
                    {
                        if (sgroup.IsSequenceAbbreviation() && sgroup.BondCount > 0)
                        {
                            foreach (Bond bond in sgroup.Bonds)
                            {
                                Atom attachAtom = sgroup.HasChild(bond.GetAtom(0)) ? bond.GetAtom(1) : bond.GetAtom(0);
                                if (!sgroup.HasChild(attachAtom))
                                {
                                    // A neighbour outside the group becomes a star atom unless it
                                    // is a Cross attachment point, sits in a leaving group, or
                                    // belongs to a sequence group present in the copy.
                                    if (!(attachAtom.GetParent(AttachmentPointSgroup.OTYPE) is AttachmentPointSgroup aps) || aps.LeavingGroupPolarity != AttachmentPointSgroup.LeavingGroupPolarityEnum.Cross)
                                    {
                                        if(attachAtom.GetLeavingSgroupParent() == null)
                                        {
                                            if (attachAtom.GetSequenceParent() == null || !sgroupsForReposition.Contains(attachAtom.GetSequenceParent()))
                                            {
                                                attachAtom.Type = (int)ELEMENTS.STAR;
                                            }
                                        }
                                        
                                    }
                                }
                            }
                        }

                        // do reposition for expanded sequence
                        if (sgroup != null && sgroup.IsSequenceAbbreviation() && !sgroup.ExpandedFlag)
                        {
                            // ExpandedFlag is set before repositioning, so each sequence group is
                            // repositioned at most once with labelHeight.
                            sgroup.ExpandedFlag = true;
                            sgroup.RepositionStructureOnExpandContract(true, labelHeight);
                        }
                    }
				}
			}
			return expandedMol;
		}

        /// <summary>
        /// Copies one abbreviation and its surroundings into a new molecule, then clones it.
        /// originalAbbrev is used to find leaving atoms by LeavingGroupID. A null atom list returns
        /// an empty molecule that does not contain abbrev.
        /// </summary>
        public static Molecule GetExpandedStructureMol(Sgroup abbrev, Sgroup originalAbbrev)
        {
            Molecule expandedMol = new Molecule();
            ArrayList atoms = abbrev.Atoms;
            if (atoms == null)
                return expandedMol;

            expandedMol.AddChild(abbrev);
            ArrayList attPoints = abbrev.GetChildrenOfType(AttachmentPointSgroup.OTYPE);
            if (attPoints != null)
            {
                foreach (AttachmentPointSgroup point in attPoints)
                {
                    expandedMol.AddChild(point);
                }
            }

            foreach (Atom atom in atoms)
            {
                expandedMol.AddChild(atom);
                ChemText atomtext = atom.GetParent(ChemText.OTYPE) as ChemText;
                if (atomtext != null)
                {
                    StereoGroup atomstereoGroup = atomtext.GetParent(StereoGroup.OTYPE) as StereoGroup;
                    if (atomstereoGroup != null)
                    {
                        expandedMol.AddChild(atomtext);
                        expandedMol.AddChild(atomstereoGroup);
                    }
                }
                // Unlike the group-modification method, this collects every Sgroup parent of the
                // atom, not only abbreviation parents.
                foreach (Sgroup p in atom.GetParentsOfType(OTYPE))
                    if (p != abbrev)
                        expandedMol.AddChild(p);

                ArrayList tempBonds = atom.Bonds;
                if (tempBonds != null)
                {
                    foreach (Bond tempBond in tempBonds)
                    {
                        // Bonds not owned by abbrev are copied and the rest of the loop body is
                        // skipped for them.
                        if (!abbrev.HasChild(tempBond))
                        {
                            expandedMol.AddChild(tempBond);
                            continue;
                        }

                        if (tempBond.GetOtherAtom(atom).GetSequenceParent() != null)
                        {
                            Atom otherAtom = tempBond.GetOtherAtom(atom);    // it is in another superatom
                            expandedMol.AddChild(otherAtom);
                            expandedMol.AddChild(tempBond);

                            Sgroup seqParent = otherAtom.GetSequenceParent();
                            if (seqParent != null && seqParent.HasChild(tempBond))
                            {
                                // A cross attachment or linker joining two sequences pulls the
                                // whole neighbouring sequence in through AddSequenceToMol.
                                // Otherwise a multi-atom neighbour not yet present is stood in by
                                // a placeholder Sgroup with Text "star" that holds only the
                                // neighbour atom; the post-clone step keys on that text.
                                if (abbrev.IsCrossAttachmentPoint(atom, otherAtom) || seqParent.IsCrossAttachmentPoint(otherAtom, atom) || abbrev.IsSequenceLinker() || seqParent.IsSequenceLinker())
                                {
                                    AddSequenceToMol(expandedMol, seqParent, abbrev);
                                }
                                else if (seqParent.AtomCount > 1 && !expandedMol.HasChild(seqParent))
                                {
                                    Sgroup newSequenceparent = new Sgroup();
                                    expandedMol.AddChild(newSequenceparent);
                                    newSequenceparent.Type = TYPE_ABBREV;
                                    newSequenceparent.Text = "star";
                                    newSequenceparent.ExpandedFlag = true;
                                    newSequenceparent.AddChild(otherAtom);
                                }
                            }

                            continue;
                        }
                        else
                        {
                            expandedMol.AddChild(tempBond);
                        }


                        // If the neighbour is the leaving atom of one of this atom's attachment
                        // points, the parent lookups below use the leaving atom of
                        // originalAbbrev's attachment point with the same LeavingGroupID. The atom
                        // actually added is still the bond's own neighbour.
                        Atom otherAtom2 = tempBond.GetOtherAtom(atom);
                        ArrayList attachmentPointTemp = atom.GetParentsOfType(AttachmentPointSgroup.OTYPE);
                        if (attachmentPointTemp != null)
                        {
                            foreach (AttachmentPointSgroup aps in attachmentPointTemp)
                            {
                                if (aps.LeavingAtom != null && aps.LeavingAtom == otherAtom2)
                                {
                                    AttachmentPointSgroup tmpaps = originalAbbrev.GetAttachmentPointSgroup(aps.LeavingGroupID);
                                    if (tmpaps != null && tmpaps.LeavingAtom != null)
                                    {
                                        otherAtom2 = tmpaps.LeavingAtom;
                                    }
                                }
                            }
                        }

                        // A leaving group found through the mapped atom is recreated as an
                        // expanded Sgroup around the neighbour, copying its Type, class and Text.
                        Sgroup leavinggroup = otherAtom2.GetLeavingSgroupParent();
                        if (leavinggroup != null)
                        {
                            Sgroup newParent = new Sgroup();
                            expandedMol.AddChild(newParent);
                            expandedMol.AddChild(tempBond.GetOtherAtom(atom));
                            newParent.Type = leavinggroup.Type;
                            newParent.SuperatomClass = leavinggroup.SuperatomClass;
                            newParent.Text = leavinggroup.Text;
                            newParent.ExpandedFlag = true;
                            newParent.AddChild(tempBond.GetOtherAtom(atom));
                        }

                        // A neighbour whose mapped atom sits in a sequence is wrapped in its own
                        // "star" placeholder Sgroup.
                        Sgroup sequenceparent = otherAtom2.GetSequenceParent();
                        if (sequenceparent != null)
                        {
                            Sgroup newSequenceparent = new Sgroup();
                            expandedMol.AddChild(newSequenceparent);
                            expandedMol.AddChild(tempBond.GetOtherAtom(atom));
                            newSequenceparent.Type = TYPE_ABBREV;
                            newSequenceparent.Text = "star";
                            newSequenceparent.ExpandedFlag = true;
                            newSequenceparent.AddChild(tempBond.GetOtherAtom(atom));
                        }

                        // Atoms reachable through this bond within abbrev are added together with
                        // their ChemText in stereo groups, their abbreviation and Sgroup parents,
                        // and all of their bonds.
                        ArrayList childrenAtoms = abbrev.GetConnectedPartOfAtoms(tempBond, tempBond.GetOtherAtom(atom), true);

                        expandedMol.AddChild(tempBond.GetOtherAtom(atom));
                        ChemText otherAtomtext = tempBond.GetOtherAtom(atom).GetParent(ChemText.OTYPE) as ChemText;
                        if (otherAtomtext != null)
                        {
                            StereoGroup otherAtomstereoGroup = otherAtomtext.GetParent(StereoGroup.OTYPE) as StereoGroup;
                            if (otherAtomstereoGroup != null)
                            {
                                expandedMol.AddChild(otherAtomtext);
                                expandedMol.AddChild(otherAtomstereoGroup);
                            }
                        }
                        if (childrenAtoms != null)
                        {
                            foreach (Atom childAtom in childrenAtoms)
                            {
                                expandedMol.AddChild(childAtom);
                                ChemText tempChemText = childAtom.GetParent(ChemText.OTYPE) as ChemText;
                                if (tempChemText != null)
                                {
                                    StereoGroup tempStereoGroup = tempChemText.GetParent(StereoGroup.OTYPE) as StereoGroup;
                                    if (tempStereoGroup != null)
                                    {
                                        expandedMol.AddChild(tempChemText);
                                        expandedMol.AddChild(tempStereoGroup);
                                    }
                                }
                                Sgroup childAtomAbbrevSgroup = childAtom.GetAbbrevSgroupParent();
                                if (childAtomAbbrevSgroup != null)
                                    expandedMol.AddChild(childAtomAbbrevSgroup);

                                ArrayList sgroups = childAtom.GetParentsOfType(OTYPE);
                                if (sgroups != null)
                                    foreach (Sgroup parentSgroup in sgroups)
                                        expandedMol.AddChild(parentSgroup);

                                ArrayList atomBonds = childAtom.Bonds;
                                if (atomBonds != null)
                                {
                                    foreach (Bond childAtomBond in atomBonds)
                                    {
                                        expandedMol.AddChild(childAtomBond);
                                    }
                                }
                            }
                        }

                    }
                }
            }

            // Clone here, to not change the structure of the original GM.

            expandedMol = expandedMol.Clone() as Molecule;

            // convert attach point atoms outside the main abbreviation to star atoms
            Sgroup abbrevSgroup = expandedMol.GetMainAbbrev();

            // In the clone, an outside atom that is not a Cross attachment point and sits in a
            // "star" placeholder becomes a star atom and loses the placeholder. Any "star"
            // placeholder on the other end of the bond is destroyed as well.
            if (abbrevSgroup != null && abbrevSgroup.BondCount > 0)
            {
                foreach (Bond bond in abbrevSgroup.Bonds)
                {
                    Atom attachAtom = abbrevSgroup.HasChild(bond.GetAtom(0)) ? bond.GetAtom(1) : bond.GetAtom(0);
                    if (!abbrevSgroup.HasChild(attachAtom))
                    {
                        if (!(attachAtom.GetParent(AttachmentPointSgroup.OTYPE) is AttachmentPointSgroup aps) || aps.LeavingGroupPolarity != AttachmentPointSgroup.LeavingGroupPolarityEnum.Cross)
                        {
                            if (attachAtom.GetAbbrevSgroupParent() != null && attachAtom.GetAbbrevSgroupParent().Text == "star")
                            {
                                attachAtom.Type = (int)ELEMENTS.STAR;
                                attachAtom.GetAbbrevSgroupParent().Destroy();
                            }
                        }
                    }

                    if (attachAtom.GetAbbrevSgroupParent() != null && attachAtom.GetAbbrevSgroupParent().Text == "star")
                    {
                        attachAtom.GetAbbrevSgroupParent().Destroy();
                    }
                }
            }
            else
            {
                // create missing aminoacid 
                var sgroups = expandedMol.GetChildrenOfType(Sgroup.OTYPE);
                // Without a bonded main abbreviation, every single-atom sequence group in the copy
                // is first expanded to its full structure. The list was taken before these calls,
                // so groups they add are not visited.
                if (sgroups != null)
                {
                    for (var idx = 0; idx < sgroups.Count; idx++)
                    {
                        var sg = sgroups[idx] as Sgroup;
                        if (sg.IsSequenceAbbreviation() && sg.AtomCount <= 1)
                        {
                            Sgroup.ConvertInternalToFullSequence(sg, expandedMol);
                        }
                    }
                }

                // Attach atoms outside every sequence group in the list become star atoms, except
                // atoms whose Type is 1, and any "star" placeholder around them is destroyed.
                if (sgroups != null)
                {
                    foreach (Sgroup sg in sgroups)
                    {
                        if (sg.IsSequenceAbbreviation() && sg.BondCount > 0)
                        {
                            foreach (Bond bond in sg.Bonds)
                            {
                                Atom attachAtom = sg.HasChild(bond.GetAtom(0)) ? bond.GetAtom(1) : bond.GetAtom(0);
                                if (!HasSeqChild(sgroups, sg, attachAtom) && attachAtom.Type != 1)
                                {
                                    attachAtom.Type = (int)ELEMENTS.STAR;
                                    if (attachAtom.GetAbbrevSgroupParent() != null && attachAtom.GetAbbrevSgroupParent().Text == "star")
                                    {
                                        attachAtom.GetAbbrevSgroupParent().Destroy();
                                    }
                                }
                            }
                        }
                    }
                }
            }

            // The returned molecule is the clone, so edits to it do not alter the source
            // structure.
            return expandedMol;
        }

        #endregion
    }
}
