/*
 * Parses IMAP sequence-set strings and answers whether a number belongs to the parsed set. It
 * keeps two independent stores, one for message sequence numbers and one for UIDs. The Add methods
 * first check the characters, then split the string on commas. Each single number, and each "*"
 * resolved to the caller's largest value, goes into a hash table. Each colon range becomes a
 * MessageRange in a list. The membership methods check the table first and then scan the ranges.
 * Repeated Add calls add to the stores, and no member removes anything. "*" is resolved when it is
 * added, so a later change to largest does not affect entries already stored.
 */
using System;
using System.Collections;

namespace EvbeDex.ZallaLio.MailStore
{
    /// <summary>
    /// Describes a set of messages as used in the IMAP protocol.
	/// Examples:
	/// 1		single message
	/// 2:100	all message from 2 to 100
	/// 1,2,3,4	list of 1,2,3,4
	/// 7:*		from 7 to end of folder
	/// 1:3,4	list of  1:3 and 4
    /// </summary>
	public class MessageSet
	{
        /// <summary>
        /// Single sequence numbers, each stored with the same UInt32 as key and value. The keys are
        /// boxed UInt32, so a lookup must pass a UInt32: an int of the same number would not match.
        /// </summary>
        private Hashtable messageSequenceHT = new Hashtable();
        /// <summary>
        /// UID counterpart of the single-value table. It is filled only by AddUIDSet.
        /// </summary>
        private Hashtable uidHT = new Hashtable();
        /// <summary>
        /// Sequence ranges in the order they were added. Overlapping or repeated ranges are kept as
        /// they are, which does not change membership results.
        /// </summary>
        private ArrayList messageSequenceRangeList = new ArrayList();
        /// <summary>
        /// UID counterpart of the range list. It is filled only by AddUIDSet.
        /// </summary>
        private ArrayList uidRangeList = new ArrayList();

        /// <summary>
        /// A range whose bounds are both inclusive, or an open-ended range when asterisk is set.
        /// </summary>
        private class MessageRange
        {
            public UInt32 startValue;
            public UInt32 endValue;
            /// <summary>
            /// When asterisk is set, the range is open-ended above startValue and endValue is
            /// ignored.
            /// </summary>
            public bool asterisk;

            public MessageRange(UInt32 startValue, UInt32 endValue, bool asterisk)
            {
                this.startValue = startValue;
                this.endValue   = endValue;
                this.asterisk   = asterisk;
            }

            /// <summary>
            /// For the range 2:100, checks of 2 and 100 return true and 101 returns false. With
            /// asterisk set and startValue 7, the values 7 and 4294967295 both return true.
            /// </summary>
            public bool IsInRange(UInt32 checkValue)
            {
                if (checkValue >= startValue)
                {
                    if (asterisk == false)
                    {
                        if (checkValue <= endValue)
                            return true;
                    }
                    else
                        return true;
                }

                return false;
            }
        }

        /// <summary>
        /// Returns false until AddSequenceSet has stored something. UIDs added through AddUIDSet
        /// are never consulted here.
        /// </summary>
        public bool IsSequenceNumberInMessageSet(UInt32 checkValue)
        {
            // Single values are checked in the table first, and ranges are scanned linearly after
            // that.
            if (messageSequenceHT.Contains(checkValue))
                return true;

            foreach (MessageRange messageRange in messageSequenceRangeList)
            {
                if (messageRange.IsInRange(checkValue))
                    return true;
            }

            return false;
        }

        /// <summary>
        /// Consults only the UID stores, so a number added through AddSequenceSet is not found
        /// here.
        /// </summary>
        public bool IsUIDInMessageSet(UInt32 checkValue)
        {
            if (uidHT.Contains(checkValue))
                return true;

            foreach (MessageRange messageRange in uidRangeList)
            {
                if (messageRange.IsInRange(checkValue))
                    return true;
            }

            return false;
        }

