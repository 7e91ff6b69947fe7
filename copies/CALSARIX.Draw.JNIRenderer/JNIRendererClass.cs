/*
 * Holds one chemical structure for COM and native callers. It converts that structure to and from
 * text, gzip, sketch and image byte formats, paints it into a caller's device context, and opens a
 * modal editor window so the structure can be changed. Structures come in through
 * SetStructureContents, PasteFromClipboard or the RenditorMolecule setter, and go out through
 * GetStructureContents, CopyToClipboard or PaintInto. All of these share m_Molecule,
 * m_Width/m_Height and m_Preferences. The editor window is built lazily by FireEditor, kept
 * between calls, and rebuilt after new configuration XML arrives. Most failures are caught and
 * passed to LogException, so most public methods report failure as false or null rather than
 * throwing.
 */
using System.Runtime.InteropServices ;

using System.Drawing.Imaging;

using System.Data;
using System.Xml;
using System.Xml.Serialization;
using System.Drawing.Printing ;
using System.Drawing.Drawing2D ;
using System.Reflection;
using System.Diagnostics;
using System;
using System.Collections;
using System.IO;
using System.Windows.Forms;
using System.Drawing;

using CALSARIX.Draw;
using CALSARIX.Draw.Chemistry;
using CALSARIX.Draw.Chemistry.IO;
using CALSARIX.Draw.Rendering;
using CALSARIX.Draw.Nodes;
using CALSARIX.Draw.StructureConversion;
using CALSARIX.Draw.Modules.Editor;
using CALSARIX.Draw.Interfaces;
using CALSARIX.Draw.Editor;
using CALSARIX.Draw.Utils;
using CALSARIX.Draw.Renderer.Preferences;
using CALSARIX.Draw.Undo;

using CALSARIX.Draw.HeadlessRenderer;

namespace CALSARIX.Draw.JNIRenderer
{
	/// <summary>
	/// COM registration: ClassInterfaceType.None gives COM clients no generated class interface, so
	/// they reach members only through the implemented interfaces, and ComSourceInterfaces exposes
	/// DJNIRenderer as the outgoing event interface. The class keeps a single current structure in
	/// m_Molecule, which every load path replaces and every export path reads.
	/// </summary>
	[ProgId("CALSARIX.Draw.JNIRenderer.JNIRendererClass"),
	ComVisible(true),
	Guid("28F77442-340A-4341-BA08-E11D03D335E1"),
	ClassInterface(ClassInterfaceType.None),
    ComSourceInterfaces(typeof(DJNIRenderer))]
	public class JNIRendererClass : IJNIRenderer, IRenditor
	{
		/// <summary>
		/// Delegate with the same shape as SetStructureContents: content bytes plus a format name,
		/// returning success.
		/// </summary>
		private delegate bool SetStructureContentsCallback(byte[] theContents, string format);

        /// <summary>
        /// This is a relative name, so FileInfo resolves it against the process's current directory
        /// when LogException first runs, and the log lands wherever the host process happens to be
        /// running.
        /// </summary>
        private const string	EXCEPTION_FILE_NAME = "JMolRendererCom_exception.log";

        /// <summary>
        /// Output size in pixels for images and painting. SetHeight/SetWidth clamp these to at
        /// least 10, but the Height/Width properties store whatever they are given. Both stay 0
        /// until one of them is called.
        /// </summary>
        protected int m_Height;
        protected int m_Width;

        private EventHandler m_eventHandler;
        private EventHandler m_StructureChangedHandler;
        /// <summary>
        /// Lock-free subscription. The accessor reads the current delegate, builds the combined
        /// one, and swaps it in only if the field still holds what was read; otherwise it retries.
        /// Without the loop, a concurrent add or remove could be lost.
        /// </summary>
        public event EventHandler m_StructureChanged
        {
            add
            {
                EventHandler h;
                EventHandler t;
                h = m_StructureChangedHandler;
                do
                {
                    t = h;
                    h = System.Threading.Interlocked.CompareExchange<EventHandler>
                        (ref m_StructureChangedHandler, t + value, t);
                }
                while (h != t);
            }
            remove
            {
                EventHandler h;
                EventHandler t;
                h = m_StructureChangedHandler;
                do
                {
                    t = h;
                    h = System.Threading.Interlocked.CompareExchange<EventHandler>
                        (ref m_StructureChangedHandler, t - value, t);
                }
                while (h != t);
            }
        }

        /// <summary>
        /// InvokeStructureChanged sets this and each FireEditor call clears it first, so once the
        /// editor returns it tells whether RenditorMolecule was assigned during that session.
        /// </summary>
        protected bool m_DidStructureChange = false;
        public bool DidStructureChange
        {
            get { return m_DidStructureChange; }
        }

		public JNIRendererClass() : this("JNIRenderer",null,null)
		{}

		public JNIRendererClass(string name) : this(name,null,null)
		{}

		public JNIRendererClass(string name,string prefsName) : this(name,prefsName,null)
		{}
              			
		/// <summary>
		/// Configuration bytes are read in a single Read call sized by configuration.Length from
		/// the stream's current position, and kept in m_ConfigXML until InitializeDrawApp builds
		/// the editor. Any exception is only logged, so if loading fails early the object can end
		/// up with m_Preferences still null.
		/// </summary>
		public JNIRendererClass(string name,string prefsName,Stream configuration)
		{
			try
			{
				if (configuration != null && configuration.Length > 0)
				{
					m_ConfigXML = new byte[configuration.Length];
					configuration.Read(m_ConfigXML, 0, (int)configuration.Length);
				}

				// A null or empty preferences name falls back to "default.xml". If loading returns
				// null, built-in defaults are used instead.
				if (prefsName == null || prefsName.Equals(string.Empty))
					prefsName = "default.xml";

				DisplayPreferences prefs = DrawApp.LoadPreferences(prefsName);
				if (prefs != null)
					m_Preferences = prefs;
				else
					m_Preferences = new DisplayPreferences();
				
				// Built once so FireEditor and Init_draw_BeforeShowing attach this same handler,
				// which Draw_VisibleChanged detaches when the editor hides.
				m_eventHandler = new EventHandler(Draw_VisibleChanged);
			}
			catch (Exception e)
			{
				LogException(e);
			}
		}

		/// <summary>
		/// The parser and the two readers are reused across SetStructureContents calls; that method
		/// recreates them if they are null.
		/// </summary>
		protected MoleculeIO m_MoleculeIO = new MoleculeIO();
		protected MolByteArrayReader m_ByteArrayReader = null;
		protected MolCharArrayReader m_CharArrayReader = null;
		/// <summary>
		/// The current structure. Every load path replaces this reference, and every export and
		/// paint path reads it, mostly through copies.
		/// </summary>
		protected Molecule m_Molecule					= null;
		protected MoleculeRenderer m_MoleculeRenderer = new MoleculeRenderer();
		protected DisplayPreferences m_Preferences = null;
		protected bool m_EditingEnabled = true;
        protected DrawApp m_DrawApp = null;
        protected byte[] m_ConfigXML = null;
 		/// <summary>
 		/// Owner window passed to ShowDialog. CopyToClipboard also uses it as the source of a
 		/// Graphics object for its metafile reference context.
 		/// </summary>
 		protected Form m_dummyForm = null;
        protected string m_Name = string.Empty;
  		protected HeadlessRenderer.HeadlessRenderer m_HeadlessRenderer = null;
        /// <summary>
        /// Set by the ConfigurationXML setter when the editor cannot be closed right away.
        /// FireEditor consumes it by closing the old editor and building a new one.
        /// </summary>
        protected bool m_DrawAppNeedsNewConfig = false;
		
