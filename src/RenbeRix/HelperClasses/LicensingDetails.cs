/*
 * Holds a license's state as public fields with no logic of its own: an edition, beta status and
 * its expiry, user and domain limits, and for each licensed feature an enabled flag, an expiry
 * date and whether a trial is still offered; IsLite is the only computed member, read from
 * Edition.
 */
using System;

using EvbeDex.LicensingEx;

namespace RenbeRix.HelperClasses
{
	public class LicensingDetails
	{
		public LicensingDetails()
		{
		}

		/// <summary>
		/// Until a caller fills them, the fields keep their defaults: false, zero, and
		/// DateTime.MinValue for the dates.
		/// </summary>
		public DateTime ExchangeWebServicesExpiration;
		public bool IsExchangeWebServicesEnabled;
		public bool ExchangeWebServicesTrialAvailable;

		public int ActiveSyncMailboxes;
		public DateTime ActiveSyncExpiration;
		public bool IsActiveSyncEnabled;
		public bool HasEnterpriseFunctionality;
		public bool IsBeta;
		public DateTime BetaExpiration;
		public EditionType Edition;
		public bool ActiveSyncTrialAvailable;
		public int MaxUsers, MaxDomains;

		/// <summary>
		/// The free edition, which keeps the default skin and leaves out the paid features.
		/// </summary>
		public bool IsLite
		{
			get { return Edition == EditionType.Lite; }
		}

		public bool IsCommtouchAntiSpamEnabled;
		public DateTime CommtouchAntiSpamExpiration;
		public bool CommtouchAntiSpamTrialAvailable;

		public bool IsMessageSnifferAntiSpamEnabled;
		public DateTime MessageSnifferAntiSpamExpiration;
		public bool MessageSnifferAntiSpamTrialAvailable;

		public bool IsCommtouchAntiVirusEnabled;
		public DateTime CommtouchAntiVirusExpiration;
		public bool CommtouchAntiVirusTrialAvailable;
	}
}
