/*
 * Keeps one shared .NET Remoting proxy to a remote IServers object and exposes its operations as
 * static calls. Connect picks the endpoint (an IPC channel, local TCP, or a given host on TCP port
 * 17001) and stores the proxy in the static servers field, which every other member reads at call
 * time. The running-status getters never throw and report false on any failure. The start and stop
 * methods check the connection first and then discard remote errors. The license, session and
 * statistics methods check the connection, run the call inside a RemotingTracker block, and let
 * remote exceptions reach the caller.
 */
using System;
using System.Collections.Generic;
using System.Runtime.Remoting;
using System.Net;
using ZallaLio.RemoteInterface;
using ZallaLio.Config;
using EvbeDex.Web.Interop.Monitoring;
using ZallaLio.RemoteInterface.DataClasses;
using EvbeDex.Common.IO.Logging;

namespace EvbeDex.ZallaLio.Remoting
{
    /// <summary>
    /// Stateless apart from the shared proxy field, so every caller in the process talks to the
    /// same endpoint until Connect is called again.
    /// </summary>
    public class RemoteServers
    {
        /// <summary>
        /// Public and mutable, so any code can replace or clear the proxy. Null until Connect runs,
        /// either directly or lazily through IsConnected.
        /// </summary>
        public static IServers servers;
        /// <summary>
        /// True only means a proxy object is held. Activator.GetObject builds a Remoting proxy
        /// without contacting the server, so reachability is first tested by an actual remote call.
        /// </summary>
        public static bool IsConnected
        {
            get
            {
                if (servers == null)
                {
                    // Lazy connect with a null address, which makes Connect target the local TCP
                    // endpoint on port 17001.
                    Connect(null);
                    // Guards against Connect leaving the field unset. An exception escaping
                    // Connect's catch block propagates out of this getter instead of returning
                    // false.
                    if (servers == null)
                        return false;
                }
                return true;
            }
        }

        /// <summary>
        /// Reads servers directly without going through IsConnected, so no lazy connect happens
        /// here. With a null proxy, the call throws a NullReferenceException, which the empty catch
        /// swallows, and the result is false.
        /// </summary>
        public static bool IsSMTPRunning
        {
            get
            {
                var running = false;
                try
                {
                    // Any remote or channel failure is indistinguishable from a server that is
                    // really stopped, since both yield false.
                    running = servers.IsSMTPRunning();
                }
                catch { }

                return running;
            }
        }

        /// <summary>
        /// Same pattern as IsSMTPRunning: no lazy connect, and any exception including a null proxy
        /// reads as false.
        /// </summary>
        public static bool IsSpoolRunning
        {
            get
            {
                var running = false;
                try
                {
                    running = servers.IsSpoolRunning();
                }
                catch { }

                return running;
            }
        }

        /// <summary>
        /// Same swallow-and-return-false pattern, querying the POP service state.
        /// </summary>
        public static bool IsPOPRunning
        {
            get
            {
                var running = false;
                try
                {
                    running = servers.IsPOPRunning();
                }
                catch { }

                return running;
            }
        }

        public static bool IsIMAPRunning
        {
            get
            {
                var running = false;
                try
                {
                    running = servers.IsIMAPRunning();
                }
                catch { }

                return running;
            }
        }

        /// <summary>
        /// Same pattern, reporting the IMAP retrieval service through the remote
        /// IsIMAPRetrievalRunning method.
        /// </summary>
        public static bool IsIMAPRetrievalRunning
        {
            get
            {
                var running = false;
                try
                {
                    running = servers.IsIMAPRetrievalRunning();
                }
                catch { }

                return running;
            }
        }

        public static bool IsPopRetrievalRunning
        {
            get
            {
                var running = false;
                try
                {
                    running = servers.IsPopRetrievalRunning();
                }
                catch { }

                return running;
            }
        }

        public static bool IsLDAPRunning
        {
            get
            {
                var running = false;
                try
                {
                    running = servers.IsLDAPRunning();
                }
                catch { }

                return running;
            }
        }

