/*
 * Splits uploaded contacts into conflicts and direct imports.
 */
using System.Collections.Generic;
using ZallaLio.RemoteInterface;
using ZallaLio.RemoteInterface.DataClasses;

namespace RenbeRix.HelperClasses.Contacts
{
	internal static class ImportContactFilter
	{
		public static void ImportContacts(AddressBook addressBook, ContactData[] newContacts, out ImportContactConflict[] conflicts)
		{
			var conflictContacts = new List<ImportContactConflict>();
			var saveContacts = new List<ContactData>();
			
			// A contact with similar matches becomes a conflict. Any other contact is added to the
			// session's address book and to its current group, if there is one.
			foreach (ContactData contact in newContacts)
			{
				ContactData[] similarities = addressBook.GetSimilarContacts(contact);
				if (similarities.Length > 0)
					conflictContacts.Add(new ImportContactConflict
					{
						NewContact = contact,
						ConflictingContacts = similarities
					});
				else
				{
					if (SessionData.CurrentGroup != null)
						SessionData.CurrentGroup.AddContact(contact);

					SessionData.AddressBook.AddContact(contact);
					saveContacts.Add(contact);
				}
			}

			// Saves only when at least one contact was added. A batch made up only of conflicts
			// sends nothing.
			if (saveContacts.Count > 0)
				addressBook.Save();

			conflicts = conflictContacts.ToArray();
		}
	}
}
