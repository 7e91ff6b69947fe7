using System;
using System.Collections;
using System.ComponentModel;
using System.Drawing;

namespace CALSARIX.Draw.Editor.Facade
{
    /// <summary>
    /// Provides generation of new DOM objects through generic methods and arguments.
    /// </summary>
    public class ApiObjectFactory
    {
        private readonly CALSARIX.Draw.Modules.Editor.EditorModule _editor;

        /// <summary>
        /// The order matters where types may derive from one another: a more general type checked
        /// earlier would catch a subclass first. An unknown type returns null.
        /// </summary>
        internal static ApiObject GetAPIObject(CALSARIX.Draw.ChemGraphicsObject o)
        {
            if (o is CALSARIX.Draw.Chemistry.Atom)
            {
                return new ApiAtom(o as CALSARIX.Draw.Chemistry.Atom);
            }
            else if (o is CALSARIX.Draw.Chemistry.Bond)
            {
                return new ApiBond(o as CALSARIX.Draw.Chemistry.Bond);
            }
            else if (o is CALSARIX.Draw.Chemistry.Fragment)
            {
                return new ApiFragment(o as CALSARIX.Draw.Chemistry.Fragment);
            }
            else if (o is CALSARIX.Draw.Chemistry.Molecule)
            {
                return new ApiStructure(o as CALSARIX.Draw.Chemistry.Molecule);
            }
            else if (o is CALSARIX.Draw.Chemistry.GraphicsLine)
            {
                return new ApiLine(o as CALSARIX.Draw.Chemistry.GraphicsLine);
            }
            else if (o is CALSARIX.Draw.Chemistry.GraphicsSpline)
            {
                return new ApiSpline(o as CALSARIX.Draw.Chemistry.GraphicsSpline);
            }
            else if (o is CALSARIX.Draw.Chemistry.GraphicsCircularArc)
            {
                return new ApiCircularArc(o as CALSARIX.Draw.Chemistry.GraphicsCircularArc);
            }
            else if (o is CALSARIX.Draw.Chemistry.GraphicsArc)
            {
                return new ApiArc(o as CALSARIX.Draw.Chemistry.GraphicsArc);
            }
            else if (o is CALSARIX.Draw.Chemistry.GraphicsRectangle)
            {
                return new ApiRectangle(o as CALSARIX.Draw.Chemistry.GraphicsRectangle);
            }
            else if (o is CALSARIX.Draw.Chemistry.GraphicsRoundedRectangle)
            {
                return new ApiRoundedRectangle(o as CALSARIX.Draw.Chemistry.GraphicsRoundedRectangle);
            }
            else if (o is CALSARIX.Draw.Chemistry.GraphicsPolygon)
            {
                return new ApiPolygon(o as CALSARIX.Draw.Chemistry.GraphicsPolygon);
            }
            else if (o is CALSARIX.Draw.Chemistry.GraphicsEllipse)
            {
                return new ApiEllipse(o as CALSARIX.Draw.Chemistry.GraphicsEllipse);
            }
            else if (o is CALSARIX.Draw.Chemistry.GraphicsSkText)
            {
                return new ApiText(o as CALSARIX.Draw.Chemistry.GraphicsSkText);
            }

            return null;
        }

        /// <summary>
        /// Creates a new ApiAtom C# DOM atom instance and returns it.
        /// </summary>
        /// <returns>A new Atom object.</returns>
        public ApiAtom CreateNewAtom()
        {
            // The editor is passed to Atom, so an atom is tied to this factory's editor.
            return GetObject(typeof(ApiAtom)) as ApiAtom;
        }

        /// <summary>
        /// Gets the periodic table related data and methods.
        /// </summary>
        public ApiPTable ApiPTable
        {
            get
            {
                // This is created lazily; GetSingleton decides whether factories share one
                // instance.
                if (_apiPtable == null)
                {
                    _apiPtable = ApiPTable.GetSingleton(_editor);
                }
                return _apiPtable;
            }
        }

