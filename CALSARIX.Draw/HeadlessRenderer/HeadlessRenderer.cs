/*
 * Renders chemical structures without showing a window: onto a caller's Graphics, into an enhanced
 * metafile, into a bitmap, or into an image file on disk. Each path first obtains a Molecule,
 * either parsed from text or bytes by DataToMolecule or copied or taken from a Molecule argument.
 * It then perceives fragments, lays out any sequence view, adds the molecule to the one shared
 * MoleculeRenderer, scales it and paints. The renderer, its Preferences and its MatrixHelper are
 * state shared by all calls. Several methods swap a hidden Panel into the MatrixHelper and
 * afterwards restore the previous control or drop the helper. Many methods copy their prefs
 * argument into the shared Preferences, where the copied values stay for later calls.
 */
using System;
using System.Collections;
using System.IO;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using System.Drawing;
using System.Drawing.Imaging;
using System.ComponentModel;
using System.Diagnostics;

using CALSARIX.Draw.Renderer;
using CALSARIX.Draw.Renderer.Preferences;
using CALSARIX.Draw.Rendering;
using CALSARIX.Draw.Chemistry;
using CALSARIX.Draw.Utils;
using CALSARIX.Draw.Chemistry.IO;
using CALSARIX.Draw.Utils.Win32Util;
using System.Text;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices.ComTypes;
using System.Linq;
using System.Security.Policy;




namespace CALSARIX.Draw.HeadlessRenderer
{
    /// <summary>
    /// Summary description for HeadlessRenderer.
    /// </summary>
    [Guid("A4E28F44-95BE-4118-8576-2B7BD8D0D0B2")]
    [ComVisible(true)]
    [ToolboxBitmap(typeof(Renderer.Renderer), "HeadlessRenderer.ico")]
    public class HeadlessRenderer : System.ComponentModel.Component
    {
        /// <summary>
        /// Designer container, created in InitializeComponent and disposed in Dispose when
        /// disposing is true.
        /// </summary>
        private System.ComponentModel.Container components;
        /// <summary>
        /// Parser built with the same periodic-table holder as the renderer. The Read helpers below
        /// fall back to a default MoleculeIO if this is null.
        /// </summary>
        private MoleculeIO mio;
        /// <summary>
        /// The handler currently subscribed to the renderer's PropertiesChangedEvent. It is kept so
        /// the Preferences setter can unsubscribe it from the old preferences object before
        /// subscribing to the new one.
        /// </summary>
        private EventHandler _prefsEventHandler = null;

        /// <summary>
        /// The single renderer every paint path draws with. Its size, current molecule,
        /// preferences, scaling flags and matrix helper carry over from one call to the next.
        /// </summary>
        private MoleculeRenderer renderer;
        /// <summary>
        /// Kept so that the renderer and the parser both resolve elements against the same table.
        /// </summary>
        private IPTableHolder ptableholder;

        /// <summary>
        /// skdata holds an array of bytes as sketch actually, like its counterpart in Renderer
        /// </summary>
        internal byte[] skdata = null;

        #region Properties
        // needed to keep interface compatibility with Renderer.Renderer (even though it's supposed to do nothing here)
        Control parentComponent = null;
        /// <summary>
        /// Passes straight through to the renderer. PaintMolecule(Graphics, ...) reads its
        /// AdjustToDocument and FixedSize flags to decide how the structure is placed.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        public RendererType Type { get => renderer.Type; set => renderer.Type = value; }

        /// <summary>
        /// Set/Get user preferences needed to draw a molecule
        /// </summary>
        [Category("Chemical Rendering")]
        public DisplayPreferences Preferences
        {
            // Returns the renderer's own object, so changes made through it take effect on the
            // renderer at once and raise PropertiesChangedEvent.
            get { return renderer.Preferences; }
            set
            {
                // A null assignment is ignored and the current preferences stay in place.
                if (value != null)
                {   // detach old event handler and attach new one  
                    // Unsubscribing first keeps the replaced preferences object from still calling
                    // Preferences_PropertiesChangedEvent and overwriting colors after the switch.
                    renderer.Preferences.PropertiesChangedEvent -= _prefsEventHandler;
                    renderer.Preferences = value;
                    // A new delegate is stored so the next replacement can unsubscribe exactly
                    // this one.
                    _prefsEventHandler = new EventHandler(Preferences_PropertiesChangedEvent);
                    renderer.Preferences.PropertiesChangedEvent += _prefsEventHandler;
                }
            }
        }
        #endregion

        /// <summary>
        /// Copies the three colors from the preferences onto the renderer's own color properties
        /// whenever a preference changes. This is how BackColor reaches renderer.Background, which
        /// the transparent bitmap overload later uses as the key color.
        /// </summary>
        void Preferences_PropertiesChangedEvent(object sender, EventArgs e)
        {
            renderer.Background = renderer.Preferences.BackColor;
            renderer.Foreground = renderer.Preferences.ForeColor;
            renderer.OutlineColor = renderer.Preferences.OutlineColor;
        }

		#region Constructor/Destructor
      
        /// <summary>
        /// Designer constructor: builds the renderer like the parameterless constructor, then adds
        /// itself to the container so that disposing the container disposes this component too.
        /// </summary>
        public HeadlessRenderer(System.ComponentModel.IContainer container) : this()
        {
            container.Add(this);
        }
        /// <summary>
        /// Uses PTable.DefaultPTableHolder as the periodic table.
        /// </summary>
        public HeadlessRenderer() : this(PTable.DefaultPTableHolder)
        {	}
        /// <summary>
        /// When true, DataToMolecule rescales every molecule it returns to the preferred standard
        /// bond length (see ResizeToStandardBondLength). It is exposed as AutoSizeStructure.
        /// </summary>
        bool _autosizeStructure = true;
        /// <summary>
        /// The renderer must be created before anything reads Preferences, because that property
        /// forwards to renderer.Preferences. The event subscription comes last so that it attaches
        /// to the preferences object that is in place after InitializeComponent.
        /// </summary>
        public HeadlessRenderer(IPTableHolder ptholder)
        {
            ptableholder = ptholder;
            renderer = new MoleculeRenderer(ptableholder);
            mio = new MoleculeIO(ptableholder);

            //
            // Required for Windows.Forms Class Composition Designer support
            //
            InitializeComponent();

            // default to internally mandated 20 pixels/angstrom
            Preferences.StructureScalingMode = StructureScalingMode.ScaleToStdBond;
            // register to update HeadlessRenderer background and foreground colors when they change
            _prefsEventHandler = new EventHandler(Preferences_PropertiesChangedEvent);
            // Without this subscription, color changes made later through Preferences would not
            // reach renderer.Background, Foreground or OutlineColor.
            renderer.Preferences.PropertiesChangedEvent += _prefsEventHandler;
        }

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose( bool disposing )
        {
            // Only the designer container is released here.
            if( disposing )
            {
                if( components != null )
                    components.Dispose();
            }
            base.Dispose( disposing );
        }
        #endregion

        #region Component Designer generated code
        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
        }
		#endregion

