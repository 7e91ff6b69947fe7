/*
 * Mirrors native rectangle, character-format and paragraph-format structures as managed classes,
 * and wraps native text-services and text-host objects so content can be streamed in and out.
 * RECT_GC converts between Point, Size or Rectangle values and a left/top/right/bottom edge form.
 * The format classes copy their fields once, by reading fixed byte offsets from a native pointer;
 * CHARFORMAT2W_GC first lets its base class read the shared leading fields and then reads its own
 * fields. CMDLTextServices allocates two native cells in its constructor, asks DoCreateTextHost to
 * fill the host cell, and releases both through DisposeNative or FinalizeNative. Its stream
 * methods build a format flag word and pass it to PerformStreamTo or PerformStreamFrom.
 */
using System;

namespace CALSARIX.Draw.TextServicesWrapper
{
  using System.Runtime.ConstrainedExecution;
  using System.Runtime.ExceptionServices;
  using System.Runtime.InteropServices;
  using System.Runtime.Versioning;
  using System.Security;
  using System.Drawing;
  using System.IO;

    /// <summary>
    /// Summary for RECT_GC
    /// </summary>
    [StructLayout(LayoutKind.Explicit, Pack = 8)]
public class RECT_GC
    {
        /// <summary>
        /// Explicit offsets pack the four edges into 16 bytes as consecutive 32-bit ints in the
        /// order left, top, right, bottom, which is the order the pointer constructor reads them
        /// in.
        /// </summary>
        [FieldOffset(0)]
        public int left;
        [FieldOffset(4)]
        public int top;
        [FieldOffset(8)]
        public int right;
        [FieldOffset(12)]
        public int bottom;

        // methods
        public RECT_GC(Point loc, Size size)
        {
            this.left = loc.X;
            this.top = loc.Y;
            // Right and bottom are stored as edges, not sizes: loc (10,20) with size (30,40) gives
            // right 40 and bottom 60.
            this.right = loc.X + size.Width;
            this.bottom = loc.Y + size.Height;
        }

        /// <summary>
        /// Reads four ints at byte offsets 0, 4, 8 and 12 of the native rectangle, so that layout
        /// must match this class's field order.
        /// </summary>
        public unsafe RECT_GC(tagRECT* rc)
        {
            this.left = *((int*)rc);
            this.top = *((int*)((byte*)rc + 4));
            this.right = *((int*)((byte*)rc + 8));
            this.bottom = *((int*)((byte*)rc + 12));
        }

        public RECT_GC(Rectangle rc)
        {
            this.left = rc.Left;
            this.top = rc.Top;
            this.right = rc.Left + rc.Width;
            this.bottom = rc.Top + rc.Height;
        }

        public RECT_GC(RECT_GC rc)
        {
            this.left = rc.left;
            this.top = rc.top;
            this.right = rc.right;
            this.bottom = rc.bottom;
        }

        public RECT_GC(int l, int t, int r, int b)
        {
            this.left = l;
            this.top = t;
            this.right = r;
            this.bottom = b;
        }

        /// <summary>
        /// Leaves all four edges at zero.
        /// </summary>
        public RECT_GC()
        {
        }

        /// <summary>
        /// Can be negative when right lies left of left, because nothing here reorders the edges.
        /// </summary>
        public int Width()
        {
            return (this.right - this.left);
        }

        public int Height()
        {
            return (this.bottom - this.top);
        }

        public Rectangle ToRectangle()
        {
            // FromLTRB takes the edges directly, so this turns the Rectangle constructor's result
            // back into the same Rectangle.
            return Rectangle.FromLTRB(this.left, this.top, this.right, this.bottom);
        }

        /// <summary>
        /// Write-only; code that needs the current position reads left and top instead.
        /// </summary>
        public Point Location
        {
            set 
            {
                // The size is captured before left and top change, because Width() and Height()
                // read those fields. Moving (0,0,10,5) to (3,4) therefore yields (3,4,13,9).
                Size size = new Size(this.Width(), this.Height());

                this.left = value.X;
                this.top = value.Y;

                this.Size = size;
            }
        }

