/*
 * Turns one atom node into the canvas objects that draw it. Depending on the atom, that is an
 * invisible selection box, a filled dot for highlighted or attachment atoms, a polymer bead
 * circle, a tokenized alias, or an element label. A label can carry hydrogens, radical, charge,
 * isotope, valence, value, query text and lone pairs. GetCanvasObjects picks the color and the
 * drawing path; DrawAtomLabel, DrawAtomAlias and DrawStarZigZag build the main shape and pass its
 * box to AttachPropertiesToLabel, which lays further texts out from a running right edge and a
 * growing whole box. Lone pairs are placed either on named sides through a chain of direction
 * pickers or radially around the label box by DrawLonePair. The Mode field is refreshed by
 * PreRenderHook, and the DisplayRadical field is set per atom before AtomNeedsLabel and
 * RadicalString read it.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Text;
using CALSARIX.Draw.Chemistry;
using CALSARIX.Draw.Chemistry.IO;
using CALSARIX.Draw.Nodes;
using CALSARIX.Draw.Renderer.Preferences;
using CALSARIX.Draw.Utils;
using Point = CALSARIX.Draw.Utils.Point3d;



namespace CALSARIX.Draw.Rendering.Chemistry
{
	[EditorBrowsable(EditorBrowsableState.Never)]
	internal class AtomRenderer : ObjectRenderer
	{
		#region hydrogen position constants
		/// <summary>
		/// Hydrogen label positions. GetHydrogenPosition returns only LEFT, RIGHT, BELOW or ABOVE.
		/// DrawAtomLabel and DrawStarZigZag use -1 for no hydrogen label and draw one for any value
		/// at or above HYDROGEN_AUTO. They send every value other than RIGHT to
		/// DrawHydrogenLabelNotOnRight, which treats anything but ABOVE and BELOW as left.
		/// </summary>
		internal const int HYDROGEN_AUTO = 0;
		internal const int HYDROGEN_ABOVE = 1;
		internal const int HYDROGEN_BELOW = 2;
		internal const int HYDROGEN_LEFT = 3;
		internal const int HYDROGEN_RIGHT = 4;
		internal const int HYDROGEN_DOT = 5;
		internal const int HYDROGEN_CIRCLE = 6;
		#endregion hydrogen position constants

		#region alias preparse constants
		// alias token types
		private static int ALIAS_SUPERSCRIPT = 0;
		/// <summary>
		/// AliasTokenPosition returns these values and DrawAtomAlias compares against them.
		/// Superscript and subscript tokens are drawn vertically centered, and superscript tokens
		/// are anchored at the running box top rather than its bottom.
		/// </summary>
		private static int ALIAS_SUBSCRIPT = 1;
		private static int ALIAS_NORMAL = 2;
		enum AliasType { ALIAS_SUPERSCRIPT, ALIAS_SUBSCRIPT, ALIAS_NORMAL };
		// token returned by NextAtomAliasToken() for superscript/subscript swap
		// This must not occur as input to NextAtomAliasToken()
		private static string CARET_TOKEN = "^";
		#endregion alias preparse constants

		/// <summary>
		/// Per-atom flag assigned in GetCanvasObjects. It is true only when pi bonds are rendered
		/// as radicals and the atom's Atom parent is a ring atom whose first bond has the INORGANIC
		/// ring bond type. AtomNeedsLabel and RadicalString both read it, so it must be assigned
		/// before either runs for the same atom.
		/// </summary>
		private bool DisplayRadical;

		/// <summary>
		/// Side names used in lone-pair direction lists. DrawCustomLonePairs upper-cases each entry
		/// before comparing it with these, and AdjustDirections adds them in the order TOP, BOTTOM,
		/// RIGHT, LEFT.
		/// </summary>
		public const string RIGHT = "RIGHT";
		public const string LEFT = "LEFT";
		public const string TOP = "TOP";
		public const string BOTTOM = "BOTTOM";

		#region methods
		/// <summary>
		/// Registers this renderer for nodes of the Atom object type through the base constructor.
		/// </summary>
		public AtomRenderer() : base(Atom.OTYPE){}

		/// <summary>
		/// Starts as Isis until PreRenderHook copies the owning molecule renderer's mode. Label
		/// text, radical strings, query strings and alias handling all branch on Isis versus ELM.
		/// </summary>
		ApplicationMode Mode = CALSARIX.Draw.Renderer.Preferences.ApplicationMode.Isis;

		/// <summary>
		/// Must run before a render pass, so that every later decision in this class uses the
		/// molecule renderer's current application mode instead of the default.
		/// </summary>
		public override void PreRenderHook()
		{
			this.Mode = molRenderer.Mode;
			
		}

		/// <summary>
		/// Returns false for anything that is not an Atom. The remaining checks decide whether the
		/// atom is drawn by this renderer at all.
		/// </summary>
		public override bool ShouldRender(Node node)
		{
			Atom atom = node as Atom;
			if (atom == null) { return false; }

			// check for single atom and sequence views
			Molecule mol = molRenderer.Molecule;
			// Sequence view applies when the molecule asks for it, or when the molecule has no
			// setting and the preferences enable it without a temporary override. In that view,
			// atoms belonging to a sequence, to a leaving-group Sgroup, or to any fragment that
			// has a sequence are left to other renderers.
			if ((mol.SequenceView == Molecule.SequenceViewEnum.SequenceView)
			|| (mol.SequenceView == Molecule.SequenceViewEnum.None && prefs.ShowSequenceView && !prefs.TemporaryTurnOffSequenceView)) {
				if (atom.GetSequenceParent() != null) { return false; }
				if (atom.GetLeavingSgroupParent() != null) { return false; }
				ArrayList frags = atom.GetParentsOfType(Fragment.OTYPE);
				if (frags != null) {
					foreach (Fragment frag in frags) {
						if (frag.HasSequence()) { return false; }
					}
				}
			}

			// Ring atoms are skipped unless they are multi-end atoms with a one-to-all bond, and
			// atoms hidden inside a contracted abbreviation are never drawn. The cysteine-sulfur
			// preference is passed so that abbreviation check can keep that sulfur visible.
			return (!atom.Ring_Atom || (atom.MultiEndAtom && atom.HasOneToAllBond))
				&& !Sgroup.ObjectInContractedAbbrev(atom, prefs.DisplaySulfurInCysSequence);
		}

		/// <summary>
		/// Builds every canvas object for one atom. It picks a color, sets DisplayRadical, decides
		/// whether a label is forced, and then takes exactly one of three paths: polymer bead,
		/// labeled atom (alias, star zigzag or element label), or unlabeled dot or box. Delta and
		/// fixed-position marks are appended after that. The node is cast to Atom without a check,
		/// so callers are expected to have passed ShouldRender first.
		/// </summary>
		public override List<CanvasObject> GetCanvasObjects(Node node)
		{
			List<CanvasObject> objects = new List<CanvasObject>();
			Atom atom = (Atom) node;
			// Color precedence, with later assignments winning. The base is the preference fore
			// color. It is replaced by the atom's own pen color or, when coloring by type is on
			// and no pen color is set, by the element's symbol color. A highlight parent overrides
			// both, falling back to the preference highlight color. Attachment points force red,
			// and leaving-group atoms force green further down. For example, a highlighted
			// attachment-point atom ends up red.
			Color color = molRenderer.prefs.ForeColor;

			if (atom.PenColor != Color.Empty)
				color = atom.PenColor;
            else if (prefs.ColorAtomsByType)
            {
                AtomicElement el = (node as Atom).ParentMoleculePTable.InstanceElementAt(atom.Type);
                if (el != null && el.SymbolColor != Color.Empty)
                {
                    color = el.SymbolColor;
                }
            }

			bool highlight = false;
            HighlightInfo mg_highlight = atom.GetParent(HighlightInfo.OTYPE) as HighlightInfo;
			if(mg_highlight != null) {
                highlight = true;
                color = mg_highlight.HighlightColor;
                if (color == Color.Empty)
                    color = prefs.HighlightColor;
            } 	

			if (atom.AttachmentPoint)
				color = Color.Red;

			// Reset for every atom, because the field survives between calls. It becomes true only
			// for the inorganic-ring case tested below.
			DisplayRadical = false;
			if (prefs.PiBondRendering == PiBondRenderingMode.Radicals)
			{
				Atom patom = (Atom) atom.GetParent(Atom.OTYPE);
				if (patom != null) 
				{
					if (patom.Ring_Atom && patom.BondCount > 0) 
					{ 
						if (patom.GetBond(0).Ring_Bond_Type == Bond.RingBondTypeEnum.INORGANIC)
							DisplayRadical = true;
					}
				}
			}

			// spc_label is true when the atom carries an alias property. forceLabelDisplay comes
			// from AtomNeedsLabel with the atom's implicit hydrogen count, and multi-end atoms
			// never force a label.
			bool spc_label = atom.HasProperty(Atom.ALIAS);
			float font_height;
			bool do_subfont= false;
			bool forceLabelDisplay = AtomNeedsLabel(atom, atom.ImplicitHydrogenCount) && !atom.MultiEndAtom;
			// Font size is carried in tenths. A preference of 10 becomes 100, GetFontFamilyAndSize
			// may replace the family and size with the atom's own, and 100 is turned back into
			// 10.0 before being scaled to the standard bond length to give the label height.
			int fsize= prefs.AtomLabelFontSize*10;
			FontFamily font_family = prefs.ChemLabelFont.FontFamily;
			atom.GetFontFamilyAndSize(ref font_family, ref fsize);
			font_height = atom.ScaleFontToBondLength((float)(fsize/10.0), prefs.StandardBondLength);
			Point pos;
			if (atom.GetLeavingSgroupParent() != null
					&& atom.GetLeavingSgroupParent().IsLeavingGroup()) {
				// use $leavingGroupColor for leavingGroup atoms
				color = Color.Green;
				// do_subfont reaches DrawAtomLabel as its isItalic argument, so a leaving-group
				// atom is drawn green and italic.
				do_subfont = true;
			}

			// Beads are drawn only when the bead preference is on. Highlighted or attachment-point
			// beads use the current color for both outline and fill; others get a black outline
			// and a light gray fill. With AssociatedUI, an invisible selection rectangle is added
			// around whatever was drawn.
			if (AtomIsPolymerBead(atom) && prefs.PolBead)
			{
				objects.AddRange(DrawPolymerBeadAtom(atom, (highlight || atom.AttachmentPoint) ? color : Color.Black,
					(highlight || atom.AttachmentPoint) ? color : Color.LightGray, font_height ));
				if (AssociatedUI)
				{
					objects = GenerateAtomBoundingBox(atom, objects);
				}
			}
			else if (spc_label || forceLabelDisplay)
			{
				pos = atom.Xyz.Clone();

				// A terminal atom has its label slid sideways when it sits on a double bond that
				// is not centered and not horizontal, and whose neighbour has exactly two bonds.
				// The slide is half the double-bond width, so the text lines up with the offset
				// line of the bond.
				if (atom.BondCount == 1)
				{
					//when the bond is not horizontal or vertical
					Bond b0 = atom.GetBond(0);
					Atom at1 = b0.GetOtherAtom(atom);

					if (at1 != null && b0.Order == Bond.BondTypeEnum.DOUBLE && !BondRenderer.IsHorizontal(pos, at1.Xyz) && at1.BondCount == 2 && b0.Double_Placement != Bond.DoubleBondPlacementEnum.Center)
					{
						// The width is a fraction of bond length. With no spacing set on the bond
						// and a DoubleBondWidth of 0.2, a bond of length 1.5 gives a normal of
						// length 0.3, which is halved to 0.15.
						double width = b0.Spacing > 0 ? b0.Spacing / 100 : prefs.DoubleBondWidth;

						Point move = Point.NormalToLine(atom.Xyz.x, atom.Xyz.y, at1.Xyz.x, at1.Xyz.y, b0.Length() * width);
						move.Scale(0.5);
						// When the offset points the same way as the neighbour's bond vector sum
						// (positive dot product), it is flipped so the label moves to the other
						// side.
						if (move.Dot(at1.VectorSumOfBonds()) > 0.0)
						{
							move.Negate();
						}
						pos.Add(move);
					}
				}

				// Aliases go through the tokenizing alias drawer except in ELM mode. There the
				// alias falls through to DrawAtomLabel, which shows it as one plain text.
				if (spc_label && Mode != ApplicationMode.ELM)
				{
					objects.AddRange(DrawAtomAlias(atom, pos, color, font_family, font_height));
				}
				else if (forceLabelDisplay || spc_label)
				{
					// Atom type 259 is compared exactly as given. With the ZigZag star display
					// preference and a single bond, a zigzag line is drawn instead of a text
					// label.
					if (prefs.DisplayStarAtom == StarAtomDisplayMode.ZigZag && atom.Type == 259 && atom.BondCount == 1)
					{
						objects.AddRange(DrawStarZigZag(atom, pos, color, font_family, font_height));
					}
					else
					{
						objects.AddRange(DrawAtomLabel(atom, pos, color, font_family, font_height, do_subfont));
					}
				}
				if (AssociatedUI)
				{
					objects = GenerateAtomBoundingBox(atom, objects);
				}
			}
			else
			{
				// Unlabeled atoms get a visible filled square when they are attachment points, or
				// when they are highlighted and the highlight dot width is not zero. Otherwise
				// they get only the invisible selection rectangle.
				if (atom.AttachmentPoint || (highlight && prefs.AtomHighlightDotWidth != 0.0))
				{
					objects.AddRange(DrawHighlightedSimpleAtom(atom, color));
				}
				else
				{
					objects.AddRange(DrawSimpleAtom(atom));
				}
			}

			// The delta and fixed-position marks measure the objects already collected, so they
			// must be added after the main drawing. AddDelta returns an empty list when the atom
			// has no delta.
			objects.AddRange(AddDelta(atom, objects));

			if (atom.FixedPosition) { objects.AddRange(AddFixedPosition(atom, objects, color)); }
			
			
			return objects;
		}

		/// <summary>
		/// Takes the atom's CanvasObject-typed parents and spans the points of the first one only.
		/// Returns null when that parent list is null. With an empty list it returns the sentinels
		/// unchanged, min at +infinity and max at -infinity, which the overload below widens with
		/// label points.
		/// </summary>
		private Point[] getMinMaxPoints(Atom a)
		{
			ArrayList labels = (a).GetParentsOfType(CanvasObject.OTYPE);
			if (labels != null)
			{
				Point min = new Point(double.PositiveInfinity);
				Point max = new Point(double.NegativeInfinity);
				if (labels.Count > 0)
				{
					CanvasObject co = (CanvasObject)labels[0];
					for (int i = 0; i < co.Points.Length; i++)
					{
						Point t = co.Points[i];
						min.Min(t);
						max.Max(t);
					}
				}

				return new Point[] { min, max };

			}
			return null;
		}


		/// <summary>
		/// Draws a delta mark when the atom's Delta is not zero: the text "d" in the Symbol font,
		/// followed by a smaller plus or minus sign for the sign of Delta. The mark is placed
		/// beyond the atom's label box in the direction from getDeltaPos.
		/// </summary>
		private List<CanvasObject> AddDelta(Atom a, List<CanvasObject> atomLabels)
		{
			List<CanvasObject> objOut = new List<CanvasObject>();
			if (a.Delta != 0)
			{
				Point[] minmax = getMinMaxPoints(a, atomLabels);
				Point deltaPos = getDeltaPos(a);
				// The mark is treated as horizontal when the direction's x component dominates.
				// This choice decides which box edge it is pushed clear of below.
				bool orientHor = Math.Abs(deltaPos.x) > Math.Abs(deltaPos.y);
				// v is half the box diagonal. For a box from (0,0) to (6,8), the diagonal is 10
				// and v is 5; with direction (0,1), the text anchor becomes center (3,4) plus 5 ×
				// (0,1), which is (3,9).
				double v = minmax[0].DistanceXY(minmax[1]) / 2;
				double xpos = (minmax[0].x + minmax[1].x) / 2 + v * deltaPos.x;
				double ypos = (minmax[0].y + minmax[1].y) / 2 + v * deltaPos.y;
				// Delta text is 0.8 of the scaled preference label size and the sign 0.8 of that
				// again. Both use the atom's pen color or black when none is set.
				float fontSize = 0.8f * a.ScaleFontToBondLength(prefs.AtomLabelFontSize, prefs.StandardBondLength);
				FontFamily f = new FontFamily("Symbol");
				CanvasText ca = molRenderer.GetTextwithStyleAndFamily(a, this, xpos, ypos,
					fontSize, "d", MoleculeRenderer.LeftCenter, a.PenColor.Equals(Color.Empty) ? Color.Black : a.PenColor, null, FontStyle.Regular, f);
				objOut.Add(ca);
				// The sign is anchored at the right edge of the delta text and offset from its
				// bottom by a fifth of its height.
				CanvasText plmin =  molRenderer.GetTextwithStyleAndFamily(a, this, ca.BBox.Right, ca.BBox.Bottom + ca.BBox.Height * 0.20f,
					fontSize * 0.8f, a.Delta > 0 ? "+" : "-", MoleculeRenderer.LeftCenter, a.PenColor.Equals(Color.Empty) ? Color.Black : a.PenColor, null, FontStyle.Regular, prefs.ChemLabelFont.FontFamily);
				objOut.Add(plmin);
				BoundingBox b = new BoundingBox();
				b.IncorporateBoundingBox(ca.BBox);
				b.IncorporateBoundingBox(plmin.BBox);
				// The pair is then moved clear of the label box on the side the direction points
				// to. Horizontally it goes left of min x or right of max x; vertically it goes
				// past max y or before min y. It moves only when it overlaps that edge, and both
				// texts move by the same amount.
				if (orientHor)
				{
					if (deltaPos.x < 0)
					{
						if (minmax[0].x < b.Right)
						{
							ca.Translate(minmax[0].x - b.Right, 0);
							plmin.Translate(minmax[0].x - b.Right, 0);
						}
					}
					else
					{
						if (minmax[1].x > b.Left)
						{
							ca.Translate(minmax[1].x - b.Left, 0);
							plmin.Translate(minmax[1].x - b.Left, 0);
						}
					}
				}
				else
				{
					if (deltaPos.y > 0)
					{
						if (b.Bottom < minmax[1].y)
						{
							ca.Translate(0, minmax[1].y - b.Bottom);
							plmin.Translate(0, minmax[1].y - b.Bottom);
						}
					}
					else
					{
						if (b.Top > minmax[0].y)
						{
							ca.Translate(0, minmax[0].y - b.Top);
							plmin.Translate(0, minmax[0].y - b.Top);
						}
					}
				}
			}
			return objOut;
		}

		/// <summary>
		/// Combines the parent-based extent with every point of the given label objects. When the
		/// parent lookup gives null, it starts from the infinite sentinels, so the result spans
		/// only the labels. This lets AddDelta, DrawLonePair and GenerateAtomBoundingBox measure
		/// objects that are not registered on the atom yet.
		/// </summary>
		private Point[] getMinMaxPoints(Atom a, List<CanvasObject> atomLabels)
		{
			Point[] toret = getMinMaxPoints(a);
			if (toret == null)
			{
				toret = new Point[]{ new Point(double.PositiveInfinity), new Point(double.NegativeInfinity) };
			}
			//update limits with the possible atomLabels
			if (atomLabels != null)
			{
				foreach (CanvasObject co in atomLabels)
				{
					foreach (Point p in co.Points)
					{
						toret[0].Min(p);
						toret[1].Max(p);
					}
				}
			}
			return toret;
		}

		/// <summary>
		/// Direction for the delta mark. With several bonds it is the bond vector sum. With one
		/// bond it is straight along y, (0,1) when the sum's y is positive and (0,-1) otherwise.
		/// With no bonds it is (0,1).
		/// </summary>
		private Point getDeltaPos(Atom a)
		{
			if (a.Bonds.Count > 1)
			{
				return a.VectorSumOfBonds1(true, false);
			}
			else if (a.Bonds.Count == 1)
			{
				if (a.VectorSumOfBonds1(true, false).y > 0)
				{
					return new Point(0, 1);
				}
				else
				{
					return new Point(0, -1);
				}
			}
			else
			{
				return new Point(0, 1);
			}
		}

		/// <summary>
		/// Builds a square around the atom position with half-side AtomBoxBorder times the standard
		/// bond length. It is not visible but carries selection mark style 3, so an unlabeled atom
		/// can still be picked and marked.
		/// </summary>
		private List<CanvasObject> DrawSimpleAtom(Atom a)
		{
			List<CanvasObject> objects = new List<CanvasObject>();

			// use a clear rectangle for selection
			double halfBondLength = prefs.AtomBoxBorder * molRenderer.Preferences.StandardBondLength;
			CanvasRectangle rect = new CanvasRectangle(a.Xyz.x + halfBondLength, a.Xyz.y + halfBondLength, a.Xyz.x - halfBondLength, a.Xyz.y - halfBondLength, Color.Empty, molRenderer.ContrastingColor);
			rect.SelectMarkStyle = 3;
			rect.Visible = false;
			rect.CanvasLayer = MoleculeRenderer.ATOM_LAYER;
			objects.Add(rect);
			return objects;
		}
		/// <summary>
		/// With the bead preference on, draws a gradient circle of radius PolymerBeadRadius times
		/// the standard bond length, filled with fillColor. Otherwise it writes the text "Pol" at
		/// 0.8 of the label height, justified like any other label.
		/// </summary>
		private List<CanvasObject> DrawPolymerBeadAtom(Atom a, Color outlineColor, Color fillColor, double LabelHeight)
		{
			List<CanvasObject> atom_objects = new List<CanvasObject>();
			if (prefs.PolBead)
			{
				CanvasGradientCircle circ = new CanvasGradientCircle(a.Xyz.x, a.Xyz.y, prefs.PolymerBeadRadius * molRenderer.Preferences.StandardBondLength, fillColor, prefs.ForeColor);
				circ.CanvasLayer = MoleculeRenderer.ATOM_LAYER;
				atom_objects.Add(circ);
			}
			else
			{
				double y_height = LabelHeight * 0.8;
				string label;
				BoundingBox textgbox = new BoundingBox();
				label = "Pol";
				CanvasText text = molRenderer.GetText(a, this, a.Xyz.x, a.Xyz.y, (float)y_height, label, LabelJustification(a), outlineColor, null);
				atom_objects.Add(text);
				textgbox.IncorporateBoundingBox(text.Points[0], text.Points[2]);
			}
			return atom_objects;
		}
		/// <summary>
		/// Filled square in the draw color. Its half-side is AtomHighlightDotWidth times the bond
		/// length, or a fixed tenth of the bond length for attachment points; with a bond length of
		/// 1.5, that gives an attachment dot 0.3 wide.
		/// </summary>
		private List<CanvasObject> DrawHighlightedSimpleAtom(Atom a, Color drawColor)
		{
			List<CanvasObject> objects = new List<CanvasObject>();
			double halfBondLength = prefs.AtomHighlightDotWidth * molRenderer.Preferences.StandardBondLength;
			if(a.AttachmentPoint)
				halfBondLength = molRenderer.Preferences.StandardBondLength * 0.1;
			CanvasRectangle rect = new CanvasRectangle(a.Xyz.x + halfBondLength, a.Xyz.y + halfBondLength, a.Xyz.x - halfBondLength, a.Xyz.y - halfBondLength, drawColor, drawColor);
			rect.CanvasLayer = MoleculeRenderer.ATOM_LAYER;
			objects.Add(rect);
			return objects;
		}
		/// <summary>
		/// Case-insensitive match on the atom name, so "pol", "Pol" and "POL" all count as beads.
		/// </summary>
		private bool AtomIsPolymerBead(Atom a)
		{
			return string.Compare(a.Name, "POL", true) == 0;
		}

		/// <summary>
		/// Decides whether an atom needs a visible label. Any single listed condition is enough:
		/// carbon labels shown, explicit carbon, non-carbon type, no bonds, hydrogens to show,
		/// displayed valence or charge, isotope, query features, reaction flags, radicals, R-group,
		/// value property, atom list, or parallel same-type bonds.
		/// </summary>
		private bool AtomNeedsLabel(Atom a, int hcount)
		{
			int charge = a.Charge;
			int radical = a.Radical;

			// With haptic bond display, atoms that have multi-end parents have their charge and
			// radical ignored here, so those alone do not force a label.
			if (prefs.HapticBondDisplay)
			{
				ArrayList parents = a.MultiEndAtomAllParents;
				if (parents != null && parents.Count > 0)
				{
					charge = 0;
					radical = 0;
				}
			}

			if (prefs.CarbonLabelDisplay
			|| a.Cexplicit
			|| a.Type != Atom.CARBON_TYPE
			|| a.BondCount == 0
			|| (hcount != 0 && NeedsHydrogenLabel(a))
			|| (a.Valence != 0 && molRenderer.prefs.AtomValenceDisplay && !a.Dont_DisplayValence)
			|| (charge != 0 && molRenderer.prefs.AtomChargeDisplay)
			|| (a.Isotope != 0) || a.SubstitutionCount != 0
			|| a.HydrogenCount_Min != 0 || a.HydrogenCount_Max != 0
			|| a.RingBondCount != 0 || a.Unsaturated
			|| ((a.InversionRetentionFlag != 0) && prefs.AtomRxnStereoMarkerDisplay)
			|| a.ExactChangeFlag || a.ChangeFlag != 0
			|| radical != 0 || DisplayRadical
			|| a.Rgroup_LabelLocation != null
			|| a.HasProperty(Atom.VALUE)
			|| a.AtomNameList != null
			|| a.HasBondsOfSameTypeInParallel()) {

				// In Isis mode, radical 4 alone must not force a label. The check is repeated with
				// Radical temporarily set to 0, then the value is restored before returning. The
				// repeated call cannot recurse again because the radical is 0 by then.
				if (a.Radical == 4 && Mode == ApplicationMode.Isis)
				{
					a.Radical = 0;
					bool b = this.AtomNeedsLabel(a, hcount);
					a.Radical = 4;
					return b;
				}
				return true;
			}
			return false;
		}

		/// <summary>
		/// True when the atom has an explicit hydrogen count. Otherwise the atom's own hydrogen
		/// display setting, when set, wins over the preference. Example: a carbon with one bond and
		/// HETEROTERMINAL set returns true through the terminal clause.
		/// </summary>
		private bool NeedsHydrogenLabel(Atom a)
		{
			if (a.HydrogenCount != 0) {
				return true;
			}
			if (a.DisplayHydrogens != Atom.HDisplayEnum.NONE) {
				// atom specific H display set
				if (a.DisplayHydrogens == Atom.HDisplayEnum.ALL
				|| ((a.DisplayHydrogens == Atom.HDisplayEnum.HETERO || a.DisplayHydrogens == Atom.HDisplayEnum.HETEROTERMINAL) && a.Type != Atom.CARBON_TYPE)
				|| (a.DisplayHydrogens == Atom.HDisplayEnum.HETEROTERMINAL && a.BondCount < 2)) {
					return true;
				}
			} else if (prefs.HydrogenDisplayMode != HydrogenDisplayMode.Off) {
				// The preference mode is tested as bit flags. Hetero applies to any non-carbon and
				// Terminal to atoms with fewer than two bonds; All matches every atom.
				if (prefs.HydrogenDisplayMode == HydrogenDisplayMode.All
				|| ((prefs.HydrogenDisplayMode & HydrogenDisplayMode.Hetero) == HydrogenDisplayMode.Hetero && a.Type != Atom.CARBON_TYPE)
				|| ((prefs.HydrogenDisplayMode & HydrogenDisplayMode.Terminal) == HydrogenDisplayMode.Terminal && a.BondCount < 2)) {
					return true;
				}
			}
			return false;
		}
		#region alias methods

		/// <summary>
		/// Draws an alias as a run of texts, one per token from NextAtomAliasToken. Each token is
		/// placed at the right edge of the shared bbox, or at its left edge when the label is
		/// right-justified. bbox is passed to every text call and its edges are read again for the
		/// next token, so each token's place depends on how that call updates the box.
		/// </summary>
		private List<CanvasObject> DrawAtomAlias(Atom atom, Point pos, Color color, FontFamily font_family, float font_height)
		{
			List<CanvasObject> atom_objects = new List<CanvasObject>();

			// FIRST TOKENIZE

			String alias = atom.Alias;
			String token = null;
			double atomLabelFontSize = prefs.AtomLabelFontSize;
			// The starting box has zero width at the label position and a height of one preference
			// font size centered on it.
			BoundingBox bbox = new BoundingBox(pos.x, pos.x, pos.y + atomLabelFontSize * 0.5, pos.y - atomLabelFontSize * 0.5);
			int alias_offset = 0;
			int just = LabelJustification(atom);
			int just_marvin = CanvasText.Left;
			// Right-justified labels anchor each token by its right side, so the alias is laid out
			// leftward from the atom.
			if (just == MoleculeRenderer.RIGHT_JUSTIFY_LABEL)
			{
				just_marvin = CanvasText.Right;
			}
			double textStartX = 0;
			bool swap_pos = false;
			float subscript_height = font_height * 0.8f;
			FontStyle font_style = atom.GetFontStyle(prefs.ChemLabelFont.Style);
			// The offset advances by the raw token length, including backslash codes, before the
			// token is pruned for display.
			while ((token = NextAtomAliasToken(alias, alias_offset)) != null)
			{
				int y_pos = CanvasText.Bottom;
				double pos_y = bbox.Bottom;
				double pos_x = bbox.Right;
				double text_height = prefs.AtomLabelFontSize;

				alias_offset += token.Length;
				// A caret draws nothing; it records the current growing edge as textStartX and
				// flags a shift. After the loop, the atom's node objects are moved by pos.x minus
				// that edge.
				if (token == CARET_TOKEN)
				{
					if (just == MoleculeRenderer.RIGHT_JUSTIFY_LABEL)
					{
						textStartX = bbox.Left;
					}
					else
					{
						textStartX = bbox.Right;
					}
					swap_pos =  true;
					continue;
				}
				if (just == MoleculeRenderer.RIGHT_JUSTIFY_LABEL)
				{
					pos_x = bbox.Left;
				}
				// Superscript tokens are anchored at the box top and subscript tokens at the box
				// bottom, both vertically centered. Normal tokens are anchored at the bottom by
				// their bottom edge. All tokens use font_height.
				int alias_type = AliasTokenPosition(token);
				if (alias_type == ALIAS_SUPERSCRIPT)
				{
					text_height *= 0.8;
					y_pos= CanvasText.VerticalCenter;
					pos_y = bbox.Top;
				} else if (alias_type == ALIAS_SUBSCRIPT) {
					text_height *= 0.8;
					y_pos = CanvasText.VerticalCenter;
				}
				token = PruneToken(token);
				CanvasText tex = molRenderer.GetTextwithStyleAndFamily(atom, this, pos_x, pos_y, font_height, token, just_marvin | y_pos, color, bbox, font_style, font_family);
				tex.AddTag("atom_symbol_or_alias");
				atom_objects.Add(tex);
			}

			// Only ELM mode attaches radical, charge and the other properties to an alias; other
			// modes leave them off.
			if (Mode == ApplicationMode.ELM)
			{
				AttachPropertiesToLabel(bbox, pos, atom, false, (float)(bbox.Right), subscript_height, color, font_style, font_family, atom_objects);
			}
			// The shift works on GetCanvasObjectsForNode for the atom, not on atom_objects. Every
			// point's x is changed in place. Example: pos.x 100 and textStartX 130 move each point
			// 30 to the left.
			if (swap_pos)
			{
				List<CanvasObject> objs = GetCanvasObjectsForNode(atom);
				if (objs != null && objs.Count > 0)
				{
					double diffPos = pos.x - textStartX;
					for (int p = 0; p < objs.Count; p++)
					{
						CanvasObject co = objs[p];
						for (int i = 0; i < co.Points.Length; i++)
						{
							co.Points[i].x += diffPos;
						}
					}
				}
			}

			return atom_objects;
		}

		/// <summary>
		/// Classifies a token by its first characters. A token starting with \S, or containing a
		/// minus or plus anywhere, is superscript. A token starting with \s, or with a leading
		/// digit, is subscript, and \n forces normal. Example: "2" is subscript, "2+" superscript,
		/// and "\s-" superscript, because the sign test comes first.
		/// </summary>
		private int AliasTokenPosition(String token)
		{
			char c = token[0];

			if (token.StartsWith("\\S")
			|| token.IndexOf('-') >= 0
			|| token.IndexOf('+') >= 0) {
				return ALIAS_SUPERSCRIPT;
			} else if (token.StartsWith("\\s")) {
				return ALIAS_SUBSCRIPT;
			} else if (token.StartsWith("\\n")) {
				return ALIAS_NORMAL;
			} else if (Char.IsDigit(c)) {
				return ALIAS_SUBSCRIPT;
			} else {
				return ALIAS_NORMAL;
			}
		}

		/// <summary>
		/// Drops every backslash together with the character after it. "\S2\n" becomes "2"; a
		/// trailing lone backslash is dropped as well.
		/// </summary>
		private String PruneToken(String token)
		{
			int toklen = token.Length;
			StringBuilder pruned = new StringBuilder();
			for (int i = 0; i < toklen; i++) {
				char c = token[i];
				if (c == '\\') {
					i++;
					continue;
				}
				pruned.Append(c);
			}
			return pruned.ToString();
		}

		/// <summary>
		/// Splits an alias into tokens starting at offset and returns null once the offset reaches
		/// the end. Example "CH3^+": offsets 0, 2, 3 and 4 give "CH", "3", "^" and "+", then null.
		/// </summary>
		private String NextAtomAliasToken(String atomAlias, int offset)
		{
			int vallen = atomAlias.Length;
			if (offset >= vallen) {
				return null;
			}
			StringBuilder nextTok = new StringBuilder();
			char tc = atomAlias[offset];
			// first grab negative and positive numbers
			if (Char.IsDigit(tc) || tc == '-' || tc == '+') {
				for (int i = offset; i < vallen; i++) {
					tc = atomAlias[i];
					if (!(Char.IsDigit(tc) || tc == '-' || tc == '+')) {
						break;
					}
					nextTok.Append(tc);
				}
				return nextTok.ToString();
			}
			if (tc == '^') {
				// return the swap token
				return CARET_TOKEN;
			}
			// A backslash token runs up to and including the next backslash and one character
			// after it. For "\S2\nO", it yields "\S2\n" (length 5), then "O" from offset 5. With
			// no second backslash, the token runs to the end of the alias.
			if (tc == '\\') {
				nextTok.Append('\\');
				for (int i = offset + 1; i < vallen; i++) {
					tc = atomAlias[i];
					nextTok.Append(tc);
					if (tc == '\\') {
						i += 1;
						if (i >= vallen) {
							break;
						}
						tc = atomAlias[i];
						nextTok.Append(tc);
						break;
					}
				}
				return nextTok.ToString();
			}
			// grab text
			for (int i = offset; i < vallen; i++) {
				tc = atomAlias[i];
				if (Char.IsDigit(tc) || tc == '-' || tc == '+' || tc == '+' || tc == '^') {
					break;
				}
				nextTok.Append(tc);
			}
			return nextTok.ToString();
		}

		#endregion alias methods

		/// <summary>
		/// Lays out radical, charge, isotope, valence, value and query texts around a label box and
		/// appends them to returnedObjects. right_bound is the running x where the next right-side
		/// text starts. Left-side texts use whole_bbox.Left, which grows as each text is added. It
		/// then adds lone pairs when a pair style is set, and returns the combined box.
		/// </summary>
		private BoundingBox AttachPropertiesToLabel(BoundingBox label_bbox, Point pos, Atom atom, bool have_right_hydrogen, float right_bound, float subfont_height, System.Drawing.Color color, FontStyle font_style, FontFamily font_family, List<CanvasObject> returnedObjects)
		{
			BoundingBox whole_bbox = new BoundingBox();
            whole_bbox.IncorporateBoundingBox(label_bbox);
			float text_bottom = (float)label_bbox.Bottom;
			bool have_charge = false;
			string charge_str = string.Empty;
			bool oxygen_left = false;
			// oxygen_left is true for a single-bonded atom whose neighbour lies to its right; the
			// radical and charge then go on the left instead of the right.
			if(atom.BondCount == 1 && atom.GetBond(0).GetOtherAtom(atom).Xyz.x > atom.Xyz.x)
				oxygen_left = true;

			// With haptic bond display, an atom that has multi-end parents, or whose multi-end
			// bond leads to a multi-end atom, gets no radical and no charge text.
			bool DisplayRadicalApplicationMode = true;
            if (prefs.HapticBondDisplay)
            {
                ArrayList multiend_parents = atom.MultiEndAtomAllParents;
                if (multiend_parents != null && multiend_parents.Count > 0)
                {
                    DisplayRadicalApplicationMode = false;
                }
                if (atom.GetAllMultiEndPointBond() != null && atom.GetAllMultiEndPointBond().GetOtherAtom(atom).MultiEndAtom)
                {
                    DisplayRadicalApplicationMode = false;
                }
            }

			float radical_height;
			string radical_str= RadicalString(atom, subfont_height, out radical_height);
			if(radical_str != null & DisplayRadicalApplicationMode)
			{

				CanvasText ctx;
				// The radical goes centered over pos.x, offset 1.5 radical heights from the label
				// bottom, when hydrogens sit on the right or in Isis mode for radicals 1 and 3.
				// Otherwise it goes after right_bound, advancing it, or before the left edge when
				// oxygen_left.
				if (have_right_hydrogen || ((atom.Radical == 1 || atom.Radical == 3) && Mode == ApplicationMode.Isis))
				{
					ctx = molRenderer.GetTextwithStyleAndFamily(atom, this, pos.x, label_bbox.Bottom + radical_height * 1.5, radical_height, radical_str, CanvasText.HorizontalCenter | CanvasText.Bottom, color, null, FontStyle.Bold, font_family);
				}
				else if (!oxygen_left)
				{
					ctx = molRenderer.GetTextwithStyleAndFamily(atom, this, right_bound, text_bottom, radical_height, radical_str, CanvasText.Left | CanvasText.VerticalCenter, color, null, FontStyle.Bold, font_family);
					right_bound = (float)ctx.Points[2].x;
				}
				else
				{
					ctx = molRenderer.GetTextwithStyleAndFamily(atom, this, whole_bbox.Left, text_bottom, radical_height, radical_str, CanvasText.Right | CanvasText.VerticalCenter, color, null, FontStyle.Bold, font_family);
				}
				returnedObjects.Add(ctx);
				IncorporateBoundingBox(whole_bbox, ctx);
			}
			// The charge is drawn here on the right when oxygen_left is false. Otherwise it is
			// held back until after the isotope, so the isotope sits next to the symbol and the
			// charge further left.
			if (prefs.AtomChargeDisplay && DisplayRadicalApplicationMode) 
			{
				charge_str = ChargeString(atom.Charge);
				if (charge_str != null) 
				{
					have_charge = oxygen_left;
					if (!have_charge)
					{
						// draw now
						CanvasText ctx = molRenderer.GetTextwithStyleAndFamily(atom, this, right_bound, text_bottom, subfont_height, charge_str, CanvasText.Left | CanvasText.VerticalCenter, color, null, font_style, font_family);
						right_bound = (float)ctx.Points[2].x;
						returnedObjects.Add(ctx);
						IncorporateBoundingBox(whole_bbox, ctx);
					}
				}
			}

			// Isotope text is drawn at 0.9 of the sub-font and right-aligned against the current
			// left edge of the whole box.
			string isotope_str= IsotopeString(atom);
			if (isotope_str != null) 
			{
				CanvasText ctx = molRenderer.GetTextwithStyleAndFamily(atom, this, whole_bbox.Left, label_bbox.Bottom, (float)(subfont_height * 0.9), isotope_str, CanvasText.Right | CanvasText.VerticalCenter, color, null, font_style, font_family);
				returnedObjects.Add(ctx);
				IncorporateBoundingBox(whole_bbox, ctx);
				
			}
			// Deferred left-side charge; it uses the whole box left edge, which now includes the
			// isotope.
			if (prefs.AtomChargeDisplay && DisplayRadicalApplicationMode && have_charge) 
			{
				CanvasText ctx =  molRenderer.GetTextwithStyleAndFamily(atom, this, whole_bbox.Left, text_bottom, (float)(subfont_height * 0.9), charge_str, CanvasText.Right | CanvasText.VerticalCenter, color, null, font_style, font_family);
				returnedObjects.Add(ctx);
				IncorporateBoundingBox(whole_bbox, ctx);
			}
			// Valence text follows right_bound and advances it. The value and query texts below
			// start from the whole box right edge instead.
			string valence_str= ValenceString(atom);
			if (valence_str != null) {
				CanvasText ctx =  molRenderer.GetTextwithStyleAndFamily(atom, this, right_bound, label_bbox.Bottom, subfont_height, valence_str, CanvasText.Left | CanvasText.VerticalCenter, color, null, font_style, font_family);
				right_bound = (float)ctx.Points[2].x;
				returnedObjects.Add(ctx);
				IncorporateBoundingBox(whole_bbox, ctx);
			}
			// Value text uses GetText without the style and family arguments, so it does not take
			// the atom's font style or family.
			string cpss_value_str= CPSSValueString(atom);
			if (cpss_value_str != null) {
				CanvasText ctx =  molRenderer.GetText(atom, this, whole_bbox.Right, label_bbox.Bottom, subfont_height, cpss_value_str, CanvasText.Left | CanvasText.VerticalCenter, color, null);
				returnedObjects.Add(ctx);
				IncorporateBoundingBox(whole_bbox, ctx);
			}
			// Query text is centered vertically on the whole box, so it lines up with the middle
			// of everything drawn so far.
			string query_str= QueryLabelString(atom);
			if (query_str != null) {
				CanvasText ctx =  molRenderer.GetTextwithStyleAndFamily(atom, this, whole_bbox.Right, whole_bbox.Center.y, subfont_height, query_str, MoleculeRenderer.LeftCenter, color, null, font_style, font_family);
				returnedObjects.Add(ctx);
				IncorporateBoundingBox(whole_bbox, ctx);
			}

			// The lone-pair count is recomputed and stored on the atom before IsCustomDraw runs.
			// IsCustomDraw reads atom.LonePairs for oxygen and chlorine, so this order matters.
			if (atom.LonePairStyle > 0)
			{
				atom.LonePairs = GetAtomLonePairs(atom);
				if (atom.LonePairs > 0)
				{
					if (IsCustomDraw(atom))
					{
						DrawCustomLonePairs(atom, pos, label_bbox, whole_bbox, right_bound, color, font_style, font_family, subfont_height, subfont_height, returnedObjects);
					}
					else
					{
						returnedObjects.AddRange(DrawLonePair(atom, returnedObjects));
					}
				}
			}

			return whole_bbox;
		}

		/// <summary>
		/// True for the element cases that get placement by named side in DrawCustomLonePairs
		/// rather than the radial layout in DrawLonePair. Any exception is logged and the value
		/// reached so far is returned.
		/// </summary>
		private bool IsCustomDraw(Atom atom)
        {
			bool toret = false;
			try
			{
				if (atom.Name.Equals("N"))
                {
					if (atom.BondCount == 3)
                    {
						bool toCustom = true;
						foreach (Bond b in atom.Bonds)
                        {
							if (b.GetOtherAtom(atom).Name.Equals(PTable.BromineSymbol))
                            {
								toCustom = false;
								break;
                            }
                        }
						toret = toCustom;
                    }
					else
                    {
						toret = true;
                    }
                }
				else if (atom.Name.Equals("S") && atom.BondCount == 2)
                {
					toret = true;
                }
				else if (atom.Name.Equals("O") && atom.LonePairs == 3)
                {
					toret = true;
				}
				else if (atom.Name.Equals("O") && atom.BondCount == 2)
                {
					// A two-bonded oxygen qualifies only when GetLonePairsPos gives exactly (1,0),
					// which happens when its bond vector sum has x equal to 0.
					Point p = GetLonePairsPos(atom);
					if (p.x == 1.0 && p.y == 0.0) { toret = true; }
				}
				else if (atom.Name.Equals("O") && atom.BondCount == 3)
                {
					toret = true;
                }
				else if (atom.Name.Equals("Cl") && atom.LonePairs == 4)
                {
					toret = true;
                }
			}
			catch (Exception x)
            {
				Log.Error(x);
            }
				return toret;
        }

		/// <summary>
		/// Returns 0 when no renderer or molecule is available; otherwise it asks CaldaDexAPIIO for
		/// the count, telling it whether the molecule is a reaction.
		/// </summary>
		private int GetAtomLonePairs(Atom atom)
        {
			int lp = 0;
			if (molRenderer != null && molRenderer.Molecule != null)
			{
				Molecule mol = molRenderer.Molecule;
				if (mol != null)
				{
					lp = CaldaDexAPIIO.GetAtomLonePairs(atom, mol, mol.IsReaction());
				}
			}
			return lp;
        }

		/// <summary>
		/// Places lone pairs on named sides. It asks GetLonePairSmartDirections for sides, trims
		/// the list with GetBestLoneDirections when there are too many, and pads or clears it with
		/// AdjustDirections when the count still differs. Each remaining side is drawn in black,
		/// whatever color the label uses. Exceptions are logged and drawing stops at that point.
		/// </summary>
		private void DrawCustomLonePairs(Atom atom, Utils.Point3d pos, BoundingBox label_bbox, BoundingBox whole_bbox, float right_bound, Color color, FontStyle font_style, FontFamily font_family, float font_height, float subfont_height, List<CanvasObject> toReturn)
        {
			try
			{
				// A single-bonded oxygen with bond order count 2 and two pairs always uses the
				// radial layout.
				if (atom.Name.Equals("O") && atom.BondOrderCount == 2 && atom.LonePairs == 2 && atom.BondCount == 1)
				{
					toReturn.AddRange(DrawLonePair(atom, toReturn));
				}
				else
				{
					List<string> aux = new List<string>();
					aux = GetLonePairSmartDirections(atom);

					if (aux.Count == 0)
					{
						toReturn.AddRange(DrawLonePair(atom, toReturn));
					}
					else
					{
						// Example: two pairs with [RIGHT, LEFT, TOP] trims to [RIGHT, LEFT] when
						// the charge is not negative.
						if (aux.Count > atom.LonePairs)
						{
							aux = this.GetBestLoneDirections(atom, aux);
						}
						// AdjustDirections may return an empty list; the radial layout is then
						// used instead.
						if (aux.Count != atom.LonePairs)
						{
							aux = AdjustDirections(atom, aux);
						}
						if (aux.Count == 0)
						{
							toReturn.AddRange(DrawLonePair(atom, toReturn));
							return;
						}
						// The caller passes the sub-font height as this method's font height, so
						// lone-pair glyphs are drawn at sub-font size.
						foreach (string dir in aux)
						{
							if (dir.ToUpper().Equals(AtomRenderer.RIGHT))
							{
								DrawLonePairRight(atom, pos, label_bbox, Color.Black, font_style, font_family, font_height, right_bound, toReturn);
							}
							else if (dir.ToUpper().Equals(AtomRenderer.LEFT))
							{
								DrawLonePairLeft(atom, pos, label_bbox, Color.Black, font_style, font_family, font_height, toReturn, aux);
							}
							else if (dir.ToUpper().Equals(AtomRenderer.TOP))
							{
								DrawLonePairTop(atom, pos, label_bbox, Color.Black, font_style, font_family, font_height, toReturn);
							}
							else if (dir.ToUpper().Equals(AtomRenderer.BOTTOM))
							{
								DrawLonePairBottom(atom, pos, label_bbox, Color.Black, font_style, font_family, font_height, toReturn);
							}
						}
					}
				}

			}
			catch (Exception x)
			{
				Log.Error(x);
			}
			
        }
		/// <summary>
		/// Adds missing sides in the order TOP, BOTTOM, RIGHT, LEFT, returning as soon as the count
		/// equals the atom's lone pairs. The passed list itself is changed. Example: three pairs
		/// and [LEFT] gives [LEFT, TOP, BOTTOM].
		/// </summary>
		private List<string> AdjustDirections(Atom atom, List<string> loneDirection)
        {
			try
			{
				if (!loneDirection.Contains(AtomRenderer.TOP))
                {
					loneDirection.Add(AtomRenderer.TOP);
					if (loneDirection.Count == atom.LonePairs)
                    {
						return loneDirection;
                    }
                }
				if (!loneDirection.Contains(AtomRenderer.BOTTOM))
				{
					loneDirection.Add(AtomRenderer.BOTTOM);
					if (loneDirection.Count == atom.LonePairs)
					{
						return loneDirection;
					}
				}
				if (!loneDirection.Contains(AtomRenderer.RIGHT))
				{
					loneDirection.Add(AtomRenderer.RIGHT);
					if (loneDirection.Count == atom.LonePairs)
					{
						return loneDirection;
					}
				}
				if (!loneDirection.Contains(AtomRenderer.LEFT))
				{
					loneDirection.Add(AtomRenderer.LEFT);
					if (loneDirection.Count == atom.LonePairs)
					{
						return loneDirection;
					}
				}
			}
			catch
            {

            }
			// When the count still does not match, for example a list already longer than the pair
			// count, an empty list is returned. This makes DrawCustomLonePairs fall back to the
			// radial layout.
			if (loneDirection.Count != atom.LonePairs)
            {
				loneDirection = new List<string>();
            }
			return loneDirection;
		}

		/// <summary>
		/// Proposes lone-pair sides from bond geometry. For a single-bonded atom, it uses a table
		/// keyed on where the neighbour lies, the pair count and the element. For other atoms, it
		/// starts from all four sides and removes those blocked by bonds. The list can be empty or
		/// longer than the pair count; callers trim or pad it.
		/// </summary>
		private List<string> GetLonePairSmartDirections(Atom a)
        {
			List<string> loneDirections = new List<string>();
			List<string> allDir = new List<string>() { AtomRenderer.RIGHT, AtomRenderer.LEFT, AtomRenderer.TOP, AtomRenderer.BOTTOM };
			// Terminal atoms: a neighbour to the right, left, directly below or directly above
			// selects a fixed side set. Pair counts with no table entry leave the list empty.
			if (a.BondCount == 1)
			{
				// for terminal atoms (only one bond)
				foreach (Bond b in a.Bonds)
				{
					Atom other = b.GetOtherAtom(a);
					if (other != null)
					{
						if (a.Xyz.x < other.Xyz.x)
						{
							if (a.LonePairs == 1)
							{
								loneDirections.Add(AtomRenderer.BOTTOM);
							}
							else if (a.LonePairs == 2)
							{
								if (a.Name.Equals(PTable.SulfurSymbol))
								{
									if (a.Xyz.y < (other.Xyz.y))
									{
										loneDirections.Add(AtomRenderer.LEFT);
										loneDirections.Add(AtomRenderer.RIGHT);
									}
									else
									{
										loneDirections.Add(AtomRenderer.LEFT);
										loneDirections.Add(AtomRenderer.RIGHT);
									}
								}
								else
								{
									loneDirections.Add(AtomRenderer.TOP);
									loneDirections.Add(AtomRenderer.BOTTOM);
								}
							}
							else if (a.LonePairs == 3)
							{

								if (a.Xyz.x < (other.Xyz.x) && a.Xyz.y > other.Xyz.y)
								{
									if (b.IsVertical())
									{
										loneDirections.Add(AtomRenderer.LEFT);
										loneDirections.Add(AtomRenderer.RIGHT);
										loneDirections.Add(AtomRenderer.BOTTOM);
									}
									else
									{
										loneDirections.Add(AtomRenderer.LEFT);
										loneDirections.Add(AtomRenderer.TOP);
										loneDirections.Add(AtomRenderer.BOTTOM);
									}
								}
								else
								{
									loneDirections.Add(AtomRenderer.TOP);
									loneDirections.Add(AtomRenderer.BOTTOM);
									loneDirections.Add(AtomRenderer.LEFT);
								}
							}
						}
						else if (a.Xyz.x > other.Xyz.x)
						{
							if (a.LonePairs == 1 && a.Name.Equals(PTable.NitrogenSymbol) && a.Xyz.y < other.Xyz.y)
							{
								loneDirections.Add(AtomRenderer.TOP);
							}
							else if (a.LonePairs == 1)
							{
								loneDirections.Add(AtomRenderer.RIGHT);
							}
							else if (a.LonePairs == 2)
							{
								if (a.Name.Equals(PTable.SulfurSymbol))
								{
									if (a.Xyz.y < (other.Xyz.y))
									{
										loneDirections.Add(AtomRenderer.LEFT);
										loneDirections.Add(AtomRenderer.RIGHT);
									}
									else
									{
										loneDirections.Add(AtomRenderer.TOP);
										loneDirections.Add(AtomRenderer.BOTTOM);
									}
								}
								else
								{
									loneDirections.Add(AtomRenderer.TOP);
									loneDirections.Add(AtomRenderer.BOTTOM);
								}
							}
							else if (a.LonePairs == 3)
							{
								if ((a.Xyz.x > (other.Xyz.x)) && a.Xyz.y > (other.Xyz.y))
								{
									if (b.IsVertical())
									{
										loneDirections.Add(AtomRenderer.LEFT);
										loneDirections.Add(AtomRenderer.RIGHT);
										loneDirections.Add(AtomRenderer.BOTTOM);
									}
									else
									{
										loneDirections.Add(AtomRenderer.TOP);
										loneDirections.Add(AtomRenderer.BOTTOM);
										loneDirections.Add(AtomRenderer.RIGHT);
									}
								}
								else
								{
									loneDirections.Add(AtomRenderer.TOP);
									loneDirections.Add(AtomRenderer.BOTTOM);
									loneDirections.Add(AtomRenderer.RIGHT);
								}
							}

						}
						else if (a.Xyz.x == other.Xyz.x && a.Xyz.y > other.Xyz.y)
						{
							if (a.LonePairs == 3)
							{
								loneDirections.Add(AtomRenderer.LEFT);
								loneDirections.Add(AtomRenderer.RIGHT);
								loneDirections.Add(AtomRenderer.BOTTOM);
							}
						}
						else if (a.Xyz.x == other.Xyz.x && a.Xyz.y < other.Xyz.y)
						{
							if (a.LonePairs == 2)
							{
								// fica em lados opostos
								loneDirections.Add(AtomRenderer.LEFT);
								loneDirections.Add(AtomRenderer.RIGHT);
							}
							else if (a.LonePairs == 3)
							{
								// fica em lados opostos
								loneDirections.Add(AtomRenderer.LEFT);
								loneDirections.Add(AtomRenderer.RIGHT);
								loneDirections.Add(AtomRenderer.TOP);
							}
						}
					}
				}
				// When the table gave fewer sides than pairs, more are added from the bond
				// direction. Some of these branches stop at the pair count and others do not, so
				// the list can end up longer than needed.
				if (loneDirections != null && loneDirections.Count > 0 && loneDirections.Count < a.LonePairs)
				{
					foreach (Bond b in a.Bonds)
					{
						Atom other = b.GetOtherAtom(a);
						if (a.Xyz.x > other.Xyz.x && a.Xyz.y > other.Xyz.y )
						{
							if (!loneDirections.Contains(AtomRenderer.RIGHT))
							{
								loneDirections.Add(AtomRenderer.RIGHT);
							}
							if (!loneDirections.Contains(AtomRenderer.TOP))
							{
								loneDirections.Add(AtomRenderer.TOP);
							}
							if (!loneDirections.Contains(AtomRenderer.BOTTOM))
							{
								loneDirections.Add(AtomRenderer.BOTTOM);
							}
						}
						else if (a.Xyz.x == other.Xyz.x && a.Xyz.y > other.Xyz.y)
						{
							if (!loneDirections.Contains(AtomRenderer.LEFT) && loneDirections.Count < a.LonePairs)
							{
								loneDirections.Add(AtomRenderer.LEFT);
							}
							if (!loneDirections.Contains(AtomRenderer.BOTTOM) && loneDirections.Count < a.LonePairs)
							{
								loneDirections.Add(AtomRenderer.BOTTOM);
							}
						}
						else if (a.Xyz.x == other.Xyz.x && a.Xyz.y < other.Xyz.y)
						{
							if (!loneDirections.Contains(AtomRenderer.LEFT) && loneDirections.Count < a.LonePairs)
							{
								loneDirections.Add(AtomRenderer.LEFT);
							}
							if (!loneDirections.Contains(AtomRenderer.TOP) && loneDirections.Count < a.LonePairs)
							{
								loneDirections.Add(AtomRenderer.TOP);
							}
						}
						else if (a.Xyz.x < other.Xyz.x && a.Xyz.y < other.Xyz.y)
						{
							if(!loneDirections.Contains(AtomRenderer.TOP))
                            {
								loneDirections.Add(AtomRenderer.TOP);
                            }
							if (!loneDirections.Contains(AtomRenderer.BOTTOM))
							{
								loneDirections.Add(AtomRenderer.BOTTOM);
							}
						}
                        else if (a.Xyz.x > other.Xyz.x && a.Xyz.y == other.Xyz.y)
                        {
							if (!loneDirections.Contains(AtomRenderer.TOP))
							{
								loneDirections.Add(AtomRenderer.TOP);
							}
							if (!loneDirections.Contains(AtomRenderer.BOTTOM))
							{
								loneDirections.Add(AtomRenderer.BOTTOM);
							}
						}
                        else if (a.Xyz.x > other.Xyz.x && a.Xyz.y < other.Xyz.y)
                        {
                            if (!loneDirections.Contains(AtomRenderer.LEFT))
                            {
                                loneDirections.Add(AtomRenderer.LEFT);
                            }
                        }
                        else if ((a.Xyz.x < other.Xyz.x && a.Xyz.y > other.Xyz.y) && !loneDirections.Contains(AtomRenderer.TOP))
                        {
							loneDirections.Add(AtomRenderer.TOP);
						}
					}
				}
				return loneDirections;
			}
			else
			{
				// For atoms with zero or several bonds, the sprout direction's x sign picks one of
				// three removal tables. When it is positive and the atom does not have exactly two
				// or three bonds, one side is chosen from the direction alone.
				Point pt = a.SensibleSproutDirectionForLone;
				// The x equal to 0 case removes sides but returns through the shared loop at the
				// end, which copies the remaining sides in the order RIGHT, LEFT, TOP, BOTTOM.
				if(pt.x == 0)
                {
					foreach(Bond b in a.Bonds)
                    {
						Atom other = b.GetOtherAtom(a);
						if (a.Xyz.x > other.Xyz.x && a.Xyz.y > other.Xyz.y)
						{
							allDir.Remove(AtomRenderer.RIGHT);
						}
						else if(a.Xyz.x > other.Xyz.x && a.Xyz.y == other.Xyz.y)
                        {
							allDir.Remove(AtomRenderer.LEFT);
						}
                        else if (a.Xyz.x > other.Xyz.x && a.Xyz.y <= other.Xyz.y)
                        {
							allDir.Remove(AtomRenderer.LEFT);
						}
						else if (a.Xyz.x == other.Xyz.x && a.Xyz.y < other.Xyz.y)
						{
							allDir.Remove(AtomRenderer.BOTTOM);
						}
						else if (a.Xyz.x == other.Xyz.x && a.Xyz.y > other.Xyz.y)
						{
							allDir.Remove(AtomRenderer.TOP);
						}
						else if (a.Xyz.x < other.Xyz.x && a.Xyz.y <= other.Xyz.y)
						{
							allDir.Remove(AtomRenderer.RIGHT);
						}
						else if (a.Xyz.x < other.Xyz.x && a.Xyz.y > other.Xyz.y)
						{
							allDir.Remove(AtomRenderer.LEFT);
						}
					}
                }
				else if(pt.x < 0)
				{
					int i = 0;
                    foreach (Bond b in a.Bonds)
                    {
                        Atom other = b.GetOtherAtom(a);
                        if (a.Xyz.x < other.Xyz.x && a.Xyz.y > other.Xyz.y)
                        {
							if (a.BondCount == 3 && !a.Name.Equals(PTable.NitrogenSymbol))
                            {
								allDir.Remove(AtomRenderer.TOP);
							}
							else if (a.BondCount == 2 && a.Name.Equals(PTable.NitrogenSymbol))
                            {
								allDir.Remove(AtomRenderer.RIGHT);
								allDir.Remove(AtomRenderer.BOTTOM);
							}
							else if(a.BondCount == 3 && a.Name.Equals(PTable.NitrogenSymbol) && i != 0)
                            {
								allDir.Remove(AtomRenderer.RIGHT);
							}
							else if (a.BondCount == 3 && a.Name.Equals(PTable.NitrogenSymbol))
                            {
								allDir.Remove(AtomRenderer.LEFT);
							}
							else
							{
								allDir.Remove(AtomRenderer.BOTTOM);
							}
                        }
                        else if (a.Xyz.x < other.Xyz.x && a.Xyz.y < other.Xyz.y)
                        {
                            allDir.Remove(AtomRenderer.TOP);
							if (a.Name.Equals(PTable.NitrogenSymbol) && a.BondCount == 3)
                            {
								allDir.Remove(AtomRenderer.BOTTOM);
								if (!allDir.Contains(AtomRenderer.RIGHT) && allDir.Count != a.LonePairs)
                                {
									allDir.Add(AtomRenderer.RIGHT);
                                }
                            }
							
                        }
                        else if (a.Xyz.x > other.Xyz.x && a.Xyz.y > other.Xyz.y)
                        {
							if(a.BondCount == 2)
                            {
								allDir.Remove(AtomRenderer.RIGHT);
                            }



							else if (a.BondCount == 3 && a.Name.Equals(PTable.NitrogenSymbol) && i == 1)
                            {
								allDir.Remove(AtomRenderer.RIGHT);
							}
							else
                            {
								allDir.Remove(AtomRenderer.LEFT);
							}
							
                        }
                        else if (a.Xyz.x < other.Xyz.x && a.Xyz.y == other.Xyz.y)
                        {
							allDir.Remove(AtomRenderer.RIGHT);
							if (a.BondCount == 2)
                            {
								allDir.Remove(AtomRenderer.TOP);
								allDir.Remove(AtomRenderer.LEFT);
							}
						}
                        else if(a.Xyz.x == other.Xyz.x && a.Xyz.y < other.Xyz.y)
                        {
							allDir.Remove(AtomRenderer.RIGHT);
						}
						else if(a.Xyz.x == other.Xyz.x && a.Xyz.y > other.Xyz.y)
                        {
							if (a.Name.Equals(PTable.NitrogenSymbol) && a.BondCount == 3)
							{
								allDir.Remove(AtomRenderer.TOP);
							}
							else
                            {
								allDir.Remove(AtomRenderer.RIGHT);
							}
						}
						else if (a.Xyz.x > other.Xyz.x && a.Xyz.y < other.Xyz.y)
                        {
							if (a.BondCount == 2)
                            {
								allDir.Remove(AtomRenderer.RIGHT);
							}
							else if (a.BondCount == 3 && a.Name.Equals(PTable.NitrogenSymbol))
                            {
								allDir.Remove(AtomRenderer.RIGHT);
							}
						}
						else if (a.Xyz.x > other.Xyz.x && a.Xyz.y == other.Xyz.y && a.BondCount == 3 && a.Name.Equals(PTable.NitrogenSymbol))
						{
							allDir.Remove(AtomRenderer.LEFT);
						}
						i++;
                    }
					foreach (string ds in allDir)
					{
						if (!loneDirections.Contains(ds))
						{
							loneDirections.Add(ds);
						}
					}
					return loneDirections;
				}
				else
				{
                    // For two or three bonds with a non-negative x direction, each bond removes
                    // the side it crowds, with nitrogen and oxygen exceptions keyed on bond count
                    // and position.
                    if (a.BondCount == 3 || a.BondCount == 2)
                    {
                        int i = 0;
                        foreach (Bond b in a.Bonds)
                        {
                            Atom other = b.GetOtherAtom(a);
                            if (a.Xyz.x < other.Xyz.x && a.Xyz.y > other.Xyz.y)
                            {
								if(a.BondCount == 2 && a.Name.Equals(PTable.NitrogenSymbol))
                                {
									allDir.Remove(AtomRenderer.RIGHT);
								}
                                else if (a.BondCount == 3 && a.Name.Equals(PTable.NitrogenSymbol) && i != 2)
                                {
									allDir.Remove(AtomRenderer.LEFT);
								}
								else if (a.BondCount == 3 && a.Name.Equals(PTable.NitrogenSymbol) && i == 2)
								{
									allDir.Remove(AtomRenderer.RIGHT);
								}
								else
                                {
									allDir.Remove(AtomRenderer.BOTTOM);
								}
                            }
							else if(a.Xyz.x < other.Xyz.x && a.Xyz.y < other.Xyz.y)
                            {
                                if (a.BondCount == 3 && a.Name.Equals(PTable.NitrogenSymbol))
                                {
									allDir.Remove(AtomRenderer.RIGHT);
								}
								else
                                {
									allDir.Remove(AtomRenderer.TOP);
								}
							}
							else if (a.Xyz.x > other.Xyz.x && a.Xyz.y > other.Xyz.y)
							{
								if(a.BondCount == 3 && a.Name.Equals(PTable.NitrogenSymbol) && i == 0)
                                {
									allDir.Remove(AtomRenderer.BOTTOM);
								}
                                else if (a.BondCount == 3 && a.Name.Equals(PTable.NitrogenSymbol))
								{
									allDir.Remove(AtomRenderer.TOP);
								}
								else
                                {
									allDir.Remove(AtomRenderer.LEFT);
								}
							}
                            else if (a.Xyz.x < other.Xyz.x && a.Xyz.y == other.Xyz.y)
                            {
								allDir.Remove(AtomRenderer.RIGHT);
								if(a.BondCount == 2)
                                {
									allDir.Remove(AtomRenderer.TOP);
									allDir.Remove(AtomRenderer.LEFT);
								}
							}
							else if (a.Xyz.x > other.Xyz.x && a.Xyz.y == other.Xyz.y)
							{
								// para casos de enxofre de formula de sulfato por exemplo
								if (a.BondCount == 2)
								{
									allDir.Remove(AtomRenderer.TOP);
									allDir.Remove(AtomRenderer.BOTTOM);
								}
							}
							else if (a.Xyz.x == other.Xyz.x && a.Xyz.y < other.Xyz.y)
                            {
                                if (a.BondCount == 2 && a.Name.Equals(PTable.OxygenSymbol))
                                {
									allDir.Remove(AtomRenderer.BOTTOM);
								}
                                else
                                {
									allDir.Remove(AtomRenderer.RIGHT);
								}
							}
							else if(a.Xyz.x == other.Xyz.x && a.Xyz.y > other.Xyz.y)
                            {
								if(a.BondCount == 2 && a.Name.Equals(PTable.OxygenSymbol))
                                {
									allDir.Remove(AtomRenderer.BOTTOM);
								}
								else
                                {
									allDir.Remove(AtomRenderer.RIGHT);
								}
							}
							else if(a.Xyz.x > other.Xyz.x && a.Xyz.y < other.Xyz.y)
                            {
								if(a.BondCount == 2 && a.Name.Equals(PTable.NitrogenSymbol) && i == 0)
                                {
									allDir.Remove(AtomRenderer.RIGHT);
								}
                                else if (a.BondCount == 2 && a.Name.Equals(PTable.NitrogenSymbol))
                                {
									allDir.Remove(AtomRenderer.BOTTOM);
								}
								else if(a.BondCount == 3 && a.Name.Equals(PTable.NitrogenSymbol))
                                {
									allDir.Remove(AtomRenderer.BOTTOM);
								}

							}
							i++;
						}
						foreach (string ds in allDir)
						{
							if (!loneDirections.Contains(ds))
							{
								loneDirections.Add(ds);
							}
						}

						
						return loneDirections;
					}
					else
					{
					
						// Single-side choice. Example: (0.8, 0.3) gives RIGHT, because |x| is
						// larger than |y|; (0.2, -0.9) gives LEFT, because both components are
						// below 1.
						double m = Math.Abs(pt.x);
						if (m > Math.Abs(pt.y))
						{
							if (!loneDirections.Contains(AtomRenderer.RIGHT))
							{
								loneDirections.Add(AtomRenderer.RIGHT);
							}
						}
						else if (pt.x < 1 && pt.y < 1)
						{
							if (!loneDirections.Contains(AtomRenderer.LEFT))
							{
								loneDirections.Add(AtomRenderer.LEFT);
							}
						}
						else if(pt.y < 0)
                        {
							if (!loneDirections.Contains(AtomRenderer.TOP))
							{
								loneDirections.Add(AtomRenderer.TOP);
							}
						}
						else
                        {
							if (!loneDirections.Contains(AtomRenderer.BOTTOM))
							{
								loneDirections.Add(AtomRenderer.BOTTOM);
							}
						}
						return loneDirections;
					}
				}
				foreach (string ds in allDir)
				{
					if (!loneDirections.Contains(ds))
					{
						loneDirections.Add(ds);
					}
				}
				return loneDirections;
			}
		}
		/// <summary>
		/// Keeps at most LonePairs entries from an over-long list, accepting each side only when
		/// its pairing rule holds. If nothing is accepted, the input list is returned unchanged.
		/// </summary>
		private List<string> GetBestLoneDirections(Atom atom, List<string> loneDirection)
        {
			int lonePairs = atom.LonePairs;
			int bondCount = atom.BondCount;
			int charge = atom.Charge;
			List<string> lone = new List<string>();
			try
            {
				foreach (string str in loneDirection)
                {
					if(lone.Count == lonePairs)
                    {
						break;
                    }
					if(!lone.Contains(str))
                    {
						if(str.Equals(AtomRenderer.RIGHT))
                        {
							// RIGHT is kept when LEFT is also proposed or there is a single pair,
							// and only if the charge is not negative. LEFT is kept alongside
							// RIGHT, or for a negatively charged atom with no bonds.
							if((loneDirection.Contains(AtomRenderer.LEFT) || lonePairs == 1) && charge >= 0)
                            {
								lone.Add(str);
                            }
                        }
						else if(str.Equals(AtomRenderer.LEFT))
                        {
							if(loneDirection.Contains(AtomRenderer.RIGHT))
                            {
								lone.Add(str);
							}
							else if(charge < 0 && bondCount == 0)
                            {
								lone.Add(str);
							}
                        }
						else if(str.Equals(AtomRenderer.TOP))
                        {
							if(loneDirection.Contains(AtomRenderer.BOTTOM) && loneDirection.Count < lonePairs)
                            {
								lone.Add(str);
							}
							else if(loneDirection.Contains(AtomRenderer.BOTTOM) && lonePairs < loneDirection.Count && atom.Name.Equals(PTable.NitrogenSymbol))
                            {
								lone.Add(str);
							}
						}
						else if(str.Equals(AtomRenderer.BOTTOM) && loneDirection.Contains(AtomRenderer.TOP) && lonePairs < loneDirection.Count)
                        {
							lone.Add(str);
                        }
                    }
                }
				// Returns the original list rather than an empty one, so the caller still has
				// sides to draw.
				if(lone.Count == 0)
                {
					lone = loneDirection;
                }
            }
			catch(Exception x)
            {
				throw x;
            }
			return lone;
        }

		/// <summary>
		/// Draws a left-side pair as a bar or colon followed by spaces, in bold, left-anchored one
		/// font height before the given box. Example: left edge 1000 and height 200 give x = 800;
		/// an H on the left or a negative charge without RIGHT subtracts 75 more, to 725; the text
		/// is then moved a further 60 to the left.
		/// </summary>
		private BoundingBox DrawLonePairLeft(Atom atom, Utils.Point3d pos, BoundingBox whole_bbox, Color color, FontStyle font_style, FontFamily font_family, float font_height, List<CanvasObject> returnedObjects, List<string> loneDirection)
		{
			try
			{
				float x = (float)whole_bbox.Left - font_height;
				if (atom.HPosition == Atom.HPositionEnum.LEFT || ((atom.Charge < 0) && !loneDirection.Contains(AtomRenderer.RIGHT)))
				{
					x -= 75;
				}
				float y = (float)(pos.y);
				int y_pos = MoleculeRenderer.LeftCenter;
				string str = string.Empty;
				if (atom.LonePairStyle == 1)
				{
					str = "|      ";
				}
				else if (atom.LonePairStyle == 2)
				{
					str = ":      ";
				}
				font_style = FontStyle.Bold;
				CanvasText ctx = molRenderer.GetTextwithStyleAndFamily(atom, this, x, y, font_height, str, y_pos, color, null, font_style, font_family);
				returnedObjects.Add(ctx);
				BoundingBox box = new BoundingBox();
				IncorporateBoundingBox(box, ctx);
				box.Translate(-60, 0);
				ctx.Translate(-60, 0);
				return box;
			}
			catch
			{
			}
			return new BoundingBox();
		}
		/// <summary>
		/// Draws a bottom pair as "__" or ".." in bold, centered on pos.x and top-anchored at the
		/// larger y of the box. It is then shifted by -40 for bars or -20 for dots.
		/// </summary>
		private BoundingBox DrawLonePairBottom(Atom atom, Utils.Point3d pos, BoundingBox whole_bbox, Color color, FontStyle font_style, FontFamily font_family, float font_height, List<CanvasObject> returnedObjects)
		{
			float x;
			float y;
			int y_pos = MoleculeRenderer.LeftCenter;
			try
			{
				x = (float)pos.x;
				y = (float)Math.Max(whole_bbox.Bottom, whole_bbox.Top);
				y_pos = CanvasText.Top | CanvasText.HorizontalCenter;
				string str = string.Empty;
				double sumTranslate = -40;
				if (atom.LonePairStyle == 1)
				{
					str = "__";
				}
				else if (atom.LonePairStyle == 2)
				{
					str = "..";
					sumTranslate = -20;
				}
				font_style = FontStyle.Bold;
				CanvasText ctx = molRenderer.GetTextwithStyleAndFamily(atom, this, x, y, font_height, str, y_pos, color, null, font_style, font_family);
				returnedObjects.Add(ctx);
				BoundingBox box = new BoundingBox();
				IncorporateBoundingBox(box, ctx);
				box.Translate(0, sumTranslate);
				ctx.Translate(0, sumTranslate);
				return box;
			}
			catch
			{
			}
			return new BoundingBox();
		}
		/// <summary>
		/// Mirror of the bottom case. The text is bottom-anchored at the smaller y of the box and
		/// shifted by -20 for bars or -5 for dots.
		/// </summary>
		private BoundingBox DrawLonePairTop(Atom atom, Utils.Point3d pos, BoundingBox whole_bbox, Color color, FontStyle font_style, FontFamily font_family, float font_height, List<CanvasObject> returnedObjects)
		{
			float x;
			float y;
			int y_pos = CanvasText.Bottom | CanvasText.HorizontalCenter;
			try
			{
				x = (float)pos.x;
				y = (float)Math.Min(whole_bbox.Bottom, whole_bbox.Top);
				y_pos = CanvasText.Bottom | CanvasText.HorizontalCenter;
				string str = string.Empty;
				double translateSum= -20;
				if (atom.LonePairStyle == 1)
				{
					str = "__";
				}
				else if (atom.LonePairStyle == 2)
				{
					str = "..";
					translateSum = -5;
				}
				font_style = FontStyle.Bold;
				CanvasText ctx = molRenderer.GetTextwithStyleAndFamily(atom, this, x, y, font_height, str, y_pos, color, null, font_style, font_family);
				returnedObjects.Add(ctx);
				BoundingBox box = new BoundingBox();
				IncorporateBoundingBox(box, ctx);
				box.Translate(0, translateSum);
				ctx.Translate(0, translateSum);
				return box;
			}
			catch
			{
			}
			return new BoundingBox();
		}
		/// <summary>
		/// Draws " |" or " :" in bold, starting at right_bound on the atom's y. It returns the
		/// given box grown by the glyphs.
		/// </summary>
		private BoundingBox DrawLonePairRight(Atom atom, Utils.Point3d pos, BoundingBox atom_bbox, Color color, FontStyle font_style, FontFamily font_family, float font_height, float right_bound, List<CanvasObject> returnedObjects)
		{
			BoundingBox whole_bbox = new BoundingBox();
			try
			{
				float y = (float)pos.y;
				whole_bbox.IncorporateBoundingBox(atom_bbox);
				string str = string.Empty;
				if (atom.LonePairStyle == 1)
				{
					str = " |";
				}
				else if (atom.LonePairStyle == 2)
				{
					str = " :";
				}
				font_style = FontStyle.Bold;
				CanvasText ctx = molRenderer.GetTextwithStyleAndFamily(atom, this, right_bound, y, font_height, str, MoleculeRenderer.LeftCenter, color, null, font_style, font_family);
				returnedObjects.Add(ctx);
				IncorporateBoundingBox(whole_bbox, ctx);
			}
			catch
			{
			}
			return whole_bbox;
		}

		/// <summary>
		/// Lone-pair direction. With several bonds it is the bond vector sum, replaced by (1,0)
		/// when its x is 0. With one bond it is the sum itself, and with none it is (1,0).
		/// </summary>
		private Point GetLonePairsPos(Atom a)
        {
			if (a.Bonds.Count > 1)
			{
				Point p = a.VectorSumOfBonds1(true, false);
				if (p.x == 0)
				{
					return new Point(1, 0);
				}
				return p;
			}
			else if (a.Bonds.Count == 1)
			{
				return a.VectorSumOfBonds1(true, false);
			}
			else
			{
				return new Point(1, 0);
			}
		}

		/// <summary>
		/// Radial lone-pair layout. Pairs sit on a circle of radius v around the middle of the
		/// label box. An odd count puts one pair straight along the lone-pair direction, and the
		/// rest come as mirrored pairs at growing angles on either side of it. Only pair styles 1
		/// (lines) and 2 (dots) produce shapes. Exceptions are logged and whatever was built is
		/// returned.
		/// </summary>
		private List<CanvasObject> DrawLonePair(Atom a, List<CanvasObject> atomLabels)
		{
			List<CanvasObject> objOut = new List<CanvasObject>();
			if (a.LonePairStyle == 0 && a.LonePairs == 0) { return objOut; }
			try
			{
				Point[] minmax = getMinMaxPoints(a, atomLabels);
				// v is 0.6 of the label box diagonal, or 0.95 when hydrogens are forced left and
				// the direction points left and toward positive y.
				double v = minmax[0].DistanceXY(minmax[1])*0.60;
				// marg is a quarter of the bead radius times the bond length. It sets the
				// half-length of pair lines and the offset between dots.
				double marg = prefs.PolymerBeadRadius*molRenderer.Preferences.StandardBondLength * 0.25;
				Point minAt = Point.Mid(minmax[0], minmax[1]);
				Point dir = GetLonePairsPos(a);
				if (a.HPosition == Atom.HPositionEnum.LEFT && dir.x < 0 && dir.y > 0)
				{
					v = minmax[0].DistanceXY(minmax[1]) * 0.95;
				}
						
						
				int turns = 0;
				// The base angle is atan((marg / v) × 1.8). Example: marg 0.1 and v 0.9 give
				// atan(0.2), about 0.197 radians.
				double actAng = Math.Atan(marg / v * 1.8);
				
				double holder = 0;
				 
				// With an odd count, the single pair is drawn first; for a three-bonded nitrogen
				// its direction is first rotated by the base angle plus 2.8 radians. holder then
				// carries the base angle into the mirrored pairs.
				if ((a.LonePairs & 1) > 0)
				{
					if (a.Name.Equals("N") && a.BondCount == 3)
						dir.RotateAroundOrigin(actAng + 2.8);
	
					Point pt = new Point(minAt.x + v * dir.x, minAt.y + v * dir.y);
					if (a.LonePairStyle == 1)
					{
						AddPairLine(a, objOut, marg, dir, pt);
					}
					else if (a.LonePairStyle == 2)
					{
						AddPairDots(a, objOut, marg, dir, pt);
					}
					holder = actAng;
					turns++;
			
				}
				// Count trace: one pair gives turns 3 and no loop. Two pairs give turns 2 and one
				// loop of two. Three pairs give turns 3 and one loop, and four give turns 2 and 4,
				// so the drawn count always equals LonePairs.
				turns += 2;
				for (; turns <= a.LonePairs; turns += 2)
				{
					Point dr = new Point(dir);
					dr.RotateAroundOrigin(GetFirstDirection(a, holder, actAng, turns));
					Point pt1 = new Point(minAt.x + v * dr.x, minAt.y + v * dr.y);
					if (a.LonePairStyle == 1)
					{
						AddPairLine(a, objOut, marg, dr, pt1);
					}
					else if (a.LonePairStyle == 2)
					{
						AddPairDots(a, objOut, marg, dr, pt1);
					}
					// The second of each pair uses negated offsets, so with default rules it
					// mirrors the first. Example: holder 0.197 and turns 3 give +0.788 and -0.788
					// radians.
					dr = new Point(dir);
					dr.RotateAroundOrigin(GetSecondDirection(a, -holder, -actAng, turns));
					Point pt2 = new Point(minAt.x + v * dr.x, minAt.y + v * dr.y);
					if (a.LonePairStyle == 1)
					{
						AddPairLine(a, objOut, marg, dr, pt2);
					}
					else if (a.LonePairStyle == 2)
					{
						AddPairDots(a, objOut, marg, dr, pt2);
					}
				}
			}
			catch (Exception x)
			{
				Log.Error(x);
			}
			return objOut;
		}

		/// <summary>
		/// Angle for the mirrored side: the default is angle_off plus hangle times turn. Element
		/// rules replace it: a two-bonded oxygen not facing (1,0) gets 4.2 times wider spacing;
		/// single-bonded oxygen and sulfur get fixed offsets of 1.2 or 1.3; bromine, chlorine and
		/// iodine get fixed multiples of hangle.
		/// </summary>
		private double GetSecondDirection(Atom a, double angle_off, double hangle, int i)
        {
			double toret = angle_off + (hangle * i);
			if (a.Name.Equals(PTable.OxygenSymbol) && a.BondCount == 2 && a.BondCount == 2)
            {
				Point p = GetLonePairsPos(a);
				if (p.x != 1.0 || p.y != 0.0)
				{
					toret = angle_off + (hangle * i * 4.2);
				}

			}
			else if (a.Name.Equals(PTable.OxygenSymbol) && a.BondCount == 1 && a.BondOrderCount == 1)
            {
				toret = angle_off + hangle - 1.2;
			}
			else if (a.Name.Equals(PTable.SulfurSymbol) && a.BondCount == 1)
            {
				if ((int)a.HPosition == -1)
				{
					toret = angle_off + hangle - 1.2;
				}
				else
				{
					toret = angle_off + hangle - 1.3;
				}
            }
			else if (a.Name.Equals(PTable.BromineSymbol))
            {
				if (a.LonePairStyle == 1)
                {
					toret = angle_off + hangle * 3.7;
				}
                else
                {
					toret = angle_off + hangle * 3.2;
				}
			}
			else if (a.Name.Equals(PTable.ClorineSymbol))
            {
				if (a.Charge < 0)
                {
					toret = angle_off + hangle * 5;
				}
                else
                {
					toret = angle_off + hangle * 3.6;
				}

			}
			else if(a.Name.Equals(PTable.IodineSymbol))
            {
				toret = angle_off + hangle * 2.65;
			}
			return toret;
		}

		/// <summary>
		/// Angle for the first side, matching GetSecondDirection but with the fixed offsets added
		/// instead of subtracted. A two-bonded oxygen not facing (1,0) uses hangle minus 0.15 here
		/// rather than a widened spacing.
		/// </summary>
		private double GetFirstDirection(Atom a, double angle_off, double hangle, int i)
        {
			double toret = angle_off + (hangle * i);
			if (a.Name.Equals(PTable.OxygenSymbol) && a.BondCount == 2)
			{
				Point p = GetLonePairsPos(a);
				if (p.x != 1.0 || p.y != 0.0)
				{
					toret = angle_off + hangle - 0.15;
				}
			}
			else if (a.Name.Equals(PTable.OxygenSymbol) && a.BondCount == 1)
			{
				if (a.BondOrderCount == 1)
				{
					toret = angle_off + hangle + 1.2;
				}
			}
			else if (a.Name.Equals(PTable.SulfurSymbol) && a.BondCount == 1)
			{
				if ((int)a.HPosition == -1)
				{
					toret = angle_off + hangle + 1.2;
				}
				else
				{
					toret = angle_off + hangle + 1.3;
				}
			}
			else if (a.Name.Equals(PTable.BromineSymbol))
			{
				toret = angle_off + hangle * 3.7;
			}
			else if (a.Name.Equals(PTable.ClorineSymbol))
			{
				if (a.Charge < 0)
				{
					toret = angle_off + hangle * 5;
				}
				else
				{
					toret = angle_off + hangle * 3.6;
				}

			}
			else if (a.Name.Equals(PTable.IodineSymbol))
			{
				toret = angle_off + hangle * 2.65;
			}
			return toret;
		}

		/// <summary>
		/// Draws two circles of radius crr on either side of p, perpendicular to dir, plus a
		/// three-point angle object at p. These shapes use the atom pen color or black and cannot
		/// be selected.
		/// </summary>
		private void AddOrbital(Atom a, List<CanvasObject> toReturn, double crr, Point dir, Point p)
        {
			CanvasCircle orbitalCircle = new CanvasCircle(p.x + (dir.y * crr), p.y - (dir.x * crr), crr, a.PenColor.Equals(Color.Empty) ? Color.Black : a.PenColor, Color.Empty);
			orbitalCircle.CanvasLayer = MoleculeRenderer.ATOM_LAYER;
			orbitalCircle.Selectable = false;
			toReturn.Add(orbitalCircle);

			orbitalCircle = new CanvasCircle(p.x - (dir.y * crr), p.y + (dir.x * crr), crr, a.PenColor.Equals(Color.Empty) ? Color.Black : a.PenColor, Color.Empty);
			orbitalCircle.CanvasLayer = MoleculeRenderer.ATOM_LAYER;
			orbitalCircle.Selectable = false;
			toReturn.Add(orbitalCircle);

			// now add a small arc between them
			Point pOld = new Point(p.x, p.y - (dir.x / 2));
			Point pCent = new Point(p.x, p.y );
			Point pNew = new Point(p.x, p.y );
			Canvas3PointAngle arc = new Canvas3PointAngle(pOld, pCent, pNew, Color.Black);
			arc.CanvasLayer = MoleculeRenderer.ATOM_LAYER;
			arc.Selectable = false;
			toReturn.Add(arc);
		}
		/// <summary>
		/// Two dots of radius 9: one offset perpendicular to dir by crr, and one at p itself.
		/// </summary>
		private void AddPairDots(Atom a, List<CanvasObject> toReturn, double crr, Point dir, Point p)
		{
			CanvasCircle dot = new CanvasCircle(p.x + (dir.y * crr), p.y - (dir.x * crr), 9 , a.PenColor.Equals(Color.Empty) ? Color.Black : a.PenColor, Color.Empty);
			dot.CanvasLayer = MoleculeRenderer.ATOM_LAYER;
			dot.Selectable = false;
			toReturn.Add(dot);

			dot = new CanvasCircle(p.x , p.y , 9, a.PenColor.Equals(Color.Empty) ? Color.Black : a.PenColor, Color.Empty);
			dot.CanvasLayer = MoleculeRenderer.ATOM_LAYER;
			dot.Selectable = false;
			toReturn.Add(dot);
		}
		/// <summary>
		/// A line centered on p and perpendicular to dir, 3 × crr long; with crr 0.1 it runs from
		/// 0.15 on one side to 0.15 on the other.
		/// </summary>
		private void AddPairLine(Atom a, List<CanvasObject> toReturn, double crr, Point dir, Point p)
        {
			CanvasLine line = new CanvasLine(p.x + (dir.y * crr * 1.5), p.y - (dir.x * crr * 1.5), p.x - (dir.y * crr * 1.5), p.y + (dir.x * crr * 1.5), a.PenColor.Equals(Color.Empty) ? Color.Black : a.PenColor);
			line.CanvasLayer = MoleculeRenderer.ATOM_LAYER;
			line.Selectable = false;
			toReturn.Add(line);
		}

		/// <summary>
		/// Draws an element label and then hands its text box to the hydrogen and property
		/// placement. It returns the text together with hydrogen, property and lone-pair objects.
		/// </summary>
		private List<CanvasObject> DrawAtomLabel(Atom atom, Point pos, Color color, FontFamily font_family, float font_height, bool isItalic = false)
		{
			List<CanvasObject> atom_objects = new List<CanvasObject>();

			string label = null;

			// Label source precedence: atom list label, then R-group label, then the alias in ELM
			// mode, and otherwise the atom name. A name starting with a tilde is shown negated, so
			// "~N" becomes "NOT N".
			if (atom.GetArrayListProperty(Atom.ATOMNAMELIST) != null)
			{
				label = atom.AtomListLabel;
			}
			else if (atom.GetArrayListProperty(Atom.RGROUP_LABELLOCATION) != null)
			{
				label = atom.RGroupLabel;
			}
			else if (Mode == ApplicationMode.ELM && atom.Alias != null && atom.Alias.Length > 0)
			{
				label = atom.Alias;
			}
			else 
			{
				label = atom.Name;
				if (label != null && label.Length > 0 && label[0] == '~') {
					label = "NOT " + label.Substring(1);
				}
			}
			
			// Nothing is drawn at near-zero scale, and the caller's AddRange receives an empty list.
			if (molRenderer.OverallScale < 0.001)
			{
				return atom_objects;
			}
			Sgroup ParentSequence = atom.GetSequenceParent();
			// Atom type 16 inside a collapsed sequence marked as cysteine, with the matching
			// preference on, is moved to the position the molecule renderer computes for it. The
			// sequence object is validated first.
			if (atom.Type == 16 && ParentSequence != null && prefs.DisplaySulfurInCysSequence &&
					!ParentSequence.ExpandedFlag && ParentSequence.IsCysSequence) {

				molRenderer.ValidateFoundationObject(ParentSequence);
				pos = molRenderer.GetSulfurInCysPos(ParentSequence, atom);
			}
			float subfont_height = font_height * 0.8f;
			FontStyle font_style = atom.GetFontStyle(prefs.ChemLabelFont.Style);
			if (isItalic)
            {
				font_style = FontStyle.Italic;
            }
			CanvasText text = molRenderer.GetTextwithStyleAndFamily(atom, this, pos.x, pos.y, font_height, label, LabelJustification(atom), color, null, font_style, font_family);
			text.Selectable = true;
			text.AddTag("atom_symbol_or_alias");
			atom_objects.Add(text);

			// start building text bounding box
			BoundingBox textgbox = new BoundingBox();
			BoundingBox whole_bbox = new BoundingBox();

			//Update Text Length to fit angstroms
			text.UpdateBoundingBox();

			// The text box is built from the text region after UpdateBoundingBox, so it follows
			// the glyphs rather than the requested position.
			foreach (Point p in text.getTextRegion(0.0))
			{
				textgbox.IncorporatePoint(p);
			}
			whole_bbox.IncorporateBoundingBox(textgbox);
			float right_bound = (float)textgbox.Right;
			BoundingBox right_h = null;
			bool DisplayHydrogens =  ReallyNeedsHydrogenLabel(atom);
			// hpos stays -1 when no hydrogen label is wanted. An implicit count of -1 forces the
			// right side, which draws "(H0)".
			int hpos = -1;
			
			if (DisplayHydrogens)
			{
				hpos = GetHydrogenPosition(atom);
				if (atom.ImplicitHydrogenCount == -1) { hpos = AtomRenderer.HYDROGEN_RIGHT; }
				// A right-side hydrogen is drawn before the properties, so right_bound already
				// lies past the "H" and charge or valence text follows it.
				if (hpos == AtomRenderer.HYDROGEN_RIGHT)
				{
					right_h = DrawHydrogenLabelOnRight(atom, pos, textgbox, color, font_style, font_family, font_height, out right_bound, atom_objects);
				}
			}
			// The hydrogen-on-right flag makes AttachPropertiesToLabel lift the radical above the
			// label rather than placing it after the text.
			whole_bbox = AttachPropertiesToLabel(textgbox, pos, atom, (hpos == AtomRenderer.HYDROGEN_RIGHT), right_bound, subfont_height, color, font_style, font_family, atom_objects);
			if (right_h != null) { whole_bbox.IncorporateBoundingBox(right_h); }
			// Other hydrogen positions are drawn after the properties, so above, below and left
			// placement use the whole box including those texts.
			if (hpos >= AtomRenderer.HYDROGEN_AUTO && hpos != AtomRenderer.HYDROGEN_RIGHT)
			{
				right_h =
				DrawHydrogenLabelNotOnRight(atom, pos, textgbox, whole_bbox, hpos, color, font_style, font_family, font_height, atom_objects);
				whole_bbox.IncorporateBoundingBox(right_h);
			}
			
			return atom_objects;
		}

		/// <summary>
		/// Draws a star atom as a zigzag line across its single bond, then adds hydrogens and
		/// properties around the line's box as DrawAtomLabel does for text. It returns null when
		/// the bond count is not 1, though GetCanvasObjects checks that first.
		/// </summary>
		private List<CanvasObject> DrawStarZigZag(Atom atom, Point atomPos, Color color, FontFamily font_family, float font_height)
        {
			if (atom.BondCount != 1)
            {
				return null;
            }
			Bond b = atom.GetBond(0);
			Atom at = b.GetOtherAtom(atom);
			int width = b.PenWidth;
			if(width < 1)
            {
				width = (int)(prefs.BondLineThickness * 10);
            }
			// The zigzag runs perpendicular to the bond through the label position, half a bond
			// length each way. Its amplitude is the bond pen width, or the preference line
			// thickness times 10 when the pen width is below 1.
			Point pt = Point.NormalToLine(atom.Xyz.x, atom.Xyz.y, at.Xyz.x, at.Xyz.y, prefs.StandardBondLength / 2);
			double x0 = atomPos.x + pt.x;
			double y0 = atomPos.y + pt.y;
			double x1 = atomPos.x - pt.x;
			double y1 = atomPos.y - pt.y;

			Point P0 = new Point(x0, y0);
			Point P1 = new Point(x1, y1);
			Point norm = Point.NormalToLine(P0.x, P0.y, P1.x, P1.y, width);
			Point u = Point.UnitVector(P0.x, P0.y, P1.x, P1.y);
			
			// Step along the line between zigzag points is 0.7 of the wedge width in sketch units.
			double distWideLines = prefs.WedgeWidth * SkcWriter.SKETCH_UNITS_PER_ANGSTROM * 0.7;

			double dt = 0;
			int dir = 1;

			
			CanvasLine ln = molRenderer.GetLineObject(atom, color);
			ln.LineWidth = width;
			double leng = P0.Distance(P1.x, P1.y);
			dt = 0;

			// Points alternate sides at each step until the length is reached, and the end point
			// P1 is always added last. Example: length 10 with step 3 gives points at 0, 3, 6 and
			// 9 plus P1.
			while(dt < leng)
            {
				double vari = 1;
				ln.AddPoint(P0.x + (dt * u.x) + (dir * vari * norm.x), P0.y + (dt * u.y) + (dir * vari * norm.y));
				dir *= -1;
				dt += distWideLines;
            }
			ln.AddPoint(P1.x, P1.y);
			ln.CanvasLayer = MoleculeRenderer.ATOM_LAYER;
			ln.AddTag("attachment");
			// Starts from the invisible selection square so the star atom can still be picked,
			// then adds the line, which is tagged "attachment".
			List<CanvasObject> atom_objects = DrawSimpleAtom(atom);
			atom_objects.Add(ln);


			BoundingBox textgbox = new BoundingBox();
			BoundingBox whole_bbox = new BoundingBox();

			float subfont_height = font_height * 0.8f;
			FontStyle font_style = atom.GetFontStyle(prefs.ChemLabelFont.Style);

			ln.UpdateBoundingBox();
			textgbox.IncorporateBoundingBox(ln.BBox);

			whole_bbox.IncorporateBoundingBox(textgbox);
			float right_bound = (float)textgbox.Right;
			BoundingBox right_h = null;
			bool DisplayHydrogens =  ReallyNeedsHydrogenLabel(atom);
			int hpos = -1;
			if (DisplayHydrogens)
			{
				hpos = GetHydrogenPosition(atom);
				if (atom.ImplicitHydrogenCount == -1) { hpos = AtomRenderer.HYDROGEN_RIGHT; }
				if (hpos == AtomRenderer.HYDROGEN_RIGHT)
				{
					right_h = DrawHydrogenLabelOnRight(atom, atomPos, textgbox, color, font_style, font_family, font_height, out right_bound, atom_objects);
				}
			}
			whole_bbox = AttachPropertiesToLabel(textgbox, atomPos, atom, (hpos == AtomRenderer.HYDROGEN_RIGHT), right_bound, subfont_height, color, font_style, font_family, atom_objects);
			if (right_h != null) { whole_bbox.IncorporateBoundingBox(right_h); }
			if (hpos >= AtomRenderer.HYDROGEN_AUTO && hpos != AtomRenderer.HYDROGEN_RIGHT)
			{
				right_h =
				DrawHydrogenLabelNotOnRight(atom, atomPos, textgbox, whole_bbox, hpos, color, font_style, font_family, font_height, atom_objects);
				whole_bbox.IncorporateBoundingBox(right_h);
			}

			
			return atom_objects;
		}

		// Decide whether the implicit hydrogens really get a label
		private bool ReallyNeedsHydrogenLabel(Atom atom)
		{
			// Beyond the hydrogen display rules, a label also needs at least one implicit
			// hydrogen.
			if (!NeedsHydrogenLabel(atom))
			{
				return false;
			}
			if (atom.ImplicitHydrogenCount == 0)
			{
				return false;
			}
			// Transition metals and atoms in table column 17 get no hydrogen label when no valence
			// is set. Atoms with R-group label locations never get one.
			PTable table = atom.ParentMoleculePTable;
			int atomType = table.InstanceGetAtomTypeFromSymbol(atom.Name);
			int column = table.InstanceAtomTypeCalcColNum(atomType);
			ArrayList rgroupLocations = atom.Rgroup_LabelLocation;
			if (atom.IsTransitionMetal() && atom.Valence == 0)
			{
				return false;
			}
			if (column == 17 && atom.Valence == 0)
			{
				return false;
			}
			if (rgroupLocations != null && rgroupLocations.Count > 0)
			{
				return false;
			}
			return true;
		}

		// Set a bounding box based on text metrics
		private static void IncorporateBoundingBox(BoundingBox box, CanvasObject co)
		{
			// Text objects contribute their glyph box, which fits the inked characters. Other
			// objects contribute their general bounding box.
			if (co is CanvasText)
			{
				box.IncorporateBoundingBox(((CanvasText)co).Metrics._glyph);
				return;
			}
			box.IncorporateBoundingBox(co.BBox);
		}

		// Draw an implicit-hydrogen count label on the right side of the atom
		private BoundingBox DrawHydrogenLabelOnRight(Atom atom, Point pos, BoundingBox atom_bbox, Color color, FontStyle font_style, FontFamily font_family, float font_height, out float right_bound, List<CanvasObject> returnedObjects)
		{
			// Writes "H" starting at the label's right edge, then a smaller count at 0.75 height
			// at the H's top-right when the count is above 1. An implicit count of -1 writes "(H",
			// "0" and ")".
			right_bound = (float)atom_bbox.Right;
			float y = (float)(pos.y);
			BoundingBox h_bbox = new BoundingBox();
			float subfont_height = font_height * 0.75f;
			int imp_h_count = atom.ImplicitHydrogenCount;
			string hlabel = "H";
			string hcount_str = (imp_h_count > 1) ? imp_h_count.ToString() : null;
			string paren_str = null;
			CanvasText h_label = null, h_count = null, paren = null;
			if (imp_h_count == -1)
			{
				hlabel = "(H";
				hcount_str = "0";
				paren_str = ")";
			}
			h_label = molRenderer.GetTextwithStyleAndFamily(atom, this, right_bound, y, font_height, hlabel, MoleculeRenderer.LeftCenter, color, null, font_style, font_family);
			returnedObjects.Add(h_label);
			IncorporateBoundingBox(h_bbox, h_label);
			// right_bound is reported as the right edge of "H", or of ")" when the parenthesis is
			// drawn.
			right_bound = (float)h_bbox.Right;
			if (hcount_str != null)
			{
				h_count = molRenderer.GetTextwithStyleAndFamily(atom, this, (float)h_bbox.Right, (float)h_bbox.Top, subfont_height, hcount_str, CanvasText.Left | CanvasText.VerticalCenter, color, null, font_style, font_family);
				returnedObjects.Add(h_count);
				IncorporateBoundingBox(h_bbox, h_count);
			}
			if (paren_str != null)
			{
				paren = molRenderer.GetTextwithStyleAndFamily(atom, this, h_bbox.Right, y, font_height, paren_str, MoleculeRenderer.LeftCenter, color, null, font_style, font_family);
				returnedObjects.Add(paren);
				IncorporateBoundingBox(h_bbox, paren);
				right_bound = (float)h_bbox.Right;
			}
			// The passed label box is widened in place to include the hydrogen text, so later
			// placement sees it.
			atom_bbox.IncorporateBoundingBox(h_bbox);
			return h_bbox;
		}

		// Draw an implicit-hydrogen count label above, below or left of the atom
		private BoundingBox DrawHydrogenLabelNotOnRight(Atom atom, Point pos, BoundingBox atom_bbox, BoundingBox whole_bbox, int position, Color color, FontStyle font_style, FontFamily font_family, float font_height, List<CanvasObject> returnedObjects)
		{
			float x;
			float y;
			int y_pos;
			// Above and below are centered on the atom x, at the smaller or larger y of the whole
			// box. Left starts one font height before the box's left edge and is moved further
			// after measuring.
			if (position == HYDROGEN_ABOVE)
			{
				x = (float)pos.x;
				y = (float)Math.Min(whole_bbox.Bottom, whole_bbox.Top);
				y_pos = CanvasText.Bottom | CanvasText.HorizontalCenter;
			}
			else if (position == HYDROGEN_BELOW)
			{
				x = (float)pos.x;
				y = (float)Math.Max(whole_bbox.Bottom, whole_bbox.Top);
				y_pos = CanvasText.Top | CanvasText.HorizontalCenter;
			}
			else
			{
				x = (float)whole_bbox.Left - font_height;
				y = (float)(pos.y);
				y_pos = MoleculeRenderer.LeftCenter;
			}
			BoundingBox h_bbox = new BoundingBox();
			float subfont_height = font_height * 0.75f;
			int imp_h_count = atom.ImplicitHydrogenCount;
			
			string hlabel = "H";
			string hcount_str = (imp_h_count > 1) ? imp_h_count.ToString() : null;
			CanvasText h_label = null, h_count = null;
			h_label = molRenderer.GetTextwithStyleAndFamily(atom, this, x, y, font_height, hlabel, y_pos, color, null, font_style, font_family);
			returnedObjects.Add(h_label);
			IncorporateBoundingBox(h_bbox, h_label);
			x = (float)h_bbox.Right;
			y = (float)h_bbox.Top;
			if (hcount_str != null)
			{
				h_count = molRenderer.GetTextwithStyleAndFamily(atom, this, x, y, subfont_height, hcount_str, CanvasText.Left | CanvasText.VerticalCenter, color, null, font_style, font_family);
				returnedObjects.Add(h_count);
				IncorporateBoundingBox(h_bbox, h_count);
			}
			// Offsets are applied to the box and to every text after layout, so the texts are
			// measured before they are moved.
			double x_trans = 0, y_trans = 0;
			if (position == HYDROGEN_LEFT)
			{
				// Left placement moves the group left by its own width plus the gap between its
				// layout box and its glyph on the right. This uses the count text when present,
				// else the "H".
				x_trans = -(h_bbox.Width + ((h_count != null) ? (h_count.Metrics._box.Right - h_count.Metrics._glyph.Right) : (h_label.Metrics._box.Right - h_label.Metrics._glyph.Right)));
			}
			else if (position == HYDROGEN_ABOVE)
			{
				// Above and below are adjusted by the gap between the H's layout box and its glyph
				// edge, plus or minus a ninth of the label height.
				y_trans = h_label.Metrics._box.Top - h_label.Metrics._glyph.Top - atom_bbox.Height / 9;
			}
			else if (position == HYDROGEN_BELOW)
			{
				y_trans = h_label.Metrics._box.Bottom - h_label.Metrics._glyph.Bottom + atom_bbox.Height / 9;
			}
			h_bbox.Translate(x_trans, y_trans);
			h_label.Translate(x_trans, y_trans);
			if (h_count != null) { h_count.Translate(x_trans, y_trans); }
			return h_bbox;
		}
		/// <summary>
		/// Appends one invisible rectangle (selection mark style 4) to the given list and returns
		/// that same list. Its corners are the extent of the atom's objects, each offset by 1.5 ×
		/// RegionMarkSize.
		/// </summary>
		private List<CanvasObject> GenerateAtomBoundingBox(Atom a, List<CanvasObject> atomLabels)
		{
			Point[] minmax = getMinMaxPoints(a, atomLabels);
			if (minmax != null)
			{
				Point min = minmax[0];
				Point max = minmax[1];

				//include selection marks

				double margin = CanvasObject.RegionMarkSize * 1.5;

				CanvasRectangle ret = new CanvasRectangle(min.x + margin, min.y + margin, max.x - margin, max.y - margin, Color.Empty, molRenderer.ContrastingColor);
				ret.SelectMarkStyle = 4;
				ret.Visible = false;
				ret.CanvasLayer = MoleculeRenderer.ATOM_LAYER;
				atomLabels.Add(ret);
			}
			return atomLabels;
		}
		#region label methods
		/// <summary>
		/// Chooses left or right justification for the atom's text. Sequence rendering, four or
		/// more bonds, and no bonds all give left.
		/// </summary>
		private int LabelJustification(Atom a)
		{
			if (prefs.RenderingForSequences)
			{
				return MoleculeRenderer.LEFT_JUSTIFY_LABEL;
			}
			int num_bonds = a.BondCount;
			if (num_bonds >= 4)
			{
				return MoleculeRenderer.LEFT_JUSTIFY_LABEL;
			}
			else if (num_bonds == 0)
			{
				// if RGroup, left justify
				if (a.HasProperty(Atom.RGROUPATTACHMENTPOINT)) {
				return MoleculeRenderer.LEFT_JUSTIFY_LABEL;
			}
			}
			else
			{
				//include nubs for bonded atoms
				Point w = a.VectorSumOfBonds(false, false);
				double nub = 0.1 * molRenderer.Preferences.StandardBondLength * SkcWriter.ANGSTROMS_PER_OBJECT_UNIT;
				if (w.x < -nub) { return MoleculeRenderer.RIGHT_JUSTIFY_LABEL; }
				else if (w.x > nub) { return MoleculeRenderer.LEFT_JUSTIFY_LABEL; }
				else
				{
					//then try the other point
					Point w0 = a.VectorSumOfBonds(false, true);
					// Inside the nub, a second vector sum with its second flag set decides.
					// Right-justify only if it points left beyond the zero tolerance.
					if (w0.x < -Point.ZERO_INTERVAL) { return MoleculeRenderer.RIGHT_JUSTIFY_LABEL; }
					else
					{
						return MoleculeRenderer.LEFT_JUSTIFY_LABEL;
					}
				}
			}

			// return default value
			return MoleculeRenderer.LEFT_JUSTIFY_LABEL;
		}
		#endregion label methods

		#region hydrogen render methods
		// Determine whether hydrogen label goes above, below, left, or right
		// based on hydrogen position, neighbors, and number of bonds.
		private int GetHydrogenPosition(Atom a)
		{
			// An explicit hydrogen position on the atom always wins. A single-bonded atom puts
			// hydrogens left when its bond vector sum points left, and right otherwise.
			Atom.HPositionEnum pos = a.HPosition;
		
			if(pos == Atom.HPositionEnum.LEFT)
				return HYDROGEN_LEFT;
			else if(pos == Atom.HPositionEnum.RIGHT)
				return HYDROGEN_RIGHT;
			else if(pos == Atom.HPositionEnum.BOTTOM)
				return HYDROGEN_BELOW;
			else if(pos == Atom.HPositionEnum.TOP)
				return HYDROGEN_ABOVE;
			else if (a.BondCount == 1)
			{
				Point asp =
				a.VectorSumOfBonds();
				if (asp.x < 0.0) { return HYDROGEN_LEFT; }
				return HYDROGEN_RIGHT;
			}
			// Other atoms follow the sprout direction's larger axis. Example: (-0.3, -0.9) has x
			// below zero but a larger |y|, and y below zero, so the result is ABOVE.
			Point sp = a.SensibleSproutDirection;
			if (sp.x < 0.0)
			{
				if (Math.Abs(sp.x) > Math.Abs(sp.y)) { return HYDROGEN_LEFT; }
				if (sp.y < 0.0) { return HYDROGEN_ABOVE; }
				return HYDROGEN_BELOW;
			}
			if (Math.Abs(sp.x) > Math.Abs(sp.y)) { return HYDROGEN_RIGHT; }
			if (sp.y < 0.0) { return HYDROGEN_ABOVE; }
			return HYDROGEN_BELOW;
		}

		// Return string to be used for charge
		private string ChargeString(int charge)
		{
			// Examples: 2 gives "2+", 1 gives "+", -1 gives an en dash, -3 gives "3" plus an en
			// dash, and 0 gives null.
			if (charge > 1) { return charge + "+"; }
			else if (charge == 1) { return "+"; }
			else if (charge == -1) { return "–"; }
			else if (charge < -1) { return  -charge + "–"; }
			return null;
		}
		private string IsotopeString(Atom atom)
		{
			// The values 100 and 200 are handled as given: 100 gives "NIM" and 200 gives the table
			// mass. Other values are added to the table mass, so 2 with a mass of 12 gives "14".
			int iso = atom.Isotope;
			if (iso == 0) { return null; }
			if (iso == 100) { return "NIM"; }
			if (iso == 200) { return atom.ParentMoleculePTable.InstanceAtomTypeCalcMass(atom.Type).ToString(); }
			return (iso + atom.ParentMoleculePTable.InstanceAtomTypeCalcMass(atom.Type)).ToString();
		}

		/// <summary>
		/// Null when valence is 0, when valence display is off, or when the atom has the
		/// do-not-display-valence property; otherwise the periodic table's valence symbol.
		/// </summary>
		private string ValenceString(Atom atom)
		{
			int valence = atom.Valence;
			if (valence == 0) { return null; }
			if (!prefs.AtomValenceDisplay) { return null; }
			if (atom.HasProperty(Atom.DONT_DISPLAYVALENCE)) { return null; }
			return PTable.GetValenceSymbol(valence);
		}

		/// <summary>
		/// Null when there is no radical and DisplayRadical is not set. radical_height starts at
		/// the sub-font height and is raised for some symbols.
		/// </summary>
		private string RadicalString(Atom atom, float subfont_height, out float radical_height)
		{
			int radical = atom.Radical;
			radical_height = subfont_height;
			if ((radical == 0) && !DisplayRadical) { return null; }
			// ELM mode writes a count followed by a middle dot: radicals 1 and 3 give "2·" and
			// radical 2 gives "1·". Other values give radical minus one, so 5 gives "4·".
			if (Mode == ApplicationMode.ELM)
			{
				switch (radical)
                {
					case 1: case 3: return "2\u00B7";
					case 2: return "1\u00B7";
					default: return string.Empty + (radical - 1) + "\u00B7";
                }
                
			}

			// Other modes: 1 gives two dots and 2 one dot, both at 1.5625 × the sub-font height. 3
			// gives "^^", and anything else, including the DisplayRadical case, gives one dot.
			switch (radical)
			{
				case 1: radical_height = subfont_height * 1.25f * 1.25f; return "··";
				case 2: radical_height = subfont_height * 1.25f * 1.25f; return "·";
				case 3: return "^^";
				default:
					return "·";
			}


		}
		/// <summary>
		/// Shows the atom's value property in angle brackets unless the do-not-display-value
		/// property is set.
		/// </summary>
		private string CPSSValueString(Atom atom)
		{
			if (atom.HasProperty(Atom.VALUE) && !atom.HasProperty(Atom.DONT_DISPLAYVALUE)) {
				return "<" + atom.GetStringProperty(Atom.VALUE) + ">";
			}
			return null;
		}

		/// <summary>
		/// Builds query and reaction text, returning null when nothing applies. Example in Isis
		/// mode: ring bonds 2, substitution -2 and unsaturated give "(r2,s*,u)".
		/// </summary>
		private string QueryLabelString(Atom atom)
		{
			int ringBondCount = atom.RingBondCount;
			bool unsaturated = atom.Unsaturated;
			int substitutionCount = atom.SubstitutionCount;
			int hydrogenCount_Min = atom.HydrogenCount_Min;
			int hydrogenCount_Max = atom.HydrogenCount_Max;
			int invRetFlag = atom.InversionRetentionFlag;
			bool exactChangeFlag = atom.ExactChangeFlag;
			int changeFlag = atom.ChangeFlag;
			
			StringBuilder stringBuilder = new StringBuilder(string.Empty);
			// The parenthesis group opens for ring bonds or unsaturation in any mode, and for
			// substitution only in Isis mode. In ELM, ring bonds 3 with unsaturation give
			// "(Ch3,u)", and -2 gives "Rn" with no following comma.
			if (((ringBondCount != 0) || (substitutionCount != 0 && Mode == ApplicationMode.Isis)) || unsaturated)
			{
				stringBuilder.Append("(");
				bool needsComma = false;
				if (Mode == ApplicationMode.ELM) {
					if (ringBondCount != 0) {
						if (ringBondCount == -2) {
							stringBuilder.Append("Rn");
						} else {
							if (ringBondCount == -1) { ringBondCount = 0; }
							needsComma = true;
							stringBuilder.Append("Ch" + ringBondCount);
						}
					}
				}
				else if (Mode == ApplicationMode.Isis && ringBondCount != 0)
				{
					string valueAsISIS = Convert.ToString(ringBondCount);
					stringBuilder.Append("r");
					if (ringBondCount == -2)
					{
						valueAsISIS = "*";
					}
					else if (ringBondCount == -1)
                    {
						valueAsISIS = "0";
                    }
					stringBuilder.Append(valueAsISIS);
					needsComma = true;
				}


				// In the ring and substitution counts, -2 is written as "*" and -1 as "0".
				if (Mode == ApplicationMode.Isis && substitutionCount != 0)
				{
					if (needsComma) { stringBuilder.Append(","); }
					stringBuilder.Append("s");
					if (substitutionCount == -2)
					{
						stringBuilder.Append("*");
					} else if (substitutionCount == -1) {
						stringBuilder.Append("0");
					} else {
						stringBuilder.Append(substitutionCount);
					}
					needsComma = true;
				}
				if (unsaturated) {
					if (needsComma)
					{
						stringBuilder.Append(",");
					}
					stringBuilder.Append("u");
				}
				stringBuilder.Append(")");
			}

			// ELM appends substitution as "*n" after the group, and a hydrogen range as
			// "(min-max)" with a zero bound shown as "*". Example: min 1 and max 0 give "(1-*)".
			if (Mode == ApplicationMode.ELM) {
				if (substitutionCount != 0) {
					if (substitutionCount == -2) {
						stringBuilder.Append("*");
					} else {
						if (substitutionCount == -1) { substitutionCount= 0; }
						stringBuilder.Append("*" + substitutionCount);
					}
				}
				if (hydrogenCount_Min != 0 || hydrogenCount_Max != 0) {
					stringBuilder.Append("(");
					if (hydrogenCount_Min == 0) {
						stringBuilder.Append("*");
					} else {
						stringBuilder.Append(hydrogenCount_Min);
					}
					stringBuilder.Append("-");
					if (hydrogenCount_Max == 0) {
						stringBuilder.Append("*");
					} else {
						stringBuilder.Append(hydrogenCount_Max);
					}
					stringBuilder.Append(")");
				}
			}

			// Reaction flags: inversion or retention, shown only with the stereo marker
			// preference, and exact change form a dot-delimited group, followed by a bracketed
			// reaction-center flag. Example: inversion 1, exact change and change 1 give
			// ".inv,ext.[RC]".
			if (((invRetFlag != 0 || changeFlag != 0) || exactChangeFlag)) {
				bool dotOpened = false;
				if (invRetFlag != 0 && prefs.AtomRxnStereoMarkerDisplay) {
					stringBuilder.Append(".");
					if (invRetFlag == 1) {
						stringBuilder.Append("inv");
					} else if (invRetFlag == 2) {
						stringBuilder.Append("ret");
					}
					dotOpened = true;
				}
				if (exactChangeFlag) {
					if (dotOpened) {
						stringBuilder.Append(",");
					} else {
						stringBuilder.Append(".");
					}
					stringBuilder.Append("ext");
					dotOpened = true;
				}
				if (dotOpened) {
					stringBuilder.Append(".");
				}
				if (changeFlag != 0) {
					stringBuilder.Append("[");
					if (changeFlag == 1) {
						stringBuilder.Append("RC");
					} else if (changeFlag == 2) {
						stringBuilder.Append("no RC");
					}
					stringBuilder.Append("]");
				}
			}
			if (stringBuilder.Length < 1) {
				return null;
			}
			return stringBuilder.ToString();
		}

		#endregion hydrogen render methods

		/// <summary>
		/// Adds the text "(F)" for atoms with a fixed position. It is centered on the atom unless a
		/// visible label object reaches further right.
		/// </summary>
		private List<CanvasObject> AddFixedPosition(Atom a, List<CanvasObject> atomLabels, Color color)
        {
			List<CanvasObject> objOut = new List<CanvasObject>();
			double posx = a.Xyz.x;
			double posy = a.Xyz.y;
			int just = CanvasText.Center;
			if (atomLabels != null)
			{
				// Each visible object whose third point lies right of the current x pushes the
				// mark to that x and switches it to left-justified and vertically centered. After
				// the loop the mark sits at the rightmost such edge.
				for(int i = 0; i < atomLabels.Count; i++)
				{
					CanvasObject co = atomLabels[i];
					if (!co.Visible || co.Points[2].x <= posx)
						continue;

					posx = co.Points[2].x;
					just = CanvasText.VerticalCenter | CanvasText.Left;
				}
			}
			// Height is the preference label height converted from angstroms to points.
			objOut.Add(molRenderer.GetText(a, this, posx, posy, (float)(SkcWriter.POINTS_PER_ANGSTROM * prefs.LabelHeight), "(F)", just, color, null));


			return objOut;
		}
		#endregion methods
	}
}
