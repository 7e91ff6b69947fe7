using System;
using System.Collections;
using System.IO;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Text;
using System.Windows.Forms;
using System.Resources;
using System.Reflection;
using CALSARIX.Draw.Chemistry;
using CALSARIX.Draw.Chemistry.IO;
using CALSARIX.Draw.Utils;
using CALSARIX.Draw.Rendering;
using CALSARIX.Draw.Renderer;

namespace CALSARIX.Draw.SketchAPI
{
    /// <summary>
    /// This namespace contains types useful for creating and manipulating
    /// objects in a sketch.
    /// </summary>
    [System.Runtime.CompilerServices.CompilerGenerated]
    internal sealed class NamespaceDoc
    {
    }


    /// <summary>
    /// This class represents a sketch.
    /// </summary>
    public class APISketch : ISketch
    {
        /// <summary>
        /// Holds the wrappers in the order they were added. It is null, not an empty list, whenever
        /// the sketch has no contents: Insert clears it to null and RemoveFromContents resets it to
        /// null on the last removal. Readers such as Contents can therefore return null.
        /// </summary>
        [EditorBrowsableAttribute(EditorBrowsableState.Never)]
        protected ArrayList m_contents;
        #region Fields

        /// <summary>
        /// Every wrapper's node is added to this tree, and GetContentsAsStream serializes it.
        /// Insert replaces it with a clone of the molecule it is given, so the caller's own
        /// molecule is never the one edited.
        /// </summary>
        private Molecule m_molecule = new Molecule();
        /// <summary>
        /// Bound to m_molecule in the constructor. AddToContents, RemoveFromContents and
        /// CreateFragment call Refresh on it after changes; the sketch's own Refresh rebinds it
        /// first, because Insert swaps m_molecule for a new object.
        /// </summary>
        private MoleculeRenderer m_renderer = new MoleculeRenderer();
        /// <summary>
        /// Only ever assigned as the MoleculeRenderer's ParentComponent in the constructor.
        /// </summary>
        private Renderer.Renderer m_prenderer = new Renderer.Renderer(); // to satisfy MoleculeRenderer dependencies
        /// <summary>
        /// Used by the stream constructor both for chime strings and for the formats read through
        /// an array reader.
        /// </summary>
        private Chemistry.IO.MoleculeIO m_molIO = new Chemistry.IO.MoleculeIO();

        /// <summary>
        /// Static list of the concrete wrapper types. AddToContents compares the object's exact
        /// runtime type with these entries, so a subclass of a listed wrapper is refused.
        /// </summary>
        [EditorBrowsableAttribute(EditorBrowsableState.Never)]
        protected static ArrayList s_validTypes;
        /// <summary>
        /// Interface types that GetContentsOfType searches by full or short name. The list is
        /// shared by all instances and filled once by InitializeTypes.
        /// </summary>
        [EditorBrowsableAttribute(EditorBrowsableState.Never)]
        protected static ArrayList s_validInterfaceTypes;
        /// <summary>
        /// Page bounds start at 0,0 and measure 8.5 by 11 inches in object units. PageSize changes
        /// only the size, so the origin stays at 0,0.
        /// </summary>
        [EditorBrowsableAttribute(EditorBrowsableState.Never)]
        protected RectangleF m_rectangle = new RectangleF(0, 0, SkcWriter.OBJECT_UNITS_PER_INCH * 8.5f,
                                                          SkcWriter.OBJECT_UNITS_PER_INCH * 11);

        #endregion

        #region Constructors

        /// <summary>
        /// The other constructors chain here, so the static type lists exist and the renderer is
        /// bound before any content is added.
        /// </summary>
        public APISketch()
        {
            InitializeTypes();
            
            // The renderer now draws the initial empty molecule; after Insert replaces m_molecule,
            // only Refresh rebinds it.
            m_renderer.Molecule = m_molecule;
            m_renderer.ParentComponent = m_prenderer;
        }
        #endregion


        /// <summary>
        /// Returns the same renderer object for the whole life of the sketch.
        /// </summary>
        internal MoleculeRenderer Renderer
        {
            get { return m_renderer; }
        }

        #region InitializeTypes


        /// <summary>
        /// Maps MIME type names and word aliases to the short names used by the rest of the class,
        /// and passes anything unrecognized through. Matching is case-sensitive and lowercasing
        /// happens only at the end, so "MOL" becomes "mol" but "Molecule" becomes "molecule" and
        /// matches nothing later. A null input throws at the first Equals.
        /// </summary>
        [EditorBrowsableAttribute(EditorBrowsableState.Never)]
        protected String RegularizeFormatTypes(String inType)
        {
            String theType = inType;
            if (inType.Equals("chemical/x-calsarix-molfile") || inType.Equals("molecule"))
            {
                theType = "mol";
            }
            else if (inType.Equals("chemical/x-calsarix-rxnfile") || inType.Equals("reaction"))
            {
                theType = "rxn";
            }
            else if (inType.Equals("chemical/x-calsarix-tgf") || inType.Equals("sketch"))
            {
                theType = "skc";
            }
            else if (inType.Equals("chemical/x-calsarix-chimestring") || inType.Equals("chimestring"))
            {
                theType = "chime";
            }
            else if (inType.Equals("chemical/x-daylight-smiles") || inType.Equals("smiles") ||
                     inType.Equals("smilesstring"))
            {
                theType = "smi";
            }
            // The final lowercasing is also what lets an already short name in capitals, such as
            // "SKC", match the later checks.
            return theType.ToLower();
        }

