/*
 * Builds lookup tables of post-translational modifications from a text resource embedded in the
 * assembly, which is parsed when the list is constructed. The reader walks the resource line by
 * line and fills one PTMElement per record until a "//" line starts the next one. Elements whose
 * feature key starts with "MOD" are filed by their target's one-letter amino acid code. "CROSS"
 * elements go to a flat crosslink list. Both collections hold the same objects the parser keeps
 * filling.
 */
using System;
using System.IO;
using System.Collections;
using System.Reflection;

using CALSARIX.Draw.Utils;
using CALSARIX.Draw.Chemistry;

namespace CALSARIX.Draw.Chemistry
{
	/// <summary>
	/// Summary description for PTMList.
	/// </summary>
	[System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
    public class PTMList
	{
		#region class fields and constants

		/// <summary>
		/// Record tags as they appear, trimmed, in the first five columns of each resource line.
		/// </summary>
		private const string ID = "ID";
		private const string ACCESSION = "AC";
		private const string FEATURE = "FT";
		private const string TARGET = "TG";
		private const string POSITION_AA = "PA";
		private const string POSITION_PP = "PP";
		private const string CORRECTION_FORMULA = "CF";
		private const string MASS_DIFF = "MA";
		private const string CELL_LOCATION= "LC";
		private const string KEYWORD = "KW";
		
		#endregion

		#region public fields
		/// <summary>
		/// Maps a one-letter amino acid code, or "undefined", to an ArrayList of the MOD elements
		/// that target it.
		/// </summary>
		public Hashtable PTMElements;
		/// <summary>
		/// Crosslink elements are added as soon as their FT line is read, so later tags in the same
		/// record still update them.
		/// </summary>
		public ArrayList CrosslinkList;
		#endregion

		/// <summary>
		/// Constructor 
		/// </summary>
		public PTMList()
		{
			PTMElements = new Hashtable();
			CrosslinkList = new ArrayList();
			// Parsing runs here, so both collections are filled before the constructor returns;
			// the error string it returns is not kept.
			ReadPTMList();
		}

		#region class methods

		/// <summary>
		/// Load the ptmlist file
		/// </summary>
		/// <returns>error string</returns>
		private string ReadPTMList()
		{
			string loadErrors = string.Empty;
			try
			{
				Assembly assembly = Assembly.GetExecutingAssembly();
				if (assembly != null)
				{
                    // A missing resource yields a null stream, which leaves both collections empty
                    // and reports no error.
                    Stream stream = assembly.GetManifestResourceStream("CALSARIX.Draw.Foundation.Chemistry.ptmlist.txt");
                    if (stream != null)
					{
						StreamReader reader = new StreamReader(stream);
						if (reader != null)
						{
							string line;
							// Skips any header text before the first record, which must begin with
							// an ID line.
							do 
							{
								line = reader.ReadLine();
							}
							while ((line != null) && !(line.StartsWith(ID)));
							PTMElement ptmElement = new PTMElement();
							int lineNo = 1;

							while (true)
							{
								if (line == null) 
									break;
								try
								{
									string tag;
									string contents;
									// Longer lines split at column five: "ID   Acetylation" gives
									// tag "ID" and contents "Acetylation".
									if (line.Length > 5)
									{
										tag = line.Substring(0,5).Trim();
										contents = line.Substring(5).Trim();
									}
									else
									{
										// A short "//" line ends the record; a fresh element is
										// started, and parsing stops unless the next line is
										// another ID.
										if (line.StartsWith("//"))
										{
											ptmElement = new PTMElement();
											line = reader.ReadLine();
											lineNo++;
                                            if (line == null || !line.StartsWith(ID))
                                            {
                                                break;
                                            }
											continue;
										}
										else
										{
											line = reader.ReadLine();
											continue;
										}
									}
									switch(tag) 
									{
										case ID:
											ptmElement.Id = contents;
											// The ID text can preset a terminal position, which a
											// later PP line may overwrite.
											if (contents.StartsWith("Blocked amino end"))
												ptmElement.Position_PP = SequenceModificationElement.PositionEnum.NTerminal;
											else if(contents.StartsWith("Blocked carboxyl end"))
												ptmElement.Position_PP = SequenceModificationElement.PositionEnum.CTerminal;
											break;
										case ACCESSION:
											ptmElement.Accession = contents;
											break;
										case FEATURE:
											ptmElement.FeatureKey = contents;
											if (ptmElement.FeatureKey.StartsWith("CROSS"))
												CrosslinkList.Add(ptmElement);
											break;
										case TARGET:
                                            //Remove end period
                                            if(contents.EndsWith("."))
                                            {
                                                // Drops the trailing period so that "Lysine."
                                                // becomes "Lysine" and GetKey can match it exactly.
                                                contents = contents.Remove(contents.Length-1,1);
                                            }

											ArrayList targetList = new ArrayList();
											targetList.Add(contents);
											ptmElement.Target = targetList;
											// FeatureKey starts empty, so an element is filed only
											// if its FT line came before its TG line.
											if (ptmElement.FeatureKey.StartsWith("MOD"))
											{
												// Elements with the same amino acid key share one
												// list, and the first of them creates it.
												string rangeind = GetKey(contents);
												if (PTMElements.ContainsKey(rangeind))
													(PTMElements[rangeind] as ArrayList).Add(ptmElement);
												else
												{
													ArrayList tmplist = new ArrayList();
													tmplist.Add(ptmElement);
													PTMElements.Add(rangeind,tmplist);
												}
											}
											break;
										case POSITION_AA:
											ptmElement.Position_AA = contents;
											break;
										case POSITION_PP:
											// For example, "C-terminal." gives CTerminal;
											// unrecognized text sets Other only when no ID prefix
											// has already chosen a terminus.
											if (contents.StartsWith("C-"))
												ptmElement.Position_PP = SequenceModificationElement.PositionEnum.CTerminal;
											else if(contents.StartsWith("N-"))
												ptmElement.Position_PP = SequenceModificationElement.PositionEnum.NTerminal;
											else if (contents.StartsWith("Any"))
												ptmElement.Position_PP = SequenceModificationElement.PositionEnum.Anywhere;
											else if (ptmElement.Position_PP == SequenceModificationElement.PositionEnum.None) 
												ptmElement.Position_PP = SequenceModificationElement.PositionEnum.Other;
											break;
										case CORRECTION_FORMULA:
											ptmElement.CorrectionFormula = contents;
											break;
										case MASS_DIFF:
											ptmElement.MassDifference = contents;
											break;
										case CELL_LOCATION:
											ptmElement.CellLocation = contents;
											break;
										case KEYWORD:
											ptmElement.Keyword = contents;
											break;

									}
								}
								catch (System.Exception ex)
								{
									// Any failing line ends the whole read, and elements parsed up
									// to this point stay in the collections.
									Log.Error(ex,"Could not read PTMList " + line);
									loadErrors = ("Could not read PTMList " + line);
									break;
								}

								line = reader.ReadLine();
							}
							reader.Close();
						}
					}
				}
			}
			catch (Exception e)
            {
                Log.Error(e);
				loadErrors = ("Error on loading PTMList: " + e.Message);
			}
			return loadErrors;
		}

		/// <summary>
		/// Translate full names to the abbreviations (list of all 20 aa)
		/// </summary>
		/// <param name="target">full name of an amino acid</param>
		/// <returns>the abbreviation of that aa</returns>
		private string GetKey(string target)
		{
			// Matching is exact and case-sensitive, so any other name, including plural or
			// lowercase forms, maps to the shared "undefined" key.
			switch(target)
			{
				case "Alanine":
					return "A";
				case "Valine":
					return "V";
				case "Leucine":
					return "L";
				case "Tryptophan":
					return "W";
				case "Phenylalanine":
					return "F";
				case "Glutamate":
					return "E";
				case "Lysine":
					return "K";
				case "Cysteine":
					return "C";
				case "Histidine":
					return "H";
				case "Isoleucine":
					return "I";
				case "Tyrosine":
					return "Y";
				case "Arginine":
					return "R";
				case "Methionine":
					return "M";
				case "Serine":
					return "S";
				case "Aspartate":
					return "D";
				case "Asparagine":
					return "N";
				case "Proline":
					return "P";
				case "Threonine":
					return "T";
				case "Glutamine":
					return "Q";
				case "Glycine":
					return "G";
				default :
					return "undefined";
			}
		}

		#endregion

	}
}
