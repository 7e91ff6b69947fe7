/*
 * Edits stereo groups and stereo purity for a molecule's atoms through a popup menu entry and a
 * modal properties dialog. AddMenuItemsToPopup records the renderer and offers the entries.
 * menuItem_click reads the groups of the selected atoms (or of all atoms when none are selected)
 * into the dialog's radio buttons and combo box, then shows the dialog. CommandPerformed turns
 * each later radio or combo choice into a tree edit through createNewStereoGroup,
 * addAtomsToStereoGroup, RemoveStereoGroup, changePurityProperty or addPurityText. Each grouping
 * edit runs in its own undo block, and while stereoGroupChanged is set a new choice first undoes
 * the previous grouping step, so only the latest choice stays applied and Cancel can roll it back.
 * The current* fields carry the dialog's state between these calls, and updatingDialog keeps the
 * dialog's own setup from triggering edits.
 */
using System;
using System.Collections;
using System.Windows.Forms;
using System.Drawing;
using CALSARIX.Draw.Chemistry;
using CALSARIX.Draw.Gui;
using CALSARIX.Draw.Nodes;
using CALSARIX.Draw.Renderer.Preferences;
using CALSARIX.Draw.Undo;
using CALSARIX.Draw.Rendering;
using System.Resources;
using System.Reflection;
using CALSARIX.Draw.Foundation;
using CALSARIX.Draw.Modules.Editor.Tools;
using System.ComponentModel;
namespace CALSARIX.Draw.Modules.Editor.Tools
{
  /// <summary>A tool that hosts the <see cref="Atom"/>s with stereochemistry information and relates it to the used input command.
  /// This tool helps to build molecules in terms of stereochemistry.</summary>
  /// <example>Use the following command string to enable the tool in your Builder:<br></br>
  /// <b>@commands('stereochemistry' = 'Stereochemistry','editgroup' = 'Edit:Stereo Group')</b></example>
  [EditorBrowsable(EditorBrowsableState.Never)]
	public class StereoChemTool : EditorTool
	{
		/// <summary>The command used in the user interface context (bxv file).</summary>
		public const string STEREOCHEM = "stereochemistry";
		/// <summary>The command used in the user interface context (bxv file).</summary>
		public const string EDITGROUP = "editgroup";

		/// <summary>Id used in the user interface context (bxv file).</summary>
		public const string STEREODIALOG = "stereodialog";
		/// <summary>Id used in the user interface context (bxv file).</summary>
		public const string EDITGROUPDIALOG = "editgroupdialog";
    /// <summary>Id used in the user interface context (bxv file).</summary>
    public const string OKDIALOG = "ok_dialog";
    /// <summary>Id used in the user interface context (bxv file).</summary>
    public const string CANCELDIALOG    = "cancel_dialog";
    /// <summary>Id used in the user interface context (bxv file).</summary>
    public const string OKDIALOGEDIT = "ok_dialogedit";
    /// <summary>Id used in the user interface context (bxv file).</summary>
    public const string CANCELDIALOGEDIT = "cancel_dialogedit";
		/// <summary>Id used in the user interface context (bxv file).</summary>
		public const string ABS = "abs";
		/// <summary>Id used in the user interface context (bxv file).</summary>
		public const string ORS = "or#";
		/// <summary>Id used in the user interface context (bxv file).</summary>
		public const string ANDS = "and#";
		/// <summary>Id used in the user interface context (bxv file).</summary>
		public const string CREATEOR = "createor#";
		/// <summary>Id used in the user interface context (bxv file).</summary>
		public const string CREATEAND = "createand#";
		/// <summary>Id used in the user interface context (bxv file).</summary>
		public const string DEFAULT = "default";
    /// <summary>Id used in the user interface context (bxv file).</summary>
    public const string NONEGROUP = "nonegroup";
    /// <summary>Id used in the user interface context (bxv file).</summary>
    public const string UNKNOWNPURITY = "unknown";
    /// <summary>Id used in the user interface context (bxv file).</summary>
    public const string PUREPURITY = "pure";
    /// <summary>Id used in the user interface context (bxv file).</summary>
    public const string PARTIALCOMBO = "puritycombo";
    /// <summary>Id used in the user interface context (bxv file).</summary>
    public const string PARTIALPURITY = "partial";
    /// <summary>Id used in the user interface context (bxv file).</summary>
    public const string NONEPURITY = "nonepurity";

    /// <summary>Id used in the user interface context (bxv file).</summary>
    public const string ABSGROUPEDIT = "absedit";
    /// <summary>Id used in the user interface context (bxv file).</summary>
    public const string ORGROUPEDIT = "oredit";
    /// <summary>Id used in the user interface context (bxv file).</summary>
    public const string ANDGROUPEDIT = "andedit";
    /// <summary>Id used in the user interface context (bxv file).</summary>
    public const string NONEGROUPEDIT = "nonegroupedit";
    /// <summary>Id used in the user interface context (bxv file).</summary>
    public const string DEFAULTEDIT = "defaultedit";
    /// <summary>Id used in the user interface context (bxv file).</summary>
    public const string UNKNOWNPURITYEDIT = "unknownedit";
    /// <summary>Id used in the user interface context (bxv file).</summary>
    public const string PUREPURITYEDIT = "pureedit";
    /// <summary>Id used in the user interface context (bxv file).</summary>
    public const string PARTIALPURITYEDIT = "partialedit";
    /// <summary>Id used in the user interface context (bxv file).</summary>
    public const string PARTIALCOMBOEDIT = "puritycomboedit";
    /// <summary>Id used in the user interface context (bxv file).</summary>
    public const string MESSAGEDIALOG = "messagedialog";
    /// <summary>Id used in the user interface context (bxv file).</summary>
    public const string OKMESSAGE = "ok_message";

