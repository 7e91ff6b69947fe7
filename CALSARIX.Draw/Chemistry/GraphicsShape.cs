/*
 * Serves as the base for two-corner shapes whose tilt is kept in RotationAngle rather than in the
 * corner points. Rotate moves the shape's centre around the pivot and accumulates the angle, and
 * Translate shifts the crop and the corners. Resize chooses between the inherited scaling and
 * ResizeAfterRotation for tilted shapes. Each geometry change assigns Coords with the undo
 * manager's Running flag off, then reports one event when UNDOABLE and Undoable are set.
 */
using System;
using System.Collections;
using System.Drawing.Drawing2D;
using System.Windows.Forms;
using System.ComponentModel;
using CALSARIX.Draw.Chemistry.IO;
using CALSARIX.Draw.Nodes;
using CALSARIX.Draw.Utils;
using System.Xml.Serialization;
namespace CALSARIX.Draw.Chemistry
{
	/// <summary>
	/// Summary description for GraphicsShape.
	/// </summary>
	/// 
    [EditorBrowsable(EditorBrowsableState.Never)]
	public abstract class GraphicsShape : GraphicsObject
	{
		#region RotationAngle property


		/// <summary>
		/// Defaults to true; when false, ResizeAfterRotation only scales and skips both recentring
		/// and origin selection.
		/// </summary>
		bool singleSelected = true;

		/// <summary>
		/// Handle modes compared against the integer ResizeDirection; in Resize, any value above 0
		/// (mode_OFF_OBJ) counts as an active handle drag.
		/// </summary>
		public enum ResizeMode
		{
			mode_OFF_OBJ,   // 0
			mode_ON_OBJ,    // 1
			mode_BEGIN ,    // 2  end 1 atom
			mode_MIDDLE,    // 3  middle atom
			mode_START ,    // 4  line start atom
			mode_END ,      // 5  line end atom
			mode_CREATION,  // 6 creation
			mode_NE,        // 7
			mode_SW,        // 8
			mode_SE,        // 9 
			mode_NW,        // 10
			mode_North,     // 11
			mode_South,     // 12
			mode_East,      // 13
			mode_West,      // 14
			mode_ROTATE,    // 15
			mode_CURV_NW,	// 16
			mode_CURV_NE,	// 17
			mode_CURV_SW,	// 18
			mode_CURV_SE,	// 19
			mode_BrEnd1,	// 20
			mode_BrEnd2,	// 21
			mode_BrEnd3,	// 22
			mode_BrEnd4		// 23
		};

		#endregion


		#region Constructor
		protected GraphicsShape(NodeProperty n)
			: base(n)
		{
		}
		#endregion
		#region Write methods
		public override void Write(SkcWriter w, ArrayList al)
		{
			base.Write(w, al);
			w.WriteByteProperty(SkcWriter.SkPropertiesType.Fill_style, Convert.ToByte(FillStyle));
		}
		#endregion

		/// <summary>
		/// Takes RotationAngle from newObj before the base copy; if newObj is not a GraphicsShape,
		/// nothing is copied at all, base properties included.
		/// </summary>
		public override void CopyProperties( Node newObj )
		{
			GraphicsShape g = newObj as GraphicsShape ;
			if( g == null )
				return ;
			RotationAngle = g.RotationAngle ;
			base.CopyProperties( newObj ) ;
		}
		/// <summary>
		/// Shifts the crop first, then moves each corner in place and reassigns Coords with undo
		/// recording paused, and then reports the move once through FireTranslationEvent.
		/// </summary>
		public override void Translate(double xtrans, double ytrans, double ztrans)
		{
			TranslateCrop(xtrans, ytrans);
            Point3d[] translatedCoords = this.Coords;
            int count = translatedCoords.Length;
            for (int i = 0; i < count; ++i)
            {
                translatedCoords[i].Translate(xtrans, ytrans, ztrans);
            }
			bool oldUndoable = false;
			if (undoManager != null)
			{
				oldUndoable = undoManager.Running;
				undoManager.Running = false;
			}

            this.Coords = translatedCoords;
			if (oldUndoable)
			{
				undoManager.Running = true;
			}
			if (UNDOABLE && Undoable)
			{
				undoManager.FireTranslationEvent(this, xtrans, ytrans, ztrans);
			}
        }

        public override void Translate(double xtrans, double ytrans)
        {
            Translate(xtrans, ytrans, 0);   
        }


        public override void Rotate(Point3d centerOfRotation, double theta)
        {
            // A zero or NaN angle changes neither the corners nor RotationAngle and fires no
            // event.
            if (theta == 0 || double.IsNaN(theta))
				return;
            Point3d[] rotatedCoords = this.Coords;

			// The angle is recorded before the corners move; the corners themselves are only
			// shifted, never turned.
			NormalizeRotationAngle(theta);
				
			//instead of rotating two points, rotate the center of the rect/ellipse and then update
			//the coords with the angle
			Point3d anc = Point3d.Mid(rotatedCoords[0], rotatedCoords[1]);
			// Only the centre is rotated, and both corners receive its offset. Example: for
			// corners (0,0) and (2,2) and a half turn about (0,0), the centre (1,1) goes to
			// (-1,-1), the offset is (-2,-2), and the corners become (-2,-2) and (0,0).
			Point3d q = new Point3d(anc);
			q.RotateAround(centerOfRotation, theta);
			q.Subtract(anc); //now we have the required offset from current pos
			foreach (Point3d p in rotatedCoords)
			{
				p.Add(q);
			}
			Coords = rotatedCoords;
			AgeUp();
			if (UNDOABLE && Undoable)
			{
                undoManager.FireRotateEvent(this, new Point3d(centerOfRotation), theta);
			}
        }

