/*
 * Registers a multi-instance Windows performance counter category for the mail server and writes
 * values to its counters. One table of counter names and types defines the category. The first
 * write through any public method runs a one-time setup: it creates the category, or deletes and
 * recreates it when any counter in the table is missing. Each write then opens a new writable
 * PerformanceCounter on the instance "MailService", changes its value and disposes it. Every
 * public method catches and drops its own exceptions, so counter trouble never reaches the caller.
 */
using System;
using System.Diagnostics;
using System.IO;

using EvbeDex.ZallaLio.Utilities;

namespace EvbeDex.ZallaLio.Utilities
{
    /// <summary>
    /// Holds only static members; the private constructor below keeps it from being instantiated.
    /// </summary>
    public class PerfCounterHelper
    {
        /// <summary>
        /// Setup and every write read this name when they run, so changing it after setup makes
        /// later writes open a category that Setup never checked.
        /// </summary>
        public static string CategoryName = "ZallaLio";

        #region Definitions

        #region Counters

        #region Computer Counters
        /// <summary>
        /// These name constants are the keys callers pass to the write methods. The counters in
        /// this group are NumberOfItems gauges (Handles is 64-bit): SetCounter replaces their
        /// value, and Increment/Decrement move it.
        /// </summary>
        public const string COUNTER_SmtpSessions = "SMTP Sessions";
        public const string COUNTER_PopSessions = "POP Sessions";
        public const string COUNTER_ImapSessions = "IMAP Sessions";
        public const string COUNTER_CPU = "CPU";
        public const string COUNTER_Memory = "Memory";
        public const string COUNTER_NonPagedMemory = "Nonpaged Memory";
        public const string COUNTER_Handles = "Handles";
        public const string COUNTER_ProcessThreads = "ZallaLio Process Threads";
        public const string COUNTER_ActiveConnections = "Total Active Tcp Connections";
        public const string COUNTER_SpoolCount = "Messages In Spool";
        #endregion

        #region Smtp Incoming Counters
        public const string COUNTER_SmtpInActiveConnections = "SMTP In Active Sessions";
        /// <summary>
        /// Bandwidth counters are RateOfCountsPerSecond32, so the amount passed to
        /// IncrementCounter(name, num) is shown per second rather than as a total.
        /// </summary>
        public const string COUNTER_SmtpInBandwidth = "SMTP In Bandwidth";
        #endregion

        #region Imap Counters
        public const string COUNTER_ImapActiveConnections = "IMAP Active Sessions";
        public const string COUNTER_ImapBandwidth = "IMAP In Bandwidth";
        #endregion
        #region Pop Counters
        public const string COUNTER_PopActiveConnections = "POP Active Sessions";
        public const string COUNTER_PopBandwidth = "POP In Bandwidth";
        #endregion

        #region Smtp Outgoing Counters
        public const string COUNTER_SmtpOutActiveConnections = "SMTP Out Active Sessions";
        public const string COUNTER_SmtpOutBandwidth = "SMTP Out Bandwidth";
        #endregion

        #region Filter Counters
        public const string COUNTER_SpamAssassinActiveConnections = "SpamAssassin Active Connections";
        public const string COUNTER_ClamAvActiveConnections = "ClamAV Active Connections";
        #endregion

        #region Service Counters
        /// <summary>
        /// Every counter in this group is a RateOfCountsPerSecond32. Each IncrementCounter adds
        /// one, and the displayed value is the rise between two samples divided by the seconds
        /// between them. For example, 30 increments over a 10-second interval show as 3.
        /// </summary>
        public const string COUNTER_NewIncomingTcpConnections = "New Incoming TCP Connections";
        public const string COUNTER_IncomingMessages = "Incoming Messages";
        public const string COUNTER_OutgoingMessages = "Outgoing Messages";
        public const string COUNTER_SmtpInNewConnections = "SMTP In New Connections";
        public const string COUNTER_SmtpInBlockedConnections = "SMTP In Blocked Connections";
        public const string COUNTER_SmtpInBadCommands = "SMTP In Bad Commands";
        public const string COUNTER_SmtpInTerminations = "SMTP In Terminated Connections";

