#region Using Directives
using System;
using System.Collections.Generic;
using System.Linq;

using ZallaLio.Config.MailingLists;
using ZallaLio.RemoteInterface.DataClasses;
using EvbeDex.Common.IO.Logging;
using EvbeDex.Common.Text;
using EvbeDex.ZallaLio.Remoting;
#endregion

namespace RenbeRix.HelperClasses
{
	/// <summary>
	/// Remoting wrapper for the RemoteWrapper class
	/// </summary>
	public static partial class RemoteWrapper
	{
		/// <summary>
		/// Gets a list of system popup alerts.
		/// </summary>
		/// <param name="usr">Instance of ZallaLio.RemoteInterface.DataClasses.UserData</param>
		/// <returns>List of EvbeDex.Events.PopupAlertItem</returns>
		public static List<EvbeDex.Events.PopupAlertItem> GetSystemPopupAlerts(ZallaLio.RemoteInterface.DataClasses.UserData usr)
		{
			// SessionCallWithConnection checks the remoting connection and retries once with a
			// refreshed session if the session has expired.
			return SessionCallWithConnection(usr, sessionStr => RemoteMail.mail.GetSystemPopupAlerts(sessionStr));
		}

		/// <summary>
		/// Sets system popup alerts.
		/// </summary>
		/// <param name="usr">Instance of UserData</param>
		/// <param name="popupAlerts">List of EvbeDex.Events.PopupAlertItem</param>
		public static void SetSystemPopupAlerts(ZallaLio.RemoteInterface.DataClasses.UserData usr, List<EvbeDex.Events.PopupAlertItem> popupAlerts)
		{
			SessionCallWithConnection(usr, sessionStr => RemoteMail.mail.SetSystemPopupAlerts(sessionStr, popupAlerts));
		}

		/// <summary>
		/// Gets settings for a message board
		/// </summary>
		/// <param name="usr"><see cref="ZallaLio.RemoteInterface.DataClasses.UserData"/></param>
		/// <param name="domainName">Domain name</param>
		/// <param name="fullListName">List name</param>
		/// <returns><see cref="ZallaLio.Config.MailingLists.MailingList"/></returns>
		public static MailingList GetMailListMainSettings(ZallaLio.RemoteInterface.DataClasses.UserData usr, string domainName, string fullListName)
		{
			return SessionCallWithConnection(usr, sessionStr => RemoteMail.mail.GetMailListSettings(sessionStr, domainName, fullListName));
		}

		/// <summary>
		/// Gets settings for a mailing list
		/// </summary>
		/// <param name="usr"><see cref="ZallaLio.RemoteInterface.DataClasses.UserData"/></param>
		/// <param name="listId">Unique id of the mailing list</param>
		/// <returns><see cref="ZallaLio.Config.MailingLists.MailingList"/></returns>
		public static MailingList GetMailListById(ZallaLio.RemoteInterface.DataClasses.UserData usr, int listId)
		{
			// Domain is read once, before the call, so every attempt, including the one made after
			// a session refresh, uses the same domain.
			string domain = usr.Domain; //copy locally to prevent scoping issue with lambda exp
			return SessionCallWithConnection(usr, sessionStr => RemoteMail.mail.GetMailListById(sessionStr, domain, listId));
		}

		/// <summary>
		/// Adds a new mailing list/message board
		/// </summary>
		/// <param name="usr"><see cref="ZallaLio.RemoteInterface.DataClasses.UserData"/></param>
		/// <param name="domain">Domain name</param>
		/// <param name="listToAdd"><see cref="ZallaLio.Config.MailingLists.MailingList"/></param>
		/// <returns><see cref="ZallaLio.Config.MailingLists.MailingList"/></returns>
		public static MailingList AddMailList(ZallaLio.RemoteInterface.DataClasses.UserData usr, string domain, MailingList listToAdd)
		{
			try
			{
				// Unlike the other methods, this one spells out the retry by hand instead of
				// calling SessionCallWithConnection. It reads usr.SessionStr directly, so the
				// retry has to read it again after RefreshSession replaces usr.
				RemoteMail.ThrowErrorIfNotConnected();
				//Just for logging
				using (new RemotingTracker())
					return RemoteMail.mail.AddMailList(usr.SessionStr, domain, listToAdd);
			}
			catch (ZallaLio.Config.Exceptions.SessionTimeOutException)
			{
				// The first attempt threw SessionTimeOutException, so the session is renewed
				// through the ref parameter before the one retry. A second timeout is not caught
				// here and reaches the caller.
				RefreshSession(ref usr);
				// The connection is checked again because the refresh may take time, and the retry
				// must fail the same way as the first attempt if remoting is down.
				RemoteMail.ThrowErrorIfNotConnected();
				//Just for logging
				using (new RemotingTracker())
					return RemoteMail.mail.AddMailList(usr.SessionStr, domain, listToAdd);
			}
		}

