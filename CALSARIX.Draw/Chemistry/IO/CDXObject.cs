/*
 * Base for parsed CDX objects: fixed object and parent ids set at construction, plus a z-order, a
 * bounding box and a colour index that are filled in later and shifted by Offset.
 */
using System.Drawing;

namespace CALSARIX.Draw.Chemistry.IO
{
    internal class CDXObject
    {
        private uint id;
        private uint parentId;

        /// <summary>
        /// -1 means no colour index; CDXBond.CreateBond uses the value only when it indexes
        /// parser.Colors.
        /// </summary>
        private int foreColor = -1;

        public CDXObject(uint id, uint parentId)
        {
            this.id = id;
            this.parentId = parentId;
        }

        public uint ID
        {
            get
            {
                return id;
            }
        }

        public uint ParentID
        {
            get
            {
                return parentId;
            }
        }

        public int ChildID { get; set; }

        public int ZOrder { get; set; }

        public Rectangle BoundingRect { get; set; }

        public int ForeColor
        {
            get{ return foreColor; }
            set { foreColor = value; }
        }

        /// <summary>
        /// Moves the box's location by the parent position and keeps its size; the overrides call
        /// this before shifting their own points.
        /// </summary>
        internal virtual void Offset(Point parentPosition)
        {
            BoundingRect = new Rectangle(parentPosition.X + BoundingRect.Location.X, parentPosition.Y + BoundingRect.Location.Y, BoundingRect.Width, BoundingRect.Height);
        }
    }
}
