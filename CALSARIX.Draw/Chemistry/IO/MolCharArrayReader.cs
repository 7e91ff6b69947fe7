using System;
using System.ComponentModel;
using System.Text;
namespace CALSARIX.Draw.Chemistry.IO
{
    [EditorBrowsable(EditorBrowsableState.Never)]
    public class MolCharArrayReader : MolGenericArrayReader
    {
        protected internal char[] CharBuffer;
        protected internal int BufLen;
        protected internal int CurLineOffset;
        protected internal int CurLineLenWithEOLs;
        protected internal int CurLineParsePos;
        protected internal int LineWrapOffset;
        private StringBuilder ReadLineStrBuf;
        public MolCharArrayReader()
        {
            ReadLineStrBuf = new StringBuilder(0x50);
        }
        public virtual char[] NewCharArray
        {
            set
            {
                CharBuffer = value;
                // Starts parsing at the buffer start; CurLineLen covers the whole buffer until
                // AdvanceToNextLine sets up the first line.
                CurLineOffset = CurLineLenWithEOLs = CurLineParsePos = LineWrapOffset = 0;
                CurLineLen = BufLen = CharBuffer.Length;
                LineWrapChar = '\0';
            }
        }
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
                return GetCurLineSymbol(' ');
            }
        }
        public virtual string CurLineNextString
        {
            get
            {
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
        public virtual string TextInfo
        {
            get
            {
                // Counts brace depth and returns text from the start of the next line up to and
                // including the '}' that closes the first '{'.
                var num = 0;
                AdvanceToNextLine();
                var num2 = CurLineOffset + CurLineParsePos;
                // Fgetc-style reads: at a line end it moves to the next line, and the line-break
                // chars are never returned.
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
                        num++;
                    }
                    if (c == '}' && --num == 0)
                    {
                        break;
                    }
                }
                return new string(CharBuffer, num2, CurLineOffset + CurLineParsePos - num2);
            }
        }
        public virtual string FieldText
        {
            get
            {
                var num = 0;
                var num2 = 0;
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
                        num++;
                    }
                    // Stops at the '}' that brings the depth back to 1, then skips two lines
                    // before reading the field text.
                    if (c == '}' && --num == 1)
                    {
                        break;
                    }
                }
                AdvanceToNextLine();
                AdvanceToNextLine();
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
                        num2++;
                    }
                    // The field value is the rest of the line after the first space that follows
                    // the second backslash.
                    if (c == ' ' && num2 == 2)
                    {
                        break;
                    }
                }
                result = new string(CharBuffer, CurLineOffset + CurLineParsePos, CurLineLen - CurLineParsePos);
                // Then reads on to the brace that closes the outer block, so the parse position
                // ends past the whole block.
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
                        num++;
                    }
                    if (c == '}' && --num == 0)
                    {
                        break;
                    }
                }
                return result;
            }
        }
        public override int FreeFormParseOffset
        {
            set
            {
                CurLineParsePos = value;
            }
        }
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
        public virtual char Fgetc()
        {
            if (CurLineParsePos < CurLineLen)
            {
                return CharBuffer[CurLineOffset + CurLineParsePos++];
            }
            AdvanceToNextLine();
            return CharBuffer[CurLineOffset + CurLineParsePos++];
        }
        protected internal override void CheckForLineWrapChar(char wrapChar)
        {
            // Looks at the last char of the current line; a line of zero length reads the char
            // just before the line start.
            if (CharBuffer[CurLineOffset + CurLineLen - 1] == wrapChar)
            {
                // A nonzero LineWrapOffset tells the free-form parsers to go on into the next
                // line, starting that many chars in.
                LineWrapOffset = WrapSkipAmount;
                return;
            }
            LineWrapOffset = 0;
        }
        public override void ResetFreeFormParsePos()
        {
            CurLineParsePos = 0;
        }
        public override void Close()
        {
            CharBuffer = null;
            CurLineOffset = CurLineLen = CurLineLenWithEOLs = BufLen = CurLineParsePos = LineWrapOffset = 0;
            LineWrapChar = '\0';
        }
        public override bool AdvanceToNextLine()
        {
            var array = CharBuffer;
            var num = BufLen;
            CurLineParsePos = 0;
            CurLineOffset += CurLineLenWithEOLs;
            var flag = false;
            var flag2 = false;
            var i = CurLineOffset;
            while (i < num)
            {
                var c = array[i++];
                if (c == '\n')
                {
                    flag = true;
                    break;
                }
                if (c == '\r')
                {
                    flag2 = true;
                    break;
                }
            }
            // CurLineLen excludes the line-break char that ended the scan; for "AB\r\nCD" from
            // offset 0, i stops at 3 so CurLineLen is 2. When no break is found, i equals BufLen
            // and the line runs to the end of the buffer.
            CurLineLen = i - CurLineOffset - ((flag || flag2) ? 1 : 0);
            // A "\r\n" or "\n\r" pair counts as one line ending, so CurLineLenWithEOLs covers both
            // chars; a lone "\r" or "\n" covers one, and "\r\r" gives two lines.
            if (i < num)
            {
                var c2 = array[i];
                if (c2 == '\n')
                {
                    if (flag2)
                    {
                        i++;
                    }
                }
                else if (c2 == '\r' && flag)
                {
                    i++;
                }
            }
            // The next call starts its line at CurLineOffset plus this length, so this value alone
            // decides where the following line begins.
            CurLineLenWithEOLs = i - CurLineOffset;
            // Wrap detection runs only when a wrap char has been set; NewCharArray and Close clear
            // it to '\0'.
            if (LineWrapChar != 0)
            {
                CheckForLineWrapChar(LineWrapChar);
            }
            // Returns false once the new line starts at or past the end of the buffer, which is
            // also when Feof becomes true.
            return CurLineOffset < num;
        }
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
        public virtual string getCurLineSubString(int offset, string dis)
        {
            if (offset < CurLineLen)
            {
                var stringBuilder = ReadLineStrBuf;
                // Looks in the text left in ReadLineStrBuf by the last call and cuts it short
                // before dis; offset is subtracted from that index.
                var num = stringBuilder.ToString().IndexOf(dis);
                if (num == -1)
                {
                    return string.Empty;
                }
                stringBuilder.Length = num - offset;
                return stringBuilder.ToString();
            }
            return string.Empty;
        }
        public virtual string GetCurLineSymbol(int ch)
        {
            return GetCurLineNextToken(ch);
        }
        public virtual string GetCurLineNextString(int ch)
        {
            while (!EatLeadingSpace())
            {
                AdvanceToNextLine();
                if (Feof())
                {
                    return string.Empty;
                }
            }
            // The next string lies between the first and second ch on the rest of the line; with
            // no second ch the text up to '\r' is used.
            var text = new string(GetCurLineSubString(CurLineParsePos).ToCharArray());
            var num = text.IndexOf((char)ch);
            var num2 = text.IndexOf((char)ch, num + 1);
            if (num2 == -1)
            {
                num2 = text.IndexOf('\r');
                if (num2 == -1)
                {
                    return string.Empty;
                }
            }
            var result = new string(text.Substring(num + 1, num2 - (num + 1)).ToCharArray());
            // num2 is relative to the current parse position, so it is added on, moving past the
            // closing ch.
            CurLineParsePos += num2 + 1;
            return result;
        }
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
            // A token ends at the first ch, or at '\r' when there is none; the separator is
            // consumed.
            var num = text.IndexOf((char)ch);
            if (num == -1)
            {
                num = text.IndexOf('\r');
                if (num == -1)
                {
                    return string.Empty;
                }
            }
            var result = new string(text.Substring(0, num).ToCharArray());
            CurLineParsePos += num + 1;
            return result;
        }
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
        public override int FastMolfile3Int(int start)
        {
            return FastMolfile3Int(start, 0);
        }
        public override int FastMolfile3Int(int start, int defaultvalue)
        {
            // The three-char field must fit inside the line, or 0 is returned and defaultvalue is
            // not used.
            if (start + 3 > CurLineLen)
            {
                return 0;
            }
            var array = CharBuffer;
            start += CurLineOffset;
            // Each char minus '0' gives its digit value; a space gives -16 and '-' gives -3, which
            // are the only non-digit cases handled below.
            int num = array[start++] - 48;
            int num2 = array[start++] - 48;
            int num3 = array[start++] - 48;
            // A leading digit means three digit positions; an embedded space counts as
            // defaultvalue, so " 12" never reaches here but "1 2" with default 0 gives 102.
            if (num >= 0)
            {
                num = ((num == -16) ? defaultvalue : num);
                num2 = ((num2 == -16) ? defaultvalue : num2);
                num3 = ((num3 == -16) ? defaultvalue : num3);
                return num * 100 + num2 * 10 + num3;
            }
            // A leading minus makes a two-digit negative, e.g. "-12" gives -12.
            if (num == -3)
            {
                return -(num2 * 10 + num3);
            }
            // Leading space then digit: "  5" is handled below, " 42" gives 42.
            if (num2 >= 0)
            {
                num2 = ((num2 == -16) ? defaultvalue : num2);
                num3 = ((num3 == -16) ? defaultvalue : num3);
                return num2 * 10 + num3;
            }
            // " -7" gives -7.
            if (num2 == -3)
            {
                return -num3;
            }
            num3 = ((num3 == -16) ? defaultvalue : num3);
            return num3;
        }
        public override int ParseInteger(int start, int len)
        {
            var num = 0;
            bool flag = false;
            // Allows the field to end one char past the line, unlike the other fixed-width
            // parsers; digits are accumulated, a '-' anywhere makes the result negative, and all
            // other chars are skipped, so " 1 2" gives 12.
            if (start + len - 1 > CurLineLen)
            {
                return 0;
            }
            var array = CharBuffer;
            start += CurLineOffset;
            while (len-- > 0)
            {
                var num2 = array[start++] - 48;
                if (num2 >= 0 && num2 <= 9)
                {
                    num = 10 * num + num2;
                }
                else if (num2 == -3)
                {
                    flag = true;
                }
            }
            if (!flag)
            {
                return num;
            }
            return -num;
        }
        public override double Parse10dot4Double(int start)
        {
            var flag = false;
            // The whole 10-char field must lie inside the line, or 0.0 is returned.
            if (start + 10 > CurLineLen)
            {
                return 0.0;
            }
            var array = CharBuffer;
            start += CurLineOffset;
            // Fast path for a 10-char field with the point at index 5, such as "  -12.3456": five
            // integer chars, the point, four decimals.
            if (array[start + 5] == '.')
            {
                var num = array[start++] - 48;
                var num2 = array[start++] - 48;
                var num3 = array[start++] - 48;
                var num4 = array[start++] - 48;
                var num5 = array[start++] - 48;
                start++;
                var num6 = array[start++] - 48;
                var num7 = array[start++] - 48;
                var num8 = array[start++] - 48;
                var num9 = array[start] - 48;
                // Four decimal digits scaled by 0.0001, so "3456" gives 0.3456; these must be
                // digits for the result to be right.
                var num10 = (num6 * 1000 + num7 * 100 + num8 * 10 + num9) * 0.0001;
                // Each step handles one more leading blank; a '-' seen before the first digit sets
                // the sign, so "  -12.3456" gives -12.3456.
                if (num >= 0)
                {
                    return num * 10000 + num2 * 1000 + num3 * 100 + num4 * 10 + num5 + num10;
                }
                if (num == -3)
                {
                    flag = true;
                }
                if (num2 >= 0)
                {
                    if (flag)
                    {
                        return -(num2 * 1000 + num3 * 100 + num4 * 10 + num5 + num10);
                    }
                    return num2 * 1000 + num3 * 100 + num4 * 10 + num5 + num10;
                }
                if (num2 == -3)
                {
                    flag = true;
                }
                if (num3 >= 0)
                {
                    if (flag)
                    {
                        return -(num3 * 100 + num4 * 10 + num5 + num10);
                    }
                    return num3 * 100 + num4 * 10 + num5 + num10;
                }
                if (num3 == -3)
                {
                    flag = true;
                }
                if (num4 >= 0)
                {
                    if (flag)
                    {
                        return -(num4 * 10 + num5 + num10);
                    }
                    return num4 * 10 + num5 + num10;
                }
                if (num4 == -3)
                {
                    flag = true;
                }
                if (num5 >= 0)
                {
                    if (flag)
                    {
                        return -(num5 + num10);
                    }
                    return num5 + num10;
                }
                if (num5 == -3)
                {
                    flag = true;
                }
                if (flag)
                {
                    return -num10;
                }
                return num10;
            }
            // Any other layout goes through the invariant-culture parser; a parse failure gives
            // 0.0.
            var result = 0.0;
            try
            {
                result = double.Parse(new string(array, start, 10), System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture.NumberFormat);
            }
            catch (Exception)
            {
            }
            return result;
        }
        protected internal override bool EatLeadingSpace()
        {
            var flag = false;
            // num is one past the last char of the current line; returning false means only
            // whitespace remains and no wrap continues the line.
            var num = CurLineOffset + CurLineLen;
            var num2 = CurLineParsePos;
            var array = CharBuffer;
            num2 += CurLineOffset;
            while (!flag)
            {
                // Reads at the current parse position before any bounds check, so the position
                // must be inside the line when this is called.
                var c = array[num2];
                if (char.IsWhiteSpace(c))
                {
                    num2++;
                }
                else if (LineWrapOffset > 0 && num2 == num - 1 && c == LineWrapChar)
                {
                    num2++;
                }
                else
                {
                    flag = true;
                }
                // Past the end of a wrapped line, parsing jumps to the next line and skips its
                // first LineWrapOffset chars; the value is saved first because AdvanceToNextLine
                // recomputes it for the new line.
                if (num2 >= num)
                {
                    if (LineWrapOffset <= 0)
                    {
                        return false;
                    }
                    var lineWrapOffset = LineWrapOffset;
                    AdvanceToNextLine();
                    CurLineParsePos = lineWrapOffset;
                    num = CurLineOffset + CurLineLen;
                    num2 = CurLineParsePos + CurLineOffset;
                }
            }
            CurLineParsePos = num2 - CurLineOffset;
            return true;
        }
        public override int ParseFreeFormInteger()
        {
            var num = 0;
            var flag = false;
            if (!EatLeadingSpace())
            {
                return 0;
            }
            var num2 = CurLineOffset + CurLineLen;
            var num3 = CurLineParsePos;
            var array = CharBuffer;
            num3 += CurLineOffset;
            var flag2 = false;
            while (!flag2)
            {
                var c = array[num3++];
                if (c >= '0' && c <= '9')
                {
                    num = 10 * num + (c - '0');
                }
                else if (c == '-')
                {
                    // A '-' that is the wrap char at the end of a wrapped line continues the
                    // number; any other '-' makes the value negative.
                    if (LineWrapOffset <= 0 || num3 < num2 - 1 || c != LineWrapChar)
                    {
                        flag = true;
                    }
                }
                else
                {
                    flag2 = true;
                    // Steps back so the char that ended the number is left for the next parse.
                    num3--;
                }
                // A number can continue over a wrapped line in the same way as leading space.
                if (num3 >= num2)
                {
                    if (LineWrapOffset > 0)
                    {
                        var lineWrapOffset = LineWrapOffset;
                        AdvanceToNextLine();
                        CurLineParsePos = lineWrapOffset;
                        num2 = CurLineOffset + CurLineLen;
                        num3 = CurLineParsePos + CurLineOffset;
                    }
                    else
                    {
                        flag2 = true;
                    }
                }
            }
            CurLineParsePos = num3 - CurLineOffset;
            if (!flag)
            {
                return num;
            }
            return -num;
        }
        public override double ParseFreeFormReal()
        {
            var num = 0.0;
            var flag = false;
            var num2 = 0;
            if (!EatLeadingSpace())
            {
                return 0.0;
            }
            var num4 = CurLineOffset + CurLineLen;
            var num5 = CurLineParsePos;
            var array = CharBuffer;
            num5 += CurLineOffset;
            var flag3 = false;
            var num6 = 0;
            var num7 = 0;
            while (!flag3)
            {
                var c = array[num5++];
                num7++;
                if (c >= '0' && c <= '9')
                {
                    num = 10.0 * num + (c - '0');
                }
                else if (c == '-')
                {
                    if (LineWrapOffset <= 0 || num5 < num4 - 1 || c != LineWrapChar)
                    {
                        flag = true;
                    }
                }
                else if (c == '.')
                {
                    // Remembers the buffer index of the point so the digits after it can be
                    // counted at the end.
                    num2 = num5 - 1;
                }
                else if (c == 'e')
                {
                    // For an exponent, moves the parse position over the chars read so far and
                    // parses the exponent as a free-form integer. That position count only holds
                    // while no line wrap has happened.
                    CurLineParsePos += num7;
                    num6 = ParseFreeFormInteger();
                    flag3 = true;
                    num5--;
                }
                else
                {
                    flag3 = true;
                    num5--;
                }
                if (num5 >= num4)
                {
                    if (LineWrapOffset > 0)
                    {
                        var lineWrapOffset = LineWrapOffset;
                        AdvanceToNextLine();
                        CurLineParsePos = lineWrapOffset;
                        num4 = CurLineOffset + CurLineLen;
                        num5 = CurLineParsePos + CurLineOffset;
                    }
                    else
                    {
                        flag3 = true;
                    }
                }
            }
            if (num2 != 0)
            {
                // Number of chars between the point and the end of the number; "12.345" gives 3,
                // so 12345 becomes 12.345. A point at buffer index 0 is never scaled.
                var num8 = num5 - num2 - 1;
                if (num8 > 0)
                {
                    if (num8 == 1)
                    {
                        num /= 10.0;
                    }
                    else if (num8 == 2)
                    {
                        num /= 100.0;
                    }
                    else if (num8 == 3)
                    {
                        num /= 1000.0;
                    }
                    else if (num8 == 4)
                    {
                        num /= 10000.0;
                    }
                    else if (num8 == 5)
                    {
                        num /= 100000.0;
                    }
                    else if (num8 == 6)
                    {
                        num /= 1000000.0;
                    }
                    else if (num8 == 7)
                    {
                        num /= 10000000.0;
                    }
                    else
                    {
                        num /= 10000000.0;
                        for (var num9 = 0; num9 < num8 - 7; num9++)
                        {
                            num /= 10.0;
                        }
                    }
                }
            }
            // With an exponent, ParseFreeFormInteger has already set the parse position, so it is
            // not overwritten here. An exponent of 0 falls into the else branch instead.
            if (num6 != 0)
            {
                num *= Math.Pow(10.0, num6);
            }
            else
            {
                CurLineParsePos = num5 - CurLineOffset;
            }
            if (!flag)
            {
                return num;
            }
            return -num;
        }
        public override string ParseFreeFormString(bool bNotKeywordValuePair, out bool ateof)
        {
            // delim is '\0' outside quotes, '"' inside a quoted string and ']' inside a bracketed
            // string.
            var delim = '\0';
            ateof = false;
            if (!EatLeadingSpace())
            {
                ateof = true;
                return string.Empty;
            }
            var num = CurLineOffset + CurLineLen;
            LastKeyWordParsed = null;
            ReadLineStrBuf.Length = 0;
            var num2 = CurLineParsePos;
            var array = CharBuffer;
            num2 += CurLineOffset;
            var flag2 = false;
            while (!flag2)
            {
                var c = array[num2++];
                switch (c)
                {
                    case '"':
                        if (delim == '"')
                        {
                            // Inside quotes, a doubled quote adds one literal '"'; a single quote
                            // closes the string and is not kept.
                            if (array[num2] == '"')
                            {
                                ReadLineStrBuf.Append('"');
                                num2++;
                            }
                            else
                            {
                                flag2 = true;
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
                    case '[':
                        // Brackets are kept in the result, so "[ab]" comes back with both
                        // brackets.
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
                            flag2 = true;
                        }
                        else
                        {
                            ReadLineStrBuf.Append(c);
                        }
                        break;
                    default:
                        // Outside any delimiter, a parenthesis is its own token: returned alone
                        // when nothing was read, or else pushed back to end the current token.
                        if ((c == '(' || c == ')') && delim == '\0')
                        {
                            if (ReadLineStrBuf.Length == 0)
                            {
                                ReadLineStrBuf.Append(c);
                            }
                            else
                            {
                                num2--;
                            }
                            flag2 = true;
                        }
                        else if (delim == '\0' && c == '=')
                        {
                            // With bNotKeywordValuePair, '=' ends the token and is left unread;
                            // otherwise the text before it becomes the upper-cased keyword in
                            // LastKeyWordParsed and parsing goes on with the value.
                            if (bNotKeywordValuePair)
                            {
                                flag2 = true;
                                num2--;
                            }
                            else
                            {
                                LastKeyWordParsed = string.Intern(ReadLineStrBuf.ToString().ToUpper());
                                ReadLineStrBuf.Length = 0;
                                CurLineParsePos = num2 - CurLineOffset;
                                if (!EatLeadingSpace())
                                {
                                    return string.Empty;
                                }
                                num = CurLineOffset + CurLineLen;
                                num2 = CurLineParsePos + CurLineOffset;
                            }
                        }
                        else if (delim == '\0' && char.IsWhiteSpace(c) && CheckForReagentName(array, num2, LastKeyWordParsed))
                        {
                            flag2 = true;
                        }
                        else if (delim != ']' || c != '-' && !char.IsWhiteSpace(c))
                        {
                            // A wrap char at the end of a wrapped line is not copied, so the value
                            // joins the next line's text.
                            if (LineWrapOffset <= 0 || num2 < num - 1 || c != LineWrapChar)
                            {
                                ReadLineStrBuf.Append(c);
                            }
                        }
                        break;
                }
                if (num2 >= num)
                {
                    if (LineWrapOffset <= 0)
                    {
                        flag2 = true;
                        continue;
                    }
                    var lineWrapOffset = LineWrapOffset;
                    AdvanceToNextLine();
                    CurLineParsePos = lineWrapOffset;
                    num = CurLineOffset + CurLineLen;
                    num2 = CurLineParsePos + CurLineOffset;
                }
            }
            CurLineParsePos = num2 - CurLineOffset;
            return ReadLineStrBuf.ToString();
        }
        private bool CheckForReagentName(char[] cb, int start, string lastKeyWord)
        {
            var flag = true;
            try
            {
                // Returns true (end the token) for any other keyword. After NAME the space is kept
                // unless "CO" follows; after COMMENTS it is kept unless another whitespace char
                // follows. Reading past the buffer also gives true.
                if (lastKeyWord == "NAME")
                {
                    var num = start;
                    if (cb[num++] == 'C')
                    {
                        if (cb[num++] != 'O')
                        {
                            flag = false;
                        }
                    }
                    else
                    {
                        flag = false;
                    }
                }
                else if (lastKeyWord == "COMMENTS")
                {
                    var num = start;
                    if (!char.IsWhiteSpace(cb[num++]))
                    {
                        flag = false;
                    }
                }
            }
            catch
            {
            }
            return flag;
        }
        public override bool ParseFixedLengthStringAndCheck(int numCharsToRead, string internStrToMatch)
        {
            var num = CurLineOffset + CurLineLen;
            LastKeyWordParsed = null;
            ReadLineStrBuf.Length = 0;
            var num2 = CurLineParsePos;
            var array = CharBuffer;
            num2 += CurLineOffset;
            while (numCharsToRead-- > 0)
            {
                // Returns false, without moving, if fewer than numCharsToRead chars remain on the
                // line.
                if (num2 >= num)
                {
                    return false;
                }
                var c = array[num2++];
                ReadLineStrBuf.Append(c);
            }
            // Interning lets the compare match by reference; the parse position moves only on a
            // match, so a failed check can be tried again with a different string.
            var flag = string.Intern(ReadLineStrBuf.ToString()) == internStrToMatch;
            if (flag)
            {
                CurLineParsePos = num2 - CurLineOffset;
            }
            return flag;
        }
        public int GetInteger()
        {
            // When only whitespace remains on the line, parsing moves to the next line before the
            // integer is read.
            if (!EatLeadingSpace())
            {
                AdvanceToNextLine();
            }
            return ParseFreeFormInteger();
        }
    }
}
