/*
 * Turns a TagData node into either one centred text object showing its data sgroup's DataTagChar,
 * or nothing, and places it next to the atom, bond or sgroup the tag is attached to.
 * GetCanvasObjects chooses the colour and the anchor object, then places the text in one of two
 * ways: inside the widest angular gap between an atom's bonds (GetDecentSproutPosition), or at one
 * of nine positions around the union of the anchor's canvas boxes (GetSetPositionFromAlignment).
 * For the second way, GetAutoAlignment derives the position from the same widest gap, which
 * GetAnglePosition computes. The anchor is validated through molRenderer before its boxes are
 * read, so its canvas objects exist by then.
 */
#region Using directives
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics.CodeAnalysis;
using System.Drawing;

using CALSARIX.Draw.Renderer.Preferences;
using CALSARIX.Draw.Utils;
using CALSARIX.Draw.Chemistry;
using CALSARIX.Draw.Chemistry.IO;
using CALSARIX.Draw.Nodes;

#endregion Using directives

namespace CALSARIX.Draw.Rendering.Chemistry
{
	// This renderer renders a data tag somewhere near the structure it is attached to
	[EditorBrowsable(EditorBrowsableState.Never)]
	[SuppressMessage("Microsoft.Design", "CA1001:TypesThatOwnDisposableFieldsShouldBeDisposable")]
	internal class TagDataRenderer : ObjectRenderer
	{
		/// <summary>
		/// Values of Sgroup.DataAlignment: 1 lets the renderer choose, and 2 to 10 are the nine
		/// positions row by row from top-left to bottom-right; 0 has no constant, but
		/// GetSetPositionFromAlignment treats it as top-left.
		/// </summary>
		internal const int DATA_SGROUP_ALIGNMENT_AUTO = 1;

		internal const int DATA_SGROUP_ALIGNMENT_TOP_LEFT = 2;

		internal const int DATA_SGROUP_ALIGNMENT_TOP_CENTER = 3;

		internal const int DATA_SGROUP_ALIGNMENT_TOP_RIGHT = 4;

		internal const int DATA_SGROUP_ALIGNMENT_CENTER_LEFT = 5;

		internal const int DATA_SGROUP_ALIGNMENT_CENTER = 6;

		internal const int DATA_SGROUP_ALIGNMENT_CENTER_RIGHT = 7;

		internal const int DATA_SGROUP_ALIGNMENT_BOTTOM_LEFT = 8;

		internal const int DATA_SGROUP_ALIGNMENT_BOTTOM_CENTER = 9;

		internal const int DATA_SGROUP_ALIGNMENT_BOTTOM_RIGHT = 10;

		/// <summary>
		/// Constructor for the TagDataRenderer class. Calls ObjectRenderer constructor passing parameter:
		/// TagData.OTYPE.
		/// </summary>
		public TagDataRenderer() : base(TagData.OTYPE)
		{
		}

		/// <summary>
		/// Determines whether an object will be rendered or not by this renderer.
		/// </summary>
		/// <param name="node">the TagData class</param>
		/// <returns>the result of the check whether the given object is a TagData</returns>
		public override bool ShouldRender(Node node)
		{
			// MoleculeRenderer validates a node with this renderer only when this returns true.
			return node is TagData;
		}

