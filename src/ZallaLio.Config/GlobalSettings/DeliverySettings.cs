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

    	public int BounceDnsErrorsAfterXAttempts { get { return bounceDNSErrorsAfterXAttempts; } set { bounceDNSErrorsAfterXAttempts = value; } }
    	public bool DisableOriginatingIP { get { return disableOriginatingIP; } set { disableOriginatingIP = value; } }
    	public int MaxMessageSizeInMb { get { return maxMessageSizeInMB; } set { maxMessageSizeInMB = value; } }
    	public int DeliveryCommandTimeout { get { return deliveryCommandTimeout; } set { deliveryCommandTimeout = value; } }
    	public bool FallbackToPrimary { get { return fallbackToPrimary; } set { fallbackToPrimary = value; } }
    	public int MaxRelayThreads { get { return maxRelayThreads; } set { maxRelayThreads = value; } }
    	public OutboundDeliveryBindingOption OutboundDeliveryBinding { get { return outboundDeliveryBinding; } set { outboundDeliveryBinding = value; } }
    	public int RelayInterval { get { return relayInterval; } set { relayInterval = value; } }
    	public string RelayRetryTimes { get { return relayRetryTimes; } set { relayRetryTimes = value; } }
    	public int SpoolSubSpools { get { return spoolSubSpools; } set { spoolSubSpools = value; } }

    	// Carried for the newer web pages; the mail store does not read it yet.
    	public string DefaultOutboundDeliveryBindingIPv6 = "";
    	public OutboundDeliveryBindingOption OutboundDeliveryBindingIPv6 = OutboundDeliveryBindingOption.PrimaryIP;
    	public int NotifyOfDelayAfterXAttempts = 0;

    	public bool AllowSystemResponsesToCatchallMessages { get { return allowSystemResponsesToCatchallMessages; } set { allowSystemResponsesToCatchallMessages = value; } }
    	public bool BounceOutgoingBlocks { get { return bounceOutgoingBlocks; } set { bounceOutgoingBlocks = value; } }

    	public AutoResponseRestrictionLevel AutoResponseRestrictionLevel { get { return arRestrictionLevel; } set { arRestrictionLevel = value; } }
    	public ContentFilterBounceRestrictionLevel ContentFilterBounceRestrictionLevel { get { return cfBounceRestrictionLevel; } set { cfBounceRestrictionLevel = value; } }
    }
}