		internal const int COR = 0;
		internal const int CAND = 1;
		/// <summary>
		/// Group number meaning either that no group applies or that the selected atoms disagree on
		/// their group number.
		/// </summary>
		internal const int NA = -1;
		/// <summary>
		/// Sentinel meaning no grouped atom has been read yet. menuItem_click also casts it to
		/// StereoGroupType and compares the integer, so it must not coincide with a real enum
		/// value.
		/// </summary>
		internal const int INIT = -100;
		/// <summary>
		/// Group type chosen in the dialog. menuItem_click resets it from the current selection,
		/// and the create and add commands set it before building groups.
		/// </summary>
		internal StereoGroup.StereoGroupType currentGroup =
      StereoGroup.StereoGroupType.And;
		/// <summary>
		/// Number of the chosen And or Or group. NA when none applies; INIT only during the scan in
		/// menuItem_click.
		/// </summary>
		internal int currentGroupNum = NA;
		internal StereoGroup.StereoGroupPurity currentPurity =
      StereoGroup.StereoGroupPurity.Unknown;
		/// <summary>
		/// Excess text for Partial purity, taken from the purity combo box. It is written either to
		/// a group's EXCESSDATA or into the molecule-level purity text.
		/// </summary>
		internal string currentPurityVal;
		/// <summary>
		/// Set by AddMenuItemsToPopup. CommandPerformed ignores every command until it is set, and
		/// menuItem_click and the editing methods read the molecule and preferences from it.
		/// </summary>
		internal MoleculeRenderer renderer;
		internal DisplayPreferences prefs;
		/// <summary>
		/// Dialog last shown by menuItem_click, or the message dialog after OK. The parameterless
		/// closeDialog hides whatever it holds.
		/// </summary>
		internal PropertiesDialog currentDialog;
		internal bool isInitiation = false;
		/// <summary>
		/// True while menuItem_click sets the dialog's controls, so CommandPerformed drops any
		/// commands those changes raise instead of editing the molecule.
		/// </summary>
		internal bool updatingDialog = false;
    /// <summary>
    /// Set once a grouping step has been applied in the current dialog session. It tells the next
    /// step and Cancel to undo that step first, and OK, Cancel and reopening the dialog clear it.
    /// </summary>
    private bool stereoGroupChanged = false;
    /// <summary>
    /// True when any scanned atom's ChemText sits in a stereo group. The default radio button is
    /// checked only while it is false.
    /// </summary>
    internal bool stereoGroupSelected = false;
    internal static readonly NodeProperty[] toolObjectTypes = new NodeProperty[] { Atom.OTYPE };
    /// <summary>
    /// Cleared by menuItem_click while it fills the dialog. changePurityProperty and addPurityText
    /// skip their tree edits while it is false.
    /// </summary>
    internal bool changePurity = true;

		public override NodeProperty[] HandledObjectTypes {
			get { return toolObjectTypes; }
		}
		/// <summary>
		/// Registers the widget ids that menuItem_click looks up and resets each time it opens the
		/// dialog.
		/// </summary>
		public StereoChemTool(GenericEditorModule editor, Widget w) : base(editor, w)
		{
			string[] cmds = new string[]{STEREODIALOG, EDITGROUPDIALOG, MESSAGEDIALOG,
			                               NONEGROUP, ABS, ORS, ANDS, DEFAULT, ABSGROUPEDIT,
			                               ORGROUPEDIT, ANDGROUPEDIT, NONEGROUPEDIT, NONEPURITY,
			                               UNKNOWNPURITY, PUREPURITY, PARTIALPURITY, PARTIALCOMBO,
			                               UNKNOWNPURITYEDIT, PUREPURITYEDIT, PARTIALPURITYEDIT,
			                               PARTIALCOMBOEDIT
			                            };
			UpdateableCmds = cmds;
		}
    /// <summary>
    /// Builds the context menu for the clicked canvas and shows it. Items are offered only when at
    /// least one atom can be resolved from the selection or the molecule.
    /// </summary>
    public override void AddMenuItemsToPopup(ArrayList currentMenuItems,
      EventArgs e, CanvasObject canvasObject, Canvas canvas) {
        ArrayList atms = null;
        // Stored for the later commands; CommandPerformed does nothing until this has run once.
        renderer = (MoleculeRenderer)canvas;
        Molecule mol = renderer.Molecule;
        // Atoms come from the atom selection. A selection that holds fragments but no atom entry
        // leaves atms null, so no items are shown.
        if ((selectedObjectsHash[Atom.OTYPE] != null ||
          selectedObjectsHash[Fragment.OTYPE] != null)) {
          atms = (ArrayList)selectedObjectsHash[Atom.OTYPE];
        }
        //legacy support scenario
        else if (childObject == null &&
          selectedObjectsHash.Count <= 0 &&
          mol.AtomCount > 0) {
          // With no child object and nothing selected, the whole molecule's atoms stand in for the
          // selection.
          atms = mol.Atoms;
        }

        //display only if there is at least one atom selected.
        if (atms != null && atms.Count > 0 &&
          (currentMenuItems != null)) {
          // Active items are rebuilt from scratch on every popup.
          ClearActiveMenuItems();
          for (int i = 0; i < currentMenuItems.Count; ++i) {
            Component menuItem = (Component)(currentMenuItems[i]);
            string menuName = string.Empty;
            if (menuItem is DrawMenuItem) {
              menuName = ((DrawMenuItem)menuItem).MenuName;
            }
            if (menuName.Equals(STEREOCHEM)) {
              // The stereochemistry entry appears only if at least one atom is a possible
              // stereocenter or has axial stereo. The scan stops at the first such atom.
              bool showTool = false;
              for (int j = 0, n = atms.Count; j < n; ++j) {
                Atom atm = (Atom)atms[j];
                if (atm.IsPossibleStereoCenter() || atm.IsAxialStereo()) {
                  showTool = true;
                  break;
                }
              }
              if (showTool) {
                AddToActiveMenuItems(menuItem, Atom.OTYPE);
              }
            }
            else {
              // Every other entry is offered unless IxlarixTool reports the atom list as a generic
              // group.
              if (!IxlarixTool.
                IsIxlarixGenericGroup(atms)) {
                AddToActiveMenuItems(menuItem, Atom.OTYPE);
              }
            }
          }

          // Popups raised by the mouse open at the pointer; any other trigger opens them at 0,0.
          MouseEventArgs me = e as MouseEventArgs;
    			if (me != null) {
    				DisplayMenuItems(me.X, me.Y, false);
    			} else {
    				DisplayMenuItems(0, 0, false);
    			}
        }
    }
    //mousePressed
    public override bool MousePressed(MouseEventArgs e,
      Canvas canvas) {
      // A click on the canvas closes the stereo dialog if it is still visible.
      closeDialog();
      return false;
    }

    //mousePressed
    public override bool MousePressed(MouseEventArgs e,
      CanvasObject canvasObject) {
      // Same for a click on a canvas object.
      closeDialog();
      return false;
    }

