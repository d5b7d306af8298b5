using System;
using ZallaLio.Config.Sharing;

namespace EvbeDex.ZallaLio.MailStore
{
    #region Enums

    /// <summary>
    /// Members without explicit values take their position starting at zero, so inserting or
    /// reordering changes any stored numbers.
    /// </summary>
    public enum DigestSendTriggerType
    {
        Daily,
        Weekly,
        Biweekly,
        Monthly,
        SizeExceeds,
        UserDefined,
        Manual
    }

    public enum DigestSendType
    {
        Both,
        HTML,
        PlainText
    }

    // Mail Relay Options
    public enum RelayOption
    {
        Noone,
        Anyone,
        LocalHosts,
        LocalUsers
    }

    public enum OutboundDeliveryBindingOption
    {
        PrimaryIP,
        SpecifiedIP,
        DomainsIP
    }

    public enum DoubleBounceOption
    {
        Delete,
        SendToPostmaster
    }

    // Virus setting options
    public enum VirusScannerType
    {
        /// <summary>
        /// These values are explicit, so reordering the members keeps stored or compared numbers
        /// unchanged.
        /// </summary>
        None = 0,
        TrendMicro = 1
    }

    public enum VirusActionOption
    {
        Delete,
        InformSender
    }

    /// <summary>
    /// Higher values mean less verbose output: Exception is 1000 and DetailedDebug is -1000. The
    /// values are spaced by factors of ten, so a new level can fit between two existing ones
    /// without renumbering.
    /// </summary>
    public enum LogLevels
    {
        Exception = 1000,
        Normal = 100,
        Detailed = 10,
        LightDebug = -10,
        NormalDebug = -100,
        DetailedDebug = -1000
    }

    public enum MessageSortingOptions
    {
        From,
        Subject,
        Date,
        Size,
        InternalDate
    }

    public enum HeaderDisplayOptions
    {
        Basic,
        Full
    }

    public enum ListFileType
    {
        Header,
        Footer,
        Separator,
        DigestHeader,
        DigestFooter,
        DigestSeparator,
        SubscribeResponse,
        HelpResponse
    }

    public enum PostPermissionType
    {
        Anyone,
        Subscribers,
        Moderator
    }

    #endregion

    /// <summary>
    /// Receives the subscribers as a string array.
    /// </summary>
    public delegate void ListSubcriberFeederDelegate(string[] subscribersSubset);
}
