/*
 * Represents an embedded OLE object held by the clipboard layer under the node's Id, with a local
 * byte copy inherited from SketchMetafile. Importing stores the bytes and loads the object, and
 * Write fetches the current buffer and serializes it under the ole type. Clone asks the clipboard
 * to duplicate the object, and Destroy closes it before the node is torn down.
 */
using System;
using System.Collections;
using System.ComponentModel;
using CALSARIX.Draw.Chemistry;
using CALSARIX.Draw.Chemistry.IO;
using CALSARIX.Draw.ClipboardAccess;
using CALSARIX.Draw.Nodes;
using CALSARIX.Draw.Utils;

namespace CALSARIX.Draw.Chemistry
{
	/// <summary>
	/// Summary description for OleObj.
	/// </summary>
    [EditorBrowsable(EditorBrowsableState.Never)]
    public class OleObj : SketchMetafile
	{
		public static NodeProperty OTYPE = NodeProperty.Create("OLE Object");
		
		public OleObj() : base(OTYPE)
		{
			_objType = SkcWriter.SkObjectsType.ole;
		}

		
		/// <summary>
		/// Returns null instead of the copy when the clipboard cannot duplicate the OLE object
		/// under the new Id.
		/// </summary>
		public override Object Clone()
		{
			OleObj retVal = new OleObj();
			retVal.CopyProperties(this);
            if (Clipboard.CloneOLEObject(Id, retVal.Id))
                return retVal;
            else
                return null;
		}
		public override void ImportMetadata(Byte[] buffer, long length)
		{
            // The length is narrowed to int; the buffer must hold at least that many bytes or
            // the copy throws.
            DataLength = (int)length;
            DataBuffer = Array.CreateInstance(typeof(Byte), (int)length);			
			Array.Copy(buffer, DataBuffer, (int)length);
            // The whole buffer goes to the clipboard, not just the first length bytes kept
            // locally.
            Clipboard.LoadOLEObject(Id, buffer);
		}
		
		public override void Write(SkcWriter w, ArrayList al)
		{
			// WriteData re-imports this buffer, so the OLE object is reloaded each time it is
			// written.
			Byte[] buffer = Clipboard.GetOLEObjectBuffer(Id);
            WriteData(w, al, buffer);
		}
		public override void Translate(double xtrans, double ytrans, double ztrans)
		{
            Point3d[] xlatedCoords = (Point3d[])this.Coords.Clone();
            foreach (Point3d p in xlatedCoords)
            {
                p.Translate(xtrans, ytrans, ztrans);
            }
            // Undoable is cleared while Coords is assigned and then restored, so the event check
            // below sees the original setting.
            bool oldUndoable = Undoable;
            Undoable = false;
            this.Coords = xlatedCoords;
            Undoable = oldUndoable;
            
            
            if (UNDOABLE && Undoable)
			{
				undoManager.FireTranslationEvent(this, xtrans, ytrans, ztrans);
			}
		}


        public override void Destroy()
        {
            // The clipboard object is closed before base.Destroy runs.
            Clipboard.CloseOLEObject(this.Id);
            base.Destroy();
        }

        public override void Translate(double xtrans, double ytrans)
        {
            Translate(xtrans, ytrans, 0);   
        }


        public override void Resize(double originx, double originy, double ratiox, double ratioy)
        {
            base.Resize(originx, originy, ratiox, ratioy);
        }
	}
}
