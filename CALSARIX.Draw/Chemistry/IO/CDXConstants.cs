/*
 * Collects the fixed numbers and strings of the CDX drawing format and its CDXML form in one
 * class, so code can name tags, property identifiers and property values instead of repeating raw
 * numbers. Most members are enums whose numeric values are the stored codes. Several members carry
 * a DescriptionAttribute, which GetEnumValueDescription turns into display text; without one it
 * falls back to the member name or the digits. IsOrbitalStandardSize compares a size with the
 * static OrbitalAxisLenght, the only mutable state here, so any code that changes that field
 * changes every later result. Nothing here needs setup or a particular order of calls.
 */
using System;
using System.ComponentModel;
using System.Reflection;

namespace CALSARIX.Draw.Chemistry.IO
{
   /// <summary>
   /// Declared internal and not static, yet every member is a constant, a static member or a nested
   /// type, so an instance would hold no data and all access goes through the type name, as in
   /// CDXConstants.kCDX_HeaderString.
   /// </summary>
   internal class CDXConstants
   {
        //The file format header
        private const int kCDX_HeaderStringLen = 8;
        /// <summary>
        /// The header text is eight characters long, the same number held in kCDX_HeaderStringLen,
        /// so the string and that length have to change together.
        /// </summary>
        public const string kCDX_HeaderString = "VjCD0100";
        /// <summary>
        /// The prologue declares UTF-8 and is followed by the DOCTYPE that names CDXML as the root
        /// element, separated by a single line feed rather than a carriage return and line feed, so
        /// text written from it starts with exactly these characters.
        /// </summary>
        private const string kCDXML_HeaderString = "<?xml version=\"1.0\" encoding=\"UTF-8\" ?>\n<!DOCTYPE CDXML SYSTEM \"http://www.cambridgesoft.com/xml/cdxml.dtd\" >";

        //Tag types
        public const UInt16 kCDXTag_Object = 0x8000;
        /// <summary>
        /// Identifiers with this bit set, and without the object bit, fall in the user-defined
        /// range that CDXDatumID marks with kCDXUser_TemporaryBegin and kCDXUser_TemporaryEnd.
        /// </summary>
        public const UInt16 kCDXTag_UserDefined = 0x4000;

        //Common CDXObject kCDXProp_Type values
        private const string kCDXTagType_Unknown = "unknown";
        /// <summary>
        /// Every value is lowercase, so an ordinal, case-sensitive comparison treats "Query" and
        /// "query" as different strings and only the lowercase form matches.
        /// </summary>
        private const string kCDXTagType_Query = "query";
        /// <summary>
        /// The stored text is the full word "reaction", while the constant name shortens it to Rxn.
        /// </summary>
        private const string kCDXTagType_Rxn = "reaction";
        private const string kCDXTagType_Stereo = "stereo";
        private const string kCDXTagType_Number = "number";
        private const string kCDXTagType_Heading = "heading";
        private const string kCDXTagType_IDTerm = "idterm";
        /// <summary>
        /// "bracketusage", "polymerrepeat" and "polymerflip" are single lowercase words with no
        /// separator, unlike the mixed-case constant names.
        /// </summary>
        private const string kCDXTagType_BracketUsage = "bracketusage";
        private const string kCDXTagType_PolymerRepeat = "polymerrepeat";
        private const string kCDXTagType_PolymerFlip = "polymerflip";
        private const string kCDXTagType_Deviation = "deviation";
        private const string kCDXTagType_Distance = "distance";
        private const string kCDXTagType_Angle = "angle";
        /// <summary>
        /// The stored text is "rf" in lowercase, although the constant name writes it as Rf.
        /// </summary>
        private const string kCDXTagType_Rf = "rf";

        //Text constants
        internal const int kCDXLineHeight_Variable = (0);
        /// <summary>
        /// These two integers supply the values of CDXLineHeight.kCDXLine_Variable and
        /// kCDXLine_Auto further down, so changing one here changes that enum too.
        /// </summary>
        internal const int kCDXLineHeight_Automatic = (1);

        /// <summary>
        /// Default orbital axis length, used as the reference size in IsOrbitalStandardSize. It is
        /// a mutable static field, not a constant, so any code can change it at run time.
        /// </summary>
        public static double OrbitalAxisLenght = 180d;

        /// <summary>
        /// Returns the text of the first DescriptionAttribute on the enum member, or the member
        /// name when it has none. A null argument yields an empty string. A value that matches no
        /// single named member, such as a combined bond order or an undeclared number, makes
        /// GetField return null, so the plain ToString text comes back instead, for example "3" or
        /// a comma-separated list.
        /// </summary>
        public static string GetEnumValueDescription(Enum value)
        {
            // The null test has to come first, because calling ToString or GetType on a null
            // reference below would throw a NullReferenceException.
            if (value == null)
            {
                return string.Empty;
            }

            string description = value.ToString();
            // ToString returns the member name for a declared value, so the lookup finds that
            // member's field. When two members share a value, the name ToString picks decides
            // which attributes are read.
            FieldInfo field = value.GetType().GetField(description);
            if (field != null)
            {
                // Inherited attributes are not searched. Only the attribute placed directly on the
                // member counts.
                DescriptionAttribute[] attributes = (DescriptionAttribute[])field.GetCustomAttributes(typeof(DescriptionAttribute), false);
                // On runtime fields, GetCustomAttributes with a type argument returns an array
                // whose element type is that attribute, which is why the cast to
                // DescriptionAttribute[] succeeds; a member with no attribute yields an empty
                // array, so the Length test is what keeps the member name.
                if (attributes != null && attributes.Length != 0)
                {
                    // DescriptionAttribute allows only one instance per member, so the first
                    // element is the only one. For example, CDXBondDisplay.kCDXBondDisplay_Wavy
                    // becomes "Wavy Bond Display", while kCDXBondDisplay_Dash stays
                    // "kCDXBondDisplay_Dash".
                    description = attributes[0].Description;
                }
            }
            // The text depends only on the value's enum type and its name, and reflection runs
            // again on every call; nothing is cached between calls.
            return description;
        }

        /// <summary>
        /// Treats a size as standard when it lies strictly within 5 of OrbitalAxisLenght. With the
        /// default 180, a size of 184.9 or 175.1 passes, while 185 and 175 fail. Because
        /// OrbitalAxisLenght is a writable static, changing it moves this window for every caller.
        /// </summary>
        public static bool IsOrbitalStandardSize(double size)
        {
            // The difference is taken before the absolute value, so sizes on either side count
            // alike: 182 gives 2 and 178 gives 2, both below 5. A NaN size makes the comparison
            // false, so it is never standard, and the same holds when OrbitalAxisLenght itself is
            // NaN.
            return Math.Abs(size - OrbitalAxisLenght) < 5d;
        }

        /// <summary>
        /// Each value is the numeric code-page identifier named in its comment, not a sequential
        /// index.
        /// </summary>
        private enum CDXCharSet
        {
            /// <summary>
            /// Zero is the only value not tied to a code page, and it is also what a CDXCharSet
            /// field holds when it was never set.
            /// </summary>
            kCDXCharSetUnknown = 0,            /* Unknown/unindentified */

            kCDXCharSetEBCDICOEM = 37,     /* EBCDIC "CP 037" - US, Canada, */
                                        /*     Netherlands, Portugal, */
                                        /*     Brazil, Australia */

            kCDXCharSetMSDOSUS = 437,          /* IBM PC "CP 437" - United States */

            kCDXCharSetEBCDIC500V1 = 500,  /* EBCDIC "CP500" - Belgium, */
                                        /*     Netherlands, */
                                        /*     Switzerland, Canada, Latin America, */
                                        /*     US */

            kCDXCharSetArabicASMO708 = 708,    /* ASMO 708 8-bit */

            kCDXCharSetArabicASMO449P = 709,   /* ASMO 449+, BCON V4 8-bit */

            kCDXCharSetArabicTransparent = 710,        /* Transparent Arabic 8-bit */

            kCDXCharSetArabicTransparentASMO = 720,    /* USA-based 8-bit */

            kCDXCharSetGreek437G = 737,    /* Greek (formerly 437 G) "CP 737" */

            kCDXCharSetBalticOEM = 775,        /* Baltic OEM "CP 775" */

            kCDXCharSetMSDOSLatin1 = 850,      /* IBM PC "CP 850" - Western European
                                        IBM PC Multilingual Latin 1 */

            kCDXCharSetMSDOSLatin2 = 852,      /* IBM PC "CP 852" - IBM PC Eastern
                                        European Multilingual Latin 2 */

            kCDXCharSetIBMCyrillic = 855,      /* IBM PC "CP 855" - Russian, Bulgarian,
                                        Serbian, Macedonian */

            kCDXCharSetIBMTurkish = 857,       /* IBM PC "CP 857" - Turkish (5601) */

            kCDXCharSetMSDOSPortuguese = 860,  /* IBM PC "CP 860" - Portuguese */

            kCDXCharSetMSDOSIcelandic = 861,   /* IBM PC "CP 861" - Icelandic */

            kCDXCharSetHebrewOEM = 862,        /* IBM PC "CP 862" - Hebrew */

            kCDXCharSetMSDOSCanadianFrench = 863,      /* IBM PC "CP 863" - Canadian French */

            kCDXCharSetArabicOEM = 864,        /* IBM PC "CP 864" - Arabic */

            kCDXCharSetMSDOSNordic = 865,      /* IBM PC "CP 865" - Nordic */

            kCDXCharSetMSDOSRussian = 866,     /* IBM PC "CP 866" - Cyrillic (Russian) */

            kCDXCharSetIBMModernGreek = 869,   /* IBM PC "CP 869" - Greek */

            kCDXCharSetThai = 874,             /* Thai (Windows) */

            kCDXCharSetEBCDIC = 875,       /* EBCDIC "CP 875" */

