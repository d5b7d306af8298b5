using System;
using System.Collections.Generic;
using ZallaLio.Common.RemoteInterface.DataClasses.EWS;

namespace EvbeDex.ZallaLio.Remoting
{
	/// <summary>
	/// The members the web's EWS GetStreamingEvents thread (EWS/EWSStreamingEventsThread.cs) calls
	/// through RemoteWrapper.Ews.cs.
	/// </summary>
	public partial interface IMail
	{
		List<EwsStreamingEventsResponse> EwsGetStreamingEventsResponses(string sessionStr, EwsStreamingEventsRequest[] requests);
		void EwsUnregisterStreamingSubscription(string sessionStr, string subscriptionId);

		// EWS pull sync (RemoteWrapper.AddressBook.cs and RemoteWrapper.MessagesAndFolders.cs): deletions of the user's items, folder
		// changes, pull subscriptions and the time the user last synced over EWS.
		void OnDeletedNoteEWS(string sessionStr, string email, string guid);
		void OnDeletedTaskEWS(string sessionStr, string email, string guid);
		void OnDeletedAppointmentsEWS(string sessionStr, string email, List<string> guids);
		void OnDeletedContactsEWS(string sessionStr, string email, List<string> guids);
		List<EWSContactTaskDeletion> GetEWSNoteDeletions(string sessionStr, string email, DateTime syncState);
		List<EWSContactTaskDeletion> GetEWSAppointmentDeletions(string sessionStr, string email, DateTime syncState);
		List<EWSContactTaskDeletion> GetEWSContactDeletions(string sessionStr, string email, DateTime syncState);
		List<EWSContactTaskDeletion> GetEWSTaskDeletions(string sessionStr, string email, DateTime syncState);
		List<EWSFolderModification> GetEWSFolderEvents(string sessionStr, string email, DateTime syncState);
		void DeleteEWSSync(string sessionStr, string email);
		bool CheckExchangeWebServicesSync(string sessionStr, string email, out DateTime ewsLastSync);
		string[] GetEWSSubscriptionFolders(string sessionStr, string email, string subscriptionID);
		string SubscribeEWSEvents(string sessionStr, string email, string[] folderIDs, int eventFlags, int timeout);
		bool UnsubscribeEWSEvents(string sessionStr, string email, string subscriptionID);
		List<EWSModification> GetModificationEWSMessages(string sessionStr, string email, DateTime timeSince);
		List<global::ZallaLio.RemoteInterface.DataClasses.ToastNotification> GetToastNotifications(string sessionStr);
	}
}
