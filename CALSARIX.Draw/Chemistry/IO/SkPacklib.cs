using System;
using System.IO;
using System.Drawing;
using System.Collections;
using System.ComponentModel;
using System.Globalization;

namespace CALSARIX.Draw.Chemistry.IO
{
	/// <summary> Symbol tables for sketch object types and packed property types.
	/// </summary>	
	[Serializable]
	[EditorBrowsable(EditorBrowsableState.Never)]
	class SkSymbolTables
	{
		/// <summary>
		/// Flat table of triples: a packed property id, then two small integers that qualify it.
		/// The list ends with a -1 id, which SetUpSkPackPropIndirectionArray skips, so new rows
		/// must keep the triple layout and go before that end marker.
		/// </summary>
		internal static readonly int[] skPackPropTbl = new int[] {
				122, -2, 4,
				133, -2, 4,
				134, -2, 4,
				135, -2, 4,
				123, -2, 4,
				165, -2, 4,
				124, -2, 4,
				125, -2, 4,
				150, -2, 4,
				153, -2, 4,
				126, -2, 4,
				127, -2, 4,
				172, -2, 4,
				173, -2, 4,
				128, -2, 4,
				129, -2, 4,
				130, -2, 4,
				151, -2, 4,
				154, -2, 4,
				131, -2, 4,
				166, -2, 4,
				167, -2, 4,
				168, -2, 4,
				169, -2, 4,
				170, -2, 4,
				171, -2, 4,
				100, -2, 4,
				197, -2, 4,
				199, -2, 4,
				102, -2, 4,
				103, -2, 4,
				104, -2, 4,
				105, -2, 4,
				198, -2, 4,
				106, -2, 4,
				107, -2, 4,
				108, -2, 4,
				110, -2, 4,
				111, -2, 4,
				112, -2, 4,
				113, -2, 4,
				115, -2, 4,
				117, -2, 4,
				116, -2, 4,
				118, -2, 4,
				174, -2, 4,
				119, -2, 4,
				120, -2, 4,
				121, -2, 4,
				132, -2, 4,
				147, -2, 4,
				148, -2, 4,
				149, -2, 4,
				152, -2, 4,
				155, -2, 4,
				156, -2, 4,
				157, -2, 4,
				158, -2, 4,
				159, -2, 4,
				160, -2, 4,
				161, -2, 4,
				136, -2, 4,
				137, -2, 4,
				138, -2, 4,
				142, -2, 4,
				139, -2, 4,
				144, -2, 4,
				140, -2, 4,
				145, -2, 4,
				141, -2, 4,
				146, -2, 4,
				143, -2, 4,
				175, -2, 4,
				176, -2, 4,
				177, -2, 4,
				178, -2, 4,
				179, -2, 4,
				180, -2, 4,
				181, -2, 4,
				182, -2, 4,
				183, -2, 4,
				184, -2, 4,
				185, -2, 4,
				186, -2, 4,
				187, -2, 4,
				114, -2, 4,
				188, -2, 4,
				189, -2, 4,
				190, -2, 4,
				191, -2, 4,
				192, -2, 4,
				193, -2, 4,
				194, -2, 4,
				195, -2, 4,
				196, -2, 4,
				200, -2, 4,
				201, -2, 4,
				210, -2, 4,
				211, -2, 4,
				212, -2, 4,
				213, -2, 4,
				214, -2, 4,
				215, -2, 4,
				216, -2, 4,
				217, -2, 4,
				218, -2, 4,
				219, -2, 4,
				162, -2, 4,
				163, -2, 4,
				237, -2, 4,
				238, -2, 4,
				239, -2, 4,
				240, -2, 4,
				1, -1, 0,
				64, -1, 0,
				65, -1, 0,
				2, -1, 0,
				97, -1, 0,
				92, -1, 0,
				228, -1, 0,
				3, -1, 0,
				4, -1, 0,
				5, -1, 0,
				231, -1, 0,
				6, -1, 0,
				84, -1, 0,
				7, -1, 0,
				86, -1, 0,
				88, -1, 0,
				56, -1, 0,
				57, -1, 0,
				267, -1, 0,
				229, -1, 0,
				220, -1, 0,
				230, -1, 0,
				8, -1, 0,
				9, -1, 0,
				10, -1, 0,
				87, -1, 0,
				270, -1, 0,
				89, -1, 0,
				11, -1, 0,
				12, -1, 0,
				48, -1, 0,
				13, -1, 0,
				14, -1, 0,
				15, -1, 0,
				261, 2, 0,
				262, 3, 0,
				263, 6, 0,
				16, 7, 0,
				260, 7, 0,
				17, -1, 0,
				18, -1, 0,
				205, -1, 0,
				243, -1, 0,
				21, -1, 0,
				271, -1, 0,
				272, -1, 0,
				273, -1, 0,
				274, -1, 0,
				275, -1, 0,
				22, 33, 1,
				78, 33, 1,
				223, 33, 1,
				23, 33, 1,
				232, 33, 1,
				24, 33, 1,
				25, 33, 1,
				60, 33, 1,
				26, 33, 1,
				96, 33, 1,
				27, 33, 1,
				28, 33, 1,
				29, 33, 1,
				30, 33, 1,
				31, 33, 1,
				32, 33, 1,
				33, 33, 1,
				34, 33, 1,
				35, 33, 1,
				36, 33, 1,
				37, 33, 1,
				38, 33, 1,
				98, 33, 1,
				62, 33, 1,
				63, 33, 1,
				79, 33, 1,
				80, 33, 1,
				208, 33, 1,
				224, 33, 1,
				225, 33, 1,
				233, 33, 1,
				90, 33, 1,
				91, 33, 1,
				235, 33, 1,
				268, 33, 1,
				269, 33, 1,
				39, 32, 2,
				40, 32, 2,
				41, 32, 2,
				82, 32, 2,
				42, 32, 2,
				43, 32, 2,
				44, 32, 2,
				45, 32, 2,
				46, 32, 2,
				47, 32, 2,
				81, 32, 2,
				207, 32, 2,
				206, 32, 2,
				265, 32, 2,
				49, 17, 0,
				50, 20, 0,
				51, 34, 3,
				164, 34, 3,
				256, 34, 3,
				52, 34, 3,
				54, 34, 3,
				61, 34, 3,
				55, 34, 3,
				202, 34, 3,
				226, 34, 3,
				249, 34, 3,
				241, 34, 3,
				242, 34, 3,
				244, 34, 3,
				245, 34, 3,
				246, 34, 3,
				247, 34, 3,
				248, 34, 3,
				53, 33, 1,
				257, 33, 1,
				59, 12, 3,
				58, 11, 0,
				85, -1, 0,
				66, 33, 1,
				67, 66, 5,
				68, 66, 5,
				69, 66, 5,
				70, 68, 5,
				71, 68, 5,
				72, 69, 5,
				73, 70, 5,
				236, 70, 5,
				74, 62, 5,
				75, 63, 5,
				234, 63, 5,
				83, 63, 5,
				76, 50, 5,
				227, 72, 5,
				77, 71, 5,
				203, 26, 0,
				204, 26, 0,
				276, 27, 0,
				250, 35, 3,
				251, 35, 3,
				252, 35, 3,
				253, 35, 3,
				254, 35, 3,
				255, 35, 3,
				258, -1, 0,
				259, -1, 0,
				264, -1, 0,
				19, -1, 0,
				20, -1, 0,
				-1, -1, 0
				};
	
