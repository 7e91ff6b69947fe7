/*
 * Reads molfile-format text (plain molfiles, rxnfiles and Rgroup files) from a line reader into a
 * Molecule node tree. ReadMolfile looks at the first line and hands off to ReadRxnfile, ReadRGfile
 * or ReadSimpleMolfile. Each of these reads header lines with ReadMolfileHeader and a connection
 * table with ReadMolfileCTAB, which builds atoms, bonds, atom lists, appendix properties and
 * Sgroups in file order and passes V3000 tables to a MoleculeReaderV3000Molfile. State kept in
 * fields across one read (Rgroup label counts, MUL sgroups, phantom atoms) is reset by ReadMolfile
 * and used by later steps such as ReadRGfile's cleanup and ConvertPXA, so calls on one instance
 * share it. After each table is read, ring atoms for organometallic units, stereo groups,
 * configuration labels and reagent text are derived from the tree.
 */
#define COMPILE_OPTION_CREATE_COMPATIBLE_HEADER

using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.Drawing;
using System.Globalization;

using CALSARIX.Draw.Nodes;
using CALSARIX.Draw.Utils;

namespace CALSARIX.Draw.Chemistry.IO
{
	/// <summary> The Molfile Reader Class
	/// 
	/// </summary>
	[EditorBrowsable(EditorBrowsableState.Never)]
	internal class MoleculeReaderMolfile
	{
		/// <summary>
		/// Periodic table source given to every Atom built from an atom line and to the
		/// organometallic interpretation.
		/// </summary>
		internal IPTableHolder ptableholder;
		/// <summary>
		/// Created on first need, with this reader as its argument, and then kept for every later
		/// V3000 read by this instance.
		/// </summary>
		internal MoleculeReaderV3000Molfile v3000reader;
		/// <summary>
		/// Maps an Rgroup number to the number of RGP labels that named it.
		/// ParseRgroupLabelMolfileAttribAppendixLine fills it, ReadRGfile reads and clears it, and
		/// ReadMolfile sets it to null at the start of each read.
		/// </summary>
		internal Hashtable rgroupNum;
		/// <summary>
		/// MUL sgroups found while reading SAL or SPA lines. ReadMolfileCTAB passes each one to
		/// CleanUpMultiSgroup at the end of a table and then sets the list back to null, so it
		/// never spans two tables.
		/// </summary>
		internal ArrayList multiSgroups;
		/// <summary>
		/// Maps a real atom to the phantom atom from its first PXA line. It lives for the whole
		/// file, so ConvertPXA can bond the phantoms once every table has been read.
		/// </summary>
		internal Hashtable pxaTable;
		/// <summary>
		/// When true, a successful read ends with ConvertSequenceRepresentationOnRead on the
		/// result.
		/// </summary>
		internal bool runSequenceBuilding = true;

		internal const bool bCreateHeaderInfoStrs = true;

		public const int UNCHECKED = -1;
		public const int CHECKED = 0;

		/// <summary>
		/// Uses the shared default periodic table holder.
		/// </summary>
		internal MoleculeReaderMolfile() : this(PTable.DefaultPTableHolder)
		{
		}

		internal MoleculeReaderMolfile(IPTableHolder pth)
		{
			ptableholder = pth;
		}

		//-----------------------------------------
		//        Main reading methods
		//-----------------------------------------

		// This is the function that reads a molecule, reaction or rgroup file.
		public virtual MoleculeIO.CTReadReport ReadMolfile(Molecule m, MolGenericArrayReader reader)
		{ // interface for the rest of this class
			// Clears the state from any earlier read, so Rgroup counts, MUL sgroups and phantom
			// atoms cannot carry over into this file.
			rgroupNum = null;
			multiSgroups = null;
			pxaTable = null;
			// Input with two or fewer visible characters counts as empty. The new Molecule is
			// assigned only to the local parameter, so the caller's object is left as it was
			// passed in.
			if (reader.ToString().Trim().Length <= 2)
			{
				m = new Molecule();
				return MoleculeIO.CTReadReport.EmptyData;
			}
			// Moves onto the first line. Everything below reads relative to the current line, so
			// each branch starts with the first line as current.
			reader.AdvanceToNextLine();

			MoleculeIO.CTReadReport read_Report;

			// A reaction file is detected by its first four characters. The V3000 marker is
			// expected in the five columns that start after the tag and a separator.
			if (string.Intern(reader.GetCurLineSubString(0, 4)) == "$RXN")
			{
				if (string.Intern(reader.GetCurLineSubString(5, 5)) == "V3000")
				{
					if (v3000reader == null)
					{
						v3000reader = new MoleculeReaderV3000Molfile(this);
					}
					MoleculeIO.CTReadReport result;
					// A false return becomes Fail. An Exist3D result is passed on unchanged, and
					// any other result is reported as Success.
					if (!v3000reader.ReadV3000Rxnfile(m, reader, out result))
					{
						Console.WriteLine("error in rxn file reading");
						read_Report = MoleculeIO.CTReadReport.Fail;
					}
					else if (result == MoleculeIO.CTReadReport.Exist3D)
					{
						read_Report = result;
					}
					else
					{
						read_Report = MoleculeIO.CTReadReport.Success;
					}
				}
				else
				{
					// ReadRxnfile returns 0, -2 when 3D features were read, or a step code such as
					// 16, 17 or 18. A step code is logged and then thrown as an exception, so a
					// failed V2000 reaction never returns a Fail report from here.
					int rxn_Error = ReadRxnfile(m, reader);
					if (rxn_Error == -2)
					{
						read_Report = MoleculeIO.CTReadReport.Exist3D;
					}
					else if (rxn_Error != 0)
					{
						read_Report = MoleculeIO.CTReadReport.Fail;
						string message = "Rxnfile error code " + rxn_Error;
						Console.WriteLine(message);
						m = new Molecule();
						throw new Exception(message);
					}
					else
					{
						read_Report = MoleculeIO.CTReadReport.Success;
					}
				}
			}
			else if (string.Intern(reader.GetCurLineSubString(0, 4)) == "$MDL")
			{
				// For Rgroup files, a step code from ReadRGfile is only logged and turned into a
				// Fail report. No exception is thrown.
				int rg_Error = ReadRGfile(m, reader);
				if (rg_Error == -2)
				{
					read_Report = MoleculeIO.CTReadReport.Exist3D;
				}
				else if (rg_Error != 0)
				{
					read_Report = MoleculeIO.CTReadReport.Fail;
					Console.WriteLine("rgfile error code " + rg_Error);
				}
				else
				{
					read_Report = MoleculeIO.CTReadReport.Success;
				}
			}
			else
			{
				// Any other first line is taken as the name line of a plain molfile.
				read_Report = ReadSimpleMolfile(m, reader);
			}


			// Post-processing runs only on a usable result: sequence conversion if enabled,
			// fixed-3D conversion, then phantom-atom bonds from pxaTable, which needs every table
			// of the file to be read already.
			if (read_Report != MoleculeIO.CTReadReport.Fail && read_Report != MoleculeIO.CTReadReport.EmptyData)
			{
				if (runSequenceBuilding)
					m.ConvertSequenceRepresentationOnRead();
				m.ConvertFixed3D();

				ConvertPXA(m);
				
				// The Chiral flag object has already been used by ReadMolfileCTAB to decide
				// between absolute and AND stereo groups. After that it is kept only for
				// three-dimensional molecules.
				if (m.GetChild(Chiral.OTYPE) != null && ! m.IsThreeDimensional)
				{
					m.GetChild(Chiral.OTYPE).Destroy();
				}
				
			}
			return read_Report;
		}

		/// <summary> 
		/// </summary>
		public virtual void ReadRxnfileHeader(Molecule m, MolGenericArrayReader reader)
		{
			// Reads the three rxnfile header lines: the name line, then a line with initials in
			// columns 0-5, program in 6-14, date in 15-26 and a registry number in 27-33, then a
			// comment line. It ends with the comment line still current.
			m.SourceOfInfo = "rxnfile";
			
			m.SetProperty(Molecule.NAME, reader.CurLineAsString.Trim());
			reader.AdvanceToNextLine();
			m.Initial = reader.GetCurLineSubString(0,6).Trim();
			m.Origin = reader.GetCurLineSubString(6,9).Trim();
			m.Date_String = reader.GetCurLineSubString(15,12).Trim();
			// regno only if > 0
			int regno = reader.ParseInteger(27,7);
			// A registry field of zero is not stored, so a molecule without a number keeps the
			// Regno it had.
			if (regno != 0)
				m.Regno = regno;
			reader.AdvanceToNextLine();
			m.SetProperty(Molecule.COMMENTS, reader.CurLineAsString.Trim());
		}
		
		// Reads a rxnfile into a Molecule object.
		//   returns:
		//     int indicating error or success (0 means success, -2 means 3D features exist)
		public virtual int ReadRxnfile(Molecule m, MolGenericArrayReader reader)
		{
			// iRet is set to the code for the step about to run (16, 17 or 18), so an early return
			// tells which step failed. Objects already added to m stay there.
			int iRet;

			bool exist3D = false;

			// Set before any atom is added, so the flag is already on when the component tables
			// are read.
			m.markAtomsThatAreInRings = true;

			// ignore head line
		    reader.AdvanceToNextLine();

			// The header starts one line after the reaction tag.
			ReadRxnfileHeader(m, reader);

			// advance again to get to header line before atom and bond counts
			reader.AdvanceToNextLine();
	        
	        // read the number that specify reactants, products, and agents
			int numReactants, numAgents, numProducts;
			// The counts line gives reactants, products and agents in three-character fields at
			// columns 0, 3 and 6.
			numReactants = reader.FastMolfile3Int(0);
			numProducts = reader.FastMolfile3Int(3);
			numAgents = reader.FastMolfile3Int(6);
	        
			int numberMolecules;
			// Agent blocks are read only when their count is positive. For example, 2 reactants, 1
			// product and 0 agents give 3 component blocks.
			if (numAgents > 0)
				numberMolecules = numReactants + numProducts + numAgents;
			else
				numberMolecules = numReactants + numProducts;
	        
			// Need to create the objects which represent the arrow and containers
			ReactionArrow arrow = new ReactionArrow();
			// set the arrow layout so that this is the new way of doing reaction info display
			arrow.StartCoordinate = new Point3d(1.0, 0.0, 0.0);
			// The arrow runs from x 1.0 to x 1.5 in object coordinates, and Layout marks it for
			// arrow-based reaction layout.
			arrow.EndCoordinate = new Point3d(1.5, 0.0, 0.0);
			arrow.Layout = true;

			// Each component is added both to its container and to m. The reagent container is
			// joined to the arrow and the molecule only when agents exist, but it is created
			// either way.
			Fragment reactantContainer = new Fragment();
			Fragment productContainer = new Fragment();
			Fragment reagentContainer = new Fragment();

			arrow.AddChild(reactantContainer);
			arrow.AddChild(productContainer);
			m.AddChild(reactantContainer);
			m.AddChild(productContainer);
			if (numAgents > 0)
			{
				reagentContainer.IsReagent = true;
				arrow.AddChild(reagentContainer);
				m.AddChild(reagentContainer);
			}
			m.AddChild(arrow);

			Fragment currentContainer;
			currentContainer = reactantContainer;
			
			// Components appear in file order: all reactants, then all products, then agents.
			for (int i = 0; (i < numberMolecules); i++)
			{

				//read in each molecule file
				
				// advance to the start of the molecule
				reader.AdvanceToNextLine();
				iRet = 16;
				// Each component must open with a "$MOL" line, compared without case. Otherwise
				// code 16 is returned and the components read so far stay in m.
				if (string.Compare(reader.GetCurLineSubString(0, 4), "$MOL", true) != 0)
					return iRet;
				
				reader.AdvanceToNextLine();
				Fragment molecule = new Fragment();
				molecule.IsGroup = true;
				// The container changes only at the first product and at each agent. Later
				// products fall into the last branch, which leaves currentContainer as it is.
				if (i == numReactants)
				{
					// it's product
					currentContainer = productContainer;
					molecule.ReactionItem = "Product" + i;
				}
				else if (i >= numReactants + numProducts && numAgents > 0)
				{
					// it's agent
					currentContainer = reagentContainer;
					molecule.IsReagent = true;
					// Worked example: 1 reactant, 1 product and 2 agents give numberMolecules 4.
					// For i = 2 the index is -(4 - (2 + 2)) = 0, and for i = 3 it is -(4 - 5) = 1,
					// so agents count from zero.
					molecule.ReagentIndex = - (numberMolecules - (i + numAgents));
					molecule.ReactionItem = "Reagent" + molecule.ReagentIndex + 1;
				}
				else
				{
					// it's reactant
					molecule.ReactionItem = "Reactant" + i;
				}
				currentContainer.AddChild(molecule);
				m.AddChild(molecule);

				// Component_Num is the zero-based position of the component in the file.
				molecule.Component_Num = i;
				
				iRet = 17;
				// Any exception while reading the header lines is logged and reported as code 17.
				try
				{
					// These two lines read the header info and creater the (mol object)
					ReadMolfileHeader(molecule, reader);
				}
				catch (Exception e)
				{
					Log.Error(e);
					return iRet;
				}
				
				// ReadMolfileCTAB expects the counts line to be current, so the reader moves past
				// the third header line first.
				reader.AdvanceToNextLine();
				iRet = 18;
				// and finally read in the CT of the molecule:
				MoleculeIO.CTReadReport inThreeD;
				try
				{
					// Atoms and bonds are added to m. Passing the component fragment makes
					// ReadMolfileCTAB also add them, with stereo groups and reagent text, to that
					// fragment.
					inThreeD = ReadMolfileCTAB(m, reader, molecule);
				}
				catch (Exception e)
				{
					Log.Error(e);
					return iRet;
				}
				// One component with 3D features is enough to mark the whole reaction as 3D.
				if (inThreeD == MoleculeIO.CTReadReport.Exist3D)
				{
					exist3D = true;
				}

				// A plus sign goes after every reactant except the last and after every product
				// except the last. For example, 3 reactants and 2 products give pluses after
				// components 0, 1 and 3. Agents never get one.
				if ((i < numReactants - 1) || ((i >= numReactants) && (i < (numReactants + numProducts - 1))))
				{
					ReactionPlus plus = new ReactionPlus();
					
					m.AddChild(plus);
					currentContainer.AddChild(plus);
				}
			}

			// -2 tells ReadMolfile to report Exist3D. A step failure has already returned its own
			// code.
			if (exist3D)
			{
				return -2;
			}
			else
			{
				return 0;
			}
		}
		

