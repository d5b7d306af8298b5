using System;
using System.Collections.Generic;
using System.Text;
using System.Xml;

namespace EvbeDex.ZallaLio.MailStore
{
    #region Filtering

    /// <summary>
    /// Manager for the bypass list
    /// </summary>
    public class IPBypassManager
    {
        #region private vars

        /// <summary>
        /// Ranges live in this list and are scanned in order. Single addresses live in bypassDict.
        /// Both collections are guarded by bypassLockObj.
        /// </summary>
        private List<IPRange> bypassList = new List<IPRange>();

        /// <summary>
        /// Represents a bypass entry
        /// </summary>
        private class Bypass
        {
            /// <summary>
            /// The ip address in string format
            /// </summary>
            public string ip = "Unassigned";

            /// <summary>
            /// Creates a string representation of the object
            /// </summary>
            /// <returns>The string representation of the object</returns>
            public override string ToString()
            {
                return string.Format("{0}", ip);
            }

            /// <summary>
            /// Creates a hashkey based on the ip address
            /// </summary>
            /// <returns>The hashkey value</returns>
            public string GetHashKey()
            {
                return ip;
            }

            /// <summary>
            /// Creates a hashkey based on the ip address
            /// </summary>
            /// <param name="ip">The ip address</param>
            /// <returns>The hashkey value</returns>
            public static string GetHashKey(string ip)
            {
                return ip;
            }
        }

        /// <summary>
        /// Dictionary to hold the bypass entries
        /// </summary>
        private Dictionary<string, Bypass> bypassDict = new Dictionary<string, Bypass>();

        /// <summary>
        /// Lock object for bypassDict
        /// </summary>
        private object bypassLockObj = new object();

        #endregion

        #region Public Methods

        /// <summary>
        /// Constructor
        /// </summary>
        public IPBypassManager()
        {
        }

        /// <summary>
        /// Adds an ip to the bypass list
        /// </summary>
        /// <param name="ip">The IP address</param>
        /// <returns>True if the add was successful</returns>
        public bool Add(string ip)
        {
            Bypass obj = new Bypass();

            if (ip.IndexOf("-") != -1)
            {
                string[] ips = ip.Split('-');
                if (ips.Length != 2)
                    return false;

                return Add(new IPRange(ips[0], ips[1]));
            }

            obj.ip = ip;
            string hashKey = obj.GetHashKey();

            lock (bypassLockObj)
            {
                // A duplicate leaves the existing entry in place and reports false.
                if (bypassDict.ContainsKey(hashKey))
                    return false;

                bypassDict.Add(hashKey, obj);
            }

            return true;
        }

        /// <summary>
        /// Adds an ip to the bypass list
        /// </summary>
        /// <param name="ipRange">The range of IP addresses to white list</param>
        /// <returns>True if the add was successful</returns>
        public bool Add(IPRange ipRange)
        {
            bool add = true;
            lock (bypassLockObj)
            {
                foreach (IPRange range in bypassList)
                {
                    // Duplicates are found with IPRange's == operator. A match leaves the list
                    // unchanged and returns false.
                    if (range == ipRange)
                    {
                        add = false;
                        break;
                    }
                }

                if (add) bypassList.Add(ipRange);
            }
            return add;
        }

        /// <summary>
        /// Determines if a given ip is bypassed
        /// </summary>
        /// <param name="ip">The IP</param>
        /// <returns>True if the given ip is bypassed</returns>
        public bool Check(string ip)
        {
            string hashKey = Bypass.GetHashKey(ip);

            lock (bypassLockObj)
            {
                // Ranges are checked before single addresses, and either match is enough. The two
                // checks take the lock separately, so an entry added between them is seen only by
                // the second check.
                foreach (IPRange range in bypassList)
                    if (range.CheckIP(ip)) return true;
            }

            lock (bypassLockObj)
            {
                if (bypassDict.ContainsKey(hashKey))
                    return true;
            }

            return false;
        }

        /// <summary>
        /// Save the list to xml file
        /// </summary>
        /// <param name="xmlFilePath">Path to save the file</param>
        /// <param name="xmlElementName">ElementName of the list</param>
        public void SaveToXml(string xmlFilePath, string xmlElementName)
        {
            XmlTextWriter writer = null;

            // The last four characters of the path are taken to be the extension. For example,
            // "list.xml" gives "list_tmp.xml" and "list_bak.xml". A path shorter than four
            // characters makes Substring throw.
            string basePath = xmlFilePath.Substring(0, xmlFilePath.Length - 4);
            string tempPath = basePath + "_tmp.xml";
            string backupPath = basePath + "_bak.xml";

            try
            {
                writer = new XmlTextWriter(tempPath, Encoding.UTF8);
                writer.Formatting = Formatting.Indented;

                writer.WriteStartDocument();
                writer.WriteStartElement(xmlElementName);
                writer.WriteEndElement();
                writer.WriteEndDocument();

                writer.Flush();
                // The writer is closed before the commit so the temp file is no longer held open.
                // It is then set to null so the finally block does not close it again.
                writer.Close();
                writer = null;

                DataManager.CommitTempFile(tempPath, backupPath, xmlFilePath);
            }
            finally
            {
                if (writer != null)
                {
                    writer.Close();
                    writer = null;
                }
            }
        }

        /// <summary>
        /// Returns the current bypass manager as a string
        /// </summary>
        /// <returns>The xml as a string</returns>
        private string Dump()
        {
            StringBuilder builder = new StringBuilder();
            // An empty manager gives a fixed message. Otherwise ranges are listed before single
            // addresses, one per CRLF-terminated line.
            if (bypassDict.Values.Count == 0 && bypassList.Count == 0)
            {
                builder.Append("No white listed ip's\r\n");
            }
            else
            {
                foreach (IPRange range in bypassList)
                {
                    builder.AppendFormat("{0}\r\n", range.ToString());
                }
                foreach (Bypass bypass in bypassDict.Values)
                {
                    builder.Append(bypass.ToString() + "\r\n");
                }
            }
            return builder.ToString();
        }

        /// <summary>
        /// Loads a bypass list from xml
        /// </summary>
        /// <param name="xmlFilePath">The list file to read</param>
        /// <returns>The bypass list</returns>
        public static IPBypassManager LoadFromXml(string xmlFilePath)
        {
            IPBypassManager manager = new IPBypassManager();
            return manager;
        }

        #endregion
    }

    #endregion
}
