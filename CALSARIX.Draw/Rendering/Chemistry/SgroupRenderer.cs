/*
 * Turns structure groups (Sgroups) into canvas objects. ShouldRender filters out groups that
 * preferences, sequence view or contracted abbreviations hide, and GetCanvasObjects then picks a
 * drawing routine from the group's TYPE property. Bracket groups are drawn from two stored bracket
 * point lists. When those lists are incomplete, the helper made in PreRenderHook rebuilds them,
 * and one bracket is chosen to carry the type and connectivity labels. Superatom labels are styled
 * from a lazily loaded display-abbreviation XML file, which also refills the molecule renderer's
 * annotation patterns, and from template folders scanned on demand. Data group text is placed by
 * layout routines keyed to what the group covers, then stepped away from overlaps.
 */
using System;
using System.Collections;
using System.ComponentModel;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Xml;
using CALSARIX.Draw.Chemistry;
using CALSARIX.Draw.Chemistry.IO;
using CALSARIX.Draw.Nodes;
using CALSARIX.Draw.Renderer;
using Preferences = CALSARIX.Draw.Renderer.Preferences;
using CALSARIX.Draw.Utils;

namespace CALSARIX.Draw.Rendering.Chemistry
{
	/// This class has methods to draw and layout structures.
	[EditorBrowsable(EditorBrowsableState.Never)]
	internal class SgroupRenderer : ObjectRenderer 
	{
		// Hash table for pairs of abbreviations and bonds.
		internal Hashtable AbbrevLabelAndBonds;
		/// <summary>
		/// Serves two roles. It is the fallback bracket width in percent of bracket length, so 10
		/// gives hooks one tenth as long as the bracket. It is also the factor by which font sizes
		/// are multiplied before GetFontFamilyAndSize and divided by afterwards, in both the
		/// abbreviation and the data label size computations.
		/// </summary>
		internal const int DEFAULT_SGRBRACKET_WIDTH = 10;
		/// <summary>
		/// Style codes compared against Sgroup.BracketStyle. DrawCurvedOrSquaredSingleBracket draws
		/// no bracket line for a value that matches neither code, though it still adds the hidden
		/// highlight polygon when a UI is attached.
		/// </summary>
		internal const int SGROUP_BRACKETSTYLE_SQUARE = 0;
		internal const int SGROUP_BRACKETSTYLE_CURVED = 1;
		/// <summary>
		/// Stays null until PreRenderHook runs. DrawStandardSgroup dereferences it whenever a
		/// group's bracket point lists are missing or hold fewer than two points.
		/// </summary>
		private SgroupRendererHelper BracketHelper = null;
		/// <summary>
		/// Null until LoadAvailableAbbreviations has read the abbreviation file. While the file is
		/// missing it stays null, and DrawAbbrev retries the load for every collapsed superatom it
		/// draws.
		/// </summary>
		protected DisplayAbbreviationHelper _availableAbbreviations;
		/// <summary>
		/// Largest absolute y difference, in coordinate units rather than degrees, for which
		/// BondIsHorizontal reports a bond as horizontal. Ends at (0,0) and (100,15) count as
		/// horizontal; ends at (0,0) and (5,25) do not.
		/// </summary>
		protected double BOND_HORIZONTAL_TOLERANCE = 20d;

		private void InitBlock()
		{
			// Each renderer instance gets its own table, created by the constructor before any
			// drawing method can run.
			AbbrevLabelAndBonds = new Hashtable();
		}

		/// constructor.
		public SgroupRenderer() : base(Sgroup.OTYPE)
		{
			InitBlock();
		}

		/// <summary>
		/// Creates the bracket helper on the first call and reuses it afterwards, handing it this
		/// renderer. It has to have run before DrawStandardSgroup needs to rebuild bracket
		/// positions.
		/// </summary>
		public override void PreRenderHook()
		{
			if (BracketHelper == null)
			{
				BracketHelper = new SgroupRendererHelper(this);
			}
		}

		/// Determines wheter the Sgroup object must be rendered 
		/// or not depending on its properties.
		/// If the type of data sgroup is equal to CALSARIX_RESIDUE_ATTACHMENT_ORDER or
		/// CALSARIX_STARATOM_NAME, this node should not be rendered. Otherwise it should be rendered.
		public override bool ShouldRender(Node node)
		{
			// Any node other than an Sgroup is rejected here, so this renderer draws nothing for
			// it.
			Sgroup sgroup = node as Sgroup;
			if (sgroup == null)
			{
				return false;
			}
			else
			{
				// An expanded superatom has nothing left to draw but its bracket indicator, so it
				// is hidden when ShowAbbrevIndicator is off. This matches DrawAbbrev, which
				// returns an empty list for expanded groups in that case.
				if (sgroup.ExpandedFlag)
				{
					if (sgroup.Type.Equals(Sgroup.SUBTYPE_SUP) && !prefs.ShowAbbrevIndicator)
					{
						return false;
					}
				}

				// Sequence view counts as active when the molecule itself is set to SequenceView,
				// or when it has no own setting (None) and the preference is on and not
				// temporarily switched off. In that mode, groups that are, belong to or attach to
				// a sequence are hidden. So is a group whose first atom sits in a fragment holding
				// a sequence; only the first atom is examined.
				Molecule mol = this.molRenderer.Molecule;
				if (mol.SequenceView == Molecule.SequenceViewEnum.SequenceView ||
					(mol.SequenceView == Molecule.SequenceViewEnum.None &&
					prefs.ShowSequenceView && !prefs.TemporaryTurnOffSequenceView))
				{
					if (sgroup.IsSequenceAbbreviation() || sgroup.IsConnectedToSequence() || sgroup.IsInSequence())
						return false;

					else if (sgroup.AtomCount > 0)
					{
						//check if the first atom in atom list has sequenceparent
						Atom firstAtm = (sgroup.Atoms[0] as Atom);
						if (firstAtm != null && firstAtm.Fragment != null && firstAtm.Fragment.HasSequence())
							return false;
					}
				}

				// The TYPE string selects which rule set applies below. A type matching none of
				// the three branches, such as a standard bracket group, reaches the final return
				// of true once the checks above have passed.
				String type = node.GetStringProperty(Sgroup.TYPE);
				if (String.Intern(type) == String.Intern(Sgroup.SUBTYPE_SUP))
				{
					// Collapsed-superatom rules, tried in order: nested in a contracted
					// abbreviation; a collapsed leaving group while LeavingGroupDisplay is off; a
					// collapsed terminal group while DisplayTerminalGroupLocal is on; a collapsed
					// internal leaving group. HideAll hides the last case outright, and
					// HideHydrogenOnly hides it when IsInternalLeavingGroup(true) also holds. Any
					// other display mode keeps it visible.
					if (sgroup.AbbrevNestedInContractedAbbrev())
					{
						return false;
					}
					else if (!prefs.LeavingGroupDisplay && !sgroup.ExpandedFlag && sgroup.SuperatomClass.Equals(Sgroup.SUPERCLASS_LGRP))
					{
						return false;
					}
					else if (prefs.DisplayTerminalGroupLocal && !sgroup.ExpandedFlag && sgroup.IsTerminalGroup())
					{
						return false;
					}
					else if (sgroup.IsInternalLeavingGroup(false) && !sgroup.ExpandedFlag)
					{
						if (prefs.DisplayInternalGroup == Preferences.InternalGroupDisplayMode.HideAll)
						{
							return false;
						}
						else if (prefs.DisplayInternalGroup == Preferences.InternalGroupDisplayMode.HideHydrogenOnly &&
							sgroup.IsInternalLeavingGroup(true))
						{
							return false;
						}
					}
				}
				else if (String.Intern(type) == String.Intern(Sgroup.SUBTYPE_DATA))
				{
					// Data-group rules, in order: the global DataSGroupDisplay switch, internal
					// data, then PTM-prefixed text while the sequence-view preference is active.
					// The molecule's own SequenceView is not consulted for the PTM rule. The
					// field-description checks and the group's own DataRenderFlag follow.
					if (!prefs.DataSGroupDisplay)
					{
						return false;
					}
					else if (sgroup.IsInternalData)
					{
						return false;
					}
					else if (prefs.ShowSequenceView && !prefs.TemporaryTurnOffSequenceView &&
						sgroup.DataText.StartsWith("PTM"))
					{
						return false;
					}
					else
					{
						String fieldDescription = node.GetStringProperty(Sgroup.FIELDDESCRIPTION);

						// Membership in the two-entry list is tested with ArrayList.Contains, so
						// the match is exact and case-sensitive.
						if (DONT_RENDER_DATA_ARRAY.Contains(fieldDescription))
						{
							return false;
						} else if (fieldDescription.StartsWith("CALSARIX_DRAW_COLOR".Substring(0, 8))) {
							return false;
						} else if (string.Compare(fieldDescription, "SDRAW_ATOM_CONFIG", true) == 0 ||
							string.Compare(fieldDescription, "SDRAW_BOND_CONFIG", true) == 0) {
							return false;
						}

						// Checked last, so a group that passes every name filter can still be
						// suppressed by its own flag.
						if (!sgroup.DataRenderFlag)
						{
							return false;
						}
					}
				} else if (String.Intern(type) == String.Intern(Sgroup.SUBTYPE_LINKNODE))
				{
					// A link node is drawable only with an inside child holding at least one atom
					// and an outside child holding at least two atoms. It is also hidden when its
					// first inside atom lies in a contracted abbreviation. DrawLinknodeSgroup
					// indexes these lists without checks of its own and relies on this filter
					// having passed.
					ArrayList insideAtoms = null, outsideAtoms = null;
					if((sgroup.GetChild(InsideSgroup.OTYPE)) != null)
						insideAtoms = sgroup.GetChild(InsideSgroup.OTYPE).GetChildrenOfType(Atom.OTYPE);
					if((sgroup.GetChild(OutsideSgroup.OTYPE)) != null)
						outsideAtoms = sgroup.GetChild(OutsideSgroup.OTYPE).GetChildrenOfType(Atom.OTYPE);

					if(insideAtoms == null || outsideAtoms == null ||
						insideAtoms.Count < 1 || outsideAtoms.Count < 2 ||
						Sgroup.ObjectInContractedAbbrev((Atom)insideAtoms[0]))
						return false;
				}
			}
			return true;
		}

		/// Returns a list of CanvasObjects that render the superatom.
		public override System.Collections.Generic.List<CanvasObject> GetCanvasObjects(Node node)
		{
			System.Collections.Generic.List<CanvasObject> canvasObjects = null;

			Sgroup sgroup = (Sgroup)node;
			// Color.Empty means the group has no pen colour of its own, so the renderer's
			// foreground preference is used instead.
			Color drawColor = sgroup.PenColor;
			if (drawColor == Color.Empty)
				drawColor = this.molRenderer.prefs.ForeColor;

			// check highlight color
			HighlightInfo hinfo = node.GetParent(HighlightInfo.OTYPE) as HighlightInfo;
			// A highlight overrides the pen colour. The HighlightInfo's own colour is used first,
			// then the global highlight preference; when both are empty the pen colour stays.
			if (hinfo != null)
			{
				Color hc = hinfo.HighlightColor;
				if (hc == Color.Empty)
				{
					hc = prefs.HighlightColor;
				}
				if (hc != Color.Empty)
				{
					drawColor = hc;
				}
			}



			// The chosen routine's result is returned as is. DrawDataSgroup returns null for data
			// on sequence atoms while sequence view is on, so this method can return null rather
			// than an empty list.
			String type = node.GetStringProperty(Sgroup.TYPE);
			if (String.Intern(type) == String.Intern(Sgroup.SUBTYPE_SUP))
			{
				canvasObjects = DrawAbbrev(sgroup, drawColor);
			}
			else if (String.Intern(type) == String.Intern(Sgroup.SUBTYPE_DATA))
			{
				canvasObjects = DrawDataSgroup(sgroup, drawColor);
			}
			else if (String.Intern(type) == String.Intern(Sgroup.SUBTYPE_LINKNODE))
			{
				canvasObjects = DrawLinknodeSgroup(sgroup, drawColor);
			}
			else
			{
				canvasObjects = DrawStandardSgroup(sgroup, drawColor);
			}

			return canvasObjects;
		}
				