        /// <summary>
        /// Turns a format name into the integer hint passed to MoleculeIO.ReadMolecule. "skc" gives
        /// 2, "mol" and "rxn" give 1, "smi" gives 4, and everything else, including "chime", gives
        /// 0, which the stream constructor treats as unsupported. For example,
        /// "chemical/x-daylight-smiles" regularizes to "smi" and yields 4.
        /// </summary>
        [EditorBrowsableAttribute(EditorBrowsableState.Never)]
        protected int GetMoleculeIOFormatHint(String theHint)
        {
            int theHintInt = 0;

            // Regularizing a name that has already been regularized leaves it unchanged, because a
            // short name maps to itself.
            theHint = RegularizeFormatTypes(theHint);

            if (theHint.Equals("skc"))
            {
                theHintInt = 2;
            }
            else if (theHint.Equals("mol") || theHint.Equals("rxn"))
            {
                theHintInt = 1;
            }
            else if (theHint.Equals("smi"))
            {
                theHintInt = 4;
            }

            return theHintInt;
        }

        /// <summary>
        /// Loads a sketch from a stream. If the stream is null, unreadable or of zero length, or
        /// the hint is null, nothing is read and the sketch stays empty without any error.
        /// Stream.Length is read, so the stream must support seeking. Read failures and unknown
        /// formats surface as IOException.
        /// </summary>
        public APISketch(Stream theStream, String formatHint) : this()
        {
            // formatHint is one of { "mol", "skc", "chime", "smi", "mimeheader" }
            if (theStream != null && theStream.CanRead && theStream.Length > 0 && formatHint != null)
            {
                // After this, "molecule", "chemical/x-calsarix-molfile" and "MOL" all reach the
                // branches below as "mol".
                formatHint = RegularizeFormatTypes(formatHint);

                // Only the skc, mol, rxn and smi branches set this. The chime branch inserts its
                // molecule itself and leaves the reader null, so the shared read step below is
                // skipped.
                MolGenericArrayReader theArrayReader = null;
                if (formatHint.Equals("skc"))
                {
                    // Skc is read as raw bytes, with the whole length requested in a single Read
                    // call into a buffer sized from Length.
                    byte[] theBytes = new byte[theStream.Length];
                    theStream.Read(theBytes, 0, (int)theStream.Length);
                    theStream.Close();
                    // The byte reader is given the whole buffer, from offset 0 to its full length.
                    theArrayReader = new MolByteArrayReader();
                    ((MolByteArrayReader)theArrayReader).SetNewByteArray(theBytes, 0, theBytes.Length);
                }
                else if (formatHint.Equals("mol") || formatHint.Equals("rxn") || formatHint.Equals("smi"))
                {
                    // Text formats are decoded with DrawUtil.Encoding into a char buffer sized by
                    // the byte length; any slots past the decoded characters stay '\0'.
                    char[] theChars = new char[theStream.Length];
                    StreamReader theReader = new StreamReader(theStream, DrawUtil.Encoding);
                    theReader.Read(theChars, 0, (int)theStream.Length);
                    // Closing a StreamReader also closes the stream under it, so the Close that
                    // follows acts on a stream that is already closed, which Stream.Close allows.
                    theReader.Close();
                    theStream.Close();
                    // The char reader takes the whole buffer, including any trailing '\0' slots.
                    theArrayReader = new MolCharArrayReader();
                    ((MolCharArrayReader)theArrayReader).NewCharArray = theChars;
                }
                else if (formatHint.Equals("chime"))
                {
                    char[] cArray = new char[theStream.Length];
                    StreamReader sr = new StreamReader(theStream, DrawUtil.Encoding);
                    sr.Read(cArray, 0, (int)theStream.Length);
                    sr.Close();
                    theStream.Close();
                    // The whole buffer becomes one string, including any unfilled '\0' slots at
                    // its end.
                    String theChime = new String(cArray);
                    // A null result is the only failure this branch checks for, and it is turned
                    // into an IOException.
                    Molecule theChimeMol = m_molIO.ReadMoleculeFromChimeString(theChime);
                    if (theChimeMol != null)
                        Insert(theChimeMol);
                    else
                        throw new System.IO.IOException("Error reading molecule from chime");
                }
                else
                {
                    throw new System.IO.IOException(
                        "Error reading molecule from stream (unsupported format (extension))");
                }

                if (theArrayReader != null)
                {
                    int theIOError = 0;
                    int theFormatHint = GetMoleculeIOFormatHint(formatHint);
                    // The branches above give hints of 2 for skc, 1 for mol and rxn, and 4 for
                    // smi, so this throw is reached only if a format with no hint is given an
                    // array reader.
                    if (theFormatHint == 0)
                    {
                        throw new System.IO.IOException(
                            "Error reading molecule from stream (unsupported format (extension))");
                    }
                    // theIOError reports the outcome as an integer; only 0 and -2 let the molecule
                    // through below.
                    Molecule theMol = m_molIO.ReadMolecule(theArrayReader,
                                                           theFormatHint, 
                                                           out theIOError);
                    String theIOResult = String.Empty;

                    // Codes 0 and -2 both count as a usable molecule. Any other code becomes
                    // IOException text; for example, -3 gives "Error reading molecule from stream
                    // (No Data)".
                    if (theIOError == -2 || theIOError == 0)
                    {
                        // Fragments are rebuilt on the molecule that was read, and Insert then
                        // clones it and rebuilds again on the clone.
                        Fragment.RebuildFragments(theMol);
                        Insert(theMol);
                    }
                    else
                    {
                        switch (theIOError)
                        {
                            case -1:
                                theIOResult = "Error Reading";
                                break;
                            case -3:
                                theIOResult = "No Data";
                                break;
                            case -4:
                                theIOResult = "Unsupported sketch tags";
                                break;
                            case -5:
                                theIOResult = "unsupported format (extension)";
                                break;
                            default:
                                theIOResult = "Unknown error";
                                break;
                        }
                        throw new System.IO.IOException("Error reading molecule from stream (" + theIOResult + ")");
                    }
                }
            }
        }

