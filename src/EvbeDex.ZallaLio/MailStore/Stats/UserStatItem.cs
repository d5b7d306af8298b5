/*
 * Collects one account's statistics in time frames and hands them to a UserStatManager for
 * writing. AddStat adds to the current frame, first queuing it once the UTC slot, month or year
 * has changed. WriteStats passes the queued frames to the manager and clears the queue.
 * statsLockObj guards the frames and statsPending.
 */
using System;
using System.Collections.Generic;
using System.IO;
using EvbeDex.Common;

namespace EvbeDex.ZallaLio.MailStore.Stats
{
    public class UserStatItem
    {
        private string name = "";
        private StatAccountType type;
        private string statFolderPath = "";
        private object statManagerLockObj = new object();
        private UserStatManager statManager;

        private List<UserStatsFrame> pastStatsFrameList = new List<UserStatsFrame>();
        private UserStatsFrame currentStatsFrame;
        private bool statsPending;
        private object statsLockObj = new object();

        public string Name
        {
            get { return name; }
        }
        public StatAccountType Type
        {
            get { return type; }
        }
        public bool StatsPending
        {
            get { return statsPending; }
        }
        /// <summary>
        /// The manager is created on first use under double-checked locking, so at most one is
        /// built per item.
        /// </summary>
        public UserStatManager StatManager
        {
            get
            {
                if (statManager == null)
                {
                    lock (statManagerLockObj)
                    {
                        if (statManager == null)
                        {
                            statManager = new UserStatManager(statFolderPath);
                        }
                    }
                }
                return statManager;
            }
        }

        public UserStatItem(string name, string domainStatFolderPath, StatAccountType type)
        {
            this.name = name.Trim();
            // The stat folder is the trimmed account name placed under the domain's stat folder.
            this.statFolderPath = Path.Combine(domainStatFolderPath, this.name);
            this.type = type;

            DateTime localNow = DateTime.UtcNow;
            // The frame is dated in UTC, not local time, by year, month and the slot that
            // CalculateSlotOffset derives from day, hour and minute.
            int slot = UserStatManager.CalculateSlotOffset(localNow.Day, localNow.Hour, localNow.Minute);
            currentStatsFrame = new UserStatsFrame(localNow.Year, localNow.Month, slot);
        }

        public void AddStat(UserStatType type, int addAmount)
        {
            lock (statsLockObj)
            {
                HandleFrameTransition();
                currentStatsFrame.AddStat(type, addAmount);
                statsPending = true;
            }
        }

        private void HandleFrameTransition()
        {
            DateTime localNow = DateTime.UtcNow;
            int currentYear = localNow.Year;
            int currentMonth = localNow.Month;
            int slot = UserStatManager.CalculateSlotOffset(localNow.Day, localNow.Hour, localNow.Minute);

            if (currentStatsFrame.slot != slot || currentStatsFrame.month != currentMonth || currentStatsFrame.year != currentYear)
            {
                // A frame that received no stats is dropped rather than queued.
                if (currentStatsFrame.hasStats)
                {
                    pastStatsFrameList.Add(currentStatsFrame);
                }
                currentStatsFrame = new UserStatsFrame(currentYear, currentMonth, slot);
            }
        }
        public void WriteStats()
        {
            // Checked without the lock as a quick exit; a stat added at the same moment is picked
            // up by the next call.
            if (!statsPending)
            {
                return;
            }

            lock (statsLockObj)
            {
                // The current frame is queued as well, so stats from the slot still in progress
                // are included in the write.
                if (currentStatsFrame.hasStats)
                {
                    pastStatsFrameList.Add(currentStatsFrame);
                }

                StatManager.WriteStats(pastStatsFrameList);

                pastStatsFrameList.Clear();
                statsPending = false;
            }
        }

        public string GetHashKey()
        {
            return name.ToLowerInvariant();
        }

        /// <summary>
        /// Trims the argument, so " Admin " here and the instance key of an item named Admin both
        /// give "admin".
        /// </summary>
        public static string GetHashKey(string userName)
        {
            return userName.Trim().ToLowerInvariant();
        }
    }
}