    /// <summary>
    /// Redraws the renderer and then reselects each selected atom together with its ChemText
    /// parent, so the selection survives the tree edits. The selection list is captured before the
    /// first refresh, and the renderer is redrawn again after reselecting.
    /// </summary>
    private void Refresh() {
      ArrayList selection = Editor.Selection;
      Editor.Renderer.Refresh();
      if (selection != null && selection.Count > 0) {
        for (int i = 0, n = selection.Count; i < n; ++i) {
          Node nd = (Node)selection[i];
          if (nd != null && nd is Atom) {
            Editor.SelectObject(nd);
            Node chemText = nd.GetParent(ChemText.OTYPE);
            if (chemText != null) {
              Editor.SelectObject(chemText);
            }
          }
        }
      }
      Editor.Renderer.Refresh();
    }

    /// <summary>
    /// Dispatches the dialog's commands. OK, Cancel and the message button close the dialog; every
    /// other command stores the choice in the current* fields and applies it to the tree at once,
    /// followed by Refresh.
    /// </summary>
    public override void CommandPerformed(CommandEventArgs ce) 	{
      
      // Commands raised while menuItem_click fills the controls are ignored here.
      if(updatingDialog) 		{
        return;
      }

      string  cmd = ce.Command;
      Widget  widget  = ce.Widget;
      object  comp   = widget.Component;
      // For the dynamically added group-number buttons, the container resolves the actual control
      // by the command name.
      if (comp is VariableComponents) {
        comp = ((VariableComponents) comp).GetComponent(cmd);
      }
      if (renderer == null) 	{
        return;
      }
      prefs = renderer.Preferences;
						
						
      if (OKDIALOG.Equals(cmd)) {
        // OK keeps the applied edits. It marks the clicked atom's grouping as explicitly changed,
        // and if that atom cannot carry stereo although its grouping changed, it first shows the
        // message dialog modally.
        if (stereoGroupChanged && childObject != null && 
          childObject is Atom) {
          ((Atom) childObject).SetSgroupChangedFlagExplicitely();
        }
        if (childObject is Atom) {
          if(!((Atom) childObject).IsPossibleStereoCenter() &&
            !((Atom) childObject).IsAxialStereo()) 
          {
            if (stereoGroupChanged) {
              Widget messageWidget =
                GetUpdateableWidget(MESSAGEDIALOG);
              if (messageWidget != null)
              {
                currentDialog =  (PropertiesDialog) messageWidget.Component;
                if (!currentDialog.Visible) {
                  currentDialog.ShowDialog();
                }
              }
            }
          }
        }

        // Cleared so the next session does not undo the steps accepted here.
        stereoGroupChanged = false;
        closeDialog(ce);
      }
      else if (OKMESSAGE.Equals(cmd)) {
        // The message dialog's OK button closes only the dialog that contains it.
        closeDialog(ce);
        return;
      }
      else if(CANCELDIALOG.Equals(cmd)) {
        // Cancel rolls back the last grouping step of this session when the top undo entry carries
        // one of the grouping names, then resets and redraws. One undo is enough because each step
        // already undid its predecessor.
        string undoString = Editor.UndoManager.UndoPresentationName;
        // Drops the first five characters before comparing, so a name like "Undo create stereo
        // group" compares as "create stereo group". Names of five characters or fewer are compared
        // whole.
        undoString = undoString.Length > 5 ? undoString.Substring(5, undoString.Length - 5) : undoString;
        if (stereoGroupChanged) {
          if (undoString.Equals("create stereo group") || undoString.Equals("add to stereo group") ||
            undoString.Equals("remove stereo groups") || undoString.Equals("edit stereo group"))
            Editor.UndoManager.Undo();
          Editor.Renderer.Reset();
          Refresh();
        }
        stereoGroupChanged = false;
        closeDialog(ce);

      }
      else if (cmd.Equals(ABS)) {
        // Each group handler acts only when its radio button is checked, and then applies the
        // choice to the selection immediately.
        if (comp != null && ((RadioButton) comp).Checked) {
          currentGroup = StereoGroup.StereoGroupType.Absolute;
          // Absolute goes through createNewStereoGroup, which gives every stereo atom its own
          // group.
          createNewStereoGroup();
          Refresh(); 
        }
      }
      else if (cmd.Equals(CREATEOR)) {
        if (comp != null && ((RadioButton) comp).Checked) {
          currentGroup = StereoGroup.StereoGroupType.Or;
          createNewStereoGroup();
          Refresh();
        }
      }
      else if (cmd.Equals(CREATEAND)) {
        if (comp != null && ((RadioButton) comp).Checked) {
          currentGroup = StereoGroup.StereoGroupType.And;
          createNewStereoGroup();
          Refresh();
        }
      }
      else if (cmd.StartsWith(ANDS.Substring(0,3))) {
        if (comp != null && ((RadioButton) comp).Checked) {
          string orSel = 
            cmd.Substring(ANDS.IndexOf("#"),
            ANDS.IndexOf("#")+1-ANDS.IndexOf("#"));
          currentGroupNum = int.Parse(orSel);
          currentGroup = StereoGroup.StereoGroupType.And;
          addAtomsToStereoGroup();
          Refresh();
        }
      }
      else if (cmd.StartsWith(ORS.Substring(0,2))) {
        if (comp != null && ((RadioButton) comp).Checked) {
          string orSel = 
            cmd.Substring(ORS.IndexOf("#"),
            ORS.IndexOf("#")+1-ORS.IndexOf("#"));
          currentGroupNum = int.Parse(orSel);
          currentGroup = StereoGroup.StereoGroupType.Or;
          addAtomsToStereoGroup();
          Refresh();
        }
      }
      else if (cmd.Equals(DEFAULT)) {
        // Choosing the default button removes the selected atoms from their stereo groups and
        // clears the remembered number.
        if (comp != null && ((RadioButton) comp).Checked) {
          currentGroup = StereoGroup.StereoGroupType.Empty;
          currentGroupNum = NA;
          RemoveStereoGroup();
          Refresh();
        }
      }
      else if(cmd.Equals(UNKNOWNPURITY))
      {
        if (comp != null && ((RadioButton) comp).Checked) {
          currentPurity = StereoGroup.StereoGroupPurity.Unknown;
          // With PurityDefinedForCenter the purity is stored on each selected atom's stereo group;
          // otherwise it is shown as a single purity text on the molecule.
          if(prefs.PurityDefinedForCenter) {
            changePurityProperty();
          }
          else {
            addPurityText();
          }
          Refresh();
        }
      }
      else if(cmd.Equals(PUREPURITY))
      {
        if (comp != null && ((RadioButton) comp).Checked) {
          currentPurity = StereoGroup.StereoGroupPurity.Pure;
          if(prefs.PurityDefinedForCenter) {
            changePurityProperty();
          }
          else {
            addPurityText();
          }
          Refresh();
        }
      }
      else if(cmd.Equals(PARTIALPURITY))
      {
        if (comp != null && ((RadioButton) comp).Checked) {
          currentPurity = StereoGroup.StereoGroupPurity.Partial;
          // When Partial is chosen before the combo was edited, the combo's selected item seeds
          // currentPurityVal. A value that is already set is kept.
          Widget w = (Widget)widget.GetChild(ComboBoxWidget.OTYPE);
          if (w != null)
          {
            Object currentSelectedItem = ((ComboBox)w.Component).SelectedItem;
            if (currentSelectedItem != null && currentSelectedItem is String &&
              currentPurityVal == null)
            {
              currentPurityVal = (String)currentSelectedItem;
            }
          }
          if(prefs.PurityDefinedForCenter) {
            changePurityProperty();
          }
          else {
            addPurityText();
          }
          Refresh();
        }
      }
      else if(cmd.Equals(PARTIALCOMBO))
      {
        // Editing the combo text updates the excess value and reapplies it the same way the purity
        // buttons do, without checking which purity button is checked.
        Object combo = ((ComboBox) comp).Text;
        if(combo != null && combo is string)
        {
          currentPurityVal = (string) combo;
          if(prefs.PurityDefinedForCenter) {
            changePurityProperty();
          }
          else {
            addPurityText();
          }
          Refresh();
        }
      }
    }

