namespace EvbeDex.ZallaLio.Remoting
{
    using System;

    using global::ZallaLio.Config.Spam;

    /// <summary>
    /// Settings bundle copied by value across the remoting boundary, so every field type it holds
    /// must itself be serializable.
    /// </summary>
    [Serializable]
    public class SpamSettingsData
    {
        public bool bounceOutgoingBlocks;

        /// <summary>
        /// DKIM and DomainKeys keep separate settings objects; both start non-null so callers can
        /// read them without a null check.
        /// </summary>
        public DK_Settings dkimSettings = new DK_Settings();

        public DK_Settings dkSettings = new DK_Settings();

        public bool greylistSpamThresholdEnabled;

        public int greylistSpamThreshold = 30;

        public SPF_Settings spfSettings = new SPF_Settings();

        public SpamAssassinSettings spamCheckSpamAssassin = new SpamAssassinSettings();

        public InternalSpamAssassinSettings spamCheckInternalSpamAssassin = new InternalSpamAssassinSettings();

        public CommtouchSettings spamCheckCommtouchSettings = new CommtouchSettings();

        public ReverseDnsSettings spamCheckReverseDns = new ReverseDnsSettings();

        public DecludeSettings spamCheckDeclude = new DecludeSettings();

        public BayesianSettings spamCheckBayesian = new BayesianSettings();

        public ClamDSettings spamCheckClamD = new ClamDSettings();

        public SpamCheckSettings SpamCheckSettings = new SpamCheckSettings();

        /// <summary>
        /// Plain int with no unit stated here; callers must agree on what the default of 2
        /// measures.
        /// </summary>
        public int timeOut = 2;
    }
}
