/*
 * Declares a readable and writable file name property, which EditorBrowsable Never hides from
 * IntelliSense in referencing projects.
 */
using System;
using System.ComponentModel;

namespace CALSARIX.Draw.Interfaces
{
    [EditorBrowsable (EditorBrowsableState.Never)]
    public interface IGetSetFileName
    {
        String FileName
        {
            get;

            set;
        }
    }
}
