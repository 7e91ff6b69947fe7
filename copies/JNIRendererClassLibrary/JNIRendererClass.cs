using System;
using System.Collections;
using System.Xml.Serialization;
using System.Drawing;
using System.Drawing.Imaging;
using System.Drawing.Printing;
using System.IO;
using System.IO.Compression;
using System.Windows.Forms;
using System.Reflection;
using System.Text;
using System.Runtime.InteropServices;

using CALSARIX.Draw.Chemistry;
using CALSARIX.Draw.Chemistry.IO;
using CALSARIX.Draw.Editor;
using CALSARIX.Draw.Interfaces;
using CALSARIX.Draw.Modules.Editor;
using CALSARIX.Draw.Rendering;
using CALSARIX.Draw.Renderer.Preferences;
using CALSARIX.Draw.Renderer.Preferences.TypeEditors;
using CALSARIX.Draw.StructureConversion;
using CALSARIX.Draw.Utils;
using CALSARIX.Draw.HeadlessRenderer;

namespace JNIRendererClassLibrary
{
	[ComVisible(true), Guid("28F77442-340A-4341-BA08-E11D03D335E1"),
	ComSourceInterfaces(typeof(DJNIRenderer)), ClassInterface(ClassInterfaceType.None),
	ProgId("CALSARIX.Draw.JNIRenderer.JNIRendererClass")]
	public class JNIRendererClass : IJNIRenderer, IRenditor
	{

		#region Private data members **************************************

		// structure types understood by the molecule reader
		private const int MOLTYPE_MOLFILE = 1;
		private const int MOLTYPE_SKETCH = 2;
		private const int MOLTYPE_CHIME = 7;

		protected MoleculeIO m_MoleculeIO = new MoleculeIO(); // converts string representation to a molecule
		protected MolByteArrayReader m_ByteArrayReader;
		protected MolCharArrayReader m_CharArrayReader;
		protected MoleculeRenderer m_MoleculeRenderer = new MoleculeRenderer(); // renders a mol to an image
		protected Molecule m_Molecule; // our copy of the last structure we got passed
		
		protected bool m_EditingEnabled = true; // some apps might not want the user editing

		protected int m_Height; // all about our render structure
		protected int m_Width;
		protected string m_Name = string.Empty; // our name

		protected DisplayPreferences m_Preferences;	// our preferences for this rendering

		protected DrawApp m_DrawApp;	// the instance of the editor we fire-up later
		protected byte[] m_ConfigXML;	// for configuring the editor display/functionality
		protected Form m_dummyForm;		// owner window for the editor and graphics source for copying
		protected HeadlessRenderer m_HeadlessRenderer; // another renderer that we use for rendering to graphics metafile
		protected bool m_DrawAppNeedsNewConfig; // support for multiple configurations for the same draw instance

		protected JNIClipboard m_jniclip; // the native clipboard API via jni

		private EventHandler m_eventHandler;
		protected bool m_DidStructureChange;


		// check firing the editor to see if there is something wrong with java
		protected int m_fireEditorTry;
		#endregion


		#region Public event definitions ***********************************

		public event StructChanged StructureChanged;
		public event System.EventHandler m_StructureChanged;
		public bool DidStructureChange
		{
			get
			{
				return(m_DidStructureChange);
			}
		}
		#endregion


		#region Constructors ***********************************************

		public JNIRendererClass() : this("JNIRenderer", null, null)
		{
		}

		public JNIRendererClass(string name) : this ( name, null,  null)
		{
		}
			
		public JNIRendererClass(string name, string prefsName) : this ( name, prefsName,  null)
		{
		}

		public JNIRendererClass(string name, string prefsName, Stream configuration)
		{
			try
			{
				// read XML configuration from stream if there is any
				if ( (configuration != null) &&	
					(configuration.Length > 0) )
				{
					int len = (int)configuration.Length;
					this.m_ConfigXML = new Byte[len];
					configuration.Read(this.m_ConfigXML,0,len);
				} // fi there's any XML config data
				
				if ((prefsName == null)||prefsName.Equals(string.Empty))
				{
					prefsName = "default.xml";
				}
				DisplayPreferences prefs = DrawApp.LoadPreferences(prefsName);
				if (prefs != null)
				{
					this.m_Preferences = prefs;
				}
				else
				{
					this.m_Preferences = new DisplayPreferences();
				}
				
				m_eventHandler = new EventHandler( Draw_VisibleChanged );
			}
			catch (Exception e)
			{
				LogException(e);
			}
		} // end CTOR JNIRendererClass

		#endregion Constructors

		#region  Public methods ***********************************************
		
		/// <summary>
		/// Free the local draw app, may cache the draw app with certain setting combinations someday.
		/// </summary>
		public void DrawFree()
		{
			if ( this.m_DrawApp!=null )
			{
				this.m_DrawApp.Dispose();
				this.m_DrawApp = null;
			}
		} // end DrawFree
	
		public bool SetStructureContents(byte[] theContents, string theHint)		
		{
			bool retVal = false;
			try
			{
				// A null theContents throws here and is logged, and the method returns false. An
				// empty or missing hint also returns false without touching the current molecule.
				if ((theContents.Length != 0)&&(theHint!=null)&&(theHint.Length>0))	
				{
					// get type of molecule from string
					theHint = theHint.ToLower();
					int molType = 0;
					if ((theHint.Equals("smiles"))	|| (theHint.Equals("smi")))
					{
						return(SetStructureFromSmiles(theContents));
					}
					if ((theHint.Equals("chime")))
					{
						return(SetStructureFromChime(theContents));
					}
					if ((theHint.Equals("compressedxml")))
					{
						return(SetStructureFromCompressedXML(theContents));
					}
					if ((theHint.Equals("mol"))	|| (theHint.Equals("rxn")))
					{
						molType = MOLTYPE_MOLFILE;
					}
					else
					{
						if ((theHint.Equals("gzipmol"))	|| (theHint.Equals("gzipreaction")))
						{
							// The gzip variants decompress first and are then parsed as plain
							// molfile or reaction text.
							theContents = GetUnGZipped(theContents);
							molType = MOLTYPE_MOLFILE;
						}
						else
						{
							if ((theHint.Equals("skc")))
							{
								molType = MOLTYPE_SKETCH;
							}
						} // fi skc hint
					} // fi mol hint
					if (molType != 0)
					{
						if (this.m_MoleculeIO == null)
						{
							this.m_MoleculeIO = new MoleculeIO();
						}
						if (this.m_ByteArrayReader == null)
						{
							this.m_ByteArrayReader = new MolByteArrayReader();
						}
						if (this.m_CharArrayReader== null)
						{
							this.m_CharArrayReader = new MolCharArrayReader();
						}
						CALSARIX.Draw.Chemistry.Molecule m;
						// Only sketch input goes through the byte reader. The chime hint returns
						// earlier, so MOLTYPE_CHIME never reaches this point.
						if ( (molType == MOLTYPE_CHIME)||
							 (molType == MOLTYPE_SKETCH) )
						{
							this.m_ByteArrayReader.SetNewByteArray(theContents, 0, theContents.Length);
							m = (CALSARIX.Draw.Chemistry.Molecule)m_MoleculeIO.ReadMolecule(this.m_ByteArrayReader,molType);
						}
						else
						{
							// Molfile and reaction text is decoded as UTF-8, unlike the SMILES,
							// chime and XML paths, which widen byte by byte.
							char[] charArray = 
								System.Text.Encoding.UTF8.GetChars(theContents);
							this.m_CharArrayReader.NewCharArray = charArray;
							m = (CALSARIX.Draw.Chemistry.Molecule)m_MoleculeIO.ReadMolecule(this.m_CharArrayReader, molType);
						}
						// finish setup of internal mol by creating bonds between atoms
						Fragment.PerceiveFragments(m);
						m_Molecule = m;
						retVal = (m_Molecule != null);
					} // fi molType is valid
				} // fi theContents & theHint valid
			} // end try 
			catch (Exception e)
			{
				LogException(e);
			} // end catch
			return(retVal);
		} // end SetStructureContents

