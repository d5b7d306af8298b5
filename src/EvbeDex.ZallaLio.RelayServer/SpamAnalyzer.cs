/*
 * Scores spooled messages for spam and offers DNS checks on a sending IP. The static GetSpamWeight
 * overloads first look for reasons to skip scoring and set reasonForZero when they return 0. Those
 * reasons are an authenticated sender or a permanently whitelisted IP, plus, for a local
 * recipient, intra-domain mail or a whitelisted sender address. A verified smart-host header
 * instead returns that host's weight. Otherwise GetSpamWeightFromChecks sums weights for the
 * message's comma-separated failed-check list, using system settings or, for a local recipient,
 * possibly the recipient domain's own settings.
 */
using System;
using System.Collections.Generic;
using EvbeDex.ZallaLio.MailStore;
using EvbeDex.ZallaLio.Mime;
using EvbeDex.Common;
using EvbeDex.ZallaLio.RelayServer;
using EvbeDex.DNS;

namespace EvbeDex.ZallaLio.RelayServer
{
	public class SpamAnalyzer
	{
		/// <summary>
		/// Shared by all instances and the static scoring methods; fetched when the class is first
		/// used.
		/// </summary>
		public static Mailman mailman = Mailman.Get();
		private MimeReader message;

		private string sendersIp = "";
		/// <summary>
		/// Reversed IP, computed on the first IsInIp4rList call and reused by later calls.
		/// </summary>
		private string swappedIp = "";
		private string sendersAddress = "";
		private string sendersDomain = "";

		public SpamAnalyzer(MimeReader message)
		{
			this.message = message;
			this.sendersIp = message.Header.SendersIP;
			this.sendersAddress = message.Header.ReturnPath;
			this.sendersDomain = Parser.StripDomain(sendersAddress);
		}

		/// <summary>
		/// DNS blocklist query: the octets are reversed and the list zone appended, so a.b.c.d
		/// against zone Z looks up d.c.b.a.Z. An answer starting with 127 means listed. Lookup
		/// errors, a malformed IP, or any other exception give false.
		/// </summary>
		public bool IsInIp4rList(string listUrl, string sendersIp)
		{
			try
			{
				if (swappedIp.Length == 0)
					swappedIp = SwapIP(sendersIp);

				string ip = string.Format("{0}.{1}", swappedIp, listUrl);

				string result = ALookup.LookupSingle(ip);
				if (result.StartsWith("127"))
					return true;
			}
			catch { }
			return false;
		}

		/// <summary>
		/// Returns false only when the reverse lookup of a four-part dotted address gives back the
		/// address itself. Anything else that doesn't split into four dotted parts, and any lookup
		/// exception, counts as valid.
		/// </summary>
		public bool HasValidReverseDns(string sendersIp)
		{
			if (sendersIp.Split('.').Length != 4)
				return true;

			try
			{
				if (PTRLookup.ReverseLookup(sendersIp) == sendersIp)
					return false;
			}
			catch { }
			return true;
		}

		private string SwapIP(string ip)
		{
			string[] octets = ip.Split('.');
			// The exception is caught by IsInIp4rList, which then returns false.
			if (octets.Length != 4)
				throw new Exception("Bad ip");

			return string.Format("{0}.{1}.{2}.{3}", octets[3], octets[2], octets[1], octets[0]);
		}