		/// Draw a standard bracket Sgroup.
		protected internal virtual System.Collections.Generic.List<CanvasObject> DrawStandardSgroup(Sgroup sgroup, Color drawColor)
		{
			// Leaving groups get an empty list and no bracket.
			var canvasObjCol = new System.Collections.Generic.List<CanvasObject>();
			//Set up definitions.
			if(sgroup.IsLeavingGroup()) 
				return canvasObjCol;

			ArrayList atoms = sgroup.Atoms;
			ArrayList bonds = sgroup.Bonds;

			// drawFlg turns false when a crossing bond's outer atom sits in a contracted
			// abbreviation, and the bond's inner atom has that same contracted super parent, so
			// both ends collapse into one label. The outer atom is atom 1 when the group holds
			// atom 0, otherwise atom 0.
			bool drawFlg = true;
			if (bonds != null)
			{
				foreach (Bond currBond in bonds)
				{
					Atom nonSgrAtom = sgroup.HasChild(currBond.GetAtom(0)) ? currBond.GetAtom(1) : currBond.GetAtom(0);
					if (Sgroup.ObjectInContractedAbbrev(nonSgrAtom))
					{
						Sgroup outsideAbbrevSgroup = currBond.GetOtherAtom(nonSgrAtom).GetContractedSuperParent();
						Sgroup insideAbbrevSgroup = nonSgrAtom.GetContractedSuperParent();
						if (outsideAbbrevSgroup == insideAbbrevSgroup)
						{
							drawFlg = false;
							break;
						}
					}	
				}

			}
			
			// The bracket is skipped when every atom lies in a contracted abbreviation, the group
			// has crossing bonds and drawFlg was cleared. An empty atom list leaves the
			// all-contracted flag true, so only the bond conditions decide then.
			if (atoms != null)
			{
				bool allAtomIsInContractedAbbrev = true;
				foreach (Atom atom in atoms)
				{
					if (!Sgroup.ObjectInContractedAbbrev(atom))
					{
						allAtomIsInContractedAbbrev = false;
						break;
					}
				}
				if (allAtomIsInContractedAbbrev && sgroup.BondCount > 0 && !drawFlg)
				{
					return canvasObjCol;
				}
			}

			// Each list needs at least two points; otherwise the helper recomputes the brackets
			// and stores them back on the group, and both lists are read again. Entry i of the
			// first list and entry i of the second list are the two ends of bracket i.
			ArrayList bracketPoints1 = sgroup.GetArrayListProperty(Sgroup.BRACKETPOINTLIST1);
			ArrayList bracketPoints2 = sgroup.GetArrayListProperty(Sgroup.BRACKETPOINTLIST2);
			if(bracketPoints1 == null || bracketPoints1.Count < 2 || bracketPoints2 == null || bracketPoints2.Count < 2)
			{
				BracketHelper.UpdateBracketsPosition(sgroup);
				bracketPoints1 = sgroup.GetArrayListProperty(Sgroup.BRACKETPOINTLIST1);
				bracketPoints2 = sgroup.GetArrayListProperty(Sgroup.BRACKETPOINTLIST2);	
			}			

			// brIdx1 will name the bracket whose points include the position upperRightPoint
			// settles on after TakeLowerRightPoint has seen them. It stays -1 when no bracket
			// point matches, and then no labels are drawn.
			Point3d upperRightPoint = new Point3d(System.Double.MinValue, 0);
			bool isStart = true;
			int brIdx1 = -1;

			Point3d p1 = default(Point3d), p2 = default(Point3d);
			if (bracketPoints1 != null)
			{
				// A zero or negative stored width falls back to 10 percent.
				int bracketWidth = sgroup.BracketWidth;
				if (bracketWidth <= 0)
				{
					bracketWidth = DEFAULT_SGRBRACKET_WIDTH; // set default
				}
				// With exactly two brackets, the pair is drawn as one CanvasBracketRect from
				// bracket 0 (p1 to p2) and bracket 1 (p3 to p4). The width is passed as a
				// fraction, so 10 becomes 0.1. brIdx1 becomes 0 or 1 depending on which bracket
				// holds the settled point.
				if (bracketPoints1.Count == 2 && bracketPoints2.Count == 2)
				{					
					p1 = bracketPoints1[0] as Point3d;
					p2 = bracketPoints2[0] as Point3d;
					Point3d p3 = bracketPoints1[1] as Point3d;
					Point3d p4 = bracketPoints2[1] as Point3d;					
					CanvasBracketRect cbr = new CanvasBracketRect(p1, p2, p4, p3, 
						bracketWidth / 100.0, drawColor, sgroup.BracketStyle == SgroupRenderer.SGROUP_BRACKETSTYLE_CURVED,
						sgroup.PenWidth, sgroup.PenStyle);
					cbr.Selectable = true;
					cbr.LineWidth = sgroup.PenWidth;
					cbr.LineStyle = sgroup.PenStyle;
					cbr.SelectionState = CanvasBracketRect.SELECTION_STATE.BOX_ONLY;
					cbr.CanvasLayer = MoleculeRenderer.SGROUP_LAYER;

					canvasObjCol.Add(cbr);

					//Save upper right point for placing label.
					upperRightPoint.TakeLowerRightPoint(p1);
					upperRightPoint.TakeLowerRightPoint(p2);
					upperRightPoint.TakeLowerRightPoint(p4);
					upperRightPoint.TakeLowerRightPoint(p3);
					if(upperRightPoint.Equals(p1) || upperRightPoint.Equals(p2))
					{
						brIdx1 = 0;
					}
					else if(upperRightPoint.Equals(p4) || upperRightPoint.Equals(p3))
					{
						brIdx1 = 1;
					}
				}
				else
				{
					// Any other count draws one bracket per entry. The second list is read with
					// the same index, so it is expected to be at least as long as the first.
					for (int i = 0; i < bracketPoints1.Count; i++)
					{
						p1 = VectorUtil.GetPoint3dFromArrayList(bracketPoints1, i);
						p2 = VectorUtil.GetPoint3dFromArrayList(bracketPoints2, i);
						int style = sgroup.BracketStyle;
						// draws the bracket.

						//Determine bracket width.
						double actualBracketWidth = CalcActualBracketWidthFromCoords(bracketWidth, p1, p2);					


						// Each hook end is first placed on one side of the bracket. It is moved to
						// the opposite side when it lands farther from the group centre than its
						// bracket end, so both hooks turn toward the centre. Hook length is the
						// bracket length times the width percentage.
						Point3d viewCenter = sgroup.GetCenterPosition();

						//Find perpendicular for p1-p2 line.
						Point3d p3 = Point3d.PerpPoint(p1, actualBracketWidth, p2);
						if(p1.Distancesq(viewCenter) < p3.Distancesq(viewCenter))
							p3 = Point3d.PerpPoint(p1, -actualBracketWidth, p2);


						//Find perpendicular for p2-p1 line.
						Point3d p4 = Point3d.PerpPoint(p2, -actualBracketWidth, p1);
						if(p2.Distancesq(viewCenter) < p4.Distancesq(viewCenter))
							p4 = Point3d.PerpPoint(p2, actualBracketWidth, p1);
						
						// The first bracket replaces the Double.MinValue seed with its p1 before
						// any comparison is made.
						if(isStart)
						{
							upperRightPoint.x = p1.x;
							upperRightPoint.y = p1.y;
							upperRightPoint.z = p1.z;
						}

						//Save upper right point for placing label.
						upperRightPoint.TakeLowerRightPoint(p1);
						upperRightPoint.TakeLowerRightPoint(p2);
						upperRightPoint.TakeLowerRightPoint(p3);
						upperRightPoint.TakeLowerRightPoint(p4);		
						// A later bracket whose points include the running point overwrites an
						// earlier match, so the last matching bracket is labelled.
						if(upperRightPoint.Equals(p1) || upperRightPoint.Equals(p2) ||
							upperRightPoint.Equals(p3) || upperRightPoint.Equals(p4))
						{
							brIdx1 = i;
						}

						canvasObjCol.AddRange(DrawCurvedOrSquaredSingleBracket(sgroup, p1, p2, p3, p4, style, drawColor));

						isStart = false;
					}// End of list processing.
				}
			}			

			// The chosen bracket's ends are read back from the lists; in the two-bracket case,
			// index 1 yields p3 and p4. Labels are drawn only when the first list has more than
			// one entry.
			if(brIdx1 >= 0)
			{
				p1 = VectorUtil.GetPoint3dFromArrayList(bracketPoints1, brIdx1);
				p2 = VectorUtil.GetPoint3dFromArrayList(bracketPoints2, brIdx1);

				//Draw labels.
				if (bracketPoints1.Count > 1)
				{
					canvasObjCol.AddRange(DrawLabels(sgroup, p1, p2, drawColor));
				}
			}
			
			return canvasObjCol;
		}

		/// <summary>
		/// Draws one bracket per outside atom. Each is positioned by Sgroup.GetBracketPositions
		/// between the first inside atom and that outside atom, with the first two returned points
		/// as its ends. Hook direction and label choice follow the same rules as the multi-bracket
		/// case of DrawStandardSgroup.
		/// </summary>
		protected internal virtual System.Collections.Generic.List<CanvasObject> DrawLinknodeSgroup(Sgroup sgroup, Color drawColor) 
		{
			var canvasObjCol = new System.Collections.Generic.List<CanvasObject>();

			ArrayList insideAtoms = null, outsideAtoms = null;
			if((sgroup.GetChild(InsideSgroup.OTYPE)) != null)
				insideAtoms = sgroup.GetChild(InsideSgroup.OTYPE).GetChildrenOfType(Atom.OTYPE);
			if((sgroup.GetChild(OutsideSgroup.OTYPE)) != null)
				outsideAtoms = sgroup.GetChild(OutsideSgroup.OTYPE).GetChildrenOfType(Atom.OTYPE);


			int bracketWidth;
			double actualBracketWidth;
			Point3d p1, p2, p3, p4;
			Point3d upperRightPoint = new Point3d();
			bool isStart = true;
			int brIdx1 = -1;
			// Only the first inside atom is used; further inside atoms do not change any bracket.
			Atom ia = (Atom)insideAtoms[0];
			Molecule mol = ia.Molecule;
			
			for(int i = 0; i < outsideAtoms.Count; i++)
			{
				Atom oa = (Atom)outsideAtoms[i];
				ArrayList bPos = Sgroup.GetBracketPositions(mol, ia, oa, sgroup);
				p1 = (Point3d)bPos[0];
				p2 = (Point3d)bPos[1];

				bracketWidth = sgroup.BracketWidth;
				if (bracketWidth <= 0)
				{
					// set default
					bracketWidth = DEFAULT_SGRBRACKET_WIDTH; 
				}

				int style = sgroup.BracketStyle;

				//Determine bracket width.
				actualBracketWidth = CalcActualBracketWidthFromCoords(bracketWidth, p1, p2);

				Point3d viewCenter = sgroup.GetCenterPosition();

				//Find perpendicular for p1-p2 line.
				p3 = Point3d.PerpPoint(p1, actualBracketWidth, p2);
				if(p1.Distancesq(viewCenter) < p3.Distancesq(viewCenter))
					p3 = Point3d.PerpPoint(p1, -actualBracketWidth, p2);


				//Find perpendicular for p2-p1 line.
				p4 = Point3d.PerpPoint(p2, -actualBracketWidth, p1);
				if(p2.Distancesq(viewCenter) < p4.Distancesq(viewCenter))
					p4 = Point3d.PerpPoint(p2, actualBracketWidth, p1);
						
				if(isStart)
				{
					upperRightPoint.x = p1.x;
					upperRightPoint.y = p1.y;
					upperRightPoint.z = p1.z;
				}

				//Save upper right point for placing label.
				upperRightPoint.TakeLowerRightPoint(p1);
				upperRightPoint.TakeLowerRightPoint(p2);
				upperRightPoint.TakeLowerRightPoint(p3);
				upperRightPoint.TakeLowerRightPoint(p4);		
				if(upperRightPoint.Equals(p1) || upperRightPoint.Equals(p2) ||
					upperRightPoint.Equals(p3) || upperRightPoint.Equals(p4))
				{
					brIdx1 = i;
				}

				canvasObjCol.AddRange(DrawCurvedOrSquaredSingleBracket(sgroup, p1, p2, p3, p4, style, drawColor));

				isStart = false;
			}

			// Bracket positions for the labelled outside atom are computed again rather than kept
			// from the loop.
			if(brIdx1 >= 0)
			{
				Atom oa = (Atom)outsideAtoms[brIdx1];
				ArrayList bPos = Sgroup.GetBracketPositions(mol, ia, oa, sgroup);
				canvasObjCol.AddRange(DrawLabels(sgroup, (Point3d)bPos[0], (Point3d)bPos[1], drawColor));
			}
			
			return canvasObjCol;
		}

		/// <summary>
		/// Places the type label and the connectivity label at the two ends of one bracket. Either
		/// label may be null and is then skipped, while an empty string still yields a text object.
		/// </summary>
		private System.Collections.Generic.List<CanvasObject> DrawLabels(Sgroup sgroup, Point3d p1, Point3d p2, Color drawColor)
		{
			var canvasObjCol = new System.Collections.Generic.List<CanvasObject>();
			//Draw text labels
			string typeStr = GetBracketTypeLabelStr(sgroup);
			string configStr = GetBracketConfigLabelStr(sgroup);

			// Mostly horizontal brackets (|dx| greater than |dy|) are reordered so p1 has the
			// larger x. The type label goes at p2 and the connectivity label at p1, both moved
			// along y by half the height between two corner points of a sample j text.
			Point3d v = Point3d.Vector(p1, p2);
			if(Math.Abs(v.x) > Math.Abs(v.y)) {
				if (p1.x < p2.x) 
				{
					Point3d temp = p1;
					p1 = p2;
					p2 = temp;
				}

				//Compute yShift for bracket text labels.
				double yShift;
				// The sample text uses the bracket font size, while the labels themselves are
				// drawn in the data font size.
				CanvasText cTextOneChar = new CanvasText(0, 0, prefs.SGroupBracketFontSize, molRenderer, "j", CanvasText.Center, prefs.ChemLabelFont.FontFamily, FontStyle.Regular, drawColor);
				yShift = (cTextOneChar.Points[2].y - cTextOneChar.Points[1].y)/2D;
				Point3d labelStrPoint = Point3d.Mid(p1, p2);

				// up or down for align horizontally
				Point3d center = sgroup.Coordinate;
				if (center == null)
				{
					center = sgroup.GetCenterPosition();
				}
				// The sign is +1 when Point3d.Vector from the group centre to the bracket midpoint
				// has a positive y, and -1 otherwise, equal y included. Both labels therefore
				// shift to the same side.
				double sign = (Point3d.Vector(center, labelStrPoint).y > 0) ? 1 : -1;

				if (typeStr != null)
				{
					canvasObjCol.Add(molRenderer.GetText(sgroup, this, p2.x, p2.y + (sign * yShift), prefs.SGroupDataFontSize, typeStr, CanvasText.VerticalCenter | CanvasText.Right, drawColor, null));					
				}
				if (configStr != null)
				{
					canvasObjCol.Add(molRenderer.GetText(sgroup, this, p1.x, p1.y + (sign * yShift), prefs.SGroupDataFontSize, configStr, CanvasText.VerticalCenter | CanvasText.Right, drawColor, null));					
				}
			}	
			else
			{

				// Mostly vertical brackets are reordered so p1 has the larger y. The type label
				// goes at p1 and the connectivity label at p2, both moved along x by the width
				// between two corner points of a sample j text.
				if (p1.y < p2.y) 
				{
					Point3d temp = p1;
					p1 = p2;
					p2 = temp;
				}
				
				//Compute xShift for bracket text labels.
				double xShift;
				CanvasText cTextOneChar = new CanvasText(0, 0, prefs.SGroupBracketFontSize, molRenderer, "j", CanvasText.Center, prefs.ChemLabelFont.FontFamily, FontStyle.Regular, drawColor);
				xShift = cTextOneChar.Points[1].x - cTextOneChar.Points[0].x;

				if (typeStr != null)
				{
					canvasObjCol.Add(molRenderer.GetText(sgroup, this, p1.x + xShift, p1.y, prefs.SGroupDataFontSize, typeStr, CanvasText.VerticalCenter | CanvasText.Right, drawColor, null));
				}
				if (configStr != null)
				{
					canvasObjCol.Add(molRenderer.GetText(sgroup, this, p2.x + xShift, p2.y, prefs.SGroupDataFontSize, configStr, CanvasText.VerticalCenter | CanvasText.Right, drawColor, null));
				}
			}
			return canvasObjCol;
		}

