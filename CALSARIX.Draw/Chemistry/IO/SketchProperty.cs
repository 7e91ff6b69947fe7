/*
 * Gathers the integer constants for sketch packing in a struct that has no fields or methods:
 * format version numbers, a pack/unpack mode pair, data and configuration keys, operation ids,
 * object and atom/bond block ids, error codes, and s-group property and type codes. Every member
 * is a compile-time const, so its value is copied into each caller when that caller is compiled.
 * Data and configuration keys share one numeric run from 1 to 276, and several of them are written
 * in hex. The other groups reuse small numbers, so a value only has meaning within the group it is
 * compared against.
 */
namespace CALSARIX.Draw.Chemistry.IO
{
/**
 * Summary description for SketchProperty.
 */
	[System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]

	internal struct SketchProperty
	{
		/// <summary>
		/// The data format and the configuration format each have their own version number, 4 and
		/// 5, and one can change without the other.
		/// </summary>
		internal const int SKPACK_VERSION = 4;
		internal const int SKPACKCFG_VERSION = 5;

		/** Template's key version number **/
		internal const int TPLCFG_VERSION = 1;

		/// <summary>
		/// The mode pair is 0 for pack and 1 for unpack. The same small numbers recur as keys and
		/// operation ids, for example SKPACKDT_VERSION and SkPackAtomPropsID are both 1, so a mode
		/// must only be compared with these two constants.
		/// </summary>
		internal const int SKPACK_PACKMODE = 0;
		internal const int SKPACK_UNPACKMODE = 1;

		/* Begin SKPACK_VERSION 1 */
		internal const int SKPACKDT_VERSION = 1;
		/// <summary>
		/// The data keys count up by one from SKPACKDT_VERSION (1) to 21. General drawing-object
		/// keys such as pen, fill, font, box and polygon come before the atom keys, which start at
		/// 22.
		/// </summary>
		internal const int SKPACKDT_TOTOBJS = 2;
		internal const int SKPACKDT_NEWOBJ = 3;
		internal const int SKPACKDT_LOCKED = 4;
		/// <summary>
		/// Pen keys are spread across the range: style, width and color are 5–7, but
		/// SKPACKDT_PEN_STYLE_TOKEN is 84, the RGB color keys are 86 and 88, and
		/// SKPACKDT_PEN_WIDTHUNIT is 231.
		/// </summary>
		internal const int SKPACKDT_PEN_WIDTH = 5;
		internal const int SKPACKDT_PEN_STYLE = 6;
		internal const int SKPACKDT_PEN_COLOR = 7;
		internal const int SKPACKDT_TRANSPARENT = 8;
		/// <summary>
		/// Fill keys are split the same way: 9 and 10 here, 87 and 89 for the RGB colors, and
		/// 0x010e (270) for the image key.
		/// </summary>
		internal const int SKPACKDT_FILL_STYLE = 9;
		internal const int SKPACKDT_FILL_COLOR = 10;
		internal const int SKPACKDT_OBJ_FONT = 11;
		internal const int SKPACKDT_OBJ_PARENT = 12;
		internal const int SKPACKDT_OBJ_BOX = 13;
		internal const int SKPACKDT_CROPRECT = 14;
		internal const int SKPACKDT_ROUNDRECT_CURVE = 15;
		internal const int SKPACKDT_ARC_ENPTS = 16;
		internal const int SKPACKDT_POLY_POINTS = 17;
		internal const int SKPACKDT_POLY_SMOOTHED = 18;
		/// <summary>
		/// SKPACKDT_BEGSKETCH and SKPACKDT_ENDSKETCH form a begin/end pair on consecutive values,
		/// 19 and 20.
		/// </summary>
		internal const int SKPACKDT_BEGSKETCH = 19;
		internal const int SKPACKDT_ENDSKETCH = 20;
		/// <summary>
		/// The related rich-text key just below is 0x10f, which is 271 in decimal. It belongs with
		/// the hex-written keys at the top of the range, not next to 21.
		/// </summary>
		internal const int SKPACKDT_MDLEDITTEXT = 21;
		//for Richedit 2.0
		internal const int SKPACKDT_MDLEDITRTF_PARTCOLOR_TEXT = 0x10f;

		/// <summary>
		/// The atom keys run from 22 to 38 without a gap. The two lone-pair atom keys below are
		/// 0x10c (268) and 0x10d (269), so a search by decimal value misses them.
		/// </summary>
		internal const int SKPACKDT_ATOM_COORDS = 22;
		internal const int SKPACKDT_ATOM_TYPE = 23;
		internal const int SKPACKDT_ATOM_LIST = 24;
		internal const int SKPACKDT_ATOM_ALIAS = 25;
		internal const int SKPACKDT_ATOM_NUMBER = 26;
		internal const int SKPACKDT_ATOM_CHG = 27;
		internal const int SKPACKDT_ATOM_RAD = 28;
		internal const int SKPACKDT_ATOM_MSDIF = 29;
		internal const int SKPACKDT_ATOM_VALENCE = 30;
		internal const int SKPACKDT_ATOM_RBCOUNT = 31;
		internal const int SKPACKDT_ATOM_SUBSTCOUNT = 32;
		internal const int SKPACKDT_ATOM_STEREO = 33;
		/// <summary>
		/// SKPACKDT_ATOM_H0BIT and SKPACKDT_ATOM_UNSAT take 34 and 35 in this unbroken atom run.
		/// Inserting a key here would shift nothing, because every value is written out explicitly.
		/// </summary>
		internal const int SKPACKDT_ATOM_H0BIT = 34;
		internal const int SKPACKDT_ATOM_UNSAT = 35;
		internal const int SKPACKDT_ATOM_VALUE = 36;
		internal const int SKPACKDT_ATOM_DISPFLAGS = 37;
		internal const int SKPACKDT_ATOM_HPOS = 38;
		//for 2.9.1
		internal const int SKPACKDT_ATOM_LONEPAIRSTYLE = 0x10c;
		//for 3.0
		internal const int SKPACKDT_ATOM_LONEPAIRS = 0x10d;

