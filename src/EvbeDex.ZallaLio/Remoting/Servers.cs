/*
 * Exposes the mail server's administration operations to remote clients through a
 * MarshalByRefObject that implements IServers, mostly by forwarding to the static MailServer and
 * to Mail.mailman and its settings. Service control and status calls pass straight through.
 * License calls read and write the server settings and persist them with Save. Report calls
 * translate between the remote data classes and the MailStore.Stats classes in both directions
 * before storing and saving through SaveReports. Statistics calls pull sample arrays from
 * MailServer's stat sources and turn them into sums, averages and bucketed series, using the
 * ten-samples-per-minute rate built into GetAverage's arithmetic.
 */
namespace EvbeDex.ZallaLio.Remoting
{
    using System;
    using System.Collections;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.Diagnostics;
    using System.Net;

    using TcpServerLib;
    using EvbeDex.ZallaLio;
    using EvbeDex.ZallaLio.MailStore;
    using global::ZallaLio.Config;
    using EvbeDex.ZallaLio.MailStore.Stats;

    using EvbeDex.Common.TimeZone;
    using EvbeDex.LicensingEx;
    using EvbeDex.LicensingEx.Storage.ActivationDetails;
    using EvbeDex.ZallaLio.RelayServer;
    using License = EvbeDex.LicensingEx.License;
    using global::ZallaLio.RemoteInterface.DataClasses;
    using CustomReport = global::ZallaLio.RemoteInterface.DataClasses.CustomReport;
    using CustomReportItem = global::ZallaLio.RemoteInterface.DataClasses.CustomReportItem;
    using FavoriteReport = global::ZallaLio.RemoteInterface.DataClasses.FavoriteReport;
    using LoggedInUserInfo = global::ZallaLio.RemoteInterface.DataClasses.LoggedInUserInfo;
    using ServerType = global::ZallaLio.RemoteInterface.DataClasses.ServerType;
    using global::ZallaLio.Config.Exceptions;

    public partial class Servers : MarshalByRefObject, IServers
    {
        /// <summary>
        /// Forwards the process name and options to MailServer and returns the ticket string it
        /// produces. That same string is what GetTicketResults and AbortTickettedProcess take later
        /// to refer to this process.
        /// </summary>
        public string StartTickettedProcess(string processname, string options)
        {
            return MailServer.StartTickettedProcess(processname, options);
        }

        /// <summary>
        /// Fetches the result for a ticket from MailServer and can strip its body before returning
        /// it to the remote caller.
        /// </summary>
        public TicketResult GetTicketResults(string ticket, bool includeResultBody)
        {
            TicketResult result = MailServer.GetTicketResults(ticket);
            // When includeResultBody is false, the results text is replaced with an empty string
            // on the returned object. A caller can then poll status repeatedly without
            // transferring the body each time.
            if (!includeResultBody)
                result.results = "";
            return result;
        }

        /// <summary>
        /// Forwards the abort for the given ticket to MailServer; nothing about the ticket is
        /// checked here first.
        /// </summary>
        public void AbortTickettedProcess(string ticket)
        {
            MailServer.AbortTickettedProcess(ticket);
        }

        /// <summary>
        /// This and the following Is...Running methods each ask MailServer for the live state of
        /// one service on every call; no state is cached in this class.
        /// </summary>
        public bool IsSMTPRunning()
        {
            return MailServer.IsSMTPRunning();
        }

        public bool IsSpoolRunning()
        {
            return MailServer.IsSpoolRunning();
        }

        public bool IsPOPRunning()
        {
            return MailServer.IsPOPRunning();
        }

        public bool IsIMAPRunning()
        {
            return MailServer.IsIMAPRunning();
        }

        public bool IsIMAPRetrievalRunning()
        {
            // The remote name uses IMAPRetrieval while the MailServer call it forwards to is
            // spelled IsImapRetrievalRunning.
            return MailServer.IsImapRetrievalRunning();
        }

        public bool IsPopRetrievalRunning()
        {
            return MailServer.IsPopRetrievalRunning();
        }

        public bool LDAP_IsRunning()
        {
            return MailServer.LDAP_IsRunning();
        }

        /// <summary>
        /// This and the following Start/Stop methods each forward to the matching MailServer method
        /// and always pass the argument true.
        /// </summary>
        public void StartSMTPServer()
        {
            MailServer.StartSMTPServer(true);
        }

        public void StopSMTPServer()
        {
            MailServer.StopSMTPServer(true);
        }

        public void StartSpool()
        {
            // StartSpool and StopSpool map to MailServer's delivery server methods, not to methods
            // named for the spool.
            MailServer.StartDeliveryServer(true);
        }

        public void StopSpool()
        {
            MailServer.StopDeliveryServer(true);
        }

        public void StartPOPServer()
        {
            MailServer.StartPOPServer(true);
        }

        public void StopPOPServer()
        {
            MailServer.StopPOPServer(true);
        }

        public void StartIMAPServer()
        {
            MailServer.StartIMAPServer(true);
        }

        public void StopIMAPServer()
        {
            MailServer.StopIMAPServer(true);
        }

        public void StartIMAPRetrievalServer()
        {
            MailServer.StartIMAPRetrievalServer(true);
        }

        public void StopIMAPRetrievalServer()
        {
            MailServer.StopIMAPRetrievalServer(true);
        }

        public void StartPopRetrievalServer()
        {
            MailServer.StartPopRetrievalServer(true);
        }

        public void StopPopRetrievalServer()
        {
            MailServer.StopPopRetrievalServer(true);
        }

        public void LDAP_StartServer()
        {
            MailServer.LDAP_StartServer(true);
        }

        public void LDAP_StopServer()
        {
            MailServer.LDAP_StopServer(true);
        }

        /// <summary>
        /// Returns the LocalIpList array held in the mail settings as it stands, without filtering
        /// or copying here.
        /// </summary>
        public IPAddress[] GetIpList()
        {
            return Mail.mailman.settings.LocalIpList;
        }

