/*
 * Resolves chemical text to a Molfile through the PubChem PUG web service, and reports whether
 * that service answers. NameLookup submits the text as InChI and asks for it to be standardized.
 * It then polls with waitForCompletion until the job is no longer queued or running, or 60 seconds
 * pass. On success it fetches the standardized SMILES and converts it locally to a Molfile.
 * PollService submits a fixed InChI and reports whether that submission succeeds. Every call goes
 * through one static PUG client, so the credential setting made in PollService carries over to
 * later lookups.
 */
using System;
using static CALSARIX.Draw.Editor.EditorControl.StructureResolver.ChemTextService;
using CALSARIX.Draw.StructureConversion;
using Seltezo.Draw.StructureResolver.NameService.PubChemWeb.gov.nih.nlm.ncbi.pubchem;

namespace Seltezo.Draw.StructureResolver.NameService.PubChemWeb
{
    public class PubChem : IChemTextService
    {
        /// <summary>
        /// Shared by all instances and by every call, so settings made on it persist between calls.
        /// </summary>
        private static PUG pug_ws = new PUG();

        private enum OutcomeType { Success, Timeout, Error };
        
        public bool AllowAvailabilityLookup()
        {
            return true;
        }

        public bool AllowManualAvailabilityLookup()
        {
            return true;
        }

        public bool CreateDictionaryEntry()
        {
            return true;
        }

        /// <summary>
        /// Returns three slots: the Molfile, the source label and the format label. On a failed
        /// submission or an exception, only slot 0 is set, to an empty string. On a timeout or an
        /// error, every slot stays null.
        /// </summary>
        public string[] NameLookup(string ChemText, string ChemTextType, string Token)
        {
            string[] retVal = new string[3];
            try
            {
                string rid = pug_ws.InputStructure(ChemText, FormatType.eFormat_InChI);
                StatusType status = pug_ws.GetOperationStatus(rid);
                // The status is read once, straight after submission, so any status but success
                // ends the lookup here, including queued or running.
                if (status != StatusType.eStatus_Success)
                {
                    System.Console.Error.WriteLine("InputStructure(\"{0}\") failed", ChemText);
                    retVal[0] = "";
                    return retVal;
                }
                // rid is passed by ref, so later status and result calls use whatever value
                // Standardize leaves in it.
                pug_ws.Standardize(ref rid);
                System.Console.Out.WriteLine("Standardize({0}): {1}", ChemText, rid);
                PubChem.OutcomeType outcome = waitForCompletion(rid, TimeSpan.FromSeconds(60));

                if (outcome == OutcomeType.Timeout)
                {
                    System.Console.Error.WriteLine("Could not get \"{0}\" standardized within reasonable timespan", ChemText);
                }
                else if (outcome == OutcomeType.Error)
                {
                    System.Console.Error.WriteLine("Standardization of \"{0}\" failed: {1}", ChemText, pug_ws.GetStatusMessage(rid));
                }
                else
                {
                    // A CID of -1 is only logged as unavailable and does not stop the lookup.
                    int id = pug_ws.GetStandardizedCID(rid);
                    System.Console.Out.WriteLine("CID({0}): {1}", ChemText, id != -1 ? id.ToString() : "unavailable");
                    string retrieved = pug_ws.GetStandardizedStructure(rid, FormatType.eFormat_SMILES);
                    System.Console.Out.WriteLine("InChI({0}): {1}", ChemText, retrieved);
                    
                    // SmilesToMolfile returns an empty string if the conversion throws.
                    retVal[0] = SmilesToMolfile(retrieved);
                    retVal[2] = "InChI";
                    retVal[1] = "PubChem";
                }
                return retVal;
            }
            catch (Exception ex)
            {
                retVal[0] = "";
                return retVal;
            }
        }

        /// <summary>
        /// Slot 0 stays "No Service" unless the submission reports success. If an exception is
        /// thrown, slot 1 holds its message.
        /// </summary>
        public string[] PollService(string Token)
        {
            string[] retVal = new string[2];
            try
            {
                retVal[0] = "No Service";
                pug_ws.UseDefaultCredentials = true;
                string rid = pug_ws.InputStructure("InChI=1/C6H6/c1-2-4-6-5-3-1/h1-6H", FormatType.eFormat_InChI);

                if (pug_ws.GetOperationStatus(rid) == StatusType.eStatus_Success)
                {
                    retVal[0] = "Good Service";
                    retVal[1] = "";
                }

                return retVal;
            }
            catch (Exception ex)
            {
                retVal[1] = ex.Message;
                return retVal;
            }
        }

        /// <summary>
        /// Converts a SMILES string to a Molfile.
        /// </summary>
        private String SmilesToMolfile(string strSmilesText)
        {
            try
            {
                StructureConverter molConverter = new StructureConverter();
                molConverter.Smiles = strSmilesText;
                return molConverter.MolfileString;
            }
            catch
            {
                return string.Empty;
            }
        }


        /// <summary>
        /// Polls once per second. For example, with a 60-second timeout, a job still running at the
        /// check made after 60 seconds have elapsed yields Timeout. HitLimit and TimeLimit are
        /// treated like Success, and any other final status is Error.
        /// </summary>
        private static OutcomeType waitForCompletion(string rid, TimeSpan timeout)
        {
            DateTime starttime = DateTime.Now;
            StatusType status = pug_ws.GetOperationStatus(rid);
            while ((status == StatusType.eStatus_Queued) || (status == StatusType.eStatus_Running))
            {
                if ((DateTime.Now - starttime) >= timeout)
                {
                    return OutcomeType.Timeout;
                }
                System.Threading.Thread.Sleep(TimeSpan.FromSeconds(1.0));
                status = pug_ws.GetOperationStatus(rid);
            }
            if ((status != StatusType.eStatus_Success) && (status != StatusType.eStatus_HitLimit) && (status != StatusType.eStatus_TimeLimit))
                return OutcomeType.Error;
            return OutcomeType.Success;
        }
    }
}
