namespace CALSARIX.Draw.Nodes
{
    /// <summary>The Node base of every CanvasObject.</summary>
    public abstract class CanvasObjectBase : Node
    {
        protected CanvasObjectBase(NodeProperty otype) : base(otype) { }

        /// <summary>Releases what a canvas object holds; called by Destroy.</summary>
        public virtual void Dispose() { }
    }
}
