using System;
using System.Collections;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Text;
using System.Text.RegularExpressions;
using System.Windows.Forms;
using System.Xml;
using CALSARIX.Draw.Chemistry;
using CALSARIX.Draw.Chemistry.IO;
using CALSARIX.Draw.Nodes;
using CALSARIX.Draw.Renderer;
using CALSARIX.Draw.Renderer.Preferences;
using CALSARIX.Draw.Rendering.Chemistry;
using CALSARIX.Draw.Rendering.GraphicsRendering;
using CALSARIX.Draw.Rendering.WindowLessRichEdit;
using CALSARIX.Draw.Utils;

namespace CALSARIX.Draw.Rendering
{
    /// <summary>
    /// The canvas of a molecule: owns one ObjectRenderer per kind of node, lets them build the
    /// CanvasObjects of each node of the molecule (ValidateFoundationObject), keeps which objects
    /// belong to which node, scales the drawing and paints it.
    /// </summary>
    public class MoleculeRenderer : Canvas
    {
        // label justifications, passed on as CanvasText justifications: each centres the atom symbol
        // (the atom renderer places hydrogens and charges on the side the justification names)
        public const int LEFT_JUSTIFY_LABEL = 0, RIGHT_JUSTIFY_LABEL = CanvasText.VerticalCentre | CanvasText.HorizontalCentre,
            CENTER_JUSTIFY_LABEL = CanvasText.VerticalCentre;
        public const int LeftCenter = CanvasText.Left | CanvasText.VerticalCentre;
        // layers: lower ones are painted first
        public const int OBJECTS3D_LAYER = 5, SGROUP_LAYER = 10, BOND_LAYER = 20, CHIRAL_LAYER = 30, ATOM_LAYER = 40,
            ATTACHMENT_LAYER = 45, RGROUPNUMBER_LAYER = 50, REACTION_LAYER = 55, CHEMTEXT_LAYER = 60, NOSTRUCT_LAYER = 65;

        /// <summary>A pattern of reagent/abbreviation text that is shown between two annotation marks.</summary>
        public class AnnotationPattern
        {
            public const string LOCATE_PATTERN = "LocatePattern";
            public string LocatePattern, BeginAnnotation, EndAnnotation;

            public AnnotationPattern(XmlTextReader reader)
            {
                LocatePattern = reader.GetAttribute(LOCATE_PATTERN);
                BeginAnnotation = reader.GetAttribute("BeginAnnotation");
                EndAnnotation = reader.GetAttribute("EndAnnotation");
            }
        }

        DisplayPreferences _prefs;
        Molecule _molecule;
        readonly IPTableHolder _ptableHolder;
        readonly List<ObjectRenderer> _renderers = new List<ObjectRenderer>();
        readonly HashSet<long> _validating = new HashSet<long>();
        readonly Dictionary<Node, int> _ids = new Dictionary<Node, int>();
        public ArrayList _annotationPatterns;
        public byte[] skcomment;
        public bool PaintingToBitmap, IsGeneratingTiffFile, ScalingEnabled = true, isDragging;
        public Color OutlineColor = Color.Empty;
        public ButtonBorderStyle RendererBorderStyle = ButtonBorderStyle.None;
        public ApplicationMode Mode = ApplicationMode.Ixlarix;
        public object Owner;
        public enum GridType { Square, Hexagonal }
        GridType _gridType;
        CanvasGridBase _grid;
        /// <summary>The grid of the editor canvas, painted under the structure while GridVisible.</summary>
        public CanvasGridBase GridRenderer => _grid ?? (_grid = new CanvasSquareGrid(this));
        public GridType Grid_type
        {
            get { return _gridType; }
            set { if (_grid == null || _gridType != value) { _gridType = value; _grid = value == GridType.Hexagonal ? (CanvasGridBase)new CanvasHexGrid(this) : new CanvasSquareGrid(this); } }
        }
        public bool GridVisible;
        public event EventHandler AfterContentsUpdate;

        public MoleculeRenderer() : this(PTable.DefaultPTableHolder) { }
        public MoleculeRenderer(IPTableHolder holder) : this(new DisplayPreferences(), null) { _ptableHolder = holder; }
        public MoleculeRenderer(DisplayPreferences prefs, object owner)
        {
            _ptableHolder = PTable.DefaultPTableHolder;
            _prefs = prefs ?? new DisplayPreferences();
            Owner = owner;
            Background = _prefs.BackColor;
            Foreground = _prefs.ForeColor;
            HighlightColor = _prefs.HighlightColor;
            InitializeRenderers();
        }

        public DisplayPreferences prefs { get { return _prefs; } set { _prefs = value; } }
        public DisplayPreferences Preferences
        {
            get { return _prefs; }
            set { if (value != null) { _prefs = value; Reset(); } }
        }
        public Molecule Molecule
        {
            get { return _molecule; }
            set { AddMolecule(value); }
        }
        public MoleculeRenderer TheCanvas => this;

