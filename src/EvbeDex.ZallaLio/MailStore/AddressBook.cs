namespace EvbeDex.ZallaLio.MailStore
{
	using System;
	using System.Xml;
	using System.Collections;
	using System.Collections.Generic;

	using global::ZallaLio.Config.Sharing;

	/// <summary>
	/// Represents an address book
	/// </summary>
	public class AddressBook
	{
		#region Properties

		/// <summary>
		/// Gets the owner of the address book
		/// </summary>
		public string Owner
		{
			get
			{
				return this.m_owner;
			}
		}

		/// <summary>
		/// Gets all of the contact groups
		/// </summary>
		public ContactGroup[] ContactGroups
		{
			get
			{
				// Returns a snapshot array; changes to it do not affect the book, and the order
				// follows the hashtable rather than insertion.
				return new ArrayList(m_ContactGroups.Values).ToArray(typeof(ContactGroup)) as ContactGroup[];
			}
		}

		#endregion
		
		#region Member Variables

		private string m_owner;
		private Hashtable m_ContactInfos;
		private Hashtable m_ContactGroups;
		private Hashtable sharesHT = new Hashtable();
		
		#endregion

		#region Construct/Destruct

		public AddressBook(string owner)
		{
			m_owner = owner;
			m_ContactInfos = new Hashtable();
			m_ContactGroups = new Hashtable();
		}

		#endregion

        #region Methods

        /// <summary>
        /// Adds a contact info
        /// </summary>
        /// <param name="contact">The contactinfo to add</param>
        public void Add(ContactInfo contact)
        {
            // Removing first makes Add replace an existing entry with the same ID instead of
            // throwing, as Hashtable.Add does on duplicates.
            Delete(contact);
            m_ContactInfos.Add(contact.ID, contact);
        }

        /// <summary>
        /// Deletes a contact info
        /// </summary>
        /// <param name="contact">The contactinfo to delete</param>
        public void Delete(ContactInfo contact)
        {
            m_ContactInfos.Remove(contact.ID);
        }
		
        /// <summary>
        /// Deletes a contact info
        /// </summary>
        /// <param name="ID">The ID of the contact to delete</param>
        public void Delete(string ID)
        {
            m_ContactInfos.Remove(ID);
        }

		/// <summary>
		/// Gets a contact
		/// </summary>
		/// <param name="id">The id of the contact</param>
		/// <returns>ContactInfo of contact if its found, null otherwise</returns>
		public ContactInfo GetContact(string id)
		{
			if (m_ContactInfos.Contains(id))
				return m_ContactInfos[id] as ContactInfo;
			else
				return null;
		}
		
		/// <summary>
		/// Gets all contacts
		/// </summary>
		/// <returns>ContactInfo Array of contacts</returns>
		public ContactInfo[] GetContacts()
		{
			return new ArrayList(m_ContactInfos.Values).ToArray(typeof(ContactInfo)) as ContactInfo[];
		}

		/// <summary>
		/// Gets all contacts that belongs to the group specified
		/// </summary>
		/// <param name="group">group to find the contacts for</param>
		/// <returns>ContactInfo Array of contacts</returns>
		public ContactInfo[] GetContacts(ContactGroup group)
		{
			ArrayList contacts = new ArrayList();
			
			// IDs that name no contact in this book are skipped silently.
			foreach (string id in group.ContactIDs)
				if (m_ContactInfos.Contains(id))
					contacts.Add(m_ContactInfos[id]);
			
			return contacts.ToArray(typeof(ContactInfo)) as ContactInfo[];
		}

        /// <summary>
        /// Adds a contact group
        /// </summary>
        /// <param name="group">The contact group to add</param>
        public void Add(ContactGroup group)
        {
            Delete(group);
            m_ContactGroups.Add(group.ID, group);
        }

        /// <summary>
        /// Deletes a contact group
        /// </summary>
        /// <param name="group">The contactgroup to delete</param>
        public void Delete(ContactGroup group)
        {
            m_ContactGroups.Remove(group.ID);
        }

        /// <summary>
        /// Writes out an address book
        /// </summary>
        /// <param name="writer">The writer to write the address book to</param>
        public void Write(XmlTextWriter writer, bool includeSpecialGroups)
        {
            writer.WriteStartElement("AddressBook");
            writer.WriteAttributeString("Owner", m_owner);
            writer.WriteStartElement("ContactGroups");
            foreach (ContactGroup group in m_ContactGroups.Values)
                group.Write(writer);
            writer.WriteEndElement(); // </ContactGroups>
            writer.WriteStartElement("Contacts");
            foreach (ContactInfo contact in m_ContactInfos.Values)
                contact.Write(writer);

            writer.WriteEndElement(); // </Contacts>

			// Shares are written after Contacts as direct children of AddressBook; Read finds them
			// in any position.
			foreach (Share share in Shares)
			{
				writer.WriteStartElement("Share");
				writer.WriteAttributeString("IsGroup", share.IsShareuserUserGroup.ToString());
				writer.WriteAttributeString("ID", share.ID);
				writer.WriteAttributeString("Access", share.Permission.ToString());
				writer.WriteEndElement();
			}

            writer.WriteEndElement(); // </AddressBook>
        }

		/// <summary>
		/// Reads an address book from an XmlTextReader
		/// </summary>
		/// <param name="reader">XmlTextReader to read from</param>
		/// <returns>Record from the XmlTextReader</returns>
		public static AddressBook Read(XmlTextReader reader, bool includeSpecialGroups)
		{
		    // The reader must be positioned on the AddressBook start element that has attributes,
		    // otherwise null is returned and nothing is consumed.
		    if (reader.NodeType != XmlNodeType.Element || reader.Name.ToLowerInvariant() != "addressbook" || !reader.HasAttributes)
		        return null;

			string owner = reader.GetAttribute("Owner");
            if(owner == null)
                owner = reader.GetAttribute("Username");
			AddressBook newBook = new AddressBook(owner);

            // Groups and contacts are gathered into local tables and swapped in at the end, which
            // replaces the empty tables the constructor created.
            Hashtable groups = new Hashtable();
            Hashtable contacts = new Hashtable();

            string section = String.Empty;

		    while(reader.Read())
			{
			    if (reader.NodeType == XmlNodeType.EndElement && reader.Name.ToLowerInvariant() == "addressbook") break;

			    if (reader.NodeType == XmlNodeType.Element && reader.Name.ToLowerInvariant() == "contactgroups")
			        section = reader.Name.ToLowerInvariant();
			    else if (reader.NodeType == XmlNodeType.EndElement && reader.Name.ToLowerInvariant() == "contactgroups")
			        section = String.Empty;
			    else if (reader.NodeType == XmlNodeType.Element && reader.Name.ToLowerInvariant() == "contactgroup")
			    {
			        ContactGroup group = ContactGroup.Read(reader);
			        // A ContactGroup outside a ContactGroups section is read but thrown away.
			        if (group != null)
			            switch (section)
			            {
			                case "contactgroups":
			                    // When IDs repeat, the first entry wins; Add on a live book would
			                    // keep the last one instead.
			                    if (!groups.Contains(group.ID)) groups.Add(group.ID, group);
			                    break;
			                default:
			                    break;
			            }
			    }
			    else if (reader.NodeType == XmlNodeType.Element && reader.Name.ToLowerInvariant() == "contacts")
			        section = reader.Name.ToLowerInvariant();
			    else if (reader.NodeType == XmlNodeType.Element && !reader.IsEmptyElement && reader.Name.ToLowerInvariant() == "contact" && section == "contacts")
			    {
			        ContactInfo info = ContactInfo.Read(reader, owner);
			        if (!contacts.Contains(info.ID))
			            contacts.Add(info.ID, info);
			    }
				else if(reader.NodeType == XmlNodeType.Element && reader.Name.ToLowerInvariant() == "share")
				{
					Share share = newBook.ReadShare(reader);
					if(share != null)
						newBook.AddShare(share);
				}
			}
            newBook.m_owner = owner;
            newBook.m_ContactGroups = groups;
            newBook.m_ContactInfos = contacts;
			return newBook;
		}

		private Share ReadShare(XmlTextReader reader)
		{
			if(reader.NodeType != XmlNodeType.Element || reader.Name.ToLowerInvariant() != "share")
				return null;
			
			string isGroup = null;
			string id = null;
			string access = null;
			
			// Reading attributes this way leaves the reader on the last attribute; the next Read
			// moves on past the element.
			for(int i = reader.AttributeCount, xx = 0; xx < i; xx++)
			{
				reader.MoveToAttribute(xx);
				switch(reader.Name.ToLowerInvariant())
				{
					case "isgroup":
						isGroup = reader.Value;
						break;
					case "id":
						id = reader.Value;
						break;
					case "access":
						access = reader.Value;
						break;
				}
			}
			try
			{

				// All three attributes are required. IsGroup is true only for "true" in any case,
				// and an unknown Access value makes the result null.
				if(id != null && isGroup != null && access != null)
					return new global::ZallaLio.Config.Sharing.Share(id, isGroup.ToLowerInvariant() == "true", (SharingPermission)Enum.Parse(typeof(SharingPermission), access, true));
			}
			catch{}
			
			return null;
		}
		
		public void AddShare(Share share)
		{
			lock (sharesHT.SyncRoot)
			{
				// Share IDs are keyed lower-cased, so adding a share with the same ID in any
				// casing replaces the earlier one.
				this.sharesHT[share.ID.ToLowerInvariant()] = share;
			}
		}

		/// <summary>
		/// Removes a share
		/// </summary>
		/// <param name="id">ID of share to remove</param>
		public void RemoveShare(string id)
		{
			lock(sharesHT.SyncRoot)
			{
				sharesHT.Remove(id.ToLowerInvariant());
			}
		}

		public Share[] Shares
		{
			get
			{ 
				lock (sharesHT.SyncRoot)
				{
					// Copies the values under the lock, so callers can iterate the result while
					// other threads change the shares.
					return new ArrayList(sharesHT.Values).ToArray(typeof(Share)) as Share[];
				}
			}
		}
        #endregion
    }
}
