using System;
using System.Collections;
using CALSARIX.Draw.Nodes;
using CALSARIX.Draw.Utils;

namespace CALSARIX.Draw.Chemistry
{
	public partial class Molecule : ChemObject
	{
		/// <summary>
		/// Marks the aromatic rings of the molecule.  Aromaticity flags on bonds and rings
		/// are cleared first, then every ring is tested; rings that were not found aromatic
		/// are tested again as long as the previous pass found new aromatic rings.
		/// </summary>
		/// <returns>true if any ring was found aromatic</returns>
		public virtual bool MakeRingsAromatic()
		{
            bool hasNonAromaticRing = false;

			//get the Rings
			ArrayList rings = GetChildrenOfType(Ring.OTYPE);
			// With no ring list, false is returned and existing aromatic flags are left unchanged.
			if (rings == null) 
				return hasNonAromaticRing;
			
	
			//Clean up aromatic bonds and rings
			RemovePropertyFromChildren(Bond.OTYPE, Bond.PROP_AROMATIC);
			RemovePropertyFromChildren(Ring.OTYPE, Ring.PROP_AROMATIC);

			Hashtable ringMap = new Hashtable();
			
			//initialize Hashtable 
			int size = rings.Count;
			for (int i = 0; i < size; i++)
			{
				Ring r = (Ring)rings[i];
				ringMap[r] = 0;
			}

			//put new Rings into revisit array
			ArrayList revisit = new ArrayList();
			
			//main loop of ring finding.  This goes over every ring in the drawing.            
			for (int i = 0; i < size; i++) 
			{
				Ring ring = (Ring)rings[i];
				// Only rings whose map entry is still 0 are tested. TestAndSetAromatic receives
				// the map and may read it.
				if ( ((int)(ringMap[ring])).Equals(0) )
				{
					//if this ring is aromatic, continue looping
					if (ring.TestAndSetAromatic(ringMap))
					{
                        hasNonAromaticRing = true;
					}
					else //if not, add to revisit array
					{
						revisit.Add(ring);
					}
				}
				
				//mark the ring as visited
				ringMap[ring] = 1;
			}


			//if there are aromatic rings
			if (hasNonAromaticRing) 
			{
				bool recalc = true;
				ArrayList recalcRings = new ArrayList();
				while (recalc) 
				{
					int rlen = revisit.Count;
					for (int i = 0; i < rlen; i++) 
					{
						Ring ring = (Ring)revisit[i];
						// Rings left over are reset to 0 so they are tested again against the
						// rings found aromatic since. Rings found aromatic are not re-added, so
						// revisit shrinks on each repeated pass and the loop ends.
						ringMap[ring] = 0;
						recalcRings.Add(ring);
					}

					revisit.Clear();
					recalc = false;
				
					for (int i = 0; i < rlen; i++) 
					{
						Ring ring = (Ring)recalcRings[i];
						if (((int)(ringMap[ring])).Equals(0)) 
						{
							ring.TestAndSetAromatic(ringMap);
							if (ring.TestAndSetAromatic(ringMap)) 
							{
								recalc = true;
							} 
							else
							{
								revisit.Add(ring);
							}
						}
					}

					recalcRings.Clear();
				}
			}
		
			return hasNonAromaticRing;
		}

		/// <summary>
		/// Determines whether a particular combination of atoms constitutes a ring already in the molecule.
		/// </summary>
		/// <returns></returns>
		/// <param name="ringAtoms">the Atoms of the candidate ring</param>
		/// <param name="ringBonds"></param>
		/// <param name="size"></param>
		private bool MoleculeContainsRing(Atom []ringAtoms, Bond []ringBonds, int size)
		{
			ArrayList rings = GetChildrenOfType(Ring.OTYPE);

			if (rings != null)
			{

				int numRings = rings.Count;
				for (int i = 0; i < numRings; i++) 
				{
					Ring r = (Ring)rings[i];
					if (RingsAreIdentical(r, ringAtoms, size))
						return true;
				} 
			}


			return false;
		}

		/// <summary>
		/// Checks to see if 2 rings are identical
		///  Rings are identical if each has the same number of atoms and the Atoms in both rings are the same. 
		/// </summary>
		/// <param name="ring"></param>
		/// <param name="ringAtoms"></param>
		/// <param name="size"></param>
		/// <returns></returns>
		private bool RingsAreIdentical(Ring ring, Atom [] ringAtoms, int size)
		{
			ArrayList atoms = ring.GetChildrenOfType(Atom.OTYPE);
			if ( atoms != null )
			{
				int sizeAtom = atoms.Count;
				// Atom order is ignored. Only the count and membership of each ring atom in
				// ringAtoms are compared.
				if (sizeAtom != size) 
					return false;

				for (int i = 0; i < sizeAtom; i++) 
				{
					Atom atom = (Atom)atoms[i];
					bool found = false;
					for (int j = 0; j < size; j++) 
						if (ringAtoms[j] == atom) 
						{
							found = true;
							break;
						}
					if (!found)
						return false;
				}

				return true;
			}
			else
				return false;
		}



		/// <summary>
		/// Sets alternating bond orders in the aromatic rings of the list that contain
		/// the start bond.  Rings are removed from the list as they are processed.
		/// </summary>
		/// <param name="rings"></param>
		/// <param name="startBond"></param>
		public virtual void Kekulize(ArrayList rings, Bond startBond)

		{
			if (rings == null) { return; }

			int count;

			while( ( count =rings.Count ) > 0 )
			{
				// The list is worked from the end. Rings that do not hold startBond or are not
				// aromatic are dropped. The helper removes a ring only after walking it.
				Ring nextRing = (Ring)rings[count-1];
				if (nextRing.HasChild(startBond) && nextRing.PropAromatic) 
				{
					Kekulize(rings, startBond, nextRing);
				} 
				else 
				{
					rings.Remove(nextRing);
				}

			}
		}

