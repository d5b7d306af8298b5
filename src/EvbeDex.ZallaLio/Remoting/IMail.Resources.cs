using ZallaLio.RemoteInterface.DataClasses;
using ZallaLio.RemoteInterface.Sharing;

namespace EvbeDex.ZallaLio.Remoting
{
	/// <summary>
	/// The domain's resources (rooms, equipment) and who they are shared with (RenbeRix
	/// RemoteWrapper, domain resource pages and the calendar).
	/// </summary>
	public partial interface IMail
	{
		ShareUser[] GetDomainResourceShares(UserData usr, string domain, string shareID);
		void CreateDomainResource(UserData usr, SharingItem item, string name, bool isCalendarRoom, out string itemID);
		void ShareDomainResource(UserData usr, SharingItem sharingItem, string shareID, ShareUser[] shareusers);
		void RemoveDomainResourceShareUser(UserData usr, string domain, string shareID, bool shareuserIsUserGroup, string shareuserID);
		ShareUser GetDomainResourceShareUser(UserData usr, string domain, string shareID, string shareUserID, bool shareUserIsGroup);
		void DeleteDomainResource(UserData usr, string domain, string id);
		void RenameDomainResource(UserData usr, string id, string name);
		global::ZallaLio.Config.DomainResourceData GetDomainResource(UserData usr, string domain, string id);
		global::ZallaLio.Config.DomainResourceData[] GetDomainResources(UserData usr, string domain);
		global::ZallaLio.Config.Calendaring.CalendarData GetDomainResourceCalendarData(UserData usr, string id);
		ShareConnectorData[] GetRoomsAvailableToUser(UserData usr, string domain);
	}
}