		protected internal virtual double CalcActualBracketWidthFromCoords(int iBracketWidth, Point3d p1, Point3d p2)
		{
			// Hook length is bracket length times percentage divided by 100, with 0 or less
			// replaced by 10. A bracket 50 units long with width 20 gets hooks of 10 units.
			double dist = p1.Distance(p2);
			double bw = iBracketWidth;
			if (bw <= 0)
			{
				bw = 10.0;
			}
			return dist * bw / 100.0;
		}
		/// Draw a single sgroup bracket.
		protected internal virtual System.Collections.Generic.List<CanvasObject> DrawCurvedOrSquaredSingleBracket(
			Sgroup sgroup, Point3d p1, Point3d p2, Point3d p3, Point3d p4, int style, Color drawColor)
		{
			// p1 and p2 are the bracket ends; p3 and p4 are the hook tips next to them.
			var canvasObjCol = new System.Collections.Generic.List<CanvasObject>();
			if (style == SgroupRenderer.SGROUP_BRACKETSTYLE_CURVED)
			{
				// (xShift, yShift) is p1 minus its hook tip. The quarter points p6 and p7 are
				// pulled a quarter of the hook depth toward the hook side, while midpoint p5 stays
				// on the p1-p2 line. With p1 (0,0), p2 (0,100) and p3 (10,0), this gives p6
				// (2.5,25), p5 (0,50) and p7 (2.5,75). Only p3 sets the offset; p4 enters only as
				// the end point.
				double xShift = p1.x - p3.x;
				double yShift = p1.y - p3.y;

				Point3d p5 = new Point3d();
				p5.x = p1.x + (p2.x - p1.x) / 2.0;
				p5.y = p1.y + (p2.y - p1.y) / 2.0;
				Point3d p6 = new Point3d();
				p6.x = p1.x + (p2.x - p1.x) / 4.0 - xShift / 4.0;
				p6.y = p1.y + (p2.y - p1.y) / 4.0 - yShift / 4.0;
				Point3d p7 = new Point3d();
				p7.x = p1.x + (p2.x - p1.x) * 3.0 / 4.0 - xShift / 4.0;
				p7.y = p1.y + (p2.y - p1.y) * 3.0 / 4.0 - yShift / 4.0;
				
				//Draw left bracket.				
				CanvasSpline laSpline = new CanvasSpline(drawColor);
				// The spline runs tip, quarter point, midpoint, three-quarter point, tip, giving a
				// bow that ends at the hook tips.
				laSpline.AddPoint(p3.x, p3.y);
				laSpline.AddPoint(p6.x, p6.y);
				laSpline.AddPoint(p5.x, p5.y);
				laSpline.AddPoint(p7.x, p7.y);
				laSpline.AddPoint(p4.x, p4.y);
				canvasObjCol.Add(laSpline);

			}
			else if (style == SgroupRenderer.SGROUP_BRACKETSTYLE_SQUARE)
			{

				//Draw left bracket.				
				CanvasLine laLine = new CanvasLine(drawColor);
				// Square style is a single polyline: hook, spine, hook.
				laLine.AddPoint(p3.x, p3.y);
				laLine.AddPoint(p1.x, p1.y);
				laLine.AddPoint(p2.x, p2.y);
				laLine.AddPoint(p4.x, p4.y);
				canvasObjCol.Add(laLine);


			}
			// With a UI attached, an invisible polygon is added as a band around the spine p1-p2.
			// It extends HighlightBorder times AverageBondLength along the normal on both sides,
			// and uses the line select mark and the Sgroup layer.
			if (AssociatedUI)
			{
				//draw highlight polygon for left bracket.
				var laPolyCanvasObj = new CanvasPolygon(Color.Empty, this.molRenderer.ContrastingColor);
				Point3d laNormalPt = Point3d.NormalToLine(p1.x, p1.y, p2.x, p2.y, prefs.HighlightBorder * AverageBondLength);
				
				laPolyCanvasObj.AddPoint(p1.x + laNormalPt.x, p1.y + laNormalPt.y);
				laPolyCanvasObj.AddPoint(p2.x + laNormalPt.x, p2.y + laNormalPt.y);
				laPolyCanvasObj.AddPoint(p2.x - laNormalPt.x, p2.y - laNormalPt.y);
				laPolyCanvasObj.AddPoint(p1.x - laNormalPt.x, p1.y - laNormalPt.y);
				laPolyCanvasObj.SelectMarkStyle = CanvasPolygon.SELECT_MARK_LINE;				
				laPolyCanvasObj.Visible = false;	
				laPolyCanvasObj.CanvasLayer = MoleculeRenderer.SGROUP_LAYER;
				canvasObjCol.Add(laPolyCanvasObj);
			}
			return canvasObjCol;
		}

		
		/// Calculate string for bracket type.
		protected internal virtual string GetBracketTypeLabelStr(Sgroup sgroup)
		{
			// Maps the group type to its bracket label. Generic groups and unrecognised types give
			// an empty string, which DrawLabels still turns into a text object.
			string sgClassStr = sgroup.GetStringProperty(Sgroup.TYPE);
			//Superatom.
			if (Sgroup.SUBTYPE_SUP.Equals(sgClassStr))
			{
				return sgroup.GetStringProperty(Sgroup.TEXT);
			}
			//SGroup repat unit
			else if (Sgroup.SRU.Equals(sgClassStr))
			{
				// Only an exactly empty TEXT becomes n; other text, such as a repeat count, is
				// shown as stored.
				string n = sgroup.GetStringProperty(Sgroup.TEXT);
				if (String.Empty.Equals(n))
				{
					return "n";
				}
				else
				{
					return n;
				}
			}
			//Monomer.
			else if (Sgroup.MON.Equals(sgClassStr))
			{
				return "mon";
			}
			//Mer.
			else if (Sgroup.MER.Equals(sgClassStr))
			{
				return "mer";
			}
			//Copolymer.
			else if (Sgroup.SUBTYPE_COP.Equals(sgClassStr))			
			{
				// Copolymer labels come from the subtype: alt, ran and blk for the three known
				// subtypes, and co for an empty or unrecognised one.
				string copStr = sgroup.GetStringProperty(Sgroup.SUBTYPE);
				if (String.Empty.Equals(copStr))
				{
					return "co";
				}
				else if (Sgroup.CO_SUBTYPE_ALT.Equals(copStr))
				{
					return "alt";
				}
				else if (Sgroup.CO_SUBTYPE_RAN.Equals(copStr))
				{
					return "ran";
				}
				else if (Sgroup.CO_SUBTYPE_BLO.Equals(copStr))
				{
					return "blk";
				}
				else 
				{
					return "co";
				}
			}
			//Crossed.
			else if (Sgroup.SUBTYPE_CRO.Equals(sgClassStr))
			{
				return "xl";
			}
			//Graft.
			else if (Sgroup.SUBTYPE_GRA.Equals(sgClassStr))
			{
				return "grf";
			}
			//Modified.
			else if (Sgroup.SUBTYPE_MOD.Equals(sgClassStr))
			{
				return "mod";
			}
			//Component (part of a mixture).
			else if (Sgroup.SUBTYPE_COM.Equals(sgClassStr))
			{
				// A positive component order is appended, so order 2 gives c2. A missing or
				// non-positive order gives plain c.
				if (sgroup.HasProperty(Sgroup.COMPONENTORDER))
				{
					int cOrder = sgroup.ComponentOrder;
					if (cOrder > 0)
					{
						return "c" + cOrder;
					}
				}
				return "c";
			}
			//Mixture.
			else if (Sgroup.SUBTYPE_MIX.Equals(sgClassStr))
			{
				return "mix";
			}
			//Formulation (set of mixtures, plus additional components).
			else if (Sgroup.SUBTYPE_FOR.Equals(sgClassStr))
			{
				return "f";
			}
			//Multiple group.
			else if (Sgroup.SUBTYPE_MUL.Equals(sgClassStr))
			{
				// A zero or negative multiplier with variable repeat text shows that text.
				// Otherwise the number is shown, so 3 gives 3, and 0 without repeat text gives 0.
				int multiplier = sgroup.MultGroupMultiplier;
				if ((multiplier <= 0) && (sgroup.MultGroupVariableRepeat.Length > 0))
				{
					return sgroup.MultGroupVariableRepeat;
				}
				else
				{
					return Convert.ToString(multiplier);
				}
			}
			//Generic Sgroup.
			else if (Sgroup.GEN.Equals(sgClassStr))
			{
				return String.Empty;
			}
			//Generic allenic.
			else if (Sgroup.ANY.Equals(sgClassStr))
			{
				return "anyp";
			}
			//Generic linknode.
            else if (Sgroup.SUBTYPE_LINKNODE.Equals(sgClassStr))
            {
				// The lower bound is raised to at least 1 before formatting, so min 0 and max 4
				// give (1 - 4).
				int maxLe = sgroup.LinkNodeMaxValue;
				int minLe = sgroup.LinkNodeMinValue;
				if(minLe < 1) // 'm' of link-node should be >= 1
				{
					minLe = 1;
				}

				return "(" + minLe + " - " + maxLe + ")";
	
            }
			else
			{
				return String.Empty;
			}
		}

		/// Calculate string for bracket configuration.
		protected internal virtual string GetBracketConfigLabelStr(Sgroup sgroup)
		{
			// Only repeat units, copolymers, crosslinks, grafts, modifications and the ANY type
			// get a connectivity label. Other types return null, which DrawLabels skips.
			string sgClassStr = sgroup.GetStringProperty(Sgroup.TYPE);

			//would be better if the item in this if need to have an atoms generating HT
			//in the atom list, and so for HH
			if(Sgroup.SRU.Equals(sgClassStr) ||
				Sgroup.SUBTYPE_COP.Equals(sgClassStr) ||
				Sgroup.SUBTYPE_CRO.Equals(sgClassStr) ||
				Sgroup.SUBTYPE_GRA.Equals(sgClassStr) ||
				Sgroup.SUBTYPE_MOD.Equals(sgClassStr) ||
				Sgroup.ANY.Equals(sgClassStr))
			{
				string connStr = sgroup.GetStringProperty(Sgroup.CONNECTIVITY);
				// Head-to-tail stays unlabelled unless AlwaysExplicitPolymerRepeatPattern asks for
				// ht. hh is shown for head-to-head, and eu is used both for EU and for any
				// unrecognised connectivity value.
				if (connStr.Equals(Sgroup.SUPERATOM_CONNECTIVITY_HT))
				{
					if (prefs.AlwaysExplicitPolymerRepeatPattern)
					{
						return "ht";
					}
					else
					{
						return null;
					}
				}
				else if (connStr.Equals(Sgroup.SUPERATOM_CONNECTIVITY_HH))
				{
					return "hh";
				}
				else if (connStr.Equals(Sgroup.SUPERATOM_CONNECTIVITY_EU))
				{
					return "eu";
				}
				else
				{
					return "eu";
				}
			}
			else
			{
				return null;
			}
		}

