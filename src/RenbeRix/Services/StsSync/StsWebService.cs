using System;
using System.Web;
using System.Xml;
using System.Collections.Generic;
using ZallaLio.Config.Shell;
using ZallaLio.Config.Extensibility;
using ZallaLio.Config.Folders;
using ZallaLio.Config.Mail;
using ZallaLio.Config.Interface;
using ZallaLio.DataClasses;
using ZallaLio.Config.Directory;
using ZallaLio.Config.Calendaring;
using ZallaLio.Config.Folders.Appointments;
using ZallaLio.Config.StsSync;
using StsLink = ZallaLio.Config.StsLink;
using EvbeDex.Common.Utilities;
using EvbeDex.Web;
using RenbeRix.HelperClasses;
using RenbeRix.HelperClasses.Logs;
using RenbeRix.HelperClasses.Misc;
using ZallaLio.RemoteInterface.Sharing;
using ZallaLio.RemoteInterface.DataClasses;
using ZallaLio.RemoteInterface.Configuration;
using ZallaLio.RemoteInterface.Folders;
using ZallaLio.FileManager;
using ZallaLio.Components;

namespace RenbeRix.Services.StsSync
{
	/// <summary>
	/// Handles the logic behind processing sts sync requests from the services asx.
	/// </summary>
	public class StsWebService
	{
		private const string SharepointNamespace = "http://schemas.microsoft.com/sharepoint/soap/";

		/// <summary>
		/// Gets a simulated <code>List</code> XML document compatible with the Sharepoint Schema.  This will need to pass Sharepoint schema validation and processing by the Outlook plugin.  
		/// </summary>
		/// <param name="listName">A <code>string</code> representing the list name.</param>
		/// <returns>An <code>XmlNode</code> representing the requesting list object.</returns>
		public static XmlNode GetList(string listName, string appPath)
		{
			XmlDocument document = new XmlDocument();
			XmlElement list;
			XmlElement fields;
			XmlElement regionalSettings;
			XmlElement serverSettings;
			IStsProvider listProvider;

			StsProviderFactory.TryGetStsProvider(listName, appPath, out listProvider);

			// create List element
			list = document.CreateElement("List", SharepointNamespace);
			listProvider.FillListAttributes(list);

			// create Fields element
			fields = list.OwnerDocument.CreateElement("Fields", SharepointNamespace);
			foreach (StsField field in listProvider.GetFields())
			{
				// create individual Field elements
				XmlElement fieldElmnt = document.CreateElement("Field", SharepointNamespace);
				field.SetXmlElementAttributes(fieldElmnt);

				fields.AppendChild(fieldElmnt);
			}

			list.AppendChild(fields);

			// create RegionalSettings element
			regionalSettings = list.OwnerDocument.CreateElement("RegionalSettings", SharepointNamespace);
			listProvider.FillRegionalSettingsElement(regionalSettings, SharepointNamespace);

			list.AppendChild(regionalSettings);

			// create ServerSettings element
			serverSettings = list.OwnerDocument.CreateElement("ServerSettings", SharepointNamespace);
			listProvider.FillServerSettingsElement(serverSettings, SharepointNamespace);

			list.AppendChild(serverSettings);

			return list;
		}