		protected JNIClipboard m_jniclip = null;
        /// <summary>
        /// Counts consecutive FireEditor attempts. It is reset to 0 after a successful pass, which
        /// allows exactly one automatic retry after a failure.
        /// </summary>
        protected int m_fireEditorTry = 0;
        protected FileInfo m_exceptionFile = null;

		/// <summary>
		/// Disposes the editor window and forgets it, so the next FireEditor call builds a fresh
		/// one through InitializeDrawApp.
		/// </summary>
		public void DrawFree()
		{
			if(m_DrawApp != null)
			{
				m_DrawApp.Dispose();
				m_DrawApp = null;
			}
		}
        
        /// <summary>
        /// Dispatches on the lowercased hint. "smiles"/"smi", "chime" and "compressedxml" go to
        /// dedicated readers; "mol"/"rxn" are parsed as molfile text; "gzipmol"/"gzipreaction" are
        /// decompressed first and then parsed the same way; "skc" is read as bytes. An unknown
        /// hint, empty content or a null hint returns false and leaves m_Molecule unchanged. Null
        /// content throws inside the try, which is logged and also gives false.
        /// </summary>
        public bool SetStructureContents(byte[] theContents, string theHint)
		{
			bool retVal = false;
			
			try
			{
				if ( theContents.Length > 0 && theHint != null && theHint.Length > 0 )
				{
					theHint = theHint.ToLower();
					int moleculeIOFormat = MoleculeIO.HINT_UNKNOWN;
				
					if (theHint.Equals("smiles") || theHint.Equals("smi") )
					{
						return SetStructureFromSmiles(theContents);
					}
					else if ( theHint.Equals("chime") )
					{
						return SetStructureFromChime(theContents);
					}
					else if ( theHint.Equals("compressedxml") )
					{
						return SetStructureFromCompressedXML(theContents);
					}
					else if ( theHint.Equals("mol") || theHint.Equals("rxn") )
					{
						moleculeIOFormat = MoleculeIO.HINT_MOLFILE;
					}
					else if ( theHint.Equals("gzipmol") || theHint.Equals("gzipreaction"))
					{
						// If decompression fails, GetUnGZipped logs the error and returns null.
						// UTF8.GetChars(null) then throws, which lands in this method's catch and
						// returns false.
						theContents = GetUnGZipped(theContents);
						moleculeIOFormat = MoleculeIO.HINT_MOLFILE;
					}
					else if ( theHint.Equals("skc") )
					{
						moleculeIOFormat = MoleculeIO.HINT_SKC;
					}


					if (moleculeIOFormat != MoleculeIO.HINT_UNKNOWN)
					{
						if( m_MoleculeIO == null )
							m_MoleculeIO = new MoleculeIO();
						
						if(m_ByteArrayReader == null)
							m_ByteArrayReader = new MolByteArrayReader();

						if(m_CharArrayReader == null)
							m_CharArrayReader = new MolCharArrayReader();

						Molecule newMol;
						// Binary formats go through the byte reader, and text formats are decoded
						// as UTF-8 into the char reader. Of the hints mapped above, only "skc"
						// takes the byte branch.
						if (moleculeIOFormat == MoleculeIO.HINT_CDX
							|| moleculeIOFormat == MoleculeIO.HINT_SKC)
						{
							m_ByteArrayReader.SetNewByteArray(theContents,0,theContents.Length);
							newMol = m_MoleculeIO.ReadMolecule(m_ByteArrayReader,moleculeIOFormat);
						}
						else
						{
							char[] smilesChars = System.Text.Encoding.UTF8.GetChars(theContents);
							m_CharArrayReader.NewCharArray = smilesChars;
							newMol = m_MoleculeIO.ReadMolecule(m_CharArrayReader,moleculeIOFormat);
						}

						// Fragments are perceived on the parsed structure before it becomes
						// current. m_Molecule is replaced only after parsing has returned, so a
						// parse exception keeps the previous structure.
						CALSARIX.Draw.Chemistry.Fragment.PerceiveFragments(newMol);
						m_Molecule = newMol;
						retVal = (m_Molecule != null);
					}
				}
			}
			catch (Exception e)
			{
				LogException(e);
			}
            return retVal;
		}

		/// <summary>
		/// Decompresses a gzip byte array into a growable buffer. The starting size is the input
		/// length times 3, rounded down to a multiple of 100, plus 100. For example, 1000 input
		/// bytes give 30*100+100 = 3100, and 10 bytes give 0+100 = 100. Data is read in chunks of
		/// up to 100 bytes until Read returns 0, then trimmed to the exact count. Null input or any
		/// failure returns null.
		/// </summary>
		protected byte[] GetUnGZipped(byte[] original)
		{
            byte[] retVal = null;
            try
            {
                if (original != null)
                {
                    int bSize = ((original.Length * 3 / 100) * 100) + 100;
                    retVal = new byte[bSize];
                    int pos = 0;
                    int read = 0;
                    MemoryStream m = new MemoryStream(original, false);
                    System.IO.Compression.GZipStream stream = new System.IO.Compression.GZipStream(m, System.IO.Compression.CompressionMode.Decompress);
                    do
                    {
                        // Grows the buffer before a read could overrun it, so at least 100 free
                        // bytes always follow pos. Each growth adds one more bSize and copies the
                        // first pos bytes across; for example, 3100 becomes 6200 once pos passes
                        // 3000.
                        if (pos > (retVal.Length - 100))
                        {
                            byte[] b = new byte[retVal.Length + bSize];
                            for (int i = 0; i < pos; i++)
                                b[i] = retVal[i];
                            retVal = b;
                        }
                        read = stream.Read(retVal, pos, 100);
                        pos += read;
                    } while (read > 0);
                    stream.Close();
                    m.Close();
                    byte[] real = new byte[pos];
                    for (int i = 0; i < pos; i++)
                        real[i] = retVal[i];
                    retVal = real;
                }
            }
            catch (Exception e)
            {
                LogException(e);
            }
            return retVal;
		}

		/// <summary>
		/// Compresses into a memory stream with leaveOpen set to true. Closing the GZipStream
		/// flushes the remaining compressed data and the gzip footer without closing m. Only then
		/// is m rewound and copied out, since reading earlier would give incomplete output. Null
		/// input returns null.
		/// </summary>
		protected byte[] GetGZipped(byte[] original)
		{
            byte[] retVal = null;
            try
            {
                if (original != null)
                {
                    MemoryStream m = new MemoryStream();
                    System.IO.Compression.GZipStream stream = new System.IO.Compression.GZipStream(m, System.IO.Compression.CompressionMode.Compress, true);
                    stream.Write(original, 0, original.Length);
                    stream.Close();
                    m.Position = 0;
                    retVal = new byte[m.Length];
                    m.Read(retVal, 0, (int)m.Length);
                    m.Close();
                }
            }
            catch (Exception e)
            {
                LogException(e);
            }
            return retVal;
		}

		/// <summary>
		/// Each byte is widened straight to a char (byte value = code point), unlike the UTF-8
		/// decoding used for molfile text in SetStructureContents. The same mapping is used by the
		/// SMILES and compressed-XML readers below.
		/// </summary>
		protected bool SetStructureFromChime(byte[] theContents)
		{
			bool retVal = false;
			try
			{
				if ( theContents != null && theContents.Length > 0 )
				{
					char[] chimeChars = new char[theContents.Length];
					for(int count = 0;count < theContents.Length;count++)
					{
						chimeChars[count] = (char)theContents[count];
					}
					string chimeString = new string(chimeChars);
                    Molecule newmol = m_MoleculeIO.ReadMoleculeFromChimeString(chimeString);
					CALSARIX.Draw.Chemistry.Fragment.PerceiveFragments(newmol);
                    m_Molecule = newmol;
					retVal = (m_Molecule != null);
				}

			}
			catch (Exception e)
			{
				LogException(e);
			}
            return retVal;
        }

