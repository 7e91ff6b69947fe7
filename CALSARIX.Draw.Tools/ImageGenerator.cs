/*
 * Converts chemical structure files into raster images from the command line. Main parses flags
 * into local settings and validates them, fills in a default image size, and builds one
 * HeadlessRenderer whose preferences come from an optional XML file and then from the colour
 * flags. That renderer and one MoleculeIO are passed to ConvertFile for the single -i file, or for
 * each non-empty line of the -l list file. ConvertFile reads the molecule, paints it, and writes
 * the image, either directly in the chosen format or, for TIFF Group 4, after a per-pixel
 * conversion to 1 bit per pixel done by SetIndexedPixel.
 */
using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Xml;
using System.Xml.Serialization;

using CALSARIX.Draw.Utils;
using CALSARIX.Draw.Chemistry;
using CALSARIX.Draw.Chemistry.IO;
using CALSARIX.Draw.HeadlessRenderer;
using CALSARIX.Draw.Renderer.Preferences;

namespace CALSARIX.Draw.Tools {
    public class ImageGenerator {
        [STAThread]
            private static void Main(string[] args)  {
            string inputFile = null;
            string outputFormat = "bmp";
            string listFile = null;
            Color fg = Color.Empty,
                    bg = Color.Empty,
                    hl = Color.Empty;
            ImageFormat imageFormat = null;
            ImageCodecInfo tiffEncoder = null;
            EncoderParameters tiffParams = null;
            bool quiet = false;
            bool tiffgroup4 = false;
            int w = -1, h = -1;
            DisplayPreferences preferences = null;
            string preferencesName = String.Empty;
            // Any exception thrown while parsing, including a FormatException from Int32.Parse,
            // lands in the catch below, which prints the message and ends the program before
            // anything is rendered.
            try {
                int argCount = args.Length;
                if (argCount == 0) {
                    PrintUsage();
                    throw new Exception(" no parameter specified");
                }
                // Flags are matched case-insensitively, and unknown arguments are skipped without
                // a message. A flag that needs a value but is the last argument fails its n + 1 <
                // argCount test and is skipped too. A repeated flag keeps its last value.
                for (int n = 0; n < argCount; ++n) {
                    string arg = args[n];
                    string lower = arg.ToLower();
                    if (lower.Equals("-tiffgroup4")) {
                        tiffgroup4 = true;
                    } else if (lower.Equals("-i") && n + 1 < argCount) {
                        // The pre-increment consumes the value argument, so the loop's own ++n
                        // then moves past it to the next flag.
                        inputFile = args[++n];
                        if (!File.Exists(inputFile))
                            throw new Exception("input file not found");
                    } else if (lower.Equals("-f") && n + 1 < argCount) {
                        outputFormat = args[++n].ToLower();
                    } else if (lower.Equals("-l") && n + 1 < argCount) {
                        listFile = args[++n];
                        if (!File.Exists(listFile))
                            throw new Exception("list file not found");
                    } else if (lower.Equals("-w") && n + 1 < argCount) {
                        w = Int32.Parse(args[++n]);
                        if (w <= 0)
                            throw new Exception("invalid width");
                    } else if (lower.Equals("-h") && n + 1 < argCount) {
                        h = Int32.Parse(args[++n]);
                        if (h <= 0)
                            throw new Exception("invalid height");
                    } else if (lower.Equals("-fg") && n + 1 < argCount) {
                        fg = FromName(args[++n], lower);
                    }
                    else if (lower.Equals("-hl") && n + 1 < argCount) {
                        hl = FromName(args[++n], lower);
                    } else if (lower.Equals("-bg") && n + 1 < argCount) {
                        bg = FromName(args[++n], lower);
                    } else if (lower.Equals("-q")) {
                        quiet = true;
                    } else if (lower.Equals("-preferences") && n + 1 < argCount ) {
                        preferencesName = args[++n];
                    }
                }
                // When both -i and -l are given, only -i is converted.
                if (inputFile == null && listFile == null) {
                    throw new Exception("Specify an input file or a list file.");
                }
                if (outputFormat.Equals("bmp")) {
                    imageFormat = ImageFormat.Bmp;
                } else if (outputFormat.Equals("png")) {
                    imageFormat = ImageFormat.Png;
                }else if (outputFormat.Equals("gif")) {
                    imageFormat = ImageFormat.Gif;
                } else if (outputFormat.Equals("tif")) {
                    // For Group 4, imageFormat stays null and ConvertFile sees the non-null
                    // encoder, so it takes the 1-bit path and never the plain Save(format) path.
                    if (tiffgroup4) {
                        tiffParams = new EncoderParameters(1);
                        // 4 is the GDI+ EncoderValue.CompressionCCITT4 value, matching the
                        // -tiffgroup4 flag.
                        long type = 4;
                        tiffParams.Param[0] = new EncoderParameter(Encoder.Compression, type);
                        tiffEncoder = GetEncoderInfo("image/tiff");
                    } else {
                        imageFormat = ImageFormat.Tiff;
                    }
                } else {
                    throw new Exception("unsupported image format");
                }
            }
            catch (Exception x) {
                Console.WriteLine("Error: " + x.Message);
                return;
            }
            // A size of -1 means the flag was not given, because the parser rejects values of zero
            // or below. With only one side given, the other follows a 4:3 ratio using integer
            // division: -w 800 gives h = 3*800/4 = 600, and -h 300 gives w = 4*300/3 = 400. When
            // both are given, both are kept as they are.
            if (w > 0 && h == -1) {
                h = 3 * w / 4;
            } else if (w == -1 && h > 0) {
                w = 4 * h / 3;
            } else if(w < 0 && h < 0 ) {
                w = 400;
                h = 300;
            }
			HeadlessRenderer.HeadlessRenderer renderer = new HeadlessRenderer.HeadlessRenderer();
            // If loading fails, the renderer keeps the preferences it was constructed with. A
            // message is printed, but conversion still goes ahead.
            if(preferencesName != null && preferencesName.Length > 0) {
                bool loadingFailed = false;
                try {
                    preferences = LoadPreferences(preferencesName);
                    if(preferences != null) {
                        renderer.Preferences = preferences;
                    } else {
                        loadingFailed = true;
                    }
                } catch {
                    loadingFailed = true;
                }
                if(loadingFailed) {
                    Console.WriteLine("error while trying to load the preferences file. Using default preferences instead.");

                }
            }
            // Colour flags are applied after the preferences file, so they override any colours it
            // sets.
            if (fg != Color.Empty) {
                renderer.Preferences.ForeColor = fg;
            }
            if (bg != Color.Empty) {
                renderer.Preferences.BackColor = bg;
            }
            if (hl != Color.Empty) {
                renderer.Preferences.HighlightColor = hl;
            }
			// The scaling mode is set last, so it replaces whatever the preferences file
			// specified.
			renderer.Preferences.StructureScalingMode = StructureScalingMode.ScaleToStdBond;
			MoleculeIO moleculeIO = new MoleculeIO();
            if (inputFile != null) {
                ConvertFile(inputFile, outputFormat, renderer, moleculeIO, imageFormat, tiffEncoder, tiffParams, w, h, quiet);
            } else {
                bool fileWasEmpty = true;
                // Blank lines are skipped. Each listed path goes through ConvertFile, which
                // catches its own errors, so one bad entry does not stop the rest of the list.
                using (StreamReader reader = new StreamReader(listFile)) {
                    string line;
                    while ((line = reader.ReadLine()) != null) {
                        if (line.Length > 0) {
                            ConvertFile(line, outputFormat, renderer, moleculeIO, imageFormat, tiffEncoder, tiffParams, w, h, quiet);
                            fileWasEmpty = false;
                        }
                    }
                }
                if (fileWasEmpty) {
                    Console.WriteLine("File was empty.");
                }
            }
        }

