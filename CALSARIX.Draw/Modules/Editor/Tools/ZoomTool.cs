/*
 * Zooms and pans the editor canvas. A left click that moves no more than six pixels calls ZoomIn
 * with the release point, or ZoomOut while Shift is held. A left drag pans by shifting the
 * MatrixHelper's ControlOrigin or, when there is none, the CenterOfDisplay, and a right click
 * opens a menu of zoom commands. Zoom commands go through a ZoomAction that is fetched from the
 * editor on first need and cached in za. The Pressed flag links a press to the drags and release
 * that follow it. The cursor shows the mode: zoom-in normally, zoom-out after Shift goes down, and
 * a hand while panning.
 */
using System.Reflection;
using System.ComponentModel;
using System.Windows.Forms;
using System.Drawing;
using System.IO;
using CALSARIX.Draw.Modules.Editor.Actions;
using CALSARIX.Draw.Chemistry;
using CALSARIX.Draw.Utils;
using CALSARIX.Draw.Nodes;
using CALSARIX.Draw.Rendering;
using CALSARIX.Draw.Modules;

namespace CALSARIX.Draw.Modules.Editor.Tools
{
	/// <summary>
	/// The tool takes charge of zooming and panning the canvas.
	/// </summary>
	[EditorBrowsable(EditorBrowsableState.Never)]
	public class ZoomTool : EditorTool
	{
		internal const double ZoomMultiplier = 1.1892071150027210666;

		private ContextMenuStrip contextMenu;
		private ToolStripMenuItem ZoomInItem;
		private ToolStripMenuItem ZoomOutItem;
		private ToolStripMenuItem Zoom100Item;
		private ToolStripMenuItem ZoomPageWidthItem;
		private ToolStripMenuItem ZoomWholePageItem;
		private ZoomAction za;
		private Cursor ZoomInCursor;
		private Cursor ZoomOutCursor;
		private Cursor PanCursor;
		/// <summary>
		/// Pixel position of the last left press; a release counts as a zoom click only if it lies
		/// within six pixels of it.
		/// </summary>
		private int pressedx;
		private int pressedy;
		/// <summary>
		/// Mouse position at the previous press or drag event, so that each drag step pans by only
		/// the movement since then.
		/// </summary>
		private int lastx;
		private int lasty;
		private int draggedx;
		private int draggedy;
		private double startcenterx;
		private double startcentery;
		/// <summary>
		/// Set by any press and cleared by the next release; drags pan only while it is set.
		/// </summary>
		private bool Pressed;
		private const int edgewidth = 2;

		/// <summary>
		/// The constructor initializes the context menu.
		/// The context menu (initially always zoom out,zoom in,actual,full,whole).
		/// </summary>
		public ZoomTool(GenericEditorModule editor, Widget w)
			: base(editor,w)
		{
			// ZoomTool_Click matches menu items by reference, so these fields must stay the items
			// that were added.
			contextMenu = new ContextMenuStrip();  
			contextMenu.ItemClicked += new ToolStripItemClickedEventHandler(ZoomTool_Click);
			ZoomInItem = new ToolStripMenuItem("Zoom In");
			ZoomOutItem = new ToolStripMenuItem("Zoom Out");
			Zoom100Item = new ToolStripMenuItem("Actual Size");
			ZoomPageWidthItem = new ToolStripMenuItem("Page Width");
			ZoomWholePageItem = new ToolStripMenuItem("Whole Page");

			contextMenu.Items.Add(ZoomOutItem);
			contextMenu.Items.Add(ZoomInItem);
			contextMenu.Items.Add(Zoom100Item);
			contextMenu.Items.Add(ZoomPageWidthItem);
			contextMenu.Items.Add(ZoomWholePageItem);
		}