		/// <summary>
		/// The bond keys run from 39 to 47 here. The zero-order display key is 0x109 (265), and
		/// SKPACKDT_BOND_CROSSED and SKPACKDT_BOND_ALTSTERE come later at 81 and 82.
		/// </summary>
		internal const int SKPACKDT_BOND_ATOMS = 39;
		internal const int SKPACKDT_BOND_TYPE = 40;
		internal const int SKPACKDT_BOND_STERE = 41;
		internal const int SKPACKDT_BOND_TOPO = 42;
		internal const int SKPACKDT_BOND_QTOPO = 43;
		internal const int SKPACKDT_BOND_RXNCENTER = 44;
		internal const int SKPACKDT_BOND_STEREO_CARE = 45;

		// This is the doubld cross side
		internal const int SKPACKDT_BOND_DBLSIDE = 46;
		/// <summary>
		/// SKPACKDT_BOND_DBLWIDTH (47) ends the first bond run. The bond spacing keys
		/// SKPACKDT_BOND_HASHSPACING and SKPACKDT_BOND_BONDSPACING are kept far away at 206 and
		/// 207.
		/// </summary>
		internal const int SKPACKDT_BOND_DBLWIDTH = 47;
		//for 2.9.1
		internal const int SKPACKDT_BOND_ZERO_ORDER_DISPLAY = 0x109;

		/// <summary>
		/// The keys from 48 to 55 mix R-group and s-group entries. SKPACKDT_ATOM_RGROUPATCH (53)
		/// sits inside the s-group run, so grouping keys by name prefix does not give ranges of
		/// values.
		/// </summary>
		internal const int SKPACKDT_RXNATCH = 48;
		internal const int SKPACKDT_RGROUPNO = 49;
		internal const int SKPACKDT_RLOGIC = 50;

		// This is the actual atom list for Gen R grp.
		internal const int SKPACKDT_SGROUP_ATCHLIST = 51;

		/// <summary>
		/// The s-group keys are scattered: 51–55 here, then 61, 164, 202, 226, 241–249 and 256.
		/// </summary>
		internal const int SKPACKDT_SGROUP_NAME = 52;

		// This is the R grp No attachment. Only in Generic Rgrp
		internal const int SKPACKDT_ATOM_RGROUPATCH = 53;

		/// <summary>
		/// This key (54) is separate from the s-group property id SGROUP_TYPE, which is 1. They are
		/// different groups even though their names are alike.
		/// </summary>
		internal const int SKPACKDT_SGROUP_TYPE = 54;

		// This is the link value of R grp only.
		internal const int SKPACKDT_SGROUP_LINKVAL = 55;
		/// <summary>
		/// The configuration keys for arrow direction and arrow style are SKCFG_ARROW_DIR and
		/// SKCFG_ARROW_STYLE, at 126 and 127. Arrow data keys appear again at 209, 220, 221, 229
		/// and 230.
		/// </summary>
		internal const int SKPACKDT_ARROW_DIR = 56;
		internal const int SKPACKDT_ARROW_STYLE = 57;
		/// <summary>
		/// SKPACKDT_METADATA is 58, and its long variant SKPACKDT_BIGMETADATA is a separate key,
		/// 85.
		/// </summary>
		internal const int SKPACKDT_METADATA = 58;
		internal const int SKPACKDT_MOLTYPE = 59;

		// This is the expanddend atoms in the R grp, for link only
		internal const int SKPACKDT_ABBREV_ATCHLIST = 60;

		// This key stores the atom attach point for RGROUP sgroup
		internal const int SKPACKDT_SGROUP_ATCHPT = 61;
		/// <summary>
		/// The atom position keys are 38 (HPOS) and 62 (NPOS). Their configuration counterparts
		/// SKCFG_ATOM_HPOS and SKCFG_ATOM_NPOS are adjacent at 160 and 161.
		/// </summary>
		internal const int SKPACKDT_ATOM_NPOS = 62;
		internal const int SKPACKDT_ATOM_AAMAPPED = 63;

		// Be sure to increase this key by 2 or more from before.
		// This way in the future, we can have something like key+0 be
		// a common name and key+1 be a systematic name.
		internal const int SKPACKDT_SK_NAME = 64;
		internal const int SKPACKDT_SK_COMMENTS = 65;
		/// <summary>
		/// SKPACKDT_ATOM_FIXED (66) is the last key before the 3D keys take over at 67.
		/// </summary>
		internal const int SKPACKDT_ATOM_FIXED = 66;