        /// <summary>
        /// First tries the name as a path relative to the current directory. If that file does not
        /// exist, it tries DrawUtil.DefaultPreferencesPathString joined to the name by plain string
        /// concatenation. Returns null when neither file exists or when deserialization throws,
        /// since the empty catch swallows the exception.
        /// </summary>
        private static DisplayPreferences LoadPreferences(string name) {
            DisplayPreferences preferences = null;
            string file = name;
            if(!File.Exists(file)) {
                file = DrawUtil.DefaultPreferencesPathString + file;
            }
            if (File.Exists(file)) {
                XmlSerializer serializer = PreferenceConverter.GetXmlSerializer();

                using (FileStream reader = new FileStream(file, FileMode.Open, FileAccess.Read, FileShare.Read)) {
                    try {
                        XmlReaderSettings settings = new XmlReaderSettings();
                        // Prohibit makes the reader throw on any DTD, and a null resolver stops
                        // external resources from being fetched. Either failure ends in the empty
                        // catch, so the method returns null.
                        settings.DtdProcessing = DtdProcessing.Prohibit;
                        settings.XmlResolver = null;
                        // The editor saves indented XML; AtomColorList.ReadXml expects no whitespace nodes.
                        settings.IgnoreWhitespace = true;
                        // Locks on the serializer instance from PreferenceConverter, so
                        // Deserialize calls on that instance are serialized with any other code
                        // that locks on the same object.
                        lock (serializer) {
                            using (XmlReader xmlReader = XmlReader.Create(reader, settings)) {
                                preferences = (DisplayPreferences)serializer.Deserialize(xmlReader);
                            }
                        }
                    }
                    catch {
                    }
                }
            }
            return preferences;
        }

