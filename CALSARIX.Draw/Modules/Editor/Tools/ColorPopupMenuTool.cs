/*
 * Builds a right-click color menu for the molecule editor, and opens a color picker when one of
 * its entries is chosen. AddMenuItemsToPopup gives up unless the selection holds a colorable
 * object and the click is not on a reagent fragment. It then keeps only the color entries that fit
 * the clicked object in childObject and shows them. menuItem_click answers any of the six entries
 * by seeding a MyColorPicker with the current selection color and showing it as a tool window that
 * the editor handles on closing.
 */
using System;
using System.Collections;
using System.ComponentModel;
using System.Drawing;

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
  #region	ColorPopupMenuTool
  public class ColorPopupMenuTool : EditorTool
  {
    /// <summary>
    /// This shared array is what HandledObjectTypes returns, and it lists only the atom and bond
    /// types.
    /// </summary>
    internal static readonly NodeProperty[] toolObjectTypes = new NodeProperty[] { Atom.OTYPE, Bond.OTYPE };
    public ColorPopupMenuTool(GenericEditorModule editor, Widget w) : base(editor, w)
    {
      // Construction fails with DisabledToolException when sketching is off, so no instance of the
      // tool exists in that mode.
      if (!DrawUtil.SketchEnabled)
      {
        throw new DisabledToolException("Sketch is not enabled");
      }
    }
    public const string COLOR = "Color";
    public const string COLORATOM = "ColorAtom";
    public const string COLORBOND = "ColorBond";
    public const string COLORSGROUP = "ColorSgroup";
    public const string COLOR3D = "Color3D";
    public const string COLORCONFIG = "ColorConfig";
    public override bool Init()
    {
      bool res = base.Init();
      // The selection is cleared and the canvas redrawn only when base initialisation succeeded,
      // the editor has tabs and the editor does not ask to keep the selection.
      if (res && this.Editor.HasTabs && !this.Editor.DontUnselectDuringToolInit)
      {
        this.Editor.UnselectAll();
        this.Editor.Renderer.Refresh();
      }
      return res;
    }
    public override NodeProperty[] HandledObjectTypes
    {
      get { return ColorPopupMenuTool.toolObjectTypes; }
    }
    public override void AddMenuItemsToPopup(System.Collections.ArrayList currentMenuItems, EventArgs ev, CALSARIX.Draw.Rendering.CanvasObject canvasObject, Canvas canvas)
    {
      Editor.GetSelectedObjectsHash();
      // The menu is skipped when the inherited selectedObjectsHash has no entry for any of the
      // five colorable object types.
      if (selectedObjectsHash[Atom.OTYPE] == null && selectedObjectsHash[Bond.OTYPE] == null && selectedObjectsHash[Sgroup.OTYPE] == null &&
        selectedObjectsHash[Feature3D.OTYPE] == null && selectedObjectsHash[ConfigLabel.OTYPE] == null)
      {
        return;
      }
      // Nothing is shown when CheckForReagentFragment reports true.
      if (CheckForReagentFragment())
      {
        return;
      }

      if (currentMenuItems != null)
      {
        // Active items are cleared first so entries from an earlier popup do not carry over; each
        // item is then re-added only when its name fits childObject.
        this.ClearActiveMenuItems();
        for (int i = 0; i < currentMenuItems.Count; i++)
        {
          Component c = (Component)currentMenuItems[i];
          string menuName = ((DrawMenuItem)currentMenuItems[i]).MenuName;
          if (COLOR.Equals(menuName))
          {
            // Generic Color targets the whole molecule when nothing specific was clicked, and the
            // fragment when a fragment or fragment group was clicked; for any other clicked object
            // it is left out.
            if (childObject == null)
            {
              this.AddToActiveMenuItems(c, Molecule.OTYPE);
            }
            else if (childObject is Fragment || childObject is FragmentGroup)
            {
              this.AddToActiveMenuItems(c, Fragment.OTYPE);
            }
          }
          else if (COLORATOM.Equals(menuName))
          {
            if (childObject is Atom)
            {
              this.AddToActiveMenuItems(c, childObject.TypeName);
            }
          }
          else if (COLORBOND.Equals(menuName))
          {
            if (childObject is Bond)
            {
              this.AddToActiveMenuItems(c, childObject.TypeName);
            }
          }
          else if (COLORSGROUP.Equals(menuName))
          {
            if (childObject is Sgroup)
            {
              Fragment fragment = childObject.GetParent(Fragment.OTYPE) as Fragment;
              // An Sgroup inside a reagent fragment gets no color entry; one with no parent
              // fragment does.
              if (fragment == null || !fragment.IsReagent)
              {
                this.AddToActiveMenuItems(c, childObject.TypeName);
              }
            }
          }
          else if (string.Compare(ColorPopupMenuTool.COLOR3D, menuName) == 0)
          {
            if (childObject is Feature3D)
            {
              this.AddToActiveMenuItems(c, childObject.TypeName);
            }
          }
          else if (string.Compare(ColorPopupMenuTool.COLORCONFIG, menuName) == 0)
          {
            if (childObject is ConfigLabel)
            {
              this.AddToActiveMenuItems(c, childObject.TypeName);
            }
          }
        }
      }
      // Mouse events place the menu at the pointer; any other event type shows it at 0,0.
      if (ev is System.Windows.Forms.MouseEventArgs)
      {
        this.DisplayMenuItems(((System.Windows.Forms.MouseEventArgs)ev).X, ((System.Windows.Forms.MouseEventArgs)ev).Y, false);
      }
      else
      {
        this.DisplayMenuItems(0, 0, false);
      }
    }

    public override void menuItem_click(object sender, System.EventArgs e)
    {
      if (sender is DrawMenuItem)
      {
        string menuName = ((DrawMenuItem)sender).MenuName;
        if (menuName.Equals(COLOR) || menuName.Equals(COLORATOM) || menuName.Equals(COLORBOND) || menuName.Equals(COLORSGROUP) || String.Compare(COLOR3D, menuName) == 0 || String.Compare(COLORCONFIG, menuName) == 0)
        {
          Editor.UpdateToolbarState();
          // Bonds count as text here, so the picker's second flag is true only for a selection of
          // graphics with no text and no bonds.
          bool hasText = Editor.have_text || Editor.have_bonds;
          bool hasGraphics = Editor.have_graphics;
          MyColorPicker cp = new MyColorPicker(true, hasGraphics && !hasText, true, Editor.prefs.ForeColor);
          // Setting fgcolor just before the comparison below makes the bgcolor test always false,
          // so GetSelectionColor is called with false.
          Editor.lastToolbarCommand = "fgcolor";
          cp.MainWindow = Editor.GetTopForm();
          Color selColor = Editor.GetSelectionColor(Editor.lastToolbarCommand == "bgcolor");
          cp.selectedColor = selColor;
          // The picker state follows the seed color: Color.Empty gives None, alpha 0 gives
          // Transparent (for example ARGB 0,255,0,0), and any other color gives Color.
          if (cp.selectedColor == Color.Empty)
          {
            cp.whatIsSelected = MyColorPicker.WhatIsSelected.None;
          }
          else if (selColor.A == 0)
          {
            cp.whatIsSelected = MyColorPicker.WhatIsSelected.Transparent;
          }
          else
          {
            cp.whatIsSelected = MyColorPicker.WhatIsSelected.Color;
          }
          cp.PopulateControl(Cursor.Position.X, Cursor.Position.Y);
          (Editor.DrawingPanel as CALSARIX.Draw.Modules.Editor.MoleculeRendererContainer).LockGrabFocus();
          cp.ControlBox = true;
          cp.FormBorderStyle = FormBorderStyle.FixedToolWindow;
          cp.Show();
          cp.Activate();
          // Show does not block, so this method returns while the picker is still open; the
          // editor's ColorPicker_Closing handler runs when it closes.
          cp.Closing += new CancelEventHandler(Editor.ColorPicker_Closing);
        }
      }
    }
  }
  #endregion
}