		/// <summary>
		/// Opens the stereochemistry dialog from the menu. It derives the group type, number and
		/// purity shared by the selection, rebuilds the Or and And number buttons, checks the
		/// matching controls with edits suppressed, then places and shows the dialog modally.
		/// </summary>
		public override void menuItem_click(object sender, EventArgs e)
		{
			// Relies on renderer having been set by AddMenuItemsToPopup.
			prefs = renderer.Preferences;
      string menuName = string.Empty;
      if (sender is DrawMenuItem) {
        menuName = ((DrawMenuItem)sender).MenuName; 
      }
			
      if (STEREOCHEM.Equals(menuName)) {
        Widget wid = GetUpdateableWidget(STEREODIALOG);
        if (wid != null) 		{
          if(UpdateableCmds != null)           {
            // Both sentinels mean "nothing read yet" for the scan below.
            currentGroup = (StereoGroup.StereoGroupType)INIT;
            currentGroupNum = INIT;
            stereoGroupChanged = false;
            // Purity resets only in per-center mode; otherwise the last chosen purity carries over
            // between openings.
            if(prefs.PurityDefinedForCenter) {
              currentPurity = StereoGroup.StereoGroupPurity.Unknown;
            }
            stereoGroupSelected = false;
            bool foundOR = false;
            ArrayList atms = (ArrayList) selectedObjectsHash[Atom.OTYPE];
            if (atms == null) {
              atms  = renderer.Molecule.Atoms;
            }
            // Worked example: atoms in And group 1 and And group 1 give And with number 1, while
            // atoms in And 1 and Or 2 give Empty with NA. Any atom without a ChemText parent
            // forces the number to NA but leaves the type as read.
            for (int i = 0, n = atms.Count; i < n; ++i) {
              ChemText parent = (ChemText) ((Atom) atms[i]).GetParent(ChemText.OTYPE);
              if(parent != null) {
                StereoGroup group = (StereoGroup) parent.GetParent(StereoGroup.OTYPE);
                if (group != null) {
                  stereoGroupSelected = true;
                  if(currentGroup != group.Type) {
                    if ((int)currentGroup == INIT) {
                      currentGroup = group.Type;
                    } else {
                      currentGroup = StereoGroup.StereoGroupType.Empty;
                    }
                  }
                  if(currentGroupNum != group.Number) {
                    if (currentGroupNum == INIT) {
                      currentGroupNum = group.Number;
                    } else {
                      currentGroupNum = NA;
                    }
                  }
                }
              } else {
                currentGroupNum = NA;
              }
            }
            // In per-center mode an Unknown purity is replaced by the purity of the clicked atom's
            // group, and for Partial also by that group's excess text.
            if (childObject != null) 
            {
              ChemText 			chemText 	= (ChemText) childObject.GetParent(ChemText.OTYPE);
              if(chemText != null) 
              {
               StereoGroup 		stGroup 	= (StereoGroup) chemText.GetParent(StereoGroup.OTYPE);
                if(stGroup != null) 
                {
                  if(prefs.PurityDefinedForCenter && currentPurity != stGroup.Purity &&
                    currentPurity == StereoGroup.StereoGroupPurity.Unknown) 
                  {
                    currentPurity = stGroup.Purity;
                    if (currentPurity == StereoGroup.StereoGroupPurity.Partial) {
                      currentPurityVal = stGroup.GetStringProperty(StereoGroup.EXCESSDATA);
                    }
                  }
                }
              }
            }
            changePurity = false;
										
            // From here until the flags are restored, control changes must not reach
            // CommandPerformed as edits.
            updatingDialog = true;

            // The none button is checked first as a baseline; later branches check the buttons
            // that match the scan.
            Widget widget = GetUpdateableWidget(NONEGROUP);
            if (widget != null) {
              object comp = widget.Component;
              if (comp is RadioButton) {
                ((RadioButton) comp).Checked = true;
              }
            }
            for (int i = 0, n = UpdateableCmds.Length; i < n; i++) {
              string cmd = UpdateableCmds[i];
              widget = GetUpdateableWidget(cmd);
              if (childObject == null) {
                // childObject falls back to the first atom, which the OK handler later reads.
                childObject = (Atom) atms[0];
              }
              Molecule mol = renderer.Molecule;
              if (widget != null) {
                // Or buttons are rebuilt from the molecule's current Or group numbers. One is
                // checked only when the scan found a single Or group number.
                if (cmd.Equals(ORS)) {
                  object comp = widget.Component;
                  if (comp is VariableComponents) {
                    ((VariableComponents) comp).RemoveComponentsControls();
                    object[] orStereo = StereoGroup.
                      GetGroupNumberList(mol, StereoGroup.StereoGroupType.Or);
                    if (orStereo != null && orStereo.Length != 0) {
                      for (int j = 0; j < orStereo.Length ; j++) {
                        ((VariableComponents) comp).
                          AddComponentControl(orStereo[j].ToString());
                      }
                    }
                    if (!foundOR && currentGroup == StereoGroup.StereoGroupType.Or &&
                      currentGroupNum != INIT && currentGroupNum != NA) {
                      // Builds the button name by replacing '#' in ORS with the number, e.g. group
                      // 3 gives "or" + "3" + "" = "or3", the same name CommandPerformed parses
                      // back.
                      string orSel = ORS.Substring(0,ORS.IndexOf("#")) +
                        Convert.ToString(currentGroupNum) +
                        ORS.Substring(ORS.IndexOf("#")+1, ORS.Length - (ORS.IndexOf("#")+1));
                      RadioButton rb_comp = (RadioButton) ((VariableComponents) comp).
                        GetComponent(orSel);
                      if (rb_comp != null) {
                        rb_comp.Checked = true;
                      }
										
                      }
                    }
                  } else if (cmd.Equals(ANDS)) {
                  // And buttons are rebuilt and checked the same way as the Or buttons, using
                  // ANDS.
                  object comp = widget.Component;
                  if (comp is VariableComponents) {
                    ((VariableComponents) comp).RemoveComponentsControls();
                    object[] orStereo = StereoGroup.
                      GetGroupNumberList(mol, StereoGroup.StereoGroupType.And);
                    if (orStereo != null && orStereo.Length != 0) {
                      for (int j = 0; j < orStereo.Length ; j++) {
                        ((VariableComponents) comp).AddComponentControl(orStereo[j].ToString());
                      }
                    }
                    if (!foundOR && currentGroup == StereoGroup.StereoGroupType.And &&
                      currentGroupNum != INIT && currentGroupNum != NA)
                    {
                      string sel = ANDS.Substring(0,ANDS.IndexOf("#")) + 
                        Convert.ToString(currentGroupNum) +
                        ANDS.Substring(ANDS.IndexOf("#")+1, ANDS.Length - (ANDS.IndexOf("#")+1));
                      RadioButton rb_comp = (RadioButton) ((VariableComponents) comp).
                        GetComponent(sel);
                      if (rb_comp != null) {
                        rb_comp.Checked = true;
                      }
                    }
                  }
                  } else if (cmd.Equals(ABS) && !foundOR &&
                    currentGroup == StereoGroup.StereoGroupType.Absolute) {
                  // The absolute button is checked only when every grouped atom agreed on
                  // Absolute.
                  object comp = widget.Component;
                  if (comp is RadioButton) {
                    ((RadioButton) comp).Checked = true;
                  }
                } else if (cmd.Equals(DEFAULT) && !stereoGroupSelected) {
                  // The default button is checked only when no scanned atom sat in a stereo group.
                  object comp = widget.Component;
                  if (comp is RadioButton) {
                    ((RadioButton) comp).Checked = true;
                  }
                } else if(cmd.Equals(UNKNOWNPURITY))
                {
                  object comp = widget.Component;
                  // The unknown button also stands for Empty purity. The pure and partial buttons
                  // below are explicitly set or cleared to match.
                  if(currentPurity == StereoGroup.StereoGroupPurity.Unknown ||
                    currentPurity == StereoGroup.StereoGroupPurity.Empty) 
                  {
                    ((RadioButton) comp).Checked = true;
                  }
                }
                else if (cmd.Equals(PUREPURITY))
                {
                  object comp = widget.Component;
                  if(currentPurity == StereoGroup.StereoGroupPurity.Pure) 
                  {
                    ((RadioButton) comp).Checked = true;
                  }
                  else {
                    ((RadioButton) comp).Checked = false;
                  }
                }
                else if (cmd.Equals(PARTIALPURITY))
                {
                  object comp = widget.Component;
                  if(currentPurity == StereoGroup.StereoGroupPurity.Partial)
                  {
                    ((RadioButton) comp).Checked = true;
                  }
                  else {
                    ((RadioButton) comp).Checked = false;
                  }
                }
                else if (cmd.Equals(PARTIALCOMBO))
                {
                  object comp = widget.Component;
                  // The combo shows the stored excess text only when it is non-empty.
                  if(currentPurityVal != null && currentPurityVal.Length > 0)
                  {
                    ((ComboBox) comp).Text = currentPurityVal;
                  }	
                }
              }
            }
          }
          //comnpleted UI stuff.
          changePurity = true;
          // Edits are re-enabled only after all controls are set. This also runs when
          // UpdateableCmds is null.
          updatingDialog = false;
          PropertiesDialog d   = (PropertiesDialog) wid.Component;
          // The title, hidden control box, Escape behaviour and manual placement are applied only
          // while no dialog is recorded. After the OK handler has recorded the message dialog, the
          // stereo dialog is shown without them.
          if (currentDialog == null)
          {
            currentDialog               = d;
            currentDialog.Text          = "Stereochemistry";
            currentDialog.ControlBox    = false;
            currentDialog.HideOnEsc     = false;
            currentDialog.StartPosition = FormStartPosition.Manual;
          }
          currentDialog = d;
          if (!currentDialog.Visible) {
            // Placement uses at least 280 by 400 pixels near the owner's bottom-right corner. For
            // an owner with Right 1000 and Bottom 800 and a 250 by 350 dialog, the location is
            // (1000-280-20, 800-400-30) = (700, 370).
            int width = currentDialog.Width > 280 ? currentDialog.Width : 280;
            int height = currentDialog.Height > 400 ? currentDialog.Height : 400;
            currentDialog.Location = new System.Drawing.Point(currentDialog.Owner.Right - width - 20,
              currentDialog.Owner.Bottom - height - 30);
            // Shown modally over its owner; the call returns when the dialog is ended, as both
            // closeDialog methods do.
            currentDialog.ShowDialog(currentDialog.Owner);
        
          }
        }
      
      }
    }