		/// <summary>
		/// Gets a simulated <code>ListItems</code> XMl document compatible with the Sharepoint Schema.  This will need to pass Sharepoint schema validation and processing by the Outlook plugin.
		/// </summary>
		/// <param name="listName">A <code>string</code> representing the list name.</param>
		/// <param name="viewName">A <code>string</code> representing the list's sub-view name.</param>
		/// <param name="query">An <code>XmlNode</code> representing a node containing a list query. If query is set to NULL, the field does not matter.</param>
		/// <param name="viewFields">An <code>XmlNode</code> representing the subset of columns that will be returned for a list. If this is set to NULL, the entire web part will be returned without regard to the viewName.</param>
		/// <param name="rowLimitStr">A <code>string</code> representing the number of items to include in the response. If this is set to empty, the value will default to 100.</param>
		/// <param name="queryOptions">An <code>XmlNode</code> representing a subset of RFC 2396 -compliant URI string containing properties that may be used to affect how the query is processed and what is returned.</param>
		/// <param name="changeToken">A <code>string</code> representing the list change token.</param>
		/// <param name="contains">An <code>XmlNode</code> representing XAML containing a list of filters for information to retrieve. This field does not need to be populated.</param>
		/// <returns>An <code>XmlNode</code> representing the requesting list items listing.</returns>
		public static XmlNode GetListItemChangesSinceToken(string listName, string viewName, XmlNode query, XmlNode viewFields, string rowLimitStr, XmlNode queryOptions, string changeToken, XmlNode contains)
		{
			XmlDocument document = new XmlDocument();
			XmlNamespaceManager nsmgr = new XmlNamespaceManager(document.NameTable);
			nsmgr.AddNamespace("rs", "urn:schemas-microsoft-com:rowset");
			nsmgr.AddNamespace(string.Empty, SharepointNamespace);

			SharePointLog.Instance.Log("GetListItemChangesSinceToken - listName: " + listName + "; viewName: " + viewName + "; changeToken: " + changeToken, EvbeDex.Common.Logging.LogLevels.Debug);

			XmlElement listItems = document.CreateElement("listitems", SharepointNamespace);
			FillListItemsAttributes(listItems);

			// Find the list
			IStsProvider listProvider;

			if (!StsProviderFactory.TryGetStsProvider(listName, String.Empty, out listProvider))
				throw new Exception(String.Format("The list [{0}] does not exist.", listName));

			listProvider.UpdateLastAccessTime();

			ShareAccess accessLevel = listProvider.GetAccessLevel();

			switch (accessLevel)
			{
				case ShareAccess.Read:
					listItems.SetAttribute("EffectivePermMask", "ViewListItems, OpenItems, ViewVersions, ViewFormPages, Open, ViewPages, CreateSSCSite, BrowseUserInfo, UseClientIntegration, UseRemoteAPIs, CreateAlerts");
					break;
				case ShareAccess.Full:
					listItems.SetAttribute("EffectivePermMask", "FullMask");
					break;
				default:
					listItems.SetAttribute("EffectivePermMask", "");
					break;
			}

			string queryToken = "";
			int startRow = 0;
			int rowLimit = rowLimitStr.HasValue() ? int.Parse(rowLimitStr) : 0;
			GetPagingInformation(queryOptions, out startRow, out queryToken);

			if (rowLimit == 0 && startRow == -1)
				rowLimit = int.MaxValue;
			else if (rowLimit == 0)
				rowLimit = 100;

			ChangeKey changeKey = null;
			if (changeToken.HasValue())
				changeKey = new ChangeKey(changeToken);

			XmlElement changesNode = listItems.OwnerDocument.CreateElement("Changes", SharepointNamespace);
			XmlElement dataNode = listItems.OwnerDocument.CreateElement("rs", "data", "urn:schemas-microsoft-com:rowset");

			bool hasChanged = FillListItemsData(dataNode, changesNode, listProvider, rowLimit, queryToken);

			int nextChangeNum = changeKey != null ? changeKey.ChangeNumber : 1;
			if (hasChanged)
				nextChangeNum++;

			// Generate a new change key
			ChangeKey newChangeKey = new ChangeKey(1, 3, new Guid(listName), DateTime.Now, nextChangeNum);

			changesNode.SetAttribute("LastChangeToken", newChangeKey.ToString());

			listItems.AppendChild(changesNode);
			listItems.AppendChild(dataNode);

			return listItems;
		}

