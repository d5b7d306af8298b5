/*
 * Stores server statistics in one file per month, where each statistic type has its own block of
 * ten-minute slots, 144 per day, and reads ranges of them back. The dictionary of month files is
 * filled by Load on the first write or read, and GetStatFile finds files by a "year.month" key,
 * creating and sizing a new file when a write needs one. Both WriteStats overloads turn their
 * input into StatisticFileWriteItem entries addressed by block (the ServerStatType value) and slot
 * offset, adding any missing blocks once per instance before the first write. ReadStats walks the
 * requested range month by month through ReadStatsForType and ReadStatsInMonth, zero-filling
 * months with no file, then trims the result to the requested start time and length.
 * CleanStatFiles deletes month files dated before a cutoff and drops them from the dictionary.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.IO;

namespace EvbeDex.ZallaLio
{
    /// <summary>
    /// Manages stat files
    /// </summary>
    public class ServerStatManager
    {
        /// <summary>
        /// Month files keyed by "year.month" as taken from the file name, for example "2024.5".
        /// Load fills it, GetStatFile adds to it and CleanStatFiles removes from it, all while
        /// holding statFileDictLockObject.
        /// </summary>
        private Dictionary<string, MailStore.Stats.StatisticFile> statFileDict = new Dictionary<string, MailStore.Stats.StatisticFile>();
        /// <summary>
        /// Set once Load has run. Both WriteStats overloads and ReadStats check it and load first;
        /// CleanStatFiles does not, so it works from whatever the dictionary holds at that moment.
        /// </summary>
        private bool loaded = false;
        private string statDirectory = "";
        /// <summary>
        /// Guards statFileDict in Load, CleanStatFiles and GetStatFile.
        /// </summary>
        private object statFileDictLockObject = new object();
        /// <summary>
        /// Set after the first write on this instance, so the block-count comparison and
        /// AddNewBlocks run at most once per instance, whatever month later writes target.
        /// </summary>
        private bool newBlocksChecked = false;

        /// <summary>
        /// -1 means not yet computed; the getter replaces it with the number of ServerStatType
        /// names on first use and reuses that count afterwards.
        /// </summary>
        private static int _serverStatItemCount = -1;
        /// <summary>
        /// Number of statistic blocks each month file should hold, one per enum name.
        /// CreateNewStatFile and AddNewBlocks size files with it.
        /// </summary>
        private static int ServerStatItemCount
        {
            get
            {
                if (_serverStatItemCount == -1)
                {
                    _serverStatItemCount = Enum.GetNames(typeof(ServerStatType)).Length;
                }
                return _serverStatItemCount;
            }
        }

        /// <summary>
        /// Creates a new instance of the server stat manager
        /// </summary>
        /// <param name="statDirectory">The directory containing the stat files</param>
        public ServerStatManager(string statDirectory)
        {
            // Nothing is read from disk here; the directory is scanned on the first WriteStats or
            // ReadStats call.
            this.statDirectory = statDirectory;
        }

        /// <summary>
        /// Populates statFileDict from the stat directory. When the directory does not exist, it is
        /// created and the dictionary stays empty. It has to run before GetStatFile can find
        /// existing files, which is why the readers and writers call it while loaded is false.
        /// </summary>
        private void Load()
        {
            lock (statFileDictLockObject)
            {
                if (!Directory.Exists(statDirectory))
                {
                    System.IO.Directory.CreateDirectory(statDirectory);
                    loaded = true;
                    return;
                }
                // Only the ".stat3" format is indexed; files with older name patterns are seen
                // only by CleanStatFiles.
                string[] files = Directory.GetFiles(statDirectory, "*.stat3");
                foreach (string filepath in files)
                {
                    // The key is the name without its extension, so "2024.5.stat3" gives "2024.5",
                    // the same form GetStatFile builds from year and month.
                    string key = Path.GetFileNameWithoutExtension(filepath).ToLowerInvariant();
                    string[] split = key.Split('.');
                    // Names that do not split into exactly two dot-separated parts are skipped
                    // without error.
                    if (split.Length == 2)
                    {
                        int year = -1;
                        int month = -1;
                        if (int.TryParse(split[0], out year) &&
                            int.TryParse(split[1], out month))
                        {
                            // Accepts years from 2006 through the current UTC year and months 1 to
                            // 12. Any other parsed numbers leave the file on disk but unindexed.
                            if (year >= 2006 && year <= DateTime.UtcNow.Year && month >= 1 && month <= 12)
                            {
                                // Dictionary.Add throws if the key is already present.
                                statFileDict.Add(key, new MailStore.Stats.StatisticFile(filepath));
                            }
                        }
                    }
                }
                loaded = true;
            }
        }

        /// <summary>
        /// Deletes stat files for dates before the specified cutoff date
        /// </summary>
        /// <param name="deletionCutoffDate">Any stat files for dates before this date will be deleted</param>
        public void CleanStatFiles(DateTime deletionCutoffDate)
        {
            // Holds the dictionary lock for the whole scan, so GetStatFile cannot hand out an
            // entry while its file is being deleted.
            lock (statFileDictLockObject)
            {
                // DateTime.MinValue means "no cutoff", and nothing is deleted.
                if (deletionCutoffDate != DateTime.MinValue)
                {
                    // The wider pattern matches the ".stat3" files and any other ".stat" variants.
                    // GetStatFileDate reads the date from either naming scheme.
                    string[] files = Directory.GetFiles(statDirectory, "*.stat*");
                    foreach (string filepath in files)
                    {
                        // A failure on one file, such as a name giving an invalid month or a file
                        // that cannot be deleted, is swallowed so the remaining files are still
                        // processed.
                        try
                        {
                            DateTime fileDate = GetStatFileDate(filepath);
                            // Month files are dated to their first day. A cutoff of 15 March 2024
                            // therefore deletes the March 2024 file along with every earlier
                            // month.
                            if (fileDate < deletionCutoffDate)
                            {
                                // The file is deleted before its dictionary entry is removed; if
                                // Delete throws, the entry stays.
                                File.Delete(filepath);
                                // For ".stat3" files this gives the same "year.month" key Load
                                // used. Keys of other formats are simply not found in the
                                // dictionary.
                                string key = GetDatePartOfStatFilePath(filepath);
                                if (statFileDict.ContainsKey(key))
                                {
                                    statFileDict.Remove(key);
                                }
                            }
                        }
                        catch
                        { }
                    }
                }
            }
        }
        /// <summary>
        /// Returns the lowercased file name up to the first ".stat": "2024.5.stat3" gives "2024.5"
        /// and "202405.stat" gives "202405". If ".stat" is absent or starts the name, the whole
        /// lowercased name is returned.
        /// </summary>
        private string GetDatePartOfStatFilePath(string statFilePath)
        {
            string returnVal = Path.GetFileName(statFilePath);
            returnVal = returnVal.ToLowerInvariant();
            int index = returnVal.IndexOf(".stat");
            if (index > 0) returnVal = returnVal.Substring(0, index);
            return returnVal;
        }
        /// <summary>
        /// Works out the month a stat file covers from its name, accepting "year.month" or
        /// six-digit "yyyymm". It falls back to the file's creation time when neither form parses.
        /// </summary>
        private DateTime GetStatFileDate(string statFilePath)
        {
            DateTime returnVal = DateTime.MinValue;
            string part = GetDatePartOfStatFilePath(statFilePath);
            int year, month;
            // A dot marks the "year.month" form. Three or more parts fail the length check and
            // fall through to the creation-time fallback.
            if (part.IndexOf(".") > 0)
            {
                string[] split = part.Split('.');
                if (split.Length == 2 &&
                    int.TryParse(split[0], out year) &&
                    int.TryParse(split[1], out month))
                {
                    // An out-of-range month or year makes the DateTime constructor throw;
                    // CleanStatFiles catches that and skips the file.
                    returnVal = new DateTime(year, month, 1);
                }
            }
            else if (part.Length == 6 &&
                int.TryParse(part.Substring(0, 4), out year) &&
                int.TryParse(part.Substring(4, 2), out month))
            {
                // Six digits split as four for the year and two for the month, so "202405" becomes
                // 1 May 2024.
                returnVal = new DateTime(year, month, 1);
            }
            // MinValue still here means neither name pattern matched.
            if (returnVal == DateTime.MinValue)
            {
                // File.GetCreationTime returns local time, whereas the rest of the class works in
                // UTC.
                returnVal = File.GetCreationTime(statFilePath);
            }
            return returnVal;
        }

        /// <summary>
        /// Writes the specified stats to the file for the specified year, month, and slot
        /// </summary>
        /// <param name="statFrameToWrite">The stats to write</param>
        /// <param name="year">The year for the stats file being written to</param>
        /// <param name="month">The month for the stats file being written to</param>
        /// <param name="slot">The 10 minute slot for the stat file being written to</param>
        public void WriteStats(ServerStatsFrame statFrameToWrite, int year, int month, int slot)
        {
            // Loads the existing files first so GetStatFile reuses a month file already on disk
            // instead of creating a fresh one.
            if (!loaded) Load();

            // Creates and sizes the file for the given month if none is indexed yet.
            MailStore.Stats.StatisticFile file = GetStatFile(year, month, true);
            // AddNewBlocks tops up the current UTC month's file. That is the same file as this one
            // only when year and month are the current month.
            if (!newBlocksChecked)
            {
                // A file created when ServerStatType had fewer names has fewer blocks than the
                // current count, and the missing blocks are appended.
                if (file.BlockCount < ServerStatItemCount)
                {
                    AddNewBlocks();
                }
                newBlocksChecked = true;
            }

            // One entry per statistic, each addressed by the enum value as block index and by the
            // caller's slot.
            List<MailStore.Stats.StatisticFileWriteItem> writeItems = new List<MailStore.Stats.StatisticFileWriteItem>();
            // Holds the bandwidth quotient as a long so it can be compared with int.MaxValue
            // before the narrowing cast.
            long temp = 0;

            // A counter of -1 means there is nothing to record, and no entry is added. Otherwise
            // the stored value is the counter plus one, so a count of 0 is written as 1 and
            // differs from the zeros ReadStatsInMonth returns for a month with no file.
            if (statFrameToWrite.harvestingViolations != -1)
            {
                writeItems.Add(new MailStore.Stats.StatisticFileWriteItem((int)ServerStatType.HarvestingViolations, slot, statFrameToWrite.harvestingViolations + 1));
            }

            if (statFrameToWrite.dosViolations != -1)
            {
                writeItems.Add(new MailStore.Stats.StatisticFileWriteItem((int)ServerStatType.DosViolations, slot, statFrameToWrite.dosViolations + 1));
            }

            // Averaged values are written as they are, with no offset and no -1 check, so they are
            // included on every write.
            writeItems.Add(new MailStore.Stats.StatisticFileWriteItem((int)ServerStatType.ActiveConnections, slot, statFrameToWrite.activeConnections.AveragedValue));

            if (statFrameToWrite.blackListedConnections != -1)
            {
                writeItems.Add(new MailStore.Stats.StatisticFileWriteItem((int)ServerStatType.BlackListedConnections, slot, statFrameToWrite.blackListedConnections + 1));
            }

            // Included on every write, like the other averaged values.
            writeItems.Add(new MailStore.Stats.StatisticFileWriteItem((int)ServerStatType.ClamAv_ActiveConnections, slot, statFrameToWrite.clamAv_ActiveConnections.AveragedValue));

            if (statFrameToWrite.clamAv_FailedConnections != -1)
            {
                writeItems.Add(new MailStore.Stats.StatisticFileWriteItem((int)ServerStatType.ClamAv_FailedConnections, slot, statFrameToWrite.clamAv_FailedConnections + 1));
            }

            if (statFrameToWrite.clamAv_NewConnections != -1)
            {
                writeItems.Add(new MailStore.Stats.StatisticFileWriteItem((int)ServerStatType.ClamAv_NewConnections, slot, statFrameToWrite.clamAv_NewConnections + 1));
            }

            // CPU and memory are averaged values, written without the plus-one offset.
            writeItems.Add(new MailStore.Stats.StatisticFileWriteItem((int)ServerStatType.CPU, slot, statFrameToWrite.cpu.AveragedValue));
            writeItems.Add(new MailStore.Stats.StatisticFileWriteItem((int)ServerStatType.Memory, slot, statFrameToWrite.memory.AveragedValue));

            if (statFrameToWrite.messagesIncoming != -1)
            {
                writeItems.Add(new MailStore.Stats.StatisticFileWriteItem((int)ServerStatType.MessagesIn, slot, statFrameToWrite.messagesIncoming + 1));
            }

            if (statFrameToWrite.messagesOutgoing != -1)
            {
                writeItems.Add(new MailStore.Stats.StatisticFileWriteItem((int)ServerStatType.MessagesOut, slot, statFrameToWrite.messagesOutgoing + 1));
            }

            if (statFrameToWrite.newConnections != -1)
            {
                writeItems.Add(new MailStore.Stats.StatisticFileWriteItem((int)ServerStatType.NewConnections, slot, statFrameToWrite.newConnections + 1));
            }

            // Included on every write as its averaged value.
            writeItems.Add(new MailStore.Stats.StatisticFileWriteItem((int)ServerStatType.Pop_ActiveConnections, slot, statFrameToWrite.pop_ActiveConnections.AveragedValue));

            if (statFrameToWrite.pop_BadCommands != -1)
            {
                writeItems.Add(new MailStore.Stats.StatisticFileWriteItem((int)ServerStatType.Pop_BadCommands, slot, statFrameToWrite.pop_BadCommands + 1));
            }

            // Bandwidth is divided by 1024 with integer division and capped at int.MaxValue, with
            // no plus-one offset. For example, 5000 becomes 4, and anything under 1024 becomes 0.
            if (statFrameToWrite.pop_Bandwidth != -1)
            {
                temp = statFrameToWrite.pop_Bandwidth / (1024);
                int writeValue = temp > int.MaxValue ? int.MaxValue : (int)temp;
                writeItems.Add(new MailStore.Stats.StatisticFileWriteItem((int)ServerStatType.Pop_Bandwidth, slot, writeValue));
            }

            if (statFrameToWrite.pop_BlockedConnections != -1)
            {
                writeItems.Add(new MailStore.Stats.StatisticFileWriteItem((int)ServerStatType.Pop_BlockedConnections, slot, statFrameToWrite.pop_BlockedConnections + 1));
            }

            if (statFrameToWrite.pop_NewConnections != -1)
            {
                writeItems.Add(new MailStore.Stats.StatisticFileWriteItem((int)ServerStatType.Pop_NewConnections, slot, statFrameToWrite.pop_NewConnections + 1));
            }

            if (statFrameToWrite.pop_Terminations != -1)
            {
                writeItems.Add(new MailStore.Stats.StatisticFileWriteItem((int)ServerStatType.Pop_Terminations, slot, statFrameToWrite.pop_Terminations + 1));
            }

            writeItems.Add(new MailStore.Stats.StatisticFileWriteItem((int)ServerStatType.Imap_ActiveConnections, slot, statFrameToWrite.imap_ActiveConnections.AveragedValue));

            if (statFrameToWrite.imap_BadCommands != -1)
            {
                writeItems.Add(new MailStore.Stats.StatisticFileWriteItem((int)ServerStatType.Imap_BadCommands, slot, statFrameToWrite.imap_BadCommands + 1));
            }

            // Same divide-by-1024 and cap as the Pop_Bandwidth entry.
            if (statFrameToWrite.imap_Bandwidth != -1)
            {
                temp = statFrameToWrite.imap_Bandwidth / (1024);
                int writeValue = temp > int.MaxValue ? int.MaxValue : (int)temp;
                writeItems.Add(new MailStore.Stats.StatisticFileWriteItem((int)ServerStatType.Imap_Bandwidth, slot, writeValue));
            }

            if (statFrameToWrite.imap_BlockedConnections != -1)
            {
                writeItems.Add(new MailStore.Stats.StatisticFileWriteItem((int)ServerStatType.Imap_BlockedConnections, slot, statFrameToWrite.imap_BlockedConnections + 1));
            }

            if (statFrameToWrite.imap_NewConnections != -1)
            {
                writeItems.Add(new MailStore.Stats.StatisticFileWriteItem((int)ServerStatType.Imap_NewConnections, slot, statFrameToWrite.imap_NewConnections + 1));
            }

            if (statFrameToWrite.imap_Terminations != -1)
            {
                writeItems.Add(new MailStore.Stats.StatisticFileWriteItem((int)ServerStatType.Imap_Terminations, slot, statFrameToWrite.imap_Terminations + 1));
            }

            writeItems.Add(new MailStore.Stats.StatisticFileWriteItem((int)ServerStatType.ProcessThreads, slot, statFrameToWrite.processThreads.AveragedValue));

            writeItems.Add(new MailStore.Stats.StatisticFileWriteItem((int)ServerStatType.SmtpIn_ActiveConnections, slot, statFrameToWrite.smtpIn_ActiveConnections.AveragedValue));

            if (statFrameToWrite.smtpIn_BadCommands != -1)
            {
                writeItems.Add(new MailStore.Stats.StatisticFileWriteItem((int)ServerStatType.SmtpIn_BadCommands, slot, statFrameToWrite.smtpIn_BadCommands + 1));
            }

            // Same divide-by-1024 and cap as the other bandwidth entries.
            if (statFrameToWrite.smtpIn_Bandwidth != -1)
            {
                temp = statFrameToWrite.smtpIn_Bandwidth / (1024);
                int writeValue = temp > int.MaxValue ? int.MaxValue : (int)temp;
                writeItems.Add(new MailStore.Stats.StatisticFileWriteItem((int)ServerStatType.SmtpIn_Bandwidth, slot, writeValue));
            }

            if (statFrameToWrite.smtpIn_BlockedConnections != -1)
            {
                writeItems.Add(new MailStore.Stats.StatisticFileWriteItem((int)ServerStatType.SmtpIn_BlockedConnections, slot, statFrameToWrite.smtpIn_BlockedConnections + 1));
            }

            if (statFrameToWrite.smtpIn_NewConnections != -1)
            {
                writeItems.Add(new MailStore.Stats.StatisticFileWriteItem((int)ServerStatType.SmtpIn_NewConnections, slot, statFrameToWrite.smtpIn_NewConnections + 1));
            }

            if (statFrameToWrite.smtpIn_Terminations != -1)
            {
                writeItems.Add(new MailStore.Stats.StatisticFileWriteItem((int)ServerStatType.SmtpIn_Terminations, slot, statFrameToWrite.smtpIn_Terminations + 1));
            }

            writeItems.Add(new MailStore.Stats.StatisticFileWriteItem((int)ServerStatType.SmtpOut_ActiveConnections, slot, statFrameToWrite.smtpOut_ActiveConnections.AveragedValue));

            // Same divide-by-1024 and cap as the other bandwidth entries.
            if (statFrameToWrite.smtpOut_Bandwidth != -1)
            {
                temp = statFrameToWrite.smtpOut_Bandwidth / (1024);
                int writeValue = temp > int.MaxValue ? int.MaxValue : (int)temp;
                writeItems.Add(new MailStore.Stats.StatisticFileWriteItem((int)ServerStatType.SmtpOut_Bandwidth, slot, writeValue));
            }

            if (statFrameToWrite.smtpOut_FailedConnections != -1)
            {
                writeItems.Add(new MailStore.Stats.StatisticFileWriteItem((int)ServerStatType.SmtpOut_FailedConnections, slot, statFrameToWrite.smtpOut_FailedConnections + 1));
            }

            if (statFrameToWrite.smtpOut_NewConnections != -1)
            {
                writeItems.Add(new MailStore.Stats.StatisticFileWriteItem((int)ServerStatType.SmtpOut_NewConnections, slot, statFrameToWrite.smtpOut_NewConnections + 1));
            }

            if (statFrameToWrite.smtpOut_Terminations != -1)
            {
                writeItems.Add(new MailStore.Stats.StatisticFileWriteItem((int)ServerStatType.SmtpOut_Terminations, slot, statFrameToWrite.smtpOut_Terminations + 1));
            }

            writeItems.Add(new MailStore.Stats.StatisticFileWriteItem((int)ServerStatType.SpamAssassin_ActiveConnections, slot, statFrameToWrite.spamAssassin_ActiveConnections.AveragedValue));

            if (statFrameToWrite.spamAssassin_FailedConnections != -1)
            {
                writeItems.Add(new MailStore.Stats.StatisticFileWriteItem((int)ServerStatType.SpamAssassin_FailedConnections, slot, statFrameToWrite.spamAssassin_FailedConnections + 1));
            }

            if (statFrameToWrite.spamAssassin_NewConnections != -1)
            {
                writeItems.Add(new MailStore.Stats.StatisticFileWriteItem((int)ServerStatType.SpamAssassin_NewConnections, slot, statFrameToWrite.spamAssassin_NewConnections + 1));
            }

            if (statFrameToWrite.spamIn_High != -1)
            {
                writeItems.Add(new MailStore.Stats.StatisticFileWriteItem((int)ServerStatType.SpamIn_High, slot, statFrameToWrite.spamIn_High + 1));
            }

            if (statFrameToWrite.spamIn_Low != -1)
            {
                writeItems.Add(new MailStore.Stats.StatisticFileWriteItem((int)ServerStatType.SpamIn_Low, slot, statFrameToWrite.spamIn_Low + 1));
            }

            if (statFrameToWrite.spamIn_Medium != -1)
            {
                writeItems.Add(new MailStore.Stats.StatisticFileWriteItem((int)ServerStatType.SpamIn_Medium, slot, statFrameToWrite.spamIn_Medium + 1));
            }

            if (statFrameToWrite.spamIn_Total != -1)
            {
                writeItems.Add(new MailStore.Stats.StatisticFileWriteItem((int)ServerStatType.SpamIn_Total, slot, statFrameToWrite.spamIn_Total + 1));
            }

            if (statFrameToWrite.spamOut_Blocked != -1)
            {
                writeItems.Add(new MailStore.Stats.StatisticFileWriteItem((int)ServerStatType.SpamOut_Blocked, slot, statFrameToWrite.spamOut_Blocked + 1));
            }

            // The spool count is an averaged value and is included on every write.
            writeItems.Add(new MailStore.Stats.StatisticFileWriteItem((int)ServerStatType.SpoolCount, slot, statFrameToWrite.spoolCount.AveragedValue));

            if (statFrameToWrite.virusCount != -1)
            {
                writeItems.Add(new MailStore.Stats.StatisticFileWriteItem((int)ServerStatType.VirusCount, slot, statFrameToWrite.virusCount + 1));
            }

            if (statFrameToWrite.whiteListedConnections != -1)
            {
                writeItems.Add(new MailStore.Stats.StatisticFileWriteItem((int)ServerStatType.WhiteListedConnections, slot, statFrameToWrite.whiteListedConnections + 1));
            }

            // The allowed counter is stored in the GreyListing_Passed block.
            if (statFrameToWrite.greyListing_Allowed != -1)
            {
                writeItems.Add(new MailStore.Stats.StatisticFileWriteItem((int)ServerStatType.GreyListing_Passed, slot, statFrameToWrite.greyListing_Allowed + 1));
            }

            if (statFrameToWrite.greyListing_Blocked != -1)
            {
                writeItems.Add(new MailStore.Stats.StatisticFileWriteItem((int)ServerStatType.GreyListing_Blocked, slot, statFrameToWrite.greyListing_Blocked + 1));
            }

            if (statFrameToWrite.greyListing_Total != -1)
            {
                writeItems.Add(new MailStore.Stats.StatisticFileWriteItem((int)ServerStatType.GreyListing_Total, slot, statFrameToWrite.greyListing_Total + 1));
            }

            // Message data sizes use the same divide-by-1024 and cap as the bandwidth entries.
            if (statFrameToWrite.messageDataReceived != -1)
            {
                temp = statFrameToWrite.messageDataReceived / (1024);
                int writeValue = temp > int.MaxValue ? int.MaxValue : (int)temp;
                writeItems.Add(new MailStore.Stats.StatisticFileWriteItem((int)ServerStatType.MessageDataReceived, slot, writeValue));
            }

            if (statFrameToWrite.messageDataSent != -1)
            {
                temp = statFrameToWrite.messageDataSent / (1024);
                int writeValue = temp > int.MaxValue ? int.MaxValue : (int)temp;
                writeItems.Add(new MailStore.Stats.StatisticFileWriteItem((int)ServerStatType.MessageDataSent, slot, writeValue));
            }

            // Ten per-priority message counters follow, each stored with the plus-one offset.
            if (statFrameToWrite.priority1_MessagesSent != -1)
            {
                writeItems.Add(new MailStore.Stats.StatisticFileWriteItem((int)ServerStatType.Priority1_MessagesSent, slot, statFrameToWrite.priority1_MessagesSent + 1));
            }

            if (statFrameToWrite.priority2_MessagesSent != -1)
            {
                writeItems.Add(new MailStore.Stats.StatisticFileWriteItem((int)ServerStatType.Priority2_MessagesSent, slot, statFrameToWrite.priority2_MessagesSent + 1));
            }

            if (statFrameToWrite.priority3_MessagesSent != -1)
            {
                writeItems.Add(new MailStore.Stats.StatisticFileWriteItem((int)ServerStatType.Priority3_MessagesSent, slot, statFrameToWrite.priority3_MessagesSent + 1));
            }

            if (statFrameToWrite.priority4_MessagesSent != -1)
            {
                writeItems.Add(new MailStore.Stats.StatisticFileWriteItem((int)ServerStatType.Priority4_MessagesSent, slot, statFrameToWrite.priority4_MessagesSent + 1));
            }

            if (statFrameToWrite.priority5_MessagesSent != -1)
            {
                writeItems.Add(new MailStore.Stats.StatisticFileWriteItem((int)ServerStatType.Priority5_MessagesSent, slot, statFrameToWrite.priority5_MessagesSent + 1));
            }

            if (statFrameToWrite.priority6_MessagesSent != -1)
            {
                writeItems.Add(new MailStore.Stats.StatisticFileWriteItem((int)ServerStatType.Priority6_MessagesSent, slot, statFrameToWrite.priority6_MessagesSent + 1));
            }

            if (statFrameToWrite.priority7_MessagesSent != -1)
            {
                writeItems.Add(new MailStore.Stats.StatisticFileWriteItem((int)ServerStatType.Priority7_MessagesSent, slot, statFrameToWrite.priority7_MessagesSent + 1));
            }

            if (statFrameToWrite.priority8_MessagesSent != -1)
            {
                writeItems.Add(new MailStore.Stats.StatisticFileWriteItem((int)ServerStatType.Priority8_MessagesSent, slot, statFrameToWrite.priority8_MessagesSent + 1));
            }

            if (statFrameToWrite.priority9_MessagesSent != -1)
            {
                writeItems.Add(new MailStore.Stats.StatisticFileWriteItem((int)ServerStatType.Priority9_MessagesSent, slot, statFrameToWrite.priority9_MessagesSent + 1));
            }

            if (statFrameToWrite.priority10_MessagesSent != -1)
            {
                writeItems.Add(new MailStore.Stats.StatisticFileWriteItem((int)ServerStatType.Priority10_MessagesSent, slot, statFrameToWrite.priority10_MessagesSent + 1));
            }

            // Ten per-priority bandwidth entries follow, each divided by 1024 and capped like the
            // other bandwidth values.
            if (statFrameToWrite.priority1_SmtpOutBandwidth != -1)
            {
                temp = statFrameToWrite.priority1_SmtpOutBandwidth / (1024);
                int writeValue = temp > int.MaxValue ? int.MaxValue : (int)temp;
                writeItems.Add(new MailStore.Stats.StatisticFileWriteItem((int)ServerStatType.Priority1_SmtpOutBandwidth, slot, writeValue));
            }

            if (statFrameToWrite.priority2_SmtpOutBandwidth != -1)
            {
                temp = statFrameToWrite.priority2_SmtpOutBandwidth / (1024);
                int writeValue = temp > int.MaxValue ? int.MaxValue : (int)temp;
                writeItems.Add(new MailStore.Stats.StatisticFileWriteItem((int)ServerStatType.Priority2_SmtpOutBandwidth, slot, writeValue));
            }

            if (statFrameToWrite.priority3_SmtpOutBandwidth != -1)
            {
                temp = statFrameToWrite.priority3_SmtpOutBandwidth / (1024);
                int writeValue = temp > int.MaxValue ? int.MaxValue : (int)temp;
                writeItems.Add(new MailStore.Stats.StatisticFileWriteItem((int)ServerStatType.Priority3_SmtpOutBandwidth, slot, writeValue));
            }

            if (statFrameToWrite.priority4_SmtpOutBandwidth != -1)
            {
                temp = statFrameToWrite.priority4_SmtpOutBandwidth / (1024);
                int writeValue = temp > int.MaxValue ? int.MaxValue : (int)temp;
                writeItems.Add(new MailStore.Stats.StatisticFileWriteItem((int)ServerStatType.Priority4_SmtpOutBandwidth, slot, writeValue));
            }

            if (statFrameToWrite.priority5_SmtpOutBandwidth != -1)
            {
                temp = statFrameToWrite.priority5_SmtpOutBandwidth / (1024);
                int writeValue = temp > int.MaxValue ? int.MaxValue : (int)temp;
                writeItems.Add(new MailStore.Stats.StatisticFileWriteItem((int)ServerStatType.Priority5_SmtpOutBandwidth, slot, writeValue));
            }

            if (statFrameToWrite.priority6_SmtpOutBandwidth != -1)
            {
                temp = statFrameToWrite.priority6_SmtpOutBandwidth / (1024);
                int writeValue = temp > int.MaxValue ? int.MaxValue : (int)temp;
                writeItems.Add(new MailStore.Stats.StatisticFileWriteItem((int)ServerStatType.Priority6_SmtpOutBandwidth, slot, writeValue));
            }

            if (statFrameToWrite.priority7_SmtpOutBandwidth != -1)
            {
                temp = statFrameToWrite.priority7_SmtpOutBandwidth / (1024);
                int writeValue = temp > int.MaxValue ? int.MaxValue : (int)temp;
                writeItems.Add(new MailStore.Stats.StatisticFileWriteItem((int)ServerStatType.Priority7_SmtpOutBandwidth, slot, writeValue));
            }

            if (statFrameToWrite.priority8_SmtpOutBandwidth != -1)
            {
                temp = statFrameToWrite.priority8_SmtpOutBandwidth / (1024);
                int writeValue = temp > int.MaxValue ? int.MaxValue : (int)temp;
                writeItems.Add(new MailStore.Stats.StatisticFileWriteItem((int)ServerStatType.Priority8_SmtpOutBandwidth, slot, writeValue));
            }

            if (statFrameToWrite.priority9_SmtpOutBandwidth != -1)
            {
                temp = statFrameToWrite.priority9_SmtpOutBandwidth / (1024);
                int writeValue = temp > int.MaxValue ? int.MaxValue : (int)temp;
                writeItems.Add(new MailStore.Stats.StatisticFileWriteItem((int)ServerStatType.Priority9_SmtpOutBandwidth, slot, writeValue));
            }

            if (statFrameToWrite.priority10_SmtpOutBandwidth != -1)
            {
                temp = statFrameToWrite.priority10_SmtpOutBandwidth / (1024);
                int writeValue = temp > int.MaxValue ? int.MaxValue : (int)temp;
                writeItems.Add(new MailStore.Stats.StatisticFileWriteItem((int)ServerStatType.Priority10_SmtpOutBandwidth, slot, writeValue));
            }

            if (statFrameToWrite.throttledConnections_BouncesReceived != -1)
            {
                writeItems.Add(new MailStore.Stats.StatisticFileWriteItem((int)ServerStatType.ThrottledConnections_BouncesReceived, slot, statFrameToWrite.throttledConnections_BouncesReceived + 1));
            }

            if (statFrameToWrite.throttledMessages_MessagesSent != -1)
            {
                writeItems.Add(new MailStore.Stats.StatisticFileWriteItem((int)ServerStatType.ThrottledMessages_MessagesSent, slot, statFrameToWrite.throttledMessages_MessagesSent + 1));
            }

            // Unlike the other bandwidth entries, this value is stored with the plus-one offset
            // and is not divided by 1024.
            if (statFrameToWrite.throttledMessages_SmtpOutBandwidth != -1)
            {
                writeItems.Add(new MailStore.Stats.StatisticFileWriteItem((int)ServerStatType.ThrottledMessages_SmtpOutBandwidth, slot, statFrameToWrite.throttledMessages_SmtpOutBandwidth + 1));
            }

            if (statFrameToWrite.throttleViolations_BouncesReceived != -1)
            {
                writeItems.Add(new MailStore.Stats.StatisticFileWriteItem((int)ServerStatType.ThrottleViolations_BouncesReceived, slot, statFrameToWrite.throttleViolations_BouncesReceived + 1));
            }

            if (statFrameToWrite.throttleViolations_MessagesSent != -1)
            {
                writeItems.Add(new MailStore.Stats.StatisticFileWriteItem((int)ServerStatType.ThrottleViolations_MessagesSent, slot, statFrameToWrite.throttleViolations_MessagesSent + 1));
            }

            if (statFrameToWrite.throttleViolations_SmtpOutBandwidth != -1)
            {
                writeItems.Add(new MailStore.Stats.StatisticFileWriteItem((int)ServerStatType.ThrottleViolations_SmtpOutBandwidth, slot, statFrameToWrite.throttleViolations_SmtpOutBandwidth + 1));
            }

            // The last two averaged values are included on every write.
            writeItems.Add(new MailStore.Stats.StatisticFileWriteItem((int)ServerStatType.NonPagedMemory, slot, statFrameToWrite.nonPagedMemory.AveragedValue));
            writeItems.Add(new MailStore.Stats.StatisticFileWriteItem((int)ServerStatType.Handles, slot, statFrameToWrite.handles.AveragedValue));

            // All collected entries are passed to the month file in one call.
            file.WriteStats(writeItems.ToArray());
        }

        /// <summary>
        /// Method to write out the stats to the disk
        /// </summary>
        /// <param name="writeItems">The stat items being written out</param>
        public void WriteStats(ServerStatManagerFileWriteItem[] writeItems)
        {
            // Loads the existing files first so the current month's file is reused if it is
            // already on disk.
            if (!loaded) Load();

            // The target month and slot come from the current UTC time rather than from the items,
            // so every item in one call lands in the same ten-minute slot of the current month's
            // file.
            DateTime now = DateTime.UtcNow;
            int year = now.Year;
            int month = now.Month;
            int day = now.Day;
            int hour = now.Hour;
            int minute = now.Minute;

            MailStore.Stats.StatisticFile file = GetStatFile(year, month, true);
            // Shares the once-per-instance block check with the other overload.
            if (!newBlocksChecked)
            {
                if (file.BlockCount < ServerStatItemCount)
                {
                    AddNewBlocks();
                }
                newBlocksChecked = true;
            }
           
            // For example, the 3rd at 14:37 UTC gives 2*144 + 14*6 + 3 = 375.
            int slot = CalculateSlotOffset(day, hour, minute);
            List<MailStore.Stats.StatisticFileWriteItem> innerWriteItems = new List<MailStore.Stats.StatisticFileWriteItem>();
            foreach (ServerStatManagerFileWriteItem windex in writeItems)
            {
                MailStore.Stats.StatisticFileWriteItem item = new MailStore.Stats.StatisticFileWriteItem();
                // The block is the stat type's numeric value. Only writeValue is taken from the
                // caller's item; its block and offset are replaced.
                item.blockIndex = (int)windex.type;
                item.writeOffset = slot;
                item.writeValue = windex.writeItem.writeValue;
                innerWriteItems.Add(item);
            }

            file.WriteStats(innerWriteItems.ToArray());
        }

        /// <summary>
        /// Appends blocks to the current UTC month's file until it has one per ServerStatType name.
        /// If that file is not indexed yet, it is created first, already with a full set of blocks.
        /// </summary>
        private void AddNewBlocks()
        {
            DateTime now = DateTime.UtcNow;
            int year = now.Year;
            int month = now.Month;
            MailStore.Stats.StatisticFile file = GetStatFile(year, month, true);
            // Zero or negative when the file already has enough blocks, in which case nothing
            // changes.
            int needed = ServerStatItemCount - file.BlockCount;
            if (needed > 0)
            {
                // Moving to the first of next month and back one day gives the last day, and so
                // the month length. February 2024 gives 29 days and 29*144 = 4176 slots per block.
                DateTime monthStart = new DateTime(year, month, 1);
                monthStart = monthStart.AddMonths(1);
                monthStart = monthStart.AddDays(-1);
                int days = monthStart.Day;
                int slotCount = days * 24 * 6; // days in month * 24 hours * 6 ten minute slots per hour

                for (int x = 0; x < needed; x++)
                {
                    file.AddBlock(slotCount);
                }
            }
        }

        /// <summary>
        /// Method to read stats from the disk
        /// </summary>
        /// <param name="types">The types of stats to read</param>
        /// <param name="startDate">The start date to received stats from (For a full day use the date with 0:0:0 as the time))</param>
        /// <param name="endDate">The end date to receive stats ends (For a full day use the date with 23:59:59) as the time)</param>
        /// <returns>A list of server stats</returns>
        public ServerStatManagerFileReadItem[] ReadStats(ServerStatType[] types, DateTime startDate, DateTime endDate)
        {
            // Throws a plain Exception when the range is reversed. Equal dates are allowed and
            // give an empty array for each type.
            if (!loaded) Load();
            if (startDate > endDate)
                throw new Exception("Start date is greater than the end date");

            List<ServerStatManagerFileReadItem> returnVal = new List<ServerStatManagerFileReadItem>();
            ServerStatManagerFileReadItem rItem;
            // One result item per requested type, in the order given. A duplicated type is read
            // again and appears twice.
            foreach (ServerStatType t in types)
            {
                rItem = new ServerStatManagerFileReadItem();
                rItem.type = t;
                rItem.results = ReadStatsForType(t, startDate, endDate);
                returnVal.Add(rItem);
            }
            return returnVal.ToArray();
        }

        /// <summary>
        /// Returns one value per ten-minute slot from startDate up to endDate for a single stat
        /// type. It first gathers whole days month by month, then cuts the list down to the exact
        /// start time and length.
        /// </summary>
        private int[] ReadStatsForType(ServerStatType type, DateTime startDate, DateTime endDate)
        {
            List<int> results = new List<int>();
            // Reading starts at midnight of the start day; the time of day is taken off later
            // through startIndex.
            DateTime currentDate = new DateTime(startDate.Year, startDate.Month, startDate.Day, 0, 0, 0);
            DateTime currentEndDate;
            DateTime monthEnd;
            while (currentDate <= endDate)
            {
                // Last day of the current month at 23:59, found by adding a month to the 1st and
                // stepping back one day.
                monthEnd = new DateTime(currentDate.Year, currentDate.Month, 1, 23, 59, 0);
                monthEnd = monthEnd.AddMonths(1).AddDays(-1);

                // When the range ends inside this month, reading stops at the end day; otherwise
                // the rest of the month is read.
                if (monthEnd > endDate)
                    currentEndDate = new DateTime(endDate.Year, endDate.Month, endDate.Day, 23, 59, 0);
                else
                    currentEndDate = monthEnd;

                // Reads whole days from the current day through the end day, 144 slots for each
                // day.
                int[] retVal = ReadStatsInMonth(type, currentDate.Year, currentDate.Month, currentDate.Day, currentEndDate.Day);
                results.AddRange(retVal);
                // Steps to midnight of the day after the chunk. That is the first of the next
                // month unless the range has already ended, which ends the loop.
                currentEndDate = currentEndDate.AddDays(1);
                currentDate = new DateTime(currentEndDate.Year, currentEndDate.Month, currentEndDate.Day, 0, 0, 0);
            }

            // Skip until we get to the start time (we will add days above if not whole day is being read)
            int startIndex = 0;
            int readCount = results.Count;

            // For example, start 30 Jan 2024 08:00 and end 2 Feb 2024 12:00 read 288 slots for
            // 30-31 Jan and 288 for 1-2 Feb, 576 in total. startIndex is 480/10 = 48 and readCount
            // is ceil(4560/10) = 456, so slots 48 to 503 are kept.
            startIndex = (int)Math.Floor(startDate.TimeOfDay.TotalMinutes / 10d);
            TimeSpan dateDiff = endDate - startDate;
            // Rounded up so a partial last slot is kept: a 15-minute range gives 2 slots.
            readCount = (int)Math.Ceiling(dateDiff.TotalMinutes / 10d);
            try
            {
                // GetRange throws when startIndex plus readCount runs past the gathered slots.
                results = results.GetRange(startIndex, readCount);
            }
            catch
            {
                // The fallback keeps every slot from startIndex to the end. If startIndex itself
                // is past the end, the untrimmed list is returned.
                if (startIndex < results.Count)
                {
                    results = results.GetRange(startIndex, results.Count - startIndex);
                }
            }

            return results.ToArray();
        }

        /// <summary>
        /// Reads the slots for days startDay through endDay of one month from the type's block. It
        /// returns zeros when that month has no file or the read comes back empty.
        /// </summary>
        private int[] ReadStatsInMonth(ServerStatType type, int year, int month, int startDay, int endDay)
        {
            int blockIndex = (int)type;
            int[] results = new int[0];

            // each slot is 10 minutes so everyting happens in 10 minute increments.  144 slots / day
            int readCount = (endDay - startDay + 1) * 144;
            // Day 1 starts at slot 0, so reading days 30 to 31 takes 288 slots from offset 29*144
            // = 4176.
            int readOffset = (startDay - 1) * 144;

            // Passing false means a read never creates a month file.
            MailStore.Stats.StatisticFile file = GetStatFile(year, month, false);
            if (file == null)
            {
                results = new int[readCount];
                for (int x = 0; x < results.Length; x++)
                {
                    results[x] = 0;
                }
                return results;
            }

            // The length of the returned array comes from the file; only an empty result is
            // replaced by zeros.
            results = file.ReadStats(blockIndex, readOffset, readCount);

            if (results.Length == 0)
            {
                results = new int[readCount];
                for (int x = 0; x < results.Length; x++)
                {
                    results[x] = 0;
                }
            }

            return results;
        }

        /// <summary>
        /// Looks up a month file by its "year.month" key; 2024 and 5 give "2024.5". It returns null
        /// when the file is absent and createNewIfNotFound is false; otherwise it creates, indexes
        /// and returns a new one.
        /// </summary>
        private MailStore.Stats.StatisticFile GetStatFile(int year, int month, bool createNewIfNotFound)
        {
            MailStore.Stats.StatisticFile fileToReturn = null;

            // The lookup and the insert happen under one lock, so two callers needing the same new
            // month do not both create it.
            lock (statFileDictLockObject)
            {
                string key = string.Format("{0}.{1}", year, month);
                if (statFileDict.ContainsKey(key))
                {
                    fileToReturn = statFileDict[key];
                }
                else if (createNewIfNotFound)
                {
                    fileToReturn = CreateNewStatFile(year, month);
                    statFileDict[key] = fileToReturn;
                }
            }

            return fileToReturn;
        }
        /// <summary>
        /// Builds a file named "year.month.stat3" in the stat directory, matching the names Load
        /// accepts. It has one block per ServerStatType name, each sized to the month's slot count:
        /// a 30-day month gives 30*144 = 4320 slots.
        /// </summary>
        private MailStore.Stats.StatisticFile CreateNewStatFile(int year, int month)
        {
            string filepath = Path.Combine(statDirectory, String.Format("{0}.{1}.stat3", year, month));
            MailStore.Stats.StatisticFile file = new MailStore.Stats.StatisticFile(filepath);
            DateTime monthStart = new DateTime(year, month, 1);
            monthStart = monthStart.AddMonths(1);
            monthStart = monthStart.AddDays(-1);
            int days = monthStart.Day;
            int slotCount = days * 24 * 6; // days in month * 24 hours * 6 ten minute slots per hour

            // Blocks are later addressed by casting a ServerStatType to int, so block x is the one
            // read and written for the enum value x.
            for (int x = 0; x < ServerStatItemCount; x++)
            {
                file.AddBlock(slotCount);
            }
            return file;
        }


        /// <summary>
        /// Calculate the slot into the current day for the 10 minute stat block
        /// </summary>
        /// <param name="day">1-31</param>
        /// <param name="hour">0-23</param>
        /// <param name="minute">0-59</param>
        /// <returns>Slot offset</returns>
        public static int CalculateSlotOffset(int day, int hour, int minute)
        {
            // The offset counts from the start of the month, not the day. Day 1 at 00:00 is slot
            // 0, and day 31 at 23:59 is 30*144 + 23*6 + 5 = 4463, the last slot of a 31-day month.
            int returnVal = (day - 1) * 144; // 24 hours * 6 ten-minute-slots per hour
            returnVal += hour * 6; // each hour has 6 ten-minute-slots
            // Integer division drops the remainder, so 14:30 and 14:37 share slot 3 of that hour.
            returnVal += minute / 10; // every 10 minutes is a slot
            return returnVal;
        }

    }
}
