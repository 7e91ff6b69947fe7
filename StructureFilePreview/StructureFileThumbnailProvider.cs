/*
 * Supplies shell thumbnails for the same four structure file types through the ThumbnailProvider
 * base class. OnGetThumbnail chooses a StructureType from the file ending, reads CDX and sketch
 * files as bytes and mol and rxn files as text, and renders a square image with side e.Width. On
 * any exception it writes the exception text to trace output and returns a square bitmap crossed
 * by two red diagonals. Register and UnRegister hook into COM registration and unregistration.
 */
using System;
using System.IO;
using System.Windows.Forms;
using System.Drawing;
using System.Runtime.InteropServices;

using LogicNP.EZShellExtensions;

using CALSARIX.Draw.HeadlessRenderer;

namespace StructureFilePreview {

	[Guid("85B625BF-DB20-4606-850B-5770BDB78771")]
	[ComVisible(true)]
	[ThumbnailProvider(".skc", true)]
	[ThumbnailProvider(".mol", true)]
	[ThumbnailProvider(".rxn", true)]
	[ThumbnailProvider(".cdx", true)]
	public class StructureFileThumbnailProvider : ThumbnailProvider {

		public StructureFileThumbnailProvider() {
		}

		protected override Bitmap OnGetThumbnail(GetThumbnailEventArgs e) {

			Bitmap bitmap = null;

			FileStream fileStream = null;
			StreamReader streamReader = null;

			try {
				StructureType structureType = StructureType.CTFile;

				// The suffix test is case-insensitive and has no leading dot, so "x.MOL" matches.
				// Unmatched names keep the CTFile default.
				if (TargetFile.EndsWith("mol", StringComparison.InvariantCultureIgnoreCase))
					structureType = StructureType.CTFile;
				else if (TargetFile.EndsWith("rxn", StringComparison.InvariantCultureIgnoreCase))
					structureType = StructureType.CTFile;
				else if (TargetFile.EndsWith("skc", StringComparison.InvariantCultureIgnoreCase))
					structureType = StructureType.SketchFile;
				else if (TargetFile.EndsWith("cdx", StringComparison.InvariantCultureIgnoreCase))
					structureType = StructureType.CDX;

				CALSARIX.Draw.HeadlessRenderer.HeadlessRenderer headlessRenderer = new CALSARIX.Draw.HeadlessRenderer.HeadlessRenderer();

				if (structureType == StructureType.CDX || structureType == StructureType.SketchFile) {
					fileStream = File.OpenRead(TargetFile);
					byte[] buff = new byte[fileStream.Length];
					fileStream.Read(buff, 0, (int)fileStream.Length);

					// e.Width is passed for both dimensions, so the rendered thumbnail is square.
					bitmap = headlessRenderer.PaintMolecule(buff, structureType, e.Width, e.Width);
				}
				else {
					streamReader = File.OpenText(TargetFile);
					string molBlock = streamReader.ReadToEnd();

					bitmap = headlessRenderer.PaintMolecule(molBlock, structureType, e.Width, e.Width);
				}
			}
			catch (Exception ex) {
// The exception is logged before the placeholder is drawn, so the cause can be seen in a trace
// listener.
System.Diagnostics.Trace.WriteLine(ex.ToString());
				bitmap = new Bitmap(e.Width, e.Width);
				Graphics g = Graphics.FromImage(bitmap);

				// The two lines run corner to corner, forming a red X on an otherwise untouched
				// bitmap.
				g.DrawLine(Pens.Red, 0, 0, e.Width, e.Width);
				g.DrawLine(Pens.Red, e.Width, 0, 0, e.Width);
				
				g.Dispose();
			}
			finally {
				// Disposes whichever reader was opened, even when rendering threw.
				if (streamReader != null)
					streamReader.Dispose();
				if (fileStream != null)
					fileStream.Dispose();
			}

			return bitmap;
		}

		#region Registry Functions

		[ComRegisterFunction]
		public static void Register(Type t) {
			RegisterExtension(typeof(StructureFileThumbnailProvider));
		}

		[ComUnregisterFunction]
		public static void UnRegister(Type t) {
			UnRegisterExtension(typeof(StructureFileThumbnailProvider));
		}

		#endregion
	}
}
