/*
 * Stores per-user statistics as monthly files in one directory. Each file holds one block per
 * UserStatType name, and each block has one int slot per ten-minute interval of the month, 144 per
 * day. WriteStats turns UserStatsFrame objects into StatisticFileWriteItem entries and writes them
 * to the file for each frame's year and month, creating or extending files as needed. ReadStats
 * walks a date range month by month, joins each month's slots and trims the result to the
 * requested ten-minute window. Files are found on first use by Load and cached in statFileDict
 * under a "year.month" key, which GetStatFile and CleanStatFiles share under
 * statFileDictLockObject.
 */
using System;
using System.Collections.Generic;
using System.IO;
using EvbeDex.ZallaLio.MailStore.Stats;

namespace EvbeDex.ZallaLio.MailStore.Stats
{
    /// <summary>
    /// Pairs a StatisticFileWriteItem with the UserStatType it belongs to.
    /// </summary>
    public class UserStatManagerFileWriteItem
    {
        public StatisticFileWriteItem writeItem;
        public UserStatType type;

        public UserStatManagerFileWriteItem(StatisticFileWriteItem writeItem, UserStatType type)
        {
            this.writeItem = writeItem;
            this.type = type;
        }
    }

    /// <summary>
    /// One ReadStats result per requested type: results holds one value per ten-minute slot of the
    /// range and is a non-null empty array by default.
    /// </summary>
    public class UserStatManagerFileReadItem
    {
        public UserStatType type;
        public int[] results = new int[0];

        public UserStatManagerFileReadItem() { }
    }

    public class UserStatManager
    {
        /// <summary>
        /// Set once Load has scanned the directory. Callers test it outside the lock and Load tests
        /// it again inside, so threads racing on the first call do not both scan.
        /// </summary>
        private bool loaded = false;
        /// <summary>
        /// StatisticFile objects keyed by lowercased file name without extension, such as "2024.2"
        /// for 2024.2.stat3. GetStatFile adds entries and CleanStatFiles removes them.
        /// </summary>
        private Dictionary<string, StatisticFile> statFileDict = new Dictionary<string, StatisticFile>();
        private string statDirectory = "";
        private object statFileDictLockObject = new object();
        /// <summary>
        /// -1 means not yet computed. The getter fills it from the number of UserStatType names,
        /// which is the number of blocks each monthly file must hold.
        /// </summary>
        private static int _userStatItemCount = -1;
        private static int UserStatItemCount
        {
            get
            {
                if(_userStatItemCount == -1)
                {
                    _userStatItemCount = Enum.GetNames(typeof(UserStatType)).Length;
                }
                return _userStatItemCount;
            }
        }

        public UserStatManager(string statDirectory)
        {
            this.statDirectory = statDirectory;
        }

        /// <summary>
        /// Fills statFileDict from the .stat3 files already in the directory, at most once per
        /// manager.
        /// </summary>
        private void Load()
        {
            lock (statFileDictLockObject)
            {
                if (loaded)
                    return;

                // A missing directory is created and has nothing to load, so the manager is marked
                // loaded with an empty dictionary.
                if (!Directory.Exists(statDirectory))
                {
                    Directory.CreateDirectory(statDirectory);
                    loaded = true;
                    return;
                }

                // Only .stat3 files are cached here, while CleanStatFiles also considers other
                // .stat extensions.
                string[] statFiles = Directory.GetFiles(statDirectory, "*.stat3");
                foreach (string eachStatFile in statFiles)
                {
                    // The lowercased name without extension becomes the key; for example
                    // 2023.4.stat3 gives "2023.4".
                    string lowerFileName = Path.GetFileNameWithoutExtension(eachStatFile).ToLowerInvariant();
                    string[] fileNameParts = lowerFileName.Split('.');
                    // Only names with exactly two dot-separated numbers are taken. Year must run
                    // from 2006 to the current UTC year and month from 1 to 12, so 2030.1.stat3 or
                    // notes.stat3 are skipped.
                    if (fileNameParts.Length == 2)
                    {
                        int yearTemp = -1;
                        int monthTemp = -1;
                        if (int.TryParse(fileNameParts[0], out yearTemp) && int.TryParse(fileNameParts[1], out monthTemp))
                        {
                            if (yearTemp >= 2006 && yearTemp <= DateTime.UtcNow.Year)
                            {
                                if (monthTemp >= 1 && monthTemp <= 12)
                                {
                                    // do intentionally not dispose file so we can continue to use it
                                    statFileDict.Add(lowerFileName, new StatisticFile(eachStatFile));
                                }
                            }
                        }
                    }
                }
                loaded = true;
            }
        }

