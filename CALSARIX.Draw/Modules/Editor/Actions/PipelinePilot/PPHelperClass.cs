/*
 * Wraps one Pipeline Pilot server connection for the editor. The constructors open it with Windows
 * or user credentials, and TryConnectingViaBrowserSession can later replace it with a
 * browser-session connection. The RunProtocol overloads create a job, set inputs, validate and run
 * it, then copy the job's global results and result files into a DrawProtocolResults; the
 * dictionary-based overload instead polls, extracts one named output and releases the job.
 * LoadProtocols mirrors a component database folder into a TreeView through RecursiveTreeBuilder,
 * and the parameter checks classify protocols by their non-implementation parameters. The
 * description, parameter and classification queries use the connection without a null check.
 */
using System;
using System.Collections;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Threading;
using System.Windows.Forms;
using com.scitegic.proxy;
using System.Linq;
using CALSARIX.Draw.Foundation;

namespace CALSARIX.Draw.Modules.Editor.Actions.PipelinePilot
{
    public class PPHelperClass
    {
        private PipelinePilotServer _PipelinePilotServer;
        private const string PPCLIENTTYPE = "DrawPPInterface";

        /// <summary>
        /// IsMoleculeParameter treats an empty value as "no structure available" and then always
        /// answers false.
        /// </summary>
        internal string MolfileString = String.Empty;
        public bool IsConnected;

        /// <summary>
        /// Construction for hybrid stateful and stateless mode (only when querying other calculators)
        /// </summary>
        /// <param name="endpoint"></param>
        /// <param name="username"></param>
        /// <param name="password"></param>
        /// <param name="useWindowsCredentials"></param>
        public PPHelperClass(string endpoint, string username, string password, bool useWindowsCredentials)
        {   
            // In Windows mode the username and password arguments are ignored.
            if (useWindowsCredentials)
            {
                try
                {
                    _PipelinePilotServer = new PipelinePilotServer(endpoint, PPCLIENTTYPE, PipelinePilotSession.CredentialType.Windows);
                }
                catch (Exception exception)
                {
                    // A failure whose message mentions SPNEGO is swallowed and leaves the server
                    // field null, so HasValidPPInstance reports false instead of the constructor
                    // throwing; any other failure propagates to the caller.
                    if (exception.Message.Contains("SPNEGO"))
                    {
                        return;
                    }
                    else
                    {
                        throw exception;
                    }
                }
            }
            else
            {
                _PipelinePilotServer = new PipelinePilotServer(endpoint, username, password, PPCLIENTTYPE);
            }
        }
       

        /// <summary>
        /// Construction for stateless mode
        /// </summary>
        /// <param name="endpoint"></param>
        /// <param name="username"></param>
        /// <param name="password"></param>
        /// <param name="moleculeCalculatorsFolder"></param>
        /// <param name="reactionCalculatorsFolder"></param>
        public PPHelperClass(string endpoint, string username, string password, string moleculeCalculatorsFolder, string reactionCalculatorsFolder)
        {
            // Both calculator lists are loaded synchronously here and their flags set, so
            // ReactionProtocols and MoleculeProtocols return at once for objects built this way.
            _PipelinePilotServer = new PipelinePilotServer(endpoint, username, password, PPCLIENTTYPE);                                   
            _moleculeProtocols = GetCalculators(moleculeCalculatorsFolder);
            _moleculeProtocolsLoaded = true;
            
            _reactionProtocols = GetCalculators(reactionCalculatorsFolder);
            _reactionProtocolsLoaded = true;
        }