		/// Draw the polymer abbreviation.
		protected internal virtual System.Collections.Generic.List<CanvasObject> DrawAbbrev(Sgroup sgroup, Color drawColor) 
		{
			var canvasObjCol = new System.Collections.Generic.List<CanvasObject>();

			// check highlight color
			HighlightInfo hinfo = sgroup.GetParent(HighlightInfo.OTYPE) as HighlightInfo;
			// When the group itself is not highlighted, it borrows a highlight from its atoms. The
			// scan stops at the first highlighted atom. A highlighted bond that is not a child of
			// this group records its HighlightInfo but only ends the bond loop, so a later atom or
			// bond can replace it.
			if (hinfo == null) // check atom and bond highlight color when sgroup is not highlighted
			{
				ArrayList atomlist = sgroup.GetChildrenOfType(Atom.OTYPE);
				if (atomlist != null)
				{
					for (int i = 0, imax = atomlist.Count; i < imax; i++)
					{
						Atom atom = (Atom)atomlist[i];
						if (atom != null && atom.GetParent(HighlightInfo.OTYPE) != null)
						{
							hinfo = atom.GetParent(HighlightInfo.OTYPE) as HighlightInfo;
							break;
						}
						else
						{
							ArrayList bonds = atom.Bonds;
							if (bonds != null)
							{
								for (int j = 0, jmax = bonds.Count; j < jmax; j++)
								{
									Bond b = (Bond)bonds[j];
									if (b.GetParent(HighlightInfo.OTYPE) != null
										&& !b.HasParent(sgroup))
									{
										hinfo = b.GetParent(HighlightInfo.OTYPE) as HighlightInfo;
										break;
									}
								}
							}
						}
					}
				}

				// Unlike GetCanvasObjects, a borrowed highlight without its own colour leaves
				// drawColor unchanged. A found hinfo still blocks the abbreviation's configured
				// colour further down.
				if (hinfo != null)
				{
					Color hc = hinfo.HighlightColor;
					if (!hc.IsEmpty)
					{
						drawColor = hc;
					}
				}
			}

			string label = sgroup.GetStringProperty(Sgroup.TEXT);

			// check AA
			if (label == null || label.Length == 0)
			{
				// An unlabelled amino-acid superatom shows its pseudoatom code when three-letter
				// peptide display is on.
				if (sgroup.SuperatomClass.Equals(Sgroup.SUPERCLASS_AA) &&
					prefs.ThreeLetterPeptideDisplay && 
					sgroup.PseudoatomCode.Length > 0)
				{
					label = sgroup.PseudoatomCode;
				}
			}

			// LGRP should be ok with expanded abbreviation
			if (label.Length <= 0 && sgroup.SuperatomClass.Equals(Sgroup.SUPERCLASS_LGRP) && !sgroup.ExpandedFlag)
			{
				sgroup.ExpandedFlag = true;
			}


			//Only do something if we're not expanded.  If we are expanded, we just
			//want to draw some brackets
			if (!sgroup.ExpandedFlag)
			{
				// The first collapsed superatom drawn triggers the load; the annotation patterns
				// used further down come from the same file.
				if (_availableAbbreviations == null)
				{
					LoadAvailableAbbreviations();
				}
				DisplayAbbreviation da = null;

				// An empty label is shown as Unnamed and skips the abbreviation lookup, so da
				// stays null.
				if(label.Length <= 0)
				{
					label = "Unnamed";
				}
				else if (_availableAbbreviations != null)
				{
					da = _availableAbbreviations.GetAbbreviation(label);
				}


				//check if the abbreviation is horizontal to its bond.
				ArrayList bonds = sgroup.GetChildrenOfType(Bond.OTYPE);
				CanvasText text = null;


				Point3d basisCoord = sgroup.DataCoord;

				//used for deciding which direction to justify the text.  True means left justify
				//the text, false means right justify the text.
				bool singleBondLeftLabel = true;
				bool bondIsHorizontal = false;

				
				// Orientation is worked out only for zero or one bond. With one bond,
				// singleBondLeftLabel is cleared when the group's atom lies left of the other
				// atom. The exception is when that other atom belongs to a collapsed abbreviation
				// whose centre x is not greater than the group atom's x.
				if (bonds != null && bonds.Count <= 1)
				{
					for (int j = 0; j < bonds.Count; ++j)
					{
						Bond b = (Bond)bonds[j];
						Atom ourAtom;
						// The bond end that belongs to this group is taken as ours; atom 1 is used
						// when atom 0 does not belong.
						if (b.GetAtom(0).HasParent(sgroup))
						{
							ourAtom = b.GetAtom(0);
						}
						else
						{
							ourAtom = b.GetAtom(1);
						}
						Atom otherAtom = b.GetOtherAtom(ourAtom);
						if (otherAtom != null)
						{
							if (ourAtom.Xyz.x < otherAtom.Xyz.x)
							{
								Sgroup sg = otherAtom.GetAbbrevSgroupParent();
								if (sg != null && !sg.ExpandedFlag)
								{
									if (ourAtom.Xyz.x < sg.GetCenterPosition().x)
									{
										singleBondLeftLabel = false;
									}
								}
								else
								{
									singleBondLeftLabel = false;
								}
							}
						}
						bondIsHorizontal = BondIsHorizontal(b);
					}
				}


				// Without a DataCoord, nothing is drawn for a collapsed abbreviation, not even the
				// bounding box.
				if (basisCoord != null)
				{
					// Justification starts as left or right by bond side, and becomes centred when
					// there are no bonds or the single bond is vertical. With two or more bonds,
					// or no bond list, it stays left.
					int justify = MoleculeRenderer.LEFT_JUSTIFY_LABEL;
					if (!singleBondLeftLabel) 
					{
						justify = MoleculeRenderer.RIGHT_JUSTIFY_LABEL;
					}

					if (bonds != null && bonds.Count <= 1)
					{
						Bond singleBond = null;
						if (bonds.Count > 0)
						{
							singleBond = bonds[0] as Bond;
						}
						if (singleBond == null || singleBond.IsVertical())
						{
							justify = MoleculeRenderer.CENTER_JUSTIFY_LABEL;
						}
					}
					
					// A matching display abbreviation swaps in markup by justification. Centred
					// uses Markup; left prefers BondToRightMarkup and right prefers
					// BondToLeftMarkup, each falling back to Markup. In these three cases, plain
					// Markup is not applied to sequence abbreviations.
					if (da != null)
					{
						if (justify == MoleculeRenderer.CENTER_JUSTIFY_LABEL)
						{
							if (da.Markup != null && !sgroup.IsSequenceAbbreviation())
							{
								label = da.Markup;
							}
						}
						else if (justify == MoleculeRenderer.LEFT_JUSTIFY_LABEL)
						{
							if (da.BondToRightMarkup != null)
							{
								label = da.BondToRightMarkup;
							}
							else if (da.Markup != null && !sgroup.IsSequenceAbbreviation())
							{
								label = da.Markup;
							}
						}
						else if (justify == MoleculeRenderer.RIGHT_JUSTIFY_LABEL)
						{
							if (da.BondToLeftMarkup != null)
							{
								label = da.BondToLeftMarkup;
							}
							else if (da.Markup != null && !sgroup.IsSequenceAbbreviation())
							{
								label = da.Markup;
							}
						}
						else
						{
							if (da.Markup != null)
							{
								label = da.Markup;
							}
						}
						// The configured abbreviation colour is applied only when no highlight is
						// present, so a highlight colour is kept.
						if (hinfo == null)
						{
							if (da.Color != Color.Empty)
							{
								drawColor = da.Color;
							}
						}
					}

					//Sequence Editor : Modification marks need to be shown in red in the drawing window.
					if (sgroup.PenColor == Color.Empty && sgroup.IsSequenceAbbreviation()) 
					{
						if (sgroup.IsSequenceModified || (sgroup.RelatedSeqUnit != null && sgroup.RelatedSeqUnit.ModifiedFlag))
							drawColor = molRenderer.prefs.ModifiedSequenceColor;
					}

					// singleToken needs a non-empty label that holds no literal backslash-n
					// sequence, is not a personal template name, and is found in the template
					// sets. With no template path configured, IsAvailableInTemplateSets returns
					// false, so singleToken ends up false.
					bool singleToken = true;
					singleToken = ((label.Length > 0 && label.IndexOf("\\n") < 0));
					if (IsAnyUserTemplateDefined(label) || !IsAvailableInTemplateSets(label))
					{
						singleToken = false;
					}

					// A label rewritten by the renderer's annotation patterns has to be drawn as
					// complex text. Greek symbol replacement runs after that rewrite.
					bool useComplexText = false;
					if (molRenderer._annotationPatterns != null && molRenderer._annotationPatterns.Count > 0 && label.Length > 0) {
						string annotatedLabel = molRenderer.ChangeAnnotation(label);
						if (!annotatedLabel.Equals(label))
						{
							useComplexText = true;
							label = annotatedLabel;
						}
					}
					label = GreekAlphabet.ReplaceSymbolWithUnicode(label);

					int subscriptToBackup = -1;
					int subscriptIndex = label.IndexOf('^');
					int lenWithoutAnnotation = -1;
					// A caret marks an indent point. At the start of the label it forces left
					// justification, unless the label is right-justified against a horizontal
					// bond. Within the last two characters it forces right, unless left-justified
					// against a horizontal bond. Elsewhere, for non-horizontal bonds, the label is
					// left-justified and later shifted by the caret position.
					if (!prefs.IgnoreCaretOnAbbreviationName && label.IndexOf('^') >= 0)
					{
						//something ^subscript = left justify
						if (subscriptIndex == 0)
						{
							if (justify != MoleculeRenderer.RIGHT_JUSTIFY_LABEL || !bondIsHorizontal)
							{
								justify = MoleculeRenderer.LEFT_JUSTIFY_LABEL;
							}
						} // subscript something = right justify
						else if (subscriptIndex >= label.Length - 2)
						{
							if (justify != MoleculeRenderer.LEFT_JUSTIFY_LABEL || !bondIsHorizontal)
							{
								justify = MoleculeRenderer.RIGHT_JUSTIFY_LABEL;
							}
						} // something ^xa_subscript
						else if (!bondIsHorizontal)
						{
							//the annotations commarently are at the end of the abbreviation, so we need to
							//test more carefully for our indent position.
							lenWithoutAnnotation = this.LengthWithoutAnnotations(label);
							// For example, CH2^OH has its caret at 3 and a length without
							// annotations of 5, so subscriptToBackup is 3. TweakIndentation later
							// moves the text by three fifths of its measured width.
							subscriptToBackup = (subscriptIndex > lenWithoutAnnotation) ? lenWithoutAnnotation : subscriptIndex;

							if (subscriptIndex >= 0)
							{
								//left justify if the subscript defined.
								justify = MoleculeRenderer.LEFT_JUSTIFY_LABEL;
							}
						}
					}
					// Carets are removed here even when IgnoreCaretOnAbbreviationName is set.
					label = label.Replace("^", ""); //remove the indent char.
					// The font size is scaled by the factor of 10 before GetFontFamilyAndSize. The
					// group's own Size is passed instead when it is at least 0.0001.
					int size = (sgroup.SuperatomClass.Equals(Sgroup.SUPERCLASS_LGRP))
						? prefs.SGroupLeavingFontSize * SgroupRenderer.DEFAULT_SGRBRACKET_WIDTH
						: prefs.AbbreviationFontSize * SgroupRenderer.DEFAULT_SGRBRACKET_WIDTH;
					FontFamily ff = prefs.ChemLabelFont.FontFamily;

					sgroup.GetFontFamilyAndSize(ref ff, ref size, sgroup.Size < 0.0001 ? size : sgroup.Size);

					FontStyle fs = sgroup.GetFontStyle(prefs.ChemLabelFont.Style);

					// Without a display abbreviation, a single-token label that parses as a
					// formula for the molecule's periodic table, and does not start with chair, is
					// formatted as a formula. If no indent is pending, centred becomes left, and
					// right-justified labels are reversed unless the caret index equals the last
					// position.
					if (da == null)
					{
						if (singleToken && CanvasComplexText.IsChemicalFormula(label, sgroup.ParentMoleculePTable) &&
							!label.ToLower().StartsWith("chair"))
						{
							if (subscriptToBackup < 0)
							{
								if (justify == MoleculeRenderer.CENTER_JUSTIFY_LABEL)
								{
									justify = MoleculeRenderer.LEFT_JUSTIFY_LABEL;
								}
								else if (justify == MoleculeRenderer.RIGHT_JUSTIFY_LABEL && 
									subscriptIndex != (label.Length-1))
								{
									label = CanvasComplexText.ReverseChemicalFormula(label, sgroup.ParentMoleculePTable);
								}
							}
							if (sgroup.IsSequenceAbbreviation())
								label = CanvasComplexText.FormatAsChemicalFormula(label, true);
							else
								label = CanvasComplexText.FormatAsChemicalFormula(label);
							useComplexText = true;
						}						
						else if (subscriptToBackup < 0)
						{
							if (justify == MoleculeRenderer.CENTER_JUSTIFY_LABEL)
							{
								justify = MoleculeRenderer.LEFT_JUSTIFY_LABEL;
								useComplexText = true;
							}
							else if (justify == MoleculeRenderer.RIGHT_JUSTIFY_LABEL 
								&& !label.ToLower().StartsWith("chair")
								&& subscriptIndex < (label.Length-1)
								&& String.Compare(label.ToUpper(), label, false) != 0 //input label composed of all uppercase character can cause error, and the character can't be reversed anyway
								)
							{
								string newLabel = ReverseUnits(label);
								if (!label.Equals(newLabel))
								{
									label = newLabel;
									useComplexText = true;
								}
							}

							//is not all capital letters, i.e. "most likely" a chemical label
							//a label of all capital letters are probrably a special abbreviation
							//create some exceptions, too.
							if(singleToken && 
								label.IndexOfAny(checkInvalidCharArray) < 0 && //no special character
								!label.ToLower().StartsWith("chair")
								) 
							{
								string newLabel = string.Empty;
								if (sgroup.IsSequenceAbbreviation())
									newLabel = CanvasComplexText.FormatAsChemicalFormula(label, true);
								else
									newLabel = CanvasComplexText.FormatAsChemicalFormula(label);

								if (!newLabel.Equals(label))
								{
									label = newLabel;
									useComplexText = true;
								} 
							}
						}
					}
					//no subscript is set
					else if (subscriptToBackup < 0)
					{
						if (justify == MoleculeRenderer.CENTER_JUSTIFY_LABEL)
						{
							justify = MoleculeRenderer.LEFT_JUSTIFY_LABEL;
						}
					}

                    // Undoes the scaling by 10 with rounding: 90 becomes 9, while 125 becomes
                    // 12.5, which Math.Round's default to-even rounding turns into 12.
                    float tempDrawFontSize = (float)Math.Round(size / ((double)DEFAULT_SGRBRACKET_WIDTH));
					// Complex text is used for display abbreviations and for labels marked above;
					// otherwise plain text is used, centred for sequence abbreviations. The indent
					// shift applies only when subscriptToBackup is positive, which only the
					// mid-label caret case can set.
					if (da != null || useComplexText)
					{
						CanvasComplexText complexT = molRenderer.GetComplexText(sgroup, this, basisCoord.x, basisCoord.y, (float)tempDrawFontSize, label, justify, drawColor, null, fs, ff);						
						if (subscriptToBackup > 0)
						{
							TweakIndentation(complexT, lenWithoutAnnotation, subscriptToBackup);
						}
						complexT.Selectable = true;
						canvasObjCol.Add(complexT);
					}
					else
					{
						if (sgroup.IsSequenceAbbreviation())
						{
							justify = MoleculeRenderer.CENTER_JUSTIFY_LABEL; 
						}

						text = molRenderer.GetTextwithStyleAndFamily(sgroup, this, basisCoord.x, basisCoord.y, (float)tempDrawFontSize, label, justify, drawColor, null, fs, ff);
						if (subscriptToBackup > 0)
						{
							this.TweakIndentation(text, lenWithoutAnnotation, subscriptToBackup);
						}
						text.Selectable = true;
						canvasObjCol.Add(text);
						
					}

					// The invisible selection box is sized from the first canvas object, which
					// here is the label text.
					canvasObjCol = GenerateSgroupBoundingBoxforSup(canvasObjCol, sgroup);
				}
			}
			else if (prefs.ShowAbbrevIndicator)
			{
				// Expanded abbreviations are drawn as ordinary brackets when the indicator
				// preference is on; otherwise an empty list is returned.
				canvasObjCol.AddRange(this.DrawStandardSgroup(sgroup, drawColor));
			}
			return canvasObjCol;
		}

