using System;

namespace CALSARIX.Draw.Renderer
{
    /// <summary>How a renderer lays out and sizes its drawing.</summary>
    [Flags]
    public enum RendererType
    {
        Renderer = 0,
        Editor = 1,
        AdjustToDocument = 2,
        FixedSize = 4,
        WIN32 = 8,
    }
}

namespace CALSARIX.Draw.Rendering
{
    /// <summary>Arrow-head bits of CanvasArc (the same bits CanvasCircularArc tests as numbers).</summary>
    public enum ARROW_STYLE { FIRST = 1, LAST = 2, BOTH = 4, CLOSED = 8 }

    /// <summary>Arrow-head bits of CanvasSpline: head at the start, at the end, or both.</summary>
    public enum ArrowHeadPosition { HEAD_TORSO_N = 1, TORSO_N_HEAD = 2, HEAD_N_TORSO = 4 }

    /// <summary>Selection-mark styles, the int values of CanvasObject.SelectMarkStyle.</summary>
    public static class SELECTSTYLE { public const int SELECT_SQUARE = CanvasObject.SELECTMARK_RECTANGLE; }

    /// <summary>RichEdit paragraph alignments (PFA_*).</summary>
    public enum PARAFORMAT_ALIGN { PFA_LEFT = 1, PFA_RIGHT = 2, PFA_CENTER = 3 }
}