        /// <summary>The bond length new bonds are drawn with, in object units (callers use it as prefs.StandardBondLength).</summary>
        public double ObjectLength => _prefs != null ? _prefs.StandardBondLength : objectdistance(width > 0 ? width : 400);

        /// <summary>Creates the renderers, one per kind of node, in the order they draw.</summary>
        public void InitializeRenderers()
        {
            foreach (ObjectRenderer r in _renderers) r.molRenderer = null;
            _renderers.Clear();
            ObjectRenderer[] all = {
                new FragmentGroupRenderer(), new FragmentRenderer(), new AtomRenderer(), new OneToManyAtomRenderer(), new BondRenderer(),
                new AtomNumberRenderer(), new AAMRenderer(), new ConfigLabelRenderer(), new AttachmentRenderer(), new DisulfideRenderer(),
                new SgroupRenderer(), new STextRenderer(), new SequenceRenderer(), new SequenceUnitRenderer(), new SequenceBoxRenderer(),
                new TagDataRenderer(), new Feature3DRenderer(), new ChiralRenderer(), new MolStereoFlagRenderer(), new FragStereoFlagRenderer(),
                new RgroupNumberRenderer(), new RgroupLayoutRenderer(), new RLogicRenderer(), new ReactionLayoutRenderer(), new ReactionArrowRenderer(), // the layout places the arrow before it is drawn
                new ReactionPlusRenderer(), new ReagentTextRenderer(), new ChemTextRenderer(), new NostructRenderer(),
                new GraphicsLineRenderer(), new GraphicsArcRenderer(), new GraphicsCircularArcRenderer(), new GraphicsSplineRenderer(),
                new GraphicsSmoothSplineRenderer(), new GraphicsRectangleRenderer(), new GraphicsRectanglePictureBoxRenderer(),
                new GraphicsEllipseRenderer(), new GraphicsRoundedRectangleRenderer(), new GraphicsPolygonRenderer(),
                new GraphicsBracketRectRenderer(), new GraphicsSkTextRenderer(), new GraphicsMetafileRenderer(), new GraphicsOleObjRenderer(),
            };
            foreach (ObjectRenderer r in all) { r.molRenderer = this; _renderers.Add(r); }
        }

        #region molecule and contents
        public void AddMolecule(Molecule m) { AddMolecule(m, true); }
        public void AddMolecule(Molecule m, bool update)
        {
            // a new molecule brings the view back to the page start unless the caller keeps it
            if (!NeverResetOnAddMolecule && m != _molecule && MatrixHelper != null) MatrixHelper.ControlOrigin = PointF.Empty;
            Clear();
            _molecule = m;
            if (update) UpdateContents();
        }

        /// <summary>Removes every canvas object and forgets the molecule's objects.</summary>
        public void Clear()
        {
            UnselectAll();
            CanvasObjects.Clear();
            _nodeObjects.Clear();
            _ids.Clear();
        }

        public void Reset()
        {
            Clear();
            Background = _prefs.BackColor;
            Foreground = _prefs.ForeColor;
            HighlightColor = _prefs.HighlightColor;
            if (_molecule != null) UpdateContents();
        }

        /// <summary>Builds or rebuilds the canvas objects of every node that is out of date.</summary>
        public override void UpdateContents()
        {
            if (_molecule == null) return;
            foreach (ObjectRenderer r in _renderers) r.PreRenderHook();
            List<Node> nodes = CollectNodes(_molecule);
            // nodes no longer in the molecule (taken out by an undo, which destroys nothing) lose their canvas objects
            HashSet<Node> live = new HashSet<Node>(nodes) { _molecule };
            foreach (Node gone in new List<Node>(_nodeObjects.Keys)) if (!live.Contains(gone)) { foreach (CanvasObject co in _nodeObjects[gone].ToArray()) { co.Unselect(); Remove(co); } _nodeObjects.Remove(gone); }
            // nodes a renderer no longer draws (atoms and bonds taken into a contracted abbreviation) lose that renderer's objects
            foreach (Node n in nodes) if (_nodeObjects.TryGetValue(n, out List<CanvasObject> l)) foreach (CanvasObject co in l.ToArray()) if (co.renderer != null && !co.renderer.ShouldRender(n)) { co.Unselect(); Remove(co); }
            // a layout renderer (reaction, R-group) moves fragments drawn earlier in the pass: a second pass redraws them
            bool layout = nodes.Exists(n => (n as ReactionArrow)?.Layout == true || (n as RgroupFragmentInfo)?.Layout == true);
            for (int pass = layout ? 0 : 1; pass < 2; pass++)
                foreach (ObjectRenderer r in _renderers)
                    foreach (Node n in nodes)
                        if (r.ShouldRender(n)) Validate(n, r);
            AfterContentsUpdate?.Invoke(this, EventArgs.Empty);
        }