		/// <summary>
		/// Filled lazily by InitSkObjPropSymTable and stays null until that runs.
		/// </summary>
		internal static Hashtable skObjPropSymTable = null;
	
		/// <summary>
		/// Maps sketch object type codes to their symbol names. Calling it again does nothing once
		/// the table exists, so codes added later must be added here.
		/// </summary>
		internal static void  InitSkObjPropSymTable()
		{
			// This check is made without a lock, so two threads calling it for the first time can
			// both build a table, and the second assignment replaces the first.
			if (skObjPropSymTable != null)
				return ;
			skObjPropSymTable = new Hashtable();
			skObjPropSymTable.Add(2, "rect");
			skObjPropSymTable.Add(16, "rect_picturebox");
			skObjPropSymTable.Add(3, "rounded_rect");
			skObjPropSymTable.Add(21, "bracket_rect");
			skObjPropSymTable.Add(4, "line");
			skObjPropSymTable.Add(5, "polygon");
			skObjPropSymTable.Add(6, "ellipse");
			skObjPropSymTable.Add(7, "arc");
			skObjPropSymTable.Add(8, "spline");
			skObjPropSymTable.Add(24, "circ_arc");
			skObjPropSymTable.Add(25, "smooth_spline");
			skObjPropSymTable.Add(9, "text");
			skObjPropSymTable.Add(10, "subsketch");
			skObjPropSymTable.Add(11, "meta");
			skObjPropSymTable.Add(15, "ole");
			skObjPropSymTable.Add(12, "mol");
			skObjPropSymTable.Add(13, "rxnplus");
			skObjPropSymTable.Add(14, "rxnarrow");
			skObjPropSymTable.Add(17, "rgroupid");
			skObjPropSymTable.Add(20, "rlogic");
			skObjPropSymTable.Add(19, "chiral");
			skObjPropSymTable.Add(32, "bond");
			skObjPropSymTable.Add(33, "atom");
			skObjPropSymTable.Add(34, "sgroup");
			skObjPropSymTable.Add(48, "3D_point_distance");
			skObjPropSymTable.Add(49, "3D_point_percent");
			skObjPropSymTable.Add(50, "3D_point_normal");
			skObjPropSymTable.Add(51, "3D_line");
			skObjPropSymTable.Add(52, "3D_plane_point");
			skObjPropSymTable.Add(53, "3D_plane_line");
			skObjPropSymTable.Add(54, "3D_centroid");
			skObjPropSymTable.Add(55, "3D_normal");
			skObjPropSymTable.Add(56, "3D_distance_point");
			skObjPropSymTable.Add(57, "3D_distance_line");
			skObjPropSymTable.Add(58, "3D_distance_plane");
			skObjPropSymTable.Add(59, "3D_angle_point");
			skObjPropSymTable.Add(60, "3D_angle_line");
			skObjPropSymTable.Add(61, "3D_angle_plane");
			skObjPropSymTable.Add(62, "3D_dihedral");
			skObjPropSymTable.Add(63, "3D_exclusion");
			skObjPropSymTable.Add(64, "3D_atom_data");
			skObjPropSymTable.Add(65, "3D_atompair_data");
			skObjPropSymTable.Add(26, "nostruct");
			skObjPropSymTable.Add(35, "datasgroup");
			skObjPropSymTable.Add(27, "reagenttext");
		}
		
