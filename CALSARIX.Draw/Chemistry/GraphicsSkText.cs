using System;
using System.Collections;
using System.ComponentModel;
using CALSARIX.Draw.Chemistry.IO;
using CALSARIX.Draw.Nodes;
using CALSARIX.Draw.Utils;

namespace CALSARIX.Draw.Chemistry
{
    // Keep this class EditorBrowsable Never, because we need it for serialization.
    // Under no circumstances should we allow API clients to use it.
    /// <summary>SK supported text</summary>
    [EditorBrowsable(EditorBrowsableState.Never)]
    public class GraphicsSkText : GraphicsObject
    {
        /// <summary> Object Type </summary>
        public static NodeProperty OTYPE = NodeProperty.Create("chem sk text");

        [System.Xml.Serialization.XmlIgnore]
        private static int[] supportedProperties = new int[] { 89 };

        private TextAlignType _text_align_type;
        private bool _auto_resize_flag;

        public bool formula_mode = false;
        public double font_scale = 1.0f;

        public bool lock_coords_update = true;

        /// <summary>
        /// Supported Properties.
        /// </summary>
        [System.Xml.Serialization.XmlIgnore]
        public override int[] SupportedProperties
        {
            get { return supportedProperties; }
        }
        
        /// <summary>
        /// Rotate the element around a center by a specific amount.
        /// </summary>
        /// <param name="centerOfRotation">The point about which all nodes in this node
        /// should rotate.</param>
        /// <param name="theta">The amount to rotate this node (in radians).</param>
        public override void Rotate(Point3d centerOfRotation, double theta)
        {
            base.Rotate(centerOfRotation, theta);
            // do this twice to keep the same midpoint
            Point3d[] coords = Coords.Clone() as Point3d[];
            // The midpoint is taken after base.Rotate has already moved the coords.
            Point3d mid = Point3d.Mid(coords[0], coords[1]);
            Point3d newMid = new Point3d(mid) ;
            newMid.RotateAround(centerOfRotation, theta);
            // newMid becomes the offset the midpoint moves under a further rotation by theta.
            // Every point is shifted by that same offset, so the box keeps its shape and is only
            // moved.
            newMid.Subtract(mid);
            foreach(Point3d p in coords)
            {
                // do same translate for all points
                p.Add(newMid) ;
            }
            Coords = coords;
        }
        
        /// <summary>
        /// The text alignment for this element.
        /// </summary>
        public TextAlignType text_align_type
        {
            get { return _text_align_type; }
            set
            {
                _text_align_type = value;
                // AgeUp marks the element as changed whenever the alignment is set, even to the
                // same value.
                AgeUp();
            }
        }
 
        public override void Resize(double originx, double originy, double ratiox, double ratioy)
        {
            base.Resize(originx, originy, ratiox, ratioy);
            // Ratios within 0.001 of each other count as uniform. Example: 2.0 and 2.0005 scale
            // font_scale by 2.0.
            if ((Math.Abs(ratiox - ratioy) < 0.001))
            {
                // uniform resizing
                font_scale *= ratiox;
            }
            else
            {
                // stretch doesn't resize font
                AutoResizeFlag = false;
            }
        }

        /// <summary>
        /// Indicates whether to auto-resize the element should the text change (or
        /// has changed).
        /// </summary>
        public bool AutoResizeFlag
        {
            get { return _auto_resize_flag; }
            set
            {
                _auto_resize_flag = value;
                AgeUp();
            }
        }

        /// <summary>
        ///     The text for this element.
        ///     This is not serialized out directly. Instead the AuxiliaryTextElement
        ///     method is used. The reason for this is because of line breaks.
        ///     XmlSerialization handles the styles, but it normalizes the line feeds.
        /// </summary>
        [System.Xml.Serialization.XmlIgnore]
        public string rtf_text
        {
            get { return _rtf_text; }
            set
            {
                _rtf_text = value;
                AgeUp();
            }
        }

