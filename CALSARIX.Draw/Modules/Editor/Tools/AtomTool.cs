/*
 * Implements an editor tool that places new atoms or retypes existing atoms and abbreviations
 * through a small floating combo box. A press and release on empty canvas records a position, and
 * a release on an atom or an eligible abbreviation records that object; the release then shows the
 * combo box at that spot, or, with Ctrl held, applies the current combo text at once. Applying
 * text goes through CreateOrUpdateAtom, which tries, in order, a plain or decorated atom symbol, a
 * bracketed atom list, a stored template and finally a bare "SUP" group labelled with the text.
 * InterpreteAtomProperties leaves its parse in the shared fields isotope, charge, radical,
 * hydrogenNum and atomNam, which UpdateAtom and AddAtom read straight after calling it. Each model
 * change runs inside an editor undo block, and each accepted symbol is recorded in the combo box's
 * recent list.
 */
using System;
using System.ComponentModel;
using System.Collections;
using System.Drawing;
using System.Text;
using System.Text.RegularExpressions;
using System.Windows.Forms;

using CALSARIX.Draw.Chemistry;
using CALSARIX.Draw.Utils;
using CALSARIX.Draw.Rendering;
using CALSARIX.Draw.Nodes;
using CALSARIX.Draw.Modules.Editor.Dialogs;
using CALSARIX.Draw.Editor;

namespace CALSARIX.Draw.Modules.Editor.Tools
{
	/// <summary>
	/// The tool keeps per-click state in three fields: currentPos for clicks on empty canvas,
	/// currentatom for clicks on an atom and pickedAbbrev for clicks on an abbreviation.
	/// CreateOrUpdateAtom retypes when either of the last two is set and adds at currentPos
	/// otherwise. EditorBrowsableState.Never hides the type from designer and IntelliSense
	/// listings.
	/// </summary>
	[EditorBrowsable(EditorBrowsableState.Never)]
	public class AtomTool : AtomAddingTool
	{
		/// ------------------------------------------------ 
		///  variables
		
		//----------------------------------------------------------
		// Drawing a box may cause an atom typing box to pop up. But 
		// when should the atom typing box pop? When the user clicks
		// (down and up) the mouse button, or down and up and down?
		// If the user does a "down" then drags and comes to an "up",
		// the atom box should not pop. pressed is TRUE from mouse 
		// down to mouse up and is checked in the mouse release
		// method. 
		private bool pressed;
		/// <summary>
		/// Filled lazily from Editor.TemplateStore by InitTemplateStore, which each template lookup
		/// calls first.
		/// </summary>
		internal TemplateStore templateStore;
		/// <summary>
		/// Set only by a release over an abbreviation that is neither a sequence abbreviation nor a
		/// leaving group, and cleared on every press. UpdateAtom and CreateAbbrev use it in
		/// preference to their atom argument, converting it through ConvertAbbreviationIntoAtom and
		/// then clearing it.
		/// </summary>
		[CleanupHint (CleanupHint.Hint.SetNull)]
		private Sgroup pickedAbbrev;

		/// <summary>
		/// Pipe-separated fixed entries shown at the top of the combo box; its split length marks
		/// where the recent-symbol section starts.
		/// </summary>
		private string InitialShortList;
		/// <summary>
		/// Maximum number of recently used symbols kept between the fixed entries and the "More..."
		/// item.
		/// </summary>
		private int AdditionalListSize;

		
		/// ------------------------------------------------ 
		///  constructor

		/// <summary>
		/// Constructs a new <see cref="AtomTool"/> instance.
		/// </summary>
		public AtomTool (GenericEditorModule editor, Widget w) : base (editor, w) 
		{
			// A missing or whitespace-only attribute falls back to the default list.
			InitialShortList = w.GetAttributeValue ("initialshortlist");
			if (InitialShortList == null || InitialShortList.Trim().Length == 0)
			{
				InitialShortList = "C|N|O|P|S|H|A|Q|*";
			}
			string strSize = w.GetAttributeValue ("additionallistsize");
			if (strSize == null || strSize.Trim().Length == 0)
			{
				strSize = "6";
			}
			// A non-numeric attribute value makes Convert.ToInt32 throw, so the tool is not
			// constructed.
			AdditionalListSize = System.Convert.ToInt32 (strSize); 
		}
		#region ComboboxForm
		/// <summary>
		/// Borderless owned form holding one combo box. Items are laid out as the fixed entries,
		/// then recent symbols, then "More...", then "Create abbreviation...". With the default
		/// list of nine entries, recent symbols start at index 9.
		/// </summary>
		private class ComboboxForm : Form
		{
			private delegate void InvokeDelegate();
			private string _symbol;
			internal EditAbbreviationNameDialog dialog;
			/// <summary>
			/// Setting a symbol records it in the recent section and shows it as the edit text.
			/// </summary>
			public string CurrentSymbol
			{
				get { return _symbol; }
				set 
				{
					_symbol = value;
					AddItemToList(_symbol);
					comboBox1.Text =_symbol;
				}
			}

			protected const string DIALOG_TITLE = "Create Abbreviation";
		
			public ComboBox comboBox1;
			private System.ComponentModel.Container components = null;
			private AtomTool atomtool;
            private ArrayList MostRecentlyUsed = new ArrayList();
			/// <summary>
			/// Fixed entries; their count is the index of the first recent symbol.
			/// </summary>
			private string[] MostFrequentlyUsed;

			private const string moreString = "More...";
			/// <summary>
			/// Sentinel items: selecting one opens a dialog instead of applying a symbol.
			/// </summary>
			internal const string createString = "Create abbreviation...";

			//Hack to check if an event is thrown more than once
			private bool running = false;

			public ComboboxForm(AtomTool t)
			{
				InitializeComponent();
				atomtool = t;
				// Manual positioning makes the Location set by the tool take effect. The owner
				// keeps the popup above the main window.
				StartPosition = FormStartPosition.Manual;
				this.Owner = atomtool.Editor.Integrator as Form;
                MostFrequentlyUsed = atomtool.InitialShortList.Split('|');
				comboBox1.Items.Clear();
				comboBox1.Items.AddRange(MostFrequentlyUsed);
				comboBox1.Items.Add(moreString);
                comboBox1.Items.Add(createString);
                // Losing activation hides the popup and returns focus to the main window, so
                // clicking elsewhere dismisses it without applying anything.
                Deactivate += new EventHandler(Form1_Deactivate);
			}

            void Form1_Deactivate(object sender, EventArgs e)
            {
                ((Form)atomtool.Editor.Integrator).Focus();
                this.Hide();
            }

			/// <summary>
			/// Clean up any resources being used.
			/// </summary>
			protected override void Dispose( bool disposing )
			{
				if( disposing )
				{
					if(components != null)
						components.Dispose();
				}
				base.Dispose( disposing );
			}

			private void InitializeComponent()
			{
				this.comboBox1 = new System.Windows.Forms.ComboBox();
				this.SuspendLayout();
				// 
				// comboBox1
				// 
				this.comboBox1.Location = new System.Drawing.Point(0, 0);
				this.comboBox1.Size = new System.Drawing.Size(100, 21);
				this.comboBox1.TabIndex = 0;
				this.comboBox1.MaxDropDownItems = 20;
				this.comboBox1.Resize += new System.EventHandler(this.comboBox1_Resize);
				this.comboBox1.KeyDown += new System.Windows.Forms.KeyEventHandler(this.ComboboxForm_KeyDown);
				this.comboBox1.SelectionChangeCommitted += new System.EventHandler(this.comboBox1_SelectionChangeCommitted);
				// 
				// ComboboxForm
				// 
				this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
				this.BackColor = System.Drawing.Color.Firebrick;
				this.ClientSize = new System.Drawing.Size(120, 24);
				this.Controls.Add (this.comboBox1);
				this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.None;
				this.ShowInTaskbar = false;
				this.ResumeLayout(false);
			}

			/// <summary>
			/// Keeps the borderless form exactly the size of the combo box, so only the combo box
			/// is visible.
			/// </summary>
			private void comboBox1_Resize(object sender, EventArgs e)
			{
				Size = comboBox1.Size;
			}