		/// <summary>
		/// Retrieves a list of the necessary graphics objects that are used to display the data tag on
		/// the canvas.
		/// </summary>
		/// <returns>a list of canvas objects</returns>
		public override List<CanvasObject> GetCanvasObjects(Node node)
		{
			List<CanvasObject> graphicsObjects = new List<CanvasObject>();
			TagData tagData = (TagData) node;
			Sgroup dataSGroup = (Sgroup) tagData.GetChild(Sgroup.OTYPE);

			// A TagData without an Sgroup child yields an empty list, so nothing is drawn for it.
			if (dataSGroup == null)
			{
				return graphicsObjects;  // catch null data sgroups
			}
			else
			{
				// The sgroup's own pen colour wins; Color.Empty means unset and falls back to the
				// preferences' foreground colour.
				Color penColor = dataSGroup.PenColor;

				if (penColor == Color.Empty)
				{
					penColor = molRenderer.prefs.ForeColor;
				}

				// When the sgroup sits under a HighlightInfo, a highlight colour replaces the pen
				// colour: the HighlightInfo's own colour, else the preferences' one; if both are
				// Color.Empty the pen colour stays.
				HighlightInfo highlightInfo = dataSGroup.GetParent(HighlightInfo.OTYPE) as HighlightInfo;
				if (highlightInfo != null)
				{
					Color highlightColor = highlightInfo.HighlightColor;

					if (highlightColor == Color.Empty)
					{
						highlightColor = prefs.HighlightColor;
					}

					if (highlightColor != Color.Empty)
					{
						penColor = highlightColor;
					}
				}

				if (dataSGroup != null)
				{
					string dataSGroupChar = dataSGroup.DataTagChar;

					// An empty DataTagChar draws nothing and the list comes back empty.
					if (dataSGroupChar.Length > 0)
					{
						// The anchor is looked up in order: an Atom child, then a Bond child, then
						// the Sgroup property of the Sgroup child.
						ChemObject parent = (Atom) tagData.GetChild(Atom.OTYPE);

						if (parent == null)
						{
							parent = (Bond) tagData.GetChild(Bond.OTYPE);
						}

						if (parent == null)
						{
							parent = (Sgroup) tagData.GetChild(Sgroup.OTYPE);  // support data tags on Sgroup labels

							if (parent != null)
							{
								parent = ((Sgroup) parent).Sgroup;
							}
						}

						// An anchor inside a contracted abbreviation is replaced by the object
						// GetContractedSuperParent returns, so the tag is placed against that
						// object instead.
						if (parent != null && Sgroup.ObjectInContractedAbbrev(parent, prefs.DisplaySulfurInCysSequence))
						{
							parent = parent.GetContractedSuperParent();
						}

						// With no anchor, the point stays as constructed here.
						Point3d point = new Point3d();

						// Only an atom with two or more bonds under automatic alignment gets the
						// widest-gap placement; every other anchor goes through the nine-position
						// layout, with automatic alignment first resolved by GetAutoAlignment.
						if (parent != null && dataSGroup.DataAlignment == DATA_SGROUP_ALIGNMENT_AUTO && parent is Atom && (parent as Atom).BondCount > 1)
						{
							molRenderer.ValidateFoundationObject(parent);

							if (point == null)
							{
								point = new Point3d();
							}

							// The point's x and y go in as an offset that GetDecentSproutPosition
							// adds to its result.
							point = GetDecentSproutPosition(point.x, point.y, parent);
						}
						else if (parent != null)
						{
							molRenderer.ValidateFoundationObject(parent);

							int alignment = dataSGroup.DataAlignment;

							if (alignment == DATA_SGROUP_ALIGNMENT_AUTO)
							{
								alignment = GetAutoAlignment(parent);
							}

							point = GetSetPositionFromAlignment(parent, alignment);
						}

						// Sizes are held in tenths: the preference is multiplied by the constant's
						// value, 10, and divided by 10.0 again when scaled below. For example, a
						// preference of 8 gives 80 here and a request of 8.0 below.
						int fontSize = prefs.SGroupDataFontSize * DATA_SGROUP_ALIGNMENT_BOTTOM_RIGHT;
						FontFamily fontFamily = prefs.ChemLabelFont.FontFamily;

						// A Size below 0.0001 counts as unset, so the current fontSize is passed
						// in its place.
						dataSGroup.GetFontFamilyAndSize(ref fontFamily, ref fontSize, dataSGroup.Size < 0.0001 ? fontSize : dataSGroup.Size);

						FontStyle fontStyle = dataSGroup.GetFontStyle(prefs.ChemLabelFont.Style);
						// Scaling against the standard bond length uses the anchor when there is
						// one, otherwise the data sgroup itself.
						float fontSizeScaled = (parent ?? dataSGroup).ScaleFontToBondLength((float)(fontSize / 10.0), prefs.StandardBondLength);

						// The text is centred on the point both ways; null binds to the more
						// specific BoundingBox parameter, so no box is grown.
						graphicsObjects.Add(molRenderer.GetTextwithStyleAndFamily(tagData, this, point.x, point.y, fontSizeScaled, dataSGroupChar,
							CanvasText.VerticalCenter | CanvasText.Center, penColor, null, fontStyle, fontFamily));
					}
				}
			}

			return graphicsObjects;
		}

