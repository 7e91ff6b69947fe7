using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Diagnostics.CodeAnalysis;
using System.Drawing;

namespace CALSARIX.Draw.Editor.Facade
{
    /// <summary>
    /// Every wrapper delegates to a single ChemGraphicsObject; equality and hashing follow that
    /// object, not the wrapper.
    /// </summary>
    [EditorBrowsable(EditorBrowsableState.Always)]
    public abstract class ApiObject
    {
        /// <summary>
        /// This is readonly, so a wrapper stays bound to one object for its lifetime.
        /// </summary>
        internal readonly CALSARIX.Draw.ChemGraphicsObject _chemgraphicobject;

        /// <summary>
        /// Constructor of the ApiObject Class
        /// </summary>
        /// <param name="chemgraphicobject">C# Object</param>
        protected ApiObject(object chemgraphicobject)
        {
            // The as cast gives null for any other type, and members then throw
            // NullReferenceException on first use.
            _chemgraphicobject = chemgraphicobject as CALSARIX.Draw.ChemGraphicsObject;
        }

        /// <summary>
        /// Gets the ID  
        /// </summary>
        public int ObjectId
        {
            get
            {
                return _chemgraphicobject.Id;
            }
        }

        /// <summary>
        /// Provides a way to store additional Information on the Node.
        /// </summary>
        public object Tag
        {
            get
            {
                return _chemgraphicobject.Tag;
            }
            set
            {
                _chemgraphicobject.Tag = value;
            }
        }

        /// <summary>
        /// Adds the specified child node to the node list.
        /// </summary>
        /// <param name="o">Child node to be added</param>
        public void AddChild(ApiObject o)
        {
            // A null child throws here while reading its field, before the call is made.
            _chemgraphicobject.AddChild(o._chemgraphicobject);
        }

        /// <summary>
        /// Removes the specified node from the node list.
        /// </summary>
        /// <param name="o">Child to be removed</param>
        public void RemoveChild(ApiObject o)
        {
            _chemgraphicobject.RemoveChild(o._chemgraphicobject);
        }

        /// <summary>
        /// Translates the object by Xtrans in the X axis and Ytrans in the Y axis. 
        /// The (Xtrans, Ytrans) ordered pair is the translation applied to the object. 
        /// Some exporters may ignore the Z component of the associated node 
        /// upon export.
        /// Note: No scaling either in X or in Y is applied. 
        /// </summary>
        /// <param name="xtrans">Specifies the translation in the X axis.</param>
        /// <param name="ytrans">Specifies the translation in the Y axis.</param>
        public void Translate(double xtrans, double ytrans)
        {
            _chemgraphicobject.Translate(xtrans, ytrans);
        }

        /// <summary>
        /// Scales (the Ratio value specifies the relative scaling) and translates the object in both X and Y.
        /// Note: Coordinates are triplets; some exporters may ignore the Z component of the node's vertex (ignores the vertices in 3-space)
        /// when asking objects in order to provide scaling, translation, and rotation-related support.
        /// </summary>
        /// <param name="ratio">Relative scaling to be applied uniformly in both X and Y in relationship to its origin.</param>
        public void Scale(double ratio)
        {
            _chemgraphicobject.Scale(ratio);
        }

        /// <summary>
        /// Scales the node by ratios in the X axis and the Y axis and translates the object in X and Y.
        /// Note: Coordinates are triplets; some exporters may ignore the Z component of the node's vertex (ignores the vertices in 3-space)
        /// when asking objects in order to provide scaling, translation, and rotation-related support.  
        /// </summary>
        /// <param name="originx">The X value of the relative scaling to be applied in the X axis.</param>
        /// <param name="originy">The Y value of the relative scaling to be applied in the Y axis.</param>
        /// <param name="ratiox">The X value of the relative scaling to be applied in the X axis.</param>
        /// <param name="ratioy">The Y value of the relative scaling to be applied in the Y axis.</param>
        public void Resize(double originx, double originy, double ratiox, double ratioy)
        {
            _chemgraphicobject.Resize(originx, originy, ratiox, ratioy);
        }

        /// <summary>
        /// Applies a rotation by theta of counterclockwise rotation (-1 for clockwise rotation) to the object.
        /// Note: Coordinates are triplets; some exporters may ignore the Z component of the node's vertex (ignores the vertices in 3-space)
        /// when asking objects in order to provide scaling, translation, and rotation-related support.
        /// </summary>
        /// <param name="centerOfRotation">Applied rotation the Node must be transformed by before rotation is applied.</param>
        /// <param name="theta">Rotation in degrees to be applied.</param>
        public void Rotate(PointF centerOfRotation, double theta)
        {
            _chemgraphicobject.Rotate(new CALSARIX.Draw.Utils.Point3d(
                centerOfRotation.X, centerOfRotation.Y), theta);
        }