		/// <summary> Reads an Rgroup file.
		/// 
		/// </summary>
		public virtual int ReadRGfile(Molecule m, MolGenericArrayReader reader)
		{
			// Reads the marker lines, the header, the core table and each Rgroup block. Every
			// structural check has its own code from 30 to 49 in iRet, and the first mismatch
			// returns that code with the objects read so far left in m.
			string curLineStr;
			int iRet;
			int rgroupNumber;
			int rgroupNumFromFile;
			bool exist3D = false;

			reader.AdvanceToNextLine();
			// The line after the Rgroup-file marker must start with "$MOL", compared in upper
			// case.
			string sIsMolHeader = string.Intern(reader.GetCurLineSubString(0, 4).ToUpper());
			iRet = 30;
			if (sIsMolHeader != "$MOL")
				return iRet;
			
			reader.AdvanceToNextLine();
			iRet = 31;
			if (string.Intern(reader.GetCurLineSubString(0, 4).ToUpper()) != "$HDR")
				return iRet;

			reader.AdvanceToNextLine();
			iRet = 32;
			try
			{
				// These two lines read the header info and creater the (mol object)
				ReadMolfileHeader(m, reader);
			}
			catch (Exception e)
			{
				Log.Error(e);
				return iRet;
			}
			reader.AdvanceToNextLine();
			iRet = 40;
			// The header block has to be closed by "$END HDR" before the core table starts with
			// "$CTAB".
			if (string.Intern(reader.GetCurLineSubString(0, 8).ToUpper()) != "$END HDR")
				return iRet;
			
			reader.AdvanceToNextLine();
			iRet = 41;
			if (string.Intern(reader.GetCurLineSubString(0, 5).ToUpper()) != "$CTAB")
				return iRet;
			
			reader.AdvanceToNextLine();

			// create an object to hold the rgroup definitions
			RgroupFragmentInfo rgrf = new RgroupFragmentInfo();
			// The RgroupFragmentInfo node holds the core fragment and every Rgroup, so the whole
			// query can be laid out as one unit.
			rgrf.Layout = true;
			m.AddChild(rgrf);

			// add the core mol
			// I need an object to be the container for things that are only for the rgroup/reaction file container presentation.
			Fragment core = new Fragment();
			// Rgroup_Num 0 marks the core. ReadMolfileCTAB then leaves the Chiral object off this
			// fragment and builds the core's stereo groups on m.
			core.Rgroup_Num = 0;
			core.Component_Num = 1;
			core.IsGroup = true;
			iRet = 42;
			//cache the core structure offset
			MoleculeIO.CTReadReport inThreeD;
			try
			{
				// Exceptions from the core table are logged and give code 42. Exceptions from
				// member tables further down are not caught here.
				inThreeD = ReadMolfileCTAB(m, reader, core);
			}
			catch (Exception e)
			{
				Log.Error(e);
				return iRet;
			}
			if (inThreeD == MoleculeIO.CTReadReport.Exist3D)
			{
				exist3D = true;
			}
			
			// The core is joined to the container only after its table is read, so its atoms are
			// already in place when it is added.
			rgrf.AddChild(core);
			m.AddChild(core);
		
			reader.AdvanceToNextLine();
			iRet = 43;
			if (string.Intern(reader.GetCurLineSubString(0, 9).ToUpper()) != "$END CTAB")
				return iRet;
		
			// Each pass handles one "$RGP" block until "$END MOL" closes the file. Any other line
			// returns 44.
			for (;;)
			{
				reader.AdvanceToNextLine();
				curLineStr = reader.CurLineAsString.ToUpper();

				if (curLineStr.StartsWith("$END MOL"))
				{
					break;
				}
				
				iRet = 44;
				if (!curLineStr.StartsWith("$RGP"))
					return iRet;
				
				iRet = 45;
				// add the new rgroups to the container
				reader.AdvanceToNextLine();
				// The Rgroup number comes from the first four columns and must be between 1 and
				// 999. Otherwise code 45 is returned.
				rgroupNumFromFile = reader.ParseInteger(0, 4);
				if ((rgroupNumFromFile <= 0) || (rgroupNumFromFile > 999))
				{
					// this means a bad rgroup number, get out!
					return iRet;
				}

				Rgroup rgroup = new Rgroup(rgroupNumFromFile);
				
				rgrf.AddChild(rgroup);
				m.AddChild(rgroup);

				// add in any dependent rlogics that I might have already created.
				ArrayList rlogics = m.GetChildrenOfType(RgroupLogicItem.OTYPE);
				if (rlogics != null)
				{
					for (int i = 0; i < rlogics.Count; i++)
					{
						RgroupLogicItem rlog = (RgroupLogicItem)rlogics[i];
						if (rlog != null && rlog.RgroupNumber == rgroupNumFromFile)
						{
							rgroup.AddChild(rlog);
						}
					}
				}

				iRet = 46;
				// rgroupNumber counts the members of this Rgroup and is raised before each line is
				// checked, so the first member gets Component_Num 1.
				rgroupNumber = 0;
				for (;;)
				{
					rgroupNumber++;
					reader.AdvanceToNextLine();
					curLineStr = reader.CurLineAsString.ToUpper();

					if (curLineStr.StartsWith("$END RGP"))
					{
						break;
					}

					if (!curLineStr.StartsWith("$CTAB"))
					{
						// get out
						return iRet;
					}
					iRet = 47;

					// Each "$CTAB" member becomes a group fragment that carries the Rgroup number,
					// and it is joined to the Rgroup before its table is read.
					Fragment frag = new Fragment();
					frag.Rgroup_Num = rgroupNumFromFile;
					frag.Component_Num = rgroupNumber;
					frag.IsGroup = true;

					rgroup.AddChild(frag);
					m.AddChild(frag);
					
					reader.AdvanceToNextLine();

					//cache the structure offset
					inThreeD = ReadMolfileCTAB(m, reader, frag);
					if ( inThreeD == MoleculeIO.CTReadReport.Exist3D )
					{
						exist3D = true;
					}

					iRet = 48;
					reader.AdvanceToNextLine();
					curLineStr = reader.CurLineAsString.ToUpper();
					// Every member table must be closed by "$END CTAB". Otherwise code 48 is
					// returned.
					if (!curLineStr.StartsWith("$END CTAB"))
						return iRet;
					iRet = 49;
				}
			}

			// Cleanup after all blocks: a logic item whose Rgroup was labelled by at most one RGP
			// entry gets its Frequency cleared. For example, if R1 appears on only one atom, the
			// count is 1 and Frequency becomes null.
			ArrayList rglogicsCleanup = m.GetChildrenOfType(RgroupLogicItem.OTYPE);
			if (rglogicsCleanup != null)
			{
				for (int i = 0; i < rglogicsCleanup.Count; i++)
				{
					RgroupLogicItem rglogic1 = (RgroupLogicItem)rglogicsCleanup[i];
					if (rglogic1 != null)
					{
						int rgNumber = rglogic1.RgroupNumber;
						if (rgroupNum != null && rgroupNum.Contains(rgNumber))
						{
							int occurence = (int)rgroupNum[rgNumber];
							if (occurence <= 1)
							{
								rglogic1.Frequency = null;
							}
						}
					}
				}
			}
			if (rgroupNum != null)
			{
				// The counts are cleared after use, because the dictionary outlives this call.
				rgroupNum.Clear();
			}

			// It is possible that this rgroup file specifies attachment points without specifying the
			// number of attachments on the Rgroup, going through this loop assures that the number
			// of attachments will come out right.
			ArrayList rgroupList = m.GetChildrenOfType(Rgroup.OTYPE);
			// For each Rgroup, every atom whose label list holds that number sets AttachmentCount
			// to its bond count. For example, an atom labelled 1 with two bonds gives R1 an
			// AttachmentCount of 2. When several atoms carry the label, the last one in atom order
			// wins.
			ArrayList atomList = m.GetChildrenOfType(Atom.OTYPE);
			if (rgroupList != null && atomList != null)
			{
				for (int i = 0; i < rgroupList.Count; i++)
				{
					Rgroup rg = (Rgroup)rgroupList[i];
					if (rg != null)
					{
						int rgNum = rg.Number;
						for (int j = 0; j < atomList.Count; j++)
						{
							Atom atom = (Atom)atomList[j];
							if (atom != null)
							{
								ArrayList labelLocations = atom.GetArrayListProperty(Atom.RGROUP_LABELLOCATION);
								if (labelLocations != null)
								{
									for (int k = 0; k < labelLocations.Count; k++)
									{
										if (DrawUtil.GetIntFromArrayList(labelLocations, k) == rgNum)
										{
											rg.AttachmentCount = atom.BondCount;
										}
									}
								}
							}
						}
					}
				}
			}
			

			if (exist3D)
			{
				// -2 means some table had a 3D feature list, and 0 means everything was read.
				iRet = -2;
			}
			else
			{
				iRet = 0;
			}
			return iRet;
		}

		/// <summary> Reads in a simple molfile.
		/// 
		/// </summary>
		public virtual MoleculeIO.CTReadReport ReadSimpleMolfile(Molecule m, MolGenericArrayReader reader)
		{
			ReadMolfileHeader(m, reader);
			reader.AdvanceToNextLine();
			if (reader.CurLineLen <= 0)
			{
				m = new Molecule();
				return MoleculeIO.CTReadReport.EmptyData;
			}

			return ReadMolfileCTAB(m, reader);
		}

		/// <summary> Parses lines 1-3 of the mol header.
		/// 
		/// </summary>
		public virtual void ReadMolfileHeader(CALSARIX.Draw.Nodes.Node m, MolGenericArrayReader reader)
		{
			// Callers pass a Molecule or a Fragment. The name and source are written through the
			// Node interface, and the line-2 and line-3 fields through this cast.
			Molecule mol = m as Molecule;

			m.SetProperty(Molecule.SOURCEOFINFO, "molfile");

			// Line 1
			m.SetProperty(Molecule.NAME, reader.CurLineAsString.Trim());
		
			// Line 2
			if (!reader.AdvanceToNextLine())
			{
				m = new Molecule();
				return;
			}
			// Line-2 columns: program 2-9, date 10-19, dimensional code 20-21, registry number
			// 46-51. A registry number of zero is not stored.
			mol.Origin = reader.GetCurLineSubString(2,8).Trim();
			mol.Date_String  = reader.GetCurLineSubString(10,10).Trim();
			mol.Dimensional_Code = reader.GetCurLineSubString(20, 2).Trim();
			int regno = reader.ParseInteger(46, 6);
			if (regno != 0)
				mol.Regno = regno;
                
			// Line 3
			if (!reader.AdvanceToNextLine())
			{
				m = new Molecule();
				return;
			}
		
			mol.Comments = reader.CurLineAsString.Trim();
		}
		
		/// <summary>   Parses the ctab from a V2000 molfile.
		/// 
		/// </summary>
		public virtual MoleculeIO.CTReadReport ReadMolfileCTAB(Molecule m, MolGenericArrayReader reader)
		{
			// Reads a table with no component fragment, so atoms, bonds and stereo groups are
			// added only to m.
			return ReadMolfileCTAB(m, reader, null);
		}
		