    /// <summary>
    /// Closes the dialog that contains the command's widget, found by walking up its ancestors,
    /// after returning focus to the editor's main form.
    /// </summary>
    private void closeDialog(CommandEventArgs ce) {
      Widget dialog = Widget.GetAncestortWidgetOfType(ce.Widget, typeof(PropertiesDialog));
      if(dialog != null) {
        PropertiesDialog d = (PropertiesDialog) dialog.Component;
        if(d != null && d.Visible) {
          ((Form) Editor.Integrator).Focus();
          ((Form) Editor.Integrator).BringToFront();
          d.DialogResult = DialogResult.Cancel; // ends ShowDialog; under Mono, Hide() alone leaves the editor disabled
          d.Hide();
        }
      }
    }
    /// <summary>
    /// Closes whatever dialog currentDialog holds. It is used for mouse presses, where there is no
    /// command widget to start from.
    /// </summary>
    private void closeDialog() {
      if (currentDialog != null && currentDialog.Visible) {
        ((Form) Editor.Integrator).Focus();
        currentDialog.DialogResult = DialogResult.Cancel; // ends ShowDialog; under Mono, Hide() alone leaves the editor disabled
        currentDialog.Hide();
      }
    }

    /// <summary>
    /// Puts the selected stereo atoms into newly created groups of type currentGroup and applies
    /// the current purity to each new group, all inside a "create stereo group" undo block.
    /// </summary>
    private void createNewStereoGroup() 	  {
      ArrayList       selection   = (ArrayList) selectedObjectsHash[Atom.OTYPE];
      if (selection == null) {
        selection = renderer.Molecule.Atoms;
      }
      if(selection != null) {
				
        // The previous grouping step of this session is undone first, so switching choices does
        // not stack group changes.
        if (stereoGroupChanged) {
          string undoString = Editor.UndoManager.UndoPresentationName;
          undoString = undoString.Length > 5 ? undoString.Substring(5, undoString.Length - 5) : undoString;
          if ( undoString.Equals("create stereo group") || undoString.Equals("add to stereo group") ||
            undoString.Equals("remove stereo groups"))
            Editor.UndoManager.Undo();
        }
        if (!stereoGroupChanged) {
          stereoGroupChanged = true;
        }
        // The molecule is taken from the first selected atom and used for every atom.
        Atom         atom        = (Atom) (selection[0]);
        Molecule         moleculeNode        = (Molecule) atom.GetParent(Molecule.OTYPE);
        if(moleculeNode != null) {
          StereoGroup stereoGroup = null;
          // And and Or share one new group for all atoms; Absolute creates one group per atom
          // inside the loop. With three stereocenters, Absolute yields three groups and And yields
          // one group holding three ChemTexts.
          if (currentGroup == StereoGroup.StereoGroupType.And ||
            currentGroup == StereoGroup.StereoGroupType.Or) {
            if (Editor != null) {
              Editor.BeginUndoBlock("create stereo group");
            }
            stereoGroup = new StereoGroup(currentGroup);
            moleculeNode.AddChild(stereoGroup);
            // Size starts at 0 before any ChemText is added.
            stereoGroup.Size = 0;
            stereoGroup.Purity = currentPurity;
            if (currentPurity == StereoGroup.StereoGroupPurity.Partial &&
              currentPurityVal != string.Empty) {
              stereoGroup.SetProperty(StereoGroup.EXCESSDATA, currentPurityVal);
            }
          } else {
            if(Editor != null) {
              Editor.BeginUndoBlock("create stereo group");
            }
          }
          for(int i=0; i<selection.Count; i++) {
            atom = (Atom) selection[i];
            if(atom != null && 
              !IxlarixTool.IsIxlarixGenericGroup((string) (atom.GetProperty(Atom.NAME)))) {
              // Atoms reported as generic groups, and atoms that are neither possible
              // stereocenters nor axial-stereo atoms, are left untouched.
              if(atom.IsPossibleStereoCenter() || atom.IsAxialStereo()) {
                ChemText      parent    = (ChemText) atom.GetParent(ChemText.OTYPE);

                if (currentGroup == StereoGroup.StereoGroupType.Absolute) {
                  stereoGroup = new StereoGroup(currentGroup);
                  moleculeNode.AddChild(stereoGroup);
                  stereoGroup.Size = 0;
                  stereoGroup.Purity = currentPurity;
                  if (currentPurity == StereoGroup.StereoGroupPurity.Partial &&
                    currentPurityVal != string.Empty) {
                    stereoGroup.SetProperty(StereoGroup.EXCESSDATA, currentPurityVal);
                  }
                }
									
                // An existing ChemText parent is moved out of its old group into the new one and
                // marked explicit; AgeUp marks it for redrawing.
                if(parent != null) {
                  StereoGroup  oldStereoGroup = (StereoGroup) 
                    parent.GetParent(StereoGroup.OTYPE);
                  if(oldStereoGroup != null) {
                    oldStereoGroup.RemoveChild(parent);
                  }
                  stereoGroup.AddChild(parent);
                  parent.Explicit = true;
                  parent.AgeUp();
                } else 			{
                  // create parent as it doesn't exist.
                  ChemText      newChemText = new ChemText();
                  // A new ChemText becomes the atom's parent and is linked into the molecule, the
                  // atom's fragment, the new group and the fragment's stereo flag, then it gets
                  // the label fonts.
                  moleculeNode.AddChild(newChemText);
                  newChemText.Explicit = true;
                  newChemText.AddChild(atom);
                  Fragment  atomFrag = atom.GetParent(Fragment.OTYPE) as Fragment;
                  if (atomFrag != null) {
                    atomFrag.AddChild(newChemText);
                  }
                  stereoGroup.AddChild(newChemText);
                  
                  StereoFlag sf = atom.FragmentStereoFlag;
                  if (sf != null) {
                    sf.AddChild(newChemText);
                  }
                  InitStereoGroup(atom, newChemText, renderer.prefs);
                }					
                //refresh is needed for proper stereobond display
                Bond stereoBond = atom.StereoBond;
                if (stereoBond != null) 	{
                  stereoBond.AgeUp();
                }
              }
            }
          }
          fireStereoGroupChanged();
          if(Editor != null) {
            Editor.EndUndoBlock();
          }
        }
      }
    }