			/// <summary>
			/// Fixed entries are never moved or evicted. A new symbol evicts the oldest recent one
			/// when the section is full, then goes just before "More...". Example with 9 fixed
			/// entries and a limit of 6: 17 items give 17-9-2=6, so index 9 is removed and the
			/// symbol is inserted at the new "More..." index, 14. A known recent symbol that is not
			/// already last in the section is moved to just before "More...".
			/// </summary>
			internal void AddItemToList(string symbol)
			{
				if(!comboBox1.Items.Contains(symbol))
				{
					if(comboBox1.Items.Count - MostFrequentlyUsed.Length - 2 >= atomtool.AdditionalListSize)
					{
						comboBox1.Items.RemoveAt(MostFrequentlyUsed.Length);
					}
					int dropBoundry = comboBox1.Items.IndexOf(moreString);
					comboBox1.Items.Insert(dropBoundry, symbol);
				}
				else
				{
					int index =	 comboBox1.Items.IndexOf(symbol);
					int dropBoundry = comboBox1.Items.IndexOf(moreString);
					if(index >= MostFrequentlyUsed.Length && index < dropBoundry - 1)
					{
						comboBox1.Items.RemoveAt(index);
						dropBoundry = comboBox1.Items.IndexOf(moreString);
						comboBox1.Items.Insert(dropBoundry, symbol);
					}
				}

			}

			/// <summary>
			/// The running flag makes nested commits return at once while this handler is still
			/// inside a modal dialog. Three cases follow: "More...", "Create abbreviation..." and
			/// an ordinary entry.
			/// </summary>
			private void comboBox1_SelectionChangeCommitted(object sender, EventArgs e)
			{
				if(running) return;
				running = true;
				if(moreString.Equals(comboBox1.SelectedItem))
				{
					// One periodic-table dialog is shared through the editor; it is created on
					// first use and kept.
					PeriodicTableDialog ptDialog = atomtool.Editor.PeriodicTableDialog;
					if(ptDialog == null)
					{
						ptDialog = new PeriodicTableDialog(atomtool.Editor.Integrator as Form, "Atom Symbol", atomtool.Editor);
						atomtool.Editor.PeriodicTableDialog = ptDialog;
					}
					Atom atom = atomtool.currentatom;
					// For an atom-list atom (name "L"), the dialog opens in multi-select mode with
					// the atom's list preselected. SelectAllowed is the inverse of AtomListLogic,
					// so a NOT list shows as an exclusion.
					if(atom != null && "L".Equals(atom.Name))
					{
						ptDialog.SelectionsStrings = (ArrayList)atom.GetProperty(Atom.ATOMNAMELIST);
						ptDialog.SingleSelection = false;
						ptDialog.SelectAllowed = ! atom.AtomListLogic;
					}
					else
					{
						ptDialog.Selections = null;
						ptDialog.Selection = null;
						ptDialog.SingleSelection = true;
					}

					// The form's own DialogResult mirrors the dialog's result.
					this.DialogResult = ptDialog.ShowDialog();
					if(this.DialogResult == DialogResult.OK)
					{
						if(ptDialog.Selection != null)
						{
							string symbol = ptDialog.Selection.symbol;
							AddItemToList(symbol);
							comboBox1.Text = symbol;
							atomtool.CreateOrUpdateAtom();
							this.Hide();
						}
						else if(ptDialog.Selections != null && ptDialog.Selections.Count > 0)
						{
							// Builds the bracket syntax that UpdateAtom and AddAtom parse as an
							// atom list. For example, C and N with selection not allowed give "NOT
							// [C,N]".
							StringBuilder symbolStringBuilder = new StringBuilder();
							if(! ptDialog.SelectAllowed)
							{
								symbolStringBuilder.Append("NOT [");
							}
							else
							{
								symbolStringBuilder.Append("[");
							}
							for(int i = 0; i < ptDialog.Selections.Count; i++)
							{
								if(i != 0) 
								{
									symbolStringBuilder.Append(",");
								}
								AtomicElement ae = ptDialog.Selections[i] as AtomicElement;
								symbolStringBuilder.Append(ae.symbol);
							}
							symbolStringBuilder.Append("]");
							string symbol = symbolStringBuilder.ToString();
							AddItemToList(symbol);
							comboBox1.Text = symbol;
							atomtool.CreateOrUpdateAtom();
							((Form)atomtool.Editor.Integrator).Focus();
							this.Hide();
						}
						else
						{
							// OK with nothing selected clears the text and applies nothing.
							comboBox1.Text = null;
							((Form)atomtool.Editor.Integrator).Focus();
							this.Hide();
						}
					}
					else
					{
						comboBox1.Text = null;
						((Form)atomtool.Editor.Integrator).Focus();
						this.Hide();
					}
				}
				else if(createString.Equals(comboBox1.SelectedItem))
				{
					if(dialog == null)
					{
						// The abbreviation dialog is created once, with its molfile, sketch and
						// template-saving options hidden. Its markup and name are reset on every
						// opening.
						dialog = new EditAbbreviationNameDialog(atomtool.Editor.Integrator as CALSARIX.Draw.Editor.DrawApp);
						dialog.AtomTool = atomtool;
						dialog.EditMode = false;
						dialog.MolfileRadioButton.Visible = false;
                        dialog.SketchRadioButton.Visible = false;
                        dialog.SaveAsTemplateButton.Visible = false;
						dialog.Text = DIALOG_TITLE;
					}
					dialog.Markup = string.Empty;
					dialog.NameRichText = string.Empty;
					dialog.MarkupVisible = false;
					((Form)atomtool.Editor.Integrator).Focus();
					// The popup is hidden before the modal dialog opens, so the popup's Deactivate
					// handler does not fire over the dialog.
					this.Hide();
					if( dialog.ShowDialog ( atomtool.Editor.Integrator as CALSARIX.Draw.Editor.DrawApp ) == DialogResult.Cancel ) 
					{
						comboBox1.Text = null;
					}
					else
					{
						// Clearing SelectedItem first keeps the sentinel text from replacing the
						// markup placed in the edit box.
						comboBox1.SelectedItem = null;
						comboBox1.Text =  dialog.Markup;
					}

				}
				else
				{
					// CreateOrUpdateAtom reads comboBox1.Text. When no item is selected, for
					// example after Enter on typed text, the typed text is used as it stands.
					string symbol = comboBox1.SelectedItem as string;
					if(symbol != null && symbol.Length > 0)
					{
						comboBox1.Text = comboBox1.SelectedItem as string;
					}
					atomtool.CreateOrUpdateAtom();
					((Form)atomtool.Editor.Integrator).Focus();
					this.Hide();
				}
				// The flag is reset only after every branch has returned from its dialogs.
				running = false;
				((Form)atomtool.Editor.Integrator).BringToFront();

			}

            /// <summary>
            /// Target of the deferred call queued by Enter; it runs the commit handler with
            /// whatever text is in the box.
            /// </summary>
            void InvokeMethod()
            {
                comboBox1_SelectionChangeCommitted(null,null);
            }

			private void ComboboxForm_KeyDown(object sender, KeyEventArgs e)
			{
                                // Escape hides the popup without applying the text.
                                if ( e.KeyCode == Keys.Escape )
                                {
                                    ((Form)atomtool.Editor.Integrator).Focus();
                                    this.Hide();
                                    return;
                                }
				if (e.KeyCode == Keys.Return)
				{
                    // Suppressing the key press stops the combo box from also handling Enter
                    // itself.
                    e.SuppressKeyPress = true;
                    //Need to Invoke because mouse events cancel KeyDown events, and
                    //Changing Selection Commited will trigger a canvas click...
                    this.BeginInvoke(new InvokeDelegate(InvokeMethod));
				}
			}
		}
		#endregion
		/// <summary>
		/// Matches a non-empty string of digits only, with no sign.
		/// </summary>
		static Regex _isNumber = new Regex (@"^\d+$");

		/// <summary>
		/// When the tool is switched away, an open popup is closed and its text cleared, so no
		/// stale symbol is applied later.
		/// </summary>
		public override void CleanUp() 
		{
			base.CleanUp();
			if ( _form != null && _form.Visible)
			{
				_form.comboBox1.Text = null;
				((Form)this.Editor.Integrator).Focus();
				_form.Hide();
			}
		}

