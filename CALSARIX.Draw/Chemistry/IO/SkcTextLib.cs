/*
 * Turns an RTF string into a list of text styles and a stream of 16-bit symbols, each holding a
 * style index in its high byte and one encoded character byte in its low byte. ParseRtf builds an
 * RtfParser, whose RtfGroup, RtfTag and RtfText parts walk the RTF text recursively. They track
 * font and formatting in a stack of State objects shared through the parser, and record each run
 * of text with a snapshot of that state. ParseRtf then maps each run's state to a TextStyle,
 * reusing an equal one if present, and encodes the run's characters to bytes. Styles and symbols
 * are never cleared, so a second ParseRtf call appends to the results of the first.
 */
namespace CALSARIX.Draw.Chemistry.IO
{
    using System;
    using System.Text;
    using System.Collections;

    internal class SkcTextLib
    {
        public SkcTextLib() { }

        /// <summary>
        /// Set by ParseRtf once any emitted character byte exceeds 127; never reset, so it stays
        /// true across later calls.
        /// </summary>
        public bool HaveNon7bitSymbols = false;

        /// <summary>
        /// Only the low six bits of a style index reach a symbol, giving stored values 0 to 63.
        /// </summary>
        internal const int TE_STYLE_BITS = 0x003F;
        /// <summary>
        /// Equals the byte that a \par paragraph mark, added as "\n", becomes in the symbol stream.
        /// </summary>
        internal const int EOLN = 0x000A;

        /// <summary>
        /// Each call copies the accumulated styles into a new array, in the order they were first
        /// seen; a symbol's high byte indexes into it.
        /// </summary>
        public TextStyle[] Styles
        {
            get
            {
                return (TextStyle[])styles.ToArray(typeof(CALSARIX.Draw.Chemistry.IO.SkcTextLib.TextStyle));
            }
        }

        /// <summary>
        /// Each call copies the accumulated symbols into a new array.
        /// </summary>
        public short[] Symbols
        {
            get
            {
                return (short[])symbols.ToArray(typeof(short));
            }
        }

        public bool ParseRtf(string text)
        {
            RtfParser parser = RtfParser.parse(text);
            // The parser's value stays 0 when the RTF has no \ansicpg, replacing the -1 this field
            // starts with.
            ansi_cpg = parser.ansi_cpg;

            // drop the trailing paragraph mark
            if (parser.TextParts.Count > 0 && ((RtfParser.Text)parser.TextParts[parser.TextParts.Count - 1]).text == "\n")
                parser.TextParts.RemoveAt(parser.TextParts.Count - 1);

            foreach (RtfParser.Text part in parser.TextParts)
            {
                string fontName = part.state.f.font_name;
                int charset = part.state.f.charset_id;
                // Bits: b 1, i 2, ul 4, up6 8, dn6 16, m 32; e.g. bold italic subscript gives
                // 1|2|16 = 19.
                byte emphasis = (byte)((part.state.b ? 1 : 0) | (part.state.i ? 2 : 0) | (part.state.ul ? 4 : 0)
                                     | (part.state.up6 ? 8 : 0) | (part.state.dn6 ? 16 : 0) | (part.state.m ? 32 : 0));
                // RTF \fs counts half-points and the stored size is five times that, so \fs24
                // becomes 120 and an unset size of -1 becomes -5.
                short size = (short)(part.state.fs * 5);

                int styleIndex = -1;
                // Linear search that stops at the first style with the same name, emphasis, size
                // and charset, so each distinct combination gets one index.
                for (int k = 0, n = styles.Count; k < n && styleIndex == -1; k++)
                {
                    if (((TextStyle)styles[k]).Equals(fontName, emphasis, size, charset)) styleIndex = k;
                }
                if (styleIndex == -1)
                    styleIndex = styles.Add(new TextStyle(fontName, emphasis, size, charset));

                byte[] bytes;
                // Charset 128 runs are encoded with code page 932 so that double-byte characters
                // become byte pairs.
                if (charset == 0x80) // SHIFTJIS_CHARSET
                {
                    var sjis = Encoding.GetEncoding(932); // CP932 (MS Windows)
                    var unicodeBytes = Encoding.Unicode.GetBytes(part.text);
                    bytes = Encoding.Convert(Encoding.Unicode, sjis, unicodeBytes);
                }
                else
                {
                    bytes = Encoding.Default.GetBytes(part.text);
                }

                // Each byte becomes its own symbol, so a double-byte character yields two symbols
                // with the same style.
                foreach (byte b in bytes)
                {
                    // Style index goes in bits 8 to 13 and the byte in bits 0 to 7: style 2 with
                    // byte 0x41 gives (2<<8)+0x41 = 0x0241; the largest value, (63<<8)+255 =
                    // 16383, fits a short.
                    symbols.Add((short)(((styleIndex & TE_STYLE_BITS) << 8) + b));
                    if (b > 127) HaveNon7bitSymbols = true;
                }
            }
            return true;
        }

