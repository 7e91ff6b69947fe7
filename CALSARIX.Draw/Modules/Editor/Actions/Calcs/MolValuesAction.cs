/*
 * Drives the molecule calculator dialog. ActionPerformed turns the current selection, or the whole
 * molecule when nothing is selected, into a molfile string and passes it to four CaldaDexAPIIO
 * getters for formula weight, exact mass, formula and composition. Each getter stores its text
 * result in a shared string field. UpdateDialog then walks the configured widget names, writes
 * those fields into labels and a rich text box, and ticks each checkbox only when its calculation
 * succeeded and the saved user choice allows it. CommandPerformed handles later dialog events:
 * checkbox toggles, combo box changes that recompute weight or mass from the last processed
 * molfile, and a paste command that builds RTF from the ticked values, so those commands depend on
 * an earlier ActionPerformed.
 */
using CALSARIX.Draw.Chemistry;
using CALSARIX.Draw.Chemistry.IO;
using CALSARIX.Draw.Modules.Editor.Tools;
using CALSARIX.Draw.Nodes;
using CALSARIX.Draw.Rendering;
using CALSARIX.Draw.Utils;
using System;
using System.Collections;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Imaging;
using System.Text;
using System.Text.RegularExpressions;
using System.Windows.Forms;

namespace CALSARIX.Draw.Modules.Editor.Actions.Calcs {
    /// <summary>
    /// The attribute only hides the class from editor code completion and browsing; it has no
    /// effect at run time.
    /// </summary>
    [EditorBrowsable(EditorBrowsableState.Never)]
    public class MolValuesAction : ChemistryAction {
        /// <summary>
        /// Command strings compared with Widget.Command in UpdateDialog, CommandPerformed and
        /// UpdateWeightResultInDialog, so they must match the command values given to the widgets
        /// in the configuration.
        /// </summary>
        public const string MOLWEIGHT = "weight";
        public const string MOLWEIGHT_LABEL = "Formula Weight";
        public const string MOLEXACTMASS = "exactmass";
        public const string MOLEXACTMASS_LABEL = "Exact Mass";
        public const string MOLFORMULA = "formula";
        public const string MOLFORMULA_LABEL = "Formula";
        public const string MOLCOMPOSITION = "composition";
        public const string MOLCOMPOSITION_LABEL = "Composition";
        public const string MOLWEIGHTCHECK = "weightcheck";
        public const string MOLEXACTMASSCHECK = "exactmasscheck";
        public const string MOLFORMULACHECK = "formulacheck";
        public const string MOLCOMPOSITIONCHECK = "compositioncheck";
        public const string COMBOCHANGEDEM = "customcomboboxvaluechangedEM";
        public const string COMBOCHANGEDFW = "customcomboboxvaluechangedFW";
        public const string ERROR = "error";
        public const string PASTE = "paste";
        public const string OK = "ok";
        /// <summary>
        /// Prefix removed from combo box items before the first remaining character is read as a
        /// decimal count, e.g. "Up to 3" becomes "3".
        /// </summary>
        const string uptostring = "Up to ";

        /// <summary>
        /// Per-value flags deciding what the paste command includes, indexed 0 weight, 1 exact
        /// mass, 2 formula, 3 composition; UpdateDialog sets each from success and choice, and a
        /// checkbox toggle overwrites it directly.
        /// </summary>
        [CleanupHint(CleanupHint.Hint.NoChange)]
        bool[]
            checkBoxVals = { true, true, true, true };
        /// <summary>
        /// Saved user preference for each checkbox, same index order; reloaded from user keys on
        /// every ActionPerformed, and a missing key counts as true.
        /// </summary>
        [CleanupHint(CleanupHint.Hint.NoChange)]
        bool[] checkBoxChoices = { true, true, true, true };
        /// <summary>
        /// Checkbox captions captured by UpdateDialog and used as line labels in the pasted text;
        /// they stay empty until UpdateDialog has run once.
        /// </summary>
        [CleanupHint(CleanupHint.Hint.NoChange)]
        string[] checkBoxNames = { string.Empty, string.Empty, string.Empty, string.Empty };

        /// <summary>
        /// Widget attribute names read by the constructor; the script attribute is only read when
        /// the weights attribute says custom.
        /// </summary>
        private const string TAG_WEIGHTS = "weights";
        private const string TAG_WEIGHTSSCRIPT = "weightsscript";
        private const string ALL_ISOTOPES = "all isotopes";
        private const string COMMON_ISOTOPES = "common isotopes";
        private const string CUSTOM = "custom";
        int _decimalPlacesEM = 2; // default to 2 decimal place for exact mass calculations
        /// <summary>
        /// With _fullEM false the exact mass is rounded to _decimalPlacesEM; formula weight starts
        /// in full mode, so _decimalPlacesFW only applies once a combo box selects a digit.
        /// </summary>
        private bool _fullEM = false;
        bool _fullFW = true;
        int _decimalPlacesFW = 2; // default to 2 decimal place for formula weight calculations
        const string DECIMALPACESKEYNAME = "CalculatorFormulaDecimalPlaces";
        /// <summary>
        /// Text compared with a calculator result to turn a reported success into a failure.
        /// </summary>
        private const string strNotAvailable = "Not available";
        /// <summary>
        /// Result strings written by the four getters and read by UpdateDialog,
        /// UpdateWeightResultInDialog and the paste command; after a failure they hold the mapped
        /// error text instead of a value.
        /// </summary>
        string weight = string.Empty;
        string exactmass = string.Empty;
        string formula = string.Empty;
        string composition = string.Empty;
        /// <summary>
        /// Cleared on each ActionPerformed; the ERROR label is shown only while this is non-empty.
        /// </summary>
        string errorString = string.Empty;
        private string stringAllWeights;
        private string WeightsScriptField;
        /// <summary>
        /// Molfile string of the last successful weight calculation; each getter falls back on it
        /// when given a null or empty string, which is how combo box changes recompute without a
        /// structure.
        /// </summary>
        private string _LastProcessedMolString = string.Empty;

