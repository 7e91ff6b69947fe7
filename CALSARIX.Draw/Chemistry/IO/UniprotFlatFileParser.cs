/*
 * Reads a UniProt-style flat file line by line and turns it into element events (StartElement,
 * Characters, EndElement) on a UniprotHandler, which builds the Molecule that Parse returns.
 * ProcessLine dispatches on each line's two-character code: ID opens an entry, the first AC line
 * gives the accession, FT lines start features, SQ opens a sequence, blank-coded lines carry
 * residues, and // closes the entry. A feature is only sent to the handler when the next line that
 * is not its continuation arrives. Until then its data waits in instance fields shared by
 * parseFeatureLine, rawDescriptionToDescription and featureTokensToHashMap. The description
 * helpers return their result through the editedDescription field, so each call must be followed
 * by reading that field.
 */
using System;
using System.IO;
using System.Collections;
using System.Text;
using System.Text.RegularExpressions;
using System.Collections.Generic;
using System.Xml.Serialization;
using CALSARIX.Draw.Utils;
using CALSARIX.Draw.Foundation;

namespace CALSARIX.Draw.Chemistry.IO {
    /// <summary>
    /// One instance carries record and feature state from one line to the next, so lines must be
    /// fed to ProcessLine in file order.
    /// </summary>
    public class UniprotFlatFileParser {
        // The handler that will be used during reading of the flat file.
        private UniprotHandler handler;
        /// <summary>
        /// EMPTY_STRING is a const, so its value is already fixed here even though it is declared
        /// further down; this value is stored as rawDescription when a feature line is too short to
        /// reach the description column.
        /// </summary>
        private static string NO_DATA = EMPTY_STRING;
        // In addition, we need to know if we have read a primary accession number, yet.
        private bool accessionNumberFound;
        /// <summary>
        /// Holds the first accession of the current record and is set back to null by the // line.
        /// </summary>
        private string accessionNumber;
        // In addition, we need to know if features were being read...
        private bool readingFeatures;
        /// <summary>
        /// Set by an SQ line and kept until the next line whose code is not two spaces; that line
        /// closes the sequence element before its own code is handled.
        /// </summary>
        private bool readingSequenceData;

        public const string EMPTY_STRING = "";
        /// <summary>
        /// Shared by all instances and filled by the first constructor call; a feature key missing
        /// from this map gives an empty type, and the feature is dropped without any event.
        /// </summary>
        protected static Dictionary<string, string> featureMap = null;
        /// <summary>
        /// Set by ID and cleared by //; while it is set, every line is copied into recordContents
        /// and a blank line throws.
        /// </summary>
        private bool inRecord;

        /// <summary>
        /// These fields describe the feature currently pending. parseFeatureLine sets them,
        /// continuation lines extend rawDescription, and ProcessLine reads them when it emits the
        /// feature.
        /// </summary>
        private string keyName = EMPTY_STRING;
        private string fromEndpoint = EMPTY_STRING;
        private string toEndpoint = EMPTY_STRING;
        private string rawDescription = EMPTY_STRING;
        /// <summary>
        /// Serves as the output of removeDescriptionText and removeFTId, which return void and
        /// write their result here.
        /// </summary>
        private string editedDescription = EMPTY_STRING;
        private string type = EMPTY_STRING;
        private string description = EMPTY_STRING;
        /// <summary>
        /// Filled by rawDescriptionToDescription for CONFLICT, VARIANT, VAR_SEQ and MUTAGEN
        /// features and read by featureTokensToHashMap; both are reset to empty for every other
        /// feature.
        /// </summary>
        private string original = EMPTY_STRING;
        private string variation = EMPTY_STRING;
        /// <summary>
        /// Holds the raw lines of the latest record, from its ID line up to and including its //
        /// line.
        /// </summary>
        private StringBuilder recordContents = new StringBuilder (EMPTY_STRING);