        public static bool IsXMPPRunning
        {
            get
            {
                var running = false;
                try
                {
                    running = servers.IsXMPPRunning();
                }
                catch { }

                return running;
            }
        }

        /// <summary>
        /// Last of the status getters. Like the others, it defaults to false and overwrites that
        /// value only if the remote call returns normally.
        /// </summary>
        public static bool IsIndexingRunning
        {
            get
            {
                var running = false;
                try
                {
                    running = servers.IsIndexingRunning();
                }
                catch { }

                return running;
            }
        }


        /// <summary>
        /// Picks a URL by exact string match and replaces the shared proxy. Calling it again
        /// discards the previous proxy.
        /// </summary>
        public static void Connect(string webServerAddress)
        {
            try
            {
                if (webServerAddress == "IPC")
                    servers = (IServers)Activator.GetObject(typeof(IServers), "ipc://" + "ZallaLio" + "/" + "Servers");
                else if (webServerAddress == null)
                    servers = (IServers)Activator.GetObject(typeof(IServers), "tcp://127.0.0.1:17001/Servers");
                else
                    servers = (IServers)Activator.GetObject(typeof(IServers), "tcp://" + webServerAddress + ":17001/" + "Servers");
            }
            catch (Exception)
            {
                // Any exception while building the URL or proxy falls back to the local TCP
                // endpoint. An exception thrown by this fallback call is not caught and reaches
                // the caller.
                servers = (IServers)Activator.GetObject(typeof(IServers), "tcp://127.0.0.1:17001/Servers");
            }
        }

        /// <summary>
        /// Goes through IsConnected, so calling it before Connect triggers a lazy local connect
        /// rather than failing.
        /// </summary>
        public static void ThrowErrorIfNotConnected()
        {
            if (!IsConnected)
            {
                // Throws the base Exception type, so callers cannot catch this case by a more
                // specific type.
                throw new Exception("Not connected to remote server.");
            }
        }

        /// <summary>
        /// Unlike the start/stop methods, the remote call is not wrapped in try/catch, so remote
        /// failures surface to the caller.
        /// </summary>
        public static string GetActivationString()
        {
            ThrowErrorIfNotConnected();
            // The using block guarantees that the tracker is disposed whether the remote call
            // returns or throws, bracketing exactly one remote call.
            using (var t = new RemotingTracker())
            {
                return servers.GetActivationString();
            }
        }

        public static string GetActivationSignature()
        {
            ThrowErrorIfNotConnected();
            using (var t = new RemotingTracker())
            {
                return servers.GetActivationSignature();
            }
        }

        public static string GetActivationStringMethod()
        {
            ThrowErrorIfNotConnected();
            using (var t = new RemotingTracker())
            {
                return servers.GetActivationStringMethod();
            }
        }

        public static string GetActivationSignatureMethod()
        {
            ThrowErrorIfNotConnected();
            using (var t = new RemotingTracker())
            {
                return servers.GetActivationSignatureMethod();
            }
        }

        /// <summary>
        /// Follows the same check, track and propagate pattern as the activation getters.
        /// </summary>
        public static string GetLicenseKey()
        {
            ThrowErrorIfNotConnected();
            using (var t = new RemotingTracker())
            {
                return servers.GetLicenseKey();
            }
        }

        public static LicenseData GetLicenseInfo()
        {
            ThrowErrorIfNotConnected();
            using (var t = new RemotingTracker())
            {
                return servers.GetLicenseInfo();
            }
        }

        /// <summary>
        /// The key is passed through unchanged. Any rejection by the remote side arrives as an
        /// exception, because nothing here catches it.
        /// </summary>
        public static void SetLicenseKey(string licenseKey)
        {
            ThrowErrorIfNotConnected();
            using (var t = new RemotingTracker())
            {
                servers.SetLicenseKey(licenseKey);
            }
        }