        static List<Node> CollectNodes(Node root)
        {
            List<Node> result = new List<Node>();
            HashSet<Node> seen = new HashSet<Node>();
            Stack<Node> todo = new Stack<Node>();
            todo.Push(root);
            while (todo.Count > 0)
            {
                Node n = todo.Pop();
                if (n == null || n is CanvasObject || !seen.Add(n)) continue;
                if (n != root) result.Add(n);
                ArrayList types = n.ChildrenTypes;
                if (types == null) continue;
                for (int i = types.Count - 1; i >= 0; i--)
                {
                    ArrayList children = n.GetChildrenOfType(types[i] as NodeProperty);
                    if (children == null) continue;
                    for (int j = children.Count - 1; j >= 0; j--) todo.Push(children[j] as Node);
                }
            }
            return result;
        }

        int IdOf(Node n)
        {
            if (!_ids.TryGetValue(n, out int id)) { id = _ids.Count + 1; _ids[n] = id; }
            return id;
        }

        void Validate(Node n, ObjectRenderer r)
        {
            long key = ((long)IdOf(n) << 8) | (uint)_renderers.IndexOf(r);
            if (!_validating.Add(key)) return;   // already being built further up the stack
            try
            {
                bool[] valid = new bool[2];
                if (!r.IsFoundationObjectValid(n, valid))
                {
                    r.ForceValidateFoundationObject(n, valid);
                    r.MakeFoundationObjectValid(n);
                    RegisterFoundationObject(n);
                }
            }
            finally { _validating.Remove(key); }
        }

        /// <summary>Makes sure the canvas objects of a node are up to date for every renderer that draws it.</summary>
        public void ValidateFoundationObject(Node n)
        {
            if (n == null) return;
            foreach (ObjectRenderer r in _renderers)
                if (r.ShouldRender(n)) Validate(n, r);
        }

        public void ValidateFoundationObjectByRendererClass(Node n, Type rendererClass)
        {
            if (n == null) return;
            foreach (ObjectRenderer r in _renderers)
                if (r.GetType() == rendererClass && r.ShouldRender(n)) Validate(n, r);
        }

        public void RegisterFoundationObject(Node n)
        {
            if (n != null && !_nodeObjects.ContainsKey(n)) _nodeObjects[n] = new List<CanvasObject>();
        }

        public void AddToCanvasObjects(Node n, List<CanvasObject> objects, ObjectRenderer r)
        {
            RegisterFoundationObject(n);
            List<CanvasObject> nodeObjects = _nodeObjects[n];
            foreach (CanvasObject co in objects)
            {
                if (co == null) continue;
                co.renderer = r;
                if (co.RenderedObject == null) co.RenderedObject = n;
                co.child_ages[0] = n.GetAge(0);
                co.child_ages[1] = n.GetAge(1);
                if (!nodeObjects.Contains(co)) nodeObjects.Add(co);
                Add(co, r);
                if ((n as ChemGraphicsObject)?.Selected == true) co.Select();   // a rebuilt object of a selected node stays selected
            }
        }

        public override void Remove(CanvasObject o)
        {
            base.Remove(o);
            if (o?.RenderedObject != null && _nodeObjects.TryGetValue(o.RenderedObject, out List<CanvasObject> l)) l.Remove(o);
            else if (o != null) foreach (List<CanvasObject> v in _nodeObjects.Values) if (v.Remove(o)) break;
        }


        public CanvasGraphicsSkText GetCanvasGraphicsSkTextOf(GraphicsSkText t)
            => GetFirstCanvasObjectOfTypeForNode(t, typeof(CanvasGraphicsSkText)) as CanvasGraphicsSkText;

        /// <summary>Forgets the canvas objects of a property's node so that they are rebuilt.</summary>
        public void RemoveKnownProperties(Node n, object propInfo, object oldValue, bool update)
        {
            if (n == null) return;
            foreach (Node c in CollectNodes(n))
            {
                List<CanvasObject> l = GetCanvasObjectsForNode(c);
                if (l != null) foreach (CanvasObject o in new List<CanvasObject>(l)) o.Destroy();
            }
            if (update) UpdateContents();
        }

        public bool HasVisibleObjects(List<CanvasObject> objects)
        {
            if (objects != null) foreach (CanvasObject o in objects) if (o != null && o.Visible && o is CanvasText) return true;
            return false;
        }

        public bool HasVisibleObjects(Node n) => HasVisibleObjects(GetCanvasObjectsForNode(n));

        public bool HasVisibleObjectsNoAttachment(List<CanvasObject> objects)
        {
            if (objects != null)
                foreach (CanvasObject o in objects)
                    if (o != null && o.Visible && o is CanvasText && !o.HasTagLike("attachment")) return true;
            return false;
        }

        public bool HaveVisibleCanvasText(Node n) => HasVisibleObjects(GetCanvasObjectsForNode(n));
        public bool HaveVisibleCanvasText(Node n, string tag)
        {
            List<CanvasObject> l = GetCanvasObjectsForNode(n);
            if (l != null) foreach (CanvasObject o in l) if (o.Visible && o is CanvasText && o.hasTag(tag)) return true;
            return false;
        }