    /// <summary>
    /// Adds the selected stereo atoms to the group whose type is currentGroup and whose number is
    /// currentGroupNum, creating that group when the molecule has none, inside an "add to stereo
    /// group" undo block.
    /// </summary>
    private void addAtomsToStereoGroup() 	  {
			
      ArrayList selection =      (ArrayList) selectedObjectsHash[Atom.OTYPE];
      if (selection == null) {
        selection = renderer.Molecule.Atoms;
      }
      if(selection != null) {
        int groupNumber = currentGroupNum;
        Molecule moleculeNode   = (Molecule) ((Atom)selection[0]).GetParent(Molecule.OTYPE);
        ArrayList groups       = moleculeNode.
          GetChildrenOfType(StereoGroup.OTYPE);
				
        StereoGroup foundGroup = null;
        if(groups != null) {
          for(int i=0; i<groups.Count; i++) {
            StereoGroup group = (StereoGroup) groups[i];
            // Only a group matching both type and number is reused.
            if(group != null && (currentGroup == group.Type ) && groupNumber == group.Number) 			{
              foundGroup = group;
              break;
            }
          }
        }
				
        // As in createNewStereoGroup, the previous grouping step of this session is undone first.
        if (stereoGroupChanged) {
          string undoString = Editor.UndoManager.UndoPresentationName;
          undoString = undoString.Length > 5 ? undoString.Substring(5, undoString.Length - 5) : undoString;
          if (undoString.Equals("create stereo group") || undoString.Equals("add to stereo group") ||
            undoString.Equals("remove stereo groups"))
            Editor.UndoManager.Undo();
        }
        if (!stereoGroupChanged) {
          stereoGroupChanged = true;
        }
        if (Editor != null) {
          Editor.BeginUndoBlock("add to stereo group");
        }
        // A missing group is created with the requested number, e.g. choosing Or 4 when only Or 1
        // and Or 2 exist makes a new Or group numbered 4. With an Empty type nothing is created.
        if (foundGroup == null && currentGroup != StereoGroup.StereoGroupType.Empty) {
          foundGroup = new StereoGroup(currentGroup);
          moleculeNode.AddChild(foundGroup);
          foundGroup.Size = 0;
          foundGroup.Number = currentGroupNum;
        }
        if (foundGroup != null) {
          // The target group takes the current purity. Partial stores the excess text unless it is
          // empty; any other purity removes EXCESSDATA.
          foundGroup.Purity = currentPurity;
          if(currentPurity == StereoGroup.StereoGroupPurity.Partial) {
            if(currentPurityVal != string.Empty) {
              foundGroup.ExcessData = currentPurityVal;
            }
          }
          else {
            foundGroup.RemoveProperty(StereoGroup.EXCESSDATA);
          }
          for(int i=0; i<selection.Count; i++) {
            if(selection[i] is Atom) {
              Atom atom = (Atom)selection[i];
              if(atom != null && 
                !IxlarixTool.IsIxlarixGenericGroup(((string) atom.GetProperty(Atom.NAME)))) {
                if(atom.IsPossibleStereoCenter() || atom.IsAxialStereo()) {
									
                  // Atoms that are already direct children of the group are skipped.
                  if(!foundGroup.HasChild(atom)) {
                    ChemText      parent = (ChemText) 
                      atom.GetParent(ChemText.OTYPE);
                    if(parent != null) {
                      StereoGroup oldStereoGroup = (StereoGroup) 
                        parent.GetParent(StereoGroup.OTYPE);
                      // A ChemText that is already in the target group needs no move.
                      if(oldStereoGroup == foundGroup) {
                        continue;
                      }
                      if(oldStereoGroup != null) {
                        oldStereoGroup.RemoveChild(parent);
                      }
                      foundGroup.AddChild(parent);
                      parent.Explicit = true;
                      parent.AgeUp();
                    } else 					{
                      // create parent as it doesn't exist.
                      ChemText newChemText = new ChemText();
                      newChemText.Explicit = true;
                      moleculeNode.AddChild(newChemText);
                      newChemText.AddChild(atom);
                      foundGroup.AddChild(newChemText);
                      Fragment atomFrag = atom.GetParent(Fragment.OTYPE) as Fragment;
                      if (atomFrag != null) {
                        atomFrag.AddChild(newChemText);
                      }
                      StereoFlag sf = atom.FragmentStereoFlag;
                      if (sf != null) {
                        sf.AddChild(newChemText);
                      }
                     
                      // New ChemTexts get the label font family and style with the stereo-group
                      // text size.
                      InitStereoGroup(atom, newChemText, renderer.prefs);
											
                    }					
                    Bond stereoBond = atom.StereoBond;
                    if (stereoBond != null) 					{
                      stereoBond.AgeUp();
                    }
                  }
                }
              }
            }
          }
				
          if(Editor != null) {
            Editor.EndUndoBlock();
          }
        }
        else {
          // Reached when no group matched and the type is Empty, so no group could be created.
          Console.WriteLine("No stereo group specified");
        }
      }
    }
    // to handle with global preferences
    private static void InitStereoGroup(Atom atom, ChemText ct, 
      DisplayPreferences prefs) {
        FontFamily 	fontFamily = prefs.ChemLabelFont.FontFamily;

        FontStyle  			style	    = prefs.ChemLabelFont.Style;
        bool       			bold	    = (style & FontStyle.Bold)   == FontStyle.Bold;
        bool       			italic	  = (style & FontStyle.Italic) == FontStyle.Italic;
        bool       			underline = (style & FontStyle.Underline) == FontStyle.Underline;
        ct.SetFont(fontFamily.Name, prefs.SGroupDataFontSize, bold, italic, underline);
    }