		public override bool KeyDown(KeyEventArgs ev, Canvas canvas) 
		{
			// Arrow-key movement takes priority; the base handler runs only when the editor does
			// not consume the key.
			return this.Editor.MoveWithArrowKey ( ev, canvas ) || base.KeyDown ( ev, canvas );
		}
		public override bool KeyDown(KeyEventArgs ev, CanvasObject canvasObj) 
		{ 
			// Object key events go to the canvas overload when the object has a canvas, so arrow
			// movement works over objects as well.
			Canvas canvas = canvasObj.TheCanvas; 
			if ( canvas != null )
			{
				return KeyDown ( ev, canvas ); 
			}
			return base.KeyDown ( ev, canvasObj );
		}

		/// <summary>
		/// Handle mouse button down on the drawing surface.
		/// </summary>
		/// <param name="e">Stuff about mouse state.</param>
		/// <param name="canvas">The Canvas.</param>
		/// <returns>True if mouse was handled, false to allow further mouse handling.</returns>
		public override bool MousePressed (MouseEventArgs e, Canvas canvas) 
		{
			// Marks that the press began under this tool, so a release without a matching press is
			// ignored. Clearing pickedAbbrev stops an earlier abbreviation from being reused.
			this.pressed = true;
			pickedAbbrev = null;
			this.Editor.UnselectAll ();
			canvas.Refresh ();
			return base.MousePressed(e,canvas);
		}

		/// <summary>
		/// Handle mouse button down on a canvas object.
		/// </summary>
		/// <param name="e">Stuff about mouse state.</param>
		/// <param name="o">Object mouse is over.</param>
		/// <returns>True if mouse was handled, false to allow further mouse handling.</returns>
		public override bool MousePressed (MouseEventArgs e, CanvasObject o) 
		{
			this.pressed = true;
			pickedAbbrev = null;
			Canvas canvas = o.TheCanvas;
			this.Editor.UnselectAll ();
			canvas.Refresh ();
			return base.MousePressed(e,o);
		}
		/// <summary>
		/// Object coordinates of the last release on empty canvas; used when neither currentatom
		/// nor pickedAbbrev is set.
		/// </summary>
		private Point3d currentPos;
		[CleanupHint (CleanupHint.Hint.SetNull)]
		private Atom currentatom;
		/// <summary>
		/// Single popup instance, created by GetComboBoxForm and shared by both release handlers
		/// and the parse methods.
		/// </summary>
		private ComboboxForm _form;

		private ComboboxForm GetComboBoxForm()
		{
			if(_form == null)
			{
				_form = new ComboboxForm(this);
			}
			return _form;
		}

		/// <summary>
		/// Handle left mouse button up.
		/// </summary>
		/// <param name="e">Mouse args.</param>
		/// <param name="canvas"></param>
		/// <returns>True if mouse was handled, false to allow further mouse handling.</returns>
		public override bool MouseReleased (MouseEventArgs e, Canvas canvas) 
		{
			// A release whose press was not seen here is reported as unhandled.
			if(!pressed)
			{
				return false;
			}
			this.pressed = false;
			Console.WriteLine("pressed");
			// A right-button release is consumed without any change.
			if (e.Button != MouseButtons.Right)
			{
				// Left button was released - add atom.
				MoleculeRenderer Renderer = (MoleculeRenderer) canvas; 
				// Converts the click from screen pixels to drawing object coordinates.
				currentPos = new Point3d (canvas.objectx(e.X), Renderer.objecty(e.Y)); 
				// Clearing currentatom sends CreateOrUpdateAtom down the add path at currentPos.
				currentatom = null;
				ComboboxForm form = GetComboBoxForm();
				form.Owner = this.Editor.Integrator as Form;
				// Ctrl+click with non-empty text places that symbol straight away, without the
				// popup.
				if( (Control.ModifierKeys & Keys.Control) != 0 && form.comboBox1.Text != null && form.comboBox1.Text.Length > 0)
				{
					CreateOrUpdateAtom();
					return true;
				}
				// A click while the popup is open only closes it.
				if(form.Visible)
				{
					((Form)this.Editor.Integrator).Focus();
					form.Hide();
					return true;
				}


				Point toolpos = new Point(e.X, e.Y); 
				// The popup is a top-level form, so its location must be in screen coordinates.
				toolpos = this.Editor.DrawingPanel.PointToScreen(toolpos);  
				form.Location = toolpos;
				// If the last choice was the create-abbreviation sentinel, the box shows that
				// dialog's last markup instead of the sentinel text.
				if("Create abbreviation...".Equals(form.comboBox1.SelectedItem))
				{
					form.comboBox1.SelectedItem = null;
					form.comboBox1.Text = form.dialog == null ? string.Empty : form.dialog.Markup;
				}
                // Showing is queued on the editor's message loop, so it happens after the current
                // mouse event has been processed.
                this.Editor.BeginInvoke (new MethodInvoker(
									   delegate() 
				{
					form.Show();
				}
					));

			}
			return true;
		}

		/// <summary>
		/// Handle mouse button up on canvas object.
		/// </summary>
		/// <param name="e">Stuff about mouse state.</param>
		/// <param name="canvasObject">Object mouse is over.</param>
		/// <returns>True if mouse was handled, false to allow further mouse handling.</returns>
		public override bool MouseReleased (MouseEventArgs e, CanvasObject canvasObject) 
		{
			bool handled = false;
			if(pressed)
			{
				this.pressed = false;
				if (e.Button != MouseButtons.Right)
				{
					MoleculeRenderer Renderer = (MoleculeRenderer) canvasObject.TheCanvas; 
					// An atom takes precedence; an abbreviation is picked only when no atom is
					// rendered at the object.
					Atom atom = canvasObject.GetRenderedAtom ();
					if(atom == null)
					{
						Sgroup abbrev = canvasObject.GetRenderedSgroup();
						if(abbrev != null && !abbrev.IsSequenceAbbreviation() && !abbrev.IsLeavingGroup())
						{
							pickedAbbrev = abbrev;
						}
					}
					if(atom != null || pickedAbbrev != null)
					{
						// Ctrl applies the current combo text to the clicked atom or abbreviation
						// without showing the popup; only this case reports the event as handled.
						if( (Control.ModifierKeys & Keys.Control) != 0)
						{
							currentatom = atom;
							CreateOrUpdateAtom();
							handled = true;
						}
						else
						{

							ComboboxForm form = GetComboBoxForm();
							if(form.Visible)
							{
								((Form)this.Editor.Integrator).Focus();
								form.Hide();
							}
							// Places the popup at the atom's or abbreviation's own position,
							// converted to screen coordinates.
							Point3d atomCoord = atom != null ? atom.Xyz : pickedAbbrev.DataCoord;
							Point toolpos = new Point((int)Renderer.screenx(atomCoord.x),(int)Renderer.screeny(atomCoord.y)); 
							toolpos = this.Editor.DrawingPanel.PointToScreen(toolpos);
							form.Location = toolpos;
							// The box is prefilled with the abbreviation text, or with the atom's
							// full label when it is not a plain carbon or carries an isotope,
							// charge or radical. For a plain carbon, the box keeps its current
							// text.
							if(pickedAbbrev != null || (atom.Type != Atom.CARBON_TYPE || atom.Isotope != 0 || atom.Charge != 0 || atom.Radical != 0))
							{
								if(pickedAbbrev != null)
								{
									_form.comboBox1.SelectedItem = null;
									_form.comboBox1.Text = pickedAbbrev.Text;
								}
								else
								{
									form.CurrentSymbol = GetAtomSymbol(atom);
								}
							}
							// currentatom stays null when an abbreviation was picked; pickedAbbrev
							// then marks the target.
							currentatom = atom;
							form.Show();
						}
					}
				}
			}
			return handled;
		}

		private string GetAtomSymbol(Atom atom)
		{
			return GetAtomSymbol(atom, true);
		}