		/// <summary>
		/// Used for delivery to a local recipient. Exemptions are checked in order: intra-domain or
		/// authenticated, then a whitelisted sender address, then a whitelisted IP. After that come
		/// the optional domain override and the smart-host weight, and only then normal scoring.
		/// </summary>
		public static int GetSpamWeight(SpoolMessage spoolMessage, LocalRecipient localRecipient, out bool isSenderWhiteListed, out string reasonForZero)
		{
			string senderAddress = Parser.StripDomain(spoolMessage.HeaderFile.ReturnPath).Trim().ToUpperInvariant();
			string recipientAddress = Parser.StripDomain(localRecipient.RecipientAddress).Trim().ToUpperInvariant();
			Domain recipientRcptDomain = localRecipient.Domain;
			User recipientRcptUser = localRecipient.User;
			global::ZallaLio.Config.Spam.SPF_Settings systemSpfSettings = mailman.settings.spfSettings;
			global::ZallaLio.Config.Spam.DK_Settings systemDkSettings = mailman.settings.dkSettings;
			global::ZallaLio.Config.Spam.DK_Settings systemDkimSettings = mailman.settings.dkimSettings;
			reasonForZero = "";
			isSenderWhiteListed = false;

			// The intra-domain skip needs both the setting and a Return-Path that the mail store
			// treats as local.
			bool skipSpam = mailman.settings.SpamCheckSettings.skipIntraDomainSpamFiltering && mailman.IsLocalAddress(spoolMessage.HeaderFile.ReturnPath);

			if (skipSpam || spoolMessage.HeaderFile.IsAuthenticated)
			{
				if (skipSpam)
					reasonForZero = "Intra-Domain";
				else
					reasonForZero = "Authenticated";

				return 0;
			}

			// Return-Path, From and Reply-To are each tried, and empty ones are skipped. A match
			// in either the recipient domain's or the recipient user's whitelist ends scoring with
			// 0.
			string[] senderAddressesToCheck = new string[]{
				spoolMessage.HeaderFile.ReturnPath.Trim(),
				Parser.StripAddress(spoolMessage.Message.Header["from"]),
				Parser.StripAddress( spoolMessage.Message.Header["reply-to"] )
			};

			foreach (string address in senderAddressesToCheck)
			{
				if (address.Length > 0)
				{
					if ((recipientRcptDomain != null && recipientRcptDomain.settings.emailWhitelist.IsWhitelisted(address)) || (recipientRcptUser != null && recipientRcptUser.Settings.emailWhitelist.IsWhitelisted(address)))
					{
						isSenderWhiteListed = true;
						reasonForZero = "Trusted Sender";
						return 0;
					}
				}
			}

			if (mailman.settings.SpamCheckSettings.skipSmtpWhiteListedIPSpamCheck)
			{
				if (mailman.settings.AccessManagers_Smtp.IsPermanentlyWhiteListed(spoolMessage.Message.Header.SendersIP))
				{
					reasonForZero = "IP Whitelisted";
					return 0;
				}
			}

			// select appropriate spam settings
			string[] failedChecks = spoolMessage.SpamHeaderValue.Split(new char[] { ',' });
			global::ZallaLio.Config.Spam.SpamCheck[] checks = mailman.settings.SpamChecks;
			// When domain override is allowed globally and active for the recipient domain, the
			// domain's checks and SPF, DK and DKIM weights replace the system ones. The
			// failed-check list stays the same either way.
			if (recipientRcptDomain != null && mailman.settings.SpamCheckSettings.spamCheckAllowDomainOverride && recipientRcptDomain.settings.spamCheckOverrideActive)
			{
				checks = GetDomainSpamChecks(recipientRcptDomain).ToArray();
				systemSpfSettings = recipientRcptDomain.settings.spfSettings;
				systemDkSettings = recipientRcptDomain.settings.dkSettings;
				systemDkimSettings = recipientRcptDomain.settings.dkimSettings;
			}

			// The carried weight is accepted only if the salt equals the hash of the SmartHostSpam
			// header and the key equals the hash of the salt followed by the weight text. For
			// example, salt S and weight 7 need the key hash("S7"). A non-numeric weight parses as
			// 0, and any mismatch falls through to normal scoring.
			string smartHostKey = spoolMessage.Message.Header["X-ZallaLio-SmartHostSpamKey"];
			if (smartHostKey.HasValue())
			{
				string smartHostSalt = spoolMessage.Message.Header["X-ZallaLio-SmartHostSpamSalt"];
				int receivingSmartHostSpamWeight = 0;
				int.TryParse(spoolMessage.Message.Header["X-ZallaLio-SmartHostSpamWeight"], out receivingSmartHostSpamWeight);
				// the salt and key as the smart host's RemoteDeliverySession writes them
				if (smartHostSalt == TextHelper.HashStringSafe(spoolMessage.Message.Header["X-ZallaLio-SmartHostSpam"]).ToString() && smartHostKey == TextHelper.HashStringSafe(smartHostSalt + receivingSmartHostSpamWeight.ToString()).ToString())
					return receivingSmartHostSpamWeight;
			}

			return GetSpamWeightFromChecks(spoolMessage, systemSpfSettings, systemDkSettings, systemDkimSettings, failedChecks, checks, false);
		}