		/// <summary>
		/// Gets all the custom subscriber field definitions for list subscribers.
		/// </summary>
		/// <param name="usr"><see cref="ZallaLio.RemoteInterface.DataClasses.UserData"/></param>
		/// <param name="domainName">String</param>
		/// <returns>List of <see cref="ZallaLio.Config.MailingLists.SubscriberFieldDefinition"/></returns>
		public static List<SubscriberFieldDefinition> GetMailListSubscriberFieldDefinitions(ZallaLio.RemoteInterface.DataClasses.UserData usr, string domainName)
		{
			return SessionCallWithConnection(usr, sessionStr => RemoteMail.mail.GetMailListSubscriberFieldDefinitions(sessionStr, domainName));
		}

        /// <summary>
        /// Gets all the custom subscriber field definitions for list subscribers.
        /// </summary>
        /// <param name="usr"><see cref="ZallaLio.RemoteInterface.DataClasses.UserData"/></param>
        /// <returns>List of <see cref="ZallaLio.Config.MailingLists.SubscriberFieldDefinition"/></returns>
        public static List<SubscriberFieldDefinition> GetMailListSubscriberFieldDefinitions(ZallaLio.RemoteInterface.DataClasses.UserData usr)
        {
            // This overload is a shorthand for the domain of the signed-in user. The same pattern
            // is used by the other one-argument overloads below.
            return GetMailListSubscriberFieldDefinitions(usr, usr.Domain);
        }

		/// <summary>
		/// Gets the list of all list subscribers.
		/// </summary>
		/// <param name="usr"><see cref="ZallaLio.RemoteInterface.DataClasses.UserData"/></param>
		/// <param name="domainName">String</param>
		/// <returns>List of <see cref="ZallaLio.Config.MailingLists.ListSubscriber"/></returns>
		public static List<ListSubscriber> GetMailListSubscribers(ZallaLio.RemoteInterface.DataClasses.UserData usr, string domainName)
		{
			// An empty list address is passed, so the request is not narrowed to one list. The
			// overload that takes a listAddress passes its own value in this position.
			return SessionCallWithConnection(usr, sessionStr => RemoteMail.mail.GetMailListSubscribers(sessionStr, domainName, string.Empty));
		}

        /// <summary>
        /// Gets the list of all list subscribers.
        /// </summary>
        /// <param name="usr"><see cref="ZallaLio.RemoteInterface.DataClasses.UserData"/></param>
        /// <returns>List of <see cref="ZallaLio.Config.MailingLists.ListSubscriber"/></returns>
        public static List<ListSubscriber> GetMailListSubscribers(ZallaLio.RemoteInterface.DataClasses.UserData usr)
        {
            return GetMailListSubscribers(usr, usr.Domain );
        }

		/// <summary>
		/// Gets the list of all list subscribers by list and type.
		/// </summary>
		/// <param name="usr"><see cref="ZallaLio.RemoteInterface.DataClasses.UserData"/></param>
		/// <param name="listType">String</param>
		/// <param name="filterByListID">Int id of the list</param>
		/// <returns>List of <see cref="ZallaLio.Config.MailingLists.ListSubscriber"/></returns>
		public static List<ListSubscriber> GetMailListSubscribersByListAndType(ZallaLio.RemoteInterface.DataClasses.UserData usr, string listType, int filterByListID)
		{
			string domain = usr.Domain; //copy locally to prevent scoping issue with lambda exp
			return SessionCallWithConnection(usr, sessionStr => RemoteMail.mail.GetMailListSubscribersByListAndType(sessionStr, domain, listType, filterByListID));
		}
        
		/// <summary>
		/// Gets the paged mail list subscribers for grid.
		/// </summary>
		/// <param name="usr"><see cref="ZallaLio.RemoteInterface.DataClasses.UserData"/></param>
		/// <param name="startIndex">Int</param>
		/// <param name="endIndex">Int</param>
		/// <param name="orderBy">String orderBy</param>
		/// <param name="filterByListId">Int filterByListId</param>
		/// <param name="listType">String listType</param>
		/// <param name="searchString">String</param>
		/// <returns><see cref="ZallaLio.Config.MailingLists.ListSubscriberGridInfo"/></returns>
		public static ListSubscriberGridInfo GetPagedMailListSubscribersForGrid(ZallaLio.RemoteInterface.DataClasses.UserData usr, int startIndex, int endIndex, string orderBy, int filterByListId, string listType, string searchString)
		{
			string domain = usr.Domain;
			// Paging bounds, ordering, list filter and search text are passed through unchanged.
			// Their meaning and ranges are decided by the mail service.
			return SessionCallWithConnection(usr, sessionStr => RemoteMail.mail.GetPagedMailListSubscribersForGrid(sessionStr, domain, startIndex, endIndex, orderBy, filterByListId, listType, searchString));
		}

