using System.ComponentModel;

namespace CALSARIX.Draw.Chemistry.IO
{
    /// <summary>
    /// Common base of the line readers over a char array (MolCharArrayReader) and a byte array
    /// (MolByteArrayReader), which hold the implementations. The molfile readers work through it.
    /// </summary>
    [EditorBrowsable(EditorBrowsableState.Never)]
    public abstract class MolGenericArrayReader
    {
        /// <summary>Length of the current line without its line break.</summary>
        protected internal int CurLineLen;
        /// <summary>Continuation char at the end of a line ('-' in V3000 files), or '\0' for none.</summary>
        protected internal char LineWrapChar;
        /// <summary>Chars to skip at the start of a continued line (the "M  V30 " prefix).</summary>
        protected internal int WrapSkipAmount;
        /// <summary>Upper-cased keyword of the last KEY=value pair read by ParseFreeFormString.</summary>
        protected internal string LastKeyWordParsed;

        public abstract string CurLineAsString { get; }
        public abstract int FreeFormParseOffset { set; }
        protected internal abstract void CheckForLineWrapChar(char wrapChar);
        public abstract void ResetFreeFormParsePos();
        public abstract void Close();
        public abstract bool AdvanceToNextLine();
        public abstract string GetCurLineSubString(int offset, int len);
        public abstract string GetCurLineSubString(int offset);
        public abstract int FastMolfile3Int(int start);
        public abstract int FastMolfile3Int(int start, int defaultvalue);
        public abstract int ParseInteger(int start, int len);
        public abstract double Parse10dot4Double(int start);
        protected internal abstract bool EatLeadingSpace();
        public abstract int ParseFreeFormInteger();
        public abstract double ParseFreeFormReal();
        public abstract string ParseFreeFormString(bool bNotKeywordValuePair, out bool ateof);
        public abstract bool ParseFixedLengthStringAndCheck(int numCharsToRead, string internStrToMatch);

        /// <summary>Sets the continuation char and the prefix length skipped on continued lines.</summary>
        internal void SetLineWrap(char wrapChar, int skipAmount)
        {
            LineWrapChar = wrapChar;
            WrapSkipAmount = skipAmount;
        }
    }
}
