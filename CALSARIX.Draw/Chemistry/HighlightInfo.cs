/*
 * Keeps a collection node's COLOR property and a parsed System.Drawing.Color field in step.
 * SetProperty and RemoveProperty update the field before passing the call to the base class, so
 * HighlightColor follows the stored property. Both constructors give the same Name and SubName,
 * and the node is kept alive when it loses children.
 */
using CALSARIX.Draw.Nodes;
using System.ComponentModel;

namespace CALSARIX.Draw.Chemistry
{
    /// <summary>
    /// Highlight info
    /// </summary>
    [EditorBrowsable(EditorBrowsableState.Never)]
    public class HighlightInfo : Collection
    {
        #region extra member vars
        public static NodeProperty OTYPE = NodeProperty.Create("highlight info");
        public static NodeProperty COLOR = NodeProperty.Create("highlight color");
        /// <summary>
        /// Parsed form of the COLOR property, reset to Empty when COLOR is removed or set to a
        /// null, non-string or empty value.
        /// </summary>
        public System.Drawing.Color HighlightColor = System.Drawing.Color.Empty;
        #endregion

        #region Ctors
        /* typed ctor */
        public HighlightInfo(NodeProperty type) : base(type)
        {
            Name = "MDLV30";
            SubName = "HILITE";
        }

        /// <summary>
        /// Ctors
        /// </summary>
        //----------------------------------
        public HighlightInfo()
            : base(OTYPE)
        {
            Name = "MDLV30";
            SubName = "HILITE";
        }
        #endregion



        #region overrideables
        /// <summary>
        /// clone
        /// </summary>
        //----------------------------------
        public override object Clone()
        {
            HighlightInfo cad = new HighlightInfo();
            cad.CopyProperties(this);
            return cad;
        }

        /// <summary>
        /// override set property
        /// </summary>
        //----------------------------------
        public override void SetProperty(NodeProperty propertyName, object newPropertyValue)
        {
            if (propertyName == COLOR)
            {
                // Only a non-empty string goes to StringToColor; any other value clears the field,
                // while the raw value is still stored by the base call below.
                if(newPropertyValue != null && newPropertyValue is string && (newPropertyValue as string).Length > 0)
                {
                    string colorString = newPropertyValue as string;
                    HighlightColor = CALSARIX.Draw.Utils.DrawUtil.StringToColor(colorString);
                }
                else
                {
                    HighlightColor = System.Drawing.Color.Empty;
                }
            }
            // Runs for every property, COLOR included, so the node's property store keeps the raw
            // value beside the parsed field.
            base.SetProperty(propertyName, newPropertyValue);
        }

        /// <summary>
        /// override remove property
        /// </summary>
        //----------------------------------
        public override void RemoveProperty(
            NodeProperty propertyName)
        {
            if (propertyName == COLOR)
                HighlightColor = System.Drawing.Color.Empty;
            base.RemoveProperty(propertyName);
        }

        /// <summary>
        /// This object cannot lose all its kids...
        /// </summary>
        //----------------------------------
        public override bool LostWillToLiveAfterLosingChild(
            Node lostChild)
        {
            // Returning false keeps this node in the tree even after its last child is removed.
            return false;
        }
        #endregion
    }
}
