using System;
using System.Collections;
using System.Drawing;
using System.IO;
using System.Text;
using System.Windows.Forms;
using CALSARIX.Draw;
using CALSARIX.Draw.Chemistry;
using CALSARIX.Draw.Chemistry.IO;
using CALSARIX.Draw.Editor;
using CALSARIX.Draw.HeadlessRenderer;
using CALSARIX.Draw.Interfaces;
using CALSARIX.Draw.Modules.Editor;
using CALSARIX.Draw.Renderer.Preferences;
using CALSARIX.Draw.Rendering;
using CALSARIX.Draw.StructureConversion;
using CALSARIX.Draw.Utils;
using System.Runtime.InteropServices;
using Microsoft.Win32;
using System.Diagnostics;

namespace CALSARIX.Draw
{
	/// <summary>
	/// COM visible renderer and editor bridge for chemical structures.
	/// </summary>
    [ClassInterface(ClassInterfaceType.None)]
	[ProgId("CALSARIX.Draw.JNIRenderer.JNIRendererClass")]
	[Guid("28F77442-340A-4341-BA08-E11D03D335E1")]
	[ComVisible(true)]
[ComSourceInterfaces(typeof(DJNIRenderer))]
    public class JNIRendererClass : IJNIRenderer, IRenditor
	{

        #region public properties

        /// <summary>
        /// Raised when an edit changes the structure.
        /// </summary>
        public event System.EventHandler m_StructureChanged;

        /// <summary>
        /// Keeps track of whether a structure edit has occurred
        /// </summary>
        public bool DidStructureChange { get { return m_DidStructureChange; } }

        #endregion properties
        #region constructors
        /// <summary>
        /// Default constructor.  This will load the default preferences.  The
        /// application will look for a default.xml preferences file.
        /// </summary>
        public JNIRendererClass() : this("JNIRenderer",null,null)     {	            }

        /// <summary>
        /// This will do the same as the non-string call with an empty default molecule
        /// and will pass in the name for the new instance.
        /// </summary>
        /// <param name="name">Name of the JDrawJNI instance.</param>
        public JNIRendererClass(string name) : this(name, null, null) { }

        /// <summary>
        /// This will do the same as the string call with the additional preferences
        /// name passed in.  The drawing editor will attempt to load this preferences
        /// from disk when in the current working directory and/or when the
        /// property file as part of the defaults framework.
        /// </summary>
        /// <param name="name">Name of the JDrawJNI instance.</param>
        /// <param name="prefsName">Preference file name to use for appearance
        /// of the drawing editor.</param>
        public JNIRendererClass(string name, string prefsName) : this(name, prefsName, null) 
        { 
        }
        #endregion constructors

        #region protected variables

        /// <summary>
        /// The document height.
        /// </summary>
        protected int m_Height;

        /// <summary>
        /// The document width.
        /// </summary>
        protected int m_Width;

        /// <summary>
        /// As this has no controls directly being displayed is does have
        /// an event handler.
        /// </summary>
        private EventHandler m_eventHandler;

        /// <summary>
        /// Keeps track of whether a structure change happened in the editor.
        /// </summary>
        protected bool m_DidStructureChange;

        /// <summary>
        /// This is the exception file to log.
        /// </summary>
        private const string EXCEPTION_FILE_NAME = "JMolRendererCom_exception.log";

        #endregion protected variables

        #region Constructors

        /// <summary>
        /// /// This will do the same as the non-string call with an empty default molecule
        /// and will pass in the name for the new instance and the preferences name
        /// Should look for it as.
        /// </summary>
        /// <param name="name">Name of the JDrawJNI instance.</param>
        /// <param name="prefsName">Preference file name to use for appearance
        /// of the drawing editor.</param>
        /// <param name="configuration">An image of the XML configuration file
        /// that drawing should use.</param>
        public JNIRendererClass(string name, string prefsName, Stream configuration)
		{
            try
            {
                if (configuration != null && configuration.Length > 0)
                {
                    // The whole stream is read in one call starting from its current position. A
                    // stream that returns fewer bytes than its length leaves the rest of the array
                    // as zeros.
                    m_ConfigXML = new byte[configuration.Length];
                    configuration.Read(m_ConfigXML, 0, (int)configuration.Length);
                }

                if (prefsName == null || prefsName.Equals(string.Empty))
                {
                    prefsName = "default.xml";
                }

                // When preference loading returns null, built-in defaults are used. If it throws,
                // the exception is logged and m_Preferences stays null, and so does the visibility
                // handler.
                DisplayPreferences prefs = DrawApp.LoadPreferences(prefsName);
                if (prefs != null)
                {
                    m_Preferences = prefs;
                }
                else
                {
                    m_Preferences = new DisplayPreferences();
                }

                m_eventHandler = new EventHandler(this.Draw_VisibleChanged);
            }
            catch (Exception ex)
            {
                LogException(ex);
            }
        }

        #endregion Constructors

        /**Disposes the editor if it is open.*/
        public void DrawFree()
        {
            // DrawFree does not close the editor first. RestorePreferences reads m_DrawApp
            // directly and throws after this call has run.
            if ( m_DrawApp != null ) { m_DrawApp.Dispose(); m_DrawApp = null; }
        }

        #region Structure Methods

        /// <summary>
        /// Reads and writes molecules.
        /// </summary>
        protected MoleculeIO m_MoleculeIO = new MoleculeIO();

        /// <summary>
        /// Molecule reader that converts from a byte array.
        /// </summary>
        protected MolByteArrayReader m_ByteArrayReader = null;

        /// <summary>
        /// Molecule reader that converts from a character array.
        /// </summary>
        protected MolCharArrayReader m_CharArrayReader = null;

        /// <summary>
        /// The molecule that this is dealing with.
        /// </summary>
        protected Molecule m_Molecule = null;

        /// <summary>
        /// This converts a molecule to a bitmap.
        /// </summary>
        protected MoleculeRenderer m_MoleculeRenderer = new MoleculeRenderer();

        /// <summary>
        /// This is the preferences that will be used.
        /// </summary>
        protected DisplayPreferences m_Preferences = null;

        /// <summary>
        /// If editing is enabled or not.
        /// </summary>
        protected bool m_EditingEnabled = true;

        /// <summary>
        /// If the drawing editor is already open.
        /// </summary>
        protected DrawApp m_DrawApp = null;

        /// <summary>
        /// A byte array of configuration XML.  This will override the default as
        /// read from disk or it will also override the default if the XML does in
        /// fact reside in a file named like the value of the variable.
        /// </summary>
        protected byte[] m_ConfigXML = null;

        /// <summary>
        /// Form used for editing.  This and the other keyboard bindings are to get
        /// around problems with binding the drawing editor to DLLImport instanced JVMs.
        /// </summary>
        protected Form m_dummyForm = null;

        /// <summary>
        /// Name of this JNIRenderer.
        /// </summary>
        protected string m_Name = string.Empty;

        /// <summary>
        /// The headless renderer used for generating the bitmap image of a molecule.
        /// </summary>
        protected CALSARIX.Draw.HeadlessRenderer.HeadlessRenderer m_HeadlessRenderer = null;

        protected bool m_DrawAppNeedsNewConfig = false;


        protected int m_fireEditorTry = 0;

        private bool _useLocalXMLConfig = false;

        /// <summary>
        /// This is the File Writer object for Exception file
        /// </summary>
        protected FileInfo m_exceptionFile = null;

