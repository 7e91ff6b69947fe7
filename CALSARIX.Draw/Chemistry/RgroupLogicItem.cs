using System;
using System.Diagnostics;
using System.Xml.Serialization;

using Inv = System.Diagnostics.Debug;
using CALSARIX.Draw.Nodes;
using CALSARIX.Draw.Utils;

namespace CALSARIX.Draw.Chemistry {
	/// <include file='apiDoc.xml' path='doc/docForClass[@name="RgroupLogicItem"]/*'/>
	[System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
	public class RgroupLogicItem: ChemObject    {

		/// <include file='apiDoc.xml' path='doc/docForMember[@name="RgroupLogicItem.OTYPE"]/*'/>
		public static NodeProperty OTYPE = NodeProperty.Create("rgroup logic item");

		/// <include file='apiDoc.xml' path='doc/docForMember[@name="RgroupLogicItem.RGROUPNUMBER"]/*'/>
		public static NodeProperty RGROUPNUMBER = NodeProperty.Create("rgroup number");
		/// <include file='apiDoc.xml' path='doc/docForMember[@name="RgroupLogicItem.IFTHENRGROUPNUMBER"]/*'/>
		public static NodeProperty IFTHENRGROUPNUMBER = NodeProperty.Create("if then Rgroup number");
		/// <include file='apiDoc.xml' path='doc/docForMember[@name="RgroupLogicItem.RESTH"]/*'/>
		public static NodeProperty RESTH = NodeProperty.Create("rest H");
		/// <include file='apiDoc.xml' path='doc/docForMember[@name="RgroupLogicItem.OCCURENCE"]/*'/>
		public static NodeProperty OCCURENCE = NodeProperty.Create("occurence");
		/// <include file='apiDoc.xml' path='doc/docForMember[@name="RgroupLogicItem.FREQUENCY"]/*'/>
		public static NodeProperty FREQUENCY = NodeProperty.Create("frequency");


		/// <include file='apiDoc.xml' path='doc/docForMember[@name="RgroupLogicItem.RgroupNumber"]/*'/>
#if ApiSep
		[XmlIgnore]
#endif
		public int RgroupNumber{
			set{SetIntegerProperty(RGROUPNUMBER, value);}
			get{return GetIntegerProperty(RGROUPNUMBER);}
		}

		/// <include file='apiDoc.xml' path='doc/docForMember[@name="RgroupLogicItem.IfThenRgroupNumber"]/*'/>
#if ApiSep
		[XmlIgnore]
#endif
		public int IfThenRgroupNumber{
			set{SetIntegerProperty(IFTHENRGROUPNUMBER, value);}
			get{return GetIntegerProperty(IFTHENRGROUPNUMBER);}
		}

		/// <include file='apiDoc.xml' path='doc/docForMember[@name="RgroupLogicItem.RestH"]/*'/>
#if ApiSep
		[XmlIgnore]
#endif
		public int RestH{
			set{SetIntegerProperty(RESTH, value);}
			get{return GetIntegerProperty(RESTH);}
		}
		/// <include file='apiDoc.xml' path='doc/docForMember[@name="RgroupLogicItem.Occurence"]/*'/>
#if ApiSep
		[XmlIgnore]
#endif
		public  string Occurence{
			set{SetProperty(OCCURENCE, value);}
			get{return GetStringProperty(OCCURENCE);}
		}

		/// <include file='apiDoc.xml' path='doc/docForMember[@name="RgroupLogicItem.Frequency"]/*'/>
#if ApiSep
		[XmlIgnore]
#endif
		public string Frequency{
			set{SetProperty(FREQUENCY, value);}
			get{return GetStringProperty(FREQUENCY);}
		}

		/// <include file='apiDoc.xml' path='doc/docForMember[@name="RgroupLogicItem.IsIncluded"]/*'/>
#if ApiSep
		[XmlIgnore]
#endif
		public bool IsIncluded{
			get{
				return (Occurence == null || Occurence.Length <= 0 ||
					   Occurence.Equals(">0")) && RestH == 1;
			}
		}
		/// <include file='apiDoc.xml' path='doc/docForMember[@name="RgroupLogicItem.IsExcluded"]/*'/>
#if ApiSep
		[XmlIgnore]
#endif
		public bool IsExcluded{
			get{
				return Occurence != null && Occurence.Equals("0") 
					&& RestH == 0;
			}
		}

		/// <include file='apiDoc.xml' path='doc/docForMember[@name="RgroupLogicItem.Clone"]/*'/>
		public override object Clone() {
			RgroupLogicItem r = new RgroupLogicItem();
			r.CopyProperties(this);
			return r;
		}

		/// <include file='apiDoc.xml' path='doc/docForMember[@name="RgroupLogicItem.RgroupLogicItem(NodeProperty)"]/*'/>
		public RgroupLogicItem(NodeProperty type): base(type) {
		}
		 
		/// <include file='apiDoc.xml' path='doc/docForMember[@name="RgroupLogicItem.RgroupLogicItem()"]/*'/>
		public RgroupLogicItem(): base(RgroupLogicItem.OTYPE) {
		}

		/// <include file='apiDoc.xml' path='doc/docForMember[@name="RgroupLogicItem.Rotate(Point3d,double)"]/*'/>
		public override void Rotate(Point3d centerOfRotation, double theta) {
			if (theta == 0 || double.IsNaN(theta)){
				return;
			}

			Object o = GetProperty(ChemGraphicsObject.XYZ);
			if (o !=null){
				Point3d p = (Point3d)o;
				p.RotateAround(centerOfRotation, theta);
				SetProperty(ChemGraphicsObject.XYZ, p);
				if (UNDOABLE && IsUndoable){
					undoManager.FireRotateEvent(this,
												new Point3d(centerOfRotation),
												theta);
				}
			}
		}

		/// <include file='apiDoc.xml' path='doc/docForMember[@name="RgroupLogicItem.Translate(double,double)"]/*'/>
		public override void Translate(double xtrans, double ytrans) {
			Translate(xtrans, ytrans, 0.0);
		}

		/// <include file='apiDoc.xml' path='doc/docForMember[@name="RgroupLogicItem.Translate(double,double,double)"]/*'/>
		public override void Translate(double xtrans, double ytrans, double ztrans) {
			Object o = GetProperty(ChemGraphicsObject.XYZ);
			if (o != null) {
				Point3d p = (Point3d)o;
				p.Translate(xtrans, ytrans, ztrans);
				SetProperty(ChemGraphicsObject.XYZ, p);
				if (UNDOABLE && IsUndoable){
					undoManager.FireTranslationEvent(this,
													 xtrans, ytrans, ztrans);
				}
			}
		}
	} /* End RgroupLogicItem */	
}
