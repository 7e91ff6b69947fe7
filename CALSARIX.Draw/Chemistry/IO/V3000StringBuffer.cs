using System;
using System.Text;
using System.ComponentModel;

namespace CALSARIX.Draw.Chemistry.IO
{
	/// <summary> The StringBuffer is a simple adapter which wraps the StringBuilder, and also provides
	/// the line separation service.  This is utilized by the V3000MolfileWriter.
	/// </summary>

	[EditorBrowsable(EditorBrowsableState.Never)]
	public class V3000StringBuffer
	{
		// String representing a line separator.
		private const string strLineSeparator = " -";

		// Maximum length of a single line in a V3000 molfile.
		private const int nMaxLineLength = 80;

		// Calculated fields
		readonly int nSafeLineLength = 80 - " -".Length;
		/// <summary>
		/// Characters written on the current output line so far, including any line prefix;
		/// wrapping is decided against nSafeLineLength, which is 80 minus 2, so 78.
		/// </summary>
		private int curLineLen;

		/// <summary>
		/// Length of V3000MolfileWriter.lineStart, restored by NextLine so the prefix counts toward
		/// the line width.
		/// </summary>
		private int nLineStartLength;
		private string lineEndPlusStart;
		private string lineEndWithoutPrefix;

		private StringBuilder buffer;

		public V3000StringBuffer()
			: this("\n")
		{
		}

		public V3000StringBuffer(string eol)
		{
			lineEndWithoutPrefix = eol;
			// Every wrapped or new line starts with the molfile line prefix, so the end of line
			// and the prefix are kept as one string.
			lineEndPlusStart = eol + V3000MolfileWriter.lineStart;
			nLineStartLength = V3000MolfileWriter.lineStart.Length;
			buffer = new StringBuilder();
		}

		/// <summary> Appends or adds a string stream to the existing one.
		/// </summary>
		/// <param name="strValue">the string to be appended
		/// </param>
		public virtual void Append(string strValue)
		{
			int nValuLen = strValue.Length;
			// A value that would pass 78 characters is moved whole to the next line and the
			// current line ends with a continuation dash.
			if (curLineLen + nValuLen > nSafeLineLength)
			{
				buffer.Append("-");
				AdvanceToNextLine(strValue);
			}
			else
			{
				buffer.Append(strValue);
				curLineLen += nValuLen;
			}
		}

		/// <summary>Appends a multiline string that already contains newline characters.
		/// The strings needs to be properly broken up and the lines need to be prefixed
		/// similar to all the other lines in the V3000 molfile.  This will not append the
		/// value as a single line.
		/// </summary>
		/// <param name="strValue"></param>
		public virtual void AppendMulti(string strValue)
		{
			int nlPos = strValue.IndexOf('\n');
			if (nlPos >= 0)
			{
				AppendMulti(strValue.Substring(0, nlPos).TrimEnd('\r'));
				NextLine();
				AppendMulti(strValue.Substring(nlPos + 1));
				return;
			}

			int nValuLen = strValue.Length;

			// Unlike Append, this splits the value: the part that fits stays on this line and the
			// rest carries on after a dash on the next.
			if (curLineLen + nValuLen > nSafeLineLength)
			{
				// Add as much of the string as possible
				int len = nSafeLineLength - curLineLen;
				buffer.Append(strValue.Substring(0, len));
				buffer.Append("-");
				// The remainder is passed back through AppendMulti, so a long value may wrap over
				// several lines.
				AdvanceToNextLine(strValue.Substring(len, nValuLen - len));
			}
			else
			{
				buffer.Append(strValue);
				curLineLen += nValuLen;
			}
		}

		/// <summary> Appends or adds a string stream to the existing one.
		/// 
		/// </summary>
		/// <param name="intVal"></param>
		public virtual void Append(int intVal)
		{
			string val = intVal.ToString();
			int valLen = val.Length;

			// The integer overload writes the separator " -" with a leading space, while the
			// string overloads write only "-".
			if (curLineLen + valLen > nSafeLineLength)
			{
				buffer.Append(strLineSeparator);
				AdvanceToNextLine(val);
			}
			else
			{
				buffer.Append(val);
				curLineLen += valLen;
			}
		}

		/// <summary> This is intended to be used for writing block comments, it will not check for
		/// string length.  Prepangs a new line and sets the length to minimum.
		/// 
		/// </summary>
		/// <param name="Block"></param>
		public virtual void AppendBlock(string Block)
		{
			buffer.Append(Block);
			// The block text is not measured; the line length is set to a fixed 7 whatever the
			// block holds.
			curLineLen = 7;
		}

		/// <summary> Appends or adds a string stream to the existing one.
		/// 
		/// </summary>
		/// <param name="objVal"></param>
		public virtual void Append(object objVal)
		{
			// Line length is not tracked here, so later wraps do not account for this text.
			string val = objVal.ToString();
			buffer.Append(val);
		}

		/// <summary> Adds a new line.
		/// </summary>
		public virtual void NextLine()
		{
			buffer.Append(lineEndPlusStart);

			curLineLen = nLineStartLength;
		}

		/// <summary>Adds a new line without the lineStart (M  V30) prefix.   This should
		/// only be used in special situations. It is used in the generation of the header
		/// of the molfile.
		/// </summary>
		public virtual void NextLineWithoutPrefix()
		{
			buffer.Append(lineEndWithoutPrefix);

			// Header lines carry no prefix, so counting starts again at zero.
			curLineLen = 0;
		}

		/// <summary>Moves the stream pointer to the next line.
		/// </summary>
		/// <param name="strValue"></param>
		public virtual void AdvanceToNextLine(string strValue)
		{
			NextLine();

			// add the wrapped text
			AppendMulti(strValue);
		}

		/// <summary> Returns a String that represents the value of this StringBuffer.</summary>
		/// <returns> a string representing the value of this StringBuffer.
		/// </returns>
		public override string ToString()
		{
			return buffer.ToString();
		}
	}
}
