using System;
using System.Resources;
using System.Xml.Serialization;
using System.Xml.Schema;
using System.Collections;

using CALSARIX.Draw.Interfaces;
using CALSARIX.Draw.Nodes;
using CALSARIX.Draw.Chemistry;
using System.CodeDom.Compiler;

namespace CALSARIX.Draw.Foundation.Chemistry.IO {
		public class StarAtomTransformer {

			public const  string COLLECTION_NAME = "XMDL";
			public const  string RESIDUE_SUBNAME = "RESIDUE";
			public const  string LEFT_SUBNAME = "LGRP_L";
			public const  string RIGHT_SUBNAME = "LGRP_R";
			public const  string PROTECT_SUBNAME = "PROTECT_";

			/// <summary>
			/// This routine will take a molecule and transform it into a molecule that has
			/// most of the sgroups removed in favor of Collections.  This process allows the
			/// formats (calsarix molfile, etc) that do not have sgroups but instead allow you to
			/// set collections of atoms into SETCOLL sections.
			/// </summary>
			public static Molecule CreateTransformed(Molecule startWith) {
				Molecule outval = null;

				if (startWith != null) {
					// All changes are made on the copy, so the caller's molecule is never
					// modified. The copy is returned even when it holds no sgroups.
					outval = startWith.Copy;

					if (outval != null) {
						// find all of the sgroups (polymer residues)                    
						ArrayList sgroups = outval.GetChildrenOfType(Sgroup.OTYPE);
						if (sgroups != null) {
							if (sgroups.Count > 0) {
								foreach (Sgroup sg in sgroups) {
									// identify those sgroups that have attachment points
									ArrayList aps = sg.GetChildrenOfType(AttachmentPointSgroup.OTYPE);
									if (aps != null) {
										if (aps.Count > 0) {
											// add this sgroup to the proper collection
											AddToCollection(outval, sg, COLLECTION_NAME, RESIDUE_SUBNAME);
											foreach (AttachmentPointSgroup ap in aps) {
												Sgroup containingSg = null;

												// find any sgroups that are leaving groups polymer residues
												if (ap.Atoms.Count > 1) {
													// try to get a handle on the sgroup that contains this LGROUP sgroup
													Atom leavingAtom = ((Atom) ap.Atoms[1]);
													containingSg = FindSgroupContainingAtom(outval, leavingAtom);
												}

												// if we found a sgroup that contains the LeavingAtom in this attachment point, then figure out
												// if it's left, right, or crost and add it to the proper collection
												if (containingSg != null) {
													// The superatom class is matched against "LGRP"
													// ignoring case. Sgroups of any other class that
													// contain the atom are not added to a leaving-group
													// collection.
													if ( string.Compare(containingSg.SuperatomClass , "LGRP", true) == 0 ) {
														switch (ap.LeavingGroupPolarity) {
															case AttachmentPointSgroup.LeavingGroupPolarityEnum.Left:
																AddToCollection(outval, containingSg, COLLECTION_NAME, LEFT_SUBNAME);
																break;
															case AttachmentPointSgroup.LeavingGroupPolarityEnum.Right:
																AddToCollection(outval, containingSg, COLLECTION_NAME, RIGHT_SUBNAME);
																break;
															case AttachmentPointSgroup.LeavingGroupPolarityEnum.Cross:
																int protectionGroupIndex = -1;

																// An ID of 0 means no protection group was set, so
																// the index stays -1 and nothing is added.
																if (ap.LeavingGroupID != 0) {
																	// The subtraction is done in int after both ushort
																	// operands are promoted. An ID of 'C' gives index 0
																	// and 'D' gives 1, which produces "PROTECT_1". IDs
																	// below 'C' give a negative index and are skipped
																	// below.
																	protectionGroupIndex = ((ushort) ap.LeavingGroupID) - 'C';
																}

																if (protectionGroupIndex >= 0) {
																	AddToCollection(outval, containingSg, COLLECTION_NAME, PROTECT_SUBNAME + protectionGroupIndex.ToString());
																}
																break;
															default:
																break;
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

				return outval;
			}

			protected static Sgroup FindSgroupContainingAtom(Molecule findIn, Atom leavingAtom) {
				Sgroup outval = null;

				if (findIn != null && leavingAtom != null) {
					ArrayList ancestors = findIn.GetChildrenOfType(Sgroup.OTYPE);
					if (ancestors != null) {
						if (ancestors.Count > 0) {
							foreach (Sgroup ancestor in ancestors) {
								// The first sgroup in child order that contains the atom is the
								// one returned. If sgroups overlap, the earlier one wins, and it
								// may even be the residue itself.
								if(ancestor.Atoms.Contains(leavingAtom))
								{	
									outval = ancestor;
									break;
								}	
							}
						}
					}
				}
                
				return outval;
			}

			protected static void AddToCollection(Molecule addTo, Node whatToAdd, string name, string subName) {
				// Collections are keyed by name plus subName. The first use creates the collection
				// and attaches it to the molecule, and later uses append to it. The same node can
				// be added more than once if several attachment points lead to it.
				Collection aPolymerCollection = addTo.GetCollection(name, subName);

				if (aPolymerCollection == null)
				{
					aPolymerCollection = new Collection(name, subName);
					aPolymerCollection.AddChild (whatToAdd);
					addTo.AddChild (aPolymerCollection);
				}
				else
				{
					aPolymerCollection.AddChild (whatToAdd);
				}
			}
		} // end of class
}