        public Size Size
        {
            set 
            {
                // Keeps left and top fixed and moves only the far edges.
                this.right = value.Width + this.left;
                this.bottom = value.Height + this.top;
            }
        }
    };

    /// <summary>
    /// Summary for CHARFORMATW_GC
    /// </summary>

    public class CHARFORMATW_GC
    {
        /// <summary>
        /// Filled only by AssignTo or the pointer constructor; the parameterless constructor leaves
        /// the numbers at zero and strFaceName null.
        /// </summary>
        public uint      dwMask;          // See CFM_ flags
        public uint      dwEffects;       // See CFE_ flags
        public int       yHeight;         // Character size (twips)
        public int       yOffset;         // Baseline offset (twips)
        public Color     crTextColor;     // Color (only if CFM_COLOR on)
        public byte      bCharSet;        // Character set value
        public byte      bPitchAndFamily; // Pitch and family (as defined by LOGFONT)
        public string    strFaceName;     // Font (face) name. Length up to LF_FACESIZE.

        // methods
        public unsafe CHARFORMATW_GC(_charformatw* cf)
        {
            this.AssignTo(cf);
        }

        public CHARFORMATW_GC()
        {
        }

        public unsafe CHARFORMATW_GC AssignTo(_charformatw* cf)
        {
            // Byte offset 0 of the native structure is not read; copying starts at offset 4 with
            // the mask.
            this.dwMask = (uint)(*((int*)((byte*)cf + 4)));
            this.dwEffects = (uint)(*((int*)((byte*)cf + 8)));
            this.yHeight = *((int*)((byte*)cf + 12));
            this.yOffset = *((int*)((byte*)cf + 16));
            // The native color is an OLE color int, and ColorTranslator.FromOle converts it to a
            // Color.
            this.crTextColor = ColorTranslator.FromOle(*((int*)((byte*)cf + 20)));
            this.bCharSet = *((byte*)cf + 24);
            this.bPitchAndFamily = *((byte*)cf + 25);

            // The face name is read as UTF-16 up to the first zero char, so the native buffer must
            // contain a terminating zero.
            this.strFaceName = new string((char*)((byte*)cf + 26));

            // Returning this lets an instance be filled and used in one expression.
            return this;
        }
    };

  /// <summary>
  /// Summary for CHARFORMAT2W_GC
  /// </summary>

    public class CHARFORMAT2W_GC : CHARFORMATW_GC
  {
      public ushort    wWeight;         // Font weight (LOGFONT value)
      public short     sSpacing;        // Amount to space between letters
      public Color     crBackColor;     // Background color
      public uint      lcid;            // Locale ID
      public uint      dwReserved;      // Reserved. Must be 0
      public short     sStyle;          // Style handle
      public ushort    wKerning;        // Twip size above which to kern char pair
      public byte      bUnderlineType;  // Underline type
      public byte      bAnimation;      // Animated text like marching ants
      public byte      bRevAuthor;      // Revision author index

    // methods
    public unsafe CHARFORMAT2W_GC AssignTo(CHARFORMAT2W* cf)
    {
        // The base call fills the shared leading fields from the same pointer; the fields added by
        // this class are read from byte 92 onward.
        base.AssignTo((_charformatw*)cf);

        //new fields      
        this.wWeight = *((ushort*)((byte*)cf+92));
        this.sSpacing = *((short*)((byte*)cf+94));
        this.crBackColor = ColorTranslator.FromOle(*(int*)((byte*)cf+96));
        this.lcid = (uint)(*(int*)((byte*)cf+100));
        this.dwReserved = (uint)(*(int*)((byte*)cf+104));
        this.sStyle = *((short*)((byte*)cf+108));
        this.wKerning = *((ushort*)((byte*)cf+110));
        this.bUnderlineType = *((byte*)cf+112);
        this.bAnimation = *((byte*)cf+113);
        this.bRevAuthor = *((byte*)cf+114);  

        return this;
    }
  };

