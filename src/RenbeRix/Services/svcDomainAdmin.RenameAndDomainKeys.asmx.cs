using System;
using System.Web.Services;
using System.ComponentModel;
using System.Security.Cryptography;
using RenbeRix.HelperClasses;
using ZallaLio.RemoteInterface.DataClasses;
using EvbeDex.Common.Attributes;
using EvbeDex.Common.Text;

namespace RenbeRix.Services
{
	public partial class svcDomainAdmin : System.Web.Services.WebService
	{
        /// <summary>
        /// Changes the specified domain's name and path.  Data is not copied or moved.  This must be done prior to calling this method.
        /// The recommendation is to disable the domain, copy the data, call this function, then re-enable the domain.  Once it is
        /// confirmed that the domain is operating correctly, delete the old path.
        /// </summary>
        /// <param name="OldDomainName">The name of the domain to modify.</param>
        /// <param name="NewDomainName">The new name for the domain.</param>
        /// <param name="NewDomainPath">The new path to the domain data.</param>
        [WebMethod(Description = "Changes the specified domain's name and path.  Data is not copied or moved.  This must be done prior to calling this method.  The recommendation is to disable the domain, copy the data, call this function, then re-enable the domain.  Once it is confirmed that the domain is operating correctly, delete the old path.")]
        [WebMethodInput("OldDomainName", "The name of the domain to modify.")]
        [WebMethodInput("NewDomainName", "The new name for the domain.")]
        [WebMethodInput("NewDomainPath", "The new path to the domain data.")]
        public GenericResult UpdateDomainNameAndPath(string AuthUserName, string AuthPassword, string OldDomainName, string NewDomainName, string NewDomainPath)
        {
            // Create our result object
            GenericResult result = new GenericResult();
            // The result starts as success. Every failure path below overwrites all three fields
            // before returning.
            result.Message = "";
            result.ResultCode = 0;
            result.Result = true;

            // Create the new domain object
            DomainData newDomain;
            try
            {
                // The new domain object is built before the login. Input that the DomainData
                // constructor rejects therefore returns -4 without any credential check or login
                // attempt.
                newDomain = new DomainData(NewDomainName, NewDomainPath);
            }
            catch
            {
                result.ResultCode = -4;
                result.Message = "One or more of the settings you have specified is invalid.";
                result.Result = false;
                return result;
            }

            // Log the user in
            UserData user = RemoteWrapper.Login(AuthUserName, AuthPassword, Context);

            // Handle some potential error conditions
            if (user == null)
            {
                // A null user means the login was refused because of too many recent attempts. The
                // same code, -20, is used below for a non-admin, so callers must read Message to
                // tell the two apart.
                result.ResultCode = -20;
                result.Message = "You have already attempted to log in too many times within a short period. You must wait a set amount of time before trying again. If you require assistance, please contact your email administrator.";
                result.Result = false;
                return result;
            }
            else if (user == UserData.Empty)
            {
                // UserData.Empty means the credentials were checked and rejected.
                result.ResultCode = -1;
                result.Message = "Failed to log in.";
                result.Result = false;
                return result;
            }
            else if (!user.SecurityFlags.IsSystemAdmin)
            {
                // Only system administrators get past this point.
                result.ResultCode = -20;
                result.Message = "Invalid Permissions.";
                result.Result = false;
                return result;
            }

            try
            {
                // Only the domain's name and path record is updated here, from the old name to the
                // new object. A failure is reported as -3 with the old name in the message.
                RemoteWrapper.UpdateDomain(user, OldDomainName, newDomain);
            }
            catch
            {
                result.ResultCode = -3;
                result.Message = "Failed apply the new settings for '" + OldDomainName + "'";
                result.Result = false;
                return result;
            }

            // Pass back any errors that were set but do not return
            return result;
        }
        /// <summary>
        /// Generates a domain keys certificate to be used with a domain
        /// </summary>
        /// <param name="DomainName">Name of the domain</param>
        /// <param name="KeySize">Key size to use</param>
        /// <param name="selector">Domain key selector to use</param>
        /// <returns>Result of the operation</returns>
        [Obsolete("This function is now obsolete. DomainKeys have been depricated by DKIM.")]
        [WebMethod]
        [WebMethodInput("DomainName", "The name of the domain.")]
        [WebMethodInput("KeySize", "Size of the certificate key, in bits.  Possible values are: <ul><li>512</li><li>768</li><li>1024</li><li>1536</li><li>2048</li></ul>")]
        [WebMethodInput("selector", "DomainKeys selector to use.")]
        public DomainKeyResult GenerateDomainKeysCert(string AuthUserName, string AuthPassword, string DomainName, int KeySize, string selector)
        {
            // This is for backwards compatability
            return GenerateDKIMCert(AuthUserName, AuthPassword, DomainName, KeySize, selector);
        }
        /// <summary>
        /// Generates a DKIM certificate to be used with a domain
        /// </summary>
        /// <param name="DomainName">Name of the domain</param>
        /// <param name="KeySize">Key size to use</param>
        /// <param name="selector">Domain key selector to use</param>
        /// <returns>Result of the operation</returns>
        [WebMethod(Description = "Generates a DKIM certificate for a domain.")]
        [WebMethodInput("DomainName", "The name of the domain.")]
        [WebMethodInput("KeySize", "Size of the certificate key, in bits.  Possible values are: <ul><li>512</li><li>768</li><li>1024</li><li>1536</li><li>2048</li></ul>")]
        [WebMethodInput("selector", "DomainKeys selector to use.")]
        public DomainKeyResult GenerateDKIMCert(string AuthUserName, string AuthPassword, string DomainName, int KeySize, string selector)
        {
            // Take care of some banner stuff
            DomainKeyResult result = new DomainKeyResult();
            UserData user;
            result.Message = "";
            result.ResultCode = 0;
            result.Result = true;

            // Log the user in
            user = RemoteWrapper.Login(AuthUserName, AuthPassword, Context);

            // Handle some potential error conditions
            if (user == null)
            {
                // These login outcomes match UpdateDomainNameAndPath: null means too many
                // attempts, UserData.Empty means rejected credentials, and a non-admin gets -20.
                result.ResultCode = -20;
                result.Message = "You have already attempted to log in too many times within a short period. You must wait a set amount of time before trying again. If you require assistance, please contact your email administrator.";
                result.Result = false;
                return result;
            }
            else if (user == UserData.Empty)
            {
                result.ResultCode = -1;
                result.Message = "Failed to log in.";
                result.Result = false;
                return result;
            }
            else if (!user.SecurityFlags.IsSystemAdmin)
            {
                result.ResultCode = -20;
                result.Message = "Invalid Permissions.";
                result.Result = false;
                return result;
            }

            // Generate the domain keys
            try
            {
                // This call is inside the try, so a failure to read the global settings is
                // returned as -8 with the exception text.
                int maxkeysize = RemoteWrapper.GetGlobalMailSettings(user).DkSettings.MaxKeySize;
                // The size must pass both rules: it must be one of the five listed sizes and must
                // not exceed the server-wide maximum. With a maximum of 1024, the values 1536 and
                // 2048 are rejected even though they are listed. This check comes first, so no key
                // is generated for a rejected size.
                if (KeySize > maxkeysize
                    || (KeySize != 512
                       && KeySize != 768
                       && KeySize != 1024
                       && KeySize != 1536
                       && KeySize != 2048))
                {
                    result.ResultCode = -6;
                    result.Message = "Invalid Key Size";
                    result.Result = false;
                    return result;
                }

                CspParameters CSPParams = new CspParameters();
                // This uses the machine key store instead of the current user's profile store, so
                // key generation does not depend on the worker process identity having a loaded
                // profile.
                CSPParams.Flags = CspProviderFlags.UseMachineKeyStore;
                // This generates a new RSA key pair of KeySize bits. Both PEM strings below come
                // from this one object, so the public and private keys always match.
                RSACryptoServiceProvider RSAKey = new RSACryptoServiceProvider(KeySize, CSPParams);

                string privateKey = EvbeDex.MailSigning.PemHelper.GetPemFromPrivateRsaKey(RSAKey);
                string publicKey = EvbeDex.MailSigning.PemHelper.GetPemFromPublicRsaKey(RSAKey);

                // Apply to the specified domain
                DomainSettingsData domainSettings = RemoteWrapper.GetDomainSettings(user, DomainName);
                // The key pair has already been generated by this point. When signing is disabled,
                // the keys are discarded and nothing is written to the domain.
                if (!domainSettings.EnableMailSigning)
                {
                    result.ResultCode = -9;
                    result.Message = "Mail signing is not enabled for this domain";
                    result.Result = false;
                    return result;
                }
                
                // These changes affect only the fetched copy. Nothing reaches the domain until
                // SetDomainSettings below, and any exception before then leaves the stored
                // settings unchanged.
                domainSettings.DomainKeysSettings.Selector = selector;
                domainSettings.DomainKeysSettings.PrivateKey = privateKey;
                domainSettings.DomainKeysSettings.PublicKey = publicKey;
                // The result fields are filled before SetDomainSettings runs. If that save throws,
                // the catch returns -8 with Result false, but the key fields already hold the new
                // pair.
                result.privateKey = privateKey;
                result.publicKey = publicKey;
                result.selector = selector;
                RemoteWrapper.SetDomainSettings(user, DomainName, domainSettings);
            }
            catch (Exception e)
            {
                // Any failure from reading global settings onward, including key generation and
                // the save, ends here with the full exception text as the message.
                result.ResultCode = -8;
                result.Message = e.ToString();
                result.Result = false;
                return result;
            } 

            // Pass back any errors that were set but do not return
            return result;
        }


