using System;
using System.Collections.Generic;

namespace ZallaLio.Config.MailingLists
{
    /// <summary>
    /// Useful for querying the subscriber database where subscriber type (subscriber, digest)
    /// Is important to the query.
    /// </summary>
    public enum ListSubscriberType
    {
        /// <summary>
        /// Full regular subscriber
        /// </summary>
        Subscriber = 0,
        /// <summary>
        /// Digest subscriber
        /// </summary>
        Digest = 1,
        /// <summary>
        /// asking for all [used in API]
        /// </summary>
        All = 999
    }

    /// <summary>
    /// When should the MLM create and send a digest?
    /// </summary>
    public enum MailingListDigestSendTriggerType : int
    {
        /// <summary>
        /// Send Digest Every 24h
        /// </summary>
        Daily,
        /// <summary>
        /// Send Digest weekly
        /// </summary>
        Weekly,
        /// <summary>
        /// Send Digest every two weeks
        /// </summary>
        Biweekly,
        /// <summary>
        /// Send Digest monthly
        /// </summary>
        Monthly,
        /// <summary>
        /// Send Digest when the size requirement is met
        /// </summary>
        SizeExceeds,
        /// <summary>
        /// Admin determines the date in which to send the digest
        /// </summary>
        UserDefined,
        /// <summary>
        /// Digest is created and sent by admin [API only]
        /// </summary>
        Manual,
    }

    /// <summary>
    /// If the list is a digest list, should HTML/Plain-text emails be sent?
    /// </summary>
    public enum MailingListDigestSendType : int
    {
        /// <summary>
        /// Send both HTML and Plain-Text
        /// </summary>
        Both,
        /// <summary>
        /// Send HTML documents
        /// </summary>
        HTML,
        /// <summary>
        /// Send Plain-Text documents
        /// </summary>
        PlainText,
        AsIndex,
        AsZip,
    }

    /// <summary>
    /// What is the ability to allow the public to post?
    /// </summary>
    public enum MailingListPostingPermissions : int
    {
        /// <summary>
        /// Allow any public user to post
        /// </summary>
        Anyone,
        /// <summary>
        /// Only allow Subscribers (must subscribe first)
        /// </summary>
        Subscribers,
        /// <summary>
        /// Only allow the moderator to post
        /// </summary>
        Moderator,
        /// <summary>
        /// Refuse everyone not let in otherwise (blacklisted posters are always refused)
        /// </summary>
        BlackList,
    }

    /// <summary>
    /// Mailing List System Message EnumType
    /// </summary>
    public enum SystemMessageType : int
    {
        /// <summary>
        /// Message sent after a subscriber unsubscribes
        /// </summary>
        UnsubscribeEmail,
        /// <summary>
        /// Message sent when the mailing list is disabled
        /// </summary>
        DisabledListEmail,
        /// <summary>
        /// Message sent when an invalid password is specified for the list
        /// </summary>
        InvalidListPassword,
        /// <summary>
        /// Message sent if someone sends a message that is larger than 
        /// the maximum message size for the mailing list
        /// </summary>
        MaxMessageSizeExceeded,
        /// <summary>
        /// Message sent if someone tries to send a message, but
        /// has no privlege to do so
        /// </summary>
        InsufficientPostingPrivleges,
        /// <summary>
        /// Helmt message sent if a commond is 
        /// sent to the command address ($help$)
        /// </summary>
        HelpMessage,
        /// <summary>
        /// Response sent if someone subscribes to the list
        /// </summary>
        SubscribeMessage,
        /// <summary>
        /// Message sent if someone tries to subscribe to a private list
        /// </summary>
        PrivateList,
        /// <summary>
        /// Used for the user command response.
        /// </summary>
        ListCommand,
        /// <summary>
        /// Response email sent if no mailing lists are found
        /// with a specific command
        /// </summary>
        NoListCommand,
        /// <summary>
        /// Response email sent if every public mailing list is found.
        /// </summary>
        ListOfListsCommand,
        /// <summary>
        /// Header response email for listing out all responses.
        /// </summary>
        HelpResponse,
        /// <summary>
        /// If the mailing list could not be set to Digest Mode, this message
        /// is sent detailing the reasons why.
        /// </summary>
        FailedToSetDigestMode,
        /// <summary>
        /// The Digest Subscriber was confirmed, so the response is 
        /// sent an email.
        /// </summary>
        DigestModeSet,
        /// <summary>
        /// If the mailing list could not be set to Standard Mode, this
        /// message is sent detailing why.
        /// </summary>
        FailedToSetStandardMode,
        /// <summary>
        /// The Standard Subscriber mode was set.  This notifies the user.
        /// </summary>
        SetStandardMode,
        /// <summary>
        /// The Mailing List Footer for Standard Subscribers
        /// </summary>
        Footer,
        /// <summary>
        /// The Mailing List Header for Standard Subscribers
        /// </summary>
        Header,
        /// <summary>
        /// The Mailing List Footer for Digest Subscribers
        /// </summary>
        DigestFooter,
        /// <summary>
        /// The Mailing List header for Digest Subscribers
        /// </summary>
        DigestHeader,
        /// <summary>
        /// The Mailing List Digest Separator (normally "------------"
        /// </summary>
        DigestSeparator,
        /// <summary>
        /// The Mailing List Double Opt In Email
        /// </summary>
        DoubleOptIn,
        /// <summary>
        /// The Response email sent when the double opt-in request is confirmed
        /// </summary>
        DoubleOptInReply
    }
}