        /// <summary>
        /// Assembles a LicenseData for the client from the stored activation, the server settings
        /// and each add-on's details.
        /// </summary>
        public LicenseData GetLicenseInfo()
        {
            // A single License is built from the stored activation string, and every add-on below
            // is read from this one instance, so all reported flags come from the same activation.
            License licenseInstance = new License(Mail.mailman.settings.Activation);

            // Each add-on may be null. The pattern repeated below maps null to false flags,
            // DateTime.MinValue expirations and zero counts, so callers never receive a null
            // add-on.
            AddOnDetails activeSyncDetails = licenseInstance.ActiveSyncAddon;
            AddOnDetails spamDetails = licenseInstance.CommtouchAntiSpamAddon;
            AddOnDetails virusDetails = licenseInstance.CommtouchAntiVirusAddon;

            LicenseData data = new LicenseData();
            // Settings must be cast to GlobalMailSettingsData to reach ServerSettings, where
            // edition, license keys and domain and user limits are kept.
            data.editionType = ((global::ZallaLio.Config.GlobalMailSettingsData)Mail.mailman.settings).ServerSettings.functionality;
            data.oldLicenseKey = ((global::ZallaLio.Config.GlobalMailSettingsData)Mail.mailman.settings).ServerSettings.oldLicenseKey;
            data.isActivated = Mail.mailman.IsActivated;
            data.canBeLite = Mail.mailman.settings.LiteVersionAvailable;
            // Beta is reported only when both isBeta and BetaVersion are true; either one alone
            // yields false.
            data.isBeta = Mail.mailman.settings.isBeta && Mail.mailman.settings.BetaVersion;
            data.betaExpiration = Mail.mailman.settings.BetaExpiration;

            // ActiveSync also reports a mailbox limit taken from MaxUsers, which becomes 0 when
            // the add-on is absent.
            data.ActiveSyncTrialAvailable = activeSyncDetails != null && activeSyncDetails.IsTrialAvailable;
            data.activeSyncEnabled = activeSyncDetails != null && activeSyncDetails.IsActive;
            // The expiration has three outcomes. An absent add-on gives DateTime.MinValue. A
            // present add-on with no ExpiresUtc gives DateTime.MaxValue. Otherwise the add-on's
            // own UTC expiry is used.
            data.activeSyncExpiration = activeSyncDetails == null ? DateTime.MinValue : (activeSyncDetails.ExpiresUtc ?? DateTime.MaxValue);
            data.activeSyncMailboxes = activeSyncDetails == null ? 0 : activeSyncDetails.MaxUsers;

            data.CommtouchAntiSpamTrialAvailable = spamDetails != null && spamDetails.IsTrialAvailable;
            data.CommtouchAntiSpamEnabled = spamDetails != null && spamDetails.IsActive;
            data.CommtouchAntiSpamExpiration = spamDetails == null ? DateTime.MinValue : (spamDetails.ExpiresUtc ?? DateTime.MaxValue);

            // MaxDomains and MaxUsers are read from the server settings, which SetLicenseKey can
            // overwrite, so they reflect the last key stored rather than the activation.
            data.MaxDomains = ((global::ZallaLio.Config.GlobalMailSettingsData)Mail.mailman.settings).ServerSettings.maxDomains;
            data.MaxUsers = ((global::ZallaLio.Config.GlobalMailSettingsData)Mail.mailman.settings).ServerSettings.maxUsers;
            data.CommtouchAntiVirusEnabled = virusDetails != null && virusDetails.IsActive;
            data.CommtouchAntiVirusExpiration = virusDetails == null ? DateTime.MinValue : (virusDetails.ExpiresUtc ?? DateTime.MaxValue);
            data.CommtouchAntiVirusTrialAvailable = virusDetails != null && virusDetails.IsTrialAvailable;

            // The MessageSniffer and Exchange Web Services add-ons follow the same null-to-default
            // mapping as the add-ons above.
            AddOnDetails snifferDetails = licenseInstance.MessageSnifferAddon;
            data.MessageSnifferAntiSpamTrialAvailable = snifferDetails != null && snifferDetails.IsTrialAvailable;
            data.MessageSnifferAntiSpamEnabled = snifferDetails != null && snifferDetails.IsActive;
            data.MessageSnifferAntiSpamExpiration = snifferDetails == null ? DateTime.MinValue : (snifferDetails.ExpiresUtc ?? DateTime.MaxValue);
            AddOnDetails ewsDetails = licenseInstance.ExchangeWebServicesAddon;
            data.exchangeWebServicesTrialAvailable = ewsDetails != null && ewsDetails.IsTrialAvailable;
            data.exchangeWebServicesEnabled = ewsDetails != null && ewsDetails.IsActive;
            data.exchangeWebServicesExpiration = ewsDetails == null ? DateTime.MinValue : (ewsDetails.ExpiresUtc ?? DateTime.MaxValue);

            return data;
        }

        /// <summary>
        /// Returns the raw activation string exactly as stored in settings.
        /// </summary>
        public string GetActivationString()
        {
            return Mail.mailman.settings.Activation;
        }

        /// <summary>
        /// Reads the license key from ServerSettings; SetLicenseKey writes the same field.
        /// </summary>
        public string GetLicenseKey()
        {
            return ((global::ZallaLio.Config.GlobalMailSettingsData)Mail.mailman.settings).ServerSettings.licenseKey;
        }

        /// <summary>
        /// Stores a new license key, may reset the domain and user limits, then persists settings.
        /// </summary>
        public void SetLicenseKey(string licenseKey)
        {
            ((global::ZallaLio.Config.GlobalMailSettingsData)Mail.mailman.settings).ServerSettings.licenseKey = licenseKey;
            // When the key equals either of the two fixed values compared here or is empty, the
            // limits are forced to one domain and ten users. Any other key leaves maxDomains and
            // maxUsers unchanged.
            if (licenseKey == "B443CF-1D8038-DB4408-9AB0DE-00A1A4-B3C63A" || licenseKey == "7F1AA3-60508A-8B4926-B57AC5-FC9434-FD2F63" || licenseKey == "")
            {
                ((global::ZallaLio.Config.GlobalMailSettingsData)Mail.mailman.settings).ServerSettings.maxDomains = 1;
                ((global::ZallaLio.Config.GlobalMailSettingsData)Mail.mailman.settings).ServerSettings.maxUsers = 10;
            }
            // Save persists the key and any changed limits together. Nothing is written to disk
            // before this point, so an exception earlier leaves the stored settings untouched.
            Mail.mailman.settings.Save();
        }

        /// <summary>
        /// Reports whether at least one process named decludeproc is running. It returns true for
        /// one or more such processes and false when none is found.
        /// </summary>
        public bool IsDecludeInstalled(string sessionStr)
        {
            Process[] processes = Process.GetProcessesByName("decludeproc");
            return processes.Length > 0;
        }

        /// <summary>
        /// Groups the current sessions of one server type by remote IP and SSL state and returns
        /// one entry per group with its session count.
        /// </summary>
        public ServerConnection[] GetConnectionInfoByIP(string sessionStr, ServerType serverType)
        {
            MailSessionInfo[] iplist;
            // Only Imap, Pop, Smtp and LDAP have connection lists. Any other ServerType throws
            // before any grouping happens.
            switch (serverType)
            {
                case ServerType.Imap:
                    iplist = MailServer.GetImapIpConnections();
                    break;
                case ServerType.Pop:
                    iplist = MailServer.GetPopIpConnections();
                    break;
                case ServerType.Smtp:
                    iplist = MailServer.GetSmtpIpConnections();
                    break;
                case ServerType.LDAP:
                    iplist = MailServer.GetLdapIpConnections();
                    break;
                default:
                    throw new Exception(string.Format("GetConnectionInfoByIP cannot be called for servers of type {0}.", serverType.ToString()));
            }

            Dictionary<string, ServerConnection> tempResults = new Dictionary<string, ServerConnection>();
            foreach (MailSessionInfo info in iplist)
            {
                string dicKey = info.connectedIP + info.isSSL.ToString();
                if (tempResults.ContainsKey(dicKey))
                {
                    // A repeated key only raises the count. Three plain sessions and one SSL
                    // session from the same IP end as two entries, with counts 3 and 1.
                    tempResults[dicKey].count += 1;
                }
                else
                {
                    tempResults[dicKey] = new ServerConnection();
                    tempResults[dicKey].connectedName = info.connectedIP;
                    tempResults[dicKey].count = 1;
                    tempResults[dicKey].isSSL = info.isSSL;
                    // The port is taken from the first session seen for the key. Later sessions in
                    // the same group on other ports do not change it.
                    tempResults[dicKey].port = info.port;
                }
            }
            List<ServerConnection> results = new List<ServerConnection>(tempResults.Values);
            // The list is ordered by ServerConnection's own comparison, which must be available
            // for Sort to succeed, before being returned as an array.
            results.Sort();
            return results.ToArray();
        }

