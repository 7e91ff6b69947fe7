using System.ComponentModel;
using System.Drawing;

namespace CALSARIX.Draw.Editor.Facade
{
    /// <summary>
    ///  Class for a Generic Line that allows Cropping
    /// </summary>
    [EditorBrowsable(EditorBrowsableState.Always)]
    public class ApiCroppedGenericLine : ApiGenericLine
    {
        /// <summary>
        /// Constructor of the Genericline
        /// </summary>
        /// <param name="chemgraphicobject">C# object</param>
        public ApiCroppedGenericLine(object chemgraphicobject) : base(chemgraphicobject)
        {
        }

        /// <summary>
        /// Gets/Sets the CropCoords of the line
        /// </summary>
        public System.Drawing.PointF[] CropCoords
        {
            get
            {
                // Splines reuse this through inheritance, with the same short truncation and
                // two-point rule.
                return _CropCoords;
            }
            set
            {
                _CropCoords = value;
            }
        }
    }
}
