/*
 * Reads UniProt XML entries through SAX-style callbacks that the caller drives: StartDocument,
 * then StartElement, Characters and EndElement for each node, with IndentLevel kept at the current
 * element depth. A state machine in parserState collects each entry's name, accession and residue
 * letters into buffers. Each feature element becomes one or more script command strings in four
 * lists. When the sequence element closes, the residue letters become SequenceUnits of newSeq, and
 * ProcessSequence runs the queued scripts through the script engine in a fixed order, keeping the
 * result in CheshireMol. GetMolecule then builds the returned Molecule from newSeq, the queued
 * disulfides and CheshireMol; problems along the way are recorded in encounteredError and
 * sometimes ErrorMsg.
 */
using System;
using System.Collections;
using System.Text;
using CALSARIX.Draw.Chemistry.IO;
using CALSARIX.Draw.Nodes;
using CALSARIX.Draw.Chemistry;
using CALSARIX.Draw.Utils;
using System.Collections.Generic;
using CALSARIX.Draw.Utils.Abbreviations;


namespace CALSARIX.Draw.Chemistry.IO
{
	/// <summary>
	/// UniprotHandler handles the XML data based on Uniprot structure model.
	/// </summary>
	public class UniprotHandler
	{
		/// <summary>
		/// Values of a feature's type attribute. StartElement compares them with string.Equals, so
		/// the match is case-sensitive.
		/// </summary>
		public const string FT_DISULFIDE = "disulfide bond";
		public const string FT_CHAIN = "chain";
		public const string FT_PEPTIDE = "peptide";
		public const string FT_VARIANT = "sequence variant";

		/// <summary>
		/// Element names. These are compared case-insensitively through string.Compare(..., true).
		/// </summary>
		public const string UNIPROT_TAG = "uniprot";
		public const string ENTRY_TAG = "entry";
		public const string NAME_TAG = "name";
		public const string ACCESSION_TAG = "accession";
		public const string FEATURE_TAG = "feature";
		public const string BEGIN_TAG = "begin";
		public const string END_TAG = "end";
		public const string POSITION_TAG = "position";
		public const string ORIGINAL_TAG = "original";
		public const string VARIATION_TAG = "variation";
		public const string TYPE_TAG = "type";
		public const string LOCATION_TAG = "location";
		public const string SEQUENCE_TAG = "sequence";

		/// <summary>
		/// When true, PrepareSgroupValue appends every feature attribute other than type and
		/// description as "; key=value". Nothing in this class sets it to true.
		/// </summary>
		protected bool ADD_ATTRIBUTES_TO_DESCRIPTION = false;

		/// <summary>
		/// Static lists shared by every instance and filled by the first constructor call.
		/// CreateDataSgroup prefixes "SMMX:" to the type of states in the first list and uses the
		/// plain type for states in the second list. The second list starts empty.
		/// </summary>
		protected static List<ParserStatesEnum> nonStructureDifferentiatingDataSgroup = null;
		protected static List<ParserStatesEnum> structureDifferentiatingDataSgroup = null;
		public static string NO_DATA = "no data";



		/// <summary>
		/// Current parser state. previousParserState holds the variant-type feature state while an
		/// original or variation child is open, so that the state can be restored when that child
		/// ends.
		/// </summary>
		internal ParserStatesEnum parserState;
		ParserStatesEnum previousParserState;
		/// <summary>
		/// entryIndentLevel is the depth of the current entry element. It is compared with
		/// indentLevel, which is written only through IndentLevel, to pick out the entry's direct
		/// children.
		/// </summary>
		private int entryIndentLevel;
		private int indentLevel;
		/// <summary>
		/// newSeq is the sequence of the entry being read and is replaced at each entry start.
		/// CheshireMol holds the molecule that ProcessSequence last fetched from the script engine.
		/// </summary>
		internal Sequence newSeq;
		internal Molecule CheshireMol;
		/// <summary>
		/// Disulfide objects waiting for GetMolecule, which adds them to its molecule and then
		/// clears the list.
		/// </summary>
		ArrayList disulfideList =  new ArrayList();

		/// <summary>
		/// Nothing in this class sets encounteredError back to false. Once it is set,
		/// ProcessSequence returns at once for every later sequence handled by the same instance.
		/// </summary>
		internal String ErrorMsg = string.Empty;
		/// <summary>
		/// Gates the scripts for sequence variant, sequence conflict and splice variant features.
		/// It is false here, so those features only collect text.
		/// </summary>
		protected bool STORE_VARIATIONS = false;
		protected bool STORE_SEQUENCE_ANNOTATIONS = false;
		internal bool encounteredError = false; 
		protected string uniprotTag = "";
		protected int missingCount;
		protected int rowKey;
		/// <summary>
		/// Per-entry text buffers. They are emptied when an entry element starts in NO_STATE;
		/// sequenceBuffer is also emptied after the sequence is processed.
		/// </summary>
		protected StringBuilder uniprotName = new StringBuilder("");
		protected StringBuilder uniprotAccessionNumber = new StringBuilder("");
		protected StringBuilder sequenceBuffer = new StringBuilder("");
		protected StringBuilder secondaryTextBuffer = new StringBuilder("");
		protected StringBuilder unknownFeatures = new StringBuilder();

		/// <summary>
		/// featureAttributes is the attribute table of the open feature element, stored by
		/// reference. featurePosition maps "begin", "end" and "position" to parsed residue numbers,
		/// with -1 meaning unknown. variations holds the original text at index 0 and each
		/// variation text after it.
		/// </summary>
		internal Hashtable featureAttributes = new Hashtable();
		internal Dictionary<string, int> featurePosition = new Dictionary<string, int>();
		internal List<string> variations = new List<string>();

		/// <summary>
		/// Script commands queued per entry. ProcessSequence runs them as chain, then modification,
		/// then crosslink, then sgroup, and clears all four afterwards.
		/// </summary>
		internal List<string> chainScripts= new List<string>();
		internal List<string> modificationScripts= new List<string>();
		internal List<string> crosslinkScripts= new List<string>();
		internal List<string> sgroupScripts= new List<string>();

		/// <summary>
		/// Element depth set by the caller. StartElement reads it only in ENTRY state, to skip
		/// elements nested deeper than the entry's direct children.
		/// </summary>
		internal int IndentLevel
		{
			get { return indentLevel; }
			set { indentLevel = value; }
		}

		/// <summary>
		/// Only the first construction fills the static nonStructureDifferentiatingDataSgroup list.
		/// Later instances see it as non-null and reuse it.
		/// </summary>
		public UniprotHandler()
		{
			if (nonStructureDifferentiatingDataSgroup == null)
			{
				nonStructureDifferentiatingDataSgroup = new List<ParserStatesEnum>();
				nonStructureDifferentiatingDataSgroup.Add(ParserStatesEnum.FEATURE_CHAIN);
				nonStructureDifferentiatingDataSgroup.Add(ParserStatesEnum.FEATURE_TRANSIT_PEPTIDE);
				nonStructureDifferentiatingDataSgroup.Add(ParserStatesEnum.FEATURE_SIGNAL_PEPTIDE);
				nonStructureDifferentiatingDataSgroup.Add(ParserStatesEnum.FEATURE_PROPEPTIDE);
				nonStructureDifferentiatingDataSgroup.Add(ParserStatesEnum.FEATURE_PEPTIDE);
				nonStructureDifferentiatingDataSgroup.Add(ParserStatesEnum.FEATURE_INITIATOR_METHIONINE);
				nonStructureDifferentiatingDataSgroup.Add(ParserStatesEnum.FEATURE_MODIFIED_RESIDUE);
			}
			if (structureDifferentiatingDataSgroup == null)
			{
				structureDifferentiatingDataSgroup = new List<ParserStatesEnum>();
			}
		}

		/// <summary>
		/// Resets only the state. Buffers, script lists, newSeq and encounteredError keep their
		/// values until an entry element starts in NO_STATE.
		/// </summary>
		public void StartDocument()
		{
			parserState = ParserStatesEnum.NO_STATE;
		}


		public void EndDocument()
		{

		}

