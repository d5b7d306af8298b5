/*
 * Decides whether a spooled message meets a recipient's content filter rules. CheckGroup folds the
 * results of CheckFilter over a group's filters with And or Or logic. CheckFilter dispatches on
 * the filter's field type to header, body, size, date, sender, recipient, priority, IP,
 * spam-weight or attachment tests. Private helpers reduce addresses to trimmed lower case, build
 * WildCard matchers from the search arguments, and compare them against header lines, recipient
 * lists or MIME part file names. Domain, user and alias data come from a Mailman instance that is
 * fetched once and kept in a static field.
 */
using System;
using System.Collections.Generic;
using System.Xml.Serialization;
using EvbeDex.Common;
using EvbeDex.Common.Text;
using EvbeDex.ZallaLio.Mime;
using EvbeDex.ZallaLio.MailStore;
using ZallaLio.Config.ContentFilters;

namespace EvbeDex.ZallaLio.RelayServer
{
    /// <summary>
    /// All members are static, so filtering keeps no per-call state apart from the cached Mailman
    /// and the filter objects it is handed.
    /// </summary>
    public class DeliveryFiltering
    {
        private static Mailman mailman;

        /// <summary>
        /// Calls Mailman.Get() on first access and reuses that instance afterwards in
        /// GetUserAddresses and in the trusted-sender check.
        /// </summary>
        private static Mailman Mailman
        {
            get
            {
                if (mailman == null)
                {
                    mailman = Mailman.Get();
                }

                return mailman;
            }
        }

        public static bool CheckGroup(ContentFilterGroup group, SpoolMessage spoolMessage, LocalRecipient recipient)
        {
            // For And the default is true and the first failing filter ends with false. For Or
            // the default is false and the first passing filter ends with true. An empty group
            // therefore matches under And and fails under Or.
            bool ret = (group.matchType == ContentFilterGroupMatchType.And);
            foreach (ContentFilter2 filter in group.filters)
            {
                if (CheckFilter(filter, spoolMessage, recipient))
                {
                    if (!ret)
                        return true;
                }
                else
                {
                    if (ret)
                        return false;
                }
            }

            return ret;
        }

