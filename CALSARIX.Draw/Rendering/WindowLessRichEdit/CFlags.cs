/*
 * Keeps a 32-bit word of bit flags that callers set, clear and test by mask.
 */
using System.ComponentModel;

namespace CALSARIX.Draw.Rendering.WindowLessRichEdit
{
    #region WindowLessRichEditHelpers
    [EditorBrowsable(EditorBrowsableState.Never)]
    public class CFlags
    {
        protected uint m_flags;

        #region Constructors
        public CFlags()
        {
            // Clearing every bit leaves the flags at zero.
            CleanFlags(uint.MaxValue);
        }

        public CFlags(uint val)
        {
            m_flags = val;
        }
        #endregion // Constructors

        #region Properties
        public uint Value
        {
            get { return m_flags; }
            set { m_flags = value; }
        }
        #endregion

        #region Methods

        public void SetFlags(uint flags)
        {
            m_flags |= flags;
        }

        public void CleanFlags(uint flags)
        {
            // Clears only the masked bits, so 0b1011 with mask 0b0011 becomes 0b1000.
            m_flags &= ~flags;
        }

        public uint IsFlags(uint flags)
        {
            // Returns the masked bits, not a bool: nonzero means at least one requested flag is
            // set.
            return m_flags & flags;
        }

        #endregion // Methods
    }
    #endregion // WindowLessRichEdit Helpers
}