            kCDXCharSetJapanese = 932,         /* Japanese Kanji/Kana (Windows) */
                                        /*     SHIFT_JIS */

            kCDXCharSetChineseSimplified = 936,        /* Simplified Chinese (PRC, Singapore) */
                                        /*     (Mainland China) GB2312, GBK or */
                                        /*     (Singapore) GB2312 or */
                                        /*     (Mainland China, Singapore) GB18030 */

            kCDXCharSetKorean = 949,           /* Korean (Windows) -- KS-5601-1992 */

            kCDXCharSetChineseTraditional = 950,       /* Traditional Chinese (Taiwan, */
                                        /*     Hong Kong) */
                                        /*     (Taiwan) Big-5, CP950 or */
                                        /*     (Hong Kong) BIG-5, BIG-5-HKSCS, */
                                        /*         CP950, or CP950 */

            kCDXCharSetUnicodeISO10646 = 1200, /* Unicode ISO/IEC 10646 (Windows) */

            /// <summary>
            /// 1250 through 1258 form an unbroken run of nine Windows code pages, while 1200 before
            /// them and 1361 after them stand apart.
            /// </summary>
            kCDXCharSetWin31EasternEuropean = 1250,    /* Win 3.1 Eastern European */
                                        /*     (Czech, Estonian, Hungarian, Latvian, */
                                        /*      Lithuanian, Polish) CP 1250 */

            kCDXCharSetWin31Cyrillic = 1251,   /* Win 3.1 Cyrillic (Belarusian, */
                                        /*     Bulgarian, Macedonian, Russian, */
                                        /*     Serbian, Ukranian) CP 1251 */

            kCDXCharSetWin31Latin1 = 1252,     /* Win 3.1 Credo-Sym Latin 1 "CP 1252" */

            kCDXCharSetWin31Greek = 1253,      /* Win 3.1 Monotonic Greek "CP 1253" */

            kCDXCharSetWin31Turkish = 1254,    /* Win 3.1 Turkish "CP 1254" */

            kCDXCharSetHebrew = 1255,          /* Hebrew "CP 1255" */

            kCDXCharSetArabic = 1256,          /* Arabic "CP 1256" */

            kCDXCharSetBaltic = 1257,          /* Baltic "CP 1257" */

            kCDXCharSetVietnamese = 1258,      /* Vietnamese "CP 1258" */

            kCDXCharSetKoreanJohab = 1361,     /* Korean (Johab Variant) */

            /// <summary>
            /// Mac values start at 10000, above every DOS, EBCDIC and Windows value here, the
            /// largest of which is 1361, so the two families never share a number.
            /// </summary>
            kCDXCharSetMacRoman = 10000,       /* Mac Roman */

            kCDXCharSetMacJapanese = 10001,    /* Mac Japanese */

            kCDXCharSetMacTradChinese = 10002, /* Mac Traditional Chinese */

            kCDXCharSetMacKorean = 10003,      /* Mac Korean (Extended Wansung) */

            kCDXCharSetMacArabic = 10004,      /* Mac Arabic */

            kCDXCharSetMacHebrew = 10005,      /* Mac Hebrew (contextual, ISO logical
                                        left-to-right encoding) */

            kCDXCharSetMacGreek = 10006,       /* Mac Greek */

            kCDXCharSetMacCyrillic = 10007,    /* Mac Cyrillic */

            kCDXCharSetMacReserved = 10008,    /* Mac (Reserved) */

            kCDXCharSetMacDevanagari = 10009,  /* Mac Devanagari */

            kCDXCharSetMacGurmukhi = 10010,    /* Mac Gurmukhi */

            kCDXCharSetMacGujarati = 10011,    /* Mac Gujarati */

            kCDXCharSetMacOriya = 10012,       /* Mac Oriya */

            kCDXCharSetMacBengali = 10013,     /* Mac Bengali */

            kCDXCharSetMacTamil = 10014,       /* Mac Tamil */

            kCDXCharSetMacTelugu = 10015,      /* Mac Telugu */

            kCDXCharSetMacKannada = 10016,     /* Mac Kannada */

            kCDXCharSetMacMalayalam = 10017,   /* Mac Malayalam */

            kCDXCharSetMacSinhalese = 10018,   /* Mac Sinhalese */

            kCDXCharSetMacBurmese = 10019,     /* Mac Burmese */

            kCDXCharSetMacKhmer = 10020,       /* Mac Khmer */

            kCDXCharSetMacThai = 10021,        /* Mac Thai */

            kCDXCharSetMacLao = 10022,         /* Mac Lao */

            kCDXCharSetMacGeorgian = 10023,    /* Mac Georgian */

            kCDXCharSetMacArmenian = 10024,    /* Mac Armenian */

            kCDXCharSetMacSimpChinese = 10025,     /* Mac Simplified Chinese (GB 2312) */

            kCDXCharSetMacTibetan = 10026,     /* Mac Tibetan */

            kCDXCharSetMacMongolian = 10027,   /* Mac Mongolian */

            kCDXCharSetMacEthiopic = 10028,    /* Mac Ethiopic */

            kCDXCharSetMacCentralEuroRoman = 10029,        /* Mac Central European Roman */

            kCDXCharSetMacVietnamese = 10030,  /* Mac Vietnamese */

            kCDXCharSetMacExtArabic = 10031,   /* Mac Extended Arabic */

            kCDXCharSetMacUninterpreted = 10032,       /* Mac special (this csid is
                                        used for both the above ranges of
                                        Mac font encoding IDs, 0-0x7FFF and
                                        0x8C00-0x8CFF) */

            kCDXCharSetMacIcelandic = 10079,   /* Mac Icelandic (never reported) */

            /// <summary>
            /// After Uninterpreted at 10032 the numbers jump to 10079 and 10081, so 10033 to 10078
            /// and 10080 have no member and print as digits through ToString.
            /// </summary>
            kCDXCharSetMacTurkish = 10081      /* Mac Turkish (never reported) */

                      };
        /// <summary>
        /// Values run from 0 to 14 without gaps, so any value in that range has a name. Each wedge
        /// style comes as a Begin and End pair, with End one above Begin: 3 and 4, 6 and 7, 9 and
        /// 10, 11 and 12. Solid is 0, so a field that was never set reads as a solid bond.
        /// </summary>
        internal enum CDXBondDisplay
        {
            kCDXBondDisplay_Solid = 0,
            kCDXBondDisplay_Dash = 1,
            kCDXBondDisplay_Hash = 2,
            kCDXBondDisplay_WedgedHashBegin = 3,
            kCDXBondDisplay_WedgedHashEnd = 4,
            kCDXBondDisplay_Bold = 5,
            kCDXBondDisplay_WedgeBegin = 6,
            kCDXBondDisplay_WedgeEnd = 7,
            /// <summary>
            /// Only some members carry a Description. For the others, GetEnumValueDescription
            /// returns the member name.
            /// </summary>
            [Description("Wavy Bond Display")]
            kCDXBondDisplay_Wavy = 8,
            kCDXBondDisplay_HollowWedgeBegin = 9,
            kCDXBondDisplay_HollowWedgeEnd = 10,
            kCDXBondDisplay_WavyWedgeBegin = 11,
            kCDXBondDisplay_WavyWedgeEnd = 12,
            kCDXBondDisplay_Dot = 13,
            kCDXBondDisplay_DashDot = 14
        };

        /// <summary>
        /// The user-chosen positions equal the automatic ones plus 0x100. The low byte gives the
        /// side (0 center, 1 right, 2 left), and the 0x100 bit marks an explicit choice. For
        /// example, 0x101 is a user-chosen right position.
        /// </summary>
        private enum CDXBondDoublePosition
        {
            kCDXBondDoublePosition_AutoCenter = 0,
            kCDXBondDoublePosition_AutoRight = 1,
            kCDXBondDoublePosition_AutoLeft = 2,

            /// <summary>
            /// Masking with 0xFF strips the user bit: 0x102 &amp; 0xFF gives 2, the left side, and
            /// 0x102 &amp; 0x100 being nonzero shows that the side was chosen explicitly.
            /// </summary>
            kCDXBondDoublePosition_UserCenter = 0x100,
            kCDXBondDoublePosition_UserRight = 0x101,
            kCDXBondDoublePosition_UserLeft = 0x102
        };

        /// <summary>
        /// Unspecified is 0, so an external connection without a stored type reads as Unspecified
        /// rather than as one of the four drawn shapes.
        /// </summary>
        internal enum CDXExternalConnectionType
        {
            kCDXExternalConnection_Unspecified = 0,
            kCDXExternalConnection_Diamond = 1,
            kCDXExternalConnection_Star = 2,
            kCDXExternalConnection_PolymerBead = 3,
            kCDXExternalConnection_Wavy = 4
        }

        /// <summary>
        /// Numbers 0 to 7 have no gaps. Unspecified at 0 is a different value from
        /// NotReactionCenter at 5 and NoChange at 6, so a missing value never equals either of
        /// those explicit settings.
        /// </summary>
        internal enum CDXBondReactionParticipation
        {
            kCDXBondReactionParticipation_Unspecified = 0,
            kCDXBondReactionParticipation_ReactionCenter = 1,
            kCDXBondReactionParticipation_MakeOrBreak = 2,
            kCDXBondReactionParticipation_ChangeType = 3,
            kCDXBondReactionParticipation_MakeAndChange = 4,
            kCDXBondReactionParticipation_NotReactionCenter = 5,
            kCDXBondReactionParticipation_NoChange = 6,
            kCDXBondReactionParticipation_Unmapped = 7
        }

        /// <summary>
        /// RingOrChain is 3, the sum of Ring at 1 and Chain at 2, but the enum is not marked
        /// [Flags], so ToString of 3 gives the single name kCDXBondTopology_RingOrChain.
        /// </summary>
        internal enum CDXBondTopology
        {
            kCDXBondTopology_Unspecified = 0,
            kCDXBondTopology_Ring = 1,
            kCDXBondTopology_Chain = 2,
            kCDXBondTopology_RingOrChain = 3
        }