        /// <summary>
        /// All four values go through in one remote call, so the remote side receives them together
        /// rather than one by one.
        /// </summary>
        public static void SetActivationKey(string activationKey, string activationKeyMethod, string activationSignature, string activationSignatureMethod)
        {
            ThrowErrorIfNotConnected();
            using (var t = new RemotingTracker())
            {
                servers.SetActivationKey(activationKey, activationKeyMethod, activationSignature, activationSignatureMethod);
            }
        }

        /// <summary>
        /// The connection check sits outside the try, so "Not connected" still throws. Any failure
        /// of the remote start itself is swallowed, and the caller gets no signal of success or
        /// failure.
        /// </summary>
        public static void StartSMTPServer()
        {
            ThrowErrorIfNotConnected();
            using (var t = new RemotingTracker())
            {
                // Catching inside the using block means the tracker is still disposed after a
                // swallowed exception.
                try
                {
                    servers.StartSMTPServer();
                }
                catch { }
            }
        }

        public static void StopSMTPServer()
        {
            ThrowErrorIfNotConnected();
            using (var t = new RemotingTracker())
            {
                try
                {
                    servers.StopSMTPServer();
                }
                catch { }
            }
        }

        /// <summary>
        /// Same shape as StartSMTPServer: connection errors throw, while remote errors are silently
        /// dropped.
        /// </summary>
        public static void StartSpool()
        {
            ThrowErrorIfNotConnected();
            using (var t = new RemotingTracker())
            {
                try
                {
                    servers.StartSpool();
                }
                catch { }
            }
        }

        public static void StopSpool()
        {
            ThrowErrorIfNotConnected();
            using (var t = new RemotingTracker())
            {
                try
                {
                    servers.StopSpool();
                }
                catch { }
            }
        }

        public static void StartIMAPServer()
        {
            ThrowErrorIfNotConnected();
            using (var t = new RemotingTracker())
            {
                try
                {
                    servers.StartIMAPServer();
                }
                catch { }
            }
        }

        public static void StopIMAPServer()
        {
            ThrowErrorIfNotConnected();
            using (var t = new RemotingTracker())
            {
                try
                {
                    servers.StopIMAPServer();
                }
                catch { }
            }
        }

        /// <summary>
        /// The wrapper name uses "Imap" but the remote method is StartIMAPRetrievalServer. Keep
        /// this mapping when renaming either side.
        /// </summary>
        public static void StartImapRetrievalServer()
        {
            ThrowErrorIfNotConnected();
            using (var t = new RemotingTracker())
            {
                try
                {
                    servers.StartIMAPRetrievalServer();
                }
                catch { }
            }
        }

        public static void StopImapRetrievalServer()
        {
            ThrowErrorIfNotConnected();
            using (var t = new RemotingTracker())
            {
                try
                {
                    servers.StopIMAPRetrievalServer();
                }
                catch { }
            }
        }
        /// <summary>
        /// Stop and start for indexing follow the same swallow-remote-errors pattern as the other
        /// service toggles.
        /// </summary>
        public static void StopIndexingServer()
        {
            ThrowErrorIfNotConnected();
            using (var t = new RemotingTracker())
            {
                try
                {
                    servers.StopIndexingServer();
                }
                catch { }
            }
        }

        public static void StartIndexingServer()
        {
            ThrowErrorIfNotConnected();
            using (var t = new RemotingTracker())
            {
                try
                {
                    servers.StartIndexingServer();
                }
                catch { }
            }
        }

        public static void StartPOPServer()
        {
            ThrowErrorIfNotConnected();
            using (var t = new RemotingTracker())
            {
                try
                {
                    servers.StartPOPServer();
                }
                catch { }
            }
        }

        public static void StopPOPServer()
        {
            ThrowErrorIfNotConnected();
            using (var t = new RemotingTracker())
            {
                try
                {
                    servers.StopPOPServer();
                }
                catch { }
            }
        }