		/// <summary>
		/// Builds the label as mass prefix, name, optional H count, charge magnitude, sign and
		/// radical mark. An atom list uses AtomListLabel as its name. Example: a name of "N" with
		/// two labelled implicit hydrogens and a charge of +1 gives "NH2+"; a charge of -2 adds
		/// "2-". CreateOrUpdateAtom compares this label with the typed text to detect an unchanged
		/// atom.
		/// </summary>
		private string GetAtomSymbol(Atom atom, bool includeHydrogens)
		{
			string symbol;
			string AtomNam = atom.Name;

			if(atom.AtomNameList != null)
			{
				AtomNam = atom.AtomListLabel;
			}

            if (atom.Isotope != 0)
			{
				int iso = atom.Isotope;
				int am;
				// For these two isotope values the prefix is the calculated mass alone. For any
				// other value the prefix is the isotope plus that mass; for example, isotope 1
				// with a calculated mass of 12 gives "13".
				if (iso == 100 || iso == 200)
				{
					am = Editor.EditorModulePtable.InstanceAtomTypeCalcMass(atom.Type);
					symbol = am.ToString();
				}
				else
				{
					am = iso + Editor.EditorModulePtable.InstanceAtomTypeCalcMass(atom.Type);
					symbol = am.ToString();
				}
				symbol += AtomNam;
      		}
			else
			{
				symbol = AtomNam;
			}
			// A hydrogen count of 1 adds "H" and a larger count adds "H" plus the number. Labels
			// written back into the combo box pass false here, so they omit hydrogens.
			if(includeHydrogens)
			{
				int hyd = atom.ImplicitHydrogenCount;
				if (hyd > 0)
				{
					if (NeedsHydrogenLabel(atom))
					{
						symbol += "H";
						if (hyd > 1)
						{
							symbol = symbol + hyd;
						}
					}
				}
			}
			if (atom.Charge != 0)
			{
				// A magnitude is written only for charges beyond ±1.
				if (atom.Charge > 1 || atom.Charge < -1)
				{
					symbol = symbol + Math.Abs(atom.Charge);
				}
				if (atom.Charge > 0)
				{
					symbol += "+";
				}
				else
				{
					symbol += "-";
				}
			}


			if(atom.Radical!=0)
			{
				// The radical suffix depends on the application mode. In Ixlarix mode, 1 and 3 map
				// to "2.", 2 maps to "1." and other values to the value minus one followed by ".";
				// in other modes, 1, 2 and 3 map to ":", "." and "^^", and other values to ":".
				if (Editor.Renderer.Mode == Renderer.Preferences.ApplicationMode.Ixlarix)
				{
					switch (atom.Radical)
					{
						case 1:
						case 3:
							symbol += "2.";
							break;
						case 2:
							symbol += "1.";
							break;
						default:
							symbol += string.Empty+ (atom.Radical-1)+".";
							break;
					}
				}
				else
				{
					switch (atom.Radical)
					{
						case 1:
							symbol += ":" ;
							break;
						case 2:
							symbol += "." ;
							break;
						case 3:
							symbol += "^^" ;
							break;
						default:
							symbol += ":" ;
							break;
					}
				}
			}
			return symbol;
		}
		
		/// <summary>
		/// An explicit hydrogen count always gives a label. Otherwise the atom's own display
		/// setting decides: HETERO and HETEROTERMINAL apply to non-carbons, and HETEROTERMINAL also
		/// applies to atoms with fewer than two bonds. When the atom's setting is ALL, the renderer
		/// preference decides instead: All always gives a label, bit 1 selects non-carbons and bit
		/// 2 selects atoms with fewer than two bonds.
		/// </summary>
		bool NeedsHydrogenLabel ( Atom a )
		{
			if ( a.HydrogenCount != 0 )
			{
				return true;
			}
			if (a.DisplayHydrogens != Atom.HDisplayEnum.ALL)
			{
				if (a.DisplayHydrogens == Atom.HDisplayEnum.ALL ||
					( (a.DisplayHydrogens == Atom.HDisplayEnum.HETERO || a.DisplayHydrogens == Atom.HDisplayEnum.HETEROTERMINAL) && a.Type != Atom.CARBON_TYPE ) ||
					( (a.DisplayHydrogens == Atom.HDisplayEnum.HETEROTERMINAL) && a.BondCount < 2 ) )
				{
					return true;
				}
			}
			else if (Editor.Renderer.prefs.HydrogenDisplayMode != Renderer.Preferences.HydrogenDisplayMode.Off)
			{
				if ( Editor.Renderer.prefs.HydrogenDisplayMode == Renderer.Preferences.HydrogenDisplayMode.All ||
				( ( ((int) Editor.Renderer.prefs.HydrogenDisplayMode)&1 ) == 1 && a.Type != Atom.CARBON_TYPE ) ||
				( ( ((int) Editor.Renderer.prefs.HydrogenDisplayMode)&2 ) == 2 && a.BondCount < 2)
				)
				{
					return true;
				}
			}
			return false;
		}