        /// <summary>
        /// Bond orders are single bits, so one value can hold several acceptable orders at once.
        /// The enum is not marked [Flags], so ToString of a combination that has no name gives a
        /// number rather than a list.
        /// </summary>
        internal enum CDXBondOrder
        {
            /// <summary>
            /// Single is 1 and every order is a nonzero bit, so a value of 0 holds no order at all
            /// and prints as "0" through GetEnumValueDescription.
            /// </summary>
            kCDXBondOrder_Single = 0x0001,
            kCDXBondOrder_Double = 0x0002,
            kCDXBondOrder_Triple = 0x0004,
            kCDXBondOrder_Quadruple = 0x0008,
            kCDXBondOrder_Quintuple = 0x0010,
            kCDXBondOrder_Sextuple = 0x0020,
            /// <summary>
            /// The fractional orders from Half through FiveHalf take the bits 0x0040 to 0x0800, one
            /// bit each, after the whole-number orders in 0x0001 to 0x0020.
            /// </summary>
            kCDXBondOrder_Half = 0x0040,
            kCDXBondOrder_OneHalf = 0x0080,
            kCDXBondOrder_TwoHalf = 0x0100,
            kCDXBondOrder_ThreeHalf = 0x0200,
            kCDXBondOrder_FourHalf = 0x0400,
            kCDXBondOrder_FiveHalf = 0x0800,
            kCDXBondOrder_Dative = 0x1000,
            kCDXBondOrder_Ionic = 0x2000,
            kCDXBondOrder_Hydrogen = 0x4000,
            /// <summary>
            /// ThreeCenter holds 0x8000, the top bit of a 16-bit field, and in this int-based enum
            /// it is the positive number 32768. Held in 16 bits, the pattern 0xFFFF reads as -1
            /// when signed and as 65535 when unsigned, and only -1 equals kCDXBondOrder_Any.
            /// </summary>
            kCDXBondOrder_ThreeCenter = 0x8000,
            //  Use bit masks for combined bond orders:
            kCDXBondOrder_SingleOrDouble = kCDXBondOrder_Single + kCDXBondOrder_Double,
            /// <summary>
            /// Adding works here only because the two operands share no bit: 0x0001 + 0x0080 gives
            /// 0x0081, the same as 0x0001 | 0x0080. Adding two values with a common bit would carry
            /// into another order instead.
            /// </summary>
            kCDXBondOrder_SingleOrAromatic = kCDXBondOrder_Single + kCDXBondOrder_OneHalf,
            /// <summary>
            /// Double at 0x0002 plus OneHalf at 0x0080 gives 0x0082, so a test such as (order &amp;
            /// kCDXBondOrder_Double) != 0 is true for both Double and DoubleOrAromatic.
            /// </summary>
            kCDXBondOrder_DoubleOrAromatic = kCDXBondOrder_Double + kCDXBondOrder_OneHalf,
            /// <summary>
            /// -1 sets every bit of the int, so this value contains every order, including
            /// ThreeCenter at 0x8000.
            /// </summary>
            kCDXBondOrder_Any = -1
        }

        /// <summary>
        /// E and Z take 2 and 3, and 0 and 1 carry the same names, Undetermined and None, as in
        /// CDXAtomCIPType.
        /// </summary>
        private enum CDXBondCIPType
        {
            kCDXCIPBond_Undetermined = 0,
            kCDXCIPBond_None = 1,
            kCDXCIPBond_E = 2,
            kCDXCIPBond_Z = 3
        }


        /// <summary>
        /// Undefined is 0, and the three defined kinds follow at 1 to 3.
        /// </summary>
        internal enum CDXConstraintType
        {
            kCDXConstraintType_Undefined = 0,
            kCDXConstraintType_Distance = 1,
            kCDXConstraintType_Angle = 2,
            kCDXConstraintType_ExclusionSphere = 3
        }


        /// <summary>
        /// The number tells which kind of value an object tag holds: 1 for a double, 2 for a long,
        /// 3 for a string, and 0 when it is not set.
        /// </summary>
        private enum CDXObjectTagType
        {
            kCDXObjectTagType_Undefined = 0,
            kCDXObjectTagType_Double = 1,
            kCDXObjectTagType_Long = 2,
            kCDXObjectTagType_String = 3
        }

        /// <summary>
        /// Only two layouts exist, Pages at 0 and Poster at 1, so a field that was never set reads
        /// as Pages.
        /// </summary>
        private enum CDXDrawingSpaceType
        {
            kCDXDrawingSpace_Pages = 0,
            kCDXDrawingSpace_Poster = 1
        }

        /// <summary>
        /// Unlike most enums here, there is no none or unspecified member: 0 is LonePair, so a
        /// symbol type that was never set reads as a lone pair. Values 0 to 12 have no gaps.
        /// </summary>
        internal enum CDXSymbolType
        {
            kCDXSymbolType_LonePair = 0,
            kCDXSymbolType_Electron = 1,
            kCDXSymbolType_RadicalCation = 2,
            kCDXSymbolType_RadicalAnion = 3,
            kCDXSymbolType_CirclePlus = 4,
            kCDXSymbolType_CircleMinus = 5,
            kCDXSymbolType_Dagger = 6,
            kCDXSymbolType_DoubleDagger = 7,
            kCDXSymbolType_Plus = 8,
            kCDXSymbolType_Minus = 9,
            kCDXSymbolType_Racemic = 10,
            kCDXSymbolType_Absolute = 11,
            kCDXSymbolType_Relative = 12
        }


        /// <summary>
        /// The lowercase r and s at 4 and 5 are separate members from R and S at 2 and 3, because
        /// C# names are case-sensitive; any name lookup that ignores case would not tell the
        /// members of each pair apart. Unspecified at 6 is a different value from Undetermined at
        /// 0.
        /// </summary>
        private enum CDXAtomCIPType
        {
            kCDXCIPAtom_Undetermined = 0,
            kCDXCIPAtom_None = 1,
            kCDXCIPAtom_R = 2,
            kCDXCIPAtom_S = 3,
            kCDXCIPAtom_r = 4,
            kCDXCIPAtom_s = 5,
            kCDXCIPAtom_Unspecified = 6
        }

        /// <summary>
        /// The numbers 0 to 4 are reused by CDXStereochemistry further down, which calls 1 Unknown
        /// where this enum calls it None.
        /// </summary>
        internal enum CDXAtomEnhancedStereoType
        {
           kCDXEnhancedStereo_Unspecified = 0,
           kCDXEnhancedStereo_None        = 1,
           kCDXEnhancedStereo_Absolute    = 2,
           kCDXEnhancedStereo_Or          = 3,
           kCDXEnhancedStereo_And         = 4
        }

        /// <summary>
        /// Line, rectangle and oval types are bit sets that are meant to be combined. For example,
        /// a dashed bold line is 0x0001 | 0x0002 = 0x0003.
        /// </summary>
        internal enum CDXLineType
        {
            /// <summary>
            /// Solid is 0, the absence of every bit, so (type &amp; kCDXLineType_Solid) != 0 is
            /// always false, and a solid line is one whose whole value is 0. Because the enum is
            /// not [Flags], a combined value such as 3 prints as "3", while 4 prints as "Wavy Line
            /// Type".
            /// </summary>
            kCDXLineType_Solid = 0x0000,
            kCDXLineType_Dashed = 0x0001,
            kCDXLineType_Bold = 0x0002,
            [Description("Wavy Line Type")]
            kCDXLineType_Wavy = 0x0004
        }

        internal enum CDXArrowType
        {
            /// <summary>
            /// NoHead is 0 and every other member is a single bit, so head and style flags combine
            /// by OR. For example, FullHead with Equilibrium is 0x0002 | 0x0008 = 0x000A, which has
            /// no member name and prints as "10".
            /// </summary>
            kCDXArrowType_NoHead = 0x0000,
            kCDXArrowType_HalfHead = 0x0001,
            kCDXArrowType_FullHead = 0x0002,
            kCDXArrowType_Resonance = 0x0004,

            //these are combinations of the above;  since there
            //are only 4 attachment types they cannot stand alone
            kCDXArrowType_Equilibrium = 0x0008,
            kCDXArrowType_Hollow = 0x0010,
            kCDXArrowType_RetroSynthetic = 0x0020
        }

        internal enum CDXRectangleType
        {
            /// <summary>
            /// Plain is 0 and every other member is one bit from 0x0001 to 0x0020, so RoundEdge,
            /// Filled and Bold together are 0x0001 | 0x0008 | 0x0020 = 0x0029. Only Shadow and
            /// Shaded carry descriptions.
            /// </summary>
            kCDXRectangleType_Plain = 0x0000,
            kCDXRectangleType_RoundEdge = 0x0001,
            [Description("Shadow Rectangle Type")]
            kCDXRectangleType_Shadow = 0x0002,
            [Description("Shaded Rectangle Type")]
            kCDXRectangleType_Shaded = 0x0004,
            /// <summary>
            /// The value 0x0008 of Filled is also the single value of CDXGraphicRectangleType
            /// further down.
            /// </summary>
            kCDXRectangleType_Filled = 0x0008,
            kCDXRectangleType_Dashed = 0x0010,
            kCDXRectangleType_Bold = 0x0020
        }

