/*
 * Connects to a mailbox through the EWS client and turns its folder hierarchy into a tree of typed
 * nodes for import. The constructor opens the connection from the given credentials and URL, and
 * every node built later receives this client, the user, the email address and the log delegate.
 * GetFolderStructure makes one hierarchy sync from the root and links each returned folder under
 * its parent by folder id. TestConnection probes the same connection and reports only success or
 * failure. FolderTree holds the root node and the import selection shared by all nodes.
 */
using System;
using System.Collections.Generic;
using ZallaLio.Config.MailRetrieval;
using EvbeDex.ZallaLio.MailStore;
using EWS;
using EvbeDex.ZallaLio.RelayServer.ExchangeRetrieval;

namespace EvbeDex.ZallaLio.RelayServer.MessageRetrieval.Exchange
{
	public class ExchangeClient
	{
		public string Username { get; set; }

		public string Password { get; set; }

		public string Domain { get; set; }

		public string ExchangeUrl { get; set; }

		private ExchangeRetrievalSessionLogDelegate logDelegate;
		private User user;
		private EWSConnection connection;
		private string emailAddress;

		public EWSConnection Connection
		{
			get { return connection; }
		}

		public ExchangeClient(User user, string username, string password, string domain, string exchangeUrl, string emailAddress, ExchangeRetrievalSessionLogDelegate logDelegate)
		{
			this.user = user;
			this.emailAddress = emailAddress;

			this.Username = username;
			this.Password = password;
			this.Domain = domain;
			this.ExchangeUrl = exchangeUrl;
			this.logDelegate = logDelegate;

			// The connection is built once here, so later changes to Username, Password, Domain or
			// ExchangeUrl do not affect it.
			this.connection = new EWSConnection(string.Empty, false, this.Username, this.Password, this.Domain, this.ExchangeUrl);
		}

		/// <summary>
		/// Any failure, including a duplicate folder id reaching folders.Add, is rethrown wrapped
		/// in a single exception, with the original kept as the inner exception.
		/// </summary>
		public FolderTree GetFolderStructure(MailboxImportItem whatToImport)
		{
			try
			{
				// id's to node map
				Dictionary<string, FolderTreeNode> folders = new Dictionary<string, FolderTreeNode>();

				// Create the folder tree to put everything in.
				FolderTree tree = new FolderTree(user, emailAddress ,whatToImport, logDelegate);

				// Create the root folder sync
				SyncFolderHierarchyType request = new SyncFolderHierarchyType()
				{
					FolderShape = new FolderResponseShapeType()
					{
						BaseShape = DefaultShapeNamesType.AllProperties
					},
					SyncFolderId = new TargetFolderIdType()
					{
						Item = new DistinguishedFolderIdType()
						{
							Id = DistinguishedFolderIdNameType.root
						}
					},
					SyncState = null
				};

				// Get the response
				SyncFolderHierarchyResponseType response = connection.esb.SyncFolderHierarchy(request);

				// Folders...
				foreach (var message in response.ResponseMessages.Items)
				{
					// SyncState is null, so the sync reports the whole hierarchy below root as
					// create-or-update changes rather than a delta.
					SyncFolderHierarchyResponseMessageType sync = (SyncFolderHierarchyResponseMessageType)message;
					foreach (SyncFolderHierarchyCreateOrUpdateType change in sync.Changes.Items)
					{
						// A calendar folder is a FolderType too in the schema classes: it is taken
						// below, once.
						if (change.Item is FolderType && !(change.Item is CalendarFolderType))
						{
							FolderType folder = change.Item as FolderType;
							// GetNode picks the node class from the display name or folder class.
							// The node is registered under its id before the parent lookup, so its
							// own children that come later can find it.
							FolderTreeNode node = GetNode(folder, tree);
							node.DisplayName = folder.DisplayName;
							folders.Add(folder.FolderId.Id, node);
							// A parent is found only if it appeared earlier in the response. A
							// folder whose parent is absent or comes later is hung directly under
							// the tree root.
							if (folders.ContainsKey(folder.ParentFolderId.Id))
							{
								folders[folder.ParentFolderId.Id].AddChildNode(node, folder.FolderId);
							}
							else
							{
								tree.Root.AddChildNode(node, folder.FolderId);
							}
						}
						if (change.Item is ContactsFolderType)
						{
							ContactsFolderType folder = change.Item as ContactsFolderType;
							// Contacts folders always get a contacts node, whatever their folder
							// class, and are linked by the same parent-or-root rule.
							ContactsFolderNode node = new ContactsFolderNode(tree, this, user, emailAddress, logDelegate);
							node.DisplayName = folder.DisplayName;
							folders.Add(folder.FolderId.Id, node);
							if (folders.ContainsKey(folder.ParentFolderId.Id))
							{
								folders[folder.ParentFolderId.Id].AddChildNode(node, folder.FolderId);
							}
							else
							{
								tree.Root.AddChildNode(node, folder.FolderId);
							}
						}
						if (change.Item is CalendarFolderType)
						{
							CalendarFolderType folder = change.Item as CalendarFolderType;
							// Calendar folders get a calendar node and the same parent-or-root
							// linking.
							CalendarFolderNode node = new CalendarFolderNode(tree, this, user, emailAddress, logDelegate);
							node.DisplayName = folder.DisplayName;
							folders.Add(folder.FolderId.Id, node);
							if (folders.ContainsKey(folder.ParentFolderId.Id))
							{
								folders[folder.ParentFolderId.Id].AddChildNode(node, folder.FolderId);
							}
							else
							{
								tree.Root.AddChildNode(node, folder.FolderId);
							}
						}
					}
				}
				return tree;
			}
			catch(Exception ex)
			{
				throw new Exception("Failed to retreive folders for user", ex);
			}
		}

