/*
 * Holds the molecule's page settings, its many named attributes and its cached bond-length
 * statistics. The SetPaperKind overloads turn a PaperSize, which is in hundredths of an inch, into
 * inches, swapping width and height for landscape. They record the paper kind and orientation only
 * when a stored dimension actually changed. Most attributes are read and written through the
 * inherited property getters and setters; a few are plain fields. The average, median and mode
 * bond lengths are cached and recomputed only when a sentinel value is present or a stored ages
 * snapshot no longer equals the molecule.
 */
using System;
using System.Collections;
using CALSARIX.Draw.Nodes;
using CALSARIX.Draw.Utils;
using CALSARIX.Draw.Chemistry.IO;
using System.ComponentModel;
using System.Collections.Generic;
using System.Xml.Serialization;
using System.Drawing.Printing;

namespace CALSARIX.Draw.Chemistry
{
  [EditorBrowsable(EditorBrowsableState.Never)] 
  public partial class Molecule:ChemObject, IStructureHandle
  {
    internal IPTableHolder        PTableHolder = null;
    
    /// <summary>
    /// Returns null when no holder has been attached; otherwise returns whatever table the holder
    /// currently exposes.
    /// </summary>
    internal PTable MoleculePTable
    {
      get
      {
        if ( PTableHolder == null )
          return null;
        return PTableHolder.ThePTable;
      }
    }
    
    /// <summary>
    /// An empty Bonds collection yields false, because no bond reaches the early return.
    /// </summary>
    public bool HasBondWithZeroLength
    {
      get
      {
        foreach ( CALSARIX.Draw.Chemistry.Bond b in this.Bonds )
        {
          if ( b.HasZeroLength )
            return true;
        }

        return false;
      }
    }
    
    /// <summary>
    /// A null Bonds collection yields false, but an empty one yields true, because the loop finds
    /// no bond with a non-zero length.
    /// </summary>
    public bool AllBondsWithZeroLength
    {
      get
      {
        if ( this.Bonds == null )
          return false;

        foreach ( CALSARIX.Draw.Chemistry.Bond b in this.Bonds )
        {
          if ( !b.HasZeroLength )
            return false;
        }
        return true;
      }
    }

    #region standard property

		/// <summary>
		/// Dividing by 100 turns the PaperSize's hundredths of an inch into inches. For example,
		/// Letter at 850 x 1100 gives 8.5 x 11 in portrait, while landscape stores width 11 and
		/// height 8.5.
		/// </summary>
		public void SetPaperKind(PageSettings pagesettings)
		{
		  const double mtoi = 100.0;

		  bool changed = false;
		  PaperSize pz = pagesettings.PaperSize;
		  // In landscape the PaperSize's Width becomes the stored height and its Height becomes
		  // the stored width, so the stored width is always the horizontal extent of the page.
		  if ( pagesettings.Landscape )
		  {
		    if (_paper_height != (pz.Width /mtoi) )
		    {
		      changed = true;
		      _paper_height = (pz.Width /mtoi) ;
		    }
		    if (_paper_width != (pz.Height /mtoi) )
		    {
		      changed = true;
		      _paper_width = (pz.Height /mtoi);
		    }
		  }
		  else
		  {
		    if (_paper_width != (pz.Width /mtoi) )
		    {
		      changed = true;
		      _paper_width = (pz.Width /mtoi) ;
		    }
		    if (_paper_height != (pz.Height /mtoi) )
		    {
		      changed = true;
		      _paper_height = (pz.Height /mtoi);
		    }
		  }
		  // Kind and orientation are written only when a dimension changed. A new kind with the
		  // same inch dimensions therefore leaves PAPERKIND and PAPERORIENTATION at their old
		  // values.
		  if ( changed )
		  {
		    int Kind = pagesettings.PaperSize.RawKind;
		    bool landscape = pagesettings.Landscape;
	      this.SetIntegerProperty(PAPERKIND, Kind);
	      this.SetBooleanProperty(PAPERORIENTATION, landscape);
	    }
		}
		
		/// <summary>
		/// The width and height are whole inches. They are multiplied by 100 into a custom
		/// PaperSize and divided back, so width 8 and height 10 in landscape store a paper width of
		/// 10 and a height of 8.
		/// </summary>
		public void SetPaperKind(PageSettings pagesettings, int width, int height)
		{
		  const double mtoi = 100.0;

		  bool changed = false;
		  PaperSize pz = new PaperSize("Custom", width*100, height*100);
		  if ( pagesettings.Landscape )
		  {
		    if (_paper_height != (pz.Width /mtoi) )
		    {
		      changed = true;
		      _paper_height = (pz.Width /mtoi) ;
		    }
		    if (_paper_width != (pz.Height /mtoi) )
		    {
		      changed = true;
		      _paper_width = (pz.Height /mtoi);
		    }
		  }
		  else
		  {
		    if (_paper_width != (pz.Width /mtoi) )
		    {
		      changed = true;
		      _paper_width = (pz.Width /mtoi) ;
		    }
		    if (_paper_height != (pz.Height /mtoi) )
		    {
		      changed = true;
		      _paper_height = (pz.Height /mtoi);
		    }
		  }
		  if ( changed )
		  {
		    // The kind recorded here comes from pagesettings, not from the custom size built from
		    // width and height.
		    int Kind = pagesettings.PaperSize.RawKind;
		    bool landscape = pagesettings.Landscape;
	      this.SetIntegerProperty(PAPERKIND, Kind);
	      this.SetBooleanProperty(PAPERORIENTATION, landscape);
	    }
		}