        /// <summary>
        /// No member has the value 0. A zero oval type prints as "0" through
        /// GetEnumValueDescription.
        /// </summary>
        internal enum CDXOvalType
        {
            /// <summary>
            /// Circle is itself a bit, 0x0001, so an oval that is not a circle has that bit clear,
            /// and a filled circle is 0x0001 | 0x0004 = 0x0005.
            /// </summary>
            kCDXOvalType_Circle = 0x0001,
            [Description("Shaded Oval Type")]
            kCDXOvalType_Shaded = 0x0002,
            /// <summary>
            /// The value 0x0004 is also the single value of
            /// CDXGraphicOvalType.kCDXGraphicOvalType_Filled further down.
            /// </summary>
            kCDXOvalType_Filled = 0x0004,
            kCDXOvalType_Dashed = 0x0008,
            kCDXOvalType_Bold = 0x0010,
            [Description("Shadowed Oval Type")]
            kCDXOvalType_Shadowed = 0x0020
        }

        /// <summary>
        /// The high byte gives the fill style: 0x00 plain, 0x01 shaded, 0x02 filled. The low byte
        /// gives the shape. For example, 0x0203 is a filled p orbital. Descriptions are shared
        /// between the shaded and filled forms, and pShaded and pFilled share one with p, so a
        /// description does not identify a single member.
        /// </summary>
        internal enum CDXOrbitalType
        {
            /// <summary>
            /// The s orbital is 0x0000, so an orbital type that was never set reads as an unshaded
            /// s orbital.
            /// </summary>
            [Description("orbital10")]
            kCDXOrbitalType_s = 0x0000,
            [Description("orbital17")]
            kCDXOrbitalType_oval = 0x0001,
            [Description("orbital2")]
            kCDXOrbitalType_lobe = 0x0002,
            [Description("orbital5")]
            kCDXOrbitalType_p = 0x0003,
            [Description("orbital3")]
            kCDXOrbitalType_hybridPlus = 0x0004,
            [Description("orbital4")]
            kCDXOrbitalType_hybridMinus = 0x0005,
            [Description("orbital19")]
            kCDXOrbitalType_dz2Plus = 0x0006,
            [Description("orbital20")]
            kCDXOrbitalType_dz2Minus = 0x0007,
            [Description("orbital14")]
            kCDXOrbitalType_dxy = 0x0008,
            /// <summary>
            /// Shaded forms exist only for shapes 0 through 3.
            /// </summary>
            [Description("orbital11")]
            kCDXOrbitalType_sShaded = 0x0100,
            [Description("orbital18")]
            kCDXOrbitalType_ovalShaded = 0x0101,
            [Description("orbital1")]
            kCDXOrbitalType_lobeShaded = 0x0102,
            [Description("orbital5")]
            kCDXOrbitalType_pShaded = 0x0103,
            /// <summary>
            /// A value splits by shift and mask: 0x0205 &gt;&gt; 8 gives 2, filled, and 0x0205
            /// &amp; 0xFF gives 5, hybridMinus. 0x0104 would mean a shaded hybridPlus, which has no
            /// member, so it prints as "260".
            /// </summary>
            [Description("orbital11")]
            kCDXOrbitalType_sFilled = 0x0200,
            [Description("orbital18")]
            kCDXOrbitalType_ovalFilled = 0x0201,
            [Description("orbital1")]
            kCDXOrbitalType_lobeFilled = 0x0202,
            [Description("orbital5")]
            kCDXOrbitalType_pFilled = 0x0203,
            /// <summary>
            /// The filled forms cover every shape from 0 through 8, further than the shaded forms,
            /// and each reuses the description of its plain shape.
            /// </summary>
            [Description("orbital3")]
            kCDXOrbitalType_hybridPlusFilled = 0x0204,
            [Description("orbital4")]
            kCDXOrbitalType_hybridMinusFilled = 0x0205,
            [Description("orbital19")]
            kCDXOrbitalType_dz2PlusFilled = 0x0206,
            [Description("orbital20")]
            kCDXOrbitalType_dz2MinusFilled = 0x0207,
            [Description("orbital14")]
            kCDXOrbitalType_dxyFilled = 0x0208
        }

        /// <summary>
        /// The three pair forms take 0 to 2 and the single forms 3 to 5, so RoundPair at 0 is what
        /// a bracket type that was never set reads as.
        /// </summary>
        internal enum CDXBracketType
        {
            kCDXBracketType_RoundPair = 0x0000,
            kCDXBracketType_SquarePair = 0x0001,
            kCDXBracketType_CurlyPair = 0x0002,
            kCDXBracketType_Square = 0x0003,
            kCDXBracketType_Curly = 0x0004,
            kCDXBracketType_Round = 0x0005,
            /// <summary>
            /// Parenthesis has the same value, 5, as Round, so the two names are one value.
            /// ToString of 5 returns only one of the two names, and the stored number does not
            /// record which name was used.
            /// </summary>
            kCDXBracketType_Parenthesis = kCDXBracketType_Round
        }

        private enum CDXPolymerFlipType
        {
            kCDXPolymerFlipType_Unspecified = 0,
            /// <summary>
            /// NoFlip at 1 and Flip at 2 are both explicit choices, apart from Unspecified at 0.
            /// </summary>
            kCDXPolymerFlipType_NoFlip = 1,
            kCDXPolymerFlipType_Flip = 2
        }

        /// <summary>
        /// HeadToTail is 0, so a repeat pattern that was never set reads as head-to-tail rather
        /// than as EitherUnknown at 2.
        /// </summary>
        internal enum CDXPolymerRepeatPattern
        {
            kCDXPolymerRepeatPattern_HeadToTail = 0,
            kCDXPolymerRepeatPattern_HeadToHead = 1,
            kCDXPolymerRepeatPattern_EitherUnknown = 2
        }

        /// <summary>
        /// Numbering starts at 1, so 0 matches no member and GetEnumValueDescription returns "0"
        /// for it.
        /// </summary>
        internal enum CDXBioshapeType
        {
            /// <summary>
            /// Each description repeats the member name without its prefix, except that
            /// kCDXGImmunoglobin and kCDXGIonChannel also drop the G, and the first two begin with
            /// an underscore before the digit.
            /// </summary>
            [Description("_1SubstrateEnzyme")]
            kCDX1SubstrateEnzyme = 1,
            [Description("_2SubstrateEnzyme")]
            kCDX2SubstrateEnzyme = 2,
            [Description("Receptor")]
            kCDXReceptor = 3,
            [Description("GProteinAlpha")]
            kCDXGProteinAlpha = 4,
            [Description("GProteinBeta")]
            kCDXGProteinBeta = 5,
            [Description("GProteinGamma")]
            kCDXGProteinGamma = 6,
            [Description("Immunoglobin")]
            kCDXGImmunoglobin = 7,
            [Description("IonChannel")]
            kCDXGIonChannel = 8,
            [Description("EndoplasmicReticulum")]
            kCDXEndoplasmicReticulum = 9,
            [Description("Golgi")]
            kCDXGolgi = 10,
            [Description("MembraneLine")]
            kCDXMembraneLine = 11,
            [Description("MembraneArc")]
            kCDXMembraneArc = 12,
            [Description("MembraneEllipse")]
            kCDXMembraneEllipse = 13,
            [Description("MembraneMicelle")]
            kCDXMembraneMicelle = 14,
            [Description("DNA")]
            kCDXDNA = 15,
            [Description("HelixProtein")]
            kCDXHelixProtein = 16,
            [Description("Mitochondrion")]
            kCDXMitochondrion = 17,
            [Description("Cloud")]
            kCDXCloud = 18,
            [Description("tRNACloverleaf")]
            kCDXtRNACloverleaf = 19,
            /// <summary>
            /// RibosomeA and RibosomeB are the last members with a Description. HIV_RT_INHIBITOR at
            /// 22 and HIV_RT_INHIBITOR_2 at 23 have none, so GetEnumValueDescription returns their
            /// own names for them.
            /// </summary>
            [Description("RibosomeA")]
            kCDXRibosomeA = 20,
            [Description("RibosomeB")]
            kCDXRibosomeB = 21,
            /// <summary>Types after the last one named here; read, and named in the warning.</summary>
            HIV_RT_INHIBITOR = 22, HIV_RT_INHIBITOR_2 = 23
        }

        /// <summary>
        /// Values run from 0 to 8 without gaps, with Undefined at 0.
        /// </summary>
        internal enum CDXGeometricFeature
        {
            kCDXGeometricFeature_Undefined                  = 0,
            kCDXGeometricFeature_PointFromPointPointDistance= 1,
            kCDXGeometricFeature_PointFromPointPointPercentage  = 2,
            kCDXGeometricFeature_PointFromPointNormalDistance   = 3,
            kCDXGeometricFeature_LineFromPoints             = 4,
            kCDXGeometricFeature_PlaneFromPoints            = 5,
            kCDXGeometricFeature_PlaneFromPointLine         = 6,
            kCDXGeometricFeature_CentroidFromPoints         = 7,
            kCDXGeometricFeature_NormalFromPointPlane       = 8
        }

        /// <summary>
        /// Members are listed out of numeric order. Only the assigned values matter, not their
        /// position. Values 1 and 2 are placeholders.
        /// </summary>
        internal enum CDXBracketUsage
        {
            /// <summary>
            /// Every number from 0 to 18 has exactly one member, so any value in that range has a
            /// name and never prints as bare digits. In numeric order they run Unused1 at 1,
            /// Unused2 at 2, SRU at 3, Monomer at 4, Mer at 5, and on to Anypolymer at 18.
            /// </summary>
            kCDXBracketUsage_Unspecified = 0,
            kCDXBracketUsage_Anypolymer = 18,
            kCDXBracketUsage_Component = 13,
            kCDXBracketUsage_Copolymer = 6,
            kCDXBracketUsage_CopolymerAlternating = 7,
            kCDXBracketUsage_CopolymerBlock = 9,
            kCDXBracketUsage_CopolymerRandom = 8,
            kCDXBracketUsage_Crosslink = 10,
            kCDXBracketUsage_Generic = 17,
            kCDXBracketUsage_Graft = 11,
            kCDXBracketUsage_Mer = 5,
            kCDXBracketUsage_MixtureOrdered = 15,
            kCDXBracketUsage_MixtureUnordered = 14,
            kCDXBracketUsage_Modification = 12,
            kCDXBracketUsage_Monomer = 4,
            kCDXBracketUsage_MultipleGroup = 16,
            kCDXBracketUsage_SRU = 3,
            kCDXBracketUsage_Unused1 = 1,
            kCDXBracketUsage_Unused2 = 2
        }