		/// <summary>   Parse the ctab from a V2000 molfile.
		/// 
		/// </summary>
		public virtual MoleculeIO.CTReadReport ReadMolfileCTAB(Molecule m, MolGenericArrayReader reader, Fragment fragmentInfo)
		{
			// exist3D is set by a "$3D" appendix line and chooses the Exist3D report.
			// rgroupLogicInfo is created on the first LOG line and shared by all later ones in
			// this table.
			bool exist3D = false;
			Node rgroupLogicInfo = null;
     
			// The counts line holds fixed three-character fields: atoms at 0, bonds at 3, atom
			// lists at 6, chiral flag at 12, appendix count at 30, and a version string at columns
			// 33-38.
			int atomCount = reader.FastMolfile3Int(0);
			int bondCount = reader.FastMolfile3Int(3);
			int atomListCount = reader.FastMolfile3Int(6);
			int chiralFlag = reader.FastMolfile3Int(12);
			// the remaining count fields are read but not used
			reader.FastMolfile3Int(15);
			reader.FastMolfile3Int(18);
			reader.FastMolfile3Int(21);
			reader.FastMolfile3Int(24);
			reader.FastMolfile3Int(27);
			int appendixCount = reader.FastMolfile3Int(30);
			// starting in V2000 there is a version field
			string versionString=reader.GetCurLineSubString(33,6).Trim();
			
			// at least the current CT is this version
			bool newFileFormat = versionString.Length>0;

			// do something to detect CTAB V3000 moledfile
			if (atomCount == 0 && bondCount == 0 && versionString.Length > 0)
			{
				if (string.Compare(versionString, "V3000", true) == 0 || string.Compare(versionString, " V3000", true) == 0)
				{
					if (v3000reader == null)
					{
						v3000reader = new MoleculeReaderV3000Molfile(this);
					}
					// version line 2000 format says V3000, reset reader curline to move the next V3000 line
					if ( ! v3000reader.AdvanceToNextV3000Line(reader) )
						return MoleculeIO.CTReadReport.Fail;
					return v3000reader.ReadV3000Molfile(m, reader);
				}
			}

			// An empty table gets a NoStruct placeholder, added to m and to the fragment. Reagent
			// fragments get none.
			if (atomCount == 0)
			{
				if (fragmentInfo != null && !fragmentInfo.IsReagent)
				{
					NoStruct noStruct = new NoStruct(NoStruct.OTYPE);
					if (fragmentInfo != null)
					{
						fragmentInfo.AddChild(noStruct);
					}
					m.AddChild(noStruct);
				}
				else if (fragmentInfo == null)
				{
					NoStruct noStruct = new NoStruct(NoStruct.OTYPE);
					m.AddChild(noStruct);
				}
			}
			
			// The version text is stored even when it is empty.
			m.SetProperty(Molecule.VERSION, versionString);

			// A nonzero chiral flag adds a Chiral object to m. It is also added to the fragment,
			// except for a Rgroup core, whose RGROUP_NUM is set and 0. Its presence later chooses
			// absolute stereo groups over an AND group.
			if (chiralFlag != 0)
			{
				Chiral chiral = new Chiral();
				if (fragmentInfo != null)
				{
					if (fragmentInfo.GetProperty(Molecule.RGROUP_NUM) == null || fragmentInfo.Rgroup_Num != 0)
					{
						fragmentInfo.AddChild(chiral);
					}
				}
				m.AddChild(chiral);
			}

			// create objects ...........
			ArrayList atomsInMolfileOrder = new ArrayList(atomCount);
			ArrayList bondsInMolfileOrder = new ArrayList(bondCount);
			ArrayList sgroupsInMolfileOrder = null;

			Atom atom;
			Bond bond;
			PointF offset = new PointF();

			// atom block
			for (int i = 0; (i < atomCount); i++)
			{
				// Each atom line is read by CreateAtomFromMolfileLine, which throws on a missing
				// atom symbol. Any such exception ends the whole table read.
				reader.AdvanceToNextLine();
				atom = CreateAtomFromMolfileLine(reader);
				atomsInMolfileOrder.Add(atom);
			}

			// Look for 3D coordinates
			bool has3DCoords = false;
			// One nonzero z coordinate is enough to mark the molecule as a model.
			foreach (Atom abc in atomsInMolfileOrder)
			{
				if (abc.Xyz.z != 0.0)
				{
					has3DCoords = true;
					break;
				}
			}
			if (has3DCoords)
			{
				m.IsAModel = has3DCoords;
			}

			// Find the offset that will translate all atoms to have positive coordinates
			if (atomsInMolfileOrder.Count > 0)
			{
				// offsetX follows the smallest x and offsetY the largest y, because y is inverted
				// further below. The offset is one inch minus these extremes in object units, and
				// it is passed to the Sgroup coordinate readers. The atoms themselves are only
				// scaled, not moved.
				double offsetX = (atomsInMolfileOrder[0] as Atom).Xyz.x;
				double offsetY = (atomsInMolfileOrder[0] as Atom).Xyz.y;
				foreach (Atom a in atomsInMolfileOrder)
				{
					if (a.Xyz.x < offsetX)
					{
						offsetX = a.Xyz.x;
					}
					if (a.Xyz.y > offsetY)
					{
						offsetY = a.Xyz.y;
					}
				}

				offset.X = (float)(SkcWriter.OBJECT_UNITS_PER_INCH - (offsetX / SkcWriter.ANGSTROMS_PER_OBJECT_UNIT));
				offset.Y = (float)(SkcWriter.OBJECT_UNITS_PER_INCH - (offsetY / SkcWriter.ANGSTROMS_PER_OBJECT_UNIT));

				// Scale all atoms to object units
				foreach (Atom a in atomsInMolfileOrder)
				{
					// For models, the unscaled coordinates are copied to OriginalCoords before
					// scaling overwrites Xyz. Each coordinate is then divided by the
					// angstroms-per-unit factor, and y is negated.
					if (m.IsAModel)
					{
						a.OriginalCoords = new Point3d(a.Xyz);
					}
					a.Xyz.x = a.Xyz.x / SkcWriter.ANGSTROMS_PER_OBJECT_UNIT;
					a.Xyz.y = -(a.Xyz.y / SkcWriter.ANGSTROMS_PER_OBJECT_UNIT);
					a.Xyz.z = a.Xyz.z / SkcWriter.ANGSTROMS_PER_OBJECT_UNIT;
				}
			}
			
			// Atoms must be added to m before the bond lines are read, because each bond looks up
			// its two atoms in this list. The flag is set whenever a fragment is being filled.
			m.AddArrayListOfChildren(Atom.OTYPE, atomsInMolfileOrder, fragmentInfo != null);
			
			// bond block
			for (int i = 0; (i < bondCount); i++)
			{
				// Bond lines come right after the atom lines. CreateBondFromMolfileLine resolves
				// the 1-based atom numbers against atomsInMolfileOrder.
				reader.AdvanceToNextLine();
				bond = CreateBondFromMolfileLine(reader, atomsInMolfileOrder);
				bondsInMolfileOrder.Add(bond);
			}
			
			m.AddArrayListOfChildren(Bond.OTYPE, bondsInMolfileOrder, fragmentInfo != null);

			// atom list block
			for (int i = 0; i < atomListCount; i++)
			{
				reader.AdvanceToNextLine();
				// Atom-list block lines follow the bonds, one per list, and each turns the atom it
				// names into a list atom "L".
				PaseAtomListBlock(reader, atomsInMolfileOrder, m.MoleculePTable);
			}

			//process the extra block if it exists
			if ((appendixCount > 0) | newFileFormat)
			{	// it's important to check for appendix processing first since there
				// can be a case where the appendix count is 0 but there may exist
				// an allowed $3D feature list
				bool chargeRemoveRadical = false;
				bool isotopeRemoval = false;
				sgroupsInMolfileOrder = new ArrayList();
				// i counts the appendix lines read, including lines consumed by S, G and A
				// entries. With a version string, only "M  END" or the end of input stops the
				// loop.
				for (int i = 0; newFileFormat || i < appendixCount; i++)
				{
					if ( !reader.AdvanceToNextLine() )
						break;
					// The first three columns pick the line family ("M  ", "S  ", "G  ", "A  ", "V
					// "). Columns 3-5 hold the property tag or, for A and V lines, an atom number.
					string appendixId = string.Intern(reader.GetCurLineSubString(0, 3));
					if (appendixId == "M  " && reader.GetCurLineSubString(3, 3).Trim() == "END")
						break;
					
					string appendixHeader = string.Intern(reader.GetCurLineSubString(3, 3).Trim());
					if (appendixId == "M  ")
					{
						if (appendixHeader == "CHG")
						{
							if (chargeRemoveRadical == false)
							{
								if (fragmentInfo == null)
								{
									m.RemovePropertyFromChildren(Atom.OTYPE, Atom.CHARGE);
									m.RemovePropertyFromChildren(Atom.OTYPE, Atom.RADICAL);
								}
								else
								{
									fragmentInfo.RemovePropertyFromChildren(Atom.OTYPE, Atom.CHARGE);
									fragmentInfo.RemovePropertyFromChildren(Atom.OTYPE, Atom.RADICAL);
								}
								
								chargeRemoveRadical = true;
							}
							// Each CHG, RAD, ISO, RBC, SUB, UNS and APO line sets the same kind of
							// value on the atoms it lists, through
							// ParseSimpleMolfileAttribAppendixLine.
							ParseSimpleMolfileAttribAppendixLine(reader, atomsInMolfileOrder, Atom.CHARGE, m.MoleculePTable);
						}
						else if (appendixHeader == "RAD")
						{
							if (chargeRemoveRadical == false)
							{
								if (fragmentInfo == null)
								{
									m.RemovePropertyFromChildren(Atom.OTYPE, Atom.CHARGE);
									m.RemovePropertyFromChildren(Atom.OTYPE, Atom.RADICAL);
								}
								else
								{
									fragmentInfo.RemovePropertyFromChildren(Atom.OTYPE, Atom.CHARGE);
									fragmentInfo.RemovePropertyFromChildren(Atom.OTYPE, Atom.RADICAL);
								}
								chargeRemoveRadical = true;
							}
							ParseSimpleMolfileAttribAppendixLine(reader, atomsInMolfileOrder, Atom.RADICAL, m.MoleculePTable);
						}
						else if (appendixHeader == "ISO")
						{
							if (isotopeRemoval == false)
							{
								if (fragmentInfo == null)
								{
									m.RemovePropertyFromChildren(Atom.OTYPE, Atom.ISOTOPE);
								}
								else
								{
									fragmentInfo.RemovePropertyFromChildren(Atom.OTYPE, Atom.ISOTOPE);
								}
									isotopeRemoval = true;
							}
							ParseSimpleMolfileAttribAppendixLine(reader, atomsInMolfileOrder, Atom.ISOTOPE, m.MoleculePTable);
						}
						else if (appendixHeader == "ALS")
						{
							ParseAtomListAppendixLine(reader, atomsInMolfileOrder);
						}
						else if (appendixHeader == "LIN")
						{
							ParseLinkAtomAppendixLine(reader, m, atomsInMolfileOrder, sgroupsInMolfileOrder);
						}
						else if (appendixHeader == "RBC")
						{
							ParseSimpleMolfileAttribAppendixLine(reader, atomsInMolfileOrder, Atom.RINGBONDCOUNT, m.MoleculePTable);
						}
						else if (appendixHeader == "SUB")
						{
							ParseSimpleMolfileAttribAppendixLine(reader, atomsInMolfileOrder, Atom.SUBSTITUTIONCOUNT, m.MoleculePTable);
						}
						else if (appendixHeader == "UNS")
						{
							ParseSimpleMolfileAttribAppendixLine(reader, atomsInMolfileOrder, Atom.UNSATURATED, m.MoleculePTable);
						}
						else if (appendixHeader == "APO")
						{
							ParseSimpleMolfileAttribAppendixLine(reader, atomsInMolfileOrder, Atom.RGROUPATTACHMENTPOINT, m.MoleculePTable);
						}
						else if (appendixHeader == "RGP")
						{
							ParseRgroupLabelMolfileAttribAppendixLine(reader, atomsInMolfileOrder);
						}
						else if (appendixHeader == "LOG")
						{
							// All LOG lines of a table share one RgroupLogicInfo node. ReadRGfile
							// later links each logic item to its Rgroup.
							if (rgroupLogicInfo == null)
							{
								rgroupLogicInfo = new RgroupLogicInfo(RgroupLogicInfo.OTYPE);
								m.AddChild(rgroupLogicInfo);
							}
							ParseRgroupLogic(m, rgroupLogicInfo, reader);
						}
						else if (appendixHeader == "AAL")
						{
							ParseRgroupAttachmentList(m, atomsInMolfileOrder, reader);
						}
						else if (appendixHeader == "REG")
						{
							// A REG registry number is read free-form from column 7 and goes to
							// the fragment when there is one, otherwise to m.
							reader.FreeFormParseOffset = 7;
							if (fragmentInfo != null)
							{
								fragmentInfo.Regno = reader.ParseFreeFormInteger();
							}
							else
							{
								m.Regno = reader.ParseFreeFormInteger();
							}
						}
						else if (appendixHeader == "STY")
						{
							// STY lines create the Sgroups. Every other S-prefixed line looks its
							// Sgroup up by number, so it applies only to Sgroups already defined.
							ParseSgroupSTYDefinitionLine(m, reader, sgroupsInMolfileOrder);
						}
						else if (appendixHeader == "SST")
						{
							ParseSgroupPropertyLine(m, sgroupsInMolfileOrder, reader, Sgroup.SUBTYPE, true);
							// After each SST line, every Sgroup of type SRU with subtype BLK is
							// rewritten as COP with subtype BLO.
							foreach (Sgroup sgroup in sgroupsInMolfileOrder)
							{
								if (sgroup.Type.Equals("SRU") && sgroup.Subtype.Equals("BLK"))
								{
									sgroup.Type = "COP";
									sgroup.Subtype = "BLO";
								}
							}
						}
						else if (appendixHeader == "SLB")
						{
							ParseSgroupPropertyLine(m, sgroupsInMolfileOrder, reader, Sgroup.MACCSLABEL);
						}
						else if (appendixHeader == "SCN")
						{
							ParseSgroupPropertyLine(m, sgroupsInMolfileOrder, reader, Sgroup.CONNECTIVITY, true);
						}
						else if (appendixHeader == "SAL")
						{
							ParseSgroupAtomOrBondListLine(m, sgroupsInMolfileOrder, atomsInMolfileOrder, reader, false);
						}
						else if (appendixHeader == "SBL")
						{
							ParseSgroupAtomOrBondListLine(m, sgroupsInMolfileOrder, bondsInMolfileOrder, reader, false);
						}
						else if (appendixHeader == "SDI")
						{
							// SDI, SDD, SBV and PXA coordinates are read with the same scaling and
							// y inversion as atoms, so they match the atom coordinates.
							ParseSgroupBracketInfoLine(m, sgroupsInMolfileOrder, reader, offset);
						}
						else if (appendixHeader == "SMT")
						{
							ParseSgroupSubscriptTextLine(m, sgroupsInMolfileOrder, reader);
						}
						else if (appendixHeader == "SDS")
						{
							ParseSgroupExpandedListLine(m, sgroupsInMolfileOrder, reader);
						}
						else if (appendixHeader == "SCD" || appendixHeader == "SED")
						{
							ParseSgroupTextData(m, sgroupsInMolfileOrder, reader, appendixHeader == "SED");
						}
						else if (appendixHeader == "SDD")
						{
							ParseSgroupDisplayInformation(m, sgroupsInMolfileOrder, reader, offset);
						}
						else if (appendixHeader == "SBV")
						{
							ParseSgroupBondVectorLine(m, sgroupsInMolfileOrder, bondsInMolfileOrder, reader, offset);
						}
						else if (appendixHeader == "CRS")
						{
							ParseSgroupBondCorrespondence(m, sgroupsInMolfileOrder, reader, bondsInMolfileOrder);
						}
						else if (appendixHeader == "SPL")
						{
							ParseSgroupHierarchyInformation(m, sgroupsInMolfileOrder, reader);
						}
						else if (appendixHeader == "SPA")
						{
							ParseSgroupAtomOrBondListLine(m, sgroupsInMolfileOrder, atomsInMolfileOrder, reader, true);
						}
						else if (appendixHeader == "SBT")
						{
							ParseSgroupPropertyLine(m, sgroupsInMolfileOrder, reader, Sgroup.BRACKETSTYLE);
						}
						else if (appendixHeader == "SNC")
						{
							// SUP COPOLYMER NUMERIC NON-INTERLACED RANDOM BLOCK ALTERNATING RANDOM ADJOINT
							ParseSgroupPropertyLine(m, sgroupsInMolfileOrder, reader, Sgroup.COMPONENTORDER);
						}
						else if (appendixHeader == "$3D")
						{
							// The feature count is at column 6. Parse3DFeatureList then reads
							// every feature line itself, so those lines are not seen by this loop.
							int featureCount = reader.FastMolfile3Int(6);
							Parse3DFeatureList(m, atomsInMolfileOrder, reader, featureCount, fragmentInfo);
							exist3D = true;
						}
						else if (appendixHeader == "SDT")
						{
							ParseSgroupDescriptionLine(m, sgroupsInMolfileOrder, reader);
						}
						else if (appendixHeader == "PXA")
						{
							ParsePhantomExtraLine(m, sgroupsInMolfileOrder, atomsInMolfileOrder, reader, offset);
						}
						else if (appendixHeader == "SCL")
						{
							ParseSgroupSequenceClassLine(m, sgroupsInMolfileOrder, reader);
						}
						else if (appendixHeader == "SAP")
						{
							ParseSgroupAttachmentLine(m, sgroupsInMolfileOrder, atomsInMolfileOrder, reader);
						}
					}
					else if (appendixId == "S  ")
					{
						if (appendixHeader == "SKP")
						{
							// An SKP line gives how many following lines to skip. They are read
							// past, and i is raised by the same amount.
							int curLineCount = reader.FastMolfile3Int(6);
							for (int lineCount = 0; lineCount < curLineCount; lineCount++)
							{
								reader.AdvanceToNextLine();
							}
							i = i + curLineCount;
						}
					}
					else if (appendixId == "G  ")
					{
						// A G line is followed by one text line, which is skipped.
						reader.AdvanceToNextLine();
						i++;
					}
					else if (appendixId == "A  ")
					{
						// An A line carries a 1-based atom number in columns 3-5, and the next
						// line holds the alias text. The atom becomes a carbon inside a new
						// superatom Sgroup labelled with that text.
						int atomIndex = int.Parse(appendixHeader) - 1;
						reader.AdvanceToNextLine();
						i++;
						Atom atom1 = (Atom)atomsInMolfileOrder[atomIndex];
						string abbrevStr = reader.CurLineAsString.Trim();
						CreateAbbreviationForAtomAlias(atom1, abbrevStr, m, sgroupsInMolfileOrder);
					}
					else if (appendixId == "V  ")
					{
						// A V line stores the text from column 7 on as the VALUE property of the
						// atom numbered in columns 3-5.
						int atomIndex = int.Parse(appendixHeader) - 1;
						Atom atom1 = (Atom) atomsInMolfileOrder[atomIndex];
						atom1.SetProperty(Atom.VALUE, reader.GetCurLineSubString(7).Trim());
					}
				}
			}
			if (multiSgroups != null)
			{
				// Repeated copies found by CleanUpMultiSgroup are collected first and destroyed
				// only after every MUL sgroup is handled, so later cleanups can still look at
				// their bonds.
				List<Atom> removedAtoms = new List<Atom>();
				for (int i = 0, len = multiSgroups.Count; i < len; i++)
				{
					Sgroup multiSgroup = (Sgroup)multiSgroups[i];
					if (multiSgroup != null)
					{
						CleanUpMultiSgroup(m, fragmentInfo, multiSgroup, atomsInMolfileOrder, bondsInMolfileOrder, removedAtoms);
					}
				}
				for (int i = 0, len = removedAtoms.Count; i < len; i++)
				{
					removedAtoms[i].Destroy();
				}
				multiSgroups = null;
			}

			// Process the Deuterium and Tritium
			if (atomsInMolfileOrder != null && MoleculePrefs.ReadDandT)
			{
				for (int i = 0, len = atomsInMolfileOrder.Count; i < len; i++)
				{
					Atom atom1 = (Atom)atomsInMolfileOrder[i];
					if (atom1.Name.Equals("H"))
					{
						int iso = atom1.Isotope;
						if (iso == 1)
						{
							atom1.SetProperty(Atom.NAME, "D");
							atom1.RemoveProperty(Atom.ISOTOPE);
						}
						else if (iso == 2)
						{
							atom1.SetProperty(Atom.NAME, "T");
							atom1.RemoveProperty(Atom.ISOTOPE);
						}
					}
				}
			}

			// SUP sgroups with no bonds of their own get the bonds that leave them. This has to
			// happen before the Sgroup list is copied into the fragment.
			FindSuperSgroupBondChild(m, sgroupsInMolfileOrder);
			
			// Runs before the lists are copied into the fragment, so ring atoms and bonds appended
			// to the lists in fragment mode end up in the fragment too.
			InterpreteOrganometallicStructure(m, fragmentInfo, atomsInMolfileOrder, bondsInMolfileOrder, ptableholder);

			if (fragmentInfo != null)
			{
				// Instead of making bonds of type None if their endpoints cross a fragment boundary, remove those bond objects since
				// they are currently being drawn as lines on each fragment.
				if (bondsInMolfileOrder != null)
				{
					// Bonds with no atoms left, such as those from destroyed repeated copies, are
					// dropped from the list. Going backwards keeps removal from shifting entries
					// not yet visited.
					for (int i = bondsInMolfileOrder.Count - 1; i >= 0; i--)
					{
						Bond bond1 = (Bond) bondsInMolfileOrder[i];
						if (bond1.AtomCount <= 0)
						{
							bondsInMolfileOrder.Remove(bond1);
						}
					}
				}

				fragmentInfo.AddArrayListOfChildren(Atom.OTYPE, atomsInMolfileOrder, false);
				fragmentInfo.AddArrayListOfChildren(Bond.OTYPE, bondsInMolfileOrder, false);
				fragmentInfo.AddArrayListOfChildren(Sgroup.OTYPE, sgroupsInMolfileOrder, false);
				// Don't draw &m groups unless the user asks for them (also need to make the boolean
				// stuff mutex)
				if (fragmentInfo.GetProperty(Molecule.RGROUP_NUM) == null || fragmentInfo.Rgroup_Num != 0)
				{
					if (fragmentInfo.GetChild(Chiral.OTYPE) != null)
					{
						AddAbsGroup(fragmentInfo);
						if ( ! fragmentInfo.IsThreeDimensional )
						{
							fragmentInfo.GetChild(Chiral.OTYPE).Destroy();
						}
					}
					else
					{
						AddImplicitAndGroup(fragmentInfo);
					}
				}
				else
				{
					if (m.GetChild(Chiral.OTYPE) != null)
					{
						AddAbsGroup(m);
					}
					else
					{
						AddImplicitAndGroup(m);
					}
				}
				// Purity data is linked to stereo groups only after those groups exist, because it
				// finds them through the atoms' ChemText parents.
				ConnectPurityToStereoGroup(fragmentInfo);
				ConvertConfigLabel(fragmentInfo);
				ReadReagentTextInfo(fragmentInfo);
			}
			else
			{
				if (m.GetChild(Chiral.OTYPE) != null)
				{
					AddAbsGroup(m);
				}
				else
				{
					AddImplicitAndGroup(m);
				}
				// These are local references, so clearing them does not touch the objects already
				// in m.
				atomsInMolfileOrder = null;
				bondsInMolfileOrder = null;
				sgroupsInMolfileOrder = null;
				ConnectPurityToStereoGroup(m);
				ConvertConfigLabel(m);
			}

			if (exist3D)
			{
				return MoleculeIO.CTReadReport.Exist3D;
			}
			else
			{
				return MoleculeIO.CTReadReport.Success;
			}
		}

		/// <summary>
		/// For a reagent fragment, adds a text node below its bounding box holding its name and
		/// comment, placed in a new reagent fragment. Non-reagent fragments are left unchanged.
		/// </summary>
		private void ReadReagentTextInfo(Fragment fragmentInfo)
		{
			if (fragmentInfo != null && fragmentInfo.IsReagent)
			{
				ReagentText rText = new ReagentText();
				// Smaller fragments get a larger vertical factor. With BBox.Y 100, height 40 and 8
				// atoms, the factor is 1.25 and the text goes at y 150. A fragment with 2 atoms or
				// fewer, or with no atom list, uses factor 2.
				if (fragmentInfo.Atoms != null && fragmentInfo.AtomCount > 15)
				{
					rText.Xyz = new Point3d(fragmentInfo.BBox.X, fragmentInfo.BBox.Y + (fragmentInfo.BBox.Height * 1.1));
				}
				else if (fragmentInfo.Atoms != null && fragmentInfo.AtomCount > 10)
				{
					rText.Xyz = new Point3d(fragmentInfo.BBox.X, fragmentInfo.BBox.Y + (fragmentInfo.BBox.Height * 1.2));
				}
				else if (fragmentInfo.Atoms != null && fragmentInfo.AtomCount > 5)
				{
					rText.Xyz = new Point3d(fragmentInfo.BBox.X, fragmentInfo.BBox.Y + (fragmentInfo.BBox.Height * 1.25));
				}
				else if (fragmentInfo.Atoms != null && fragmentInfo.AtomCount > 2)
				{
					rText.Xyz = new Point3d(fragmentInfo.BBox.X, fragmentInfo.BBox.Y + (fragmentInfo.BBox.Height * 1.3));
				}
				else
				{
					rText.Xyz = new Point3d(fragmentInfo.BBox.X, fragmentInfo.BBox.Y + (fragmentInfo.BBox.Height * 2));
				}
				// Name and comment are joined with a comma when both exist. Otherwise whichever
				// one exists is used, and with neither the text stays as the ReagentText default.
				if ( ! string.IsNullOrEmpty(fragmentInfo.Name) && ! string.IsNullOrEmpty(fragmentInfo.Comments) )
				{
					rText.Text = fragmentInfo.Name + "," + fragmentInfo.Comments;
				}
				else if ( ! string.IsNullOrEmpty(fragmentInfo.Name) )
				{
					rText.Text = fragmentInfo.Name;
				}
				else if ( ! string.IsNullOrEmpty(fragmentInfo.Comments) )
				{
					rText.Text = fragmentInfo.Comments;
				}
				if ( ! string.IsNullOrEmpty(rText.Text) )
				{
					// Each "^^" in the text becomes a degree sign.
					rText.Text = rText.Text.Replace("^^", "°");
				}
				Fragment frag = new Fragment();
				frag.IsReagent = true;
				frag.AddChild(rText);
				fragmentInfo.AddFragment(frag);
			}
		}

		/// <summary>
		/// This utility method can be used to map smaller units of
		/// organometallic radicals and charges into single sphere
		/// representation. The mapping will hold for simple cases
		/// when writing a molfile back from the resulted representation.
		/// </summary>
		/// <param name="molecule"> a Molecule object. </param>
		public static void InterpreteOrganometallicStructure(Molecule molecule)
		{
			// Works on the whole molecule with no fragment, so new ring atoms and bonds are added
			// to the fragment of an existing atom instead of to the lists.
			InterpreteOrganometallicStructure(molecule, null, molecule.GetChildrenOfType(Atom.OTYPE), molecule.GetChildrenOfType(Bond.OTYPE), PTable.DefaultPTableHolder);
		}
		
		/// <summary> This utility method can be used to map smaller units of
		/// organometallic radicals and charges into single sphere
		/// representation. The mapping will hold for simple cases
		/// when writing a molfile back from the resulted representation. </summary>
		/// <param name="molecule">			    a Molecule object. </param>
		/// <param name="frag">                 a Fragment Object. </param>
		/// <param name="atomsInMolfileOrder">  an ArrayList of atoms. </param>
		/// <param name="bondsInMolfileOrder">  an ArrayList of bonds. </param>
		/// <param name="ptableholder">         a IPTable R Object. </param>
		public static void InterpreteOrganometallicStructure(Molecule molecule, Fragment frag, ArrayList atomsInMolfileOrder, ArrayList bondsInMolfileOrder, IPTableHolder ptableholder)
		{
			// Finds whether the atoms include a radical and a qualifying transition metal, then
			// builds ring atoms in either the radical form or the metal-ligand form. With no
			// transition metal, nothing changes.
			if (atomsInMolfileOrder != null)
			{
				bool hasRadical = false;
				bool hasMetal = false;
				// does the molecule contains radicals, is so, where are the metals?
				for (int i = 0, size = atomsInMolfileOrder.Count; i < size; i++)
				{
					Atom atom = (Atom) atomsInMolfileOrder[i];
					if (atom.Radical > 0)
					{
						hasRadical = true;
						if (hasMetal)
						{
							break;
						}
					}
					if (atom.IsTransitionMetal())
					{
						hasMetal = true;
						if (atom.BondCount > 0)
						{
							foreach (Bond bond in atom.Bonds)
							{
								if (bond.MultiEndPoints == Bond.MultiEndPointsEnum.ALL || bond.Order == Bond.BondTypeEnum.COORDINATION_BOND)
								{
									hasMetal = false;
								}
							}
						}
						if (hasRadical)
						{
							break;
						}
					}
				}

				// The radical form needs more than two atoms whose Radical is exactly 2. Atoms
				// with other radical values count only for hasRadical.
				if (hasMetal && hasRadical)
				{
					// find radical atoms that are bonded together creating a single unit
					// with more than one radicals.
					ArrayList radicalAtoms = new ArrayList();
					for (int i = 0, size = atomsInMolfileOrder.Count; i < size; i++)
					{
						Atom atom = (Atom) atomsInMolfileOrder[i];
						if (atom.Radical == 2)
						{
							radicalAtoms.Add(atom);
						}
					}
					if (radicalAtoms.Count > 2)
					{
						InterpreteRadicalFormOfOrganoMetallic(radicalAtoms, molecule, frag, atomsInMolfileOrder, bondsInMolfileOrder, ptableholder);
					}
				}
				else if (hasMetal)
				{
					// also check for metals connected to carbons that are connected to each other. This mean
					// that the structure is suggesting a Ixlarix form of organic-metallic structures.
					Hashtable ligandMap = new Hashtable();
					// Maps each transition metal to its distinct non-metal neighbours, keeping
					// only metals with at least two such neighbours.
					for (int i = 0, size = atomsInMolfileOrder.Count; i < size; i++)
					{
						Atom atom = (Atom) atomsInMolfileOrder[i];
						if (atom.IsTransitionMetal() == true)
						{
							ArrayList connectedAtoms = atom.Bonds;
							if (connectedAtoms != null)
							{
								ArrayList holder = new ArrayList();
								for (int j = 0, count = connectedAtoms.Count; j < count; j++)
								{
									Atom connectedAtom = ((Bond) connectedAtoms[j]).GetOtherAtom(atom);
									if (holder.IndexOf(connectedAtom) < 0 && connectedAtom.IsTransitionMetal() == false)
									{
										holder.Add(connectedAtom);
									}
								}
								if (holder.Count >= 2)
								{
									ligandMap.Add(atom, holder);
								}
							}
						}
					}
					IDictionaryEnumerator enummm = ligandMap.GetEnumerator();
					while (enummm.MoveNext())
					{
						Atom metal = (Atom) enummm.Key;
						ArrayList ligands = (ArrayList) enummm.Value;
						// The called method removes atoms from the ligand list until it is empty,
						// so this inner loop ends after one call.
						while (ligands.Count > 0)
						{
							InterpreteIxlarixFormOfOrganoMetallic(ligands, molecule, frag, metal, atomsInMolfileOrder, bondsInMolfileOrder, ptableholder);
						}
					}
				}
			}
		}