        public const string COUNTER_SmtpOutFailedConnections = "SMTP Out Failed Connections";
        public const string COUNTER_SmtpOutNewConnections = "SMTP Out New Connections";
        public const string COUNTER_SmtpOutTerminations = "SMTP Out Terminated Connections";

        public const string COUNTER_ImapNewConnections = "IMAP New Connections";
        public const string COUNTER_ImapBlockedConnections = "IMAP Blocked Connections";
        public const string COUNTER_ImapBadCommands = "IMAP Bad Commands";
        public const string COUNTER_ImapTerminations = "IMAP Terminations";

        public const string COUNTER_PopNewConnections = "POP New Connections";
        public const string COUNTER_PopBlockedConnections = "POP Blocked Connections";
        public const string COUNTER_PopBadCommands = "POP Bad Commands";
        public const string COUNTER_PopTerminations = "POP Terminated Connections";

        public const string COUNTER_SpamAssassinNewConnections = "SpamAssassin New Connections";
        public const string COUNTER_SpamAssassinFailedConnections = "SpamAssassin Failed Connections";

        public const string COUNTER_ClamAvNewConnections = "ClamAV New Connections";
        public const string COUNTER_ClamAvFailedConnections = "ClamAV Failed Connections";

        public const string COUNTER_SpamIncomingLow = "Spam Low Messages";
        public const string COUNTER_SpamIncomingMedium = "Spam Medium Messages";
        public const string COUNTER_SpamIncomingHigh = "Spam High Messages";
        public const string COUNTER_SpamIncomingTotal = "Total Spam Messages";
        public const string COUNTER_SpamOutgoing = "Outgoing Spam Messages Blocked";

        public const string COUNTER_GreyListingBlockedConnections = "GreyListing Blocked Connections";
        public const string COUNTER_GreyListingAllowedConnections = "GreyListing Allowed Connections";
        public const string COUNTER_GreyListingTotalConnections = "GreyListing Total Connections";

        public const string COUNTER_VirusCount = "Virus Count";
        public const string COUNTER_DosViolations = "DOS Violations";
        public const string COUNTER_HarvestingViolations = "Email Harvesting Violations";
        public const string COUNTER_InternalSpammerViolations = "Internal Spammer Violations";

        public const string COUNTER_BlackListedConnections = "Connections From BlackListed IP addresses";
        public const string COUNTER_WhiteListedConnections = "Connections From WhiteListed IP addresses";
        #endregion

        #endregion

        #region Counter Collection

