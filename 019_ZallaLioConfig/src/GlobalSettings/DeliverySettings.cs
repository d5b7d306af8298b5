using System;
using System.Collections.Generic;
using ZallaLio.Config.Delivery;

namespace ZallaLio.Config.GlobalSettings
{
    /// <summary>
    /// Settings of the spool and outgoing delivery. relayInterval is in milliseconds,
    /// deliveryCommandTimeout and spamCheckTimeout in seconds; relayToGatewayOnRetry -1 means
    /// never.
    /// </summary>
    [Serializable]
    public class DeliverySettings
    {
        public int maxRelayThreads = 30;
        public int relayInterval = 15000;
        public string relayRetryTimes = "";
        public int deliveryCommandTimeout = 60;
        public int relayToGatewayOnRetry = -1;
        public int bounceDNSErrorsAfterXAttempts = 0;
        public bool bounceOutgoingBlocks = false;
        public int spamCheckTimeout = 2;
        public int spoolSubSpools = 0;
        /// <summary>
        /// 0 means no limit; maxMessageSizeInBytes is worked out from it when the settings load.
        /// </summary>
        public int maxMessageSizeInMB = 30;
        public long maxMessageSizeInBytes = 30L * 1024 * 1024;
        public bool disableOriginatingIP = false;
        public bool fallbackToPrimary = false;
        public bool allowSystemResponsesToCatchallMessages = false;
        public CatchAllRestrictionLevel caRestrictionLevel = CatchAllRestrictionLevel.Disabled;
        public bool caRestrictionLevelGlobal = false;
        public AutoResponseRestrictionLevel arRestrictionLevel = AutoResponseRestrictionLevel.Enabled;
        public ContentFilterBounceRestrictionLevel cfBounceRestrictionLevel = ContentFilterBounceRestrictionLevel.Enabled;
        public DoubleBounceOption doubleBounceOption = DoubleBounceOption.Delete;
        public RelayForwardSpamType spamForwardOption = RelayForwardSpamType.None;
        public RelayForwardSpamType spamRelayOption = RelayForwardSpamType.None;
        public DnsLookupOption dnsLookupType;
        public OutboundDeliveryBindingOption outboundDeliveryBinding = OutboundDeliveryBindingOption.PrimaryIP;
        public string DefaultOutboundDeliveryBinding = "";
        public List<string> OutboundDeliveryBindings = new List<string>();
    }
}