        #region Print helpers
        /// <summary>
        /// Paint a molecule given a string and a type
        /// </summary>
        /// <param name="g"> Graphics as required by GDI+ </param>
        /// <param name="d"> The structure as string. For ex. peptide </param>
        /// <param name="structureType"> defines what kind of structure the string describes for ex. CTFile</param>
        /// <param name="size"> The desired size of the structure </param>
        /// <param name="location"> if both specified it will draw the structure to the rectangle described by location and size, otherwise assumes that someone set the paint settings.</param>
        public void PaintMolecule(Graphics g, object d, StructureType structureType, Size size, Point location)
        {
            // The clip region and, further down, the transform are saved so the caller's Graphics
            // is returned in the state it came in.
            Region saveClip = g.Clip;                    //save the clip info

            // Point.IsEmpty is true for (0,0). A location at the origin therefore skips clipping
            // even when a size is given.
            if (!location.IsEmpty && !size.IsEmpty)
            {
                Rectangle rect = new Rectangle(location, size);      //create a rectangular region
                // The rectangle is cut out of a copy of the current clip. If any area is left
                // over, the current clip reaches beyond the rectangle, so the clip is narrowed to
                // it. If nothing is left, the clip already lies inside the rectangle and is left
                // as it is.
                Region region = g.Clip.Clone();              //retrieve the current clip region
                region.Exclude(rect);                   //remove the rectangle from the region
                if (!region.IsEmpty(g))                 //don't set the region if empty
                    g.SetClip(rect);                    //only draw in the specified region
            }
            // With an empty size the rectangle has no area and nothing is filled.
            using (Brush bg = new SolidBrush(Preferences.BackColor)) g.FillRectangle(bg, new Rectangle(location, size)); // the background, as the other paint modes have it
            var savedMatrix = g.Transform;
            System.Windows.Forms.Control savedControl = null;
            // The hidden panel stands in for an on-screen canvas for the matrix helper. Reading
            // Handle forces WinForms to create its window handle before the panel is used.
            System.Windows.Forms.Panel control = new Panel();
            IntPtr handle = control.Handle;
            // The panel takes the size of the visible clip bounds, in Graphics units truncated to
            // whole numbers, not the size argument.
            control.Width = (int)g.VisibleClipBounds.Width;
            control.Height = (int)g.VisibleClipBounds.Height;
            // If no helper exists, one is created for this panel and later removed by setting it
            // to null. Otherwise the existing helper's control is swapped for the panel and put
            // back after painting.
            if (renderer.MatrixHelper == null)
            {
                renderer.MatrixHelper = new CanvasMatrixHelper(control);
            }
            else
            {
                savedControl = renderer.MatrixHelper.TheControl;
                renderer.MatrixHelper.TheControl = control;
            }

            #region RENDERER FUNCTIONALITY PORT
            // Throws ApplicationException when d is null. Unreadable data yields an empty Molecule
            // rather than an exception.
            Molecule mol = this.DataToMolecule(d, structureType);
            StructureScalingMode savedMode = renderer.prefs.StructureScalingMode;

            // Resizing is skipped when the renderer already has the panel's size.
            if (renderer.width != control.Width || renderer.height != control.Height)
                renderer.Resize(control.Width, control.Height);
            // Gives the renderer a parent control, creating a hidden one the first time.
            this.setParentComponent2Renderer();
            // This second resize to the full target size comes after
            // setParentComponent2Renderer and follows the full-size resize above; the scaling
            // further down relies on this order.
            renderer.Resize(control.Width, control.Height);

            #region StructureScalingMode
            // Renderer scaling is switched off and absolute standard-bond mode is forced only for
            // this paint. Both are undone right after renderer.Paint, so the matrix computed below
            // is the only scaling applied.
            renderer.ScalingEnabled = false;
            renderer.prefs.StructureScalingMode = StructureScalingMode.ScaleToStdBondAbs;
            #endregion

            #region Fragments
            // Fragment perception and group update run before every AddMolecule in this class.
            Fragment.PerceiveFragments(mol);
            Fragment.UpdateFragmentGroup(mol, true);
            #endregion
            #region UNIPROT
            // Sequence layout limits: a wrapped unit may be at most 80% of the renderer's
            // ObjectLength. For example, an ObjectLength of 500 allows units up to 400 wide.
            int wrapSize = Preferences.SequenceGroupWrapSize;
            int blockSize = Preferences.SequenceGroupBlockSize;
            double maxWrappedUnitWidth = renderer.ObjectLength * 0.8;
            double charHeight = Sgroup.BaseSequenceHeight;
            // UniProt data is added only for molecules that carry a CheshireMolecule.
            if (mol.CheshireMolecule != null)
            {
                mol.AddUniprotMolecule(maxWrappedUnitWidth, charHeight, wrapSize, blockSize);
            }
            // The sequence view is built when the molecule asks for it, or when it states no
            // choice (None) and the preferences turn ShowSequenceView on. Any other explicit value
            // of the molecule overrides the preference.
            if (mol.SequenceView == Molecule.SequenceViewEnum.SequenceView || (mol.SequenceView == Molecule.SequenceViewEnum.None && Preferences.ShowSequenceView))
            {
                mol.BuildInternalSequenceStructure();
                mol.ConvertSequenceMoleculeForSequenceView(wrapSize, blockSize, maxWrappedUnitWidth, charHeight);
            }
            #endregion
            renderer.AddMolecule(mol);
            bool usecontrolscale = true;
            // With AdjustToDocument the renderer places the structure itself, and the
            // ObjectToControl transform is not applied to g further down.
            if ((Type & RendererType.AdjustToDocument) == RendererType.AdjustToDocument)
            {
                renderer.AdjustStructureToDocument();
                usecontrolscale = false;
            }

            #region autoscaling
            // Unless FixedSize is set, the scale and origin are computed here so that the
            // structure is centered in the target rectangle.
            if ((Type & RendererType.FixedSize) != RendererType.FixedSize)
            {
                BoundingBox bbox = renderer.GetStructureBoundingBox();
                // Scaling is skipped for an empty size and for molecules that report
                // isNoStructure. The origin is still computed below.
                if (size != Size.Empty &&
                    !mol.isNoStructure())  // always derive a matrix for real structures
                {   //calculate difference in structure dimension and renderer dimension then scale accordingly
                    // optscale is the larger of the two overflow ratios. For example, a box of
                    // 600x300 with size 200x200 and ControlScale 1 gives ratios 3 and 1.5, so
                    // optscale is 3. In ScaleToFitBox mode the scale always becomes 3. In
                    // ScaleToStdBond mode it changes only when optscale is above 1, so structures
                    // that already fit are never enlarged. Any other caller mode leaves the scale
                    // alone.
                    double optscale1 = bbox.Width / (size.Width * this.renderer.MatrixHelper.ControlScale);
                    double optscale2 = bbox.Height / (size.Height * this.renderer.MatrixHelper.ControlScale);
                    float optscale = (float)((optscale1 > optscale2) ? optscale1 : optscale2);
                    if (savedMode == StructureScalingMode.ScaleToFitBox ||
                       (savedMode == StructureScalingMode.ScaleToStdBond && optscale > 1.0))
                        this.renderer.MatrixHelper.ControlScale *= optscale;
                }
                // The target rectangle is converted into object units by multiplying it with the
                // possibly updated ControlScale, so it can be compared with the bounding box.
                double usableControlWidth = size.Width * this.renderer.MatrixHelper.ControlScale;
                double usableControlHeight = size.Height * this.renderer.MatrixHelper.ControlScale;
                double usableControlX = location.X * this.renderer.MatrixHelper.ControlScale;
                double usableControlY = location.Y * this.renderer.MatrixHelper.ControlScale;
                double extraWidth = usableControlWidth - bbox.Width;
                double extraHeight = usableControlHeight - bbox.Height;

                // Centering: the origin is the box edge, less the location, less half the spare
                // room. For example, with Left 100, box width 400, usable width 600 and X 0, the
                // spare room is 200 and the origin is 0, which leaves 100 units on each side. For
                // Y the smaller of Top and Bottom is used, so either vertical orientation of the
                // box works.
                double controlOriginX = (bbox.Left - usableControlX) - extraWidth / 2.0;
                double controlOriginY = Math.Min(bbox.Top, bbox.Bottom) - usableControlY - extraHeight / 2.0;
                renderer.MatrixHelper.ControlOrigin = new PointF((float)controlOriginX, (float)controlOriginY);
            }
            #endregion
            // Setting Graphics.Transform replaces the caller's transform rather than combining
            // with it, until savedMatrix is restored below.
            if (usecontrolscale && !renderer.GetStructureBoundingBox().HasInfiniteBound) // nothing drawn: no finite origin
                g.Transform = renderer.MatrixHelper.ObjectToControl;
            renderer.Paint(g);
            renderer.prefs.StructureScalingMode = savedMode;
            renderer.ScalingEnabled = true;
            #endregion

            // The panel leaves the matrix helper before it is disposed: either the previous
            // control is put back, or a helper created by this call is dropped.
            if (savedControl != null)
            {
                if (renderer.MatrixHelper != null)
                    renderer.MatrixHelper.TheControl = savedControl;
            }
            else
            {
                renderer.MatrixHelper = null;
            }
            g.Transform = savedMatrix;                   // restore transform
            control.Dispose();
           
            // Restoring the clip last undoes the narrowing applied at the start.
            g.Clip = saveClip;                      //restore the clip info
        }

        /// <summary>
        /// Lazily creates a hidden parent control and passes the same instance to the renderer.
        /// Every paint path calls this after resizing, so the renderer always has a parent.
        /// </summary>
        void setParentComponent2Renderer()
        {
            if (parentComponent == null)
            {
                ResetParentComponent();
            }
            renderer.parentComponent = parentComponent;
        }
        #endregion

        #region Enhanced Metafile

