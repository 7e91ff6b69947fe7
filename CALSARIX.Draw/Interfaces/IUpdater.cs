/*
 * Declares a widget registry that adds or removes widgets, looks one up by command string and
 * tests whether a command is updateable.
 */
using System.ComponentModel;

namespace CALSARIX.Draw.Interfaces
{
    [EditorBrowsable (EditorBrowsableState.Never)]
    public interface IUpdater
	{
        bool IsUpdateableCmd(string cmd);

        void AddUpdateableWidget(Modules.Widget wid);

        void RemoveUpdateableWidget(Modules.Widget wid);

        Modules.Widget GetUpdateableWidget(string cmd);
	}
}
