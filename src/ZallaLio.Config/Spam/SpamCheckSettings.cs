using System;
using System.Collections.Generic;

using ZallaLio.Config.ContentFilters;

namespace ZallaLio.Config.Spam
{
    /// <summary>
    /// Each level's action is paired with the weight of the same name below, for example
    /// spamLevelMedAction with spamLevelMedWeight.
    /// </summary>
    [Serializable]
    public sealed class SpamCheckSettings
    {
        // The "Weight" is the sum of all the values of the "filters"
        // that detected the message as spam.

        public ContentFilterAction2 spamLevelLowAction = new ContentFilterAction2(false, ContentFilterActionType2.PrefixSubject, "SPAM-LOW: ");   // Low spam Weight
        public ContentFilterAction2 spamLevelMedAction = new ContentFilterAction2(false, ContentFilterActionType2.PrefixSubject, "SPAM-MED: ");   // Med spam Weight
        public ContentFilterAction2 spamLevelHighAction = new ContentFilterAction2(false, ContentFilterActionType2.PrefixSubject, "SPAM-HIGH: "); // High spam Weight

        public bool skipSmtpWhiteListedIPSpamCheck = false;

        public bool useProcFolder = false;
        public bool skipIntraDomainSpamFiltering = false;
        /// <summary>
        /// The older spam page's "verify sender" check; kept, no spam check reads it.
        /// </summary>
        public bool verifySenderEnabled = false;
        public bool spamOutgoingSpamBlockingEnabled = false;
        public bool spamSmtpBlockingEnabled = false;

        /// <summary>
        /// Initialised to empty lists rather than null, so callers can iterate without a null
        /// check.
        /// </summary>
        public List<SpamAssassinServer> spamAssassinServerList = new List<SpamAssassinServer>();
        public List<Ip4rLookup> spamIp4rLookups = new List<Ip4rLookup>();
        public CustomBodyRuleSettings spamCheckCustomBodyRuleSettings = new CustomBodyRuleSettings();

        // Content scanning options.  If a message is larger that this # of KB then it is *not* going to be spam 
        // scanned for SAV and/or custom body rules
        public int maxMessageSizeToContentScan = 300;


        public bool spamCheckAllowDomainOverride = true;
        public bool spamCheckAllowUserOverride = true;

        /// <summary>
        /// The default weights rise from low to high (10, 20, 30); keep that order when changing
        /// them.
        /// </summary>
        public int spamLevelLowWeight = 10;   // Low spam Weight
        public int spamLevelMedWeight = 20;   // Med spam Weight
        public int spamLevelHighWeight = 30;   // High spam Weight

        public int maxSpamThreads = 30;

        /// <summary>
        /// These thresholds start equal to the high spam weight of 30.
        /// </summary>
        public int spamOutgoingBlockThreshold = 30;
        public int spamSmtpBlockThreshold = 30;

    	// Carried for the newer web pages; the mail store does not read it yet.
    	public bool spamOutgoingQuarantineEnabled = false;
    }
}
