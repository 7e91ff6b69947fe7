using System.Collections;

namespace CALSARIX.Draw.Utils
{
    /// <summary>
    /// The purpose of this class is to carry utility functions for vector based
    /// classes.  To lighten them up and to organize the code.
    /// </summary>
    [System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
    public class VectorUtil
    {

        /// <summary>
        /// Returns the point at the given index.  If the entry is still the
        /// string form left by the XML deserializer, it is parsed and the
        /// list entry is replaced by the parsed point.
        /// </summary>
        /// <param name="v"></param>
        /// <param name="index"></param>
        /// <returns></returns>
        public static Point3d GetPoint3dFromArrayList(ArrayList v, int index)
        {
            // An index outside the list throws ArgumentOutOfRangeException.
            object o = v[index];
            if (o is string)
            {
                o = Point3d.FromString((string)o);
                // Storing the parsed point back lets later reads of this entry skip parsing, and
                // it changes the caller's list.
                v[index] = o;
            }
            // An entry that is neither a string nor a Point3d throws InvalidCastException here.
            return (Point3d)o;
        }

        /// <summary>
        /// Returns the integer at the given index.  The XML deserializer
        /// hands over the string form of the value; in that case it is parsed
        /// and the list entry is replaced by the parsed integer.
        /// </summary>
        /// <param name="v"></param>
        /// <param name="index"></param>
        /// <returns></returns>
        public static int GetIntFromArrayList(ArrayList v, int index)
        {
            object o = v[index];
            if (o is string)
            {
                // Text that is not an integer throws FormatException, and a value beyond the int
                // range throws OverflowException.
                o = int.Parse((string)o);
                v[index] = o;
            }
            return (int)o;
        }
    }
}