        private ApiPTable _apiPtable;

        /// <summary>
        /// Creates a new ApiAtom C# DOM atom instance with the specified name and returns it.
        /// </summary>
        /// <param name="atomName">Atom name.</param>
        /// <returns>A new Atom object.</returns>
        public ApiAtom CreateNewAtom(string atomName)
        {
            ApiAtom a = GetObject(typeof(ApiAtom)) as ApiAtom;
            // Name is set after creation, so null or an unknown symbol goes straight to the atom
            // without a check.
            a.Name = atomName;

            return a;
        }

        /// <summary>
        /// Creates a blank ApiBond object with no atom references and a default order.
        /// </summary>
        /// <returns>A new Bond object.</returns>
        public ApiBond CreateNewBond()
        {
            ApiBond b = GetObject(typeof(ApiBond)) as ApiBond;
            // BondType is set to Normal, but the order is left at the bond's own default.
            b.BondType = CALSARIX.Draw.Chemistry.Bond.BondTypeEnum.SINGLE;
            return b;
        }

        /// <summary>
        /// Creates an ApiBond between specified atom objects atom1 and atom2.
        /// </summary>
        /// <param name="order">The bond order that the bond reflects.</param>
        /// <param name="atom1">The Atoms for which the bond should be created with the second atom.</param>
        /// <param name="atom2">The Atoms for which the bond should be created with the first atom.</param>
        /// <returns>Bond between two Atoms.</returns>
        public ApiBond CreateNewBond(ApiBond.BondOrderEnum order,
            ApiAtom atom1, ApiAtom atom2)
        {
            ApiBond b = (ApiBond)GetObject(typeof(ApiBond));
            b.Order = order;
            // Order is set before the atoms are attached; the atoms are passed through as given.
            b.SetAtoms(atom1, atom2);
            return b;
        }

        /// <summary>
        /// Creates a new ApiLine object.
        /// </summary>
        /// <param name="p1">The first coordinate of the line.</param>
        /// <param name="p2">The second coordinate of the line.</param>
        /// <returns>A new Line object.</returns>
        public ApiLine CreateNewLine(PointF p1, PointF p2)
        {
            ApiLine l = (ApiLine)GetObject(typeof(ApiLine));
            // Exactly two points are stored: the end points.
            l.Coords = new PointF[] { p1, p2 };
            return l;
        }

        /// <summary>
        /// Creates a new DOM spline.
        /// </summary>
        /// <param name="points">An array of ApiPoints that represents the spline's path.</param>
        /// <returns>A new Spline object.</returns>
        public ApiSpline CreateNewSpline(params PointF[] points)
        {
            ApiSpline s = (ApiSpline)GetObject(typeof(ApiSpline));
            // Passing null leaves the spline with no points set, because the setter ignores null.
            s.Polypoints = points;
            return s;
        }

        /// <summary>
        /// Creates a new ApiArc object.
        /// </summary>
        /// <param name="coord1">The starting point of the arc.</param>
        /// <param name="coord2">The end point of the arc.</param>
        /// <param name="start">The first point on the hemisphere of the arc.</param>
        /// <param name="end">The second point on the hemisphere of the arc.</param>
        /// <returns>A new Arc object.</returns>
        public ApiArc CreateNewArc(PointF coord1, PointF coord2,
            PointF start, PointF end)
        {
            ApiArc arc = (ApiArc)GetObject(typeof(ApiArc));
            arc.Coords = new PointF[] { coord1, coord2 };
            // The bounding box is stored first, then the two end points.
            arc.EndPoints = new PointF[] { start, end };
            return arc;
        }