		/// <summary>
		/// Looks up a PaperSize from a raw kind. An unknown kind returns early and leaves the
		/// dimensions and properties unchanged.
		/// </summary>
		public void SetPaperKind(int raw, bool landscape)
		{
		  const double mtoi = 100.0;

		  PaperSize pz = DrawUtil.GetPaperSizeByRaw(raw);
		  if (pz == null)
		    return;
		  
		  bool changed = false;
      if ( landscape )
      {
        if (_paper_height != (pz.Width /mtoi) )
        {
          changed = true;
          _paper_height = (pz.Width /mtoi) ;
        }
        if (_paper_width != (pz.Height /mtoi) )
        {
          changed = true;
          _paper_width = (pz.Height /mtoi);
        }
      }
      else
      {
        if (_paper_width != (pz.Width /mtoi) )
        {
          changed = true;
          _paper_width = (pz.Width /mtoi) ;
        }
        if (_paper_height != (pz.Height /mtoi) )
        {
          changed = true;
          _paper_height = (pz.Height /mtoi);
        }
      }
      if ( changed )
      {
        // Here the caller's raw value and landscape flag are stored directly, not read from a
        // PageSettings.
        this.SetIntegerProperty(PAPERKIND, raw);
        this.SetBooleanProperty(PAPERORIENTATION, landscape);
      }
		}
		
    /// <summary>
    /// Already reflects the orientation, because the SetPaperKind overloads swap the dimensions for
    /// landscape before storing them.
    /// </summary>
    public double PaperWidthInches
    {
      get
      {
        return _paper_width;
      }
    }
    
    public double PaperHeightInches
    {
      get
      {
        return _paper_height;
      }
    }

    [XmlAttribute]
    public int PaperKindRaw
    {
      get { return this.GetIntegerProperty(PAPERKIND);}
    }
    
    [XmlAttribute]
    public bool PaperLandscape
    {
      get { return this.GetBooleanProperty(PAPERORIENTATION);}
    }
    
    [XmlAttribute]
    public bool IsAModel
    {
      get {return this.GetBooleanProperty(IS_A_MODEL); }
      set {this.SetBooleanProperty(IS_A_MODEL, value);}
    }
    
    /// <summary>
    /// Setting true also sets IS_A_MODEL. Setting false clears only the rotated flag and leaves
    /// IS_A_MODEL as it was.
    /// </summary>
    [XmlAttribute]
    public bool IsARotatedModel
    {
      get {return this.GetBooleanProperty(IS_A_ROTATED_MODEL); }
      set
      {
      	if (value == true)
		  this.SetBooleanProperty(IS_A_MODEL, value);
		this.SetBooleanProperty(IS_A_ROTATED_MODEL, value);	
      }
    }
    
    [XmlIgnore]
    public int BaseFormBoxSetting
    {
      get {return this.GetIntegerProperty(BASE_FORM_BOX_SETTING); }
      set {this.SetIntegerProperty(BASE_FORM_BOX_SETTING, value);}
    }
    

    
    /// <summary>
    /// A false value removes the property instead of storing false, so the key is present only
    /// while cleanup is needed.
    /// </summary>
    [XmlIgnore]
    public bool RgroupCleeanUpNeeded
    {
      get {return this.GetBooleanProperty(RGROUP_CLEANUP_NEEDED); }
      set {
      		if ( value )
		  		this.SetBooleanProperty(RGROUP_CLEANUP_NEEDED, value);
		  	else
		  		this.RemoveProperty(RGROUP_CLEANUP_NEEDED);
      }
    }
    
