/*
 * Resolves, caches and stores the product's license edition. A key comes from license.txt in the
 * deploy directory, then from the settings read through DrawUtil, and if none is found, a 30-day
 * trial key is generated. ValidateAndGetEdition first compares the key with the built-in keys.
 * Otherwise it decodes the key into "Name: value" fields separated by ';' and checks product,
 * version, edition and trial dates. GetLicense resolves the key lazily on its first call and
 * caches the result under Lock; SetLicense replaces the cache with a validated key.
 */
using System;
using System.IO;
using System.Text;
using System.Globalization;
using com.rallebex.csinline;

namespace CALSARIX.Draw.Utils
{
	/// <summary>
	/// Summary description for LicenseKey.
	/// </summary>
	public class LicenseKey
	{
        private const string LicenseKeyName = "License";
        private const string LicenseTypeKeyName = "Type";

        private LicenseKey()
        {
        }

        /// <summary>
        /// Indexed by (int)License, so the order must match the enum values 0 to 6: ValidTrial
        /// gives "Trial", DRAW_EMBED gives "Embedded", and so on through DEMO.
        /// </summary>
        public static string[] EditionStrings = { "Trial", "Embedded", "Standard", "Enterprise", "Academic", "Bridenex", "DEMO"};

        /// <summary>
        /// Empty means not yet resolved. Reads and writes in this class go through Lock.
        /// </summary>
        private static LicenseKey.License license = LicenseKey.License.Empty;
        public static object Lock = new object();

        /// <summary>
        /// Determines whether the license key is valid. If it is, it sets it as the current global one
        /// </summary>
        /// <param name="licensekey"></param>
        /// <returns></returns>
        public static bool SetLicense(string licensekey)
        {
            LicenseKey.License l = ValidateAndGetEdition(licensekey);

            // Expired trials and unrecognised keys are rejected, leaving the stored key and the
            // cached license as they were.
            if (l != LicenseKey.License.Empty && l != LicenseKey.License.ExpiredTrial)
            {
                DrawUtil.GetUserKey(LicenseKeyName);

                DrawUtil.SetUserKey(LicenseKeyName, licensekey);
                // The edition name is stored next to the key by using the enum value as an index
                // into EditionStrings.
                DrawUtil.SetUserKey(LicenseTypeKeyName, EditionStrings[(int)l]);

                lock (Lock)
                {
                    license = l;
                }
                return true;
            }

            return false;
        }

        public static string GetLicenseKey()
        {
            string key = null;

            // A deploy-directory license.txt takes precedence. If the file exists, even an empty
            // one, the settings lookups and trial creation below are skipped.
            string deploydir = DrawUtil.GetDeployDirectory();

            if (deploydir != null)
            {
               string file = deploydir + "license.txt";
               if (File.Exists(file))
                    key = DrawUtil.ReadFileToString(file).Trim();
            }

            if (key == null)
            {
                key = DrawUtil.GetKey(LicenseKeyName);

                if (key == null || key.Length <= 0)
                    key = DrawUtil.GetUserKey(LicenseKeyName);

                // Could not find the trial key? Lets create one now!
                // This happens when the user moves, or copies the 
                // execution files to another location.
                if (key == null || key.Length < 3)
                {
                    // A trial key is generated only when a "Path" setting exists.
                    if (DrawUtil.GetKey("Path") != null)
                    {
                        // create a 30 day Trial license
                        string plain = MakeClearTextKey(ProgramNameValue, EditionStrings[0],
                            EditionValue, DateTime.Now, DateTime.Now.AddDays(30), null, ProgramNameValue);

                        // Create the 3 char random start to the key
                        string seed = GetRandomSeed(); 

                        // Encode
                        string encoded = CSInline.csEncodeChimeString(seed + plain);
                        // A stored key has the form: three random letters, then the encoded text
                        // of the same seed plus the plain text. GetLicenseFields strips both
                        // seeds.
                        key = seed + encoded;

                        DrawUtil.SetUserKey(LicenseKeyName, key);
                        // GetLicense takes Lock again, which .NET monitors allow on the same
                        // thread. Its lookup finds the user key just written.
                        DrawUtil.SetUserKey(LicenseTypeKeyName, EditionStrings[(int)GetLicense()]);
                    }
                }
            }
            return key;
        }

        public static License GetLicense()
        {
            lock (Lock)
            {
                // Resolve the license if it has not been done yet
                if (license == License.Empty)
                    license = ValidateAndGetEdition(GetLicenseKey());
                return license;
            }
        }


