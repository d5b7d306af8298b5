/*
 * Turns an IMAP-style list of search arguments into a list of SearchKey tests and a MessageSet of
 * sequence and UID ranges, then scans the mailbox and collects the messages that pass. DoSearch
 * first rewrites parenthesized arguments, then checks an optional leading CHARSET, then reads the
 * arguments with one cursor that each key moves past its own operands. It then filters every
 * message by the sets and by all keys together. Results are MessageID pairs of UID and 1-based
 * sequence number, limited to a window of match positions. A parse failure returns false and sets
 * a reason.
 */
#region Using Directives

using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;

#endregion

namespace EvbeDex.ZallaLio.MailStore
{
    /// <summary>
    /// Handles analyzing a given mailbox
    /// </summary>
    public class MailboxAnalyzer
    {
        /// <summary>
        /// Removes the first and last characters when the string is longer than one character and
        /// starts with a double quote, then turns \\ into \ and \" into ". For example, "a\"b" (six
        /// characters with its quotes) becomes a"b. The last character is dropped without checking
        /// that it is a quote. Unquoted strings and one-character strings come back unchanged.
        /// </summary>
        private string CleanQuotedString(string quotedString)
        {
            if (quotedString.Length > 1 && quotedString[0] == '\"') return quotedString.Substring(1, quotedString.Length - 2).Replace("\\\\", "\\").Replace("\\\"", "\"");
            return quotedString;
        }

