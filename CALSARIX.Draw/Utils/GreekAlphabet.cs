/*
 * Converts between dotted Greek-letter names such as ".alpha." and their Unicode characters, and
 * detects Greek words or characters in text. The parallel arrays name and unicode hold all the
 * data, and every lookup is a linear scan over a prefix of them. Each method picks how much of the
 * arrays it covers through its loop bound. ReplaceSymbolWithUnicode and ReplaceSymbolWithUnicode2
 * walk the text dot by dot and use NameToUnicode or NameToUnicode2 for each dotted name.
 */
using System;
using System.Text;
using System.Text.RegularExpressions;

namespace CALSARIX.Draw.Utils
{
	/// <summary>
	/// Summary description for GreekAlphabet.
	/// </summary>
    [System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
    public class GreekAlphabet
	{
		public const int ALPHA		= 0;
		public const int BETA		= 1;
		public const int GAMMA		= 3;
		public const int DELTA		= 4;
		public const int EPSILON	= 5;
		public const int ZETA		= 6;
		public const int ETA		= 7;
		public const int THETA		= 8;
		public const int IOTA		= 9;
		public const int KAPPA		= 10;
		public const int LAMBDA		= 11;
		public const int MU			= 12;
		public const int NU			= 13;
		public const int XI			= 14;
		public const int OMICRON	= 15;
		public const int PI			= 16;
		public const int RHO		= 17;
		public const int SIGMA		= 18;
		public const int TAU		= 19;
		public const int UPSILON	= 20;
		public const int PHI		= 21;
		public const int CHI		= 22;
		public const int PSI		= 23;
		/// <summary>
		/// IsGreekLetterName and getAbbreviation use this value, 24, as a count, so they cover name
		/// indices 0 to 23, which are the lowercase names from alpha to omega.
		/// </summary>
		public const int OMEGA		= 24;

		// symbol name must be of the form .alpha/.beta/.gamma etc
        public static string SuperscriptDigits = "⁰¹²³⁴⁵⁶⁷⁸⁹";
        /// <summary>
        /// Index i here matches index i in unicode, so both arrays must change together. Indices 0
        /// to 23 are lowercase letters, 24 and 25 are uppercase "SIGMA" and "DELTA", and 26 to 35
        /// are digit names that map to superscript digits. Loop bounds of 24, 26 and 36 choose
        /// among these ranges.
        /// </summary>
        public static string[] name = { "alpha", "beta", "gamma", "delta", "epsilon",
                                        "zeta", "eta", "theta", "iota", "kappa",
                                        "lambda", "mu", "nu", "xi", "omicron",
                                        "pi", "rho", "sigma", "tau", "upsilon",
                                        "phi", "chi", "psi", "omega", "SIGMA", "DELTA",
                                        "zero","one","two","three", "four","five","six","seven","eight","nine" };
		private static string[] unicode = { "α", "β", "γ", "δ", "ε", "ζ", "η", "θ", "ι", "κ",
										"λ", "μ", "ν", "ξ", "ο", "π", "ρ", "σ", "τ", "υ",
										"φ", "χ", "ψ", "ω" , "Σ", "Δ","⁰","¹","²","³", "⁴","⁵","⁶","⁷","⁸","⁹" };

		public static int FindGreekLetter(string text)
		{
			return FindGreekLetter(text, 0);
		}

		/// <summary>
		/// Only the first two dots at or after startIndex are checked. For "a.b.alpha." the text
		/// between them is "b", so the result is -1 even though a valid name follows.
		/// </summary>
		public static int FindGreekLetter(string text, int startIndex)
		{
			int dot = text.IndexOf('.', startIndex);
			if (dot < 0) 
				return -1;

			int dot2 = text.IndexOf('.', dot + 1);
			if (dot2 < 0)
				return -1;

			// For "x.beta.y", dot is 1 and dot2 is 6, the enclosed text is "beta", and the method
			// returns 1, the index of the opening dot.
			if (IsGreekLetterName(text.Substring(dot+1, dot2 - (dot + 1))))
				return dot;

			return -1;
		}
		/// <summary>
		/// Is this the name of Gree letter such as alpha, beta, gamma etc
		/// </summary>
		/// <param name="text"></param>
		/// <returns></returns>
		public static bool IsGreekLetterName(string text)
		{
			for (int i=0; i< OMEGA; i++)
			{
				// The comparison is case-sensitive, so "Alpha" does not match, and the bound
				// leaves out "SIGMA", "DELTA" and the digit names.
				if (String.Compare(text, name[i], false) == 0)
					return true;
			}
			return false;
		}

        public static string NameToUnicode(string text)
        {
            // All 36 entries are searched, so "SIGMA" gives "Σ", "sigma" gives "σ" and "two" gives
            // "²". Any other text gives null.
            for (int i = 0; i < 36; i++)
            {
                if (String.Compare(text, name[i], false) == 0)
                    return unicode[i];
            }
            
            return null;
        }
        public static string NameToUnicode2(string text)
        {
            for (int i = 0; i < 36; i++)
            {
                if (String.Compare(text, name[i], false) == 0)
                    return @"\u" + Convert.ToUInt32(Convert.ToChar(unicode[i])).ToString() + ("?");
            }

            return null;
        }


        public static bool HasAnyGreekWord(string text, out string greekword)
        {
            greekword = string.Empty;
            for (int i = 0; i < 26; i++)
            {
                // The lookarounds stop a name from matching inside a longer word. In "theta",
                // "eta" (checked first) is preceded by 'h' and fails, so "theta" is reported. The
                // first hit in array order wins, not the first in the text.
                string pattern = "(?<![a-zA-Z])" + name[i] + "(?![a-zA-Z])";
                if (Regex.Match(text, pattern).Success)
                {
                    greekword = name[i];
                    return true;
                }
            }
            return false;
        }
        /// <summary>
        /// Searches for a unicode greek letter char. Returns true if the text has one.
        /// </summary>
        /// <param name="text"></param>
        /// <param name="unicodeLetter">The first greek letter found, empty if none.</param>
        /// <returns></returns>
        public static bool HasAnyGreekUnicodeLetter(string text, out string unicodeLetter)
        {
            unicodeLetter = string.Empty;
            // The bound 26 covers the lowercase letters plus Σ and Δ but not the superscript
            // digits. The first character found in array order is returned.
            for (int i = 0; i < 26; i++)
            {
                if (text.Contains(unicode[i]))
                {
                    unicodeLetter = unicode[i];
                    return true;
                }
            }
            return false;
        }
        /// <summary>
        /// Converts a unicode greek letter char to its abbreviation name.
        /// returns null if unicode char is not a gree letter
        /// </summary>
        /// <param name="text"></param>
        /// <returns></returns>
        public static string UnicodeToName(string text)
        {
            for (int i = 0; i < 36; i++)
            {
                // The match is exact, so a string with more than one character, or a letter with
                // extra text, returns null.
                if (text.Equals(unicode[i]))
                    return name[i];
            }

            return null;

        }

        public static string[] getAbbreviation() {
            // The result is a new array holding the 24 lowercase names, so changes to it do not
            // reach name.
            string[] ret = new string[OMEGA];
            for (int i = 0; i < OMEGA; i++)
            {
                ret[i] = name[i] ;
            }

            return ret;
        }

        public static string ReplaceSymbolWithUnicode(string text)
		{
			StringBuilder sb = new StringBuilder();

			int start = 0;
			// start marks the first character not yet copied, and idx searches for the next
			// opening dot. Dots pair up left to right, so a dot with no name after it pairs with
			// the next dot.
			for (int idx = start; ; )
			{
				idx = text.IndexOf('.', idx);
				if (idx < 0)
				{
					sb.Append(text.Substring(start));
					break;
				}

				sb.Append(text.Substring(start, idx-start));

				// If no closing dot exists, the dangling dot and everything after it are copied
				// unchanged.
				start = text.IndexOf('.', idx + 1);
				if (start < 0)
				{
					sb.Append(text.Substring(idx));
					break;
				}

				string uni = NameToUnicode(text.Substring(idx+1, start - (idx + 1)));
                start++;
				if (uni == null)
				{
					// An unknown name is copied with both of its dots. For example, ".foo." stays
					// ".foo.", while "x .alpha. y" becomes "x α y".
					sb.Append(text.Substring(idx, start - idx));
				}
				else
				{
					sb.Append(uni);
				}

                idx = start;
            }
			return sb.ToString();
		}

        public static string ReplaceSymbolWithUnicode2(string text)
        {
            StringBuilder sb = new StringBuilder();

            int start = 0;
            for (int idx = start; ; )
            {
                idx = text.IndexOf('.', idx);
                if (idx < 0)
                {
                    sb.Append(text.Substring(start));
                    break;
                }

                string ws = text.Substring(start, idx - start);
                sb.Append(ws);

                start = text.IndexOf('.', idx + 1);
                if (start < 0)
                {
                    sb.Append(text.Substring(idx));
                    break;
                }

                string uni = NameToUnicode2(text.Substring(idx + 1, start - (idx + 1)));
                if (uni == null)
                {
                    string temp = text.Substring(idx, start - idx);
                    sb.Append(temp);
                }
                else
                {
                    sb.Append(uni);
                    // start moves past the closing dot only when a name was replaced.
                    start++;
                }

                idx = start;
            }
            return sb.ToString();
        }
	}
}