		/// <summary>
		/// Replaces an abbreviation with one carbon atom at its centre. Each bond held by the
		/// abbreviation is recreated between the new atom and the neighbour outside the group, with
		/// the same order and copied properties, and the abbreviation is then destroyed.
		/// </summary>
		private Atom ConvertAbbreviationIntoAtom(Sgroup abbrev)
		{
			
			/*
			 * 568129: Abbreviation. It is impossible to make bonds to an abbreviation if the first click starting the bond is on top of the abbreviation. 
			 * WorkAround: Expand and then delete abbreviation.
			 */
			Atom atom1 = new Atom(Editor);
			atom1.Type = Atom.CARBON_TYPE;
			Molecule parentMolecule = (Molecule)abbrev.GetParent(Molecule.OTYPE);
			if (parentMolecule != null)
				parentMolecule.AddChild(atom1);
			Fragment parentFragment = (Fragment)abbrev.GetParent(Fragment.OTYPE);
			if (parentFragment != null)
				parentFragment.AddChild(atom1);
			ArrayList bonds = abbrev.GetChildrenOfType(Bond.OTYPE);
			if (bonds != null)
			{
				foreach (Bond bond1 in bonds)
				{
					Atom neighborAtom;
					Bond bond2;
					
					// The side of the bond whose atom lies inside the abbreviation decides which
					// end is the outside neighbour, and the new atom takes the inside end's
					// position in the new bond.
					if (bond1.GetAtom(0).HasParent(abbrev))
					{
						neighborAtom = bond1.GetAtom(1);
						bond2 = Chemistry.Edit.AddBond(parentMolecule, atom1, neighborAtom, bond1.Order);
					}
					else
					{
						neighborAtom = bond1.GetAtom(0);
						bond2 = Chemistry.Edit.AddBond(parentMolecule, neighborAtom, atom1, bond1.Order);
					}
					
					bond2.CopyProperties(bond1);
				}
			}
			Point3d position = abbrev.GetCenterPosition();
			atom1.Xyz = position;
			abbrev.Destroy();
			return atom1;
		}

		
		/// <summary>
		/// Applies the combo text to the current target. Retyping tries UpdateAtom, then a template
		/// through UpdateToAbbrev, then a bare labelled group. Adding tries AddAtom, then
		/// AddAbbrev, then a bare group at currentPos.
		/// </summary>
		private void CreateOrUpdateAtom()
		{
            GenericEditorModule Ed = this.Editor;
			MoleculeRenderer Renderer = (MoleculeRenderer) TheCanvas; 
			ComboboxForm f = GetComboBoxForm();
			Atom atom = null;
			string symbol = f.comboBox1.Text;
			Sgroup abbrev = null;
			if (currentatom != null || pickedAbbrev != null)
			{
				// Unchanged text applies nothing and skips the ring update. The comparison ignores
				// case for atoms but is exact for abbreviation text.
				if( (currentatom != null && GetAtomSymbol(currentatom).ToUpper().Equals(symbol.ToUpper())) ||
					(pickedAbbrev != null && pickedAbbrev.Text.Equals(symbol)))
				{
					return;
				}
				// Atom interpretation comes first, so text that is both an element symbol and a
				// template name becomes an atom.
				if (!UpdateAtom(currentatom, symbol))
				{
					abbrev = UpdateToAbbrev(currentatom, symbol);
					if (abbrev != null && abbrev.ExpandedFlag /*HOUSE KEEPING*/ )
					{
						// A genuine abbrev cannot be expanded, but house keeping can be. When UpdateToAbbrev identifies a house keeping it expands it.
						// We DELETE the abbrev so the user edit never shows up in the undo stack, it is kept off the record all together.
						Ed.ReOpenUndoBlock ("House keeping: Removing abbrevation");
						abbrev.Destroy ();
						abbrev = null;
						Ed.EndUndoBlock ();
					}
					else if( null == abbrev ) // we updated a non expanded sgroup - most likely house keeping, but not guaranteed.
					{
                        
						abbrev = CreateAbbrev(currentatom, symbol);
					}
				}
				else
				{
					// Only a successful retype selects the atom; on the template and group paths
					// atom stays null.
					atom = currentatom; // Set the atom for selection.
				}
			}
			else
			{
				atom = AddAtom(Renderer, currentPos, symbol);
				if (atom == null)
				{
					abbrev = AddAbbrev(currentPos, symbol);
					if (abbrev != null && abbrev.ExpandedFlag /*HOUSE KEEPING*/ )
					{
						// A genuine abbrev cannot be expanded, but house keeping can be. When AddAbbrev identifies a house keeping it expands it.
						// We DELETE the abbrev so the user edit never shows up in the undo stack, it is kept off the record all together. 
						Ed.ReOpenUndoBlock ("House keeping: Removing abbrevation");
						abbrev.Destroy ();
						abbrev = null;
						Ed.EndUndoBlock ();
					}
					else if( null == abbrev ) // we updated a non expanded sgroup - most likely house keeping, but not guaranteed.
					{
						abbrev = CreateAbbrev(currentPos, symbol);
					}
				}
			}
            // Ring perception and aromaticity run on the whole editor molecule after each applied
            // edit.
            this.Editor.Molecule.FindRings();
            this.Editor.Molecule.MakeRingsAromatic();
			this.Editor.Renderer.Refresh();
			// The selection is the atom, or an unexpanded group as a whole, or the atoms and inner
			// bonds of an expanded group.
			if (this.Editor.Renderer.prefs.SelectLastDrawnItems)
			{
				if (atom != null) 
				{
					this.Editor.UnselectAll();
					this.Editor.SelectObject(atom);
				} 
				else if (abbrev != null) 
				{
					this.Editor.UnselectAll();
					if (!abbrev.ExpandedFlag)
					{
						this.Editor.SelectObject(abbrev);
					}
					else 
					{
						ArrayList atomList = abbrev.Atoms;
						if (atomList != null)
						{
							foreach (Atom atom1 in atomList)
							{
								this.Editor.SelectObject(atom1);
							}
						}

						ArrayList bondList = abbrev.InsideBonds;
						if (bondList != null)
						{
							foreach (Bond bond in bondList)
							{
								this.Editor.SelectObject(bond);
							}
						}
					}
				}
			}
		}
		/// <summary>
		/// Returns true when the text is accepted as an element or an atom list; false makes the
		/// caller try templates next. Called only with currentatom or pickedAbbrev set. The empty
		/// check must come first, because InterpreteAtomProperties reads the first character.
		/// </summary>
		private bool UpdateAtom( Atom atom, string symbol )
		{
			int atomtype;
			ICollection exceededValenceAtoms;

			if ( symbol.Length <= 0 ) return false;
			atomtype = InterpreteAtomProperties(symbol);

			// Undecorated text makes the parse return -1, so the whole text is then looked up as a
			// plain symbol.
			if(atomtype < 0)
			{
				atomtype = Editor.EditorModulePtable.InstanceGetAtomTypeFromSymbol(symbol);
			}
			// This type value is treated as not being a symbol, so the text goes on to the
			// atom-list branch.
			if(atomtype == 270)
			{
				atomtype = -1;
			}
			if ( atomtype >= 0 ) // A symbol
			{
				// An explicit H count must equal the free valence the new type would have here,
				// otherwise the text is rejected.
				if (hydrogenNum >= 0)
				{
					int valence = 0;
					
					if(atom != null)
					{
						int charge = atom.Charge;
						int radical = atom.Radical;
						int valence1 = atom.Valence;
						int lps = atom.LonePairStyle;
						// Charge, radical, valence and lone-pair settings are removed only while
						// FreeValence(atomtype) is computed, and are then restored, so they do not
						// affect the count.
						atom.RemoveProperty( Atom.CHARGE );
						atom.RemoveProperty( Atom.RADICAL );
						atom.RemoveProperty( Atom.VALENCE );
						atom.RemoveProperty( Atom.LONEPAIRS_STYLE );
						atom.RemoveProperty( Atom.LONE_PAIRS );
						valence = atom.FreeValence(atomtype);
						atom.Charge = charge;
						atom.Radical =radical;
						atom.Valence = valence1; 
						atom.LonePairStyle = lps;
					}
					else if(pickedAbbrev != null)
					{
						int lonePairs = 0;
						// For an abbreviation, the table valence for its bond count minus that
						// bond count is the hydrogen room of the atom that will replace it.
						valence = Chemistry.PTable.Valence(atomtype,0,0,pickedAbbrev.BondCount,0, ref lonePairs);
						valence -= pickedAbbrev.BondCount;
					}


					if (valence != hydrogenNum)
					{
						// Number of H's not correct for this type of atom
						return false;
					}
				}
				if (isotope != 0 )
				{
					// An isotope outside the table's range for the type rejects the text.
					int isoMin  = Editor.EditorModulePtable.InstanceAtomTypeCalcIsoMin (atomtype);
					int isoMax  = Editor.EditorModulePtable.InstanceAtomTypeCalcIsoMax (atomtype);
					if ( isotope < isoMin || isotope > isoMax )
					{
						return false;
					}
				}
				if (charge != 0 )
				{
					// Positive charge may not exceed the type value, capped at 15, and negative
					// charge may not go below -15. For example, type 3 allows -15 to +3, and type
					// 20 allows -15 to +15.
					int cm = atomtype<15 ? atomtype : 15;
					if (charge > cm || charge < -15)
					{
						return false;
					}
				}

                Editor.BeginUndoBlock(strUndoAtomNameChange);

				if(pickedAbbrev != null)
				{
					// The abbreviation is turned into an atom inside the same undo block, so undo
					// restores it together with the retype.
					atom = ConvertAbbreviationIntoAtom(pickedAbbrev);
					pickedAbbrev = null;
				}
				// An atom carrying an R-group label loses its second attachment before it is
				// retyped.
				string rGroup = atom.RGroupLabel;

				if (rGroup != null && rGroup.Length > 0)
				{
					atom.DeleteSecondAttachment();
				}

				// The stored name is the table's symbol for the type, not the typed text.
				symbol = Editor.EditorModulePtable.InstanceGetAtomSymbolFromType(atomtype);
				atom.SetProperty(Atom.NAME, symbol);
				atom.SetProperty (Atom.TYPE, atomtype);
				// Removing the list properties turns a former atom-list atom into a plain atom.
				atom.RemoveProperty (Atom.ATOMLISTLOGIC);
				atom.RemoveProperty (Atom.ATOMNAMELIST);
				if ( isotope != 0 )
				{
					int mass = Editor.EditorModulePtable.InstanceAtomTypeCalcMass (atomtype);
					SetIsotope (atom, isotope, mass);
				}
				else
				{
					atom.Isotope = 0;
				}
				// Charge and radical are overwritten with the parsed values, so typing "N" over
				// "N+" removes the charge.
				atom.Charge = charge;
				atom.Radical = radical;
				// An explicit H count switches the atom to showing all hydrogens with automatic
				// placement.
				if (hydrogenNum >= 0)
				{
					atom.DisplayHydrogens = Atom.HDisplayEnum.ALL;
					atom.HPosition = Atom.HPositionEnum.AUTO;
				}

                Editor.EndUndoBlock();

				Editor.Renderer.ValidateFoundationObject(atom);
				
				// Over-valent atoms are collected after the change and handed to the editor's
				// valence handling once the canvas is updated.
				exceededValenceAtoms = Editor.GetExceededValenceAtoms(atom);
				TheCanvas.UpdateContents();				
				
				if (exceededValenceAtoms != null && exceededValenceAtoms.Count > 0)
				{
					Editor.DoValenceChange(exceededValenceAtoms);
				}
			}
			else		// check for atom list
			{
				// Parses "[A,B,...]" with an optional leading "NOT", which sets the list logic.
				// Entries whose type lookup is not positive are skipped, and a list with no valid
				// entries fails.
				symbol = symbol.Trim();
				bool atomListLogic = false;
				if(symbol.StartsWith("NOT"))
				{
					atomListLogic = true;
					symbol = symbol.Substring(3).Trim();
				}
				if(symbol.StartsWith("[")&& symbol.EndsWith("]"))
				{
					symbol = symbol.Substring(1, symbol.Length - 2);
					string[] symbols = symbol.Split(',');
					ArrayList names = new ArrayList();
					foreach(string sym in symbols)
					{
						string name = sym.Trim ();
						int atType = Editor.EditorModulePtable.InstanceGetAtomTypeFromSymbol (name);
						if(atType > 0)
						{
							name = Editor.EditorModulePtable.InstanceGetAtomSymbolFromType (atType);
							names.Add (name);
						}
					}
					if(names.Count > 0)
					{
						Editor.BeginUndoBlock(strUndoAtomNameChange);
						if(pickedAbbrev != null)
						{
							atom = ConvertAbbreviationIntoAtom(pickedAbbrev);
							pickedAbbrev = null;
						}
						string rGroup = atom.RGroupLabel;

						if (rGroup != null && rGroup.Length > 0)
						{
							atom.DeleteSecondAttachment();
						}
						// The atom becomes an atom-list atom, named "L", with the normalised names
						// and the logic flag.
						atom.SetProperty(Atom.ATOMLISTLOGIC, atomListLogic);
						atom.SetProperty(Atom.ATOMNAMELIST, names);
						atom.SetProperty(Atom.NAME, "L");
						Editor.EndUndoBlock();
						Editor.Renderer.ValidateFoundationObject(atom);

						symbol = atom.AtomListLabel;
					}
					else
					{
						symbol = null;
					}
				}
				else
				{
					symbol = null;
				}
			}
			// On success, the combo box shows and records the label without hydrogens, and no item
			// is selected.
			if(symbol != null)
			{
				ComboboxForm form = GetComboBoxForm();
				string s = GetAtomSymbol(atom, false);
				form.AddItemToList(s);
				form.comboBox1.SelectedItem = null;
				form.comboBox1.Text = s;
			}
			return symbol != null;
		}

