/*
 * Represents an embedded metafile image whose bytes live both in the clipboard layer, keyed by the
 * node's Id, and locally in DataBuffer with DataLength. ImportMetadata fills both stores. Write
 * pulls the current bytes from the clipboard and hands them to WriteData, which re-imports them
 * and writes a length-prefixed binary property under _objType. OleObj reuses this path by
 * overriding ImportMetadata and setting _objType.
 */
using System;
using System.Collections;
using System.Drawing.Drawing2D;
using System.Windows.Forms;
using System.ComponentModel;
using CALSARIX.Draw.Chemistry.IO;
using CALSARIX.Draw.Nodes;
using CALSARIX.Draw.Utils;
namespace CALSARIX.Draw.Chemistry
{
	/// <summary>
	/// Summary description for SketchMetafile.
	/// </summary>
	/// 
    [EditorBrowsable(EditorBrowsableState.Never)]
	public class SketchMetafile : GraphicsObject
	{	
		/// <summary>
		/// Number of meaningful bytes in _dataBuffer; a value of zero makes CopyProperties skip
		/// copying the buffer.
		/// </summary>
		protected int _dataLength = 0;
		protected System.Array _dataBuffer;
		
		public int DataLength
		{
			get{ return _dataLength; }
			set{ _dataLength = value;} 
		}
		public System.Array DataBuffer
		{
			get{ return _dataBuffer; }
			set{ _dataBuffer = value; }
		}
		
		/// <summary>
		/// Object type tag written by WriteData; it is meta here and replaced by derived
		/// constructors.
		/// </summary>
		protected SkcWriter.SkObjectsType _objType = SkcWriter.SkObjectsType.meta;	

        //RotationAngle property ( or the equivalent in chem) means SketchMetaFile can be rotated,

        public override void Rotate(Point3d centerOfRotation, double theta)
        {
            // The base rotation runs first, and then the corners are shifted by the offset of the
            // rotated centre, in the same way as GraphicsShape.Rotate.
            base.Rotate(centerOfRotation, theta);
            Point3d[] rotatedCoords = this.Coords.Clone() as Point3d[];

            //instead of rotating two points, rotate the center of the rect/ellipsea and then update
            //the coords with the angle
            Point3d anc = Point3d.Mid(rotatedCoords[0], rotatedCoords[1]);
            Point3d q = new Point3d(anc);
            q.RotateAround(centerOfRotation, theta);
            q.Subtract(anc); //now we have the required offset from current pos
            foreach (Point3d p in rotatedCoords)
            {
                p.Add(q);
            }
            Coords = rotatedCoords;
        }

        #region Constructors
		
        public static NodeProperty OTYPE = NodeProperty.Create("SketchMetafile");

		
		public SketchMetafile() : base(OTYPE)
		{
		
		}
		// protected constructor called by inherited classes
		protected SketchMetafile(NodeProperty otype) : base(otype)
		{
		
		}
		
		/// <summary>
		/// length is narrowed to int and that many bytes are copied into a new array, while the
		/// full buffer is passed to the clipboard.
		/// </summary>
		public virtual void ImportMetadata(Byte[] buffer, long length)
		{
            DataLength = (int)length;
            DataBuffer = System.Array.CreateInstance(typeof(Byte), (int)length);
			System.Array.Copy(buffer, DataBuffer, (int)length);
            ClipboardAccess.Clipboard.LoadMetafile(Id, buffer); 
		}
		
		public override void Write(SkcWriter w, ArrayList al)
		{
			
			Byte[] buffer = ClipboardAccess.Clipboard.GetMetafileBuffer(Id);
            WriteData(w, al, buffer);
		}

        protected void WriteData(SkcWriter w, ArrayList al, Byte[] buffer)
        {
            // Importing first makes DataLength and DataBuffer match the buffer about to be
            // written.
            ImportMetadata(buffer, buffer.Length);
            w.WriteObjectProperty(_objType);
            base.Write(w, al);
            int len = DataLength;
            SkcWriter.SkPropertiesType type = SkcWriter.SkPropertiesType.MetaData;
            // The record is the length followed by the data, low byte first: 2 length bytes when
            // the length is below 32765, otherwise 4 under BigMetaData. Example: 300 bytes give
            // the prefix 0x2C 0x01 followed by the 300 data bytes, 302 in all.
            if (len >= 32765)  // got to use Int32 size
            { // merge in Int32 size for defensive purposes
                type = SkcWriter.SkPropertiesType.BigMetaData;
                buffer = new byte[len + 4];  //for size
                buffer[0] = (byte)(len & 0xff);
                buffer[1] = (byte)((len >> 8) & 0xff);
                buffer[2] = (byte)((len >> 16) & 0xff);
                buffer[3] = (byte)((len >> 24) & 0xff);
                System.Array.Copy(DataBuffer, 0, buffer, 4, len);
            }
            else
            {
                buffer = new byte[len + 2];  //for size
                buffer[0] = (byte)(len & 0xff);
                buffer[1] = (byte)((len >> 8) & 0xff);
                System.Array.Copy(DataBuffer, 0, buffer, 2, len);
            }
            w.WritePropertyBinary(type, buffer);
            // Marks the node as written once the binary property has been emitted.
            SkcWritten = true;
        }

        /// <summary>
        /// Duplicates through the clipboard's OLE clone call and returns null if that fails.
        /// </summary>
        public override System.Object Clone()
        {
            SketchMetafile retVal = new SketchMetafile();
            retVal.CopyProperties(this);
            if (ClipboardAccess.Clipboard.CloneOLEObject(this.Id, retVal.Id))
                return retVal;
            else
                return null;
        }

		/// <summary>
		/// Copies the source's length and, when it is non-zero, a fresh array of that size filled
		/// with the source's bytes, so the two nodes do not share one buffer.
		/// </summary>
		public override void CopyProperties(Node copyFrom)
		{
			base.CopyProperties(copyFrom);
			DataLength = (copyFrom as SketchMetafile).DataLength;
			if (DataLength == 0)
				return;
            DataBuffer = System.Array.CreateInstance(typeof(Byte), (copyFrom as SketchMetafile).DataLength);			
			System.Array.Copy((copyFrom as SketchMetafile).DataBuffer, 0, DataBuffer, 0, DataLength);
			
		}		
         #endregion    
    }
}
