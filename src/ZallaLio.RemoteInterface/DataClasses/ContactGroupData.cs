using System;
using System.Collections;

namespace ZallaLio.RemoteInterface.DataClasses
{
	/// <summary>
	/// Summary description for ContactGroupData.
	/// </summary>
	[Serializable()]
	public class ContactGroupData
	{
		#region Constructors
		public ContactGroupData() 
		{
			// A new group gets a fresh upper-case GUID as its ID. Setting ID afterwards replaces
			// it, for groups that already exist on the server.
			m_id = Guid.NewGuid().ToString().ToUpperInvariant();
			m_ContactIDs = new ArrayList();
		}
		#endregion
		#region Accessors		

		public string ID
		{
			get{return m_id;}
			set{m_id = value;}
		}
		
		public string Name
		{
			get{return m_name;}
			set{m_name = value;}
		}

		public string[] ContactIDs
		{
			// Returns a copy, so changing the returned array does not change the group's members.
			get { return (string[])m_ContactIDs.ToArray(typeof(string)); }
			// Copies the given array into a new list. Later edits to the caller's array are not
			// seen here. A null value throws.
			set{m_ContactIDs = new ArrayList(value);}
		}

		#endregion
		#region Public methods

		/// <summary>
		/// Adds a contact to the group
		/// </summary>
		/// <remarks>This method is additive.  It will not overwrite any contacts in the group.</remarks>
		/// <param name="contact">Contact member to add to the group</param>
		public void AddContact(ContactData contact)
		{
			// Remove any duplicate records
			RemoveContact(contact);
			// Add the contact
			m_ContactIDs.Add(contact.guid);
		}

		/// <summary>
		/// Adds a contact to the group
		/// </summary>
		/// <remarks>This method is additive.  It will not overwrite any contacts in the group.</remarks>
		/// <param name="id">ID of the contact to add to the group</param>
		public void AddContact(string id)
		{
			// Remove any duplicate records
			RemoveContact(id);
			// Add the contact
			m_ContactIDs.Add(id);
		}

		/// <summary>
		/// Removes a contact from the group
		/// </summary>
		/// <param name="contact"></param>
		public void RemoveContact(ContactData contact)
		{
			// A null contact is ignored here. AddContact with a null contact still dereferences it
			// and throws.
			if (contact != null)
				RemoveContact(contact.guid);
		}

		/// <summary>
		/// Removes a contact from the group
		/// </summary>
		/// <param name="id"></param>
		public void RemoveContact(string id)
		{
			// ArrayList.Remove removes only the first match and does nothing if the ID is absent.
			// AddContact removes first and then adds, so an ID appears at most once and moves to
			// the end of the list.
			m_ContactIDs.Remove(id);
		}

		/// <summary>
		/// Renames the group
		/// </summary>
		/// <param name="newName">The new name for the group</param>
		public void Rename(string newName)
		{
			m_name = newName;
		}
		#endregion

		#region Data Members
		private string m_id;
		private string m_name;
		private ArrayList m_ContactIDs;
		#endregion
	}
}
