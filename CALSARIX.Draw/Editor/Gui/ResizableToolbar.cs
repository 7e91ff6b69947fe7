/*
 * A toolbar that hit-tests its items for drag feedback and rescales item icons when a resize event
 * reaches ResizeCallBack. ResizeIcons picks a scaling path for each kind of item and recurses into
 * the subitems of menu items. The static ResizeImage also serves AtomButtonItem when it paints.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using TD.SandBar;

namespace CALSARIX.Draw.Editor.Gui {
    public class ResizableToolbar : TD.SandBar.ToolBar {
        internal Guid InvariantGuid;     //is used to coordinate dragging items

        public ResizableToolbar() {
            DrawActionsButton = false;  //no need for this
            Overflow = ToolBarOverflow.AddRemove;    //support overflow button
        }

        /// <summary>
        /// Returns the first item whose button bounds contain the client point, or null when none
        /// do.
        /// </summary>
        internal ToolbarItemBase FindDropTargetClient(int x, int y) {
            //find button we are over, if any. Need this for feedback only
            Point p = new Point(x, y);
            foreach (ToolbarItemBase ti in this.Items) {
                if (ti.ButtonBounds.Contains(p)) return ti;
            }
            return null;
        }

        /// <summary>
        /// Converts screen coordinates to client coordinates before running the same search.
        /// </summary>
        internal ToolbarItemBase FindDropTargetScreen(int x, int y) {
            //find button we are over, if any. Need this for feedback only
            Point p = PointToClient(new Point(x, y));
            return this.FindDropTargetClient(p.X, p.Y);
        }

        #region Resizing
        public void ResizeCallBack(object sender, ResizeEventArgs e) {
            this.ResizeIcons(this.Items, e.Size);
        }

        protected virtual void ResizeIcons(ToolbarItemBaseCollection collection, int size) {
            foreach (ToolbarItemBase item in collection) {
                // The order of checks matters. An item implementing IResizableButton scales itself
                // even if it is also an ImageHolder. ImageHolder items scale from their held
                // full-size image. Menu buttons that keep a Bitmap in Tag are redrawn as a size by
                // size square. Any other item is only logged.
                if (item is IResizableButton) {
                    (item as IResizableButton).ResizeImage(size);
                } else if (item is ImageHolder) {
                    ResizeImage(size, item);
                } else if (item is MenuButtonItem) {
                    MenuButtonItem btn = item as MenuButtonItem;
                    if (btn.Tag is Bitmap) {
                        Bitmap bmp = btn.Tag as Bitmap;
                        Bitmap b = new Bitmap(size, size);
                        Graphics g = Graphics.FromImage(b);
                        g.DrawImage(bmp, 0, 0, size, size);
                        g.Dispose();
                        (item as MenuButtonItem).Image = b;
                    }
                } else {
                    Console.WriteLine("button is " + item.GetType());
                }
                //resize menu items and their submenus as well 
                if (item is MenuItemBase) {
                    if (((item as MenuItemBase).Items != null) && ((item as MenuItemBase).Items.Count > 0)) {
                        this.ResizeIcons((item as MenuItemBase).Items, size);
                    }
                }
            }
        }

        /// <summary>
        /// Requires an item that is both an ImageHolder and an ImageItemBase. The width uses
        /// integer math to keep the aspect ratio: size 24 on a 72 by 64 held image gives 24*72/64 =
        /// 27, with any remainder dropped.
        /// </summary>
        internal static void ResizeImage(int size, ToolbarItemBase item) {
            Bitmap i = (item as ImageHolder).HeldImage as Bitmap;
            if (i != null) {
                int imageheight = size;
                //preserve aspect ratio
                int imagewidth = imageheight * i.Width / i.Height;
                var im = new Bitmap(imagewidth, imageheight);
                Graphics g = Graphics.FromImage(im);
                g.DrawImage(i, 0, 0, imagewidth, imageheight);
                g.Dispose();
                (item as ImageItemBase).Image = im;
            } else {
                Console.Error.WriteLine("No image to scale");
            }
        }
        #endregion
    }
}