        /// <summary>
        /// Generates a metafile suitable to insert for example into a Word document.
        /// We assume that ipHdc is indeed a GDI handle.
        /// </summary>
        /// <param name="d">The structure</param>
        /// <param name="structureType">The structure type</param>
        /// <param name="ipHdc">Read above, a GDI handle</param>
        /// <returns>The metafile</returns>
        public System.Drawing.Imaging.Metafile PaintMoleculeAutoSize(object d, StructureType structureType, IntPtr ipHdc)
        {

            // Measures the structure at the standard scale, then records a metafile of exactly
            // that pixel size.
            int width, height;
            // The measurement uses this instance's Preferences. If it fails, the size falls back
            // to 200x200.
            FindStructureSize(d, structureType, Preferences, out width, out height);
            return PaintMolecule(d, structureType, ipHdc, width, height);
        }

        /// <summary>
        /// Same as the six-argument overload with forOLE set to false, so the metafile frame is
        /// given in pixels.
        /// </summary>
        public System.Drawing.Imaging.Metafile PaintMolecule(object d, StructureType structureType, IntPtr ipHdc, int width, int height)
        {
            return PaintMolecule(d, structureType, ipHdc, width, height, false);
        }

        /// <summary>
        /// Builds a metafile recorded against ipHdc. The control swap, molecule preparation and
        /// cleanup follow the same order as the Graphics overload, but scaling is left to
        /// renderer.ScaleMolecule under the current preferences.
        /// </summary>
        public System.Drawing.Imaging.Metafile PaintMolecule(object d, StructureType structureType, IntPtr ipHdc, int width, int height, bool forOLE = false)
        {
            System.Windows.Forms.Control savedControl = null;
            System.Windows.Forms.Panel control = new Panel();
            // Reading Handle creates the panel's window handle before the matrix helper uses it.
            IntPtr handle = control.Handle;
            control.Width = width;
            control.Height = height;
            if (renderer.MatrixHelper == null)
            {
                renderer.MatrixHelper = new CanvasMatrixHelper(control);
            }
            else
            {
                savedControl = renderer.MatrixHelper.TheControl;
                renderer.MatrixHelper.TheControl = control;
            }
            Metafile mf = null;

            #region RENDERER FUNCTIONALITY PORT
            // The molecule is parsed fresh from d, so the caller's data is not changed.
            Molecule mol = this.DataToMolecule(d, structureType);
            if (renderer.width != width || renderer.height != height)
                renderer.Resize(width, height);
            this.setParentComponent2Renderer();

            #region Fragments
            Fragment.PerceiveFragments(mol);
            Fragment.UpdateFragmentGroup(mol, true);
            #endregion
            #region UNIPROT
            int wrapSize = Preferences.SequenceGroupWrapSize;
            int blockSize = Preferences.SequenceGroupBlockSize;
            double maxWrappedUnitWidth = renderer.ObjectLength * 0.8;
            double charHeight = Sgroup.BaseSequenceHeight;
            if (mol.CheshireMolecule != null)
            {
                mol.AddUniprotMolecule(maxWrappedUnitWidth, charHeight, wrapSize, blockSize);
            }
            if (mol.SequenceView == Molecule.SequenceViewEnum.SequenceView || (mol.SequenceView == Molecule.SequenceViewEnum.None && Preferences.ShowSequenceView))
            {
                mol.BuildInternalSequenceStructure();
                mol.ConvertSequenceMoleculeForSequenceView(wrapSize, blockSize, maxWrappedUnitWidth, charHeight);
            }
            #endregion
            renderer.AddMolecule(mol);
            // Scaling comes from the renderer's own mode here. Unlike the Graphics overload, no
            // matrix is computed in this class.
            renderer.ScaleMolecule();
            #region Scale, Rendering Part
            // The metafile records into this in-memory stream rather than into a file on disk.
            MemoryStream memstream = new MemoryStream();
            // For OLE the frame is given in 0.01 mm, computed from the physical size and
            // resolution of the device. Otherwise it is given directly in pixels.
            if (forOLE)
            {
                // compute target tmp EMF size:
                // conversion from pixel to mm and we have to convert to a .01 mm quantity
                int lpHorzSize = Win32.GetDeviceCaps(ipHdc, 4);      // HORZSIZE, mm
                int lpVertSize = Win32.GetDeviceCaps(ipHdc, 6);      // VERTSIZE, mm
                int lpHorzPixels = Win32.GetDeviceCaps(ipHdc, 118);  // DESKTOPHORZRES, pixels
                int lpVertPixels = Win32.GetDeviceCaps(ipHdc, 117);  // DESKTOPVERTRES, pixels
                // Multiplying before dividing keeps precision in integer math. For example, width
                // 400, HORZSIZE 508 and DESKTOPHORZRES 1920 give 400*508*100/1920 = 10583.
                int wmfX = width * lpHorzSize * 100 / lpHorzPixels;            // in .01 mm
                int wmfY = height * lpVertSize * 100 / lpVertPixels;            // in .01 mm
                Rectangle rect = new Rectangle(0, 0, wmfX, wmfY);
                mf = new System.Drawing.Imaging.Metafile(memstream, ipHdc, rect, MetafileFrameUnit.GdiCompatible);
            }
            else
            {
                mf = new Metafile(memstream, ipHdc, new Rectangle(0, 0, width, height), MetafileFrameUnit.Pixel);
            }
            // skdata is handed to the renderer as skcomment for this single PaintToImage call and
            // cleared right after, so later paints see null.
            renderer.skcomment = skdata;
            renderer.PaintToImage(mf);
            renderer.skcomment = null;
            #endregion
            #endregion
            if (savedControl != null)
            {
                if (renderer.MatrixHelper != null)
                    renderer.MatrixHelper.TheControl = savedControl;
            }
            else
            {
                renderer.MatrixHelper = null;
            }
            // The renderer is cleared after the matrix helper is restored, so this molecule does
            // not carry over into the next call.
            renderer.Clear();
            control.Dispose();
            return mf;
        }
        #endregion

        #region Parent Control
        /// <summary>
        /// Attach to a control in order to inherit the font.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        public System.Windows.Forms.Control ParentComponent
        {
            // Returns null until a paint call or the setter has created the hidden control.
            get { return parentComponent; }
            // The assigned value is not stored. Any assignment replaces parentComponent with a new
            // hidden Control.
            set
            {
                ResetParentComponent();
            }
        }
        /// <summary>
        /// Reading Handle forces the new control's window handle to be created at once.
        /// </summary>
        void ResetParentComponent()
        {
            parentComponent = new System.Windows.Forms.Control();
            IntPtr handle = parentComponent.Handle;
        }
        #endregion

        #region helpers (taken from the Renderer.HeadlessRenderer)
        /// <summary>
        /// Find size of structure.
        /// </summary>
        /// <param name="structure">The structure potentially containing a molecule</param>
        /// <param name="structureType">Structure type</param>
        /// <param name="prefs">The display preferences</param>
        /// <param name="width">width of structure</param>
        /// <param name="height">height of structure</param>
        private void FindStructureSize(object structure, StructureType structureType, DisplayPreferences prefs,
                                       out int width, out int height)
        {
            // Measures on a separate 2000x2000 renderer with prefs copied in, so the shared
            // renderer's size, molecule and preferences are not touched.
            try
            {
                // A Molecule argument is copied before DataToMolecule, because that method returns
                // a StructureHandle molecule itself and may rescale it. The second copy isolates
                // the result once more. A StructureHandle that is not a Molecule becomes an empty
                // Molecule.
                Molecule mol = DataToMolecule(structure is Molecule ? ((Molecule)structure).Copy : structure, structureType);
                mol = mol.Copy;

                MoleculeRenderer measuringRenderer = new MoleculeRenderer();
                prefs.CopyTo(measuringRenderer.prefs);
                measuringRenderer.Resize(2000, 2000);

                // scale to get 20 pixels/angstrom
                measuringRenderer.prefs.StructureScalingMode = StructureScalingMode.ScaleToStdBondAbs;
                // Fragments are perceived on the copy, just as on the drawing paths, so the
                // measured box matches what will be drawn.
                Fragment.PerceiveFragments(mol);
                Fragment.UpdateFragmentGroup(mol, true);
                // Passes true as the second argument, which the drawing paths never pass.
                measuringRenderer.AddMolecule(mol, true);
                measuringRenderer.ScaleMolecule();
                BoundingBox measuredBox = measuringRenderer.GetStructureBoundingBox();
                // screendistance converts box sizes from object units to screen pixels, truncated
                // to whole numbers.
                width = (int)measuringRenderer.screendistance(measuredBox.Width);
                height = (int)measuringRenderer.screendistance(measuredBox.Height);
                // The raw box dimensions are used only when both converted values are negative.
                if (width < 0 && height < 0)
                {
                    width = (int)measuredBox.Width;
                    height = (int)measuredBox.Height;
                }
            }
            catch
            {
                // Any failure yields 200x200, so callers always receive a usable size.
                width = height = 200;
            }
        }

