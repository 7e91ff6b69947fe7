// Stands in for the text store of the Windows RichEdit text services (ITextServices of msftedit/riched20):
// plain text with a character format per character (the paragraph alignment is kept on every character
// of its paragraph), an RTF reader/writer for the subset RichEdit writes for text boxes, and snapshots for undo.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Globalization;
using System.Text;

namespace CALSARIX.Draw.TextServicesWrapper
{
    /// <summary>Format of one character. Script: -1 subscript, 0 normal, 1 superscript. Empty colours are "auto".</summary>
    public struct RichCharFormat
    {
        public string Face;
        public int Twips;
        public bool Bold, Italic, Underline, Strike;
        public int Script;
        public Color Color, BackColor;
        public int Align; // paragraph alignment, RichEdit PFA_ value (1 left, 2 right, 3 center, 4 justify)

        public static RichCharFormat Default(string face, int twips)
        {
            return new RichCharFormat { Face = face, Twips = twips, Align = 1, Color = Color.Empty, BackColor = Color.Empty };
        }

        public FontStyle Style
        {
            get
            {
                return (Bold ? FontStyle.Bold : 0) | (Italic ? FontStyle.Italic : 0)
                    | (Underline ? FontStyle.Underline : 0) | (Strike ? FontStyle.Strikeout : 0);
            }
        }
    }

    public class RichTextDocument
    {
        public readonly StringBuilder Text = new StringBuilder();
        public readonly List<RichCharFormat> Formats = new List<RichCharFormat>();
        public RichCharFormat DefaultFormat = RichCharFormat.Default("Arial", 200);

        public int Length { get { return Text.Length; } }

        public RichCharFormat FormatAt(int i)
        {
            if (Formats.Count == 0) return DefaultFormat;
            return Formats[Math.Max(0, Math.Min(i, Formats.Count - 1))];
        }

        public void Clear() { Text.Clear(); Formats.Clear(); }

        public void Insert(int pos, string s, RichCharFormat f)
        {
            pos = Math.Max(0, Math.Min(pos, Length));
            // Line breaks are stored as '\n' here, whereas RichEdit keeps a carriage return as its
            // paragraph mark.
            s = s.Replace("\r\n", "\n").Replace('\r', '\n');
            Text.Insert(pos, s);
            for (int i = 0; i < s.Length; i++) Formats.Insert(pos + i, f);
        }

        public void Insert(int pos, RichTextDocument d)
        {
            pos = Math.Max(0, Math.Min(pos, Length));
            Text.Insert(pos, d.Text.ToString());
            Formats.InsertRange(pos, d.Formats);
        }

        public void Delete(int start, int end)
        {
            start = Math.Max(0, start); end = Math.Min(end, Length);
            if (end <= start) return;
            Text.Remove(start, end - start);
            Formats.RemoveRange(start, end - start);
        }

        public void Apply(int start, int end, Func<RichCharFormat, RichCharFormat> change)
        {
            for (int i = Math.Max(0, start); i < Math.Min(end, Length); i++) Formats[i] = change(Formats[i]);
        }

        /// <summary>Start and end (after the paragraph mark) of the paragraphs touching [start, end).</summary>
        public void ParagraphRange(ref int start, ref int end)
        {
            string t = Text.ToString();
            while (start > 0 && t[start - 1] != '\n') start--;
            if (end <= start) end = start;
            while (end < t.Length && (end == start || t[end - 1] != '\n')) end++;
        }

        public RichTextDocument Copy(int start, int end)
        {
            var d = new RichTextDocument { DefaultFormat = DefaultFormat };
            start = Math.Max(0, start); end = Math.Min(end, Length);
            if (end > start)
            {
                d.Text.Append(Text.ToString(start, end - start));
                d.Formats.AddRange(Formats.GetRange(start, end - start));
            }
            return d;
        }