  /// <summary>
  /// Summary for PARAFORMAT_GC
  /// </summary>

    public class PARAFORMAT_GC
  {
      public uint     dwMask;         // See PFM_ flags
      public ushort   wNumbering;     // See PFN_ flags
      public ushort   wEffects;       // See PFE_ flags
      public int      dxStartIndent;  // Left indent in twips
      public int      dxRightIndent;  // Right indent
      public int      dxOffset;       // Indent for first line from left indent=dxStartIndent+dxOffset
      public ushort   wAlignment;     // Paragraph alignment

        // See tom::ParagraphStyleConstants
      public short    cTabCount;      // Number of tabs (0 -> no tabs)
      /// <summary>
      /// Always holds 32 slots, whatever cTabCount says.
      /// </summary>
      public int[]    rgxTabs;    // Tab stops

        // methods
        public PARAFORMAT_GC()
        {
            this.rgxTabs = new int[32];
        }

        public unsafe PARAFORMAT_GC(_paraformat* pf)
        {
            this.AssignTo(pf);
        }

        public unsafe PARAFORMAT_GC AssignTo(_paraformat* pf)
        {
            this.dwMask = (uint)(*((int*)((byte*)pf + 4)));
            this.wNumbering = *((ushort*)((byte*)pf + 8));
            this.wEffects = *((ushort*)((byte*)pf + 10));
            this.dxStartIndent = *((int*)((byte*)pf + 12));
            this.dxRightIndent = *((int*)((byte*)pf + 16));
            this.dxOffset = *((int*)((byte*)pf + 20));
            this.wAlignment = *((ushort*)((byte*)pf + 24));
            this.cTabCount = *((short*)((byte*)pf + 26));

            // A fresh array is made on each call, so an array handed out earlier keeps its old
            // values.
            this.rgxTabs = new int[32];
            for(int i=0; i<32; ++i)
            {
                // All 32 slots are copied regardless of cTabCount. Slot 31 sits at byte 28 + 31*4
                // = 152.
                this.rgxTabs[i] = *((int*)((byte*)pf + 28 + i * 4));
            }
            return this;
        }
    };

    unsafe public partial class CMDLTextServices : IMDLTextServices, IDisposable
    {
    /// <summary>
    /// Both pointers refer to 4-byte native cells whose int is zero until an object is stored
    /// there.
    /// </summary>
    private NativeTextServices* serv;
    private NativeTextHost* host;
    private bool m_bRegisteredForDrop;

    public CMDLTextServices()
    {
      this.serv = null;
      this.host = null;
      this.m_bRegisteredForDrop = false;
      // Each cell is allocated with NativeMethods.@new and zeroed, so the zero check after
      // DoCreateTextHost only passes if that call stored a value in the host cell.
      NativeTextServices* newServ = (NativeTextServices*)NativeMethods.@new(4u);
      if (newServ != null)
        *(int*)newServ = 0;
      this.serv = newServ;
      NativeTextHost* newHost = (NativeTextHost*)NativeMethods.@new(4u);
      if (newHost != null)
        *(int*)newHost = 0;
      this.host = newHost;
      DoCreateTextHost();
      // A host cell still holding zero means creation failed, and the constructor throws; the serv
      // cell is not checked here.
      if (*(int*)this.host == 0)
        throw new Exception("Could not create COM object ITextHost");
    }

    /// <summary>
    /// The finalizer runs the same teardown as Dispose(true).
    /// </summary>
    ~CMDLTextServices() => this.DisposeNative();

    private void DisposeNative()
    {
      this.DoDisposeTextServices();
      this.DoDisposeTextHost();
      GC.SuppressFinalize(this);
    }

    /// <summary>
    /// Performs the same steps as DisposeNative: text services are released before the text host,
    /// then finalization is suppressed.
    /// </summary>
    private void FinalizeNative()
    {
      this.DoDisposeTextServices();
      this.DoDisposeTextHost();
      GC.SuppressFinalize(this);
    }