        private ArrayList styles = new ArrayList();
        private ArrayList symbols = new ArrayList();

        /// <summary>
        /// Code page reported by the last parse; -1 until ParseRtf runs.
        /// </summary>
        public int ansi_cpg = -1;

		/// <summary>
		/// Font table entry, kept in the parser's font list under the control word plus number,
		/// e.g. "f1".
		/// </summary>
		private class FontDef
		{
			public FontDef(string n, int c) { font_name = n; charset_id = c; }
			public string font_name;
			public int charset_id;
		}


		/// <summary>
		/// Turns the RTF string into a flat list of Text runs; the RtfPart subclasses do the
		/// scanning and call back into this object to change state or add text.
		/// </summary>
		private class RtfParser
		{
			// "FontName,font_name,charset_id"  
			Hashtable fontList;
			/// <summary>
			/// Index 0 is the document state, created lazily by GetCurrentState; each group entered
			/// while a state exists pushes a copy that it removes on exit.
			/// </summary>
			ArrayList stateStack;
			ArrayList textParts;
			/// <summary>
			/// Key of the default font, set by \deff or, failing that, by the first font definition
			/// read.
			/// </summary>
			string defFnt;
			public int ansi_cpg;

			private RtfParser()
			{
				fontList = new Hashtable(); 
				stateStack = new ArrayList();
				textParts = new ArrayList();
			}

			/// <summary>
			/// Creating the base state on first use lets the font table be read first, so the base
			/// state takes whatever font defFnt names at that moment.
			/// </summary>
			private State GetCurrentState()
			{
				if (stateStack.Count == 0) stateStack.Add(new State((FontDef)fontList[defFnt]));

				return (State)stateStack[stateStack.Count - 1];
			}

			/// <summary>
			/// Order of choice: code page 932 when the current font has charset 128, then the
			/// \ansicpg code page, then Encoding.Default, also used when that code page is unknown.
			/// The stack check avoids creating the base state just to pick an encoding.
			/// </summary>
			public Encoding GetCurrentEncoding() 
			{
				if (stateStack.Count != 0)
				{
					State s = GetCurrentState();
					if (s.f != null && s.f.charset_id == 0x80) 
					{
						return Encoding.GetEncoding(932); // CP932 (MS Windows)
					}
				}

				if (ansi_cpg!=0) 
				{
					try
					{
						return Encoding.GetEncoding(ansi_cpg);
					}
					catch (Exception)
					{
						// Failed. Unknown encoding
						return Encoding.Default;
					}
				}
				else
				{
					return Encoding.Default;
				}
			}

			public static RtfParser parse(string rtf)
			{
				RtfParser p = new RtfParser();
				// The string, outer braces included, becomes the body of a top-level group whose
				// first child is the braced document group; trailing whitespace and NUL characters
				// are trimmed so they form no text run.
				RtfGroup g = new RtfGroup(p, rtf.TrimStart().TrimEnd(new char[] { ' ', '\t', '\r', '\n', '\0' }));
				if (g.parse()) return p;
				return null;
			}

			public ArrayList TextParts { get { return textParts; } }

			public bool AddText(string text)
			{
				// The state is copied, so tags parsed later don't change runs already recorded.
				textParts.Add(new Text(text, new State(GetCurrentState())));
				return true;
			}

			public void SetDefaultFont(string fnt) {defFnt = fnt;}

			/// <summary>
			/// Scanner over one group's body; nextChild consumes it left to right, returning the
			/// next tag, text run or nested group, and null at the end.
			/// </summary>
			private abstract class RtfPart
			{
				protected readonly RtfParser context;
				private string body;
				/// <summary>
				/// i is the scan position and l the body length; tags and text have a null body, so
				/// l is 0 and their nextChild returns null at once.
				/// </summary>
				private int i;
				private int l;