        private enum CDXPageDefinition
        {
            /// <summary>
            /// Values run from 0 to 10 without gaps, and UserDefined at 10 is the highest.
            /// </summary>
            kCDXPageDefinition_Undefined = 0,
            kCDXPageDefinition_Center = 1,
            kCDXPageDefinition_TL4 = 2,
            kCDXPageDefinition_IDTerm = 3,
            kCDXPageDefinition_FlushLeft = 4,
            kCDXPageDefinition_FlushRight = 5,
            kCDXPageDefinition_Reaction1 = 6,
            kCDXPageDefinition_Reaction2 = 7,
            kCDXPageDefinition_MulticolumnTL4 = 8,
            kCDXPageDefinition_MulticolumnNonTL4 = 9,
            kCDXPageDefinition_UserDefined = 10
        }

        private enum CDXPositioningType
        {
            /// <summary>
            /// Auto is 0, and Angle, Offset and Absolute take 1 to 3.
            /// </summary>
            kCDXPositioningType_Auto = 0,
            kCDXPositioningType_Angle = 1,
            kCDXPositioningType_Offset = 2,
            kCDXPositioningType_Absolute = 3
        }

        /// <summary>
        /// Property and object identifiers share one number space. Values below 0x4000 are
        /// properties, 0x4000 up to 0x4400 is temporary user data, and values with the 0x8000 bit
        /// set are objects. EndObject, which is 0, closes the current object.
        /// </summary>
        public enum CDXDatumID
        {
            kCDXProp_EndObject = 0x0000,

            /// <summary>
            /// Property numbers are grouped by their high byte: 0x00 for general data, 0x01 for the
            /// font table, 0x02 for positions, 0x03 for colors, 0x04 for nodes and atoms, 0x05 for
            /// molecules, 0x06 for bonds, 0x07 for text, 0x08 for drawing settings, 0x09 for
            /// windows, and 0x0A onward for graphics and the later groups.
            /// </summary>
            kCDXProp_CreationUserName = 0x0001,
            kCDXProp_CreationDate = 0x0002,
            kCDXProp_CreationProgram = 0x0003,
            kCDXProp_ModificationUserName = 0x0004,
            kCDXProp_ModificationDate = 0x0005,
            kCDXProp_ModificationProgram = 0x0006,
            /// <summary>
            /// Unused1 to Unused7 still have names, so their numbers, such as 0x0007 here, print as
            /// member names through ToString instead of as digits.
            /// </summary>
            kCDXProp_Unused1 = 0x0007,
            kCDXProp_Name = 0x0008,
            kCDXProp_Comment = 0x0009,
            kCDXProp_ZOrder = 0x000A,
            [Description("Registry Number")]
            kCDXProp_RegistryNumber = 0x000B,
            [Description("Registry Authority")]
            kCDXProp_RegistryAuthority = 0x000C,
            kCDXProp_Unused2 = 0x000D,
            kCDXProp_RepresentsProperty = 0x000E,
            kCDXProp_IgnoreWarnings = 0x000F,
            kCDXProp_ChemicalWarning = 0x0010,
            kCDXProp_Visible = 0x0011,

            kCDXProp_FontTable = 0x0100,

            kCDXProp_2DPosition = 0x0200,
            kCDXProp_3DPosition = 0x0201,
            kCDXProp_2DExtent = 0x0202,
            [Description("3D Extent")]
            kCDXProp_3DExtent = 0x0203,
            kCDXProp_BoundingBox = 0x0204,
            kCDXProp_RotationAngle = 0x0205,
            kCDXProp_BoundsInParent = 0x0206,
            kCDXProp_3DHead = 0x0207,
            kCDXProp_3DTail = 0x0208,
            kCDXProp_TopLeft = 0x0209,
            kCDXProp_TopRight = 0x020a,
            kCDXProp_BottomRight = 0x020b,
            kCDXProp_BottomLeft = 0x020c,
            kCDXProp_Center3D = 0x020d,
            kCDXProp_MajorAxisEnd3D = 0x020e,
            kCDXProp_MinorAxisEnd3D = 0x020f,

            kCDXProp_ColorTable = 0x0300,
            kCDXProp_ForegroundColor = 0x0301,
            kCDXProp_BackgroundColor = 0x0302,
            kCDXProp_FadePercent = 0x0303,

            //node properties
            kCDXProp_Node_Type = 0x0400,
            kCDXProp_Node_LabelDisplay = 0x0401,
            kCDXProp_Node_Element = 0x0402,
            kCDXProp_Atom_ElementList = 0x0403,
            kCDXProp_Atom_Formula = 0x0404,
            /// <summary>
            /// Inside the 0x04 group the numbers jump from 0x0404 to 0x0420, leaving 0x0405 to
            /// 0x041F without a name.
            /// </summary>
            kCDXProp_Atom_Isotope = 0x0420,
            kCDXProp_Atom_Charge = 0x0421,
            kCDXProp_Atom_Radical = 0x0422,

            [Description("Restrict Free Sites")]
            kCDXProp_Atom_RestrictFreeSites = 0x0423,
            kCDXProp_Atom_RestrictImplicitHydrogens = 0x0424,
            kCDXProp_Atom_RestrictRingBondCount = 0x0425,
            kCDXProp_Atom_RestrictUnsaturatedBonds = 0x0426,
            kCDXProp_Atom_RestrictRxnChange = 0x0427,
            kCDXProp_Atom_RestrictRxnStereo = 0x0428,

            kCDXProp_Atom_AbnormalValence = 0x0429,
            kCDXProp_Unused3 = 0x042A,

            kCDXProp_Atom_NumHydrogens = 0x042B,

            kCDXProp_Unused4 = 0x042C,
            kCDXProp_Unused5 = 0x042D,

            kCDXProp_Atom_HDot = 0x042E,
            kCDXProp_Atom_HDash = 0x042F,

            kCDXProp_Atom_Geometry = 0x0430,
            kCDXProp_Atom_BondOrdering = 0x0431,

            [Description("Node Attachments")]
            kCDXProp_Node_Attachments = 0x0432,
            kCDXProp_Atom_GenericNickname = 0x0433,
            kCDXProp_Atom_AltGroupID = 0x0434,

            [Description("Restrict Substituents Up To")]
            kCDXProp_Atom_RestrictSubstituentsUpTo = 0x0435,
            kCDXProp_Atom_RestrictSubstituentsExactly = 0x0436,
            kCDXProp_Atom_CIPStereochemistry = 0x0437,

            [Description("Atom Translation")]
            kCDXProp_Atom_Translation = 0x0438,
            kCDXProp_Atom_AtomNumber = 0x0439,
            kCDXProp_Atom_ShowQuery = 0x043A,
            kCDXProp_Atom_ShowStereo = 0x043B,
            kCDXProp_Atom_ShowAtomNumber = 0x043C,
            [Description("Atom Link Count Low")]
            kCDXProp_Atom_LinkCountLow  = 0x043D,
            [Description("Atom Link Count High")]
            kCDXProp_Atom_LinkCountHigh = 0x043E,

            [Description("Isotopic Abundance")]
            kCDXProp_Atom_IsotopicAbundance = 0x043F,
            kCDXProp_Atom_ExternalConnectionType = 0x0440,

            /// <summary>
            /// A second gap sits here: 0x0441 to 0x0445 have no member, so EnhancedStereoType
            /// starts at 0x0446.
            /// </summary>
            kCDXProp_Atom_EnhancedStereoType     = 0x0446,
            kCDXProp_Atom_EnhancedStereoGroupNum = 0x0447,


            //Molecule properties
            kCDXProp_Mole_Racemic = 0x0500,
            kCDXProp_Mole_Absolute = 0x0501,
            kCDXProp_Mole_Relative = 0x0502,
            kCDXProp_Mole_Formula = 0x0503,
            kCDXProp_Mole_Weight = 0x0504,
            kCDXProp_Frag_ConnectionOrder = 0x0505,

            //Bond Properties
            kCDXProp_Bond_Order = 0x0600,
            kCDXProp_Bond_Display = 0x0601,
            kCDXProp_Bond_Display2 = 0x0602,
            kCDXProp_Bond_DoublePosition = 0x0603,
            kCDXProp_Bond_Begin = 0x0604,
            kCDXProp_Bond_End = 0x0605,
            kCDXProp_Bond_RestrictTopology = 0x0606,
            kCDXProp_Bond_RestrictRxnParticipation = 0x0607,

            kCDXProp_Bond_BeginAttach = 0x0608,
            kCDXProp_Bond_EndAttach = 0x0609,
            kCDXProp_Bond_CIPStereochemistry = 0x060A,
            kCDXProp_Bond_BondOrdering = 0x060B,

            kCDXProp_Bond_ShowQuery = 0x060C,
            kCDXProp_Bond_ShowStereo = 0x060D,
            kCDXProp_Bond_CrossingBonds = 0x060E,
            kCDXProp_Bond_ShowRxn = 0x060F,

            //text properties (objects whose primary positioning is in 2D)
            kCDXProp_Text = 0x0700,
            kCDXProp_Justification = 0x0701,
            kCDXProp_LineHeight = 0x0702,
            kCDXProp_WordWrapWidth = 0x0703,
            kCDXProp_LineStarts = 0x0704,
            kCDXProp_LabelAlignment = 0x0705,
            kCDXProp_LabelLineHeight = 0x0706,
            kCDXProp_CaptionLineHeight = 0x0707,
            kCDXProp_InterpretChemically = 0x0708,