        /// <summary>
        /// An unknown name makes Color.FromName return a colour with alpha, red, green and blue all
        /// zero, and this check rejects that case. The ApplicationException reaches Main's catch,
        /// which prints it as an error. Named Transparent still passes, because its RGB channels
        /// are not zero.
        /// </summary>
        private static Color FromName(string s, string param) {
            Color c = Color.FromName(s);
            if (c.A == 0 && c.R == 0 && c.G == 0 && c.B == 0) {
                throw new ApplicationException("invalid color name for parameter " + param);
            }
            return c;
        }

        /// <summary>
        /// Each failure is reported on the console and the method returns, so a caller looping over
        /// a list just moves on to the next file.
        /// </summary>
        private static void ConvertFile(string filename, string extension, HeadlessRenderer.HeadlessRenderer hlr, MoleculeIO molio,
                                        ImageFormat format, ImageCodecInfo ici, EncoderParameters eps, int w, int h, bool quiet) {
            try {
                // Replaces the text after the last dot with the format name, keeping the dot; for
                // example data/a.mol with png gives data/a.png.
                string outputfile = filename.Substring(0, filename.LastIndexOf(".")+1) + extension;
                if (!File.Exists(filename)) {
                    Console.WriteLine("Input file {0} not found.", filename);
                    return;
                } else {
                    // An existing output file is overwritten unless it is read-only or is a
                    // directory; in those two cases the input is skipped with a message.
                    if (File.Exists(outputfile)) {
                        FileAttributes atts = File.GetAttributes(outputfile);
                        if ((atts & FileAttributes.ReadOnly) != 0) {
                            Console.WriteLine("Input file {0}. Output {1} is read only.", filename, outputfile);
                            return;
                        }
                        if ((atts & FileAttributes.Directory) != 0) {
                            Console.WriteLine("Input file {0}. Output {1} is a directory.", filename, outputfile);
                            return;
                        }
                    }
                }
                Molecule m = null;
                Bitmap bmp = null;
                try {
                    m = molio.ReadMolecule(filename);
                    // IsEmpty is treated as a read failure, so empty structures get the same
                    // "could not be read" message as parse exceptions.
                    if (m.IsEmpty()) {
						throw new ApplicationException("structure empty, probably because of an error while reading");
					}
					// A non-null encoder means the 1-bit TIFF path. Text is then painted without
					// smoothing, so glyph edges do not become grey pixels that the threshold below
					// would turn into the cleared bit.
					System.Drawing.Text.TextRenderingHint renderingHint = (ici != null) ? System.Drawing.Text.TextRenderingHint.SingleBitPerPixel : System.Drawing.Text.TextRenderingHint.SystemDefault;
					bmp = hlr.PaintMolecule(m, w, h, renderingHint);
                } catch {
                    Console.WriteLine("Input file {0} could not be read as a chemical structure.", filename);
                    return;
                }
                if (ici != null) {
                    // The new 1bpp bitmap is filled bit by bit through the locked buffer. The
                    // pixel loop relies on bData staying locked until UnlockBits, because
                    // SetIndexedPixel writes through its Scan0 pointer.
                    Bitmap converted = new Bitmap(bmp.Width, bmp.Height, PixelFormat.Format1bppIndexed);
                    BitmapData bData = converted.LockBits(new Rectangle(0, 0, bmp.Width, bmp.Height), ImageLockMode.ReadWrite, PixelFormat.Format1bppIndexed);
                    for (int i = 0; i < bmp.Width; i++) {
                        for (int j = 0; j < bmp.Height; j++) {
                            Color pixel = bmp.GetPixel(i, j);
                            // With a threshold of 255, only pixels whose red, green and blue are
                            // all 255 count as white. Every other colour, including light
                            // anti-aliased greys, gets the cleared bit.
                            byte threshold = 255;
                            bool isWhite = pixel.R >= threshold && pixel.G >= threshold && pixel.B >= threshold;
                            SetIndexedPixel(i, j, bData, isWhite);
                        }
                    }
                    converted.UnlockBits(bData);
                    // Saving with the codec and the compression parameter, rather than with an
                    // ImageFormat, is what produces Group 4 compression.
                    converted.Save(outputfile, ici, eps);
                } else {
                    bmp.Save(outputfile, format);
                }
                if (!quiet) {
                    Console.WriteLine("{0} converted to {1}", filename, outputfile);
                }
            } catch (Exception e) {
                Console.WriteLine("Error while converting file {0} : {1}", filename, e.Message);
            }
        }