        /// <summary>
        /// User key names under which the four checkbox choices are stored as "true" or "false".
        /// </summary>
        const string WeightKey = "MolValuesAction.WeightCheck";
        const string ExactMassKey = "MolValuesAction.ExactMassCheck";
        const string CompositionKey = "MolValuesAction.CompositionCheck";
        const string FormulaKey = "MolValuesAction.FormulaCheck";
        /// <summary>
        /// Registers the dialog widget names and reads the weights settings from the widget that
        /// defines this action.
        /// </summary>
        public MolValuesAction(GenericEditorModule editor, Widget w)
            : base(editor, w) {

            // Order matters: UpdateDialog handles the widgets in this order and stops at the first
            // missing one, and the weight label is listed before the exact mass label, which
            // UpdateWeightResultInDialog relies on before it returns.
            string[] a = {
              MOLWEIGHT, MOLEXACTMASS, MOLFORMULA, MOLCOMPOSITION, ERROR, MOLWEIGHTCHECK,
              MOLEXACTMASSCHECK, MOLFORMULACHECK, MOLCOMPOSITIONCHECK, COMBOCHANGEDEM, COMBOCHANGEDFW
            };
            UpdateableCmds = a;
            stringAllWeights = w.GetAttributeValue(TAG_WEIGHTS);
            // Case-insensitive match; a missing attribute (null) compares below "custom", so no
            // script is read.
            if (string.Compare(stringAllWeights, CUSTOM, true) == 0) {
                WeightsScriptField = w.GetAttributeValue(TAG_WEIGHTSSCRIPT);
            }
        }

        // if the given string starts with "error: ", remove that bit and prepend "Calculator failed: "
        private string MapErrors(string s) {
            // Example: "error: no atoms " becomes "Calculator failed: no atoms"; null or any other
            // text is returned as given.
            string e = "error: ";
            if (s != null && s.StartsWith(e)) {
                s = s.Substring(e.Length, s.Length - e.Length).Trim();
                s = "Calculator failed: " + s;
            }
            return s;
        }

        // returns true for success
        protected bool GetMolecularWeight(string molString) {
            // Starts false so an exception from either calculator call, caught below, leaves the
            // method reporting failure.
            bool retVal = false;
            // A null or empty input reuses the last processed molfile when there is one; with
            // none, the empty string goes to the calculator as is.
            if (string.IsNullOrEmpty(molString) && !string.IsNullOrEmpty(_LastProcessedMolString))
            {
                molString = _LastProcessedMolString;
            }
            // Full mode calls the overload without a decimal count; otherwise the result is
            // rounded to _decimalPlacesFW places.
            if (_fullFW) {
                try {
                    retVal = CaldaDexAPIIO.GetMolecularWeight(molString, out weight);
                }
                catch {
                }
            }
            else {
                try {
                    retVal = CaldaDexAPIIO.GetMolecularWeight(molString, _decimalPlacesFW, out weight);
                }
                catch {
                }
            }
            // A "Not available" answer is turned into a failure, but this block still localizes it
            // and stores molString as the last processed structure.
            if (retVal) {
                if (weight.Equals(strNotAvailable)) {
                    weight = strNotAvailable;
                    retVal = false;
                }
                weight = LocalizeNumber(weight);
                // The only place the fallback molfile is recorded, so exact mass, formula and
                // composition recomputations share the structure of the last successful weight
                // call.
                _LastProcessedMolString = molString;
            }

            // Failure text, including the calculator's error output, is rewritten for display by
            // MapErrors.
            if (!retVal) {
                weight = MapErrors(weight);
            }
            return retVal;
        }

        /// <summary>
        /// Replaces every '.' with the current culture's decimal separator, e.g. "180.16" becomes
        /// "180,16" under a culture that uses a comma; v must not be null, and every dot in
        /// multi-number text is changed.
        /// </summary>
        internal static string LocalizeNumber(string v) {

            string sep = System.Threading.Thread.CurrentThread.CurrentCulture.NumberFormat.NumberDecimalSeparator;
            if (!".".Equals(sep)) {
                v = v.Replace(".", sep);
            }
            return v;
        }
        // returns true for success
        protected bool GetMolecularMass(string molString) {
            // Same fallback as the weight getter; this method has no try block, so an exception
            // from the calculator reaches the caller.
            if (string.IsNullOrEmpty(molString) && !string.IsNullOrEmpty(_LastProcessedMolString))
            {
                molString = _LastProcessedMolString;
            }
            bool retVal;
            // Full mode keeps the calculator's own precision; otherwise the result is rounded to
            // _decimalPlacesEM places.
            if (_fullEM) {
                retVal = CaldaDexAPIIO.GetMolecularMass(molString, out exactmass);
            }
            else {
                retVal = CaldaDexAPIIO.GetMolecularMass(molString, _decimalPlacesEM, out exactmass);
            }
            if (retVal) {
                // "Not available" becomes a failure and, unlike the weight path, is not passed
                // through LocalizeNumber.
                if (exactmass.Equals(strNotAvailable)) {
                    exactmass = strNotAvailable;
                    retVal = false;
                }
                else {
                    exactmass = LocalizeNumber(exactmass);
                }
            }
            if (!retVal) {
                exactmass = MapErrors(exactmass);
            }
            return retVal;
        }

        // returns true for success
        protected bool GetMolecularFormula(string molString) {
            // Same fallback to the last processed molfile as the other getters.
            if (string.IsNullOrEmpty(molString) && !string.IsNullOrEmpty(_LastProcessedMolString))
            {
                molString = _LastProcessedMolString;
            }
            bool retVal =
              CaldaDexAPIIO.GetMolecularFormula(molString, out formula);
            if (retVal) {
                // On success the space-separated formula is rewritten with RTF subscript control
                // words for display and paste.
                formula = ConvertToRTFFormat(formula);
            }
            if (!retVal) {
                formula = MapErrors(formula);
            }
            return retVal;

        }

