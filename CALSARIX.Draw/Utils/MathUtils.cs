namespace CALSARIX.Draw.Utils
{
    /// <summary>Math constants the graphics use.</summary>
    public static class MathUtils
    {
        public const float PI = (float)System.Math.PI;
    }
}
