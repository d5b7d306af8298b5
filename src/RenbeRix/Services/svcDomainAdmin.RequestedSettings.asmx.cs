/*
 * Translates mail-domain settings to and from lists of "key=value" text for a web service.
 * GetDomainSettings takes a list of requested setting names and, for each name it recognizes,
 * formats the matching value read from a DomainSettingsData. SetRequestedDomainDefaults is the
 * write side for server-wide defaults. It logs the caller in, requires system-administrator
 * rights, loads the global mail settings, applies each parsed pair to the domain defaults (plus
 * one LDAP value and one skin value), and saves the whole object back. Its keys mostly repeat the
 * read-side names with a "default" prefix, and True/False text from the reader parses back because
 * Boolean.Parse ignores case.
 */
#region Imports



using System;
using System.Collections.Generic;
using System.Web;
using System.Security.Cryptography;
using System.Web.Services;
using System.Web.Services.Protocols;

using ZallaLio.Common.Config.Delivery;
using ZallaLio.Config.Delivery;
using ZallaLio.Config.GlobalSettings;
using ZallaLio.Config.Throttling;
using ZallaLio.RemoteInterface;
using ZallaLio.RemoteInterface.DataClasses;
using GlobalMailSettingsData = ZallaLio.Config.GlobalMailSettingsData;

using EvbeDex.Common.Attributes;
using RenbeRix.HelperClasses;
#endregion