		/// <summary>
		/// Deletes the mail list subscribers.
		/// </summary>
		/// <param name="usr"><see cref="ZallaLio.RemoteInterface.DataClasses.UserData"/></param>
		/// <param name="toDelete">List of Int</param>
		public static void DeleteMailListSubscribers(ZallaLio.RemoteInterface.DataClasses.UserData usr, System.Collections.Generic.List<int> toDelete)
		{
			// Unlike its neighbours, this lambda reads usr.Domain while it runs instead of using a
			// copy taken beforehand. On a retry it reads the usr that was captured.
			SessionCallWithConnection(usr, sessionStr => RemoteMail.mail.DeleteMailListSubscribers(sessionStr, usr.Domain, toDelete));
		}

		/// <summary>
		/// Gets the mail list subscriber field definition.
		/// </summary>
		/// <param name="usr"><see cref="ZallaLio.RemoteInterface.DataClasses.UserData"/></param>
		/// <param name="fieldDefinitionId">Unique Id of the field definition</param>
		/// <returns><see cref="ZallaLio.Config.MailingLists.SubscriberFieldDefinition"/></returns>
		public static SubscriberFieldDefinition GetMailListSubscriberFieldDefinition(ZallaLio.RemoteInterface.DataClasses.UserData usr, int fieldDefinitionId)
		{
			string domain = usr.Domain;
			return SessionCallWithConnection(usr, sessionStr => RemoteMail.mail.GetMailListSubscriberFieldDefinition(sessionStr, domain, fieldDefinitionId));
		}

		/// <summary>
		/// Returns a list of mailing lists and their subscriber count
		/// </summary>
		/// <param name="usr"><see cref="ZallaLio.RemoteInterface.DataClasses.UserData"/></param>
		/// <returns>List of <see cref="ZallaLio.Config.MailingLists.MailingListWithSubscriberCountsDTO"/></returns>
		public static List<MailingListWithSubscriberCountsDTO> GetMailListsWithSubscriberCounts(ZallaLio.RemoteInterface.DataClasses.UserData usr)
		{
			string domain = usr.Domain;
			return SessionCallWithConnection(usr, sessionStr => RemoteMail.mail.GetMailListsWithSubscriberCounts(sessionStr, domain));
		}

		/// <summary>
		/// Gets the mail list subscriber.
		/// </summary>
		/// <param name="usr"><see cref="ZallaLio.RemoteInterface.DataClasses.UserData"/></param>
		/// <param name="domainName">String</param>
		/// <param name="subscriberId">Unique Id of the subscriber</param>
		/// <returns><see cref="ZallaLio.Config.MailingLists.ListSubscriber"/></returns>
		public static ListSubscriber GetMailListSubscriber(ZallaLio.RemoteInterface.DataClasses.UserData usr, string domainName, int subscriberId)
		{
			return SessionCallWithConnection(usr, sessionStr => RemoteMail.mail.GetMailListSubscriber(sessionStr, domainName, subscriberId));
		}

        /// <summary>
        /// Gets the mail list subscriber.
        /// </summary>
        /// <param name="usr"><see cref="ZallaLio.RemoteInterface.DataClasses.UserData"/></param>
        /// <param name="subscriberId">Unique Id of the subscriber</param>
        /// <returns><see cref="ZallaLio.Config.MailingLists.ListSubscriber"/></returns>
        public static ListSubscriber GetMailListSubscriber(ZallaLio.RemoteInterface.DataClasses.UserData usr, int subscriberId)
        {
            return GetMailListSubscriber(usr, usr.Domain, subscriberId);
        }

		/// <summary>
		/// Gets the list of all mailing lists.
		/// </summary>
		/// <param name="usr"><see cref="ZallaLio.RemoteInterface.DataClasses.UserData"/></param>
		/// <returns>List of <see cref="ZallaLio.Config.MailingLists.MailingList"/></returns>
		public static List<MailingList> GetMailLists(ZallaLio.RemoteInterface.DataClasses.UserData usr)
		{
            string domain = usr.Domain;
            string userName = usr.UserName;
            SecurityFlagsData securityFlags = usr.SecurityFlags;
            // Domain, user name and security flags are taken before the call, so a retry sends the
            // same values as the first attempt. IsDomainAdmin is read inside the lambda, so a null
            // SecurityFlags only throws once the remote call runs.
            return SessionCallWithConnection(usr, sessionStr => RemoteMail.mail.GetMailLists(sessionStr, domain, userName, securityFlags.IsDomainAdmin));
		}

		/// <summary>
		/// Imports the mail list subscribers.
		/// </summary>
		/// <param name="usr"><see cref="ZallaLio.RemoteInterface.DataClasses.UserData"/></param>
		/// <param name="subscribers">List of <see cref="ZallaLio.Config.MailingLists.ListSubscriber"/></param>
		/// <param name="listType">String</param>
		/// <param name="listId">Unique Id of the list</param>
		public static void ImportMailListSubscribers(ZallaLio.RemoteInterface.DataClasses.UserData usr, List<ListSubscriber> subscribers, string listType, int listId)
		{
			string domain = usr.Domain;
			SessionCallWithConnection(usr, sessionStr => RemoteMail.mail.ImportMailListSubscribers(sessionStr, domain, subscribers, listType, listId));
		}