        /// <summary>
        /// Measures with the prefs argument, then saves at that size. In SaveMoleculeAsImage the
        /// file format is taken from the filename's ending.
        /// </summary>
        public bool SaveMoleculeAsImageAutosize(IStructureHandle structure, string filename, IntPtr ipHdc, DisplayPreferences prefs)
        {
            int width, height;
            FindStructureSize(structure, StructureType.StructureHandle, prefs, out width, out height);
            return SaveMoleculeAsImage(structure, filename, ipHdc, width, height, prefs);
        }

        /// <summary>
        /// Measures with prefs, then renders a bitmap of that size. Both steps use
        /// ScaleToStdBondAbs, so the measured size and the drawing scale agree.
        /// </summary>
        public Image GetMoleculeAsImageAutoSize(IStructureHandle structure, IntPtr ipHdc, DisplayPreferences prefs)
        {
            int width, height;
            FindStructureSize(structure, StructureType.StructureHandle, prefs, out width, out height);
            return GetMoleculeAsImage(structure, ipHdc, width, height, prefs);
        }
        /// <summary>
        /// Generates a metafile, suitable to be loaded into the Windows clipboard.
        /// We assume that ipHdc is indeed a GDI handle.
        /// </summary>
        /// <param name="molecule">The molecule</param>
        /// <param name="ipHdc">Device context or GDI handle</param>
        /// <param name="width">Width of the desired metafile</param>
        /// <param name="height">Height of the desired metafile</param>
        /// <param name="prefs">Display preferences</param>
        /// <returns>The metafile</returns>
        public System.Drawing.Imaging.Metafile CopyMoleculeAsMetafile(Molecule molecule, IntPtr ipHdc, int width, int height, DisplayPreferences prefs)
        {
            // Produces a metafile recorded against ipHdc, with no file or stream behind it. On any
            // exception it writes the message and stack trace to the console and returns null.
            try
            {

                // Copying keeps fragment perception, sequence conversion and scaling off the
                // caller's molecule.
                molecule = molecule.Copy;

                Metafile mf = null;
                // The prefs are copied into the shared preferences and stay there after return.
                // Fit-to-box scaling then overrides whatever scaling mode prefs carried.
                prefs.CopyTo(this.renderer.Preferences);
                Preferences.StructureScalingMode = StructureScalingMode.ScaleToFitBox;
                // With a custom DPI, pixel sizes grow by ImageDPIValue divided by the renderer's
                // active DPI. For example, 400 px at 300 dpi over 96 becomes 1250 px, then 1260
                // with the border below.
                if (prefs.ImageDPI != ImageDPI.Default)
                {
                    float previousDpi = renderer.activeDPI;
                    width = (int)(width * prefs.ImageDPIValue / previousDpi);
                    height = (int)(height * prefs.ImageDPIValue / previousDpi);
                }
                // The extra 10 pixels of width keep the outline from being cut off at higher
                // resolutions. SaveMoleculeAsImage does the same.
                if (prefs.ImageDPI != ImageDPI.Default)
                {
                    width += 10;
                }
                if (this.renderer.width != width || this.renderer.height != height)
                    this.renderer.Resize(width, height);
                this.setParentComponent2Renderer();

                #region
                Fragment.PerceiveFragments(molecule);
                Fragment.UpdateFragmentGroup(molecule, true);
                int wrapSize = Preferences.SequenceGroupWrapSize;
                int blockSize = Preferences.SequenceGroupBlockSize;
                double maxWrappedUnitWidth = renderer.ObjectLength * 0.8;
                double charHeight = Sgroup.BaseSequenceHeight;
                if (molecule.CheshireMolecule != null)
                {
                    molecule.AddUniprotMolecule(maxWrappedUnitWidth, charHeight, wrapSize, blockSize);
                }
                if (molecule.SequenceView == Molecule.SequenceViewEnum.SequenceView || (molecule.SequenceView == Molecule.SequenceViewEnum.None && Preferences.ShowSequenceView))
                {
                    molecule.BuildInternalSequenceStructure();
                    molecule.ConvertSequenceMoleculeForSequenceView(wrapSize, blockSize, maxWrappedUnitWidth, charHeight);
                }
                // A helper is created only if none exists. It is not swapped or removed on return,
                // so it stays on the renderer for later calls.
                if (this.renderer.MatrixHelper == null)
                {
                    System.Windows.Forms.Panel control = new Panel();
                    control.Width = width;
                    control.Height = height;
                    this.renderer.MatrixHelper = new CanvasMatrixHelper(control);
                }
                this.renderer.AddMolecule(molecule);
                renderer.ScaleMolecule();

                // compute target EMF size
                int lpHorzSize = Win32.GetDeviceCaps(ipHdc, 4);      // HORZSIZE, mm
                int lpVertSize = Win32.GetDeviceCaps(ipHdc, 6);      // VERTSIZE, mm
                int lpHorzPixels = Win32.GetDeviceCaps(ipHdc, 118);  // DESKTOPHORZRES, pixels
                int lpVertPixels = Win32.GetDeviceCaps(ipHdc, 117);  // DESKTOPVERTRES, pixels
                int wmfX = width * lpHorzSize * 100 / lpHorzPixels;            // in .01 mm
                int wmfY = height * lpVertSize * 100 / lpVertPixels;            // in .01 mm
                Rectangle rect = new Rectangle(0, 0, wmfX, wmfY);
                // This constructor records the metafile in memory against the device context.
                mf = new System.Drawing.Imaging.Metafile(ipHdc, rect, MetafileFrameUnit.GdiCompatible);


                var hint = System.Drawing.Text.TextRenderingHint.SystemDefault;
                // PaintingToBitmap is true only around PaintToImage.
                this.renderer.PaintingToBitmap = true;
                renderer.PaintToImage(mf, hint);
                this.renderer.PaintingToBitmap = false;

                #endregion

                return mf;
            }
            catch (Exception ex)
            {
                Console.WriteLine(ex.Message);
                Console.WriteLine(ex.StackTrace);
                return null;
            }
        }


        /// <summary>
        /// Follows the same flow as CopyMoleculeAsMetafile, but renders to a Bitmap of the final
        /// pixel size. It returns null on any exception.
        /// </summary>
        public System.Drawing.Bitmap CopyMoleculeAsBitmap(Molecule molecule, int width, int height, DisplayPreferences prefs)
        {
            try
            {
                // The copy keeps the caller's molecule unchanged by the preparation steps below.
                molecule = molecule.Copy;

                Image bmp = null;
                // The prefs stay in the shared preferences after return, including the forced
                // fit-to-box mode.
                prefs.CopyTo(this.renderer.Preferences);
                Preferences.StructureScalingMode = StructureScalingMode.ScaleToFitBox;
                if (prefs.ImageDPI != ImageDPI.Default)
                {
                    float previousDpi = renderer.activeDPI;
                    width = (int)(width * prefs.ImageDPIValue / previousDpi);
                    height = (int)(height * prefs.ImageDPIValue / previousDpi);
                }
                if (prefs.ImageDPI != ImageDPI.Default)
                {
                    width += 10;
                }
                if (this.renderer.width != width || this.renderer.height != height)
                    this.renderer.Resize(width, height);
                this.setParentComponent2Renderer();

                #region
                Fragment.PerceiveFragments(molecule);
                Fragment.UpdateFragmentGroup(molecule, true);
                int wrapSize = Preferences.SequenceGroupWrapSize;
                int blockSize = Preferences.SequenceGroupBlockSize;
                double maxWrappedUnitWidth = renderer.ObjectLength * 0.8;
                double charHeight = Sgroup.BaseSequenceHeight;
                if (molecule.CheshireMolecule != null)
                {
                    molecule.AddUniprotMolecule(maxWrappedUnitWidth, charHeight, wrapSize, blockSize);
                }
                if (molecule.SequenceView == Molecule.SequenceViewEnum.SequenceView || (molecule.SequenceView == Molecule.SequenceViewEnum.None && Preferences.ShowSequenceView))
                {
                    molecule.BuildInternalSequenceStructure();
                    molecule.ConvertSequenceMoleculeForSequenceView(wrapSize, blockSize, maxWrappedUnitWidth, charHeight);
                }
                // CheckForMesoMolecule runs after sequence conversion and just before the molecule
                // is added to the renderer. Of all the paths in this class, only this one calls
                // it.
                molecule.CheckForMesoMolecule();
                if (this.renderer.MatrixHelper == null)
                {
                    System.Windows.Forms.Panel control = new Panel();
                    control.Width = width;
                    control.Height = height;
                    this.renderer.MatrixHelper = new CanvasMatrixHelper(control);
                }
                this.renderer.AddMolecule(molecule);
                renderer.ScaleMolecule();
                // The bitmap uses the DPI-scaled, border-widened size, for example 1260x1250 for a
                // 400x400 request at 300 dpi.
                bmp = new Bitmap(width, height);
                var hint = System.Drawing.Text.TextRenderingHint.SystemDefault;
                this.renderer.PaintingToBitmap = true;
                renderer.PaintToImage(bmp, hint);
                this.renderer.PaintingToBitmap = false;

                #endregion
                // Stamping the DPI lets the larger pixel count display at the requested physical
                // size. For example, 1260 px at 300 dpi is 4.2 inches.
                if (prefs.ImageDPI != ImageDPI.Default && bmp is Bitmap)
                    ((Bitmap)bmp).SetResolution(prefs.ImageDPIValue, prefs.ImageDPIValue);
                return bmp as System.Drawing.Bitmap;
            }
            catch (Exception ex)
            {
                Console.WriteLine(ex.Message);
                Console.WriteLine(ex.StackTrace);
                return null;
            }
        }