        /// <summary>
        /// Splits the formula on spaces and rebuilds it without them. Worked example: "C6 H12 O6"
        /// gives "C\sub 6\nosupersub H\sub 12\nosupersub O\sub 6\nosupersub ". A token that is a
        /// whole integer, such as "2", is copied unchanged. A token without digits, such as "Cl",
        /// gets only "\nosupersub ". Null or empty input is returned unchanged.
        /// </summary>
        internal static string ConvertToRTFFormat(string formula) {
            if (!string.IsNullOrEmpty(formula)) {
                string convertedFormula = string.Empty;
                string[] formulaElements = formula.Split(' ');
                int totalIndex = 0;
                int tempDigit = 0;
                foreach (string tempString in formulaElements) {
                    if (Int32.TryParse(tempString, out tempDigit)) {
                        convertedFormula = convertedFormula + tempString;
                        // totalIndex follows the foreach position, so formulaElements[totalIndex]
                        // is the current token.
                        totalIndex = totalIndex + 1;
                    }
                    else {
                        // Takes the first run of digits; Replace then wraps every occurrence of
                        // that run in the token.
                        string digit = Regex.Match(tempString, @"\d+").Value;
                        if (!string.IsNullOrEmpty(digit)) {
                            convertedFormula = convertedFormula + formulaElements[totalIndex].Replace(digit, "\\sub " + digit + "\\nosupersub ");
                        }
                        else {
                            convertedFormula = convertedFormula + formulaElements[totalIndex] + "\\nosupersub ";
                        }
                        totalIndex = totalIndex + 1;
                    }
                }
                formula = convertedFormula;
            }
            return formula;
        }

        // returns true for success
        protected bool GetMolecularComposition(string molString) {
            // Same fallback to the last processed molfile as the other getters.
            if (string.IsNullOrEmpty(molString) && !string.IsNullOrEmpty(_LastProcessedMolString))
            {
                molString = _LastProcessedMolString;
            }
            bool retVal = CaldaDexAPIIO.GetMolecularComposition(molString, out composition);
            if (retVal) {
                // Localizes every number in the composition text; UpdateDialog later parses those
                // numbers with the current culture, so both steps use the same separator.
                composition = LocalizeNumber(composition);
            }
            else {
                composition = MapErrors(composition);
            }
            return retVal;
        }

        // add exact weights
        // Used to parse the "XX.XX(X)"-field
        protected string AddWeight(string before, double addTo) {
            // Example: before "12.011(5)" with addTo 1 splits into "12.011", "5" and "", and gives
            // "13.011(5)" (formatted in the current culture). The number is parsed with the
            // invariant culture. If parsing fails, the stack trace goes to the console and before
            // is returned unchanged.
            string retVal = before;
            string[] splitter = before.Split("()".ToCharArray());
            // Split always returns at least one element, so this holds for any non-null input.
            if (splitter.Length > 0) {
                try {
                    double d = Convert.ToDouble(splitter[0], System.Globalization.CultureInfo.InvariantCulture);
                    d += addTo;
                    retVal = d.ToString();
                    if (splitter.Length > 1) {
                        retVal += "(" + splitter[1] + ")";
                    }
                }
                catch (Exception exception) {
                    Console.Out.WriteLine(exception.StackTrace);
                }
            }
            return retVal;
        }

        // Used to generate the formula for weight or mass calculations
        protected string ComposeAdditionFormula(Hashtable theAtoms) {
            // Keys are element symbols and values count strings, and every value must be a string.
            // Example: C to "6" and O to "1" gives " C6 O", with a leading space and the count
            // dropped when it is "1". The order follows Hashtable enumeration, and an empty table
            // yields null.
            string formula = string.Empty;
            foreach (string symbol in theAtoms.Keys) {
                formula += " " + symbol;
                if (!(theAtoms[symbol] as string).Equals("1")) {
                    formula += theAtoms[symbol] as string;
                }
            }
            return formula.Length > 0 ? formula : null;
        }

        /// <summary>
        /// Checks the structure, runs the four calculations, fills the dialog widgets and raises
        /// the action event only when every widget was found.
        /// </summary>
        public override void ActionPerformed(object editor, EventArgs action) {
            bool fWeight, fExactMass, fFormula, fComposition;
            ArrayList selection = Editor.Selection;

            // With several reaction arrows, a selection that is empty or neither one whole
            // fragment nor one reaction arrow goes to DoMultiArrow, and the method then carries on
            // with the checks below.
            if (Editor.Molecule.ContainsMultipleReactionArrows) {
                ArrayList curSelection = Editor.Selection;

                if (curSelection == null ||
                    curSelection.Count <= 0 ||
                    (!IsSingleFragment(curSelection) && !IsSingleReaction(curSelection))) {
                    DoMultiArrow();
                }
            }
            // Nothing is calculated when the editor reports a warning for this selection.
            if (Editor.WarnOneToManyNoBasisSelected(selection)) {
                return;
            }
            // Yes converts the arrow inside an undo block that is ended on success and aborted
            // when no arrow is produced; No calculates with the graphical arrow left as it is;
            // Cancel stops.
            if (Editor.Molecule.CanConvertGraphicalArrowToChemicalArrow(true)) {
                DialogResult rs =
                  MessageBox.Show((Form)Editor.Integrator,
                           "The structure contains a graphical arrow.\nDo you want to convert the graphical arrow to a chemical reaction arrow before invoking the calculator?",
                           string.Empty, MessageBoxButtons.YesNoCancel);
                if (rs == DialogResult.Yes) {
                    Editor.BeginUndoBlock("Converting graphical arrow to chemistry arrow");
                    ReactionArrow newArrow = Editor.Molecule.ConvertGraphicalArrowToChemicalArrow(true);
                    if (newArrow != null) {
                        Editor.SetGraphicObjectDefaults(newArrow);
                        Editor.EndUndoBlock();
                        Editor.Renderer.Refresh();
                    }
                    else {
                        Editor.AbortUndoBlock();
                    }
                }
                else if (rs == DialogResult.Cancel) {
                    return;
                }
            }
            // Choices must be reloaded before UpdateDialog combines them with the success flags.
            RestoreCheckboxesValuesFromRegistry();
            fWeight = fExactMass = fFormula = fComposition = true;
            // Checks that every widget exists and applies the current combo box values to the
            // rounding settings, so the calculations below already use the dialog's decimal
            // places.
            bool bOk = InitUpdateableCmds(action, true);

            using (new CWaitCursor()) {
                ArrayList sel = this.Editor.Selection;
                string molString;
                Molecule mol;
                // A non-empty selection is calculated on its own; otherwise the whole molecule is
                // used.
                if (sel.Count > 0) {
                    mol = Editor.GetSelectionAsMolecule(sel);
                }
                else {
                    mol = Editor.Molecule;
                }
                // An empty or null structure is sent as an empty string, and the last processed
                // structure is forgotten so the getters do not fall back on it.
                if ((mol == null) || (mol.IsEmpty())) {
                    molString = string.Empty;
                    _LastProcessedMolString = string.Empty;
                }
                else {
                    molString = MoleculeIO.GenerateMolfileString(mol, null, true);
                }
                // All four calculations run regardless of earlier failures, each recording its own
                // success flag for the checkboxes.
                fWeight = GetMolecularWeight(molString);
                fExactMass = GetMolecularMass(molString);
                fFormula = GetMolecularFormula(molString);
                fComposition = GetMolecularComposition(molString);
                errorString = string.Empty;
            }
            // The action event fires only when UpdateDialog found every widget.
            bOk = UpdateDialog(action, fWeight, fExactMass, fFormula, fComposition, bOk);
            if (bOk) {
                FireActionPerformedEvent(editor, action);
            }
        }