				public RtfPart(RtfParser context, string body)
				{
					this.context = context;
					this.body = body;
					i = 0;
					l = (body != null) ? body.Length : 0;
				}

				private bool pendingMinus() { return body[i] == '-'; }
				private bool pendingBraces() { return body[i] == '{'; }
				private bool pendingSpace() { return body[i] == ' '; }
				private bool pendingDigit() { return (body[i] >= '0' && body[i] <= '9'); }
				private bool pendingLetter() { return (body[i] >= 'A' && body[i] <= 'Z') || (body[i] >= 'a' && body[i] <= 'z'); }
				private bool pendingText() { return body[i] != '\\' && body[i] != '{' && !pendingCR(); }
				private bool pendingCR() { return body[i] == '\n' || body[i] == '\r'; }


				protected RtfPart nextChild()
				{
					char ch;
					ArrayList ab = new ArrayList();
					while (i < l)
					{
						ch = body[i];
						if (ch == '\\')
						{
							// parse escape characters, 
							// sty forms 
							//  \'bb
							//  \u2007?
							
							if (i+1<l && body[i+1]=='\'') 
							{
								i++;
								// The two hex digits after the quote become one raw byte, and the
								// scan then moves past all four characters.
								ab.Add(Convert.ToByte(body.Substring(i+1, 2), 16));
								i++;
								i+=2;
								continue;
							} else if (i+1<l && body[i+1]=='u' && i+2<l && (Char.IsDigit(body[i+2]) || (body[i+2]=='-')) ) 
							{
								// Unicode symbol
								// match [-0-9]+
								int pos=1;
								i+=2;
								while(i+pos < l && Char.IsDigit(body[i+pos])) pos++;
								// The scan starts after the first character, so a leading minus is
								// kept; a negative value is RTF's signed form of a code above 32767.
								int val = Convert.ToInt32(body.Substring(i,pos), 10);
								if (val < 0) val += 65536;
								ch = Convert.ToChar(val);
								string ustr = ch.ToString();
								// A code point that GreekAlphabet names is replaced by that name
								// between dots; any other stays as the character itself.
								string greek = CALSARIX.Draw.Utils.GreekAlphabet.UnicodeToName(ustr);
								if (string.IsNullOrEmpty(greek))
									greek = ustr;
								else
									greek = "." + greek + ".";
                                i += pos;
								try
								{
                                    // Codes below 256 go in as one raw byte, later decoded with
                                    // the current encoding rather than as Unicode.
                                    if (val >= 0 && val < 256)
                                    {
                                        // case of single unicode symbol
                                        ab.Add(Convert.ToByte(val));
                                    }
                                    else
                                    {
                                        try
                                        {
                                            // Ascii letter?
                                            for (int j = 0; j < greek.Length; j++)
                                            {
                                                // Convert.ToByte throws OverflowException for a char
                                                // above 255, which sends the string to the catch
                                                // below.
                                                ab.Add(Convert.ToByte(greek[j]));
                                            }
                                        }
                                        catch
                                        {
                                            // Non-ASCII: use the current encoding
                                            var unicodeBytes = Encoding.Unicode.GetBytes(greek);
                                            // Only the first two bytes of the UTF-16 form, one
                                            // UTF-16 unit, are converted.
                                            var encodedBytes = Encoding.Convert(Encoding.Unicode, this.context.GetCurrentEncoding(), unicodeBytes, 0, 2);
                                            for (int j = 0; j < encodedBytes.Length; j++)
                                            {
                                                var tmp = encodedBytes[j];
                                                ab.Add(tmp);
                                            }
                                        }
                                    }

								} 
								catch { }
								i++;
								continue;

							} else if (i+1<l && body[i+1]=='\\')
							{
								// Backslash in character
								i++;
								ab.Add(Convert.ToByte('\\'));
								i++;
								continue;
							}

							// Pending bytes are flushed as a text run before a tag is read; i
							// stays on the backslash, so the next call reads the tag with an empty
							// buffer.
							if (ab.Count > 0 ) return new RtfText(context, context.GetCurrentEncoding().GetString((byte[])ab.ToArray(typeof(byte))));

							// Parse Tag
							int ss;
							// Tag example: for \fs24 followed by a space, the word is fs and the
							// parameter 24, and the space is consumed; for \b followed by another
							// tag, the parameter is an empty string, not null.
							int s = ++i;
							if (i < l && body[i] == '*' && body[i+1] == '\\') {
								// ignore *\ tag
								return new RtfTag(context, (new string(body[i++],1)), null);
							} else {
								while (i < l && pendingLetter()) i++;
							}
							
							// For \{ no letters follow the backslash, so this step takes the brace
							// itself as the control word, giving a tag named {.
							if ( (i<l) && ( body[i] == '{' )
							     && ( body[i-1]== '\\') 
							     && (pendingBraces())) 
							{
								i++;
							}
							
							ss = i; 
							// The parameter is an optional minus followed by digits.
							if (i < l) if (pendingMinus() || pendingDigit()) { i++; while (i < l && pendingDigit()) i++; }
							if (i < l && pendingSpace()) i++;
							return new RtfTag(context, body.Substring(s, ss - s), body.Substring(ss, i - ss).TrimEnd());

						} else if (ch == '{')
						{
							// text before the group keeps its place
							if (ab.Count > 0) return new RtfText(context, context.GetCurrentEncoding().GetString((byte[])ab.ToArray(typeof(byte))));
							// nested group
							int start = ++i;
							// Counts braces to find the matching close; the body excludes both
							// braces, e.g. {\b x} gives body \b x.
							int depth = 1;
							while (i < l && depth > 0)
							{
								ch = body[i++];
								if (ch == '{') depth++;
								else if (ch == '}') depth--;
							}
							return new RtfGroup(context, body.Substring(start, i - start - 1));
						}

						// Plain text runs until a backslash or brace; CR and LF characters are
						// dropped, as line breaks come from \par.
						while (i < l) 
						{
							// CR is ignored.
							if (pendingCR()) {i++; continue;}
							if (pendingText()) {
								if (body[i] < 0x0080)
								{
									ab.Add(Convert.ToByte(body[i]));
								} else
								{ 
									string s = "\\u" + ((int)body[i]).ToString("x4") + "?";
									for (int si=0; si<s.Length; si++) ab.Add(Convert.ToByte(s[si]));
								}
								i++;

							} else break;
						}

					} // while (i < l)

					// At the end of the body any remaining bytes form a last run; otherwise null
					// ends the loop in parse.
					if (ab.Count < 1) return null;
						return new RtfText(context, context.GetCurrentEncoding().GetString((byte[])ab.ToArray(typeof(byte))));
				}

