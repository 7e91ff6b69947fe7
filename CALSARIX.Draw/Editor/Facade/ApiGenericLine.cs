using System.ComponentModel;

namespace CALSARIX.Draw.Editor.Facade
{
    /// <summary>
    /// Base class for a Line
    /// </summary>
    [EditorBrowsable(EditorBrowsableState.Always)]
    public class ApiGenericLine : ApiGraphicsObject
    {
        /// <summary>
        /// Constructor of the generic line
        /// </summary>
        /// <param name="chemgraphicobject">C# object</param>
        public ApiGenericLine(object chemgraphicobject) 
            : base(chemgraphicobject)
        {
        }

        /// <summary>
        /// Gets/sets the ArrowDirection of the line
        /// </summary>
        public CALSARIX.Draw.ArrowDirType ArrowDirection
        {
            get
            {
                return _chemgraphicobject.ArrowDir;
            }
            set
            {
                _chemgraphicobject.ArrowDir = value;
            }
        }

        /// <summary>
        /// Gets/Sets the ArrowStyle 
        /// </summary>
        public CALSARIX.Draw.ArrowStyleType ArrowStyle
        {
            get
            {
                return _chemgraphicobject.ArrowStyle;
            }
            set
            {
                _chemgraphicobject.ArrowStyle = value;
            }
        }

        /// <summary>
        /// Gets/Sets the ArrowHead Width
        /// </summary>
        public double ArrowHeadWidth
        {
            get
            {
                // ArrowSize is read as a whole each time; the setters below follow the same
                // pattern.
                return _chemgraphicobject.ArrowSize.WidthValue;
            }
            set
            {
                // ArrowSizeStruct is copied out, changed and written back; changing the copy alone
                // would not reach the object.
                CALSARIX.Draw.ChemGraphicsObject.ArrowSizeStruct ss = _chemgraphicobject.ArrowSize;
                // Only the width is changed; the length stays as the copy held it.
                ss.WidthValue = value;
                _chemgraphicobject.ArrowSize = ss;
            }
        }

        /// <summary>
        /// Gets/Sets the Arrow Head Length
        /// </summary>
        public double ArrowHeadLength
        {
            set
            {
                // The same copy, change and write-back is used for the length, keeping the width
                // unchanged.
                CALSARIX.Draw.ChemGraphicsObject.ArrowSizeStruct ss = _chemgraphicobject.ArrowSize;
                ss.LengthValue = value;
                _chemgraphicobject.ArrowSize = ss;
            }
            get
            {
                return _chemgraphicobject.ArrowSize.LengthValue;
            }
        }
    }
}