		/// <summary>
		/// Saves the mail list subscriber field definition.
		/// </summary>
		/// <param name="usr"><see cref="ZallaLio.RemoteInterface.DataClasses.UserData"/></param>
		/// <param name="fieldDefinition"><see cref="ZallaLio.Config.MailingLists.SubscriberFieldDefinition"/></param>
		/// <param name="domainName">Domain name</param>
		public static void SaveMailListSubscriberFieldDefinition(ZallaLio.RemoteInterface.DataClasses.UserData usr, SubscriberFieldDefinition fieldDefinition, string domainName)
		{
			SessionCallWithConnection(usr, sessionStr => RemoteMail.mail.SaveMailListSubscriberFieldDefinition(sessionStr, domainName, fieldDefinition));
		}

        /// <summary>
        /// Saves the mail list subscriber field definition.
        /// </summary>
        /// <param name="usr"><see cref="ZallaLio.RemoteInterface.DataClasses.UserData"/></param>
        /// <param name="fieldDefinition"><see cref="ZallaLio.Config.MailingLists.SubscriberFieldDefinition"/></param>
        public static void SaveMailListSubscriberFieldDefinition(ZallaLio.RemoteInterface.DataClasses.UserData usr, SubscriberFieldDefinition fieldDefinition)
        {
            SaveMailListSubscriberFieldDefinition( usr, fieldDefinition, usr.Domain );
        }

        /// <summary>
        /// Saves the mail list subscriber with all details and type states
        /// </summary>
        /// <param name="usr"><see cref="ZallaLio.RemoteInterface.DataClasses.UserData"/></param>
        /// <param name="domainName">Name of the domain that the list subscriber belongs to</param>
        /// <param name="subscriber">The <see cref="ListSubscriber"/> object containing the data that needs to be saved</param>
        /// <param name="subscriberType">The <see cref="ListSubscriberType"/> that the subscriber should be added to</param>
        public static void SaveMailListSubscriberWithDetails(ZallaLio.RemoteInterface.DataClasses.UserData usr, string domainName, ListSubscriber subscriber, ListSubscriberType subscriberType)
        {
            SessionCallWithConnection(usr, sessionStr => RemoteMail.mail.SaveMailListSubscriberWithDetails(sessionStr, domainName, subscriber, subscriberType));
        }

        /// <summary>
        /// Saves the mail list subscriber with all details and type states
        /// </summary>
        /// <param name="usr"><see cref="ZallaLio.RemoteInterface.DataClasses.UserData"/></param>
        /// <param name="subscriber">The <see cref="ListSubscriber"/> object containing the data that needs to be saved</param>
        /// <param name="subscriberType">The <see cref="ListSubscriberType"/> that the subscriber should be added to</param>
        public static void SaveMailListSubscriberWithDetails( ZallaLio.RemoteInterface.DataClasses.UserData usr, ListSubscriber subscriber, ListSubscriberType subscriberType )
        {
            SaveMailListSubscriberWithDetails( usr, usr.Domain, subscriber, subscriberType );
        }

		/// <summary>
		/// Clears the bounce counts for subscriber.
		/// </summary>
		/// <param name="usr"><see cref="ZallaLio.RemoteInterface.DataClasses.UserData"/></param>
		/// <param name="subscriberId">Unique Id of the subscriber</param>
		public static void ClearBounceCountsForSubscriber(ZallaLio.RemoteInterface.DataClasses.UserData usr, int subscriberId)
		{
			string domain = usr.Domain; //copy locally to prevent scoping issue with lambda exp
			SessionCallWithConnection(usr, sessionStr => RemoteMail.mail.ClearBounceCountsForSubscriber(sessionStr, domain, subscriberId));
		}

		/// <summary>
		/// Deletes the mail list subscriber field definition.
		/// </summary>
		/// <param name="usr"><see cref="ZallaLio.RemoteInterface.DataClasses.UserData"/></param>
		/// <param name="domainName">String</param>
		/// <param name="idsToDelete">List of <see cref="System.Collections.Generic.List<>"/></param>
		public static void DeleteMailListSubscriberFieldDefinition(ZallaLio.RemoteInterface.DataClasses.UserData usr, string domainName, List<int> idsToDelete)
		{
			SessionCallWithConnection(usr, sessionStr => RemoteMail.mail.DeleteMailListSubscriberFieldDefinition(sessionStr, domainName, idsToDelete));
		}

        /// <summary>
        /// Deletes the mail list subscriber field definition.
        /// </summary>
        /// <param name="usr"><see cref="ZallaLio.RemoteInterface.DataClasses.UserData"/></param>
        /// <param name="idsToDelete">List of <see cref="System.Collections.Generic.List<>"/></param>
        public static void DeleteMailListSubscriberFieldDefinition(ZallaLio.RemoteInterface.DataClasses.UserData usr, List<int> idsToDelete)
        {
            DeleteMailListSubscriberFieldDefinition(usr, usr.Domain, idsToDelete);
        }