		/// <summary>
		/// used as a helper function to kekulize when needed
		/// </summary>
		/// <param name="rings"></param>
		/// <param name="startBond"></param>
		/// <param name="r"></param>
		private void Kekulize(ArrayList rings, Bond startBond, Ring r)

		{		
			ArrayList t = new ArrayList();
			Bond thisBond = startBond;
			// The walk leaves startBond through its atom 0 and goes round the ring. startBond is
			// the last bond assigned, which is when the loop stops.
			Atom thisAtom = thisBond.GetAtom(0);

			Bond thatBond = GetNextRingBond(thisBond, thisAtom, r);

			// The ring has no other bond at atom 0, so nothing is assigned.
			if (thatBond == null)
			{
				return;
			}

			

			Bond nextBond = null;

			bool firstPass = true;
			while (thisBond != startBond || firstPass) 
			{
				firstPass = false;
				Atom thatAtom = thatBond.GetOtherAtom(thisAtom);
				if (thatAtom != null) 
				{
					nextBond = GetNextRingBond(thatBond, thatAtom, r);
				
					// The lookup returns a ring holding this bond that is no longer in the list,
					// meaning it is already done or was never listed. A double bond that would put
					// two doubles on one atom of that ring is made single.
					Ring otherRing = GetOtherRingContainingBond(rings, thatBond);
					if (otherRing != null) 
					{
						Bond thisNext = GetNextRingBond(thatBond, thisAtom, otherRing);
						Bond thatNext = GetNextRingBond(thatBond, thatAtom, otherRing);
						if (thatBond.Order == Bond.BondTypeEnum.DOUBLE &&
							(thisNext.Order == Bond.BondTypeEnum.DOUBLE ||
							thatNext.Order == Bond.BondTypeEnum.DOUBLE)) 
						{
							thatBond.Order = Bond.BondTypeEnum.SINGLE;
						}
					}

					else 
					{
						bool atomFreeVal = thatAtom.FreeValence() >= 1;
						// The atom still counts as free when its next ring bond is multiple and
						// lies only in listed rings. That order belongs to this walk and will be
						// overwritten.
						if (!atomFreeVal && (int)nextBond.Order > 1 && (GetOtherRingContainingBond(rings, nextBond) == null)) 
						{
							atomFreeVal = true;	
						}
		 
						Ring ir = thisBond.GetOtherRing(r);
						
						bool inAromaticRing = (ir != null && ir.PropAromatic);

						Ring nextR = nextBond.GetOtherRing(r);
						bool notInAromaticRing = (nextR != null && nextR.PropAromatic);


						// The bond becomes double only when the previous bond is single, neither
						// neighbouring bond is shared with another aromatic ring, and both atoms
						// have free valence.
						if(!inAromaticRing && thisBond.Order == Bond.BondTypeEnum.SINGLE && !notInAromaticRing && !(thisAtom.FreeValence() < 1) && atomFreeVal) 
						{
							thatBond.Order = Bond.BondTypeEnum.DOUBLE;
						}
						else
						{
							thatBond.Order = Bond.BondTypeEnum.SINGLE;
						}
						
						int ringCount = rings.Count;
						for (int i = 0; i < ringCount; i++) 
						{
							Ring r2 = (Ring)rings[i];
							if (r != r2) 
							{
								// Bonds shared with another listed ring are stored as bond/ring
								// pairs. Once r is removed, each neighbour is walked from its
								// shared bond, so fused systems are done outward.
								if (r2.HasChild(thatBond)) 
								{
									t.Add(thatBond);
									t.Add(r2);
									break;
								}
							}
						}
					}
				}
			
				thisAtom = thatAtom;
				thisBond = thatBond;
				thatBond = nextBond;
			}

			rings.Remove(r);

			int size = t.Count;
			for (int i = 0; i < size; i++) 
			{
				Bond tbond = (Bond)t[i];
				// Entries come in pairs, so the index advances twice per step.
				i++;
				Ring r2 = (Ring)t[i];
				Kekulize(rings, tbond, r2);
			}


		}

		/// <summary>
		/// utility for iterating through bonds
		/// </summary>
		/// <param name="thisBond"></param>
		/// <param name="atom"></param>
		/// <param name="ring"></param>
		/// <returns></returns>
		private static Bond GetNextRingBond(Bond thisBond, Atom atom, Ring ring) 
		{	
			Bond otherBond = null;
			ArrayList atomBonds = atom.Bonds;

			int atomSize = atomBonds.Count;
			for (int i = 0; i < atomSize; i++) 
			{
				otherBond = (Bond)atomBonds[i];
				// In a simple ring exactly one other bond of the atom belongs to the ring. The
				// first match is returned, or null if there is none.
				if (otherBond != thisBond && ring.HasChild(otherBond)) 
				{
					return otherBond;
				}
			}

			return null;
		}

		/// <summary>
		/// Finds the first Ring containing the Bond which is not in the given list of rings.
		/// If the list is null or empty, the first Ring containing the Bond is returned.
		/// </summary>
		/// <param name="rings">The List of original rings to test against</param>
		/// <param name="b">the Bond</param>
		/// <returns>Ring which is not in the ArrayList and contains the Bond</returns>
		private static Ring GetOtherRingContainingBond(ArrayList rings, Bond b)
		{
			ArrayList parents = b.GetParentsOfType(Ring.OTYPE);
			if (parents == null) 
			{
				return null;
			}

			int size = parents.Count;
			if (size == 0) 
			{
				return null;
			}


			if (rings == null) 
			{
				return (Ring)parents[0];
			}

			int ringSize = rings.Count;
			if (ringSize == 0) 
			{
				return (Ring)parents[0];
			}


			object o;
			Hashtable t = new Hashtable(19);

			for (int i = 0; i < ringSize; i++) 
			{
				o = rings[i];
				// Hashtable.Add throws on a duplicate key, so the list must not hold the same ring
				// twice.
				t.Add(o, o);
			}
		
			// The result is null when every ring holding the bond is in the list.
			for (int i = 0; i < size; i++) 
			{
				o = parents[i];
				if (t[o] == null) 
				{
					return (Ring)o;
				}
			}
			return null;
		}