		/// <summary>
		/// Maps a property id to the index of its triple in skPackPropTbl, or -1 where the id has
		/// no row. It stays null until SetUpSkPackPropIndirectionArray runs.
		/// </summary>
		internal static int[] skPackPropIndirectionArray = null;
		
		internal static void  SetUpSkPackPropIndirectionArray()
		{
			// Locks on the type, so concurrent first calls build the array only once. Later calls
			// find it non-null and return.
			lock (typeof(SkSymbolTables))
			{
				if (skPackPropIndirectionArray == null)
				{
					int i;
					// The largest id in the table decides the array size. With the current table
					// that is 276, so the array holds 277 entries.
					int max = 0;
					for (i = 0; i < skPackPropTbl.Length; i += 3)
					{
						int id;
						id = skPackPropTbl[i];
						max = System.Math.Max(max, id);
					}
					skPackPropIndirectionArray = new int[max + 1];
					// The loop runs while i < max, so the last slot, index max, is left at 0
					// instead of -1. It is set right after, because the largest id always has its
					// own row.
					for (i = 0; i < max; i++)
						skPackPropIndirectionArray[i] = - 1;
					for (i = 0; i < skPackPropTbl.Length; i += 3)
					{
						int id;
						id = skPackPropTbl[i];
                        //check for id.
                        if (id >= 0)
                        {
                            // Stores the start index of the triple, which is always a multiple of
                            // 3. Readers add 1 or 2 to get the second or third field. If an id
                            // appears twice, the later row wins.
                            skPackPropIndirectionArray[id] = i;
                        }
					}
				}
			}
		}
	}
	/// <summary> Read in Sketch object from binary or ascii compressed file. See 
	/// SkPack for packing object out.
	/// </summary>
	[Serializable]
	[EditorBrowsable(EditorBrowsableState.Never)]
	public class SkPacklib
	{
		
