/*
 * Holds configuration text for one atom or bond child, placed at a stored coordinate or at the
 * atom's Xyz or the bond's centre. Visibility follows the child's ShowConfiguration flag.
 * PrepareSkObjects adds the label to an atom's CList (the bond's first atom for bonds), and Write
 * emits one datasgroup whose text "R" or "S" is replaced by a label the molecule defines for the
 * stereo group type of the ChemText above the child. ChemText sets ResetPosition when its Display
 * value changes.
 */
using System;
using System.Collections;
using System.ComponentModel;
using System.Drawing;

using CALSARIX.Draw.Utils;
using CALSARIX.Draw.Nodes;
using CALSARIX.Draw.Chemistry.IO;

namespace CALSARIX.Draw.Chemistry
{
	/// <summary>
	/// Represents an atom or bond configuration label.
	/// It has the same coordinates as the corresponding atom or bond. It does not 
	/// have to be drawn by the shape tree.
	/// </summary>
	[EditorBrowsable(EditorBrowsableState.Never)]
	public class ConfigLabel : ChemObject
	{
		/// <summary>
		/// Field names written by Write, chosen by whether the child is an atom or a bond.
		/// </summary>
		public  const string FIELDNAME_ATOM = "SDRAW_ATOM_CONFIG";
		public  const string FIELDNAME_BOND = "SDRAW_BOND_CONFIG";
    public  static NodeProperty OTYPE                   = NodeProperty.Create("configuration label");
		/// <summary>
		/// Property for name
		/// </summary>
		public static NodeProperty NAME = NodeProperty.Create("name");
		public static NodeProperty COORDINATE = NodeProperty.Create("coordinate");

	  /// <summary>
	  /// Set by ChemText.Display; no code here clears it.
	  /// </summary>
	  private bool resetPosition = false;
	  public bool ResetPosition
	  {
	  	get
	  	{
	  		return resetPosition;
	  	}
	  	set
	  	{
	  		resetPosition = value;
	  	}
	  }

		public override object Clone()
		{
			ConfigLabel newObj = new ConfigLabel();
			newObj.CopyProperties(this);
			return newObj;
		}

		/// <summary>
		/// Copies base properties and then Text, whose setter also calls AgeUp; a node that is not
		/// a ConfigLabel is ignored.
		/// </summary>
		public override void CopyProperties(Node newObj)
		{
			if (newObj is ConfigLabel)
			{
				ConfigLabel newText = newObj as ConfigLabel;
        base.CopyProperties(newObj);
				Text = newText.Text;
			}
		}

		/// <summary>
		/// Returns the stored property; otherwise the atom child's Xyz, then the bond child's
		/// CenterPoint, then an unset new point. An atom takes precedence over a bond.
		/// </summary>
		public virtual Point3d Coordinate
		{
			get 
			{
				Point3d cd = (Point3d)GetProperty(COORDINATE);
				if (cd == null)
				{
					cd = new Point3d();
					Atom a = GetChild(Atom.OTYPE) as Atom;
					if (a != null)
					{
						cd.Set(a.Xyz);
					}
					else
					{
						Bond b = GetChild(Bond.OTYPE) as Bond;
						if (b != null)
						{
							cd.Set(b.CenterPoint);
						}
					}
				}
				return cd;
			}
			set 
			{ 
				SetProperty(COORDINATE, value.Clone()); 
			}
		}

		public override void AddChild(Node newChild)
		{
			base.AddChild(newChild);
			if (newChild is Atom)
			{
				// Pins the derived position only for atom children; a bond child's label keeps
				// following the bond centre until a coordinate is set.
				this.Coordinate = this.Coordinate;
			}
		}

    /// <summary>
    /// Derived from the atom or bond child's ShowConfiguration flag and false with no such child;
    /// there is no setter.
    /// </summary>
    public bool Visible
    {
      get
      {
        ChemObject c = this.GetAtomOrBondChild();
        if (c != null)
        {
          if (c is Atom && (c as Atom).ShowConfiguration ||
            c is Bond && (c as Bond).ShowConfiguration)
          {
            return true;
          }
        }
        return false;
      }
    }

		private string _text = string.Empty;
		public string Text
		{
			get {	return _text; }
			// AgeUp runs on every assignment, including one with an unchanged value.
			set {	_text = value; AgeUp();	}
		}

		public ConfigLabel() : 	base(OTYPE)
		{
			Xyz = new Point3d();
		}

		public ChemObject GetAtomOrBondChild()
		{
      ChemObject chemObj = GetChild(Atom.OTYPE) as ChemObject;
      if (chemObj == null)
      {
        chemObj = GetChild(Bond.OTYPE) as ChemObject;
      }
      return chemObj;
    }

