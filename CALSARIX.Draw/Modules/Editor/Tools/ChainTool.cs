/*
 * Draws a zigzag chain of single-bonded atoms from a start atom to the mouse position, as the
 * editor's chain tool. A press on an atom, a one-atom Sgroup or empty canvas picks or creates the
 * start atom, opens the "add chain" undo block and resets the drag state through StartEditing.
 * Each drag calls BuildChain, which discards the atoms from the previous drag step and rebuilds
 * the chain to the cursor, reusing nearby atoms and showing a count label. Release merges
 * fragments joined by snapped atoms and rechecks rings, stereo, valence, sequence attachments and
 * selection before closing the undo block. The picked fields, the newAtoms/newBonds/newFrags lists
 * and lastChainAngle/negateNormal carry state from press through drag to release.
 */
#region Using

using System;
using System.Collections;
using System.Drawing;
using System.Windows.Forms;

using CALSARIX.Draw.Foundation;
using CALSARIX.Draw.Chemistry;
using CALSARIX.Draw.Chemistry.IO;
using CALSARIX.Draw.Nodes;
using CALSARIX.Draw.Rendering;
using CALSARIX.Draw.Utils;

#endregion 

namespace CALSARIX.Draw.Modules.Editor.Tools {
	/// <title>ChainTool</title>
	/// <para>
	/// ButtonToggle for EditorToolId.CHAIN.
	/// </para>
	[System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
	public class ChainTool:EditorTool {
		//
		// constructors
		
		public ChainTool(GenericEditorModule editor, Widget w):base(editor, w){
			// cos30 sets the step along the drag direction and cos60 the sideways offset, so each
			// zigzag bond keeps the full bond length; the instance constructor refills these
			// static fields.
			cos30=Math.Cos(DrawUtil.DegreesToRadians(30));
			cos60=Math.Cos(DrawUtil.DegreesToRadians(60));
		}

		//
		// public methods
		//

		override public NodeProperty[] HandledObjectTypes{
			get { return toolObjectTypes; }
		}

		override public bool MousePressed(MouseEventArgs e, CanvasObject canvasObject){
			// Ignore the right mouse button. We will never start an valid operation with the right mouse button.
			if (e.Button == MouseButtons.Right){
				Editor.UnselectAll();
				return true;
			}

			if (Editor.CheckForReagentFragment(pickedAtom)) {
				return false;
			}
			
			// Only the rendered atom is vetted here; a press on a bond or Sgroup goes straight to
			// the base handler.
			Atom atom = canvasObject.GetRenderedAtom();
			if(atom != null){
				ArrayList apSgroupParents = atom.GetParentsOfType(AttachmentPointSgroup.OTYPE);
				Sgroup	sequenceParent = atom.GetSequenceParent();
				Sgroup	leavingParent = atom.GetLeavingSgroupParent();
				// A chain may not start from a multi-end atom, or from an atom that has an attachment
				// point parent. Clearing the picked state makes later drags do nothing.
				if (atom.MultiEndAtom || (apSgroupParents != null && apSgroupParents.Count > 0)) { // First atom is hydrogen or attachment point atom
					pickedAtom = null;
					pickedBond = null;
					pickedFragment = null;
					pickedMolecule = null;
					return true;
				}
			}

			base.MousePressed(e, canvasObject);
			// When no atom was picked after the base handler, a one-atom Sgroup under the cursor
			// supplies the start atom, its molecule and its fragment.
			if (pickedAtom == null) {
				Sgroup sgroup = canvasObject.GetRenderedSgroup();
				if (sgroup != null) {
					if (sgroup.AtomCount == 1) {
						pickedAtom = sgroup.Atoms[0] as Atom;
						pickedMolecule = pickedAtom.Molecule;
						pickedFragment = pickedAtom.Fragment;
					}
				}
			}
			Editor.UnselectAll();
			// The undo block opened here stays open across the drags and is closed in
			// MouseReleased.
			if(Editor!=null) Editor.BeginUndoBlock("add chain");
			
			// in case the object is not a atom (but a bond) we must explicitly set the fragment of the picked atom.
			if (atom != null) {
				// Overrides the fragment set above, so a pressed atom always takes its own
				// Fragment parent.
				pickedFragment = (Fragment)(atom.GetParent(Fragment.OTYPE));
			}
			
			if (pickedBond==null){ //this is a chain tool, so the picked Bond is never used.
				StartEditing(e, (MoleculeRenderer)canvasObject.TheCanvas);
			}
			return true;
		}

		override public bool MousePressed(MouseEventArgs e, Canvas canvas){
			if (e.Button == MouseButtons.Right ){
				return true;
			}
				
			base.MousePressed(e, canvas);
			// A press on empty canvas has no start atom, so StartEditing creates one at the
			// cursor.
			pickedAtom=null;
			Editor.UnselectAll();
			if(Editor!=null) Editor.BeginUndoBlock("add chain");
			StartEditing(e, (MoleculeRenderer)canvas);
			return true;
		}

		public virtual void StartEditing(MouseEventArgs e, MoleculeRenderer renderer){
			if(pickedAtom==null){
				// Screen pixels are turned into molecule coordinates before the first atom is
				// placed.
				Point3d pos = new Point3d(renderer.objectx(e.X),renderer.objecty(e.Y));
				Molecule mol = renderer.Molecule;
				CreateFirstAtom(mol, pos);
			}else{
				// Lets BuildChain leave the start atom out of the counter when it already existed.
				firstAtomCreated=false;				
			}
			atomsAddedCount=0;
			// -1000 lies far below any real angle, so the first CalculateChainNormalVector call
			// always counts as an angle change and sets negateNormal from it.
			lastChainAngle = -1000;
			negateNormal = false;
		}

		public virtual void CreateFirstAtom(Molecule molecule, Point3d position){
			Atom atom= new Atom(Editor);
			// A fresh Fragment holds the lone atom; bonds built later from it are added to this
			// same fragment.
			pickedFragment = new Fragment();
			atom.Xyz=position;
			pickedAtom=atom;
			pickedFragment.AddChild(atom);
			molecule.AddChild(pickedFragment);
			molecule.AddChild(atom);
			pickedMolecule=molecule;
			firstAtomCreated=true;
		}

		public override bool KeyDown(KeyEventArgs ev, Canvas canvas){
			 // Arrow keys go to the editor's move handler first; other keys fall through to the
			 // base tool.
			 return Editor.MoveWithArrowKey(ev, canvas) || base.KeyDown(ev, canvas);
		}

		public override bool KeyDown(KeyEventArgs ev, CanvasObject canvasObj){
			CanvasObject focusCanvasObj = canvasObj;
			Canvas renderer = focusCanvasObj.TheCanvas;

			// Body editor gets inactive after using arrow keys fix.
			if(renderer != null){
				// Forwards to the canvas overload so arrow keys act the same whether a canvas or
				// an object under it has focus.
				return KeyDown(ev, renderer);
			} 
			return base.KeyDown(ev, canvasObj);
		}

		override public bool MouseDragged(MouseEventArgs e, Canvas canvas){
			//Do not respond for right mouse button.
			if (e.Button == MouseButtons.Right){
				return false;
			}
			Point3d currentPosition=new Point3d(canvas.objectx(e.X),canvas.objecty(e.Y));
			BuildChain((MoleculeRenderer)canvas,currentPosition);
			return true;
		}

		override public bool MouseDragged(MouseEventArgs e, CanvasObject o){
			//Do not respond for right mouse button.
			if (e.Button == MouseButtons.Right){
				return false;
			}
			// A drag that starts on an object builds the chain in exactly the same way as one on
			// the canvas.
			return MouseDragged(e, o.TheCanvas);
		}

		/// <summary>
		/// Picks the side of the zigzag's first offset from the direction the drag is turning, so
		/// the chain bends toward the way the cursor moved.
		/// </summary>
		public virtual Point3d CalculateChainNormalVector(Point3d chainVector){
			// Atan2 is given (x, y), so the angle is measured from the y axis.
			double degrees=DrawUtil.RadiansToDegrees(Math.Atan2(chainVector.x,chainVector.y));
			chainVector.SnapToAngle(Math.PI/12);
			// The normal comes from the direction snapped to 15-degree steps, so the offset side
			// stays steady while the cursor wobbles.
			Point3d normalVector =	Point3d.NormalToLine(chainVector.x,chainVector.y);
			//Why 180 degree. It must to be calculated as the angular difference between the angles.  
			if (Math.Abs(degrees-lastChainAngle)>180){
				if(degrees<lastChainAngle)
					degrees=degrees+360;
				else
					degrees=degrees-360;
			}
			// Turns of 2 degrees or less keep the previous side, which stops the zigzag from
			// flipping while the drag barely moves.
			if (Math.Abs(degrees-lastChainAngle)>2){
				//Angle changed we can negate the normal
				if (degrees<lastChainAngle)
					negateNormal=true;
				else
					negateNormal=false;
				lastChainAngle=degrees;
			}
			if (lastChainAngle<-360){
				lastChainAngle=degrees;
			}
			if (negateNormal){
				// no-op                  
			}else{
				// A drag that turns toward larger angles keeps negateNormal false, so the normal
				// is flipped to the other side.
				normalVector.Negate();
			}
			return normalVector;
		}

		public virtual void BuildChain(MoleculeRenderer renderer,Point3d currentPosition){
			if(pickedAtom==null){
				return;
			}
			if (Editor.CheckForReagentFragment(pickedAtom)) {
				return;
			}
			//first remove the last atoms generated
			RemoveLastGeneratedAtoms();
			double bondLength=renderer.ObjectLength;
			if (!Editor.prefs.SproutBondsAtStandardBondLength) {
				Fragment pickedFragment = pickedAtom.Fragment;
				if (pickedFragment != null && pickedFragment.Bonds != null) {
					// With the preference off, new bonds match the fragment's most common bond
					// length instead of the renderer's standard length.
					bondLength = pickedFragment.ModeBondLength;
				}
			}
			Point3d chainVector=Point3d.UnitVector(pickedAtom.Xyz,currentPosition);
			Point3d chainNormal=CalculateChainNormalVector(chainVector);
			double distance=currentPosition.Distance(pickedAtom.Xyz);
			chainVector.Scale(bondLength*cos30);
			chainNormal.Scale(bondLength*cos60);
			// The count is the whole number of axial steps that fit; with bond length 1 the step
			// is 0.866, so a 3-unit drag gives 3 atoms.
			atomsAddedCount=(int)(distance/chainVector.Length);
			newAtoms=new ArrayList();
			newBonds=new ArrayList();

			Bond newBond=null;
			Atom prevAtom=pickedAtom;
			bool firstOffset=true;
			// Odd-numbered atoms are pushed sideways by half a bond length and even ones stay on
			// the axis; each bond is then sqrt(0.866² + 0.5²) = 1 bond length.
			for(int i=1;i<=atomsAddedCount;i++){
				Atom newAtom=null;
				Atom nearestAtom=null;
				Point3d newVector=new Point3d(pickedAtom.Xyz.x+i*chainVector.x,pickedAtom.Xyz.y+i*chainVector.y,pickedAtom.Xyz.z+i*chainVector.z);
				if (firstOffset){
					newVector.Add(chainNormal);
				}
				firstOffset=!firstOffset;
				// A new position within half a bond length of an existing atom reuses that atom,
				// so a chain can close onto existing structure.
				nearestAtom=pickedMolecule.FindNearestAtomWithin(newVector,0.5*bondLength);
				if (nearestAtom==null){
					newAtom=new Atom(Editor);
					newAtom.Xyz=newVector;
					if(pickedFragment!=null)
						pickedFragment.AddChild(newAtom);
					pickedMolecule.AddChild(newAtom);
					newAtoms.Add(newAtom);
				} else{
					newAtom=nearestAtom;
					ArrayList apSgroupParents = newAtom.GetParentsOfType(AttachmentPointSgroup.OTYPE);
					if (apSgroupParents != null && apSgroupParents.Count > 0) {
						// Stops building at the first attachment-point atom; the atoms and bonds
						// made before it stay in place and no count label is shown.
						return;// You are not allowed to add bonds to attachment point atoms.
					}
					Fragment movedAtomFragment=(Fragment)nearestAtom.GetParent(Fragment.OTYPE);
					if(newFrags==null) newFrags=new ArrayList();
					// The reused atom's fragment is remembered so MouseReleased can merge it into
					// the chain's fragment.
					if(!newFrags.Contains(movedAtomFragment)) newFrags.Add(movedAtomFragment);
				}
				// The bond is skipped when the reused atom is already bonded to the previous atom,
				// so no duplicate bond is made.
				if(!newAtom.HasBondToAtom(prevAtom)){
					newBond= new Bond(prevAtom,newAtom,Bond.BondTypeEnum.SINGLE,pickedMolecule.UndoableEditListener);
					pickedMolecule.AddChild(newBond);
					pickedFragment.AddChild(newBond);
					newBonds.Add(newBond);
				}
				prevAtom=newAtom;
			}
			if (prevAtom!=null){//last atom
				// When the start atom was created by this drag it is counted as well; with 3 built
				// atoms the label shows 4.
				if(firstAtomCreated) atomsAddedCount++;
				addAtomsAddedLabel(renderer, prevAtom.Xyz, chainVector);
			}

			// update sequence hints
			ArrayList parentSgroups = pickedAtom.GetAbbrevSgroupParents();
			if(parentSgroups != null){
				foreach ( Sgroup sg in parentSgroups ){
					// Sequence-modified abbreviation groups keep their connecting bond as it is.
					if(!sg.IsSequenceModified) sg.UpdateConnectingBond();
				}
			}
		}

		override public bool MouseReleased(MouseEventArgs e, Canvas canvas){
			//Do not respond for right mouse button.
			if (e.Button == MouseButtons.Right){
				return false;
			}

			if (pickedFragment!=null){
				// An empty picked fragment is destroyed.
				if (pickedFragment.AtomCount==0){
					pickedFragment.Destroy();
				}else{
					if(newFrags!=null){//because of snap to existing atom
						// A remembered fragment is merged into the chain's fragment when any of
						// its atoms is bonded to an atom of the picked fragment.
						for(int i=newFrags.Count-1;i>=0;i--){
							Fragment fragment=(Fragment)newFrags[i];
							if(fragment!=null){
								ArrayList atomsChildOfFragment=fragment.GetChildrenOfType(Atom.OTYPE);
								if(atomsChildOfFragment!=null){
									for(int atomNum=0;atomNum<atomsChildOfFragment.Count;atomNum++){
										Atom atomChildOfFragment=(Atom)atomsChildOfFragment[atomNum];
										if(atomChildOfFragment != null){
											ArrayList atomsChildOfPickedFragment=pickedFragment.GetChildrenOfType(Atom.OTYPE);
											if(atomsChildOfPickedFragment!=null){
												for(int j=0;j<atomsChildOfPickedFragment.Count;j++){
													Atom atom=(Atom)atomsChildOfPickedFragment[j];
													if(atomChildOfFragment.HasBondToAtom(atom)){
														Fragment.AddFragment(pickedFragment,fragment);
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
			// The count label exists only while dragging.
			RemoveAtomsAddedLabel();

			// Find rings in the molecule
			if(pickedMolecule!=null){
				pickedMolecule.FindRings();
				pickedMolecule.MakeRingsAromatic();
			}
			// Valence check
			ICollection exceededValenceAtoms = null;
			if(Editor!=null){
				ArrayList atomsToCheckForExceededValence=null;
				if (newBonds!=null && newBonds.Count>0){
					// Valence is checked on the new bonds, the new atoms and the start atom; the
					// start atom is added only once.
					atomsToCheckForExceededValence=new ArrayList(newBonds);
					if (newAtoms!=null && newAtoms.Count>0){
						atomsToCheckForExceededValence.AddRange(newAtoms);
					}
				}else if (newAtoms!=null && newAtoms.Count>0){
					atomsToCheckForExceededValence= new ArrayList(newAtoms);
				}
				if(pickedAtom!=null){
					if(atomsToCheckForExceededValence==null) atomsToCheckForExceededValence=new ArrayList();
					if(!atomsToCheckForExceededValence.Contains(pickedAtom)) {
						atomsToCheckForExceededValence.Add(pickedAtom);
					}
				}
				exceededValenceAtoms=atomsToCheckForExceededValence==null?null:Editor.GetExceededValenceAtoms(atomsToCheckForExceededValence);
			}
			if(newBonds!=null && newBonds.Count >0){
				ArrayList atoms=new ArrayList();
				foreach (object obj in newBonds){
					Bond bond = (Bond) obj;
					// Each atom touched by a new bond gets one stereo check, even when it ends
					// several new bonds.
					foreach (Atom atom in bond.Atoms){
						if(!atoms.Contains(atom)) atoms.Add(atom);
					}
				}
				if (atoms != null){
					foreach (object obj in atoms){
						Atom atom = (Atom) obj;
						atom.CheckStereoStatus();
					}
				}
			}
			
			// update potential sequence connection info
			if(pickedAtom!=null && newBonds!=null && newBonds.Count >0){
				Bond almostNewBond = null;
				// The first new bond holding the start atom is the one that joins the chain to it,
				// so both ends' abbreviation groups update their attachment info from that bond.
				foreach(Bond bond in newBonds){
					if(bond.HasChild(pickedAtom)){
						almostNewBond=bond;
						break;
					}
				}
				if(almostNewBond!=null){
					Sgroup parentSgroup = pickedAtom.GetAbbrevSgroupParent();
					if(parentSgroup!=null){
						Sgroup.UpdateSequenceStructure(parentSgroup, Editor.Molecule.Sgroups, Editor.Molecule); // update sequence structure
						parentSgroup.UpdateAttachmentInfoFrom(pickedAtom, almostNewBond, true);
					}
					Atom otherAtom = almostNewBond.GetOtherAtom(pickedAtom);
					if(otherAtom!=null) {
						Sgroup otherSgroup = otherAtom.GetAbbrevSgroupParent();
						if(otherSgroup!=null){
							otherSgroup.UpdateAttachmentInfoFrom(otherAtom, almostNewBond, true);
						}
					}
				}
				if(pickedAtom.GetSequenceParent() != null)
				{
					pickedAtom.SetSgroupChangedFlagExplicitely();
				}

			}
			
			// Puts the last new bond and the last new atom in the selection; when no atom was
			// added, a start atom created on press is selected instead.
			if(((MoleculeRenderer)canvas).Preferences.SelectLastDrawnItems) {
				canvas.UpdateContents();
				if (newBonds !=null && newBonds.Count >= 1){
					int count = newBonds.Count;
					Bond newBond = (Bond) newBonds[count - 1];
					Editor.SelectObject(newBond);
				}
				// select the new atom.
				if (newAtoms !=null && newAtoms.Count >= 1){
					int count = newAtoms.Count;
					Atom newAtom = (Atom) newAtoms[count - 1];
					Editor.SelectObject(newAtom);
				}
				else if(firstAtomCreated && pickedAtom != null)
				{
					Editor.SelectObject(pickedAtom);
				}
			}
			Editor.Renderer.Refresh();
			// The valence change below happens after the undo block is closed, so it is not part
			// of the "add chain" step.
			if(Editor!=null) Editor.EndUndoBlock();
			if (exceededValenceAtoms != null && exceededValenceAtoms.Count>0){
				//iterate over atoms and reset valence check for all.
				foreach (object obj in exceededValenceAtoms){
					if (obj is Atom) {
						Atom atom=(Atom)obj;
						// Each flagged atom's valence check is reset and run again, so only atoms
						// still over their valence go to DoValenceChange.
						atom.ResetValenceCheck();
					}
				}
				exceededValenceAtoms=Editor.GetExceededValenceAtoms(exceededValenceAtoms);
				if (exceededValenceAtoms!= null && exceededValenceAtoms.Count>0){
					Editor.DoValenceChange(exceededValenceAtoms);
				}
			}

			//remove atom coordinates as they will not get updated when the template appears
			if(Editor.Molecule.IsAModel && newBonds != null && newBonds.Count > 0){
				ArrayList fragments = new ArrayList(1);
				// The fragment holding the first new bond is passed on to have its original
				// coordinates removed.
				fragments.Add( ((Node)newBonds[0]).GetParent(Fragment.OTYPE) );
				Editor.RemoveOriginalCoords(fragments);
			}
			
			return true;
		}

		override public bool MouseReleased(MouseEventArgs e, CanvasObject o){
			//Do not respond for right mouse button.
			if (e.Button == MouseButtons.Right){
				return false;
			}
			
			Bond originalBond = o.GetRenderedBond();
			// A press and release on the same bond counts as a click: the chain's undo block is
			// dropped and the click is handled by the single bond tool.
			if (pickedBond!=null && pickedBond==originalBond){//click on bond
				Editor.AbortUndoBlock();
				 ((SingleBondTool)Editor.GetTool(typeof(SingleBondTool),true)).ClickOnBond(pickedBond);
				Editor.EndUndoBlock();
				Editor.Renderer.Refresh();
				ICollection exceededValenceAtoms=Editor.GetExceededValenceAtoms(pickedBond);
				if(exceededValenceAtoms!=null && exceededValenceAtoms.Count>0)
					Editor.DoValenceChange(exceededValenceAtoms);

				// update sequence
				if(pickedBond.AtomCount>0){
					// Atoms of the clicked bond that belong to a sequence are flagged as changed.
					foreach ( Atom atom in pickedBond.Atoms ){
						if(atom.GetSequenceParent()!=null)
						{
							atom.SetSgroupChangedFlagExplicitely();
						}
					}
				}
				
				return true;
			}
			return MouseReleased(e, o.TheCanvas);
		}

		public virtual void addAtomsAddedLabel(MoleculeRenderer renderer, Point3d currentPos, Point3d direction){
			//add atoms total count label
			RemoveAtomsAddedLabel();
			if(atomsAddedCount > 0){
				double bondLength = renderer.ObjectLength;
				Point3d  p = new Point3d(direction);
				// The label sits half a chain step beyond the last atom, along the drag direction.
				p.Scale(0.5);
				p.Add(currentPos);
				float fontSize=(Editor.Renderer).TemporaryUserFeedbackFontSize;
				// Dividing by the zoom keeps the label at the same on-screen size at any zoom.
				fontSize=fontSize/(Editor.Renderer).MatrixHelper.ControlZoom;
				atomsAddedLabel = new CanvasText(
					p.x, 
					p.y,
					fontSize,
					renderer, 
					string.Empty + atomsAddedCount, 
					CanvasText.Center, 
					FontFamily.GenericSansSerif,
					FontStyle.Regular,
					(Editor.Renderer).TemporaryUserFeedbackFontColor);
				renderer.Add(atomsAddedLabel);
			}
		}

		public virtual void RemoveAtomsAddedLabel(){
			// Destroys the previous label, so at most one count label is shown while dragging.
			if(atomsAddedLabel!=null) atomsAddedLabel.Destroy();
		}

		override public bool Init(){
			MoleculeRenderer renderer = Editor.Renderer;
			Editor.UnselectAll(); 
			if (renderer!=null){
				renderer.UpdateContents();
				renderer.Refresh();
			}
			return true;
		}

		override public bool ObjectEntered(MouseEventArgs e, CanvasObject canvasObject){
			Sgroup sgroup = canvasObject.GetRenderedSgroup();
			// Only single abbreviations are highlighted through the base handler; multi-end atoms
			// have their highlight cleared, and other objects return false.
			if( sgroup != null && sgroup.IsSingleAbbreviation()){
				Highlighting=true;
				return base.ObjectEntered(e, canvasObject); // handles highlighting
			}else{
				// check for terminal multiend atoms
				Atom atom = canvasObject.GetRenderedAtom();
				if(atom !=null && atom.MultiEndAtom){
					canvasObject.Highlight = false;
					return true;
				}
			}
			return false;
		}

		
		//
		//
		// private data
		//
		internal int atomsAddedCount=0;
		[CleanupHint(CleanupHint.Hint.SetNull)]
		internal CanvasText atomsAddedLabel=null;
		internal bool	firstAtomCreated=false;
		/// <summary>
		/// Last drag angle in degrees; it may lie outside -180..180 after unwrapping.
		/// </summary>
		internal double	lastChainAngle=0;
		/// <summary>
		/// True when the drag last turned toward smaller angles; the normal then keeps its side
		/// instead of being flipped.
		/// </summary>
		internal bool	negateNormal=false;
		[CleanupHint(CleanupHint.Hint.SetNull)]
		internal Fragment pickedFragment=null;
		internal Region retRegion=null;
		/// <summary>
		/// Hides the base list so that atoms, bonds and Sgroups are the objects this tool handles.
		/// </summary>
		new internal static NodeProperty[] toolObjectTypes = new NodeProperty[]{Atom.OTYPE,Bond.OTYPE,Sgroup.OTYPE}; //abbreviation support

		private static double cos30;
		private static double cos60;
	}
}