		/// <summary>
		/// Uses the local name and falls back to the qualified name when the local name is empty.
		/// Each call may move parserState, and feature children are sent on to SetFeaturePosition.
		/// </summary>
		public void StartElement(string namespaceURI, string sName, string qName, Hashtable attrs)
		{
			string eName = sName; 
			if ("".Equals(eName)) eName = qName;

			switch (parserState)
			{
				// An entry start clears all per-entry data and replaces newSeq, destroying the
				// previous one. GetMolecule must therefore be called for an entry before the next
				// entry element arrives.
				case ParserStatesEnum.NO_STATE:
					if (string.Compare(eName, UNIPROT_TAG, true) == 0)
					{
						/* Parsing XML file */
					}
					else if (string.Compare(eName, ENTRY_TAG, true) == 0)
					{
						parserState = ParserStatesEnum.ENTRY;
						rowKey = rowKey ++;

						entryIndentLevel = indentLevel;
						uniprotName.Remove(0, uniprotName.Length);
						uniprotAccessionNumber.Remove(0, uniprotAccessionNumber.Length);
						sequenceBuffer.Remove(0, sequenceBuffer.Length);

						chainScripts.Clear();
						modificationScripts.Clear();
						crosslinkScripts.Clear();
						sgroupScripts.Clear();

						if (newSeq!= null)
						{
							newSeq.Destroy();

						}
						newSeq = new Sequence();
						disulfideList.Clear();
					}
					else
					{
						/* Main model node, ignore */
					}
					break;

				case ParserStatesEnum.ENTRY:
					// Only direct children of the entry are examined. For example, if the entry
					// started at depth 1, an accession at depth 2 is handled, while any element at
					// depth 3 is skipped here.
					if (indentLevel > (entryIndentLevel + 1))
					{
						/* A feature child, ignore */
					}
					else if (string.Compare(eName, ACCESSION_TAG, true) == 0)
					{
						parserState = ParserStatesEnum.ACCESSION;
					}
					else if (string.Compare(eName, NAME_TAG, true) == 0)
					{
						parserState = ParserStatesEnum.NAME;
					}
					else if (string.Compare(eName, FEATURE_TAG, true) == 0)
					{
						// Every feature starts as FEATURE_UNKNOWN with fresh position and
						// variation data, and is then mapped by its type attribute. A missing type
						// becomes an empty string and, like any unlisted type, sets
						// encounteredError. The state then stays FEATURE_UNKNOWN until the feature
						// closes.
						parserState = ParserStatesEnum.FEATURE_UNKNOWN;
						featureAttributes = attrs;
						featurePosition.Clear();
						variations.Clear();
						string type = attrs.ContainsKey(TYPE_TAG) ? attrs[TYPE_TAG] as string : string.Empty;
						if (type.Equals(FT_CHAIN))
						{
							parserState = ParserStatesEnum.FEATURE_CHAIN;
						}
						else if (type.Equals(FT_PEPTIDE))
						{
							parserState = ParserStatesEnum.FEATURE_PEPTIDE;
						}
						else if (type.Equals("transit peptide"))
						{
							parserState = ParserStatesEnum.FEATURE_TRANSIT_PEPTIDE;
						}
						else if (type.Equals("signal peptide"))
						{
							parserState = ParserStatesEnum.FEATURE_SIGNAL_PEPTIDE;
						}
						else if (type.Equals("propeptide"))
						{
							parserState = ParserStatesEnum.FEATURE_PROPEPTIDE;
						}
						else if (type.Equals("initiator methionine"))
						{
							parserState = ParserStatesEnum.FEATURE_INITIATOR_METHIONINE;
						}
						else if (type.Equals("modified residue"))
						{
							parserState = ParserStatesEnum.FEATURE_MODIFIED_RESIDUE;
						}
						else if (type.Equals("glycosylation site"))
						{
							parserState = ParserStatesEnum.FEATURE_GLYCOSYLATION_SITE;
						}
						else if (type.Equals(FT_DISULFIDE))
						{
							parserState = ParserStatesEnum.FEATURE_DISULFIDE_BOND;
						}
						else if (type.Equals("cross-link"))
						{
							parserState = ParserStatesEnum.FEATURE_CROSSLINK;
						}
						else if (type.Equals("metal ion-binding site"))
						{
							parserState = ParserStatesEnum.FEATURE_METAL_ION_BINDING_SITE;
						}
						else if (type.Equals("binding site"))
						{
							parserState = ParserStatesEnum.FEATURE_BINDING_SITE;
						}
						else if (type.Equals("active site"))
						{
							parserState = ParserStatesEnum.FEATURE_ACTIVE_SITE;
						}
						else if (type.Equals("site"))
						{
							parserState = ParserStatesEnum.FEATURE_SITE;
						}
						else if (type.Equals("non-terminal residue"))
						{
							parserState = ParserStatesEnum.FEATURE_NONTERMINAL_RESIDUE;
						}
						else if (type.Equals("non-consecutive residues"))
						{
							parserState = ParserStatesEnum.FEATURE_NONCONSECUTIVE_RESIDUES;
						}
						else if (type.Equals(FT_VARIANT))
						{
							parserState = ParserStatesEnum.FEATURE_SEQUENCE_VARIANT;
						}
						else if (type.Equals("unsure residue"))
						{
							parserState = ParserStatesEnum.FEATURE_UNSURE_RESIDUE;
						}
						else if (type.Equals("splice variant"))
						{
							parserState = ParserStatesEnum.FEATURE_SPLICE_VARIANT;
						}
						else if (type.Equals("mutagenesis site"))
						{
							parserState = ParserStatesEnum.FEATURE_MUTAGENESIS_SITE;
						}
						else if (type.Equals("sequence conflict"))
						{
							parserState = ParserStatesEnum.FEATURE_SEQUENCE_CONFLICT;
						}
						else if (type.Equals("region of interest"))
						{
							parserState = ParserStatesEnum.FEATURE_REGION_OF_INTEREST;
						}
						else if (type.Equals("DNA-binding region"))
						{
							parserState = ParserStatesEnum.FEATURE_DNA_BINDING_REGION;
						}
						else if (type.Equals("zinc finger region"))
						{
							parserState = ParserStatesEnum.FEATURE_ZINC_FINGER_REGION;
						}
						else if (type.Equals("coiled-coil region"))
						{
							parserState = ParserStatesEnum.FEATURE_COILED_COIL_REGION;
						}
						else if (type.Equals("nucleotide phosphate-binding region"))
						{
							parserState = ParserStatesEnum.FEATURE_NUCLEOTIDE_PHOSPHATE_BINDING_REGION;
						}
						else if (type.Equals("lipid moiety-binding region"))
						{
							parserState = ParserStatesEnum.FEATURE_LIPID_MOIETY_BINDING_REGION;
						}
						else if (type.Equals("calcium-binding region"))
						{
							parserState = ParserStatesEnum.FEATURE_CALCIUM_BINDING_REGION;
						}
						else if (type.Equals("short sequence motif"))
						{
							parserState = ParserStatesEnum.FEATURE_SHORT_SEQUENCE_MOTIF;
						}
						else if (type.Equals("compositionally biased region"))
						{
							parserState = ParserStatesEnum.FEATURE_COMPOSITIONALLY_BIASED_REGION;
						}
						else if (type.Equals("repeat"))
						{
							parserState = ParserStatesEnum.FEATURE_REPEAT;
						}
						else if (type.Equals("transmembrane region"))
						{
							parserState = ParserStatesEnum.FEATURE_TRANSMEMBRANE_REGION;
						}
						else if (type.Equals("helix"))
						{
							parserState = ParserStatesEnum.FEATURE_HELIX;
						}
						else if (type.Equals("turn"))
						{
							parserState = ParserStatesEnum.FEATURE_TURN;
						}
						else if (type.Equals("strand"))
						{
							parserState = ParserStatesEnum.FEATURE_STRAND;
						}
						else if (type.Equals("domain"))
						{
							parserState = ParserStatesEnum.FEATURE_DOMAIN;
						}
						else if (type.Equals("topological domain"))
						{
							parserState = ParserStatesEnum.FEATURE_TOPOLOGICAL_DOMAIN;
						}
						else if (type.Equals("non-standard amino acid"))
						{
							parserState = ParserStatesEnum.FEATURE_NONSTANDARD_AMINO_ACID;
						}
						else
						{
							encounteredError = true;
						}
					}
					else if (string.Compare(eName, SEQUENCE_TAG, true) == 0)
					{
						parserState = ParserStatesEnum.SEQUENCE;
					}
					else
					{
						/* Other entry children, ignore */
					}
					break;

				// Features located only by their children: every child element goes to
				// SetFeaturePosition, which acts only on begin, end and position. Other children,
				// such as location, have no effect.
				case ParserStatesEnum.FEATURE_CHAIN:
				case ParserStatesEnum.FEATURE_TRANSIT_PEPTIDE:
				case ParserStatesEnum.FEATURE_SIGNAL_PEPTIDE:
				case ParserStatesEnum.FEATURE_DISULFIDE_BOND:
				case ParserStatesEnum.FEATURE_METAL_ION_BINDING_SITE:
				case ParserStatesEnum.FEATURE_HELIX:
				case ParserStatesEnum.FEATURE_TURN:
				case ParserStatesEnum.FEATURE_STRAND:
				case ParserStatesEnum.FEATURE_INITIATOR_METHIONINE:
				case ParserStatesEnum.FEATURE_MODIFIED_RESIDUE:				
				case ParserStatesEnum.FEATURE_REGION_OF_INTEREST:
				case ParserStatesEnum.FEATURE_TRANSMEMBRANE_REGION:
				case ParserStatesEnum.FEATURE_COMPOSITIONALLY_BIASED_REGION:
				case ParserStatesEnum.FEATURE_PROPEPTIDE:
				case ParserStatesEnum.FEATURE_BINDING_SITE:
				case ParserStatesEnum.FEATURE_DOMAIN:
				case ParserStatesEnum.FEATURE_TOPOLOGICAL_DOMAIN:
				case ParserStatesEnum.FEATURE_GLYCOSYLATION_SITE:
				case ParserStatesEnum.FEATURE_SHORT_SEQUENCE_MOTIF:
				case ParserStatesEnum.FEATURE_REPEAT:
				case ParserStatesEnum.FEATURE_SITE:
				case ParserStatesEnum.FEATURE_ACTIVE_SITE:
				case ParserStatesEnum.FEATURE_NONTERMINAL_RESIDUE:
				case ParserStatesEnum.FEATURE_DNA_BINDING_REGION:
				case ParserStatesEnum.FEATURE_ZINC_FINGER_REGION:
				case ParserStatesEnum.FEATURE_COILED_COIL_REGION:
				case ParserStatesEnum.FEATURE_NUCLEOTIDE_PHOSPHATE_BINDING_REGION:
				case ParserStatesEnum.FEATURE_LIPID_MOIETY_BINDING_REGION:
				case ParserStatesEnum.FEATURE_NONCONSECUTIVE_RESIDUES:
				case ParserStatesEnum.FEATURE_PEPTIDE:
				case ParserStatesEnum.FEATURE_CROSSLINK:
				case ParserStatesEnum.FEATURE_CALCIUM_BINDING_REGION:
				case ParserStatesEnum.FEATURE_UNSURE_RESIDUE:
				case ParserStatesEnum.FEATURE_NONSTANDARD_AMINO_ACID:
					SetFeaturePosition(eName, attrs);
					break;

				// For variant-type features, an original or variation child switches the state so
				// that Characters collects its text. The feature's state is saved first and
				// restored when that child ends.
				case ParserStatesEnum.FEATURE_SEQUENCE_VARIANT:
				case ParserStatesEnum.FEATURE_MUTAGENESIS_SITE:
				case ParserStatesEnum.FEATURE_SEQUENCE_CONFLICT:
				case ParserStatesEnum.FEATURE_SPLICE_VARIANT:
					if (string.Compare(eName, ORIGINAL_TAG, true)==0) 
					{
						previousParserState = parserState;
						parserState = ParserStatesEnum.ORIGINAL_RESIDUE;
					}
					else if (string.Compare(eName, VARIATION_TAG, true) == 0)
					{
						previousParserState = parserState;
						parserState = ParserStatesEnum.VARIATION_RESIDUE;
					}
					else if (string.Compare(eName, BEGIN_TAG, true)==0 || string.Compare(eName, END_TAG, true)==0 ||
						string.Compare(eName, POSITION_TAG, true)==0)
					{
						SetFeaturePosition(eName, attrs);
					}
					break;

				case ParserStatesEnum.FEATURE_UNKNOWN:
					/* We don't know what this is yet.. */
					break;

				// NAME, ACCESSION, SEQUENCE, ORIGINAL_RESIDUE and VARIATION_RESIDUE reach this
				// branch. The start of any element in those states drops back to ENTRY.
				default:
					parserState = ParserStatesEnum.ENTRY;
					break;

			}
		}


