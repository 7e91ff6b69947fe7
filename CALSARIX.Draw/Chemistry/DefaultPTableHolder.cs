namespace CALSARIX.Draw.Chemistry
{
    /// <summary>
    /// Holds the periodic table used by the drawing code.
    /// </summary>
    public interface IPTableHolder
    {
        PTable ThePTable { get; }
    }

    internal class DefaultPTableHolderClass : IPTableHolder
    {
        /// <summary>
        /// Always returns the shared PTable.Singleton.
        /// </summary>
        public PTable ThePTable { get { return PTable.Singleton; } }
    }
}
