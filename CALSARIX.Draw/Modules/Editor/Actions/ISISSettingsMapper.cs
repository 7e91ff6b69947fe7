/*
 * Reads a settings file line by line, matches each "$$KEY: value" label in any letter case against
 * a fixed set of keys, and writes the converted value into a DisplayPreferences that starts at
 * defaults. Many settings come in pairs: a value line stores its number in strCurrentValue, and
 * the following units line combines it with a unit through GetConvertedValue, which divides by ten
 * and converts from points to cm or inches. A failure inside a setting's own try falls back to the
 * default and is gathered for one Yes/No prompt. A failure that escapes to the per-line catch is
 * gathered separately and makes the whole import return null with an error message.
 */
using System;
using System.Text;
using System.IO;
using System.Drawing;
using System.Windows.Forms;
using CALSARIX.Draw.Renderer.Preferences;
using CALSARIX.Draw.Renderer.Preferences.TypeEditors;
using System.Globalization;

namespace CALSARIX.Draw.Modules.Editor.Actions
{
    /// <summary>
    /// Maps a legacy settings file into a DisplayPreferences object, one "$$NAME: value" line at a
    /// time.
    /// </summary>
    public class ISISSettingsMapper
    {
        #region Fields
        /// <summary>
        /// Holds the shared instance. The class keeps no other state, since each GetPreference call
        /// builds its own preferences and message buffers, so nothing carries over from one import
        /// to the next.
        /// </summary>
        private static ISISSettingsMapper _ISISSettingsMapper;
        #endregion Fields

