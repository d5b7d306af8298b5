/*
 * Keeps up to ten archive index files open for appending. Each pool item holds a stream, binary
 * writer, entry count and last access time, and is matched by its trimmed, lowercased path.
 * TryAddEntry finds or opens the file's item, raises its count and passes the new count with the
 * entry to MessageArchiveIndexFile.WriteEntry. When the pool is full, the least recently accessed
 * item is closed and dropped before another file opens; CloseAll releases them all.
 */
#region

using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using ZallaLio.Config.MessageArchive;

#endregion

namespace EvbeDex.ZallaLio.MailStore.MessageArchive
{
	public class MessageArchiveIndexPoolItem
	{
		public uint itemCount;

		public FileStream fileStream;

		public BinaryWriter binaryWriter;

		public string filePath = "";

		public DateTime lastAccessDate = DateTime.MinValue;

		/// <summary>
		/// Closes the writer, then the stream, each in its own try so a failure on one still lets
		/// the other close. The fields are nulled so a second Close does nothing.
		/// </summary>
		public void Close()
		{
			try
			{
				if (binaryWriter != null)
				{
					binaryWriter.Close();
					binaryWriter = null;
				}
			}
			catch { }
			try
			{
				if (fileStream != null)
				{
					fileStream.Close();
					fileStream = null;
				}
			}
			catch { }
		}
	}

	public class MessageArchiveIndexPool
	{
		#region Variables

		private readonly int maxPoolSize = 10;

		private List<MessageArchiveIndexPoolItem> fileStreamList = new List<MessageArchiveIndexPoolItem>();

		#endregion

		#region Public Methods

		/// <summary>
		/// Returns false when the file cannot be opened. For example, a file already holding 4
		/// entries opens with itemCount 4, so the next entry is written as number 5.
		/// </summary>
		public bool TryAddEntry(string filePath, ArchiveIndexFileEntryConfig entry)
		{
			MessageArchiveIndexPoolItem poolItem;
			if (!TryGetPoolItem(filePath, out poolItem))
				return false;

			poolItem.itemCount += 1;
			MessageArchiveIndexFile.WriteEntry(poolItem.binaryWriter, poolItem.itemCount, entry);
			return true;
		}

		#endregion

		#region Private Methods

		private bool TryGetPoolItem(string filePath, out MessageArchiveIndexPoolItem poolItemOut)
		{
			var filePathToLower = filePath.Trim().ToLowerInvariant();

			foreach (var fileList in fileStreamList)
			{
				if (fileList.filePath == filePathToLower)
				{
					fileList.lastAccessDate = DateTime.Now;
					poolItemOut = fileList;
					return true;
				}
			}

			// At ten open files the least recently accessed one is closed first, so the pool holds
			// at most ten.
			if (fileStreamList.Count >= maxPoolSize)
				TrimPool(1);

			if (TryOpenNewMessageArchiveIndexPoolItem(filePath, out poolItemOut))
				return true;

			return false;
		}

		public void CloseAll()
		{
			foreach (var item in fileStreamList)
				item.Close();

			fileStreamList.Clear();
		}

		private bool TryOpenNewMessageArchiveIndexPoolItem(string filePath, out MessageArchiveIndexPoolItem poolItem)
		{
			poolItem = null;
			FileStream fileStream = null;
			BinaryWriter binaryWriter = null;

			try
			{
				uint entryCount = 0;
				// The count is read from disk before the file is opened, so numbering continues
				// from the existing entries; a new file starts at 0.
				if (File.Exists(filePath))
					entryCount = MessageArchiveIndexFile.GetEntryCount(filePath);

				fileStream = File.Open(filePath, FileMode.OpenOrCreate);
				binaryWriter = new BinaryWriter(fileStream, Encoding.UTF8);

				poolItem = new MessageArchiveIndexPoolItem
						{
							filePath = filePath.Trim().ToLowerInvariant(),
							fileStream = fileStream,
							binaryWriter = binaryWriter,
							lastAccessDate = DateTime.Now,
							itemCount = entryCount
						};
				fileStreamList.Add(poolItem);
			}
			catch
			{
				// On failure both objects are closed and nothing is added to the pool.
				try
				{
					if (fileStream != null)
						fileStream.Close();
				}
				catch { }
				try
				{
					if (binaryWriter != null)
						binaryWriter.Close();
				}
				catch { }

				return false;
			}

			return poolItem != null;
		}

		private void TrimPool(int trimCount)
		{
			// Sorting by last access puts the least recently used first. The first trimCount items
			// are closed and then skipped out of the rebuilt list.
			fileStreamList = fileStreamList.OrderBy(f => f.lastAccessDate).ToList();
			for (var i = 0; i < trimCount && i < fileStreamList.Count; i++)
				fileStreamList[i].Close();

			fileStreamList = fileStreamList.Skip(Math.Min(trimCount, fileStreamList.Count)).ToList();
		}

		#endregion Private Methods
	}
}
