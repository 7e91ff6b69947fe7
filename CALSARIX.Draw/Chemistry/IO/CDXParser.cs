/*
 * Reads a binary CDX drawing into intermediate CDX objects and then converts them into a Molecule.
 * Parse reads from a supplied MemoryStream or opens a file, checks an eight-byte ASCII signature,
 * then walks 16-bit tags. Tags above 0x8000 open nested objects, smaller ones are length-prefixed
 * properties, and 0x0000 closes the current object. Each Read method consumes one object up to its
 * closing zero and appends its result to shared lists such as fragments, graphics, texts and
 * reactions, while Skip records unsupported tags for a warning. GetMolecule must run after Parse;
 * it builds groups, graphics, atoms, bonds, Sgroups and reactions from those lists in a fixed
 * order, linking them by CDX IDs.
 */
using System.Collections.Generic;
using System.IO;
using System;
using System.Collections;
using System.Text;
using System.Drawing;
using CALSARIX.Draw.Utils;
using CALSARIX.Draw.Nodes;

namespace CALSARIX.Draw.Chemistry.IO
{
    /// <summary>
    /// All read state lives in instance fields that the Read methods fill and GetMolecule consumes,
    /// so one instance handles one document. Nothing in the class empties the unsupported lists or
    /// the unsupported flag. Parse also closes its reader, which closes the stream, so a second
    /// Parse call on the same instance does not start from a clean state.
    /// </summary>
    internal sealed class CDXParser : ICDXParser
    {
        /// <summary>
        /// Tag values of objects that Skip matched in IsUnsupportedObject, each stored once because
        /// of the Contains check before adding. GetUnsupportedFeaturesString turns them into names
        /// through the CDXDatumID description or the enum member name.
        /// </summary>
        List<ushort> unsupportedObjects = new List<ushort>();
        /// <summary>
        /// Display names of unsupported property values, filled by AddUnsupportedProperty and
        /// IsUnsupportedOrbital. Both check Contains first, so each name appears once however often
        /// the value occurs in the document.
        /// </summary>
        List<string> unsupportedProperties = new List<string>();
        /// <summary>
        /// Holds the IOException message when the file cannot be opened. In the finally block of
        /// Parse it is replaced by the unsupported-features report whenever unsupportedObjectsExist
        /// is set.
        /// </summary>
        internal string Warning { get; set; }
        /// <summary>
        /// The file constructor sets Unknown. The MemoryStream constructor leaves the enum's
        /// default value in place until Parse assigns a result.
        /// </summary>
        internal MoleculeIO.CDXReadReport Status { get; set; }
        private const double version = 4.3;
        /// <summary>
        /// Backing field only; the public property also takes into account how many reaction
        /// schemes were read.
        /// </summary>
        private bool rearrangeReaction;
        /// <summary>
        /// One flag covers both unsupported objects and unsupported property values. It decides
        /// between Success and SuccessWithWarning and whether Parse builds the warning text.
        /// </summary>
        private bool unsupportedObjectsExist = false;
        /// <summary>
        /// When non-null, Parse reads from this stream instead of opening fileName. Closing the
        /// BinaryReader in Parse's finally block also closes this stream, which belongs to the
        /// caller.
        /// </summary>
        MemoryStream memoryStream;

        /// <summary>
        /// Reports true only when it was set to true and at most one reaction scheme was read. For
        /// example, set to true for a document with two schemes, the getter returns false; with one
        /// scheme it returns true.
        /// </summary>
        public bool RearrangeReaction
        {
            get { return rearrangeReaction && !(reactions.Count > 1); }
            set { rearrangeReaction = value; }
        }
        public bool UnsupportedObjectsExist { get { return unsupportedObjectsExist; } }

        /// <summary>
        /// Looks up the description text that CDXConstants gives for the enum value and falls back
        /// to the member name. An integer cast to the enum that matches no member makes
        /// Enum.GetName return null, so nothing is recorded for it.
        /// </summary>
        private void AddUnsupportedProperty(Type enumType, Enum property)
        {
            String value = CDXConstants.GetEnumValueDescription(property); 

            if (string.IsNullOrEmpty(value))
            {
                value = Enum.GetName(property.GetType(), property);
            }

            if (!string.IsNullOrEmpty(value) && !unsupportedProperties.Contains(value))
            {
                unsupportedProperties.Add(value);
            }
        }

        /// <summary>
        /// Computed on demand from the flag, so a value flagged late in the stream still turns a
        /// clean read into SuccessWithWarning.
        /// </summary>
        private MoleculeIO.CDXReadReport SuccessState
        {
            get { return UnsupportedObjectsExist ? MoleculeIO.CDXReadReport.SuccessWithWarning : MoleculeIO.CDXReadReport.Success; }
        }

        /// <summary>
        /// The file name goes to the base constructor and is opened only later, in Parse. Status
        /// starts as Unknown, so a parser on which Parse never ran reports Unknown.
        /// </summary>
        public CDXParser(string fileName)
            : base(fileName)
        {
            Status = MoleculeIO.CDXReadReport.Unknown;
        }

        /// <summary>
        /// Passes null as the file name. Parse checks memoryStream first, so the file branch is
        /// never taken for this instance, and Parse closes the caller's stream when it finishes.
        /// </summary>
        public CDXParser(MemoryStream memoryStream)
            : base(null)
        {
            this.memoryStream = memoryStream;
        }

        /// <summary>
        /// Returns true only when Status ends as Success or SuccessWithWarning. Control runs the
        /// header check, the two leading document properties, then the tag loop, handing each
        /// object tag to ReadObject, which fills the shared lists. Running out of data inside any
        /// reader raises EndOfStreamException, which is reported as success, so a truncated file
        /// yields whatever was read before the cut. Any other exception sets Unknown and returns
        /// false, but the lists keep the objects read so far.
        /// </summary>
        internal override bool Parse()
        {
            BinaryReader binaryReader = null;

            try
            {
                byte[] propertyBuffer;

                //file header;
                if (memoryStream != null)
                {
                    // The reader wraps the caller's stream at its current position, and nothing
                    // here rewinds it. A stream left at its end gives a short header read, which
                    // fails the signature check.
                    binaryReader = new BinaryReader(memoryStream);
                }
                else
                {
                    try
                    {
                        // FileShare.ReadWrite lets the file be read while another process has it
                        // open for writing. Only IOException is caught here, which covers
                        // FileNotFoundException and DirectoryNotFoundException.
                        // UnauthorizedAccessException is not an IOException and reaches the
                        // general catch, giving Unknown. The early return still runs the finally
                        // block.
                        binaryReader = new BinaryReader(File.Open(fileName, FileMode.Open, FileAccess.Read, FileShare.ReadWrite));
                    }
                    catch (IOException ex)
                    {
                        Warning = ex.Message;
                        this.Status = MoleculeIO.CDXReadReport.CannotOpenFile;
                        return false;
                    }
                }

                // ReadBytes returns fewer bytes, rather than throwing, when the stream holds less
                // than eight. An empty or tiny input therefore fails the signature comparison and
                // reports WrongFileHeader.
                propertyBuffer = binaryReader.ReadBytes(8);
                if (!Encoding.ASCII.GetString(propertyBuffer).Equals("VjCD0100"))
                {
                    this.Status = MoleculeIO.CDXReadReport.WrongFileHeader;
                    return false;
                }
                // The twenty bytes after the signature are consumed without interpretation, so the
                // first tag is read at the right offset.
                binaryReader.ReadBytes(20);

                // The first two tags are expected to be the creation program and the document
                // name. When a tag differs, its value is still consumed with GetPropertyValue, so
                // the stream stays aligned; both branches assume the tag is a property, not an
                // object. Encoding.ASCII turns bytes above 0x7F into '?'.
                ushort tag = binaryReader.ReadUInt16();
                if (tag == (ushort)CDXConstants.CDXDatumID.kCDXProp_CreationProgram)
                {
                    propertyBuffer = GetPropertyValue(binaryReader);
                    programName = Encoding.ASCII.GetString(propertyBuffer);
                }
                else
                {
                    GetPropertyValue(binaryReader);
                }
                tag = binaryReader.ReadUInt16();
                if (tag == (ushort)CDXConstants.CDXDatumID.kCDXProp_Name)
                {
                    propertyBuffer = GetPropertyValue(binaryReader);
                    documentName = Encoding.ASCII.GetString(propertyBuffer);
                }
                else
                {
                    GetPropertyValue(binaryReader);
                }


                tag = binaryReader.ReadUInt16();

                // A lone zero tag, such as the close of a page whose contents ReadObject left at
                // this level, is absorbed by the extra read at the bottom of the loop.
                while (tag != 0x0000)
                {
                    // Tags strictly greater than 0x8000 go to ReadObject with parent id 0, which
                    // marks them as top-level; 0x8000 itself is treated as a property. The return
                    // value is not kept here; most readers store their result in a list
                    // themselves, and ReadObject stores texts.
                    if (tag > 0x8000)//read object
                    {
                        ReadObject(binaryReader, tag, 0);
                    }
                    else
                    {
                        // Window position and size go through GetPointValue, so they get the same
                        // division by 65536 and unit scaling as drawing coordinates.
                        if (tag == (ushort)CDXConstants.CDXDatumID.kCDXProp_Window_Position)
                        {
                            windowPosition = GetPointValue(binaryReader);
                        }
                        else if (tag == (ushort)CDXConstants.CDXDatumID.kCDXProp_Window_Size)
                        {
                            windowSize = GetPointValue(binaryReader);
                        }
                        else if (tag == (ushort)CDXConstants.CDXDatumID.kCDXProp_ColorTable)
                        {
                            ReadColorTable(binaryReader);
                        }
                        else if (tag == (ushort)CDXConstants.CDXDatumID.kCDXProp_FontTable)
                        {
                            ReadFontTable(binaryReader);
                        }
                        else if (tag == (ushort)CDXConstants.CDXDatumID.kCDXProp_ChainAngle)
                        {
                            // These known document settings are consumed exactly like unknown
                            // ones: GetPropertyValue reads the length and skips the bytes. Nothing
                            // at this level is checked against IsUnsupportedProperty, so top-level
                            // properties never add to the warning.
                            GetPropertyValue(binaryReader);
                        }
                        else if (tag == (ushort)CDXConstants.CDXDatumID.kCDXProp_BondSpacing)
                        {
                            GetPropertyValue(binaryReader);
                        }
                        else if (tag == (ushort)CDXConstants.CDXDatumID.kCDXProp_BondLength)
                        {
                            // The length word is read and ignored, and a 4-byte value is assumed.
                            // Integer division by 65536 keeps only the whole part: a stored
                            // 1966080 (0x001E0000) gives 30, and 2000000 also gives 30.
                            binaryReader.ReadInt16();
                            var spValue = binaryReader.ReadInt32();
                            bondLength = spValue / 65536;
                        }
                        else if (tag == (ushort)CDXConstants.CDXDatumID.kCDXProp_BoldWidth)
                        {
                            GetPropertyValue(binaryReader);
                        }
                        else if (tag == (ushort)CDXConstants.CDXDatumID.kCDXProp_LineWidth)
                        {
                            GetPropertyValue(binaryReader);
                        }
                        else if (tag == (ushort)CDXConstants.CDXDatumID.kCDXProp_LabelStyle)
                        {
                            GetPropertyValue(binaryReader);
                        }
                        else
                        {
                            GetPropertyValue(binaryReader);
                        }
                    }
                    // After each item the next tag is read, and a zero is followed by one more
                    // read, so the loop stops only when that second tag is also zero. For example,
                    // 0x0000 then 0x0000 ends the document, while 0x0000 followed by an object tag
                    // carries on with that object.
                    tag = binaryReader.ReadUInt16();
                    if (tag == 0x0000)
                    {
                        tag = binaryReader.ReadUInt16();
                    }
                }

                // Reaching here means the closing zero pair was seen. The result still depends on
                // whether any unsupported content was flagged.
                Status = SuccessState;
            }
            catch (EndOfStreamException)
            {
                // Treated as success, so a file cut off mid-object loads partially and Parse
                // returns true. Readers that add their object to a list before their property loop
                // already hold the object that was being read when the data ran out.
                Status = SuccessState;
            }
            catch
            {
                // Any other failure, such as a negative count reaching ReadBytes or a negative
                // array size, sets Unknown and makes Parse return false.
                Status = MoleculeIO.CDXReadReport.Unknown;
            }

            finally
            {
                if (binaryReader != null)
                {
                    // Closing the reader also closes its underlying stream, whether it was opened
                    // here or passed in by the caller.
                    binaryReader.Close();
                }
                // Runs even after an early return or a failure, so Warning is rebuilt from
                // whatever was flagged before the stop. If nothing was flagged, an IOException
                // message set earlier survives.
                if (UnsupportedObjectsExist)
                {
                    Warning = GetUnsupportedFeaturesString();
                }
            }
            return Status == MoleculeIO.CDXReadReport.Success || Status == MoleculeIO.CDXReadReport.SuccessWithWarning;
        }

        /// <summary>
        /// Dispatches an object tag to its reader and returns the built object, or null for Page
        /// and for tags passed to Skip. Fragment, Group, SceneSetObject and PlasmidMapObject all go
        /// through ReadFragment, the last three as groups; Integral and Chain are read as geometry.
        /// Because Chain is handled here first, the IsUnsupportedObject check in Skip sees it only
        /// when it is nested in an object whose reader does not handle it.
        /// </summary>
        private CDXObject ReadObject(BinaryReader binaryReader, int tag, uint parentId)
        {
            if (tag == (int)CDXConstants.CDXObject.Page)
            {
                // Only the page's 4-byte id is consumed. Its properties and children are then read
                // by the caller's loop as if they sat at that level, and the page's closing zero
                // is absorbed by Parse's extra-read rule.
                binaryReader.ReadUInt32();
            }
            else if (tag == (int)CDXConstants.CDXObject.fragment)
            {
                return ReadFragment(binaryReader, parentId, CDXGroupType.Fragment);
            }
            else if (tag == (int)CDXConstants.CDXObject.Group)
            {
                return ReadFragment(binaryReader, parentId, CDXGroupType.Group);
            }
            else if (tag == (int)CDXConstants.CDXObject.SceneSetObject)
            {
                return ReadFragment(binaryReader, parentId, CDXGroupType.Group);
            }
            else if (tag == (int)CDXConstants.CDXObject.Scheme)
            {
                return ReadReactionScheme(binaryReader, parentId);
            }
            else if (tag == (int)CDXConstants.CDXObject.Graphic)
            {
                return ReadGraphic(binaryReader, parentId);
            }
            else if (tag == (int)CDXConstants.CDXObject.Curve)
            {
                return ReadCurve(binaryReader, parentId);
            }
            else if (tag == (int)CDXConstants.CDXObject.BracketedGroup)
            {
                return ReadBracketGroup(binaryReader, parentId);
            }
            else if (tag == (int)CDXConstants.CDXObject.Arrow)
            {
                return ReadArrow(binaryReader, parentId);
            }
            else if (tag == (int)CDXConstants.CDXObject.Text)
            {
                // ReadText does not add to texts itself, so this caller does. Label texts read
                // through ReadNode or ReadAltGroup stay out of the list and are not drawn by
                // GetMolecule as separate text objects.
                CDXText text = ReadText(binaryReader, parentId);
                texts.Add(text);
                return text;
            }
            else if (tag == (int)CDXConstants.CDXObject.EmbeddedObject)
            {
                return ReadEmbeddedObject(binaryReader, parentId);
            }
            else if (tag == (int)CDXConstants.CDXObject.GenericNestedObject)
            {
                return ReadAltGroup(binaryReader, parentId);
            }
            else if (tag == (int)CDXConstants.CDXObject.Rlogic)
            {
                return ReadRLogic(binaryReader, parentId);
            }
            else if (tag == (int)CDXConstants.CDXObject.BioShape)
            {
                return ReadBioshape(binaryReader, parentId);
            }
            else if (tag == (int)CDXConstants.CDXObject.ChemicalProperty)
            {
                return ReadChemicalProperty(binaryReader, parentId);
            }
            else if (tag == (int)CDXConstants.CDXObject.PlasmidMapObject)
            {
                return ReadFragment(binaryReader, parentId, CDXGroupType.Group);
            }
            else if (tag == (int)CDXConstants.CDXObject.Integral || tag == (int)CDXConstants.CDXObject.Chain)
            {//read same as geometry
                return ReadGeometry(binaryReader, parentId);
            }
            else
            {
                // Unknown tags are consumed by Skip, which also records them when they are on the
                // unsupported list. Null is returned, so callers see no object.
                Skip(binaryReader, (ushort)tag);
            }
            return null;
        }

        /// <summary>
        /// The bioshape is added to bioshapes before its properties are read, so if the data ends
        /// inside it the partly filled object is still processed by GetMolecule. Two bioshape types
        /// are recorded as unsupported but kept, so they still go through the resource lookup in
        /// GetMolecule.
        /// </summary>
        private CDXObject ReadBioshape(BinaryReader binaryReader, uint parentId)
        {
            var bioshape = new CDXBioshape(binaryReader.ReadUInt32(), parentId);
            bioshapes.Add(bioshape);
            ushort tag = binaryReader.ReadUInt16();
            while (tag != 0x0000)
            {
                if (tag == (ushort)CDXConstants.CDXDatumID.kCDXProp_BoundingBox)
                {
                    bioshape.BoundingRect = GetBoundingBoxValue(binaryReader);
                }
                else if (tag == (ushort)CDXConstants.CDXDatumID.kCDXProp_ZOrder)
                {
                    bioshape.ZOrder = GetPropertyIntValue(binaryReader);
                }
                else if (tag == (ushort)CDXConstants.CDXDatumID.kCDXProp_3DPosition)
                {
                    // The 3D position becomes CenterPoint. With the two axis end points it later
                    // gives the half-axis lengths and the rotation that GetMolecule applies to the
                    // resource drawing.
                    bioshape.CenterPoint = GetPoint3dValue(binaryReader);

                }
                else if (tag == (ushort)CDXConstants.CDXDatumID.kCDXProp_MajorAxisEnd3D)
                {
                    bioshape.MajorAxisEndPoint = GetPoint3dValue(binaryReader);

                }
                else if (tag == (ushort)CDXConstants.CDXDatumID.kCDXProp_MinorAxisEnd3D)
                {
                    bioshape.MinorAxisEndPoint = GetPoint3dValue(binaryReader);
                }
                else if (tag == (ushort)CDXConstants.CDXDatumID.kCDXProp_BioshapeType)
                {
                    bioshape.BioshapeType = GetPropertyIntValue(binaryReader);
                    if (bioshape.BioshapeType == (int)CDXConstants.CDXBioshapeType.HIV_RT_INHIBITOR ||
                        bioshape.BioshapeType == (int)CDXConstants.CDXBioshapeType.HIV_RT_INHIBITOR_2)
                    {
                        unsupportedObjectsExist = true;
                        AddUnsupportedProperty(typeof(CDXConstants.CDXBioshapeType), (CDXConstants.CDXBioshapeType)bioshape.BioshapeType);
                    }
                    
                }
                else
                {
                    Skip(binaryReader, tag);
                }
                tag = binaryReader.ReadUInt16();
            }
            return bioshape;
        }

        /// <summary>
        /// Called only from ReadFragment, for a page nested in a fragment. The page becomes a
        /// CDXGraphic with GraphicType 3, added to graphics, and its children are read with the
        /// enclosing fragment's id as parent, not the page's id. Each child is shifted by the
        /// page's bounding-box location as it stands at that moment.
        /// </summary>
        private void ReadPage(BinaryReader binaryReader, uint parentId)
        {
            var graphics = new CDXGraphic(binaryReader.ReadUInt32(), parentId);
            graphics.GraphicType = 3;
            this.graphics.Add(graphics);

            ushort tag = binaryReader.ReadUInt16();
            while (tag != 0x0000)
            {
                if (tag > 0x8000)
                {
                    var child = ReadObject(binaryReader, tag, parentId);
                    if (child != null)
                    {
                        
                        // If the page's BoundingBox property comes after a child, that child is
                        // offset by whatever BoundingRect held at the time rather than by the
                        // stored box, so property order decides the shift.
                        child.Offset(graphics.BoundingRect.Location);

                        if (child is CDXFragment && (child as CDXFragment).GroupType == CDXGroupType.Group)
                        {
                            // A group's fragments and graphics were read into the shared lists
                            // with the group's id as parent, and OffsetChilds walks those lists to
                            // move them too.
                            OffsetChilds(child as CDXFragment, graphics.BoundingRect.Location);
                        }
                    }
                }
                else
                {
                    if (tag == (ushort)CDXConstants.CDXDatumID.kCDXProp_BoundingBox)
                    {
                        graphics.BoundingRect = GetBoundingBoxValue(binaryReader);
                    }
                    else
                    {
                        Skip(binaryReader, tag);
                    }
                }
                tag = binaryReader.ReadUInt16();
            }
        }

        /// <summary>
        /// Applies the same offset to every fragment whose ParentID is this fragment's id,
        /// recursing into each, and to the graphics directly under it. Graphics under deeper
        /// fragments are reached through the recursion; texts are not moved. Example: group G
        /// holding fragment F, which holds fragment F2, moves F and F2 and any graphic whose parent
        /// is G, F or F2.
        /// </summary>
        private void OffsetChilds(CDXFragment parentFrag, Point point)
        {
            //offset internal fragments in groups
            foreach (CDXFragment fr in fragments)
            {
                if (parentFrag.ID == fr.ParentID)
                {
                    fr.Offset(point);
                    OffsetChilds(fr, point);
                }
            }
            foreach (CDXGraphic gr in graphics)
            {
                if (parentFrag.ID == gr.ParentID)
                {
                    gr.Offset(point);
                }
            }
        }

        /// <summary>
        /// Returns an empty string when nothing was flagged. Otherwise the text has a fixed
        /// heading, an "Unsupported objects:" section if any tags were recorded and an "Unsupported
        /// properties:" section if any names were, each entry indented by two spaces. The heading
        /// passed to AppendLine already holds \r\n\r\n, so three line breaks follow it.
        /// </summary>
        private string GetUnsupportedFeaturesString()
        {
            StringBuilder message = new StringBuilder();

            if (!UnsupportedObjectsExist)
            {
                return string.Empty;
            }

            message.AppendLine("CDX data contains unsupported features!\r\n\r\n");

            if (unsupportedObjects.Count > 0)
            {
                message.AppendLine("Unsupported objects:");
            }

            foreach (ushort tag in unsupportedObjects)
            {
                // Object tags are cast to CDXDatumID for the lookup. A tag with neither a
                // description nor an enum name there is left out, although its section heading is
                // still printed.
                string value = CDXConstants.GetEnumValueDescription((CDXConstants.CDXDatumID)tag);

                if (string.IsNullOrEmpty(value))
                {
                    value = Enum.GetName(typeof(CDXConstants.CDXDatumID), tag);
                }

                if (!string.IsNullOrEmpty(value))
                {
                    message.AppendLine("  " + value);
                }
            }

            if (unsupportedProperties.Count > 0)
            {
                message.AppendLine("Unsupported properties:");
            }

            foreach (string property in unsupportedProperties)
            {
                message.AppendLine("  " + property);
            }

            return message.ToString();
        }