        public UniprotFlatFileParser () {
            // Dictionary.Add throws on a duplicate key, so the null check makes later constructor
            // calls reuse the existing table instead of filling it again.
            if (featureMap == null) {
                featureMap = new Dictionary<string, string> ();
                featureMap.Add ("INIT_MET", "initiator methionine");
                featureMap.Add ("SIGNAL", "signal peptide");
                featureMap.Add ("PROPEP", "propeptide");
                featureMap.Add ("TRANSIT", "transit peptide");
                featureMap.Add ("CHAIN", "chain");
                featureMap.Add ("PEPTIDE", "peptide");
                featureMap.Add ("TOPO_DOM", "topological domain");
                featureMap.Add ("TRANSMEM", "transmembrane region");
                featureMap.Add ("DOMAIN", "domain");
                featureMap.Add ("REPEAT", "repeat");
                featureMap.Add ("CA_BIND", "calcium-binding region");
                featureMap.Add ("ZN_FING", "zinc finger region");
                featureMap.Add ("DNA_BIND", "DNA-binding region");
                featureMap.Add ("NP_BIND", "nucleotide phosphate-binding region");
                featureMap.Add ("REGION", "region of interest");
                featureMap.Add ("COILED", "coiled-coil region");
                featureMap.Add ("MOTIF", "short sequence motif");
                featureMap.Add ("COMPBIAS", "compositionally biased region");
                featureMap.Add ("ACT_SITE", "active site");
                featureMap.Add ("METAL", "metal ion-binding site");
                featureMap.Add ("BINDING", "binding site");
                featureMap.Add ("SITE", "site");
                featureMap.Add ("NON_STD", "non-standard amino acid");
                featureMap.Add ("MOD_RES", "modified residue");
                featureMap.Add ("LIPID", "lipid moiety-binding region");
                featureMap.Add ("CARBOHYD", "glycosylation site");
                featureMap.Add ("DISULFID", "disulfide bond");
                featureMap.Add ("CROSSLNK", "cross-link");
                featureMap.Add ("VAR_SEQ", "splice variant");
                featureMap.Add ("VARIANT", "sequence variant");
                featureMap.Add ("MUTAGEN", "mutagenesis site");
                featureMap.Add ("UNSURE", "unsure residue");
                featureMap.Add ("CONFLICT", "sequence conflict");
                featureMap.Add ("NON_CONS", "non-consecutive residues");
                featureMap.Add ("NON_TER", "non-terminal residue");
                featureMap.Add ("HELIX", "helix");
                featureMap.Add ("STRAND", "strand");
                featureMap.Add ("TURN", "turn");
            }
        }