    /// <summary>
    /// Writes currentPurity, and for Partial the excess text, onto the stereo group of every
    /// selected atom. A first pass returns early when nothing would change, so no empty "change
    /// purity" undo block is recorded.
    /// </summary>
    private void changePurityProperty() {
      if (selectedObjectsHash != null) {
        ArrayList selection =  (ArrayList) selectedObjectsHash[Atom.OTYPE];
        if (selection == null) {
          selection = renderer.Molecule.Atoms;
        }
        bool foundDifferent = false;
        if(selection != null && changePurity) {
          for(int i = 0, n = selection.Count; i < n; i++) {
            ChemText valenceTextNode =(ChemText) ((Atom)selection[i]).
              GetParent(ChemText.OTYPE);
            if (valenceTextNode != null) {
              StereoGroup stGroup = (StereoGroup) valenceTextNode.GetParent(StereoGroup.OTYPE);
              if (stGroup != null) {
                // Under Partial, a group whose excess text already matches, or an empty new value,
                // counts as unchanged. With "90%" chosen and every group already at "90%", the
                // method returns without editing.
                if (currentPurity == StereoGroup.StereoGroupPurity.Partial) {
                  if (currentPurityVal == string.Empty ||
                    stGroup.ExcessData.Equals(currentPurityVal))
                  {
                    continue;
                  }
                  else {
                    foundDifferent = true;
                    break;
                  }
                }
                else {
                  // For any other purity, the first grouped atom counts as different, so the
                  // groups are always rewritten.
                  foundDifferent = true;
                  break;
                }
              }
            }
          }
        }

        if (!foundDifferent) {
          //if nothing different no further operations are needed.
          return;
        }

        Editor.BeginUndoBlock("change purity");
        if(selection != null && changePurity)
        {
          for(int i = 0, n = selection.Count; i < n; i++) {
            ChemText textNode =(ChemText) ((Atom)selection[i]).
              GetParent(ChemText.OTYPE);
            if(textNode != null)   {
              StereoGroup stGroup = (StereoGroup) textNode.GetParent(StereoGroup.OTYPE);
              if(stGroup != null)  {
                // Each group reached through a selected atom is set, so a group holding several
                // selected atoms is simply written several times.
                stGroup.Purity = currentPurity;
                if(currentPurity == StereoGroup.StereoGroupPurity.Partial) {
                  if(currentPurityVal != string.Empty) {
                    stGroup.SetProperty(StereoGroup.EXCESSDATA, currentPurityVal);
                  }
                }
                else {
                  stGroup.RemoveProperty(StereoGroup.EXCESSDATA);
                }
              }
            }
          }
        }
        Editor.EndUndoBlock();
      }
    }

