/*
 * Declares enumerations for digest send triggers and formats, list file kinds and posting
 * permissions, plus a callback delegate over subscriber string arrays; none of them carry explicit
 * numeric values, so members number from zero in declaration order.
 */
using System;
using ZallaLio.Config.Sharing;

namespace EvbeDex.ZallaLio.MailStore
{
    #region Enums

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
    /// A single call passes one string array; the delegate itself sets no rule on how many calls or
    /// entries make up a full subscriber list.
    /// </summary>
    public delegate void ListSubcriberFeederDelegate(string[] subscribersSubset);
}