        /// <summary>
        /// Saves a molecule as image.
        /// support formats: *.bmp, *.gif, *.jpeg, *.png, *.tiff, *.wmf, *.emf. 
        /// To easily generate Group4 encoded monochrome TIFF files, given a 300 dpi image (with 1x outline color attribute set using headless renderer),
        /// set the image DPI attribute to 300 when writing the TIFF file.
        /// </summary>
        /// <param name="structure">The structure</param>
        /// <param name="filename">Output filename with suitable extension</param>
        /// <param name="ipHdc">Device context, used for metafile output</param>
        /// <param name="width">Width of resulting image</param>
        /// <param name="height">Height of resulting image</param>
        /// <param name="prefs">The display preferences</param>
        /// <returns>If save succeeds then true else false</returns>
        public bool SaveMoleculeAsImage(IStructureHandle structure, string filename, IntPtr ipHdc, int width, int height, DisplayPreferences prefs)
        {
            // Returns true once the image is written, and false for a null structure or any
            // exception.
            try
            {
                // A handle that is not a Molecule makes the cast throw, which the catch turns into
                // false.
                Molecule mol = (Molecule)structure;
                if (mol == null)
                    return false;
                // ext holds the whole lowercased filename. Every format test below matches against
                // its ending.
                string ext = filename.ToLower();
                // The TIFF flag is set on the shared renderer and stays set after this call
                // returns.
                renderer.IsGeneratingTiffFile = ext.EndsWith(".tif") || ext.EndsWith(".tiff");
                mol = mol.Copy;

                Image bmp = null;
                prefs.CopyTo(this.renderer.Preferences);
                Preferences.StructureScalingMode = StructureScalingMode.ScaleToFitBox;

                // The custom-DPI factor applies unless a Group4 TIFF is being written. Group4
                // TIFFs always take the 300 dpi branch, whatever ImageDPI says.
                if ((prefs.ImageDPI != ImageDPI.Default && !(prefs.EmitGroup4TIFFiles && renderer.IsGeneratingTiffFile)))
                {
                    float previousDpi = renderer.activeDPI;
                    width = (int)(width * prefs.ImageDPIValue / previousDpi);
                    height = (int)(height * prefs.ImageDPIValue / previousDpi);
                }
                else if (prefs.EmitGroup4TIFFiles && (filename.EndsWith(".tif", true, System.Globalization.CultureInfo.InvariantCulture) || filename.EndsWith(".tiff", true, System.Globalization.CultureInfo.InvariantCulture)))
                {
                    float previousDpi = renderer.activeDPI;
                    width = (int)((width * 300) / (double)previousDpi); // scale everything by 300 dpi
                    height = (int)((height * 300) / (double)previousDpi);
                }
                // if we're generating high-resolution image, add 10 pixels border to prevent
                // cutting off outline
                if (prefs.ImageDPI != ImageDPI.Default || (prefs.EmitGroup4TIFFiles && renderer.IsGeneratingTiffFile))
                {
                    // This widening happens after DPI scaling, so the border is always 10 real
                    // pixels.
                    width += 10;
                }

                // The renderer is resized to the final size, so layout and the bitmap size match.
                if (this.renderer.width != width || this.renderer.height != height)
                    this.renderer.Resize(width, height);
                this.setParentComponent2Renderer();


                #region Fragments
                Fragment.PerceiveFragments(mol);
                Fragment.UpdateFragmentGroup(mol, true);
                #endregion
                #region UNIPROT
                int wrapSize = Preferences.SequenceGroupWrapSize;
                int blockSize = Preferences.SequenceGroupBlockSize;
                double maxWrappedUnitWidth = renderer.ObjectLength * 0.8;
                double charHeight = Sgroup.BaseSequenceHeight;
                if (mol.CheshireMolecule != null)
                {
                    mol.AddUniprotMolecule(maxWrappedUnitWidth, charHeight, wrapSize, blockSize);
                }
                if (mol.SequenceView == Molecule.SequenceViewEnum.SequenceView || (mol.SequenceView == Molecule.SequenceViewEnum.None && Preferences.ShowSequenceView))
                {
                    mol.BuildInternalSequenceStructure();
                    mol.ConvertSequenceMoleculeForSequenceView(wrapSize, blockSize, maxWrappedUnitWidth, charHeight);
                }
                #endregion
                // A helper created here stays on the renderer after return.
                if (this.renderer.MatrixHelper == null)
                {
                    System.Windows.Forms.Panel control = new Panel();
                    control.Width = width;
                    control.Height = height;
                    this.renderer.MatrixHelper = new CanvasMatrixHelper(control);
                }
                renderer.AddMolecule(mol);
                renderer.ScaleMolecule();

                // Metafiles are written straight to filename while they are recorded. That is why
                // no Save call is made for them below.
                if (ext.EndsWith("wmf") || ext.EndsWith("emf"))
                {
                    int lpHorzSize = Win32.GetDeviceCaps(ipHdc, 4);      // HORZSIZE, mm
                    int lpVertSize = Win32.GetDeviceCaps(ipHdc, 6);      // VERTSIZE, mm
                    int lpHorzPixels = Win32.GetDeviceCaps(ipHdc, 118);  // DESKTOPHORZRES, pixels
                    int lpVertPixels = Win32.GetDeviceCaps(ipHdc, 117);  // DESKTOPVERTRES, pixels
                    int wmfX = width * lpHorzSize * 100 / lpHorzPixels;            // in .01 mm
                    int wmfY = height * lpVertSize * 100 / lpVertPixels;            // in .01 mm
                    Rectangle rect = new Rectangle(0, 0, wmfX, wmfY);
                    bmp = new Metafile(filename, ipHdc, rect, MetafileFrameUnit.GdiCompatible);
                }
                else
                {
                    // Every other format is rendered into a bitmap of the final size and encoded
                    // afterwards.
                    bmp = new Bitmap(width, height);
                }
                // Single-bit text rendering is used only for Group4 TIFFs, so glyphs are drawn
                // without anti-aliasing before thresholding.
                var hint = (ext.EndsWith("tif") || ext.EndsWith("tiff")) && prefs.EmitGroup4TIFFiles
                    ? System.Drawing.Text.TextRenderingHint.SingleBitPerPixel
                    : System.Drawing.Text.TextRenderingHint.SystemDefault;
                this.renderer.PaintingToBitmap = true;
                renderer.PaintToImage(bmp, hint);
                this.renderer.PaintingToBitmap = false;

                // The format stays null for metafiles and for unrecognized endings. For an
                // unrecognized ending Image.Save then throws, and the catch returns false.
                ImageFormat format = null;

                if (ext.EndsWith("bmp"))
                    format = ImageFormat.Bmp;
                else if (ext.EndsWith("png"))
                    format = ImageFormat.Png;
                else if (ext.EndsWith("gif"))
                    format = ImageFormat.Gif;
                else if (ext.EndsWith("jpg") || ext.EndsWith("jpeg"))
                    format = ImageFormat.Jpeg;
                else if (ext.EndsWith("tif") || ext.EndsWith("tiff"))
                {
                    // Group4 output writes its own file and returns here, so the generic save path
                    // below is never reached.
                    if (prefs.EmitGroup4TIFFiles)
                    {
                        // lock bits
                        Bitmap bitmap = bmp as Bitmap;
                        // The monochrome copy has the same size, one bit per pixel, packed eight
                        // to a byte.
                        Bitmap bmpmono = new Bitmap(bmp.Width, bmp.Height, PixelFormat.Format1bppIndexed);

                        // The 300 dpi stamp matches the 300/activeDPI scaling applied for Group4
                        // output.
                        bmpmono.SetResolution(300, 300);
                        // The locked buffer is written directly by SetIndexedPixel and must be
                        // unlocked before Save.
                        BitmapData bmd = bmpmono.LockBits(new Rectangle(0, 0, bmp.Width, bmp.Height), ImageLockMode.ReadWrite, PixelFormat.Format1bppIndexed);

                        // convert to black and white by brightness
                        for (int x = 0; x < bmp.Width; x++)
                        {
                            // Every pixel of the rendered bitmap is visited exactly once.
                            for (int y = 0; y < bmp.Height; y++)
                            {
                                // A bit is set when the brightness is at least 0.7. For example,
                                // white (1.0) sets the bit, while a mid gray of about 0.5 clears
                                // it.
                                SetIndexedPixel(x, y, bmd, !(bitmap.GetPixel(x, y).GetBrightness() < 0.7));
                            }
                        }

                        // store image in 'FaxG42DCodec compression' format
                        bmpmono.UnlockBits(bmd);
                        // A single encoder parameter requests compression type 4 for the TIFF
                        // encoder.
                        EncoderParameters ep = new EncoderParameters(1);
                        long CCITT4 = 4L;     // G4Fax Encode http://msdn.microsoft.com/en-us/library/system.drawing.imaging.encoderparameter.aspx
                        ep.Param[0] = new EncoderParameter(System.Drawing.Imaging.Encoder.Compression, CCITT4);
                        // If no TIFF encoder is installed this is null.
                        System.Drawing.Imaging.ImageCodecInfo ci = GetEncoderInfo("image/tiff");
                        bmpmono.Save(filename, ci, ep);
                        bmpmono.Dispose();
                        bitmap.Dispose();
                        bmp.Dispose();
                        return true;
                    }
                    else
                        format = ImageFormat.Tiff;
                }

                // A non-Group4 TIFF with custom DPI is saved through the TIFF encoder with an
                // explicit 24-bit color depth and the DPI stamped on it.
                if (prefs.ImageDPI != ImageDPI.Default && renderer.IsGeneratingTiffFile)
                {
                    using (Bitmap bitmap = bmp as Bitmap)
                    {
                        System.Drawing.Imaging.ImageCodecInfo ci = GetEncoderInfo("image/tiff");
                        System.Drawing.Imaging.Encoder eParam = System.Drawing.Imaging.Encoder.ColorDepth;
                        EncoderParameters ep = new EncoderParameters(1);
                        ep.Param[0] = new EncoderParameter(eParam, 24L);
                        bitmap.SetResolution(prefs.ImageDPIValue, prefs.ImageDPIValue);
                        bitmap.Save(filename, ci, ep);
                    }
                    bmp.Dispose();
                    return true;
                }

                // All other bitmap formats get the DPI stamp before being encoded.
                if (prefs.ImageDPI != ImageDPI.Default && bmp is Bitmap)
                    ((Bitmap)bmp).SetResolution(prefs.ImageDPIValue, prefs.ImageDPIValue);
                // Metafiles are skipped because they were already written during recording.
                if (!(ext.EndsWith("wmf") || ext.EndsWith("emf")))
                    bmp.Save(filename, format);
                bmp.Dispose();
                return true;
            }
            catch (Exception ex)
            {
                // Errors are reported only on the console, and the caller just sees false.
                Console.WriteLine(ex.Message);
                Console.WriteLine(ex.StackTrace);
                return false;
            }
        }

