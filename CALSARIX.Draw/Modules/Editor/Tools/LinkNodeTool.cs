/*
 * Lets the user mark atoms as repeatable link nodes with a maximum repeat count from 2 to 100, or
 * turn that off. The popup step offers the repeat item only for atoms that sit between exactly two
 * bonds of equal order. Choosing the item opens a modal grid of toggle buttons built by
 * createPaletteDialog. A button click comes back to actionPerformed, which works inside one undo
 * block: it either removes each atom's LINKNODE Sgroup or creates or updates one through
 * createRelatedSgroup and setBracketBetweenAtoms. It then closes the dialog held in the shared
 * dialog field and refreshes the canvas.
 */
namespace CALSARIX.Draw.Modules.Editor.Tools
{
	using Atom = CALSARIX.Draw.Chemistry.Atom;
	using Bond = CALSARIX.Draw.Chemistry.Bond;
	using Fragment = CALSARIX.Draw.Chemistry.Fragment;
	using Molecule = CALSARIX.Draw.Chemistry.Molecule;
	using Sgroup = CALSARIX.Draw.Chemistry.Sgroup;
	using LinkNodes = CALSARIX.Draw.Chemistry.Sgroup;
	using Node = CALSARIX.Draw.Nodes.Node;
	using InsideSGroup = CALSARIX.Draw.Chemistry.InsideSgroup;
	using OutsideSGroup = CALSARIX.Draw.Chemistry.OutsideSgroup;
	using ToggleButton = CALSARIX.Draw.Gui.ToggleButton;
	using DrawMenuItem = CALSARIX.Draw.Gui.DrawMenuItem;
	using CanvasObject = CALSARIX.Draw.Rendering.CanvasObject;
	using Canvas = CALSARIX.Draw.Rendering.Canvas;
	using MoleculeRenderer = CALSARIX.Draw.Rendering.MoleculeRenderer;
	using PropertiesDialog = CALSARIX.Draw.Gui.PropertiesDialog;
	using ArrayList = System.Collections.ArrayList;
	using Component = System.ComponentModel.Component;
	using EditorBrowsable = System.ComponentModel.EditorBrowsableAttribute;
	using EditorBrowsableState = System.ComponentModel.EditorBrowsableState;
	using Graphics = System.Drawing.Graphics;
	using Point = System.Drawing.Point;
	using Size = System.Drawing.Size;
	using SizeF = System.Drawing.SizeF;
	using MouseEvent = System.Windows.Forms.MouseEventArgs;
	/// <summary>
	/// Class to handle repeat atoms.
	/// </summary>
	[EditorBrowsable(EditorBrowsableState.Never)]
	public class LinkNodeTool : AtomAnnotationTool
	{
	  /// <summary>
	  /// Menu name that actionPerformed compares with DrawMenuItem.MenuName to open the repeat
	  /// palette.
	  /// </summary>
	  public const string REPEAT = "repeat";

	  /// <summary>
	  /// Set by createPaletteDialog and read by actionPerformed, so that a button click can end the
	  /// modal dialog it was raised from.
	  /// </summary>
	  internal PropertiesDialog dialog;

	  private const int SUBCOUNT_MAX = 15;

	  public LinkNodeTool(GenericEditorModule editor, Widget w) : base(editor, w)
	  {
	  }

