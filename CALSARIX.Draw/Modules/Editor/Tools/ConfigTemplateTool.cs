/*
 * Template tool that takes its tooltip texts from widget attributes, owns a zoom dialog, and
 * tracks which button supplies its template. Assigning Button unchecks the old button, checks the
 * new one and, for a MoleculeButton, makes that button's molecule the template.
 */
using System.ComponentModel;

using CALSARIX.Draw.Chemistry;
using CALSARIX.Draw.Gui;
using CALSARIX.Draw.Interfaces;
using CALSARIX.Draw.Modules.Editor.Actions;
using CALSARIX.Draw.Nodes;
using CALSARIX.Draw.Rendering;
using CALSARIX.Draw.Utils;
using SD = System.Drawing;
using IO = System.IO;


namespace CALSARIX.Draw.Modules.Editor.Tools
{
  #region	ConfigTemplateTool
  [EditorBrowsable(EditorBrowsableState.Never)]
  public class ConfigTemplateTool : TemplateTool, IGetSetFileName
  {
    private string toolTipText = string.Empty;
    private string buttonToolTipText = string.Empty;
    public ConfigTemplateTool(GenericEditorModule editor, Widget w) : base(editor, w)
    {
      // A missing or empty tooltip or buttontooltip attribute leaves the matching property at
      // string.Empty.
      string tooltipTextTemp = w.GetAttributeValue("tooltip");
      if (tooltipTextTemp != null && tooltipTextTemp.Length > 0)
      {
        this.ToolTipText = tooltipTextTemp;
      }
      tooltipTextTemp = w.GetAttributeValue("buttontooltip");
      if (tooltipTextTemp != null && tooltipTextTemp.Length > 0)
      {
        this.ButtonToolTipText = tooltipTextTemp;
      }
    }
    /// <summary>
    /// Created with each tool and released in Dispose(true), after which the field is null.
    /// </summary>
    public CALSARIX.Draw.Modules.Editor.Dialogs.TemplateZoomDialog ZoomDialog = new CALSARIX.Draw.Modules.Editor.Dialogs.TemplateZoomDialog();

    protected override void Dispose(bool disposing)
    {
      if (disposing)
      {
        if (this.ZoomDialog != null)
        {
          this.ZoomDialog.Dispose();
          this.ZoomDialog = null;
        }
      }
      base.Dispose(disposing);
    }

    public string ToolTipText
    {
      get { return toolTipText; }
      set { toolTipText = value; }
    }
    public string ButtonToolTipText
    {
      get { return this.buttonToolTipText; }
      set { this.buttonToolTipText = value; }
    }
    internal override TD.SandBar.ButtonItemBase Button
    {
      get
      {
        return base.Button;
      }
      set
      {
        // The previous button is unchecked before replacement so only the current one shows as
        // pressed; the new value must be non-null because it is checked right after assignment.
        if (this.Button != null)
        {
          this.Button.Checked = false;
        }
        base.Button = value;
        this.Button.Checked = true;
        if (Button is MoleculeButton)
        {
          this.Template = ((MoleculeButton)this.Button).Molecule;
        }
      }
    }
  }
  #endregion
}
