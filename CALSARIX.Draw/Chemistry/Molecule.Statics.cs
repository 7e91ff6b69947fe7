/*
 * Declares the molecule's view and stereo enums, a comparer that orders drawable objects by Z
 * layer, and the static NodeProperty keys used to store molecule-level properties. It also defines
 * several instance helpers. RemoveTemporaryDataSgroupForSketchFeature reads "DAT" data sgroups
 * whose field description names a CALSARIX_DRAW_* setting, applies their DataText to the atoms,
 * bonds or parent sgroup they hold, and then destroys them. AddToData builds data sgroups of that
 * same shape. Other helpers remove blank sketch texts, test for and perform the replacement of a
 * lone graphics line with a ReactionArrow, and detect HELM monomer sgroups.
 */
using System;
using System.Collections;
using System.IO;
using System.Drawing;
using System.Windows.Forms;
using System.Xml.Serialization;

using CALSARIX.Draw.Chemistry.IO;
using CALSARIX.Draw.Nodes;
using CALSARIX.Draw.Utils;
using CALSARIX.Draw.Chemistry;
namespace CALSARIX.Draw.Chemistry
{
    public partial class Molecule : ChemObject, IStructureHandle
	{
		#region members
		public enum SequenceViewEnum
		{
			None,
			SequenceView,
			StructureView,
		};

		public enum StereoChemistryModeEnum
		{
			Absolute,
			And
		}

		/// <summary>
		/// Z Layer comparer help to re-organzie the layer of object.
		/// </summary>
		public class ZLayerComparer : IComparer
		{
			/// <summary>
			/// Objects that are not a GraphicsObject, Fragment or FragmentGroup count as layer 0,
			/// and the result is the difference of the two layers. For example, a fragment on layer
			/// 3 compared with a graphics object on layer 1 gives 2, so an ascending sort places
			/// the lower layer first and the higher layer after it.
			/// </summary>
			public int Compare(object x, object y)
			{
				int xz = x is GraphicsObject ? ((GraphicsObject)x).ZLayer :
					x is Fragment ? ((Fragment)x).ZLayer :
					x is FragmentGroup ? ((FragmentGroup)x).ZLayer : 0;
				int yz = y is GraphicsObject ? ((GraphicsObject)y).ZLayer :
					y is Fragment ? ((Fragment)y).ZLayer :
					y is FragmentGroup ? ((FragmentGroup)y).ZLayer : 0;
				return xz - yz;
			}
		}

		#endregion
		#region Statics

		/// <summary>
		/// Node type key for molecule nodes; children such as NoStruct find their owning molecule
		/// with GetParent(Molecule.OTYPE).
		/// </summary>
		public static NodeProperty OTYPE = NodeProperty.Create("molecule");
		private static Object thisLock = new Object();

		public static NodeProperty PAPERKIND = NodeProperty.Create("PaperKind");
		public static NodeProperty PAPERORIENTATION = NodeProperty.Create("PaperOrientation");

        //added to allow Draw to save information about 2D and 3D model depiction presentations
		public static NodeProperty IS_A_MODEL = NodeProperty.Create("IsAModel");
		public static NodeProperty IS_A_ROTATED_MODEL = NodeProperty.Create("IsARotatedModel");
        public static NodeProperty BASE_FORM_BOX_SETTING = NodeProperty.Create("BaseFormBoxSetting");

        public static NodeProperty RGROUP_CLEANUP_NEEDED = NodeProperty.Create("RgroupCleanUpNeeded");

		public static NodeProperty FILENAME = NodeProperty.Create("mol filename", 1);		// substances

		public static NodeProperty SOURCEOFINFO = NodeProperty.Create("source of information");	// sketch.info
		public static NodeProperty NAME         = NodeProperty.Create("molecule name");		// sketch.info

		public static NodeProperty PSEUDOATOMCODE = NodeProperty.Create("pseudoatom code");	// sketch.info
		public static NodeProperty ABBREVIATIONREPRESENTATIONTYPE = NodeProperty.Create("abbreviaton representation type");	// sketch.info
		public static NodeProperty SUPERATOMNAME = NodeProperty.Create("superatom name");	// sketch.info

		internal static string DimensionCode_2D = "2D";		// sketch.info, substances
		internal static string DimensionCode_3D = "3D";

