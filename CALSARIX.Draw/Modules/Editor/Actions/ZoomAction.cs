/*
 * Performs zoom and centring commands on the editor's MoleculeRenderer. Each action instance takes
 * its Mode from the widget's mode attribute, and ActionPerformed passes it to ZoomAndSet, which
 * runs the matching instance method, records the resulting Editor.ZoomMode and refreshes the view
 * and the scroll bars. The instance methods wrap static methods that work on a renderer alone,
 * then call UpdateNeedsSavingState. Zoom steps multiply or divide MatrixHelper.ControlZoom;
 * zooming in is refused above 8.0 and zooming out below 0.1. MenuPopup reads ZoomMode back to
 * check the item for the mode currently in force.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using System.ComponentModel;

using CALSARIX.Draw.Chemistry;
using CALSARIX.Draw.Interfaces;
using CALSARIX.Draw.Editor;
using CALSARIX.Draw.Modules.Editor.Tools;
using CALSARIX.Draw.Rendering;
using CALSARIX.Draw.Utils;

namespace CALSARIX.Draw.Modules.Editor.Actions
{
	#region Zoom Action
	//-----------------
	// Zoom Action
	//-----------------
	[EditorBrowsable(EditorBrowsableState.Never)]
	public class ZoomAction : EditorAction, IMenuPopupListener
	{
		#region Enumerations
		/// <summary>
		/// Only Zoom100percent, ZoomPageWidth and ZoomWholePage remain as Editor.ZoomMode after
		/// ZoomAndSet (ZoomFit is recorded as Zoom100percent), and Empty marks that no lasting mode
		/// is in force.
		/// </summary>
		internal enum Mode{Empty, ZoomIn, ZoomOut, ZoolAll, ZoomActualSize, Zoom100percent, ZoomFit, ZoomPageWidth, ZoomWholePage, CenterOnStructure, DefaultZoom};
		#endregion

		private ZoomAction.Mode mode;
		/// <summary>
		/// Used only by DefaultZoom items: the mode this item stores as the user's default zoom.
		/// </summary>
		private ZoomAction.Mode defaultMode;

		// Constructor
		public ZoomAction(GenericEditorModule editor, Widget w):base(editor, w)
		{
			if (w != null)
			{
				string rawmode = w.GetAttributeValue("mode");
				// Enum.Parse ignores case but throws if the attribute names no Mode member, so
				// every widget must carry a valid mode.
				this.mode = (ZoomAction.Mode)Enum.Parse(typeof(ZoomAction.Mode), rawmode, true);
				if (this.mode == ZoomAction.Mode.DefaultZoom)
				{
					string rawzoom = w.GetAttributeValue("zoom");
					this.defaultMode = (ZoomAction.Mode)Enum.Parse(typeof(ZoomAction.Mode), rawzoom, true);
				}
			}
		}

		// Called when the action needs to be performed
		
		public override void ActionPerformed(object sender, EventArgs e)
		{
			// set=true makes the click update Editor.ZoomMode.
			this.ZoomAndSet(this.mode,true);
		}

        #region Zooming
        //-------------
        // Zooming
        //-------------
        internal const double zoomInLimit = 8.0;
        internal const double zoomOutLimit = 0.1;


        #region plugin-accessible zoom methods
        //---------------------------------------
        // plugin-accessible zoom methods
        //---------------------------------------
        public void ZoomIn()
        {
            ZoomIn(this.Editor.Renderer);
            this.Editor.UpdateNeedsSavingState(null, null);
        }

        /// <summary>
        /// 1.1892071 is about the fourth root of 2, so four zoom-ins from 1.0 give roughly 1.99999;
        /// snapping anything within 0.02 of 1, 2 or 4 turns that into exactly 2.0.
        /// </summary>
        private static float RoundZoomFactor(float v)
        {
            // we don't need the floating point math errors to 
            // repeatedly zoom to the same value
            if ((v > 0.98) && (v < 1.02))
                v = 1.0f;
            else if ((v > 1.98) && (v < 2.02))
                v = 2.0f;
            else if ((v > 3.98) && (v < 4.02))
                v = 4.0f;

            return v;
        }

        public static void ZoomIn(MoleculeRenderer canvas)
        {
            // A renderer without a MatrixHelper is left untouched.
            if (canvas.MatrixHelper == null)
                return;
            float z = RoundZoomFactor(canvas.MatrixHelper.ControlZoom * 1.1892071f);
            
            if (z <= 0)
                z = 0.1f;

            // A step past zoomInLimit is refused rather than clamped: from 7.0 the next value is
            // about 8.32, so the zoom stays at 7.0.
            if (z <= zoomInLimit)
                canvas.MatrixHelper.ControlZoom = z;
        }

        /// <summary>
        /// Zooms in while keeping the object point under screen position (sx, sy) in place: its
        /// object coordinates are taken before zooming and the view is shifted afterwards by the
        /// difference.
        /// </summary>
        public void ZoomIn(int sx, int sy)
        {
            Canvas c = this.Editor.Renderer;
            this.Editor.ZoomMode = Mode.ZoomIn;

            double dxprev = c.objectx(sx);
            double dyprev = c.objecty(sy);
            this.ZoomIn();
            // Without a MatrixHelper, the old point's new screen offset from (sx, sy) is converted
            // to an object distance and the display centre is moved by it.
            if (c.MatrixHelper == null)
            {
                float fxcurr = c.screenx(dxprev);
                float fycurr = c.screeny(dyprev);
                float dsx = fxcurr - sx;
                float dsy = fycurr - sy;
                double dx = c.objectdistance(dsx);
                double dy = c.objectdistance(dsy);
                Point3d center = c.CenterOfDisplay;
                Point3d newcenter = new Point3d(center.x + dx, center.y - dy);
                c.SetCenterOfDisplay(newcenter);
            }
            else
            {
                double dxcurr = c.objectx(sx); // the object x of the screen point (sx,sy) after zooming
                double dycurr = c.objecty(sy); // the object y of the screen point (sx,sy) after zooming
                PointF origin = c.MatrixHelper.ControlOrigin;
                // Moving ControlOrigin by the before-minus-after object coordinates brings the
                // remembered point back under the cursor.
                origin.X += (float)(dxprev - dxcurr);
                origin.Y += (float)(dyprev - dycurr);
                c.MatrixHelper.ControlOrigin = origin;
            }
        }

        public void ZoomOut()
        {
            ZoomOut(this.Editor.Renderer);
            this.Editor.UpdateNeedsSavingState(null, null);
        }

        public static void ZoomOut(MoleculeRenderer canvas)
        {
            if (canvas.MatrixHelper == null)
                return;
            float z = RoundZoomFactor(canvas.MatrixHelper.ControlZoom / 1.1892071f);

            if (z <= 0)
                z = 0.1f;

            // Mirrors ZoomIn: from 0.11 the next value is about 0.0925, below zoomOutLimit, so the
            // zoom is left as it was.
            if (z >= zoomOutLimit)
                canvas.MatrixHelper.ControlZoom = z;


        }

        /// <summary>
        /// Same anchoring as ZoomIn(int, int), with the zoom step reversed.
        /// </summary>
        public void ZoomOut(int sx, int sy)
        {
            Canvas c = this.Editor.Renderer;
            this.Editor.ZoomMode = Mode.ZoomOut;

            double dxprev = c.objectx(sx);
            double dyprev = c.objecty(sy);
            this.ZoomOut();
            if (c.MatrixHelper == null)
            {
                float fxcurr = c.screenx(dxprev);
                float fycurr = c.screeny(dyprev);
                float dsx = fxcurr - sx;
                float dsy = fycurr - sy;
                double dx = c.objectdistance(dsx);
                double dy = c.objectdistance(dsy);
                Point3d center = c.CenterOfDisplay;
                Point3d newcenter = new Point3d(center.x + dx, center.y - dy);
                c.SetCenterOfDisplay(newcenter);
            }
            else
            {
                double dxcurr = c.objectx(sx); // the object x of the screen point (sx,sy) after zooming
                double dycurr = c.objecty(sy); // the object y of the screen point (sx,sy) after zooming
                PointF origin = c.MatrixHelper.ControlOrigin;
                origin.X += (float)(dxprev - dxcurr);
                origin.Y += (float)(dyprev - dycurr);
                c.MatrixHelper.ControlOrigin = origin;
            }
        }

        public void Zoom100Percent()
        {
            MoleculeRenderer mRenderer = this.Editor.Renderer;
            // With no renderer nothing changes and UpdateNeedsSavingState is not called.
            if (mRenderer != null)
            {
                Zoom100Percent(mRenderer);
                this.Editor.UpdateNeedsSavingState(null, null);
            }

        }

        public static void Zoom100Percent(MoleculeRenderer canvasRenderer)
        {
            // Sets only the zoom factor; the origin and OverallScale are left as they are.
            canvasRenderer.MatrixHelper.ControlZoom = 1.0f;
        }

        /// <summary>
        /// Actual size is the same operation as 100 percent.
        /// </summary>
        public void ZoomActualSize()
        {
            this.Zoom100Percent();
        }

        public static void ZoomActualSize(MoleculeRenderer canvas)

        {
            Zoom100Percent(canvas);
        }

        public void ZoomPageWidth()
        {
            MoleculeRenderer mRenderer = this.Editor.Renderer;
            if (mRenderer != null)
            {
                ZoomPageWidth(mRenderer);
                this.Editor.UpdateNeedsSavingState(null, null);
            }
        }

        public static void ZoomPageWidth(MoleculeRenderer canvas)
        {
            // OverallScale is set to the page-width scale in both branches; the rest depends on
            // whether the renderer has a MatrixHelper.
            canvas.OverallScale = canvas.PageWidthScale;
            if (canvas.MatrixHelper != null)
            {
                // 1. change the object rectangle to page size
                // 2. change the control zoom factor and change the control origin to fit the page
                canvas.MatrixHelper.ControlZoom = 1.0f;
                canvas.MatrixHelper.PageSize = new SizeF((float)canvas.DocumentWidth, (float)canvas.DocumentHeight);
                RectangleF pageRectF = canvas.MatrixHelper.PageRectangle;
                RectangleF objectRectF = canvas.MatrixHelper.ObjectRectangle;
                // The rectangles are read after ControlZoom is reset to 1 and PageSize is set, and
                // the ratio of their widths becomes the zoom: an object width of 800 against a
                // page width of 1000 gives 0.8.
                canvas.MatrixHelper.ControlZoom = objectRectF.Width / pageRectF.Width;
                PointF origin = canvas.MatrixHelper.ControlOrigin;
                // The X origin goes to the left page edge while Y is kept, so the vertical
                // position does not jump.
                canvas.MatrixHelper.ControlOrigin = new PointF(0.0f, origin.Y);
            }
            else
            {
                // Without a MatrixHelper the centre moves to half the document width, converted to
                // object units, keeping the current y.
                Point3d center = new Point3d(canvas.DocumentWidth * Canvas.OBJECTUNITSPERINCH / 2.0, canvas.CenterOfDisplay.y);
                canvas.CenterOfDisplay = center;
            }
        }

        public void ZoomWholePage()
        {
            MoleculeRenderer mRenderer = this.Editor.Renderer;
            if (mRenderer != null)
            {
                ZoomWholePage(mRenderer);
                this.Editor.UpdateNeedsSavingState(null, null);
            }
            
        }

        public static void ZoomWholePage(MoleculeRenderer canvas)
        {
            canvas.OverallScale = canvas.WholePageScale;
            if (canvas.MatrixHelper != null)
            {
                // 1. change the object rectangle to page size
                // 2. change the control zoom factor and change the control origin to fit the page
                canvas.MatrixHelper.ControlZoom = 1.0f;
                canvas.MatrixHelper.PageSize = new SizeF((float)canvas.DocumentWidth, (float)canvas.DocumentHeight);
                RectangleF pageRectF = canvas.MatrixHelper.PageRectangle;
                RectangleF objectRectF = canvas.MatrixHelper.ObjectRectangle;
                // Taking the smaller of the two ratios makes the whole page fit both ways: 800 by
                // 600 against a 1000 by 1000 page gives min(0.8, 0.6) = 0.6.
                float f = (float)Math.Min(objectRectF.Width / pageRectF.Width, objectRectF.Height / pageRectF.Height);
                canvas.MatrixHelper.ControlZoom = f;
                canvas.MatrixHelper.ControlOrigin = new PointF(0.0f, 0.0f);
            }
            else
            {
                // The centre goes to the middle of the page, with y at minus half the document
                // height in object units.
                Point3d center = new Point3d(
                canvas.DocumentWidth * Canvas.OBJECTUNITSPERINCH / 2.0,
                    -canvas.DocumentHeight * Canvas.OBJECTUNITSPERINCH / 2.0);
                canvas.CenterOfDisplay = center;
            }
        }
        #endregion

        #region internal zoom methods
        //-------------------------------
        // internal zoom methods
        //-------------------------------

        internal void Zoom(ZoomAction.Mode m)
        {
            // Passes set=false so that zooms made from code leave Editor.ZoomMode untouched.
            this.ZoomAndSet(m, false);
        }

        /// <summary>
        /// Renderer-only counterpart for the five modes that have static methods; any other mode
        /// does nothing here.
        /// </summary>
        internal static void Zoom(MoleculeRenderer canvas, ZoomAction.Mode m)
        {
            switch (m)
            {
                case Mode.ZoomIn:
                    ZoomIn(canvas);
                    break;
                case Mode.ZoomOut:
                    ZoomOut(canvas);
                    break;
                case Mode.Zoom100percent:
                    Zoom100Percent(canvas);
                    break;
                case Mode.ZoomPageWidth:
                    ZoomPageWidth(canvas);
                    break;
                case Mode.ZoomWholePage:
                    ZoomWholePage(canvas);
                    break;
                default:
                    break;
            }
        }

        internal void ZoomAndSet(ZoomAction.Mode m, bool set)
        {
            ZoomAction.Mode newzoommode = ZoomAction.Mode.Empty;

            // ZoomMode is set to m first and replaced by newzoommode afterwards, so only lasting
            // modes stay recorded: ZoomIn ends as Empty, ZoomPageWidth stays ZoomPageWidth; with a
            // null renderer the mode stays m.
            if (set)
                this.Editor.ZoomMode = m;

            if (this.Editor.Renderer != null)
            {
                switch (m)
                {
                    case Mode.ZoomIn:
                        this.ZoomIn();
                        break;
                    case Mode.ZoomOut:
                        this.ZoomOut();
                        break;
                    case Mode.Zoom100percent:
                        newzoommode = m;
                        this.Zoom100Percent();
                        break;
                    case Mode.ZoomPageWidth:
                        newzoommode = m;
                        this.ZoomPageWidth();
                        break;
                    case Mode.ZoomWholePage:
                        newzoommode = m;
                        this.ZoomWholePage();
                        break;
                    case Mode.ZoomActualSize:
                        this.ZoomActualSize();
                        break;
                    case Mode.CenterOnStructure:
                        // Centres on the structure's bounding box without changing the zoom.
                        this.Editor.Renderer.CenterMoleculeToScreen(this.Editor.Renderer.GetStructureBoundingBox());
                        break;
                    case Mode.DefaultZoom:
                        // Only stores the chosen default under the DefaultZoom user key; the
                        // current view is not changed.
                        DrawUtil.SetUserKey("DefaultZoom", this.defaultMode.ToString());
                        break;
                    case Mode.ZoomFit:
                        // Fit is recorded as Zoom100percent only when
                        // AdjustZoomToMakeWholeStructureVisible returns true; otherwise Empty is
                        // recorded.
                        if (this.Editor.AdjustZoomToMakeWholeStructureVisible())
                            newzoommode = Mode.Zoom100percent;
                        break;
                }

                if (set)
                    this.Editor.ZoomMode = newzoommode;

                // The scroll container is refreshed if present, then the editor, and then the
                // scroll bars are adjusted to the new zoom.
                if (this.Editor.ScrollableMoleculeRendererContainer != null)
                {
                    this.Editor.ScrollableMoleculeRendererContainer.Refresh();
                }
                this.Editor.Refresh();
                this.Editor.AdjustScrollBarsIfNeeded();
            }
        }

        private ZoomTool GetZoomTool
        {
            get { return (ZoomTool)this.Editor.GetTool(typeof(ZoomTool)); }
        }
        #endregion
        #endregion

        #region Menu popup support
        private ToolStripMenuItem menuItem;
        public ToolStripMenuItem MenuItem
        {
            get
            {
                return this.menuItem;
            }
            set
            {
                this.menuItem = value;
            }
        }

        public void MenuPopup(object sender, EventArgs e)
        {
            bool enabled = this.Editor.HasTabs;
            this.MenuItem.Enabled = enabled;
            // A disabled item keeps its previous check state.
            if (enabled)
            {
                bool check = false;
                MoleculeRenderer mRenderer = this.Editor.Renderer;
                if (mRenderer != null)
                {
                    switch (this.mode)
                    {
                        case Mode.ZoomIn:
                        case Mode.ZoomOut:
                        case Mode.ZoolAll:
                        case Mode.ZoomActualSize:
                            // not checked
                            break;
                        case Mode.Zoom100percent:
                            // These three items are checked when the recorded ZoomMode equals
                            // their own mode, which ZoomAndSet leaves in place only for them.
                            check = this.Editor.ZoomMode == this.mode;
                            break;
                        case Mode.ZoomPageWidth:
                            check = this.Editor.ZoomMode == this.mode;
                            break;
                        case Mode.ZoomWholePage:
                            check = this.Editor.ZoomMode == this.mode;
                            break;
                        case Mode.DefaultZoom:
                            // An unset DefaultZoom key counts as ZoomFit, and the item whose
                            // defaultMode matches the stored value is checked; returning skips the
                            // shared assignment below.
                            string rawdefaultzoom = DrawUtil.GetUserKey("DefaultZoom", Mode.ZoomFit.ToString());
                            if (this.defaultMode == (ZoomAction.Mode)Enum.Parse(typeof(ZoomAction.Mode), rawdefaultzoom, true))
                            {
                                this.MenuItem.Checked = true;
                            }
                            else
                            {
                                this.MenuItem.Checked = false;
                            }
                            
                            return;
                    }
                }
                // Zoom in, zoom out and the other unchecked kinds reach here with false, as does
                // any item when the renderer is null.
                this.MenuItem.Checked = check;
            }
        }
        #endregion

    }
	#endregion
}
