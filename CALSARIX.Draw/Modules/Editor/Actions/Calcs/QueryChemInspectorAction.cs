using System;
using System.Collections;
using System.ComponentModel;
using System.Windows.Forms;
using CALSARIX.Draw.Gui;

namespace CALSARIX.Draw.Modules.Editor.Actions.Calcs
{
    /// <summary>
    /// Checks various conditions including:
    /// check valence, overlap atoms and bonds
    /// There can be multiple selections of script to run.
    ///
    /// <p>Required Component:  VariableComponents</p>
    /// </summary>
    [EditorBrowsableAttribute(EditorBrowsableState.Never)]
    public class QueryChemInspectorAction : ChemistryAction
    {
        /// <summary>
        /// set the script to check valence
        /// </summary>
        public static string VALCNTSCRPT = "";

        /// <summary>
        /// set the script to check valence on export
        /// </summary>
        public static string VALEXPTSCRPT = "";

        /// <summary>
        /// set the script to check overlap atoms
        /// </summary>
        public static string OLATOMCNTSCRPT = "";

        /// <summary>
        /// set the script to export overlap atoms
        /// </summary>
        public static string OLATOMEXPTSCRPT = "";

        /// <summary>
        /// set the script to check overlap bonds
        /// </summary>
        public static string OLBONDCNTSCRPT = "";

        /// <summary>
        /// set the script to export overlap bonds
        /// </summary>
        public static string OLBONDEXPTSCRPT = "";

        /// <summary>
        /// set the script to check the query
        /// </summary>
        public static string QUERYCHECKSCRPT = "";

        /// <summary>
        /// ArrayList to get results
        /// </summary>
        private ArrayList resultVector;

        /// <summary>
        /// component value
        /// </summary>
        public const string RESULT = "result";

        /// <summary>
        /// CONTINUE performed
        /// </summary>
        public const string CONTINUE = "continue";

        /// <summary>
        /// OK performed
        /// </summary>
        public const string OK = "ok";

        /// <summary>
        /// Whether the file was successfuly contructed
        /// </summary>
        private bool loadedok;

        /// <summary>
        /// Stop perform action when OK is pressed
        /// </summary>
        private bool StopActionPerformedLoop=false;

        /// <summary>
        /// Whether the molfile is in V3000 format
        /// </summary>
        private bool _isV3000Format;

        /// <summary>
        /// Gets or sets whether the molfile is in V3000 format
        /// </summary>
        public bool IsV3000Format
        {
            get { return _isV3000Format; }
            set { _isV3000Format = value; }
        }

        /// <summary>
        /// set the script types for checking
        /// </summary>
        private string[] queryCheckList = { "RxnWithRgroup", VALCNTSCRPT, OLATOMCNTSCRPT, OLBONDCNTSCRPT, QUERYCHECKSCRPT };

        /// <summary>
        /// Constructor.
        /// <p><b> Required Component:  VariableComponents </b></p>
        /// </summary>
        /// <param name="editor"> the editor holding the actions </param>
        /// <param name="w"> The XML widget that contains the action </param>
        public QueryChemInspectorAction(GenericEditorModule editor, Widget w) : base(editor, w)
        {

            // The result widget is the only updateable command, so ActionPerformed refills just
            // that list.
            this.UpdateableCmds = new string[] { RESULT };
            try
            {
                // The script strings are assigned here rather than at declaration, so each
                // construction resets the shared static fields for every instance.
                VALCNTSCRPT = ("CALSARIXDrawValenceCheck(\"\");\n");
                VALEXPTSCRPT = ("CALSARIXDrawValenceCheck(\"export\");\n");
                OLATOMCNTSCRPT = ("CALSARIXDrawOverlappingAtomsCountAux(TRUE, \"\");\n");
                OLATOMEXPTSCRPT = ("CALSARIXDrawOverlappingAtomsCountAux(TRUE, \"export\");\n");
                OLBONDCNTSCRPT = ("CALSARIXDrawOverlappingBondsCountAux(TRUE, \"\");\n");
                OLBONDEXPTSCRPT = ("CALSARIXDrawOverlappingBondsCountAux(TRUE, \"export\");\n");
                QUERYCHECKSCRPT = ("CALSARIXDrawCheckQuery();\n");
                // The array initializer ran while the statics were still empty, so slots 1 to 4
                // must be refreshed here; slot 0 stays the "RxnWithRgroup" marker that
                // runInspector handles without a script.
                queryCheckList[1] = VALCNTSCRPT;
                queryCheckList[2] = OLATOMCNTSCRPT;
                queryCheckList[3] = OLBONDCNTSCRPT;
                queryCheckList[4] = QUERYCHECKSCRPT;
            }
            catch
            {
                Console.WriteLine("Unable to read script");
            }

        }