		/// <summary>
		/// Used without a recipient, so only the authenticated and whitelisted-IP exemptions apply
		/// and system settings are always used. isSenderWhiteListed stays false, and isSmartHost is
		/// passed on so that COMMTOUCH weights are left out.
		/// </summary>
		public static int GetSpamWeight(SpoolMessage spoolMessage, bool isSmartHost, out bool isSenderWhiteListed, out string reasonForZero)
		{
			global::ZallaLio.Config.Spam.SPF_Settings systemSpfSettings = mailman.settings.spfSettings;
			global::ZallaLio.Config.Spam.DK_Settings systemDkSettings = mailman.settings.dkSettings;
			global::ZallaLio.Config.Spam.DK_Settings systemDkimSettings = mailman.settings.dkimSettings;
			reasonForZero = "";
			isSenderWhiteListed = false;

			if (spoolMessage.HeaderFile.IsAuthenticated)
			{
				reasonForZero = "Authenticated";
				return 0;
			}

			if (mailman.settings.SpamCheckSettings.skipSmtpWhiteListedIPSpamCheck)
			{
				if (mailman.settings.AccessManagers_Smtp.IsPermanentlyWhiteListed(spoolMessage.Message.Header.SendersIP))
				{
					reasonForZero = "IP Whitelisted";
					return 0;
				}
			}

			return GetSpamWeightFromChecks(spoolMessage, systemSpfSettings, systemDkSettings, systemDkimSettings, spoolMessage.SpamHeaderValue.Split(new char[] { ',' }), mailman.settings.SpamChecks, isSmartHost);
		}

