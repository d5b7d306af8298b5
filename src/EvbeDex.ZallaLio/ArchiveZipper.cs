/*
 * Starts a worker thread that calls DoArchiveIndexing on the archive registered as "all" and then
 * on the archive for each per-domain archive rule, logging progress and any exception to the
 * optional debugLog. Run allows only one worker at a time, using the isRunning flag as a quick
 * check and the lock with a thread-alive check as the real guard. Each pass re-reads the size
 * cutoff from settings.
 */
using System;
using System.Threading;
using System.IO;
using System.Diagnostics;
using EvbeDex.Common;
using EvbeDex.Common.Types.Calendar;
using EvbeDex.ZallaLio.MailStore;
using EvbeDex.ZallaLio.MailStore.MessageArchive;

namespace EvbeDex.ZallaLio
{
	public class ArchiveZipper
	{
        private Thread runThread;
		public MailStore.Log debugLog;
        private long sizeCutoff;
        /// <summary>
        /// Written only by the worker thread and outside the lock, so it can briefly read false
        /// after Run has already started a thread.
        /// </summary>
        private bool isRunning;
        private object runZipperLockObj = new object();
        private MailStore.Mailman mailman;

        public bool IsRunning
        {
            get { return isRunning; }
        }

        /// <summary>
        /// Fetched on first use and cached for later passes.
        /// </summary>
        MailStore.Mailman Mailman
        {
            get
            {
                if (mailman == null)
                    mailman = MailStore.Mailman.Get();

                return mailman;
            }
        }

		public ArchiveZipper( int sizeCutoff )
		{
			this.sizeCutoff = sizeCutoff;
		}
        public ArchiveZipper(long sizeCutoff)
        {
            this.sizeCutoff = sizeCutoff;
        }

		public void Run()
		{
            if (isRunning)
                return;

            lock (runZipperLockObj)
            {
                if (runThread != null && runThread.IsAlive)
                    return;

                runThread = new Thread(DoArchiveZipping);
                // As a foreground thread, it keeps the process alive until the pass finishes.
                runThread.IsBackground = false;
                runThread.Start();
            }
		}

		private void DoArchiveZipping()
		{
			try
			{
				isRunning = true;

                EvbeDex.ZallaLio.MailStore.MessageArchive.MessageArchive default_ma = null;
				Log(string.Format("[{0}] Starting archive compression", DateTime.Now.ToShortTimeString()));

                // Overwrites the constructor value on every pass; for example, 50 MB becomes 50 *
                // 1024 * 1024 = 52,428,800 bytes.
                sizeCutoff = Mailman.settings.ArchiveSettings.archivedDataLimitInMB * 1024 * 1024;

                if(!Directory.Exists(Mailman.settings.PathSettings.archivePath))  
                {
                    Log(string.Format("Archive directory \"{0}\" does not exist", Mailman.settings.PathSettings.archivePath));
                }
                else if (MessageArchiveManager.TryGetArchive("all", out default_ma))
                {
                    default_ma.DoArchiveIndexing();
                }


                // Iterates over a copy of the array, so the loop does not see the settings array
                // being replaced or changed while it runs.
                global::ZallaLio.Config.MessageArchive.MessageArchiveRule[] rules = (global::ZallaLio.Config.MessageArchive.MessageArchiveRule[])Mailman.settings.ArchiveSettings.domainArchiveRules.Clone();

                EvbeDex.ZallaLio.MailStore.MessageArchive.MessageArchive archive;
                
                foreach(global::ZallaLio.Config.MessageArchive.MessageArchiveRule rule in rules)
                {
                    if(!Directory.Exists(rule.archivePath))
                    {
                        Log(string.Format("Archive directory \"{0}\" does not exist", rule.archivePath));
                        // A missing directory skips only this rule.
                        continue;
                    }

                    if(MessageArchiveManager.TryGetArchive(rule.domain, out archive))
                    {
                        archive.DoArchiveIndexing();
                    }
                }

                Log(string.Format("[{0}] Finished archive compression", DateTime.Now.ToShortTimeString()));
			}
			catch ( Exception ex )
			{
				// One exception ends the whole pass, so the remaining rules are not processed.
				Log(string.Format("1 {0}\r\n{1}", ex.Message, ex.StackTrace ) );
			}
            finally
            {
                // Cleared even after a failure, so a later Run can start again.
                isRunning = false;
            }
		}

		private void Log( string logText )
		{
			if (debugLog == null)
				return;
            debugLog.Add(logText);
		}
	}
}
