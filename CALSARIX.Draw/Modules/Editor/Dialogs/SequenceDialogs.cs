/*
 * Builds the small modal forms the sequence editor uses: naming a custom modification, picking a
 * free attachment point, choosing a standard or custom modification, mapping a residue onto an
 * identical standard residue, and browsing the custom modification list. Each form places its
 * controls at fixed coordinates and then passes sizing, owner and the buttons to DialogStyle.
 * Callers fill a dialog through its setters or Update methods before showing it, and read the
 * choice back through its properties afterwards. Only MapResidueDialog changes the molecule
 * itself, and it does so inside one undo block. StructurePicture is the shared helper that turns a
 * molecule into a preview image for the two forms that show a structure.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using CALSARIX.Draw.Chemistry;
using CALSARIX.Draw.Chemistry.IO;
using CALSARIX.Draw.Modules.Editor.Tools;
using CALSARIX.Draw.Utils;
using CALSARIX.Draw.Utils.Abbreviations;

namespace CALSARIX.Draw.Modules.Editor.Dialogs
{
	/// <summary>
	/// Shared by SequenceAttachmentDialog and CustomModificationBrowser. Callers assign the result
	/// straight to a PictureBox, where null just leaves the picture blank.
	/// </summary>
	internal static class StructurePicture
	{
		/// <summary>Draws a molecule into a bitmap of the given size; null when there is nothing to draw.</summary>
		internal static Image Paint(Molecule mol, int width, int height)
		{
			// A null, empty or zero-sized request gives null without creating a renderer.
			if (mol == null || mol.IsEmpty() || width <= 0 || height <= 0) return null;
			// Any rendering exception is swallowed and reported as null, so a failed preview shows
			// an empty picture instead of breaking the dialog.
			try
			{
				return new CALSARIX.Draw.HeadlessRenderer.HeadlessRenderer().PaintMolecule(mol, width, height);
			}
			catch (Exception)
			{
				return null;
			}
		}
	}

	/// <summary>
	/// Name, keyword and position of a new sequence custom modification. label8 shows the
	/// target residue(s) ("A - B - C" for several).
	/// </summary>
	public class SequenceCustomModDialog : Form
	{
		public TextBox NameTextBox;
		public TextBox KeywordTextBox;
		public ComboBox LocationComboBox;
		public Label label8;
		public bool isForStructureUpdate;
		private Label resultLabel;
		private EditorModule editor;

		/// <summary>
		/// Captions sit in a column at x 12 and inputs at x 100, with rows 30 pixels apart.
		/// resultLabel below them shows verification warnings in dark red.
		/// </summary>
		public SequenceCustomModDialog(Form owner, string title, EditorModule editor)
		{
			this.editor = editor;
			Controls.Add(new Label { Text = "Target:", Location = new Point(12, 14), AutoSize = true });
			label8 = new Label { Location = new Point(100, 14), Size = new Size(250, 20) };
			Controls.Add(new Label { Text = "Name:", Location = new Point(12, 44), AutoSize = true });
			NameTextBox = new TextBox { Location = new Point(100, 41), Size = new Size(250, 22) };
			Controls.Add(new Label { Text = "Keyword:", Location = new Point(12, 74), AutoSize = true });
			KeywordTextBox = new TextBox { Location = new Point(100, 71), Size = new Size(250, 22) };
			Controls.Add(new Label { Text = "Position:", Location = new Point(12, 104), AutoSize = true });
			LocationComboBox = new ComboBox { Location = new Point(100, 101), Size = new Size(150, 22), DropDownStyle = ComboBoxStyle.DropDownList };
			// The combo holds the PositionEnum names as plain strings, so the selection is a
			// string equal to an enum name, and UpdateInformation selects by pos.ToString().
			foreach (string s in Enum.GetNames(typeof(SequenceModificationElement.PositionEnum))) LocationComboBox.Items.Add(s);
			resultLabel = new Label { Location = new Point(12, 132), Size = new Size(338, 20), ForeColor = Color.DarkRed };
			Controls.AddRange(new Control[] { label8, NameTextBox, KeywordTextBox, LocationComboBox, resultLabel });
			DialogStyle.Apply(this, owner, title, 362, 196);
			DialogStyle.AddOkCancel(this);
		}

		public string ModName
		{
			// Trimmed, so blanks typed around the name are dropped; an all-blank entry gives an
			// empty string.
			get { return NameTextBox.Text.Trim(); }
		}

		/// <summary>Shows the target residue(s) and proposes the position from the verification result.</summary>
		public void UpdateInformation(SequenceUnit unit, List<SequenceUnit> units, Sgroup.SequenceVerificationEnum result)
		{
			// A single unit with an abbreviation wins. Otherwise the units are joined, using a
			// unit's own Name when it has no abbreviation, e.g. three units give "Ala - Gly -
			// Ser". When both arguments are null, label8 keeps its previous text.
			if (unit != null && unit.RelatedAbbrev != null)
				label8.Text = unit.RelatedAbbrev.DisplayName;
			else if (units != null)
			{
				List<string> names = new List<string>();
				foreach (SequenceUnit u in units) names.Add(u.RelatedAbbrev != null ? u.RelatedAbbrev.DisplayName : u.Name);
				label8.Text = string.Join(" - ", names.ToArray());
			}
			SequenceModificationElement.PositionEnum pos;
			// Terminal-only results propose their terminus, Valid proposes Anywhere, and every
			// other result falls back to Other.
			switch (result)
			{
				case Sgroup.SequenceVerificationEnum.NTerminalOnly: pos = SequenceModificationElement.PositionEnum.NTerminal; break;
				case Sgroup.SequenceVerificationEnum.CTerminalOnly: pos = SequenceModificationElement.PositionEnum.CTerminal; break;
				case Sgroup.SequenceVerificationEnum.Valid: pos = SequenceModificationElement.PositionEnum.Anywhere; break;
				default: pos = SequenceModificationElement.PositionEnum.Other; break;
			}
			LocationComboBox.SelectedItem = pos.ToString();
			// A Valid result clears the warning; any other result shows "Check: " followed by the
			// enum name.
			resultLabel.Text = result == Sgroup.SequenceVerificationEnum.Valid ? string.Empty : "Check: " + result;
		}
	}

	/// <summary>
	/// Shows the residue and lists its free attachment points; LeavingGroupID is the chosen one.
	/// </summary>
	public class SequenceAttachmentDialog : Form
	{
		private PictureBox picture;
		private ListBox attachList;
		private Sgroup residue;
		private Molecule molecule;

		public SequenceAttachmentDialog(Form owner, string title, EditorModule editor)
		{
			picture = new PictureBox { Location = new Point(12, 12), Size = new Size(220, 180), SizeMode = PictureBoxSizeMode.Zoom, BorderStyle = BorderStyle.FixedSingle };
			attachList = new ListBox { Location = new Point(242, 12), Size = new Size(140, 180) };
			Controls.Add(picture);
			Controls.Add(attachList);
			DialogStyle.Apply(this, owner, title, 394, 240);
			DialogStyle.AddOkCancel(this);
			// With a manual start position, the form appears at whatever Location it has when
			// shown, instead of being centred by Windows Forms.
			StartPosition = FormStartPosition.Manual;
			// Double-clicking accepts the dialog only when an item is selected, so a double click
			// on empty list space does nothing.
			attachList.DoubleClick += delegate { if (attachList.SelectedIndex >= 0) DialogResult = DialogResult.OK; };
		}

		public Sgroup SeqResidue
		{
			get { return residue; }
			// Setting the residue refills the list at once, so the list never shows points from a
			// previous residue.
			set { residue = value; FillList(); }
		}

		public Molecule Molecule
		{
			get { return molecule; }
			// The preview is painted once, at the PictureBox's current size.
			set { molecule = value; picture.Image = StructurePicture.Paint(value, picture.Width, picture.Height); }
		}

		/// <summary>
		/// Lists every free attachment point and preselects the one with the lowest number, so
		/// pressing OK at once picks it. With no residue or no free points, the list stays empty
		/// and LeavingGroupID returns -1.
		/// </summary>
		private void FillList()
		{
			attachList.Items.Clear();
			ArrayList free = residue != null ? residue.GetFreeAttachmentGroups() : null;
			if (free == null) return;
			AttachmentPointSgroup lowest = residue.GetFreeAttachGroupWithLowestNum();
			foreach (AttachmentPointSgroup ap in free)
			{
				attachList.Items.Add(new AttachItem(ap));
				// The match is by reference, so the preselection only happens when the
				// lowest-number lookup returns one of the objects in the free list.
				if (ap == lowest) attachList.SelectedIndex = attachList.Items.Count - 1;
			}
		}

		/// <summary>Leaving group id of the chosen attachment point, -1 when none is chosen.</summary>
		public int LeavingGroupID
		{
			get
			{
				AttachItem item = attachList.SelectedItem as AttachItem;
				return item != null ? item.Point.LeavingGroupID : -1;
			}
		}

		/// <summary>
		/// Wraps a point so the ListBox can display ToString while SelectedItem still gives back
		/// the AttachmentPointSgroup.
		/// </summary>
		private class AttachItem
		{
			internal AttachmentPointSgroup Point;
			internal AttachItem(AttachmentPointSgroup p) { Point = p; }
			public override string ToString()
			{
				string atom = Point.AttachmentAtom != null ? " (" + Point.AttachmentAtom.Name + ")" : string.Empty;   // Symbol is empty for plain atoms
				return ((char)Point.LeavingGroupID).ToString() + Point.GetLeavingGroupPolarityString() + atom;   // as the molfile names it (Al, Br, Cx)
			}
		}
	}

	/// <summary>
	/// Choice between a standard modification (comboBox1) and a custom one
	/// (CustomModificationComboBox).
	/// </summary>
	public class SequenceModificationDialog : Form
	{
		public ComboBox comboBox1;
		public ComboBox CustomModificationComboBox;
		private RadioButton standardRadio;
		private RadioButton customRadio;

		public SequenceModificationDialog(Form owner, string title)
		{
			standardRadio = new RadioButton { Text = "Standard modification:", Location = new Point(12, 14), AutoSize = true, Checked = true };
			comboBox1 = new ComboBox { Location = new Point(190, 12), Size = new Size(220, 22), DropDownStyle = ComboBoxStyle.DropDownList };
			customRadio = new RadioButton { Text = "Custom modification:", Location = new Point(12, 48), AutoSize = true };
			CustomModificationComboBox = new ComboBox { Location = new Point(190, 46), Size = new Size(220, 22), DropDownStyle = ComboBoxStyle.DropDownList };
			Controls.AddRange(new Control[] { standardRadio, comboBox1, customRadio, CustomModificationComboBox });
			DialogStyle.Apply(this, owner, title, 422, 120);
			DialogStyle.AddOkCancel(this);
			// The lists are filled by the caller after construction, so the radios are enabled on
			// Load. With no standard modifications, the custom radio is checked instead; with both
			// lists empty, both radios are disabled and the standard one stays checked.
			Load += delegate
			{
				standardRadio.Enabled = comboBox1.Items.Count > 0;
				customRadio.Enabled = CustomModificationComboBox.Items.Count > 0;
				if (!standardRadio.Enabled) customRadio.Checked = true;
			};
			// Picking from a combo checks its radio. Fill's own preselection also raises these
			// events, so whichever list was filled last is the one checked when the dialog opens.
			comboBox1.SelectedIndexChanged += delegate { standardRadio.Checked = true; };
			CustomModificationComboBox.SelectedIndexChanged += delegate { customRadio.Checked = true; };
		}

		/// <summary>
		/// Items are appended, not replaced, and the first item is selected only when the box had
		/// no selection yet.
		/// </summary>
		private static void Fill(ComboBox box, IEnumerable items)
		{
			foreach (object o in items) box.Items.Add(o);
			if (box.Items.Count > 0 && box.SelectedIndex < 0) box.SelectedIndex = 0;
		}

		/// <summary>The standard (PTM) modifications available for the residue.</summary>
		public void UpdateList(ArrayList modifications)
		{
			Fill(comboBox1, modifications);
		}

		/// <summary>Custom modifications that match the residue(s).</summary>
		public void UpdateCustomList(ArrayList modifications)
		{
			Fill(CustomModificationComboBox, modifications);
		}

		/// <summary>Custom modifications defined for this single residue (same name and class).</summary>
		public void UpdateCustomList(ArrayList modifications, SequenceUnit unit)
		{
			// Keeps only custom modifications that target exactly one residue. That target must
			// equal the unit's DisplayName, and the ClassName must end with the abbreviation's
			// superatom class. For example, a unit shown as "Lys" with class "AA" matches a target
			// ["Lys"] whose class name ends in "AA".
			ArrayList match = new ArrayList();
			// With a null list or unit, or a unit without an abbreviation, match stays empty and
			// Fill adds nothing.
			if (modifications != null && unit != null && unit.RelatedAbbrev != null)
				foreach (CMElement cm in modifications)
					if (cm.Target != null && cm.Target.Count == 1 && unit.RelatedAbbrev.DisplayName.Equals(cm.Target[0] as string)
						&& cm.ClassName != null && unit.RelatedAbbrev.SuperatomClass != null && cm.ClassName.EndsWith(unit.RelatedAbbrev.SuperatomClass))
						match.Add(cm);
			Fill(CustomModificationComboBox, match);
		}

		public bool IsStandardModification
		{
			get { return standardRadio.Checked; }
		}

		/// <summary>Name of the chosen standard modification.</summary>
		public string ModValue
		{
			// Empty rather than null when nothing is selected.
			get { return comboBox1.SelectedItem != null ? comboBox1.SelectedItem.ToString() : string.Empty; }
		}

		public CMElement CustomModValue
		{
			// Null when nothing is selected or the selected item is not a CMElement.
			get { return CustomModificationComboBox.SelectedItem as CMElement; }
		}
	}

	/// <summary>
	/// Lists the standard residues whose structure is identical to the residue; OK replaces the
	/// residue by the chosen one.
	/// </summary>
	public class MapResidueDialog : Form
	{
		private EditorModule editor;
		private SequenceUnit unit;
		private List<Abbreviation> matches;
		private ListBox list;

		public MapResidueDialog(EditorModule editor, SequenceUnit unit, List<Abbreviation> matched, string structure)
		{
			this.editor = editor;
			this.unit = unit;
			matches = matched;
			Controls.Add(new Label { Text = "Residue " + (unit != null ? unit.Name : string.Empty) + " has the same structure as:", Location = new Point(12, 12), Size = new Size(336, 20) });
			list = new ListBox { Location = new Point(12, 36), Size = new Size(336, 120) };
			// Row i of the list describes matched[i]; Map relies on this when it indexes matches
			// with SelectedIndex.
			foreach (Abbreviation a in matched) list.Items.Add(a.DisplayName + "  " + a.FullName + "  [" + a.ClassName + "]");
			if (list.Items.Count > 0) list.SelectedIndex = 0;
			Controls.Add(list);
			DialogStyle.Apply(this, editor != null ? editor.Integrator as Form : null, "Map Residue", 360, 206);
			// Map is hooked to the Click of the button that AddOkCancel returns.
			DialogStyle.AddOkCancel(this).Click += delegate { Map(); };
		}

		/// <summary>
		/// Adds the chosen template at the old residue's centre and replaces the residue with the
		/// template's main abbreviation, converted to the internal sequence form. When the unit
		/// belongs to a sequence, it also points the unit at the new abbreviation. All of this is
		/// one undo step, followed by a repaint.
		/// </summary>
		private void Map()
		{
			Sgroup residue = unit != null ? unit.RelatedAbbrev : null;
			// Nothing happens without a selected row or when the unit has no abbreviation.
			if (list.SelectedIndex < 0 || residue == null) return;
			Molecule template = matches[list.SelectedIndex].MolFileContent != null ? matches[list.SelectedIndex].MolFileContent.Copy : null;   // MolFile is the file's path
			if (template == null) return;
			// Every path past this point reaches EndUndoBlock, including the one where the
			// template yields no abbreviation.
			editor.BeginUndoBlock("map residue");
			Point3d center = residue.GetCenterPosition();
			Molecule added = TemplateSupport.AddTemplateToMolecule(editor.Molecule, template, center.x, center.y);
			Sgroup newAbbrev = added != null ? added.GetMainAbbrev() : null;
			if (newAbbrev != null)
			{
				// Recentres the new abbreviation on the old residue, so the replacement lands
				// where the residue was.
				added.CenterAbbrevTo(center.x, center.y);
				residue.ReplaceWithOtherAbbreviation(newAbbrev);
				// An abbreviation with more than one atom goes through the full conversion; a
				// single-atom one goes through the plain conversion.
				newAbbrev = newAbbrev.AtomCount > 1 ? Sgroup.ConvertFullToInternalSequence(newAbbrev, editor.Molecule)
					: Sgroup.ConvertToInternalSequence(newAbbrev, editor.Molecule);
				if (unit.Sequence != null)
				{
					unit.RelatedAbbrev = newAbbrev;
					unit.Name = newAbbrev.Text;
					unit.RemoveModification(editor.Renderer.prefs.LabelHeight);   // it is now the standard residue
				}
			}
			editor.EndUndoBlock();
			editor.Renderer.Refresh();
		}
	}

	/// <summary>Browses the custom modifications: name, target, keyword, position and structure.</summary>
	public class CustomModificationBrowser : Form
	{
		private ListBox list;
		private Label details;
		private PictureBox picture;

		public CustomModificationBrowser(EditorModule editor)
		{
			list = new ListBox { Location = new Point(12, 12), Size = new Size(180, 260) };
			details = new Label { Location = new Point(204, 12), Size = new Size(260, 70) };
			picture = new PictureBox { Location = new Point(204, 86), Size = new Size(260, 186), SizeMode = PictureBoxSizeMode.Zoom, BorderStyle = BorderStyle.FixedSingle };
			Controls.AddRange(new Control[] { list, details, picture });
			// Without an editor or a CMlist, the browser opens empty.
			if (editor != null && editor.CMlist != null)
				foreach (CMElement cm in editor.CMlist.CMElements) list.Items.Add(cm);
			list.SelectedIndexChanged += delegate { ShowElement(list.SelectedItem as CMElement); };
			DialogStyle.Apply(this, editor != null ? editor.Integrator as Form : null, "Custom Modifications", 476, 320);
			// The single Close button serves as both the accept and the cancel button, so Enter
			// and Escape both close the browser with OK.
			AcceptButton = CancelButton = DialogStyle.AddButton(this, "Close", DialogResult.OK, 374, 282);
			// Selecting the first entry after the handler is attached runs ShowElement, so details
			// are visible when the browser opens.
			if (list.Items.Count > 0) list.SelectedIndex = 0;
		}

		private void ShowElement(CMElement cm)
		{
			if (cm == null) { details.Text = string.Empty; picture.Image = null; return; }
			// Targets are joined with " - ", as label8 does for several residues; a null Target
			// gives an empty line.
			string target = cm.Target != null ? string.Join(" - ", (string[])cm.Target.ToArray(typeof(string))) : string.Empty;
			details.Text = "Name: " + cm.Id + "\nTarget: " + target + "\nKeyword: " + cm.Keyword + "\nPosition: " + cm.Position_PP + "\nClass: " + cm.ClassName;
			Molecule mol = null;
			// A molecule that throws while loading is treated as none, so the picture is cleared
			// instead of the browser failing.
			try { mol = cm.Molecule; } catch (Exception) { }
			picture.Image = StructurePicture.Paint(mol, picture.Width, picture.Height);
		}
	}
}
