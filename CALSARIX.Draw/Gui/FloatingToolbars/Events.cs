using System;
using System.ComponentModel;

using System.Drawing;
using CALSARIX.Draw.Editor;

namespace CALSARIX.Draw.Gui.FloatingToolbars
{
    ///<summary>
    ///generic event with data
    ///</summary>
    public class EventArgs<T> : EventArgs
    {
        private T data;
        public T Data { get { return this.data; } }
        
        public EventArgs(T data) { this.data = data; }
    }

    ///<summary>
    ///generic event with data
    ///</summary>
	public class HandledEventArgs<T> : HandledEventArgs
    {
        private T data;
        public T Data { get { return this.data; } }
        /// <summary>
        /// The initial handled state is passed to the base, so a handler can read it and change it.
        /// </summary>
        public HandledEventArgs(bool handled, T data) : base(handled) { this.data = data; }
    }

    ///<summary>
    ///event raised for a custom image scaling size
    ///</summary>
    public class CustomImageScalingSizeEventArgs : EventArgs
    {
        public CustomImageScalingSizeEventArgs()
        {
        }
    }

    ///<summary>
    ///generic event for moving rectangles by the snapmanager
    ///</summary>
    
    public sealed class MovingEventArgs : EventArgs
    {
        private Rectangle rectangle;
        ///<summary>
        /// get rectangle
        ///</summary>
        public Rectangle Rectangle 
        { 
            get
            {
                return rectangle;
            }
            // The setter is public, so a handler can replace the rectangle that is being moved.
            set
            {
                rectangle = value;
            }
        }
        public MovingEventArgs(Rectangle rect)
        {
            rectangle = rect;
        }
    }
}
