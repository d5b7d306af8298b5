/*
 * Maps a country code and region code to a region name read from GeoIPRegionCodes.txt beside the
 * executing assembly. The table is loaded on the first Lookup with keys in the form COUNTRY|REGION
 * in upper case. Both Lookup overloads return "N/A" for a key the table does not hold.
 */
using System;
using System.Collections;
using System.IO;
using System.Reflection;

namespace EvbeDex.ZallaLio.MailStore.GeoIP
{
    public class RegionCode
    {
        private RegionCode()
        {

        }
        static RegionCode()
        {

        }
        /// <summary>
        /// Null until the first Lookup. Load makes it non-null even when reading the file fails, so
        /// a failed load is never retried.
        /// </summary>
        public static Hashtable codelist;
        public static string Lookup(string country, string region)
        {
            if (codelist == null)
            {
                Load();
            }

            object retval = codelist[(country.ToUpper(System.Globalization.CultureInfo.InvariantCulture) + "|" + region.ToUpper(System.Globalization.CultureInfo.InvariantCulture))];
            if (retval == null)
            {
                return "N/A";
            }
            return (string)retval;
        }
        /// <summary>
        /// Expects the already joined form, such as "us|ab", because Load stores keys with a pipe
        /// between the two codes; this overload only upper-cases the argument.
        /// </summary>
        public static string Lookup(string countryAndRegion)
        {
            if (codelist == null)
            {
                Load();
            }

            object retval = codelist[countryAndRegion.ToUpper(System.Globalization.CultureInfo.InvariantCulture)];
            if (retval == null)
            {
                return "N/A";
            }
            return (string)retval;
        }
        private static void Load()
        {
            try
            {
                codelist = new Hashtable();
                string line;
                string path = Path.Combine(Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location), "GeoIPRegionCodes.txt");
                using (StreamReader sr = new StreamReader(path))
                {
                    while ((line = sr.ReadLine()) != null)
                    {
                        // Splits on the first two commas only, so a region name may itself contain
                        // commas. A line with fewer than three fields is skipped.
                        string[] lineArray = line.Split(new char[] { ',' }, 3);
                        if (lineArray.Length == 3)
                        {
                            string key = lineArray[0].Trim().ToUpper(System.Globalization.CultureInfo.InvariantCulture) + "|" + lineArray[1].Trim().ToUpper(System.Globalization.CultureInfo.InvariantCulture);
                            string value = lineArray[2].Trim();

                            // Strips one pair of surrounding quotes, so the line us, ab ,"Name, X"
                            // gives key US|AB and value Name, X. A bare pair of quotes, of length
                            // 2, is kept as it is.
                            if (value.StartsWith("\"") && value.EndsWith("\"") && value.Length > 2)
                            {
                                value = value.Substring(1, value.Length - 2);
                            }

                            // A later line with the same key replaces the earlier value.
                            codelist[key] = value;
                        }
                    }
                }

            }
            catch
            {
                // Ignore any problems loading the code list
            }
        }
    }
}
