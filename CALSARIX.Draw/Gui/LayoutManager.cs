/*
 * Keeps a container's children arranged by a subclass's DoLayout. Assigning Container records each
 * child's include flag and location and subscribes to the container's events, and most of those
 * events run CallLayout and then repaint. CallLayout raises doingLayout around DoLayout, so moves
 * made by layout are not recorded as a child's own location; SetIncludeInLayout restores that
 * recorded location when a control is taken out of layout. The IncludeInLayout flag can also be
 * read and written as a "key:value;" layout string.
 */
using System;
using System.Collections;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace CALSARIX.Draw.Gui
{
    /// <summary>
    /// Base class for the layout managers that position the child controls of a container.
    /// </summary>
    [System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
    [ProvideProperty("IncludeInLayout", typeof (Control))]
    [ProvideProperty("LayoutString", typeof(Control))]
    public abstract class LayoutManager:Component
    {
        #region members
        /// <summary>
        /// Set only through Container; the event handlers dereference it and expect it to be
        /// non-null.
        /// </summary>
        protected Control myContainer;

        //Hashtable of Controls/Booleans (Util.Hashtable)
        protected Hashtable _includeInLayout;

        //hashtable of Controls/Points (Util.Hashtable)
        protected Hashtable _Location;
        /// <summary>
        /// Margins kept clear around the laid-out area; see Insets for the constructor's argument
        /// order.
        /// </summary>
        protected Insets insets;

        protected string _name;
        /// <summary>
        /// True only while DoLayout runs inside CallLayout; control_LocationChanged checks it so
        /// that moves made by layout are ignored.
        /// </summary>
        protected bool doingLayout;

        /// <summary>
        /// Used both as the extender property name and as the key in the layout string.
        /// </summary>
        protected const string INCLUDE_IN_LAYOUT = "IncludeInLayout";
        #endregion
        public string Name
        {
            get
            {
                return _name;
            }
            set
            {
                _name = value;
            }
        }
        public virtual Control Container
        {
            get
            {
                return myContainer;
            }
            set
            {
                // All tracking state is replaced here. Insets go back to zero, so insets a
                // subclass set earlier, such as in GridLayoutManager's constructor, are lost once
                // a container is assigned. Every current child starts out included, with its
                // present location recorded.
                myContainer = value;

                insets = new Insets(0,0,0,0);
                _includeInLayout = new Hashtable();
                _Location = new Hashtable();
                foreach (Control childControls in myContainer.Controls)
                {
                    _includeInLayout[childControls] = true;
                    _Location[childControls] = childControls.Location;
                    childControls.LocationChanged += new
                        System.EventHandler(this.control_LocationChanged);
                }
                // Events are hooked only after the tables exist, because handlers such as
                // ControlAdded write into them.
                HookIntoContainer();
            }
        }

        [System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
        public Insets InsetValues
        {
            get
            {
                return insets;
            }
            set
            {
                insets = value;
            }
        }

        #region Container Event Hooks
        protected virtual void HookIntoContainer()
        {
            if (myContainer == null) return;
            myContainer.Layout += new LayoutEventHandler(myContainer_Layout);
            myContainer.ControlAdded += new ControlEventHandler(myContainer_ControlAdded);
            myContainer.ControlRemoved += new ControlEventHandler(myContainer_ControlRemoved);
            myContainer.DockChanged += new System.EventHandler(myContainer_DockChanged);
            myContainer.FontChanged += new System.EventHandler(myContainer_FontChanged);
            myContainer.LocationChanged += new System.EventHandler(myContainer_LocationChanged);
            myContainer.Resize += new System.EventHandler(myContainer_Resize);
            myContainer.RightToLeftChanged += new System.EventHandler(myContainer_RightToLeftChanged);
            myContainer.SizeChanged += new System.EventHandler(myContainer_SizeChanged);
            myContainer.StyleChanged += new System.EventHandler(myContainer_StyleChanged);
            myContainer.TextChanged += new System.EventHandler(myContainer_TextChanged);
            myContainer.VisibleChanged += new System.EventHandler(myContainer_VisibleChanged);
            // Disposing the container disposes this manager as well.
            myContainer.Disposed += delegate { this.Dispose(); };
        }

        private void myContainer_Layout(object sender, LayoutEventArgs e)
        {
            CallLayout();
            // Refresh repaints right after layout. One resize can raise Resize, SizeChanged and
            // Layout, so DoLayout can run several times for it.
            myContainer.Refresh();
        }

        protected virtual void myContainer_ControlAdded(object sender, ControlEventArgs e)
        {
            // The new child is recorded as included, with its location before layout, so that
            // location can be restored later.
            _includeInLayout[e.Control] = true;
            _Location[e.Control] = e.Control.Location;
            CallLayout();
            myContainer.Refresh();
            e.Control.LocationChanged += new
                System.EventHandler(this.control_LocationChanged);
            e.Control.DockChanged += new System.EventHandler(ChildControl_DockChanged);
            // Called directly so that a control added already docked is undocked at once; docking
            // would otherwise override the bounds DoLayout sets.
            ChildControl_DockChanged(e.Control, new EventArgs());
        }

        protected virtual void myContainer_ControlRemoved(object sender, ControlEventArgs e)
        {
            CallLayout();
            myContainer.Refresh();
        }

        protected virtual void myContainer_DockChanged(object sender, System.EventArgs e)
        {
            CallLayout();
            myContainer.Refresh();
        }

        protected virtual void myContainer_FontChanged(object sender, System.EventArgs e)
        {
            CallLayout();
            myContainer.Refresh();
        }

        /// <summary>
        /// Moving the container does not move its children within it, so no layout runs.
        /// </summary>
        protected virtual void myContainer_LocationChanged(object sender, System.EventArgs e)
        {
        }

        protected virtual void myContainer_Resize(object sender, System.EventArgs e)
        {
            CallLayout();
            myContainer.Refresh();
        }

        protected virtual void myContainer_RightToLeftChanged(object sender, System.EventArgs e)
        {
            CallLayout();
            myContainer.Refresh();
        }

        protected virtual void myContainer_SizeChanged(object sender, System.EventArgs e)
        {
            CallLayout();
            myContainer.Refresh();
        }

        protected virtual void myContainer_StyleChanged(object sender, System.EventArgs e)
        {
            CallLayout();
            myContainer.Refresh();
        }

        protected virtual void myContainer_TextChanged(object sender, System.EventArgs e)
        {
            CallLayout();
            myContainer.Refresh();

        }

        protected virtual void myContainer_VisibleChanged(object sender, System.EventArgs e)
        {
            CallLayout();
            myContainer.Refresh();
        }

        protected virtual void control_LocationChanged(object sender, System.EventArgs e)
        {
            // Only moves made outside layout, by the user or by calling code, update the
            // remembered location.
            if (!doingLayout)
            {
                if (sender is Control)
                {
                    Control control = (Control)sender;
                    _Location[control] = control.Location;
                }
            }
        }

        protected virtual void ChildControl_DockChanged(object sender, EventArgs e)
        {
            if (sender is Control)
            {
                Control c = (Control)sender;
                if (c.Dock != DockStyle.None)
                {
                    // Setting Dock raises DockChanged again, but Dock is then None, so the handler
                    // stops there.
                    c.Dock = DockStyle.None;
                }
            }
        }

        public virtual void CallLayout()
        {
            // The flag is set before DoLayout and cleared after it, so location events raised by
            // its SetBounds calls are ignored.
            doingLayout = true;
            DoLayout();
            doingLayout = false;
        }

        protected abstract void DoLayout();

        public bool CanExtend(Object extendee)
        {
            if (extendee is Control)
            {
                // Any Control can take the IncludeInLayout and LayoutString properties; other
                // objects cannot.
                return true; //every control can be positioned!
            }
            else
            {
                return false;
            }
        }
        #endregion
        #region ExtenderProviderMethods
        public virtual bool GetIncludeInLayout(Control c)
        {
            object o = _includeInLayout[c];
            // A control that was never recorded reads as excluded.
            if (o == null)
            {
                return false;
            }
            else
            {
                return (bool)o;
            }
        }
        public virtual void SetIncludeInLayout(Control c, bool value)
        {
            // A control that is not yet in the table just has its value stored.
            object o = _includeInLayout[c];
            if (o == null)
            {
                _includeInLayout[c] = value;
                return;
            }
            bool prevValue = (bool)o;
            if (prevValue != value)
            {
                _includeInLayout[c] = value;
                // Taking a control out of layout moves it back to the last location recorded
                // outside layout, or to its current location if none was recorded. Putting a
                // control back in only stores the flag and waits for the next layout.
                if (prevValue == true) //restore position of the control
                {
                    Point p;
                    if (_Location[c] == null)
                    {
                        p = c.Location;
                    }
                    else
                    {
                        p = (Point)_Location[c];
                    }
                    c.Location = p;
                }
            }
        }

        //General get/set Methods:
        // e.g.,"IncludeInLayout:true/false;	"
        public virtual string GetLayoutString(Control c)
        {
            if (c == null)
            {
                return string.Empty;
            }
            // For an included control the result is "IncludeInLayout:true;".
            string ret = INCLUDE_IN_LAYOUT;
            if (GetIncludeInLayout(c) == true)
            {
                ret += ":true;";
            }
            else
            {
                ret += ":false;";
            }
            return ret;

        }
        protected char[] delims = new char[] { ':', ';' };
        public virtual void SetLayoutString(Control c, string properties)
        {
            // Splitting "IncludeInLayout:false;" on both delimiters gives "IncludeInLayout",
            // "false" and an empty string. The key is matched, the value is read from the next
            // slot and the loop index skips past it. Unknown keys are ignored, and any value other
            // than lowercase "true" excludes the control.
            string[] strs = properties.Split(delims);
            int n = strs.Length;
            for (int i = 0; i < n; i++)
            {
                string key = strs[i];
                if (key == INCLUDE_IN_LAYOUT)
                {
                    string value = strs[++i];
                    if (value.Equals("true") == true)
                    {
                        SetIncludeInLayout(c, true);
                    }
                    else
                    {
                        SetIncludeInLayout(c, false);
                    }
                }
            }
        }
        #endregion
        public struct Insets
        {
            public int Left;
            public int Right;
            public int Top;
            public int Bottom;
            /// <summary>
            /// Arguments go left, right, top, bottom, so new Insets(0,10,0,25) gives Right 10 and
            /// Bottom 25.
            /// </summary>
            public Insets(int left, int right, int top, int bottom)
            {
                Left = left;
                Right = right;
                Top = top;
                Bottom = bottom;
            }
        }
    }
}