		/// <summary>
		/// Builds the structure through CaldaDexAPIIO.SMILESToMolecule, perceives fragments and
		/// makes it current. Empty or null content returns false without touching m_Molecule.
		/// </summary>
		protected bool SetStructureFromSmiles(byte[] theContents)
		{
			bool retVal = false;

			try
			{
				if ( theContents != null && theContents.Length > 0 )
				{
					char[] smilesChars = new char[theContents.Length];
					for(int count = 0;count < theContents.Length;count++)
					{
						smilesChars[count] = (char)theContents[count];
					}

					string smilesString = new string(smilesChars);
                    Molecule newMol = CaldaDexAPIIO.SMILESToMolecule(smilesString);
					CALSARIX.Draw.Chemistry.Fragment.PerceiveFragments(newMol);
					m_Molecule = newMol;
					retVal = (m_Molecule != null);
				}
			}
			catch (Exception e)
			{
				LogException(e);
			}
			return retVal;
		}

		/// <summary>
		/// Two steps: the text is first passed through
		/// StructureConverter.ChimeStringToMolfileString, and that result is parsed with
		/// MoleculeIO.ReadXML.
		/// </summary>
		protected bool SetStructureFromCompressedXML(byte[] theContents)
		{
			bool retVal = false;
			try
			{
				if ( theContents != null && theContents.Length > 0 )
				{
					char[] compressedChars = new char[theContents.Length];
					for(int count = 0;count < theContents.Length;count++)
					{
						compressedChars[count] = (char)theContents[count];
					}
					string compressedString = new string(compressedChars);
					string dynomolString = StructureConverter.ChimeStringToMolfileString(compressedString);
					Molecule dynomol = CALSARIX.Draw.Chemistry.IO.MoleculeIO.ReadXML(dynomolString);
					CALSARIX.Draw.Chemistry.Fragment.PerceiveFragments(dynomol);
					m_Molecule = dynomol;
					retVal = (m_Molecule != null);
				}
			}
			catch (Exception e)
			{
				LogException(e);
			}
			return retVal;
		}

		/// <summary>
		/// Serialises the current structure with the current molecule preferences. Returns null
		/// when there is no structure or the writer returns no stream.
		/// </summary>
		protected byte[] GetContentsAsSketch()
		{
			byte[] retVal = null;
			try
			{
                if (m_Molecule != null)
				{
					System.IO.MemoryStream ms = CALSARIX.Draw.Chemistry.IO.SkcWriter.GenerateSkcStream(m_Molecule,Preferences.molPrefs);
					if (ms != null)
					{
						retVal = (byte[])ms.ToArray().Clone();
					}
				}
			}
			catch (Exception e)
			{
				LogException(e);
			}
			return retVal;
		}

		protected byte[] GetContentsAsReactionOrMolecule()	{	return GetContentsAsReactionOrMolecule(false);	}
		/// <summary>
		/// fullCTab is passed to the molfile generator; GetStructureContents uses true only for
		/// "molfullctab". The text is turned into one byte per character by keeping the low eight
		/// bits of each. An empty result gives null, not an empty array.
		/// </summary>
		protected byte[] GetContentsAsReactionOrMolecule(bool fullCTab)
		{
			byte[] retVal = null;

			try
			{
				if (m_Molecule != null)
				{
                    string mol_rxn_File = CALSARIX.Draw.Chemistry.IO.MoleculeIO.GenerateMolfileString(m_Molecule, Preferences.molPrefs, fullCTab);
					if(mol_rxn_File != String.Empty)
					{
						char[] mol_rxn_chars = mol_rxn_File.ToCharArray();
						if (mol_rxn_chars != null)
						{
							retVal = new byte[mol_rxn_chars.Length];
							for(int count = 0;count < mol_rxn_chars.Length; count++)
							{
								retVal[count] = (byte)mol_rxn_chars[count];
							}
						}
					}
				}
			}
			catch (Exception e)
			{			
				LogException(e);
			}
			return retVal;
		}

		/// <summary>
		/// Same text-to-bytes conversion as the molfile export, applied to the generated Chime
		/// string. No structure or an empty string gives null.
		/// </summary>
		protected byte[] GetContentsAsChime()
		{
			byte[] retVal = null;
			try
			{
				if( m_Molecule != null )
				{
					string chimeString = CALSARIX.Draw.Chemistry.IO.MoleculeIO.GenerateChimeString(m_Molecule,Preferences.molPrefs);
					if(chimeString != String.Empty)
					{
						char[] chimeChars = chimeString.ToCharArray();
						if (chimeChars != null)
						{
							retVal = new byte[chimeChars.Length];
							for(int count = 0;count < chimeChars.Length; count++)
							{
								retVal[count] = (byte)chimeChars[count];
							}
						}
					}
				}
			}
			catch (Exception e)
			{			
				LogException(e);
			}
			return retVal;
		}

		/// <summary>
		/// SMILES export through CaldaDexAPIIO, converted one character per byte. An empty string
		/// gives null.
		/// </summary>
		protected byte[] GetContentsAsSmiles()
		{
			byte[] retVal = null;
			try
			{
				if( m_Molecule != null )
				{
					string smilesString = CALSARIX.Draw.Chemistry.IO.CaldaDexAPIIO.MoleculeToSMILES(m_Molecule);
					if(smilesString != String.Empty)
					{
						char[] smilesChars = smilesString.ToCharArray();
						if (smilesChars != null)
						{
							retVal = new byte[smilesChars.Length];
							for(int count = 0;count < smilesChars.Length; count++)
							{
								retVal[count] = (byte)smilesChars[count];
							}
						}
					}
				}
			}
			catch (Exception e)
			{			
				LogException(e);
			}
			return retVal;
		}

		/// <summary>
		/// Compressed-XML export, converted one character per byte like the other text formats.
		/// </summary>
		protected byte[] GetContentsAsCompressedXML()
		{
			byte[] retVal = null;
			try
			{
				if( m_Molecule != null )
				{
					string compressedString = CALSARIX.Draw.Chemistry.IO.MoleculeIO.generateCompressedXML(m_Molecule);
					if(compressedString != String.Empty)
					{
						char[] compressedChars = compressedString.ToCharArray();
						if (compressedChars != null)
						{
							retVal = new byte[compressedChars.Length];
							for(int count = 0;count < compressedChars.Length; count++)
							{
								retVal[count] = (byte)compressedChars[count];
							}
						}
					}
				}
			}
			catch (Exception e)
			{			
				LogException(e);
			}
			return retVal;
		}