		/// <summary>
		/// Feature states act only on the closing feature tag. Ends of begin, end and position
		/// children leave the state as it is, because their name is not "feature".
		/// </summary>
		public void EndElement(string namespaceURI, string sName, string qName)
		{

			string eName = sName; 
			if ("".Equals(eName)) eName = qName;

			switch (parserState)
			{
				case ParserStatesEnum.ENTRY:
					if (string.Compare(eName, ENTRY_TAG, true) == 0)
					{
						parserState = ParserStatesEnum.NO_STATE;
					}
					break;

				case ParserStatesEnum.FEATURE_UNKNOWN:
					if (string.Compare(eName, FEATURE_TAG, true) == 0)
					{
						parserState = ParserStatesEnum.ENTRY;
					}
					break;

				// Needs a position above 0 and reads the description attribute, keeping the part
				// before the first ';'. A trailing parenthetical is dropped unless it contains one
				// of the listed markers. For example, "N6-acetyllysine (alternate)" becomes
				// "N6-acetyllysine", while "Cysteine sulfenic acid (-SOH)" stays whole.
				// CreateDataSgroup is called even when the position check fails.
				case ParserStatesEnum.FEATURE_MODIFIED_RESIDUE:					
					if (string.Compare(eName, FEATURE_TAG, true) == 0)
					{
						if (featurePosition.ContainsKey(POSITION_TAG))
						{
							int pos = featurePosition[POSITION_TAG];
							if (pos > 0)
							{
								string[] parms = ((featureAttributes["description"] as string)).Split(';');
								if (parms[0].EndsWith(")"))
								{
									string s = parms[0].Substring(0, parms[0].Length - 1);
									string t = parms[0].Substring(parms[0].LastIndexOf("(") + 1);
									if(!t.Contains("SO2H") && !t.Contains("SOH") && !t.Contains("Cys") && !t.Contains("Gln") && !t.Contains("Ser") && !t.Contains("Glu") && !t.Contains("Ala") && !t.Contains("His") && !t.Contains("Arg") && !t.Contains("Xaa") && !t.Contains("Val") && !t.Contains("Thr") 
										&& !t.Contains("Pro") && !t.Contains("Met") && !t.Contains("Leu") && !t.Contains("Ile") && !t.Contains("Gly") && !t.Contains("Asx") && !t.Contains("Asp"))
									{
										s = parms[0].Substring(0, parms[0].LastIndexOf("("));
										parms[0] = s.Trim();
									}
								}
								modificationScripts.Add("ModifyResidue(" + pos + ",\"" + EscapeScriptString(parms[0]) + "\");");
							}
							else
							{
								encounteredError = true;
							}
						}
						else
						{
							encounteredError = true;
						}
						CreateDataSgroup(parserState, featurePosition, featureAttributes);
						parserState = ParserStatesEnum.ENTRY;
					}
					break;

				// Needs a single position above 0; a begin/end range sets the error. The first
				// description segment becomes the GlycosylateResidue label.
				case ParserStatesEnum.FEATURE_GLYCOSYLATION_SITE:
					if (string.Compare(eName, FEATURE_TAG, true) == 0)
					{
						if (featurePosition.ContainsKey(POSITION_TAG))
						{
							int pos = featurePosition[POSITION_TAG];
							if (pos > 0)
							{
								string[] parms = ((featureAttributes["description"] as string)).Split(';');
								modificationScripts.Add("GlycosylateResidue("+pos+",\"" + EscapeScriptString(parms[0]) + "\");");
							}
							else
							{
								encounteredError = true;
							}
						}
						else
						{
							encounteredError = true;
						}
						CreateDataSgroup(parserState, featurePosition, featureAttributes);
						parserState = ParserStatesEnum.ENTRY;
					}
					break;

				// Uses the same position rule as glycosylation, but emits an AddLipidToResidue
				// command.
				case ParserStatesEnum.FEATURE_LIPID_MOIETY_BINDING_REGION:					
					if (string.Compare(eName, FEATURE_TAG, true) == 0)
					{
						if (featurePosition.ContainsKey(POSITION_TAG))
						{
							int pos = featurePosition[POSITION_TAG];
							if (pos > 0)
							{
								string[] parms = ((featureAttributes["description"] as string)).Split(';');
								modificationScripts.Add("AddLipidToResidue(" + pos + ",\"" + EscapeScriptString(parms[0]) + "\");");
							}
							else
							{
								encounteredError = true;
							}
						}
						else
						{
							encounteredError = true;
						}
						CreateDataSgroup(parserState, featurePosition, featureAttributes);
						parserState = ParserStatesEnum.ENTRY;
					}
					break;

				// A begin/end pair gives both residue numbers. A lone position gives end -1. For
				// example, begin 30 and end 95 queue CrosslinkResidues(30,95, "Disulfide bond"). A
				// Disulfide object is queued only when both numbers are above 0 and
				// encounteredError is still false; that flag also reflects errors from earlier
				// features.
				case ParserStatesEnum.FEATURE_DISULFIDE_BOND:
					if (string.Compare(eName, FEATURE_TAG, true) == 0)
					{
						int begin = -1;
						int end = -1;
						if (featurePosition.ContainsKey(BEGIN_TAG) && featurePosition.ContainsKey(END_TAG))
						{
							begin = featurePosition[BEGIN_TAG];
							end = featurePosition[END_TAG];
							crosslinkScripts.Add("CrosslinkResidues(" + begin + "," + end + ", \"Disulfide bond\");");

						}
						else if (featurePosition.ContainsKey(POSITION_TAG))
						{
							begin = featurePosition[POSITION_TAG];
							end = -1;
							crosslinkScripts.Add("CrosslinkResidues(" + begin + ", -1, \"Disulfide bond\");");
						}
						else
						{
							encounteredError = true;
						}
						if (!encounteredError && begin > 0 && end > 0)
						{
							NewSeqCreateDisulfide(begin, end);
						}
						parserState = ParserStatesEnum.ENTRY;
					}
					break;

				// Works like the disulfide branch, but the label is the first description segment,
				// or empty when there is no description. A begin/end pair above 0 also queues a
				// Disulfide object through NewSeqCreateDisulfide.
				case ParserStatesEnum.FEATURE_CROSSLINK:
					if (string.Compare(eName, FEATURE_TAG, true) == 0)
					{
						int begin = -1;
						int end = -1;
						if (featurePosition.ContainsKey(BEGIN_TAG) && featurePosition.ContainsKey(END_TAG))
						{
							begin = featurePosition[BEGIN_TAG];
							end = featurePosition[END_TAG];
							string[] parms= new string[1];
							if (featureAttributes["description"] != null)
							{
								parms = (featureAttributes["description"] as string).Split(';');
							}
							else
							{
								parms[0] = "";
							}
							crosslinkScripts.Add("CrosslinkResidues(" + featurePosition[BEGIN_TAG] + "," + featurePosition[END_TAG] + ",\"" + EscapeScriptString(parms[0]) + "\");");

						}
						else if (featurePosition.ContainsKey(POSITION_TAG))
						{
							begin = featurePosition[POSITION_TAG];
							end = -1;
							string[] parms = new string[1];
							if (featureAttributes["description"] != null)
							{
								parms = (featureAttributes["description"] as string).Split(';');
							}
							else
							{
								parms[0] = "";
							}
							crosslinkScripts.Add("CrosslinkResidues(" + featurePosition[POSITION_TAG] + ", -1,\"" + EscapeScriptString(parms[0]) + "\");");
						}
						else
						{
							encounteredError = true;
						}
						if (!encounteredError && begin > 0 && end > 0 )
						{
							NewSeqCreateDisulfide(begin, end);
						}
						parserState = ParserStatesEnum.ENTRY;
					}
					break;

				// Emits a command only when a position child was seen. Otherwise the feature is
				// dropped without setting the error.
				case ParserStatesEnum.FEATURE_NONTERMINAL_RESIDUE :
					if (string.Compare(eName, FEATURE_TAG, true) == 0)
					{
						if (featurePosition.ContainsKey(POSITION_TAG))
						{
							string parms = PrepareSgroupValue(featureAttributes);
							chainScripts.Add("NonterminalResidue(" + featurePosition[POSITION_TAG] + ", \"" + "feature" + "\", \"" + EscapeScriptString(parms) + "\");");
						}
						parserState = ParserStatesEnum.ENTRY;
					}
					break;

				// Needs both begin and end. Anything else is dropped without setting the error.
				case ParserStatesEnum.FEATURE_NONCONSECUTIVE_RESIDUES:
					if (string.Compare(eName, FEATURE_TAG, true) == 0)
					{
						if (featurePosition.ContainsKey(BEGIN_TAG) && featurePosition.ContainsKey(END_TAG))
						{
							string parms = PrepareSgroupValue(featureAttributes);
							chainScripts.Add("NonconsecutiveResidues(" + featurePosition[BEGIN_TAG] + ", " + featurePosition[END_TAG] + ", \""+ "feature" + "\", \"" + EscapeScriptString(parms) + "\");");
						}
						parserState = ParserStatesEnum.ENTRY;
					}
					break;

				// A lone position gives a one-residue chain, so position 1 yields CreateChain(1,
				// 1). A range gives both ends, so begin 1 and end 20 yields CreateChain(1, 20).
				// Each of these states is in nonStructureDifferentiatingDataSgroup, so a data
				// sgroup script typed "SMMX:" plus the type attribute follows.
				case ParserStatesEnum.FEATURE_CHAIN:
				case ParserStatesEnum.FEATURE_TRANSIT_PEPTIDE:
				case ParserStatesEnum.FEATURE_SIGNAL_PEPTIDE:
				case ParserStatesEnum.FEATURE_INITIATOR_METHIONINE:
				case ParserStatesEnum.FEATURE_PROPEPTIDE:
				case ParserStatesEnum.FEATURE_PEPTIDE:
					if (string.Compare(eName, FEATURE_TAG, true) == 0)
					{
						int begin = -1;
						int end = -1;
						if (featurePosition.ContainsKey(POSITION_TAG))
						{
							begin = featurePosition[POSITION_TAG];
							end = featurePosition[POSITION_TAG];
							chainScripts.Add("CreateChain(" + begin + ", " + end + ");");
							CreateDataSgroup(parserState, featurePosition, featureAttributes);
						}
						else if (featurePosition.ContainsKey(BEGIN_TAG) && featurePosition.ContainsKey(END_TAG))
						{
							begin = featurePosition[BEGIN_TAG];
							end = featurePosition[END_TAG];
							chainScripts.Add("CreateChain(" + begin + ", " + end + ");");
							CreateDataSgroup(parserState, featurePosition, featureAttributes);
						}
						else
						{
							encounteredError = true;
						}
						parserState = ParserStatesEnum.ENTRY;
					}
					break;

				// Location is checked only for completeness. None of these states is in
				// nonStructureDifferentiatingDataSgroup, so CreateDataSgroup queues a script for
				// them only if structureDifferentiatingDataSgroup contains them.
				case ParserStatesEnum.FEATURE_METAL_ION_BINDING_SITE:
				case ParserStatesEnum.FEATURE_HELIX:
				case ParserStatesEnum.FEATURE_TURN:
				case ParserStatesEnum.FEATURE_STRAND:
				case ParserStatesEnum.FEATURE_REGION_OF_INTEREST:
				case ParserStatesEnum.FEATURE_TRANSMEMBRANE_REGION:
				case ParserStatesEnum.FEATURE_COMPOSITIONALLY_BIASED_REGION:
				case ParserStatesEnum.FEATURE_BINDING_SITE:
				case ParserStatesEnum.FEATURE_DOMAIN:
				case ParserStatesEnum.FEATURE_TOPOLOGICAL_DOMAIN:
				case ParserStatesEnum.FEATURE_SHORT_SEQUENCE_MOTIF:
				case ParserStatesEnum.FEATURE_REPEAT:
				case ParserStatesEnum.FEATURE_SITE:
				case ParserStatesEnum.FEATURE_ACTIVE_SITE:
				case ParserStatesEnum.FEATURE_DNA_BINDING_REGION:
				case ParserStatesEnum.FEATURE_ZINC_FINGER_REGION:
				case ParserStatesEnum.FEATURE_COILED_COIL_REGION:
				case ParserStatesEnum.FEATURE_NUCLEOTIDE_PHOSPHATE_BINDING_REGION:
				
				case ParserStatesEnum.FEATURE_CALCIUM_BINDING_REGION:
				case ParserStatesEnum.FEATURE_UNSURE_RESIDUE:
				case ParserStatesEnum.FEATURE_NONSTANDARD_AMINO_ACID:
					if (string.Compare(eName, FEATURE_TAG, true) == 0)
					{
						if (featurePosition.ContainsKey(POSITION_TAG) ||
							(featurePosition.ContainsKey(BEGIN_TAG) && featurePosition.ContainsKey(END_TAG)))
						{
							CreateDataSgroup(parserState, featurePosition, featureAttributes);
						}
						else
						{
							encounteredError = true;
						}
						parserState = ParserStatesEnum.ENTRY;
					}
					break;

				// Expects variations to hold exactly [original, variation]. Three or more entries
				// set the error; fewer than two cause an index exception that the catch turns into
				// an error. For example, original "C" and variation "S" at position 45 give
				// ProcessMutation(45, 45, "C", "S", "<description>"). STORE_VARIATIONS does not
				// gate this branch.
				case ParserStatesEnum.FEATURE_MUTAGENESIS_SITE:
					if (string.Compare(eName, FEATURE_TAG, true) == 0)
					{
						string original = string.Empty;
						string variation = string.Empty;
						int begin = -1;
						int end = -1;
						if (variations.Count > 2)
						{
							encounteredError = true;
							ErrorMsg = "MUTAGENESIS SITE with more than one VARIATION";
						}
						else
						{
							try
							{
								original = variations[0];
								variation = variations[1];
							}
							catch
							{
								encounteredError = true;
								ErrorMsg = " : MUTAGENESIS SITE without original and/or variations";
							}
							try
							{
								if (featurePosition.ContainsKey(POSITION_TAG))
								{
									begin = featurePosition[POSITION_TAG];
									end = featurePosition[POSITION_TAG];
								}
								else if (featurePosition.ContainsKey(BEGIN_TAG) && featurePosition.ContainsKey(END_TAG))
								{
									begin = featurePosition[BEGIN_TAG];
									end = featurePosition[END_TAG];
								}
								else
								{
									encounteredError = true;
								}
								if (!encounteredError)
								{
									string value = PrepareSgroupValue(featureAttributes);
									modificationScripts.Add("ProcessMutation(" + begin + ", " + end + ", \"" + EscapeScriptString(original) + "\", \"" + EscapeScriptString(variation) + "\", \"" + EscapeScriptString(value) + "\");");
								}
							}
							catch
							{
								encounteredError = true;
								ErrorMsg = " : MUTAGENESIS SITE with erroneous position annotation";
							}
						}
						parserState = ParserStatesEnum.ENTRY;
					}
					break;

				// Only when STORE_VARIATIONS is true, the collected residues are replayed through
				// AddVariation before CreateVariation. The label is the type text before the first
				// ':'. For "sequence variant", which has no ':', that is the whole string.
				case ParserStatesEnum.FEATURE_SEQUENCE_VARIANT:
					if (string.Compare(eName, FEATURE_TAG, true) == 0)
					{
						if (STORE_VARIATIONS)
						{
							modificationScripts.Add("ResetVariation()");
							for (int i = 0; i != variations.Count; i++)
							{
								modificationScripts.Add("AddVariation(\"" + EscapeScriptString(variations[i]) + "\");");
							}
							string value = PrepareSgroupValue(featureAttributes);
							string[] type = (featureAttributes[TYPE_TAG] as string).Split(':');
							if(featurePosition.ContainsKey(POSITION_TAG))
							{
								modificationScripts.Add("CreateVariation(" + featurePosition[POSITION_TAG] + "," + featurePosition[POSITION_TAG] + 
									", \"" + EscapeScriptString(type[0]) + "\", \"" + EscapeScriptString(value) + "\");");
							}
							else if(featurePosition.ContainsKey(BEGIN_TAG) && featurePosition.ContainsKey(END_TAG))
							{
								modificationScripts.Add("CreateVariation(" + featurePosition[BEGIN_TAG] + "," + featurePosition[END_TAG] + 
									", \"" + EscapeScriptString(type[0]) + "\", \"" + EscapeScriptString(value) + "\");");
							}
							else
							{
								encounteredError = true;
							}
	
						}
						parserState = ParserStatesEnum.ENTRY;
					}
					break;

				// Same command pattern as sequence variant, under the same STORE_VARIATIONS gate.
				case ParserStatesEnum.FEATURE_SEQUENCE_CONFLICT:
					if (string.Compare(eName, FEATURE_TAG, true) == 0)
					{
						if (STORE_VARIATIONS)
						{
							modificationScripts.Add("ResetVariation()");
							for (int i = 0; i != variations.Count; i++)
							{
								modificationScripts.Add("AddVariation(\"" + EscapeScriptString(variations[i]) + "\");");
							}
							string value = PrepareSgroupValue(featureAttributes);
							string[] type = (featureAttributes[TYPE_TAG] as string).Split(':');
							if(featurePosition.ContainsKey(POSITION_TAG))
							{
								modificationScripts.Add("CreateVariation(" + featurePosition[POSITION_TAG] + "," + featurePosition[POSITION_TAG] + 
									", \"" + EscapeScriptString(type[0]) + "\", \"" + EscapeScriptString(value) + "\");");
							}
							else if(featurePosition.ContainsKey(BEGIN_TAG) && featurePosition.ContainsKey(END_TAG))
							{
								modificationScripts.Add("CreateVariation(" + featurePosition[BEGIN_TAG] + "," + featurePosition[END_TAG] + 
									", \"" + EscapeScriptString(type[0]) + "\", \"" + EscapeScriptString(value) + "\");");
							}
							else
							{
								encounteredError = true;
							}

						}
						parserState = ParserStatesEnum.ENTRY;
					}
					break;

				// Same command pattern again, for splice variants.
				case ParserStatesEnum.FEATURE_SPLICE_VARIANT:
					if (string.Compare(eName, FEATURE_TAG, true) == 0)
					{
						if (STORE_VARIATIONS)
						{
							modificationScripts.Add("ResetVariation()");
							for (int i = 0; i != variations.Count; i++)
							{
								modificationScripts.Add("AddVariation(\"" + EscapeScriptString(variations[i]) + "\");");
							}
							string value = PrepareSgroupValue(featureAttributes);
							string[] type = (featureAttributes[TYPE_TAG] as string).Split(':');
							if(featurePosition.ContainsKey(POSITION_TAG))
							{
								modificationScripts.Add("CreateVariation(" + featurePosition[POSITION_TAG] + "," + featurePosition[POSITION_TAG] + 
									", \"" + EscapeScriptString(type[0]) + "\", \"" + EscapeScriptString(value) + "\");");
							}
							else if(featurePosition.ContainsKey(BEGIN_TAG) && featurePosition.ContainsKey(END_TAG))
							{
								modificationScripts.Add("CreateVariation(" + featurePosition[BEGIN_TAG] + "," + featurePosition[END_TAG] + 
									", \"" + EscapeScriptString(type[0]) + "\", \"" + EscapeScriptString(value) + "\");");
							}
							else
							{
								encounteredError = true;
							}

						}
						parserState = ParserStatesEnum.ENTRY;
					}
					break;

				// Closing an original or variation child returns to the saved feature state, so
				// the closing feature tag is still handled by that feature's branch.
				case ParserStatesEnum.ORIGINAL_RESIDUE:
				case ParserStatesEnum.VARIATION_RESIDUE:
					parserState = previousParserState;
					break;

				// Keeps only ASCII letters and digits, so "MKT LV\nA" becomes "MKTLVA", before
				// building units and running the queued scripts. The state stays SEQUENCE
				// afterwards; the next element start moves it to ENTRY through StartElement's
				// default branch.
				case ParserStatesEnum.SEQUENCE:
					if (sequenceBuffer.Length > 0)
					{
						string sequence = sequenceBuffer.ToString();
						sequence = System.Text.RegularExpressions.Regex.Replace(sequence, "[^a-z0-9]", "", System.Text.RegularExpressions.RegexOptions.IgnoreCase);
						


						NewSeqCreateSequenceUnit(sequence);
						ProcessSequence(sequence);
						sequenceBuffer.Remove(0, sequenceBuffer.Length);
					}
					break;

				// The end of any element while in NAME state queues the accumulated name as a
				// ProcessName command.
				case ParserStatesEnum.NAME:
					ProcessName(uniprotName.ToString());
					parserState = ParserStatesEnum.ENTRY;

					break;
				case ParserStatesEnum.ACCESSION:
					ProcessAccessionNumber(uniprotAccessionNumber.ToString());
					parserState = ParserStatesEnum.ENTRY;
					break;

				case ParserStatesEnum.NO_STATE:
					break;

				default:
					parserState = ParserStatesEnum.ENTRY;
					break;
			}

		}

