/*
 * Gathers the spam-filter settings sent to and from remote callers: DKIM and DomainKeys, SPF, each
 * content-scanning engine, reverse DNS, greylisting thresholds and DMARC, each held as its own
 * settings object with a property wrapper. The DNS blocklists live inside SpamCheckSettings;
 * ip4rLookups projects them to and from the older SpamIp4rLookupData form by copying, so only
 * assigning the property writes changes back.
 */
namespace ZallaLio.RemoteInterface.DataClasses
{
    using System;

    using global::ZallaLio.Config.Spam;

    [Serializable]
    public class SpamSettingsData
    {
        public bool bounceOutgoingBlocks;

        /// <summary>
        /// Two separate DK_Settings objects are kept: this one for DKIM and dkSettings for
        /// DomainKeys.
        /// </summary>
        public DK_Settings dkimSettings = new DK_Settings();

        public DK_Settings dkSettings = new DK_Settings();

        public bool greylistSpamThresholdEnabled;

        /// <summary>
        /// Default threshold for the greylisting check, used together with
        /// greylistSpamThresholdEnabled.
        /// </summary>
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

        public int timeOut = 2;

        /// <summary>
        /// The MessageSniffer add-on's verdict weights (the same shape as the Commtouch engine's);
        /// the mail store keeps no MessageSniffer engine, so this is carried only.
        /// </summary>
        public CommtouchSettings spamCheckMessageSnifferSettings = new CommtouchSettings();

        public bool enableDmarcPolicy;

        public DK_Settings DkimSettings { get { return dkimSettings; } set { dkimSettings = value; } }
        public DK_Settings DkSettings { get { return dkSettings; } set { dkSettings = value; } }
        public SPF_Settings SPFSettings { get { return spfSettings; } set { spfSettings = value; } }
        public SpamAssassinSettings SpamCheckSpamAssassin { get { return spamCheckSpamAssassin; } set { spamCheckSpamAssassin = value; } }
        public InternalSpamAssassinSettings SpamCheckInternalSpamAssassin { get { return spamCheckInternalSpamAssassin; } set { spamCheckInternalSpamAssassin = value; } }
        public CommtouchSettings SpamCheckCommtouchSettings { get { return spamCheckCommtouchSettings; } set { spamCheckCommtouchSettings = value; } }
        public ClamDSettings SpamCheckClamD { get { return spamCheckClamD; } set { spamCheckClamD = value; } }
        public CommtouchSettings SpamCheckMessageSnifferSettings { get { return spamCheckMessageSnifferSettings; } set { spamCheckMessageSnifferSettings = value; } }
        public ReverseDnsSettings SpamCheckReverseDns { get { return spamCheckReverseDns; } set { spamCheckReverseDns = value; } }
        public DecludeSettings SpamCheckDeclude { get { return spamCheckDeclude; } set { spamCheckDeclude = value; } }
        public bool EnableDmarcPolicy { get { return enableDmarcPolicy; } set { enableDmarcPolicy = value; } }

        /// <summary>
        /// The DNS blocklists of SpamCheckSettings in the older form. Setting it replaces the
        /// list; a lookup of the same name keeps its other fields (required IP, bitmap, URIBL).
        /// </summary>
        public SpamIp4rLookupData[] ip4rLookups
        {
            // Each read builds new objects from the current list and copies only name,
            // description, lookup domain, enabled, SMTP-enabled and weight. Editing a returned
            // element changes nothing; the caller must assign the array back.
            get
            {
                SpamIp4rLookupData[] result = new SpamIp4rLookupData[SpamCheckSettings.spamIp4rLookups.Count];
                for (int i = 0; i < result.Length; i++)
                {
                    Ip4rLookup lookup = SpamCheckSettings.spamIp4rLookups[i];
                    result[i] = new SpamIp4rLookupData(lookup.name, lookup.description, lookup.lookupDomain);
                    result[i].enabled = lookup.enabled;
                    result[i].smtpEnabled = lookup.smtpEnabled;
                    result[i].weight = lookup.weight;
                }
                return result;
            }
            set
            {
                System.Collections.Generic.List<Ip4rLookup> lookups = new System.Collections.Generic.List<Ip4rLookup>();
                foreach (SpamIp4rLookupData data in value)
                {
                    // Matches an existing lookup by name ignoring case and updates that same
                    // object in place, so fields missing from the older form survive. A name with
                    // no match gets a new Ip4rLookup with default values for those fields. If two
                    // entries share a name, both land on one object, which is added twice and
                    // keeps the last entry's values.
                    Ip4rLookup lookup = SpamCheckSettings.spamIp4rLookups.Find(l => string.Equals(l.name, data.name, StringComparison.OrdinalIgnoreCase)) ?? new Ip4rLookup();
                    lookup.name = data.name;
                    lookup.description = data.description;
                    lookup.lookupDomain = data.domainLookup;
                    lookup.enabled = data.enabled;
                    lookup.smtpEnabled = data.smtpEnabled;
                    lookup.weight = data.weight;
                    lookups.Add(lookup);
                }
                // The new list replaces the old one, so lookups left out of the assigned array are
                // dropped.
                SpamCheckSettings.spamIp4rLookups = lookups;
            }
        }
    }
}