		/// <summary>
		/// Alias holding the same NodeProperty instance as NAME, so reading or writing through
		/// either key touches the same stored property.
		/// </summary>
		public static NodeProperty MOLPROP_NAME = NAME;					

		//added to suport parsing the CTAB section of .mol and .rxn files to support customized labels in files used by other programs
		//for writing name (at line one) of connection tables.
		public static NodeProperty V3CTAB_NAME = NodeProperty.Create("ctab name");						

		//added to suport parsing the INITIAL section of .mol and .rxn files to support customized labels in files used by other programs
		//for writing initials (at line two)
		public static NodeProperty INITITIAL =  NodeProperty.Create("initial");

		//added to suport parsing the ORIGIN section of .mol and .rxn files
		public static NodeProperty ORIGIN =  NodeProperty.Create("origin");

		//added to suport parsing the COMMENTS section of .mol and .rxn files
		public static NodeProperty COMMENTS =  NodeProperty.Create("comments");

		//added to suport parsing the VERSION section of .mol and .rxn files
		public static NodeProperty VERSION =  NodeProperty.Create("version");

		//added to support the date string on line two of .rxn files
		public static NodeProperty DATE_STRING = NodeProperty.Create("rxn file date info");

		//Added 16Nov2006 to support a regno in line 2 of a .rxn file
		public static NodeProperty REGNO = NodeProperty.Create("reg number");

		//this name is confusing, it is a component number or a ctab number etc....
		public static NodeProperty COMPONENT_NUM = NodeProperty.Create("component number");
			
		//this is the name of an aggregate value which is added only if a count line specifies more than 0 R-group logics items
		public static NodeProperty RGROUP_NUM = NodeProperty.Create("mol rgroup number");
    
		//These are intenral mname strings used to indicate the value of the dimesional code
		public static NodeProperty DIMENSIONAL_CODE = NodeProperty.Create("dim code");

		public static NodeProperty ALIGNEDBONDS_FLAG			= NodeProperty.Create("aligned bonds");

		//these are counts line (set 2) properties children of the molecule
		public static NodeProperty RGROUP_LABELS_PRESENT_FLAG           = NodeProperty.Create("rg labels present");

		//these are counts line (set 3) properties children of the molecule
		public static NodeProperty MULTICOMPONENT_COMPOUNDS     = NodeProperty.Create("multicomponent compound flag");
		public static NodeProperty RING_CLOSURE					= NodeProperty.Create("ring closure flag");
		public static NodeProperty ISOTOPES						= NodeProperty.Create("isotopes flag");
		public static NodeProperty CHARGES						= NodeProperty.Create("charges flag");
		public static NodeProperty RADICALS						= NodeProperty.Create("radicals flag");
		public static NodeProperty SUBSTITUTION_ASDRAWN			= NodeProperty.Create("substitution as drawn flag");
		public static NodeProperty TAUTOMERS					= NodeProperty.Create("tautomers flag");
		public static NodeProperty SEPARATE_FRAGMENTS			= NodeProperty.Create("separate fragments flag");

		public static NodeProperty STEREO_SEARCH				= NodeProperty.Create("stereo search setting");
        
		private static readonly NodeProperty[] translProp =
		{
			Atom.OTYPE, ReactionArrow.OTYPE, ReactionPlus.OTYPE, Rgroup.OTYPE, NoStruct.OTYPE, 
			ReagentText.OTYPE, RgroupLogicItem.OTYPE, RgroupLogicInfo.OTYPE, MoleculeStereo.OTYPE, FragmentStereo.OTYPE,
			ChemObject.OTYPE_STEXT,	ChemText.OTYPE, StereoGroup.OTYPE,
			Sequence.OTYPE
		};

		private static string strRealBondVectorBondDelimiter = ",";

		#endregion