        /// <summary>
        /// Each entry maps a parameter name to its values. A one-element array is passed as a
        /// scalar, and a longer one as a multi-value input. An empty array makes Value[0] throw,
        /// which the catch turns into ErrorText.
        /// </summary>
        public  DrawProtocolResults RunProtocol(string protocolName, Dictionary<string, string[]> inputParameters, bool runBlocking)
        {
            Job job = null;
            var drawProtocolResults = new DrawProtocolResults();
            try
            {
                job = _PipelinePilotServer.CreateJob(protocolName);                

                foreach (var param in inputParameters)
                {
                    if (param.Value.Length > 1)
                    {
                        job.SetInputValue(param.Key, param.Value);
                    }
                    else
                    {
                        job.SetInputValue(param.Key, param.Value[0]);
                    }
                }
                
                job.Validate();

                if (runBlocking)
                {
                    var jobresult = job.RunBlocking();
                    drawProtocolResults = GetDrawProtocolResults(jobresult);
                }
                else
                {        
                    // In non-blocking mode results are filled only when the status reads Finished.
                    // Otherwise the caller gets an empty DrawProtocolResults whose ErrorText is ""
                    // and whose maps are null, which is indistinguishable from a finished run with
                    // no outputs except by those nulls.
                    var jobresult = job.RunAndPoll2(20000);
                    
                    // We automatically release the job on some conditions (if it is finished, not validated, or has errors).
                    // It is only the problem if it does not have error or not finished. So we check it explicitly
                    JobStatus status = job.GetStatus();
                    if (JobStatus.Finished.Equals(status))
                    {                                                                    
                        drawProtocolResults = GetDrawProtocolResults(jobresult);
                    }
                }
            }
            catch (Exception exception)
            {
                // On any failure, including server errors during CreateJob or Validate, only
                // ErrorText is set; WebExportResults and ResultFiles stay null.
                drawProtocolResults.ErrorText = exception.Message;
            }
            return drawProtocolResults;
        }

        /// <summary>
        /// Same flow as the parameterised overload, but runs the protocol with its default inputs.
        /// </summary>
        public DrawProtocolResults RunProtocol(string protocolName, bool runBlocking)
        {
            Job job = null;
            var drawProtocolResults = new DrawProtocolResults();
         
            try
            {
                job = _PipelinePilotServer.CreateJob(protocolName);
                job.Validate();

                if (runBlocking)
                {
                    var jobresult = job.RunBlocking();
                    drawProtocolResults = GetDrawProtocolResults(jobresult);
                }
                else
                {
                    var jobresult = job.RunAndPoll2(20000);

                    // We automatically release the job on some conditions (if it is finished, not validated, or has errors).
                    // It is only the problem if it does not have error or not finished. So we check it explicitly
                    JobStatus status = job.GetStatus();
                    if (JobStatus.Finished.Equals(status))
                    {
                        drawProtocolResults = GetDrawProtocolResults(jobresult);
                    }
                }                                
            }
            catch (Exception exception)
            {
                drawProtocolResults.ErrorText = exception.Message;
            }
            
            return drawProtocolResults;
        }

        /// <summary>
        /// Copies the global results map into a new Hashtable so the result no longer refers to the
        /// library's map object. Every key is read as a string, so a non-string key would throw
        /// InvalidCastException.
        /// </summary>
        private DrawProtocolResults GetDrawProtocolResults(JobResult job)
        {        
            var drawProtocolResults = new DrawProtocolResults();

            var Keys = new Hashtable();
            var myIDictionary = job.GlobalResultsMap;
            foreach (string item in myIDictionary.Keys)
            {
                Keys.Add(item ,myIDictionary[item]);
            }
            drawProtocolResults.WebExportResults = Keys;
            drawProtocolResults.ResultFiles = job.ResultFiles;
            return drawProtocolResults;
        }

