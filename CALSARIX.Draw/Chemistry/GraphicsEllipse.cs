/*
 * Defines an ellipse shape node that reuses the GraphicsShape behaviour for moving, rotating and
 * resizing, and adds only its own type tag, editable property ids, cloning and write step. When
 * rotated, the stored angle stays unchanged if width and height are nearly equal, though the base
 * rotation still moves the centre. Writing puts the ellipse object tag first, then the base shape
 * data, then the rotation only when it is not zero.
 */
using System;
using System.Collections;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;
using System.ComponentModel;
using CALSARIX.Draw.Chemistry.IO;
using CALSARIX.Draw.Nodes;
using CALSARIX.Draw.Utils;
namespace CALSARIX.Draw.Chemistry
{
	/// <summary>
	/// Summary description for GraphicsEllipse.
	/// </summary>
	/// 
    [EditorBrowsable(EditorBrowsableState.Never)]
	public class GraphicsEllipse : GraphicsShape
	{
		
		int [] supportedprops = new int [] {	
                                        13, 
                                        5,
                                        84,
                                        9,
                                        8,
                                        88, 
                                        89,
                                        231,
                                        14

                                        };
		public override int[] SupportedProperties
		{
			get { return supportedprops;} 
		}


		//RotationAngle property ( or the equivalent in chem) means Chem ellipse can be rotated,
        protected override void NormalizeRotationAngle(double theta)
        {
            // An almost circular ellipse (width and height within 0.1) keeps its angle, since
            // turning a circle changes nothing.
            if (Math.Abs(Math.Abs(Coords[0].x - Coords[1].x) - Math.Abs(Coords[0].y - Coords[1].y)) > 0.1)
                base.NormalizeRotationAngle(theta);
        }
		public static NodeProperty OTYPE = NodeProperty.Create("Graphics ellipse");
		
		#region Constructor
		public GraphicsEllipse() : base(OTYPE)
		{
		}
		public override Object Clone()
		{
			GraphicsEllipse retVal = new GraphicsEllipse();
			// CopyProperties in GraphicsShape copies the rotation angle first, then the base
			// properties.
			retVal.CopyProperties(this);
			return retVal;
		}

        #endregion
		#region Write methods
		public override void Write(SkcWriter w, ArrayList al)
		{
			w.WriteObjectProperty(SkcWriter.SkObjectsType.ellipse);
			base.Write(w, al);
			// An unrotated ellipse writes no rotation record at all; a non-zero angle is narrowed
			// to float before it is written.
			if (RotationAngle != 0)
			{
				w.WriteFloatProperty(SkcWriter.SkPropertiesType.Ellipse_Rotation, (float)RotationAngle);
			}
		}
        #endregion
    }
}