		/// <summary>
		/// Converts temporary display-setting data sgroups into properties on the objects they
		/// reference. The loop walks from the last index down, so if Destroy shrinks the list, the
		/// indices still to be visited are not shifted.
		/// </summary>
		public void RemoveTemporaryDataSgroupForSketchFeature()
		{
			ArrayList sgroups = this.Sgroups;
			if (sgroups != null)
			{
				for (int i = sgroups.Count - 1; i >= 0; i--)
				{
					Sgroup sgroup = sgroups[i] as Sgroup;
					// Only sgroups of type DAT are considered, compared case-insensitively. A DAT
					// sgroup whose field description matches none of the branches below is left in
					// place and not destroyed.
					if (String.Compare(sgroup.Type, "DAT", true) == 0)
					{
						if (String.Compare(sgroup.FieldDescription, "CALSARIX_DRAW_COLOR", true) == 0)
						{
							// Color goes to the atom children if there are any, otherwise to the
							// enclosing parent sgroup; bond children are not checked here because
							// bond color uses its own field name.
							ArrayList osos = sgroup.GetChildrenOfType(Atom.OTYPE);
							if (osos != null)
							{
								Color clr = ChemGraphicsObject.ParseFromString(sgroup.DataText);
								foreach (Atom os in osos)
								{
									os.PenColor = clr;
								}
							}
							else
							{
								Sgroup s = sgroup.GetParent(Sgroup.OTYPE) as Sgroup;
								if (s != null)
								{
									Color clr = ChemGraphicsObject.ParseFromString(sgroup.DataText);
									s.PenColor = clr;
								}
							}
							// The data sgroup is destroyed even when no target was found, so its
							// value is simply dropped in that case.
							sgroup.Destroy();
						}
						else if (String.Compare(sgroup.FieldDescription, "CALSARIX_DRAW_COLOR_BOND", true) == 0)
						{
							// Bond color has no parent-sgroup fallback; without bond children the
							// value is discarded.
							ArrayList osos = sgroup.GetChildrenOfType(Bond.OTYPE);
							if (osos != null)
							{
								Color clr = ChemGraphicsObject.ParseFromString(sgroup.DataText);
								foreach (Bond os in osos)
								{
									os.PenColor = clr;
								}
							}
							sgroup.Destroy();
						}
						else if (String.Compare(sgroup.FieldDescription, "CALSARIX_DRAW_THICKNESS", true) == 0)
						{
							ArrayList osos = sgroup.GetChildrenOfType(Bond.OTYPE);
							if (osos != null)
							{
								// byte.Parse throws a FormatException or OverflowException for
								// non-numeric text or values above 255, which stops processing of
								// the remaining sgroups.
								byte wth = byte.Parse(sgroup.DataText);
								foreach (Bond os in osos)
								{
									os.PenWidth = wth;
								}
							}
							else
							{
								Sgroup s = sgroup.GetParent(Sgroup.OTYPE) as Sgroup;
								if (s != null)
								{
									byte wth = byte.Parse(sgroup.DataText);
									s.PenWidth = wth;
								}
							}
							sgroup.Destroy();
						}
						else if (String.Compare(sgroup.FieldDescription, "CALSARIX_DRAW_ALTSTEREODISPLAY", true) == 0)
						{
							// Only the presence of this field matters; DataText is not read, and
							// every bond child gets AltStereoDisplay set to true.
							ArrayList osos = sgroup.GetChildrenOfType(Bond.OTYPE);
							if (osos != null)
							{
								foreach (Bond os in osos)
								{
									os.AltStereoDisplay = true;
								}
							}
							sgroup.Destroy();
						}
						else if (String.Compare(sgroup.FieldDescription, "CALSARIX_DRAW_FONTNAME", true) == 0)
						{
							// Font settings use a three-level fallback: atom children first, then
							// bond children, then the parent sgroup. The same order applies to
							// font size and font style below.
							ArrayList osos = sgroup.GetChildrenOfType(Atom.OTYPE);
							if (osos != null)
							{
								String fntName = sgroup.DataText;
								foreach (Atom os in osos)
								{
									os.SetProperty(ChemGraphicsObject.FONT_NAME, fntName);
								}
							}
							else
							{
								osos = sgroup.GetChildrenOfType(Bond.OTYPE);
								if (osos != null)
								{
									String fntName = sgroup.DataText;
									foreach (Bond os in osos)
									{
										os.SetProperty(ChemGraphicsObject.FONT_NAME, fntName);
									}
								}
								else
								{
									Sgroup s = sgroup.GetParent(Sgroup.OTYPE) as Sgroup;
									if (s != null)
									{
										String fntName = sgroup.DataText;
										s.SetProperty(ChemGraphicsObject.FONT_NAME, fntName);
									}
								}
							}
							sgroup.Destroy();
						}
						else if (String.Compare(sgroup.FieldDescription, "CALSARIX_DRAW_FONTSIZE", true) == 0)
						{
							ArrayList osos = sgroup.GetChildrenOfType(Atom.OTYPE);
							if (osos != null)
							{
								String size = sgroup.DataText;
								foreach (Atom os in osos)
								{
									// Int32.Parse is evaluated again for each atom and throws on
									// non-integer text.
									os.Size = Int32.Parse(size);
								}
							}
							else
							{
								osos = sgroup.GetChildrenOfType(Bond.OTYPE);
								if (osos != null)
								{
									String size = sgroup.DataText;
									foreach (Bond os in osos)
									{
										os.Size = Int32.Parse(size);
									}
								}
								else
								{
									Sgroup s = sgroup.GetParent(Sgroup.OTYPE) as Sgroup;
									if (s != null)
									{
										String size = sgroup.DataText;
										s.Size = Int32.Parse(size);
									}
								}
							}
							sgroup.Destroy();
						}
						else if (String.Compare(sgroup.FieldDescription, "CALSARIX_DRAW_FONTSTYLE", true) == 0)
						{
							ArrayList osos = sgroup.GetChildrenOfType(Atom.OTYPE);
							if (osos != null)
							{
								foreach (Atom os in osos)
								{
									// DataText must be exactly "B", "I" or "U" (case-sensitive),
									// so each sgroup sets one style flag. Any other value sets
									// nothing, but the sgroup is still destroyed.
									if ("B".Equals(sgroup.DataText))
									{
										os.SetProperty(ChemGraphicsObject.BOLD, true);
									}
									else if ("I".Equals(sgroup.DataText))
									{
										os.SetProperty(ChemGraphicsObject.ITALIC, true);
									}
									else if ("U".Equals(sgroup.DataText))
									{
										os.SetProperty(ChemGraphicsObject.UNDERLINE, true);
									}
								}
							}
							else
							{
								osos = sgroup.GetChildrenOfType(Bond.OTYPE);
								if (osos != null)
								{
									foreach (Bond os in osos)
									{
										if ("B".Equals(sgroup.DataText))
										{
											os.SetProperty(ChemGraphicsObject.BOLD, true);
										}
										else if ("I".Equals(sgroup.DataText))
										{
											os.SetProperty(ChemGraphicsObject.ITALIC, true);
										}
										else if ("U".Equals(sgroup.DataText))
										{
											os.SetProperty(ChemGraphicsObject.UNDERLINE, true);
										}
									}
								}
								else
								{
									Sgroup s = sgroup.GetParent(Sgroup.OTYPE) as Sgroup;
									if (s != null)
									{
										if ("B".Equals(sgroup.DataText))
										{
											s.SetProperty(ChemGraphicsObject.BOLD, true);
										}
										else if ("I".Equals(sgroup.DataText))
										{
											s.SetProperty(ChemGraphicsObject.ITALIC, true);
										}
										else if ("U".Equals(sgroup.DataText))
										{
											s.SetProperty(ChemGraphicsObject.UNDERLINE, true);
										}
									}
								}
							}
							sgroup.Destroy();
						}
						else if (String.Compare(sgroup.FieldDescription, "CALSARIX_DRAW_HPOS", true) == 0)
						{
							ArrayList oss = sgroup.GetChildrenOfType(Atom.OTYPE);
							if (oss != null)
							{
								int pos = 0;
								foreach (Atom os in oss)
								{
									// Text that cannot be parsed, or that parses to 0, leaves
									// HPosition unchanged. Any other integer is cast straight to
									// Atom.HPositionEnum without a range check, so text "2"
									// becomes (Atom.HPositionEnum)2.
									if (int.TryParse(sgroup.DataText, out pos) && pos != 0)
									{
										os.HPosition = (Atom.HPositionEnum)pos;
									}
								}
							}
							sgroup.Destroy();
						}
						else if (String.Compare(sgroup.FieldDescription, "CALSARIX_DRAW_HDIS", true) == 0)
						{
							ArrayList oss = sgroup.GetChildrenOfType(Atom.OTYPE);
							if (oss != null)
							{
								int dis = 0;
								foreach (Atom os in oss)
								{
									// Same rule as HPOS: an unparsable value or 0 leaves
									// DisplayHydrogens unchanged, and any other integer is cast to
									// Atom.HDisplayEnum.
									if (int.TryParse(sgroup.DataText, out dis) && dis != 0)
									{
										os.DisplayHydrogens = (Atom.HDisplayEnum)dis;
									}
								}
							}
							sgroup.Destroy();
						}
					}
				}
			}
		}