		/// <summary>
		/// Renders into a new bitmap of m_Width by m_Height and encodes it in the requested format.
		/// System.Drawing's Bitmap rejects a zero size, so the size must be set first; until then
		/// the exception is logged and the result is null. The renderer and its parent panel are
		/// resized to match. What gets drawn is a copy with all hydrogens shown and stereo rebuilt,
		/// so m_Molecule itself is not changed.
		/// </summary>
		protected byte[] GetContentsAsImage(System.Drawing.Imaging.ImageFormat format)
		{
			byte[] retVal = null;
			try
			{
				System.Drawing.Bitmap bm = new Bitmap(m_Width,m_Height);
				
				if (m_MoleculeRenderer.width != m_Width || m_MoleculeRenderer.height != m_Height)
				{
					m_MoleculeRenderer.Resize(m_Width,m_Height);
				}
                if (m_MoleculeRenderer.ParentComponent == null)
                {
                    Panel p = new Panel();
                    p.Height = m_Height;
                    p.Width = m_Width;
                    m_MoleculeRenderer.ParentComponent = p;
                }
                else
                {
                    Control c = m_MoleculeRenderer.ParentComponent;
                    c.Height = m_Height;
                    c.Width = m_Width;
                }

				Preferences.CopyTo(m_MoleculeRenderer.Preferences);
				Molecule cp = CopyMolecule(m_Molecule);
				cp.RebuildAndUpdateStereo(true);
				m_MoleculeRenderer.Molecule = cp;
                m_MoleculeRenderer.PaintToImage(bm, System.Drawing.Text.TextRenderingHint.SystemDefault);

				MemoryStream ms = new MemoryStream();
				bm.Save(ms, format);
				retVal = (byte[])ms.ToArray().Clone();
			}
			catch (Exception e)
			{
				LogException(e);
			}
			return retVal;
		}

        /// <summary>
        /// Returns a copy with every atom set to show all hydrogens. Rendering paths use it so that
        /// display setting never reaches the stored structure. Null input gives null.
        /// </summary>
        protected Molecule CopyMolecule(Molecule start)
        {
            Molecule retVal = null;

            try
            {
                if (start != null)
                {
                    retVal = (Molecule)start.Copy;
                    ArrayList arry = retVal.GetChildrenOfType(Atom.OTYPE);
                    if (arry != null)
                    {
                        foreach (Atom a1 in arry)
                        {
                            a1.DisplayHydrogens = Atom.HDisplayEnum.SHOW_ALL_HYDROGENS;
                        }
                    }
                }
            }
            catch (Exception e)
            {
                LogException(e);
            }
            return retVal;
        }

		/// <summary>
		/// Exports the current structure as the named format. The result is null when there is no
		/// structure, the structure is empty, or the format is null or empty. "mol"/"gzipmol"
		/// produce output only for a non-reaction and "rxn"/"gzipreaction" only for a reaction; a
		/// mismatch gives null. Any name not matched as a text format is tried as an image format.
		/// </summary>
		public byte[] GetStructureContents(string format)
		{
			byte[] retVal = null;
			try
			{
				if ( m_Molecule != null && !m_Molecule.IsEmpty() && format != null && format.Length > 0)
				{
					string fmt = format.ToLower();
					if ( fmt.Equals("mol") || fmt.Equals("gzipmol"))
					{
                        if (!m_Molecule.isReaction())
						{
							retVal = GetContentsAsReactionOrMolecule();
							// Gzip is applied only to a non-empty molfile result. For example,
							// "gzipmol" on a plain molecule produces the molfile bytes and then
							// compresses them.
							if (retVal != null && retVal.Length > 0 && fmt.Equals("gzipmol") )
							{
								retVal = GetGZipped(retVal);
							}
						}
					}
					else if ( fmt.Equals("rxn") || fmt.Equals("gzipreaction"))
					{
						if ( m_Molecule.isReaction() )
						{
							retVal = GetContentsAsReactionOrMolecule();
							if (retVal != null && retVal.Length > 0 && fmt.Equals("gzipreaction") )
							{
								retVal = GetGZipped(retVal);
							}
						}
					}
					else if ( fmt.Equals("molfullctab"))
					{
						retVal = GetContentsAsReactionOrMolecule(true);
					}
					else if ( fmt.Equals("skc") )
					{
						retVal = GetContentsAsSketch();
					}
					else if ( fmt.Equals("smiles") || fmt.Equals("smi") )
					{
						retVal = GetContentsAsSmiles();
					}
					else if ( fmt.Equals("chime") )
					{
						retVal = GetContentsAsChime();
					}
					else if ( fmt.Equals("compressedxml") )
					{
						retVal = GetContentsAsCompressedXML();
					}
					else
					{
						// Maps image format names to System.Drawing formats; "mbmp" maps to
						// MemoryBmp. Any other name blanks fmt, so nothing is rendered and the
						// result stays null. For example, "svg" returns null.
						System.Drawing.Imaging.ImageFormat imgFrmt = ImageFormat.MemoryBmp;
						if(fmt.Equals("gif"))
							imgFrmt = ImageFormat.Gif;
						else if( fmt.Equals("jpg") || fmt.Equals("jpeg"))
							imgFrmt = ImageFormat.Jpeg;
						else if( fmt.Equals("png") )
							imgFrmt = ImageFormat.Png;
						else if( fmt.Equals("bmp") )
							imgFrmt = ImageFormat.Bmp;
						else if( fmt.Equals("emf") )
							imgFrmt = ImageFormat.Emf;
						else if( fmt.Equals("exif") )
							imgFrmt = ImageFormat.Exif;
						else if( fmt.Equals("icon") )
							imgFrmt = ImageFormat.Icon;
						else if( fmt.Equals("tiff") )
							imgFrmt = ImageFormat.Tiff;
						else if( fmt.Equals("wmf") )
							imgFrmt = ImageFormat.Wmf;
						else if( fmt.Equals("mbmp") )
							imgFrmt = ImageFormat.MemoryBmp;
						else
							fmt = string.Empty;

						if (fmt != string.Empty)
						{
							retVal = GetContentsAsImage(imgFrmt);
						}
					}
				}
			}
			catch ( Exception e )
			{
				LogException(e);
			}
			return retVal;
		}

		/// <summary>
		/// Stores the raw value without the clamp that SetHeight applies and without touching the
		/// renderer. Painting and image export resize the renderer lazily from this field.
		/// </summary>
		public int Height
		{
			get{return m_Height;}
			set{m_Height = value;}

		}
		public int Width
		{
			get{return m_Width;}
			set{m_Width = value;}
		}

        /// <summary>
        /// Copies the editor's preferences back into this object's preferences. It needs an
        /// existing editor: with m_DrawApp null it throws, and nothing here catches it.
        /// </summary>
        public void RestorePreferences() { m_DrawApp.Preferences.CopyTo(m_Preferences); }