        /// <summary>
        /// Stores a new activation key. This requires a license key to have been set first, and all
        /// services may be started afterwards.
        /// </summary>
        public void SetActivationKey(string activationKey)
        {
            // Precondition: an empty stored license key aborts with an exception before anything
            // is changed or saved.
            if (((global::ZallaLio.Config.GlobalMailSettingsData)Mail.mailman.settings).ServerSettings.licenseKey.Length == 0)
            {
                throw new Exception("License key has not been set.");
            }
            // The activation is assigned before the Commtouch setup, the save and the IsActivated
            // check, so all three run after the new value is in settings.
            Mail.mailman.settings.Activation = activationKey;

            // The Commtouch license setup runs before Save, so both the key and any changes the
            // setup makes to settings are persisted in a single Save.
            MailServer.SetupCommtouchLicense();

            Mail.mailman.settings.Save();

            // Only when the server reports itself activated after the change are all services
            // started, with the argument true. Otherwise the method returns without starting
            // anything.
            if (Mail.mailman.IsActivated)
                MailServer.StartAll(true);
        }

        /// <summary>
        /// Forwards the session id to MailServer to end that IMAP session; sessionStr is not
        /// consulted here.
        /// </summary>
        public void KillImapSession(string sessionStr, string sessionId)
        {
            MailServer.KillImapSession(sessionId);
        }

        /// <summary>
        /// Gets the IMAP logged-in users from MailServer and converts them to the remote data
        /// class.
        /// </summary>
        public LoggedInUserInfo[] GetImapLoggedInUsers(string sessionStr)
        {
            return ConvertLoggedInUserInfo(MailServer.GetImapLoggedInUsers());
        }

        /// <summary>
        /// Converts array of TcpServerLib.LoggedInUserInfo to a remote client array
        /// </summary>
        /// <param name="srcArr">The list to convert</param>
        /// <returns>A new array of remote LoggedInUserInfo objects</returns>
        private LoggedInUserInfo[] ConvertLoggedInUserInfo(TcpServerLib.LoggedInUserInfo[] srcArr)
        {
            // Converts element by element, keeping the source order; an empty source array gives
            // an empty result array.
            List<LoggedInUserInfo> results = new List<LoggedInUserInfo>();
            foreach (TcpServerLib.LoggedInUserInfo liui in srcArr)
            {
                results.Add(ConvertLoggedInUserInfo(liui));
            }
            return results.ToArray();
        }

        /// <summary>
        /// Converts TcpServerLib.LoggedInUserInfo to a remote client object
        /// </summary>
        /// <param name="srcLoginInfo">The server object</param>
        /// <returns>A new remote LoggedInUserInfo object</returns>
        private LoggedInUserInfo ConvertLoggedInUserInfo(TcpServerLib.LoggedInUserInfo srcLoginInfo)
        {
            // Copies the session id, email address, IP address and session start date into a new
            // remote object through its constructor; no other source fields are carried across.
            return new LoggedInUserInfo(srcLoginInfo.sessionId, srcLoginInfo.emailAddress, srcLoginInfo.ipAddress, srcLoginInfo.sessionStartDate);
        }

        /// <summary>
        /// Returns every stored favorite report converted to the remote class, in the order the
        /// store returns them.
        /// </summary>
        public FavoriteReport[] GetFavoriteReports(string sessionStr)
        {
            FavoriteReport[] results = new FavoriteReport[0];
            // The empty array assigned above is always replaced by this conversion's result.
            results = ConvertFavoriteReports(Mail.mailman.FavoriteReports.FavoriteReports);
            return results;
        }

        public FavoriteReport GetFavoriteReport(string sessionStr, string idReport)
        {
            // Each favorite report operation starts with this session check. An invalid session
            // throws SessionTimeOutException before the store is read or changed.
            if (!RemoteSecurity.IsSessionValid(sessionStr))
            {
                throw new SessionTimeOutException();
            }

            EvbeDex.ZallaLio.MailStore.Stats.FavoriteReport report = Mail.mailman.FavoriteReports.GetReport(idReport);
            // A missing id is reported as an exception naming the id, not as a null return to the
            // remote caller.
            if (report == null)
            {
                throw new Exception(string.Format("The favorite report with id \"{0}\" does not exist", idReport));
            }
            return ConvertFavoriteReport(report);
        }

        public void AddFavoriteReport(string sessionStr, FavoriteReport favoriteReport)
        {
            if (!RemoteSecurity.IsSessionValid(sessionStr))
            {
                throw new SessionTimeOutException();
            }

            // The remote object is converted to the store's class before being added. SaveReports
            // then persists the reports, so each change is written immediately.
            Mail.mailman.FavoriteReports.AddReport(ConvertFavoriteReport(favoriteReport));
            Mail.mailman.SaveReports();
        }

        public void UpdateFavoriteReport(string sessionStr, FavoriteReport favoriteReport)
        {
            if (!RemoteSecurity.IsSessionValid(sessionStr))
            {
                throw new SessionTimeOutException();
            }

            // The update passes a newly converted object; the store's UpdateFavoriteReport decides
            // which existing report it replaces.
            EvbeDex.ZallaLio.MailStore.Stats.FavoriteReport report = ConvertFavoriteReport(favoriteReport);
            Mail.mailman.FavoriteReports.UpdateFavoriteReport(report);
            Mail.mailman.SaveReports();
        }

        public void RemoveFavoriteReport(string sessionStr, string idReport)
        {
            if (!RemoteSecurity.IsSessionValid(sessionStr))
            {
                throw new SessionTimeOutException();
            }

            // Removal is delegated to the store by id, followed by SaveReports, in the same order
            // as add and update.
            Mail.mailman.FavoriteReports.RemoveReport(idReport);
            Mail.mailman.SaveReports();
        }

        /// <summary>
        /// Converts EvbeDex.ZallaLio.MailStore.Stats.FavoriteReport[] to remote client object FavoriteReport[]
        /// </summary>
        /// <param name="favoriteReports">The favorite reports to convert</param>
        /// <returns>The converted favorite reports</returns>
        private FavoriteReport[] ConvertFavoriteReports(EvbeDex.ZallaLio.MailStore.Stats.FavoriteReport[] favoriteReports)
        {
            // Converts each stored favorite report in turn, keeping the source order.
            List<FavoriteReport> reports = new List<FavoriteReport>();
            foreach (EvbeDex.ZallaLio.MailStore.Stats.FavoriteReport fr in favoriteReports)
            {
                reports.Add(ConvertFavoriteReport(fr));
            }
            return reports.ToArray();
        }

