/*
 * Renders RTF text into a bitmap for a layout rectangle given at one DPI and output at another.
 * DrawRtfText parses the RTF into a RichTextDocument, lays it out at the scaled page width and
 * paints it with GDI+ onto a bitmap cleared to the background color; the caller owns the returned
 * bitmap. The nested RichTextBoxDrawer is a Windows path: it asks a RichEdit control to format its
 * text into an enhanced metafile and rasterizes that at the target DPI, using the native calls in
 * SafeNativeMethods.
 */
using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.Windows.Forms;
using System.Security.Permissions;
using System.Runtime.InteropServices;

using CALSARIX.Draw.Chemistry;

namespace CALSARIX.Draw.Rendering
{


	public static class Graphics_DrawRtfText
	{
		class RichTextBoxDrawer : RichTextBox
		{
			protected override CreateParams CreateParams
			{
				get
				{
					CreateParams p = base.CreateParams;
					// When msftedit.dll loads, the control is created with the RICHEDIT50W class
					// and a transparent extended style; otherwise the base class settings stay.
					if (SafeNativeMethods.LoadLibrary("msftedit.dll") != IntPtr.Zero)
					{
						p.ExStyle |= SafeNativeMethods.WS_EX_TRANSPARENT;
						p.ClassName = "RICHEDIT50W";
					}
					return p;
				}
			}

			public Bitmap Draw(Rectangle layoutArea, int targetdpi, int dpi, Color bgcolor)
			{

#region setdpi
				int twipsPerInch = 1440;
				SafeNativeMethods.FORMATRANGE fmtRange = new SafeNativeMethods.FORMATRANGE();
				// Pixels at dpi are converted to twips at 1440 per inch: at dpi 96 each pixel is
				// 15 twips, so a Left of 10 becomes 150.
				double dpiconv = twipsPerInch / (double)dpi;

				SafeNativeMethods.RECT rc;

				rc.Top = (int)(layoutArea.Top * dpiconv);
				rc.Bottom = (int)(layoutArea.Bottom * dpiconv);
				rc.Left = (int)(layoutArea.Left * dpiconv);
				rc.Right = (int)(layoutArea.Right * dpiconv);
#endregion

				// A memory DC compatible with the screen serves as the metafile's reference device
				// and later as the DC the bitmap is selected into; the outer finally deletes it.
				IntPtr hdcStubScreen = SafeNativeMethods.CreateCompatibleDC(IntPtr.Zero);
				if (hdcStubScreen == IntPtr.Zero)
					throw new System.ComponentModel.Win32Exception("CreateCompatibleDC failed");

				try
				{
					using (Metafile emf = new Metafile(hdcStubScreen, EmfType.EmfOnly))
					{
						using (Graphics g = Graphics.FromImage(emf))
						{
							#region advance_richedit_to_emf
							IntPtr hdcEmf = g.GetHdc();
							try
							{
								// cpMin 0 with cpMax -1 asks RichEdit for all of its text, and a
								// nonzero wParam makes EM_FORMATRANGE render rather than only
								// measure.
								fmtRange.chrg.cpMax = -1;
								fmtRange.chrg.cpMin = 0;
								fmtRange.hdc = hdcEmf;
								fmtRange.hdcTarget = hdcEmf;
								fmtRange.rc = rc;
								fmtRange.rcPage = rc;

								IntPtr wpmt = IntPtr.Zero;
								wpmt = new IntPtr(1);
								IntPtr lpParam = IntPtr.Zero;

								// The struct is copied to unmanaged memory for SendMessage and
								// freed right after the call.
								lpParam = System.Runtime.InteropServices.Marshal.AllocCoTaskMem(System.Runtime.InteropServices.Marshal.SizeOf(fmtRange));
								System.Runtime.InteropServices.Marshal.StructureToPtr(fmtRange, lpParam, false);

								SafeNativeMethods.SendMessage(this.Handle, SafeNativeMethods.EM_FORMATRANGE, wpmt, lpParam);
								System.Runtime.InteropServices.Marshal.FreeCoTaskMem(lpParam);
							}
							finally
							{
								g.ReleaseHdc(hdcEmf);
							}
							#endregion
						}
						#region sizing
						// The output size scales the metafile size by targetdpi/dpi, so a width of
						// 192 at 96 DPI becomes 600 at 300 DPI.
						int w = emf.Width * targetdpi / dpi;
						int h = emf.Height * targetdpi / dpi;

						IntPtr hBitmap;
						using (Bitmap bmp = new Bitmap(w, h))
						{
							using (Graphics g = Graphics.FromImage(bmp))
							{
								g.Clear(bgcolor);
							}
							// The HBITMAP outlives the GDI+ bitmap it came from and is deleted in
							// the finally below.
							hBitmap = bmp.GetHbitmap();
						}
						#endregion

						try
						{
							IntPtr hPrevBitmap = SafeNativeMethods.SelectObject(hdcStubScreen, hBitmap);
							if (hPrevBitmap == IntPtr.Zero)
								throw new System.ComponentModel.Win32Exception("SelectObject failed");

							try
							{
								using (Graphics g = Graphics.FromHdc(hdcStubScreen))
								{
									g.DrawImage(emf, 0, 0, w, h);
								}
								return Bitmap.FromHbitmap(hBitmap);
							}
							finally
							{
								// The previous object is selected back before the HBITMAP is
								// deleted, because GDI does not delete an object still selected
								// into a DC.
								SafeNativeMethods.SelectObject(hdcStubScreen, hPrevBitmap);
							}
						}
						finally
						{
							SafeNativeMethods.DeleteObject(hBitmap);
						}
					}
				}
				finally
				{
					SafeNativeMethods.DeleteDC(hdcStubScreen);
				}
			}
		}