		/// <summary>
		/// Groups bonded radical atoms into clusters of more than two. Each cluster becomes a ring
		/// atom holding the cluster's atoms and inner bonds, bonded to the nearest transition metal
		/// not yet bonded to the cluster.
		/// </summary>
		private static void InterpreteRadicalFormOfOrganoMetallic(ArrayList radicalAtoms, Molecule molecule, Fragment frag, ArrayList atomsInMolfileOrder, ArrayList bondsInMolfileOrder, IPTableHolder ptableholder)
		{
			ArrayList ringGroups = new ArrayList();
			// get a stack for the radical atoms that are connected so if there are 3 radicals
			// the get into one stack and so on
			for (int i = radicalAtoms.Count - 1; i >= 0; i = radicalAtoms.Count - 1)
			{
				Atom atom = (Atom) radicalAtoms[i];
				ArrayList group = new ArrayList();
				group.Add(atom);
				radicalAtoms.Remove(atom);
				// get a ref to a stack from the atom, including the atom it self, containing
				// all it's neighbour atoms that are radicals.
				ArrayList ringGroup = FindConnectedRadicalAtoms(atom, radicalAtoms, group);
				// Clusters of one or two atoms are dropped. For example, five bonded radical
				// carbons give one cluster of five, while an isolated pair is ignored.
				if (ringGroup.Count > 2)
				{
					ringGroups.Add(ringGroup);
				}
			}
			if (ringGroups.Count > 0)
			{
				for (int i = 0, size = ringGroups.Count; i < size; i++)
				{
					ArrayList ringGroup = (ArrayList) ringGroups[i];
					// add a new "Ring atom"
					Atom ringAtom = new Atom(ptableholder);
					ringAtom.Ring_Atom = true;
					ArrayList abbrevs = ((Atom) ringGroup[0]).GetAbbrevSgroupParents();
					AddToAbbrevParents(ringAtom, abbrevs);
					// move the atoms and bonds into the ring
					if (ringGroup != null)
					{
						// Only bonds with both ends in the cluster become children of the ring
						// atom. A bond to the metal or to the rest of the molecule stays outside.
						for (int j = 0, count = ringGroup.Count; j < count; j++)
						{
							Atom atm = (Atom) ringGroup[j];
							// this an atom
							if (ringAtom.HasChild(atm) == false)
							{
								ringAtom.AddChild(atm);
							}
							// add the inside bonds to the object
							ArrayList bonds = atm.Bonds;
							if (bonds != null)
							{
								for (int k = 0, count1 = bonds.Count; k < count1; k++)
								{
									Bond bond = (Bond) bonds[k];
									Atom endPoint = bond.GetOtherAtom(atm);
									if (ringGroup.IndexOf(endPoint) >= 0 && ringAtom.HasChild(bond) == false)
									{
										ringAtom.AddChild(bond);
									}
								}
							}
						}
					}
					// get the bonding center and set it to the ring atom.
					Point3d xyz = GetCenter(ringGroup);
					ringAtom.SetProperty(ChemGraphicsObject.XYZ, xyz);
					// add the new atoms and bonds, such that order stays unanged
					molecule.AddChild(ringAtom);
					// When a fragment is being filled, the new atom goes into the atom list, which
					// is copied into the fragment later. Otherwise it joins the fragment of one of
					// its atoms right away.
					if (frag != null)
					{
						atomsInMolfileOrder.Add(ringAtom);
					}
					else
					{
						Atom atom = (Atom) ringAtom.GetChild(Atom.OTYPE);
						if (atom != null)
						{
							Fragment mFrag = (Fragment) atom.GetParent(Fragment.OTYPE);
							if (mFrag != null)
							{
								mFrag.AddChild(ringAtom);
							}
						}
					}
					// search for the organometallic atom close to the new Ring atom
					// and connect the two.
					Atom orgMetal = null;
					// The first transition metal not bonded to any cluster atom becomes the
					// candidate, and any later one that is closer to the centroid and also
					// unbonded replaces it.
					for (int j = 0, size1 = atomsInMolfileOrder.Count; j < size1; j++)
					{
						Atom atmm = (Atom) atomsInMolfileOrder[j];
						if (atmm.IsTransitionMetal())
						{
							if (orgMetal == null && IsConnectedTo(atmm, ringAtom) == false)
							{
								orgMetal = atmm;
							}
							if (orgMetal != null && orgMetal != atmm && xyz.Distance(orgMetal.Xyz) > xyz.Distance(atmm.Xyz) && IsConnectedTo(atmm, ringAtom) == false)
							{
								orgMetal = atmm;
							}
						}
					}
					// Without a metal, no bond is made and the radicals are kept. With one, a
					// single inorganic-ring bond joins ring atom and metal, and the cluster atoms
					// lose their radical property.
					if (orgMetal != null)
					{
						// the new bond between the ring atom and the metal atom
						Bond bondToMetal = new Bond(Bond.BondTypeEnum.SINGLE, Bond.StereoBondTypeEnum.Empty);
						bondToMetal.AddChild(ringAtom);
						bondToMetal.AddChild(orgMetal);
						bondToMetal.Ring_Bond_Type = Bond.RingBondTypeEnum.INORGANIC;
						molecule.AddChild(bondToMetal);
						AddToAbbrevParents(bondToMetal, abbrevs);
						if (frag != null)
						{
							bondsInMolfileOrder.Add(bondToMetal);
						}
						else
						{
							Fragment orgMetalFrag = (Fragment) orgMetal.GetParent(Fragment.OTYPE);
							if (orgMetalFrag != null)
							{
								orgMetalFrag.AddChild(bondToMetal);
							}
						}
						// remove the radicals from the atoms in the ring atom
						ArrayList atoms = ringAtom.GetChildrenOfType(Atom.OTYPE);
						for (int j = 0, size1 = atoms.Count; j < size1; j++)
						{
							((Atom) atoms[j]).RemoveProperty(Atom.RADICAL);
						}
					}
				}
			}
		}

		/// <summary>
		/// Takes the metal's ligand atoms one bonded piece at a time. A piece of two or more atoms
		/// with enough multiple bonds becomes a ring atom bonded to the metal, replacing the direct
		/// bonds from those atoms to the metal.
		/// </summary>
		private static void InterpreteIxlarixFormOfOrganoMetallic(ArrayList ligandAtoms, Molecule molecule, Fragment frag, Atom metal, ArrayList atomsInMolfileOrder, ArrayList bondsInMolfileOrder, IPTableHolder ptableholder)
		{
			while (ligandAtoms.Count > 0)
			{
				ArrayList ligand = new ArrayList();
				// FindConnectedLigandAtoms removes every atom it visits from ligandAtoms, so the
				// outer loop always ends.
				FindConnectedLigandAtoms((Atom) ligandAtoms[0], ligandAtoms, ligand);
				if (ligand.Count >= 2)
				{
					// add a new "Ring atom"
					Atom ringAtom = new Atom(ptableholder);
					ringAtom.Ring_Atom = true;
					// confine the atoms and bonds that are part of the ligand
					for (int i = 0, size = ligand.Count; i < size; i++)
					{
						Atom atm = (Atom) ligand[i];
						if (ringAtom.HasChild(atm) == false)
						{
							ringAtom.AddChild(atm);
						}
						ArrayList bonds = atm.Bonds;
						if (bonds != null)
						{
							for (int j = 0, count = bonds.Count; j < count; j++)
							{
								Bond bond = (Bond) bonds[j];
								Atom otherAtom = bond.GetOtherAtom(atm);
								if (ligand.IndexOf(otherAtom) >= 0 && ringAtom.HasChild(bond) == false)
								{
									ringAtom.AddChild(bond);
								}
							}
						}
					}
					// all bonds within increased by one and from 2 as single.
					ArrayList lbonds = ringAtom.GetChildrenOfType(Bond.OTYPE);
					if (lbonds != null)
					{
						int nonSingleCount = 0;
						for (int i = 0, size = lbonds.Count; i < size; i++)
						{
							if ((int) ((Bond) lbonds[i]).Order >= 2)
							{
								nonSingleCount++;
							}
						}

						// A piece is rejected when fewer than half of its inner bonds (by integer
						// division) have order 2 or more, or when it has one single inner bond.
						// For example, 5 bonds with 2 double are kept because 2 is not below 5/2 =
						// 2, while 4 bonds with 1 double are rejected.
						if (nonSingleCount < (lbonds.Count / 2) || (lbonds.Count == 1 && nonSingleCount == 0))
						{
							ringAtom.Destroy();
							continue;
						}
					}
					// Inner bonds of an accepted piece are all made single when there are at least
					// two of them.
					if (lbonds != null && lbonds.Count >= 2)
					{
						for (int i = 0, count = lbonds.Count; i < count; i++)
						{
							((Bond) lbonds[i]).Order = Bond.BondTypeEnum.SINGLE;
						}
					}

					// Xyz of the ring atom
					Point3d xyz = GetCenter(ligand);
					ringAtom.SetProperty(ChemGraphicsObject.XYZ, xyz);

					// add the new atoms and bonds, such that order stays unanged
					molecule.AddChild(ringAtom);
					if (frag != null)
					{
						atomsInMolfileOrder.Add(ringAtom);
					}
					else
					{
						Atom atom = (Atom) ringAtom.GetChild(Atom.OTYPE);
						if (atom != null)
						{
							Fragment mFrag = (Fragment) atom.GetParent(Fragment.OTYPE);
							if (mFrag != null)
							{
								mFrag.AddChild(ringAtom);
							}
						}
					}
					// One single bond joins the ring atom and the metal. It goes into the bond
					// list in fragment mode, otherwise into the metal's fragment.
					Bond ringBond = new Bond(Bond.BondTypeEnum.SINGLE, Bond.StereoBondTypeEnum.Empty);
					ringBond.AddChild(ringAtom);
					ringBond.AddChild(metal);
					molecule.AddChild(ringBond);
					if (frag != null)
					{
						bondsInMolfileOrder.Add(ringBond);
					}
					else
					{
						Fragment mFrag = (Fragment) metal.GetParent(Fragment.OTYPE);
						if (mFrag != null)
						{
							mFrag.AddChild(ringBond);
						}
					}

					// remove the valence and that bond to the organometal
					ArrayList atoms = ringAtom.GetChildrenOfType(Atom.OTYPE);
					// Each piece atom came from the metal's neighbour list, so FindBondToAtom
					// finds its bond to the metal, which is then destroyed. The valences of the
					// atoms and of the metal are removed as well.
					for (int i = 0, count = atoms.Count; i < count; i++)
					{
						Atom atom = (Atom) atoms[i];
						atom.RemoveProperty(Atom.VALENCE);
						atom.FindBondToAtom(metal).Destroy();
					}
					metal.RemoveProperty(Atom.VALENCE);
				}
			}
		}

		/// <summary>
		/// Adds the object as a child of every given Sgroup. A null list adds nothing.
		/// </summary>
		private static void AddToAbbrevParents(ChemObject obj, ArrayList abbrevs)
		{
			if (abbrevs == null)
			{
				return;
			}
			foreach (object o1 in abbrevs)
			{
				Sgroup o = (Sgroup)o1;
				o.AddChild(obj);
			}
		}

		/// <summary>
		/// True when atom is bonded to any atom held by ringAtom. Bonds to the ring atom itself are
		/// not checked.
		/// </summary>
		private static bool IsConnectedTo(Atom atom, Atom ringAtom)
		{
			ArrayList atomList = ringAtom.GetChildrenOfType(Atom.OTYPE);
			if (atomList != null)
			{
				for (int i = 0, count = atomList.Count; i < count; i++)
				{
					Atom atm = (Atom) atomList[i];
					if (atom.HasBondToAtom(atm))
					{
						return true;
					}
				}
			}
			return false;
		}

		/// <param name="atoms">  an ArrayList of atoms. </param>
		/// <returns> a Point3d object. </returns>
		public static Point3d GetCenter(ArrayList atoms)
		{
			// Returns the mean of the atom coordinates, or null for a null or empty list. For
			// example, (0,0,0), (2,0,0) and (1,3,0) give (1,1,0).
			if (atoms != null && atoms.Count > 0)
			{
				Point3d centre = new Point3d();
				for (int i = 0; i < atoms.Count; i++)
				{
					Atom atom = (Atom) atoms[i];
					centre.Add(atom.Xyz);
				}
				centre.Scale(1 / (double) atoms.Count);
				return centre;
			}
			return null;
		}

		/// <param name="atom">         a Atom object. </param>
		/// <param name="radicalAtoms"> an ArrayList of radicalAtoms. </param>
		/// <param name="connectedAtoms">  an ArrayList of connectedAtoms.  </param>
		/// <returns> an ArrayList of atoms. </returns>
		public static ArrayList FindConnectedRadicalAtoms(Atom atom, ArrayList radicalAtoms, ArrayList connectedAtoms)
		{
			// Depth-first search over bonds, adding neighbours whose Radical is 2 and that are
			// still in radicalAtoms. Each visited atom is removed from radicalAtoms, so no atom is
			// visited twice. The list passed in is filled and returned.
			ArrayList bonds = atom.Bonds;
			if (bonds != null && bonds.Count > 0)
			{
				for (int i = 0, count = bonds.Count; i < count; i++)
				{
					Atom connectedAtom = ((Bond) bonds[i]).GetOtherAtom(atom);
					if (connectedAtom.Radical == 2 && radicalAtoms.IndexOf(connectedAtom) >= 0 && connectedAtoms.IndexOf(connectedAtom) < 0)
					{
						connectedAtoms.Add(connectedAtom);
						radicalAtoms.Remove(connectedAtom);
						FindConnectedRadicalAtoms(connectedAtom, radicalAtoms, connectedAtoms);
					}
				}
			}
			return (connectedAtoms);
		}

		/// <param name="ligandAtom">   a Atom object. </param>
		/// <param name="ligandAtoms">  an ArrayList of ligndAtoms. </param>
		/// <param name="connectedLigandAtoms">  an ArrayList of Connected LigandAtoms. </param>
		public static void FindConnectedLigandAtoms(Atom ligandAtom, ArrayList ligandAtoms, ArrayList connectedLigandAtoms)
		{
			// Depth-first search that moves the start atom and every connected atom still in
			// ligandAtoms into connectedLigandAtoms. Removal from ligandAtoms both stops revisits
			// and empties the caller's list.
			ligandAtoms.Remove(ligandAtom);
			if (connectedLigandAtoms.IndexOf(ligandAtom) < 0)
			{
				connectedLigandAtoms.Add(ligandAtom);
			}
			ArrayList bonds = ligandAtom.Bonds;
			for (int i = 0, count = bonds.Count; i < count; i++)
			{
				Atom connectedAtom = ((Bond) bonds[i]).GetOtherAtom(ligandAtom);
				if (ligandAtoms.IndexOf(connectedAtom) >= 0)
				{
					FindConnectedLigandAtoms(connectedAtom, ligandAtoms, connectedLigandAtoms);
				}
			}
		}

		/// <param name="molecule">               a Molecule object. </param>
		/// <param name="sgroupsInMolfileOrder">  an ArrayList of sgroups. </param>
		public virtual void FindSuperSgroupBondChild(Molecule molecule, ArrayList sgroupsInMolfileOrder)
		{
			// Gives every SUP sgroup that has no bond children the bonds that run from its atoms
			// to atoms outside it, so each crossing bond is known to the superatom.
			if (sgroupsInMolfileOrder != null)
			{
				for (int i = 0, size = sgroupsInMolfileOrder.Count; i < size; i++)
				{
					Sgroup sgroup = (Sgroup)sgroupsInMolfileOrder[i];
					if (sgroup != null)
					{
						if (string.Intern(sgroup.GetStringProperty(Sgroup.TYPE)) == "SUP")
						{
							ArrayList bonds = sgroup.GetChildrenOfType(Bond.OTYPE);
							if (bonds == null || bonds.Count <= 0)
							{
								ArrayList atoms = sgroup.GetChildrenOfType(Atom.OTYPE);
								if (atoms != null)
								{
									for (int j = 0, count = atoms.Count; j < count; j++)
									{
										Atom atom = (Atom)atoms[j];
										if (atom != null)
										{
											ArrayList connectedBonds = atom.Bonds;
											if (connectedBonds != null)
											{
												for (int k = 0, count1 = connectedBonds.Count; k < count1; k++)
												{
													Bond bond = (Bond)connectedBonds[k];
													if (bond != null)
													{
														Atom otherAtom = bond.GetOtherAtom(atom);
														if (atoms.IndexOf(otherAtom) < 0)
														{
															sgroup.AddChild(bond);
														}
													}
												}
											}
										}
									}
								}
							}
						}
					}
				}
			}
		}