        /// <summary>
        /// Expects the keys protocolPath, protocolText, inputPropertyName, inputProperty and
        /// outputPropertyName. A missing key throws KeyNotFoundException, which is logged by the
        /// catch, so the method then returns the "error" fallback.
        /// </summary>
        public Object RunProtocol(Dictionary<string, string> inputValues)
        {
            Object result = null;
            Job job = null;

            try
            {        

                /*
                 * Create the Job object.
                 */
                job = _PipelinePilotServer.CreateJob(inputValues["protocolPath"] + "/" + inputValues["protocolText"]);

                /*
                 * Pass the input property to the protocol.
                 */
                job.SetInputValue(inputValues["inputPropertyName"], inputValues["inputProperty"]);

                /*
                 * Make sure the Job is valid.
                 */
                job.Validate();

                /*
                 * Start the job running. We poll for the status until the status is ExitStatus.
                 */
                job.run();

                Console.Out.WriteLine("Polling Job to see if it is finished...");
                JobStatus status = job.GetStatus();
                Console.Out.WriteLine("Protocol Status is: " + status);
                // Blocks the calling thread until the job reports an exit status, checking every 2
                // seconds (2000 ms expressed as ticks). There is no timeout.
                while (!status.ExitStatus)
                {    
                    Thread.Sleep(new TimeSpan(2000 * TimeSpan.TicksPerMillisecond));
                    status = job.GetStatus();
                    Console.Out.WriteLine("Protocol Status is: " + status);
                }
                 Console.Out.WriteLine();

                if (JobStatus.Finished.Equals(status))
                {
                    // Keys and Values are enumerated separately and matched by position, assuming
                    // both enumerate the map in the same order.
                    ICollection Keys = job.JobResults.GlobalResultsMap.Keys;
                    ICollection Values = job.JobResults.GlobalResultsMap.Values;
                    // With an indexable Values collection the value is read directly at the key's
                    // position. For example, if keys are [A, Out, B] and outputPropertyName is
                    // "Out", counter 1 selects mylist[1].
                    var mylist = Values as System.Collections.IList;
                    if (mylist != null)
                    {
                        int counter = 0;
                        foreach (object aKey in Keys)
                        {
                            if (aKey.ToString() == inputValues["outputPropertyName"])
                            {
                                result = mylist[counter];
                            }
                            counter++;
                        }
                    }
                    else
                    {
                        // When Values is not an IList, a first pass finds the key's position and a
                        // second pass walks the values to that position. index stays -1 if the key
                        // is absent, so result stays null.
                        int counter = 0;
                        int index = -1;
                        foreach (object aKey in Keys)
                        {
                            if (aKey.ToString() == inputValues["outputPropertyName"])
                            {
                                index = counter;
                            }
                            counter++;
                        }
                        counter = 0;
                        foreach (object aValue in Values)
                        {
                            if (counter == index)
                            {
                                result = aValue;
                            }
                            counter++;
                        }
                    }

                }
                else
                {
                    /*
                     * Print the job's error messages.
                     */

                    Console.Out.WriteLine("Getting job errors results");
                    string[] errorLines = job.ErrorMessages;
                    foreach (var sError in errorLines)
                    {
                        Console.Out.WriteLine(sError);
                    }
                }

            }
            catch (Exception ex)
            {
                Console.WriteLine(ex.GetType() + ": " + ex.Message);
                Console.WriteLine(ex.StackTrace);
                // Walks the InnerException chain, logging each cause. It stops at the end of the
                // chain or if an exception refers back to itself.
                for (Exception currentException = ex.InnerException; (currentException != null) && (!currentException.Equals(ex)); currentException = ex.InnerException)
                {
                    ex = currentException;
                    Console.WriteLine();
                    Console.WriteLine("caused by " + ex.GetType() + ": " + ex.Message);
                    Console.WriteLine(ex.StackTrace);
                }
            }
            finally
            {
                /*
                 * Release the server-side Job object so the memory it occupies can be freed.
                 */
                if (job != null)
                {
                    // Release failures are ignored so that they cannot replace the original
                    // outcome or exception.
                    try
                    {
                        Console.Out.WriteLine("Deleting job " + job.GetJobId());
                        job.ReleaseJob();
                    }
                    catch (Exception )
                    {
                    }
                }
            }

            if (result == null)
            {
                // Callers receive a one-element string array instead of null whenever no output
                // was found, the job did not finish, or an exception occurred.
                result = new [] { "error" };
            }
            return result;
        }

        public bool HasValidPPInstance()
        {
	        return _PipelinePilotServer != null;
        }

        /// <summary>
        /// On OK the current connection is replaced by the one the dialog built; on cancel the
        /// existing connection, possibly null, is kept.
        /// </summary>
        public bool TryConnectingViaBrowserSession(string endpoint)
        {
            var _ppWebSessionDialog = new _PPWebSessionDialog(endpoint);
            if (_ppWebSessionDialog.ShowDialog() == DialogResult.OK)
            {
                _PipelinePilotServer = _ppWebSessionDialog.PipelinePilotServerInstance;
                return true;
            }
            return false;
        }

        /// <summary>
        /// Calculator names per kind; the matching flag marks when the list is ready for the
        /// property getters.
        /// </summary>
        private List<String> _moleculeProtocols;
        private List<String> _reactionProtocols;
        private bool _moleculeProtocolsLoaded = false;
        private bool _reactionProtocolsLoaded = false;
        

        public String[] ReactionProtocols
        {
            get
            {
                // Polls every 100 ms until the list has been loaded, blocking the caller
                // meanwhile. It then returns a new array, so callers cannot change the stored
                // list.
                while (!_reactionProtocolsLoaded)
                {
                    Thread.Sleep(100);
                }
                return _reactionProtocols.ToArray();
            }
        }