		/// <summary>
		/// Works on the whole buf string and trims it. Text that is only whitespace adds nothing
		/// except in SEQUENCE state, where an empty string is appended.
		/// </summary>
		public void Characters(string buf, int offset, int len)
		{
			string s = buf;
			s.Replace("\n","");

			string temp = s.Trim();

			switch (parserState)
			{
				case ParserStatesEnum.NAME:
					if (temp.Length > 0)
					{
						// Separate non-empty text chunks of one name are joined with ", ". For
						// example, "Hemoglobin" and then "subunit alpha" become "Hemoglobin,
						// subunit alpha".
						if (uniprotName.Length != 0)
						{
							uniprotName.Append(", ");
						}
						uniprotName.Append(temp);
					}
					break;

				case ParserStatesEnum.ACCESSION:
					// Only the first non-empty accession text is kept. Later chunks are ignored
					// until the buffer is cleared at the next entry.
					if (temp.Length > 0 && uniprotAccessionNumber.Length == 0)
					{
						uniprotAccessionNumber.Append(temp);
					}
					break;

				case ParserStatesEnum.ORIGINAL_RESIDUE:
					if (temp.Length > 0)
					{
						// The original residue text is inserted at index 0, so it comes before
						// every variation text even if it arrives after them.
						variations.Insert(0, temp);
					}
					break;

				case ParserStatesEnum.VARIATION_RESIDUE:
					if (temp.Length > 0)
					{
						variations.Add(temp);
					}
					break;

				case ParserStatesEnum.SEQUENCE:
					temp = s.Trim();
					sequenceBuffer.Append(temp);
					break;

				default:
					break;
			}
			return;
		}