		/// <summary>
		/// Turns atom or bond configuration data Sgroups into ShowConfiguration and
		/// stereo-configuration values on the object they point at, moves any ConfigLabel to the
		/// stored position, and destroys the Sgroup.
		/// </summary>
		internal static void ConvertConfigLabel(Molecule molecule)
		{
			ArrayList sgroups = molecule.GetChildrenOfType(Sgroup.OTYPE);
			if (sgroups != null)
			{
				// Goes backwards because matching Sgroups are destroyed during the loop.
				for (int i = sgroups.Count - 1; i >= 0; i--)
				{
					Sgroup sgroup = (Sgroup) sgroups[i];
					if (sgroup.Type == "DAT")
					{
						if (sgroup.FieldDescription.Equals("SDRAW_ATOM_CONFIG") || sgroup.FieldDescription.Equals("SDRAW_BOND_CONFIG"))
						{
							string data = sgroup.GetStringProperty(Sgroup.DATATEXT);
							// A bond child is preferred. An atom is used only when the Sgroup
							// holds no bond, and an Sgroup with neither is left as it is.
							ChemObject configObject = sgroup.GetChild(Bond.OTYPE) as Bond;			// look for bond child first
							if (configObject == null)
							{
								configObject = sgroup.GetChild(Atom.OTYPE) as Atom;					// then for atom child
							}
							if (configObject != null)
							{
								if (configObject is Atom)
								{
									(configObject as Atom).ShowConfiguration = true;
									(configObject as Atom).SetStereoConfig(data);
								}
								else if (configObject is Bond)
								{
									(configObject as Bond).ShowConfiguration = true;
									(configObject as Bond).SetStereoConfig(data);
								}
								ConfigLabel cl = configObject.GetParent(ConfigLabel.OTYPE) as ConfigLabel;
								if (cl != null)
								{
									// With relative placement the data coordinate is copied.
									// Otherwise the label's base point is subtracted, so an
									// absolute point becomes an offset from that base.
									if (sgroup.DataRelativePlacementFlag)
									{
										cl.Xyz = sgroup.DataCoord;
									}
									else
									{
										Point3d sgroupPt = sgroup.DataCoord;
										Point3d clPt = cl.GetBasePoint();
										cl.Xyz = new Point3d(sgroupPt.x - clPt.x, sgroupPt.y - clPt.y, sgroupPt.z - clPt.z);
									}
								}
								sgroup.Destroy();
							}
						}
					}
				}
			}
		}

		/// <summary>
		/// Moves purity data Sgroups onto the stereo group that holds their first atom. "100%"
		/// marks the group pure, and any other text marks it partial and keeps the text as excess
		/// data.
		/// </summary>
		internal static void ConnectPurityToStereoGroup(Molecule molecule)
		{
			ArrayList sgroups = molecule.GetChildrenOfType(Sgroup.OTYPE);
			if (sgroups != null)
			{
				for (int i = sgroups.Count - 1; i >= 0; i--)
				{
					Sgroup sgroup = (Sgroup) sgroups[i];
					if ("DAT".Equals(sgroup.GetStringProperty(Sgroup.TYPE)) && "CALSARIX_PURITY".Equals(sgroup.GetStringProperty(Sgroup.FIELDDESCRIPTION)))
					{
						string data = sgroup.GetStringProperty(Sgroup.DATATEXT);
						ArrayList atoms = sgroup.GetChildrenOfType(Atom.OTYPE);
						if (atoms != null && atoms.Count > 0)
						{
							Atom atom = (Atom) atoms[0];
							if (atom != null)
							{
								// The stereo group is reached through the atom's ChemText parent.
								// Atoms without one keep their Sgroup.
								ChemText ct = (ChemText) atom.GetParent(ChemText.OTYPE);
								if (ct != null)
								{
									StereoGroup sp = (StereoGroup) ct.GetParent(StereoGroup.OTYPE);
									if (sp != null)
									{
										if (data.Equals("100%"))
										{
											sp.Purity = StereoGroup.StereoGroupPurity.Pure;
										}
										else
										{
											sp.Purity = StereoGroup.StereoGroupPurity.Partial;
											sp.SetProperty(StereoGroup.EXCESSDATA, data);
										}
										sgroup.Destroy();
									}
								}
							}
						}
					}
				}
			}
		}

		/// <summary>
		/// For DAT sgroups whose field description contains "SIDECHAIN:", sets the side-chain flag
		/// and takes the text after the last colon as the orientation. For example, "SIDECHAIN: up"
		/// gives "up". Any exception is logged and ends the pass.
		/// </summary>
		internal static void ConvertSideChainOrientation(Molecule molecule)
		{
			try
			{
				ArrayList sgroups = molecule.GetChildrenOfType(Sgroup.OTYPE);
				if (sgroups != null)
				{
					for (int i = sgroups.Count - 1; i >= 0; i--)
					{
						Sgroup sgroup = (Sgroup) sgroups[i];
						if ("DAT".Equals(sgroup.GetStringProperty(Sgroup.TYPE)))
						{
							string data = sgroup.GetStringProperty(Sgroup.FIELDDESCRIPTION);
							if ( ! string.IsNullOrEmpty(data) && data.Contains("SIDECHAIN:") )
							{
								string sidechainOri = data.Substring(data.LastIndexOf(":")+1).Trim();
								sgroup.IsSideChain = true;
								sgroup.SideChainOrientation = sidechainOri;
							}
						}
					}
				}
			}
			catch (Exception ex)
			{
				Log.Error(ex);
			}
		}
		
		/// <summary>
		/// Gives each stereocentre not yet in a ChemText its own absolute stereo group with a
		/// ChemText wrapper.
		/// </summary>
		internal static void AddAbsGroup(Molecule molecule)
		{
			ArrayList atoms = molecule.GetChildrenOfType(Atom.OTYPE);
			if (atoms != null)
			{
				for (int i = 0, size = atoms.Count; i < size; i++)
				{
					Atom atom = (Atom) atoms[i];
					if (atom != null && atom.IsStereoCenter() && atom.GetParent(ChemText.OTYPE) == null)
					{
						StereoGroup stereoGroup = new StereoGroup(StereoGroup.StereoGroupType.Absolute);
						stereoGroup.Size = 0;
						ChemText colorText = new ChemText();
						// For a fragment, the groups are added to the parent Molecule. The atom
						// list was taken from the fragment before this change, so only the
						// fragment's atoms are handled.
						if (molecule is Fragment)
						{
							molecule = (Molecule) molecule.GetParent(Molecule.OTYPE);
						}
						molecule.AddChild(stereoGroup);
						molecule.AddChild(colorText);
						Fragment frag = atom.GetParent(Fragment.OTYPE) as Fragment;
						if (frag != null)
						{
							frag.AddChild(colorText);
						}
						colorText.AddChild(atom);
						stereoGroup.AddChild(colorText);
					}
				}
			}
		}

		/// <summary>
		/// Puts every stereocentre not yet in a ChemText into one shared AND stereo group, created
		/// at the first such atom. No group is made when there is none.
		/// </summary>
		internal static void AddImplicitAndGroup(Molecule molecule)
		{
			ArrayList atoms = molecule.GetChildrenOfType(Atom.OTYPE);
			if (atoms != null)
			{
				bool foundOne = false;
				StereoGroup andGroup = null;
				for (int i = 0, size = atoms.Count; i < size; i++)
				{
					Atom atom = (Atom) atoms[i];
					if (atom != null && atom.IsStereoCenter() && atom.GetParent(ChemText.OTYPE) == null)
					{
						if (!foundOne)
						{
							andGroup = new StereoGroup(StereoGroup.StereoGroupType.And, false);
							andGroup.Size = 0;
							if (molecule is Fragment)
							{
								molecule = (Molecule) molecule.GetParent(Molecule.OTYPE);
							}
							molecule.AddChild(andGroup);
						}
						foundOne = true;
						ChemText colorText = new ChemText();
						molecule.AddChild(colorText);
						Fragment frag = atom.GetParent(Fragment.OTYPE) as Fragment;
						if (frag != null)
						{
							frag.AddChild(colorText);
						}
						colorText.AddChild(atom);
						andGroup.AddChild(colorText);
					}
				}
			}
		}


		/// <summary>
		/// Reads a 3D feature list: first creates featureCount Feature3D objects, then reads two
		/// lines per feature and links the atoms and features it refers to. Creating them all first
		/// lets a feature refer to one defined later.
		/// </summary>
		public virtual void Parse3DFeatureList(Molecule m, ArrayList atomsInMolfileOrder, MolGenericArrayReader reader, int featureCount, Fragment fragInfo)
		{
			// first parser method that creates a vector of objects
			for (int i = 0; i < featureCount; i++)
			{
				Feature3D feature = new Feature3D();
				m.AddChild(feature);
				if (fragInfo != null)
				{
					fragInfo.AddChild(feature);
				}
			}
			
			// Entry i of this list is matched to feature line i, so the list relies on the
			// Feature3D children of m being in creation order.
			ArrayList feature3dlist = m.GetChildrenOfType(Feature3D.OTYPE);
			
			for (int i = 0; i < featureCount; i++)
			{
				int[] pointIndices = null;
				
				reader.AdvanceToNextLine();
			
				// The first line of each feature gives the type at column 6, the colour at column
				// 9, and a name from column 13 when the line is long enough. The second line holds
				// the type-specific fields.
				int featureType = reader.FastMolfile3Int(6);
				Feature3D feature = (Feature3D) feature3dlist[i];
				feature.Type = featureType;
				feature.Color_3D = reader.FastMolfile3Int(9);
				// name field
				if (reader.CurLineLen > 13)
				{
					feature.SetProperty(Feature3D.NAME, reader.GetCurLineSubString(13));
				}
				reader.AdvanceToNextLine();
			
				double min_angle = 0.0;
				double max_angle = 0.0;
				string temp;

				switch (featureType)
				{
					
					// Four references at columns 6-17. A plus sign in columns 18-27 sets AngDir to
					// 1, and minimum and maximum angles are read at 18 and 28 when the line is
					// long enough.
					case - 15 :
						// four atoms
						pointIndices = new int[4];
						pointIndices[0] = reader.FastMolfile3Int(6);
						pointIndices[1] = reader.FastMolfile3Int(9);
						pointIndices[2] = reader.FastMolfile3Int(12);
						pointIndices[3] = reader.FastMolfile3Int(15);
					
						temp = reader.CurLineAsString;
						if (temp.Length > 18)
						{
							//check for plus sign in atom reference indices
							if (temp.Substring(18, 10).IndexOf('+') >= 0)
							{
								feature.AngDir = 1;
							}
						}
						if (temp.Length > 18)
						{
							min_angle = reader.Parse10dot4Double(18);
							max_angle = reader.Parse10dot4Double(28);
							feature.SetDoubleProperty(Feature3D.MINIMUM_ANGLE, min_angle);
							feature.SetDoubleProperty(Feature3D.MAXIMUM_ANGLE, max_angle);
						}
						break;
					
					// Types -14 and -13 read two references and angles at columns 12 and 22. Type
					// -12 reads three references and angles at 15 and 25.
					case - 14 :
						// three atoms
						pointIndices = new int[2];
						pointIndices[0] = reader.FastMolfile3Int(6);
						pointIndices[1] = reader.FastMolfile3Int(9);
						min_angle = reader.Parse10dot4Double(12);
						max_angle = reader.Parse10dot4Double(22);
						feature.SetDoubleProperty(Feature3D.MINIMUM_ANGLE, min_angle);
						feature.SetDoubleProperty(Feature3D.MAXIMUM_ANGLE, max_angle);
						break;
					
					case - 13 :
						// averaged angle info : must have 4 atoms, but only 3 referenced
						pointIndices = new int[2];
						pointIndices[0] = reader.FastMolfile3Int(6);
						pointIndices[1] = reader.FastMolfile3Int(9);
						min_angle = reader.Parse10dot4Double(12);
						max_angle = reader.Parse10dot4Double(22);
						feature.SetDoubleProperty(Feature3D.MINIMUM_ANGLE, min_angle);
						feature.SetDoubleProperty(Feature3D.MAXIMUM_ANGLE, max_angle);
						break;
					
					case - 12 :
						// three atoms
						pointIndices = new int[3];
						pointIndices[0] = reader.FastMolfile3Int(6);
						pointIndices[1] = reader.FastMolfile3Int(9);
						pointIndices[2] = reader.FastMolfile3Int(12);
						min_angle = reader.Parse10dot4Double(15);
						max_angle = reader.Parse10dot4Double(25);
						feature.SetDoubleProperty(Feature3D.MINIMUM_ANGLE, min_angle);
						feature.SetDoubleProperty(Feature3D.MAXIMUM_ANGLE, max_angle);
						break;
					
					// Types -1, -2 and -3 read two references and one distance at column 12. Types
					// -9 to -11 read minimum and maximum distances at 12 and 22.
					case - 1 :
						// two atoms
						pointIndices = new int[2];
						pointIndices[0] = reader.FastMolfile3Int(6);
						pointIndices[1] = reader.FastMolfile3Int(9);
						feature.SetDoubleProperty(Feature3D.DISTANCE, reader.Parse10dot4Double(12));
						break;
					
					case - 2 :
						// two atoms
						pointIndices = new int[2];
						pointIndices[0] = reader.FastMolfile3Int(6);
						pointIndices[1] = reader.FastMolfile3Int(9);
						feature.SetDoubleProperty(Feature3D.DISTANCE, reader.Parse10dot4Double(12));
						break;
					
					case - 9 :
						// two atoms
						pointIndices = new int[2];
						pointIndices[0] = reader.FastMolfile3Int(6);
						pointIndices[1] = reader.FastMolfile3Int(9);
						var min_distance = reader.Parse10dot4Double(12);
						var max_distance = reader.Parse10dot4Double(22);
						feature.SetDoubleProperty(Feature3D.MINIMUM_DISTANCE, min_distance);
						feature.SetDoubleProperty(Feature3D.MAXIMUM_DISTANCE, max_distance);
						break;
					
					case - 10 :
						// two atoms
						pointIndices = new int[2];
						pointIndices[0] = reader.FastMolfile3Int(6);
						pointIndices[1] = reader.FastMolfile3Int(9);
						var min_distance1 = reader.Parse10dot4Double(12);
						var max_distance1 = reader.Parse10dot4Double(22);
						feature.SetDoubleProperty(Feature3D.MINIMUM_DISTANCE, min_distance1);
						feature.SetDoubleProperty(Feature3D.MAXIMUM_DISTANCE, max_distance1);
						break;
					
					case - 11 :
						// two atoms
						pointIndices = new int[2];
						pointIndices[0] = reader.FastMolfile3Int(6);
						pointIndices[1] = reader.FastMolfile3Int(9);
						var min_distance2 = reader.Parse10dot4Double(12);
						var max_distance2 = reader.Parse10dot4Double(22);
						feature.SetDoubleProperty(Feature3D.MINIMUM_DISTANCE, min_distance2);
						feature.SetDoubleProperty(Feature3D.MAXIMUM_DISTANCE, max_distance2);
						break;
					
					// One centre reference, a flag at 9, a radius at 15 and an inclusion count at
					// 12, whose atom numbers come on following lines. Only numbers from 1 to the
					// atom count that are not the centre become allowed atoms.
					case - 16 :
						// coordinate
						pointIndices = new int[1];
						pointIndices[0] = reader.FastMolfile3Int(6);
						int ignoreUnconnectedAtomsFlag = reader.FastMolfile3Int(9);
						feature.IgnoreUnconnectedAtoms = ignoreUnconnectedAtomsFlag;
						feature.SetDoubleProperty(Feature3D.RADIUS, reader.Parse10dot4Double(15));
						int inclusion_count = reader.FastMolfile3Int(12);
						int[] ia_inclusion = ParsePointList(reader, inclusion_count);
						if (ia_inclusion.Length > 0)
						{
							ArrayList newList = new ArrayList();
							// number of atoms in molfile order array
							int numberOfAtomsInMolfileOrder = atomsInMolfileOrder.Count;
							for (int j = 0; j < ia_inclusion.Length; j++)
							{
								// atomReferenceCount is the index into the array of atoms specified in
								// the prolog section, it is a one based value
								int atomReferenceCount = ia_inclusion[j];
								//   has to reference an existing atom	    
								//   can not reference central coordinate atom
								if (atomReferenceCount >= 1 && atomReferenceCount <= numberOfAtomsInMolfileOrder && atomReferenceCount != pointIndices[0])
								{
									Atom atom = (Atom) atomsInMolfileOrder[atomReferenceCount - 1];
									if (atom != null)
									{
										newList.Add(atom);
									}
								}
							}
							if (newList.Count > 0)
							{
								feature.SetProperty(Feature3D.EXCLUSION_SPHERE_ALLOWED_ATOMS, newList);
							}
						}
						break;
					
					case - 8 :
						// no constraint
						pointIndices = new int[2];
						pointIndices[0] = reader.FastMolfile3Int(6);
						pointIndices[1] = reader.FastMolfile3Int(9);
						break;
					
					case - 3 :
						// same as hydrogen bond
						pointIndices = new int[2];
						pointIndices[0] = reader.FastMolfile3Int(6);
						pointIndices[1] = reader.FastMolfile3Int(9);
						feature.SetDoubleProperty(Feature3D.DISTANCE, reader.Parse10dot4Double(12));
						break;
					
					// Types -4 and -5 read a deviation at column 9 and an atom count at 6, with
					// the atoms on following lines. Types -7 and -17 read only the count and the
					// list.
					case - 5 :
					case - 4 :
						var tolerance = reader.Parse10dot4Double(9);
						feature.SetDoubleProperty(Feature3D.DEVIATION, tolerance);
						var deviationAtomCount = reader.FastMolfile3Int(6);
						pointIndices = ParsePointList(reader, deviationAtomCount);
						break;

					case - 17:
					// no constraint (working atom set) single atom
					case - 7 :
						// no constraint (working atom set), same as coordinates
						// atomRefCount is number of atoms in coordinates atom ID list
						var atomRefCount = reader.FastMolfile3Int(6);
						pointIndices = ParsePointList(reader, atomRefCount);
						break;

					case - 6 :
						// no constraint described, same as coordinates
						pointIndices = new int[2];
						pointIndices[0] = reader.FastMolfile3Int(6);
						pointIndices[1] = reader.FastMolfile3Int(9);
						break;
					
					// Any other type reads two references and keeps the rest of the line from
					// column 12 as constraint text. Type 101 also stores that text as Atom_Query.
					default :
						pointIndices = new int[2];
						pointIndices[0] = reader.FastMolfile3Int(6);
						pointIndices[1] = reader.FastMolfile3Int(9);
						if (reader.CurLineLen > 12)
						{
							string constraint = reader.GetCurLineSubString(12);
							feature.SetProperty(Feature3D.CONSTRAINT, constraint);
							if (feature.Type == 101)
							{
								feature.Atom_Query = constraint;
							}
						}
						break;
					
				}
				int totalAtoms = atomsInMolfileOrder.Count;
				if (pointIndices != null)
				{
					for (int j = 0; j < pointIndices.Length; j++)
					{
						// A reference from 1 to the atom count is an atom. A larger one, minus the
						// atom count, is a feature number. With 10 atoms and 3 features, 4 is atom
						// 4, 12 is feature 2, and 14 leaves 4, which is reported as invalid.
						int value = pointIndices[j];
						if (value >= 1 && value <= totalAtoms)
						{
							feature.AddChild(Feature3DBasisObject.OTYPE, (Atom) atomsInMolfileOrder[value - 1]);
						}
						else
						{
							value -= totalAtoms;
							if (value >= 1 && value <= featureCount)
							{
								feature.AddChild(Feature3DBasisObject.OTYPE, (Feature3D) feature3dlist[value - 1]);
							}
							else
							{
								System.Console.WriteLine("invalid feature id " + value + ": maximum is " + featureCount);
							}
						}
					}
				}
			}
		}