        /// <summary>
        /// Cached names of personal .mol templates. The getter rescans whenever the cache is empty,
        /// so an empty or missing folder is scanned again on every access.
        /// </summary>
        private System.Collections.Generic.List<string> _personalTemplates = new System.Collections.Generic.List<string>();

        private System.Collections.Generic.List<string> PersonalTemplates
        {
            get
            {
                if(_personalTemplates == null || _personalTemplates.Count == 0)
                {
                    _personalTemplates = GetTemplates(DrawUtil.PersonalTemplatesPathString);
                }

                return _personalTemplates;
            }
            set
            {
                _personalTemplates = value;
            }
        }

        private System.Collections.Generic.List<string> _templateSets = new System.Collections.Generic.List<string>();

        private System.Collections.Generic.List<string> TemplateSets
        {
            get
            {
                if (_templateSets == null || _templateSets.Count == 0)
                {
                    // The template sets folder name is appended directly to the personal templates
                    // path, and that folder is searched recursively.
                    _templateSets = GetTemplates(DrawUtil.PersonalTemplatesPathString + "Template Sets", false);
                }

                return _templateSets;
            }
            set
            {
                _templateSets = value;
            }
        }

        /// <summary>
        /// Returns .mol file names without extension, sorted; the personal folder is searched at
        /// its top level only. A missing folder, or an exception (which is logged), gives an empty
        /// list. Later lookups use List.Contains, so matches are exact and case-sensitive.
        /// </summary>
        private System.Collections.Generic.List<string> GetTemplates(string folderPath, bool IsPersonal = true)
        {
            System.Collections.Generic.List<string> templateNames = new System.Collections.Generic.List<string>();

            try
            {
                if (Directory.Exists(folderPath))
                {
                    string[] templates = null;

                    if (IsPersonal)
                    {
                        templates = ((from fi in new DirectoryInfo(folderPath).GetFiles("*.mol", SearchOption.TopDirectoryOnly)
                                      select Path.GetFileNameWithoutExtension(fi.Name)).ToArray());
                    }
                    else
                    {
                        templates = ((from fi in new DirectoryInfo(folderPath).GetFiles("*.mol", SearchOption.AllDirectories)
                                      select Path.GetFileNameWithoutExtension(fi.Name)).ToArray());
                    }

                    if (templates != null && templates.Length > 0)
                    {
                        templateNames = templates.ToList();
                        templateNames.Sort();
                    }
                }
            }
            catch (Exception ex)
            {
                Log.Error(ex);
            }

            return templateNames;
        }

        private bool IsAnyUserTemplateDefined(string text)
        {
            // Returns false when no personal template path is set; otherwise returns true only for
            // an exact name in the personal template list.
            if (!string.IsNullOrEmpty(DrawUtil.PersonalTemplatesPathString))
            {
                try
                {
                    var ptList = PersonalTemplates;
         
                    if (ptList != null && ptList.Count > 0 && ptList.Contains(text))
                    {
                        return true;
                    }
                }
                catch
                {
                    return false;
                }
            }

            return false;
        }

        private bool IsAvailableInTemplateSets(string text)
        {
            // Same test against the template sets. With no path configured it returns false, which
            // DrawAbbrev treats as not being a single token.
            if (!string.IsNullOrEmpty(DrawUtil.PersonalTemplatesPathString))
            {
                try
                {
                    var ptList = TemplateSets;

                    if (ptList != null && ptList.Count > 0 && ptList.Contains(text))
                    {
                        return true;
                    }
                }
                catch
                {
                    return false;
                }
            }

            return false;

        }


        protected string ReverseUnits(string toReverse)
		{
			// Splits the label before each upper-case letter outside parentheses and reverses the
			// order of the pieces. CH2OH becomes HOH2C, and C(O)OH becomes HOC(O). A character
			// other than a letter, digit or parenthesis, a stray closing parenthesis, or an
			// unclosed one leaves the input unchanged. Null or empty input is returned as is.
			string result = toReverse;
			int parenLevel = 0;
			if (result != null && result.Length > 0)
			{
				ArrayList units = new ArrayList();
				string unit = "";
				foreach (char c in toReverse)
				{
					if (!char.IsLetterOrDigit(c) && c != '(' && c != ')')
					{
						//can't reverse, since the string already has some
						//symbols in it
						parenLevel = 999;
						break;
					}
					else
					{
						if (c == '(')
						{
							parenLevel++;
						}
						else if (c == ')')
						{
							parenLevel--;
							//unbalanced!!
							if (parenLevel < 0)
							{
								break;
							}
						}
						if (parenLevel == 0 && char.IsUpper(c))
						{
							if (unit.Length > 0)
							{
								// Units are inserted at the front, so the list already holds them
								// in reverse order. The last unit, still held in unit, is placed
								// first when the result is assembled.
								units.Insert(0, unit);
							}
							unit = c.ToString();
						}
						else
						{
							unit += c.ToString();
						}
					}
				}
				if (parenLevel == 0)
				{
					result = unit;
					if (units.Count > 0)
					{
						foreach (string s in units)
						{
							result += s;
                        }
					}
				}
			}
			return result;
		}

		/// Shift the canvas text a bit to the right, to compensate
		/// for the subscript
		protected void TweakIndentation(CanvasPolygon cp, int length, int indent)
		{
			// Moves the text along x by minus indent/length of the span between its first two
			// corner points. Nothing happens unless indent is positive and smaller than length. A
			// span of 50 with length 5 and indent 3 gives a shift of 30.
			if (indent > 0 && (cp != null) && length > indent)
			{
				double unitwidth = (cp.Points[1].x - cp.Points[0].x)/length;
				double shiftby = unitwidth*indent;
				cp.Translate(-shiftby, 0.0);
			}
		}

		/// Determine how many characters there are before any annotations.
		protected int LengthWithoutAnnotations(string text)
		{
			// Strips every begin and end marker of the renderer's annotation patterns, then the
			// carets, and counts what is left. With no patterns, only carets are removed.
			string result = text;
			if (result != null && result.Length > 0 && molRenderer._annotationPatterns != null)
			{
				foreach (MoleculeRenderer.AnnotationPattern ap in molRenderer._annotationPatterns)
				{
					if (ap.BeginAnnotation != null && ap.BeginAnnotation.Length > 0 
						&& result.IndexOf(ap.BeginAnnotation) >= 0)
					{
						result = result.Replace(ap.BeginAnnotation, "");
					}
					if (ap.EndAnnotation != null && ap.EndAnnotation.Length > 0 
						&& result.IndexOf(ap.EndAnnotation) >= 0)
					{
						result = result.Replace(ap.EndAnnotation, "");
					}
				}
			}
			result = result.Replace("^", "");
			if (result == null)
			{
				return 0;
			}
			else
			{
				return result.Length;
			}
		}

