/*
 * Sets an atom's isotope from a popup submenu: the NIM value, a specific mass picked from a modal
 * palette, or off. AddMenuItemsToPopup decides whether the menu is offered for the current atoms,
 * and UpdateMenuItemChecked ticks the off entry. ActionPerformed handles both the submenu items
 * and the palette buttons. Isotope holds a mass as an offset from the natural mass, with 200 for
 * the natural mass and 0 for none, and CreatePaletteDialog reads that same form to preselect a
 * button. Atoms of type 1, UNQ and UNP may be renamed D, T or H instead, depending on the
 * DisplayDandT preference.
 */
using System;
using System.ComponentModel;
using System.Collections;
using System.Drawing;
using System.Windows.Forms;
using CALSARIX.Draw.Chemistry;
using CALSARIX.Draw.Gui;
using CALSARIX.Draw.Nodes;
using CALSARIX.Draw.Rendering;
using CALSARIX.Draw.Renderer.Preferences;
using CALSARIX.Draw.Utils;

namespace CALSARIX.Draw.Modules.Editor.Tools
{
	[EditorBrowsable(EditorBrowsableState.Never)]
	public class IsotopeTool : AtomAnnotationTool
	{
        public const string NIM = "NIM";
        public const string SPECIFIC = "specific";
        public const string OFF = "isotopeoff";
		/// <summary>
		/// Palette built by CreatePaletteDialog; ActionPerformed ends and disposes it after a
		/// button click.
		/// </summary>
		internal PropertiesDialog dialog;

		private static int buttonPixelsh = 31;
		private static int buttonPixelsw = 31 + 8;


		/// <summary>
		/// Read from the widget's displayCALSARIXIsotopes attribute; when true the palette spans
		/// exactly 18 below to 12 above the natural mass.
		/// </summary>
		private bool _displayCALSARIXIsotopes;

		public bool DisplayCALSARIXIsotopes
		{
			get { return _displayCALSARIXIsotopes; }
			set { _displayCALSARIXIsotopes = value; }
		}

        public IsotopeTool(GenericEditorModule editor, Widget w)
            : base(editor, w)
		{
			if (w != null)
			{
				string v = w.GetAttributeValue("displayCALSARIXIsotopes");
				DisplayCALSARIXIsotopes = DrawUtil.StringToBoolean(v);
			}
		}

		public override void AddMenuItemsToPopup(ArrayList currentMenuItems, EventArgs ev,
			CanvasObject canvasObject, Canvas canvas)
		{
			Molecule mol = ((MoleculeRenderer) canvas).Molecule;

			UpdateAtoms();

			// The menu is shown only for a nonempty selection that is not a reagent fragment; the
			// checks below repeat for every menu item.
			if(atoms != null && atoms.Count > 0 && !CheckForReagentFragment())
			{
				if (currentMenuItems != null)
				{   
					ClearActiveMenuItems();
					for (int i = 0; i < currentMenuItems.Count; i++)
					{
						Component menu = (Component) currentMenuItems[i];

						// A single atom qualifies unless it is of type POL, is a multi-end atom,
						// or forms an Ixlarix generic group.
						if (atoms == null || atoms.Count <= 1)
						{
							bool polPresent = false;
							for (int j = 0; j < atoms.Count; j++)
							{
								Atom atom = (Atom)atoms[j];
								if (atom.Type == PTable.POL || atom.MultiEndAtom)
								{
									polPresent = true;
									break;
								}
							}
							if (!polPresent && !IxlarixTool.IsIxlarixGenericGroup(atoms))
							{
								UpdateMenuItemChecked(menu as ToolStripMenuItem, atoms);
								AddToActiveMenuItems(menu, Atom.OTYPE);
							}
						}
						else
						{
							// Several atoms qualify only if they all share one type that is not
							// POL, none is a multi-end atom, and together they are not an Ixlarix
							// generic group. This matters because CreatePaletteDialog takes its
							// mass range from the first atom's type only.
							bool foundOnlyOneType = true;
							int commonType=-1;
							for (int j = 0; j < atoms.Count; j++)
							{
								Atom atom = (Atom)atoms[j];
								int type=atom.Type;
								if (commonType==-1)
									commonType=type;
								if (commonType!=type)
								{
									foundOnlyOneType=false;
									break;
								}
								if (atom.MultiEndAtom)
								{
									foundOnlyOneType = false;
								}
							}
                            if (foundOnlyOneType
                                && commonType != -1 && commonType != PTable.POL
                                && !IxlarixTool.IsIxlarixGenericGroup(atoms))
                            {
								UpdateMenuItemChecked(menu as ToolStripMenuItem, atoms);
								AddToActiveMenuItems(menu, Atom.OTYPE);
							}
						}
					}
				}
			    // The menu is displayed once the selection passes the first test, even if no item
			    // was added; without a mouse event it opens at (0, 0).
			    if (ev is MouseEventArgs)
			        DisplayMenuItems(((MouseEventArgs)ev).X, ((MouseEventArgs)ev).Y, false);
			    else
			        DisplayMenuItems(0, 0, false);
			}
		}