		/// <summary>
		/// Resets the shared parse fields on every call. A type is returned only when the text
		/// carries an H count or an isotope, charge or radical; bare text returns -1, and callers
		/// then look it up as a plain symbol.
		/// </summary>
		private int InterpreteAtomProperties ( string symbol )
		{
			int atomtype = -1;
			int i = 0;
			char ch = symbol[0];
			isotope = 0;
			radical = 0;
			charge = 0;
			atomNam = string.Empty;
			hydrogenNum = -1;
			// A leading digit is read as an isotope before the name. If "H" follows, the isotope
			// and name are discarded, so the text is not read as decorated.
			if (char.IsDigit(ch))
			{
				if ( symbol.Length > i ) 
				{
					i = HandleIsotope (symbol, 0);
				}
				if ( symbol.Length > i ) 
				{
					i = HandleAtomName (symbol, i);
				}
				if (symbol.Length > i && (symbol[i] == 'H' || symbol[i] == 'h') )
				{
					isotope = 0;
					atomNam = string.Empty;
				}
			}
			else // starts with non-digit
			{
                i = HandleAtomName(symbol, 0);
                // After the name, "H" alone gives hydrogenNum 1, and "H" followed only by digits
                // gives that count. For "CH3", if the name ends at index 1, hydrogenNum becomes 3.
                if (atomNam.Length > 0 && symbol.Length >= i + 1)
                {
                    if (symbol[i] == 'H' || symbol[i] == 'h')
                    {
                        if (symbol.Length == i + 1)
                        {
                            hydrogenNum = 1;
                            atomtype = Editor.EditorModulePtable.InstanceGetAtomTypeFromSymbol(atomNam);
                        }
                        else if (IsInteger(symbol.Substring(i + 1)))
                        {
                            int hydrogens = int.Parse(symbol.Substring(i + 1));
                            if (hydrogens >= 0)
                            {
                                hydrogenNum = hydrogens;
                                atomtype = Editor.EditorModulePtable.InstanceGetAtomTypeFromSymbol(atomNam);
                            }
                        }
                    }
                }
			}

			// Without an H count, a radical mark may stand either before or after the charge, so
			// it is looked for on both sides.
			if ( hydrogenNum < 0 && atomNam.Length > 0 )
			{
				if (symbol.Length > i) 
				{
					i = HandleRadical (symbol, i);
				}
				if ( symbol.Length > i )
				{
					i = HandleCharge (symbol, i);
				}
				if ( symbol.Length > i )
				{
					i = HandleRadical (symbol, i);
				}
				// Text identical in length to the bare name counts as undecorated and returns -1.
				if ( symbol.Length != atomNam.Length )
				{
					if ( isotope != 0 || charge != 0 || radical != 0 )
					{
						atomtype = Editor.EditorModulePtable.InstanceGetAtomTypeFromSymbol (atomNam);
					}
				}
			}
			return (atomtype);
		}

		/// <summary>
		/// True only for non-empty all-digit strings, so int.Parse never sees a sign. Digit strings
		/// beyond the int range make int.Parse throw an OverflowException.
		/// </summary>
		public static bool IsInteger ( string theValue )
		{
		    return _isNumber.Match ( theValue ).Success;
		}

		/// <summary>
		/// Adds an atom or an atom list typed as <paramref name="symbol"/> at the given position.
		/// </summary>
		/// <param name="renderer"></param>
		/// <param name="position"></param>
		/// <param name="symbol"></param>
		/// <returns>The new atom, or null if the symbol is not an atom.</returns>
		private Atom AddAtom(MoleculeRenderer renderer, Point3d position, string symbol)
		{
			Atom newAtom = null; 
			int atomtype;
			if ( symbol.Length <= 0 ) return null;
			atomtype = InterpreteAtomProperties (symbol);
			// A lone "L" is kept from the plain-symbol lookup and goes to the atom-list branch,
			// which needs brackets, so it falls through to templates.
			if(atomtype < 0 && !"L".Equals(symbol))
			{
				atomtype = Editor.EditorModulePtable.InstanceGetAtomTypeFromSymbol (symbol);
			}
			if ( atomtype >= 0 ) // A symbol
			{
				if (hydrogenNum >= 0)
				{
					int valenz = 0;
					
					// For a new, unbonded atom, the table valence with no charge, radical or bonds
					// must equal the typed H count.
					if (Chemistry.PTable.Valence (atomtype, 0, 0, 0, 0, ref valenz) != hydrogenNum)
					{
						return null;
					}
				}
				if (isotope != 0 )
				{
					int isoMin  = Editor.EditorModulePtable.InstanceAtomTypeCalcIsoMin (atomtype);
					int isoMax  = Editor.EditorModulePtable.InstanceAtomTypeCalcIsoMax (atomtype);
					if ( isotope < isoMin || isotope > isoMax )
					{
						return null;
					}
				}
				if (charge != 0 )
				{
					int cm = atomtype<15 ? atomtype : 15;
					if (charge > cm || charge < -15)
					{
						return null;
					}
				}
                Editor.BeginUndoBlock(strUndoNewAtomInsert);
				// now we can create the atom
				Atom theAtom = newAtom = Atom.AddAtom (Editor.Molecule, null, position);
				
				theAtom.SetProperty (Atom.NAME, Editor.EditorModulePtable.InstanceGetAtomSymbolFromType (atomtype));
				theAtom.SetProperty (Atom.TYPE, atomtype );
				if ( isotope != 0 )
				{
					int mass = Editor.EditorModulePtable.InstanceAtomTypeCalcMass (atomtype);
					SetIsotope (theAtom, isotope, mass);
				}
				// Charge and radical are set on the new atom only when they are non-zero.
				if ( charge != 0 ) theAtom.Charge = charge;
				if ( radical != 0 ) theAtom.Radical = radical;
				if ( hydrogenNum >= 0 ) 
				{
					theAtom.DisplayHydrogens = Atom.HDisplayEnum.ALL;
					theAtom.HPosition = Atom.HPositionEnum.AUTO;
				}
				renderer.ValidateFoundationObject ( theAtom );
				Editor.EndUndoBlock ();
				ICollection exceededValenceAtoms = Editor.GetExceededValenceAtoms(theAtom);
				TheCanvas.UpdateContents();				
				
				if (exceededValenceAtoms != null && exceededValenceAtoms.Count > 0)
				{
					Editor.DoValenceChange(exceededValenceAtoms);
				}
			}
			else		// check for atom list
			{
				symbol = symbol.Trim();
				bool atomListLogic = false;
				if(symbol.StartsWith("NOT"))
				{
					atomListLogic = true;
					symbol = symbol.Substring(3).Trim();
				}
				// The same bracket and "NOT" syntax as in UpdateAtom; a valid list creates an "L"
				// atom at the position.
				if(symbol.StartsWith("[")&& symbol.EndsWith("]"))
				{
					symbol = symbol.Substring(1, symbol.Length - 2);
					string[] symbols = symbol.Split(',');
					ArrayList names = new ArrayList();
					foreach(string sym in symbols)
					{
						string name = sym.Trim ();
						int atType = Editor.EditorModulePtable.InstanceGetAtomTypeFromSymbol (name);
						if(atType > 0)
						{
							name = Editor.EditorModulePtable.InstanceGetAtomSymbolFromType (atType);
							names.Add (name);
						}
					}
					if(names.Count > 0)
					{
						Editor.BeginUndoBlock(strUndoNewAtomInsert);
						Atom theAtom = newAtom = Atom.AddAtom (this.Editor.Molecule, null, position);
						theAtom.SetProperty(Atom.ATOMLISTLOGIC, atomListLogic);
						theAtom.SetProperty(Atom.ATOMNAMELIST, names);
						theAtom.SetProperty(Atom.NAME, "L");
						renderer.ValidateFoundationObject ( theAtom );
						Editor.EndUndoBlock();
					}
					else
					{
						return null;
					}
				}
				else
				{
					return null;
				}
			}
			// Records the new atom's label without hydrogens, as UpdateAtom does.
			if(newAtom != null)
			{
				ComboboxForm form = GetComboBoxForm();
				string s = GetAtomSymbol(newAtom, false);
				form.AddItemToList(s);
				form.comboBox1.SelectedItem = null;
				form.comboBox1.Text = s;
			}
			return newAtom;
		}