        /// <summary>
        /// Returns whether one filter matches for this recipient. Each case reads its parameters
        /// from searchArguments. Missing or unparsable numeric or date arguments give false instead
        /// of an exception, and a field type with no case falls through to false. Cases that honor
        /// ApplyLogicalNot invert only their final match result.
        /// </summary>
        public static bool CheckFilter(ContentFilter2 filter, SpoolMessage spoolMessage, LocalRecipient recipient)
        {
            // A recipient-specific header replaces the message header for every header-based test
            // below except FromTrustedSender, which reads the message header directly.
            RFC2822Header header = spoolMessage.Message.Header;
            if (recipient.customHeader != null)
                header = recipient.customHeader;

            // A trimmed, lowercased spam verdict becomes a synthetic header line, so
            // WordsInHeaders and WordsInMessage can match on it.
            string spamHeader = "";
            if (spoolMessage.SpamHeaderValue.Trim().Length > 0)
                spamHeader = "x-zallalio-spam: " + spoolMessage.SpamHeaderValue.Trim().ToLowerInvariant();

            int howMany;

            switch (filter.field)
            {
                case ContentFilterFieldType2.AttExtension:
                    // Each case builds a fresh analyzer, so one case's search criteria never carry
                    // over into another case.
                    AttachmentAnalyzer attachAnalyzer = new AttachmentAnalyzer(spoolMessage);
                    attachAnalyzer.HasExtension(filter.searchArguments);
                    attachAnalyzer.DoWildCardSearch = filter.wildCard;
                    if (!filter.ApplyLogicalNot)
                        return attachAnalyzer.Check();
                    else
                        return !attachAnalyzer.Check();

                case ContentFilterFieldType2.AttFilename:
                    attachAnalyzer = new AttachmentAnalyzer(spoolMessage);
                    attachAnalyzer.HasFilename(filter.searchArguments);
                    attachAnalyzer.DoWildCardSearch = filter.wildCard;
                    if (!filter.ApplyLogicalNot)
                        return attachAnalyzer.Check();
                    else
                        return !attachAnalyzer.Check();

                case ContentFilterFieldType2.AttHas:
                    attachAnalyzer = new AttachmentAnalyzer(spoolMessage);
                    attachAnalyzer.HasAttachment();
                    return attachAnalyzer.Check();

                case ContentFilterFieldType2.AttSize:
                    try
                    {
                        // Only the first argument is read, as the size limit. For example,
                        // "500000" matches when any attachment part is larger than 500000. A
                        // non-numeric argument makes Convert.ToInt32 throw, and the case returns
                        // false.
                        if (filter.searchArguments.Length > 0)
                            howMany = Convert.ToInt32(filter.searchArguments[0]);
                        else
                            return false;
                    }
                    catch
                    {
                        return false;
                    }
                    attachAnalyzer = new AttachmentAnalyzer(spoolMessage);
                    attachAnalyzer.HasAttachmentSize(howMany);
                    return attachAnalyzer.Check();

                case ContentFilterFieldType2.HAS_BLANK_FROM_ADDRESS:
                    if (header["from"].IndexOf("@") == -1)
                        return true;

                    return false;

                case ContentFilterFieldType2.DateRange:
                    // Matches while the local current time lies strictly between the two parsed
                    // bounds, so a time exactly equal to either bound does not match. Anything
                    // other than exactly two arguments gives false.
                    DateTime now = DateTime.Now;
                    DateTime startDate;
                    DateTime endDate;
                    if (filter.searchArguments.Length != 2)
                        return false;

                    try
                    {
                        startDate = DateTime.Parse(filter.searchArguments[0]);
                        endDate = DateTime.Parse(filter.searchArguments[1]);
                    }
                    catch
                    {
                        return false;
                    }

                    if (now > startDate && now < endDate)
                        return true;
                    return false;

                case ContentFilterFieldType2.FromAddress:
                    string fromAddress = StripAddress(header["from"]);
                    bool fromIsMatch = false;
                    if (filter.wildCard)
                    {
                        WildCard[] wc = GetWildCards(filter.searchArguments);
                        foreach (WildCard w in wc)
                        {
                            if (w.Match(ref fromAddress))
                            {
                                fromIsMatch = true;
                                break;
                            }
                        }
                    }
                    else
                    {
                        foreach (string s in filter.searchArguments)
                        {
                            if (fromAddress == s.Trim().ToLowerInvariant())
                            {
                                fromIsMatch = true;
                                break;
                            }
                        }
                    }

                    if (!filter.ApplyLogicalNot)
                        return fromIsMatch;
                    else
                        return !fromIsMatch;

                case ContentFilterFieldType2.FromDomain:
                    // The bare sender address goes through Parser.StripDomain, and that result is
                    // compared the same way as in FromAddress.
                    string fromUser = StripAddress(header["from"]);
                    fromUser = Parser.StripDomain(fromUser);
                    bool fromUserIsMatch = false;
                    if (filter.wildCard)
                    {
                        WildCard[] wc = GetWildCards(filter.searchArguments);
                        foreach (WildCard w in wc)
                        {
                            if (w.Match(ref fromUser))
                            {
                                fromUserIsMatch = true;
                                break;
                            }
                        }
                    }
                    else
                    {
                        foreach (string s in filter.searchArguments)
                        {
                            if (fromUser == s.Trim().ToLowerInvariant())
                            {
                                fromUserIsMatch = true;
                                break;
                            }
                        }
                    }
                    if (!filter.ApplyLogicalNot)
                        return fromUserIsMatch;
                    else
                        return !fromUserIsMatch;

                case ContentFilterFieldType2.FromTrustedSender:
                    // Return-Path, From and Reply-To each become a candidate. Any one of them
                    // found in the chosen whitelist makes the sender trusted.
                    List<string> emails = new List<string>();
                    emails.Add(spoolMessage.HeaderFile.ReturnPath.Trim().ToLowerInvariant());
                    emails.Add(Parser.StripAddress(spoolMessage.Message.Header["from"]));
                    emails.Add(Parser.StripAddress(spoolMessage.Message.Header["reply-to"]));

                    if (filter.searchArguments.Length == 0)
                        return false;

                    // The first argument chooses whose whitelist applies: "domain" means the
                    // recipient's domain and "user" means the recipient's mailbox. Any other
                    // value, or a failed lookup, ends in false.
                    if (filter.searchArguments[0] == "domain")
                    {
                        EvbeDex.ZallaLio.MailStore.Domain domain;
                        if (Mailman.GetDomain(recipient.DomainName, out domain))
                        {
                            foreach (string s in emails)
                            {
                                if (domain.settings.emailWhitelist.IsWhitelisted(s))
                                    return true;
                            }
                        }
                    }
                    else if (filter.searchArguments[0] == "user")
                    {
                        EvbeDex.ZallaLio.MailStore.User user;
                        if (Mailman.GetUser(recipient.DomainName, recipient.User.UserName, out user))
                        {
                            foreach (string s in emails)
                            {
                                if (user.Settings.emailWhitelist.IsWhitelisted(s))
                                    return true;
                            }
                        }
                    }

                    return false;

                case ContentFilterFieldType2.MessageSizeOver:
                    // Requires exactly one numeric argument and compares strictly, so a message
                    // whose Size equals the limit matches neither MessageSizeOver nor
                    // MessageSizeUnder.
                    if (filter.searchArguments.Length != 1)
                        return false;

                    try
                    {
                        howMany = Convert.ToInt32(filter.searchArguments[0]);
                    }
                    catch
                    {
                        return false;
                    }

                    if (spoolMessage.Message.Size > howMany)
                        return true;
                    else
                        return false;

                case ContentFilterFieldType2.MessageSizeUnder:
                    // Same argument handling as MessageSizeOver, with the comparison reversed.
                    if (filter.searchArguments.Length != 1)
                        return false;

                    try
                    {
                        howMany = Convert.ToInt32(filter.searchArguments[0]);
                    }
                    catch
                    {
                        return false;
                    }

                    if (spoolMessage.Message.Size < howMany)
                        return true;
                    else
                        return false;

                case ContentFilterFieldType2.MyNameInTo:
                    // Reads To addresses only and compares them exactly against the recipient's
                    // address and the alias forms built by GetUserAddresses.
                    string[] recipients = GetRecipients(header, false, false);
                    string[] ourAddresses = GetUserAddresses(recipient);

                    foreach (string toAddress in recipients)
                    {
                        foreach (string ourAddress in ourAddresses)
                        {
                            if (toAddress == ourAddress)
                                return true;
                        }
                    }
                    return false;

                case ContentFilterFieldType2.MyNameInToOrCC:
                    // Same test as MyNameInTo, but over To and Cc joined together.
                    recipients = GetRecipients(header, true, false);
                    ourAddresses = GetUserAddresses(recipient);

                    foreach (string toAddress in recipients)
                    {
                        foreach (string ourAddress in ourAddresses)
                        {
                            if (toAddress == ourAddress)
                                return true;
                        }
                    }
                    return false;

                case ContentFilterFieldType2.MyNameNotInTo:
                    // Inverse of MyNameInTo: false as soon as any To address equals one of ours,
                    // and true otherwise, including when To holds no address.
                    recipients = GetRecipients(header, false, false);
                    ourAddresses = GetUserAddresses(recipient);

                    foreach (string toAddress in recipients)
                    {
                        foreach (string ourAddress in ourAddresses)
                        {
                            if (toAddress == ourAddress)
                                return false;
                        }
                    }
                    return true;

                case ContentFilterFieldType2.PriorityHigh:
                    // GetPriority folds three header conventions into high, low or normal, so each
                    // priority case is a single string comparison.
                    return (GetPriority(header) == "high");

                case ContentFilterFieldType2.PriorityLow:
                    return (GetPriority(header) == "low");

                case ContentFilterFieldType2.PriorityNormal:
                    return (GetPriority(header) == "normal");

                case ContentFilterFieldType2.SendingServerIP:
                    foreach (string s in filter.searchArguments)
                    {
                        if (s.IndexOf("-") != -1)
                        {
                            string[] ips = s.Split('-');
                            try
                            {
                                IPRange range = new IPRange(ips[0], ips[1]);
                                if (range.CheckIP(header.SendersIP))
                                    return true;
                            }
                            catch { }
                        }
                        else
                        {
                            if (s.Trim() == header.SendersIP)
                                return true;
                        }
                    }

                    return false;

                case ContentFilterFieldType2.SpamWeight:
                    bool isTooSmall = false;
                    string filterSmallReason;
                    // Only the score is used here, compared against the domain's thresholds. For
                    // example, with high 80, medium 50 and low 20, a score of 60 matches "medium"
                    // and "low" but not "high". A missing or unrecognized level gives false.
                    int spamScore = SpamAnalyzer.GetSpamWeight(spoolMessage, recipient, out isTooSmall, out filterSmallReason);
                    int spamHighThreshold;
                    int spamMedThreshold;
                    int spamLowThreshold;
                    EvbeDex.ZallaLio.MailStore.Spam.GetSpamThresholds(recipient.Domain, out spamHighThreshold, out spamMedThreshold, out spamLowThreshold);

                    if (filter.searchArguments.Length > 0)
                    {
                        switch (filter.searchArguments[0].ToLowerInvariant())
                        {
                            case "high":
                                return (spamScore >= spamHighThreshold);

                            case "medium":
                                return (spamScore >= spamMedThreshold);

                            case "low":
                                return (spamScore >= spamLowThreshold);
                        }
                    }

                    return false;

                case ContentFilterFieldType2.ToAddress:
                    // The arguments are trimmed and lowercased inside the filter's own array, so
                    // the wildcard patterns are built from normalized text and the change stays on
                    // the filter object.
                    recipients = GetRecipients(header, false, false);

                    for (int i = 0; i < filter.searchArguments.Length; i++)
                        filter.searchArguments[i] = filter.searchArguments[i].Trim().ToLowerInvariant();

                    bool toIsMatched = false;
                    if (filter.wildCard)
                    {
                        WildCard[] wc = GetWildCards(filter.searchArguments);
                        toIsMatched = CheckMultipleItems(wc, recipients);
                    }
                    else
                    {
                        toIsMatched = CheckMultipleItems(filter.searchArguments, recipients);
                    }

                    if (!filter.ApplyLogicalNot)
                        return toIsMatched;
                    else
                        return !toIsMatched;

                case ContentFilterFieldType2.ToDomain:
                    recipients = GetRecipients(header, false, false);
                    // Each To address goes through Parser.StripDomain, and matching runs against
                    // those results instead of the full addresses.
                    string[] users = new string[recipients.Length];

                    for (int i = 0; i < users.Length; i++)
                        users[i] = Parser.StripDomain(recipients[i]);

                    // Same in-place normalization of the filter's arguments as for ToAddress.
                    for (int i = 0; i < filter.searchArguments.Length; i++)
                        filter.searchArguments[i] = filter.searchArguments[i].Trim().ToLowerInvariant();

                    bool userMatched = false;
                    if (filter.wildCard)
                    {
                        WildCard[] wc = GetWildCards(filter.searchArguments);
                        userMatched = CheckMultipleItems(wc, users);
                    }
                    else
                    {
                        userMatched = CheckMultipleItems(filter.searchArguments, users);
                    }

                    if (!filter.ApplyLogicalNot)
                        return userMatched;
                    else
                        return !userMatched;

                case ContentFilterFieldType2.ToMe:
                    // Performs the same exact comparison over To and Cc as MyNameInToOrCC.
                    recipients = GetRecipients(header, true, true);
                    ourAddresses = GetUserAddresses(recipient);

                    foreach (string toAddress in recipients)
                    {
                        foreach (string ourAddress in ourAddresses)
                        {
                            if (toAddress == ourAddress)
                                return true;
                        }
                    }
                    return false;

                case ContentFilterFieldType2.WordsInBody:
                    // Body search is handed to the message itself, which applies its own wildcard
                    // handling.
                    bool containsResult = spoolMessage.Message.ContainsText(filter.searchArguments, filter.wildCard);

                    if (!filter.ApplyLogicalNot)
                        return containsResult;
                    else
                        return !containsResult;

                case ContentFilterFieldType2.WordsInFrom:
                    // CheckHeaderFieldText decodes encoded words before matching, so an encoded
                    // From display name can still match plain search words.
                    bool fromResult = CheckHeaderFieldText(filter.searchArguments, "from", header, filter.wildCard);

                    if (!filter.ApplyLogicalNot)
                        return fromResult;
                    else
                        return !fromResult;

                case ContentFilterFieldType2.WordsInHeaders:
                    // Searches the synthetic spam line first and then every header line.
                    bool headerResult = CheckHeaderText(filter.searchArguments, header, spamHeader, filter.wildCard);

                    if (!filter.ApplyLogicalNot)
                        return headerResult;
                    else
                        return !headerResult;

                case ContentFilterFieldType2.WordsInMessage:
                    // The || operator runs the body search only when no header line or spam line
                    // matched.
                    bool headerOrMsgResult = CheckHeaderText(filter.searchArguments, header, spamHeader, filter.wildCard) || spoolMessage.Message.ContainsText(filter.searchArguments, filter.wildCard);

                    if (!filter.ApplyLogicalNot)
                        return headerOrMsgResult;
                    else
                        return !headerOrMsgResult;

                case ContentFilterFieldType2.WordsInSubject:
                    bool subjectResult = CheckHeaderFieldText(filter.searchArguments, "subject", header, filter.wildCard);

                    if (!filter.ApplyLogicalNot)
                        return subjectResult;
                    else
                        return !subjectResult;

                case ContentFilterFieldType2.WordsInSubjectOrBody:
                    // The body is searched only when the decoded subject gives no match.
                    bool subjectOrMsgResult = CheckHeaderFieldText(filter.searchArguments, "subject", header, filter.wildCard) || spoolMessage.Message.ContainsText(filter.searchArguments, filter.wildCard);

                    if (!filter.ApplyLogicalNot)
                        return subjectOrMsgResult;
                    else
                        return !subjectOrMsgResult;

                case ContentFilterFieldType2.WordsInTo:
                    bool toResult = CheckHeaderFieldText(filter.searchArguments, "to", header, filter.wildCard);

                    if (!filter.ApplyLogicalNot)
                        return toResult;
                    else
                        return !toResult;
            }

            return false;
        }