		//// INSERT 3D SKETCH DATA KEYS HERE
		internal const int SKPACKDT_3D_NUMBASISOBJS = 67;
		/// <summary>
		/// The 3D keys run from 67 to 78 in order, continue at 83 (written 0x053) and 92–95, and
		/// reappear at 227, 234 and 236.
		/// </summary>
		internal const int SKPACKDT_3D_BASISOBJS = 68;
		internal const int SKPACKDT_3D_NAME = 69;
		internal const int SKPACKDT_3D_MINVAL = 70;
		internal const int SKPACKDT_3D_MAXVAL = 71;
		internal const int SKPACKDT_3D_TOLERANCE = 72;
		internal const int SKPACKDT_3D_POINT_DIST = 73;
		internal const int SKPACKDT_3D_DIHED_CHIRAL = 74;

		/// <summary>
		/// The exclusion keys are spread out: the radius is 75, the hydrogen-ignore flag just below
		/// is 0x053 (83), and the display radius is 234.
		/// </summary>
		internal const int SKPACKDT_3D_EXCLUS_RADIUS = 75;
		internal const int SKPACKDT_3D_POINT_DIR = 76;
		internal const int SKPACKDT_3D_ATOM_QUERY = 77;

		/// <summary>
		/// SKPACKDT_3D_ATOM_COORD (78) ends the unbroken 3D run. The next key, written in hex,
		/// fills the value left open after 82.
		/// </summary>
		internal const int SKPACKDT_3D_ATOM_COORD = 78;

		/**
		 * A new key to ignore (or not ) hydrogens during exclusion volume check
		 */
		internal const int SKPACKDT_3D_EXCLUS_IGNORE = 0x053;

		/// <summary>
		/// The keys 79–82 follow the 3D run. Together with 0x053 (83) above and
		/// SKPACKDT_PEN_STYLE_TOKEN (84), they leave no gap from 79 to 84.
		/// </summary>
		internal const int SKPACKDT_ATOM_EXACTCHANGE = 79;
		internal const int SKPACKDT_ATOM_RXNSTEREO = 80;
		internal const int SKPACKDT_BOND_CROSSED = 81;
		internal const int SKPACKDT_BOND_ALTSTERE = 82;

		/// <summary>
		/// This is a second pen-style key, 84, separate from SKPACKDT_PEN_STYLE (6).
		/// </summary>
		internal const int SKPACKDT_PEN_STYLE_TOKEN = 84;

		// Extra Long META data
		internal const int SKPACKDT_BIGMETADATA = 85;

		/// <summary>
		/// The two RGB color keys are 86 and 87. The hex key written between them and the RGB2 keys
		/// is 270, so its place in the source does not match its value.
		/// </summary>
		internal const int SKPACKDT_PEN_RGBCOLOR = 86;
		internal const int SKPACKDT_FILL_RGBCOLOR = 87;
		//for Picture fileds
		internal const int SKPACKDT_FILL_IMAGE = 0x010e;
		/// <summary>
		/// The RGB2 color keys are 88 and 89, one above the matching RGB keys 86 and 87.
		/// </summary>
		internal const int SKPACKDT_PEN_RGB2COLOR = 88;
		internal const int SKPACKDT_FILL_RGB2COLOR = 89;
		/// <summary>
		/// SKPACKDT_ATOM_SERIALNUMBER and SKPACKDT_ATOM_TPLATCHPT continue the run at 90 and 91.
		/// </summary>
		internal const int SKPACKDT_ATOM_SERIALNUMBER = 90;
		internal const int SKPACKDT_ATOM_TPLATCHPT = 91;

		// Stuff for the ND molecular modeling project
		internal const int SKPACKDT_IS_A_MODEL = 92;
		/// <summary>
		/// The model keys are 92–95. The X and Y translation keys are consecutive, at 94 and 95.
		/// </summary>
		internal const int SKPACKDT_MODEL_SF = 93;
		internal const int SKPACKDT_MODEL_XTRANS = 94;
		internal const int SKPACKDT_MODEL_YTRANS = 95;
		//// END OF 3D SKETCH DATA KEYS
		internal const int SKPACKDT_ATOM_AAMAPNUM = 96;
		/// <summary>
		/// SKPACKDT_ATOM_AAMAPNUM (96), SKPACKDT_BASEFORMBOXSETTING (97) and SKPACKDT_ATOM_HSHOW
		/// (98) are the last version-1 data keys. No constant in this struct is 99, and the
		/// configuration keys start at 100.
		/// </summary>
		internal const int SKPACKDT_BASEFORMBOXSETTING = 97;
		// For WebIntegrator Team
		internal const int SKPACKDT_ATOM_HSHOW = 98;
		/* End SKPACK_VERSION 1 */

