/*
 * Declares a dispatch-only COM event interface and matching delegate for a parameterless
 * structure-changed notification.
 */
using System;
using System.Runtime.InteropServices;

[ComVisible(false)]
public delegate void StructChanged();

[Guid("2D4CD168-3894-4ba1-8E1A-07FE8092E27B")]
[InterfaceType(ComInterfaceType.InterfaceIsIDispatch)]
public interface DJNIRenderer
{
    void StructureChanged();
}
