/*
 * Exposes localized text as static, read-only string properties of the partial GlobalStrings
 * class. Each property is a thin wrapper around the static
 * ResourceManager.GetGlobalResourceString, and it passes a key made by putting "@" in front of the
 * property's own name. A caller reads a member such as GlobalStrings.Delete and gets back exactly
 * what the lookup returns for "@Delete". This part of the class has no fields, caches nothing and
 * shares no state, so every read repeats the lookup and the members can be read in any order. The
 * members run from CountryCode_PA to DomainCounterFormatterPlural, sorted alphabetically without
 * regard to case.
 */
using System;
using EvbeDex.Common;
namespace RenbeRix.HelperClasses
{
	public static partial class GlobalStrings
	{
		public static string CountryCode_PA
		{
			// Only a getter is declared, so the property is read-only, and a statement such as
			// GlobalStrings.CountryCode_PA = "x" fails to compile.
			get
			{
				// The lookup runs on every read and not once when the type is initialized. If
				// GetGlobalResourceString returns something different for this key between two
				// reads, the second read shows the new value; to keep the earlier text, copy it
				// into a local variable.
				return ResourceManager.GetGlobalResourceString("@CountryCode_PA");
			}
		}
		/// <summary>
		/// Because GlobalStrings is partial, all its parts form one type. A property name declared
		/// here must not be declared again in another part, or the build fails with a duplicate
		/// member error.
		/// </summary>
		public static string CountryCode_PE
		{
			get
			{
				return ResourceManager.GetGlobalResourceString("@CountryCode_PE");
			}
		}
		public static string CountryCode_PF
		{
			get
			{
				return ResourceManager.GetGlobalResourceString("@CountryCode_PF");
			}
		}
		public static string CountryCode_PG
		{
			get
			{
				return ResourceManager.GetGlobalResourceString("@CountryCode_PG");
			}
		}
		public static string CountryCode_PH
		{
			get
			{
				return ResourceManager.GetGlobalResourceString("@CountryCode_PH");
			}
		}
		public static string CountryCode_PK
		{
			get
			{
				return ResourceManager.GetGlobalResourceString("@CountryCode_PK");
			}
		}
		public static string CountryCode_PL
		{
			get
			{
				return ResourceManager.GetGlobalResourceString("@CountryCode_PL");
			}
		}
		public static string CountryCode_PM
		{
			get
			{
				return ResourceManager.GetGlobalResourceString("@CountryCode_PM");
			}
		}
		public static string CountryCode_PN
		{
			get
			{
				return ResourceManager.GetGlobalResourceString("@CountryCode_PN");
			}
		}
		public static string CountryCode_PR
		{
			get
			{
				return ResourceManager.GetGlobalResourceString("@CountryCode_PR");
			}
		}
		public static string CountryCode_PS
		{
			get
			{
				return ResourceManager.GetGlobalResourceString("@CountryCode_PS");
			}
		}
		public static string CountryCode_PT
		{
			get
			{
				return ResourceManager.GetGlobalResourceString("@CountryCode_PT");
			}
		}
		public static string CountryCode_PW
		{
			get
			{
				return ResourceManager.GetGlobalResourceString("@CountryCode_PW");
			}
		}
		public static string CountryCode_PY
		{
			get
			{
				return ResourceManager.GetGlobalResourceString("@CountryCode_PY");
			}
		}
		public static string CountryCode_QA
		{
			get
			{
				return ResourceManager.GetGlobalResourceString("@CountryCode_QA");
			}
		}
		public static string CountryCode_RE
		{
			get
			{
				return ResourceManager.GetGlobalResourceString("@CountryCode_RE");
			}
		}
		public static string CountryCode_RO
		{
			get
			{
				return ResourceManager.GetGlobalResourceString("@CountryCode_RO");
			}
		}
		public static string CountryCode_RS
		{
			get
			{
				return ResourceManager.GetGlobalResourceString("@CountryCode_RS");
			}
		}
		public static string CountryCode_RU
		{
			get
			{
				return ResourceManager.GetGlobalResourceString("@CountryCode_RU");
			}
		}
		public static string CountryCode_RW
		{
			get
			{
				return ResourceManager.GetGlobalResourceString("@CountryCode_RW");
			}
		}
		public static string CountryCode_SA
		{
			get
			{
				return ResourceManager.GetGlobalResourceString("@CountryCode_SA");
			}
		}
		public static string CountryCode_SB
		{
			get
			{
				return ResourceManager.GetGlobalResourceString("@CountryCode_SB");
			}
		}
		public static string CountryCode_SC
		{
			get
			{
				return ResourceManager.GetGlobalResourceString("@CountryCode_SC");
			}
		}
		public static string CountryCode_SD
		{
			get
			{
				return ResourceManager.GetGlobalResourceString("@CountryCode_SD");
			}
		}
		public static string CountryCode_SE
		{
			get
			{
				return ResourceManager.GetGlobalResourceString("@CountryCode_SE");
			}
		}
		public static string CountryCode_SG
		{
			get
			{
				return ResourceManager.GetGlobalResourceString("@CountryCode_SG");
			}
		}
		public static string CountryCode_SH
		{
			get
			{
				return ResourceManager.GetGlobalResourceString("@CountryCode_SH");
			}
		}
		public static string CountryCode_SI
		{
			get
			{
				return ResourceManager.GetGlobalResourceString("@CountryCode_SI");
			}
		}
		public static string CountryCode_SJ
		{
			get
			{
				return ResourceManager.GetGlobalResourceString("@CountryCode_SJ");
			}
		}
		public static string CountryCode_SK
		{
			get
			{
				return ResourceManager.GetGlobalResourceString("@CountryCode_SK");
			}
		}
		public static string CountryCode_SL
		{
			get
			{
				return ResourceManager.GetGlobalResourceString("@CountryCode_SL");
			}
		}
		public static string CountryCode_SM
		{
			get
			{
				return ResourceManager.GetGlobalResourceString("@CountryCode_SM");
			}
		}
		public static string CountryCode_SN
		{
			get
			{
				return ResourceManager.GetGlobalResourceString("@CountryCode_SN");
			}
		}
		public static string CountryCode_SO
		{
			get
			{
				return ResourceManager.GetGlobalResourceString("@CountryCode_SO");
			}
		}
		public static string CountryCode_SR
		{
			get
			{
				return ResourceManager.GetGlobalResourceString("@CountryCode_SR");
			}
		}
		public static string CountryCode_SS
		{
			get
			{
				return ResourceManager.GetGlobalResourceString("@CountryCode_SS");
			}
		}
		public static string CountryCode_ST
		{
			get
			{
				return ResourceManager.GetGlobalResourceString("@CountryCode_ST");
			}
		}
		public static string CountryCode_SV
		{
			get
			{
				return ResourceManager.GetGlobalResourceString("@CountryCode_SV");
			}
		}
		public static string CountryCode_SX
		{
			get
			{
				return ResourceManager.GetGlobalResourceString("@CountryCode_SX");
			}
		}
		public static string CountryCode_SY
		{
			get
			{
				return ResourceManager.GetGlobalResourceString("@CountryCode_SY");
			}
		}
		public static string CountryCode_SZ
		{
			get
			{
				return ResourceManager.GetGlobalResourceString("@CountryCode_SZ");
			}
		}
		public static string CountryCode_TC
		{
			get
			{
				return ResourceManager.GetGlobalResourceString("@CountryCode_TC");
			}
		}
		public static string CountryCode_TD
		{
			get
			{
				return ResourceManager.GetGlobalResourceString("@CountryCode_TD");
			}
		}
		public static string CountryCode_TF
		{
			get
			{
				return ResourceManager.GetGlobalResourceString("@CountryCode_TF");
			}
		}
		public static string CountryCode_TG
		{
			get
			{
				return ResourceManager.GetGlobalResourceString("@CountryCode_TG");
			}
		}
		public static string CountryCode_TH
		{
			get
			{
				return ResourceManager.GetGlobalResourceString("@CountryCode_TH");
			}
		}
		public static string CountryCode_TJ
		{
			get
			{
				return ResourceManager.GetGlobalResourceString("@CountryCode_TJ");
			}
		}
		public static string CountryCode_TK
		{
			get
			{
				return ResourceManager.GetGlobalResourceString("@CountryCode_TK");
			}
		}
		public static string CountryCode_TL
		{
			get
			{
				return ResourceManager.GetGlobalResourceString("@CountryCode_TL");
			}
		}
		public static string CountryCode_TM
		{
			get
			{
				return ResourceManager.GetGlobalResourceString("@CountryCode_TM");
			}
		}
		public static string CountryCode_TN
		{
			get
			{
				return ResourceManager.GetGlobalResourceString("@CountryCode_TN");
			}
		}
		public static string CountryCode_TO
		{
			get
			{
				return ResourceManager.GetGlobalResourceString("@CountryCode_TO");
			}
		}
		public static string CountryCode_TR
		{
			get
			{
				return ResourceManager.GetGlobalResourceString("@CountryCode_TR");
			}
		}
		public static string CountryCode_TT
		{
			get
			{
				return ResourceManager.GetGlobalResourceString("@CountryCode_TT");
			}
		}
		public static string CountryCode_TV
		{
			get
			{
				return ResourceManager.GetGlobalResourceString("@CountryCode_TV");
			}
		}
		public static string CountryCode_TW
		{
			get
			{
				return ResourceManager.GetGlobalResourceString("@CountryCode_TW");
			}
		}
		public static string CountryCode_TZ
		{
			get
			{
				return ResourceManager.GetGlobalResourceString("@CountryCode_TZ");
			}
		}
		public static string CountryCode_UA
		{
			get
			{
				return ResourceManager.GetGlobalResourceString("@CountryCode_UA");
			}
		}
		public static string CountryCode_UG
		{
			get
			{
				return ResourceManager.GetGlobalResourceString("@CountryCode_UG");
			}
		}
		public static string CountryCode_UM
		{
			get
			{
				return ResourceManager.GetGlobalResourceString("@CountryCode_UM");
			}
		}
		public static string CountryCode_US
		{
			get
			{
				return ResourceManager.GetGlobalResourceString("@CountryCode_US");
			}
		}
		public static string CountryCode_UY
		{
			get
			{
				return ResourceManager.GetGlobalResourceString("@CountryCode_UY");
			}
		}
		public static string CountryCode_UZ
		{
			get
			{
				return ResourceManager.GetGlobalResourceString("@CountryCode_UZ");
			}
		}
		public static string CountryCode_VA
		{
			get
			{
				return ResourceManager.GetGlobalResourceString("@CountryCode_VA");
			}
		}
		public static string CountryCode_VC
		{
			get
			{
				return ResourceManager.GetGlobalResourceString("@CountryCode_VC");
			}
		}
		public static string CountryCode_VE
		{
			get
			{
				return ResourceManager.GetGlobalResourceString("@CountryCode_VE");
			}
		}
		public static string CountryCode_VG
		{
			get
			{
				return ResourceManager.GetGlobalResourceString("@CountryCode_VG");
			}
		}
		public static string CountryCode_VI
		{
			get
			{
				return ResourceManager.GetGlobalResourceString("@CountryCode_VI");
			}
		}
		public static string CountryCode_VN
		{
			get
			{
				return ResourceManager.GetGlobalResourceString("@CountryCode_VN");
			}
		}
		public static string CountryCode_VU
		{
			get
			{
				return ResourceManager.GetGlobalResourceString("@CountryCode_VU");
			}
		}
		public static string CountryCode_WF
		{
			get
			{
				return ResourceManager.GetGlobalResourceString("@CountryCode_WF");
			}
		}
		public static string CountryCode_WS
		{
			get
			{
				return ResourceManager.GetGlobalResourceString("@CountryCode_WS");
			}
		}
		public static string CountryCode_YE
		{
			get
			{
				return ResourceManager.GetGlobalResourceString("@CountryCode_YE");
			}
		}
		public static string CountryCode_YT
		{
			get
			{
				return ResourceManager.GetGlobalResourceString("@CountryCode_YT");
			}
		}
		public static string CountryCode_ZA
		{
			get
			{
				return ResourceManager.GetGlobalResourceString("@CountryCode_ZA");
			}
		}
		public static string CountryCode_ZM
		{
			get
			{
				return ResourceManager.GetGlobalResourceString("@CountryCode_ZM");
			}
		}
		/// <summary>
		/// This is the last country-code entry. The list does not hold every letter pair in its
		/// range (there is no CountryCode_PB, for example), so a pair that is not listed has no
		/// property in this part of the class.
		/// </summary>
		public static string CountryCode_ZW
		{
			get
			{
				return ResourceManager.GetGlobalResourceString("@CountryCode_ZW");
			}
		}
		/// <summary>
		/// The sort ignores case, which is why CurrentlyUpdating, with its lowercase l, sits
		/// between CurrentConnections and CurrentUsage. The order has no effect at runtime and only
		/// makes a member easier to find, but keeping it makes duplicates easy to spot.
		/// </summary>
		public static string CurrentBlocks
		{
			get
			{
				return ResourceManager.GetGlobalResourceString("@CurrentBlocks");
			}
		}
		public static string CurrentConnections
		{
			get
			{
				return ResourceManager.GetGlobalResourceString("@CurrentConnections");
			}
		}
		public static string CurrentlyUpdating
		{
			get
			{
				return ResourceManager.GetGlobalResourceString("@CurrentlyUpdating");
			}
		}
		public static string CurrentUsage
		{
			get
			{
				return ResourceManager.GetGlobalResourceString("@CurrentUsage");
			}
		}
		/// <summary>
		/// Custom comes before CustomCSS and the other Custom names because a string that is a
		/// prefix of another sorts first. Each of these is its own key, so reading Custom never
		/// returns the text stored under a longer name.
		/// </summary>
		public static string Custom
		{
			get
			{
				return ResourceManager.GetGlobalResourceString("@Custom");
			}
		}
		public static string CustomCSS
		{
			get
			{
				return ResourceManager.GetGlobalResourceString("@CustomCSS");
			}
		}
		public static string CustomDeleteConfirmation
		{
			get
			{
				return ResourceManager.GetGlobalResourceString("@CustomDeleteConfirmation");
			}
		}
		public static string CustomHeaders
		{
			get
			{
				return ResourceManager.GetGlobalResourceString("@CustomHeaders");
			}
		}
		public static string CustomHelpText
		{
			get
			{
				return ResourceManager.GetGlobalResourceString("@CustomHelpText");
			}
		}
		public static string CustomHelpURL
		{
			get
			{
				return ResourceManager.GetGlobalResourceString("@CustomHelpURL");
			}
		}
		public static string CustomLoginText
		{
			get
			{
				return ResourceManager.GetGlobalResourceString("@CustomLoginText");
			}
		}
		public static string CustomReport
		{
			get
			{
				return ResourceManager.GetGlobalResourceString("@CustomReport");
			}
		}
		public static string CustomReports
		{
			get
			{
				return ResourceManager.GetGlobalResourceString("@CustomReports");
			}
		}
		public static string CustomRetryThreshold1
		{
			get
			{
				return ResourceManager.GetGlobalResourceString("@CustomRetryThreshold1");
			}
		}
		public static string CustomRetryThreshold2
		{
			get
			{
				return ResourceManager.GetGlobalResourceString("@CustomRetryThreshold2");
			}
		}
		public static string CustomRule
		{
			get
			{
				return ResourceManager.GetGlobalResourceString("@CustomRule");
			}
		}
		public static string CustomRules
		{
			get
			{
				return ResourceManager.GetGlobalResourceString("@CustomRules");
			}
		}
		/// <summary>
		/// Daily and the Day, Days and DayOfWeek entries after it are fixed labels. The getters
		/// receive no date or number, so any text that depends on an actual date has to be built by
		/// the caller around the returned string.
		/// </summary>
		public static string Daily
		{
			get
			{
				return ResourceManager.GetGlobalResourceString("@Daily");
			}
		}
		public static string DangerousScriptsRemoved
		{
			get
			{
				return ResourceManager.GetGlobalResourceString("@DangerousScriptsRemoved");
			}
		}
		public static string Dashboards
		{
			get
			{
				return ResourceManager.GetGlobalResourceString("@Dashboards");
			}
		}
		public static string DataFor
		{
			get
			{
				return ResourceManager.GetGlobalResourceString("@DataFor");
			}
		}
		public static string Date
		{
			get
			{
				return ResourceManager.GetGlobalResourceString("@Date");
			}
		}
		public static string DateCreated
		{
			get
			{
				return ResourceManager.GetGlobalResourceString("@DateCreated");
			}
		}
		public static string DateRange
		{
			get
			{
				return ResourceManager.GetGlobalResourceString("@DateRange");
			}
		}
		public static string DateRangeValue
		{
			get
			{
				return ResourceManager.GetGlobalResourceString("@DateRangeValue");
			}
		}
		public static string Day
		{
			get
			{
				return ResourceManager.GetGlobalResourceString("@Day");
			}
		}
		/// <summary>
		/// The value is returned as is, with no string.Format call. Any placeholders inside the
		/// resource text stay unfilled until a caller formats them, and the same holds for
		/// DaysFormatString and DomainCounterFormatterPlural.
		/// </summary>
		public static string DayFormatString
		{
			get
			{
				return ResourceManager.GetGlobalResourceString("@DayFormatString");
			}
		}
		/// <summary>
		/// Inside GlobalStrings, the simple name DayOfWeek now refers to this string property and
		/// not to the System.DayOfWeek enum that the using directive at the top of the file brings
		/// in. Code in this class that needs the enum must write System.DayOfWeek in full.
		/// </summary>
		public static string DayOfWeek
		{
			get
			{
				return ResourceManager.GetGlobalResourceString("@DayOfWeek");
			}
		}
		public static string Days
		{
			get
			{
				return ResourceManager.GetGlobalResourceString("@Days");
			}
		}
		public static string DaysFormatString
		{
			get
			{
				return ResourceManager.GetGlobalResourceString("@DaysFormatString");
			}
		}
		public static string Decline
		{
			get
			{
				return ResourceManager.GetGlobalResourceString("@Decline");
			}
		}
		public static string Declined
		{
			get
			{
				return ResourceManager.GetGlobalResourceString("@Declined");
			}
		}
		public static string DeclinedOn
		{
			get
			{
				return ResourceManager.GetGlobalResourceString("@DeclinedOn");
			}
		}
		public static string Declude
		{
			get
			{
				return ResourceManager.GetGlobalResourceString("@Declude");
			}
		}
		public static string Default
		{
			get
			{
				return ResourceManager.GetGlobalResourceString("@Default");
			}
		}
		public static string DefaultAction
		{
			get
			{
				return ResourceManager.GetGlobalResourceString("@DefaultAction");
			}
		}
		/// <summary>
		/// Each Default…Rule member is only a string lookup like the rest. Nothing here creates,
		/// parses, applies or checks a rule, and changing a rule's text changes only what these
		/// getters return.
		/// </summary>
		public static string DefaultBouncesIndicateSpammerStrictRule
		{
			get
			{
				return ResourceManager.GetGlobalResourceString("@DefaultBouncesIndicateSpammerStrictRule");
			}
		}
		public static string DefaultDateRange
		{
			get
			{
				return ResourceManager.GetGlobalResourceString("@DefaultDateRange");
			}
		}
		public static string DefaultEmailHarvestingStrictRule
		{
			get
			{
				return ResourceManager.GetGlobalResourceString("@DefaultEmailHarvestingStrictRule");
			}
		}
		public static string DefaultEventGroup
		{
			get
			{
				return ResourceManager.GetGlobalResourceString("@DefaultEventGroup");
			}
		}
		/// <summary>
		/// DefaultEventGroupStatic and DefaultEventGroup are independent keys. Neither getter falls
		/// back to the other, so an entry missing under one key is not filled in from its
		/// neighbour.
		/// </summary>
		public static string DefaultEventGroupStatic
		{
			get
			{
				return ResourceManager.GetGlobalResourceString("@DefaultEventGroupStatic");
			}
		}
		/// <summary>
		/// The IMAP set runs BruteForceRelaxed, DoSRelaxed, DoSStrict, PasswordBruteForceStrict,
		/// and the LDAP, POP, SMTP and XMPP sets repeat that pattern. Adding a variant for one
		/// protocol does not add it for the others; each one needs its own property and key.
		/// </summary>
		public static string DefaultIMAPBruteForceRelaxedRule
		{
			get
			{
				return ResourceManager.GetGlobalResourceString("@DefaultIMAPBruteForceRelaxedRule");
			}
		}
		public static string DefaultIMAPDoSRelaxedRule
		{
			get
			{
				return ResourceManager.GetGlobalResourceString("@DefaultIMAPDoSRelaxedRule");
			}
		}
		public static string DefaultIMAPDoSStrictRule
		{
			get
			{
				return ResourceManager.GetGlobalResourceString("@DefaultIMAPDoSStrictRule");
			}
		}
		public static string DefaultIMAPPasswordBruteForceStrictRule
		{
			get
			{
				return ResourceManager.GetGlobalResourceString("@DefaultIMAPPasswordBruteForceStrictRule");
			}
		}
		/// <summary>
		/// DefaultInternalSpammerStrictRule sits between the IMAP and LDAP sets because the sort
		/// ignores case, so "defaultim" comes before "defaultin". It is not part of the protocol
		/// sets.
		/// </summary>
		public static string DefaultInternalSpammerStrictRule
		{
			get
			{
				return ResourceManager.GetGlobalResourceString("@DefaultInternalSpammerStrictRule");
			}
		}
		public static string DefaultLDAPBruteForceRelaxedRule
		{
			get
			{
				return ResourceManager.GetGlobalResourceString("@DefaultLDAPBruteForceRelaxedRule");
			}
		}
		public static string DefaultLDAPDoSRelaxedRule
		{
			get
			{
				return ResourceManager.GetGlobalResourceString("@DefaultLDAPDoSRelaxedRule");
			}
		}
		public static string DefaultLDAPDoSStrictRule
		{
			get
			{
				return ResourceManager.GetGlobalResourceString("@DefaultLDAPDoSStrictRule");
			}
		}
		public static string DefaultLDAPPasswordBruteForceStrictRule
		{
			get
			{
				return ResourceManager.GetGlobalResourceString("@DefaultLDAPPasswordBruteForceStrictRule");
			}
		}
		/// <summary>
		/// Even a value named as a profile or group default is only text here. Reading it selects
		/// no profile and changes nothing, and the getter has no side effects beyond the lookup
		/// call.
		/// </summary>
		public static string DefaultNotifProfile
		{
			get
			{
				return ResourceManager.GetGlobalResourceString("@DefaultNotifProfile");
			}
		}
		public static string DefaultPOPBruteForceRelaxedRule
		{
			get
			{
				return ResourceManager.GetGlobalResourceString("@DefaultPOPBruteForceRelaxedRule");
			}
		}
		public static string DefaultPOPDoSRelaxedRule
		{
			get
			{
				return ResourceManager.GetGlobalResourceString("@DefaultPOPDoSRelaxedRule");
			}
		}
		public static string DefaultPOPDoSStrictRule
		{
			get
			{
				return ResourceManager.GetGlobalResourceString("@DefaultPOPDoSStrictRule");
			}
		}
		public static string DefaultPOPPasswordBruteForceStrictRule
		{
			get
			{
				return ResourceManager.GetGlobalResourceString("@DefaultPOPPasswordBruteForceStrictRule");
			}
		}
		public static string DefaultSettings
		{
			get
			{
				return ResourceManager.GetGlobalResourceString("@DefaultSettings");
			}
		}
		public static string DefaultSignature
		{
			get
			{
				return ResourceManager.GetGlobalResourceString("@DefaultSignature");
			}
		}
		/// <summary>
		/// The SMTP set comes after DefaultSettings and DefaultSignature because, ignoring case,
		/// "se" and "si" sort before "sm". If that sort were done case-sensitively, the all-capital
		/// SMTP names would move ahead of them.
		/// </summary>
		public static string DefaultSMTPBruteForceRelaxedRule
		{
			get
			{
				return ResourceManager.GetGlobalResourceString("@DefaultSMTPBruteForceRelaxedRule");
			}
		}
		public static string DefaultSMTPDoSRelaxedRule
		{
			get
			{
				return ResourceManager.GetGlobalResourceString("@DefaultSMTPDoSRelaxedRule");
			}
		}
		public static string DefaultSMTPDoSStrictRule
		{
			get
			{
				return ResourceManager.GetGlobalResourceString("@DefaultSMTPDoSStrictRule");
			}
		}
		public static string DefaultSMTPPasswordBruteForceStrictRule
		{
			get
			{
				return ResourceManager.GetGlobalResourceString("@DefaultSMTPPasswordBruteForceStrictRule");
			}
		}
		public static string DefaultValue
		{
			get
			{
				return ResourceManager.GetGlobalResourceString("@DefaultValue");
			}
		}
		public static string DefaultXMPPBruteForceRelaxedRule
		{
			get
			{
				return ResourceManager.GetGlobalResourceString("@DefaultXMPPBruteForceRelaxedRule");
			}
		}
		public static string DefaultXMPPDoSRelaxedRule
		{
			get
			{
				return ResourceManager.GetGlobalResourceString("@DefaultXMPPDoSRelaxedRule");
			}
		}
		public static string DefaultXMPPDoSStrictRule
		{
			get
			{
				return ResourceManager.GetGlobalResourceString("@DefaultXMPPDoSStrictRule");
			}
		}
		public static string DefaultXMPPPasswordBruteForceStrictRule
		{
			get
			{
				return ResourceManager.GetGlobalResourceString("@DefaultXMPPPasswordBruteForceStrictRule");
			}
		}
		/// <summary>
		/// Deferred and DefinitionNotFound follow the Default block because "defe" and "defi" sort
		/// after "defa". Values that read like status or error text are still plain strings; no
		/// getter here raises an error or reports a status.
		/// </summary>
		public static string Deferred
		{
			get
			{
				return ResourceManager.GetGlobalResourceString("@Deferred");
			}
		}
		public static string DefinitionNotFound
		{
			get
			{
				return ResourceManager.GetGlobalResourceString("@DefinitionNotFound");
			}
		}
		/// <summary>
		/// Delete is a bare label, separate from DeleteConfirm and the Delete-prefixed names after
		/// it. The caller chooses which one fits, since each getter returns only its own key.
		/// </summary>
		public static string Delete
		{
			get
			{
				return ResourceManager.GetGlobalResourceString("@Delete");
			}
		}
		public static string DeleteConfirm
		{
			get
			{
				return ResourceManager.GetGlobalResourceString("@DeleteConfirm");
			}
		}
		public static string Deleted
		{
			get
			{
				return ResourceManager.GetGlobalResourceString("@Deleted");
			}
		}
		public static string DeletedItems
		{
			get
			{
				return ResourceManager.GetGlobalResourceString("@DeletedItems");
			}
		}
		public static string DeleteEventGroup
		{
			get
			{
				return ResourceManager.GetGlobalResourceString("@DeleteEventGroup");
			}
		}
		public static string DeleteFolder
		{
			get
			{
				return ResourceManager.GetGlobalResourceString("@DeleteFolder");
			}
		}
		public static string DeleteInstance
		{
			get
			{
				return ResourceManager.GetGlobalResourceString("@DeleteInstance");
			}
		}
		public static string DeleteMessage
		{
			get
			{
				return ResourceManager.GetGlobalResourceString("@DeleteMessage");
			}
		}
		public static string DeleteMessages
		{
			get
			{
				return ResourceManager.GetGlobalResourceString("@DeleteMessages");
			}
		}
		public static string DeleteOption_AutoPurge
		{
			get
			{
				return ResourceManager.GetGlobalResourceString("@DeleteOption_AutoPurge");
			}
		}
		public static string DeleteOption_Mark
		{
			get
			{
				return ResourceManager.GetGlobalResourceString("@DeleteOption_Mark");
			}
		}
		public static string DeleteOption_MarkAndHide
		{
			get
			{
				return ResourceManager.GetGlobalResourceString("@DeleteOption_MarkAndHide");
			}
		}
		public static string DeleteOption_ToDeletedItems
		{
			get
			{
				return ResourceManager.GetGlobalResourceString("@DeleteOption_ToDeletedItems");
			}
		}
		public static string DeleteUser
		{
			get
			{
				return ResourceManager.GetGlobalResourceString("@DeleteUser");
			}
		}
		public static string DeliverLocally
		{
			get
			{
				return ResourceManager.GetGlobalResourceString("@DeliverLocally");
			}
		}
		public static string DeliverPostmasterToDomainAdmin
		{
			get
			{
				return ResourceManager.GetGlobalResourceString("@DeliverPostmasterToDomainAdmin");
			}
		}
		public static string Delivery
		{
			get
			{
				return ResourceManager.GetGlobalResourceString("@Delivery");
			}
		}
		public static string DeliveryDelay
		{
			get
			{
				return ResourceManager.GetGlobalResourceString("@DeliveryDelay");
			}
		}
		public static string DenialOfService
		{
			get
			{
				return ResourceManager.GetGlobalResourceString("@DenialOfService");
			}
		}
		public static string Department
		{
			get
			{
				return ResourceManager.GetGlobalResourceString("@Department");
			}
		}
		public static string Descending
		{
			get
			{
				return ResourceManager.GetGlobalResourceString("@Descending");
			}
		}
		public static string Description
		{
			get
			{
				return ResourceManager.GetGlobalResourceString("@Description");
			}
		}
		public static string DestinationFolder
		{
			get
			{
				return ResourceManager.GetGlobalResourceString("@DestinationFolder");
			}
		}
		public static string Detach
		{
			get
			{
				return ResourceManager.GetGlobalResourceString("@Detach");
			}
		}
		public static string Detached
		{
			get
			{
				return ResourceManager.GetGlobalResourceString("@Detached");
			}
		}
		public static string Details
		{
			get
			{
				return ResourceManager.GetGlobalResourceString("@Details");
			}
		}
		public static string DetectionType
		{
			get
			{
				return ResourceManager.GetGlobalResourceString("@DetectionType");
			}
		}
		public static string DeviceID
		{
			get
			{
				return ResourceManager.GetGlobalResourceString("@DeviceID");
			}
		}
		public static string Devices
		{
			get
			{
				return ResourceManager.GetGlobalResourceString("@Devices");
			}
		}
		public static string DigestSettings
		{
			get
			{
				return ResourceManager.GetGlobalResourceString("@DigestSettings");
			}
		}
		public static string DigestSubscribers
		{
			get
			{
				return ResourceManager.GetGlobalResourceString("@DigestSubscribers");
			}
		}
		/// <summary>
		/// Disable, Disabled and the DisableForwardBlacklist, DisableGreylisting and DisableUser
		/// entries only return words. None of these getters turns anything off.
		/// </summary>
		public static string Disable
		{
			get
			{
				return ResourceManager.GetGlobalResourceString("@Disable");
			}
		}
		public static string Disabled
		{
			get
			{
				return ResourceManager.GetGlobalResourceString("@Disabled");
			}
		}
		public static string DisableForwardBlacklist
		{
			get
			{
				return ResourceManager.GetGlobalResourceString("@DisableForwardBlacklist");
			}
		}
		public static string DisableGreylisting
		{
			get
			{
				return ResourceManager.GetGlobalResourceString("@DisableGreylisting");
			}
		}
		public static string DisableUser
		{
			get
			{
				return ResourceManager.GetGlobalResourceString("@DisableUser");
			}
		}
		public static string DiscardDraft
		{
			get
			{
				return ResourceManager.GetGlobalResourceString("@DiscardDraft");
			}
		}
		public static string DiscardDraftPrompt
		{
			get
			{
				return ResourceManager.GetGlobalResourceString("@DiscardDraftPrompt");
			}
		}
		public static string DiskUsage
		{
			get
			{
				return ResourceManager.GetGlobalResourceString("@DiskUsage");
			}
		}
		public static string Dismiss
		{
			get
			{
				return ResourceManager.GetGlobalResourceString("@Dismiss");
			}
		}
		public static string DismissAll
		{
			get
			{
				return ResourceManager.GetGlobalResourceString("@DismissAll");
			}
		}
		public static string Display
		{
			get
			{
				return ResourceManager.GetGlobalResourceString("@Display");
			}
		}
		public static string DisplayName
		{
			get
			{
				return ResourceManager.GetGlobalResourceString("@DisplayName");
			}
		}
		/// <summary>
		/// The singular DisposableAddress and plural DisposableAddresses are adjacent keys, and
		/// DisposableInbox follows them because "addresses" sorts before "inbox".
		/// </summary>
		public static string DisposableAddress
		{
			get
			{
				return ResourceManager.GetGlobalResourceString("@DisposableAddress");
			}
		}
		public static string DisposableAddresses
		{
			get
			{
				return ResourceManager.GetGlobalResourceString("@DisposableAddresses");
			}
		}
		public static string DisposableInbox
		{
			get
			{
				return ResourceManager.GetGlobalResourceString("@DisposableInbox");
			}
		}
		public static string DKIM
		{
			get
			{
				return ResourceManager.GetGlobalResourceString("@DKIM");
			}
		}
		public static string dnd
		{
			get
			{
				return ResourceManager.GetGlobalResourceString("@dnd");
			}
		}
		public static string DNS
		{
			get
			{
				return ResourceManager.GetGlobalResourceString("@DNS");
			}
		}
		/// <summary>
		/// DNSCacheFlushed is only a message string. Reading it flushes nothing and calls nothing
		/// but the resource lookup.
		/// </summary>
		public static string DNSCacheFlushed
		{
			get
			{
				return ResourceManager.GetGlobalResourceString("@DNSCacheFlushed");
			}
		}
		public static string Domain
		{
			get
			{
				return ResourceManager.GetGlobalResourceString("@Domain");
			}
		}
		public static string DomainAdmin
		{
			get
			{
				return ResourceManager.GetGlobalResourceString("@DomainAdmin");
			}
		}
		public static string DomainAlias
		{
			get
			{
				return ResourceManager.GetGlobalResourceString("@DomainAlias");
			}
		}
		public static string DomainAliases
		{
			get
			{
				return ResourceManager.GetGlobalResourceString("@DomainAliases");
			}
		}
		/// <summary>
		/// The Plural in this name picks a resource key but never checks a count. The getter
		/// returns the same key's value no matter how many items the caller has, so choosing a form
		/// and inserting the number both happen outside this class.
		/// </summary>
		public static string DomainCounterFormatterPlural
		{
			get
			{
				return ResourceManager.GetGlobalResourceString("@DomainCounterFormatterPlural");
			}
		}
	}
}