		/// <summary>
		/// Number of lines needed for n entries at 20 per line, rounded up. 40 gives 2, 41 gives 3,
		/// and 0 gives 0.
		/// </summary>
		internal virtual int LinesToRead(int n)
		{
			if (n % 20 == 0)
			{
				return n / 20;
			}
			else
			{
				return 1 + n / 20;
			}
		}

		/// <summary>
		/// Reads n three-character integers from column 6 of each following line, 20 per line. For
		/// n = 25, one line gives 20 and the next gives 5. For n = 0, no line is read and the array
		/// is empty.
		/// </summary>
		internal virtual int[] ParsePointList(MolGenericArrayReader reader, int n)
		{
			int[] returnArray;
			int lines = LinesToRead(n);
			int k, i, size;
			int j = 0;
			returnArray = new int[n];
			for (k = 0; k < lines; k++)
			{
				reader.AdvanceToNextLine();
				if (k == lines - 1)
				{
					size = n - k * 20;
				}
				else
				{
					size = 20;
				}
				for (i = 0; i < size; i++)
				{
					returnArray[j] = reader.FastMolfile3Int(6 + 3 * i);
					j++;
				}
			}
			return returnArray;
		}

		/// <summary>
		/// Handles one appendix line of atom-number and value pairs. The count is at column 6 and
		/// each 8-column entry from column 9 holds a 4-character 1-based atom number and a
		/// 4-character value.
		/// </summary>
		internal virtual void ParseSimpleMolfileAttribAppendixLine(MolGenericArrayReader reader, ArrayList atomsInMolfileOrder, NodeProperty propName, PTable ptable)
		{
			
			// store the index as the value of the item
			int itemCount = reader.FastMolfile3Int(6);
			int index;
			int value;
			int i, offset;
			
			// items in list
			offset = 9;
			for (i = 0; i < itemCount; i++)
			{
				var atomNumber = reader.ParseInteger(offset, 4);
				index = atomNumber - 1;
				value = reader.ParseInteger(offset + 4, 4);
				Atom atom = (Atom) atomsInMolfileOrder[index];

				//special case for isotope calculation weirdness (here's where all the work is done)
				if (propName.PropertyName.Equals(Atom.ISOTOPE.PropertyName))
				{
					string symbol = atom.GetStringProperty(Atom.NAME);
					int atomType = ptable.InstanceGetAtomTypeFromSymbol(symbol);
					int ele_mass = ptable.InstanceAtomTypeCalcMass(atomType);

					if (ele_mass == value)
					{
						atom.Isotope = 200;
					}
					else
					{
						atom.Isotope = value - ele_mass;
					}
				}
				else if (propName.PropertyName.Equals(Atom.RADICAL.PropertyName))
				{
					// A radical value of 0 is stored as 4. Any other value is stored unchanged.
					if (value == 0)
					{
						atom.Radical = 4;
					}
					else
					{
						atom.Radical = value;
					}
				}
				else if (propName.PropertyName.Equals(Atom.LONEPAIRS_STYLE.PropertyName))
				{
					if (value == 0)
					{
						atom.LonePairStyle = 0;
					}
					else
					{
						atom.LonePairStyle = value;
					}
				}
				else if (propName.PropertyName.Equals(Atom.LONE_PAIRS.PropertyName))
				{
					if (value == 0)
					{
						atom.LonePairs = 0;
					}
					else
					{
						atom.LonePairs = value;
					}
				}
				else if (propName.PropertyName.Equals(Atom.UNSATURATED.PropertyName))
				{
					// UNS sets Unsaturated only for value 1. Other values leave the atom as it is.
					if (value == 1)
					{
						atom.Unsaturated = true;
					}
				}
				else
					atom.SetIntegerProperty(propName, value);
				offset += 8;
			}
		}

		/// <summary>
		/// Reads RGP entries (atom number and Rgroup number, 8 columns each from column 9), renames
		/// and labels the atom, counts each number in rgroupNum, and flags a second attachment
		/// bond.
		/// </summary>
		internal virtual void ParseRgroupLabelMolfileAttribAppendixLine(MolGenericArrayReader reader, ArrayList atomsInMolfileOrder)
		{
			int itemCount = reader.FastMolfile3Int(6);
			int index;
			int value;
			int i, offset;
		
			// items in list
			offset = 9;
			for (i = 0; i < itemCount; i++)
			{
				index = reader.ParseInteger(offset, 4) - 1;
				value = reader.ParseInteger(offset + 4, 4);
				Atom atom = (Atom) atomsInMolfileOrder[index];
				// read in from the original, there may be a discrepancy between 
				// src node and rgroup map names.  Eg: C instead of C1
				string rgroupName = (string) atom.GetProperty(Atom.NAME);
				ArrayList labelLocations = atom.GetArrayListProperty(Atom.RGROUP_LABELLOCATION);
				// The first label on an atom renames it "R" plus the number, and later labels are
				// appended. For example, labels 1 then 2 give "R1" then "R1R2".
				if (labelLocations != null && labelLocations.Count > 0)
				{
					rgroupName = rgroupName + "R" + value;
				}
				else
				{
					rgroupName = "R" + value;
				}
				int valueAsInt = value;
				// vector of R attachment locations  - they are always 0 indexed

				atom.AddItemToVectorProperty(Atom.RGROUP_LABELLOCATION, valueAsInt);
				atom.SetProperty(Atom.NAME, rgroupName);
				if (rgroupNum == null)
				{
					rgroupNum = new Hashtable();
				}
				if (rgroupNum.ContainsKey(valueAsInt) == true)
				{
					rgroupNum[valueAsInt] = (int) rgroupNum[valueAsInt] + 1;
				}
				else
				{
					rgroupNum.Add(valueAsInt, 1);
				}

				// For an atom with more than one bond where no bond is flagged yet, the bond to
				// the neighbour latest in file order gets Rgroup_Second_Attach_Flag. An AAL line
				// can change this afterwards.
				if (atom.BondCount > 1)
				{
					// loss compatibility to other formats, the last attach point should be the second attach point
					// if more than a single attach point is present.
					Bond lastBondInMolfileOrder = null;
					int lastBondIndex = -1;
					bool isFirstAttachPoint = false;
					for (int k = 0; k < atom.BondCount; k++)
					{
						Bond bond = atom.GetBond(k);
						if (bond.Rgroup_Second_Attach_Flag)
						{
							isFirstAttachPoint = true;
						}
						Atom otherAtom = bond.GetOtherAtom(atom);
						int bondIndex = atomsInMolfileOrder.IndexOf(otherAtom);
						if (bondIndex > lastBondIndex)
						{
							lastBondIndex = bondIndex;
							lastBondInMolfileOrder = bond;
						}
					}
					if (lastBondInMolfileOrder != null && ! isFirstAttachPoint)
					{
						lastBondInMolfileOrder.Rgroup_Second_Attach_Flag = true;
					}
				}

				offset += 8;
			}
		}

		/// <summary>
		/// Builds an Atom from one atom-block line. Coordinates are in 10-character fields at 0, 10
		/// and 20, the symbol in columns 31-33, and the remaining fields in three-character
		/// columns. A blank symbol throws.
		/// </summary>
		internal virtual Atom CreateAtomFromMolfileLine(MolGenericArrayReader reader)
		{
			Atom atom = new Atom(ptableholder);

			atom.Xyz.x = reader.Parse10dot4Double(0);
			atom.Xyz.y = reader.Parse10dot4Double(10);
			atom.Xyz.z = reader.Parse10dot4Double(20);
			string name = reader.GetCurLineSubString(31, 3).Trim(); // This is not a speed sensitive operation.
			if (name == null || name.Length <= 0)
			{
				throw new System.ApplicationException("Invalid molfile - Atom name is missing.");
			}
			atom.SetProperty(Atom.NAME, name);

			// Columns 34-35 hold a mass difference, stored as the isotope offset when nonzero.
			int isotope = reader.ParseInteger(34, 2);
			if (isotope != 0)
				atom.Isotope = isotope;

			int charge = reader.FastMolfile3Int(36);
			if (charge != 0)
			{
				// Charge is 4 minus the code. Code 3 gives +1 and code 5 gives -1. Code 4 gives
				// charge 0 and sets Radical to 2.
				atom.Charge = - charge + 4;
				if (charge == 4)
				{
					atom.Radical = 2;
				}
			}

			int stereo = reader.FastMolfile3Int(39);
			if (stereo != 0)
			{
				atom.Stereo_Config = stereo;
			}

			int numberHydrogen = reader.FastMolfile3Int(42);
			if (numberHydrogen > 0)
			{
				// The hydrogen field is stored one lower, with 0 replaced by -1. A file value of 3
				// gives 2 and a value of 1 gives -1. A value of 0 leaves the count unset.
				numberHydrogen--;
				if (numberHydrogen == 0)
				{
					numberHydrogen = -1;
				}
				atom.HydrogenCount = numberHydrogen;
				atom.HydrogenCount_Min = numberHydrogen;
			}

			int stereoCareBox = reader.FastMolfile3Int(45);
			if (stereoCareBox > 0)
			{
				atom.StereoCareBox = stereoCareBox;
			}

			int valence = reader.FastMolfile3Int(48);
			if (valence > 0)
			{
				atom.Valence = valence;
			}

			// we are reading the "unused" or redefined fields because we are
			// reading both MACCS files and Rxn files.
			int reactionComponentType = reader.FastMolfile3Int(54);
			if (reactionComponentType > 0)
			{
				atom.ReactionComponentType = reactionComponentType;
				// this is the component grouping from which atoms come in Rxn
				// target must have this equal to rgroup_num
				int reactionComponentNumber = reader.FastMolfile3Int(57);
				atom.ReactionComponentNumber = reactionComponentNumber;
			}

			int atomAtomMappingNumber = reader.FastMolfile3Int(60);
			if (atomAtomMappingNumber > 0)
			{
				atom.AtomAtomMappingNumber = atomAtomMappingNumber;
			}

			// Columns 60, 63 and 66 give the atom-atom mapping number, the inversion or retention
			// flag, and the exact-change flag. Each is stored only when positive.
			reactionComponentType = reader.FastMolfile3Int(63);
			if (reactionComponentType > 0)
			{
				atom.InversionRetentionFlag = reactionComponentType;
			}

			reactionComponentType = reader.FastMolfile3Int(66);
			if (reactionComponentType > 0)
			{
				atom.ExactChangeFlag = true;
			}

			return atom;
		}

		/// <summary>
		/// Builds a Bond from one bond-block line. 1-based atom numbers are at columns 0 and 3,
		/// order at 6, stereo at 9, topology at 15 and reacting-centre status at 18. Out-of-range
		/// atom numbers throw when the list is indexed.
		/// </summary>
		internal virtual Bond CreateBondFromMolfileLine(MolGenericArrayReader reader, ArrayList atomsInMolfileOrder)
		{
			// first put the nodes that it connects in place
			int atom1_Index = reader.FastMolfile3Int(0) - 1;
			int atom2_Index = reader.FastMolfile3Int(3) - 1;

			int order = reader.FastMolfile3Int(6);
			int stereo = reader.FastMolfile3Int(9);

			Node[] children = new Node[2];
			children[0] = (Node) atomsInMolfileOrder[atom1_Index];
			children[1] = (Node) atomsInMolfileOrder[atom2_Index];
		
			// Create the bond
			Bond bond = new Bond(
				(Bond.BondTypeEnum) System.Enum.ToObject(typeof(Bond.BondTypeEnum), order), 
				(Bond.StereoBondTypeEnum) System.Enum.ToObject(typeof(Bond.StereoBondTypeEnum), stereo));

			int topology = reader.FastMolfile3Int(15);
			if (topology != 0)
			{
				bond.Topology = (Bond.BondTopologyEnum) System.Enum.ToObject(typeof(Bond.BondTopologyEnum), topology);
			}

			int reactionCenterStatus = reader.FastMolfile3Int(18);
			if (reactionCenterStatus != 0)
			{
				bond.ReactingCenterStatus = reactionCenterStatus;
			}

			// Add children
			bond.AddArrayOfChildren(2, children);

			// A double bond between two atoms that both have a stereo care box is marked
			// Stereo_Care. This needs the atom lines to have been read first.
			if (((Atom)children[0]).StereoCareBox > 0 && ((Atom)children[1]).StereoCareBox > 0 && bond.Order == Bond.BondTypeEnum.DOUBLE)
			{
				bond.Stereo_Care = true;
			}

			return bond;
		}

		/// <summary>
		/// Reads one atom-list block line: 1-based atom at column 0, T or F at column 4, entry
		/// count at column 6, and 4-character atomic numbers from column 10.
		/// </summary>
		internal virtual void PaseAtomListBlock(MolGenericArrayReader reader, ArrayList atomsInMolfileOrder, PTable ptable)
		{
			int atomIndex = reader.FastMolfile3Int(0) - 1;
			int numberOfAtoms = reader.ParseInteger(6, 4);
			bool isAtomListLogic = reader.GetCurLineSubString(4, 1).Equals("T");
			Atom atom = (Atom) atomsInMolfileOrder[atomIndex];
			int offset = 10;
			ArrayList atomNameList = new ArrayList();
			for (int i = 0; i < numberOfAtoms; i++)
			{
				int atomNumber = reader.ParseInteger(offset, 4);
				// Numbers inside the table become their symbols with duplicates skipped. Other
				// numbers go through the type lookup, and an empty result is stored as "?" without
				// the duplicate check.
				if (atomNumber >= 0 && atomNumber < ptable.InstanceSize())
				{
					if ( ! atomNameList.Contains(ptable.InstanceElementAt(atomNumber).symbol))
					{
						atomNameList.Add(ptable.InstanceElementAt(atomNumber).symbol);
					}
				}
				else
				{
					string atomSymbol = ptable.InstanceGetAtomSymbolFromType(atomNumber);
					if (atomSymbol.Equals(string.Empty))
					{
						atomSymbol = "?";
					}
					atomNameList.Add(atomSymbol);
				}
				offset += 4;
			}
			atom.SetProperty(Atom.ATOMNAMELIST, atomNameList);
			atom.AtomListLogic = isAtomListLogic;
			// The atom is renamed "L". When the logic flag is "T", its type is set to 271.
			atom.SetProperty(Atom.NAME, "L");
			if (isAtomListLogic)
			{
				atom.Type = 271;
			}
		}

		/// <summary>
		/// Reads an ALS line: 1-based atom at column 7, count at 10, T or F at 14, and 4-character
		/// element symbols from 16. The symbols are merged into any list the atom block already
		/// gave, or become the list.
		/// </summary>
		internal virtual void ParseAtomListAppendixLine(MolGenericArrayReader reader, ArrayList atomsInMolfileOrder)
		{
			int atomIndex = reader.FastMolfile3Int(7) - 1;
			int numberOfAtoms = reader.FastMolfile3Int(10);
			bool isAtomListLogic = reader.GetCurLineSubString(14, 1).Equals("T");
			Atom atom = (Atom) atomsInMolfileOrder[atomIndex];
			if (atom == null)
			{
				return;
			}
			ArrayList atomNameList = new ArrayList();
			int offset = 16;
			for (int i = 0; i < numberOfAtoms; i++)
			{
				string atomName = reader.GetCurLineSubString(offset, 4).Trim();
				atomNameList.Add(atomName);
				offset += 4;
			}

			ArrayList atomList = atom.GetArrayListProperty(Atom.ATOMNAMELIST);
			if (atomList != null && atomList.Count > 0)
			{
				foreach (string s in atomNameList)
				{
					if ( ! atomList.Contains(s) )
					{
						atomList.Add(s);
					}
				}
			}
			else
			{
				atom.SetProperty(Atom.ATOMNAMELIST, atomNameList);
			}
			atom.AtomListLogic = isAtomListLogic;
			atom.SetProperty(Atom.NAME, "L");
			if (isAtomListLogic)
			{
				atom.Type = 271;
			}
		}

