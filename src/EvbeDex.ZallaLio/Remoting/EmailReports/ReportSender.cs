/*
 * Delivers pending scheduled email reports on a background thread. StartReportDelivery does
 * nothing unless the mail store is enterprise, and refuses to start while the previous run's
 * thread is still alive. It stores the report manager for the worker. The worker cleans the
 * reporting temp directory, then fetches the pending reports and checks each against its domain's
 * settings. Each report is either processed or rescheduled, with a one-second pause after each.
 * Setting IsRunning to false ends the run after the current report.
 */
using System;
using System.IO;
using System.Threading;

using ZallaLio.Config.Logging;
using EvbeDex.Common;
using EvbeDex.LicensingEx;
using EvbeDex.ReportEngine;
using EvbeDex.ZallaLio.MailStore;

namespace EvbeDex.ZallaLio.Remoting.EmailReports
{
    /// <summary>
    /// Helper class to send any reports that are pending delivery
    /// </summary>
    public class ReportSender
    {
        private Thread runThread = null;
        private ScheduledReportManager reportManager = null;

        private EvbeDex.ZallaLio.MailStore.Log log;

        private bool isRunning = false;
        public EvbeDex.ZallaLio.MailStore.Log Log
        {
            get { return this.log; }
            set { this.log = value; }
        }

        /// <summary>
        /// The worker sets this true while a run is in progress and false when it ends. Setting it
        /// false from outside stops the loop after the report being handled.
        /// </summary>
        public bool IsRunning
        {
            get { return isRunning; }
            set { isRunning = value; }
        }

        private MailStore.Mailman _mailman = null;
        /// <summary>
        /// The Mailman is fetched on first use and cached for later calls.
        /// </summary>
        private MailStore.Mailman mailman
        {
            get
            {
                if (_mailman == null)
                    _mailman = MailStore.Mailman.Get();
                return _mailman;
            }
        }

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="logFilePath">Path of log file to use.</param>
        public ReportSender(string logFilePath)
        {
            log = new Log(logFilePath, -1000);

            // The static processor log is pointed at this sender's log, so the most recently
            // constructed sender decides where processing messages go.
            EmailReportProcessor.log = log;
        }

        /// <summary>
        /// Begins delivery of reports
        /// </summary>
        /// <param name="reportManager"></param>
        public void StartReportDelivery(ScheduledReportManager reportManager)
        {
            // Non-enterprise installations return here without logging anything.
            if (!mailman.IsEnterprise)
                return;

            if (log != null)
                log.Add("Starting report deliveries.", LogLevels.Detailed);

            // Only one run at a time: a thread that has finished is simply replaced by a new one.
            if (runThread != null)
            {
                if (runThread.IsAlive)
                {
                    if (log != null)
                        log.Add("Cannot start report deliveries.  Reports are still being processed from the previous run.", LogLevels.Detailed);
                    return;
                }
            }

            this.reportManager = reportManager;

            runThread = new Thread(DoReportDeliveries);
            // As a background thread it does not keep the process alive on shutdown.
            runThread.IsBackground = true;
            runThread.Start();
        }

        /// <summary>
        /// Deletes only top-level files in the engine's temp directory. A file that cannot be
        /// deleted is skipped, and any other error abandons the cleanup silently.
        /// </summary>
        private void CleanTempDirectory()
        {
            try
            {
                string tempDir = ReportingEngine.TemporaryDirectory;
                if (Directory.Exists(tempDir))
                {
                    string[] filesInDir = Directory.GetFiles(tempDir);
                    foreach (string file in filesInDir)
                    {
                        try
                        {
                            File.Delete(file);
                        }
                        catch
                        {
                        }
                    }
                }
            }
            catch { }
        }

        private void DoReportDeliveries()
        {
            isRunning = true;

            try
            {
                CleanTempDirectory();

                ScheduledEmailReport[] reportsToProcess = reportManager.GetReportsPendingDelivery();
                if (log != null)
                    log.Add(string.Format("Report deliveries started.  There are {0} email reports to process.", reportsToProcess.Length), LogLevels.Detailed);

                // Reports are handled one by one in the order the manager returned them.
                for (int i = 0; i < reportsToProcess.Length; i++)
                {
                    ScheduledEmailReport report = reportsToProcess[i];

                    if (log != null)
                    {
                        // An empty user address marks a system report, which is logged as
                        // belonging to the System Administrator.
                        string logMessage = String.Format("Processing email report for {0}.  Email Report ID = {1}.  Frequency = {2}.", ((report.userAddress.Length == 0) ? "System Administrator" : report.userAddress), report.idEmailReport, report.frequency);
                        log.Add(logMessage, LogLevels.Detailed);
                    }

                    try
                    {
                        string rejectionReason = "";
                        if (AllowReportToProcess(report, out rejectionReason))
                        {
                            EmailReportProcessor.Process(report, log);
                        }
                        else
                        {
                            //Don't let a report pile up in a queue because of whatever reason.  Just reschedule the report for the next frequency
                            reportManager.UpdateNextDeliveryPeriod(report.idEmailReport);

                            if (log != null)
                                log.Add(String.Format("Failed to process report.  Reason: {0}", rejectionReason), LogLevels.Detailed);
                        }
                    }
                    catch (Exception ex)
                    {
                        // An exception from one report is logged and the loop moves on. Such a
                        // report is not rescheduled here.
                        if (log != null)
                            log.Add(String.Format("Exception: {0}", ex.ToString()), LogLevels.Exception);
                    }

                    // The flag is checked after each report, so an outside stop request takes
                    // effect between reports.
                    if (!isRunning)
                        break;

                    // The pause also runs after the last report, before the final cleanup.
                    Thread.Sleep(1000);
                }
            }
            catch (Exception ex)
            {
                if (log != null)
                    log.Add(String.Format("Exception: {0}", ex.ToString()), LogLevels.Exception);
            }
            finally
            {
                isRunning = false;
            }

            // The temp directory is cleaned again after the finally block, so this also happens
            // when the run ended with an exception.
            CleanTempDirectory();
        }

        /// <summary>
        /// System reports, which have an empty user address, are always allowed. A user report is
        /// allowed only if its domain exists and has email reports enabled. When a report is
        /// allowed, rejectionReason is left empty.
        /// </summary>
        private bool AllowReportToProcess(ScheduledEmailReport reportToProcess, out string rejectionReason)
        {
            rejectionReason = "";

            if (reportToProcess.userAddress.Length > 0) //Not a system email report
            {
                // The domain is taken from the user's address and looked up through the Mailman.
                string domainName = EvbeDex.Common.Parser.StripDomain(reportToProcess.userAddress);

                //Make sure the user's domain has email reports enabled
                Domain userDomain = null;
                if (!mailman.GetDomain(domainName, out userDomain))
                {
                    rejectionReason = "Domain does not exist.";
                    return false;
                }
                if (!userDomain.settings.enableEmailReports)
                {
                    rejectionReason = "Email reports not enabled for the domain.";
                    return false;
                }
            }

            return true;
        }
    }
}
