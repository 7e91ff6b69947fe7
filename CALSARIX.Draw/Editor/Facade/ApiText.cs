/*
 * Wraps a GraphicsSkText whose content is stored as RTF. Coords converts Point3d arrays to PointF
 * the same way the arc wrapper does. Text builds an RTF document from plain text, while RtfText
 * reads or writes the raw RTF.
 */
using System;
using System.Text;
using System.Drawing;

using CALSARIX.Draw.Utils;
using CALSARIX.Draw.Chemistry;

namespace CALSARIX.Draw.Editor.Facade
{
	#region ApiText
	public class ApiText : ApiGraphicsObject
	{
		/// <summary>
		/// AutoResizeFlag is switched on for every wrapped text, including existing ones passed in.
		/// </summary>
		internal ApiText(GraphicsSkText text) : base(text) { text.AutoResizeFlag = true; }

		public ApiText()
			: this( new GraphicsSkText() )
		{
		}

		#region Properties

		public PointF[] Coords
		{
			get
			{
				GraphicsSkText skText = _chemgraphicobject as GraphicsSkText;
				PointF[] coords = null;
				if( skText != null )
				{
					Point3d[] arrCoord = skText.Coords;
					coords = new PointF[arrCoord.Length];
					for(int i=0; i < arrCoord.Length; i++)
						coords[i] = new PointF((float)arrCoord[i].x, (float)arrCoord[i].y);
				}
				return coords;
			}
			set
			{
				Point3d[] arrCoord = new Point3d[value.Length];
				for(int i=0; i < value.Length; i++)
					arrCoord[i] = new Point3d(value[i]);
				GraphicsSkText skText = _chemgraphicobject as GraphicsSkText;
				if( skText != null )
				{
					skText.Coords = arrCoord;
				}
			}
		}

		/// <summary>
		/// Write-only: the text is read back only as RTF through RtfText. The output is a one-font
		/// Arial RTF document at fs24, which is RTF's half-point unit for 12 pt.
		/// </summary>
		public String Text
		{
			set 
			{
				GraphicsSkText skText = _chemgraphicobject as GraphicsSkText;
				if( skText != null )
				{
					String s = value;
					StringBuilder rtfText = new StringBuilder();
					rtfText.Append("{\\rtf1\\ansi\\deff0{\\fonttbl{\\f0\\fswiss\\fcharset0 Arial;}}\\uc1\\pard\\f0\\fs24 ");

					for (int i=0; i<s.Length; i++)
					{
						// Backslash and braces are RTF control characters, so they are escaped,
						// and '\n' becomes a paragraph break.
						if ( s[i] == '\\' )
						{
							// \ sequal could be interpreted in RTF
							rtfText.Append("\\\\" );
						}
						else if (s[i] == '{' || s[i] == '}')
						{
							rtfText.Append('\\');
							rtfText.Append(s[i]);
						}
						else if (s[i] == '\n')
						{
							rtfText.Append("\\par ");
						}
						else if (s[i] > 127)
						{
							rtfText.Append("\\u");
							rtfText.Append(((short)s[i]).ToString());
							rtfText.Append('?');
						}
						else
							rtfText.Append(s[i]);
					}
					rtfText.Append("}");
					skText.rtf_text = rtfText.ToString();
				}
			}
		}

		public String RtfText
		{
			get 
			{
				GraphicsSkText skText = _chemgraphicobject as GraphicsSkText;
				if( skText != null )
					return skText.rtf_text;
				return null;
			}
			set 
			{
				GraphicsSkText skText = _chemgraphicobject as GraphicsSkText;
				if( skText != null )
					skText.rtf_text = value;
			}
		}
		#endregion Properties

	} // class ApiText
	#endregion
} // namespace CALSARIX.Draw.Editor.Facade