        /// <summary>
        /// Converts a EvbeDex.ZallaLio.MailStore.Stats.FavoriteReport to a remote client object FavoriteReport
        /// </summary>
        /// <param name="favoriteReport">The favorite report to convert</param>
        /// <returns>The converted favorite report</returns>
        private FavoriteReport ConvertFavoriteReport(EvbeDex.ZallaLio.MailStore.Stats.FavoriteReport favoriteReport)
        {
            // Copies eleven fields into a new remote object. This list and the reverse conversion
            // below must stay in step, or a field will be lost when a report goes out to the
            // client and back.
            return new FavoriteReport
            {
                id = favoriteReport.id,
                chartType = favoriteReport.chartType,
                chartValue1 = favoriteReport.chartValue1,
                chartValue2 = favoriteReport.chartValue2,
                defaultDateRange = favoriteReport.defaultDateRange,
                groupBy = favoriteReport.groupBy,
                idReport = favoriteReport.idReport,
                name = favoriteReport.name,
                rowsToShow = favoriteReport.rowsToShow,
                sortBy = favoriteReport.sortBy,
                sortOrder = favoriteReport.sortOrder
            };
        }

        /// <summary>
        /// Converts a remote client object FavoriteReport to a EvbeDex.ZallaLio.MailStore.Stats.FavoriteReport
        /// </summary>
        /// <param name="favoriteReport">The favorite report to convert</param>
        /// <returns>The converted favorite report</returns>
        private EvbeDex.ZallaLio.MailStore.Stats.FavoriteReport ConvertFavoriteReport(FavoriteReport favoriteReport)
        {
            // The reverse conversion creates a new store object with the same eleven fields, so
            // the stored report never shares an instance with the remoted one.
            return new EvbeDex.ZallaLio.MailStore.Stats.FavoriteReport
            {
                id = favoriteReport.id,
                chartType = favoriteReport.chartType,
                chartValue1 = favoriteReport.chartValue1,
                chartValue2 = favoriteReport.chartValue2,
                defaultDateRange = favoriteReport.defaultDateRange,
                groupBy = favoriteReport.groupBy,
                idReport = favoriteReport.idReport,
                name = favoriteReport.name,
                rowsToShow = favoriteReport.rowsToShow,
                sortBy = favoriteReport.sortBy,
                sortOrder = favoriteReport.sortOrder
            };
        }

        /// <summary>
        /// Returns all custom reports converted to the remote class, including their items.
        /// </summary>
        public CustomReport[] GetCustomReports(string sessionStr)
        {
            CustomReport[] results = new CustomReport[0];
            results = ConvertCustomReports(Mail.mailman.CustomReports.CustomReports);
            return results;
        }

        public CustomReport GetCustomReport(string sessionStr, string idReport)
        {
            // Looks the report up by id; a null result becomes an exception naming the id.
            EvbeDex.ZallaLio.MailStore.Stats.CustomReport report = Mail.mailman.CustomReports.GetReport(idReport);
            if (report == null)
            {
                throw new Exception(string.Format("The custom report with id \"{0}\" does not exist", idReport));
            }
            return ConvertCustomReport(report);
        }

        public void AddCustomReport(string sessionStr, CustomReport customReport)
        {
            // Converts the client's report and its items to the store's class, adds it and saves
            // all reports.
            Mail.mailman.CustomReports.AddReport(ConvertCustomReport(customReport));
            Mail.mailman.SaveReports();
        }

        public void UpdateCustomReport(string sessionStr, CustomReport customReport)
        {
            // Converts the report and its items first, then hands the result to the store's
            // update, followed by SaveReports.
            EvbeDex.ZallaLio.MailStore.Stats.CustomReport report = ConvertCustomReport(customReport);
            Mail.mailman.CustomReports.UpdateCustomReport(report);
            Mail.mailman.SaveReports();
        }

        public void RemoveCustomReport(string sessionStr, string idReport)
        {
            // Removes the report by id and then saves, in the same order as the other custom
            // report changes.
            Mail.mailman.CustomReports.RemoveReport(idReport);
            Mail.mailman.SaveReports();
        }

        /// <summary>
        /// Converts EvbeDex.ZallaLio.MailStore.Stats.CustomReport[] to remote client object CustomReport[]
        /// </summary>
        /// <param name="customReports">The custom reports to convert</param>
        /// <returns>The converted custom reports</returns>
        private CustomReport[] ConvertCustomReports(EvbeDex.ZallaLio.MailStore.Stats.CustomReport[] customReports)
        {
            // Converts each stored custom report in turn, keeping order.
            List<CustomReport> reports = new List<CustomReport>();
            foreach (EvbeDex.ZallaLio.MailStore.Stats.CustomReport cr in customReports)
            {
                reports.Add(ConvertCustomReport(cr));
            }
            return reports.ToArray();
        }

        /// <summary>
        /// Converts a EvbeDex.ZallaLio.MailStore.Stats.CustomReport to a remote client object CustomReport
        /// </summary>
        /// <param name="customReport">The custom report to convert</param>
        /// <returns>The converted custom report</returns>
        private CustomReport ConvertCustomReport(EvbeDex.ZallaLio.MailStore.Stats.CustomReport customReport)
        {
            // Copies id, default date range and name directly. The items are then converted one by
            // one into a new array, so the remote report holds no reference to store items.
            CustomReport report = new CustomReport();
            report.id = customReport.id;
            report.defaultDateRange = customReport.defaultDateRange;
            report.name = customReport.name;
            List<CustomReportItem> reportItems = new List<CustomReportItem>();
            foreach (EvbeDex.ZallaLio.MailStore.Stats.CustomReportItem cri in customReport.CustomReportItems)
            {
                reportItems.Add(ConvertCustomReportItem(cri));
            }
            report.reportItems = reportItems.ToArray();
            return report;
        }

        /// <summary>
        /// Converts a remote client object CustomReport to a EvbeDex.ZallaLio.MailStore.Stats.CustomReport
        /// </summary>
        /// <param name="customReport">The custom report to convert</param>
        /// <returns>The converted custom report</returns>
        private EvbeDex.ZallaLio.MailStore.Stats.CustomReport ConvertCustomReport(CustomReport customReport)
        {
            // Builds an empty store report and copies the three scalar fields onto it.
            EvbeDex.ZallaLio.MailStore.Stats.CustomReport report = new EvbeDex.ZallaLio.MailStore.Stats.CustomReport();
            report.id = customReport.id;
            report.defaultDateRange = customReport.defaultDateRange;
            report.name = customReport.name;
            // Items are added through AddReport one at a time, in the client's order, rather than
            // by assigning a collection.
            foreach (CustomReportItem cri in customReport.reportItems)
            {
                report.AddReport(ConvertCustomReportItem(cri));
            }
            return report;
        }