        /// <summary>
        /// Stops at the first missing widget, after a warning naming it, and returns false. Combo
        /// box values are applied only when an action is given, which recomputes weight or mass
        /// through the fallback molfile.
        /// </summary>
        private bool InitUpdateableCmds(EventArgs action, bool bOk) {
            if (UpdateableCmds != null) {
                for (int i = 0, e = UpdateableCmds.Length; bOk & i < e; i++) {
                    string s;
                    string cmd = string.Empty;
                    object caller = null;
                    string wname = UpdateableCmds[i];
                    Widget w = GetUpdateableWidget(wname);
                    // Assignment inside the condition: bOk records whether the widget was found,
                    // and the loop condition also checks it.
                    if (bOk = (w != null)) {
                        cmd = w.Command;
                        caller = w.Component;
                    }
                    else {
                        string msg = string.Format(
                          "Couldn't find widget for command '{0}'.\nPlease check the definition of MolValuesAction in your XML configuration file.",
                          wname);
                        s = "Error";
                        MessageBox.Show(msg, s,
                          MessageBoxButtons.OK, MessageBoxIcon.Warning);
                        break;
                    }

                    if (action != null) {
                        if (COMBOCHANGEDEM.Equals(cmd) || COMBOCHANGEDFW.Equals(cmd)) {
                            updateprivatefieldsfromcomboboxvalue((ComboBox)caller, cmd);
                        }
                    }
                }
            }
            return bOk;
        }

        private void DoMultiArrow() {
        }

        /// <summary>
        /// A missing key counts as true, so checkboxes default to ticked; otherwise the stored text
        /// is converted with DrawUtil.StringToBoolean.
        /// </summary>
        private void RestoreCheckboxesValuesFromRegistry() {
            string wKey = DrawUtil.GetUserKey(WeightKey);
            checkBoxChoices[0] = wKey == null || DrawUtil.StringToBoolean(wKey);
            wKey = DrawUtil.GetUserKey(ExactMassKey);
            checkBoxChoices[1] = wKey == null || DrawUtil.StringToBoolean(wKey);
            wKey = DrawUtil.GetUserKey(FormulaKey);
            checkBoxChoices[2] = wKey == null || DrawUtil.StringToBoolean(wKey);
            wKey = DrawUtil.GetUserKey(CompositionKey);
            checkBoxChoices[3] = wKey == null || DrawUtil.StringToBoolean(wKey);
        }