        /// <summary>
        /// Perform the Check operation based on the required script
        /// </summary>
        /// <param name="editor">The editor being operated on.</param>
        /// <param name="action">The event that define the changes</param>
        public override void ActionPerformed(object editor, EventArgs action)
        {
            // Nothing is checked when validation is switched off or the canvas is empty, and no
            // result list is shown.
            if (Editor.StructureValidation == GenericEditorModule.StructureCheck.NONE || Editor.Molecule.IsEmpty())
                return;


            if (Editor.EditorCheshireAccess.IsInitializedInstance)
            {

                string molfilestr = Editor.MolfileString;

                // runInspector reads this flag, so a failed load makes every script check return
                // an empty string while the R-group marker is still skipped too.
                loadedok = Editor.EditorCheshireAccess.SetTargetInstance(molfilestr);

                for (int i = 0; i < queryCheckList.Length; i++)
                {
                    string script = queryCheckList[i];
                    // The last two entries, the overlapping-bonds count and the query check, run
                    // only when the molecule has no 3D feature; the first three always run.
                    if (i < (queryCheckList.Length - 2) || !(Editor.Molecule.Has3dFeature()))
                    {
                        string result = runInspector(script);

                        // Empty results mean the check passed and are not listed.
                        if (result != null && result.Length > 0)
                        {
                            if (resultVector == null)
                                resultVector = new ArrayList();
                            resultVector.Add(result);
                        }
                    }
                }
                // The dialog list is filled and the event cancelled only when at least one check
                // reported a problem.
                if (resultVector != null && resultVector.Count > 0)
                {                    
                    // Set before firing the event so that a CONTINUE command handled during it can
                    // clear the flag and let the caller proceed.
                    StopActionPerformedLoop = true;
                    if (this.UpdateableCmds != null)
                    {
                        for (int i = 0, cnt = this.UpdateableCmds.Length; i < cnt; i++)
                        {
                            string actionToUpdate = UpdateableCmds[i];
                            Widget widget = this.GetUpdateableWidget(actionToUpdate);

                            string cmd = widget.Command;
                            Object comp = widget.Component;

                            if (RESULT.Equals(cmd) && comp is VariableComponents)
                            {
                                ((VariableComponents)comp).RemoveComponentsControls();
                                for (int j = 0; j < resultVector.Count; j++)
                                {
                                    string result = (string)resultVector[j];
                                    // A '/' in a result splits it into several display lines, and
                                    // every line of the same result carries that result's number,
                                    // e.g. "a/b" as result 2 gives " 2) a" and " 2) b".
                                    String[] lines = result.Split('/');
                                    foreach (String line in lines)
                                    {
                                        ((VariableComponents)comp).AddComponentControl(" " + (j + 1) + ") " + line);
                                    }
                                }
                            }
                        }
                    }
                    FireActionPerformedEvent(this.Editor, action);
                    // Cancelling the event stops the caller's operation unless CONTINUE was
                    // pressed.
                    if (StopActionPerformedLoop && action is CancelEventArgs)
                        ((action as CancelEventArgs)).Cancel = true;

                    // The list is emptied after display so the next run starts without the old
                    // results.
                    resultVector.RemoveRange(0, resultVector.Count);
                }
            }
        }
        /// <summary>
        /// execute the check depending on the script
        /// </summary>
        /// <param name="script">valence, overlap atoms or overlap bonds</param>
        /// <returns>The result of the check, multiple lines with \n</returns>
        private string runInspector(string script)
        {
            string result = string.Empty;
            if (Editor.EditorCheshireAccess.IsInitializedInstance)
            {
                if (loadedok)
                {
                    // The marker entry is answered from the molecule itself instead of through the
                    // script engine.
                    if (script.IndexOf("RxnWithRgroup") >= 0)
                    {
                        CALSARIX.Draw.Chemistry.Molecule curMol = this.Editor.Molecule;
                        if (curMol.IsReaction() && curMol.HasRgroup())
                            result = "This reaction has rgroup definition";
                    }
                    else
                    {
                        string returnValue;
                        bool ok = Editor.EditorCheshireAccess.RunScriptInstance(script, false, out returnValue);
                        if (ok)
                        {
                            // The scripts are compared by content against the current static
                            // strings; interning makes reference equality on the interned copies
                            // match equal text.
                            if (string.Intern(script) == string.Intern(VALCNTSCRPT)
                                || string.Intern(script) == string.Intern(OLATOMCNTSCRPT)
                                || string.Intern(script) == string.Intern(OLBONDCNTSCRPT))
                            {
                                // The count is taken as the text before the first space, e.g. "3
                                // atoms" gives 3; a reply without a space is taken whole.
                                int spaceIndex = returnValue.IndexOf(" ");
                                string countvalence = spaceIndex >= 0 ? returnValue.Substring(0, spaceIndex) : returnValue;
                                int count;
                                try
                                {
                                    count = Int32.Parse(countvalence);
                                }
                                catch
                                {
                                    // A count that does not parse is treated as zero, so no
                                    // problem is reported.
                                    count = 0;
                                }
                                if (count > 0)
                                {
                                    if (string.Intern(script) == string.Intern(VALCNTSCRPT))
                                        result = "Valence exceeded at " + (count) + " atom(s).";
                                    else if (string.Intern(script) == string.Intern(OLATOMCNTSCRPT))
                                        result = "Overlapping at " + (count) + " atom(s).";
                                    else if (string.Intern(script) == string.Intern(OLBONDCNTSCRPT))
                                        result = "Overlapping at " + (count) + " bond(s).";
                                }
                            }
                            else if (string.Intern(script) == string.Intern(QUERYCHECKSCRPT))
                            {
                                // Length is never negative, so any non-null reply is handed to the
                                // parser, including an empty one.
                                if (returnValue != null && returnValue.Length >= 0)
                                    result = ChemInspectorAction.Parse(returnValue);
                            }
                            else
                                result = returnValue;
                        }
                    }
                }
            }
            return result;

        }
        /// <summary>
        ///  when ok or continue is pressed
        /// </summary>
        /// <param name="ce">The XML widget that contains the action </param>
        public override void CommandPerformed(CommandEventArgs ce)
        {

            string actionCmd = ce.Command;
            if (OK.Equals(actionCmd))
            {
            }
            else if (CONTINUE.Equals(actionCmd))
            {
                // Clearing the flag before the cancel check in ActionPerformed lets the pending
                // operation go ahead.
                StopActionPerformedLoop = false;
            }
        }
    }
}