		/// <summary> Indicate error when unpack binary files.</summary>
		public const int INCORRECTBINARYFILEFORMAT = - 2;
		
		/// <summary> Indicate unpack (from memeory) mode.</summary>
		internal const int PACKMODE_BUFFER = 0;
		
		/// <summary> Indicate unpack (from binary file) mode.</summary>
		internal const int PACKMODE_BINFILE = 1;
		
		/// <summary> Indicate unpack (from compressed ascii file) mode.</summary>
		internal const int PACKMODE_ASCIIFILE = 2;	//unpack (from comp ascii file mode)
		
		internal const int ASCII_FILE = 0;	// uncompress acsii file
        /// <summary>
        /// Used by UnpackPtr to read long strings in pieces. Its length is read from
        /// SCRATCH_BUFFER_LEN while the instance is built, so that static field must hold its value
        /// before any SkPacklib is created.
        /// </summary>
        private byte[] binScratchByteBuffer = new byte[SCRATCH_BUFFER_LEN];
        private static int SCRATCH_BUFFER_LEN = 1024;
		/// <summary>
		/// Width in bytes of a data type code in binary mode. At 1, codes above 254 need the 255
		/// escape handled in UnpackDataType.
		/// </summary>
		internal static int dataTypeLen = 1;
		
		/// <summary> Value that indicate end of symbol table (binary file mode).</summary>
		internal const int SYMTABLE_END = 32000;
		
		/// <summary> The curret unpack (to Sketch object) mode in effective.</summary>
		private int packMode;	// current pack (from Sketch object) mode in effective
		/// <summary>
		/// Body length taken from the last UnpackDataLength call. PackSkipData relies on it, so
		/// that call must come first.
		/// </summary>
		private int lastLen;
		private MolCharArrayReader charIn;
		private BinaryReader binIn;
		
		
		/// <summary> Indicate unpack mode to Compressed ascii file mode.</summary>
		/// <param name="newIn">the MolCharArrayReader of existed ascii file that need to be unpacked.
		/// </param>
		public virtual void  UnpackAsciiFileInit(MolCharArrayReader newIn)
		{
			packMode = PACKMODE_ASCIIFILE;
			charIn = newIn;
		}
		
		
		/// <summary> Indicate unpack mode to binary file mode.</summary>
		/// <param name="newBinIn">the MolByteArrayReader of binary file that need to be unpacked.
		/// </param>
		internal virtual void  PackUnpackBinaryFileInit(MolByteArrayReader newBinIn)
		{
			packMode = PACKMODE_BINFILE;
			// From here on, all binary reads share this one reader, so the order of the Unpack
			// calls must match the order in which the data was written.
			binIn = newBinIn.ByteOrderDataInputStream;
		}
		
        internal virtual MolCharArrayReader GetPackUnpackAsciiFilePtr()
        {
            if (packMode == PACKMODE_ASCIIFILE)
            {
                return charIn;
            }
            return null;
        }
		
		/// <summary> Check whether unpack is in Compressed Ascii File mode</summary>
		/// <returns> true if yes.
		/// </returns>
		public virtual bool IsAsciiPackMode()
		{
			return packMode == PACKMODE_ASCIIFILE;
		}
		
		
		/// <summary> Check if unpacked all data</summary>
		/// <returns> true if unpacked all data, otherwise false.
		/// </returns>
		public virtual bool UnpackAtEnd()
		{
			// In any other mode, including the buffer mode, this reports false, so a loop that
			// only tests this would never end.
			bool atEnd = false;
			if (packMode == PACKMODE_BINFILE)
			{
				Stream file = binIn.BaseStream;
				atEnd = (file.Position >= file.Length);
			}
			else if (packMode == PACKMODE_ASCIIFILE)
				atEnd = charIn.Feof();
			return atEnd;
		}
		
