/*
 * Turns text the user typed, either a compound identifier or a name, into a structure string by
 * querying a remote molecule web service through its generated proxy, and answers the editor's
 * chem-text service interface. PollService first checks DNS reachability through ConnectionExists,
 * then asks the service which molecule flags the key grants. NameLookup sends text starting with
 * "mfcd" or "brn" to a source-id search and anything else to a name search, whose first record
 * DisplayFirstRow reduces to a structure, its sources and the matched name type. Both build their
 * requests through GetSingleRowServiceRequest, so each call returns at most one record. Exceptions
 * raised inside the service calls are caught and reported through the returned string arrays.
 */
using System;
namespace Seltezo.Draw.StructureResolver.NameService.DGWeb
{
    /// <summary>
    /// Using the DiscoveryGate Service.
    /// </summary>
    public class DG : CALSARIX.Draw.Editor.EditorControl.StructureResolver.ChemTextService.IChemTextService
    {
        /// <summary>
        /// Substituted for the caller's key whenever PollService or NameLookup receives "internal"
        /// in any letter case.
        /// </summary>
        const string dgkey = "YOUR_DISCOVERYGATE_LICENSE_KEY";
        /// <summary>
        /// Shared proxy field, replaced with a new instance by every NameLookup call and by every
        /// PollService call that finds the host reachable, so it holds only the latest one.
        /// </summary>
        com.discoverygate.www.DiscoveryGate _ws;
        #region IChemTextService Members

        /// <summary>
        /// The three interface answers below are fixed at true, and nothing in this class changes
        /// them.
        /// </summary>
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
        #endregion