        /// <summary>
        /// Converts a EvbeDex.ZallaLio.MailStore.Stats.CustomReportItem to a remote client object CustomReportItem
        /// </summary>
        /// <param name="reportItem">The custom report item to convert</param>
        /// <returns>The converted custom report item</returns>
        private CustomReportItem ConvertCustomReportItem(EvbeDex.ZallaLio.MailStore.Stats.CustomReportItem reportItem)
        {
            // Copies ten fields of a report item into a new remote object. Item conversions carry
            // no default date range, unlike favorite reports.
            return new CustomReportItem
            {
                id = reportItem.id,
                chartType = reportItem.chartType,
                chartValue1 = reportItem.chartValue1,
                chartValue2 = reportItem.chartValue2,
                groupBy = reportItem.groupBy,
                idReport = reportItem.idReport,
                name = reportItem.name,
                rowsToShow = reportItem.rowsToShow,
                sortBy = reportItem.sortBy,
                sortOrder = reportItem.sortOrder
            };
        }

        /// <summary>
        /// Converts a remote client object CustomReportItem to a EvbeDex.ZallaLio.MailStore.Stats.CustomReportItem
        /// </summary>
        /// <param name="reportItem">The custom report item to convert</param>
        /// <returns>The converted custom report item</returns>
        private EvbeDex.ZallaLio.MailStore.Stats.CustomReportItem ConvertCustomReportItem(CustomReportItem reportItem)
        {
            // The reverse item conversion copies the same ten fields; keep both lists identical
            // when adding a field.
            return new EvbeDex.ZallaLio.MailStore.Stats.CustomReportItem
            {
                id = reportItem.id,
                chartType = reportItem.chartType,
                chartValue1 = reportItem.chartValue1,
                chartValue2 = reportItem.chartValue2,
                groupBy = reportItem.groupBy,
                idReport = reportItem.idReport,
                name = reportItem.name,
                rowsToShow = reportItem.rowsToShow,
                sortBy = reportItem.sortBy,
                sortOrder = reportItem.sortOrder
            };
        }

        public void UpdateWebStatistics(WebStatistics webStats)
        {
            // Passes the web statistics object to MailServer unchanged.
            MailServer.ReportWebStatistics(webStats);
        }

        /// <summary>
        /// Builds the dashboard statistics group from the latest server and delivery samples and
        /// the last start time.
        /// </summary>
        public ServerStatInfoGroup GetStats(string sessionStr)
        {
            // 14400 samples equal 24 hours at the ten-per-minute rate used by GetAverage; both
            // series are read over the same window.
            ServerStatData[] stats = MailServer.sst.Get(14400);
            DeliveryStatData[] vstats = MailServer.ssd.Get(14400);
            DateTime LastServerStart = MailServer.lastStartTime;

            return CreateServerStatInfoGroup(stats, vstats, LastServerStart);
        }

        public StatisticDataResult GetStats2(string sessionStr, StatisticData2Request statRequest)
        {
            // The index of the current time zone is passed to the grouping step so that buckets
            // are formed in that zone.
            int timeZone = TimeZoneImporter.GetCurrentTimeZone().Index;
            StatisticDataResult result = new StatisticDataResult();
            List<StatisticData2> resultStats = new List<StatisticData2>();

            // Requested types are translated by integer cast, so StatisticData2Type and
            // ServerStatType must share numeric values for each member.
            ServerStatType[] statTypes = new ServerStatType[statRequest.types.Length];
            for (int i = 0; i < statRequest.types.Length; i++)
            {
                statTypes[i] = ConvertStatType(statRequest.types[i]);
            }

            List<DateTime> resultDates = new List<DateTime>();
            // The stat manager returns one item per stored type found in the requested date range,
            // and each item becomes one StatisticData2 in the result.
            foreach (ServerStatManagerFileReadItem statFileItem in MailServer.statManager.ReadStats(statTypes, statRequest.startDate, statRequest.endDate))
            {
                StatisticData2 statisticData = new StatisticData2();
                statisticData.type = ConvertStatType(statFileItem.type);
                // The averaging flag tells the grouping step whether to average or to add the
                // samples inside each step.
                bool shouldAverage = IsStatTypeAveraged(statFileItem.type);
                // The shared date list is cleared before each item, and GroupStatResultsByStep
                // fills it again for that item.
                resultDates.Clear();
                int[] values = MailServer.GroupStatResultsByStep(statRequest.startDate, statFileItem.results, statRequest.step, timeZone, shouldAverage, resultDates);
                statisticData.values = values;
                resultStats.Add(statisticData);
            }
            // Only the dates filled during the last item's grouping are returned; when no items
            // are read, the date array is empty.
            result.resultDates = resultDates.ToArray();
            result.results = resultStats.ToArray();
            
            return result;
        }

        /// <summary>
        /// Decides, per stat type, whether values grouped into a time step are averaged or summed.
        /// </summary>
        private bool IsStatTypeAveraged(ServerStatType type)
        {
            switch (type)
            {
                // These types are levels such as connections open, memory, handles, CPU, threads
                // or spool size, so grouping averages them.
                case ServerStatType.ActiveConnections:
                case ServerStatType.Memory:
                case ServerStatType.NonPagedMemory:
                case ServerStatType.Handles:
                case ServerStatType.CPU:
                case ServerStatType.ProcessThreads:
                case ServerStatType.Imap_ActiveConnections:
                case ServerStatType.Pop_ActiveConnections:
                case ServerStatType.SmtpIn_ActiveConnections:
                case ServerStatType.SmtpOut_ActiveConnections:
                case ServerStatType.ClamAv_ActiveConnections:
                case ServerStatType.SpamAssassin_ActiveConnections:
                case ServerStatType.SpoolCount:
                    return true;
                // These types count events or bytes per sample, so grouping adds them to give a
                // total for the step.
                case ServerStatType.BlackListedConnections:
                case ServerStatType.ClamAv_FailedConnections:
                case ServerStatType.ClamAv_NewConnections:
                case ServerStatType.DosViolations:
                case ServerStatType.GreyListing_Blocked:
                case ServerStatType.GreyListing_Passed:
                case ServerStatType.GreyListing_Total:
                case ServerStatType.HarvestingViolations:
                case ServerStatType.Imap_BadCommands:
                case ServerStatType.Imap_Bandwidth:
                case ServerStatType.Imap_BlockedConnections:
                case ServerStatType.Imap_NewConnections:
                case ServerStatType.Imap_Terminations:
                case ServerStatType.InternalSpammerViolations:
                case ServerStatType.MessageDataReceived:
                case ServerStatType.MessageDataSent:
                case ServerStatType.MessagesIn:
                case ServerStatType.MessagesOut:
                case ServerStatType.NewConnections:
                case ServerStatType.Pop_BadCommands:
                case ServerStatType.Pop_Bandwidth:
                case ServerStatType.Pop_BlockedConnections:
                case ServerStatType.Pop_NewConnections:
                case ServerStatType.Pop_Terminations:
                case ServerStatType.Priority1_MessagesSent:
                case ServerStatType.Priority2_MessagesSent:
                case ServerStatType.Priority3_MessagesSent:
                case ServerStatType.Priority4_MessagesSent:
                case ServerStatType.Priority5_MessagesSent:
                case ServerStatType.Priority6_MessagesSent:
                case ServerStatType.Priority7_MessagesSent:
                case ServerStatType.Priority8_MessagesSent:
                case ServerStatType.Priority9_MessagesSent:
                case ServerStatType.Priority10_MessagesSent:
                case ServerStatType.Priority1_SmtpOutBandwidth:
                case ServerStatType.Priority2_SmtpOutBandwidth:
                case ServerStatType.Priority3_SmtpOutBandwidth:
                case ServerStatType.Priority4_SmtpOutBandwidth:
                case ServerStatType.Priority5_SmtpOutBandwidth:
                case ServerStatType.Priority6_SmtpOutBandwidth:
                case ServerStatType.Priority7_SmtpOutBandwidth:
                case ServerStatType.Priority8_SmtpOutBandwidth:
                case ServerStatType.Priority9_SmtpOutBandwidth:
                case ServerStatType.Priority10_SmtpOutBandwidth:
                case ServerStatType.SmtpIn_BadCommands:
                case ServerStatType.SmtpIn_Bandwidth:
                case ServerStatType.SmtpIn_BlockedConnections:
                case ServerStatType.SmtpIn_NewConnections:
                case ServerStatType.SmtpIn_Terminations:
                case ServerStatType.SmtpOut_Bandwidth:
                case ServerStatType.SpamIn_Total:
                case ServerStatType.SmtpOut_FailedConnections:
                case ServerStatType.SmtpOut_NewConnections:
                case ServerStatType.SmtpOut_Terminations:
                case ServerStatType.SpamAssassin_FailedConnections:
                case ServerStatType.SpamAssassin_NewConnections:
                case ServerStatType.SpamIn_High:
                case ServerStatType.SpamIn_Low:
                case ServerStatType.SpamIn_Medium:
                case ServerStatType.SpamOut_Blocked:
                case ServerStatType.ThrottledConnections_BouncesReceived:
                case ServerStatType.ThrottledMessages_MessagesSent:
                case ServerStatType.ThrottledMessages_SmtpOutBandwidth:
                case ServerStatType.ThrottleViolations_BouncesReceived:
                case ServerStatType.ThrottleViolations_MessagesSent:
                case ServerStatType.ThrottleViolations_SmtpOutBandwidth:
                case ServerStatType.VirusCount:
                case ServerStatType.WhiteListedConnections:
                    return false;
                // Any type not listed is averaged by default. A new event-count type must be added
                // to the false list to be summed.
                default:
                    return true;
            }
        }

