using System.Collections;
using System.Diagnostics;

using CALSARIX.Draw.Chemistry.IO;
using CALSARIX.Draw.Nodes;
using CALSARIX.Draw.Utils;

namespace CALSARIX.Draw.Chemistry
{
    /// <summary>
    /// Summary description for ReagentText.
    /// </summary>
    [DebuggerDisplay("Id = {Id}")]
    [System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
    public class ReagentText : ChemObject
    {
        #region Static Fields

        public static NodeProperty OTYPE = NodeProperty.Create ("reagentText");
        public static NodeProperty TEXT  = NodeProperty.Create ("Text");

        #endregion

        #region Instance Fields

        private bool added;

        #endregion

        #region Instance Properties

        [System.Xml.Serialization.XmlIgnore]
        public string Text {
            get { return GetStringProperty (TEXT); }
            set { SetProperty (TEXT, value); }
        }

        #endregion

        #region Constructors

        public ReagentText () : base (OTYPE) {}

        public ReagentText (NodeProperty type) : base (type) {}

        #endregion

        #region Instance Methods

        public override object Clone ()
        {
            var clone = new ReagentText ();
            clone.CopyProperties (this);
            return clone;
        }

        #region transformations (affect coordinates)

        /// <summary>
        /// Translate this Node.
        /// </summary>
        /// <param name="dx">The delta X amount to move this Node.</param>
        /// <param name="dy">The delta Y amount to move this Node.</param>
        public override void Translate (double dx, double dy)
        {
            // Xyz is copied out, moved, and then assigned back, so the change takes effect through
            // the setter.
            Point3d pt = Xyz;
            pt.Translate (dx, dy);

            // The undo event is raised before the new position is stored.
            if (UNDOABLE && Undoable)
                undoManager.FireTranslationEvent (this, dx, dy, 0);

            Xyz = pt;
        }

        /// <summary>
        /// Translate this Node.
        /// </summary>
        /// <param name="dx">The delta X amount to move this Node.</param>
        /// <param name="dy">The delta Y amount to move this Node.</param>
        /// <param name="dz">The delta Z amount to move this Node.</param>
        public override void Translate (double dx, double dy, double dz)
        {
            Point3d pt = Xyz;
            pt.Translate (dx, dy, dz);

            if (UNDOABLE && Undoable)
                undoManager.FireTranslationEvent (this, dx, dy, dz);

            Xyz = pt;
        }

        /// <summary>
        /// Rotate this ChemObject about the specified axis by the theta angle amount.
        /// </summary>
        /// <param name="centerOfRotation">A <see cref="Point3d"/> value.</param>
        /// <param name="theta">A <see cref="double"/> value.</param>
        public override void Rotate (Point3d centerOfRotation, double theta)
        {
            // A zero or NaN angle returns early, with no aging and no undo event.
            if (theta == 0 || double.IsNaN (theta))
                return;

            Point3d r = Xyz;
            r.RotateAround (centerOfRotation, theta);

            // Marks the object as changed; the rotated position is stored below.
            AgeUp ();

            if (UNDOABLE && Undoable)
                undoManager.FireRotateEvent (this, centerOfRotation, theta);

            Xyz = r;
        }

        #endregion

        #region file I/O

        /* note: prepare() is called for each sibling Node of a tree, whereas
         *       write() is only called for the tree's root Node
         */
        public override void PrepareSkObjects (SkcWriter w, ArrayList al)
        {
            // don't call base.Write()...
            // floatingtext never needs a STRC object (which just encodes atom and bond data)

            if (!added) {
                // The added flag keeps this object from being queued twice when prepare runs for
                // several siblings.
                al.Add (this);
                added = true;
            }
        }

        public override void Write (SkcWriter w, ArrayList al)
        {
            // Reset before writing, so the next file write can queue this object again.
            added = false;  // get ready for next file write
            base.Write (w, al);

            // write bounding box corners, which for RTC/SKC specs is in screen units...
            var x = (short) SkcWriter.objx2skx (Xyz.x);
            var y = (short) SkcWriter.objy2sky (Xyz.y);
            w.WritePropertyList (SkcWriter.SkPropertiesType.Obj_coords,
                                 new object[] {x, y, /* x2 */ x, /* y2 */ y});

            if (Text != null)
                Debug.Assert (Text.Length > 0);

            SkcWritten = true;
        }

        #endregion

        #endregion
    }
}