		public override void UpdateMenuItemChecked(ToolStripMenuItem item, ArrayList selectedObjs)
		{
			if (item is DrawMenuItem && selectedObjs != null)
			{
                // Off is ticked only when no selected atom has a nonzero isotope, so an empty
                // selection ticks it too.
                bool turnOffSelected = true;
                foreach (Node node in selectedObjs)
                {
                    if (node is Atom && (node as Atom).Isotope != 0)
                    {
                        turnOffSelected = false;
                        break;
                    }
                }
				ToolStripItemCollection subItems = ((DrawMenuItem) item).DropDown.Items;
				if (subItems != null)
				{
					foreach (var subItem in subItems)
					{
						var dropDownItem = subItem as DrawMenuItem;
						if (dropDownItem != null && dropDownItem.MenuName.Equals(OFF))
						{
							dropDownItem.Checked = turnOffSelected;
						}
					}
				}
			}
		}

	    public void ActionPerformed(Object sender, EventArgs ev) {
	        
	        Object source = sender;
	        if (atoms == null) {
	            return;
	        }
	        
	        if (source is DrawMenuItem) {
	            string name = ((DrawMenuItem)source).MenuName;
                
                // NIM writes 100, a value outside the offsets the palette produces.
                if (name.Equals(NIM)) {
                    if (Editor != null)
                        Editor.BeginUndoBlock("atom isotope set to NIM");
                    for (int i = 0; i < atoms.Count; i++)
                        ((Atom)atoms[i]).Isotope = 100;
                    Editor.EndUndoBlock();
                }
                else if (name.Equals(SPECIFIC))
                    CreatePaletteDialog("Isotope");                
                else if (name.Equals(OFF))
                {
                    if (Editor != null)
                        Editor.BeginUndoBlock("atom isotope set to off");
                    for (int i = 0; i < atoms.Count; i++)
                    {
                        Atom atom = (Atom)atoms[i];
                        atom.Isotope = 0;
                        
                        // Turning the isotope off also renames atoms named D or T back to H,
                        // reversing the renaming the palette does.
                        string name1 = (string)atom.GetProperty(Atom.NAME);
                        if (name1 != null)
                        {
                            if (name1.Equals("D") || name1.Equals("T"))
									atom.SetProperty(Atom.NAME, "H");
                        }
                    }
                    Editor.EndUndoBlock();
                }
	        }
	        else if (source is ToggleButton) {
	            String label = ((ToggleButton)sender).Text;
	            
	            int value = 0;
                if (Editor != null)
                    Editor.BeginUndoBlock("atom isotope set to " + label);
	            
	            for (int i = 0; i < atoms.Count; i++) {
                    // The label is parsed again for each atom because the value is turned, in
                    // place, into that atom's own offset.
                    if (label.Equals("Off"))
                        value = 0;
                    else
		                value = int.Parse(label);
                    
	                Atom atom = (Atom)atoms[i];
                    int type = atom.Type;
                    int typetmp = type;
                    // UNQ and UNP atoms take their natural mass from type 1.
                    if (typetmp == PTable.UNQ || typetmp == PTable.UNP)
                        typetmp = 1;
                    int atomMass = Editor.EditorModulePtable.InstanceAtomTypeCalcMass(typetmp);

                    // With natural mass 12, picking 12 stores 200, picking 13 stores 1, picking 10
                    // stores -2, and Off stores 0.
                    if (value == atomMass)
                        value = 200;
                    else if (value != 0)
                        value -= atomMass;
                    
	                DisplayPreferences p = ((MoleculeRenderer)TheCanvas).Preferences;
                    // For type 1 with offset 1 or 2, DisplayDandT renames the atom D or T and
                    // removes the isotope property; with the preference off, the offset is stored.
                    if (type == 1 && value < 3 && value > 0)
                    {
                        if (p.DisplayDandT)
                        {
                            if (value == 1)
                            {
                                atom.Name = "D";
								atom.RemoveProperty(Atom.ISOTOPE);
                            }
                            else if (value == 2)
                            {
                                atom.Name = "T";
								atom.RemoveProperty(Atom.ISOTOPE);
                            }
                        }
                        else
                            atom.Isotope = value;
                    }
                    else if (type == PTable.UNQ)
                    {
                        // For UNQ with DisplayDandT on, offset 2 sets the name T and 0 sets H.
                        // Above 2, including 200, the atom is renamed H and the offset stored.
                        // Offset 1 and negative offsets change nothing.
                        if (p.DisplayDandT)
                        {
                            if (value == 2)
                                atom.SetProperty(Atom.NAME, "T");
                            else if (value > 2) {
                                atom.Name = "H";
                                atom.Isotope = value;
                            }
                            else if (value == 0)
                                atom.Name = "H";
                        }
                        else {
                            atom.Name = "H";
                            atom.Isotope = value;
                        }
                    }
                    else if (type == PTable.UNP)
                    {
                        // UNP follows UNQ but gives D for offset 1, and offset 2 and negative
                        // offsets change nothing; with the preference off, both rename to H and
                        // store the offset.
                        if (p.DisplayDandT) {
                            if (value == 1)
                                atom.Name = "D";
                            else if (value > 2) {
                                atom.Name = "H";
                                atom.Isotope = value;
                            }
                            else if (value == 0)
                                atom.Name = "H";
                        }
                        else {
                            atom.Name = "H";
                            atom.Isotope = value;
                        }
                    }
                    else {
                        atom.Isotope = value;
                    }


	            }
                Editor.EndUndoBlock();
	            // The DialogResult ends the modal palette so CreatePaletteDialog returns.
	            if (dialog != null)
	            {
	                dialog.DialogResult = DialogResult.Cancel; // under Mono, Dispose() alone leaves the editor disabled
	                dialog.Dispose();
	            }
	        }
            TheCanvas.UpdateContents();
            TheCanvas.ParentComponent.Refresh();
	    }