		protected byte[] GetUnGZipped(byte[] original)
		{
			byte[] retVal = null;
			try
			{
				if (original != null)
				{
					// Start with a buffer about three times the compressed size, rounded down to a
					// multiple of 100, plus 100. For example, 1234 input bytes give 1234*3/100*100
					// + 100 = 3800 bytes, and an empty input gives 100.
					int allocLen = original.Length*3/100*100 + 100;
					retVal = new byte[allocLen];
					int retLen = 0;
					int numRead = 0;

					System.IO.MemoryStream ms = new MemoryStream(original,false);
					GZipStream gz = new GZipStream(ms,CompressionMode.Decompress);
					do
					{
						// Grow the buffer while fewer than 100 bytes are free, so the next
						// 100-byte read always fits. Each growth adds the initial allocation size
						// again.
						if (retLen > (retVal.Length-100))
						{
							byte[] newRetVal = new byte[retVal.Length + allocLen];
							for (int retCnt=0;retCnt < retLen;retCnt++)
							{
								newRetVal[retCnt] = retVal[retCnt];
							}
							retVal = newRetVal;
						} // fi need more space

						// Read at most 100 bytes per call. A zero-byte read means the gzip stream
						// is exhausted and ends the loop.
						numRead = gz.Read(retVal,retLen,100);
						retLen += numRead;
					} while (numRead > 0) ;
					gz.Close();
					ms.Close();
					// Trim to the bytes actually decompressed, because the work buffer is almost
					// always larger.
					byte[] tmpRetVal = new byte[retLen];
					for (int retCnt=0;retCnt < retLen;retCnt++)
					{
						tmpRetVal[retCnt] = retVal[retCnt];
					}
					retVal = tmpRetVal;
				} // fi there is something to unpack
			} // end try
			catch (Exception e)
			{
				LogException(e);
			} // end catch
			return(retVal);
		} // end GetUnGZipped


		protected byte[] GetGZipped(byte[] original)
		{
			byte[] retVal = null;
			try
			{
				if (original != null)
				{
					System.IO.MemoryStream ms = new MemoryStream();
					System.IO.Compression.GZipStream gz = 
						new GZipStream(ms,System.IO.Compression.CompressionMode.Compress,true);
					gz.Write(original,0,original.Length);
					gz.Close();
					// Rewind after compression, because the write left the position at the end of
					// the stream.
					ms.Position = 0;
					retVal = new byte[ms.Length];
					ms.Read(retVal,0,(int)ms.Length);
					ms.Close();
				} // fi there is something to pack
			} // end try
			catch (Exception e)
			{
				LogException(e);
			} // end catch
			return(retVal);
		} // end GetGZipped

		protected bool SetStructureFromChime(byte[] theContents)
		{
			bool retVal = false;
			try
			{
				if ( (theContents != null) && (theContents.Length != 0) )
				{
					// convert the byte array into a string
					char[] charArray = new char[theContents.Length];
					// Each byte maps to the char with the same code (a Latin-1 style widening).
					// This is not UTF-8 decoding, so multi-byte sequences come out as separate
					// chars.
					for (int charCnt=0; charCnt < theContents.Length; charCnt++)
					{
						charArray[charCnt] = (char)theContents[charCnt];
					}
					string mb = new string(charArray);
					CALSARIX.Draw.Chemistry.Molecule m = 
						(CALSARIX.Draw.Chemistry.Molecule)this.m_MoleculeIO.ReadMoleculeFromChimeString(mb);
					// finish setup of internal mol by creating bonds between atoms
					Fragment.PerceiveFragments(m);
					m_Molecule = m;
					retVal = (m_Molecule != null);
				} // fi theContents length is valid
			} // end try 
			catch (Exception e)
			{
				LogException(e);
			} // end catch
			return(retVal);
		} // end SetStructureFromChime
		
		protected bool SetStructureFromSmiles(byte[] theContents)
		{
			bool retVal = false;
			try
			{
				if ( (theContents != null) && (theContents.Length != 0) )
				{
					// convert the byte array into a string
					char[] charArray = new char[theContents.Length];
					for (int charCnt=0; charCnt < theContents.Length; charCnt++)
					{
						charArray[charCnt] = (char)theContents[charCnt];
					}
					string smilesString = new string(charArray);
					CALSARIX.Draw.Chemistry.Molecule m = CALSARIX.Draw.Chemistry.IO.CaldaDexAPIIO.SMILESToMolecule(smilesString);
					// finish setup of internal mol by creating bonds between atoms
					Fragment.PerceiveFragments(m);
					m_Molecule = m;
					retVal = (m_Molecule != null);
				} // fi theContents length is valid
			} // end try 
			catch (Exception e)
			{
				LogException(e);
			} // end catch
			return(retVal);
		} // end SetStructureFromSmiles