		/* Begin SKPACKCFG_VERSION 1 */
		internal const int SKCFG_STDLENGTH = 100;
		/// <summary>
		/// The configuration keys count up by one from SKCFG_STDLENGTH (100). Note that
		/// SKCFG_VERSION is the key 122, not a version number; the configuration format version is
		/// SKPACKCFG_VERSION above.
		/// </summary>
		internal const int SKCFG_UNITS = 101;
		internal const int SKCFG_GRIDTYPE = 102;
		internal const int SKCFG_SHOWSNAPGRID = 103;
		internal const int SKCFG_SHOWRULER = 104;
		internal const int SKCFG_SNAPTORULER = 105;
		internal const int SKCFG_SNAPTOOBJECT = 106;
		internal const int SKCFG_ZOOMNO = 107;
		internal const int SKCFG_RULERDIVISIONS = 108;
		internal const int SKCFG_GRIDORIGIN = 109;
		internal const int SKCFG_GRIDVECTOR = 110;
		internal const int SKCFG_DELLONEATOM = 111;
		internal const int SKCFG_RESETMODE = 112;
		internal const int SKCFG_SELECTLAST = 113;
		internal const int SKCFG_CHMCHK_RGRINRXNORLDB = 114;
		internal const int SKCFG_VALENCE_CHECK = 115;
		internal const int SKCFG_COMPASS_ON = 116;
		internal const int SKCFG_ABBREV_TPL = 117;
		internal const int SKCFG_HARD_COMPASS = 118;
		internal const int SKCFG_ATOMNUMSIZE = 119;
		internal const int SKCFG_AROMADJUST = 120;
		internal const int SKCFG_ALTSTERE = 121;
		internal const int SKCFG_VERSION = 122;

		/// <summary>
		/// The default pen, arrow, fill and font keys from 123 to 131 match the data keys
		/// SKPACKDT_PEN_WIDTH to SKPACKDT_OBJ_FONT (5–11) and SKPACKDT_ARROW_DIR/STYLE (56, 57).
		/// </summary>
		internal const int SKCFG_PEN_WIDTH = 123;
		internal const int SKCFG_PEN_STYLE = 124;
		internal const int SKCFG_PEN_COLOR = 125;
		internal const int SKCFG_ARROW_DIR = 126;
		internal const int SKCFG_ARROW_STYLE = 127;
		internal const int SKCFG_TRANSPARENT = 128;
		internal const int SKCFG_FILL_STYLE = 129;
		internal const int SKCFG_FILL_COLOR = 130;
		internal const int SKCFG_OBJ_FONT = 131;

		internal const int SKCFG_MARKRXNCENTERS = 132;

		/// <summary>
		/// There are three consecutive path keys, 133 to 135.
		/// </summary>
		internal const int SKCFG_TPLPATH = 133;
		internal const int SKCFG_HELPPATH = 134;
		internal const int SKCFG_PLPATH = 135;

		/// <summary>
		/// The 3D configuration keys run from 136 to 142. The hex key 0x8f below is 143, and the
		/// percentage keys take 144 to 146.
		/// </summary>
		internal const int SKCFG_3D_ROTATE = 136;
		internal const int SKCFG_3D_ROTATE_ANGLE = 137;
		internal const int SKCFG_3D_MEASURE = 138;
		internal const int SKCFG_3D_DISTANCE_DELTA = 139;
		internal const int SKCFG_3D_ANGLE_DELTA = 140;
		internal const int SKCFG_3D_TOLERANCE = 141;
		internal const int SKCFG_3D_COLOR = 142;

		// This one is for the exclusion volume ignore/not ignore hydrogen flag
		internal const int SKCFG_3D_EXCLUS_IGNORE = 0x8f;
		/// <summary>
		/// The three _PRCNT keys (144–146) follow the same order as the delta and tolerance keys
		/// 139–141: distance, angle, tolerance.
		/// </summary>
		internal const int SKCFG_3D_DISTDELTA_PRCNT = 144;
		internal const int SKCFG_3D_ANGLEDELTA_PRCNT = 145;
		internal const int SKCFG_3D_TOLERANCE_PRCNT = 146;
		internal const int SKCFG_FUSEPROMPT = 147;

		internal const int SKCFG_CTFILETOCLIPBOARD = 148;
		internal const int SKCFG_POLY_SELECT = 149;
		/// <summary>
		/// The configuration RGB keys are 150 and 151, and the RGB2 keys are 153 and 154.
		/// SKCFG_REVERSE_VIDEO (152) sits between them.
		/// </summary>
		internal const int SKCFG_PEN_RGBCOLOR = 150;
		internal const int SKCFG_FILL_RGBCOLOR = 151;
		internal const int SKCFG_REVERSE_VIDEO = 152;

		internal const int SKCFG_PEN_RGB2COLOR = 153;
		internal const int SKCFG_FILL_RGB2COLOR = 154;
		internal const int SKCFG_WYSIWYG = 155;

		// Display options for 2.9.1
		internal const int SKCFG_ATOM_DISPHYD = 156;
		/// <summary>
		/// The display-option keys form the unbroken run 156–163.
		/// </summary>
		internal const int SKCFG_ATOM_DISPNUM = 157;
		internal const int SKCFG_ATOM_DISPVALN = 158;
		internal const int SKCFG_ATOM_DISPVALU = 159;
		internal const int SKCFG_ATOM_HPOS = 160;
		internal const int SKCFG_ATOM_NPOS = 161;
		internal const int SKCFG_DESTINATION = 162;
		internal const int SKCFG_DESTMODE = 163;
		/// <summary>
		/// SKPACKDT_SGROUP_NEWATCHLIST takes 164 inside the SKCFG_ run. From here on, data and
		/// configuration keys share one sequence, so a new key of either kind must use a value that
		/// neither prefix already has.
		/// </summary>
		internal const int SKPACKDT_SGROUP_NEWATCHLIST = 164;