            //graphic properties (objects whose primary positioning is in 2D)
            //note: bracket attachment uses geometric primitives as well as curve points for its primary positioning
            kCDXProp_MacPrintInfo = 0x0800,
            kCDXProp_WinPrintInfo = 0x0801,

            kCDXProp_PrintMargins = 0x0802,
            kCDXProp_ChainAngle = 0x0803,
            kCDXProp_BondSpacing = 0x0804,
            kCDXProp_BondLength = 0x0805,
            kCDXProp_BoldWidth = 0x0806,
            kCDXProp_LineWidth = 0x0807,
            kCDXProp_MarginWidth = 0x0808,
            kCDXProp_HashSpacing = 0x0809,
            kCDXProp_LabelStyle = 0x080A,
            kCDXProp_CaptionStyle = 0x080B,
            kCDXProp_CaptionJustification = 0x080C,
            kCDXProp_FractionalWidths = 0x080D,
            kCDXProp_Magnification = 0x080E,
            kCDXProp_WidthPages = 0x080F,
            kCDXProp_HeightPages = 0x0810,
            kCDXProp_DrawingSpaceType = 0x0811,
            kCDXProp_Width = 0x0812,
            kCDXProp_Height = 0x0813,
            kCDXProp_PageOverlap = 0x0814,
            kCDXProp_Header = 0x0815,
            kCDXProp_HeaderPosition = 0x0816,
            kCDXProp_Footer = 0x0817,
            kCDXProp_FooterPosition = 0x0818,
            kCDXProp_PrintTrimMarks = 0x0819,
            kCDXProp_LabelStyleFont = 0x081A,
            kCDXProp_CaptionStyleFont = 0x081B,
            kCDXProp_LabelStyleSize = 0x081C,
            kCDXProp_CaptionStyleSize = 0x081D,
            kCDXProp_LabelStyleFace = 0x081E,
            kCDXProp_CaptionStyleFace = 0x081F,
            kCDXProp_LabelStyleColor = 0x0820,
            kCDXProp_CaptionStyleColor = 0x0821,
            [Description("Bond Spacing Abs")]
            kCDXProp_BondSpacingAbs = 0x0822,
            kCDXProp_LabelJustification = 0x0823,

            kCDXProp_FixInplaceExtent = 0x0824,
            kCDXProp_Side = 0x0825,
            kCDXProp_FixInplaceGap = 0x0826,

            //window properties
            kCDXProp_Window_IsZoomed = 0x0900,
            kCDXProp_Window_Position = 0x0901,
            kCDXProp_Window_Size = 0x0902,

            //graphic object properties
            kCDXProp_Graphic_Type = 0x0A00,
            kCDXProp_Line_Type = 0x0A01,
            kCDXProp_Arrow_Type = 0x0A02,
            kCDXProp_Rectangle_Type = 0x0A03,
            kCDXProp_Oval_Type = 0x0A04,
            [Description("Orbital Type")]
            kCDXProp_Orbital_Type = 0x0A05,
            kCDXProp_Bracket_Type = 0x0A06,
            kCDXProp_Symbol_Type = 0x0A07,
            kCDXProp_Curve_Type = 0x0A08,

            kCDXProp_Arrow_HeadSize = 0x0A20,
            kCDXProp_Arc_AngularSize = 0x0A21,
            kCDXProp_Bracket_LipSize = 0x0A22,

            //curve properties
            kCDXProp_Curve_Points= 0x0A23,

            kCDXProp_Bracket_Usage  = 0x0A24,
            kCDXProp_Polymer_RepeatPattern  = 0x0A25,
            kCDXProp_Polymer_FlipType       = 0x0A26,
            kCDXProp_BracketedObjects       = 0x0A27,
            kCDXProp_Bracket_RepeatCount    = 0x0A28,
            kCDXProp_Bracket_ComponentOrder = 0x0A29,
            kCDXProp_Bracket_SRULabel       = 0x0A2A,
            kCDXProp_Bracket_GraphicID      = 0x0A2B,
            kCDXProp_Bracket_BondID         = 0x0A2C,
            kCDXProp_Bracket_InnerAtomID    = 0x0A2D,

            [Description("Curve Points3D")]
            kCDXProp_Curve_Points3D     = 0x0A2E,

            //arrow properties
            kCDXProp_ArrowHeadType      = 0x0A2F,
            kCDXProp_ArrowHeadCenterSize= 0x0A30,
            /// <summary>
            /// kCDXProp_ArrowHeadWidht is 0x0A31, while kCDXProp_Arrow_HeadWidth near the end of
            /// this enum is 0x0A32, so the two similar names stand for different numbers. 0x0A32
            /// sits between this member and ArrowShaftSpacing at 0x0A33.
            /// </summary>
            kCDXProp_ArrowHeadWidht     = 0x0A31,
            kCDXProp_ArrowShaftSpacing  = 0x0A33,
            kCDXProp_ArrowEquilibriumRatio  = 0x0A34,
            kCDXProp_ArrowHead          = 0x0A35,
            kCDXProp_ArrowTail          = 0x0A36,

            //common properties
            kCDXProp_FillType           = 0x0A37,
            /// <summary>
            /// Closed is 0x0A39 and CornerRadius is 0x0A3C. kCDXProp_Curve_Closed at 0x0A3B and
            /// kCDXProp_Graphic_CornerRadius at 0x0A3E, near the end, are different numbers and not
            /// aliases of these two.
            /// </summary>
            kCDXProp_Closed             = 0x0A39,
            kCDXProp_CornerRadius       = 0x0A3C,

            //embedded object properties
            kCDXProp_Picture_Edition        = 0x0A60,
            kCDXProp_Picture_EditionAlias   = 0x0A61,
            kCDXProp_MacPICT                = 0x0A62,
            kCDXProp_WindowsMetafile        = 0x0A63,
            kCDXProp_OLEObject              = 0x0A64,
            kCDXProp_EnhancedMetafile       = 0x0A65,
            kCDXProp_CompressedOLEObject    = 0x0A68,

            kCDXProp_UnCompressedOLEObjectSize = 0x0A6C,

            //spectrum object properties
            kCDXProp_Spectrum_XSpacing      = 0x0A80,
            kCDXProp_Spectrum_XLow          = 0x0A81,
            kCDXProp_Spectrum_XType         = 0x0A82,
            kCDXProp_Spectrum_YType         = 0x0A83,
            kCDXProp_Spectrum_XAxisLabel    = 0x0A84,
            kCDXProp_Spectrum_YAxisLabel    = 0x0A85,
            [Description("Spectrum Data Point")]
            kCDXProp_Spectrum_DataPoint     = 0x0A86,

            kCDXProp_Spectrum_Class         = 0x0A87,
            kCDXProp_Spectrum_YLow          = 0x0A88,
            kCDXProp_Spectrum_YScale        = 0x0A89,

            //plate properties
            [Description("TLC Origin Fraction")]
            kCDXProp_TLC_OriginFraction      = 0x0AA0,

            kCDXProp_TLC_SolventFrontFraction  = 0x0AA1,
            kCDXProp_TLC_ShowOrigin      = 0x0AA2,
            kCDXProp_TLC_ShowSolventFront       = 0x0AA3,
            kCDXProp_TLC_ShowBorders     = 0x0AA4,
            kCDXProp_TLC_ShowSideTicks   = 0x0AA5,

            //lane properties
            kCDXProp_TLC_Rf          = 0x0AB0,
            kCDXProp_TLC_Tail       = 0x0AB1,
            kCDXProp_TLC_ShowRf         = 0x0AB2,

            //biologic shape properties
            kCDXProp_BioshapeType       = 0x0AC0,

            //alternative group properties
            kCDXProp_NamedAlternativeGroup_TextFrame    = 0x0B00,
            kCDXProp_NamedAlternativeGroup_GroupFrame   = 0x0B01,
            kCDXProp_NamedAlternativeGroup_Valence      = 0x0B02,

            //geometric feature object propertiey
            kCDXProp_GeometricFeature   = 0x0B80,
            kCDXProp_RelationValue      = 0x0B81,
            kCDXProp_BasisObjects       = 0x0B82,

            //constraint properties
            kCDXProp_ConstraintType         = 0x0B83,
            kCDXProp_ConstraintMin          = 0x0B84,
            kCDXProp_ConstraintMax          = 0x0B85,

            //exclusion sphere properties
            kCDXProp_IgnoreUnconnectedAtoms = 0x0B86,

            //point properties
            kCDXProp_DihedralIsChiral   = 0x0B87,
            kCDXProp_PointIsDirected    = 0x0B88,

            //chemical property characteristics
            kCDXProp_ChemicalPropertyType = 0x0B89,
            //The ID of the object displaying the name of the chemical property.
            kCDXProp_ChemicalPropertyDisplayID = 0x0BB1,

            //reaction scheme steps
            kCDXObj_ReactionScheme  = 0x800D,
            kCDXObj_ReactionStep    = 0x800E,
            /// <summary>
            /// The reaction step properties take the 0x0C group, from 0x0C00 to 0x0C08.
            /// </summary>
            kCDXProp_ReactionStep_Atom_Map  = 0x0C00,
            kCDXProp_ReactionStep_Reactants = 0x0C01,
            kCDXProp_ReactionStep_Products  = 0x0C02,
            kCDXProp_ReactionStep_Plusses   = 0x0C03,
            kCDXProp_ReactionStep_Arrows    = 0x0C04,
            kCDXProp_ReactionStep_ObjectsAboveArrow = 0x0C05,
            kCDXProp_ReactionStep_ObjectsBelowArrow = 0x0C06,
            kCDXProp_ReactionStep_Atom_Map_Manual   = 0x0C07,
            kCDXProp_ReactionStep_Atom_Map_Auto     = 0x0C08,