        /// <summary>
        /// Builds a sketch from a clone of the given molecule. Insert ignores null, so a null
        /// molecule gives an empty sketch.
        /// </summary>
        public APISketch(Molecule theMol)
            : this()
        {
            Insert(theMol);
        }


        /// <summary>
        /// Fills the two static lists the first time any sketch is built; later constructions find
        /// them non-null and skip this. Type.GetType with a bare type name looks only in the
        /// calling assembly and mscorlib, so an entry is null for a type that is not in this
        /// assembly.
        /// </summary>
        [EditorBrowsableAttribute(EditorBrowsableState.Never)]
        protected void InitializeTypes()
        {
            if (s_validTypes == null)
            {
                s_validTypes = new ArrayList();
                s_validTypes.Add(Type.GetType("CALSARIX.Draw.SketchAPI.APIFragment"));
                s_validTypes.Add(Type.GetType("CALSARIX.Draw.SketchAPI.APIReactionArrow"));
                s_validTypes.Add(Type.GetType("CALSARIX.Draw.SketchAPI.APIReactionPlus"));
                s_validTypes.Add(Type.GetType("CALSARIX.Draw.SketchAPI.APIGraphicsRectangle"));
                s_validTypes.Add(Type.GetType("CALSARIX.Draw.SketchAPI.APIGraphicsEllipse"));
                s_validTypes.Add(Type.GetType("CALSARIX.Draw.SketchAPI.APIGraphicsRoundedRectangle"));
                s_validTypes.Add(Type.GetType("CALSARIX.Draw.SketchAPI.APIGraphicsLine"));
                s_validTypes.Add(Type.GetType("CALSARIX.Draw.SketchAPI.APIGraphicsArc"));
                s_validTypes.Add(Type.GetType("CALSARIX.Draw.SketchAPI.APIGraphicsCircularArc"));
                s_validTypes.Add(Type.GetType("CALSARIX.Draw.SketchAPI.APIGraphicsBracketRectangle"));
                s_validTypes.Add(Type.GetType("CALSARIX.Draw.SketchAPI.APIGraphicsSketchText"));
            }
            if (s_validInterfaceTypes == null)
            {
                s_validInterfaceTypes = new ArrayList();
                s_validInterfaceTypes.Add(Type.GetType("CALSARIX.Draw.SketchAPI.IFragment"));
                s_validInterfaceTypes.Add(Type.GetType("CALSARIX.Draw.SketchAPI.IReactionArrow"));
                s_validInterfaceTypes.Add(Type.GetType("CALSARIX.Draw.SketchAPI.IReactionPlus"));
                s_validInterfaceTypes.Add(Type.GetType("CALSARIX.Draw.SketchAPI.IGraphicsRectangle"));
                s_validInterfaceTypes.Add(Type.GetType("CALSARIX.Draw.SketchAPI.IGraphicsEllipse"));
                s_validInterfaceTypes.Add(Type.GetType("CALSARIX.Draw.SketchAPI.IGraphicsRoundedRectangle"));
                s_validInterfaceTypes.Add(Type.GetType("CALSARIX.Draw.SketchAPI.IGraphicsLine"));
                s_validInterfaceTypes.Add(Type.GetType("CALSARIX.Draw.SketchAPI.IGraphicsArc"));
                s_validInterfaceTypes.Add(Type.GetType("CALSARIX.Draw.SketchAPI.IGraphicsCircularArc"));
                s_validInterfaceTypes.Add(Type.GetType("CALSARIX.Draw.SketchAPI.IGraphicsBracketRectangle"));
                s_validInterfaceTypes.Add(Type.GetType("CALSARIX.Draw.SketchAPI.IGraphicsSketchText"));
            }
        }
        #endregion

        /// <summary>
        /// Returns a clone, so callers can edit it without changing the sketch. SketchMolecule
        /// gives internal code the live tree instead.
        /// </summary>
        [EditorBrowsableAttribute(EditorBrowsableState.Never)]
        public Molecule MoleculeClone
        {
            get { return m_molecule.Clone() as Molecule; }
        }

        #region ISketch Methods

        /// <summary>
        /// Wraps the fragment and adds it, then sets Origin, which translates the fragment so the
        /// top-left of its bounding rectangle lands on origin. If that rectangle is empty, setting
        /// Origin does nothing.
        /// </summary>
        public IFragment CreateFragment(Fragment toAdd, PointF origin)
        {
            IFragment theFragment = new APIFragment(toAdd);

            AddToContents(theFragment);
            theFragment.Origin = origin;

            // AddToContents already refreshes when it succeeds; this call refreshes again, and it
            // also runs when the add was refused.
            m_renderer.Refresh();

            return theFragment;
        }

        /// <summary>
        /// Wraps an existing fragment node without moving it and adds it like CreateFragment, minus
        /// the origin step.
        /// </summary>
        [EditorBrowsableAttribute(EditorBrowsableState.Never)]
        protected IFragment InsertFragment(Fragment toAdd)
        {
            IFragment theFragment = new APIFragment(toAdd);
            
            AddToContents(theFragment);
            m_renderer.Refresh();
            
            return theFragment;
        }

        /// <summary>
        /// Like the other Create methods, this returns the new wrapper even if AddToContents
        /// refused it. In that case the wrapper's Sketch stays null.
        /// </summary>
        public IReactionArrow CreateReactionArrow(PointF first, PointF second, ArrowDirType arrowDirType,
                                                  ArrowStyleType arrowStyleType, Color color, 
                                                  int lineThicknessInPoints)
        {
            IReactionArrow theReactionArrow = new APIReactionArrow(first, second, arrowDirType, arrowStyleType,
                                                                    color, lineThicknessInPoints);
            AddToContents(theReactionArrow);

            return theReactionArrow;
        }