        /// <summary>
        /// Serializes the whole header, lowercases it, removes carriage returns and splits it into
        /// lines. It then tests the spam line before each header line. Plain arguments match as
        /// substrings anywhere in a line.
        /// </summary>
        private static bool CheckHeaderText(string[] searchArgs, RFC2822Header header, string spamLine, bool wildcardSearch)
        {
            string[] fields = header.ToString().ToLowerInvariant().Replace("\r", "").Split('\n');

            WildCard[] wildcards = new WildCard[0];

            // Lowercases the caller's array in place. Unlike CheckHeaderFieldText, the arguments
            // are not trimmed.
            for (int i = 0; i < searchArgs.Length; i++)
                searchArgs[i] = searchArgs[i].ToLowerInvariant();

            if (wildcardSearch)
                wildcards = GetWildCards(searchArgs);

            if (wildcardSearch)
            {
                for (int i = 0; i < wildcards.Length; i++)
                {
                    if (wildcards[i].Match(ref spamLine))
                        return true;
                }
            }
            else
            {
                for (int i = 0; i < searchArgs.Length; i++)
                {
                    if (spamLine.IndexOf(searchArgs[i]) != -1)
                        return true;
                }
            }

            for (int i = 0; i < fields.Length; i++)
            {
                if (wildcardSearch)
                {
                    for (int j = 0; j < wildcards.Length; j++)
                    {
                        if (wildcards[j].Match(ref fields[i]))
                            return true;
                    }
                }
                else
                {
                    for (int j = 0; j < searchArgs.Length; j++)
                    {
                        if (fields[i].IndexOf(searchArgs[j]) != -1)
                            return true;
                    }
                }
            }

            return false;
        }

