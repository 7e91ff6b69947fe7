/*
 * Read-only result record that pairs a long id with a success flag and an output string. Each
 * constructor sets the values it is given and defaults the rest to -1, false and an empty string.
 * Nothing in the class changes the values after construction, and it exposes them only through
 * getters. ToString puts the flag in angle brackets before the output.
 */
using System;
using System.ComponentModel;

namespace CALSARIX.Cheshire
{
    [Serializable]
    [Browsable(false)]
    [EditorBrowsable(EditorBrowsableState.Never)]
    [Obsolete]
    public sealed class CheshReturnObject
    {
        /// <summary>
        /// Set to -1 only by the parameterless constructor; every other constructor stores the
        /// caller's id unchanged.
        /// </summary>
        long cCatId;
        bool success;
        string outputString;

        [Obsolete]
        [Browsable(false)]
        [EditorBrowsable(EditorBrowsableState.Never)]
        public CheshReturnObject()
        {
            cCatId = -1;
            success = false;
            outputString = "";
        }

        [Obsolete]
        [Browsable(false)]
        [EditorBrowsable(EditorBrowsableState.Never)]
        public CheshReturnObject(long id)
        {
            cCatId = id;
            success = false;
            outputString = "";
        }

        [Obsolete]
        [Browsable(false)]
        [EditorBrowsable(EditorBrowsableState.Never)]
        public CheshReturnObject(long id, bool isSuccess)
        {
            cCatId = id;
            success = isSuccess;
            outputString = "";
        }

        [Obsolete]
        [Browsable(false)]
        [EditorBrowsable(EditorBrowsableState.Never)]
        public CheshReturnObject(long id, bool success, string output)
        {
            // This is the only constructor that takes output, so passing null here leaves
            // OutputString null, while the other constructors use an empty string.
            cCatId = id;
            this.success = success;
            outputString = output;
        }

        [Obsolete]
        [Browsable(false)]
        [EditorBrowsable(EditorBrowsableState.Never)]
        public long Id
        {
            get { return cCatId; }
        }

        [Obsolete]
        [Browsable(false)]
        [EditorBrowsable(EditorBrowsableState.Never)]
        public bool Success
        {
            get { return success; }
        }

        [Obsolete]
        [Browsable(false)]
        [EditorBrowsable(EditorBrowsableState.Never)]
        public string OutputString
        {
            get { return outputString; }
        }

        [Obsolete]
        [Browsable(false)]
        [EditorBrowsable(EditorBrowsableState.Never)]
        public override string ToString()
        {
            // Example: success true with output "done" gives "<true> : done"; a null output adds
            // nothing after the separator.
            return (success ? "<true> : " : "<false> : ") + outputString;
        }
    }
}