				/// <summary>
				/// Default group handling: parse each remaining child in order and stop at the
				/// first failure.
				/// </summary>
				internal virtual bool parse()
				{
					for (RtfPart c = nextChild(); c != null; c = nextChild())
					{
						if (!c.parse()) return false;
					}
					return true;
				}
			}

			/// <summary>
			/// Leaf with no body; parsing adds its decoded text as a run in the current state.
			/// </summary>
			private class RtfText : RtfPart
			{
				public string text_str;
                
                public RtfText(RtfParser context, string str)
                    : base (context, null)
                {
                    text_str = str;
                }


                internal override bool parse()
                {
                    return context.AddText(text_str);
                }
			}

			private class RtfTag : RtfPart
			{
				private readonly string cword;
				private readonly string param;

				public RtfTag(RtfParser context, string cword, string param) 
					: base (context, null)
				{
					this.cword = cword;
					this.param = param;
				}

				public string CWord { get { return cword; } }
				public string Param  { get { return param;} }

				/// <summary>
				/// Updates the current State or adds text; unrecognised control words are ignored.
				/// Flag words such as b, i, ul, up, dn and m are on unless the parameter is "0", so
				/// \b and \b1 set bold and \b0 clears it.
				/// </summary>
				internal override bool parse()
				{
					// Process Tags
					if (CWord.Equals("deff")) 
					{
						// \deff0 names font key f0.
						context.SetDefaultFont("f"+Param);
                        
					} else if (CWord.Equals("f")) 
					{
						// Looks up the font by key, e.g. \f1 selects entry f1; a key not in the
						// Hashtable gives null.
						context.GetCurrentState().f = (FontDef)context.fontList[CWord+Param];
					} else if (CWord.Equals("fs")) 
					{
						context.GetCurrentState().fs = int.Parse(Param);
					} else if (CWord.Equals("b"))
					{
						context.GetCurrentState().b = (Param != null && !Param.Equals("0"));
					} else if (CWord.Equals("i")) 
					{
						context.GetCurrentState().i = (Param != null && !Param.Equals("0"));
					} else if (CWord.Equals("up"))
					{
						// Raised and lowered text exclude each other, so up, super, dn and sub
						// each clear the opposite flag.
						context.GetCurrentState().dn6 = false;
						context.GetCurrentState().up6 = (Param != null && !Param.Equals("0"));
					} else if (CWord.Equals("super")) 
					{
						context.GetCurrentState().dn6 = false;
						context.GetCurrentState().up6 = true;
					} else if (CWord.Equals("dn"))
					{
						context.GetCurrentState().up6 = false;
						context.GetCurrentState().dn6 = (Param != null && !Param.Equals("0"));
					} else if (CWord.Equals("sub")) 
					{
						context.GetCurrentState().up6 = false;
						context.GetCurrentState().dn6 = true;
					} else if (CWord.Equals("nosupersub")) 
					{
						context.GetCurrentState().up6 = false;
						context.GetCurrentState().dn6 = false;
					} else if (CWord.Equals("plain")) 
					{
						// Resets the emphasis flags only; font, size and m are left as they are.
						context.GetCurrentState().up6 = false;
						context.GetCurrentState().dn6 = false;
						context.GetCurrentState().b = false;
						context.GetCurrentState().i = false;
						context.GetCurrentState().ul = false;
					} else if (CWord.Equals("ul")) 
					{
						context.GetCurrentState().ul = (Param != null && !Param.Equals("0"));
					} else if (CWord.Equals("ulnone")) 
					{
						context.GetCurrentState().ul = false;
					} else if (CWord.Equals("m")) 
					{
						context.GetCurrentState().m = (Param != null && !Param.Equals("0"));
					} else if (CWord.Equals("par")) 
					{
						// A paragraph mark becomes a newline run; ParseRtf drops only the final
						// one.
						context.AddText("\n");
					} else if (CWord.Equals("'")) {
						int code;
						code = int.Parse(Param, System.Globalization.NumberStyles.HexNumber);
						char c = (char)code;
						context.AddText(c.ToString());
					} else if (CWord.Equals("*")) {
						context.AddText("*");
					} else if (CWord.Equals(":")) {
						context.AddText(":");
                    } else if (CWord.Equals("\\"))
                    {
                        context.AddText("\\");
                    }
                    else if (CWord.Equals("_")) {
						context.AddText("_");
					} else if (CWord.Equals("{")) {
						context.AddText("{");
					} else if (CWord.Equals("|")) {
						context.AddText("|");
					} else if (CWord.Equals("}")) {
						context.AddText("{");
					} else if (CWord.Equals("~")) {
						context.AddText("~");
					} else if (CWord.Equals("ansicpg")) {
						context.ansi_cpg = Convert.ToInt32(param);
					} 

					return true;
				}
            }