        private static void PrintUsage() {
            Console.WriteLine("This tool can be used to convert chemical structures into images.");
            Console.WriteLine();
            Console.WriteLine("Usage :");
            Console.WriteLine("ImageGenerator.exe [-preferences <filename>] [-i <filename>] [-l <filename>] [-f <format>] [-w <width>] [-h <height>] [-fg <color>] [-bg <color>] [-hl <color>] [-q]");
            Console.WriteLine("For example :");
            Console.WriteLine("ImageGenerator.exe -i test.mol -f jpg -w 800 -h 600");
            Console.WriteLine("This will create a 800x600 jpg image from the file test.mol");
            Console.WriteLine();
            Console.WriteLine("-preferences <filename>. <filename> is the name of the xml preferences file as saved by Velnorio Draw.");
            Console.WriteLine("the file will be opened from the current directory or from the preferences files folder, e.g. C:\\Documents and Settings\\<username>\\Application Data\\Velnorio\\VelnorioDraw\\Preferences");
            Console.WriteLine();
            Console.WriteLine("-i <filename>. <filename> is the name of the chemical structure file; Supported formats are mol, rxn, skc, smi and cdx.");
            Console.WriteLine("-l <filename>. <filename> is the name of a text file listing chemical structure files, one per line.");
            Console.WriteLine("Note: At least one of -i or -l is required.");
            Console.WriteLine();
            Console.WriteLine("-f <format>.<format> is a string describing the file format of the image to write. For example bmp, png, gif or tif. Default is bmp.");
            Console.WriteLine();
            Console.WriteLine("-tiffgroup4. This option, combined with \"-f tif\" will force TIFF group 4 black and white image generation (suitable for submission to the U.S. Patents Office).");
            Console.WriteLine("This option only applies to tif format and is otherwise ignored. Without this option, tif output will be full color.");
            Console.WriteLine("Make sure resolution is high enough for the black and white document to be usable. USPTO requires 300 dpi resolution.");
            Console.WriteLine();
            Console.WriteLine("-w <width>.  <width>  is the width  of the image generated in pixels.");
            Console.WriteLine("-h <height>. <height> is the height of the image generated in pixels.");
            Console.WriteLine("Notes: if only one of w and h is provided, the image ratio will be 4/3.");
            Console.WriteLine("       if none of w and h are provided, the image size will be 400 by 300.");
            Console.WriteLine();
            Console.WriteLine("-fg <color>. <color> is the color used for the drawing. The default color is Black.");
            Console.WriteLine("-bg <color>. <color> is the color used for the background. The default color is White.");
            Console.WriteLine("-hl <color>. <color> is the color used for the highlights. The default color is Blue.");
            Console.WriteLine("Note: Colors are supplied with the names used in System.Drawing.Color. Most names can be guessed easily.");
            Console.WriteLine();
            Console.WriteLine("-q. Quiet mode. Do not output conversion success messages");
            Console.WriteLine();
            Console.WriteLine("To convert all the molfiles in a folder, create a list with \"dir /A-D /b /s *.mol > list.txt\"");
            Console.WriteLine();
        }

        /// <summary>
        /// Returns the first installed GDI+ encoder whose MIME type matches exactly, or null if
        /// none does.
        /// </summary>
        private static ImageCodecInfo GetEncoderInfo(string mimeType) {
            int j;
            ImageCodecInfo[] encoders;
            encoders = ImageCodecInfo.GetImageEncoders();
            for (j = 0; j < encoders.Length; ++j) {
                if (encoders[j].MimeType == mimeType) return encoders[j];
            }
            return null;
        }

        /// <summary>
        /// Writes one pixel of a Format1bppIndexed buffer, where each byte holds 8 horizontal
        /// pixels with the leftmost pixel in the most significant bit. A true value sets the bit to
        /// palette entry 1, and false clears it to entry 0.
        /// </summary>
        private unsafe static void SetIndexedPixel(int x, int y, BitmapData bmd, bool pixel) {
            byte* scan0 = (byte*)bmd.Scan0.ToPointer();
            // Rows are Stride bytes apart, and x >> 3 picks the byte within the row. For example,
            // x = 10, y = 2 gives index 2*Stride + 1.
            int index = y * bmd.Stride + (x >> 3);
            // x & 7 is the pixel's position within its byte, counted from the high bit. For x = 10
            // that is 2, so the mask is 0x80 >> 2 = 0x20.
            byte mask = (byte)(0x80 >> (x & 0x7));
            if (pixel) {
                scan0[index] |= mask;
            } else {
                // mask ^ 0xff inverts the mask, so only the target bit is cleared and the other
                // seven pixels in that byte are left unchanged.
                scan0[index] &= (byte)(mask ^ 0xff);
            }
        }

    }
}