        /// <summary>
        /// Builds fields such as "Product: Draw;Edition: Trial;Version: …", adding "Key Expiry"
        /// only for Trial and adding Customer and Key By only when they are non-empty.
        /// </summary>
        public static string MakeClearTextKey(string programname, string edition, string version,
            DateTime creationdate, DateTime trialend, string customer, string creator)
        {
            StringBuilder sb = new StringBuilder();

            sb.Append(ProgramNameKey + programname);
            sb.Append(";" + EditionKey + edition);
            sb.Append(";" + VersionKey + version);

            // The invariant "d" format gives MM/dd/yyyy, the form ValidateAndGetEdition parses
            // back with the invariant culture.
            sb.Append(";" + KeyCreatedKey + creationdate.Date.ToString("d", CultureInfo.InvariantCulture));
            if (edition.Equals("Trial"))
            {
                sb.Append(";" + KeyExpiryKey + trialend.Date.ToString("d", CultureInfo.InvariantCulture));
            }

            if (customer != null && customer.Length > 0)
                sb.Append(";" + CustomerKey + customer);

            if (creator != null && creator.Length > 0)
                sb.Append(";" + KeyByKey + creator);

            return sb.ToString();
        }

        public static string[] GetLicenseFields(string licensekey)
        {
            // Look at the start of key. The first 3 chars are random and junk
            if (licensekey != null && licensekey.Length > 3)
            {
                // The first three characters of the key are its outer random seed and are not
                // encoded.
                string cleartext = CSInline.csDecodeChimeString(licensekey.Substring(3, licensekey.Length - 3));
                // The decoded text starts with its own copy of the seed, so three more characters
                // are stripped before splitting on ';'. A result of three characters or fewer
                // gives null.
                if (cleartext != null && cleartext.Length > 3)
                {
                    // Strip the seed and then split the rest into lines
                    return cleartext.Substring(3).Split(';');
                }
            }
            return null;
        }

        public static string GetLicenseField(string[] fields, string fieldname)
        {
            string value = null;
            if (fields!=null && fields.Length > 0)
            {
                foreach (string field in fields)
                {
                    // Matching is by prefix, and the first matching field wins.
                    if (field.StartsWith(fieldname))
                    {
                        value = field.Substring(fieldname.Length);
                        break;
                    }
                }
            }
            return value;
        }

        /// <summary>
        /// This method is for validating the license key. This is used only from Draw.
        /// </summary>
        /// <param name="licensekey"></param>
        /// <returns></returns>
        private static License ValidateAndGetEdition(string licensekey)
        {
            License license2 = License.Empty;

            if (licensekey != null)
            {
                // The built-in keys are compared exactly before any decoding is tried. An EE match
                // falls through to the final return, while the others return at once.
                if (licensekey.Equals(EELicense))
                {
                    license2 = License.DRAW_EE;
                }
                else if (licensekey.Equals(SELicense))
                {
                    return License.DRAW_SE;
                }
                else if (licensekey.Equals(EmbedLicense))
                {
                    return License.DRAW_EMBED;
                }
                else if (licensekey.Equals(ACLicense))
                {
                    return License.DRAW_AC;
                }
                else // try parsing the key
                {
                    string[] fields = GetLicenseFields(licensekey);


                    string productname = GetLicenseField(fields, ProgramNameKey);
                    // The product name only has to contain "Draw". A null fields array also ends
                    // here, so fields is non-null from this point on.
                    if (productname == null || !productname.Contains(ProgramNameValue))
                    {
                        return license2;
                    }

                    string version = GetLicenseField(fields, VersionKey);
                    // The key's version must equal EditionValue exactly, so a key made for another
                    // major.minor version resolves to Empty.
                    if (!EditionValue.Equals(version))
                    {
                        return license2;
                    }

                    string edition = GetLicenseField(fields, EditionKey);

                    // An edition string not listed here leaves the result Empty.
                    if (edition != null)
                    {
                        if (edition.Equals("Enterprise"))
                            license2 = License.DRAW_EE;
                        else if (edition.Equals("Standard"))
                            license2 = License.DRAW_SE;
                        else if (edition.Equals("DEMO"))
                            license2 = License.DEMO;
                        else if (edition.Equals("Academic"))
                            license2 = License.DRAW_AC;
                        else if (edition.Equals("Bridenex"))
                            license2 = License.DRAW_BST;
                        else if (edition.Equals("Embedded"))
                            license2 = License.DRAW_EMBED;
                        else if (edition.Equals("Trial"))
                        {
                            // A trial stays expired unless both dates are present and the current
                            // date lies between them.
                            license2 = License.ExpiredTrial;

                            // MM/dd/yyyy
                            string created = null;
                            string expiry = null;
                            for (int i = 0; i < fields.Length; i++)
                            {
                                if (fields[i].StartsWith(KeyCreatedKey))
                                {
                                    created = fields[i].Substring(KeyCreatedKey.Length);
                                    if (expiry != null)
                                        break;
                                }
                                else if (fields[i].StartsWith(KeyExpiryKey))
                                {
                                    expiry = fields[i].Substring(KeyExpiryKey.Length);
                                    if (created != null)
                                        break;
                                }
                            }

                            if (created != null && expiry != null)
                            {
                                // A malformed date makes DateTime.Parse throw, and the exception
                                // propagates to the caller.
                                DateTime D1 = DateTime.Parse(created, CultureInfo.InvariantCulture);

                                DateTime D2 = DateTime.Parse(expiry, CultureInfo.InvariantCulture);
                                DateTime now = DateTime.Now.Date;

                                // License is valid only if the current date is between the creation date
                                // and the expiry date.  
                                // If created <= now <= expiry
                                if (D1.CompareTo(now) <= 0 && now.CompareTo(D2) <= 0)
                                {
                                    // Both bounds are inclusive and compared at day precision. A
                                    // key created today with expiry thirty days ahead gives
                                    // ValidTrial and 30 remaining days, and on the expiry day
                                    // itself it gives 0.
                                    license2 = License.ValidTrial;
                                    _daysToEndOfTrial = D2.Subtract(now).Days;
                                }
                                else
                                    _daysToEndOfTrial = -1;
                            }
                        }
                    }
                }
            }

            return license2;
        }