		/// <summary>
		/// Same atom-then-bond fallback as Coordinate but ignoring any stored COORDINATE; Write
		/// adds Xyz to this point.
		/// </summary>
		public Point3d GetBasePoint()
		{
			ChemObject chemObj = GetAtomOrBondChild();
			Point3d p = new Point3d();
			if (chemObj is Atom)
			{
				p.Set((chemObj as Atom).Xyz);
			}
			else if (chemObj is Bond)
			{
				p.Set((chemObj as Bond).CenterPoint);
			}
			return p;
		}
		
		public override void Resize(double originx, double originy, 
			double ratiox, double ratioy)
		{
			// Scales Xyz by the ratios directly: (2, 3) at ratios 2 and 1 becomes (4, 3); originx
			// and originy reach only the undo event.
			Point3d coor = Xyz;
			if (coor != null)
			{
				double oldxyzx = coor.x * ratiox;
				double oldxyzy = coor.y * ratioy;
				bool oldMode = false;
				if (undoManager != null)
				{
					oldMode = undoManager.Running;
					undoManager.Running = false;
				}
      
				Xyz = new Point3d(oldxyzx, oldxyzy);
      
				if (undoManager != null)
				{
					undoManager.Running = oldMode;
				}
				if (Math.Abs(ratiox-ratioy) < .01)
				{
					int fontSize = (int)(Size*ratiox);
					Size = fontSize;
				}
		    
				if (UNDOABLE && Undoable)
					undoManager.FireResizeEvent(this, originx, originy, 
						ratiox, ratioy);
			}
		}
		
		/// <summary>
		/// Removes the XYZ property instead of rotating it, discarding the stored offset.
		/// </summary>
		public override void Rotate(Point3d centerOfRotation, double theta)
		{
			RemoveProperty(ChemGraphicsObject.XYZ);
		}

		public override void Translate(double xtrans, double ytrans)
		{
			Point3d coor = Xyz;
			if (coor != null)
			{
				coor.Translate(xtrans, ytrans);
	
				if (UNDOABLE && Undoable)
					undoManager.FireTranslationEvent(this, xtrans, ytrans, 0);
				Xyz = coor;
			}
		}
		
		public override void Translate(double dx, double dy, double dz)
		{
			Point3d coor = Xyz;
			if (coor != null)
			{
				coor.Translate(dx, dy, dz);
	
				if (UNDOABLE && Undoable)
					undoManager.FireTranslationEvent(this, dx, dy, dz);
				Xyz = coor;
			}
		}

		/// <summary>
		/// True whenever neither an atom nor a bond child remains, whichever child was lost.
		/// </summary>
		public override bool LostWillToLiveAfterLosingChild(Node lostChild)
		{
			if (GetAtomOrBondChild() == null)
			{
				return true;
			}
			return false;
		}

		public override bool HasNonDefaultProperty
		{
      get { return false; }
		}

		/// <summary>
		/// Adds this label to the CList of its atom, or of the bond's first atom; nothing happens
		/// when that list is null.
		/// </summary>
		public override void PrepareSkObjects(SkcWriter w, ArrayList al)
		{
			Atom atom = GetChild(Atom.OTYPE) as Atom;
			if (atom == null)
			{
				Bond bond = GetChild(Bond.OTYPE) as Bond;
				if (bond != null)
				{
					atom = bond.Atoms[0] as Atom;
				}
			}

			if (atom != null)
			{
        if (atom.CList != null)
        {
  				atom.CList.Add(this);
        }
			}
		}