        ///<summary>
        /// Parses Uniprot flatfile.
        /// </summary> 
        public UniprotErrorCodes Parse (string filePath, UniprotHandler inputHandler, out Molecule retMol) {
            // FileNotFoundException derives from IOException, so a missing file also ends in
            // Unknown; a UniprotException thrown by the StreamReader overload is not an
            // IOException and passes through to the caller.
            handler = inputHandler;
            StreamReader reader = null;
            try {
                reader = new StreamReader (filePath);
                UniprotErrorCodes retErrCode = Parse (reader, inputHandler, out retMol);
                reader.Close ();
                return retErrCode;
            } catch (IOException exp) {
                Console.WriteLine (exp.Message);
                retMol = null;
                if (reader != null) {
                    reader.Close ();
                }
                return UniprotErrorCodes.Unknown;
            }
        }
        ///<summary>
        /// Parses Uniprot flatfile.
        /// </summary> 
        public UniprotErrorCodes Parse (StreamReader sr, UniprotHandler inputHandler, out Molecule retMol) {
            handler = inputHandler;
            try {
                string rec = null;

                // The read loop stops early as soon as the handler raises its error flag, so the
                // lines after a failing line are never processed.
                handler.StartDocument ();
                while ((rec = sr.ReadLine ()) != null) {
                    ProcessLine (rec);
                    if (handler.encounteredError) {
                        break;
                    }
                }
                // Success needs a built sequence with at least one entry and no handler error. Any
                // other outcome throws UniprotException with the handler's message, so only an
                // IOException turns into the Unknown code here.
                if ((handler.newSeq != null) && (handler.newSeq.SequenceList.Count > 0) && !handler.encounteredError) {
                    // The handler's sequence is initialized before the molecule is taken from the
                    // handler. Both branches then clear newSeq and CheshireMol on the handler.
                    handler.newSeq.Initialize ();
                    retMol = handler.GetMolecule ();
                    handler.newSeq = null;
                    handler.CheshireMol = null;
                    return UniprotErrorCodes.Success;
                } else {
                    retMol = null;
                    handler.newSeq = null;
                    handler.CheshireMol = null;
                    throw new UniprotException (handler.ErrorMsg);
                }
            } catch (System.IO.IOException exp) {
                Console.WriteLine (exp.Message);
                retMol = null;
                return UniprotErrorCodes.Unknown;
            }
        }
        ///<summary>
        /// Returns the raw input of the current record.</summary>
        /// <returns>string Uniprot flatfile raw contents of the current Uniprot record </returns>
        public string GetRecordContents () {
            // The text stays available after the // line and is replaced only when the next ID
            // line starts a new record.
            return recordContents.ToString ();
        }
        ///<summary>
        /// Processes a single line of the Uniprot flatfile.
        /// </summary> 
        private void ProcessLine (string line) {
            // A fresh attribute table is made for each line and cleared after use, because the
            // same table is passed to several StartElement calls.
            Hashtable atts = new Hashtable ();
            string ident;
            string restOfLine;
            string[] tokens = null;

            // Blank lines are skipped between records and throw inside one.
            if (line.Length == 0) {
                if (inRecord) {
                    throw (new Exception ("Blank line not allowed inside a record"));
                }
                return;
            }
            if (inRecord) {
                recordContents.Append (line + "\n");
            }
            // Every line that is not empty must have at least two characters, since a
            // one-character line makes Substring throw.
            ident = line.Substring (0, 2);
            restOfLine = line.Substring (2).Trim ();
            if (readingFeatures) {
                // Finds where the text after the line code starts. Continuation lines of a feature
                // start their text at column 34 or later, while a new FT key starts at column 5,
                // and any other line type starts earlier still. The first such early line ends the
                // pending feature.
                int indexOfStart = line.IndexOf (restOfLine.Trim (), 2);
                if (indexOfStart > 33) {
                    // We split and we continue here.
                    if (rawDescription.EndsWith ("-") || rawDescription.EndsWith ("/")) {
                        rawDescription += line.Substring (34);
                    } else {
                        rawDescription = rawDescription + " " + line.Substring (34);
                    }
                    return;
                } else {
                    // We are done reading this feature and can send the event...
                    type = keyNameToFeatureType (keyName);
                    if (type.Length > 0) {
                        description = rawDescriptionToDescription (keyName, rawDescription);
                        // A trailing period is dropped from the description that is sent in the
                        // element attributes.
                        if (description.EndsWith (".")) {
                            description = description.Remove (description.Length - 1);
                        }
                        atts.Add ("type", type);
                        atts.Add ("description", description);
                        // The order matters here: featureTokensToHashMap fills the handler's
                        // variations, attributes and positions between the start and end events,
                        // so the handler has them before the feature element closes.
                        handler.StartElement (EMPTY_STRING, EMPTY_STRING, "feature", atts);
                        featureTokensToHashMap (keyName);
                        handler.EndElement (EMPTY_STRING, EMPTY_STRING, "feature");
                        readingFeatures = false;
                    }
                }
            }
            // The sequence element stays open across all residue lines and closes on the first
            // line with a real code, normally the // line.
            if (readingSequenceData && !ident.Equals ("  ")) {
                readingSequenceData = false;
                handler.EndElement (EMPTY_STRING, EMPTY_STRING, "sequence");
                atts.Clear ();
            }
            if (ident.Equals ("ID")) {
                inRecord = true;
                recordContents.Remove (0, recordContents.Length);
                recordContents.Append (line + "\n");
                accessionNumberFound = false;
                readingSequenceData = false;
                handler.StartElement (EMPTY_STRING, EMPTY_STRING, "entry", atts);
                // The entry name is the first whitespace-separated token: for "ID   ABC_XYZ
                // Reviewed;" it is "ABC_XYZ".
                tokens = Regex.Split (restOfLine, "\\s+");
                string entryName = tokens[0];
                handler.StartElement (EMPTY_STRING, EMPTY_STRING, "name", atts);
                handler.Characters (entryName, 0, entryName.Length);
                handler.EndElement (EMPTY_STRING, EMPTY_STRING, "name");
                atts.Clear ();
            } else if (ident.Equals ("AC")) {
                // Only the first token of the first AC line in a record is used; the other
                // accessions and later AC lines are ignored until the next ID line.
                if (!accessionNumberFound) {
                    accessionNumberFound = true;
                    // For "AC   A1; B2;" the split on semicolons gives "A1" as the accession.
                    tokens = Regex.Split (restOfLine, ";\\s*");
                    accessionNumber = tokens[0];
                    handler.StartElement (EMPTY_STRING, EMPTY_STRING, "accession", atts);
                    handler.Characters (accessionNumber, 0, accessionNumber.Length);
                    handler.EndElement (EMPTY_STRING, EMPTY_STRING, "accession");
                    atts.Clear ();
                }
            } else if (ident.Equals ("FT")) {
                // This overwrites the pending feature fields. Any earlier pending feature with a
                // known key has already been emitted above, because a new key line always starts
                // before column 34.
                parseFeatureLine (line);
                readingFeatures = true;
            } else if (ident.Equals ("SQ")) {
                // The text on the SQ line itself is not used; only the lines with a blank code
                // that follow it supply residues.
                readingSequenceData = true;
                handler.StartElement (EMPTY_STRING, EMPTY_STRING, "sequence", atts);
            } else if (ident.Equals ("  ")) {
                if (readingSequenceData) {
                    // All whitespace inside a line is removed, so "MKT AAL" becomes "MKTAAL"
                    // before it is passed to Characters.
                    string sqLine = Regex.Replace (restOfLine, "\\s+", EMPTY_STRING);
                    handler.Characters (sqLine, 0, sqLine.Length);
                } else {
                    // A line with a blank code is only valid inside a sequence block; anywhere
                    // else it aborts the parse with an exception.
                    throw (new Exception ("blank identifier encountered for non-sequence lines."));
                }
            } else if (ident.Equals ("//")) {
                inRecord = false;
                accessionNumber = null;
                handler.EndElement (EMPTY_STRING, EMPTY_STRING, "entry");
                atts.Clear ();
            }
        }