        /// <summary>
        /// Sets the structure contents from a string.  This will replace the molecule
        /// in the drawing.
        /// </summary>
        /// <param name="theContents">The byte array of the information used to set
        /// the contents.  Do not pass in empty or null buffers.</param>
        /// <param name="theHint">The format of the byte array.  This value cannot be
        /// a null or empty string.  It is also case insensitive.  Values this can take
        /// are Mol or molfile, RXN or reaction, Gzipreaction" or "gzipmol", smiles
        /// or chime.</param>
        /// <returns>True on success and false on failure.</returns>
        public bool SetStructureContents(byte[] theContents, string theHint)
        {

            bool retVal = false;
            try
            {
                // A null theContents throws at this point, and the catch below turns that into a
                // logged false.
                if (theContents.Length > 0 && theHint != null && theHint.Length > 0)
                {
                    theHint = theHint.ToLower();
                    int theFileType = MoleculeIO.HINT_UNKNOWN;
                    if (theHint.Equals("smiles") || theHint.Equals("smi"))
                    {
                        retVal = SetStructureFromSmiles(theContents);
                    }
                    else if (theHint.Equals("chime"))
                    {
                        retVal = SetStructureFromChime(theContents);
                    }
                   else if (theHint.Equals("compressedxml"))
                    {
                        retVal = SetStructureFromCompressedXML(theContents);
                    }
                    else
                    {
                        if (theHint.Equals("mol") || theHint.Equals("rxn"))
                        {
                            theFileType = MoleculeIO.HINT_MOLFILE;
                        }
                        else if (theHint.Equals("gzipmol") || theHint.Equals("gzipreaction"))
                        {
                            // If decompression fails, GetUnGZipped logs the error and returns
                            // null. The UTF-8 decode below then throws, and that exception is
                            // caught and logged as well.
                            theContents = this.GetUnGZipped(theContents);
                            theFileType = MoleculeIO.HINT_MOLFILE;
                        }
                        else if (theHint.Equals("skc"))
                        {
                            theFileType = MoleculeIO.HINT_SKC;
                        }
                    }

                    // A hint that matches no known format leaves the type at 0, so the call
                    // returns false and leaves the current molecule unchanged.
                    if (theFileType != MoleculeIO.HINT_UNKNOWN)
                    {
                        if (m_MoleculeIO == null) { m_MoleculeIO = new MoleculeIO(); }
                        if (m_ByteArrayReader == null) { m_ByteArrayReader = new MolByteArrayReader(); }
                        if (m_CharArrayReader == null) { m_CharArrayReader = new MolCharArrayReader(); }

                        Molecule tempMol;
                        // Only type 2 (skc) takes the byte path here, since nothing in this method
                        // ever sets type 7. Mol and rxn are decoded as UTF-8 text instead.
                        if (theFileType == MoleculeIO.HINT_CDX || theFileType == MoleculeIO.HINT_SKC)
                        {
                            m_ByteArrayReader.SetNewByteArray(theContents, 0, theContents.Length);
                            tempMol = m_MoleculeIO.ReadMolecule(m_ByteArrayReader, theFileType);
                        }
                        else
                        {
                            m_CharArrayReader.NewCharArray = System.Text.Encoding.UTF8.GetChars(theContents);
                            tempMol = m_MoleculeIO.ReadMolecule(m_CharArrayReader, theFileType);
                        }
                        // The molecule is replaced only after parsing and fragment perception
                        // succeed. A parse failure therefore keeps the previous molecule.
                        Fragment.PerceiveFragments(tempMol);
                        if (tempMol != null) Fragment.UpdateFragmentGroup(tempMol, true);   // as the renderer does: drops the fragments perceived over a read reaction's components
                        m_Molecule = tempMol;
                        retVal = m_Molecule != null;
                    }
                }
            }
            catch (Exception ex)
            {
                LogException(ex);
            }
            return retVal;
        }

        /// <summary>
        /// This will decompress a byte array that is GZIPed.
        /// </summary>
        /// <param name="original">The byte array to be decompresed.</param>
        /// <returns />
        protected byte[] GetUnGZipped(byte[] original)
        {
            byte[] retObject = null;
            try
            {
                if (original != null)
                {
                    // The starting buffer is about three times the compressed size, rounded down
                    // to a multiple of 100, plus 100. For example, 1234 input bytes give 3702 /
                    // 100 * 100 + 100 = 3800 bytes.
                    int length = original.Length * 3 / 100 * 100 + 100;
                    retObject = new byte[length];
                    int totalGZip = 0;
                    int gZipBytes = 0;
                    MemoryStream byteStream = new MemoryStream(original, false);
                    System.IO.Compression.GZipStream uncompressImage = new System.IO.Compression.GZipStream(byteStream, System.IO.Compression.CompressionMode.Decompress);
                    do
                    {
                        // The buffer grows by another `length` bytes once fewer than 100 free
                        // bytes remain. This guarantees that the 100-byte read below always fits.
                        if (totalGZip > (retObject.Length - 100))
                        {
                            byte[] copy = new byte[retObject.Length + length];
                            for (int i = 0; i < totalGZip; i++)
                            {
                                copy[i] = retObject[i];
                            }
                            retObject = copy;
                        }
                        gZipBytes = uncompressImage.Read(retObject, totalGZip, 100);
                        totalGZip += gZipBytes;
                    }
                    while (gZipBytes > 0);
                    uncompressImage.Close();
                    byteStream.Close();
                    // The result is trimmed to the bytes actually decompressed. An input that
                    // decompresses to nothing gives an empty array, not null.
                    byte[] copyRetObject = new byte[totalGZip];
                    for (int i = 0; i < totalGZip; i++)
                    {
                        copyRetObject[i] = retObject[i];
                    }
                    retObject = copyRetObject;
                }
            }
            catch (Exception ex)
            {
                LogException(ex);
            }
            return retObject;
        }

        /// <summary>
        /// This will compress a byte array using the GZIP tool.
        /// </summary>
        /// <param name="original">The array to compress.</param>
        /// <returns />
        protected byte[] GetGZipped(byte[] original)
        {
            byte[] retObject = null;
            try
            {
                if (original != null)
                {
                    MemoryStream byteStream = new MemoryStream ();
		            System.IO.Compression.GZipStream gzipStream = new System.IO.Compression.GZipStream(byteStream,System.IO.Compression.CompressionMode.Compress,true);
                    gzipStream.Write (original,0,original.Length);
                    gzipStream.Close();
                    byteStream.Position = 0;
                    retObject = new byte[byteStream.Length];
                    byteStream.Read(retObject, 0, (int)byteStream.Length);
                    byteStream.Close();
                }
            }
            catch (Exception ex)
            {
                LogException(ex);
            }
            return retObject;
        }

        /// <summary>
        /// Sets the structure from a chime byte stream.
        /// </summary>
        /// <param name="theContents">The byte array read into.</param>
        /// <returns>Successfully set structure.</returns>
        protected bool SetStructureFromChime(byte[] theContents)
        {
            bool retVal = false;
            try
            {
                if (theContents != null && theContents.Length > 0)
                {
                    // Each byte is widened to one char, so the input is read as Latin-1 style
                    // single-byte text. Multi-byte UTF-8 input would not survive this conversion.
                    char[] theChars = new char[theContents.Length];
                    for (int i = 0; i < theContents.Length; i++)
                    {
                        theChars[i] = (char)theContents[i];
                    }

                    string chimeString = new string(theChars);
                    Molecule theMol = m_MoleculeIO.ReadMoleculeFromChimeString(chimeString);
                    Fragment.PerceiveFragments(theMol);
                    if (theMol != null) Fragment.UpdateFragmentGroup(theMol, true);
                    m_Molecule = theMol;
                    retVal = m_Molecule != null;
                }
            }
            catch (Exception ex)
            {
                LogException(ex);
            }
            return retVal;
        }

        /// <summary>
        /// Sets the structure from a smiles byte stream.
        /// </summary>
        /// <param name="theContents">The byte array containing the smiles data.</param>
        /// <returns>True if the set was successful.</returns>
        protected bool SetStructureFromSmiles(byte[] theContents)
        {
            bool retVal = false;
            try
            {
                if (theContents != null && theContents.Length > 0)
                {
                    char[] theChars = new char[theContents.Length];
                    for (int i = 0; i < theContents.Length; i++)
                    {
                        theChars[i] = (char)theContents[i];
                    }

                    string smiles = new string(theChars);
                    Molecule theMol = CaldaDexAPIIO.SMILESToMolecule(smiles);
                    Fragment.PerceiveFragments(theMol);
                    if (theMol != null) Fragment.UpdateFragmentGroup(theMol, true);
                    m_Molecule = theMol;
                    retVal = m_Molecule != null;
                }
            }
            catch (Exception ex)
            {
                LogException(ex);
            }
            return retVal;
        }