        /// <summary>The visible objects whose box meets the given object's box, or null.</summary>
        public ArrayList FindVisibleObjectsIntersecting(CanvasObject x)
        {
            BoundingBox b = x?.BBox;
            if (b == null) return null;
            ArrayList r = new ArrayList();
            foreach (CanvasObject o in CanvasObjects)
            {
                if (o == x || !o.Visible) continue;
                BoundingBox ob = o.BBox;
                if (ob != null && ob.Intersects(b)) r.Add(o);
            }
            return r.Count > 0 ? r : null;
        }
        #endregion

        #region editor services
        /// <summary>AddMolecule keeps the view (scroll position) when set.</summary>
        public bool NeverResetOnAddMolecule;
        public bool beta;
        public CheshireAccess RendererCheshireAccess;
        public event EventHandler OnAfterPaint;

        /// <summary>Rebuilds the canvas objects of every node that changed since it was drawn.</summary>
        public void ValidateAllObjects() { UpdateContents(); }

        /// <summary>Builds the canvas objects of every node under root (a molecule, maybe not yet the shown one).</summary>
        public void PutChildrenOnCanvas(Node root)
        {
            if (root == null) return;
            foreach (Node n in CollectNodes(root)) ValidateFoundationObject(n);
        }

        public static Point3d GetAtomCoordinateCenter(ChemObject o) => Fragment.GetAtomCoordinateCenter(o);

        /// <summary>The text-box host of a rich text object, once its canvas object is built.</summary>
        public CTxtWinHostF GetRichEditForText(GraphicsSkText t) => t == null ? null : GetCanvasGraphicsSkTextOf(t)?.rich_edit;

        /// <summary>Each element's symbol colour is the preferences' atom colour for its symbol (none when not listed).</summary>
        public void InitAtomColors(PTable table)
        {
            if (table == null) return;
            for (int i = 0; i < table.InstanceSize(); i++)
            {
                AtomicElement e = table.InstanceElementAt(i);
                if (e != null) e.SymbolColor = Color.Empty;
            }
            if (_prefs.AtomColors == null) return;
            foreach (DisplayPreferences.AtomColor c in _prefs.AtomColors)
            {
                AtomicElement e = table.InstanceElementAt(table.InstanceGetAtomTypeFromSymbol(c.Symbol));
                if (e != null) e.SymbolColor = c.Color;
            }
        }

        /// <summary>The box of the shown molecule's coordinates.</summary>
        public BoundingBox MainMoleculeBoundingBox => GetStructureBoundingBoxWithoutRendering(_molecule);

        /// <summary>The box of a molecule's atom and object coordinates, without building canvas objects.</summary>
        public BoundingBox GetStructureBoundingBoxWithoutRendering(Molecule m)
        {
            if (m == null || m.IsEmpty()) return new BoundingBox();
            RectangleF r = m.BBox;
            return new BoundingBox(r.Left, r.Right, r.Bottom, r.Top);
        }

        /// <summary>Scales the shown molecule to the standard bond length of the preferences.</summary>
        public void PrescaleToStandardBondLength()
        {
            if (_molecule == null || _prefs.StandardBondLength <= 0) return;
            _molecule.ScaleModeBondLengthTo(_prefs.StandardBondLength);
            Clear();
            UpdateContents();
        }

        /// <summary>
        /// Zooms so that the structure fits the visible area (never above 100% unless zoomIn);
        /// returns the structure's box, or null when there is nothing to show.
        /// </summary>
        public BoundingBox FitCanvasToScreen(bool zoomIn)
        {
            UpdateContents();
            BoundingBox b = GetStructureBoundingBox();
            if (b.HasInfiniteBound) return null;
            if (MatrixHelper == null || width <= 0 || height <= 0) return b;
            double ppu = Math.Min(width * 0.9 / Math.Max(b.Width, 1), height * 0.9 / Math.Max(b.Height, 1));
            float zoom = (float)(ppu * MatrixHelper.ControlScale);
            MatrixHelper.ControlZoom = zoomIn ? zoom : Math.Min(zoom, 1f);
            return b;
        }

        public void CenterMoleculeToScreen(BoundingBox b)
        {
            if (b != null && !b.HasInfiniteBound) CenterOfDisplay = b.Center;
        }

        static readonly NodeProperty[] ArrowDimensions = { ChemGraphicsObject.ARROW_SZ_WIDTH, ChemGraphicsObject.ARROW_SZ_LENGTH, ChemGraphicsObject.ARROW_SHAFT_SPACE };
        static readonly NodeProperty[] ArrowDimensionUnits = { ChemGraphicsObject.ARROW_SZ_WU, ChemGraphicsObject.ARROW_SZ_LU, ChemGraphicsObject.ARROW_SHAFT_SPACE_U };

        static bool AnyNode(Node root, Predicate<Node> test)
        {
            if (root != null) foreach (Node n in CollectNodes(root)) if (test(n)) return true;
            return false;
        }
        static bool HasArrowDimensions(Node n) => Array.Exists(ArrowDimensions, n.HasProperty);