			/// <summary>
			/// Destinations tested in parse are skipped whole, the font table fills the font list,
			/// and any other group runs its children inside its own State copy.
			/// </summary>
			private class RtfGroup : RtfPart
			{
				public RtfGroup(RtfParser context, string body)
					: base (context, body)
				{}

                /// <summary>
                /// Reads one definition such as {\f1\fcharset0 Sans;}: key f1, charset 0, name Sans
                /// with the trailing semicolon removed. With several text runs the last wins; a
                /// group lacking an f tag or a name adds nothing, and Hashtable.Add throws on a key
                /// already present.
                /// </summary>
                private bool parseFontDef()
				{
					RtfTag t0 = null;
					RtfText t1 = null;

					int charset_id_temp = 0;

					for (RtfPart p = nextChild(); p != null; p = nextChild())
					{
						if (p is RtfTag) 
						{
							RtfTag t = (RtfTag)p;
							if (t.CWord.Equals("f")) { t0=(RtfTag)p; }
							else if (t.CWord.Equals("fcharset")) { charset_id_temp = Convert.ToInt32(t.Param);}
						} else if (p is RtfText)
						{
							t1=(RtfText)p;
						}
					}

					if (t0!=null && t1!=null)
					{
						string n = t1.text_str;
                        context.fontList.Add(t0.CWord+t0.Param, new FontDef(n.TrimEnd(new char[] {';'}), charset_id_temp));
						// デフォルトフォントの設定
						if (context.defFnt == null) context.defFnt = t0.CWord+t0.Param;
					}
					return true;
                }

