using System;
using System.ComponentModel;
using System.Runtime.InteropServices;

namespace CALSARIX.Draw.Renditor
{
    /// <summary>
    /// Parameterless handler raised when the structure changes.
    /// </summary>
    public delegate void StructureChangedEventHandler();

    /// <summary>
    /// Interface for events
    /// </summary>
    /// <remarks>dotnet renditors can have their own events as well.
    /// ActiveX construct the events interface
    /// from non-interface events in the
    /// renderer assembly automatically. To ensure scripting languages can hook
    /// into the events they must implement an interface and that
    /// interface must be the source interface. We specify autodispatch so 
    /// it works in scripting languages and not just in VC++.
    /// </remarks>
    [ComVisible(true),
    InterfaceType(ComInterfaceType.InterfaceIsIDispatch),
    Guid("01FC2E29-93A4-4C06-B1BA-238681A13B43"),
    Description("Contains the ComStructureChanged method to support hosting a Renditor in an HTML page.")]
    public interface IRenditorEvents
    {
        /// <summary>
        /// Named ComStructureChanged so it doesn't accidently collide with the CLR-based
        /// StructureChanged event, which would be a problem when implementing this interface.
        /// </summary>
        [DispId(9)]
        void ComStructureChanged();
    }
}