		// Unit of full pen width, default is points.
		internal const int SKCFG_PEN_WIDTH_UNIT = 165;

		/// <summary>
		/// The text alignment and script offset keys run from 166 to 171. Each offset key comes
		/// right before its percentage key.
		/// </summary>
		internal const int SKCFG_HOR_TXT_ALN = 166;
		internal const int SKCFG_VER_TXT_ALN = 167;
		internal const int SKCFG_SUPRS_OFST = 168;
		internal const int SKCFG_SUPRS_PCNT = 169;
		internal const int SKCFG_SUBS_OFST = 170;
		internal const int SKCFG_SUBS_PCNT = 171;
		/// <summary>
		/// The arrow length (172) is followed by its unit key (173), the same value-then-unit
		/// pattern used by SKCFG_PEN_WIDTH_UNIT and the ChemDraw keys below.
		/// </summary>
		internal const int SKCFG_ARROW_LENGTH = 172;
		internal const int SKCFG_ARROW_LEN_UNIT = 173;
		internal const int SKCFG_COMPASS = 174;

		/// <summary>
		/// The chemistry-check keys run from 175 to 187. One more, SKCFG_CHMCHK_RGRINRXNORLDB, is
		/// far earlier at 114.
		/// </summary>
		internal const int SKCFG_CHMCHK_OVLAPATOMS = 175;
		internal const int SKCFG_CHMCHK_UNKNATOMSYM = 176;
		internal const int SKCFG_CHMCHK_MOLSKGROUP = 177;
		internal const int SKCFG_CHMCHK_VERIFYRXN = 178;
		internal const int SKCFG_CHMCHK_ATOMMAP = 179;
		internal const int SKCFG_CHMCHK_RXNMISSRCTN = 180;
		internal const int SKCFG_CHMCHK_RXNMISSPRD = 181;
		internal const int SKCFG_CHMCHK_NONCHMOBJ = 182;
		internal const int SKCFG_CHMCHK_TEXTLABL = 183;
		internal const int SKCFG_CHMCHK_HYDRNOTSCH = 184;
		internal const int SKCFG_CHMCHK_VALENCE = 185;
		internal const int SKCFG_CHMCHK_CTFILEWRN = 186;
		internal const int SKCFG_CHMCHK_RXNINMOL = 187;
		internal const int SKCFG_GENERAL_TOOLBARMSG = 188;

		/// <summary>
		/// Most ChemDraw value keys from 189 to 199 are followed by their unit key.
		/// SKCFG_CHEMDRAW_BONDSPACE (196) has no unit key, and SKCFG_RLGR_UNITS (198) sits between
		/// SKCFG_CHEMDRAW_BONDLEN (197) and its unit key (199).
		/// </summary>
		internal const int SKCFG_CHEMDRAW_SHOWHYDR = 189;
		internal const int SKCFG_CHEMDRAW_HASHSPACE = 190; // value
		internal const int SKCFG_CHEMDRAW_HSPACE_UNIT = 191; // double
		internal const int SKCFG_CHEMDRAW_STBONDW = 192; // value
		internal const int SKCFG_CHEMDRAW_STBONDW_UNIT = 193; // double
		internal const int SKCFG_CHEMDRAW_ALBLMRG = 194; // value
		internal const int SKCFG_CHEMDRAW_ALBLMRG_UNIT = 195; // double
		internal const int SKCFG_CHEMDRAW_BONDSPACE = 196; // value
		internal const int SKCFG_CHEMDRAW_BONDLEN = 197; // value
		internal const int SKCFG_RLGR_UNITS = 198; // units
		internal const int SKCFG_CHEMDRAW_BONDLEN_UNIT = 199; // units

		/// <summary>
		/// SKCFG_THICKNESS and its unit form another value/unit pair, 200 and 201.
		/// </summary>
		internal const int SKCFG_THICKNESS = 200; // double
		internal const int SKCFG_THICKNESS_UNIT = 201; // units

		/// <summary>
		/// The data keys resume at 202 and run unbroken to 209.
		/// </summary>
		internal const int SKPACKDT_SGROUP_CONTEXT = 202; // value
		internal const int SKPACKDT_NOSTRUCT_LABEL = 203; // private
		internal const int SKPACKDT_NOSTRUCT_REGNO = 204; // private

		internal const int SKPACKDT_CIRC_ARC_POINTS = 205; // points
		internal const int SKPACKDT_BOND_HASHSPACING = 206; // points
		internal const int SKPACKDT_BOND_BONDSPACING = 207; // points
		internal const int SKPACKDT_ATOM_MARGINWIDTH = 208; // points
		internal const int SKPACKDT_ARROW_DIMENSIONS = 209; // points