        // the objects whose own colour, label font, arrow size or text font overrides the preferences
        public bool HasChildrenWithColorSet(Molecule m) => AnyNode(m, n => n is ChemGraphicsObject && n.HasProperty(ChemGraphicsObject.PEN_COLOR));
        public bool HasChildrenWithChemLabelFontSet(Molecule m) => AnyNode(m, n => n is ChemObject c && !(c is ChemText) && c.HaveAnyFontProperty());
        public bool HasChildrenWithTextControlFontSet(Molecule m) => AnyNode(m, n => n is ChemText c && c.HaveAnyFontProperty());
        public bool HasChildrenWithArrowDimensionsSet(Molecule m) => AnyNode(m, HasArrowDimensions);

        /// <summary>Removes those own colours, fonts and arrow sizes, so that the preferences apply, and redraws.</summary>
        public void RemoveAllKnownProperties()
        {
            if (_molecule == null) return;
            foreach (Node n in CollectNodes(_molecule))
            {
                if (n is ChemGraphicsObject && n.HasProperty(ChemGraphicsObject.PEN_COLOR)) n.RemoveProperty(ChemGraphicsObject.PEN_COLOR);
                if (n is ChemObject c && c.HaveAnyFontProperty()) c.RemoveFont();
                foreach (NodeProperty p in ArrowDimensions) if (n.HasProperty(p)) n.RemoveProperty(p);
                foreach (NodeProperty p in ArrowDimensionUnits) if (n.HasProperty(p)) n.RemoveProperty(p);
            }
            Clear();
            UpdateContents();
        }
        #endregion

        #region factory of canvas objects
        void Own(CanvasObject o, Node n, ObjectRenderer r, BoundingBox bbox)
        {
            o.RenderedObject = n;
            o.renderer = r;
            o.TheCanvas = this;
            if (bbox != null && o.BBox != null) bbox.IncorporateBoundingBox(o.BBox);
        }

        public CanvasText GetText(Node n, ObjectRenderer r, double x, double y, float size, string text, int justify, Color c)
            => GetText(n, r, x, y, size, text, justify, c, null);
        public CanvasText GetText(Node n, ObjectRenderer r, double x, double y, float size, string text, int justify, Color c, BoundingBox bbox)
            => GetTextwithStyleAndFamily(n, r, x, y, size, text, justify, c, bbox, FontStyle.Regular, _prefs.ChemLabelFont.FontFamily);

        public CanvasText GetTextwithStyleAndFamily(Node n, ObjectRenderer r, double x, double y, float size, string text, int justify, Color c,
            BoundingBox bbox, FontStyle style, FontFamily family)
        {
            CanvasText t = new CanvasText(x, y, size, this, text, justify, family ?? FontFamily.GenericSansSerif, style, c);
            t.CanvasLayer = ATOM_LAYER;
            Own(t, n, r, bbox);
            return t;
        }

        /// <summary>The same with a tool tip text, which the canvas does not show.</summary>
        public CanvasText GetTextwithStyleAndFamily(Node n, ObjectRenderer r, double x, double y, float size, string text, int justify, Color c,
            object toolTip, FontStyle style, FontFamily family)
            => GetTextwithStyleAndFamily(n, r, x, y, size, text, justify, c, null, style, family);

        public CanvasText GetCenteredText(Node n, ObjectRenderer r, double x, double y, float size, string text, Color c)
            => GetText(n, r, x, y, size, text, CanvasText.Centre, c, null);

        public CanvasText GetCenteredOpaqueText(Node n, ObjectRenderer r, double x, double y, float size, string text, Color c)
        {
            CanvasText t = GetCenteredText(n, r, x, y, size, text, c);
            t.OpaqueBackground = true;
            return t;
        }

        public CanvasComplexText GetComplexText(Node n, ObjectRenderer r, double x, double y, float size, string text, int justify, Color c,
            BoundingBox bbox, FontStyle style, FontFamily family)
        {
            CanvasComplexText t = new CanvasComplexText(x, y, size, this, text, justify, family ?? FontFamily.GenericSansSerif, style, c);
            t.CanvasLayer = ATOM_LAYER;
            Own(t, n, r, bbox);
            return t;
        }

        public CanvasComplexText GetComplexText(Node n, ObjectRenderer r, double x, double y, float size, string text, int justify, Color c,
            object toolTip, FontStyle style, FontFamily family)
            => GetComplexText(n, r, x, y, size, text, justify, c, null, style, family);

        public CanvasLine GetLineObject(Node n, Color c)
        {
            CanvasLine l = new CanvasLine(c);
            l.RenderedObject = n;
            l.TheCanvas = this;
            l.LineWidthInPoints = (float)_prefs.BondLineThickness;
            l.CanvasLayer = BOND_LAYER;
            return l;
        }

