/*
 * Toggles ruler visibility and persists the choice in a user key. The constructor restores the
 * stored state, and the menu item shows it as a check mark.
 */
using System;
using System.ComponentModel;

using CALSARIX.Draw.Interfaces;
using CALSARIX.Draw.Utils;

namespace CALSARIX.Draw.Modules.Editor.Actions
{
  /// <summary>
  /// enable/disable ruler
  /// </summary>
  [EditorBrowsable(EditorBrowsableState.Never)]
  public class RulerVisibleOnOffAction : EditorAction, IMenuPopupListener
  {
    private System.Windows.Forms.ToolStripMenuItem menuItem;
    /// <summary>
    /// A true value in this key means the ruler is shown. The hidden state is stored by deleting
    /// the key.
    /// </summary>
    private string Key = "Persistency.ShowRuler";

    public RulerVisibleOnOffAction(GenericEditorModule editor, Widget w) : base(editor, w)
    {
      // Restores the persisted visibility when the action is built, before any toggle.
      bool value = DrawUtil.StringToBoolean(DrawUtil.GetUserKey(Key));
      Editor.RulerVisible = value;
    }

    public override void ActionPerformed(object sender, System.EventArgs e)
    {
      Editor.RulerVisible = !Editor.RulerVisible;
      if (Editor.RulerVisible)
      {
        DrawUtil.SetUserKey(Key, Boolean.TrueString);
      }
      else
      {
        // Deletes only when the stored value reads as true, so an absent key is left alone.
        if (DrawUtil.StringToBoolean(DrawUtil.GetUserKey(Key)))
        {
          DrawUtil.DeleteUserKey(Key);
        }
      }
    }

    public System.Windows.Forms.ToolStripMenuItem MenuItem
    {
      get
      {
        return menuItem;
      }
      set
      {
        menuItem = value;
      }
    }

    public void MenuPopup(object sender, System.EventArgs e)
    {
      // Without tabs the item is disabled and unchecked. Otherwise the check mirrors RulerVisible.
      bool ed = Editor.HasTabs;
      MenuItem.Enabled = ed;
      bool bChecked = false;
      if (ed)
      {
        bChecked = Editor.RulerVisible;
      }
      MenuItem.Checked = bChecked;
    }
  }
}