		/// Is this bond horizontal 
		protected bool BondIsHorizontal(Bond b)
		{
			bool result = false;
			Atom a1 = b.GetAtom(0);
			Atom a2 = b.GetAtom(1);
			if (a1 != null && a2 != null)
			{
				Point3d xyz1 = a1.Xyz;
				Point3d xyz2 = a2.Xyz;
				// A bond end inside a contracted abbreviation is measured at that abbreviation's
				// DataCoord, the point where DrawAbbrev anchors its label. A missing atom or
				// coordinate gives false.
				Sgroup testSgroup = a1.GetContractedSuperParent();
				Sgroup testSgroup2 = a2.GetContractedSuperParent();
				if (testSgroup != null)
				{
					xyz1 = testSgroup.DataCoord;
				}
				if (testSgroup2 != null)
				{
					xyz2 = testSgroup2.DataCoord;
				}
				if (xyz1 != null && xyz2 != null)
				{
					//this puts our comparison between 0 and 90 degrees.
					Point3d compare = Point3d.Vector(xyz1, xyz2);
					if (compare.y < BOND_HORIZONTAL_TOLERANCE && compare.y > -BOND_HORIZONTAL_TOLERANCE)
					{
						result = true;
					}
				}
			}
			return result;
		}
		protected internal virtual System.Collections.Generic.List<CanvasObject> DrawDataSgroup(Sgroup sgroup, Color drawColor) 
		{
			var canvasObjCol = new System.Collections.Generic.List<CanvasObject>();

			//Set up definitions
			bool relativeFlg = sgroup.DataRelativePlacementFlag;
			// originalPos records whether a stored coordinate existed; origCoords is replaced by
			// the origin when none did.
			Point3d origCoords = (Point3d) sgroup.GetProperty(Sgroup.DATACOORD);
			Point3d originalPos = origCoords;
			if (origCoords == null)
			{
				origCoords = new Point3d();
			}

			// The text is built as tag, operator, value. Operator < and value 5 with tag a give a
			// = < 5; an operator of none is left out.
			String dataOp = sgroup.GetStringProperty(Sgroup.DATAOPERATOR);
			string str = sgroup.GetStringProperty(Sgroup.DATATEXT);
			if (dataOp != null && !dataOp.Equals("none"))
			{
				//if operator not none, add it to the text, before rendering
				str = dataOp + " " + str;
			}
			// greek chars
			str = GreekAlphabet.ReplaceSymbolWithUnicode(str);

			String dataTagChar = sgroup.GetStringProperty(Sgroup.DATATAGCHAR);
			if (dataTagChar.Length > 0)
			{
				str = dataTagChar + " = " + str;
			}

			// Data on an atom that belongs to a sequence is not drawn in sequence view, and null
			// is returned rather than an empty list.
			if (prefs.ShowSequenceView && !prefs.TemporaryTurnOffSequenceView &&
				sgroup.AtomCount > 0 && ((sgroup.Atoms[0] as Atom).GetSequenceParent() != null))
				return null;


			bool bTweak = false;
			// With auto layout, field descriptions ending in COEFFICIENT or CHARGE (all upper or
			// all lower case), or containing RADICAL, are prefixed with that name. Such a group
			// with absolute placement is switched on the model to relative placement at the
			// origin.
			if (prefs.DataSGroupAutoLayout)
			{
				String fieldName = sgroup.GetStringProperty(Sgroup.FIELDDESCRIPTION);
				String coefficientName = "COEFFICIENT";
				String chargeName = "CHARGE";
				String radicalName = "RADICAL";
				if (fieldName.EndsWith(coefficientName) || fieldName.EndsWith(coefficientName.ToLower()))
				{
					str = coefficientName + " = " + str;
					bTweak = true;
				}
				else if (fieldName.EndsWith(chargeName) || fieldName.EndsWith(chargeName.ToLower()))
				{
					str = chargeName + " = " + str;
					bTweak = true;
				}
				else if (fieldName.IndexOf(radicalName) >= 0 ||
					fieldName.IndexOf(radicalName.ToLower()) >= 0)
				{
					str = radicalName + " = " + str;
					bTweak = true;
				}
				if (bTweak && (!relativeFlg))
				{
					sgroup.DataRelativePlacementFlag = true;
					sgroup.SetProperty(Sgroup.DATACOORD, new Point3d(0, 0, 0));
					origCoords = (Point3d) sgroup.GetProperty(Sgroup.DATACOORD);
					relativeFlg = true;
				}
			}


			if (str != null)
			{
				// The layout result becomes the text anchor. For relative placement other than
				// AttachmentInfo, it is moved a further 90 units along x.
				origCoords = getLayoutPosition(sgroup, origCoords, bTweak, relativeFlg, originalPos);

				if (sgroup.FieldDescription != "AttachmentInfo" && sgroup.DataRelativePlacementFlag)
				{
					origCoords.x = origCoords.x + 90;
				}

				CanvasText x;

				// The size goes through the same round trip by a factor of 10 as abbreviation
				// labels, here without rounding, and is then scaled to the standard bond length.
				// Half of the resulting size is the step used to clear collisions.
				int size = prefs.SGroupDataFontSize*SgroupRenderer.DEFAULT_SGRBRACKET_WIDTH;
				FontFamily ff = prefs.ChemLabelFont.FontFamily;
				sgroup.GetFontFamilyAndSize(ref ff, ref size, sgroup.Size < 0.0001 ? size : sgroup.Size);

				FontStyle fs = sgroup.GetFontStyle(prefs.ChemLabelFont.Style);				

                float tFontSize = (float)(size / 10D);
                if(sgroup != null)
                    tFontSize = sgroup.ScaleFontToBondLength(tFontSize, prefs.StandardBondLength);

                float realSize = tFontSize / 2;

				x = molRenderer.GetTextwithStyleAndFamily(sgroup, this, origCoords.x, origCoords.y, tFontSize, str, CanvasText.VerticalCenter | CanvasText.Right, drawColor, null, fs, ff);

				x.Selectable = true;

				// Manually adjust for collisions and/or atoms and/or bonds under the layoutposition
				//should consider labels by both graphics attribute and text content
				// When "Auto Layout for Data SGoups" option is checked, DATA Sgroup is not moved if data displaied
				//            on an atom or a bond.
				if (prefs.DataSGroupAutoLayout || sgroup.FieldDescription == "AttachmentInfo")
				{
					// While a relatively placed text overlaps a visible object, the text and the
					// group's stored DataCoord move by minus one step in y. After 30 steps, both
					// move back by 30 steps, returning to where they started, and the loop stops.
					int step = 0;
					while (relativeFlg && (molRenderer.FindVisibleObjectsIntersecting(x) != null))
					{
						if (step >= 30)
						{
							x.Translate(0, 30 * realSize);
                            sgroup.DataCoord.Translate(0, 30 * realSize);
							break;
						}
						x.Translate(0, (-1) * realSize);
                        sgroup.DataCoord.Translate(0, (-1) * realSize);
						step++;
						
					}
				}

				canvasObjCol.Add(x);
				// The hidden selection box covers the text, the first object in the list.
				canvasObjCol = GenerateSgroupBoundingBox(canvasObjCol);
			}
			return canvasObjCol;
		}
		private Point3d getLayoutPosition(Sgroup sgroup, Point3d pos, bool special, bool bRelative, Point3d originalPos) 
		{
			// Chooses the anchor for a data group's text. A residue-mutation group sits relative
			// to its first atom's abbreviation: 0.12 less in x and one atom size more in y than
			// that abbreviation's DataCoord. The atom size is the atom's Size divided by 10 and by
			// POINTS_PER_OBJECT_UNIT, or the atom label font size divided by
			// POINTS_PER_OBJECT_UNIT.
			if(sgroup.FieldDescription.Equals("CALSARIX_RESIDUE_MUTATION") && sgroup.AtomCount > 0)
			{
				Atom firstAtom = sgroup.Atoms[0] as Atom;
				Sgroup superPar = firstAtom.GetAbbrevSgroupParent();
				double atomSize = 0.0;
				if (firstAtom.Size > 0)
				{
					atomSize = (firstAtom.Size / SgroupRenderer.DEFAULT_SGRBRACKET_WIDTH)/SkcWriter.POINTS_PER_OBJECT_UNIT;
				}
				else
				{
					atomSize = (prefs.AtomLabelFontSize / SkcWriter.POINTS_PER_OBJECT_UNIT);
				}
				
				if (superPar != null)
				{
					Point3d superLoc = superPar.DataCoord;
					return (new Point3d(superLoc.x - 0.12, superLoc.y + atomSize));
				}
			}

			// With auto layout, a group that is special, lacks a placement-flag property, or is
			// relative is laid out by Layout. It starts from the origin when pos is zero and is
			// otherwise offset by pos, except that a special absolute group still starts at the
			// origin. Any other case falls through to return pos unchanged.
			if(prefs.DataSGroupAutoLayout)
			{
				if(((pos == null) || (pos.x == 0 && pos.y == 0)) && 
					((special) || (sgroup.GetProperty(Sgroup.DATARELATIVEPLACEMENTFLAG) == null) || (bRelative)))
				{
					return(Layout(sgroup, 0, 0, special));
				}
				else if( (pos != null) &&					
					(pos.x != 0 || pos.y != 0) &&
					((special) || (sgroup.GetProperty(Sgroup.DATARELATIVEPLACEMENTFLAG) == null) || (bRelative)))
				{
					Point3d hax;
					if (special && !bRelative)
					{
						hax = Layout(sgroup, 0, 0, special);
					}
					else
					{
						hax = Layout(sgroup, pos.x, pos.y, special);
					}
					return hax;
				}
			}
			else
			{
				#region position not aotu layout
				// Without auto layout, only relative groups or groups with no stored coordinate
				// are placed here, and pos acts as an offset. A single atom, bond or sub-group
				// child uses LayoutDataWithSingleChild, and a group inside exactly one parent
				// group sits above that parent's brackets. Anything else, including a single
				// fragment child, is centred on its atoms.
				if (bRelative || (originalPos == null))
				{
					
					System.Collections.ArrayList childrenList = GetSgroupChildren(sgroup);
					if (childrenList.Count == 1)  //has just 1 child, this reduces some of the crazy graph import error
					{

						ChemObject o = (ChemObject)childrenList[0];
						if (o is Atom)
						{		
							return LayoutDataWithSingleChild(sgroup, pos.x, pos.y, childrenList);
						}
						else if (o is Bond)
						{
							return LayoutDataWithSingleChild(sgroup, pos.x, pos.y, childrenList);
						}
						else if (o is Sgroup)
						{
							return LayoutDataWithSingleChild(sgroup, pos.x, pos.y, childrenList);
						}						
					}
					System.Collections.ArrayList parentList = 
						sgroup.GetParentsOfType(Sgroup.OTYPE);
					if (parentList != null && parentList.Count == 1) 
						//this sgroup apply to a sgroup, and just a sgroup, e.g. s can apply to A, B, C, D at the same time, but we only handle when it apply to 1 sgourp
					{
						Sgroup parentSgroup = parentList[0] as Sgroup;
						molRenderer.ValidateFoundationObject(parentSgroup);
						// pos is key to change pos
						Point3d parentPoint = GetDecentPositionForDataSgroupOfSgroup(parentSgroup);
						parentPoint.x = parentPoint.x + pos.x;
						parentPoint.y = parentPoint.y + pos.y;
						return parentPoint;
					}
					Point3d pointxxx = getCenterPointOfChildren(sgroup);
					pointxxx.x = pointxxx.x + pos.x;
					pointxxx.y = pointxxx.y + pos.y;
					return pointxxx;					
				}
				#endregion
			}
			return pos;
		}

		private Point3d GetDecentPositionForDataSgroupOfSgroup(Sgroup sg)
		{
			// Centres x over both bracket lists and places y above the highest bracket point by a
			// fifth of the brackets' height. Brackets spanning x 10 to 50 and y 0 to 100 give (30,
			// 120). A group without brackets uses its DataCoord if it is an abbreviation,
			// otherwise the origin.
			Point3d pos = new Point3d();
			if (sg.BracketPointList1 != null) //general or superatom
			{
				double MinX = double.MaxValue;
				double MaxX = double.MinValue;
				double MaxY = double.MinValue;
				double MinY = double.MaxValue;

				foreach (Point3d p in sg.BracketPointList1)
				{
					if (p.x < MinX)
					{
						MinX = p.x;
					}
					if (p.x > MaxX)
					{
						MaxX = p.x;
					}
					if (p.y > MaxY)
					{
						MaxY = p.y;
					}
					if (p.y < MinY)
					{
						MinY = p.y;
					}
				}
				foreach (Point3d pp in sg.BracketPointList2)
				{
					if (pp.x < MinX)
					{
						MinX = pp.x;
					}
					if (pp.x > MaxX)
					{
						MaxX = pp.x;
					}
					if (pp.y > MaxY)
					{
						MaxY = pp.y;
					}
					if (pp.y < MinY)
					{
						MinY = pp.y;
					}
				}

				//decide by two bracket lines
				pos.x = (MinX + MaxX) / 2;
				pos.y = MaxY + ((MaxY - MinY) * 0.2);

			}
			else if (sg.IsAbbreviation())
			{
				return sg.DataCoord;
			}
			return pos;
		}

		private Point3d getCenterPointOfChildren(Sgroup sgroup) 
		{
			// Averages the distinct atoms that are named directly, sit at either end of a child
			// bond, or lie inside a child fragment. Duplicates are dropped with
			// ArrayList.Contains, and with no atoms the result is the origin.
			System.Collections.ArrayList al = sgroup.GetChildrenOfType(Atom.OTYPE); // get the atoms in the data sgroups
			if (al == null) al = new System.Collections.ArrayList();
			System.Collections.ArrayList bl = sgroup.GetChildrenOfType(Bond.OTYPE); // get the bonds in the data sgroups
			if (bl != null)
			{
				foreach (Bond b in bl)
				{
					if (!al.Contains(b.GetAtom(0)))
						al.Add(b.GetAtom(0));
					if (!al.Contains(b.GetAtom(1)))
						al.Add(b.GetAtom(1));
				}
			}
			System.Collections.ArrayList frl = sgroup.GetChildrenOfType(Fragment.OTYPE); // get the fragments in the data sgroup
			if (frl != null)
			{
				foreach (object o in frl)
				{
					System.Collections.ArrayList fragmentAtoms = ((Fragment)o).GetChildrenOfType(Atom.OTYPE);
					if (fragmentAtoms != null)
					{
						foreach (Atom atom in fragmentAtoms)
						{
							if(!al.Contains(atom))
								al.Add(atom);
						}
					}
				}
			}
			Point3d centroid = new Point3d();
			if (al != null && al.Count > 0)
			{
				int count = al.Count;
				for (int i = 0; i < count; i++)
				{
					Atom atm = (Atom)al[i];
					centroid.Add(atm.Xyz);
				}
				centroid.Scale(1 / (double)count);
			}
			return centroid;
		}

		private System.Collections.ArrayList GetSgroupChildren(Sgroup sgroup)
		{
			// Lists the group's children with bonds first, leaving an atom out when one of its
			// bonds is already listed; fragments and sub-groups follow. A group of atoms A and B
			// plus bond A-B yields just the bond, which callers then treat as a single bond child.
			System.Collections.ArrayList childAtoms = sgroup.GetChildrenOfType(Atom.OTYPE);
			System.Collections.ArrayList childBonds = sgroup.GetChildrenOfType(Bond.OTYPE);
			System.Collections.ArrayList childFragments = sgroup.GetChildrenOfType(Fragment.OTYPE);
			System.Collections.ArrayList childSgroups = sgroup.GetChildrenOfType(Sgroup.OTYPE);
			System.Collections.ArrayList retVal = new System.Collections.ArrayList();
			//the below attaches the data to the first bond, if not atom bonds exist
			if (childBonds != null)
			{
				for (int i2 = 0, n = childBonds.Count; i2 < n; i2++)
				{
					if (retVal.IndexOf(childBonds[i2]) < 0)
					{
						retVal.Add(childBonds[i2]);
					}
				}
			}
			if (childAtoms != null)
			{
				for (int c = 0, n2 = childAtoms.Count; c < n2; c++)
				{
					Atom atom = (Atom)childAtoms[c];
					if (atom != null)
					{
						System.Collections.ArrayList bonds = atom.Bonds;
						bool testBond = false;
						if (bonds != null)
						{
							for (int j = 0, m = bonds.Count; j < m; j++)
							{
								Bond bond = (Bond)bonds[j];
								if (retVal.IndexOf(bond) >= 0)
								{
									testBond = true;
									break;
								}
							}
						}
						if ((retVal.IndexOf(atom) < 0) && !testBond)
						{
							retVal.Add(atom);
						}
					}
				}
			}
			if (childFragments != null)
			{
				for (int c = 0, n2 = childFragments.Count; c < n2; c++)
				{
					if (retVal.IndexOf(childFragments[c]) < 0)
					{
						retVal.Add(childFragments[c]);
					}
				}
			}
			if (childSgroups != null)
			{
				for (int c = 0, n2 = childSgroups.Count; c < n2; c++)
				{
					if (retVal.IndexOf(childSgroups[c]) < 0)
					{
						retVal.Add(childSgroups[c]);
					}
				}
			}
			return retVal;
		}