		/// <summary>
		/// The sequence-display configuration keys run from 210 to 219.
		/// </summary>
		internal const int SKCFG_SEQ_SHOW_SEQBONDS = 210;
		internal const int SKCFG_SEQ_SHOW_CROSSBONDS = 211;
		internal const int SKCFG_SEQ_SHOW_BRACKETS = 212;
		internal const int SKCFG_SEQ_SHOW_LEAVINGGROUPS = 213;
		internal const int SKCFG_SEQ_WRAPAT = 214;
		internal const int SKCFG_SEQ_BLOCKSIZE = 215;
		internal const int SKCFG_SEQ_DELIMITER = 216;
		internal const int SKCFG_SEQ_SPACE_RESIDUES = 217;
		internal const int SKCFG_SEQ_SPACE_BLOCKS = 218;
		internal const int SKCFG_SEQ_SPACE_LINES = 219;
		/// <summary>
		/// The data keys take 220–236, and the s-group size configuration keys take 237–240.
		/// </summary>
		internal const int SKPACKDT_ARROW_TYPE = 220; // v
		internal const int SKPACKDT_ARROW_SHAFTSP = 221; // v
		internal const int SKPACKDT_FRESIZE = 222; // v
		internal const int SKPACKDT_ATOM_ORIG_COORDS = 223; // v
		internal const int SKPACKDT_ATOM_ATTACHLEN = 224; // v
		internal const int SKPACKDT_ATOM_DOTWIDTH = 225; // v
		internal const int SKPACKDT_SGROUP_BRACKETLEN = 226; // v
		internal const int SKPACKDT_3D_POINT_MARKERRF = 227; // v
		internal const int SKPACKDT_ROTATED_MODEL = 228; // v
		internal const int SKPACKDT_ARROWHEAD_LW = 229; // v
		internal const int SKPACKDT_ARROW_SHAFTSPACING = 230; // v
		internal const int SKPACKDT_PEN_WIDTHUNIT = 231; // v
		internal const int SKPACKDT_ATOM_SYMBOL = 232; // v
		internal const int SKPACKDT_ATOM_NUMSIZE = 233; // v
		internal const int SKPACKDT_3D_EXCLUS_DISP_RADIUS = 234; // v
		internal const int SKPACKDT_ATOM_CAN_REVERSE = 235; // v
		internal const int SKPACKDT_3D_POINT_DISP_DIST = 236; // v
		/// <summary>
		/// The s-group height has a unit key at 238, but the width (239) does not.
		/// </summary>
		internal const int SKCFG_SGROUP_HEIGHT = 237; // v
		internal const int SKCFG_SGROUP_HEIGHT_UNIT = 238; // v
		internal const int SKCFG_SGROUP_WIDTH = 239; // v
		internal const int SKCFG_SGROUP_SHOWSTARATOMS = 240; // v

		/// <summary>
		/// The s-group data keys run from 241 to 249. The repeat count key (244) is separate from
		/// the property id SGROUP_MULTIPLEGROUP_REPEAT_COUNT (6).
		/// </summary>
		internal const int SKPACKDT_SGROUP_CONFIGURATION = 241;
		internal const int SKPACKDT_SGROUP_BRACKETS = 242;
		internal const int SKPACKDT_CIRC_ARC_DRAWNASLINE = 243;
		internal const int SKPACKDT_SGROUP_REPEAT_COUNT = 244;
		internal const int SKPACKDT_SGROUP_COMPONENT_ORDER = 245;
		internal const int SKPACKDT_SGROUP_CORRESPONDENCE = 246;
		internal const int SKPACKDT_SGROUP_BRACKETSTYLE = 247;
		internal const int SKPACKDT_SGROUP_SRULABEL = 248;
		internal const int SKPACKDT_SGROUP_BRACKETWIDTH = 249;

		/// <summary>
		/// These basis-object keys (250, 251) match the 3D keys SKPACKDT_3D_NUMBASISOBJS and
		/// SKPACKDT_3D_BASISOBJS (67, 68), but the values differ.
		/// </summary>
		internal const int SKPACKDT_NUMBASISOBJS = 250;
		internal const int SKPACKDT_BASISOBJS = 251;
		/// <summary>
		/// The data s-group keys are 252–255 here, then 259 and 264.
		/// </summary>
		internal const int SKPACKDT_DATASGROUP_FIELDNAME = 252;
		internal const int SKPACKDT_DATASGROUP_FIELDTYPE = 253;
		internal const int SKPACKDT_DATASGROUP_UNITS = 254;
		internal const int SKPACKDT_DATASGROUP_TAGALIGN = 255;
		internal const int SKPACKDT_SGROUP_NESTLEVEL = 256;

		internal const int SKPACKDT_ATOM_2ND_RGROUPATCHONLOWATOM = 257;

		/// <summary>
		/// SKPACKDT_PAPER_SETTINGS is 258, between the low-atom R-group key (257) and the
		/// dictionary key (259).
		/// </summary>
		internal const int SKPACKDT_PAPER_SETTINGS = 258;