        /// <summary>
        /// Creates one WildCard per argument, in the same order. An empty argument array gives an
        /// empty array, and therefore no match in the callers.
        /// </summary>
        private static WildCard[] GetWildCards(string[] searchArgs)
        {
            WildCard[] wc = new WildCard[searchArgs.Length];
            for (int i = 0; i < wc.Length; i++)
                wc[i] = new WildCard(searchArgs[i]);

            return wc;
        }

        private static bool CheckMultipleItems(string[] searchArgs, string[] items)
        {
            foreach (string s1 in items)
            {
                foreach (string s2 in searchArgs)
                {
                    if (s1 == s2.Trim().ToLowerInvariant())
                        return true;
                }
            }

            return false;
        }

        /// <summary>
        /// True when any pattern matches any item. Each item is passed by ref straight from the
        /// array to WildCard.Match.
        /// </summary>
        private static bool CheckMultipleItems(WildCard[] wildcards, string[] items)
        {
            for (int i = 0; i < items.Length; i++)
            {
                for (int k = 0; k < wildcards.Length; k++)
                {
                    WildCard w = wildcards[k];
                    if (w.Match(ref items[i]))
                        return true;
                }
            }
            return false;
        }

        private static bool CheckHeaderFieldText(string[] searchArgs, string headerField, RFC2822Header header, bool wildcard)
        {
            // FindAndDecodeWords turns encoded words in the field into text before lowercasing, so
            // plain and encoded headers compare alike. Plain arguments match as substrings after
            // trimming.
            string decoded = CommonTextConverter.FindAndDecodeWords(header[headerField]).ToLowerInvariant();

            if (wildcard)
            {
                WildCard[] wj = GetWildCards(searchArgs);
                foreach (WildCard w in wj)
                {
                    if (w.Match(ref decoded))
                        return true;
                }
            }
            else
            {
                for (int i = 0; i < searchArgs.Length; i++)
                {
                    if (decoded.IndexOf(searchArgs[i].Trim().ToLowerInvariant()) != -1)
                        return true;
                }
            }

            return false;
        }