        /// <summary>
        /// Sets the structure from a compressed XML byte stream.
        /// </summary>
        /// <param name="theContents">The byte array read into.</param>
        /// <returns>Successfully set structure.</returns>
        protected bool SetStructureFromCompressedXML(byte[] theContents)
        {
            bool retVal = false;
            try
            {
                if (theContents != null && theContents.Length > 0)
                {
                    char[] theChars = new char[theContents.Length];
                    for (int i = 0; i < theContents.Length; i++)
                    {
                        theChars[i] = (char)theContents[i];
                    }

                    string compressedXmlString = new string(theChars);

                    string molfileString = StructureConverter.ChimeStringToMolfileString(compressedXmlString);
                    Molecule theMol = MoleculeIO.ReadXML(molfileString);
                    Fragment.PerceiveFragments(theMol);
                    m_Molecule = theMol;
                    retVal = m_Molecule != null;
                }
            }
            catch (Exception ex)
            {
                LogException(ex);
            }
            return retVal;
        }

        /// <summary>
        /// Converts the stored molecular contents into byte arrays that can be moved
        /// and converted by clients.
        /// </summary>
        /// <returns>The molecule described in a byte array of CALSARIX Sketch file data.</returns>
        protected byte[] GetContentsAsSketch()
        {
            byte[] retArray = null;
            try
            {
                if (m_Molecule != null)
                {
                    MemoryStream sketchStream = SkcWriter.GenerateSkcStream(m_Molecule, this.Preferences.molPrefs);
                    if (sketchStream != null)
                    {
                        retArray = (byte[])sketchStream.ToArray().Clone();                        
                        
                    }
                }
            }
            catch (Exception ex)
            {
                LogException(ex);
            }
            return retArray;
        }

        /// <summary>
        /// Converts the stored molecular contents into byte arrays that can be moved
        /// and converted by clients.
        /// </summary>
        /// <returns>The molecule described in a byte array of CALSARIX Molfile file data.</returns>
        protected byte[] GetContentsAsReactionOrMolecule()
        {
            return GetContentsAsReactionOrMolecule(false);
        }