		/// <summary>
		/// Fills the data node parameter with SP list item data and sets metadata properties.
		/// </summary>
		/// <param name="dataNode"><code>XmlElement</code> - The data node which represents the collection of personal list items.</param>
		/// <param name="changesNode"><code>XmlElement</code> - The changes node which represents the collection of changed list to report back to the caller.</param>
		/// <param name="listProvider"><code>IStsProvider</code> - The list provider class which provides a personal list of objects depending on the provider type.</param>
		/// <param name="rowLimit"><code>int</code> - Specifies the number of rows to return.</param>
		/// <param name="requestGuid"><code>string</code> - Specifies unique guid for current request.</param>
		/// <returns><code>bool</code> - If there is a new, delete, or change operation detected since last change token request.</returns>
		private static bool FillListItemsData(XmlElement dataNode, XmlElement changesNode, IStsProvider listProvider, int rowLimit, string requestGuid)
		{
			SharePointLog.Instance.Log(string.Format("FillListItemsData for guid {0} (rowLimit = {1})", requestGuid, rowLimit), EvbeDex.Common.Logging.LogLevels.Debug);

			//sort out deleted items
			StsLink[] deletedItems = listProvider.GetDeletedItems();
			StsLink[] updatedItems = listProvider.GetChangedItems(rowLimit);

			bool thereAreMoreChanges = updatedItems.Length == rowLimit;

			SharePointLog.Instance.Log(string.Format("- Deleted items: {0}", deletedItems.Length), EvbeDex.Common.Logging.LogLevels.Debug);
			//get the deleted items first
			foreach (StsLink deleted in deletedItems)
			{
				try
				{
					SharePointLog.Instance.Log(string.Format("-- id: {0}; guid: {1}", deleted.id, deleted.guid), EvbeDex.Common.Logging.LogLevels.Debug);
					// build the node
					XmlElement node = GetDeletionNode(changesNode, deleted);
					changesNode.AppendChild(node);
				}
				catch(Exception ex)
				{
					// don't crash the sts request if the delete node creation fails
					SharePointLog.Instance.Log(string.Format("Exception in Deleted item -- id: {0}; guid: {1}; message: {2}", deleted.id, deleted.guid, ex.Message), EvbeDex.Common.Logging.LogLevels.Error);
				}
			}

			SharePointLog.Instance.Log(string.Format("- Changed items: {0}", updatedItems.Length), EvbeDex.Common.Logging.LogLevels.Debug);
			int numItemsFilled = 0;
			foreach (StsLink updated in updatedItems)
			{
				try
				{
					SharePointLog.Instance.Log(string.Format("-- id: {0}; guid: {1}", updated.id, updated.guid), EvbeDex.Common.Logging.LogLevels.Debug);
					//build the node
					XmlElement node = dataNode.OwnerDocument.CreateElement("z", "row", "#RowsetSchema");
					if (listProvider.TryFillItemAttributes(node, updated, false))
					{
						dataNode.AppendChild(node);
						StsProviderBase.AddAttribute(node, "ows_MetaInfo_vti_versionhistory", GetVersionHistory(updated));
						numItemsFilled++;
					}
				}
				catch (Exception ex)
				{
					// don't crash the sts request if the changed node creation fails
					SharePointLog.Instance.Log(string.Format("Exception in Changed item -- id: {0}; guid: {1}; message: {2}", updated.id, updated.guid, ex.Message), EvbeDex.Common.Logging.LogLevels.Error);
				}
			}

			dataNode.SetAttribute("ItemCount", updatedItems.Length.ToString());
			// update the map file
			listProvider.UpdateMapFile(deletedItems, updatedItems);

			if (thereAreMoreChanges)
			{
				string queryToken = string.Format("{0}&{1}", requestGuid.HasValue() ? requestGuid : Guid.NewGuid().ToString("N"), 0);
				dataNode.SetAttribute("ListItemCollectionPositionNext", queryToken);
				changesNode.SetAttribute("MoreChanges", "TRUE");
			}

			// return if any items were delivered
			return deletedItems.Length + updatedItems.Length > 0;
		}

		/// <summary>
		/// Creates a Xml element representing a deleted item and the attributes.
		/// </summary>
		/// <param name="parentElement">The parent XmlElement that this element will be appended ot.</param>
		/// <param name="deletedItem">The deleted item whose id is written into the element.</param>
		/// <returns><code>XmlElement</code> - An Id element representing the deleted item in the list.</returns>
		private static XmlElement GetDeletionNode(XmlElement parentElement, StsLink deletedItem)
		{
			XmlElement element = parentElement.OwnerDocument.CreateElement("Id", SharepointNamespace);
			XmlAttribute att = element.OwnerDocument.CreateAttribute(null, "ChangeType", null);
			att.Value = "Delete";
			element.Attributes.Append(att);
			element.InnerText = deletedItem.id.ToString();
			return element;
		}

