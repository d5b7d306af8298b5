using System.Collections.Generic;
using System.Linq;
using ZallaLio.RemoteInterface.DataClasses;
using EvbeDex.Common.IO.Logging;
using EvbeDex.ZallaLio.Remoting;
using ZallaLio.Config;
using ZallaLio.Config.Exceptions;
using Note = ZallaLio.RemoteInterface.DataClasses.NoteData;
using TaskData = EvbeDex.ZallaLio.MailStore.TaskData;
using System;

namespace RenbeRix.HelperClasses
{
    /// <summary>
    /// These are RemoteWrappers with exclusively Collaboration methods
    /// </summary>
    public static partial class RemoteWrapper
    {
        /// <summary>
        /// Get a dictionary of contacts by email address
        /// </summary>
        /// <param name="usr">Logged in user information</param>
        /// <param name="email">Email address of the mailbox</param>
        /// <returns></returns>
        public static Dictionary<string, ContactData> GetSpecificAddressBookContacts(UserData usr, string email, List<string> ids)
        {
            // The ids list goes to the server as it stands. Any filtering or de-duplication, and
            // what comes back for ids that don't exist, is up to the server.
            return SessionCallWithConnection(usr, sessionStr => RemoteMail.mail.GetSpecificAddressBookContacts(sessionStr, email, ids));
        }

        /// <summary>
        /// Gets an address book
        /// </summary>
        /// <param name="usr">Logged in user information</param>
        /// <param name="email">Email address of the mailbox</param>
        /// <param name="contacts">Address book contacts</param>
        /// <param name="groups">Address book contact groups</param>
        /// <param name="favorites">Address book favorites</param>
        public static void GetAddressBook(UserData usr, string email, out ContactData[] contacts, out ContactGroupData[] groups, out ContactGroupData favorites)
        {
            // The out parameters rule out the shared lambda helper, so the session-timeout retry
            // is written out by hand. C# requires contacts, groups and favorites to be assigned on
            // every path that returns normally. Both the try call and the catch call assign them.
            try
            {
                RemoteMail.ThrowErrorIfNotConnected();
                using (new RemotingTracker("GetAddressBook"))
                    RemoteMail.mail.GetAddressBook(usr.SessionStr, email, out contacts, out groups, out favorites);
            }
            catch (SessionTimeOutException)
            {
                // RefreshSession takes usr by ref, so the retry below reads the renewed
                // SessionStr. This refresh must run before the retry. Swapping the order would
                // resend the expired session.
                RefreshSession(ref usr);
                // The connection is checked again because the refresh may have taken time. A
                // second SessionTimeOutException from the retry is not caught here and propagates
                // to the caller.
                RemoteMail.ThrowErrorIfNotConnected();
                using (new RemotingTracker("GetAddressBook"))
                    RemoteMail.mail.GetAddressBook(usr.SessionStr, email, out contacts, out groups, out favorites);
            }
        }

        /// <summary>
        /// Retrieve a list of contact guids modified since a date
        /// </summary>
        /// <param name="usr">Logged in user information</param>
        /// <param name="emailAddress">Email address of the mailbox</param>
        /// <param name="timeSince">Check for contacts modified since</param>
        /// <returns></returns>
        public static List<string> GetAddressBookModifications(UserData usr, string emailAddress, DateTime timeSince)
        {
            // The returned values are contact guids, not contacts. Callers fetch the full records
            // separately, for example through GetSpecificAddressBookContacts.
            return SessionCallWithConnection(usr, sessionStr => RemoteMail.mail.GetAddressBookModifications(sessionStr, emailAddress, timeSince));
        }

        /// <summary>
        /// Sets an address book
        /// </summary>
        /// <param name="usr">Logged in user information</param>
        /// <param name="email">Email address of the mailbox</param>
        /// <param name="addressBook">Address book contacts</param>
        /// <param name="groups">Address book contact groups</param>
        /// <param name="favorites">Address book favorites</param>
        public static void SetAddressBook(UserData usr, string email, ContactData[] addressBook, ContactGroupData[] groups, ContactGroupData favorites)
        {
            // This replaces the address book as a whole: contacts, groups and favorites together.
            // Anything left out of these arguments is not kept by this call.
            SessionCallWithConnection(usr, sessionStr => RemoteMail.mail.SetAddressBook(sessionStr, email, addressBook, groups, favorites));
        }

        /// <summary>
        /// Delete a single contact data from the users address book
        /// </summary>
        /// <param name="usr">Logged in user information</param>
        /// <param name="email">Email address of the mailbox</param>
        /// <param name="guid">Guid of the contact to remove</param>
        public static void DeleteContact(UserData usr, string email, string guid)
        {
            // Contacts are removed by reading the whole book and writing it back without the
            // match. Groups and favorites are read only so they can be passed back unchanged.
            GetAddressBook(usr, email, out ContactData[] contacts, out ContactGroupData[] groups, out ContactGroupData favorites);
            // The match uses ordinal, case-sensitive string inequality, and every contact with
            // that guid is dropped. If no contact matches, the same book is still written back. A
            // null contacts array makes Where throw ArgumentNullException.
            var newList = contacts.Where(cd => cd.Guid != guid).ToArray();
            // The write happens only after the read succeeds. A failed read leaves the address
            // book untouched.
            SetAddressBook(usr, email, newList, groups, favorites);
        }