	  /// <summary>
	  /// Used to add menu itmes to the Popup menu.
	  /// </summary>
	  public override void AddMenuItemsToPopup(ArrayList currentMenuItems, System.EventArgs ev, CanvasObject canvasObject, Canvas canvas)
	  {
		// When atoms or fragments are selected, the atoms to test come from the atom selection.
		// With nothing selected and no object under the pointer, every atom of the molecule is
		// tested instead. If a fragment is selected without any atom, the list stays null and no
		// menu is shown.
		ArrayList selectedAtoms = null;
		Molecule mol = ((MoleculeRenderer) canvas).Molecule;
		if (selectedObjectsHash[Atom.OTYPE] != null || selectedObjectsHash[Fragment.OTYPE] != null)
		{
		  selectedAtoms = (ArrayList) selectedObjectsHash[Atom.OTYPE];
		}
		else if (childObject == null && selectedObjectsHash.Count <= 0 && mol.AtomCount > 0)
		{
		  selectedAtoms = mol.Atoms;
		}

		if (selectedAtoms != null && selectedAtoms.Count > 0)
		{
		  // When the check finds a reagent fragment, the item list is left untouched, but
		  // DisplayMenuItems below still runs.
		  bool reagentFragment = CheckForReagentFragment();
		  if (currentMenuItems != null && !reagentFragment)
		  {
			ClearActiveMenuItems();
			for (int i = 0; i < currentMenuItems.Count; i++)
			{
			  Component component = (Component) currentMenuItems[i];

			  bool doAdd = true;

			  // Every atom must pass: it needs exactly two bonds, no multi-end role, and both
			  // bonds of the same order. One failing atom rejects the item for the whole
			  // selection; a carbon with one single and one double bond fails the order test.
			  for (int j = 0; j < selectedAtoms.Count; j++)
			  {
				Atom atom = (Atom) selectedAtoms[j];
				ArrayList bonds = atom.Bonds;
				if (bonds == null || bonds.Count != 2)
				{
				  doAdd = false;
				  break;
				}
				if (atom.MultiEndAtom || atom.MultiEndAtomParents != null)
				{
				  doAdd = false;
				  break;
				}
				if (bonds != null && bonds.Count == 2)
				{
				  Bond bond1 = (Bond) bonds[0];
				  Bond bond2 = (Bond) bonds[1];
				  if (bond1.Order != bond2.Order)
				  {
					doAdd = false;
					break;
				  }
				}
			  }
			  // A selection that forms an Ixlarix generic group never gets the item, even when
			  // every atom passes.
			  if (doAdd && !IxlarixTool.IsIxlarixGenericGroup(selectedAtoms))
			  {
				AddToActiveMenuItems(component, Atom.OTYPE);
			  }
			}
		  }

		  // Events that are not mouse events put the menu at (0, 0).
		  if (ev is MouseEvent)
		  {
			DisplayMenuItems(((MouseEvent) ev).X, ((MouseEvent) ev).Y, false);
		  }
		  else
		  {
			DisplayMenuItems(0, 0, false);
		  }
		}
	  }

	  /// <summary>
	  /// Creates the palette dialog and shows it.
	  /// </summary>
	  /// <param name="propertyString"> the property string </param>
	  private PropertiesDialog createPaletteDialog(string propertyString, string title)
	  {
		// The editor's integrator is cast to a Form so that it owns the modal dialog.
		dialog = new PropertiesDialog((System.Windows.Forms.Form) Editor.Integrator, title);
		ToggleButton button = null;

		// Layout stays suspended while the 100 buttons are added and is resumed before the dialog
		// is shown.
		dialog.SuspendLayout();

		// maxValue preselects the button that matches the clicked atom's current LINKNODE count.
		// It stays 0, which matches no button, when the atom is in no LINKNODE Sgroup.
		int maxValue = 0;
		if (childObject != null && childObject is Atom)
		{
		  Atom atom = (Atom) childObject;
		  if (atom.GetParent(InsideSGroup.OTYPE) != null)
		  {
			Sgroup sgroup = (Sgroup) atom.GetParent(InsideSGroup.OTYPE).GetParent(CALSARIX.Draw.Chemistry.Sgroup.OTYPE);
			if (sgroup != null && sgroup.GetStringProperty(CALSARIX.Draw.Chemistry.Sgroup.TYPE).Equals("LINKNODE"))
			{
			  maxValue = sgroup.LinkNodeMaxValue;
			}
		  }
		}

		string offLabel = "Off";
		Graphics g = this.Editor.CreateGraphics();
		SizeF size = g.MeasureString("100", ButtonFont8R);
		// Cells are sized from the rendered width of "100", the widest label. The height is that
		// width plus 10 and the width is the height plus 8, so if "100" measures 20 the cell is 38
		// wide and 30 high.
		int heightPerEntry = (int) size.Width + 10;
		int widthPerEntry = heightPerEntry + 8;
		g.Dispose();
		// "Off" takes the first cell at (0, 0); there is no button for 1, so the counts start at
		// 2.
		button = new ToggleButton(offLabel, ButtonFont8R, widthPerEntry, heightPerEntry);
		button.Click += this.actionPerformed;
		button.Location = new Point(0, 0);
		dialog.Controls.Add(button);

		for (int i = 2; i <= 100; i++)
		{
		  button = new ToggleButton(string.Empty + i, ButtonFont8R, widthPerEntry, heightPerEntry);
		  button.Click += this.actionPerformed;
		  if (maxValue == i)
		  {
			button.Selected = true;
		  }
		  // Button i goes to cell i-1 of a ten-column grid: i=2 lands in column 1 row 0, i=11 in
		  // column 0 row 1, and i=100 in column 9 row 9. Together with "Off" this fills the 10 by
		  // 10 client area exactly.
		  button.Location = new Point(widthPerEntry * ((i - 1) % 10), heightPerEntry * ((i - 1) / 10));
		  dialog.Controls.Add(button);
		}

		int totalWidth = widthPerEntry * 10;
		int totalHeight = heightPerEntry * 10;
		dialog.ClientSize = new Size(totalWidth, totalHeight);
		dialog.ResumeLayout(false);
		// ShowDialog blocks until actionPerformed sets DialogResult after a button click.
		dialog.ShowDialog();

		return dialog;
	  }