        /// <summary>
        /// Writes each stored result into its widget, following the order of UpdateableCmds, and
        /// returns false after the first missing widget.
        /// </summary>
        private bool UpdateDialog(EventArgs action, bool weightSuccess,
                                 bool exactmassSuccess, bool formulaSuccess,
                                 bool compositionSuccess, bool bOk) {
            if (UpdateableCmds != null) {
                for (int i = 0, e = UpdateableCmds.Length; bOk & i < e; i++) {
                    string s;
                    string cmd = string.Empty;
                    object caller = null;
                    string wname = UpdateableCmds[i];
                    Widget w = GetUpdateableWidget(wname);
                    if (bOk = (w != null)) {
                        cmd = w.Command;
                        caller = w.Component;
                    }
                    else {
                        string msg = string.Format(
                          "Couldn't find widget for command '{0}'.\nPlease check the definition of MolValuesAction in your XML configuration file.",
                          wname);
                        s = "Error";
                        MessageBox.Show(msg, s,
                          MessageBoxButtons.OK, MessageBoxIcon.Warning);
                        break;
                    }
                    // Weight and exact mass labels show the value or the mapped error text.
                    if (MOLWEIGHT.Equals(cmd)) {
                        ((Label)caller).Text = weight;
                    }
                    else if (MOLEXACTMASS.Equals(cmd)) {
                        ((Label)caller).Text = exactmass;
                    }
                    else if (MOLFORMULA.Equals(cmd)) {
                        // A successful formula is shown as RTF in the box's own font; a failure
                        // shows the error as plain text.
                        if (formulaSuccess) {
                            ((RichTextBox)caller).Rtf = CookRtf(formula, true, ((RichTextBox)caller).Font);
                        }
                        else {
                            ((RichTextBox)caller).Text = formula;
                        }
                        // Mono raises no ContentsResized (which sizes the box to its text), so a long formula was cut off.
                        ((RichTextBox)caller).Width = System.Windows.Forms.TextRenderer.MeasureText(((RichTextBox)caller).Text, ((RichTextBox)caller).Font).Width + 5;
                    }
                    else if (MOLCOMPOSITION.Equals(cmd)) {
                        // Turns fractions into percentages for display. Example: "C:0.5;O:0.5"
                        // gives "C 50%  O 50%  ". Components without a colon or with an unparsable
                        // number are copied unchanged. A closing bracket is split off as its own
                        // component by the Replace and gets no percent suffix. Text equal to "Not
                        // available" is copied as is.
                        string newComposition = string.Empty;
                        composition = composition.Replace("]", ";]").Trim();

                        if (!string.Equals(composition, strNotAvailable)) {
                            string[] splitedComposition = composition.Split(';');
                            foreach (string component in splitedComposition) {
                                string[] weightInfo = component.Split(':');
                                if (weightInfo.Length > 1) {
                                    double weight;
                                    if (double.TryParse(weightInfo[1], out weight)) {
                                        newComposition = newComposition + weightInfo[0] + " " + (weight * 100).ToString();
                                    }
                                    else {
                                        newComposition += component;
                                    }
                                }
                                else {
                                    newComposition += component;
                                }

                                // The "%  " suffix is added only after a successful calculation,
                                // while the accumulated text does not contain the word
                                // composition, and not after a part ending in '>' or ']'.
                                if (compositionSuccess && newComposition.IndexOf(MOLCOMPOSITION) < 0 && !component.EndsWith(">") && !component.EndsWith("]")) {
                                    newComposition += "%  ";
                                }

                            }
                        }
                        else {
                            newComposition += composition;
                        }
                        ((Label)caller).Text = newComposition;
                        // The field keeps the display form, so a later paste uses the percentages
                        // rather than the raw calculator text.
                        composition = newComposition;
                    }


                    else if (ERROR.Equals(cmd)) {

                        // The label is hidden when there is no error text.
                        if (errorString.Length > 0) {
                            ((Label)caller).Text = errorString;
                            ((Label)caller).Visible = true;
                        }
                        else {
                            ((Label)caller).Visible = false;
                        }

                    }
                    else if (MOLWEIGHTCHECK.Equals(cmd)) {
                        // Each checkbox caption is kept for paste, and the box is ticked only when
                        // its calculation succeeded and the saved choice is true; checkBoxVals
                        // mirrors the result for paste.
                        checkBoxNames[0] = ((CheckBox)caller).Text;
                        if (weightSuccess && checkBoxChoices[0]) {
                            checkBoxVals[0] = true;
                            ((CheckBox)caller).Checked = true;
                        }
                        else {
                            checkBoxVals[0] = false;
                            ((CheckBox)caller).Checked = false;
                        }

                    }
                    else if (MOLEXACTMASSCHECK.Equals(cmd)) {
                        checkBoxNames[1] = ((CheckBox)caller).Text;
                        if (exactmassSuccess && checkBoxChoices[1]) {
                            checkBoxVals[1] = true;
                            ((CheckBox)caller).Checked = true;
                        }
                        else {
                            checkBoxVals[1] = false;
                            ((CheckBox)caller).Checked = false;
                        }

                    }
                    else if (MOLFORMULACHECK.Equals(cmd)) {
                        checkBoxNames[2] = ((CheckBox)caller).Text;
                        if (formulaSuccess && checkBoxChoices[2]) {
                            checkBoxVals[2] = true;
                            ((CheckBox)caller).Checked = true;
                        }
                        else {
                            checkBoxVals[2] = false;
                            ((CheckBox)caller).Checked = false;
                        }

                    }
                    else if (MOLCOMPOSITIONCHECK.Equals(cmd)) {
                        checkBoxNames[3] = ((CheckBox)caller).Text;
                        if (compositionSuccess && checkBoxChoices[3]) {
                            checkBoxVals[3] = true;
                            ((CheckBox)caller).Checked = true;
                        }
                        else {
                            checkBoxVals[3] = false;
                            ((CheckBox)caller).Checked = false;
                        }

                    }
                    else if (action != null) {
                        // Reapplies the combo box setting and recomputes weight or mass into the
                        // fields from the last processed molfile.
                        if (COMBOCHANGEDEM.Equals(cmd) || COMBOCHANGEDFW.Equals(cmd)) {
                            updateprivatefieldsfromcomboboxvalue((ComboBox)caller, cmd);
                        }
                    }
                }
            }
            return bOk;
        }

        /// <summary>
        /// True only when the selection holds exactly one ReactionArrow; other node kinds are
        /// ignored, and an empty or null selection gives false.
        /// </summary>
        private bool IsSingleReaction(ArrayList selection) {
            if (selection == null) {
                return false;
            }

            bool isReaction = false;
            foreach (Node n in selection) {
                if (n is ReactionArrow) {
                    if (!isReaction) {
                        isReaction = true;
                    }
                    else {
                        return false;
                    }
                }
            }
            return isReaction;
        }

        /// <summary>
        /// True when the selection holds at most one Fragment, at least one Atom, and every
        /// selected Atom passes that fragment's HasChild. Atoms with no fragment node selected give
        /// false, and so does a fragment selected without any of its atoms.
        /// </summary>
        private bool IsSingleFragment(ArrayList selection) {
            if (selection == null) {
                return false;
            }

            Fragment frag = null;

            foreach (Node n in selection) {
                if (n is Fragment) {
                    if (frag == null) {
                        frag = n as Fragment;
                    }
                    else {
                        return false;
                    }
                }
            }

            bool fullFragment = false;
            foreach (Node n in selection) {
                if (n is Atom) {
                    if (frag == null || !frag.HasChild(n)) {
                        return false;
                    }
                    fullFragment = true;
                }
            }

            return fullFragment;
        }

