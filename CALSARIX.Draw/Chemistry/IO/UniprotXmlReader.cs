/*
 * Reads a UniProt protein entry from XML or from a flat file and returns it as a Molecule, with a
 * UniprotErrorCodes value reporting the outcome. The XML path first runs the file through a reader
 * built on an embedded schema, then streams nodes into a UniprotHandler and builds the molecule
 * from the handler's sequence. The flat-file path passes a fresh handler to UniprotFlatFileParser.
 * MolByteArrayReader is a line-oriented parser over a byte buffer. It keeps an absolute line
 * start, a line length and a parse position relative to that line, and serves fixed-column and
 * free-form integer, real and string fields.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Collections;
using System.Xml;
using System.Reflection;
using CALSARIX.Draw.Chemistry.IO;
using System.ComponentModel;
namespace CALSARIX.Draw.Chemistry.IO
{
    /// <summary>
    /// Exception raised by UniprotXmlReader.Parse when the handler ends with no usable sequence or
    /// reports an error; its message is the handler's ErrorMsg.
    /// </summary>
    [EditorBrowsable(EditorBrowsableState.Never)]
    public class UniprotException : Exception
    {
        [EditorBrowsable(EditorBrowsableState.Never)]
        public UniprotException(string message) : base(message)
		{
		}
    }


    /// <summary>
    /// Static entry points that turn a UniProt XML file into a Molecule by driving a UniprotHandler
    /// from XmlTextReader events.
    /// </summary>
    public class UniprotXmlReader
    {
        /// <summary>
        /// Validates before parsing, so Parse only runs on a file the validator accepted; a
        /// rejected file returns InvalidFormat and leaves retMol null.
        /// </summary>
        public static UniprotErrorCodes GetSequenceFromUniprotXml(
            string   xmlPath,
            out Molecule  retMol)
        {
            // A new validator reuses the static XmlReaderSettings if an earlier instance already
            // built them.
            UniprotXmlValidator reader = new UniprotXmlValidator();
            bool valid = reader.ValidateXml(xmlPath);
            
            retMol = null;
            if (valid)
            {
                // Parse can still throw UniprotException, which is not caught here and reaches the
                // caller.
                return UniprotXmlReader.Parse(xmlPath, out retMol);
            }

            return UniprotErrorCodes.InvalidFormat;
        }
        /// <summary>
        /// Walks the document node by node, forwarding elements, end elements and text to the
        /// handler in document order. It stops early once the handler says the sequence is done or
        /// has failed. On success the handler's molecule is returned; on an XmlException the code
        /// is Unknown and retMol is null.
        /// </summary>
        public static UniprotErrorCodes Parse(string url, out Molecule retMol)
        {

            //variables
            UniprotHandler handler;

            try
            {
                //create a new UniprotHandler object              
                handler = new UniprotHandler();
                // The handler fills newSeq while events arrive, and the result check after the
                // loop reads it, so it must exist before the first event.
                handler.newSeq = new Sequence();

                //create a xml text reader
                XmlTextReader xmlReader = new XmlTextReader(url);
                // With no resolver, external entities and DTDs referenced by the document are not
                // fetched.
                xmlReader.XmlResolver = null;


                // Read returns false at end of input, so a document that never reaches the stop
                // condition is read to its end.
                while (xmlReader.Read())
                {
                    //switch based on the node type that was read
                    XmlNodeType nType = xmlReader.NodeType;

                    switch (nType)
                    {
                        case XmlNodeType.Document:
                            //call the start document method of the uniprot handler
                            handler.StartDocument();
                            break;


                        case XmlNodeType.Element:
                            //element node, build the required objects

                            //strings to store node's namespace, name and prefix
                            string ns = xmlReader.NamespaceURI;
                            // Namespace and names are captured before the attribute loop, because
                            // MoveToAttribute repositions the reader and Name would then return an
                            // attribute's name.
                            string name = xmlReader.Name;
                            string localName = xmlReader.LocalName;                           

                            //We will store the node's attributes in a Dictionary
                            Hashtable h = new Hashtable();
                            //See if the node has attributes
                            if (xmlReader.HasAttributes)
                            {
                                //grab one attribute at a time and store it in the 
                                //Dictionary
                                for (int i = 0; i < xmlReader.AttributeCount; i++)
                                {
                                    //moving on to the attribute
                                    xmlReader.MoveToAttribute(i);
                                    // Attributes are keyed by qualified name; Hashtable.Add throws
                                    // on a repeated key.
                                    h.Add(xmlReader.Name, xmlReader.Value);

                                }
                            }

                            //load the indent based on the depth of the node
                            handler.IndentLevel = xmlReader.Depth;

                            //Call the start element method of the uniprot handler
                            handler.StartElement(ns, localName, name, h);

                            break;


                        // The end element's qualified Name is passed as both the local and the
                        // qualified name.
                        case XmlNodeType.EndElement:
                            //call the end element method of the uniprot handler
                            handler.EndElement(xmlReader.NamespaceURI, xmlReader.Name, xmlReader.Name);
                            break;


                        // The whole text node is passed at once, with start 0 and its full length.
                        case XmlNodeType.Text:
                            //call the characters method of the uniprot handler
                            handler.Characters(xmlReader.Value, 0, xmlReader.Value.Length);
                            break;



                    }

                    //test to see if this was the last Node
					 if (xmlReader.NodeType == XmlNodeType.EndElement && handler.parserState == UniprotHandler.ParserStatesEnum.SEQUENCE ||
						 handler.encounteredError)
					 {
						 // Reading stops after the first end element seen while the handler is in
						 // the SEQUENCE state, or as soon as the handler flags an error, so later
						 // content is never read.
						 break;
					 }

                }

                xmlReader.Close();
                // A result needs a non-null sequence with at least one entry and no handler error;
                // anything else takes the exception path below.
                if (handler.newSeq != null && handler.newSeq.SequenceList.Count > 0 && !handler.encounteredError)
                {
                    // The sequence is initialized before GetMolecule so the molecule is built from
                    // the completed sequence.
                    handler.newSeq.Initialize();
                    retMol = handler.GetMolecule();

                    // Clearing the handler's references after taking the molecule leaves the
                    // returned Molecule as the only holder of the parsed result.
                    handler.newSeq = null;
                    handler.CheshireMol = null;

                    return UniprotErrorCodes.Success;
                }
                else
                {
                    retMol = null;
                    handler.newSeq = null;
                    handler.CheshireMol = null;
                    // UniprotException is not an XmlException, so this catch does not stop it and
                    // it propagates out of Parse.
                    throw new UniprotException(handler.ErrorMsg);
                }
            }
            catch (System.Xml.XmlException e)
            {
                // Malformed XML is reported to the console only; the caller sees just the Unknown
                // code.
                Console.WriteLine(e.Message);
                retMol = null;
                return UniprotErrorCodes.Unknown;
            }
        }

    }

    /// <summary>
    /// Entry points for UniProt flat-file input, from a path or from an open stream, each with its
    /// own handler and parser.
    /// </summary>
    public  class UniprotFlatFileReader
    {
        public static UniprotErrorCodes GetSequenceFromUniprotFlatFile(string flatFilePath,
                                             out Molecule retMol)
        {
            retMol = null;
            
            UniprotHandler handler = new UniprotHandler();
            UniprotFlatFileParser parser = new UniprotFlatFileParser();
            // retMol is reset above so it stays null if the parser returns without setting it.
            return parser.Parse(flatFilePath, handler, out retMol);
        }

        /// <summary>
        /// The stream is read through a StreamReader, and closing that reader also closes the
        /// caller's stream.
        /// </summary>
        public static UniprotErrorCodes GetSequenceFromUniprotFlatStream(System.IO.Stream stream,
                                                           out Molecule retMol)
        {
            retMol = null;
            
            UniprotHandler handler = new UniprotHandler();
            UniprotFlatFileParser parser = new UniprotFlatFileParser();
            System.IO.StreamReader sr = new System.IO.StreamReader(stream);
            UniprotErrorCodes code = parser.Parse(sr, handler, out retMol);
            // The code from Parse is kept and returned after the reader is closed.
            sr.Close();
            return code;
        }
    }



    /// <summary>
    /// Checks a UniProt XML file against the schema embedded as a manifest resource.
    /// </summary>
    internal class UniprotXmlValidator
    {
        /// <summary>
        /// Shared by all instances and built once, by the first constructor call that finds it
        /// null.
        /// </summary>
        static System.Xml.XmlReaderSettings Settings;

        /// <summary>
        /// Builds the schema-validating settings: the schema set is attached first, then filled
        /// from the embedded xsd, then the validation callback is registered.
        /// </summary>
        public UniprotXmlValidator()
        {
            if (Settings == null)
            {
                Settings = new System.Xml.XmlReaderSettings();
                Settings.ValidationType = System.Xml.ValidationType.Schema;

                // This is where you specify which schema or schemas with which you 
                // want to validate your xml documents.
                System.Xml.Schema.XmlSchemaSet schemaSet = new System.Xml.Schema.XmlSchemaSet();
                // The set is attached before the schema is added, so later additions to schemaSet
                // are visible through Settings.
                Settings.Schemas = schemaSet;

                // In this case, I am going to use the same xsd for any document
                // To specify multiple xsd's, create more entries like thise below.
                // I am defining and XmlSchema object to add to my XmlSchemaSet
                System.Xml.Schema.XmlSchema schema = System.Xml.Schema.XmlSchema.Read(GetXsd("CALSARIX.Draw.Foundation.Chemistry.IO.uniprot.xsd"), null);

                // Adding our schema to our XMLSchemaSet
                schemaSet.Add(schema);

                // Setting up our delegate
                Settings.ValidationEventHandler += new System.Xml.Schema.ValidationEventHandler(ValidationEventHandler);
            }
        }

        /// <summary>
        /// Reads the whole file through a reader created with the shared Settings; only an
        /// XmlException raised while reading marks it as failed.
        /// </summary>
        public bool ValidateXml(string xmlFilename)
        {
            System.Xml.XmlReader XmlFile = System.Xml.XmlReader.Create(xmlFilename, Settings);
            bool Failure = false;

            try
            {
                // The empty body makes the loop a plain read to the end of the document, so every
                // node passes through the validating reader.
                do
                {
                }
                while (XmlFile.Read());
            }
            catch (System.Xml.XmlException e)
            {
                Console.WriteLine(e.Message);
                Failure = true;
            }
            finally
            {
                XmlFile.Close();
            }
            // The reader is closed in finally whether reading finished or threw.
            return !Failure;
        }

        void ValidationEventHandler(object sender, System.Xml.Schema.ValidationEventArgs args)
        {
        }

        /// <summary>
        /// Opens the named manifest resource from the executing assembly, or returns null when
        /// there is no assembly.
        /// </summary>
        public static System.IO.Stream GetXsd(string s)
        {
            System.Reflection.Assembly theAssembly = Assembly.GetExecutingAssembly();
            if (theAssembly != null)
            {
                return theAssembly.GetManifestResourceStream(s);
            }

            return null;
        }
    }

    /// <summary>
    /// Line reader over a byte array. Each line is found by scanning for CR, LF or CRLF. Fields are
    /// decoded straight from bytes, using fixed columns or a free-form cursor that can continue
    /// onto the next line when a line ends with the wrap character.
    /// </summary>
    [EditorBrowsable(EditorBrowsableState.Never)]
    public class MolByteArrayReader : MolGenericArrayReader
    {
        /// <summary>
        /// The source bytes; one byte is read as one character throughout.
        /// </summary>
        protected internal byte[]        cbuf;
        /// <summary>
        /// Exclusive end index into cbuf; scanning never goes past it.
        /// </summary>
        protected internal int           cbufLen;
        /// <summary>
        /// Absolute index in cbuf where the current line starts.
        /// </summary>
        protected internal int           curLineOffset;
        /// <summary>
        /// Current line length plus its terminator (1 for CR or LF, 2 for CRLF); adding it to
        /// curLineOffset gives the next line's start.
        /// </summary>
        protected internal int           curLineLenWithEOLs;
        /// <summary>
        /// Free-form cursor, relative to curLineOffset; the free-form parsers advance it past each
        /// field they read.
        /// </summary>
        protected internal int           curLineParsePos;
        /// <summary>
        /// Non-zero only when the current line ends with the wrap character; it is then the column
        /// where parsing resumes on the next line.
        /// </summary>
        protected internal int           iLineWrapOffset;
        /// <summary>
        /// Absolute start of the data as passed to SetNewByteArray; ToString decodes from here.
        /// </summary>
        protected internal int           baseOffset;
        /// <summary>
        /// Offset and length as passed to SetNewByteArray; ByteOrderDataInputStream starts its
        /// stream at origOffset.
        /// </summary>
        internal                  int           origOffset;
        internal                  int           origLength;
        internal const byte CR          = 13;
        internal const byte LF          = 10;
        internal const byte SPACE       = 32;
        internal const byte TAB         = 9;
        internal static byte QUOTE       = 34;
        internal static byte MINUS       = 45;
        internal static byte ZERO        = 48;
        internal static byte NINE        = 57;
        internal static byte PERIOD      = 46;
        internal static byte LEFT_PAREN  = 40;
        internal static byte RIGHT_PAREN = 41;
        internal static byte EQUALS      = 61;
        
        /// <summary>
        /// Scratch buffer reused by the string parsers; its length is reset to 0 before each use.
        /// </summary>
        protected internal System.Text.StringBuilder readLineStrBuf;

        public MolByteArrayReader() : base()
        {
            readLineStrBuf = new System.Text.StringBuilder(80);
        }
        
        /// <summary>
        /// Binary view of the buffer from origOffset up to cbufLen, decoding characters as UTF-16;
        /// null when no buffer is set or the stream cannot be built, and creation errors are
        /// logged.
        /// </summary>
        public virtual System.IO.BinaryReader ByteOrderDataInputStream
        {
            get
            {
                System.IO.BinaryReader returnStream;
                
                if (cbuf != null)
                {
                    try
                    {
                        // The stream length is cbufLen minus origOffset, so the view ends where
                        // line scanning ends.
                        returnStream = new System.IO.BinaryReader(new System.IO.MemoryStream(cbuf, origOffset, cbufLen - origOffset),
                                                                  new System.Text.UnicodeEncoding());
                    }
                    catch (System.Exception e)
                    {
                        CALSARIX.Draw.Utils.Log.Error(e);
                        returnStream = null;
                    }
                }
                else
                {
                    return null;
                }
                return returnStream;
            }
            
        }
        
        /// <summary>
        /// Every byte is widened to a char of the same code, then the current line's CurLineLen
        /// characters are taken from curLineOffset.
        /// </summary>
        public override string CurLineAsString
        {
            get
            {
                char[] tchar = new char[cbuf.Length];
                cbuf.CopyTo(tchar, 0);
                return new string(tchar, curLineOffset, CurLineLen);
            }
            
        }
        
        /// <summary>
        /// The value is relative to the current line's start, the same base the free-form parsers
        /// use.
        /// </summary>
        public override int FreeFormParseOffset
        {
            set
            {
                curLineParsePos = value;
            }
        }

        /// <summary>
        /// Decodes from baseOffset to cbufLen as ASCII, including line terminators.
        /// </summary>
        public override string ToString()
        {
            return System.Text.Encoding.ASCII.GetString(cbuf, baseOffset, cbufLen - baseOffset);
        }

        /// <summary>
        /// Compares the last byte of the current line with wrapChar. On a match it records the skip
        /// amount that the free-form parsers use to resume on the next line, otherwise it clears
        /// it.
        /// </summary>
        protected internal override  void CheckForLineWrapChar(char wrapChar)
        {
            if (cbuf[curLineOffset + CurLineLen - 1] == (byte) wrapChar)
            {
                iLineWrapOffset = WrapSkipAmount;
                return ;
            }
            iLineWrapOffset = 0;
        }

        public override void ResetFreeFormParsePos()
        {
            curLineParsePos = baseOffset;
        }
        
        /// <summary>
        /// Resets all line state for a new buffer. A length of 0 means read to the end of the
        /// array, otherwise scanning stops at offset + length; for example offset 10 and length 20
        /// give cbufLen 30.
        /// </summary>
        public virtual void SetNewByteArray(byte[] newcb, int offset, int length)
        {
            origOffset = offset;
            origLength = length;
            cbuf = newcb;
            curLineOffset = baseOffset = offset;
            CurLineLen = 0;
            curLineLenWithEOLs = 0;
            // With length 0 the limit is cbuf.Length whatever the offset.
            if (length == 0)
            {
                cbufLen = cbuf.Length;
            }
            else
            {
                cbufLen = offset + length;
            }
            curLineParsePos = 0;
            iLineWrapOffset = 0;
            LineWrapChar = '\x0000';
        }

        /// <summary>
        /// Drops the buffer and zeroes all positions, so a new SetNewByteArray is needed before
        /// reading again.
        /// </summary>
        public override void Close()
        {
            cbuf = null;
            curLineOffset = baseOffset = 0;
            CurLineLen = 0;
            curLineLenWithEOLs = 0;
            cbufLen = 0;
            curLineParsePos = 0;
            iLineWrapOffset = 0;
            LineWrapChar = '\x0000';
        }
        
        /// <summary>
        /// Moves past the current line and its terminator, then measures the next line up to the
        /// first CR or LF. It returns false once the new line start has reached cbufLen.
        /// </summary>
        public override bool AdvanceToNextLine()
        {
            int i;
            byte[] aByteArray;
            int c;
            bool found, crFound;
            byte b;
            aByteArray = cbuf;
            c = cbufLen;
            
            curLineParsePos = 0;
            
            // On the first call after SetNewByteArray curLineLenWithEOLs is 0, so the first line
            // starts at the buffer offset.
            curLineOffset += curLineLenWithEOLs;
            found = false;
            
            crFound = false;
            // Stops at the first CR or LF, with i just past it; a CR is not checked for a
            // following LF yet.
            for (i = curLineOffset; i < c; )
            {
                b = aByteArray[i++];
                if (b == LF)
                {
                    found = true;
                    break;
                }
                
                if (b == CR)
                {
                    found = true;
                    crFound = true;
                    break;
                }
            }
            // i already points past the terminator, hence the -1; when the buffer ends without a
            // terminator, there is none to subtract.
            CurLineLen = found ? i - curLineOffset - 1 : i - curLineOffset;
            // A CR followed by LF is one terminator. For "AB\r\nCD" from offset 0, CurLineLen is
            // 2, i moves from 3 to 4, and the next line starts at 4.
            if (found && crFound)
            {
                if (i < c)
                {
                    if (aByteArray[i] == LF)
                    {
                        i++;
                    }
                }
            }
            // This length includes the terminator bytes and is what the next call adds to
            // curLineOffset.
            curLineLenWithEOLs = i - curLineOffset;
            if (LineWrapChar != 0)
            {
                CheckForLineWrapChar(LineWrapChar);
            }
            // A final line with no terminator is still reported as available; the call after it
            // returns false.
            return (curLineOffset < c);
         }
        /// <summary>
        /// Substring of the current line, with len cut back to the line end; for CurLineLen 5,
        /// offset 3 and len 10 it returns 2 characters. An offset at or past the line end gives an
        /// empty string.
        /// </summary>
        public override string GetCurLineSubString(int offset, int len)
        {
            if (offset < CurLineLen)
            {
                // Clamping here keeps the substring from running into the terminator or the next
                // line.
                if (offset + len > CurLineLen)
                {
                    len = CurLineLen - offset;
                }
                char[] tchar = new char[cbuf.Length];
                cbuf.CopyTo(tchar, 0);
                return new string(tchar, curLineOffset + offset, len);
            }
            return string.Empty;
        }

        public override string GetCurLineSubString(int offset)
        {
            if (offset < CurLineLen)
            {
                int l = CurLineLen - offset;
                char[] tchar = new char[cbuf.Length];
                cbuf.CopyTo(tchar, 0);
                return new string(tchar, curLineOffset + offset, l);
            }
            return string.Empty;
        }

        /// <summary>
        /// Same as the two-argument form with a default of 0.
        /// </summary>
        public override int FastMolfile3Int(int start)
        {
            return FastMolfile3Int(start, 0);
        }

        /// <summary>
        /// Decodes a right-justified 3-column integer at start. Each byte is turned into its digit
        /// value by subtracting ZERO, so a minus sign gives -3 (45 - 48) and a space gives -16 (32
        /// - 48). For example " -5" gives t0 -16, t1 -3 and t2 5, so the result is -5, and "123"
        /// gives 123.
        /// </summary>
        public override int FastMolfile3Int(int start, int defaultvalue)
        {
            // A field that runs past the line end returns 0, not defaultvalue.
            if ((start + 3) > CurLineLen)
            {
                return 0;
            }
            else
            {
                byte[] aByteArray = cbuf;
                int i, t0, t1, t2;
                
                start += curLineOffset;
                
                t0 = (aByteArray[start++] - ZERO);
                t1 = (aByteArray[start++] - ZERO);
                t2 = (aByteArray[start++] - ZERO);
                
                // The first of the three columns that holds a digit or a minus sign decides how
                // many columns make up the number.
                if (t0 >= 0)
                {
                    i = t0 * 100 + t1 * 10 + t2;
                }
                else if (t0 == -3)
                {
                    i = - (t1 * 10 + t2);
                }
                else if (t1 >= 0)
                {
                    i = t1 * 10 + t2;
                }
                else if (t1 == -3)
                {
                    i = -t2;
                }
                else if (t2 == -16)
                {
                    // Three spaces reach this branch, so an all-blank field returns defaultvalue.
                    return defaultvalue;
                }
                else
                {
                    i = t2;
                }
                return i;
            }
        }
        
        /// <summary>
        /// Fixed-column integer: digits accumulate left to right, a minus anywhere in the field
        /// makes the result negative, and any other byte is skipped. "  -42" gives -42 and " 4 2"
        /// gives 42.
        /// </summary>
        public override int ParseInteger(int start, int len)
        {
            int iRet = 0;
            int t;
            bool neg = false;
            
            if ((start + len) > CurLineLen)
            {
                return 0;
            }
            
            byte[] aByteArray = cbuf;
            
            start += curLineOffset;
            
            // len counts down to 0, so exactly len bytes are read from the start of the field.
            while ((len--) > 0)
            {
                t = aByteArray[start++] - ZERO;
                if ((t >= 0) && (t <= 9))
                {
                    iRet = 10 * iRet + t;
                }
                else if (t == -3)
                {
                    /* it's a - sign */
                    neg = true;
                }
            }
            
            if (!neg)
            {
                return iRet;
            }
            else
            {
                return - iRet;
            }
        }

        /// <summary>
        /// Decodes a 10-column number with four decimals, expecting the point at column 5. For "
        /// 12.3456", columns 0-4 give -16, -16, -16, 1, 2 and dec is 0.3456. The first digit is
        /// found at column 3, so the result is 1*10 + 2 + 0.3456 = 12.3456. A field past the line
        /// end returns 0.0.
        /// </summary>
        public override double Parse10dot4Double(int start)
        {
            bool neg = false;
            
            if ((start + 10) > CurLineLen)
            {
                return 0.0;
            }
            
            byte[] aByteArray = cbuf;
            
            start += curLineOffset;

            // If the point is not at column 5, the ten bytes go to double.Parse with the invariant
            // culture, and text that fails to parse gives 0.0.
            if (aByteArray[start + 5] != (byte) '.')
            {
                //no decimal at predicted position, fallback to doing this the slow
                //easier way
                
                double retVal = 0.0;
                
                try
                {
                    retVal = double.Parse(System.Text.Encoding.ASCII.GetString(aByteArray, start, 10),
                                          System.Globalization.NumberStyles.Float,
                                          System.Globalization.CultureInfo.InvariantCulture.NumberFormat);
                }
                catch (System.Exception)
                {
                }
                
                return retVal;
            }
            
            int i1 = aByteArray[start++] - ZERO;
            int i2 = aByteArray[start++] - ZERO;
            int i3 = aByteArray[start++] - ZERO;
            int i4 = aByteArray[start++] - ZERO;
            int i5 = aByteArray[start++] - ZERO;

            start++; /* decimal has already been checked */

            int i6 = aByteArray[start++] - ZERO;
            int i7 = aByteArray[start++] - ZERO;
            int i8 = aByteArray[start++] - ZERO;
            int i9 = aByteArray[start] - ZERO;

            // The four digits after the point, scaled down by 0.0001; 3456 becomes 0.3456.
            double dec = ((i6 * 1000) + (i7 * 100) + (i8 * 10) + i9) * 0.0001;

            /* 01234567890 */
            if (i1 >= 0)
            {
                return ((i1 * 10000) + (i2 * 1000) + (i3 * 100) + (i4 * 10) + i5) + dec;
            }
            else if (i1 == -3)
            {
                neg = true;
            }
            // Each later step checks one column further right. A minus sign sets neg and the next
            // column holding a digit fixes the magnitude, so "  -12.3456" gives -(12 + 0.3456).
            if (i2 >= 0)
            {
                if (neg)
                {
                    return - ((i2 * 1000) + (i3 * 100) + (i4 * 10) + i5 + dec);
                }
                else
                {
                    return ((i2 * 1000) + (i3 * 100) + (i4 * 10) + i5) + dec;
                }
            }
            else if (i2 == -3)
            {
                neg = true;
            }
            if (i3 >= 0)
            {
                if (neg)
                {
                    return - ((i3 * 100) + (i4 * 10) + i5 + dec);
                }
                else
                {
                    return ((i3 * 100) + (i4 * 10) + i5) + dec;
                }
            }
            else if (i3 == -3)
            {
                neg = true;
            }
            if (i4 >= 0)
            {
                if (neg)
                {
                    return - ((i4 * 10) + i5 + dec);
                }
                else
                {
                    return ((i4 * 10) + i5) + dec;
                }
            }
            else if (i4 == -3)
            {
                neg = true;
            }
            if (i5 >= 0)
            {
                if (neg)
                {
                    return - (i5 + dec);
                }
                else
                {
                    return (i5) + dec;
                }
            }
            else if (i5 == -3)
            {
                neg = true;
            }
            // When none of columns 0-4 holds a digit, only the fractional part is returned,
            // negated if a minus sign was seen.
            if (neg)
            {
                return -dec;
            }
            else
            {
                return dec;
            }
        }
        
        // now it's ok to eat newlines, because we'll set curLineOffset
        protected internal override bool EatLeadingSpace()
        {
            // Moves the cursor to the next byte that is not a space or tab. When wrapping is
            // active, a wrap character in the line's last column is also skipped and the cursor
            // goes on at column iLineWrapOffset of the next line. It returns false when the line
            // ends without wrapping.
            byte b;
            bool done = false;
            int eol = curLineOffset + CurLineLen;
            int startSub = curLineParsePos;
            byte[] aByteArray = cbuf;
            
            startSub += curLineOffset;
            while (!done)
            {
                b = aByteArray[startSub];
                if ((b == SPACE) || (b == TAB))
                {
                    startSub++;
                }
                else
                {
                    // A wrap character counts as blank only in the last column of a line that is
                    // marked for wrapping.
                    if (iLineWrapOffset > 0)
                    {
                        if ((startSub == (eol - 1)) && (b == LineWrapChar))
                        {
                            startSub++;
                        }
                        else
                        {
                            done = true;
                        }
                    }
                    else
                    {
                        done = true;
                    }
                }
                
                // now check for overrun and/or more lines (in case of line-wrap)
                if (startSub >= eol)
                {
                    // Continuing onto the next line resets eol and the cursor, because both are
                    // absolute indexes tied to the line that just ended.
                    if (iLineWrapOffset > 0)
                    {
                        int offset = iLineWrapOffset;
                        AdvanceToNextLine();
                        curLineParsePos = offset;
                        eol = curLineOffset + CurLineLen;
                        startSub = curLineParsePos + curLineOffset;
                    }
                    else
                    {
                        return false;
                    }
                }
            }
            curLineParsePos = startSub - curLineOffset;
            return true;
        }

        /// <summary>
        /// Reads an optionally signed decimal integer at the cursor and leaves the cursor on the
        /// first byte that ends it. A line with nothing but blanks left returns 0.
        /// </summary>
        public override int ParseFreeFormInteger()
        {
            int iRtn = 0;
            byte b;
            bool neg = false;
            bool done = false;

            if (!EatLeadingSpace())
            {
                return 0;
            }
            
            int eol = curLineOffset + CurLineLen;
            int startSub = curLineParsePos;
            byte[] aByteArray = cbuf;
            
            startSub += curLineOffset;

            done = false;
            while (!done)
            {
                b = aByteArray[startSub++];
                if ((b >= ZERO) && (b <= NINE))
                {
                    iRtn = 10 * iRtn + (b - ZERO);
                }
                else if (b == MINUS)
                {
                    // In a wrapping line a minus in the last column is the wrap marker and does
                    // not set the sign; anywhere else a minus makes the result negative, even
                    // between digits.
                    if (iLineWrapOffset > 0)
                    {
                        if ((startSub != (eol - 1)) || (b != LineWrapChar))
                        {
                            neg = true;
                        }
                    }
                    else
                    {
                        neg = true;
                    }
                }
                else
                {
                    done = true;
                    // Steps back so the byte that ended the number is read again by the next parse
                    // call.
                    startSub--;
                }
                
                // now check for overrun and/or more lines (in case of line-wrap)
                if (startSub >= eol)
                {
                    if (iLineWrapOffset > 0)
                    {
                        int offset = iLineWrapOffset;
                        AdvanceToNextLine();
                        curLineParsePos = offset;
                        eol = curLineOffset + CurLineLen;
                        startSub = curLineParsePos + curLineOffset;
                    }
                    else
                    {
                        done = true;
                    }
                }
            }
            // The cursor is stored relative to the current line, which may be a later line if the
            // number ran across a wrap.
            curLineParsePos = startSub - curLineOffset;
            if (!neg)
            {
                return iRtn;
            }
            else
            {
                return - iRtn;
            }
        }
        
        /// <summary>
        /// Reads a decimal number with an optional minus and point. All digits go into one integer
        /// value, which is then divided by ten for each digit after the point. For "-12.50 ", dRtn
        /// becomes 1250, the point is at index 3 and the cursor stops at 6, so the result is
        /// 1250/100 negated, -12.5.
        /// </summary>
        public override double ParseFreeFormReal()
        {
            double dRtn = 0.0;
            byte b;
            bool neg = false;
            bool done = false;
            int posOfDot = 0;
            
            if (!EatLeadingSpace())
            {
                return 0.0;
            }
            
            int eol = curLineOffset + CurLineLen;
            int startSub = curLineParsePos;
            byte[] aByteArray = cbuf;
            
            startSub += curLineOffset;

            done = false;
            while (!done)
            {
                b = aByteArray[startSub++];
                if ((b >= ZERO) && (b <= NINE))
                {
                    dRtn = 10.0 * dRtn + (b - ZERO);
                }
                else if (b == MINUS)
                {
                    if (iLineWrapOffset > 0)
                    {
                        if ((startSub != (eol - 1)) || (b != LineWrapChar))
                        {
                            neg = true;
                        }
                    }
                    else
                    {
                        neg = true;
                    }
                }
                else if (b == PERIOD)
                {
                    // Records the point's absolute index; it is compared with the final cursor to
                    // count the fractional digits.
                    posOfDot = startSub - 1;
                }
                else
                {
                    done = true;
                    startSub--;
                }
                
                // now check for overrun and/or more lines (in case of line-wrap)
                if (startSub >= eol)
                {
                    if (iLineWrapOffset > 0)
                    {
                        int offset = iLineWrapOffset;
                        AdvanceToNextLine();
                        curLineParsePos = offset;
                        eol = curLineOffset + CurLineLen;
                        startSub = curLineParsePos + curLineOffset;
                    }
                    else
                    {
                        done = true;
                    }
                }
            }
            // posOfDot is 0 when no point was read, and then no scaling is applied.
            if (posOfDot != 0)
            {
                // The cursor has been stepped back onto the terminator, so the count covers only
                // the digits after the point.
                int digitsAfterDot = startSub - posOfDot - 1;
                
                if (digitsAfterDot > 0)
                {
                    if (digitsAfterDot == 1)
                    {
                        dRtn = dRtn / 10.0;
                    }
                    else if (digitsAfterDot == 2)
                    {
                        dRtn = dRtn / 100.0;
                    }
                    else if (digitsAfterDot == 3)
                    {
                        dRtn = dRtn / 1000.0;
                    }
                    else if (digitsAfterDot == 4)
                    {
                        dRtn = dRtn / 10000.0;
                    }
                    else if (digitsAfterDot == 5)
                    {
                        dRtn = dRtn / 100000.0;
                    }
                    else if (digitsAfterDot == 6)
                    {
                        dRtn = dRtn / 1000000.0;
                    }
                    else if (digitsAfterDot == 7)
                    {
                        dRtn = dRtn / 10000000.0;
                    }
                    else
                    {
                        // More than seven fractional digits are divided by 10^7 first and then by
                        // 10 once per extra digit.
                        dRtn = dRtn / 10000000.0;
                        
                        for (int i = 0; i < (digitsAfterDot - 7); i++)
                        {
                            dRtn = dRtn / 10.0;
                        }
                    }
                }
            }
            
            curLineParsePos = startSub - curLineOffset;
            if (!neg)
            {
                return dRtn;
            }
            else
            {
                return - dRtn;
            }
        }
        
        /// <summary>
        /// Reads the next token at the cursor: a quoted string, a single parenthesis, or a run of
        /// bytes ended by a blank, a parenthesis or, in some cases, '='. iseof is true only when
        /// nothing but blanks remains.
        /// </summary>
        public override string ParseFreeFormString(bool bNotKeywordValuePair, out bool iseof)
        {
            byte b;
            bool done = false;
            byte quoteChar = 0;
            
            if (!EatLeadingSpace())
            {
                iseof = true;
                return string.Empty;
            }
            
            iseof = false;
            
            int eol = curLineOffset + CurLineLen;
            
            // Cleared on every call, so it holds a keyword only if this call read a KEYWORD=VALUE
            // pair.
            LastKeyWordParsed = null;
            System.Text.StringBuilder word = readLineStrBuf;
            word.Length = 0;
            
            int startSub = curLineParsePos;
            byte[] aByteArray = cbuf;
            
            startSub += curLineOffset;

            done = false;
            while (!done)
            {
                b = aByteArray[startSub++];
                if (b == QUOTE)
                {
                    /* is quote */
                    if (quoteChar == QUOTE)
                    {
                        /* inside a quoted string */
                        if (aByteArray[startSub] == QUOTE)
                        {
                            /* doubled quotes -> single quote */
                            word.Append('"');
                        }
                        else
                        {
                            // A quote that is not followed at once by another quote ends the
                            // quoted string, and the closing quote is not stored.
                            done = true;
                        }
                    }
                    else if (quoteChar == 0)
                    {
                        /* start of this string */
                        quoteChar = QUOTE;
                    }
                    else
                    {
                        // This branch appends a quote byte when quoteChar is neither 0 nor QUOTE.
                        word.Append((char) b);
                    }
                }
                /* not a quote */
                else
                {
                    // Outside quotes a parenthesis is its own token: it is returned alone if
                    // nothing was collected yet, otherwise it ends the current token.
                    if ((quoteChar == 0) && ((b == LEFT_PAREN) || (b == RIGHT_PAREN)))
                    {
                        if (word.Length == 0)
                        {
                            word.Append((char) b);
                        }
                        else
                        {
                            // Steps back so the parenthesis is returned by the next call.
                            startSub--;
                        }
                        done = true;
                    }
                    else if ((quoteChar == 0) && (b == EQUALS))
                    {
                        // With bNotKeywordValuePair set, '=' ends the token and is left for the
                        // next call; otherwise the text before it becomes the keyword.
                        if (bNotKeywordValuePair)
                        {
                            done = true;
                            startSub--;
                        }
                        else
                        {
                            /* x = 4 or KEYWORD=VALUE */
                            LastKeyWordParsed = word.ToString().ToUpper();
                            // The keyword is stored in upper case and the buffer is cleared, so
                            // the same call goes on to collect and return the value after '=' and
                            // any blanks.
                            word.Length = 0;
                            curLineParsePos = startSub - curLineOffset;
                            if (!EatLeadingSpace())
                            {
                                return string.Empty;
                            }
                            eol = curLineOffset + CurLineLen;
                            startSub = curLineParsePos + curLineOffset;
                        }
                    }
                    else if ((quoteChar == 0) && ((b == SPACE) || (b == TAB)))
                    {
                        // An unquoted blank ends the token; the cursor is left just past it.
                        done = true;
                    }
                    else
                    {
                        /* if this is the last char and it's our linewrap character and
                      * this is a linewrap capable reader..skip just appending this char */
                        if (iLineWrapOffset > 0)
                        {
                            // In a wrapping line the wrap character in the last column is not
                            // added to the token.
                            if ((startSub != (eol - 1)) || (b != LineWrapChar))
                            {
                                word.Append((char) b);
                            }
                        }
                        else
                        {
                            word.Append((char) b);
                        }
                    }
                }
                // now check for overrun and/or more lines (in case of line-wrap)
                if (startSub >= eol)
                {
                    // A token that reaches the line end continues on the next line only when
                    // wrapping is active; otherwise the line end ends the token.
                    if (iLineWrapOffset > 0)
                    {
                        int offset = iLineWrapOffset;
                        AdvanceToNextLine();
                        curLineParsePos = offset;
                        eol = curLineOffset + CurLineLen;
                        startSub = curLineParsePos + curLineOffset;
                    }
                    else
                    {
                        done = true;
                    }

                }
            }
            curLineParsePos = startSub - curLineOffset;
            return word.ToString();
        }
        /// <summary>
        /// Reads exactly numCharsToRead bytes at the cursor and compares them with
        /// internStrToMatch, case-sensitively. The cursor moves past them only on a match.
        /// </summary>
        public override bool ParseFixedLengthStringAndCheck(int numCharsToRead, string internStrToMatch)
        {
            byte b;
            
            int eol = curLineOffset + CurLineLen;
            LastKeyWordParsed = null;
            System.Text.StringBuilder word = readLineStrBuf;
            word.Length = 0;
            int startSub = curLineParsePos;
            byte[] aByteArray = cbuf;

            startSub += curLineOffset;

            while ((numCharsToRead--) > 0)
            {
                // If the line ends before all bytes are read, the result is false and the cursor
                // stays put.
                if (startSub >= eol)
                {
                    return false;
                }
                b = aByteArray[startSub];
                startSub++;
                word.Append((char) b);
            }
            // The comparison uses string equality on the collected characters, each byte widened
            // to one char.
            bool ret = word.ToString() == internStrToMatch;
            // On a mismatch the cursor is left where it was, so the caller can try another string
            // at the same place.
            if (ret)
            {
                curLineParsePos = startSub - curLineOffset;
            }
            return ret;
        }
    }
}
