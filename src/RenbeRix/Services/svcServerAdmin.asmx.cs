/*
 * Exposes server administration as SOAP web methods: starting and stopping mail services, reading
 * status and edition, counting spooled messages, and listing, adding and removing listening ports
 * and SMTP sender blocks. Every public method follows the same path. It builds an optimistic
 * result, logs in through RemoteWrapper.Login, rejects the call when the login is throttled,
 * failed or not a system admin, and only then calls into RemoteServers or RemoteWrapper inside a
 * try block. Any exception there becomes a negative ResultCode with Result false. Port changes
 * read the whole binding configuration, change it in memory and write the whole object back with
 * SetBindingInfo.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Web;
using System.Web.Services;
using RenbeRix.HelperClasses;
using ZallaLio.Config.Bindings;
using ZallaLio.Config.Security;
using ZallaLio.RemoteInterface.DataClasses;
using EvbeDex.Common.ExtensionMethods;
using EvbeDex.LicensingEx;
using EvbeDex.ZallaLio.Remoting;
using RemoteWrapper = RenbeRix.HelperClasses.RemoteWrapper;

namespace RenbeRix.Services
{
	/// <summary>
	/// Modifies global settings and controls the server
	/// </summary>
	[WebService(Namespace = "http://tempuri.org/", Description = "This web service modifies global settings and control for the server")]
	[WebServiceBinding(ConformsTo = WsiProfiles.BasicProfile1_1)]
	[System.ComponentModel.ToolboxItem(false)]
	public partial class svcServerAdmin : WebService
	{
		/// <summary>
		/// Builds a log line of the form "svcServerAdmin - StartServices: (a, b, )" from the
		/// calling method and its argument strings. A null method yields "" even though the
		/// argument list has already been formatted, and a null arguments list throws at ToArray
		/// before the method check.
		/// </summary>
		private string CreateLogString(System.Reflection.MethodBase method, List<string> arguments)
		{
			// The argument text is built before the null check on method, so this runs on every
			// call.
			string strArgString = ListToString(arguments.ToArray());
			if (method != null)
				return this.GetType().Name + " - " + method.Name + ": " + strArgString;
			return "";
		}

		/// <summary>
		/// Wraps the items in parentheses, with each item followed by ", ". For example {"a","b"}
		/// gives "(a, b, )", an empty array gives "()", and a null array gives "" rather than "()".
		/// </summary>
		private string ListToString(string[] items)
		{
			if (items != null) 
			{
				System.Text.StringBuilder returnstr = new System.Text.StringBuilder("(");

				foreach (string item in items)
				{
					returnstr.Append(item + ", ");
				}
				returnstr.Append(")");
				return returnstr.ToString();
			}
			return "";
		}
		
		/// <summary>
		/// Starts the specified services in ZallaLio
		/// </summary>
		/// <param name="AuthUserName">The display name or user name of an administrative account</param>
		/// <param name="AuthPassword">The clear-text password associated with the AuthUserName</param>
		/// <param name="ServicesToStart">A list of services to start</param>
		/// <returns>GenericResult</returns>
		[WebMethod(Description = "Starts the specified services in ZallaLio")]
		public GenericResult StartServices(
            string AuthUserName,
            string AuthPassword,
            [EvbeDex.Common.Attributes.WSD("A list of services to start.", "smtp,pop,imap,ldap,popretrieval,imapretrieval,spool,indexing,xmpp,all")] string[] ServicesToStart)
		{
			// The result starts as success with code 0. Each failure branch below overwrites all
			// three fields and returns at once, so reaching the end unchanged means success.
			GenericResult oReturn = new GenericResult { Message = "", ResultCode = 0, Result = true };
			// Login has three outcomes: null means the caller is throttled after too many
			// attempts, UserData.Empty means the credentials were rejected, and anything else is a
			// logged-in user. The null test must come first, because the next test reads the
			// object.
			UserData olUserLogin = RemoteWrapper.Login(AuthUserName, AuthPassword, Context);
			
			if (olUserLogin == null)
			{
				oReturn.ResultCode = -20;
				oReturn.Message = "You have already attempted to log in too many times within a short period. You must wait a set amount of time before trying again. If you require assistance, please contact your email administrator.";
				oReturn.Result = false;
				return oReturn;
			}	
			else if (olUserLogin == UserData.Empty)
			{
				oReturn.ResultCode = -1;
				oReturn.Message = "Failed to log in.";
				oReturn.Result = false;
				return oReturn;
			}
			
			
			// Only system admins may continue. This case reuses -20, the lockout code, so clients
			// can tell the two apart only by Message.
			if (!olUserLogin.SecurityFlags.IsSystemAdmin)
			{
				oReturn.ResultCode = -20;
				oReturn.Message = "Invalid Permissions.";
				oReturn.Result = false;
				return oReturn;
			}
			
			try
			{
				// Each name is trimmed and lowercased so that " SMTP " matches the "smtp" case. A
				// null array or a null element throws here, inside the try, and is reported as -5.
				string[] services = ServicesToStart.Select<string, string>(s => s.Trim().ToLowerInvariant()).ToArray();

				// If "all" appears anywhere, the whole request is replaced with the full list. For
				// example {"pop","all"} starts every listed service once and does not repeat pop.
				if (services.Contains("all"))
					services = new[] {"smtp", "pop", "imap", "ldap", "popretrieval", "imapretrieval", "spool", "indexing", "xmpp"};

				foreach (string service in services)
				{
					// Names that match no case, such as "xmpp" or a misspelled name, are skipped
					// without error, so an unknown name still returns success. Each start is
					// guarded by its running flag, which leaves already running services
					// untouched.
					switch (service)
					{
						case "smtp":
							if (!RemoteServers.IsSMTPRunning)
								RemoteServers.StartSMTPServer();
							break;
						case "pop":
							if (!RemoteServers.IsPOPRunning)
								RemoteServers.StartPOPServer();
							break;
						case "imap":
							if (!RemoteServers.IsIMAPRunning)
								RemoteServers.StartIMAPServer();
							break;
						case "ldap":
							if (!RemoteServers.IsLDAPRunning)
								RemoteServers.LDAP_StartServer();
							break;
						case "popretrieval":
							if (!RemoteServers.IsPopRetrievalRunning)
								RemoteServers.StartPopRetrievalServer();
							break;
						case "imapretrieval":
							if (!RemoteServers.IsIMAPRetrievalRunning)
								RemoteServers.StartImapRetrievalServer();
							break;
						case "spool":
							if (!RemoteServers.IsSpoolRunning)
								RemoteServers.StartSpool();
							break;
						case "indexing":
							if (!RemoteServers.IsIndexingRunning)
								RemoteServers.StartIndexingServer();
							break;
					}
				}
			}
			catch (Exception ex)
			{
				// The first exception ends the loop. Services started before it stay running, and
				// only the exception message reaches the caller.
				oReturn.ResultCode = -5;
				oReturn.Message = string.Format("An error occurred while attempting to start services.  Error: {0}", ex.Message);
				oReturn.Result = false;
				return oReturn;
			}
			return oReturn;
		}
		
		/// <summary>
		/// Stops the specified services in ZallaLio
		/// </summary>
		/// <param name="AuthUserName">The display name or user name of an administrative account</param>
		/// <param name="AuthPassword">The clear-text password associated with the AuthUserName</param>
		/// <param name="ServicesToStop">A list of services to stop</param>
		/// <returns>GenericResult</returns>
		[WebMethod(Description = "Stops the specified services in ZallaLio")]
		public GenericResult StopServices(
            string AuthUserName,
            string AuthPassword,
            [EvbeDex.Common.Attributes.WSD("A list of services to stop.", "smtp,pop,imap,ldap,popretrieval,imapretrieval,spool,indexing,xmpp,all")] string[] ServicesToStop)
		{
			// The same login and admin gate as StartServices guards this method, with the same
			// result codes.
			GenericResult oReturn = new GenericResult { Message = "", ResultCode = 0, Result = true };
			UserData olUserLogin = RemoteWrapper.Login(AuthUserName, AuthPassword, Context);
			
			if (olUserLogin == null)
			{
				oReturn.ResultCode = -20;
				oReturn.Message = "You have already attempted to log in too many times within a short period. You must wait a set amount of time before trying again. If you require assistance, please contact your email administrator.";
				oReturn.Result = false;
				return oReturn;
			}	
			else if (olUserLogin == UserData.Empty)
			{
				oReturn.ResultCode = -1;
				oReturn.Message = "Failed to log in.";
				oReturn.Result = false;
				return oReturn;
			}
			
			
			if (!olUserLogin.SecurityFlags.IsSystemAdmin)
			{
				oReturn.ResultCode = -20;
				oReturn.Message = "Invalid Permissions.";
				oReturn.Result = false;
				return oReturn;
			}
			
			try
			{
				// The names are normalized the same way as in StartServices, so matching ignores
				// case and surrounding spaces.
				string[] services = ServicesToStop.Select<string, string>(s => s.Trim().ToLowerInvariant()).ToArray();

				// As with starting, "all" expands to the full list, whatever else was passed with
				// it.
				if (services.Contains("all"))
					services = new[] { "smtp", "pop", "imap", "ldap", "popretrieval", "imapretrieval", "spool", "indexing", "xmpp" };

				foreach (string service in services)
				{
					// Each stop runs only if the service reports running, so stopping a stopped
					// service is a silent no-op. Unknown names are ignored.
					switch (service)
					{
						case "smtp":
							if (RemoteServers.IsSMTPRunning)
								RemoteServers.StopSMTPServer();
							break;
						case "pop":
							if (RemoteServers.IsPOPRunning)
								RemoteServers.StopPOPServer();
							break;
						case "imap":
							if (RemoteServers.IsIMAPRunning)
								RemoteServers.StopIMAPServer();
							break;
						case "ldap":
							if (RemoteServers.IsLDAPRunning)
								RemoteServers.LDAP_StopServer();
							break;
						case "popretrieval":
							if (RemoteServers.IsPopRetrievalRunning)
								RemoteServers.StopPopRetrievalServer();
							break;
						case "imapretrieval":
							if (RemoteServers.IsIMAPRetrievalRunning)
								RemoteServers.StopImapRetrievalServer();
							break;
						case "spool":
							if (RemoteServers.IsSpoolRunning)
								RemoteServers.StopSpool();
							break;
						case "indexing":
							if (RemoteServers.IsIndexingRunning)
								RemoteServers.StopIndexingServer();
							break;
					}
				}
			}
			catch (Exception ex)
			{
				// Services stopped before the failure remain stopped, and the call reports -5 with
				// the exception text.
				oReturn.ResultCode = -5;
				oReturn.Message = string.Format("An error occurred while attempting to stop services.  Error: {0}", ex.Message);
				oReturn.Result = false;
				return oReturn;
			}
			return oReturn;
		}
		
		/// <summary>
		/// Returns information about the current status of the server
		/// </summary>
		/// <param name="AuthUserName">The display name or user name of an administrative account</param>
		/// <param name="AuthPassword">The clear-text password associated with the AuthUserName</param>
		/// <param name="reqStats">A list of stats requests</param>
		/// <returns>RequestStatusResult</returns>
		[WebMethod(Description = "Returns information about the current status of the server")]
		public RequestStatusResult RequestStatus(
            string AuthUserName,
            string AuthPassword,
            [EvbeDex.Common.Attributes.WSD("A list of data items to retrieve.",
             "smtp_isrunning,smtp_threadcount,pop_isrunning,pop_threadcount,imap_isrunning,imap_threadcount,spool_isrunning,spool_threadcount,spool_messagecount,server_uptime")] string[] reqStats)
		{
			// RequestStatus answers with "Key=Value" strings in KeyValuePairs, one per requested
			// key, in request order.
			RequestStatusResult oReturn = new RequestStatusResult { Message = "", ResultCode = 0, Result = true };
			UserData olUserLogin = RemoteWrapper.Login(AuthUserName, AuthPassword, Context);
			
			if (olUserLogin == null)
			{
				oReturn.ResultCode = -20;
				oReturn.Message = "You have already attempted to log in too many times within a short period. You must wait a set amount of time before trying again. If you require assistance, please contact your email administrator.";
				oReturn.Result = false;
				return oReturn;
			}	
			else if (olUserLogin == UserData.Empty)
			{
				oReturn.ResultCode = -1;
				oReturn.Message = "Failed to log in.";
				oReturn.Result = false;
				return oReturn;
			}
			
			
			if (!olUserLogin.SecurityFlags.IsSystemAdmin)
			{
				oReturn.ResultCode = -20;
				oReturn.Message = "Invalid Permissions.";
				oReturn.Result = false;
				return oReturn;
			}
			// Entries are collected here and published only once every key has been handled.
			List<string> stats = new List<string>();
			try
			{
				// The statistics snapshot is fetched once, before the loop, so all thread counts
				// in one reply come from the same reading. It is fetched even when only running
				// flags are requested, so a failure here fails the whole request.
				ZallaLio.RemoteInterface.DataClasses.ServerStatInfoGroup servStats = RemoteWrapper.GetStats(olUserLogin);
				foreach (string stat in reqStats)
				{
					// Keys match without regard to case, but the reply uses fixed casing. For
					// example "SMTP_isRunning" yields "SMTP_IsRunning=True", since bool.ToString
					// prints True or False.
					switch (stat.ToLowerInvariant())
					{
						case "smtp_isrunning":
							stats.Add("SMTP_IsRunning=" + RemoteServers.IsSMTPRunning.ToString());
							break;
						case "smtp_threadcount":
							stats.Add("SMTP_ThreadCount=" + servStats.CurrentStats.SmtpThreadCount);
							break;
						case "pop_isrunning":
							stats.Add("POP_IsRunning=" + RemoteServers.IsPOPRunning.ToString());
							break;
						case "pop_threadcount":
							stats.Add("POP_ThreadCount=" + servStats.CurrentStats.PopThreadCount);
							break;
						case "imap_isrunning":
							stats.Add("IMAP_IsRunning=" + RemoteServers.IsIMAPRunning.ToString());
							break;
						case "imap_threadcount":
							stats.Add("IMAP_ThreadCount=" + servStats.CurrentStats.ImapThreadCount);
							break;
						case "spool_isrunning":
							stats.Add("Spool_IsRunning=" + RemoteServers.IsSpoolRunning.ToString());
							break;
						case "spool_threadcount":
							// The spool thread count is read from RelayThreadCount in the
							// snapshot.
							stats.Add("Spool_ThreadCount=" + servStats.CurrentStats.RelayThreadCount);
							break;
						case "spool_messagecount":
							// The spool count is a separate remote call, made again each time the
							// key appears.
							stats.Add("Spool_MessageCount=" + RemoteWrapper.GetSpoolMessageCount(olUserLogin, false));
							break;
						case "server_uptime":
							// Uptime is the whole seconds since LastServiceStart, measured against
							// local time. For example, a start 90.6 seconds ago gives
							// "Server_Uptime=91". Math.Round rounds halves to even, so 90.5 gives
							// 90.
							stats.Add("Server_Uptime=" + Math.Round(DateTime.Now.Subtract(servStats.LastServiceStart).TotalSeconds));
							break;
                        // These four running flags are accepted although the parameter description
                        // does not list them.
                        case "ldap_isrunning":
                            stats.Add("LDAP_IsRunning=" + RemoteServers.IsLDAPRunning.ToString());
                            break;
                        case "popretrieval_isrunning":
                            stats.Add("POPRetrieval_IsRunning=" + RemoteServers.IsPopRetrievalRunning.ToString());
                            break;
                        case "imapretrieval_isrunning":
                            stats.Add("IMAPRetrieval_IsRunning=" + RemoteServers.IsIMAPRetrievalRunning.ToString());
                            break;
                        case "indexing_isrunning":
                            stats.Add("Indexing_IsRunning=" + RemoteServers.IsIndexingRunning.ToString());
                            break;
						default:
							// An unrecognized key is echoed with its original casing and an empty
							// value. Each request key therefore still gets exactly one reply
							// entry.
							stats.Add(stat + "=");
							break;
					}
				}
				
				// KeyValuePairs is only assigned here, so a failure part way through returns no
				// partial list.
				oReturn.KeyValuePairs = stats.ToArray();
			}
			catch (Exception)
			{
				// Every exception is reported as invalid settings, including a null reqStats
				// array, a null key or a failed statistics call.
				oReturn.ResultCode = -5;
                oReturn.Message = "One or more of the settings you have specified is invalid.";
				oReturn.Result = false;
				return oReturn;
			}
			return oReturn;
		}

        /// <summary>
        /// Returns the operational licensing mode that ZallaLio is running under.
        /// </summary>
        /// <param name="AuthUserName">The display name or user name of an administrative account</param>
        /// <param name="AuthPassword">The clear-text password associated with the AuthUserName</param>
        /// <returns>EditionResult</returns>
        [WebMethod(Description = "Returns the operational licensing mode that ZallaLio is running under")]
        public EditionResult GetEdition(string AuthUserName, string AuthPassword)
        {
            // GetEdition uses the same login gate, but its permission and failure codes differ
            // from the other methods.
            EditionResult oReturn = new EditionResult { Message = "", ResultCode = 0, Result = true };
            UserData olUserLogin = RemoteWrapper.Login(AuthUserName, AuthPassword, Context);

            if (olUserLogin == null)
            {
                oReturn.ResultCode = -20;
                oReturn.Message = "You have already attempted to log in too many times within a short period. You must wait a set amount of time before trying again. If you require assistance, please contact your email administrator.";
                oReturn.Result = false;
                return oReturn;
            }
            else if (olUserLogin == UserData.Empty)
            {
                oReturn.ResultCode = -1;
                oReturn.Message = "Failed to log in.";
                oReturn.Result = false;
                return oReturn;
            }

            // Here a non-admin gets -2, not the -20 used by the other methods.
            if (!olUserLogin.SecurityFlags.IsSystemAdmin)
            {
                oReturn.ResultCode = -2;
                oReturn.Message = "Invalid Permissions.";
                oReturn.Result = false;
                return oReturn;
            }

            try
            {
                // The license data is read straight from RemoteServers, without using the
                // logged-in user.
                ZallaLio.RemoteInterface.DataClasses.LicenseData licenseInfo = RemoteServers.GetLicenseInfo();
                // Enterprise maps to "ENT" and Professional to "PRO". Every other edition value,
                // including any added later, maps to "FREE".
                switch (licenseInfo.editionType)
                {
                    case EditionType.Enterprise:
                        oReturn.Edition = "ENT";
                        break;
                    case EditionType.Professional:
                        oReturn.Edition = "PRO";
                        break;
                    default:
                        oReturn.Edition = "FREE";
                        break;
                }

                return oReturn;
            }
            catch (Exception)
            {
                // A failure reading the license gives -3. Edition is left unset in that case.
                oReturn.ResultCode = -3;
                oReturn.Message = "Unable to retrieve edition.";
                oReturn.Result = false;
                return oReturn;
            }
        }

        /// <summary>
        /// Returns the number of messages in the spool.
        /// </summary>
        /// <param name="AuthUserName">The display name or user name of an administrative account</param>
        /// <param name="AuthPassword">The clear-text password associated with the AuthUserName</param>
        /// <returns>MessageCountResult</returns>
        [WebMethod(Description = "Returns the number of messages in the spool.")]
        public MessageCountResult GetSpoolMessageCount(
            string AuthUserName,
            string AuthPassword)
        {
            // GetSpoolMessageCount has the same login and admin gate as StartServices, including
            // the shared -20 code.
            MessageCountResult oReturn = new MessageCountResult { Message = "", ResultCode = 0, Result = true };
            UserData olUserLogin = RemoteWrapper.Login(AuthUserName, AuthPassword, Context);

            if (olUserLogin == null)
            {
                oReturn.ResultCode = -20;
                oReturn.Message = "You have already attempted to log in too many times within a short period. You must wait a set amount of time before trying again. If you require assistance, please contact your email administrator.";
                oReturn.Result = false;
                return oReturn;
            }
            else if (olUserLogin == UserData.Empty)
            {
                oReturn.ResultCode = -1;
                oReturn.Message = "Failed to log in.";
                oReturn.Result = false;
                return oReturn;
            }

            if (!olUserLogin.SecurityFlags.IsSystemAdmin)
            {
                oReturn.ResultCode = -20;
                oReturn.Message = "Invalid Permissions.";
                oReturn.Result = false;
                return oReturn;
            }
            try
            {
                // The count comes from the same RemoteWrapper call that RequestStatus uses for its
                // spool_messagecount key, with the same second argument.
                oReturn.messageCount = RemoteWrapper.GetSpoolMessageCount(olUserLogin, false);
            }
            catch (Exception)
            {
                // Any failure is reported with the generic invalid-settings message, whatever the
                // real cause was.
                oReturn.ResultCode = -5;
                oReturn.Message = "One or more of the settings you have specified is invalid.";
                oReturn.Result = false;
                return oReturn;
            }
            return oReturn;
        }
		
		/// <summary>
		/// Deletes the specified port from the server
		/// </summary>
		/// <param name="authUsername">The display name or user name of an administrative account</param>
		/// <param name="authPassword">The clear-text password associated with the AuthUserName</param>
		/// <param name="portId">The identifier of the port to delete. This can be obtained from the ListServerPorts function</param>
		/// <returns>GenericResult</returns>
		[WebMethod(Description = "Deletes a port from the server")]
		public GenericResult DeleteServerPort(
			string authUsername,
			string authPassword,
			[EvbeDex.Common.Attributes.WSD("The identifier of the port to delete. This can be obtained from the ListServerPorts function")] string portId)
		{
			// DeleteServerPort also uses lowercase parameter names. Its result reports failure
			// through the same three fields.
			GenericResult returnResults = new GenericResult { Message = "", ResultCode = 0, Result = true };
			UserData loginUser = RemoteWrapper.Login(authUsername, authPassword, Context);
			
			if (loginUser == null)
			{
				returnResults.ResultCode = -20;
				returnResults.Message = "You have already attempted to log in too many times within a short period. You must wait a set amount of time before trying again. If you require assistance, please contact your email administrator.";
				returnResults.Result = false;
				return returnResults;
			}	
			else if (loginUser == UserData.Empty)
			{
				returnResults.ResultCode = -1;
				returnResults.Message = "Failed to log in.";
				returnResults.Result = false;
				return returnResults;
			}
			
			
			if (!loginUser.SecurityFlags.IsSystemAdmin)
			{
				returnResults.ResultCode = -20;
				returnResults.Message = "Invalid Permissions.";
				returnResults.Result = false;
				return returnResults;
			}
			
			try
			{
				// The full binding configuration is loaded, changed in memory and then written
				// back as a whole.
				IPBindingManager bindings = RemoteWrapper.GetBindingInfo(loginUser);
				// The ID is the UID from ListServerPorts, or the NewID from AddServerPort.
				IPBindingPort port = bindings.GetPort(portId);
				// An unknown ID returns -2 before anything is written, so the configuration stays
				// unchanged.
				if (port == null)
				{
					returnResults.ResultCode = -2;
					returnResults.Message = string.Format("Unknown port ID: {0}", portId);
					returnResults.Result = false;
					return returnResults;
				}
				// Removing the port from the in-memory list has no effect until SetBindingInfo
				// saves the whole manager. If saving throws, the call reports -3.
				bindings.BindingPorts.Remove(port);
				RemoteWrapper.SetBindingInfo(loginUser, bindings);
			}
			catch (Exception ex)
			{
				returnResults.ResultCode = -3;
				returnResults.Message = "Unable to get server ports due to exception: " + ex.Message;
				returnResults.Result = false;
				return returnResults;
			}
			
			return returnResults;
		}
		
		/// <summary>
		/// Lists all ports currently setup on the server
		/// </summary>
		/// <param name="authUsername">The display name or user name of an administrative account</param>
		/// <param name="authPassword">The clear-text password associated with the AuthUserName</param>
		/// <returns>ServerPortListResult</returns>
		[WebMethod(Description = "Lists all ports currently setup on the server")]
		public ServerPortListResult ListServerPorts(
			string authUsername,
			string authPassword)
		{
			// ListServerPorts converts every stored binding port into a flat result for the
			// client.
			ServerPortListResult returnResults = new ServerPortListResult { Message = "", ResultCode = 0, Result = true };
			UserData loginUser = RemoteWrapper.Login(authUsername, authPassword, Context);
			
			if (loginUser == null)
			{
				returnResults.ResultCode = -20;
				returnResults.Message = "You have already attempted to log in too many times within a short period. You must wait a set amount of time before trying again. If you require assistance, please contact your email administrator.";
				returnResults.Result = false;
				return returnResults;
			}	
			else if (loginUser == UserData.Empty)
			{
				returnResults.ResultCode = -1;
				returnResults.Message = "Failed to log in.";
				returnResults.Result = false;
				return returnResults;
			}
			
			
			if (!loginUser.SecurityFlags.IsSystemAdmin)
			{
				returnResults.ResultCode = -20;
				returnResults.Message = "Invalid Permissions.";
				returnResults.Result = false;
				return returnResults;
			}
			
			try
			{
				IPBindingManager bindings = RemoteWrapper.GetBindingInfo(loginUser);
				// Select is lazy. AddRange enumerates it inside the try, so an exception thrown
				// while mapping a port is still caught below.
				returnResults.Ports.AddRange(bindings.BindingPorts.Select(bp =>
				{
					string encryption = "";
					// SSL is checked before TLS, so a port with both flags set is reported as
					// "ssl". A port with neither is reported as "".
					if (bp.IsSSL)
						encryption = "ssl";
					else if (bp.IsTls)
						encryption = "tls";
					
					string protocol = "";
					// Binding types outside these five cases leave Protocol as an empty string
					// rather than failing.
					switch (bp.Type)
					{
						case IPBindingType.SMTP:
							protocol = "SMTP";
							break;
						case IPBindingType.POP:
							protocol = "POP";
							break;
						case IPBindingType.IMAP:
							protocol = "IMAP";
							break;
						case IPBindingType.LDAP:
							protocol = "LDAP";
							break;
						case IPBindingType.SubmissionPort:
							protocol = "SubmissionPort";
							break;
					}
					
					// ID carries the binding UID, which DeleteServerPort expects as its portId.
					return new ServerPortResult
					{
						CertificatePath = bp.CertificatePath,
						Description = bp.Description,
						Encryption = encryption,
						ID = bp.UID,
						Name = bp.Name,
						Port = bp.Port,
						Protocol = protocol,
					};
				}));
			}
			catch (Exception ex)
			{
				returnResults.ResultCode = -3;
				returnResults.Message = "Unable to get server ports due to exception: " + ex.Message;
				returnResults.Result = false;
				return returnResults;
			}
			
			return returnResults;
		}
		
		/// <summary>
		/// Adds a port to the server
		/// </summary>
		/// <param name="authUsername">The display name or user name of an administrative account</param>
		/// <param name="authPassword">The clear-text password associated with the AuthUserName</param>
		/// <param name="protocol">The protocol assigned to the port.</param>
		/// <param name="certificatePath">If the port uses SSL or TLS, the path to the certificate on the server</param>
		/// <param name="encryption">The encryption method to use</param>
		/// <param name="name">A descriptive name for the port</param>
		/// <param name="port">The port number</param>
		/// <param name="description">A brief description of the port for display purposes</param>
		/// <returns>AddServerPortResult</returns>
		[WebMethod(Description = "Adds a port to the server")]
		public AddServerPortResult AddServerPort(
			string authUsername,
			string authPassword,
			[EvbeDex.Common.Attributes.WSD("The protocol assigned to the port.", "POP,SMTP,IMAP,LDAP,SubmissionPort")] string protocol,
			[EvbeDex.Common.Attributes.WSD("If the port uses SSL or TLS, the path to the certificate on the server")] string certificatePath,
			[EvbeDex.Common.Attributes.WSDOptional("The encryption method to use", "SSL,TLS")] string encryption,
			[EvbeDex.Common.Attributes.WSD("A descriptive name for the port")] string name,
			[EvbeDex.Common.Attributes.WSD("The port number")] int port,
			[EvbeDex.Common.Attributes.WSD("A brief description of the port for display purposes")] string description)
		{
			// AddServerPort validates all input before it loads any configuration. Rejected calls
			// therefore never read or write the bindings.
			AddServerPortResult returnResults = new AddServerPortResult { Message = "", ResultCode = 0, Result = true };
			UserData loginUser = RemoteWrapper.Login(authUsername, authPassword, Context);
			
			if (loginUser == null)
			{
				returnResults.ResultCode = -20;
				returnResults.Message = "You have already attempted to log in too many times within a short period. You must wait a set amount of time before trying again. If you require assistance, please contact your email administrator.";
				returnResults.Result = false;
				return returnResults;
			}	
			else if (loginUser == UserData.Empty)
			{
				returnResults.ResultCode = -1;
				returnResults.Message = "Failed to log in.";
				returnResults.Result = false;
				return returnResults;
			}
			
			
			if (!loginUser.SecurityFlags.IsSystemAdmin)
			{
				returnResults.ResultCode = -20;
				returnResults.Message = "Invalid Permissions.";
				returnResults.Result = false;
				return returnResults;
			}
			
			try
			{
				// Verify protocol
				if (!protocol.EqualsInvariant("pop") &&
				    !protocol.EqualsInvariant("smtp") &&
				    !protocol.EqualsInvariant("ldap") &&
				    !protocol.EqualsInvariant("imap") &&
				   	!protocol.EqualsInvariant("submissionport"))
				{
					// An unrecognized protocol returns -2 at once, before encryption or the
					// certificate are checked.
					returnResults.ResultCode = -2;
					returnResults.Message = "Unknown protocol. Expected POP, SMTP, IMAP, LDAP, or SubmissionPort.";
					returnResults.Result = false;
					return returnResults;
				}
				
				// Verify encryption
				if (protocol.EqualsInvariant("ldap"))
					encryption = string.Empty;
				// At this point LDAP has already had its encryption cleared, so it always passes
				// here and never needs a certificate. Null or empty means a plain, unencrypted
				// port. Any other value except ssl or tls returns -3.
				if (!encryption.EqualsInvariant("ssl") &&
				    !encryption.EqualsInvariant("tls") &&
				    !encryption.IsNullOrEmpty())
				{
					returnResults.ResultCode = -3;
					returnResults.Message = "Unknown encryption method. Expected SSL or TLS";
					returnResults.Result = false;
					return returnResults;
				}
				
				// Make sure there is a certificate if using SSL or TLS
				if (encryption.EqualsInvariant("ssl")  || encryption.EqualsInvariant("tls"))
				{
					// A certificate path is required only for SSL or TLS. A plain port keeps
					// whatever certificatePath was passed, even an empty one.
					if (certificatePath.IsNullOrEmpty())
					{
						returnResults.ResultCode = -4;
						returnResults.Message = "Certificate path must be set if using SSL or TLS";
						returnResults.Result = false;
						return returnResults;
					}
				}
				
				// The configuration is loaded only after every check above has passed.
				IPBindingManager bindings = RemoteWrapper.GetBindingInfo(loginUser);
				// The "n" format gives 32 hex digits with no hyphens. This UID identifies the port
				// for ListServerPorts and DeleteServerPort.
				string uid = Guid.NewGuid().ToString("n");

				// IsSSL and IsTls are both derived from the single encryption value, so at most
				// one of them is set. The port number is stored as given, and nothing here
				// compares it with existing ports.
				IPBindingPort newport = new IPBindingPort
				{
					CertificatePath = certificatePath,
					Description = description,
					IsSSL = encryption.EqualsInvariant("ssl"),
					IsTls = encryption.EqualsInvariant("tls"),
					Name = name,
					Port = port,
					UID = uid
				};

				// The protocol is lowercased so that it matches the lowercase case labels when the
				// binding type is chosen.
				switch (protocol.ToLowerInvariant())
				{
					case "pop":
						newport.Type = IPBindingType.POP;
						break;
					case "smtp":
						newport.Type = IPBindingType.SMTP;
						break;
					case "ldap":
						newport.Type = IPBindingType.LDAP;
						break;
					case "imap":
						newport.Type = IPBindingType.IMAP;
						break;
					case "submissionport":
						newport.Type = IPBindingType.SubmissionPort;
						break;
				}

				// The new port is appended and the whole configuration is written back. NewID is
				// set only after the write returns, so callers get an ID only for a saved port.
				bindings.BindingPorts.Add(newport);
				RemoteWrapper.SetBindingInfo(loginUser, bindings);
				returnResults.NewID = uid;
			}
			catch (Exception ex)
			{
				// A failure while loading or saving gives -5. NewID stays unset in that case.
				returnResults.ResultCode = -5;
				returnResults.Message = "Unable to add port due to exception: " + ex.Message;
				returnResults.Result = false;
				return returnResults;
			}
			
			return returnResults;
		}
		
		/// <summary>
		/// Gets the SMTP blocked senders in the server
		/// </summary>
		/// <param name="authUsername">The display name or user name of an administrative account</param>
		/// <param name="authPassword">The clear-text password associated with the AuthUserName</param>
		/// <returns>SMTPBlockedSenderListResult</returns>
		[WebMethod(Description = "Returns a list of currently blocked SMTP senders")]
		public SMTPBlockedSenderListResult GetSMTPBlockedSenders(
			string authUsername,
			string authPassword)
		{
			// GetSMTPBlockedSenders uses the same login and admin gate as the other methods.
			SMTPBlockedSenderListResult returnResults = new SMTPBlockedSenderListResult { Message = "", ResultCode = 0, Result = true };
			UserData loginUser = RemoteWrapper.Login(authUsername, authPassword, Context);
			
			if (loginUser == null)
			{
				returnResults.ResultCode = -20;
				returnResults.Message = "You have already attempted to log in too many times within a short period. You must wait a set amount of time before trying again. If you require assistance, please contact your email administrator.";
				returnResults.Result = false;
				return returnResults;
			}	
			else if (loginUser == UserData.Empty)
			{
				returnResults.ResultCode = -1;
				returnResults.Message = "Failed to log in.";
				returnResults.Result = false;
				return returnResults;
			}
			
			
			if (!loginUser.SecurityFlags.IsSystemAdmin)
			{
				returnResults.ResultCode = -20;
				returnResults.Message = "Invalid Permissions.";
				returnResults.Result = false;
				return returnResults;
			}
			
			try
			{
				// Only rules that block an email address on incoming mail are kept. IP-based rules
				// and outgoing rules are left out of the list.
				IEnumerable<SmtpBlockRule> blocks = RemoteWrapper.GetSmtpBlockRules(loginUser).Where(r => r.Type == SmtpBlockRuleType.EmailAddress && r.Direction == SmtpBlockRuleDirection.Incoming);
				
				// Each kept rule becomes a pair of the blocked address and its description. The
				// lazy query is enumerated here, inside the try.
				returnResults.SMTPBlockedSenders.AddRange(blocks.Select(block =>
				                                                         new SMTPBlockedSenderResult
				                                                         {
					BlockedSender = block.AddressToBlock,
					Description = block.Description
				}));
			}
			catch (Exception ex)
			{
				// A failure while reading or filtering the rules gives -5 with the exception text,
				// and no partial list is returned.
				returnResults.ResultCode = -5;
				returnResults.Message = "Unable to retrieve SMTP blocked senders due to exception: " + ex.Message;
				returnResults.Result = false;
				return returnResults;
			}
			
			return returnResults;
		}
	}
}