        /// <summary>
        /// Provides a snapshot of most server statistics
        /// </summary>
        /// <param name="sessionStr">Session key</param>
        /// <returns>Current statistics</returns>
        public CurrentStatistics GetCurrentStatistics(string sessionStr)
        {
            // Copies the live counters kept in MailServer.serverStats into a new snapshot for the
            // client.
            CurrentStatistics result = new CurrentStatistics();

            result.cpu = MailServer.serverStats.cpu;
            result.memory = MailServer.serverStats.memory;
            result.nonPagedMemory = MailServer.serverStats.nonPagedMemory;
            result.handles = MailServer.serverStats.handles;
            result.smtpThreads = MailServer.serverStats.smtpThreads;
            result.popThreads = MailServer.serverStats.popThreads;
            result.imapThreads = MailServer.serverStats.imapThreads;
            result.deliveryThreads = MailServer.serverStats.deliveryThreads;
            result.popRetrievalThreads = MailServer.serverStats.popRetrievalThreads;
            result.spoolCount = MailServer.serverStats.spoolCount;
            result.onlineUsers = MailServer.serverStats.onlineUsers;
            result.blockedSMTPIP = MailServer.serverStats.blockedSMTPIP;
            result.blockedPOPIP = MailServer.serverStats.blockedPOPIP;
            result.blockedIMAPIP = MailServer.serverStats.blockedIMAPIP;

            // Reads only the newest sample for the DNS cache figures; index 0 is used, so at least
            // one sample must be returned.
            ServerStatData[] Last = MailServer.sst.Get(1);
            result.dnsCacheHits = Last[0].totalDnsCacheHits;
            result.dnsCacheMisses = Last[0].totalDnsCacheMisses;
            result.dnsCacheTotalItems = Last[0].itemsInDnsCache;
            // Total system memory comes from ServerStatData2 rather than from this sample.
            result.totalSystemMemory = ServerStatData2.TotalSystemMemory;

            return result;
        }

        /// <summary>
        /// Reports spam, virus, greylisting and delivery counts for 5 minutes, an hour and 24
        /// hours, plus running totals since the last start.
        /// </summary>
        public MessageTrafficStatistics GetMessageTrafficStatistics(string sessionStr)
        {
            MessageTrafficStatistics result = new MessageTrafficStatistics();
            result.lastServiceStart = MailServer.lastStartTime;

            // Windows of 50, 600 and 14400 samples correspond to 5 minutes, 1 hour and 24 hours at
            // ten samples per minute.
            ServerStatData[] last5Minutes = MailServer.sst.Get(50);
            ServerStatData[] lastHour = MailServer.sst.Get(600);
            ServerStatData[] last24Hours = MailServer.sst.Get(14400);

            // Each window is reduced to totals by SumServerStats; only the fields it adds are
            // meaningful on these sums.
            ServerStatData sum5Minutes = SumServerStats(last5Minutes);
            ServerStatData sumHour = SumServerStats(lastHour);
            ServerStatData sum24Hours = SumServerStats(last24Hours);

            // Window totals are cast to uint for the reply, while totals since start come from
            // MailServer's running counters and are cast to ulong.
            result.outgoing_Last5Minutes = (uint)sum5Minutes.outgoingBlocked;
            result.outgoing_LastHour = (uint)sumHour.outgoingBlocked;
            result.outgoing_Last24Hours = (uint)sum24Hours.outgoingBlocked;
            // The since-start totals come from MailServer, the SMTP server and the delivery server
            // counters, not from the sampled arrays.
            result.outgoing_SinceLastStart = (ulong)MailServer.OutgoingSpamCountSinceStart;

            result.incoming_Last5Minutes = (uint)sum5Minutes.incomingBlocked;
            result.incoming_LastHour = (uint)sumHour.incomingBlocked;
            result.incoming_Last24Hours = (uint)sum24Hours.incomingBlocked;
            result.incoming_SinceLastStart = (ulong)MailServer.smtpServer.SpamBlockedConnectionCount;

            result.greylistingBlocked_Last5Minutes = (uint)sum5Minutes.greylistingBlocked;
            result.greylistingBlocked_LastHour = (uint)sumHour.greylistingBlocked;
            result.greylistingBlocked_Last24Hours = (uint)sum24Hours.greylistingBlocked;
            result.greylistingBlocked_SinceLastStart = (ulong)MailServer.smtpServer.GreyListBlockedConnectionCount;

            result.greylistingAllowed_Last5Minutes = (uint)sum5Minutes.greylistingAllowed;
            result.greylistingAllowed_LastHour = (uint)sumHour.greylistingAllowed;
            result.greylistingAllowed_Last24Hours = (uint)sum24Hours.greylistingAllowed;
            result.greylistingAllowed_SinceLastStart = (ulong)MailServer.smtpServer.GreyListAllowedConnectionCount;

            result.spamCount_Last5Minutes = (uint)sum5Minutes.spamTotalCount;
            result.spamCount_LastHour = (uint)sumHour.spamTotalCount;
            result.spamCount_Last24Hours = (uint)sum24Hours.spamTotalCount;
            result.spamCount_SinceLastStart = (ulong)MailServer.SpamCountSinceStart;

            result.spamLowCount_Last5Minutes = (uint)sum5Minutes.spamLowCount;
            result.spamLowCount_LastHour = (uint)sumHour.spamLowCount;
            result.spamLowCount_Last24Hours = (uint)sum24Hours.spamLowCount;
            result.spamLowCount_SinceLastStart = (ulong)MailServer.SpamLowCountSinceStart;

            result.spamMedCount_Last5Minutes = (uint)sum5Minutes.spamMedCount;
            result.spamMedCount_LastHour = (uint)sumHour.spamMedCount;
            result.spamMedCount_Last24Hours = (uint)sum24Hours.spamMedCount;
            result.spamMedCount_SinceLastStart = (ulong)MailServer.SpamMedCountSinceStart;

            result.spamHighCount_Last5Minutes = (uint)sum5Minutes.spamHighCount;
            result.spamHighCount_LastHour = (uint)sumHour.spamHighCount;
            result.spamHighCount_Last24Hours = (uint)sum24Hours.spamHighCount;
            result.spamHighCount_SinceLastStart = (ulong)MailServer.SpamHighCountSinceStart;

            result.virusCount_Last5Minutes = (uint)sum5Minutes.virusCount;
            result.virusCount_LastHour = (uint)sumHour.virusCount;
            result.virusCount_Last24Hours = (uint)sum24Hours.virusCount;
            result.virusCount_SinceLastStart = (ulong)MailServer.VirusCountSinceStart;

            result.deliveryCount_Last5Minutes = (uint)sum5Minutes.deliveryCount;
            result.deliveryCount_LastHour = (uint)sumHour.deliveryCount;
            result.deliveryCount_Last24Hours = (uint)sum24Hours.deliveryCount;
            result.deliveryCount_SinceLastStart = (ulong)MailServer.DeliveryCountSinceStart;

            result.remoteDeliveryCount_Last5Minutes = (uint)sum5Minutes.remoteDeliveryCount;
            result.remoteDeliveryCount_LastHour = (uint)sumHour.remoteDeliveryCount;
            result.remoteDeliveryCount_Last24Hours = (uint)sum24Hours.remoteDeliveryCount;
            result.remoteDeliveryCount_SinceLastStart = (ulong)MailServer.deliveryServer.RemoteDeliveryCount;

            result.localDeliveryCount_Last5Minutes = (uint)sum5Minutes.localDeliveryCount;
            result.localDeliveryCount_LastHour = (uint)sumHour.localDeliveryCount;
            result.localDeliveryCount_Last24Hours = (uint)sum24Hours.localDeliveryCount;
            result.localDeliveryCount_SinceLastStart = (ulong)MailServer.deliveryServer.LocalDeliveryCount;

            return result;
        }

