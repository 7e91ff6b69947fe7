/*
 * Declares a disposable module that is set up with its integrator, parent module and configuration
 * node, and exposes the first two back. It can veto closing, saves its configuration and carries a
 * data object.
 */
using System;
using System.Windows.Forms;
using System.ComponentModel;

using CALSARIX.Draw.Nodes;

namespace CALSARIX.Draw.Interfaces
{
    [EditorBrowsable (EditorBrowsableState.Never)]
    public interface IModule : IDisposable
    {
        void InitModule(IIntegrator integrator, IModule parent, Node moduleRoot);

        void InitModule2();

        IIntegrator Integrator
        {
            get;
        }

        IModule ParentModule
        {
            get;
        }

        bool OKToDoClosing();

        bool SaveConfiguration();

        Object Data
        {
            get;

            set;
        }
    }
}