        public CanvasLine GetStyledLine(Node n, ObjectRenderer r, Color c, double x1, double y1, double x2, double y2)
            => GetStyledLine(n, r, c, x1, y1, x2, y2, null, null);
        public CanvasLine GetStyledLine(Node n, ObjectRenderer r, Color c, double x1, double y1, double x2, double y2, double[] dash)
            => GetStyledLine(n, r, c, x1, y1, x2, y2, dash, null);

        /// <summary>A bond-style line; crossings are the visible (start, end) pieces when other bonds cross it.</summary>
        public CanvasLine GetStyledLine(Node n, ObjectRenderer r, Color c, double x1, double y1, double x2, double y2, double[] dash, ArrayList crossings)
        {
            CanvasLine l = new CanvasLine(x1, y1, x2, y2, c);
            l.LineWidthInPoints = (float)_prefs.BondLineThickness;
            l.CanvasLayer = BOND_LAYER;
            if (dash != null) { l.DashPattern = dash; l.LineStyle = DashStyle.Custom; }
            if (crossings != null && crossings.Count >= 2)
            {
                l.CrossedSectionPoints = new Point3d[crossings.Count / 2, 2];
                for (int i = 0; i + 1 < crossings.Count; i += 2)
                {
                    l.CrossedSectionPoints[i / 2, 0] = (Point3d)crossings[i];
                    l.CrossedSectionPoints[i / 2, 1] = (Point3d)crossings[i + 1];
                }
            }
            Own(l, n, r, null);
            return l;
        }

        public void DrawLine(Graphics g, double x1, double y1, double x2, double y2, Color c, float widthPoints)
        {
            using (Pen p = getPen(c, widthPoints)) g.DrawLine(p, (float)x1, (float)y1, (float)x2, (float)y2);
        }

        public void DrawString(Graphics g, string s, double x, double y, Color c, Font f)
        {
            using (Brush b = new SolidBrush(c)) g.DrawString(s, f, b, (float)x, (float)y);
        }

        /// <summary>
        /// Shortens the segment from start towards end so that it begins at the edge of the text
        /// objects (grown by margin) it starts in.
        /// </summary>
        public void ClipLineToCanvasText(List<CanvasObject> obstacles, Point3d start, Point3d end, double margin)
        {
            if (obstacles == null) return;
            foreach (CanvasObject o in obstacles)
            {
                if (!(o is CanvasText) || !o.Visible || o.Points == null || o.Points.Length < 4) continue;
                BoundingBox b = new BoundingBox();
                foreach (Point3d p in o.Points) b.IncorporatePoint(p);
                b.Grow(margin * 0.1);
                if (!b.Contains(start.x, start.y)) continue;
                double dx = end.x - start.x, dy = end.y - start.y, t = 1;
                if (Math.Abs(dx) > 1e-9) t = Math.Min(t, Math.Max((b.Left - start.x) / dx, (b.Right - start.x) / dx));
                if (Math.Abs(dy) > 1e-9) t = Math.Min(t, Math.Max((b.Bottom - start.y) / dy, (b.Top - start.y) / dy));
                if (t > 0 && t < 1) { start.x += t * dx; start.y += t * dy; }
            }
        }

        /// <summary>The free direction around an atom: a point at distance bondLength opposite its bonds.</summary>
        public Point3d FindBestLocationForBoxNearAtom(Atom a, double w, double h, double bondLength)
        {
            double vx = 0, vy = 0;
            for (int i = 0; i < a.BondCount; i++)
            {
                Atom b = a.GetBond(i).GetOtherAtom(a);
                if (b == null) continue;
                double dx = b.Xyz.x - a.Xyz.x, dy = b.Xyz.y - a.Xyz.y, l = Math.Sqrt(dx * dx + dy * dy);
                if (l > 1e-9) { vx -= dx / l; vy -= dy / l; }
            }
            double vl = Math.Sqrt(vx * vx + vy * vy);
            if (vl < 1e-9) { vx = 1; vy = -1; vl = Math.Sqrt(2); }
            double d = bondLength * 0.5 + Math.Max(w, h) / 2;
            return new Point3d(a.Xyz.x + vx / vl * d, a.Xyz.y + vy / vl * d);
        }


        public BoundingBox CalcFragmentCanvasBoundingBox(Node f)
        {
            BoundingBox b = new BoundingBox();
            if (f == null) return b;
            foreach (Node n in CollectNodes(f))
            {
                ValidateFoundationObject(n);
                List<CanvasObject> l = GetCanvasObjectsForNode(n);
                if (l != null) foreach (CanvasObject o in l) if (o.Visible) b.IncorporateBoundingBox(o.BBox);
            }
            return b;
        }

        public BoundingBox CalcStructureCanvasBoundingBox(Molecule m)
        {
            if (m != null && m != _molecule) AddMolecule(m);
            return GetStructureBoundingBox();
        }

        /// <summary>
        /// Moves a fragment so that its drawn box starts at startPt.x with its top (or, with
        /// centerY, its middle) at startPt.y; returns the box width.
        /// </summary>
        public double TranslateFragmentCanvasBoundingBox(Point3d startPt, Fragment f, bool centerY = false)
            => TranslateFragments(startPt, new ArrayList { f }, centerY);