		public virtual void KekulizeOLD()

		{
			ArrayList rings = GetChildrenOfType(Ring.OTYPE);
			if (rings == null)
			{
				return;
			}
			ArrayList atoms = new ArrayList();
			ArrayList bonds = new ArrayList();
			int count = 0;
			count = rings.Count;
			for (int i = 0; i < count; i++)
			{
				Ring r = (Ring)rings[i];
				//only the atoms and bonds of aromatic rings are kekulized
				if ( r.IsRingAromatic() ) 
				{
					ArrayList atomsTemp = r.GetChildrenOfType(Atom.OTYPE);
					ArrayList bondTemp = r.GetChildrenOfType(Bond.OTYPE);


					if (atomsTemp != null && bondTemp != null) 
					{
						DrawUtil.AppendNewArrayList(atoms, atomsTemp);
						DrawUtil.AppendNewArrayList(bonds, bondTemp);
					}
				}
			}
			if (atoms == null || bonds == null) 
			{
				return;
			}

            int len1, len2;
			len1 = atoms.Count;
			len2 = bonds.Count;
			int [] bondU = new int[len2];
			int [] bondV = new int[len2];
			Bond.BondTypeEnum [] bondOrder = new Bond.BondTypeEnum[len2];
			int [] coordinationNumber = new int[len1];
			
			//This initializes and aligns the bond, atom lists
			InitializeBonds(bondU, bondV, atoms, bonds, len1, len2);

			//initializes the coordination number and bondOrder arrays
			InitializeArrays(bondOrder, coordinationNumber, bondU, bondV, len1, len2);



			//This starts the Kekuleization
			TerminalReduction(0, bondOrder, coordinationNumber, bondU, bondV, len1, len2);
			StructureFragment(5, false, bondOrder, coordinationNumber, bondU, bondV, len1, len2);
			StructureFragment(6, false, bondOrder, coordinationNumber, bondU, bondV, len1, len2);
			DisconnectTrinodes(bondOrder, coordinationNumber, bondU, bondV, len1, len2);
			StructureFragment(5, true, bondOrder, coordinationNumber, bondU, bondV, len1, len2);
			ReduceIsolatedRings(bondOrder, coordinationNumber, bondU, bondV, len1, len2);

			//see if the structure is good enough to call a kekule structure
			if (!ValidStructure(bondOrder, coordinationNumber, bondU, bondV, len1, len2)) 
			{
				// The arrays are reset so that the fallback starts from the same unassigned state
				// as the first attempt.
				InitializeArrays(bondOrder, coordinationNumber, bondU, bondV, len1, len2);
				TerminalReduction(0, bondOrder, coordinationNumber, bondU, bondV, len1, len2);
				ExhaustiveFragment(bondOrder, coordinationNumber, bondU, bondV, len1, len2);
				StructureFragment(5, true, bondOrder, coordinationNumber, bondU, bondV, len1, len2);
				ReduceIsolatedRings(bondOrder, coordinationNumber, bondU, bondV, len1, len2);
                if (!ValidStructure(bondOrder, coordinationNumber, bondU, bondV, len1, len2))
                {
                    Console.Out.WriteLine("failure to create valid kekule!");
                }
			}
			
			//assigns bond orders to the rings
			AssignBondOrders(bonds, bondOrder, len2);
		}

		//Checks if all atoms have coordination numbers of 1
		private static bool ValidStructure(Bond.BondTypeEnum [] bondOrder, int [] coordinationNumber, int [] atomIndexFromBond, int [] atomIndexToBond, int numberOfAtoms, int numberOfBonds)
		{
			int i;
			for (i = 0; i < numberOfAtoms; i++) 
			{
				coordinationNumber[i] = 0;
			}
			for (i = 0; i < numberOfBonds; i++) 
			{
				int atom1 = atomIndexFromBond[i];
				int atom2 = atomIndexToBond[i];
				// Each bond adds its order minus one to both ends, so an unassigned bond (0)
				// subtracts one. Every atom must total exactly 1. This overwrites
				// coordinationNumber, which is why the retry reinitialises the arrays first.
				coordinationNumber[atom1] += (int)bondOrder[i] - 1;
				coordinationNumber[atom2] += (int)bondOrder[i] - 1;
			}
			for (i = 0; i < numberOfAtoms; i++) 
			{
				if (coordinationNumber[i] != 1) 
				{
					return false;
				}
			}
			return true;
		}

		//assigns bond orders
		private static void AssignBondOrders(ArrayList bonds, Bond.BondTypeEnum [] bondOrder, int numberOfBonds)
		{
			int i;
			for (i = 0; i < numberOfBonds; i++) 
			{
				Bond b = (Bond)bonds[i];
				// Unassigned bonds become single, and any other non-single order becomes double.
				// The bonds and bondOrder indexes must match.
				if (bondOrder[i] == Bond.BondTypeEnum.SINGLE || bondOrder[i] == 0)
				{
					b.Order = Bond.BondTypeEnum.SINGLE;
				}
                else 
				{
					b.Order = Bond.BondTypeEnum.DOUBLE;
				}
			}

		}

		private static void InitializeBonds(int [] atomIndexFromBond, int [] atomIndexToBond, ArrayList atoms, ArrayList bonds, int numberOfAtoms, int numberOfBonds)
		{
			for (int i = 0; i < numberOfBonds; i++) 
			{
				Bond b = (Bond)bonds[i];
				for (int j = 0; j < numberOfAtoms; j++) 
				{
					Atom a = (Atom)atoms[j];
					// Each bond is mapped to the positions of its two atoms in atoms. An atom that
					// is not found leaves the entry at 0.
					if (b.GetAtom(0) == a)
					{
						atomIndexFromBond[i] = j;
					}
					else if (b.GetAtom(1) == a)
					{
						atomIndexToBond[i] = j;
					}
				}
			}

		}