    /// <summary>
    /// Shows the chosen purity as one molecule-level text object of type OTYPE_STEREO_PURITY, used
    /// when purity is not defined per center.
    /// </summary>
    private void addPurityText() 	  {
      ArrayList selection =   (ArrayList) selectedObjectsHash[Atom.OTYPE];
      if (selection == null) {
        selection = renderer.Molecule.Atoms;
      }
      Editor.BeginUndoBlock("add purity");
      {
        if(selection != null && changePurity) {
          // The molecule is taken from the first selected atom.
          Molecule  mol        = (Molecule) ((Atom) selection[0]).GetParent(Molecule.OTYPE);
          ChemObject purityText = (ChemObject) mol
            .GetChild(ChemObject.OTYPE_STEREO_PURITY);
          string    renderedValue = string.Empty;
					
          if(currentPurity == StereoGroup.StereoGroupPurity.Pure) {
            // Pure always renders as "Purity:100%"; Partial renders as "Purity:" followed by the
            // excess text.
            renderedValue = "Purity:100%";
            if (purityText == null) {
              purityText = new ChemObject(ChemObject.OTYPE_STEREO_PURITY);
              mol.AddChild(purityText);
            }
          }
          else if(currentPurity == StereoGroup.StereoGroupPurity.Partial) {
            renderedValue = "Purity:" + currentPurityVal;
            if (purityText == null) {
              purityText = new ChemObject (ChemObject.OTYPE_STEREO_PURITY);
              mol.AddChild(purityText);
            }
          }
          else {
            // For Unknown or Empty purity the text is cleared rather than the node removed, and no
            // node is created.
            renderedValue = string.Empty;
          }
          if (purityText != null){
            purityText.SetProperty(Sgroup.DATATEXT, renderedValue);
          }
        }
      }
      Editor.EndUndoBlock();
    }

    /// <summary>
    /// Has an empty body, so the calls to it in the grouping methods change nothing.
    /// </summary>
    private void fireStereoGroupChanged() {
    }

    /// <summary>
    /// Takes the selected atoms (or all atoms) out of their stereo groups inside a "remove stereo
    /// groups" undo block. That name is one the other steps recognise, so they can roll this step
    /// back.
    /// </summary>
    public virtual void RemoveStereoGroup() 	  {
      if (stereoGroupChanged) {
        string undoString = Editor.UndoManager.UndoPresentationName;
        undoString = undoString.Length > 5 ? undoString.Substring(5, undoString.Length - 5) : undoString;
        if (undoString.Equals("create stereo group") || undoString.Equals("add to stereo group") ||
          undoString.Equals("remove stereo groups"))
          Editor.UndoManager.Undo();
      }
      if(Editor != null) {
        Editor.BeginUndoBlock("remove stereo groups");
      }
      ArrayList selection =  (ArrayList) selectedObjectsHash[Atom.OTYPE];
      if (selection == null) {
        selection = renderer.Molecule.Atoms;
      }
      for(int i=0; i < selection.Count; i++)  {
        Atom atom = (Atom) selection[i];
        //  remove old atom children if any
        ArrayList parents =  atom.GetParentsOfType(ChemText.OTYPE);
        Molecule   moleculeNode        = (Molecule) atom.GetParent(Molecule.OTYPE);
        // An atom without a ChemText parent gets a new ChemText in the molecule. The atom is
        // attached and detached again, and the ChemText is hooked to the fragment's stereo flag
        // and given the label fonts.
        if(parents == null) {
          ChemText  newChemText = new ChemText();
          moleculeNode.AddChild(newChemText);
          newChemText.AddChild(atom);
          newChemText.RemoveChild(atom);
          StereoFlag sf = atom.FragmentStereoFlag;
          if (sf != null) {
            sf.AddChild(newChemText);
          }
          InitStereoGroup(atom, newChemText, renderer.prefs);
        }
        else  {
          // Each grouped ChemText parent is removed from its group and from the molecule, and the
          // atom is detached from it. ChemTexts outside any group are left in place.
          for(int j = parents.Count - 1; j >= 0; j--) {
            ChemText parent =(ChemText)parents[j];
            if(parent != null) {
              StereoGroup group = (StereoGroup) 
                parent.GetParent(StereoGroup.OTYPE);
              if(group != null) {
                group.RemoveChild(parent);
                moleculeNode.RemoveChild(parent);
                parent.RemoveChild(atom);
                fireStereoGroupChanged();
                // Records that a grouping step happened, so the next choice or Cancel undoes this
                // removal.
                if (!stereoGroupChanged) {
                  stereoGroupChanged = true;
                }
              }
            }
          }
        }
      }
      if(Editor != null) {
        Editor.EndUndoBlock();
      }
    }

  }
}