				/// <summary>
				/// Only nested groups inside the font table are read; tags and text directly in it
				/// are skipped.
				/// </summary>
				private bool parseFontTable()
				{
	                for (RtfPart p = nextChild(); p != null; p = nextChild())
						if (p is RtfGroup) ((RtfGroup)p).parseFontDef();
		            return true;
				}

				internal override bool parse()
				{
					RtfPart p = nextChild();

					if (p is RtfTag) {
						RtfTag t = (RtfTag)p;
						if (t.CWord.Equals("footnote") || t.CWord.Equals("header") || t.CWord.Equals("footer") 
							|| t.CWord.Equals("pict") || t.CWord.Equals("info") || t.CWord.Equals("stylesheet")
							|| t.CWord.Equals("colortbl") || t.CWord.Equals("*")) {
							// ignore 
							return true;
						} else if (t.CWord.Equals("fonttbl")) {
							// handle font table
							return parseFontTable();
						} 
					}

					// The first child is parsed here since nextChild has already consumed it; an
					// empty group returns null and this call throws.
					// a group's formatting ({\sub 2}) ends with the group
					int saved = context.stateStack.Count;
					// A group entered with an empty stack pushes nothing; the base state it
					// creates lazily is removed with the rest at the end.
					if (saved > 0) context.stateStack.Add(new State(context.GetCurrentState()));
					bool ok = p.parse() && base.parse();
					// Trimming back to the saved count also drops any states a child left behind.
					context.stateStack.RemoveRange(saved, context.stateStack.Count - saved);
					return ok;
				}

			} // class RtfGroup

			/// <summary>
			/// Formatting in force: font, size in RTF half-points (-1 until \fs), and the flags
			/// ParseRtf packs into emphasis bits.
			/// </summary>
			internal class State 
			{
                public FontDef f;
                public int fs = -1;
                public bool b = false, i = false, m = false;
                public bool up6 = false, dn6 = false;
                public bool ul = false;

				internal State(FontDef f)
				{
					this.f = f;
				}

				/// <summary>
				/// The copy shares the FontDef object but copies each flag, so a nested group's
				/// changes stay in its copy.
				/// </summary>
				internal State(State state)
				{
				    f = state.f;
					fs = state.fs;
					b = state.b;
					i = state.i;
					m = state.m;
					up6 = state.up6;
					dn6 = state.dn6;
					ul = state.ul;
				}
            }
 
			/// <summary>
			/// A run of text with the state it was added in.
			/// </summary>
			internal class Text
			{
				public string text;
				public State state;

				public Text(string text, State state)
				{
					this.text = text;
					this.state = state;
                }
            } //class Text

		} // private class RtfParser

        /// <summary>
        /// Style table entry; ParseRtf compares entries with the Equals overload below to reuse
        /// them.
        /// </summary>
        public class TextStyle
        {
            // the names of the other fields are use in the whole bsl/clipboard
            // as we want to remain compatible with all of these they stayed the same
            public String FontName;
            public byte FontEmphasis;
            public short FontSize;

			/// <summary>
			/// Font name encoded like the text: code page 932 for charset 128, Encoding.Default
			/// otherwise.
			/// </summary>
			public byte[] FontNameBytes;
			public int Charset;

			public TextStyle(String fontName, byte fontEmphasis, short fontSize, int charset_id) 
            {
                FontName = fontName;
                FontEmphasis = fontEmphasis;
                FontSize = fontSize;
                Charset = charset_id;

                if (charset_id==0x80) // SHIFTJIS_CHARSET
                {
                    var iso2022jp = Encoding.GetEncoding(932); // CP932 (ShiftJIS: MS Windows)
                    var unicode = Encoding.Unicode;
                    var unicodeBytes = unicode.GetBytes(fontName);
                    FontNameBytes = Encoding.Convert(unicode, iso2022jp, unicodeBytes);
                }
                else
                {
                    FontNameBytes = Encoding.Default.GetBytes(fontName);
                }
            }

            /// <summary>
            /// All four values must match, and a style with a null name never matches.
            /// </summary>
            public bool Equals(String fontName, byte fontEmphasis, short fontSize, int charset_id) 
            {
                return     (FontName != null)
                        && (FontName.Equals(fontName)) 
                        && (FontEmphasis == fontEmphasis) 
                        && (FontSize == fontSize)
						&& (Charset == charset_id);
            }

        } // class TextStyle

    } // class SkcTextLib
}