        public void CopyFrom(RichTextDocument d)
        {
            Clear();
            Text.Append(d.Text.ToString());
            Formats.AddRange(d.Formats);
            DefaultFormat = d.DefaultFormat;
        }

        // ---------------------------------------------------------------- RTF writer

        public string ToRtf() { return ToRtf(0, Length); }

        public string ToRtf(int start, int end)
        {
            var fonts = new List<string>();
            var colors = new List<Color>();
            Func<string, int> fontIndex = f => { int k = fonts.IndexOf(f); if (k < 0) { fonts.Add(f); k = fonts.Count - 1; } return k; };
            Func<Color, int> colorIndex = c =>
            {
                if (c.IsEmpty) return 0;
                int k = colors.FindIndex(x => x.ToArgb() == c.ToArgb());
                if (k < 0) { colors.Add(c); k = colors.Count - 1; }
                return k + 1;
            };
            fontIndex(DefaultFormat.Face);
            var body = new StringBuilder();
            start = Math.Max(0, start); end = Math.Min(end, Length);
            int i = start;
            bool newPara = true;
            RichCharFormat? last = null;
            while (i < end || (newPara && i == start))
            {
                RichCharFormat f = i < end ? Formats[i] : DefaultFormat;
                if (newPara)
                {
                    body.Append("\\pard").Append(f.Align == 3 ? "\\qc" : f.Align == 2 ? "\\qr" : f.Align == 4 ? "\\qj" : "\\ql");
                    newPara = false;
                    last = null;
                }
                if (i >= end) break;
                if (last == null || !Same(last.Value, f))
                {
                    body.Append("\\plain\\f").Append(fontIndex(f.Face)).Append("\\fs").Append(Math.Max(1, (int)Math.Round(f.Twips / 10.0)));
                    if (f.Bold) body.Append("\\b");
                    if (f.Italic) body.Append("\\i");
                    if (f.Underline) body.Append("\\ul");
                    if (f.Strike) body.Append("\\strike");
                    if (f.Script < 0) body.Append("\\sub");
                    if (f.Script > 0) body.Append("\\super");
                    if (!f.Color.IsEmpty) body.Append("\\cf").Append(colorIndex(f.Color));
                    if (!f.BackColor.IsEmpty) body.Append("\\highlight").Append(colorIndex(f.BackColor));
                    body.Append(' ');
                    last = f;
                }
                char ch = Text[i++];
                if (ch == '\n') { body.Append("\\par\r\n"); newPara = true; }
                else if (ch == '\t') body.Append("\\tab ");
                else if (ch == '\\' || ch == '{' || ch == '}') body.Append('\\').Append(ch);
                else if (ch > 127) body.Append("\\u").Append((int)(short)ch).Append('?');
                else body.Append(ch);
            }
            var rtf = new StringBuilder("{\\rtf1\\ansi\\ansicpg1252\\deff0{\\fonttbl");
            for (int k = 0; k < fonts.Count; k++) rtf.Append("{\\f").Append(k).Append("\\fnil ").Append(fonts[k]).Append(";}");
            rtf.Append("}\r\n{\\colortbl ;");
            foreach (Color c in colors) rtf.Append("\\red").Append(c.R).Append("\\green").Append(c.G).Append("\\blue").Append(c.B).Append(';');
            rtf.Append("}\r\n").Append(body).Append("}\r\n");
            return rtf.ToString();
        }

        static bool Same(RichCharFormat a, RichCharFormat b)
        {
            return a.Face == b.Face && a.Twips == b.Twips && a.Bold == b.Bold && a.Italic == b.Italic && a.Underline == b.Underline
                && a.Strike == b.Strike && a.Script == b.Script && a.Color.ToArgb() == b.Color.ToArgb() && a.Color.IsEmpty == b.Color.IsEmpty
                && a.BackColor.ToArgb() == b.BackColor.ToArgb() && a.BackColor.IsEmpty == b.BackColor.IsEmpty;
        }

        // ---------------------------------------------------------------- RTF reader