        /// <summary>
        /// Returns image of molecule.
        /// If you're generating a TIFF file and want to use group 4, then
        /// set the image DPI to 300 (we're using 1x outline color), then 
        /// set the DisplayPreferences.EmitGroup4TIFFiles property to true when saving
        /// the image file and have the ImageDPI option set to Default
        /// </summary>
        /// <param name="structure">The structure</param>
        /// <param name="ipHdc">Not used</param>
        /// <param name="width">Width of the resulting image</param>
        /// <param name="height">Height of the resulting image</param>
        /// <param name="prefs">The display preferences</param>
        /// <returns>The derived image</returns>
        public Image GetMoleculeAsImage(IStructureHandle structure, IntPtr ipHdc, int width, int height, DisplayPreferences prefs)
        {
            // Renders a bitmap at absolute standard-bond scale, with no border widening. The ipHdc
            // argument is never read. Returns null for a null structure or on any exception.
            try
            {
                // A non-Molecule handle throws here and ends up as a null return.
                Molecule mol = (Molecule)structure;
                if (mol == null)
                    return null;
                // The copy keeps the caller's molecule untouched.
                mol = mol.Copy;

                Image bmp = null;
                prefs.CopyTo(this.renderer.Preferences);
                // Absolute standard-bond scaling matches the mode FindStructureSize measures with,
                // so GetMoleculeAsImageAutoSize gets a bitmap that fits.
                Preferences.StructureScalingMode = StructureScalingMode.ScaleToStdBondAbs;
                if (prefs.ImageDPI != ImageDPI.Default)
                {
                    float previousDpi = renderer.activeDPI;
                    width = (int)(width * prefs.ImageDPIValue / previousDpi);
                    height = (int)(height * prefs.ImageDPIValue / previousDpi);
                }
                // Resizes the shared renderer only when the target size differs from its current
                // one.
                if (this.renderer.width != width || this.renderer.height != height)
                    this.renderer.Resize(width, height);
                this.setParentComponent2Renderer();


                #region Fragments
                Fragment.PerceiveFragments(mol);
                Fragment.UpdateFragmentGroup(mol, true);
                #endregion
                #region UNIPROT
                int wrapSize = Preferences.SequenceGroupWrapSize;
                int blockSize = Preferences.SequenceGroupBlockSize;
                double maxWrappedUnitWidth = renderer.ObjectLength * 0.8;
                double charHeight = Sgroup.BaseSequenceHeight;
                if (mol.CheshireMolecule != null)
                {
                    mol.AddUniprotMolecule(maxWrappedUnitWidth, charHeight, wrapSize, blockSize);
                }
                if (mol.SequenceView == Molecule.SequenceViewEnum.SequenceView || (mol.SequenceView == Molecule.SequenceViewEnum.None && Preferences.ShowSequenceView))
                {
                    mol.BuildInternalSequenceStructure();
                    mol.ConvertSequenceMoleculeForSequenceView(wrapSize, blockSize, maxWrappedUnitWidth, charHeight);
                }
                #endregion
                // A helper created here stays on the renderer after return.
                if (this.renderer.MatrixHelper == null)
                {
                    System.Windows.Forms.Panel control = new Panel();
                    control.Width = width;
                    control.Height = height;
                    this.renderer.MatrixHelper = new CanvasMatrixHelper(control);
                }
                renderer.AddMolecule(mol);
                renderer.ScaleMolecule();

                // The bitmap is sized to the DPI-scaled width and height.
                bmp = new Bitmap(width, height);
                // Unlike SaveMoleculeAsImage, the single-bit hint follows EmitGroup4TIFFiles
                // alone, because no file type is known here.
                var hint = prefs.EmitGroup4TIFFiles
                    ? System.Drawing.Text.TextRenderingHint.SingleBitPerPixel
                    : System.Drawing.Text.TextRenderingHint.SystemDefault;
                this.renderer.PaintingToBitmap = true;
                renderer.PaintToImage(bmp, hint);
                this.renderer.PaintingToBitmap = false;

                // The DPI stamp makes the scaled pixels display at the requested physical size.
                if (prefs.ImageDPI != ImageDPI.Default && bmp is Bitmap)
                    ((Bitmap)bmp).SetResolution(prefs.ImageDPIValue, prefs.ImageDPIValue);
                return bmp;
            }
            catch (Exception ex)
            {
                Console.WriteLine(ex.Message);
                Console.WriteLine(ex.StackTrace);
                return null;
            }
        }