        [System.Xml.Serialization.XmlIgnore]
        string _rtf_text = string.Empty;

        /// <summary>
        ///      The main constructor for the GraphicsSkText element.
        /// </summary>
        public GraphicsSkText() : base( OTYPE )
        {
            // New text elements start transparent, so Write emits the Transparent property unless
            // this is cleared.
            Transparent = true;
        }

        /// <summary> Makes a copy of this text. </summary>
        /// <returns> A copy of this text. </returns>
        public override Object Clone()
        {
            GraphicsSkText newText = new GraphicsSkText();
            newText.CopyProperties(this);
            return newText;
        }

        /// <summary> Copies the properties of this element (from another element. </summary>
        /// <param name="newObj">The element to copy the properties from.</param>
        public override void CopyProperties(Node newObj)
        {
            // If the source is not a GraphicsSkText, nothing is copied, not even the base
            // properties.
            GraphicsSkText gst = newObj as GraphicsSkText;
            if (null == gst)
            {
                return;
            }
            // These go through the property setters, so each assignment calls AgeUp on this
            // element.
            AutoResizeFlag = gst.AutoResizeFlag;
            rtf_text = gst.rtf_text;
            text_align_type = gst.text_align_type;
            // font_scale is a plain field, so unlike the properties above it does not call AgeUp.
            font_scale = gst.font_scale;
            base.CopyProperties(newObj);
        }