        /// <summary>
        /// Both wrapper and remote method use the "Pop" casing here, unlike the POP server pair
        /// above.
        /// </summary>
        public static void StartPopRetrievalServer()
        {
            ThrowErrorIfNotConnected();
            using (var t = new RemotingTracker())
            {
                try
                {
                    servers.StartPopRetrievalServer();
                }
                catch { }
            }
        }

        public static void StopPopRetrievalServer()
        {
            ThrowErrorIfNotConnected();
            using (var t = new RemotingTracker())
            {
                try
                {
                    servers.StopPopRetrievalServer();
                }
                catch { }
            }
        }

        public static void StartXmppServer()
        {
            ThrowErrorIfNotConnected();
            using (var t = new RemotingTracker())
            {
                try
                {
                    servers.StartXmppServer();
                }
                catch { }
            }
        }

        public static void StopXmppServer()
        {
            ThrowErrorIfNotConnected();
            using (var t = new RemotingTracker())
            {
                try
                {
                    servers.StopXmppServer();
                }
                catch { }
            }
        }

        /// <summary>
        /// Maps to the remote StartLDAPServer despite the LDAP_ prefix naming on this side.
        /// </summary>
        public static void LDAP_StartServer()
        {
            ThrowErrorIfNotConnected();
            using (var t = new RemotingTracker())
            {
                try
                {
                    servers.StartLDAPServer();
                }
                catch { }
            }
        }

        public static void LDAP_StopServer()
        {
            ThrowErrorIfNotConnected();
            using (var t = new RemotingTracker())
            {
                try
                {
                    servers.StopLDAPServer();
                }
                catch { }
            }
        }

        /// <summary>
        /// Makes two remote calls: it checks the XMPP state, then disconnects. Nothing is caught,
        /// so failures of either call propagate. The service state can change between the two
        /// calls.
        /// </summary>
        public static void DisconnectXmppUser(string ip)
        {
            ThrowErrorIfNotConnected();
            using (var t = new RemotingTracker())
            {
                if (servers.IsXMPPRunning())
                    servers.DisconnectXmppUser(ip);
            }
        }

        /// <summary>
        /// Returns whatever array the remote side produces. IPAddress values cross the Remoting
        /// boundary as serialized copies.
        /// </summary>
        public static IPAddress[] GetIpList()
        {
            ThrowErrorIfNotConnected();
            using (var t = new RemotingTracker())
            {
                return servers.GetIpList();
            }
        }

        /// <summary>
        /// The session string is forwarded unchanged, as in every method taking sessionStr. Any
        /// check on it happens remotely.
        /// </summary>
        public static LoggedInUserInfo[] GetImapLoggedInUsers(string sessionStr)
        {
            ThrowErrorIfNotConnected();
            using (var t = new RemotingTracker())
            {
                return servers.GetImapLoggedInUsers(sessionStr);
            }
        }

        /// <summary>
        /// Takes both the caller's session string and the ID of the IMAP session to end. Errors
        /// propagate.
        /// </summary>
        public static void KillImapSession(string sessionStr, string sessionId)
        {
            ThrowErrorIfNotConnected();
            using (var t = new RemotingTracker())
            {
                servers.KillImapSession(sessionStr, sessionId);
            }
        }

        /// <summary>
        /// Pushes statistics to the remote side rather than reading them, and takes no session
        /// string.
        /// </summary>
        public static void UpdateWebStatistics(WebStatistics webStats)
        {
            ThrowErrorIfNotConnected();
            using (var t = new RemotingTracker())
            {
                servers.UpdateWebStatistics(webStats);
            }
        }

        public static MessageTrafficStatistics GetMessageTrafficStatistics(string sessionStr)
        {
            ThrowErrorIfNotConnected();
            using (var t = new RemotingTracker())
            {
                return servers.GetMessageTrafficStatistics(sessionStr);
            }
        }

        public static CurrentStatistics GetCurrentStatistics(string sessionStr)
        {
            ThrowErrorIfNotConnected();
            using (var t = new RemotingTracker())
            {
                return servers.GetCurrentStatistics(sessionStr);
            }
        }

