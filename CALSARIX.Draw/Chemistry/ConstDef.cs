namespace CALSARIX.Draw.Chemistry
{
    /// <summary>Names used in the model: S-group types and element symbols.</summary>
    public static class ConstDef
    {
        public const string SGP_DAT = Sgroup.TYPE_DATA;
        public const string SGP_SUP = Sgroup.TYPE_ABBREV;
        public const string SYM_C = "C";
    }
}
