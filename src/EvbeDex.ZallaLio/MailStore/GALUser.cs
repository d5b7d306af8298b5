/*
 * Holds one user's display name, email, GUID, full name and LDAP visibility, and writes them out
 * as a single GALUser XML element.
 */
using System;
using System.Xml.Serialization;
using System.Xml;
using System.Xml.XPath;
using EvbeDex.Events;
using EvbeDex.Common;
using EvbeDex.ZallaLio.Configuration;
using EvbeDex.ZallaLio.DomainManagement;

namespace EvbeDex.ZallaLio.MailStore
{
	[Serializable]
	public class GALUser
    {
        public bool HideFromLdap;
        
        public string FullName = string.Empty;
        public string guid = string.Empty;
        public string DisplayAs = string.Empty;
        public string email = string.Empty;

        public GALUser()
        {
        }

        /// <summary>
        /// Writes into an already open writer, with the children in a fixed order; HideFromLdap is
        /// written as "True" or "False" through bool.ToString.
        /// </summary>
        internal void Save(XmlTextWriter writer)
        {
            writer.WriteStartElement("GALUser");
            writer.WriteElementString("displayas", DisplayAs);
            writer.WriteElementString("email", email);
            writer.WriteElementString("hidefromldap", HideFromLdap.ToString());
            writer.WriteElementString("guid", guid);
            writer.WriteElementString("fullname", FullName);
            writer.WriteEndElement();
        }
    }
}