        /// <summary>
        /// Returns true only when every comma piece parses. For example, "1,5:7,*" with largest 40
        /// puts 1 and 40 into the table and adds the closed range 5..7. A null string throws at
        /// Trim, before the try block is reached.
        /// </summary>
        public bool AddSequenceSet(string sequenceSetStr, UInt32 largest)
        {
            // Only digits, commas, colons and "*" pass. Spaces inside the string make the whole
            // set invalid.
            if (IsValidSequenceSet(sequenceSetStr.Trim()) == false)
                return false;

            try
            {
                // Values added before a parse failure stay in the set, even though the call
                // returns false.
                string[] vals = sequenceSetStr.Trim().Split(new char[] { ',' });

                UInt32 first = 0;
                UInt32 last = 0;

                foreach (string val in vals)
                {
                    // Pieces without a colon are single values, and pieces with a colon are
                    // treated as ranges.
                    int colon = val.IndexOf(":");
                    if (colon == -1)
                    {
                        if (val == "*")
                            messageSequenceHT[largest] = largest;
                        else
                        {
                            first = UInt32.Parse(val);
                            messageSequenceHT[first] = first;
                        }
                    }
                    else
                    {
                        string[] innerVals = val.Split(new char[] { ':' });
                        // A piece with more than one colon, such as "1:2:3", splits into three
                        // parts and adds nothing, yet the call can still return true.
                        if (innerVals.Length == 2)
                        {
                            // A lone "*" or "*:*" is the largest number only.
                            if (innerVals[0] == "*" && innerVals[1] == "*")
                                messageSequenceHT[largest] = largest;
                            else
                            {
                                // "*:5" and "5:*" are both stored as 5 and upward.
                                if (innerVals[0] == "*")
                                {
                                    first = UInt32.Parse(innerVals[1]);
                                    messageSequenceRangeList.Add(new MessageRange(first, first, true));
                                }
                                else
                                {
                                    if (innerVals[1] == "*")
                                    {
                                        first = UInt32.Parse(innerVals[0]);
                                        messageSequenceRangeList.Add(new MessageRange(first, first, true));
                                    }
                                    else
                                    {
                                        // With no "*" on either side, both bounds are parsed and
                                        // stored as a closed range.
                                        first = UInt32.Parse(innerVals[0]);
                                        // A reversed range such as "9:3" is kept as given, so it
                                        // matches nothing.
                                        last = UInt32.Parse(innerVals[1]);

                                        messageSequenceRangeList.Add(new MessageRange(first, last, false));
                                    }
                                }
                            }
                        }
                    }
                }
            }
            catch
            {
                // Parse errors on empty pieces such as "1,,2" or an overflowing number make the
                // call return false.
                return false;
            }

            // Reached only when no piece threw, including when some pieces were silently skipped.
            return true;
        }

        /// <summary>
        /// Uses the same parsing rules as AddSequenceSet, but fills the UID table and range list.
        /// Here "*" likewise becomes largest.
        /// </summary>
        public bool AddUIDSet(string uidSetStr, UInt32 largest)
        {
            if (IsValidSequenceSet(uidSetStr.Trim()) == false)
                return false;

            try
            {
                string[] vals = uidSetStr.Trim().Split(new char[] { ',' });

                UInt32 first = 0;
                UInt32 last = 0;

                foreach (string val in vals)
                {
                    int colon = val.IndexOf(":");
                    if (colon == -1)
                    {
                        if (val == "*")
                            uidHT[largest] = largest;
                        else
                        {
                            first = UInt32.Parse(val);
                            uidHT[first] = first;
                        }
                    }
                    else
                    {
                        string[] innerVals = val.Split(new char[] { ':' });
                        if (innerVals.Length == 2)
                        {
                            if (innerVals[0] == "*" && innerVals[1] == "*")
                                uidHT[largest] = largest;
                            else
                            {
                                if (innerVals[0] == "*")
                                {
                                    first = UInt32.Parse(innerVals[1]);
                                    uidRangeList.Add(new MessageRange(first, first, true));
                                }
                                else
                                {
                                    if (innerVals[1] == "*")
                                    {
                                        first = UInt32.Parse(innerVals[0]);
                                        uidRangeList.Add(new MessageRange(first, first, true));
                                    }
                                    else
                                    {
                                        // A reversed UID range such as "9:3" is also stored
                                        // unchanged and matches no value.
                                        first = UInt32.Parse(innerVals[0]);
                                        last = UInt32.Parse(innerVals[1]);

                                        uidRangeList.Add(new MessageRange(first, last, false));
                                    }
                                }
                            }
                        }
                    }
                }
            }
            catch
            {
                // Any parse failure returns false. Pieces already added before the failure stay
                // stored.
                return false;
            }
            return true;
        }

        /// <summary>
        /// This checks characters only, not structure. "1::2" passes here and is then skipped,
        /// because it splits into three parts.
        /// </summary>
        private bool IsValidSequenceSet(string sequenceSetStr)
        {
            //sequence-set    = (seq-number / [seq-number ":" seq-number]) "," *

            for (int i = 0; i < sequenceSetStr.Length; i++)
            {
                // An empty string, or one made only of spaces and trimmed to empty, passes this
                // loop. It then splits into a single empty piece whose UInt32.Parse throws, so the
                // Add call returns false.
                switch (sequenceSetStr[i])
                {
                    case '*':
                    case ',':
                    case '0':
                    case '1':
                    case '2':
                    case '3':
                    case '4':
                    case '5':
                    case '6':
                    case '7':
                    case '8':
                    case '9':
                    case ':':
                        break;

                    default:
                        return false;
                }
            }

            // Reached when every character is a digit, a comma, a colon or "*".
            return true;
        }
    }
}