        static readonly HashSet<string> SkippedGroups = new HashSet<string> {
            "stylesheet", "info", "pict", "object", "header", "footer", "headerl", "headerr", "footerl", "footerr",
            "listtable", "listoverridetable", "revtbl", "rsidtbl", "generator", "xmlnstbl", "themedata", "colorschememapping",
            "latentstyles", "datastore", "fldinst", "nonshppict", "filetbl", "pgdsctbl", "mmathPr" };

        /// <summary>Parses RTF (or plain text, when s is not RTF) into a new document.</summary>
        public static RichTextDocument FromRtf(string s, RichCharFormat defaults)
        {
            var d = new RichTextDocument { DefaultFormat = defaults };
            if (string.IsNullOrEmpty(s)) return d;
            if (!s.TrimStart().StartsWith("{\\rtf", StringComparison.Ordinal)) { d.Insert(0, s, defaults); return d; }

            var fonts = new Dictionary<int, string>();
            var colors = new List<Color>();
            int deff = 0, ucSkip = 1, pendingSkip = 0;
            var stack = new Stack<ParseState>();
            var st = new ParseState { F = defaults, Dest = 0 };
            int curFont = 0; var fontName = new StringBuilder();
            int r = -1, g = -1, b = -1;
            int paraStart = 0, align = defaults.Align;
            Encoding ansi;
            try { ansi = Encoding.GetEncoding(1252); } catch { ansi = Encoding.GetEncoding(28591); }

            Action<string> emit = text =>
            {
                if (st.Dest == 0) d.Insert(d.Length, text, st.F);
                else if (st.Dest == 1) fontName.Append(text);
            };
            Action<char> emitChar = c =>
            {
                if (pendingSkip > 0) { pendingSkip--; return; }
                if (st.Dest == 2 && c == ';') { colors.Add(r < 0 && g < 0 && b < 0 ? Color.Empty : Color.FromArgb(Math.Max(r, 0), Math.Max(g, 0), Math.Max(b, 0))); r = g = b = -1; return; }
                if (st.Dest == 1 && c == ';') { fonts[curFont] = fontName.ToString().Trim(); fontName.Clear(); return; }
                emit(c.ToString());
            };
            Action endPara = () =>
            {
                for (int k = paraStart; k < d.Length; k++) { var f = d.Formats[k]; f.Align = align; d.Formats[k] = f; }
                paraStart = d.Length;
            };

            int i = 0, n = s.Length;
            bool groupStart = false;
            while (i < n)
            {
                char c = s[i];
                if (c == '{') { stack.Push(st); groupStart = true; i++; continue; }
                if (c == '}')
                {
                    if (st.Dest == 1 && fontName.Length > 0) { fonts[curFont] = fontName.ToString().Trim().TrimEnd(';'); fontName.Clear(); }
                    if (stack.Count == 0) break;
                    st = stack.Pop(); groupStart = false; i++; continue;
                }
                if (c == '\r' || c == '\n') { i++; continue; }
                if (c != '\\') { groupStart = false; if (st.Dest != 3) emitChar(c); i++; continue; }
                // control symbol or word
                i++;
                if (i >= n) break;
                char c1 = s[i];
                if (!char.IsLetter(c1))
                {
                    i++;
                    bool wasStart = groupStart; groupStart = false;
                    if (st.Dest == 3) { if (c1 == '\'') i += 2; continue; }
                    if (c1 == '*') { if (wasStart) st.Dest = 3; continue; }
                    if (c1 == '\'')
                    {
                        int code;
                        if (i + 2 <= n && int.TryParse(s.Substring(i, 2), NumberStyles.HexNumber, null, out code))
                            emitChar(ansi.GetString(new[] { (byte)code })[0]);
                        i += 2; continue;
                    }
                    if (c1 == '~') emitChar('\u00A0');
                    else if (c1 == '_') emitChar('-');
                    else if (c1 == '\\' || c1 == '{' || c1 == '}') emitChar(c1);
                    else if (c1 == '\r' || c1 == '\n') { if (st.Dest == 0) { emit("\n"); endPara(); } }
                    continue;
                }
                int ws = i;
                while (i < n && char.IsLetter(s[i])) i++;
                string word = s.Substring(ws, i - ws);
                bool hasParam = false; int param = 0;
                int ps = i;
                if (i < n && (s[i] == '-' || char.IsDigit(s[i])))
                {
                    i++;
                    while (i < n && char.IsDigit(s[i])) i++;
                    hasParam = int.TryParse(s.Substring(ps, i - ps), out param);
                }
                if (i < n && s[i] == ' ') i++;
                bool atStart = groupStart; groupStart = false;
                if (st.Dest == 3) continue;
                if (atStart && SkippedGroups.Contains(word)) { st.Dest = 3; continue; }
                var fm = st.F;
                bool on = !hasParam || param != 0;
                switch (word)
                {
                    case "fonttbl": st.Dest = 1; break;
                    case "colortbl": st.Dest = 2; break;
                    case "deff": deff = param; break;
                    case "f":
                        if (st.Dest == 1) { curFont = param; fontName.Clear(); }
                        else { string face; if (fonts.TryGetValue(param, out face)) fm.Face = face; }
                        break;
                    case "red": r = param; break;
                    case "green": g = param; break;
                    case "blue": b = param; break;
                    case "uc": ucSkip = param; break;
                    case "u": emitChar((char)(param < 0 ? param + 65536 : param)); pendingSkip = ucSkip; break;
                    // Both \par and \line insert '\n' here, and only \par ends the paragraph for
                    // alignment, whereas RichEdit stores a \line break as a vertical tab
                    // character, unlike its paragraph mark.
                    case "par": case "line": if (st.Dest == 0) { emit("\n"); if (word == "par") endPara(); } break;
                    case "tab": emitChar('\t'); break;
                    case "emdash": emitChar('\u2014'); break;
                    case "endash": emitChar('\u2013'); break;
                    case "bullet": emitChar('\u2022'); break;
                    case "lquote": emitChar('\u2018'); break;
                    case "rquote": emitChar('\u2019'); break;
                    case "ldblquote": emitChar('\u201C'); break;
                    case "rdblquote": emitChar('\u201D'); break;
                    case "pard": align = defaults.Align; break;
                    case "ql": align = 1; break;
                    case "qr": align = 2; break;
                    case "qc": align = 3; break;
                    case "qj": align = 4; break;
                    case "plain":
                        { string face; int a = fm.Align; fm = defaults; fm.Align = a; if (fonts.TryGetValue(deff, out face)) fm.Face = face; }
                        break;
                    case "fs": if (hasParam) fm.Twips = param * 10; break;
                    case "b": fm.Bold = on; break;
                    case "i": fm.Italic = on; break;
                    case "ul": fm.Underline = on; break;
                    case "ulnone": fm.Underline = false; break;
                    case "strike": fm.Strike = on; break;
                    case "sub": fm.Script = -1; break;
                    case "super": fm.Script = 1; break;
                    case "nosupersub": fm.Script = 0; break;
                    case "up": fm.Script = on ? 1 : 0; break;
                    case "dn": fm.Script = on ? -1 : 0; break;
                    case "cf": fm.Color = param >= 0 && param < colors.Count ? colors[param] : Color.Empty; break;
                    case "cb": case "highlight": fm.BackColor = param > 0 && param < colors.Count ? colors[param] : Color.Empty; break;
                }
                st.F = fm;
            }
            endPara();
            // RichEdit keeps a final paragraph mark that is not part of the text.
            if (d.Length > 0 && d.Text[d.Length - 1] == '\n') d.Delete(d.Length - 1, d.Length);
            return d;
        }

        struct ParseState { public RichCharFormat F; public int Dest; } // Dest: 0 text, 1 font table, 2 colour table, 3 skipped
    }
}