        /// <summary>
        /// Gets the current DomainKeys certificate being used for the specified domain.  In order for this code
        /// to work, DomainKeys signing must have been set up previously on the domain.  There are two ways to go 
        /// about this, either through the web interface or by executing the GenerateDomainKeysCert function.
        /// </summary>
        /// <param name="DomainName">Name of the domain (i.e., example.com)</param>
        /// <returns>Key results</returns>
        [Obsolete("This function is now obsolete. DomainKeys have been depricated by DKIM.")]
        [WebMethod]
        [WebMethodInput("DomainName", "The name of the domain.")]
        public DomainKeyResult GetDomainKeysCert(string AuthUserName, string AuthPassword, string DomainName)
        {
            // This is for backwards compatability
            return GetDKIMCert(AuthUserName, AuthPassword, DomainName);
        }

        /// <summary>
        /// Gets the current DKIM certificate being used for the specified domain.  In order for this code
        /// to work, DKIM signing must have been set up previously on the domain.  There are two ways to go 
        /// about this, either through the web interface or by executing the GenerateDKIMCert function.
        /// </summary>
        /// <param name="DomainName">Name of the domain (i.e., example.com)</param>
        /// <returns>Key results</returns>
        [WebMethod(Description = "Retrieves the DKIM certificate for a domain.")]
        [WebMethodInput("DomainName", "The name of the domain.")]
        public DomainKeyResult GetDKIMCert(string AuthUserName, string AuthPassword, string DomainName)
        {
            // Take care of some banner stuff
            DomainKeyResult result = new DomainKeyResult();
            UserData user;
            result.Message = "";
            result.ResultCode = 0;
            result.Result = true;

            // Log the user in
            user = RemoteWrapper.Login(AuthUserName, AuthPassword, Context);

            // Handle some potential error conditions
            if (user == null)
            {
                // These login and permission checks match GenerateDKIMCert, so both obsolete
                // wrappers enforce the same admin-only rule.
                result.ResultCode = -20;
                result.Message = "You have already attempted to log in too many times within a short period. You must wait a set amount of time before trying again. If you require assistance, please contact your email administrator.";
                result.Result = false;
                return result;
            }
            else if (user == UserData.Empty)
            {
                result.ResultCode = -1;
                result.Message = "Failed to log in.";
                result.Result = false;
                return result;
            }
            else if (!user.SecurityFlags.IsSystemAdmin)
            {
                result.ResultCode = -20;
                result.Message = "Invalid Permissions.";
                result.Result = false;
                return result;
            } 

            // Get the certificate for the specified domain
            try
            {
                DomainSettingsData domainSettings = RemoteWrapper.GetDomainSettings(user, DomainName);
                // Stored keys are returned only while signing is enabled for the domain. Otherwise
                // the caller gets -9 and empty key fields.
                if (!domainSettings.EnableMailSigning)
                {
                    result.ResultCode = -9;
                    result.Message = "Mail signing is not enabled for this domain";
                    result.Result = false;
                    return result;
                }
                // This returns the stored private key along with the public key and selector,
                // exactly as they were saved.
                result.privateKey = domainSettings.DomainKeysSettings.PrivateKey;
                result.publicKey = domainSettings.DomainKeysSettings.PublicKey;
                result.selector = domainSettings.DomainKeysSettings.Selector;
            }
            catch (Exception e)
            {
                // A failure to read the domain settings, such as an unknown domain name, is
                // returned as -8 with the exception text.
                result.ResultCode = -8;
                result.Message = e.ToString();
                result.Result = false;
                return result;
            } 

            // Pass back any errors that were set but do not return
            return result;
        }

