namespace ZallaLio.Config.ContentFilters
{
    /// <summary>
    /// Possible fields to check.
    /// </summary>
    public enum ContentFilterFieldType2
    {

        /// <summary>
        /// Check the from address exactly
        /// </summary>
        FromAddress = 0,

        /// <summary>
        /// Check the from domain
        /// </summary>
        FromDomain = 1,

        /// <summary>
        /// Check if the from address is a trusted sender
        /// </summary>
        FromTrustedSender = 2,

        /// <summary>
        /// Check the words in the subject for this criteria
        /// </summary>
        WordsInSubject = 3,

        /// <summary>
        /// Check the words in the body for this criteria
        /// </summary>
        WordsInBody = 4,

        /// <summary>
        /// Check the words in the subject or body for this criteria
        /// </summary>
        WordsInSubjectOrBody = 5,

        /// <summary>
        /// Check the words in the from address for this criteria
        /// </summary>
        WordsInFrom = 6,

        /// <summary>
        /// Check the words in the to for this criteria
        /// </summary>
        WordsInTo = 7,

        /// <summary>
        /// Check the words in the headers for this criteria
        /// </summary>
        WordsInHeaders = 8,

        /// <summary>
        /// Check the words in the entire message for this criteria
        /// </summary>
        WordsInMessage = 9,

        /// <summary>
        /// Check the to addres exactly
        /// </summary>
        ToAddress = 10,

        /// <summary>
        /// Check the to domain against the domain
        /// </summary>
        ToDomain = 11,

        /// <summary>
        /// Check to see if the message is to the user
        /// </summary>
        ToMe = 12,

        /// <summary>
        /// Check to see if the user is in the to field
        /// </summary>
        MyNameInTo = 13,

        /// <summary>
        /// Check to see if the user is not in the to field
        /// </summary>
        MyNameNotInTo = 14,

        /// <summary>
        /// Check to see if the user is in the to or cc field
        /// </summary>
        MyNameInToOrCC = 15,

        /// <summary>
        /// Check the overall message for this attachment extension
        /// </summary>
        AttHas = 16,

        /// <summary>
        /// Check the overall message for this filename
        /// </summary>
        AttFilename = 17,

        /// <summary>
        /// Check the overall message for this extension
        /// </summary>
        AttExtension = 18,

        /// <summary>
        /// Check the overall messag size for attachments over X
        /// </summary>
        AttSize = 19,

        /// <summary>
        /// Check the message for high priority
        /// </summary>
        PriorityHigh = 20,

        /// <summary>
        /// Check the massage for normal priority
        /// </summary>
        PriorityNormal = 21,

        /// <summary>
        /// Check for low priority
        /// </summary>
        PriorityLow = 22,

        /// <summary>
        /// Check for an automated message
        /// </summary>
        AutomatedMessage = 23,

        /// <summary>
        /// Check for the message size is greater than x
        /// </summary>
        MessageSizeOver = 24,

        /// <summary>
        /// Check for message size lower than x
        /// </summary>
        MessageSizeUnder = 25,

        /// <summary>
        /// Check the message for date inclusion
        /// </summary>
        DateRange = 26,

        /// <summary>
        /// Check the sending server ip
        /// </summary>
        SendingServerIP = 27,

        /// <summary>
        /// Check the spam score
        /// </summary>
        SpamWeight = 28,

        HAS_BLANK_FROM_ADDRESS = 29,
        HeaderReplyTo = 30,
        HeaderCc = 31,
        HeaderBcc = 32,
        SpamLevel = 33,
        EnvelopeToAddress = 34,
        EnvelopeFromAddress = 35,
        ImageCount = 36,
        LinkCount = 37,
        HtmlTagCount = 38,
        IsHtml = 39,
        IsText = 40,
        FileSize = 41,
        AuthenticatedUser = 42,
        RBLList = 43,
        BayesianScore = 44,
        SpamHeader = 45,
        HeaderReceived = 46,
        HeaderXMailer = 47,
        SORBSList = 48,
        SRSList = 49,
        HeaderMessageID = 50,
        EnvelopeDomain = 51
    }
}
