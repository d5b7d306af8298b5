/*
 * Applies a fixed spam-filter preset to a settings object according to a wizard level.
 * RegisterSpamSettings returns DoNotChange input untouched. For any other level it runs one
 * private method per check group (reverse DNS, SpamAssassin, Bayesian, DomainKeys, DKIM, SPF, then
 * DNS block lists), each writing its own fields on the same object, and finally sets shared score
 * and blocking thresholds. Changes are made in place, and the same instance is returned. The
 * block-list step rebuilds the lookup list: preset lists replace matching existing entries, and
 * other entries stay but lose their SMTP flags.
 */
using System.Collections.Generic;
using System.Linq;
using System.Web;
using EvbeDex.ZallaLio.Remoting;
using ZallaLio.RemoteInterface.DataClasses;

namespace RenbeRix.HelperClasses
{
	public class SpamWizardHelper
	{
		/// <summary>
		/// None turns the check off entirely, and Low enables it without the SMTP-stage flag. Med
		/// and High share one branch that also enables SMTP and lowers the weight from 3 to 2.
		/// </summary>
		static void ReverseDNS(SpamSettingsData spamSettings, SpamWizardLevel level)
		{
			switch (level)
			{
				case SpamWizardLevel.None:
					spamSettings.spamCheckReverseDns.Enabled = false;
					spamSettings.spamCheckReverseDns.SmtpEnabled = false;
					spamSettings.spamCheckReverseDns.Weight = 3;
					break;
				case SpamWizardLevel.Low:
					spamSettings.spamCheckReverseDns.Enabled = true;
					spamSettings.spamCheckReverseDns.SmtpEnabled = false;
					spamSettings.spamCheckReverseDns.Weight = 3;
					break;
				case SpamWizardLevel.Med:
				case SpamWizardLevel.High:
					spamSettings.spamCheckReverseDns.Enabled = true;
					spamSettings.spamCheckReverseDns.SmtpEnabled = true;
					spamSettings.spamCheckReverseDns.Weight = 2;
					break;
			}
		}

		/// <summary>
		/// The three recommended weights are written before the switch, whatever the level, and
		/// equal the 10/20/30 score levels set in RegisterSpamSettings. The check itself is enabled
		/// only for Med and High.
		/// </summary>
		static void SpamAssassin(SpamSettingsData spamSettings, SpamWizardLevel level)
		{
			spamSettings.spamCheckInternalSpamAssassin.RecommendedWeight_Low = 10;
			spamSettings.spamCheckInternalSpamAssassin.RecommendedWeight_Medium = 20;
			spamSettings.spamCheckInternalSpamAssassin.RecommendedWeight_High = 30;

			switch (level)
			{
				case SpamWizardLevel.None:
					spamSettings.spamCheckInternalSpamAssassin.Enabled = false;
					break;
				case SpamWizardLevel.Low:
					spamSettings.spamCheckInternalSpamAssassin.Enabled = false;
					break;
				case SpamWizardLevel.Med:
					spamSettings.spamCheckInternalSpamAssassin.Enabled = true;
					break;
				case SpamWizardLevel.High:
					spamSettings.spamCheckInternalSpamAssassin.Enabled = true;
					break;
			}
		}

		/// <summary>
		/// Only High enables Bayesian filtering, yet every branch writes a weight (None 4, Low 5,
		/// Med 4, High 3), so the stored weight changes even while the filter stays off.
		/// </summary>
		static void BayesianFiltering(SpamSettingsData spamSettings, SpamWizardLevel level)
		{
			switch (level)
			{
				case SpamWizardLevel.None:
					spamSettings.spamCheckBayesian.FilteringEnabled = false;
					spamSettings.spamCheckBayesian.FilteringWeight = 4;
					break;
				case SpamWizardLevel.Low:
					spamSettings.spamCheckBayesian.FilteringEnabled = false;
					spamSettings.spamCheckBayesian.FilteringWeight = 5;
					break;
				case SpamWizardLevel.Med:
					spamSettings.spamCheckBayesian.FilteringEnabled = false;
					spamSettings.spamCheckBayesian.FilteringWeight = 4;
					break;
				case SpamWizardLevel.High:
					spamSettings.spamCheckBayesian.FilteringEnabled = true;
					spamSettings.spamCheckBayesian.FilteringWeight = 3;
					break;
			}
		}