        /// <summary>
        /// Ping that a Note had been deleted locally from the user
        /// </summary>
        /// <param name="usr">Logged in user information</param>
        /// <param name="email">Email address of the mailbox</param>
        /// <param name="guid">Note GUID</param>
        public static void OnDeletedNote(UserData usr, string email, string guid)
        {
            // This only tells the server that a local delete happened. It does not remove the note
            // itself; RemoveNote does that.
            SessionCallWithConnection(usr, sessionStr => RemoteMail.mail.OnDeletedNoteEWS(sessionStr, email, guid));
        }

        /// <summary>
        /// Ping that a Task had been deleted locally from the user
        /// </summary>
        /// <param name="usr">Logged in user information</param>
        /// <param name="email">Email address of the mailbox</param>
        /// <param name="guid">Task GUID</param>
        public static void OnDeletedTask(UserData usr, string email, string guid)
        {
            SessionCallWithConnection(usr, sessionStr => RemoteMail.mail.OnDeletedTaskEWS(sessionStr, email, guid));
        }

        /// <summary>
        /// Ping that a Appointments had been deleted locally from the user
        /// </summary>
        /// <param name="usr">Logged in user information</param>
        /// <param name="email">Email address of the mailbox</param>
        /// <param name="guids">Appointment GUIDs</param>
        public static void OnDeletedAppointments(UserData usr, string email, List<string> guids)
        {
            SessionCallWithConnection(usr, sessionStr => RemoteMail.mail.OnDeletedAppointmentsEWS(sessionStr, email, guids));
        }

        /// <summary>
        /// Ping that some Contacts had been deleted locally from the user
        /// </summary>
        /// <param name="usr">Logged in user information</param>
        /// <param name="email">Email address of the mailbox</param>
        /// <param name="guids">Contact GUIDs</param>
        public static void OnDeletedContacts(UserData usr, string email, List<string> guids)
        {
            SessionCallWithConnection(usr, sessionStr => RemoteMail.mail.OnDeletedContactsEWS(sessionStr, email, guids));
        }

        /// <summary>
        /// Hydrate a contact datapoint from the address book by guid
        /// </summary>
        /// <param name="usr">Logged in user information</param>
        /// <param name="email">Email address of the mailbox</param>
        /// <param name="guid">Guid of the contact to retrieve</param>
        /// <returns></returns>
        public static ContactData GetContact(UserData usr, string email, string guid)
        {
            // The whole address book is fetched even though only one contact is needed.
            GetAddressBook(usr, email, out ContactData[] contacts, out ContactGroupData[] groups, out ContactGroupData favorites);
            // Returns null when no contact has the guid. The comparison uses EqualsInvariant, not
            // the != that DeleteContact uses.
            return contacts.FirstOrDefault(cd => guid.EqualsInvariant(cd.Guid));
        }

        /// <summary>
        /// Gets GAL cache from a domain
        /// </summary>
        /// <param name="usr">Logged in user information</param>
        /// <param name="domain">Domain name</param>
        /// <returns>Domain GAL cache</returns>
        public static GALCache GetGAL(UserData usr, string domain)
        {
            return SessionCallWithConnection(usr, sessionStr => RemoteMail.mail.GetGAL(sessionStr, domain));
        }

        /// <summary>
        /// Sets GAL cache for a domain
        /// </summary>
        /// <param name="usr">Logged in user information</param>
        /// <param name="domain">Domain name</param>
        /// <param name="dcgc">GAL cache to set</param>
        public static void SetGAL(UserData usr, string domain, GALCache dcgc)
        {
            // The supplied cache object is sent to the server as the domain's directory cache.
            SessionCallWithConnection(usr, sessionStr => RemoteMail.mail.SetGAL(sessionStr, domain, dcgc));
        }

        /// <summary>
        /// Gets an address book for a domain
        /// </summary>
        /// <param name="usr">Logged in user information</param>
        /// <param name="domain">Domain name</param>
        /// <param name="contacts">Address book contacts</param>
        /// <param name="groups">Address book contact groups</param>
        public static void GetDomainAddressBook(UserData usr, string domain, out ContactData[] contacts, out ContactGroupData[] groups)
        {
            // This is the same hand-written retry as GetAddressBook, needed for the out
            // parameters. A second timeout is not caught.
            try
            {
                RemoteMail.ThrowErrorIfNotConnected();
                using (new RemotingTracker("GetDomainAddressBook"))
                    RemoteMail.mail.GetDomainAddressBook(usr.SessionStr, domain, out contacts, out groups);
            }
            catch (SessionTimeOutException)
            {
                // The refresh must come first so the retry uses the renewed usr.SessionStr.
                RefreshSession(ref usr);
                RemoteMail.ThrowErrorIfNotConnected();
                using (new RemotingTracker("GetDomainAddressBook"))
                    RemoteMail.mail.GetDomainAddressBook(usr.SessionStr, domain, out contacts, out groups);
            }
        }