        /// <summary>The same for all fragments of a fragment group, moved as one.</summary>
        public double TranslateFragmenGroupCanvasBoundingBox(Point3d startPt, Node group, bool centerY = false)
            => TranslateFragments(startPt, group.GetChildrenOfType(Fragment.OTYPE) ?? new ArrayList(), centerY);

        double TranslateFragments(Point3d startPt, ArrayList fragments, bool centerY)
        {
            BoundingBox b = new BoundingBox();
            foreach (Fragment f in fragments) b.IncorporateBoundingBox(CalcFragmentCanvasBoundingBox(f));
            if (b.HasInfiniteBound) return 0;
            double dy = startPt.y - (centerY ? b.Center.y : b.Bottom);
            foreach (Fragment f in fragments) f.Translate(startPt.x - b.Left, dy);
            return b.Width;
        }

        public Point3d GetSulfurInCysPos(Sgroup cys, Atom sulfur) => _molecule.GetSulfurInCysPos(cys, sulfur);

        /// <summary>Wraps each match of an annotation pattern in its begin/end annotation marks.</summary>
        public string ChangeAnnotation(string text)
        {
            if (_annotationPatterns == null || string.IsNullOrEmpty(text)) return text;
            foreach (AnnotationPattern ap in _annotationPatterns)
            {
                if (string.IsNullOrEmpty(ap.LocatePattern)) continue;
                try { text = Regex.Replace(text, ap.LocatePattern, m => ap.BeginAnnotation + m.Value + ap.EndAnnotation); }
                catch (ArgumentException) { }
            }
            return text;
        }
        #endregion

        #region sequences
        int WrapSize => Math.Max(1, _prefs.SequenceGroupWrapSize);
        int BlockSize => Math.Max(1, _prefs.SequenceGroupBlockSize);

        /// <summary>Position of a unit in the wrapped, blocked sequence view, from the first unit's position.</summary>
        public Point3d GetSequenceUnitPosition(SequenceUnit unit, Sequence seq, double textWidth, double spacing, double blockSpacing, double lineSpacing)
        {
            int line = seq.GetLineNumber(unit, WrapSize), col = seq.GetColNumber(unit, WrapSize);
            Point3d origin = SequenceOrigin(seq);
            return new Point3d(origin.x + col * (textWidth + spacing) + (col / BlockSize) * blockSpacing,   // columns are 0-based, lines 1-based
                               origin.y + (line - 1) * lineSpacing);
        }

        Point3d SequenceOrigin(Sequence seq)
        {
            if (seq.Xyz != null) return seq.Xyz;   // the sequence's own origin, as the box, hit tests and tools use it
            BoundingBox b = new BoundingBox();
            foreach (SequenceUnit u in seq.SequenceList) if (u.Xyz != null) b.IncorporatePoint(u.Xyz);
            return b.HasInfiniteBound ? new Point3d(0, 0) : new Point3d(b.Left, b.Bottom);
        }

        /// <summary>The same with the metrics the sequence renderer takes from the preferences.</summary>
        public Point3d GetSequenceUnitPosition(SequenceUnit unit, Sequence seq)
            => GetSequenceUnitPosition(unit, seq, _prefs.SequenceLabelFont.Size * 0.02d * SkcWriter.SKETCH_UNITS_PER_ANGSTROM,
                _prefs.SequenceSpacing * SkcWriter.SKETCH_UNITS_PER_ANGSTROM, _prefs.SequenceBlockSpacing * SkcWriter.SKETCH_UNITS_PER_ANGSTROM,
                _prefs.SequenceLineSpacing * SkcWriter.SKETCH_UNITS_PER_ANGSTROM);

        public double GetSequenceWidth(Sequence seq, double textWidth, double spacing, double blockSpacing, double lineSpacing)
        {
            int n = Math.Min(seq.SequenceList.Count, WrapSize);
            return n * (textWidth + spacing) + Math.Max(0, (n - 1) / BlockSize) * blockSpacing;
        }

        public double GetSequenceHeight(Sequence seq, double textWidth, double spacing, double blockSpacing, double lineSpacing)
        {
            int lines = seq.SequenceList.Count == 0 ? 0 : seq.GetLineNumber(seq.SequenceList[seq.SequenceList.Count - 1], WrapSize);
            return Math.Max(1, lines) * lineSpacing;
        }
        #endregion

        #region size, scale and painting
        public void Resize(int w, int h) { width = w; height = h; }