		/// <summary>
		/// Stores the parsed position attribute under the element's name. A missing or non-numeric
		/// value, or status "unknown", gives -1; for example, &lt;begin position="12"/&gt; stores
		/// 12. Dictionary.Add throws if one feature has two children of the same name.
		/// </summary>
		internal void SetFeaturePosition(string eName, Hashtable attrs)
		{
			int position = -1;
			int pos;
			if (string.Compare(eName, BEGIN_TAG, true) == 0)
			{
				if (attrs[POSITION_TAG] != null)
				{
					if (int.TryParse(attrs[POSITION_TAG] as string, out pos))
					{
						position = pos;
					}
				}
				else if (attrs["status"] != null && (attrs["status"] as string) == "unknown")
				{
					position = -1;
				}
				featurePosition.Add(BEGIN_TAG, position);
			}
			else if (string.Compare(eName, END_TAG, true) == 0)
			{
				if (attrs[POSITION_TAG] != null)
				{
					if (int.TryParse(attrs[POSITION_TAG] as string, out pos))
					{
						position = pos;
					}
				}
				else if (attrs["status"] != null && (attrs["status"] as string) == "unknown")
				{
					position = -1;
				}
				featurePosition.Add(END_TAG, position);
			}
			else if (string.Compare(eName, POSITION_TAG, true) == 0)
			{
				if (attrs[POSITION_TAG] != null)
				{
					if (int.TryParse(attrs[POSITION_TAG] as string, out pos))
					{
						position = pos;
					}
				}
				else if (attrs["status"] != null && (attrs["status"] as string) == "unknown")
				{
					position = -1;
				}
				featurePosition.Add(POSITION_TAG, position);
			}
		}

