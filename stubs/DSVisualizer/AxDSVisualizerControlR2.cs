// Stand-in for the Discovery Studio Visualizer ActiveX control wrapper
// AxdsvisualizercontrolLib.AxDSVisualizerControlR2 (the viewer and its wrapper are not available).
// It behaves as an ActiveX control whose class is not registered: ending its initialisation
// throws the COMException REGDB_E_CLASSNOTREG, as AxHost does, so the callers take their own
// "Discovery Studio is not available" path. It shows nothing.
using System.ComponentModel;
using System.Runtime.InteropServices;
using System.Windows.Forms;

namespace AxdsvisualizercontrolLib
{
    public class AxDSVisualizerControlR2 : Control, ISupportInitialize
    {
        static COMException NotRegistered() => new COMException(
            "Class not registered (Exception from HRESULT: 0x80040154 (REGDB_E_CLASSNOTREG))", unchecked((int)0x80040154));

        public AxHost.State OcxState { get; set; }
        public bool Convert2Dto3D { get; set; }
        public void ImportFromFile(string fileName) => throw NotRegistered();

        void ISupportInitialize.BeginInit() { }
        void ISupportInitialize.EndInit() => throw NotRegistered();
    }
}