        /// <summary>
        /// Renames the specified domain in ZallaLio.  Also updates the physical domain data path on the 
        /// hard drive.
        /// </summary>
        /// <param name="OldDomainName">The name of the domain to modify.</param>
        /// <param name="NewDomainName">The new name for the domain.</param>
        [WebMethod(Description = "Renames the specified domain in ZallaLio.  Also updates the physical domain data path on the hard drive.")]
        [WebMethodInput("OldDomainName", "The name of the domain to modify.")]
        [WebMethodInput("NewDomainName", "The new name for the domain.")]
        public GenericResult RenameDomain(string AuthUserName, string AuthPassword, string OldDomainName, string NewDomainName)
        {
            // Create our result object
            GenericResult result = new GenericResult();
            result.Message = "";
            result.ResultCode = 0;
            result.Result = true;

            // Log the user in
            UserData user = RemoteWrapper.Login(AuthUserName, AuthPassword, Context); 

            // Handle some potential error conditions
            if (user == null)
            {
                // Unlike the other methods, this one does not return early. The else-if chain
                // ensures only the first failing check sets the result and the rename runs only
                // when every check passes.
                result.ResultCode = -20;
                result.Message = "You have already attempted to log in too many times within a short period. You must wait a set amount of time before trying again. If you require assistance, please contact your email administrator.";
                result.Result = false;
            }
            else if (user == UserData.Empty)
            {
                result.ResultCode = -1;
                result.Message = "Failed to log in.";
                result.Result = false;
            }
            else if (!user.SecurityFlags.IsSystemAdmin)
            {
                result.ResultCode = -20;
                result.Message = "Invalid Permissions.";
                result.Result = false;
            } 
            else if (!Parser.VerifyEmail("bob@" + NewDomainName))
            {
                result.ResultCode = -2;
                result.Message = "The new domain name is invalid.";
                result.Result = false;
            } 
            else
            {
                // Rename the domain
                try
                {
                    // Any exception from the rename is reported as -3 with both names in the
                    // message. The exception itself is not passed back.
                    RemoteWrapper.RenameDomain(user, OldDomainName, NewDomainName);
                }
                catch
                {
                    result.ResultCode = -3;
                    result.Message = "Failed to rename domain '" + OldDomainName + "' to '" + NewDomainName + "'";
                    result.Result = false;
                }
            }

            // Pass back any errors that were set but do not return
            return result;
        }