		//clears the bond orders and counts the bonds of each atom
		private static void InitializeArrays(Bond.BondTypeEnum [] bondOrder, int [] coordinationNumber, int [] atomIndexFromBond, int [] atomIndexToBond, int numberOfAtoms, int numberOfBonds)
		{
			int i;
			for (i = 0; i < numberOfAtoms; i++) 
			{
				coordinationNumber[i] = 0;
			}
			for (i = 0; i < numberOfBonds; i++) 
			{
				// Empty casts to 0, which every step reads as unassigned. The coordination number
				// counts unassigned bonds in the list at each atom.
				bondOrder[i] = Bond.BondTypeEnum.Empty;
				int fromAtom = atomIndexFromBond[i];
				int toAtom = atomIndexToBond[i];
				coordinationNumber[fromAtom]++;
				coordinationNumber[toAtom]++;
			}

		}


		//finds an unassigned bond between two atoms with coordination number 3
		private static int FindFromSecondOrderCoordinationNumber(int [] coordinationNumber, Bond.BondTypeEnum [] bondOrder, int [] atomIndexFromBond, int [] atomIndexToBond, int numberOfAtoms, int numberOfBonds)
		{
			int[] work = new int[numberOfAtoms];
			int mMax = 0;
			int bestnumber = 0;
			for (int i = 0; i < numberOfAtoms; i++) 
			{
				work[i] = 0;
			}
			for (int j = 0; j < numberOfBonds; j++) 
			{
				if (bondOrder[j] == 0)
				{
					int atom1 = atomIndexFromBond[j];
					int atom2 = atomIndexToBond[j];
					if (coordinationNumber[atom1] == 3)
					{
						// work adds 3 for each unassigned bond at a three-bond atom. Example: all
						// three bonds open gives 9, and one already assigned gives 6.
						work[atom1] += coordinationNumber[atom1];
					}
					if (coordinationNumber[atom2] == 3)
					{
						work[atom2] += coordinationNumber[atom2];
					}
				}
			}
			int product = 0;
			bestnumber = 0;
			for (int k = 0; k < numberOfBonds; k++) 
			{
				if (bondOrder[k] == 0)
				{
					int atom1 = atomIndexFromBond[k];
					int atom2 = atomIndexToBond[k];
					// Among unassigned bonds whose end counts sum to 6, the lowest product of work
					// values wins. A 6×9=54 bond beats a 9×9=81 bond. The first candidate is
					// always taken because mMax starts at 0.
					if (coordinationNumber[atom1] + coordinationNumber[atom2] == 6)
					{
						product = work[atom1] * work[atom2];
						if (product < mMax || mMax == 0)
						{
							bestnumber = k;
							mMax = product;
							if (mMax == 7 * 7) 
							{
								return bestnumber;
							}
						}
					}
				}
			}
			// 0 is returned both when bond 0 wins and when no candidate exists. Callers treat 0 as
			// "none found".
			return bestnumber;
		}


		//get next bond from atom
		private static int KekuleBondFromAtom(int atomIndex, Bond.BondTypeEnum [] bondOrder, int [] atomIndexFromBond, int [] atomIndexToBond, int numberOfBonds)
		{
			for (int i = 0; i < numberOfBonds; i++) 
			{
				if (bondOrder[i] == 0)
				{
					if (atomIndexFromBond[i] == atomIndex)
					{
						return i;
					}
					if (atomIndexToBond[i] == atomIndex)
					{
						return i;
					}
				}
			}
			return -1;
		}

		//gets the atom on the other end of the bond
		private static int KekuleBondOtherAtom(int atomIndex, int bondIndex, int [] atomIndexFromBond, int [] atomIndexToBond)
		{
			if (atomIndex == atomIndexFromBond[bondIndex])
			{
				return atomIndexToBond[bondIndex];
			}

			return atomIndexFromBond[bondIndex];
		}

		//starting from atoms with a coordination number of 1, alternates between setting
		//double and single bonds along the chain
		private static void TerminalReduction(int start, Bond.BondTypeEnum [] bondOrder, int [] coordinationNumber, int [] atomIndexFromBond, int [] atomIndexToBond, int numberOfAtoms, int numberOfBonds)
		{
			int i;
			
			for (i = start; i < numberOfAtoms; i++) 
			{
				bool done = false;
				int atom = i;
	
				//only if the atom has a coordination number assigned to it of 1
				if (coordinationNumber[atom] == 1) 
				{
					while (!done)
					{
						//get the bond that has the atom (atom as the index to the atom)
						int bond = KekuleBondFromAtom(atom, bondOrder, atomIndexFromBond, atomIndexToBond, numberOfBonds);

						//if there isn't a bond then we are done with the atom
						if (bond == -1)
						{
							done = true;
						} 
						else 
						{
							int otherAtom = KekuleBondOtherAtom(atom, bond, atomIndexFromBond, atomIndexToBond);
							
							// A chain end has only one unassigned bond, so that bond must be
							// double. The next unassigned bond along the chain is then forced
							// single.
							bondOrder[bond] = Bond.BondTypeEnum.DOUBLE;
							coordinationNumber[atom] = 0;
							
							//decrease the coordination of the atom on the end of the bond
							coordinationNumber[otherAtom]--;
							atom = otherAtom;
							//now the other atom end becomes the atom
							bond = KekuleBondFromAtom(atom, bondOrder, atomIndexFromBond, atomIndexToBond, numberOfBonds);
							
							//if there isn't another bond - then we are done with the atom
							if (bond == -1)
							{
								done = true;
								// Resetting i rescans earlier atoms, whose counts may have dropped
								// to 1 during this chain.
								i = 0;
							} 
							
							else 
							{
								//continue doing bonds as long as we are not at the end 
								otherAtom = KekuleBondOtherAtom(atom, bond, atomIndexFromBond, atomIndexToBond);
								bondOrder[bond] = Bond.BondTypeEnum.SINGLE;
								coordinationNumber[atom]--;
								coordinationNumber[otherAtom]--;
								if (coordinationNumber[atom] == 1)
								{
									bond = KekuleBondFromAtom(atom, bondOrder, atomIndexFromBond, atomIndexToBond, numberOfBonds);
									otherAtom = KekuleBondOtherAtom(atom, bond, atomIndexFromBond, atomIndexToBond);
									bondOrder[bond] = Bond.BondTypeEnum.SINGLE;
									coordinationNumber[atom]--;
									coordinationNumber[otherAtom]--;
									done = true;
								} 
								else 
								{
									atom = otherAtom;
									if (coordinationNumber[atom] != 1)
									{
										done = true;
									}
								}
							}
						}
					}
				}
		
			}
		}