		/// <summary>
		/// Saves the mail list settings
		/// </summary>
		/// <param name="usr"><see cref="ZallaLio.RemoteInterface.DataClasses.UserData"/></param>
		/// <param name="listAddress">String</param>
		/// <param name="settings"><see cref="ZallaLio.Config.MailingLists.MailingList"/></param>
		public static void SetMailListMainSettings(ZallaLio.RemoteInterface.DataClasses.UserData usr, string listAddress, MailingList settings)
		{
			// The settings are saved under the list address after Parser.StripDomain has been
			// applied. The domain part is not passed separately, so it is expected to come from
			// the session.
			SessionCallWithConnection(usr, sessionStr => RemoteMail.mail.SetMailList(sessionStr, Parser.StripDomain(listAddress), settings));
		}

		/// <summary>
		/// Deletes a mailing list by its unique id
		/// </summary>
		/// <param name="usr"><see cref="ZallaLio.RemoteInterface.DataClasses.UserData"/></param>
		/// <param name="listId">Unique Id of the list</param>
		public static void DeleteMailList(ZallaLio.RemoteInterface.DataClasses.UserData usr, int listId)
		{
			string domain = usr.Domain; //copy locally to prevent scoping issue with lambda exp
			SessionCallWithConnection(usr, sessionStr => RemoteMail.mail.DeleteMailListById(sessionStr, domain, listId));
		}

		/// <summary>
		/// Sends the mail list digest
		/// </summary>
		/// <param name="usr"><see cref="ZallaLio.RemoteInterface.DataClasses.UserData"/></param>
		/// <param name="listAddress">String</param>
		public static void SendDigestList(ZallaLio.RemoteInterface.DataClasses.UserData usr, string listAddress)
		{
			// This call goes through RemoteSpool using plain SessionCall, not
			// SessionCallWithConnection, so no RemoteMail connection check is made before the
			// digest request is sent.
			SessionCall(usr, sessionStr => RemoteSpool.SendMailListDigest(sessionStr, listAddress));
		}

		/// <summary>
		/// Gets the list of mail list subscribers
		/// </summary>
		/// <param name="usr"><see cref="ZallaLio.RemoteInterface.DataClasses.UserData"/></param>
		/// <param name="domainName">String</param>
		/// <param name="listAddress">String</param>
		/// <param name="listType"><see cref="ListTypes"/></param>
		/// <returns>Array of System.String</returns>
		/// <exception cref="System.Exception">If the listType is unhandled.  This should never happen.</exception>
		public static string[] GetMailListSubscribers(ZallaLio.RemoteInterface.DataClasses.UserData usr, string domainName, string listAddress, ListTypes listType)
		{
			// ListTypes picks which remote collection is read: subscribers, digest subscribers,
			// the kill list (blocked posters) or the poster list (allowed posters). Any other
			// value throws instead of returning an empty array.
			switch (listType)
			{
				case ListTypes.ListSubscribers:
					// All four branches fetch entries from the mail service and keep only each
					// EmailAddress. The results come back in the service's order, and an empty
					// result gives an empty array.
					return SessionCallWithConnection(usr, sessionStr => RemoteMail.mail.GetMailListSubscribers(sessionStr, domainName, listAddress)).Select(ls => ls.EmailAddress).ToArray();
				case ListTypes.DigestSubscribers:
					return SessionCallWithConnection(usr, sessionStr => RemoteMail.mail.GetMailListDigestSubscribers(sessionStr, domainName, listAddress)).Select(ls => ls.EmailAddress).ToArray();
				case ListTypes.KillList:
					return SessionCallWithConnection(usr, sessionStr => RemoteMail.mail.GetMailListBlackListedUsersByListName(sessionStr, domainName, listAddress)).Select(ls => ls.EmailAddress).ToArray();
				case ListTypes.PosterList:
					return SessionCallWithConnection(usr, sessionStr => RemoteMail.mail.GetMailListWhiteListedUsersByListName(sessionStr, domainName, listAddress)).Select(ls => ls.EmailAddress).ToArray();
				default:
					// This fires for an enum value outside the four handled cases, for example a
					// number cast to ListTypes.
					throw new Exception("Unknown ListType: " + listType);
			}
		}