		internal const int SKPACKDT_DATASGROUP_DICTIONARY = 259;
		/// <summary>
		/// The four rotation keys, for arc, rectangle, rounded rectangle and ellipse, are
		/// consecutive from 260 to 263.
		/// </summary>
		internal const int SKPACKDT_ARC_ROTATION = 260;
		internal const int SKPACKDT_RECT_ROTATION = 261;
		internal const int SKPACKDT_ROUNDRECT_ROTATION = 262;
		internal const int SKPACKDT_ELLIPSE_ROTATION = 263;
		internal const int DATASGROUP_SKETCH_RELATIVE_COORD = 264;

		/// <summary>
		/// The keys 266 and 267 are written in decimal, while 265 and 268–276 are written in hex
		/// elsewhere in this struct. Together they make 264–276 one unbroken run, and 277 is the
		/// lowest value above it that no key here uses.
		/// </summary>
		internal const int SKPACKDT_PREFERENCES = 266;
		internal const int SKPACKDT_FAILEDARROW = 267;

		/** REAGENT DATA **/
		internal const int
			SKPACKDT_ISREAGENT = 0x110; /** tells if this sketch is a reagent or not using yes/no settings **/

		/// <summary>
		/// The reagent keys are 0x110 to 0x114, which is 272 to 276 in decimal, one after another.
		/// </summary>
		internal const int SKPACKDT_REAGENTINDEX = 0x111; /** the index for a reagent, all char string **/
		internal const int SKPACKDT_REAGENTNAME = 0x112; /** the name of the reagent, all char string **/

		internal const int
			SKPACKDT_REAGENTCOMMENT =
				0x113; /** the description of the reagent, can be more than one line, all char string **/

		/// <summary>
		/// At 0x114, which is 276, this is the highest key value in the struct.
		/// </summary>
		internal const int SKPACKDT_REAGENT_TEXT = 0x114;

		// Pack/unpack operation types.
		//   1. 0 = Pack and unpack all data.
		//   2. 1 = Pack/unpack atom properties.
		//   3. 2 = Pack/unpack bond properties.
		//   4. 3 = Pack/unpack molecule properties.
		//   5. 4 = Pack/unpack sketch object properties.

		internal const int SkPackOrUnpackID = 0;

		/// <summary>
		/// The operation ids count from 0 to 5. SkPack3DPropsID takes 5, and SkPackAtomPropsID
		/// shares the value 1 with SKPACK_UNPACKMODE, so ids must not be mixed with modes.
		/// </summary>
		internal const int SkPackAtomPropsID = 1;

		internal const int SkPackBondPropsID = 2;

		internal const int SkPackMolPropsID = 3;

		internal const int SkPackConfigID = 4;

		internal const int SkPack3DPropsID = 5;

		/* End SKPACK_VERSION 1 */


		/* Begin SK_OBJECT_BlOCKID */
		internal const int SK_RECT = 2;
		/// <summary>
		/// The 2D object block ids run from 2 to 27 in steps of one. No block id in this struct is
		/// 0 or 1.
		/// </summary>
		internal const int SK_ROUNDED_RECT = 3;
		internal const int SK_LINE = 4;
		internal const int SK_POLYGON = 5;
		internal const int SK_ELLIPSE = 6;
		internal const int SK_ARC = 7;
		internal const int SK_SPLINE = 8;
		internal const int SK_TEXT = 9;
		internal const int SK_SUBSKETCH = 10;
		internal const int SK_META = 11;
		internal const int SK_MOL = 12;
		internal const int SK_RXNPLUS = 13;
		/// <summary>
		/// The reaction-related blocks are SK_RXNPLUS (13), SK_RXNARROW (14) and the separate
		/// SK_RXN (22).
		/// </summary>
		internal const int SK_RXNARROW = 14;
		internal const int SK_OLEOBJ = 15;
		internal const int SK_PICTUREBOX = 16;
		internal const int SK_RGROUPID = 17;
		internal const int SK_UNUSED2 = 18;
		internal const int SK_CHIRAL = 19;
		internal const int SK_RLOGIC = 20;
		internal const int SK_BRACKET_RECT = 21;
		internal const int SK_RXN = 22;
		internal const int SK_RGP = 23;
		internal const int SK_CIRC_ARC = 24;
		internal const int SK_SMOOTH_SPLINE = 25;
		/// <summary>
		/// SK_NOSTRUCT (26) and SK_REAGENTTEXT (27) end the 2D block ids. The 3D ids start at 48.
		/// </summary>
		internal const int SK_NOSTRUCT = 26;
		/** internal use only - this block is used between CSTAppCmn and Chemdraw.dll   **/
		internal const int SK_REAGENTTEXT = 27;