		/// <summary>
		/// All four branches write the same weights (fail 2, none 0, pass -2); the level decides
		/// only enabled, which is false just for None.
		/// </summary>
		static void DomainKeys(SpamSettingsData spamSettings, SpamWizardLevel level)
		{
			switch (level)
			{
				case SpamWizardLevel.None:
					spamSettings.dkSettings.enabled = false;
					spamSettings.dkSettings.wtFail = 2;
					spamSettings.dkSettings.wtNone = 0;
					spamSettings.dkSettings.wtPass = -2;
					break;
				case SpamWizardLevel.Low:
					spamSettings.dkSettings.enabled = true;
					spamSettings.dkSettings.wtFail = 2;
					spamSettings.dkSettings.wtNone = 0;
					spamSettings.dkSettings.wtPass = -2;
					break;
				case SpamWizardLevel.Med:
					spamSettings.dkSettings.enabled = true;
					spamSettings.dkSettings.wtFail = 2;
					spamSettings.dkSettings.wtNone = 0;
					spamSettings.dkSettings.wtPass = -2;
					break;
				case SpamWizardLevel.High:
					spamSettings.dkSettings.enabled = true;
					spamSettings.dkSettings.wtFail = 2;
					spamSettings.dkSettings.wtNone = 0;
					spamSettings.dkSettings.wtPass = -2;
					break;
			}
		}

		/// <summary>
		/// Same pattern as DomainKeys, applied to the DKIM settings.
		/// </summary>
		static void DKIM(SpamSettingsData spamSettings, SpamWizardLevel level)
		{
			switch (level)
			{
				case SpamWizardLevel.None:
					spamSettings.dkimSettings.enabled = false;
					spamSettings.dkimSettings.wtFail = 2;
					spamSettings.dkimSettings.wtNone = 0;
					spamSettings.dkimSettings.wtPass = -2;
					break;
				case SpamWizardLevel.Low:
					spamSettings.dkimSettings.enabled = true;
					spamSettings.dkimSettings.wtFail = 2;
					spamSettings.dkimSettings.wtNone = 0;
					spamSettings.dkimSettings.wtPass = -2;
					break;
				case SpamWizardLevel.Med:
					spamSettings.dkimSettings.enabled = true;
					spamSettings.dkimSettings.wtFail = 2;
					spamSettings.dkimSettings.wtNone = 0;
					spamSettings.dkimSettings.wtPass = -2;
					break;
				case SpamWizardLevel.High:
					spamSettings.dkimSettings.enabled = true;
					spamSettings.dkimSettings.wtFail = 2;
					spamSettings.dkimSettings.wtNone = 0;
					spamSettings.dkimSettings.wtPass = -2;
					break;
			}
		}

		static void SPF(SpamSettingsData spamSettings, SpamWizardLevel level)
		{
			// The eight SPF result weights do not depend on the level: fail 5, soft fail 3,
			// neutral 2, pass -2, and the none, no-record and error outcomes 0.
			spamSettings.spfSettings.wtFail = 5;
			spamSettings.spfSettings.wtNeutral = 2;
			spamSettings.spfSettings.wtNone = 0;
			spamSettings.spfSettings.wtNoRecord = 0;
			spamSettings.spfSettings.wtPass = -2;
			spamSettings.spfSettings.wtPermError = 0;
			spamSettings.spfSettings.wtSoftFail = 3;
			spamSettings.spfSettings.wtTempError = 0;

			switch (level)
			{
				case SpamWizardLevel.None:
					spamSettings.spfSettings.enabled = false;
					spamSettings.spfSettings.smtpEnabled = false;
					break;
				case SpamWizardLevel.Low:
					spamSettings.spfSettings.enabled = true;
					spamSettings.spfSettings.smtpEnabled = false;
					break;
				case SpamWizardLevel.Med:
				case SpamWizardLevel.High:
					spamSettings.spfSettings.enabled = true;
					spamSettings.spfSettings.smtpEnabled = true;
					break;
			}
		}

