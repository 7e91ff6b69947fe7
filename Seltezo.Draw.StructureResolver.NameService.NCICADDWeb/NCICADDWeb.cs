/*
 * Resolves a chemical text to a molfile by requesting its SMILES as XML from a web resolver, and
 * checks whether that resolver answers. The constructor replaces the field's initial base address
 * with a value from the application settings, so requests use the configured address. NameLookup
 * downloads the reply, decodes it as ASCII, takes the first "data" element and converts its SMILES
 * text to a molfile. PollService sends a fixed query and reports status as a string pair.
 */
using System;
using System.Net;
using System.Xml;

namespace Seltezo.Draw.StructureResolver.NameService.NCICADDWeb
{
    public class NCICADDWeb : CALSARIX.Draw.Editor.EditorControl.StructureResolver.ChemTextService.IChemTextService
    {
        private string url = @"http://cactus.nci.nih.gov/chemical/structure/";

        public NCICADDWeb()
        {
            init();
        }

        private void init()
        {
            url = Properties.Settings.Default.NCICADDWebUrl;
        }

        public string[] NameLookup(String ChemText, String ChemTextType, string Token)
        {
            // Slots are molfile, source label and the second attribute of the data element; if the
            // download fails or returns nothing, all three stay null, while a parse or conversion
            // failure sets them to empty strings.
            var names = new string[3];

            var xml = string.Empty;
            try
            {
                WebClient client = new WebClient();
                // ChemText is escaped before being appended to the path; any download failure
                // leaves xml empty.
                var responsedata = client.DownloadData(new Uri(url + Uri.EscapeDataString(ChemText) + "/smiles/xml"));
                // ASCII decoding turns any byte above 127 into '?'.
                xml = (new System.Text.ASCIIEncoding()).GetString(responsedata);
            }
            catch
            {
            }
            try
            {
                if (!string.IsNullOrEmpty(xml))
                {
                    var resultDom = new XmlDocument();
                    var reader = XmlReader.Create(new System.IO.StringReader(xml));
                    try
                    {
                        resultDom.Load(reader);
                        var nodes = resultDom.GetElementsByTagName("data");
                        // With no "data" element, nodes[0] is null and the resulting exception is
                        // caught, blanking all three slots.
                        var smi = nodes[0].InnerText;
                        names[0] = CALSARIX.Draw.Chemistry.IO.CaldaDexAPIIO.SMILESToMolfileString(smi);
                        names[1] = "NCI/CADD";
                        // The attribute is chosen by position, not by name.
                        names[2] = nodes[0].Attributes[1].InnerText;
                    }
                    catch
                    {
                        names[0] = string.Empty;
                        names[1] = string.Empty;
                        names[2] = string.Empty;
                    }
                }
            }
            catch
            {
            }
            return names;
        }

        public string[] PollService(string Token)
        {
            var serviceStatus = new string[2];
            serviceStatus[0] = "No Service";

            var xml = string.Empty;
            try
            {
                WebClient client = new WebClient();
                // "CCC" is a fixed probe query.
                var responsedata = client.DownloadData(new Uri(url + "CCC/smiles/xml"));
                xml = (new System.Text.ASCIIEncoding()).GetString(responsedata);
            }
            catch
            {
            }
            try
            {
                var resultDom = new XmlDocument();
                // If the download failed, xml is empty, Load throws, and the result is "No
                // Service" plus the exception message; any well-formed reply counts as "Good
                // Service".
                var reader = XmlReader.Create(new System.IO.StringReader(xml));
                try
                {
                    resultDom.Load(reader);
                    var nodes = resultDom.GetElementsByTagName("data");
                    serviceStatus[0] = "Good Service";
                    serviceStatus[1] = "";
                }
                catch (Exception e)
                {
                    serviceStatus[1] = e.Message;
                    return serviceStatus;
                }
            }
            catch
            {
            }
            return serviceStatus;
        }

        /// <summary>
        /// Each of these capability flags returns true unconditionally.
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
    }
}