		/// <summary>
		/// SkcWritten is set first, so a label skipped below still counts as written; a hidden
		/// label, one without an atom or bond child, or one under a molecule whose
		/// KeepRSLabelsInSketch is false writes nothing.
		/// </summary>
		public override void Write(SkcWriter w, ArrayList al)
		{
			SkcWritten = true;
			if (!Visible) return;
			ChemObject chemObj = GetAtomOrBondChild();
			if (chemObj == null) return;
      Molecule molParent = (Molecule)GetParent(Molecule.OTYPE);
      if (molParent != null && !molParent.KeepRSLabelsInSketch) return;

			ArrayList basisobjs = new ArrayList();

				basisobjs.Add((short)al.IndexOf(chemObj));
			Point3d pp = GetBasePoint();
			Point3d crd;
			if (Xyz != null) crd = Xyz;
			else crd = new Point3d();
			// Both corners are the same point, the base point plus Xyz.
			short x1 = (short)(SkcWriter.objx2skx(crd.x + pp.x));
			short y1 = (short)(SkcWriter.objy2sky(crd.y + pp.y));
			short x2 = (short)(SkcWriter.objx2skx(crd.x + pp.x));
			short y2 = (short)(SkcWriter.objy2sky(crd.y + pp.y));
			if ((this.Font_Name.Length == 0 || this.Size == 0) && chemObj.Molecule == null) return;
			w.WriteObjectProperty(SkcWriter.SkObjectsType.datasgroup);
			w.WriteProperty(SkcWriter.SkPropertiesType.Transparent);
			//datasgrps are defined by two screen coordinates:
			w.WritePropertyList(SkcWriter.SkPropertiesType.Obj_coords, 
				new object[] {x1, y1, x2, y2});
			string font_Name = this.Font_Name;
			int size = this.Size;
			if (font_Name != null && font_Name.Length == 0)
			{
        if (chemObj.Molecule == null) return;
        if (chemObj.Molecule.ConfigLabelFont == null)
        {
          chemObj.Molecule.ConfigLabelFont = new Font("Arial", 8.0f);
        }
				font_Name = chemObj.Molecule.ConfigLabelFont.FontFamily.Name;
			}
			if (size == 0)
			{
        if (chemObj.Molecule.ConfigLabelFont == null)
        {
          chemObj.Molecule.ConfigLabelFont = new Font("Arial", 8.0f);
        }
				// No 0.67 factor here, unlike ChemText: an 8-point label font gives 80.
				size = (int)(chemObj.Molecule.ConfigLabelFont.Size*10);
			}
			// "R" and "S" are replaced by the molecule's labels for the Or, And or Absolute type
			// of the ChemText above the child; with no ChemText the absolute labels are used, and
			// without a molecule, or for other text, the text is kept.
			string wedgeText = this.Text;
			ChemText ct = chemObj.GetParent(ChemText.OTYPE) as ChemText;
			if (ct != null && molParent != null)
			{
        StereoGroup.StereoGroupType type = ct.StereoType;
				if (type == StereoGroup.StereoGroupType.Or)
				{
          if (wedgeText.Equals("R"))
          {
            wedgeText = molParent.RLabelAtOrCenter;
          }
          else if (wedgeText.Equals("S"))
          {
            wedgeText = molParent.SLabelAtOrCenter;
          }
				}
				else if (type == StereoGroup.StereoGroupType.And)
				{
          if (wedgeText.Equals("R"))
          {
            wedgeText = molParent.RLabelAtAndCenter;
          }
          else if (wedgeText.Equals("S"))
          {
            wedgeText = molParent.SLabelAtAndCenter;
          }
				}
				else if (type == StereoGroup.StereoGroupType.Absolute)
				{
          if (wedgeText.Equals("R"))
          {
            wedgeText = molParent.RLabelAtAbsCenter;
          }
          else if (wedgeText.Equals("S"))
          {
            wedgeText = molParent.SLabelAtAbsCenter;
          }
				}
			}
			else if (molParent != null)
			{
        if (wedgeText.Equals("R"))
        {
          wedgeText = molParent.RLabelAtAbsCenter;
        }
        else if (wedgeText.Equals("S"))
        {
          wedgeText = molParent.SLabelAtAbsCenter;
        }
			}
			w.writeCALSARIXTextProperty_Plain(wedgeText, true, 
				0, font_Name, (short)size, 
				GetFontStyle(FontStyle.Regular));
			w.WriteWordProperty(SkcWriter.SkPropertiesType.Num_basis_objs, 
				(short)basisobjs.Count);
			w.writeWordArrayProperty(SkcWriter.SkPropertiesType.Basis_objs, basisobjs);
			// Field name follows the child kind, with an atom child taking precedence.
			if (GetChild(Atom.OTYPE) != null)
			{
				w.WriteStringProperty(SkcWriter.SkPropertiesType.DataSgrpFieldName, 
					FIELDNAME_ATOM, true);
			}
			else if (GetChild(Bond.OTYPE) != null)
			{
				w.WriteStringProperty(SkcWriter.SkPropertiesType.DataSgrpFieldName, 
					FIELDNAME_BOND, true);
			}
			w.WriteByteProperty(SkcWriter.SkPropertiesType.DataSgrpFieldType, 0);
			w.WriteStringProperty(SkcWriter.SkPropertiesType.DataSgrpUnits, 
				string.Empty, false);
			w.WriteByteProperty(SkcWriter.SkPropertiesType.DataSgrpTagAlign, 1);
			if (PenColor != Color.Empty)
			{
				w.WriteColorProperty(SkcWriter.SkPropertiesType.Pen_RGB2Color, 
					PenColor);
			}
		}
	}
}