        /// <summary>
        /// Integral and Chain objects both end up here. The geometry is added to geometries before
        /// its properties are read, and the ids of the objects it relates come from BasisObjects as
        /// 4-byte values.
        /// </summary>
        private CDXGeometry ReadGeometry(BinaryReader binaryReader, uint parentId)
        {
            var geometry = new CDXGeometry(binaryReader.ReadUInt32(), parentId);
            this.geometries.Add(geometry);
            ushort tag = binaryReader.ReadUInt16();
            while (tag != 0x0000)
            {
                if (tag == (ushort)CDXConstants.CDXDatumID.kCDXProp_GeometricFeature)
                {
                    geometry.GeometricFeature = GetPropertyIntValue(binaryReader);
                }
                else if (tag == (ushort)CDXConstants.CDXDatumID.kCDXProp_ConstraintType)
                {
                    geometry.ConstraintType = GetPropertyIntValue(binaryReader);
                }

                else if (tag == (ushort)CDXConstants.CDXDatumID.kCDXProp_ConstraintMin)
                {
                    // The length word is read and ignored, and an 8-byte double follows
                    // unconditionally. The same layout is expected for ConstraintMin,
                    // ConstraintMax and RelationValue.
                    binaryReader.ReadUInt16();
                    geometry.ConstraintMin = binaryReader.ReadDouble();
                }
                else if (tag == (ushort)CDXConstants.CDXDatumID.kCDXProp_ConstraintMax)
                {
                    binaryReader.ReadUInt16();
                    geometry.ConstraintMax = binaryReader.ReadDouble();
                }
                else if (tag == (ushort)CDXConstants.CDXDatumID.kCDXProp_BasisObjects)
                {
                    geometry.AddObjects(GetObjectIDArray(binaryReader));
                }
                else if (tag == (ushort)CDXConstants.CDXDatumID.kCDXProp_RelationValue)
                {
                    binaryReader.ReadUInt16();
                    geometry.RelationValue = binaryReader.ReadDouble();
                }
                else if (tag == (ushort)CDXConstants.CDXDatumID.kCDXProp_BoundingBox)
                {
                    geometry.BoundingRect = GetBoundingBoxValue(binaryReader);
                }
                else
                {//skip
                    Skip(binaryReader, tag);
                }
                tag = binaryReader.ReadUInt16();
            }


            return geometry;
        }

        /// <summary>
        /// Links a named property to the objects listed in BasisObjects and to a text whose ID
        /// equals DisplayID. GetMolecule uses that link to turn the pair into a data Sgroup and to
        /// keep the text from being drawn on its own.
        /// </summary>
        private CDXChemicalProperty ReadChemicalProperty(BinaryReader binaryReader, uint parentId)
        {
            var chemProperty = new CDXChemicalProperty(binaryReader.ReadUInt32(), parentId);
            this.chemicalProperties.Add(chemProperty);
            ushort tag = binaryReader.ReadUInt16();
            while (tag != 0x0000)
            {
                if (tag == (ushort)CDXConstants.CDXDatumID.kCDXProp_Name)
                {
                    // The name is read with a plain 16-bit length, without the 0xFFFF
                    // extended-length form that GetPropertyValue handles. It is decoded with
                    // Encoding.Default, the platform's default encoding, rather than ASCII.
                    ushort p = binaryReader.ReadUInt16();
                    byte[] buf = binaryReader.ReadBytes(p);
                    chemProperty.Name = Encoding.Default.GetString(buf);
                }
                else if (tag == (ushort)CDXConstants.CDXDatumID.kCDXProp_BasisObjects)
                {
                    chemProperty.AddObjects(GetObjectIDArray(binaryReader));
                }
                else if (tag == (ushort)CDXConstants.CDXDatumID.kCDXProp_ChemicalPropertyDisplayID)
                {
                    chemProperty.DisplayID = GetPropertyIntValue(binaryReader);
                }
                else
                {//skip
                    Skip(binaryReader, tag);
                }
                tag = binaryReader.ReadUInt16();
            }

            return chemProperty;
        }

        /// <summary>
        /// The R-logic object is added to rLogics first, and each RLogicItem child is read inline
        /// with the logic object's id as parent. CreateRGroup later matches items to alternative
        /// groups through RGroupNumber.
        /// </summary>
        private CDXRLogic ReadRLogic(BinaryReader binaryReader, uint parentId)
        {
            uint id = binaryReader.ReadUInt32();
            var rLogic = new CDXRLogic(id, parentId);
            rLogics.Add(rLogic);

            ushort tag = binaryReader.ReadUInt16();
            while (tag != 0x0000)
            {
                if (tag == (ushort)CDXConstants.CDXDatumID.kCDXObj_RLogicItem)
                {
                    var rLogicItem = new CDXRLogicItem(binaryReader.ReadUInt32(), id);
                    rLogic.AddItem(rLogicItem);
                    ushort tagItem = binaryReader.ReadUInt16();
                    while (tagItem != 0x0000)
                    {
                        if (tagItem == (ushort)CDXConstants.CDXDatumID.kCDXProp_RLogicGroup)
                        {
                            ushort len = binaryReader.ReadUInt16();
                            // ReadChars counts characters in the reader's encoding, which is UTF-8
                            // for a BinaryReader created without one. For ASCII content, len
                            // characters are exactly len bytes.
                            rLogicItem.Group = new string(binaryReader.ReadChars(len));
                        }
                        else if (tagItem == (ushort)CDXConstants.CDXDatumID.kCDXProp_RLogicOccurrence)
                        {
                            ushort len = binaryReader.ReadUInt16();
                            rLogicItem.Occurrence = new string(binaryReader.ReadChars(len));
                        }
                        else if (tagItem == (ushort)CDXConstants.CDXDatumID.kCDXProp_RLogicIfThenGroup)
                        {
                            ushort len = binaryReader.ReadUInt16();
                            rLogicItem.IfThenGroup = new string(binaryReader.ReadChars(len));
                        }
                        else if (tagItem == (ushort)CDXConstants.CDXDatumID.kCDXProp_RLogicRestH)
                        {
                            // Only the length word is consumed; the presence of the tag alone sets
                            // RestH.
                            binaryReader.ReadUInt16();//keywords
                            rLogicItem.RestH = true;
                        }
                        else
                        {//skip
                            Skip(binaryReader, tagItem);
                        }
                        tagItem = binaryReader.ReadUInt16();
                    }
                }
                else if (tag == (ushort)CDXConstants.CDXDatumID.kCDXProp_BoundingBox)
                {
                    rLogic.BoundingRect = GetBoundingBoxValue(binaryReader);
                }
                else
                {//skip
                    Skip(binaryReader, tag);
                }
                tag = binaryReader.ReadUInt16();
            }
            return rLogic;
        }

        /// <summary>
        /// Unlike most readers, this one adds the bracket group to bracketGroups only after its
        /// closing zero, so a group cut off by the end of the data is dropped. Nested bracketed
        /// groups are read recursively with this group's id as parent and add themselves. The
        /// connector branch collects crossing-bond ids, inner-atom ids and bracket graphic ids into
        /// this group.
        /// </summary>
        private CDXBracketGroup ReadBracketGroup(BinaryReader binaryReader, uint parentid)
        {
            var bracketGroup = new CDXBracketGroup(binaryReader.ReadUInt32(), parentid);
            ushort tag = binaryReader.ReadUInt16();
            while (tag != 0x0000)
            {
                if (tag == (ushort)CDXConstants.CDXObject.CrossingBondConnector)
                {
                    // The connector's own id is read and not kept. Its children are read in a
                    // nested loop that ends at the connector's closing zero.
                    binaryReader.ReadUInt32();
                    ushort tagInt = binaryReader.ReadUInt16();
                    while (tagInt != 0x0000)
                    {
                        if (tagInt == (ushort)CDXConstants.CDXObject.CrossingBond)
                        {
                            ReadCrossingBond(bracketGroup, binaryReader);
                        }
                        else if (tagInt == (ushort)CDXConstants.CDXDatumID.kCDXProp_Bracket_GraphicID)
                        {
                            // The length word is skipped, then a 4-byte graphic id is assumed.
                            // GetMolecule uses these ids only when there are exactly two of them,
                            // as the bracket's two sides.
                            binaryReader.ReadUInt16();//keywordscount
                            bracketGroup.AddGraphicID(binaryReader.ReadUInt32());
                        }
                        else
                        {//skip
                            Skip(binaryReader, tagInt);
                        }
                        tagInt = binaryReader.ReadUInt16();
                    }
                }
                else if (tag == (ushort)CDXConstants.CDXDatumID.kCDXProp_Bracket_Usage)
                {
                    bracketGroup.BracketUsage = GetPropertyIntValue(binaryReader);
                }
                else if (tag == (ushort)CDXConstants.CDXDatumID.kCDXProp_Bracket_ComponentOrder)
                {
                    bracketGroup.ComponentOrder = GetPropertyIntValue(binaryReader);
                }
                else if (tag == (ushort)CDXConstants.CDXDatumID.kCDXProp_Bracket_RepeatCount)
                {
                    binaryReader.ReadUInt16();
                    // The count is stored as a double and truncated toward zero, so 3.0 gives 3
                    // and 2.7 gives 2.
                    bracketGroup.RepeatCount = (int)binaryReader.ReadDouble();
                }
                else if (tag == (ushort)CDXConstants.CDXDatumID.kCDXProp_Polymer_RepeatPattern)
                {
                    bracketGroup.RepeatPattern = GetPropertyIntValue(binaryReader);
                }
                else if (tag == (ushort)CDXConstants.CDXDatumID.kCDXProp_BracketedObjects)
                {
                    // The list is read as len / 4 four-byte ids, so a length of 12 gives three
                    // ids. SgroupFromCDX matches these ids against atom RefIds.
                    int len = binaryReader.ReadUInt16();
                    for (int i = 0; i < len / 4; i++)
                    {
                        bracketGroup.AddObjectID(binaryReader.ReadUInt32());
                    }
                }
                else if (tag == (ushort)CDXConstants.CDXDatumID.kCDXProp_Bracket_SRULabel)
                {
                    // The label is a detached CDXText with id 0, parented to the bracket. Only its
                    // raw bytes are used later, as the text of an SRU Sgroup.
                    bracketGroup.SRULabel = new CDXText(0, bracketGroup.ID);
                    ReadTextValue(binaryReader, bracketGroup.SRULabel);
                }
                else if (tag == (ushort)CDXConstants.CDXDatumID.kCDXProp_BoundingBox)
                {
                    bracketGroup.BoundingRect = GetBoundingBoxValue(binaryReader);
                }
                else if (tag == (int)CDXConstants.CDXObject.BracketedGroup)
                {
                    ReadBracketGroup(binaryReader, bracketGroup.ID);
                }
                else
                {//skip
                    Skip(binaryReader, tag);
                }
                tag = binaryReader.ReadUInt16();
            }
            this.bracketGroups.Add(bracketGroup);
            return bracketGroup;
        }

        /// <summary>
        /// Reads one crossing-bond object. Its id is discarded, and the bond and inner-atom ids are
        /// appended to the bracket group, so all crossing bonds under one connector land in the
        /// same lists. Each id assumes a 4-byte value after the length word.
        /// </summary>
        private void ReadCrossingBond(CDXBracketGroup cdxObj, BinaryReader binaryReader)
        {
            binaryReader.ReadUInt32();
            ushort tagInt = binaryReader.ReadUInt16();
            while (tagInt != 0x0000)
            {
                if (tagInt == (ushort)CDXConstants.CDXDatumID.kCDXProp_Bracket_BondID)
                {
                    binaryReader.ReadUInt16();
                    cdxObj.AddBondID(binaryReader.ReadUInt32());
                }
                else if (tagInt == (ushort)CDXConstants.CDXDatumID.kCDXProp_Bracket_InnerAtomID)
                {
                    binaryReader.ReadUInt16();
                    cdxObj.AddInnerAtomID(binaryReader.ReadUInt32());
                }
                else
                {//skip
                    Skip(binaryReader, tagInt);
                }
                tagInt = binaryReader.ReadUInt16();
            }
        }

        /// <summary>
        /// Picture data under MacPICT or WindowsMetafile is read with a plain 16-bit length,
        /// without extended-length support or the cap to the remaining bytes. The object is added
        /// to embObjects after its closing zero.
        /// </summary>
        private CDXEmbeddedObject ReadEmbeddedObject(BinaryReader binaryReader, uint parentid)
        {
            var embeddedObj = new CDXEmbeddedObject(binaryReader.ReadUInt32(), parentid);
            ushort tagInt = binaryReader.ReadUInt16();
            while (tagInt != 0x0000)
            {
                if (tagInt == (ushort)CDXConstants.CDXDatumID.kCDXProp_ZOrder)
                {
                    embeddedObj.ZOrder = GetPropertyIntValue(binaryReader);
                }
                else if (tagInt == (ushort)CDXConstants.CDXDatumID.kCDXProp_BoundingBox)
                {
                    embeddedObj.BoundingRect = GetBoundingBoxValue(binaryReader);
                }
                else if (tagInt == (ushort)CDXConstants.CDXDatumID.kCDXProp_RotationAngle)
                {
                    embeddedObj.RotationAngle = GetPropertyIntValue(binaryReader);
                }
                else if (tagInt == (ushort)CDXConstants.CDXDatumID.kCDXProp_MacPICT || tagInt == (ushort)CDXConstants.CDXDatumID.kCDXProp_WindowsMetafile)
                {
                    ushort len = binaryReader.ReadUInt16();
                    byte[] buf = binaryReader.ReadBytes(len);
                    embeddedObj.Metafile = buf;
                }
                else if (tagInt == (ushort)CDXConstants.CDXDatumID.kCDXProp_OLEObject || tagInt == (ushort)CDXConstants.CDXDatumID.kCDXProp_EnhancedMetafile)
                {
                    // When a size-in-bytes property came first, exactly that many bytes are read
                    // with no length prefix, capped at what remains. Otherwise the payload is read
                    // by its own length prefix. The result therefore depends on property order.
                    if (embeddedObj.ObjectSize != 0)
                    {
                        // Example of the cap: with ObjectSize 5000 and only 1200 bytes left, 1200
                        // bytes are read. The next tag read then hits the end of the stream, which
                        // Parse reports as success.
                        byte[] buf = binaryReader.ReadBytes(LimitToRemaining(binaryReader, embeddedObj.ObjectSize));
                        embeddedObj.OleObject = buf;
                    }
                    else
                    {
                        byte[] buf = GetPropertyValue(binaryReader);
                        embeddedObj.OleObject = buf;
                    }
                }
                else if (tagInt == (ushort)CDXConstants.CDXDatumID.kCDXProp_UnCompressedOLEObjectSize)
                {
                    // The size affects only an OLE or enhanced-metafile payload that comes after
                    // this property.
                    embeddedObj.ObjectSize = GetPropertyIntValue(binaryReader);
                }
                else
                {//skip
                    Skip(binaryReader, tagInt);
                }
                tagInt = binaryReader.ReadUInt16();
            }
            embObjects.Add(embeddedObj);
            return embeddedObj;
        }

        /// <summary>
        /// Each font table replaces the previous one, so the last table in the document wins.
        /// Entries are keyed by their 16-bit font id through the indexer, so a duplicate id keeps
        /// the later font. Every font is created at size 10, with only its family name taken from
        /// the file.
        /// </summary>
        private void ReadFontTable(BinaryReader binaryReader)
        {
            if (fonts == null)
            {
                fonts = new Dictionary<uint, Font>();
            }
            else
            {
                fonts.Clear();
            }

            // The first two words are consumed as a header, and the third is the entry count. Each
            // entry is an id, a character-set word, a name length and the name bytes.
            var len = binaryReader.ReadUInt16();
            var countFont = binaryReader.ReadUInt16();

            var count = (uint)binaryReader.ReadUInt16();
            //fill fonts dictionary
            for (int i = 0; i < count; i++)
            {
                var id = (uint)binaryReader.ReadUInt16();
                var charSetTag = binaryReader.ReadUInt16();
                var fontNameLength = (uint)binaryReader.ReadUInt16();
                byte[] buf = binaryReader.ReadBytes((int)fontNameLength);
                // The name bytes are decoded with Encoding.Default.
                Font fo = new Font(Encoding.Default.GetString(buf), 10);
                fonts[id] = fo;
            }
        }

        /// <summary>
        /// ReadText does not add the text to any list; its callers decide. Properties can come in
        /// any order, and a later occurrence of the same tag overwrites the earlier value.
        /// </summary>
        private CDXText ReadText(BinaryReader binaryReader, uint parentid)
        {
            var text = new CDXText(binaryReader.ReadUInt32(), parentid);
            ushort tagInt = binaryReader.ReadUInt16();
            //fill text;
            while (tagInt != 0x0000)
            {
                if (tagInt == (ushort)CDXConstants.CDXDatumID.kCDXProp_ZOrder)
                {
                    text.ZOrder = GetPropertyIntValue(binaryReader);
                }
                else if (tagInt == (ushort)CDXConstants.CDXDatumID.kCDXProp_BoundingBox)
                {
                    text.BoundingRect = GetBoundingBoxValue(binaryReader);
                }
                else if (tagInt == (ushort)CDXConstants.CDXDatumID.kCDXProp_Justification)
                {
                    text.Justification = GetPropertyIntValue(binaryReader);
                }
                else if (tagInt == (ushort)CDXConstants.CDXDatumID.kCDXProp_LineStarts)
                {
                    binaryReader.ReadUInt16();
                    // The length word is skipped. A 16-bit count follows, then that many 16-bit
                    // line-start positions, which are widened to uint.
                    ushort linesNumber = binaryReader.ReadUInt16();
                    uint[] lineStarts = new uint[linesNumber];
                    for (int i = 0; i < linesNumber; i++)
                    {
                        lineStarts[i] = binaryReader.ReadUInt16();
                    }
                    text.LineStarts = lineStarts;
                }
                else if (tagInt == (ushort)CDXConstants.CDXDatumID.kCDXProp_LineHeight)
                {
                    text.LineHeight = GetPropertyIntValue(binaryReader);
                }
                else if (tagInt == (ushort)CDXConstants.CDXDatumID.kCDXProp_InterpretChemically)
                {
                    // Any positive value means true; zero and negative values mean false.
                    text.InterpretChemically = GetPropertyIntValue(binaryReader) > 0 ? true : false;
                }
                else if (tagInt == (ushort)CDXConstants.CDXDatumID.kCDXProp_ForegroundColor)
                {
                    // Stored color indexes are shifted down by two to index the colors list, so a
                    // stored 3 selects colors[1]. Stored values 0 and 1 become negative, and the
                    // color lookups in this class check ForeColor >= 0 first, so those texts keep
                    // the default color.
                    text.ForeColor = GetPropertyIntValue(binaryReader) - 2;
                }
                else if (tagInt == (ushort)CDXConstants.CDXDatumID.kCDXProp_Text)
                {
                    ReadTextValue(binaryReader, text);
                }
                else
                {//skip
                    Skip(binaryReader, tagInt);
                }
                tagInt = binaryReader.ReadUInt16();
            }
            return text;
        }

        /// <summary>
        /// The layout is a total length word, a style-run count, ten bytes per run, then the
        /// characters. The character count is derived: a textLength of 27 with two runs gives 27 −
        /// 2 − 20 = 5 bytes of text. If the runs claim more than the total, the count goes negative
        /// and ReadBytes throws, which Parse reports as Unknown. No 0xFFFF extended length is
        /// recognized here.
        /// </summary>
        private void ReadTextValue(BinaryReader binaryReader, CDXText cdxText)
        {
            ushort textLength = binaryReader.ReadUInt16();
            ushort styleRunCount = binaryReader.ReadUInt16();
            for (int i = 0; i < styleRunCount; i++)
            {
                var styleStart = binaryReader.ReadUInt16();
                var fontId = binaryReader.ReadUInt16();
                var fontFace = binaryReader.ReadUInt16();
                // The stored size is integer-divided by 20, so 240 gives 12 and 250 also gives 12.
                var fontSize = (ushort)(binaryReader.ReadUInt16() / 20);
                // The subtraction happens in int and the cast wraps, so a stored 0 becomes 65534
                // and a stored 1 becomes 65535.
                var contentType = (ushort)(binaryReader.ReadUInt16() - 2);//0-normal,1-symbol,2-gree,3-greek;
                var style = new CDXText.FontStyle(fontId, fontFace, fontSize, contentType);
                cdxText.AddStyleRun(styleStart, style);
            }
            byte[] buf = binaryReader.ReadBytes(textLength - 2 - styleRunCount * 10);
            cdxText.Text = buf;
        }

        /// <summary>
        /// Each color table replaces the previous list. Channels are 16-bit and integer-divided by
        /// 256, so 0xFFFF gives 255 and 0x8000 gives 128; Color.FromArgb(r, g, b) makes the color
        /// fully opaque. List position i corresponds to stored color index i + 2, which matches the
        /// minus-two shift applied to ForeColor values.
        /// </summary>
        private void ReadColorTable(BinaryReader binaryReader)
        {
            if (colors == null)
            {
                colors = new List<Color>();
            }
            else
            {
                colors.Clear();
            }
            var length = binaryReader.ReadUInt16();
            var colorsCount = binaryReader.ReadUInt16();
            for (int i = 0; i < colorsCount; i++)
            {
                var r = binaryReader.ReadUInt16() / 256;
                var g = binaryReader.ReadUInt16() / 256;
                var b = binaryReader.ReadUInt16() / 256;
                colors.Add(Color.FromArgb(r, g, b));
            }
        }

        private CDXReaction ReadReactionScheme(BinaryReader binaryReader, uint parentid)
        {
            //reactions
            CDXReaction reaction = new CDXReaction(binaryReader.ReadUInt32(), parentid);
            // The reaction is added before its steps are read. Every step in the scheme appends
            // its ids to this same CDXReaction, so one scheme yields one reaction however many
            // steps it has.
            reactions.Add(reaction);
            ushort tag = binaryReader.ReadUInt16();

            while (tag != 0x0000)
            {
                if (tag == (ushort)CDXConstants.CDXObject.ReactionStep)
                {
                    ReadReactionStep(binaryReader, reaction);
                }
                else
                {
                    Skip(binaryReader, tag);
                }
                tag = binaryReader.ReadUInt16();
            }
            return reaction;
        }

        private void ReadReactionStep(BinaryReader binaryReader, CDXReaction reaction)
        {
            // The step's own id is consumed and not kept.
            binaryReader.ReadUInt32();
            ushort tagInt = binaryReader.ReadUInt16();
            while (tagInt != 0x0000)
            {
                if (tagInt == (ushort)CDXConstants.CDXDatumID.kCDXProp_ReactionStep_Reactants)
                {
                    reaction.AddReactants(GetObjectIDArray(binaryReader));
                }
                else if (tagInt == (ushort)CDXConstants.CDXDatumID.kCDXProp_ReactionStep_Products)
                {
                    reaction.AddProducts(GetObjectIDArray(binaryReader));
                }
                else if (tagInt == (ushort)CDXConstants.CDXDatumID.kCDXProp_ReactionStep_Arrows)
                {
                    reaction.AddArrows(GetObjectIDArray(binaryReader));
                }
                else if (tagInt == (ushort)CDXConstants.CDXDatumID.kCDXProp_ReactionStep_Plusses)
                {
                    reaction.AddPluses(GetObjectIDArray(binaryReader));
                }
                else if (tagInt == (ushort)CDXConstants.CDXDatumID.kCDXProp_ReactionStep_Atom_Map || tagInt == (ushort)CDXConstants.CDXDatumID.kCDXProp_ReactionStep_Atom_Map_Manual)
                {
                    // Automatic and manual atom maps go into the same list. GetMolecule calls
                    // SetAtomsMapping only when this list is not empty.
                    reaction.AddAtomMaps(GetObjectIDArray(binaryReader));
                }
                else
                {//skip
                    Skip(binaryReader, tagInt);
                }
                tagInt = binaryReader.ReadUInt16();
            }
        }

        /// <summary>
        /// Reads one property value and splits it into 4-byte ids with BitConverter. BitConverter
        /// uses host byte order, which matches the file's little-endian ids on little-endian hosts.
        /// A 10-byte value gives two ids and its last two bytes are ignored; a zero-length value
        /// gives an empty array. Extended lengths are handled by GetPropertyValue.
        /// </summary>
        private uint[] GetObjectIDArray(BinaryReader binaryReader)
        {
            byte[] buff = GetPropertyValue(binaryReader);
            int len = (buff.Length / 4);
            uint[] arr = new uint[len];
            for (int i = 0; i < len; i++)
            {
                arr[i] = BitConverter.ToUInt32(buff, i * 4);
            }
            return arr;
        }

