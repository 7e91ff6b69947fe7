/*
 * Runs the structure checks the user has ticked in the editor's check list and shows any failure
 * messages in a result panel. ActionPerformed takes the molfile text and calls QueryCheck.
 * QueryCheck walks Editor.CheckKindList, sends each included entry by its command to an inherited
 * check method, and collects the text of each failure. When failures exist, the messages are
 * written into the VariableComponents widget registered under RESULT and the action event is
 * fired. The StopActionPerformedLoop flag is set when failures are found and cleared by a CONTINUE
 * command; it decides whether a cancellable action event is cancelled.
 */
using System;
using System.Collections;
using System.ComponentModel;
using System.Windows.Forms;
using CALSARIX.Draw.Chemistry;
using CALSARIX.Draw.Utils;
using CALSARIX.Draw.Gui;
using CALSARIX.Draw.Modules.Editor.Dialogs;
namespace CALSARIX.Draw.Modules.Editor.Actions.Calcs
{
    /// <summary>
    /// Checks the configurable conditions including:
    /// valence check, overlap atoms and bonds, V3000 format check,
    /// query check, reaction with rgroup check.
    /// Check the conditions as required by the user in the dropdown.
    /// <p>Required Component:  VariableComponents</p>
    /// </summary>
    /// 
    [EditorBrowsableAttribute(EditorBrowsableState.Never)]
    public class ConfigurableQueryChemInspectorAction : RunChemCheckAction
    {
        /// <summary>
        /// Stop perform action when OK is pressed
        /// </summary>
        private bool StopActionPerformedLoop=false;

        /// <summary>
        ///  component value
        /// </summary>
        public const string RESULT = "result"; 

        /// <summary>
        ///  CONTINUE performed
        /// </summary>
        public const string CONTINUE = "continue";

        /// <summary>
        ///  OK performed
        /// </summary>
        public const string OK = "ok"; 
        
        /// <summary>
        /// Constructor.
        ///<p><b> Required Component:  VariableComponents </b></p>
        /// </summary>
        /// <param name="editor"> the editor holding the actions </param>
        /// <param name="w"> The XML widget that contains the action </param>
        public ConfigurableQueryChemInspectorAction(GenericEditorModule editor, Widget w) : base(editor, w)
        {
            // Registering RESULT lets GetUpdateableWidget find the result panel widget in
            // ActionPerformed.
            this.UpdateableCmds = new string[] { RESULT };
        }