		/// <summary>
		/// Sets the list of mail list subscribers.  This is obsolete, replaced by <see cref="SetMailListSubscribers2(UserData, string, string[], ListTypes)"/>
		/// </summary>
		/// <param name="usr"><see cref="ZallaLio.RemoteInterface.DataClasses.UserData"/></param>
		/// <param name="listAddress">String</param>
		/// <param name="subscribers">Array of System.String</param>
		/// <param name="listType"><see cref="ListTypes"/></param>
		/// <exception cref="System.Exception">If the listType is unhandled.  This should never happen.</exception>
		public static void SetMailListSubscribers(ZallaLio.RemoteInterface.DataClasses.UserData usr, string listAddress, string[] subscribers, ListTypes listType)
		{
			// Each branch replaces the whole set of the chosen type for the list with the given
			// addresses. Subscribers are sent with the ListSubscriber type. Digest subscribers use
			// the older call, which takes no subscriber type.
			if (listType == ListTypes.ListSubscribers)
				SessionCallWithConnection(usr, sessionStr => RemoteMail.mail.SetMailListSubscribers(sessionStr, listAddress, subscribers, ListSubscriberType.Subscriber));
			else if (listType == ListTypes.DigestSubscribers)
				SessionCallWithConnection(usr, sessionStr => RemoteMail.mail.SetMailListDigestSubscribers(sessionStr, listAddress, subscribers));
			else if (listType == ListTypes.KillList)
				SessionCallWithConnection(usr, sessionStr => RemoteMail.mail.SetMailListKillListPosters(sessionStr, listAddress, subscribers));
			else if (listType == ListTypes.PosterList)
				SessionCallWithConnection(usr, sessionStr => RemoteMail.mail.SetMailListWhiteListPosters(sessionStr, listAddress, subscribers));
			else
				throw new Exception("Unknown ListType: " + listType);
		}

		/// <summary>
		/// Sets the list of mail list subscribers
		/// </summary>
		/// <param name="usr"><see cref="ZallaLio.RemoteInterface.DataClasses.UserData"/></param>
		/// <param name="listAddress">String</param>
		/// <param name="subscribers">Array of System.String</param>
		/// <param name="listType"><see cref="ListTypes"/></param>
		/// <exception cref="System.Exception">If the listType is unhandled.  This should never happen.</exception>
		public static void SetMailListSubscribers2(ZallaLio.RemoteInterface.DataClasses.UserData usr, string listAddress, string[] subscribers, ListTypes listType)
		{
			// This matches SetMailListSubscribers, except that the subscriber and digest branches
			// call the "2" remote methods and pass an explicit ListSubscriberType. The kill and
			// poster branches call the same remote methods as the older version.
			if (listType == ListTypes.ListSubscribers)
				SessionCallWithConnection(usr, sessionStr => RemoteMail.mail.SetMailListSubscribers2(sessionStr, listAddress, subscribers, ListSubscriberType.Subscriber));
			else if (listType == ListTypes.DigestSubscribers)
				SessionCallWithConnection(usr, sessionStr => RemoteMail.mail.SetMailListDigestSubscribers2(sessionStr, listAddress, subscribers, ListSubscriberType.Digest));
			else if (listType == ListTypes.KillList)
				SessionCallWithConnection(usr, sessionStr => RemoteMail.mail.SetMailListKillListPosters(sessionStr, listAddress, subscribers));
			else if (listType == ListTypes.PosterList)
				SessionCallWithConnection(usr, sessionStr => RemoteMail.mail.SetMailListWhiteListPosters(sessionStr, listAddress, subscribers));
			else
				throw new Exception("Unknown ListType: " + listType);
		}

		/// <summary>
		/// Adds mail list subscribers
		/// </summary>
		/// <param name="usr"><see cref="ZallaLio.RemoteInterface.DataClasses.UserData"/></param>
		/// <param name="listAddress">String</param>
		/// <param name="subscribers">Array of System.String</param>
		/// <param name="listType"><see cref="ListTypes"/></param>
		/// <exception cref="System.Exception">If the listType is unhandled.  This should never happen.</exception>
		public static void AddMailListSubscribers(ZallaLio.RemoteInterface.DataClasses.UserData usr, string listAddress, string[] subscribers, ListTypes listType)
		{
			// Only subscribers and digest subscribers can be added here. KillList or PosterList
			// throws, so poster lists must be changed through the Set or Import methods.
			if (listType == ListTypes.ListSubscribers)
				SessionCallWithConnection(usr, sessionStr => RemoteMail.mail.AddMailListSubscribers(sessionStr, listAddress, subscribers, ListSubscriberType.Subscriber));
			else if (listType == ListTypes.DigestSubscribers)
				SessionCallWithConnection(usr, sessionStr => RemoteMail.mail.AddMailListDigestSubscribers(sessionStr, listAddress, subscribers));
			else
				throw new Exception("Unknown ListType: " + listType);
		}

		/// <summary>
		/// Removes mail list subscribers
		/// </summary>
		/// <param name="usr"><see cref="ZallaLio.RemoteInterface.DataClasses.UserData"/></param>
		/// <param name="listAddress">String</param>
		/// <param name="subscribers">Array of System.String</param>
		/// <param name="listType"><see cref="ListTypes"/></param>
		/// <exception cref="System.Exception">If the listType is unhandled.  This should never happen.</exception>
		public static void RemoveMailListSubscribers(ZallaLio.RemoteInterface.DataClasses.UserData usr, string listAddress, string[] subscribers, ListTypes listType)
		{
			// As with adding, only the two subscriber types are supported, and any other type
			// throws before a remote call is made.
			if (listType == ListTypes.ListSubscribers)
				SessionCallWithConnection(usr, sessionStr => RemoteMail.mail.RemoveMailListSubscribers(sessionStr, listAddress, subscribers));
			else if (listType == ListTypes.DigestSubscribers)
				SessionCallWithConnection(usr, sessionStr => RemoteMail.mail.RemoveMailListDigestSubscribers(sessionStr, listAddress, subscribers));
			else
				throw new Exception("Unknown ListType: " + listType);
		}