		protected override void Dispose(bool disposing)
		{
			if (disposing && contextMenu != null)
			{
				contextMenu.Dispose();
				contextMenu = null;
			}
			base.Dispose(disposing);
		}
		private void ZoomTool_Click(object sender, ToolStripItemClickedEventArgs e)
		{
			// The ZoomAction is looked up once and then reused; if the editor has none, menu
			// clicks do nothing.
			if(za == null)
			{
				za = this.Editor.GetAction(typeof(ZoomAction),true) as ZoomAction;
			}
			if (za != null)
			{
				if(e.ClickedItem == ZoomInItem)
				{
					za.ZoomIn();
				}
				else if(e.ClickedItem == ZoomOutItem)
				{
					za.ZoomOut();
				}
				else if(e.ClickedItem == Zoom100Item)
				{
					za.Zoom100Percent();
				}
				else if(e.ClickedItem == ZoomPageWidthItem)
				{
					za.ZoomPageWidth();
				}
				else if(e.ClickedItem == ZoomWholePageItem)
				{
					za.ZoomWholePage();
				}
				// After any menu command the renderer contents are updated and its parent control
				// is repainted.
				Editor.Renderer.UpdateContents();
				Editor.Renderer.ParentComponent.Refresh();
			}
		}
		/// <summary>
		/// This function initializes this tool. This initializes the cursors.
		/// Then it sets the cursor of the GenericEditorModule.
		/// </summary>
		public override bool Init()
		{
			// Cursors are loaded from embedded resources only on the first Init; later calls reuse
			// them.
			if (ZoomInCursor == null)
			{
				Assembly assembly = Assembly.GetExecutingAssembly();
				//Making cursors.
				Stream strm = assembly.GetManifestResourceStream("CALSARIX.Draw.Editor.ZoomIn.cur");
				ZoomInCursor = new Cursor(strm);

				strm = assembly.GetManifestResourceStream("CALSARIX.Draw.Editor.ZoomOut.cur");
				ZoomOutCursor = new Cursor(strm);

				strm = assembly.GetManifestResourceStream("CALSARIX.Draw.Editor.PanHand.cur");
				PanCursor = new Cursor(strm);
			}
			GenericEditor.EditorCursor = ZoomInCursor;
			return true;
		}
		/// <summary>
		/// This function restores the default cursor.
		/// </summary>
		public override void CleanUp()
		{
			this.Editor.EditorCursor = Cursors.Default;
		}

		/// <summary>
		/// The CanvasObject overloads forward to the Canvas versions, passing the object's canvas.
		/// </summary>
		public override bool MousePressed(MouseEventArgs e, CanvasObject canvasObject)
		{
			return MousePressed(e,canvasObject.TheCanvas);
		}
		public override bool MouseReleased(MouseEventArgs e, CanvasObject canvasObject)
		{
			return MouseReleased(e,canvasObject.TheCanvas);
		}
		public override bool MouseDragged(MouseEventArgs e, CanvasObject canvasObject)
		{
			return MouseDragged(e,canvasObject.TheCanvas);
		}
					
		/// <summary>
		/// MouseMoved will set the cursor.
		/// </summary>
		public override bool MouseMoved(MouseEventArgs e, Canvas canvas)
		{
			// Each mouse move resets the cursor to zoom-in.
			GenericEditor.EditorCursor = ZoomInCursor;
			return true;
		}

		/// <summary>
		/// When the mouse is pressed, the context menu is shown if it is a right click.
		/// For a left click, the state changes so that we can drag the view.
		/// </summary>
		public override bool MousePressed(MouseEventArgs e, Canvas canvas)
		{
			// Pressed is set for a right click too; the next release then clears it without
			// zooming, because the button is not Left.
			Pressed = true;
			if (e.Button == MouseButtons.Right) 
			{
				//Show the context menu with actions.
				contextMenu.Show(Editor.ScrollableMoleculeRendererContainer, new Point(e.X, e.Y));
			}
			else 
			{
				// A left press records the start point for the drag test and the base point for
				// incremental panning.
				lastx = pressedx = draggedx = e.X;
				lasty = pressedy = draggedy = e.Y;
				Point3d pd = canvas.CenterOfDisplay;

				startcenterx = (double)pd.x;
				startcentery = (double)pd.y;
			}
			return false;
		}