        /// <summary>
        /// The request object is forwarded as-is together with the session string.
        /// </summary>
        public static StatisticDataResult GetStats2(string sessionStr, StatisticData2Request statRequest)
        {
            ThrowErrorIfNotConnected();
            using (var t = new RemotingTracker())
            {
                return servers.GetStats2(sessionStr, statRequest);
            }
        }


        public static ServerStatInfoGroup GetStats(string sessionStr)
        {
            ThrowErrorIfNotConnected();
            using (var t = new RemotingTracker())
            {
                return servers.GetStats(sessionStr);
            }
        }

        /// <summary>
        /// amount defaults to 5 when omitted. Both it and the timeframes array are passed straight
        /// through, so their handling, including empty or null arrays, is decided remotely.
        /// </summary>
        public static Dictionary<string, List<global::ZallaLio.Common.RemoteInterface.DataClasses.SpoolStatInfo>> GetSpoolStats(string sessionStr, global::ZallaLio.Common.RemoteInterface.DataClasses.SpoolStatType type,
            TimeSpan[] timeframes, int amount = 5)
        {
            ThrowErrorIfNotConnected();
            using (var t = new RemotingTracker())
            {
                return servers.GetSpoolStats(sessionStr, type, timeframes, amount);
            }
        }

        /// <summary>
        /// The service type comes from the global ZallaLio.Config.Security namespace and is
        /// forwarded without mapping.
        /// </summary>
        public static ServerConnection[] GetConnectionInfoByIP(string sessionStr, global::ZallaLio.Config.Security.ServiceType serviceType)
        {
            ThrowErrorIfNotConnected();
            using (var t = new RemotingTracker())
            {
                return servers.GetConnectionInfoByIP(sessionStr, serviceType);
            }
        }

        /// <summary>
        /// Returns the remote answer directly. A remote failure throws rather than reading as
        /// false, unlike the Is...Running getters.
        /// </summary>
        public static bool IsDecludeInstalled(string sessionStr)
        {
            ThrowErrorIfNotConnected();
            using (var t = new RemotingTracker())
            {
                return servers.IsDecludeInstalled(sessionStr);
            }
        }

        #region CustomReport
        /// <summary>
        /// The custom report methods follow the same check, track and propagate pattern and take a
        /// session string first.
        /// </summary>
        public static CustomReport[] GetCustomReports(string sessionStr)
        {
            ThrowErrorIfNotConnected();
            using (var t = new RemotingTracker())
            {
                return servers.GetCustomReports(sessionStr);
            }
        }

        /// <summary>
        /// The report ID is forwarded as a string. What comes back for an unknown ID is decided
        /// remotely.
        /// </summary>
        public static CustomReport GetCustomReport(string sessionStr, string idReport)
        {
            ThrowErrorIfNotConnected();
            using (var t = new RemotingTracker())
            {
                return servers.GetCustomReport(sessionStr, idReport);
            }
        }

        public static void AddCustomReport(string sessionStr, CustomReport customReport)
        {
            ThrowErrorIfNotConnected();
            using (var t = new RemotingTracker())
            {
                servers.AddCustomReport(sessionStr, customReport);
            }
        }

        /// <summary>
        /// Separate from AddCustomReport. This wrapper does not decide between adding and updating;
        /// the caller picks the method.
        /// </summary>
        public static void UpdateCustomReport(string sessionStr, CustomReport customReport)
        {
            ThrowErrorIfNotConnected();
            using (var t = new RemotingTracker())
            {
                servers.UpdateCustomReport(sessionStr, customReport);
            }
        }

        /// <summary>
        /// Removes by ID only. Like the other report calls, errors reach the caller.
        /// </summary>
        public static void RemoveCustomReport(string sessionStr, string idReport)
        {
            ThrowErrorIfNotConnected();
            using (var t = new RemotingTracker())
            {
                servers.RemoveCustomReport(sessionStr, idReport);
            }
        }
        #endregion

    }
}
