/*
 * Keeps one lazily created table of the attribute names that searches accept, keyed by the
 * lower-case name, with the preferred spelling as the value. Contain lowercases a name before
 * looking it up. GetEnumerator hands out the raw pairs, and GetAll collects every preferred
 * spelling. All three go through the same instance, which is built and filled on first access.
 */
using System;
using System.Collections;

namespace TcpServerLib.LDAP.ClientApplications.Common
{
    /// <summary>
    /// This class should be used to keep track of which attributes supported by seraching within the server.
    /// </summary>
    internal class SupportedAttributes
    {
        private static SupportedAttributes _instance;
        /// <summary>
        /// Keys stay lower case so lookups ignore case; values keep the mixed-case spelling that
        /// GetAll returns.
        /// </summary>
        private Hashtable _attributes;

        private SupportedAttributes()
        {
            _attributes = new Hashtable();
            Fill();
        }

        /// <summary>
        /// Hashtable.Add throws on a repeated key, so each entry needs its own key, and a key with
        /// upper-case letters could never match Contain.
        /// </summary>
        private void Fill()
        {
            _attributes.Add("cn","cn");
            _attributes.Add("commonname","commonName");
            _attributes.Add("display-name","display-name");
            _attributes.Add("displayname","displayname");
            _attributes.Add("sn","sn");
            _attributes.Add("surname","surname");
            _attributes.Add("givenname","givenname");
            _attributes.Add("mail","mail");
            _attributes.Add("othermailbox","otherMailbox");
            _attributes.Add("objectclass","objectClass");
            _attributes.Add("defaultnamingcontext","defaultNamingContext");
        }

        private static SupportedAttributes Instance
        {
            get
            {
                if (_instance == null)
                {
                    _instance = new SupportedAttributes();
                }
                return _instance;
            }
        }
        private static Hashtable Attributes
        {
            get { return Instance._attributes; }
        }
        
        public static bool Contain(string attribute)
        {
            // A null name throws at ToLowerInvariant; "CommonName" becomes "commonname" and is
            // found.
            return Instance._attributes.Contains(attribute.ToLowerInvariant());
        }
        public static IEnumerator GetEnumerator()
        {
            return Instance._attributes.GetEnumerator();
        }
        /// <summary>
        /// Returns values rather than keys, in hash-table order, so the result includes
        /// "commonName" rather than "commonname" and has no fixed order.
        /// </summary>
        public static string[] GetAll()
        {
            ArrayList items = new ArrayList();
            foreach (string item in Attributes.Keys)
            {
                items.Add(Attributes[item]);
            }
            return items.ToArray(typeof(string)) as string[];
        }
    }
}