		/// <summary>
		/// Attaches obj to a DAT sgroup carrying fieldname and data, collected in dataSgs so one
		/// sgroup can be shared. For a non-Sgroup obj, an existing entry whose field and data match
		/// case-insensitively is reused. For example, two atoms given the same color string end up
		/// as children of one data sgroup.
		/// </summary>
		private void AddToData(ChemGraphicsObject obj, ArrayList dataSgs, String fieldname, String data)
		{
			bool added = false;
			if (!(obj is Sgroup))
			{
				foreach (Sgroup sgroup in dataSgs)
				{
					if (String.Compare(sgroup.FieldDescription, fieldname, true) == 0 &&
						String.Compare(sgroup.DataText, data, true) == 0)
					{
						sgroup.AddChild(obj);
						added = true;
						break;
					}
				}
			}
			if (!added)
			{
				// A new data sgroup always becomes a child of this molecule.
				Sgroup dataSgroup = new Sgroup();
				dataSgroup.Type = "DAT";
				dataSgroup.FieldDescription = fieldname;
				dataSgroup.DataText = data;
				dataSgroup.DataCoord = new Point3d();
				this.AddChild(dataSgroup);
				// When obj is itself an Sgroup, the data sgroup is nested under it, matching the
				// GetParent(Sgroup.OTYPE) lookup in RemoveTemporaryDataSgroupForSketchFeature. It
				// is not added to dataSgs, so it is never shared.
				if (obj is Sgroup)
				{
					obj.AddChild(dataSgroup);
				}
				else
				{
					dataSgroup.AddChild(obj);
					dataSgs.Add(dataSgroup);
				}
			}
		}