		//Repeatedly finds a bond between two atoms with coordination number 3
		//and fragments the structure at that bond
		private static void DisconnectTrinodes(Bond.BondTypeEnum [] bondOrder, int [] coordinationNumber, int [] atomIndexFromBond, int [] atomIndexToBond, int numberOfAtoms, int numberOfBonds)
		{
			while (true) 
			{
				//find the bond between two atoms
				//with coordination number 3 for both
				int bond = 0;
				bond = FindFromSecondOrderCoordinationNumber(coordinationNumber, bondOrder, atomIndexFromBond, atomIndexToBond, numberOfAtoms, numberOfBonds);
				if (bond == 0) 
				{
					return;
				}
				KekuleFragment(bond, 6, true, bondOrder, coordinationNumber, atomIndexFromBond, atomIndexToBond, numberOfAtoms, numberOfBonds);
			}
		}


		//sets each remaining unassigned bond to single and reduces the chain from it
		private static void ReduceIsolatedRings(Bond.BondTypeEnum [] bondOrder, int [] coordinationNumber, int [] atomIndexFromBond, int [] atomIndexToBond, int numberOfAtoms, int numberOfBonds)
		{
			for (int i = 0; i < numberOfBonds; i++) 
			{
				if (bondOrder[i] == 0)
				{
					bondOrder[i] = Bond.BondTypeEnum.SINGLE;
					int fromAtom = atomIndexFromBond[i];
					int toAtom = atomIndexToBond[i];
					
					//both atoms of the bond become chain ends

					coordinationNumber[fromAtom] = 1;
					coordinationNumber[toAtom] = 1;
					TerminalReduction(fromAtom, bondOrder, coordinationNumber, atomIndexFromBond, atomIndexToBond, numberOfAtoms, numberOfBonds);
				}
			}
		}

		//Tries fragments at every unassigned bond if the current structure is not valid
		private static void ExhaustiveFragment(Bond.BondTypeEnum [] bondOrder, int [] coordinationNumber, int [] atomIndexFromBond, int [] atomIndexToBond, int numberOfAtoms, int numberOfBonds)
		{
			int adjacentSum = 5;
			while (true) 
			{
				for (int i = 0; i < numberOfBonds; i++) 
				{
					if (bondOrder[i] == 0 && adjacentSum == coordinationNumber[atomIndexFromBond[i]] + coordinationNumber[atomIndexToBond[i]])
					{
						if (KekuleFragment(i, adjacentSum, false, bondOrder, coordinationNumber, atomIndexFromBond, atomIndexToBond, numberOfAtoms, numberOfBonds))
						{
							// Whenever a fragment assigns its bond or fails, the scan restarts
							// with sum 5 because the counts have changed.
							if (bondOrder[i] != 0)
							{
								adjacentSum = 5;
								i = 0;
								continue;
							}
						} 
						else 
						{
							adjacentSum = 5;
							i = 0;
						}
					}
				}
				if (adjacentSum == 5) 
				{
                    adjacentSum = 6;
					continue;
				}

				
				// When no 5 or 6 bond can be settled, a bond between crowded atoms is forced
				// single. Both of its ends drop to two bonds. Each forced bond removes one
				// unassigned bond, so the loop ends.
				int index = FindFromSecondOrderCoordinationNumber(coordinationNumber, bondOrder, atomIndexFromBond, atomIndexToBond, numberOfAtoms, numberOfBonds);
				if (index != 0) 
				{
					coordinationNumber[atomIndexFromBond[index]] = 2;
					coordinationNumber[atomIndexToBond[index]] = 2;
					bondOrder[index] = Bond.BondTypeEnum.SINGLE;
					adjacentSum = 5;
                    continue;
				} 
				
				else 
				{
					return;
				}

			}
		}

		private static void StructureFragment(int adjacentCoordinationNumberSum, bool cut, Bond.BondTypeEnum [] bondOrder, int [] coordinationNumber, int [] atomIndexFromBond, int [] atomIndexToBond, int numberOfAtoms, int numberOfBonds)
		{
			for (int i = 0; i < numberOfBonds; i++) 
			{
				// Counts change as fragments are settled, so later bonds are tested against the
				// updated counts.
				if (bondOrder[i] == 0 && coordinationNumber[atomIndexFromBond[i]] + coordinationNumber[atomIndexToBond[i]] == adjacentCoordinationNumberSum)
				{
					KekuleFragment(i, adjacentCoordinationNumberSum, cut, bondOrder, coordinationNumber, atomIndexFromBond, atomIndexToBond, numberOfAtoms, numberOfBonds);
				}
			}
		}