        /// <summary>
        /// Integer mean of the list. An empty list returns 0 rather than dividing by zero.
        /// </summary>
        public int GetAverage(List<int> valueList)
        {
            if (valueList.Count == 0)
            {
                return 0;
            }
            // Sums in a long so many large int values do not overflow before dividing. The cast
            // back truncates, so {1, 2} averages to 1.
            long returnVal = 0;
            foreach (int val in valueList)
            {
                returnVal += val;
            }

            return (int)(returnVal / (long)valueList.Count);
        }


        /// <summary>
        /// Writes frames to their monthly files, loading the cache first if needed. Frames are
        /// batched so each run of consecutive frames in the same month costs one file write.
        /// </summary>
        public void WriteStats(List<UserStatsFrame> statFramesToWriteList)
        {
            if (!loaded)
            {
                Load();
            }

            StatisticFile currentStatFile = null;
            int currentYear = 0;
            int currentMonth = 0;
            List<StatisticFileWriteItem> statWriteItemList = new List<StatisticFileWriteItem>();
            // The first frame's file is opened before the loop, so currentStatFile is set when the
            // first month change is seen. An empty list skips all of this and writes nothing.
            if (statFramesToWriteList.Count > 0)
            {
                currentYear = statFramesToWriteList[0].year;
                currentMonth = statFramesToWriteList[0].month;
                currentStatFile = GetStatFile(currentYear, currentMonth, true);
                // A file holding fewer blocks than there are UserStatType names gets the missing
                // blocks appended, so every type index has a block to write into.
                if (currentStatFile.BlockCount < UserStatItemCount)
                {
                    AddNewBlocks(currentStatFile, currentYear, currentMonth);
                }
            }
            foreach (UserStatsFrame eachFrame in statFramesToWriteList)
            {
                // On a month change the pending items go to the old file in one call and a new
                // batch starts. Frames should come in date order: a month that reappears later in
                // the list gets a second write call rather than being merged.
                bool notSameFileAsCurrent = eachFrame.year != currentYear || eachFrame.month != currentMonth;
                if (notSameFileAsCurrent)
                {
                    // write current
                    currentStatFile.WriteStats(statWriteItemList.ToArray());
                    statWriteItemList.Clear();

                    currentYear = eachFrame.year;
                    currentMonth = eachFrame.month;
                    currentStatFile = GetStatFile(currentYear, currentMonth, true);
                    if (currentStatFile.BlockCount < UserStatItemCount)
                    {
                        AddNewBlocks(currentStatFile, currentYear, currentMonth);
                    }
                }

                // The frame's own slot value is used as given; CalculateSlotOffset shows the slot
                // layout it indexes into.
                FillStatWriteItemList(eachFrame, statWriteItemList, eachFrame.slot);
            }

            // write current
            if (currentStatFile != null && statWriteItemList.Count > 0)
            {
                // Flushes the last batch; the null check covers an empty input list.
                currentStatFile.WriteStats(statWriteItemList.ToArray());
            }
        }