        /// <summary>
        /// Resolves the configured test host name through DNS and returns true if any returned
        /// address equals the stored test IP. If none matches but DNS returned at least one
        /// address, the first address is saved as the new test IP and true is still returned. It is
        /// false only when resolution returns no addresses or throws. For example, if the stored IP
        /// differs and DNS returns two addresses, the first is saved and the next call matches it
        /// directly.
        /// </summary>
        private bool ConnectionExists()
        {
            try
            {
                bool connectionExists = false;
                System.Net.IPAddress[] addresses = System.Net.Dns.GetHostAddresses(Seltezo.Draw.StructureResolver.NameService.DGWeb.Properties.Settings.Default.ConnectionTestFQDN);
                foreach (System.Net.IPAddress IpAddress in addresses)
                {
                    if (IpAddress.ToString() == Seltezo.Draw.StructureResolver.NameService.DGWeb.Properties.Settings.Default.ConnectionTestIP) 
                    { connectionExists = true; 
                        break;
                    }
                } 

                if (connectionExists == false && (addresses.GetLength(0)) > 0)
                {
                    // Save persists the updated IP in the settings store, so the next check
                    // compares against it.
                    Seltezo.Draw.StructureResolver.NameService.DGWeb.Properties.Settings.Default.ConnectionTestIP = addresses[0].ToString();
                    Seltezo.Draw.StructureResolver.NameService.DGWeb.Properties.Settings.Default.Save();
                    connectionExists = true;
                }
                return connectionExists;
            }
            catch { return false; }
        }
        /// <summary>
        /// Returns a two-element array: [0] is the status text and [1] the error message. [0]
        /// starts as "No Service" and becomes "Good Service", with [1] emptied, only when the host
        /// is reachable and the service lists IDENTIFICATION among the key's molecule flags. A
        /// reachable host without that flag leaves [1] null.
        /// </summary>
        public string[] PollService(string key)
        {
            string[] result = new string[2];
            if (key.ToLower() == "internal")
            {
                key = dgkey;
            }
            try
            {
                result[0] = "No Service";
                if (ConnectionExists() == true)
                {
                    _ws = new Seltezo.Draw.StructureResolver.NameService.DGWeb.com.discoverygate.www.DiscoveryGate();
                    var req = GetSingleRowServiceRequest(key);
                    var act = new com.discoverygate.www.getServiceInformation() { arg0 = req };
                    var response = _ws.getServiceInformation(act);
                    // If the response carries no flag array, the foreach throws and the catch
                    // below puts the message in [1] while [0] stays "No Service".
                    com.discoverygate.www.MoleculeRetrievalFlags[] mflags = response.@return.moleculeFlags;
                    foreach (var mflag in mflags)
                        if (mflag == com.discoverygate.www.MoleculeRetrievalFlags.IDENTIFICATION)
                        {
                            result[0] = "Good Service";
                            result[1] = "";
                        }
                }
                return result;
            }
            catch (Exception exp)
            {
                result[1] = exp.Message;
                return result;
            }
        }
        /// <summary>
        /// Fills [0] with the structure, [1] with "DG: " plus datasource text and [2] with the kind
        /// of identifier matched. Any exception inside the try replaces the whole result with a
        /// one-element array holding an empty string, so callers must check the length before
        /// reading [1] or [2].
        /// </summary>
        public string[] NameLookup(string strTextString, string Type, string Key)
        {
            if (Key.ToLower() == "internal")
            {
                Key = dgkey;
            }
            string[] result = new string[3];
            _ws = new Seltezo.Draw.StructureResolver.NameService.DGWeb.com.discoverygate.www.DiscoveryGate();
            var ret = new Seltezo.Draw.StructureResolver.NameService.DGWeb.com.discoverygate.www.MoleculeResults();
            try
            {
                if (strTextString.ToLower().StartsWith("mfcd") | strTextString.ToLower().StartsWith("brn"))
                {
                    com.discoverygate.www.ServiceRequest request = GetSingleRowServiceRequest(Key);
                    com.discoverygate.www.SourceId[] inputs = new Seltezo.Draw.StructureResolver.NameService.DGWeb.com.discoverygate.www.SourceId[1];
                    inputs[0] = new com.discoverygate.www.SourceId();
                    // An "mfcd" identifier is sent as typed with the ACD datasource, while a "brn"
                    // identifier loses its prefix, so "brn123" is sent as "123" against XFRAE.
                    if (strTextString.ToLower().StartsWith("mfcd"))
                    {
                        inputs[0].compoundId = strTextString;
                        inputs[0].datasource = com.discoverygate.www.Datasource.ACD;
                        result[2] = "CALSARIX Number";
                    }
                    else if (strTextString.ToLower().StartsWith("brn"))
                    {
                        inputs[0].compoundId = strTextString.Replace("BRN", "").Replace("brn", "");
                        inputs[0].datasource = com.discoverygate.www.Datasource.XFRAE;
                        result[2] = "BRN";
                    }

                    com.discoverygate.www.getMoleculesBySourceId act = new com.discoverygate.www.getMoleculesBySourceId() { arg0 = request, arg1 = inputs };
                    ret = _ws.getMoleculesBySourceId(act).@return;
                    // If a positive count comes with records that cannot be read, [0] is blanked.
                    // Because containedCount is still above zero, the name search below is then
                    // skipped and the blank result is returned.
                    try
                    {
                        if (ret.containedCount > 0)
                        {//Matched.
                            result[0] = ret.records[0].sourceSummary[0].structure;
                            result[1] = "DG: " + ret.records[0].sourceSummary[0].datasource;
                            return result;
                        }
                    }
                    catch { result[0] = ""; }
                }
                // Runs when the source-id search returned no records. Text without either prefix
                // reaches it through the ret constructed before the try.
                if (ret.containedCount == 0) //wasn't an MFCD or a BRN #, let's search more
                {
                    com.discoverygate.www.ServiceRequest request = GetSingleRowServiceRequest(Key);
                    string[] inputs = new string[1];
                    // The literal "NEMA Key=" prefix is removed only from the text sent to the
                    // service.
                    inputs[0] = strTextString.Replace("NEMA Key=", "");
                    com.discoverygate.www.getMoleculesByNames act = new com.discoverygate.www.getMoleculesByNames() { arg0 = request, arg1 = inputs };
                    ret = _ws.getMoleculesByNames(act).@return;
                    // The untrimmed text is passed on, so DisplayFirstRow matches names against it
                    // as typed, prefix included.
                    result = DisplayFirstRow(ret, strTextString);
                }
            }
            catch
            {
                result = new string[1];
                result[0] = "";
            }
            return result;
        }

#pragma warning disable 1591
        /// <summary>
        /// Takes the structure from record 0, falling back to its first source summary when the
        /// record's own structure is null. A name value matches when it equals the text ignoring
        /// case, or when it starts with "l-" or "d-" and the rest equals the text, so "L-Alanine"
        /// matches "alanine". [2] gets the type label of the first matching name and [1] the
        /// distinct datasources of matching names. With zero records, [0] is "" and [1] and [2]
        /// stay null.
        /// </summary>
        private string[] DisplayFirstRow(com.discoverygate.www.MoleculeResults aMol, string strTextString)
        {
            string[] result = new string[3];
            try
            {
                if (aMol.containedCount > 0)
                {
                    result[0] = aMol.records[0].structure;
                    if (result[0] == null)
                    { result[0] = aMol.records[0].sourceSummary[0].structure; }
                }
                else
                { result[0] = ""; }

                if (result[0] != "")
                {
                    result[2] = "";
                    try
                    {
                        // Stays 0 when nothing matches, so the datasource scan below then covers
                        // every name entry.
                        int nameIndex = 0;
                        if (aMol.records[0].names != null)
                        {
                            for (int namesIndex = 0; namesIndex < aMol.records[0].names.Length; namesIndex++)
                            {
                                try
                                {
                                    for (int valuesIndex = 0; valuesIndex < aMol.records[0].names[namesIndex].values.Length; valuesIndex++)
                                    {
                                        try
                                        {
                                            //First, strictly match the entered text
                                            if (aMol.records[0].names[namesIndex].values[valuesIndex].ToLower() == strTextString.ToLower())
                                            {
                                                // Known service type names are mapped to display
                                                // labels, and any other type passes through as its
                                                // enum text.
                                                if (aMol.records[0].names[namesIndex].typeSpecified)
                                                {
                                                    string tmptype = aMol.records[0].names[namesIndex].type.ToString();
                                                    if (tmptype == "NAME") tmptype = "Name";
                                                    if (tmptype == "OHSNUMBER") tmptype = "OHSNumber";
                                                    if (tmptype == "MDLNUMBER") tmptype = "CALSARIXNumber";
                                                    if (tmptype == "CASNUMBER" | tmptype == "CAS") tmptype = "CASNumber";
                                                    if (tmptype == "NEMAKEY") tmptype = "NEMA Key";
                                                    result[2] = tmptype;
                                                }
                                                else { result[2] = "Unspecified Type"; }
                                                // After the break leaves the inner loop, setting
                                                // namesIndex to Length also ends the outer loop, so
                                                // the first match wins.
                                                nameIndex = namesIndex;
                                                namesIndex = aMol.records[0].names.Length;
                                                break;
                                            }
                                            //Second, check for the first two characters
                                            if (aMol.records[0].names[namesIndex].values[valuesIndex].ToLower().StartsWith("l-") ||
                                                aMol.records[0].names[namesIndex].values[valuesIndex].ToLower().StartsWith("d-"))
                                            {
                                                if (aMol.records[0].names[namesIndex].values[valuesIndex].ToLower().Substring(2) == strTextString.ToLower())
                                                {
                                                    if (aMol.records[0].names[namesIndex].typeSpecified)
                                                    {
                                                        string tmptype = aMol.records[0].names[namesIndex].type.ToString();
                                                        if (tmptype == "NAME") tmptype = "Name";
                                                        if (tmptype == "OHSNUMBER") tmptype = "OHSNumber";
                                                        if (tmptype == "MDLNUMBER") tmptype = "CALSARIXNumber";
                                                        if (tmptype == "CASNUMBER" | tmptype == "CAS") tmptype = "CASNumber";
                                                        if (tmptype == "NEMAKEY") tmptype = "NEMA Key";
                                                        result[2] = tmptype;
                                                    }
                                                    else { result[2] = "Unspecified Type"; }
                                                    nameIndex = namesIndex;
                                                    namesIndex = aMol.records[0].names.Length;
                                                    break;
                                                }
                                            }
                                        }
                                        catch { }
                                    }
                                }
                                catch { }
                            }
                            // When the record has no names, this line is not reached and [1] stays
                            // null while [2] is "".
                            result[1] = "DG: ";
                            //Determine Datasource(s)
                            try
                            {
                                // Starts at the first matching name entry and appends each
                                // matching datasource once, checked by a substring test on a
                                // leading space. Two matches from source X give "DG:  X", with two
                                // spaces, because the prefix already ends in a space.
                                for (int iter = nameIndex; iter < aMol.records[0].names.Length; iter++)
                                {
                                    for (int iter2 = 0; iter2 < aMol.records[0].names[iter].values.Length; iter2++)
                                    {
                                        //First, strictly match the entered text
                                        if (aMol.records[0].names[iter].values[iter2].ToLower() == strTextString.ToLower())
                                        {
                                            if (!result[1].Contains(" " + aMol.records[0].names[iter].datasource))
                                            {
                                                result[1] += " " + aMol.records[0].names[iter].datasource;
                                            }
                                        }
                                        else if (aMol.records[0].names[iter].values[iter2].ToLower().StartsWith("l-") |
                                            aMol.records[0].names[iter].values[iter2].ToLower().StartsWith("d-"))
                                        {
                                            if (aMol.records[0].names[iter].values[iter2].ToLower().Substring(2) == strTextString.ToLower())
                                            {
                                                if (!result[1].Contains(" " + aMol.records[0].names[iter].datasource))
                                                {
                                                    result[1] += " " + aMol.records[0].names[iter].datasource;
                                                }
                                            }
                                        }
                                    }
                                }
                            }
                            catch { }
                        }
                    }
                    catch { result[0] = ""; return result; }
                }


                return result;
            }
            catch { result[0] = ""; return result; }
        }
#pragma warning restore 1591
        /// <summary>
        /// A page with offset 0 and count 1 limits every call to its first record. The three flags
        /// request the identification, source summary and source structure data that NameLookup and
        /// DisplayFirstRow read.
        /// </summary>
        private com.discoverygate.www.ServiceRequest GetSingleRowServiceRequest(string key)
        {
            com.discoverygate.www.ServiceRequest request = new com.discoverygate.www.ServiceRequest();
            request.licenseKey = key;

            request.page = new com.discoverygate.www.DataPage() { offset = 0, count = 1 };
            request.moleculeFlags = new com.discoverygate.www.MoleculeRetrievalFlags[] { com.discoverygate.www.MoleculeRetrievalFlags.IDENTIFICATION, com.discoverygate.www.MoleculeRetrievalFlags.SOURCE_SUMMARY, com.discoverygate.www.MoleculeRetrievalFlags.SOURCE_STRUCTURE };

            return request;
        }
    }
}