        /// <summary>
        /// The Insert methods wrap a node that already exists instead of building one. Insert calls
        /// them for the children of the newly cloned molecule.
        /// </summary>
        [EditorBrowsableAttribute(EditorBrowsableState.Never)]
        protected IReactionArrow InsertReactionArrow(ReactionArrow a)
        {
            IReactionArrow arrow = new APIReactionArrow(a);
            AddToContents(arrow);
            return arrow;
        }

        /// <summary>
        /// Creates a plus sign at a location; unlike CreateFragment, there is no separate Origin
        /// step.
        /// </summary>
        public IReactionPlus CreateReactionPlus(PointF location)
        {
            IReactionPlus theReactionPlus = new APIReactionPlus(location);
            AddToContents(theReactionPlus);
            return theReactionPlus;
        }

        [EditorBrowsableAttribute(EditorBrowsableState.Never)]
        protected IReactionPlus InsertReactionPlus(ReactionPlus plus)
        {
            IReactionPlus thePlus = new APIReactionPlus(plus);
            AddToContents(thePlus);
            return thePlus;
        }

        /// <summary>
        /// Colors, size and line thickness are passed to the wrapper as given; this class checks
        /// none of them.
        /// </summary>
        public IGraphicsRectangle CreateGraphicsRectangle(PointF origin, SizeF size, Color foregroundColor,
                                                          Color backgroundColor,
                                                          int lineThicknessInPoints)
        {
            IGraphicsRectangle theGraphicsRectangle = new APIGraphicsRectangle(origin, size, foregroundColor,
                                                                                backgroundColor, lineThicknessInPoints);
            AddToContents(theGraphicsRectangle);
            return theGraphicsRectangle;
        }

        [EditorBrowsableAttribute(EditorBrowsableState.Never)]
        protected IGraphicsRectangle InsertGraphicsRectangle(GraphicsRectangle rect)
        {
            IGraphicsRectangle r = new APIGraphicsRectangle(rect);
            AddToContents(r);
            return r;
        }

        /// <summary>
        /// Same path as CreateGraphicsRectangle: build the wrapper from values, add it, return it.
        /// </summary>
        public IGraphicsEllipse CreateGraphicsEllipse(PointF origin, SizeF size, Color foregroundColor,
                                                      Color backgroundColor,
                                                      int lineThicknessInPoints)
        {
            IGraphicsEllipse theGraphicsEllipse = new APIGraphicsEllipse(origin, size, foregroundColor,
                                                                          backgroundColor, lineThicknessInPoints);
            AddToContents(theGraphicsEllipse);
            return theGraphicsEllipse;
        }

        [EditorBrowsableAttribute(EditorBrowsableState.Never)]
        protected IGraphicsEllipse InsertGraphicsEllipse(GraphicsEllipse ellipse)
        {
            IGraphicsEllipse e = new APIGraphicsEllipse(ellipse);
            AddToContents(e);
            return e;
        }

        /// <summary>
        /// Curvature is a SizeF handed on to the wrapper with the origin, size and colors.
        /// </summary>
        public IGraphicsRoundedRectangle CreateGraphicsRoundedRectangle(PointF origin, SizeF size, SizeF curvature,
                                                                        Color foregroundColor,
                                                                        Color backgroundColor,
                                                                        int lineThicknessInPoints)
        {
            IGraphicsRoundedRectangle theGraphicsRoundedRectangle = new APIGraphicsRoundedRectangle(
                origin, size, curvature, foregroundColor, backgroundColor, lineThicknessInPoints);
            AddToContents(theGraphicsRoundedRectangle);
            return theGraphicsRoundedRectangle;
        }

        [EditorBrowsableAttribute(EditorBrowsableState.Never)]
        protected IGraphicsRoundedRectangle InsertGraphicsRoundedRectangle(GraphicsRoundedRectangle rrect)
        {
            IGraphicsRoundedRectangle rr = new APIGraphicsRoundedRectangle(rrect);
            AddToContents(rr);
            return rr;
        }

        /// <summary>
        /// Lines take the same arrow direction and style parameters as reaction arrows but produce
        /// a separate wrapper type.
        /// </summary>
        public IGraphicsLine CreateGraphicsLine(PointF first, PointF second, ArrowDirType arrowDirType,
                                                ArrowStyleType arrowStyleType, Color color,
                                                int lineThicknessInPoints)
        {
            IGraphicsLine theGraphicsLine = new APIGraphicsLine(first, second, arrowDirType, arrowStyleType, color,
                                                                lineThicknessInPoints);
            AddToContents(theGraphicsLine);
            return theGraphicsLine;
        }

        [EditorBrowsableAttribute(EditorBrowsableState.Never)]
        protected IGraphicsLine InsertGraphicsLine(GraphicsLine gl)
        {
            IGraphicsLine line = new APIGraphicsLine(gl);
            AddToContents(line);
            return line;
        }

        /// <summary>
        /// Angles are in radians and go to the wrapper unchanged.
        /// </summary>
        public IGraphicsArc CreateGraphicsArc(PointF origin, SizeF size, float startAngleInRadians,
                                              float endAngleInRadians, ArrowDirType arrowDirType,
                                              ArrowStyleType arrowStyleType, Color color,
                                              int lineThicknessInPoints)
        {
            IGraphicsArc theGraphicsArc = new APIGraphicsArc(origin, size, startAngleInRadians, endAngleInRadians,
                                                              arrowDirType, arrowStyleType, color,
                                                              lineThicknessInPoints);
            AddToContents(theGraphicsArc);
            return theGraphicsArc;
        }

