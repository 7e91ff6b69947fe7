/*
 * Models a span of a biopolymer sequence, from a start unit to a stop unit, with its type, name
 * and color kept as node properties. It also converts such spans to and from DAT sgroups in a
 * saved molecule. Loading goes through CreateChainFromData, which parses semicolon-separated tags
 * and values, falls back to CreateChainFromData_OldFormat when no type tag is present, and links
 * the new chain to its molecule and sequence. Saving goes the other way in CreateChainData and
 * CreateChainDataForSketch, which collect the atoms of every unit in the span and also write group
 * modifications. Static lists shared by every caller hold the type choices offered per sequence
 * class, and two comparers order chain lists after reversed chains are flipped.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using CALSARIX.Draw.Nodes;
using CALSARIX.Draw.Utils;
using CALSARIX.Draw.Rendering;

namespace CALSARIX.Draw.Chemistry
{
	[System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)] 
	public class Chain : CALSARIX.Draw.Chemistry.TwoEndFeature
	{
        /// <summary>
        /// Node type key passed to the base constructor; GetChildrenOfType(Chain.OTYPE) uses it to
        /// find every chain under a molecule.
        /// </summary>
        public static NodeProperty OTYPE = NodeProperty.Create("chain");

        /// <summary>
        /// typeListUI and typeList are parallel lists: the display label at an index pairs with the
        /// stored type value at the same index, e.g. "Signal Peptide" with "CHAIN:signal peptide".
        /// InitializeChainTypeLists rebuilds both for one sequence class at a time.
        /// </summary>
        public static ArrayList typeListUI = new ArrayList();
        public static ArrayList typeList = new ArrayList();
        /// <summary>
        /// Per-class caches are filled once, on the first InitializeChainTypeLists call for that
        /// class, and are then copied into the shared lists on every later call.
        /// </summary>
        public static ArrayList typeListUI_AA = new ArrayList();
        public static ArrayList typeList_AA = new ArrayList();
        public static ArrayList typeListUI_DNA = new ArrayList();
        public static ArrayList typeList_DNA = new ArrayList();
        public static ArrayList typeListUI_RNA = new ArrayList();
        public static ArrayList typeList_RNA = new ArrayList();

        // chain type list status
        public static int SEQUENCE_TYPE_AA = 1;
        public static int SEQUENCE_TYPE_DNA = 2;
        public static int SEQUENCE_TYPE_RNA = 4;
        /// <summary>
        /// Bitmask of the classes whose caches are filled, built from the flags 1, 2 and 4, while
        /// typeListStatus_curr holds only the flag of the class loaded last. For example, loading
        /// AA and then DNA leaves 3 here and 2 in typeListStatus_curr.
        /// </summary>
        public static int typeListStatus = 0;
        public static int typeListStatus_curr = 0;

        /// <summary>
        /// These are bare type names; stored Type values carry TYPE_PREFIX in front, as in
        /// "CHAIN:peptide".
        /// </summary>
        public const string TYPE_CHAIN = "chain";
        public const string TYPE_PEPTIDE = "peptide";
        public const string TYPE_PROPEPTIDE = "propeptide";
        public const string TYPE_SIGNAL_PEPTIDE = "signal peptide";
        public const string TYPE_TRANSIT_PEPTIDE = "transit peptide";
        /// <summary>
        /// Substring that marks a chain as temporary through IsTemporaryType; SortChain puts it in
        /// Type while it swaps a chain's ends.
        /// </summary>
        public const string TYPE_TEMP = "Temporary";
        public const string TYPE_PREFIX = "CHAIN:";


        // Property values
        public static NodeProperty CHAIN_TYPE = NodeProperty.Create("chain type");
        public static NodeProperty CHAIN_NAME = NodeProperty.Create("chain name");
        public static NodeProperty CHAIN_COLOR = NodeProperty.Create("chain color");
        
        public static NodeProperty BOXHEIGHT = NodeProperty.Create("box height");

        /// <summary>
        /// Rebuilds the shared typeListUI and typeList for one sequence class, "AA", "DNA" or
        /// "RNA". Any other string leaves both lists empty and the status fields unchanged.
        /// sequenceClass must not be null.
        /// </summary>
        public static void InitializeChainTypeLists(string sequenceClass)
        {
            // Both shared lists are cleared using the label count, so they must stay the same
            // length, which every branch below keeps by adding entries in pairs.
            int count = typeListUI.Count;
            if (count > 0)
            {
                typeListUI.RemoveRange(0, count);
                typeList.RemoveRange(0, count);
            }
            if (sequenceClass.Equals("AA"))
            {
                // The bit test fills a class cache only once; without it, each call would append
                // another copy of the nine entries. Calling with "AA" twice gives nine labels both
                // times.
                if (typeListStatus == 0 || (typeListStatus & SEQUENCE_TYPE_AA) != SEQUENCE_TYPE_AA)
                {
                    typeListUI_AA.Add("Active site");
                    typeListUI_AA.Add("Chain");
                    typeListUI_AA.Add("Custom");
                    typeListUI_AA.Add("Lipid binding region");
                    typeListUI_AA.Add("Peptide");
                    typeListUI_AA.Add("Propeptide");
                    typeListUI_AA.Add("Region of interest");
                    typeListUI_AA.Add("Signal Peptide");
                    typeListUI_AA.Add("Transit Peptide");
                    typeList_AA.Add(TYPE_PREFIX + "active site");
                    typeList_AA.Add(TYPE_PREFIX + "chain");
                    typeList_AA.Add(TYPE_PREFIX + "custom");
                    typeList_AA.Add(TYPE_PREFIX + "lipid binding region");
                    typeList_AA.Add(TYPE_PREFIX + "peptide");
                    typeList_AA.Add(TYPE_PREFIX + "propeptide");
                    typeList_AA.Add(TYPE_PREFIX + "region of interest");
                    typeList_AA.Add(TYPE_PREFIX + "signal peptide");
                    typeList_AA.Add(TYPE_PREFIX + "transit peptide");
				}

                // The combined lists get the cached entries whether they were just built or
                // reused.
                typeListUI.AddRange(typeListUI_AA);
                typeList.AddRange(typeList_AA);
                typeListStatus |= SEQUENCE_TYPE_AA;
                typeListStatus_curr = SEQUENCE_TYPE_AA;
            }
            else if (sequenceClass.Equals("DNA"))
            {
                if (typeListStatus == 0 || (typeListStatus & SEQUENCE_TYPE_DNA) != SEQUENCE_TYPE_DNA)
                {
                    typeListUI_DNA.Add("Chain");
                    typeListUI_DNA.Add("Custom");
                    typeListUI_DNA.Add("Exon");
                    typeListUI_DNA.Add("Gene");
                    typeListUI_DNA.Add("Intron");
                    typeListUI_DNA.Add("Start codon");
                    typeListUI_DNA.Add("Stop codon");
                    typeListUI_DNA.Add("Telomere");
                    typeListUI_DNA.Add("Twintron");
                    typeList_DNA.Add(TYPE_PREFIX + "chain");
                    typeList_DNA.Add(TYPE_PREFIX + "custom");
                    typeList_DNA.Add(TYPE_PREFIX + "exon");
                    typeList_DNA.Add(TYPE_PREFIX + "gene");
                    typeList_DNA.Add(TYPE_PREFIX + "intron");
                    typeList_DNA.Add(TYPE_PREFIX + "start codon");
                    typeList_DNA.Add(TYPE_PREFIX + "stop codon");
                    typeList_DNA.Add(TYPE_PREFIX + "telomere");
                    typeList_DNA.Add(TYPE_PREFIX + "twintron");
				}

                typeListUI.AddRange(typeListUI_DNA);
                typeList.AddRange(typeList_DNA);
                // Works the same way as the AA branch: this class's bit is added without clearing
                // the others, and DNA becomes the current class.
                typeListStatus |= SEQUENCE_TYPE_DNA;
                typeListStatus_curr = SEQUENCE_TYPE_DNA;
            }
            else if (sequenceClass.Equals("RNA"))
            {
                if (typeListStatus == 0 || (typeListStatus & SEQUENCE_TYPE_RNA) != SEQUENCE_TYPE_RNA)
                {
                    typeListUI_RNA.Add("Chain");
                    typeListUI_RNA.Add("Custom");
                    typeListUI_RNA.Add("mRNA");
                    typeListUI_RNA.Add("UTR");
                    typeList_RNA.Add(TYPE_PREFIX + "Chain");
                    typeList_RNA.Add(TYPE_PREFIX + "Custom");
                    typeList_RNA.Add(TYPE_PREFIX + "mRNA");
                    typeList_RNA.Add(TYPE_PREFIX + "UTR");
				}

                typeListUI.AddRange(typeListUI_RNA);
                typeList.AddRange(typeList_RNA);
                typeListStatus |= SEQUENCE_TYPE_RNA;
                typeListStatus_curr = SEQUENCE_TYPE_RNA;
            }
        }

        /// <summary>
        /// Scans the chain's sequence in order and returns the superatom class of the first unit
        /// whose abbreviation class is "AA", "DNA" or "RNA", skipping null or other classes. It
        /// returns "" for a null chain or when no unit matches. The result has the form
        /// InitializeChainTypeLists expects.
        /// </summary>
        public static string SequenceClassForChainTools(Chain chain)
        {
            if (chain != null)
            {
                Sequence seq = chain.Sequence;
                int seqCount = seq.SequenceList.Count;
                string seqClass = null;
                for (int i = 0; i < seqCount; i++)
                {
                    seqClass = seq.SequenceList[i].RelatedAbbrev.SuperatomClass;
                    if (seqClass != null)
                    {
                        if (seqClass.Equals("AA") || seqClass.Equals("DNA") || seqClass.Equals("RNA"))
                        {
                            return seqClass;
                        }
                    }
                }
            }
            return "";
        }

        #region Properties
        /// <summary>
        /// Stored as a node property rather than a field, and skipped by XML serialization. Values
        /// normally start with TYPE_PREFIX, which the load methods add when it is missing.
        /// </summary>
        [System.Xml.Serialization.XmlIgnore]
        public string Type
        {
            get
            {
                return GetStringProperty(CHAIN_TYPE);
            }
            set
            {
                SetProperty(CHAIN_TYPE, value);
            }
        }

        [System.Xml.Serialization.XmlIgnore]
        public string Name
        {
            get
            {
                return GetStringProperty(CHAIN_NAME);
            }
            set
            {
                SetProperty(CHAIN_NAME, value);
            }
        }

        /// <summary>
        /// Kept as text exactly as it is read from or written to the semicolon-separated data.
        /// </summary>
        [System.Xml.Serialization.XmlIgnore]
        public string Color
        {
            get
            {
                return GetStringProperty(CHAIN_COLOR);
            }
            set
            {
                SetProperty(CHAIN_COLOR, value);
            }
        }
        

        // For internal use - to help with rendering of chain regions.
        [System.Xml.Serialization.XmlIgnore]
        public double BoxHeight
        {
            get
            {
                return GetDoubleProperty(BOXHEIGHT);
            }
            set
            {
                SetProperty(BOXHEIGHT, value);
            }
        }


        /// <summary>
        /// True when Type equals "CHAIN:chain" or "CHAIN:peptide", ignoring case. So
        /// "CHAIN:Peptide" counts, but "CHAIN:propeptide" does not.
        /// </summary>
        public bool IsMainType
        {
            get
            {
                return (String.Compare(this.Type, "CHAIN:chain", true)==0 || String.Compare(this.Type, "CHAIN:peptide", true)==0);
            }
        }

        /// <summary>
        /// Uses a substring test, so any type containing "Temporary" qualifies; Type must not be
        /// null here.
        /// </summary>
        public bool IsTemporaryType
        {
            get
            {
                return (this.Type.Contains(Chain.TYPE_TEMP));
            }
        }

        /// <summary>
        /// The difference of the end units' Index values, or 0 if either end is missing. A chain
        /// from Index 3 to 7 has length 4, and a reversed chain gives a negative value until
        /// SortChain flips it.
        /// </summary>
        public int Length
        {
            get
            {
                if (this.Start != null && this.Stop != null)
                {
                    return this.Stop.Index - this.Start.Index;
                }
                return 0;
            }
        }

        #endregion

        #region Constructors
        public Chain()
            : base(OTYPE)
		{
            this.writeToSketch = false;
		}

		/// <summary>
		/// Start is assigned before Stop because Start is read as the first unit child and Stop as
		/// the second.
		/// </summary>
		public Chain(SequenceUnit nTerminal, SequenceUnit cTerminal)
            : this()
		{
            Start = nTerminal;
            Stop = cTerminal;
		}
        #endregion

        #region Clone
        /// <summary>
        /// Builds an empty Chain and calls CopyProperties on it with this chain as the argument,
        /// leaving the copying to the base class.
        /// </summary>
        public override Object Clone()
        {
            Chain newObj = new Chain();
            newObj.CopyProperties(this);
            return newObj;
        }

        /// <summary>
        /// Does nothing unless the argument is a Chain; otherwise the base class does all the
        /// copying.
        /// </summary>
        public override void CopyProperties(CALSARIX.Draw.Nodes.Node newObj)
        {
            if (!(newObj is Chain))
                return;

            base.CopyProperties(newObj);
        }
        #endregion

		/// <summary>
		/// Rebuilds one chain from a DAT sgroup. The type text, with TYPE_PREFIX removed, supplies
		/// semicolon-separated tags, and DataText supplies the values in the same order. Any
		/// exception, including one from CreateChainFromData_OldFormat, is logged and turns into a
		/// null result, as does a chain whose ends cannot be resolved.
		/// </summary>
		public static Chain CreateChainFromData(Sgroup chainDataSgroup, Molecule mol)
		{
			try
			{
				string fullText = chainDataSgroup.GetTypeNonStructDiff();
                if (fullText.StartsWith(TYPE_PREFIX))
                    fullText = fullText.Substring(TYPE_PREFIX.Length);

                // Tags and values pair by position. For example, tags "type;name;color;sketch"
                // with values "peptide;P1;red;3-10" give cType "peptide", cName "P1", cColor "red"
                // and the index text "3" and "10". Fewer values than tags throws, which ends in
                // the catch below.
                string[] tags = fullText.Split(new char[] { ';' });
                string[] values = chainDataSgroup.DataText.Split(new char[] { ';' });

                string tag, value;
				string type = "";
				string sketch = "";
				string cType = "";
				string cName = "";
				string cColor = "";
				string indexes1 = "";
				string indexes2 = "";

				for (int i=0; i<tags.Length; ++i)
				{
					tag = tags[i];
					value = values[i];

                    // The type and sketch variables only record that the tag was seen, for the
                    // branch checks below; unknown tags are ignored.
                    if (tag.Equals("type"))
                    {
                        type = tag;
                        cType = value;
                    }
                    else if (tag.Equals("name"))
                    {
                        cName = value;
                    }
                    else if (tag.Equals("color"))
                    {
                        cColor = value;
                    }
                    else if (tag.Equals("sketch"))
                    {
                        sketch = tag;
                        // A sketch value must split into exactly two parts; otherwise the index
                        // strings stay empty and int.Parse below throws.
                        string[] indexes = value.Split(new char[] { '-' });
                        if (indexes.Length == 2)
                        {
                            indexes1 = indexes[0];
                            indexes2 = indexes[1];
                        }
                    }
				}

                // old format
                if (type.Equals(""))
                {
                    return CreateChainFromData_OldFormat(chainDataSgroup, mol);
                }
                else if (sketch.Equals("sketch"))
                {
                    // Sketch indexes are 1-based serial numbers, so "3-10" becomes positions 2 and
                    // 9 in the sequence list.
                    int iStart = int.Parse(indexes1) - 1;
                    int iStop = int.Parse(indexes2) - 1;

                        // The sequence is found through the first atom child of the data sgroup
                        // and the abbreviation sgroup that holds that atom.
                        Atom firstAtom = chainDataSgroup.GetChild(Atom.OTYPE) as Atom;
                        if (firstAtom != null)
                        {
                            Sgroup abbrevSgroup = firstAtom.GetAbbrevSgroupParent();
                            if (abbrevSgroup != null && abbrevSgroup.RelatedSeqUnit != null)
                            {
                                Sequence seq = abbrevSgroup.RelatedSeqUnit.Sequence;
                                // Both positions must be below the list count; otherwise no chain
                                // is made and null is returned.
                                if (seq.SequenceList.Count > iStart && seq.SequenceList.Count > iStop)
                                {
                                    SequenceUnit start = seq.SequenceList[iStart];
                                    SequenceUnit stop = seq.SequenceList[iStop];
                                    if (start != null && stop != null)
                                    {
                                        // The chain joins the molecule, gets its ends with Start
                                        // before Stop, and is registered with its sequence through
                                        // AddChain. A type read as "peptide" is stored as
                                        // "CHAIN:peptide".
                                        Chain chain = new Chain();
                                        mol.AddChild(chain);
                                        chain.Start = start;
                                        chain.Stop = stop;
                                        chain.Sequence = seq;
                                        chain.Type = cType;
                                        if (!chain.Type.StartsWith(TYPE_PREFIX))
                                            chain.Type = TYPE_PREFIX + chain.Type;
                                        chain.Name = cName;
                                        chain.Color = cColor;
                                        seq.AddChain(chain);

                                        return chain;
                                    }
                                }
                            }

                        }


            }
            else
            {
                            // Without a sketch tag, the ends come from the sgroup's start and end
                            // abbreviations and their related sequence units, and the sequence is
                            // taken from the start unit.
                            Sgroup startAbbrevSgroup = chainDataSgroup.GetStartAbbreviation();
                            Sgroup endAbbrevSgroup = chainDataSgroup.GetEndAbbreviation();
                            if (startAbbrevSgroup != null && endAbbrevSgroup != null)
                            {
                                SequenceUnit start = startAbbrevSgroup.RelatedSeqUnit;
                                SequenceUnit stop = endAbbrevSgroup.RelatedSeqUnit;

                                if (start != null && stop != null)
                                {
                                    Sequence seq = start.Sequence;

                                    if (seq != null)
                                    {
                                        Chain chain = new Chain();
                                        mol.AddChild(chain);
                                        chain.Start = start;
                                        chain.Stop = stop;
                                        chain.Sequence = seq;
                                        chain.Type = cType;
                                        if (!chain.Type.StartsWith(TYPE_PREFIX))
                                            chain.Type = TYPE_PREFIX + chain.Type;
                                        chain.Name = cName;
                                        chain.Color = cColor;
                                        seq.AddChain(chain);

                                        return chain;
                                    }
                                }
                            }
            }
            }

			catch (System.Exception e)
			{
				CALSARIX.Draw.Utils.Log.Error(e);
			}

			return null;
		}


		/// <summary>
		/// Reads the older layout, where the type text holds either the type followed by "Sketch:"
		/// and 1-based positions, or only the type, and DataText holds the name. No color is read,
		/// and this method has no catch of its own.
		/// </summary>
		public static Chain CreateChainFromData_OldFormat(Sgroup chainDataSgroup, Molecule mol)
		{
			string fullText = chainDataSgroup.GetTypeNonStructDiff();

			if (fullText.Contains("Sketch:"))
			{
				// The type is the text before "Sketch:", and the positions follow its seven
				// characters. For example, "CHAIN:chainSketch:1-25" gives type "CHAIN:chain" and
				// positions 0 and 24.
				int indPos = fullText.IndexOf("Sketch:");

				string cType = fullText.Substring(0, indPos);
				string indexes = fullText.Substring(indPos + 7);

				int indexFirst = int.Parse(indexes.Substring(0, indexes.IndexOf("-"))) - 1; // convert from serial number to index
				int indexLast = int.Parse(indexes.Substring(indexes.IndexOf("-") + 1)) - 1;

				// The sequence is reached through the abbreviation sgroup of the first atom child,
				// as in the newer sketch branch.
				Sgroup abbrevSgroup = (chainDataSgroup.GetChild(Atom.OTYPE) as Atom).GetAbbrevSgroupParent();
				if (abbrevSgroup != null && abbrevSgroup.RelatedSeqUnit != null)
				{
					Sequence seq = abbrevSgroup.RelatedSeqUnit.Sequence;
					if (seq.SequenceList.Count > indexFirst && seq.SequenceList.Count > indexLast)
					{
						SequenceUnit start = seq.SequenceList[indexFirst];
						SequenceUnit stop = seq.SequenceList[indexLast];
						if (start != null && stop != null)
						{
							Chain chain = new Chain();
							mol.AddChild(chain);
							chain.Start = start;
							chain.Stop = stop;
							chain.Sequence = seq;
							// On this branch the prefix is added to the type when missing.
							chain.Type = cType;
							if (!chain.Type.StartsWith(TYPE_PREFIX))
								chain.Type = TYPE_PREFIX + chain.Type;
							chain.Name = chainDataSgroup.DataText;
							seq.AddChain(chain);

							return chain;
						}
					}
				}
			}
			else
			{
				// Without positions, the ends come from the start and end abbreviations, and the
				// whole type text becomes the chain type.
				Sgroup startAbbrevSgroup = chainDataSgroup.GetStartAbbreviation();
				Sgroup endAbbrevSgroup = chainDataSgroup.GetEndAbbreviation();
				if (startAbbrevSgroup != null && endAbbrevSgroup != null)
				{
					SequenceUnit start = startAbbrevSgroup.RelatedSeqUnit;
					SequenceUnit stop = endAbbrevSgroup.RelatedSeqUnit;

					if (start != null && stop != null)
					{
						Sequence seq = start.Sequence;
						if (seq != null)
						{
							Chain chain = new Chain();
							mol.AddChild(chain);
							chain.Start = start;
							chain.Stop = stop;
							chain.Sequence = seq;
							chain.Type = chainDataSgroup.GetTypeNonStructDiff();
                            if (!chain.Type.StartsWith(TYPE_PREFIX))
                                chain.Type = TYPE_PREFIX + chain.Type;
							chain.Name = chainDataSgroup.DataText;
							seq.AddChain(chain);

							return chain;
						}
					}
				}
			}
			return null;
		}


        /// <summary>
        /// Writes one DAT sgroup per chain into molToSave, holding the atoms of every unit in the
        /// chain and the data "type;name;color". It also writes one DAT sgroup per group
        /// modification that has at least two units. Each chain's Type must start with TYPE_PREFIX,
        /// because its first six characters are removed without a check.
        /// </summary>
        public static void CreateChainData(Molecule molecule, Molecule molToSave)
        {
            // Chain
            ArrayList chainList = molecule.GetChildrenOfType(Chain.OTYPE);
            if (chainList != null)
            {
                foreach (Chain chain in chainList)
                {
                    Sgroup chainSgroup = new Sgroup();
                    chainSgroup.Type = "DAT";
                    chainSgroup.Coordinate = new Point3d();
                    molToSave.AddChild(chainSgroup);

                    // A chain whose ends are missing or lie in different sequences yields null
                    // here and gets an sgroup with no atoms.
                    ArrayList atomList = GetChainAtoms(chain);
                    if (atomList != null)
                    {
                        foreach (Atom atom in atomList)
                        {
                            chainSgroup.AddChild(atom);
                        }
                    }
                    // CaldaDex-specific properties
                    chainSgroup.FieldDescription = "SMMX:CHAIN:type;name;color";
                    string cType = chain.Type.Remove(0, TYPE_PREFIX.Length);
                    // For example, Type "CHAIN:Signal Peptide", Name "S1" and Color "blue" give
                    // "signal peptide;S1;blue".
                    chainSgroup.DataText = cType.ToLower() + ";" + chain.Name + ";" + chain.Color;
                }
            }

            // Group modification
            ArrayList groupModList = molecule.GetChildrenOfType(GroupModification.OTYPE);
            if (groupModList != null)
            {
                foreach (GroupModification groupMod in groupModList)
                {
                    ArrayList resList = groupMod.GetChildrenOfType(SequenceUnit.OTYPE);
                    // Groups with fewer than two units are skipped, matching GroupModification,
                    // which gives up once only one unit remains.
                    if (resList != null && resList.Count >= 2)
                    {
                        Sgroup groupSgroup = new Sgroup();
                        groupSgroup.Type = "DAT";
                        groupSgroup.Coordinate = new Point3d();
                        molToSave.AddChild(groupSgroup);

                        foreach (SequenceUnit unit in resList)
                        {
                            Sgroup abbrevSgroup = unit.RelatedAbbrev;
                            if (abbrevSgroup != null)
                            {
                                groupSgroup.AddArrayListOfChildren(Atom.OTYPE, abbrevSgroup.Atoms, true);
                            }
                        }

                        // CaldaDex-specific properties
                        groupSgroup.FieldDescription = "SMMX:group";
                        groupSgroup.DataText = "group";
                    }
                }
            }            
        }

        /// <summary>
        /// Produces the same output as CreateChainData, except that each chain's data ends with its
        /// 1-based start and stop positions, which the sketch branch of CreateChainFromData reads
        /// back. Both ends must be set, since their SequenceIndex is read unconditionally.
        /// </summary>
        public static void CreateChainDataForSketch(Molecule molecule, Molecule molToSave)
        {
            // Chain
            ArrayList chainList = molecule.GetChildrenOfType(Chain.OTYPE);
            if (chainList != null)
            {
                foreach (Chain chain in chainList)
                {
                    Sgroup chainSgroup = new Sgroup();
                    chainSgroup.Type = "DAT";
                    chainSgroup.Coordinate = new Point3d();
                    molToSave.AddChild(chainSgroup);

                    ArrayList atomList = GetChainAtoms(chain);
                    if (atomList != null)
                    {
                        foreach (Atom atom in atomList)
                        {
                            chainSgroup.AddChild(atom);
                        }
                    }
                    // CaldaDex-specific properties
                    chainSgroup.FieldDescription = "SMMX:CHAIN:type;name;color;sketch";
                    string cType = chain.Type.Remove(0, TYPE_PREFIX.Length);
                    // For example, ends at SequenceIndex 2 and 9 add "3-10", and loading subtracts
                    // one again to reach 2 and 9.
                    chainSgroup.DataText = cType.ToLower() + ";" + chain.Name + ";" + chain.Color + ";"
                        + (chain.Start.SequenceIndex + 1)+ "-" + (chain.Stop.SequenceIndex + 1); 
                }
            }

            // Group modification
            ArrayList groupModList = molecule.GetChildrenOfType(GroupModification.OTYPE);
            if (groupModList != null)
            {
                foreach (GroupModification groupMod in groupModList)
                {
                    ArrayList resList = groupMod.GetChildrenOfType(SequenceUnit.OTYPE);
                    if (resList != null && resList.Count >= 2)
                    {
                        Sgroup groupSgroup = new Sgroup();
                        groupSgroup.Type = "DAT";
                        groupSgroup.Coordinate = new Point3d();
                        molToSave.AddChild(groupSgroup);

                        foreach (SequenceUnit unit in resList)
                        {
                            Sgroup abbrevSgroup = unit.RelatedAbbrev;
                            if (abbrevSgroup != null)
                            {
                                groupSgroup.AddArrayListOfChildren(Atom.OTYPE, abbrevSgroup.Atoms, true);
                            }
                        }

                        // CaldaDex-specific properties
                        groupSgroup.FieldDescription = "SMMX:group";
                        groupSgroup.DataText = "group";
                    }
                }
            }            
        }

        /// <summary>
        /// Collects the atoms of every unit from Start to Stop inclusive, walking the sequence by
        /// SequenceIndex and skipping units with no abbreviation or no atoms. Returns null when
        /// either end is missing or the ends lie in different sequences; a start after the stop
        /// gives an empty list.
        /// </summary>
        private static ArrayList GetChainAtoms(Chain chain)
        {
            SequenceUnit unitStart = chain.Start;
            SequenceUnit unitStop = chain.Stop;
            Sequence seq = unitStart != null ? unitStart.Sequence : null;
            if (unitStart != null && unitStop != null && seq != null 
                && seq == unitStop.Sequence)
            {
                ArrayList atomList = new ArrayList();
                for (int i = unitStart.SequenceIndex; i <= unitStop.SequenceIndex; i++)
                {
                    SequenceUnit unit = seq.SequenceList[i];
                    if (unit != null)
                    {
                        Sgroup abbrevSgroup = unit.RelatedAbbrev;
                        if (abbrevSgroup != null && abbrevSgroup.AtomCount > 0)
                        {
                            atomList.AddRange(abbrevSgroup.Atoms);
                        }
                    }
                }

                return atomList;
            }
            return null;
        }

        /// <summary>
        /// Flips every chain whose Start lies after its Stop, then sorts the list in place by
        /// ascending start, with longer chains first when starts are equal. An empty list is left
        /// untouched.
        /// </summary>
        public static void SortChain(ArrayList chainList)
        {
            if (chainList.Count > 0)
            {
                foreach (Chain chain in chainList)
                {
                    if (chain.Start != null && chain.Stop != null && chain.Start.Index > chain.Stop.Index)
                    {
                        SequenceUnit start = chain.Start;
                        SequenceUnit stop = chain.Stop;
                        string origType = chain.Type;
                        // TYPE_TEMP makes IsTemporaryType true, so LostWillToLiveAfterLosingChild
                        // answers false for this chain while it has fewer than two units. The
                        // original type is put back afterwards.
                        chain.Type = TYPE_TEMP;
                        chain.RemoveAllChildren();
                        // With no children left, setting Start adds the old stop as the first
                        // unit, and setting Stop adds the old start as the second.
                        chain.Start = stop;
                        chain.Stop = start;
                        chain.Type = origType;
                    }
                }
                chainList.Sort(new ChainComparer());
            }
        }

        /// <summary>
        /// Flips reversed chains as SortChain does, then sorts by descending length and then by
        /// descending start.
        /// </summary>
        public static void SortChainByLengthStartStopIndexes(ArrayList chainList)
        {
            if (chainList.Count > 0)
            {
                foreach (Chain chain in chainList)
                {
                    if (chain.Start != null && chain.Stop != null && chain.Start.Index > chain.Stop.Index)
                    {
                        SequenceUnit start = chain.Start;
                        SequenceUnit stop = chain.Stop;
                        string origType = chain.Type;
                        chain.Type = TYPE_TEMP;
                        chain.RemoveAllChildren();
                        chain.Start = stop;
                        chain.Stop = start;
                        chain.Type = origType;
                    }
                }
                chainList.Sort(new ChainComparerDescendingHelper());
            }
        }


        /// <summary>
        /// Orders by Start.Index, and on equal starts puts the larger Stop.Index first. Chains
        /// (2,9) and (2,5) compare as 9 - 5 = 4 when (2,5) is passed first, so (2,9) sorts ahead. A
        /// chain missing an end compares equal to anything.
        /// </summary>
        private class ChainComparer : IComparer
        {
            public int Compare(Object o1, Object o2)
            {
                if ((o1 as Chain).Start == null || (o1 as Chain).Stop == null || (o2 as Chain).Start == null || (o2 as Chain).Stop== null)
                    return 0;

                int diff = (o1 as Chain).Start.Index - (o2 as Chain).Start.Index;
                if (diff == 0)
                    return (o2 as Chain).Stop.Index - (o1 as Chain).Stop.Index;
                return diff;
            }
        }

        /// <summary>
        /// A chain missing an end compares equal to anything. Between lengths 5 and 3, the length-5
        /// chain comes first; on equal lengths, a chain starting at 6 precedes one starting at 2.
        /// </summary>
        private class ChainComparerDescendingHelper : IComparer
        {
            public int Compare(Object o1, Object o2)
            {
                if ((o1 as Chain).Start == null || (o1 as Chain).Stop == null ||
                    (o2 as Chain).Start == null || (o2 as Chain).Stop == null)
                    return 0;

                Chain c1 = o1 as Chain;
                Chain c2 = o2 as Chain;

                if (c1.Length < c2.Length)
                    return 1;
                if (c1.Length > c2.Length)
                    return -1;

                if (c1.Start.Index < c2.Start.Index)
                    return 1;
                if (c1.Start.Index > c2.Start.Index)
                    return -1;

                if (c2.Stop.Index < c1.Stop.Index)
                    return 1;
                if (c2.Stop.Index > c1.Stop.Index)
                    return -1;
                return 0;
            }
        }
	}
}
