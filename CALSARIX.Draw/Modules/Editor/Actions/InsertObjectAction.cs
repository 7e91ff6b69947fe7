/*
 * Inserts an OLE object or a structure file into the editor through
 * ClipboardAccess.Clipboard.InsertOLEObject. An array result is either a one-element container id
 * or object sizes used to place a new OleObj. A string result is a file name, which is loaded as a
 * molecule fragment, appended, moved under the mouse and handed to a StructureHoverTool. The menu
 * item is enabled when the editor has tabs.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

using CALSARIX.Draw.Chemistry;
using CALSARIX.Draw.Editor;
using CALSARIX.Draw.Editor.EditorControl.actions;
using CALSARIX.Draw.Interfaces;
using CALSARIX.Draw.Modules.Editor.Dialogs;
using CALSARIX.Draw.Modules.Editor.Tools;
using CALSARIX.Draw.Nodes;
using CALSARIX.Draw.Rendering;
using CALSARIX.Draw.Utils;

namespace CALSARIX.Draw.Modules.Editor.Actions
{
  /// <summary>
  /// Allows an OLE Object to be inserted
  /// was: ACTION_EDITOR_INSERTOBJECT
  /// </summary>
  [EditorBrowsable(EditorBrowsableState.Never)]
  public class InsertObjectAction : EditorAction, IMenuPopupListener, IFileSystemProviderHolder
  {
    /// <summary>
    /// Static, so once the user chooses not to be warned again, warnings stay off for every
    /// instance in the process.
    /// </summary>
    private static bool bWarn = true;
    private ToolStripMenuItem _MenuItem;

    [CleanupHint(CleanupHint.Hint.SetNull)]
    private OleObj oleobj = null;

    public FileSystemProvider Provider { get; set; }

    public ToolStripMenuItem MenuItem
    {
      get
      {
        return _MenuItem;
      }
      set
      {
        _MenuItem = value;
      }
    }

    public void MenuPopup(object sender, System.EventArgs e)
    {
      MenuItem.Enabled = Editor.HasTabs;
    }

    public InsertObjectAction(GenericEditorModule editor, Widget w) : base(editor, w)
    {
      // Files named by the insert call are resolved through this provider, the local disc one by
      // default.
      Provider = Editor.LocalDiscFileSystemProvider;
    }

    public override void ActionPerformed(object sender, System.EventArgs e)
    {
      MoleculeRenderer mr = Editor.Renderer;
      IntPtr hWnd = mr.parentComponent.Handle;
      int x = 0, y = 0;

      // Create the OleObj before calling Paste so that the HtmlEditorCtlHost will be created
      // in OleObj.AddHtmlEditorCtlHost.

      oleobj = new OleObj();

      object ret = ClipboardAccess.Clipboard.InsertOLEObject(oleobj.Id, hWnd, x, y);
      if (ret is Array)
      {
        // Clipboard paste of OLE objet
        Array o = ret as Array;

        if (o.Length == 1)
        {
          // already pasted; the HtmlEditorCtlHost for oleobj should have already been created
          // in OleObj.AddHtmlEditorCtlHost
          DrawApp drawApp = Editor.Integrator as DrawApp;
          ((DrawApp)drawApp.drawInstanceList.Instances[drawApp.drawInstanceList.Instances.Count - 1]).OLEContainerID = (int)o.GetValue(0);

          // workaround to enable menu for our local data
          drawApp.OLEServerID = (int)o.GetValue(0);

          // Returns without adding oleobj to the molecule.
          return;
        }

        // Elements 2 and 3 are pixel extents converted into object-space width and height.
        double xw = mr.objectdistance((int)o.GetValue(2));
        double yw = mr.objectdistance((int)o.GetValue(3));
        Point3d pt  = mr.GetPointInOpenQuadrant(xw, yw, 0.7);
        // The two corners are the chosen point and that point offset by the extents. Example:
        // point (1, 2), extents 3 and 1.5 give (1, 2) and (4, 3.5).
        oleobj.Coords = new Point3d[2] {
          pt.Clone(), new Point3d(pt.x+xw, pt.y+yw)
        };

        // Adding and selecting happen inside one undo block, so a single undo removes the object.
        Editor.UnselectAll();
        Molecule target = Editor.Renderer.Molecule;
        if (Editor != null)
          Editor.BeginUndoBlock("insert ole object");
        target.AddChild(oleobj);
        Editor.Renderer.Refresh();
        Editor.SelectObject(oleobj);
        if (Editor != null)
          Editor.EndUndoBlock();
      }
      else if (ret is string)
      {
        string fileName = ret as string;
        LoadAction a = Editor.GetAction(typeof(LoadAction), true) as LoadAction;
        if (a != null)
        {
          // Loaded through LoadAction using this action's provider. A null fragment ends the
          // action silently.
          Molecule fragment = a.GetMoleculeFromFile(new FileLocation(fileName, Provider), null);
          if (fragment != null)
          {
            System.Collections.ArrayList pastedObjects;
            Point3d ptCent;
            // A false return shows an informational message instead of placing anything.
            if (!StructureHoverTool.AppendStructureToEditor(fragment, Editor, out pastedObjects, out ptCent))
            {
              MsgBoxEx mb = new MsgBoxEx(Editor.Integrator as Form, ResourceFormatter.GetString("Insert_Empty_Structure"),
              "Insert structure", MsgBoxIcon.Information, false);

              mb.ShowDialog(Editor);
            }
            else
            {
              // when, the molfile can contain stereo group info, conflict resolution
              // has not happened inside AppendStructureToEditor, we have to do it here
              StereoGroup.ResolveStereoGroupConflicts(Editor.Molecule);

              Editor.Renderer.UpdateContents();

              // translate
              System.Drawing.Point mouse_loc = Editor.DrawingPanel.PointToClient(Control.MousePosition);
              // The pasted objects are moved by the mouse position minus their center, putting the
              // center under the cursor. Example: mouse (10, 4), center (6, 1) gives a shift of
              // (4, 3).
              double mouse_x = Editor.Renderer.objectx(mouse_loc.X);
              double mouse_y = Editor.Renderer.objecty(mouse_loc.Y);

              Point3d ptRef = ptCent;
              double ref_x = ptRef.x;
              double ref_y = ptRef.y;

              TranslateObjectTool.TranslateChemGraphicsObjects(pastedObjects, null, Editor, (mouse_x - ref_x), (mouse_y - ref_y));
              Editor.Renderer.Refresh();

              // The hover tool receives the previous tool and takes over as the editor's current
              // tool.
              StructureHoverTool t = new StructureHoverTool(Editor.GenericTool, fragment, pastedObjects, mouse_loc.X, mouse_loc.Y);
              Editor.GenericTool = t;

              // warn user if more than one arrow is present
              if (!DrawUtil.SketchEnabled && bWarn)
              {
                System.Collections.ArrayList reaction_arrows = Editor.Molecule.GetChildrenOfType(ReactionArrow.OTYPE);
                if (reaction_arrows != null && reaction_arrows.Count > 1)
                {
                  MsgBoxEx mb = new MsgBoxEx(Editor.Integrator as Form, ResourceFormatter.GetString("Insert_Rxn_Warn"), 
                      "Insert results in multiple reactions", MsgBoxIcon.Information);
                  mb.ShowDialog(Editor);
                  // Ticking the dialog's don't-warn option turns off all later warnings.
                  bWarn = !mb.DontWarn;
                }
              }
            }
          }
        }
      }
    }
  }
}
