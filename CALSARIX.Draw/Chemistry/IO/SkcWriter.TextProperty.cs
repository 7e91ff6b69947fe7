using System;
using System.IO;
using System.Text;

namespace CALSARIX.Draw.Chemistry.IO
{
    public partial class SkcWriter
    {
        /// <summary>
        /// Writes a text object's CALSARIXEdittext record, in the layout of
        /// writeCALSARIXTextProperty_Plain: record size, 12 reserved bytes, symbol count, style
        /// count, wrap flags, alignment, one 35-byte entry per style (32-byte font name, emphasis,
        /// size in decipoints) and one word per character (style index in the high byte). RTF
        /// text is split into styles by SkcTextLib; plain text gets one Arial 10 pt style (100 decipoints).
        /// formulaMode marks every style as formula text and fontScale scales the sizes.
        /// </summary>
        internal void writeCALSARIXTextProperty(string text, bool isRtf, bool autoWrapAllowed, int text_align, bool formulaMode, float fontScale)
        {
            SkPropertiesType property = SkPropertiesType.CALSARIXEdittext;
            SkcTextLib lib = new SkcTextLib();
            SkcTextLib.TextStyle[] styles;
            short[] symbols;
            if (isRtf && lib.ParseRtf(text ?? string.Empty) && lib.Styles.Length > 0)
            {
                styles = lib.Styles;
                symbols = lib.Symbols;
            }
            else
            {
                styles = new[] { new SkcTextLib.TextStyle("Arial", 0, 100, 0) };
                byte[] bytes = Utils.DrawUtil.Encoding.GetBytes(text ?? string.Empty);
                symbols = new short[bytes.Length];
                for (int i = 0; i < bytes.Length; i++) symbols[i] = bytes[i];
            }
            if (WriterMode == Mode.Binary)
            {
                BinaryWriter writertyped = (BinaryWriter)writer;
                int wrapFlags = autoWrapAllowed ? 0xC000 : 0x2000;
                ushort alignment = text_align == 0 ? (ushort)17 : (ushort)text_align;
                Int16 recordSize = (Int16)(26 + styles.Length * 35 + symbols.Length * 2 + 14);
                WritePropertyTag(property);
                writertyped.Write((Int16)(sizeofshort + sizeofshort + recordSize));
                writertyped.Write(recordSize);
                writertyped.Write(new byte[12]);
                writertyped.Write(symbols.Length);
                writertyped.Write(styles.Length);
                writertyped.Write(wrapFlags);
                writertyped.Write(alignment);
                foreach (SkcTextLib.TextStyle style in styles)
                {
                    byte[] name = new byte[32];
                    Array.Copy(style.FontNameBytes, name, Math.Min(31, style.FontNameBytes.Length));
                    writertyped.Write(name);
                    writertyped.Write((byte)(style.FontEmphasis | (formulaMode ? CALSARIX_FONT_FORMULA : 0)));
                    writertyped.Write((Int16)Math.Round(style.FontSize * (fontScale > 0 ? fontScale : 1f)));
                }
                foreach (short s in symbols)
                    writertyped.Write(s);
                writertyped.Write(new byte[14]);
            }
            else if (WriterMode == Mode.Text)
            {
                StringBuilder plain = new StringBuilder();
                foreach (short s in symbols) plain.Append((char)(s & 0xFF));
                ((TextWriter)writer).WriteLine("${0}: {1} {2}", property, styles.Length, text_align == 0 ? 17 : text_align);
                ((TextWriter)writer).WriteLine("{0}", plain);
            }
        }
    }
}