        [EditorBrowsableAttribute(EditorBrowsableState.Never)]
        protected IGraphicsArc InsertGraphicsArc(GraphicsArc ga)
        {
            IGraphicsArc arc = new APIGraphicsArc(ga);
            AddToContents(arc);
            return arc;
        }

        /// <summary>
        /// A single radius is given instead of a size; the angles are in radians as in
        /// CreateGraphicsArc.
        /// </summary>
        public IGraphicsCircularArc CreateGraphicsCircularArc(PointF origin, float radius, float startAngleInRadians,
                                                              float endAngleInRadians, ArrowDirType arrowDirType,
                                                              ArrowStyleType arrowStyleType, Color color,
                                                              int lineThicknessInPoints)
        {
            IGraphicsCircularArc theGraphicsCircularArc = new APIGraphicsCircularArc(
                origin, radius, startAngleInRadians, endAngleInRadians, arrowDirType, arrowStyleType,
                color, lineThicknessInPoints);
            AddToContents(theGraphicsCircularArc);
            return theGraphicsCircularArc;
        }

        [EditorBrowsableAttribute(EditorBrowsableState.Never)]
        protected IGraphicsCircularArc InsertGraphicsCircularArc(GraphicsCircularArc gca)
        {
            IGraphicsCircularArc arc = new APIGraphicsCircularArc(gca);
            AddToContents(arc);
            return arc;
        }

        /// <summary>
        /// The points array and arm length are passed to the wrapper as given; this method does no
        /// count or null check.
        /// </summary>
        public IGraphicsBracketRectangle CreateGraphicsBracketRectangle(PointF[] points, double armLength,
                                                                        Color color, bool curved)
        {
            IGraphicsBracketRectangle theGraphicsBracketRectangle = new APIGraphicsBracketRectangle(points, armLength,
                                                                                                    color, curved);
            AddToContents(theGraphicsBracketRectangle);
            return theGraphicsBracketRectangle;
        }

        [EditorBrowsableAttribute(EditorBrowsableState.Never)]
        protected IGraphicsBracketRectangle InsertGraphicsBracketRectangle(GraphicsBracketRect gbr)
        {
            IGraphicsBracketRectangle b = new APIGraphicsBracketRectangle(gbr);
            AddToContents(b);
            return b;
        }

        /// <summary>
        /// The text is passed in as an RTF string along with layout flags for wrapping, alignment,
        /// formula mode and transparency.
        /// </summary>
        public IGraphicsSketchText CreateGraphicsSketchText(RectangleF rect, String rtfText, Color foregroundColor,
                                                            Color backgroundColor,
                                                            bool autoWrapAllowed, TextAlignType text_align,
                                                            bool formula_mode, bool transparent)
        {
            IGraphicsSketchText theGraphicsSketchText = new APIGraphicsSketchText(rect, rtfText,
                                                                                   foregroundColor,
                                                                                   backgroundColor, 
                                                                                   autoWrapAllowed,
                                                                                   text_align, formula_mode,
                                                                                   transparent);
            AddToContents(theGraphicsSketchText);
            return theGraphicsSketchText;
        }

        [EditorBrowsableAttribute(EditorBrowsableState.Never)]
        protected IGraphicsSketchText InsertGraphicsSketchText(GraphicsSkText st)
        {
            IGraphicsSketchText t = new APIGraphicsSketchText(st);
            AddToContents(t);
            return t;
        }
        #endregion

        #region Properties

        /// <summary>
        /// RectangleF is a struct, so callers get a copy; changing it does not change the page.
        /// </summary>
        public RectangleF PageRectangle
        {
            get { return m_rectangle; }
        }


        public SizeF PageSize
        {
            get { return m_rectangle.Size; }
            // Assigning Size through m_rectangle works because it is a field; a struct held in a
            // property could not be updated this way.
            set { m_rectangle.Size = value; }
        }

        #region ICollection Members

        #region Contents

        /// <summary>
        /// Returns the live list, or null when the sketch has no contents. Callers see later adds
        /// and removes and must check for null.
        /// </summary>
        public ICollection Contents
        {
            get { return m_contents; }
        }