        /// <summary>
        /// Performs the Check operation
        /// </summary>
        /// <param name="editor">The editor being operated on.</param>
        /// <param name="action">The event that define the changes</param>
        public override void ActionPerformed(object editor, EventArgs action)
        {
           
            // Nothing is checked when validation is off or the molecule is empty; the result panel
            // is then left as it was.
            if (Editor.StructureValidation == GenericEditorModule.StructureCheck.NONE || Editor.Molecule.IsEmpty())
                return;

            // molfileString is an inherited field that QueryCheck also reads, so it must be set
            // before QueryCheck is called.
            molfileString = this.Editor.MolfileString;
            if (!string.IsNullOrEmpty(molfileString))
            {
                ArrayList resultVector =null;
                resultVector = QueryCheck();
                // QueryCheck returns null when no check is configured or none failed. It can
                // return an empty list when a failing check gave no text. Both cases skip the
                // display.
                if (resultVector != null && resultVector.Count > 0)
                {                    
                    // The flag is set before the event fires; a CONTINUE command reaching
                    // CommandPerformed clears it and so keeps the event from being cancelled
                    // below.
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
                                // The panel was cleared just above, then every line of every
                                // message is added, numbered by the message it came from.
                                for (int j = 0; j < resultVector.Count; j++)
                                {
                                    string result = (string)resultVector[j];
                                    // A message may hold several lines separated by '/', and all
                                    // of them get the same number: message 2 "A/B" gives " 2) A"
                                    // and " 2) B".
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
                    // Only a CancelEventArgs can be cancelled; other event types pass unchanged
                    // even when failures were found.
                    if (StopActionPerformedLoop && action is CancelEventArgs)
                        ((action as CancelEventArgs)).Cancel = true;

                    resultVector.RemoveRange(0, resultVector.Count);
                }
            }
        }
        /// <summary>
        ///  execute the check depending on the script
        /// </summary>
        /// <returns>Results</returns>       
        internal ArrayList QueryCheck()
        {
            ArrayList resultVector = null;
            // With no check kinds configured, no check runs and the method returns null.
            if ((Editor.CheckKindList != null) && (Editor.CheckKindList.Count > 0))
            {
                bool ok;
                 ok=true;
                string resultStr = String.Empty;
                if (!string.IsNullOrEmpty(molfileString))
                {
                    // V3000 is detected by the substring anywhere in the molfile text; the R-group
                    // test below uses the inherited IsV3000Format flag set here.
                    if (molfileString.Contains("V3000"))
                    {
                        IsV3000Format = true;
                    }
                    else
                    {
                        IsV3000Format = false;
                    }
                }
                // An R-group in a V3000 molfile stops all other checks and returns this one
                // message.
                if ((this.Editor.Molecule.HasRgroup() == true) && (IsV3000Format))
                {
                    resultStr = "Check does not support SCSR format with Rgroups.";
                    ok = false;
                    if (resultVector == null)
                        resultVector = new ArrayList();
                    if (!string.IsNullOrEmpty(resultStr))
                        resultVector.Add(resultStr);
                    return resultVector;
                }
                for (int i = 0; i < Editor.CheckKindList.Count; i++)
                {
                    CheckKind ck = Editor.CheckKindList[i] as CheckKind;
                    if (ck.Include)
                    {
                        // Each included entry's Command picks one inherited check, which returns
                        // false on failure and puts its message in resultStr.
                        switch (ck.Command)
                        {
                            case "CHECK":
                                ok = GeneralQueryCheck(out resultStr, false, IsCheckQuery);
                                break;
                            case "VALENCECHECK":
                                ok = ValenceCheck(out resultStr, false);
                                break;
                            case "ATOMOVERLAP":
                                ok = AtomOverlapCheck(out resultStr, false);
                                break;
                            case "BONDOVERLAP":
                                ok = BondOverlapCheck(out resultStr, false);
                                break;

                            case "V3000CHECK":                                                                       
                                ok = V3000FormatCheck(out resultStr, false);
                                
                                break;

							case "RXNWITHRGROUP": 
                                ok = CheckRxnWithRgroup(out resultStr);
                                break; 
                        }
                    }
                    else
                        ok = true;
                    if (!ok)
                    {
                        if (resultVector == null)
                            resultVector = new ArrayList();
                        // A failed check's message is added only if it has text; a failure with
                        // empty text creates the list without adding to it.
                        if (!string.IsNullOrEmpty(resultStr))
                            resultVector.Add(resultStr);
                    }
                }
            }
            
            // Messages come back in CheckKindList order; null means no configured check failed.
            return resultVector;
        }
        /// <summary>
        /// Checks if selected Check Type
        /// </summary>
        /// <returns>check type</returns>
        private CheckType GetCheckType()
        {            
            if (Editor.CheckTypeList!=null)
            {
                foreach (CheckType ct in Editor.CheckTypeList)
                {
                    // Returns the first included CheckType in list order, or null when the list is
                    // null or none is included.
                    if (ct.Include)
                        return ct;
                }
            }
            return null;           
        }
      /// <summary>
       /// Occurs on ok or continue
      /// </summary>
      /// <param name="ce">The XML widget that contains the action</param>
        public override void CommandPerformed(CommandEventArgs ce)
        {

            string actionCmd = ce.Command;
            // OK changes nothing, so the flag stays as ActionPerformed set it and a cancellable
            // event is still cancelled.
            if (OK.Equals(actionCmd))
            {
            }
            else if (CONTINUE.Equals(actionCmd))
            {
                // CONTINUE clears the flag, so the cancel step in ActionPerformed lets the event
                // through.
                StopActionPerformedLoop = false;
            }
        }
    }
}