        /// <summary>
        /// Destroys the SELECTION and SELECTION_LINKNODE collections when present, so the Make
        /// methods never leave two of either on the molecule.
        /// </summary>
        internal void RemoveSelectionCollection(Molecule mol) {
            Collection c = mol.GetCollection("XMDL", "SELECTION");
            if (c != null) {
                c.Destroy();
            }
            Collection c2 = mol.GetCollection("XMDL", "SELECTION_LINKNODE");
            if (c2 != null) {
                c2.Destroy();
            }
        }

        /// <summary>
        /// Builds a SELECTION collection from the nodes in from. Fragments add their atoms and
        /// bonds, SUP sgroups add their atoms, and sequence units and sequences add the atoms of
        /// their related abbreviation. Any other node is added itself, except LINKNODE sgroups.
        /// HasChild checks keep every entry single.
        /// </summary>
        internal Collection MakeSelectionCollection(Molecule mol, ArrayList from) {

            RemoveSelectionCollection(mol);

            Collection c = new Collection("XMDL", "SELECTION");
            mol.AddChild(c);

            foreach (Node n in from) {
                if (n != null) {
                    if ((n is Fragment) && !c.HasChild(n)) {
                        Fragment f = (Fragment)n;
                        if (f.Atoms != null) {
                            foreach (Atom a in f.Atoms) {
                                if (!c.HasChild(a)) {
                                    c.AddChild(a);
                                }
                            }
                        }
                        if (f.Bonds != null) {
                            foreach (Bond b in f.Bonds) {
                                if (!c.HasChild(b)) {
                                    c.AddChild(b);
                                }
                            }
                        }
                    }
                    // Separate from the fragment test above; a non-SUP sgroup falls through to the
                    // later branches and is added itself unless it is a LINKNODE.
                    if ((n is Sgroup) && !c.HasChild(n) && (n as Sgroup).Type == "SUP") {
                        Sgroup ft = (Sgroup)n;
                        if (ft.Atoms != null) {
                            foreach (Atom a in ft.Atoms) {
                                if (!c.HasChild(a)) {
                                    c.AddChild(a);
                                }
                            }
                        }
                    }
                    else if (n is SequenceUnit) {
                        Sgroup s = (n as SequenceUnit).RelatedAbbrev;
                        if (!c.HasChild(s) && s.Atoms != null) {
                            foreach (Atom a in s.Atoms) {
                                if (!c.HasChild(a)) {
                                    c.AddChild(a);
                                }
                            }
                        }
                    }
                    else if (n is Sequence) {
                        if ((n as Sequence).SequenceList != null) {
                            foreach (SequenceUnit su in (n as Sequence).SequenceList) {
                                Sgroup s = su.RelatedAbbrev;
                                if (!c.HasChild(s) && s.Atoms != null) {
                                    foreach (Atom a in s.Atoms) {
                                        if (!c.HasChild(a)) {
                                            c.AddChild(a);
                                        }
                                    }
                                }
                            }
                        }
                    }
                    else if (!(n is Fragment) && !c.HasChild(n)) {
                        if (!(n is Sgroup) || !(n as Sgroup).Type.Equals("LINKNODE")) {
                            c.AddChild(n);
                        }
                    }
                }
            }

            // Second collection: the atom inside each LINKNODE sgroup's InsideSgroup. Both
            // collections stay attached to mol, but only this one is returned.
            c = new Collection("XMDL", "SELECTION_LINKNODE");
            mol.AddChild(c);
            foreach (Node n in from) {
                if ((n is Sgroup) && (n as Sgroup).Type.Equals("LINKNODE")) {
                    InsideSgroup iv = (InsideSgroup)(n as Sgroup).GetChild(InsideSgroup.OTYPE);
                    if (iv != null) {
                        Atom a = (Atom)iv.GetChild(Atom.OTYPE);
                        if (a != null && !c.HasChild(a)) {
                            c.AddChild(a);
                        }
                    }
                }

            }
            return c;
        }

        //make a collection for structure of document, including selection and non-selection
        internal Collection MakeAllSelectionCollection(Molecule mol) {

            // Same expansion as MakeSelectionCollection but over the nodes the molecule
            // enumerates, without the sequence branches.
            RemoveSelectionCollection(mol);

            Collection c = new Collection("XMDL", "SELECTION");
            mol.AddChild(c);

            foreach (Node n in mol) {
                if (n != null) {
                    if ((n is Fragment) && !c.HasChild(n)) {
                        Fragment f = (Fragment)n;
                        if (f.Atoms != null) {
                            foreach (Atom a in f.Atoms) {
                                if (!c.HasChild(a)) {
                                    c.AddChild(a);
                                }
                            }
                        }
                        if (f.Bonds != null) {
                            foreach (Bond b in f.Bonds) {
                                if (!c.HasChild(b)) {
                                    c.AddChild(b);
                                }
                            }
                        }
                    }
                    if ((n is Sgroup) && !c.HasChild(n) && (n as Sgroup).Type == "SUP") {
                        Sgroup ft = (Sgroup)n;
                        if (ft.Atoms != null) {
                            foreach (Atom a in ft.Atoms) {
                                if (!c.HasChild(a)) {
                                    c.AddChild(a);
                                }
                            }
                        }
                    }
                    else if (!(n is Fragment) && !c.HasChild(n)) {
                        if (!(n is Sgroup) || !(n as Sgroup).Type.Equals("LINKNODE")) {
                            c.AddChild(n);
                        }
                    }
                }
            }

            // Link-node atoms are gathered into their own collection as in
            // MakeSelectionCollection, and only this collection is returned.
            c = new Collection("XMDL", "SELECTION_LINKNODE");
            mol.AddChild(c);
            foreach (Node n in mol) {
                if ((n is Sgroup) && (n as Sgroup).Type.Equals("LINKNODE")) {
                    InsideSgroup iv = (InsideSgroup)(n as Sgroup).GetChild(InsideSgroup.OTYPE);
                    if (iv != null) {
                        Atom a = (Atom)iv.GetChild(Atom.OTYPE);
                        if (a != null && !c.HasChild(a)) {
                            c.AddChild(a);
                        }
                    }
                }

            }

            return c;
        }