		//assigning the order of the bond
		private static bool KekuleFragment(int start, int adjacentCoordinationNumberSum, bool cut, Bond.BondTypeEnum [] bondOrder, int [] coordinationNumber, int [] atomIndexFromBond, int [] atomIndexToBond, int numberOfAtoms, int numberOfBonds)
		{
			int[] stack = new int[numberOfAtoms];
			bool result = true;
			bool cutflag = false;
			int numberOfFragments = 0;
			int atomIndex1 = -1;
			int atomIndex2 = -1;
			//clears the fragment numbers of all atoms
			for (int i = 0; i < numberOfAtoms; i++) 
			{
				stack[i] = 0;
			}
			

			if (start == -1) 
			{
				numberOfFragments = 0;
                    
			} 
			else 
			{
				//the two atoms of the start bond begin two separate fragments
				atomIndex1 = atomIndexFromBond[start];
				atomIndex2 = atomIndexToBond[start];
				
				//the start bond is set to single so it is not visited in the next loop
				bondOrder[start] = Bond.BondTypeEnum.SINGLE;
				numberOfFragments = 2;
				stack[atomIndex1] = 1;
				stack[atomIndex2] = 2;
			}

			//this loop goes through all the unassigned bonds
			for (int i = 0; i < numberOfBonds; i++) 
			{
				if (bondOrder[i] == 0)
				{
					int fromAtom = atomIndexFromBond[i];
					int toAtom = atomIndexToBond[i];


					if (stack[fromAtom] == 0 && stack[toAtom] == 0)
					{
						//neither atom belongs to a fragment so the bond starts a new one
						numberOfFragments++;
						stack[fromAtom] = numberOfFragments;
						stack[toAtom] = numberOfFragments;
					} 
					//if only one atom belongs to a fragment the other joins it
					else if (stack[fromAtom] == 0) 
					{
						stack[fromAtom] = stack[toAtom];
					} 

					else if (stack[toAtom] == 0) 
					{
						stack[toAtom] = stack[fromAtom];
					}

					//the bond joins two fragments: the larger number is merged into the
					//smaller one and the numbers above it are moved down by one
					else if (stack[fromAtom] != stack[toAtom]) 
					{
						// The bond joins two different fragments. The higher label is folded into
						// the lower one, and every label above it moves down by one, so labels
						// stay 1..numberOfFragments for the parity check below. Example: labels
						// 1,2,3 with a bond joining 2 and 3 leave 1,2; a bond joining 1 and 2
						// leaves 1,2 with the old 3 now 2.
						int value = ((stack[fromAtom] <= stack[toAtom]) ? stack[toAtom] : stack[fromAtom]);
						int a = ((stack[fromAtom] <= stack[toAtom]) ? stack[fromAtom] : stack[toAtom]);
						numberOfFragments--;
						

						for (int j = 0; j < numberOfAtoms; j++) 
						{
							if (stack[j] == value)
							{
								stack[j] = a;
							} 
							else if (stack[j] > value) 
							{
								stack[j]--;
							}
						}


						
					
					}
					
					//the two atoms of the start bond are connected through the
					//rest of the structure
					if (start != -1 && stack[atomIndex1] == stack[atomIndex2]) 
					{
						//if we are cutting then we exit out of the loop
						if (cut)
						{
							cutflag = true;
							break;
						} 
						//otherwise we set the bond to empty and dump out
						else 
						{
							bondOrder[start] = Bond.BondTypeEnum.Empty;
							return result;
						}
					}
				}
			}

			if (!cutflag) 
			{
				for (int i = 1; i <= numberOfFragments; i++) 
				{
					int atomCount = 0;
					for (int j = 0; j < numberOfAtoms; j++) 
					{
						//count the atoms of the fragment; a fragment with an odd
						//number of atoms has no kekule structure
						if (stack[j] == i) 
						{
							atomCount++;
						}
					}
					// With the start bond single, a fragment with an odd atom count cannot be
					// fully paired by double bonds. The start bond must then be double, and the
					// result is false.
					if (atomCount % 2 == 1) 
					{
						result = false;
						if (start == -1) 
						{
							return result;
						}
							
						bondOrder[start] = Bond.BondTypeEnum.DOUBLE;
						break;
					}
				}
			}



			if (start == -1) 
			{
				return result;
			}

			int twoBondEnd;
			int otherEnd;
			// twoBondEnd is the end with two unassigned bonds, or atomIndex2 when neither end has two.
			if (coordinationNumber[atomIndex1] == 2) 
			{
				twoBondEnd = atomIndex1;
				otherEnd = atomIndex2;
			} 
			else 
			{
				twoBondEnd = atomIndex2;
				otherEnd = atomIndex1;
			}


			if (bondOrder[start] == Bond.BondTypeEnum.SINGLE) 
			{
				//if the adjacent coordination number is 5
				if (adjacentCoordinationNumberSum == 5) 
				{
					coordinationNumber[twoBondEnd] = 1;
					coordinationNumber[otherEnd] = 2;
					TerminalReduction(twoBondEnd, bondOrder, coordinationNumber, atomIndexFromBond, atomIndexToBond, numberOfAtoms, numberOfBonds);
				} 
				else 
				{
					coordinationNumber[twoBondEnd] = 2;
					coordinationNumber[otherEnd] = 2;
				}
			} 
			else 
			{
				//get the index of an unassigned bond of the atom
				int index = KekuleBondFromAtom(twoBondEnd, bondOrder, atomIndexFromBond, atomIndexToBond, numberOfBonds);
				//get the atom on the other end of the bond
				int neighbour = KekuleBondOtherAtom(twoBondEnd, index, atomIndexFromBond, atomIndexToBond);
				bondOrder[index] = Bond.BondTypeEnum.SINGLE;
				coordinationNumber[neighbour]--;
				
				if (adjacentCoordinationNumberSum == 6) 
				{
					index = KekuleBondFromAtom(twoBondEnd, bondOrder, atomIndexFromBond, atomIndexToBond, numberOfBonds);
					neighbour = KekuleBondOtherAtom(twoBondEnd, index, atomIndexFromBond, atomIndexToBond);
					bondOrder[index] = Bond.BondTypeEnum.SINGLE;
					coordinationNumber[neighbour]--;
				}
				
				
				coordinationNumber[twoBondEnd] = 0;



				//set the unassigned bonds of the other atom of the start bond to single
				index = KekuleBondFromAtom(otherEnd, bondOrder, atomIndexFromBond, atomIndexToBond, numberOfBonds);
				neighbour = KekuleBondOtherAtom(otherEnd, index, atomIndexFromBond, atomIndexToBond);
				bondOrder[index] = Bond.BondTypeEnum.SINGLE;
				coordinationNumber[neighbour]--;


				index = KekuleBondFromAtom(otherEnd, bondOrder, atomIndexFromBond, atomIndexToBond, numberOfBonds);
				neighbour = KekuleBondOtherAtom(otherEnd, index, atomIndexFromBond, atomIndexToBond);
				bondOrder[index] = Bond.BondTypeEnum.SINGLE;
				coordinationNumber[neighbour]--;
				coordinationNumber[otherEnd] = 0;
				// Lowering neighbour counts can create new chain ends, so reduction runs again
				// over all atoms.
				TerminalReduction(0, bondOrder, coordinationNumber, atomIndexFromBond, atomIndexToBond, numberOfAtoms, numberOfBonds);
			}


			return result;
		}