		#region M
		/// <summary>
		/// InitTemplateStore.
		/// </summary>
		public virtual void InitTemplateStore()
		{
			if( this.templateStore == null )
			{
				this.templateStore = this.Editor.TemplateStore;
			}
		}

		/// <summary>
		/// UpdateToAbbrev.
		/// </summary>
		/// <param name="atom"></param>
		/// <returns></returns>
		private Sgroup UpdateToAbbrev(Atom atom, string text)
		{
			this.InitTemplateStore();
			Molecule template = this.templateStore.FindTemplateInTree(text, true, true, false);
			return AddTemplate(template, null, atom);
		}

		/// <summary>
		/// AddAbbrev.
		/// </summary>
		/// <param name="pos"></param>
		/// <returns></returns>
		private Sgroup AddAbbrev(Point3d pos, string text)
		{
			this.InitTemplateStore();
			Molecule template = this.templateStore.FindTemplateInTree(text, true, true, false);
			return AddTemplate(template, pos, null);
		}

		/// <summary>
		/// AddTemplate.
		/// </summary>
		/// <param name="template"></param>
		/// <param name="pos"></param>
		/// <param name="atom"></param>
		/// <returns></returns>
		public Sgroup AddTemplate(Molecule template, Point3d pos, Atom atom)
		{
			// Empty, reaction and R-group templates are refused, and the caller falls back to a
			// bare labelled group.
			if (template == null || template.AtomCount <= 0 || template.IsReaction() || template.HasRgroup())
			{
				return null;
			}
			Molecule mol = Editor.Molecule;
			template = template.Copy;
			// The template is scaled to the drawing's mode bond length, or to the standard length
			// when the drawing has no bonds yet.
			double bondLength = Editor.Renderer.Preferences.StandardBondLength;
			if (mol.BondCount > 0)
			{
				bondLength = mol.ModeBondLength;
			}
			template.ScaleModeBondLengthTo(bondLength);
			Node highlightInfo = template.GetChild(HighlightInfo.OTYPE);
			if (highlightInfo != null)
			{
				highlightInfo.Destroy();
			}
			Editor.BeginUndoBlock(strUndoAddTemplate);
			Molecule newMolecule = null;
			if (pos != null)
			{
				double x = pos.x;
				double y = pos.y;
				// A coordinate of double.MaxValue means no position was given, so the canvas
				// origin is used.
				if (x == double.MaxValue || y == double.MaxValue)
				{
					Canvas canvas = Editor.Renderer;
					x = canvas.XOriginObj;
					y = canvas.YOriginObj;
				}
				newMolecule = TemplateSupport.AddTemplateToMolecule(mol, template, x, y);
			}
			else if (atom != null || pickedAbbrev != null)
			{
				if (atom != null)
				{
					newMolecule = TemplateSupport.CreateTemplateAtAtom(mol, template, atom);
				}
				else if (pickedAbbrev != null)
				{
					// A picked abbreviation is first replaced by a carbon atom, and the template
					// is built at that atom.
					Atom abbrevAtom = ConvertAbbreviationIntoAtom(pickedAbbrev);
					newMolecule = TemplateSupport.CreateTemplateAtAtom(mol, template, abbrevAtom);
					pickedAbbrev = null;
				}
				newMolecule = mol.AddMolecule(newMolecule);
			}
			// A non-zero initial-display preference creates the group expanded, and
			// CreateOrUpdateAtom then discards such groups.
			bool isExpanded = Editor.Renderer.Preferences.TypeInAbbreviationInitialDisplay != 0;
			Sgroup sgroup = CreateSGroup(newMolecule, mol, atom, null, template, isExpanded);
			FinalizeMoleculeAddition(newMolecule, sgroup, atom);
			// The temporary molecule is emptied before it is destroyed, so its atoms, now in the
			// drawing, are not destroyed with it.
			if (newMolecule != null)
			{
				newMolecule.RemoveAllChildren();
				newMolecule.Destroy();
				newMolecule = null;
			}
			// The finished group moves into the fragment of its first atom.
			if (sgroup != null)
			{
				ArrayList sgroupAtoms = sgroup.GetChildrenOfType(Atom.OTYPE);
				if (sgroupAtoms != null && sgroupAtoms.Count > 0)
				{
					Atom firstAtom = (Atom)sgroupAtoms[0];
					if (firstAtom != null)
					{
						Fragment fragment = (Fragment)firstAtom.GetParent(Fragment.OTYPE);
						if (fragment != null)
						{
							fragment.AddChild(sgroup);
						}
					}
				}
			}
			Editor.EndUndoBlock();
			return sgroup;
		}

		/// <summary>
		/// CreateSGroup.
		/// </summary>
		/// <returns></returns>
		public virtual Sgroup CreateSGroup(Molecule template, Molecule canvasMol, Atom targetAtom, ArrayList newAtoms, Molecule origTemplate, bool isExpanded)
		{
			if( template != null ) 
			{
				// see if an SGroup exists
				ArrayList sgroupList = template.GetChildrenOfType(Sgroup.OTYPE);
				if (sgroupList != null)
				{
					foreach (Sgroup templateSgroup in sgroupList)
					{
						if (templateSgroup.Type == "SUP")
						{
							int atomCount = template.AtomCount;
							if (templateSgroup.AtomCount >= atomCount)
							{
								templateSgroup.ExpandedFlag = isExpanded;
								canvasMol.AddChild (templateSgroup);
								if (origTemplate.Name != null && origTemplate.Name.Length > 0)
								{
									templateSgroup.Text = origTemplate.Name;
								}
								return templateSgroup;
							}
						}
					}
				}

				// New groups are numbered one past the current count; with three existing groups
				// the new one is 4.
				ArrayList childrenOfType = canvasMol.GetChildrenOfType(Sgroup.OTYPE);
				int sgroupNumber;
				if (childrenOfType == null)
				{
					sgroupNumber = 1;
					
				}
				else
				{
					sgroupNumber = childrenOfType.Count + 1;
				}
				Sgroup newSGroup = new Sgroup(sgroupNumber);
				canvasMol.AddChild (newSGroup);
				newSGroup.Type = "SUP";
				string abbrevName = origTemplate.GetStringProperty(Molecule.NAME);
				// Text after the first '.' in the template name is dropped, so "OMe.2" becomes
				// "OMe".
				int pos = abbrevName.IndexOf('.');
				if (pos >= 0)
					abbrevName = abbrevName.Substring(0, pos);	// cut off extra info after "."
				newSGroup.Text = abbrevName;
				newSGroup.ExpandedFlag = isExpanded;
				ArrayList atomList = template.GetChildrenOfType(Atom.OTYPE);
				if (atomList != null)
				{
					for (int j = 0; j < atomList.Count; j++)
					{
						Atom atom = (Atom)atomList[j];
						if (newAtoms == null || !newAtoms.Contains(atom))
						{
							newSGroup.AddChild (atom);
						}
						ArrayList bondList = atom.GetParentsOfType(Bond.OTYPE);
						if (bondList != null)
						{
							for (int l = 0; l < bondList.Count; l++)
							{
								Bond bond = (Bond)bondList[l];
								Atom otherAtom = bond.GetOtherAtom(atom);
								if (!otherAtom.HasParent(template) || (newAtoms != null && newAtoms.Contains (otherAtom)))
								{
									if (!newSGroup.HasChild(bond))
									{
										newSGroup.AddChild (bond);
									}
								}
							}
						}
					}
				}
				return newSGroup;
			}
			return null;
		}