        /// <summary>
        /// Sets the scale and origin of the MatrixHelper for the structure: ScaleToStdBond shows
        /// bonds at the standard bond length and shrinks a structure that does not fit,
        /// ScaleToStdBondAbs never shrinks, ScaleToFitBox fills the area. The structure is centred.
        /// </summary>
        public void ScaleMolecule()
        {
            if (MatrixHelper == null || width <= 0 || height <= 0) return;
            BoundingBox b = GetStructureBoundingBox();
            float actual = activeDPI / OBJECTUNITSPERINCH;
            double ppu = actual;
            double avg = _molecule != null ? _molecule.AverageBondLength : 0;
            if (avg > 0 && _prefs.StandardBondLength > 0) ppu = actual * _prefs.StandardBondLength / avg;
            if (!b.HasInfiniteBound && ScalingEnabled)
            {
                double margin = 0.92;
                double fit = Math.Min(width * margin / Math.Max(b.Width, 1), height * margin / Math.Max(b.Height, 1));
                switch (_prefs.StructureScalingMode)
                {
                    case StructureScalingMode.ScaleToFitBox: ppu = fit; break;
                    case StructureScalingMode.ScaleToStdBondAbs: break;
                    default: ppu = Math.Min(ppu, fit); break;
                }
            }
            MatrixHelper.ControlZoom = (float)(ppu * MatrixHelper.ControlScale);
            Point3d c = b.HasInfiniteBound ? new Point3d(0, 0) : b.Center;
            MatrixHelper.ControlOrigin = new PointF((float)(c.x - width / 2.0 / ppu), (float)(c.y - height / 2.0 / ppu));
        }

        /// <summary>Moves the structure onto the document page (its box inside the page, centred).</summary>
        public void AdjustStructureToDocument()
        {
            BoundingBox b = GetStructureBoundingBox();
            if (b.HasInfiniteBound || _molecule == null) return;
            double pw = DocumentWidth * OBJECTUNITSPERINCH, ph = DocumentHeight * OBJECTUNITSPERINCH;
            _molecule.Translate(pw / 2 - b.Center.x, ph / 2 - b.Center.y);
            Clear();
            UpdateContents();
        }

        public void PaintToImage(Image image) { PaintToImage(image, TextRenderingHint.SystemDefault); }

        /// <summary>Paints the structure on an image with the MatrixHelper's mapping.</summary>
        public void PaintToImage(Image image, TextRenderingHint hint)
        {
            using (Graphics g = Graphics.FromImage(image))
            {
                g.TextRenderingHint = hint == TextRenderingHint.SystemDefault ? TextRenderingHint.AntiAlias : hint;
                PaintToImage(image, g);
            }
        }

        /// <summary>Paints the structure with the MatrixHelper's mapping on g, a Graphics of the image.</summary>
        public void PaintToImage(Image image, Graphics g)
        {
            g.Clear(Background.IsEmpty ? Color.White : Background);
            if (MatrixHelper != null) g.Transform = MatrixHelper.ObjectToControl;
            else g.ScaleTransform(activeDPI / OBJECTUNITSPERINCH, activeDPI / OBJECTUNITSPERINCH);
            Paint(g);
        }

        public override void Paint(Graphics g)
        {
            if (_molecule != null && CanvasObjects.Count == 0) UpdateContents();
            if (GridVisible && !printingcanvas && !PaintingToBitmap) GridRenderer.paint(g);
            base.Paint(g);
            OnAfterPaint?.Invoke(this, EventArgs.Empty);
        }

        /// <summary>Prints a renderer's structure on a page, fitted into its margin bounds.</summary>
        public static void ScaleAndPrint(CALSARIX.Draw.HeadlessRenderer.HeadlessRenderer hlr, System.Drawing.Printing.PrintPageEventArgs e, MoleculeRenderer rend, bool isPreview)
        {
            rend?.ScaleAndPrint(e.Graphics, e.MarginBounds, isPreview);
        }

        /// <summary>Prints the structure fitted into the page's margin bounds.</summary>
        public void ScaleAndPrint(Graphics g, Rectangle bounds, bool isPreview)
        {
            BoundingBox b = GetStructureBoundingBox();
            if (b.HasInfiniteBound) return;
            GraphicsState st = g.Save();
            double s = Math.Min(bounds.Width / Math.Max(b.Width, 1), bounds.Height / Math.Max(b.Height, 1));
            s = Math.Min(s, g.PageUnit == GraphicsUnit.Display ? 100.0 / OBJECTUNITSPERINCH * _prefs.StandardBondLength / Math.Max(_molecule.AverageBondLength, 1) : s);
            // the printed page is drawn in points: Mono's printer graphics place text by a translation taken as points whatever the page unit
            float k = g.PageUnit == GraphicsUnit.Display && !isPreview ? 0.72f : 1f;
            if (k != 1f) g.PageUnit = GraphicsUnit.Point;
            g.TranslateTransform(k * (bounds.Left + bounds.Width / 2f), k * (bounds.Top + bounds.Height / 2f));
            g.ScaleTransform((float)(k * s), (float)(k * s));
            g.TranslateTransform((float)-b.Center.x, (float)-b.Center.y);
            bool p = printingcanvas;
            printingcanvas = true;
            Paint(g);
            printingcanvas = p;
            g.Restore(st);
        }
        #endregion
    }
}