		static RichTextBoxDrawer rtfDrawer;

		public static Bitmap DrawRtfText(string rtf, Rectangle layoutArea, int targetdpi, int dpi, Color bgcolor, TextAlignType text_align_type)
		{
			int w = layoutArea.Width;
			int h = layoutArea.Height;

			// Page size in target pixels: 200 by 50 at dpi 96 and targetdpi 300 gives 625 by 156.
			// Math.Max keeps each side at least 1, so an empty rectangle still yields a 1x1
			// bitmap.
			int pageWidth = w * targetdpi / dpi;
			int pageHeight = h * targetdpi / dpi;

			// The RichEdit/EMF path (RichTextBoxDrawer, gdi32/kernel32) does not exist off Windows:
			// the text is laid out in the page width at the target resolution and drawn with GDI+.
			var doc = CALSARIX.Draw.TextServicesWrapper.RichTextDocument.FromRtf(rtf, CALSARIX.Draw.TextServicesWrapper.RichCharFormat.Default("Arial", 200));
			// The last argument is pixels per point at the target resolution, at 72 points to the
			// inch: about 4.17 at 300 DPI.
			var layout = new CALSARIX.Draw.TextServicesWrapper.RichTextLayout(doc, Math.Max(1, pageWidth), targetdpi / 72f);
			Bitmap bmp = new Bitmap(Math.Max(1, pageWidth), Math.Max(1, pageHeight));
			using (Graphics g = Graphics.FromImage(bmp))
			{
				g.Clear(bgcolor);
				g.TextRenderingHint = System.Drawing.Text.TextRenderingHint.AntiAlias;
				layout.Draw(g, doc, 0, 0, Color.Black, 0, 0, false);
			}
			return bmp;
		}

		static class SafeNativeMethods
		{
			public const int WM_USER = 0x0400;
			public const int EM_FORMATRANGE = WM_USER + 57;
			public const int	WS_EX_TRANSPARENT = 0x00000020;

			[StructLayout(LayoutKind.Sequential)]
			public struct CHARRANGE
			{
				public int cpMin;
				public int cpMax;
			}

			/// <summary>
			/// The fields stay in the order of the native FORMATRANGE because StructureToPtr copies
			/// them sequentially.
			/// </summary>
			[StructLayout(LayoutKind.Sequential)]
			public struct FORMATRANGE
			{
				public IntPtr hdc;
				public IntPtr hdcTarget;
				public RECT rc;
				public RECT rcPage;
				public CHARRANGE chrg;
			}

			[StructLayout(LayoutKind.Sequential)]
			public struct RECT
			{
				public int Left;
				public int Top;
				public int Right;
				public int Bottom;
			}

			[DllImport("gdi32.dll", ExactSpelling = true, CharSet = System.Runtime.InteropServices.CharSet.Auto)]
			public static extern IntPtr CreateCompatibleDC(IntPtr hdc);

			[DllImport("gdi32.dll", ExactSpelling = true, CharSet = System.Runtime.InteropServices.CharSet.Auto)]
			public static extern IntPtr SelectObject(IntPtr hdc, IntPtr h);

			[DllImport("gdi32.dll", ExactSpelling = true, CharSet = System.Runtime.InteropServices.CharSet.Auto)]
			public static extern bool DeleteDC(IntPtr hdc);

			[DllImport("gdi32.dll", ExactSpelling = true, CharSet = CharSet.Auto)]
			public static extern bool DeleteObject(IntPtr ho);

			[DllImport("USER32.dll")]
			public static extern IntPtr SendMessage(IntPtr hWnd, int msg, IntPtr wp, IntPtr lp);

			[DllImport("kernel32.dll", CharSet = CharSet.Auto)]
			public static extern IntPtr LoadLibrary(string lpFileName);


		}
	}

}