		internal virtual void ParseLinkAtomAppendixLine(MolGenericArrayReader reader, Molecule mol, ArrayList atomsInMolfileOrder, ArrayList sgroupsInMolfileOrder)
		{
			// Reads up to four link-atom entries of 16 columns from column 9: link atom, repeat
			// maximum, and the two neighbours. Each entry becomes a LINKNODE Sgroup numbered -1 -
			// i with inside and outside child groups.
			int moleculeAtomCount = reader.FastMolfile3Int(6);
			// at most 4 link atoms can be represented on one line
			if (moleculeAtomCount > 0 && moleculeAtomCount <= 4)
			{
				int entryOffset = 9;

				for (int i = 0; i < moleculeAtomCount; i++)
				{
					int linkIndex = reader.ParseInteger(entryOffset, 4) - 1;
					int linkAbbrevIndex = reader.ParseInteger(entryOffset + 4, 4);
					int aIndex = reader.ParseInteger(entryOffset + 8, 4) - 1;
					int bIndex = reader.ParseInteger(entryOffset + 12, 4) - 1;
				
					Sgroup sg = new Sgroup( -1 - i);
					sg.Type = "LINKNODE";
					sg.LinkNodeMaxValue = linkAbbrevIndex;
				
					// A missing neighbour number or a null atom ends the whole line, so later
					// entries on it are not read.
					if (aIndex < 0 || bIndex < 0)
					{
						// give up -- totally illegal
						return;
					}
					Atom aAtom = (Atom) atomsInMolfileOrder[aIndex];
					Atom bAtom = (Atom) atomsInMolfileOrder[bIndex];
					Atom linkAtom = (Atom) atomsInMolfileOrder[linkIndex];
				
					// nothing connecting them anymore - could come up in a rg file
					if (linkAtom == null || aAtom == null || bAtom == null)
					{
						return;
					}
				
					InsideSgroup insideSg = new InsideSgroup();
					OutsideSgroup outsideSg = new OutsideSgroup();
					sg.AddChild(insideSg);
					sg.AddChild(outsideSg);
				
					// put all the atoms into superatom
					sg.AddChild(aAtom);
					sg.AddChild(bAtom);
					// put the link into superatom
					sg.AddChild(linkAtom);
				
					outsideSg.AddChild(aAtom);
					outsideSg.AddChild(bAtom);
					// this one is the bracket enclosed an inside the appropriate child(ren) of the bracket
					insideSg.AddChild(linkAtom);
				
					mol.AddChild(sg);
					mol.AddChild(outsideSg);
					mol.AddChild(insideSg);
				
					entryOffset = entryOffset + 16;
				}
			}
		}

		/// <summary>
		/// Builds a text holder from a coordinate line and a text line. Invariant culture makes the
		/// coordinates parse with '.' as the decimal point in any locale.
		/// </summary>
		internal virtual Node CreateSTextFromLines(string coordline, string stextline)
		{
			ChemObject holder = new ChemObject(ChemObject.OTYPE_STEXT);

			double x = Convert.ToDouble(coordline.Substring(1, 10), CultureInfo.InvariantCulture);
			double y = Convert.ToDouble(coordline.Substring(10, 10), CultureInfo.InvariantCulture);
			Point3d coord = new Point3d(x, y);
			holder.SetProperty(Sgroup.DATACOORD, coord);
			holder.SetProperty(Sgroup.TEXT, stextline.Trim());

			return (holder);
		}

		/// <summary>
		/// Reads STY entries of 8 columns from column 9: a 4-character Sgroup number and a
		/// 4-character type. An entry with a blank type is skipped, and the rest are added to m and
		/// to the Sgroup list in line order.
		/// </summary>
		internal virtual void ParseSgroupSTYDefinitionLine(Molecule mol, MolGenericArrayReader reader, ArrayList sgroupsInMolfileOrder)
		{
			int entryCount = reader.FastMolfile3Int(6);
			int entryOffset = 9;
			for (int i = 0; i < entryCount; i++)
			{
				int sgIndex = reader.ParseInteger(entryOffset, 4);
				string sgType = reader.GetCurLineSubString(entryOffset + 4, 4).Trim();
				if (sgType.Length <= 0)
				{
					entryOffset += 8;
					continue;
				}
				Sgroup sgroup = new Sgroup(sgIndex);
				sgroup.SetProperty(Sgroup.TYPE, string.Intern(sgType));
				mol.AddChild(sgroup);
				sgroupsInMolfileOrder.Add(sgroup);
				entryOffset += 8;
			}
		}

		internal virtual void ParseSgroupPropertyLine(Molecule mol, ArrayList sgroupsInMolfileOrder, MolGenericArrayReader reader, NodeProperty propName)
		{
			ParseSgroupPropertyLine(mol, sgroupsInMolfileOrder, reader, propName, false);
		}

		/// <summary>
		/// Reads 8-column entries of Sgroup number and 4-character value and stores the value under
		/// propName. Numbers with no matching Sgroup are skipped. Interning is used for values
		/// compared by reference elsewhere, such as type and subtype.
		/// </summary>
		internal virtual void ParseSgroupPropertyLine(Molecule mol, ArrayList sgroupsInMolfileOrder, MolGenericArrayReader reader, NodeProperty propName, bool internStrVal)
		{
			int entryCount = reader.FastMolfile3Int(6);
			int sgIndex;
			string subTypeVal;
			Sgroup sgroup;
			int entryOffset = 9;
			for (int i = 0; i < entryCount; i++)
			{
				sgIndex = reader.ParseInteger(entryOffset, 4);
				subTypeVal = reader.GetCurLineSubString(entryOffset + 4, 4).Trim();
				sgroup = GetSgroupOfNumberFromVector(sgroupsInMolfileOrder, sgIndex);
				if (sgroup != null)
				{
					if (internStrVal)
					{
						sgroup.SetProperty(propName, string.Intern(subTypeVal));
					}
					else
					{
						sgroup.SetProperty(propName, subTypeVal);
					}
				}
				entryOffset += 8;
			}
		}

		/// <summary>
		/// Tries position number-1 first, since Sgroups are usually numbered in order, and falls
		/// back to a linear search. With numbers 1, 2 and 5 in the list, asking for 5 misses at
		/// index 4 and is found by the search.
		/// </summary>
		internal virtual Sgroup GetSgroupOfNumberFromVector(ArrayList sgroupsInMolfileOrder, int reqNumber)
		{
			int index = reqNumber-1;
			if (index < 0 ) index = 0;
			Sgroup sgroup = null;
			if (index < sgroupsInMolfileOrder.Count)
			{
				sgroup = (Sgroup) sgroupsInMolfileOrder[index];
			}
			if (sgroup != null && sgroup.Number == reqNumber)
			{
				return sgroup;
			}
			for (int i = 0; i < sgroupsInMolfileOrder.Count; i++)
			{
				sgroup = (Sgroup) sgroupsInMolfileOrder[i];
				if (sgroup.Number == reqNumber)
				{
					return sgroup;
				}
			}
			return null;
		}

		/// <summary>
		/// For a MUL sgroup, keeps only the parent atoms, which hold the sgroup as a child, and
		/// removes the repeated copies. The copies leave both lists and are queued in
		/// atomsToDestroy for the caller.
		/// </summary>
		internal static void CleanUpMultiSgroup(Molecule mol, Fragment frag, Sgroup sgroup, ArrayList atomsList, ArrayList bondsList, List<Atom> atomsToDestroy)
		{
			if (string.Intern(sgroup.GetStringProperty(Sgroup.TYPE)) == "MUL")
			{
				ArrayList atoms = sgroup.GetChildrenOfType(Atom.OTYPE);
				ArrayList parentAtoms = sgroup.GetParentsOfType(Atom.OTYPE);

				if (atoms != null && parentAtoms != null && parentAtoms.Count > 0)
				{
					// When variable repeat text is present, the parents only drop the sgroup and
					// all atoms are kept.
					if (sgroup.MultGroupVariableRepeat.Length > 0)
					{
						for (int i = parentAtoms.Count - 1; i >= 0; i--)
						{
							((Atom) parentAtoms[i]).RemoveChild(sgroup);
						}
						return;
					}
					int theAtomSize = atoms.Count;
					int n = parentAtoms.Count;
					// The multiplier is the atom count divided by the parent count. For example, 9
					// atoms with 3 parents give 3. A result of 0 leaves the multiplier unchanged.
					int r = theAtomSize / n;
					if (r != 0)
					{
						sgroup.MultGroupMultiplier = r;
					}

					// if there is only one single parent bond to it, its type is superatom
					// and reconfigure the bonds connected to it
					if (sgroup.BondCount > 0)
					{
						Atom baseAtom = null;
						foreach (Atom atom in parentAtoms)
						{
							ArrayList localBonds = atom.Bonds;
							if (localBonds != null)
							{
								foreach (object o in localBonds)
								{
									Atom at = ((Bond) o).GetOtherAtom(atom);
									if (!parentAtoms.Contains(at) && atoms.Contains(at))
									{
										baseAtom = atom;
										break;
									}
								}
								if (baseAtom != null)
								{
									break;
								}
							}
						}

						Atom otherAtom = null;
						Bond childParentBond = null;
						foreach (Atom atom in atoms)
						{
							if (!parentAtoms.Contains(atom))
							{
								ArrayList localBonds = atom.Bonds;
								if (localBonds != null)
								{
									foreach (Bond bond in localBonds)
									{
										Atom at = bond.GetOtherAtom(atom);
										if (!atoms.Contains(at))
										{
											otherAtom = atom;
											childParentBond = bond;
											break;
										}
									}
									if (otherAtom != null)
									{
										break;
									}
								}
							}
						}

						if (baseAtom != null && otherAtom != null && childParentBond != null)
						{
							childParentBond.ReplaceChild(otherAtom, baseAtom);
						}
					}

					// destroy all the child atoms
					for (int i = atoms.Count - 1; i >= 0; i--)
					{
						Atom atom = (Atom) atoms[i];
						if (atom != null)
						{
							if (parentAtoms.Contains(atom))
							{
								atom.RemoveChild(sgroup);
							}
							else
							{
								ArrayList localBonds = atom.Bonds;
								if (localBonds != null)
								{
									foreach (Bond bond in localBonds)
									{
										bondsList.Remove(bond);
									}
								}
								atomsList.Remove(atom);
								if (!atomsToDestroy.Contains(atom))
								{
									atomsToDestroy.Add(atom);
								}
							}
						}
					}
				}
			}
		}
		
		/// <summary>
		/// Reads SAL, SBL or SPA lines: Sgroup number at column 6 (4 characters), count at 10 (3
		/// characters), and 4-character 1-based indexes from 13. With bAddSgroupAsChild, each atom
		/// takes the sgroup as a child, and these become the parent atoms in CleanUpMultiSgroup.
		/// </summary>
		internal virtual void ParseSgroupAtomOrBondListLine(Molecule mol, ArrayList sgroupsInMolfileOrder, ArrayList atomsOrBondsInMolfileOrder, MolGenericArrayReader reader, bool bAddSgroupAsChild)
		{
			int indexOfSgroup = reader.ParseInteger(6, 4);
			int count = reader.FastMolfile3Int(10);
			Sgroup sgroup = GetSgroupOfNumberFromVector(sgroupsInMolfileOrder, indexOfSgroup);
			if (sgroup != null)
			{
				int offset = 13;
				for (int i = 0; i < count; i++)
				{
					int index = reader.ParseInteger(offset, 4);
					Node child = (Node) atomsOrBondsInMolfileOrder[index - 1];
					if (child != null)
					{
						if (bAddSgroupAsChild)
						{
							child.AddChild(sgroup);
						}
						else
						{
							sgroup.AddChild(child);
						}
					}
					offset += 4;
				}
				// MUL sgroups are recorded once, however many atom lines they have, for cleanup at
				// the end of the table.
				if (string.Intern(sgroup.GetStringProperty(Sgroup.TYPE)) == "MUL")
				{
					if (multiSgroups == null)
					{
						multiSgroups = new ArrayList();
					}
					if (multiSgroups.IndexOf(sgroup) < 0)
					{
						multiSgroups.Add(sgroup);
					}
				}
			}
		}

		/// <summary>
		/// Reads SDI lines that carry exactly four numbers. The first point goes to the first
		/// bracket list and the second point to the second, so each line adds one point to each
		/// list. They are scaled and y-inverted like atoms.
		/// </summary>
		internal virtual void ParseSgroupBracketInfoLine(Molecule mol, ArrayList sgroupsInMolfileOrder, MolGenericArrayReader reader, PointF offset)
		{
			int indexOfSgroup = reader.ParseInteger(6, 4);
			int proceedingPoints = reader.FastMolfile3Int(10);
			Sgroup sgroup = GetSgroupOfNumberFromVector(sgroupsInMolfileOrder, indexOfSgroup);
			if (sgroup != null && proceedingPoints == 4)
			{
				int offset1 = 13;
				double x, y;
				x = reader.Parse10dot4Double(offset1) / SkcWriter.ANGSTROMS_PER_OBJECT_UNIT;
				offset1 = offset1 + 10;
				y = - reader.Parse10dot4Double(offset1) / SkcWriter.ANGSTROMS_PER_OBJECT_UNIT;
				Point3d Pt0 = new Point3d(x, y);
				sgroup.AddItemToVectorProperty(Sgroup.BRACKETPOINTLIST1, Pt0);
				offset1 = offset1 + 10;
				x = reader.Parse10dot4Double(offset1) / SkcWriter.ANGSTROMS_PER_OBJECT_UNIT;
				offset1 = offset1 + 10;
				y = - reader.Parse10dot4Double(offset1) / SkcWriter.ANGSTROMS_PER_OBJECT_UNIT ;
				Point3d pt1 = new Point3d(x, y);
				sgroup.AddItemToVectorProperty(Sgroup.BRACKETPOINTLIST2, pt1);
			}
		}

		/// <summary>
		/// Reads SBV lines: the bond at column 10 is added to the bond-vector bonds when its index
		/// is positive, and the vector at columns 14 and 24 is stored scaled and y-inverted.
		/// </summary>
		internal virtual void ParseSgroupBondVectorLine(Molecule mol, ArrayList sgroupsInMolfileOrder, ArrayList bondsInMolfileOrder, MolGenericArrayReader reader, PointF offset)
		{
			int indexOfSgroup = reader.ParseInteger(6, 4);
			Sgroup sgroup = GetSgroupOfNumberFromVector(sgroupsInMolfileOrder, indexOfSgroup);
			if (sgroup != null)
			{
				int indexOfBond = reader.ParseInteger(10, 4) - 1;
				if (indexOfBond >= 0)
				{
					Bond bond = (Bond) bondsInMolfileOrder[indexOfBond];
					if (bond != null)
					{
						ArrayList bonds = (ArrayList) sgroup.GetProperty(Sgroup.BONDVECTORBOND);
						if (bonds == null)
						{
							bonds = new ArrayList();
							sgroup.SetProperty(Sgroup.BONDVECTORBOND, bonds);
						}
						bonds.Add(bond);
					}
				}
				int offset1 = 14;
				double x = reader.Parse10dot4Double(offset1) / SkcWriter.ANGSTROMS_PER_OBJECT_UNIT;
				offset1 = offset1 + 10;
				double y = - reader.Parse10dot4Double(offset1) / SkcWriter.ANGSTROMS_PER_OBJECT_UNIT;
				Point3d pt = new Point3d(x, y);
				sgroup.AddItemToVectorProperty(Sgroup.BONDVECTORCOORDLIST, pt);
			}
		}

		/// <summary>
		/// Reads SMT lines: the text from column 10 on, trimmed, replaces the Sgroup text.
		/// </summary>
		internal virtual void ParseSgroupSubscriptTextLine(Molecule mol, ArrayList sgroupsInMolfileOrder, MolGenericArrayReader reader)
		{
			int indexOfSgroup = reader.ParseInteger(6, 4);
			Sgroup sgroup = GetSgroupOfNumberFromVector(sgroupsInMolfileOrder, indexOfSgroup);
			if (sgroup != null)
			{
				string text = reader.GetCurLineSubString(10).Trim();
				sgroup.SetProperty(Sgroup.TEXT, text);
			}
		}

		/// <summary>
		/// Only the EXP tag is handled. Each 4-character Sgroup number from column 13 marks that
		/// Sgroup as expanded.
		/// </summary>
		internal virtual void ParseSgroupExpandedListLine(Molecule mol, ArrayList sgroupsInMolfileOrder, MolGenericArrayReader reader)
		{
			string tag = reader.GetCurLineSubString(6, 4).Trim();
			int sgCount = reader.FastMolfile3Int(10);
			int lineOffset;
			int index;
			Sgroup sgroup;
			if (tag.Equals("EXP") && sgCount > 0)
			{
				lineOffset = 13;
				for (int i = 0; i < sgCount; i++)
				{
					index = reader.ParseInteger(lineOffset, 4);
					sgroup = GetSgroupOfNumberFromVector(sgroupsInMolfileOrder, index);
					if (sgroup != null)
					{
						sgroup.ExpandedFlag = true;
					}
					lineOffset += 4;
				}
			}
		}

		/// <summary>
		/// Reads SCD and SED lines: text from column 11 is appended to any data already stored, so
		/// continuation lines build up. SED lines trim the combined text.
		/// </summary>
		internal virtual void ParseSgroupTextData(Molecule mol, ArrayList sgroupsInMolfileOrder, MolGenericArrayReader reader, bool isSED)
		{
			int indexOfSgroup = reader.ParseInteger(6, 4);
			Sgroup sgroup = GetSgroupOfNumberFromVector(sgroupsInMolfileOrder, indexOfSgroup);
			if (sgroup != null)
			{
				string text = sgroup.GetStringProperty(Sgroup.DATATEXT) + reader.GetCurLineSubString(11);
				if (isSED)
				{
					text = text.Trim();
				}
				
				// Text whose part before the first "=" is one character becomes a tag and its
				// data. For example, "a=5" gives tag "a" and data "5". A leading "=" or a longer
				// part keeps the whole text.
				int equal = text.IndexOf("=");
				if (equal > 0)
				{
					string n = text.Substring(0, equal).Trim();
					string d = text.Substring(equal + 1, text.Length - (equal + 1)).Trim();
					if (n.Length > 0 && n.Length < 2)
					{
						sgroup.DataTagChar = n;
						sgroup.DataText = d;
						sgroup.CreateTagData();
					}
					else
					{
						sgroup.DataText = text;
					}
				}
				else
				{
					sgroup.DataText = text;
				}
			}
		}