    /// <summary>
    /// Don't call this function in Dispose()/destructor
    /// </summary>
    public virtual void RevokeDragDrop(IntPtr hwnd)
    {
        // The flag is cleared after revoking, so a second call does nothing until the flag is set
        // again.
        if (m_bRegisteredForDrop)
    {
      NativeMethods.RevokeDragDrop(hwnd.ToInt32());
      this.m_bRegisteredForDrop = false;
    }
    }

    public virtual long GetRtfContents([MarshalAs(UnmanagedType.U1)] bool bSelection, [MarshalAs(UnmanagedType.U1)] bool bGetAsUnicode, Stream writeTo)
    {
      // The format word starts at 2, is ORed with 32770 for the selection only, and then with 16
      // for Unicode. Selection plus Unicode gives 2|32770|16 = 32786, while the whole content as
      // ANSI stays 2.
      int baseFormat = 2;
      if (writeTo == null)
        throw new ArgumentException("Invalid argument System::IO::Stream^ writeTo");
      int rangeFormat = !bSelection ? baseFormat | 0 : baseFormat | 32770;
      int uFormat;
      if (bGetAsUnicode)
        uFormat = rangeFormat | 16;
      else
        uFormat = rangeFormat;

      // The count returned by PerformStreamTo is passed back unchanged.
      return this.PerformStreamTo(writeTo, uFormat);
    }

    [return: MarshalAs(UnmanagedType.U1)]
    public virtual bool SetRtfContents(Stream readFrom, [MarshalAs(UnmanagedType.U1)] bool bIsUnicode)
    {
      int baseFormat = 2;
      if (readFrom == null)
        throw new ArgumentException("Invalid argument System::IO::Stream^ readFrom");

    // Unicode input gives 2|18 = 18, otherwise the format stays 2; no selection bit is used when
    // reading.
    int uFormat;
    if (!bIsUnicode)
        uFormat = baseFormat | 0;
    else
        uFormat = baseFormat | 18;

      return this.PerformStreamFrom(readFrom, uFormat);
    }

    public virtual long GetTextContents([MarshalAs(UnmanagedType.U1)] bool bSelection, [MarshalAs(UnmanagedType.U1)] bool bGetAsUnicode, Stream writeTo)
    {
      int baseFormat = 1;
      if (writeTo == null)
        throw new ArgumentException("Invalid argument System::IO::Stream^ writeTo");
      // Uses the same scheme as GetRtfContents with base 1: selection plus Unicode gives
      // 1|32769|16 = 32785.
      int rangeFormat = !bSelection ? baseFormat | 0 : baseFormat | 32769;
      int uFormat;
      if (bGetAsUnicode)
        uFormat = rangeFormat | 16;
      else
        uFormat = rangeFormat;

      return this.PerformStreamTo(writeTo, uFormat);
    }

    [return: MarshalAs(UnmanagedType.U1)]
    public virtual bool SetTextContents(Stream readFrom, [MarshalAs(UnmanagedType.U1)] bool bIsUnicode)
    {
      int baseFormat = 1;
      if (readFrom == null)
        throw new ArgumentException("Invalid argument System::IO::Stream^ readFrom");

    // Unicode input gives 1|17 = 17, plain input stays 1.
    int uFormat;
    if (!bIsUnicode)
        uFormat = baseFormat | 0;
    else
        uFormat = baseFormat | 17;

      return this.PerformStreamFrom(readFrom, uFormat);
    }

    [HandleProcessCorruptedStateExceptions()]
    protected virtual void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing) {
        // The value true comes from Dispose(); either branch ends in the same native teardown.
        if (disposing)
        {
            this.DisposeNative();
        } else {
            this.FinalizeNative();
        }
    }


    /// <summary>
    /// Calls Dispose(true), then suppresses finalization so the finalizer does not repeat the
    /// teardown.
    /// </summary>
    public void Dispose() {
        Dispose(true);
        System.GC.SuppressFinalize(this);
    }
    }

}
