/*
 * Offers copy, cut, paste and duplicate items on the editor's context menu and runs the matching
 * editor action when one is clicked. AddMenuItemsToPopup reads the inherited selectedObjectsHash
 * and childObject as they stand, picks one of four branches (generic node, fragment, atom or
 * bond), keeps only that branch's items and shows the menu at the mouse position. menuItem_click
 * then maps the clicked item's name to an action type, asks the editor for that action and invokes
 * it. Paste items also depend on PasteAction.CanPaste, so they can appear with nothing selected.
 */
using System;
using System.Collections;
using System.ComponentModel;

using CALSARIX.Draw.Nodes;
using CALSARIX.Draw.Chemistry;
using CALSARIX.Draw.Gui;
using CALSARIX.Draw.Modules.Editor.Actions;
using CALSARIX.Draw.Modules.Editor.Dialogs;
using CALSARIX.Draw.Rendering;
using CALSARIX.Draw.Utils;

using IO = System.IO;
using CALSARIX.Draw.Modules.Editor.ClrPicker;
using System.Windows.Forms;

namespace CALSARIX.Draw.Modules.Editor.Tools
{
  #region	CopyPasteTool
  [EditorBrowsable(EditorBrowsableState.Never)]
  public class CopyPasteTool : EditorTool
  {
    public override NodeProperty[] HandledObjectTypes
    {
      get
      {
        // Returns null rather than an array, so this tool lists no object types of its own.
        return null;
      }
    }
    public CopyPasteTool(GenericEditorModule editor, Widget w) : base(editor, w)
    { }
    /// <summary>
    /// Each atom and bond name begins with its generic counterpart, for example "copyAtom" and
    /// "copyBond" begin with "copy". The prefix dispatch in menuItem_click relies on this.
    /// </summary>
    internal static string COPY = "copy";
    internal static string CUT = "cut";
    internal static string PASTE = "paste";
    internal static string DUPLICATE = "duplicate";
    internal static string COPYATOM = "copyAtom";
    internal static string CUTATOM = "cutAtom";
    internal static string PASTEATOM = "pasteAtom";
    internal static string DUPLICATEATOM = "duplicateAtom";
    internal static string COPYBOND = "copyBond";
    internal static string CUTBOND = "cutBond";
    internal static string PASTEBOND = "pasteBond";
    internal static string DUPLICATEBOND = "duplicateBond";
    public override void AddMenuItemsToPopup(System.Collections.ArrayList currentMenuItems, EventArgs e, CanvasObject canvasObject, Canvas canvas)
    {
      if (currentMenuItems != null)
      {
        this.ClearActiveMenuItems();
        // Read once before the loop with the Copy selection type, so one answer governs copy, cut
        // and duplicate for every item in this menu.
        bool anythingSelected = this.Editor.IsAnythingSelected(SelectionActionType.Copy);
        // This return comes after ClearActiveMenuItems, so no menu is displayed and the previous
        // items stay cleared.
        if (CheckForReagentFragment())
        {
          return;
        }
        // Example: with only a bond selected and nothing clicked, Count is 1 and the Bond entry is
        // set. The generic test fails, and the fragment and atom tests fail too, so only copyBond,
        // cutBond, duplicateBond and pasteBond are kept. With an atom and a bond selected and
        // nothing clicked, Count is 2, so the generic items are kept instead.
        for (int i = 0; i < currentMenuItems.Count; i++)
        {
          DrawMenuItem currentDrawMenuItem = currentMenuItems[i] as DrawMenuItem;
          // Entries that are not DrawMenuItem get an empty name, which matches none of the item
          // names.
          string menuName = string.Empty;
          if (currentDrawMenuItem != null)
          {
            menuName = currentDrawMenuItem.MenuName;
          }
          // The branches are tested in order. A lone fragment selection with nothing clicked
          // matches this generic branch first, so the fragment branch needs a clicked object or a
          // single fragment selection with a clicked object.
          if (selectedObjectsHash.Count == 0 || (((selectedObjectsHash[Atom.OTYPE] == null && selectedObjectsHash[Bond.OTYPE] == null) ||
          (selectedObjectsHash.Count > 1)) && childObject == null))
          {
            if (anythingSelected)
            {
              if (menuName.Equals(CopyPasteTool.COPY)
              || menuName.Equals(CopyPasteTool.DUPLICATE)
              || menuName.Equals(CopyPasteTool.CUT)
              )
              {
                // Generic items are registered against Node.OTYPE, while the later branches use
                // Fragment, Atom or Bond.
                this.AddToActiveMenuItems(currentDrawMenuItem, Node.OTYPE);
              }
            }
            // Paste depends only on CanPaste, not on whether anything is selected.
            if (menuName.Equals(CopyPasteTool.PASTE) && PasteAction.CanPaste(this.Editor))
            {
              this.AddToActiveMenuItems(currentDrawMenuItem, Node.OTYPE);
            }
          }
          else if ((selectedObjectsHash[Fragment.OTYPE] != null && selectedObjectsHash.Count == 1) ||
            (childObject is Fragment || childObject is FragmentGroup || childObject is GraphicsObject || childObject is ReactionArrow ||
                childObject is ReactionPlus || (childObject is GraphicsSkText)))
          {
            if (anythingSelected)
            {
              if (menuName.Equals(CopyPasteTool.COPY)
              || menuName.Equals(CopyPasteTool.DUPLICATE)
              || menuName.Equals(CopyPasteTool.CUT)
              )
              {
                // A clicked arrow, plus sign, graphics object or sketch text also lands here, so
                // its items are still registered under Fragment.OTYPE.
                this.AddToActiveMenuItems(currentDrawMenuItem, Fragment.OTYPE);
              }
            }
            if (menuName.Equals(CopyPasteTool.PASTE) && PasteAction.CanPaste(this.Editor))
            {
              this.AddToActiveMenuItems(currentDrawMenuItem, Fragment.OTYPE);
            }
          }
          else if ((selectedObjectsHash[Atom.OTYPE] != null && selectedObjectsHash.Count == 1) ||
            childObject is Atom)
          {
            if (anythingSelected)
            {
              if (menuName.Equals(CopyPasteTool.COPYATOM)
              || menuName.Equals(CopyPasteTool.DUPLICATEATOM)
              || menuName.Equals(CopyPasteTool.CUTATOM)
              )
              {
                this.AddToActiveMenuItems(currentDrawMenuItem, Atom.OTYPE);
              }
            }
            if (menuName.Equals(CopyPasteTool.PASTEATOM) && PasteAction.CanPaste(this.Editor))
            {
              this.AddToActiveMenuItems(currentDrawMenuItem, Atom.OTYPE);
            }
          }
          else if ((selectedObjectsHash[Bond.OTYPE] != null && selectedObjectsHash.Count == 1)
            || childObject is Bond)
          {
            if (anythingSelected)
            {
              if (menuName.Equals(CopyPasteTool.COPYBOND)
              || menuName.Equals(CopyPasteTool.DUPLICATEBOND)
              || menuName.Equals(CopyPasteTool.CUTBOND)
              )
              {
                this.AddToActiveMenuItems(currentDrawMenuItem, Bond.OTYPE);
              }
            }
            if (menuName.Equals(CopyPasteTool.PASTEBOND) && PasteAction.CanPaste(this.Editor))
            {
              this.AddToActiveMenuItems(currentDrawMenuItem, Bond.OTYPE);
            }
          }
        }
        // The menu is displayed even when the loop kept no items. A menu opened without a mouse
        // event is placed at (0, 0).
        if (e is MouseEventArgs)
        {
          this.DisplayMenuItems(((MouseEventArgs)e).X, ((MouseEventArgs)e).Y, false);
        }
        else
        {
          this.DisplayMenuItems(0, 0, false);
        }
      }
    }
    public override void menuItem_click(object sender, EventArgs e)
    {
      if (sender is DrawMenuItem)
      {
        string menuName = ((DrawMenuItem)sender).MenuName;
        // Dispatch is by prefix, so "copyAtom" and "copyBond" run the same CopyAction as "copy".
        // The same holds for paste, cut and duplicate.
        if (menuName.StartsWith(CopyPasteTool.COPY))
        {
          // The action is looked up by type on every click. It receives this tool as the source
          // and null event arguments.
          EditorAction a = this.Editor.GetAction(typeof(CALSARIX.Draw.Modules.Editor.Actions.CopyAction)) as EditorAction;
          // If the editor has no such action, the click is ignored.
          if (a != null)
          {
            a.ActionPerformed(this, null);
          }
        }
        else if (menuName.StartsWith(CopyPasteTool.PASTE))
        {
          EditorAction a = this.Editor.GetAction(typeof(CALSARIX.Draw.Modules.Editor.Actions.PasteAction)) as EditorAction;
          if (a != null)
          {
            a.ActionPerformed(this, null);
          }
        }
        else if (menuName.StartsWith(CopyPasteTool.CUT))
        {
          EditorAction a = this.Editor.GetAction(typeof(CALSARIX.Draw.Modules.Editor.Actions.CutAction)) as EditorAction;
          if (a != null)
          {
            a.ActionPerformed(this, null);
          }
        }
        else if (menuName.StartsWith(CopyPasteTool.DUPLICATE))
        {
          EditorAction a = this.Editor.GetAction(typeof(CALSARIX.Draw.Modules.Editor.Actions.DuplicateAction)) as EditorAction;
          if (a != null)
          {
            a.ActionPerformed(this, null);
          }
        }
      }
    }
  }
  #endregion
}
