using System;
using System.Collections;
using System.ComponentModel;
using System.Xml.Serialization;
using CALSARIX.Draw.Chemistry.IO;
using CALSARIX.Draw.Nodes;
using CALSARIX.Draw.Utils;

namespace CALSARIX.Draw.Chemistry
{
    /// <summary>
    /// No structure objects
    /// </summary>
    [EditorBrowsable(EditorBrowsableState.Never)]
    public class NoStruct : ChemObject
    {
        public static NodeProperty OTYPE = CALSARIX.Draw.Nodes.NodeProperty.Create("noStruct");
        public static NodeProperty LABEL = CALSARIX.Draw.Nodes.NodeProperty.Create("nostructure label");

        [XmlIgnore]
        public String Label
		{
			get
			{
				return GetStringProperty(LABEL);
			}
			set
			{
				SetProperty(LABEL, value);
			}
		}

		/// <summary>
		/// Keeps PrepareSkObjects from listing this object twice in one write pass. Write clears it
		/// so the next save lists the object again.
		/// </summary>
		private bool added = false;
		
        #region constructor
        public NoStruct()
			: base(OTYPE)
		{}

        public NoStruct(NodeProperty type)
			: base(type)
		{}

		#endregion

		#region override from Node
		/// <summary>
		/// Clone this ChemGraphicsObjet and its content.
		/// </summary>
		/// <returns></returns>
		public override Object Clone()
		{
			NoStruct clone = new NoStruct();
			clone.CopyProperties(this);
			return clone;
		}
		
		/// <summary>
		/// Translate this object by dx and dy.
		/// </summary>
		public override void Translate(double dx, double dy)
		{
			Point3d p = Xyz;
			p.Translate(dx, dy);
			// The undo event fires before the moved point is assigned back to Xyz.
			if(UNDOABLE && Undoable)
			{
				undoManager.FireTranslationEvent(this, dx, dy, 0);
			}
			Xyz = p;
		}

		public override void Translate(double dx, double dy, double dz)
		{
			Point3d p = Xyz;
			p.Translate(dx, dy, dz);
			if(UNDOABLE && Undoable)
			{
				undoManager.FireTranslationEvent(this, dx, dy, dz);
			}
			Xyz = p;
		}

		/// <summary>
		/// Rotate this object
		/// around given center of rotation
		/// and angle (in radians)
		/// </summary>
		/// 
		public override void Rotate(Point3d centerOfRotation,
									double theta)
		{
			// A zero or NaN angle returns before any undo event, so no empty rotation is recorded.
			if(theta == 0 || Double.IsNaN(theta)) return;

			Point3d p = Xyz;
			p.RotateAround(centerOfRotation,theta);
			Xyz = p;
			AgeUp();
			if(UNDOABLE && Undoable)
			{
				undoManager.FireRotateEvent(this, centerOfRotation, theta);
			}
		}
		#endregion
		
		#region Serilizing to .skc format
		/// <summary>
		/// PrepareSkObjects----the three step SKC writing is a little complex.
		/// In one stage of the writing we need to list all the objects that
		/// will be written out.  This is the method for this object to do that 
		/// work.  
		/// </summary>
		public override void PrepareSkObjects(SkcWriter w, ArrayList al)
		{
			if(!added)
			{
				al.Add(this);
				added = true;
			}
		}
		
		/// <summary>
		/// Write a single no structure OBJECT In the .skc file.
		/// </summary>
		public override void Write(SkcWriter w, ArrayList al)
		{
			added = false;
			w.WriteObjectProperty(SkcWriter.SkObjectsType.nostruct);
			base.Write(w, al);
            // Reaction links are written as indexes into al. A value of -1 marks a missing link,
            // and IndexOf also yields -1 for an object not in al.
            w.WritePropertyList(SkcWriter.SkPropertiesType.RxnAtch,
				new Object[] 
					{
						RxnAtchPrevious == null ? (short) -1 : (short) (al.IndexOf(RxnAtchPrevious)),
						RxnAtchNext == null ? (short) -1 : (short) (al.IndexOf(RxnAtchNext))
					}
				);

			short x = (short)SkcWriter.objx2skx(Xyz.x);
			short y = (short)SkcWriter.objy2sky(Xyz.y);

			// A no-structure object is a point, so both corners of the box are the same
			// coordinate.
			w.WritePropertyList(
				SkcWriter.SkPropertiesType.Obj_coords,
				new Object[] {x, y, x, y});
			
			// Without a label, a regno is always written: the molecule's regno when it is set and
			// nonzero, otherwise 1.
			bool write1 = false;
			if(Label != null && Label.Length>0)
			{
				w.WriteStringProperty(SkcWriter.SkPropertiesType.Nostruct_label, Label, true);
			}
			else
			{
				write1 = true;
			}
			Molecule m = (Molecule) GetParent(Molecule.OTYPE);
			// A set, nonzero molecule regno is written even when a label exists.
			if(m!=null && m.HasProperty(Molecule.REGNO) && m.Regno != 0)
			{
				w.WritePropertyList(SkcWriter.SkPropertiesType.Nostruct_regno,
									new Object[] {Convert.ToUInt32(m.Regno)});
			}
			else if(write1)
			{
				w.WritePropertyList(SkcWriter.SkPropertiesType.Nostruct_regno,
					new Object[] {(uint) 1});
			}

			SkcWritten = true;
		}
		#endregion
	}
}