        #region Methods
        /// <summary>
        /// Lazily creates a single shared instance; there is no locking, so two threads calling
        /// this at once could each create one.
        /// </summary>
        public static ISISSettingsMapper GetInstance()
        {
            if (_ISISSettingsMapper == null)
            {
                _ISISSettingsMapper = new ISISSettingsMapper();
            }
            return _ISISSettingsMapper;
        }
        /// <summary>
        /// Public entry that only forwards to GetPreference. Callers should test for a null result;
        /// errorMsg is filled only when a line failed outright, so a No answer alone gives null
        /// with an empty errorMsg.
        /// </summary>
        public DisplayPreferences ProcessPreference(string strFileName, out string errorMsg)
        {
            return GetPreference(strFileName, out errorMsg);
        }
        /// <summary>
        /// Returns null when any line threw an error (the text goes to errorMsg) or when the user
        /// answers No to the invalid-settings prompt.
        /// </summary>
        private DisplayPreferences GetPreference(string strFileName, out string errorMsg)
        {
            // Only keys present in the file overwrite this set, so a file with no recognised keys
            // returns an unchanged default set.
            DisplayPreferences varLocalPrefs = new DisplayPreferences();
            // A fresh default set, used as the fallback value whenever a single setting fails to
            // convert.
            DisplayPreferences varGlobalPrefs = new DisplayPreferences();
            errorMsg = string.Empty;
            // sbError collects failures that reject the whole file; sbInValid collects per-setting
            // failures that fall back to defaults after a Yes/No prompt.
            StringBuilder sbError = new StringBuilder();
            StringBuilder sbInValid = new StringBuilder();
            try
            {
                string strLine = string.Empty;
                // Carries a value read on one line over to the following units line, so a value
                // key must come before its units key in the file.
                string strCurrentValue = string.Empty;
                // If the file cannot be opened or read, the exception passes to the empty outer
                // catch, and the method returns the defaults built above with errorMsg still
                // empty.
                using (StreamReader sr = new StreamReader(strFileName))
                {

                    // The reader is disposed when this loop ends, before any prompt is shown. A
                    // line that throws outside its case's own try is recorded in sbError, and
                    // reading continues with the next line.
                    while ((strLine = sr.ReadLine()) != null)
                    {
                        try
                        {
                            string strLblName = string.Empty;
                            string strValue = string.Empty;
                            // Blank lines are skipped, but a line holding only spaces is not, and
                            // it is parsed like any other line.
                            if (!string.IsNullOrEmpty(strLine))
                            {
                                // The label length is the position of the last colon minus two,
                                // which assumes "$$" starts the line and no colon appears in the
                                // value.
                                strLblName = strLine.Substring(strLine.IndexOf("$$") + 2, strLine.LastIndexOf(":") - 2).Trim();
                                // The value starts after the first colon, while the label ends at
                                // the last colon. For "$$FONT: Arial 120 1" the label is
                                // Substring(2, 4), giving "FONT", and the value is "Arial 120 1".
                                // A line with no colon gives a negative length, throws, and is
                                // recorded as a line error.
                                strValue = strLine.Substring(strLine.IndexOf(":") + 1).Trim();
                                // Any label not listed falls through to the empty default and is
                                // ignored without a message.
                                switch (strLblName.ToUpper())
                                {
                                    case "ARROW_LENGTH":
                                        // Only stores the number; the length is set once
                                        // ARROW_LEN_UNITS is read.
                                        strCurrentValue = GetDoubleValue(strValue).ToString(CultureInfo.InvariantCulture);
                                        break;
                                    case "ARROW_LEN_UNITS":
                                        // Unlike the other units keys, this one stores a plain
                                        // double rather than a number tagged with its unit.
                                        try
                                        {
                                            // strLblName is reused here to hold the unit text,
                                            // defaulting to points when empty.
                                            strLblName = string.IsNullOrEmpty(strValue) ? "pt" : strValue;
                                            varLocalPrefs.RxnArrowLength = GetConvertedValue(Convert.ToDouble(strCurrentValue, CultureInfo.InvariantCulture), strLblName);
                                        }
                                        catch (Exception ex)
                                        {
                                            sbInValid.AppendLine(" - " + ex.Message);
                                            // Falls back to a fresh default, not to any value read
                                            // earlier in this file.
                                            varLocalPrefs.RxnArrowLength = varGlobalPrefs.RxnArrowLength;
                                        }
                                        break;

                                    case "STDBONDLEN":
                                        // strCurrentValue is not cleared after a units line uses
                                        // it, so it keeps the most recent value of any pair until
                                        // another value line or a line error replaces it.
                                        strCurrentValue = GetDoubleValue(strValue).ToString(CultureInfo.InvariantCulture);
                                        break;
                                    case "STDBONDLENUNITS":
                                        try
                                        {
                                            // An empty unit keeps the unit the bond length already
                                            // has, which is the default unit unless an earlier
                                            // STDBONDLENUNITS line changed it.
                                            strLblName = string.IsNullOrEmpty(strValue) ? varLocalPrefs.StandardBondLengthWithUnit.UnitString : strValue;
                                            // GetNumberWithUnit passes a bad value on to this
                                            // catch, which falls back to the default.
                                            varLocalPrefs.StandardBondLengthWithUnit = GetNumberWithUnit(strCurrentValue, strLblName);
                                        }
                                        catch (Exception ex)
                                        {
                                            sbInValid.AppendLine(" - " + ex.Message);
                                            varLocalPrefs.StandardBondLengthWithUnit = varGlobalPrefs.StandardBondLengthWithUnit;
                                        }
                                        break;
                                    case "3D_ROTATEANGLE":
                                        // An empty value keeps the current increment; any fraction
                                        // is rounded to an int.
                                        double d3dangleValue = string.IsNullOrEmpty(strValue) ? varLocalPrefs.Rotation3DIncrement : Convert.ToDouble(strValue, CultureInfo.InvariantCulture);
                                        // Convert.ToInt32 rounds halves to the even neighbour, so
                                        // 7.5 becomes 8 and 6.5 becomes 6. This case has no try of
                                        // its own, so a value that will not parse is a line error
                                        // that rejects the whole file.
                                        varLocalPrefs.Rotation3DIncrement = Convert.ToInt32(d3dangleValue);
                                        break;
                                    case "3D_MEASURE":
                                        varLocalPrefs.DisplayMeasuredValueFor3D = GetBooleanValue(strValue);
                                        break;
                                    case "3D_DISTANCEDELTA":
                                        // Empty gives 0 here, whereas the angle and tolerance keys
                                        // keep their current value on empty. A bad number is a
                                        // line error, as it is for the other 3D numeric keys.
                                        varLocalPrefs.DefaultDistanceRangeVal = string.IsNullOrEmpty(strValue) ? 0 : Convert.ToDouble(strValue, CultureInfo.InvariantCulture);
                                        break;
                                    case "3D_DISTDLTAPRCNT":
                                        // The distance value must be read first so the percent
                                        // form can use it; a line without YES leaves
                                        // DefaultDistanceRange unchanged.
                                        if (strValue.ToUpper().Equals("YES"))
                                            varLocalPrefs.DefaultDistanceRange = varLocalPrefs.DefaultDistanceRangeVal + "%";
                                        break;
                                    case "3D_ANGLEDELTA":
                                        varLocalPrefs.DefaultAngleRangeVal = string.IsNullOrEmpty(strValue) ? varLocalPrefs.DefaultAngleRangeVal : Convert.ToDouble(strValue, CultureInfo.InvariantCulture);
                                        break;
                                    case "3D_ANGLDLTAPRCNT":
                                        // The percent text joins the stored number and a percent
                                        // sign, so an angle delta of 5 gives "5%".
                                        if (strValue.ToUpper().Equals("YES"))
                                            varLocalPrefs.DefaultAngleRange = (varLocalPrefs.DefaultAngleRangeVal + "%");
                                        break;
                                    case "3D_TOLERANCE":
                                        // Empty keeps the current tolerance, and a non-numeric
                                        // value is a line error that rejects the file.
                                        varLocalPrefs.DefaultRMSRangeVal = string.IsNullOrEmpty(strValue) ? varLocalPrefs.DefaultRMSRangeVal : Convert.ToDouble(strValue, CultureInfo.InvariantCulture);
                                        break;
                                    case "3D_TOLERPRCNT":
                                        if (strValue.ToUpper().Equals("YES"))
                                            varLocalPrefs.DefaultRMSRange = varLocalPrefs.DefaultRMSRangeVal + "%";
                                        break;
                                    case "3D_EXCLUSIGNORE":
                                        // Uses the usual flag rule, so any non-empty value other
                                        // than NO includes the non-query atoms.
                                        varLocalPrefs.IncludeNonqueryAtoms = GetBooleanValue(strValue);
                                        break;
                                    case "SHOWHYDRLABELS":

                                        // Any unrecognised value, including empty, turns hydrogen
                                        // labels off.
                                        if (strValue.ToUpper().Equals("ONALL"))
                                            varLocalPrefs.HydrogenDisplayMode = HydrogenDisplayMode.All;
                                        else if (strValue.ToUpper().Equals("ONHETANDTERM"))
                                            varLocalPrefs.HydrogenDisplayMode = HydrogenDisplayMode.HeteroOrTerminal;
                                        else if (strValue.ToUpper().Equals("ONHETERO"))
                                            varLocalPrefs.HydrogenDisplayMode = HydrogenDisplayMode.Hetero;
                                        else
                                            varLocalPrefs.HydrogenDisplayMode = HydrogenDisplayMode.Off;
                                        break;
                                    case "HASHSPACING":
                                        // The raw text is kept without parsing, so a bad number
                                        // only fails at HASHSPACUNITS, inside that case's try, and
                                        // falls back to the default spacing.
                                        strCurrentValue = string.IsNullOrEmpty(strValue) ? "0" : strValue;
                                        break;
                                    case "HASHSPACUNITS":
                                        try
                                        {
                                            strLblName = string.IsNullOrEmpty(strValue) ? varLocalPrefs.DashSpacingWithUnit.UnitString : strValue;
                                            // Example: HASHSPACING 50 with HASHSPACUNITS cm gives
                                            // 5 / 28.3464567, rounded to 0.18 cm. A stored "0"
                                            // returns 0 at once in GetConvertedValue.
                                            varLocalPrefs.DashSpacingWithUnit = GetNumberWithUnit(strCurrentValue, strLblName);
                                        }
                                        catch (Exception ex)
                                        {
                                            sbInValid.AppendLine(" - " + ex.Message);
                                            varLocalPrefs.DashSpacingWithUnit = varGlobalPrefs.DashSpacingWithUnit;
                                        }
                                        break;
                                    case "STEREOBONDWIDTH":
                                        strCurrentValue = string.IsNullOrEmpty(strValue) ? "0" : strValue;
                                        break;
                                    case "STBONDWIDTUNITS":
                                        try
                                        {
                                            strLblName = string.IsNullOrEmpty(strValue) ? varLocalPrefs.WedgeWidthWithUnit.UnitString : strValue;
                                            // Uses the same pairing as hash spacing, so the width
                                            // read by STEREOBONDWIDTH is divided by ten and
                                            // converted into the unit named here.
                                            varLocalPrefs.WedgeWidthWithUnit = GetNumberWithUnit(strCurrentValue, strLblName);
                                        }
                                        catch (Exception ex)
                                        {
                                            sbInValid.AppendLine(" - " + ex.Message);
                                            varLocalPrefs.WedgeWidthWithUnit = varGlobalPrefs.WedgeWidthWithUnit;
                                        }
                                        break;
                                    case "SATOMLBLMARGIN":
                                        strCurrentValue = string.IsNullOrEmpty(strValue) ? "0" : strValue;
                                        break;
                                    case "ATOMLBLMRGUNITS":
                                        try
                                        {
                                            strLblName = string.IsNullOrEmpty(strValue) ? varLocalPrefs.TextBorderWithUnit.UnitString : strValue;
                                            // Unlike the other unit settings this builds a
                                            // NumberUnitV2.
                                            varLocalPrefs.TextBorderWithUnit = GetNumberWithUnit2(strCurrentValue, strLblName);
                                        }
                                        catch (Exception ex)
                                        {
                                            sbInValid.AppendLine(" - " + ex.Message);
                                            varLocalPrefs.TextBorderWithUnit = varGlobalPrefs.TextBorderWithUnit;
                                        }
                                        break;
                                    case "BONDSPACING":
                                        try
                                        {
                                            // double.Parse throws on text that is not a number,
                                            // and the catch below turns that into an
                                            // invalid-setting message and the default width.
                                            double dBondSpacing = string.IsNullOrEmpty(strValue) ? 0 : double.Parse(strValue, CultureInfo.InvariantCulture);
                                            // The file stores spacing as a percent, so 50 becomes
                                            // a DoubleBondWidth of 0.5.
                                            dBondSpacing = dBondSpacing / 100;
                                            varLocalPrefs.DoubleBondWidth = dBondSpacing;
                                        }
                                        catch (Exception ex)
                                        {
                                            sbInValid.AppendLine(" - " + ex.Message);
                                            varLocalPrefs.DoubleBondWidth = varGlobalPrefs.DoubleBondWidth;
                                        }
                                        break;
                                    case "THICKNESS":
                                        // An empty value is stored as "0", which GetConvertedValue
                                        // returns as 0, so the thickness becomes zero in the units
                                        // named on the next line.
                                        strCurrentValue = string.IsNullOrEmpty(strValue) ? "0" : strValue;
                                        break;
                                    case "THICKNESSUNITS":
                                        try
                                        {
                                            strLblName = string.IsNullOrEmpty(strValue) ? varLocalPrefs.BondLineThicknessWithUnit.UnitString : strValue;
                                            varLocalPrefs.BondLineThicknessWithUnit = GetNumberWithUnit(strCurrentValue, strLblName);
                                        }
                                        catch (Exception ex)
                                        {
                                            sbInValid.AppendLine(" - " + ex.Message);
                                            varLocalPrefs.BondLineThicknessWithUnit = varGlobalPrefs.BondLineThicknessWithUnit;
                                        }
                                        break;
                                    case "SHOWSEQBONDS":
                                        varLocalPrefs.ShowSequenceBond = GetBooleanValue(strValue);
                                        break;
                                    case "SHOWLEAVINGGRPS":
                                        // One flag drives both the terminal group display and the
                                        // cysteine sulfur display, so they are always switched on
                                        // or off together.
                                        if (GetBooleanValue(strValue))
                                        {
                                            varLocalPrefs.DisplayTerminalGroup = InternalTerminalGroupDisplay.ShortForm;
                                            varLocalPrefs.DisplaySulfurInCysSequence = true;
                                        }
                                        else
                                        {
                                            varLocalPrefs.DisplayTerminalGroup = InternalTerminalGroupDisplay.Off;
                                            varLocalPrefs.DisplaySulfurInCysSequence = false;
                                        }
                                        break;
                                    case "SEQLINELEN":
                                        try
                                        {
                                            varLocalPrefs.SequenceGroupWrapSize = GetIntValue(strValue);
                                        }
                                        catch (Exception ex)
                                        {
                                            sbInValid.AppendLine(" - " + ex.Message);
                                            varLocalPrefs.SequenceGroupWrapSize = varGlobalPrefs.SequenceGroupWrapSize;
                                        }
                                        break;
                                    case "SEQBLOCKSIZE":
                                        try
                                        {
                                            varLocalPrefs.SequenceGroupBlockSize = GetIntValue(strValue);
                                        }
                                        catch (Exception ex)
                                        {
                                            sbInValid.AppendLine(" - " + ex.Message);
                                            varLocalPrefs.SequenceGroupBlockSize = varGlobalPrefs.SequenceGroupBlockSize;
                                        }
                                        break;
                                    case "SEQRESSPACE":
                                        try
                                        {
                                            // Receives the whole raw line, not the parsed value,
                                            // because the number and unit are split out of it by
                                            // spaces.
                                            varLocalPrefs.SequenceSpacingWithUnit = GetSequeceSpaceValue(varLocalPrefs.SequenceSpacingWithUnit, strLine);

                                        }
                                        catch (Exception ex)
                                        {
                                            sbInValid.AppendLine("- " + ex.Message);
                                            varLocalPrefs.SequenceSpacingWithUnit = varGlobalPrefs.SequenceSpacingWithUnit;
                                        }
                                        break;
                                    case "SEQBLOCKSPACE":
                                        try
                                        {
                                            // Each sequence spacing key takes its number and unit
                                            // straight from the raw line, without the
                                            // divide-by-ten that the paired settings use.
                                            varLocalPrefs.SequenceBlockSpacingWithUnit = GetSequeceSpaceValue(varLocalPrefs.SequenceBlockSpacingWithUnit, strLine);
                                        }
                                        catch (Exception ex)
                                        {
                                            sbInValid.AppendLine("- " + ex.Message);
                                            varLocalPrefs.SequenceBlockSpacingWithUnit = varGlobalPrefs.SequenceBlockSpacingWithUnit;
                                        }
                                        break;
                                    case "SEQLINESPACE":
                                        try
                                        {
                                            varLocalPrefs.SequenceLineSpacingWithUnit = GetSequeceSpaceValue(varLocalPrefs.SequenceLineSpacingWithUnit, strLine);

                                        }
                                        catch (Exception ex)
                                        {
                                            sbInValid.AppendLine("- " + ex.Message);
                                            varLocalPrefs.SequenceLineSpacingWithUnit = varGlobalPrefs.SequenceLineSpacingWithUnit;
                                        }
                                        break;
                                    case "FONT":
                                        // One font is shared by the text control, chemical labels
                                        // and configuration labels.
                                        Font font = GetFont(strValue);
                                        // If GetFont throws, these assignments are skipped and the
                                        // exception becomes a line error that rejects the whole
                                        // file.
                                        varLocalPrefs.TextControlInitialFont = font;
                                        varLocalPrefs.ChemLabelFont = font;
                                        varLocalPrefs.ConfigLabelFont = font;
                                        break;
                                    case "ABBREVTEMPLATE":
                                        // Empty or NO gives the expanded view; any other value
                                        // collapses abbreviations.
                                        varLocalPrefs.TypeInAbbreviationInitialDisplay = string.IsNullOrEmpty(strValue) || strValue.ToUpper().Equals("NO") ? AbbreviationDisplayMode.Expanded : AbbreviationDisplayMode.Abbreviated;
                                        break;
                                    case "FUSEPROMPT":
                                        varLocalPrefs.PromptOnFuse = GetBooleanValue(strValue);
                                        break;
                                    case "SHOWSTARATOMS":
                                        varLocalPrefs.DisplayStarAtom = string.IsNullOrEmpty(strValue) || strValue.ToUpper().Equals("NO") ? StarAtomDisplayMode.ZigZag : StarAtomDisplayMode.Star;
                                        // Both star-atom settings follow the same YES/NO test, so
                                        // they are always on or off together.
                                        varLocalPrefs.AutomaticallyAddStarAtoms = GetBooleanValue(strValue);
                                        break;
                                    case "VALENCECHECK":
                                        varLocalPrefs.PromptInvalidValence = GetBooleanValue(strValue);
                                        break;
                                    default:
                                        break;
                                }
                            }
                        }
                        catch (Exception ex)
                        {
                            // Every exception not caught inside its case lands here, including
                            // label-parsing failures, 3D numeric parse errors and font errors.
                            sbError.AppendLine(" - " + ex.Message);
                            // Drops a pending value so that a failed value line is not paired with
                            // the next units line.
                            strCurrentValue = string.Empty;
                        }
                    }

                }
                // Runs only after the whole file has been read, so every invalid setting is listed
                // in a single prompt.
                if (sbInValid != null && sbInValid.Length > 0)
                {
                    sbInValid.AppendLine();
                    // The question is appended after the collected messages, so the messages
                    // appear above it, as its wording expects.
                    sbInValid.AppendLine("Above are the invalid settings/preferences , which will set to OBTAVIKDraw default values. Do you want to continue (Y/N)?");
                    sbInValid.AppendLine(" Y - Will import settings/preferences into OBTAVIKDraw.");
                    sbInValid.AppendLine(" N - Load valid settings/preference, and try again !!");
                    sbInValid.AppendLine();
                    // Answering No discards every imported setting, not only the invalid ones.
                    if (MessageBox.Show(sbInValid.ToString(), "Load Preferences", MessageBoxButtons.YesNo, MessageBoxIcon.Asterisk) == DialogResult.No)
                    {
                        // A Yes answer keeps the defaults substituted for the invalid settings
                        // along with every valid setting.
                        varLocalPrefs = null;
                    }
                }
            }
            catch
            {

            }
            // Line errors take precedence: even after the user accepted the invalid settings, the
            // result is cleared and errorMsg is filled.
            if (sbError != null && sbError.Length > 0)
            {
                sbError.AppendLine();
                sbError.AppendLine("Above are the Error(s) occured while loading cfg file into OBTAVIKDraw, load cfg file with valid Settings/Preferences !!");
                // errorMsg carries only the line errors; the invalid-setting messages are shown in
                // the prompt and are never returned.
                errorMsg = sbError.ToString();
                varLocalPrefs = null;
            }
            // Null means a line error or a No answer; otherwise every recognised setting from the
            // file has been applied.
            return varLocalPrefs;
        }
        /// <summary>
        /// Builds a NumberUnitV2 instead of a NumberUnit, but otherwise works the same way. The
        /// catch only rethrows, so a value that will not convert reaches the caller's catch, which
        /// applies the default.
        /// </summary>
        private NumberUnitV2 GetNumberWithUnit2(string strCurrentValue, string strUnits)
        {
            NumberUnitV2 varNumberUnit = null;
            try
            {
                // The value is scaled with the same /10 and unit conversion as the arrow length
                // before being tagged with its unit.
                varNumberUnit = new NumberUnitV2(GetConvertedValue(Convert.ToDouble(strCurrentValue, CultureInfo.InvariantCulture), strUnits), GetUnits(strUnits));
            }
            catch
            { throw; }
            return varNumberUnit;
        }
        /// <summary>
        /// Turns the stored value text and a unit name into a NumberUnit. GetConvertedValue divides
        /// the number by ten and converts it, and GetUnits supplies the unit enum. For example,
        /// "720" with "inches" gives 72 / 72, which is 1 inch. Empty text throws a FormatException
        /// to the caller.
        /// </summary>
        private NumberUnit GetNumberWithUnit(string strCurrentValue, string strUnits)
        {
            NumberUnit varNumberUnit = null;
            try
            {
                varNumberUnit = new NumberUnit(GetConvertedValue(Convert.ToDouble(strCurrentValue, CultureInfo.InvariantCulture), strUnits), GetUnits(strUnits));
            }
            catch
            { throw; }
            return varNumberUnit;
        }
        /// <summary>
        /// Expects a line like "$$KEY: 12 cm"; fewer than three space-separated parts throws to the
        /// caller.
        /// </summary>
        private NumberUnit GetSequeceSpaceValue(NumberUnit defaultValue, string strLine)
        {
            NumberUnit varNumberUnit = new NumberUnit();
            try
            {
                string[] strArray = strLine.Split(new char[] { ' ' });
                string strValue = strArray[1] != null ? strArray[1].ToString() : "0";
                string strUnits = strArray[2] != null ? strArray[2].ToString() : "Pt";
                // The unit name goes through GetUnits, so an unknown unit such as "mm" becomes
                // centimetres.
                varNumberUnit = new NumberUnit(Convert.ToDouble(strValue, CultureInfo.InvariantCulture), GetUnits(strUnits));
            }
            catch
            {
                throw;
            }
            return varNumberUnit;
        }
        /// <summary>
        /// Empty or unparsable text gives 0, so a bad entry sets the size to 0 rather than reaching
        /// the caller's catch.
        /// </summary>
        private int GetIntValue(string strValue)
        {
            int iVal = 0;
            try
            {
                // Convert.ToInt32 parses with the current culture and needs a whole number, so
                // "12.5" throws here and gives 0.
                iVal = string.IsNullOrEmpty(strValue) ? 0 : Convert.ToInt32(strValue);
            }
            catch { }
            return iVal;
        }
        private double GetDoubleValue(string strValue)
        {
            // Used by ARROW_LENGTH and STDBONDLEN. The caller formats the result with the
            // invariant culture, so the units line can parse it back the same way.
            double dVal = 0;
            try
            {
                // Any parse failure yields 0.
                dVal = string.IsNullOrEmpty(strValue) || Convert.ToDouble(strValue, CultureInfo.InvariantCulture) == 0 ? 0 : Convert.ToDouble(strValue, CultureInfo.InvariantCulture);
            }
            catch { }
            return dVal;
        }
        /// <summary>
        /// Converts a number into points, the reverse of GetConvertedValue's direction, and without
        /// its divide-by-ten.
        /// </summary>
        private double GetValueinPoints(string strSpaceValue, string strSpaceUnits)
        {
            if (string.IsNullOrEmpty(strSpaceValue))
                return 0;

            // Unlike GetDoubleValue, this has no catch, so text that is not a number throws to the
            // caller.
            if (Convert.ToDouble(strSpaceValue, CultureInfo.InvariantCulture) == 0)
                return 0;
            double dVal = Convert.ToDouble(strSpaceValue, CultureInfo.InvariantCulture);
            // 1 cm is 28.3464567 points and 1 inch is 72 points; for example, 2 cm becomes 56.69.
            // Other units are returned unchanged.
            if (strSpaceUnits.ToUpper().Equals("CM"))
            {
                /* 
                 * Draw 6 - DISPLAY_UNITS_PER_CM = 28.3464567;
                   Schema - 10 pix = 1 cm and 72 pix = 1 inch. one cm = 0.3937007874 inches
               */

                dVal = Math.Round((dVal * 28.3464567), 2);

            }
            else if (strSpaceUnits.ToUpper().Equals("INCHES"))
            {
                dVal = Math.Round((dVal * 72), 2);
            }
            return dVal;
        }
        /// <summary>
        /// Divides by 10 and then converts from points into the given unit; for example, 567 with
        /// "cm" gives 56.7 / 28.3464567, which rounds to 2.
        /// </summary>
        private double GetConvertedValue(double newVal, string strUnits)
        {
            // Zero returns at once, before the unit text is examined.
            if (newVal == 0)
                return 0;

            double initVal = 0;
            try
            {
                // Every value is divided by ten first, whatever the unit. For points or an
                // unrecognised unit, that quotient is the result, so 120 with "pt" gives 12.
                initVal = newVal / 10;
                if (strUnits.ToUpper().Equals("CM"))
                {
                    /* 
                     * Draw 6 - DISPLAY_UNITS_PER_CM = 28.3464567;
                       Schema - 10 pix = 1 cm and 72 pix = 1 inch. one cm = 0.3937007874 inches
                   */

                    initVal = Math.Round((initVal / 28.3464567), 2);

                }
                else if (strUnits.ToUpper().Equals("INCHES"))
                {
                    initVal = Math.Round((initVal / 72.0), 2);
                }
                // Has no effect; the value is returned unchanged.
                initVal = initVal == 0 ? 0 : initVal;
            }
            catch { }
            // If strUnits is null, ToUpper throws and the empty catch returns the value already
            // divided by ten, without unit conversion.
            return initVal;
        }
        /// <summary>
        /// Any non-empty value other than NO, in any case, counts as true.
        /// </summary>
        private bool GetBooleanValue(string strValue)
        {
            // The test ignores case, so "no" and "No" are false, while "YES", "1" and "OFF" are
            // all true.
            if (!string.IsNullOrEmpty(strValue) && !strValue.ToUpper().Equals("NO"))
                return true;
            return false;
        }
        /// <summary>
        /// Unknown or null unit text falls back to centimetres.
        /// </summary>
        private Units GetUnits(string strUnits)
        {
            try
            {
                // Matching ignores case but needs the exact words, so "Inches" maps to inches
                // while "in" or "inch" fall back to centimetres.
                if (strUnits.ToUpper().Equals("CM"))
                    return Units.Cm;
                else if (strUnits.ToUpper().Equals("INCHES"))
                    return Units.Inch;
                else if (strUnits.ToUpper().Equals("PT"))
                    return Units.Point;
            }
            catch { }
            return Units.Cm;
        }
        /// <summary>
        /// Expects a space-separated "name size style" form with size in tenths of a point; for
        /// example, "Arial 120 1" gives bold 12pt Arial. A name may contain spaces; the last two
        /// parts are then taken as size and style.
        /// </summary>
        private Font GetFont(string strValue)
        {
            // This starting font is replaced on every path through the switch below.
            Font font = new Font("Arial", 12);
            string[] strArray = strValue.Split(new char[] { ' ' });
            // Math.Max keeps iCount at least 3, so the last two positions are read as size and
            // style. Example: a quoted Times New Roman followed by 100 and 2 splits into five
            // parts; the name is the first three parts joined, the size is 10 and the style is
            // italic.
            int iCount = Math.Max(strArray.Length, 3);
            string strAttribFont = strArray[0] != null ? string.Join(" ", strArray, 0, iCount - 2) : "Arial";
            string strSize = strArray[iCount - 2] != null ? strArray[iCount - 2].ToString() : "12.0";
            // The style value is a bit mask: 1 bold, 2 italic, 4 underline. Values outside 0 to 7
            // give a plain font.
            int iNormal = int.Parse(strArray[iCount - 1] != null ? strArray[iCount - 1].ToString() : "0");
            // The size uses the invariant culture, but the style on the line above uses int.Parse
            // with the current culture, and a failure in either throws to the caller.
            float fSize = float.Parse(strSize, System.Globalization.CultureInfo.InvariantCulture.NumberFormat);
            // Sizes are stored in tenths of a point. A stored 0 gives size 0, which the Font
            // constructor rejects with an ArgumentException.
            fSize = fSize / 10;
            // Quote characters become spaces and the trim drops those at the ends, so a quoted
            // name loses its quotes.
            strAttribFont = strAttribFont.Replace('\"', ' ').Trim();
            strAttribFont = strAttribFont.Replace("\"", "").Trim();
            switch (iNormal)
            {
                case 0:
                    // The two-argument constructor measures the size in points.
                    font = new Font(strAttribFont, fSize);
                    break;
                case 1:
                    font = new Font(strAttribFont, fSize, FontStyle.Bold);
                    break;
                case 2:
                    font = new Font(strAttribFont, fSize, FontStyle.Italic);
                    break;
                case 3:
                    font = new Font(strAttribFont, fSize, FontStyle.Bold | FontStyle.Italic);
                    break;
                case 4:
                    font = new Font(strAttribFont, fSize, FontStyle.Underline);
                    break;
                case 5:
                    font = new Font(strAttribFont, fSize, FontStyle.Bold | FontStyle.Underline);
                    break;
                case 6:
                    font = new Font(strAttribFont, fSize, FontStyle.Italic | FontStyle.Underline);
                    break;
                case 7:
                    font = new Font(strAttribFont, fSize, FontStyle.Bold | FontStyle.Italic | FontStyle.Underline);
                    break;
                default:
                    // Styles outside 0 to 7, negative ones included, get the same plain font as
                    // style 0.
                    font = new Font(strAttribFont, fSize);
                    break;
            }
            return font;
        }
        #endregion Methods
    }
}