        /// <summary>
        /// Removes sketch texts with no visible content. Each text's RTF is loaded into a
        /// RichTextBox to get its plain text, and a text that is empty or whitespace after Trim is
        /// destroyed. The loop runs backwards so that removals do not shift the indices still to be
        /// visited.
        /// </summary>
        public void DeleteGhostTexts()
        {
            ArrayList gts = GetChildrenOfType(GraphicsSkText.OTYPE);
            if (gts != null && gts.Count > 0)
            {
                RichTextBox rt = new RichTextBox();
                for (int i = gts.Count - 1; i > -1; i--)
                {
                    GraphicsSkText gt = gts[i] as GraphicsSkText;
                    if (gt != null)
                    {
                        rt.Rtf = gt.rtf_text;
                        if (rt.Text.Trim().Length <= 0)
                        {
                            gt.Destroy();
                        }
                    }
                }
            }
        }

        #region Clean up rreaction plus and graphics arrows
        /// <summary>
        /// Returns true only when all of the following hold: the molecule is not a reaction; it has
        /// exactly one GraphicsLine; unless allowothergraphicsobjects is set, it has no child of
        /// any other graphics type; the line has a head at exactly one end (AtFirst or AtSecond);
        /// and the line is mostly horizontal.
        /// </summary>
        public bool CanConvertGraphicalArrowToChemicalArrow(bool allowothergraphicsobjects)
        {
            bool convert = false;
            if (!IsReaction())
            {
                ArrayList arrows = GetChildrenOfType(GraphicsLine.OTYPE);
                if (arrows != null && arrows.Count == 1)
                {
                    bool cvt = true;
                    if (!allowothergraphicsobjects)
                    {
                        foreach (NodeProperty np in GraphicsObject.AllGraphicsObjectTypes)
                        {
                            if (np != GraphicsLine.OTYPE && GetChild(np) != null)
                            {
                                cvt = false;
                                break;
                            }
                        }
                    }
                    if (cvt)
                    {
                        GraphicsLine arrow = arrows[0] as GraphicsLine;
                        ArrowDirType dir = arrow.ArrowDir;
                        Point3d c0 = arrow.Coords[0];
                        Point3d c1 = arrow.Coords[1];
                        Point3d v = Point3d.Vector(c0, c1);
                        // Mostly horizontal means |dx| > 2·|dy|, that is, under about 26.6 degrees
                        // from horizontal. For example, a vector (10, 4) passes because 10 > 8,
                        // while (10, 6) fails because 10 < 12.
                        convert = (dir == ArrowDirType.AtFirst || dir == ArrowDirType.AtSecond) && Math.Abs(v.x) > 2d * Math.Abs(v.y);
                    }
                }
            }
            return convert;
        }

