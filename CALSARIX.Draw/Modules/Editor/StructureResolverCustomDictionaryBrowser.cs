/*
 * Shows one entry at a time from a working copy of the structure resolver's custom dictionary,
 * with its name, source and a structure image drawn from its SMILES string. Navigation buttons and
 * the index spinner move CurrentEntry, and every change goes through RefreshEntry to update the
 * controls. Entries can be added by hand through the add dialog, which reports back through
 * AddCallback, or taken from the resolver dialog's resolved result. OK installs the working list
 * in a new global dictionary, while Cancel re-copies the global list and drops the edits.
 */
#region Using Directives

using System;
using System.Collections;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using CALSARIX.Draw.Chemistry;
using CALSARIX.Draw.Foundation;
using CALSARIX.Draw.Renderer;
using CALSARIX.Draw.Renderer.Preferences;
using CALSARIX.Draw.Modules.Editor.Dialogs;

#endregion

namespace CALSARIX.Draw.Modules.Editor
{
  /// <summary>
  /// Browses and edits the custom dictionary of the structure resolver.
  /// </summary>
  public partial class StructureResolverCustomDictionaryBrowser : System.Windows.Forms.Form
  {
    /// <summary>
    /// Working copy of the dictionary entries; changes only reach the global dictionary when OK is
    /// pressed.
    /// </summary>
    private ArrayList Elements;
    internal EditorModule Editor;
    private StructureResolverDialog Dialog;
    private CALSARIX.Draw.HeadlessRenderer.HeadlessRenderer hlr;
    private LandaTiaCustomDictionaryAddDialog adddialog;
    /// <summary>
    /// Zero-based index of the shown entry; -1 means no entry is selected, which is the state of an
    /// empty list.
    /// </summary>
    private int CurrentEntry = -1;

    public StructureResolverCustomDictionaryBrowser(EditorModule m, StructureResolverDialog dialog)
    {
      Dialog = dialog;
      Editor = m;
      // The headless renderer draws each entry's structure with the editor's preferences.
      hlr = new CALSARIX.Draw.HeadlessRenderer.HeadlessRenderer();
      hlr.Preferences = Editor.prefs;

      this.InitializeComponent();
      // Init must run after InitializeComponent because RefreshEntry writes to the controls it
      // creates.
      Init();
    }

    internal void Init()
    {
      // The list is cloned, so adding or deleting here does not change the global list until OK
      // replaces it.
      Elements = CALSARIX.Draw.Chemistry.IO.LandaTiaIO.CustomDictionary.Elements.Clone() as ArrayList;
      if (Elements.Count > 0)
      {
        CurrentEntry = 0;
      }
      RefreshEntry();
    }

    internal void RefreshEntry()
    {
      // With no entries, the spinner is fixed at 0, both jump buttons and Delete are disabled, and
      // the texts and image are cleared.
      if (Elements.Count <= 0)
      {
        IndexnumericUpDown.Maximum =
          IndexnumericUpDown.Minimum = 0;
        Firstbutton.Enabled = Lastbutton.Enabled = false;
        Positionlabel.Text = "0/0";
        Deletebutton.Enabled = false;
        Sourcelabel.Text =
          NametextBox.Text =
          string.Empty;
        structurepanel.BackgroundImage = null;
        return;
      }
      IndexnumericUpDown.Minimum = 1;
      IndexnumericUpDown.Maximum = Elements.Count;
      Deletebutton.Enabled = true;
      // For example, with CurrentEntry 2 of 5 entries, both jump buttons are enabled, the label
      // reads "3/5" and the spinner is set to 3.
      Firstbutton.Enabled = (0 < CurrentEntry);
      Lastbutton.Enabled = (CurrentEntry < Elements.Count - 1);
      Positionlabel.Text = (CurrentEntry + 1) + "/" + Elements.Count;
      // Setting Value raises ValueChanged; that handler only refreshes again when the value
      // differs from CurrentEntry + 1, so there is no loop.
      IndexnumericUpDown.Value = CurrentEntry + 1;
      CALSARIX.Draw.Chemistry.IO.LandaTiaCustomDictionaryEntry entry =
        Elements[CurrentEntry] as CALSARIX.Draw.Chemistry.IO.LandaTiaCustomDictionaryEntry;
      NametextBox.Text = entry.Name;
      // The image is rendered at the panel's current size and shown as its background.
      structurepanel.BackgroundImage =
        hlr.PaintMolecule(entry.SMILESString, CALSARIX.Draw.HeadlessRenderer.StructureType.Smiles,
                                 structurepanel.Width, structurepanel.Height);
      Sourcelabel.Text = entry.Source;
    }

