/*
 * Holds the contact-import workflow's state in the ASP.NET session, each value under its own fixed
 * key. This needs HttpContext.Current to be set. Conflicts are handled as a queue: CurrentConflict
 * is always the first, and DismissCurrentConflict drops it. Reading CurrentConflict when the queue
 * is empty clears all four session values.
 */
#region

using System;
using System.Collections.Generic;
using System.Web;
using ZallaLio.RemoteInterface;
using ZallaLio.RemoteInterface.DataClasses;

#endregion

namespace RenbeRix.HelperClasses.Contacts
{
	[Serializable]
	internal static class SessionData
	{
		/// <summary>
		/// Writes null to each key. The array getters then return empty arrays, not null.
		/// </summary>
		public static void ResetSession()
		{
			Conflicts = null;
			AddressBook = null;
			CurrentGroup = null;
			UploadedContacts = null;
		}

		public static ImportContactConflict CurrentConflict
		{
			// Reading this has a side effect. Once no conflicts remain, the whole import session
			// is reset.
			get
			{
				if (Conflicts != null && Conflicts.Length > 0)
					return Conflicts[0];

				ResetSession();
				return null;
			}
		}

		public static ImportContactConflict[] Conflicts
		{
			get { return HttpContext.Current.Session["--ImportContacts_ConflictContacts--"] as ImportContactConflict[] ?? new ImportContactConflict[0]; }
			set { HttpContext.Current.Session["--ImportContacts_ConflictContacts--"] = value; }
		}

		public static AddressBook AddressBook
		{
			get { return HttpContext.Current.Session["--ImportContacts_AddressBook--"] as AddressBook; }
			set { HttpContext.Current.Session["--ImportContacts_AddressBook--"] = value; }
		}

		public static ContactGroupData CurrentGroup
		{
			get { return HttpContext.Current.Session["--ImportContacts_CurrentGroup--"] as ContactGroupData; }
			set { HttpContext.Current.Session["--ImportContacts_CurrentGroup--"] = value; }
		}

		public static ContactData[] UploadedContacts
		{
			get { return HttpContext.Current.Session["--ImportContacts_UploadedContacts--"] as ContactData[] ?? new ContactData[0]; }
			set { HttpContext.Current.Session["--ImportContacts_UploadedContacts--"] = value; }
		}

		/// <summary>
		/// Example: three queued conflicts become two. After the last one is dismissed, the next
		/// read of CurrentConflict resets the session.
		/// </summary>
		public static void DismissCurrentConflict()
		{
			if (CurrentConflict == null)
				return;

			var conflicts = new List<ImportContactConflict>(Conflicts);
			conflicts.RemoveAt(0);
			Conflicts = conflicts.ToArray();
		}
	}
}