        /// <summary>
        /// Creates a new ApiCircularArc object.
        /// </summary>
        /// <param name="coord1">The starting point of the arc.</param>
        /// <param name="coord2">The end point of the arc.</param>
        /// <param name="lineStart">The position of the starting point.</param>
        /// <param name="lineEnd">The position of the end point.</param>
        /// <param name="midPoint">The midpoint of the arc.</param>
        /// <param name="center">The center of the arc(hemisphere).</param>
        /// <returns>An new Arc object.</returns>
        public ApiCircularArc CreateNewCircularArc(PointF coord1, PointF coord2,
            PointF lineStart, PointF lineEnd, PointF midPoint, PointF center)
        {
            ApiCircularArc cArc = (ApiCircularArc)GetObject(typeof(ApiCircularArc));
            cArc.Coords = new PointF[] { coord1, coord2 };
            // The four points are stored in this order: start, end, mid, center.
            cArc.CircArcPoints = new PointF[] { lineStart, lineEnd, midPoint, center };
            return cArc;
        }

        /// <summary>
        /// Creates a new ApiRectangle object.
        /// </summary>
        /// <param name="coord1">Opposing corner 1.</param>
        /// <param name="coord2">Opposing corner 2.</param>
        /// <returns>A new Rectangle object.</returns>
        public ApiRectangle CreateNewRectangle(PointF coord1, PointF coord2)
        {
            ApiRectangle r = (ApiRectangle)GetObject(typeof(ApiRectangle));
            // The corners can be given in any order; the point array holds only the two corners.
            r.Coords = new PointF[] { coord1, coord2 };
            return r;
        }

        /// <summary>
        /// Creates a new ApiRoundedRectangle object.
        /// </summary>
        /// <param name="coord1">Opposing corner 1.</param>
        /// <param name="coord2">Opposing corner 2.</param>
        /// <param name="roundness">The point at which the arc of the rounded corners
        /// intersects the side lines.</param>
        /// <returns>A new Rectangle object.</returns>
        public ApiRoundedRectangle CreateNewRoundedRectangle(PointF coord1, PointF coord2, PointF roundness)
        {
            ApiRoundedRectangle rr = (ApiRoundedRectangle)GetObject(typeof(ApiRoundedRectangle));
            rr.Coords = new PointF[] { coord1, coord2 };
            // The box is set before the rounding point.
            rr.RoundedRectCoords = roundness;
            return rr;
        }

        /// <summary>
        /// Creates a new DOM polygon.
        /// </summary>
        /// <param name="points">An array of points that represents the polygon's path.</param>
        /// <returns>A new Polygon object.</returns>
        public ApiPolygon CreateNewPolygon(params PointF[] points)
        {
            ApiPolygon pg = (ApiPolygon)GetObject(typeof(ApiPolygon));
            pg.Polypoints = points;
            return pg;
        }

        /// <summary>
        /// Creates a new ApiEllipse object.
        /// </summary>
        /// <param name="coord1">Opposing corner 1.</param>
        /// <param name="coord2">Opposing corner 2.</param>
        /// <returns>A new Ellipse object.</returns>
        public ApiEllipse CreateNewEllipse(PointF coord1, PointF coord2)
        {
            ApiEllipse ell = (ApiEllipse)GetObject(typeof(ApiEllipse));
            ell.Coords = new PointF[] { coord1, coord2 };
            return ell;
        }

        /// <summary>
        /// Creates a new ApiText object
        /// </summary>
        /// <param name="coord">Coordinate of where the text will be displayed.</param>
        /// <param name="text">The textual string for the object; the string is what gets displayed
        /// when the DOM object is displayed.</param>
        /// <returns>A new Text object.</returns>
        public ApiText CreateNewText(PointF coord, string text)
        {
            ApiText newtext = (ApiText)GetObject(typeof(ApiText));
            // The single position is repeated so the text gets the two-point box that Coords
            // expects.
            newtext.Coords = new PointF[] { coord, coord };
            newtext.Text = text;
            return newtext;
        }