		/// <summary> Unpack a byte number from the read in packed memory.</summary>
		/// <returns> The unpacked number.
		/// </returns>
		public virtual int UnpackByte()
		{
			return UnpackNumber(1);
		}
		
		
		/// <summary> Unpack a word number from the read in packed memory.</summary>
		/// <returns> The unpacked number.
		/// </returns>
		public virtual int UnpackWord()
		{
			return UnpackNumber(2);
		}
		
		
		/// <summary> Unpack a long number from the read in packed memory.</summary>
		/// <returns> The unpacked number.
		/// </returns>
		public virtual int UnpackLong()
		{
			return UnpackNumberl();
		}
		
		/// <summary> Unpack a number from the read in packed memory based on size.</summary>
		/// <param name="size">the unpack number size: 1 byte, 2 byte, or 4 byte.
		/// </param>
		/// <returns> The unpacked number.
		/// </returns>
		public virtual int UnpackNumber(int size)
        {
            return UnpackNumber2(size);
        }

        /// <summary> Return a number (1-5 digits) from the molfile.</summary>
        /// <param name="size">the unpack number size: 1 byte, 2 byte, or 4 byte.
        /// </param>
        /// <returns> The unpacked number.
        /// </returns>
        public virtual int UnpackNumber2(int size)
		{
			int result = 0;
			if (packMode == PACKMODE_BINFILE)
			{
				// Only sizes 1 and 2 are read here. Any other size reads nothing and returns 0, so
				// 4-byte values must go through UnpackLong.
				if (size == 1)
					result = Convert.ToInt32(binIn.ReadByte());
				else if (size == 2)
					result = Convert.ToInt32(binIn.ReadInt16());
			}
			else if (packMode == PACKMODE_ASCIIFILE)
				result = charIn.GetInteger();
			return result;
		}
		
		
		/// <summary> Unpack a long number from buffer</summary>
		/// <returns> The unpacked number.
		/// </returns>
		private int UnpackNumberl()
		{
			int result = 0;
			if (packMode == PACKMODE_BINFILE)
				result = binIn.ReadInt32();
			else if (packMode == PACKMODE_ASCIIFILE)
				result = charIn.GetInteger();
			return result;
		}
		
		
		/// <summary> Unpack a float number from buffer</summary>
		/// <returns> The unpacked number.
		/// </returns>
		public virtual double UnpackFloat()
		{
			double result = 0.0;
			if (packMode == PACKMODE_BINFILE)
				result = Convert.ToDouble(binIn.ReadSingle());
			else if (packMode == PACKMODE_ASCIIFILE)
				result = Convert.ToDouble(charIn.CurLineNextToken, CultureInfo.InvariantCulture);
			return result;
		}
		
		
		/// <summary> Unpack a hex word number from the read in packed memory.</summary>
		/// <returns> The unpacked number.
		/// </returns>
		public virtual int UnpackHexWord()
		{
			int result = 0;
			if (packMode == PACKMODE_BINFILE)
			{
				result = UnpackWord();
			}
			else if (packMode == PACKMODE_ASCIIFILE)
				result = CALSARIX.Draw.Utils.DrawUtil.HexStringToInt(charIn.CurLineNextToken);
			return result;
		}
		
		/// <summary> Unpack a byte buffer from the read in packed memory.</summary>
		/// <param name="size">   the size of the byte buffer need to be unpacked.
		/// </param>
		/// <returns> The byte buffer.
		/// </returns>
        public byte[] UnpackByteBuffer(int size)
		{
			if (packMode == PACKMODE_BINFILE)
			{
                Stream file = binIn.BaseStream;
                // Refuses a negative length, or one longer than what is left in the stream, before
                // it allocates the array. That keeps a corrupt length from causing a huge
                // allocation.
                if (size < 0 || size > file.Length - file.Position)
                    throw new System.IO.EndOfStreamException();
                byte[] result = new byte[size];
				binIn.Read(result, 0, size);
				return result;
			}
			// In ASCII mode no bytes are read, and callers get null.
			return null;
		}
		