        /// <summary>
        /// Deletes stat files whose month is older than deletionCutoffDate and drops their cached
        /// entries. It holds the dictionary lock throughout, so GetStatFile waits until cleanup is
        /// done. DateTime.MinValue for either cutoff skips that step.
        /// </summary>
        public void CleanStatFiles(DateTime deletionCutoffDate, DateTime zipCutoffDate)
        {
            lock (statFileDictLockObject)
            {
                // attempt to find stat files older than deletionCutoffDate and delete them
                if (deletionCutoffDate != DateTime.MinValue)
                {
                    // The wider *.stat* pattern also catches stat files with extensions other than
                    // .stat3, whose names may use the six-digit yyyymm form that GetStatFileDate
                    // understands.
                    string[] files = Directory.GetFiles(statDirectory, "*.stat*");
                    foreach (string eachFile in files)
                    {
                        try
                        {
                            // A name with an impossible month, such as 2023.13, makes the DateTime
                            // constructor throw. The catch below skips that file and the loop
                            // continues with the rest.
                            DateTime fileDate = GetStatFileDate(eachFile);

                            if (fileDate < deletionCutoffDate)
                            {
                                // nuke it
                                File.Delete(eachFile);

                                // get the data object
                                string datePart = GetDatePartOfStatFilePath(eachFile);

                                // The key matches the one Load built, for example "2023.4" for
                                // 2023.4.stat3, so the cache stops returning the deleted file.
                                if (statFileDict.ContainsKey(datePart))
                                {
                                    statFileDict.Remove(datePart);
                                }
                            }
                        }
                        catch
                        {
                            // some file date parsing went wrong
                        }
                    }
                }

                if (zipCutoffDate != DateTime.MinValue)
                {
                    string[] statFilesToZip = Directory.GetFiles(statDirectory, "*.stat3");
                    foreach (string eachFile in statFilesToZip)
                    {
                    }
                }
            }
        }

        /// <summary>
        /// Returns the lowercased file name cut before the first ".stat", so C:\stats\2023.4.stat3
        /// gives "2023.4". A name without ".stat", or one starting with it, comes back whole.
        /// </summary>
        private string GetDatePartOfStatFilePath(string statFilePath)
        {
            string returnVal = Path.GetFileName(statFilePath);
            returnVal = returnVal.ToLowerInvariant();
            int periodIndex = returnVal.IndexOf(".stat");
            if (periodIndex > 0)
            {
                returnVal = returnVal.Substring(0, periodIndex);
            }

            return returnVal;
        }

        /// <summary>
        /// Takes the month from either "yyyy.m", such as "2023.4", or six-digit "yyyymm", such as
        /// "202304"; both give the first of that month. Any other name falls back to the file's
        /// creation time.
        /// </summary>
        private DateTime GetStatFileDate(string statFilePath)
        {
            DateTime fileDate = DateTime.MinValue;
            string datePart = GetDatePartOfStatFilePath(statFilePath);
            if (datePart.IndexOf(".") > 0)
            {
                string[] dateParts = datePart.Split('.');
                int yearTemp, monthTemp = 0;
                if (dateParts.Length == 2 && int.TryParse(dateParts[0], out yearTemp) && int.TryParse(dateParts[1], out monthTemp))
                {
                    fileDate = new DateTime(yearTemp, monthTemp, 1);
                }
            }
            else if (datePart.Length == 6)
            {
                int yearTemp, monthTemp = 0;
                if (int.TryParse(datePart.Substring(0, 4), out yearTemp) && int.TryParse(datePart.Substring(4, 2), out monthTemp))
                {
                    fileDate = new DateTime(yearTemp, monthTemp, 1);
                }
            }

            if (fileDate == DateTime.MinValue)
            {
                fileDate = File.GetCreationTime(statFilePath);
            }

            return fileDate;
        }

