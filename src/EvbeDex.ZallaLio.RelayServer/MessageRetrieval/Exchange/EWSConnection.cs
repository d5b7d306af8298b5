using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using EWS;
using EvbeDex.ZallaLio.RelayServer.ExchangeWebSvc;

namespace EvbeDex.ZallaLio.RelayServer.MessageRetrieval.Exchange
{
	/// <summary>
	/// One signed-in connection to an Exchange server's web service, and the lookups the
	/// retrieval makes over it. A response message of class Error throws with its text.
	/// </summary>
	public class EWSConnection
	{
		public ExchangeServiceBinding esb;

		public EWSConnection(string impersonatedAddress, bool useImpersonation, string username, string password, string domain, string url)
		{
			esb = new ExchangeServiceBinding();
			esb.Url = url;
			esb.Credentials = new NetworkCredential(username, password, domain);
			esb.ImpersonatedAddress = useImpersonation ? impersonatedAddress : null;
		}

		/// <summary>
		/// Every folder below the given folders, at any depth.
		/// </summary>
		public List<BaseFolderType> GetAllMailboxFolders(BaseFolderIdType[] parentFolderIds)
		{
			FindFolderResponseType response = esb.FindFolder(new FindFolderType
			{
				FolderShape = new FolderResponseShapeType { BaseShape = DefaultShapeNamesType.AllProperties },
				ParentFolderIds = parentFolderIds,
				Traversal = FolderQueryTraversalType.Deep
			});
			return Messages<FindFolderResponseMessageType>(response.ResponseMessages)
				.SelectMany(m => m.RootFolder.Folders ?? new BaseFolderType[0]).ToList();
		}

		/// <summary>
		/// The items of the folders (ids and first-class properties), narrowed by the restriction
		/// and the query string when given, in the sort order when given.
		/// </summary>
		public List<ItemType> FindItems(BaseFolderIdType[] folderIds, RestrictionType restriction, FieldOrderType[] sortOrder, string queryString)
		{
			FindItemResponseType response = esb.FindItem(new FindItemType
			{
				ItemShape = new ItemResponseShapeType { BaseShape = DefaultShapeNamesType.IdOnly },
				ParentFolderIds = folderIds,
				Restriction = restriction,
				SortOrder = sortOrder,
				QueryString = string.IsNullOrEmpty(queryString) ? null : new QueryStringType { Value = queryString },
				Traversal = ItemQueryTraversalType.Shallow
			});
			return Messages<FindItemResponseMessageType>(response.ResponseMessages)
				.SelectMany(m => ((ArrayOfRealItemsType)m.RootFolder.Item)?.Items ?? new ItemType[0]).ToList();
		}

		/// <summary>
		/// The items with all their properties and their MIME content, and the additional
		/// properties when given.
		/// </summary>
		public List<ItemType> GetItems(ItemIdType[] itemIds, BasePathToElementType[] additionalProperties)
		{
			GetItemResponseType response = esb.GetItem(new GetItemType
			{
				ItemShape = new ItemResponseShapeType { BaseShape = DefaultShapeNamesType.AllProperties, IncludeMimeContent = true, IncludeMimeContentSpecified = true, AdditionalProperties = additionalProperties },
				ItemIds = itemIds
			});
			return Messages<ItemInfoResponseMessageType>(response.ResponseMessages)
				.SelectMany(m => m.Items?.Items ?? new ItemType[0]).ToList();
		}

		private static IEnumerable<T> Messages<T>(ArrayOfResponseMessagesType messages) where T : ResponseMessageType
		{
			foreach (ResponseMessageType message in messages.Items ?? new ResponseMessageType[0])
			{
				if (message.ResponseClass == ResponseClassType.Error)
					throw new InvalidOperationException(message.MessageText ?? message.ResponseCode.ToString());
				yield return (T)message;
			}
		}
	}
}
