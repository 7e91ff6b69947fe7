/*
 * Stores a stereo-group label ("abs", "or" or "&" plus a group number) for an atom child, at a
 * stored coordinate or, when none is stored, at the first atom child's position. Resize and
 * Translate move that coordinate while the undo manager's Running flag is off, then report one
 * resize or translation event. Group membership is expressed through StereoGroup parents:
 * SetStereos and SetAbs move texts between groups, and AddParent refreshes the fragment stereo
 * mode and ages the dependent ConfigLabel and stereo bond. GetStereoMode takes the mode from the
 * atom's fragment stereo flag, falling back to molecule-level stereo when that flag is hidden.
 * Write emits up to two datasgroup objects, a purity label and the stereo label.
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
  /// Represents atom or bond chemical text.
  /// It has the same coordinates as the corresponding atom or bond. It does not 
  /// have to be drawn by the shape tree.
  /// </summary>
  [EditorBrowsable(EditorBrowsableState.Never)]
  public class ChemText : ChemObject
  {
    /// <summary>
    /// Node type passed to the base constructor; other nodes look a ChemText up by it, as
    /// ConfigLabel.Write does through GetParent(ChemText.OTYPE).
    /// </summary>
    public  static NodeProperty OTYPE = NodeProperty.Create("chem text");
    
    public static NodeProperty NAME = NodeProperty.Create("name");
	
	  /// <summary>
	  /// Property key for the stored position; while it is absent the Coordinate getter derives the
	  /// position from the atom child.
	  /// </summary>
	  public static NodeProperty COORDINATE = NodeProperty.Create("coordinate");
    
    /// <summary>
    /// Changed only through Display, whose setter asks the atom's ConfigLabel to reset its
    /// position.
    /// </summary>
    bool _display    = false;
    
    bool _explicit = false;

		public override object Clone()
		{
			ChemText newObj = new ChemText();
			newObj.CopyProperties(this);
			return newObj;
		}

		/// <summary>
		/// Reads values from the given node into this one; a node that is not a ChemText is ignored
		/// entirely, base properties included. Display is assigned last, so a changed value also
		/// flags the attached ConfigLabel.
		/// </summary>
		public override void CopyProperties(Node newObj)
		{
			if (newObj is ChemText)
			{
				ChemText newText = newObj as ChemText;
				Visible = newText.Visible;
				Explicit = newText.Explicit;
        base.CopyProperties(newObj);
        BoxWidth = newText.BoxWidth;
        BoxHeight = newText.BoxHeight;
        this.Display = newText.Display;
      }
		}

    /// <summary>
    /// Returns the stored COORDINATE property if present; otherwise a new point set from the first
    /// atom child's Xyz, or an unset new point when there is no atom child. The derived point is
    /// not stored by the getter. The setter stores value.Clone().
    /// </summary>
    public virtual Point3d Coordinate
  	{
    	get 
    	{
      	Point3d cd = (Point3d)GetProperty(COORDINATE);
        if (cd == null)
        {
          cd = new Point3d();
          ArrayList al = this.GetChildrenOfType(Atom.OTYPE);
          if (al != null && al.Count > 0)
          {
            Atom a = (Atom)al[0];
            cd.Set(a.Xyz);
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
        // Self-assignment writes the derived atom position as the COORDINATE property when none
        // was stored, so from then on the getter returns this stored point instead of following
        // the atom.
        this.Coordinate = this.Coordinate;
      }
    }

    bool _visible = true;
    public bool Visible
	  {
	  	get
  		{
  			return _visible;
		  }
      set
      {
        if (_visible != value)
        {
          _visible = value;
        }
      }
	  }

    public bool Display
    {
      get
      {
        return _display;
      }
      set
      {
        // Only an actual change acts: if the atom child sits under a ConfigLabel whose
        // ResetPosition is still false, that flag is set and AgeUp is called on the label.
        if (_display != value)
        {
          _display = value;
          Atom atom = GetChild(Atom.OTYPE) as Atom;
          if (atom != null)
          {
	          ConfigLabel cl = atom.GetParent(ConfigLabel.OTYPE) as ConfigLabel;
	          if (cl != null && !cl.ResetPosition)
	          {
		          cl.ResetPosition = true;
		          cl.AgeUp();
	          }
          }
        }
      }
    }
    
    public bool Explicit
    {
      get
      {
        return _explicit;
      }
      set
      {
        _explicit = value;
      }
    }
    
    /// <summary>
    /// Registers the node type and starts Xyz at a new point.
    /// </summary>
    public ChemText() : 	base(OTYPE)
		{
			Xyz = new Point3d();
		}

    /// <summary>
    /// sizeX and sizeY are the text extent in object units, centred on Coordinate in Write;
    /// BoxWidth and BoxHeight are halved and subtracted after conversion to sketch units, and both
    /// are left out of XML serialization.
    /// </summary>
    public double sizeX = 0;
    public double sizeY = 0;
    [System.Xml.Serialization.XmlIgnore]
    public double BoxWidth = 0;
    [System.Xml.Serialization.XmlIgnore]
    public double BoxHeight = 0;

		public override void Resize(double originx, double originy, 
			double ratiox, double ratioy)
		{
			Point3d crd = Coordinate;
			// Scales the point about the origin: with originx 0, ratiox 2 and crd.x 3, dx = 0 -
			// 2*(0 - 3) - 3 = 3, so x moves from 3 to 6.
			double dx = originx-ratiox*(originx-crd.x)-crd.x;
			double dy = originy-ratioy*(originy-crd.y)-crd.y;
			crd.Translate(dx, dy);
			
      // Running is switched off for the coordinate write and then restored to its earlier value,
      // whatever that was; the change is reported once, through FireResizeEvent.
      bool oldMode = false;
      if (undoManager != null)
      {
        oldMode = undoManager.Running;
        undoManager.Running = false;
      }

      Coordinate = crd;

      if (undoManager != null)
      {
        undoManager.Running = oldMode;
      }
      // Font size scales only for a near-uniform resize (ratios within 0.01): size 10 at 1.5/1.5
      // becomes 15, while 2/1 leaves it unchanged; the cast truncates.
      if (Math.Abs(ratiox-ratioy) < .01)
      {
        Size = (int)(Size*ratiox);
      }
 
      if (UNDOABLE && Undoable)
        undoManager.FireResizeEvent(this, originx, originy, 
          ratiox, ratioy);
		}

		/// <summary>
		/// Moves Coordinate only; Xyz is left as it was.
		/// </summary>
		public override void Translate(double xtrans, double ytrans)
		{
			Point3d crd = Coordinate;
			crd.Translate(xtrans, ytrans);
			
      bool oldMode = false;
      if (undoManager != null)
      {
        oldMode = undoManager.Running;
        undoManager.Running = false;
      }

      Coordinate = crd;

      if (undoManager != null)
      {
        undoManager.Running = oldMode;
      }
      if (UNDOABLE && Undoable)
        undoManager.FireTranslationEvent(this, xtrans, ytrans, 0);
		}

    /// <summary>
    /// Starts from Xyz rather than Coordinate, shifts it by x and y and stores the result as both
    /// Coordinate and Xyz.
    /// </summary>
    public override void Translate(double xtrans, double ytrans, double ztrans)
    {
			Point3d crd = Xyz;
			crd.Translate(xtrans, ytrans);

      bool oldMode = false;
      if (undoManager != null)
      {
        oldMode = undoManager.Running;
        undoManager.Running = false;
      }

      Coordinate = crd;
      Xyz = crd;

      if (undoManager != null)
      {
        undoManager.Running = oldMode;
      }
      if (UNDOABLE && Undoable)
        undoManager.FireTranslationEvent(this, xtrans, ytrans, 0);
    }

		/// <summary>
		/// Reports true only when the lost child is an atom and no atom children remain; losing any
		/// other kind of child returns false.
		/// </summary>
		public override bool LostWillToLiveAfterLosingChild(Node lostChild)
		{
			if (lostChild.TypeName == Atom.OTYPE)
			{
				ArrayList al = GetChildrenOfType(Atom.OTYPE);
				if (al == null || al.Count <= 0)
				{
					return true;
				}
			}
			return false;
		}

    /// <summary>
    /// Type of the first StereoGroup parent, or Empty when the text belongs to no group.
    /// </summary>
    public StereoGroup.StereoGroupType StereoType
    {
      get { 
        StereoGroup sg = (StereoGroup)GetParent(StereoGroup.OTYPE);
        if (sg != null) return sg.Type;
        else return StereoGroup.StereoGroupType.Empty;
      } 
    }

    public bool IsAbsLabel()
    {
      return this.StereoType == StereoGroup.StereoGroupType.Absolute;
    }

    /// <summary>
    /// This and the two similar checks below pair the group type with the matching stereo mode;
    /// Write uses two of them to skip labels on stereo centres.
    /// </summary>
    public bool IsAbsLabelInAbsolute()
    {
      return this.IsAbsLabel() && 
        this.GetStereoMode() == StereoFlag.StereoModeEnum.Abs;
    }

    public bool IsAndLabel()
    {
      return this.StereoType == StereoGroup.StereoGroupType.And;
    }

    public bool IsAndLabelInAndEnantiomer()
    {
      return this.IsAndLabel() && 
        this.GetStereoMode() == StereoFlag.StereoModeEnum.And;
    }

    public bool IsOrLabel()
    {
      return this.StereoType == StereoGroup.StereoGroupType.Or;
    }

    public bool IsOrLabelInOrEnantiomer()
    {
      return this.IsOrLabel() && 
        this.GetStereoMode() == StereoFlag.StereoModeEnum.Or;
    }

    /// <summary>
    /// Prefers the StereoFlag of the atom child's fragment and otherwise a FragmentStereo parent. A
    /// visible flag gives its own mode; a hidden one defers to its MoleculeStereo parent, using
    /// RgStereoMode when the molecule has an R-group and StereoMode otherwise. Empty is returned
    /// when no flag or molecule stereo is found.
    /// </summary>
    public StereoFlag.StereoModeEnum GetStereoMode()
    {
      FragmentStereo fs = null;
      Atom a = this.GetChild(Atom.OTYPE) as Atom;
      if (a != null)
      {
        Fragment f = a.GetParent(Fragment.OTYPE) as Fragment;
        if (f != null)
        {
          fs = f.StereoFlag;
        }
      }
      if (fs == null)
      {
        fs = (FragmentStereo)GetParent(FragmentStereo.OTYPE);
      }

      if (fs != null)
      {
        if (fs.Visible)
        {
          return fs.StereoMode;
        }
        else
        {
          MoleculeStereo ms = 
            (MoleculeStereo)fs.GetParent(MoleculeStereo.OTYPE);
          if (ms != null)
          {
            if (ms.Molecule != null && ms.Molecule.HasRgroup())
            {
              return ms.RgStereoMode;
            }
            else
            {
              return ms.StereoMode;
            }
          }
        }
      }
      return StereoFlag.StereoModeEnum.Empty;
    }

    /// <summary>
    /// A null list does nothing. Absolute delegates to SetAbs for each text, which only moves texts
    /// already in a non-absolute group. Other types detach every text from all its StereoGroup
    /// parents, create one new group (added under molParent when given) and put every text into it.
    /// </summary>
    public static void SetStereos(ArrayList chemTexts,
      StereoGroup.StereoGroupType type, Molecule molParent)
    {
      if (chemTexts == null) {return;}
      if (type == StereoGroup.StereoGroupType.Absolute)
      {
        foreach (ChemText ct in chemTexts)
        {
          ct.SetAbs();
          ct.AgeUp();
        }
        return;
      }

      foreach (ChemText ct in chemTexts)
      {
        ArrayList parents = ct.GetParentsOfType(StereoGroup.OTYPE);
        if (parents != null)
        {
          for (int i = parents.Count - 1; i >= 0; i--)
          {
            StereoGroup sg = parents[i] as StereoGroup;
            if (sg != null)
            {
              sg.RemoveChild(ct);
            }
          }
        }
      }

      StereoGroup newGroup = new StereoGroup(type);
      if (molParent != null)
      {
        molParent.AddChild(newGroup);
      }

      foreach (ChemText ct in chemTexts)
      {
        newGroup.AddChild(ct);
        ct.AgeUp();
      }
    }

    /// <summary>
    /// Acts only when the text has a StereoGroup parent of another type; a text in no group, or
    /// already absolute, is unchanged. The text moves into a fresh Absolute group, which is
    /// attached to the molecule parent when there is one, and that molecule is marked to perceive
    /// stereo again.
    /// </summary>
    public void SetAbs()
    {
      StereoGroup sg = this.GetParent(StereoGroup.OTYPE) as StereoGroup;
      if (sg != null && sg.Type != StereoGroup.StereoGroupType.Absolute)
      {
        sg.RemoveChild(this);
        StereoGroup newGroup = 
          new StereoGroup(StereoGroup.StereoGroupType.Absolute);
        Molecule mol = this.GetParent(Molecule.OTYPE) as Molecule;
        if (mol != null)
        {
          mol.AddChild(newGroup);
          mol.MustPerceiveStereo = true;
        }
        newGroup.AddChild(this);
      }
    }

    /// <summary>
    /// Joining a StereoGroup repeats the fragment-stereo lookup of GetStereoMode and calls
    /// UpdateStereoMode, then calls AgeUp on this text, on the atom's ConfigLabel and on its stereo
    /// bond.
    /// </summary>
    public override void AddParent(Node newParent)
    {
      base.AddParent(newParent);
      if (newParent is StereoGroup)
      {
        FragmentStereo fs = null;
        Atom a = this.GetChild(Atom.OTYPE) as Atom;
        if (a != null)
        {
          Fragment f = a.GetParent(Fragment.OTYPE) as Fragment;
          if (f != null)
          {
            fs = f.StereoFlag;
          }
        }
        if (fs == null)
        {
          fs = (FragmentStereo)GetParent(FragmentStereo.OTYPE);
        }
        if (fs != null)
        {
          fs.UpdateStereoMode();
        }
        this.AgeUp();
        Atom atom = this.GetChild(Atom.OTYPE) as Atom;
        if (atom != null)
        {
          ConfigLabel cl = atom.GetParent(ConfigLabel.OTYPE) as ConfigLabel;
          if (cl != null)
          {
	          cl.AgeUp();
          }
          Bond b = atom.StereoBond;
          if (b != null)
          {
	          b.AgeUp();
          }
        }
      }
    }

		public override bool HasNonDefaultProperty
		{
			get { return false; }
		}
    
    /// <summary>
    /// Writes nothing unless there is an atom child and a StereoGroup parent. SkcWritten is set
    /// before the stereo-centre check, so a skipped label still counts as written.
    /// </summary>
    public override void Write(SkcWriter w, ArrayList al)
    {
      Atom atom = (Atom)GetChild(Atom.OTYPE);
      if (atom == null) return;
      StereoGroup sg = GetParent(StereoGroup.OTYPE) as StereoGroup;
      if (sg == null) return;
      SkcWritten = true;

      if (atom.IsStereoCenter())
      {
        if (this.IsAndLabelInAndEnantiomer() || this.IsAbsLabelInAbsolute())
        {
          return;
        }
      }

      // The single basis object is the atom's index, as a short, in the Objects list of its CNode,
      // whether that is a Fragment or an Atom.
      ArrayList basisobjs = new ArrayList();
      ArrayList nbr = atom.CNode is Fragment ? ((Fragment)atom.CNode).Objects 
        : (atom.CNode is Atom ? ((Atom)atom.CNode).Objects : null);

      if (nbr.Contains(atom))
      {
        basisobjs.Add((short)nbr.IndexOf(atom));
      }

      Point3d crd = Coordinate; 
      // Corners span the text extent around Coordinate, shifted by half the box; adding 0.5 rounds
      // before the truncating cast, so a converted value 100 with BoxWidth 20 gives 100 - 10 + 0.5
      // = 90.5, stored as 90.
      short x1 = (short)(SkcWriter.objx2skx(crd.x - this.sizeX/2) - this.BoxWidth/2 + 0.5);
      short y1 = (short)(SkcWriter.objy2sky(crd.y + this.sizeY/2) - this.BoxHeight/2 + 0.5);
      short x2 = (short)(SkcWriter.objx2skx(crd.x + this.sizeX/2) - this.BoxWidth/2 + 0.5);
      short y2 = (short)(SkcWriter.objy2sky(crd.y - this.sizeY/2) - this.BoxHeight/2 + 0.5);

      //purity
      if (sg.Purity != StereoGroup.StereoGroupPurity.Empty && 
        sg.Purity != StereoGroup.StereoGroupPurity.Unknown)
      {
        // A purity object is written only when purity is neither Empty nor Unknown; its text is
        // "100%" for Pure and the group's ExcessData otherwise, under field name CALSARIX_PURITY.
        w.WriteObjectProperty(SkcWriter.SkObjectsType.datasgroup);
        w.WriteProperty(SkcWriter.SkPropertiesType.Transparent);
        //datasgrps are defined by two screen coordinates:
        w.WritePropertyList(SkcWriter.SkPropertiesType.Obj_coords, 
          new object[] {x1, y1, x2, y2});
        string label = 
          (sg.Purity == StereoGroup.StereoGroupPurity.Pure) ? "100%" : sg.ExcessData;
        w.writeCALSARIXTextProperty(label, false, true, 0);
        w.WriteWordProperty(SkcWriter.SkPropertiesType.Num_basis_objs, 
          (short)basisobjs.Count);
        w.writeWordArrayProperty(SkcWriter.SkPropertiesType.Basis_objs, basisobjs);
        w.WriteStringProperty(SkcWriter.SkPropertiesType.DataSgrpFieldName, 
          "CALSARIX_PURITY", true);
        w.WriteByteProperty(SkcWriter.SkPropertiesType.DataSgrpFieldType, 0);
        w.WriteStringProperty(SkcWriter.SkPropertiesType.DataSgrpUnits, 
          string.Empty, false);
        w.WriteByteProperty(SkcWriter.SkPropertiesType.DataSgrpTagAlign, 1);
        if (this.PenColor != Color.Empty)
        {
          w.WriteColorProperty(SkcWriter.SkPropertiesType.Pen_RGB2Color, 
            sg.PenColor);
        }
        w.WriteObjectFontProperty(sg);
      }

      // The label font of the molecule is needed below for an empty font name or a zero size, so
      // without a molecule the object is left out before its header is written.
      if (atom.Molecule == null && (this.Font_Name.Length == 0 || this.Size == 0)) return;
      w.WriteObjectProperty(SkcWriter.SkObjectsType.datasgroup);
      w.WriteProperty(SkcWriter.SkPropertiesType.Transparent);
      //datasgrps are defined by two screen coordinates:
      w.WritePropertyList(SkcWriter.SkPropertiesType.Obj_coords, 
        new object[] {x1, y1, x2, y2});
      // An empty font name falls back to the molecule's ChemLabelFont family, creating Arial 10 if
      // unset; a null name is passed through unchanged.
      string font_Name = this.Font_Name;
      int size = this.Size;
      if (font_Name != null && font_Name.Length == 0)
      {
        if (atom.Molecule == null) return;
        if (atom.Molecule.ChemLabelFont == null)
        {
          atom.Molecule.ChemLabelFont = new Font("Arial", 10.0f);
        }
        font_Name = atom.Molecule.ChemLabelFont.FontFamily.Name;
      }
      // A molecule is present here, because the guard above already returned when the size is zero
      // and there is no molecule.
      if (size == 0)
      {
        if (atom.Molecule.ChemLabelFont == null)
        {
          atom.Molecule.ChemLabelFont = new Font("Arial", 10.0f);
        }
        // Derived size: a 10-point label font gives (int)(10*10*0.67) = 67.
        size = (int)(atom.Molecule.ChemLabelFont.Size*10*0.67); 
      }
      // When the text is not visible, only its text property is omitted; the datasgroup header,
      // basis and field data are still written.
      if (Visible)
      {
	      switch(sg.Type)
	      {
	        case StereoGroup.StereoGroupType.Absolute:
	          //abs
	          w.writeCALSARIXTextProperty_Plain("abs", true, 
	            0, font_Name, (short)size, 
	            GetFontStyle(FontStyle.Regular));
	          break;
	
	        case StereoGroup.StereoGroupType.Or:
	          //or
	          w.writeCALSARIXTextProperty_Plain("or" + sg.Number, true, 
	            0, font_Name, (short)size, 
	            GetFontStyle(FontStyle.Regular));
	          break;
	
	        case StereoGroup.StereoGroupType.And:
	          //and
	          w.writeCALSARIXTextProperty_Plain("&" + sg.Number, true, 
	            0, font_Name, (short)size, 
	            GetFontStyle(FontStyle.Regular));
	          break;
	      }
      }
      w.WriteWordProperty(SkcWriter.SkPropertiesType.Num_basis_objs, 
        (short)basisobjs.Count);
      w.writeWordArrayProperty(SkcWriter.SkPropertiesType.Basis_objs, basisobjs);
      // Field name follows the group type and number, as in "CALSARIX_STEREL1" for group or1; a
      // group type outside these three writes no field name.
      switch (sg.Type)
      {
        case StereoGroup.StereoGroupType.Absolute:
          w.WriteStringProperty(SkcWriter.SkPropertiesType.DataSgrpFieldName, 
            "CALSARIX_STEABS", true);
          break;
        case StereoGroup.StereoGroupType.Or:
          w.WriteStringProperty(SkcWriter.SkPropertiesType.DataSgrpFieldName, 
            "CALSARIX_STEREL" + sg.Number, true);
          break;
        case StereoGroup.StereoGroupType.And:
          w.WriteStringProperty(SkcWriter.SkPropertiesType.DataSgrpFieldName, 
            "CALSARIX_STERAC" + sg.Number, true);
          break;
      }
      w.WriteByteProperty(SkcWriter.SkPropertiesType.DataSgrpFieldType, 0);
      w.WriteStringProperty(SkcWriter.SkPropertiesType.DataSgrpUnits, 
        string.Empty, false);
      w.WriteByteProperty(SkcWriter.SkPropertiesType.DataSgrpTagAlign, 1);
      // The colour comes from the stereo group, not from this text.
      if (sg.PenColor != Color.Empty)
      {
        w.WriteColorProperty(SkcWriter.SkPropertiesType.Pen_RGB2Color, 
          sg.PenColor);
      }
    }
	}
}