		/// <summary>
		/// Returns a point in the widest angular gap between the atom's bonds, at a distance set by
		/// the data font size, plus (posX, posY); for a non-Atom parent only the offsets are added
		/// to a new Point3d.
		/// </summary>
		private Point3d GetDecentSproutPosition(double posX, double posY, ChemObject parent)
		{
			Point3d point = new Point3d();
			// Converts the data font size from points to object units; it sets how far the tag
			// sits from the atom.
			double fontSize = prefs.SGroupDataFontSize / SkcWriter.POINTS_PER_OBJECT_UNIT;

			if (parent is Atom)
			{
				Point3d xyz = (parent as Atom).Xyz;
				ArrayList bonds = (parent as Atom).Bonds;

				if (bonds != null && bonds.Count > 0)
				{
					int bondsCount = bonds.Count;
					double[] bondAngles = new double[bondsCount];

					// Each bond's angle is taken about the atom against a point 5 units along +y
					// and a point 1 unit along z; a bond with no other atom keeps the array's
					// default of 0.0.
					for (int i = 0, m = bondsCount; i < m; i++)
					{
						Atom anotherAtom = ((Bond)bonds[i]).GetOtherAtom(((Atom) parent));

						if (anotherAtom != null)
						{
							Point3d xyz1 = anotherAtom.Xyz;
							Point3d p2 = new Point3d(xyz.x, xyz.y + 5);
							Point3d p3 = new Point3d(xyz.x, xyz.y, 1);
							double angle = xyz.Angle(xyz1, p2, p3);

							bondAngles[i] = angle;
						}
					}

					// An exchange sort into ascending order, so neighbouring entries are
					// neighbouring bonds around the atom.
					for (int i = 0; i < bondsCount; i++)
					{
						for (int j = i + 1; j < bondsCount; j++)
						{
							if (bondAngles[i] > bondAngles[j])
							{
								double bla = bondAngles[i];
								bondAngles[i] = bondAngles[j];
								bondAngles[j] = bla;
							}
						}
					}

					double angleMax = 0;
					int maxIndex = 0;

					// Finds the largest gap between neighbours, where the last gap wraps round
					// through 360. Example: bonds at 0 and 90 give gaps of 90 and 270, so maxIndex
					// is 1 and the bisector is 90 + 135 = 225. On equal gaps, the strict > keeps
					// the first.
					for (int i = 0; i < bondsCount; i++)
					{
						double angle = 0;

						if (i == bondsCount - 1)
						{
							angle = bondAngles[0] + 360 - bondAngles[i];
						}
						else
						{
							angle = bondAngles[i + 1] - bondAngles[i];
						}

						if (angle > angleMax)
						{
							angleMax = angle;
							maxIndex = i;
						}
					}

					double bisec = bondAngles[maxIndex] + angleMax / 2;
					// The sine part is added to x and the cosine part to y below, so 0 degrees
					// puts the tag along +y at half the font size, and 90 degrees along +x at the
					// full font size.
					double offsetX = (Math.Cos(bisec * Math.PI / 180)) * (fontSize / 2);
					double offsetY = (Math.Sin(bisec * Math.PI / 180)) * fontSize;

					// A tag on the lower-x side is pushed 10% further out.
					if (offsetY < 0)
					{
						offsetY *= 1.1;
						offsetX *= 1.1;
					}

					// Room is made for a displayed atom-atom mapping number and for an atom
					// number: each one multiplies the offset by 1.6, and both together by 2.56.
					if ((parent as Atom).HasProperty(Atom.ATOMATOMMAPPINGNUMBER) && prefs.AtomAtomDisplayMode != AtomAtomMappingDisplayMode.Off)
					{
						offsetY *= 1.6;
						offsetX *= 1.6;
					}

					if ((parent as Atom).HasProperty(Atom.NUMBER))
					{
						offsetY *= 1.6;
						offsetX *= 1.6;
					}

					point.x = xyz.x + offsetY;
					point.y = xyz.y + offsetX;
				}
				else
				{
					// Used when the Bonds list is null or empty: the point is set relative to the
					// box of the atom's first canvas object, or to the atom's coordinates when it
					// has none.
					Atom labeledAtom = parent as Atom;
					molRenderer.ValidateFoundationObject(labeledAtom);
					CanvasObject canvasObj = molRenderer.GetFirstCanvasObjectForNode(labeledAtom);
					BoundingBox bb = canvasObj != null ? canvasObj.BBox : null;

					if (bb != null)
					{
						point.x = bb.Left - 2.0 * fontSize;
						point.y = bb.Bottom - fontSize;
					}
					else
					{
						point.x = xyz.x - 2.5 * fontSize;
						point.y = xyz.y - fontSize * 1.5;
					}
				}
			}

			point.x += posX;
			point.y += posY;

			return point;
		}

