using System;
using System.Collections.Generic;
using EvbeDex.ZallaLio.MailStore;
using EvbeDex.Common;
using System.Globalization;

namespace EvbeDex.ZallaLio.MailStore
{
    /// <summary>
    /// Defines a license for syncing with Google, used to decode the license information saved to disk
    /// </summary>
    public class SyncToolLicense
    {
        /// <summary>
        /// The license for this sync tool
        /// </summary>
        public string License = "";

        /// <summary>
        /// The expiration of this tool according to the license
        /// </summary>
        public DateTime Expiration = DateTime.MinValue;

        /// <summary>
        /// Machine specific validation for this license
        /// </summary>
        public string Validation = "";

        /// <summary>
        /// Determines if the license is for the Trial edition or not
        /// </summary>
        public bool Trial = false;

        /// <summary>
        /// The expected domain for the key
        /// </summary>
        public string Domain = "";

        /// <summary>
        /// The activation key that cannot be decoded
        /// </summary>
        public string ActivationKey = "";

        private static string encKey = "ENCRYPTION_KEY_PLACEHOLDER";

        /// <summary>
        /// Constructor
        /// </summary>
        public SyncToolLicense()
        {
        }

        /// <summary>
        /// Converts a string encoded from ConverToSaveString back into a list of sync tool licenses
        /// </summary>
        /// <param name="savestrcol">A sync tool license encoded from ConvertToSaveString</param>
        /// <returns>A list of SyncToolLicense objects</returns>
        public static SyncToolLicense[] ConvertFromSaveString(string savestrcol)
        {
            List<SyncToolLicense> licList = new List<SyncToolLicense>();
            // Licenses are separated by ';' in the outer string, and each decoded license is
            // itself six ';'-separated fields. A field containing ';' breaks that license.
            string[] cols = savestrcol.Split(';');
            foreach (string savestr in cols)
            {
                SyncToolLicense lic = new SyncToolLicense();
                string decstr = CryptographyHelper.DecodeFromBase64(0, encKey, savestr);
                string[] col = decstr.Split(';');
                // A license with any other field count, or with a bad bool or date, is skipped
                // silently rather than failing the whole list.
                if (col.Length == 6)
                {
                    try
                    {
                        lic.License = col[0];
                        lic.Trial = bool.Parse(col[1]);
                        // Parsed with the invariant culture to match the invariant format used in
                        // ConvertToSaveString.
                        lic.Expiration = DateTime.Parse(col[2], CultureInfo.InvariantCulture);
                        lic.Validation = col[3];
                        lic.Domain = col[4];
                        lic.ActivationKey = col[5];
                    }
                    catch
                    {
                        continue;
                    }
                    licList.Add(lic);
                }
            }
            return licList.ToArray();
        }

        /// <summary>
        /// Converts a sync tool license list into a string that can be saved to disk
        /// </summary>
        /// <param name="lics">The list of sync tool licenses to encode</param>
        /// <returns>An encoded version of the license list</returns>
        public static string ConvertToSaveString(SyncToolLicense[] lics)
        {
            string strcol = String.Empty;
            foreach (SyncToolLicense lic in lics)
            {
                strcol += lic.ConvertToSaveString() + ";";
            }
            // Removes the final separator. An empty array gives an empty string, which on read
            // decodes one empty entry and yields no licenses.
            return strcol.Trim(';');
        }

        /// <summary>
        /// Converts this sync tool license into a string that can be saved to disk
        /// </summary>
        /// <returns>An encoded version of the license</returns>
        public string ConvertToSaveString()
        {
            // Field order here must match the column indexes read in ConvertFromSaveString.
            string strRet =
                this.License + ";" +
                this.Trial.ToString() + ";" +
                this.Expiration.ToString(CultureInfo.InvariantCulture) + ";" +
                this.Validation + ";" +
                this.Domain + ";" +
                this.ActivationKey;

            return CryptographyHelper.EncodeToBase64(0, encKey, strRet);
        }
    }
}
