/*
 * Turns the in-memory drawing tree of Molecule, Fragment, Atom, Bond and Rgroup nodes into Rosdal
 * text, and wraps that text in a tagged BSD record for single structures and for reactions.
 * MakeRosdalString and MakeBSDString first make an XML round-trip copy whenever link nodes or ring
 * bonds must be rewritten, so the caller's molecule keeps its state. MakeRosdalStringImpl then
 * gathers the components, and for each fragment CtMakeFragment writes numbered atoms and then
 * bonds, calling CtMakeAtomData and CtMakeBondData for the bracketed property text. Atom numbers
 * live in hashtables keyed by Atom, so bond and reaction annotations must use the same numbering
 * as the atom list.
 */
using System;
using System.Collections;
using System.Text;
using CALSARIX.Draw.Nodes;
using CALSARIX.Draw.Utils;

namespace CALSARIX.Draw.Chemistry.IO
{
	/// <summary> <P>This object converts a Molecule to Rosdal format as specified in the
	///           chemical drawing standards document released by Chemical Abstracts
	///           Service. </P>
	/// </summary>
	[System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
	public class RosdalWriter
	{
		public const int CT_STYLE_REA = 1;
		/// <summary>
		/// Bit tested in the option argument of CtMakeAtomData: when it is set, hydrogens are
		/// expressed through a computed "V" valence term, and when clear through a plain "H" count.
		/// </summary>
		public const int CT_STYLE_EXC = 2;
		private const int CT_REG_BRN = 0;
		private const int CT_REG_CRN = 1;
		private const int CT_REG_GRN = 2;
		private const int LEN = 512;
		/// <summary>
		/// Bounds R-group numbers throughout: AddChildRgroupsToVector and AddRgroupNumsToArray
		/// accept 0 to NL in an NL+1 slot table, while CreateRgroupAtom only records labels 1 to
		/// NL-1.
		/// </summary>
		private const int NL = 100; // max 99 atom list names

		/// <summary>
		/// Keys written in front of a quoted value by CtCat; the trailing quote is part of the key,
		/// so CT_TEXTDLM supplies the closing quote.
		/// </summary>
		private const System.String CT_COKEY = "CO\"";
		private const System.String CT_LFKEY = "LF\"";
		private const System.String CT_TYKEY = "TY\"";
		private const System.String CT_MOKEY = "MO\"";
		private const System.String CT_PTKEY = "P"; // internal use only
		private const System.String CT_CFKEY = "CF\"";
		private const System.String CT_PCKEY = "PC\"";
		private const System.String CT_BRNKEY = "BRN\"";
		private const System.String CT_CRNKEY = "CRN\"";
		private const System.String CT_GRNKEY = "GRN\"";
		private const System.String CT_COEF = "$";
		private const System.String CT_FORMKEY = "SF\"";
		private const System.String CT_FCKEY = "FC";
		private const System.String CT_FRKEY = "FR";
		private const System.String CT_DOT = "DOT";
		private const System.String CT_HILITE = "A4";
		private const System.String CT_TEXTDLM = "\"";
		private const System.String CT_SBRACE = "{";
		private const System.String CT_EBRACE = "}";
		private const System.String CT_SBRACE_C = "{";
		private const System.String CT_SEMICOLON = ";";
		private const System.String CT_SPAREN_C = "(";
		private const System.String CT_SPAREN = "(";
		private const System.String CT_EPAREN = ")";
		private const System.String CT_STOP = ".";
		private const System.String CT_COMMA = ",";
		private const System.String CT_PLUS = "+";
		private const System.String CT_MINUS = "-";
		private const System.String CT_EMULTI = "}.";
		private const char CT_QUOTE = '\"';
		private const System.String CT_DQUOTE = "\"\"";
		private const int CT_SCALE_COORD = 3500; // scale size to cute nums
		private const char CT_BOND_SINGLE = '-';
		private const char CT_BOND_DOUBLE = '=';
		private const char CT_BOND_TRIPLE = '#';
		private const char CT_BOND_ANY = '?';

		/// <summary>makeRosdalString - see chemical drawing standards to understand. </summary>
		/// <param name="ct">a Molecule.
		/// </param>
		public static System.Text.StringBuilder MakeRosdalString(Molecule ct)
		{
			// The argument may be replaced by copies below, so ct always names the molecule that
			// is finally written.
			System.Text.StringBuilder tbuf;

			// convert link nodes to 'R' on a copy, so the caller's molecule is not changed
			if (ct.GetChildrenOfType(Sgroup.OTYPE) != null)
			{
				// The XML write and read produces an independent copy, so the link-node rewrite
				// that follows destroys atoms and sgroups only in the copy.
				ct = MoleculeIO.ReadXML(MoleculeIO.GenerateXML(ct));
			}
			// Each LINKNODE sgroup with two outside atoms becomes an R atom plus an Rgroup with
			// one member per repeat count, which is what the Rosdal writer can express.
			ct = ConvertLinkNodesToRGroups(ct);

			// Ring bonds are rewritten by ConvertRingBond with PiBondWriting set to 1; if that
			// conversion reports failure the method returns an empty builder instead of partial
			// text.
			System.Collections.ArrayList ringBonds = Molecule.FindRingBonds(ct);
			if (ringBonds != null && 0 < ringBonds.Count)
			{
				// The copy is taken after ConvertLinkNodesToRGroups, which works on its own copy
				// when link nodes are present.
				ct = MoleculeIO.ReadXML(MoleculeIO.GenerateXML(ct));
				MoleculePrefs moleculePrefs = new MoleculePrefs();
				moleculePrefs.PiBondWriting = 1;
				if (ct.ConvertRingBond(moleculePrefs) == false)
				{
					return new System.Text.StringBuilder((System.String.Empty));
				}
			}
			// The work molecule is now free of link nodes and ring bonds, so the implementation
			// only has to serialise plain fragments and Rgroups.
			tbuf = MakeRosdalStringImpl(ct);
			return tbuf;
		}

		/// <summary>
		/// Builds the Rosdal text for one molecule. The first entry of the structures list is a
		/// temporary node holding the top-level fragments; fragments that own sub-fragments and
		/// then Rgroups follow. Components are separated by ";", each Rgroup is written as
		/// "G&lt;n&gt;=(...)", and the text ends with ".". For a single component whose one
		/// fragment is C-O with no extra properties the result is "2O,1-2.".
		/// </summary>
		private static System.Text.StringBuilder MakeRosdalStringImpl(Molecule ct)
		{
			// Bit 1 of option makes CtMakeAtomData write X, Y and Z coordinates; bit 2
			// (CT_STYLE_EXC) is clear, so hydrogen counts are written as H terms.
			int option = 1;
			int j, k;
			int startep = 0;
			int endep = 0;

			System.Collections.ArrayList structures;
			System.Collections.ArrayList tVector;

			bool needanothercomp;
			int totalatoms = 1;
			int partidx;

			// Collects the "A<n>=(...)" atom-list definitions made by AddAtomListToVector; its
			// count also supplies the next list number, so it is shared by every fragment of every
			// component.
			System.Collections.ArrayList altCBVector = System.Collections.ArrayList.Synchronized(new System.Collections.ArrayList(10));
			int writtenCB = 0;
			System.Text.StringBuilder cprops = new System.Text.StringBuilder();
			System.Text.StringBuilder tstr = new System.Text.StringBuilder();

			System.Collections.ArrayList altktVector = System.Collections.ArrayList.Synchronized(new System.Collections.ArrayList(10));

			CALSARIX.Draw.Nodes.Node altkt;

			// Temporary container for the top-level fragments; it is destroyed once the text is
			// built.
			altkt = new CALSARIX.Draw.Nodes.Node();
			altktVector.Add(altkt);

			// if there are Fragments that are not children of Rgroups
			// then add them to the altktVector
			System.Collections.ArrayList tmVector = ct.GetChildrenOfType(Fragment.OTYPE);

			if (tmVector != null)
			{
				for (int i = 0; i < tmVector.Count; i++)
				{
					Fragment tmobj = (Fragment) tmVector[i];

					// Only fragments that hold atoms and are not nested in an Rgroup or in another
					// fragment go into the first component, so Rgroup members and nested parts are
					// not written twice.
					if (tmobj.GetChild(Atom.OTYPE) != null)
					{
						if (tmobj.GetParent(Rgroup.OTYPE) == null)
						{
							if (tmobj.GetParent(Fragment.OTYPE) == null)
							{
								altkt.AddChild(tmobj);
							}
						}
					}
				}
			}
			else
			{
				// Without Fragment children the molecule itself becomes the first component, so
				// its own atoms and bonds are written.
				altkt.AddChild(ct);
			}

			// add all the frag gps to the vector
			if (tmVector != null)
			{
				for (int i = 0; i < tmVector.Count; i++)
				{
					Fragment tmobj = (Fragment) tmVector[i];
					// A fragment that owns sub-fragments becomes its own component, and its
					// children are written as that component's fragments.
					if (tmobj.GetChild(Fragment.OTYPE) != null)
					{
						altktVector.Add(tmobj);
					}
				}
			}

			tVector = ct.GetChildrenOfType(Rgroup.OTYPE);

			if (tVector != null)
			{
				for (int i = 0; i < tVector.Count; i++)
				{
					altktVector.Add((Rgroup) tVector[i]);
				}
			}
			else
			{
				// When ct has no Rgroup children but sits under a parent Molecule, only the
				// parent's Rgroups that ct's atoms refer to by label, directly or through other
				// Rgroups, are added.
				Molecule tmol = (Molecule) ct.GetParent(Molecule.OTYPE);
				if (tmol != null)
				{
					AddChildRgroupsToVector((Fragment) ct, tmol, altktVector);
				}
			}

			if (altktVector != null)
			{
				structures = altktVector;
			}
			else
			{
				structures = null;
			}

			totalatoms = 0;

			if (structures != null)
			{
				// totalatoms counts components, not atoms; a value above 1 switches on the brace
				// wrapping and forces needanothercomp.
				totalatoms = structures.Count;
			}

			if (cprops.Length > 0 && totalatoms > 1)
			{
				cprops.Insert(0, CT_SBRACE);
				cprops.Append(CT_EBRACE);
			}

			needanothercomp = cprops.Length == 0;

			if (totalatoms > 1)
			{
				endep = cprops.Length;
			}

			partidx = 0;

			for (j = 0; j < totalatoms; j++)
			{
				int rgno;

				if (j > 0)
				{
					// Components after the first are separated by ";".
					cprops.Append(CT_SEMICOLON);
				}

				Node ncComp = (Node) structures[j];

				// tstr is cleared and refilled with the component's text fields, which CtCat then
				// appends to cprops.
				CtMakeCompData(ct, ncComp, j, tstr);

				if (totalatoms > 1)
				{
					needanothercomp = true;
				}

				// The StringBuilder overload of CtCat returns true when tstr is empty, so an empty
				// component text also clears needanothercomp.
				if (CtCat(cprops, tstr, (totalatoms > 1 ? CT_SBRACE : System.String.Empty), (totalatoms > 1 ? CT_EBRACE : System.String.Empty)))
				{
					needanothercomp = false;
				}

				if (!needanothercomp && totalatoms == 1 && cprops.Length > 0)
				{
					cprops.Insert(0, CT_SBRACE);
					cprops.Append(CT_EBRACE);
				}

				if (ncComp.TypeName == Rgroup.OTYPE)
				{
					// Rgroup components start "G<n>=", where n is the group number, and the
					// fragments inside are numbered from 1 again because partidx is reset.
					rgno = ncComp.GetIntegerProperty(Molecule.RGROUP_NUM);
					cprops.Append("G" + rgno + "=");

					partidx = 0;

					RgroupLogicItem rgroupLogicItem = (RgroupLogicItem) ncComp.GetChild(RgroupLogicItem.OTYPE);

					//If a frequency is specified, add it.
					if (rgroupLogicItem != null)
					{
						System.String tstring = rgroupLogicItem.GetStringProperty(RgroupLogicItem.FREQUENCY);

						// A frequency is written as "<freq>*" ahead of the member list; a
						// frequency that already contains '*' is left out completely.
						if (tstring != null && tstring.Length > 0 && tstring.IndexOf('*') < 0)
						{
							cprops.Append(tstring + '*');
						}
					}

					cprops.Append(CT_SPAREN);
				}

				tVector = ncComp.GetChildrenOfType(Fragment.OTYPE);
				int tmno = 0;

				if (tVector != null)
				{
					tmno = tVector.Count;
				}

				// Each fragment continues the atom numbering of the one before: CtMakeFragment
				// returns partidx plus its atom count, which becomes the next offset.
				for (k = 0; k < tmno; k++)
				{
					Fragment mft = (Fragment) tVector[k];

					startep = cprops.Length;

					// add a semicolon here
					if (k > 0)
					{
						// Fragments within a component are separated by ";", inserted at the
						// current end before the fragment's text is appended.
						cprops.Insert(startep, CT_SEMICOLON);
					}

					partidx = CtMakeFragment(ct, ncComp, j, mft, k, partidx, altCBVector, cprops, option);
				}

				if (ncComp.TypeName == Rgroup.OTYPE)
				{
					cprops.Append(CT_EPAREN);
				}

				// altCBVector is shared across components and never cleared, so only the entries
				// added for this component are appended after it.
				if (altCBVector != null)
				{
					// writtenCB marks how many atom-list definitions were already emitted, so with
					// two lists from the first component and one from the second, the second
					// component appends only entry index 2.
					for (int ii = altCBVector.Count, jj = writtenCB; jj < ii; jj++)
					{
						cprops.Append(CT_SEMICOLON + ((System.String) altCBVector[jj]));
					}
					writtenCB = altCBVector.Count;
				}
			} // for structures

			cprops.Append(CT_STOP);
			// The outer brace wrap is applied only if endep held a nonzero length and text was
			// added after that position.
			if (endep != 0 && cprops.Length > endep)
			{
				cprops.Insert(endep, CT_SBRACE);
				cprops.Append(CT_EMULTI);
			}

			altkt.Destroy();
			return cprops;
		}

		/// <summary>This is used in the file-write scenario when Rgroups are converted
		/// to LinkNodes. </summary>
		/// <param name="mtf">a Fragment with Rgroup as ancestor.
		/// </param>
		/// <param name="mtm">a Molecule with Rgroup as child.
		/// </param>
		/// <param name="components">the list of Fragments being added to molecule level fragment list.
		/// </param>
		private static void AddChildRgroupsToVector(Fragment mtf, Molecule mtm, System.Collections.ArrayList components)
		{
			// Adds to components the Rgroups of mtm that mtf refers to, directly or through nested
			// Rgroups, keeping mtm's child order.
			System.Collections.ArrayList children;
			// Indexed by R-group number, so the array holds NL+1 slots to allow numbers 0 to NL.
			bool[] rgNums = new bool[NL + 1];
			int i, rgNum;
			Rgroup rg;

			children = mtm.GetChildrenOfType(Rgroup.OTYPE);
			if (children != null)
			{
				// see if label beziers exist in ancestor rgroup nodes to find which rgroups to write
				AddRgroupNumsToArray(mtf, children, rgNums);

				for (i = 0; i < children.Count; i++)
				{
					rg = (Rgroup) children[i];
					rgNum = rg.Number;

					// Numbers outside 0 to NL only get a console message and the group is skipped.
					if (rgNum > NL || rgNum < 0)
					{
						System.Console.Out.WriteLine("ERROR:  Rgroup number out of range.");
					}
					else if (rgNums[rgNum])
					{
						components.Add(rg);
					}
				}
			}
		}

		/// <summary>This looks for Rgroup references in the label locations of the Atoms
		/// of the Fragment.  NOTE: Need to include the atoms of the
		/// rgroups recursively, as the caller doesn't check all successors.
		/// </summary>
		/// <param name="mtf">Fragment.
		/// </param>
		/// <param name="rgroups">a Vector of Rgroup.
		/// </param>
		/// <param name="rgNums">a boolean array.
		/// </param>
		private static void AddRgroupNumsToArray(Fragment mtf, System.Collections.ArrayList rgroups, bool[] rgNums)
		{
			// Walks mtf's atoms and marks, in rgNums, each R-group number listed in an atom's
			// RGROUP_LABELLOCATION; for a newly marked number it recurses into that Rgroup's
			// fragments, so a fragment of R1 that names R2 marks R2 too. Numbers already marked
			// are skipped, which also stops the recursion on cyclic references.
			System.Collections.ArrayList atoms;
			System.Collections.ArrayList labelbezs;
			int i, j, rgno;
			Rgroup rg;
			Fragment del;

			atoms = mtf.GetChildrenOfType(Atom.OTYPE);
			if (atoms != null)
			{
				for (i = 0; i < atoms.Count; i++)
				{
					labelbezs = ((Atom) atoms[i]).GetArrayListProperty(Atom.RGROUP_LABELLOCATION);
					if (labelbezs != null)
					{
						for (j = 0; j < labelbezs.Count; j++)
						{
							// Each entry of the label list is an R-group number, read as an int.
							rgno = CALSARIX.Draw.Utils.VectorUtil.GetIntFromArrayList(labelbezs, j);
							if (rgno > NL || rgno < 0)
							{
								System.Console.Out.WriteLine("ERROR:  Rgroup number out of range.");
							}
							else if (!rgNums[rgno])
							{
								rgNums[rgno] = true;

								for (int ii = 0; ii < rgroups.Count; ii++)
								{
									rg = (Rgroup) rgroups[ii];
									
									if (rg.Number == rgno)
									{
										System.Collections.ArrayList childFrags = rg.GetChildrenOfType(Fragment.OTYPE);

										// An Rgroup without fragments adds nothing more, and the
										// search over rgroups stops at the first group with a
										// matching number.
										if (childFrags == null)
										{
											break;
										}

										for (int kk = childFrags.Count - 1; kk >= 0; kk--)
										{
											del = (Fragment) childFrags[kk];
											AddRgroupNumsToArray(del, rgroups, rgNums);
										}

										break;
									}
								}
							}
						}
					}
				}
			}
		}

		/// <summary>makeBSDString - see chemical drawing standards to understand. </summary>
		/// <param name="ct">a Molecule.
		/// </param>
		/// <param name="options">- Search Options for RSearch.
		/// </param>
		/// <param name="ignoreAAmap">true to ignore atom-atom mapping numbers in this
		/// reaction (used for registration queries for example).
		/// </param>
		public static System.Text.StringBuilder MakeBSDString(Molecule ct, System.String options, bool ignoreAAmap)
		{
			// Uses the default of running the reaction clean-up (RearrangeReaction) on reactions.
			return MakeBSDString(ct, options, ignoreAAmap, true);
		}

		/// <summary>Converts a Molecule to a BSD String. </summary>
		/// <param name="ct">Molecule.
		/// </param>
		/// <param name="options">ReactionSearchOptions Options.
		/// </param>
		/// <param name="ignoreAAmap">boolean for mappings.
		/// </param>
		/// <param name="doCleanUp">boolean for reaction clean up.
		/// </param>
		/// <returns> The BSD String. </returns>
		public static System.Text.StringBuilder MakeBSDString(Molecule ct, System.String options, bool ignoreAAmap, bool doCleanUp)
		{
			// Output is a set of nested tags, each opened as "<NAME@" and closed as ">NAME@", with
			// fields written as "KEY=value@".
			System.Text.StringBuilder buf = new System.Text.StringBuilder();
			// Shared by every structure of a reaction; ResetAtomNumberHashtable clears it and
			// refills it with 1-based positions before each fragment is written.
			System.Collections.Hashtable atomNumbers = System.Collections.Hashtable.Synchronized(new System.Collections.Hashtable());

			buf.Append("<BSD@");

			ReactionArrow arrow = (ReactionArrow) ct.GetChild(ReactionArrow.OTYPE);
			if (arrow != null)
			{
				// Reactions are copied before any change, and the arrow is fetched again from the
				// copy so the direction and fragments read below belong to the molecule being
				// rewritten.
				ct = MoleculeIO.ReadXML(MoleculeIO.GenerateXML(ct));
				arrow = (ReactionArrow) ct.GetChild(ReactionArrow.OTYPE);
				ct = ConvertLinkNodesToRGroups(ct);

				// convert ring bonds if any exist
				System.Collections.ArrayList ringBonds = Molecule.FindRingBonds(ct);
				if (ringBonds != null && 0 < ringBonds.Count)
				{
					arrow = (ReactionArrow) ct.GetChild(ReactionArrow.OTYPE);
					MoleculePrefs moleculePrefs = new MoleculePrefs();
					moleculePrefs.PiBondWriting = 1;
					if (ct.ConvertRingBond(moleculePrefs) == false)
					{
						return new System.Text.StringBuilder((System.String.Empty));
					}
				}

				buf.Append("<RXN@");
				buf.Append("DIRECTION=");

				// AtFirst is written as FORWARD and AtSecond as REVERSE; any other direction is
				// written as BOTH.
				switch (arrow.ArrowDir)
				{
					case ArrowDirType.AtFirst:
						buf.Append("FORWARD@");
						break;

					case ArrowDirType.AtSecond:
						buf.Append("REVERSE@");
						break;

					default:
						buf.Append("BOTH@");
						break;
				}

				// A null options string leaves out the OPTIONS field completely; an empty string
				// still writes "OPTIONS=@".
				if (options != null)
				{
					buf.Append("OPTIONS=");
					buf.Append(options);
					buf.Append("@");
				}

				if (ignoreAAmap)
				{
					buf.Append("RXNFLAGS=NO_MAPPINGS@");
				}

				if (doCleanUp)
				{
					// Runs on the copy, before the arrow's fragments are read, so the fragment
					// order and roles below reflect the rearranged reaction.
					arrow.RearrangeReaction(ct);
				}

				System.Collections.ArrayList fragments = arrow.GetChildrenOfType(Fragment.OTYPE);
				for (int i = 0, n = fragments.Count; i < n; ++i)
				{
					Fragment fragment = (Fragment) fragments[i];
					String role = "PRODUCT";

					// Fragments marked with the reactants property are written with role EDUCT;
					// every other fragment under the arrow is a PRODUCT.
					if (fragment.HasProperty(ReactionArrow.ARROWPROP_REACTANTS))
					{
						role = "EDUCT";
					}

					System.Collections.ArrayList children = fragment.GetChildrenOfType(Fragment.OTYPE);
					if (children != null)
					{
						for (int j = 0, m = children.Count; j < m; ++j)
						{
							Fragment mtf = (Fragment) children[j];

							// Numbers this fragment's atoms from 1 by position, so the ASI, ASR
							// and BCH fields refer to atoms of this structure only.
							ResetAtomNumberHashtable(mtf, atomNumbers);

							buf.Append("<STR@");
							buf.Append("ROLE=" + role + "@");
							buf.Append("ROSDAL=");
							// Calls the implementation directly because link nodes and ring bonds
							// were already converted on the whole reaction copy above.
							buf.Append(MakeRosdalStringImpl(mtf));
							buf.Append(MakeRxnSpecificAtomProperties(mtf, atomNumbers));
							buf.Append(MakeBondChangeSymbols(mtf, atomNumbers));
							buf.Append("@");
							buf.Append(">STR@");
						}
					}
				}

				// Adds "MAPPING=...@" only when some atom carries a positive mapping number;
				// otherwise an empty string is appended.
				buf.Append(GetAtomAtomMappingText(ct));

				buf.Append(">RXN@");
			}
			else
			{
				buf.Append("<STR@");
				// Non-reaction input is written as one STR record: "ROSDAL=()" followed by the
				// text of MakeRosdalString, which makes its own copies when it needs to.
				buf.Append("ROSDAL=()");
				buf.Append(MakeRosdalString(ct));
				buf.Append("@");
				buf.Append(">STR@");
			}

			buf.Append(">BSD@");

			return buf;
		}

		/// <summary>
		/// Pairs reactant and product atoms that share an atom-atom mapping number. Each side is
		/// written as "&lt;atom&gt;(&lt;structure&gt;)", the atom being its 1-based position in its
		/// fragment and the structure being counted over reactants first. With two reactant
		/// structures, atom 2 of reactant 1 mapped to atom 1 of the first product gives
		/// "2(1)-1(3)"; the whole field reads "MAPPING=2(1)-1(3).@".
		/// </summary>
		public static String GetAtomAtomMappingText(Molecule mtm)
		{
			System.Collections.Hashtable fragTable = null;
			System.Collections.Hashtable atomTable = null;

			int reactantCount = 0;

			ReactionArrow root = (ReactionArrow) mtm.GetChild(ReactionArrow.OTYPE);
			if (root != null)
			{
				System.Collections.ArrayList fragments = root.GetChildrenOfType(Fragment.OTYPE);

				bool getReactants = true;

				// First pass reads reactant fragments only; as soon as one is handled, i is set to
				// -1 so the loop restarts and from then on reads product fragments only.
				for (int i = 0, n = fragments.Count; i < n; ++i)
				{
					Fragment fragment = (Fragment) fragments[i];
					bool isProduct = fragment.HasProperty(ReactionArrow.ARROWPROP_REACTANTS) ? false : true;

					if ((getReactants && !isProduct) || (!getReactants && isProduct))
					{
						System.Collections.ArrayList children = fragment.GetChildrenOfType(Fragment.OTYPE);
						if (children != null)
						{
							int k = children.Count;

							if (!isProduct)
							{
								// Records how many structures the reactant fragment holds, so
								// product structure numbers continue after them.
								reactantCount = k;
							}

							for (int j = 0, m = k; j < m; ++j)
							{
								System.Collections.ArrayList atoms = ((Fragment) children[j]).GetChildrenOfType(Atom.OTYPE);
								if (atoms != null)
								{
									for (int atomIndex = 0; atomIndex < atoms.Count; ++atomIndex)
									{
										int mapping = ((Atom) atoms[atomIndex]).AtomAtomMappingNumber;

										// Atoms with a mapping number of zero or below are not
										// mapped; an atom that repeats a mapping number on the
										// same side replaces the earlier entry.
										if (mapping > 0)
										{
											int fragNum = (isProduct) ? (reactantCount + j + 1) : (j + 1);
											int atomNum = atomIndex + 1;

											System.String str = "" + atomNum + "(" + fragNum + ")";

											if (fragTable == null)
											{
												fragTable = System.Collections.Hashtable.Synchronized(new System.Collections.Hashtable(100));
												atomTable = System.Collections.Hashtable.Synchronized(new System.Collections.Hashtable(100));
											}

											if (isProduct)
											{
												fragTable[mapping] = str;
											}
											else
											{
												atomTable[mapping] = str;
											}
										}
									}
								}
							}
						}

						// Only the first reactant fragment met is read, since getReactants is
						// false from then on.
						if (!isProduct)
						{
							getReactants = false;
							i = -1; // start loop over again to get products
						}
					}
				}
			}

			if (fragTable != null)
			{
				System.Text.StringBuilder buf = new System.Text.StringBuilder();
				buf.Append("MAPPING=");
				int key = 0;
				bool first = true;

				// Keys are taken from the product table and kept only when the reactant table has
				// the same number, so one-sided mappings are dropped; pairs follow the hashtable's
				// enumeration order, not the numeric order.
				System.Collections.IEnumerator e = fragTable.Keys.GetEnumerator();
				while (e.MoveNext())
				{
					key = (int) e.Current;
					if (atomTable.ContainsKey(key))
					{
						if (!first)
						{
							buf.Append(",");
						}

						buf.Append((String) atomTable[key]);
						buf.Append("-");
						buf.Append((String) fragTable[key]);
						first = false;
					}
				}

				buf.Append(".@");

				return buf.ToString();
			}
			else
			{
				return String.Empty;
			}
		}

		/// <summary>
		/// Clears atomNum and maps each atom of mtf to its 1-based position, so atom 3 in the child
		/// list gets 3. Callers that read the table must see every atom here, because a missing key
		/// makes their (int) cast fail.
		/// </summary>
		public static void ResetAtomNumberHashtable(Fragment mtf, Hashtable atomNum)
		{
			atomNum.Clear();

			ArrayList atoms = mtf.GetChildrenOfType(Atom.OTYPE);
			if (atoms != null)
			{
				for (int i = 0; i < atoms.Count; ++i)
				{
					Atom atom = (Atom) atoms[i];
					if (atom != null)
					{
						atomNum[atom] = i + 1;
					}
				}
			}
		}

		public static String MakeRxnSpecificAtomProperties(Fragment mtf, Hashtable atomNumbers)
		{
			System.Text.StringBuilder buf = new System.Text.StringBuilder();
			System.Text.StringBuilder asi = null;
			System.Text.StringBuilder asr = null;

			ArrayList atoms = mtf.GetChildrenOfType(Atom.OTYPE);
			if (atoms != null)
			{
				for (int i = 0; i < atoms.Count; ++i)
				{
					Atom atom = (Atom) atoms[i];
					// Requires every atom of mtf in atomNumbers, as filled by
					// ResetAtomNumberHashtable; the unboxing cast fails for a missing key.
					int atomNumber = (int) atomNumbers[atom];
					int inversionRetention = atom.InversionRetentionFlag;

					// 1 = inversion, 2 = retention
					if (inversionRetention == 1)
					{
						if (asi == null)
						{
							asi = new System.Text.StringBuilder("@ASI=" + atomNumber);
						}
						else
						{
							asi.Append("," + atomNumber);
						}
					}
					else if (inversionRetention == 2)
					{
						if (asr == null)
						{
							asr = new System.Text.StringBuilder("@ASR=" + atomNumber);
						}
						else
						{
							asr.Append("," + atomNumber);
						}
					}
				}

				if (asi != null)
				{
					buf.Append(asi);
					buf.Append(".");
				}

				if (asr != null)
				{
					buf.Append(asr);
					buf.Append(".");
				}
			}

			return buf.ToString();
		}

		public static String MakeBondChangeSymbols(Fragment mtf, Hashtable atomNumbers)
		{
			System.Text.StringBuilder buf = null;

			ArrayList bonds = mtf.GetChildrenOfType(Bond.OTYPE);
			if (bonds != null)
			{
				System.Text.StringBuilder temp = new System.Text.StringBuilder();
				for (int i = 0; i < bonds.Count; ++i)
				{
					Bond bond = (Bond) bonds[i];
					// temp is reused per bond and cleared first, so symbols of one bond never
					// carry into the next.
					temp.Length = 0;

					int reactingCenterStatus = bond.ReactingCenterStatus;

					// Status bit 2 writes "*", bit 4 writes "!", and bit 8 adds the reaction order
					// symbol; other bits add nothing.
					if ((reactingCenterStatus & 2) != 0)
					{
						temp.Append("*");
					}

					if ((reactingCenterStatus & 4) != 0)
					{
						temp.Append("!");
					}

					if ((reactingCenterStatus & 8) != 0)
					{
						switch (bond.Rxn_Order)
						{
							case 1:
								temp.Append("-");
								break;

							case 2:
								temp.Append("=");
								break;

							case 3:
								temp.Append("#");
								break;

							// Reaction order 23 writes both symbols, "=#"; any order not listed
							// writes "?".
							case 23:
								temp.Append("=#");
								break;

							default:
								temp.Append("?");
								break;
						}
					}

					Bond.BondReactionTopologyEnum topology = bond.Rxn_Topology;
					if (topology == Bond.BondReactionTopologyEnum.RING)
					{
						temp.Append("r");
					}
					else if (topology == Bond.BondReactionTopologyEnum.CHAIN)
					{
						temp.Append("c");
					}

					if (bond.Rxn_Aromatic == 4)
					{
						temp.Append(":");
					}

					// A bond is listed only when at least one symbol was produced; its atom
					// numbers are read only then, so unlisted bonds need no table entries.
					if (temp.Length != 0)
					{
						if (buf == null)
						{
							buf = new System.Text.StringBuilder("@BCH=");
						}
						else
						{
							buf.Append(",");
						}

						int leftAtomNum = (int) atomNumbers[bond.GetAtom(0)];
						int rightAtomNum = (int) atomNumbers[bond.GetAtom(1)];

						buf.Append(leftAtomNum + (temp.ToString()) + rightAtomNum);
					}
				}
			}

			if (buf != null && buf.Length > 0)
			{
				buf.Append(".");
				return buf.ToString();
			}
			else
			{
				return String.Empty;
			}
		}

		/// <summary>
		/// Builds a parenthesised option string from the molecule's search flags: with both
		/// MULTICOMPONENT_COMPOUNDS and RING_CLOSURE false the result is "(/I2/R+)", and with both
		/// true it is "()". A null molecule returns null.
		/// </summary>
		public static System.Text.StringBuilder MakeQueryOptionsString(Molecule mtm)
		{
			if (mtm == null)
			{
				return null;
			}

			System.Text.StringBuilder options = new System.Text.StringBuilder();

			options.Append("(");

			if (mtm.GetBooleanProperty(Molecule.MULTICOMPONENT_COMPOUNDS) == false)
			{
				options.Append("/I2");
			}

			if (mtm.GetBooleanProperty(Molecule.RING_CLOSURE) == false)
			{
				options.Append("/R+");
			}

			if (mtm.GetBooleanProperty(Molecule.ISOTOPES) == false)
			{
				options.Append("");
			}

			if (mtm.GetBooleanProperty(Molecule.CHARGES) == false)
			{
				options.Append("");
			}

			if (mtm.GetBooleanProperty(Molecule.RADICALS) == false)
			{
				options.Append("");
			}

			if (mtm.GetBooleanProperty(Molecule.SUBSTITUTION_ASDRAWN) == false)
			{
				options.Append("");
			}

			if (mtm.GetBooleanProperty(Molecule.TAUTOMERS) == false)
			{
				options.Append("");
			}

			if (mtm.GetBooleanProperty(Molecule.SEPARATE_FRAGMENTS) == false)
			{
				options.Append("");
			}

			if (mtm.GetBooleanProperty(Molecule.STEREO_SEARCH) == false)
			{
				options.Append("");
			}

			options.Append(")");

			return options;
		}


		/// <summary>Ctmakecompdata_method.
		/// </summary>
		/// <param name="ct">ct object.
		/// </param>
		/// <param name="compCT">comp ct node object
		/// </param>
		/// <param name="compno">number.
		/// </param>
		/// <param name="data">data nuffer.
		/// </param>
		private static int CtMakeCompData(Molecule ct, Node compCT, int compno, System.Text.StringBuilder data)
		{
			System.String name = null;

			System.String pname = null;
			System.String label;

			int tint = 0;


			// data is cleared first, so the caller's reused tstr starts empty for each component.
			data.Length = 0;
			label = (tint != 0?CT_DOT:System.String.Empty);

			// Each CtCat call appends only a non-empty value, so fields with no value leave no key
			// or comma behind.
			CtCat(data, name, CT_CFKEY, CT_TEXTDLM);
			CtCat(data, pname, CT_PCKEY, CT_TEXTDLM);

			CtCat(data, label, System.String.Empty, System.String.Empty);

			return 0;
		}
		/// <summary>Let's deal with strings - yippee. </summary>
		/// <param name="buf">buffer.
		/// </param>
		/// <param name="valStrBuf">value.
		/// </param>
		/// <param name="key">key for attribtue.
		/// </param>
		/// <param name="delim">delim to use.
		/// </param>
		private static bool CtCat(System.Text.StringBuilder buf, System.Text.StringBuilder valStrBuf, System.String key, System.String delim)
		{
			//clone the arg before use.
			return valStrBuf == null || valStrBuf.Length <= 0 || CtCat(buf, new System.String(valStrBuf.ToString().ToCharArray()), key, delim);
		}

		/// <summary>Let's deal with strings - yippee. </summary>
		/// <param name="buf">buffer.
		/// </param>
		/// <param name="value">value.
		/// </param>
		/// <param name="key">key for attribtue.
		/// </param>
		/// <param name="delim">delim to use.
		/// </param>
		private static bool CtCat(System.Text.StringBuilder buf, System.String value, System.String key, System.String delim)
		{
			// Appends ",<key><value><delim>", with the comma only when buf already holds text, and
			// returns true; a null or empty value leaves buf unchanged and returns false. For
			// example, value abc with key CF" and a quote delimiter on an empty buffer gives
			// CF"abc".
			if (value == null || value.Length == 0)
				return false;

			if (buf.Length > 0)
			{
				buf.Append(CT_COMMA);
			}

			buf.Append(key);
			buf.Append(value);

			if (delim == CT_TEXTDLM)
			{
				for (int i = buf.Length - 1; i >= 0; i--)
				{
					if (buf[i] == CT_QUOTE)
					{
						buf.Replace(buf.ToString(i, i - i), CT_DQUOTE, i, i - i);
					}
				}
			}

			buf.Append(delim);

			return true;
		}

		/// <summary>Makes the fragment property statement. </summary>
		/// <param name="compCT">Node.
		/// </param>
		/// <param name="fragCT">fragment.
		/// </param>
		/// <param name="fragno">fragment number.
		/// </param>
		/// <param name="atomOffset">atom offset.
		/// </param>
		/// <param name="atomListVector">atom list vector.
		/// </param>
		///<param name="baseText">"The Base".
		/// </param>
		///<param name="option">option.
		/// </param>
		private static int CtMakeFragment(Molecule ct, Node compCT, int compno, Fragment fragCT, int fragno, int atomOffset, System.Collections.ArrayList atomListVector, System.Text.StringBuilder baseText, int option)
		{
			int i, j;

			System.String formula = null;
			System.String assigned_FC = null;
			System.String label = null;
			System.String assignedFC = null;
			System.String assignedFR = null;

			bool verify_dim = false;

			System.Text.StringBuilder holder = new System.Text.StringBuilder();

			// Each field is added only when it has a value; a non-empty result is then wrapped as
			// "(...)" before the atoms.
			CtCat(holder, formula, CT_COEF, CT_COEF);
			CtCat(holder, assigned_FC, CT_FORMKEY, CT_TEXTDLM);
			CtCat(holder, assignedFC, CT_FCKEY, System.String.Empty);
			CtCat(holder, assignedFR, CT_FRKEY, System.String.Empty);
			CtCat(holder, label, System.String.Empty, System.String.Empty);

			if (holder.Length > 0)
			{
				holder.Insert(0, CT_SPAREN);
				holder.Append(CT_EPAREN);
			}

			baseText.Append(holder);

			// Maps each atom of this fragment to its 1-based position without the offset, so bonds
			// can write offset plus index; both atoms of every bond must belong to fragCT or the
			// lookup cast fails.
			System.Collections.Hashtable atomNumbers = System.Collections.Hashtable.Synchronized(new System.Collections.Hashtable());

			//For atoms and bonds
			System.Collections.ArrayList children;
			int nchillen = 0;
			int nbonblen = 0;
			bool needcomma = false;

			children = fragCT.GetChildrenOfType(Atom.OTYPE);

			if (children != null)
			{
				nchillen = children.Count;

				for (i = 0; i < nchillen; i++)
				{
					Atom atom = (Atom) children[i];
					// The number is recorded before the skip test below, so bonds can still name a
					// carbon that was not written in the atom list.
					atomNumbers[atom] = i + 1;
					if (atom.Xyz.z != 0)
					{
						// Set when any atom has a nonzero z coordinate and passed on to
						// CtMakeBondData as is_3d.
						verify_dim = true;
					}

					System.String sym = atom.GetStringProperty(Atom.NAME);
					bool isCSymbol = sym.Equals("C");

					int nsubs = atom.SubstitutionCount;

					holder.Length = 0;

					CtMakeAtomData(ct, fragno, i, atom, holder, option);

					// A plain carbon with no property text, no substitution count and at least one
					// other atom in the fragment is left out, as bonds introduce it. For a C-O
					// fragment, atom 1 is skipped and the output is "2O,1-2".
					if (!(holder.Length == 0 && isCSymbol && nchillen > 1 && nsubs == 0))
					{
						if (needcomma)
						{
							baseText.Append(CT_COMMA);
						}
						baseText.Append("" + (i + 1 + atomOffset));

						if (!isCSymbol)
						{
							System.Collections.ArrayList atomList = atom.GetArrayListProperty(Atom.ATOMNAMELIST);

							// A one-element atom list is written as that element; longer lists are
							// stored as a definition and referenced as "A<n>", where n is the list
							// count after adding, and AtomListLogic adds a "~" prefix.
							if (atomList != null && atomList.Count > 0)
							{
								if (atom.AtomListLogic)
								{
									baseText.Append("~");
								}

								if (atomList.Count == 1)
								{
									baseText.Append(atomList[0]);
								}
								else
								{
									AddAtomListToVector(atomList, atomListVector);
									baseText.Append("A" + atomListVector.Count);
								}
							}
							else
							{
								if (sym.IndexOf(',') >= 0)
								{
									System.Console.Out.WriteLine("ERROR:  Rosdal doesn't permit multiple Rgroups at one atom.");
								}

								// R-group atoms are renamed for Rosdal, so "R12" is written as
								// "G12"; a lone "R" or an R followed by a non-digit stays as it
								// is.
								if (sym[0] == 'R' && sym.Length > 1 && System.Char.IsDigit(sym[1]))
								{
									sym = "G" + sym.Substring(1, (sym.Length - 1) - (0));
								}

								baseText.Append(sym);
							}
						}
						else
						{
							System.String placeHolder = atom.GetStringProperty(Atom.ALIAS);

							// Carbon atoms write their ALIAS text, if any, in place of an element
							// symbol.
							if (placeHolder != System.String.Empty)
								baseText.Append(placeHolder);
						}

						if (nsubs != 0)
						{
							baseText.Append("*");

							// A substitution count of -2 writes only "*"; any other nonzero count
							// writes "*" followed by the count, such as "*3".
							if (nsubs != - 2)
							{
								baseText.Append("" + nsubs);
							}
						}

						int rgroup = atom.RgroupAttachmentPoint;
						// Attachment point 1 or 2 writes "&1" or "&2", 3 writes both "&1&2", and
						// other values write nothing.
						if (rgroup == 1 || rgroup == 2)
						{
							baseText.Append("&" + rgroup);
						}
						else if (rgroup == 3)
						{
							baseText.Append("&1&2");
						}

						// Atom properties from CtMakeAtomData follow the atom in parentheses, such
						// as "3N(+1)".
						if (holder.Length > 0)
						{
							baseText.Append(CT_SPAREN);
							baseText.Append(holder);
							baseText.Append(CT_EPAREN);
						}

						needcomma = true;
					}
				}
			} // natoms != 0

			// so now after printing out the atoms, we need to print out the bonds(s).
			// the syntax is described in chem drawing standards.. - this bit is tricky
			System.Collections.ArrayList bonds;
			bonds = fragCT.GetChildrenOfType(Bond.OTYPE);
			if (bonds != null)
			{
				nbonblen = bonds.Count;

				for (j = 0; j < nbonblen; j++)
				{
					Bond chbond = (Bond) bonds[j];

					holder.Length = 0;

					CtMakeBondData(ct, fragno, verify_dim, chbond, holder, atomNumbers);

					// Bonds are written as "<left><symbol>[(<props>)]<right>" after all atoms,
					// sharing needcomma so the first bond of a fragment with no written atoms has
					// no leading comma.
					Bond.BondTypeEnum order = (Bond.BondTypeEnum) System.Enum.ToObject(typeof(Bond.BondTypeEnum), chbond.Order);
					Atom leftatom = chbond.GetAtom(0);
					Atom rightatom = chbond.GetAtom(1);
					int leftindex = (int) atomNumbers[leftatom];
					int rightindex = (int) atomNumbers[rightatom];

					if (needcomma)
					{
						baseText.Append(CT_COMMA);
					}

					baseText.Append("" + (atomOffset + leftindex));

					// Aromatic and the two-choice query orders write "=" here while CtMakeBondData
					// adds "-" or "#" in parentheses, so an aromatic bond from atom 1 to atom 2
					// reads "1=(-)2"; unknown orders write "-".
					switch (order)
					{
						case Bond.BondTypeEnum.SINGLE:
							baseText.Append(System.String.Empty + CT_MINUS);
							break;

						case Bond.BondTypeEnum.DOUBLE:
							baseText.Append(System.String.Empty + "=");
							break;

						case Bond.BondTypeEnum.TRIPLE:
							baseText.Append(System.String.Empty + "#");
							break;

						case Bond.BondTypeEnum.AROMATIC:
							baseText.Append(System.String.Empty + "=");
							break;

						case Bond.BondTypeEnum.ANY:
							baseText.Append(System.String.Empty + "?");
							break;

						case Bond.BondTypeEnum.SINGLE_OR_DOUBLE:
							baseText.Append(System.String.Empty + "=");
							break;

						case Bond.BondTypeEnum.SINGLE_OR_AROMATIC:
							baseText.Append(System.String.Empty + "=");
							break;

						case Bond.BondTypeEnum.DOUBLE_OR_AROMATIC:
							baseText.Append(System.String.Empty + "=");
							break;

						case Bond.BondTypeEnum.DOUBLE_OR_TRIPLE:
							baseText.Append(System.String.Empty + "=");
							break;

						default:
							baseText.Append(System.String.Empty + CT_MINUS);
							break;
					}

					if (holder.Length > 0)
					{
						baseText.Append(CT_SPAREN);
						baseText.Append(holder);
						baseText.Append(CT_EPAREN);
					}

					baseText.Append("" + (atomOffset + rightindex));
					needcomma = true;
				}
			} // nbonds != 0

			// The offset plus this fragment's atom count becomes the caller's next offset, so a
			// second fragment after a three-atom fragment starts at atom 4.
			atomOffset += nchillen;
			return atomOffset;
		}

		/// <summary>Makes atom property statement. </summary>
		/// <param name="ct">ct.
		/// </param>
		/// <param name="fragno">frag number.
		/// </param>
		/// <param name="atomNum">atom number.
		/// </param>
		/// <param name="atom">atom.
		/// </param>
		/// <param name="data">data buf.
		/// </param>
		/// <param name="option">option
		/// </param>
		private static void CtMakeAtomData(Molecule ct, int fragno, int atomNum, Atom atom, System.Text.StringBuilder data, int option)
		{
			// Fills data with comma-separated atom terms in a fixed order: parity, ring bonds,
			// charge, valence, radical, hydrogen range, isotope, hydrogen or valence term, then
			// coordinates. data is cleared first, so the first term written never gets a leading
			// comma.
			System.String temp;
			int rbond, charge, valence, lp, icharge, d;
			int iEquiv;
			int defValence;
			int min;
			int max;
			int tmpVal;
			data.Length = 0;

			System.Collections.ArrayList children = atom.Bonds;
			bool hasParity = false;
			if (children != null)
			{
				int n = children.Count;
				for (int i = 0; i < n; ++i)
				{
					Bond bond = (Bond) children[i];
					if (bond.Stereo != 0)
					{
						// "F0" is written when at least one bond with a nonzero stereo value
						// starts at this atom, that is, when the atom is the bond's first atom.
						if (bond.GetAtom(0) == atom)
						{
							hasParity = true;
							break;
						}
					}
				}
			}

			if (hasParity)
			{
				if (data.Length > 0)
				{
					data.Append(CT_COMMA);
				}
				data.Append("F0");
			}

			rbond = atom.RingBondCount;
			if (rbond != 0)
			{
				if (data.Length > 0)
				{
					data.Append(CT_COMMA);
				}

				// A ring bond count of -2 writes "R"; any other nonzero count writes "C".
				if (rbond == - 2)
				{
					data.Append("R");
				}
				else
				{
					data.Append("C");
				}
			}

			charge = atom.Charge;
			if (charge != 0)
			{
				if (data.Length > 0)
				{
					data.Append(CT_COMMA);
				}
				// Positive charges get an explicit "+", so 1 writes "+1" and -2 writes "-2".
				data.Append((charge > 0?CT_PLUS:System.String.Empty) + charge);
			}

			valence = atom.Valence;
			if (valence != 0)
			{
				if (data.Length > 0)
				{
					data.Append(CT_COMMA);
				}

				//Valence 15 == 0
				if (valence == 15)
				{
					valence = 0;
				}

				data.Append("V" + valence);
			}

			lp = atom.Radical;
			if (lp != 0)
			{
				if (data.Length > 0)
				{
					data.Append(CT_COMMA);
				}

				// Radical 3 and 1 both write "U2", 2 writes "U1", and other values write the value
				// minus one, so 5 writes "U4".
				switch (lp)
				{
					case 3:
						// trigonal
						data.Append("U" + 2);
						break;

					case 2:
						// doublet
						data.Append("U" + 1);
						break;

					case 1:
						// singlet
						data.Append("U" + 2);
						break;
					
					default:
						int tint = lp - 1;
						data.Append("U" + tint);
						break;
				}
			}

			min = atom.HydrogenCount_Min;
			max = atom.HydrogenCount_Max;
			if (min != 0 || max != 0)
			{
				if (data.Length > 0)
				{
					data.Append(CT_COMMA);
				}

				// Zero bounds are left blank inside the brackets, so min 0 and max 2 give "H<,2>".
				data.Append("H<");
				if (min != 0)
				{
					data.Append(min);
				}
				data.Append(",");
				if (max != 0)
				{
					data.Append(max);
				}
				data.Append(">");
			}

			icharge = atom.Isotope;
			if (icharge != 0)
			{
				if (data.Length > 0)
				{
					data.Append(CT_COMMA);
				}

				tmpVal = ct.MoleculePTable.InstanceAtomTypeCalcMass(atom.Type);
				// The stored isotope value is turned into a mass with the element's calculated
				// mass m from the periodic table: 100 writes "W0", 200 writes "W" followed by m,
				// and any other value d writes m plus d, so -1 gives m-1.
				switch (icharge)
				{
					case 100:
						icharge = 0;
						break;

					case 200:
						icharge = tmpVal;
						break;

					default:
						icharge += tmpVal;
						break;
				}

				data.Append("W" + icharge);
			}

			//--------------------------------------------------------
			//               handle the hydrogens for agency type
			//                       style EXF and NEW EXF
			//--------------------------------------------------------
			iEquiv = atom.HydrogenCount;

			// With bit 2 of option clear, a nonzero hydrogen count is written directly, such as
			// "H2".
			if ((option & CT_STYLE_EXC) != CT_STYLE_EXC)
			{
				if (iEquiv != 0)
				{
					if (data.Length > 0)
					{
						data.Append(CT_COMMA);
					}
					data.Append("H" + iEquiv);
				}
			}
			else
			{
				// handle the line for new EXC format to find out if a valence is
				// to be added
				d = atom.Valence;
				if (d == 15)
				{
					//Valence 15 == 0
					d = 0;
				}
				// In this style the valence term adds the radical value to the stored valence,
				// with 15 again counted as 0, and compares the result with the element's first
				// default valence.
				valence = d + lp;
				temp = atom.GetStringProperty(Atom.NAME);
				int atomType = ct.MoleculePTable.InstanceGetAtomTypeFromSymbol(temp);
				defValence = ct.MoleculePTable.InstanceAtomTypeCalcValences(atomType)[0];

				// No term is written for an atom with no hydrogen count, no bonded H atom and no
				// radical, when it is uncharged or its valence is at least the default and differs
				// from it by an even amount.
				if (iEquiv == 0 && !CtIsBondedH(atom) && lp == 0 && (charge == 0 || ((valence - defValence) % 2 == 0 && valence >= defValence)))
				{
					//                        no Hydrogen
					//                        no explicit H in file
					//                        no radical
					//                        no charge or (if charge)
					//                        valence difference is even and Valence is greater
					//                        than or equal to default Valence
				}
				else
				{
					// Otherwise "V<valence>" is written only when there is a radical or the
					// valence differs from the default, so an atom with hydrogens at its default
					// valence still writes nothing.
					if (lp != 0 || valence != defValence)
					{
						if (data.Length > 0)
						{
							data.Append(CT_COMMA);
						}
						data.Append("V" + valence);
					}
				}
			}

			//
			//    Write out coordinates even if not flagged as having coordinates
			//
			if ((option & 1) == 1)
			{
				if (atom.Xyz.x != 0)
				{
					if (data.Length > 0)
					{
						data.Append(CT_COMMA);
					}

					// Coordinates are multiplied by 1000 and cut to Int32 toward zero, so x =
					// 1.2345 writes "X1234"; a zero coordinate is left out.
					data.Append("X" + (System.Int32) (atom.Xyz.x * 1000));
				}

				if (atom.Xyz.y != 0)
				{
					if (data.Length > 0)
					{
						data.Append(CT_COMMA);
					}

					data.Append("Y" + (System.Int32) (atom.Xyz.y * 1000));
				}

				if (atom.Xyz.z != 0)
				{
					if (data.Length > 0)
					{
						data.Append(CT_COMMA);
					}

					data.Append("Z" + (System.Int32) (atom.Xyz.z * 1000));
				}
			}
		}

		/// <summary>
		/// Reports whether any bond partner of the atom is named "H"; atom.Bonds must not be null
		/// here.
		/// </summary>
		private static bool CtIsBondedH(Atom atom)
		{
			ArrayList bonds = atom.Bonds;
			for (int i = 0; i < bonds.Count; ++i)
			{
				Atom atOther = ((Bond) bonds[i]).GetOtherAtom(atom);
				if ("H".Equals(atOther.GetStringProperty(Atom.NAME)))
				{
					return true;
				}
			}
			return false;
		}

		/// <summary>Makes the bond data statement, given atoms and other info. </summary>
		/// <param name="ct">the molecule.
		/// </param>
		/// <param name="fragno">fragment number.
		/// </param>
		/// <param name="is_3d">flag for set of associated atoms.
		/// </param>
		/// <param name="bond">bond.
		/// </param>
		/// <param name="data">data buffer.
		/// </param>
		/// <param name="atomNumbers">ht of atom numbers.
		/// </param>
		private static void CtMakeBondData(Molecule ct, int fragno, bool is_3d, Bond bond, System.Text.StringBuilder data, System.Collections.Hashtable atomNumbers)
		{
			// data is cleared first, so the first term never gets a leading comma; terms follow in
			// the order query order, topology, wedge stereo and stereo care.
			data.Length = 0;
			Atom leftatom = bond.GetAtom(0);
			Atom rightatom = bond.GetAtom(1);

			Bond.BondTypeEnum order = bond.Order;
			Bond.StereoBondTypeEnum stereo = bond.Stereo;
			Bond.BondTopologyEnum topo_flag = bond.Topology;

			switch (order)
			{
				// These query orders add "-" as a property, and DOUBLE_OR_TRIPLE adds "#", next to
				// the "=" that CtMakeFragment writes as the bond symbol.
				case Bond.BondTypeEnum.AROMATIC:
				case Bond.BondTypeEnum.SINGLE_OR_DOUBLE:
				case Bond.BondTypeEnum.SINGLE_OR_AROMATIC:
				case Bond.BondTypeEnum.DOUBLE_OR_AROMATIC:
					if (data.Length > 0)
					{
						data.Append(CT_COMMA);
					}
					data.Append(System.String.Empty + CT_MINUS);
					break;

				case Bond.BondTypeEnum.DOUBLE_OR_TRIPLE:
					if (data.Length > 0)
					{
						data.Append(CT_COMMA);
					}
					data.Append(System.String.Empty + "#");
					break;
			}

			// Ring topology writes "R" and chain topology writes "C"; any other topology adds
			// nothing.
			if (topo_flag == Bond.BondTopologyEnum.RING)
			{
				if (data.Length > 0)
				{
					data.Append(CT_COMMA);
				}
				data.Append("R");
			}
			else if (topo_flag == Bond.BondTopologyEnum.CHAIN)
			{
				if (data.Length > 0)
				{
					data.Append(CT_COMMA);
				}
				data.Append("C");
			}

			//make the stereo etc.
			int indexLeft = (int) atomNumbers[leftatom];
			int indexRight = (int) atomNumbers[rightatom];

			if (stereo == Bond.StereoBondTypeEnum.UP)
			{
				if (data.Length > 0)
				{
					data.Append(CT_COMMA);
				}

				// The sign records which end the bond is read from: a left index above the right
				// one gives "+", otherwise "-", so an UP bond from atom 3 to atom 1 writes "A+".
				if (indexLeft > indexRight)
				{
					data.Append("A" + CT_PLUS);
				}
				else
				{
					data.Append("A" + CT_MINUS);
				}
			}
			else if (stereo == Bond.StereoBondTypeEnum.DOWN)
			{
				if (data.Length > 0)
				{
					data.Append(CT_COMMA);
				}

				if (indexLeft > indexRight)
				{
					data.Append("B" + CT_PLUS);
				}
				else
				{
					data.Append("B" + CT_MINUS);
				}
			}
			else if (stereo == Bond.StereoBondTypeEnum.EITHER)
			{
				if (data.Length > 0)
				{
					data.Append(CT_COMMA);
				}

				if (indexLeft > indexRight)
				{
					data.Append("U" + CT_PLUS);
				}
				else
				{
					data.Append("U" + CT_MINUS);
				}
			}

			// "S" is written when stereo care is set or the bond's stereo is DOUBLE_EITHER, and it
			// is checked apart from the wedge terms above.
			if (bond.Stereo_Care || bond.Stereo == Bond.StereoBondTypeEnum.DOUBLE_EITHER)
			{
				if (data.Length > 0)
				{
					data.Append(CT_COMMA);
				}
				data.Append("S");
			}
		}

		/// <summary>Let's do a little parsing here because we need the atom types as distinct
		/// strings. numbers- space-correct values.
		/// </summary>
		/// <param name="atomList">atom list.
		/// </param>
		/// <param name="atomListVector">atom list name vector.
		/// </param>
		private static System.String AddAtomListToVector(System.Collections.ArrayList atomList, System.Collections.ArrayList atomListVector)
		{
			// Builds "A<n>=(...)" with entries separated by ";", each a 1-based position followed
			// by the element name, where a name equal to "C" in any case is written as the bare
			// number. With no lists stored yet, [N, O] gives "A1=(1N;2O)"; the text is added to
			// atomListVector and also returned.
			System.Text.StringBuilder buff = new System.Text.StringBuilder();

			int i;
			int nsize;

			// n is one more than the current count, so it equals the count after the add and
			// matches the "A<n>" reference the caller writes.
			int n = atomListVector.Count + 1;

			buff.Append("A" + n + "=" + CT_SPAREN);

			nsize = atomList.Count;

			for (i = 0; i < nsize; i++)
			{
				if (i > 0)
				{
					buff.Append(CT_SEMICOLON);
				}

				buff.Append("" + (i + 1));
				System.String atomname = (System.String) atomList[i];

				if (System.String.Compare(atomname, "C", true) != 0)
				{
					buff.Append(atomname);
				}
			}

			buff.Append(CT_EPAREN);

			atomListVector.Add(buff.ToString());

			return buff.ToString();
		}

		/// <summary>
		/// Rewrites each LINKNODE sgroup that has exactly two outside atoms into an R atom bonded
		/// to both outside atoms, plus an Rgroup whose members repeat the inside atoms 1 to
		/// LinkNodeMaxValue times. The inside atoms, a fragment left with no atoms, and the sgroup
		/// with its inside and outside parts are destroyed afterwards, so mtm is changed in place
		/// and also returned.
		/// </summary>
		public static Molecule ConvertLinkNodesToRGroups(Molecule mtm)
		{
			ArrayList sgroups = mtm.GetChildrenOfType(Sgroup.OTYPE);

			if (sgroups == null)
			{
				return mtm;
			}

			// Use a descending counter when deleting child Atoms so that Bonds are not destroyed twice!
			for (int i = sgroups.Count - 1; i >= 0; --i)
			{
				Sgroup sgroup = (Sgroup) sgroups[i];

				String type = sgroup.GetStringProperty(Sgroup.TYPE);

				// The sgroup type is compared without case, so "linknode" also matches.
				if (type != null && String.Compare(type, "LINKNODE", true) == 0)
				{
					ArrayList outSideAtoms = sgroup.GetChild(OutsideSgroup.OTYPE).GetChildrenOfType(Atom.OTYPE);

					if (outSideAtoms.Count == 2)
					{
						ArrayList insideAtoms = sgroup.GetChild(InsideSgroup.OTYPE).GetChildrenOfType(Atom.OTYPE);
						int max = sgroup.LinkNodeMaxValue;

						if (outSideAtoms != null && insideAtoms != null)
						{
							// The new atom copies the first inside atom and takes the lowest free
							// R number, so it sits in the same fragment as the atoms it replaces.
							Atom newRatom = CreateRgroupAtom(mtm, (Atom) insideAtoms[0]);

							for (int j = 0; j < outSideAtoms.Count; ++j)
							{
								Atom outSideAtom = (Atom) outSideAtoms[j];

								for (int insideCount = 0; insideCount < insideAtoms.Count; ++insideCount)
								{
									Atom insideAtom = (Atom) insideAtoms[insideCount];
									Bond origBond = outSideAtom.FindBondToAtom(insideAtom);
									if (origBond != null)
									{
										// For each outside atom, each bond it has to an inside
										// atom is copied to the R atom with the same order, so the
										// R atom takes the place of the inside atoms in the chain.
										mtm.AddBond(newRatom, outSideAtom, origBond.Order); //connect to atom in ret Fragment
									}
								}
							}

							// The members are built while the inside atoms still exist, because
							// their bonds to each other and to the outside atoms decide how the
							// copies are joined.
							CreateRgroupMembers(mtm, newRatom, insideAtoms, outSideAtoms, max);

							for (int j = insideAtoms.Count - 1; j >= 0; --j)
							{
								((Atom) insideAtoms[j]).Destroy();
							}

							// The fragment is read from the sgroup after the inside atoms are
							// destroyed, so it is removed only if no atoms remain in it.
							Fragment mtf = (Fragment) sgroup.GetParent(Fragment.OTYPE);

							if (mtf != null)
							{
								ArrayList kids = mtf.GetChildrenOfType(Atom.OTYPE);

								if (kids == null || kids.Count < 1)
								{
									mtf.Destroy();
								}
							}

							sgroup.GetChild(OutsideSgroup.OTYPE).Destroy();
							sgroup.GetChild(InsideSgroup.OTYPE).Destroy();
							sgroup.Destroy();
						}
					}
				}
			}

			return mtm;
		}

		private static Atom CreateRgroupAtom(Molecule mtm, Atom insideAtom)
		{
			// The R atom starts as a copy of the inside atom and is then renamed to "R<n>" with a
			// one-entry label list holding n.
			Atom ratom = new Atom(insideAtom);
			int rgNum;
			bool[] count = new bool[NL];
			ArrayList rgroups = mtm.GetChildrenOfType(Rgroup.OTYPE);

			if (rgroups != null)
			{
				for (int i = 0; i < rgroups.Count; ++i)
				{
					int labelValue = ((Rgroup) rgroups[i]).Number;

					if (labelValue > 0 && labelValue < NL)
					{
						count[labelValue] = true;
					}
				}

				// Find the lowest R-group number not already taken; for example with R1 and R2
				// present the new atom becomes R3. The loop reads count[rgNum] before it checks rgNum
				// < NL, so it relies on at least one free slot below NL.
				for (rgNum = 1; count[rgNum] && rgNum < NL; ++rgNum)
					;
			}
			else
			{
				rgNum = 1;
			}

			ratom.SetProperty(Atom.NAME, "R" + rgNum);
			ArrayList arrayList = ArrayList.Synchronized(new ArrayList(10));
			arrayList.Add(rgNum);
			ratom.SetProperty(Atom.RGROUP_LABELLOCATION, arrayList);

			((Fragment) insideAtom.GetParent(Fragment.OTYPE)).AddChild(ratom);
			// The atom is added to both its fragment and the molecule.
			mtm.AddChild(ratom);

			return ratom;
		}

		/// <summary>
		/// Adds an Rgroup numbered like ratom's label with one member fragment per repeat count x
		/// from 1 to maxValue; member x chains x copies of the inside atoms. With a single inside
		/// atom and maxValue 3, member 1 is one atom marked as both attachment points (3), while
		/// members 2 and 3 mark their first copy 1 and their last copy 2.
		/// </summary>
		private static void CreateRgroupMembers(Molecule mtm, Atom ratom, ArrayList insideAtoms, ArrayList outsideAtoms, int maxValue)
		{
			if (outsideAtoms.Count != 2)
			{
				return;
			}

			ArrayList labels = ratom.GetArrayListProperty(Atom.RGROUP_LABELLOCATION);

			if (labels != null)
			{
				int rgNum = CALSARIX.Draw.Utils.VectorUtil.GetIntFromArrayList(labels, 0);
				// The Rgroup member list hangs under one RgroupFragmentInfo node per molecule,
				// created on first use with layout switched off.
				RgroupFragmentInfo rgfinfo = (RgroupFragmentInfo) mtm.GetChild(RgroupFragmentInfo.OTYPE);

				if (rgfinfo == null)
				{
					rgfinfo = new RgroupFragmentInfo();
					rgfinfo.Layout = false;
					mtm.AddChild(rgfinfo);
				}

				Rgroup member = new Rgroup(rgNum);

				rgfinfo.AddChild(member);
				mtm.AddChild(member);

				Atom[] attachmentPointAtoms = new Atom[2];

				for (int x = 1; x <= maxValue; ++x)
				{
					Fragment fragment = null;

					for (int y = 0; y < x; ++y)
					{
						ArrayList copiedAtoms = null;
						Atom[] newConnectionAtoms;

						// A new fragment is made only at the start of each repeat count; later
						// copies for the same count go into that fragment.
						if (y == 0)
						{
							fragment = new Fragment();
							mtm.AddChild(fragment);
							member.AddChild(fragment);
						}

						copiedAtoms = ArrayList.Synchronized(new ArrayList(10));

						for (int i = 0; i < insideAtoms.Count; ++i)
						{
							Atom oldAtom = (Atom) insideAtoms[i];
							Atom newAtom = new Atom(oldAtom);
							mtm.AddChild(newAtom);
							fragment.AddChild(newAtom);
							copiedAtoms.Add(newAtom);
						}

						newConnectionAtoms = new Atom[2];

						// Bonds between inside atoms are copied between the matching copies, found
						// by equal list position.
						for (int i = 0; i < insideAtoms.Count; ++i)
						{
							Atom inside = (Atom) insideAtoms[i];
							Atom copiedAtom = (Atom) copiedAtoms[i];

							for (int j = 0; j < insideAtoms.Count; ++j)
							{
								Atom toBeBondedInside = (Atom) insideAtoms[j];

								if (toBeBondedInside != inside)
								{
									Bond newBond = inside.FindBondToAtom(toBeBondedInside);

									if (newBond != null)
									{
										mtm.AddBond(copiedAtom, (Atom) copiedAtoms[j], newBond.Order);
									}
								}
							}

							// The copy of the inside atom bonded to outside atom k becomes
							// connection atom k, so slot 0 is the end facing the first outside
							// atom and slot 1 the end facing the second.
							for (int outsideIndex = 0; outsideIndex < 2; ++outsideIndex)
							{
								Atom outside = (Atom) outsideAtoms[outsideIndex];

								if (inside.FindBondToAtom(outside) != null)
								{
									newConnectionAtoms[outsideIndex] = copiedAtom;
								}
							}
						}

						// After the first copy, the running tail (slot 1) is joined by a single
						// bond to the new copy's slot-0 atom, and the new slot-1 atom becomes the
						// tail, which lengthens the chain by one unit.
						if (y > 0)
						{
							mtm.AddBond(attachmentPointAtoms[1], newConnectionAtoms[0], Bond.BondTypeEnum.SINGLE);
							attachmentPointAtoms[1] = newConnectionAtoms[1];
						}
						else
						{
							for (int j = 0; j < newConnectionAtoms.Length; ++j)
							{
								attachmentPointAtoms[j] = newConnectionAtoms[j];
							}
						}
					}

					// If both ends are the same atom, as with a single-atom unit in one copy, it
					// carries value 3 for both points; otherwise the two ends get 1 and 2.
					if (attachmentPointAtoms[0] == attachmentPointAtoms[1])
					{
						attachmentPointAtoms[0].RgroupAttachmentPoint = 3;
					}
					else
					{
						attachmentPointAtoms[0].RgroupAttachmentPoint = 1;
						attachmentPointAtoms[1].RgroupAttachmentPoint = 2;
					}
				}
			}
		}
	}
}