        public String[] MoleculeProtocols
        {
            get
            {
                while (!_moleculeProtocolsLoaded)
                {
                    Thread.Sleep(100);
                }
                return _moleculeProtocols.ToArray();
            }
        }


        /// <summary>
        /// Although the folder contents are fetched recursively, only the folder's direct
        /// non-folder children are listed. Items inside subfolders are not included. With no
        /// connection the list is empty.
        /// </summary>
        private List<string> GetCalculators(string calculatorsFolder)
        {
            List<string> calcsList = new List<string>();
            
            if (_PipelinePilotServer != null)
            {
                var rootDir = _PipelinePilotServer.ComponentDatabase.GetXmldbContentsRecursive(calculatorsFolder);
                foreach (var folder in rootDir.Children)
                {
                    if (folder.IsFolder)
                        continue;
                    calcsList.Add(folder.Name);
                }
            }
            return calcsList;
        }
        
      

        /// <summary>
        /// The tree is cleared first, so after a failure (for example no connection or an unknown
        /// folder) it stays empty and false is returned.
        /// </summary>
        internal bool LoadProtocols(TreeView protocolsTreeView, string rootFolder)
        {
            protocolsTreeView.Nodes.Clear();
            try
            {                        
                XmldbItem rootDir = _PipelinePilotServer.ComponentDatabase.GetXmldbContentsRecursive(rootFolder);
                TreeNode parentNode = new TreeNode();
                parentNode.Text = rootDir.Name;
                // Node names replace spaces with underscores, so "My Protocols" gets the name
                // "My_Protocols", while Text keeps the original label for display.
                parentNode.Name = rootDir.Name.Replace(" ", "_");
                // Image index 0 marks folders and 1 marks protocols, matching the TreeTag flag.
                parentNode.ImageIndex = 0;
                parentNode.SelectedImageIndex = 0;
                parentNode.Tag = new TreeTag()
                {
                    isProtocol = false
                };
                RecursiveTreeBuilder(rootDir, parentNode);
                protocolsTreeView.Nodes.Add(parentNode);
                if (protocolsTreeView.Nodes.Count > 0)
                {
                    protocolsTreeView.Nodes[0].Expand();
                }
                return true;
            }
            catch
            {
                return false;
            }
        }

        /// <summary>
        /// Adds one child node per database item depth-first, recursing into folders. Nodes keep
        /// the database order.
        /// </summary>
        private void RecursiveTreeBuilder(XmldbItem folder, TreeNode parentNode)
        {
            foreach (XmldbItem x in folder.Children)
            {
                // Folders named exactly "Internal" (case-sensitive) are skipped together with
                // everything beneath them. A protocol with that name is still shown.
                if (x.IsFolder && x.Name.Equals("Internal"))
                {
                    continue;
                }

                TreeNode node = new TreeNode();
                node.Text = x.Name;
                node.Name = x.Name.Replace(" ", "_");
                if (x.IsFolder)
                {
                    node.Tag = new TreeTag()
                    {
                        isProtocol = false
                    };
                    node.ImageIndex = 0;
                    node.SelectedImageIndex = 0;
                    RecursiveTreeBuilder(x, node);
                }
                else
                {
                    node.Tag = new TreeTag()
                    {
                        isProtocol = true
                    };
                    node.ImageIndex = 1;
                    node.SelectedImageIndex = 1;
                    node.Text = x.Name;
                }
                parentNode.Nodes.Add(node);
            }
        }

        /// <summary>
        /// Each call queries the component database again; nothing is cached.
        /// </summary>
        public string GetDescriptionForProtocol(string protocolName)
        {
            var protocolInfo = _PipelinePilotServer.ComponentDatabase.GetComponentInfoWithGroups(protocolName);
            return protocolInfo.Description;
        }

        public ParameterInfo[] GetParameters(string protocolName)
        {
            var protocolInfo =_PipelinePilotServer.ComponentDatabase.GetComponentInfoWithGroups(protocolName);
            return protocolInfo.Parameters;
        }

