/*
 * Lets the user set the valence of the selected atoms from a context menu and a palette.
 * AddMenuItemsToPopup refreshes the shared atoms collection through UpdateAtoms and offers its
 * menu items only when the selection qualifies. A menu click opens a modal palette of toggle
 * buttons, one per valence symbol, with the selection's common valence preselected. A palette
 * click comes back to ActionPerformed, which maps the button text to a number and sets it on the
 * atoms inside one undo block. It then passes atoms that now exceed their valence to the editor,
 * closes the palette and refreshes the canvas.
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
using CALSARIX.Draw.Modules;

namespace CALSARIX.Draw.Modules.Editor.Tools
{
	/// <summary>
	/// Summary description for ValenceTool.
	/// </summary>
	[EditorBrowsable(EditorBrowsableState.Never)]
    public class ValenceTool : AtomAnnotationTool
    {
        public const String VALENCE = "valence";

        /// <summary>
        /// Button height in pixels. It is static, so all instances share it, and it is recomputed
        /// from measured symbol widths each time a palette is built.
        /// </summary>
        private static int buttonPixels = 29;

        /// <summary>
        /// The palette last opened, kept so that ActionPerformed can close it.
        /// </summary>
        private PropertiesDialog dialog;

        public ValenceTool(GenericEditorModule editor, Widget w)
            : base(editor, w)
        {
        }
        #region AnnotationTool implemenation
        #region  Popup menu things
        override public void AddMenuItemsToPopup(ArrayList currentMenuItems, EventArgs ev, CanvasObject canvasObject, Canvas canvas)
        {
            Molecule molecule = ((MoleculeRenderer)canvas).Molecule;

            UpdateAtoms();
            // how could somebody right click without a target ?
            if (atoms == null || atoms.Count <= 0) return;
            if (CheckForReagentFragment()) return;
            if (currentMenuItems != null)
            {
                ClearActiveMenuItems();

                for (int ii = 0; ii < currentMenuItems.Count; ii++)
                {
                    Component comp = ((Component)(currentMenuItems[ii]));
                    string s = string.Empty;
                    if (comp is DrawMenuItem)
                        s = (comp as DrawMenuItem).MenuName;
                    
                    // The valence item is offered only when at least one atom is neither named
                    // "Pol" nor a multi-end atom, and the selection is not a Ixlarix generic
                    // group.
                    bool got_valid_atom = true;
                    // This test does not depend on comp, so every menu item gets the same answer;
                    // a qualifying item is added under Atom.OTYPE.
                    for (int jj = 0; jj < atoms.Count; jj++)
                    {
                        Atom a = atoms[jj] as Atom;
                        if (!("Pol".Equals((string)a.GetProperty(Atom.NAME))) && (!(a.MultiEndAtom)))
                        {
                            got_valid_atom = false;
                            break;
                        }
                    }
                    if(!(got_valid_atom || IxlarixTool.IsIxlarixGenericGroup(atoms)))
						AddToActiveMenuItems(comp, Atom.OTYPE);
                }
            }
            // A menu opened by the mouse appears at the click point; otherwise it appears at the
            // origin.
            if (ev is MouseEventArgs)
                DisplayMenuItems(((MouseEventArgs)ev).X, ((MouseEventArgs)ev).Y, false);
            else
                DisplayMenuItems(0, 0, false);
        }

        override public void menuItem_click(object sender, System.EventArgs e)
        {
            CreatePaletteDialog("Valence");
        }

        private PropertiesDialog CreatePaletteDialog(string title)
        {
            dialog = new PropertiesDialog(this.Editor.Integrator as System.Windows.Forms.Form, title);
            ToggleButton button = null;
            String symbol = null;
            // Set up our initial information by finding out whether or not ALL the selected
            // atoms have the same value.
            int val = Int32.MinValue;
            // Int32.MinValue means no atom has been seen yet, and Int32.MaxValue means the atoms
            // differ. For valences 3, 3, 4, val becomes 3, stays 3, then turns to MaxValue and the
            // loop stops. MaxValue matches no button, so none starts selected.
            if (atoms != null)
            {
                if (atoms.Count > 0)
                {
                    for (int ii = 0; ii < atoms.Count; ii++)
                    {
                        Atom atom = (Atom)atoms[ii];
                        if (val == Int32.MinValue)
                        {
                            val = atom.Valence;
                            continue;
                        }
                        if (val == Int32.MaxValue) break;
                        if (val != atom.Valence) val = Int32.MaxValue;
                    }
                }
            }
			dialog.SuspendLayout();
			// Get the maximum symbol width
			float maxWidth = -1f;
			// Measures the same fifteen symbols the grid shows and sizes the buttons from the
			// widest. A widest width of 20.4 gives buttonPixels 21, so each button is 29 by 21.
			using (Graphics g = this.Editor.CreateGraphics())
			{
				for (int i = 0; i <= 14; i++)
				{
					symbol = PTable.GetValenceSymbol((i == 0 ? 15 : i));
					float symbolWidth = g.MeasureString(symbol, GenericEditorTool.ButtonFont8R).Width;
					if (symbolWidth > maxWidth) { maxWidth = symbolWidth; }
				}
			}//dispose g object
			//Set button pixel
			buttonPixels = (int) (maxWidth+1);
			// Decided (for better looks) not to add a horizontal separator.
			for (int ii = 0; ii <= 14; ii++)
			{
				// Symbol is 3 so we can have 15 upper limit, 0 will then be off (representing by the last button)
				symbol = PTable.GetValenceSymbol(((ii == 0) ? 15 : ii));
				button = new ToggleButton(symbol, GenericEditorTool.ButtonFont8R, buttonPixels+8, buttonPixels);
				button.Selected = (val == ((ii == 0) ? 15 : ii));
				button.Click += new EventHandler(ActionPerformed);
				// Buttons fill five columns and three rows: ii%5 picks the column and ii/5 the
				// row, so ii = 7 lands in column 2, row 1.
				button.Location = new Point((buttonPixels+8) * (ii%5), buttonPixels * (ii/5));
				dialog.Controls.Add(button);
			}
			// Add the last button, the "off" button.
			symbol = PTable.ValenceSymbols[0];
			button = new ToggleButton(symbol, GenericEditorTool.ButtonFont8R, buttonPixels+8, buttonPixels);
			button.Selected = (val == 0);
			button.Click += new EventHandler(ActionPerformed);
			// The extra button sits alone at the start of a fourth row, which is why the client
			// area is five buttons wide and four tall.
			button.Location = new Point(0, buttonPixels * 3);
			dialog.Controls.Add(button);
			int width = (buttonPixels+8) * 5;
			int height = buttonPixels * 4;
			dialog.ClientSize = new System.Drawing.Size(width, height);
			dialog.ResumeLayout(false);
			// Blocks until ActionPerformed sets DialogResult or the user closes the palette.
			dialog.ShowDialog();
			return dialog;
        }

        public void ActionPerformed(object sender, System.EventArgs e)
        {
            if (atoms == null) return;

            if (sender is DrawMenuItem)
            {
                if (((DrawMenuItem)sender).MenuName.Equals(VALENCE))
                    CreatePaletteDialog("Valence");
            }
            else if (sender is ToggleButton)
            {
                String s = ((ToggleButton)sender).Text;
                int val = 0;
                // Maps the button text back to its index among symbols 0 to 15; if no symbol
                // matches, val stays 0.
                for (int ii = 0; ii <= 15; ii++)
                {
                    if (PTable.GetValenceSymbol(ii).Equals(s))
                    {
                        val = ii;
                        break;
                    }
                }
                string UndoMsg = "atom valence set to ";
                // Value 15 stands for a valence of zero and value 0 for off, matching the palette
                // layout.
                if (val == 15) UndoMsg += "0";
                else if (val == 0) UndoMsg += "off";
                else UndoMsg += val;
				this.Editor.BeginUndoBlock(UndoMsg);
                for (int ii = 0; ii < atoms.Count; ii++)
                {
                    Atom atom = (Atom)atoms[ii];
                    // Multi-end atoms keep their valence.
                    if (!atom.MultiEndAtom) atom.Valence = val;
                }
                // The over-valence atoms are collected before the undo block closes, and
                // DoValenceChange runs only after it has closed.
                ICollection additional_sel = this.Editor.GetExceededValenceAtoms(atoms);
				this.Editor.EndUndoBlock();
				if (additional_sel != null && additional_sel.Count > 0)
					Editor.DoValenceChange(additional_sel);
                if (dialog != null)
                {
                    dialog.DialogResult = DialogResult.Cancel; // ends ShowDialog; under Mono, Visible = false alone leaves the editor disabled
                    dialog.Visible = false;
                }
            }
            // The refresh runs for every sender, including after a palette opened from the menu
            // has closed.
            TheCanvas.Refresh();
        }
        #endregion
		#endregion
    }
}
