/*
 * Runs a fixed sequence of structure checks on the editor's current drawing and reports each
 * problem in an inspector panel. ActionPerformed snapshots the molecule, its molfile text and its
 * first reaction arrow, relabels the panel's radio buttons, and selects the query option, which
 * starts the query check list. CommandPerformed picks the query or registration list. runInspector
 * runs one check. scriptRanOK moves to the next check or finishes the panel. A passing check
 * chains straight into the next one, while a problem stops the chain until the user presses
 * Continue (the OK command). The counting checks can rebuild the displayed molecule from a
 * corrected molfile, and all checks share the current list, its index and the problem flag.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel; // EditorBrowsableState
using System.Windows.Forms;
using System.Globalization;
using CALSARIX.Draw.Chemistry;
using CALSARIX.Draw.Gui;
using CALSARIX.Draw.Nodes;
using CALSARIX.Draw.Rendering;
using CALSARIX.Draw.Utils;

namespace CALSARIX.Draw.Modules.Editor.Actions.Calcs
{
    /// <summary>
    /// Hidden from editor member lists by the attribute. The instance keeps per-run state (current
    /// list, index, problem flag, snapshots), so only one inspection sequence can be in progress
    /// per action object at a time.
    /// </summary>
    [EditorBrowsableAttribute(EditorBrowsableState.Never)]
    public class ChemInspectorAction : ChemistryAction
    {
        #region Script strings
        /// <summary>
        /// The script texts are static, so they are shared by every instance and reached as
        /// ChemInspectorAction.X from runInspector. They stay empty until the first constructor
        /// runs and fills them. The count scripts pair with the export scripts below them: when a
        /// count is above zero, the matching export script is applied to the molfile.
        /// </summary>
        public static string VALCNTSCRPT = string.Empty;
        public static string VALEXPTSCRPT = string.Empty;

        public static string OLATOMCNTSCRPT = string.Empty;
        public static string OLATOMEXPTSCRPT = string.Empty;

        public static string OLBONDCNTSCRPT = string.Empty;
        public static string OLBONDEXPTSCRPT = string.Empty;

        public static string QUERYCHECKSCRPT = string.Empty;
        public static string RCGCHECKSCRPT = string.Empty;

        /// <summary>
        /// The first entry is not a script but a marker that runInspector recognises and answers
        /// locally. The field initializers copy the static values as they are when the object is
        /// created, before the constructor body runs. On the first construction those values are
        /// still empty, which is why the constructor rewrites entries 1 to 4.
        /// </summary>
        string[] queryCheckList = { "RxnWithRgroup", VALCNTSCRPT, OLATOMCNTSCRPT, OLBONDCNTSCRPT, QUERYCHECKSCRPT };
        string[] registerCheckList = { "RxnWithRgroup", VALCNTSCRPT, OLATOMCNTSCRPT, OLBONDCNTSCRPT, RCGCHECKSCRPT };
        #endregion Script strings

        #region Widget tokens and State tracking
        public const string RESULT = "result";
        public const string SSSQUERY = "sssquery";
        public const string RCGSPECIFIC = "rcgspecific";
        public const string OK = "ok";
        public const string CANCEL = "cancel";
        public const string NOSELECT = "noselect";

        /// <summary>
        /// Null until a radio command selects one of the two lists. currentListNum indexes into it,
        /// and values above its length mark a sequence stopped by an error or a cancel.
        /// </summary>
        string[] currentList;
        int currentListNum = 0;
        /// <summary>
        /// Set when any check reports something, and used at the end to choose between "Check
        /// Completed." and "Structure is valid."
        /// </summary>
        bool isProblem = false;
        #endregion Widget tokens

        /// <summary>
        /// Snapshots taken in ActionPerformed. OldCenter is used to move a rebuilt molecule back
        /// onto the old chemical center. arrow decides the SSS/RSS and RCG/RXN labels and is copied
        /// onto the rebuilt molecule. molfileString is the text every check script is run against.
        /// </summary>
        CALSARIX.Draw.Chemistry.Molecule originalMolecule;
        Draw.Utils.Point3d OldCenter = null;
        ReactionArrow arrow = null;
        string molfileString = string.Empty;

        /// <summary>
        /// Constructor for ChemInspectorAction
        /// </summary>
        /// <param name="editor">the Editor module this action works on</param>
        /// <param name="w"> Widget associated with this action</param>
        public ChemInspectorAction(GenericEditorModule editor, Widget w)
            : base(editor, w)
        {
            // This order is the order the panel widgets are visited in both loops. The SSSQUERY
            // button is therefore handled, and its checks run, before the RCGSPECIFIC label is
            // updated.
            string[] tlist = { RESULT, SSSQUERY, RCGSPECIFIC, OK, CANCEL };
            this.UpdateableCmds = tlist;

            // If assigning the scripts throws, only a console line is written, and the lists keep
            // whatever values they already had.
            try
            {
                VALCNTSCRPT = "CALSARIXDrawValenceCheck(\"\");\n";
                VALEXPTSCRPT = "CALSARIXDrawValenceCheck(\"export\");\n";
                OLATOMCNTSCRPT = "CALSARIXDrawOverlappingAtomsCountAux(TRUE, \"\");\n";
                OLATOMEXPTSCRPT = "CALSARIXDrawOverlappingAtomsCountAux(TRUE, \"export\");\n";
                OLBONDCNTSCRPT = "CALSARIXDrawOverlappingBondsCountAux(TRUE, \"\");\n";
                OLBONDEXPTSCRPT = "CALSARIXDrawOverlappingBondsCountAux(TRUE, \"export\");\n";
                QUERYCHECKSCRPT = "CALSARIXDrawCheckQuery();\n";
                RCGCHECKSCRPT = "CALSARIXDrawCheckRegister();\n";

                queryCheckList[1] = VALCNTSCRPT;
                queryCheckList[2] = OLATOMCNTSCRPT;
                queryCheckList[3] = OLBONDCNTSCRPT;
                queryCheckList[4] = QUERYCHECKSCRPT;

                registerCheckList[1] = VALCNTSCRPT;
                registerCheckList[2] = OLATOMCNTSCRPT;
                registerCheckList[3] = OLBONDCNTSCRPT;
                registerCheckList[4] = RCGCHECKSCRPT;
            }
            catch
            {
                Console.WriteLine("Unable to read script");
            }
        }

        /// <summary>
        /// Prepare the Inspector panel for the current molecule and start the checks
        /// </summary>
        /// <param name="editor"> editor that invloked the action </param>
        /// <param name="action"> EventArgs associated with the action</param>
        public override void ActionPerformed(object editor, EventArgs action)
        {
            // The reference is kept so it can be restored below if the checks swap a rebuilt
            // molecule into the editor.
            originalMolecule = Editor.Molecule;
            OldCenter = originalMolecule.ChemicalCenter;

            // Only the first reaction arrow is used. A molecule without arrows gets null, which
            // selects the plain-molecule labels.
            ArrayList a = originalMolecule.GetChildrenOfType(ReactionArrow.OTYPE);
            if (a != null && a.Count > 0)
                arrow = a[0] as ReactionArrow;
            else
                arrow = null;

            // When the script engine is not initialised, no panel setup or check runs, and only
            // the restore step at the end can take effect.
            if (Editor.EditorCheshireAccess.IsInitializedInstance)
            {
                Editor.CheckAbbreviationsAreValid();

                isProblem = false;
                // Captured once per action, so every check in the sequence reads this same text,
                // even after the editor molecule has been replaced.
                molfileString = Editor.MolfileString;   // parsed from the input molecule in the selected editor

                if (UpdateableCmds != null)
                {
                    //update the list of radio buttons accordingly, say for mol, rxn options,
                    //replace the "SSSQUERY" by "RSSQUERY"
                    //simulate the click for RADIO_RSSQUERY checked
                    for (int i = 0, n = UpdateableCmds.Length; i < n; i++)
                    {
                        string key = UpdateableCmds[i];
                        Widget w = GetUpdateableWidget(key);
                        string cmd = w.Command;
                        object comp = w.Component;

                        if (SSSQUERY.Equals(cmd))
                        {
                            if (comp is RadioButton)
                            {
                                string text = ((RadioButton)comp).Text;
                                // The label keeps the text up to and including the first "(" and
                                // replaces the rest. For example, "Query (SSSQUERY)" becomes
                                // "Query (RSSQUERY)" when an arrow is present. With no "(" the
                                // prefix is empty, and the label becomes just "SSSQUERY)".
                                string label = text.Substring(0, text.IndexOf("(") + 1);
                                if (arrow == null)
                                    label += "SSSQUERY)";
                                else
                                    label += "RSSQUERY)";

                                ((RadioButton)comp).Text = label;
                                ((RadioButton)comp).Checked = true;
                                // Checking the button and sending its command through
                                // CommandPerformed starts the query check list right away. Any
                                // checks that pass run to completion before this loop continues.
                                CommandPerformed(new CommandEventArgs(w, cmd, w.WidgetValue));
                            }
                        }
                        else if (RCGSPECIFIC.Equals(cmd))
                        {
                            if (comp is RadioButton)
                            {
                                string text = ((RadioButton)comp).Text;
                                // Same relabelling as above. This button is not checked and no
                                // command is sent, so the registration list only starts when the
                                // user picks it.
                                string label = text.Substring(0, text.IndexOf("(") + 1);
                                if (arrow == null)
                                    label += "RCG_SPECIFIC)";
                                else
                                    label += "RXNCARTRIDGE)";

                                ((RadioButton)comp).Text = label;
                            }
                        }
                    }
                }

                // Raised after the panel is set up and the first checks have run.
                FireActionPerformedEvent(Editor, action);
            }

            // A counting check may have replaced the editor molecule with one rebuilt from a
            // corrected molfile. In that case the molecule captured at the start is flagged for
            // exceeded valences when that preference is on, and then put back.
            if (originalMolecule != Editor.Molecule)
            {
                if (Editor.Renderer.Preferences.PromptInvalidValence && originalMolecule.AtomCount > 0)
                {
                    Editor.GetExceededValenceAtoms(originalMolecule.Atoms);
                }

                Editor.Molecule = originalMolecule;
            }
        }

        /// <summary>
        /// Run a selected script from the Inspector Panel
        /// </summary>
        /// <param name="script"> string for the script</param>
        /// <param name="ce"> CommandEventArgs</param>
        /// <returns></returns>
        private bool runInspector(string script, CommandEventArgs ce)
        {
            // Every check runs while holding the engine's sync root, so script calls from other
            // code on the same root cannot interleave with it.
            lock (Editor.EditorCheshireAccess.SyncRootInstance)
            {
                // Highlight dots are widened for the inspection. They are set back to 0 only on
                // the stopped-sequence path of scriptRanOK.
                Editor.Renderer.Preferences.AtomHighlightDotWidth = 0.1;

                string resultStr = string.Empty;

                // String == compares text, so interning does not change the result here. The
                // bond-overlap count is skipped for 3D structures, which are counted as passing
                // and go straight on to the next check.
                if (string.Intern(script) == string.Intern(OLBONDCNTSCRPT) && Editor.Molecule.IsThreeDStructure)
                {
                    scriptRanOK(ce, true);
                    return true;
                }
                else
                {
                    if (Editor.EditorCheshireAccess.IsInitializedInstance)
                    {
                        // These are found by command token among the panel widgets. result is only
                        // used when it is a VariableComponents, while the two buttons are used
                        // without a null check.
                        object result = null;
                        Button OKButton = null;
                        Button CancelButton = null;

                        if (UpdateableCmds != null)
                        {
                            for (int i = 0, n = UpdateableCmds.Length; i < n; i++)
                            {
                                string key = UpdateableCmds[i];
                                Widget w = GetUpdateableWidget(key);
                                string cmd = w.Command;
                                object comp = w.Component;

                                if (RESULT.Equals(cmd))
                                {
                                    result = comp;
                                }
                                else if (OK.Equals(cmd))
                                {
                                    if (comp is Button)
                                        OKButton = (Button)comp;
                                }
                                else if (CANCEL.Equals(cmd))
                                {
                                    if (comp is Button)
                                        CancelButton = (Button)comp;
                                }
                            }
                        }
                        string parsedResult;

                        // This branch is taken by any entry containing the marker text, and the
                        // check is answered from the integrator's molecule instead of a script. A
                        // reaction that has an Rgroup is reported as a problem and waits for
                        // Continue. Anything else passes and advances the sequence.
                        if (script.IndexOf("RxnWithRgroup") >= 0)
                        {
                            CALSARIX.Draw.Chemistry.Molecule m = (CALSARIX.Draw.Chemistry.Molecule)Editor.Integrator.Data;
                            if (m.IsReaction() && m.HasRgroup())
                            {
                                resultStr = "This reaction has rgroup definition";

                                DisplayProblem(result, OKButton, CancelButton, resultStr, true);
                                isProblem = true;
                            }
                            else
                                scriptRanOK(ce, true);

                            return true;
                        }

                        // Runs the script against the snapshot molfile. A false return is treated
                        // as an engine error, and parsedResult then holds the text that is shown
                        // to the user.
                        if (Editor.EditorCheshireAccess.calcStructureInstance(script, molfileString, out parsedResult))
                        {
                            if (string.Intern(script) == string.Intern(VALCNTSCRPT) || string.Intern(script) == string.Intern(OLATOMCNTSCRPT) || string.Intern(script) == string.Intern(OLBONDCNTSCRPT))
                            {
                                // Count results start with the number followed by a space.
                                // For example, "3 ..." gives a count of 3, and a count of 0 counts
                                // as a pass. A result with no space is taken whole, and one that
                                // is not a number counts as a pass.
                                string countText = (parsedResult != null && parsedResult.IndexOf(" ") >= 0) ? parsedResult.Substring(0, parsedResult.IndexOf(" ")) : parsedResult;
                                int count;
                                if (int.TryParse(countText, out count) && count > 0)
                                {
                                    // Each count script selects its export script and a message.
                                    // For example, a valence result of "2 ..." gives "Valence
                                    // exceeded at 2 atom(s)." and selects the valence export
                                    // script.
                                    string calcScript = string.Empty;
                                    if (string.Intern(script) == string.Intern(VALCNTSCRPT))
                                    {
                                        calcScript = ChemInspectorAction.VALEXPTSCRPT;
                                        resultStr = "Valence exceeded at " + int.Parse(countText) + " atom(s).";
                                    }
                                    else if (string.Intern(script) == string.Intern(OLATOMCNTSCRPT))
                                    {
                                        calcScript = ChemInspectorAction.OLATOMEXPTSCRPT;
                                        resultStr = "Overlapping at " + int.Parse(countText) + " atom(s).";
                                    }
                                    else if (string.Intern(script) == string.Intern(OLBONDCNTSCRPT))
                                    {
                                        calcScript = ChemInspectorAction.OLBONDEXPTSCRPT;
                                        resultStr = "Overlapping at " + int.Parse(countText) + " bond(s).";
                                    }

                                    // The export script works on a copy of the snapshot text
                                    // passed by ref, so molfileString itself stays unchanged for
                                    // the later checks. bOK tells whether a modified molfile came
                                    // back.
                                    string newString = molfileString;
                                    bool bOK = Editor.EditorCheshireAccess.modStructureInstance(calcScript, ref newString);

                                    Parse(parsedResult);

                                    // Shown in continue mode, so the sequence pauses here until
                                    // the OK command is sent again.
                                    DisplayProblem(result, OKButton, CancelButton, resultStr, true);
                                    isProblem = true;

                                    if (bOK)
                                    {
                                        //Replace the weak molecule clone
                                        Molecule originalMolecule = Editor.Molecule;
                                        ArrayList graphicsToMove = new ArrayList();
                                        foreach (NodeProperty objectType in Chemistry.GraphicsObject.AllGraphicsObjectTypes)
                                        {
                                            ArrayList objs = originalMolecule.GetChildrenOfType(objectType);
                                            if (objs != null)
                                            {
                                                graphicsToMove.AddRange(objs);
                                            }
                                        }
                                        string molStr = newString;
                                        // Both the outgoing and the rebuilt molecule are marked as
                                        // replaced with a clone before the rebuilt one is
                                        // installed.
                                        originalMolecule.isReplacedWithClone = true;
                                        Molecule m = Editor.MolIO.ReadMoleculeFromString(molStr);
                                        m.isReplacedWithClone = true;

                                        // The rebuilt molecule's arrow takes the properties of the
                                        // arrow captured at the start and is flagged for layout
                                        // again.
                                        if (arrow != null)
                                        {
                                            ReactionArrow newArrow = m.GetChild(ReactionArrow.OTYPE) as ReactionArrow;
                                            newArrow.CopyProperties(arrow);
                                            newArrow.Layout = true;
                                        }

                                        //Some valences may have been fixed while reading the molfile
                                        if (Editor.Renderer.Preferences.PromptInvalidValence && m.AtomCount > 0)
                                        {
                                            Editor.GetExceededValenceAtoms(m.Atoms);
                                        }

                                        Editor.Molecule = m;

                                        // The rebuilt molecule is shifted by old center minus new
                                        // center, so it appears where the original was. For
                                        // example, an old center of (5, 3) and a new center of (2,
                                        // 1) give a translation of (3, 2). Only x and y are used.
                                        Point3d newPos = m.ChemicalCenter;
                                        Point3d delta = new Point3d(OldCenter);
                                        delta.Subtract(newPos);
                                        Editor.Molecule.Translate(delta.x, delta.y);

                                        // The collected graphics are added to the rebuilt molecule
                                        // after the move, so they keep their original positions.
                                        if (graphicsToMove.Count > 0)
                                        {
                                            foreach (Chemistry.GraphicsObject go in graphicsToMove)
                                            {
                                                m.AddChild(go);
                                            }
                                        }
                                        Editor.Renderer.Refresh();
                                    }
                                    return true;
                                }
                                // A count of zero, or a result that does not parse as a number,
                                // passes and goes on to the next check.
                                scriptRanOK(ce, true);

                                return true;
                            }
                            else if (string.Intern(script) == string.Intern(QUERYCHECKSCRPT) || string.Intern(script) == string.Intern(RCGCHECKSCRPT))
                            {
                                // An empty result from the query or registration check means
                                // nothing was found, and the sequence moves on.
                                if (parsedResult == null || parsedResult.Length <= 0)
                                {
                                    scriptRanOK(ce, true);
                                    return true;
                                }

                                string _result;
                                if (string.Intern(script) == string.Intern(QUERYCHECKSCRPT))
                                {
                                    // For the query check, a molecule with 3D features gets a
                                    // single fixed message instead of the engine's findings.
                                    if (Editor.Molecule.Has3dFeature())
                                    {
                                        _result = "Check does not support 3D features";
                                    }
                                    else
                                        _result = Parse(parsedResult);
                                }
                                else
                                {
                                    _result = Parse(parsedResult);
                                }

                                if (result is VariableComponents)
                                {
                                    ((VariableComponents)result).RemoveComponentsControls();
                                    // Parse joins its messages with "/", so each part becomes a
                                    // numbered line. For example, "Structure has query
                                    // features/Structure contains Rgroups" gives " 1) Structure
                                    // has query features" and " 2) Structure contains Rgroups".
                                    string[] strlist = _result.Split('/');
                                    int index = 0;
                                    foreach (string str in strlist)
                                    {
                                        index++;
                                        ((VariableComponents)result).AddComponentControl(" " + Convert.ToString(index) + ") " + str);
                                    }
                                }
                                isProblem = true;
                                // The buttons are put into continue mode the same way
                                // DisplayProblem does it, so the user has to press Continue to go
                                // on.
                                OKButton.Text = "Continue";
                                OKButton.DialogResult = DialogResult.None;
                                CancelButton.Visible = true; 
                                return true;
                            }
                            else
                            {
                                // A script that ran but is neither a count nor a
                                // query/registration check sets the problem flag and then
                                // advances.
                                isProblem = true;
                                scriptRanOK(ce, true);
                                return true;
                            }
                        }
                        else //error
                        {
                            // On an engine error, the message is shown with a final OK that closes
                            // the dialog, and Cancel is hidden. Returning false makes a
                            // scriptRanOK caller push the index past the end of the list.
                            isProblem = true;
                            DisplayProblem(result, OKButton, CancelButton, parsedResult, false);
                            return false;
                        }
                    }
                }
            }
            // Reached only when the engine is not initialised: nothing is shown and the index is
            // not moved.
            return true;
        }

        /// <summary>
        /// Run the rest of the Inspector scripts.
        /// </summary>
        /// <param name="ce"> CommandEventArgs </param>
        /// <param name="doContinue"> bool indicating the Inspector is still running</param>
        private void scriptRanOK(CommandEventArgs ce, bool doContinue)
        {
            // The highlight marks left by the previous check are removed from the integrator's
            // molecule before the next check runs. The renderer is only refreshed when a
            // HighlightInfo child exists.
            HighlightInfo hInfo = (HighlightInfo)((CALSARIX.Draw.Chemistry.Molecule)Editor.Integrator.Data).GetChild(HighlightInfo.OTYPE);

            if (hInfo != null)
            {
                ArrayList children = hInfo.GetChildrenOfType(Chemistry.Atom.OTYPE);
                if (children != null && children.Count > 0)
                {
                    for (int i = children.Count - 1; i >= 0; i--) 
                    {
                        hInfo.RemoveChild((Chemistry.Atom)children[i]);
                    }
                }

                ArrayList bondChildren = hInfo.GetChildrenOfType(Chemistry.Bond.OTYPE);
                if (bondChildren != null && bondChildren.Count > 0)
                {
                    for (int i = bondChildren.Count - 1; i >= 0; i--) 
                    {
                        hInfo.RemoveChild((Chemistry.Bond)bondChildren[i]);
                    }
                }

                Editor.Renderer.Refresh();
            }

            // The index is advanced first. Reaching exactly the list length means every check has
            // been done, and the panel switches to its final state: a summary text, an OK button
            // that closes the dialog, and Cancel hidden.
            currentListNum++;
            if (currentListNum == currentList.Length || !doContinue)
            {
                if (UpdateableCmds != null)
                {
                    for (int i = 0, n = UpdateableCmds.Length; i < n; i++)
                    {
                        string key = UpdateableCmds[i];
                        Widget w = GetUpdateableWidget(key);
                        string cmd = w.Command;
                        object comp = w.Component;

                        if (RESULT.Equals(cmd))
                        {
                            if (comp is VariableComponents)
                            {
                                if (isProblem == true)
                                    ((VariableComponents)comp).SetText("Check Completed.");
                                else
                                    ((VariableComponents)comp).SetText("Structure is valid.");
                            }
                        }
                        else if (OK.Equals(cmd))
                        {
                            if (comp is Button)
                            {
                                ((Button)comp).Text = "OK";
                                ((Button)comp).DialogResult = DialogResult.OK;
                            }
                        }
                        else if (CANCEL.Equals(cmd))
                        {
                            if (comp is Button)
                            {
                                ((Button)comp).Visible = false;
                            }
                        }

                    }
                }
            }
            else
            {
                // An index past the end means the sequence was stopped by an error or a cancel. In
                // that case only the highlight dot width is reset, and the panel text stays as it
                // is.
                if (currentListNum > currentList.Length)
                {
                    Editor.Renderer.Preferences.AtomHighlightDotWidth = 0;
                    return;
                }

                // Runs the next check. Passing checks call back into this method, so a run of
                // passing checks recurses through the list until one pauses or fails. For example,
                // with a list of 5 and a failure at index 2, the index becomes 6, and the next OK
                // raises it to 7 and takes the stopped path above.
                if (runInspector(currentList[currentListNum], ce) == false)
                {
                    currentListNum = currentList.Length + 1;
                }
            }
        }

        /// <summary>
        /// Display the Inspector info.
        /// </summary>
        /// <param name="resultComp"></param>
        /// <param name="OKButton"></param>
        /// <param name="CancelButton"></param>
        /// <param name="resultLabelString"></param>
        /// <param name="doContinue"></param>
        private void DisplayProblem(object resultComp, Button OKButton, Button CancelButton, string resultLabelString, bool doContinue)
        {
            // The label is only set when the result widget is a VariableComponents. Both buttons
            // must be non-null.
            if (resultComp is VariableComponents)
                ((VariableComponents)resultComp).SetText(resultLabelString);

            // Continue mode sets DialogResult to None, so clicking the button keeps the dialog
            // open and only sends the OK command. Final mode lets the button close the dialog with
            // OK.
            if (doContinue)
            {
                OKButton.Text = "Continue";
                OKButton.DialogResult = DialogResult.None;
                CancelButton.Visible = true;
            }
            else
            {
                OKButton.Text = "OK";
                OKButton.DialogResult = DialogResult.OK;
                CancelButton.Visible = false;
            }
        }

        /// <summary>
        /// Start, continue or cancel the Inspector checks from the panel commands
        /// </summary>
        /// <param name="ce">the CommandEventArgs</param>
        public override void CommandPerformed(CommandEventArgs ce)
        {
            string cmd = ce.Command;
            if (RCGSPECIFIC.Equals(cmd))
            {
                // Selecting either radio button restarts from the first entry of its list, with
                // the problem flag cleared. The cast assumes the widget component is a
                // RadioButton.
                if (((RadioButton)ce.Widget.Component).Checked)
                {
                    currentList = registerCheckList;

                    currentListNum = 0;
                    isProblem = false;
                    this.runInspector(currentList[currentListNum], ce);
                }
            }
            else if (SSSQUERY.Equals(cmd))
            {
                if (((RadioButton)ce.Widget.Component).Checked)
                {
                    currentList = queryCheckList;

                    currentListNum = 0;
                    isProblem = false;
                    this.runInspector(currentList[currentListNum], ce);
                }
            }
            else if (OK.Equals(cmd))
            {
                // OK, shown as Continue while a problem is displayed, moves past the paused check
                // to the next one.
                scriptRanOK(ce, true);
            }
            else if (CANCEL.Equals(cmd))
            {
                // Cancel sets the index to the list length, and scriptRanOK then raises it past
                // the end. That clears the highlights and resets the dot width without running any
                // more checks.
                currentListNum = currentList.Length;
                scriptRanOK(ce, true);
            }
        }

        /// <summary>
        /// Parse the result of the script into readable messages
        /// </summary>
        /// <param name="input"></param>
        public static string Parse(string input)
        {
            // The input is read as space-separated codes, and each pass of the loop looks at the
            // code at the front of the remaining text. Because the checks use StartsWith, longer
            // codes must be tested before their shorter prefixes, such as
            // CONTAINS_GENERICMEMBERONLY before CONTAINS_GENERIC. For example, "CONTAINS_QUERY
            // CONTAINS_RGROUP" gives "Structure has query features/Structure contains Rgroups".
            string result = string.Empty;
            while(true)
            {
                // The separator is added whenever text already exists, including before a code
                // that adds nothing. Codes that start with neither prefix add nothing.
                if (result.Length > 0) result += "/";
                if (input != null && input.Length > 0)
                {
                    // The whole remaining text is upper-cased, so an unmatched INVALID_ code
                    // appends the rest of the input from that point on, not just the one code.
                    string tmpUpper = input.ToUpper(CultureInfo.InvariantCulture);
                    if (tmpUpper.StartsWith("CONTAINS_"))
                    {
                        if (tmpUpper.StartsWith("CONTAINS_COORDS2D"))
                            result += "Structure has 2D coordinates";
                        else if (tmpUpper.StartsWith("CONTAINS_COORDS3D"))
                            result += "Structure has 3D coordinates";
                        else if (tmpUpper.StartsWith("CONTAINS_GENERICMEMBERONLY"))
                            result += "Structure only contains Rgroup members";
                        else if (tmpUpper.StartsWith("CONTAINS_GENERICROOTONLY"))
                            result += "Structure contains Rgroup labels without any Rgroup definitions";
                        else if (tmpUpper.StartsWith("CONTAINS_GENERIC"))
                            result += "Structure contains generic structure(Rgroup) but no Rgroup logic or other query features";
                        else if (tmpUpper.StartsWith("CONTAINS_GSSFEATURE"))
                            result += "Structure contains 3d query features(Geometric SubStructure Search)";
                        else if (tmpUpper.StartsWith("CONTAINS_HLP_BOND"))
                            result += "Structure contains hydrogen or lone pairs bonded to one another";
                        else if (tmpUpper.StartsWith("CONTAINS_HLP_BRIDGE"))
                            result += "Structure contains bridging hydrogens or lone pairs";
                        else if (tmpUpper.StartsWith("CONTAINS_HLP_DBLBOND"))
                            result += "Structure contains bridging hydrogens or lone pairs with double bonds";
                        else if (tmpUpper.StartsWith("CONTAINS_HLP_IN_SGR"))
                            result += "Structure contains hydrogens or lone pairs in Sgroups";
                        else if (tmpUpper.StartsWith("CONTAINS_LONE_HLP"))
                            result += "Structure contains lone hydrogens or individual 'lone pairs'";
                        else if (tmpUpper.StartsWith("CONTAINS_LP"))
                            result += "Structure contains lone pairs";
                        else if (tmpUpper.StartsWith("CONTAINS_ONLY_HLP"))
                            result += "Structure consisits only of hydrogens or lone pairs and is not suitable for database registration";
                        else if (tmpUpper.StartsWith("CONTAINS_QUERY"))
                            result += "Structure has query features";
                        else if (tmpUpper.StartsWith("CONTAINS_REACTIONINFO"))
                            result += "Structure has query reaction centers";
                        else if (tmpUpper.StartsWith("CONTAINS_RGROUP"))
                            result += "Structure contains Rgroups";
                        else if (tmpUpper.StartsWith("CONTAINS_A_APOINT"))
                            result += "Structure contains an attachment point";
                        else if (tmpUpper.StartsWith("CONTAINS_V3000FEATURES"))
                            result += "Structure contains V3000 molfile format features";
                        else if (tmpUpper.StartsWith("CONTAINS_MOL"))
                            result += "Structure has no reaction";
                        else if (tmpUpper.StartsWith("CONTAINS_RXN"))
                            result += "Structure contains reaction";
                    }
                    else if (tmpUpper.StartsWith("INVALID_"))
                    {
                        // INVALID_CHIRAL and the stereomarks codes exclude their _DIRECT forms
                        // here, so those forms fall through to their own messages further down.
                        if (tmpUpper.StartsWith("INVALID_A_APOINT"))
                            result += "Structure contains an invalid attachment point";
                        else if (tmpUpper.StartsWith("INVALID_CHIRAL") && !tmpUpper.StartsWith("INVALID_CHIRAL_DIRECT"))
                            result += "Structure contains a chiral flag that will be removed upon database registration";
                        else if (tmpUpper.StartsWith("INVALID_COORDS2D"))
                            result += "Structure has atoms with 3D coordinates";
                        else if (tmpUpper.StartsWith("INVALID_COORDS3D"))
                            result += "Structure has atoms with 2D coordinates and no bond marks";
                        else if (tmpUpper.StartsWith("INVALID_EXPLICIT_H"))
                            result += "Structure contains explicit hydrogens, which are not necessary for defining stereochemistry, and will be removed upon database resgistration";
                        else if (tmpUpper.StartsWith("INVALID_HLP"))
                            result += "Structure contains an invalid hydrogen or 'lone pair'";
                        else if (tmpUpper.StartsWith("INVALID_RCG_RGROUPGENERIC"))
                            result += "Structure contains an invalid generic structure";
                        else if (tmpUpper.StartsWith("INVALID_RGROUP"))
                            result += "Structure contains invalid Rgroups";
                        else if (tmpUpper.StartsWith("INVALID_SGROUP"))
                            result += "Structure contains invalid Sgroups";
                        else if (tmpUpper.StartsWith("INVALID_SGRRCG"))
                            result += "Structure contains invalid Sgroups for registration";
                        else if (tmpUpper.StartsWith("INVALID_SSSQUERY"))
                            result += "Structure contains an invalid SSS query";
                        else if (tmpUpper.StartsWith("INVALID_RSSQUERY"))
                            result += "Structure contains an invalid RSS query";
                        else if (tmpUpper.StartsWith("INVALID_STEREOMARKS") && !tmpUpper.StartsWith("INVALID_STEREOMARKS_MEMBERS_DIRECT"))
                            result += "Structure contains invalid stereo bond marks that will be removed upon database registration";
                        else if (tmpUpper.StartsWith("INVALID_STEREOMARKS_MEMBERS") && !tmpUpper.StartsWith("INVALID_STEREOMARKS_MEMBERS_DIRECT"))
                            result += "Structure contains invalid stereo bond marks that will be removed upon database registration";
                        else if (tmpUpper.StartsWith("INVALID_STRUCTURETYPE"))
                            result += "Structure consists of an invalid structure type.  Cannot be registered to a database";
                        else if (tmpUpper.StartsWith("INVALID_TRANSFORM"))
                            result += "Structure is not suitable for use as a rule for Transform";
                        else if (tmpUpper.StartsWith("INVALID_CHIRAL_DIRECT"))
                            result += "Structure contains a chiral flag that will be removed upon Seltezo Direct database registration";
                        else if (tmpUpper.StartsWith("INVALID_STEREOMARKS_MEMBERS_DIRECT"))
                            result += "Structure contains invalid stereo bond marks that will be removed upon Seltezo Direct database registration";
                        else if (tmpUpper.StartsWith("INVALID_STEREOGROUPS "))
                            result += "Structure contains invalid stereochemistry groups";
                        else if (tmpUpper.StartsWith("INVALID_STEREOGROUPS_REG2D"))
                            result += "Structure contains stereochemistry groups that are invalid for registration into a 2D database";
                        else if (tmpUpper.StartsWith("INVALID_STEREOGROUPS_REG3D"))
                            result += "Structure contains stereochemistry groups that are invalid for registration into a 3D database";
                        else if (tmpUpper.StartsWith("INVALID_STEREOGROUPS_QUERY2D"))
                            result += "Structure contains invalid 2D stereochemistry group query feature";
                        else if (tmpUpper.StartsWith("INVALID_STEREOGROUPS_QUERY3D"))
                            result += "Structure contains invalid 3D stereochemistry group query feature";
                        else if (tmpUpper.StartsWith("INVALID_STEREOGROUPS_CLASSIC"))
                            result += "Structure contains stereochemistry groups that are invalid for the stereochemistry that preceded the Enhanced Stereochemistry of Cheshire 3.0";
                        else
                            result += tmpUpper;
                    }
                }
                // Stops at the last code. Otherwise everything after the first space becomes the
                // new remaining text.
                if (input.IndexOf(" ") < 0)
                    break;
                input = input.Substring(input.IndexOf(" ") + 1);
            }

            // When no code produced any text, the remaining input is returned as it is. After the
            // loop that is only the last code, not the whole original string.
            if (result == string.Empty)
                return input;
            else
                return result;
        }
    }
}