        /// <summary>
        /// Checks Importance, then X-Priority, then X-MSMail-Priority, and uses the first one
        /// present. For example, with no Importance, an X-Priority of "1 (Highest)" gives high and
        /// "3" gives normal. Any unrecognized value that is present counts as normal, as does the
        /// absence of all three headers.
        /// </summary>
        private static string GetPriority(RFC2822Header header)
        {

            string result = header["importance"].Trim().ToLowerInvariant();
            if (result.Length > 0)
            {
                if (result == "high")
                    return "high";
                else if (result == "low")
                    return "low";
                else
                    return "normal";
            }

            result = header["x-priority"].Trim().ToLowerInvariant();
            if (result.Length > 0)
            {
                if (result.StartsWith("1"))
                    return "high";
                else if (result.StartsWith("5"))
                    return "low";
                else
                    return "normal";
            }

            result = header["x-msmail-priority"].Trim().ToLowerInvariant();
            if (result.Length > 0)
            {
                if (result == "high")
                    return "high";
                else if (result == "low")
                    return "low";
                else
                    return "normal";
            }

            return "normal";
        }

        /// <summary>
        /// Joins To and, when cc is set, Cc, splits the result on commas and strips each piece to a
        /// bare lowercase address. An empty To value gives one empty entry rather than an empty
        /// array.
        /// </summary>
        private static string[] GetRecipients(RFC2822Header header, bool cc, bool bcc)
        {
            string to = header["to"];
            if (cc)
                to = to + "," + header["cc"];

            string[] toAddresses = to.Split(',');
            string[] addyArr = new string[toAddresses.Length];

            for (int i = 0; i < addyArr.Length; i++)
            {
                addyArr[i] = StripAddress(toAddresses[i]);
            }

            return addyArr;
        }