		/// <summary>
		/// Reads SDD lines: coordinates at columns 11 and 21, scaled and y-inverted. "DA" at column
		/// 35 means absolute placement, and anything else relative.
		/// </summary>
		internal virtual void ParseSgroupDisplayInformation(Molecule mol, ArrayList sgroupsInMolfileOrder, MolGenericArrayReader reader, PointF offset)
		{
			int indexOfSgroup = reader.ParseInteger(6, 4);
			Sgroup sgroup = GetSgroupOfNumberFromVector(sgroupsInMolfileOrder, indexOfSgroup);
			if (sgroup != null)
			{
				double x = (reader.Parse10dot4Double(11) / SkcWriter.ANGSTROMS_PER_OBJECT_UNIT);
				double y = (-(reader.Parse10dot4Double(21) / SkcWriter.ANGSTROMS_PER_OBJECT_UNIT));
				Point3d pt = new Point3d(x, y);
				string placement = reader.GetCurLineSubString(35, 2);
				if ("DA".Equals(placement))
				{
					sgroup.DataRelativePlacementFlag = false;
					pt = new Point3d(x, y);
				}
				else
				{
					sgroup.DataRelativePlacementFlag = true;
				}
				sgroup.SetProperty(Sgroup.DATACOORD, pt);
				if (!sgroup.DataRelativePlacementFlag)
				{
					sgroup.GetProperty(Sgroup.DATARELATIVEPLACEMENTFLAG);
				}
				if (sgroup.GetProperty(Sgroup.DATACOORD) == null)
				{
					sgroup.SetProperty(Sgroup.DATACOORD, new Point3d());
				}
				
				string tag = reader.GetCurLineSubString(51, 1);
				int align = reader.ParseInteger(54, 1);
				// A nonblank tag character at column 51 gets alignment one above the value at
				// column 54. Without a tag, the value is used as is only when column 36 is "A".
				if (!tag.Equals(" "))
				{
					sgroup.SetProperty(Sgroup.DATATAGCHAR, tag);
					sgroup.DataAlignment = align + 1;
					sgroup.CreateTagData();
				}
				else
				{
					// align for CDXML
					if (reader.GetCurLineSubString(36, 1).Equals("A"))
					{
						sgroup.DataAlignment = align;
					}
				}
			}
		}

		/// <summary>
		/// Reads CRS lines: up to three 4-character bond numbers from column 14. The first two go
		/// to the head crossing list and the third to the crossing list. Zero entries are skipped.
		/// </summary>
		internal virtual void ParseSgroupBondCorrespondence(Molecule mol, ArrayList sgroupsInMolfileOrder, MolGenericArrayReader reader, ArrayList bondsInMolfileOrder)
		{
			int indexOfSgroup = reader.ParseInteger(6, 4);
			Sgroup sgroup = GetSgroupOfNumberFromVector(sgroupsInMolfileOrder, indexOfSgroup);
			if (sgroup != null)
			{
				int offset = 14;
				int index;
				Bond bond;
				for (int i = 0; i < 3; i++)
				{
					index = reader.ParseInteger(offset, 4) - 1;
					if (index >= 0)
					{
						bond = (Bond) bondsInMolfileOrder[index];
						if (bond != null)
						{
							if (i == 0 || i == 1)
							{
								sgroup.AddItemToVectorProperty(Sgroup.HEADCROSSINGBONDLIST, bond);
							}
							else
							{
								sgroup.AddItemToVectorProperty(Sgroup.CROSSINGBONDLIST, bond);
							}
						}
					}
					offset += 4;
				}
			}
		}

		/// <summary>
		/// Reads SPL pairs of child and parent Sgroup numbers, 8 columns each from column 9, and
		/// makes each child a child of its parent. A pair naming the same Sgroup twice is ignored.
		/// </summary>
		internal virtual void ParseSgroupHierarchyInformation(Molecule mol, ArrayList sgroupsInMolfileOrder, MolGenericArrayReader reader)
		{
			int parentCount = reader.FastMolfile3Int(6);
			int lineOffset = 9;
			for (int i = 0; i < parentCount; i++)
			{
				int indexOfSgroup = reader.ParseInteger(lineOffset, 4);
				int parentIndex = reader.ParseInteger(lineOffset + 4, 4);
				Sgroup sgroup = GetSgroupOfNumberFromVector(sgroupsInMolfileOrder, indexOfSgroup);
				Sgroup parentSgroup = GetSgroupOfNumberFromVector(sgroupsInMolfileOrder, parentIndex);
				if (sgroup != null && parentSgroup != null && parentSgroup != sgroup)
				{
					parentSgroup.AddChild(sgroup);
				}
				lineOffset += 8;
			}
		}

		/// <summary>
		/// Reads SDT fixed fields from column 11: description 30 characters, type 2, units 20,
		/// query 2, operator 10. A blank field is not stored.
		/// </summary>
		internal virtual void ParseSgroupDescriptionLine(Molecule mol, ArrayList sgroupsInMolfileOrder, MolGenericArrayReader reader)
		{
			int index = reader.ParseInteger(6, 4);
			int readInBufferPtr = 11;
			Sgroup sgroup = GetSgroupOfNumberFromVector(sgroupsInMolfileOrder, index);
			if (sgroup != null)
			{
				// field description
				string field = reader.GetCurLineSubString(readInBufferPtr, 30).Trim();
				if (!field.Equals(string.Empty))
				{
					// A description containing "SIDECHAIN:" is stored as a side-chain flag with
					// the text after the last colon as orientation, not as a field description.
					if (field.Contains("SIDECHAIN:"))
					{
						sgroup.SetProperty(Sgroup.SIDECHAINORIENTATION, field.Substring(field.LastIndexOf(":")+1).Trim());
						sgroup.SetProperty(Sgroup.ISSIDECHAIN, true);
					}
					else
					{
						sgroup.SetProperty(Sgroup.FIELDDESCRIPTION, field);
					}
				}
				readInBufferPtr = readInBufferPtr + 30;
				// field type
				field = reader.GetCurLineSubString(readInBufferPtr, 2).Trim();
				if (!field.Equals(string.Empty))
				{
					sgroup.SetProperty(Sgroup.FIELDTYPE, field);
				}
				readInBufferPtr = readInBufferPtr + 2;
				// property units
				field = reader.GetCurLineSubString(readInBufferPtr, 20).Trim();
				if (!field.Equals(string.Empty))
				{
					sgroup.SetProperty(Sgroup.FIELDUNIT, field);
				}
				readInBufferPtr = readInBufferPtr + 20;
				// query typ
				field = reader.GetCurLineSubString(readInBufferPtr, 2).Trim();
				if (!field.Equals(string.Empty))
				{
					sgroup.SetProperty(Sgroup.QUERYLINE, field);
				}
				readInBufferPtr = readInBufferPtr + 2;
				// data operator
				field = reader.GetCurLineSubString(readInBufferPtr, 10).Trim();
				if (!field.Equals(string.Empty))
				{
					sgroup.SetProperty(Sgroup.DATAOPERATOR, field);
				}
			}
		}

		/// <summary>
		/// Reads SCL lines: the class text is appended to any stored class, so continuation lines
		/// build up. A null class adds nothing in front.
		/// </summary>
		internal virtual void ParseSgroupSequenceClassLine(Molecule mol, ArrayList sgroupsInMolfileOrder, MolGenericArrayReader reader)
		{
			int index = reader.ParseInteger(6, 4);
			Sgroup sgroup = GetSgroupOfNumberFromVector(sgroupsInMolfileOrder, index);
			if (sgroup != null)
			{
				string superatomClass = sgroup.SuperatomClass;
				sgroup.SuperatomClass = superatomClass + reader.GetCurLineSubString(10).Trim();
			}
		}

		/// <summary>
		/// Reads PXA lines: the 1-based atom at column 6, coordinates at 10, 20 and 30 (x and y
		/// scaled and y inverted, z stored as read), atom name at 41 and an optional abbreviation
		/// at 45.
		/// </summary>
		internal virtual void ParsePhantomExtraLine(Molecule mol, ArrayList sgroupsInMolfileOrder, ArrayList atomsInMolfileOrder, MolGenericArrayReader reader, PointF offset)
		{
			int _alsoAtomIndex = reader.ParseInteger(6, 4) - 1;
			Point3d pXyz = new Point3d();
			pXyz.x = reader.Parse10dot4Double(10) / SkcWriter.ANGSTROMS_PER_OBJECT_UNIT;
			pXyz.y = -reader.Parse10dot4Double(20) / SkcWriter.ANGSTROMS_PER_OBJECT_UNIT;
			pXyz.z = (reader.Parse10dot4Double(30));

			string _atomName = reader.GetCurLineSubString(41, 4).Trim();
			string _abbrevSymbol = reader.GetCurLineSubString(45, 4).Trim();

			Atom alsoAtom = (Atom) atomsInMolfileOrder[_alsoAtomIndex];
			if (alsoAtom != null)
			{
				// The phantom atom is added only to m. When an abbreviation is given, it also
				// becomes the only atom of a new SUP sgroup of class LGRP.
				Atom pAtom = new Atom();
				mol.AddChild(pAtom);

				pAtom.Name = _atomName;
				pAtom.Xyz = pXyz;

				if (_abbrevSymbol != null && _abbrevSymbol.Length > 0)
				{
					Sgroup abbrevSup = new Sgroup();
					mol.AddChild(abbrevSup);
					abbrevSup.Text = _abbrevSymbol;
					abbrevSup.Type = "SUP";
					abbrevSup.SuperatomClass = "LGRP";
					abbrevSup.AddChild(pAtom);
				}

				if (pxaTable == null)
				{
					pxaTable = new Hashtable();
				}
				// can only have no or one phantom atoms attached
				if ( ! pxaTable.ContainsKey(alsoAtom) )
				{
					pxaTable.Add(alsoAtom, pAtom);
				}
			}
		}

		/// <summary>
		/// Reads SAP entries of 11 columns from column 13: attachment atom, optional second atom (0
		/// for none), and a 3-character field whose last two characters give the leaving-group id
		/// and polarity.
		/// </summary>
		internal virtual void ParseSgroupAttachmentLine(Molecule mol, ArrayList sgroupsInMolfileOrder, ArrayList atomsInMolfileOrder, MolGenericArrayReader reader)
		{
			int sgIndex = reader.ParseInteger(6, 4);
			Sgroup sgroup = GetSgroupOfNumberFromVector(sgroupsInMolfileOrder, sgIndex);
			if (sgroup != null)
			{
				int count = reader.FastMolfile3Int(10);
				int offset = 13;
				int atomIndex;
				int atomIndex2;
				string leavePolarityLetter;
				for (int i = 0; i < count; i++)
				{
					atomIndex = reader.ParseInteger(offset, 4) - 1;
					offset += 4;
					atomIndex2 = reader.ParseInteger(offset, 4) - 1;
					offset += 4;
					leavePolarityLetter = reader.GetCurLineSubString(offset + 1, 2);	// 1 based
					offset += 3;
					Atom attAtom = (Atom) atomsInMolfileOrder[atomIndex];
					Atom secondAtom = null;
					if (atomIndex2 >= 0)
					{
						secondAtom = (Atom) atomsInMolfileOrder[atomIndex2];
					}
					if (attAtom != null)
					{
						AttachmentPointSgroup apSg = new AttachmentPointSgroup();
						sgroup.AddChild(apSg);
						mol.AddChild(apSg);
						apSg.AddChild(attAtom);
						if (secondAtom != null)
						{
							apSg.AddChild(secondAtom);
						}
						// The first letter is the leaving-group id and the second is the polarity,
						// with "x" when there is no second letter. For example, " Al" gives id 'A'
						// and polarity "l".
						if (leavePolarityLetter != null && leavePolarityLetter.Length > 0)
						{
							apSg.LeavingGroupID = leavePolarityLetter[0];
							if (leavePolarityLetter.Length > 1)
							{
								apSg.SetLeavingGroupPolarityString(Convert.ToString(leavePolarityLetter[1]));
							}
							else
							{
								apSg.SetLeavingGroupPolarityString("x");
							}
						}
					}
				}
			}
		}

		/// <summary>
		/// Reads AAL lines with exactly two pairs: the atom at column 7, then pairs of atom and
		/// order at columns 14 and 18 and at 22 and 26. The swap makes the first index belong to
		/// the lower order.
		/// </summary>
		internal virtual void ParseRgroupAttachmentList(Molecule mol, ArrayList atomsInMolfileOrder, MolGenericArrayReader reader)
		{
			int bondcount;
			bool changed;
			bondcount = reader.FastMolfile3Int(10);
			int atomIndex = reader.FastMolfile3Int(7) - 1;
			Atom atm = (Atom) atomsInMolfileOrder[atomIndex];
			if (atm != null && bondcount == 2)
			{
				int bondAtom1Index = reader.FastMolfile3Int(14)-1;
				int bondAtom1Order = reader.FastMolfile3Int(18);
				int bondAtom2Index = reader.FastMolfile3Int(22)-1;
				int bondATom2Order = reader.FastMolfile3Int(26);
				if (bondAtom1Order > bondATom2Order)
				{
					int tmp = bondAtom1Index;
					bondAtom1Index = bondAtom2Index;
					bondAtom2Index = tmp;
				}
				// look for an bond and put in the special bond stuff

				if (bondAtom1Index > bondAtom2Index && atm.BondCount > 1)
				{
					changed = false;
					for (int i = 0; i < atm.BondCount; i++)
					{
						Bond bond = atm.GetBond(i);
						Atom theAtom = bond.GetOtherAtom(atm);
						if (atomsInMolfileOrder.IndexOf(theAtom) == bondAtom2Index)
						{
							changed = true;
						}
						else
						{
							changed = false;
						}
						// only the bond to the second attachment atom is flagged
						bond.Rgroup_Second_Attach_Flag = changed;
					}
				}
			}
		}



		/// <summary>
		/// Reads LOG lines: Rgroup number at column 10, if-then Rgroup at 14, rest-H at 18 and
		/// occurrence text from 22. The item is added to the shared logic node and to m.
		/// </summary>
		internal virtual void ParseRgroupLogic(Molecule mol, Node rlogicInfo, MolGenericArrayReader reader)
		{
			int rgroupNumber = reader.FastMolfile3Int(10);
			RgroupLogicItem rgroupLogicObject = new RgroupLogicItem(RgroupLogicItem.OTYPE);
			rgroupLogicObject.RgroupNumber = rgroupNumber;
			int rgroupNumberIfThen = reader.ParseInteger(14, 4);
			int restH = reader.ParseInteger(18, 4);
			string occurrence = reader.GetCurLineSubString(22).Trim();
			if (occurrence.Length > 0)
			{
				rgroupLogicObject.Occurence = occurrence;
			}
        
			string ftemp = occurrence;
			if (ftemp.Length > 0)
			{
				// Frequency comes from the occurrence text: ">0" gives "*", "<3" gives "2", ">2"
				// gives "3", and anything else gives its first character, so "1-3" gives "1". A
				// non-numeric value after "<" or ">" makes int.Parse throw.
				if (ftemp.Equals(">0"))
				{
					rgroupLogicObject.Frequency = "*";
				}
				else if (ftemp.Substring(0, 1).Equals("<"))
				{
					string ts = Convert.ToString(int.Parse(ftemp.Substring(1)) - 1);
					rgroupLogicObject.Frequency = ts;
				}
				else if (ftemp.Substring(0, 1).Equals(">"))
				{
					string ts = Convert.ToString(int.Parse(ftemp.Substring(1)) + 1);
					rgroupLogicObject.Frequency = ts;
				}
				else
					rgroupLogicObject.Frequency = ftemp.Substring(0, 1);
			}

			rgroupLogicObject.IfThenRgroupNumber = rgroupNumberIfThen;
			rgroupLogicObject.RestH = restH;

			rlogicInfo.AddChild(rgroupLogicObject);
			mol.AddChild(rgroupLogicObject);
		}

		/// <summary>
		/// Bonds each real atom to its phantom from pxaTable and adds the new bond to every group
		/// that should hold it. ReadMolfile calls this after all tables are read, so Sgroups and
		/// fragments from every table are present.
		/// </summary>
		internal void ConvertPXA(Molecule mol)
		{
			// run through all the PXA atoms and bond them to their atoms
			if (pxaTable != null)
			{
				System.Collections.IDictionaryEnumerator enu = pxaTable.GetEnumerator();
				while (enu.MoveNext())
				{
					Atom atom = (Atom) enu.Key;
					Atom pxaAtom = (Atom) enu.Value;
					// Create a new bond for the PXA atom and move the attachment
					// there since we don't trust the PXA atom to avoid confusing
					// the rest of the engine.
					Bond sideChainBond = new Bond(Bond.BondTypeEnum.SINGLE, Bond.StereoBondTypeEnum.Empty);
					sideChainBond.AddChild(pxaAtom);
					sideChainBond.AddChild(atom);
					mol.AddChild(sideChainBond);
					// was a phantom atom in an SUP? move the bond in there too.
					Sgroup parSG = pxaAtom.GetAbbrevSgroupParent();
					if (parSG != null)
					{
						parSG.AddChild(sideChainBond);
					}
					ArrayList superSgroups = atom.GetAbbrevSgroupParents();
					if (superSgroups != null)
					{
						foreach (Sgroup superSgroup in superSgroups)
						{
							superSgroup.AddChild(sideChainBond);
							ArrayList aps = superSgroup.GetChildrenOfType(AttachmentPointSgroup.OTYPE);
							if (aps != null)
							{
								foreach (AttachmentPointSgroup ap in aps)
								{
									// An attachment point on the real atom keeps only its first
									// atom and gains the phantom as second atom, so it never holds
									// three atoms.
									if (ap != null && ap.AttachmentAtom == atom)
									{
										// keep it from becoming two way
										if (ap.AtomCount > 1)
										{
											ap.RemoveChild(ap.Atoms[1] as Atom);
										}
										ap.AddChild(pxaAtom);
									}
								}
							}
						}
					}
					ArrayList parentSgroups = atom.GetParentsOfType(Sgroup.OTYPE);
					if (parentSgroups != null)
					{
						foreach (Sgroup parentSgroup in parentSgroups)
						{
							// Other parent Sgroups of the real atom also get the bond, except SUP
							// and DAT ones. The bond also joins the atom's fragment.
							if (parentSgroup.Type != "SUP" && parentSgroup.Type != "DAT")
							{
								parentSgroup.AddChild(sideChainBond);
							}
						}
					}
					Fragment frag = atom.GetParent(Fragment.OTYPE) as Fragment;
					if (frag != null)
					{
						frag.AddChild(sideChainBond);
					}
				}
			}
		}

		/// <summary>
		/// Turns an atom alias into a SUP sgroup labelled with the alias text that holds the atom,
		/// renamed to carbon, and all its bonds. The sgroup is added to the Sgroup list so it is
		/// copied into the fragment with the others.
		/// </summary>
		internal void CreateAbbreviationForAtomAlias(Atom atom, string aliasText, Molecule mol, ArrayList sgroupsInMolfileOrder)
		{
			Sgroup sg = new Sgroup();
			sg.Type = "SUP";
			sg.Text = aliasText;
			atom.Name = "C";
			atom.RemoveProperty(Atom.ALIAS);
			mol.AddChild(sg);
			sg.AddChild(atom);
			if (atom.BondCount > 0)
			{
				foreach (Bond bond in atom.Bonds)
				{
					sg.AddChild(bond);
				}
			}
			sgroupsInMolfileOrder.Add(sg);
		}
	}
}
