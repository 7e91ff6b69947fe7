/*
 * Declares the host that modules are wired into, extending IApp. It reports whether it runs
 * standalone and exposes the renditor, a data source module, shared data and a file name. It adds
 * modules and looks them up by type, and gives the install directory and the host status bar.
 */
using System;
using System.ComponentModel;

namespace CALSARIX.Draw.Interfaces
{
    [EditorBrowsable (EditorBrowsableState.Never)]
    public interface IIntegrator :IApp
	{
        Boolean IsStandalone
		{
            get;
		}

        IRenditor Renditor
        {
            get;
        }

        IModule DataSourceModule
        {
            get; 
            
            set;
        }

        Object Data
        {
            get; 
            
            set;
        }

        void AddModule(IModule module);

        IModule GetModule(Type t);

        String FileName
        {
            get;

            set;
        }

        /// <summary>
        /// This property is write-only, so callers can set the cursor mode but can't read it back.
        /// </summary>
        Boolean UseDefaultCursors 
        {
            set;
        }

        string DrawInstallDirectory 
        {
            get;
        }

        /// <summary>The host window's status bar (the editor adds its zoom controls to it).</summary>
        System.Windows.Forms.StatusStrip StatusBar { get; }
    }
}