        /// <summary>
        /// The first word is the property length and is not checked; a signed 16-bit count follows.
        /// A negative count marks an excluded list: −3 sets bNot and reads three 16-bit element
        /// numbers. The count is widened to int before negating, so −32768 becomes 32768 without
        /// overflow.
        /// </summary>
        private uint[] GetElementList(BinaryReader binaryReader, out bool bNot)
        {
            var keywordCount = binaryReader.ReadUInt16();
            var count = (int)binaryReader.ReadInt16();
            if (count < 0)
            {
                bNot = true;
                count = -count;
            }
            else
            {
                bNot = false;
            }
            uint[] arr = new uint[count];
            for (int i = 0; i < count; i++)
            {
                arr[i] = binaryReader.ReadUInt16();
            }
            return arr;
        }

        /// <summary>
        /// An arrow can add detail to a graphic that named it through its SupersededBy property,
        /// stored as ChildID. The loop keeps the last graphic with a matching ChildID, and the
        /// arrow's properties are written onto that graphic; this works only if the graphic was
        /// read before the arrow. If none matches, a new CDXGraphic is created and returned without
        /// being added to graphics.
        /// </summary>
        private CDXGraphic ReadArrow(BinaryReader binaryReader, uint parentid)
        {
            uint objId = binaryReader.ReadUInt32();
            CDXGraphic graphic = null;
            foreach (CDXGraphic grph in graphics)
            {
                if (grph.ChildID == objId)
                {
                    graphic = grph;
                }
            }
            if (graphic == null)
            {
                graphic = new CDXGraphic(objId, parentid);
            }

            ushort tagInt = binaryReader.ReadUInt16();
            while (tagInt != 0x0000)
            {
                if (tagInt == (ushort)CDXConstants.CDXDatumID.kCDXProp_ZOrder)
                {
                    graphic.ZOrder = GetPropertyIntValue(binaryReader);
                }
                else if (tagInt == (ushort)CDXConstants.CDXDatumID.kCDXProp_BoundingBox)
                {
                    graphic.BoundingRect = GetBoundingBoxValue(binaryReader);
                }
                else if (tagInt == (ushort)CDXConstants.CDXDatumID.kCDXProp_Graphic_Type)
                {
                    graphic.GraphicType = GetPropertyIntValue(binaryReader);
                }
                else if (tagInt == (ushort)CDXConstants.CDXDatumID.kCDXProp_Line_Type)
                {
                    graphic.LineType = GetPropertyIntValue(binaryReader);
                }
                else if (tagInt == (ushort)CDXConstants.CDXDatumID.kCDXProp_Closed)
                {
                    graphic.FillType = GetPropertyIntValue(binaryReader);
                }
                else if (tagInt == (ushort)CDXConstants.CDXDatumID.kCDXProp_Arrow_HeadSize)
                {
                    graphic.ArrowHeadSize = GetPropertyIntValue(binaryReader);
                }
                else if (tagInt == (ushort)CDXConstants.CDXDatumID.kCDXProp_Arrow_HeadWidth)
                {
                    graphic.ArrowHeadWidht = GetPropertyIntValue(binaryReader);
                }
                else if (tagInt == (ushort)CDXConstants.CDXDatumID.kCDXProp_ArrowHeadType)
                {
                    graphic.ArrowHeadType = GetPropertyIntValue(binaryReader);
                }
                else if (tagInt == (ushort)CDXConstants.CDXDatumID.kCDXProp_ArrowTail)
                {
                    graphic.ArrowShaftType = GetPropertyIntValue(binaryReader);
                }
                else if (tagInt == (ushort)CDXConstants.CDXDatumID.kCDXProp_ArrowHeadCenterSize)
                {
                    graphic.ArrowTailType = GetPropertyIntValue(binaryReader);
                }
                else if (tagInt == (ushort)CDXConstants.CDXDatumID.kCDXProp_ArrowEquilibriumRatio)
                {
                    graphic.ArrowShaftSpacing = GetPropertyIntValue(binaryReader);
                }
                else if (tagInt == (ushort)CDXConstants.CDXDatumID.kCDXProp_3DHead)
                {
                    // Head, tail and center points are 3D values scaled like other coordinates.
                    // The line branch of CreateGraphicObject uses head and tail as end points when
                    // both are non-null.
                    graphic.ArrowHeadPoint = GetPoint3dValue(binaryReader);
                }
                else if (tagInt == (ushort)CDXConstants.CDXDatumID.kCDXProp_3DTail)
                {
                    graphic.ArrowTailPoint = GetPoint3dValue(binaryReader);
                }
                else if (tagInt == (ushort)CDXConstants.CDXDatumID.kCDXProp_ArrowHead)
                {
                    graphic.ArrowEquilibriumRatio = GetPropertyIntValue(binaryReader);
                }
                else if (tagInt == (ushort)CDXConstants.CDXDatumID.kCDXProp_Center3D)
                {
                    graphic.CenterPoint = GetPoint3dValue(binaryReader);
                }
                else if (tagInt == (ushort)CDXConstants.CDXDatumID.kCDXProp_MajorAxisEnd3D)
                {
                    graphic.MajorAxisEndPoint = GetPoint3dValue(binaryReader);
                }
                else if (tagInt == (ushort)CDXConstants.CDXDatumID.kCDXProp_MinorAxisEnd3D)
                {
                    graphic.MinorAxisEndPoint = GetPoint3dValue(binaryReader);
                }
                else if (tagInt == (ushort)CDXConstants.CDXDatumID.kCDXProp_Arc_AngularSize)
                {
                    graphic.AngularSize = GetPropertyIntValue(binaryReader);
                }
                else if (tagInt == (ushort)CDXConstants.CDXDatumID.kCDXProp_ForegroundColor)
                {
                    graphic.ForeColor = GetPropertyIntValue(binaryReader) - 2;
                }
                else
                {//skip
                    Skip(binaryReader, tagInt);
                }
                tagInt = binaryReader.ReadUInt16();
            }

            return graphic;
        }

        /// <summary>
        /// The graphic is added to graphics only after its closing zero. Several type values are
        /// recorded as unsupported but kept on the graphic. Wavy lines and shaded rectangles and
        /// ovals are found with a bit test, and a parenthesis bracket with an equality test.
        /// </summary>
        private CDXGraphic ReadGraphic(BinaryReader binaryReader, uint parentid)
        {
            var graphic = new CDXGraphic(binaryReader.ReadUInt32(), parentid);
            ushort tagInt = binaryReader.ReadUInt16();
            while (tagInt != 0x0000)
            {
                if (tagInt == (ushort)CDXConstants.CDXDatumID.kCDXProp_ZOrder)
                {
                    graphic.ZOrder = GetPropertyIntValue(binaryReader);
                }
                else if (tagInt == (ushort)CDXConstants.CDXDatumID.kCDXProp_BoundingBox)
                {
                    graphic.BoundingRect = GetBoundingBoxValue(binaryReader);
                }
                else if (tagInt == (ushort)CDXConstants.CDXDatumID.kCDXProp_Graphic_Type)
                {
                    graphic.GraphicType = GetPropertyIntValue(binaryReader);
                }
                else if (tagInt == (ushort)CDXConstants.CDXDatumID.kCDXProp_Line_Type)
                {
                    graphic.LineType = GetPropertyIntValue(binaryReader);

                    if ((graphic.LineType & (int)CDXConstants.CDXLineType.kCDXLineType_Wavy) > 0)
                    {
                        unsupportedObjectsExist = true;
                        AddUnsupportedProperty(typeof(CDXConstants.CDXLineType), CDXConstants.CDXLineType.kCDXLineType_Wavy);
                    }
                }
                else if (tagInt == (ushort)CDXConstants.CDXDatumID.kCDXProp_Symbol_Type)
                {
                    graphic.SymbolType = GetPropertyIntValue(binaryReader);
                }
                else if (tagInt == (ushort)CDXConstants.CDXDatumID.kCDXProp_Arrow_Type)
                {
                    graphic.ArrowType = GetPropertyIntValue(binaryReader);
                }
                else if (tagInt == (ushort)CDXConstants.CDXDatumID.kCDXProp_Rectangle_Type)
                {
                    graphic.RectangleType = GetPropertyIntValue(binaryReader);

                    if ((graphic.RectangleType & (int)CDXConstants.CDXRectangleType.kCDXRectangleType_Shaded) > 0)
                    {
                        unsupportedObjectsExist = true;
                        AddUnsupportedProperty(typeof(CDXConstants.CDXRectangleType), CDXConstants.CDXRectangleType.kCDXRectangleType_Shaded);
                    }
                }
                else if (tagInt == (ushort)CDXConstants.CDXDatumID.kCDXProp_Graphic_CornerRadius)
                {
                    // The stored radius is integer-divided by 5, so 50 gives 10 and 54 also gives
                    // 10.
                    graphic.CornerRadius = GetPropertyIntValue(binaryReader)/5;
                }
                else if (tagInt == (ushort)CDXConstants.CDXDatumID.kCDXProp_Oval_Type)
                {
                    graphic.OvalType = GetPropertyIntValue(binaryReader);

                    if ((graphic.OvalType & (int)CDXConstants.CDXOvalType.kCDXOvalType_Shaded) > 0)
                    {
                        unsupportedObjectsExist = true;
                        AddUnsupportedProperty(typeof(CDXConstants.CDXOvalType), CDXConstants.CDXOvalType.kCDXOvalType_Shaded);
                    }
                }
                else if (tagInt == (ushort)CDXConstants.CDXDatumID.kCDXProp_Bracket_Type)
                {
                    graphic.BracketType = GetPropertyIntValue(binaryReader);

                    if (graphic.BracketType == (int)CDXConstants.CDXBracketType.kCDXBracketType_Parenthesis)
                    {
                        unsupportedObjectsExist = true;
                        AddUnsupportedProperty(typeof(CDXConstants.CDXBracketType), (CDXConstants.CDXBracketType)graphic.BracketType);
                    }
                }
                else if (tagInt == (ushort)CDXConstants.CDXDatumID.kCDXProp_Bracket_LipSize)
                {
                    graphic.LipSize = GetPropertyIntValue(binaryReader);
                }
                else if (tagInt == (ushort)CDXConstants.CDXDatumID.kCDXProp_Arrow_HeadSize)
                {
                    graphic.ArrowHeadSize = GetPropertyIntValue(binaryReader);
                }
                else if (tagInt == (ushort)CDXConstants.CDXDatumID.kCDXProp_Arc_AngularSize)
                {
                    graphic.AngularSize = GetPropertyIntValue(binaryReader);
                }
                else if (tagInt == (ushort)CDXConstants.CDXDatumID.kCDXProp_Center3D)
                {
                    graphic.CenterPoint = GetPoint3dValue(binaryReader);
                }
                else if (tagInt == (ushort)CDXConstants.CDXDatumID.kCDXProp_MajorAxisEnd3D)
                {
                    graphic.MajorAxisEndPoint = GetPoint3dValue(binaryReader);
                }
                else if (tagInt == (ushort)CDXConstants.CDXDatumID.kCDXProp_MinorAxisEnd3D)
                {
                    graphic.MinorAxisEndPoint = GetPoint3dValue(binaryReader);
                }
                else if (tagInt == (ushort)CDXConstants.CDXDatumID.kCDXProp_ForegroundColor)
                {
                    graphic.ForeColor = GetPropertyIntValue(binaryReader) - 2;
                }
                else if (tagInt == (ushort)CDXConstants.CDXDatumID.kCDXProp_FadePercent)
                {
                    graphic.FadePercent = GetPropertyIntValue(binaryReader);
                }
                else if (tagInt == (ushort)CDXConstants.CDXDatumID.kCDXProp_Orbital_Type)
                {
                    // Three oval-like orbital types are turned into plain oval graphics with
                    // OrbitalType reset to 0, and both the filled and the shaded variants get the
                    // Filled oval type. CreateGraphicObject then draws them through its oval
                    // branch instead of the orbital resource lookup.
                    graphic.OrbitalType = GetPropertyIntValue(binaryReader);
                    if (graphic.OrbitalType == (int)CDXConstants.CDXOrbitalType.kCDXOrbitalType_oval)
                    {
                        graphic.OrbitalType = 0;
                        graphic.GraphicType = (int)CDXConstants.CDXGraphicType.kCDXGraphicType_Oval;
                    }
                    else if (graphic.OrbitalType == (int)CDXConstants.CDXOrbitalType.kCDXOrbitalType_ovalFilled)
                    {
                        graphic.OrbitalType = 0;
                        graphic.GraphicType = (int)CDXConstants.CDXGraphicType.kCDXGraphicType_Oval;
                        graphic.OvalType = (int)CDXConstants.CDXOvalType.kCDXOvalType_Filled;
                    }
                    else if (graphic.OrbitalType == (int)CDXConstants.CDXOrbitalType.kCDXOrbitalType_ovalShaded)
                    {
                        graphic.OrbitalType = 0;
                        graphic.GraphicType = (int)CDXConstants.CDXGraphicType.kCDXGraphicType_Oval;
                        graphic.OvalType = (int)CDXConstants.CDXOvalType.kCDXOvalType_Filled;
                    }
                    // Runs on the value after the conversion above, so converted ovals are checked
                    // as type 0.
                    IsUnsupportedOrbital(graphic.OrbitalType);
                }
                else if (tagInt == (ushort)CDXConstants.CDXDatumID.kCDXProp_SupersededBy)
                {
                    // Stores the id of the object that replaces this graphic. ReadArrow finds the
                    // graphic by this value and writes its own properties onto it.
                    graphic.ChildID = GetPropertyIntValue(binaryReader);
                }
                else if (tagInt == (ushort)CDXConstants.CDXDatumID.kCDXProp_RepresentsProperty)
                {
                    // The flag is set, then Skip consumes the value. CreateGraphicObject uses the
                    // flag to keep such a plus symbol from becoming a reaction plus.
                    graphic.RepresentsProperty = true;
                    Skip(binaryReader, tagInt);
                }
                else
                {//skip
                    Skip(binaryReader, tagInt);
                }
                tagInt = binaryReader.ReadUInt16();
            }
            this.graphics.Add(graphic);
            return graphic;
        }

        /// <summary>
        /// Flags seven orbital types as unsupported and records the enum member name from ToString,
        /// not the description that AddUnsupportedProperty would use. Other orbital types are not
        /// recorded and are looked up as resources in CreateGraphicObject.
        /// </summary>
        private void IsUnsupportedOrbital(int orbitalType)
        {
            CDXConstants.CDXOrbitalType type = (CDXConstants.CDXOrbitalType)orbitalType;
            if (type == CDXConstants.CDXOrbitalType.kCDXOrbitalType_dxy ||
                type == CDXConstants.CDXOrbitalType.kCDXOrbitalType_dz2Minus ||
                type == CDXConstants.CDXOrbitalType.kCDXOrbitalType_dz2Plus ||
                type == CDXConstants.CDXOrbitalType.kCDXOrbitalType_hybridPlus ||
                type == CDXConstants.CDXOrbitalType.kCDXOrbitalType_lobeShaded ||
                type == CDXConstants.CDXOrbitalType.kCDXOrbitalType_p ||
                type == CDXConstants.CDXOrbitalType.kCDXOrbitalType_pShaded)
            {
                unsupportedObjectsExist = true;

                if (!unsupportedProperties.Contains(type.ToString()))
                {
                    unsupportedProperties.Add(type.ToString());
                }
            }
        }


        /// <summary>
        /// The length word is read and ignored, and two 4-byte values follow; the first goes to X.
        /// Each value is integer-divided by 65536, which drops the fraction and truncates toward
        /// zero (−98304 gives −1), then divided by SkcWriter.POINTS_PER_OBJECT_UNIT and truncated
        /// to int. Some users of the result, such as CheckForAbbrev and
        /// NormalizeInternalFragmentsCoords, pass it on with X and Y exchanged.
        /// </summary>
        private Point GetPointValue(BinaryReader binaryReader)
        {
            binaryReader.ReadInt16();
            var x = binaryReader.ReadInt32() / 65536;
            var y = binaryReader.ReadInt32() / 65536;
            x = (int)(x / SkcWriter.POINTS_PER_OBJECT_UNIT);
            y = (int)(y / SkcWriter.POINTS_PER_OBJECT_UNIT);
            return new Point(x, y);
        }

        private Point3d GetPoint3dValue(BinaryReader binaryReader)
        {
            //struct {int16 version; int32 x; int32 y; int32 z}
            binaryReader.ReadInt16();
            // Uses the same truncation and scaling as GetPointValue on all three axes. The
            // division by 65536 comes first, so sub-unit precision is gone before the scale factor
            // is applied.
            var x = binaryReader.ReadInt32() / 65536;
            var y = binaryReader.ReadInt32() / 65536;
            var z = binaryReader.ReadInt32() / 65536;
            x = (int)(x / SkcWriter.POINTS_PER_OBJECT_UNIT);
            y = (int)(y / SkcWriter.POINTS_PER_OBJECT_UNIT);
            z = (int)(z / SkcWriter.POINTS_PER_OBJECT_UNIT);
            return new Point3d(x, y, z);
        }

        /// <summary>
        /// Override that reads a fragment with parent id 0 as a plain Fragment.
        /// </summary>
        protected override CDXFragment ReadFragment(BinaryReader binaryReader)
        {
            return ReadFragment(binaryReader, 0, CDXGroupType.Fragment);
        }

        /// <summary>
        /// The fragment is added to fragments before its children, so a parent always comes before
        /// its nested fragments and groups in the list. GetMolecule depends on that order when it
        /// attaches each FragmentGroup to its parent and when an abbreviation looks up its node
        /// atom, which must already exist. Child objects are read with this fragment's id as
        /// parent.
        /// </summary>
        protected override CDXFragment ReadFragment(BinaryReader binaryReader, uint parentId, CDXGroupType groupType)
        {
            uint id = binaryReader.ReadUInt32();
            CDXFragment frag = null;
            frag = new CDXFragment(id, parentId, groupType);
            fragments.Add(frag);

            ushort tagInt = binaryReader.ReadUInt16();

            while (tagInt != 0x0000)
            {
                if (tagInt == (ushort)CDXConstants.CDXObject.fragment)
                {
                    // Nested fragments and groups recurse with this fragment as parent. Their
                    // return values are not needed, because each one adds itself to fragments.
                    ReadFragment(binaryReader, frag.ID, CDXGroupType.Fragment);
                }
                else if (tagInt == (ushort)CDXConstants.CDXObject.Group)
                {
                    ReadFragment(binaryReader, frag.ID, CDXGroupType.Group);
                }
                else if (tagInt == (ushort)CDXConstants.CDXObject.SceneSetObject)
                {
                    ReadFragment(binaryReader, frag.ID, CDXGroupType.Group);
                }
                else if (tagInt == (ushort)CDXConstants.CDXObject.Page)
                {
                    // A nested page is read by ReadPage, which offsets the page's children by the
                    // page's location.
                    ReadPage(binaryReader, frag.ID);
                }
                else if (tagInt == (ushort)CDXConstants.CDXObject.GenericNestedObject)
                {
                    ReadAltGroup(binaryReader, frag.ID);
                }
                else if (tagInt == (ushort)CDXConstants.CDXObject.Bond)
                {
                    // Bonds and nodes are attached to this fragment by their readers, after each
                    // one's closing zero.
                    ReadBond(binaryReader, frag);
                }
                else if (tagInt == (ushort)CDXConstants.CDXObject.Node)
                {
                    ReadNode(binaryReader, frag);
                }
                else if (tagInt == (ushort)CDXConstants.CDXObject.Graphic)
                {
                    ReadGraphic(binaryReader, frag.ID);
                }
                else if (tagInt == (ushort)CDXConstants.CDXObject.Text)
                {
                    CDXText txt = ReadText(binaryReader, frag.ID);
                    // Texts that sit directly in a fragment are stored here, because ReadText
                    // leaves storage to its caller.
                    texts.Add(txt);
                }
                else if (tagInt == (ushort)CDXConstants.CDXObject.Arrow)
                {
                    ReadArrow(binaryReader, frag.ID);
                }
                else if (tagInt == (ushort)CDXConstants.CDXObject.Curve)
                {
                    ReadCurve(binaryReader, frag.ID);
                }
                else if (tagInt == (ushort)CDXConstants.CDXObject.EmbeddedObject)
                {
                    ReadEmbeddedObject(binaryReader, frag.ID);
                }
                else if (tagInt == (ushort)CDXConstants.CDXObject.BracketedGroup)
                {
                    ReadBracketGroup(binaryReader, frag.ID);
                }

                else if (tagInt == (ushort)CDXConstants.CDXDatumID.kCDXProp_Frag_ConnectionOrder)
                {
                    // The ids give the order of external connection points. CreateFragment uses
                    // this list for abbreviation fragments.
                    frag.AddConnectionOrder(GetObjectIDArray(binaryReader));
                }
                else if (tagInt == (ushort)CDXConstants.CDXDatumID.kCDXProp_BoundingBox)
                {
                    //read bounding box
                    frag.BoundingRect = GetBoundingBoxValue(binaryReader);
                }
                else
                {//skip
                    Skip(binaryReader, tagInt);
                }
                tagInt = binaryReader.ReadUInt16();
            }

            return frag;
        }

        private void ReadBorder(BinaryReader binaryReader, uint parentId)
        {
            uint objId = binaryReader.ReadUInt32();
            CDXFragment parentFragemnt = null;
            foreach (CDXFragment fr in fragments)
            {
                if (fr.ID == parentId)
                {
                    parentFragemnt = fr;
                    break;
                }
            }

            ushort tagInt = binaryReader.ReadUInt16();
            //add graphics;
            CDXGraphic graphic = new CDXGraphic(objId, parentId);
            graphic.GraphicType = (int)CDXConstants.CDXGraphicType.kCDXGraphicType_Line;
            graphics.Add(graphic);
            while (tagInt != 0x0000)
            {
                if (tagInt == (ushort)CDXConstants.CDXDatumID.kCDXProp_Side)
                {
                    var borderSide = (CDXConstants.CDXSideType)GetPropertyIntValue(binaryReader);
                    System.Drawing.Rectangle bb = parentFragemnt.BoundingRect;
                    if (borderSide == CDXConstants.CDXSideType.kCDXSideType_Bottom)
                    {
                        graphic.BoundingRect = new Rectangle(bb.Left, bb.Bottom, bb.Width, 0);
                    }
                    else if (borderSide == CDXConstants.CDXSideType.kCDXSideType_Top)
                    {
                        graphic.BoundingRect = new Rectangle(bb.Left, bb.Top, bb.Width, 0);
                    }
                    else if (borderSide == CDXConstants.CDXSideType.kCDXSideType_Left)
                    {
                        graphic.BoundingRect = new Rectangle(bb.Left, bb.Top, 0, bb.Height);
                    }
                    else if (borderSide == CDXConstants.CDXSideType.kCDXSideType_Right)
                    {
                        graphic.BoundingRect = new Rectangle(bb.Right, bb.Top, 0, bb.Height);
                    }
                }
                else if (tagInt == (ushort)CDXConstants.CDXDatumID.kCDXProp_ForegroundColor)
                {
                    graphic.ForeColor = GetPropertyIntValue(binaryReader) - 2;
                }
                else
                {//skip
                    Skip(binaryReader, tagInt);
                }
                tagInt = binaryReader.ReadUInt16();
            }
        }