		/// <summary>
		/// Opens the modal editor on a copy of the current structure. If a configuration change is
		/// pending, the old editor is closed and rebuilt. A visible editor owned by another
		/// renditor is handed over to this one, and a hidden editor is initialised and shown. On an
		/// exception the editor is dropped and the method calls itself once. For example, a first
		/// failure leaves the counter at 1 and retries at 2; a second failure sees 2 &gt; 1 and
		/// rethrows to the caller.
		/// </summary>
		public void FireEditor()
		{
            m_fireEditorTry++;
			m_DidStructureChange = false;
			if( m_EditingEnabled == true )
			{
				try
				{
					// The editor works on this copy, taken before anything else, so m_Molecule is
					// not edited in place while the dialog is open.
					Molecule original = m_Molecule != null ? (m_Molecule.Copy) : null;

					m_dummyForm = null;
                    if (m_DrawApp != null && m_DrawAppNeedsNewConfig)
                    {
                        m_DrawApp.Close();
                        m_DrawApp = null;
                        m_DrawAppNeedsNewConfig = false;
                    }
                    if (m_DrawApp == null)
                    {
                        InitializeDrawApp();
                    }
                    if (m_DrawApp != null)
                    {
                        if (m_DrawApp.Visible)
                        {
                            // When the editor is already showing another renditor's structure,
                            // that renditor first gets the editor's current data and preferences.
                            // Only then is the editor hidden and rebound to this object with its
                            // preferences and data.
                            if (m_DrawApp.Renditor != this)
                            {
                                m_DrawApp.Renditor.RenditorMolecule = m_DrawApp.Data as Molecule;
                                m_DrawApp.Hide();
                                m_DrawApp.Preferences.CopyTo(m_DrawApp.Renditor.Preferences);
                                m_DrawApp.VisibleChanged += m_eventHandler;
                                m_DrawApp.Renditor = this;
                                m_Preferences.CopyTo(m_DrawApp.Preferences);
                                SetData(original);
                                ShowDraw();
                                // A minimised editor is restored so the reused window can be seen
                                // again.
                                if (m_DrawApp.WindowState == FormWindowState.Minimized)
                                {
                                    m_DrawApp.WindowState = FormWindowState.Normal;
                                }
                            }
                        }
                        else
                        {
                            m_DrawApp.Renditor = this;
                            Init_draw_BeforeShowing(original);
                            ShowDraw();

                        }
                        // Reached only after a successful pass, so m_fireEditorTry counts
                        // consecutive failures and not total calls.
                        m_fireEditorTry = 0;
                    }
				}
                catch (Exception e)
                {
                    m_DrawApp = null;
                    m_dummyForm = null;
                    if (m_fireEditorTry > 1)
                        throw e;
                    else
                        FireEditor();
                }
			}
		}

		public bool UseLocalXMLConfig
		{
			get { return _useLocalXMLConfig; }
			set { _useLocalXMLConfig = value; }
		}
		
		/// <summary>
		/// Wraps the stored configuration bytes in a read-only stream for the editor's constructor
		/// and closes the stream afterwards. A new owner form is also created. If construction
		/// throws, the error is logged and m_DrawApp stays null, so FireEditor skips showing
		/// anything.
		/// </summary>
		protected void InitializeDrawApp()
		{
			try
			{
				System.IO.Stream confStream = null;
				if (m_ConfigXML != null)
				{
					confStream = new MemoryStream(m_ConfigXML, false);
				}
				try
				{
					m_dummyForm = new Form();
					m_DrawApp = new DrawApp(this, confStream);
				}
				catch (Exception e)
				{
					LogException(e);
				}
				if (confStream != null)
				{
					confStream.Close();
				}
			}
			catch (Exception e)
			{
				LogException(e);
			}


		}

		public void DrawDone() {	}

		/// <summary>
		/// Cancels the current editing session when an editor exists; otherwise does nothing.
		/// </summary>
		public void CancelEditor() { if (m_DrawApp != null) { m_DrawApp.CancelEditing(null, false); } }
		
        public string RenditorName
		{
			get
			{
				return m_Name;
			}
			set
			{
				m_Name  = value;
			}
		}


		/// <summary>
		/// The setter stores the incoming structure and always raises the structure-changed
		/// notification, even for null. When an editor exists and has a translation recorded by
		/// SetData, the structure is first moved back by that translation, in place on the object
		/// passed in. For example, a stored translation of (2, -3) moves the structure by (-2, 3),
		/// back to its pre-editor coordinates.
		/// </summary>
		public Molecule RenditorMolecule
		{
			get
			{
				return m_Molecule;
			}
			set
			{
                if (value != null)
                {
                    if (m_DrawApp != null)
                    {

                        Molecule m = value;
                        Point3d t = m_DrawApp.RenditorTranslation;
                        if (t != null)
                        {
                            m.Translate(-t.x, -t.y);
                        }
                        m_Molecule = m;
                    }
                    else
                    {
                        m_Molecule = value;
                    }
                }
                else 
                {
                    m_Molecule = null;
                }
				
				InvokeStructureChanged();

			}
		}

        /// <summary>
        /// Marks the structure as changed for DidStructureChange, then notifies m_StructureChanged
        /// subscribers with empty event arguments.
        /// </summary>
        private void InvokeStructureChanged()
        {
            m_DidStructureChange = true;
            if (m_StructureChangedHandler != null)
                m_StructureChangedHandler(this, new EventArgs());
        }

		public DisplayPreferences Preferences
		{ 
			get{ return m_Preferences; }
			set{ m_Preferences = value; }
		}


        #region IRenditor Memmbers

        #region IRenditor Members

        /// <summary>
        /// Backing field for the StructChanged event, using the same compare-and-swap loop as
        /// m_StructureChanged. This event is raised through OnStructureChanged, not through
        /// InvokeStructureChanged.
        /// </summary>
        private StructChanged StructureChangedDelegate;
        public event StructChanged StructureChanged
        {
            add
            {
                StructChanged h;
                StructChanged t;
                h = StructureChangedDelegate;
                do
                {
                    t = h;
                    h = System.Threading.Interlocked.CompareExchange<StructChanged>
                        (ref StructureChangedDelegate, t + value, t);
                }
                while (h != t);
            }
            remove
            {
                StructChanged h;
                StructChanged t;
                h = StructureChangedDelegate;
                do
                {
                    t = h;
                    h = System.Threading.Interlocked.CompareExchange<StructChanged>
                        (ref StructureChangedDelegate, t - value, t);
                }
                while (h != t);
            }
        }

        #endregion

        protected virtual void OnStructureChanged()
        {
            if (this.StructureChangedDelegate != null)
            {
                StructureChangedDelegate();
            }
        }

		/// <summary>
		/// Returns false when there is no current structure.
		/// </summary>
		public bool IsReaction()
		{
			bool retVal = false;

            if (m_Molecule != null)
			{
				retVal = m_Molecule.IsReaction();
			}

			return retVal;
		}

		/// <summary>
		/// Negative sizes are made positive and anything below 10 becomes 10; for example, -250
		/// gives 250 and 3 gives 10. Math.Abs throws OverflowException for int.MinValue, and that
		/// escapes this method. The renderer's height is updated directly so the next paint sees
		/// it.
		/// </summary>
		public void SetHeight(int height)
		{
			m_Height = Math.Max(Math.Abs(height),10);
			if (m_MoleculeRenderer != null)
			{
				m_MoleculeRenderer.height = m_Height;
			}
		}
		/// <summary>
		/// Same clamping as SetHeight, for the width.
		/// </summary>
		public void SetWidth(int width)
		{
			m_Width = Math.Max(Math.Abs(width),10);
			if (m_MoleculeRenderer != null)
			{
				m_MoleculeRenderer.width = m_Width;
			}
		}

		/// <summary>
		/// Paints the current structure into the device context handle supplied by the caller.
		/// Graphics.FromHdc only wraps that context, so disposing g frees the wrapper while the
		/// caller keeps the context. Preferences are copied before the explicit background and
		/// foreground colours are set. Unlike image export, the copy drawn here is not
		/// stereo-rebuilt. With no structure, CopyMolecule gives null and the renderer is handed
		/// null.
		/// </summary>
		public void PaintInto(IntPtr paintInto)
		{
			try
			{
				if (m_MoleculeRenderer != null)
				{
					if (m_MoleculeRenderer.width != m_Width || m_MoleculeRenderer.height != m_Height)
					{
						m_MoleculeRenderer.Resize(m_Width,m_Height);
					}

					if (m_MoleculeRenderer.ParentComponent == null)
					{
						Panel panel = new Panel();
						panel.Height = m_Height;
						panel.Width = m_Width;
						m_MoleculeRenderer.ParentComponent = panel;
					}
					else
					{
						if (m_MoleculeRenderer.ParentComponent.Width !=m_Width || m_MoleculeRenderer.ParentComponent.Height != m_Height)
						{
							m_MoleculeRenderer.ParentComponent.Width = m_Width;
							m_MoleculeRenderer.ParentComponent.Height = m_Height;
						}
					}

					m_MoleculeRenderer.Molecule = CopyMolecule(m_Molecule);
					Preferences.CopyTo(m_MoleculeRenderer.Preferences);
					m_MoleculeRenderer.Background = Preferences.BackColor;
					m_MoleculeRenderer.Foreground = Preferences.ForeColor;
					Graphics g = System.Drawing.Graphics.FromHdc(paintInto);
					m_MoleculeRenderer.Paint(g);
					g.Dispose();
				}
			}
			catch (Exception  e)
			{
				LogException(e);
			}
		}

