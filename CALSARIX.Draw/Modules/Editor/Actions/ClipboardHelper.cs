/*
 * Builds the clipboard payloads for a molecule: an skc byte array with embedded preference XML, a
 * buffered molfile, enhanced and Windows metafile bytes, and the ASCII molfile. The format ids are
 * registered statically. Two debug helpers print metafile record types and decode a buffered
 * molfile.
 */
using System.IO;
using System.Windows.Forms;
using System.Xml.Serialization;
using System.Drawing;
using System.Text;

using CALSARIX.Draw.Chemistry;
using CALSARIX.Draw.Chemistry.IO;
using CALSARIX.Draw.Renderer.Preferences;
using CALSARIX.Draw.Utils;
using System;
using System.Drawing.Imaging;
using System.Collections;

namespace CALSARIX.Draw.Modules.Editor.Actions
{
	/// <summary>
	/// Summary description for ClipboardHelper.
	/// </summary>
	public class ClipboardHelper
	{
    /// <summary>
    /// skc format id
    /// </summary>
    public static uint MDLCT = (uint)DataFormats.GetFormat("MDLCT").Id;
    /// <summary>
    /// skc format id
    /// </summary>
    public static uint MDLSK = (uint)DataFormats.GetFormat("MDLSK").Id;

    public ClipboardHelper()
    {
    }

    /// <summary>
    /// prepare skc format data
    /// </summary>
    /// <param name="mol"></param>
    /// <param name="size"></param>
    /// <returns></returns>
    public object[] PrepareClipboardData(Molecule mol, Size size, EditorModule Editor)
    {
      
			// Slot order: 0 skc, 1 buffered molfile, 2 enhanced metafile, 3 Windows metafile, 4
			// ASCII molfile bytes. With a null molecule, every slot holds a boxed integer 0
			// instead.
			object[] o = new object[5];

      if (mol != null)
      {
        // Works on a copy so the preference flags and NoStruct labels set below do not touch the
        // caller's molecule.
        Molecule mol2 = mol.Copy;
        
        mol2.KeepRSLabelsInSketch = Editor.Renderer.prefs.KeepRSLabelsInSketch;
        mol2.ConvertRingBondIntoOneToMany = Editor.Renderer.prefs.ConvertRingBondIntoOneToMany;
        
        ArrayList children = mol2.GetChildrenOfType(NoStruct.OTYPE);

        if (children != null)
        {
          foreach (NoStruct ns in children)
          {
            // Fills empty NoStruct labels in the copy with the preference's no-structure text.
            if (ns.Label == null || ns.Label.Length == 0)
              ns.Label = Editor.Renderer.Preferences.NoStructureText;
          }
        }
          
        string prefxml = null;
        XmlSerializer ser = PreferenceConverter.GetXmlSerializer();
        try
        {
          // Locks on the shared serializer instance while serializing. On failure the error is
          // logged, and prefxml stays null but is still passed to the skc writer.
          lock (ser)
          {
            MemoryStream ms = new MemoryStream();
            ser.Serialize(ms, Editor.Renderer.prefs);
            ms.Position = 0;
            prefxml = new StreamReader(ms).ReadToEnd();
          }
        }
        catch (System.Exception ex)
        {
          Log.Error(ex, "Error while saving preferences");
        }

        byte[] skc = SkcWriter.GenerateSkcByteArray(mol2, Editor.Renderer.prefs.molPrefs, prefxml);

        ASCIIEncoding b = new ASCIIEncoding();
        // Generated from the original molecule, so the copy's flags and labels affect only the skc
        // data.
        string molfile = MoleculeIO.GenerateMolfileString(mol, Editor.Renderer.prefs.molPrefs);
        byte[] buffer = CALSARIX.Draw.ClipboardAccess.Clipboard.FileToBufferedFile(molfile).ToArray();

        Graphics g = Editor.CreateGraphics();
        IntPtr hdc = g.GetHdc();
        // We do this because we do not want to show display limit here
        // and also we do not want to pass the highlight color to molecule handles
        Molecule molh = mol.Copy;
        molh.CheckForMesoMolecule();
        molh.ConvertColorToHighlight(Editor.Renderer.Preferences.HighlightColor);
        Metafile m = Editor.SendMoleculeToMetafile(molh, size.Width, size.Height, hdc, skc);
        // The clone feeds the Windows-metafile conversion, so each byte conversion gets its own
        // Metafile object.
        Metafile m2 = (Metafile)m.Clone();
        byte[] bem = CALSARIX.Draw.ClipboardAccess.Clipboard.GetEnghancedMetafileBytes(m);
        byte[] bwm = CALSARIX.Draw.ClipboardAccess.Clipboard.GetWindowsMetafileBytes(m2);
        // The device context is released only after both metafiles have been converted.
        g.ReleaseHdc(hdc);
        g.Dispose();
        m2.Dispose();
        m.Dispose();

        byte[] bstr = b.GetBytes(molfile);

        o[0] = skc;
        o[1] = buffer;
        o[2] = bem;
        o[3] = bwm;
        o[4] = bstr;
      }
      else
      {
        o[0] = 0;
        o[1] = 0;
        o[2] = 0;
        o[3] = 0;
        o[4] = 0;
      }
      return o;
    }

    /// <summary>
    /// Prints each record type by enumerating the metafile into a 256×256 bitmap. It disposes the
    /// metafile passed in, so the caller cannot use it afterwards.
    /// </summary>
    void _debugmetafunc(Metafile f)
    {
      Console.WriteLine("================\nMETAFILE:\n");
      using (Bitmap b = new Bitmap(256, 256))
      {
        using (Graphics bg = Graphics.FromImage(b))
        {
          bg.EnumerateMetafile(f, new Point(0, 0), new Graphics.EnumerateMetafileProc(_enumerateMetafileProc));
        }
      }
      f.Dispose();
    }

    /// <summary>
    /// Returning true keeps the enumeration going through every record.
    /// </summary>
    public bool _enumerateMetafileProc(EmfPlusRecordType recordType,
    int flags,
    int dataSize,
    IntPtr data,
    PlayRecordCallback callbackData)
    {
      Console.WriteLine("record:" + recordType);
      return true;
    }
    /// <summary>
    /// some debug code...
    /// </summary>
    /// <param name="ms"></param>
    /// <returns></returns>
    public static string BufferedMolfileToString(MemoryStream ms)
    {
      StringBuilder sb = new StringBuilder();

      // Reads from the stream's current position. Each record is one length byte (0–255) followed
      // by that many ASCII bytes and becomes one line. Example: bytes 3, 'A', 'B', 'C' give
      // "ABC\n".
      while(ms.Position < ms.Length)
      {
        byte count = (byte)ms.ReadByte();
        byte[] b = new byte[count];
        ms.Read(b, 0, count);
        string a = Encoding.ASCII.GetString(b);
        sb.Append(a);
        sb.Append("\n");
      }

      return sb.ToString();

    }

	}
}