		protected bool SetStructureFromCompressedXML(byte[] theContents)
		{
			bool retVal = false;
			try
			{
				if ( (theContents != null) && (theContents.Length != 0) )
				{
					// convert the byte array into a string
					char[] charArray = new char[theContents.Length];
					for (int charCnt=0; charCnt < theContents.Length; charCnt++)
					{
						charArray[charCnt] = (char)theContents[charCnt];
					}
					string xmlString = new string(charArray);
					string molString = StructureConverter.ChimeStringToMolfileString(xmlString);
					CALSARIX.Draw.Chemistry.Molecule m = MoleculeIO.ReadXML(molString);
					// finish setup of internal mol by creating bonds between atoms
					Fragment.PerceiveFragments(m);
					m_Molecule = m;
					retVal = (m_Molecule != null);
				} // fi theContents length is valid
			} // end try 
			catch (Exception e)
			{
				LogException(e);
			} // end catch
			return(retVal);
		} // end SetStructureFromCompressedXML


		protected byte[] GetContentsAsSketch()
		{
			byte[] retVal = null;
			try
			{
				// make sure there's an actual molecule to ship-off 
				// if there's no molecule here, the app hosting the renderer
				// might have to pass a structure down first via SetStructureContents
				if (m_Molecule != null)
				{
					MemoryStream ms = SkcWriter.GenerateSkcStream(m_Molecule,Preferences.molPrefs);
					if (ms != null)
					{
						retVal = (byte[])ms.ToArray().Clone();
					} // fi there is a valid memory stream
				} // fi there is a valid molecule
			} // end try
			catch (Exception e)
			{
				LogException(e);
			} // end catch
			return(retVal);
		} // end GetContentsAsSketch

		protected byte[] GetContentsAsReactionOrMolecule()
		{
			return(GetContentsAsReactionOrMolecule(false));
		} // end GetContentsAsReactionOrMolecule

		protected byte[] GetContentsAsReactionOrMolecule(bool fullCTab)
		{
			byte[] retVal = null;
			try
			{
				// make sure there's an actual molecule to ship-off 
				// if there's no molecule here, the app hosting the renderer
				// might have to pass a structure down first via SetStructureContents
				if (m_Molecule != null)
				{
					string molFileString = MoleculeIO.GenerateMolfileString(m_Molecule,Preferences.molPrefs,fullCTab);
					if (molFileString != string.Empty)
					{
						char[] charArray = molFileString.ToCharArray();
						if (charArray != null)
						{
							retVal = new byte[charArray.Length];
							// Each char is truncated to its low byte, so characters above 255 lose
							// their high bits. This is the inverse of the byte-to-char widening
							// used when reading.
							for (int cnt=0;cnt<charArray.Length;cnt++)
							{
								retVal[cnt] = (byte)charArray[cnt];
							}
						} // fi charArray is not null
					} // fi  molFileString is not empty
				} // fi there is a valid molecule
			} // end try
			catch (Exception e)
			{
				LogException(e);
			} // end catch
			return(retVal);
		} // end GetContentsAsReactionOrMolecule

		protected byte[] GetContentsAsChime()
		{
			byte[] retVal = null;
			try
			{
				// make sure there's an actual molecule to ship-off 
				// if there's no molecule here, the app hosting the renderer
				// might have to pass a structure down first via SetStructureContents
				if (m_Molecule != null)
				{
					string chimeString = MoleculeIO.GenerateChimeString(m_Molecule,Preferences.molPrefs);
					if (chimeString != string.Empty)
					{
						char[] charArray = chimeString.ToCharArray();
						if (charArray != null)
						{
							retVal = new byte[charArray.Length];
							for (int cnt=0;cnt<charArray.Length;cnt++)
							{
								retVal[cnt] = (byte)charArray[cnt];
							}
						} // fi charArray is not null
					} // fi  chimeString is not empty
				} // fi there is a valid molecule
			} // end try
			catch (Exception e)
			{
				LogException(e);
			} // end catch
			return(retVal);
		} // end GetContentsAsChime
		
		protected byte[] GetContentsAsSmiles()
		{
			byte[] retVal = null;
			try
			{
				// make sure there's an actual molecule to ship-off 
				// if there's no molecule here, the app hosting the renderer
				// might have to pass a structure down first via SetStructureContents
				if (m_Molecule != null)
				{
					string smilesString = CALSARIX.Draw.Chemistry.IO.CaldaDexAPIIO.MoleculeToSMILES(m_Molecule);
					if (smilesString != string.Empty)
					{
						char[] charArray = smilesString.ToCharArray();
						if (charArray != null)
						{
							retVal = new byte[charArray.Length];
							for (int cnt=0;cnt<charArray.Length;cnt++)
							{
								retVal[cnt] = (byte)charArray[cnt];
							}
						} // fi charArray is not null
					} // fi  smilesString is not empty
				} // fi there is a valid molecule
			} // end try
			catch (Exception e)
			{
				LogException(e);
			} // end catch
			return(retVal);
		} // end GetContentsAsSmiles

		protected byte[] GetContentsAsCompressedXML()
		{
			byte[] retVal = null;
			try
			{
				// make sure there's an actual molecule to ship-off 
				// if there's no molecule here, the app hosting the renderer
				// might have to pass a structure down first via SetStructureContents
				if (m_Molecule != null)
				{
					string xmlString = MoleculeIO.generateCompressedXML(m_Molecule);
					if (xmlString != string.Empty)
					{
						char[] charArray = xmlString.ToCharArray();
						if (charArray != null)
						{
							retVal = new byte[charArray.Length];
							for (int cnt=0;cnt<charArray.Length;cnt++)
							{
								retVal[cnt] = (byte)charArray[cnt];
							}
						} // fi charArray is not null
					} // fi  xmlString is not empty
				} // fi there is a valid molecule
			} // end try
			catch (Exception e)
			{
				LogException(e);
			} // end catch
			return(retVal);
		} // end GetContentsAsCompressedXML

		protected byte[] GetContentsAsImage(ImageFormat format)
		{
			byte[] retVal = null;
			try
			{
				// use local rendering to get image since we want supersampling
				// and other high quality rendering
				// so that this renderer looks the same as the application looked
				Bitmap bmp = new Bitmap(m_Width,m_Height);
				// The renderer, its parent control and the bitmap must all share the current width
				// and height, or the image is cropped or scaled.
				if ( (m_MoleculeRenderer.width != m_Width) ||
					 (m_MoleculeRenderer.height != m_Height) )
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
					Control parent = m_MoleculeRenderer.ParentComponent;
					parent.Height = m_Height;
                    parent.Width = m_Width;
				}
				Preferences.CopyTo(m_MoleculeRenderer.Preferences);
				// Render a copy with all hydrogens displayed and stereo rebuilt, so the stored
				// molecule is not modified by rendering.
				CALSARIX.Draw.Chemistry.Molecule toRender = CopyMolecule(m_Molecule);
				// recalculate stereo information just to make sure that
				// wedges, hashes and just plain rendering is correct
				toRender.RebuildAndUpdateStereo(true);
				// and give it to the renderer
				m_MoleculeRenderer.Molecule = toRender;
				m_MoleculeRenderer.PaintToImage(bmp,System.Drawing.Text.TextRenderingHint.SystemDefault);
				MemoryStream ms = new MemoryStream();
				bmp.Save(ms,format);
				retVal = (byte[])ms.ToArray().Clone();
			} // end try
			catch (Exception e)
			{
				LogException(e);
			} // end catch
			return(retVal);
		} // end GetContentsAsImage