        /// <summary>
        /// Writes the exception to debug output and appends it to the log file. A read-only log
        /// file is skipped silently. OpenWrite does not truncate, and the seek to the end makes
        /// each entry an append. There is no catch here, so an error while opening or writing the
        /// file propagates to whoever called LogException.
        /// </summary>
        protected void LogException(Exception e)
        {
            FileStream log = null;
            try
            {
                if (e != null)
                {
                    Debug.WriteLine("------------------------------");
                    Debug.WriteLine(DateTime.UtcNow.ToLocalTime().ToString());
                    Debug.WriteLine(e.Message);
                    Debug.WriteLine(e.StackTrace.ToString());

                    if (m_exceptionFile == null)
                        m_exceptionFile = new FileInfo(EXCEPTION_FILE_NAME);

                    if (m_exceptionFile.Exists && m_exceptionFile.IsReadOnly)
                        return;

                    log = m_exceptionFile.OpenWrite();

                    if (log != null && log.CanWrite) 
                    {
                        log.Seek(0, SeekOrigin.End);
                        StreamWriter sw = new StreamWriter(log);
                        if (sw != null)
                        {
                            sw.WriteLine("------------------------------");
                            sw.WriteLine(DateTime.UtcNow.ToLocalTime().ToString());
                            sw.WriteLine(e.Message);
                            sw.WriteLine(e.StackTrace.ToString());
                            // Closing the writer also closes log. log is cleared afterwards so the
                            // finally block closes it only when no writer was created.
                            sw.Close();
                            log = null;
                        }
                    }
                }
            }
            finally
            {
                if (log != null)
                {
                    log.Close();
                }
            }
        }

		#endregion IRenditor Memmbers

        #region IRenditor Members

        /// <summary>
        /// ShowDialog is modal, so FireEditor blocks here until the editor window closes.
        /// </summary>
        protected virtual void ShowDraw()
        {
            if (m_DrawApp != null)
            {
                m_DrawApp.ShowDialog(m_dummyForm);
            }
        }

        /// <summary>
        /// Loads a structure into the editor at actual-size scale, then moves it so its corner sits
        /// at one twentieth of the document size in object units. For example, if DocumentWidth *
        /// OBJECTUNITSPERINCH is 2000 and the box's left edge is 40, dx = 100 - 40 = 60. The
        /// translation is stored on the editor so the RenditorMolecule setter can undo it. Undo
        /// history is then cleared, ignoring failures, and the view refreshed.
        /// </summary>
        private void SetData(Molecule m)
        {
            try
            {
                EditorModule editor = m_DrawApp.GetModule(typeof(EditorModule)) as EditorModule;
                Canvas renderer = editor.Renderer;
                renderer.OverallScale = renderer.ActualSizeScale;
                // Data is assigned before measuring because the bounding box comes from the
                // renderer's loaded contents. It is assigned again after the translation.
                m_DrawApp.Data = m;

                CALSARIX.Draw.Rendering.BoundingBox box = null;
                if (m != null)
                    box = renderer.GetStructureBoundingBox();
                else
                    box = null;

                if (box != null)
                {
                    // flipY is true when the runtime type has no public method named Clone. It
                    // picks the larger of Top/Bottom as the corner and a negated vertical target.
                    bool flipY = m.GetType().GetMethod("Clone") == null;
                    Point3d corner = new Point3d(box.Left, flipY ? Math.Max(box.Top, box.Bottom) : Math.Min(box.Top, box.Bottom));
                    double dx = renderer.DocumentWidth * Canvas.OBJECTUNITSPERINCH / 20d - corner.x;
                    double dy = flipY
                        ? -(renderer.DocumentHeight * Canvas.OBJECTUNITSPERINCH / 20d) - corner.y
                        : renderer.DocumentHeight * Canvas.OBJECTUNITSPERINCH / 20d - corner.y;
                    Point3d translation = new Point3d(dx, dy);
                    m_DrawApp.RenditorTranslation = translation;
                    m.Translate(translation.x, translation.y);
                    m_DrawApp.Data = m;
                }
                else
                {
                    m_DrawApp.RenditorTranslation = null;
                }

                try
                {
                    ((UndoManager)editor.UndoManager).DiscardAllEdits();
                }
                catch (Exception)
                {
                }
                editor.Renderer.UpdateContents();
            }
            catch (Exception e)
            {
                LogException(e);
            }
        }

        /// <summary>
        /// A null m loads an empty editor.
        /// </summary>
        private void Init_draw_BeforeShowing(Molecule m)
        {
            try
            {
                m_DrawApp.VisibleChanged += m_eventHandler;
                if (Preferences != null)
                {
                    Preferences.CopyTo(m_DrawApp.Preferences);
                }
                Molecule copy = m != null ? m.Copy : new Molecule();
                ArrayList atoms = copy != null ? copy.GetChildrenOfType(Atom.OTYPE) : null;
                if (atoms != null)
                {
                    foreach (Atom atom in atoms)
                    {
                        atom.DisplayHydrogens = Atom.HDisplayEnum.SHOW_ALL_HYDROGENS;
                    }
                }
                SetData(copy);
                m_DrawApp.Renditor = this;
            }
            catch (Exception e)
            {
                LogException(e);
            }
        }

        /// <summary>
        /// Detaches the handler once the editor is hidden, so each later FireEditor subscription
        /// starts from a single attached handler.
        /// </summary>
        private void Draw_VisibleChanged(object sender, EventArgs e)
        {
            if (!(sender as Control).Visible)
            {
                m_DrawApp.VisibleChanged -= m_eventHandler;
            }
        }

		#endregion

		/// <summary>
		/// Replaces the whole preferences object with one deserialised from XML bytes. DTD
		/// processing is prohibited and no resolver is set, so DTDs and external entities are not
		/// processed. Deserialisation runs while holding a lock on the serializer instance. Bad XML
		/// is logged through Log.Error and gives false, keeping the old preferences; null or empty
		/// input also gives false.
		/// </summary>
		public bool SetPreferences(byte[]value)
		{
			bool retVal = false;
			try
			{
				if (value != null && value.Length > 0)
				{
	                System.Xml.Serialization.XmlSerializer s = PreferenceConverter.GetXmlSerializer();

	                DisplayPreferences p = null;
					MemoryStream m = new MemoryStream(value, false);
					try
					{
						XmlReaderSettings settings = new XmlReaderSettings();
						settings.DtdProcessing = DtdProcessing.Prohibit;
						settings.XmlResolver = null;
						lock (s)
						{
							p = (DisplayPreferences)s.Deserialize(XmlReader.Create(m, settings));
						}
					}
	                catch (Exception e)
	                {
	                    CALSARIX.Draw.Utils.Log.Error(e, "Error loading preferences");
	                    p = null;
	                }
	                finally { if (m != null) m.Dispose(); }
					if (p != null)
					{
						m_Preferences = p;
						retVal = true;
					}
				}
			}
			catch (Exception e)
			{
				LogException(e);
			}
			return retVal;
		}