        /// <summary>
        /// Appends one StatisticFileWriteItem per recorded frame field, using the UserStatType
        /// value as block index and the given slot for position. A field of -1 means no value and
        /// is skipped, while 0 is still written.
        /// </summary>
        private void FillStatWriteItemList(UserStatsFrame statsFrame, List<StatisticFileWriteItem> statWriteItemList, int slot)
        {
            long temp64 = 0;
            long returnVal64 = 0;
            int returnVal = 0;

            // greyListing_Allowed
            if (statsFrame.greyListing_Allowed != -1)
            {
                // The frame's greyListing_Allowed value is stored under the GreyListing_Passed
                // block.
                statWriteItemList.Add(new StatisticFileWriteItem((int)UserStatType.GreyListing_Passed, slot, statsFrame.greyListing_Allowed));
            }
            // greyListing_Blocked
            if (statsFrame.greyListing_Blocked != -1)
            {
                statWriteItemList.Add(new StatisticFileWriteItem((int)UserStatType.GreyListing_Blocked, slot, statsFrame.greyListing_Blocked));
            }
            // greyListing_Total
            if (statsFrame.greyListing_Total != -1)
            {
                statWriteItemList.Add(new StatisticFileWriteItem((int)UserStatType.GreyListing_Total, slot, statsFrame.greyListing_Total));
            }
            // imap_BadCommands
            if (statsFrame.imap_BadCommands != -1)
            {
                statWriteItemList.Add(new StatisticFileWriteItem((int)UserStatType.Imap_BadCommands, slot, statsFrame.imap_BadCommands));
            }
            // imap_Bandwidth
            if (statsFrame.imap_Bandwidth != -1)
            {
                // Integer division by 1024 turns 5000 into 4, and the result is capped at
                // int.MaxValue because the write item takes an int.
                temp64 = statsFrame.imap_Bandwidth / 1024;
                returnVal = (temp64 > (long)int.MaxValue) ? int.MaxValue : (int)temp64;
                statWriteItemList.Add(new StatisticFileWriteItem((int)UserStatType.Imap_Bandwidth, slot, returnVal));
            }
            // imap_BlockedConnections
            if (statsFrame.imap_BlockedConnections != -1)
            {
                statWriteItemList.Add(new StatisticFileWriteItem((int)UserStatType.Imap_BlockedConnections, slot, statsFrame.imap_BlockedConnections));
            }
            // imap_NewConnections
            if (statsFrame.imap_NewConnections != -1)
            {
                statWriteItemList.Add(new StatisticFileWriteItem((int)UserStatType.Imap_NewConnections, slot, statsFrame.imap_NewConnections));
            }
            // imap_Terminations
            if (statsFrame.imap_Terminations != -1)
            {
                statWriteItemList.Add(new StatisticFileWriteItem((int)UserStatType.Imap_Terminations, slot, statsFrame.imap_Terminations));
            }
            // messagesFromTrustedSenders
            if (statsFrame.messagesFromTrustedSenders != -1)
            {
                statWriteItemList.Add(new StatisticFileWriteItem((int)UserStatType.MessagesIn_FromTrustedSenders, slot, statsFrame.messagesFromTrustedSenders));
            }
            // messagesIncoming
            if (statsFrame.messagesIncoming != -1)
            {
                statWriteItemList.Add(new StatisticFileWriteItem((int)UserStatType.MessagesIn, slot, statsFrame.messagesIncoming));
            }
            // messagesOutgoing
            if (statsFrame.messagesOutgoing != -1)
            {
                statWriteItemList.Add(new StatisticFileWriteItem((int)UserStatType.MessagesOut, slot, statsFrame.messagesOutgoing));
            }
            // pop_BadCommands
            if (statsFrame.pop_BadCommands != -1)
            {
                statWriteItemList.Add(new StatisticFileWriteItem((int)UserStatType.Pop_BadCommands, slot, statsFrame.pop_BadCommands));
            }
            // pop_Bandwidth
            if (statsFrame.pop_Bandwidth != -1)
            {
                // Same divide-by-1024 and cap as the IMAP bandwidth above.
                temp64 = statsFrame.pop_Bandwidth / 1024;
                returnVal = (temp64 > (long)int.MaxValue) ? int.MaxValue : (int)temp64;
                statWriteItemList.Add(new StatisticFileWriteItem((int)UserStatType.Pop_Bandwidth, slot, returnVal));
            }
            // pop_BlockedConnections
            if (statsFrame.pop_BlockedConnections != -1)
            {
                statWriteItemList.Add(new StatisticFileWriteItem((int)UserStatType.Pop_BlockedConnections, slot, statsFrame.pop_BlockedConnections));
            }
            // pop_NewConnections
            if (statsFrame.pop_NewConnections != -1)
            {
                statWriteItemList.Add(new StatisticFileWriteItem((int)UserStatType.Pop_NewConnections, slot, statsFrame.pop_NewConnections));
            }
            // pop_Terminations
            if (statsFrame.pop_Terminations != -1)
            {
                statWriteItemList.Add(new StatisticFileWriteItem((int)UserStatType.Pop_Terminations, slot, statsFrame.pop_Terminations));
            }
            // smtpIn_BadCommands
            if (statsFrame.smtpIn_BadCommands != -1)
            {
                statWriteItemList.Add(new StatisticFileWriteItem((int)UserStatType.SmtpIn_BadCommands, slot, statsFrame.smtpIn_BadCommands));
            }
            // smtpIn_Bandwidth
            if (statsFrame.smtpIn_Bandwidth != -1)
            {
                // Same divide-by-1024 and cap as the IMAP bandwidth above.
                temp64 = statsFrame.smtpIn_Bandwidth / 1024;
                returnVal = (temp64 > (long)int.MaxValue) ? int.MaxValue : (int)temp64;
                statWriteItemList.Add(new StatisticFileWriteItem((int)UserStatType.SmtpIn_Bandwidth, slot, returnVal));
            }
            // smtpIn_BlockedConnections
            if (statsFrame.smtpIn_BlockedConnections != -1)
            {
                statWriteItemList.Add(new StatisticFileWriteItem((int)UserStatType.SmtpIn_BlockedConnections, slot, statsFrame.smtpIn_BlockedConnections));
            }
            // smtpIn_NewConnections
            if (statsFrame.smtpIn_NewConnections != -1)
            {
                statWriteItemList.Add(new StatisticFileWriteItem((int)UserStatType.SmtpIn_NewConnections, slot, statsFrame.smtpIn_NewConnections));
            }
            // smtpIn_Terminations
            if (statsFrame.smtpIn_Terminations != -1)
            {
                statWriteItemList.Add(new StatisticFileWriteItem((int)UserStatType.SmtpIn_Terminations, slot, statsFrame.smtpIn_Terminations));
            }
            // smtpOut_Bandwidth
            if (statsFrame.smtpOut_Bandwidth != -1)
            {
                // Same divide-by-1024 and cap as the IMAP bandwidth above.
                temp64 = statsFrame.smtpOut_Bandwidth / 1024;
                returnVal = (temp64 > (long)int.MaxValue) ? int.MaxValue : (int)temp64;
                statWriteItemList.Add(new StatisticFileWriteItem((int)UserStatType.SmtpOut_Bandwidth, slot, returnVal));
            }
            // smtpOut_FailedConnections
            if (statsFrame.smtpOut_FailedConnections != -1)
            {
                statWriteItemList.Add(new StatisticFileWriteItem((int)UserStatType.SmtpOut_FailedConnections, slot, statsFrame.smtpOut_FailedConnections));
            }
            // smtpOut_NewConnections
            if (statsFrame.smtpOut_NewConnections != -1)
            {
                statWriteItemList.Add(new StatisticFileWriteItem((int)UserStatType.SmtpOut_NewConnections, slot, statsFrame.smtpOut_NewConnections));
            }
            // smtpOut_Terminations
            if (statsFrame.smtpOut_Terminations != -1)
            {
                statWriteItemList.Add(new StatisticFileWriteItem((int)UserStatType.SmtpOut_Terminations, slot, statsFrame.smtpOut_Terminations));
            }
            // spamIn_High
            if (statsFrame.spamIn_High != -1)
            {
                statWriteItemList.Add(new StatisticFileWriteItem((int)UserStatType.SpamIn_High, slot, statsFrame.spamIn_High));
            }
            // spamIn_Low
            if (statsFrame.spamIn_Low != -1)
            {
                statWriteItemList.Add(new StatisticFileWriteItem((int)UserStatType.SpamIn_Low, slot, statsFrame.spamIn_Low));
            }
            // spamIn_Medium
            if (statsFrame.spamIn_Medium != -1)
            {
                statWriteItemList.Add(new StatisticFileWriteItem((int)UserStatType.SpamIn_Medium, slot, statsFrame.spamIn_Medium));
            }
            // spamIn_Total
            if (statsFrame.spamIn_Total != -1)
            {
                statWriteItemList.Add(new StatisticFileWriteItem((int)UserStatType.SpamIn_Total, slot, statsFrame.spamIn_Total));
            }
            // spamOut_Blocked
            if (statsFrame.spamOut_Blocked != -1)
            {
                statWriteItemList.Add(new StatisticFileWriteItem((int)UserStatType.SpamOut_Blocked, slot, statsFrame.spamOut_Blocked));
            }
            // virusCount
            if (statsFrame.virusCount != -1)
            {
                statWriteItemList.Add(new StatisticFileWriteItem((int)UserStatType.VirusCount, slot, statsFrame.virusCount));
            }
            // messageDataReceived
            if (statsFrame.messageDataReceived != -1)
            {
                // Received message data uses the same scaling as bandwidth: divided by 1024 and
                // capped at int.MaxValue.
                returnVal64 = statsFrame.messageDataReceived / 1024;
                returnVal = (returnVal64 > int.MaxValue) ? int.MaxValue : (int)returnVal64;
                statWriteItemList.Add(new StatisticFileWriteItem((int)UserStatType.MessageDataReceived, slot, returnVal));
            }
            // messageDataSent
            if (statsFrame.messageDataSent != -1)
            {
                // Sent message data is scaled the same way as received data.
                returnVal64 = statsFrame.messageDataSent / 1024;
                returnVal = (returnVal64 > int.MaxValue) ? int.MaxValue : (int)returnVal64;
                statWriteItemList.Add(new StatisticFileWriteItem((int)UserStatType.MessageDataSent, slot, returnVal));
            }
            // throttledConnections_BouncesReceived
            if (statsFrame.throttledConnections_BouncesReceived != -1)
            {
                statWriteItemList.Add(new StatisticFileWriteItem((int)UserStatType.ThrottledConnections_BouncesReceived, slot, statsFrame.throttledConnections_BouncesReceived));
            }
            // throttledMessages_MessagesSent
            if (statsFrame.throttledMessages_MessagesSent != -1)
            {
                statWriteItemList.Add(new StatisticFileWriteItem((int)UserStatType.ThrottledMessages_MessagesSent, slot, statsFrame.throttledMessages_MessagesSent));
            }
            // throttledMessages_SmtpOutBandwidth
            if (statsFrame.throttledMessages_SmtpOutBandwidth != -1)
            {
                // This throttled bandwidth value is written as given, with no division by 1024.
                statWriteItemList.Add(new StatisticFileWriteItem((int)UserStatType.ThrottledMessages_SmtpOutBandwidth, slot, statsFrame.throttledMessages_SmtpOutBandwidth));
            }
            // throttleViolations_BouncesReceived
            if (statsFrame.throttleViolations_BouncesReceived != -1)
            {
                statWriteItemList.Add(new StatisticFileWriteItem((int)UserStatType.ThrottleViolations_BouncesReceived, slot, statsFrame.throttleViolations_BouncesReceived));
            }
            // throttleViolations_MessagesSent
            if (statsFrame.throttleViolations_MessagesSent != -1)
            {
                statWriteItemList.Add(new StatisticFileWriteItem((int)UserStatType.ThrottleViolations_MessagesSent, slot, statsFrame.throttleViolations_MessagesSent));
            }
            // throttleViolations_SmtpOutBandwidth
            if (statsFrame.throttleViolations_SmtpOutBandwidth != -1)
            {
                statWriteItemList.Add(new StatisticFileWriteItem((int)UserStatType.ThrottleViolations_SmtpOutBandwidth, slot, statsFrame.throttleViolations_SmtpOutBandwidth));
            }
        }