            //Object Annotation properties
            kCDXProp_ObjectTag_Type     = 0x0D00,
            kCDXProp_Unused6            = 0x0D01,
            kCDXProp_Unused7            = 0x0D02,
            kCDXProp_ObjectTag_Tracking = 0x0D03,
            kCDXProp_ObjectTag_Persistent = 0x0D04,
            kCDXProp_ObjectTag_Value      = 0x0D05,
            kCDXProp_Positioning          = 0x0D06,
            kCDXProp_PositioningAngle     = 0x0D07,
            kCDXProp_PositioningOffset    = 0x0D08,

            //Document sequence properties
            kCDXProp_Sequence_Identifier = 0x0E00,

            //CrossReference property
            kCDXProp_CrossReference_Container  = 0x0F00,
            kCDXProp_CrossReference_Document   = 0x0F01,
            kCDXProp_CrossReference_Identifier = 0x0F02,
            kCDXProp_CrossReference_Sequence   = 0x0F03,

            //Template Grid properties
            kCDXProp_Template_PaneHeight  = 0x1000,
            kCDXProp_Template_NumRows     = 0x1001,
            kCDXProp_Template_NumColumns  = 0x1002,

            //Miscellaneous properties
            kCDXProp_Group_Integral   = 0x1100,

            //RLogic properties
            kCDXProp_RLogicGroup      = 0x1400,
            kCDXProp_RLogicOccurrence = 0x1401,
            kCDXProp_RLogicRestH      = 0x1402,
            kCDXProp_RLogicIfThenGroup= 0x1403,

            //internal properties
            kCDXProp_SplitterPositions = 0x1FF0,
            /// <summary>
            /// 0x1FF0 and 0x1FF1 sit well above the other property groups, which end with the
            /// RLogic group at 0x1403.
            /// </summary>
            kCDXProp_PageDefinition    = 0x1FF1,

            //User data
            kCDXUser_TemporaryBegin = 0x4000,
            kCDXUser_TemporaryEnd = 0x4400,

            //Object Identifiers, assigned by Document Type Definition as needed
            kCDXObj_Document = 0x8000,
            kCDXObj_Page = 0x8001,
            kCDXObj_Group = 0x8002,
            kCDXObj_Fragment = 0x8003,
            kCDXObj_Node = 0x8004,
            kCDXObj_Bond = 0x8005,
            kCDXObj_Text = 0x8006,
            kCDXObj_Graphic = 0x8007,
            kCDXObj_Curve = 0x8008,
            kCDXObj_EmbeddedObject = 0x8009,
            kCDXObj_NamedAlternativeGroup = 0x800A,
            [Description("Template Grid")]
            kCDXObj_TemplateGrid = 0x800B,
            [Description("Registry Number")]
            kCDXObj_RegistryNumber = 0x800C,
            [Description("Object Definition")]
            kCDXObj_ObjectDefinition = 0x800F,
            /// <summary>
            /// OleClientItem at 0x8012 is listed before ObjectTag at 0x8011, and Spectrum at 0x8010
            /// and the objects from 0x801C upward appear further down, so this list is not in
            /// numeric order.
            /// </summary>
            kCDXObj_OleClientItem = 0x8012,
            [Description("Object Tag")]
            kCDXObj_ObjectTag = 0x8011,
            kCDXObj_Sequence = 0x8013,
            [Description("Cross Reference")]
            kCDXObj_CrossReference = 0x8014,
            [Description("Splitter")]
            kCDXObj_Splitter = 0x8015,
            [Description("Table")]
            kCDXObj_Table = 0x8016,
            kCDXObj_BracketedGroup = 0x8017,
            kCDXObj_BracketAttachment = 0x8018,
            kCDXObj_CrossingBond = 0x8019,
            kCDXObj_Border = 0x801A,
            kCDXObj_Geometry = 0x801B,
            kCDXObj_Bioshape = 0x8025,

            //For the following temporary workaround, we pick a
            //a value that is not too close to a power of 2.
            kCDXObj_ChemicalProperty       = 0x8020,
            kCDXObj_Arrow                  = 0x8021,
            kCDXObj_RLogic                 = 0x8029,
            kCDXObj_RLogicItem             = 0x802A,

            /// <summary>
            /// Constraint, TLCPlate and TLCLane fill 0x801C to 0x801E, between Geometry at 0x801B
            /// and ChemicalProperty at 0x8020.
            /// </summary>
            [Description("Constraint")]
            kCDXObj_Constraint = 0x801C,
            [Description("TLC Plate")]
            kCDXObj_TLCPlate = 0x801D,
            [Description("TLC Lane")]
            kCDXObj_TLCLane = 0x801E,
            kCDXObj_PlasmidMap = 0x8026,
            [Description("Spectrum")]
            kCDXObj_Spectrum = 0x8010,

            //For CDX Streaming use only
            [Description("Unknown Object")]
            kCDXObj_UnknownObject = 0x8FFF,

            // Names the reader uses: the same properties as members above, or values of the public
            // CDX specification.
            kCDXProp_SupersededBy = 0x0012,
            kCDXProp_Arrow_HeadWidth = 0x0A32,
            kCDXProp_Curve_Closed = 0x0A3B, kCDXProp_Graphic_CornerRadius = 0x0A3E,
            /// <summary>Not in the public specification: a value no file carries.</summary>
            kCDXProp_BorderColor = 0x3FFF
        }

        /// <summary>Object tags (the kCDXObj_* values). Names without an object in the public
        /// specification get values outside its object range, so they match no tag.</summary>
        internal enum CDXObject
        {
            /// <summary>
            /// Most numbers equal the kCDXObj_ members of CDXDatumID with matching names, but not
            /// all: converting by value maps Integral at 0x801B to kCDXObj_Geometry, Chain at
            /// 0x801C to kCDXObj_Constraint, and CrossingBondConnector at 0x8018 to
            /// kCDXObj_BracketAttachment. No member has 0x8000, the value of kCDXObj_Document.
            /// </summary>
            Page = 0x8001, Group = 0x8002, fragment = 0x8003, Node = 0x8004, Bond = 0x8005, Text = 0x8006,
            Graphic = 0x8007, Curve = 0x8008, EmbeddedObject = 0x8009, NamedAlternativeGroup = 0x800A,
            /// <summary>
            /// GenericNestedObject is an alias of NamedAlternativeGroup with the same 0x800A, so
            /// ToString of that value returns only one of the two names.
            /// </summary>
            GenericNestedObject = NamedAlternativeGroup, Scheme = 0x800D, ReactionStep = 0x800E, SpectrumObject = 0x8010,
            SequenceObject = 0x8013, CrossReferenceObject = 0x8014, TableObject = 0x8016, BracketedGroup = 0x8017,
            CrossingBondConnector = 0x8018, CrossingBond = 0x8019, Integral = 0x801B, Chain = 0x801C,
            ChemicalProperty = 0x8020, Arrow = 0x8021, BioShape = 0x8025, PlasmidMapObject = 0x8026, Rlogic = 0x8029,
            SceneSetObject = 0x8FF0, SplineObject = 0x8FF1, TableCellObject = 0x8FF2, AminoAcid = 0x8FF3, Product = 0x8FF4
        }

        /// <summary>Arrowhead position at either end (specification: CDXArrowHeadPosition; Plain is None).</summary>
        internal enum CDXArrowHeadType { kCDXArrowHeadType_Plain = 1, kCDXArrowHeadType_Full = 2, kCDXArrowHeadType_HalfLeft = 3, kCDXArrowHeadType_HalfRight = 4 }

        /// <summary>Arrowhead shape (specification: CDXArrowHeadType Solid, Hollow, Angle).</summary>
        internal enum CDXArrowShaftType { kCDXArrowShaftType_Solid = 1, kCDXArrowShaftType_Dashed = 2, kCDXArrowShaftType_Default = 3 }

        /// <summary>
        /// These values repeat the first three values of CDXArrowType: NoHead at 0, HalfHead at 1
        /// and FullHead at 2.
        /// </summary>
        internal enum CDXArrowFlags { kCDXArrowFlags_NoHead = 0, kCDXArrowFlags_HalfHead = 1, kCDXArrowFlags_FullHead = 2 }
        /// <summary>
        /// These numbers match CDXLineType's Solid, Dashed and Bold at 0, 1 and 2, and there is no
        /// wavy member.
        /// </summary>
        internal enum CDXGraphicLineType { kCDXGraphicLineType_Solid = 0, kCDXGraphicLineType_Dashed = 1, kCDXGraphicLineType_Bold = 2 }
        /// <summary>
        /// Unspecified at 0 and None at 1 are distinct, so a stored 1 means an explicit absence of
        /// fill, not a missing value.
        /// </summary>
        internal enum CDXGraphicFillType { kCDXGraphicFillType_Unspecified = 0, kCDXGraphicFillType_None = 1, kCDXGraphicFillType_Solid = 2 }
        /// <summary>
        /// The only member takes CDXRectangleType's Filled value, 0x0008.
        /// </summary>
        internal enum CDXGraphicRectangleType { kCDXGraphicRectangleType_Filled = CDXRectangleType.kCDXRectangleType_Filled }
        /// <summary>
        /// The only member takes CDXOvalType's Filled value, 0x0004.
        /// </summary>
        internal enum CDXGraphicOvalType { kCDXGraphicOvalType_Filled = CDXOvalType.kCDXOvalType_Filled }
        /// <summary>
        /// The values come from kCDXLineHeight_Variable, which is 0, and kCDXLineHeight_Automatic,
        /// which is 1, both near the top of the class.
        /// </summary>
        internal enum CDXLineHeight { kCDXLine_Variable = kCDXLineHeight_Variable, kCDXLine_Auto = kCDXLineHeight_Automatic }
        /// <summary>Unsaturation present (kCDXProp_Atom_RestrictUnsaturatedBonds value MustBePresent).</summary>
        internal enum CDXBooleanImplicit { kCDXBooleanImplicit_Yes = CDXUnsaturation.kCDXUnsaturation_MustBePresent }
        /// <summary>Enhanced stereo type of an atom (values of CDXAtomEnhancedStereoType).</summary>
        internal enum CDXStereochemistry { kCDXStereochemistry_Unknown = 1, kCDXStereochemistry_Absolute = 2, kCDXStereochemistry_Or = 3, kCDXStereochemistry_And = 4 }

