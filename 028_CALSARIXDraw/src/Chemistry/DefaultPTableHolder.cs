namespace CALSARIX.Draw.Chemistry
{
    /// <summary>
    /// Holds the periodic table used by the drawing code.
    /// </summary>
    public class IPTableHolder
    {
        public virtual PTable ThePTable { get; protected internal set;}
    }

    internal class DefaultPTableHolderClass : IPTableHolder
    {
        /// <summary>
        /// Always returns the shared PTable.Singleton. The setter discards any value assigned.
        /// </summary>
        public override PTable ThePTable { get { return PTable.Singleton; } protected internal set { } }
    }
}
