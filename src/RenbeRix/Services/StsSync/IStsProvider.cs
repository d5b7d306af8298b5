using System.Xml;
using ZallaLio.Config;
using ZallaLio.RemoteInterface.Sharing;

namespace RenbeRix.Services.StsSync
{
	/// <summary>
	/// One synced list (a calendar, an address book or a task list) as StsWebService reads and
	/// changes it: its fields, the items changed or deleted since the stored map, and edits.
	/// </summary>
	public interface IStsProvider
	{
		void FillListAttributes(XmlElement list);
		StsField[] GetFields();
		void FillRegionalSettingsElement(XmlElement regionalSettings, string ns);
		void FillServerSettingsElement(XmlElement serverSettings, string ns);
		void UpdateLastAccessTime();
		ShareAccess GetAccessLevel();
		StsLink[] GetDeletedItems();
		StsLink[] GetChangedItems(int maxItems);
		bool TryFillItemAttributes(XmlElement node, int id, bool isUpdateReturn);
		bool TryFillItemAttributes(XmlElement node, StsLink link, bool isUpdateReturn);
		void UpdateMapFile(StsLink[] linksToDelete, StsLink[] linksToUpdate);
		int AddItem(string versionHistory, XmlNodeList fields);
		void UpdateItem(int id, string versionHistory, XmlNodeList fields);
		void DeleteItem(int id);
	}
}