        /// <summary>
        /// Appends blocks until the file holds one per UserStatType name, each sized for every
        /// ten-minute slot of the month. For February 2024 the last day is 29, giving 29 * 144 =
        /// 4176 slots per block.
        /// </summary>
        private void AddNewBlocks(StatisticFile statFile, int year, int month)
        {
            int missingBlocks = UserStatItemCount - statFile.BlockCount;
            if (missingBlocks > 0)
            {
                // The first of the next month minus one day is the month's last day, whose Day is
                // the month's day count.
                DateTime fileDate = new DateTime(year, month, 1);
                fileDate = fileDate.AddMonths(1);
                fileDate = fileDate.AddDays(-1);
                int maxDay = fileDate.Day;
                int newBlockSlotCount = maxDay * (24 * 6);
                for (int i = 0; i < missingBlocks; i++)
                {
                    statFile.AddBlock(newBlockSlotCount);
                }
            }
        }

        /// <summary>
        /// Loads the cache on first use and rejects an inverted range with a plain Exception. It
        /// then returns one read item per entry in types, in the same order and with duplicates
        /// kept; an empty types array gives an empty result.
        /// </summary>
        public UserStatManagerFileReadItem[] ReadStats(UserStatType[] types, DateTime startDate, DateTime endDate)
        {
            if (!loaded)
            {
                Load();
            }

            if (startDate > endDate)
            {
                throw new Exception("Start date is greater than the end date");
            }

            List<UserStatManagerFileReadItem> returnList = new List<UserStatManagerFileReadItem>();
            foreach (UserStatType eachType in types)
            {
                UserStatManagerFileReadItem readItem = new UserStatManagerFileReadItem();
                readItem.type = eachType;
                readItem.results = ReadStatsForType(eachType, startDate, endDate);
                returnList.Add(readItem);
            }

            return returnList.ToArray();
        }