        /// <summary>
        /// This is the single definition of the category. Setup uses it both to check an existing
        /// category and to build a new one, and ResetAllCounters walks it. A name constant that is
        /// not listed here has no counter, so writes to it fail and are silently ignored. Adding an
        /// entry makes the next Setup on a machine with the older category delete and rebuild it.
        /// </summary>
        public static CounterCreationData[] Counters = new CounterCreationData[] {
            #region Computer Counters
            new CounterCreationData( COUNTER_SmtpSessions, "", PerformanceCounterType.NumberOfItems32 ),
            new CounterCreationData( COUNTER_PopSessions, "", PerformanceCounterType.NumberOfItems32 ),
            new CounterCreationData( COUNTER_ImapSessions, "", PerformanceCounterType.NumberOfItems32 ),
            new CounterCreationData( COUNTER_CPU, "", PerformanceCounterType.NumberOfItems32 ),
            new CounterCreationData( COUNTER_Memory, "", PerformanceCounterType.NumberOfItems32 ),
            new CounterCreationData( COUNTER_Handles, "", PerformanceCounterType.NumberOfItems64 ),
            new CounterCreationData( COUNTER_NonPagedMemory, "", PerformanceCounterType.NumberOfItems32 ),
            new CounterCreationData( COUNTER_ProcessThreads, "", PerformanceCounterType.NumberOfItems32 ),
            new CounterCreationData( COUNTER_ActiveConnections, "", PerformanceCounterType.NumberOfItems32 ),
            new CounterCreationData( COUNTER_SpoolCount, "", PerformanceCounterType.NumberOfItems32 ),
            #endregion
            #region Smtp Incoming Counters
            new CounterCreationData( COUNTER_SmtpInActiveConnections, "", PerformanceCounterType.NumberOfItems32 ),
            new CounterCreationData( COUNTER_SmtpInBandwidth, "", PerformanceCounterType.RateOfCountsPerSecond32 ),
            #endregion
            #region Imap Counters
            new CounterCreationData( COUNTER_ImapActiveConnections, "", PerformanceCounterType.NumberOfItems32 ),
            new CounterCreationData( COUNTER_ImapBandwidth, "", PerformanceCounterType.RateOfCountsPerSecond32 ),
            #endregion
            #region Pop Counters
            new CounterCreationData( COUNTER_PopActiveConnections, "", PerformanceCounterType.NumberOfItems32 ),
            new CounterCreationData( COUNTER_PopBandwidth, "", PerformanceCounterType.RateOfCountsPerSecond32 ),
            #endregion
            #region Smtp Outgoing Counters
            new CounterCreationData( COUNTER_SmtpOutActiveConnections, "", PerformanceCounterType.NumberOfItems32 ),
            new CounterCreationData( COUNTER_SmtpOutBandwidth, "", PerformanceCounterType.RateOfCountsPerSecond32 ),
            #endregion
            #region Filter Counters
            new CounterCreationData( COUNTER_SpamAssassinActiveConnections, "", PerformanceCounterType.NumberOfItems32 ),
            new CounterCreationData( COUNTER_ClamAvActiveConnections, "", PerformanceCounterType.NumberOfItems32 ),
            #endregion
            #region Service Counters
            new CounterCreationData( COUNTER_NewIncomingTcpConnections, "", PerformanceCounterType.RateOfCountsPerSecond32 ),
            new CounterCreationData( COUNTER_IncomingMessages, "", PerformanceCounterType.RateOfCountsPerSecond32 ),
            new CounterCreationData( COUNTER_OutgoingMessages, "", PerformanceCounterType.RateOfCountsPerSecond32 ),
            
            new CounterCreationData( COUNTER_SmtpInNewConnections, "", PerformanceCounterType.RateOfCountsPerSecond32 ),
            new CounterCreationData( COUNTER_SmtpInBlockedConnections, "", PerformanceCounterType.RateOfCountsPerSecond32 ),
            new CounterCreationData( COUNTER_SmtpInBadCommands, "", PerformanceCounterType.RateOfCountsPerSecond32 ),
            new CounterCreationData( COUNTER_SmtpInTerminations, "", PerformanceCounterType.RateOfCountsPerSecond32 ),
            
            new CounterCreationData( COUNTER_SmtpOutFailedConnections, "", PerformanceCounterType.RateOfCountsPerSecond32 ),
            new CounterCreationData( COUNTER_SmtpOutNewConnections, "", PerformanceCounterType.RateOfCountsPerSecond32 ),
            new CounterCreationData( COUNTER_SmtpOutTerminations, "", PerformanceCounterType.RateOfCountsPerSecond32 ),
            
            new CounterCreationData( COUNTER_ImapNewConnections, "", PerformanceCounterType.RateOfCountsPerSecond32 ),
            new CounterCreationData( COUNTER_ImapBlockedConnections, "", PerformanceCounterType.RateOfCountsPerSecond32 ),
            new CounterCreationData( COUNTER_ImapBadCommands, "", PerformanceCounterType.RateOfCountsPerSecond32 ),
            new CounterCreationData( COUNTER_ImapTerminations, "", PerformanceCounterType.RateOfCountsPerSecond32 ),
            
            new CounterCreationData( COUNTER_PopNewConnections, "", PerformanceCounterType.RateOfCountsPerSecond32 ),
            new CounterCreationData( COUNTER_PopBlockedConnections, "", PerformanceCounterType.RateOfCountsPerSecond32 ),
            new CounterCreationData( COUNTER_PopBadCommands, "", PerformanceCounterType.RateOfCountsPerSecond32 ),
            new CounterCreationData( COUNTER_PopTerminations, "", PerformanceCounterType.RateOfCountsPerSecond32 ),
            
            new CounterCreationData( COUNTER_SpamAssassinNewConnections, "", PerformanceCounterType.RateOfCountsPerSecond32 ),
            new CounterCreationData( COUNTER_SpamAssassinFailedConnections, "", PerformanceCounterType.RateOfCountsPerSecond32 ),
            
            new CounterCreationData( COUNTER_ClamAvNewConnections, "", PerformanceCounterType.RateOfCountsPerSecond32 ),
            new CounterCreationData( COUNTER_ClamAvFailedConnections, "", PerformanceCounterType.RateOfCountsPerSecond32 ),
            
            new CounterCreationData( COUNTER_SpamIncomingLow, "", PerformanceCounterType.RateOfCountsPerSecond32 ),
            new CounterCreationData( COUNTER_SpamIncomingMedium, "", PerformanceCounterType.RateOfCountsPerSecond32 ),
            new CounterCreationData( COUNTER_SpamIncomingHigh, "", PerformanceCounterType.RateOfCountsPerSecond32 ),
            new CounterCreationData( COUNTER_SpamIncomingTotal, "", PerformanceCounterType.RateOfCountsPerSecond32 ),
            new CounterCreationData( COUNTER_SpamOutgoing, "", PerformanceCounterType.RateOfCountsPerSecond32 ),
            
            new CounterCreationData( COUNTER_GreyListingBlockedConnections, "", PerformanceCounterType.RateOfCountsPerSecond32 ),
            new CounterCreationData( COUNTER_GreyListingAllowedConnections, "", PerformanceCounterType.RateOfCountsPerSecond32 ),
            new CounterCreationData( COUNTER_GreyListingTotalConnections, "", PerformanceCounterType.RateOfCountsPerSecond32 ),
            
            new CounterCreationData( COUNTER_VirusCount, "", PerformanceCounterType.RateOfCountsPerSecond32 ),
            new CounterCreationData( COUNTER_DosViolations, "", PerformanceCounterType.RateOfCountsPerSecond32 ),
            new CounterCreationData( COUNTER_HarvestingViolations, "", PerformanceCounterType.RateOfCountsPerSecond32 ),
            new CounterCreationData( COUNTER_InternalSpammerViolations, "", PerformanceCounterType.RateOfCountsPerSecond32 ),
            
            new CounterCreationData( COUNTER_BlackListedConnections, "", PerformanceCounterType.RateOfCountsPerSecond32 ),
            new CounterCreationData( COUNTER_WhiteListedConnections, "", PerformanceCounterType.RateOfCountsPerSecond32 )
            #endregion
        };