    private void Addbutton_Click(object sender, EventArgs e)
    {
      // Add stays disabled while the add dialog is open, and is enabled again by AddCallback on
      // success or when this form is hidden.
      Addbutton.Enabled = false;
      adddialog = new LandaTiaCustomDictionaryAddDialog(this);
      adddialog.Show(Editor.Integrator as Form);
    }

    internal void AddCallback(LandaTiaCustomDictionaryAddDialog adddialog)
    {
      string name = adddialog.NametextBox.Text;
      string SMILES = adddialog.SMILESString;
      string source = "User added";
      DateTime date = DateTime.Now;

      CALSARIX.Draw.Chemistry.IO.LandaTiaCustomDictionaryEntry entry =
        new CALSARIX.Draw.Chemistry.IO.LandaTiaCustomDictionaryEntry(name, SMILES, source, date);
      // The result code picks the outcome: 1 or 3 is a duplicate-name error, 2 is a
      // duplicate-structure warning, and any other value adds silently.
      uint addResult = CALSARIX.Draw.Chemistry.IO.LandaTiaIO.AddToDictionary(entry);
      string dupstring = null;
      bool erroronly = false;
      switch (addResult)
      {
        case 1:
          dupstring = "Error: Duplicate Name";
          erroronly = true;
          break;
        case 2:
          dupstring = "Warning: Duplicate Structure";
          break;
        case 3:
          dupstring = "Error: Duplicate Name and Structure";
          erroronly = true;
          break;
        default:
          break;
      }
      if (erroronly == true)
      {
        MsgBoxEx msgbox = new MsgBoxEx(this, dupstring, "Add to Dictionary Error.", MsgBoxEx.OK, false);
        msgbox.ShowDialog(this);
        // On an error the entry is not added, the add dialog stays open and Add stays disabled.
        return;
      }
      if (dupstring != null)
      {
        MsgBoxEx msgbox = new MsgBoxEx(this, dupstring, "Add to Dictionary Warning.", MsgBoxEx.OK, true);
        msgbox.ShowDialog(this);
      }
      // After a warning, or with no message, the entry is appended to the working list and the add
      // dialog is closed.
      Elements.Add(entry);
      adddialog.Close();
      Addbutton.Enabled = true;
      RefreshEntry();
    }

    private void Deletebutton_Click(object sender, EventArgs e)
    {
      // Removes the shown entry from the working list only.
      CALSARIX.Draw.Chemistry.IO.LandaTiaCustomDictionaryEntry entry =
        Elements[CurrentEntry] as CALSARIX.Draw.Chemistry.IO.LandaTiaCustomDictionaryEntry;
      Elements.Remove(entry);
      RefreshEntry();
    }

    private void Nextbutton_Click(object sender, EventArgs e)
    {
      // Moves forward only if the current index is not already the last one.
      if (CurrentEntry < Elements.Count - 1)
        CurrentEntry++;
      RefreshEntry();
    }

    private void Previousbutton_Click(object sender, EventArgs e)
    {
      // Moves back only if the current index is above zero.
      if (CurrentEntry > 0)
        CurrentEntry--;
      RefreshEntry();
    }

