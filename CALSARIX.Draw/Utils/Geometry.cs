namespace CALSARIX.Draw
{
    /// <summary>Shared geometry constants of the drawing.</summary>
    public static class Geometry
    {
        /// <summary>Width in pixels of the band around a line that still picks it (as CanvasObject's own OUTLINE_BORDER_PX).</summary>
        public const float OUTLINE_BORDER_PX = 10.0f;
    }
}