        private static string StripAddress(string address)
        {
            int pos = address.IndexOf("<");
            if (pos != -1)
            {
                address = address.Substring(pos + 1);
                pos = address.IndexOf(">");
                if (pos != -1)
                    address = address.Substring(0, pos);
            }

            return address.Trim().ToLowerInvariant();
        }

        private static string[] GetUserAddresses(LocalRecipient recipient)
        {
            string ourAddress = recipient.RecipientAddress.Trim().ToLowerInvariant();

            DomainAlias[] aliases = Mailman.GetDomainAliases(recipient.DomainName);

            string[] ourAddresses;

            if (aliases.Length > 0)
            {
                string userName = Parser.StripUserName(ourAddress);
                ourAddresses = new string[aliases.Length + 1];
                ourAddresses[0] = ourAddress;
                for (int i = 1; i < ourAddresses.Length; i++)
                {
                    ourAddresses[i] = string.Format("{0}@{1}", userName, aliases[i - 1].name);
                }
            }
            else
            {
                ourAddresses = new string[] { ourAddress };
            }

            return ourAddresses;
        }

        /// <summary>
        /// Configured through the Has... methods and then run with Check, which walks the MIME tree
        /// from the main part. The first part that meets any enabled criterion sets result, and
        /// that stops all further work.
        /// </summary>
        private class AttachmentAnalyzer
        {
            string[] extensions = new string[0];
            string[] fileNames = new string[0];
            bool checkHasAttachment;
            bool checkSize;
            int size;
            SpoolMessage spoolMessage;
            /// <summary>
            /// Caps the number of part visits per Check, so a very deep or very large MIME tree
            /// stops after 100 visits with whatever result has been reached.
            /// </summary>
            int maxRecursiveCalls = 100;
            private bool result;
            public bool DoWildCardSearch;
            int recursiveCallCount = 0;

            public bool Result
            {
                get { return result; }
            }

            public AttachmentAnalyzer(SpoolMessage spoolMessage)
            {
                this.spoolMessage = spoolMessage;
            }