        /// <summary>
        /// Applies the same tests as CanConvertGraphicalArrowToChemicalArrow and returns the new
        /// ReactionArrow, or null if nothing was converted.
        /// </summary>
        public ReactionArrow ConvertGraphicalArrowToChemicalArrow(bool allowothergraphicsobjects)
        {
            ReactionArrow arrw = null;
            if (!IsReaction())
            {
                ArrayList arrows = GetChildrenOfType(GraphicsLine.OTYPE);
                if (arrows != null && arrows.Count == 1)
                {
                    bool cvt = true;
                    if (!allowothergraphicsobjects)
                    {
                        foreach (NodeProperty np in GraphicsObject.AllGraphicsObjectTypes)
                        {
                            if (np != GraphicsLine.OTYPE && GetChild(np) != null)
                            {
                                cvt = false;
                                break;
                            }
                        }
                    }
                    if (cvt)
                    {
                        GraphicsLine arrow = arrows[0] as GraphicsLine;
                        ArrowDirType dir = arrow.ArrowDir;
                        Point3d c0 = arrow.Coords[0];
                        Point3d c1 = arrow.Coords[1];
                        Point3d v = Point3d.Vector(c0, c1);
                        if (Math.Abs(v.x) > 2d * Math.Abs(v.y))
                        {
                            // A head at the second end is normalized by swapping the endpoints and
                            // switching the direction to AtFirst. The head stays at the same
                            // physical point, which becomes StartCoordinate.
                            if (dir == ArrowDirType.AtSecond)
                            {
                                Point3d t = c0;
                                c0 = c1;
                                c1 = t;
                                if (dir == ArrowDirType.AtSecond)
                                {
                                    dir = ArrowDirType.AtFirst;
                                }
                            }
                            if (dir == ArrowDirType.AtFirst)
                            {
                                arrw = new ReactionArrow();
                                arrw.ArrowStyle = arrow.ArrowStyle;
                                arrw.ArrowDir = dir;
                                arrw.PenStyle = arrow.PenStyle;
                                // Arrow size and shaft spacing are set to fixed values instead of
                                // being copied from the graphics line; style, direction and pen
                                // style are copied.
                                arrw.ArrowSize = new ChemGraphicsObject.ArrowSizeStruct(5d, 10d);
                                arrw.ArrowShaftSpace = new ChemGraphicsObject.SizeStruct(5d);
                                arrw.StartCoordinate = c0;
                                arrw.EndCoordinate = c1;
                                // The new arrow is attached before the old line is detached, and
                                // the line's children are removed before the line itself leaves
                                // its parents.
                                AddChild(arrw);
                                arrow.RemoveAllChildren();
                                arrow.RemoveFromParents();
                            }
                        }
                    }
                }
            }
            return arrw;
        }
        #endregion

        /// <summary>
        /// Returns true at the first sgroup whose SuperatomClass starts with "MOD", that is flagged
        /// as mutation data, or that is recognised as a standard HELM amino acid. Null entries in
        /// the list are skipped.
        /// </summary>
        public bool HasHELMMonomers()
		{
			bool hasHELM = false;
			ArrayList sgroups = GetChildrenOfType(Sgroup.OTYPE);
			if (sgroups != null)
			{
				foreach (Sgroup sg in sgroups)
				{
					if (sg != null)
					{
						if (sg.SuperatomClass.StartsWith("MOD") || sg.IsMutationData)
						{
							hasHELM = true;
							break;
						}
						else if (sg.IsStandardHELMAminoAcids)
						{
							hasHELM = true;
							break;
						}
					}
				}
			}
			return hasHELM;
		}

		protected static String[] _sketchPorpertyNameList = {
			"ChemLabelFont",
			"ForeColor",
			"FillColor",
			"BondLineThickness",
			"HydrogenDisplayMode",
			"AtomValenceDisplay",
			"CarbonLabelDisplay",
			"TextBorder",
			"DashSpacing",
			"DoubleBondWidth",
			"WedgeWidth",
			"HighlightColor",
			"ColorAtomsByTypeInSketch",
			"ConfigLabelFont",
			"StandardBondLength",
			"DisplaySinCys",
			"RLabelAtOrCenter",
			"SLabelAtOrCenter",
			"RLabelAtAndCenter",
			"SLabelAtAndCenter",
			"RLabelAtAbsCenter",
			"SLabelAtAbsCenter"
	};
    }
}