		public virtual void AlignBonds(bool forceFlag)
		{
			if ( AlignedBonds_Flag && !forceFlag )
			{
				return;
			}

			ArrayList atoms = GetChildrenOfType(Atom.OTYPE);
			if ( atoms == null )
			{
				return;
			}

			int numAtoms = atoms.Count;
			for (int i = 0; i < numAtoms; i++)
			{
				// An atom with |z| > 0.001 stops the method before the flag is set, so 3D
				// molecules are rechecked on every call.
				if ( Math.Abs(((Atom)atoms[i]).Xyz.z) > 0.001 )
				{
					// Only make bonds horizontal or vertical in 2D molecules.
					return;
				}
			}

			// Max relative difference for bonds to be considered orthogonal.
			const double MAX_RELATIVE_DIFF = 0.055;

			ArrayList bonds = GetChildrenOfType(Bond.OTYPE);
			if ( bonds == null )
			{
				return;
			}

			int numBonds = bonds.Count;
			for (int pass = 0; pass < 2; pass++)
			{
				// In pass 0, do terminal bonds, in pass 1 do the others.  This will create
				// results that are more closely parallel to 0 or 90 degrees.
				for (int i = 0; i < numBonds; i++)
				{
					Bond bond = (Bond)bonds[i];
					double len = bond.Length();
					Atom atom1 = bond.GetAtom(0);
					Atom atom2 = bond.GetAtom(1);
					// Atoms in sequences are never moved.
					if ( atom1.GetSequenceParent() == null && atom2.GetSequenceParent() == null )
					{
						int bondCount1 = atom1.BondCount;
						int bondCount2 = atom2.BondCount;

						if ( (pass == 0) == (bondCount1 < 2 || bondCount2 < 2) )
						{
							// A zero-length bond gives NaN here, and both tests fail, so it is
							// left alone.
							if ( Math.Abs(atom1.Xyz.x-atom2.Xyz.x) / len < MAX_RELATIVE_DIFF ) 
							{
								// The atom with fewer bonds moves onto the other, and on a tie
								// atom2 moves. A moved atom alters its other bonds, which later
								// iterations see.
								if ( bondCount1 < bondCount2 )
								{
									atom1.Xyz.x = atom2.Xyz.x;
								}
								else
								{
									atom2.Xyz.x = atom1.Xyz.x;
								}
							}
							else if ( Math.Abs(atom1.Xyz.y-atom2.Xyz.y) / len < MAX_RELATIVE_DIFF ) 
							{
								if ( bondCount1 < bondCount2 )
								{
									atom1.Xyz.y = atom2.Xyz.y;
								}
								else
								{
									atom2.Xyz.y = atom1.Xyz.y;
								}
							}
						}
					}				
				}
			}

			AlignedBonds_Flag = true;
		}

		public int GetObjectIndex(ChemObject chemObj)
		{
            // The index is the position in the list for the object's type. It is -1 for other
            // types or when that list is missing.
            if (chemObj is Atom && Atoms != null)
            { 
                return Atoms.IndexOf(chemObj);
            }
            else if (chemObj is Bond && Bonds != null)
            {
                return Bonds.IndexOf(chemObj);
            }
			else if ( chemObj is Sgroup )
			{
				ArrayList sgroups = GetChildrenOfType(Sgroup.OTYPE);
				if ( sgroups != null )
				{
					return sgroups.IndexOf(chemObj);
				}
			}

			return -1;
		}


	public virtual Rgroup FindRgroupNumber(int rgroupNumber)
	{
		ArrayList assocs = Rgroups;
		if ( assocs != null )
		{
			int numAssocs = assocs.Count;
			for (int i = 0; i < numAssocs; i++)
			{
				Rgroup ass = (Rgroup)assocs[i];
				if ( ass.Number == rgroupNumber )
				{
					return ass;
				}
			}
		}

		return null;
	}



	public virtual Rgroup CreateRgroup(int rgroupNumber)
	{
		Node info = GetChild(RgroupFragmentInfo.OTYPE);
		if ( info == null )
		{
			info = new RgroupFragmentInfo();
			AddChild(info);
		}
		// No check for an existing number is made. GetRgroup returns the first one with that
		// number.
		Rgroup ass = new Rgroup(rgroupNumber);
		info.AddChild(ass);
		// The Rgroup is added under both the info node and the molecule.
		AddChild(ass);
		return ass;
	}

	public virtual Rgroup CreateRgroup(int rgroupNumber, int attachmentCount)
	{
		Rgroup ass = CreateRgroup(rgroupNumber);
		ass.AttachmentCount = attachmentCount;
		return ass;
	}


	/*  ======== getRgroup ========
	*
	* Look for an Rgroup with the given number in the receiver, and return it if
	* it exists, or null if it does not.
	* 
	**/
	public virtual Rgroup GetRgroup(int rgroupNumber)
	{
		Rgroup assoc = null;

		ArrayList assocs = Rgroups;
		if ( assocs != null )
		{
			for (int i = 0; i < assocs.Count; i++)
			{
				assoc = (Rgroup)assocs[i];
				if ( assoc.Number == rgroupNumber )
				{
					return assoc;
				}
			}
		}

		return null;
	}

