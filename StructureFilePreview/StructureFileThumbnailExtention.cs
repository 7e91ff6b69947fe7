/*
 * Supplies Windows shell thumbnails for .skc, .mol, .rxn and .cdx files. OnGetThumbnail picks a
 * StructureType from the file's ending. It then reads the file as raw bytes for CDX and sketch
 * files, or as text for mol and rxn files, and hands the content to the headless renderer at the
 * requested width and height. Any exception on that path yields a white bitmap with a fitted error
 * message instead. Register and UnRegister run during COM registration and unregistration to add
 * or remove the extension.
 */
using System;
using System.IO;
using System.Drawing;
using System.Runtime.InteropServices;

using LogicNP.EZShellExtensions;

using CALSARIX.Draw.HeadlessRenderer;

namespace StructureFilePreview {

	[Guid("F955B925-355B-47f5-891F-85576A173AC2")]
	[ComVisible(true)]
	[TargetExtension(".skc", true)]
	[TargetExtension(".mol", true)]
	[TargetExtension(".rxn", true)]
	[TargetExtension(".cdx", true)]
	public class StructureFileThumbnailExtention : ThumbnailExtension {
		
		public StructureFileThumbnailExtention() {
		}

		protected override Bitmap OnGetThumbnail(ThumbnailEventArgs e) {

			Bitmap bitmap = null;

			FileStream fileStream = null;
			StreamReader streamReader = null;

			try {
				// CTFile is the default, so a target ending in none of the four suffixes is still
				// read as text and rendered as CTFile.
				StructureType structureType = StructureType.CTFile;

				if (TargetFile.EndsWith("mol", StringComparison.InvariantCultureIgnoreCase))
					structureType = StructureType.CTFile;
				else if (TargetFile.EndsWith("rxn", StringComparison.InvariantCultureIgnoreCase))
					structureType = StructureType.CTFile;
				else if (TargetFile.EndsWith("skc", StringComparison.InvariantCultureIgnoreCase))
					structureType = StructureType.SketchFile;
				else if (TargetFile.EndsWith("cdx", StringComparison.InvariantCultureIgnoreCase))
					structureType = StructureType.CDX;

				CALSARIX.Draw.HeadlessRenderer.HeadlessRenderer headlessRenderer = new CALSARIX.Draw.HeadlessRenderer.HeadlessRenderer();

				// CDX and sketch content is passed to the renderer as a byte array, while CTFile
				// content is passed as a string.
				if (structureType == StructureType.CDX || structureType == StructureType.SketchFile) {
					fileStream = File.OpenRead(TargetFile);
					byte[] buff = new byte[fileStream.Length];
					fileStream.Read(buff, 0, (int)fileStream.Length);

					bitmap = headlessRenderer.PaintMolecule(buff, structureType, e.Width, e.Height);
				}
				else {
					streamReader = File.OpenText(TargetFile);
					string molBlock = streamReader.ReadToEnd();

					bitmap = headlessRenderer.PaintMolecule(molBlock, structureType, e.Width, e.Height);
				}
			}
			catch (Exception) {
				// The fallback bitmap has the requested size, so the shell still gets an image.
				bitmap = new Bitmap(e.Width, e.Height);
				Graphics g = Graphics.FromImage(bitmap);

				g.FillRectangle(Brushes.White, 0, 0, e.Width, e.Height);
				
				int fontSize = 10;
				
				bool fontFound = false;
				Font errorFont = null;
				string errorString = "Error rendering\nthe structure.\nStructure may\nbe too big.";
				
				// Shrinks the font one point at a time until the message fits inside the
				// thumbnail, or stops at size 2 regardless. For example, if sizes 10 and 9 are too
				// large and 8 fits, 8 is used.
				while (!fontFound) {
					errorFont = new Font("Arial", fontSize, FontStyle.Regular);
					SizeF sz = g.MeasureString(errorString, errorFont);

					fontFound = (sz.Width < e.Width && sz.Height < e.Height) || (fontSize == 2);
					fontSize--;
				}

				g.DrawString(errorString, errorFont, SystemBrushes.WindowText, 0, 0);
				g.Dispose();
			}
			finally {
				// Only one reader is opened per call, so each is disposed only if that branch ran
				// and the open succeeded.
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
			RegisterExtension(typeof(StructureFileThumbnailExtention));
		}

		[ComUnregisterFunction]
		public static void UnRegister(Type t) {
			UnRegisterExtension(typeof(StructureFileThumbnailExtention));
		}

		#endregion
	}
}
