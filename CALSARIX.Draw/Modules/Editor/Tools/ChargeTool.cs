/*
 * Offers a modal palette of charge buttons for the atoms held by the annotation tool and writes
 * the chosen charge to all of them. CreatePaletteDialog finds the shared charge and the smallest
 * atom type to size and lay out the buttons, then shows the dialog. A button click parses its
 * label, sets the charge and lone pairs inside one undo block, recomputes rings, closes the dialog
 * and runs the valence check.
 */
#region Using

using System;
using System.Collections;
using System.Drawing;
using System.Windows.Forms;
using CALSARIX.Draw.Chemistry;
using CALSARIX.Draw.Chemistry.IO;
using CALSARIX.Draw.Gui;
using CALSARIX.Draw.Rendering;
using CALSARIX.Draw.Utils;

#endregion

namespace CALSARIX.Draw.Modules.Editor.Tools {
	[System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
	public class ChargeTool:AtomAnnotationTool {

		public ChargeTool(GenericEditorModule editor, Widget w):base(editor, w){}

		//
		// public methods
		//

		override public void menuItem_click(object sender, EventArgs e){
			CreatePaletteDialog(CHARGE_LABEL);
		}


		public virtual PropertiesDialog CreatePaletteDialog(string title) {
			dialog=new PropertiesDialog((Form)Editor.Integrator,title);
			
			string text=null;
			ToggleButton button;
			// int.MinValue means no atom has been seen yet and int.MaxValue means the atoms
			// differ; only a charge shared by every atom preselects a button.
			int charge=int.MinValue;
			int maxValence = 107; // element number for Unnilseptium

			// With no atoms, the charge stays int.MinValue and no button starts selected.
			int atomsLength = atoms.Count;

			for(int i=0;i<atomsLength;i++) {
				Atom atom = (Atom)atoms[i];
				int atomValence = atom.Type;

				// The smallest atom type limits how many positive buttons appear, capped at 15
				// below.
				if(atomValence<maxValence) maxValence=atomValence;

				if(charge==int.MinValue) {
					charge=atom.Charge;
				}
				else {
					if(charge!=int.MaxValue && atom.Charge!=charge) {
						charge=int.MaxValue;
					}
				}
			}

			float width;
			float stringWidth =-1f;
			// adjust the size of the buttons based on the length of the strings.
			Graphics graphics = Editor.CreateGraphics();
			int pvMaxValence=maxValence<15?maxValence:15;
			for(int i=1;i<=pvMaxValence;i++) {
				text="+"+i;
				width=graphics.MeasureString(text,ButtonFont8R).Width;
				if(width > stringWidth) stringWidth = width;
			}

			text = OFF_TEXT;
			width=graphics.MeasureString(text,ButtonFont8R).Width;
			if(width > stringWidth) stringWidth = width;

			for(int i=-1;i>=-15;i--) {
				text=""+i;
				width=graphics.MeasureString(text,ButtonFont8R).Width;
				if(width > stringWidth) stringWidth = width;
			}
			graphics.Dispose();

			int buttonSize=(int)(stringWidth + 1 + 8); //why? maybe large letters j ->  text:Off seemed not to fit into the button
			int buttonWidth = buttonSize + 8;

			// first row (+1, +2...)
			dialog.SuspendLayout();
			for(int i=1;i<=pvMaxValence;i++) {
				text="+"+i;
				button=new ToggleButton(text,ButtonFont8R,buttonWidth,buttonSize);
                button.Selected=charge==i;
				button.Click += new EventHandler(button_Clicked);
				if(i >= 11 && i <= 15)
				{
					// Positive buttons run five to a row with the highest values on top; with 7
					// they put +6 and +7 in row 0 and +1 to +5 in row 1.
					button.Location = new Point(buttonWidth*((i-1)%5),buttonSize*(pvMaxValence%5==0 ? pvMaxValence/5-3 : pvMaxValence/5-2));
				}
				else if(i >= 6 && i <= 10)
				{
					button.Location = new Point(buttonWidth*((i-1)%5),buttonSize*(pvMaxValence%5==0 ? pvMaxValence/5-2 : pvMaxValence/5-1));
				}				
				else
				{
				button.Location=new Point(buttonWidth*((i-1)%5),buttonSize*(pvMaxValence%5==0 ? pvMaxValence/5-1 : pvMaxValence/5));
				}
				dialog.Controls.Add(button);
			}

			// second row (off, -1, -2...)
			text = OFF_TEXT;
			button=new ToggleButton(text,ButtonFont8R,buttonWidth,buttonSize);
            button.Selected = charge == 0;
            button.Click += new EventHandler(button_Clicked);
			dialog.Controls.Add(button);

			// Rows taken by the positive buttons: 7 buttons take 2 rows, so Off goes in row 2 and
			// -1 to -15 fill rows 3 to 5.
			int iRowOffset= (pvMaxValence%5==0  ? pvMaxValence/5 : pvMaxValence/5 + 1 );
			button.Location = new Point(0*buttonSize,buttonSize * iRowOffset);
			for(int i=-1; i>=-15; i--) {
				text=""+i;
				
				button=new ToggleButton(text,ButtonFont8R,buttonWidth,buttonSize);
                button.Selected = charge == i;
                button.Click += new EventHandler(button_Clicked);
				button.Location = new Point(buttonWidth * ((Math.Abs(i)-1)%5),buttonSize*((Math.Abs(i)-1)/5 +  iRowOffset + 1));
				
				dialog.Controls.Add(button);
			}

			// The window is five buttons wide and tall enough for the positive rows, the Off row
			// and three negative rows.
			dialog.ClientSize=new Size(buttonWidth*5,buttonSize*(iRowOffset+4));

			dialog.ResumeLayout(false);

			// ShowDialog blocks until a button click closes the dialog.
			dialog.ShowDialog();
			return dialog;
		}

		private void button_Clicked(object source, EventArgs e){

			if(atoms==null) return;

			if (source is ToggleButton){
				string text = ((ToggleButton)source).Text;
				int charge = 0;

				// Off maps to charge 0 and a leading plus sign is stripped before parsing;
				// negative labels parse as they are.
				if(text.Equals(OFF_TEXT)) {
					charge = 0;
				} 
				else if(text.Substring(0,1).Equals("+")) {
					text=text.Substring(1,text.Length-1);
					charge=Int32.Parse(text);
				}
				else {
					charge=int.Parse(text);
				}


				if(Editor!=null)
                    Editor.BeginUndoBlock("atom charge set to " +charge);

				for(int i=0;i<atoms.Count;i++) {
					Atom	atom=(Atom)atoms[i];
					atom.Charge=charge;
					// Check for lone pairs
					if(atom.LonePairStyle > 0 ) UpdateAtomLonePairs(atom);
				}


				// Find rings in the molecule
				Molecule molecule=((MoleculeRenderer)TheCanvas).Molecule;
				molecule.FindRings();
				molecule.MakeRingsAromatic();

				Editor.EndUndoBlock();

				((Form)Editor.Integrator).Focus();
				dialog.DialogResult = DialogResult.Cancel; // ends ShowDialog; under Mono, Hide() alone leaves the editor disabled
				dialog.Hide();
			
				// perform valence check
				ICollection exceededValenceAtoms = Editor.GetExceededValenceAtoms(atoms);
							
				TheCanvas.UpdateContents();
				TheCanvas.ParentComponent.Refresh();

				if(exceededValenceAtoms != null && exceededValenceAtoms.Count > 0)
					Editor.DoValenceChange(exceededValenceAtoms);
			}
		}

		private void UpdateAtomLonePairs(Atom atom) 
		{
			MoleculeRenderer renderer = (MoleculeRenderer) TheCanvas;
			// An atom gets 0 lone pairs when there is no renderer or molecule.
			int lonePairs = 0;
			if(renderer!=null) {
				Molecule molecule = renderer.Molecule;
				if(molecule!=null) {
					lonePairs = CaldaDexAPIIO.GetAtomLonePairs(atom, molecule, Editor.Molecule.IsReaction());
				}
			}
			atom.LonePairs =lonePairs;
		}
		
		/// <summary>
		/// The same localized string labels the Off button and is compared against in the click
		/// handler.
		/// </summary>
		private static string OFF_TEXT=DrawUtil.LocalizeString("Off",typeof(ChargeTool));
		private static string CHARGE_LABEL=DrawUtil.LocalizeString("Charge",typeof(ChargeTool));

		public const string CHARGE="charge";
		/// <summary>
		/// Kept in a field so the click handler can close the dialog it belongs to.
		/// </summary>
		internal PropertiesDialog dialog;
	}
}