        /// <summary>
        /// Reads whole days month by month, then cuts out the ten-minute window. For 10:25 to 11:40
        /// on one day it reads that day's 144 slots, then startIndex is 625 / 10 = 62 and count is
        /// ceil(75 / 10) = 8, returning slots 62 to 69.
        /// </summary>
        private int[] ReadStatsForType(UserStatType type, DateTime startDate, DateTime endDate)
        {
            List<int> yValues = new List<int>();
            // Starts at midnight of startDate so whole days of slots are read; the time of day is
            // trimmed off afterwards.
            DateTime workingDate = new DateTime(startDate.Year, startDate.Month, startDate.Day, 0, 0, 0);
            while (workingDate <= endDate)
            {
                // This is 23:59 on the last day of workingDate's month. A range ending earlier in
                // that month stops at endDate's day instead.
                DateTime currentMonthEndDate = new DateTime(workingDate.Year, workingDate.Month, 1, 23, 59, 0);
                currentMonthEndDate = currentMonthEndDate.AddMonths(1).AddDays(-1);
                DateTime monthEndDate;
                if (currentMonthEndDate > endDate)
                {
                    monthEndDate = new DateTime(endDate.Year, endDate.Month, endDate.Day, 23, 59, 0);
                }
                else
                {
                    monthEndDate = currentMonthEndDate;
                }

                // first get the y values
                int[] singleMonthYResults = ReadStatsInMonth(type, workingDate.Year, workingDate.Month, workingDate.Day, monthEndDate.Day);
                yValues.AddRange(singleMonthYResults);

                // The next start is midnight after the last day read: the first of the next month,
                // or a day past endDate, which ends the loop.
                monthEndDate = monthEndDate.AddDays(1);
                workingDate = new DateTime(monthEndDate.Year, monthEndDate.Month, monthEndDate.Day, 0, 0, 0);
            }

            int startIndex = 0;
            int count = yValues.Count;

            // Offsets are counted from midnight of startDate's day, which is where the joined list
            // begins.
            startIndex = (int)(startDate.TimeOfDay.TotalMinutes / 10);
            TimeSpan delta = endDate - startDate;
            count = (int)Math.Ceiling(delta.TotalMinutes / 10);

            // If the window does not fit within the values read, the catch keeps everything from
            // startIndex onward. If startIndex itself is past the end, the untrimmed list is
            // returned.
            try
            {
                yValues = yValues.GetRange(startIndex, count);
            }
            catch
            {
                if (startIndex < yValues.Count)
                {
                    yValues = yValues.GetRange(startIndex, yValues.Count - startIndex);
                }
            }
            return yValues.ToArray();
        }