		/// This function lays data sgroups with a single child -- which
		/// can be an atom, a bond or an sgroup.
		private Point3d LayoutDataWithSingleChild(Sgroup sgroup, double posX, double posY, System.Collections.ArrayList children)
		{
			Point3d Layout = new Point3d();
			// sgrWidth converts the data font size to object units and scales every offset below.
			// posX and posY are added at the end, except for a sub-group child, where they are
			// overwritten first.
			double sgrWidth = this.prefs.SGroupDataFontSize /
				SkcWriter.POINTS_PER_OBJECT_UNIT;
			if (children.Count == 1) // has just one sgroup
			{
				ChemObject o = (ChemObject)children[0];
				// the below is a duplicate of the other stuff, but in a
				// little more computationally efficient form that states this
				// is the objective.
				if (o is Atom) // here the data sgroup is connected to an atom
				{
					Point3d atmPos = ((Atom)o).Xyz;
					System.Collections.ArrayList bonds = ((Atom)o).Bonds;
					// With a tag character, the text anchors on the atom itself.
					if (sgroup.DataTagChar.Length > 0)
					{
						Layout.x = atmPos.x;
						Layout.y = atmPos.y;
					}
					else if (bonds != null && bonds.Count > 0)
					{
						// Otherwise the label goes into the widest gap between the atom's bonds.
						// Neighbour angles are measured against a reference point 5 units along +y
						// and sorted, and the gap after the last angle wraps around by 360. The
						// angles are in degrees, as the PI/180 conversion implies.
						double[] angs = new double[bonds.Count];
						for (int i = 0, n = bonds.Count; i < n; i++)
						{
							Atom otherAtom = ((Bond)bonds[i]).GetOtherAtom((Atom)o);
							if (otherAtom != null)
							{
								Point3d otherAtomPos = otherAtom.Xyz;
								Point3d temp1 = new Point3d(atmPos.x,
									atmPos.y + 5);
								Point3d temp2 = new Point3d(atmPos.x,
									atmPos.y, 1.0);
								double ang = atmPos.Angle(otherAtomPos,
									temp1, temp2);
								angs[i] = ang;
							}
						}
						//sort the angles to work around whether something draws
						//either clockwise or counterclocks.
						for (int i = 0, n = bonds.Count; i < n; i++)
						{
							for (int j = i + 1; j < n; j++)
							{
								if (angs[i] > angs[j])
								{
									double temp = angs[i];
									angs[i] = angs[j];
									angs[j] = temp;
								}
							}
						}
						// now we have a list of bond angles in order, find the biggest
						// difference
						double difference = 0;
						int index = 0;
						for (int i = 0, n = bonds.Count; i < n; i++)
						{
							double testDif = 0;
							if (i == (bonds.Count - 1))
							{
								testDif = (angs[0] + 360) - angs[i];
							}
							else
							{
								testDif = angs[i + 1] - angs[i];
							}
							if (testDif > difference)
							{
								difference = testDif;
								index = i;
							}
						}
						// The anchor lies on the bisector of the widest gap, half a width out in y
						// and a full width in x. Bonds at 0 and 120 give gaps of 120 and 240, so
						// the bisector is at 240. Then y is cos 240 times w/2, or -0.25w, and x is
						// negative, so it is recomputed with the wider radius.
						double ang2 = angs[index] + (difference / 2);
						double y = Math.Cos((ang2 * Math.PI) / 180) * (sgrWidth / 2);
						double x = Math.Sin((ang2 * Math.PI) / 180) * sgrWidth;
						// Leftward labels get room for their text: 2 widths, or 1.5 plus 0.6 per
						// character for data text of two or more characters. For example, 4
						// characters give 3.9 widths.
						if (x < 0)
						{
							double xWidth = sgrWidth * 2;
							if (sgroup.Type.Equals(Sgroup.SUBTYPE_DATA) && sgroup.DataText != null && sgroup.DataText.Length > 1)
							{
								xWidth = sgrWidth * (1.5 + sgroup.DataText.Length * 0.6);
							}
							x = Math.Sin((ang2 * Math.PI) / 180) * xWidth;
						}
						// A displayed mapping number and an atom number each push the label 1.6
						// times farther out, or 2.56 times with both.
						if (((Atom)o).HasProperty(Atom.ATOMATOMMAPPINGNUMBER) && this.prefs.AtomAtomDisplayMode != Preferences.AtomAtomMappingDisplayMode.Off)
						{
							x *= 1.6;
							y *= 1.6;
						}
						if (((Atom)o).HasProperty(Atom.NUMBER))
						{
							x *= 1.6;
							y *= 1.6;
						}
						Layout.x = atmPos.x + x;
						Layout.y = atmPos.y + y;
					}
					else
					{
						// An atom without bonds gets its text at the left edge minus 2 widths and
						// the bottom edge minus 1 width of its first canvas object. Without such
						// an object, the text goes 2.5 widths and 1.5 widths off the atom
						// position.
						Atom atmPos2 = (Atom)o;
						molRenderer.ValidateFoundationObject(atmPos2);
						CanvasObject canObj = molRenderer.GetFirstCanvasObjectForNode(atmPos2);
						BoundingBox bbox = (canObj != null)? canObj.BBox: null;
						if (bbox != null)
						{
							Layout.x = bbox.Left - 2 * sgrWidth;
							Layout.y = bbox.Bottom - sgrWidth;
						}
						else
						{
							Layout.x = atmPos.x - (2.5f * sgrWidth);
							Layout.y = atmPos.y - (sgrWidth * 1.5f);
						}
					}
				}
				else if (o is Bond) // the data sgroup is connected to a bond
				{
					// A tag character triples the width used for the bond offsets.
					if (sgroup.DataTagChar.Length > 0)
					{
						sgrWidth *= 3;
					}
					//determine the position.
					Atom atm1 = ((Bond)o).GetAtom(0);
					Atom atm2 = ((Bond)o).GetAtom(1);
					Point3d pos1 = atm1.Xyz;
					Point3d pos2 = atm2.Xyz;
					//get the midpoint of the bond.
					double xAv = (pos1.x + pos2.x) / 2;
					double yAv = (pos1.y + pos2.y) / 2;
					//determine the slope, and draw in the quad appropriate
					//to the slope.
					double slope = ((pos1.y - pos2.y) / (pos1.x - pos2.x));
					// A vertical bond gets the y difference divided by 0.00001 as its slope, and a
					// horizontal bond gets 0.00001, landing it in the near-horizontal band. The
					// bands are |slope| below 0.2, 0.2 to 0.7, -0.2 to -0.7, and -0.7 or less.
					// Everything else, including slopes of 0.7 and above, sits half a width right
					// of the bond midpoint.
					if (pos1.x == pos2.x)
					{
						slope = ((pos1.y - pos2.y) / .00001);
					}
					if (pos1.y == pos2.y)
					{
						slope = .00001;
					}
					if ((slope < .2 && slope > 0) || (slope > -.2 && slope < 0))
					{
						// put it somewhere between 355-5 degrees
						Layout.x = xAv - (sgrWidth * .5);
						Layout.y = yAv + (sgrWidth * 1);
					}
					else if (slope >= .2 && slope < .7)
					{
						//between 30-60 degrees
						Layout.x = xAv + (sgrWidth * .5);
						Layout.y = yAv - (sgrWidth * .5);
					}
					else if (slope <= -.2 && slope > -.7)
					{
						//between -30 and -60 degrees
						Layout.x = xAv + (sgrWidth * .5);
						Layout.y = yAv + (sgrWidth * .5);
					}
					else if (slope <= -.7)
					{
						//if the slope's current sign is negative
						//between -60 and -90 degrees
						Layout.x = xAv + (sgrWidth * .5);
						Layout.y = yAv + (sgrWidth * 1);
					}
					else
					{
						//give up, put it right in the middle of the bond.
						Layout.x = xAv + (sgrWidth * .5);
						Layout.y = yAv;
					}
				}
				else if (o is Sgroup)// the data sgroup is connected to an sgroup
				{
					// For a sub-group child, x is the centre of both bracket lists, and y lies
					// above the highest point by a tenth of |MinY + MaxY|, so y from 0 to 100
					// gives 110. These values replace posX and posY instead of adding to them.
					double MinX = double.MaxValue;
					double MaxX = double.MinValue;
					double MinY = double.MaxValue;
					double MaxY = double.MinValue;

					Sgroup s = (Sgroup)o;
					foreach (Point3d p in s.BracketPointList1)
					{
						if (p.x < MinX)
						{
							MinX = p.x;
						}
						if (p.x > MaxX)
						{
							MaxX = p.x;
						}
						if (p.y < MinY)
						{
							MinY = p.y;
						}
						if (p.y > MaxY)
						{
							MaxY = p.y;
						}
					}
					foreach (Point3d p in s.BracketPointList2)
					{
						if (p.x < MinX)
						{
							MinX = p.x;
						}
						if (p.x > MaxX)
						{
							MaxX = p.x;
						}
						if (p.y < MinY)
						{
							MinY = p.y;
						}
						if (p.y > MaxY)
						{
							MaxY = p.y;
						}
					}

					posX = (MinX + MaxX) / 2;
					posY = MaxY + Math.Abs((MinY + MaxY) / 10);
				}
			}
			Layout.x += posX;
			Layout.y += posY;
			return Layout;
		}

		/// Used to create the data sgroup part that we're not smart enough to
		/// create.  The basic gyst of what this does is to figure out
		/// where the data should go based on what is attached to it, and in relation
		/// to it's current position.
		internal virtual Point3d Layout(Sgroup sgroup, double posX, double posY, bool special) 
		{
			// Fallback placement for data groups, based on GetSgroupChildren. A single child,
			// unless the group is special, goes to LayoutDataWithSingleChild for atoms and bonds.
			// A fragment uses the smallest x and smallest y of its atoms, taken separately, and a
			// sub-group uses its first bracket point; both are shifted by -2S in x and y.
			Point3d Layout = new Point3d();
			System.Collections.ArrayList al = GetSgroupChildren(sgroup);

			Sgroup parent = (Sgroup)sgroup.GetParent(Sgroup.OTYPE);
			// S is the atom label font size in object units.
			float S = (float)(this.prefs.AtomLabelFontSize / SkcWriter.POINTS_PER_OBJECT_UNIT);
			if (al.Count == 1 && !special)
			{
				Node o = (Node)al[0];
				if (o is Atom)
				{
					//atomic numbers, charges, isotopes, etc and dot-structures
					return LayoutDataWithSingleChild(sgroup, posX, posY, al);
				}
				else if (o is Bond)
				{
					return LayoutDataWithSingleChild(sgroup, posX, posY, al);
				}
				else if (o is Fragment)
				{
					System.Collections.ArrayList atoms = o.GetChildrenOfType(Atom.OTYPE);
					if (atoms != null)
					{
						for (int i = atoms.Count, j = 0; j < i; j++)
						{
							Atom atom = (Atom)atoms[j];
							if (j == 0)
							{
								Layout.x = atom.Xyz.x;
								Layout.y = atom.Xyz.y;
							}
							if (Layout.x > atom.Xyz.x)
							{
								Layout.x = atom.Xyz.x;
							}
							if (Layout.y > atom.Xyz.y)
							{
								Layout.y = atom.Xyz.y;
							}
						}
					}
					Layout.Translate((-S) * 2, (-S) * 2);
				}
				else if (o is Sgroup)
				{

					Point3d p = VectorUtil.GetPoint3dFromArrayList(o.GetArrayListProperty(Sgroup.BRACKETPOINTLIST1), 0);
					Layout.x = p.x;
					Layout.y = p.y;
					Layout.Translate((-S) * 2, (-S) * 2);
				}
			}
			else if ((al.Count > 1 || special))
			{
				// Several children, or a special group, collect the distinct fragments they belong
				// to and track the minimum corner over those fragments' atoms. The (-S, -2S) shift
				// is applied after each fragment, and later fragments are compared against the
				// shifted point, so the result depends on the number and order of fragments.
				System.Collections.ArrayList fragmentsList = new System.Collections.ArrayList();
				for (int fLoop = 0, fn = al.Count; fLoop < fn; fLoop++)
				{
					Node o2 = (Node)al[fLoop];
					if (o2 is Fragment)
					{
						if (fragmentsList.IndexOf(o2) < 0)
						{
							fragmentsList.Add(o2);
						}
					}
					else //find the fragment of this o2 and exam if it had been added to the fragmentList
					{
						Fragment testFragment = (Fragment)o2.GetParent(Fragment.OTYPE);
						if (testFragment != null)
						{
							if (fragmentsList.IndexOf(testFragment) < 0)
							{
								fragmentsList.Add(testFragment);
							}
						}
					}
				}

				for (int fLoop = 0, fn = fragmentsList.Count; fLoop < fn; fLoop++)
				{
					Fragment tmpFrag = (Fragment)fragmentsList[fLoop];
					if (tmpFrag != null)
					{
						System.Collections.ArrayList atoms = tmpFrag.GetChildrenOfType(Atom.OTYPE);
						if (atoms != null)
						{
							for (int i = atoms.Count, j = 0; j < i; j++)
							{
								Atom atom = (Atom)atoms[j];
								if (fLoop == 0 && j == 0)
								{
									Layout.x = atom.Xyz.x;
									Layout.y = atom.Xyz.y;
								}
								if (Layout.x > atom.Xyz.x)
								{
									Layout.x = atom.Xyz.x;
								}
								if (Layout.y > atom.Xyz.y)
								{
									Layout.y = atom.Xyz.y;
								}
							}
							Layout.Translate(-S, -2 * S);
						}
					}
				}

			}
			else
			{
				//find the sgroups parent, and determine the things position 
				//compared to its parents.
				if (parent != null)
				{
					// With no children, the text goes near the parent group's brackets. x is the
					// smallest x in the first list, and y is the larger y of the last bracket's
					// two ends, shifted by -sgrWidth. Missing bracket lists return the origin
					// without the pos offset; no parent gives the origin plus pos.
					ArrayList bList = parent.GetArrayListProperty(Sgroup.BRACKETPOINTLIST1);
					ArrayList bList2 = parent.GetArrayListProperty(Sgroup.BRACKETPOINTLIST2);

					double sgrWidth = prefs.SGroupDataFontSize / SkcWriter.POINTS_PER_OBJECT_UNIT;
					if (bList == null || bList2 == null)
					{
						return Layout;
					}
					else
					{
						//find the upper left.
						for (int i = 0; i < bList.Count; i++)
						{
							Point3d p1 = VectorUtil.GetPoint3dFromArrayList(bList, i);
							Point3d p2 = VectorUtil.GetPoint3dFromArrayList(bList2, i);
							if (i == 0)
							{
								Layout.x = p1.x;
								Layout.y = p1.y;
							}
							if (p1.y >= p2.y)
							{
								Layout.y = p1.y;
							}
							else
							{
								Layout.y = p2.y;
							}
							if (Layout.x > p1.x)
							{
								Layout.x = p1.x;
							}
						}
						Layout.Translate(0, -sgrWidth);
					}
				}
			}
			Layout.x += posX;
			Layout.y += posY;
			return Layout;
		}