            public void HasExtension(string[] extensions)
            {
                this.extensions = extensions;
            }

            public void HasFilename(string[] fileNames)
            {
                this.fileNames = fileNames;
            }

            public void HasAttachment()
            {
                checkHasAttachment = true;
            }

            public void HasAttachmentSize(int size)
            {
                checkSize = true;
                this.size = size;
            }

            public void Reset()
            {
                this.extensions = new string[0];
                this.fileNames = new string[0];
                checkHasAttachment = false;
                checkSize = false;
                size = 0;
                result = false;
            }

            /// <summary>
            /// The call counter is reset after the walk, so a later Check on the same analyzer
            /// starts counting from zero.
            /// </summary>
            public bool Check()
            {
                CheckAttachments(spoolMessage.Message.MainPart);

                this.recursiveCallCount = 0;

                return result;
            }

            /// <summary>
            /// Visits parts depth first: the part itself, then its children in order. A part is an
            /// attachment when its Content-Disposition is attachment, or when it has no disposition
            /// filename and its Content-Type begins with image, audio, video or application. In
            /// that second case the Content-Type name parameter supplies the file name.
            /// </summary>
            private void CheckAttachments(MimePart mimePart)
            {
                if (result || ++recursiveCallCount > maxRecursiveCalls)
                    return;

                bool isAttachment = false;
                string filename = "";
                string contentType = "";

                MimeHeaderField contDispField = mimePart.Header["content-disposition"];
                if (contDispField != null && contDispField.PrimaryValue.ToUpperInvariant() == "ATTACHMENT")
                {
                    isAttachment = true;
                    filename = contDispField["filename"].Trim().ToLowerInvariant();
                }
                MimeHeaderField contTypeField;
                if (filename.Length == 0)
                {
                    contTypeField = mimePart.Header["content-type"];
                    if (contTypeField != null)
                    {
                        contentType = contTypeField.PrimaryValue.ToLowerInvariant();
                        if (contentType.StartsWith("image") || contentType.StartsWith("audio") || contentType.StartsWith("video") || contentType.StartsWith("application"))
                            isAttachment = true;
                        filename = contTypeField["name"].Trim().ToLowerInvariant();
                    }
                }

                // The criteria are tried in order: presence, extension, exact name, then size. A
                // return on a match or on winmail.dat also skips this part's children.
                if (isAttachment)
                {
                    // Exclude outlook emails
                    if (filename == "winmail.dat")
                        return;

                    if (checkHasAttachment)
                    {
                        result = true;
                        return;
                    }

                    // Without wildcards, an extension is a suffix test on the file name, so "exe"
                    // and ".exe" both match "setup.exe".
                    if (extensions.Length > 0 || fileNames.Length > 0)
                    {
                        WildCard[] wc = null;
                        for (int i = 0; i < extensions.Length; i++)
                        {
                            if (DoWildCardSearch)
                            {
                                if (wc == null)
                                    wc = DeliveryFiltering.GetWildCards(extensions);

                                for (int j = 0; j < wc.Length; j++)
                                {
                                    if (wc[j].Match(ref filename))
                                    {
                                        result = true;
                                        return;
                                    }
                                }
                            }
                            else
                            {
                                if (filename.EndsWith(extensions[i].ToLowerInvariant()))
                                {
                                    result = true;
                                    return;
                                }
                            }
                        }

                        for (int i = 0; i < fileNames.Length; i++)
                        {
                            if (DoWildCardSearch)
                            {
                                if (wc == null)
                                    wc = DeliveryFiltering.GetWildCards(fileNames);

                                for (int j = 0; j < wc.Length; j++)
                                {
                                    if (wc[j].Match(ref filename))
                                    {
                                        result = true;
                                        return;
                                    }
                                }
                            }
                            else
                            {
                                // A file name must match in full, compared in lower case.
                                if (filename == fileNames[i].ToLowerInvariant())
                                {
                                    result = true;
                                    return;
                                }
                            }
                        }
                    }

                    if (checkSize)
                    {
                        // Each attachment part is measured on its own; the sizes of several parts
                        // are not added together.
                        if (mimePart.Size > size)
                        {
                            result = true;
                            return;
                        }
                    }
                }

                // Non-attachment parts, and attachments that matched nothing, are searched
                // recursively.
                foreach (MimePart childPart in mimePart.Parts)
                {
                    CheckAttachments(childPart);
                }
            }
        }
    }
}