		protected CALSARIX.Draw.Chemistry.Molecule CopyMolecule(CALSARIX.Draw.Chemistry.Molecule start)
		{
			CALSARIX.Draw.Chemistry.Molecule retVal = null;
			try
			{
				if (start != null)
				{
					retVal = start.Copy;
					ArrayList children = retVal.GetChildrenOfType(Atom.OTYPE);
					if (children != null)
					{
						foreach (Atom atom in children)
						{
							// make sure H's are displayed everywhere
							atom.DisplayHydrogens = Atom.HDisplayEnum.ALL;
						} // end foreach
					} // fi there are in fact children (atoms)
				} // fi the molecule was valid
			} // end try
			catch (Exception e)
			{
				LogException(e);
			} // end catch
			return(retVal);
		} // end CopyMolecule

		public byte[] GetStructureContents(string format)
		{
			byte[] retVal = null;
			try
			{
                // Nothing is produced for a missing or empty molecule, or a missing format. The
                // result is then null.
                if ((m_Molecule != null) && (!m_Molecule.IsEmpty()) && 
                    (format != null) && (format.Length > 0))
				{
					string fmt = format.ToLower();
					if ((fmt.Equals("mol")) ||
						(fmt.Equals("gzipmol")))
					{
						// A reaction asked for as "mol" (or a molecule asked for as "rxn") yields
						// null rather than the other file kind.
						if (!m_Molecule.IsReaction())
						{
							retVal = GetContentsAsReactionOrMolecule();
							if ((retVal != null) &&
								(retVal.Length != 0) &&
								(fmt.Equals("gzipmol")))
							{
								retVal = GetGZipped(retVal);
							} // fi GZip
						} // fi it's  a mol
					}
					else
					if ((fmt.Equals("rxn")) ||
						(fmt.Equals("gzipreaction")))
					{
						if (m_Molecule.IsReaction())
						{
							retVal = GetContentsAsReactionOrMolecule();
							if ((retVal != null) &&
								(retVal.Length != 0) &&
								(fmt.Equals("gzipreaction")))
							{
								retVal = GetGZipped(retVal);
							} // fi GZip
						} // fi it's a rexn
					} // fi format is reaction or not
					else if (fmt.Equals("molfullctab"))
					{
						retVal = GetContentsAsReactionOrMolecule(true);
					} // fi format is molfullctab or not
					else
					if (fmt.Equals("skc"))
					{
						retVal = GetContentsAsSketch();
					}
					else
						if ((fmt.Equals("smiles"))	|| (fmt.Equals("smi")))
					{
						retVal = GetContentsAsSmiles();
					} // fi format is smiles or not
					else
						if ((fmt.Equals("chime")))
					{
						retVal = GetContentsAsChime();
					} // fi format is chime or not
					else
						if ((fmt.Equals("compressedxml")))
					{
						retVal = GetContentsAsCompressedXML();
					} // fi format is compressed xml or not
					else // try to serve up an image
					{
						// Any name not in the list below is treated as "not an image", and the
						// result is null.
						ImageFormat imgFormat = ImageFormat.MemoryBmp;
						if (fmt.Equals("gif"))
						{
							imgFormat = ImageFormat.Gif;
						}
						else if ((fmt.Equals("jpg")) || (fmt.Equals("jpeg")))
						{
							imgFormat = ImageFormat.Jpeg;
						}
						else if (fmt.Equals("png"))
						{
							imgFormat = ImageFormat.Png;
						}
						else if (fmt.Equals("bmp"))
						{
							imgFormat = ImageFormat.Bmp;
						}
						else if (fmt.Equals("emf"))
						{
							imgFormat = ImageFormat.Emf;
						}
						else if (fmt.Equals("exif"))
						{
							imgFormat = ImageFormat.Exif;
						}
						else if (fmt.Equals("icon"))
						{
							imgFormat = ImageFormat.Icon;
						}
						else if (fmt.Equals("tiff"))
						{
							imgFormat = ImageFormat.Tiff;
						}
						else if (fmt.Equals("wmf"))
						{
							imgFormat = ImageFormat.Wmf;
						}
						else if (fmt.Equals("mbmp")) // in memory bitmap
						{
							imgFormat = ImageFormat.MemoryBmp;
						}
						else // not an image
						{
							fmt = string.Empty;
						} // fi format is gif or not
						if (fmt != string.Empty)
						{
							retVal = GetContentsAsImage(imgFormat);
						} // fi we got a valid format

					} // fi format is sketch inner format or not
				} // fi the molucule was not null and state is valid
			} // end try
			catch (Exception e)
			{
				LogException(e);
			} // end catch
			return(retVal);
		} // end GetStructureContents

		public int Height
		{
			get
			{
				return(m_Height);
			} // end get
			set
			{
				m_Height = value;
			} // end set
		} // end Height

		public int Width
		{
			get
			{
				return(m_Width);
			} // end get
			set
			{
				m_Width = value;
			} // end set
		} // end Width

		public void RestorePreferences()
		{
			// This throws if the editor has never been created, because m_DrawApp is only set by
			// InitializeDrawApp.
			m_DrawApp.Preferences.CopyTo(m_Preferences);
		}

		private delegate bool SetStructureContentsCallback(byte[] theContents, string format);