		/// <summary>
		/// Places the point on the union of the anchor's canvas boxes: corners sit half the safety
		/// distance out on both axes, edge centres a full safety distance out on one axis, and
		/// CENTER is the middle of the box.
		/// </summary>
		private Point3d GetSetPositionFromAlignment(ChemObject atomOrBond, int alignment)
		{
			Point3d position = new Point3d();
			BoundingBox boundingBox = new BoundingBox();
			List<CanvasObject> objs = GetCanvasObjectsForNode(atomOrBond);

			if (objs != null)
			{
				foreach (CanvasObject canvasObject in objs)
				{
					BoundingBox objBox = canvasObject.BBox;

					if (objBox != null)
					{
						boundingBox.IncorporateBoundingBox(objBox);
					}
				}
			}

			// Half the data font size in object units; for example, if that size were 4, edge
			// positions would lie 2 outside the box and corners 1 outside on each axis.
			double dataSGroupSafetyDistance = prefs.SGroupDataFontSize / SkcWriter.POINTS_PER_OBJECT_UNIT / 2f ;
			double left = boundingBox.Left;
			double right = boundingBox.Right;
			// Min and Max make up the smaller y whatever order Top and Bottom are in; top
			// positions subtract from it and bottom positions add to the larger y.
			double up = Math.Min(boundingBox.Top, boundingBox.Bottom);
			double bottom = Math.Max(boundingBox.Top, boundingBox.Bottom);

			// 0 is treated like TOP_LEFT; any value outside 0 and 2 to 10 matches no branch and
			// returns the position as constructed.
			if (alignment == DATA_SGROUP_ALIGNMENT_TOP_LEFT || alignment == 0)
			{
				position.Set(left - (dataSGroupSafetyDistance / 2), up - (dataSGroupSafetyDistance / 2), 0);
			}
			else if (alignment == DATA_SGROUP_ALIGNMENT_TOP_CENTER)
			{
				position.Set((left + boundingBox.Right) / 2, up - dataSGroupSafetyDistance, 0);
			}
			else if (alignment == DATA_SGROUP_ALIGNMENT_TOP_RIGHT)
			{
				position.Set((right + (dataSGroupSafetyDistance / 2)), up - (dataSGroupSafetyDistance / 2), 0);
			}
			else if (alignment == DATA_SGROUP_ALIGNMENT_CENTER_LEFT)
			{
				position.Set(left - dataSGroupSafetyDistance, (up + bottom) / 2, 0);
			}
			else if (alignment == DATA_SGROUP_ALIGNMENT_CENTER)
			{
				position.Set((left + boundingBox.Right) / 2, (up + bottom) / 2, 0);
			}
			else if (alignment == DATA_SGROUP_ALIGNMENT_CENTER_RIGHT)
			{
				position.Set(right + dataSGroupSafetyDistance, (up + bottom) / 2, 0);
			}
			else if (alignment == DATA_SGROUP_ALIGNMENT_BOTTOM_LEFT)
			{
				position.Set(left - (dataSGroupSafetyDistance / 2), bottom + (dataSGroupSafetyDistance / 2), 0);
			}
			else if (alignment == DATA_SGROUP_ALIGNMENT_BOTTOM_CENTER)
			{
				position.Set((left + boundingBox.Right) / 2, bottom + dataSGroupSafetyDistance, 0);
			}
			else if (alignment == DATA_SGROUP_ALIGNMENT_BOTTOM_RIGHT)
			{
				position.Set((right + (dataSGroupSafetyDistance / 2)), bottom + (dataSGroupSafetyDistance / 2), 0);
			}

			return position;
		}