        /// <summary>
        /// Reads the slots for days startDay to endDay of one month from the type's block. Days 3
        /// to 5 start at offset 288 and read 432 values.
        /// </summary>
        private int[] ReadStatsInMonth(UserStatType type, int year, int month, int startDay, int endDay)
        {
            int typeIndex = (int)type;
            int[] monthResults = new int[0];
            // add 1 then mult to include endDay, then convert to 10min slots
            int slotsToRead = ((endDay - startDay) + 1) * (24 * 6);
            // convert from day 1st index to 0 based index, then convert to 10min slots
            int slotStartOffset = (startDay - 1) * (24 * 6);
            // Passing false means reading never creates a file. A missing month yields zeros of
            // the full length, so the joined list in ReadStatsForType keeps one value per slot.
            StatisticFile statFile = GetStatFile(year, month, false);
            if (statFile == null)
            {
                // return back zero results
                monthResults = new int[slotsToRead];
                for (int i = 0; i < monthResults.Length; i++)
                {
                    monthResults[i] = 0;
                }
                return monthResults;
            }

            monthResults = statFile.ReadStats(typeIndex, slotStartOffset, slotsToRead);
            // An empty read is also replaced by zeros of the expected length, for the same slot
            // alignment.
            if (monthResults.Length == 0)
            {
                // return back zero results
                monthResults = new int[slotsToRead];
                for (int i = 0; i < monthResults.Length; i++)
                {
                    monthResults[i] = 0;
                }
            }

            return monthResults;
        }