		// 3D objects
		internal const int SK_3D_POINT_DISTANCE = 48;
		/// <summary>
		/// FIRST_3D_OBJ equals SK_3D_POINT_DISTANCE (48), the lowest 3D block id. For example, the
		/// test id &gt;= FIRST_3D_OBJ &amp;&amp; id &lt;= REAL_LAST_3D_OBJ covers 48 to 72.
		/// </summary>
		internal const int FIRST_3D_OBJ = 48;
		internal const int SK_3D_POINT_PERCENT = 49;
		internal const int SK_3D_POINT_NORMAL = 50;
		internal const int SK_3D_LINE = 51;
		internal const int SK_3D_PLANE_POINT = 52;
		internal const int SK_3D_PLANE_LINE = 53;
		internal const int SK_3D_CENTROID = 54;
		internal const int SK_3D_NORMAL = 55;
		internal const int SK_3D_DISTANCE_POINT = 56;
		internal const int SK_3D_DISTANCE_LINE = 57;
		internal const int SK_3D_DISTANCE_PLANE = 58;
		internal const int SK_3D_ANGLE_POINT = 59;
		internal const int SK_3D_ANGLE_LINE = 60;
		internal const int SK_3D_ANGLE_PLANE = 61;
		internal const int SK_3D_DIHEDRAL = 62;
		internal const int SK_3D_EXCLUSION = 63;
		internal const int SK_3D_ATOM = 64;
		internal const int SK_3D_ATOMPAIR = 65;
		/// <summary>
		/// SK_3D_CORE_OBJ through SK_3D_POINT_OBJ (66–72) lie above LAST_3D_OBJ (65), so only a
		/// range that ends at REAL_LAST_3D_OBJ includes them.
		/// </summary>
		internal const int SK_3D_CORE_OBJ = 66;
		internal const int SK_3D_VALUE_OBJ = 67;
		internal const int SK_3D_RANGE_OBJ = 68;
		internal const int SK_3D_TOLERANCE_OBJ = 69;
		internal const int SK_3D_POINT_DIST_OBJ = 70;
		internal const int SK_3D_ATOM_DATA_OBJ = 71;
		internal const int SK_3D_POINT_OBJ = 72;
		/// <summary>
		/// LAST_3D_OBJ is 65, the value of SK_3D_ATOMPAIR. The range FIRST_3D_OBJ..LAST_3D_OBJ
		/// therefore holds 18 ids (48–65) and leaves out the seven ids from 66 to 72, while
		/// REAL_LAST_3D_OBJ (72) includes them.
		/// </summary>
		internal const int LAST_3D_OBJ = 65;
		internal const int REAL_LAST_3D_OBJ = 72;
		/* End SK_OBJECT_BlOCKID */

		/* Begin SK_ATOMBOND_BlOCKID */
		internal const int SK_BOND = 32;
		/// <summary>
		/// The atom/bond block ids 32–35 lie between the 2D ids (2–27) and the 3D ids (48–72), so
		/// no two block ids here are equal.
		/// </summary>
		internal const int SK_ATOM = 33;
		internal const int SK_SGROUP = 34;
		internal const int SK_DATASGROUP = 35;
		/* End SK_ATOMBOND_BlOCKID */

		/* Begin ERRORS */
		internal const int SKPACKERR_FROMLATEVERSION = 1070;
		/// <summary>
		/// The error codes 1070–1073 are well above every key (at most 276) and every block id (at
		/// most 72), so an error code never shares a value with them.
		/// </summary>
		internal const int SKPACKERR_NOMEM = 1071;
		internal const int SKPACKERR_NOOBJMEM = 1072;
		internal const int SKPACKERR_UNRECOGNIZED_TYPE = 1073;
		/* End ERRORS */

		/* Begin SGroup Property */
		internal const int SGROUP_TYPE = 1;
		/// <summary>
		/// The s-group property ids are 1–6 and 8; none of them is 7. They reuse the same small
		/// numbers as the s-group type codes, so the two must be kept apart.
		/// </summary>
		internal const int SGROUP_SRU_LABEL = 2;
		internal const int SGROUP_CONFIGURATION = 3;
		internal const int SGROUP_BRACKETSTYLE = 4;
		internal const int SGROUP_BRACKETWIDTH = 5;
		internal const int SGROUP_MULTIPLEGROUP_REPEAT_COUNT = 6;
		internal const int SGROUP_COMPONENT_ORDER = 8;
		/* End SGroup Property */

		/* Begin SGUP Types */
		internal const int SGROUP_TYPE_LINKNODE = 1;
		/// <summary>
		/// The s-group type codes count from 1 to 16. The two hex codes below, 0x11 and 0x12,
		/// continue the run at 17 and 18.
		/// </summary>
		internal const int SGROUP_TYPE_RESIDUE = 2;
		internal const int SGROUP_TYPE_SRU = 3;
		internal const int SGROUP_TYPE_MONOMER = 4;
		internal const int SGROUP_TYPE_MER = 5;
		internal const int SGROUP_TYPE_COP = 6;
		internal const int SGROUP_TYPE_COP_ALT = 7;
		internal const int SGROUP_TYPE_COP_RAN = 8;
		internal const int SGROUP_TYPE_COP_BLK = 9;
		internal const int SGROUP_TYPE_CROSS = 10;
		internal const int SGROUP_TYPE_GRAFT = 11;
		internal const int SGROUP_TYPE_MOD = 12;
		internal const int SGROUP_TYPE_COMP = 13;
		internal const int SGROUP_TYPE_MIX = 14;
		internal const int SGROUP_TYPE_MIX_ORDERED = 15;
		internal const int SGROUP_TYPE_MULTI_GROUP = 16;

		// Supports SGROUP, but not persistence.  
		internal const int SGROUP_TYPE_GENERIC = 0x11;

		// Supports SGROUP, but not persistence.  
		internal const int SGROUP_TYPE_ANYP = 0x12;

		/* End SGUP Types */
	}
}