        /// <summary>
        /// Converts the stored molecular contents into byte arrays that can be moved
        /// and converted by clients.
        /// </summary>
        /// <param name="fullCTab">Whether the molfile is written with the full connection table.</param>
        /// <returns>The molecule described in a byte array of CALSARIX Molfile file data.</returns>
        protected byte[] GetContentsAsReactionOrMolecule(bool fullCTab)
        {
            byte[] retVal = null;
            try
            {
                if (m_Molecule != null)
                {   
                    string data = MoleculeIO.GenerateMolfileString(m_Molecule, this.Preferences.molPrefs, fullCTab);
                    if (data != String.Empty)
                    {
                        char[] charArray = data.ToCharArray();
                        // Each char is narrowed to its low byte. Characters above 255 lose
                        // information, so the output is only faithful for single-byte text.
                        if (charArray != null)
                        {
                            retVal = new byte[charArray.Length];
                            for (int i = 0; i < charArray.Length; i++)
                            {
                                retVal[i] = (byte)charArray[i];
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                LogException(ex);
            }
            return retVal;
        }

        /// <summary>
        /// Converts the stored molecular contents into byte arrays that can be moved
        /// and converted by clients.
        /// </summary>
        /// <returns>The molecule described in a byte array of CHIME data (as text).</returns>
        protected byte[] GetContentsAsChime()
        {
            byte[] retVal = null;
            try
            {
                if (m_Molecule != null)
                {
                    string data = MoleculeIO.GenerateChimeString(m_Molecule,this.Preferences.molPrefs);
                    if (data != String.Empty)
                    {
                        char[] charArray = data.ToCharArray();
                        if (charArray != null)
                        {
                            retVal = new byte[charArray.Length];
                            for (int i = 0; i < charArray.Length; i++)
                            {
                                retVal[i] = (byte)charArray[i];
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                LogException(ex);
            }
            return retVal;
        }

        /// <summary>
        /// Converts the stored molecular contents into byte arrays that can be moved
        /// and converted by clients.
        /// </summary>
        /// <returns>The molecule described in a byte array of SMILES data.</returns>
        protected byte[] GetContentsAsSmiles()
        {
            byte[] retVal = null;
            try
            {
                if (m_Molecule != null)
                {
                    string data = CaldaDexAPIIO.MoleculeToSMILES(m_Molecule);
                    if (data != String.Empty)
                    {
                        char[] charArray = data.ToCharArray();
                        if (charArray != null)
                        {
                            retVal = new byte[charArray.Length];
                            for (int i = 0; i < charArray.Length; i++)
                            {
                                retVal[i] = (byte)charArray[i];
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                LogException(ex);
            }
            return retVal;
        }

        /// <summary>
        /// Converts the stored molecular contents into byte arrays that can be moved
        /// and converted by clients.
        /// </summary>
        /// <returns>The molecule described in a byte array of CChime data (as text).</returns>
        protected byte[] GetContentsAsCompressedXML()
        {
            byte[] retVal = null;
            try
            {
                if (m_Molecule != null)
                {
                    string data = MoleculeIO.generateCompressedXML(m_Molecule);
                    if (data != String.Empty)
                    {
                        char[] charArray = data.ToCharArray();
                        if (charArray != null)
                        {
                            retVal = new byte[charArray.Length];
                            for (int i = 0; i < charArray.Length; i++)
                            {
                                retVal[i] = (byte)charArray[i];
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                LogException(ex);
            }
            return retVal;
        }

        /// <summary>
        /// Renders the stored molecular contents into an image and returns it as a
        /// byte array.
        /// </summary>
        /// <param name="format">The image format to save the rendering in.</param>
        /// <returns>The rendered molecule as a byte array of image data.</returns>
        protected byte[] GetContentsAsImage(System.Drawing.Imaging.ImageFormat format)
        {
            byte[] retArray = null;
            try
            {
                // The image is sized from Width and Height. Both are zero until SetWidth and
                // SetHeight are called, in which case the Bitmap constructor throws and the result
                // is null.
                Bitmap saveImage = new Bitmap(this.Width,
                                            this.Height);
                if (m_MoleculeRenderer.width != this.Width || m_MoleculeRenderer.height != this.Height)
                {
                    m_MoleculeRenderer.Resize(this.Width, this.Height);
                }
                if (m_MoleculeRenderer.ParentComponent == null)
                {
                    // The renderer needs a parent control to measure against, so an off-screen
                    // Panel of the document size stands in for one.
                    Panel fake = new Panel();
                    fake.Height = this.Height;
                    fake.Width = this.Width;
                    m_MoleculeRenderer.ParentComponent = fake;
                }
                else
                {
                    Control fake = m_MoleculeRenderer.ParentComponent;
                    fake.Height = this.Height;
                    fake.Width = this.Width;
                }

                this.Preferences.CopyTo(this.m_MoleculeRenderer.Preferences);
                // The renderer gets a copy with all hydrogens shown, so stereo rebuilding and the
                // hydrogen display changes never alter the stored molecule.
                Molecule tempMolecule = this.CopyMolecule(m_Molecule);
                tempMolecule.RebuildAndUpdateStereo(true);
                this.m_MoleculeRenderer.Molecule = tempMolecule;
                m_MoleculeRenderer.MatrixHelper = m_MoleculeRenderer.MatrixHelper ?? new CanvasMatrixHelper(m_MoleculeRenderer.ParentComponent);
                m_MoleculeRenderer.ScaleMolecule();
                
                m_MoleculeRenderer.PaintToImage(saveImage, System.Drawing.Text.TextRenderingHint.SystemDefault);
                MemoryStream ms = new MemoryStream();
                saveImage.Save(ms, format);
                retArray = (byte[])ms.ToArray().Clone();                
            }
            catch (Exception ex)
            {
                LogException(ex);
            }
            return retArray;
        }

        /// <summary>
        /// Copies the molecule without being by reference.
        /// </summary>
        /// <param name="start">The molecule to copy.</param>
        /// <returns>A complete copy!</returns>
        protected Molecule CopyMolecule(Molecule start)
        {
            Molecule retVal = null;
            try
            {
                if (start != null)
                {
                    retVal = start.Copy;

                    ArrayList atoms = retVal.GetChildrenOfType(Atom.OTYPE);
                    if (atoms != null)
                    {
                        // Every atom of the copy is set to show all of its hydrogens. This gives
                        // exported images and painting the same hydrogen display as the editor.
                        foreach (Atom atom in atoms)
                            atom.DisplayHydrogens = Atom.HDisplayEnum.ALL;
                    }
                }
            }
            catch (Exception ex)
            {
                LogException(ex);
            }
            return retVal;
        }

        /// <summary>
        /// Converts the stored molecular contents into byte arrays that can be moved
        /// and converted by clients.
        /// </summary>
        /// <param name="format">The format of the structure to retrieve.  This value 
        /// cannot be a null or empty string.  It is also case insensitive.  Values this 
        /// can take are Mol or molfile, RXN or reaction, Sketch, GIF, PNG, JPEG or JPG, 
        /// EMF, BMP, WMF, EXIF or MBMP, GZipMol or GZipMolfile or GZipReaction, CKXML, 
        /// Chime, CompressedXML (this has the GZIP naming to avoid confusing this with XML
        /// the distinction is that it uses the compressed method to conver the text to a 
        /// format that can be used for WebMolecules), TIFF, icon, and SMILES.
        /// The Molfile and Reaction support only work if the molecule/reaction is indeed
        /// a molecule/reaction.
        /// </param>
        /// <returns>The molecule described in a byte array of CALSARIX Molfile file data.</returns>
        public byte[] GetStructureContents(string format)
        {
            byte[] retArray = null;
            try
            {
                // Nothing is exported for an empty molecule or an empty format; the call returns
                // null in those cases.
                if (m_Molecule != null && !m_Molecule.IsEmpty() && format != null && format.Length > 0)
                {
                    string theFormat = format.ToLower();
                    if (theFormat.Equals("mol") || theFormat.Equals("gzipmol"))
                    {
                        // Asking for "mol" when the data is a reaction returns null rather than a
                        // reaction file. The "rxn" branch below applies the reverse rule.
                        if (m_Molecule.IsReaction() == false)
                        {
                            retArray = GetContentsAsReactionOrMolecule();
                            if (retArray != null && retArray.Length > 0 && theFormat.Equals("gzipmol"))
                            {
                                retArray = GetGZipped(retArray);
                            }
                        }
                    }
                    else if (theFormat.Equals("rxn") || theFormat.Equals("gzipreaction"))
                    {
                        if (m_Molecule.IsReaction())
                        {
                            retArray = GetContentsAsReactionOrMolecule();
                            if (retArray != null && retArray.Length > 0 && theFormat.Equals("gzipreaction"))
                            {
                                retArray = GetGZipped(retArray);
                            }
                        }
                    }
                    else if (theFormat.Equals("molfullctab"))
                    {
                        retArray = GetContentsAsReactionOrMolecule(true);
                    }
                    else if (theFormat.Equals("skc"))
                    {
                        retArray = GetContentsAsSketch();
                    }
                    else if (theFormat.Equals("smiles") || theFormat.Equals("smi"))
                    {
                        retArray = GetContentsAsSmiles();
                    }
                    else if (theFormat.Equals("chime"))
                    {
                        retArray = GetContentsAsChime();
                    }
                    else if (theFormat.Equals("compressedxml"))
                    {
                        retArray = GetContentsAsCompressedXML();
                    }                    
                    else
                    {
                        // An unrecognised format name clears theFormat, which the check below then
                        // uses to skip rendering, so the result is null.
                        System.Drawing.Imaging.ImageFormat imageType = System.Drawing.Imaging.ImageFormat.MemoryBmp;
                        if (theFormat.Equals("gif"))
                        {
                            imageType = System.Drawing.Imaging.ImageFormat.Gif;
                        }
                        else if (theFormat.Equals("jpg") || theFormat.Equals("jpeg"))
                        {
                            imageType = System.Drawing.Imaging.ImageFormat.Jpeg;
                        }
                        else if (theFormat.Equals("png"))
                        {
                            imageType = System.Drawing.Imaging.ImageFormat.Png;
                        }
                        else if (theFormat.Equals("bmp"))
                        {
                            imageType = System.Drawing.Imaging.ImageFormat.Bmp;
                        }
                        else if (theFormat.Equals("emf"))
                        {
                            imageType = System.Drawing.Imaging.ImageFormat.Emf;
                        }
                        else if (theFormat.Equals("exif"))
                        {
                            imageType = System.Drawing.Imaging.ImageFormat.Exif;
                        }
                        else if (theFormat.Equals("icon"))
                        {
                            imageType = System.Drawing.Imaging.ImageFormat.Icon;
                        }
                        else if (theFormat.Equals("tiff"))
                        {
                            imageType = System.Drawing.Imaging.ImageFormat.Tiff;
                        }
                        else if (theFormat.Equals("wmf"))
                        {
                            imageType = System.Drawing.Imaging.ImageFormat.Wmf;
                        }
                        else if (theFormat.Equals("mbmp"))
                        {
                            imageType = System.Drawing.Imaging.ImageFormat.MemoryBmp;
                        }
                        else
                        {
                            theFormat = string.Empty;
                        }

                        if (theFormat != string.Empty)
                        {
                            retArray = GetContentsAsImage(imageType);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                LogException(ex);
            }
            return retArray;
        }

        #endregion Structure Methods


        #region Get/Set Methods

        /**Height of document*/
        public int Height
        {
            get
            {
                return m_Height;
            }
            set
            {
                m_Height = value;
            }
        }

        /// <summary>
        /// Width of document.
        /// </summary>
        public int Width
        {
            get
            {
                return m_Width;
            }
            set
            {
                m_Width = value;
            }
        }

        /// <summary>
        /// Resets the DrawApp preferences to what this renderer has assigned.
        /// </summary>
        public void RestorePreferences()
        {
            DisplayPreferences appPrefs = m_DrawApp.Preferences;
            // The copy runs from the DrawApp into this renderer, so the editor's current settings
            // replace the ones held here.
            appPrefs.CopyTo(m_Preferences);
        }

        /// <summary>
        /// Opens an editor but does not render anything other than the current
        /// structure as is. To render a structure in the drawing after an
        /// editor is open, change the structure via SetStructureContents
        /// (matching the object to be rendered).
        /// </summary>
        public void FireEditor()
        {
            // This counter limits the recursive retry in the catch below. The first failure
            // retries once, and a second consecutive failure rethrows the exception.
            m_fireEditorTry++;
            m_DidStructureChange = false;
            if (m_EditingEnabled)
            {
                try
                {
                    // The editor works on a copy, so m_Molecule only changes when the editor
                    // writes back through RenditorMolecule.
                    Molecule copyStructure = this.m_Molecule != null ? this.m_Molecule.Copy : null;
                    this.m_dummyForm = null;
                    // When configuration XML has arrived while the editor was open, the old
                    // DrawApp is discarded here so that InitializeDrawApp can rebuild it with the
                    // new configuration.
                    if (this.m_DrawApp != null && this.m_DrawAppNeedsNewConfig)
                    {
                        this.m_DrawApp.Close();
                        this.m_DrawApp = null;
                        this.m_DrawAppNeedsNewConfig = false;
                    }

                    if (this.m_DrawApp == null)
                    {
                        this.InitializeDrawApp();
                    }

                    if (this.m_DrawApp != null)
                    {
                        if (this.m_DrawApp.Visible)
                        {
                            // The editor is already visible for another renditor. That renditor
                            // first gets its molecule and preferences back, and only then is the
                            // editor handed over to this object.
                            if (this.m_DrawApp.Renditor != (IRenditor)this)
                            {
                                this.m_DrawApp.Renditor.RenditorMolecule = m_DrawApp.Data as Molecule;
                                this.m_DrawApp.Hide();
                                this.m_DrawApp.Preferences.CopyTo(this.m_DrawApp.Renditor.Preferences);
                                this.m_DrawApp.VisibleChanged += m_eventHandler;
                                this.m_DrawApp.Renditor = this;
                                this.m_Preferences.CopyTo(this.m_DrawApp.Preferences);
                                this.SetData(copyStructure);
                                this.ShowDraw();
                                if (this.m_DrawApp.WindowState == FormWindowState.Minimized)
                                {
                                    this.m_DrawApp.WindowState = FormWindowState.Normal;
                                }
                            }
                        }
                        else
                        {
                            this.m_DrawApp.Renditor = this;
                            this.Init_draw_BeforeShowing(copyStructure);
                            this.ShowDraw();
                        }
                        // The retry counter is reset only when a DrawApp exists. If initialization
                        // failed silently, the counter keeps counting toward the rethrow limit.
                        this.m_fireEditorTry = 0;
                    }
                }
                catch (Exception eX)
                {
                    this.m_DrawApp = null;
                    this.m_dummyForm = null;
                    // ShowDialog blocks, so this retry happens only when an exception is thrown
                    // while the editor is being set up or shown.
                    if (m_fireEditorTry > 1)
                        throw eX;
                    FireEditor();
                }
            }
        }

        /// <summary>
        /// Gets or sets the value that defines whether the local configuration XML
        /// should be used.
        /// </summary>
        public bool UseLocalXMLConfig
        {
            get
            {
                return _useLocalXMLConfig;
            }
            set
            {
                this._useLocalXMLConfig = value;
            }
        }

        /// <summary>
		/// Initializes the Draw Application as I cannot guarantee the order of calls
		/// into this object.  This will check for configuration XML and use that if necessary.
		/// If there is no configuration XML, we know that we are on the server either as
		///  executable/applet and therefore allows access to the drawing editor XML file on the
        /// system where jdraw is being used.
		/// </summary>
		protected void InitializeDrawApp()
		{
            try
            {
                //Check to see if we got a config XML from the web page first
                System.IO.Stream configStream = null;
                if (this.m_ConfigXML != null)
                {
                    // Configuration bytes received from the host take priority over the
                    // configuration file on disk.
                    configStream = new System.IO.MemoryStream(m_ConfigXML, false);
                }

                try
                {
                    // The hidden form acts as the owner for ShowDialog. Editor initialization
                    // failures are logged, and m_DrawApp is left null.
                    this.m_dummyForm = new Form();
                    this.m_DrawApp = new DrawApp(this, configStream);

                }
                catch (Exception ex)
                {
                    LogException(ex);
                }


                if (configStream != null)
                {
                    // The stream is closed after the DrawApp constructor returns, so the
                    // constructor has to have finished reading it by then.
                    configStream.Close();
                }
            }
            catch (Exception ex)
            {
                LogException(ex);
            }

		}

        /// <summary>
        /// Not needed.  Added for possible future expansion.
        /// </summary>
        public void DrawDone()
        {
        }

        /// <summary>
        /// Cancels an editor and discards any changes made so far.
        /// </summary>
        public void CancelEditor()
        {
            if (m_DrawApp != null)
            {
                m_DrawApp.CancelEditing(null, false);
            }
        }

        /// <summary>
        /// Set or get the renditor name.  
        /// </summary>
        public string RenditorName
        {
            get
            {
                return m_Name;
            }
            set
            {
                m_Name = value;
            }
        }

        /// <summary>
        /// Sets the molecule to be edited. The old molecule won't be overwritten
		/// by this command but just replaces the editor's
		/// molecule. Must be called before the editor is started / shown.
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
                        Molecule renditorMolecule = value;
                        Point3d renditorTranslation = m_DrawApp.RenditorTranslation;
                        if (renditorTranslation != null)
                        {
                            // This undoes the offset that SetData added when it placed the
                            // structure in the editor. Without it, every edit round trip would
                            // shift the molecule by that offset again.
                            renditorMolecule.Translate(-renditorTranslation.x, -renditorTranslation.y);
                        }
                        m_Molecule = renditorMolecule;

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
                this.InvokeStructureChanged();
            }
        }

        /// <summary>
        /// Invokes a method and event that the structure has changed.
        /// </summary>
        private void InvokeStructureChanged()
        {
            m_DidStructureChange = true;
            if (m_StructureChanged != null)
            {
                m_StructureChanged(this, new EventArgs());
            }
        }

        /// <summary>
        /// Gets or sets the current preferences of this renderer.
        /// </summary>
        public DisplayPreferences Preferences
        {
            get
            {
                return m_Preferences;
            }
            set
            {
                m_Preferences = value;
            }
        }

        /// <summary>
        /// Shows the drawing editor.
        /// </summary>
        protected virtual void ShowDraw()
        {
            if (m_DrawApp != null)
                m_DrawApp.ShowDialog(m_dummyForm);
        }

        /// <summary>
        /// Sets the data i want to show in the drawing editor.
        /// </summary>
        /// <param name="m">The molecule to set as the data portion of the 
        /// drawing editor's knowledge.</param>
        private void SetData(Molecule m)
        {
            try
            {
                EditorModule editorModule = m_DrawApp.GetModule(typeof(EditorModule)) as EditorModule;
                Canvas can = editorModule.Renderer;
                // The scale is reset to actual size before the bounding box is measured. The
                // translation computed below depends on that scale.
                can.OverallScale = can.ActualSizeScale;
                m_DrawApp.Data = m;
                BoundingBox box = null;

                if (m != null)
                {
                    box = can.GetStructureBoundingBox();
                }
                else
                {
                    box = null;
                }
                if (box != null)
                {
                    bool isReactionAndMolecule = false;

                    System.Reflection.MethodInfo clone = m.GetType().GetMethod("Clone");
                    if (clone == null)
                    {
                        isReactionAndMolecule = true;
                    }

                    // When m's type exposes no public Clone method, the data is treated as a
                    // reaction together with a molecule. The anchor then uses the larger of Top
                    // and Bottom, and the Y translation below is negated, because that kind of
                    // data is laid out with Y running the other way.
                    Point3d upperLeft = new Point3d(box.Left, isReactionAndMolecule ? Math.Max(box.Top, box.Bottom) : Math.Min(box.Top, box.Bottom));
                    // This moves the structure's upper left corner to one twentieth of the
                    // document size, measured in object units. For example, with a 10 inch wide
                    // document, the corner ends up at OBJECTUNITSPERINCH / 2 from the left edge.
                    double translateX = (can.DocumentWidth * Canvas.OBJECTUNITSPERINCH) / 20 - upperLeft.x;
                    double translateY = isReactionAndMolecule ?
                        -((can.DocumentHeight * Canvas.OBJECTUNITSPERINCH) / 20) - upperLeft.y :
                        (can.DocumentHeight * Canvas.OBJECTUNITSPERINCH) / 20 - upperLeft.y;
                    Point3d translate = new Point3d(translateX, translateY);
                    // The translation is stored on the DrawApp so that the RenditorMolecule setter
                    // can subtract it again. This returns an edited molecule to its original
                    // coordinates.
                    m_DrawApp.RenditorTranslation = translate;
                    m.Translate(translate.x, translate.y);
                    m_DrawApp.Data = m;
                }
                else
                {
                    m_DrawApp.RenditorTranslation = null;
                }
                try
                {
                    // The undo history is dropped so the user cannot undo back to whatever
                    // structure the editor held before this one. A failure here is ignored on
                    // purpose, so the rest of SetData still runs.
                    editorModule.UndoManager.DiscardAllEdits();
                }
                catch (Exception)
                {
                }
                can.UpdateContents();
            }
            catch (Exception ex)
            {
                LogException(ex);
            }
        }

        /// <summary>
        /// Initializes the drawing eitor, but does nothing if the drawing editor
        /// is already open.  This method is only a gateway for the drawing editor
        /// to be opened at a later date.
        /// </summary>
        private void Init_draw_BeforeShowing(Molecule m)
        {
            try
            {
                this.m_DrawApp.VisibleChanged += m_eventHandler;
                if ( Preferences != null )
                    Preferences.CopyTo(m_DrawApp.Preferences);
                // A null m loads an empty editor.
                Molecule copyMol = m != null ? m.Copy : new Molecule();

                ArrayList atoms = copyMol.GetChildrenOfType(Atom.OTYPE);
                if (atoms != null)
                {
                    foreach (Atom atom in atoms)
                        atom.DisplayHydrogens = Atom.HDisplayEnum.ALL;
                }
                this.SetData(copyMol);
                m_DrawApp.Renditor = this;



            }
            catch (Exception ex)
            {
                LogException(ex);
            }
        }

        /// <summary>
        /// This event is used to unbind listeners to this object.
        /// </summary>
        /// <param name="sender">Who sent the event.</param>
        /// <param name="e">The specific event arg details.</param>
        private void Draw_VisibleChanged(object sender, System.EventArgs e)
        {
            if (!((Control)sender).Visible)
            {
                // The handler detaches itself when the editor hides, so it is subscribed exactly
                // once per showing.
                m_DrawApp.VisibleChanged -= m_eventHandler;
            }
        }

        /// <summary>
        /// This will set the preferences from a byte array.
		/// This will make a copy of the Display Preferences given
		/// via value and use them as the preferences for the JNIRenderer.
		/// Individual preferences are more easily manageable via column
		/// delimited name/value pairs via GetPreference & SetPreference methods.
        /// </summary>
        /// <param name="value">The preferences byte array to set.</param>
        /// <returns>True if the preferences were loaded and set.</returns>
        public bool SetPreferences(byte[] value)
        {
            bool retVal = false;
            try
            {
                if (value != null && value.Length > 0)
                {
                    System.Xml.Serialization.XmlSerializer serializer = PreferenceConverter.GetXmlSerializer();
                    DisplayPreferences newPrefs = null;
                    MemoryStream prefsStream = new MemoryStream(value, false);
                    if (prefsStream != null)
                    {
                        try
                        {
                            // The serializer may be shared, so the lock keeps concurrent
                            // deserializations apart.
                            lock (serializer)
                            {
                                newPrefs = (DisplayPreferences)serializer.Deserialize(prefsStream);
                            }
                        }
                        catch (Exception ex)
                        {
                            // When the preferences fail to parse, the current preferences are kept
                            // and the method returns false.
                            Log.Error(ex, "Error loading preferences");
                            newPrefs = null;
                        }

                        if (newPrefs != null)
                        {
                            m_Preferences = newPrefs;
                            retVal = true;
                        }
                        prefsStream.Close();
                    }

                }
            }
            catch (Exception ex)
            {
                LogException(ex);
            }
            return retVal;
        }

        /// <summary>
        /// Gets a list of preferences.  That is this will provide with a listing
        /// of available field names as strings.
        /// </summary>
        /// <returns>A listing of preferences.</returns>
        public string[] GetPreferences()
        {
            try
            {
                System.Reflection.PropertyInfo[] properties = typeof(DisplayPreferences).GetProperties();
                ArrayList propList = new ArrayList();
                foreach (System.Reflection.PropertyInfo property in properties)
                {
                    if (property.CanWrite && property.CanRead)
                    {
                        propList.Add(property.Name + " : " + property.PropertyType.Name);
                    }
                }
                return propList.Count > 0 ? (string[])propList.ToArray(typeof(string)) : null;
            }
            catch (Exception ex)
            {
                LogException(ex);
            }
            return null;
        }

        /// <summary>
        /// This will retrieve a single preference as indicated by the preference
        /// name.
        /// </summary>
        /// <param name="which">The name of the preference to retrieve.  Use
        /// GetPreferences to see all values available for the name.</param>
        /// <returns>The preference value as a string.</returns>
        public string GetPreference(string which)
        {
            string retVal = null;
            try
            {
                if (which != null && !"".Equals(which)
                    && this.m_Preferences != null)
                {
                    System.Reflection.PropertyInfo property = typeof(DisplayPreferences).GetProperty(which);
                    if (property != null && property.CanRead)
                    {
                        object value = property.GetValue(Preferences, null);
                        // A property whose value is null throws here, and the method then returns
                        // null after logging.
                        retVal = value.ToString();
                    }
                }
            }
            catch (Exception ex)
            {
                LogException(ex);
            }
            return retVal;
        }

        /// <summary>
        /// This will set the preference of the given name to the value as indicated.
        /// </summary>
        /// <param name="name">The name of the preference to set.</param>
        /// <param name="value">The string value of the value.  Does both a Java and .Net
        /// validation.</param>
        /// <returns>True if set was a success.  False if it failed for any reason.</returns>
        public bool SetPreference(string name, string value)
        {
            bool retVal = false;
            try
            {
                if (name != null && !string.Empty.Equals(name)
                    && value != null && !string.Empty.Equals(value) && this.m_Preferences != null)
                {
                    System.Reflection.PropertyInfo property = typeof(DisplayPreferences).GetProperty(name);
                    if (property != null && property.CanRead && property.CanWrite)
                    {
                        Type propType = property.PropertyType;
                        if (propType.Name.Equals("String"))
                        {
                            property.SetValue(Preferences, value, null);
                            retVal = true;
                        }
                        else if (propType.Name.Equals("Double"))
                        {
                            try
                            {
                                property.SetValue(Preferences, double.Parse(value), null);
                                retVal = true;
                            }
                            catch
                            {
                            }
                        }
                        else if (propType.Name.Equals("Boolean"))
                        {
                            value = value.ToLower();
                            // Only "t", "true" or "y", ignoring case, give true. Every other
                            // string sets false and still counts as success.
                            bool boolValue = value.Equals("t") || value.Equals("true") || value.Equals("y") ? true : false;
                            property.SetValue(Preferences, boolValue, null);
                            retVal = true;
                        }
                        else if (propType.Name.Equals("Int32"))
                        {
                            try
                            {
                                property.SetValue(Preferences, int.Parse(value), null);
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
                                property.SetValue(Preferences, CALSARIX.Draw.Renderer.Preferences.TypeEditors.NumberUnit.FromString(value), null);
                                retVal = true;
                            }
                            catch
                            {
                            }
                        }
                        else if (propType.Name.Equals("Color"))
                        {
                            try
                            {
                                System.Drawing.Color imposeColor = Color.Empty;
                                // This accepts Java's Color.toString form. Splitting
                                // "java.awt.Color[r=1,g=2,b=3]" gives "java.awt.Color", "1", "2",
                                // "3", so the channels are at indices 1 to 3.
                                if (value.IndexOf("java.awt.Color[") >= 0)
                                {
                                    //This is assuming the java like format.
                                    string[] split = { "[", "r=", "g=", "b=", ",", "]" };
                                    string[] colorStrings = value.Split(split, StringSplitOptions.RemoveEmptyEntries);
                                    if (colorStrings.Length >= 4)
                                    {
                                        //I have no choice, I have to shift to the array indexing
                                        int red = int.Parse(colorStrings[1]);
                                        int green = int.Parse(colorStrings[2]);
                                        int blue = int.Parse(colorStrings[3]);
                                        imposeColor = Color.FromArgb(red, green, blue);
                                    }
                                }
                                else
                                {
                                    if (value.IndexOf("[") >= 0)
                                    {
                                        //This is assuming the ARGB like format (but in Java land)
                                        string[] split = { "[", "A=", ", R=", ", G=", ", B=", "]" };                                        
                                        string[] colorStrings = value.Split(split, StringSplitOptions.RemoveEmptyEntries);
                                        if (colorStrings.Length >= 5)
                                        {
                                            //I have no choice, I have to shift to the array indexing
                                            int alpha = int.Parse(colorStrings[1]);
                                            int red = int.Parse(colorStrings[2]);
                                            int green = int.Parse(colorStrings[3]);
                                            int blue = int.Parse(colorStrings[4]);
                                            imposeColor = Color.FromArgb(alpha, red, green, blue);
                                        }
                                        else
                                        {
                                            imposeColor = System.Drawing.Color.Empty;
                                        }
                                    }
                                    else
                                    {
                                        imposeColor = System.Drawing.Color.FromName(value);

                                        // A name that is not a known color produces Empty, so the
                                        // preference is left unchanged and the method returns
                                        // false.
                                        if (!imposeColor.IsKnownColor )
                                        {
                                            imposeColor = System.Drawing.Color.Empty;
                                        }
                                    }
                                }
                                // Empty is treated as "no value" here, so transparent Empty can
                                // never be set through this method.
                                if (imposeColor != System.Drawing.Color.Empty)
                                {
                                    property.SetValue(Preferences, imposeColor, null);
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
                                object enumValue = Enum.Parse(propType, value, true);
                                if (enumValue != null)
                                {
                                    property.SetValue(Preferences, enumValue, null);
                                    retVal = true;
                                }
                            }
                            catch (Exception)
                            {
                            }
                        }
                    }


                }
            }
            catch (Exception ex)
            {
                LogException(ex);
            }
            return retVal;
        }

        /// <summary>
        /// This sets the configuration XML from a stream of bytes.
        /// </summary>
        public byte[] ConfigurationXML
        {
            set
            {
                m_ConfigXML = value;
                // A hidden editor is discarded right away and rebuilt on the next FireEditor call.
                // A visible editor is marked so that the next FireEditor call rebuilds it instead
                // of closing it while it is in use.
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

        /// <summary>
        /// This will copy the current image as it is rendered into the clipboard
        /// for future use.
        /// </summary>
        /// <returns>The success or failure of the generation!</returns>
        public bool CopyToClipboard()
        {
            bool retVal = false;
            try
            {
                // A null molecule throws here, and the method then returns false after logging.
                Molecule copy = m_Molecule.Copy;
                //Headless render
                if (m_HeadlessRenderer == null)
                {
                    m_HeadlessRenderer = new CALSARIX.Draw.HeadlessRenderer.HeadlessRenderer();
                    m_HeadlessRenderer.ParentComponent = m_MoleculeRenderer.ParentComponent;
                }

                //Dimensions
                this.m_MoleculeRenderer.Molecule = this.CopyMolecule(m_Molecule);
                BoundingBox box = m_MoleculeRenderer.GetStructureBoundingBox();
                // The names are swapped: height comes from the box width and width from the box
                // height. They are passed to PaintMolecule in that same order.
                int height = (int)(m_MoleculeRenderer.screendistance(box.Width));
                int width = (int)(m_MoleculeRenderer.screendistance(box.Height));

                //Form providing the DC
                if (m_dummyForm == null)
                {
                    m_dummyForm = new Form();
                }

                Graphics theGraphics = null;

                try
                {
                    theGraphics = m_dummyForm.CreateGraphics();
                }
                catch (OutOfMemoryException ex)
                {
                    // If creating the device context runs out of memory, the renderer and the form
                    // are recreated once and the call is tried again. A second failure returns
                    // false.
                    LogException(ex);
                    //Cope with it.
                    m_HeadlessRenderer = null;
                    m_dummyForm = null;
                    m_HeadlessRenderer = new CALSARIX.Draw.HeadlessRenderer.HeadlessRenderer();
                    m_HeadlessRenderer.ParentComponent = m_MoleculeRenderer.ParentComponent;
                    m_dummyForm = new Form();
                    try
                    {
                        theGraphics = m_dummyForm.CreateGraphics();
                    }
                    catch (OutOfMemoryException ex1)
                    {
                        LogException(ex1);
                        return false;
                    }
                }

                IntPtr theHandle = theGraphics.GetHdc();

                m_MoleculeRenderer.Preferences.CopyTo(m_HeadlessRenderer.Preferences);
                m_HeadlessRenderer.Preferences.ForeColor = System.Drawing.Color.Black;
                m_HeadlessRenderer.Preferences.BackColor = System.Drawing.Color.Empty;

                //Actual Writing
                String molString = MoleculeIO.GenerateMolfileString(copy,this.Preferences.molPrefs);

                System.Drawing.Imaging.Metafile theMetaFile =
                    m_HeadlessRenderer.PaintMolecule(copy,
                                                StructureType.StructureHandle,
                                                theHandle,
                                                height,
                                                width);

                //copy the metafile it is used in a couple of places.
                System.Drawing.Imaging.Metafile copyEMF =
                    (System.Drawing.Imaging.Metafile)theMetaFile.Clone();

                //Create output stream in ASCII
                ASCIIEncoding encoder = new ASCIIEncoding();

                byte[] skcBytes = null;
                byte[] calsarixCtBytes = null;

                // The buffered molfile format is left out when the structure has several reaction
                // arrows.
                if (copy.ContainsMultipleReactionArrows == false)
                {
                    MemoryStream buff = ClipboardAccess.Clipboard.FileToBufferedFile(molString);
                    calsarixCtBytes = buff.ToArray();
                }

                if (DrawUtil.SketchEnabled)
                {
                    skcBytes = SkcWriter.GenerateSkcStream(copy,this.Preferences.molPrefs).ToArray();
                }

                byte[] emetabytes = ClipboardAccess.Clipboard.GetEnghancedMetafileBytes(theMetaFile);
                byte[] winmetabytes = ClipboardAccess.Clipboard.GetWindowsMetafileBytes(copyEMF);
                byte[] molBytes = encoder.GetBytes(molString);

                // The array order fixes which payload goes into which clipboard slot in
                // JNIClipboard.
                retVal = ClipboardAccess.Clipboard.WriteToClipboard(new object[] { skcBytes, calsarixCtBytes, emetabytes, winmetabytes, molBytes }, IntPtr.Zero, DrawUtil.PortableMode);

                //Cleanup time
                if (!retVal)
                {
                    // After a failed write, the clipboard is read once and the write is retried.
                    // The current structure is restored after those reads.
                    Molecule savedMolecule = m_Molecule;
                    PasteFromClipboard();
                    retVal = ClipboardAccess.Clipboard.WriteToClipboard(new object[] { skcBytes, calsarixCtBytes, emetabytes, winmetabytes, molBytes }, IntPtr.Zero, DrawUtil.PortableMode);
                    PasteFromClipboard();
                    m_Molecule = savedMolecule;
                }
                theGraphics.ReleaseHdc(theHandle);
                theGraphics.Dispose();
                copyEMF.Dispose();
                theMetaFile.Dispose();
            }
            catch (Exception ex)
            {
                LogException(ex);
            }
            return retVal;
        }

        /// <summary>
        /// This will copy the current image as it is rendered into the clipboard
        /// for future use.  This represents the methods from interface IJNIRenderer.
        /// It will paste molecule information from the provided clipboard.
        /// </summary>
        /// <returns>True if the paste was successful and if false then the
        /// clipboard did not contain any data that is a compatible structure.</returns>
        public bool PasteFromClipboard()
        {
            bool retVal = false;
            try
            {
                //See if it is available.
                System.Windows.Forms.IDataObject clipboardData = System.Windows.Forms.Clipboard.GetDataObject();
                string[] names = clipboardData.GetFormats();
                UInt32 SkcFormat = 0;
                for (int i = 0; i < names.Length; i++)
                {
                    // An entry of either MDLSK or MDLCT selects the MDLSK format for the first
                    // read. When neither is present, format 0 is read.
                    if (names[i].CompareTo("MDLSK") == 0 || names[i].CompareTo("MDLCT") == 0)
                    {
                        SkcFormat = ClipboardAccess.Clipboard.MDLSK;
                        break;
                    }
                }
                Molecule mol = null;
                byte[] buffer = null;
                buffer = ClipboardAccess.Clipboard.ReadFromClipboard(SkcFormat, DrawUtil.PortableMode);
                if (buffer != null)
                {
                    mol = MoleculeIO.ReadSkc(buffer);
                }

                if (mol == null)
                {
                    // If the sketch data yields nothing, the buffered molfile is tried next, and
                    // after that the private data embedded in a metafile.
                    buffer = ClipboardAccess.Clipboard.ReadFromClipboard(ClipboardAccess.Clipboard.MDLCT, DrawUtil.PortableMode);
                    if (buffer == null)
                    {
                        buffer = ClipboardAccess.Clipboard.GetMetafilePrivateData(DrawUtil.PortableMode);
                        if (buffer != null) mol = MoleculeIO.ReadSkc(buffer);
                    }
                    else
                    {
                        MemoryStream buff = new MemoryStream(buffer);
                        string molString = ClipboardAccess.Clipboard.BufferedMolfileToMolfile(buff, DrawUtil.Encoding);
                        mol = m_MoleculeIO.ReadMoleculeFromString(molString);
                    }
                }

                if (mol != null)
                {
                    // m_Molecule changes only on a successful parse. The StructureChanged event is
                    // not raised here.
                    m_Molecule = mol;
                    retVal = true;
                }
            }
            catch (Exception ex)
            {
                LogException(ex);
            }
            return retVal;
        }


        /// <summary>
        /// Test to see if there is an MDLCT object to paste
        /// into the system.  Again this is a test for a paste in the clipboard
        /// which was copied from a recent CopyToClipboard call.
        /// </summary>
        /// <returns>True if there is something to be pasted.</returns>
        public bool CanPasteFromClipboard()
        {
            bool retVal = false;
            try
            {
                retVal = ClipboardAccess.Clipboard.CanPasteFrom();
            }
            catch (Exception ex)
            {
                LogException(ex);
            }
            return retVal;
        }


        #endregion Get/Set Methods


        /// <summary>
        /// Invokes this object's structure changed event.
        /// </summary>
        public event StructChanged StructureChanged;

        /// <summary>
		/// Invokes this object's structure changed event.
		/// </summary>
		protected virtual void OnStructureChanged()
		{
            if (StructureChanged != null)
			{
                this.StructureChanged();
			}
		}

        /// <summary>
        /// Checks to see if the currently stored molecule is a reaction.
        /// </summary>
        /// <returns>True if it is a reaction and false if it is not.</returns>
        public bool IsReaction()
        {
            bool retVal = false;
            if (this.m_Molecule != null)
            {
                retVal = this.m_Molecule.IsReaction();
            }
            return retVal;
        }

        /// <summary>
        /// Sets the drawing document's height.
        /// </summary>
        /// <param name="height">The height of the document.</param>
        public void SetHeight(int height)
        {
            // The absolute value is taken and then raised to at least 10, so for example -3
            // becomes 10 and -40 becomes 40. The renderer is never given a zero or negative size.
            this.m_Height = Math.Max(Math.Abs(height), 10);
            if (this.m_MoleculeRenderer != null)
            {
                this.m_MoleculeRenderer.height = this.m_Height;
            }
        }

        /// <summary>
        /// Sets the drawing document's width.
        /// </summary>
        /// <param name="width">The width of the document.</param>
        public void SetWidth(int width)
        {
            this.m_Width = Math.Max(Math.Abs(width), 10);
            if (this.m_MoleculeRenderer != null)
            {
                this.m_MoleculeRenderer.width = this.m_Width;
            }
        }

        /// <summary>
        /// Paints the current representation (which is a moelcule only at this point)
        /// into the provided handle.
        /// </summary>
        /// <param name="paintInto">The graphics handle.</param>
        public void PaintInto(IntPtr paintInto)
        {
            try
            {
                if (this.m_MoleculeRenderer != null)
                {
                    if (this.m_MoleculeRenderer.width != this.m_Width || this.m_MoleculeRenderer.height != this.m_Height)
                    {
                        this.m_MoleculeRenderer.Resize(this.m_Width, this.m_Height);
                    }
                    if (this.m_MoleculeRenderer.ParentComponent == null)
                    {
                        Panel fake = new Panel();
                        fake.Height = this.m_Height;
                        fake.Width = this.m_Width;
                        this.m_MoleculeRenderer.ParentComponent = fake;
                    }
                    else
                    {
                        if (m_MoleculeRenderer.ParentComponent.Width != m_Width || m_MoleculeRenderer.ParentComponent.Height != m_Height)
                        {
                            m_MoleculeRenderer.ParentComponent.Width = m_Width;
                            m_MoleculeRenderer.ParentComponent.Height = m_Height;
                        }
                    }

                    // A fresh copy is rendered on every paint, so the hydrogen display settings
                    // never reach the stored molecule.
                    this.m_MoleculeRenderer.Molecule = this.CopyMolecule(m_Molecule);
                    this.Preferences.CopyTo(this.m_MoleculeRenderer.Preferences);

                    this.m_MoleculeRenderer.Background = this.Preferences.BackColor;
                    this.m_MoleculeRenderer.Foreground = this.Preferences.ForeColor;

                    // The caller owns the HDC. Disposing this Graphics object releases only the
                    // wrapper, not the device context.
                    Graphics graphics = Graphics.FromHdc(paintInto);
                    try
                    {
                        this.m_MoleculeRenderer.Paint(graphics);
                    }
                    catch (Exception ex)
                    {
                        LogException(ex);
                    }
                    graphics.Dispose();
                }
            }
            catch (Exception ex)
            {
                LogException(ex);
            }

        }

        /// <summary>
        /// This will log the exceptions that happen within this system.  This should
        /// prove useful in the long run.
        /// </summary>
        /// <param name="e">The Exception to log.</param>
        protected void LogException(Exception e)
        {
            FileStream logStream = null;
            try
            {
                if (e != null)
                {

                    System.Diagnostics.Debug.WriteLine("------------------------------");
                    // The timestamp is written in local time.
                    DateTime localTime = DateTime.UtcNow;
                    localTime = localTime.ToLocalTime();
                    Debug.WriteLine(localTime.ToString());
                    Debug.WriteLine(e.Message);
                    Debug.WriteLine(e.StackTrace.ToString());
                    if (this.m_exceptionFile == null)
                    {
                        this.m_exceptionFile = new FileInfo(EXCEPTION_FILE_NAME);
                    }
                    // Skip writing when an existing log file is read-only.
                    if (this.m_exceptionFile.Exists && this.m_exceptionFile.IsReadOnly)
                    {
                        // A read-only log file is skipped without raising an error, so logging can
                        // never throw from inside a catch.
                        return;
                    }
                    // OpenWrite does not truncate the file, so the seek to the end is what makes
                    // each entry append to it.
                    logStream = this.m_exceptionFile.OpenWrite();
                    if (logStream != null && logStream.CanWrite)
                    {
                        logStream.Seek(0, SeekOrigin.End);
                        StreamWriter writer = new StreamWriter(logStream);
                        if (writer != null)
                        {
                            writer.WriteLine("------------------------------");
                            


                            localTime = DateTime.UtcNow;
                            localTime = localTime.ToLocalTime();
                            writer.WriteLine(localTime.ToString());
                            writer.WriteLine(e.Message);
                            writer.WriteLine(e.StackTrace.ToString());
                            writer.Close();
                            // Closing the writer also closes the stream. Clearing the reference
                            // keeps the finally block from closing it a second time.
                            logStream = null;
                        }
                    }
                }
            }
            finally
            {
                if (logStream != null)
                {
                    logStream.Close();
                }
            }
        }

        private delegate bool SetStructureContentsCallback(byte[] theContents, string format);
    }
}