		/// <summary>
		/// CreateAbbrev.
		/// </summary>
		/// <param name="atom"></param>
		/// <returns></returns>
		private Sgroup CreateAbbrev(Atom atom, string text)
		{
			ArrayList childrenOfType = Editor.Molecule.GetChildrenOfType(Sgroup.OTYPE);
			int sgroupNumber;
			if (childrenOfType == null)
			{
				sgroupNumber = 1;
					
			}
			else
			{
				sgroupNumber = childrenOfType.Count + 1;
			}
			Sgroup newSGroup = new Sgroup(sgroupNumber);
			Editor.BeginUndoBlock(strUndoNewAbbrev);
			Editor.Molecule.AddChild(newSGroup);
			newSGroup.Type = "SUP";
			newSGroup.Text = text;
			newSGroup.ExpandedFlag = false;
			if(pickedAbbrev != null)
			{
				atom = ConvertAbbreviationIntoAtom(pickedAbbrev);
				pickedAbbrev = null;
			}
			newSGroup.AddChild(atom);
			atom.AgeUp();

			// add neighbor bonds to the group
			ArrayList bondList = atom.Bonds;
			if (bondList != null)
			{
				foreach (Bond bond in bondList)
				{
					newSGroup.AddChild (bond);
					bond.AgeUp();
				}
			}
			Fragment.PerceiveFragments(Editor.Molecule);
			Editor.EndUndoBlock();
			return newSGroup;
		}

		/// <summary>
		/// CreateAbbrev.
		/// </summary>
		/// <param name="pos"></param>
		/// <returns></returns>
		private Sgroup CreateAbbrev(Point3d pos, string text)
		{
			Editor.BeginUndoBlock(strUndoNewAbbrev);
			Atom atom = Atom.AddAtom (Editor.Molecule, null, pos);
			atom.Type = Atom.CARBON_TYPE;
			ArrayList childrenOfType = Editor.Molecule.GetChildrenOfType(Sgroup.OTYPE);
			int sgroupNumber;
			if (childrenOfType == null)
			{
				sgroupNumber = 1;
					
			}
			else
			{
				sgroupNumber = childrenOfType.Count + 1;
			}
			Sgroup newSGroup = new Sgroup(sgroupNumber);
			Editor.Molecule.AddChild(newSGroup);
			newSGroup.Type = "SUP";
			
			newSGroup.Text = text;
			newSGroup.ExpandedFlag = false;
			newSGroup.AddChild(atom);
			Fragment.PerceiveFragments(Editor.Molecule);
			Editor.EndUndoBlock();
			return newSGroup;
		}

		/// <summary>
		/// FinalizeMoleculeAddition.
		/// </summary>
		/// <param name="template"></param>
		/// <param name="sgroup"></param>
		/// <param name="fuseAtom"></param>
		private void FinalizeMoleculeAddition(Molecule template, Sgroup sgroup, Atom fuseAtom)
		{
			Molecule mol = Editor.Molecule;
			ArrayList invalidatedAtomList = new ArrayList (10);
			if( template != null) 
			{
				ArrayList atomList = template.GetChildrenOfType(Atom.OTYPE);
				Atom asteriskAtom = null;
				Atom anchorAtom = null;
				if (atomList != null)
				{
					for (int j = 0; j < atomList.Count; j++)
					{
						Atom atom = (Atom)atomList[j];
						if (atom != null)
						{
							if (sgroup != null)
							{
							if(!atom.HasParent(sgroup))
								asteriskAtom = atom;
							}
						}					
					}
					for (int j = 0; j < atomList.Count; j++)
					{
						Atom atom = (Atom)atomList[j];
						if (atom != null && atom.HasBondToAtom( asteriskAtom ))
							anchorAtom = atom;
					}
					mol.FuseMolecule(atomList, -1.0, invalidatedAtomList,
						true, fuseAtom, true);
					// Filter out atoms of the new molecule that are not part of the template, eg. anchor atom
					for (int j = 0; j < invalidatedAtomList.Count; j++)
					{
						Atom atom = (Atom)invalidatedAtomList[j];
						
						if (atom != null )
						{
							if(anchorAtom == null || !atom.HasBondToAtom( anchorAtom ) )
							{
								if(!atom.HasParent(sgroup))
									sgroup.AddChild(atom);
							}
						}					
					}
					
					// add bonds to group
					ArrayList sgAtomList = sgroup.GetChildrenOfType(Atom.OTYPE);
					if (sgAtomList != null)
					{
						for (int j = 0; j < sgAtomList.Count; j++)
						{
							Atom atom = (Atom)sgAtomList[j];
							ArrayList bondList = atom.GetParentsOfType(Bond.OTYPE);
							if (bondList != null)
							{
								for (int l = 0; l < bondList.Count; l++)
								{
									Bond bond = (Bond)bondList[l];
									Atom otherAtom = bond.GetOtherAtom(atom);
									if (!otherAtom.HasParent(sgroup))
									{
										if (!sgroup.HasChild(bond))
										{
											sgroup.AddChild (bond);
										}
									}
								}
							}
						}
					}
				}
			}
			mol.FindRings();
			mol.MakeRingsAromatic ();
			Editor.Renderer.Refresh();
		}
		#endregion		

		/// <summary>
		/// Any object entered is highlighted. The result is false for groups that are not "SUP" and
		/// for sequence abbreviations and leaving groups, the last two matching the exclusions in
		/// MouseReleased.
		/// </summary>
		public override bool ObjectEntered(MouseEventArgs e, CanvasObject canvasObject)
		{
			canvasObject.Highlight = true;
			Sgroup gSgroup = canvasObject.GetRenderedSgroup();
			if(gSgroup != null)
			{
				if(gSgroup.Type != "SUP" || gSgroup.IsSequenceAbbreviation() || gSgroup.IsLeavingGroup())
				{
					return false;
				}
			}
			return true;
		}

		public override bool ObjectExited(MouseEventArgs e, CanvasObject canvasObject)
		{
			canvasObject.Highlight = false;
			return true;
		}

		/// <summary>
		/// Creates a bare labelled group at the current target: the atom or picked abbreviation
		/// when set, otherwise at currentPos. The group is selected when the preference asks for
		/// it.
		/// </summary>
		internal override void Apply_Click(string abbrevText, bool contractChecked)
		{
			Sgroup abbrev = null;
			if(currentatom != null || pickedAbbrev != null)
			{
				abbrev = CreateAbbrev(currentatom, abbrevText);
			}
			else
			{
				abbrev = CreateAbbrev(currentPos, abbrevText);
			}

			if (Editor.Renderer.prefs.SelectLastDrawnItems &&
				abbrev != null)
			{
				Editor.UnselectAll();
				Editor.SelectObject(abbrev);
			}
			Editor.Renderer.Refresh();
		}

        /// <summary>
        /// Atoms and Sgroups are the object types reported through HandledObjectTypes.
        /// </summary>
        [CleanupHint(CleanupHint.Hint.NoChange)]
        public NodeProperty[] toolObjectTypes = { Atom.OTYPE, Sgroup.OTYPE };

        public override NodeProperty[] HandledObjectTypes
        {
            get
            {
                return toolObjectTypes;
            }
        }

		/// <summary>
		/// Labels for the undo blocks opened by this tool.
		/// </summary>
		private readonly string strUndoAtomNameChange = "change atom type";
		private readonly string strUndoNewAtomInsert = "insert atom";
		private readonly string strUndoNewAbbrev = "add new abbreviation";
		private readonly string strUndoAddTemplate = "add template";
	}
}