        /// <summary>
        ///     The XML representation of the text for this element.
        ///     This is used during serialization/deserialization by XmlSerializer.
        /// </summary>
        /// <remarks>
        ///     This method is necessary because line breaks can be normalized when
        ///     they are serialized as part of normal strings. We need them serialized
        ///     as 0x13 bytes within XmlCDataSection blocks.
        /// </remarks>
        [System.Xml.Serialization.XmlAnyElement(Name = "rtf_text")]
        [EditorBrowsable(EditorBrowsableState.Never)]
        [Browsable(false)]
        public System.Xml.XmlElement AuxiliaryTextElement
        {
            set {
                // InnerText joins all CDATA children in order, which rejoins the split "]" and
                // "]>" into "]]>".
                this.rtf_text = value.InnerText;
            }
            get
            {
                const string CdataEnd = "]]>";

                // controlChar is "]" and CdataStart is "]>", so a "]]>" in the text is split as
                // "]" closing one section and "]>" opening the next, because a CDATA section
                // cannot contain "]]>".
                string controlChar = CdataEnd.Substring(0, 1);
                string CdataStart = CdataEnd.Substring(controlChar.Length);

                string line = this.rtf_text;

                string value;
                bool cdataStarted = false;
                ArrayList sections = new ArrayList(); // serialization code as created by rtf_text
                string text = line ?? string.Empty;
                // The do/while always adds at least one section, so empty or null text still
                // yields one empty CDATA child. Example: "a]]>b" gives the sections "a]" and
                // "]>b".
                do
                {
                    // Each pass cuts off the text up to and including the first "]]>". Later
                    // sections get the "]>" prefix back so no characters are lost.
                    int cdataEndPos = text.IndexOf(CdataEnd); // search for CDataEnd

                    if (cdataEndPos >= 0)
                    {
                        if (!cdataStarted)
                        {
                            value = text.Substring(0, cdataEndPos);
                        }
                        else
                        {
                            value = CdataStart + text.Substring(0, cdataEndPos);
                        }
                        value += controlChar;

                        cdataEndPos += CdataEnd.Length;
                        text = text.Substring(cdataEndPos, text.Length - cdataEndPos);

                        cdataStarted = true;
                    }
                    else
                    {
                        value = cdataStarted ? CdataStart + text : text;
                        text = string.Empty;
                    }
                    sections.Add(value);
                } while (text.Length > 0);

                System.Xml.XmlCDataSection cdata = null;
                System.Xml.XmlDocument doc = new System.Xml.XmlDocument();
                System.Xml.XmlElement textNode = doc.CreateElement("rtf_text");
                // One CDATA node per section, in order; reordering them would scramble the text on
                // reload.
                for (int i = 0, count = sections.Count; i < count; i++)
                {
                    text = sections[i].ToString();
                    cdata = doc.CreateCDataSection(text);
                    textNode.AppendChild(cdata);
                }

                return textNode;
            }
        }

 
        /// <summary>Writes SK information for this text.</summary>
        /// <param name="w">Native SK serializer.</param>
        public override void Write(SkcWriter w, ArrayList al)
        {
            string rtf = rtf_text;
            bool resizeflag = AutoResizeFlag;
            // Bit 16 is always set and exactly one alignment bit is added. Center gives 18, Right
            // gives 20, and anything else gives 17.
            int align = 16;

            switch (text_align_type)
            {
                case TextAlignType.Center:
                    align |= 2;
                    break;
                case TextAlignType.Right:
                    align |= 4;
                    break;
                default:
                    align |= 1;
                    break;
            }
            // Null or empty text writes nothing at all and leaves SkcWritten unchanged.
            if (null != rtf && rtf.Length > 0)
            {
                // object-type-text
                w.WriteObjectProperty(SkcWriter.SkObjectsType.text);
                
                // coords
                if (null != Coords)
                {
                    ChemGraphicsObject.SkRect ptRect = CTCoords2SkCoords( Coords, w );
                    w.WritePropertyList(SkcWriter.SkPropertiesType.Obj_coords,
                                    ptRect.leftx, ptRect.topy, ptRect.rightx, ptRect.bottomy);
                }

                // rtf_text. Used to use sets of MLTextProperty ICUTF8 chunks for this,
                // but problems with /p and partial-text-colors might cause issues.
                // When the text is all one color and there are no \p, we write RTF
                // so that the other native clients can use the rtf_text directly
                // itself for display. If that case is not true, we continue use the
                // old technique of MLTextProperty ICUTF8 chunks.
                // Solvents has another mode: 
                // \trbrdrt(top) \clbrdrt(left) present means tlc solvent like: "1:4:5 FIC THF"
                // So in this case, we have to encode the text in either UTF-8 or Latin-1:  
                if (rtf.Contains(@"trbrdrt") && rtf.Contains(@"clbrdrt") || (rtf.Contains(@"\cf0") || rtf.Contains(@"\highlight0")))
                {
                    w.WritePropertyBinary(SkcWriter.SkPropertiesType.CALSARIXEditRTFOrPartColortext, DrawUtil.Encoding.GetBytes(rtf), true);
                }
                else
                {
                    w.writeCALSARIXTextProperty(rtf, true, resizeflag, align, formula_mode, (float)font_scale);
                }
                
                // colors
                if (PenColor.A > 0)
                {
                    w.WriteColorProperty(SkcWriter.SkPropertiesType.Pen_RGB2Color, PenColor);
                }
                if (FillColor.A > 0)
                {
                    w.WriteColorProperty(SkcWriter.SkPropertiesType.Fill_RGB2Color, FillColor);
                }
                if (Transparent)
                {
                    w.WriteProperty(SkcWriter.SkPropertiesType.Transparent);
                }
                SkcWritten = true;
            }
        }

        /// <summary>
        /// Translate the text by a specific amount.
        /// </summary>
        /// <param name="xtrans">The amount the text should be moved in the x</param>
        /// <param name="ytrans">The amount the text should be moved in the y</param>
        /// <param name="ztrans">The amount the text should be moved in z</param>
        public override void Translate(double xtrans, double ytrans, double ztrans)
        {
            base.Translate(xtrans, ytrans, ztrans);
            // The crop area is moved along with the coords in x and y. Only the base translate
            // receives z.
            TranslateCrop( xtrans, ytrans );
        }

        public bool ForceResize
        {
            get { return _forceResize; }
            set { _forceResize = value; }
        }
        bool _forceResize = false;
        public bool hidden_text = false;
    }
}
