/*
 * Builds the signature text for the current user's outgoing mail by choosing which stored
 * signature applies and then filling in its #Name# placeholders. GetPrimarySignature,
 * GetDomainAliasSignature and GetSmtpAccountSignature each load settings through RemoteWrapper,
 * select a signature by guid according to a SignatureMapOption, and pass it to ReplaceVariables.
 * The alias and SMTP paths delegate to GetPrimarySignature when their option is UsePrimary. One
 * static table of placeholder names drives both the description list and the replacement loop.
 * Every lookup reads Global.CurrentUser, and the selection methods return an empty string when no
 * signature applies.
 */
using ZallaLio.Config.Signatures;
using ZallaLio.RemoteInterface.DataClasses;
using EvbeDex.Common.Text;
using EvbeDex.Web;
using RenbeRix.HelperClasses.Users;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web;

namespace RenbeRix.HelperClasses.Misc
{
	public static class SignatureHelper
	{
		/// <summary>
		/// Runs once before first use. Each value is a delegate, so the description is read from
		/// GlobalStrings each time it is requested rather than being fixed when the type
		/// initializes.
		/// </summary>
		static SignatureHelper()
		{
			SignatureVariables = new Dictionary<string, Func<string>>
				{
					{ "PrimaryEmail", () => GlobalStrings.PrimaryEmailAddress },
					{ "SendingEmail", () => GlobalStrings.SendingEmailAddress },
					{ "PrimaryDomainName", () => GlobalStrings.PrimaryDomainName },
					{ "SendingDomainName", () => GlobalStrings.SendingDomainName },
					{ "Date", () => GlobalStrings.Date },
					{ "Time", () => GlobalStrings.Time },
					{ "ContactPicture", () => GlobalStrings.Picture },
					{ "BirthDate", () => GlobalStrings.Birthday },
					{ "DisplayName", () => GlobalStrings.DisplayName },
					{ "FirstName", () => GlobalStrings.FirstName },
					{ "MiddleName", () => GlobalStrings.MiddleName },
					{ "LastName", () => GlobalStrings.LastName },
					{ "HomePhone", () => GlobalStrings.HomePhone },
					{ "BusinessPhone", () => GlobalStrings.WorkPhone },
					{ "MobilePhone", () => GlobalStrings.MobilePhone },
					{ "Pager", () => GlobalStrings.Pager },
					{ "HomeFax", () => GlobalStrings.HomeFax },
					{ "WorkFax", () => GlobalStrings.WorkFax },
					{ "IpPhone", () => GlobalStrings.IPPhone },
					{ "HomeAddress", () => GlobalStrings.HomeAddress },
					{ "HomeCity", () => GlobalStrings.HomeCity },
					{ "HomeState", () => GlobalStrings.HomeState },
					{ "HomeZip", () => GlobalStrings.HomeZip },
					{ "HomeCountry", () => GlobalStrings.HomeCountry },
					{ "CompanyName", () => GlobalStrings.Company },
					{ "JobTitle", () => GlobalStrings.JobTitle },
					{ "Department", () => GlobalStrings.Department },
					{ "Office", () => GlobalStrings.Office },
					{ "BusinessAddress", () => GlobalStrings.BusinessAddress },
					{ "BusinessCity", () => GlobalStrings.BusinessCity },
					{ "BusinessState", () => GlobalStrings.BusinessState },
					{ "BusinessZip", () => GlobalStrings.BusinessZip },
					{ "BusinessCountry", () => GlobalStrings.BusinessCountry },
					{ "WebSite", () => GlobalStrings.Website }
				};
		}

		/// <summary>
		/// Keys are placeholder names without the # marks. ReplaceVariables fills only keys that
		/// have a matching lowercase case, so a new placeholder needs both an entry here and a case
		/// there, or it stays in the text unchanged.
		/// </summary>
		private static Dictionary<string, Func<string>> SignatureVariables { get; set; }

		public static Dictionary<string, string> GetVariableDescriptionList()
		{
			// Wraps each key in # so it matches the form used in signature text, for example
			// "FirstName" becomes "#FirstName#", and evaluates each delegate to get its
			// description.
			return SignatureVariables.ToDictionary(p => "#" + p.Key + "#", p => p.Value());
		}

