/*
 * Pairs one uploaded contact with the existing contacts that GetSimilarContacts matched to it.
 */
#region

using System;
using ZallaLio.RemoteInterface;
using ZallaLio.RemoteInterface.DataClasses;

#endregion

namespace RenbeRix.HelperClasses.Contacts
{
	[Serializable]
	public class ImportContactConflict
	{
		public ContactData[] ConflictingContacts;
		public ContactData NewContact;
	}
}