        /// <summary>
        /// Uses the editor's current selection.
        /// </summary>
        internal Collection MakeSelectionCollection(Molecule mol) {
            return MakeSelectionCollection(mol, Editor.Selection);
        }

        /// <summary>
        /// Handles dialog events after ActionPerformed: checkbox toggles, the paste command and
        /// combo box changes.
        /// </summary>
        public override void CommandPerformed(CommandEventArgs ce) {
            string s; StringBuilder rtfOutput;
            string cmd = ce.Command;

            // A toggle updates what paste includes, stores the choice under its user key for the
            // next ActionPerformed, and updates the in-memory choice at once.
            if (MOLWEIGHTCHECK.Equals(cmd)) {
                if (((CheckBox)ce.Widget.Component).Checked) {
                    checkBoxVals[0] = true;
                    DrawUtil.SetUserKey(WeightKey, "true");
                    checkBoxChoices[0] = true;
                }
                else {
                    checkBoxVals[0] = false;
                    DrawUtil.SetUserKey(WeightKey, "false");
                    checkBoxChoices[0] = false;
                }
            }
            else if (MOLEXACTMASSCHECK.Equals(cmd)) {
                if (((CheckBox)ce.Widget.Component).Checked) {
                    checkBoxVals[1] = true;
                    DrawUtil.SetUserKey(ExactMassKey, "true");
                    checkBoxChoices[1] = true;
                }
                else {
                    checkBoxVals[1] = false;
                    DrawUtil.SetUserKey(ExactMassKey, "false");
                    checkBoxChoices[1] = false;
                }

            }
            else if (MOLFORMULACHECK.Equals(cmd)) {
                if (((CheckBox)ce.Widget.Component).Checked) {
                    checkBoxVals[2] = true;
                    DrawUtil.SetUserKey(FormulaKey, "true");
                    checkBoxChoices[2] = true;
                }
                else {
                    checkBoxVals[2] = false;
                    DrawUtil.SetUserKey(FormulaKey, "false");
                    checkBoxChoices[2] = false;
                }

            }
            else if (MOLCOMPOSITIONCHECK.Equals(cmd)) {
                if (((CheckBox)ce.Widget.Component).Checked) {
                    checkBoxVals[3] = true;
                    DrawUtil.SetUserKey(CompositionKey, "true");
                    checkBoxChoices[3] = true;
                }
                else {
                    checkBoxVals[3] = false;
                    DrawUtil.SetUserKey(CompositionKey, "false");
                    checkBoxChoices[3] = false;
                }

            }
            else if (PASTE.Equals(cmd)) {
                // Builds an RTF document in the text control's initial font, e.g. a 10 point font
                // gives \fs20. Each ticked value becomes a line "caption : value\par", and the
                // formula is added as an RTF fragment from CookRtf.
                rtfOutput = new StringBuilder();
                Font textControlFont = Editor.Renderer.prefs.TextControlInitialFont;

                rtfOutput.Append("{\\rtf1\\ansi\\deff0{\\fonttbl{\\f0\\fswiss\\fcharset0 " + textControlFont.Name);
                rtfOutput.Append(";}}\\uc1\\pard\\f0");
                if (textControlFont.Bold) {
                    rtfOutput.Append("\\b");
                }
                if (textControlFont.Underline) {
                    rtfOutput.Append("\\ul");
                }
                if (textControlFont.Italic) {
                    rtfOutput.Append("\\i");
                }

                // set the size of the text: note, the fs tag takes an integer value specifying
                // the font size in HALF POINTS, NOT millimeters or points. 
                rtfOutput.Append("\\fs" + (int)(textControlFont.Size * 2.0f) + " ");
                bool include = false;
                if (checkBoxVals[0]) {
                    s = checkBoxNames[0] + " : " + weight + "\\par ";
                    rtfOutput.Append(s);
                    include = true;

                }
                if (checkBoxVals[1]) {
                    s = checkBoxNames[1] + " : " + exactmass + "\\par ";
                    rtfOutput.Append(s);
                    include = true;

                }
                if (checkBoxVals[2]) {
                    s = checkBoxNames[2] + " : ";
                    rtfOutput.Append(s);
                    rtfOutput.Append(CookRtf(formula, false, Editor.Renderer.prefs.TextControlInitialFont));
                    rtfOutput.Append("\\par ");

                    include = true;


                }
                if (checkBoxVals[3]) {
                    s = checkBoxNames[3] + " : " + composition + "\\par ";
                    rtfOutput.Append(s);
                    include = true;

                }
                rtfOutput.Append("}");
                // Nothing is pasted when no value is ticked.
                if (include) {
                    Editor.BeginUndoBlock("pasting mol values");
                    // find cursor       
                    Point p = Editor.DrawingPanel.PointToClient(Control.MousePosition);
                    Point3d location = new Point3d(Editor.Renderer.objectx(p.X),
                                                   Editor.Renderer.objecty(p.Y));
                    Point3d[] trash = {location.Clone(),
                                      location.Clone()};

                    GraphicsSkText gsk = new GraphicsSkText();
                    gsk.Coords = trash;
                    gsk.AutoResizeFlag = true;
                    gsk.rtf_text = rtfOutput.ToString();
                    // The text is wrapped in a temporary molecule, appended to the editor, and
                    // handed to a StructureHoverTool that replaces the current tool while keeping
                    // it as the previous one.
                    Molecule tempMol = new Molecule(Editor);
                    tempMol.AddChild(gsk);
                    ArrayList sgroups;
                    Point3d topleft;
                    StructureHoverTool.AppendStructureToEditor(tempMol, Editor,
                        out sgroups, out topleft);
                    Editor.Renderer.Refresh();
                    GenericEditorTool prevTool = Editor.GenericTool;
                    Editor.GenericTool = new StructureHoverTool(prevTool, tempMol,
                                                        sgroups, p.X, p.Y);
                }
            }



            else if (COMBOCHANGEDFW.Equals(cmd) || COMBOCHANGEDEM.Equals(cmd)) {
                // Applies the new rounding, recomputes from the last processed molfile, and
                // refreshes only the weight and exact mass labels.
                ComboBox cb = (ComboBox)ce.Widget.Component;
                updateprivatefieldsfromcomboboxvalue(cb, cmd);
                UpdateWeightResultInDialog();
            }


        }