        /// <summary>
        /// Gets users only an address book for a domain
        /// </summary>
        /// <param name="usr">Logged in user information</param>
        /// <param name="domain">Domain name</param>
        /// <param name="contacts">Address book contacts</param>
        /// <param name="groups">Address book contact groups</param>
        public static void GetDomainAddressBookUsersOnly(UserData usr, string domain, out ContactData[] contacts, out ContactGroupData[] groups)
        {
            // This is the same retry pattern, against the users-only variant of the domain address
            // book.
            try
            {
                RemoteMail.ThrowErrorIfNotConnected();
                using (new RemotingTracker("GetDomainAddressBookUsersOnly"))
                    RemoteMail.mail.GetDomainAddressBookUsersOnly(usr.SessionStr, domain, out contacts, out groups);
            }
            catch (SessionTimeOutException)
            {
                // The refresh must come first so the retry uses the renewed usr.SessionStr.
                RefreshSession(ref usr);
                RemoteMail.ThrowErrorIfNotConnected();
                using (new RemotingTracker("GetDomainAddressBookUsersOnly"))
                    RemoteMail.mail.GetDomainAddressBookUsersOnly(usr.SessionStr, domain, out contacts, out groups);
            }
        }

        /// <summary>
        /// Gets a task for a user
        /// </summary>
        /// <param name="usr">Logged in user information</param>
        /// <param name="domainName">Domain name</param>
        /// <param name="userName">User name</param>
        /// <param name="taskName">User task name</param>
        public static TaskData GetTasks(UserData usr, string domainName, string userName, string taskName)
        {
            return SessionCallWithConnection(usr, sessionStr => RemoteMail.mail.GetTasks(sessionStr, domainName, userName, taskName));
        }

        /// <summary>
        /// Saves a user task
        /// </summary>
        /// <param name="usr">Logged in user information</param>
        /// <param name="domainName">Domain name</param>
        /// <param name="userName">User name</param>
        /// <param name="taskName">User task name</param>
        /// <param name="data">Task data</param>
        public static void UpdateTasks(UserData usr, string domainName, string userName, string taskName, TaskData data)
        {
            // The server update runs before the cache is cleared, so a read in between can still
            // see the old tasks.
            SessionCallWithConnection(usr, sessionStr => RemoteMail.mail.UpdateTasks(sessionStr, domainName, userName, taskName, data));
            // The cached tasks for this user are cleared only after the remote call returns. If
            // UpdateTasks throws, this line is skipped and the cache keeps its old entries.
            Users.UserCache.InvalidateUsersTasks(usr, domainName, userName, taskName);
        }

        /// <summary>
        /// Gets notes for an email account
        /// </summary>
        /// <param name="usr">Logged in user information</param>
        /// <param name="email">Email address</param>
        public static Note[] GetNotes(UserData usr, string email)
        {
            return SessionCallWithConnection(usr, sessionStr => RemoteMail.mail.GetNotes(sessionStr, email));
        }

        /// <summary>
        /// Gets a specific note for an email account
        /// </summary>
        /// <param name="usr">Logged in user information</param>
        /// <param name="email">Email address</param>
        /// <param name="noteGuid">Note guid</param>
        public static Note GetNote(UserData usr, string email, string noteGuid)
        {
            return SessionCallWithConnection(usr, sessionStr => RemoteMail.mail.GetNote(sessionStr, email, noteGuid));
        }

        /// <summary>
        /// Adds a note for an email account
        /// </summary>
        /// <param name="usr">Logged in user information</param>
        /// <param name="email">Email address</param>
        /// <param name="note">Note</param>
        public static void AddNote(UserData usr, string email, Note note)
        {
            // Add and Update are separate server calls. Callers choose between them based on
            // whether the note already exists.
            SessionCallWithConnection(usr, sessionStr => RemoteMail.mail.AddNote(sessionStr, email, note));
        }

        /// <summary>
        /// Updates a note for an email account
        /// </summary>
        /// <param name="usr">Logged in user information</param>
        /// <param name="email">Email address</param>
        /// <param name="note">Note</param>
        public static void UpdateNote(UserData usr, string email, Note note)
        {
            SessionCallWithConnection(usr, sessionStr => RemoteMail.mail.UpdateNote(sessionStr, email, note));
        }

        /// <summary>
        /// Removes a note for an email account
        /// </summary>
        /// <param name="usr">Logged in user information</param>
        /// <param name="email">Email address</param>
        /// <param name="noteGuid">Note guid</param>
        public static void RemoveNote(UserData usr, string email, string noteGuid)
        {
            SessionCallWithConnection(usr, sessionStr => RemoteMail.mail.RemoveNote(sessionStr, email, noteGuid));
        }

        /// <summary>
        /// Gets a list of toast notifications
        /// </summary>
        /// <param name="usr">Logged in user information</param>
        /// <returns></returns>
        public static List<ToastNotification> GetToastNotifications(UserData usr)
        {
            // Only the session identifies whose notifications are returned; no address is passed.
            return SessionCallWithConnection(usr, sessionStr => RemoteMail.mail.GetToastNotifications(sessionStr));
        }
    }
}