		/// <summary>
		/// Subtracts theta from RotationAngle and brings it back into range: a negative result
		/// gains 2π until it reaches 0 or more, while a result above 2π loses 2π once. Example:
		/// angle 0.5 and theta 1.0 give -0.5, which becomes about 5.78.
		/// </summary>
		protected virtual void NormalizeRotationAngle(double theta)
		{
			RotationAngle -= Convert.ToSingle(theta);
			if (RotationAngle > (float)(2 * Math.PI))
				RotationAngle -= Convert.ToSingle(2 * Math.PI);
			else
				while (RotationAngle < 0)
					RotationAngle += Convert.ToSingle(2 * Math.PI);
                                
		}

		#region IResizable Members
        public override void Resize(double originx, double originy, double ratiox, double ratioy)
        {
            // A tilted shape (angle magnitude above 0.0001) dragged by a handle takes the
            // rotation-aware path; anything else uses the inherited resize.
            if (ResizeDirection > 0 && Math.Abs(RotationAngle) > 0.0001f)
                ResizeAfterRotation(originx, originy, ratiox, ratioy);
            else
                base.Resize(originx, originy, ratiox, ratioy);
        }

        /// <summary>
        /// Scales copies of both corners about the origin as if the shape were unrotated. For a
        /// single selection, it then shifts them so the new centre sits where turning it by
        /// -RotationAngle around the old centre would place it.
        /// </summary>
        public void ResizeAfterRotation(double originx, double originy, double ratiox, double ratioy)
        {
            Point3d anchor = new Point3d((Coords[0].x + Coords[1].x) / 2, (Coords[0].y + Coords[1].y) / 2);
            Point3d[] resizedCoords = new Point3d[] { new Point3d(Coords[0]), new Point3d(Coords[1]) };
            for (int i = 0; i < resizedCoords.Length; i++)
            {
                resizedCoords[i].x = (resizedCoords[i].x - originx) * ratiox + originx;
                resizedCoords[i].y = (resizedCoords[i].y - originy) * ratioy + originy;
            }
            if (singleSelected)
            {
                // anc2 keeps the unturned new centre, so tx and ty are the displacement the turn
                // introduces.
                Point3d anc1 = new Point3d((resizedCoords[0].x + resizedCoords[1].x) / 2, (resizedCoords[0].y + resizedCoords[1].y) / 2);
                Point3d anc2 = new Point3d(anc1);
                anc1.RotateAround(anchor, -RotationAngle);

                double tx = (anc1.x - anc2.x);
                double ty = (anc1.y - anc2.y);

                resizedCoords[0].Translate(tx, ty);
                resizedCoords[1].Translate(tx, ty);
            }
            bool oldUndoable = false;
            if (undoManager != null)
            {
                oldUndoable = undoManager.Running;
                undoManager.Running = false;
            }
            Coords = resizedCoords;
            // The reported origin is replaced by corners of the new box, chosen by
            // ResizeDirection, and other modes keep the caller's origin. North, East and NE share
            // one corner pair, and South, West and SW share another.
            if (singleSelected)
            {
                switch (ResizeDirection)
                {
                    case (int)ResizeMode.mode_North:
                        originx = resizedCoords[0].x;
                        originy = resizedCoords[1].y;
                        break;
                    case (int)ResizeMode.mode_East:
                        originx = resizedCoords[0].x;
                        originy = resizedCoords[1].y;
                        break;
                    case (int)ResizeMode.mode_South:
                        originx = resizedCoords[1].x;
                        originy = resizedCoords[0].y;
                        break;
                    case (int)ResizeMode.mode_West:
                        originx = resizedCoords[1].x;
                        originy = resizedCoords[0].y;
                        break;
                    case (int)ResizeMode.mode_SE:
                        originx = resizedCoords[0].x;
                        originy = resizedCoords[0].y;
                        break;
                    case (int)ResizeMode.mode_NE:
                        originx = resizedCoords[0].x;
                        originy = resizedCoords[1].y;
                        break;
                    case (int)ResizeMode.mode_NW:
                        originx = resizedCoords[1].x;
                        originy = resizedCoords[1].y;
                        break;
                    case (int)ResizeMode.mode_SW:
                        originx = resizedCoords[1].x;
                        originy = resizedCoords[0].y;
                        break;
                }
            }
            if (oldUndoable)
            {
                undoManager.Running = true;
            }
            if (UNDOABLE && Undoable)
            {
                undoManager.FireResizeEvent(this, originx, originy, ratiox, ratioy);
            }
        }

       
		#endregion

		/// <summary>
		/// Read by ResizeAfterRotation to decide whether to recentre the shape after scaling.
		/// </summary>
		public bool IsSingleSelected
		{
			get
			{
				return singleSelected;
			}
			set
			{
				singleSelected = value;
			}
		}
	}
}
