/*
 * Holds a text record (raw text bytes, line starts and per-character font style runs) and renders
 * it either as a plain string or as an RTF document. GetRTF writes a font table from the styles
 * found in the supplied font dictionary. It then walks the bytes once, inserting paragraph breaks
 * at line starts, style control words where a run begins, and hex escapes for bytes 128 and up.
 * Text in formula style is buffered and passed to RTFFromFormula, which turns element counts into
 * subscripts.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Text;
using CALSARIX.Draw.Utils;

namespace CALSARIX.Draw.Chemistry.IO {
    internal class CDXText : CDXObject {
        private const double version = 4.0;
        /// <summary>
        /// These are style bits combined in FontStyle.FontType; CDXFormula is the subscript and
        /// superscript bits together (0x20 | 0x40).
        /// </summary>
        internal const uint CDXPlain = 0x00000000;
        internal const uint CDXBold = 0x00000001;
        internal const uint CDXItalic = 0x00000002;
        internal const uint CDXUnderline = 0x00000004;
        internal const uint CDXOutline = 0x00000008;
        internal const uint CDXShadow = 0x00000010;
        internal const uint CDXSubscript = 0x00000020;
        internal const uint CDXSuperscript = 0x00000040;
        internal const uint CDXFormula = 0x00000060;


        /// <summary>
        /// Keyed by the character index where a style run starts; AddStyleRun overwrites an
        /// existing run at the same index.
        /// </summary>
        private Dictionary<uint, FontStyle> styleRun =
            new Dictionary<uint, FontStyle>();

        public CDXText(uint id, uint parentid) : base(id, parentid) { }

        internal void AddStyleRun(uint symbolNum, FontStyle fontStyle) {
            styleRun[symbolNum] = fontStyle;
        }

        /// <summary>
        /// Looks up the run stored at character index 0; with no runs at all it returns null.
        /// </summary>
        internal FontStyle GetFirstFontStyle() {
            if (styleRun.Values.Count == 0) {
                return null;
            }
            return styleRun[0];
        }

        public int Justification {
            get;
            set;
        }

        internal uint[] LineStarts {
            get;
            set;
        }

        public int LineHeight {
            get;
            set;
        }

        public Boolean InterpretChemically {
            get;
            set;
        }
        public byte[] Text {
            get;
            set;
        }

        private Boolean formula_mode;


        internal Boolean Formula_mode => formula_mode;

        internal String GetText() {
            // Decodes with Encoding.Default, whose code page depends on the runtime and system.
            return System.Text.Encoding.Default.GetString(Text);
        }

        internal String GetRTF(Dictionary<uint, Font> fonts) {
            StringBuilder rtf = new StringBuilder();
            rtf.Append("{\\rtf1\\defformat\\pc \n");
            rtf.Append("{\\fonttbl \n");
            // In Shift-JIS mode every text byte and every font name is written as a hex escape
            // under charset 128.
            bool shiftJis = DrawUtil.Encoding == DrawUtil.SJisEncoding &&
                DrawUtil.ByteArrayContains8bitChars(Text, Text.Length);
            List<string> fontNames = new List<String>();
            foreach (FontStyle fontStyle in styleRun.Values) {
                Font font = null;
                if (fonts.ContainsKey(fontStyle.ID)) {
                    font = fonts[fontStyle.ID];
                    // Styles whose font ID is missing from fonts get no font-table entry.
                    if (!fontNames.Contains(font.Name)) {
                        rtf.Append("   {\\f" + fontStyle.ID);

                        if (shiftJis) {
                            rtf.Append("\\fcharset128");
                            // Code page 932 is Shift-JIS; the font name is converted into it from
                            // UTF-16, and each resulting byte is written as an RTF hex escape.
                            Encoding shiftJisEncoding = Encoding.GetEncoding(932);
                            byte[] nameBytes = Encoding.Unicode.GetBytes(font.Name);
                            foreach (byte nameByte in Encoding.Convert(
                                Encoding.Unicode, shiftJisEncoding, nameBytes)) {
                                rtf.Append("\\'" + nameByte.ToString("x2"));
                            }
                            rtf.Append(";}\n");
                        } else {
                            if (font.Name.Equals("Symbol")) {
                                rtf.Append("\\fcharset2 ");
                            } else if (font.Name.Contains("Greek")) {
                                rtf.Append("\\fcharset161 ");
                            } else if (font.Name.Contains("CYR")) {
                                rtf.Append("\\fcharset204 ");
                            } else {
                                rtf.Append("\\fcharset0 ");
                            }
                            rtf.Append(font.Name + ";}\n");
                            // Recording the name makes later styles that use the same font name
                            // share this one entry.
                            fontNames.Add(font.Name);
                        }
                    }
                }
            }
            rtf.Append("}");
            // This is the local formula state for the walk below; it shadows the formula_mode
            // field.
            Int32 formula_mode = -1; // -1 for off, +1 for on
            CDXText.FontStyle lastFontStyle = null;
            string toAdd = null;
            uint lineIndex = 0;

            for (uint i = 0; i < Text.Length; i++) {
                // A \par is written whenever i reaches the current line start, and lineIndex stops
                // at the last entry so it never indexes past the array. For example, LineStarts
                // [0, 5] writes a \par before byte 0 and before byte 5.
                if (LineStarts != null && LineStarts[lineIndex] == i) {
                    // Pending formula text is flushed before the break so its characters stay on
                    // their own line.
                    if (!String.IsNullOrEmpty(toAdd)) {
                        rtf.Append(RTFFromFormula(toAdd));
                        toAdd = string.Empty;
                    }
                    rtf.Append("\\par\n");
                    if (lineIndex + 1 < LineStarts.Length) {
                        lineIndex++;
                    }
                }
                // Styles are compared by reference, so a run that reuses the same FontStyle object
                // emits no new control words.
                if (styleRun.ContainsKey(i) && lastFontStyle != styleRun[i]) {
                    if (!String.IsNullOrEmpty(toAdd)) {
                        rtf.Append(RTFFromFormula(toAdd));
                        toAdd = string.Empty;
                    }
                    CDXText.FontStyle fontStyle = styleRun[i];
                    lastFontStyle = fontStyle;
                    rtf.Append("\n\\plain \n");
                    // RTF's \fs counts half-points, hence Size times two: a Size of 10 becomes
                    // \fs20.
                    rtf.Append("\\f" + fontStyle.ID + "\\fs" + fontStyle.Size*2);
                    if ((fontStyle.FontType & 1) != 0) {
                        rtf.Append("\\b ");
                    }
                    if ((fontStyle.FontType & 2) != 0) {
                        rtf.Append("\\i ");
                    }
                    if ((fontStyle.FontType & 4) != 0) {
                        rtf.Append("\\ul ");
                    }
                    // The checks use >= on the whole FontType, so the higher bits decide. For
                    // example, 0x61 (bold formula) turns on formula mode, 0x41 gives \super and
                    // 0x21 gives \sub. Any value from 0x60 up, including bits above it, also falls
                    // into formula mode.
                    formula_mode = -1;
                    if (fontStyle.FontType >= CDXFormula) {
                        formula_mode = 1;
                    } else if (fontStyle.FontType >= CDXSuperscript) {
                        rtf.Append("\\super ");
                    } else if (fontStyle.FontType >= CDXSubscript) {
                        rtf.Append("\\sub ");
                    }
                    if (rtf[rtf.Length - 1] != ' ') rtf.Append(" ");   // ends the last control word; a second space would be text
                }
                // Byte 13 becomes \par only without LineStarts, since line starts already produce
                // the breaks.
                if (Text[i] == 13) {
                    if (LineStarts == null) {
                        rtf.Append("\\par\n");
                    }
                } else if (shiftJis) {
                    rtf.Append("\\'" + Text[i].ToString("x"));
                } else if (Text[i] == '\\' || Text[i] == '{' ||
                           Text[i] == '}') {
                    rtf.Append("\\" + ((char)Text[i]).ToString());
                } else if (Text[i] >= 128) {
                    
                    rtf.Append("\\'" + Text[i].ToString("x"));
                } else if (formula_mode == 1) {
                    toAdd += ((char)Text[i]).ToString();
                } else {
                    rtf.Append((char)Text[i]);
                }
            }

            if (toAdd != null && toAdd.Length > 0 && !toAdd.Equals(string.Empty)) {
                rtf.Append(RTFFromFormula(toAdd));
                toAdd = string.Empty;
            }
            rtf.Append("\n}");
            string returnString = rtf.ToString();
            this.formula_mode = false;
            return GreekAlphabet.ReplaceSymbolWithUnicode2(returnString);
        }

        /// <summary>
        /// Digits directly after a letter, ']' or ')' become {\sub n}, except a count of exactly 1,
        /// which is dropped. Other digit runs stay as plain text, and '.' becomes {\'b7}. For
        /// example, "CuSO4.5H2O" gives "CuSO{\sub 4}{\'b7}5H{\sub 2}O". Only non-digit characters
        /// update last, so a multi-digit count such as 12 is judged by the character before it.
        /// </summary>
        internal static string RTFFromFormula(string formula) {
            string wholeString = formula;
            StringBuilder toReturn = new StringBuilder();
            char last = ' ';
            string number = "";
            for (int i = 0; i < wholeString.Length; i++) {
                if (Char.IsDigit(wholeString[i])) {
                    number += wholeString[i];
                } else {
                    if (!String.IsNullOrEmpty(number)) {
                        if (Char.IsLetter(last) || last.Equals(']') ||
                            last.Equals(')')) {
                            if (!number.Equals("1")) {
                                toReturn.Append(
                                    String.Format("{{\\sub {0}}}", number));
                            }
                        } else {
                            toReturn.Append(number);
                        }
                        number = "";
                        if (wholeString[i].Equals('.')) {
                            toReturn.Append(@"{\'b7}");
                        } else {
                            toReturn.Append(wholeString[i]);
                        }
                    } else {
                        if (wholeString[i].Equals('.')) {
                            toReturn.Append(@"{\'b7}");
                        } else {
                            toReturn.Append(wholeString[i]);
                        }
                    }
                    last = wholeString[i];
                }
            }
            if (!String.IsNullOrEmpty(number)) {
                if (Char.IsLetter(last) || last.Equals(']') ||
                    last.Equals(')')) {
                    if (!number.Equals("1")) {
                        toReturn.Append(
                            String.Format("{{\\sub {0}}}", number));
                    }
                } else {
                    toReturn.Append(number);
                }
            }
            return toReturn.ToString();
        }

        /// <summary>
        /// FontType packs the style bits; Bold, Italic and Underline test masks 1, 2 and 4 of it.
        /// </summary>
        internal class FontStyle {
            private uint id;
            private uint type;
            private uint size;
            private uint color;

            public FontStyle(uint id, uint type, uint size, uint color) {
                this.id = id;
                this.type = type;
                this.size = size;
                this.color = color;
            }

            internal uint ID => id;

            internal uint FontType => type;

            internal uint Size => size;

            internal uint Color => color;

            internal Boolean Italic => (FontType & 2) != 0;

            internal Boolean Bold => (FontType & 1) != 0;

            internal Boolean Underline => (FontType & 4) != 0;
        }
    }
}