        #endregion

        #endregion

        /// <summary>
        /// Writers read this without the lock as a fast path, and Setup checks it again under the
        /// lock, so two threads making their first write at the same time still run setup only
        /// once.
        /// </summary>
        private static bool IsSetup = false;
        /// <summary>
        /// Lock object that serializes Setup.
        /// </summary>
        static object SetupLocker = "SetupLocker";

        private PerfCounterHelper()
        {
        }

        // the first time anyone attempts to do anything with the counters, we set up the category
        private static void Setup()
        {
            lock (SetupLocker)
            {
                // Rechecked inside the lock because another thread may have finished setup while
                // this one waited.
                if (IsSetup == true) return;

                // check whether the category exists and holds every counter
                bool counterCategoryExists = PerformanceCounterCategory.Exists(CategoryName);

                // An existing category is kept only if every counter in the table is present.
                // Counters present in the category but absent from the table do not cause a
                // rebuild.
                if (counterCategoryExists)
                {
                    foreach (CounterCreationData counter in Counters)
                    {
                        if (!PerformanceCounterCategory.CounterExists(counter.CounterName, CategoryName))
                        {
                            // An existing category cannot gain counters, so it is removed and
                            // rebuilt below from the full table. Values held in the old counters
                            // are lost.
                            PerformanceCounterCategory.Delete(CategoryName);
                            counterCategoryExists = false;
                            break;
                        }
                    }
                }

                if (!counterCategoryExists)
                {
                    // ok we don't have ZallaLio Custom Counter Category so we need to create it.
                    CounterCreationDataCollection counters = new CounterCreationDataCollection();
                    // The array is copied into a CounterCreationDataCollection because
                    // PerformanceCounterCategory.Create takes that type.
                    foreach (CounterCreationData counter in Counters)
                    {
                        counters.Add(counter);
                    }
                    // MultiInstance is needed because every writer opens its counter under the
                    // instance name "MailService".
                    PerformanceCounterCategory.Create(CategoryName, "", PerformanceCounterCategoryType.MultiInstance, counters);
                }

                // This line is reached only when no call above threw. If setup fails (for example,
                // without rights to create categories), IsSetup stays false and the next write
                // tries setup again.
                IsSetup = true;
            }
        }

