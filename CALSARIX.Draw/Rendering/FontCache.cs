/*
 * Caches System.Drawing Font objects in a shared static table, so repeated requests for the same
 * face, style and size reuse one instance. Each requested size is first clamped to the
 * configurable minimum and maximum, then rounded down to a multiple of the rounding step, which
 * also lets nearby sizes share entries. The names Serif, SansSerif and Monospaced are mapped to
 * generic font families and served by the family overload under keys of their own. Any other name
 * is used directly as a face name. Lookup and insertion happen while a lock on the table is held.
 */
using System;
using System.Collections;
using System.ComponentModel;
using System.Drawing;

namespace CALSARIX.Draw.Rendering
{
	/// <exclude />
	[EditorBrowsable(EditorBrowsableState.Never)]
	public class FontCache
	{
		
		private static int minimumFontSize = 1;
		
		

		/// <exclude />		
		public static int MinFontSize
		{
			get
			{
				return minimumFontSize;
			}
			set
			{
				minimumFontSize = value;
			}
		}

		private static int maximumFontSize = 4000;
		
		/// <exclude />		
		public static int MaxFontSize
		{
			get
			{
				return maximumFontSize;
			}
			set
			{
				maximumFontSize = value;
			}
		}
		
		/// <summary>
		/// This is the step that sizes are rounded down to; the default of 1 leaves sizes
		/// unchanged.
		/// </summary>
		private static int pixelRounding = 1;
		
		/// <exclude />		
		public static int FontRounding
		{
			get
			{
				return pixelRounding;
			}
			set
			{
				pixelRounding = value;
			}
		}
		
		/// <exclude />		
		public static Hashtable fonts = new Hashtable();
		/// <exclude />
		public static Hashtable fontMetrics = new Hashtable();


		
		/// <exclude />		
		public static Font GetFont(string name, FontStyle style, int size)
		{
			FontFamily fontCode = GetFontNameCode(name);
			if(fontCode != null)
			{
				return GetFont(fontCode, style, size);
			}
			else
			{
				size = PrepareSize(size);
				
				Font result;
								
				// The key joins name, style and size into one string, so different fonts
				// never share a key.
				string key = name + "|" + (int)style + "|" + size;
				// Lookup and insertion share one lock, so two threads cannot both add the same
				// key, which Hashtable.Add would reject with an exception.
				lock(fonts)
				{
					result = (Font)fonts[key];
					if(result == null)
					{
						result = new Font(name, size, style);
						fonts.Add(key, result);			
					}
				}
				return result;
			}
		}
		
		/// <exclude />
		private static int PrepareSize(int size)
		{
			// With the defaults, a size of 0 becomes 1 and a size of 5000 becomes 4000.
			if(size < minimumFontSize)
			{
				size = minimumFontSize;
			}
			else if(size > maximumFontSize)
			{
				size = maximumFontSize;
			}
			// Integer division truncates, so with a step of 4 a size of 13 becomes 12; this
			// rounding is applied after clamping.
			size = size / pixelRounding * pixelRounding;
			return size;
		}
		
		/// <exclude />		
		public static Font GetFont(FontFamily faceNameCode, FontStyle style, int size)
		{
			size = PrepareSize(size);
			
			Font result;
			
			// The family| prefix keeps family-based keys apart from the face-name keys built in
			// the string overload.
			string key = "family|" + faceNameCode.Name + "|" + (int)style + "|" + size;
			lock(fonts)
			{
				result = (Font)fonts[key];
				if(result == null)
				{				
					// For the generic sans-serif family, the named face is tried first, and the
					// generic family is used only if that constructor throws.
					if(faceNameCode.Equals(FontFamily.GenericSansSerif))
					{
						try
						{
							result = new Font("Arial Unicode MS", size, style);
						}
						catch
						{
							result = null;
						}
					}
					if(result == null)
					{
						result = new Font(faceNameCode, size, style);
					}
					fonts.Add(key, result);			
				}
			}
			return result;
		}
		
		/// <exclude />
		public static FontFamily GetFontNameCode(string name)
		{
			FontFamily result;
			// Comparisons are exact and case-sensitive, so a string such as serif returns null and
			// is then treated as a plain face name.
			if(name.Equals("Serif"))
			{
				result = FontFamily.GenericSerif;
			}
			else if(name.Equals("SansSerif"))
			{
				result = FontFamily.GenericSansSerif;
			}
			else if(name.Equals("Monospaced"))
			{
				result = FontFamily.GenericMonospace;
			}
			else
			{
				result = null;
			}
			return result;
		}
	}
}