        public void FireEditor()
		{
            // The retry counter is reset to 0 only once an editor instance is reached. An
            // exception with the counter above 1 is rethrown, so a failing editor is retried only
            // once.
            m_fireEditorTry++;
			m_DidStructureChange = false;
			if (m_EditingEnabled)
			{
                try
			    {
                    Molecule toRender = (m_Molecule != null ? m_Molecule.Copy : null);
                    m_dummyForm = null;
                    // dispose the old Draw instance first if the configuration has changed
                    if ((m_DrawApp != null) && m_DrawAppNeedsNewConfig)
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
                        if (this.m_DrawApp.Visible)
                        {
                            // The editor is already showing for another renditor. Hand its current
                            // data back to that owner and copy its preferences to it before taking
                            // the editor over.
                            if ((m_DrawApp.Renditor != (IRenditor) this))
                            {
                                // don't save data twice.
                                m_DrawApp.Renditor.RenditorMolecule = m_DrawApp.Data as Molecule;

                                m_DrawApp.Hide();
                                m_DrawApp.Preferences.CopyTo(m_DrawApp.Renditor.Preferences);
                                m_DrawApp.VisibleChanged += m_eventHandler;
                                m_DrawApp.Renditor = (IRenditor)this;
                                m_Preferences.CopyTo(m_DrawApp.Preferences);
                                SetData(toRender);
                                ShowDraw();
                                // A minimized shared editor is restored, so the newly loaded
                                // structure is actually visible.
                                if (m_DrawApp.WindowState == FormWindowState.Minimized)
                                {
                                    m_DrawApp.WindowState = FormWindowState.Normal;
                                }
                            }
                        }
                        else
                        {
                            m_DrawApp.Renditor = (IRenditor)this;
                            Init_draw_BeforeShowing(toRender);
                            ShowDraw();
                        }
                        // in any case the editor did not fail to be fired
                        this.m_fireEditorTry = 0;
                    } // fi draw instance available
                } // end try
				catch (Exception e)
				{
                    //dispose the failed drawApp and retry Firing it once
                    m_DrawApp = null;
                    m_dummyForm = null;

                    if (m_fireEditorTry > 1)
                    {
                        throw(e);
                    }
                    else
                    {
                        // Recursive retry. m_fireEditorTry, incremented on entry, stops the
                        // recursion after a second failure.
                        FireEditor();
                    }
				}
			} // fi editing functionality was activated
		} // end FireEditor

		#region ConfigXML

		private bool _useLocalXMLConfig = false;

		public bool UseLocalXMLConfig { get { return _useLocalXMLConfig; } set { _useLocalXMLConfig = value; } }

		#endregion

		#region Private methods *******************************************
		private const string EXCEPTION_FILE_NAME = "JMolRendererCom_exception.log";
		protected FileInfo m_exceptionFile;

		protected void InitializeDrawApp()
		{	
			// load configuration data if any data is coming in AT ALL
			try
			{
                //stream that will contain the XML configuration data
				Stream cfgFileStream = null; 
                if (m_ConfigXML != null)
                {
                    // The configuration bytes are wrapped read-only. The stream is closed once the
                    // editor has consumed it in its constructor.
                    cfgFileStream = new MemoryStream(m_ConfigXML,false);
                }
                try
				{
					// The owner form is created before the editor, and ShowDraw uses it as the
					// dialog owner.
					m_dummyForm = new Form();
                    DrawApp instance = new DrawApp(this, cfgFileStream);
					m_DrawApp = instance;
				}
				catch (Exception e)
				{
					LogException(e);
				}
                if (cfgFileStream != null)
                {
                    cfgFileStream.Close();
                }
			}
			catch (Exception e)
			{
				LogException(e);
			}
		}
		
		public void DrawDone()
		{
		} // end DrawDone

		public void CancelEditor()
		{
			if (m_DrawApp != null)
			{
				m_DrawApp.CancelEditing(null, false);
			} // fi we have an active draw instance 
		} // end CancelEditor

		public string RenditorName
		{
			get
			{
				return(m_Name);
			}
			set
			{
				m_Name = value;
			}
		} // end RenditorName

		/// <summary>
		/// This property is used to set/get the molecule set for rendering.
		/// </summary>
		public Molecule RenditorMolecule
		{
			set
			{
				if (value != null)
				{
					// if there is a structure translation in place, then we
					// need to translate back to the (0,0)-origin
					if (m_DrawApp != null)
					{
						Molecule mol = value;
						Point3d translate = m_DrawApp.RenditorTranslation;
						if (translate != null)
						{
							mol.Translate(-translate.x,-translate.y);
						} // fi there was a translation
						this.m_Molecule = mol;
					}
					else
					{
						m_Molecule = value;
					}
				}
				else
				{
					this.m_Molecule = null;
				}
				// Every assignment counts as a change, including null and identical molecules.
				InvokeStructureChanged();
			}
			get
			{
				return(m_Molecule);
			} // end get
		} // end RenditorMolecule

		private void InvokeStructureChanged()
		{
			m_DidStructureChange = true;
			if (m_StructureChanged != null)
			{
				m_StructureChanged(this, new EventArgs());
			}
		} // end InvokeStructureChanged

		/// <summary>
		/// This property is used to set/get the DisplayPreferences for rendering.
		/// </summary>
		public DisplayPreferences Preferences
		{
			set
			{
				m_Preferences = value;
			}
			get
			{
				return(m_Preferences);
			} // end get
		} // end Preferences

		protected virtual void ShowDraw()
		{
			if (m_DrawApp != null)
			{
				m_DrawApp.ShowDialog(m_dummyForm);
			}
		} // end ShowDraw

		private void SetData(Molecule m)
		{
			try
			{
				EditorModule module = m_DrawApp.GetModule(typeof(EditorModule)) as EditorModule;
				Canvas drawCanvas = module.Renderer;
				drawCanvas.OverallScale = drawCanvas.ActualSizeScale;
				m_DrawApp.Data = m;
				BoundingBox bounds = null;
				if (m != null)
				{
					bounds = drawCanvas.GetStructureBoundingBox();
				}
				else
				{
					bounds = null;
				}
				if (bounds != null)
				{
					// A type that has no public "Clone" method is treated as a reaction. Reactions
					// anchor on the larger of top and bottom, and are shifted by a negative
					// document height.
					bool isReaction = (m.GetType().GetMethod("Clone") == null) ? true : false;
					Point3d ulc = 
						new Point3d(bounds.Left,
						(isReaction ? 
							Math.Max(bounds.Top,bounds.Bottom) : Math.Min(bounds.Top,bounds.Bottom)));
					// Move the upper-left corner of the structure to one twentieth of the document
					// size, measured in object units, from the origin. For example, a document 10
					// inches wide gives 10*OBJECTUNITSPERINCH/20, which is half an inch in object
					// units.
					double translateX = 
						(drawCanvas.DocumentWidth
						*Canvas.OBJECTUNITSPERINCH/20) - ulc.x;
					double translateY = 
						((!isReaction) ? 
						((drawCanvas.DocumentHeight*Canvas.OBJECTUNITSPERINCH/20) - ulc.y)
						: -(drawCanvas.DocumentHeight*Canvas.OBJECTUNITSPERINCH/20) - ulc.y);
					Point3d translate = new Point3d(translateX,translateY);
					// The translation is stored so that RenditorMolecule can subtract it when the
					// edited structure comes back.
					m_DrawApp.RenditorTranslation = translate;
					m.Translate(translate.x,translate.y);
					m_DrawApp.Data = m;
				} // fi bounds are valid
				else
				{
					m_DrawApp.RenditorTranslation = null;
				} // fi valid bounds or not

				// clean the undo manager
				try
				{
					// Clearing the undo history keeps the user from undoing back past the loaded
					// structure. A failure here is ignored, so the canvas update still runs.
					module.UndoManager.DiscardAllEdits();
				}
				catch (Exception)
				{
				}

				drawCanvas.UpdateContents();
			}
			catch (Exception e)
			{
				LogException(e);
			}
		} // end SetData

		private void Init_draw_BeforeShowing(Molecule m)
		{
            try
            {
                m_DrawApp.VisibleChanged += m_eventHandler;
                if (this.Preferences != null)
                {
                    this.Preferences.CopyTo(m_DrawApp.Preferences);
                }

                // An editor opened with no structure gets an empty molecule, which clears the canvas.
                Molecule molCopy = (m != null ? m.Copy : new Molecule());
                ArrayList children = (molCopy != null ? molCopy.GetChildrenOfType(Atom.OTYPE) : null);
                if (children != null)
                {
                    foreach (Atom atom in children)
                    {
                        // make sure H's are displayed everywhere
                        atom.DisplayHydrogens = Atom.HDisplayEnum.ALL;
                    } // end foreach
                } // fi there are in fact children (atoms)
                SetData(molCopy);
                m_DrawApp.Renditor = (IRenditor)this;
            }
            catch (Exception e)
            {
                LogException(e);
            }
		} // end Init_draw_BeforeShowing

        private void Draw_VisibleChanged(object sender, EventArgs e)
        {
            if (!((Control)sender).Visible)
            {
                // remove previous event handler
                m_DrawApp.VisibleChanged -= m_eventHandler;
            }
        }

		public bool SetPreferences(byte[] value)
		{
			bool retVal = false;
			try
			{
				if ((value != null) && (value.Length != 0))
				{
					XmlSerializer prefxml = PreferenceConverter.GetXmlSerializer();
					DisplayPreferences prefs = null;
					using (MemoryStream stream = 
							   new MemoryStream(value,false))
					{
						try 
						{
							// The serializer may be shared, so deserialization is serialized
							// through a lock on it.
							lock (prefxml)
							{
								prefs = 
									(DisplayPreferences) 
									prefxml.Deserialize(stream);
							}
						}
						catch (Exception e)
						{
							Log.Error(e,"Error loading preferences");
							prefs = null;
						}
						// Unreadable XML leaves the existing preferences unchanged and returns
						// false.
						if (prefs != null)
						{
							m_Preferences = prefs;
							retVal = true;
						} // if the stream has data
					} // use

				}
			} // end try
			catch (Exception e)
			{
				LogException(e);
			} // end catch
			return(retVal);
		} // end SetPreferences

		public string[] GetPreferences()
		{
			try
			{
				PropertyInfo[] prefProps = typeof(DisplayPreferences).GetProperties();
				ArrayList resultList = new ArrayList();
				foreach (PropertyInfo propInfo in prefProps)
				{
					if (propInfo.CanWrite && propInfo.CanRead)
					{
						resultList.Add(propInfo.Name + " : " + propInfo.PropertyType.Name);
					}
				} // freach one of hte Preferences
				// Only properties that can be both read and written are listed, each as "Name :
				// TypeName". An empty list returns null rather than an empty array.
				return( resultList.Count > 0 ?	(string[])resultList.ToArray(typeof(string)) : null);
			} // end try
			catch (Exception e)
			{
				LogException(e);
			} // end catch
			return(null);
		} // end GetPreferences

		public string GetPreference(string which)
		{
			string retVal = null;
			try
			{
				if (!string.IsNullOrEmpty(which))
				{
					if ((this.m_Preferences != null))
					{
						PropertyInfo propInfo = typeof(DisplayPreferences).GetProperty(which);
						if (propInfo != null)
						{
							if (propInfo.CanRead)
							{
								// A property whose value is null throws here, and the exception is
								// logged, so the result is null.
								retVal = propInfo.GetValue(this.Preferences,null).ToString();
							} // fi it can be read
						} // non-null property single property
					} // fi there are preferences
				} // fi argument isnt empty
			} // end try
			catch (Exception e)
			{
				LogException(e);
			} // end catch
			return(retVal);
		} // end GetPreference

		public bool SetPreference(string name,string value)
		{
			bool retVal = false;
			try
			{
				if ((!string.IsNullOrEmpty(name))&&
					(!string.IsNullOrEmpty(value)))
				{
					if ((this.m_Preferences != null))
					{
						PropertyInfo propInfo = typeof(DisplayPreferences).GetProperty(name);
						if (propInfo != null)
						{
							if ((propInfo.CanRead)&&
								(propInfo.CanWrite))
							{
								Type propType = propInfo.PropertyType;
								// Types are matched by short name, so the target type decides how
								// the string is parsed. Unsupported types and parse failures
								// return false.
								if (propType.Name.Equals("String"))
								{
									propInfo.SetValue(m_Preferences,value,null);
									retVal = true;
								}
								else if (propType.Name.Equals("Double"))
								{
									try
									{
										propInfo.SetValue(m_Preferences,
											Double.Parse(value),null);
										retVal = true;
									}
									catch 
									{
									}
								}
								else if (propType.Name.Equals("Boolean"))
								{
									value = value.ToLower();
									// Only "t", "true" and "y" (in any case) mean true. Any other
									// text sets false and still reports success.
									bool bVal = value.Equals("t") || value.Equals("true") || value.Equals("y");
									propInfo.SetValue(m_Preferences,bVal,null);
									retVal = true;
								}
								else if (propType.Name.Equals("Int32"))
								{
									try
									{
										propInfo.SetValue(m_Preferences,
											Int32.Parse(value),null);
										retVal = true;
									}
									catch 
									{
									}
								}
								else if (propType.Name.Equals("NumberUnit"))
								{
									try
									{
										propInfo.SetValue(m_Preferences,NumberUnit.FromString(value),null);
										retVal = true;
									}
									catch 
									{
									}
								}
								else if (propType.Name.Equals("Color"))
								{
									// convert Java and old Chime Canvas Colors to .NET Color
									// so that drawing actually works
									try
									{
										Color c = Color.Empty;
										if (value.IndexOf("java.awt.Color[") >= 0)
										{
											// The Java form "java.awt.Color[r=..,g=..,b=..]"
											// splits into "java.awt.Color" plus the three numbers,
											// which is why indexes 1 to 3 are used.
											string[] splitterBoo = 
												{"[","r=","g=","b=",",","]"};
											string[] valueArr = 
												value.Split(splitterBoo,
												System.StringSplitOptions.RemoveEmptyEntries);
											if (valueArr.Length >= 4)
											{
                                                int r = int.Parse(valueArr[1]);
                                                int g = int.Parse(valueArr[2]);
                                                int b = int.Parse(valueArr[3]);
												c = 
													Color.FromArgb(r,g,b);
											} // fi there are all values there that we need
										}
										else if (value.IndexOf("[") >= 0)
										{
											// The .NET Color.ToString form "Color [A=.., R=..,
											// G=.., B=..]" splits into a name plus four numbers,
											// at indexes 1 to 4.
											string[] splitterBoo = 
											{"[","A=",", R=",", G=", ", B=","]"};
											string[] valueArr = 
												value.Split(splitterBoo,
												System.StringSplitOptions.RemoveEmptyEntries);
											if (valueArr.Length >= 5)
											{
                                                int a = int.Parse(valueArr[1]);
                                                int r = int.Parse(valueArr[2]);
                                                int g = int.Parse(valueArr[3]);
                                                int b = int.Parse(valueArr[4]);
												c = 
													Color.FromArgb(a,r,g,b);
											} // fi there are all values there that we need
											else
											{
												c = Color.Empty;
											}
										}
										else
										{
											c = Color.FromName(value);
											// Unknown names give Color.Empty, and Color.Empty is
											// never stored, so it cannot be set through this
											// method.
											if (!c.IsKnownColor)
											{
												c = Color.Empty;
											}
										} // fi Java Color or not
										if (c != Color.Empty)
										{
											propInfo.SetValue(m_Preferences,c,null);
											retVal = true;
										}
									}
									catch 
									{
									}
								}
								else if (propType.IsEnum)
								{
									try
									{
										// Enum names are parsed case-insensitively. Numeric
										// strings are accepted too, by Enum.Parse.
										object enumVAl = 
											Enum.Parse(propType,value,true);
										if (enumVAl != null)
										{
											propInfo.SetValue(m_Preferences,enumVAl,null);
											retVal = true;
										}
									}
									catch (Exception)
									{
									}
								}

							} // fi it can be read
						} // non-null property single property
					} // fi there are preferences
				} // fi argument isnt empty
			} // end try
			catch (Exception e)
			{
				LogException(e);
			} // end catch
			return(retVal);
		} // end SetPreference

		public byte[] ConfigurationXML
		{
			// one has to destroy the window and create a new instance of the whole DrawApp
			set 
			{ 
				m_ConfigXML = value; 
				// While the editor is hidden it is destroyed at once, and the next FireEditor
				// builds it with the new configuration. While it is visible, the rebuild is
				// deferred through m_DrawAppNeedsNewConfig.
				if ((this.m_DrawApp != null) && (!this.m_DrawApp.Visible))
				{
					m_DrawApp.Close();
					m_DrawApp.Dispose();
					m_DrawApp = null;
					return;
				}
				m_DrawAppNeedsNewConfig = true;
			} // end set
		} // end ConfigurationXML

		
		public bool CopyToClipboard()
		{
			bool retVal = false;
			try
			{
				// This throws if no structure is set, and the exception is logged and false
				// returned.
				Molecule mol = m_Molecule.Copy;
				if (m_HeadlessRenderer == null)
				{
					m_HeadlessRenderer = new HeadlessRenderer();
					m_HeadlessRenderer.ParentComponent = m_MoleculeRenderer.ParentComponent;
				}
				m_MoleculeRenderer.Molecule = CopyMolecule(m_Molecule);
				BoundingBox strucBounds = m_MoleculeRenderer.GetStructureBoundingBox();
				int w = (int)m_MoleculeRenderer.screendistance(strucBounds.Width);
				int h = (int)m_MoleculeRenderer.screendistance(strucBounds.Height);
                if (m_dummyForm == null)
                {
                    m_dummyForm = new Form();
                }
				Graphics g;
                try
                {
                    // If getting a device context throws out of memory, the form and headless
                    // renderer are rebuilt and the call is tried once more.
                    g = m_dummyForm.CreateGraphics();
                }
                catch (OutOfMemoryException ex)
                {
                    LogException(ex);
                    // just try it once more
                    m_HeadlessRenderer = null;
                    m_dummyForm = null;
                    m_HeadlessRenderer = new HeadlessRenderer();
                    m_HeadlessRenderer.ParentComponent = m_MoleculeRenderer.ParentComponent;
                    m_dummyForm = new Form();
                    try
                    {
                        g = m_dummyForm.CreateGraphics();
                    }
                    catch (OutOfMemoryException e2)
                    {
                        LogException(e2);
                        return (false);
                    }
                }
                IntPtr hdc = g.GetHdc();
				m_MoleculeRenderer.Preferences.CopyTo(m_HeadlessRenderer.Preferences);
				m_HeadlessRenderer.Preferences.ForeColor = Color.Black;
				m_HeadlessRenderer.Preferences.BackColor = Color.Empty;
				string molfileString = MoleculeIO.GenerateMolfileString(mol,Preferences.molPrefs);
				Metafile mf_Structure =
					m_HeadlessRenderer.PaintMolecule(mol,StructureType.MEDIUM, hdc, w, h);
				// Separate metafile objects are used for the enhanced and the Windows metafile
				// conversions.
				Metafile mf_Structure2 = (Metafile)mf_Structure.Clone();
				ASCIIEncoding enc = new ASCIIEncoding();
				byte[] skeetchStyle = null;
				byte[] bufferedMolfile = null;
				// The buffered molfile is skipped for structures with several reaction arrows, and
				// the sketch format is added only when sketch support is on.
				if (!mol.ContainsMultipleReactionArrows)
				{
					bufferedMolfile = JNIClipboard.FileToBufferedFile(molfileString).ToArray();
				}
				if (DrawUtil.SketchEnabled)
				{
					skeetchStyle = SkcWriter.GenerateSkcStream(mol,Preferences.molPrefs).ToArray();
				}
				byte[] enhancedMf = JNIClipboard.GetEnhancedMetafileBytes(mf_Structure);
				byte[] windowsMf = JNIClipboard.GetWindowsMetafileBytes(mf_Structure2);
				byte[] molfile = enc.GetBytes(molfileString);
				if (m_jniclip == null)
				{
					m_jniclip = new JNIClipboard();
				}
				retVal = m_jniclip.WriteToClipboard(skeetchStyle,bufferedMolfile,enhancedMf,windowsMf,molfile);

                if (!retVal)
                {
                    // retry once, reading the clipboard before and after writing
                    Molecule keptMolecule = m_Molecule;
                    PasteFromClipboard();
                    retVal = m_jniclip.WriteToClipboard(skeetchStyle, bufferedMolfile, enhancedMf, windowsMf, molfile);
                    PasteFromClipboard();
                    m_Molecule = keptMolecule;
                }
				// The device context is released only on the normal path. An exception earlier in
				// the method leaves it unreleased.
				g.ReleaseHdc(hdc);
				g.Dispose();
				mf_Structure2.Dispose();
				mf_Structure.Dispose();
			}
			catch (Exception e)
			{
				LogException(e);
			}
			return(retVal);
		} // end CopyToClipboard

		public bool PasteFromClipboard()
		{
			bool retVal = false;
			try
			{
				// for right now just try to get the native CALSARIX psuedo Skc format
                string[] formats = Clipboard.GetDataObject().GetFormats();
                // With format 0, the read is made with no specific clipboard format requested.
                uint useFormat = 0u;
                for (int i = 0; i < formats.Length; i++)
                {
                    if ((formats[i].CompareTo("MDLSK") == 0) ||
                        (formats[i].CompareTo("MDLCT") == 0))
                    {
                        useFormat = JNIClipboard.MDLSK;
                        break;
                    }
                }
                Molecule aMolecule = null;
				byte[] clipboardData;
				if (m_jniclip == null)
				{
					m_jniclip = new JNIClipboard();
				}
				clipboardData = m_jniclip.ReadFromClipboard(useFormat);
				if (clipboardData != null)
				{
					aMolecule = MoleculeIO.ReadSkc(clipboardData);
				}
				// Fallback order: sketch data first, then MDLCT as a buffered molfile, then
				// private data embedded in a metafile.
				if (aMolecule == null)
				{
					clipboardData = m_jniclip.ReadFromClipboard(JNIClipboard.MDLCT);
					if (clipboardData == null)
					{
						// could also be an enhanced metafile
						if (m_jniclip == null)
						{
							m_jniclip = new JNIClipboard();
						}
						clipboardData = m_jniclip.GetMetafilePrivateData();
						if (clipboardData != null)
						{
							aMolecule = MoleculeIO.ReadSkc(clipboardData);
						}
					}
					else // it could be a buffered Molfile I think
					{
						MemoryStream ms = new MemoryStream(clipboardData);
						string molFileString = m_jniclip.BufferedMolfileToMolfile(ms,
							DrawUtil.Encoding);
						aMolecule = this.m_MoleculeIO.ReadMoleculeFromString(molFileString);
					}
				}
				// A failed paste keeps the current molecule. A successful paste does not raise the
				// structure-changed event.
				if (aMolecule != null)
				{
					m_Molecule = aMolecule;
					retVal = true;
				}
			}
			catch (Exception e)
			{
				LogException(e);
			}
			return(retVal);
		} // end PasteFromClipboard

		public bool CanPasteFromClipboard()
		{
			bool retVal = false;
			try
			{
				if (m_jniclip == null)
				{
					m_jniclip = new JNIClipboard(); 
				}
				retVal = 
					m_jniclip.CanPasteFrom();
			}
			catch (Exception e)
			{
				LogException(e);
			}
			return(retVal);
		} // end CanPasteFromClipboard
		
		protected virtual void OnStructureChanged()
		{
			if (StructureChanged != null)
			{
				StructureChanged();
			}
		} // end OnStructureChanged
		
		#endregion

		#region Public generic services available to VNCs *********************

		public bool IsReaction()
		{
			bool retVal = false;
			if (m_Molecule != null)
			{
				retVal = m_Molecule.IsReaction();
			}
			return retVal;
		} // end IsReaction

		public void SetHeight(int height)
		{
			// Negative sizes are made positive, with a minimum of 10 pixels. For example, -5
			// becomes 10 and -300 becomes 300.
			m_Height = Math.Max(Math.Abs(height),10);
			if (m_MoleculeRenderer != null)
			{
				m_MoleculeRenderer.height = m_Height;
			}
		} // end SetHeight

		public void SetWidth(int width)
		{
			m_Width = Math.Max(Math.Abs(width),10);
			if (m_MoleculeRenderer != null)
			{
				m_MoleculeRenderer.width = m_Width;
			}
		} // end SetWidth

		public void PaintInto(IntPtr paintInto)
		{
			try
			{
				if (m_MoleculeRenderer != null)
				{
					if ( (m_MoleculeRenderer.width != m_Width) ||
						(m_MoleculeRenderer.height != m_Height) )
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
						Control parent = m_MoleculeRenderer.ParentComponent;
						if ( (parent.Width != m_Width) ||
							(parent.Height != m_Height) )
						{
							parent.Width = m_Width;
							parent.Height = m_Height;
						}
					}
					m_MoleculeRenderer.Molecule = CopyMolecule(m_Molecule);
					Preferences.CopyTo(m_MoleculeRenderer.Preferences);
					m_MoleculeRenderer.Background = Preferences.BackColor; 
					m_MoleculeRenderer.Foreground = Preferences.ForeColor;

					// The caller owns the device context. Only the Graphics wrapper is disposed
					// here.
					Graphics g = Graphics.FromHdc(paintInto);
					m_MoleculeRenderer.Paint(g);
					g.Dispose();
				}
			} // end try
			catch (Exception e)
			{
				LogException(e);
			} // end catch
		} // end PaintInto

		#endregion Public generic services available to VNCs

		#region Help/Error handling in every .NET environment

		protected void LogException(Exception e)
		{
			FileStream fileStream = null;
			try
			{
				if (e!=null)
				{
					if (this.m_exceptionFile == null)
					{
						m_exceptionFile = new FileInfo(EXCEPTION_FILE_NAME);
					}
					if (m_exceptionFile.Exists && m_exceptionFile.IsReadOnly)
					{
						// don't overwrite a read-only log file
						return;
					}
					// OpenWrite does not truncate the file, so the log is appended to by seeking
					// to its end. The file is relative to the current working directory.
					fileStream = m_exceptionFile.OpenWrite();
					if ( (fileStream!=null) && (fileStream.CanWrite) )
					{
						fileStream.Seek(0,SeekOrigin.End);
						StreamWriter sw = new StreamWriter(fileStream);
						if (sw!=null)
						{
							sw.WriteLine("------------------------------");
							sw.WriteLine(DateTime.UtcNow.ToLocalTime().ToString());
							sw.WriteLine(e.Message);
							sw.WriteLine(e.StackTrace.ToString());
							sw.Close();
							// Closing the writer also closes the file stream. Clearing it here
							// stops the finally block from closing it a second time.
							fileStream = null;
						}
					}
				}
			}
			finally
			{
				if (fileStream!=null)
				{
					fileStream.Close();
				}
			}
		}// end LogException

		#endregion
		#endregion
	}
}