        /// <summary>
        /// Adds the wrapper only if its exact type is in the static list and it is not already
        /// present. It then puts the wrapper's node into m_molecule, sets the wrapper's Parent to
        /// this sketch and refreshes the renderer. Returns false for null, for a type that is not
        /// listed, or for a duplicate.
        /// </summary>
        public bool AddToContents(ISketchContent toAdd)
        {
            bool success = false;

            if (toAdd != null && s_validTypes != null && s_validTypes.Contains(toAdd.GetType()))
            {
                // On the first add the list is created here, so no duplicate check is needed.
                if (m_contents == null)
                {
                    m_contents = new ArrayList();
                    success = true;
                }
                else if (!m_contents.Contains(toAdd))
                {
                    success = true;
                }
                if (success)
                {
                    m_contents.Add(toAdd);
                    // These casts assume that every listed type derives from APIContent, and that
                    // any wrapper whose node is a Fragment is an APIFragment.
                    if (((APIContent) toAdd).Content is Fragment)
                    {
                        // When either member is set, the node is merged into the fragment tree by
                        // AddFragment rather than added as a plain child of the molecule.
                        if (((APIFragment)toAdd).A0 != null || ((APIFragment)toAdd).noStruct != null)
                        {
                            //in order to get the auto-substitution of the nostruct or lone atom,
                            //we need to use the fragment code path
                            Fragment.RebuildFragments(m_molecule);
                            // After the rebuild, the new fragment is merged into the molecule's
                            // first Fragment child, if there is one.
                            Fragment frag = (Fragment)m_molecule.GetChild(Fragment.OTYPE);

                            //if there were no fragments in the original molecule
                            //we are in the situation of a nostruct in a new molecule
                            //so we have to create a Fragment for the fragment tree
                            //to operate on

                            if (frag == null)
                            {
                                //create a new atom
                                Atom a = new Atom();

                                //insert it into the molecular tree
                                m_molecule.AddChild(a);
                                // The placeholder atom is removed and destroyed right after
                                // AddFragment, so it never stays in the molecule.
                                Fragment.RebuildFragments(m_molecule);

                                // This depends on the rebuild having produced a Fragment from the
                                // placeholder atom; if it did not, frag is null and the next call
                                // throws.
                                frag = m_molecule.GetChild(Fragment.OTYPE) as Fragment;
                                frag.AddFragment(((APIContent)toAdd).Content as Fragment);
                                m_molecule.RemoveChild(a);
                                a.Destroy();
                            }
                            else
                            {
                                frag.AddFragment(((APIContent)toAdd).Content as Fragment);
                            }
                            // A final rebuild after the merge, on both the placeholder path and
                            // the existing-fragment path.
                            Fragment.RebuildFragments(m_molecule);
                        }
                        else
                        {
                            //no automatic substitution, just dump it in the molecule
                            m_molecule.AddChild(((APIContent)toAdd).Content);
                        }
                    }
                    else if (((APIContent)toAdd).Content != null)
                    {
                            // Wrappers of other kinds add their node as a plain child. A wrapper
                            // with a null node is still listed and parented, but nothing is added
                            // to the molecule.
                            m_molecule.AddChild(((APIContent)toAdd).Content);
                    }

                    ((APIContent) toAdd).Parent = this;
                    // This refreshes whichever molecule the renderer is currently bound to.
                    m_renderer.Refresh();
                }
            }
            return success;
        }

        /// <summary>
        /// Removes a listed wrapper, detaches its node from m_molecule, clears its Parent and
        /// refreshes. Returns false for null, or when the wrapper is not in the list.
        /// </summary>
        public bool RemoveFromContents(ISketchContent toRemove)
        {
            bool success = false;
            if (toRemove != null && m_contents != null && m_contents.Contains(toRemove))
            {
                m_contents.Remove(toRemove);
                m_molecule.RemoveChild(((APIContent)toRemove).Content);
                ((APIContent) toRemove).Parent = null;
                m_renderer.Refresh();

                // Removing the last item sets the list back to null, keeping the rule that an
                // empty sketch has a null list.
                if (m_contents.Count == 0)
                {
                    m_contents = null;
                }
                success = true;
            }
            return success;
        }

        /// <summary>
        /// This accepts either a full interface name such as "CALSARIX.Draw.SketchAPI.IFragment" or
        /// a bare name such as "IFragment". It returns null, not an empty list, when nothing
        /// matches. A null theTypeString throws.
        /// </summary>
        public ICollection GetContentsOfType(String theTypeString)
        {
            // Stays null until something matches, so a lookup that finds nothing returns null.
            ArrayList theReturn = null;
            Type theType = null;

            // First pass: an exact match against the full interface name that Type.ToString gives.
            foreach (Type t in s_validInterfaceTypes)
            {
                if (theTypeString.Equals(t.ToString()))
                {
                    theType = t;
                    break;
                }
            }
            // Second pass, only for names without a dot. "IFragment" becomes ".IFragment" and
            // matches the end of the full name, so "Fragment" alone matches nothing, and neither
            // does a dotted name that is not an exact full name.
            if (theType == null && theTypeString.IndexOf('.') < 0)
            {
                String theTypeStringToMatch = "." + theTypeString;
                foreach (Type t in s_validInterfaceTypes)
                {
                    if (t.ToString().EndsWith(theTypeStringToMatch))
                    {
                        theType = t;
                        break;
                    }
                }
            }

            if (theType != null && m_contents != null)
            {
                foreach (Object o in m_contents)
                {
                    // IsAssignableFrom lets any wrapper whose type implements the requested
                    // interface match. Results keep the order of m_contents.
                    if (theType.IsAssignableFrom(o.GetType()))
                    {
                        // the object is of the type requested, or some
                        // subtype of that type
                        if (theReturn == null)
                        {
                            theReturn = new ArrayList();
                        }
                        theReturn.Add(o);
                    }
                }
            }

            return theReturn;
        }

        #endregion
        #endregion

        #endregion
        #region Utility Methods