    [XmlIgnore]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)] 
    public string FileName
    {
      get {return this.GetStringProperty(FILENAME); }
      set {this.SetProperty(FILENAME, value);}
    }
    
    [XmlIgnore]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)] 
    public string SourceOfInfo
    {
      get {return this.GetStringProperty(SOURCEOFINFO); }
      set {this.SetProperty(SOURCEOFINFO, value);}
    }
    
    /// <summary>
    /// The molecule counts as non-empty as soon as the first child of any child type is a
    /// ChemGraphicsObject other than a StereoFlag. Only the first child of each type is inspected.
    /// A null or empty ChildrenTypes means empty.
    /// </summary>
    public bool IsEmpty()
    {
      if ( ChildrenTypes == null || ChildrenTypes.Count == 0 )
        return true;

      for ( int i = 0; i < ChildrenTypes.Count; i++ )
      {
        NodeProperty childtype = ChildrenTypes[i] as NodeProperty;
        ArrayList children = GetChildrenOfType(childtype);
        if ( children.Count > 0 && children[0] is ChemGraphicsObject && 
             !(children[0] is StereoFlag ) )
          return false;
      }

      return true;
    }
    
    [XmlAttribute]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)] 
    public string Name
    {
      get {return this.GetStringProperty(NAME); }
      set {this.SetProperty(NAME, value);}
    }
    
    [XmlAttribute]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)] 
    public string PseudoatomCode
    {
      get {return this.GetStringProperty(PSEUDOATOMCODE); }
      set {this.SetProperty(PSEUDOATOMCODE, value);}
    }
    
    [XmlAttribute]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)] 
    public string AbbreviationRepresentationType
    {
      get {return this.GetStringProperty(ABBREVIATIONREPRESENTATIONTYPE); }
      set {this.SetProperty(ABBREVIATIONREPRESENTATIONTYPE, value);}
    }
    
    [XmlAttribute]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)] 
    public string SuperatomName
    {
      get {return this.GetStringProperty(SUPERATOMNAME); }
      set {this.SetProperty(SUPERATOMNAME, value);}
    }
    
    /// <summary>
    /// Returns the first non-empty value in the order SuperatomName, Name, PseudoatomCode, or an
    /// empty string when all three are null or empty.
    /// </summary>
    public string GetGuiName()
    {
      string result = string.Empty;
      if ( SuperatomName != null && SuperatomName.Length > 0 )
        result = SuperatomName;
      else if ( Name != null && Name.Length > 0 )
        result = Name;
      else if ( PseudoatomCode != null && PseudoatomCode.Length > 0 )
        result = PseudoatomCode;
      return result;
    }

    /// <summary>
    /// Writes to the same property that GetGuiName would read, using the same priority. When all
    /// three are empty nothing is stored, so GetGuiName still returns an empty string afterwards.
    /// </summary>
    public void SetGuiName( string strVal )
    {
      if ( SuperatomName != null && SuperatomName.Length > 0 )
        SuperatomName = strVal;
      else if ( Name != null && Name.Length > 0 )
        Name = strVal;
      else if ( PseudoatomCode != null && PseudoatomCode.Length > 0 )
        PseudoatomCode = strVal;

      return;
    }
    
    /// <summary>
    /// Any atom with a z coordinate not exactly zero makes the molecule 3D, even a tiny value such
    /// as 1e-9. A null or empty atom list gives 2D.
    /// </summary>
    public string Dimension
    {
      get
      {
        if ( this.Atoms != null )
        {
          foreach ( Atom a in this.Atoms )
          {
            if ( a.Xyz.z != 0 )
              return Molecule.DimensionCode_3D;
          }
        }
        return Molecule.DimensionCode_2D;
      }
    }
    
    [XmlAttribute]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)] 
    public string V3CTab_Name
    {
      get {return this.GetStringProperty(V3CTAB_NAME); }
      set {this.SetProperty(V3CTAB_NAME, value);}
    }
    
    [XmlAttribute]
    public string Initial
    {
      get {return this.GetStringProperty(INITITIAL); }
      set {this.SetProperty(INITITIAL, value);}
    }
    
    [XmlIgnore]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)] 
    public string Origin
    {
      get {return this.GetStringProperty(ORIGIN); }
      set {this.SetProperty(ORIGIN, value);}
    }
    
    [XmlAttribute]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)] 
    public string Comments
    {
      get {return this.GetStringProperty(COMMENTS); }
      set {this.SetProperty(COMMENTS, value);}
    }
    
    [XmlIgnore]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)] 
    public string Version
    {
      get {return this.GetStringProperty(VERSION); }
      set {this.SetProperty(VERSION, value);}
    }
    
    [XmlIgnore]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)] 
    public string Date_String
    {
      get {return this.GetStringProperty(DATE_STRING); }
      set {this.SetProperty(DATE_STRING, value);}
    }
    
    [XmlAttribute]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)] 
    public int Regno
    {
      get {return this.GetIntegerProperty(REGNO); }
      set {this.SetIntegerProperty(REGNO, value);}
    }
    
    [XmlAttribute]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)] 
    public int Component_Num
    {
      get {return this.GetIntegerProperty(COMPONENT_NUM); }
      set {this.SetIntegerProperty(COMPONENT_NUM, value);}
    }
    
    [XmlAttribute]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)] 
    public int Rgroup_Num
    {
      get {return this.GetIntegerProperty(RGROUP_NUM); }
      set {this.SetIntegerProperty(RGROUP_NUM, value);}
    }
    
    [XmlAttribute]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)] 
    public string Dimensional_Code
    {
      get {return this.GetStringProperty(DIMENSIONAL_CODE); }
      set {this.SetProperty(DIMENSIONAL_CODE, value);}
    }
    
    [XmlIgnore]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)] 
    public bool AlignedBonds_Flag
    {
      get {return this.GetBooleanProperty(ALIGNEDBONDS_FLAG); }
      set {this.SetBooleanProperty(ALIGNEDBONDS_FLAG, value);}
    }

    #endregion
    
    /// <summary>
    /// Kept in a plain field rather than the property store, so CopyProperties copies it
    /// explicitly.
    /// </summary>
    bool _forSubsequenceQuery;
    public bool ForSubsequenceQuery
    {
      get
      {
        return _forSubsequenceQuery;
      }
      set
      {
        _forSubsequenceQuery = value;
      }
    }

    /// <summary>
    /// Returns the first child of the MoleculeStereo type, or null if the molecule has none.
    /// </summary>
    public CALSARIX.Draw.Chemistry.MoleculeStereo StereoFlag
    {
      get
      {
        return GetChild(MoleculeStereo.OTYPE) as MoleculeStereo;
      }
    }
    
    [XmlIgnore]
    public bool RgroupLabelsPresentFlag
    {
      get
      {
        return GetBooleanProperty(RGROUP_LABELS_PRESENT_FLAG);
      }
      set
      {
        SetBooleanProperty(RGROUP_LABELS_PRESENT_FLAG, value);
      }
    }

    /// <summary>
    /// No initial value is assigned, so this stays null until a caller sets it.
    /// </summary>
    Dictionary<int, List<Sgroup>> _sequenceDictionary;
    [XmlIgnore]
    public Dictionary<int, List<CALSARIX.Draw.Chemistry.Sgroup>> SequenceDictionary
    {
        get { return _sequenceDictionary; }
        set { _sequenceDictionary = value; }
    }

    [XmlIgnore]
    public System.Collections.ArrayList SequenceTemplateList;
    
    bool _sequenceNeedsRealign = false;
    [XmlIgnore]
    public bool SequenceNeedsRealign
    {
        get { return _sequenceNeedsRealign; }
        set { _sequenceNeedsRealign = value; }
    }

    bool _displaySinCys;
    [XmlIgnore]
    public bool DisplaySinCys
    {
        get { return _displaySinCys; }
        set { _displaySinCys = value; }
    }

    bool _isMesoMolecule;
    [XmlIgnore]
    public bool IsMesoMolecule
    {
        get { return _isMesoMolecule; }
        set { _isMesoMolecule = value; }
    }

    Dictionary<int, bool> _fragMeso;
    [XmlIgnore]
    public Dictionary<int, bool> FragMeso
    {
        get { return _fragMeso; }
        set { _fragMeso = value; }
    }

    [XmlIgnore]
    public Molecule CheshireMolecule;

    /// <summary>
    /// Assigning an equal value is a no-op; a different value only updates the field.
    /// </summary>
    public StereoChemistryModeEnum StereoChemistryMode
    {
      get
      {
        return _stereoChemistryMode;
      }
      set
      {
        if (_stereoChemistryMode != value)
        {
          _stereoChemistryMode = value;
        }
      }
    }

    SequenceViewEnum _sequenceView = Molecule.SequenceViewEnum.None;

    [XmlIgnore]
    public CALSARIX.Draw.Chemistry.Molecule.SequenceViewEnum SequenceView
    {
      get {return _sequenceView; }
      set{_sequenceView = value;}
    }

    /// <summary>
    /// Values flow from the argument into this molecule. A non-Molecule argument returns at once,
    /// without the base copy.
    /// </summary>
    public override void CopyProperties(Node newObj)
    {
      Molecule mol = newObj as Molecule;
      if ( mol == null )
        return;
      
      this.BondLineThickness = mol.BondLineThickness;
      this.HydrogenDisplayMode = mol.HydrogenDisplayMode;
      this.AtomValenceDisplay = mol.AtomValenceDisplay;
      this.CarbonLabelDisplay = mol.CarbonLabelDisplay;
      this.TextBorder = mol.TextBorder;
      this.DashSpacing = mol.DashSpacing;
      this.DoubleBondWidth = mol.DoubleBondWidth;
      this.WedgeWidth = mol.WedgeWidth;
      this.ChemLabelFontString = mol.ChemLabelFontString;
      this.ConfigLabelFontString = mol.ConfigLabelFontString;
      this.ForeColorString = mol.ForeColorString;
      this.ChemLabelFont = mol.ChemLabelFont;
      this.ConfigLabelFont = mol.ConfigLabelFont;
      this.ForeColor = mol.ForeColor;
      this.ForSubsequenceQuery = mol.ForSubsequenceQuery;
      this.MustPerceiveStereo = mol.MustPerceiveStereo;
      this.ScaleLabelsToBondLength = mol.ScaleLabelsToBondLength;
      ColorAtomsByTypeInSketch = mol.ColorAtomsByTypeInSketch;
      KeepRSLabelsInSketch = mol.KeepRSLabelsInSketch;
      ConvertRingBondIntoOneToMany = mol.ConvertRingBondIntoOneToMany;

      DisplaySinCys = mol.DisplaySinCys;

      this.StandardBondLength = mol.StandardBondLength;
      this.StereoChemistryMode = mol.StereoChemistryMode;

      // The list reference is assigned, not the items, so both molecules then share the same
      // ArrayList.
      this.SequenceTemplateList = mol.SequenceTemplateList;

      base.CopyProperties(newObj);
    }

    /// <summary>
    /// Each read of this property builds a new clone and then prepares it in order. It rebuilds the
    /// fast bond and atom lists, finds rings, marks aromatic rings, clears attachment points and
    /// sgroup-changed flags, and refreshes tag data.
    /// </summary>
    public virtual Molecule Copy
    {
      get
      {
        Molecule cp = (CALSARIX.Draw.Chemistry.Molecule)(this.Clone());

        cp.MakeFastBondAtomLists();
        cp.FindRings();
        cp.MakeRingsAromatic();
        cp.RemoveAttachmentPoints();
        // remove sgroupchanged flags and refresh the tag data
        cp.RemoveSgroupchangedRecursive();

        cp.RefreshTagData();

        return cp;
      }
    }

    /// <summary>
    /// Joins each Sequence child's string with a newline. Trim drops the trailing newline after the
    /// last one, and also any leading or trailing whitespace. With no sequences the result is an
    /// empty string.
    /// </summary>
    public string GetSequencesAsString()
    {
      string totalresult = string.Empty;

      System.Collections.ArrayList sequences = this.GetChildrenOfType(Sequence.OTYPE);

      if (sequences != null && sequences.Count > 0)
      {
        foreach (CALSARIX.Draw.Chemistry.Sequence seq in sequences)
        {
          totalresult += seq.GetSequenceString() + System.Environment.NewLine;
        }

        return totalresult.Trim();
      }

      return totalresult;
    }

    /// <summary>
    /// Clears the flag on the first flagged atom and the first flagged bond only; the break stops
    /// each scan after one hit.
    /// </summary>
    public virtual void RemoveAttachmentPoints()
    {
      // Remove attachment point atom
      System.Collections.ArrayList  atoms = this.GetChildrenOfType(CALSARIX.Draw.Chemistry.Atom.OTYPE);
      if (atoms != null)
      {
        for (int i = 0; i < atoms.Count; i++)
        {
          CALSARIX.Draw.Chemistry.Atom a = (CALSARIX.Draw.Chemistry.Atom)atoms[i];
          if (a != null && a.AttachmentPoint)
          {
            a.AttachmentPoint = false;
            break;
          }
        }
      }
      // Remove attachment point bond
      System.Collections.ArrayList  bonds = this.GetChildrenOfType(CALSARIX.Draw.Chemistry.Bond.OTYPE);
      if (bonds != null)
      {
        for (int k = 0; k < bonds.Count; k++)
        {
          CALSARIX.Draw.Chemistry.Bond b = (CALSARIX.Draw.Chemistry.Bond)bonds[k];
          if (b != null && b.AttachmentPoint)
          {
            b.AttachmentPoint = false;
            break;
          }
        }
      }
    }

    /// <summary>
    /// Recomputes when the cached value is below -0.5 or the ages snapshot differs from the
    /// molecule. Bonds whose sequence parent is non-null are left out when the molecule has a
    /// sequence. For example, plain bonds of 1.0 and 1.2 plus one sequence bond of 5.0 give 2.2 / 2
    /// = 1.1.
    /// </summary>
    [ XmlIgnore]
    public virtual double AverageBondLength
    {
      get
      {
        if ((_avg_bond_length < -.5) || (!_avg_bond_ages.equalTo(this)))
        {
          System.Collections.ArrayList bonds = GetChildrenOfType(Bond.OTYPE);
          _avg_bond_length = 0.0;
          if (bonds != null && bonds.Count > 0)
          {
            int count = bonds.Count;
            bool hasSequence = HasSequence ();
            double sum_all = 0;
            foreach (Bond b in bonds)
            {
              if (!hasSequence || b.GetSequenceParent() == null)
                _avg_bond_length += b.Length();
              else
                count--; // subtract number to negate bonds that are inside a sequence
              sum_all += b.Length ();
            }
            // Used when every bond belongs to a sequence. A bond is summed only if it is at most
            // five times the running mean of the bonds taken so far, and the first bond is always
            // taken. The sum is then divided by the total bond count.
            if (hasSequence && count == 0)
            {
              // all bonds are inside a sequence, so we cannot get from sequences
              count = bonds.Count;
              // With bonds of 1, 1 and 10, the first 1 is taken. The second passes because 1/1*5 =
              // 5 >= 1, while 10 fails because 2/2*5 = 5 < 10. The result is 2/3, about 0.667.
              int countload = 0;
              foreach (Bond b in bonds)
              {
                double bondLength = b.Length ();
                if (countload == 0 || (_avg_bond_length / countload * 5) >= bondLength)
                {
                  _avg_bond_length += b.Length();
                  ++countload;
                }
              }
            }
            if (count > 0)
              _avg_bond_length = _avg_bond_length / count;
            else
            {
              // all sequences must have large bond lengths;
              _avg_bond_length = sum_all / (bonds.Count);
            }
          }
          // Storing the snapshot lets later reads return the cached value until the molecule's
          // ages change.
          _avg_bond_ages.copyFrom(this);
        }
        return _avg_bond_length;
      }
    }
    
    /// <summary>
    /// Uses the same cache scheme as AverageBondLength with its own snapshot. The element at
    /// Count/2 of the sorted lengths is taken, so an even count gives the upper middle: lengths 1,
    /// 2, 3, 4 give 3. With no bonds the result is 0.0.
    /// </summary>
    public double MedianBondLength2() 
    {
      if ((_med_bond_length_2 < -.5) || (!_med_bond_2_ages.equalTo(this))) 
      {
        System.Collections.ArrayList bonds = GetChildrenOfType(Bond.OTYPE);
        System.Collections.ArrayList lengths = new System.Collections.ArrayList();
        if (bonds != null)
        {
          foreach (Bond b in bonds)
          {
            lengths.Add(b.Length());
          }
        }
        if (lengths.Count < 1)
        {
          _med_bond_length_2 = 0.0;
        }
        else
        {
          lengths.Sort();
          _med_bond_length_2 = (double)lengths[lengths.Count/2];
        }
        _med_bond_2_ages.copyFrom(this);
      }
      return _med_bond_length_2;
    }

		bool _scaleLabelsToBondLength = false;
    [XmlIgnore]
		public bool ScaleLabelsToBondLength
		{
			get {return _scaleLabelsToBondLength;}
			set {_scaleLabelsToBondLength = value;}
		}

    public const bool DebugLocal = false;

    [XmlIgnore]
    public bool redrawAll;

    internal bool markAtomsThatAreInRings;

    [XmlIgnore]
    public bool isReplacedWithClone;

    [XmlArray(ElementName = "Children")]
    [XmlArrayItem(typeof(Atom))]
    [XmlArrayItem(typeof(Bond))]
    [XmlArrayItem(typeof(Fragment))]
    [XmlArrayItem(typeof(FragmentGroup))]
    [XmlArrayItem(typeof(Chiral))]
    [XmlArrayItem(typeof(MoleculeStereo))]
    [XmlArrayItem(typeof(FragmentStereo))]
    [XmlArrayItem(typeof(ChemText))]
    [XmlArrayItem(typeof(NoStruct))]
    [XmlArrayItem(typeof(ReagentText))]
    [XmlArrayItem(typeof(ReactionArrow))]
    [XmlArrayItem(typeof(ReactionPlus))]
    [XmlArrayItem(typeof(Rgroup))]
    [XmlArrayItem(typeof(Ring))]
    [XmlArrayItem(typeof(RgroupFragmentInfo))]
    [XmlArrayItem(typeof(RgroupLogicInfo))]
    [XmlArrayItem(typeof(RgroupLogicItem))]
    [XmlArrayItem(typeof(StereoGroup))]
    [XmlArrayItem(typeof(HighlightInfo))]
    [XmlArrayItem(typeof(Feature3D))]
    [XmlArrayItem(typeof(Feature3DBasisObject))]
    [XmlArrayItem(typeof(InsideSgroup))]
    [XmlArrayItem(typeof(OutsideSgroup))]
    [XmlArrayItem(typeof(AttachmentPointSgroup))]
    [XmlArrayItem(typeof(ChemObject))]
    [XmlArrayItem(typeof(Sgroup))]
    [XmlArrayItem(typeof(GraphicsRectangle))]
    [XmlArrayItem(typeof(GraphicsRoundedRectangle))]
    [XmlArrayItem(typeof(GraphicsLine))]
    [XmlArrayItem(typeof(GraphicsPolygon))]
    [XmlArrayItem(typeof(GraphicsEllipse))]
    [XmlArrayItem(typeof(GraphicsArc))]
    [XmlArrayItem(typeof(GraphicsSpline))]
    [XmlArrayItem(typeof(GraphicsCircularArc))]
    [XmlArrayItem(typeof(GraphicsBracketRect))]
    [XmlArrayItem(typeof(GraphicsSkText))]
    [XmlArrayItem(typeof(TagData))]
    [XmlArrayItem(typeof(ConfigLabel))]
    [XmlArrayItem(typeof(Sequence))]
    [XmlArrayItem(typeof(SequenceUnit))]
    [XmlArrayItem(typeof(Chain))]
    [XmlArrayItem(typeof(Disulfide))]
    [XmlArrayItem(typeof(GroupModification))]
    public ChemGraphicsObject[] ChildrenArray;

    /// <summary>
    /// Serialized as a "Relations" element holding Relation items.
    /// </summary>
    [XmlArray("Relations")]
    [XmlArrayItem(typeof(Relation))]
    public System.Collections.ArrayList Relation;

    internal System.Collections.ArrayList bondVector;
    internal System.Collections.ArrayList atomVector;

    [XmlIgnore]
    private bool _disableFindRings;

    [XmlIgnore]
    private bool _disableAgeUp;

    public const int CHECKING_AROMATIC  = -1;
    public const int UNCHECKED_AROMATIC = 0;
    public const int CHECKED_AROMATIC   = 1;

    internal double DeltaX;
    internal double DeltaY;

    private System.Drawing.Font _chemLabelFont;
    private System.Drawing.Font _configLabelFont;
    private double _bondLineThickness;
    private double _standardBondLength;
    private CALSARIX.Draw.Renderer.Preferences.HydrogenDisplayMode _hydDispMode;
    private bool _carbonLabelDisplay;
    private bool _ColorAtomsByTypeInSketch;
    private bool _convertRingBondIntoOneToMany;
    private System.Collections.ArrayList _crossedBonds;
		
    /// <summary>
    /// binTable maps a squared-length bucket key to its bond count. A length is recovered as the
    /// square root of key / BOND_CHUNKING_FACTOR. A result is written to setMode or setMedian only
    /// when it is positive, so the caller's earlier value, such as NaN, survives otherwise.
    /// </summary>
    private void CalcModeAndMedianBondLength(System.Collections.Hashtable binTable,
                                             ref double setMode, ref double setMedian) 
    {
      double mode   = 0.0;
      double median = 0.0;
    
      if (binTable != null)
      {
        // With a single bucket, mode and median are both that bucket's length. A lone key of 0
        // gives 0.0, which is then not written.
        if (binTable.Count == 1)
        {
          foreach (int length2 in binTable.Keys)
          {
            mode = median = System.Math.Sqrt(length2/BOND_CHUNKING_FACTOR);
          }
        }
        else
        {
          int   totalBondCount = 0;
          ArrayList lengths2 = new ArrayList();
          int maxCount = 0;
          int maxLength2 = 0;
          ArrayList maxLength2List = null;   // attempt to disambiguate modal choices.
          
          foreach (int length2 in binTable.Keys)
          {
            int countForThisValue = (int)binTable[length2];
            
            // Key 0 is left out of the median counts but still competes for the mode.
            if ( length2 != 0 )
            {             
              totalBondCount += countForThisValue;
              lengths2.Add(length2);
            }
            // A strictly higher count resets the tie list. An equal count starts the list with the
            // current leader and adds this key. Hashtable key order is unspecified, so the list
            // order depends on enumeration.
            if (countForThisValue > maxCount)
            {
              maxLength2     = length2;
              maxCount       = countForThisValue;
              maxLength2List = null;
            }
            else if ( countForThisValue == maxCount )
            {
              if (maxLength2List == null)
              {
                maxLength2List = new ArrayList();
                maxLength2List.Add(maxLength2);
              }
              maxLength2List.Add(length2); 
            }
          }

          int medianLength2 = 0;
          switch ( lengths2.Count )
          {
            case 0: {
                      medianLength2 = 0;
                      median = 0.0;
                    }
                    break;
                    
            case 1: {
                      medianLength2 = (int)lengths2[0];
                      median = System.Math.Sqrt(medianLength2/BOND_CHUNKING_FACTOR);
                    }
                    break;
          
            default: {
                       lengths2.Sort();
                       
                       // The median is weighted by counts. halfway is the count rounded up to
                       // half. With key 4 holding 1 bond and key 9 holding 3, the total is 4 and
                       // halfway is 2. Index 0 reaches a running count of 1 and index 1 reaches 4,
                       // so key 9 is the median.
                       int   halfway   = totalBondCount / 2 + totalBondCount % 2;
                       int   comparisonCount = 0;
                       int   i = -1;
                       for (; comparisonCount < halfway; )
                       {
                         i++;        
                         int countHere = (int)binTable[lengths2[i]];
                         comparisonCount += countHere;
                       }  // i now indexes the actual arraylist
                       medianLength2 = (int)lengths2[i];
                       median   = System.Math.Sqrt(medianLength2/BOND_CHUNKING_FACTOR);
                     }
                     break;
                     
          }  // switch lengths2.Count 

          // A zero key is replaced by 1 before taking the root, which keeps the mode positive.
          if (maxLength2List == null || maxLength2List.Count < 2 )
          {
            mode = System.Math.Sqrt((maxLength2>0?maxLength2:1) / BOND_CHUNKING_FACTOR);
          }
          else
          {
            // we have a set of bond lengths that equally common, 
            // choose the one that is closest to the median.
            int   modeLength = (int)maxLength2List[0];
            // Among tied keys, the one closest to the median key wins. On equal distance the
            // earlier key in the list stays.
            foreach (int lengthX in maxLength2List)
            {
              if (System.Math.Abs(lengthX - medianLength2) < System.Math.Abs(modeLength - medianLength2) )
                modeLength = lengthX;
            }
            mode    = System.Math.Sqrt((modeLength>0?modeLength:1) / BOND_CHUNKING_FACTOR);
          }
          
        }  // if binTable.Count != 1
      }

      if (mode > 0.0)
      {
        setMode = mode;
      }
      if (median > 0.0)
      {
        setMedian = median;
      }
    }
    
    /// <summary>
    /// Refreshes both the full statistics and the without-abbreviations statistics in one call.
    /// </summary>
    private void CalcModeAndMedianBondLength()
    {
      this.CalcModeAndMedianBondLength(GetHashedDistanceSquared(), ref _lastModeBondLength, ref _lastMedianBondLength);
      this.CalcModeAndMedianBondLength(GetHashedDistanceSquaredWithoutAbbreviations(), ref _lastModeBondLengthWithoutAbbreviations, ref _lastMedianBondLengthWithoutAbbreviations);
    }
    
    private void CalcModeAndMedianBondLengthWithoutAbbreviations()
    {
      this.CalcModeAndMedianBondLength(GetHashedDistanceSquaredWithoutAbbreviations(), ref _lastModeBondLengthWithoutAbbreviations, ref _lastMedianBondLengthWithoutAbbreviations);
    }

    /// <summary>
    /// A NaN cache always triggers a recompute. An age mismatch does so only while
    /// AddMoleculeEnableForceStereoModeUpdate is true, unlike the other three getters. If the value
    /// is still NaN, the result falls back to 0.7 times OBJECT_UNITS_PER_CENTIMETER.
    /// </summary>
    [ XmlIgnore]
    public virtual double ModeBondLength
    {
      get
      {
        if ( double.IsNaN(_lastModeBondLength) || (AddMoleculeEnableForceStereoModeUpdate && ( !_mbl_ages.equalTo(this))) )
        {
          this.CalcModeAndMedianBondLength(); // because this also recalculates the median 
          _mbl_ages.copyFrom(this);
        }
        
        if ( ! double.IsNaN(_lastModeBondLength) )
          return _lastModeBondLength;
        return 0.7 * CALSARIX.Draw.Chemistry.IO.SkcWriter.OBJECT_UNITS_PER_CENTIMETER;
      }
    }

    [ XmlIgnore]
    public virtual double MedianBondLength
    {
      get
      {
        // _mbl_ages is shared by all four mode and median getters. Whichever refreshes first
        // copies the current ages, so the others see equal ages and keep their own cached values.
        // A refresh here or in ModeBondLength also recomputes the without-abbreviations values.
        if ( double.IsNaN(_lastMedianBondLength) || (!_mbl_ages.equalTo(this)) )
        {
          this.CalcModeAndMedianBondLength(); // because this also recalculates the median 
          _mbl_ages.copyFrom(this);
        }
        
        if ( ! double.IsNaN(_lastMedianBondLength) )
          return _lastMedianBondLength;
        return 0.7 * CALSARIX.Draw.Chemistry.IO.SkcWriter.OBJECT_UNITS_PER_CENTIMETER;
      }
    }
    
    /// <summary>
    /// Recomputes only the without-abbreviations pair, then copies the shared snapshot.
    /// </summary>
    [ XmlIgnore]
    public virtual double ModeBondLengthWithoutAbbreviations
    {
      get
      {
        if ( double.IsNaN(_lastModeBondLengthWithoutAbbreviations) || (!_mbl_ages.equalTo(this)) )
        {
          this.CalcModeAndMedianBondLengthWithoutAbbreviations(); // because this also recalculates the median 
          _mbl_ages.copyFrom(this);
        }
        
        if ( ! double.IsNaN(_lastModeBondLengthWithoutAbbreviations) )
          return _lastModeBondLengthWithoutAbbreviations;
        return 0.7 * CALSARIX.Draw.Chemistry.IO.SkcWriter.OBJECT_UNITS_PER_CENTIMETER;
      }
    }

    [ XmlIgnore]
    public virtual double MedianBondLengthWithoutAbbreviations
    {
      get
      {
        if ( double.IsNaN(_lastMedianBondLengthWithoutAbbreviations) || (!_mbl_ages.equalTo(this)) )
        {
          this.CalcModeAndMedianBondLengthWithoutAbbreviations(); // because this also recalculates the median 
          _mbl_ages.copyFrom(this);
        }
        
        if ( ! double.IsNaN(_lastMedianBondLengthWithoutAbbreviations) )
          return _lastMedianBondLengthWithoutAbbreviations;
        return 0.7 * CALSARIX.Draw.Chemistry.IO.SkcWriter.OBJECT_UNITS_PER_CENTIMETER;
      }
    }
    
    /// <summary>
    /// Clamps to the Int32 range before converting. Convert.ToInt32 rounds halves to even, so 2.5
    /// gives 2 and 3.5 gives 4. NaN fails both comparisons and reaches Convert.ToInt32, which
    /// throws OverflowException.
    /// </summary>
    private int doubletoint(double d)
    {
      int i;
      if (d >= Int32.MaxValue)
        i = Int32.MaxValue;
      else if (d <= Int32.MinValue)
        i = Int32.MinValue;
      else
        i = Convert.ToInt32(d);
      return i;
    }
  }  
}