        /// <summary>
        /// Called by ReadNode after a node's nested fragment is read. If the fragment's bounding
        /// box, grown by 100 on every side, contains the node's position, nothing changes.
        /// Otherwise every node of the fragment is shifted so the first node lands on the node's
        /// position. The position used is whatever was read before the fragment tag, and an empty
        /// fragment is left alone.
        /// </summary>
        private void NormalizeInternalFragmentsCoords(Point parentNodePosition, CDXFragment fragment)
        {
            if (fragment.Nodes.Count <= 0)
            {
                return;
            }

            //if fragment coords are zero then node coordinates become too large

            //first check if internal fragment bounds contains the coords of the parent node
            Rectangle fragBounds =  fragment.BoundingRect;
            // Inflate grows the rectangle by 100 on each side, so a box at (0, 0) sized 50×50
            // becomes a box at (−100, −100) sized 250×250.
            fragBounds.Inflate(100, 100);

            // The position is passed with its Y as the x argument and its X as the y argument.
            if (fragBounds.Contains(parentNodePosition.Y, parentNodePosition.X))
            {
                return;
            }

            // Example: a first node at (500, 300) and a node position of (20, 10) give dx 480 and
            // dy 290. Every node moves by (−480, −290), and the first node lands on (20, 10). Only
            // node positions change; the fragment's bounding box does not.
            Point firstNodePositioin =  fragment.Nodes[0].Position;
            var dx = firstNodePositioin.X - parentNodePosition.X;
            var dy = firstNodePositioin.Y - parentNodePosition.Y;

            //all node object coords within the internal fragment should be normalized
            foreach (var n in fragment.Nodes)
            {
                var p = new Point(n.Position.X, n.Position.Y);
                p.Offset(-dx, -dy);
                n.Position = p;
            }
        }

        /// <summary>
        /// The curve is added to graphics after its closing zero, and GetMolecule draws it through
        /// the CDXCurve branch of CreateGraphicObject. The Closed property sets FillType, while
        /// Curve_Closed sets the Closed flag, which chooses a polygon over a spline.
        /// </summary>
        private CDXCurve ReadCurve(BinaryReader binaryReader, uint parentid)
        {
            var curve = new CDXCurve(binaryReader.ReadUInt32(), parentid);
            ushort tagInt = binaryReader.ReadUInt16();
            while (tagInt != 0x0000)
            {
                if (tagInt == (ushort)CDXConstants.CDXDatumID.kCDXProp_ZOrder)
                {
                    curve.ZOrder = GetPropertyIntValue(binaryReader);
                }
                else if (tagInt == (ushort)CDXConstants.CDXDatumID.kCDXProp_BoundingBox)
                {
                    curve.BoundingRect = GetBoundingBoxValue(binaryReader);
                }
                else if (tagInt == (ushort)CDXConstants.CDXDatumID.kCDXProp_Curve_Type)
                {
                    curve.CurveType = GetPropertyIntValue(binaryReader);
                }
                else if (tagInt == (ushort)CDXConstants.CDXDatumID.kCDXProp_Curve_Points)
                {
                    // The length word is skipped, then a signed count and that many pairs follow.
                    // Each pair is read with the first value as y and the second as x, scaled like
                    // GetPointValue. A negative count makes the array allocation throw, which
                    // Parse reports as Unknown.
                    binaryReader.ReadInt16();
                    var pointsSum = (int)binaryReader.ReadInt16();
                    Point3d[] p = new Point3d[pointsSum];
                    for (int i = 0; i < pointsSum; i++)
                    {
                        p[i] = new Point3d();
                        p[i].y = binaryReader.ReadInt32() / 65536;
                        p[i].x = binaryReader.ReadInt32() / 65536;
                        p[i].y = (int)(p[i].y / SkcWriter.POINTS_PER_OBJECT_UNIT);
                        p[i].x = (int)(p[i].x / SkcWriter.POINTS_PER_OBJECT_UNIT);
                    }
                    curve.Points = p;
                }
                else if (tagInt == (ushort)CDXConstants.CDXDatumID.kCDXProp_ForegroundColor)
                {
                    curve.ForeColor = GetPropertyIntValue(binaryReader) - 2;
                }
                else if (tagInt == (ushort)CDXConstants.CDXDatumID.kCDXProp_LineWidth)
                {
                    curve.LineWidth = GetPropertyIntValue(binaryReader);
                }
                else if (tagInt == (ushort)CDXConstants.CDXDatumID.kCDXProp_Closed)
                {
                    curve.FillType = GetPropertyIntValue(binaryReader);
                }
                else if (tagInt == (ushort)CDXConstants.CDXDatumID.kCDXProp_Curve_Closed)
                {
                    binaryReader.ReadUInt16();
                    curve.Closed = true;
                }
                else
                {//skip
                    Skip(binaryReader, tagInt);
                }
                tagInt = binaryReader.ReadUInt16();
            }
            graphics.Add(curve);
            return curve;
        }

        /// <summary>
        /// The node is added to its fragment only after its closing zero. A nested fragment inside
        /// the node is read with the node's id as parent, so it reaches the fragments list before
        /// the node joins its own fragment. A label text read here belongs to the node rather than
        /// to texts, so it is not drawn as a separate text.
        /// </summary>
        protected override void ReadNode(BinaryReader binaryReader, CDXFragment fragment)
        {
            var node = new CDXNode(binaryReader.ReadUInt32(), fragment.ID);
            ushort tag = binaryReader.ReadUInt16();
            while (tag != 0x0000)
            {
                if (tag == (ushort)CDXConstants.CDXDatumID.kCDXProp_ZOrder)
                {
                    node.ZOrder = GetPropertyIntValue(binaryReader);
                }
                else if (tag == (ushort)CDXConstants.CDXDatumID.kCDXProp_Node_Element)
                {
                    // Element holds the stored value unchanged. ContainsInternal_H2 and
                    // CheckForAbbrev compare it with 1 to detect a lone hydrogen.
                    node.Element = GetPropertyIntValue(binaryReader);
                }
                else if (tag == (ushort)CDXConstants.CDXDatumID.kCDXProp_Atom_AltGroupID)
                {
                    node.AltGroupID = (uint)GetPropertyIntValue(binaryReader);
                }
                else if (tag == (ushort)CDXConstants.CDXDatumID.kCDXProp_Atom_NumHydrogens)
                {
                    node.HydrogenCount = GetPropertyIntValue(binaryReader);
                }
                else if (tag == (ushort)CDXConstants.CDXDatumID.kCDXProp_2DPosition)
                {
                    // The position must come before a nested fragment tag for
                    // NormalizeInternalFragmentsCoords to use it. If the fragment comes first, the
                    // position held at that moment is used.
                    node.Position = GetPointValue(binaryReader);
                }
                else if (tag == (ushort)CDXConstants.CDXDatumID.kCDXProp_2DExtent)
                {
                    binaryReader.ReadInt16();
                    var tx = binaryReader.ReadInt32() / 65536;
                    var ty = binaryReader.ReadInt32() / 65536;
                }
                else if (tag == (ushort)CDXConstants.CDXDatumID.kCDXProp_3DPosition)
                {
                    // Only the z component of the 3D position is kept; x and y come from the 2D
                    // position.
                    node.Z = GetZValue(binaryReader);
                }
                else if (tag == (ushort)CDXConstants.CDXDatumID.kCDXProp_BoundingBox)
                {
                    node.BoundingRect = GetBoundingBoxValue(binaryReader);
                }
                else if (tag == (ushort)CDXConstants.CDXDatumID.kCDXObj_Text)
                {//add inside text label
                    // The label text is parented to the node. CheckForAbbrev later takes the first
                    // label's text as the abbreviation name.
                    var innerText = ReadText(binaryReader, node.ID);
                    node.AddText(innerText);
                }
                else if (tag == (ushort)CDXConstants.CDXDatumID.kCDXProp_Node_Type)
                {
                    node.NodeType = GetPropertyIntValue(binaryReader);
                }
                else if (tag == (ushort)CDXConstants.CDXDatumID.kCDXProp_Atom_ExternalConnectionType)
                {
                    node.ExtConnectionPointType = GetPropertyIntValue(binaryReader);
                }
                else if (tag == (ushort)CDXConstants.CDXDatumID.kCDXProp_Atom_LinkCountLow)
                {
                    node.LinkCountLow = GetPropertyIntValue(binaryReader);
                }
                else if (tag == (ushort)CDXConstants.CDXDatumID.kCDXProp_Atom_LinkCountHigh)
                {
                    node.LinkCountHigh = GetPropertyIntValue(binaryReader);
                }
                else if (tag == (ushort)CDXConstants.CDXDatumID.kCDXProp_Atom_BondOrdering)
                {
                    node.AddBondOrdering(GetObjectIDArray(binaryReader));
                }
                else if (tag == (ushort)CDXConstants.CDXDatumID.kCDXProp_Atom_Charge)
                {
                    node.Charge = GetPropertyIntValue(binaryReader);
                }
                else if (tag == (ushort)CDXConstants.CDXDatumID.kCDXProp_Atom_Isotope)
                {
                    node.Isotop = GetPropertyIntValue(binaryReader);
                }
                else if (tag == (ushort)CDXConstants.CDXDatumID.kCDXProp_Atom_Radical)
                {
                    node.Radical = GetPropertyIntValue(binaryReader);
                }
                else if (tag == (ushort)CDXConstants.CDXDatumID.kCDXProp_Atom_ElementList)
                {
                    bool bNot;
                    // bNot marks an excluded element list, which GetElementList reports when the
                    // stored count is negative.
                    node.ElementList = GetElementList(binaryReader, out bNot);
                    node.NotList = bNot;
                }
                else if (tag == (ushort)CDXConstants.CDXDatumID.kCDXProp_Atom_GenericNickname)
                {
                    // The temporary CDXText reuses the node's ids and serves only to decode the
                    // nickname string.
                    CDXText genericListTxt = new CDXText(node.ID, node.ParentID);
                    ReadTextValue(binaryReader, genericListTxt);
                    node.GenericNikName = genericListTxt.GetText();
                }
                else if (tag == (ushort)CDXConstants.CDXDatumID.kCDXProp_Atom_RestrictRingBondCount)
                {
                    node.RingBondCount = GetPropertyIntValue(binaryReader);
                }
                else if (tag == (ushort)CDXConstants.CDXDatumID.kCDXProp_Atom_RestrictImplicitHydrogens)
                {
                    // The restriction is set by the presence of the tag; only the length word is
                    // consumed.
                    binaryReader.ReadUInt16();//keyWordsCount
                    node.ImplicitHydrogens = 1;
                }
                else if (tag == (ushort)CDXConstants.CDXDatumID.kCDXProp_Atom_RestrictUnsaturatedBonds)
                {
                    node.UnsaturatedBonds = GetPropertyIntValue(binaryReader);
                }
                else if (tag == (ushort)CDXConstants.CDXDatumID.kCDXProp_Atom_RestrictRxnChange)
                {
                    binaryReader.ReadUInt16();
                    node.RxnChange = 1;
                }
                else if (tag == (ushort)CDXConstants.CDXDatumID.kCDXProp_Atom_RestrictRxnStereo)
                {
                    node.RxnStereo = GetPropertyIntValue(binaryReader);
                }
                else if (tag == (ushort)CDXConstants.CDXDatumID.kCDXProp_Atom_RestrictSubstituentsUpTo)
                {
                    // The value is stored only when it is 0. The property is always recorded as
                    // unsupported, with the warning flag set.
                    var value = GetPropertyIntValue(binaryReader);
                    if(value == 0)
                    {
                        node.SubstitutionCount = value;
                    }
                    unsupportedObjectsExist = true;
                    AddUnsupportedProperty(typeof(CDXConstants.CDXDatumID), (CDXConstants.CDXDatumID)tag);
                }
                else if (tag == (ushort)CDXConstants.CDXDatumID.kCDXProp_Atom_RestrictFreeSites)
                {
                    // The value is stored only when it is 0. The name is recorded in
                    // unsupportedProperties, but this branch does not set unsupportedObjectsExist,
                    // so the report text appears only if something else set the flag.
                    var value = GetPropertyIntValue(binaryReader);
                    if (value == 0)
                    {
                        node.SubstitutionCount = value;
                    }
                    AddUnsupportedProperty(typeof(CDXConstants.CDXDatumID), (CDXConstants.CDXDatumID)tag);
                }
                else if(tag == (ushort)CDXConstants.CDXDatumID.kCDXProp_Atom_RestrictSubstituentsExactly)
                {
                    var value = GetPropertyIntValue(binaryReader);
                    // Stored whatever its value, and not reported as unsupported.
                    node.SubstitutionCount = value;
                }
                else if (tag == (ushort)CDXConstants.CDXDatumID.kCDXProp_Atom_EnhancedStereoType)
                {
                    node.StereoChemistry = GetPropertyIntValue(binaryReader);
                }
                else if (tag == (ushort)CDXConstants.CDXDatumID.kCDXProp_Atom_EnhancedStereoGroupNum)
                {
                    node.CDXStereoGroup = GetPropertyIntValue(binaryReader);
                }
                else if (tag == (ushort)CDXConstants.CDXObject.fragment)
                {
                    // The nested fragment is read with this node as parent and then moved next to
                    // the node by NormalizeInternalFragmentsCoords. CheckForAbbrev later turns
                    // such a fragment into a SUP Sgroup when the node counts as a fragment node.
                    node.Fragment = ReadFragment(binaryReader, node.ID, CDXGroupType.Fragment);
                    NormalizeInternalFragmentsCoords(node.Position, node.Fragment);

                }
                else
                {//skip
                    Skip(binaryReader, tag);
                }
                tag = binaryReader.ReadUInt16();
            }

            fragment.AddAtom(node);

        }

        /// <summary>
        /// Consumes a full 3D point but returns only its third value. That value is scaled the same
        /// way as in GetPoint3dValue: integer division by 65536, division by
        /// POINTS_PER_OBJECT_UNIT, then truncation.
        /// </summary>
        private int GetZValue(BinaryReader binaryReader)
        {
            binaryReader.ReadInt16();
            var x = (binaryReader.ReadInt32() / 65536) / SkcWriter.POINTS_PER_OBJECT_UNIT;
            var y = (binaryReader.ReadInt32() / 65536) / SkcWriter.POINTS_PER_OBJECT_UNIT;
            return (int)(binaryReader.ReadInt32() / 65536 / SkcWriter.POINTS_PER_OBJECT_UNIT);
        }

        /// <summary>
        /// The alternative group is added to altGroups before its properties are read. Each child
        /// fragment gets altGroup.ID as parent and a back-reference through ParentAltGroup, which
        /// CreateFragment checks to keep external connection points as R-group attachment points.
        /// Only the decoded string of the group's label is kept, and CreateRGroup parses it for the
        /// R-group number.
        /// </summary>
        private CDXAltGroup ReadAltGroup(BinaryReader binaryReader, uint parentId)
        {
            var altGroup = new CDXAltGroup(binaryReader.ReadUInt32(), parentId);
            this.altGroups.Add(altGroup);
            ushort tagInt = binaryReader.ReadUInt16();
            while (tagInt != 0x0000)
            {
                if (tagInt == (ushort)CDXConstants.CDXObject.fragment)
                {
                    
                    var fr = ReadFragment(binaryReader, altGroup.ID, CDXGroupType.Fragment);
                    fr.ParentAltGroup = altGroup;
                    fr.RemoveAbbreviations();
                }
                else if (tagInt == (ushort)CDXConstants.CDXDatumID.kCDXProp_BoundingBox)
                {
                    altGroup.BoundingRect = GetBoundingBoxValue(binaryReader);
                }
                else if (tagInt == (ushort)CDXConstants.CDXDatumID.kCDXProp_NamedAlternativeGroup_TextFrame)
                {
                    altGroup.TextRect = GetBoundingBoxValue(binaryReader);
                }
                else if (tagInt == (ushort)CDXConstants.CDXDatumID.kCDXProp_NamedAlternativeGroup_GroupFrame)
                {
                    altGroup.GroupRect = GetBoundingBoxValue(binaryReader);
                }
                else if (tagInt == (ushort)CDXConstants.CDXDatumID.kCDXProp_NamedAlternativeGroup_Valence)
                {
                    altGroup.Valence = GetPropertyIntValue(binaryReader);
                }
                else if (tagInt == (ushort)CDXConstants.CDXObject.Text)
                {
                    CDXText textObj = ReadText(binaryReader, altGroup.ID);
                    altGroup.Text = textObj.GetText();
                }
                else
                {//skip
                    Skip(binaryReader, tagInt);
                }
                tagInt = binaryReader.ReadUInt16();
            }
            return altGroup;
        }

        /// <summary>
        /// Values are stored in the order top, left, bottom, right, each scaled like GetPointValue.
        /// Example after scaling: top 10, left 20, bottom 50, right 80 gives Rectangle(20, 10, 60,
        /// 40). A box stored with its bottom above its top gets a negative height, which is kept as
        /// is.
        /// </summary>
        private System.Drawing.Rectangle GetBoundingBoxValue(BinaryReader binaryReader)
        {
            binaryReader.ReadInt16();
            var top = binaryReader.ReadInt32() / 65536;
            var left = binaryReader.ReadInt32() / 65536;
            var bottom = binaryReader.ReadInt32() / 65536;
            var right = binaryReader.ReadInt32() / 65536;
            top = (int)(top / SkcWriter.POINTS_PER_OBJECT_UNIT);
            left = (int)(left / SkcWriter.POINTS_PER_OBJECT_UNIT);
            bottom = (int)(bottom / SkcWriter.POINTS_PER_OBJECT_UNIT);
            right = (int)(right / SkcWriter.POINTS_PER_OBJECT_UNIT);
            return new System.Drawing.Rectangle(left, top, right - left, bottom - top);
        }

        /// <summary>
        /// Consumes whatever follows a tag that no reader handles. Object tags (above 0x8000) are
        /// recorded when unsupported and skipped together with all their nested content. Property
        /// tags are recorded when unsupported and have their value skipped by length. Recording
        /// sets unsupportedObjectsExist, which turns the Parse result into SuccessWithWarning.
        /// </summary>
        private void Skip(BinaryReader binaryReader, ushort tag)
        {
            if (tag > 0x8000)
            {
                if (IsUnsupportedObject(tag))
                {
                    unsupportedObjectsExist = true;
                    if (!unsupportedObjects.Contains(tag))
                    {
                        unsupportedObjects.Add(tag);
                    }
                }
                SkipObject(binaryReader);
            }
            else
            {
                if (IsUnsupportedProperty(tag))
                {
                    unsupportedObjectsExist = true;
                    AddUnsupportedProperty(typeof(CDXConstants.CDXDatumID), (CDXConstants.CDXDatumID)tag);
                }
                GetPropertyValue(binaryReader);
            }
        }

        /// <summary>
        /// Property tags listed here are reported when a reader skips them. Tags that a reader
        /// handles, such as LinkCountLow and LinkCountHigh in ReadNode, are reported only when they
        /// reach Skip from some other reader.
        /// </summary>
        private bool IsUnsupportedProperty(ushort tag)
        {
            return tag == (ushort)CDXConstants.CDXDatumID.kCDXProp_LabelStyleSize ||
                tag == (ushort)CDXConstants.CDXDatumID.kCDXProp_LabelStyleFont ||
                tag == (ushort)CDXConstants.CDXDatumID.kCDXProp_BondSpacingAbs ||
                tag == (ushort)CDXConstants.CDXDatumID.kCDXProp_Node_Attachments ||
                tag == (ushort)CDXConstants.CDXDatumID.kCDXProp_Atom_Translation ||
                tag == (ushort)CDXConstants.CDXDatumID.kCDXProp_Atom_LinkCountLow ||
                tag == (ushort)CDXConstants.CDXDatumID.kCDXProp_Atom_LinkCountHigh ||
                tag == (ushort)CDXConstants.CDXDatumID.kCDXProp_Atom_IsotopicAbundance ||
                tag == (ushort)CDXConstants.CDXDatumID.kCDXProp_Curve_Points3D ||
                tag == (ushort)CDXConstants.CDXDatumID.kCDXProp_3DExtent ||
                tag == (ushort)CDXConstants.CDXDatumID.kCDXProp_PrintMargins ||
                tag == (ushort)CDXConstants.CDXDatumID.kCDXProp_BorderColor;
        }

        /// <summary>
        /// Object tags listed here are reported when skipped. ReadObject reads Chain as geometry,
        /// so Chain is reported only when it appears inside a reader that does not handle it.
        /// </summary>
        private bool IsUnsupportedObject(ushort tag)
        {
            return tag == (ushort)CDXConstants.CDXObject.SpectrumObject ||
                  tag == (ushort)CDXConstants.CDXObject.SplineObject ||
                  tag == (ushort)CDXConstants.CDXObject.TableObject ||
                  tag == (ushort)CDXConstants.CDXObject.TableCellObject ||
                  tag == (ushort)CDXConstants.CDXObject.AminoAcid ||
                  tag == (ushort)CDXConstants.CDXObject.NamedAlternativeGroup ||
                  tag == (ushort)CDXConstants.CDXObject.Chain ||
                  tag == (ushort)CDXConstants.CDXObject.Product ||
                  tag == (ushort)CDXConstants.CDXObject.SequenceObject ||
                  tag == (ushort)CDXConstants.CDXObject.CrossReferenceObject;
        }

        /// <summary>
        /// Expects the caller to have consumed the object's tag already. It reads the object's
        /// 4-byte id and tracks nesting with a depth counter. Example: id, a property skipped by
        /// length, a child object tag (depth 2, its id read), a child property, 0x0000 (depth 1),
        /// 0x0000 (depth 0, done).
        /// </summary>
        private void SkipObject(BinaryReader binaryReader)
        {
            binaryReader.ReadUInt32();
            int depth = 1;
            while (depth > 0)
            {
                ushort tagInt = binaryReader.ReadUInt16();
                if (tagInt == 0x0000)
                {
                    depth--;
                }
                else if (tagInt > 0x8000)
                {
                    binaryReader.ReadUInt32();
                    depth++;
                }
                else
                {
                    GetPropertyValue(binaryReader);
                }
            }
        }

        /// <summary>
        /// For a seekable stream, caps a positive length at the bytes left after the current
        /// position: a len of 5000 with Length 10000 and Position 9000 returns 1000. Zero and
        /// negative lengths, and any length on a non-seekable stream, pass through unchanged.
        /// MemoryStream and file streams are seekable.
        /// </summary>
        private static int LimitToRemaining(BinaryReader binaryReader, int len)
        {
            Stream stream = binaryReader.BaseStream;
            if (len > 0 && stream != null && stream.CanSeek)
            {
                long remaining = Math.Max(0L, stream.Length - stream.Position);
                if (len > remaining)
                {
                    return (int)remaining;
                }
            }
            return len;
        }

