/*
 * Turns the Feature3D children of the rendered molecule into canvas objects. PreRenderHook
 * collects those features into the shared features list, and DefineFeatures resolves their
 * coordinates over repeated passes, because one feature can be built from another.
 * GetCanvasObjects then switches on each feature's type to a Draw method. Each Draw method
 * projects 3D geometry to x/y and returns lines, polygons, angle shapes and text labels. Labels
 * show either measured values or the stored min–max limits, depending on a preference. Point-like
 * markers go one layer above the rest of the 3D objects layer.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Globalization;
using System.Text;
using CALSARIX.Draw.Chemistry;
using CALSARIX.Draw.Nodes;
using CALSARIX.Draw.Rendering;
using CALSARIX.Draw.Utils;

namespace CALSARIX.Draw.Rendering.Chemistry
{
	[EditorBrowsable(EditorBrowsableState.Never)]
	internal class Feature3DRenderer : ObjectRenderer
	{
		private static CALSARIX.Draw.Utils.Format decimalFormat = new CALSARIX.Draw.Utils.Format("%.1f");
		/// <summary>
		/// Normals of the three circles drawn around an exclusion sphere; filled once in the static
		/// constructor.
		/// </summary>
		private static Point3d[] ellipseVectors;
		/// <summary>
		/// Feature3D children of the current molecule, replaced on each PreRenderHook; null until a
		/// molecule has been seen. Draw methods receive this list, not one built per node.
		/// </summary>
		internal ArrayList features;

		public Feature3DRenderer() : base(CALSARIX.Draw.Chemistry.Feature3D.OTYPE)
		{
		}

		/// <summary>
		/// Keeps the previous list when the renderer has no molecule, and runs DefineFeatures
		/// either way so coordinates are recomputed before any GetCanvasObjects call.
		/// </summary>
		public override void PreRenderHook()
		{
			Molecule molecule = molRenderer.Molecule;
			if (molecule != null)
			{
				features = molecule.GetChildrenOfType(Feature3D.OTYPE);
			}

			DefineFeatures();
		}

		/// <summary>
		/// Clearing IsDefined forces DefineFeatures to recompute every feature instead of keeping
		/// coordinates from the previous render.
		/// </summary>
		public virtual void MarkFeaturesAsNotDefined()
		{
			if (features != null)
			{
				int i = features.Count;
				for (int j = 0; j < i; j++)
				{
					((Feature3D) features[j]).IsDefined = false;
				}
			}
		}

		/// <summary>
		/// Repeats passes over the list until a pass defines nothing new, so order in the list does
		/// not matter. Example: A is built from B and comes first. Pass 1 defines only B (count 1),
		/// pass 2 defines A (count 1), and pass 3 defines nothing (count 0), which stops the loop.
		/// A pass with count &gt; 0 defines at least one of a finite set, so the loop ends.
		/// Features that can never be defined stay undefined.
		/// </summary>
		public virtual void DefineFeatures()
		{
			if (features == null)
			{
				return;
			}

			MarkFeaturesAsNotDefined();
			int size = features.Count;
			int count;
			do
			{
				count = 0;
				for (int i = 0; i < size; i++)
				{
					Feature3D feature = (Feature3D) features[i];
					if (!feature.IsDefined)
					{
						feature.DefineCoordinate();
						if (feature.IsDefined)
						{
							count++;
						}
					}
				}
			} while (count > 0);
		}

		/// <summary>
		/// Defines the coordinate lazily for a node that is still undefined. An unknown type
		/// returns null, and the caller gets no objects.
		/// </summary>
		public override List<CanvasObject> GetCanvasObjects(Node f)
		{
			Feature3D feature = (Feature3D) f;
			if (!feature.IsDefined)
			{
				feature.DefineCoordinate();
			}

			List<CanvasObject> canvasObjects = null;
			int type = feature.Type;
			int layerKey = 0;
			switch (type)
			{
				case Feature3D.CALSARIX3D_CENTROID:
					canvasObjects = DrawCentroid(features, feature);
					layerKey = 1;
					break;

				case Feature3D.CALSARIX3D_PLANE:
					canvasObjects = DrawPlane(features, feature);
					break;

				case Feature3D.CALSARIX3D_TWO_POINT_DISTANCE_LINE:
					canvasObjects = DrawPoint(features, feature);
					layerKey = 1;
					break;

				case Feature3D.CALSARIX3D_TWO_POINTS_DISTANCE_FRACTION:
					canvasObjects = DrawPoint(features, feature);
					layerKey = 1;
					break;

				case Feature3D.CALSARIX3D_POINT_NORMAL_DISTANCE:
					canvasObjects = DrawPointNormalDistnace(features, feature);
					layerKey = 1;
					break;

				case Feature3D.CALSARIX3D_NORMAL_LINE:
					canvasObjects = DrawNormal(features, feature);
					break;

				case Feature3D.CALSARIX3D_EXCLUSION_SPHERE:
					canvasObjects = DrawExclusionSphere(features, feature);
					break;

				case Feature3D.CALSARIX3D_TWO_POINT_RANGE:
					canvasObjects = DrawTwoPointDistance(features, feature);
					break;

				case Feature3D.CALSARIX3D_THREE_POINT_ANGLE:
					canvasObjects = DrawThreePointAngle(features, feature);
					break;

				case Feature3D.CALSARIX3D_TWO_LINE_ANGLE:
					canvasObjects = DrawTwoLineAngle(features, feature);
					break;

				case Feature3D.CALSARIX3D_BEST_FIT_LINE:
					canvasObjects = DrawBestFitLine(features, feature);
					break;

				case Feature3D.CALSARIX3D_TWO_PLANE_ANGLE:
					canvasObjects = DrawTwoPlaneAngle(features, feature);
					break;

				case Feature3D.CALSARIX3D_DIHEDRAL:
					canvasObjects = DrawDihedral(features, feature);
					break;

				case Feature3D.CALSARIX3D__ATOMS:
					canvasObjects = DrawAtoms(features, feature);
					break;

				case Feature3D.CALSARIX3D_POINE_LINE_RANGE:
					canvasObjects = DrawPntLineDistance(features, feature);
					break;

				case Feature3D.CALSARIX3D_POINT_PLANE_RANGE:
					canvasObjects = DrawPntPlaneDistance(features, feature);
					break;

				case Feature3D.CALSARIX3D_PLANE_ONE_POINT_LINE:
					canvasObjects = DrawPlanePntLine(features, feature);
					break;
			}

			if (canvasObjects != null)
			{
				// Label helpers return null when there is nothing to write (for example, an empty
				// name and no deviation), so nulls are dropped before layers are set.
				canvasObjects.RemoveAll(delegate(CanvasObject co) { return (co == null); });
				foreach (CanvasObject co in canvasObjects)
				{
					// layerKey is 1 only for centroid and point markers, placing them one layer
					// above planes, lines and angles.
					co.CanvasLayer = MoleculeRenderer.OBJECTS3D_LAYER + layerKey;
				}
			}

			return canvasObjects;
		}

		/// <summary>
		/// One basis object is a Feature3D whose o±xyz gives two points p0 and p1; the other is the
		/// point. The foot r of the perpendicular is r = p0 + t(p1−p0), where t =
		/// ((p0−p)·(p0−p1))/|p0−p1|². Example: p0=(1,0,0), p1=(−1,0,0), p=(0,2,0) gives t=2/4=0.5,
		/// r=(0,0,0) and a distance of 2. The rectangle is then 2 wide along the line and spans p
		/// to r.
		/// </summary>
		private List<CanvasObject> DrawPlanePntLine(ArrayList features, Feature3D feature)
		{
			ChemObject cobj0 = feature.GetBasisObject(0);
			Feature3D pl;
			if (cobj0 is Feature3D)
			{
				pl = cobj0 as Feature3D;
				cobj0 = feature.GetBasisObject(1);
			}
			else
			{
				pl = feature.GetBasisObject(1) as Feature3D;
			}

			Point3d p0 = new Point3d(pl.o);
			p0.Add(pl.xyz);
			Point3d p1 = new Point3d(pl.o);
			p1.Subtract(pl.xyz);
			Point3d p = new Point3d(cobj0.Xyz);
			double t = ((p0.x - p.x) * (p0.x - p1.x) + (p0.y - p.y) * (p0.y - p1.y) +
			            (p0.z - p.z) * (p0.z - p1.z)) / p0.Distancesq(p1);

			Point3d r = new Point3d(p1);
			r.Subtract(p0);
			r.Scale(t);
			r.Add(p0);
			t = r.Distance(p);
			p0.Subtract(p1);
			// Reuses p0 as the half-width vector along the line, so the rectangle's side along the
			// line equals the point–line distance.
			p0.ScaleTo(t / 2);
			CanvasPolygon rect = new CanvasPolygon(Color.Empty, GetColor(feature));
			Point3d p2 = new Point3d(p);
			p2.Add(p0);
			rect.AddPoint(p2);
			p2 = new Point3d(p);
			p2.Subtract(p0);
			rect.AddPoint(p2);
			p2 = new Point3d(r);
			p2.Subtract(p0);
			rect.AddPoint(p2);
			p2 = new Point3d(r);
			p2.Add(p0);
			rect.AddPoint(p2);

			return new List<CanvasObject>()
			{
				rect,
				addRangeText(feature, new Point3d(rect.BBox.Center.x, rect.BBox.Top), new Point3d(1, 1))
			};
		}

		/// <summary>
		/// Takes the plane as point o with normal v and drops a perpendicular from p: t = ((o−p)·v)
		/// divided by v's squared distance to Point3d(0), and r = p + t·v. Example: v=(0,0,2),
		/// o=(0,0,0), p=(1,1,3) gives −6/4 = −1.5 and r=(1,1,0). Lines run from o and from p to r,
		/// and the label sits at r.
		/// </summary>
		private List<CanvasObject> DrawPntPlaneDistance(ArrayList features, Feature3D feature)
		{
			ChemObject cobj0 = feature.GetBasisObject(0);
			Feature3D pl;
			if (cobj0 is Feature3D && ((cobj0 as Feature3D).IsPlane))
			{
				pl = cobj0 as Feature3D;
				cobj0 = feature.GetBasisObject(1);
			}
			else
			{
				pl = feature.GetBasisObject(1) as Feature3D;
			}

			Point3d p = new Point3d(cobj0.Xyz);
			Point3d v = new Point3d(pl.xyz);
			Point3d o = new Point3d(pl.o);
			double t = ((o.x - p.x) * v.x + (o.y - p.y) * v.y + (o.z - p.z) * v.z) / v.Distancesq(new Point3d(0));
			Point3d r = new Point3d(v);
			r.Scale(t);
			r.Add(p);

			List<CanvasObject> canvasObjects = AddArrowLine(feature, o, r, 0, GetColor(feature));
			canvasObjects.AddRange(AddArrowLine(feature, p, r, 0, GetColor(feature)));
			p = Point3d.Mid(p, o);
			// The vector from r toward the midpoint of p and o only feeds the slope test that
			// picks the label anchor.
			p.Subtract(r);
			canvasObjects.Add(addRangeText(feature, r, p));
			return canvasObjects;
		}

		/// <summary>
		/// Returns {point, foot of its perpendicular on the line}, or null when neither basis
		/// object is a line or normal feature. A line runs through o and o+xyz. A normal uses the
		/// start and direction from getNormalData. The projection formula matches
		/// DrawPlanePntLine's.
		/// </summary>
		private Point3d[] getLinePointDistance(Feature3D feature)
		{
			Feature3D ln;
			ChemObject point;
			if (feature.GetBasisObject(0) is Feature3D
			    && ((feature.GetBasisObject(0) as Feature3D).IsLine ||
			        (feature.GetBasisObject(0) as Feature3D).IsNormal))
			{
				ln = feature.GetBasisObject(0) as Feature3D;
				point = feature.GetBasisObject(1);
			}
			else if (feature.GetBasisObject(1) is Feature3D
			         && ((feature.GetBasisObject(1) as Feature3D).IsLine ||
			             (feature.GetBasisObject(1) as Feature3D).IsNormal))
			{
				ln = feature.GetBasisObject(1) as Feature3D;
				point = feature.GetBasisObject(0);
			}
			else
			{
				return null;
			}

			// A Feature3D point contributes its computed xyz; any other chemistry object
			// contributes its Xyz.
			Point3d p = new Point3d(point is Feature3D
				? (point as Feature3D).xyz
				: point.Xyz);
			Point3d p0, v;
			if (ln.IsLine)
			{
				p0 = new Point3d(ln.o);
				v = new Point3d(ln.xyz);
				v.Add(p0);
			}
			else
			{
				Point3d[] data = Feature3D.getNormalData(ln);
				p0 = data[0];
				v = data[1];
				v.Add(p0);
			}

			double t = ((p0.x - p.x) * (p0.x - v.x) + (p0.y - p.y) * (p0.y - v.y) + (p0.z - p.z) * (p0.z - v.z)) /
			           p0.Distancesq(v);

			Point3d[] intersect = {p, new Point3d(v)};
			intersect[1].Subtract(p0);
			intersect[1].Scale(t);
			intersect[1].Add(p0);
			return intersect;
		}

		/// <summary>
		/// Draws the perpendicular from the point to the line, without arrowheads. The label goes
		/// at its midpoint, and the anchor side is chosen from the segment's 2D slope.
		/// </summary>
		private List<CanvasObject> DrawPntLineDistance(ArrayList features, Feature3D feature)
		{
			Point3d[] intersect = getLinePointDistance(feature);

			List<CanvasObject> canvasObjects = AddArrowLine(feature, intersect[0], intersect[1], 0, GetColor(feature));
			canvasObjects.Add(addRangeText(feature, Point3d.Mid(intersect[0], intersect[1]),
				new Point3d(intersect[0].x - intersect[1].x, intersect[0].y - intersect[1].y)));
			return canvasObjects;
		}

		/// <summary>
		/// Shared by both point feature types. It uses the doubled triangle size, and the name sits
		/// a fifth of a bond length away in y.
		/// </summary>
		private List<CanvasObject> DrawPoint(ArrayList features, Feature3D feature)
		{
			List<CanvasObject> canvasObjects = new List<CanvasObject>();
			Point3d p = new Point3d(feature.xyz);
			canvasObjects.Add(CreateTriangle(p, GetColor(feature), 2));
			p.y += (prefs.StandardBondLength / 5);
			canvasObjects.Add(addNameText(feature, p));
			return canvasObjects;
		}

		/// <summary>
		/// One basis object gives a label on that atom. Two give a line between them with a label
		/// at the midpoint. Any other count gives an empty list.
		/// </summary>
		private List<CanvasObject> DrawAtoms(ArrayList features, Feature3D feature)
		{
			List<CanvasObject> canvasObjects = new List<CanvasObject>();
			if (feature.BasisObjectCount == 1)
			{
				ChemObject cobj0 = feature.GetBasisObject(0);
				canvasObjects.Add(addAtomText(feature, cobj0.Xyz, new Point3d(1, 1)));
				// Only the single-atom label is made selectable; the null check covers an empty
				// name, for which addAtomText returns null.
				if (canvasObjects[0] != null) canvasObjects[0].Selectable = true;
			}
			else if (feature.BasisObjectCount == 2)
			{
				ChemObject cobj0 = feature.GetBasisObject(0);
				ChemObject cobj1 = feature.GetBasisObject(1);
				canvasObjects.AddRange(AddArrowLine(feature, cobj0.Xyz,
					cobj1.Xyz, 0, GetColor(feature)));
				canvasObjects.Add(addAtomText(feature,
					Point3d.Mid(cobj0.Xyz, cobj1.Xyz),
					new Point3d(cobj0.Xyz.x - cobj1.Xyz.x,
						cobj0.Xyz.y - cobj1.Xyz.y)));
			}

			return canvasObjects;
		}

		/// <summary>
		/// Returns null when the feature has no name. Otherwise the label is the name plus any
		/// constraint text. The anchor code is picked from the sign of v's slope: v=(1,−1) gives 9,
		/// v=(1,1) gives 33. When v.x is 0 the slope is infinite or NaN. Only −∞ counts as
		/// negative; +∞ and NaN fall to 33.
		/// </summary>
		private CanvasText addAtomText(Feature3D feature, Point3d p, Point3d v)
		{
			if (feature.Name.Length > 0)
			{
				StringBuilder label = new StringBuilder();
				if (feature.Name.Length > 0)
				{
					label.AppendLine(feature.Name);
				}

				if (feature.Constraint != null && feature.Constraint.Length > 0)
					label.Append(feature.Constraint);

				double ang = v.y / v.x;
				int anchorPos = 0;
				if (ang < 0)
				{
					anchorPos = 9;
				}
				else
				{
					anchorPos = 33;
				}

				return molRenderer.GetText(feature, this, p.x, p.y, getFeatureFontSize(feature), label.ToString(),
					anchorPos, GetColor(feature), null);
			}

			return null;
		}

		/// <summary>
		/// Finds the first point–line range feature that lists this feature among its basis objects
		/// and returns the foot point on the line. Returns null if there is none.
		/// </summary>
		private Point3d getLinePointRequired4OtherFeature(ArrayList features, Feature3D feature)
		{
			if (features != null)
			{
				foreach (Feature3D f in features)
				{
					if ((f.Type == Feature3D.CALSARIX3D_POINE_LINE_RANGE) && (f.BasisObjects.Contains(feature)))
					{
						return getLinePointDistance(f)[1];
					}
				}
			}

			return null;
		}

		/// <summary>
		/// getNormalData supplies {start, direction}. The segment is centred on the start point,
		/// with a half-length of at least a standard bond length, stretched to reach the foot of
		/// any point–line range using this normal. Example: bond 1.5 and a foot 3 away give ends
		/// start∓3·unit.
		/// </summary>
		private List<CanvasObject> DrawNormal(ArrayList features, Feature3D feature)
		{
			List<CanvasObject> canvasObjects = new List<CanvasObject>();
			Point3d[] ln = Feature3D.getNormalData(feature);
			// Copied before ln[0] is shifted, because ln[1] must be added to the original start.
			Point3d p0 = new Point3d(ln[0]);

			Point3d np = getLinePointRequired4OtherFeature(features, feature);
			double bondlen = prefs.StandardBondLength;
			if (np != null)
			{
				bondlen = Math.Max(bondlen, np.Distance(p0));
			}

			ln[1].ScaleTo(bondlen);
			ln[0].Subtract(ln[1]);
			ln[1].Add(p0);

			canvasObjects.AddRange(AddArrowLine(feature, ln[0], ln[1], 1, GetColor(feature)));
			canvasObjects.Add(addNameText(feature, ln[0]));
			return canvasObjects;
		}

		/// <summary>
		/// Find Feature Points' location by checking their baseobjects for coordinates.
		/// </summary>
		protected internal virtual Point3d FindFeatureCentroid(ArrayList features, Feature3D feature)
		{
			// Averages the basis coordinates: (0,0,0), (2,0,0) and (1,3,0) give (1,1,0). Returns
			// null if any coordinate is missing. With no basis objects it returns the point set by
			// Set(0).
			Point3d cen = new Point3d();
			cen.Set(0);
			Point3d xyz;
			int size = feature.BasisObjectCount;
			if (size > 0)
			{
				for (int i = 0; i < size; i++)
				{
					xyz = feature.GetBasisObjectCoordinate(i);
					if (xyz == null)
					{
						return null;
					}

					cen.Add(xyz);
				}

				cen.Scale(1.0/size);
			}

			return cen;
		}

		/// <summary>
		/// Returns the first two-point range feature whose two basis objects are p0 and p1 in
		/// either order, compared by reference. Returns null for a null list or when none matches.
		/// </summary>
		internal virtual Feature3D FindFeatureLine(ArrayList features, ChemObject p0, ChemObject p1)
		{
			if (features == null)
			{
				return null;
			}

			int size = features.Count;
			for (int i = 0; i < size; i++)
			{
				Feature3D f = (Feature3D) features[i];
				if (f.Type == Feature3D.CALSARIX3D_TWO_POINT_RANGE)
				{
					ChemObject e = f.GetBasisObject(0);
					ChemObject s = f.GetBasisObject(1);
					if ((e == p0 && s == p1) || (e == p1 && s == p0))
					{
						return f;
					}
				}
			}

			return null;
		}

		/// <summary>
		/// Basis coordinates 1 and 0 are passed to AddDihedral in that order, as its p0 and p1.
		/// </summary>
		protected internal virtual List<CanvasObject> DrawDihedral(ArrayList features, Feature3D feature)
		{
			Point3d p1 = feature.GetBasisObjectCoordinate(1);
			Point3d p0 = feature.GetBasisObjectCoordinate(0);
			Point3d p2 = feature.GetBasisObjectCoordinate(2);
			Point3d p3 = feature.GetBasisObjectCoordinate(3);
			return AddDihedral(feature, p1, p0, p2, p3, GetColor(feature));
		}

		/// <summary>
		/// The angle label goes at the dihedral's label point, offset by its angle direction (see
		/// addAngleText).
		/// </summary>
		protected internal virtual List<CanvasObject> AddDihedral(Feature3D feature, Point3d p0, Point3d p1, Point3d p2,
			Point3d p3, Color color)
		{
			List<CanvasObject> canvasObjects = new List<CanvasObject>();
			CanvasDihedral dih = new CanvasDihedral(p0, p1, p2, p3, color);
			canvasObjects.Add(dih);
			canvasObjects.Add(addAngleText(feature, dih.getLabelPoint(), dih.getAngleDirection()));
			return canvasObjects;
		}

		/// <summary>
		/// Each plane is passed as its origin o and normal xyz.
		/// </summary>
		protected internal virtual List<CanvasObject> DrawTwoPlaneAngle(ArrayList features, Feature3D feature)
		{
			Feature3D pl1 = feature.GetFeature(0);
			Feature3D pl2 = feature.GetFeature(1);
			return AddTwoPlaneAngle(feature, pl1.o, pl1.xyz, pl2.o, pl2.xyz, GetColor(feature));
		}

		/// <summary>
		/// Always returns a new list, empty when the basis object has no Fragment parents, so
		/// callers can AddRange without a null check.
		/// </summary>
		private ArrayList getFragmentParentsOfBasicObject(Feature3D f, int ind)
		{
			ArrayList p1 = f.GetBasisObject(ind).GetParentsOfType(Fragment.OTYPE);

			if (p1 != null)
			{
				return new ArrayList(p1);
			}
			else
			{
				return new ArrayList();
			}
		}


		/// <summary>
		/// The drawn span is set by projecting every basis coordinate onto the line: (p − o)·xyz.
		/// The line is then drawn 10% beyond the smallest and largest projections. Example: with a
		/// unit xyz and projections −2 and 3, the ends are o−2.2·xyz and o+3.3·xyz.
		/// </summary>
		protected internal virtual List<CanvasObject> DrawBestFitLine(ArrayList features, Feature3D feature)
		{
			Point3d p = new Point3d();
			Point3d v = new Point3d();
			List<CanvasObject> canvasObjects = new List<CanvasObject>();

			int size;
			double min_val, max_val;
			size = feature.BasisObjectCount;
			min_val = Double.PositiveInfinity;
			max_val = Double.NegativeInfinity;

			BoundingBox bbox = new BoundingBox();
			ArrayList parents = new ArrayList();
			for (int i = 0; i < size; i++)
			{
				bbox.IncorporatePoint(feature.GetBasisObjectCoordinate(i));
				parents.AddRange(getFragmentParentsOfBasicObject(feature, i));
			}

			//check atoms in parent fragments
			foreach (Fragment f in parents)
			{
				foreach (Atom a in f.Atoms)
				{
					bbox.IncorporatePoint(a.Xyz);
				}
			}

			for (int i = 0; i < size; i++)
			{
				p.Set(feature.GetBasisObjectCoordinate(i));
				p.Subtract(feature.o);
				double tmd = p.Dot(feature.xyz);
				min_val = Math.Min(min_val, tmd);
				max_val = Math.Max(max_val, tmd);
			}

			p.Set(feature.xyz);
			p.Scale(max_val*1.1);
			p.Add(feature.o);

			v.Set(feature.xyz);
			v.Scale(min_val*1.1);
			v.Add(feature.o);

			canvasObjects.AddRange(AddArrowLine(feature, p, v, 0, GetColor(feature)));
			// The name goes at whichever end has the larger y.
			canvasObjects.Add(addNameText(feature, p.y > v.y ? p : v));
			return canvasObjects;
		}

		/// <summary>
		/// Returns false only when a and b are both atoms and one of a's bonds contains b.
		/// Non-atoms, or an atom without a bond list, give true.
		/// </summary>
		protected bool IsDrawFeatureLineRequired(ChemObject a, ChemObject b)
		{
			if (a is Atom && b is Atom && (a as Atom).Bonds != null)
			{
				foreach (Bond bond in (a as Atom).Bonds)
				{
					if (bond.Atoms.Contains(b))
						return false;
				}
			}

			return true;
		}

		/// <summary>
		/// Basis object 1 is the vertex. Each leg's line is shown only when that leg is not a bond.
		/// </summary>
		protected internal virtual List<CanvasObject> DrawThreePointAngle(ArrayList features, Feature3D feature)
		{
			List<CanvasObject> canvasObjects = new List<CanvasObject>();
			Point3d p1 = feature.GetBasisObjectCoordinate(0);
			Point3d p0 = feature.GetBasisObjectCoordinate(1);
			Point3d p2 = feature.GetBasisObjectCoordinate(2);
			Canvas3PointAngle an3 = new Canvas3PointAngle(p1, p0, p2, GetColor(feature));
			an3.SetLinesVisible(IsDrawFeatureLineRequired(feature.GetBasisObject(1), feature.GetBasisObject(0)),
				IsDrawFeatureLineRequired(feature.GetBasisObject(1), feature.GetBasisObject(2)));

			canvasObjects.Add(an3);
			canvasObjects.Add(addAngleText(feature, an3.getLabelPoint(), an3.getAngleDirection()));
			return canvasObjects;
		}

		/// <summary>
		/// The label is the name line, then either the measured angle or "min - max" followed by a
		/// degree sign. When AngDir is 1, positive limits get a '+', so 30 and 60 give "+30 -
		/// +60°". The text is placed at p+v, with anchor 12 for a rightward v and 36 otherwise.
		/// </summary>
		private CanvasText addAngleText(Feature3D feature, Point3d p, Point3d v)
		{
			StringBuilder label = new StringBuilder();
			if (feature.Name.Length > 0)
			{
				label.AppendLine(feature.Name);
			}

			if (prefs.DisplayMeasuredValueFor3D)
			{
				label.Append(Double2String(feature.MeasuredAngle));
			}
			else
			{
				double minVal = feature.GetDoubleProperty(Feature3D.MINIMUM_ANGLE);
				double maxVal = feature.GetDoubleProperty(Feature3D.MAXIMUM_ANGLE);

				label.Append((feature.AngDir == 1) && (minVal > 0) ? "+" : "");
				label.Append(Double2String(minVal));
				label.Append(" - ");
				label.Append((feature.AngDir == 1) && (maxVal > 0) ? "+" : "");
				label.Append(Double2String(maxVal));
			}

			label.Append("°");

			int anchorPos = 0;
			if (v.x > 0)
			{
				anchorPos = 12;
			}
			else
			{
				anchorPos = 36;
			}

			return molRenderer.GetText(feature, this, p.x + v.x, p.y + v.y, getFeatureFontSize(feature),
				label.ToString(), anchorPos, GetColor(feature), null);
		}

		/// <summary>
		/// Like addAngleText, but with distances in ångström: minimum 2.5 and maximum 4 give
		/// "2.5-4Å". The anchor comes from v's slope sign, as in addAtomText.
		/// </summary>
		private CanvasText addRangeText(Feature3D feature, Point3d p, Point3d v)
		{
			StringBuilder label = new StringBuilder();
			if (feature.Name.Length > 0)
			{
				label.AppendLine(feature.Name);
			}

			if (prefs.DisplayMeasuredValueFor3D)
			{
				label.Append(Double2String(feature.MeasuredDistance));
			}
			else
			{
				double minVal = feature.GetDoubleProperty(Feature3D.MINIMUM_DISTANCE);
				double maxVal = feature.GetDoubleProperty(Feature3D.MAXIMUM_DISTANCE);

				label.Append(Double2String(minVal));
				label.Append("-");
				label.Append(Double2String(maxVal));
			}

			label.Append("Å");

			double ang = v.y / v.x;
			int anchorPos = 0;
			if (ang < 0)
			{
				anchorPos = 9;
			}
			else
			{
				anchorPos = 33;
			}

			return molRenderer.GetText(feature, this, p.x, p.y, getFeatureFontSize(feature), label.ToString(),
				anchorPos, GetColor(feature), null);
		}

		/// <summary>
		/// Gives at most two decimals and at least one integer digit, using the current culture's
		/// separator: 3.456 → "3.46", 4.0 → "4", 0.5 → "0.5".
		/// </summary>
		private static string Double2String(double d)
		{
			return d.ToString("#0.##", NumberFormatInfo.CurrentInfo);
		}

		/// <summary>
		/// The deviation line appears only when the set deviation is positive; it shows the
		/// measured or the set value, according to the preference. Returns null when there is
		/// neither a name nor a deviation.
		/// </summary>
		private CanvasText addNameText(Feature3D feature, Point3d p)
		{
			StringBuilder label = new StringBuilder();
			if (feature.Name.Length > 0)
			{
				label.AppendLine(feature.Name);
			}

			if (feature.Deviation > 0)
			{
				if (prefs.DisplayMeasuredValueFor3D)
				{
					label.Append(Double2String(feature.MeasuredDeviation));
				}
				else
				{
					label.Append(Double2String(feature.Deviation));
				}

				label.Append("Å");
			}

			if (label.Length > 0)
			{
				return molRenderer.GetText(feature, this, p.x, p.y, getFeatureFontSize(feature), label.ToString(),
					17, GetColor(feature), null);
			}

			return null;
		}

		/// <summary>
		/// Every feature uses the atom label font size; f does not affect it.
		/// </summary>
		private float getFeatureFontSize(Feature3D f)
		{
			return prefs.AtomLabelFontSize;
		}

		/// <summary>
		/// Both lines are redefined first, so their o and xyz are current. The drawn length is the
		/// larger of the width and height of the box around all the basis points of both lines.
		/// </summary>
		protected internal virtual List<CanvasObject> DrawTwoLineAngle(ArrayList features, Feature3D feature)
		{
			Feature3D ln1 = feature.GetFeature(0);
			Feature3D ln2 = feature.GetFeature(1);
			ln1.DefineCoordinate();
			ln2.DefineCoordinate();
			Point3d p1 = ln1.o;
			Point3d p2 = ln2.o;

			BoundingBox box = new BoundingBox();
			for (int j = 0; j < ln1.BasisObjectCount; j++)
			{
				box.IncorporatePoint(ln1.GetBasisObjectCoordinate(j));
			}

			for (int j = 0; j < ln2.BasisObjectCount; j++)
			{
				box.IncorporatePoint(ln2.GetBasisObjectCoordinate(j));
			}

			double len = Math.Max(box.Width, box.Height);
			return AddTwoLineAngle(feature, p1, ln1.xyz, p2, ln2.xyz, len, GetColor(feature));
		}

		protected internal virtual List<CanvasObject> AddTwoLineAngle(Feature3D feature, Point3d p1, Point3d n1,
			Point3d p2, Point3d n2, double len, Color color)
		{
			List<CanvasObject> canvasObjects = new List<CanvasObject>();
			Canvas2LineAngle an = new Canvas2LineAngle(p1, n1, p2, n2, len, color);
			canvasObjects.Add(an);
			canvasObjects.Add(addAngleText(feature, an.getLabelPoint(), an.getAngleDirection()));
			return canvasObjects;
		}

		protected internal virtual List<CanvasObject> AddTwoPlaneAngle(Feature3D feature, Point3d p1, Point3d n1,
			Point3d p2, Point3d n2, Color color)
		{
			List<CanvasObject> canvasObjects = new List<CanvasObject>();
			Canvas2PlaneAngle an = new Canvas2PlaneAngle(p1, n1, p2, n2, color);
			canvasObjects.Add(an);
			canvasObjects.Add(addAngleText(feature, an.getLabelPoint(), an.getAngleDirection()));
			return canvasObjects;
		}

		/// <summary>
		/// Draws a line without arrowheads between the two basis points, with the range label at
		/// its midpoint.
		/// </summary>
		protected internal virtual List<CanvasObject> DrawTwoPointDistance(ArrayList features, Feature3D feature)
		{
			Point3d p1 = feature.GetBasisObjectCoordinate(0);
			Point3d p2 = feature.GetBasisObjectCoordinate(1);
			List<CanvasObject> canvasObjects = AddArrowLine(feature, p1, p2, 0, GetColor(feature));
			canvasObjects.Add(addRangeText(feature, Point3d.Mid(p1, p2), new Point3d(p1.x - p2.x, p1.y - p2.y)));

			return canvasObjects;
		}

		/// <summary>
		/// Draws three circles of the feature's radius about the first basis point, one per normal
		/// in ellipseVectors. The name goes one radius away in y.
		/// </summary>
		protected internal virtual List<CanvasObject> DrawExclusionSphere(ArrayList features, Feature3D feature)
		{
			Point3d p = feature.GetBasisObjectCoordinate(0);
			List<CanvasObject> canvasObjects = new List<CanvasObject>();
			double r = feature.RadiusInObjUnit;

			for (int j = 0; j < 3; j++)
			{
				canvasObjects.AddRange(DrawEllipse(feature, p, ellipseVectors[j], r, GetColor(feature)));
			}

			p.y += r;
			canvasObjects.Add(addNameText(feature, p));
			return canvasObjects;
		}

		/// <summary>
		/// Builds two unit vectors, xd and yd, perpendicular to the normal. It samples 31 points of
		/// the 3D circle (i = 0..30, with the first and last equal, which closes the loop) and
		/// keeps only x and y, so a tilted circle draws as an ellipse. Example: i = 15 gives angle
		/// π and the point center − radius·xd.
		/// </summary>
		protected internal virtual List<CanvasObject> DrawEllipse(Node node, Point3d center, Point3d normal,
			double radius, Color color)
		{
			List<CanvasObject> arcAndRadius = new List<CanvasObject>();
			Point3d xd = Point3d.NormalToLine(normal);
			Point3d yd = xd.Cross(normal);
			xd.Normalise();
			yd.Normalise();

			CanvasLine line = new CanvasLine(color);
			int np = 30;
			Point3d gp = new Point3d();
			for (int i = 0; i <= np; i++)
			{
				double ang = i*2*Math.PI/np;
				double cos = Math.Cos(ang);
				double sin = Math.Sin(ang);
				gp.x = cos*xd.x + sin*yd.x;
				gp.y = cos*xd.y + sin*yd.y;
				gp.z = cos*xd.z + sin*yd.z;
				gp.Scale(radius);
				gp.Add(center);
				line.AddPoint(gp.x, gp.y);
			}

			arcAndRadius.Add(line);
			return arcAndRadius;
		}

		/// <summary>
		/// Adds an arc centred at b, with radius equal to half the shorter of the legs to a and c.
		/// Its middle point lies at that radius in the direction of the mean of the two leg angles
		/// from getAngle. Returns that middle point relative to b, for placing a label.
		/// </summary>
		protected internal virtual Point3d DrawArc(Node node, Point3d a, Point3d b, Point3d c, double radius,
			Color color, List<CanvasObject> addTo)
		{
			Point3d p1 = Point3d.UnitVector(b, a);
			p1.Normalise();
			Point3d p2 = Point3d.UnitVector(b, c);
			p2.Normalise();
			double rad = Math.Min(a.Distance(b), c.Distance(b))/2;
			double radOne = Point3d.getAngle(p1.x, p1.y);
			double radTwo = Point3d.getAngle(p2.x, p2.y);
			p1.Scale(rad);
			p2.Scale(rad);
			Point3d xy = new Point3d(Math.Cos((radOne + radTwo)/2)*rad, Math.Sin((radOne + radTwo)/2)*rad);

			p1.Add(b);
			p2.Add(b);
			xy.Add(b);
			CanvasCircularArc arc = new CanvasCircularArc(new Point3d(b.x - rad, b.y - rad),
				new Point3d(b.x + rad, b.y + rad), p1, p2, xy, color, 1, DashStyle.Solid);
			addTo.Add(arc);
			Point3d np = new Point3d(xy);
			np.Subtract(b);
			return np;
		}

		/// <summary>
		/// Draws a single-size triangle at the centroid, with the name a fifth of a bond length
		/// away in y.
		/// </summary>
		protected internal virtual List<CanvasObject> DrawCentroid(ArrayList features, Feature3D feature)
		{
			return new List<CanvasObject>()
			{
				CreateTriangle(feature.xyz, GetColor(feature), 1),
				addNameText(feature, new Point3d(feature.xyz.x, feature.xyz.y + (prefs.StandardBondLength/5)))
			};
		}

		/// <summary>
		/// Builds a filled triangle with len = scale·bond/8, and an outline 1.5 times larger. Both
		/// offsets use sin 60° ≈ 0.866. Example: bond 1.6 and scale 1 give len 0.2 and vertices (x,
		/// y−0.2) and (x±0.173, y+0.173).
		/// </summary>
		private CanvasPolygon CreateTriangle(Point3d xyz, Color c, double scale)
		{
			CanvasPolygon tri = new CanvasPolygon(Color.Empty, c);
			double len = scale*prefs.StandardBondLength/8;
			double cos = Math.Sin(Math.PI/3);
			double sin = Math.Sin(Math.PI/3);
			tri.AddPoint(xyz.x, xyz.y - len);
			tri.AddPoint(xyz.x + (len*cos), xyz.y + (len*sin));
			tri.AddPoint(xyz.x - (len*cos), xyz.y + (len*sin));

			len *= 1.5;
			tri.AddOutlinePoint(xyz.x, xyz.y - len);
			tri.AddOutlinePoint(xyz.x + (len*cos), xyz.y + (len*sin));
			tri.AddOutlinePoint(xyz.x - (len*cos), xyz.y + (len*sin));
			return tri;
		}

		protected internal virtual List<CanvasObject> DrawPlane(ArrayList features, Feature3D feature)
		{
			return AddPlaneBoundary(feature, feature.o, feature.xyz, GetColor(feature));
		}

		/// <summary>
		/// Draws the same marker as DrawCentroid.
		/// </summary>
		protected internal virtual List<CanvasObject> DrawPointNormalDistnace(ArrayList features, Feature3D feature)
		{
			return new List<CanvasObject>()
			{
				CreateTriangle(feature.xyz, GetColor(feature), 1),
				addNameText(feature, new Point3d(feature.xyz.x, feature.xyz.y + (prefs.StandardBondLength/5)))
			};
		}

		/// <summary>
		/// Arrowhead width and lengths scale with the average bond length. A null result from
		/// SetArrowHeads is replaced by an empty list, and the main line is appended after any
		/// heads.
		/// </summary>
		protected internal virtual List<CanvasObject> AddArrowLine(Node node, Point3d a, Point3d b, int arrowHeads,
			Color color)
		{
			CanvasLine linemain = new CanvasLine(a.x, a.y, b.x, b.y, color);
			List<CanvasObject> ch = linemain.SetArrowHeads(arrowHeads,
				prefs.AttachmentArrowWidth*AverageBondLength, prefs.AttachmentArrowLength*AverageBondLength,
				prefs.AttachmentArrowLength*AverageBondLength);
			BoundingBox bbox = linemain.BBox;
			if (ch == null)
			{
				ch = new List<CanvasObject>();
			}

			ch.Add(linemain);

			return ch;
		}

		/// <summary>
		/// Returns null when either of the first two basis coordinates is missing. The rectangle's
		/// axes are d2 = normal×d1, where d1 runs from the first basis point to the second, and d3
		/// = normal×d2. If d1 is parallel to the normal, NormalToLine supplies d2.
		/// </summary>
		protected internal virtual List<CanvasObject> AddPlaneBoundary(Feature3D feature, Point3d center, Point3d normal,
			Color color)
		{
			Point3d p1 = feature.GetBasisObjectCoordinate(0);
			Point3d p2 = feature.GetBasisObjectCoordinate(1);

			if (p1 == null || p2 == null)
			{
				return null;
			}

			Point3d d1 = Point3d.UnitVector(p1, p2);
			Point3d d2 = normal.Cross(d1);
			if (d2.IsNullVector())
			{
				d2 = Point3d.NormalToLine(normal);
			}

			Point3d d3 = normal.Cross(d2);
			d2.Normalise();
			d3.Normalise();

			int i;
			int len = feature.BasisObjectCount;

			double minPHT = double.PositiveInfinity;
			double minPHZ = double.PositiveInfinity;
			double maxPHT = double.NegativeInfinity;
			double maxPHZ = double.NegativeInfinity;
			// Takes the extent of every basis point along d2 and d3. Example: with the centre at
			// the origin, d2 = x and d3 = y, the points (1,2), (−1,0) and (3,−1) give −1..3 and
			// −1..2, and so corners (3,2), (−1,2), (−1,−1) and (3,−1).
			for (i = 0; i < len; i++)
			{
				Point3d p = feature.GetBasisObjectCoordinate(i);
				p.Subtract(center);
				double ht = p.Dot(d2);
				double hz = p.Dot(d3);
				if (ht < minPHT)
				{
					minPHT = ht;
				}

				if (ht > maxPHT)
				{
					maxPHT = ht;
				}

				if (hz < minPHZ)
				{
					minPHZ = hz;
				}

				if (hz > maxPHZ)
				{
					maxPHZ = hz;
				}
			}

			double q1x = center.x + (d2.x*maxPHT) + (d3.x*maxPHZ);
			double q1y = center.y + (d2.y*maxPHT) + (d3.y*maxPHZ);
			double q2x = center.x + (d2.x*minPHT) + (d3.x*maxPHZ);
			double q2y = center.y + (d2.y*minPHT) + (d3.y*maxPHZ);
			double q3x = center.x + (d2.x*minPHT) + (d3.x*minPHZ);
			double q3y = center.y + (d2.y*minPHT) + (d3.y*minPHZ);
			double q4x = center.x + (d2.x*maxPHT) + (d3.x*minPHZ);
			double q4y = center.y + (d2.y*maxPHT) + (d3.y*minPHZ);

			CanvasGraphicsPolygon rect = new CanvasGraphicsPolygon(new[]
			{
				new Point3d(q1x, q1y), new Point3d(q2x, q2y), new Point3d(q3x, q3y), new Point3d(q4x, q4y)
			}, Color.Empty, color, false);
			return new List<CanvasObject>()
			{
				rect,
				addNameText(feature, new Point3d(rect.BBox.Center.x, rect.BBox.Top))
			};
		}

		/// <summary>
		/// Draws two diagonal lines through p, each reaching size away in both x and y.
		/// </summary>
		protected internal virtual List<CanvasObject> AddCross(Node node, Color color, Point3d p, double size)
		{
			List<CanvasObject> cross = new List<CanvasObject>();
			CanvasLine line;
			line = new CanvasLine(color);
			line.AddPoint(p.x + size, p.y + size);
			line.AddPoint(p.x - size, p.y - size);
			cross.Add(line);

			line = new CanvasLine(color);
			line.AddPoint(p.x - size, p.y + size);
			line.AddPoint(p.x + size, p.y - size);
			cross.Add(line);
			return cross;
		}

		/// <summary>
		/// Every Draw path takes its colour from here, so an override changes all feature colours.
		/// </summary>
		public virtual Color GetColor(Feature3D feature)
		{
			return feature.GetColor();
		}

		static Feature3DRenderer()
		{
			// Normals along z and along two diagonals, so the three circles cross each other and
			// outline a sphere.
			ellipseVectors = new Point3d[]
			{
				new Point3d(0, 0, 1), new Point3d(-1, 1, 1), new Point3d(1, 1, 1)
			};
		}
	}
}
