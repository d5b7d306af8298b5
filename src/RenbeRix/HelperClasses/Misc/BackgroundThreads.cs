using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Timers;
using EvbeDex.Common.ExtensionMethods;
using EvbeDex.Common.IO.Logging;
using EvbeDex.Web;
using EvbeDex.ZallaLio.Remoting;
using RenbeRix.HelperClasses.FileStorage;
using RenbeRix.HelperClasses.Users;
using ZallaLio.RemoteInterface.DataClasses;

namespace RenbeRix.HelperClasses.Misc
{
    /// <summary>
    /// The web interface's background jobs, each the Elapsed handler of a timer that
    /// Global.CreateBackgroundThreads starts. A job never throws into its timer.
    /// </summary>
    public static class BackgroundThreads
    {
        /// <summary>
        /// How long the toast notifications fetched from the service are offered to the pages.
        /// </summary>
        private static readonly TimeSpan ToastLifetime = TimeSpan.FromMinutes(2);
        private static readonly object toastsLock = new object();
        private static List<ToastNotification> toasts = new List<ToastNotification>();

        private static string AppDataPath(string folder)
        {
            return Path.Combine(WebPath.PhysicalAppPath, "App_Data", folder);
        }

        /// <summary>
        /// Deletes files left in App_Data/Temp (report output, uploads) that are older than a day.
        /// </summary>
        public static void StrayFileDeletionTimer_Elapsed(object sender, ElapsedEventArgs e)
        {
            try
            {
                string temp = AppDataPath("Temp");
                if (!Directory.Exists(temp))
                    return;
                foreach (string file in Directory.GetFiles(temp, "*", SearchOption.AllDirectories))
                {
                    try
                    {
                        if (File.GetLastWriteTimeUtc(file) < DateTime.UtcNow.AddDays(-1))
                            File.Delete(file);
                    }
                    catch { }
                }
            }
            catch (Exception ex) { Utility.LogError(ex, "StrayFileDeletionTimer"); }
        }

        /// <summary>
        /// Empties the RSS cache (which never expires by itself) so that feeds are opened anew.
        /// Feeds are not downloaded: the program makes no connection beyond this machine, so
        /// whatever puts a feed's file under App_Data/RSS refreshes it.
        /// </summary>
        public static void RSSTimer_Elapsed(object sender, ElapsedEventArgs e)
        {
            try
            {
                UserCache.ClearRSSCache();
            }
            catch (Exception ex) { Utility.LogError(ex, "RSSTimer"); }
        }

        /// <summary>
        /// Tells the service how many sessions the web interface has.
        /// </summary>
        public static void WebStatsTimer_Elapsed(object sender, ElapsedEventArgs e)
        {
            try
            {
                RemoteServers.UpdateWebStatistics(new WebStatistics { onlineUsers = Global.UsersInWebMail });
            }
            catch { }
        }

        /// <summary>
        /// Drops the toast notifications that have been offered for their lifetime.
        /// </summary>
        public static void EventsTimer_Elapsed(object sender, ElapsedEventArgs e)
        {
            using (toastsLock.FullLock())
                toasts = toasts.Where(t => t.Time > DateTime.UtcNow - ToastLifetime).ToList();
        }

        /// <summary>
        /// Fetches the toast notifications the service's events have raised since the last call.
        /// </summary>
        public static void ToastsTimer_Elapsed(object sender, ElapsedEventArgs e)
        {
            try
            {
                List<ToastNotification> fetched = RemoteWrapper.GetToastNotifications(new UserData { SessionStr = RemoteWrapper.bypassStr });
                if (fetched == null || fetched.Count == 0)
                    return;
                using (toastsLock.FullLock())
                    toasts = toasts.Concat(fetched).ToList();
            }
            catch { }
        }

        /// <summary>
        /// The toast notifications on offer; svcRealTimeService picks each owner's new ones.
        /// </summary>
        public static List<ToastNotification> GetToastNotifications()
        {
            using (toastsLock.FullLock())
                return new List<ToastNotification>(toasts);
        }

        /// <summary>
        /// Forgets the upload tokens handed out more than an hour ago.
        /// </summary>
        public static void UploadTokenCleanerTimer_Elapsed(object sender, ElapsedEventArgs e)
        {
            try
            {
                FileStorageAuthorizer.CleanOldAuthorizations(TimeSpan.FromHours(1));
            }
            catch (Exception ex) { Utility.LogError(ex, "UploadTokenCleanerTimer"); }
        }

        /// <summary>
        /// Turns lock and remoting tracking on or off as the App_Data/EnableLockLogging.txt and
        /// EnableRemotingLogging.txt files come and go.
        /// </summary>
        public static void LoggingTimer_Elapsed(object sender, ElapsedEventArgs e)
        {
            try
            {
                LockTracker.Enabled = File.Exists(Path.Combine(WebPath.PhysicalAppPath, "App_Data", "EnableLockLogging.txt"));
                RemotingTracker.Enabled = File.Exists(Path.Combine(WebPath.PhysicalAppPath, "App_Data", "EnableRemotingLogging.txt"));
            }
            catch { }
        }
    }
}
