/*
 * Opens a modeless character map dialog next to the active rich-edit text control and inserts the
 * symbols clicked in it. One dialog instance is reused while it is alive. Tool changes, focus
 * changes, menu popups and the action itself all go through CheckInsertPossibility, which
 * recomputes EnableInsertSymbol and pushes it into the open dialog. Recently used symbols are
 * captured when the dialog closes and restored into the next dialog created. The constructor
 * subscribes to the editor's tool-change event and Dispose unsubscribes from it.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

using CALSARIX.Draw.Interfaces;
using CALSARIX.Draw.Modules.Editor.Dialogs;
using CALSARIX.Draw.Modules.Editor.Tools;
using CALSARIX.Draw.Rendering.WindowLessRichEdit;
using CALSARIX.Draw.Utils;

namespace CALSARIX.Draw.Modules.Editor.Actions
{
  /// <summary>
  /// Action for opening the character map dialog
  /// was: ACTION_EDITOR_INSERTSYMBOL
  /// </summary>
  [EditorBrowsable(EditorBrowsableState.Never)]
  public class CharacterMapAction : EditorAction, IMenuPopupListener
  {
    private System.Windows.Forms.ToolStripMenuItem menuItem;

    public CharacterMapAction(CALSARIX.Draw.Modules.Editor.GenericEditorModule editor, Widget w) : base(editor, w)
    {
      // Removing before adding keeps exactly one subscription. A new delegate for the same method
      // and target compares equal, so the removal matches an earlier one.
      GenericEditor.GenericToolChange -= new GenericToolChangeEventHandler(GenericEditor_GenericToolChange);
      GenericEditor.GenericToolChange += new GenericToolChangeEventHandler(GenericEditor_GenericToolChange);
    }

    /// <summary>
    /// desctructor
    /// </summary>
    /// <param name="disposing"></param>
    protected override void Dispose(bool disposing)
    {
      if (disposing)
      {
        // Detaches from the editor event so the editor stops calling back into this action once it
        // is disposed.
        GenericEditor.GenericToolChange -= new GenericToolChangeEventHandler(GenericEditor_GenericToolChange);
      }
      base.Dispose(disposing);
    }

    /// <summary>
    /// Gets or sets the menu item
    /// </summary>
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
      // Uses the looser check, which does not require editing mode, so the menu item is enabled
      // whenever a text tool with an active control exists. MenuItem must be assigned before the
      // menu pops up.
      CheckInsertPossibility(false);
      MenuItem.Enabled = EnableInsertSymbol;
    }

    /// <summary>
    /// Recreated only when it is null or has been disposed. Otherwise the open dialog is left as it
    /// is.
    /// </summary>
    private CharacterMapDialog dialog;
    /// <summary>
    /// Result of the latest CheckInsertPossibility call, also mirrored into the dialog's symbol
    /// controls.
    /// </summary>
    private bool EnableInsertSymbol;

    [CleanupHint(CleanupHint.Hint.NoChange)]
    private CharacterMapDialog.Character[] lastrecent = null;

    public override void ActionPerformed(object sender, System.EventArgs e)
    {
      // Does nothing unless a text tool is active and an active control exists.
      if (!CheckInsertPossibility(false)) return;
      CHostInstaller inst = Editor.GetHostInstaller();
      // Remove-then-add prevents duplicate focus handlers across repeated invocations. Gaining
      // focus rechecks in strict mode, and losing focus rechecks in loose mode.
      inst.SetFocusEvent -= new SetFocusHandler(inst_SetFocusEvent);
      inst.SetFocusEvent += new SetFocusHandler(inst_SetFocusEvent);
      inst.KillFocusEvent -= new KillFocusHandler(inst_KillFocusEvent);
      inst.KillFocusEvent += new KillFocusHandler(inst_KillFocusEvent);

      CheckInsertPossibility(false);

      // When the dialog is already open, nothing further happens and no ActionPerformed event is
      // raised.
      if (dialog == null || dialog.IsDisposed)
      {
        dialog = new CharacterMapDialog();
        dialog.Owner = Editor.ParentForm;
        dialog.StartPosition = FormStartPosition.Manual;
        dialog.EnableSymbolControls(EnableInsertSymbol);
        // Clearing the delegate field first leaves OnSymbolClick as its only subscriber.
        dialog.symbolClick = null;
        dialog.symbolClick += new EventHandler(OnSymbolClick);
        dialog.Closing += new System.ComponentModel.CancelEventHandler(dialog_Closing);
        if (lastrecent != null)
        {
          dialog.SetRecentUsedSymbols(lastrecent);
        }
        // Positioned before Show. StartPosition is Manual so the Location set here is honored.
        TryToLoacateFormAvoidTexOverlaping(dialog, Editor.GetActiveControl());
        dialog.Show();

        FireActionPerformedEvent(sender, e);
      }
    }

    /// <summary>
    /// Places the form inside the editor's screen area without covering the active control. It
    /// tries right of the control, then left, then above, then below, and otherwise the editor's
    /// center, returning false only in that last case. Example: editor x 0..1000, y 0..800, control
    /// x 100..400, y 200..300, form 300×400. The right gap is 600, which exceeds 300, so x = 400 +
    /// (600 − 300) / 2 = 550. Since 200 + 400 ≤ 800, ltmp is 0 and the location is (550, 200).
    /// </summary>
    private bool TryToLoacateFormAvoidTexOverlaping(Form pCtrl, IMyRichEditCtrl pEd)
    {
      if (pCtrl != null && pEd != null)
      {
        var lEdBounds = Editor.RectangleToScreen(Editor.ClientRectangle);
        // The control's rectangle is in DrawingPanel coordinates, while the editor rectangle comes
        // from the editor's own client area.
        var lActiveCtrlBounds = Editor.DrawingPanel.RectangleToScreen(pEd.GetGCRect().ToRectangle());
        var lFormBounds = pCtrl.Bounds;
        // Clamps the control's screen rectangle into the editor rectangle, so a partly
        // scrolled-out control yields non-negative gaps.
        int lGCMinX = Math.Min(lEdBounds.Right, Math.Max(lActiveCtrlBounds.Left, lEdBounds.Left));
        int lGCMaxX = Math.Min(lEdBounds.Right, Math.Max(lActiveCtrlBounds.Right, lEdBounds.Left));
        int lGCMinY = Math.Min(lEdBounds.Bottom, Math.Max(lActiveCtrlBounds.Top, lEdBounds.Top));
        int lGCMaxY = Math.Min(lEdBounds.Bottom, Math.Max(lActiveCtrlBounds.Bottom, lEdBounds.Top));
        lActiveCtrlBounds = new Rectangle(lGCMinX, lGCMinY, lGCMaxX - lGCMinX, lGCMaxY - lGCMinY);
        int lRightGap = lEdBounds.Right - lActiveCtrlBounds.Right;
        int lLeftGap = lActiveCtrlBounds.Left - lEdBounds.Left;
        int lTopGap = lActiveCtrlBounds.Top - lEdBounds.Top;
        int lBottomGap = lEdBounds.Bottom - lActiveCtrlBounds.Bottom;
        int ltmp;
        // For side placement, ltmp lifts the form so its bottom stays inside the editor, but by no
        // more than the space above the control.
        if (lActiveCtrlBounds.Top + lFormBounds.Height > lEdBounds.Bottom)
        {
          ltmp = Math.Min(lActiveCtrlBounds.Top + lFormBounds.Height - lEdBounds.Bottom, lTopGap);
        }
        else
          ltmp = 0;

        if (lRightGap > lFormBounds.Width)
        {
          pCtrl.Location = new Point(lActiveCtrlBounds.Right + (lRightGap - lFormBounds.Width) / 2, lActiveCtrlBounds.Top - ltmp);
          return true;
        }
        else if (lLeftGap > lFormBounds.Width)
        {
          pCtrl.Location = new Point(lEdBounds.Left + (lLeftGap - lFormBounds.Width) / 2, lActiveCtrlBounds.Top - ltmp);
          return true;
        }
        else
        {
          // For placement above or below, ltmp shifts the form left by its horizontal overflow,
          // limited to the left gap.
          if (lActiveCtrlBounds.Left + lFormBounds.Width > lEdBounds.Right)
          {
            ltmp = Math.Min(lActiveCtrlBounds.Left + lFormBounds.Width - lEdBounds.Right, lLeftGap);
          }
          else
            ltmp = 0;

          if (lTopGap > lFormBounds.Height)
          {
            pCtrl.Location = new Point(lActiveCtrlBounds.Left - ltmp, lEdBounds.Top + (lTopGap - lFormBounds.Height) / 2);
            return true;
          }
          else if (lBottomGap > lFormBounds.Height)
          {
            pCtrl.Location = new Point(lActiveCtrlBounds.Left - ltmp, lActiveCtrlBounds.Bottom + (lBottomGap - lFormBounds.Height) / 2);
            return true;
          }
          else
          {
            // Puts the form's top-left corner, not its center, at the editor's center.
            pCtrl.Location = new Point((lEdBounds.Right + lEdBounds.Left) / 2, (lEdBounds.Top + lEdBounds.Bottom) / 2);
            return false;
          }
        }
      }
      else if (pCtrl != null)
      {
        // With no active control, the form is top-aligned to the drawing panel at its right edge,
        // but never left of the panel's horizontal middle.
        var lEdBounds = Editor.DrawingPanel.RectangleToScreen(Editor.DrawingPanel.ClientRectangle);
        var lFormBounds = pCtrl.Bounds;
        pCtrl.Location = new Point(Math.Max(lEdBounds.Left + lEdBounds.Width / 2, lEdBounds.Right - lFormBounds.Width), lEdBounds.Top);
        return true;
      }
      else
        return false;
    }


    private void OnSymbolClick(object sender, System.EventArgs e)
    {
      CharacterMapDialog dialog = sender as CharacterMapDialog;
      // A failed insert throws an ApplicationException back into the dialog's click event.
      if (!insertSymbol(dialog.CurrentFont.Name, dialog.CurrentSymbol))
      {
        throw new System.ApplicationException("CharacterMapDialog cannot insert characters now.");
      }
    }

    /// <summary>
    /// Insert a symbol into text object
    /// </summary>
    /// <param name="fontname"></param>
    /// <param name="sym"></param>
    public bool insertSymbol(string fontname, string sym)
    {
      TextTool tt = Editor.GetTextToolIfActive();
      IMyRichEditCtrl tw = null;
      if (tt != null)
      {
        //in text editing mode
        CTxtWinHostF ctw = Editor.GetActiveControl();
        tw = ctw;
        if (ctw != null)
        {
          tw.SetFocus();
          TextTool.PutSymbol(tw, fontname, sym);
          Editor.ParentForm.Select();
          return true;
        }
      }
      return false;
    }

    private void dialog_Closing(object sender, System.ComponentModel.CancelEventArgs e)
    {
      // Caches the closing dialog's recent symbols for the next dialog created.
      lastrecent = (sender as CharacterMapDialog).GetRecentUsedSymbols();
    }

    /// <summary>
    /// With checkEDMode true, the host installer must also report editing mode. A null installer
    /// counts as not editing. With false, only a text tool and an active control are needed. The
    /// result is always pushed into the dialog.
    /// </summary>
    private bool CheckInsertPossibility(bool checkEDMode)
    {
      var tt = Editor.GetTextToolIfActive();
      var inst = Editor.GetHostInstaller();
      bool isEditingMode = inst == null ? false : inst.IsEditingMode();

      if (tt != null && (Editor.GetActiveControl() != null))
      {
        //in text editing mode
        if (isEditingMode || !checkEDMode)
        {
          EnableInsertSymbol = true;
        }
        else
        {
          EnableInsertSymbol = false;
        }
      }
      else
      {
        EnableInsertSymbol = false;
      }
      UpdateDialogState();

      return EnableInsertSymbol;
    }

    private void UpdateDialogState()
    {
      if (dialog != null && !dialog.IsDisposed)
      {
        dialog.EnableSymbolControls(EnableInsertSymbol);
      }
    }

    private void GenericEditor_GenericToolChange(GenericEditorTool gt)
    {
      CheckInsertPossibility(true);
    }

    private void inst_SetFocusEvent(IMyRichEditCtrl sender)
    {
      CheckInsertPossibility(true);
    }

    private void inst_KillFocusEvent(IMyRichEditCtrl sender)
    {
      CheckInsertPossibility(false);
    }
  }
}