		/// <summary> Unpack a string from the read in packed memory.</summary>
		/// <param name="size">   the size of the string need to be unpacked.
		/// </param>
		/// <returns> The unpacked string.
		/// </returns>
		public virtual System.String UnpackPtr(int size)
		{
			System.String result = null;
			if (packMode == PACKMODE_BINFILE)
			{
				// Reads in pieces of at most SCRATCH_BUFFER_LEN bytes. For example, size 2500
				// gives reads of 1024, 1024 and 452 bytes.
				do 
				{
					int n;
					n = size;
					if (n > SCRATCH_BUFFER_LEN)
						n = SCRATCH_BUFFER_LEN;
					if (n < 0)
						n = 0;
					n = binIn.Read(binScratchByteBuffer, 0, n);
					// A read that returns nothing, at the end of the stream, stops the loop. The
					// string is then shorter than asked for and no error is raised.
					if (n <= 0)
						size = 0;
					else
						size -= n;
					// Each piece is decoded on its own. A multi-byte character that is split
					// across two pieces would not decode correctly.
					if (result != null)
						result += new System.String(CALSARIX.Draw.Utils.DrawUtil.Encoding.GetChars(binScratchByteBuffer, 0, n));
					else
						result = new System.String(CALSARIX.Draw.Utils.DrawUtil.Encoding.GetChars(binScratchByteBuffer, 0, n));
				}
				while (size > 0);
			}
			else if (packMode == PACKMODE_ASCIIFILE)
				result = charIn.TextInfo;
			return result;
		}
		
		public virtual long getPosition()
		{
			return binIn.BaseStream.Position;
		}
		
		public virtual void  setPosition(long position)
		{
			binIn.BaseStream.Position = position;
		}
		
		/// <summary> Skip some bytes in the read in packed memory.</summary>
		/// <param name="size">    the numbers of bytes that need to be skip.
		/// </param>
		public virtual void  UnpackPtrSkip(int size)
		{
			if (packMode == PACKMODE_BINFILE)
			{
				if (size > 0)
				{
					// Seeks relative to the current position. A size of zero or less is ignored.
					binIn.BaseStream.Seek(size, SeekOrigin.Current);
				}
			}
			else if (packMode == PACKMODE_ASCIIFILE)
				for (int i = 0; i < size; i++)
					;
		}
		
		/// <summary> Unpack a string of unknown length (1-byte length information at the begining) 
		/// from the read in packed memory.
		/// 
		/// </summary>
		/// <returns> The unpacked string.
		/// </returns>
		internal virtual System.String UnpackString()
		{
			System.String result = null;
			if (packMode == PACKMODE_BINFILE)
			{
				// The length prefix is a single unsigned byte, so a binary string holds at most
				// 255 bytes.
				int size = UnpackByte();
				result = UnpackPtr(size);
			}
			else if (packMode == PACKMODE_ASCIIFILE)
				result = charIn.GetCurLineNextString('"');
			return result;
		}
		
		public virtual System.String UnpackStringN(int maxLength)
		{
			System.String result = null;
			if (packMode == PACKMODE_BINFILE)
			{
				int size = UnpackByte();
				// The result is cut to maxLength - 1 bytes and the rest of the field is skipped,
				// so the reader stays in line with the next value. For example, with a length of
				// 40 and maxLength 32, 31 bytes are read and 9 are skipped.
				if (size > maxLength)
				{
					result = UnpackPtr(maxLength - 1);
					UnpackPtrSkip(size - (maxLength - 1));
				}
				else
				{
					result = UnpackPtr(size);
				}
			}
			else if (packMode == PACKMODE_ASCIIFILE)
				result = charIn.CurLineSymbol;
			return result;
		}
		