	/// <summary>
	/// Returns true if there is an Rgroup structure definition with the given Rgroup label.
	/// </summary>
	public virtual bool IsRgroupDefined(int rgroupnum)
	{
		bool retval = false;
		ArrayList rgroups = Rgroups;

		if (rgroups != null)
		{
			int size = rgroups.Count;
			for (int i = 0; i < size; i++)
			{
				if ( ((Rgroup)rgroups[i]).Number == rgroupnum ) 
				{
					retval = true;
					break;
				}
			}
		}
		return retval;
	} 

	/// <summary>
	/// Returns true if there is an atom in the mol with this rgroup location label.
	/// </summary>
	public virtual bool IsRgroupAtomDefined(int rgroupnum)
	{
		bool retval = false;
		ArrayList atoms = GetChildrenOfType( Atom.OTYPE );

		if (atoms != null)
		{
			int atomCount = atoms.Count;
		
			for (int index = 0; index < atomCount; index++)
			{
				ArrayList labelLocationsArty = 
					((Atom)atoms[index]).GetArrayListProperty(Atom.RGROUP_LABELLOCATION);

				if (labelLocationsArty != null)
				{
					for (int locationIndex = 0; locationIndex < labelLocationsArty.Count; locationIndex++)
					{
						int checkLabelLocation =  
							DrawUtil.GetIntFromArrayList(labelLocationsArty, locationIndex);
						if ( rgroupnum == checkLabelLocation) retval = true;
					}
				}
			}
		}
		return retval;
	}
	

	/// <summary>
	/// Returns true if the molecule contains an RGroup Member.
	/// This is determined based on the presence of a Fragment member of an
	/// Rgroup; simply testing for the existence of the Rgroup child is not
	/// sufficient, since Rgroup descriptions do not have any Fragments in them.
	/// </summary>
	public virtual bool HasRgroupMember()
	{
		bool retVal = false;
		ArrayList rgroups = GetChildrenOfType(Rgroup.OTYPE);
		if(rgroups != null){
			for(int i = 0; i < rgroups.Count; i++){
				Rgroup rgroup = (Rgroup)rgroups[i];
				if(rgroup != null){
					ArrayList fragments = rgroup.GetChildrenOfType(Fragment.OTYPE);
					if(fragments != null && fragments.Count > 0){
						retVal = true;
                            
					}
				}
			}
		}
		return retVal;
	}

	public virtual bool HasRgroup()
	{
		ArrayList rgroups = GetChildrenOfType(Rgroup.OTYPE);
		if   (rgroups != null && rgroups.Count > 0)
		{
			return true;
		}
			
		else
		{
			return false;
		}
	}

	public ArrayList GetContractedSuperSgroupChildren()
	{
		ArrayList superList = new ArrayList();

		ArrayList sList = GetChildrenOfType(Sgroup.OTYPE);
		if(sList != null){
			for (int i = 0; i < sList.Count; i++)
			{
				Sgroup sg = (Sgroup)sList[i];
				// A SUP group counts only when contracted and not nested inside a contracted
				// abbreviation. When there are none, an empty list is returned rather than null.
				if (sg != null && "SUP".Equals(sg.GetStringProperty(Sgroup.TYPE))&&
					(! sg.GetBooleanProperty(Sgroup.EXPANDEDFLAG)) && (! sg.AbbrevNestedInContractedAbbrev()))
				{
					superList.Add(sg);

				}
			}
		}

		return superList;
	}
	/// <summary>
	/// Returns true if the molecule has any SUP Sgroups.
	/// </summary>
	public virtual bool HasSuperSgroup ()
	{
		ArrayList sgroups = GetChildrenOfType(Sgroup.OTYPE);
		if ( sgroups != null )
		{
			foreach (Sgroup sgroup in sgroups)
			{
				if ( sgroup != null && "SUP".Equals(sgroup.GetStringProperty(Sgroup.TYPE) ))
				{
					return true;
				} 
			}
		}

		return false;
	}
		

	/// <summary>
	/// Tells if a Molecule has any Sgroups that are sequences.
	/// We need this check to determine whether to show the UI components that support sequences.
	/// </summary>
	public virtual bool HasSequence()
	{
		ArrayList sgroups = GetChildrenOfType(Sgroup.OTYPE);
		if ( sgroups != null )
		{
			foreach (Sgroup sgroup in sgroups)
			{
				if ( sgroup != null && sgroup.IsSequenceAbbreviation())
				{
					return true;
				} 
			}
		}

		return false;
	}


	/// <summary>
	/// Tells if every Sgroup of the Molecule is a DNA, RNA, modified DNA/RNA, LGRP or data Sgroup.
	/// </summary>
	public virtual bool HasOnlyRNADNASequence()
	{
		ArrayList sgroups = GetChildrenOfType(Sgroup.OTYPE);
		if( sgroups != null )
		{
			foreach (Sgroup sgroup in sgroups)
			{
				// String != compares values. A molecule with no Sgroups returns true.
				if( sgroup != null 
					&& sgroup.SuperatomClass != "DNA" 
					&& sgroup.SuperatomClass != "RNA"
					&& sgroup.SuperatomClass != "LGRP"
					&& sgroup.Type != "DAT"
					&& sgroup.SuperatomClass != "MODDNA"
					&& sgroup.SuperatomClass != "MODRNA" )
				{
					return false;
				} 
			}
		}

		return true;
	}

	/// <summary>
	/// Returns true if the molecule has an atoms that has an isotope specified.
	/// Note: that an isotope value of 0 indicates a generic value and not an isotope.
	/// </summary>
	public virtual bool HasIsotopes()
	{
		int ctr=0;
		
		// Atoms must not be null here.
		if(Atoms.Count>0)
		{
			foreach(Atom a in Atoms)
			{
				if(a.Isotope != 0)
				{
					ctr++;
					break;
				}
			}
		}
		return ctr > 0 ? true : false;
	}

	}
}
