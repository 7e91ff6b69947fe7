/*
 * Exposes the com.rallebex.csinline.CSInline library through static wrapper methods, plus bit-flag
 * constants for use with its inline-struct flag setter.
 */
using System;

namespace rallebex.mt.csinline
{
    /// <summary>
    /// Static facade: each method forwards unchanged to com.rallebex.csinline.CSInline, so behavior
    /// on null or malformed input is whatever that class does.
    /// </summary>
    public class CSInline
    {
        /// <summary>
        /// Each flag is a single bit, meant to be combined with OR; for example, NO_PRINTING |
        /// NO_SAVING gives 0x0003, and NONE (0) sets no bits. These are static readonly fields
        /// rather than const, so their values are read at run time.
        /// </summary>
        public static readonly int CSINLINE_STRUCT_FLAGS_NONE            = 0x0000;
        public static readonly int CSINLINE_STRUCT_FLAGS_NO_PRINTING     = 0x0001;
        public static readonly int CSINLINE_STRUCT_FLAGS_NO_SAVING       = 0x0002;
        public static readonly int CSINLINE_STRUCT_FLAGS_CHIME_VIEWING_OK = 0x0080;

        public static void setVerbose(Boolean b)
        {
            com.rallebex.csinline.CSInline.SetVerbose(b);
        }

        public static void csSetRandomSeed(long seed)
        {
            com.rallebex.csinline.CSInline.csSetRandomSeed(seed);
        }

        /// <summary>
        /// Takes a long but passes an int, so the cast narrows the mask to 32 bits; every constant
        /// above fits well within that range.
        /// </summary>
        public static void csSetInlineStructFlags(long flags)
        {
            com.rallebex.csinline.CSInline.csSetInlineStructFlags((int) flags);
        }

        public static String csDecodeLicenseKey(String pLicenseKey)
        {
            return com.rallebex.csinline.CSInline.csDecodeLicenseKey(pLicenseKey);
        }

        public static String csDecodeChimeString(String pChimeString)
        {
            return com.rallebex.csinline.CSInline.csDecodeChimeString(pChimeString);
        }

        public static String csEncodeChimeString(String molfileStr)
        {
            return com.rallebex.csinline.CSInline.csEncodeChimeString(molfileStr);
        }
    } // class CSInline
} // namespace rallebex.mt.csinline