        /// <summary>
        /// Adds twelve counters across all given samples into a new ServerStatData. Any other field
        /// of the result keeps its default value, and an empty array gives all defaults.
        /// </summary>
        private ServerStatData SumServerStats(ServerStatData[] statsToSum)
        {
            ServerStatData sumData = new ServerStatData();
            foreach (ServerStatData data in statsToSum)
            {
                sumData.deliveryCount += data.deliveryCount;
                sumData.spamLowCount += data.spamLowCount;
                sumData.spamMedCount += data.spamMedCount;
                sumData.spamHighCount += data.spamHighCount;
                sumData.spamTotalCount += data.spamTotalCount;
                sumData.virusCount += data.virusCount;
                sumData.outgoingBlocked += data.outgoingBlocked;
                sumData.incomingBlocked += data.incomingBlocked;
                sumData.greylistingAllowed += data.greylistingAllowed;
                sumData.greylistingBlocked += data.greylistingBlocked;
                sumData.localDeliveryCount += data.localDeliveryCount;
                sumData.remoteDeliveryCount += data.remoteDeliveryCount;
            }
            return sumData;
        }

        private StatisticData2Type ConvertStatType(ServerStatType srcType)
        {
            // Conversion is a plain integer cast in both directions. No member-by-member mapping
            // exists, so enum values must line up.
            return (StatisticData2Type)((int)srcType);
        }

        private ServerStatType ConvertStatType(StatisticData2Type srcType)
        {
            return (ServerStatType)((int)srcType);
        }