		static void RBLs(SpamSettingsData spamSettings, SpamWizardLevel level)
		{
			// Works on a copy of the configured lookup list, which is stored back only at the end.
			List<ZallaLio.Config.Spam.Ip4rLookup> RBLs = new List<ZallaLio.Config.Spam.Ip4rLookup>(spamSettings.SpamCheckSettings.spamIp4rLookups);

			// Clears both SMTP flags on every existing entry, so afterwards only the preset
			// entries added below can be SMTP-enabled. Entries that are not replaced keep their
			// enabled state.
			foreach (ZallaLio.Config.Spam.Ip4rLookup RBL in RBLs)
			{
				RBL.smtpEnabled = false;
				RBL.smtpEnabledOut = false;
			}

			// isMed (true for Med or High) is passed as each preset's SMTP flag. isLowOrMedOrHigh
			// enables the IP lists at every level except None, while isHigh enables the two URI
			// lists only at High. For None, all presets are still added, but disabled.
			bool isMed = level == SpamWizardLevel.Med || level == SpamWizardLevel.High;
			bool isLowOrMedOrHigh = level == SpamWizardLevel.Low || level == SpamWizardLevel.Med || level == SpamWizardLevel.High;
			bool isHigh = level == SpamWizardLevel.High;

			// Arguments are domain, display name, weight, required reply, whether the reply must
			// match, URI-list flag, SMTP flag and enabled. One domain can appear several times
			// with different replies and weights, as in the three HostKarma entries weighted 4, -4
			// and 3. These stay separate because SetRBL keys on domain and reply together.
			SetRBL(ref RBLs, "blackholes.five-ten-sg.com", "Five-Ten", 3, "127.0.0.2", true, false, isMed, isLowOrMedOrHigh); 
			SetRBL(ref RBLs, "hostkarma.junkemailfilter.com", "HostKarma - Blacklist", 4, "127.0.0.2", true, false, isMed, isLowOrMedOrHigh);
			SetRBL(ref RBLs, "hostkarma.junkemailfilter.com", "HostKarma - Whitelist", -4, "127.0.0.1", true, false, isMed, isLowOrMedOrHigh);
			SetRBL(ref RBLs, "hostkarma.junkemailfilter.com", "HostKarma - Brownlist", 3, "127.0.0.4", true, false, isMed, isLowOrMedOrHigh);
			SetRBL(ref RBLs, "rhsbl.ahbl.org", "RHSBL", 3, "127.0.0.2", false, false, isMed, isLowOrMedOrHigh); 
			SetRBL(ref RBLs, "dnsbl.sorbs.net", "SORBS - Abuse", 2, "127.0.0.7", true, false, isMed, isLowOrMedOrHigh); 
			SetRBL(ref RBLs, "dnsbl.sorbs.net", "SORBS - Dynamic IP", 3, "127.0.0.10", true, false, isMed, isLowOrMedOrHigh); 
			SetRBL(ref RBLs, "dnsbl.sorbs.net", "SORBS - Proxy", 1, "127.0.0.4", true, false, isMed, isLowOrMedOrHigh); 
			SetRBL(ref RBLs, "dnsbl.sorbs.net", "SORBS - Socks", 1, "127.0.0.3", true, false, isMed, isLowOrMedOrHigh); 
			SetRBL(ref RBLs, "bl.spamcop.net", "SpamCop", 4, "127.0.0.2", false, false, isMed, isLowOrMedOrHigh);
			SetRBL(ref RBLs, "zen.spamhaus.org", "Spamhaus - PBL", 2, "127.0.0.10", true, false, isMed, isLowOrMedOrHigh); 
			SetRBL(ref RBLs, "zen.spamhaus.org", "Spamhaus - PBL2", 2, "127.0.0.11", true, false, isMed, isLowOrMedOrHigh); 
			SetRBL(ref RBLs, "zen.spamhaus.org", "Spamhaus - SBL", 5, "127.0.0.2", true, false, isMed, isLowOrMedOrHigh);
			SetRBL(ref RBLs, "zen.spamhaus.org", "Spamhaus - XBL", 5, "127.0.0.4", true, false, isMed, isLowOrMedOrHigh);
			SetRBL(ref RBLs, "zen.spamhaus.org", "Spamhaus - XBL2", 5, "127.0.0.5", true, false, isMed, isLowOrMedOrHigh);
			SetRBL(ref RBLs, "dnsbl-1.uceprotect.net", "UCEProtect Level 1", 1, "127.0.0.2", false, false, isMed, isLowOrMedOrHigh);
			SetRBL(ref RBLs, "dnsbl-2.uceprotect.net", "UCEProtect Level 2", 2, "127.0.0.2", false, false, isMed, isLowOrMedOrHigh);
			SetRBL(ref RBLs, "dnsbl-3.uceprotect.net", "UCEProtect Level 3", 3, "127.0.0.2", false, false, isMed, isLowOrMedOrHigh);
			SetRBL(ref RBLs, "multi.surbl.org", "SURBL", 4, "127.0.0.2", false, true, isMed, isHigh); 
			// The required reply here is a single comma-separated string of four addresses, stored
			// and compared as one value.
			SetRBL(ref RBLs, "multi.uribl.com", "URIBL", 4, "127.0.0.2, 127.0.0.4, 127.0.0.8, 127.0.0.14", true, true, isMed, isHigh); 

			spamSettings.SpamCheckSettings.spamIp4rLookups = RBLs;
		}

