/*
 * Exposes system-administrator web methods over domains: changing a domain's settings from
 * 'key=value' strings, deleting a domain together with its users' spell files and its domain
 * aliases, and listing domains, domain aliases and per-domain counts or properties. Every method
 * starts with the same gate. RemoteWrapper.Login is called with the caller's credentials. A null
 * result is reported as the throttled case (-20), UserData.Empty as a failed login (-1), and a
 * user without IsSystemAdmin as -20 with a permissions message. Only after that gate is the
 * returned UserData passed into the RemoteWrapper calls that do the reads and writes. Exceptions
 * from those calls are caught and reported through ResultCode, Message and Result, with 0 and true
 * meaning success.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using System.Web;
using System.Web.Services;
using System.Web.Services.Protocols;
using System.IO;
using EvbeDex.Web;
using EvbeDex.Web.Authentication;
using RenbeRix.HelperClasses;
using ZallaLio.RemoteInterface.DataClasses;
using ZallaLio.Config.Delivery;
using ZallaLio.Config.Throttling;

namespace RenbeRix.Services
{
    /// <summary>
    /// This web service handles all functions dealing with domains.
    /// </summary>
    public partial class svcDomainAdmin : System.Web.Services.WebService
    {
        #region General Sets and Gets
        /// <summary>
        /// Updates the settings for a specified domain.
        /// </summary>
        /// <param name="DomainName">The name of the domain to modify.</param>
        /// <param name="newSettings">An array of 'key=value' pairs of settings to change.  Key can be any of the items defined in the GetRequestedDomainSettings function.</param>
        /// <returns></returns>
        [WebMethod(Description = "Updates the settings for a specified domain.")]
        [EvbeDex.Common.Attributes.WebMethodInput("DomainName", "The name of the domain to modify.")]
        [EvbeDex.Common.Attributes.WebMethodInput("newSettings", "An array of 'key=value' pairs of settings to change.  Key can be any of the items defined in the GetRequestedDomainSettings function.")]
        public GenericResult SetRequestedDomainSettings(string AuthUserName, string AuthPassword, string DomainName, string[] newSettings)
        {
            // The result starts as a success with an empty Message; each failure branch below
            // overwrites all three fields, so a call that hits no branch returns ResultCode 0.
            GenericResult retVal = new GenericResult();
            retVal.Message = "";
            retVal.ResultCode = 0;
            retVal.Result = true;

            // Login has three outcomes handled in order: null means too many recent attempts,
            // UserData.Empty means bad credentials, and anything else is a logged-in user who must
            // still be a system admin. The throttle case and the permission case both use -20, so
            // only Message tells them apart.
            UserData loginData = RemoteWrapper.Login(AuthUserName, AuthPassword, Context);
            if (loginData == null)
            {
                retVal.ResultCode = -20;
                retVal.Message = "You have already attempted to log in too many times within a short period. You must wait a set amount of time before trying again. If you require assistance, please contact your email administrator.";
                retVal.Result = false;
                // Each login failure returns at once, so the domain settings are never loaded for
                // a caller who is not a logged-in system admin.
                return retVal;
            }
            else if (loginData == UserData.Empty)
            {
                retVal.ResultCode = -1;
                retVal.Message = "Failed to log in.";
                retVal.Result = false;
                return retVal;
            }
            else
            {
                if (!loginData.SecurityFlags.IsSystemAdmin)
                {
                    retVal.ResultCode = -20;
                    retVal.Message = "Invalid Permissions.";
                    retVal.Result = false;
                    return retVal;
                }
            }

			// Declared outside the try so the save step after it can use the object; the outer
			// catch returns, so the save runs only once the settings were loaded and the loop
			// finished.
			DomainSettingsData domainSettings;
			try
			{
				// The current settings are loaded first and only the listed keys are changed on
				// this object, so keys not named in newSettings keep their stored values when the
				// whole object is written back.
				domainSettings = RemoteWrapper.GetDomainSettings(loginData, DomainName);

				// Scratch out-targets for the TryParse calls in the throttle cases; every TryParse
				// overwrites them, so these starting values never reach a setting.
				ZallaLio.Config.Throttling.ThrottlingActions throttlingAction = ThrottlingActions.Reject;
				Boolean tmpEnabled = false;

				// A null newSettings array, or a null entry reaching Split, throws outside the
				// inner try, so the outer catch reports -4 and nothing is saved.
				foreach (string newSetting in newSettings)
				{
					// The limit of 2 splits only at the first '=', so "catchall=a=b" gives key
					// "catchall" and value "a=b". An entry with no '=' yields one part and is
					// skipped without any error being reported.
					string[] nameValPair = newSetting.Split(new Char[] { '=' }, 2);
					if (nameValPair.Length == 2)
					{
						// This inner catch makes each entry independent. A value that fails to
						// parse, such as "maxusers=ten", leaves only that setting unchanged and
						// processing moves on to the next entry. The call then reports -4 with
						// Result false.
						try
						{
							// Keys are matched after trimming and lower-casing with the invariant
							// culture, so " MaxUsers " hits "maxusers". A key that matches no case
							// falls through the switch and is ignored without an error.
							switch (nameValPair[0].Trim().ToLowerInvariant())
							{
								case "bypassgreylisting":
									// Boolean.Parse accepts only true or false in any casing; a
									// value such as "yes" or "1" throws a FormatException, which
									// the inner catch turns into -4.
									domainSettings.BypassGreyListing = Boolean.Parse(nameValPair[1].Trim());
									break;
								case "catchall":
									 domainSettings.CatchAll = nameValPair[1].Trim();
									break;
								case "deliverpostmastertodomainadmin":
									domainSettings.DeliverPostmasterToDomainAdmin = Boolean.Parse(nameValPair[1].Trim());
									break;
								case "domainurl":
									domainSettings.DomainUrl = nameValPair[1].Trim();
									break;
								case "enableemailreports":
									domainSettings.EnableEmailReports = Boolean.Parse(nameValPair[1].Trim());
									break;
								case "enablepopretrieval":
									domainSettings.EnablePopRetrieval = Boolean.Parse(nameValPair[1].Trim());
									break;
                                case "enableimapretrieval":
                                    domainSettings.EnableImapRetrieval = Boolean.Parse(nameValPair[1].Trim());
                                    break;
								case "enablesmtpaccounts":
									domainSettings.EnableSmtpAccounts = Boolean.Parse(nameValPair[1].Trim());
									break;
								case "enablexmpp":
									domainSettings.EnableXmpp = Boolean.Parse(nameValPair[1].Trim());
									break;
								case "customlogindisplay":
									domainSettings.CustomLoginDisplay = Boolean.Parse(nameValPair[1].Trim());
									break;
								case "isenabled":
									// Convert.ToBoolean on a non-null string follows the same
									// true/false rule as Boolean.Parse, so these keys accept and
									// reject the same values as the ones above.
									domainSettings.IsEnabled = Convert.ToBoolean(nameValPair[1].Trim());
									break;
								case "ldapdisallowoptout":
									domainSettings.LDAPDisallowOptOut = Convert.ToBoolean(nameValPair[1].Trim());
									break;
								case "listcommandaddress":
									domainSettings.ListCommandAddress = nameValPair[1].Trim();
									break;
								case "maxaliases":
									// Convert.ToInt32 throws on non-numeric text and on values
									// outside the Int32 range, for example "3000000000", and the
									// inner catch reports -4 for either.
									domainSettings.MaxAliases = Convert.ToInt32(nameValPair[1].Trim());
									break;
								case "maxdomainaliases":
									domainSettings.MaxDomainAliases = Convert.ToInt32(nameValPair[1].Trim());
									break;
								case "maxlists":
									domainSettings.MaxLists = Convert.ToInt32(nameValPair[1].Trim());
									break;
								case "maxmessages":
									domainSettings.MaxMessages = Convert.ToInt32(nameValPair[1].Trim());
									break;
								case "maxmessagesize":
									domainSettings.MaxMessageSize = Convert.ToInt32(nameValPair[1].Trim());
									break;
								case "maxrecipients":
									domainSettings.MaxRecipients = Convert.ToInt32(nameValPair[1].Trim());
									break;
								case "maxsize":
									// MaxSize is parsed as Int64, so unlike the other limits here
									// it accepts values above 2147483647.
									domainSettings.MaxSize = Convert.ToInt64(nameValPair[1].Trim());
									break;
								case "maxpopretrievalaccounts":
									domainSettings.MaxPopRetrievalAccounts = Convert.ToInt32(nameValPair[1].Trim());
									break;
								case "maximapretrievalaccounts":
									domainSettings.MaxImapRetrievalAccounts = Convert.ToInt32(nameValPair[1].Trim());
									break;
								case "maxusers":
									domainSettings.MaxUsers = Convert.ToInt32(nameValPair[1].Trim());
									break;
								case "requiresmtpauthentication":
									domainSettings.RequireSmtpAuthentication = Convert.ToBoolean(nameValPair[1].Trim());
									break;
								case "serverip":
									domainSettings.OutgoingIP = nameValPair[1].Trim();
									break;
                                case "serveripv6":
                                    domainSettings.OutgoingIPv6 = nameValPair[1].Trim();
                                    break;
								case "sharedcalendar":
									domainSettings.SharedCalendars = Convert.ToBoolean(nameValPair[1].Trim());
									break;
								case "sharedcontact":
									domainSettings.SharedContacts = Convert.ToBoolean(nameValPair[1].Trim());
									break;
								case "sharedfolder":
									domainSettings.SharedFolders = Convert.ToBoolean(nameValPair[1].Trim());
									break;
								case "sharedgal":
									domainSettings.SharedGlobalAddressList = Convert.ToBoolean(nameValPair[1].Trim());
									break;
								case "sharednotes":
									domainSettings.SharedNotes = Convert.ToBoolean(nameValPair[1].Trim());
									break;
								case "sharedtasks":
									domainSettings.SharedTasks = Convert.ToBoolean(nameValPair[1].Trim());
									break;
								case "showcalendar":
									domainSettings.ShowCalendar = Convert.ToBoolean(nameValPair[1].Trim());
									break;
								case "showcontacts":
									domainSettings.ShowContacts = Convert.ToBoolean(nameValPair[1].Trim());
									break;
								case "showcontentfilteringmenu":
									domainSettings.ShowContentFilteringMenu = Convert.ToBoolean(nameValPair[1].Trim());
									break;
								case "showdomainaliasmenu":
									domainSettings.ShowDomainAliasMenu = Convert.ToBoolean(nameValPair[1].Trim());
									break;
								case "showlistmenu":
									domainSettings.ShowListMenu = Convert.ToBoolean(nameValPair[1].Trim());
									break;
								case "shownotes":
									domainSettings.ShowNotes = Convert.ToBoolean(nameValPair[1].Trim());
									break;
                                case "syncml":
                                    domainSettings.SyncML = Convert.ToBoolean(nameValPair[1].Trim());
                                    break;
								case "showspammenu":
									domainSettings.ShowSpamMenu = Convert.ToBoolean(nameValPair[1].Trim());
									break;
								case "showtasks":
									domainSettings.ShowTasks = Convert.ToBoolean(nameValPair[1].Trim());
									break;
								case "spamresponderoption":
									// Enum.Parse is called without ignoreCase, so the text must
									// match a RelayForwardSpamType name in its exact casing or be
									// a numeric value; anything else throws and is reported as -4.
									domainSettings.SpamRelayOption = (ZallaLio.Config.Delivery.RelayForwardSpamType)Enum.Parse(typeof(ZallaLio.Config.Delivery.RelayForwardSpamType), nameValPair[1]);
									break;
								case "spamforwardoption":
									domainSettings.SpamForwardOption = (ZallaLio.Config.Delivery.RelayForwardSpamType)Enum.Parse(typeof(ZallaLio.Config.Delivery.RelayForwardSpamType), nameValPair[1]);
									break;
								case "autoresponderrestriction":
									// The stored flag is the inverse of the value:
									// "autoresponderrestriction=true" sets
									// AllowUnlimitedAutoResponders to false, and "false" sets it
									// to true.
									domainSettings.AllowUnlimitedAutoResponders = !Boolean.Parse(nameValPair[1]);
									break;
								case "showuserreports":
									domainSettings.ShowUserReports = Boolean.Parse(nameValPair[1]);
									break;
								case "showdomainreports":
									domainSettings.ShowDomainReports = Boolean.Parse(nameValPair[1]);
									break;
								case "enablecatchalls":
                                    // The boolean value is mapped onto CatchAllRestrictionLevel:
                                    // true gives Enabled and false gives Disabled.
                                    domainSettings.CaRestrictionLevel = Boolean.Parse(nameValPair[1])
                                        ? ZallaLio.Config.Delivery.CatchAllRestrictionLevel.Enabled 
                                        : ZallaLio.Config.Delivery.CatchAllRestrictionLevel.Disabled;
									break;
								case "enabledomainkeys":
									// Both "enabledomainkeys" and "enablemailsigning" write
									// EnableMailSigning, so if both appear in one call the later
									// entry in the array wins.
									domainSettings.EnableMailSigning = Boolean.Parse(nameValPair[1]);
									break;
								case "enablemailsigning":
									domainSettings.EnableMailSigning = Boolean.Parse(nameValPair[1]);
									break;
								case "enabledkimsigning":
									domainSettings.EnableDkimSigningDomainAdmin = Boolean.Parse(nameValPair[1]);
									break;
                                case "enablechathistory":
                                    domainSettings.EnableDomainHistory = Boolean.Parse(nameValPair[1]);
                                    break;
                                case "enableactivesyncaccountmanagement":
                                    domainSettings.EnableActiveSyncAccountManagement = Boolean.Parse(nameValPair[1]);
                                    break;
                                case "maxactivesyncaccounts":
                                    // Int32.Parse on a non-null string follows the same rules as
                                    // Convert.ToInt32: non-numeric or out-of-range text throws and
                                    // gives -4.
                                    domainSettings.MaxActiveSyncAccounts = Int32.Parse(nameValPair[1]);
                                    break;
								case "maxbouncesreceivedperhour":
									// The throttle limits are fields on the nested
									// ThrottleSettings object. An exception while setting one,
									// including a null ThrottleSettings, is caught by the inner
									// catch like any other bad entry.
									domainSettings.ThrottleSettings.bouncesPerHour = Convert.ToInt32(nameValPair[1].Trim());
									break;
								case "maxbouncesreceivedperhouraction":
								case "maxbouncesreceivedperhourenabled":
									// The action key and the enabled key share one body. The value
									// is first tried as a ThrottlingActions name, ignoring case,
									// and then as a boolean.
									// "maxbouncesreceivedperhourenabled=true" is not an enum name,
									// so it parses as true and sets Delay, while "false" sets
									// Reject. If neither parse succeeds, nothing changes, and
									// because TryParse does not throw, no error is reported.
									if (Enum.TryParse(nameValPair[1].Trim(), true, out throttlingAction))
										domainSettings.ThrottleSettings.bouncesAction = throttlingAction;
									else if (Boolean.TryParse(nameValPair[1], out tmpEnabled))
										domainSettings.ThrottleSettings.bouncesAction = tmpEnabled ? ThrottlingActions.Delay : ThrottlingActions.Reject;
									break;
								case "maxmessagesperhour":
									domainSettings.ThrottleSettings.messagesPerHour = Convert.ToInt32(nameValPair[1].Trim());
									break;
								case "maxmessagesperhouraction":
								case "maxmessagesperhourenabled":
									// The same two-step parse as the bounce case, applied to
									// messagesAction.
									if (Enum.TryParse(nameValPair[1].Trim(), true, out throttlingAction))
										domainSettings.ThrottleSettings.messagesAction = throttlingAction;
									else if (Boolean.TryParse(nameValPair[1], out tmpEnabled))
										domainSettings.ThrottleSettings.messagesAction = tmpEnabled ? ThrottlingActions.Delay : ThrottlingActions.Reject;
									break;
								case "maxsmtpoutbandwidthperhour":
									domainSettings.ThrottleSettings.bandwidthPerHour = Convert.ToInt32(nameValPair[1].Trim());
									break;
								case "maxsmtpoutbandwidthperhouraction":
								case "maxsmtpoutbandwidthperhourenabled":
									// The same two-step parse, applied to bandwidthAction.
									if (Enum.TryParse(nameValPair[1].Trim(), true, out throttlingAction))
										domainSettings.ThrottleSettings.bandwidthAction = throttlingAction;
									else if (Boolean.TryParse(nameValPair[1], out tmpEnabled))
										domainSettings.ThrottleSettings.bandwidthAction = tmpEnabled ? ThrottlingActions.Delay : ThrottlingActions.Reject;
									break;
								case "throttlingactionbandwidth":
									// These keys set the same action fields as the *action keys
									// above, but through Enum.Parse without ignoreCase, so "Delay"
									// works where "delay" throws and yields -4. If one call names
									// both forms for the same field, the later array entry wins.
									domainSettings.ThrottleSettings.bandwidthAction = (ZallaLio.Config.Throttling.ThrottlingActions)Enum.Parse(typeof(ZallaLio.Config.Throttling.ThrottlingActions), nameValPair[1]);
									break;
								case "throttlingactionbounces":
									domainSettings.ThrottleSettings.bouncesAction = (ZallaLio.Config.Throttling.ThrottlingActions)Enum.Parse(typeof(ZallaLio.Config.Throttling.ThrottlingActions), nameValPair[1]);
									break;
								case "throttlingactionmessage":
									domainSettings.ThrottleSettings.messagesAction = (ZallaLio.Config.Throttling.ThrottlingActions)Enum.Parse(typeof(ZallaLio.Config.Throttling.ThrottlingActions), nameValPair[1]);
									break;
								case "enabledomainuserservicecontrol":
									domainSettings.EnableDomainUserServiceControl = Boolean.Parse(nameValPair[1]);
									break;
								case "enablefilestorage":
									domainSettings.EnableFileStorage = Boolean.Parse(nameValPair[1]);
									break;
								case "restrictedevents":
									// The value is a comma-separated list of integer event IDs,
									// and it replaces the whole RestrictedEvents list. Items that
									// are not integers are dropped without error. "1, 2,x" gives
									// [1, 2], since Int32.TryParse allows the surrounding space,
									// and an empty value gives an empty list that clears the
									// restrictions.
									string[] restrictedEvts = nameValPair[1].Trim().Split(',');
									var restrictions = new List<Int32>();
									foreach (string evt in restrictedEvts)
									{
										int evtID;
										if (Int32.TryParse(evt, out evtID))
											restrictions.Add(evtID);
									}
									domainSettings.RestrictedEvents = restrictions;
									break;
                                case "locationtype":
                                    // This parse ignores case, unlike the spam and throttle enum
                                    // keys, so any casing of a DomainLocationType name is
                                    // accepted.
                                    domainSettings.DomainLocation = (ZallaLio.Common.Config.Delivery.DomainLocationType)Enum.Parse(typeof(ZallaLio.Common.Config.Delivery.DomainLocationType), nameValPair[1], true);
                                    break;
                                case "locationhostaddress":
                                    // The host address is stored exactly as given, without the
                                    // Trim that most string settings above apply.
                                    domainSettings.DomainLocationAddress = nameValPair[1];
                                    break;
								case "locationdeliverlocally":
									domainSettings.DeliverLocallyForExternalDomain = Boolean.Parse(nameValPair[1]);
									break;
							}
						}
						catch
						{
							// Catching here without rethrowing keeps the loop going. Result
							// becomes false, but the settings object still reaches the save step
							// below, so the valid entries from the same call are stored.
							retVal.ResultCode = -4;
							retVal.Message = "One or more of the settings you have specified is invalid.";
							retVal.Result = false;
						}
					}
				}
			}
			catch
			{
				// Reached when GetDomainSettings throws, or when newSettings or one of its entries
				// is null. The method returns without calling SetDomainSettings, so nothing is
				// written.
				retVal.ResultCode = -4;
				retVal.Message = "One or more of the settings you have specified is invalid.";
				retVal.Result = false;
				return retVal;
			}

			try
			{
				// The modified object is written back in one call after the loop. If this succeeds
				// after an inner-catch failure, the caller still gets -4 with Result false even
				// though the other entries were stored. If it fails, -3 replaces any earlier -4.
				RemoteWrapper.SetDomainSettings(loginData, DomainName, domainSettings);
			}
			catch
			{
				retVal.ResultCode = -3;
				retVal.Message = "Failed apply the settings for '" + DomainName + "'";
				retVal.Result = false;
			}

			return retVal;
        }

		/// <summary>
		/// Deletes the specified domain, optionally removing data files.
		/// </summary>
		/// <param name="DomainName">The name of the domain to delete.</param>
		/// <param name="DeleteFiles">True to permanently delete all email and configuration data for the domain.</param>
		/// <returns></returns>
		[WebMethod(Description = "Deletes the specified domain, optionally removing data files.")]
		[EvbeDex.Common.Attributes.WebMethodInput("DomainName", "The name of the domain to delete.")]
		[EvbeDex.Common.Attributes.WebMethodInput("DeleteFiles", "True to permanently delete all email and configuration data for the domain.")]
		public GenericResult DeleteDomain(string AuthUserName, string AuthPassword, string DomainName, bool DeleteFiles)
		{
			// Unlike the method above, the login branches here do not return. They set Result
			// false and fall through to the check before alias cleanup, which returns the error.
			GenericResult retVal = new GenericResult();
            retVal.Message = "";
			retVal.ResultCode = 0;
			retVal.Result = true;

			UserData loginData = RemoteWrapper.Login(AuthUserName, AuthPassword, Context);
			if (loginData == null)
			{
				retVal.ResultCode = -20;
				retVal.Message = "You have already attempted to log in too many times within a short period. You must wait a set amount of time before trying again. If you require assistance, please contact your email administrator.";
				retVal.Result = false;
			}
			else if (loginData == UserData.Empty)
			{
				retVal.ResultCode = -1;
				retVal.Message = "Failed to log in.";
				retVal.Result = false;
			}
			else if (!loginData.SecurityFlags.IsSystemAdmin)
			{
				retVal.ResultCode = -20;
				retVal.Message = "Invalid Permissions.";
				retVal.Result = false;
			}
			else
			{
				try
				{
					// Get a list of smarthost domain aliases and check if the given domain is itself a domain alias.
					var domainAliasesList = RemoteWrapper.GetSmarthostAllDomainAliases(loginData);
					// Names are compared with EqualsInvariant. A match means the name belongs to a
					// domain alias, and the call is refused with -2 and a message pointing to the
					// alias service; no domain or file is touched.
					var matchingDomainAlias = domainAliasesList.FirstOrDefault(p => p.name.EqualsInvariant(DomainName));

					if (matchingDomainAlias != null)
					{
						string domainAliasName = matchingDomainAlias.name;
						string domainName = matchingDomainAlias.domainName;

						retVal.ResultCode = -2;
						retVal.Message = "Failed to delete the domain; '" + domainAliasName + "' is a domain alias of '" + domainName + "'. To delete a domain alias, please use svcDomainAliasAdmin.DeleteDomainAlias";
						retVal.Result = false;
					}
					else
					{
						// The user list is read before the domain is deleted, so the spell-file
						// cleanup below works from the domain's users as they were before
						// deletion.
						UserData[] users = RemoteWrapper.ListUsers(loginData, DomainName);
						RemoteWrapper.DeleteDomain(loginData, DomainName, DeleteFiles);

						// Spell files are removed whether DeleteFiles is true or false; if the
						// spell folder does not exist, this cleanup is skipped.
						string spellPath = WebPath.PhysicalSpellPath;

						if (Directory.Exists(spellPath))
						{
							// The file list is read once, and the same list is then checked
							// against every user.
							string[] files = Directory.GetFiles(spellPath);

							foreach (UserData u in users)
							{
								foreach (String file in files)
								{
									// A file matches when its full path contains the user's email
									// address as a substring. The break stops at the first match,
									// so at most one spell file is deleted per user.
									if (file.Contains(u.EmailAddress))
									{
										File.Delete(file);
										break;
									}

								}
							}
						}
					}
				}
				catch (Exception ex)
				{
					// Any exception in the try block lands here, including one from the spell-file
					// cleanup after the remote delete has already run. The result is -2, and the
					// alias cleanup below is skipped.
					retVal.ResultCode = -2;
					retVal.Message = "Failed to delete the domain '" + DomainName + "'";
					retVal.Result = false;
				}
			}

			//finish delete by deleting any aliases that may exist, just in case. Ignore failures
			if (retVal.Result == false)
			{
				// Returning on any failure also keeps the alias cleanup from running with a null
				// or empty loginData.
				return retVal;
			}

			try
			{
				// Aliases of the deleted domain are removed one by one by name. An exception from
				// either call ends the loop and is swallowed, so the method still reports success
				// even if some aliases were not removed.
				DomainAliasData[] aliases = RemoteWrapper.GetDomainAliases(loginData, DomainName);
				for (int i = 0; i < aliases.Length; i++)
				{
					RemoteWrapper.DeleteDomainAlias(loginData, aliases[i].Name);
				}												
			} 
			catch { }

			return retVal;
		}

		/// <summary>
        /// Returns a list of domains with property set<br/>
        /// </summary>
        /// <returns>Returns a GenericPropertyResult which holds an array of PropertyResultData objects.  Name will be the domain name and Properties will hold key=value pairs of the properties of the requested domain</returns>
        /// <param name="PropertyKeys">An array of 'keys' of settings to retrieve. Possible values are: <ul><li>altsmtpport - Alternate SMTP port</li><li>altsmtpportenabled - Enable alternate SMTP port</li><li>autoresponderrestriction - Limit auto-responders tonce per day per sender</li><li>bypassgreylisting - Bypass greylisting</li><li>catchall - Name of the catch-all alias</li><li>domainurl - Logout URL</li><li>enablecatchalls - Enable catch-alls</li><li>enablemailsigning - Enables mailing signing (Domain Keys and DKIM)</li><li>enabledomainkeysigning - Enable Domain Keys signing</li><li>enabledkimsigning - Enable DKIM signing</li><li>enabledomainuserservicecontrol - Enables control of Service Access Control</li><li>enableemailreports - Enable email reports</li><li>enablepopretrieval - Enable POP retrieval</li><li>enableimapretrieval - Enable IMAP retrieval</li><li>enablesmtpaccounts - Enable SMTP accounts</li><li>enablexmpp - Enable XMPP communication<li>enableactivesyncaccountmanagement - Enable domain-level ActiveSync management<li>maxactivesyncaccounts - Max ActiveSync accounts.  This limit is enforced only when adding new accounts.  Before lowering limit through the API, check that the domain isn't over the limit already using functions in svcUserAdmin.asmx.<li>enablechathistory - Enable domain chat history<li>imapport - IMAP port</li><li>acceptmail - Does the domain accept mail</li><li>isenabled - Domain enabled</li><li>ldapport - LDAP port</li><li>listcommandaddress - Listserv command address</li><li>locationtype - Server location type: local, externalmx, externalhostaddress</li><li>locationhostaddress - External server host address (IP or FQDN)</li><li>locationdeliverlocally - Enable local message delivery if user exists</li><li>maxaliases - Maximum aliases, 0=unlimited</li><li>maxdomainaliases - Maximum domain aliases, 0=unlimited</li><li>maximapretrievalaccounts - Maximum IMAP retrieval accounts, 0=unlimited</li><li>maxlists - Maximum mailing lists, 0=unlimited</li><li>maxmessagesize - Maximum message size, 0=unlimited</li><li>maxbouncesreceivedperhour - Maximum bounce messages received per hour</li><li>maxbouncesreceivedperhourenabled - Enable max bounce messages throttling</li><li>maxbouncesreceivedperhouraction - Max bounce messages throttling action: none, delay, reject</li><li>maxmessagesperhour - Maximum outgoing messages allowed per hour</li><li>maxmessagesperhourenabled - Enable max outgoing messages throttling</li><li>maxmessagesperhouraction - Max outgoing messages throttling action: none, delay, reject</li><li>maxsmtpoutbandwidthperhour - Maximum SMTP out bandwidth allowed per hour (MB)</li><li>maxsmtpoutbandwidthperhourenabled - Enable max bandwidth throttling</li><li>maxsmtpoutbandwidthperhouraction - Max bandwidth throttling action: none, delay, reject</li><li>maxrecipients - Maximum recipients per message, 0=unlimited</li><li>maxsize - Maximum domain size (KB), 0=unlimited</li><li>maxusers - Maximum users, 0=unlimited</li><li>popport - POP port</li><li>requiresmtpauthentication - Require SMTP authentication</li><li>serverip - IP address</li><li>serveripv6 - IPv6 address</li><li>sharedcalendar - Enable shared calendars</li><li>sharedcontact - Enable shared contacts</li><li>sharedfolder - Enable shared folders</li><li>sharednotes - Enable shared notes</li><li>sharedtasks - Enable shared tasks</li><li>sharedgal - Enable Global Address List</li><li>showcalendar - Enable calendaring</li><li>showcontacts - Enable contacts</li><li>showcontentfilteringmenu - Enable content filters</li><li>showdomainaliasmenu - Enable domain aliases</li><li>showdomainreports - Enable domain reports</li><li>shownotes - Enable notes</li><li>showuserreports - Enable user reports</li><li>showtasks - Enable tasks</li><li>showlistmenu - Enable mailing lists</li><li>showspammenu - Enable spam options</li><li>smtpport - SMTP port</li><li>spamresponderoption - Auto-responder spam restriction: none, low, medium, high</li><li>spamforwardoption - Forward spam restriction: none, low, medium, high</li></ul></param>        
        [WebMethod(Description = "Returns a list of domains with property set")]
        [EvbeDex.Common.Attributes.WebMethodInput("PropertyKeys", "An array of 'keys' of settings to retrieve. Possible values are: <ul><li>altsmtpport - Alternate SMTP port</li><li>altsmtpportenabled - Enable alternate SMTP port</li><li>autoresponderrestriction - Limit auto-responders tonce per day per sender</li><li>bypassgreylisting - Bypass greylisting</li><li>catchall - Name of the catch-all alias</li><li>domainurl - Logout URL</li><li>enablecatchalls - Enable catch-alls</li><li>enablemailsigning - Enables mailing signing (Domain Keys and DKIM)</li><li>enabledomainkeysigning - Enable Domain Keys signing</li><li>enabledkimsigning - Enable DKIM signing</li><li>enabledomainuserservicecontrol - Enables control of Service Access Control</li><li>enableemailreports - Enable email reports</li><li>enablepopretrieval - Enable POP retrieval</li><li>enableimapretrieval - Enable IMAP retrieval</li><li>enablesmtpaccounts - Enable SMTP accounts</li><li>enablexmpp - Enable XMPP communication<li>enableactivesyncaccountmanagement - Enable domain-level ActiveSync management<li>maxactivesyncaccounts - Max ActiveSync accounts.  This limit is enforced only when adding new accounts.  Before lowering limit through the API, check that the domain isn't over the limit already using functions in svcUserAdmin.asmx.<li>enablechathistory - Enable domain chat history<li>imapport - IMAP port</li><li>acceptmail - Does the domain accept mail</li><li>isenabled - Domain enabled</li><li>ldapport - LDAP port</li><li>listcommandaddress - Listserv command address</li><li>locationtype - Server location type: local, externalmx, externalhostaddress</li><li>locationhostaddress - External server host address (IP or FQDN)</li><li>locationdeliverlocally - Enable local message delivery if user exists</li><li>maxaliases - Maximum aliases, 0=unlimited</li><li>maxdomainaliases - Maximum domain aliases, 0=unlimited</li><li>maximapretrievalaccounts - Maximum IMAP retrieval accounts, 0=unlimited</li><li>maxlists - Maximum mailing lists, 0=unlimited</li><li>maxmessagesize - Maximum message size, 0=unlimited</li><li>maxbouncesreceivedperhour - Maximum bounce messages received per hour</li><li>maxbouncesreceivedperhourenabled - Enable max bounce messages throttling</li><li>maxbouncesreceivedperhouraction - Max bounce messages throttling action: none, delay, reject</li><li>maxmessagesperhour - Maximum outgoing messages allowed per hour</li><li>maxmessagesperhourenabled - Enable max outgoing messages throttling</li><li>maxmessagesperhouraction - Max outgoing messages throttling action: none, delay, reject</li><li>maxsmtpoutbandwidthperhour - Maximum SMTP out bandwidth allowed per hour (MB)</li><li>maxsmtpoutbandwidthperhourenabled - Enable max bandwidth throttling</li><li>maxsmtpoutbandwidthperhouraction - Max bandwidth throttling action: none, delay, reject</li><li>maxrecipients - Maximum recipients per message, 0=unlimited</li><li>maxsize - Maximum domain size (KB), 0=unlimited</li><li>maxusers - Maximum users, 0=unlimited</li><li>popport - POP port</li><li>requiresmtpauthentication - Require SMTP authentication</li><li>serverip - IP address</li><li>serveripv6 - IPv6 address</li><li>sharedcalendar - Enable shared calendars</li><li>sharedcontact - Enable shared contacts</li><li>sharedfolder - Enable shared folders</li><li>sharednotes - Enable shared notes</li><li>sharedtasks - Enable shared tasks</li><li>sharedgal - Enable Global Address List</li><li>showcalendar - Enable calendaring</li><li>showcontacts - Enable contacts</li><li>showcontentfilteringmenu - Enable content filters</li><li>showdomainaliasmenu - Enable domain aliases</li><li>showdomainreports - Enable domain reports</li><li>shownotes - Enable notes</li><li>showuserreports - Enable user reports</li><li>showtasks - Enable tasks</li><li>showlistmenu - Enable mailing lists</li><li>showspammenu - Enable spam options</li><li>smtpport - SMTP port</li><li>spamresponderoption - Auto-responder spam restriction: none, low, medium, high</li><li>spamforwardoption - Forward spam restriction: none, low, medium, high</li></ul>")]
        public GenericPropertyResult GetAllDomainsWithProperties(string AuthUserName, string AuthPassword, string[] PropertyKeys)
        {
            // Data starts as an empty array, so a failed call still returns a non-null Data.
            GenericPropertyResult retVal = new GenericPropertyResult();
            retVal.Message = "";
            retVal.ResultCode = 0;
            retVal.Result = true;
            retVal.Data = new PropertyResultData[0];

            UserData loginData = RemoteWrapper.Login(AuthUserName, AuthPassword, Context);
            if (loginData == null)
            {
                retVal.ResultCode = -20;
                retVal.Message = "You have already attempted to log in too many times within a short period. You must wait a set amount of time before trying again. If you require assistance, please contact your email administrator.";
                retVal.Result = false;
            }
            else if (loginData == UserData.Empty)
            {
                retVal.ResultCode = -1;
                retVal.Message = "Failed to log in.";
                retVal.Result = false;
            }
            else
            {
                if (!loginData.SecurityFlags.IsSystemAdmin)
                {
                    retVal.ResultCode = -20;
                    retVal.Message = "Invalid Permissions.";
                    retVal.Result = false;
                }
            }                        
            // The remote calls run only if the login gate left Result true; otherwise the error
            // set above is returned with the empty Data.
            if(retVal.Result == true)
            {
                try
                {
                    // This method takes its domain names from GetSmarthostAllDomains, while
                    // GetAllDomains below uses ListDomains.
                    var domainList = RemoteWrapper.GetSmarthostAllDomains(loginData);
                
                    // The nested try separates the two failure codes: -2 if the domain list cannot
                    // be fetched, and -3 if any later step throws while results are being built.
                    try
                    {
                        var propResults = new List<PropertyResultData>();

                        foreach (var n in domainList)
                        {
                            // One settings lookup is made per domain. The requested keys and those
                            // settings are then passed to the class's GetDomainSettings overload,
                            // and its result becomes that domain's Properties array.
                            var settings = RemoteWrapper.GetDomainSettings(loginData, n.name);
                            var props = GetDomainSettings(PropertyKeys, settings);

                            var resultObj = new PropertyResultData();
                            resultObj.Name = n.name;
                            resultObj.Properties = props.ToArray();

                            propResults.Add(resultObj);
                        }
                        // Data is assigned only after every domain succeeds. If one domain throws,
                        // the partial list is discarded and Data stays the empty array.
                        retVal.Data = propResults.ToArray();
                    }
                    catch 
                    {
                        retVal.ResultCode = -3;
                        retVal.Message = "Failed to intrepret the domain list.";
                        retVal.Result = false;
                    }
                }
                catch (Exception ex)
                {
                    retVal.ResultCode = -2;
                    retVal.Message = "Failed to retrieve the domain list.";
                    retVal.Result = false;
                }
            }
            return retVal;
        }
		        
        /// <summary>
        /// Returns a list of all domain names
        /// </summary>
        /// <returns>Returns a DomainListResult which holds the names of all domains.</returns>
        [WebMethod(Description = "Returns a list of all domain names")]
        public DomainListResult GetAllDomains(string AuthUserName, string AuthPassword)
        {
            DomainListResult retVal = new DomainListResult();
            retVal.Message = "";
            retVal.ResultCode = 0;
            retVal.Result = true;
            // DomainNames starts empty, so a server with no domains returns an empty array rather
            // than null; the Count check below only decides whether this empty array is replaced.
            retVal.DomainNames = new string[0];

            UserData loginData = RemoteWrapper.Login(AuthUserName, AuthPassword, Context);
            if (loginData == null)
            {
                retVal.ResultCode = -20;
                retVal.Message = "You have already attempted to log in too many times within a short period. You must wait a set amount of time before trying again. If you require assistance, please contact your email administrator.";
                retVal.Result = false;
            }
            else if (loginData == UserData.Empty)
            {
                retVal.ResultCode = -1;
                retVal.Message = "Failed to log in.";
                retVal.Result = false;
            }
            else
            {
                if (!loginData.SecurityFlags.IsSystemAdmin)
                {
                    retVal.ResultCode = -20;
                    retVal.Message = "Invalid Permissions.";
                    retVal.Result = false;
                }
            }
            if (retVal.Result == true)
            {
                try
                {
                    // Each DomainData contributes only its Name, and the names keep the order in
                    // which ListDomains returns them.
                    DomainData[] domaindata = RemoteWrapper.ListDomains(loginData);
                    try
                    {
                        var domains = new List<string>();

                        foreach (var domain in domaindata)
                        {
                            domains.Add(domain.Name);
                        }

                        if (domains.Count > 0)
                        {
                            retVal.DomainNames = domains.ToArray();
                        }
                        
                    }
                    catch
                    {
                        // -3 can come only from building the name list, after ListDomains has
                        // already returned; a failure of ListDomains itself is reported as -2 by
                        // the outer catch.
                        retVal.ResultCode = -3;
                        retVal.Message = "Failed to intrepret the domain list.";
                        retVal.Result = false;
                    }
                }
                catch (Exception ex)
                {
                    retVal.ResultCode = -2;
                    retVal.Message = "Failed to retrieve the domain list.";
                    retVal.Result = false;
                }
            }
            return retVal;
        }

		/// <summary>
		/// Returns the usage counts for the specified domain.
		/// </summary>
		/// <param name="DomainName">The name of the domain for which counts should be received.</param>
		/// <returns></returns>
		[WebMethod(Description = "Returns the usage counts for the specified domain.")]
		[EvbeDex.Common.Attributes.WebMethodInput("DomainName", "The name of the domain for which counts should be received.")]
		public DomainCountInfoResult GetDomainCounts(string AuthUserName, string AuthPassword, string DomainName)
        {
            // The four count fields are set only on success; on any failure they keep whatever the
            // result object's constructor gave them.
            DomainCountInfoResult retVal = new DomainCountInfoResult();
            retVal.Message = "";
            retVal.ResultCode = 0;
            retVal.Result = true;
     
            UserData loginData = RemoteWrapper.Login(AuthUserName, AuthPassword, Context);
            if (loginData == null)
            {
                retVal.ResultCode = -20;
                retVal.Message = "You have already attempted to log in too many times within a short period. You must wait a set amount of time before trying again. If you require assistance, please contact your email administrator.";
                retVal.Result = false;
            }
            else if (loginData == UserData.Empty)
            {
                retVal.ResultCode = -1;
                retVal.Message = "Failed to log in.";
                retVal.Result = false;
            }
            else
            {
                if (!loginData.SecurityFlags.IsSystemAdmin)
                {
                    retVal.ResultCode = -20;
                    retVal.Message = "Invalid Permissions.";
                    retVal.Result = false;
                }
            }
       
            if(retVal.Result == true)
            {
                try
                {
                	// If GetDomain throws, or returns null so that reading UserCount throws, the
                	// catch reports -2 with the domain name in the message.
                	DomainData domain = RemoteWrapper.GetDomain(loginData, DomainName);
                    retVal.Users = domain.UserCount;
                    retVal.MailingLists = domain.ListCount;
                    retVal.Aliases = domain.AliasCount;
                    retVal.Size = domain.Size;
                }
                catch
                {
                    retVal.ResultCode = -2;
                    retVal.Message = "Failed to retrieve the counts for " + DomainName + ".";
                    retVal.Result = false;
                }
            }
            return retVal;
        }

        /// <summary>
        /// Lists every domain alias with two fixed entries built from the alias's own fields,
        /// behind the same login and system-admin gate as the methods above.
        /// </summary>
        [WebMethod(Description = "Returns all domain aliases with specific properties")]
        [EvbeDex.Common.Attributes.WebMethodInput("PropertyKeys", "", Description = "List of 'keys' for property return set.")]
        public GenericPropertyResult GetAllDomainAliasesWithProperties(string AuthUserName, string AuthPassword, string[] PropertyKeys)
        {
            var retVal = new GenericPropertyResult();
            retVal.Message = "";
            retVal.ResultCode = 0;
            retVal.Result = true;
            // Data starts as null here, unlike GetAllDomainsWithProperties, so a failed call
            // returns a null Data rather than an empty array.
            retVal.Data = null;

            UserData loginData = RemoteWrapper.Login(AuthUserName, AuthPassword, Context);
            if (loginData == null)
            {
                retVal.ResultCode = -20;
                retVal.Message = "You have already attempted to log in too many times within a short period. You must wait a set amount of time before trying again. If you require assistance, please contact your email administrator.";
                retVal.Result = false;
            }
            else if (loginData == UserData.Empty)
            {
                retVal.ResultCode = -1;
                retVal.Message = "Failed to log in.";
                retVal.Result = false;
            }
            else if (!loginData.SecurityFlags.IsSystemAdmin)
            {
                retVal.ResultCode = -20;
                retVal.Message = "Invalid Permissions.";
                retVal.Result = false;
            }
            else
            {
                try
                {
                    var domainAliases = RemoteWrapper.GetSmarthostAllDomainAliases(loginData);
                    // Each alias becomes one PropertyResultData named after the alias. For an
                    // alias of example.com, the entries are the canReceiveMail value formatted as
                    // "acceptmail=..." and "domainname=example.com".
                    var properties = ((from da in domainAliases select new PropertyResultData
                    {
                        Name = da.name,
                        Properties = new[] { string.Format("acceptmail={0}", da.canReceiveMail), string.Format("domainname={0}", da.domainName) }
                    }).ToList());

                    // The query is materialised by ToList inside the try, so a failure while
                    // enumerating the aliases is also caught and reported as -2.
                    retVal.Data = properties.ToArray();
                }
                catch (Exception ex)
                {
                    retVal.ResultCode = -2;
                    retVal.Message = "Failed to retrieve domain aliases.";
                    retVal.Result = false;
                }
            }
            return retVal;
        }
        #endregion
    }
}