        //Common values
        //The following enums must have their elements appear in alphabetical order.
        //To preserve the sortedness invariant, corresponding strings should be
        //added to the CDXEnumerations string table in alphabetical order.
        private enum CDXIsotope
        {
            /// <summary>
            /// Zero means natural isotope distribution rather than a mass number.
            /// </summary>
            kCDXIsotope_Natural = 0
        }

        internal enum CDXNodeType
        {
            /// <summary>
            /// Unspecified is 0, and the other node types take 1 to 13 without gaps, with LinkNode
            /// the highest.
            /// </summary>
            kCDXNodeType_Unspecified = 0,
            kCDXNodeType_Element = 1,
            kCDXNodeType_ElementList = 2,
            kCDXNodeType_ElementListNickname = 3,
            kCDXNodeType_Nickname = 4,
            kCDXNodeType_Fragment = 5,
            kCDXNodeType_Formula = 6,
            kCDXNodeType_GenericNickname = 7,
            kCDXNodeType_AnonymousAlternativeGroup = 8,
            kCDXNodeType_NamedAlternativeGroup = 9,
            kCDXNodeType_MultiAttachment = 10,
            kCDXNodeType_VariableAttachment = 11,
            kCDXNodeType_ExternalConnectionPoint = 12,
            kCDXNodeType_LinkNode = 13
        }

        //common enumerations
        private enum CDXLabelDisplay
        {
            /// <summary>
            /// Auto is 0, and the explicit positions take 1 to 6, ending with BestInitial.
            /// </summary>
            kCDXLabelDisplay_Auto = 0,
            kCDXLabelDisplay_Left = 1,
            kCDXLabelDisplay_Center = 2,
            kCDXLabelDisplay_Right = 3,
            kCDXLabelDisplay_Above = 4,
            kCDXLabelDisplay_Below = 5,
            kCDXLabelDisplay_BestInitial = 6
        }

        private enum CDXRadical
        {
            /// <summary>
            /// None is 0, and Singlet, Doublet and Triplet take 1 to 3 in that order.
            /// </summary>
            kCDXRadical_None = 0,
            kCDXRadical_Singlet = 1,
            kCDXRadical_Doublet = 2,
            kCDXRadical_Triplet = 3
        }

        internal enum CDXRingBondCount
        {
            /// <summary>
            /// Unspecified is -1, so that 0 can mean that no ring bonds are allowed.
            /// </summary>
            kCDXRingBondCount_Unspecified = -1,
            /// <summary>
            /// Because NoRingBonds is 0, a field that was never set reads as no ring bonds, not as
            /// unspecified; only an explicit -1 means unspecified.
            /// </summary>
            kCDXRingBondCount_NoRingBonds = 0,
            kCDXRingBondCount_AsDrawn = 1,
            kCDXRingBondCount_SimpleRing = 2,
            kCDXRingBondCount_Fusion = 3,
            kCDXRingBondCount_SpiroOrHigher = 4
        }

        private enum CDXReactionStereo
        {
            /// <summary>
            /// Unspecified is 0, so a field that was never set expresses neither inversion nor
            /// retention.
            /// </summary>
            kCDXReactionStereo_Unspecified = 0,
            kCDXReactionStereo_Inversion = 1,
            kCDXReactionStereo_Retention = 2
        }

        internal enum CDXUnsaturation
        {
            kCDXUnsaturation_Unspecified = 0,
            kCDXUnsaturation_MustBeAbsent = 1,
            /// <summary>
            /// The value 2 is also the only value of CDXBooleanImplicit.kCDXBooleanImplicit_Yes,
            /// declared earlier.
            /// </summary>
            kCDXUnsaturation_MustBePresent = 2,
            /// <summary>
            /// Not a real setting. It is one past the last real value, for use as a bound.
            /// </summary>
            kCDXUnsaturationLastEnum = 3
        }

        private enum CDXAtomGeometry
        {
            /// <summary>
            /// Unknown is 0, and the geometries take 1 to 16 without gaps.
            /// </summary>
            kCDXAtomGeometry_Unknown = 0,
            kCDXAtomGeometry_1Ligand = 1,
            kCDXAtomGeometry_Linear = 2,
            kCDXAtomGeometry_Bent = 3,
            kCDXAtomGeometry_TrigonalPlanar = 4,
            kCDXAtomGeometry_TrigonalPyramidal = 5,
            kCDXAtomGeometry_SquarePlanar = 6,
            kCDXAtomGeometry_Tetrahedral = 7,
            kCDXAtomGeometry_TrigonalBipyramidal = 8,
            kCDXAtomGeometry_SquarePyramidal = 9,
            kCDXAtomGeometry_5Ligand = 10,
            kCDXAtomGeometry_Octahedral = 11,
            kCDXAtomGeometry_6Ligand = 12,
            kCDXAtomGeometry_7Ligand = 13,
            kCDXAtomGeometry_8Ligand = 14,
            kCDXAtomGeometry_9Ligand = 15,
            kCDXAtomGeometry_10Ligand = 16
        }

        /// <summary>
        /// Undefined is 0, followed by Top, Left, Bottom and Right at 1 to 4, going round the sides
        /// rather than pairing opposite sides.
        /// </summary>
        internal enum CDXSideType
        {
            kCDXSideType_Undefined = 0,
            kCDXSideType_Top = 1,
            kCDXSideType_Left = 2,
            kCDXSideType_Bottom = 3,
            kCDXSideType_Right = 4
        }

        internal enum CDXTextJustification
        {
            /// <summary>
            /// Right is -1 so that Left can be the zero value.
            /// </summary>
            kCDXTextJustification_Right = -1,
            /// <summary>
            /// Left at 0 is what a justification that was never set reads as, and Right at -1 still
            /// prints by name through ToString.
            /// </summary>
            kCDXTextJustification_Left = 0,
            kCDXTextJustification_Center = 1,
            kCDXTextJustification_Full = 2,
            kCDXTextJustification_Above = 3,
            kCDXTextJustification_Below = 4,
            kCDXTextJustification_Auto = 5,
            kCDXTextJustification_BestInitial = 6
        }

        //common spectrum properties
        private enum CDXSpectrumYType
        {
            /// <summary>
            /// Unknown is 0 here, for the X types and for the spectrum classes, so each of the
            /// three reads as unknown when it was never set; the Y types end at 5.
            /// </summary>
            kCDXSpectrumYType_Unknown = 0,
            kCDXSpectrumYType_Absorbance = 1,
            kCDXSpectrumYType_Transmittance = 2,
            kCDXSpectrumYType_PercentTransmittance = 3,
            kCDXSpectrumYType_Other = 4,
            kCDXSpectrumYType_ArbitraryUnits = 5
        }

        private enum CDXSpectrumXType
        {
            /// <summary>
            /// The X types run from 0 to 6 without gaps, with Other as the last.
            /// </summary>
            kCDXSpectrumXType_Unknown = 0,
            kCDXSpectrumXType_Wavenumbers = 1,
            kCDXSpectrumXType_Microns = 2,
            kCDXSpectrumXType_Hertz = 3,
            kCDXSpectrumXType_MassUnits = 4,
            kCDXSpectrumXType_PartsPerMillion = 5,
            kCDXSpectrumXType_Other = 6
        }

        private enum CDXSpectrumClass
        {
            /// <summary>
            /// The classes run from 0 to 9 without gaps, with Atomic as the highest.
            /// </summary>
            kCDXSpectrumClass_Unknown = 0,
            kCDXSpectrumClass_Chromatogram = 1,
            kCDXSpectrumClass_Infrared = 2,
            kCDXSpectrumClass_UVVis = 3,
            kCDXSpectrumClass_XRayDiffraction = 4,
            kCDXSpectrumClass_MassSpectrum = 5,
            kCDXSpectrumClass_NMR = 6,
            kCDXSpectrumClass_Raman = 7,
            kCDXSpectrumClass_Fluorescence = 8,
            kCDXSpectrumClass_Atomic = 9
        }

        internal enum CDXGraphicType
        {
            /// <summary>
            /// Undefined is 0, and Line through Symbol take 1 to 7.
            /// </summary>
            kCDXGraphicType_Undefined = 0,
            kCDXGraphicType_Line = 1,
            kCDXGraphicType_Arc = 2,
            kCDXGraphicType_Rectangle = 3,
            kCDXGraphicType_Oval = 4,
            kCDXGraphicType_Orbital = 5,
            kCDXGraphicType_Bracket = 6,
            kCDXGraphicType_Symbol = 7
        }

        private enum CDXTranslation
        {
            /// <summary>
            /// Equal is 0, so a translation that was never set reads as Equal rather than as Any at
            /// 3.
            /// </summary>
            kCDXTranslation_Equal = 0,
            kCDXTranslation_Broad = 1,
            kCDXTranslation_Narrow = 2,
            kCDXTranslation_Any = 3
        }

        private enum CDXAbundance
        {
            /// <summary>
            /// Unspecified is 0, and the explicit abundances take 1 to 5, with Nonnatural the
            /// highest.
            /// </summary>
            kCDXAbundance_Unspecified = 0,
            kCDXAbundance_Any = 1,
            kCDXAbundance_Natural = 2,
            kCDXAbundance_Enriched = 3,
            kCDXAbundance_Deficient = 4,
            kCDXAbundance_Nonnatural = 5
        }
    }
}