        /// <summary>
        /// Reloads the settings for the specified domain from disk.
        /// </summary>
        /// <param name="DomainName">Name of the domain to reload.</param>
        [WebMethod(Description = "Reloads the settings for the specified domain from disk.")]
        [WebMethodInput("DomainName", "The name of the domain to reload.")]
        public GenericResult ReloadDomain(string AuthUserName, string AuthPassword, string DomainName)
        {
            // Create our result object
            GenericResult result = new GenericResult();
            result.Message = "";
            result.ResultCode = 0;
            result.Result = true;

            // Log the user in
            UserData user = RemoteWrapper.Login(AuthUserName, AuthPassword, Context); 

            // Handle some potential error conditions
            if (user == null)
            {
                // This chain of checks has no early returns. The reload is reached only through
                // the final else.
                result.ResultCode = -20;
                result.Message = "You have already attempted to log in too many times within a short period. You must wait a set amount of time before trying again. If you require assistance, please contact your email administrator.";
                result.Result = false;
            }
            else if (user == UserData.Empty)
            {
                result.ResultCode = -1;
                result.Message = "Failed to log in.";
                result.Result = false;
            }
            else if (!user.SecurityFlags.IsSystemAdmin)
            {
                result.ResultCode = -20;
                result.Message = "Invalid Permissions.";
                result.Result = false;
            } 
            else
            {
                // Reload domain
                try
                {
                    // A failure here is reported as -2. In RenameDomain the same code means an
                    // invalid name.
                    RemoteWrapper.ReloadDomain(user, DomainName);
                }
                catch
                {
                    result.ResultCode = -2;
                    result.Message = "Failed to reload domain '" + DomainName + "'";
                    result.Result = false;
                }
            }

            // Pass back any errors that were set but do not return
            return result;
        }

