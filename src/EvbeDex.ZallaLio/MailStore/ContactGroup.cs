using System;
using System.Xml;
using System.Collections;
using System.Collections.Generic;
using EvbeDex.ZallaLio.MailStore.DataSets;

namespace EvbeDex.ZallaLio.MailStore
{
	/// <summary>
	/// Class containing data for a contact group that exists in the users addressbook
	/// </summary>
	public class ContactGroup
	{
        private string m_id;
		private string m_name;
		private ArrayList m_ContactIDs;

        /// <summary>
        /// Creates a new contactgroup with the given name
        /// </summary>
        /// <param name="name"></param>
		public ContactGroup(string name)
		{
            // New IDs are uppercase GUID strings in the default hyphenated form.
            m_id = System.Guid.NewGuid().ToString().ToUpperInvariant();
			m_name = name;
			m_ContactIDs = new ArrayList();
		}

        /// <summary>
        /// Gets the unique ID belonging to this contactgroup
        /// </summary>
        public string ID { get { return m_id; } }

        /// <summary>
        /// Rewrites this groups unique ID to the given ID (for data conversion)
        /// </summary>
        public void RewriteUniqueContactGroupID(string id)
        {
            // This normalizes the ID through Guid, so any GUID format is accepted and stored as
            // uppercase hyphenated. Non-GUID input throws FormatException.
            m_id = new Guid(id).ToString().ToUpperInvariant();
        }
		
		/// <summary>
		/// The name of this contact group
		/// </summary>
		public string Name { get { return m_name; } }
	
		/// <summary>
		/// Returns an array of the addresses who are members of this group
		/// </summary>
        public string[] ContactIDs { get { return m_ContactIDs.ToArray(typeof(string)) as string[]; } }

        /// <summary>
        /// Rewrites the IDs of the contacts in this group
        /// </summary>
        public void RewriteContactIDs(string[] ids)
        {
            m_ContactIDs = new ArrayList(ids);
        }

        /// <summary>
        /// Adds a contact(s) to the list
        /// </summary>
        /// <param name="contact"></param>
        public void Add(ContactInfo contact)
        {
            // Removing first keeps each contact ID at most once and moves a re-added contact to
            // the end.
            Remove(contact);
            m_ContactIDs.Add(contact.ID);
        }

        /// <summary>
        /// Removes a contact(s) from the list
        /// </summary>
        /// <param name="contact"></param>
        public void Remove(ContactInfo contact)
        {
            m_ContactIDs.Remove(contact.ID);
        }

		/// <summary>
		/// Saves this ContactGroup object into an xml object that the given writer is writing for
		/// </summary>
		/// <param name="writer"></param>
		/// <returns></returns>
		public void Write(XmlTextWriter writer)
		{
			// Write our info to the xml object
			writer.WriteStartElement("ContactGroup");
            writer.WriteAttributeString("ID", m_id);
			writer.WriteAttributeString("Name", m_name);

            foreach (string contactID in m_ContactIDs)
                writer.WriteElementString("ContactID", contactID);
			
			writer.WriteEndElement();
		}
		
		/// <summary>
		/// Reads the xml from the passed in XmlTextReader to construct a new ContactGroup object
		/// </summary>
		/// <param name="reader"></param>
		/// <returns></returns>
		public static ContactGroup Read(XmlTextReader reader)
		{
			// Element names are matched case-insensitively. A group with no attributes is rejected
			// without advancing the reader.
			if (reader.NodeType != XmlNodeType.Element || reader.Name.ToLowerInvariant() != "contactgroup" || !reader.HasAttributes)
				return null;
			
			string id = reader.GetAttribute("ID");
			string name = reader.GetAttribute("Name");

            ArrayList contactIds = new ArrayList();
			string nodeName = string.Empty;
			
			if (!reader.IsEmptyElement)
			{
				while (reader.Read())
				{
					// Reading stops at this group's end tag or at the next group's start tag. In
					// the second case the reader is left on that next element.
					if ((reader.NodeType == XmlNodeType.Element && reader.Name.ToLowerInvariant() == "contactgroup") || (reader.NodeType == XmlNodeType.EndElement && reader.Name.ToLowerInvariant() == "contactgroup"))
						break;
					else if (reader.NodeType == XmlNodeType.Element && !reader.IsEmptyElement && reader.Name.ToLowerInvariant() == "contactid")
						nodeName = reader.Name.ToLowerInvariant();
					else if (reader.NodeType == XmlNodeType.Text && nodeName == "contactid")
					{
                        contactIds.Add(reader.Value);
						nodeName = string.Empty;
					}
				}
			}

            // These are checked after the element is consumed, so the reader has advanced even
            // when null is returned.
            if (name == null || id == null)
                return null;

            // The stored ID is taken as-is here, without the uppercase normalization done by the
            // constructor and by RewriteUniqueContactGroupID.
            return new ContactGroup(name) { m_id = id, m_ContactIDs = contactIds };
		}
	}
}