namespace RenbeRix.Services
{
	/// <summary>
	/// This web service handles all functions dealing with domains.
	/// </summary>
	public partial class svcDomainAdmin : System.Web.Services.WebService
	{
		#region GetDomainSettings
		/// <summary>
		/// Gets the domain settings for the desired settings given.
		/// </summary>
		/// <param name="requestedSettings">The requestedsettings.</param>
		/// <param name="settings">The settings.</param>
		private static List<string> GetDomainSettings( string[] requestedSettings, DomainSettingsData settings )
		{
			// Entries come out in the order of the request, one for each recognized name, so
			// duplicate names give duplicate entries and unknown names give none; the list can be
			// shorter than the input.
			var domainSettings = new List<string>( );
			// A null requestedSettings array throws here, outside the per-entry try, so that
			// exception reaches the caller; a null element is handled inside the loop instead.
			foreach( var setting in requestedSettings )
			{
				// Any exception for one entry, such as a null name or a failing nested value read,
				// is swallowed by the empty catch below, so that entry is left out and the
				// remaining names are still processed.
				try
				{
					// Names match after trimming and lowercasing, so " MaxUsers " selects the
					// maxusers case; the emitted key is the lowercase literal written in each
					// case, never the caller's own spelling.
					switch( setting.Trim( ).ToLowerInvariant( ) )
					{
						// For example, AllowUnlimitedAutoResponders false prints
						// "autoresponderrestriction=True".
						case "autoresponderrestriction":
							// This emits AllowUnlimitedAutoResponders negated. The default
							// setter below negates the value it receives under its matching key.
							domainSettings.Add( string.Format( "autoresponderrestriction={0}", !settings.AllowUnlimitedAutoResponders ) );
							break;
						case "bypassgreylisting":
							domainSettings.Add( string.Format( "bypassgreylisting={0}", settings.BypassGreyListing ) );
							break;
						case "catchall":
							domainSettings.Add( string.Format( "catchall={0}", settings.CatchAll ) );
							break;
						case "deliverpostmastertodomainadmin":
							domainSettings.Add( string.Format( "deliverpostmastertodomainadmin={0}", settings.DeliverPostmasterToDomainAdmin ) );
							break;
						case "domainurl":
							// string.Concat treats a null DomainUrl as empty, so a domain without
							// a URL yields "domainurl=" rather than an exception.
							domainSettings.Add( string.Concat("domainurl=", settings.DomainUrl ));
							break;
						case "enablecatchalls":
							// This key emits the formatted CaRestrictionLevel value, whereas the
							// defaults setter accepts only true or false under
							// defaultenablecatchalls and maps them to Enabled or Disabled.
							domainSettings.Add( string.Format( "enablecatchalls={0}", settings.CaRestrictionLevel ) );
							break;
						case "enabledomainkeys":
							// enabledomainkeys and enablemailsigning both read EnableMailSigning,
							// so either name returns the same value; the setter also treats both
							// default keys as one property.
							domainSettings.Add( string.Format( "enabledomainkeys={0}", settings.EnableMailSigning ) );
							break;
						case "enablemailsigning":
							domainSettings.Add( string.Format( "enablemailsigning={0}", settings.EnableMailSigning ) );
							break;
						case "enabledkimsigning":
							domainSettings.Add( string.Format( "enabledkimsigning={0}", settings.EnableDkimSigningDomainAdmin ) );
							break;
						case "enableemailreports":
							domainSettings.Add( string.Format( "enableemailreports={0}", settings.EnableEmailReports ) );
							break;
						case "enablepopretrieval":
							domainSettings.Add( string.Format( "enablepopretrieval={0}", settings.EnablePopRetrieval ) );
							break;
						case "enableimapretrieval":
							domainSettings.Add( string.Format( "enableimapretrieval={0}", settings.EnableImapRetrieval ) );
							break;
						case "enablesmtpaccounts":
							domainSettings.Add( string.Format( "enablesmtpaccounts={0}", settings.EnableSmtpAccounts ) );
							break;
						case "enablexmpp":
							domainSettings.Add( string.Format( "enablexmpp={0}", settings.EnableXmpp ) );
							break;
						case "customlogindisplay":
							domainSettings.Add( string.Format( "customlogindisplay={0}", settings.CustomLoginDisplay ) );
							break;
                        case "enableactivesyncaccountmanagement":
                            domainSettings.Add(string.Format("enableactivesyncaccountmanagement={0}", settings.EnableActiveSyncAccountManagement));
                            break;
                        case "maxactivesyncaccounts":
                            domainSettings.Add(string.Format("maxactivesyncaccounts={0}", settings.MaxActiveSyncAccounts));
                            break;
						case "acceptmail":
							// acceptmail and isenabled are two names for the same IsEnabled value.
							domainSettings.Add( string.Format( "acceptmail={0}", settings.IsEnabled ) );
							break;
						case "isenabled":
							domainSettings.Add( string.Format( "isenabled={0}", settings.IsEnabled ) );
							break;
						case "ldapdisallowoptout":
							domainSettings.Add( string.Format( "ldapdisallowoptout={0}", settings.LDAPDisallowOptOut ) );
							break;
						case "listcommandaddress":
							domainSettings.Add( string.Format( "listcommandaddress={0}", settings.ListCommandAddress ) );
							break;
						case "locationtype":
							// The location type is lowercased, so a mixed-case member name comes
							// back in lowercase; the setter parses defaultlocationtype with
							// ignoreCase, so this text round-trips.
							domainSettings.Add( string.Format( "locationtype={0}", settings.DomainLocation.ToString( ).ToLowerInvariant( ) ) );
							break;
						case "locationhostaddress":
							// ToString is called directly, so a null DomainLocationAddress throws,
							// and the catch then omits the entry rather than printing it empty.
							domainSettings.Add( string.Format( "locationhostaddress={0}", settings.DomainLocationAddress.ToString( ) ) );
							break;
						case "locationdeliverlocally":
							domainSettings.Add( string.Format( "locationdeliverlocally={0}", settings.DeliverLocallyForExternalDomain ) );
							break;
						case "maxaliases":
							domainSettings.Add( string.Format( "maxaliases={0}", settings.MaxAliases ) );
							break;
						case "maxdomainaliases":
							domainSettings.Add( string.Format( "maxdomainaliases={0}", settings.MaxDomainAliases ) );
							break;
						case "maxlists":
							domainSettings.Add( string.Format( "maxlists={0}", settings.MaxLists ) );
							break;
						case "maxmessages":
							domainSettings.Add( string.Format( "maxmessages={0}", settings.MaxMessages ) );
							break;
						case "maxmessagesize":
							domainSettings.Add( string.Format( "maxmessagesize={0}", settings.MaxMessageSize ) );
							break;
						case "maxrecipients":
							domainSettings.Add( string.Format( "maxrecipients={0}", settings.MaxRecipients ) );
							break;
						case "maxsize":
							domainSettings.Add( string.Format( "maxsize={0}", settings.MaxSize ) );
							break;
						case "maxpopretrievalaccounts":
							domainSettings.Add( string.Format( "maxpopretrievalaccounts={0}", settings.MaxPopRetrievalAccounts ) );
							break;
						case "maximapretrievalaccounts":
							domainSettings.Add( string.Format( "maximapretrievalaccounts={0}", settings.MaxImapRetrievalAccounts ) );
							break;
						case "maxusers":
							domainSettings.Add( string.Format( "maxusers={0}", settings.MaxUsers ) );
							break;
						case "requiresmtpauthentication":
							domainSettings.Add( string.Format( "requiresmtpauthentication={0}", settings.RequireSmtpAuthentication ) );
							break;
						case "serverip":
							domainSettings.Add( string.Format( "serverip={0}", settings.OutgoingIP ) );
							break;
						case "serveripv6":
							domainSettings.Add( string.Format( "serveripv6={0}", settings.OutgoingIPv6 ) );
							break;
						case "sharedcalendar":
							domainSettings.Add( string.Format( "sharedcalendar={0}", settings.SharedCalendars ) );
							break;
						case "sharedcontact":
							domainSettings.Add( string.Format( "sharedcontact={0}", settings.SharedContacts ) );
							break;
						case "sharedfolder":
							domainSettings.Add( string.Format( "sharedfolder={0}", settings.SharedFolders ) );
							break;
						case "sharedgal":
							domainSettings.Add( string.Format( "sharedgal={0}", settings.SharedGlobalAddressList ) );
							break;
						case "sharednotes":
							domainSettings.Add( string.Format( "sharednotes={0}", settings.SharedNotes ) );
							break;
						case "sharedtasks":
							domainSettings.Add( string.Format( "sharedtasks={0}", settings.SharedTasks ) );
							break;
						case "showcalendar":
							domainSettings.Add( string.Format( "showcalendar={0}", settings.ShowCalendar ) );
							break;
						case "showcontacts":
							domainSettings.Add( string.Format( "showcontacts={0}", settings.ShowContacts ) );
							break;
						case "showcontentfilteringmenu":
							domainSettings.Add( string.Format( "showcontentfilteringmenu={0}", settings.ShowContentFilteringMenu ) );
							break;
						case "showdomainaliasmenu":
							domainSettings.Add( string.Format( "showdomainaliasmenu={0}", settings.ShowDomainAliasMenu ) );
							break;
						case "showdomainreports":
							domainSettings.Add( string.Format( "showdomainreports={0}", settings.ShowDomainReports ) );
							break;
						case "showlistmenu":
							domainSettings.Add( string.Format( "showlistmenu={0}", settings.ShowListMenu ) );
							break;
						case "shownotes":
							domainSettings.Add( string.Format( "shownotes={0}", settings.ShowNotes ) );
							break;
						case "syncml":
							domainSettings.Add( string.Format( "syncml={0}", settings.SyncML ) );
							break;
						case "showspammenu":
							domainSettings.Add( string.Format( "showspammenu={0}", settings.ShowSpamMenu ) );
							break;
						case "showtasks":
							domainSettings.Add( string.Format( "showtasks={0}", settings.ShowTasks ) );
							break;
						case "showuserreports":
							domainSettings.Add( string.Format( "showuserreports={0}", settings.ShowUserReports ) );
							break;
						case "spamforwardoption":
							domainSettings.Add( string.Format( "spamforwardoption={0}", settings.SpamForwardOption.ToString() ) );
							break;
						case "spamresponderoption":
							// The spamresponderoption name reads SpamRelayOption; on the setter
							// side, defaultspamresponderoption likewise writes
							// defaultSpamRelayOption.
							domainSettings.Add( string.Format( "spamresponderoption={0}", settings.SpamRelayOption.ToString() ) );
							break;
						case "enablechathistory":
							domainSettings.Add( string.Format( "enablechathistory={0}", settings.EnableDomainHistory ) );
							break;
						case "maxmessagesperhour":
							// Each throttle limit has three related keys: the hourly number, its
							// action, and an enabled flag derived from that action.
							domainSettings.Add( String.Format( "maxmessagesperhour={0}", settings.ThrottleSettings.messagesPerHour ) );
							break;
						case "maxmessagesperhouraction":
							domainSettings.Add( String.Format( "maxmessagesperhouraction={0}", settings.ThrottleSettings.messagesAction ) );
							break;
						case "maxmessagesperhourenabled":
							// The enabled flag is computed, not stored: it is True for every
							// action except Disabled, e.g. messagesAction Enabled prints
							// "maxmessagesperhourenabled=True".
							domainSettings.Add( String.Format( "maxmessagesperhourenabled={0}", settings.ThrottleSettings.messagesAction != ThrottlingActions.Disabled ) );
							break;
						case "maxsmtpoutbandwidthperhour":
							domainSettings.Add( String.Format( "maxsmtpoutbandwidthperhour={0}", settings.ThrottleSettings.bandwidthPerHour ) );
							break;
						case "maxsmtpoutbandwidthperhouraction":
							domainSettings.Add( String.Format( "maxsmtpoutbandwidthperhouraction={0}", settings.ThrottleSettings.bandwidthAction ) );
							break;
						case "maxsmtpoutbandwidthperhourenabled":
							domainSettings.Add( String.Format( "maxsmtpoutbandwidthperhourenabled={0}", settings.ThrottleSettings.bandwidthAction != ThrottlingActions.Disabled ) );
							break;
						case "maxbouncesreceivedperhour":
							domainSettings.Add( String.Format( "maxbouncesreceivedperhour={0}", settings.ThrottleSettings.bouncesPerHour ) );
							break;
						case "maxbouncesreceivedperhouraction":
							domainSettings.Add( String.Format( "maxbouncesreceivedperhouraction={0}", settings.ThrottleSettings.bouncesAction ) );
							break;
						case "maxbouncesreceivedperhourenabled":
							domainSettings.Add( String.Format( "maxbouncesreceivedperhourenabled={0}", settings.ThrottleSettings.bouncesAction != ThrottlingActions.Disabled ) );
							break;
						case "throttlingactionbandwidth":
							// The throttlingaction keys report the same action values already
							// available under the matching ...action keys above, under a second
							// name.
							domainSettings.Add( String.Format( "throttlingactionbandwidth={0}", settings.ThrottleSettings.bandwidthAction ) );
							break;
						case "throttlingactionbounces":
							domainSettings.Add( String.Format( "throttlingactionbounces={0}", settings.ThrottleSettings.bouncesAction ) );
							break;
						case "throttlingactionmessage":
							domainSettings.Add( String.Format( "throttlingactionmessage={0}", settings.ThrottleSettings.messagesAction) );
							break;
						case "enabledomainuserservicecontrol":
							domainSettings.Add( String.Format( "enabledomainuserservicecontrol={0}", settings.EnableDomainUserServiceControl ) );
							break;
						case "enablefilestorage":
							domainSettings.Add( String.Format( "enablefilestorage={0}", settings.EnableFileStorage) );
							break;
						case "restrictedevents":
							// Restricted events are joined as comma-separated integers, e.g. IDs 3
							// and 7 give "restrictedevents=3,7"; an empty list gives
							// "restrictedevents=", which the setter reads back as an empty list.
							var internalListIDs = new List<string>();
							foreach (int listID in settings.RestrictedEvents) {
								internalListIDs.Add(listID.ToString());
							}
							domainSettings.Add( String.Format( "restrictedevents={0}", String.Join(",", internalListIDs.ToArray()) ) );
							break;
					}
				}
				catch { }
			}

			// Nothing in settings is modified; the caller receives only newly built strings.
			return domainSettings;
		}
		#endregion

