using System;
using System.Collections;
using System.IO;
using System.Xml.Serialization;
using LandaTia.oedrawaddin;

namespace CALSARIX.Draw.Chemistry.IO
{
    /// <summary>
    /// Name &lt;-&gt; structure through the LandaTia naming add-in (LandaTia.oedrawaddin), and
    /// the user's custom name dictionary that is handed to it (kept as an XML file).
    /// </summary>
    public static class LandaTiaIO
    {
        private static LandaTiaCustomDictionary customDictionary = new LandaTiaCustomDictionary();

        /// <summary>The entries of the custom dictionary (replaced as a whole by its browser).</summary>
        public static LandaTiaCustomDictionary CustomDictionary
        {
            get { return customDictionary; }
            set { customDictionary = value ?? new LandaTiaCustomDictionary(); }
        }

        /// <summary>True when the naming add-in is licensed and can convert.</summary>
        public static bool isAvailable
        {
            get
            {
                try { return oedrawaddin.OEIsDrawAddinLicensed(); }
                catch (Exception) { return false; }
            }
        }

        /// <summary>The IUPAC name of the molecule; throws ApplicationException when it can't be named.</summary>
        public static string MoleculeToIUPAC(Molecule mol, CheshireAccess cheshire)
        {
            if (mol == null || mol.IsEmpty()) return string.Empty;
            return MolfileStringToIUPAC(mol.MolfileString, true);
        }

        /// <summary>The IUPAC name of a molfile; on failure throws (throwOnError) or gives "".</summary>
        public static string MolfileStringToIUPAC(string molfile, bool throwOnError)
        {
            OEDrawResult result = new OEDrawResult();
            if (!string.IsNullOrEmpty(molfile) && oedrawaddin.OEMolFileToName(result, molfile))
                return result.ToString();
            if (throwOnError)
                throw new ApplicationException(isAvailable ? "The structure could not be named." : "The naming add-in is not available (no licence).");
            return string.Empty;
        }

        /// <summary>The structure of an IUPAC (or custom dictionary) name; null when it can't be converted.</summary>
        public static Molecule IUPACToMolecule(string name)
        {
            OEDrawResult result = new OEDrawResult();
            if (string.IsNullOrEmpty(name) || !oedrawaddin.OENameToMolFile(result, name.Trim()))
                return null;
            return new MoleculeIO().ReadMoleculeFromString(result.ToString());
        }

        /// <summary>Hands the entry to the naming add-in: 0 added, 1 name known, 2 structure known, 3 both.</summary>
        public static uint AddToDictionary(LandaTiaCustomDictionaryEntry entry)
        {
            return oedrawaddin.OEAddToDictionary(entry.SMILESString, entry.Name);
        }

        /// <summary>Adds name/SMILES to the add-in and the custom dictionary; gives an error text, or "" when added.</summary>
        public static string AddToDictionary(string name, string smiles, string source)
        {
            LandaTiaCustomDictionaryEntry entry = new LandaTiaCustomDictionaryEntry(name, smiles, source, DateTime.Now);
            switch (AddToDictionary(entry))
            {
                case 1: return "Error: Duplicate Name";
                case 3: return "Error: Duplicate Name and Structure";
            }
            customDictionary.Elements.Add(entry);
            return string.Empty;
        }

        /// <summary>Reads the dictionary file and hands its entries to the add-in.</summary>
        public static void LoadUserDictionary(string fileName)
        {
            using (FileStream fs = File.OpenRead(fileName))
                CustomDictionary = (LandaTiaCustomDictionary)new XmlSerializer(typeof(LandaTiaCustomDictionary)).Deserialize(fs);
            foreach (LandaTiaCustomDictionaryEntry entry in customDictionary.Elements)
                AddToDictionary(entry);
        }

        public static void SaveUserDictionary(string fileName)
        {
            using (FileStream fs = File.Create(fileName))
                new XmlSerializer(typeof(LandaTiaCustomDictionary)).Serialize(fs, customDictionary);
        }
    }

    /// <summary>The user's custom name dictionary (entries: LandaTiaCustomDictionaryEntry).</summary>
    public class LandaTiaCustomDictionary
    {
        [XmlArrayItem(typeof(LandaTiaCustomDictionaryEntry))]
        public ArrayList Elements { get; set; } = new ArrayList();
    }

    /// <summary>One name -&gt; structure (SMILES) entry, with where it came from and when.</summary>
    public class LandaTiaCustomDictionaryEntry
    {
        public string Name { get; set; }
        public string SMILESString { get; set; }
        public string Source { get; set; }
        public DateTime Date { get; set; }

        public LandaTiaCustomDictionaryEntry() { }

        public LandaTiaCustomDictionaryEntry(string name, string smiles, string source, DateTime date)
        {
            Name = name; SMILESString = smiles; Source = source; Date = date;
        }
    }
}