		/// <summary>
		/// Handles parsing paging syntax in queryOptions.  If no paging information is available, startRow will be -1, otherwise this will return start rows and the request querytoken.
		/// </summary>
		/// <param name="queryOptions"><code>XmlNode</code> - Represents a subset of RFC 2396 -compliant URI string containing properties that may be used to affect how the query is processed and what is returned.</param>
		/// <param name="startRow"><code>int</code> - Out parameter representing the processed startRow paging information from the sts web service request.</param>
		/// <param name="requestThread"><code>string</code> - Out parameter representing the processed queryToken paging information from the sts web service request.</param>
		private static void GetPagingInformation(XmlNode queryOptions, out int startRow, out string requestThread)
		{
			startRow = 0;
			requestThread = "";

			if (queryOptions == null)
				return;

			XmlElement paging = (XmlElement)queryOptions.SelectSingleNode("Paging");
			if (paging == null)
			{
				startRow = -1;
				return;
			}

			string queryToken = paging.GetAttribute("ListItemCollectionPositionNext");
			if (!queryToken.HasValue() || queryToken.IndexOf('&') == -1)
				return;

			string[] queryArgs = queryToken.Split('&');
			requestThread = queryArgs[0];

			if (queryArgs.Length > 1)
				int.TryParse(queryArgs[1], out startRow);
		}

		/// <summary>
		/// Sets the xml document root element list items attributes.
		/// </summary>
		/// <param name="listItems"><code>XmlElement</code> - The list items root element.</param>
		private static void FillListItemsAttributes(XmlElement listItems)
		{
			listItems.SetAttribute("MinTimeBetweenSyncs", "0");
			listItems.SetAttribute("RecommendedTimeBetweenSyncs", "180");
			listItems.SetAttribute("MaxBulkDocumentSyncSize", "500");
			listItems.SetAttribute("EffectivePermMask", "FullMask");
			listItems.SetAttribute("xmlns:s", "uuid:BDC6E3F0-6DA3-11d1-A2A3-00AA00C14882");
			listItems.SetAttribute("xmlns:dt", "uuid:C2F41010-65B3-11d1-A29F-00AA00C14882");
			listItems.SetAttribute("xmlns:rs", "urn:schemas-microsoft-com:rowset");
			listItems.SetAttribute("xmlns:z", "#RowsetSchema");
		}