		/// <summary>
		/// Describes the settable preferences, not their values: one "Name : TypeName" entry for
		/// each public property that can be both read and written, such as "BackColor : Color".
		/// Returns null when there are none or reflection fails.
		/// </summary>
		public string[] GetPreferences()
		{
			string[] retVal=null;
			try
			{
				PropertyInfo[] p = typeof(DisplayPreferences).GetProperties();
				ArrayList a = new ArrayList();
				foreach (PropertyInfo pi in p)
				{
					if (pi.CanWrite && pi.CanRead)
					{
						a.Add(pi.Name + " : " + pi.PropertyType.Name);
					}
				}
				if (a.Count > 0)
					retVal = (string[])a.ToArray(typeof(System.String));
			}
			catch (Exception e)
			{
				LogException(e);
				retVal = null;
			}
			return retVal;
		}


        /// <summary>
        /// Looks the property up by exact name (GetProperty is case-sensitive by default) and
        /// returns its value's ToString. An unknown name gives null. A property whose value is null
        /// throws on ToString, which is logged and also gives null.
        /// </summary>
        public string GetPreference(string which)
        {
            string retVal = null;
            try
            {
                if (!String.IsNullOrEmpty(which) && m_Preferences != null)
                {
                    PropertyInfo prop = typeof(DisplayPreferences).GetProperty(which);
                    if (prop != null && prop.CanRead)
                    {
                        object val = prop.GetValue(Preferences, null);
                        retVal = val.ToString();
                    }
                }
            }
            catch (Exception e)
            {
                LogException(e);
            }
            return retVal;
        }

        /// <summary>
        /// Sets one preference from text, choosing a parser by the property's type name. The
        /// supported types are String, Double, Boolean, Int32, NumberUnit, Color and any enum. The
        /// name and value must both be non-empty and the property readable and writable. Parse
        /// failures are swallowed and give false, as do unsupported types.
        /// </summary>
        public bool SetPreference(String name, String value)
        {
            bool retVal = false;
            try
            {
                if (!(String.IsNullOrEmpty(name) || String.IsNullOrEmpty(value)) && m_Preferences != null)
                {
                    PropertyInfo prop = typeof(DisplayPreferences).GetProperty(name);
                    if (prop != null && prop.CanRead && prop.CanWrite)
                    {
                        Type valType = prop.PropertyType;
                        if (valType.Name.Equals("String"))
                        {
                            prop.SetValue(m_Preferences, value, null);
                            retVal = true;
                        }
                        else if (valType.Name.Equals("Double"))
                        {
                            try
                            {
                                // Double.Parse and Int32.Parse below use the current culture, so
                                // the decimal separator depends on the host's regional settings.
                                prop.SetValue(m_Preferences, Double.Parse(value), null);
                                retVal = true;
                            }
                            catch
                            {
                            }
                        }
                        else if (valType.Name.Equals("Boolean"))
                        {
                            value = value.ToLower();

                            // Only "t", "true" or "y" (any case) mean true; every other text, for
                            // example "yes", stores false. The method still returns true either
                            // way.
                            bool b = value.Equals("t") || value.Equals("true") || value.Equals("y");
                            prop.SetValue(m_Preferences, b, null);
                            retVal = true;
                        }
                        else if (valType.Name.Equals("Int32"))
                        {
                            try
                            {
                                prop.SetValue(m_Preferences, Int32.Parse(value), null);
                                retVal = true;
                            }
                            catch
                            {
                            }
                        }
                        else if (valType.Name.Equals("NumberUnit"))
                        {
                            try
                            {
                                prop.SetValue(m_Preferences, CALSARIX.Draw.Renderer.Preferences.TypeEditors.NumberUnit.FromString(value), null);
                                retVal = true;
                            }
                            catch
                            {
                            }
                        }
                        else if (valType.Name.Equals("Color"))
                        {
                            try
                            {
                                Color color = Color.Empty;

                                // Java colour text. "java.awt.Color[r=255,g=0,b=0]" splits into
                                // ["java.awt.Color", "255", "0", "0"], so indices 1 to 3 hold red,
                                // green and blue, and alpha defaults to opaque.
                                if (value.IndexOf("java.awt.Color[") >= 0)
                                {
                                    string[] splits = value.Split(new string[] { "[", "r=", "g=", "b=", ",", "]" }, StringSplitOptions.RemoveEmptyEntries);
                                    if (splits.Length >= 4)
                                    {
                                        int r = int.Parse(splits[1]);
                                        int g = int.Parse(splits[2]);
                                        int b = int.Parse(splits[3]);
                                        color = Color.FromArgb(r, g, b);
                                    }
                                }
                                else if (value.IndexOf("[") >= 0)
                                {
                                    string[] splits = value.Split(new string[] { "[", "A=", ", R=", ", G=", ", B=", "]" }, StringSplitOptions.RemoveEmptyEntries);
                                    if (splits.Length >= 5)
                                    {
                                        int a = int.Parse(splits[1]);
                                        int r = int.Parse(splits[2]);
                                        int g = int.Parse(splits[3]);
                                        int b = int.Parse(splits[4]);
                                        color = Color.FromArgb(a, r, g, b);
                                    }
                                    else
                                    {
                                        color = Color.Empty;
                                    }
                                }
                                else
                                {
                                    // Plain names such as "Red" go through Color.FromName. Unknown
                                    // names give a colour that is not a known colour, which is
                                    // turned into Empty so it is rejected.
                                    color = Color.FromName(value);
                                    if (!color.IsKnownColor)
                                    {
                                        color = Color.Empty;
                                    }
                                }

                                // Only a colour that differs from Color.Empty is stored, so
                                // unparsed text leaves the preference unchanged and returns false.
                                if (color != Color.Empty)
                                {
                                    prop.SetValue(m_Preferences, color, null);
                                    retVal = true;
                                }
                            }
                            catch
                            {
                            }
                        }
                        else if (valType.IsEnum)
                        {
                            try
                            {
                                // Enum.Parse ignores case here and also accepts numeric strings,
                                // including values that match no named member.
                                object e = Enum.Parse(valType, value, true);
                                if (e != null)
                                {
                                    prop.SetValue(m_Preferences, e, null);
                                    retVal = true;
                                }
                            }
                            catch (Exception)
                            { }
                        }
                    }
                }
            }
            catch(Exception e)
            {
                LogException(e);
            }

            return retVal;

        }

        /// <summary>
        /// Stores new configuration for the editor. A hidden editor is closed and disposed now, so
        /// the next FireEditor builds one with these bytes. If the editor is visible, or not built
        /// yet, the flag is set instead; when FireEditor later finds an existing editor with the
        /// flag set, it closes and rebuilds it.
        /// </summary>
        public byte[] ConfigurationXML
        {
            set
            {
                m_ConfigXML = value;
                if (m_DrawApp != null && !m_DrawApp.Visible)
                {
                    m_DrawApp.Close();
                    m_DrawApp.Dispose();
                    m_DrawApp = null;
                }
                else
                {
                    m_DrawAppNeedsNewConfig = true;
                }
                	
            }
            }

        private bool _useLocalXMLConfig = false;

        #region IRenditor Members