        /// <summary>
        /// The bond is added to its fragment after its closing zero. Bond order and both display
        /// values are checked against CDXBond's unsupported sets and recorded, but the values are
        /// kept. CreateFragment later matches the Begin and End ids to atom RefIds.
        /// </summary>
        protected override void ReadBond(BinaryReader binaryReader, CDXFragment fragment)
        {
            var bond = new CDXBond(binaryReader.ReadUInt32(), fragment.ID);

            ushort tag = binaryReader.ReadUInt16();
            while (tag != 0)
            {
                if (tag == (ushort)CDXConstants.CDXDatumID.kCDXProp_Bond_Order)
                {
                    bond.Order = GetPropertyIntValue(binaryReader);
                    
                    if (bond.IsUnsupportedOrder())
                    {
                        unsupportedObjectsExist = true;
                        AddUnsupportedProperty(typeof(CDXConstants.CDXBondOrder), (CDXConstants.CDXBondOrder)bond.Order);
                    }
                }
                else if (tag == (ushort)CDXConstants.CDXDatumID.kCDXProp_ZOrder)
                {
                    bond.ZOrder = GetPropertyIntValue(binaryReader);
                }
                else if (tag == (ushort)CDXConstants.CDXDatumID.kCDXProp_Bond_Begin)
                {
                    // The atom id is read through GetPropertyIntValue, so a 4-byte id is taken as
                    // a signed int.
                    bond.atomFirstID = GetPropertyIntValue(binaryReader);
                }
                else if (tag == (ushort)CDXConstants.CDXDatumID.kCDXProp_Bond_End)
                {
                    bond.atomSecondID = GetPropertyIntValue(binaryReader);
                }
                else if (tag == (ushort)CDXConstants.CDXDatumID.kCDXProp_Bond_DoublePosition)
                {
                    bond.DoublePosition = GetPropertyIntValue(binaryReader);
                }
                else if (tag == (ushort)CDXConstants.CDXDatumID.kCDXProp_Bond_Display)
                {
                    bond.Display = GetPropertyIntValue(binaryReader);
                    if (bond.IsUnsupportedDisplay(bond.Display))
                    {
                        unsupportedObjectsExist = true;
                        AddUnsupportedProperty(typeof(CDXConstants.CDXBondDisplay), (CDXConstants.CDXBondDisplay)bond.Display);
                    }
                }
                else if (tag == (ushort)CDXConstants.CDXDatumID.kCDXProp_Bond_Display2)
                {
                    bond.Display2 = GetPropertyIntValue(binaryReader);
                    if (bond.IsUnsupportedDisplay(bond.Display2))
                    {
                        unsupportedObjectsExist = true;
                        AddUnsupportedProperty(typeof(CDXConstants.CDXBondDisplay), (CDXConstants.CDXBondDisplay)bond.Display2);
                    }
                }
                else if (tag == (ushort)CDXConstants.CDXDatumID.kCDXProp_Bond_CIPStereochemistry)
                {
                    bond.StereoChemistry = GetPropertyIntValue(binaryReader);
                }
                else if (tag == (ushort)CDXConstants.CDXDatumID.kCDXProp_Bond_RestrictRxnParticipation)
                {
                    bond.RxnParticipation = GetPropertyIntValue(binaryReader);
                }
                else if (tag == (ushort)CDXConstants.CDXDatumID.kCDXProp_Bond_RestrictTopology)
                {
                    bond.Topology = GetPropertyIntValue(binaryReader);
                }
                else if (tag == (ushort)CDXConstants.CDXDatumID.kCDXProp_ForegroundColor)
                {
                    bond.ForeColor = GetPropertyIntValue(binaryReader) - 2;
                }
                else if (tag == (ushort)CDXConstants.CDXDatumID.kCDXProp_Bond_CrossingBonds)
                {
                    // Crossing-bond ids are stored as read. ProcessCrossedBonds prunes them by
                    // z-order before any bond is built.
                    bond.AddCrossBonds(GetObjectIDArray(binaryReader));
                }
                else
                {//skip
                    Skip(binaryReader, tag);
                }
                tag = binaryReader.ReadUInt16();
            }
            fragment.AddBond(bond);
        }

        /// <summary>
        /// Reads a length word, then a signed value whose size follows it. A length of 1 reads an
        /// sbyte (0xFF gives −1), 2 reads an Int16, and any other length, including 0 or 8, reads
        /// exactly four bytes as an Int32. The stream therefore stays aligned only for lengths 1, 2
        /// and 4.
        /// </summary>
        private int GetPropertyIntValue(BinaryReader binaryReader)
        {
            var len = binaryReader.ReadUInt16();
            int temp;
            if (len == 1)//byte
            {
                temp = binaryReader.ReadSByte();
            }
            else if (len == 2)//int16
            {
                temp = binaryReader.ReadInt16();
            }
            else //int32
            {
                temp = binaryReader.ReadInt32();
            }
            return temp;
        }

        /// <summary>
        /// A 16-bit length of 0xFFFF marks the extended form, where a 32-bit length follows; FF FF
        /// then 00 00 01 00 reads 65536 bytes. A 32-bit length above int.MaxValue turns negative in
        /// the cast, passes LimitToRemaining unchanged and makes ReadBytes throw, which Parse
        /// reports as Unknown. Otherwise the read is capped at the bytes remaining, so a length
        /// past the end returns a short array.
        /// </summary>
        private byte[] GetPropertyValue(BinaryReader binaryReader)
        {
            ushort uint16Value = binaryReader.ReadUInt16();

            int len = uint16Value;

            if (uint16Value == 0xFFFF) //extended length
            {
                uint uint32Value = binaryReader.ReadUInt32();
                len = (int)uint32Value;
            }

            return binaryReader.ReadBytes(LimitToRemaining(binaryReader, len));
        }

        #region  Get Resulting Molecule

        /// <summary>
        /// Builds the Molecule from what Parse collected. The steps run in a fixed order because
        /// later ones look up, by RefId, objects that earlier ones created. Graphics are built
        /// before fragments, so stereo symbols cannot find a Fragment yet and store their mode on
        /// the CDXFragment, which CreateFragment then applies. Any exception discards the partial
        /// result and returns null. fragmentInfo is only tested for null.
        /// </summary>
        internal Molecule GetMolecule(Fragment fragmentInfo, IPTableHolder ptableholder)
        {
            try
            {
                Molecule molecule = new Molecule(ptableholder);

                // Runs before any CDXBond is turned into a Bond, so each crossing pair is already
                // reduced to one side.
                ProcessCrossedBonds();


                // Parent fragments come before their children in the list, so a group's parent
                // FragmentGroup, if there is one, already exists when the group is added. Each
                // group is added to the molecule and also nested under its parent.
                foreach (CDXFragment cdxFragment in fragments)
                {
                    if (cdxFragment.GroupType == CDXGroupType.Group)
                    {
                        var fragmentGroup = new FragmentGroup();
                        fragmentGroup.RefId = (int)cdxFragment.ID;

                        molecule.AddChild(fragmentGroup);
                        // The lookup succeeds only for a parent that is itself a group and was
                        // added earlier in this loop.
                        FragmentGroup parentFragmentGroup = GetFragmentGroup(molecule, cdxFragment.ParentID);

                        if (parentFragmentGroup != null)
                        {
                            parentFragmentGroup.AddChild(fragmentGroup);
                        }
                    }
                }

                // Line, arc, shape, symbol, orbital and curve graphics are built here. The parent
                // FragmentGroups they join already exist from the previous loop.
                foreach (CDXGraphic cdxGraphics in graphics)
                {
                    CreateGraphicObject(cdxGraphics, molecule);
                }

                // Fragments are built in list order, so an outer fragment's node atoms exist
                // before a nested abbreviation fragment rewires bonds around them.
                foreach (CDXFragment cdxFragment in fragments)
                {
                    CreateFragment(cdxFragment, molecule, fragmentInfo, ptableholder);
                }

                foreach (CDXText text in texts)
                {
                    // Texts that display a named chemical property are skipped here, because
                    // SGroupFromCDX uses them as Sgroup data text.
                    if (!IsChemicalProperty(text))
                    {
                        // A text that is exactly "+" becomes a ReactionPlus at the top-left of its
                        // box, but only when the document has at least one reaction scheme;
                        // otherwise it stays an ordinary text.
                        if (text.GetText().Equals("+") && reactions.Count > 0)
                        {
                            var plus = new ReactionPlus();
                            plus.Coordinate = new Point3d(text.BoundingRect.Left, text.BoundingRect.Top);

                            if (text.ForeColor >= 0 && colors != null && colors.Count > text.ForeColor)
                            {
                                plus.PenColor = colors[text.ForeColor];
                            }

                            plus.ZLayer = text.ZOrder;
                            molecule.AddChild(plus);
                            CheckForParentGroup(text, plus, molecule);
                        }
                        else
                        {
                            var textObj = GraphicsSkTextFromCDX(text);
                            molecule.AddChild(textObj);
                            CheckForParentGroup(text, textObj, molecule);
                        }
                    }
                }

                // Runs after fragments, because CreateRGroup finds atoms and Fragments by RefId.
                foreach (CDXAltGroup altGroup in altGroups)
                {

                    CreateRGroup(altGroup, molecule);

                }

                foreach (CDXBracketGroup bracket in bracketGroups)
                {
                    // A bracket with no bracketed objects, or with usage 0, is only a drawing.
                    // With exactly two bracket graphics it becomes a GraphicsBracketRect, and with
                    // any other count nothing is made. Every other bracket becomes an Sgroup.
                    if (bracket.ObjectIDs.Count == 0 || bracket.BracketUsage == 0)
                    {//single bracket
                        if (bracket.GraphicIDs.Count == 2)
                        {//bracket lines
                            GraphicsBracketRect bracketRectObj = new GraphicsBracketRect();

                            // If either graphic id has no graphic in the list, no bracket is
                            // drawn.
                            var p1 = GetGraphic(bracket.GraphicIDs[0]);
                            var p2 = GetGraphic(bracket.GraphicIDs[1]);
                            if (p1 != null && p2 != null)
                            {
                                var points = new Point3d[4];
                                points[0] = new Point3d();
                                points[1] = new Point3d();
                                points[2] = new Point3d();
                                points[3] = new Point3d();
                                // The four points are the first bracket's top-left and
                                // bottom-right, then the second bracket's bottom-left and
                                // top-right. Example: boxes (0,0)–(5,40) and (60,0)–(65,40) give
                                // (0,0), (5,40), (60,40) and (65,0).
                                points[0].x = p1.BoundingRect.Left;
                                points[0].y = p1.BoundingRect.Top;
                                points[1].x = p1.BoundingRect.Right;
                                points[1].y = p1.BoundingRect.Bottom;
                                points[2].x = p2.BoundingRect.Left;
                                points[2].y = p2.BoundingRect.Bottom;
                                points[3].x = p2.BoundingRect.Right;
                                points[3].y = p2.BoundingRect.Top;
                                bracketRectObj.Coords = points;
                                bracketRectObj.ArmsLength = 0.1;
                                // The style depends only on the first bracket's type: Rect for
                                // type 5, Curve for anything else.
                                bracketRectObj.Style = p1.BracketType == 5 ? GraphicsBracketRect.BracketStyle.Rect : GraphicsBracketRect.BracketStyle.Curve;

                                if (p1.ForeColor >= 0 && colors != null && colors.Count > p1.ForeColor)
                                {
                                    bracketRectObj.PenColor = colors[p1.ForeColor];
                                }
                                molecule.AddChild(bracketRectObj);
                            }
                        }
                    }
                    else
                    {
                        // Brackets that enclose objects with a usage become Sgroups whose type
                        // comes from BracketUsage.
                        Sgroup sgroup = SgroupFromCDX(bracket, molecule);
                        molecule.AddChild(sgroup);
                    }
                }

                foreach (CDXReaction reaction in reactions)
                {
                    // Each reaction builds itself into the molecule, using this parser for
                    // lookups. Atom mapping runs only when map ids were read.
                    reaction.CreateReaction(molecule, this);
                    if (reaction.AtomMaps.Count > 0)
                    {
                        reaction.SetAtomsMapping(molecule);
                    }
                }

                if (reactions.Count > 0)
                {
                    molecule.CleanUpReaction();
                }

                // Only properties with a display text id, at least one basis object and a name
                // become data Sgroups.
                foreach (CDXChemicalProperty cdxGraphics in chemicalProperties)
                {
                    if (cdxGraphics.DisplayID != 0 && cdxGraphics.ObjectIDs.Count != 0 && !string.IsNullOrEmpty(cdxGraphics.Name))
                    {
                        Sgroup sgroup = SGroupFromCDX(cdxGraphics, molecule);
                        molecule.AddChild(sgroup);
                    }
                }

                // Every geometry's 3D feature is created and added before the second loop calls
                // SetReferences on any of them.
                foreach (CDXGeometry geometry in geometries)
                {
                    Feature3D abbCreate3D = geometry.Create3D(this, molecule);
                    molecule.AddChild(abbCreate3D);
                }

                foreach (CDXGeometry geometry in geometries)
                {
                    geometry.SetReferences(molecule);
                }

                foreach (CDXBioshape bioshape in bioshapes)
                {
                    // The description of the bioshape type serves as the resource key. Types
                    // without a description, or without a resource under that key, add nothing.
                    string key = CDXConstants.GetEnumValueDescription((CDXConstants.CDXBioshapeType)bioshape.BioshapeType);
                    if (!string.IsNullOrEmpty(key))
                    {
                        object data = CALSARIX.Draw.Foundation.Chemistry.IO.CDX.ResourceManager.GetObject(key, CALSARIX.Draw.Foundation.Chemistry.IO.CDX.Culture);

                        if (data != null)
                        {
                            // The resource bytes are read as an SKC molecule, which is then moved,
                            // layered, scaled and rotated to fit the bioshape.
                            var resultingMolecule = MoleculeIO.ReadSkc((byte[])data);
                            if (resultingMolecule != null)
                            {
                                // The translation puts the resource's bounding-box origin at the
                                // top-left corner of the bioshape's box.
                                resultingMolecule.Translate(bioshape.BoundingRect.Left - resultingMolecule.BBox.X, bioshape.BoundingRect.Top - resultingMolecule.BBox.Y);
                                var majorAxis = new Point3d(bioshape.BoundingRect.Right, bioshape.BoundingRect.Bottom - resultingMolecule.BBox.Height / 2);
                                var originalMinorAxis = new Point3d(bioshape.BoundingRect.Left, bioshape.BoundingRect.Top);
                                var minorAxis = new Point3d(bioshape.BoundingRect.Right, bioshape.BoundingRect.Bottom);

                                double angleRad = bioshape.CenterPoint.AngleInRadians(bioshape.MinorAxisEndPoint, originalMinorAxis);

                                resultingMolecule.ZLayer = bioshape.ZOrder;
                                // Every graphics object of the resource molecule takes the
                                // bioshape's z-order, as does the molecule itself.
                                foreach (NodeProperty nodeProperty in GraphicsObject.AllGraphicsObjectTypes)
                                {
                                    ArrayList ao = resultingMolecule.GetChildrenOfType(nodeProperty);
                                    if (ao != null && ao.Count > 0)
                                    {
                                        foreach (GraphicsObject p in ao)
                                        {
                                            p.ZLayer = bioshape.ZOrder;
                                        }
                                    }
                                }


                                // The half-axis lengths are the distances from the center to the
                                // two axis ends, and the scale factors map the resource box onto
                                // twice those lengths. Example: a major half-axis of 100 over a
                                // box 50 wide gives an xScale of 4.
                                float majorHalfAxis = (float)bioshape.CenterPoint.Distance(bioshape.MajorAxisEndPoint); //x
                                float minorHalfAxis = (float)bioshape.CenterPoint.Distance(bioshape.MinorAxisEndPoint); //y

                                float xScale = (majorHalfAxis * 2) / resultingMolecule.BBox.Width;
                                float yScale = (minorHalfAxis * 2) / resultingMolecule.BBox.Height;

                                // Scaling is skipped when either factor is 0, for example when an
                                // axis end coincides with the center.
                                if ((xScale != 0) && (yScale != 0))
                                {
                                    resultingMolecule.ResizNonStructureObjact(resultingMolecule.Center.x, resultingMolecule.Center.y, xScale, yScale, true);
                                }

                                if (majorHalfAxis != 0)
                                {
                                    // Acos gives an angle in [0, π] from the horizontal part of
                                    // the major axis, and the sign sets the direction from whether
                                    // the axis end lies above or below the center. Example: center
                                    // (0, 0) and axis end (0, −100) give acos(0) = π/2; center.y 0
                                    // > −100 gives sign −1, so the rotation is −π/2 about the
                                    // center.
                                    angleRad = Math.Acos((bioshape.MajorAxisEndPoint.x - bioshape.CenterPoint.x) / majorHalfAxis);
                                    var sign = bioshape.CenterPoint.y > bioshape.MajorAxisEndPoint.y ? -1 : 1;
                                    resultingMolecule.Rotate(bioshape.CenterPoint, sign * angleRad);
                                }

                                molecule.AddMolecule(resultingMolecule);
                            }
                        }
                    }
                }



                // AddAbsGroup, fragment rebuilding and the stereo update run once here, after
                // every object has been added to the molecule.
                MoleculeReaderV3000Molfile.AddAbsGroup(molecule);

                Fragment.RebuildFragments(molecule);


                molecule.RebuildAndUpdateStereo(true);

                return molecule;
            }
            catch
            {
                // Any exception in the conversion returns null, and the molecule built up to that
                // point is dropped.
                return null;
            }
        }

        /// <summary>
        /// Objects with a non-zero parent are added to the FragmentGroup whose RefId matches. A
        /// parent that is a plain fragment rather than a group has no FragmentGroup, so nothing is
        /// added.
        /// </summary>
        private void CheckForParentGroup(CDXObject cdxObject, ChemGraphicsObject node, Molecule molecule)
        {
            if (cdxObject.ParentID > 0)
            {
                FragmentGroup fragGr = GetFragmentGroup(molecule, cdxObject.ParentID);
                if (fragGr != null)
                {
                    fragGr.AddChild(node);
                }
            }
        }