		/// <summary>
		/// Sts completion for updating list items.  This handles list item updates, deletions, and additions.
		/// </summary>
		/// <param name="listName">The list of list name.</param>
		/// <param name="updates">An <code>updates</code> containing the Sts web service update, deletion, or addition updates XML..</param>
		/// <returns>An <code>XmlNode</code> representing the completed transactions XML.</returns>
		public static XmlNode UpdateListItems(string listName, XmlNode updates)
		{
			// Find the list
			IStsProvider listProvider;
			StsProviderFactory.TryGetStsProvider(listName, string.Empty, out listProvider);

			// Verify the list permissions allow a change to be made
			if (listProvider != null && listProvider.GetAccessLevel() != ZallaLio.RemoteInterface.Sharing.ShareAccess.Full)
				return null;

			// Build the results
			XmlDocument document = new XmlDocument();
			XmlElement resultsNode = document.CreateElement("Results", SharepointNamespace);

			XmlNamespaceManager nsmgr = new XmlNamespaceManager(updates.OwnerDocument.NameTable);
			nsmgr.AddNamespace("s", SharepointNamespace);

			// iterate results
			foreach (XmlElement node in ((XmlElement)updates).SelectNodes("//s:Method", nsmgr))
			{
				XmlElement xnlErrorCode = document.CreateElement("ErrorCode", SharepointNamespace);
				XmlElement xnlErrorText = document.CreateElement("ErrorText", SharepointNamespace);
				XmlElement resultNode = resultsNode.OwnerDocument.CreateElement("Result", SharepointNamespace);

				string idValue = node.GetAttribute("ID");
				string cmd = node.GetAttribute("Cmd");

				// build the result, based on command type
				resultNode.SetAttribute("ID", idValue + "," + cmd);

				string errorCode = "0x00000000";
				string errorText = "";

				// Means the list could not be found.  Send back failure
				if (listProvider == null)
				{
					xnlErrorCode.InnerText = "0x81020014";
					xnlErrorText.InnerText = String.Format("The list with id \"{0}\" does not exist.", listName);
					resultNode.AppendChild(xnlErrorCode);
					resultNode.AppendChild(xnlErrorText);
					resultsNode.AppendChild(resultNode);
				}
				else
				{
					XmlNodeList fieldNodes = node.SelectNodes("s:Field[@Name != 'MetaInfo']", nsmgr);
					XmlNodeList metaFieldNodes = node.SelectNodes("s:Field[@Name = 'MetaInfo']", nsmgr);
					XmlElement fieldIdNode = (XmlElement)node.SelectSingleNode("s:Field[@Name = 'ID']", nsmgr);
					string versionHistory = GetVersionHistory(node, nsmgr);
					int itemId = -1;
					string listItemId = fieldIdNode.InnerText.Trim().ToLowerInvariant();
					if (listItemId == "new" || !int.TryParse(listItemId, out itemId))
						itemId = -1;

					XmlElement updatedItemRow = null;

					try
					{
						switch (cmd.ToLowerInvariant())
						{
							case "update":  // edit an existing itme
								if (itemId == -1)
								{
									errorCode = "0x81020016";
									errorText = "List item does not exist.";
								}
								else
								{
									listProvider.UpdateItem(itemId, versionHistory, fieldNodes);
									updatedItemRow = GetUpdatedItemRow(resultNode, listProvider, itemId, versionHistory);
								}
								break;
							case "new":     // add a new item
								int newItemId = listProvider.AddItem(versionHistory, fieldNodes);
								updatedItemRow = GetUpdatedItemRow(resultNode, listProvider, newItemId, versionHistory);
								break;
							case "delete":  // delete an item
								if (itemId == -1)
								{
									errorCode = "0x81020016";
									errorText = "List item does not exist.";
								}
								else
									listProvider.DeleteItem(itemId);
								break;
						}
					}
					catch (Exception ex)
					{
						errorCode = "0x81020014";
						SharePointLog.Instance.Log("Failed to update the list. The following error occured: " + ex.Message, EvbeDex.Common.Logging.LogLevels.Debug);
						errorText = "Failed to update the list.  The following error occured: " + ex.Message;
					}

					xnlErrorCode.InnerText = errorCode;
					resultNode.AppendChild(xnlErrorCode);

					if (errorText.HasValue())
					{
						xnlErrorText.InnerText = errorText;
						resultNode.AppendChild(xnlErrorText);
					}

					if (updatedItemRow != null)
					{
						AppendMetaInfoAttributes(updatedItemRow, metaFieldNodes);
						resultNode.AppendChild(updatedItemRow);
					}

					resultsNode.AppendChild(resultNode);
				}
			}

			return resultsNode;
		}

		/// <summary>
		/// Gets a list item row after an edit.
		/// </summary>
		/// <param name="parentNode">The parent <code>XmlElement</code> to append the list item row onto.</param>
		/// <param name="listProvider">An <code>IStsSyncProvider</code> object.</param>
		/// <param name="id">The list item id.</param>
		/// <param name="versionHistory">The version history.</param>
		/// <returns>The updated list item row, or null, if not found.</returns>
		private static XmlElement GetUpdatedItemRow(XmlElement parentNode, IStsProvider listProvider, int id, string versionHistory)
		{
			XmlElement row = parentNode.OwnerDocument.CreateElement("z", "row", "#RowsetSchema");

			if (!listProvider.TryFillItemAttributes(row, id, true))
				return null;

			StsProviderBase.AddAttribute(row, "ows_MetaInfo_vti_versionhistory", versionHistory);

			return row;
		}