		/// <summary> Unpack a property which has value translated from symbol to number in 
		/// Compressed Binary File mode or from symbol to a int in Compressed Ascii File 
		/// mode.
		/// 
		/// </summary>
		/// <returns> the unpacked property value in integer.
		/// </returns>
		internal virtual int UnpackNumberOrSymbol(int size, Hashtable symTab)
		{
			// This starting value is returned unchanged for sizes other than 1 or 2, and callers
			// treat it as "no value".
			int result = SYMTABLE_END;
			if (packMode == PACKMODE_BINFILE)
			{
				if (size == 1)
					result = UnpackByte();
				else if (size == 2)
					result = UnpackWord();
			}
			else if (packMode == PACKMODE_ASCIIFILE)
		    {
                // Reading a symbol in ASCII mode is not supported and always throws.
                throw new System.ApplicationException("cannot read tgf file");
            }
            return result;
        }
		
		public virtual System.String UnpackTextInfo()
		{
			return charIn.FieldText;
		}
		
		/// <summary>
		/// Words are turned into object units, and the corners are reordered so that the width and
		/// height are never negative.
		/// </summary>
		public virtual RectangleF UnpackRect()
		{
			float x1 = UnpackWord() / SkcWriter.SKETCH_UNITS_PER_OBJECT_UNIT;
			float y1 = UnpackWord() / SkcWriter.SKETCH_UNITS_PER_OBJECT_UNIT;
			float x2 = UnpackWord() / SkcWriter.SKETCH_UNITS_PER_OBJECT_UNIT;
			float y2 = UnpackWord() / SkcWriter.SKETCH_UNITS_PER_OBJECT_UNIT;
			if (y2 < y1)
			{
				float tmp = y1;
				y1 = y2;
				y2 = tmp;
			}
			if (x2 < x1)
			{
				float tmp = x1;
				x1 = x2;
				x2 = tmp;
			}
			return new RectangleF(x1, y1, x2 - x1, y2 - y1);
		}

        public virtual CALSARIX.Draw.Utils.Point3d UnpackPoint()
        {
            double xConst = this.UnpackWord();
            double yConst = this.UnpackWord();
            //Checks to see if the sign value of the point has been flipped.
            //If the sign value hasn't been flipped, then we multiply the 
            //point by 1, else, we multiple it by -1.
            return new CALSARIX.Draw.Utils.Point3d(xConst / SkcWriter.SKETCH_UNITS_PER_OBJECT_UNIT, yConst / SkcWriter.SKETCH_UNITS_PER_OBJECT_UNIT
                * (SkcWriter.invert_y_unit ? -1f : 1f));
        }

        public virtual CALSARIX.Draw.Utils.Point3d UnpackDblPoint()
        {
            double xConst = this.UnpackFloat();
            double yConst = this.UnpackFloat();
            return new CALSARIX.Draw.Utils.Point3d(xConst / SkcWriter.SKETCH_UNITS_PER_OBJECT_UNIT, yConst / SkcWriter.SKETCH_UNITS_PER_OBJECT_UNIT
                * (SkcWriter.invert_y_unit ? -1f : 1f));

        }
		
		public virtual Color UnpackColor()
		{
			int r = UnpackByte();
			int g = UnpackByte();
			int b = UnpackByte();
			return Color.FromArgb(r, g, b);
		}
		
		
		public virtual Color OldUnpackRGBColor()
		{
			return this.OldUnpackColor();
		}
		
		
		public virtual Color OldUnpackColor()
		{
			// 4-byte color ID param follows: blueval, greenval, redval, index(0)
			Color result = Color.Empty;
			if (packMode != PACKMODE_ASCIIFILE)
			{
				int r = UnpackByte();
				int g = UnpackByte();
				int b = UnpackByte();
				UnpackByte();
				result = Color.FromArgb(r, g, b);
			}
			else
			{
				// not yet supported
			}
			return result;
		}
		
		
		public virtual int UnpackDataLength()
		{
			lastLen = 0;
			if (packMode == PACKMODE_BINFILE)
			{
				// The stored length counts its own 2-byte field. For example, a stored 10 means an
				// 8-byte body follows.
				lastLen = UnpackWord() - 2; // binary data block length in bytes (includes 2 bytes for self (nonint.) length field)
			}
			return lastLen;
		}
		