        #region TIFF G4.4-group writing support (nonpublic)
        /// <summary>
        /// Helper method taken from the TIFF G4.4 writing support.
        /// See http://msdn.microsoft.com/en-us/library/system.drawing.imaging.encoder(VS.80).aspx
        /// </summary>
        /// <param name="mimeType">image/gif, image/jpeg, image/png, image/tiff</param>
        /// <returns>The image codec info</returns>
        private static System.Drawing.Imaging.ImageCodecInfo GetEncoderInfo(String mimeType)
        {
            // Linear search over the installed encoders by exact, case-sensitive MIME type.
            // Returns null if none matches.
            int j;
            System.Drawing.Imaging.ImageCodecInfo[] encoders;
            encoders = System.Drawing.Imaging.ImageCodecInfo.GetImageEncoders();
            for (j = 0; j < encoders.Length; ++j)
            {
                if (encoders[j].MimeType == mimeType)
                    return encoders[j];
            }
            return null;
        }

        /// <summary>
        /// Helper used to store data in specific format while writing and setting TIFF G4.4 format
        /// </summary>
        /// <param name="x">pixel row</param>
        /// <param name="y">pixel column</param>
        /// <param name="bmd">bitmap data specifications</param>
        /// <param name="pixel">black or white</param>
        unsafe private void SetIndexedPixel(int x, int y, BitmapData bmd, bool pixel)
        {
            // In a 1bpp buffer, x picks a column: byte x/8 within the row, bit 7-(x%8), most
            // significant bit first. y picks the row through Stride. For example, x=10, y=2 and
            // Stride 160 give offset 321 and mask 0x20. Clearing uses 0xDF. The coordinates are
            // not checked, so callers must stay inside the locked rectangle.
            byte* pRow = (byte*)bmd.Scan0.ToPointer();
            int offset = y * bmd.Stride + (x >> 3);
            byte mask = (byte)(0x80 >> (x & 7));

            if (pixel)
                pRow[offset] |= mask;
            else
                pRow[offset] &= (byte)(mask ^ 0xff);
        }
        #endregion

        /// <summary>
        /// Paints a molecule given as structure data into a bitmap.
        /// </summary>
        /// <param name="d"> The structure in string representation for ex. peptide </param>
        /// <param name="structureType"> The type of structure, for ex. CTFile </param>
        /// <param name="width"> The width of the desired bitmmap</param>
        /// <param name="height"> The height of the desired bitmap </param>
        /// <returns>The bitmap</returns>
        public Bitmap PaintMolecule(object d, StructureType structureType, int width, int height)
        {
            // Renders parsed structure data into a bitmap through a temporary panel. The swap,
            // restore and clear steps are the same as in the metafile overload.
            System.Windows.Forms.Control savedControl = null;
            System.Windows.Forms.Panel control = new Panel();
            // DPI scaling happens before the panel is sized, so the panel, renderer and bitmap all
            // share the scaled size.
            if (Preferences.ImageDPI != ImageDPI.Default)
            {
                float previousDpi = renderer.activeDPI;
                width = (int)(width * Preferences.ImageDPIValue / previousDpi);
                height = (int)(height * Preferences.ImageDPIValue / previousDpi);
            }
            IntPtr handle = control.Handle;
            control.Width = width;
            control.Height = height;
            if (renderer.MatrixHelper == null)
            {
                renderer.MatrixHelper = new CanvasMatrixHelper(control);
            }
            else
            {
                savedControl = renderer.MatrixHelper.TheControl;
                renderer.MatrixHelper.TheControl = control;
            }

            #region RENDERER PORT
            // Parsed fresh from d, so the caller's data is not changed.
            Molecule mol = DataToMolecule(d, structureType);
            // Fit-to-box scaling is forced only for custom DPI, and the mode stays in the shared
            // preferences after return.
            if (Preferences.ImageDPI != ImageDPI.Default)
                renderer.Preferences.StructureScalingMode = StructureScalingMode.ScaleToFitBox;
            if (renderer.width != width || renderer.height != height)
                renderer.Resize(width, height);
            this.setParentComponent2Renderer();
            #region Fragments
            Fragment.PerceiveFragments(mol);
            Fragment.UpdateFragmentGroup(mol, true);
            #endregion
            #region UNIPROT
            int wrapSize = Preferences.SequenceGroupWrapSize;
            int blockSize = Preferences.SequenceGroupBlockSize;
            double maxWrappedUnitWidth = renderer.ObjectLength * 0.8;
            double charHeight = Sgroup.BaseSequenceHeight;
            if (mol.CheshireMolecule != null)
            {
                mol.AddUniprotMolecule(maxWrappedUnitWidth, charHeight, wrapSize, blockSize);
            }
            if (mol.SequenceView == Molecule.SequenceViewEnum.SequenceView || (mol.SequenceView == Molecule.SequenceViewEnum.None && Preferences.ShowSequenceView))
            {
                mol.BuildInternalSequenceStructure();
                mol.ConvertSequenceMoleculeForSequenceView(wrapSize, blockSize, maxWrappedUnitWidth, charHeight);
            }
            #endregion
            renderer.AddMolecule(mol);
            renderer.ScaleMolecule();
            // The bitmap is sized from the renderer, which at this point has the width and height
            // requested above.
            Bitmap bmp = new Bitmap(renderer.width, renderer.height);
            renderer.PaintingToBitmap = true;
            renderer.PaintToImage(bmp);
            renderer.PaintingToBitmap = false;
            if (savedControl != null)
            {
                if (renderer.MatrixHelper != null)
                    renderer.MatrixHelper.TheControl = savedControl;
            }
            else
            {
                renderer.MatrixHelper = null;
            }
            // Clearing after the helper is restored keeps this molecule out of the next call.
            renderer.Clear();
            control.Dispose();
            // Stamps the custom DPI so the larger bitmap displays at the requested size.
            if (Preferences.ImageDPI != ImageDPI.Default)
                bmp.SetResolution(Preferences.ImageDPIValue, Preferences.ImageDPIValue);
            return bmp;
            #endregion
        }
        #endregion

        #region Support for Calsarix Structure Viewer
        /// <summary>
        /// Method made for the Calsarix Structure Viewer ActiveX Document.
        /// </summary>
        /// <param name="mol">The molecule to draw</param>
        /// <param name="width">Width of desired bitmap</param>
        /// <param name="height">Height of desired bitmap</param>
        /// <param name="outlineColor">Outline color of chemical structure</param>
        /// <returns>The image</returns>
        [EditorBrowsable(EditorBrowsableState.Never)]
        public Bitmap PaintMolecule(Molecule mol, int width, int height, Color outlineColor)
        {
            // OutlineColor is set directly on the renderer and stays set. The next preferences
            // change event overwrites it with Preferences.OutlineColor.
            renderer.OutlineColor = outlineColor;
            // A bool fourth argument selects the overload with IsPreview false and no
            // transparency.
            return PaintMolecule(mol, width, height, false);
        }
        /// <summary>
        /// Delegates to the hint overload with the system default hint. When transparent is true,
        /// renderer.Background is used as the key color.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        /// <remarks>With transparent set, pixels of the background colour are made transparent.</remarks>
        public Bitmap PaintMolecule(Molecule mol, int width, int height, bool IsPreview = false, bool transparent = false)
        {
            Bitmap bmp = PaintMolecule(mol, width, height, System.Drawing.Text.TextRenderingHint.SystemDefault, IsPreview);
            if (transparent) bmp.MakeTransparent(renderer.Background);
            return bmp;
        }

