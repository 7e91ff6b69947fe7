using System.Drawing.Drawing2D;
using CALSARIX.Draw.Chemistry;
using CALSARIX.Draw.Renderer.Preferences;
using System.ComponentModel;
using System.Windows.Forms;

namespace CALSARIX.Draw.Modules.Editor.Dialogs
{
  /// <summary>
  /// Provides a custom renderer container for editing SequenceTemplates
  /// </summary>
  /// <remarks>
  /// <para>
  /// The SequenceTemplateRendererContainer wraps a MoleculeRenderer and forwards
  /// double clicks to the SequenceTemplateManager.
  /// </para>
  /// </remarks>
  [ToolboxItem(false)]
  [EditorBrowsable(EditorBrowsableState.Never)]
  public class SequenceTemplateRendererContainer : CALSARIX.Draw.Modules.Editor.MoleculeRendererContainer
  {
    /// <summary>
    /// Left null by the constructor and set from outside. Until it is set, double clicks do
    /// nothing.
    /// </summary>
    internal SequenceTemplateManager seqTempManager = null;

    /// <summary>
    /// Creates a renderer container with the provided molecule.
    /// </summary>
    /// <param name="molecule">
    /// The molecule to be rendered of type
    /// <see cref="Molecule"/>
    /// </param>
    /// <param name="p"> The preferences of type <see cref="DisplayPreferences"/> 
    /// to be used to render the molecule</param>
    public SequenceTemplateRendererContainer(Molecule molecule, DisplayPreferences p)
      :
      base(molecule, p, false, Chemistry.PTable.DefaultPTableHolder)
    {
    }

    /// <summary>
    /// Responds to a MouseDoubleClick event
    /// </summary>
    /// <remarks>
    /// <para>May be overridden by subclasses</para>
    /// </remarks>
    /// <param name="e">A relevant MouseEventArgs</param>
    protected override void OnMouseDoubleClick(System.Windows.Forms.MouseEventArgs e)
    {
      // Base is not called, so MouseDoubleClick event subscribers never see the click. Only the
      // manager is told.
      if (this.seqTempManager != null)
      {
        this.seqTempManager.DoubleClick_StructureBox();
      }
    }
  }
}