		/// <summary>
		/// Appends MetaInfo attributes to a parent node.
		/// </summary>
		/// <param name="targetNode">An <code>XmlElement</code> representing the element to append meta-info attributes to.</param>
		/// <param name="metaFieldNodes">An <code>XmlNodeList</code> representing the meta data from the existing node.</param>
		private static void AppendMetaInfoAttributes(XmlElement targetNode, XmlNodeList metaFieldNodes)
		{
			foreach (XmlElement metaField in metaFieldNodes)
			{
				if (metaField.HasAttribute("Property"))
				{
					string attrName = metaField.GetAttribute("Property").Trim();
					string attrValue = metaField.InnerText.Trim();
					string attName = string.Format("ows_MetaInfo_{0}", attrName);
					targetNode.SetAttribute(attName, attrValue);
				}
			}
		}

		/// <summary>
		/// Builds a version history string list where the frist value is the current version of the input StsLink class.
		/// </summary>
		/// <param name="link"><code>StsLink</code> - the data access class for an sts link.</param>
		/// <returns><code>string</code> - the updated version history.</returns>
		private static string GetVersionHistory(StsLink link)
		{
			string versionGuid = link.versionHistoryGuid.Trim().ToLowerInvariant();

			string[] versions = link.versionHistory.Split(',');

			List<string> newList = new List<string>();

			foreach (string s in versions)
			{
				if (s.HasValue() && !s.Trim().ToLowerInvariant().Contains(versionGuid))
					newList.Add(s);
			}

			newList.Insert(0, string.Format("{0}:{1}", link.versionHistoryGuid.Trim(), link.version));

			return string.Join(",", newList.ToArray());
		}

		/// <summary>
		/// Gets the version history from the update method node of the SOAP request.
		/// </summary>
		/// <param name="xnlFields"><code>XmlElement</code> - the update method node.</param>
		/// <param name="nsmgr"><code>XmlNamespaceManager</code> - the xml namespace manager for XPath searches.</param>
		/// <returns><code>string</code> - the sts-specific version history.</returns>
		private static string GetVersionHistory(XmlElement xnlFields, XmlNamespaceManager nsmgr)
		{
			try
			{
				XmlElement versionHistory = (XmlElement)xnlFields.SelectSingleNode("s:Field[@Property = 'vti_versionhistory']", nsmgr);
				return versionHistory == null ? "" : versionHistory.InnerText;
			}
			catch { }
			return "";
		}

		/// <summary>
		/// Gets the access level for a user depending on the share type requested.
		/// </summary>
		/// <param name="userData"><code>UserData</code> - the user data class.</param>
		/// <param name="cld"><code>CalendarLookupData</code> - the data access class for a calendar lookup.</param>
		/// <param name="resourceType"><code>SharingItem</code> - the shared resource type.</param>
		/// <returns><code>ShareAccess</code> - the access level.</returns>
		private static ShareAccess GetShareAccessLevel(UserData userData, CalendarLookupData cld, SharingItem resourceType)
		{
			return WebHelper.GetAccessToShareWS(userData,cld.ShareOwner,resourceType,cld.CalendarName);
		}

		/// <summary>
		/// Attempts to get user data class object given a <code>CalendarLookupData</code> class.
		/// </summary>
		/// <param name="cld"><code>CalendarLookupData</code> - the data access class for a calendar lookup.</param>
		/// <param name="userData">The out parameter for the user data class if successful.</param>
		/// <returns>True if the user could be logged in.</returns>
		internal static bool TryGetUser(CalendarLookupData cld, out UserData userData)
		{
			try
			{
				CryptographyHelper crypto = new CryptographyHelper(0);
				crypto.SetKey(cld.UserName + "ENCRYPTION_KEY_SUFFIX_PLACEHOLDER", null);

				string password = crypto.DecodeFromBase64(cld.Password);

				userData = RemoteWrapper.Login(cld.UserName, password, false);
			}
			catch
			{
				userData = UserData.Empty;
			}

			return userData != UserData.Empty;
		}
	}
}