		/// <summary>
		/// Returns CENTER for a bond, for an atom with bonds the 45-degree sector holding the
		/// bisector of its widest bond gap, and TOP_LEFT otherwise.
		/// </summary>
		private int GetAutoAlignment(ChemObject atomOrBond)
		{
			if (atomOrBond is Bond)
			{
				return DATA_SGROUP_ALIGNMENT_CENTER;
			}
			else if (atomOrBond is Atom)
			{
				Atom atom = atomOrBond as Atom;

				if (atom.BondCount > 0)
				{
					// Sectors are 45 degrees wide and centred on multiples of 45, so 100 gives
					// CENTER_RIGHT; C#'s % keeps the sign, and a negative remainder meets the
					// first test and gives TOP_CENTER.
					double angle = GetAnglePosition(atom) % 360;

					if (angle >= 337.5 || angle < 22.5)
					{
						return DATA_SGROUP_ALIGNMENT_TOP_CENTER;
					}
					else if (angle >= 22.5 && angle < 67.5)
					{
						return DATA_SGROUP_ALIGNMENT_TOP_RIGHT;
					}
					else if (angle >= 67.5 && angle < 112.5)
					{
						return DATA_SGROUP_ALIGNMENT_CENTER_RIGHT;
					}
					else if (angle >= 112.5 && angle < 157.5)
					{
						return DATA_SGROUP_ALIGNMENT_BOTTOM_RIGHT;
					}
					else if (angle >= 157.5 && angle < 202.5)
					{
						return DATA_SGROUP_ALIGNMENT_BOTTOM_CENTER;
					}
					else if (angle >= 202.5 && angle < 247.5)
					{
						return DATA_SGROUP_ALIGNMENT_BOTTOM_LEFT;
					}
					else if (angle >= 247.5 && angle < 292.5)
					{
						return DATA_SGROUP_ALIGNMENT_CENTER_LEFT;
					}
					else if (angle >= 292.5)
					{
						return DATA_SGROUP_ALIGNMENT_TOP_LEFT;
					}
				}
			}

			return DATA_SGROUP_ALIGNMENT_TOP_LEFT;
		}

		/// <summary>
		/// Runs the same gap search as GetDecentSproutPosition and returns the widest gap's
		/// bisector, which can exceed 360, hence the % in the caller. Bonds at 30, 150 and 270 give
		/// three gaps of 120; the first one wins, so the result is 90. GetAutoAlignment calls this
		/// only when BondCount &gt; 0.
		/// </summary>
		private double GetAnglePosition(Atom atom)
		{
			Point3d xyz = atom.Xyz;
			ArrayList bonds = atom.Bonds;
			int bondsCount = bonds.Count;
			double[] bondAngles = new double[bondsCount];

			for (int i = 0; i < bondsCount; i++)
			{
				Atom anotherAtom = ((Bond)bonds[i]).GetOtherAtom(atom);

				if (anotherAtom == null)
				{
					// A bond without an other atom ends the loop here, leaving that entry and all
					// later ones at 0.0.
					break;
				}

				Point3d xyz1 = anotherAtom.Xyz;
				Point3d p2 = new Point3d(xyz.x, xyz.y + 5);
				Point3d p3 = new Point3d(xyz.x, xyz.y, 1);
				double angle = xyz.Angle(xyz1, p2, p3);

				bondAngles[i] = angle;
			}

			for (int i = 0; i < bondsCount; i++)
			{
				for (int j = i + 1; j < bondsCount; j++)
				{
					if (bondAngles[i] > bondAngles[j])
					{
						double bla = bondAngles[i];
						bondAngles[i] = bondAngles[j];
						bondAngles[j] = bla;
					}
				}
			}

			double angleMax = 0;
			int maxIndex = 0;

			for (int i = 0; i < bondsCount; i++)
			{
				double angle = 0;

				if (i == bondsCount - 1)
				{
					angle = bondAngles[0] + 360 - bondAngles[i];
				}
				else
				{
					angle = bondAngles[i + 1] - bondAngles[i];
				}

				if (angle > angleMax)
				{
					angleMax = angle;
					maxIndex = i;
				}
			}

			return bondAngles[maxIndex] + (angleMax / 2);
		}
	}
}