        /// <summary>
        /// Creates a new ApiFragment.
        /// </summary>
        /// <returns>A new Fragment object.</returns>
        public ApiFragment CreateNewFragment()
        {
            return GetObject(typeof(ApiFragment)) as ApiFragment;
        }

        /// <summary>
        /// Creates a new ApiStructure.
        /// </summary>
        /// <returns>A new Structure object.</returns>
        public ApiStructure CreateNewStructure()
        {
            return GetObject(typeof(ApiStructure)) as ApiStructure;
        }

        /// <summary>
        /// Interprets the Molfile string and inserts the StdGeom chemical description
        /// to the equivalent graphical representation.
        /// </summary>
        /// <param name="molfilestring">The to be appended molfile string.</param>
        /// <param name="x">The x offset of the molfile in the editor findow.</param>
        /// <param name="y">The y offset of the molfile in the editor window.</param>
        public void InsertMolfile(String molfilestring, double x, double y)
        {
            CALSARIX.Draw.Chemistry.IO.MoleculeIO mI = new CALSARIX.Draw.Chemistry.IO.MoleculeIO();
            // The parse result is used without a null check, so a string that fails to parse
            // throws on the next line.
            CALSARIX.Draw.Chemistry.Molecule m = mI.ReadMoleculeFromString(molfilestring);
            // Perceive the fragments if any.
            CALSARIX.Draw.Chemistry.Fragment.PerceiveFragments(m);
            // Bond lengths are scaled to the editor's standard length so inserted structures match
            // what is drawn by hand.
            m.ScaleModeBondLengthTo(_editor.Renderer.prefs.StandardBondLength);
            // Translate.
            CALSARIX.Draw.Utils.Point3d c = m.Center;
            // The shift is taken after scaling, because scaling moves the center; this puts the
            // center at (x, y). For example, a center at (3, 4) with x=10 and y=10 is shifted by
            // (7, 6).
            m.Translate(x - c.x, y - c.y);
            ArrayList al = new ArrayList();
            CALSARIX.Draw.Utils.Point3d moleculeCenter = new CALSARIX.Draw.Utils.Point3d();
            // Both out values are thrown away; this method returns nothing to its caller.
            CALSARIX.Draw.Modules.Editor.Tools.StructureHoverTool.AppendStructureToEditor(m, _editor, out al,
                out moleculeCenter);
        }

        /// <summary>
        /// Interprets the Molfile string and inserts the StdGeom chemical description
        /// to the equivalent graphical representation.
        /// </summary>
        /// <param name="molfilestring">The to be appended molfile string.</param>
        public void InsertMolfile(String molfilestring)
        {
            CALSARIX.Draw.Chemistry.IO.MoleculeIO mI = new CALSARIX.Draw.Chemistry.IO.MoleculeIO();
            CALSARIX.Draw.Chemistry.Molecule m = mI.ReadMoleculeFromString(molfilestring);
            // Perceive the fragments if any.
            CALSARIX.Draw.Chemistry.Fragment.PerceiveFragments(m);
            // Without a translation, the structure keeps its molfile coordinates after scaling.
            m.ScaleModeBondLengthTo(_editor.Renderer.prefs.StandardBondLength);
            ArrayList al = new ArrayList();
            CALSARIX.Draw.Utils.Point3d moleculeCenter = new CALSARIX.Draw.Utils.Point3d();
            CALSARIX.Draw.Modules.Editor.Tools.StructureHoverTool.AppendStructureToEditor(m, _editor, out al,
                out moleculeCenter);
        }