        /// <summary>
        /// Set only while a trial key is being validated: it is the days remaining, -1 when out of
        /// range, and 0 until then.
        /// </summary>
        private static int _daysToEndOfTrial = 0;

        /// <summary>
        /// Number of days to the end of trial. licensekey must be the valid tiral key.
        /// </summary>
        public static int DaysToEndOfTrial
        {
            get { return _daysToEndOfTrial; }
        }

        private static Random random = new Random();

        public static string GetRandomSeed()
        {
            byte[] bytes = new byte[3];
            random.NextBytes(bytes);

            // Each byte is mapped to an uppercase letter A to Z. For example, byte 200 gives 200 %
            // 26 = 18, and 18 + 65 = 83, which is 'S'.
            char c1 = (char)(bytes[0] % 26 + 65);
            char c2 = (char)(bytes[1] % 26 + 65);
            char c3 = (char)(bytes[2] % 26 + 65);

            return (c1.ToString() + c2.ToString() + c3.ToString());
        }


        // The following are the hard coded keys for Draw
        internal const String EELicense = "EE_LICENSE_KEY_PLACEHOLDER";
        internal const String SELicense = "SE_LICENSE_KEY_PLACEHOLDER";
        internal const String ACLicense = "AC_LICENSE_KEY_PLACEHOLDER";
        internal const String DEMOLicense = "DEMO_LICENSE_KEY_PLACEHOLDER";
        internal const String EmbedLicense = "EMBED_LICENSE_KEY_PLACEHOLDER";

        public const string ProgramNameKey = "Product: ";
        public const string ProgramNameValue = "Draw";
        public const string EditionKey = "Edition: ";
        public const string VersionKey = "Version: ";
        public const string KeyExpiryKey = "Key Expiry: ";
        public const string KeyCreatedKey = "Key Created: ";
        public const string KeyByKey = "Key By: ";
        public const string CustomerKey = "Customer: ";

        public const string KeySeparator = ";";

        /// <summary>
        /// Compared with the Version field of parsed keys, and written into generated trial keys.
        /// </summary>
        public readonly static string EditionValue = CALSARIX.Draw.Utils.Version.MajorDotMinor;

        /// <summary>
        /// Values 0 to 6 index EditionStrings. Empty is -1 and is never used as an index by
        /// SetLicense.
        /// </summary>
        public enum License
        {
            Empty = -1,
            ValidTrial,
            DRAW_EMBED,
            DRAW_SE,
            DRAW_EE,
            DRAW_AC,
            DRAW_BST,
            DEMO,
            ExpiredTrial,
            /// <summary>
            /// ValidateAndGetEdition never returns these two values.
            /// </summary>
            IXLARIX = ExpiredTrial + 1, BializeBeta = ExpiredTrial + 2 // no key gives these
        }
    }
}