		/// <summary>
		/// Starts from the header file's declude and added weights, each ignored when it is -1.
		/// Then a weight is added for every failedChecks entry, matched on its trimmed upper-case
		/// text.
		/// </summary>
		private static int GetSpamWeightFromChecks(SpoolMessage spoolMessage, global::ZallaLio.Config.Spam.SPF_Settings spfSettings, global::ZallaLio.Config.Spam.DK_Settings dkSettings, global::ZallaLio.Config.Spam.DK_Settings dkimSettings, string[] failedChecks, global::ZallaLio.Config.Spam.SpamCheck[] checks, bool isSmartHost)
		{
			int spamWeight = 0;

			//first see if the message excludes spam filtering
			int decludeWeight = spoolMessage.HeaderFile.DecludeWeight;
			if (decludeWeight != -1)
				spamWeight += decludeWeight;

			int addSpamWeight = spoolMessage.HeaderFile.AddSpamWeight;
			if (addSpamWeight != -1)
				spamWeight += addSpamWeight;

			string check = "";
			for (int i = 0; i < failedChecks.Length; i++)
			{
				check = failedChecks[i].Trim().ToUpperInvariant();

				//unwrap the spam assassin weight
				if (check.StartsWith("ISPAMASSASSIN"))
				{
					// The weight is the second space-separated token; if it is missing or not an
					// integer, 0 is added, so "ISPAMASSASSIN 4" adds 4.
					string[] checkSplitter = failedChecks[i].Trim().Split(' ');
					int iSAssassinWeight = 0;

					try
					{
						iSAssassinWeight = int.Parse(checkSplitter[1]);
					}
					catch
					{
						iSAssassinWeight = 0;
					}
					spamWeight += iSAssassinWeight;
				}
				//unwrap commtouch weight
				else if (check.StartsWith("COMMTOUCH"))
				{
					// Results from a smart host leave out this weight.
					if (isSmartHost)
						continue;

					string[] checkSplitter = failedChecks[i].Trim().Split(' ');
					int commtouchWeight = 0;

					try
					{
						commtouchWeight = int.Parse(checkSplitter[1]);
					}
					catch
					{
						commtouchWeight = 0;
					}
					spamWeight += commtouchWeight;
				}
				//unwrap spam assassin weight
				if (check.StartsWith("SPAMASSASSIN"))
				{
					string[] checkSplitter = failedChecks[i].Trim().Split(' ');
					int spamAssWeight = 0;

					try
					{
						spamAssWeight = int.Parse(checkSplitter[1]);
					}
					catch
					{
						spamAssWeight = 0;
					}
					spamWeight += spamAssWeight;
				}
				//custom check weights
				else if (check.StartsWith("CUSTOM RULES"))
				{
					// Weights come from between the first '[' and the next ']', as
					// semicolon-separated name:weight pairs. For example, "CUSTOM RULES [a:3;
					// b:2]" adds 5. Pairs without exactly one colon are ignored.
					string[] checkSplitter = failedChecks[i].Trim().Split('[');
					string[] rulesAndWeights = checkSplitter[1].Split(']');
					checkSplitter = rulesAndWeights[0].Trim().Split(';');
					foreach (string rule in checkSplitter)
					{
						string[] checkPlusWeight = rule.Split(':');
						if (checkPlusWeight.Length == 2)
						{
							int rulesWeight = 0;

							try
							{
								rulesWeight = int.Parse(checkPlusWeight[1]);
							}
							catch
							{
								rulesWeight = 0;
							}
							spamWeight += rulesWeight;
						}
					}
				}
				//spf/dk/dkim/server bal/ptr/dnswl weights
				else if (check.StartsWith("SPF_"))
				{
					// Only exact result names add their configured weight; other SPF_ entries add
					// nothing, and the same holds for DK_ and DKIM_ below.
					switch (check)
					{
						case "SPF_PASS":
							spamWeight += spfSettings.wtPass;
							break;
						case "SPF_FAIL":
							spamWeight += spfSettings.wtFail;
							break;
						case "SPF_SOFTFAIL":
							spamWeight += spfSettings.wtSoftFail;
							break;
						case "SPF_NONE":
							spamWeight += spfSettings.wtNone;
							break;
						case "SPF_NEUTRAL":
							spamWeight += spfSettings.wtNeutral;
							break;
						case "SPF_NORECORD":
							spamWeight += spfSettings.wtNoRecord;
							break;
						case "SPF_TEMPERROR":
							spamWeight += spfSettings.wtTempError;
							break;
						case "SPF_PERMERROR":
							spamWeight += spfSettings.wtPermError;
							break;
						default:
							break;
					}
				}
				else if (check.StartsWith("DK_"))
				{
					switch (check)
					{
						case "DK_PASS":
							spamWeight += dkSettings.wtPass;
							break;
						case "DK_FAIL":
							spamWeight += dkSettings.wtFail;
							break;
						case "DK_NONE":
							spamWeight += dkSettings.wtNone;
							break;
						default:
							break;
					}
				}
				else if (check.StartsWith("DKIM_"))
				{
					switch (check)
					{
						case "DKIM_PASS":
							spamWeight += dkimSettings.wtPass;
							break;
						case "DKIM_FAIL":
							spamWeight += dkimSettings.wtFail;
							break;
						case "DKIM_NONE":
							spamWeight += dkimSettings.wtNone;
							break;
						default:
							break;
					}
				}
				else
				{
					// An exact name match with a configured check adds its weight once. Failing
					// that, an entry of the form NAME:count adds the weight times the number after
					// the last colon. For example, a check RBL with weight 2 and the entry "RBL:3"
					// add 6. An unparseable count adds 0.
					bool foundAndAccountedFor = false;
					for (int j = 0; j < checks.Length; j++)
					{
						if (checks[j].name.Trim().ToUpperInvariant() == check)
						{
							spamWeight += checks[j].weight;
							foundAndAccountedFor = true;
							break;
						}
					}

					if (!foundAndAccountedFor)
					{
						for (int j = 0; j < checks.Length; j++)
						{
							foundAndAccountedFor = false;
							if (check.StartsWithInvariant(checks[j].name.Trim() + ":"))
							{
								int count = 0;
								int.TryParse(check.Substring(check.LastIndexOf(':') + 1), out count);
								spamWeight += (checks[j].weight * count);
								foundAndAccountedFor = true;
								break;
							}
						}
					}
				}
			}

			return spamWeight;
		}

		/// <summary>
		/// Returns each configured domain spam filter's check, in filter order.
		/// </summary>
		static private List<global::ZallaLio.Config.Spam.SpamCheck> GetDomainSpamChecks(Domain domain)
		{
			List<global::ZallaLio.Config.Spam.SpamCheck> checks = new List<global::ZallaLio.Config.Spam.SpamCheck>();

			for (int i = 0; i < domain.settings.spamFilters.Length; i++)
				checks.Add(domain.settings.spamFilters[i].check);

			return checks;
		}
	}
}
