/*
 * Reads and writes a binary index of archived messages. Each file starts with an 8-byte header
 * that holds version 1 and an entry count, followed by entries. Each entry holds a field count,
 * two file names, then that many strings. Writers keep the header count current by rewriting it
 * when they append. Readers trust that count but stop at the first entry that does not parse.
 * Single entries go into one file per received day, SortByDate rewrites a file in date order, and
 * CombineIndexFiles merges two date-sorted files.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using ZallaLio.Config.MessageArchive;

namespace EvbeDex.ZallaLio.MailStore.MessageArchive
{
	public class MessageArchiveIndexFile
	{
		/// <summary>
		/// Each WriteEntry call patches the header with the running count and appends the entry, so
		/// insertCount ends one past the number written. For example, 3 entries leave insertCount
		/// at 4, and the final header stores 3. The file is not truncated, so any old bytes past
		/// the new data remain.
		/// </summary>
		public static void WriteEntries(string filePath, ArchiveIndexFileEntryConfig[] entries)
		{
			uint insertCount = 1;
			using (FileStream fs = File.Open(filePath, FileMode.OpenOrCreate, FileAccess.Write))
			{
				using (BinaryWriter bw = new BinaryWriter(fs, Encoding.UTF8))
				{
					foreach (ArchiveIndexFileEntryConfig entry in entries)
					{
						WriteEntry(bw, insertCount, entry);
						insertCount++;
					}

					bw.Seek(0, SeekOrigin.Begin);
					bw.Write((uint)1); //version
					bw.Write(insertCount - 1); //count
				}
			}
		}

		public static void WriteEntry(string directory, ArchiveIndexFileEntryConfig entry)
		{
			// Entries with the same received date go to the same file.
			string filePath = GetIndexFilePath(directory, entry.receivedDateUtc);
			uint insertCount = 0;
			if (File.Exists(filePath))
			{
				insertCount = GetEntryCount(filePath);
			}

			// The new count is the stored count plus one, so a file that holds 3 entries gets a
			// header of 4 and the entry is appended fourth.
			insertCount++;
			using (FileStream fs = File.Open(filePath, FileMode.OpenOrCreate, FileAccess.Write))
			{
				using (BinaryWriter bw = new BinaryWriter(fs, Encoding.UTF8))
				{
					WriteEntry(bw, insertCount, entry);
				}
			}
		}

		public static void WriteEntry(BinaryWriter bw, uint entryCount, ArchiveIndexFileEntryConfig entry)
		{
			// The header is written before seeking to the end. On an empty stream the header fills
			// the first 8 bytes and the entry follows it. On an existing file only the count
			// changes.
			bw.Seek(0, SeekOrigin.Begin);
			bw.Write((uint)1); //version
			bw.Write(entryCount); //count

			bw.Seek(0, SeekOrigin.End);
			WriteEntryNoHeaderNoSeek(bw, entry);
		}

		public static void WriteEntryNoHeaderNoSeek(BinaryWriter bw, ArchiveIndexFileEntryConfig entry)
		{
			// This field count covers only the seven strings after the two file names, which
			// TryReadNextEntry reads separately. The date is stored as decimal Windows file-time
			// text and the flag as Boolean text.
			bw.Write((uint)7); //field count
			bw.Write(entry.archiveFileName);
			bw.Write(entry.messageFileName);
			bw.Write(entry.returnPath);
			bw.Write(entry.receivedDateUtc.ToFileTimeUtc().ToString());
			bw.Write(entry.subject);
			bw.Write(entry.from);
			bw.Write(entry.to);
			bw.Write(entry.cc);
			bw.Write(entry.hasAttachments.ToString());
		}

		public static uint GetEntryCount(string filePath)
		{
			using (FileStream fs = File.OpenRead(filePath))
			{
				using (BinaryReader br = new BinaryReader(fs, Encoding.UTF8))
				{
					br.ReadUInt32(); //version
					// A file shorter than 8 bytes throws here.
					return br.ReadUInt32();
				}
			}
		}

		public static string GetIndexFilePath(string directory, DateTime receivedDateUtc)
		{
			string fileName = string.Format("archiveIndex_{0}.dat", receivedDateUtc.ToString("yyyy_MM_dd"));
			return Path.Combine(directory, fileName);
		}

		public static ArchiveIndexFileEntryConfig[] ReadEntries(string filePath)
		{
			return ReadEntries(filePath, 0, 0);
		}

		public static ArchiveIndexFileEntryConfig[] ReadEntries(string filePath, uint readCount)
		{
			return ReadEntries(filePath, 0, readCount);
		}

		/// <summary>
		/// Returns entries from startIndex onward, at most readCount of them, and readCount 0 means
		/// no limit. For example, startIndex 2 with readCount 3 yields entries 2, 3 and 4. A
		/// missing file gives an empty array, and a read error returns whatever was already
		/// gathered.
		/// </summary>
		public static ArchiveIndexFileEntryConfig[] ReadEntries(string filePath, int startIndex, uint readCount)
		{
			if (!File.Exists(filePath)) return new ArchiveIndexFileEntryConfig[0];

			List<ArchiveIndexFileEntryConfig> entries = new List<ArchiveIndexFileEntryConfig>();
			uint entryCount = 0;
			int index = 0;
			uint stopCount = readCount == 0 ? uint.MaxValue : readCount;
			try
			{
				using (FileStream fs = File.Open(filePath, FileMode.Open, FileAccess.Read))
				{
					using (BinaryReader br = new BinaryReader(fs, Encoding.UTF8))
					{
						br.ReadUInt32(); //version
						entryCount = br.ReadUInt32();

						ArchiveIndexFileEntryConfig entry;
						while (index < entryCount && entries.Count < stopCount)
						{
							if (!TryReadNextEntry(br, out entry))
							{
								break;
							}

							if (index >= startIndex) entries.Add(entry);
							index++;
						}
					}
				}
			}
			catch
			{
			}

			return entries.ToArray();
		}

		/// <summary>
		/// Any failure, including the end of the stream, returns false with a null entry, and the
		/// stream may be left partway through that entry.
		/// </summary>
		public static bool TryReadNextEntry(BinaryReader br, out ArchiveIndexFileEntryConfig entryOut)
		{
			bool success = false;
			entryOut = null;
			List<string> entryValues = new List<string>();

			try
			{
				uint readCount = br.ReadUInt32(); //count
				string archiveFileName = br.ReadString(); //archive file name
				string messageFileName = br.ReadString(); //message file name
				entryValues.Clear();
				for (int i = 0; i < readCount; i++)
				{
					entryValues.Add(br.ReadString());
				}

				entryOut = GetEntry(archiveFileName, messageFileName, entryValues);
				success = true;
			}
			catch
			{
				entryOut = null;
				success = false;
			}

			return success;
		}

		/// <summary>
		/// Maps values by position in the order that WriteEntryNoHeaderNoSeek writes them. Missing
		/// values leave defaults, values beyond seven are ignored, and unparsable Boolean text
		/// gives false.
		/// </summary>
		private static ArchiveIndexFileEntryConfig GetEntry(string archiveFileName, string messageFileName, List<string> entryValues)
		{
			//returnPath, receivedDateText, subject, from, to, cc, hasAttachments
			ArchiveIndexFileEntryConfig entry = new ArchiveIndexFileEntryConfig() { archiveFileName = archiveFileName, messageFileName = messageFileName };
			if (entryValues.Count > 0) entry.returnPath = entryValues[0];
			if (entryValues.Count > 1) entry.receivedDateUtc = GetReceivedDateUtc(entryValues[1]);
			if (entryValues.Count > 2) entry.subject = entryValues[2];
			if (entryValues.Count > 3) entry.from = entryValues[3];
			if (entryValues.Count > 4) entry.to = entryValues[4];
			if (entryValues.Count > 5) entry.cc = entryValues[5];
			if (entryValues.Count > 6) bool.TryParse(entryValues[6], out entry.hasAttachments);

			return entry;
		}

		private static DateTime GetReceivedDateUtc(string receivedDateText)
		{
			// Text that is not a valid file time falls back to the current UTC time.
			DateTime receivedDate = DateTime.UtcNow;
			try
			{
				long longDate = long.Parse(receivedDateText);
				receivedDate = DateTime.FromFileTimeUtc(longDate);
			}
			catch { }

			return receivedDate;
		}

		/// <summary>
		/// OrderBy is stable, so entries with equal dates keep their file order. The sorted copy is
		/// written to a uniquely named file in a temp subfolder, then replaces the original by
		/// delete and move.
		/// </summary>
		public static void SortByDate(string filePath)
		{
			string indexDir = Path.GetDirectoryName(filePath);
			string tempDir = Path.Combine(indexDir, "temp");
			if (!Directory.Exists(tempDir)) Directory.CreateDirectory(tempDir);
			ArchiveIndexFileEntryConfig[] unsortedEntries = ReadEntries(filePath);
			ArchiveIndexFileEntryConfig[] sortedEntries = unsortedEntries.OrderBy(e => e.receivedDateUtc).ToArray();
			string dir = Path.GetDirectoryName(filePath);
			string tempDir2 = Path.Combine(dir, "temp");
			string writeTo = Path.Combine(tempDir2, Guid.NewGuid().ToString("N"));
			WriteEntries(writeTo, sortedEntries);
			File.Delete(filePath);
			File.Move(writeTo, filePath);
		}

		public static void CombineIndexFiles(string indexFilePath1, string indexFilePath2, string destIndexFilePath)
		{
			// Merges two date-sorted files in one pass, like the merge step of a merge sort. If
			// either source is missing, nothing is written.
			if (!File.Exists(indexFilePath1) || !File.Exists(indexFilePath2)) return;

			// The destination is opened without truncation, so an old file is removed first.
			if (File.Exists(destIndexFilePath)) File.Delete(destIndexFilePath);
			bool index1ReadComplete = false;
			bool index2ReadComplete = false;

			uint readEntryCount1 = 0;
			uint readEntryCount2 = 0;

			uint indexReadCount1 = 0;
			uint indexReadCount2 = 0;

			uint insertCount = 0;
			ArchiveIndexFileEntryConfig entry1 = null;
			ArchiveIndexFileEntryConfig entry2 = null;
			using (FileStream fsRead1 = File.OpenRead(indexFilePath1))
			{
				using (BinaryReader br1 = new BinaryReader(fsRead1))
				{
					using (FileStream fsRead2 = File.OpenRead(indexFilePath2))
					{
						using (BinaryReader br2 = new BinaryReader(fsRead2))
						{
							using (FileStream fsWrite = File.Open(destIndexFilePath, FileMode.OpenOrCreate, FileAccess.Write))
							{
								using (BinaryWriter bw = new BinaryWriter(fsWrite))
								{
									br1.ReadUInt32();
									readEntryCount1 = br1.ReadUInt32();
									if (!TryReadNextEntry(br1, out entry1)) index1ReadComplete = true;

									br2.ReadUInt32();
									readEntryCount2 = br2.ReadUInt32();
									if (!TryReadNextEntry(br2, out entry2)) index2ReadComplete = true;

									bw.Write((uint)1); //version
									// A placeholder count, patched after the loop once insertCount
									// is known.
									bw.Write((uint)0);

									while (entry1 != null || entry2 != null)
									{
										// Entry 1 is taken only if it is strictly earlier or side
										// 2 is exhausted, so on equal dates the entry from file 2
										// is written first.
										bool writeFromOne = CompareReceivedDate(entry1, entry2);

										if (writeFromOne)
										{
											WriteEntryNoHeaderNoSeek(bw, entry1);
											// On a side marked complete, the held entry is written
											// once and then cleared. A failed read also clears it
											// through TryReadNextEntry, and the loop ends when
											// both sides are null.
											if (index1ReadComplete) entry1 = null;
											else
											{
												if (TryReadNextEntry(br1, out entry1))
												{
													indexReadCount1++;
													if (indexReadCount1 >= readEntryCount1) index1ReadComplete = true;
												}
												else index1ReadComplete = true;
											}
										}
										else
										{
											WriteEntryNoHeaderNoSeek(bw, entry2);
											if (index2ReadComplete) entry2 = null;
											else
											{
												if (TryReadNextEntry(br2, out entry2))
												{
													indexReadCount2++;
													if (indexReadCount2 >= readEntryCount2) index2ReadComplete = true;
												}
												else index2ReadComplete = true;
											}
										}
										insertCount++;
									}

									bw.Seek(0, SeekOrigin.Begin);
									bw.Write((uint)1); //version
									bw.Write(insertCount); //count
								}
							}
						}
					}
				}
			}
		}

		private static bool CompareReceivedDate(ArchiveIndexFileEntryConfig item1, ArchiveIndexFileEntryConfig item2)
		{
			if (item1 == null ) return false;
			if (item2 == null) return true;
			return item1.receivedDateUtc < item2.receivedDateUtc;
		}
	}
}
