/*
 * Serializes an Sgroup into an SKC sketch stream through an SkcWriter, taking one of four paths:
 * data sgroups, multiple groups, abbreviations (code 2), and every other bracketed group type.
 * Each path turns its crossing atoms, bonds, fragments or sgroups into indices by looking them up
 * in al2, the ordered list of objects being written, so those objects must already be in al2 for
 * the indices to be valid. The private GroupType property maps the Type and Subtype strings to the
 * numeric sgroup code, which both selects the path and is written as SGroupType. Paths that emit
 * output set SkcWritten.
 */
using System;
using System.Drawing;
using System.Collections;
using System.ComponentModel;

using CALSARIX.Draw.Utils;
using CALSARIX.Draw.Nodes;
using CALSARIX.Draw.Chemistry.IO;


namespace CALSARIX.Draw.Chemistry
{
	/// <summary>
	/// 	根据现有skc工具架构特点，sgroup不能简单实现为原子，而是作为独立对象，其大小，位置均可自由调整。 		
	/// </summary>
	public partial class Sgroup:ChemObject
	{	
		#region ------------------------ chemObject override -------------------------
		/// <summary>
		/// The data, multiple and abbreviation paths return early, and the general path runs to the
		/// end. An object missing from al2 gets IndexOf -1 and is stored as short -1, except in the
		/// abbreviation path, where a missing attached atom throws.
		/// </summary>
		public override void Write(CALSARIX.Draw.Chemistry.IO.SkcWriter w, ArrayList al2)
		{
			byte groupType = GroupType;

			if (Type.Equals(TYPE_DATA)) {
				// Layout coordinates become sketch units, and adding 0.5 before the short cast
				// rounds non-negative values: 12.6 becomes 13.1 and then 13. The cast truncates
				// toward zero, so -3.7 becomes -3.2 and then -3. Without a position, both stay 0.
				Point3d objCd = getLayoutPosition(Coordinate);
				short sx = 0, sy = 0;
				if (objCd != null) {
					sx = (short)(CALSARIX.Draw.Chemistry.IO.SkcWriter.objx2skx(objCd.x) + 0.5);
					sy = (short)(CALSARIX.Draw.Chemistry.IO.SkcWriter.objy2sky(objCd.y) + 0.5);
				}
				
				//SGGRP_DATA_TYPE
				ArrayList ary = new ArrayList();
				// Basis objects are listed in order: atoms, then bonds, then nested sgroups, each
				// as a 16-bit index into al2.
				foreach(Atom a in crossingAtoms)
					ary.Add((short)al2.IndexOf(a));
				foreach(Bond b in crossingBonds)
					ary.Add((short)al2.IndexOf(b));
				foreach(Sgroup g in crossingSgrps)
					ary.Add((short)al2.IndexOf(g));
				// With no basis objects nothing is written, but SkcWritten is still set at the end
				// of this branch.
				if(ary.Count > 0){
					w.WriteObjectProperty(SkcWriter.SkObjectsType.datasgroup);
					
					w.WriteProperty(SkcWriter.SkPropertiesType.Transparent);
					// The object rectangle is written as a single point, repeated as both corners.
					w.WritePropertyList(SkcWriter.SkPropertiesType.Obj_coords, new object[]{sx,sy,sx,sy});
					
					if(this.DataRelativePlacementFlag)
						w.WritePointProperty(SkcWriter.SkPropertiesType.DataSgrpRelativeCoordinates,this.Coordinate);

					//初始化字体
					string fontName = this.Font_Name;
					int fontSize = this.Size;
					CALSARIX.Draw.Chemistry.Molecule mol = null;
					// With no molecule of its own, the loop climbs enclosing Sgroups until one
					// reports a molecule. That molecule supplies the label font used for the
					// fallbacks below.
					if(base.Molecule == null){
						Sgroup parent = this;
						while(parent != null && mol == null) {
							mol = parent.Molecule;
							parent = (Sgroup)parent.GetParent(Sgroup.OTYPE);
						}
					}else
						mol = base.Molecule;
					// Font name fallback order: the sgroup's own name, then the molecule label
					// font family, then DefaultFontName.
					if(fontName == string.Empty){
						if(mol != null && mol.ChemLabelFont != null && mol.ChemLabelFont.FontFamily != null)
							fontName = mol.ChemLabelFont.FontFamily.Name;
						else
							fontName = DefaultFontName;
					}
					// The int cast applies before the multiply, so a 10.5 pt label font gives
					// (int)9.5 = 9, then 90.
					if(fontSize == 0){
						if(mol != null && mol.ChemLabelFont != null)
							fontSize = (int)(mol.ChemLabelFont.SizeInPoints-1)*10;
						else
							fontSize = DefaultFontDecipointSize;
					}
						
					string txt = this.DataText;
					if(txt == null) txt = string.Empty;
					string op = this.DataOperator;
					// The operator is prepended first and the tag second. Tag "X", operator ">"
					// and text "5" give "X = > 5".
					if(op != null && op.Length>0) txt = op + " " + txt;
					string tag = this.DataTagChar;
					if(tag != null && tag.Length >0) txt = tag + " = " + txt;
					
					w.writeCALSARIXTextProperty_Plain(txt,true,0,fontName,(short)fontSize, GetFontStyle(FontStyle.Regular));
								
					// The count is written before the index array it describes.
					w.WriteWordProperty(SkcWriter.SkPropertiesType.Num_basis_objs, (short)ary.Count);
					w.writeWordArrayProperty(SkcWriter.SkPropertiesType.Basis_objs, ary);
					//should't automatically add default prefix
					w.WriteStringProperty(SkcWriter.SkPropertiesType.DataSgrpFieldName, this.FieldDescription, true);

					// Field types map N to 1, F to 2 and T to 3. Any other non-empty value, or an
					// empty one, maps to 4.
					string fieldType = this.FieldType;
					//0:Name,1:Numeric 2:Formatted 3:Textnode:4 beginning with D skc:DatasetDescription
					if(fieldType.Length > 0){
						switch(fieldType){
							case "N":
								w.WriteByteProperty(SkcWriter.SkPropertiesType.DataSgrpFieldType, 1);
								break;
							case "F":
								w.WriteByteProperty(SkcWriter.SkPropertiesType.DataSgrpFieldType, 2);
								break;
							case "T":
								w.WriteByteProperty(SkcWriter.SkPropertiesType.DataSgrpFieldType, 3);
								break;
							default:
								w.WriteByteProperty(SkcWriter.SkPropertiesType.DataSgrpFieldType, 4);
								break;
						}
					}else
						w.WriteByteProperty(SkcWriter.SkPropertiesType.DataSgrpFieldType, 4);
					
					//NUMERIC	 such as A, V, D
					w.WriteStringProperty(SkcWriter.SkPropertiesType.DataSgrpUnits, this.FieldUnit != null ? this.FieldUnit : string.Empty, true);						
					//LEFT| RIGHT | UP | DOWN [attrib=x=<fmod>]=>是表示label的锚点，而不是label放置位置
					//表示label绘制时，相对自身锚点的偏移
					///* bits 2-4 are reserved, but ignored for new datasgroups and datasgroup changes not involving
					///* odd bytes:odd bytes为dataword,则1为放置在原子后一个char处，依次增加
					///*(2:+3 3:+4 4:+5 5:+6 6:+7 7:对齐)
					///*
					///*  even bytes:若为datalocation即FIELD_IS_ON_LEFT, FIELD_IS_ON_RIGHT, FIELD_IS_ABOVE, FIELD_IS_BELOW,
					///*                bits 2-5 are reserved, but ignored for new datasgroups and datasgroup changes not involving char position fields
					///*		-->目前只体现前四种，默认left
					///*
					///*  even bytes:若为text justification,FIELD_IS_LEFT_TEXT, FIELD_IS_RIGHT_TEXT, FIELD_IS_CENTERED_TEXT
					///*/
					///* bits 3-4 are reserved, but ignored for existing datasgroups except when inserting a new datasgroup in a structure */
					///* bits 5-6 are reserved, but ignored */
					w.WriteByteProperty(SkcWriter.SkPropertiesType.DataSgrpTagAlign,(byte)(this.DataAlignment == 0 ? 1 : this.DataAlignment));
					// Pen colour is written only when one has been set.
					if(this.PenColor != Color.Empty)
						w.WriteColorProperty(SkcWriter.SkPropertiesType.Pen_RGB2Color, this.PenColor);
				}
				this.SkcWritten = true;
				return;
			}else if(Type.Equals(TYPE_MULTI)){
				// Attachment record layout: a byte with the atom count and a byte with the bond
				// count, then per entry a short bond index, a short atom index and three bytes.
				// The last byte is 0 for a bond attachment and 1 for a fragment.
				ArrayList ary = new ArrayList();
				if(this.crossingBonds != null && this.crossingBonds.Count > 0){
					ary.Add((byte)(this.crossingAtoms != null ? this.crossingAtoms.Count : 0));
					ary.Add((byte)(this.crossingBonds != null ? this.crossingBonds.Count : 0));
					// Bonds and atoms are paired by position, so crossingAtoms needs at least as
					// many entries as crossingBonds.
					for(int i=0; i<this.crossingBonds.Count; i++){
						ary.Add((short)al2.IndexOf(this.crossingBonds[i]));
						ary.Add((short)al2.IndexOf(this.crossingAtoms[i]));
						ary.Add((byte)0);
						ary.Add((byte)0);
						//只有一个原子和bonds连：0 如果bonds与multi的原子重合则，1
						ary.Add((byte)0);
					}
				}else{
					// Without crossing bonds, every Fragment in al2 is listed instead. The header
					// holds the fragment count and zero bonds. Two fragments give header 2, 0
					// followed by two entries of -1, index, 0, 0, 1.
					int ct = 0;
					foreach(Node n in al2)
						if(n is Fragment) ct++;
					ary.Add((byte)(ct));
					ary.Add((byte)0);
					foreach(Node n in al2){
						if(n is Fragment){
							ary.Add((short)-1);
							ary.Add((short)al2.IndexOf(n));
							ary.Add((byte)0);
							ary.Add((byte)0);
							ary.Add((byte)1);
						}
					}
				}
				{
					// Bracket data is a count byte, then four shorts per bracket: the point from
					// list 2 followed by the point from list 1. List 1 is read with list 2's
					// index, so it must be at least as long.
					ArrayList p2 = this.BracketPointList2, p1 = this.BracketPointList1, bs = null;
					if(p2 != null && p1 != null){
						bs = new ArrayList();
						bs.Add((byte)p2.Count);
						for(int i=0;i<p2.Count;i++){
							Point3d pt1 = (Point3d)p2[i], pt0 = (Point3d)p1[i];
							bs.Add((short)CALSARIX.Draw.Chemistry.IO.SkcWriter.objx2skx(pt1.x));
							bs.Add((short)CALSARIX.Draw.Chemistry.IO.SkcWriter.objy2sky(pt1.y));
							bs.Add((short)CALSARIX.Draw.Chemistry.IO.SkcWriter.objx2skx(pt0.x));
							bs.Add((short)CALSARIX.Draw.Chemistry.IO.SkcWriter.objy2sky(pt0.y));
						}
					}
					
					// The object marker must come first, then the shared ChemObject properties
					// from base.Write, then the sgroup-specific properties.
					w.WriteObjectProperty(SkcWriter.SkObjectsType.sgroup);
					base.Write(w, al2);
					
					w.WritePropertyArray(SkcWriter.SkPropertiesType.SGroupNewAtch,ary.ToArray());
					w.WriteByteProperty(SkcWriter.SkPropertiesType.SGroupType, this.GroupType);
					// Bracket widths of 0 and 10 are omitted.
					if(this.BracketWidth!=0 && this.BracketWidth != 10) 
						w.WriteWordProperty(SkcWriter.SkPropertiesType.SGroupBracketWid, (short)this.BracketWidth);
					if(bs != null)
						w.WritePropertyArray(SkcWriter.SkPropertiesType.SGroupBrackets, bs.ToArray());
					w.WriteWordProperty(SkcWriter.SkPropertiesType.SGroupRepeatCount, (short)this.MultGroupMultiplier);
					if(this.BracketStyle != 0){
						w.WriteByteProperty(SkcWriter.SkPropertiesType.SGroupBracketStyle, (byte)this.BracketStyle);
						// The rounded-rectangle curve point is written only when a non-default
						// bracket style exists and the property holds a point.
						Point3d curve = (Point3d)this.GetProperty(GraphicsRoundedRectangle.ROUNDED_RECT_CURVE);
						if(curve != null)
							w.WritePointProperty(SkcWriter.SkPropertiesType.Rounderect_curve,curve);
					}
					this.SkcWritten = true;
					return;													
				}
			}else if(groupType == 2){
				// Abbreviation header: crossing atoms plus fragments, then the crossing bond
				// count. Entries follow in the same seven-field layout as above.
				ArrayList atchs = new ArrayList();
				if(crossingAtoms.Count > 0 || crossingFrags.Count > 0){
					atchs.Add((byte)(crossingAtoms.Count + crossingFrags.Count));
					atchs.Add((byte)crossingBonds.Count);
					
					for(int i1=0,iM=crossingAtoms.Count;i1<iM;i1++){
						Atom at = (Atom)crossingAtoms[i1];
						// Atoms beyond the number of crossing bonds get bond index -1, and, when
						// they have no attachment point, a final byte of 1.
						Bond bd = i1 < crossingBonds.Count ? (Bond)crossingBonds[i1] : null;
						AttachmentPointSgroup atch = i1 >= crossingAtchs.Count ? null : (AttachmentPointSgroup)crossingAtchs[i1];
						
						atchs.Add((short)(bd == null ? -1 : al2.IndexOf(bd)));
						short idx = (short)al2.IndexOf(at);
						// Unlike the other paths, an attached atom missing from al2 aborts the
						// write here.
						if(idx<0)
							throw new System.ApplicationException("Error writing sgroup in sketch");
						atchs.Add(idx);
						// The leaving group ID is kept only when the attachment point's first atom
						// is this atom or contains it among its Objects; otherwise 0 is written.
						// Polarity is converted to its integer code, and the attachment point is
						// flagged SkcWritten.
						if(atch != null){
							Atom la = (Atom)atch.Atoms[0];
							if(la == at || (la.Objects!=null && la.Objects.Contains(at)))
								atchs.Add((byte)atch.LeavingGroupID);
							else
								atchs.Add((byte)0);
							atchs.Add((byte)AttachmentPointSgroup.LeavingGroupPolarity2Integer(atch.LeavingGroupPolarity));
							atchs.Add((byte)0);
							atch.SkcWritten = true;
						}else{
							atchs.Add((byte)0);
							atchs.Add((byte)0);
							atchs.Add((byte)(bd!=null?0:1));
						}
					}
					foreach(Fragment frag in this.crossingFrags){
						atchs.Add((short)-1);
						atchs.Add((short)al2.IndexOf(frag));
						atchs.Add((byte)0);
						atchs.Add((byte)0);
						atchs.Add((byte)1);
					}
				}
				// With no crossing atoms or fragments the abbreviation writes nothing and
				// SkcWritten stays unchanged.
				if(atchs.Count > 0){
					w.WriteObjectProperty(SkcWriter.SkObjectsType.sgroup);
					base.Write(w, al2);
					w.WriteByteProperty(SkcWriter.SkPropertiesType.SGroupType, groupType);
					w.WriteStringProperty(SkcWriter.SkPropertiesType.SGroupName,this.Text,true);
					// When not expanded, the SGroupAtchPt property is written with no value as a
					// flag.
					if(!this.ExpandedFlag)
						w.WriteProperty(SkcWriter.SkPropertiesType.SGroupAtchPt);
					w.WritePropertyArray(SkcWriter.SkPropertiesType.SGroupNewAtch,atchs.ToArray());
					
					string gClass;
					// A superatom class is written as the context string only when it is
					// non-empty.
					if( (gClass=this.SuperatomClass) != null && gClass.Length >0)
						w.WriteStringProperty(SkcWriter.SkPropertiesType.SGroupContext, gClass, true);
					this.SkcWritten = true;
					return;
				}
			}else{ 
				// This path always writes an sgroup object and marks it written.
				w.WriteObjectProperty(SkcWriter.SkObjectsType.sgroup);
				base.Write(w, al2);
				
				w.WriteByteProperty(SkcWriter.SkPropertiesType.SGroupType, groupType);

				// Link nodes store LinkNodeMaxValue as the repeat count; code 16 would store
				// MultGroupMultiplier instead.
				if(groupType == 1 || groupType == 16){
					short linkNodeMaxValue;
					if(groupType == 1)
						linkNodeMaxValue = (short)this.LinkNodeMaxValue;
					else
						linkNodeMaxValue = (short)this.MultGroupMultiplier;
					w.WriteWordProperty(SkcWriter.SkPropertiesType.SGroupRepeatCount,linkNodeMaxValue);
				}
				// Brackets are written only for codes 3 through 18, so link nodes (1) and unknown
				// types (0) get none.
				if(groupType >= 3 && groupType <= 18){
					ArrayList p2 = this.BracketPointList2, p1 = this.BracketPointList1, bs = null;
					if(p2 != null && p1 != null){
						bs = new ArrayList();
						bs.Add((byte)p2.Count);
						for(int i=0;i<p2.Count;i++){
							Point3d pt1 = (Point3d)p2[i], pt0 = (Point3d)p1[i];
							bs.Add((short)CALSARIX.Draw.Chemistry.IO.SkcWriter.objx2skx(pt1.x));
							bs.Add((short)CALSARIX.Draw.Chemistry.IO.SkcWriter.objy2sky(pt1.y));
							bs.Add((short)CALSARIX.Draw.Chemistry.IO.SkcWriter.objx2skx(pt0.x));
							bs.Add((short)CALSARIX.Draw.Chemistry.IO.SkcWriter.objy2sky(pt0.y));
						}
						w.WritePropertyArray(SkcWriter.SkPropertiesType.SGroupBrackets, bs.ToArray());
					}
				}
				// Same attachment layout as the abbreviation path, but without attachment-point
				// data. The trailing byte is 0 for atoms with a paired bond and 1 for atoms
				// without one or for fragments.
				ArrayList ary = new ArrayList();
				ary.Add((byte)(this.crossingAtoms.Count 
					+ (this.crossingFrags!=null ? this.crossingFrags.Count : 0)));
				ary.Add((byte)this.crossingBonds.Count);
				for(int i1=0, iM = this.crossingAtoms.Count; i1<iM; i1++){
					Atom at = (Atom)this.crossingAtoms[i1];
					Bond bd = i1 < this.crossingBonds.Count ? (Bond)this.crossingBonds[i1] : null;
					ary.Add((short)(bd == null ? -1 : al2.IndexOf(bd)));
					ary.Add((short)al2.IndexOf(at));
					ary.Add((byte)0);
					ary.Add((byte)0);
					ary.Add((byte)(bd!=null?0:1));
				}
				if(this.crossingFrags != null){
					foreach(Fragment frag in this.crossingFrags){
						ary.Add((short)-1);
						ary.Add((short)al2.IndexOf(frag));
						ary.Add((byte)0);
						ary.Add((byte)0);
						ary.Add((byte)1);
					}
				}
				w.WritePropertyArray(SkcWriter.SkPropertiesType.SGroupNewAtch,ary.ToArray());

				//展开模式 use
				if(groupType == 13 && this.HasProperty(COMPONENTORDER)){
					int cOrder = this.ComponentOrder;
					if(cOrder < 0 || cOrder > 0x7FFF)
						throw new System.ApplicationException("Out of range component order.Skc format support component order in range [1-32767]");
					else if(cOrder > 0)
						w.WriteWordProperty(SkcWriter.SkPropertiesType.SGroupCompOrder, (short)cOrder);
				}
				
				// Connectivity HT, HH and EU map to 0, 1 and 2; any other string writes no
				// SGroupConfig.
				string connect = this.Connectivity;
				int c1 = -1;
				if(connect.Equals("HT")){
					c1 = 0;
				}else if(connect.Equals("HH")){
					c1 = 1;
				}else if(connect.Equals("EU")){
					c1 = 2;
				}
				if(c1 > -1)
					w.WritePropertyList(SkcWriter.SkPropertiesType.SGroupConfig, new object[]{(byte)c1});

				//tail-with-head 的crossbondlist 可能有2个,head端1个,在skc中第1个应该是空。
				//并且这里只兼容MDL formula精简模式，即2x4［3］,而标准模式不兼容。
				//对于mdl的箭头虽然是基于子原子计算，但在mol v3000中标准bond描述，而非sgroup内部的crossingbonds
				if(this.GetChildrenOfType(Bond.OTYPE) != null
				   && this.GetChildrenOfType(Bond.OTYPE).Count == 4 && this.BracketPointList1 != null && this.BracketPointList1.Count == 2){
					//该group将作为c expand [x]符号整体对象，其cross bond需要保证与skc标准相同
					//calsarix expand标准中bonds必须顺时针，并且头尾bonds可最后，而中间bonds只能顺序
					//sky实现里为逆时针
					//skpChange:这里是看headcrossing bond 还是tailcrossbond为空 单个交替的
					ArrayList head = this.GetArrayListProperty(HEADCROSSINGBONDLIST); 
					ArrayList tail = this.GetArrayListProperty(CROSSINGBONDLIST);
					// The correspondence list starts with a 0 byte, then the 1-based positions in
					// crossingBonds of the head bonds and then the tail bonds. A bond not found
					// yields 0.
					ArrayList p = new ArrayList();
					p.Add((byte)0);
					if(head != null)
						foreach(Bond b in head)
							p.Add((byte)(this.crossingBonds.IndexOf(b)+1));
					if(tail != null)
						foreach(Bond b in tail)
							p.Add((byte)(this.crossingBonds.IndexOf(b)+1));
					// With exactly three bonds listed, the first of Bonds that is in neither list
					// supplies the fifth byte. For example, head at index 0 and tail at indices 2
					// and 3 give 0,1,3,4, and the remaining bond at index 1 adds 2.
					if(p.Count == 4){
						foreach(Bond b in this.Bonds)
							if((tail == null || tail.IndexOf(b) < 0) && (head == null || head.IndexOf(b) < 0)){
								p.Add((byte)(this.crossingBonds.IndexOf(b)+1));
								break;
							}
					}
					// The correspondence array is written only when it reaches exactly five bytes.
					if(p.Count == 5)
						w.WritePropertyArray(SkcWriter.SkPropertiesType.SGroupCorres,p.ToArray());					
				}
				if(this.BracketStyle != 0){
					w.WriteByteProperty(SkcWriter.SkPropertiesType.SGroupBracketStyle, (byte)this.BracketStyle);
					Point3d curve = (Point3d)this.GetProperty(GraphicsRoundedRectangle.ROUNDED_RECT_CURVE);
					if(curve != null)
						w.WritePointProperty(SkcWriter.SkPropertiesType.Rounderect_curve,curve);
				}
				//sru 设定lable
				if(GroupType == 3){
					// An SRU with no text is labelled "n".
					string label = Text;
					if(label == null || label.Length <= 0)
						label = "n";
					w.WriteStringProperty(SkcWriter.SkPropertiesType.SGroupSRULabel,label,true);
				} //end if
				{
					// As in the multiple-group path, widths 0 and 10 are not written.
					int v = this.BracketWidth;
					switch(v){
						case 0:
						case 10:
							break;
						default:
							w.WriteWordProperty(SkcWriter.SkPropertiesType.SGroupBracketWid, (short)v);
							break;
					}
					// Nest level is written only when non-zero.
					v = this.NestLevel;
					if(v != 0)
						w.WriteWordProperty(SkcWriter.SkPropertiesType.SGroupNestLevel, (short)v);
					this.SkcWritten = true;
				}
				
			}
		}
		#endregion
		
		
		/// <summary>
		/// Maps Type, and Subtype for COP, to the numeric sgroup code. The codes are: link node 1,
		/// ABBREV 2, SRU 3, MON 4, MER 5 and COP 6. COP subtypes ALT, RAN and "BLO" give 7, 8 and
		/// 9. CRO is 10, GRA 11, "MOD" 12, COM 13, MIX 14, FOR 15, MULTI 16, GEN 17, ANY 18, and
		/// anything else 0.
		/// </summary>
		private byte GroupType{
			get{
				byte abbrevType;
				string type = this.Type;
				string subType = this.Subtype;

				if(type.Equals(TYPE_LINKNODE)
					||type.Equals(TYPE_MULTI))
				{
					if(type.Equals(TYPE_LINKNODE))
						abbrevType = 1;
					else
						abbrevType = 16;
				}
				else if(type.Equals(TYPE_ABBREV))
					abbrevType = 2;
				else if(type.Equals(TYPE_SRU))
					abbrevType = 3;
				else if(type.Equals(TYPE_MON))
					abbrevType = 4;
				else if(type.Equals(TYPE_MER))
					abbrevType = 5;
				else if(type.Equals(TYPE_COP)){
					
					//alternating random and block are a subtype of COP
					if(subType.Equals(TYPE_ALT))
						abbrevType = 7;
					else if(subType.Equals(TYPE_RAN))
						abbrevType = 8;
					else if(subType.Equals("BLO"))
						abbrevType = 9;
					else
						abbrevType = 6;
				}else if(type.Equals(TYPE_CRO))
					abbrevType = 10;
				else if(type.Equals(TYPE_GRA))
					abbrevType = 11;
				else if(type.Equals("MOD"))
					abbrevType = 12;
				else if(type.Equals(TYPE_COM))
					abbrevType = 13;
				else if(type.Equals(TYPE_MIX))
					abbrevType = 14;
				else if(type.Equals(TYPE_FOR))
					abbrevType = 15;
				else if(type.Equals(TYPE_GEN))
					abbrevType = 17;
				else if(type.Equals(TYPE_ANY))
					abbrevType = 18;
				else
					abbrevType = 0;

				return abbrevType;
			}
		}
		
	}
}