        /// <summary>
        /// Builds the dashboard group: current values, averages over fixed windows and since start,
        /// and a series of 10-minute buckets.
        /// </summary>
        private ServerStatInfoGroup CreateServerStatInfoGroup(ServerStatData[] data, DeliveryStatData[] virusData, DateTime LastServerStart)
        {
            ServerStatInfoGroup results = new ServerStatInfoGroup();

            results.LastServiceStart = LastServerStart;
            // Uptime decides which averages are filled; windows longer than the uptime are left
            // unset on the result.
            TimeSpan uptime = DateTime.Now - LastServerStart;

            // The last array element is the newest sample, which is used as the current figures.
            results.CurrentStats = GetInfoFromData(data[data.Length - 1]);

            // With 30 minutes of uptime, for example, only the 5-minute average and the since-up
            // average are set; the hour and day averages stay at their default.
            if (uptime.TotalMinutes >= 5)
                results.StatAvgLast5Min = GetAverage(data, 5);
            if (uptime.TotalHours >= 1)
                results.StatAvgLastHour = GetAverage(data, 60);
            if (uptime.TotalHours >= 24)
                results.StatAvgLastDay = GetAverage(data, 1440);
            // The since-up window uses whole minutes of uptime. Under one minute this is 0, and
            // GetAverage returns null.
            results.StatAvgSinceUp = GetAverage(data, (int)uptime.TotalMinutes);

            // The delivery series goes through the same thresholds with its own overloads, using
            // the newest delivery sample as current.
            results.DeliveryCurrentStats = GetInfoFromData(virusData[virusData.Length - 1]);
            if (uptime.TotalMinutes >= 5)
                results.DeliveryStatAvgLast5Min = GetAverage(virusData, 5);
            if (uptime.TotalHours >= 1)
                results.DeliveryStatAvgLastHour = GetAverage(virusData, 60);
            if (uptime.TotalHours >= 24)
                results.DeliveryStatAvgLastDay = GetAverage(virusData, 1440);
            results.DeliveryStatAvgSinceUp = GetAverage(virusData, (int)uptime.TotalMinutes);

            // The removed virus count comes from MailServer.lastVirusCount, not from the delivery
            // samples.
            results.virusesRemoved = (ulong)MailServer.lastVirusCount;

            // Up to 144 buckets of 100 samples each are built. At ten samples per minute that is
            // ten minutes per bucket, covering 24 hours.
            ArrayList dataList = new ArrayList(144);
            ServerStatInfo statInfo = new ServerStatInfo();
            int counter = 0;
            // Samples are walked from newest to oldest, and the loop stops as soon as 144 buckets
            // are complete.
            for (int i = data.Length - 1; (i >= 0 && dataList.Count < 144); i--)
            {
                counter++;
                statInfo.DeliveryCount += data[i].deliveryCount;
                statInfo.ImapThreadCount += data[i].imapThreadCount;
                statInfo.LDAP_ThreadCount += data[i].ldapThreadCount;
                statInfo.PopThreadCount += data[i].popThreadCount;
                statInfo.PopRetThreadCount += data[i].popRetThreadCount;
                statInfo.RelayThreadCount += data[i].relayThreadCount;
                statInfo.SmtpThreadCount += data[i].smtpThreadCount;
                statInfo.SpoolMessageCount += data[i].spoolMessageCount;
                statInfo.SpamLowCount += data[i].spamLowCount;
                statInfo.SpamMediumCount += data[i].spamMedCount;
                statInfo.SpamHighCount += data[i].spamHighCount;
                statInfo.SpamCount += data[i].spamTotalCount;

                // After 100 samples, each accumulated field is divided by 100, the bucket is
                // stored and a fresh one begins. With 250 samples this yields two full buckets and
                // a remainder of 50.
                if (counter == 100)
                {
                    statInfo.DeliveryCount = statInfo.DeliveryCount / counter;
                    statInfo.ImapThreadCount = statInfo.ImapThreadCount / counter;
                    statInfo.LDAP_ThreadCount = statInfo.LDAP_ThreadCount / counter;
                    statInfo.PopThreadCount = statInfo.PopThreadCount / counter;
                    statInfo.PopRetThreadCount = statInfo.PopRetThreadCount / counter;
                    statInfo.RelayThreadCount = statInfo.RelayThreadCount / counter;
                    statInfo.SmtpThreadCount = statInfo.SmtpThreadCount / counter;
                    statInfo.SpoolMessageCount = statInfo.SpoolMessageCount / counter;
                    statInfo.SpamLowCount = statInfo.SpamLowCount / counter;
                    statInfo.SpamMediumCount = statInfo.SpamMediumCount / counter;
                    statInfo.SpamHighCount = statInfo.SpamHighCount / counter;
                    statInfo.SpamCount = statInfo.SpamCount / counter;

                    counter = 0;
                    dataList.Add(statInfo);
                    statInfo = new ServerStatInfo();
                }
            }
            // A leftover partial bucket is divided by its own sample count, so 50 remaining
            // samples are averaged over 50, not 100.
            if (counter > 0)
            {
                statInfo.DeliveryCount = statInfo.DeliveryCount / counter;
                statInfo.ImapThreadCount = statInfo.ImapThreadCount / counter;
                statInfo.LDAP_ThreadCount = statInfo.LDAP_ThreadCount / counter;
                statInfo.PopThreadCount = statInfo.PopThreadCount / counter;
                statInfo.PopRetThreadCount = statInfo.PopRetThreadCount / counter;
                statInfo.RelayThreadCount = statInfo.RelayThreadCount / counter;
                statInfo.SmtpThreadCount = statInfo.SmtpThreadCount / counter;
                statInfo.SpoolMessageCount = statInfo.SpoolMessageCount / counter;
                statInfo.SpamLowCount = statInfo.SpamLowCount / counter;
                statInfo.SpamMediumCount = statInfo.SpamMediumCount / counter;
                statInfo.SpamHighCount = statInfo.SpamHighCount / counter;
                statInfo.SpamCount = statInfo.SpamCount / counter;

                dataList.Add(statInfo);
            }

            // Buckets were collected newest first; reversing puts the oldest first, and the
            // partial bucket lands at the start.
            dataList.Reverse();
            results.DataEvery10Minutes = (ServerStatInfo[])dataList.ToArray(typeof(ServerStatInfo));

            return results;
        }

        /// <summary>
        /// Copies only the thread, spool and delivery fields of one sample; the spam fields are
        /// left at their defaults.
        /// </summary>
        private ServerStatInfo GetInfoFromData(ServerStatData data)
        {
            ServerStatInfo info = new ServerStatInfo();

            info.ImapThreadCount = data.imapThreadCount;
            info.PopThreadCount = data.popThreadCount;
            info.PopRetThreadCount = data.popRetThreadCount;
            info.RelayThreadCount = data.relayThreadCount;
            info.SmtpThreadCount = data.smtpThreadCount;
            info.LDAP_ThreadCount = data.ldapThreadCount;
            info.SpoolMessageCount = data.spoolMessageCount;
            info.DeliveryCount = data.deliveryCount;

            return info;
        }

        /// <summary>
        /// Averages the newest minutes-times-ten samples of each thread, spool and delivery field.
        /// </summary>
        private ServerStatInfo GetAverage(ServerStatData[] data, int minutes)
        {
            // Five minutes asks for 50 samples. If only 30 exist, count becomes 30 and the average
            // covers those 30.
            int count = minutes * 10;
            if (count > data.Length)
                count = data.Length;
            // A non-positive minutes value returns null, which CreateServerStatInfoGroup stores as
            // an unset average.
            if ((data.Length < count) || (minutes <= 0))
                return null;

            ServerStatInfo info = new ServerStatInfo();

            // Walks back from the newest sample over exactly count samples.
            for (int i = data.Length - 1; i >= data.Length - count; i--)
            {
                info.ImapThreadCount += data[i].imapThreadCount;
                info.PopThreadCount += data[i].popThreadCount;
                info.PopRetThreadCount += data[i].popRetThreadCount;
                info.RelayThreadCount += data[i].relayThreadCount;
                info.SmtpThreadCount += data[i].smtpThreadCount;
                info.LDAP_ThreadCount += data[i].ldapThreadCount;
                info.SpoolMessageCount += data[i].spoolMessageCount;
                info.DeliveryCount += data[i].deliveryCount;
            }
            // Each total is divided by the number of samples summed, giving a per-sample mean.
            info.ImapThreadCount /= count;
            info.PopThreadCount /= count;
            info.PopRetThreadCount /= count;
            info.RelayThreadCount /= count;
            info.SmtpThreadCount /= count;
            info.SpoolMessageCount /= count;
            info.LDAP_ThreadCount /= count;
            info.DeliveryCount /= count;

            return info;
        }

        /// <summary>
        /// Copies the delivery and virus counts of one delivery sample.
        /// </summary>
        private DeliveryStatInfo GetInfoFromData(DeliveryStatData data)
        {
            DeliveryStatInfo info = new DeliveryStatInfo();

            info.DeliveryCount = data.deliveryCount;
            info.VirusCount = data.virusCount;

            return info;
        }

        private DeliveryStatInfo GetAverage(DeliveryStatData[] data, int minutes)
        {
            // The window is sized as in the ServerStatData overload, at ten samples per minute and
            // clamped to the array length.
            int count = minutes * 10;
            if (count > data.Length)
                count = data.Length;
            if ((data.Length < count) || (minutes <= 0))
                return null;

            DeliveryStatInfo info = new DeliveryStatInfo();

            // Delivery and virus counts are added across the window, and the totals are returned
            // without being divided by count.
            for (int i = data.Length - 1; i >= data.Length - count; i--)
            {
                info.DeliveryCount += data[i].deliveryCount;
                info.VirusCount += data[i].virusCount;
            }

            return info;
        }
    }
}
