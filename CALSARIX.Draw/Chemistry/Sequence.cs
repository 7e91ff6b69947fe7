/*
 * Keeps a sequence node whose ordered SequenceList of SequenceUnit children gives the display
 * order, and keeps each unit's SequenceIndex equal to its position as units are added, inserted,
 * replaced or removed. Units are built from Sgroups by looking up an abbreviation for a label,
 * then attached to parent molecules and placed in the list. The layout helpers turn a list
 * position into a line and column for a given wrap length. They also cache the widest label per
 * column, using the maxLabelUpdated flag to mark the cache stale. The static helpers move a
 * sequence to stored coordinates and renumber abbreviation SequenceIDs when two sequences are
 * merged.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Xml.Serialization;

using CALSARIX.Draw.Nodes;
using CALSARIX.Draw.Utils;
using CALSARIX.Draw.Chemistry;
using CALSARIX.Draw.Utils.Abbreviations;

namespace CALSARIX.Draw.Chemistry {
	/// <summary>
	/// Represents a sequence entity
	/// An SEQ contains both sequence information and its chemical structure (atoms, bonds). 
	/// The amino acids (or nucleic acids) are also in the SEQ as SgroupData (internal list)
	/// </summary>
	[EditorBrowsable(EditorBrowsableState.Never)]
	public class Sequence : ChemObject {
		/// <summary>
		/// Passed to the base constructor and used as the type tag that lookups such as GetChild
		/// and GetParent compare against.
		/// </summary>
		public static new NodeProperty OTYPE = NodeProperty.Create("sequence");   
      
		[XmlIgnore]
		public Molecule ChemicalMolecule;

		/// <summary>
		/// The order of this list is the sequence order; layout methods index straight into it, so
		/// each unit's SequenceIndex should equal its position here.
		/// </summary>
		[XmlIgnore]
		public List<CALSARIX.Draw.Chemistry.SequenceUnit> SequenceList = new List<CALSARIX.Draw.Chemistry.SequenceUnit>();
		[XmlIgnore]
		public List<CALSARIX.Draw.Chemistry.OneEndFeature> OneEndFeatureList = new List<CALSARIX.Draw.Chemistry.OneEndFeature>();
		[XmlIgnore]
		public List<CALSARIX.Draw.Chemistry.TwoEndFeature> TwoEndFeatureList = new List<CALSARIX.Draw.Chemistry.TwoEndFeature>();

		/// <summary>Construct a Sequence node.</summary>
		public Sequence() : base(OTYPE) {
			// Every new Sequence, including those made by Clone, starts with the inherited
			// writeToSketch flag off.
			writeToSketch = false;
		}

		/// <summary>Return a clone of this node.</summary>
      public override object Clone() {
			Sequence newObj = new Sequence();
         // CopyProperties adds nothing beyond the base copy, so the unit and feature lists of the
         // clone start empty.
         newObj.CopyProperties(this);  // copy the stuff
         return newObj;                // return the new node
		}


		/// <summary>Copy the properties from the given node to this one.</summary>
      public override void CopyProperties(Node newObj) {
         // A source that is not a Sequence is ignored entirely, so not even base properties are
         // copied.
         if (!(newObj is Sequence)) return;
         base.CopyProperties(newObj);
		}

		/// <summary>Overload to handle SequenceUnits specially.</summary>
		/// <param name="unit">The SequenceUnit to add.</param>
		public void AddSequence(SequenceUnit unit) {
			// A unit already in the list keeps its position; its SequenceIndex is just refreshed
			// below.
			if (!SequenceList.Contains(unit)) {
				SequenceList.Add(unit);
			}
			// AddChild finds the unit already listed, so it only attaches the node and marks label
			// widths stale.
			this.AddChild(unit);
			unit.SequenceIndex =  SequenceList.IndexOf(unit);
		}

		/// <summary>
		/// Add a chain as a child of this sequence.
		/// </summary>
		/// <param name="chain"></param>
		public void AddChain(Chain chain) {
			this.AddChild(chain);
		}
		/// <summary>Override to handle SequenceUnits specially.</summary>
		/// <param name="estrangedChild">The child to remove.</param>
      public override void RemoveChild(Node estrangedChild) {
			// The index is read before removal; every unit after it shifts left by one. For
			// example, removing position 2 of five units turns old positions 3 and 4 into 2 and 3,
			// and the loop refreshes their indices.
			base.RemoveChild(estrangedChild);
			if (estrangedChild is SequenceUnit) {
				int prevIndex = this.SequenceList.IndexOf(estrangedChild as SequenceUnit);
				string unitName = (estrangedChild as SequenceUnit).Name;
				if (this.SequenceList.Contains(estrangedChild as SequenceUnit)) {
					this.SequenceList.Remove(estrangedChild as SequenceUnit);
				}
				if (prevIndex >= 0) {
					for (int i = prevIndex; i < this.SequenceList.Count; i++) {
						SequenceUnit unit = this.SequenceList[i];
						if (unit != null) {
							unit.SequenceIndex = this.SequenceList.IndexOf(unit);
						}
					}
				}
				// Column widths may shrink now, so the next UpdateMaxLabelLengthList call
				// recomputes them.
				this.maxLabelUpdated = false;
			}
			// Runs for any removed child, not only sequence units.
			this.AgeUp();
		}

		/// <summary>Override to handle SequenceUnits specially.</summary>
		/// <param name="newChild">The child to add.</param>
		public override void AddChild(Node newChild) {
			// A unit not yet listed is placed by its own SequenceIndex: 0 appends rather than
			// prepends; an index inside the list inserts there (list of 3, index 1 → position 1);
			// negative or too-large indices append. Other units are not renumbered here.
			base.AddChild(newChild);
			if (newChild is SequenceUnit) {
				SequenceUnit unit = newChild as SequenceUnit;
				if (!this.SequenceList.Contains(unit)) {
					if (unit.SequenceIndex == 0) {
						this.SequenceList.Add(unit);
					} else {
						if (this.SequenceList.Count > unit.SequenceIndex && unit.SequenceIndex >= 0 && unit.SequenceIndex < this.SequenceList.Count) {
							this.SequenceList.Insert(unit.SequenceIndex, unit);
						} else {
							this.SequenceList.Add(unit);
						}
					}
				}
				this.maxLabelUpdated = false;
			}
		}


		/// <summary>Should this object perish after losing the given child?</summary>
		/// <param name="lostChild">A child that went away.</param>
		/// <returns>true if the child should die; false if not.</returns>
		public override bool LostWillToLiveAfterLosingChild(Node lostChild) {
			// The sequence dies only when the lost child was a unit and no unit child remains.
			if (lostChild.TypeName == SequenceUnit.OTYPE && GetChild(SequenceUnit.OTYPE) == null) return true;
			return false;
		}

		/// <summary>
		/// Puts newUnit right after unit, or at the front when unit is null. If unit is non-null
		/// but not listed, nothing is inserted here and AddChild places newUnit by its
		/// SequenceIndex.
		/// </summary>
		public void InsertSequence(SequenceUnit unit, SequenceUnit newUnit) {
			// Done before the insert shifts positions, so abbreviations without an ID (zero or
			// less) get a one-based ID from their unit's current position.
			this.UpdateSeqID();
			if (this.SequenceList.Contains(unit)) {
				int prevIndex = this.SequenceList.IndexOf(unit);
				this.SequenceList.Insert(prevIndex + 1, newUnit);
			} else if (unit == null) {
				this.SequenceList.Insert(0, newUnit);
			}
			this.AddChild(newUnit);
			newUnit.SequenceIndex = this.SequenceList.IndexOf(newUnit);
			// Renumbers everything after the new unit. For example, inserting X after A in A,B,C
			// gives X=1, B=2, C=3.
			for (int i = newUnit.SequenceIndex + 1; i < this.SequenceList.Count; i++) {
				SequenceUnit unit1 = this.SequenceList[i];
				if (unit1 != null) {
					unit1.SequenceIndex = this.SequenceList.IndexOf(unit1);
				}
			}
		}

		private void UpdateSeqID() {
			foreach (SequenceUnit unit in this.SequenceList) {
				if (unit.RelatedAbbrev != null && unit.RelatedAbbrev.SequenceID <= 0) {
					unit.RelatedAbbrev.SequenceID = unit.SequenceIndex + 1;
				}
			}
		}

		/// <summary>
		/// newUnit takes the old unit's slot, so the count and the other indices are unchanged. The
		/// old unit leaves the list but is not detached as a child node here.
		/// </summary>
		public void ReplaceSequence(SequenceUnit unit, SequenceUnit newUnit) {
			if (this.SequenceList.Contains(unit)) {
				int prevIndex = this.SequenceList.IndexOf(unit);
				this.SequenceList.Remove(unit);
				this.SequenceList.Insert(prevIndex, newUnit);
			}
			this.AddChild(newUnit);
			newUnit.SequenceIndex = this.SequenceList.IndexOf(newUnit);
		}


		/// <summary>
		/// Label lookup tries the display name, then the one-letter name, and prefers the
		/// one-letter name when it is non-empty.
		/// </summary>
		public void CreateSequenceUnit(Sgroup seqSg) {
			if (seqSg == null)
				return;

			SequenceUnit unit1 = null;
			Abbreviation abbrev = Sgroup.GetAbbreviationWithDisplayName(seqSg.Text, Sgroup.GetOriginalSuperAtomClassName(seqSg.SuperatomClass), true, seqSg.Molecule);
			if (null == abbrev) {
				abbrev = Sgroup.GetAbbreviationWithOneLetterDisplayName(seqSg.Text, Sgroup.GetOriginalSuperAtomClassName(seqSg.SuperatomClass), true, seqSg.Molecule);
			}
			if (abbrev != null) {
				unit1 = new SequenceUnit(abbrev.OneLetterDisplayName.Length > 0 ? abbrev.OneLetterDisplayName : abbrev.DisplayName);
			} else {
				// Without an abbreviation, text of up to 10 characters or a LINKER class is kept
				// as the label; longer text becomes "?".
				if (seqSg.Text.Length <= 10 || seqSg.SuperatomClass == "LINKER")	//the condition "seqSg.Text.Length <= 10" is to prevent converting abbrev 
					unit1 = new SequenceUnit(seqSg.Text);											//like "Gly-BL_IBA" to "?" in the FBSeqSG which has the collapsed state.									
				else
					unit1 = new SequenceUnit("?");
			}
         
			// The unit is attached to every Molecule ancestor before it is appended to this
			// sequence by AddSequence.
			ArrayList molecules = this.GetParentsOfType(Molecule.OTYPE);
			if (molecules != null) {	//it was always added to tempMolecule before, add it to the parent molecule to support the operations in the fragment window.
				foreach (Molecule parentMolecule in molecules)
					parentMolecule.AddChild(unit1);
			}

			unit1.RelatedAbbrev = seqSg;
			// Modified residues are flagged and aged so they redraw; only MOD classes also get the
			// modified colouring.
			if (seqSg.IsSequenceModified) {
				unit1.ModifiedFlag = true;
				unit1.AgeUp();
				if (seqSg.SuperatomClass.StartsWith("MOD")) {
					unit1.SetModified(); //change the color for one-letter modified amino acids
				}
			}
			this.AddSequence(unit1);
		}


		/// <summary>
		/// Unlike CreateSequenceUnit, the label is always the one-letter name, even if empty. The
		/// fallback is the first character of Text, so Text must be non-empty, and only the nearest
		/// parent Molecule gets the unit.
		/// </summary>
		public void InsertSequenceUnit(Sgroup seqSg, SequenceUnit previousUnit) {
			SequenceUnit unit1 = null;
			Abbreviation abbrev = Sgroup.GetAbbreviationWithDisplayName(seqSg.Text, Sgroup.GetOriginalSuperAtomClassName(seqSg.SuperatomClass), true, seqSg.Molecule);
			if (null == abbrev) {
				abbrev = Sgroup.GetAbbreviationWithOneLetterDisplayName(seqSg.Text, Sgroup.GetOriginalSuperAtomClassName(seqSg.SuperatomClass), true, seqSg.Molecule);
			}
			if (abbrev != null) {
				unit1 = new SequenceUnit(abbrev.OneLetterDisplayName);
			} else {
				unit1 = new SequenceUnit(seqSg.Text[0].ToString());
			}
			
			Molecule mol = this.GetParent(Molecule.OTYPE) as Molecule;
			if (mol != null) {	//it was always added to tempMolecule before, add it to the parent molecule to support the operations in the fragment window.
				mol.AddChild(unit1);
			}

			unit1.RelatedAbbrev = seqSg;
			if (seqSg.IsSequenceModified) {
				unit1.ModifiedFlag = true;
				unit1.AgeUp();
				if (seqSg.SuperatomClass.StartsWith("MOD")) {
					unit1.SetModified(); //change the color for one-letter modified amino acids
				}
			}
			// A null previousUnit puts the new unit at the front.
			this.InsertSequence(previousUnit, unit1);
		}


		/// <summary>
		/// Same label rules as the other InsertSequenceUnit, but the unit is attached to all
		/// Molecule ancestors and always goes to the front.
		/// </summary>
		public void InsertSequenceUnitFront(Sgroup seqSg) {
			SequenceUnit unit1 = null;
			Abbreviation abbrev = Sgroup.GetAbbreviationWithDisplayName(seqSg.Text, Sgroup.GetOriginalSuperAtomClassName(seqSg.SuperatomClass), true, seqSg.Molecule);
			if (null == abbrev) {
				abbrev = Sgroup.GetAbbreviationWithOneLetterDisplayName(seqSg.Text, Sgroup.GetOriginalSuperAtomClassName(seqSg.SuperatomClass), true, seqSg.Molecule);
			}
			if (abbrev != null) {
				unit1 = new SequenceUnit(abbrev.OneLetterDisplayName);
			} else {
				unit1 = new SequenceUnit(seqSg.Text[0].ToString());
			}

			ArrayList molecules = this.GetParentsOfType(Molecule.OTYPE);
			if (molecules != null) {	//it was always added to tempMolecule before, add it to the parent molecule to support the operations in the fragment window.
				foreach (Molecule parentMolecule in molecules)
					parentMolecule.AddChild(unit1);
			}

			unit1.RelatedAbbrev = seqSg;
			if (seqSg.IsSequenceModified) {
				unit1.ModifiedFlag = true;
				unit1.AgeUp();
				if (seqSg.SuperatomClass.StartsWith("MOD")) {
					unit1.SetModified(); //change the color for one-letter modified amino acids
				}
			}

			this.InsertSequence(null, unit1);
		}


		public void InsertSequenceUnit(Sgroup newAbbrev, Sgroup abbrev1) {
			SequenceUnit unit;
			
			// Single-character text is used as the label without an abbreviation lookup. This
			// overload also sets no modification flags.
			if (newAbbrev.Text.Length == 1) {
				unit = new SequenceUnit(newAbbrev.Text[0].ToString());
			} else {
				Abbreviation abbrev = Sgroup.GetAbbreviationWithDisplayName(newAbbrev.Text, Sgroup.GetOriginalSuperAtomClassName(newAbbrev.SuperatomClass), true, newAbbrev.Molecule);
				if (null == abbrev) {
					abbrev = Sgroup.GetAbbreviationWithOneLetterDisplayName(newAbbrev.Text, Sgroup.GetOriginalSuperAtomClassName(newAbbrev.SuperatomClass), true, newAbbrev.Molecule);
				}
				if (abbrev != null) {
					unit = new SequenceUnit(abbrev.OneLetterDisplayName);
				} else {
					unit = new SequenceUnit(newAbbrev.Text[0].ToString());
				}
			}
			
			ArrayList molecules = this.GetParentsOfType(Molecule.OTYPE);
			if (molecules != null) {	//it was always added to tempMolecule before, add it to the parent molecule to support the operations in the fragment window.
				foreach (Molecule mol in molecules)
					mol.AddChild(unit);
			}
			
			unit.RelatedAbbrev = newAbbrev;
			// The previous unit is the SequenceUnit ancestor of abbrev1. When there is none, the
			// new unit is appended, not put at the front.
			SequenceUnit previousUnit = abbrev1 == null ? null : abbrev1.GetParent(SequenceUnit.OTYPE) as SequenceUnit;
			if (previousUnit != null) {
				this.InsertSequence(previousUnit, unit);
			} else {
				this.AddSequence(unit);
			}
		}


		public void SortSequence() {
			if (this.SequenceList.Count > 0) {
				// Orders by SequenceIndex without reassigning indices. List.Sort is unstable, so
				// units with equal indices may end up in either order.
				this.SequenceList.Sort(new SequenceUnitComparer());
			}
		}

		/// <summary>
		/// One-based line in a wrapped layout: with wrap 10, index 25 gives 25/10+1 = 3 and index 7
		/// gives 1. A wrap of zero or less means a single line, and an unlisted unit gives -1.
		/// </summary>
		public int GetLineNumber(SequenceUnit unit, int wrapLength) {
			int seqIndex = this.SequenceList.IndexOf(unit);
			if (seqIndex < 0)
				return -1;
			if (wrapLength > 0 && wrapLength <= seqIndex)
				return (seqIndex / wrapLength + 1);
			else
				return 1;
		}

		public int GetColNumber(SequenceUnit unit, int wrapLength) {
			int seqIndex = this.SequenceList.IndexOf(unit);
			if (seqIndex < 0)
				return -1;
			if (this.GetLineNumber(unit, wrapLength) != 1 && wrapLength > 0) {
				return seqIndex % wrapLength;
			}
			return seqIndex;
		}

		public SequenceUnit FindSequenceUnitAt(int lineNo, int colNo, int wrapSize) {
			if (((lineNo - 1) * wrapSize + colNo) < this.SequenceList.Count)
				return this.SequenceList[(lineNo - 1) * wrapSize + colNo];
			return null;
		}

		/// <summary>
		/// One boxed int per column: the character width of the widest label in that column, with a
		/// minimum of 1.
		/// </summary>
		private ArrayList maxLabelLengthList;
		/// <summary>
		/// Cleared whenever units are added or removed; UpdateMaxLabelLengthList recomputes once
		/// and sets it again.
		/// </summary>
		public bool maxLabelUpdated = false;

		public ArrayList GetMaxLabelLengthList(int wrapLength) {
			if (this.SequenceList.Count > 0) {
				if (this.maxLabelLengthList == null)
					this.maxLabelLengthList = new ArrayList();
				// Recomputes only when the column count differs from wrapLength. With the same
				// wrap length the cached widths are returned even if units changed. An empty
				// sequence clears the list, or returns null if the list was never made.
				if ((this.maxLabelLengthList != null) && (this.maxLabelLengthList.Count != wrapLength)) {
					if (this.maxLabelLengthList.Count > wrapLength) {
						this.maxLabelLengthList.RemoveRange(wrapLength, this.maxLabelLengthList.Count - wrapLength);
					}
					// Each column is reset to width 1 before the scan widens it.
					for (int i = 0; i < wrapLength; i++) {
						if (i < this.maxLabelLengthList.Count) {
							this.maxLabelLengthList[i] = 1;
						} else {
							this.maxLabelLengthList.Add(1);
						}
					}
					int seqColNo = 0;
					string unitName;
					for (int i = 0; i < this.SequenceList.Count; i++) {
						SequenceUnit unit = this.SequenceList[i];
						seqColNo = this.GetColNumber(unit, wrapLength);
						// Greek symbol names become single Unicode characters, and the formatting
						// markers are stripped, so only visible characters count.
						unitName = CALSARIX.Draw.Utils.GreekAlphabet.ReplaceSymbolWithUnicode(unit.Name);
						unitName = unitName.Replace("\\s", "").Replace("\\S", "").Replace("\\n", "").Replace("^", "");
						// Widths only grow and are capped at 10, with one more for a mutated
						// label. For example, "Ala" and "Lys(Ac)" in one column give 7, and a
						// 12-character name gives 10.
						if (unitName.Length > (int)this.maxLabelLengthList[seqColNo]) {
							this.maxLabelLengthList[seqColNo] = Math.Min(unitName.Length, 10);
							if (unit.MutatedLabel != string.Empty) {
								this.maxLabelLengthList[seqColNo] = (int)this.maxLabelLengthList[seqColNo] + 1;
							}
						}
					}
				}
			} else if (this.maxLabelLengthList != null) {
				this.maxLabelLengthList.Clear();
			}
			return maxLabelLengthList;
		}

		/// <summary>
		/// Reuses the existing column count as the wrap length, so it cannot change the number of
		/// columns. The flag is set even when nothing was recomputed.
		/// </summary>
		public void UpdateMaxLabelLengthList() {
			if (this.maxLabelUpdated)
				return;
			if ((this.maxLabelLengthList != null) && (this.SequenceList.Count > 0) && (this.maxLabelLengthList.Count > 0)) {
				int wrapLength = this.maxLabelLengthList.Count;
				for (int i = 0; i < wrapLength; i++) {
					this.maxLabelLengthList[i] = 1;
				}
				int seqColNo = 0;
				string unitName;
				for (int i = 0; i < this.SequenceList.Count; i++) {
					SequenceUnit unit = this.SequenceList[i];
					seqColNo = this.GetColNumber(unit, wrapLength);
					unitName = CALSARIX.Draw.Utils.GreekAlphabet.ReplaceSymbolWithUnicode(unit.Name);
					unitName = unitName.Replace("\\s", "").Replace("\\S", "").Replace("\\n", "").Replace("^", "");
					if (unitName.Length > (int)this.maxLabelLengthList[seqColNo]) {
						this.maxLabelLengthList[seqColNo] = Math.Min(unitName.Length, 10);
						if (unit.MutatedLabel != string.Empty) {
							this.maxLabelLengthList[seqColNo] = (int)this.maxLabelLengthList[seqColNo] + 1;
						}
					}
				}
			}
			this.maxLabelUpdated = true;
		}

		public static void RestorePositionFromData(Sgroup posData) {
			if (posData == null)
				return;
			if (posData.AtomCount > 0) {
				// Scans atoms from last to first and moves only the first sequence it finds to
				// DataCoord.
				for (int i = posData.AtomCount - 1; i >= 0; i--) {
					Sgroup seq_sg = (posData.Atoms[i] as Atom).GetSequenceParent();
					if (seq_sg != null) {
						Sequence seq = seq_sg.RelatedSeqUnit != null ? seq_sg.RelatedSeqUnit.Sequence : null;
						if (seq != null) {
							seq.Xyz = posData.DataCoord;
							break;
						}
					}
				}
			}
		}

		public class SequenceUnitComparer : IComparer<SequenceUnit> {
			public int Compare(SequenceUnit o1, SequenceUnit o2) {
				// Subtraction gives ascending SequenceIndex order.
				return o1.SequenceIndex - o2.SequenceIndex;
			}
		}

		public class SequenceUnitListComparer : IComparer {
			int IComparer.Compare(Object x, Object y) {
				// Anything that is not a SequenceUnit compares equal.
				if (!(x is SequenceUnit) || !(y is SequenceUnit)) return 0;
				return (x as SequenceUnit).SequenceIndex - (y as SequenceUnit).SequenceIndex;
			}
		}
		public static void MergeSequenceID(Sequence seq1, Sequence seq2) {
			MergeSequenceID(seq1, seq2, false);
		}

		public static void MergeSequenceID(Sequence seq1, Sequence seq2, bool followOrder) {
			Sequence seqFirst = null;
			Sequence seqSecond = null;
			// The first sequence is seq1 when followOrder is set or seq1 is non-empty and
			// collapsed at the left end, otherwise seq2 when it is. Failing both, it falls back to
			// seq1.
			if (followOrder || seq1.SequenceList.Count > 0 && seq1.IsLeftEmpty()) {

				seqFirst = seq1;
				seqSecond = seq2;
			}
			else if (seq2.SequenceList.Count > 0 && seq2.IsLeftEmpty()) {
				seqFirst = seq2;
				seqSecond = seq1;
			} else {
				seqFirst = seq1;
				seqSecond = seq2;
			}
			// Every unit in both sequences must have a RelatedAbbrev, as it is read without a null
			// check.
			int maxID = 0;
			if (seqFirst.SequenceList.Count > 0){
				foreach (SequenceUnit sUnit in seqFirst.SequenceList) {
					if (sUnit.RelatedAbbrev.SequenceID > maxID) {
						maxID = sUnit.RelatedAbbrev.SequenceID;
					}
				}
			}
			if (seqSecond.SequenceList.Count > 0) {
				foreach (SequenceUnit sUnit in seqSecond.SequenceList) {
					// Shifts the second sequence's IDs past the first's: first maximum 5 and
					// second IDs 1, 2, 3 become 7, 8, 9.
					sUnit.RelatedAbbrev.SequenceID += maxID + 1;
				}
			}
		}

		public override void Translate(double dx, double dy) {
			Point3d where = this.Xyz;
			where.Translate(dx, dy);
			// The undo event is raised with the offsets before the new position is stored.
			if (Node.UNDOABLE && this.Undoable) undoManager.FireTranslationEvent(this, dx, dy, 0);
			this.Xyz = where;
			// Units and chains are drawn relative to the sequence, so they are aged as well.
			this.AgeUpUnits();
		}
		public override void Translate(double dx, double dy, double dz) {
			Point3d where = this.Xyz;
			where.Translate(dx, dy, dz);
			if (Node.UNDOABLE && this.Undoable) undoManager.FireTranslationEvent(this, dx, dy, dz);
			this.Xyz = where;
			this.AgeUpUnits();
		}

		private void AgeUpUnits() {
			foreach (SequenceUnit unit in this.SequenceList) {
				unit.AgeUp();
			}
			//    chains
			ArrayList chains = this.GetChildrenOfType(Chain.OTYPE);
			if (chains != null) {
				foreach (Chain chain in chains) {
					chain.AgeUp();
				}
			}
			this.AgeUp();
		}
		/// <summary>
		/// Joins unit names with single spaces, for example "A G Lys". An empty sequence gives an
		/// empty string.
		/// </summary>
		public string GetSequenceString() {
			string str = string.Empty;
			if (SequenceList.Count > 0) {
				foreach (SequenceUnit unit in SequenceList) {
					str += unit.Name + " ";
				}
			}
			return str.Trim();
		}

		/// <summary>
		/// Chains are initialised first, then one-end features.
		/// </summary>
		public void Initialize() {
			ArrayList chains = this.GetChildrenOfType(Chain.OTYPE);
			if (chains != null) {
				foreach (Chain chain in chains)
					chain.Initialize();
			}			

			foreach(OneEndFeature oef in OneEndFeatureList)
				oef.Initialize();
		}

		/// <summary>
		/// Returns a list of fragment objects to which the units belong
		/// </summary>
		/// <returns></returns>
		public ArrayList GetFragments() {
			// Distinct fragments in order of first appearance; units without an abbreviation or
			// fragment are skipped.
			ArrayList fragments = new ArrayList();
			if (this.SequenceList != null) {
				foreach (SequenceUnit unit in this.SequenceList) {
					if (unit != null && unit.RelatedAbbrev != null ) {
						Fragment fr = unit.RelatedAbbrev.Fragment;
						if (fr != null && !fragments.Contains(fr)) {
							fragments.Add(fr);
						}
					}
				}
			}
			return fragments;
		}
		public static bool IsDifferentSequence(Sgroup sg0, Sgroup sg1) {
			bool difSeq = false;
			// True only when both Sgroups have units and those units belong to different
			// sequences; any missing link gives false.
			if (sg0 != null && sg1 != null && sg0.RelatedSeqUnit != null && sg1.RelatedSeqUnit != null && sg0.RelatedSeqUnit.Sequence != sg1.RelatedSeqUnit.Sequence)
				difSeq = true;
			return difSeq;
		}
		///<summary>Determines if the sequence was collapsed at the left end</summary>
		public bool IsLeftEmpty() {
			// True when the first unit's abbreviation has no previous abbreviation or the previous
			// one is a leaving group. An empty sequence, or a first unit without an abbreviation,
			// gives false.
			if (SequenceList.Count > 0) {
				SequenceUnit unit = SequenceList[0];
				if (unit.RelatedAbbrev != null) {
					Sgroup sg = unit.RelatedAbbrev.GetAbbrevPrevious();
					if (sg == null || sg.IsLeavingGroup()) {
						return true;
					}
				}
			}
			return false;
		}
	}
}