		/// <summary>
		/// Dragging with the left button pans the view.
		/// </summary>
		public override bool MouseDragged(MouseEventArgs e, Canvas canvas)
		{
			if (Pressed && (e.Button == MouseButtons.Left))
			{
				// The pixel movement since the last event is converted to object units and the
				// view is shifted the opposite way, so the content follows the pointer. For
				// example, if the mouse moves right by 5 object units, the center's x drops by 5.
				double dx = canvas.objectx((float)e.X) - canvas.objectx((float)lastx);
				double dy = canvas.objecty((float)e.Y) - canvas.objecty((float)lasty);
				if (canvas.MatrixHelper != null)
				{
					PointF origin = canvas.MatrixHelper.ControlOrigin;
					origin.X -= (float)dx;
					origin.Y -= (float)dy;
					canvas.MatrixHelper.ControlOrigin = origin;
				}
				else
				{
					Point3d newcenter = new Point3d(canvas.CenterOfDisplay.x - dx, canvas.CenterOfDisplay.y -dy);
					canvas.CenterOfDisplay = newcenter;
				}
				lastx=e.X;
				lasty=e.Y;
				if (Editor.EditorCursor != PanCursor)
					Editor.EditorCursor = PanCursor;
				GenericEditor.RefreshRulers();
				return true;
			}
			return false;
		}
		/// <summary>
		/// Check if a two points on the mouse are far away to be a drag.
		/// </summary>
		private bool realdrag(int x,int y,int x2,int y2)
		{
			// The squared pixel distance must exceed 36, that is, more than six pixels. Going from
			// (0,0) to (4,4) gives 32 and counts as a click, while (0,0) to (5,4) gives 41 and
			// counts as a drag.
			return ((x2-x)*(x2-x)+(y2-y)*(y2-y)) > 36;
		}
		/// <summary>
		/// When the mouse is released without a real drag, zoom at the clicked point.
		/// </summary>
		public override bool MouseReleased(MouseEventArgs e, Canvas canvas)
		{
			if(Pressed)
			{
				Pressed = false;
				MoleculeRenderer renderer = (MoleculeRenderer)canvas;

				// Restores the zoom-in cursor after a pan.
				Cursor cursor=ZoomInCursor;
				if(Editor.EditorCursor != cursor)
				{
					Editor.EditorCursor = cursor;
				}

				if((e.Button == MouseButtons.Left) && (!(realdrag(pressedx,pressedy,e.X,e.Y))))
				{
					if(za == null)
					{
						za = this.Editor.GetAction(typeof(ZoomAction),true) as ZoomAction;
					}
					if (za != null)
					{
						// The Shift state is read when the button is released, and the release
						// position is passed to the zoom call.
						if ((Control.ModifierKeys & Keys.Shift) == 0)
						{
							// zoom in unless shift is held
							za.ZoomIn(e.X,e.Y);
						}
						else
						{
							za.ZoomOut(e.X,e.Y);
						}
						// Only this path reports the release as handled.
						return true;
					}
				}
			}
			return false;						
		}

		public override bool KeyDown(KeyEventArgs e, CanvasObject canvasObj)
		{
			Canvas canvas = canvasObj.TheCanvas;
			if(canvas != null)
			{
				return KeyDown(e,canvas);
			}
			// Without a canvas the key goes to the base handling.
			return base.KeyDown(e,canvasObj);
		}
		public override bool KeyDown(KeyEventArgs e, Canvas canvas)
		{
			if (e.KeyCode == Keys.ShiftKey)
			{
				// Shift switches to the zoom-out cursor only from the zoom-in cursor, so the hand
				// cursor stays during a pan.
				if (Editor.EditorCursor == ZoomInCursor)
					Editor.EditorCursor = ZoomOutCursor;
			}
			// Every key, Shift included, is then offered to the editor's arrow-key movement, and
			// to the base tool if the editor does not handle it.
			return Editor.MoveWithArrowKey(e, canvas) || base.KeyDown(e, canvas);
		}

		public override bool KeyUp(KeyEventArgs e, CanvasObject o)
		{
			return KeyUp(e,o.TheCanvas);
		}
		public override bool KeyUp(KeyEventArgs e, Canvas canvas)
		{
			if(e.KeyCode == Keys.ShiftKey)
			{
				// Releasing Shift always restores the zoom-in cursor, and the key is never
				// reported as handled.
				Editor.EditorCursor = ZoomInCursor;
			}			
			return false;
		}
		public override bool KeyPressed(KeyPressEventArgs e, Canvas canvas)
		{
			MoleculeRenderer renderer = (MoleculeRenderer)canvas;
			if(za == null)
			{
				za = this.Editor.GetAction(typeof(ZoomAction),true) as ZoomAction;
			}
			if(za == null)
			{
				return false;
			}
			// '+' or 'i' zooms in, '-' or 'o' zooms out, and '=' shows actual size. Any other
			// character, or a missing ZoomAction, returns false.
			if((e.KeyChar == '+') || (e.KeyChar == 'i'))
			{
				za.ZoomIn();
				return true;
			}
			if((e.KeyChar == '-') || (e.KeyChar == 'o'))
			{
				za.ZoomOut();
				return true;
			}
			if(e.KeyChar == '=')
			{
				za.ZoomActualSize(); 
				return true;
			}
			return false;
		}

		public override bool KeyPressed(KeyPressEventArgs e, CanvasObject canvasObject) 
		{
			return KeyPressed(e,canvasObject.TheCanvas);
		}

		public override NodeProperty[] HandledObjectTypes
		{
			// Returns NoObjectsHandled, since the tool works on the view rather than on any object
			// type.
			get { return NoObjectsHandled; }
		}
	}
}