        /// <summary>
        /// Draws the given Molecule itself, without copying it. Fragment perception and sequence
        /// conversion therefore modify the caller's object.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        public Bitmap PaintMolecule(Molecule mol, int width, int height, System.Drawing.Text.TextRenderingHint hint, bool IsPreview = false)
        {
            System.Windows.Forms.Control savedControl = null;
            System.Windows.Forms.Panel control = new Panel();
            IntPtr handle = control.Handle;
            // A preview skips DPI scaling, but the resolution stamp at the end is still applied
            // whenever a custom DPI is set.
            if (!IsPreview && renderer.Preferences.ImageDPI != ImageDPI.Default)
            {
                float previousDpi = renderer.activeDPI;
                width = (int)(width * renderer.Preferences.ImageDPIValue / previousDpi);
                height = (int)(height * renderer.Preferences.ImageDPIValue / previousDpi);
            }

            control.Width = width;
            control.Height = height;
            if (renderer.MatrixHelper == null)
            {
                renderer.MatrixHelper = new CanvasMatrixHelper(control);
            }
            else
            {
                savedControl = renderer.MatrixHelper.TheControl;
                renderer.MatrixHelper.TheControl = control;
            }

            #region RENDERER PORT
            // Resizes the shared renderer only when the target size differs from its current one.
            if (renderer.width != width || renderer.height != height)
                renderer.Resize(width, height);
            this.setParentComponent2Renderer();
            #region Fragments
            Fragment.PerceiveFragments(mol);
            Fragment.UpdateFragmentGroup(mol, true);
            #endregion
            #region UNIPROT
            int wrapSize = Preferences.SequenceGroupWrapSize;
            int blockSize = Preferences.SequenceGroupBlockSize;
            double maxWrappedUnitWidth = renderer.ObjectLength * 0.8;
            double charHeight = Sgroup.BaseSequenceHeight;
            if (mol.CheshireMolecule != null)
            {
                mol.AddUniprotMolecule(maxWrappedUnitWidth, charHeight, wrapSize, blockSize);
            }
            if (mol.SequenceView == Molecule.SequenceViewEnum.SequenceView || (mol.SequenceView == Molecule.SequenceViewEnum.None && Preferences.ShowSequenceView))
            {
                mol.BuildInternalSequenceStructure();
                mol.ConvertSequenceMoleculeForSequenceView(wrapSize, blockSize, maxWrappedUnitWidth, charHeight);
            }
            #endregion
            renderer.AddMolecule(mol);
            renderer.ScaleMolecule();
            // The bitmap takes the renderer's size, which equals the possibly DPI-scaled request.
            Bitmap bmp = new Bitmap(renderer.width, renderer.height);
            renderer.PaintingToBitmap = true;
            renderer.PaintToImage(bmp, hint);
            renderer.PaintingToBitmap = false;
            if (savedControl != null)
            {
                if (renderer.MatrixHelper != null)
                    renderer.MatrixHelper.TheControl = savedControl;
            }
            else
            {
                renderer.MatrixHelper = null;
            }
            // The renderer is cleared after the helper is restored, so the molecule does not carry
            // over.
            renderer.Clear();
            control.Dispose();
            if (renderer.Preferences.ImageDPI != ImageDPI.Default)
                bmp.SetResolution(renderer.Preferences.ImageDPIValue, renderer.Preferences.ImageDPIValue);
            return bmp;
            #endregion
        }
        #endregion

        #region Unsupported part
        #region Molecule Deserialization
        /// <summary>
        /// Deserialize a molecule from structure data of the given type.
        /// An empty molecule is returned if the data could not be read.
        /// </summary>
        /// <param name="s"> The data representing the molecule</param>
        /// <param name="fileType"> The type of the data</param>
        Molecule DataToMolecule(object s, StructureType fileType)
        {
            // A null payload throws. After that the type chooses a reader, and a payload of the
            // wrong runtime type makes the cast throw. For CDX, the as cast yields null and the
            // MemoryStream constructor throws instead.
            if (s == null)
            {
                throw new ApplicationException("DataToMolecule called with no data");
            }
            Molecule mol = null;

            // The Molfile, SMILES and IUPAC readers turn parse exceptions into null. The Chime and
            // sketch readers let them propagate.
            if (fileType == StructureType.CTFile)
            {
                mol = this.ReadMolfileString((string)s);
            }
            else if (fileType == StructureType.Chime)
            {
                mol = this.ReadChimeString((string)s);
            }
            else if (fileType == StructureType.Smiles)
            {
                mol = this.ReadSmilesString((string)s);
            }
            else if (fileType == StructureType.IUPAC)
            {
                mol = this.ReadIUPACName((string)s);
            }
            else if (fileType == StructureType.SketchFile)
            {
                mol = this.ReadSketchFile((byte[])s);
            }
            else if (fileType == StructureType.CDX)
            {
                MemoryStream ms = new MemoryStream(s as byte[]);
                mol = mio.ReadCDXMolecule(ms, false);
                ms.Dispose();
            }
            else if (fileType == StructureType.StructureHandle && s is Molecule)
            {
                mol = (Molecule)s;
            }

            // An unknown type, a handle that is not a Molecule, or a failed parse ends up as an
            // empty Molecule.
            if (mol == null)
            {
                mol = new Molecule();

            }
            // Runs after every successful or empty result, so all molecules leave here at the
            // preferred bond length.
            if (_autosizeStructure)
                this.ResizeToStandardBondLength(mol);
            return mol;
        }

        /// <summary>
        /// Turns the bond-length normalization in DataToMolecule on or off. It is on by default.
        /// </summary>
        public bool AutoSizeStructure
        {
            get => _autosizeStructure;
            set => _autosizeStructure = value;
        }

        /// <summary>
        /// Rescales only molecules that have bonds. The factor is the preferred standard length
        /// divided by the most common bond length, ignoring abbreviations. For example, a standard
        /// of 20 over a mode of 15 gives 1.33 and a resize. A mode of 19 gives 1.05, within 10%,
        /// and no resize.
        /// </summary>
        void ResizeToStandardBondLength(Molecule m)
        {
            if (m != null && m.BondCount > 0)
            {
                double mfactor = Preferences.StandardBondLength / m.ModeBondLengthWithoutAbbreviations;
                if (Math.Abs(1.0f - mfactor) > 0.1)
                {
                    // need to store the size of these sgroups.
                    // Resize will mess them up
                    ArrayList sgr = m.GetChildrenOfType(Sgroup.OTYPE);
                    // Sizes are keyed by each Sgroup object, so they can be written back to the
                    // same instances afterwards.
                    Hashtable sgsize = null;
                    if (sgr != null && sgr.Count > 0)
                    {
                        sgsize = new Hashtable();
                        foreach (Sgroup s in sgr)
                            sgsize.Add(s, s.Size);
                    }
                    else
                        sgr = null;


                    // The same factor is used on both axes, so the proportions of the structure
                    // are kept.
                    m.Resize(0, 0, mfactor, mfactor);


                    if (sgsize != null)
                    {
                        // Each saved size comes back boxed from the Hashtable and is unboxed with
                        // an int cast.
                        foreach (Sgroup s in sgsize.Keys)
                            s.Size = (int)sgsize[s];
                    }
                }
            }
        }
        /// <summary>
        /// If mio is null, a default MoleculeIO is created. Parse exceptions reach the caller.
        /// </summary>
        Molecule ReadChimeString(string s)
        {
            if (null == mio)
            {
                mio = new MoleculeIO();
            }
            return mio.ReadMoleculeFromChimeString(s);
        }

        /// <summary>
        /// Any exception while reading a Molfile string becomes a null result, which DataToMolecule
        /// turns into an empty Molecule.
        /// </summary>
        Molecule ReadMolfileString(string s)
        {
            Molecule mol = null;
            try
            {
                if (null == mio)
                {
                    mio = new MoleculeIO();
                }
                mol = mio.ReadMoleculeFromString(s);
            }
            catch
            {
                mol = null;
            }
            return mol;
        }

        /// <summary>
        /// Any exception while parsing SMILES becomes a null result.
        /// </summary>
        Molecule ReadSmilesString(string s)
        {
            Molecule mol = null;
            try
            {
                if (null == mio)
                {
                    mio = new MoleculeIO();
                }
                mol = mio.ReadMoleculeFromSmilesString(s);
            }
            catch
            {
                mol = null;
            }
            return mol;
        }

        /// <summary>
        /// Any exception while resolving the IUPAC name becomes a null result.
        /// </summary>
        Molecule ReadIUPACName(string s)
        {
            Molecule mol = null;
            try
            {
                if (null == mio)
                {
                    mio = new MoleculeIO();
                }
                mol = mio.ReadMoleculeFromIUPACName(s);
            }
            catch
            {
                mol = null;
            }
            return mol;
        }

        /// <summary>
        /// Uses the static sketch reader, so mio plays no part here, and exceptions reach the
        /// caller.
        /// </summary>
        Molecule ReadSketchFile(byte[] b)
        {
            return MoleculeIO.ReadSkc(b);
        }
        #endregion
        #endregion
    }
}