		public override void menuItem_click(Object sender, EventArgs e)
		{
			ActionPerformed(sender, e);
		}


		private PropertiesDialog CreatePaletteDialog(String title)
		{
			Atom atom = null;
			if (atoms != null && atoms.Count > 0)
				atom = (Atom) atoms[0];
			// int.MinValue means no atom read yet and int.MaxValue means the atoms differ;
			// otherwise it holds the value they share. Isotopes 1, 1 give 1; isotopes 1, 2 give
			// int.MaxValue, which matches no button.
			int commonIso=int.MinValue;
			if (atoms != null && atoms.Count > 0)
			{
				for (int i = 0; i < atoms.Count; i++)
				{
					Atom selectedAtom = (Atom)atoms[i];
					if (commonIso==int.MinValue)
						commonIso=selectedAtom.Isotope;
					else
					{
						if (commonIso!=int.MaxValue && commonIso!=selectedAtom.Isotope)
						{
							commonIso=int.MaxValue;
						}
					}
				}
			}
			if (atom != null)
			{
				dialog = new PropertiesDialog((Form)Editor.Integrator, title);
				ToggleButton button = null;
				dialog.SuspendLayout();

				int type = atom.Type;

				// The range is capped at 18 below and 12 above the natural mass, and set to
				// exactly that with DisplayCALSARIXIsotopes; a negative lower end becomes 1. With
				// natural 12 and the flag set, the range is 1 to 24.
				int natural = Editor.EditorModulePtable.InstanceAtomTypeCalcMass(type);
                int min = Editor.EditorModulePtable.InstanceAtomTypeCalcIsoMin(type);
                int max = Editor.EditorModulePtable.InstanceAtomTypeCalcIsoMax(type);
				// if DisplayCALSARIXIsotopes is already true the code below should not change from what we computed on the previous expression above
				if (min < natural - 18 || DisplayCALSARIXIsotopes)
				{
					min = natural - 18;
				}
				if (min < 0)
					min = 1;
				if (max > natural + 12 || DisplayCALSARIXIsotopes)
				{
					max = natural + 12;
				}
				int sel = commonIso;

				// Rows needed for the buttons above the natural mass, rounded up: 12 buttons need
				// 3 rows.
				int endLoop = (max - natural) % 5 == 0 ? (max - natural) / 5 : (max - natural) / 5 + 1;

				//up stuff
				for (int i = 1; i <= (max - natural); i++)
				{
					button = new ToggleButton(string.Empty + (natural + i), GenericEditorTool.ButtonFont8R, buttonPixelsw, buttonPixelsh);
					button.Click += new EventHandler(ActionPerformed);
					if (sel != 200 && i == sel)
					{
						button.Selected = true;
					}
					// Higher masses go to higher rows: with endLoop 3, offsets 1 to 5 sit in row
					// 2, 6 to 10 in row 1, and 11 and 12 in row 0.
					int z = i % 5 == 0 ? endLoop - i / 5 : endLoop - i / 5 - 1;
					button.Location = new Point((buttonPixelsw) * ((i - 1) % 5), (buttonPixelsh) * z);
					dialog.Controls.Add(button);
				}

				button = new ToggleButton(string.Empty + (natural), GenericEditorTool.ButtonFont8R, buttonPixelsw, buttonPixelsh);
				button.Click += new EventHandler(ActionPerformed);
				// The natural-mass button is at column 0 of row endLoop and is selected for 200;
				// Off sits beside it and is shaded for 0.
				if (sel == 200)
				{
					button.Selected = true;
				}
				button.Location = new Point(0,(buttonPixelsh) * (endLoop));
				dialog.Controls.Add(button);

				button = new ToggleButton("Off", GenericEditorTool.ButtonFont8R, buttonPixelsw, buttonPixelsh);
				button.Location = new Point(buttonPixelsw,(buttonPixelsh) * (endLoop));
				if (sel == 0)
					button.BackColor = System.Drawing.Color.DarkGray;
				button.Click += new EventHandler(ActionPerformed);
				dialog.Controls.Add(button);

				int j = 0;
				//down stuff

				for (int i = -1; i >= (min - natural); i--)
				{
					button = new ToggleButton(string.Empty + (natural + i), GenericEditorTool.ButtonFont8R, buttonPixelsw, buttonPixelsh);
					button.Click += new EventHandler(ActionPerformed);
					if (i == sel)
					{
						button.Selected = true;
					}
					// Lower masses fill the rows below, five per row: offsets -1 to -5 go to row
					// endLoop + 1, and -6 to -10 to endLoop + 2.
					j = -i % 5 == 0 ? -i / 5 : -i / 5 + 1;
					button.Location = new Point((buttonPixelsw) * ((Math.Abs(i) - 1) % 5), (buttonPixelsh) * (endLoop + j));
					dialog.Controls.Add(button);
				}

				int clientWidth = (buttonPixelsw) * 5;
				// j still holds the last down row; with no down buttons it is 0, so the dialog is
				// endLoop + 1 rows high.
				int clientHeight = (buttonPixelsh) * (endLoop + j + 1);
				dialog.ClientSize = new Size(clientWidth, clientHeight);

				dialog.ResumeLayout(false);
				// Blocks until ActionPerformed sets DialogResult after a palette click.
				dialog.ShowDialog();
                return dialog;
			}
			return null;
		}
	}
}
