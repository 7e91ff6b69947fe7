namespace CALSARIX.Draw.Utils
{
    using System;
    using System.ComponentModel;
    using System.IO;
    using System.Text;
    using System.Xml;

    /// <summary>For formatting strings to print.</summary>
    /// <remarks>
    /// <para>The padding and conversion directives are parsed into internal members
    /// first rather than parsing them on every call to one of the Form methods.</para>
    /// <para>Format strings:</para>
    /// <c>%[pad][.precision]code</c>
    /// <para><c>pad</c> is an optional argument used for padding the item to an absolute size. 
    /// This is accomplished with blanks on the left side of the item.</para>
    /// <para> <c>.precision</c> is an optional additional parameter, and depends
    /// entirely on the type of argument you are Forming (see below).</para>
    /// <para><c>code</c> argument is required, and is the formatting character.</para>
    /// <para><c>pad</c> is specified like so: <c>[-][0][#]</c> where <c>#</c> is an integer showing
    ///  absolute size, <c>-</c> means left align, and <c>0</c> means pad with zeroes instead of 
    ///  spaces.</para>
    /// <para><c>code</c> is one of the following:   </para>
    /// <para>    <c>d</c> (or <c>i</c>) for a signed decimal integer </para>
    /// <para>    <c>o</c> for an unsigned octal integer </para>
    /// <para>    <c>x</c> or X for unsigned Hexadecimal integer </para>
    /// <para>    <c>c</c> for integer to a one-character string.    </para>
    /// <para>    <c>f</c> for a double previse "precision digits after the decimal point."        </para>
    /// <para>    <c>e</c> for a double, and E for a DOUBLE, producing the form:    </para>
    /// <para>    <c>[-]d.ddde+/-ddd</c><c>precision</c> is the number of digits after the decimal
    /// point.     The last digit is rounded.</para>
    /// <para>    <c>g</c> for a double, and G for a DOUBLE, using whichever gives smallest output,
    /// either <c>%f</c> or <c>%e</c>.  In addition, with <c>g G</c> trailing zeroes after the
    /// decimal point are truncated, as well as the decimal point if there's nothing after
    /// it.  The next two, <c>t</c> and <c>T</c> are the same, except they cut off any
    /// trailing zeroes you would have gotten.</para>
    /// <para>    <c>%%</c> does what you'd expect.    </para>
    /// <example>
    /// <para><c>Format("hello"); will print </c><c> hello</c></para>
    /// <para><c>Format("%3d", 1);                        will print </c> <c>  1</c></para>
    /// <para><c>Format("%-3.1f", 3.1415);  will print </c> <c>3.1  </c></para>
    /// </example>
    /// </remarks>
    [
    EditorBrowsable(EditorBrowsableState.Never)
    ]
    public class Format
    {
        /// <summary>
        /// Parses one directive of the form text%[flags][width][.precision]code[text] once, so each
        /// Form call only applies the stored fields. The states are: 0 for literal prefix, 1 for
        /// flags, 2 for width, 3 for precision, 4 for the conversion character and 5 for end of
        /// input. For example, "%-3.1f" gives left_align, width 3, precision 1 and fmt 'f'.
        /// </summary>
        public Format(string s)

        /* Vars to come from parsing pad and conv directives in format */
        {
            width = 0;
            // -1 means no precision was given. Form(string) then does not truncate, and
            // Form(double) replaces it with 6.
            precision = -1;
            pre = string.Empty;
            post = string.Empty;
            leading_zeroes = false;
            show_plus = false;
            alternate = false;
            show_space = false;
            left_align = false;
            // A blank fmt stays when no conversion character is found, and every Form overload
            // then throws ArgumentException.
            fmt = ' ';

            int len = s.Length, state = 0, i = 0;

            while (state == 0)
            {
                if (i < len)
                {
                    if (s[i] == '%')
                    {
                        if (i < len - 1)
                        {
                            // "%%" adds a single '%' to the prefix. This i++ plus the one at the
                            // end of the loop skips both characters.
                            if (s[i + 1] == '%') /* double % literal */
                            {
                                pre = pre + "%";
                                i++;
                            }
                            else
                            {
                                // i still points at the '%' here, and the increment at the end of
                                // the loop moves past it.
                                state = 1;
                            }
                        }
                        else
                        {
                            // A lone '%' as the last character has no directive after it.
                            throw new ArgumentException();
                        }
                    }
                    else
                    {
                        pre = pre + s[i];
                    }
                }
                else
                {
                    // A string with no directive ends up entirely in pre, and the later states are
                    // skipped.
                    state = 5;
                }
                i++;
            } // while

            while (state == 1)
            {
                if (i < len)
                {
                    if (s[i] == ' ') show_space = true;
                    else if (s[i] == '-') left_align = true;
                    else if (s[i] == '+') show_plus = true;
                    else if (s[i] == '0') leading_zeroes = true;
                    else if (s[i] == '#') alternate = true;
                    else
                    {
                        state = 2;
                        // Cancels the i++ below so the first non-flag character is read again as
                        // part of the width.
                        i--;
                    }
                }
                else
                {
                    state = 5;
                }
                i++;
            }

            while (state == 2)
            {
                if (i < len)
                {
                    if ('0' <= s[i] && s[i] <= '9')
                    {
                        // Decimal digits accumulate left to right, so "12" gives 1*10+2 = 12.
                        width = width * 10 + s[i] - '0';
                        i++;
                    }
                    else if (s[i] == '.')
                    {
                        state = 3;
                        // A '.' with no digits after it means precision 0, not "unspecified".
                        precision = 0;
                        i++;
                    }
                    else
                    {
                        state = 4;
                    }
                }
                else
                {
                    state = 5;
                }
            }

            while (state == 3)
            {
                if (i < len)
                {
                    if ('0' <= s[i] && s[i] <= '9')
                    {
                        precision = precision * 10 + s[i] - '0';
                        i++;
                    }
                    else
                    {
                        state = 4;
                    }
                }
                else
                {
                    state = 5;
                }
            }

            if (state == 4)
            {
                if (i < len)
                {
                    // Only one conversion character is read. Everything after it becomes post, so
                    // "%d items" leaves " items" as the suffix.
                    fmt = s[i];
                }
                else
                {
                    state = 5;
                }
                i++;
            }

            // When input ran out earlier, i is already past len and post stays empty.
            if (i < len)
            {
                post = s.Substring(i, len - i);
            }
        }

        /// <summary>
        /// Each Print call parses the format again, because a Format instance holds only one
        /// directive.
        /// </summary>
        public static void Print(StreamWriter s, string fmt, double x)
        {
            s.Write(new Format(fmt).Form(x));
        }

        public static void Print(StreamWriter s, string fmt, long x)
        {
            s.Write(new Format(fmt).Form(x));
        }

        public static void Print(StreamWriter s, string fmt, char x)
        {
            s.Write(new Format(fmt).Form(x));
        }

        public static void Print(StreamWriter s, string fmt, string x)
        {
            s.Write(new Format(fmt).Form(x));
        }

        /// <summary>converts a string to an integer</summary>
        public static int Atoi(string s)
        {
            // The cast keeps the low 32 bits, so values outside the int range wrap.
            return (int) Atol(s);
        }

        /// <summary>converts a string to a long (64-bit integer)</summary>
        public static long Atol(string s)
        {
            int i = 0;
            while (i < s.Length && char.IsWhiteSpace(s[i])) i++;

            // A leading '0' selects octal and "0x" or "0X" selects hex. For example, "017" gives
            // 15, "0x1F" gives 31 and "17" gives 17.
            if (i < s.Length && s[i] == '0') /* octal or hex */
            {
                if (i + 1 < s.Length)
                    if (s[i + 1] == 'x' || s[i + 1] == 'X')
                        return ParseLong(s.Substring(i + 2), 16);

                // The whole string is passed in. ParseLong skips the whitespace again, and the
                // leading '0' adds nothing to the total.
                return ParseLong(s, 8);
            }

            return ParseLong(s, 10);
        }

        /// <summary>
        /// Stops at the first character that is not a digit of the base and returns what was read
        /// so far. A string with no digits gives 0.
        /// </summary>
        private static long ParseLong(string s, int radix)
        {
            int i = 0, sign = 1;
            long total = 0;
            while (i < s.Length && char.IsWhiteSpace(s[i])) i++;
            if (i < s.Length && s[i] == '-')
            {
                sign = -1;
                i++;
            }
            else if (i < s.Length && s[i] == '+')
            {
                i++;
            }

            while (i < s.Length)
            {
                char c = s[i];

                // The letter ranges are empty for bases up to 10. For base 16 they accept A-F and
                // a-f, so "1f" gives 1*16+15 = 31.
                if ('0' <= c && c < '0' + radix)
                {
                    total = total * radix + c - '0';
                }
                else if ('A' <= c && c < 'A' + radix - 10)
                {
                    total = total * radix + c - 'A' + 10;
                }
                else if ('a' <= c && c < 'a' + radix - 10)
                {
                    total = total * radix + c - 'a' + 10;
                }
                else
                {
                    return total*sign;
                }
                i++;
            }

            return total*sign;
        }

        /// <summary>converts a string to a double-precision floating point number</summary>
        public static double Atof(string s)
        {
            // Reads an optional sign, digits, at most one '.', and an optional exponent. Any other
            // character ends the number, so "2.5kg" gives 2.5.
            int i = 0, sign = 1;
            double total = 0;
            double power = 1;
            int frac = 0;

            while (i < s.Length && char.IsWhiteSpace(s[i])) i++;
            if (i < s.Length && s[i] == '-')
            {
                sign = -1;
                i++;
            }
            else if (i < s.Length && s[i] == '+')
            {
                i++;
            }

            while (i < s.Length)
            {
                char c = s[i];

                if ('0' <= c && c <= '9')
                {
                    if (frac == 0) total = total*10 + c - '0';
                    else if (frac == 1)
                    {
                        power /= 10;
                        total += power*(c - '0');
                    }
                }
                else if (c == '.')
                {
                    // A second '.' ends the number at the value read so far.
                    if (frac == 0) frac = 1;
                    else return sign*total;
                }
                else if (c == 'e' || c == 'E')
                {
                    // The exponent is parsed as a base-10 long, so its sign is accepted. For
                    // example, "1.5e3" gives 1.5*10^3 = 1500.
                    int ex = (int) ParseLong(s.Substring(i + 1), 10);
                    return sign*total*Math.Pow(10, ex);
                }
                else
                {
                    return sign*total;
                }
                i++;
            }

            return sign*total;
        }

        /// <seealso cref="Form(char)"/>
        /// <summary>formats a string</summary>
        public virtual string Form(string s)
        {
            if (fmt != 's') throw new ArgumentException("Invalid format string.");

            // Precision truncates strings, so "%.2s" applied to "abc" gives "ab".
            if (precision >= 0 && precision < s.Length) s = s.Substring(0, precision);

            return Pad(s);
        }

        /// <seealso cref="Form(string)"/>
        /// <summary>formats a character</summary>
        public virtual string Form(char c)
        {
            if (fmt != 'c') throw new ArgumentException("Invalid format string.");

            string s = string.Empty + c;

            return Pad(s);
        }

        /// <seealso cref="Form(double)"/>
        /// <summary>formats a number</summary>
        public virtual string Form(long x)
        {
            string s;
            int sgn = 0;

            // Only d and i produce a sign. Octal and hex work on the raw bits and pass sign 0, so
            // the '#' prefixes can apply.
            if (fmt == 'd' || fmt == 'i')
            {
                sgn = 1;
                if (x < 0)
                {
                    x = -x;
                    sgn = -1;
                }
                s = string.Empty + x;
            }
            else if (fmt == 'o')
                s = Convert(x, 3, 7, "01234567");
            else if (fmt == 'x')
                s = Convert(x, 4, 15, "0123456789abcdef");
            else if (fmt == 'X')
                s = Convert(x, 4, 15, "0123456789ABCDEF");
            else
                throw new ArgumentException("Invalid format string.");

            // Zero padding and the sign are added before the space padding, so zeros stay next to
            // the digits.
            return Pad(Sign(sgn, s));
        }

        /// <seealso cref="Form(long)"/>
        /// <summary>formats a double precision floating-point number</summary>
        public virtual string Form(double x)
        {
            // Infinities produce an empty string.
            if (double.IsInfinity(x))
            {
                return string.Empty;
            }

            // This writes the field, so later calls on the same instance also use 6.
            if (precision < 0) precision = 6;

            string r;
            int sgn = 1;

            // The magnitude is formatted and the sign is added back by Sign.
            if (x < 0)
            {
                x = -x;
                sgn = -1;
            }

            if (fmt == 'f' || fmt == 't')
                r = Fixed_format(x);
            else if (fmt == 'e' || fmt == 'E' || fmt == 'g' || fmt == 'G')
                r = Exp_format(x);
            else
                throw new ArgumentException("Invalid format string.");

            return Pad(Sign(sgn, r));
        }

        private static string Repeat(char c, int n)
        {
            if (n <= 0) return string.Empty;

            StringBuilder s = new StringBuilder(n);
            for (int i = 0; i < n; i++) s.Append(c);

            return s.ToString();
        }

        /// <summary>
        /// Emits one digit per n bits, with m as the mask for one digit. For example, 255 with n=4
        /// and m=15 gives "ff". The unsigned shift lets negative input end after 64 bits, so -1
        /// gives sixteen 'f' digits.
        /// </summary>
        private static string Convert(long x, int n, int m, string d)
        {
            if (x == 0) return "0";
            string s = string.Empty;

            while (x != 0)
            {
                s = d[(int) (x & m)] + s;
                x = (long) ((ulong) x >> n);
            }

            return s;
        }

        private string Pad(string r)
        {
            // Spaces fill up to width, and pre and post do not count toward it. A result already
            // wider than width is not cut.
            string ret = Repeat(' ', width - r.Length);
            if (left_align) return pre + r + ret + post;
            return pre + ret + r + post;
        }

        private string Sign(int s, string r)
        {
            // The '#' prefixes for o, x and X apply only when sgn is 0, which only those codes
            // produce.
            string ret = string.Empty;

            if (s < 0) ret = "-";
            else if (s > 0)
            {
                if (show_plus) ret = "+";
                else if (show_space) ret = " ";
            }
            else if (fmt == 'o' && alternate && r.Length > 0 && r[0] != '0') ret = "0";
            else if (fmt == 'x' && alternate) ret = "0x";
            else if (fmt == 'X' && alternate) ret = "0X";

            int padding = 0;

            // With '0', the zeros fill the whole width, counting the sign or prefix. Without it,
            // integer codes get zeros up to precision digits. For example, "%05d" with -42 gives
            // "-0042", and "%.3d" with 7 gives "007".
            if (!leading_zeroes)
            {
                if (fmt == 'd' || fmt == 'i' || fmt == 'x' || fmt == 'X' || fmt == 'o')
                {
                    if (precision > 0) padding = precision;
                }
            }
            else
            {
                padding = width;
            }

            return ret + Repeat('0', padding - ret.Length - r.Length) + r;
        }

        private string Fixed_format(double d)
        {
            string r = string.Empty;

            // 9223372036854775808 is 2^63. Larger values cannot go through the long cast below.
            if (d > 9223372036854775808.0)
                return Exp_format(d);

            // Precision 0 rounds the whole part. Otherwise it is truncated and the fraction is
            // rounded in Frac_part.
            long whole = (long)(precision == 0 ? d + 0.5 : d);

            r += whole;

            double fr = d - whole;

            if (fr >= 1 || fr < 0) return Exp_format(d);

            string r1 = Frac_part(fr);

            // Carries a fraction that rounded up to 1. For example, 2.999 with precision 2 gives
            // fraction "00" with overflow 1, so whole becomes 3 and the result is "3.00".
            if (overflow > 0) r = (long.Parse(r) + overflow).ToString();

            return r + r1;
        }

        private string Frac_part(double fr)
        {
            string ret = string.Empty;

            if (precision > 0)
            {
                double mult = 1.0;

                var sb = new StringBuilder();

                // One '0' is added per power of ten. This keeps the zeros that r itself lacks:
                // 0.05 with precision 2 gives r = 5 and ret "005", and the last two digits "05"
                // are kept.
                for (int i = 1; i <= precision && mult <= 9223372036854775808.0; i++)
                {
                    mult *= 10;
                    sb.Append("0");
                }

                string lead = sb.ToString();

                long r = (long) (mult * fr + 0.5);

                ret = lead + r;

                // Any digit in front of the last precision digits is the carry into the whole
                // part. TryParse leaves 0 when there is nothing to parse.
                int.TryParse(ret.Substring(0, ret.Length - precision), out overflow);

                ret = ret.Substring(ret.Length - precision, ret.Length - (ret.Length - precision));
            }

            // '#' keeps the decimal point even when no fraction digits are printed.
            if (precision > 0 || alternate) ret = "." + ret;

            // g, G and t drop trailing zeros and then a bare point, unless '#' is set. For
            // example, ".1400" becomes ".14" and ".000" becomes "".
            if (fmt == 'G' || fmt == 'g' || fmt == 't')
            {
                if (!alternate)
                {
                    int i = ret.Length - 1;

                    for (; i >= 0 && ret[i] == '0'; i--)
                    {
                    }
                    if (i >= 0 && ret[i] == '.') i--;

                    ret = ret.Substring(0, i + 1);
                }
            }
            return ret;
        }

        private string Exp_format(double d)
        {
            string r = string.Empty;
            int ex = 0;
            double tmp = d;
            double mult = 1;

            // Scales d into the mantissa by counting powers of ten in ex. mult is the factor that
            // brings d to that mantissa.
            while (tmp >= 10)
            {
                ex++;
                tmp /= 10;
                mult /= 10;
            }

            while (tmp < 1 && tmp > 0)
            {
                ex--;
                tmp *= 10;
                mult *= 10;
            }

            // g and G use fixed notation when the exponent is between -4 and precision-1. With the
            // default 6, 1234.5 (ex 3) is printed fixed.
            if (fmt == 'g' || fmt == 'G')
            {
                if (ex >= -4 && ex < precision)
                    return Fixed_format(d);
            }

            d *= mult;

            r += Fixed_format(d);

            if (fmt == 'e' || fmt == 'g') r += "e";
            else r += "E";

            // The exponent is always a sign and three digits: ex 5 gives "+005" and ex -12 gives
            // "-012".
            string s = "000";

            if (ex >= 0)
            {
                r += "+";
                s += ex;
            }
            else
            {
                r += "-";
                s += -ex;
            }

            return r + s.Substring(s.Length - 3, s.Length - (s.Length - 3));
        }

        /// <summary>
        /// Rewrites DisplayPreferences/DisplayTerminalGroup from "true" (any case) to "ShortForm"
        /// and returns the re-serialized XML. Otherwise the input is returned unchanged.
        /// </summary>
        public static string GeUpdatedPreferencesValues(string prefs)
        {
            string updatedPrefs = prefs;
            try
            {
                // A plain substring test avoids parsing XML that cannot contain the setting.
                if (prefs.Contains("DisplayTerminalGroup"))
                {
                    TextReader stringReader = new StringReader(prefs);
                    XmlDocument prefsDoc = new XmlDocument();
                    // A null resolver stops the load from fetching external DTDs or entities.
                    prefsDoc.XmlResolver = null;
                    prefsDoc.Load(stringReader);
                    string displayTGProp = prefsDoc.SelectSingleNode("DisplayPreferences/DisplayTerminalGroup").InnerText;
                    if (!String.IsNullOrEmpty(displayTGProp) && displayTGProp.ToLower().Equals("true"))
                    {
                        prefsDoc.SelectSingleNode("DisplayPreferences/DisplayTerminalGroup").InnerText = "ShortForm";
                        System.IO.StringWriter tw = new System.IO.StringWriter();
                        XmlTextWriter writer = new XmlTextWriter(tw);
                        prefsDoc.WriteTo(writer);
                        updatedPrefs = tw.ToString();
                    }
                }
            }
            catch { }

            // Any exception falls through to here and returns the input string unchanged. That
            // covers malformed XML, a missing node, or null input.
            return updatedPrefs;
        }

        /// <summary>
        /// Set by Frac_part and read by Fixed_format to carry a rounded-up fraction into the whole
        /// part.
        /// </summary>
        private int overflow;
        private int width;
        private int precision;
        private string pre;
        private string post;
        private bool leading_zeroes;
        private bool show_plus;
        private bool alternate;
        private bool show_space;
        private bool left_align;
        private char fmt;
    }
}