		/// <summary>
		/// Picks the type by list membership, for example state FEATURE_CHAIN with type "chain"
		/// gives "SMMX:chain". A state in neither list queues nothing. An empty value becomes a
		/// single space. A begin/end pair is preferred over a lone position, and having neither
		/// sets the error.
		/// </summary>
		protected void CreateDataSgroup(ParserStatesEnum parserState, Dictionary<string, int> position, Hashtable attributes)
		{
			
			string type =  string.Empty;
			bool createDataSgroup = false;
			if (nonStructureDifferentiatingDataSgroup.Contains(parserState))
			{
				type= "SMMX:" + attributes[TYPE_TAG];
				createDataSgroup = true;
			}
			else if (structureDifferentiatingDataSgroup.Contains(parserState))
			{
				type= attributes[TYPE_TAG] as string;
				createDataSgroup = true;
			}
			if (createDataSgroup)
			{
				string value = PrepareSgroupValue(attributes);
				if (value.Length <= 0)
				{
					value = " ";
				}
				if (position.ContainsKey(BEGIN_TAG) && position.ContainsKey(END_TAG))
				{
					sgroupScripts.Add("CreateDataSgroup(" + position[BEGIN_TAG] + "," + position[END_TAG] + ", \"" + EscapeScriptString(type) + "\", \"" + EscapeScriptString(value) + "\");");
				}
				else if (position.ContainsKey(POSITION_TAG))
				{
					sgroupScripts.Add("CreateDataSgroup(" + position[POSITION_TAG] + ", " + position[POSITION_TAG] + ", \"" + EscapeScriptString(type) + "\", \"" + EscapeScriptString(value) + "\");");
				}
				else
				{
					encounteredError = true;
				}


			}
		}

		/// <summary>
		/// Returns the description text, or an empty string when there is none. Extra attributes
		/// are appended only under ADD_ATTRIBUTES_TO_DESCRIPTION.
		/// </summary>
		protected string PrepareSgroupValue(Hashtable attributes)
		{
			StringBuilder value = new StringBuilder();
			if (attributes.ContainsKey("description") && attributes["description"] != null)
			{
				value.Append(attributes["description"]);
			}
			if (ADD_ATTRIBUTES_TO_DESCRIPTION)
			{
				foreach(string key in attributes .Keys) 
				{
					if(!key.Equals(TYPE_TAG) && !key.Equals("description"))
					{
						value.Append("; ").Append(key).Append("=").Append(attributes[key]);
					}
				}
			}
			return value.ToString();
		}

		protected static string EscapeScriptString(string str)
		{
			// Backslashes are doubled before quotes are escaped, so the backslash added before a
			// quote is not doubled again. For example, a"b\c becomes a\"b\\c.
			return str.Replace("\\", "\\\\").Replace("\"", "\\\"");
		}