        /// <summary>
        /// Replaces the whole content of the sketch with a clone of toInsert. It clears the list,
        /// rebuilds fragments on the clone, and then wraps every child of each supported type. A
        /// null molecule leaves the sketch as it was.
        /// </summary>
        [EditorBrowsableAttribute(EditorBrowsableState.Never)]
        protected bool Insert(Molecule toInsert)
        {
            bool success = false;
            if (toInsert != null)
            {
                // The old wrappers are dropped from the list; the new list is built only from the
                // clone's children.
                m_contents = null;
                // From here on only the clone is edited, so the caller's molecule is left
                // untouched.
                m_molecule = toInsert.Clone() as Molecule;
                Fragment.RebuildFragments(m_molecule);
                ArrayList objs = m_molecule.GetChildrenOfType(Fragment.OTYPE);
                if (objs != null && objs.Count > 0) // fragments
                {
                    // The fragment children are copied into an array and every wrapper is built
                    // before the first AddToContents. The add loop then walks this copy, even
                    // though AddToContents may rebuild fragments in m_molecule.
                    Object[] toArr = objs.ToArray();
                    Object[] fArr = new Object[toArr.Length];
                    for (int i = 0; i < toArr.Length; i++)
                    {
                        fArr[i] = new APIFragment((Fragment) toArr[i]);
                    }
                    for (int i = 0; i < toArr.Length; i++)
                    {
                        AddToContents((IFragment) fArr[i]);
                    }
                }
                // Each remaining child type goes through the same pass, in a fixed order: arrows,
                // pluses, rectangles, ellipses, rounded rectangles, lines, arcs, circular arcs,
                // bracket rectangles, then text. Contents is listed in that order after the
                // fragments.
                objs = m_molecule.GetChildrenOfType(ReactionArrow.OTYPE);
                if (objs != null && objs.Count > 0)
                {
                    foreach (ReactionArrow a in objs)
                    {
                        InsertReactionArrow(a);
                    }
                }
                objs = m_molecule.GetChildrenOfType(ReactionPlus.OTYPE);
                if (objs != null && objs.Count > 0)
                {
                    foreach (ReactionPlus p in objs)
                    {
                        InsertReactionPlus(p);
                    }
                }
                objs = m_molecule.GetChildrenOfType(GraphicsRectangle.OTYPE);
                if (objs != null && objs.Count > 0)
                {
                    foreach (GraphicsRectangle gr in objs)
                    {
                        InsertGraphicsRectangle(gr);
                    }
                }
                objs = m_molecule.GetChildrenOfType(GraphicsEllipse.OTYPE);
                if (objs != null && objs.Count > 0)
                {
                    foreach (GraphicsEllipse ge in objs)
                    {
                        InsertGraphicsEllipse(ge);
                    }
                }
                objs = m_molecule.GetChildrenOfType(GraphicsRoundedRectangle.OTYPE);
                if (objs != null && objs.Count > 0)
                {
                    foreach (GraphicsRoundedRectangle rr in objs)
                    {
                        InsertGraphicsRoundedRectangle(rr);
                    }
                }
                objs = m_molecule.GetChildrenOfType(GraphicsLine.OTYPE);
                if (objs != null && objs.Count > 0)
                {
                    foreach (GraphicsLine gl in objs)
                    {
                        InsertGraphicsLine(gl);
                    }
                }
                objs = m_molecule.GetChildrenOfType(GraphicsArc.OTYPE);
                if (objs != null && objs.Count > 0)
                {
                    foreach (GraphicsArc ga in objs)
                    {
                        InsertGraphicsArc(ga);
                    }
                }
                objs = m_molecule.GetChildrenOfType(GraphicsCircularArc.OTYPE);
                if (objs != null && objs.Count > 0)
                {
                    foreach (GraphicsCircularArc gca in objs)
                    {
                        InsertGraphicsCircularArc(gca);
                    }
                }
                objs = m_molecule.GetChildrenOfType(GraphicsBracketRect.OTYPE);
                if (objs != null && objs.Count > 0)
                {
                    foreach (GraphicsBracketRect gbr in objs)
                    {
                        InsertGraphicsBracketRectangle(gbr);
                    }
                }
                objs = m_molecule.GetChildrenOfType(GraphicsSkText.OTYPE);
                if (objs != null && objs.Count > 0)
                {
                    foreach (GraphicsSkText gst in objs)
                    {
                        InsertGraphicsSketchText(gst);
                    }
                }
            }
            return success;
        }

        /// <summary>
        /// The live molecule for internal callers, unlike MoleculeClone, which returns a copy.
        /// </summary>
        internal Molecule SketchMolecule
        {
            get { return m_molecule; }
        }


        #region "has" methods

        /// <summary>
        /// The three checks treat a null molecule as not a reaction, but as both empty and having
        /// no structure.
        /// </summary>
        public bool IsReaction()
        {
            if (SketchMolecule == null)
            {
                return false;
            }

            return SketchMolecule.IsReaction();
        }

        public bool IsEmpty()
        {
            if (SketchMolecule == null)
            {
                return true;
            }

            return SketchMolecule.IsEmpty();
        }

        public bool IsNoStructure()
        {
            if (SketchMolecule == null)
            {
                return true;
            }
    
            return SketchMolecule.isNoStructure();
        }

        /// <summary>
        /// True when the molecule has graphics objects, more than one reaction arrow, a component
        /// around a single arrow, or objects with non-default properties. The checks stop at the
        /// first one that is true.
        /// </summary>
        public bool HasSketchContents()
        {
            bool retVal = false;

            if (SketchMolecule != null)
            {
                retVal = SketchMolecule.ContainsGraphicsObjects;
                if (!retVal)
                {
                    retVal = SketchMolecule.ContainsMultipleReactionArrows;
                    if (!retVal)
                    {
                        retVal = SketchMolecule.HasComponentAroundSingleArrow;
                        if (!retVal)
                        {
                            retVal = SketchMolecule.ContainsObjectsWithNonDefaultProperties;
                        }
                    }
                }
            }
            return retVal;
        }
        #endregion