		public static string GetPrimarySignature()
		{
			var domainSettings = RemoteWrapper.GetDomainSettings(Global.CurrentUser, Global.CurrentUser.Domain);
			var userSettings = RemoteWrapper.GetUsersMailSettings(Global.CurrentUser, Global.CurrentUser.EmailAddress);
			// A null result or the Empty sentinel is treated as a failed load and yields no
			// signature.
			if (domainSettings == null || userSettings == null || userSettings == UserMailSettingsData.Empty)
			{
				return "";
			}

			// The domain's primary signature decides when users may not override it or when the
			// user chose the domain default. Otherwise the user's own option decides.
			if (!domainSettings.AllowUsersToOverridePrimarySignature || userSettings.SignatureMapOption == SignatureMapOption.UseDomainDefault)
			{
				if (domainSettings.PrimarySignatureGuid.HasValue())
				{
					// Only the first signature whose guid matches is used.
					var signatures = RemoteWrapper.GetDomainSignatures(Global.CurrentUser, Global.CurrentUser.Domain).Where(s => s.guid.EqualsInvariant(domainSettings.PrimarySignatureGuid)).ToArray();
					if (signatures.Length == 0)
						return "";

					// On the primary path, the sending address is the user's primary address.
					return ReplaceVariables(signatures[0], userSettings, Global.CurrentUser.EmailAddress);
				}
			}
			else
			{
				// Options other than None and SignatureSpecified end at the final empty return.
				switch (userSettings.SignatureMapOption)
				{
					case SignatureMapOption.None:
						return "";
					case SignatureMapOption.SignatureSpecified:
						if (userSettings.SignatureGuid.HasValue())
						{
							var signatures = RemoteWrapper.GetUsersSignatures(Global.CurrentUser, Global.CurrentUser.EmailAddress).Where(s => s.guid.EqualsInvariant(userSettings.SignatureGuid)).ToArray();
							if (signatures.Length > 0)
								return ReplaceVariables(signatures[0], userSettings, Global.CurrentUser.EmailAddress);
						}
						break;
				}
			}
			return "";
		}
		public static string GetDomainAliasSignature(string domainAliasEmail)
		{
			string domainAliasNameLow = domainAliasEmail.StripDomain().Trim().ToLowerInvariant();
			var globalSigs = RemoteWrapper.GetDomainSignatureMappings(Global.CurrentUser, Global.CurrentUser.Domain).Where(s => s.key.EqualsInvariant(domainAliasNameLow)).ToArray();
			SignatureMap globalSig = null;
			var sendingEmailAddress = $"{Global.CurrentUser.UserName}@{domainAliasEmail.StripDomain()}";
			// User mappings are consulted unless a domain mapping exists and forbids overriding.
			// When no domain mapping exists, users are still checked.
			bool checkUsers = true;
			if (globalSigs.Length > 0)
			{
				globalSig = globalSigs[0];
				if (!globalSig.allowUsersToOverride)
					checkUsers = false;
			}

			if (checkUsers)
			{

				var userSigs = RemoteWrapper.GetUserSignatureMappings(Global.CurrentUser, Global.CurrentUser.EmailAddress).Where(s => s.key.EqualsInvariant(domainAliasNameLow)).ToArray();
				if (userSigs.Length > 0)
				{
					var userSig = userSigs[0];
					switch (userSig.mapOption)
					{
						// Falls through to the domain mapping handled below.
						case SignatureMapOption.UseDomainDefault:
							//just use global
							break;
						case SignatureMapOption.None:
							return "";
						case SignatureMapOption.UsePrimary:
							// Ignores the alias and returns the primary signature, which fills
							// sending placeholders with the primary address.
							return GetPrimarySignature();
						case SignatureMapOption.SignatureSpecified:
							if (userSig.signatureGuid.HasValue())
							{
								var signature = RemoteWrapper.GetUsersSignature(Global.CurrentUser, Global.CurrentUser.EmailAddress, userSig.signatureGuid);
								if (signature != null)
								{
									// Contact placeholders come from the user's mail settings,
									// while the sending placeholders use the alias address built
									// above.
									var settings = RemoteWrapper.GetUsersMailSettings(Global.CurrentUser, Global.CurrentUser.EmailAddress);
									return ReplaceVariables(signature, settings, sendingEmailAddress);
								}
							}
							// A missing guid or signature drops through to the domain mapping
							// instead of returning empty.
							break;
					}
				}
			}

			// Reached when user mappings were skipped or did not return a result, so without a
			// domain mapping there is nothing left to try.
			if (globalSig == null)
				return "";

			// Domain options not listed here, such as UseDomainDefault, end at the final empty
			// return.
			switch (globalSig.mapOption)
			{
				case SignatureMapOption.None:
					return "";
				case SignatureMapOption.UsePrimary:
					return GetPrimarySignature();
				case SignatureMapOption.SignatureSpecified:
					if (globalSig.signatureGuid.HasValue())
					{
						// The signature comes from the domain's store, but its variables are
						// filled from the current user's settings.
						var signature = RemoteWrapper.GetDomainSignature(Global.CurrentUser, Global.CurrentUser.Domain, globalSig.signatureGuid);
						if (signature != null)
						{
							var settings = RemoteWrapper.GetUsersMailSettings(Global.CurrentUser, Global.CurrentUser.EmailAddress);
							return ReplaceVariables(signature, settings, sendingEmailAddress);
						}
					}
					break;
			}
			return "";
		}
		public static string ReplaceVariables(SignatureConfig signature, UserMailSettingsData userSettings, string sendingEmailAddress)
		{
			string text = signature.text;

			// Each pass works on the result of the previous one, in table order. A value inserted
			// earlier that itself contains a later #Key# is therefore replaced again.
			foreach (var varDef in SignatureVariables)
			{
				var tarText = "#" + varDef.Key + "#";
				// Matching on the lowercased key lets the case labels stay lowercase whatever
				// casing the table uses.
				switch (varDef.Key.ToLowerInvariant())
				{
					case "primaryemail":
						text = text.ReplaceInvariant(tarText, Global.CurrentUser.EmailAddress);
						break;
					case "sendingemail":
						// Sending placeholders use the caller's address: the primary, alias or
						// SMTP account address, depending on the path.
						text = text.ReplaceInvariant(tarText, sendingEmailAddress);
						break;
					case "primarydomainname":
						text = text.ReplaceInvariant(tarText, Global.CurrentUser.Domain);
						break;
					case "sendingdomainname":
						text = text.ReplaceInvariant(tarText, sendingEmailAddress.StripDomain());
						break;
					case "date":
						// Date and time use the user's local time, formatted with the short
						// patterns of the current culture.
						text = text.ReplaceInvariant(tarText, UserInformation.GetUsersLocalTime().ToShortDateString());
						break;
					case "time":
						text = text.ReplaceInvariant(tarText, UserInformation.GetUsersLocalTime().ToShortTimeString());
						break;
					case "birthdate":
						text = text.ReplaceInvariant(tarText, userSettings.UserContactInfo.BirthDate);
						break;
					case "contactpicture":
						// The current user's address fills both the user and sender query values,
						// whatever sending address was passed in.
						string url = String.Format(WebPath.HttpAbsoluteRootPathFromHeader + "EvbeDex-Contact-Photo?user={0}&sender={1}",
							Global.CurrentUser.EmailAddress,
							Global.CurrentUser.EmailAddress);
						string imgTag = $"<img src=\"{url}\" />";
						text = text.ReplaceInvariant(tarText, imgTag);
						break;
					case "displayname":
						text = text.ReplaceInvariant(tarText, userSettings.UserContactInfo.DisplayAs);
						break;
					case "firstname":
						text = text.ReplaceInvariant(tarText, userSettings.UserContactInfo.FirstName);
						break;
					case "middlename":
						text = text.ReplaceInvariant(tarText, userSettings.UserContactInfo.MiddleName);
						break;
					case "lastname":
						text = text.ReplaceInvariant(tarText, userSettings.UserContactInfo.LastName);
						break;
					case "homephone":
						// Phone and fax lists contribute only their first entry. An empty list
						// gives an empty string, so the placeholder is removed.
						text = text.ReplaceInvariant(tarText, userSettings.UserContactInfo.HomePhones.FirstOrDefault() ?? String.Empty);
						break;
					case "businessphone":
						text = text.ReplaceInvariant(tarText, userSettings.UserContactInfo.BusinessPhones.FirstOrDefault() ?? String.Empty);
						break;
					case "mobilephone":
						text = text.ReplaceInvariant(tarText, userSettings.UserContactInfo.MobilePhones.FirstOrDefault() ?? String.Empty);
						break;
					case "pager":
						text = text.ReplaceInvariant(tarText, userSettings.UserContactInfo.BusinessPagers.FirstOrDefault() ?? String.Empty);
						break;
					case "homefax":
						text = text.ReplaceInvariant(tarText, userSettings.UserContactInfo.PersonalFaxNumbers.FirstOrDefault() ?? String.Empty);
						break;
					case "workfax":
						text = text.ReplaceInvariant(tarText, userSettings.UserContactInfo.CompanyFaxNumbers.FirstOrDefault() ?? String.Empty);
						break;
					case "ipphone":
						text = text.ReplaceInvariant(tarText, userSettings.UserContactInfo.BusinessIpPhones.FirstOrDefault() ?? String.Empty);
						break;
					case "homeaddress":
						text = text.ReplaceInvariant(tarText, userSettings.UserContactInfo.HomeStreet);
						break;
					case "homecity":
						text = text.ReplaceInvariant(tarText, userSettings.UserContactInfo.HomeCity);
						break;
					case "homestate":
						text = text.ReplaceInvariant(tarText, userSettings.UserContactInfo.HomeState);
						break;
					case "homezip":
						text = text.ReplaceInvariant(tarText, userSettings.UserContactInfo.HomeZip);
						break;
					case "homecountry":
						text = text.ReplaceInvariant(tarText, userSettings.UserContactInfo.HomeCountry);
						break;
					case "companyname":
						text = text.ReplaceInvariant(tarText, userSettings.UserContactInfo.Company);
						break;
					case "jobtitle":
						text = text.ReplaceInvariant(tarText, userSettings.UserContactInfo.JobTitle);
						break;
					case "department":
						text = text.ReplaceInvariant(tarText, userSettings.UserContactInfo.CompanyDepartment);
						break;
					case "office":
						text = text.ReplaceInvariant(tarText, userSettings.UserContactInfo.CompanyOffice);
						break;
					case "businessaddress":
						text = text.ReplaceInvariant(tarText, userSettings.UserContactInfo.BusStreet);
						break;
					case "businesscity":
						text = text.ReplaceInvariant(tarText, userSettings.UserContactInfo.BusCity);
						break;
					case "businessstate":
						text = text.ReplaceInvariant(tarText, userSettings.UserContactInfo.BusState);
						break;
					case "businesszip":
						text = text.ReplaceInvariant(tarText, userSettings.UserContactInfo.BusZip);
						break;
					case "businesscountry":
						text = text.ReplaceInvariant(tarText, userSettings.UserContactInfo.BusCountry);
						break;
					case "website":
						text = text.ReplaceInvariant(tarText, userSettings.UserContactInfo.WebPage);
						break;
				}
			}
			return text;
		}