        /// <summary>
        /// Looks up the cached file under "year.month" without zero padding, such as "2024.2",
        /// which matches the names CreateNewStatFile uses. If absent, it either creates and caches
        /// a new file or returns null. All of this runs under the lock, so two callers cannot
        /// create the same month twice.
        /// </summary>
        private StatisticFile GetStatFile(int year, int month, bool createNewIfNotFound)
        {
            StatisticFile returnVal = null;
            lock (statFileDictLockObject)
            {
                string statFileDictYearMonthKey = string.Format("{0}.{1}", year, month);
                if (statFileDict.ContainsKey(statFileDictYearMonthKey))
                {
                    returnVal = statFileDict[statFileDictYearMonthKey];
                }
                else if (createNewIfNotFound)
                {
                    returnVal = CreateNewStatFile(year, month);
                    statFileDict[statFileDictYearMonthKey] = returnVal;
                }
            }

            return returnVal;
        }

        /// <summary>
        /// Builds a StatisticFile named year.month.stat3 in statDirectory and gives it one block
        /// per UserStatType name, each with days * 144 slots.
        /// </summary>
        private StatisticFile CreateNewStatFile(int year, int month)
        {
            string statFilePath = Path.Combine(statDirectory, string.Format("{0}.{1}.stat3", year, month));
            StatisticFile returnVal = new StatisticFile(statFilePath);

            DateTime fileDate = new DateTime(year, month, 1);
            fileDate = fileDate.AddMonths(1);
            fileDate = fileDate.AddDays(-1);
            int maxDay = fileDate.Day;
            int newBlockSlotCount = maxDay * (24 * 6);
            for (int i = 0; i < UserStatItemCount; i++)
            {
                returnVal.AddBlock(newBlockSlotCount);
            }

            return returnVal;
        }

        /// <summary>
        /// Uses only the day, hour and minute of slotDate; its year and month decide the file
        /// separately.
        /// </summary>
        public int CalculateSlotOffset(DateTime slotDate)
        {
            return CalculateSlotOffset(slotDate.Day, slotDate.Hour, slotDate.Minute);
        }

        /// <summary>
        /// Maps a time within a month to its ten-minute slot, the same layout ReadStatsInMonth
        /// reads. Day 2 at 13:47 gives 144 + 78 + 4 = 226, and the last slot of a 31-day month is
        /// 4463.
        /// </summary>
        public static int CalculateSlotOffset(int day, int hour, int minute)
        {
            // convert day to 0 base, mult by number of 10 min slots in a day
            int value = (day - 1) * (24 * 6);

            // now add number of 10 minute slots
            value += hour * 6;
            // Integer division drops the minutes within the slot, so 13:40 through 13:49 share one
            // slot.
            value += minute / 10;

            return value;
        }
    }
}