        /// <summary>
        /// Writes the weight and exact mass labels, skipping missing widgets without a warning. It
        /// returns once the exact mass label is written, which comes after the weight label in
        /// UpdateableCmds.
        /// </summary>
        private void UpdateWeightResultInDialog() {
            if (UpdateableCmds != null) {
                for (int i = 0, e = UpdateableCmds.Length; i < e; i++) {

                    string cmd = string.Empty;
                    object caller = null;
                    string wname = UpdateableCmds[i];
                    Widget w = GetUpdateableWidget(wname);
                    if (w != null) {
                        cmd = w.Command;
                        caller = w.Component;
                    }
                    if (MOLWEIGHT.Equals(cmd)) {
                        ((Label)caller).Text = weight;
                    }
                    else if (MOLEXACTMASS.Equals(cmd)) {
                        ((Label)caller).Text = exactmass;
                        return;
                    }
                }
            }
        }

        /// <summary>
        /// Stores the selected item under the user key named by the combo box Tag, then sets the
        /// rounding. "Up to 3" becomes rounding to 3 places, while an item not starting with a
        /// digit selects full precision. Only the first character is read, so "12" would give 1.
        /// The selected item must be a non-empty string.
        /// </summary>
        private void updateprivatefieldsfromcomboboxvalue(ComboBox combobox, string cmd) {

            string tagname = combobox.Tag as string;
            string valstring = combobox.SelectedItem as string;

            DrawUtil.SetUserKey(tagname, valstring);

            if (COMBOCHANGEDFW.Equals(cmd)) {
                if (valstring.StartsWith(uptostring)) {
                    valstring = valstring.Substring(uptostring.Length);
                }
                if (Char.IsDigit(valstring[0])) {
                    _fullFW = false;
                    _decimalPlacesFW = int.Parse(valstring[0].ToString());
                }
                else {
                    _fullFW = true;
                }
                // Null makes the getter fall back on the last processed molfile.
                GetMolecularWeight(null);
            }
            else if (COMBOCHANGEDEM.Equals(cmd)) {
                if (valstring.StartsWith(uptostring)) {
                    valstring = valstring.Substring(uptostring.Length);
                }
                if (Char.IsDigit(valstring[0])) {
                    _fullEM = false;
                    _decimalPlacesEM = int.Parse(valstring[0].ToString());
                }
                else {
                    _fullEM = true;
                }
                GetMolecularMass(null);

            }

        }

        /// <summary>
        /// With fullrtf it wraps the formula in a complete RTF document using font f; without it,
        /// it returns a fragment that the paste command embeds in its own document.
        /// </summary>
        internal static string CookRtf(string formula, bool fullrtf, Font f) {

            StringBuilder rtfOutput = new StringBuilder();
            if (fullrtf) {
                rtfOutput.Append("{\\rtf1\\ansi\\deff0{\\fonttbl{\\f0\\fswiss\\fcharset0 " + f.Name);
                rtfOutput.Append(";}}\\uc1\\pard\\f0");
                if (f.Bold) {
                    rtfOutput.Append("\\b");
                }
                if (f.Underline) {
                    rtfOutput.Append("\\ul");
                }
                if (f.Italic) {
                    rtfOutput.Append("\\i");
                }

                // set the size of the text: note, the fs tag takes an integer value specifying
                // the font size in HALF POINTS, NOT millimeters or points. 
                rtfOutput.Append("\\fs" + (int)(f.Size * 2.0f) + " ");
            }

            // lower subscripts by substituting "\\sub " with "\\sub \\dn6 "
            formula = formula.Replace("\\sub ", "\\sub \\dn6 ");
            // Collapses a doubled \dn6 produced when the input already had one after \sub, so
            // subscripts are lowered only once.
            formula = formula.Replace("\\sub \\dn6 \\dn6 ", "\\sub \\dn6 ");
            // \dn0 brings text after a subscript back to the baseline, since \dn6 lowers it by six
            // half-points.
            formula = formula.Replace("\\nosupersub ", "\\nosupersub \\dn0 ");
            rtfOutput.Append(formula);
            if (fullrtf) {
                rtfOutput.Append("}");
            }
            return rtfOutput.ToString();
        }

        public override void MenuPopup(object sender, EventArgs e) {
            base.MenuPopup(sender, e);
        }

        /// <summary>
        /// Holder pairing an sgroup with an abbreviation; the constructor leaves atom null until
        /// its property is set.
        /// </summary>
        protected class _RememberSubstitution {
            Sgroup _sgroup = null;
            CALSARIX.Draw.Utils.Abbreviations.Abbreviation _abbr = null;
            Atom _atom = null;

            public _RememberSubstitution(Sgroup theSgroup, CALSARIX.Draw.Utils.Abbreviations.Abbreviation theAbbr) {
                sgroup = theSgroup;
                abbreviation = theAbbr;
            }

            public Sgroup sgroup {
                get { return _sgroup; }
                set { _sgroup = value; }
            }

            public CALSARIX.Draw.Utils.Abbreviations.Abbreviation abbreviation {
                get { return _abbr; }
                set { _abbr = value; }
            }

            public Atom atom {
                get { return _atom; }
                set { _atom = value; }
            }
        }
    }
}