		/// <summary>
		/// Unsubscribes the subscribers from list.
		/// </summary>
		/// <param name="usr"><see cref="ZallaLio.RemoteInterface.DataClasses.UserData"/></param>
		/// <param name="subscriberIds">List of Integer</param>
		/// <param name="listType">String</param>
		/// <param name="listId">Unique Id of the list</param>
		public static void UnsubscribeSubscribersFromList(ZallaLio.RemoteInterface.DataClasses.UserData usr, System.Collections.Generic.List<int> subscriberIds, string listType, int listId)
		{
			string domain = usr.Domain; //copy locally to prevent scoping issue with lambda exp
			SessionCallWithConnection(usr, sessionStr => RemoteMail.mail.UnsubscribeSubscribersFromList(sessionStr, domain, subscriberIds, listType, listId));
		}

		/// <summary>
		/// Gets the mail list black listed users
		/// </summary>
		/// <param name="usr"><see cref="ZallaLio.RemoteInterface.DataClasses.UserData"/></param>
		/// <param name="listId">Unique Id of the list</param>
		/// <returns>List of <see cref="ZallaLio.Config.MailingLists.PosterBlacklistEntry"/></returns>
		public static List<PosterBlacklistEntry> GetMailListBlackListedUsers(ZallaLio.RemoteInterface.DataClasses.UserData usr, int listId)
		{
			string domain = usr.Domain; //copy locally to prevent scoping issue with lambda exp
			return SessionCallWithConnection(usr, sessionStr => RemoteMail.mail.GetMailListBlackListedUsers(sessionStr, domain, listId));
		}

		/// <summary>
		/// Gets the mail list white listed users.
		/// </summary>
		/// <param name="usr"><see cref="ZallaLio.RemoteInterface.DataClasses.UserData"/></param>
		/// <param name="listId">Unique Id of the list</param>
		/// <returns>List of <see cref="ZallaLio.Config.MailingLists.PosterWhitelistEntry"/></returns>
		public static List<PosterWhitelistEntry> GetMailListWhiteListedUsers(ZallaLio.RemoteInterface.DataClasses.UserData usr, int listId)
		{
			string domain = usr.Domain; //copy locally to prevent scoping issue with lambda exp
			return SessionCallWithConnection(usr, sessionStr => RemoteMail.mail.GetMailListWhiteListedUsers(sessionStr, domain, listId));
		}

		/// <summary>
		/// Deletes the mail list black listed users.
		/// </summary>
		/// <param name="usr"><see cref="ZallaLio.RemoteInterface.DataClasses.UserData"/></param>
		/// <param name="listId">Unique Id of the list</param>
		/// <param name="idsToDelete">List of <see cref="System.Collections.Generic.List<>"/></param>
		public static void DeleteMailListBlackListedUsers(ZallaLio.RemoteInterface.DataClasses.UserData usr, int listId, List<int> idsToDelete)
		{
			string domain = usr.Domain; //copy locally to prevent scoping issue with lambda exp
			SessionCallWithConnection(usr, sessionStr => RemoteMail.mail.DeleteMailListBlackListedUsers(sessionStr, domain, listId, idsToDelete));
		}

		/// <summary>
		/// Deletes the mail list white listed users.
		/// </summary>
		/// <param name="usr"><see cref="ZallaLio.RemoteInterface.DataClasses.UserData"/></param>
		/// <param name="listId">Unique Id of the list</param>
		/// <param name="idsToDelete">List of <see cref="System.Collections.Generic.List<>"/></param>
		public static void DeleteMailListWhiteListedUsers(ZallaLio.RemoteInterface.DataClasses.UserData usr, int listId, List<int> idsToDelete)
		{
			string domain = usr.Domain; //copy locally to prevent scoping issue with lambda exp
			SessionCallWithConnection(usr, sessionStr => RemoteMail.mail.DeleteMailListWhiteListedUsers(sessionStr, domain, listId, idsToDelete));
		}

		/// <summary>
		/// Gets the mail list blacklist entry.
		/// </summary>
		/// <param name="usr"><see cref="ZallaLio.RemoteInterface.DataClasses.UserData"/></param>
		/// <param name="id">Unique Id of the list</param>
		/// <returns><see cref="ZallaLio.Config.MailingLists.PosterBlacklistEntry"/></returns>
		public static PosterBlacklistEntry GetMailListBlacklistEntry(ZallaLio.RemoteInterface.DataClasses.UserData usr, int id)
		{
			string domain = usr.Domain; //copy locally to prevent scoping issue with lambda exp
			return SessionCallWithConnection(usr, sessionStr => RemoteMail.mail.GetMailListBlacklistEntry(sessionStr, domain, id));
		}

