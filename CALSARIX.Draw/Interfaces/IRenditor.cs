/*
 * Declares a named renditor that holds a molecule and display preferences. It has calls to restore
 * preferences, open the editor, finish drawing or cancel, plus a flag for using a local XML
 * configuration.
 */
using CALSARIX.Draw.Chemistry;
using CALSARIX.Draw.Renderer.Preferences;
using System.ComponentModel;

namespace CALSARIX.Draw.Interfaces
{
    [EditorBrowsable(EditorBrowsableState.Never)]
    public interface IRenditor
    {
        string RenditorName
        {
            get;
            set;
        }

        Molecule RenditorMolecule
        {
            get;
            set;
        }

        DisplayPreferences Preferences
        {
            get;
            set;
        }

        void RestorePreferences();

        void FireEditor();

        void DrawDone();

        void CancelEditor();

        bool UseLocalXMLConfig { get; set; }
    }
}
