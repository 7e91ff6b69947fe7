using System;
using System.Diagnostics;
using System.Collections;
using System.Xml.Serialization;
using Inv = System.Diagnostics.Debug;
using CALSARIX.Draw.Nodes;
using CALSARIX.Draw.Utils;

namespace CALSARIX.Draw.Chemistry {

	/// <include file='apiDoc.xml' path='doc/docForClass[@name="Ring"]/*'/>
	[System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
	public class Ring : ChemObject {
		/// <include file='apiDoc.xml' path='doc/docForMember[@name="Ring.debugLocal"]/*'/>
		public const bool debugLocal = false;

		/// <include file='apiDoc.xml' path='doc/docForMember[@name="Ring.OTYPE"]/*'/>
		public static NodeProperty OTYPE = NodeProperty.Create("ring",
															   1);

		/// <include file='apiDoc.xml' path='doc/docForMember[@name="Ring.PROP_AROMATIC"]/*'/>
		public static NodeProperty PROP_AROMATIC =
			NodeProperty.Create("aromatic", 1);

		/// <include file='apiDoc.xml' path='doc/docForField[@name="Ring.prop_aromatic"]/*'/>
#if ApiSep		
		[XmlIgnore]
#endif		
		public bool PropAromatic{
			get{ return GetBooleanProperty(PROP_AROMATIC);}
			set{ SetBooleanProperty(PROP_AROMATIC, value);}
		}

		/// <include file='apiDoc.xml' path='doc/docForMember[@name="Ring.Clone"]/*'/>
		public override object Clone() {
			Ring ring = new Ring();
			ring.CopyProperties(this);
			return ring;
		}

		/// <include file='apiDoc.xml' path='doc/docForField[@name="Ring.xyz"]/*'/>
		public override Point3d Xyz {
			get {
				ArrayList atoms = GetChildrenOfType(Atom.OTYPE);
				if (atoms != null && atoms.Count > 0) {
					Point3d xyz = new Point3d();
					for (int i=0; i<atoms.Count; i++) {
						Atom a = (Atom)atoms[i];
						xyz.Add(a.Xyz);
					}
					xyz.Scale(1.0/atoms.Count);
					return xyz;
				}
				return null;
			}
		}

		/// <include file='apiDoc.xml' path='doc/docForField[@name="Ring.isLovingParent"]/*'/>
		private bool isLovingParent = true;

		/// <include file='apiDoc.xml' path='doc/docForMember[@name="Ring.Ring()"]/*'/>
		public Ring():base(OTYPE) {
			writeToSketch = false;
		} /* End Ring() constructor */


		/// <include file='apiDoc.xml' path='doc/docForMember[@name="Ring.RingCenter()"]/*'/>
		public virtual Point3d RingCenter() {
			ArrayList atoms = GetChildrenOfType(Atom.OTYPE);
			if (atoms != null && atoms.Count > 0) {
				Point3d xyz = new Point3d();
				for (int i=0; i<atoms.Count; i++) {
					Atom a = (Atom)atoms[i];
					xyz.Add(a.Xyz);
				}
				xyz.Scale(1.0/atoms.Count);
				return xyz;
			}
			return null;
		}

		/// <include file='apiDoc.xml' path='doc/docForField[@name="Ring.AverageRingBondLength"]/*'/>
		public double AverageRingBondLength{
			get{
				ArrayList ch = GetChildrenOfType(Bond.OTYPE);
				if (ch != null && ch.Count > 0) {
					double d = 0;
					foreach(Bond bond in ch){
						d += bond.Length();
					}
					return d / ch.Count;
				}
				return 0;
			}
		} /* End AverageRingBondLength  */

		/// <include file='apiDoc.xml' path='doc/docForMember[@name="Ring.IsRingAromatic()"]/*'/>
		public virtual bool IsRingAromatic() {
			return GetBooleanProperty(PROP_AROMATIC);
		} // End IsRingAromatic()

		/// <include file='apiDoc.xml' path='doc/docForMember[@name="Ring.TestAndSetAromatic(Hashtable)"]/*'/>
		public virtual bool TestAndSetAromatic(Hashtable ringIsChecked) {
			return TestAndSetAromatic(ringIsChecked, true);
		} // End TestAndSetAromatic(ringIsChecked)

		/// <include file='apiDoc.xml' path='doc/docForMember[@name="Ring.TestAndSetAromatic(Hashtable,bool)"]/*'/>
		private bool TestAndSetAromatic(Hashtable ringIsChecked, bool checkadjacent) {

			// see if this ring has already been checked
			if (ringIsChecked != null && ringIsChecked[this] != null) {
				if (((int)ringIsChecked[this]).Equals(1) || ((int)ringIsChecked[this]).Equals(-1)) {
					return GetBooleanProperty(PROP_AROMATIC);
				}
			}

			// mark as in-progress
			if (ringIsChecked != null) {
				ringIsChecked[this] = -1;
			}

			ArrayList bonds = GetChildrenOfType(Bond.OTYPE);
			if (bonds == null) {
				if (ringIsChecked != null) {
					ringIsChecked[this] = 0;
				}
				return false;
			}

			int bondCount = bonds.Count;		
			if (bondCount == 6) {

				Bond bond2;
				Bond.BondTypeEnum order1;
				Bond bond1 = (Bond)bonds[bondCount-1];
				Bond.BondTypeEnum order2 = bond1.Order;
				bool ringIsAromatic1 = false;
				if ((order2 == Bond.BondTypeEnum.SINGLE) & checkadjacent) {
					ringIsAromatic1 = IsOtherRingAromatic(bond1,ringIsChecked);
				}

				for (int j=0; j<bondCount; j++) {
					bond2 = (Bond)bonds[j];
					order1 = bond2.Order;
					bool ringIsAromatic2 = false;
					if ((order1 == Bond.BondTypeEnum.SINGLE) & checkadjacent) {
						ringIsAromatic2 = IsOtherRingAromatic(bond2,ringIsChecked);
					}
					if ((order2==Bond.BondTypeEnum.SINGLE) && (!ringIsAromatic1) &&
						(order1 == Bond.BondTypeEnum.SINGLE) && (!ringIsAromatic2)) {
						if (ringIsChecked != null) {
							ringIsChecked[this] = 0;
						}
						return false;
					} else if (((order2 == Bond.BondTypeEnum.DOUBLE) &&
								(order1 == Bond.BondTypeEnum.DOUBLE))) {
							   
						if (ringIsChecked != null) {
							ringIsChecked[this] = 1;
						}
						return false;
					} else if (order1 == Bond.BondTypeEnum.TRIPLE) {
						if (ringIsChecked != null) {
							ringIsChecked[this] = 1;
						}
						return false;
					} else if (order1 > Bond.BondTypeEnum.AROMATIC) {
						if (ringIsChecked != null) {
							ringIsChecked[this] = 1;
						}
						return false;
					}
					order2 = order1;
					bond1 = bond2;
					ringIsAromatic1 = ringIsAromatic2;
				} // End for j

			} else if (bondCount == 5) {

				bool doubleBond = false;

				Bond bond2;
				Bond.BondTypeEnum order1;
				Bond bond1 = (Bond)bonds[bondCount-1];
				Bond.BondTypeEnum order2 = bond1.Order;
				bool ringIsAromatic1 = false;
				if ((order2 == Bond.BondTypeEnum.SINGLE) & checkadjacent) {
					ringIsAromatic1 = IsOtherRingAromatic(bond1,ringIsChecked);
				}

				for (int j=0; j<bondCount; j++) {
					bond2 = (Bond)bonds[j];
					order1 = bond2.Order;
					bool ringIsAromatic2 = false;
					if ((order1 == Bond.BondTypeEnum.SINGLE) & checkadjacent) {
						ringIsAromatic2 = IsOtherRingAromatic(bond2,ringIsChecked);
					}
					if ((order2==Bond.BondTypeEnum.SINGLE) && (!ringIsAromatic1) &&
						(order1 == Bond.BondTypeEnum.SINGLE) && (!ringIsAromatic2)) {

						// In a five membered aromatic ring there must be at
						// least one double bond... unless...
						bool azuleneRing = false;
						if (!doubleBond) {
							// It's pretty common that the first bond encountered (not counting
							// fused rings) is the one used for azulene coding.  The goal then
							// is to reallow azulene coding.  We trick the rest of the code and
							// say that there's a double bond.  If it hasn't already been established
							// this ring is aromatic then it will fail at the end (like it should).
							Atom azuleneAtom = null;
							for (int i=0; i<2; i++) {
								Atom atom2 = bond2.GetAtom(i);
								for (int k=1; k>=0; k--) {
									Atom atom1 = bond1.GetAtom(k);
									if (atom1 == atom2) {
										azuleneAtom = atom1;
										break;
									}
								}							   
							}
							if (azuleneAtom != null) {
								int azuleneAtomicNum    = azuleneAtom.Type;
								ArrayList azuleneLabelRots    = azuleneAtom.Rgroup_LabelLocation;
								ArrayList azuleneCosNameList = azuleneAtom.AtomNameList;
								if (((azuleneAtomicNum != 6) || (azuleneAtom.Charge == -1)) &&
									(azuleneAtomicNum != 1) &&
									(azuleneAtomicNum != 258) &&
									((azuleneLabelRots == null) || (azuleneLabelRots.Count <= 0)) &&
									((azuleneCosNameList == null) ||
									 ((azuleneCosNameList.Count <= 1) && !azuleneCosNameList.Contains("C")))) {
									if (!azuleneAtom.AtomListLogic) {
										doubleBond = true;
										azuleneRing = true;
									}
								}							
							}
						}

						if (!azuleneRing && !AzuleneTest(bond2, bond1, 7)) {
							if (ringIsChecked != null) {
								ringIsChecked[this] = 0;
							}
							return false;
						}
						
					} else if ((order2==Bond.BondTypeEnum.DOUBLE) && 
							   (order1==Bond.BondTypeEnum.DOUBLE)) {							   
						if (ringIsChecked != null) {
							ringIsChecked[this] = 1;
						}
						return false;
					} else if (order1 == Bond.BondTypeEnum.TRIPLE) {
						if (ringIsChecked != null) {
							ringIsChecked[this] = 1;
						}
						return false;
					}
					order2 = order1;
					bond1 = bond2;
					ringIsAromatic1 = ringIsAromatic2;
				} // End for j

			} else if (bondCount == 7) {

				Bond bond2;
				Bond.BondTypeEnum order1;
				Bond bond1 = (Bond)bonds[bondCount-1];
				Bond.BondTypeEnum order2 = bond1.Order;
				bool ringIsAromatic1 = false;
				if ((order2 == Bond.BondTypeEnum.SINGLE) & checkadjacent) {
					ringIsAromatic1 = IsOtherRingAromatic(bond1,
														  ringIsChecked);
				}

				for (int j=0; j<bondCount; j++) {
					bond2 = (Bond)bonds[j];
					order1 = bond2.Order;
					bool ringIsAromatic2 = false;
					if ((order1 == Bond.BondTypeEnum.SINGLE) & checkadjacent) {
						ringIsAromatic2 = IsOtherRingAromatic(bond2,
															  ringIsChecked);
					}
					if ((order2==Bond.BondTypeEnum.SINGLE) && 
						(!ringIsAromatic1) && (order1==Bond.BondTypeEnum.SINGLE) && 
						(!ringIsAromatic2)) {
						if (!AzuleneTest(bond2, bond1, 5)) {
							if (ringIsChecked != null) {
								ringIsChecked[this] = 0;
							}
							return false;        		
						}                  
					} else if ((order2==Bond.BondTypeEnum.DOUBLE) && 
							   (order1==Bond.BondTypeEnum.DOUBLE)) {
						if (ringIsChecked != null) {
							ringIsChecked[this] = 1;

						}
						return false;
					} else if (order1 == Bond.BondTypeEnum.TRIPLE) {
						if (ringIsChecked != null) {
							ringIsChecked[this] = 1;
						}
						return false;        
					}
					order2 = order1;
					bond1 = bond2;
					ringIsAromatic1 = ringIsAromatic2;
				} // End for j

			} else {
				if (ringIsChecked != null) {
					ringIsChecked[this] = 1;
				}
				return false;
			}

			SetAromatic();

			// mark as completed
			if (ringIsChecked != null) {
				ringIsChecked[this] = 1;
			}
			return true;
		} // End TestAndSetAromatic(ringIsChecked, checkadjacent)

		/// <include file='apiDoc.xml' path='doc/docForMember[@name="Ring.IsOtherRingAromatic(Bond,Hashtable)"]/*'/>
		private bool IsOtherRingAromatic(Bond bond, Hashtable ringIsChecked) {
			bool isAromatic = false;			
			ArrayList parentRings = bond.GetParentsOfType(OTYPE);
			int ch = parentRings.Count;
			if (ch == 2) {
				for (int k=0; k<ch; k++) {
					Ring tRing = (Ring)parentRings[k];
					if (tRing != this) {
						if (tRing.GetChildrenOfType(Bond.OTYPE).Count != 6){
							break;
						}
						// note: don't check what adjacent rings are because
						// this leads to an inf recursive loop
						isAromatic = tRing.TestAndSetAromatic(ringIsChecked,
															  false);
						break;
					}
				}
			}
			return isAromatic;
		} // End IsOtherRingAromatic(bond,ringIsChecked)


		/// <include file='apiDoc.xml' path='doc/docForMember[@name="Ring.AzuleneTest(Bond,Bond,int)"]/*'/>
		private bool AzuleneTest(Bond b1, Bond b2, int numAtomsInOtherRing) {
			if (b1.Order != Bond.BondTypeEnum.SINGLE || 
				b2.Order != Bond.BondTypeEnum.SINGLE) {
				return false;
			}
			bool fivInProgress, sevInProgress;
			fivInProgress = sevInProgress = false;
			Ring mySevRing = null;
			ArrayList parentRings = b1.GetParentsOfType(OTYPE);
			int chs = parentRings.Count;
			if (chs == 2) {
				for (int k=0; k<chs; k++) {
					Ring tRing = (Ring)parentRings[k];
					if (tRing != this) {
						if (tRing.GetChildrenOfType(Bond.OTYPE).Count != numAtomsInOtherRing){
							break;
						}
						fivInProgress = true;
						mySevRing = tRing;
						break;
					}
				}
			}
			if (!fivInProgress) {
				parentRings = b2.GetParentsOfType(OTYPE);
				chs = parentRings.Count;
				if (chs == 2) {
					for (int k=0; k<chs; k++) {
						Ring tRing = (Ring)parentRings[k];
						if (tRing != this) {
							if (tRing.GetChildrenOfType(Bond.OTYPE).Count != numAtomsInOtherRing){
								break;
							}
							sevInProgress = true;
							mySevRing = tRing;
							break;
						}
					}
				}
			}
			if ((!fivInProgress&&!sevInProgress) || mySevRing == null) {
				return false;
			}
			if (fivInProgress) {
				return IsAlternating(mySevRing, b1);
			} else {
				return IsAlternating(mySevRing, b2);
			}
		} // End AzuleneTest(b1,b2, numAtomsInOtherRing)


		/// <include file='apiDoc.xml' path='doc/docForMember[@name="Ring.IsAlternating(Ring,Bond)"]/*'/>
		private bool IsAlternating(Ring ring, Bond bond) {
			if (bond.Order != Bond.BondTypeEnum.SINGLE) {
				return false;
			}
			ArrayList bonds = ring.GetChildrenOfType(Bond.OTYPE);
			bool inDouble = false;
			bool first = true;
			int j;
			int bondCount = bonds.Count;
			for (j=0; j<bondCount; j++) {
				Bond b = (Bond)bonds[j];
				if (b != bond) {
					if (first) {
						first = false;
						if (b.Order == Bond.BondTypeEnum.SINGLE) {
							inDouble = true;
						}
					} else {
						if (inDouble && b.Order != Bond.BondTypeEnum.DOUBLE) {
							return false;
						} else if (!inDouble && b.Order != Bond.BondTypeEnum.SINGLE) {
							return false;
						}
						inDouble = !inDouble;
					}
				}
			}
			return true;
		} // End IsAlternating(ring,bond)

		/// <include file='apiDoc.xml' path='doc/docForMember[@name="Ring.SetAromatic()"]/*'/>
		public virtual bool SetAromatic() {
			ArrayList bonds = GetChildrenOfType(Bond.OTYPE);
			int bondCount = bonds.Count;
			if (bonds != null) {
				if (bondCount == 5 || bondCount == 6 || bondCount == 7) {
					for (int j = 0; j < bondCount; j++) {
						((Bond)bonds[j]).SetProperty(Bond.PROP_AROMATIC,true);
					}
					SetProperty(PROP_AROMATIC, true);
					return true;
				}
			}
			return false;
		}

		/// <include file='apiDoc.xml' path='doc/docForMember[@name="Ring.GetRingSystem(Ring,int,int)"]/*'/>
		public static ArrayList GetRingSystem(Ring startingRing, int startSize,
											  int stopSize){
			if (startingRing == null){
				return null;
			}
			ArrayList ringSys = new ArrayList();
			GetRingSystem(startingRing, ringSys, startSize, stopSize);
			return ringSys;
		} // End GetRingSystem(startRing, startSize, stopSize)

		/// <include file='apiDoc.xml' path='doc/docForMember[@name="Ring.GetRingSystem(Ring,ArrayList,int,int)"]/*'/>
		private static void GetRingSystem(Ring startingRing, ArrayList ringSys,
										  int startSize, int stopSize){
			ArrayList bonds = startingRing.GetChildrenOfType(Bond.OTYPE);
			int bondCount = bonds.Count;
			if (bondCount < startSize || bondCount > stopSize){
				return;
			}
			ringSys.Add(startingRing);
			for (int i = 0; i < bondCount; i++){
				ArrayList rings = ((Bond)bonds[i]).GetParentsOfType(OTYPE);
				if (rings != null) {
					int ringCount = rings.Count; 
					for (int j = 0; j < ringCount; j++){
						Ring r = (Ring)rings[j];						
						if (!ringSys.Contains(r)){
							GetRingSystem(r, ringSys, startSize, stopSize);
						}
					}
				}
			}
		} // End GetRingSystem(startRing, ringSys, startSize, stopSize)
    	
		/// <include file='apiDoc.xml' path='doc/docForMember[@name="Ring.SetAromaticBonds()"]/*'/>
		public virtual void SetAromaticBonds() {
			ArrayList kids = GetChildrenOfType(Bond.OTYPE);
			int kidCount = kids.Count;
			if (kids != null && kidCount == 6) {
				for (int i=0; i<kidCount; i++) {
					((Bond)kids[i]).SetProperty(Bond.PROP_AROMATIC, true);
				}
			}
		} // End SetAromaticBonds()

		/// <include file='apiDoc.xml' path='doc/docForMember[@name="Ring.AddToFragment()"]/*'/>
		public virtual void AddToFragment(){
			ArrayList v = GetChildrenOfType(Atom.OTYPE);
			if (v != null && v.Count > 0) {
				ArrayList parents = ((Atom)v[0]).GetParentsOfType(Fragment.OTYPE);
				if (parents != null && parents.Count > 0) {
					((Fragment)parents[0]).AddChild(this);
				}
			}
		} // End AddToFragment()
		
		/// <include file='apiDoc.xml' path='doc/docForMember[@name="Ring.LostWillToLiveAfterLosingChild(Node)"]/*'/>
		public override bool LostWillToLiveAfterLosingChild(Node lostChild) {
			return isLovingParent;
		}

		/// <include file='apiDoc.xml' path='doc/docForMember[@name="Ring.LoseWillToLiveAfterLosingChild(bool)"]/*'/>
		public virtual void LoseWillToLiveAfterLosingChild(bool isLovingParent){
			this.isLovingParent = isLovingParent;
		}

		/// <include file='apiDoc.xml' path='doc/docForMember[@name="Ring.IsAromaticCandidate()"]/*'/>
		public bool IsAromaticCandidate() {
			ArrayList ch = GetChildrenOfType(Bond.OTYPE);
			if (ch.Count == 5 || ch.Count == 6) {
				ArrayList atoms = GetChildrenOfType(Atom.OTYPE);
				int aCount = 0;
				foreach(Atom a in atoms) {
					int atype = a.Type;
					if (atype == 1) {
						return false;
					}
					if (atype != 6) {
						aCount++;
						if (aCount > 1) {
							break;
						}
					}
				}
				if (aCount <= 1) {
					return true;
				}
			}
			return false;
		} // End IsAromaticCandidate() 
 	} /* End Ring */
}