        public static void SetCounter(string name, int newValue)
        {
            try
            {
                // Initialize  Counters
                if (!IsSetup)
                    Setup();
                // readOnly is false so the value can be written. The "MailService" instance comes
                // into being on its first write.
                using (PerformanceCounter counter = new PerformanceCounter(CategoryName, name, "MailService", false))
                {
                    // RawValue replaces the current value outright instead of adding to it.
                    counter.RawValue = newValue;
                }
            }
            catch (Exception ex)
            {
                ex.Message.ToString();
            }
        }

        /// <summary>
        /// Adds one through the overload below, which already catches its own exceptions.
        /// </summary>
        public static void IncrementCounter(string name)
        {
            try
            {
                IncrementCounter(name, 1);
            }
            catch { }
        }

        /// <summary>
        /// Subtracts one through the overload below.
        /// </summary>
        public static void DecrementCounter(string name)
        {
            try
            {
                DecrementCounter(name, 1);
            }
            catch { }
        }

        public static void IncrementCounter(string name, int num)
        {
            try
            {
                if (!IsSetup) Setup();

                using (PerformanceCounter counter = new PerformanceCounter(CategoryName, name, "MailService", false))
                {
                    // IncrementBy adds num in a single call, so IncrementCounter(name, 5) on a
                    // rate counter counts like five separate increments.
                    counter.IncrementBy(num);
                }
            }
            catch { }
        }

        public static void DecrementCounter(string name, int num)
        {
            try
            {
                if (!IsSetup) Setup();

                using (PerformanceCounter counter = new PerformanceCounter(CategoryName, name, "MailService", false))
                {
                    // Decrementing is an IncrementBy with the sign flipped: num 3 becomes
                    // IncrementBy(-3), and a negative num raises the value.
                    counter.IncrementBy(-1 * num);
                } 
            }
            catch { }
        }

        /// <summary>
        /// Sets the named counter's raw value to zero through SetCounter, with the same setup and
        /// error handling.
        /// </summary>
        public static void ResetCounter(string name)
        {
            SetCounter(name, 0);
        }

        /// <summary>
        /// Zeroes each table counter with its own SetCounter call, so a failure on one counter does
        /// not stop the others.
        /// </summary>
        public static void ResetAllCounters()
        {
            foreach (CounterCreationData ccd in Counters)
                SetCounter(ccd.CounterName, 0);
        }
    }
}