        ///<summary>
        /// Passes the variations, attributes and positions of the current feature to the handler.
        ///<param name="keyName">the flat-file key name of the feature</param>
        /// </summary> 
        private void featureTokensToHashMap (string keyName) {
            // Fills the handler's per-feature state, which the handler reads between the feature's
            // start and end events.
            Hashtable posAtt;

            handler.variations.Clear ();
            // The variations list holds the original residue first, then each comma-separated
            // replacement. For original "A" and variation "V,L" the list is [A, V, L]. Nothing is
            // added when there is no original.
            if (original.Length > 0) {
                handler.variations.Add (original);
                if (variation.Length > 0) {
                    string[] variant = variation.Split (new char[] { ',' });
                    for (int i = 0; i < variant.Length; ++i) {
                        // different variations are stored in an arraylist, handler will pick this part.
                        handler.variations.Add (variant[i]);
                    }
                }
            }
            posAtt = new Hashtable ();
            handler.featureAttributes.Clear ();
            handler.featureAttributes.Add ("type", type);
            handler.featureAttributes.Add ("description", description);
            // Equal endpoints, such as 12 and 12, give one "position" entry; otherwise the feature
            // gets separate "begin" and "end" entries.
            if (toEndpoint.Equals (fromEndpoint)) {
                // only one position.
                posAtt.Clear ();
                posAtt.Add ("position", fromEndpoint);
                handler.SetFeaturePosition ("position", posAtt);
            } else {
                // a range of positions
                posAtt.Clear ();
                posAtt.Add ("position", fromEndpoint);
                handler.SetFeaturePosition ("begin", posAtt);
                posAtt.Clear ();
                posAtt.Add ("position", toEndpoint);
                handler.SetFeaturePosition ("end", posAtt);
            }
        }
        /// <summary>
        /// Maps flat-file feature name into default feature type by name
        /// </summary>
        private string keyNameToFeatureType (string flatFileKeyName) {
            // An empty result tells ProcessLine to drop the feature.
            string retData = EMPTY_STRING;

            if (featureMap.ContainsKey (flatFileKeyName)) {
                retData = featureMap[flatFileKeyName];
            } else {
                // throw away unrecognized feature.
                return string.Empty;
            }
            return retData;
        }
        ///<summary>
        /// Processes raw description for a feature.
        /// </summary> 
        private string rawDescriptionToDescription (string keyName, string inputDescription) {
            // Cleans a feature description in steps: it removes "Potential", "Probable" and "By
            // similarity" notes and any /FTId= tag, then trailing whitespace and one period. For
            // variant-type keys it also splits "x -> y" into original and variation. Each helper
            // writes editedDescription, which is read back into buffer. Any exception is logged,
            // and the trimmed input is returned unchanged.
            string buffer = null;

            try {
                buffer = inputDescription;
                removeDescriptionText (buffer, "Potential");
                buffer = editedDescription;
                removeDescriptionText (buffer, "Probable");
                buffer = editedDescription;
                removeDescriptionText (buffer, "By similarity");
                buffer = editedDescription;
                removeFTId (buffer);
                buffer = editedDescription;
                int length = buffer.Length;
                int i = length;
                // Steps back over trailing whitespace and then one period, so "Phosphoserine ."
                // ends up as "Phosphoserine ".
                for (; i > 0 && char.IsWhiteSpace (buffer[i - 1]); --i) {
                    // skip
                }

                if ((i > 0) && (buffer[i - 1] == '.')) {
                    --i;
                }
                if (i < length) {
                    buffer = buffer.Remove (i, length - i);
                }
                original = EMPTY_STRING;
                variation = EMPTY_STRING;
                if (keyName.Equals ("CONFLICT")
                    || // pull x->y out of raw description
                    keyName.Equals ("VARIANT") || keyName.Equals ("VAR_SEQ") || keyName.Equals ("MUTAGEN")) {
                    length = buffer.Length;
                    i = buffer.IndexOf ("->");
                    // An arrow at position 0 is not treated as a substitution, because the test
                    // needs i > 0. Such text falls through to the "Missing" branch.
                    if (i > 0) {
                        string bef = buffer.Substring (0, i);
                        for (int j = bef.Length - 1; j >= 0; --j) {
                            if (bef[j] == ' ') {
                                bef = bef.Remove (j, 1);
                            }
                        }
                        original = String.Copy (bef);
                        // Example: "A -> V (in dbSNP:rs1)" gives original "A". The scan after the
                        // arrow stops at '(' and gives variation "V" with spaces removed, and
                        // buffer keeps "(in dbSNP:rs1)".
                        i += 2; //3rd element after ->
                        for (; i < length && char.IsWhiteSpace (buffer[i]); ++i) {
                            // skip
                        }
                        int start = i;
                        for (; i < length && buffer[i] != ':' && buffer[i] != '('; ++i) {
                            // skip
                        }
                        string after = buffer.Substring (start, i - start);
                        for (int j = after.Length - 1; j >= 0; --j) {
                            if (after[j] == ' ') {
                                after = after.Remove (j, 1);
                            }
                        }
                        variation = String.Copy (after);
                        buffer = buffer.Remove (0, i);
                    } else {
                        //deletion case, have to create no instance
                        i = buffer.IndexOf ("Missing");
                        // A deletion such as "Missing (in allele X)" gives no original or
                        // variation. The word and everything up to ':' or '(' are cut off, leaving
                        // "(in allele X)".
                        if (i >= 0) {
                            // i + string length of "Missing".
                            int j = i + 7;
                            for (; j < length && buffer[j] != ':' && buffer[j] != '('; ++j) {
                                // skip
                            }
                            buffer = buffer.Remove (0, j);
                        }
                    }
                    length = buffer.Length;
                    for (; length > 0 && char.IsWhiteSpace (buffer[length - 1]); --length) {
                        // skip
                    }
                    if (length > 0) {
                        // A note in parentheses loses its brackets, gains a period and gets a
                        // capital first letter, so "(in dbSNP:rs1)" becomes "In dbSNP:rs1.". A
                        // leading colon is removed and a period is appended.
                        if (buffer[0] == '(' && buffer[length - 1] == ')') {
                            buffer = buffer.Remove (length - 1) + ".";
                            buffer = buffer.Remove (0, 1);
                            if (char.IsLower (buffer[0])) {
                                buffer = char.ToUpper (buffer[0]) + buffer.Substring (1);
                            }
                        } else if (buffer[0] == ':') {
                            buffer = buffer.Remove (0, 1);
                            buffer += '.';
                        }
                    }
                }
            } catch (Exception exp) {
                CALSARIX.Draw.Utils.Log.Error (exp);
                return inputDescription.Trim ();
            }
            return buffer.Trim ();
        }
        ///<summary>
        /// Removes unneeded description text.
        /// </summary> 
        private void removeDescriptionText (String buf, string txt) {
            // Only the first match is checked. It is removed only as a whole word: it must follow
            // the start, '(' or whitespace, and be followed by the end, ')' or '.'. "Phosphoserine
            // (Potential)." loses "(Potential)" together with its brackets, leaving "Phosphoserine
            // .". A following period is kept.
            editedDescription = buf;
            int i = buf.IndexOf (txt);
            if (i >= 0) {
                if (i == 0 || // match found
                    buf[i - 1] == '(' || char.IsWhiteSpace (buf[i - 1])) {
                    int txtLen = txt.Length;
                    int bufLen = buf.Length;
                    if (i + txtLen == bufLen || buf[i + txtLen] == ')' || buf[i + txtLen] == '.') {
                        if (i > 0 && buf[i - 1] == '(' && i + txtLen < bufLen && buf[i + txtLen] == ')') {
                            // remove parentheses
                            --i;
                            txtLen += 2;
                        }
                        editedDescription = buf.Remove (i, txtLen);
                    }
                }
            }
        }
        ///<summary>
        /// Removes the feature identifier text.
        /// </summary> 
        private void removeFTId (String buf) {
            // Removes "/FTId=" plus the identifier up to whitespace or a period, and that period
            // too, so "Isoform 2. /FTId=X1." becomes "Isoform 2. ".
            editedDescription = buf;
            int i = buf.IndexOf ("/FTId=");
            if (i >= 0) {
                int bufLen = buf.Length;
                int start = i + 6;
                for (; start < bufLen && buf[start] != '.' && !char.IsWhiteSpace (buf[start]); ++start) {
                    // skip
                }
                if (start < bufLen && buf[start] == '.') {
                    ++start;
                }
                editedDescription = buf.Remove (i, start - i);
            }
        }