		/// <summary> Unpack property object skip based on its length information.</summary>
		/// <returns> true if skip success, otherwise false.
		/// </returns>
		public virtual bool PackSkipData()
		{
			bool result = true;
			if (packMode == PACKMODE_BINFILE)
			{
				UnpackPtrSkip(lastLen);
			}
			// The Ascii file is allready in Ascii mode
			else if (packMode == PACKMODE_ASCIIFILE)
				result = true;
			
			return result;
		}
		
		
		public virtual int UnpackDataType()
		{
			int result;
			int datalen;
			Hashtable symTab = null;
			try
			{
				// Byte value 255 is an escape: the real code is the next byte plus 254. For
				// example, 255 followed by 3 gives 257.
				result = UnpackNumberOrSymbol(dataTypeLen, symTab);
				if (!(IsAsciiPackMode()) && result == 255)
				{
					result = UnpackNumberOrSymbol(dataTypeLen, symTab);
					result += 254;
				}
				// Packed as default data
				if (result == SYMTABLE_END)
					result = - 1;
				// Read the type length
				datalen = UnpackDataLength();
				
				// Check for little-cost adjustment
				if (datalen != 0)
				{
					// Types 122 and 1 must have a body length of exactly 1 when it is not zero.
					// Any other length marks the file as not being in the expected binary format.
					if (result == 122 || result == 1)
					{
						if (datalen != 1)
							result = INCORRECTBINARYFILEFORMAT;
					}
				}
			}
			catch (System.IO.EndOfStreamException)
			{
				result = INCORRECTBINARYFILEFORMAT;
			}
			return result;
		}
		
		/// <summary>
		/// The number of lines needed at 20 values per line, rounded up. For example, 41 gives 3
		/// and 40 gives 2.
		/// </summary>
		internal virtual int linesToRead(int n)
		{
			if (n % 20 == 0)
				return n / 20;
			return 1 + n / 20;
		}
		
		internal virtual int[] parsePointList(MolCharArrayReader charIn, int n)
		{
			int[] points;
			int m = linesToRead(n);
			int line, count, j = 0;
			points = new int[n];
			for (line = 0; line < m; line++)
			{
				charIn.AdvanceToNextLine();
				// The last line holds the remainder. For example, for n = 45, the lines hold 20,
				// 20 and 5 values.
				if (line == m - 1)
					count = n - line * 20;
				else
					count = 20;
				for (int i = 0; i < count; i++)
				{
					// The values sit in fixed 3-character columns that start at column 6.
					points[j++] = charIn.FastMolfile3Int(6 + (3 * i));
				}
			}
			return points;
		}


     }

    [EditorBrowsable(EditorBrowsableState.Never)]
    public class SmilesException : Exception
    {
        [EditorBrowsable(EditorBrowsableState.Never)]
        public SmilesException(string message) : base(message) { }
    }

    [EditorBrowsable(EditorBrowsableState.Never)]
    public class SmilesIO
    {
        /// <summary>
        /// Static and shared by all callers. No method shown here ever sets it.
        /// </summary>
        private static string lastError = String.Empty;

        public static string GetLastError()
        {
            return lastError;
        }

        public static string MolfileStringToSmiles(string molstr)
        {
            return CaldaDexAPIIO.MolfileStringToSMILES(molstr);
        }

        public static string MoleculeToSmiles(Molecule mol)
        {
            return CaldaDexAPIIO.MoleculeToSMILES(mol);
        }

        public static Molecule SmilesToMolecule(string insmiles)
        {
            return CaldaDexAPIIO.SMILESToMolecule(insmiles) ;
        }

        public static string SmilesToMolfileString(string insmiles)
        {
            return CaldaDexAPIIO.SMILESToMolfileString(insmiles);
        }
    }
}
