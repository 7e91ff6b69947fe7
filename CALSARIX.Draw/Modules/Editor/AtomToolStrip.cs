/*
 * Builds and runs a toolbar of atom buttons for the editor. The constructor reads a
 * semicolon-separated symbol list into AtomButtonItem buttons, taking it from the user key
 * Persistency.AtomList if set and from a built-in default otherwise, and appends a periodic table
 * button that can add more symbols. Clicking an atom button checks it, stores it in selectedButton
 * and switches the editor to the atom tool. The right-click menu removes a button or sets or
 * clears its element's custom color. SavePersistency writes the buttons back to the same key in
 * the format the constructor parses.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using CALSARIX.Draw.Editor.Gui;
using CALSARIX.Draw.Editor;
using CALSARIX.Draw.Gui;
using CALSARIX.Draw.Utils;
using CALSARIX.Draw.Chemistry;
using CALSARIX.Draw.Foundation;
using CALSARIX.Draw.Modules.Editor.Tools;
using CALSARIX.Draw.Modules.Editor.Dialogs;
using System.Text;
using TD.SandBar;

namespace CALSARIX.Draw.Modules.Editor
{
	internal class AtomToolStrip : ResizableToolbar
	{
        /// <summary>
        /// These texts are both the menu captions and the keys mi_Click dispatches on, so renaming
        /// one changes both.
        /// </summary>
        private const string removefromtoolstrip = "Remove from Toolstrip";
        private const string setcustomcolor = "Set Custom Color";
        private const string removecustomcolor = "Remove Custom Color";
		/// <summary>
		/// The checked atom button, set by AtomToolStrip_ItemClicked; mi_Click compares it to
		/// decide whether removal must activate another button.
		/// </summary>
		public AtomButtonItem selectedButton = null;
		private SandBarSingleButton ptableButton = null;
		ContextMenuStrip cm = new ContextMenuStrip();
		EditorModule Editor;
        ToolStripMenuItem deleteitem; ToolStripMenuItem setcoloritem; ToolStripMenuItem unsetcoloritem;
        /// <summary>
        /// Item under the pointer when the context menu opened; mi_Click acts on it.
        /// </summary>
        ToolbarItemBase currentButton = null;
        /// <summary>
        /// Fetched on the first button click and reused afterwards.
        /// </summary>
        GenericEditorTool atomtool = null;
		
		public AtomToolStrip(EditorModule e,Widget widget):base()
		{
			//The docking line decides if the toolstrip will be docked under the menu
			//or under the first toolbar
			DockLine = 3;
			
			e.ButtonSizeChangedEvent += new EditorModule.ResizeEventHandler(ResizeCallBack);
			this.Editor = e;
			string nm = widget.GetAttributeValue("name");
			if(nm != null && nm.Length > 0) this.Text = DrawUtil.LocalizeString(nm,typeof(AtomToolStrip));
			
			//If nothing is set in the preferences
			string atoms = "C;N;O;S;P;H;F;Cl;Br;I;|;A;Q;*";
			string tag = DrawUtil.GetUserKey("Persistency.AtomList");
            // A saved list replaces the default entirely rather than extending it.
            if (tag != null && tag.Length > 0) atoms = tag;
            string[] atomlist = atoms.Split(';');
            AtomButtonItem firstButton = null;
			ToolStripMenuItem removeButton = new ToolStripMenuItem(removefromtoolstrip);
			// All three menu items share mi_Click, which tells them apart by Text.
			removeButton.Click += this.mi_Click;
			cm.Items.Add(removeButton);
			deleteitem = removeButton;
			
			ToolStripMenuItem setColor = new ToolStripMenuItem(setcustomcolor);
            setColor.Click += this.mi_Click;
			cm.Items.Add(setColor);
			setcoloritem = setColor;
			
			ToolStripMenuItem unsetColor = new ToolStripMenuItem(removecustomcolor);
            unsetColor.Click += this.mi_Click;
			cm.Items.Add(unsetColor);
			unsetcoloritem = unsetColor;
			
			// The flag carries over to the next real symbol, so "|;|" gives one break and a
			// trailing "|" has no effect.
			bool SeparatorFound = false;
			
			ContextMenuStrip = cm;
			cm.Opening += new CancelEventHandler(this.cm_Opening);
			//Load Buttons
			foreach (string symbol in atomlist)
			{  
				// Skips empty entries, such as the one after the trailing ";" that SavePersistency
				// writes.
				if (symbol.Length > 0) {
				   Color symbolcolor = Color.Empty;
				   if (symbol.Equals("|")) {
				   		SeparatorFound = true;
					}
					else
					{
						// When the lookup yields null, Tag stays null and the color stays empty; a
						// null Tag later disables Set Custom Color.
						AtomicElement atomicElement = this.Editor.EditorModulePtable.InstanceElementAt( this.Editor.EditorModulePtable.InstanceGetAtomTypeFromSymbol(symbol));
    				    object data = null;
    					if (atomicElement != null) {
                            if (atomicElement.SymbolColor != Color.Empty)
    						   symbolcolor = atomicElement.SymbolColor;
    					   data = atomicElement;
    					}

                        AtomButtonItem abi = new AtomButtonItem(symbol, symbolcolor, this.Editor.ButtonSize);
						abi.Tag = data;
						if (SeparatorFound) {
							SeparatorFound = false;
							abi.BeginGroup = true;
						}
						Items.Add(abi);
                        if (firstButton == null)
                        {
                            firstButton = abi;
						}
					}
				} //End Length of button>0
			} //End Foreach Button
			
			//Add fixed Graphical controls
			ptableButton =  new SandBarSingleButton(XMLControls.LoadImage("ptable32.png"));
			this.ptableButton.ToolTipText = "Periodic Table";
			this.ptableButton.Activate += new EventHandler(this.ptableButton_Click);
			// Every button click, the periodic table button's included, reaches
			// AtomToolStrip_ItemClicked, which ignores the latter.
			this.ButtonClick += new TD.SandBar.ToolBar.ButtonClickEventHandler(this.AtomToolStrip_ItemClicked);
			Items.Add(ptableButton);
			// Activates the first atom button created from the list.
			firstButton.PerformActivate();
		}
		
		
		/// <summary>
		/// Finds the item under the pointer by converting the screen mouse position to client
		/// coordinates, cancels the menu over empty space or the periodic table button, and enables
		/// each entry for the button found.
		/// </summary>
		private void cm_Opening(object sender, CancelEventArgs e)
        {
		    Point pt  = Control.MousePosition;
		    Console.WriteLine(pt);
		    pt = this.PointToClient(pt);
		    Console.WriteLine(pt);
		    currentButton = GetItemAt(pt);
		    if (currentButton == null || currentButton == ptableButton) {
		    	e.Cancel = true;
		    	return;
		    }
		    else if(currentButton is AtomButtonItem)
		    {
		    	AtomButtonItem myitem = currentButton as AtomButtonItem;
                if (myitem.Symbol == null)
                {
		    		setcoloritem.Enabled = unsetcoloritem.Enabled = false;
		    		deleteitem.Enabled = false;
		    		return;
		    	}
		    	
		    	string symbol = myitem.Symbol;
		    	// C, A, Q and * can never be removed.
		    	deleteitem.Enabled = !(symbol.Equals("C") || symbol.Equals("A") || symbol.Equals("Q") || symbol.Equals("*"));
		    	// Colors can only be set for buttons backed by an element.
		    	setcoloritem.Enabled = currentButton.Tag != null;
		    	unsetcoloritem.Enabled = !currentButton.ForeColor.IsEmpty;
		    }
		}
		
		protected override void Dispose(bool disposing)
		{
			// Nulling cm after disposing makes a repeated Dispose skip it.
			if (cm != null) {
		    	cm.Dispose();
		    	cm = null;
			}
			base.Dispose(disposing);
		}
		
		
		private void toolStripButton_MouseLeave(object sender, EventArgs e)
		{
    		ContextMenuStrip = null;
		}
		
		private void toolStripButton_MouseEnter(object sender, EventArgs e)
		{
			// Mirrors cm_Opening's rules, but tests the fixed symbols by Text.
			currentButton = sender as ToolbarItemBase;
		    if (currentButton == null || currentButton == ptableButton) {
		    	ContextMenuStrip = null;
		    	return;
		    }
		    if (currentButton.Text.Equals("C") || currentButton.Text.Equals("A") || currentButton.Text.Equals("Q") || currentButton.Text.Equals("*")) {
		    	ContextMenuStrip = null;
		    	return;
		    }
			ContextMenuStrip = cm;
		}
		
		
		private void mi_Click(object sender, EventArgs e)
		{
            string cmd = (sender as ToolStripMenuItem).Text;
            if (cmd == removefromtoolstrip)
            {
                // Checked before removal, while currentButton can still be compared.
                bool reset = selectedButton == currentButton;
                Items.Remove(currentButton);
                if (reset)
                {
                    // Activates the first remaining non-periodic-table item; if only that button
                    // is left, nothing is activated.
                    foreach (ToolbarItemBase item in Items)
                    {
                        if (item != this.ptableButton)
                        {
                            item.PerformActivate();
                            break;
                        }
                    }
                }
            } 
            else if (cmd == setcustomcolor)
            {
                if (currentButton.Tag != null)
                {
                    AtomicElement at = currentButton.Tag as AtomicElement;
                    this.Editor.SetAtomColor(at);
                }
            }
            else if (cmd == removecustomcolor)
            {
                if (currentButton.Tag != null)
                {
                    AtomicElement at = currentButton.Tag as AtomicElement;
                    this.Editor.SetAtomColor(Color.Empty, at);
                }

            }
		}
		
		
		
		private void ptableButton_Click(object sender, EventArgs e)
		{
            // The dialog is cached on the editor; on reuse its title and selections are reset to
            // single-selection mode.
            PeriodicTableDialog dlg = this.Editor.PeriodicTableDialog;
            if (dlg == null)
            {
                dlg = this.Editor.PeriodicTableDialog = new PeriodicTableDialog(this.Editor.Integrator as Form, "Periodic Table", this.Editor);
            }
            else
            {
                dlg.Text = "Periodic Table";
                dlg.Selections = null; dlg.Selection = null; dlg.SingleSelection = true;
            }

            if (dlg.ShowDialog() == DialogResult.OK)
            {

                AtomicElement atomicElement = dlg.Selection;
                AtomButtonItem newButton = null;
                string symbol = null;
                // In multiple-selection mode the symbol comes from SelectionsSymbol, while
                // atomicElement still holds whatever Selection returned.
                if (dlg.SingleSelection)
                {
                    if (atomicElement != null) symbol = atomicElement.symbol;
                }
                else symbol = dlg.SelectionsSymbol;

                if (symbol != null)
                {
                    // An existing button with the same symbol is activated instead of adding a
                    // duplicate.
                    foreach (object obj in Items)
                    {
                        AtomButtonItem testbutton = (obj as ButtonItemBase) as AtomButtonItem;
                        if (testbutton != null && testbutton.Symbol.Equals(symbol))
                        {
                            testbutton.PerformActivate();
                            return;
                        }
                    }

                    Color symbolcolor = Color.Empty;
                    if (atomicElement != null) symbolcolor = atomicElement.SymbolColor;
                    newButton = new AtomButtonItem(symbol, symbolcolor, this.Editor.ButtonSize);
                    newButton.Tag = atomicElement;
                    Items.Insert(this.Items.Count - 4, newButton);
                    newButton.PerformActivate();
                    // Grows the strip to fit the added button.
                    Width = PreferredSize.Width + 6;
                    Height = PreferredSize.Height + 24;
                }
            }
		}
		
		private void AtomToolStrip_ItemClicked(object sender, TD.SandBar.ToolBarItemEventArgs e)
        {
		    if (this.atomtool == null)
            {
                // Cached after the first lookup.
                atomtool = this.Editor.GetMutliToolFor(typeof(NewAtomTool)) as GenericEditorTool;
            }
            NewAtomTool at = this.Editor.GetTool(typeof(NewAtomTool)) as NewAtomTool;
            ToolbarItemBase item = e.Item;
		    if (item != this.ptableButton) {
		        // Becomes null if the clicked item is not an AtomButtonItem.
		        selectedButton = item as AtomButtonItem;
		        foreach(ToolbarItemBase toolItem in this.Items) {
		       	    if (toolItem is AtomButtonItem)
		       		   (toolItem as AtomButtonItem).Checked = toolItem == e.Item;
		        
		        }
		        // ResetAtom is held false while GenericTool may be replaced and set back to true
		        // afterwards.
		        at.ResetAtom = false;
                if (this.Editor.GenericTool != null) {
                    // The tool is switched only if one is set and it is not a MultiTool already
                    // holding NewAtomTool in its first layer; a null GenericTool is left alone.
                    if (!(this.Editor.GenericTool is MultiTool) || !(this.Editor.GenericTool as MultiTool).ContainsToolInFirstLayer(typeof(NewAtomTool))) {
                        this.Editor.GenericTool = atomtool;
                    }
                }
                at.ResetAtom = true;
            }		    
		}
		
		/// <summary>
		/// Activates the first item other than the periodic table button.
		/// </summary>
		internal void Init()
		{
			foreach(ToolbarItemBase toolItem in this.Items) {
				if (toolItem != this.ptableButton) {
					toolItem.PerformActivate();
            		break;
            	}
			}
		}
		
		/// <summary>
		/// Writes atom buttons in order, prefixing grouped ones with "|;"; buttons C, N and a
		/// grouped A give "C;N;|;A;", which the constructor reads back into the same buttons.
		/// </summary>
		internal void SavePersistency()
		{
			StringBuilder sb = new StringBuilder();
			for (int i = 0; i < this.Items.Count; i++)
			{
				ToolbarItemBase item = this.Items[i];
				if (item is AtomButtonItem) {
					if (item.BeginGroup) sb.Append("|;");
					sb.Append((item as AtomButtonItem).Symbol);
					sb.Append(";");
				}
			}
			string persistency =  sb.ToString();
			DrawUtil.SetUserKey("Persistency.AtomList",persistency);
		}
		
	}
}