        /// <summary>
        /// Every factory method passes through here, so a new wrapper type must be added here and
        /// also to GetAPIObject, or creation returns null and the caller's cast fails.
        /// </summary>
        private ApiObject GetObject(Type t)
        {
            CALSARIX.Draw.ChemGraphicsObject newChemGraphicsObject = null;

            if (t == typeof(ApiAtom))
            {
                // Only atoms and molecules take the editor in their constructor.
                newChemGraphicsObject = new CALSARIX.Draw.Chemistry.Atom(_editor);
            }
            else if (t == typeof(ApiBond))
            {
                newChemGraphicsObject = new CALSARIX.Draw.Chemistry.Bond();
            }
            else if (t == typeof(ApiFragment))
            {
                newChemGraphicsObject = new CALSARIX.Draw.Chemistry.Fragment();
            }
            else if (t == typeof(ApiStructure))
            {
                newChemGraphicsObject = new CALSARIX.Draw.Chemistry.Molecule(_editor);
            }
            else if (t == typeof(ApiLine))
            {
                newChemGraphicsObject = new CALSARIX.Draw.Chemistry.GraphicsLine();
            }
            else if (t == typeof(ApiSpline))
            {
                newChemGraphicsObject = new CALSARIX.Draw.Chemistry.GraphicsSpline();
            }
            else if (t == typeof(ApiArc))
            {
                newChemGraphicsObject = new CALSARIX.Draw.Chemistry.GraphicsArc();
            }
            else if (t == typeof(ApiCircularArc))
            {
                newChemGraphicsObject = new CALSARIX.Draw.Chemistry.GraphicsCircularArc();
            }
            else if (t == typeof(ApiRectangle))
            {
                newChemGraphicsObject = new CALSARIX.Draw.Chemistry.GraphicsRectangle();
            }
            else if (t == typeof(ApiRoundedRectangle))
            {
                newChemGraphicsObject = new CALSARIX.Draw.Chemistry.GraphicsRoundedRectangle();
            }
            else if (t == typeof(ApiPolygon))
            {
                newChemGraphicsObject = new CALSARIX.Draw.Chemistry.GraphicsPolygon();
            }
            else if (t == typeof(ApiEllipse))
            {
                newChemGraphicsObject = new CALSARIX.Draw.Chemistry.GraphicsEllipse();
            }
            else if (t == typeof(ApiText))
            {
                newChemGraphicsObject = new CALSARIX.Draw.Chemistry.GraphicsSkText();
            }

            if (newChemGraphicsObject != null)
            {
                // Only GraphicsObject instances get the editor's pen and fill defaults; atoms,
                // bonds, fragments and molecules do not.
                if (newChemGraphicsObject is CALSARIX.Draw.Chemistry.GraphicsObject)
                {
                    _editor.SetGraphicObjectDefaults(
                        (CALSARIX.Draw.Chemistry.GraphicsObject)newChemGraphicsObject);
                }

                // The object is wrapped but not added to the editor or to any parent; that is up
                // to the caller.
                return GetAPIObject(newChemGraphicsObject);
            }
            else
            {
                return null;
            }
        }

        /// <summary>
        /// Destroys the specified atom from the editor window.
        /// Both the underlying Modules.Draw object and all the bonds connected
        /// to this atom are also deleted.
        /// </summary>
        public void DestroyAtom(ApiAtom a)
        {
            // A wrapper that holds no Atom passes null through to DeleteSupport.
            CALSARIX.Draw.Modules.Editor.DeleteSupport.destroyAtom(a._chemgraphicobject as CALSARIX.Draw.Chemistry.Atom, _editor);
        }

        /// <summary>
        /// Destroys the specified bond object.
        /// </summary>
        public void DestroyBond(ApiBond b)
        {
            // A wrapper that holds no Bond passes null through to DeleteSupport in the same way.
            CALSARIX.Draw.Modules.Editor.DeleteSupport.destroyBond(
                b._chemgraphicobject as CALSARIX.Draw.Chemistry.Bond, _editor);
        }

        /// <summary>
        /// Creates a new ObjectFactory instance.
        /// </summary>
        /// <param name="editor">The specified EditorModule the new instance belongs to.</param>
        public ApiObjectFactory(CALSARIX.Draw.Modules.Editor.EditorModule editor)
        {
            _editor = editor;
        }
    }
}
