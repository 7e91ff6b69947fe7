/*
 * A canvas object built from its CanvasObject children: its bounds, painting and hit tests all
 * come from the children, visited in list order.
 */
using System.Drawing;
using System.Collections;
using System.ComponentModel;

namespace CALSARIX.Draw.Rendering
{
	[EditorBrowsable(EditorBrowsableState.Never)]
    public class CanvasGroup : CanvasObject
	{
		/// <summary>
		/// Recomputed on every read. If any child has no box the group returns null, and with no
		/// children the freshly reset box is returned.
		/// </summary>
		public override BoundingBox BBox
		{
			get
			{
				ResetBoundingBox();
				ArrayList children = GetChildrenOfType(CanvasObject.OTYPE);
				if (children != null)
				{
					int count = children.Count;
					for (int i = 0; i < count; i++)
					{
						BoundingBox child_box = ((CanvasObject)children[i]).BBox;
						if (child_box == null) return null;
						boundingBox.IncorporateBoundingBox(child_box);
					}
				}
				return boundingBox;
			}
		}

		public CanvasGroup()
		{
		}

		public override void Paint(Graphics g)
		{
			ArrayList children = GetChildrenOfType(CanvasObject.OTYPE);
			if (children != null)
			{
				int count = children.Count;
				for (int i = 0; i < count; i++)
				{
					((CanvasObject)children[i]).Paint(g);
				}
			}
		}

		/// <summary>
		/// True as soon as any child reports a hit; false when there are no children.
		/// </summary>
		public override bool Intersects(double x, double y)
		{
			ArrayList children = GetChildrenOfType(CanvasObject.OTYPE);
			if (children != null)
			{
				int count = children.Count;
				for (int i = 0; i < count; i++)
				{
					if (((CanvasObject)children[i]).Intersects(x, y)) return true;
				}
			}

			return false;
		}
	}
}
