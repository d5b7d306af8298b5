/*
 * Stores per-domain statistics in one file per calendar month and reads them back as runs of time
 * slots. Each month file, named "year.month.stat3", holds one block per DomainStatType, and each
 * block is sized days-in-month times Statistics.MaxCount_Slots. WriteStats batches frames by month
 * and hands each batch to that month's StatisticFile. ReadStats walks the requested range month by
 * month, concatenates the slots, then trims them to the exact times. A dictionary keyed
 * "year.month" caches StatisticFile objects; Load fills it from disk before the first read or
 * write, and GetStatFile and CleanStatFiles change it under one lock.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.IO;
using EvbeDex.ZallaLio.MailStore.Stats;

namespace EvbeDex.ZallaLio.MailStore.Stats
{
    public class DomainStatManagerFileWriteItem
    {
        public StatisticFileWriteItem writeItem;
        public DomainStatType type;

        public DomainStatManagerFileWriteItem(StatisticFileWriteItem writeItem, DomainStatType type)
        {
            this.writeItem = writeItem;
            this.type = type;
        }
    }
    public class DomainStatManagerFileReadItem
    {
        public DomainStatType type;
        /// <summary>
        /// Starts as an empty array, so a read item built without reading never has null results.
        /// </summary>
        public int[] results = new int[0];
    }

    public class DomainStatManager
    {
        /// <summary>
        /// Keys look like "2023.4": year and month without zero padding, the same form GetStatFile
        /// builds and Load takes from file names.
        /// </summary>
        private Dictionary<string, StatisticFile> statFileDict = new Dictionary<string, StatisticFile>();
        private string statDirectory = "";
        /// <summary>
        /// Set only at the end of Load, under the lock, including the case where the directory had
        /// to be created.
        /// </summary>
        private bool loaded = false;
        private object statFileDictLockObject = new object();

        public DomainStatManager(string statDirectory)
        {
            this.statDirectory = statDirectory;
        }

        /// <summary>
        /// Indexes existing "*.stat3" files into the cache. A missing directory is created and
        /// counts as loaded with nothing cached.
        /// </summary>
        private void Load()
        {
            lock (statFileDictLockObject)
            {
                if (loaded)
                    return;

                if (!Directory.Exists(statDirectory))
                {
                    Directory.CreateDirectory(statDirectory);
                    loaded = true;
                    return;
                }

                string[] statFilePaths = Directory.GetFiles(statDirectory, "*.stat3");
                foreach (string statFilePath in statFilePaths)
                {
                    string filename = Path.GetFileNameWithoutExtension(statFilePath).ToLowerInvariant();
                    string[] parts = filename.Split(new char[] { '.' });
                    // Only names that split into two parts are indexed; "2023.4" gives parts
                    // "2023" and "4".
                    if (parts.Length == 2)
                    {
                        int year = -1;
                        int month = -1;
                        if (int.TryParse(parts[0], out year))
                        {
                            if (int.TryParse(parts[1], out month))
                            {
                                // Only years from 2006 up to the current UTC year and months 1 to
                                // 12 are indexed. Other files stay on disk but never enter the
                                // cache, so GetStatFile does not find them.
                                if (year >= 2006)
                                {
                                    if (year <= DateTime.UtcNow.Year)
                                    {
                                        if (month >= 1 && month <= 12)
                                        {
                                            statFileDict.Add(filename, new StatisticFile(statFilePath));
                                        }
                                    }
                                }
                            }
                        }
                    }
                }

                loaded = true;
            }
        }

        /// <summary>
        /// Frames are grouped into runs of equal year and month. Each run's items are collected and
        /// written in one StatisticFile.WriteStats call, made when the month changes and again
        /// after the loop. For frames in March, March, April, March, the March file is written
        /// twice. An empty list writes nothing and creates no file.
        /// </summary>
        public void WriteStats(List<DomainStatsFrame> statFramesToWriteList)
        {
            // Load checks the flag again under the lock, so when two first callers both enter
            // it only one indexes the files.
            if (!loaded)
                Load();

            StatisticFile currStatFile = null;
            int currStatFileYear = 0;
            int currStatFileMonth = 0;
            List<StatisticFileWriteItem> currStatWriteItemList = new List<StatisticFileWriteItem>();

            // The first frame's month is opened, or created if needed, before the loop. This gives
            // the switch test below a current file to flush.
            if (statFramesToWriteList.Count > 0)
            {
                currStatFileYear = statFramesToWriteList[0].year;
                currStatFileMonth = statFramesToWriteList[0].month;
                currStatFile = GetStatFile(currStatFileYear, currStatFileMonth, true);
                // A file with fewer blocks than there are DomainStatType names is padded so that
                // every type index has a block.
                if (currStatFile.BlockCount < DomainStatItemCount)
                    AddNewBlocks(currStatFile, currStatFileYear, currStatFileMonth);
            }

            foreach (var frameToWrite in statFramesToWriteList)
            {
                bool needsToSwitchStatFile = frameToWrite.year != currStatFileYear || frameToWrite.month != currStatFileMonth;
                if (needsToSwitchStatFile)
                {
                    // The previous month's batch must be flushed before switching, because each
                    // write item carries only a type, a slot and a value, not the month.
                    currStatFile.WriteStats(currStatWriteItemList.ToArray());
                    currStatWriteItemList.Clear();

                    currStatFileYear = frameToWrite.year;
                    currStatFileMonth = frameToWrite.month;
                    currStatFile = GetStatFile(currStatFileYear, currStatFileMonth, true);
                    if (currStatFile.BlockCount < DomainStatItemCount)
                        AddNewBlocks(currStatFile, currStatFileYear, currStatFileMonth);
                }

                // The frame's own slot, an offset within its month, is used for every item it
                // contributes.
                FillStatWriteItemList(frameToWrite, currStatWriteItemList, frameToWrite.slot);
            }

            if ((currStatFile != null) && (currStatWriteItemList.Count > 0))
                currStatFile.WriteStats(currStatWriteItemList.ToArray());
        }

        /// <summary>
        /// Deletes stat files dated before deletionCutoffDate and removes them from the cache.
        /// Passing DateTime.MinValue as a cutoff skips that step. The whole pass runs under the
        /// cache lock.
        /// </summary>
        public void CleanStatFiles(DateTime deletionCutoffDate, DateTime zipCutoffDate)
        {
            lock (statFileDictLockObject)
            {
                if (deletionCutoffDate != DateTime.MinValue)
                {
                    // delete
                    string[] statFilePaths = Directory.GetFiles(statDirectory, "*.stat*");
                    foreach (string statFilePath in statFilePaths)
                    {
                        try
                        {
                            // A name that parses to an invalid month makes the DateTime
                            // constructor throw. The empty catch below then skips that file and
                            // moves on to the rest, as it does for a failed delete.
                            DateTime statFileCreationDate = GetStatFileDate(statFilePath);
                            if (statFileCreationDate < deletionCutoffDate)
                            {
                                File.Delete(statFilePath);

                                // remove from cache
                                string datePart = GetDatePartOfStatFilePath(statFilePath);
                                if (statFileDict.ContainsKey(datePart))
                                    statFileDict.Remove(datePart);
                            }
                        }
                        catch { }
                    }
                }

                if (zipCutoffDate != DateTime.MinValue)
                {
                    string[] statFilePaths = Directory.GetFiles(statDirectory, "*.stat3");
                    foreach (string statFilePath in statFilePaths)
                    {
                    }
                }
            }
        }

        /// <summary>
        /// Cuts the lower-cased file name at the first ".stat", so "2023.4.stat3" gives "2023.4". A
        /// name that starts with ".stat", or that does not contain it, is returned whole.
        /// </summary>
        private string GetDatePartOfStatFilePath(string statFilePath)
        {
            string filename = Path.GetFileName(statFilePath);
            filename = filename.ToLowerInvariant();

            int extensionIndex = filename.IndexOf(".stat");
            if (extensionIndex > 0)
                filename = filename.Substring(0, extensionIndex);

            return filename;
        }

        /// <summary>
        /// Accepts "year.month" names such as "2023.4" and six-digit "yyyymm" names such as
        /// "202304"; both mean the first day of that month. For any other name, or numbers that
        /// fail to parse, the date falls back to the file's local creation time.
        /// </summary>
        private DateTime GetStatFileDate(string statFilePath)
        {
            DateTime statFileDate = DateTime.MinValue;
            string filename = GetDatePartOfStatFilePath(statFilePath);
            if (filename.IndexOf(".") > 0)
            {
                string[] parts = filename.Split(new char[] { '.' });
                if (parts.Length == 2)
                {
                    int year, month;
                    if (int.TryParse(parts[0], out year) && int.TryParse(parts[1], out month))
                        statFileDate = new DateTime(year, month, 1);
                }
            }
            else if(filename.Length == 6)
            {
                int year, month;
                if (int.TryParse(filename.Substring(0, 4), out year) && int.TryParse(filename.Substring(4, 2), out month))
                    statFileDate = new DateTime(year, month, 1);
            }

            if (statFileDate == DateTime.MinValue)
                statFileDate = System.IO.File.GetCreationTime(statFilePath);

            return statFileDate;
        }

        /// <summary>
        /// Adds one write item per counter in the frame and skips any field equal to -1, so a frame
        /// can carry only some of its counters. Bandwidth and message-data fields are divided by
        /// 1024 and capped at int.MaxValue. All other counters are passed on unchanged.
        /// </summary>
        private void FillStatWriteItemList(DomainStatsFrame statsFrame, List<StatisticFileWriteItem> statWriteItemList, int slot)
        {
            long bytes = 0;
            long kbytes = 0;
            if (statsFrame.greyListing_Allowed != -1)
                statWriteItemList.Add(new StatisticFileWriteItem((int)DomainStatType.GreyListing_Passed, slot, statsFrame.greyListing_Allowed));
            if (statsFrame.greyListing_Blocked != -1)
                statWriteItemList.Add(new StatisticFileWriteItem((int)DomainStatType.GreyListing_Blocked, slot, statsFrame.greyListing_Blocked));
            if (statsFrame.greyListing_Total != -1)
                statWriteItemList.Add(new StatisticFileWriteItem((int)DomainStatType.GreyListing_Total, slot, statsFrame.greyListing_Total));
            
            if (statsFrame.imap_BadCommands != -1)
                statWriteItemList.Add(new StatisticFileWriteItem((int)DomainStatType.Imap_BadCommands, slot, statsFrame.imap_BadCommands));
            if (statsFrame.imap_Bandwidth != -1)
            {
                // For example, 5,000,000 becomes 4882. A quotient above int.MaxValue is clamped
                // instead of wrapping in the int cast.
                bytes = statsFrame.imap_Bandwidth / 1024;
                int imap_Bandwidth = bytes > int.MaxValue ? int.MaxValue : (int)bytes;
                statWriteItemList.Add(new StatisticFileWriteItem((int)DomainStatType.Imap_Bandwidth, slot, imap_Bandwidth));
            }
            if (statsFrame.imap_BlockedConnections != -1)
                statWriteItemList.Add(new StatisticFileWriteItem((int)DomainStatType.Imap_BlockedConnections, slot, statsFrame.imap_BlockedConnections));
            if (statsFrame.imap_NewConnections != -1)
                statWriteItemList.Add(new StatisticFileWriteItem((int)DomainStatType.Imap_NewConnections, slot, statsFrame.imap_NewConnections));
            if (statsFrame.imap_Terminations != -1)
                statWriteItemList.Add(new StatisticFileWriteItem((int)DomainStatType.Imap_Terminations, slot, statsFrame.imap_Terminations));

            if (statsFrame.messagesFromTrustedSenders != -1)
                statWriteItemList.Add(new StatisticFileWriteItem((int)DomainStatType.MessagesIn_FromTrustedSenders, slot, statsFrame.messagesFromTrustedSenders));
            if (statsFrame.messagesIncoming != -1)
                statWriteItemList.Add(new StatisticFileWriteItem((int)DomainStatType.MessagesIn, slot, statsFrame.messagesIncoming));
            if (statsFrame.messagesOutgoing != -1)
                statWriteItemList.Add(new StatisticFileWriteItem((int)DomainStatType.MessagesOut, slot, statsFrame.messagesOutgoing));

            if (statsFrame.pop_BadCommands != -1)
                statWriteItemList.Add(new StatisticFileWriteItem((int)DomainStatType.Pop_BadCommands, slot, statsFrame.pop_BadCommands));
            if (statsFrame.pop_Bandwidth != -1)
            {
                bytes = statsFrame.pop_Bandwidth / 1024;
                int pop_Bandwidth = bytes > int.MaxValue ? int.MaxValue : (int)bytes;
                statWriteItemList.Add(new StatisticFileWriteItem((int)DomainStatType.Pop_Bandwidth, slot, pop_Bandwidth));
            }
            if (statsFrame.pop_BlockedConnections != -1)
                statWriteItemList.Add(new StatisticFileWriteItem((int)DomainStatType.Pop_BlockedConnections, slot, statsFrame.pop_BlockedConnections));
            if (statsFrame.pop_NewConnections != -1)
                statWriteItemList.Add(new StatisticFileWriteItem((int)DomainStatType.Pop_NewConnections, slot, statsFrame.pop_NewConnections));
            if (statsFrame.pop_Terminations != -1)
                statWriteItemList.Add(new StatisticFileWriteItem((int)DomainStatType.Pop_Terminations, slot, statsFrame.pop_Terminations));

            if (statsFrame.smtpIn_BadCommands != -1)
                statWriteItemList.Add(new StatisticFileWriteItem((int)DomainStatType.SmtpIn_BadCommands, slot, statsFrame.smtpIn_BadCommands));
            if (statsFrame.smtpIn_Bandwidth != -1)
            {
                bytes = statsFrame.smtpIn_Bandwidth / 1024;
                int smtpIn_Bandwidth = bytes > int.MaxValue ? int.MaxValue : (int)bytes;
                statWriteItemList.Add(new StatisticFileWriteItem((int)DomainStatType.SmtpIn_Bandwidth, slot, smtpIn_Bandwidth));
            }
            if (statsFrame.smtpIn_BlockedConnections != -1)
                statWriteItemList.Add(new StatisticFileWriteItem((int)DomainStatType.SmtpIn_BlockedConnections, slot, statsFrame.smtpIn_BlockedConnections));
            if (statsFrame.smtpIn_NewConnections != -1)
                statWriteItemList.Add(new StatisticFileWriteItem((int)DomainStatType.SmtpIn_NewConnections, slot, statsFrame.smtpIn_NewConnections));
            if (statsFrame.smtpIn_Terminations != -1)
                statWriteItemList.Add(new StatisticFileWriteItem((int)DomainStatType.SmtpIn_Terminations, slot, statsFrame.smtpIn_Terminations));

            if (statsFrame.smtpOut_Bandwidth != -1)
            {
                bytes = statsFrame.smtpOut_Bandwidth / 1024;
                int smtpOut_Bandwidth = bytes > int.MaxValue ? int.MaxValue : (int)bytes;
                statWriteItemList.Add(new StatisticFileWriteItem((int)DomainStatType.SmtpOut_Bandwidth, slot, smtpOut_Bandwidth));
            }
            if (statsFrame.smtpOut_FailedConnections != -1)
                statWriteItemList.Add(new StatisticFileWriteItem((int)DomainStatType.SmtpOut_FailedConnections, slot, statsFrame.smtpOut_FailedConnections));
            if (statsFrame.smtpOut_NewConnections != -1)
                statWriteItemList.Add(new StatisticFileWriteItem((int)DomainStatType.SmtpOut_NewConnections, slot, statsFrame.smtpOut_NewConnections));
            if (statsFrame.smtpOut_Terminations != -1)
                statWriteItemList.Add(new StatisticFileWriteItem((int)DomainStatType.SmtpOut_Terminations, slot, statsFrame.smtpOut_Terminations));

            if (statsFrame.spamIn_High != -1)
                statWriteItemList.Add(new StatisticFileWriteItem((int)DomainStatType.SpamIn_High, slot, statsFrame.spamIn_High));
            if (statsFrame.spamIn_Low != -1)
                statWriteItemList.Add(new StatisticFileWriteItem((int)DomainStatType.SpamIn_Low, slot, statsFrame.spamIn_Low));
            if (statsFrame.spamIn_Medium != -1)
                statWriteItemList.Add(new StatisticFileWriteItem((int)DomainStatType.SpamIn_Medium, slot, statsFrame.spamIn_Medium));
            if (statsFrame.spamIn_Total != -1)
                statWriteItemList.Add(new StatisticFileWriteItem((int)DomainStatType.SpamIn_Total, slot, statsFrame.spamIn_Total));

            if (statsFrame.spamOut_Blocked != -1)
                statWriteItemList.Add(new StatisticFileWriteItem((int)DomainStatType.SpamOut_Blocked, slot, statsFrame.spamOut_Blocked));

            if (statsFrame.virusCount != -1)
                statWriteItemList.Add(new StatisticFileWriteItem((int)DomainStatType.VirusCount, slot, statsFrame.virusCount));

            if (statsFrame.messageDataReceived != -1)
            {
                // The quotient is cast to long before the same clamp, so any fraction the source
                // type keeps is dropped.
                kbytes = (long)(statsFrame.messageDataReceived / 1024);
                int messageDataReceived = kbytes > int.MaxValue ? int.MaxValue : (int)kbytes;
                statWriteItemList.Add(new StatisticFileWriteItem((int)DomainStatType.MessageDataReceived, slot, messageDataReceived));
            }
            if (statsFrame.messageDataSent != -1)
            {
                kbytes = (long)(statsFrame.messageDataSent / 1024);
                int messageDataSent = kbytes > int.MaxValue ? int.MaxValue : (int)kbytes;
                statWriteItemList.Add(new StatisticFileWriteItem((int)DomainStatType.MessageDataSent, slot, messageDataSent));
            }

            // The throttle counters are written as given, with no scaling.
            if (statsFrame.throttledConnections_BouncesReceived != -1)
                statWriteItemList.Add(new StatisticFileWriteItem((int)DomainStatType.ThrottledConnections_BouncesReceived, slot, statsFrame.throttledConnections_BouncesReceived));
            if (statsFrame.throttledMessages_MessagesSent != -1)
                statWriteItemList.Add(new StatisticFileWriteItem((int)DomainStatType.ThrottledMessages_MessagesSent, slot, statsFrame.throttledMessages_MessagesSent));
            if (statsFrame.throttledMessages_SmtpOutBandwidth != -1)
                statWriteItemList.Add(new StatisticFileWriteItem((int)DomainStatType.ThrottledMessages_SmtpOutBandwidth, slot, statsFrame.throttledMessages_SmtpOutBandwidth));
            if (statsFrame.throttleViolations_BouncesReceived != -1)
                statWriteItemList.Add(new StatisticFileWriteItem((int)DomainStatType.ThrottleViolations_BouncesReceived, slot, statsFrame.throttleViolations_BouncesReceived));
            if (statsFrame.throttleViolations_MessagesSent != -1)
                statWriteItemList.Add(new StatisticFileWriteItem((int)DomainStatType.ThrottleViolations_MessagesSent, slot, statsFrame.throttleViolations_MessagesSent));
            if (statsFrame.throttleViolations_SmtpOutBandwidth != -1)
                statWriteItemList.Add(new StatisticFileWriteItem((int)DomainStatType.ThrottleViolations_SmtpOutBandwidth, slot, statsFrame.throttleViolations_SmtpOutBandwidth));
        }

        /// <summary>
        /// -1 marks "not yet computed". Concurrent first reads all compute the same value, so no
        /// lock is taken.
        /// </summary>
        private static int _domainStatItemCount = -1;
        private static int DomainStatItemCount
        {
            get
            {
                if (_domainStatItemCount == -1)
                    _domainStatItemCount = Enum.GetNames(typeof(DomainStatType)).Length;

                return _domainStatItemCount;
            }
        }

        /// <summary>
        /// Appends as many blocks as the file lacks, each sized for its month. April 2023 has 30
        /// days, so each new block gets 30 * Statistics.MaxCount_Slots slots.
        /// </summary>
        private void AddNewBlocks(StatisticFile statFile, int year, int month)
        {
            int blocksToAdd = DomainStatItemCount - statFile.BlockCount;
            if (blocksToAdd > 0)
            {
                // The first of the month plus one month minus one day is the month's last day, and
                // its Day is the day count; February 2024 gives 29.
                DateTime endOfMonth = new DateTime(year, month, 1);
                endOfMonth = endOfMonth.AddMonths(1);
                endOfMonth = endOfMonth.AddDays(-1);
                int daysInMonth = endOfMonth.Day;
                int slotCountForMonth = daysInMonth * EvbeDex.ZallaLio.MailStore.Stats.Statistics.MaxCount_Slots;
                for (int i = 0; i < blocksToAdd; i++)
                {
                    statFile.AddBlock(slotCountForMonth);
                }
            }
        }

        /// <summary>
        /// Returns one item per requested type, in the given order, each holding its slot values
        /// from startDate to endDate. Months with no data read as zeros, and a startDate after
        /// endDate throws.
        /// </summary>
        public DomainStatManagerFileReadItem[] ReadStats(DomainStatType[] types, DateTime startDate, DateTime endDate)
        {
            if (!loaded)
                Load();

            if (startDate > endDate)
                throw new Exception("Start date is greater than the end date");

            List<DomainStatManagerFileReadItem> readItemList = new List<DomainStatManagerFileReadItem>();
            foreach (var type in types)
            {
                DomainStatManagerFileReadItem readItem = new DomainStatManagerFileReadItem();
                readItem.type = type;
                readItem.results = ReadStatsForType(type, startDate, endDate);
                readItemList.Add(readItem);
            }

            return readItemList.ToArray();
        }

        /// <summary>
        /// Walks the range in month-sized pieces. Each pass reads whole days, from the current
        /// start day to either the month's last day or endDate's day, whichever comes first, then
        /// moves on to the next day. From Jan 30 10:00 to Feb 2 05:00, it reads Jan 30–31, then Feb
        /// 1–2, and stops when the next start, Feb 3, passes endDate.
        /// </summary>
        private int[] ReadStatsForType(DomainStatType type, DateTime startDate, DateTime endDate)
        {
            List<int> results = new List<int>();
            DateTime currStartDate = new DateTime(startDate.Year, startDate.Month, startDate.Day, 0, 0, 0);
            while (currStartDate <= endDate)
            {
                // Adding a month to the 1st at 23:59 and then subtracting a day gives 23:59 on the
                // month's last day.
                DateTime monthEndDate = new DateTime(currStartDate.Year, currStartDate.Month, 1, 23, 59, 0);
                monthEndDate = monthEndDate.AddMonths(1);
                monthEndDate = monthEndDate.AddDays(-1);
                DateTime currEndDate;
                if (monthEndDate > endDate)
                    currEndDate = new DateTime(endDate.Year, endDate.Month, endDate.Day, 23, 59, 0);
                else
                    currEndDate = monthEndDate;

                int[] statsInMonth = ReadStatsInMonth(type, currStartDate.Year, currStartDate.Month, currStartDate.Day, currEndDate.Day);
                results.AddRange(statsInMonth);
                // Stepping one day past the piece's end and resetting to midnight gives the next
                // piece's start, which rolls over into the following month when needed.
                currEndDate = currEndDate.AddDays(1);
                currStartDate = new DateTime(currEndDate.Year, currEndDate.Month, currEndDate.Day, 0, 0, 0);
            }

            int startIndex = 0;
            int countVal = results.Count;
            // The concatenated list starts at midnight on startDate's day, so the first wanted
            // slot is the minutes since midnight divided by 10: 01:35 gives 95 / 10, which is 9.
            // The count is the span in minutes divided by 10, rounded up: a span of 2h05 gives
            // 12.5, which becomes 13.
            startIndex = (int)(startDate.TimeOfDay.TotalMinutes / 10);
            TimeSpan diff = endDate - startDate;
            countVal = (int)Math.Ceiling((diff.TotalMinutes / 10));
            
            try
            {
                // GetRange throws when the range runs past the end of the list. The catch then
                // keeps everything from startIndex to the end, or the whole list if startIndex
                // lies beyond it.
                results = results.GetRange(startIndex, countVal);
            }
            catch
            {
                if (startIndex < results.Count)
                {
                    results = results.GetRange(startIndex, results.Count - startIndex);
                }
            }

            return results.ToArray();
        }

        /// <summary>
        /// Reads endDay - startDay + 1 days of slots for one type, from the block indexed by the
        /// enum's integer value. Reading starts at (startDay - 1) * Statistics.MaxCount_Slots
        /// within that block. A month with no file, or a read that returns nothing, yields the same
        /// number of zeros, so concatenated months stay aligned in time.
        /// </summary>
        private int[] ReadStatsInMonth(DomainStatType type, int year, int month, int startDay, int endDay)
        {
            int statIndex = (int)type;
            int[] statsInMonth = new int[0];

            int requestedSlotsInMonth = (endDay - startDay + 1) * Statistics.MaxCount_Slots;
            int startIndex = (startDay - 1) * Statistics.MaxCount_Slots;
            // Passing false means reading never creates a file.
            StatisticFile statFile = GetStatFile(year, month, false);
            if (statFile == null)
            {
                statsInMonth = new int[requestedSlotsInMonth];
                for (int i = 0; i < statsInMonth.Length; i++)
                {
                    statsInMonth[i] = 0;
                }

                return statsInMonth;
            }

            statsInMonth = statFile.ReadStats(statIndex, startIndex, requestedSlotsInMonth);
            if (statsInMonth.Length == 0)
            {
                statsInMonth = new int[requestedSlotsInMonth];
                for (int i = 0; i < statsInMonth.Length; i++)
                {
                    statsInMonth[i] = 0;
                }
            }

            return statsInMonth;
        }

        /// <summary>
        /// Returns the cached file for "year.month". If there is none and createNewIfNotFound is
        /// set, it creates and caches a new file; otherwise it returns null. The lock makes lookup
        /// and insert a single step, so two writers cannot both create the same month.
        /// </summary>
        private StatisticFile GetStatFile(int year, int month, bool createNewIfNotFound)
        {
            StatisticFile statFile = null;
            lock (statFileDictLockObject)
            {
                string statFileKey = string.Format("{0}.{1}", year, month);
                if (statFileDict.ContainsKey(statFileKey))
                {
                    statFile = statFileDict[statFileKey];
                }
                else if(createNewIfNotFound)
                {
                    statFile = CreateNewStatFile(year, month);
                    statFileDict[statFileKey] = statFile;
                }
            }
            return statFile;
        }

        /// <summary>
        /// Builds a "year.month.stat3" file in the stat directory with one block per DomainStatType
        /// name. Each block holds days-in-month times Statistics.MaxCount_Slots slots, so January
        /// gets 31 times that.
        /// </summary>
        private StatisticFile CreateNewStatFile(int year, int month)
        {
            string statFilePath = Path.Combine(statDirectory, string.Format("{0}.{1}.stat3", year, month));
            StatisticFile statFile = new StatisticFile(statFilePath);
            DateTime endOfMonth = new DateTime(year, month, 1);
            endOfMonth = endOfMonth.AddMonths(1);
            endOfMonth = endOfMonth.AddDays(-1);
            int daysInMonth = endOfMonth.Day;
            int slotCountForMonth = daysInMonth * EvbeDex.ZallaLio.MailStore.Stats.Statistics.MaxCount_Slots;

            for (int i = 0; i < DomainStatItemCount; i++)
            {
                statFile.AddBlock(slotCountForMonth);
            }

            return statFile;
        }

        /// <summary>
        /// Converts a time within a month to its slot index. It adds whole days before this one
        /// times Statistics.MaxCount_Slots, whole hours times Statistics.SlotsPerHour, and minute /
        /// Statistics.MinutePerSlot rounded down. Day 1 at 00:00 gives 0.
        /// </summary>
        public static int CalculateSlotOffset(int day, int hour, int minute)
        {
            int slot = (day - 1) * EvbeDex.ZallaLio.MailStore.Stats.Statistics.MaxCount_Slots;
            slot += hour * Statistics.SlotsPerHour;
            slot += minute / Statistics.MinutePerSlot;
            return slot;
        }
    }
}