        ///<summary>
        /// Invoked each time a feature line is encountered in 'Features' section.
        /// </summary> 
        private void parseFeatureLine (string line) {
            // Reads fixed columns: the key from columns 5–12, the start from 14–19, the end from
            // 21–26 and the description from column 34 on. A field left empty means the line was
            // too short to reach it.
            int length = line.Length;

            if (length >= 13) {
                keyName = line.Substring (5, 8).Trim ();
            } else {
                keyName = EMPTY_STRING;
            }
            if (length >= 20) {
                fromEndpoint = line.Substring (14, 6).Trim ();
                // A '<' on the start or '>' on the end marks an uncertain bound and is stripped. A
                // lone "?" becomes "-1", and a "?" prefix is stripped, so "?12" becomes "12".
                if (fromEndpoint.StartsWith ("<")) {
                    fromEndpoint = fromEndpoint.Substring (1);
                } else if (fromEndpoint.Equals ("?")) {
                    fromEndpoint = "-1";
                } else if (fromEndpoint.StartsWith ("?")) {
                    fromEndpoint = fromEndpoint.Substring (1);
                }
            } else {
                fromEndpoint = EMPTY_STRING;
            }
            if (length >= 27) {
                toEndpoint = line.Substring (21, 6).Trim ();
                if (toEndpoint.StartsWith (">")) {
                    toEndpoint = toEndpoint.Substring (1);
                } else if (toEndpoint.Equals ("?")) {
                    toEndpoint = "-1";
                } else if (toEndpoint.StartsWith ("?")) {
                    toEndpoint = toEndpoint.Substring (1);
                }
            } else {
                toEndpoint = EMPTY_STRING;
            }
            if (length >= 34) {
                rawDescription = line.Substring (34).Trim ();
            } else {
                rawDescription = NO_DATA;
            }
        }
    }
}