        /// <summary>
        /// Updates the settings for the specified domain.
        /// </summary>
        /// <param name="DomainName">The name of the domain to modify.</param>
        /// <param name="ServerIP">The IP Address on which the domain should listen.</param>
        /// <param name="ImapPort">The port that this domain will use for incoming IMAP connections.</param>
        /// <param name="PopPort">The port that this domain will use for incoming POP connections.</param>
        /// <param name="SmtpPort">The port that this domain will use for incoming SMTP connections.</param>
        /// <param name="MaxAliases">The maximum number of user aliases the domain is allowed to have.  Pass 0 for unlimited.</param>
        /// <param name="MaxDomainSizeInMB">The maximum disk space the domain is allowed to occupy.  Pass 0 for unlimited.</param>
        /// <param name="MaxDomainUsers">The maximum number of users the domain is allowed to have.  Pass 0 for unlimited.</param>
        /// <param name="MaxMailboxSizeInMB">This parameter is no longer used.</param>
        /// <param name="MaxMessageSize">The maximum size a message can be on the domain.  Pass 0 for unlimited.</param>
        /// <param name="MaxRecipients">The maximum number of recipients a message can contain on the domain.  Pass 0 for unlimited.</param>
        /// <param name="MaxDomainAliases">The maximum number of domain aliases that can be assigned to the domain.  Pass 0 for unlimited.</param>
        /// <param name="MaxLists">The maximum number of mailing lists the domain is allowed to have.  Pass 0 for unlimited.</param>
        /// <param name="ShowDomainAliasMenu">True to allow domain administrators to modify domain aliases.</param>
        /// <param name="ShowContentFilteringMenu">True to allow users to manage content filtering settings.</param>
        /// <param name="ShowSpamMenu">True to allow users to manage their own spam settings.</param>
        /// <param name="ShowStatsMenu">This parameter is no longer used.</param>
        /// <param name="RequireSmtpAuthentication">True to require SMTP Authentication when relaying email.</param>
        /// <param name="ShowListMenu">True to allow domain administrators to manage mailing lists.</param>
        /// <param name="ListCommandAddress">The username of the "list command address."  This is usually a value such as stserv or listserv.</param>
        [WebMethod(Description = "Updates the settings for the specified domain.")]
        [WebMethodInput("DomainName", "The name of the domain to modify.")]
        [WebMethodInput("ServerIP", "The IP Address on which the domain should listen.")]
        [WebMethodInput("ImapPort", "The port that this domain will use for incoming IMAP connections.")]
        [WebMethodInput("PopPort", "The port that this domain will use for incoming POP connections.")]
        [WebMethodInput("SmtpPort", "The port that this domain will use for incoming SMTP connections.")]
        [WebMethodInput("MaxAliases", "The maximum number of user aliases the domain is allowed to have.  Pass 0 for unlimited.")]
        [WebMethodInput("MaxDomainSizeInMB", "The maximum disk space the domain is allowed to occupy.  Pass 0 for unlimited.")]
        [WebMethodInput("MaxDomainUsers", "The maximum number of users the domain is allowed to have.  Pass 0 for unlimited.")]
        [WebMethodInput("MaxMailboxSizeInMB", "This parameter is no longer used.")]
        [WebMethodInput("MaxMessageSize", "The maximum size a message can be on the domain.  Pass 0 for unlimited.")]
        [WebMethodInput("MaxRecipients", "The maximum number of recipients a message can contain on the domain.  Pass 0 for unlimited.")]
        [WebMethodInput("MaxDomainAliases", "The maximum number of domain aliases that can be assigned to the domain.  Pass 0 for unlimited.")]
        [WebMethodInput("MaxLists", "The maximum number of mailing lists the domain is allowed to have.  Pass 0 for unlimited.")]
        [WebMethodInput("ShowDomainAliasMenu", "True to allow domain administrators to modify domain aliases.")]
        [WebMethodInput("ShowContentFilteringMenu", "True to allow users to manage content filtering settings.")]
        [WebMethodInput("ShowSpamMenu", "True to allow users to manage their own spam settings.")]
        [WebMethodInput("ShowStatsMenu", "This parameter is no longer used.")]
        [WebMethodInput("RequireSmtpAuthentication", "True to require SMTP Authentication when relaying email.")]
        [WebMethodInput("ShowListMenu", "True to allow domain administrators to manage mailing lists.")]
        [WebMethodInput("ListCommandAddress", "The username of the 'list command address.'  This is usually a value such as stserv or listserv.")]
        public GenericResult UpdateDomain(string AuthUserName, string AuthPassword, string DomainName, string ServerIP,
                                          int ImapPort, int PopPort, int SmtpPort, int MaxAliases,
                                          long MaxDomainSizeInMB, int MaxDomainUsers, int MaxMailboxSizeInMB, 
                                          int MaxMessageSize, int MaxRecipients, int MaxDomainAliases, 
                                          int MaxLists, bool ShowDomainAliasMenu, bool ShowContentFilteringMenu, 
                                          bool ShowSpamMenu, bool ShowStatsMenu, bool RequireSmtpAuthentication, 
                                          bool ShowListMenu, string ListCommandAddress)
        {
            // Create a result object
            GenericResult result = new GenericResult();
			result.Message = "";
			result.ResultCode = 0;
			result.Result = true;

            // Log in the user
            UserData user = RemoteWrapper.Login(AuthUserName, AuthPassword, Context);

            // Handle potential error conditions
            if (user == null)
            {
                // These three outcomes match the other methods: -20 for a locked-out login or
                // missing admin rights, and -1 for rejected credentials.
                result.ResultCode = -20;
                result.Message = "You have already attempted to log in too many times within a short period. You must wait a set amount of time before trying again. If you require assistance, please contact your email administrator.";
                result.Result = false;
                return result;
            }
            else if (user == UserData.Empty)
            {
				result.ResultCode = -1;
				result.Message = "Failed to log in.";
				result.Result = false;
				return result;
			}
			else if (!user.SecurityFlags.IsSystemAdmin)
			{
				result.ResultCode = -20;
				result.Message = "Invalid Permissions.";
				result.Result = false;
				return result;
			} 

			// Change the domain settings
			DomainSettingsData settings;
			try
			{
                // This check runs before the domain settings are fetched, so bad limits are
                // rejected without any remote call. Zero passes because zero means unlimited. Only
                // the seven limits listed here are checked.
                if (MaxAliases < 0 || MaxDomainSizeInMB < 0 || MaxMessageSize < 0 || MaxRecipients < 0
                    || MaxDomainUsers < 0 || MaxDomainAliases < 0 || MaxLists < 0)
                {
                    result.ResultCode = -7;
                    result.Message = "A negative number was given for a maximum value setting.";
                    result.Result = false;
                    return result;
                }

				// A failure to read the settings, such as an unknown domain, is caught below and
				// reported as -4 "invalid settings", not as a save failure. Only the write at the
				// later SetDomainSettings call produces -3.
				settings = RemoteWrapper.GetDomainSettings(user, DomainName);
				// The ServerIP argument is stored as the domain's outgoing IP.
				settings.OutgoingIP = ServerIP;
				settings.MaxAliases = MaxAliases;
                // The limit is multiplied by 1024 before storing, so 500 becomes 512000. The
                // multiplication is done on long and is unchecked, so a very large input can wrap
                // to a negative value. A negative result is replaced with Int32.MaxValue rather
                // than being rejected.
                settings.MaxSize = MaxDomainSizeInMB * 1024;
                if (settings.MaxSize < 0)
                    settings.MaxSize = Int32.MaxValue;
				settings.MaxUsers = MaxDomainUsers;
				settings.MaxMessageSize = MaxMessageSize;
				settings.MaxRecipients = MaxRecipients;
				settings.ShowContentFilteringMenu = ShowContentFilteringMenu;
				settings.ShowSpamMenu = ShowSpamMenu;
				settings.MaxDomainAliases = MaxDomainAliases;
				settings.ShowDomainAliasMenu = ShowDomainAliasMenu;
				settings.RequireSmtpAuthentication = RequireSmtpAuthentication;
				settings.MaxLists = MaxLists;
				settings.ShowListMenu = ShowListMenu;
				settings.ListCommandAddress = ListCommandAddress.Split('@')[0];
            }
            catch
            {
                result.ResultCode = -4;
                result.Message = "One or more of the settings you have specified is invalid.";
                result.Result = false;
                return result;
            }

            // Try to save the settings
            try
            {
                // Saving is kept in its own try so that a write failure is reported as -3,
                // separate from the -4 used for bad input or a failed read.
                RemoteWrapper.SetDomainSettings(user, DomainName, settings);
            }
            catch
            {
                result.ResultCode = -3;
                result.Message = "Failed apply the settings for '" + DomainName + "'";
                result.Result = false;
            }

            // Pass back any errors that were set but do not return
            return result;
        }
    }
}