	  /// <summary>
	  /// Applies a repeat count to one atom. An atom that does not have exactly two bonds is
	  /// skipped. An atom already inside a LINKNODE Sgroup only has its maximum value replaced.
	  /// Otherwise a new LINKNODE Sgroup with inside and outside parts is built around the atom.
	  /// </summary>
	  public virtual void createRelatedSgroup(Canvas canvas, int linkVal, Node childObject)
	  {
		int oldBrackets;
		Atom atom = (Atom) childObject;
		ArrayList selectedBonds = atom.Bonds;
		if (selectedBonds == null || selectedBonds.Count != 2)
		{
		  return;
		}
		Sgroup theSgroup = null;
		if (atom.GetParent(InsideSGroup.OTYPE) != null)
		{
		  Sgroup sgroup = (Sgroup) atom.GetParent(InsideSGroup.OTYPE).GetParent(CALSARIX.Draw.Chemistry.Sgroup.OTYPE);
		  if (sgroup != null && sgroup.GetStringProperty(CALSARIX.Draw.Chemistry.Sgroup.TYPE).Equals("LINKNODE"))
		  {
			theSgroup = sgroup;
		  }
		}
		if (theSgroup != null)
		{
		  theSgroup.LinkNodeMaxValue = linkVal;
		  return;
		}
		// The new Sgroup gets, as its constructor argument, the count of Sgroups already in the
		// atom's molecule; 3 existing brackets give 3.
		ArrayList brackets = atom.Molecule.GetChildrenOfType(CALSARIX.Draw.Chemistry.Sgroup.OTYPE);
		if (brackets != null)
		{
		  oldBrackets = brackets.Count;
		}
		else
		{
		  oldBrackets = 0;
		}
		Sgroup newSuperSgroup = new Sgroup(oldBrackets);

		Molecule mol = ((MoleculeRenderer) canvas).Molecule;
		// The super Sgroup and both of its parts become children of the molecule and, below, of
		// the atom's fragment, so each container holds all three.
		mol.AddChild(newSuperSgroup);

		InsideSGroup newInsideSgroup = new InsideSGroup();
		OutsideSGroup newOutsideSgroup = new OutsideSGroup();
		newSuperSgroup.AddChild(newInsideSgroup);
		newSuperSgroup.AddChild(newOutsideSgroup);
		mol.AddChild(newInsideSgroup);
		mol.AddChild(newOutsideSgroup);

		Fragment parentFrag = (Fragment) atom.GetParent(CALSARIX.Draw.Chemistry.Fragment.OTYPE);
		// The HasChild test keeps the three groups from being added to the fragment twice.
		if (parentFrag != null && !parentFrag.HasChild(newSuperSgroup))
		{
		  parentFrag.AddChild(newSuperSgroup);
		  parentFrag.AddChild(newInsideSgroup);
		  parentFrag.AddChild(newOutsideSgroup);
		}

		newSuperSgroup.Type = "LINKNODE";
		newSuperSgroup.LinkNodeMaxValue = linkVal;
		setBracketBetweenAtoms(mol, atom, selectedBonds, newSuperSgroup, newInsideSgroup, newOutsideSgroup);
	  }