        /// <summary>
        /// Serializes the live molecule in the named format after regularizing the name. Text
        /// formats come back as a new MemoryStream positioned at 0. A null format, an unknown
        /// format or an empty serialization gives null.
        /// </summary>
        public System.IO.Stream GetContentsAsStream(String theFormat)
        {
            System.IO.Stream retVal = null;

            if (theFormat != null)
            {
                theFormat = RegularizeFormatTypes(theFormat);
                String theFormatString = String.Empty;
                
                if (theFormat.Equals("chime"))
                {
                    theFormatString = MoleculeIO.GenerateChimeString(m_molecule, m_renderer.prefs.molPrefs);
                }
                else if (theFormat.Equals("mol") || theFormat.Equals("rxn"))
                {
                    theFormatString = MoleculeIO.GenerateMolfileString(m_molecule, m_renderer.prefs.molPrefs);
                }
                else if (theFormat.Equals("smi"))
                {
                    // SMILES output goes through CaldaDexAPIIO and does not use the renderer's
                    // molecule preferences, unlike the other formats.
                    theFormatString = CaldaDexAPIIO.MoleculeToSMILES(m_molecule);
                }
                else if (theFormat.Equals("skc"))
                {
                    // For skc, the stream comes back as SkcWriter produced it, without the
                    // position reset applied to text formats.
                    retVal = SkcWriter.GenerateSkcStream(m_molecule, m_renderer.prefs.molPrefs);
                }
                // The empty-string and length checks overlap; either way, empty text yields null
                // rather than an empty stream.
                if (theFormatString != String.Empty && theFormatString != null && theFormatString.Length > 0)
                {
                    retVal = new System.IO.MemoryStream();
                    // The writer is flushed, not closed (closing it would close the MemoryStream),
                    // and the stream is returned at its start for the caller to read.
                    StreamWriter theWriter = new StreamWriter(retVal, DrawUtil.Encoding);
                    theWriter.Write(theFormatString);
                    theWriter.Flush();
                    // Rewinding lets the caller read from the first byte without seeking.
                    retVal.Position = 0;
                }

            }
            return retVal;
        }
        #endregion


        /// <summary>
        /// Rebinds the renderer to the current m_molecule before refreshing, which matters once
        /// Insert has replaced the molecule object.
        /// </summary>
        internal void Refresh()
        {
            if (m_renderer != null)
            {
                m_renderer.Molecule = m_molecule;
                m_renderer.Refresh();
            }
        }

    }


    /// <summary>
    /// Provides base methods which all content wrappers will support.  This class is generally
    /// not to be used directly by API users.
    /// </summary>
    [EditorBrowsableAttribute(EditorBrowsableState.Never)]
    public class APIContent : ISketchContent
    {
        #region Fields
        /// <summary>
        /// The node this wrapper stands for. AddToContents adds it to the sketch's molecule and
        /// RemoveFromContents removes it.
        /// </summary>
        [EditorBrowsableAttribute(EditorBrowsableState.Never)]
        protected CALSARIX.Draw.Nodes.Node m_content;
        [EditorBrowsableAttribute(EditorBrowsableState.Never)]
        protected RectangleF m_rectangle;
        /// <summary>
        /// Set by AddToContents and cleared by RemoveFromContents, so it is null whenever the
        /// wrapper is in no sketch.
        /// </summary>
        [EditorBrowsableAttribute(EditorBrowsableState.Never)]
        protected APISketch m_parent;
        #endregion

        #region ISketchContent members

        /// <summary>
        /// The same object as Parent, exposed through the interface type.
        /// </summary>
        public virtual ISketch Sketch
        {
            get { return m_parent; }
        }

        #region Object Properties

        /// <summary>
        /// SketchAPI indentifies the sketch holding current content
        /// </summary>
        internal virtual APISketch Parent
        {
            get { return m_parent; }
            set { m_parent = value; }
        }

        /// <summary>
        /// The top-left of ObjectRectangle, or PointF.Empty when the rectangle is empty. Setting it
        /// translates the node by the difference: with the rectangle at (10,20) and a value of
        /// (15,15), the node moves by (5,-5). When the rectangle is empty, setting it does nothing.
        /// </summary>
        public virtual PointF Origin
        {
            get
            {
                RectangleF rect = ObjectRectangle;
                PointF returnVal = PointF.Empty;

                if (rect != RectangleF.Empty)
                {
                    returnVal = new PointF(rect.X, rect.Y);
                }
                return returnVal;
            }
            set
            {
                RectangleF rect = ObjectRectangle;
                if (rect != RectangleF.Empty)
                {
                    Content.Translate(value.X - rect.X, value.Y - rect.Y);
                }
            }
        }

        #endregion

        // this method triggers the parent of the content to re-render
        internal void Refresh()
        {
            // Does nothing for a wrapper that belongs to no sketch.
            if (Sketch != null)
            {
                ((APISketch) Sketch).Refresh();
            }
        }

        /// <summary>
        /// The base version asks the parent sketch to re-render and returns null, so
        /// ObjectRectangle is empty and Origin ignores sets unless a subclass overrides this.
        /// </summary>
        internal virtual CanvasObject CanvasObj
        { 
            get 
            {
                // override me!
                this.Refresh();
                return null;
            }
        }

        /// <summary>
        /// Turns the canvas object's bounding box into a rectangle with non-negative size, using
        /// the smaller of Top and Bottom as Y. For example, Top 10 and Bottom 4 give Y 4, and a box
        /// height of 6 or -6 gives height 6. CanvasObj is read twice, so a getter with side effects
        /// runs twice.
        /// </summary>
        public virtual RectangleF ObjectRectangle
        {
            get
            {
                RectangleF theRect = RectangleF.Empty;

                if (CanvasObj != null)
                {
                    CALSARIX.Draw.Rendering.BoundingBox bbox = CanvasObj.BBox;
                    if (bbox != null)
                    {
                        theRect = new RectangleF((float)bbox.Left, (float)Math.Min(bbox.Top, bbox.Bottom), (float)Math.Abs(bbox.Width), 
                                                            (float)Math.Abs(bbox.Height));                        
                    }
                }
                return theRect;
            }
        }

        /// <summary>
        /// Internal access to the wrapped node; the sketch casts wrappers to APIContent to reach
        /// it.
        /// </summary>
        internal virtual CALSARIX.Draw.Nodes.Node Content
        {
            get { return m_content; }
            set { m_content = value; }
        }

        #endregion
    }
}