        /// <summary>
        /// Puts a copy of the current structure on the clipboard in several forms at once: enhanced
        /// and Windows metafile pictures, molfile text as ASCII bytes, a buffered molfile unless
        /// the structure has multiple reaction arrows, and sketch bytes when DrawUtil.SketchEnabled
        /// is set. The picture size comes from the structure's bounding box converted to screen
        /// distance. With no structure, the first Copy throws, which is logged and gives false.
        /// </summary>
        public bool CopyToClipboard()
        {
            bool retVal = false;
            try
            {
                Molecule m = (Molecule)m_Molecule.Copy;

                if (m_HeadlessRenderer == null)
                {
                    m_HeadlessRenderer = new HeadlessRenderer.HeadlessRenderer();
                    m_HeadlessRenderer.ParentComponent = m_MoleculeRenderer.ParentComponent;
                }

                m_MoleculeRenderer.Molecule = CopyMolecule(m_Molecule);
                CALSARIX.Draw.Rendering.BoundingBox b = m_MoleculeRenderer.GetStructureBoundingBox();
                int iwidth = (int)(m_MoleculeRenderer.screendistance(b.Width));
                int iheight = (int)(m_MoleculeRenderer.screendistance(b.Height));

                if (m_dummyForm == null)
                    m_dummyForm = new Form();

                System.Drawing.Graphics g;
                try
                {
                    // The owner form's Graphics supplies the reference device context for the
                    // metafile. If it throws OutOfMemoryException, the headless renderer and the
                    // form are rebuilt and one more attempt is made before giving up with false.
                    g = m_dummyForm.CreateGraphics();
                }
                catch (System.OutOfMemoryException e)
                {
                    LogException(e);
                    m_HeadlessRenderer = null;
                    m_dummyForm = null;

                    m_HeadlessRenderer = new HeadlessRenderer.HeadlessRenderer();
                    m_HeadlessRenderer.ParentComponent = m_MoleculeRenderer.ParentComponent;
                    m_dummyForm = new Form();
                    try
                    {
                        g = m_dummyForm.CreateGraphics();
                    }
                    catch (System.OutOfMemoryException e1)
                    {
                        LogException(e1);
                        return false;
                    }
                }
                IntPtr h = g.GetHdc();
                m_MoleculeRenderer.Preferences.CopyTo(m_HeadlessRenderer.Preferences);
                // The clipboard picture always uses black on an empty background, whatever colours
                // are shown on screen.
                m_HeadlessRenderer.Preferences.ForeColor = Color.Black;
                m_HeadlessRenderer.Preferences.BackColor = Color.Empty;
                string mfstr = CALSARIX.Draw.Chemistry.IO.MoleculeIO.GenerateMolfileString(m, Preferences.molPrefs);
                Metafile enhanced = m_HeadlessRenderer.PaintMolecule(m, StructureType.STRUCTURE_ENHANCED, h, iwidth, iheight);
                Metafile windows = (Metafile)enhanced.Clone();
                System.Text.ASCIIEncoding encoding = new System.Text.ASCIIEncoding();
                byte[] sk = null;
                byte[] rm = null;
                byte[] ecp = JNIClipboard.GetEnhancedMetafileBytes(enhanced);
                byte[] wcp = JNIClipboard.GetWindowsMetafileBytes(windows);
                byte[] t = encoding.GetBytes(mfstr);
                if (!m.ContainsMultipleReactionArrows)
                {
                    System.IO.MemoryStream rmstrm = JNIClipboard.FileToBufferedFile(mfstr);
                    rm = rmstrm.ToArray();
                }
                if (DrawUtil.SketchEnabled)
                {
                    sk = CALSARIX.Draw.Chemistry.IO.SkcWriter.GenerateSkcStream(m, Preferences.molPrefs).ToArray();
                }
                if (m_jniclip == null)
                {
                    m_jniclip = new JNIClipboard();
                }

                retVal = m_jniclip.WriteToClipboard( sk,rm,ecp,wcp,t); 

                // If the write fails, PasteFromClipboard is called before and after one more write
                // attempt. The current structure is restored after those calls.
                if (!retVal)
                {
                    Molecule savedMolecule = m_Molecule;
                    PasteFromClipboard();
                    retVal = m_jniclip.WriteToClipboard( sk,rm,ecp,wcp,t);
                    PasteFromClipboard();
                    m_Molecule = savedMolecule;
                }
                // The device context is released before g is disposed, then both metafiles are
                // freed.
                g.ReleaseHdc(h);
                g.Dispose();
                windows.Dispose();
                enhanced.Dispose();
            }
            catch (Exception e)
            {
                LogException(e);
            }
            return retVal;
        }

        /// <summary>
        /// Replaces the current structure from the clipboard, trying formats in order. If either of
        /// the two named clipboard formats is listed, data for JNIClipboard.MDLSK is read and
        /// parsed as sketch bytes; otherwise format 0 is read. If that yields no structure,
        /// JNIClipboard.MDLCT data is converted from buffered molfile to molfile text. If that is
        /// also absent, private data embedded in a metafile is tried as sketch bytes. m_Molecule
        /// changes only on success, and no structure-changed notification is raised.
        /// </summary>
        public bool PasteFromClipboard()
        {
            bool retVal = false;
            try
            {
                // Windows Forms clipboard access requires a single-threaded apartment thread; on
                // other threads this throws, which is logged and gives false.
                IDataObject dataObject = Clipboard.GetDataObject();
                String[] formats = dataObject.GetFormats();
                uint format = 0;

                for (int count = 0; count < formats.Length; count++)
                {
                    if (string.Compare(formats[count], "MDLSK") == 0 || string.Compare(formats[count], "MDLCT") == 0)
                    {
                        format = JNIClipboard.MDLSK;
                        break;
                    }
                }
                CALSARIX.Draw.Chemistry.Molecule mol = null;

                if (m_jniclip == null)
                {
                    m_jniclip = new JNIClipboard();
                }

                byte[] thedata = m_jniclip.ReadFromClipboard(format);
                if (thedata != null)
                {
                    mol = CALSARIX.Draw.Chemistry.IO.MoleculeIO.ReadSkc(thedata);
                }
                if (mol == null)
                {
                    thedata = m_jniclip.ReadFromClipboard(JNIClipboard.MDLCT);
                    if (thedata == null)
                    {
                        if (m_jniclip == null)
                        {
                            m_jniclip = new JNIClipboard();
                        }

                        thedata = m_jniclip.GetMetafilePrivateData();
                        if (thedata != null) mol = CALSARIX.Draw.Chemistry.IO.MoleculeIO.ReadSkc(thedata);
                    }
                    else
                    {
                        MemoryStream stm = new System.IO.MemoryStream(thedata);
                        string mfstr = m_jniclip.BufferedMolfileToMolfile(stm, DrawUtil.Encoding);
                        mol = m_MoleculeIO.ReadMoleculeFromString(mfstr);
                    }

                }
                if (mol != null)
                {
                    m_Molecule = mol;
                    retVal = true;
                }

            }
            catch (Exception e)
            {
                LogException(e);
            }


            return retVal;
        }


        /// <summary>
        /// Creates the clipboard helper if needed and asks it whether the clipboard holds something
        /// pasteable. Any exception is logged and reported as false.
        /// </summary>
        public bool CanPasteFromClipboard()
        {
            bool retVal = false;
            try
            {
                if (m_jniclip == null)
                {
                    m_jniclip = new JNIClipboard();
                }
                retVal = m_jniclip.CanPasteFrom();

            }
            catch (Exception e)
            {
                LogException(e);
            }

            return retVal; 
        }

        #endregion
    }
}