	  /// <summary>
	  /// Sets a new bracket between two selected adjacent atoms (sets InsideSGroup and OutsideSGroup atoms accordingly).
	  /// </summary>
	  public virtual bool setBracketBetweenAtoms(Molecule mol, Atom insideAtom, ArrayList selectedBonds, Sgroup theSgroup, InsideSGroup newInsideSgroup, OutsideSGroup newOutsideSgroup)
	  {
		// Returns false without changing anything when a group or the atom is null, or when the
		// bond list does not hold exactly two bonds.
		if (theSgroup == null || newInsideSgroup == null || newOutsideSgroup == null)
		{
		  return false;
		}

		if (insideAtom == null)
		{
		  return false;
		}
		if (mol == null)
		{
		  mol = insideAtom.Molecule;
		}

		if (selectedBonds.Count < 2)
		{
		  return false; //not enough atoms selected to insert bracket
		}

		if (selectedBonds.Count > 2)
		{
		  return false;
		}

		// Each outside atom is the end of its bond that is not the inside atom. For a chain A-X-B
		// with X inside, the two outside atoms are A and B.
		Bond firstBond = (Bond) selectedBonds[0];
		Atom outsideAtom1 = firstBond.GetAtom(0);
		if (outsideAtom1 == insideAtom)
		{
		  outsideAtom1 = firstBond.GetAtom(1);
		}

		Bond secondBond = (Bond) selectedBonds[1];
		Atom outsideAtom2 = secondBond.GetAtom(0);
		if (outsideAtom2 == insideAtom)
		{
		  outsideAtom2 = secondBond.GetAtom(1);
		}

		if (outsideAtom1 == null || outsideAtom2 == null)
		{
		  return false;
		}

		// The inside atom and both of its neighbours join the super Sgroup. Only the inside atom
		// joins the inside part, and only the neighbours join the outside part.
		theSgroup.AddChild(insideAtom);
		theSgroup.AddChild(outsideAtom1);
		theSgroup.AddChild(outsideAtom2);

		newInsideSgroup.AddChild(insideAtom);
		newOutsideSgroup.AddChild(outsideAtom1);
		newOutsideSgroup.AddChild(outsideAtom2);

		return true;
	  }

	  /// <summary>
	  /// Popup menu clicks go through the same handler as the palette buttons.
	  /// </summary>
	  public override void menuItem_click(object sender, System.EventArgs e)
	  {
		this.actionPerformed(sender, e);
	  }

	  /// <summary>
	  /// Handles two kinds of sender. The "repeat" menu item opens the palette. A palette button
	  /// applies its label to the selected atoms, or to every atom of the molecule when no atom is
	  /// selected.
	  /// </summary>
	  public void actionPerformed(object sender, System.EventArgs e)
	  {
		if (sender is DrawMenuItem)
		{
		  if (((DrawMenuItem) sender).MenuName.Equals(REPEAT))
		  {
			createPaletteDialog(LinkNodes.LINKNODE_MAX_VALUE.PropertyName, "Repeat atom 1 to N");
		  }
		}
		else if (sender is ToggleButton)
		{
		  string text = ((ToggleButton) sender).Text;

		  int repeatCount = 0;
		  if (this.Editor != null)
		  {
			// All changes made by one click form a single undo step, which is closed after the
			// loop.
			this.Editor.BeginUndoBlock("repeat atom 1-N");
		  }
		  ArrayList selectedAtoms = (ArrayList) selectedObjectsHash[Atom.OTYPE];
		  if (selectedAtoms == null)
		  {
			selectedAtoms = ((MoleculeRenderer) TheCanvas).Molecule.Atoms;
		  }

		  // "Off" removes each atom's LINKNODE Sgroup; any other label is a count from 2 to 100
		  // and is parsed as an integer.
		  if (text.Equals("Off"))
		  {
			for (int i = 0; i < selectedAtoms.Count; i++)
			{
			  Atom atom = (Atom) selectedAtoms[i];
			  atom.RemoveRelatedSgroup("LINKNODE");
			  atom.SetSgroupChangedFlagExplicitely();
			}
		  }
		  else
		  {
			repeatCount = int.Parse(text);

			for (int j = 0; j < selectedAtoms.Count; j++)
			{
			  Atom atom = (Atom) selectedAtoms[j];
			  createRelatedSgroup(TheCanvas, repeatCount, atom);
			  atom.SetSgroupChangedFlagExplicitely();
			}
		  }

		  if (this.Editor != null)
		  {
			this.Editor.EndUndoBlock();
		  }

		  // The dialog field still refers to the last palette shown, so that palette is closed
		  // after each button click.
		  if (dialog != null)
		  {
			dialog.DialogResult = System.Windows.Forms.DialogResult.Cancel; // ends ShowDialog; under Mono, Visible = false alone leaves the editor disabled
			dialog.Visible = false;
		  }
		}

		// The canvas contents are updated and repainted for both kinds of sender.
		TheCanvas.UpdateContents();
		((TheCanvas.ParentComponent)).Refresh();
	  }
	}
}