		/// <summary>
		/// The store's top folder is matched by display name ignoring case, before any class test.
		/// The folder class must then match one of the listed values exactly: "IPF.Note.Custom" or
		/// a null class both fall through to UnknownFolderNode.
		/// </summary>
		private FolderTreeNode GetNode(FolderType folder, FolderTree tree)
		{
			if (folder.DisplayName.ToLowerInvariant() == "top of information store")
			{
				return new TopOfInformationStoreFolderNode(tree, this, user, emailAddress, logDelegate);
			}
			switch (folder.FolderClass)
			{
				case "IPF.Task":
					return new TasksFolderNode(tree, this, user, emailAddress, logDelegate);
				case "IPF.Note":
					return new MailFolderNode(tree, this, user, emailAddress, logDelegate);
				case "IPF.StickyNote":
					return new NotesFolderNode(tree, this, user, emailAddress, logDelegate);
				case "IPF.Note.OutlookHomepage":
					return new RssFolderNode(tree, this, user, emailAddress, logDelegate);
			}
			return new UnknownFolderNode(tree, this, user, emailAddress, logDelegate);
		}

		/// <summary>
		/// Returns true only when listing the folders under root succeeds and yields at least one
		/// folder. Any exception, and an empty result, both give false.
		/// </summary>
		public bool TestConnection()
		{
			try
			{
				var folderResult = this.connection.GetAllMailboxFolders(new BaseFolderIdType[] { new DistinguishedFolderIdType() { Id = DistinguishedFolderIdNameType.root } });
				if (folderResult.Count > 0)
				{
					return true;
				}
			}
			catch(Exception)
			{

			}
			return false;
		}
	}

	public class FolderTree
	{
		public FolderTreeNode Root { get; set; }

		public MailboxImportItem WhatToImport { get; private set; }

		public FolderTree(User user, string userEmailAddress, MailboxImportItem whatToImport, ExchangeRetrievalSessionLogDelegate logDelegate)
		{
			// The root node is created with a null client argument and an empty name, and has no
			// parent. Nodes that GetFolderStructure cannot place under a known parent are attached
			// to it.
			this.Root = new RootFolderNode(this, null, user, userEmailAddress, logDelegate);
			this.Root.DisplayName = string.Empty;
			this.Root.Parent = null;
			this.WhatToImport = whatToImport;
		}
	}
}