        /// <summary>
        /// A text is a property display when some named chemical property has a DisplayID equal to
        /// the text's ID.
        /// </summary>
        private bool IsChemicalProperty(CDXText text)
        {
            foreach (CDXChemicalProperty property in chemicalProperties)
            {
                if (!string.IsNullOrEmpty(property.Name) && property.DisplayID == text.ID)
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Builds a DAT Sgroup from a named property: the property name becomes the field
        /// description, the display text its data and the text's top-left its data position. Each
        /// basis id is tried as an atom first, then as a bond (adding both atoms of a two-atom
        /// bond), then as an existing Sgroup, which receives the new Sgroup as a child. Without a
        /// matching display text it returns null. The constructor index is the number of Sgroups
        /// already in the molecule.
        /// </summary>
        private Sgroup SGroupFromCDX(CDXChemicalProperty property, Molecule molecule)
        {
            ArrayList sgroups = molecule.GetChildrenOfType(Sgroup.OTYPE);
            var count = 0;
            if (sgroups != null)
            {
                count = sgroups.Count;
            }

            var sGroup = new Sgroup(count);
            sGroup.Type = "DAT";
            sGroup.SetProperty(Sgroup.TYPE, "DAT");
            sGroup.FieldDescription = property.Name;

            //create text;
            CDXText textPart = null;
            // The loop does not break, so with duplicate ids the last matching text wins.
            foreach (CDXText t in texts)
            {
                if (t.ID == property.DisplayID)
                {
                    textPart = t;
                }
            }
            if (textPart != null)
            {
                GraphicsSkText skText = GraphicsSkTextFromCDX(textPart);
                sGroup.DataText = textPart.GetText();
                sGroup.DataCoord = skText.Coords[0];

                //add children
                foreach (uint objId in property.ObjectIDs)
                {
                    //find objectId and add it to the group
                    Atom atom = GetAtomByRefID(molecule, objId);
                    // An id naming an atom that is already in the group falls through to the bond
                    // lookup with the same id.
                    if (atom != null && !sGroup.HasChild(atom))
                    {
                        sGroup.AddChild(atom);
                    }
                    else
                    {
                        Bond bond = GetBondByRefID(molecule, objId);
                        if (bond != null && !sGroup.HasChild(bond))
                        {
                            sGroup.AddChild(bond);
                            if (bond.AtomCount == 2)
                            {
                                sGroup.AddChild(bond.GetAtom(0));
                                sGroup.AddChild(bond.GetAtom(1));
                            }
                        }
                        else
                        {
                            Sgroup existingSGroup = GetSgroupByRefID(molecule, objId);
                            if (existingSGroup != null && !existingSGroup.HasChild(sGroup))
                            {
                                existingSGroup.AddChild(sGroup);
                            }
                        }
                    }
                }
            }
            else
            {
                return null;
            }

            return sGroup;
        }


        /// <summary>
        /// Linear search of graphics by ID, returning the first match or null.
        /// </summary>
        private CDXGraphic GetGraphic(uint id)
        {
            foreach (CDXGraphic gr in graphics)
            {
                if (gr.ID == id)
                {
                    return gr;
                }
            }
            return null;
        }



        /// <summary>
        /// The R-group number is the alternative group's text without its first character: "R12"
        /// gives 12, while "R" or "Rx" gives no number and the group is ignored. Nodes that point
        /// to this group become labelled R atoms. The R-group object is created with the group's
        /// valence at the box's top-left, R-logic items with the same number are attached, and the
        /// fragments read inside the group are added to it.
        /// </summary>
        private void CreateRGroup(CDXAltGroup altGroup, Molecule molecule)
        {
            string strOrdinal = altGroup.Text.Substring(1);
            int rGroupOrdinal = 1;
            if (int.TryParse(strOrdinal, out rGroupOrdinal))
            {
                rGroupOrdinal = int.Parse(strOrdinal);
            }
            else
            {
                return;
            }

            List<CDXNode> rGroupNodes = GetNodesByRGroupID(altGroup.ID);
            foreach (CDXNode node in rGroupNodes)
            {
                Atom atom = GetAtomByRefID(molecule, node.ID);
                if (atom != null)
                {
                    // Each atom gets the ordinal as a label location and the name "R" plus the
                    // number, and then its bonds are flagged through CheckBondsAttachFlag.
                    atom.AddItemToVectorProperty(Atom.RGROUP_LABELLOCATION, rGroupOrdinal);
                    atom.Name = "R" + rGroupOrdinal;
                    CheckBondsAttachFlag(molecule, atom);
                }
            }

            var valence = altGroup.Valence;
            var rGroupBaseObject = molecule.CreateRgroup(rGroupOrdinal, valence);

            rGroupBaseObject.SetProperty(ChemGraphicsObject.XYZ, new Point3d(altGroup.BoundingRect.X, altGroup.BoundingRect.Y));

            // When the molecule already has an RgroupFragmentInfo child, its LAYOUT flag is set to
            // false.
            Node fragmentInfo = molecule.GetChild(RgroupFragmentInfo.OTYPE);
            if (fragmentInfo != null)
            {
                fragmentInfo.SetBooleanProperty(RgroupFragmentInfo.LAYOUT, false);
            }
            // The molecule keeps one RgroupLogicInfo, which is created on first use and reused by
            // later groups.
            var rLogicInfo = (RgroupLogicInfo)molecule.GetChild(RgroupLogicInfo.OTYPE);
            if (rLogicInfo == null)
            {
                rLogicInfo = new RgroupLogicInfo();
                molecule.AddChild(rLogicInfo);
            }
            foreach (CDXRLogic rLogic in rLogics)
            {
                foreach (CDXRLogicItem item in rLogic.RLogicItems)
                {
                    if (item.RGroupNumber == rGroupOrdinal)
                    {
                        // Each matching logic item is added to the logic info, the molecule and
                        // the R-group object, so it can be reached from all three.
                        var rgc = new RgroupLogicItem(RgroupLogicItem.OTYPE);
                        rgc.RgroupNumber = rGroupOrdinal;
                        rgc.SetProperty(RgroupLogicItem.OCCURENCE, item.Occurrence);
                        rgc.RestH = item.RestH ? 1 : 0;
                        rgc.IfThenRgroupNumber = item.IfThenRGroupNumber;
                        rLogicInfo.AddChild(rgc);
                        molecule.AddChild(rgc);
                        rGroupBaseObject.AddChild(rgc);
                    }
                }
            }


            // Only CDX fragments whose parent is this group and that became a molecule Fragment
            // are found. Fragments that were turned into abbreviation Sgroups have no Fragment and
            // are left out.
            List<Fragment> fragments = GetFragments(molecule, altGroup.ID);
            foreach (Fragment fr in fragments)
            {
                Rgroup.AddFragmentToRgroup(rGroupBaseObject, fr);
            }
        }

        /// <summary>
        /// Converts one CDX graphic into a drawing object according to its GraphicType, or, for a
        /// CDXCurve with points, into a polygon or spline. Symbols, orbitals and unknown types
        /// return early after their own handling. The rest get fade, arrow style and pen color, are
        /// added to the molecule and to their parent group, and get z-layers; shadowed rectangles
        /// and ovals also get a black shadow copy.
        /// </summary>
        private void CreateGraphicObject(CDXGraphic cdxgr, Molecule molecule)
        {
            ChemGraphicsObject graphics = null;
            ChemGraphicsObject shadedGraphics = null;
            bool isShaded = false;
            if (cdxgr.GraphicType == (int)CDXConstants.CDXGraphicType.kCDXGraphicType_Arc)
            { //arc
                graphics = new GraphicsArc();
                Point3d[] p = new Point3d[2];

                // The sign of AngularSize sets which end comes first: a negative value puts the
                // head first, otherwise the tail comes first.
                if (cdxgr.AngularSize < 0)
                {
                    p[0] = cdxgr.ArrowHeadPoint.Clone();
                    p[1] = cdxgr.ArrowTailPoint.Clone();
                }
                else
                {
                    p[1] = cdxgr.ArrowHeadPoint.Clone();
                    p[0] = cdxgr.ArrowTailPoint.Clone();
                }

                double dist = cdxgr.ArrowHeadPoint.DistanceXY(cdxgr.CenterPoint);

                Point3d center = cdxgr.CenterPoint;

                // The direction comes only from the head and tail types. Both positive gives
                // AtBoth; one positive picks an end that flips with the sign of AngularSize,
                // matching the end-point swap above; neither leaves ArrowDir unchanged.
                if (cdxgr.ArrowType != (int)CDXConstants.CDXArrowFlags.kCDXArrowFlags_NoHead || ((cdxgr.ArrowHeadType > 0) || (cdxgr.ArrowTailType > 0)))
                {
                    if ((cdxgr.ArrowHeadType > 0) && (cdxgr.ArrowTailType > 0))
                    {
                        (graphics as GraphicsArc).ArrowDir = ArrowDirType.AtBoth;
                    }
                    else if (cdxgr.ArrowHeadType > 0)
                    {
                        (graphics as GraphicsArc).ArrowDir = cdxgr.AngularSize < 0 ? ArrowDirType.AtFirst : ArrowDirType.AtSecond;
                    }
                    else if (cdxgr.ArrowTailType > 0)
                    {
                        (graphics as GraphicsArc).ArrowDir = cdxgr.AngularSize < 0 ? ArrowDirType.AtSecond : ArrowDirType.AtFirst;
                    }
                }
                (graphics as GraphicsArc).EndPoints = p;
                Point3d[] points = new Point3d[2];
                points[0] = new Point3d();
                points[1] = new Point3d();


                // The arc counts as an ellipse when its two half-axes differ by more than a tenth
                // of the major half-axis. Example: major 100 and minor 85 differ by 15 > 10, so
                // the bounding box is used. With minor 95 the difference is 5, and a circle whose
                // radius is the head-to-center distance is placed around the center.
                var difference = cdxgr.CenterPoint.DistanceXY(cdxgr.MajorAxisEndPoint) * 0.1;
                if (Math.Abs(cdxgr.CenterPoint.DistanceXY(cdxgr.MajorAxisEndPoint) - cdxgr.CenterPoint.DistanceXY(cdxgr.MinorAxisEndPoint)) > difference)
                {//ellipse
                    points[0].x = cdxgr.BoundingRect.Left;
                    points[0].y = cdxgr.BoundingRect.Top;
                    points[1].x = cdxgr.BoundingRect.Right;
                    points[1].y = cdxgr.BoundingRect.Bottom;
                }
                else //arc
                {
                    points[0].x = center.x - dist;
                    points[0].y = center.y - dist;
                    points[1].x = center.x + dist;
                    points[1].y = center.y + dist;
                }

                graphics.PenStyle = cdxgr.GetPenStyle();
                // The bold bit gives width 40 and a fixed shaft spacing. Line types exactly equal
                // to dashed or wavy keep the default width, and everything else gets 10.
                if ((cdxgr.LineType & (int)CDXConstants.CDXLineType.kCDXLineType_Bold) > 0)
                {
                    graphics.PenWidth = 40;
                    graphics.ArrowShaftSpace = new ChemGraphicsObject.SizeStruct(5, ChemGraphicsObject.ArrowSizeType.Default);
                }
                else if ((cdxgr.LineType != (int)CDXConstants.CDXLineType.kCDXLineType_Dashed) && (cdxgr.LineType != (int)CDXConstants.CDXLineType.kCDXLineType_Wavy))
                {
                    graphics.PenWidth = 10;
                }
                graphics.Coords = points;
            }
            else if (cdxgr.GraphicType == (int)CDXConstants.CDXGraphicType.kCDXGraphicType_Line)
            {//Line
                bool isReactionArrow = false;
                // A line is a reaction arrow only if some reaction lists its id and that reaction
                // has exactly one arrow.
                foreach (CDXReaction r in reactions)
                {
                    if (r.HasArrow(cdxgr.ID) && r.ArrowCount == 1)
                    {
                        isReactionArrow = true;
                        break;
                    }
                }

                if (isReactionArrow)
                {
                    graphics = new ReactionArrow();
                    graphics.RefId = (int)cdxgr.ID;
                    // When head and tail points are both set they give the arrow's start and end.
                    // Otherwise the arrow runs from the box's top-right to its bottom-left.
                    if (cdxgr.ArrowTailPoint != null && cdxgr.ArrowHeadPoint != null)
                    {
                        (graphics as ReactionArrow).StartCoordinate = cdxgr.ArrowTailPoint.Clone();
                        (graphics as ReactionArrow).EndCoordinate = cdxgr.ArrowHeadPoint.Clone();
                    }
                    else
                    {
                        (graphics as ReactionArrow).StartCoordinate = new Point3d(cdxgr.BoundingRect.Right, cdxgr.BoundingRect.Top);
                        (graphics as ReactionArrow).EndCoordinate = new Point3d(cdxgr.BoundingRect.Left, cdxgr.BoundingRect.Bottom);
                    }
                }
                else
                {
                    graphics = new GraphicsLine();
                }

                Point3d[] p = new Point3d[2];

                // Plain lines without head and tail points run from the box's top-left to its
                // bottom-right. Reaction arrows swap the x values, so they run right to left.
                if (cdxgr.ArrowTailPoint != null && cdxgr.ArrowHeadPoint != null)
                {
                    p[0] = cdxgr.ArrowTailPoint.Clone();
                    p[1] = cdxgr.ArrowHeadPoint.Clone();
                }
                else
                {
                    p[0] = new Point3d();
                    p[1] = new Point3d();
                    if (isReactionArrow)
                    {
                        p[0].x = cdxgr.BoundingRect.Right;
                        p[1].x = cdxgr.BoundingRect.Left;
                    }
                    else
                    {
                        p[0].x = cdxgr.BoundingRect.Left;
                        p[1].x = cdxgr.BoundingRect.Right;
                    }
                    p[0].y = cdxgr.BoundingRect.Top;
                    p[1].y = cdxgr.BoundingRect.Bottom;
                }
                graphics.Coords = p;

                // Shaft spacing is stored in hundredths, so 300 gives 3.
                if (cdxgr.ArrowShaftSpacing > 0)
                {
                    graphics.ArrowShaftSpace = new ChemGraphicsObject.SizeStruct(cdxgr.ArrowShaftSpacing * 0.01, ChemGraphicsObject.ArrowSizeType.Default);
                }

                graphics.PenStyle = cdxgr.GetPenStyle();
                // Bold is tested by equality here, so a line type that combines bold with another
                // bit gets width 10.
                if (cdxgr.LineType == (int)CDXConstants.CDXLineType.kCDXLineType_Bold)
                {
                    graphics.PenWidth = 40;
                    graphics.ArrowShaftSpace = new ChemGraphicsObject.SizeStruct(5, ChemGraphicsObject.ArrowSizeType.Default);
                }
                else if ((cdxgr.LineType != (int)CDXConstants.CDXLineType.kCDXLineType_Dashed) && (cdxgr.LineType != (int)CDXConstants.CDXLineType.kCDXLineType_Wavy))
                {
                    graphics.PenWidth = 10;
                }

                // Reaction arrows always point at the first coordinate; other lines take their
                // direction from the CDX graphic.
                graphics.ArrowDir = isReactionArrow ? ArrowDirType.AtFirst : cdxgr.GetArrowDir();

                // Head size follows the shaft spacing. A full head gets twice the spacing as its
                // first value and half of it as its second; a half head gets 1.5 times the spacing
                // and the spacing itself. Example: with the bold spacing of 5, a full head gets
                // (10, 2.5).
                if (cdxgr.ArrowType == (int)CDXConstants.CDXArrowFlags.kCDXArrowFlags_FullHead)
                {
                    graphics.ArrowSize = new ChemGraphicsObject.ArrowSizeStruct(graphics.ArrowShaftSpace.val * 2, graphics.ArrowShaftSpace.val / 2, ChemGraphicsObject.ArrowSizeType.Default, ChemGraphicsObject.ArrowSizeType.Default);
                }
                else if (cdxgr.ArrowType == (int)CDXConstants.CDXArrowFlags.kCDXArrowFlags_HalfHead)
                {
                    graphics.ArrowSize = new ChemGraphicsObject.ArrowSizeStruct(graphics.ArrowShaftSpace.val * 1.5, graphics.ArrowShaftSpace.val, ChemGraphicsObject.ArrowSizeType.Default, ChemGraphicsObject.ArrowSizeType.Default);
                }
                else
                {//NoHead
                    var len = graphics.Coords[0].Distance(graphics.Coords[1]);
                    // Without a flagged head, the stored head size, in hundredths and divided by
                    // POINTS_PER_OBJECT_UNIT, is compared with half the line length. A larger head
                    // is scaled to the line, with a floor of 0.1. Otherwise the stored width and
                    // size are used directly in points, at 0.02 and 0.01 per unit; for example,
                    // width 250 and size 1000 give (5, 10).
                    if ((cdxgr.ArrowHeadSize * 0.01 / SkcWriter.POINTS_PER_OBJECT_UNIT) > len / 2)
                    {
                        graphics.ArrowSize = new ChemGraphicsObject.ArrowSizeStruct(Math.Max(0.1, len * cdxgr.ArrowHeadWidht / cdxgr.ArrowHeadSize) * SkcWriter.POINTS_PER_OBJECT_UNIT, Math.Max(0.1, len / 2) * SkcWriter.POINTS_PER_OBJECT_UNIT, ChemGraphicsObject.ArrowSizeType.Points, ChemGraphicsObject.ArrowSizeType.Points);
                    }
                    else
                    {
                        graphics.ArrowSize = new ChemGraphicsObject.ArrowSizeStruct(cdxgr.ArrowHeadWidht * 0.02, cdxgr.ArrowHeadSize * 0.01, ChemGraphicsObject.ArrowSizeType.Points, ChemGraphicsObject.ArrowSizeType.Points);
                    }
                }

            }
            else if (cdxgr.GraphicType == (int)CDXConstants.CDXGraphicType.kCDXGraphicType_Rectangle)
            {//Rectangle          
                Point3d[] p = new Point3d[2];
                p[0] = new Point3d();
                p[1] = new Point3d();
                p[0].x = cdxgr.BoundingRect.Left;
                p[0].y = cdxgr.BoundingRect.Top;
                p[1].x = cdxgr.BoundingRect.Right;
                p[1].y = cdxgr.BoundingRect.Bottom;
                // Round-edge, shadow, dashed and bold are independent bits of RectangleType. A
                // shadowed rectangle gets a second shape of the same kind, which is later filled
                // black as its shadow.
                bool roundedRect = (cdxgr.RectangleType & (int)CDXConstants.CDXRectangleType.kCDXRectangleType_RoundEdge) > 0;
                if ((cdxgr.RectangleType & (int)CDXConstants.CDXRectangleType.kCDXRectangleType_Shadow) > 0)
                {
                    isShaded = true;
                }
                if (roundedRect)
                {
                    graphics = new GraphicsRoundedRectangle();
                    (graphics as GraphicsRoundedRectangle).RoundedRectCurve = new Point3d(cdxgr.CornerRadius, cdxgr.CornerRadius);
                    if(isShaded)
                    {
                        shadedGraphics = new GraphicsRoundedRectangle();
                        (shadedGraphics as GraphicsRoundedRectangle).RoundedRectCurve = new Point3d(cdxgr.CornerRadius, cdxgr.CornerRadius);
                    }

                }
                else
                {
                    graphics = new GraphicsRectangle();
                    if(isShaded)
                    {
                        shadedGraphics = new GraphicsRectangle();
                    }
                }
                graphics.Coords = p;
                graphics.PenWidth = 10;
                graphics.PenStyle = cdxgr.GetPenStyle();
                graphics.FillStyle = cdxgr.GetFillStyle();
                // The foreground color fills the rectangle here and also becomes its pen color
                // further down.
                if (cdxgr.ForeColor >= 0 && colors != null && colors.Count > cdxgr.ForeColor)
                {
                    graphics.FillColor = colors[cdxgr.ForeColor];
                }
                if ((cdxgr.RectangleType & (int)CDXConstants.CDXRectangleType.kCDXRectangleType_Dashed) > 0)
                {
                    graphics.PenStyle = System.Drawing.Drawing2D.DashStyle.Dash;
                }
                if ((cdxgr.RectangleType & (int)CDXConstants.CDXRectangleType.kCDXRectangleType_Bold) > 0)
                {
                    graphics.PenWidth = 40;
                }
            }
            else if (cdxgr.GraphicType == (int)CDXConstants.CDXGraphicType.kCDXGraphicType_Oval)
            {//Circle                
                Point3d[] points = new Point3d[2];
                points[0] = new Point3d();
                points[1] = new Point3d();
                // A shadowed oval, like a rectangle, gets a second ellipse as its shadow.
                if ((cdxgr.OvalType & (int)CDXConstants.CDXOvalType.kCDXOvalType_Shadowed) > 0)
                {
                    isShaded = true;
                }
                graphics = new GraphicsEllipse();
                if (isShaded)
                {
                    shadedGraphics = new GraphicsEllipse();
                }
                graphics.PenWidth = 10;
                if (cdxgr.ForeColor >= 0 && colors != null && colors.Count > cdxgr.ForeColor)
                {
                    graphics.FillColor = colors[cdxgr.ForeColor];
                }
                var distance1 = cdxgr.MajorAxisEndPoint.DistanceXY(cdxgr.CenterPoint);
                // A circle uses the major half-axis as its radius in both directions: center (100,
                // 100) with a major end at (130, 100) gives (70, 70)–(130, 130). Otherwise the box
                // uses both half-axes. The ellipse is then rotated by the negated angle that
                // CenterPoint.AngleInRadians gives between a point level with the center, one
                // major half-axis to its right, and the major-axis end.
                if ((cdxgr.OvalType & (int)CDXConstants.CDXOvalType.kCDXOvalType_Circle) > 0)
                {
                    points[0].x = cdxgr.CenterPoint.x - distance1;
                    points[0].y = cdxgr.CenterPoint.y - distance1;
                    points[1].x = cdxgr.CenterPoint.x + distance1;
                    points[1].y = cdxgr.CenterPoint.y + distance1;
                }
                else
                {
                    Point3d vector = new Point3d(cdxgr.CenterPoint);
                    vector.x += distance1;
                    float angle = (float)cdxgr.CenterPoint.AngleInRadians(vector, cdxgr.MajorAxisEndPoint);
                    var distance2 = cdxgr.MinorAxisEndPoint.DistanceXY(cdxgr.CenterPoint);
                    points[0].x = cdxgr.CenterPoint.x - distance1;
                    points[0].y = cdxgr.CenterPoint.y - distance2;
                    points[1].x = cdxgr.CenterPoint.x + distance1;
                    points[1].y = cdxgr.CenterPoint.y + distance2;
                    (graphics as GraphicsEllipse).RotationAngle = -angle;
                }
                // The fill style comes from the oval flags; the dashed and bold bits then adjust
                // the pen.
                graphics.FillStyle = cdxgr.GetOvalFillStyle();
                if ((cdxgr.OvalType & (int)CDXConstants.CDXOvalType.kCDXOvalType_Dashed) > 0)
                {
                    graphics.PenStyle = System.Drawing.Drawing2D.DashStyle.Dash;
                }
                if ((cdxgr.OvalType & (int)CDXConstants.CDXOvalType.kCDXOvalType_Bold) > 0)
                {
                    graphics.PenWidth = 40;
                }
                graphics.Coords = points;
            }
            else if (cdxgr.GraphicType == (int)CDXConstants.CDXGraphicType.kCDXGraphicType_Symbol)
            {
                // A plus that is not marked as representing a property becomes a ReactionPlus at
                // the box's top-left.
                if (cdxgr.SymbolType == (int)CDXConstants.CDXSymbolType.kCDXSymbolType_Plus && (!cdxgr.RepresentsProperty))
                {
                    graphics = new ReactionPlus();
                    (graphics as ReactionPlus).Coordinate = new Point3d(cdxgr.BoundingRect.Left, cdxgr.BoundingRect.Top);
                    graphics.ZLayer = cdxgr.ZOrder;
                }
                else if (cdxgr.SymbolType == (int)CDXConstants.CDXSymbolType.kCDXSymbolType_CircleMinus ||
                       cdxgr.SymbolType == (int)CDXConstants.CDXSymbolType.kCDXSymbolType_CirclePlus)
                {
                    // The circled plus or minus is centered on the box's top-left, with a radius
                    // of half the larger side. Example: a box at (100, 200) sized 40×30 gives size
                    // 20, a circle (80, 180)–(120, 220), a horizontal bar (90, 200)–(110, 200)
                    // and, for plus, a vertical bar (100, 190)–(100, 210). The parts are grouped
                    // and added directly, and graphics stays null, so the shared styling at the
                    // end is skipped.
                    int size = Math.Max(cdxgr.BoundingRect.Width, cdxgr.BoundingRect.Height) / 2;
                    var points = new Point3d[2];
                    points[0] = new Point3d(cdxgr.BoundingRect.Left - size, cdxgr.BoundingRect.Top - size);
                    points[1] = new Point3d(cdxgr.BoundingRect.Left + size, cdxgr.BoundingRect.Top + size);

                    var tempGroup = new FragmentGroup();

                    var circle = new GraphicsEllipse();
                    circle.Coords = points;
                    circle.FillStyle = ChemGraphicsObject.FillStyles.NONE;
                    if (cdxgr.ForeColor >= 0 && colors != null && colors.Count > cdxgr.ForeColor)
                    {
                        circle.PenColor = colors[cdxgr.ForeColor];
                    }
                    molecule.AddChild(circle);
                    tempGroup.AddChild(circle);

                    var horizontalLine = new GraphicsLine();
                    horizontalLine.PenColor = circle.PenColor;
                    var horizontalLineCoords = new Point3d[2];
                    horizontalLineCoords[0] = new Point3d(points[0].x + size / 2, points[0].y + size);
                    horizontalLineCoords[1] = new Point3d(points[1].x - size / 2, points[0].y + size);
                    horizontalLine.Coords = horizontalLineCoords;
                    molecule.AddChild(horizontalLine);
                    tempGroup.AddChild(horizontalLine);

                    if (cdxgr.SymbolType == (int)CDXConstants.CDXSymbolType.kCDXSymbolType_CirclePlus)
                    {
                        var verticalLine = new GraphicsLine();
                        var verticalLineCoords = new Point3d[2];
                        verticalLineCoords[0] = new Point3d(points[0].x + size, points[0].y + size / 2);
                        verticalLineCoords[1] = new Point3d(points[0].x + size, points[1].y - size / 2);
                        verticalLine.Coords = verticalLineCoords;
                        verticalLine.PenColor = circle.PenColor;
                        molecule.AddChild(verticalLine);
                        tempGroup.AddChild(verticalLine);
                    }

                    molecule.AddChild(tempGroup);
                }
                else if (cdxgr.SymbolType == (int)CDXConstants.CDXSymbolType.kCDXSymbolType_Racemic)
                {
                    // Racemic, relative and absolute symbols only set the stereo mode of their
                    // parent fragment and draw nothing.
                    SetParentFragmentStereo(molecule, cdxgr.ParentID, StereoFlag.StereoModeEnum.And);
                    return;
                }
                else if (cdxgr.SymbolType == (int)CDXConstants.CDXSymbolType.kCDXSymbolType_Relative)
                {//Or
                    SetParentFragmentStereo(molecule, cdxgr.ParentID, StereoFlag.StereoModeEnum.Or);
                    return;
                }
                else if (cdxgr.SymbolType == (int)CDXConstants.CDXSymbolType.kCDXSymbolType_Absolute)
                {
                    //Absolut
                    SetParentFragmentStereo(molecule, cdxgr.ParentID, StereoFlag.StereoModeEnum.Abs);
                    return;
                }
                else
                {   //nothing to do
                    // Other symbol types produce nothing.
                    return;
                }
            }
            else if (cdxgr.GraphicType == (int)CDXConstants.CDXGraphicType.kCDXGraphicType_Orbital)
            {
                // Orbitals are drawn from a resource molecule keyed by the orbital type's
                // description. A missing key or resource adds nothing.
                string key = CDXConstants.GetEnumValueDescription((CDXConstants.CDXOrbitalType)cdxgr.OrbitalType);

                if (!string.IsNullOrEmpty(key))
                {
                    object data = CALSARIX.Draw.Foundation.Chemistry.IO.CDX.ResourceManager.GetObject(key, CALSARIX.Draw.Foundation.Chemistry.IO.CDX.Culture);
                    if (data != null)
                    {
                        var resultingMolecule = MoleculeIO.ReadSkc((byte[])data);
                        if (resultingMolecule != null)
                        {
                            // The translation puts the resource's bounding-box center on the box's
                            // bottom-right corner, which is also the pivot of the rotation below.
                            resultingMolecule.Translate(cdxgr.BoundingRect.Right - (resultingMolecule.BBox.X + resultingMolecule.BBox.Width / 2), cdxgr.BoundingRect.Bottom - (resultingMolecule.BBox.Y + resultingMolecule.BBox.Height / 2));
                            CorrectOrbitalColor(cdxgr, resultingMolecule);

                            var startPoint = new Point3d(cdxgr.BoundingRect.Right, cdxgr.BoundingRect.Bottom - resultingMolecule.BBox.Height / 2);
                            var endPoint = new Point3d(cdxgr.BoundingRect.Left, cdxgr.BoundingRect.Top);
                            var lineVector = new Point3d(cdxgr.BoundingRect.Right, cdxgr.BoundingRect.Bottom);
                            // a is the box diagonal. The rotation angle is acos(height / a), and
                            // its sign follows the width. Example: width 30 and height 40 give a =
                            // 50 and acos(0.8) ≈ 0.6435 rad, applied as −0.6435 because the width
                            // is positive. A zero width skips the rotation.
                            var a = lineVector.Distance(endPoint);
                            if (Math.Abs(cdxgr.BoundingRect.Width) > 0)
                            {
                                var angleRad = Math.Acos((cdxgr.BoundingRect.Bottom - cdxgr.BoundingRect.Top) / a);
                                var sign = (cdxgr.BoundingRect.Width) > 0 ? -1 : 1;
                                resultingMolecule.Rotate(lineVector, sign * angleRad);
                            }

                            // When the diagonal is not the standard orbital size, the orbital is
                            // scaled uniformly by a divided by CDXConstants.OrbitalAxisLenght.
                            if (!CDXConstants.IsOrbitalStandardSize(a))
                            {
                                var scale = a / CDXConstants.OrbitalAxisLenght;

                                if (scale != 0)
                                {
                                    resultingMolecule.ResizNonStructureObjact(resultingMolecule.Center.x, resultingMolecule.Center.y, scale, scale, true);
                                }
                            }

                            molecule.AddMolecule(resultingMolecule);
                        }
                    }
                }
                // Orbitals return here, so none of the shared styling below applies to them.
                return;
            }
            else if (cdxgr is CDXCurve && (cdxgr as CDXCurve).Points != null)
            {
                if ((cdxgr as CDXCurve).Closed)
                {
                    graphics = new GraphicsPolygon();
                    var p = (cdxgr as CDXCurve).Points;
                    // Fewer than two points draw nothing.
                    int count = (cdxgr as CDXCurve).Points.Length;
                    if (count <= 1)
                    {
                        return;
                    }
                    double t0 = 0.33;
                    double t1 = 0.66;
                    var points = new Point3d[count];
                    // Closed curves: every third point is kept as an anchor, and two points
                    // between anchors are sampled from a cubic Bézier at t=0.33 and 0.66, wrapping
                    // around the end. Points left over past the last full three are kept as stored.
                    for (int i = 0; i * 3 + 2 < count; i++)
                    {
                        // Example with six points: the anchors are p[1] and p[4]. The first
                        // segment's two samples come from p[1], p[2], p[2], p[3], and the second's
                        // from p[4], p[5], p[5], p[0] after wrapping. Six is a multiple of three,
                        // so the remainder loop adds nothing.
                        points[i * 3] = p[i * 3 + 1];
                        points[i * 3 + 1] = new Point3d();
                        points[i * 3 + 1].x = bezier(p[i * 3 + 1].x, p[i * 3 + 1 + 1].x, p[(i * 3 + 2) % count].x, p[(i * 3 + 3) % count].x, t0);
                        points[i * 3 + 1].y = bezier(p[i * 3 + 1].y, p[i * 3 + 1 + 1].y, p[(i * 3 + 2) % count].y, p[(i * 3 + 3) % count].y, t0);
                        points[i * 3 + 2] = new Point3d();
                        points[i * 3 + 2].x = bezier(p[i * 3 + 1].x, p[i * 3 + 1 + 1].x, p[(i * 3 + 2) % count].x, p[(i * 3 + 3) % count].x, t1);
                        points[i * 3 + 2].y = bezier(p[i * 3 + 1].y, p[i * 3 + 1 + 1].y, p[(i * 3 + 2) % count].y, p[(i * 3 + 3) % count].y, t1);
                    }
                    for (int j = count - count % 3; j < count; j++)
                    {
                        points[j] = new Point3d(p[j]);
                    }

                    (graphics as GraphicsPolygon).PolyPoints = points;
                    (graphics as GraphicsPolygon).Poly_Smoothed = true;
                    // Fill types 2 and 4 fill the polygon solidly, using the foreground color when
                    // it is a valid color index. Other values leave the polygon unfilled.
                    if ((cdxgr as CDXCurve).FillType == 2 || (cdxgr as CDXCurve).FillType == 4)
                    {
                        graphics.FillStyle = ChemGraphicsObject.FillStyles.SOLID;
                        if (IsValidColor(cdxgr.ForeColor))
                        {
                            graphics.FillColor = colors[cdxgr.ForeColor];
                        }
                    }
                    else
                    {
                        graphics.FillStyle = ChemGraphicsObject.FillStyles.NONE;
                    }
                }
                else
                {
                    graphics = new GraphicsSpline();
                    var p = (cdxgr as CDXCurve).Points;
                    int count = (cdxgr as CDXCurve).Points.Length;
                    double t0 = 0.33;
                    double t1 = 0.66;
                    // Open curves drop two of the stored points before sampling. Example: six
                    // stored points give count 4; the loop fills indexes 0 to 2 from p[1] to p[4],
                    // and since 4 is not a multiple of three the last slot gets a copy of p[4].
                    // Two or three stored points leave nothing to draw.
                    count -= 2;
                    if ((count) <= 1)
                    {
                        return;
                    }
                    var points = new Point3d[count];
                    for (int i = 0; i * 3 + 3 < count; i++)
                    {
                        points[i * 3] = p[i * 3 + 1];
                        points[i * 3 + 1] = new Point3d();
                        points[i * 3 + 1].x = bezier(p[i * 3 + 1].x, p[i * 3 + 1 + 1].x, p[i * 3 + 1 + 2].x, p[i * 3 + 1 + 3].x, t0);
                        points[i * 3 + 1].y = bezier(p[i * 3 + 1].y, p[i * 3 + 1 + 1].y, p[i * 3 + 1 + 2].y, p[i * 3 + 1 + 3].y, t0);
                        points[i * 3 + 2] = new Point3d();
                        points[i * 3 + 2].x = bezier(p[i * 3 + 1].x, p[i * 3 + 1 + 1].x, p[i * 3 + 1 + 2].x, p[i * 3 + 1 + 3].x, t1);
                        points[i * 3 + 2].y = bezier(p[i * 3 + 1].y, p[i * 3 + 1 + 1].y, p[i * 3 + 1 + 2].y, p[i * 3 + 1 + 3].y, t1);
                    }
                    if ((count % 3) != 0)
                    {
                        points[count - 1] = new Point3d(p[count]);
                    }

                    (graphics as GraphicsSpline).PolyPoints = points;
                    (graphics as GraphicsSpline).Poly_Smoothed = true;
                    graphics.FillStyle = ChemGraphicsObject.FillStyles.NONE;
                }
                // Curves get width 10 and the pen style of the CDX graphic.
                graphics.PenWidth = 10;
                graphics.PenStyle = cdxgr.GetPenStyle();
            }
            else
            {
                return;
            }

            // Circled plus and minus symbols built their own parts and left graphics null, so they
            // stop here.
            if (graphics == null) { return; }
            
            
            // FadePercent scales the alpha out of 1000 using integer arithmetic, and the fill
            // color's RGB is kept: 500 gives alpha 127. Values of 1004 or more give an alpha above
            // 255, which Color.FromArgb rejects with an exception, so GetMolecule then returns
            // null.
            if (cdxgr.FadePercent > 0)
            {
                graphics.FillStyle = ChemGraphicsObject.FillStyles.SOLID;
                graphics.FillColor = Color.FromArgb(255 * cdxgr.FadePercent / 1000, graphics.FillColor);                
            }
            graphics.ArrowStyle = cdxgr.GetArrowStyle();
            if (cdxgr.ForeColor >= 0 && colors != null && colors.Count > cdxgr.ForeColor)
            {
                graphics.PenColor = colors[cdxgr.ForeColor];
            }

            // Every drawn object goes into the molecule, and also into the FragmentGroup whose
            // RefId matches its parent id, if there is one.
            molecule.AddChild(graphics);
            FragmentGroup fragment = null;
            if (cdxgr.ParentID > 0)
            {
                fragment = GetFragmentGroup(molecule, cdxgr.ParentID);
                if (fragment != null)
                {
                    fragment.AddChild(graphics);
                }
            }

            // The shadow copy is offset by 35 in x and y and placed just below the shape: the
            // shape's layer is ZOrder − 10000 and the shadow's is one less. The shadow is filled
            // black and the shape white, and both go into a group that also joins the parent
            // group.
            if (isShaded)
            {
                int off = 35;
                var points = new Point3d[2];
                points[0] = new Point3d(graphics.Coords[0].x + off, graphics.Coords[0].y + off);
                points[1] = new Point3d(graphics.Coords[1].x + off, graphics.Coords[1].y + off);
                shadedGraphics.Coords = points;
                graphics.ZLayer = cdxgr.ZOrder - 10000;
                shadedGraphics.ZLayer = graphics.ZLayer - 1;
                shadedGraphics.FillStyle = graphics.FillStyle = ChemGraphicsObject.FillStyles.SOLID;
                shadedGraphics.FillColor = System.Drawing.Color.Black;
                graphics.FillColor = System.Drawing.Color.White;

                (shadedGraphics as GraphicsObject).RotationAngle = (graphics as GraphicsObject).RotationAngle;
                var tempFragment = new FragmentGroup();
                tempFragment.AddChild(shadedGraphics);
                tempFragment.AddChild(graphics);
                molecule.AddChild(shadedGraphics);
                molecule.AddChild(tempFragment);
                if(fragment != null)
                {
                    fragment.AddChild(tempFragment);
                    fragment.AddChild(shadedGraphics);
                }
            }
            else
            {
                // Without a shadow, curves keep their stored z-order and every other graphic goes
                // to layer −1.
                if (cdxgr is CDXCurve)
                {
                    graphics.ZLayer = cdxgr.ZOrder;
                }
                else
                {
                    graphics.ZLayer = -1;
                }
            }
        }

        /// <summary>
        /// Parent id 0 means a top-level symbol, which changes nothing. When the molecule already
        /// has the parent Fragment, its stereo mode is set directly; otherwise the mode is stored
        /// on the CDXFragment, and UpdateStereo applies it when that fragment is built. GetMolecule
        /// builds graphics before fragments, so the second path is the usual one.
        /// </summary>
        private void SetParentFragmentStereo(Molecule molecule, uint parentId, StereoFlag.StereoModeEnum stereoMode)
        {
            if (parentId == 0)
            {
                return;
            }

            Fragment parentFragment = GetFragment(molecule, parentId);

            if (parentFragment != null)
            {
                parentFragment.SetStereo(stereoMode);
            }
            else
            {
                CDXFragment cdxFragment = GetCDXFragment(parentId);

                if (cdxFragment != null)
                {
                    cdxFragment.Stereo = stereoMode;
                }
            }
        }

        /// <summary>
        /// True when the index points into the color table. A document without a color table makes
        /// every index invalid.
        /// </summary>
        private bool IsValidColor(int color)
        {
            return color >= 0 && colors != null && colors.Count > color;
        }

        /// <summary>
        /// Changes only the fill color of each graphics object in the orbital molecule, and only
        /// when the graphic's color index is valid.
        /// </summary>
        private void CorrectOrbitalColor(CDXGraphic cdxgr, Molecule orbitalMol)
        {
            if (IsValidColor(cdxgr.ForeColor))
            {
                foreach (NodeProperty nodeProperty in GraphicsObject.AllGraphicsObjectTypes)
                {
                    ArrayList ao = orbitalMol.GetChildrenOfType(nodeProperty);

                    if (ao != null && ao.Count > 0)
                    {
                        foreach (GraphicsObject p in ao)
                        {
                            p.FillColor = colors[cdxgr.ForeColor];
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Cubic Bézier in Bernstein form. At t = 0.33 the weights are about 0.3008, 0.4444, 0.2189
        /// and 0.0359, which sum to 1, so the result is a weighted average of the four values.
        /// </summary>
        private double bezier(double p0, double p1, double p2, double p3, double t)
        {
            var val = (double)(Math.Pow(1 - t, 3) * p0 + 3 * Math.Pow((1 - t), 2) * t * p1 + 3 * (1 - t) * Math.Pow(t, 2) * p2 + Math.Pow(t, 3) * p3);

            return val;
        }

        /// <summary>
        /// Turns one CDX fragment into atoms and bonds. A plain fragment gets a Fragment node. A
        /// fragment nested in a fragment node becomes a contracted SUP Sgroup: the node atom's
        /// external bonds are rewired to atoms inside, and then that atom is destroyed. External
        /// connection points are dropped unless the fragment is in an alternative group, where they
        /// become attachment points handed to their neighbours. Sgroup nodes, R-group bond flags
        /// and stereo are corrected last.
        /// </summary>
        private void CreateFragment(CDXFragment cdxFragment, Molecule molecule, Fragment fragmentInfo, IPTableHolder ptableholder)
        {
            var atoms = new ArrayList(cdxFragment.Nodes.Count);
            var bonds = new ArrayList(cdxFragment.Bonds.Count);

            // Returns a new SUP Sgroup when this fragment sits inside a fragment node. It returns
            // null for top-level fragments, for single-hydrogen fragments and for fragments whose
            // parent is not such a node.
            Sgroup abbrevSgroup = CheckForAbbrev(cdxFragment);

            List<int> extConnectionPointIDs = new List<int>();
            List<int> tempConnectionPoints = new List<int>();

            int fragmentNodeID = 0; //atom id of the fragment which internally contains the current fragment

            if (abbrevSgroup != null)
            {
                molecule.AddChild(abbrevSgroup);
                fragmentNodeID = abbrevSgroup.RefId;
                // extConnectionPointIDs now refers to the fragment's own ConnectionOrder list, so
                // ids added below also go into that list.
                extConnectionPointIDs = cdxFragment.ConnectionOrder;
            }

            Fragment fragment = new Fragment();
            fragment.RefId = (int)cdxFragment.ID;

            foreach (CDXNode node in cdxFragment.Nodes)
            {
                // A node with exactly one child fragment made of a lone hydrogen gets no atom.
                // That hydrogen is created instead, when the child fragment is built.
                if (ContainsInternal_H2(node))
                {
                    continue;
                }

                Atom atom = node.CreateAtom(this, molecule, cdxFragment, ptableholder);
                // External connection points of any type other than 3 are collected by id. Outside
                // an alternative group they get no atom at all; inside one they become atoms
                // carrying their R-group attachment point.
                if (node.NodeType == (int)CDXConstants.CDXNodeType.kCDXNodeType_ExternalConnectionPoint && node.ExtConnectionPointType != 3)
                {
                    if (!extConnectionPointIDs.Contains((int)node.ID))
                    {
                        extConnectionPointIDs.Add((int)node.ID);
                    }

                    if (cdxFragment.ParentAltGroup == null)
                    {
                        continue;
                    }
                    atom.RgroupAttachmentPoint = cdxFragment.GetRGroupAttachmentPoint(node);
                }
                atoms.Add(atom);
            }

            //save these coordinates;
            if (atoms.Count > 0 && molecule.IsAModel)
            {
                // For a model molecule, each atom's current coordinates are copied into
                // OriginalCoords.
                foreach (Atom atom in atoms)
                {
                    atom.OriginalCoords = new Point3d(atom.Xyz);
                }
            }

            List<int> tempAtomConnectionIDs = new List<int>();

            foreach (CDXBond cdxBond in cdxFragment.Bonds)
            {
                // Bonds to an external connection point are not created; instead the neighbour's
                // id is collected. When the connection atom exists with an attachment point, which
                // happens only inside an alternative group, that point moves to the neighbour and
                // the connection atom is removed from atoms.
                if (extConnectionPointIDs.Contains(cdxBond.atomFirstID))
                {
                    tempAtomConnectionIDs.Add(cdxBond.atomSecondID);

                    //find atom
                    Atom extAtom = null;
                    Atom otherAtom = null;
                    foreach (Atom cdxAtom in atoms)
                    {
                        if (cdxAtom.RefId == cdxBond.atomFirstID)
                        {
                            extAtom = cdxAtom;
                        }
                        if (cdxAtom.RefId == cdxBond.atomSecondID)
                        {
                            otherAtom = cdxAtom;
                        }
                    }

                    if (extAtom != null && extAtom.RgroupAttachmentPoint > 0)
                    {
                        otherAtom.RgroupAttachmentPoint = extAtom.RgroupAttachmentPoint;
                        atoms.Remove(extAtom);
                    }

                    continue;
                }
                else if (extConnectionPointIDs.Contains(cdxBond.atomSecondID))
                {
                    tempAtomConnectionIDs.Add(cdxBond.atomFirstID);

                    //find atom
                    Atom extAtom = null;
                    Atom otherAtom = null;

                    foreach (Atom cdxAtom in atoms)
                    {
                        if (cdxAtom.RefId == cdxBond.atomFirstID)
                        {
                            otherAtom = cdxAtom;
                        }
                        if (cdxAtom.RefId == cdxBond.atomSecondID)
                        {
                            extAtom = cdxAtom;
                        }
                    }

                    if (extAtom != null && extAtom.RgroupAttachmentPoint > 0)
                    {
                        otherAtom.RgroupAttachmentPoint = extAtom.RgroupAttachmentPoint;
                        atoms.Remove(extAtom);
                    }
                    continue;
                }

                // Bonds between two regular nodes are created, but linked and kept only when both
                // end atoms exist. A bond to a skipped hydrogen-alias node is therefore dropped.
                Bond chemBond = cdxBond.CreateBond(this);

                Node[] fromto = new Node[2];

                foreach (Atom cdxAtom in atoms)
                {
                    if (cdxAtom.RefId == cdxBond.atomFirstID)
                    {
                        fromto[0] = cdxAtom;
                    }
                    if (cdxAtom.RefId == cdxBond.atomSecondID)
                    {
                        fromto[1] = cdxAtom;
                    }
                }

                if (fromto[0] != null && fromto[1] != null)
                {
                    chemBond.AddArrayOfChildren(2, fromto);
                    bonds.Add(chemBond);
                }
            }

            // When the number of neighbour ids equals the number of connection points, the
            // neighbours replace the connection points. Example: connection points [7, 9] with
            // bonds 7–3 and 9–4 give [3, 4], so the rewiring below targets atoms 3 and 4.
            if (tempAtomConnectionIDs.Count == extConnectionPointIDs.Count)
            {
                extConnectionPointIDs = tempAtomConnectionIDs;
            }


            Node parent = fragment;

            if (abbrevSgroup != null)
                parent = abbrevSgroup;

            Fragment parentFragment = null;
            Sgroup parentSgroup = null;
            // For an abbreviation, fragmentNodeID is the id of the node that contains this
            // fragment, and that node's atom was built earlier from the outer fragment. For a
            // plain fragment it is 0.
            Atom internalAtom = GetAtomByRefID(molecule, (uint)fragmentNodeID);

            if (abbrevSgroup != null)
            {
                // The outer molecule Fragment, and for deeper nesting the enclosing abbreviation
                // Sgroup, also receive this fragment's atoms and bonds.
                parentFragment = GetParentFragmentForNode(molecule, abbrevSgroup);
                parentSgroup = GetParentSGroup(molecule, abbrevSgroup);

                if (internalAtom != null && extConnectionPointIDs.Count > 0)
                {
                    // Each existing bond touching the node's atom is moved onto an inner atom. A
                    // bond that starts at the node goes to the second connection id when there are
                    // two or more, and a bond that ends at it goes to the first. Example with
                    // connection ids [3, 4]: N–X becomes 4–X and Y–N becomes Y–3. If the inner
                    // atom is not among this fragment's atoms, the bond is left as it is.
                    List<Bond> existingBonds = GetBondsForFragmentNode(molecule, (uint)fragmentNodeID);
                    var lostABond = false;

                    foreach (Bond b in existingBonds)
                    {
                        Atom[] atom_1_2 = new Atom[2];
                        if ((b.Atoms[0] as Atom).Equals(internalAtom))
                        {
                            //find proper bond atom
                            int startExtConnectionPointIndex = extConnectionPointIDs.Count > 1 ? extConnectionPointIDs[1] : extConnectionPointIDs[0];
                            Atom bondAtom = null;
                            foreach (Atom cdAtom in atoms)
                            {
                                if (cdAtom.RefId == startExtConnectionPointIndex)
                                {
                                    bondAtom = cdAtom;
                                    break;
                                }
                            }

                            if (bondAtom == null)
                            {
                                continue;
                            }

                            atom_1_2[0] = bondAtom;
                            atom_1_2[1] = b.Atoms[1] as Atom;
                        }

                        if ((b.Atoms[1] as Atom).Equals(internalAtom))
                        {
                            //find proper bond atom
                            Atom bondAtom = null;
                            foreach (Atom cdAtom in atoms)
                            {
                                if (cdAtom.RefId == extConnectionPointIDs[0])
                                {
                                    bondAtom = cdAtom;
                                    break;
                                }
                            }

                            if (bondAtom == null)
                            {
                                continue;
                            }

                            atom_1_2[0] = b.Atoms[0] as Atom;
                            atom_1_2[1] = bondAtom;
                        }

                        if (atom_1_2[0] != null && atom_1_2[1] != null)
                        {
                            //replace atoms and bond them;
                            Sgroup tempSGroup = b.Sgroup;
                            // After ReplaceChild, the bond is added again to the Sgroup and
                            // Fragment it belonged to and to the molecule. Its RefId is recorded
                            // so the bond loop below can recognise it.
                            Fragment tempFragment = b.Fragment;
                            if (b.Atoms[0] != atom_1_2[0])
                            {
                                b.ReplaceChild(b.Atoms[0] as Atom, atom_1_2[0]);
                            }
                            if (b.Atoms[1] != atom_1_2[1])
                            {
                                b.ReplaceChild(b.Atoms[1] as Atom, atom_1_2[1]);
                            }
                            if (tempSGroup != null)
                            {
                                tempSGroup.AddChild(b);
                            }
                            if (tempFragment != null)
                            {
                                tempFragment.AddChild(b);
                            }
                            tempConnectionPoints.Add(b.RefId);
                            molecule.AddChild(b);
                            lostABond = true;

                        }
                    }
                    // The node's atom is destroyed only when at least one bond was moved off it.
                    if (lostABond)
                    {
                        internalAtom.Destroy();
                    }
                }
                else if (internalAtom != null && extConnectionPointIDs.Count == 0)
                {
                    //remove the missing atom;
                    internalAtom.Destroy();
                    // With no connection points the node's atom is destroyed, and the abbreviation
                    // is not centered on it later.
                    internalAtom = null;
                }


            }

            foreach (Atom atom in atoms)
            {
                // Atoms go to the Fragment or the abbreviation Sgroup, and also to the outer
                // Fragment and the enclosing Sgroup when these exist.
                parent.AddChild(atom);
                if (parentFragment != null)
                {
                    parentFragment.AddChild(atom);
                }

                if (parentSgroup != null)
                {
                    parentSgroup.AddChild(atom);
                }
            }


            foreach (Bond bond in bonds)
            {
                // Without an abbreviation every bond goes to the Fragment. With one, a bond joins
                // the Sgroup only when its RefId is among the rewired bonds' RefIds. All bonds
                // join the outer Fragment when there is one.
                if (abbrevSgroup == null)
                {
                    parent.AddChild(bond);
                }
                else if (tempConnectionPoints.Contains(bond.RefId))
                {
                    parent.AddChild(bond);
                    if (parentSgroup != null)
                    {
                        parentSgroup.AddChild(bond);
                    }
                }
                if (parentFragment != null)
                {
                    parentFragment.AddChild(bond);
                }
            }


            // The flag passed is whether fragmentInfo was supplied.
            molecule.AddArrayListOfChildren(Atom.OTYPE, atoms, fragmentInfo != null);
            molecule.AddArrayListOfChildren(Bond.OTYPE, bonds, fragmentInfo != null);

            if (abbrevSgroup != null)
            {
                // The abbreviation is marked contracted and, while the node atom is still
                // referenced, centered on that atom's coordinates.
                NormalizeSGroup(abbrevSgroup, extConnectionPointIDs);
                //put abbreviation into the center of internal atom;
                if (internalAtom != null)
                {
                    abbrevSgroup.CenterAbbreviationInto(internalAtom.Xyz);
                }
            }
            if (abbrevSgroup == null)
            {
                // Only plain fragments become Fragment nodes of the molecule; an abbreviation is
                // represented by its Sgroup.
                molecule.AddChild(fragment);
            }

            //subfragment;
            if (cdxFragment.ParentID > 0)
            {
                // A fragment inside a group joins that FragmentGroup. For an abbreviation, the
                // Fragment added here was never added to the molecule.
                FragmentGroup fr = GetFragmentGroup(molecule, cdxFragment.ParentID);
                if (fr != null)
                {
                    fr.AddChild(fragment);
                }
            }



            //Correct all SGroup structures;
            CorrectSGroupNodes(molecule, cdxFragment, atoms);

            //correct rgroupnodes

            CheckRGroupNodes(molecule, atoms);

            // Runs for every fragment, so a stereo mode stored by a symbol is applied once the
            // Fragment exists.
            UpdateStereo(molecule, cdxFragment, fragment);
        }

        /// <summary>
        /// Applies a stereo mode that a symbol left on the CDX fragment. In Abs mode, every bond
        /// with a non-zero Stereo value adds its own absolute StereoGroup holding the ChemText
        /// parent of the bond's stereo atom. The molecule's stereo flag is then forced to update,
        /// whether or not a mode was stored.
        /// </summary>
        private void UpdateStereo(Molecule molecule, CDXFragment cdxFragment, Fragment fragment)
        {
            if (cdxFragment.Stereo != StereoFlag.StereoModeEnum.Empty)
            {
                fragment.SetStereo(cdxFragment.Stereo);
                if (cdxFragment.Stereo == StereoFlag.StereoModeEnum.Abs)
                {
                    //find a stereobond;
                    foreach (Bond b in fragment.BondsAll)
                    {
                        // The stereo atom is the bond's first atom, unless that atom has no
                        // StereoBond; then the second atom is used.
                        if (b.Stereo != 0)
                        {
                            //find wedged or hashed bond;
                            Atom atom = b.Atoms[0] as Atom;

                            if (atom.StereoBond == null)
                            {
                                atom = b.Atoms[1] as Atom;
                            }

                            StereoGroup stereoGroup = new StereoGroup(StereoGroup.StereoGroupType.Absolute);
                            molecule.AddChild(stereoGroup);

                            ChemText oatom = (ChemText)atom.GetParent(ChemText.OTYPE);

                            if (oatom != null)
                            {
                                stereoGroup.AddChild(oatom);
                                oatom.AgeUp();
                                b.AgeUp();
                            }
                        }
                    }
                }
            }

            MoleculeStereo stereoFlag = molecule.StereoFlag;

            if (stereoFlag != null)
            {
                stereoFlag.ForceUpdateStereoMode();
            }
        }

        /// <summary>
        /// Only atoms labelled as R-group locations have their bond attach flags set.
        /// </summary>
        private void CheckRGroupNodes(Molecule molecule, ArrayList atomsInFileOrder)
        {
            foreach (Atom atom in atomsInFileOrder)
            {
                if (atom.Rgroup_LabelLocation != null)
                {
                    CheckBondsAttachFlag(molecule, atom);
                }
            }
        }

        /// <summary>
        /// Only atoms with exactly two bonds get a flag. The flag goes to the bond whose other atom
        /// has the higher index in molecule.Atoms: indexes 5 and 2 flag the first bond, and 2 and 5
        /// flag the second. Equal indexes, including −1 for two atoms not in the list, flag the
        /// second bond.
        /// </summary>
        private void CheckBondsAttachFlag(Molecule molecule, Atom atom)
        {
            if (atom.BondCount == 2)
            {
                var bond1 = (Bond)atom.Bonds[0];
                var bond2 = (Bond)atom.Bonds[1];

                var atom1 = bond1.GetOtherAtom(atom);
                var atom2 = bond2.GetOtherAtom(atom);

                int index1 = molecule.Atoms.IndexOf(atom1);
                int index2 = molecule.Atoms.IndexOf(atom2);
                //bond with greater index;
                if (index1 > index2)
                {
                    bond1.Rgroup_Second_Attach_Flag = true;
                }
                else
                {
                    bond2.Rgroup_Second_Attach_Flag = true;
                }
            }
        }

        /// <summary>
        /// True only when exactly one fragment under this node is a single hydrogen. Two such
        /// fragments, or none, return false; every fragment in the list is scanned.
        /// </summary>
        private bool ContainsInternal_H2(CDXNode node)
        {
            var count = 0;
            foreach (CDXObject obj in fragments)
            {
                CDXFragment fragment = obj as CDXFragment;
                if (node.ID == fragment.ParentID && fragment.Nodes.Count == 1 && fragment.Nodes[0].Element == 1)
                {//H2 alias;
                    count++;
                }
            }
            return count == 1;
        }

        /// <summary>
        /// For each pair of bonds that list each other as crossing, the bond with the higher ZOrder
        /// drops the lower one from its list. Example: bond A with z 1 listing B and bond B with z
        /// 5 listing A end with A listing B and B listing nothing. Equal z-orders leave both lists
        /// unchanged.
        /// </summary>
        private void ProcessCrossedBonds()
        {
            foreach (CDXObject fragment in fragments)
            {
                foreach (CDXBond bond in (fragment as CDXFragment).Bonds)
                {
                    if (bond.CrossBonds.Count > 0)
                    {
                        foreach (uint id in bond.CrossBonds)
                        {
                            CDXBond otherBond = GetCDXBond(id);
                            if (otherBond != null && bond.ZOrder < otherBond.ZOrder)
                            {
                                otherBond.RemoveCrossBond(bond.ID);
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Linear search over the bonds of every fragment, returning the first match or null.
        /// </summary>
        private CDXBond GetCDXBond(uint id)
        {
            foreach (CDXObject fragment in fragments)
            {
                foreach (CDXBond bond in (fragment as CDXFragment).Bonds)
                {
                    if (bond.ID == id)
                    {
                        return bond;
                    }
                }
            }
            return null;
        }

        /// <summary>
        /// Scans every bond in the molecule for one whose first or second atom has the given RefId.
        /// </summary>
        private List<Bond> GetBondsForFragmentNode(Molecule molecule, uint fragmentNodeId)
        {
            List<Bond> bonds = new List<Bond>();
            foreach (Bond bond in molecule.GetChildrenOfType(Bond.OTYPE))
            {
                if (((bond.Atoms[0]) as Atom).RefId == fragmentNodeId ||
                    ((bond.Atoms[1]) as Atom).RefId == fragmentNodeId)
                {
                    bonds.Add(bond);
                }
            }

            return bonds;
        }

        /// <summary>
        /// Maps the CDX fragments whose parent is the alternative group to molecule Fragments by
        /// RefId, taking the first match for each.
        /// </summary>
        private List<Fragment> GetFragments(Molecule molecule, uint altGroupId)
        {
            var fragments = new List<Fragment>();
            foreach (CDXFragment fragment in this.fragments)
            {
                if (fragment.ParentID == altGroupId)
                {
                    foreach (Fragment molFragment in molecule.GetChildrenOfType(Fragment.OTYPE))
                    {
                        if (molFragment.RefId == (int)fragment.ID)
                        {
                            fragments.Add(molFragment);
                            break;
                        }
                    }
                }
            }
            return fragments;
        }

        /// <summary>
        /// Collects the nodes, from every fragment, whose AltGroupID equals the group's id.
        /// </summary>
        private List<CDXNode> GetNodesByRGroupID(uint rGroupId)
        {
            var nodes = new List<CDXNode>();
            foreach (CDXFragment fragment in this.fragments)
            {
                foreach (CDXNode node in fragment.Nodes)
                {
                    if (node.AltGroupID == rGroupId)
                    {
                        nodes.Add(node);
                    }
                }
            }
            return nodes;
        }

        /// <summary>
        /// Handles each node of this fragment that owns an Sgroup and has an atom in the molecule.
        /// A LINKNODE Sgroup with exactly two bonds gets inside and outside Sgroups holding the
        /// node atom and its two neighbours. Any other Sgroup that has no bonds yet takes all of
        /// the atom's bonds.
        /// </summary>
        private void CorrectSGroupNodes(Molecule molecule, CDXFragment cdxFragment, ArrayList atomsInFileOrder)
        {
            foreach (CDXNode node in cdxFragment.Nodes)
            {
                if (node.ChildSgroup != null)
                {
                    Atom atom = GetAtomByRefID(molecule, node.ID);
                    if (atom != null)
                    {
                        ArrayList bonds = atom.Bonds;
                        if (node.ChildSgroup.Type.Equals("LINKNODE"))
                        {
                            if (bonds != null && bonds.Count == 2)
                            {
                                InsideSgroup insideSgroup = new InsideSgroup();
                                OutsideSgroup outsideSgroup = new OutsideSgroup();

                                node.ChildSgroup.AddChild(insideSgroup);
                                node.ChildSgroup.AddChild(outsideSgroup);

                                molecule.AddChild(insideSgroup);
                                molecule.AddChild(outsideSgroup);

                                var bond1 = (Bond)bonds[0];
                                // The neighbour is whichever end of the bond is not the node atom;
                                // the same is done for the second bond.
                                var otherAtom = bond1.GetAtom(0);
                                if (otherAtom == atom)
                                {
                                    otherAtom = bond1.GetAtom(1);
                                }
                                var bond2 = (Bond)bonds[1];
                                var otherAtom2 = bond2.GetAtom(0);
                                if (otherAtom2 == atom)
                                {
                                    otherAtom2 = bond2.GetAtom(1);
                                }

                                node.ChildSgroup.AddChild(atom);
                                node.ChildSgroup.AddChild(otherAtom);
                                node.ChildSgroup.AddChild(otherAtom2);

                                insideSgroup.AddChild(atom);
                                outsideSgroup.AddChild(otherAtom);
                                outsideSgroup.AddChild(otherAtom2);
                            }
                        }
                        else
                        {
                            //contraction abbreviation;
                            if (node.ChildSgroup.Bonds == null)
                            {
                                if (bonds != null)
                                {
                                    foreach (Bond b in bonds)
                                    {
                                        node.ChildSgroup.AddChild(b);
                                        b.AgeUp();
                                    }
                                }
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Linear search by RefId, returning the first match. It returns null when the molecule has
        /// no atom list or no atom matches.
        /// </summary>
        internal Atom GetAtomByRefID(Molecule molecule, uint refId)
        {
            var atoms = molecule.GetChildrenOfType(Atom.OTYPE);
            if (atoms == null)
            {
                return null;
            }
            foreach (Atom atom in atoms)
            {
                if (atom.RefId == (int)refId)
                {
                    return atom;
                }
            }

            return null;
        }

        private Bond GetBondByRefID(Molecule molecule, uint refId)
        {
            var bonds = molecule.GetChildrenOfType(Bond.OTYPE);
            if (bonds == null)
            {
                return null;
            }
            foreach (Bond chemBond in bonds)
            {
                if (chemBond.RefId == (int)refId)
                {
                    return chemBond;
                }
            }

            return null;
        }

        private Sgroup GetSgroupByRefID(Molecule molecule, uint refId)
        {
            ArrayList sgroups = molecule.GetChildrenOfType(Sgroup.OTYPE);
            if (sgroups == null)
            {
                return null;
            }
            foreach (Sgroup sGroup in sgroups)
            {
                if (sGroup.RefId == (int)refId)
                {
                    return sGroup;
                }
            }

            return null;
        }

        /// <summary>
        /// Marks the abbreviation as contracted, then runs three Sgroup updates in this order:
        /// merging fragments on contract, clearing change marks and updating the connecting bond.
        /// </summary>
        private void NormalizeSGroup(Sgroup abbrevSgroup, List<int> extConnectionPointIDs)
        {
            abbrevSgroup.SetProperty(Sgroup.EXPANDEDFLAG, false);
            abbrevSgroup.MergeFragmentsOnContract();
            abbrevSgroup.RemoveChangedMarks();
            abbrevSgroup.UpdateConnectingBond();
        }

        private List<Atom> GetAtomsToConnectToFragment(Molecule molecule, int fragmentNodeID)
        {
            List<int> existingAtomIDs = new List<int>();

            CDXNode fragmentNode = null;

            //find the attached atoms to sgroup
            foreach (CDXObject fragment in fragments)
            {
                foreach (CDXNode node in (fragment as CDXFragment).Nodes)
                {
                    if ((int)node.ID == fragmentNodeID)
                    {
                        fragmentNode = node;
                    }
                }
            }
            foreach (CDXFragment fragment in fragments)
            {
                if (fragmentNode.BondOrdering.Count > 0)
                {
                    foreach (int id in fragmentNode.BondOrdering)
                    {
                        foreach (CDXBond bond in fragment.Bonds)
                        {
                            if ((int)bond.ID == id)
                            {

                                if (bond.atomFirstID == fragmentNodeID)
                                {
                                    existingAtomIDs.Add(bond.atomSecondID);
                                }
                                if (bond.atomSecondID == fragmentNodeID)
                                {
                                    existingAtomIDs.Add(bond.atomFirstID);
                                }
                            }
                        }
                    }
                }
                else
                {
                    foreach (CDXBond bond in fragment.Bonds)
                    {
                        if (bond.atomFirstID == fragmentNodeID)
                        {
                            existingAtomIDs.Add(bond.atomSecondID);
                        }

                        if (bond.atomSecondID == fragmentNodeID)
                        {
                            existingAtomIDs.Add(bond.atomFirstID);
                        }
                    }
                }
            }


            if (existingAtomIDs.Count == 0)
            {
                return null;
            }

            var atoms = molecule.GetChildrenOfType(Atom.OTYPE);

            var extConnectionPoints = new List<Atom>();

            foreach (Atom atom in atoms)
            {
                if (existingAtomIDs.Contains(atom.RefId))
                {
                    extConnectionPoints.Add(atom);
                }
            }

            return extConnectionPoints;
        }


        /// <summary>
        /// Finds the fragment holding the node whose Sgroup is the given one, and returns the
        /// Sgroup of the node that fragment sits in, one nesting level up. A top-level fragment, or
        /// a parent node without an Sgroup, gives null.
        /// </summary>
        private Sgroup GetParentSGroup(Molecule molecule, Sgroup sgroup)
        {
            foreach (CDXFragment fragment in fragments)
            {
                foreach (CDXNode node in fragment.Nodes)
                {
                    if (node.IsFragmentNode())
                    {
                        if (node.ChildSgroup != null && node.ChildSgroup.Equals(sgroup))
                        {
                            CDXNode parentInternalNode = GetParentNode(fragment);
                            if (parentInternalNode != null)
                            {
                                return parentInternalNode.ChildSgroup;
                            }
                        }
                    }
                }
            }
            return null;
        }

        /// <summary>
        /// Parent id 0 means top level and returns null. Otherwise the node with that id is
        /// searched for in every fragment.
        /// </summary>
        private CDXNode GetParentNode(CDXFragment cdxFragment)
        {
            if (cdxFragment.ParentID == 0)
            {
                return null;
            }

            foreach (CDXObject fragment in fragments)
            {
                foreach (CDXNode node in (fragment as CDXFragment).Nodes)
                {
                    if (node.ID == cdxFragment.ParentID)
                    {
                        return node;
                    }
                }
            }
            return null;
        }

        /// <summary>
        /// Returns the molecule Fragment built from the CDX fragment that holds the abbreviation's
        /// node. It returns null when that fragment became an abbreviation itself and so has no
        /// Fragment.
        /// </summary>
        private Fragment GetParentFragmentForNode(Molecule molecule, Sgroup sgroup)
        {
            foreach (CDXFragment cdxFragment in fragments)
            {
                foreach (CDXNode node in cdxFragment.Nodes)
                {
                    if (node.IsFragmentNode())
                    {
                        if (node.ChildSgroup != null && node.ChildSgroup.Equals(sgroup))
                        {
                            //find fragment;
                            ArrayList existingFragments = molecule.GetChildrenOfType(Fragment.OTYPE);

                            if (existingFragments != null)
                            {
                                foreach (Fragment fragment in existingFragments)
                                {
                                    if (fragment.RefId == cdxFragment.ID)
                                    {
                                        return fragment;
                                    }
                                }
                            }
                        }
                    }
                }
            }

            return null;
        }

        /// <summary>
        /// The abbreviation is created only when the parent id belongs to a node whose
        /// IsFragmentNode returns true. Its RefId is the node id, its text the node's first label,
        /// and its data position the node position with X and Y exchanged. The node keeps a
        /// reference to the Sgroup, which later lookups use to find parent Sgroups.
        /// </summary>
        private Sgroup CheckForAbbrev(CDXFragment cdxFragment)
        {
            if (cdxFragment.ParentID == 0)
            {
                return null;
            }

            if (cdxFragment.Nodes.Count == 1 && cdxFragment.Nodes[0].Element == 1)
            {
                return null;
            }

            //find node and check;
            foreach (CDXObject fragment in fragments)
            {
                foreach (CDXNode node in (fragment as CDXFragment).Nodes)
                {
                    if (node.IsFragmentNode())
                    {
                        if (node.ID == cdxFragment.ParentID)
                        {
                            var sgroup = new Sgroup();
                            sgroup.RefId = (int)node.ID;
                            sgroup.SetProperty(Sgroup.TYPE, "SUP");
                            // Expects the node to have at least one label text. An empty list
                            // throws here, and GetMolecule then returns null.
                            sgroup.Text = node.Texts[0].GetText();
                            sgroup.DataCoord = new Point3d(node.Position.Y, node.Position.X);
                            node.SetFontStyle(this, sgroup);
                            node.ChildSgroup = sgroup;
                            return sgroup;
                        }
                    }
                }
            }
            return null;
        }

        /// <summary>
        /// Linear search of FragmentGroup children by RefId, returning null when there are none or
        /// no match.
        /// </summary>
        private FragmentGroup GetFragmentGroup(Molecule molecule, uint id)
        {
            ArrayList frGroups = molecule.GetChildrenOfType(FragmentGroup.OTYPE);
            if (frGroups != null)
            {
                foreach (FragmentGroup fgr in frGroups)
                {
                    if (fgr.RefId == id)
                    {
                        return fgr;
                    }
                }
            }
            return null;
        }

        internal Fragment GetFragment(Molecule molecule, uint id)
        {
            ArrayList fragments = molecule.GetChildrenOfType(Fragment.OTYPE);
            if (fragments != null)
            {
                foreach (Fragment fr in fragments)
                {
                    if (fr.RefId == id)
                    {
                        return fr;
                    }
                }
            }
            return null;
        }

        internal CDXFragment GetCDXFragment(uint id)
        {
            foreach (CDXFragment fragment in fragments)
            {
                if (fragment.ID == id)
                {
                    return fragment;
                }
            }
            return null;
        }

        /// <summary>
        /// Builds an Sgroup from a bracket that has objects and a usage. With exactly two bracket
        /// graphics, their corners go into the two bracket point lists and the first graphic's id
        /// becomes the RefId. Atoms come from the bracketed object ids and bonds from the
        /// crossing-bond ids. BracketUsage values 1 to 18 map to type codes, some of which add HT
        /// connectivity or a subtype; other values give an empty type.
        /// </summary>
        private Sgroup SgroupFromCDX(CDXBracketGroup cdxBracket, Molecule mol)
        {
            var sgroup = new Sgroup();

            if (cdxBracket.GraphicIDs.Count == 2)
            {
                var b1 = GetGraphic(cdxBracket.GraphicIDs[0]);
                var b2 = GetGraphic(cdxBracket.GraphicIDs[1]);
                if ((b1 != null) && (b2 != null))
                {
                    var p1Top = new Point3d(b1.BoundingRect.Left, b1.BoundingRect.Top);
                    var p1Bottom = new Point3d(b1.BoundingRect.Right, b1.BoundingRect.Bottom);
                    sgroup.AddItemToVectorProperty(Sgroup.BRACKETPOINTLIST1, p1Top);
                    sgroup.AddItemToVectorProperty(Sgroup.BRACKETPOINTLIST2, p1Bottom);
                    var p2Top = new Point3d(b2.BoundingRect.Left, b2.BoundingRect.Top);
                    var p2Bottom = new Point3d(b2.BoundingRect.Right, b2.BoundingRect.Bottom);
                    sgroup.AddItemToVectorProperty(Sgroup.BRACKETPOINTLIST1, p2Top);
                    sgroup.AddItemToVectorProperty(Sgroup.BRACKETPOINTLIST2, p2Bottom);

                    sgroup.RefId = (int)b1.ID;
                }
            }

            ArrayList atomList = new ArrayList();
            ArrayList bondList = new ArrayList();

            foreach (uint objectId in cdxBracket.ObjectIDs)
            {
                foreach (Atom atom in mol.Atoms)
                {
                    if (atom.RefId == objectId)
                    {
                        atomList.Add(atom);
                    }
                }
            }

            sgroup.AddArrayListOfChildren(Atom.OTYPE, atomList, false);

            foreach (uint objectId in cdxBracket.BondIDs)
            {
                foreach (Bond bond in mol.Bonds)
                {
                    if (bond.RefId == objectId)
                    {
                        bondList.Add(bond);
                    }
                }
            }

            sgroup.AddArrayListOfChildren(Bond.OTYPE, bondList, false);

            string type = string.Empty;
            string subtype = string.Empty;
            switch (cdxBracket.BracketUsage)
            {
                case 1:
                    type = "LINKNODE";
                    break;
                case 2:
                    type = "SUP";
                    sgroup.SetBooleanProperty(Sgroup.EXPANDEDFLAG, true);
                    break;
                case 3:
                    type = "SRU";
                    sgroup.SetProperty(Sgroup.CONNECTIVITY, "HT");
                    // The SRU text is the label's raw bytes decoded as ASCII.
                    sgroup.Text = System.Text.Encoding.ASCII.GetString(cdxBracket.SRULabel.Text);
                    break;
                case 4:
                    type = "MON";
                    break;
                case 5:
                    type = "MER";
                    break;
                case 6:
                    type = "COP";
                    sgroup.SetProperty(Sgroup.CONNECTIVITY, "HT");
                    break;
                case 7:
                    type = "COP";
                    subtype = "ALT";
                    sgroup.SetProperty(Sgroup.CONNECTIVITY, "HT");
                    break;
                case 8:
                    type = "COP";
                    subtype = "RAN";
                    sgroup.SetProperty(Sgroup.CONNECTIVITY, "HT");
                    break;
                case 9:
                    type = "COP";
                    subtype = "BLO";
                    sgroup.SetProperty(Sgroup.CONNECTIVITY, "HT");
                    break;
                case 10:
                    type = "CRO";
                    sgroup.SetProperty(Sgroup.CONNECTIVITY, "HT");
                    break;
                case 11:
                    type = "GRA";
                    sgroup.SetProperty(Sgroup.CONNECTIVITY, "HT");
                    break;
                case 12:
                    type = "MOD";
                    sgroup.SetProperty(Sgroup.CONNECTIVITY, "HT");
                    break;
                case 13:
                    type = "COM";
                    break;
                case 14:
                    type = "MIX";
                    break;
                case 15:
                    type = "FOR";
                    break;
                case 16:
                    type = "MUL";
                    break;
                case 17:
                    type = "GEN";
                    break;
                case 18:
                    type = "ANY";
                    sgroup.SetProperty(Sgroup.CONNECTIVITY, "HT");
                    break;

                default:
                    type = string.Empty;
                    break;
            }

            sgroup.SetProperty(Sgroup.TYPE, type);
            if (subtype != string.Empty)
            {
                sgroup.SetProperty(Sgroup.SUBTYPE, subtype);
            }

            // RepeatPattern 2 sets connectivity EU and 1 sets HH; other values leave Connectivity
            // untouched.
            if (cdxBracket.RepeatPattern == 2)
            {
                sgroup.Connectivity = "EU";
            }
            else if (cdxBracket.RepeatPattern == 1)
            {
                sgroup.Connectivity = "HH";
            }

            sgroup.MultGroupMultiplier = cdxBracket.RepeatCount;

            // ComponentOrder is copied only when positive.
            if (cdxBracket.ComponentOrder > 0)
            {
                sgroup.ComponentOrder = cdxBracket.ComponentOrder;
            }

            return sgroup;
        }

        /// <summary>
        /// Converts a CDX text into a GraphicsSkText. Its bounding box gives the two corner points,
        /// the RTF is built with the font table, and formula mode is copied. Auto-resize is
        /// switched on when the line height is the automatic value, and the pen color comes from
        /// the color table. Only left, center and right justification set the alignment; other
        /// values leave its default.
        /// </summary>
        internal GraphicsSkText GraphicsSkTextFromCDX(CDXText cdxText)
        {
            var skText = new GraphicsSkText();
            var p = new Point3d[2];
            p[0] = new Point3d();
            p[1] = new Point3d();
            p[0].x = cdxText.BoundingRect.Left;
            p[0].y = cdxText.BoundingRect.Top;
            p[1].x = cdxText.BoundingRect.Right;
            p[1].y = cdxText.BoundingRect.Bottom;

            skText.rtf_text = cdxText.GetRTF(fonts);
            skText.Coords = p;
            skText.formula_mode = cdxText.Formula_mode;
            if (cdxText.LineHeight == (int)CDXConstants.CDXLineHeight.kCDXLine_Auto)
            {
                skText.AutoResizeFlag = true;
            }

            if (cdxText.ForeColor >= 0 && colors != null && colors.Count > cdxText.ForeColor)
            {
                skText.PenColor = colors[cdxText.ForeColor];
            }
            switch ((CDXConstants.CDXTextJustification)cdxText.Justification)
            {
                case CDXConstants.CDXTextJustification.kCDXTextJustification_Left:
                    skText.text_align_type = TextAlignType.Left;
                    break;
                case CDXConstants.CDXTextJustification.kCDXTextJustification_Center:
                    skText.text_align_type = TextAlignType.Center;
                    break;
                case CDXConstants.CDXTextJustification.kCDXTextJustification_Right:
                    skText.text_align_type = TextAlignType.Right;
                    break;
            }

            return skText;
        }
        #endregion


    }
}