        /// <summary>
        /// Searches the mailbox for matching messages
        /// </summary>
        /// <param name="mailbox">Mailbox to search</param>
        /// <param name="searchArguments">Arguments to search for</param>
        /// <param name="startIndex">Starting index to return results</param>
        /// <param name="endIndex">Ending indexto return results</param>
        /// <param name="matchedMessages">The messages that match the search criteria</param>
        /// <param name="rejectionInfo">If search fails, this will indicate why</param>
        /// <returns>True is success, false otherwise</returns>
        public bool DoSearch(Mailbox mailbox, string[] searchArguments, int startIndex, int endIndex, out ArrayList matchedMessages, out string rejectionInfo)
        {
            // The cursor starts at -1 because the main loop pre-increments it, so parsing begins
            // at index 0, or at index 2 after a CHARSET pair.
            int x = -1;
            string s, t;

            // The list index d gives sequence number d + 1 in the filter loop below.
            var messageList = new List<MailMessage>(mailbox.MessageArr);
            // "*" in a set stands for the last message: its sequence number is the count and,
            // the list being in UID order, its UID is the last one.
            var lastUid = messageList.Count > 0 ? messageList[messageList.Count - 1].Uid : 0;
            // Holds every parsed test. A message must pass all of them, so the keys are combined
            // with AND.
            var searchKeys = new ArrayList();
            matchedMessages = new ArrayList();
            rejectionInfo = "";

            SearchKey k;
            var hasUidKey = false;
            var hasSeqKey = false;
            // One MessageSet receives both sequence ranges and UID ranges. The two flags record
            // which kinds were actually added, and only those kinds are checked later.
            var messageSet = new MessageSet();

            // Runs before parsing to flatten parenthesized arguments. The loop bound is re-read on
            // each pass because the array can grow.
            for (var l = 0; l < searchArguments.Length; l++)
            {
                // Only these five exact "(not x)" forms, matched case-insensitively, are rewritten
                // into their UN keyword. Each rewrite goes into the array being scanned, which is
                // the caller's array until a parenthesized group has caused a copy.
                if (searchArguments[l].StartsWithInvariant("(not"))
                {
                    switch (searchArguments[l].ToLowerInvariant())
                    {
                        case "(not deleted)":
                            searchArguments[l] = "undeleted";
                            break;
                        case "(not answered)":
                            searchArguments[l] = "unanswered";
                            break;
                        case "(not flagged)":
                            searchArguments[l] = "unflagged";
                            break;
                        case "(not draft)":
                            searchArguments[l] = "undraft";
                            break;
                        case "(not seen)":
                            searchArguments[l] = "unseen";
                            break;
                    }
                    // Any other "(not …)" argument is left as it is and skipped here. The main
                    // loop then reaches its default case and treats it as a sequence set.
                    continue;
                }

                if (searchArguments[l].StartsWithInvariant("("))
                {
                    // Swaps the parentheses for spaces and splits on single spaces, so "(FROM
                    // bob)" gives the words FROM and bob.
                    var newArgs = (searchArguments[l].Replace(new[] { '(', ')' }, ' ')).Trim();
                    var newArr = newArgs.Split(' ');

                    var tempSearchArguments = searchArguments.ToList();
                    tempSearchArguments.AddRange(newArr);
                    // Removes the first element equal to the group, and the new words have already
                    // been appended at the end. Decrementing l makes the loop look again at the
                    // same index, which now holds the next original argument. For example, [ALL,
                    // (FROM bob), SEEN] becomes [ALL, SEEN, FROM, bob] and index 1 is read next.
                    // Word order changes, but the keys are combined with AND.
                    tempSearchArguments.Remove(searchArguments[l]);
                    l--;
                    searchArguments = tempSearchArguments.ToArray();
                }
            }

            // CHARSET is only recognised as the first argument and needs a second one. Any charset
            // other than US-ASCII, compared case-insensitively, is rejected. With US-ASCII the
            // else belongs to the inner if and sets x to 1, so ++x starts parsing at index 2.
            if (searchArguments.Length > 1 && searchArguments[0].ToUpperInvariant() == "CHARSET")
                if (searchArguments[1].ToUpperInvariant() != "US-ASCII")
                {
                    rejectionInfo = "charset not supported";
                    return false;
                }
                else
                    x = 1;

            // Each case that needs an operand first checks that one follows, moves x onto it and
            // rejects if it is missing. Words that match no case go to the default case.
            while (++x < searchArguments.Length)
                switch (searchArguments[x].ToUpperInvariant())
                {
                    case "ALL":
                        k = new AllKey();
                        searchKeys.Add(k);
                        break;
                    case "ANSWERED":
                        // Flag keys pass false here and true in the matching UN case, such as
                        // UNANSWERED.
                        k = new FlagKey("ANSWERED", false);
                        searchKeys.Add(k);
                        break;
                    case "BCC":
                        if (searchArguments.Length > x + 1)
                        {
                            x++;
                            s = CleanQuotedString(searchArguments[x]);
                            k = new HeaderKey("BCC", s);
                            searchKeys.Add(k);
                        }
                        else
                        {
                            rejectionInfo = "invalid arguments";
                            return false;
                        }
                        break;
                    case "BEFORE":
                        if (searchArguments.Length > x + 1)
                        {
                            x++;
                            s = CleanQuotedString(searchArguments[x]);
                            try
                            {
                                // Parsed with the current culture. A malformed date throws, and
                                // the catch turns that into a rejection. BEFORE, ON and SINCE each
                                // give InternalDateKey a different combination of the three
                                // booleans.
                                var d = DateTime.Parse(s);
                                k = new InternalDateKey(d, true, false, false);
                                searchKeys.Add(k);
                            }
                            catch
                            {
                                rejectionInfo = "invalid arguments";
                                return false;
                            }
                        }
                        else
                        {
                            rejectionInfo = "invalid arguments";
                            return false;
                        }
                        break;
                    case "BODY":
                        if (searchArguments.Length > x + 1)
                        {
                            x++;
                            s = CleanQuotedString(searchArguments[x]);
                            k = new BodyKey(s);
                            searchKeys.Add(k);
                        }
                        else
                        {
                            rejectionInfo = "invalid arguments";
                            return false;
                        }
                        break;
                    case "CC":
                        if (searchArguments.Length > x + 1)
                        {
                            x++;
                            s = CleanQuotedString(searchArguments[x]);
                            k = new HeaderKey("CC", s);
                            searchKeys.Add(k);
                        }
                        else
                        {
                            rejectionInfo = "invalid arguments";
                            return false;
                        }
                        break;
                    case "DELETED":
                        k = new FlagKey("DELETED", false);
                        searchKeys.Add(k);
                        break;
                    case "DRAFT":
                        k = new FlagKey("DRAFT", false);
                        searchKeys.Add(k);
                        break;
                    case "FLAGGED":
                        k = new FlagKey("FLAGGED", false);
                        searchKeys.Add(k);
                        break;
                    case "FORWARDED":
                        k = new FlagKey("FORWARDED", false);
                        searchKeys.Add(k);
                        break;
                    case "FROM":
                        if (searchArguments.Length > x + 1)
                        {
                            x++;
                            s = CleanQuotedString(searchArguments[x]);
                            k = new HeaderKey("FROM", s);
                            searchKeys.Add(k);
                        }
                        else
                        {
                            rejectionInfo = "invalid arguments";
                            return false;
                        }
                        break;
                    case "HEADER":
                        // HEADER takes two operands. The field name is used raw, while the value
                        // is unquoted. After x += 2 the name sits at x - 1.
                        if (searchArguments.Length > x + 2)
                        {
                            x += 2;
                            s = searchArguments[x - 1];
                            t = CleanQuotedString(searchArguments[x]);
                            k = new HeaderKey(s, t);
                            searchKeys.Add(k);
                        }
                        else
                        {
                            rejectionInfo = "invalid arguments";
                            return false;
                        }
                        break;
                    case "KEYWORD":
                        if (searchArguments.Length > x + 1)
                        {
                            x++;
                            // All backslashes are stripped, so a system flag written as \Seen is
                            // looked up as Seen.
                            s = searchArguments[x].Replace("\\", "");
                            k = new FlagKey(s, false);
                            searchKeys.Add(k);
                        }
                        else
                        {
                            rejectionInfo = "invalid arguments";
                            return false;
                        }
                        break;
                    case "LARGER":
                        if (searchArguments.Length > x + 1)
                        {
                            x++;
                            s = searchArguments[x];
                            try
                            {
                                // Convert.ToInt32 throws on non-numeric text or values beyond
                                // Int32, and both cases become a rejection. SizeKey gets false for
                                // LARGER and true for SMALLER.
                                var i = Convert.ToInt32(s);
                                k = new SizeKey(i, false);
                                searchKeys.Add(k);
                            }
                            catch
                            {
                                rejectionInfo = "invalid arguments";
                                return false;
                            }
                        }
                        else
                        {
                            rejectionInfo = "invalid arguments";
                            return false;
                        }
                        break;
                    // NEW adds two separate keys, recent and not seen, and both must match.
                    case "NEW":
                        k = new FlagKey("RECENT", false);
                        searchKeys.Add(k);
                        k = new FlagKey("SEEN", true);
                        searchKeys.Add(k);
                        break;
                    // NOT adds no key of its own. It prefixes "un" to the next argument, which the
                    // next pass then reads, so NOT SEEN becomes unSEEN, which is uppercased to
                    // UNSEEN. A word with no UN form, such as FROM, becomes unFROM and falls to
                    // the default case. A trailing NOT does nothing.
                    case "NOT":
                        if (x + 1 < searchArguments.Length)
                            searchArguments[x + 1] = "un" + searchArguments[x + 1];
                        break;
                    case "OLD":
                        k = new FlagKey("RECENT", true);
                        searchKeys.Add(k);
                        break;
                    case "ON":
                        if (searchArguments.Length > x + 1)
                        {
                            x++;
                            s = CleanQuotedString(searchArguments[x]);
                            try
                            {
                                var d = DateTime.Parse(s);
                                k = new InternalDateKey(d, false, true, false);
                                searchKeys.Add(k);
                            }
                            catch
                            {
                                rejectionInfo = "invalid arguments";
                                return false;
                            }
                        }
                        else
                        {
                            rejectionInfo = "invalid arguments";
                            return false;
                        }
                        break;
                    case "RECENT":
                        k = new FlagKey("RECENT", false);
                        searchKeys.Add(k);
                        break;
                    case "REPLIED":
                        k = new FlagKey("REPLIED", false);
                        searchKeys.Add(k);
                        break;
                    case "SEEN":
                        k = new FlagKey("SEEN", false);
                        searchKeys.Add(k);
                        break;
                    case "SENTBEFORE":
                        if (searchArguments.Length > x + 1)
                        {
                            x++;
                            s = CleanQuotedString(searchArguments[x]);
                            try
                            {
                                var d = DateTime.Parse(s);
                                // Same date handling as BEFORE, ON and SINCE, but tested by
                                // RFC822DateKey. SENTSINCE passes the same booleans as SINCE.
                                k = new RFC822DateKey(d, true, false, false);
                                searchKeys.Add(k);
                            }
                            catch
                            {
                                rejectionInfo = "invalid arguments";
                                return false;
                            }
                        }
                        else
                        {
                            rejectionInfo = "invalid arguments";
                            return false;
                        }
                        break;
                    case "SENTON":
                        if (searchArguments.Length > x + 1)
                        {
                            x++;
                            s = CleanQuotedString(searchArguments[x]);
                            try
                            {
                                var d = DateTime.Parse(s);
                                k = new RFC822DateKey(d, false, true, false);
                                searchKeys.Add(k);
                            }
                            catch
                            {
                                rejectionInfo = "invalid arguments";
                                return false;
                            }
                        }
                        else
                        {
                            rejectionInfo = "invalid arguments";
                            return false;
                        }
                        break;
                    case "SENTSINCE":
                        if (searchArguments.Length > x + 1)
                        {
                            x++;
                            s = CleanQuotedString(searchArguments[x]);
                            try
                            {
                                var d = DateTime.Parse(s);
                                k = new RFC822DateKey(d, false, true, true);
                                searchKeys.Add(k);
                            }
                            catch
                            {
                                rejectionInfo = "invalid arguments";
                                return false;
                            }
                        }
                        else
                        {
                            rejectionInfo = "invalid arguments";
                            return false;
                        }
                        break;
                    // Only SINCE tries the invariant culture first and falls back to the current
                    // culture. A failure of the fallback parse is caught by the outer catch.
                    case "SINCE":
                        if (searchArguments.Length > x + 1)
                        {
                            x++;
                            s = CleanQuotedString(searchArguments[x]);
                            try
                            {
                                DateTime d;
                                try
                                {
                                    d = DateTime.Parse(s, CultureInfo.InvariantCulture);
                                }
                                catch
                                {
                                    d = DateTime.Parse(s);
                                }
                                k = new InternalDateKey(d, false, true, true);
                                searchKeys.Add(k);
                            }
                            catch
                            {
                                rejectionInfo = "invalid arguments";
                                return false;
                            }
                        }
                        else
                        {
                            rejectionInfo = "invalid arguments";
                            return false;
                        }
                        break;
                    case "SMALLER":
                        if (searchArguments.Length > x + 1)
                        {
                            x++;
                            s = searchArguments[x];
                            try
                            {
                                var i = Convert.ToInt32(s);
                                k = new SizeKey(i, true);
                                searchKeys.Add(k);
                            }
                            catch
                            {
                                rejectionInfo = "invalid arguments";
                                return false;
                            }
                        }
                        else
                        {
                            rejectionInfo = "invalid arguments";
                            return false;
                        }
                        break;
                    case "SUBJECT":
                        if (searchArguments.Length > x + 1)
                        {
                            x++;
                            s = CleanQuotedString(searchArguments[x]);
                            k = new HeaderKey("SUBJECT", s);
                            searchKeys.Add(k);
                        }
                        else
                        {
                            rejectionInfo = "invalid arguments";
                            return false;
                        }
                        break;
                    case "TEXT":
                        if (searchArguments.Length > x + 1)
                        {
                            x++;
                            s = CleanQuotedString(searchArguments[x]);
                            k = new TextKey(s);
                            searchKeys.Add(k);
                        }
                        else
                        {
                            rejectionInfo = "invalid arguments";
                            return false;
                        }
                        break;
                    case "TO":
                        if (searchArguments.Length > x + 1)
                        {
                            x++;
                            s = CleanQuotedString(searchArguments[x]);
                            k = new HeaderKey("TO", s);
                            searchKeys.Add(k);
                        }
                        else
                        {
                            rejectionInfo = "invalid arguments";
                            return false;
                        }
                        break;
                    case "UID":
                        if (searchArguments.Length > x + 1)
                        {
                            x++;
                            s = searchArguments[x];
                            // The UID set is resolved against lastUid. If AddUIDSet returns false
                            // the search is not rejected; hasUidKey simply stays false and UIDs
                            // are not filtered.
                            if (messageSet.AddUIDSet(s, lastUid)) hasUidKey = true;
                        }
                        else
                        {
                            rejectionInfo = "invalid arguments";
                            return false;
                        }
                        break;
                    case "UNANSWERED":
                        k = new FlagKey("ANSWERED", true);
                        searchKeys.Add(k);
                        break;
                    case "UNDELETED":
                        k = new FlagKey("DELETED", true);
                        searchKeys.Add(k);
                        break;
                    case "UNDRAFT":
                        k = new FlagKey("DRAFT", true);
                        searchKeys.Add(k);
                        break;
                    case "UNFLAGGED":
                        k = new FlagKey("FLAGGED", true);
                        searchKeys.Add(k);
                        break;
                    case "UNKEYWORD":
                        if (searchArguments.Length > x + 1)
                        {
                            x++;
                            s = searchArguments[x].Replace("\\", "");
                            k = new FlagKey(s, true);
                            searchKeys.Add(k);
                        }
                        else
                        {
                            rejectionInfo = "invalid arguments";
                            return false;
                        }
                        break;
                    case "UNSEEN":
                        k = new FlagKey("SEEN", true);
                        searchKeys.Add(k);
                        break;
                    default:
                        // Any unrecognised word, including a misspelled keyword, is parsed as a
                        // sequence set against the message count, so "*" stands for that count.
                        // Unlike the UID case, a failed parse here rejects the search.
                        if (messageSet.AddSequenceSet(searchArguments[x].Trim(), (uint)messageList.Count))
                            hasSeqKey = true;
                        else
                        {
                            rejectionInfo = "invalid arguments";
                            return false;
                        }

                        break;
                }

            // startIndex and endIndex are 0-based, inclusive positions among the matches, not
            // message numbers. A negative start becomes 0. A negative end becomes count − 1, the
            // highest position any match can reach.
            if (startIndex < 0) startIndex = 0;
            if (endIndex < 0) endIndex = messageList.Count - 1;
            // When neither keys nor sets were given, for example with an empty argument list,
            // searchKeys stays empty. The inner loop then never runs, and the call returns true
            // with no matches.
            if (searchKeys.Count == 0 && (hasSeqKey || hasUidKey)) searchKeys.Add(new AllKey());
            var matchCount = 0;

            MailMessage m = null;

            // The sequence test uses only the position, so it runs before the message is fetched,
            // while the UID test needs the message. If any step for a message throws, the empty
            // catch leaves that message out and scanning goes on with the next one.
            for (var d = 0; d < messageList.Count; d++)
                try
                {
                    if (hasSeqKey && !messageSet.IsSequenceNumberInMessageSet((uint)(d + 1)))
                        continue;

                    m = messageList[d];

                    if (hasUidKey && !messageSet.IsUIDInMessageSet(m.Uid))
                        continue;

                    // Each key is tested in order and the first failure stops. A message counts
                    // only when the last key matches. A search made only of sets gets an AllKey,
                    // so every message in the sets matches.
                    for (var a = 0; a < searchKeys.Count; a++)
                    {
                        k = (SearchKey)searchKeys[a];
                        if (!k.Match(m)) break;

                        if (a == searchKeys.Count - 1)
                        {
                            // matchCount counts every match, including those outside the window,
                            // and scanning never stops early. With startIndex 2 and endIndex 3,
                            // the matches at positions 0 and 1 are counted but skipped. Positions
                            // 2 and 3 are added, and later matches are counted only.
                            if (matchCount >= startIndex && matchCount <= endIndex)
                                matchedMessages.Add(new MessageID(m.Uid, d + 1));
                            matchCount++;
                        }
                    }
                }
                catch { }

            // Parsing succeeded, so the result is true even when nothing matched.
            return true;
        }
    }
}
