/*
 * Runs the mail server's daily licensing routine. It loads the stored activation string into a
 * License and raises expiration events for the main license and each active add-on. It stops if
 * the license is expired, not activated, or revoked through a signed DNS TXT record. Otherwise it
 * waits a random delay, reports usage statistics to the activation service, waits again and tries
 * to reactivate. All state lives in the shared mailman settings, which the deactivation,
 * statistics and alert paths change and save, and each step of the routine catches its own
 * exceptions.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Threading;

using EvbeDex;
using EvbeDex.Common;
using EvbeDex.Standards;
using EvbeDex.DNS;
using EvbeDex.LicensingEx;
using EvbeDex.LicensingEx.Storage;
using EvbeDex.LicensingEx.Storage.ActivationDetails;
using ControlPanelDetection = EvbeDex.LicensingEx.ControlPanelDetection;

using EvbeDex.Events;
using EvbeDex.Common.Text;
using ZallaLio.Config.Logging;

namespace EvbeDex.ZallaLio {
    public class Activation {
        #region Members
        /// <summary>
        /// Starts true, so the first call to DailyActivationTasks only clears it and returns
        /// without doing any work; being public and static, any code can set it back.
        /// </summary>
        public static bool firstRun = true;

        /// <summary>
        /// Reads MailServer.mailman on every access instead of caching it, so every method here
        /// works on whatever instance the server holds at the time.
        /// </summary>
        public static MailStore.Mailman mailman {
            get { return MailServer.mailman; }
        }
        #endregion Members

        #region MailStore.Mailman methods
        /// <summary>
        /// Log the activation log item
        /// </summary>
        /// <param name="operationLog">Item to log</param>
        public static void ActivationLogger(string operationLog) {
            // Nothing is written when no activation log exists; entries are added at the Forced
            // level.
            if (mailman.activationLog != null)
                mailman.activationLog.Add(operationLog, LogLevels.Forced);
        }

        /// <summary>
        /// Daily activation tasks for updating and reactivation
        /// </summary>
        public static void DailyActivationTasks() {
            // The order matters. Expiration events fire before the validity checks, so notices
            // still go out on the run where a license lapses. Both deactivation paths return
            // early, so a cleared license never has statistics sent or reactivation attempted. Any
            // exception ends the run silently.
            try {
                if (firstRun) {
                    firstRun = false;
                    return;
                }

                Random rand = new Random();
                License license = new License( mailman.settings.Activation );

                FireExpirationEvent(license);

                if (CheckForInvalidLicense(license))
                    return;

                if (RevokeLicense())
                    return;

                // Random.Next(1500000) yields 0 to 1,499,999 ms, just under 25 minutes, and blocks
                // the calling thread. With the second wait the run can be held up to nearly 50
                // minutes.
                Thread.Sleep(rand.Next(1500000));

                SendDailyStats(license);

                Thread.Sleep(rand.Next(1500000));

                PerformReactivation();

            }
            catch {}
        }
        #endregion MailStore.Mailman methods

        #region Non-Listener methods

        /// <summary>
        /// Returns true after clearing a license that is expired or not activated. The current key
        /// is copied to oldLicenseKey before the key and the activation string are blanked and the
        /// settings saved. An exception returns false, so the daily routine carries on.
        /// </summary>
        private static bool CheckForInvalidLicense(License license) {
            // check license expiration
            try {
                if (license.IsExpired || !license.IsActivated) {
                    mailman.settings.Deactivate();
                    mailman.settings.ServerSettings.oldLicenseKey = mailman.settings.ServerSettings.licenseKey;
                    mailman.settings.ServerSettings.licenseKey = "";
                    mailman.settings.Activation = "";
                    mailman.settings.Save();
                    if (mailman.activationLog != null)
                        mailman.activationLog.Add("License deactivated due to license expiration on " + license.ExpirationDate, LogLevels.Forced);

                    return true;
                }
            }
            catch { ; }
            return false;
        }

        /// <summary>
        /// Builds a DNS name from the current license key and checks each returned TXT record
        /// against two signed messages. A WARN match only alerts the admin. A REVOKE match alerts,
        /// clears the license the same way CheckForInvalidLicense does, and returns true. No match,
        /// a failed lookup or any exception returns false.
        /// </summary>
        private static bool RevokeLicense() {
            try {
                string query = "LK" + mailman.settings.ServerSettings.licenseKey + ".LKRL.vendor.example";
                string[] responses = TXTLookup.Lookup(query);
                foreach (string response in responses)
                {
                    // A record that matches WARN is still tested for REVOKE, and later records are
                    // still scanned after a WARN match.
                    if (Encryption.Verify("WARN" + mailman.settings.ServerSettings.licenseKey, response))
                    {
                        AlertAdmin();
                    }
                    if (Encryption.Verify("REVOKE" + mailman.settings.ServerSettings.licenseKey, response))
                    {
                        AlertAdmin();

                        // deactivate
                        mailman.settings.Deactivate();
                        mailman.settings.ServerSettings.oldLicenseKey = mailman.settings.ServerSettings.licenseKey;
                        mailman.settings.ServerSettings.licenseKey = "";
                        mailman.settings.Activation = "";
                        mailman.settings.Save();
                        if (mailman.activationLog != null)
                            mailman.activationLog.Add("License deactivated due to revocation", LogLevels.Forced);

                        return true;
                    }
                }
            }
            catch { ; }

            return false;
        }

        /// <summary>
        /// Collects usage figures and posts them to the activation service, first through
        /// GetActivationUrl(true) and, if that result is false, once more through
        /// GetActivationUrl(false). Any reminders in a successful reply become popup alerts.
        /// </summary>
        private static void SendDailyStats(License license) {
            try {
                // detect control panel
                string whyLite = "";
                // The panel checks run in a fixed order and the first one detected sets the label,
                // so later checks are ignored. If none is detected, the label stays an empty
                // string.
                if (ControlPanelDetection.ControlPanelDetection.ControlPanelDetected)
                    whyLite = "cPanel";
                else if (ControlPanelDetection.ControlPanelDetection.DotNetPanelDetected)
                    whyLite = "DotNetPanel";
                else if (ControlPanelDetection.ControlPanelDetection.PleskIsSMB)
                    whyLite = "PleskSMB";
                else if (ControlPanelDetection.ControlPanelDetection.PleskDetected)
                    whyLite = "Plesk";

                MailLicenseStatisticsData stats = new MailLicenseStatisticsData
                {
                    activationString = mailman.settings.Activation,
                    domains = mailman.DomainsArr.Count,
                    isLiteVersion = mailman.settings.ServerSettings.functionality == EditionType.Lite || mailman.settings.ServerSettings.functionality == EditionType.Personal,
                    licenseKey = license.LicenseKey,
                    machineName = Environment.MachineName,
                    version = Assembly.GetExecutingAssembly().GetName().Version.ToString(3),
                    whyLite = whyLite,
                    users = mailman.UserCount,
                    activeSyncEnabled = mailman.settings.ActiveSyncEnabled,
                    activeSyncUsers = mailman.settings.ActiveSyncUserManager.EnabledUsers(),
                    commTouchEnabled = mailman.settings.CommtouchAntiSpamLicensed,
                    commTouchAvEnabled = mailman.settings.CommtouchAntiVirusLicensed
                };

                var result = DailyStats.SendMailLicenseStatistics(License.GetActivationUrl(true), stats);
                if (!result.Result)
                    result = DailyStats.SendMailLicenseStatistics(License.GetActivationUrl(false), stats);

                // Each reminder ID is recorded in usedReminderIds, so a reminder becomes a popup
                // only once. The popup time is still stamped and the settings saved whenever a
                // successful reply has any reminders, even if all of them were already used.
                if (result.Result && result.Reminders.Length > 0) {
                    foreach (EvbeDex.LicensingEx.ActivationService.SendDataReminder reminder in result.Reminders) {
                        if (!mailman.settings.EventSettings.usedReminderIds.Contains(reminder.ReminderID)) {
                            mailman.settings.EventSettings.popupAlerts.Add(new PopupAlertItem(reminder.subject, reminder.body, DateTime.UtcNow));
                            mailman.settings.EventSettings.usedReminderIds.Add(reminder.ReminderID);
                        }
                    }
                    mailman.settings.EventSettings.popupAlertTimeUTC = DateTime.UtcNow;
                    mailman.settings.Save();
                }
            }
            catch { ; }
        }

        /// <summary>
        /// Days left is the whole days to expiry, truncated toward zero, plus one. With expiry 2.6
        /// days ahead: (int)2.6 = 2, +1 = 3. With 0.4 days past: (int)-0.4 = 0, +1 = 1, so the
        /// event fires. With 1.5 days past: -1 + 1 = 0, and it still fires. With 2 days past: -2 +
        /// 1 = -1, and nothing fires. A year of 3000 or later counts as no expiry. The main license
        /// is measured against local time and the add-ons against UTC.
        /// </summary>
        private static void FireExpirationEvent(License license) {
            try {
                // License Expiration
                if (license.ExpirationDate.Year < 3000 && (int)license.ExpirationDate.Subtract(DateTime.Now).TotalDays + 1 >= 0) {
                    List<EventArgument> arguments = new List<EventArgument>() {
                        new EventArgumentInt("daysleft", (int)license.ExpirationDate.Subtract(DateTime.Now).TotalDays + 1),
                        new EventArgumentString("licensetype", license.LicensePurchaseType.ToString())
                    };
                    mailman.eventManager.FireEvent((int)EventIds.Expiration_License, arguments);
                }

                // AS Addon expiration
                AddOnDetails add = license.ActiveSyncAddon;
                // An add-on is checked only when it is present and active. An exception from
                // reading ExpiresUtc.Value ends the whole method, so any add-ons after it are not
                // checked.
                if (add != null && add.IsActive) {
                    if (add.ExpiresUtc.Value.Year < 3000 && (int)add.ExpiresUtc.Value.Subtract(DateTime.UtcNow).TotalDays + 1 >= 0) {
                        List<EventArgument> arguments = new List<EventArgument>() {
                            new EventArgumentInt("daysleft", (int)add.ExpiresUtc.Value.Subtract(DateTime.UtcNow).TotalDays +1 ),
                            new EventArgumentString("licensetype", add.LicenseType),
                            new EventArgumentString("licensefor", "ActiveSync")
                        };
                        mailman.eventManager.FireEvent((int)EventIds.Expiration_LicenseAddOn, arguments);
                    }
                }

                // Commtouch License expiration
                add = license.CommtouchAntiSpamAddon;
                // Applies the same rule as the ActiveSync add-on check, reusing the add variable
                // for the anti-spam add-on.
                if (add != null && add.IsActive) {
                    if (add.ExpiresUtc.Value.Year < 3000 && (int)add.ExpiresUtc.Value.Subtract(DateTime.UtcNow).TotalDays + 1 >= 0) {
                        List<EventArgument> arguments = new List<EventArgument>() {
                            new EventArgumentInt("daysleft", (int)add.ExpiresUtc.Value.Subtract(DateTime.UtcNow).TotalDays + 1 ),
                            new EventArgumentString("licensetype", add.LicenseType),
                            new EventArgumentString("licensefor", "Commtouch Premium Antispam")
                        };
                        mailman.eventManager.FireEvent((int)EventIds.Expiration_LicenseAddOn, arguments);
                    }
                }

                // Commtouch License expiration
                add = license.CommtouchAntiVirusAddon;
                // Applies the same rule again for the anti-virus add-on; it sends the same event
                // ID as the other add-ons, told apart only by the licensefor argument.
                if (add != null && add.IsActive) {
                    if (add.ExpiresUtc.Value.Year < 3000 && (int)add.ExpiresUtc.Value.Subtract(DateTime.UtcNow).TotalDays + 1 >= 0) {
                        List<EventArgument> arguments = new List<EventArgument>() {
                            new EventArgumentInt("daysleft", (int)add.ExpiresUtc.Value.Subtract(DateTime.UtcNow).TotalDays + 1 ),
                            new EventArgumentString("licensetype", add.LicenseType),
                            new EventArgumentString("licensefor", "Commtouch Zero-hour Antivirus")
                        };
                        mailman.eventManager.FireEvent((int)EventIds.Expiration_LicenseAddOn, arguments);
                    }
                }
            }
            catch { ; }

        }

        /// <summary>
        /// Does nothing when no activation string is stored. It makes up to three rounds, each
        /// trying GetActivationUrl(true) and then, on a null or false result,
        /// GetActivationUrl(false). The first success stores the key and the new encrypted
        /// activation key and saves; if every round fails, the settings are left unchanged.
        /// </summary>
        private static void PerformReactivation() {
            try {
                //Reactivate if online
                if (string.IsNullOrEmpty(mailman.settings.Activation))
                    return;

                License license = new License(mailman.settings.Activation);
                if (license.IsActivated) {
                    ActivationInputs inputs = new ActivationInputs()
                    {
                        AuthEmail = license.Details.EmailAddress,
                        AuthToken = license.Details.ReactivationToken,
                        LicenseKey = license.LicenseKey,
                        MasterProductName = "ZALLALIO",
                        ProductVersion = Assembly.GetExecutingAssembly().GetName().Version,
                        IsReactivation = true
                    };

                    // make 3 attempts to activate
                    for (int i = 0; i < 3; i++) {
                        var result = license.Activate(License.GetActivationUrl(true), inputs);
                        if (result == null || result.Result == false) {
                            // The second attempt starts from a License rebuilt from the stored
                            // string, not from the object the failed call used.
                            license = new License(mailman.settings.Activation);
                            result = license.Activate(License.GetActivationUrl(false), inputs);
                        }

                        if (result != null && result.Result == true) {
                            mailman.settings.ServerSettings.licenseKey = license.LicenseKey;
                            mailman.settings.Activation = license.EncryptedActivationKey;
                            mailman.settings.Save();
                            break;
                        }
                    }
                }
            }
            catch { ; }
        }

        /// <summary>
        /// Queues a popup alert built from global resource strings: the conflict subject, and the
        /// conflict message followed by the contact text. It then stamps the popup time and saves.
        /// Both the WARN and the REVOKE matches in RevokeLicense call it.
        /// </summary>
        private static void AlertAdmin() {
            try {
                string alert_Subject = ResourceManager.GetGlobalResourceString("@LicenseConflictSubject");
                string alert_Message = ResourceManager.GetGlobalResourceString("@LicenseConflictMessage");

                alert_Message += "\r\n\r\n" +
                    ResourceManager.GetGlobalResourceString("@ContactEvbeDex");

                MailServer.mailman.settings.EventSettings.popupAlerts.Add(new PopupAlertItem(
                    alert_Subject,
                    alert_Message,
                    DateTime.UtcNow ));

                MailServer.mailman.settings.EventSettings.popupAlertTimeUTC = DateTime.UtcNow;
                MailServer.mailman.settings.Save();
            }
            catch { ; }
        }
        #endregion Non-Listener methods
    }
}