		/// <summary>
		/// Name and accession commands go into modificationScripts, so they run in the modification
		/// phase of ProcessSequence.
		/// </summary>
		protected void ProcessName(string str)
		{
			modificationScripts.Add("ProcessName(\"" + EscapeScriptString(str) + "\");");
		}

		protected void ProcessAccessionNumber(string str)
		{
			modificationScripts.Add("ProcessAccessionNumber(\"" + EscapeScriptString(str) + "\");");
		}

		/// <summary>
		/// Builds a chain only when both ends are above 0. Its type is prefixed "CHAIN:", and the
		/// chain is also added under newSeq's molecule when that molecule exists.
		/// </summary>
		private void NewSeqCreateChain(int begin, int end, string type, string name)
		{
			if (begin > 0 && end > 0)
			{
				Chain chain = new Chain();
				chain.startNum = begin;
				chain.endNum = end;
				chain.Sequence = newSeq;

				chain.Type = "CHAIN:" + type;
				chain.Name = name;

				newSeq.AddChain(chain);
				if (newSeq.Molecule != null)
				{
					newSeq.Molecule.AddChild(chain);
				}
			}
		}

		/// <summary>
		/// The disulfide stays in disulfideList until GetMolecule adds and initializes it.
		/// </summary>
		private void NewSeqCreateDisulfide(int begin, int end)
		{
			Disulfide disulfide = new Disulfide();
			disulfide.startNum = begin;
			disulfide.endNum = end;
			disulfide.Sequence = newSeq;
			disulfideList.Add(disulfide);
		}

		/// <summary>
		/// Makes one SequenceUnit per character other than a space, in order. After the filtering
		/// in EndElement, every character is a letter or digit.
		/// </summary>
		private void NewSeqCreateSequenceUnit(string str)
		{

			string s = str;

			for (int i=0; i<s.Length; i++)
			{

				char temp = s[i];

				if (temp != ' ')
				{

					SequenceUnit seqUnit = new SequenceUnit(temp.ToString());
					newSeq.AddSequence(seqUnit);
				}

			}

		}

		#region get
		/// <summary>
		/// Returns null when there is no sequence or it has no units. DisableAgeUp stays true while
		/// children are added and is reset just before returning.
		/// </summary>
		public Molecule GetMolecule()
		{
			if (newSeq != null && newSeq.SequenceList.Count > 0)
			{

				Molecule mol = new Molecule();
				mol.DisableAgeUp = true;

				mol.AddChild(newSeq);
				foreach(SequenceUnit seqUnit in newSeq.SequenceList)
				{
					mol.AddChild(seqUnit);
				}

				// Each disulfide is initialized after it joins the molecule. The list is cleared
				// so a second call does not add the same objects again.
				foreach(Disulfide disulfide in disulfideList)
				{
					mol.AddChild(disulfide);
					disulfide.Initialize();
				}
				disulfideList.Clear();
				if (CheshireMol != null && CheshireMol.SequenceTemplateList != null)
				{
					mol.SequenceTemplateList = CheshireMol.SequenceTemplateList;
				}

				if (CheshireMol != null)
				{
					Dictionary<int, List<Sgroup>> dic = CheshireMol.SequenceDictionary;
					if(dic!= null)
					{
						// Maps dictionary key i to unit i-1 and stops at the first missing key.
						// For example, keys 1, 2, 3 and 5 link only the first three units. Keys
						// beyond the number of units leave those sgroups unlinked.
						for (int i = 1; dic.ContainsKey(i); i++)
						{
							Sgroup sgroup = dic[i][0];
							SequenceUnit seqUnit = (newSeq.SequenceList.Count >= i) ? newSeq.SequenceList[i - 1] : null;
							if (sgroup != null && seqUnit != null)
							{
								seqUnit.RelatedAbbrev = sgroup;
	
								if (sgroup.IsSequenceModified)
								{
									Sgroup sgroupData = sgroup.GetModificationData();
									if (sgroupData != null)
									{
										seqUnit.ModificationDescription = sgroupData.DataText;
										sgroupData.Destroy();
									}
									// The SuperatomClass is saved before SetModified and restored
									// afterwards when it starts with "XLINK", so that prefix is
									// kept.
									bool resetCXL = false;
									string type = seqUnit.RelatedAbbrev.SuperatomClass;
									if (seqUnit.RelatedAbbrev.SuperatomClass.StartsWith("XLINK"))
									{
										resetCXL = true;
									}
									seqUnit.SetModified();
									if (resetCXL)
									{
										seqUnit.RelatedAbbrev.SuperatomClass = type;
									}
									
									// For amino-acid classes with multi-letter text, a "MOD" or
									// "XLINK" prefix is removed to name the template class, so
									// "MODAA" looks up "AA". The text is then replaced with that
									// abbreviation's one-letter display name.
									if (sgroup.SuperatomClass.EndsWith("AA") && seqUnit.RelatedAbbrev.Text.Length > 1)
									{
										string templateClass = seqUnit.RelatedAbbrev.SuperatomClass.StartsWith("MOD") ? seqUnit.RelatedAbbrev.SuperatomClass.Substring("MOD".Length) :
															   seqUnit.RelatedAbbrev.SuperatomClass.StartsWith("XLINK") ? seqUnit.RelatedAbbrev.SuperatomClass.Substring("XLINK".Length) :
															   seqUnit.RelatedAbbrev.SuperatomClass;
										Abbreviation aa = Sgroup.GetAbbreviationWithDisplayName(seqUnit.RelatedAbbrev.Text, templateClass, true, CheshireMol);
										if (aa != null)
										{
											seqUnit.RelatedAbbrev.Text = aa.OneLetterDisplayName;
										}
									}
								}
								if (sgroup.Text.Length == 1 && seqUnit.Name != sgroup.Text)
								{
									seqUnit.Name = sgroup.Text;
								}
							}
						}
						// The dictionary is consumed: it is cleared and detached, realignment is
						// flagged, and CheshireMol is attached to the new molecule.
						dic.Clear();
						CheshireMol.SequenceDictionary = null;
						CheshireMol.SequenceNeedsRealign = true;
						mol.CheshireMolecule = CheshireMol;

						ArrayList chains = CheshireMol.GetChildrenOfType(Sgroup.OTYPE);
						if(chains != null)
						{
							// Walks the sgroups from last to first. Chain data and group
							// modification data are turned into chains or unit information and
							// then destroyed; mutation data becomes a mutation; DAT sgroups get
							// relative placement.
							for (int i = chains.Count - 1; i >= 0; i--)
							{
								Sgroup chain = chains[i] as Sgroup;
								if (chain.Type.Equals("DAT"))
								{
									chain.DataRelativePlacementFlag = true;
								}
								if (chain.IsMutationData)
								{
									SequenceUnit.CreateMutationFromData(chain, mol);
								}
								if (chain.IsChainDataUniprot)
								{
									Chain.CreateChainFromData(chain, mol);
									chain.Destroy();
								}
								if (chain.IsGroupModificationData)
								{
									SequenceUnit.SetGroupModificationInformation(chain);
									chain.Destroy();
								}
							}
						}
					}
				}

				mol.DisableAgeUp = false;
				return mol;
			}
			return null;
		}
		#endregion




		protected void ProcessSequence(string sequence)
		{
			// Uses the shared static engine instance, so every handler's scripts run in the same
			// engine.
			ProcessSequence(sequence, CheshireAccess.StaticInstance);
		}