    private void okbutton_Click(object sender, EventArgs e)
    {
      CALSARIX.Draw.Chemistry.IO.LandaTiaIO.CustomDictionary =
        new CALSARIX.Draw.Chemistry.IO.LandaTiaCustomDictionary();
      // The global dictionary is replaced by a new one that holds this working list.
      CALSARIX.Draw.Chemistry.IO.LandaTiaIO.CustomDictionary.Elements = Elements;

      if (Owner != null)
      {
        Owner.Focus();
      }
      this.Hide();
    }

    private void Lastbutton_Click(object sender, EventArgs e)
    {
      CurrentEntry = Elements.Count - 1;
      RefreshEntry();
    }

    private void Firstbutton_Click(object sender, EventArgs e)
    {
      CurrentEntry = 0;
      RefreshEntry();
    }

    private void indextextBox_TextChanged(object sender, EventArgs e)
    {
    }

    private void IndexnumericUpDown_ValueChanged(object sender, EventArgs e)
    {
      if (CurrentEntry != IndexnumericUpDown.Value - 1)
      {
        // The spinner is one-based and CurrentEntry is zero-based, so spinner value 3 selects
        // index 2.
        CurrentEntry = (int)(IndexnumericUpDown.Value - 1);
        RefreshEntry();
      }
    }

    private void cancelbutton_Click(object sender, EventArgs e)
    {
      // Discards edits by copying the global list again.
      Elements = CALSARIX.Draw.Chemistry.IO.LandaTiaIO.CustomDictionary.Elements.Clone() as ArrayList;
      RefreshEntry();
      if (Owner != null)
      {
        Owner.Focus();
      }
      this.Hide();
    }

    private void StructureResolverCustomDictionaryBrowser_VisibleChanged(object sender, EventArgs e)
    {
      if (this.Visible == false)
      {
        // Hiding the browser also closes an open add dialog, so Add is enabled again.
        if ((adddialog != null) && adddialog.Visible)
        {
          adddialog.Close();
          Addbutton.Enabled = true;
        }
      }
    }

    private void button1_Click(object sender, EventArgs e)
    {
      // Only acts when the resolver dialog holds a resolved structure; its molfile is converted to
      // SMILES, and its text and source become the entry's name and source.
      if (Dialog.resolved == true)
      {
        string smile = CALSARIX.Draw.StructureConversion.StructureConverter.MolfileStringToSmilesString(Dialog.strMolfilestring);
        CALSARIX.Draw.Chemistry.IO.LandaTiaCustomDictionaryEntry entry = new Draw.Chemistry.IO.LandaTiaCustomDictionaryEntry(Dialog.strChemText, smile, Dialog.strSource, DateTime.Now);
        uint addResult = CALSARIX.Draw.Chemistry.IO.LandaTiaIO.AddToDictionary(entry);
        string dupstring = null;
        bool erroronly = false;
        // Uses the same result codes as AddCallback: 1 and 3 block the add, and 2 warns and then
        // adds.
        switch (addResult)
        {
          case 1:
            dupstring = "Error: Duplicate Name";
            erroronly = true;
            break;
          case 2:
            dupstring = "Warning: Duplicate Structure";
            break;
          case 3:
            dupstring = "Error: Duplicate Name and Structure";
            erroronly = true;
            break;
          default:
            break;
        }
        if (erroronly == true)
        {
          MsgBoxEx msgbox = new MsgBoxEx(this, dupstring, "Add to Dictionary Error.", MsgBoxEx.OK, false);
          msgbox.ShowDialog(this);
          return;
        }
        if (dupstring != null)
        {
          MsgBoxEx msgbox = new MsgBoxEx(this, dupstring, "Add to Dictionary Warning.", MsgBoxEx.OK, true);
          msgbox.ShowDialog(this);
        }
        Elements.Add(entry);
        RefreshEntry();
      }
    }
  }
}