		/// <summary>
		/// Gets the mail list white list entry.
		/// </summary>
		/// <param name="usr"><see cref="ZallaLio.RemoteInterface.DataClasses.UserData"/></param>
		/// <param name="id">Unique Id of the list</param>
		/// <returns><see cref="ZallaLio.Config.MailingLists.PosterWhitelistEntry"/></returns>
		public static PosterWhitelistEntry GetMailListWhiteListEntry(ZallaLio.RemoteInterface.DataClasses.UserData usr, int id)
		{
			string domain = usr.Domain; //copy locally to prevent scoping issue with lambda exp
			return SessionCallWithConnection(usr, sessionStr => RemoteMail.mail.GetMailListWhiteListEntry(sessionStr, domain, id));
		}

		/// <summary>
		/// Saves the mail list black list entry.
		/// </summary>
		/// <param name="usr"><see cref="ZallaLio.RemoteInterface.DataClasses.UserData"/></param>
		/// <param name="entry">The <see cref="ZallaLio.Config.MailingLists.PosterBlacklistEntry"/>.</param>
		public static void SaveMailListBlackListEntry(ZallaLio.RemoteInterface.DataClasses.UserData usr, PosterBlacklistEntry entry)
		{
			string domain = usr.Domain; //copy locally to prevent scoping issue with lambda exp
			SessionCallWithConnection(usr, sessionStr => RemoteMail.mail.SaveMailListBlackListEntry(sessionStr, domain, entry));
		}

		/// <summary>
		/// Saves the mail list white list entry.
		/// </summary>
		/// <param name="usr"><see cref="ZallaLio.RemoteInterface.DataClasses.UserData"/></param>
		/// <param name="entry">The <see cref="ZallaLio.Config.MailingLists.PosterWhitelistEntry"/>.</param>
		public static void SAveMailListWhiteListEntry(ZallaLio.RemoteInterface.DataClasses.UserData usr, PosterWhitelistEntry entry)
		{
			string domain = usr.Domain; //copy locally to prevent scoping issue with lambda exp
			SessionCallWithConnection(usr, sessionStr => RemoteMail.mail.SaveMailListWhiteListEntry(sessionStr, domain, entry));
		}

		/// <summary>
		/// Imports the mail list blacklist.
		/// </summary>
		/// <param name="usr"><see cref="ZallaLio.RemoteInterface.DataClasses.UserData"/></param>
		/// <param name="blacklist">List of <see cref="ZallaLio.Config.MailingLists.PosterBlacklistEntry"/></param>
		/// <param name="clear">Bool</param>
		public static void ImportMailListBlacklist(ZallaLio.RemoteInterface.DataClasses.UserData usr, List<PosterBlacklistEntry> blacklist, bool clear)
		{
			string domain = usr.Domain; //copy locally to prevent scoping issue with lambda exp
			// When clear is true, it is passed to the service along with the entries. Whether
			// existing entries are replaced is decided on the service side.
			SessionCallWithConnection(usr, sessionStr => RemoteMail.mail.ImportMailListBlacklist(sessionStr, domain, blacklist, clear));
		}

		/// <summary>
		/// Imports the mail list whitelist.
		/// </summary>
		/// <param name="usr"><see cref="ZallaLio.RemoteInterface.DataClasses.UserData"/></param>
		/// <param name="whitelist">List of <see cref="ZallaLio.Config.MailingLists.PosterWhitelistEntry"/></param>
		/// <param name="clear">Bool</param>
		public static void ImportMailListWhitelist(ZallaLio.RemoteInterface.DataClasses.UserData usr, List<PosterWhitelistEntry> whitelist, bool clear)
		{
			string domain = usr.Domain; //copy locally to prevent scoping issue with lambda exp
			SessionCallWithConnection(usr, sessionStr => RemoteMail.mail.ImportMailListWhitelist(sessionStr, domain, whitelist, clear));
		}

		/// <summary>
		/// Attempts to opt in a user directly, if possible; does not send an email.
		/// </summary>
		/// <returns>Returns the token for an opt in/out email, so the front end can either display it or send it on.</returns>
		public static string OptInUser(string domainName, Guid userId, int listId)
		{
			// This takes no session, so there is no timeout retry. The connection check makes a
			// lost remoting link surface as an error before the call is made.
			RemoteMail.ThrowErrorIfNotConnected();
			using (new RemotingTracker())
				return RemoteMail.mail.OptInMailingListUser(domainName, userId, listId);
		}

		/// <summary>
		/// Adds the mail list subscriber with respects to double opt in setting.
		/// </summary>
		/// <param name="emailAddress">Email address</param>
		/// <param name="listName">Full list name</param>
		/// <param name="domainName">Domain name</param>
		public static void AddMailListSubscriberWithOptInCheck(string emailAddress, string listName, string domainName = "")
		{
			// This is sessionless like OptInUser. If domainName is left out, the default empty
			// string is what gets sent to the service.
			RemoteMail.ThrowErrorIfNotConnected();
			using (new RemotingTracker())
				RemoteMail.mail.AddMailListSubscriberWithOptInCheck(emailAddress, listName, domainName);
		}
	}
}
