/*
 * Parses text held in a char array line by line, reading it in place: AdvanceToNextLine finds the
 * next CR/LF-delimited line and records its start, its length and the length of its break, and
 * most readers then work on that current line at the column held in CurLineParsePos. Fixed-column
 * readers (FastMolfile3Int, ParseInteger, Parse10dot4Double) take explicit columns and leave the
 * parse column alone. Free-form readers start at CurLineParsePos, skip whitespace and move the
 * column past what they consume. When LineWrapChar is set and a line ends in it, free-form reading
 * continues on the next line at LineWrapOffset. NewCharArray must be set before any read, and
 * several string-returning members share one StringBuilder, so each result is taken from it before
 * the next call.
 */
using System;
using System.ComponentModel;
using System.Text;
namespace CALSARIX.Draw.Chemistry.IO
{
    /// <summary>
    /// Hides the type from IDE member lists; it has no effect at run time.
    /// </summary>
    [EditorBrowsable(EditorBrowsableState.Never)]
    public class MolCharArrayReader : MolGenericArrayReader
    {
        /// <summary>
        /// The whole text being read; lines are located in it by index and it is never altered
        /// here.
        /// </summary>
        protected internal char[] CharBuffer;
        /// <summary>
        /// Count of chars in CharBuffer, fixed by NewCharArray; a line offset reaching it means end
        /// of input.
        /// </summary>
        protected internal int BufLen;
        /// <summary>
        /// Index in CharBuffer where the current line begins.
        /// </summary>
        protected internal int CurLineOffset;
        /// <summary>
        /// Current line length plus its one or two break chars; AdvanceToNextLine adds it to
        /// CurLineOffset to reach the next line.
        /// </summary>
        protected internal int CurLineLenWithEOLs;
        /// <summary>
        /// Parse column relative to CurLineOffset, not an absolute index; free-form parsers convert
        /// with pos = CurLineOffset + CurLineParsePos and back again.
        /// </summary>
        protected internal int CurLineParsePos;
        /// <summary>
        /// Column at which parsing resumes on the following line when the current line ends in
        /// LineWrapChar; 0 means the current line does not wrap.
        /// </summary>
        protected internal int LineWrapOffset;
        /// <summary>
        /// Scratch builder reused by several members; each clears its Length first, so text from an
        /// earlier call is overwritten.
        /// </summary>
        private StringBuilder ReadLineStrBuf;
        public MolCharArrayReader()
        {
            // Initial capacity only; the builder grows as needed.
            ReadLineStrBuf = new StringBuilder(0x50);
        }
        /// <summary>
        /// Loads a new buffer and resets all positions. Until the first AdvanceToNextLine the
        /// current line is the entire buffer (CurLineLen equals BufLen), so callers normally
        /// advance once before reading a line.
        /// </summary>
        public virtual char[] NewCharArray
        {
            set
            {
                CharBuffer = value;
                CurLineOffset = CurLineLenWithEOLs = CurLineParsePos = LineWrapOffset = 0;
                CurLineLen = BufLen = CharBuffer.Length;
                // A zero wrap char means AdvanceToNextLine skips the wrap check.
                LineWrapChar = '\0';
            }
        }
        /// <summary>
        /// Copies the current line without its break chars, from CurLineOffset for CurLineLen
        /// chars.
        /// </summary>
        public override string CurLineAsString
        {
            get
            {
                ReadLineStrBuf.Length = 0;
                ReadLineStrBuf.Append(CharBuffer, CurLineOffset, CurLineLen);
                return ReadLineStrBuf.ToString();
            }
        }
        public virtual string CurLineSymbol
        {
            get
            {
                // A symbol is read the same way as a token ending at a space.
                return GetCurLineSymbol(' ');
            }
        }
        public virtual string CurLineNextString
        {
            get
            {
                // Reads the next double-quoted text, skipping lines that hold only whitespace.
                return GetCurLineNextString('"');
            }
        }
        public virtual string CurLineNextToken
        {
            get
            {
                return GetCurLineNextToken(' ');
            }
        }
        /// <summary>
        /// Moves to the next line and returns raw buffer text from its start through the '}' that
        /// balances the first '{', counting nesting depth. The result can span lines and keeps
        /// their break chars. For "{a{b}c}" depth goes 1, 2, 1, 0, and the slice ends after the
        /// last '}'.
        /// </summary>
        public virtual string TextInfo
        {
            get
            {
                var depth = 0;
                AdvanceToNextLine();
                // Absolute index in CharBuffer, so the slice below can cover several lines.
                var start = CurLineOffset + CurLineParsePos;
                while (CurLineOffset < BufLen)
                {
                    char c;
                    if (CurLineParsePos < CurLineLen)
                    {
                        c = CharBuffer[CurLineOffset + CurLineParsePos++];
                    }
                    else
                    {
                        // Reading goes on into the next line when this one is used up; the slice
                        // still includes the break chars in between.
                        AdvanceToNextLine();
                        c = CharBuffer[CurLineOffset + CurLineParsePos++];
                    }
                    if (c == '{')
                    {
                        depth++;
                    }
                    if (c == '}' && --depth == 0)
                    {
                        break;
                    }
                }
                // The length runs to the char just consumed, so the closing '}' is included.
                return new string(CharBuffer, start, CurLineOffset + CurLineParsePos - start);
            }
        }
        /// <summary>
        /// Reads a brace-nested block in three phases and returns one piece of text from inside it.
        /// First it consumes chars until a '}' brings depth back to 1, closing the first inner
        /// group of the outer block. It then moves two lines down and returns what follows the
        /// first space seen once two backslashes have been counted. Last it consumes up to the '}'
        /// that closes the outer block, leaving the parse column after it.
        /// </summary>
        public virtual string FieldText
        {
            get
            {
                var depth = 0;
                var backslashCount = 0;
                string result = null;
                while (CurLineOffset < BufLen)
                {
                    char c;
                    if (CurLineParsePos < CurLineLen)
                    {
                        c = CharBuffer[CurLineOffset + CurLineParsePos++];
                    }
                    else
                    {
                        AdvanceToNextLine();
                        c = CharBuffer[CurLineOffset + CurLineParsePos++];
                    }
                    if (c == '{')
                    {
                        depth++;
                    }
                    // For "{{x}" depth goes 1, 2, then 1 at the '}', ending this phase with the
                    // outer block still open.
                    if (c == '}' && --depth == 1)
                    {
                        break;
                    }
                }
                // After two advances the field text is read from the second line after the one
                // holding that '}'.
                AdvanceToNextLine();
                AdvanceToNextLine();
                // Only this line is scanned, so the else branch below is not reached; if no
                // qualifying space is found, the column ends at the line end and the result is
                // empty.
                while (CurLineParsePos < CurLineLen)
                {
                    char c;
                    if (CurLineParsePos < CurLineLen)
                    {
                        c = CharBuffer[CurLineOffset + CurLineParsePos++];
                    }
                    else
                    {
                        AdvanceToNextLine();
                        c = CharBuffer[CurLineOffset + CurLineParsePos++];
                    }
                    if (c == '\\')
                    {
                        backslashCount++;
                    }
                    // Stops only while the count is exactly two: in "\a\b text" the space after
                    // "\b" stops the scan and the result is "text".
                    if (c == ' ' && backslashCount == 2)
                    {
                        break;
                    }
                }
                // Taken from the parse column to the line end, so it excludes that space and the
                // line's break chars.
                result = new string(CharBuffer, CurLineOffset + CurLineParsePos, CurLineLen - CurLineParsePos);
                // depth is still 1 from the first phase, so the next unmatched '}' ends this loop.
                while (CurLineOffset < BufLen)
                {
                    char c;
                    if (CurLineParsePos < CurLineLen)
                    {
                        c = CharBuffer[CurLineOffset + CurLineParsePos++];
                    }
                    else
                    {
                        AdvanceToNextLine();
                        c = CharBuffer[CurLineOffset + CurLineParsePos++];
                    }
                    if (c == '{')
                    {
                        depth++;
                    }
                    if (c == '}' && --depth == 0)
                    {
                        break;
                    }
                }
                return result;
            }
        }
        /// <summary>
        /// Sets the column directly with no range check; later reads index from it.
        /// </summary>
        public override int FreeFormParseOffset
        {
            set
            {
                CurLineParsePos = value;
            }
        }
        /// <summary>
        /// Returns the whole buffer, not only the current line.
        /// </summary>
        public override string ToString()
        {
            try
            {
                return new string(CharBuffer);
            }
            catch (Exception)
            {
                return "Error converting char[] to string";
            }
        }
        public virtual bool Feof()
        {
            // True once AdvanceToNextLine has moved to the end of the buffer; at exactly
            // BufLen it is true.
            return CurLineOffset >= BufLen;
        }
        /// <summary>
        /// Returns the next char of the input, moving to the next line when the current one is used
        /// up. The new line's length is not checked before the read, so past the end of the buffer
        /// the array access throws and Feof has to be checked first.
        /// </summary>
        public virtual char Fgetc()
        {
            if (CurLineParsePos < CurLineLen)
            {
                return CharBuffer[CurLineOffset + CurLineParsePos++];
            }
            AdvanceToNextLine();
            return CharBuffer[CurLineOffset + CurLineParsePos++];
        }
        /// <summary>
        /// Looks at the last char of the current line; if it is the wrap char, parsing of the next
        /// line resumes at WrapSkipAmount, otherwise wrapping stops.
        /// </summary>
        protected internal override void CheckForLineWrapChar(char wrapChar)
        {
            if (CharBuffer[CurLineOffset + CurLineLen - 1] == wrapChar)
            {
                LineWrapOffset = WrapSkipAmount;
                return;
            }
            LineWrapOffset = 0;
        }
        /// <summary>
        /// Back to the first column of the current line.
        /// </summary>
        public override void ResetFreeFormParsePos()
        {
            CurLineParsePos = 0;
        }
        /// <summary>
        /// Drops the buffer and zeroes every position and the wrap char.
        /// </summary>
        public override void Close()
        {
            CharBuffer = null;
            CurLineOffset = CurLineLen = CurLineLenWithEOLs = BufLen = CurLineParsePos = LineWrapOffset = 0;
            LineWrapChar = '\0';
        }
        /// <summary>
        /// Moves CurLineOffset past the current line and its break, resets the column to 0, then
        /// scans for the next '\n' or '\r' to size the new line.
        /// </summary>
        public override bool AdvanceToNextLine()
        {
            var buffer = CharBuffer;
            var end = BufLen;
            CurLineParsePos = 0;
            // After NewCharArray the break length is 0, so the first call starts at index 0.
            CurLineOffset += CurLineLenWithEOLs;
            var endedByLineFeed = false;
            var endedByCarriageReturn = false;
            var i = CurLineOffset;
            while (i < end)
            {
                var c = buffer[i++];
                if (c == '\n')
                {
                    endedByLineFeed = true;
                    break;
                }
                if (c == '\r')
                {
                    endedByCarriageReturn = true;
                    break;
                }
            }
            // CurLineLen excludes the line-break char that ended the scan; for "AB\r\nCD" from
            // offset 0, i stops at 3 so CurLineLen is 2. When no break is found, i equals BufLen
            // and the line runs to the end of the buffer.
            CurLineLen = i - CurLineOffset - ((endedByLineFeed || endedByCarriageReturn) ? 1 : 0);
            // A following break char of the other kind completes a two-char break, so "\r\n" and
            // "\n\r" each end one line, while "\r\r" or "\n\n" leave an empty line between. For
            // "AB\r\nCD", i moves from 3 to 4, giving CurLineLenWithEOLs 4 and the next line
            // starting at "CD".
            if (i < end)
            {
                var next = buffer[i];
                if (next == '\n')
                {
                    if (endedByCarriageReturn)
                    {
                        i++;
                    }
                }
                else if (next == '\r' && endedByLineFeed)
                {
                    i++;
                }
            }
            CurLineLenWithEOLs = i - CurLineOffset;
            // The wrap state is worked out again for each new line, but only once a wrap char has
            // been set.
            if (LineWrapChar != 0)
            {
                CheckForLineWrapChar(LineWrapChar);
            }
            // Returns false once the new line starts at or past the end of the buffer, which is
            // also when Feof becomes true.
            return CurLineOffset < end;
        }
        /// <summary>
        /// Returns len chars from column offset, cut at the line end; an offset at or past the end
        /// gives an empty string. For a line "ABCDE", offset 3 with len 5 clamps len to 2 and gives
        /// "DE".
        /// </summary>
        public override string GetCurLineSubString(int offset, int len)
        {
            if (offset < CurLineLen)
            {
                var stringBuilder = ReadLineStrBuf;
                stringBuilder.Length = 0;
                if (offset + len > CurLineLen)
                {
                    len = CurLineLen - offset;
                }
                stringBuilder.Append(CharBuffer, CurLineOffset + offset, len);
                return stringBuilder.ToString();
            }
            return string.Empty;
        }
        /// <summary>
        /// Does not clear ReadLineStrBuf: it searches the text left there by the previous call,
        /// returns empty if dis is absent, and otherwise cuts the builder to disIndex - offset
        /// chars and returns that.
        /// </summary>
        public virtual string getCurLineSubString(int offset, string dis)
        {
            if (offset < CurLineLen)
            {
                var stringBuilder = ReadLineStrBuf;
                var disIndex = stringBuilder.ToString().IndexOf(dis);
                if (disIndex == -1)
                {
                    return string.Empty;
                }
                stringBuilder.Length = disIndex - offset;
                return stringBuilder.ToString();
            }
            return string.Empty;
        }
        /// <summary>
        /// The argument is the char that ends the symbol.
        /// </summary>
        public virtual string GetCurLineSymbol(int ch)
        {
            return GetCurLineNextToken(ch);
        }
        /// <summary>
        /// Skips whitespace, moving past lines that hold only whitespace and returning empty at end
        /// of input, then returns the text between the first ch and the next one on the rest of the
        /// line. For the rest "\"abc\" x" with ch '"', open is 0 and close 4, so the result is
        /// "abc" and the column advances by 5. With no opening ch, open is -1 and the text runs
        /// from the start up to the first ch.
        /// </summary>
        public virtual string GetCurLineNextString(int ch)
        {
            while (!EatLeadingSpace())
            {
                // AdvanceToNextLine leaves the column at 0, so EatLeadingSpace retries from the
                // new line's start.
                AdvanceToNextLine();
                if (Feof())
                {
                    return string.Empty;
                }
            }
            var text = new string(GetCurLineSubString(CurLineParsePos).ToCharArray());
            var open = text.IndexOf((char)ch);
            var close = text.IndexOf((char)ch, open + 1);
            // Line text stops before its break char, so the '\r' fallback only finds one while the
            // current line is the whole buffer, as after NewCharArray; otherwise a missing closing
            // ch gives an empty result with the column unchanged.
            if (close == -1)
            {
                close = text.IndexOf('\r');
                if (close == -1)
                {
                    return string.Empty;
                }
            }
            var result = new string(text.Substring(open + 1, close - (open + 1)).ToCharArray());
            // close is relative to the current parse position, so it is added on, moving past the
            // closing ch.
            CurLineParsePos += close + 1;
            return result;
        }
        /// <summary>
        /// Returns the text from the parse column up to the next ch and moves past that ch. For the
        /// rest "C1 N2" with ch ' ', end is 2, so the result is "C1" and the column advances by 3.
        /// A last token with no ch after it on the line gives an empty result and leaves the column
        /// in place.
        /// </summary>
        public virtual string GetCurLineNextToken(int ch)
        {
            while (!EatLeadingSpace())
            {
                AdvanceToNextLine();
                if (Feof())
                {
                    return string.Empty;
                }
            }
            var text = new string(GetCurLineSubString(CurLineParsePos).ToCharArray());
            var end = text.IndexOf((char)ch);
            if (end == -1)
            {
                end = text.IndexOf('\r');
                if (end == -1)
                {
                    return string.Empty;
                }
            }
            var result = new string(text.Substring(0, end).ToCharArray());
            CurLineParsePos += end + 1;
            return result;
        }
        /// <summary>
        /// Rest of the current line from column offset, without break chars; empty when offset is
        /// at or past the line end.
        /// </summary>
        public override string GetCurLineSubString(int offset)
        {
            if (offset < CurLineLen)
            {
                var stringBuilder = ReadLineStrBuf;
                stringBuilder.Length = 0;
                var len = CurLineLen - offset;
                stringBuilder.Append(CharBuffer, CurLineOffset + offset, len);
                return stringBuilder.ToString();
            }
            return string.Empty;
        }
        /// <summary>
        /// Blank positions after the first digit count as 0.
        /// </summary>
        public override int FastMolfile3Int(int start)
        {
            return FastMolfile3Int(start, 0);
        }
        /// <summary>
        /// Reads a right-aligned integer from the three columns at start. Each char minus 48 ('0')
        /// gives its digit, so a space gives -16 and '-' gives -3. Leading spaces are skipped
        /// position by position, a '-' negates the remaining digits, and a later space becomes
        /// defaultvalue. Traces: "  5" gives 5, " 12" gives 12, "-12" gives -12, " -5" gives -5, "1
        /// 2" with defaultvalue 0 gives 102, and an all-blank field gives defaultvalue. A field
        /// running past the line end gives 0, not defaultvalue.
        /// </summary>
        public override int FastMolfile3Int(int start, int defaultvalue)
        {
            if (start + 3 > CurLineLen)
            {
                return 0;
            }
            var buffer = CharBuffer;
            start += CurLineOffset;
            int hundreds = buffer[start++] - 48;
            int tens = buffer[start++] - 48;
            int units = buffer[start++] - 48;
            if (hundreds >= 0)
            {
                hundreds = ((hundreds == -16) ? defaultvalue : hundreds);
                tens = ((tens == -16) ? defaultvalue : tens);
                units = ((units == -16) ? defaultvalue : units);
                return hundreds * 100 + tens * 10 + units;
            }
            if (hundreds == -3)
            {
                return -(tens * 10 + units);
            }
            if (tens >= 0)
            {
                tens = ((tens == -16) ? defaultvalue : tens);
                units = ((units == -16) ? defaultvalue : units);
                return tens * 10 + units;
            }
            if (tens == -3)
            {
                return -units;
            }
            units = ((units == -16) ? defaultvalue : units);
            return units;
        }
        /// <summary>
        /// Builds a number from the digits in len columns from start, skipping any other char, and
        /// negates it if a '-' appears anywhere. " -42" gives -42 and "4 2" gives 42. A field past
        /// the line end gives 0. The parse column is not moved.
        /// </summary>
        public override int ParseInteger(int start, int len)
        {
            var value = 0;
            bool negative = false;
            if (start + len - 1 > CurLineLen)
            {
                return 0;
            }
            var buffer = CharBuffer;
            start += CurLineOffset;
            while (len-- > 0)
            {
                var digit = buffer[start++] - 48;
                if (digit >= 0 && digit <= 9)
                {
                    value = 10 * value + digit;
                }
                else if (digit == -3)
                {
                    negative = true;
                }
            }
            if (!negative)
            {
                return value;
            }
            return -value;
        }
        /// <summary>
        /// Reads a ten-column field laid out as five integer columns, a '.', and four decimals.
        /// When column 5 holds the point, chars are decoded as char minus 48, as in
        /// FastMolfile3Int. The integer part starts at the first column holding a digit, and a '-'
        /// in any column before it sets the sign.
        /// </summary>
        public override double Parse10dot4Double(int start)
        {
            var negative = false;
            if (start + 10 > CurLineLen)
            {
                return 0.0;
            }
            var buffer = CharBuffer;
            start += CurLineOffset;
            if (buffer[start + 5] == '.')
            {
                var digit1 = buffer[start++] - 48;
                var digit2 = buffer[start++] - 48;
                var digit3 = buffer[start++] - 48;
                var digit4 = buffer[start++] - 48;
                var digit5 = buffer[start++] - 48;
                start++;
                var decimal1 = buffer[start++] - 48;
                var decimal2 = buffer[start++] - 48;
                var decimal3 = buffer[start++] - 48;
                var decimal4 = buffer[start] - 48;
                // The four decimal columns become a fraction, e.g. "2345" gives 0.2345, added to
                // the integer part before the sign is applied.
                var fraction = (decimal1 * 1000 + decimal2 * 100 + decimal3 * 10 + decimal4) * 0.0001;
                if (digit1 >= 0)
                {
                    return digit1 * 10000 + digit2 * 1000 + digit3 * 100 + digit4 * 10 + digit5 + fraction;
                }
                // Trace for "   -1.2345": digit1 to digit3 are spaces (-16), digit4 is '-' (-3) so
                // negative is set, digit5 is 1, and the result is -(1 + 0.2345) = -1.2345.
                if (digit1 == -3)
                {
                    negative = true;
                }
                if (digit2 >= 0)
                {
                    if (negative)
                    {
                        return -(digit2 * 1000 + digit3 * 100 + digit4 * 10 + digit5 + fraction);
                    }
                    return digit2 * 1000 + digit3 * 100 + digit4 * 10 + digit5 + fraction;
                }
                if (digit2 == -3)
                {
                    negative = true;
                }
                if (digit3 >= 0)
                {
                    if (negative)
                    {
                        return -(digit3 * 100 + digit4 * 10 + digit5 + fraction);
                    }
                    return digit3 * 100 + digit4 * 10 + digit5 + fraction;
                }
                if (digit3 == -3)
                {
                    negative = true;
                }
                if (digit4 >= 0)
                {
                    if (negative)
                    {
                        return -(digit4 * 10 + digit5 + fraction);
                    }
                    return digit4 * 10 + digit5 + fraction;
                }
                if (digit4 == -3)
                {
                    negative = true;
                }
                if (digit5 >= 0)
                {
                    if (negative)
                    {
                        return -(digit5 + fraction);
                    }
                    return digit5 + fraction;
                }
                if (digit5 == -3)
                {
                    negative = true;
                }
                if (negative)
                {
                    return -fraction;
                }
                return fraction;
            }
            // Without the point at column 5 the ten chars are parsed with the invariant culture,
            // and a parse failure returns 0.0.
            var result = 0.0;
            try
            {
                result = double.Parse(new string(buffer, start, 10), System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture.NumberFormat);
            }
            catch (Exception)
            {
            }
            return result;
        }
        /// <summary>
        /// Moves the parse column past whitespace and returns true at the first other char. If only
        /// whitespace remains and the line does not wrap, it returns false and leaves
        /// CurLineParsePos unchanged on that line. On a wrapping line the trailing wrap char is
        /// skipped too, and scanning goes on in the next line from LineWrapOffset.
        /// </summary>
        protected internal override bool EatLeadingSpace()
        {
            var done = false;
            // lineEnd is one past the last char of the current line; returning false means only
            // whitespace remains and no wrap continues the line.
            var lineEnd = CurLineOffset + CurLineLen;
            var pos = CurLineParsePos;
            var buffer = CharBuffer;
            pos += CurLineOffset;
            while (!done)
            {
                var c = buffer[pos];
                if (char.IsWhiteSpace(c))
                {
                    pos++;
                }
                else if (LineWrapOffset > 0 && pos == lineEnd - 1 && c == LineWrapChar)
                {
                    pos++;
                }
                else
                {
                    done = true;
                }
                if (pos >= lineEnd)
                {
                    if (LineWrapOffset <= 0)
                    {
                        return false;
                    }
                    // Saved before advancing because AdvanceToNextLine resets the column to 0 and
                    // works out LineWrapOffset again for the new line.
                    var lineWrapOffset = LineWrapOffset;
                    AdvanceToNextLine();
                    CurLineParsePos = lineWrapOffset;
                    lineEnd = CurLineOffset + CurLineLen;
                    pos = CurLineParsePos + CurLineOffset;
                }
            }
            CurLineParsePos = pos - CurLineOffset;
            return true;
        }
        /// <summary>
        /// Reads digits from the first non-space, continuing across wrapping lines, and stops
        /// before the first other char, leaving the column on it. " -35 7" gives -35 with the
        /// column on the space before 7. A '-' anywhere among the digits negates the result, so
        /// "3-5" gives -35. Returns 0 when only whitespace remains.
        /// </summary>
        public override int ParseFreeFormInteger()
        {
            var value = 0;
            var negative = false;
            if (!EatLeadingSpace())
            {
                return 0;
            }
            var lineEnd = CurLineOffset + CurLineLen;
            var pos = CurLineParsePos;
            var buffer = CharBuffer;
            pos += CurLineOffset;
            var done = false;
            while (!done)
            {
                var c = buffer[pos++];
                if (c >= '0' && c <= '9')
                {
                    value = 10 * value + (c - '0');
                }
                else if (c == '-')
                {
                    // pos is already past c, so a '-' that is the wrap char and sits in the last
                    // two columns of a wrapping line does not set the sign.
                    if (LineWrapOffset <= 0 || pos < lineEnd - 1 || c != LineWrapChar)
                    {
                        negative = true;
                    }
                }
                else
                {
                    done = true;
                    pos--;
                }
                // Same continuation as in EatLeadingSpace; without wrapping, the line end ends the
                // number.
                if (pos >= lineEnd)
                {
                    if (LineWrapOffset > 0)
                    {
                        var lineWrapOffset = LineWrapOffset;
                        AdvanceToNextLine();
                        CurLineParsePos = lineWrapOffset;
                        lineEnd = CurLineOffset + CurLineLen;
                        pos = CurLineParsePos + CurLineOffset;
                    }
                    else
                    {
                        done = true;
                    }
                }
            }
            CurLineParsePos = pos - CurLineOffset;
            if (!negative)
            {
                return value;
            }
            return -value;
        }
        /// <summary>
        /// Reads all digits as one integer while noting where the '.' was, then scales by the count
        /// of digits after it and by any exponent. For "1.5e3" the digits give 15, the point is one
        /// column before the 'e' so decimals is 1 and the value 1.5, and the exponent 3 gives 1500.
        /// Only a lower-case 'e' starts an exponent; 'E' ends the number.
        /// </summary>
        public override double ParseFreeFormReal()
        {
            var value = 0.0;
            var negative = false;
            var pointPos = 0;
            if (!EatLeadingSpace())
            {
                return 0.0;
            }
            var lineEnd = CurLineOffset + CurLineLen;
            var pos = CurLineParsePos;
            var buffer = CharBuffer;
            pos += CurLineOffset;
            var done = false;
            var exponent = 0;
            var charsRead = 0;
            while (!done)
            {
                var c = buffer[pos++];
                charsRead++;
                if (c >= '0' && c <= '9')
                {
                    value = 10.0 * value + (c - '0');
                }
                else if (c == '-')
                {
                    if (LineWrapOffset <= 0 || pos < lineEnd - 1 || c != LineWrapChar)
                    {
                        negative = true;
                    }
                }
                else if (c == '.')
                {
                    // Absolute buffer index of the point; a point at buffer index 0 is read as no
                    // point by the check below.
                    pointPos = pos - 1;
                }
                else if (c == 'e')
                {
                    // Moves the column past the 'e', so ParseFreeFormInteger reads the exponent
                    // from there and leaves the column after it.
                    CurLineParsePos += charsRead;
                    exponent = ParseFreeFormInteger();
                    done = true;
                    pos--;
                }
                else
                {
                    done = true;
                    pos--;
                }
                if (pos >= lineEnd)
                {
                    if (LineWrapOffset > 0)
                    {
                        var lineWrapOffset = LineWrapOffset;
                        AdvanceToNextLine();
                        CurLineParsePos = lineWrapOffset;
                        lineEnd = CurLineOffset + CurLineLen;
                        pos = CurLineParsePos + CurLineOffset;
                    }
                    else
                    {
                        done = true;
                    }
                }
            }
            // For "3.25 " the point is at column 1 and the number stops at column 4, so decimals
            // is 4 - 1 - 1 = 2 and 325 becomes 3.25.
            if (pointPos != 0)
            {
                var decimals = pos - pointPos - 1;
                if (decimals > 0)
                {
                    if (decimals == 1)
                    {
                        value /= 10.0;
                    }
                    else if (decimals == 2)
                    {
                        value /= 100.0;
                    }
                    else if (decimals == 3)
                    {
                        value /= 1000.0;
                    }
                    else if (decimals == 4)
                    {
                        value /= 10000.0;
                    }
                    else if (decimals == 5)
                    {
                        value /= 100000.0;
                    }
                    else if (decimals == 6)
                    {
                        value /= 1000000.0;
                    }
                    else if (decimals == 7)
                    {
                        value /= 10000000.0;
                    }
                    else
                    {
                        // More than seven decimals: divide by 10^7, then by 10 once for each
                        // further decimal.
                        value /= 10000000.0;
                        for (var i = 0; i < decimals - 7; i++)
                        {
                            value /= 10.0;
                        }
                    }
                }
            }
            // When a nonzero exponent was read, ParseFreeFormInteger has already set the column;
            // otherwise it is set here, which for an exponent of 0 puts it back on the 'e'.
            if (exponent != 0)
            {
                value *= Math.Pow(10.0, exponent);
            }
            else
            {
                CurLineParsePos = pos - CurLineOffset;
            }
            if (!negative)
            {
                return value;
            }
            return -value;
        }
        /// <summary>
        /// Reads one free-form string. Outside quotes or brackets it stops at '(' or ')', and at
        /// '=', which either ends the string or, when bNotKeywordValuePair is false, turns the text
        /// read so far into LastKeyWordParsed and starts again on the value. It stops at whitespace
        /// only where CheckForReagentName allows; other whitespace stays in the string. ateof is
        /// true only when nothing but whitespace remains at the start.
        /// </summary>
        public override string ParseFreeFormString(bool bNotKeywordValuePair, out bool ateof)
        {
            var delim = '\0';
            ateof = false;
            if (!EatLeadingSpace())
            {
                ateof = true;
                return string.Empty;
            }
            var lineEnd = CurLineOffset + CurLineLen;
            LastKeyWordParsed = null;
            ReadLineStrBuf.Length = 0;
            var pos = CurLineParsePos;
            var buffer = CharBuffer;
            pos += CurLineOffset;
            var done = false;
            while (!done)
            {
                var c = buffer[pos++];
                switch (c)
                {
                    // A quote opens a quoted string only when no delimiter is active and is not
                    // copied; inside a quoted string a doubled quote gives one '"' while a single
                    // quote closes it. Inside brackets a quote is kept as text.
                    case '"':
                        if (delim == '"')
                        {
                            if (buffer[pos] == '"')
                            {
                                ReadLineStrBuf.Append('"');
                                pos++;
                            }
                            else
                            {
                                done = true;
                            }
                        }
                        else if (delim == '\0')
                        {
                            delim = '"';
                        }
                        else
                        {
                            ReadLineStrBuf.Append(c);
                        }
                        break;
                    // Brackets are kept in the result, and the ']' matching an opening '[' ends
                    // the string.
                    case '[':
                        if (delim == '\0')
                        {
                            ReadLineStrBuf.Append(c);
                            delim = ']';
                        }
                        else
                        {
                            ReadLineStrBuf.Append(c);
                        }
                        break;
                    case ']':
                        if (delim == ']')
                        {
                            ReadLineStrBuf.Append(c);
                            done = true;
                        }
                        else
                        {
                            ReadLineStrBuf.Append(c);
                        }
                        break;
                    default:
                        // A paren read before any other text is returned alone; after text, it is
                        // left unread for the next call.
                        if ((c == '(' || c == ')') && delim == '\0')
                        {
                            if (ReadLineStrBuf.Length == 0)
                            {
                                ReadLineStrBuf.Append(c);
                            }
                            else
                            {
                                pos--;
                            }
                            done = true;
                        }
                        else if (delim == '\0' && c == '=')
                        {
                            if (bNotKeywordValuePair)
                            {
                                done = true;
                                pos--;
                            }
                            else
                            {
                                // For "TEMP=25 C" this stores "TEMP", clears the builder and skips
                                // the spaces after '='; the value stops at the next space, since
                                // only NAME and COMMENTS keep whitespace, and "25" is returned. If
                                // only whitespace follows '=', the result is empty while ateof
                                // stays false.
                                LastKeyWordParsed = string.Intern(ReadLineStrBuf.ToString().ToUpper());
                                ReadLineStrBuf.Length = 0;
                                CurLineParsePos = pos - CurLineOffset;
                                if (!EatLeadingSpace())
                                {
                                    return string.Empty;
                                }
                                lineEnd = CurLineOffset + CurLineLen;
                                pos = CurLineParsePos + CurLineOffset;
                            }
                        }
                        else if (delim == '\0' && char.IsWhiteSpace(c) && CheckForReagentName(buffer, pos, LastKeyWordParsed))
                        {
                            done = true;
                        }
                        else if (delim != ']' || c != '-' && !char.IsWhiteSpace(c))
                        {
                            if (LineWrapOffset <= 0 || pos < lineEnd - 1 || c != LineWrapChar)
                            {
                                ReadLineStrBuf.Append(c);
                            }
                        }
                        break;
                }
                // At the line end the string ends, unless the line wraps, in which case it goes on
                // in the next line from LineWrapOffset.
                if (pos >= lineEnd)
                {
                    if (LineWrapOffset <= 0)
                    {
                        done = true;
                        continue;
                    }
                    var lineWrapOffset = LineWrapOffset;
                    AdvanceToNextLine();
                    CurLineParsePos = lineWrapOffset;
                    lineEnd = CurLineOffset + CurLineLen;
                    pos = CurLineParsePos + CurLineOffset;
                }
            }
            CurLineParsePos = pos - CurLineOffset;
            return ReadLineStrBuf.ToString();
        }
        /// <summary>
        /// Decides whether the whitespace just read ends the string by looking at the chars after
        /// it. After keyword NAME it ends only if they start with "CO"; after COMMENTS only if
        /// another whitespace char follows; after any other keyword, or none, it ends. So
        /// "NAME=Acetic acid" keeps "Acetic acid" whole, while "NAME=Water COMMENTS=x" stops at
        /// "Water". An index past the buffer end is caught, and the method then returns true.
        /// </summary>
        private bool CheckForReagentName(char[] cb, int start, string lastKeyWord)
        {
            var endsToken = true;
            try
            {
                if (lastKeyWord == "NAME")
                {
                    var pos = start;
                    if (cb[pos++] == 'C')
                    {
                        if (cb[pos++] != 'O')
                        {
                            endsToken = false;
                        }
                    }
                    else
                    {
                        endsToken = false;
                    }
                }
                else if (lastKeyWord == "COMMENTS")
                {
                    var pos = start;
                    if (!char.IsWhiteSpace(cb[pos++]))
                    {
                        endsToken = false;
                    }
                }
            }
            catch
            {
            }
            return endsToken;
        }
        /// <summary>
        /// Copies exactly numCharsToRead chars from the parse column and compares them with
        /// internStrToMatch; only a match moves the column past them. Reaching the line end first
        /// returns false with the column unchanged.
        /// </summary>
        public override bool ParseFixedLengthStringAndCheck(int numCharsToRead, string internStrToMatch)
        {
            var lineEnd = CurLineOffset + CurLineLen;
            LastKeyWordParsed = null;
            ReadLineStrBuf.Length = 0;
            var pos = CurLineParsePos;
            var buffer = CharBuffer;
            pos += CurLineOffset;
            while (numCharsToRead-- > 0)
            {
                if (pos >= lineEnd)
                {
                    return false;
                }
                var c = buffer[pos++];
                ReadLineStrBuf.Append(c);
            }
            var matched = string.Intern(ReadLineStrBuf.ToString()) == internStrToMatch;
            if (matched)
            {
                CurLineParsePos = pos - CurLineOffset;
            }
            return matched;
        }
        /// <summary>
        /// If only whitespace is left on this line, moves to the next one and reads a free-form
        /// integer there; if that line is blank too, the result is 0.
        /// </summary>
        public int GetInteger()
        {
            if (!EatLeadingSpace())
            {
                AdvanceToNextLine();
            }
            return ParseFreeFormInteger();
        }
    }
}