		protected void ProcessSequence(string sequence, CheshireAccess ca)
		{
			// Does nothing once an error is recorded, so one bad feature stops the whole structure
			// from being built.
			if (encounteredError) return;

			try
			{
				if (ca.IsUniprotInitializedInstance)
				{
					ca.RunScriptInstance("InitializeEnvironment()");
					// The sequence is placed in the command without escaping. After the filtering
					// in EndElement it holds only letters and digits.
					ca.RunScriptInstance("ProcessSequence(\"" + sequence + "\");");
					string temp = ca.ScriptResultInstance;

					for (int i = 0; i < chainScripts.Count; i++)
					{
						string output;
						// A failing command throws UniprotException. The catch below turns it into
						// encounteredError and ErrorMsg, and the remaining commands are skipped.
						if (!ca.RunScriptInstanceUniprot(chainScripts[i], true, out output))
						{
							Console.WriteLine(ca.ScriptResultInstance);
							throw new UniprotException("\nFailed : \"" + chainScripts[i] + "\" : " + ca.ScriptResultInstance);
						}
					}

					for (int i = 0; i < modificationScripts.Count; i++)
					{
						string modificationScript = modificationScripts[i];
						// Removes a trailing evidence qualifier from the label. For example,
						// ModifyResidue(12,"Phosphoserine (By similarity)"); yields the condition
						// "By similarity" and becomes ModifyResidue(12,"Phosphoserine");. Other
						// parenthetical endings are left unchanged.
						if (modificationScript.EndsWith(")\");"))
						{
							string condition = modificationScript.Substring(0, (modificationScript.Length - 4)).Substring(modificationScript.LastIndexOf("(") + 1);
							if (condition.Contains("Potential") || condition.Contains("Probable") || condition.Contains("By similarity"))
							{
								modificationScript = modificationScript.Substring(0, modificationScript.LastIndexOf("("));
								modificationScript = modificationScript.Trim() + "\");";
							}
						}
						string output;
						if (!ca.RunScriptInstanceUniprot(modificationScript.Trim(), true, out output))
						{
							Console.WriteLine(ca.ScriptResultInstance);
							throw new UniprotException("\nFailed : \"" + modificationScript + "\" : " + ca.ScriptResultInstance);
						}
					}

					for (int i = 0; i < crosslinkScripts.Count; i++)
					{
						string crosslinkScript = crosslinkScripts[i];
						// Applies the same qualifier removal to crosslink labels.
						if (crosslinkScript.EndsWith(")\");"))
						{
							string condition = crosslinkScript.Substring(0, (crosslinkScript.Length - 4)).Substring(crosslinkScript.LastIndexOf("(") + 1);
							if (condition.Contains("Potential") || condition.Contains("Probable") || condition.Contains("By similarity"))
							{
								crosslinkScript = crosslinkScript.Substring(0, crosslinkScript.LastIndexOf("("));
								crosslinkScript = crosslinkScript.Trim() + "\");";
							}
						}
						string output;
						if (!ca.RunScriptInstanceUniprot(crosslinkScript.Trim(), true, out output))
						{
							Console.WriteLine(ca.ScriptResultInstance);
							throw new UniprotException("\nFailed : \"" + crosslinkScripts[i] + "\" : " + ca.ScriptResultInstance);
						}
					}

					for (int i = 0; i < sgroupScripts.Count; i++)
					{
						string output;
						if (!ca.RunScriptInstanceUniprot(sgroupScripts[i], true, out output))
						{
							Console.WriteLine(ca.ScriptResultInstance);
							throw new UniprotException("\nFailed : \"" + sgroupScripts[i] + "\" : " + ca.ScriptResultInstance);
						}
					}

					// A failed FinalizeStructure is only printed, and the engine's molecule is
					// still taken.
					if (!ca.RunScriptInstance("FinalizeStructure()"))
					{
						Console.WriteLine(ca.ScriptResultInstance);
					}

					CheshireMol = ca.GetTargetAsMoleculeInstance();

					chainScripts.Clear();
					modificationScripts.Clear();
					crosslinkScripts.Clear();
					sgroupScripts.Clear();

				}
				else if (chainScripts.Count + crosslinkScripts.Count > 0 || modificationScripts.Exists(m => !m.StartsWith("ProcessName(") && !m.StartsWith("ProcessAccessionNumber(")))
				{
					// Without the engine only a plain sequence is read (its residue letters, which LoadAction has
					// built; its name, accession and annotations are not kept); features that change the structure need it.
					encounteredError = true;
					// sgroupScripts alone do not lead here. The script lists are not cleared in
					// this branch.
					ErrorMsg = "Cheshire initialization failed.";
				}
			}
			catch (Exception ex)
			{
				// Any exception, including a failed command, ends up here, and its message becomes
				// ErrorMsg.
				encounteredError = true;
				ErrorMsg = ex.Message;
			}
		}

		/// <summary>
		/// Prints the same command sequence that ProcessSequence runs, one command per line,
		/// between InitializeEnvironment and FinalizeStructure.
		/// </summary>
		private void outputCheshireScript(string sequence)
		{
			StringBuilder scriptOut = new StringBuilder();
			scriptOut.Append("InitializeEnvironment();");
			scriptOut.Append("\n");
			scriptOut.Append("ProcessSequence(\"" + sequence + "\");");
			scriptOut.Append("\n");

			for (int i = 0; i < chainScripts.Count; i++)
			{
				scriptOut.Append(chainScripts[i]);
				scriptOut.Append("\n");
			}

			for (int i = 0; i < modificationScripts.Count; i++)
			{
				scriptOut.Append(modificationScripts[i]);
				scriptOut.Append("\n");
			}

			for (int i = 0; i < crosslinkScripts.Count; i++)
			{
				scriptOut.Append(crosslinkScripts[i]);
				scriptOut.Append("\n");
			}

			for (int i = 0; i < sgroupScripts.Count; i++)
			{
				scriptOut.Append(sgroupScripts[i]);
				scriptOut.Append("\n");
			}
			scriptOut.Append("FinalizeStructure();");
			scriptOut.Append("\n");
			Console.WriteLine(scriptOut);
		}

		
		/// <summary>
		/// ORIGINAL_RESIDUE and VARIATION_RESIDUE are sub-states entered only from the four
		/// variant-type feature states. All FEATURE_ states other than FEATURE_UNKNOWN last until
		/// the closing feature tag.
		/// </summary>
		public enum ParserStatesEnum
		{
			NO_STATE,
			ENTRY,
			NAME,
			ACCESSION,
			SEQUENCE,
			FEATURE_UNKNOWN,
			FEATURE_CHAIN,
			FEATURE_TRANSIT_PEPTIDE,
			FEATURE_SIGNAL_PEPTIDE,
			FEATURE_DISULFIDE_BOND,
			FEATURE_METAL_ION_BINDING_SITE,
			FEATURE_SEQUENCE_VARIANT,
			FEATURE_MUTAGENESIS_SITE,
			FEATURE_SEQUENCE_CONFLICT,
			FEATURE_HELIX,
			FEATURE_TURN,
			FEATURE_STRAND,
			ORIGINAL_RESIDUE,
			VARIATION_RESIDUE,
			FEATURE_INITIATOR_METHIONINE,
			FEATURE_MODIFIED_RESIDUE,
			FEATURE_SPLICE_VARIANT,
			FEATURE_REGION_OF_INTEREST,
			FEATURE_TRANSMEMBRANE_REGION,
			FEATURE_COMPOSITIONALLY_BIASED_REGION,
			FEATURE_PROPEPTIDE,
			FEATURE_BINDING_SITE,
			FEATURE_DOMAIN,
			FEATURE_TOPOLOGICAL_DOMAIN,
			FEATURE_GLYCOSYLATION_SITE,
			FEATURE_SHORT_SEQUENCE_MOTIF,
			FEATURE_REPEAT,
			FEATURE_SITE,
			FEATURE_ACTIVE_SITE,
			FEATURE_NONTERMINAL_RESIDUE,
			FEATURE_DNA_BINDING_REGION,
			FEATURE_ZINC_FINGER_REGION,
			FEATURE_COILED_COIL_REGION,
			FEATURE_NUCLEOTIDE_PHOSPHATE_BINDING_REGION,
			FEATURE_LIPID_MOIETY_BINDING_REGION,
			FEATURE_NONCONSECUTIVE_RESIDUES,
			FEATURE_PEPTIDE,
			FEATURE_CROSSLINK,
			FEATURE_CALCIUM_BINDING_REGION,
			FEATURE_UNSURE_RESIDUE,
			FEATURE_NONSTANDARD_AMINO_ACID,
		}
	}


}