		public static string GetSmtpAccountSignature(string smtpAccountGuid)
		{
			var domainSettings = RemoteWrapper.GetDomainSettings(Global.CurrentUser, Global.CurrentUser.Domain);
			var userSettings = RemoteWrapper.GetUsersMailSettings(Global.CurrentUser, Global.CurrentUser.EmailAddress);
			var smtpAccounts = RemoteWrapper.GetUsersSmtpAccounts(Global.CurrentUser, Global.CurrentUser.EmailAddress);
			// Fails to empty if either settings object is missing, the user settings are Empty, or
			// the user has no SMTP accounts.
			if (domainSettings == null || userSettings == null || userSettings == UserMailSettingsData.Empty || smtpAccounts.Length == 0)
			{
				return "";
			}

			// Passes the already loaded accounts and settings so the private overload does not
			// fetch them again.
			return GetSmtpAccountSignature(smtpAccountGuid, smtpAccounts, userSettings);
		}

		private static string GetSmtpAccountSignature(string smtpAccountGuid, ZallaLio.Config.SmtpAccount.SmtpAccountConfig[] smtpAccounts, UserMailSettingsData userSettings)
		{
			// Only the first account with a matching guid is used.
			var accounts = smtpAccounts.Where(s => s.guid.EqualsInvariant(smtpAccountGuid)).ToArray();
			if (accounts.Length == 0)
				return "";

			var smtpAccount = accounts[0];
			switch (smtpAccount.signatureOption)
			{
				case SignatureMapOption.None:
					return "";
				case SignatureMapOption.UsePrimary:
					// Delegates to GetPrimarySignature, which reloads its own settings and uses
					// the primary address rather than the account's.
					return GetPrimarySignature();
				case SignatureMapOption.SignatureSpecified:
					if (smtpAccount.signatureGuid.HasValue())
					{
						// The signature is searched among the user's own signatures, not the
						// domain's.
						var signatures = RemoteWrapper.GetUsersSignatures(Global.CurrentUser, Global.CurrentUser.EmailAddress).Where(s => s.guid.EqualsInvariant(smtpAccount.signatureGuid)).ToArray();
						if (signatures.Length > 0)
							return ReplaceVariables(signatures[0], userSettings, smtpAccount.emailAddress);
					}
					break;
			}
			return "";
		}
	}
}