        /// <summary>
        /// Overrides the base class .Equals() method.
        /// </summary>
        /// <param name="obj"> The specified object.</param>
        /// <returns>True if the passed-in object is an ApiObject wrapping the same
        /// underlying object, False otherwise.</returns>
        [SuppressMessage("Microsoft.Design", "CA1062:Validate arguments of public methods", MessageId = "1", Justification = "Will deal with nulls separately.")]
        public override bool Equals(object obj)
        {
            // Equality is by reference of the wrapped object, so two wrappers made separately for
            // one atom compare equal.
            if (obj == null)
            {
                return false;
            }

            if (!(obj is ApiObject))
            {
                return false;
            }
            else
            {
                // Compare the underlying objects by reference.
                return (_chemgraphicobject == ((ApiObject)obj)._chemgraphicobject);
            }
        }

        /// <summary>
        /// Overrides the base class .GetHasCode() method.
        /// </summary>
        /// <returns>Returns the object's hash code.</returns>
        public override int GetHashCode()
        {
            // The hash follows the wrapped object so it stays consistent with Equals; a wrapper
            // with null throws here.
            return _chemgraphicobject.GetHashCode();
        }

        #region Constructors

        /// <summary>
        /// Constructor to be used internally from the EditorModule.
        /// This constructor does not create an CALSARIX.Draw.ChemGraphicsObject.
        /// Deriving class must use their respective internal constructors.
        /// </summary>
        protected ApiObject()
        {
        }
        #endregion

        internal ReadOnlyCollection<ApiFragment> _Fragments
        {
            get
            {
                // New wrappers are created on every read, so compare them with Equals and not by
                // reference.
                ArrayList arr = _chemgraphicobject.GetChildrenOfType(CALSARIX.Draw.Chemistry.Fragment.OTYPE);
                List<ApiFragment> fgs = new List<ApiFragment>();
                if (arr != null && arr.Count > 0)
                {
                    foreach (object o in arr)
                    {
                        ApiFragment fg = new ApiFragment((CALSARIX.Draw.Chemistry.Fragment)o);
                        fgs.Add(fg);
                    }
                }
                // An empty or null child list gives an empty collection, never null.
                return fgs.AsReadOnly();
            }
        }

        /// <summary>
        /// Returns the parent fragment
        /// </summary>
        public ApiFragment ParentFragment
        {
            get
            {
                // When no parent fragment exists, this returns null.
                object parent = _chemgraphicobject.GetParent(
                    CALSARIX.Draw.Chemistry.Fragment.OTYPE);
                if (parent == null)
                {
                    return null;
                }
                return
                  new ApiFragment((CALSARIX.Draw.Chemistry.Fragment)parent);
            }
        }

        internal ReadOnlyCollection<ApiAtom> _Atoms
        {
            get
            {
                // Atoms are found with the same child-type lookup as the fragments, with a fresh
                // wrapper for each read.
                ArrayList arr = _chemgraphicobject.GetChildrenOfType(CALSARIX.Draw.Chemistry.Atom.OTYPE);
                List<ApiAtom> fgs = new List<ApiAtom>();
                if (arr != null && arr.Count > 0)
                {
                    foreach (object o in arr)
                    {
                        ApiAtom fg = new ApiAtom((CALSARIX.Draw.Chemistry.Atom)o);
                        fgs.Add(fg);
                    }
                }
                return fgs.AsReadOnly();
            }
        }

        internal ReadOnlyCollection<ApiBond> _Bonds
        {
            get
            {
                // Bonds follow the same pattern; a missing list gives an empty collection.
                ArrayList arr = _chemgraphicobject.GetChildrenOfType(CALSARIX.Draw.Chemistry.Bond.OTYPE);
                List<ApiBond> fgs = new List<ApiBond>();
                if (arr != null && arr.Count > 0)
                {
                    foreach (object o in arr)
                    {
                        ApiBond fg = new ApiBond((CALSARIX.Draw.Chemistry.Bond)o);
                        fgs.Add(fg);
                    }
                }
                return fgs.AsReadOnly();
            }
        }
    }
}