        #region SetRequestedDomainDefaults
        /// <summary>
        /// Sets the requested domain default.
        /// </summary>
        /// <param name="AuthUserName">Name of the auth user.</param>
        /// <param name="AuthPassword">The auth password.</param>
        /// <param name="newSettings">The new settings.</param>
        [WebMethod(Description="Updates the default settings for domains.")]
		[WebMethodInput("newSettings", "An array of 'key=value' pairs of settings to change.  Key can be any of the items defined in the GetRequestedDomainDefaults function.")]
		public GenericResult SetRequestedDomainDefaults( string AuthUserName, string AuthPassword,
			string[] newSettings)
		{
			// The result starts as success with code 0, and each failure path below overwrites the
			// code, the message and the flag before returning.
			GenericResult sr = default(GenericResult);
			sr.Message = "";
			sr.ResultCode = 0;		// success can be returned at any time...
			sr.Result = true;

			// Check the username and password
			UserData account = RemoteWrapper.Login(AuthUserName, AuthPassword, Context);
			// Login reports two failures. Null is answered with -20 and the too-many-attempts
			// message, and UserData.Empty is answered with -1; any other value is used as the
			// signed-in account.
			if (account == null)
			{
				sr.ResultCode = -20;
				sr.Message = "You have already attempted to log in too many times within a short period. You must wait a set amount of time before trying again. If you require assistance, please contact your email administrator.";
				sr.Result = false;
				return sr;
			}
			if (account == UserData.Empty)
			{
				sr.ResultCode = -1;
				sr.Message = "Failed to log in.";
				sr.Result = false;
				return sr;
			}

			// check the user permissions... Users with only User or Account admin permissions aren't allowed here
			if (!account.SecurityFlags.IsSystemAdmin)
			{
				// Non-administrators also get -20, the same code as the lockout case, so callers
				// can tell the two apart only by Message.
				sr.ResultCode = -20;
				sr.Message = "Invalid Permissions.";
				sr.Result = false;
				return sr;
			}
			
			// gmsd holds the whole global settings object; only fields named by incoming keys
			// change, and everything else is written back as it was loaded.
			GlobalMailSettingsData gmsd;
			
			// Get our existing settings to be modified
			try
			{
				// Exceptions from loading, from a null newSettings array, or from a null element
				// reaching Split all land in the outer catch, which returns -4 without saving.
				gmsd = RemoteWrapper.GetGlobalMailSettings(account);
				
                // tempBool and tempEnum are shared by all entries; each is read only right after a
                // successful TryParse has set it, so leftover values never carry over between
                // entries.
                bool tempBool = false;
			    ThrottlingActions tempEnum = ThrottlingActions.Disabled;
			    // Iterate over each incoming setting and try to parse properly for use
				foreach (var s in newSettings)
				{
					// Splitting with a limit of 2 keeps any further '=' in the value, e.g.
					// "defaultskin=a=b" gives the key defaultskin and the value a=b.
					var keyValue = s.Split(new char[] { '=' }, 2);
					// An entry with no '=' yields one part and is skipped without error.
					if (keyValue.Length == 2)
					{
						// A value that fails to parse throws inside this try, and the empty catch
						// skips only that entry; the call still ends with code 0, so the caller is
						// not told which entries were dropped.
						try
						{
							// Keys are trimmed and lowercased before matching, and unrecognized
							// keys have no effect. Entries apply in array order, so the later one
							// wins when two keys set the same field, e.g.
							// defaultthrottlingactionbounces=Disabled followed by
							// defaultmaxbouncesreceivedperhouraction=Enabled leaves bouncesAction
							// Enabled.
							switch (keyValue[0].Trim().ToLowerInvariant())
							{
								case "defaultbypassgreylisting":
									gmsd.DomainDefaultSettings.BypassGreyListing = Boolean.Parse(keyValue[1]);
									break;
								case "defaultenablemailsigning":
									gmsd.DomainDefaultSettings.EnableMailSigning = Boolean.Parse(keyValue[1]);
									break;
                                case "defaultenabledomainkeys":
                                    // defaultenabledomainkeys is a second name for
                                    // defaultenablemailsigning and sets the same property.
                                    gmsd.DomainDefaultSettings.EnableMailSigning = Boolean.Parse(keyValue[1]);
                                    break;
								case "defaultenableemailreports":
									gmsd.DomainDefaultSettings.EnableEmailReports = Boolean.Parse(keyValue[1]);
									break;
								case "defaultenablepopretrieval":
									gmsd.DomainDefaultSettings.EnablePopRetrieval = Boolean.Parse(keyValue[1]);
									break;
								case "defaultenableimapretrieval":
									gmsd.DomainDefaultSettings.EnableImapRetrieval = Boolean.Parse(keyValue[1]);
									break;
								case "defaultenablesmtpaccounts":
									gmsd.DomainDefaultSettings.EnableSmtpAccounts = Boolean.Parse(keyValue[1]);
									break;
								case "defaultenablexmpp":
									gmsd.DomainDefaultSettings.EnableXmpp = Boolean.Parse(keyValue[1]);
									break;
                                case "defaultenablegoogledriveintegration":
                                    gmsd.DomainDefaultSettings.EnableGoogleDriveIntegration = Boolean.Parse(keyValue[1]);
							        break;
                                case "defaultldapdisallowoptout":
									// This key writes the LDAP section of the global settings
									// rather than the domain defaults.
									gmsd.LDAPSettings.LDAP_DisallowOptOut = Boolean.Parse(keyValue[1]);
									break;
								case "defaultmaxaliases":
									gmsd.DomainDefaultSettings.MaxAliases = Int32.Parse(keyValue[1]);
									break;
								case "defaultmaxdomainaliases":
									gmsd.DomainDefaultSettings.MaxDomainAliases = Int32.Parse(keyValue[1]);
									break;
								case "defaultmaxdomainsize":
									// Domain size is parsed as a 32-bit value like the other
									// limits here, and throws on overflow.
									gmsd.DomainDefaultSettings.MaxDomainSize = Int32.Parse( keyValue[1] );
									break;
								case "defaultmaxdomainusers":
									gmsd.DomainDefaultSettings.MaxUsers = Int32.Parse(keyValue[1]);
									break;
								case "defaultmaxlists":
									gmsd.DomainDefaultSettings.MaxLists = Int32.Parse(keyValue[1]);
									break;
                                case "defaultenableactivesyncaccountmanagement":
                                    gmsd.DomainDefaultSettings.EnableActiveSyncAccountManagement = Boolean.Parse(keyValue[1]);
                                    break;
                                case "defaultmaxactivesyncaccounts":
                                    gmsd.DomainDefaultSettings.MaxActiveSyncAccounts = Int32.Parse(keyValue[1]);
                                    break;
								case "defaultmailinglistmaxmessagesize":
									gmsd.DomainDefaultSettings.MailingListMaxMessageSize = Int32.Parse(keyValue[1]);
									break;
                                // Both key spellings set AllowDomainToOverrideMaximumMessageSize.
                                case "defaultallowdomainoverride":
                                case "defaultallowdomaintooverridemaximummessagesize":
                                    gmsd.DomainDefaultSettings.AllowDomainToOverrideMaximumMessageSize = Boolean.Parse(keyValue[1]);
									break;
								case "defaultenablechathistory":
									gmsd.DomainDefaultSettings.EnableDomainHistory = Boolean.Parse(keyValue[1]);
									break;
								case "defaultmaxmailboxsize":
									gmsd.DomainDefaultSettings.MaxMailboxSize = Int32.Parse(keyValue[1]);
									break;
								case "defaultmaxmessagesize":
									gmsd.DomainDefaultSettings.MaxMessageSize = Int32.Parse(keyValue[1]);
									break;
								case "defaultmaxpopretrievalaccounts":
									gmsd.DomainDefaultSettings.MaxPopRetrievalAccounts = Int32.Parse(keyValue[1]);
									break;
								case "defaultmaximapretrievalaccounts":
									gmsd.DomainDefaultSettings.MaxImapRetrievalAccounts = Int32.Parse(keyValue[1]);
									break;
								case "defaultmaxrecipients":
									gmsd.DomainDefaultSettings.MaxRecipients = Int32.Parse(keyValue[1]);
									break;
								case "defaultsharedcalendar":
									gmsd.DomainDefaultSettings.SharedCal = Boolean.Parse(keyValue[1]);
									break;
								case "defaultsharedcontact":
									gmsd.DomainDefaultSettings.SharedContact = Boolean.Parse(keyValue[1]);
									break;
								case "defaultsharedfolder":
									gmsd.DomainDefaultSettings.SharedFolder = Boolean.Parse(keyValue[1]);
									break;
								case "defaultsharedgal":
									gmsd.DomainDefaultSettings.SharedGAL = Boolean.Parse(keyValue[1]);
									break;
								case "defaultsharednotes":
									gmsd.DomainDefaultSettings.SharedNotes = Boolean.Parse(keyValue[1]);
									break;
								case "defaultsharedtasks":
									gmsd.DomainDefaultSettings.SharedTasks = Boolean.Parse(keyValue[1]);
									break;
								case "defaultshowcalendar":
									gmsd.DomainDefaultSettings.ShowCalendar = Boolean.Parse(keyValue[1]);
									break;
								case "defaultshowcontacts":
									gmsd.DomainDefaultSettings.ShowContacts = Boolean.Parse(keyValue[1]);
									break;
								case "defaultshowcontentfilteringmenu":
									gmsd.DomainDefaultSettings.ShowContentFilteringMenu = Boolean.Parse(keyValue[1]);
									break;
								case "defaultshowdomainaliasmenu":
									gmsd.DomainDefaultSettings.ShowDomainAliasMenu = Boolean.Parse(keyValue[1]);
									break;
								case "defaultshowlistmenu":
									gmsd.DomainDefaultSettings.ShowListMenu = Boolean.Parse(keyValue[1]);
									break;
								case "defaultshownotes":
									gmsd.DomainDefaultSettings.ShowNotes = Boolean.Parse(keyValue[1]);
									break;
								case "defaultsyncml":
									gmsd.DomainDefaultSettings.SyncML = Boolean.Parse(keyValue[1]);
									break;
								case "defaultshowspammenu":
									gmsd.DomainDefaultSettings.ShowSpamMenu = Boolean.Parse(keyValue[1]);
									break;
								case "defaultshowtasks":
									gmsd.DomainDefaultSettings.ShowTasks = Boolean.Parse(keyValue[1]);
									break;
								case "defaultskin":
									// The skin goes to the system-administrator section and is
									// stored exactly as given after '=', without trimming or
									// parsing.
									gmsd.SysAdminSettings.defaultSkin = keyValue[1];
									break;
								case "defaultsmtpauthenticationrequired":
									gmsd.DomainDefaultSettings.SmtpAuthenticationRequired = Boolean.Parse(keyValue[1]);
									break;
								case "defaultspamresponderoption":
									// This Enum.Parse has no ignoreCase argument, so the text must
									// match a RelayForwardSpamType member name in case, or be a
									// number; otherwise the entry is skipped.
									gmsd.DomainDefaultSettings.defaultSpamRelayOption = (RelayForwardSpamType)Enum.Parse(typeof(RelayForwardSpamType), keyValue[1]);
									break;
								case "defaultspamforwardoption":
									gmsd.DomainDefaultSettings.defaultSpamForwardOption = (RelayForwardSpamType)Enum.Parse(typeof(RelayForwardSpamType), keyValue[1]);
									break;
								case "defaultautoresponderrestriction":
									gmsd.DomainDefaultSettings.AllowUnlimitedAutoResponders = !Boolean.Parse(keyValue[1]);
									break;
								case "defaultshowuserreports":
									gmsd.DomainDefaultSettings.ShowUserReports = Boolean.Parse(keyValue[1]);
									break;
								case "defaultshowdomainreports":
									gmsd.DomainDefaultSettings.ShowDomainReports = Boolean.Parse(keyValue[1]);
									break;
								case "defaultenablecatchalls":
									// true maps to Enabled and false to Disabled. Any other
									// text throws and the entry is skipped.
									gmsd.DomainDefaultSettings.defaultCaRestrictionLevel = Boolean.Parse(keyValue[1]) ? ZallaLio.Config.Delivery.CatchAllRestrictionLevel.Enabled : ZallaLio.Config.Delivery.CatchAllRestrictionLevel.Disabled;
									break;
								case "defaultdeliverpostmastertodomainadmin":
									gmsd.DomainDefaultSettings.DeliverPostmasterToDomainAdmin = Boolean.Parse(keyValue[1]);
									break;
								case "defaultlocationtype":
									// Unlike the spam options, the location type is parsed
									// ignoring case, which accepts the lowercase text that
									// GetDomainSettings emits.
									gmsd.DomainDefaultSettings.DomainLocation = (DomainLocationType)Enum.Parse(typeof(DomainLocationType), keyValue[1], true);
									break;
								case "defaultlocationdeliverlocally":
									gmsd.DomainDefaultSettings.DeliverLocallyForExternalDomain = Boolean.Parse(keyValue[1]);
									break;
								case "defaultmaxbouncesreceivedperhour":
									// Convert.ToInt32 on a string parses like Int32.Parse, so
									// non-numeric or out-of-range text throws and the entry is
									// skipped.
									gmsd.DomainDefaultSettings.ThrottleSettings.bouncesPerHour = Convert.ToInt32(keyValue[1].Trim());
									break;
								case "defaultmaxbouncesreceivedperhouraction":
                                case "defaultmaxbouncesreceivedperhourenabled":
								    // Both the ...action and ...enabled keys accept an action
								    // name, matched ignoring case, or else a boolean, where true
								    // maps to Enabled and false to Disabled. Text that is neither
								    // leaves the action unchanged and does not throw.
								    if (Enum.TryParse(keyValue[1].Trim(), true, out tempEnum))
								        gmsd.DomainDefaultSettings.ThrottleSettings.bouncesAction = tempEnum;
								    else if (Boolean.TryParse(keyValue[1], out tempBool))
								        gmsd.DomainDefaultSettings.ThrottleSettings.bouncesAction = tempBool ? ThrottlingActions.Enabled : ThrottlingActions.Disabled;
									break;
								case "defaultmaxmessagesperhour":
									gmsd.DomainDefaultSettings.ThrottleSettings.messagesPerHour = Convert.ToInt32(keyValue[1].Trim());
									break;
								case "defaultmaxmessagesperhouraction":
                                case "defaultmaxmessagesperhourenabled":
                                    if (Enum.TryParse(keyValue[1].Trim(), true, out tempEnum))
                                        gmsd.DomainDefaultSettings.ThrottleSettings.messagesAction = tempEnum;
                                    else if (Boolean.TryParse(keyValue[1], out tempBool))
                                        gmsd.DomainDefaultSettings.ThrottleSettings.messagesAction = tempBool ? ThrottlingActions.Enabled : ThrottlingActions.Disabled;
									break;
								case "defaultmaxsmtpoutbandwidthperhour":
									gmsd.DomainDefaultSettings.ThrottleSettings.bandwidthPerHour = Convert.ToInt32(keyValue[1].Trim());
									break;
								case "defaultmaxsmtpoutbandwidthperhouraction":
                                case "defaultmaxsmtpoutbandwidthperhourenabled":
                                    if (Enum.TryParse(keyValue[1].Trim(), true, out tempEnum))
                                        gmsd.DomainDefaultSettings.ThrottleSettings.bandwidthAction = tempEnum;
                                    else if (Boolean.TryParse(keyValue[1], out tempBool))
                                        gmsd.DomainDefaultSettings.ThrottleSettings.bandwidthAction = tempBool ? ThrottlingActions.Enabled : ThrottlingActions.Disabled;
									break;
								case "defaultthrottlingactionbandwidth":
									// These three keys set the same action fields as the ...action
									// keys above, but they parse case-sensitively with Enum.Parse,
									// and bad text throws, so the entry is skipped.
									gmsd.DomainDefaultSettings.ThrottleSettings.bandwidthAction = (ThrottlingActions)Enum.Parse(typeof(ThrottlingActions), keyValue[1]);
									break;
								case "defaultthrottlingactionbounces":
									gmsd.DomainDefaultSettings.ThrottleSettings.bouncesAction = (ThrottlingActions)Enum.Parse(typeof(ThrottlingActions), keyValue[1]);
									break;
								case "defaultthrottlingactionmessage":
									gmsd.DomainDefaultSettings.ThrottleSettings.messagesAction = (ThrottlingActions)Enum.Parse(typeof(ThrottlingActions), keyValue[1]);
									break;
                                
								case "defaultenablefilestorage":
									gmsd.DomainDefaultSettings.EnableFileStorage = Boolean.Parse(keyValue[1]);
									break;
                                case "defaultrestrictedevents":
                                    // The value is split on commas and any token that is not an
                                    // integer is dropped, e.g. "3,x,7" stores 3 and 7.
                                    var keyValues = keyValue[1].Trim().Split(new char[] { ',' });
							        var internalListIDs = new List<int>();
							        foreach (var listID in keyValues) {
								        int newListID;
								        if (Int32.TryParse(listID, out newListID))
									        internalListIDs.Add(newListID);
							        }
									// The parsed list replaces the existing one instead of merging
									// with it, so an empty or all-invalid value clears the
									// restricted events.
									gmsd.DomainDefaultSettings.RestrictedEvents = internalListIDs;
                                    break;
							}
						} 
						catch { }
					}
				}
			}
			catch
			{
				// useful error message
				sr.ResultCode = -4;
				// Returning here skips the save, so nothing from this call is stored, including
				// entries already applied to gmsd in memory.
				sr.Message = "One or more of the settings you have specified is invalid.";
				sr.Result = false;
				return sr;
			}
			
			// Commit(modify) the new settings
			try
			{
				// All accepted changes are written in this single call after the loop; nothing is
				// saved earlier.
				RemoteWrapper.SetGlobalMailSettings(account, gmsd);
			}
			catch
			{
				// A failed save returns -3 with Result false, and the in-memory changes to gmsd
				// are dropped when the method returns.
				sr.ResultCode = -3;
				sr.Message = "Failed apply the default settings.";
				sr.Result = false;
			}
			
			// Code 0 here means only that the save did not throw; some entries may still have been
			// skipped as unknown or unparsable.
			return( sr );
		}
		#endregion
		
	}
}