		static void SetRBL(ref List<ZallaLio.Config.Spam.Ip4rLookup> RBLs, string listURL, string listName, int weight, string ip, bool matchIP, bool isURIBL, bool smtp, bool enabled)
		{
			ZallaLio.Config.Spam.Ip4rLookup aRBL = new ZallaLio.Config.Spam.Ip4rLookup
			{
				description = listName,
				lookupDomain = listURL,
				enabled = enabled,
				name = listName,
				isURIBL = isURIBL,
				RequiredIP = ip,
				requireLookupMatch = matchIP,
				smtpEnabled = smtp,
				smtpEnabledOut = false,
				weight = weight
			};
			
			RBLs = RBLs.Where(r => ! r.lookupDomain.EqualsInvariant(listURL) || !r.RequiredIP.EqualsInvariant(ip) || !(r.requireLookupMatch == matchIP)).ToList();
			RBLs.Add(aRBL);
		}

		/// <summary>
		/// Registers Spam Settings based on specified level
		/// </summary>
		/// <param name="spamSettings">The spam settings to sync</param>
		/// <param name="level">The level to sync to</param>
		/// <returns>The spam settings synced</returns>
		public static SpamSettingsData RegisterSpamSettings(SpamSettingsData spamSettings, SpamWizardLevel level)
		{
			// DoNotChange is returned unchanged, with no preset applied.
			if (level == SpamWizardLevel.DoNotChange)
				return spamSettings;

			ReverseDNS(spamSettings, level);
			SpamAssassin(spamSettings, level);
			BayesianFiltering(spamSettings, level);
			DomainKeys(spamSettings, level);
			DKIM(spamSettings, level);
			SPF(spamSettings, level);
			RBLs(spamSettings, level);

			// Score levels and both blocking thresholds are the same at every level. Only the SMTP
			// blocking switch below depends on the level, and for None and Low it keeps whatever
			// value it already had.
			spamSettings.SpamCheckSettings.spamLevelHighWeight = 30;
			spamSettings.SpamCheckSettings.spamLevelMedWeight = 20;
			spamSettings.SpamCheckSettings.spamLevelLowWeight = 10;
			spamSettings.SpamCheckSettings.spamSmtpBlockThreshold = 30;
			spamSettings.SpamCheckSettings.spamOutgoingBlockThreshold = 30;

			//Smtp blocking should only be turned on for Med and High
			if (level == SpamWizardLevel.Med || level == SpamWizardLevel.High)
				spamSettings.SpamCheckSettings.spamSmtpBlockingEnabled = true;

			return spamSettings;
		}
	}
}