		/// Find the middle spot for the atoms, except in the case
		/// of things with bonds, and in that case we average the
		/// positions of the first atom.
		internal virtual Point3d AverageBasisAtomPos(Sgroup sgroup)
		{
			// Averages the child atoms plus both ends of every child bond, without removing
			// repeats. An atom that is listed and also sits on a listed bond counts twice, so atom
			// A with bond A-B gives (2A + B) / 3. With no atoms, the origin is returned.
			Point3d Layout = new Point3d();
			System.Collections.ArrayList al = sgroup.GetChildrenOfType(Atom.OTYPE);
			System.Collections.ArrayList bl = sgroup.GetChildrenOfType(Bond.OTYPE);
			if (bl != null)
			{
				if (al == null)
				{
					al = new System.Collections.ArrayList();
				}
				for ( int i = 0, n = bl.Count; i < n; ++i)
				{
					Bond bond = (Bond)bl[i];
					al.Add(bond.GetAtom(0));
					al.Add(bond.GetAtom(1));
				}
			}
			if (al != null)
			{
				int count = al.Count;
				if (count > 0)
				{
					for (int i = 0; i < count; i++)
					{
						Atom atm = (Atom)al[i];
						Layout.Add(atm.Xyz);
					}
					Layout.x /= count;
					Layout.y /= count;
					Layout.z /= count;
				}
			}
			return Layout;
		}
		protected internal virtual System.Collections.Generic.List<CanvasObject> GenerateSgroupBoundingBox(System.Collections.Generic.List<CanvasObject> v)
		{
			// Appends an invisible, selectable rectangle on the Sgroup layer. It spans the points
			// of the first canvas object only, with no margin, so later objects in the list do not
			// widen it.
			if (v != null)
			{
				Point3d ul = new Point3d(Double.PositiveInfinity);
				Point3d lr = new Point3d(Double.NegativeInfinity);
				if (v.Count > 0)
				{
					CanvasObject o = v[0];
					for (int j = 0; j < o.Points.Length; j++)
					{
						Point3d pt = o.Points[j];
						ul.Min(pt);
						lr.Max(pt);
					}
				}

				double buffer = 0;

				CanvasRectangle d = new CanvasRectangle(
					ul.x - buffer, ul.y - buffer, lr.x + buffer, lr.y + buffer,
					Color.Empty, this.molRenderer.ContrastingColor);
				d.Selectable = true;
				d.Visible = false;				
				d.CanvasLayer = MoleculeRenderer.SGROUP_LAYER;

				v.Add(d);
			}
			return v;
		}

		protected internal virtual System.Collections.Generic.List<CanvasObject> GenerateSgroupBoundingBoxforSup(System.Collections.Generic.List<CanvasObject> v, Sgroup sg)
		{
			// Same box as for data groups, but given the box select mark for superatom labels.
			if (v != null)
			{
				Point3d ul = new Point3d(Double.PositiveInfinity);
				Point3d lr = new Point3d(Double.NegativeInfinity);
				if (v.Count > 0)
				{
					CanvasObject o = v[0];
					for (int j = 0; j < o.Points.Length; j++)
					{
						Point3d pt = o.Points[j];
						ul.Min(pt);
						lr.Max(pt);
					}
				}

				CanvasRectangle d = new CanvasRectangle(
					ul.x, ul.y, lr.x,  lr.y,
					Color.Empty, this.molRenderer.ContrastingColor);
				d.SelectMarkStyle = CanvasRectangle.SELECT_MARK_BOX;
				d.Selectable = true;
				d.Visible = false;			
				d.CanvasLayer = MoleculeRenderer.SGROUP_LAYER;

				v.Add(d);
			}
			return v;
		}

		protected bool LoadAvailableAbbreviations()
		{
			// Reads the display-abbreviation file found at the application data path joined
			// directly with the file name; both strings must be non-empty. Returns whether the
			// helper is now available.
			if (_availableAbbreviations == null
				&& prefs.ApplicationDataPathString != null && prefs.ApplicationDataPathString.Length > 0
				&& prefs.DisplayAbbreviationsFileString != null && prefs.DisplayAbbreviationsFileString.Length > 0)
			{
				try
				{
					string fileName = prefs.ApplicationDataPathString + prefs.DisplayAbbreviationsFileString;
					if (File.Exists(fileName))
					{
						XmlTextReader reader = new XmlTextReader(fileName);
						// With XmlResolver set to null, external resources referenced by the
						// document are not resolved.
						reader.XmlResolver = null;
						_availableAbbreviations = new DisplayAbbreviationHelper();
						// The renderer's annotation patterns are replaced as soon as the file
						// exists, before parsing begins. An exception during reading is swallowed
						// and keeps the entries read so far, since the helper is already assigned.
						molRenderer._annotationPatterns = new ArrayList();
						while (reader.Read())
						{
							if (reader.NodeType == XmlNodeType.Element)
							{
								// DisplayAbbreviation elements need a names attribute, and
								// AnnotationPattern elements need the locate attribute; element
								// names are compared exactly.
								if (reader.Name.Equals(DISPLAY_ABBREVIATION))
								{
									if (reader.HasAttributes && reader.GetAttribute(DisplayAbbreviation.NAMES) != null)
									{
										DisplayAbbreviation abbreviation = new DisplayAbbreviation(reader);
										_availableAbbreviations.AddAbbreviation(abbreviation);
									}
								}
								else if (reader.Name.Equals(ANNOTATION_PATTERN) && reader.HasAttributes
									&& reader.GetAttribute(MoleculeRenderer.AnnotationPattern.LOCATE_PATTERN) != null)
								{
									MoleculeRenderer.AnnotationPattern pattern = new MoleculeRenderer.AnnotationPattern(reader);
									molRenderer._annotationPatterns.Add(pattern);
								}
							}
						}
						reader.Close();
					}
				}
				catch
				{
				}
			}
			return _availableAbbreviations != null;
		}


		protected class DisplayAbbreviationHelper 
		{
			/// <summary>
			/// Indexes abbreviations by name. The first entry registered under a name wins, and
			/// later duplicates are ignored.
			/// </summary>
			public Hashtable _abbreviations = new Hashtable();
			/// <summary>
			/// Holds lower-cased names of case-insensitive entries; GetAbbreviation looks up only
			/// the exact-case table.
			/// </summary>
			public Hashtable _abbreviationsInsensitive = new Hashtable();

			public DisplayAbbreviationHelper()
			{
			}

			public void AddAbbreviation(DisplayAbbreviation toAdd)
			{
				foreach (string s in toAdd.Names)
				{
					if (!_abbreviations.ContainsKey(s))
					{
						_abbreviations.Add(s, toAdd);
					}
				}
				if (!toAdd.CaseSensitive)
				{
					foreach (string s in toAdd.Names)
					{
						string sl = s.ToLower();
						if (!_abbreviationsInsensitive.ContainsKey(sl))
						{
							_abbreviationsInsensitive.Add(sl, toAdd);
						}
					}
				}
			}

			public DisplayAbbreviation GetAbbreviation(string toFind)
			{
				DisplayAbbreviation da = null;
				// Null or empty names return null without a lookup.
				if (toFind != null && toFind.Length > 0)
				{
					da = (DisplayAbbreviation)_abbreviations[toFind];
				}
				return da;
			}
		}
		/// <summary>
		/// One display abbreviation read from an XML element's attributes: names, molfile, case
		/// sensitivity, general and bond-side markups, and a colour.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		protected class DisplayAbbreviation 
		{
			protected ArrayList _names;
			protected string _molfile;
			protected bool _caseSensitive;
			protected string _markup;
			protected string _bondToLeftMarkup;
			protected string _bondToRightMarkup;
			protected ArrayList _upperNames;

			protected Color _color = Color.Empty;
			
			public static string NAMES = "names";
			public static string MOLFILE = "molfile";
			public static string CASE_SENSITIVE = "caseSensitive";
			public static string MARKUP = "markup";
			public static string BOND_TO_LEFT_MARKUP = "bondToLeftMarkup";
			public static string BOND_TO_RIGHT_MARKUP = "bondToRightMarkup";
            public static string COLOR = "color";

			/// <summary>
			/// Names are split on commas and spaces, so Me, Et with a space yields Me, an empty
			/// entry and Et. The empty entry cannot be reached, because GetAbbreviation skips empty
			/// names.
			/// </summary>
			protected static char[] _splitOn = {',', ' '};

			public DisplayAbbreviation(XmlTextReader theReader)
			{
				String attval = theReader.GetAttribute(NAMES);
				if (attval != null)
				{
					if (attval.Trim().Length > 0)
					{
						Names = new ArrayList(attval.Split(_splitOn));
					}
				}

				attval = theReader.GetAttribute(MOLFILE);
				if (attval != null)
				{
					attval = attval.Trim();
					if (attval.Trim().Length > 0)
					{
						Molfile = attval;
					}
				}
				attval = theReader.GetAttribute(CASE_SENSITIVE);
				if (attval != null)
				{
					attval = attval.Trim();
					if (attval.Trim().Length > 0)
					{
						// Case sensitivity is turned on by 1, T or TRUE in any letter case;
						// anything else leaves the default, false.
						if (attval.Equals("1")
							|| String.Compare(attval, "T", true) == 0
							|| String.Compare(attval, "TRUE", true) == 0)
						{
							CaseSensitive = true;
						}
					}
				}
				attval = theReader.GetAttribute(MARKUP);
				if (attval != null)
				{
					attval = attval.Trim();
					if (attval.Trim().Length > 0)
					{
						Markup = attval;
					}
				}
				attval = theReader.GetAttribute(BOND_TO_LEFT_MARKUP);
				if (attval != null)
				{
					attval = attval.Trim();
					if (attval.Trim().Length > 0)
					{
						BondToLeftMarkup = attval;
					}
				}
				attval = theReader.GetAttribute(BOND_TO_RIGHT_MARKUP);
				if (attval != null)
				{
					attval = attval.Trim();
					if (attval.Trim().Length > 0)
					{
						BondToRightMarkup = attval;
					}
				}

                attval = theReader.GetAttribute(COLOR);
                if (attval != null)
                {
                    attval = attval.Trim();
                    if (attval.Trim().Length > 0)
                    {
                        try
                        {
                            // Colours are resolved by name with Color.FromName. On an exception
                            // the colour stays Empty, which DrawAbbrev treats as no override.
                            _color = Color.FromName(attval);
                        }
                        catch (Exception)
                        {
                            _color = Color.Empty;
                        }
                    }
                }
            }

			/// Determine if the name is matched to this Display Abbreviation
			public bool NameMatch(string testName )
			{
				// Trims the candidate and compares it with the names exactly, or for
				// case-insensitive entries in upper case. The upper-case copy of Names is built on
				// the first such call and kept afterwards.
				bool nameMatched = false;
				if (testName != null && testName.Trim().Length > 0
					&& Names != null && Names.Count > 0)
				{
					testName = testName.Trim();
					if (CaseSensitive)
					{
						nameMatched = Names.Contains(testName);
					}
					else
					{
						if (_upperNames == null)
						{
							_upperNames = new ArrayList();
							foreach (string s in Names)
							{
								_upperNames.Add(s.ToUpper());
							}
						}
						nameMatched = _upperNames.Contains(testName.ToUpper());
					}
				}
				return nameMatched;
			}

			public ArrayList Names
			{
				get 
				{
					return _names;
				}
				set
				{
					_names = value;
				}
			}

			public string Molfile
			{
				get
				{
					return _molfile;
				}
				set
				{
					_molfile = value;
				}
			}

			public bool CaseSensitive
			{
				get
				{
					return _caseSensitive;
				}
				set
				{
					_caseSensitive = value;
				}
			}

			public string Markup
			{
				get
				{
					return _markup;
				}
				set
				{
					_markup = value;
				}
			}
	
			public string BondToLeftMarkup
			{
				get
				{
					return _bondToLeftMarkup;
				}
				set
				{
					_bondToLeftMarkup = value;
				}
			}

			public string BondToRightMarkup
			{
				get
				{
					return _bondToRightMarkup;
				}
				set
				{
					_bondToRightMarkup = value;
				}
			}

            public Color Color
            {
                get
                {
                    return _color;
                }
            }
        }
        
        /// <summary>
        /// Element names matched exactly while reading the abbreviation file.
        /// </summary>
        public static string DISPLAY_ABBREVIATION = "DisplayAbbreviation";
        public static string ANNOTATION_PATTERN = "AnnotationPattern";

		//Character array to 'cross-check' an input with. This will help us determine
		//the input is a special abbreviation.
		protected static char[] checkInvalidCharArray = "!@#$%^&*()_-+=[]{}\\|;:'\"<>,./? ".ToCharArray();
		/// <summary>
		/// Field descriptions whose data groups ShouldRender hides outright.
		/// </summary>
		protected static string[] DONT_RENDER_DATA = {"CALSARIX_RESIDUE_ATTACHMENT_ORDER", "CALSARIX_STARATOM_NAME"};
		protected static ArrayList DONT_RENDER_DATA_ARRAY = new ArrayList(DONT_RENDER_DATA);
	}
}
