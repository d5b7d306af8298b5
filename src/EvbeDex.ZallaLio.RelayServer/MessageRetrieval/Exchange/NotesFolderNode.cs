/*
 * Imports notes from an Exchange folder tree into the user's default note collection when the
 * tree's import flags include notes. DownloadAllItems recurses into child folders first. It then
 * finds this folder's items and fetches them by id. Each item is added as a note, its categories
 * are synced, and a per-item download event is raised. DeleteAllExistingItems removes every note
 * in the default collection and saves.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Exc = EWS;
using EvbeDex.ZallaLio.MailStore;
using EvbeDex.ZallaLio.RelayServer.ExchangeRetrieval;
using ZallaLio.Config.MailRetrieval;

namespace EvbeDex.ZallaLio.RelayServer.MessageRetrieval.Exchange
{
	public class NotesFolderNode : FolderTreeNode
	{
		public NotesFolderNode(FolderTree containingTree, ExchangeClient exchangeClient, User user, string userEmailAddress, ExchangeRetrievalSessionLogDelegate logDelegate)
			: base(containingTree, exchangeClient, user, userEmailAddress, logDelegate)
		{
		}

		public override void DownloadAllItems(string destinationPath)
		{
			// Returning here also skips the children, so a tree without the Notes flag imports
			// nothing from the whole subtree.
			if ((containingTree.WhatToImport & MailboxImportItem.Notes) != MailboxImportItem.Notes)
				return;

			Children.Each(ft => ft.DownloadAllItems(destinationPath));

			AddLog("Fetching notes folder " + DisplayName);
			List<Exc.ItemType> foundItems = exchangeClient.Connection.FindItems(new Exc.BaseFolderIdType[] { this.FolderId }, null, null, string.Empty);
			AddLog(string.Format("Found {0} items", foundItems.Count));
			if (foundItems.Count > 0)
			{
				List<Exc.ItemType> folderItems = exchangeClient.Connection.GetItems(foundItems.Select(i => i.ItemId).ToArray(), null);
				foreach (Exc.ItemType item in folderItems)
				{
					NoteCollection notesCollection = user.GetNotes("default");
					Note note = new Note();
					note.Categories = item.Categories ?? new string[] { };
					note.text = item.Body.Value;

					notesCollection.AddNote(note);
					if (item.Categories != null)
					{
						SyncCategories(item.Categories);
						note.Categories = item.Categories;
					}

					RaiseItemDownloadedEvent("notes");
				}

				// Saved once after the loop, and only when this folder had items.
				user.SaveNotes();
			}
			AddLog("Done fetching notes folder " + DisplayName);
		}

		public override void DeleteAllExistingItems()
		{
			AddLog("Deleting all existing ZallaLio note items");
			NoteCollection notesCollection = user.GetNotes("default");
			var notes = notesCollection.Notes.Select(n => n.guid);
			foreach (var note in notes)
				notesCollection.RemoveNote(note);

			user.SaveNotes();
		}
	}
}