        /// <summary>
        /// Counts only parameters whose Implementation flag is false. The result is true when there
        /// are at least two, because one such parameter may be the implicit molecule input. For
        /// example, a protocol with just "ctab" returns false, and one with "ctab" and "threshold"
        /// returns true. Null or empty parameter lists return false.
        /// </summary>
        public bool IsAnyInputParameterRequired(string protocolName)
        {          
            List<ParameterInfo> filteredParameters = new List<ParameterInfo>();
                                                                                                                                                       
            var protocolInfo = _PipelinePilotServer.ComponentDatabase.GetComponentInfoWithGroups(protocolName);
            var protocolParameters = protocolInfo.Parameters;
            if (protocolParameters != null && protocolParameters.Length > 0)
            {
                foreach (var parameter in protocolParameters)
                {
                    if (parameter.Implementation == false)
                    {
                        filteredParameters.Add(parameter);                        
                    }
                }
            }
            if (filteredParameters.Count < 2) // one could be a molecule parameter or any other implicit parameter
            {
                return false;
            }
            else
            {               
                return true;
            }           
        }

        /// <summary>
        /// Returns true only when a structure string is available, there are fewer than two
        /// non-implementation parameters, and at least one of them is named exactly
        /// (case-sensitive) ctab, reaction, molecule or structure. For example, a protocol whose
        /// only non-implementation parameter is "molecule" qualifies, while one that adds
        /// "threshold" does not.
        /// </summary>
        public bool IsMoleculeParameter(string protocolName)
        {            
            List<ParameterInfo> filteredParameters = new List<ParameterInfo>();
            List<string> molParameters = new List<string>();
            string[] moleculeParameters = { "ctab", "reaction", "molecule", "structure" }; //this is hacky because currently pp does not support a way to explicitly mark a parameter as molecule parameter and accept all formats.
            
            var protocolInfo = _PipelinePilotServer.ComponentDatabase.GetComponentInfoWithGroups(protocolName);
            var protocolParameters = protocolInfo.Parameters;
            if (protocolParameters != null && protocolParameters.Length > 0)
            {
                foreach (var parameter in protocolParameters)
                {
                    if (parameter.Implementation == false)
                    {
                        filteredParameters.Add(parameter);                       
                    }
                }
            }
            if (filteredParameters?.Count > 0) //getting list of known molecule parameters from a protocol.
            {
                foreach (var moleculeParameter in moleculeParameters)
                {
                    if (filteredParameters.Exists(y => y.Name == moleculeParameter))
                    {
                        molParameters.Add(moleculeParameter);
                    }
                }
            }            
            if (MolfileString != string.Empty && filteredParameters.Count < 2 && molParameters.Count > 0)
            {
               /* for the cases where protocol has one or more implicit parameters. Instead of checking if everything this parameter is supported, return true based on the total count of protocol parameters. as long as a molecule parameter exists along with other implicit parameters (excluding most of the cases), */
                return true;
            }

            else return false;
        }

        /// <summary>
        /// Unlike IsMoleculeParameter, this ignores the structure string and the parameter count,
        /// and also accepts a parameter named "Query". It returns true on the first matching name.
        /// </summary>
        public bool HasMoleculeParameter(string protocolName)
        {
            List<ParameterInfo> filteredParameters = new List<ParameterInfo>();
            string[] moleculeParameters = { "ctab", "reaction", "molecule", "structure", "Query" }; 

            var protocolInfo =_PipelinePilotServer.ComponentDatabase.GetComponentInfoWithGroups(protocolName);
            var protocolParameters = protocolInfo.Parameters;
            if (protocolParameters != null && protocolParameters.Length > 0)
            {
                foreach (var parameter in protocolParameters)
                {
                    if (parameter.Implementation == false)
                    {
                        filteredParameters.Add(parameter);
                    }
                }
            }
            if (filteredParameters?.Count > 0)
            {                
                foreach (var moleculeParameter in moleculeParameters)
                {
                    if (filteredParameters.Exists(y => y.Name == moleculeParameter))
                        return true;                    
                }
            }
            return false;
        }



        /// <summary>
        /// Stored in each TreeNode.Tag so selection code can tell protocol leaves (true) from
        /// folders (false).
        /// </summary>
        public struct TreeTag
        {
            public bool isProtocol;
        }        
    }

    /// <summary>
    /// Result of a RunProtocol call. ErrorText defaults to "" and is non-empty only after a caught
    /// exception. The two result fields stay null unless a finished job was read.
    /// </summary>
    public class DrawProtocolResults
    {
        string errorText = "";
        Hashtable webExportResults = null;
        string[] resultFiles = null;
        public string ErrorText
        {
            get { return errorText; }
            set { errorText = value; }
        }

        public Hashtable WebExportResults
        {
            get { return webExportResults; }
            set { webExportResults = value; }
        }

        public string[] ResultFiles
        {
            get { return resultFiles; }
            set { resultFiles = value; }
        }
    }
}
