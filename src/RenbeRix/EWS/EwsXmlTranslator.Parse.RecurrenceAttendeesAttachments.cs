/*
 * Reads EWS-style XML through a forward-only reader held in a field shared by all these overloads,
 * and fills the generated proxy objects: recurrence patterns and ranges, attendees and mailboxes,
 * deleted occurrences, time zone definitions with periods and transitions, and file attachments
 * and attachment ids. Each TryParse expects the reader to sit on the start tag of its element.
 * Most of them read forward until EqualsNodeName matches that element's end tag, so a parent hands
 * the cursor to a child parser and resumes after the child's end tag. Simple values come from
 * remembering the last opened element name and reading the next Text node under it, while list
 * parsers gather children into a List and copy it into an out array. Unknown elements are skipped,
 * and most failed conversions leave the default value in place instead of failing the parse.
 */
using System;
using System.Collections.Generic;
using EWS;

namespace RenbeRix.EWS
{

    public partial class EwsXmlTranslator
    {

        #region Recurrence Parsers
        /// <summary>
        /// Reads the children of a recurrence element, sending each pattern element to its own
        /// overload and storing the result in Item, and each range element to its own overload and
        /// storing the result in Item1. Each child overload consumes its element up to its own end
        /// tag, so this loop resumes on the next sibling. If several patterns or several ranges
        /// appear, the last one of each kind wins. The pattern and range overloads below return
        /// true on every path, so each recognised child is assigned.
        /// </summary>
        protected bool TryParse(out RecurrenceType recurrence)
        {
            // The out value is created before reading so the caller always gets an object, even if
            // the input ends before the closing tag.
            recurrence = new RecurrenceType();

            while (xmlReader.Read())
            {
                // Only the end tag of the recurrence element stops the loop; end tags of nested
                // children fall through and are ignored.
                if (xmlReader.NodeType == System.Xml.XmlNodeType.EndElement
                    && EqualsNodeName(xmlReader.Name, "recurrence"))
                {
                    return true;
                }
                else if (xmlReader.NodeType == System.Xml.XmlNodeType.Element)
                {
                    string nodeName = GetNodeName(xmlReader.Name);
                    // Lowercasing makes the match case-insensitive, e.g. "WeeklyRecurrence" and
                    // "weeklyrecurrence" both hit the same case.
                    switch (nodeName.ToLowerInvariant())
                    {
                        case "dailyrecurrence":
                            DailyRecurrencePatternType dailyRecurrence;
                            if (TryParse(out dailyRecurrence))
                            {
                                recurrence.Item = dailyRecurrence;
                            }
                            break;
                        case "weeklyrecurrence":
                            WeeklyRecurrencePatternType weeklyRecurrence;
                            if (TryParse(out weeklyRecurrence))
                            {
                                recurrence.Item = weeklyRecurrence;
                            }
                            break;
                        case "relativemonthlyrecurrence":
                            RelativeMonthlyRecurrencePatternType relMonthlyRecurrence;
                            if (TryParse(out relMonthlyRecurrence))
                            {
                                recurrence.Item = relMonthlyRecurrence;
                            }
                            break;
                        case "absolutemonthlyrecurrence":
                            AbsoluteMonthlyRecurrencePatternType absMonthlyRecurrence;
                            if (TryParse(out absMonthlyRecurrence))
                            {
                                recurrence.Item = absMonthlyRecurrence;
                            }
                            break;
                        case "relativeyearlyrecurrence":
                            RelativeYearlyRecurrencePatternType relYearlyRecurrence;
                            if (TryParse(out relYearlyRecurrence))
                            {
                                recurrence.Item = relYearlyRecurrence;
                            }
                            break;
                        case "absoluteyearlyrecurrence":
                            AbsoluteYearlyRecurrencePatternType absYearlyRecurrence;
                            if (TryParse(out absYearlyRecurrence))
                            {
                                recurrence.Item = absYearlyRecurrence;
                            }
                            break;

                        // Range elements go into Item1, separate from the pattern in Item, so one
                        // recurrence carries both a pattern and a range.
                        case "enddaterecurrence":
                            EndDateRecurrenceRangeType endDateRecurrence;
                            if (TryParse(out endDateRecurrence))
                            {
                                recurrence.Item1 = endDateRecurrence;
                            }
                            break;
                        case "noendrecurrence":
                            NoEndRecurrenceRangeType noEndRecurrence;
                            if (TryParse(out noEndRecurrence))
                            {
                                recurrence.Item1 = noEndRecurrence;
                            }
                            break;
                        case "numberedrecurrence":
                            NumberedRecurrenceRangeType numberedRecurrence;
                            if (TryParse(out numberedRecurrence))
                            {
                                recurrence.Item1 = numberedRecurrence;
                            }
                            break;
                    }
                }
            }

            // Reached only when the reader runs out of input before the closing tag, and it still
            // reports success with whatever was filled so far.
            return true;
        }

        /// <summary>
        /// Fills Interval from the text of an Interval child, e.g. text "3" gives Interval 3.
        /// Non-numeric or overflowing text fails Int32.TryParse and leaves Interval at its default.
        /// Always returns true.
        /// </summary>
        protected bool TryParse(out DailyRecurrencePatternType dailyRecurrence)
        {
            dailyRecurrence = new DailyRecurrencePatternType();

            // Remembers the most recently opened child element so the following Text node can be
            // matched to it. It is not cleared on end tags, so the name of the last child stays in
            // effect until another element opens.
            string currentElementName = string.Empty;
            int intValue;
            while (xmlReader.Read())
            {
                if (xmlReader.NodeType == System.Xml.XmlNodeType.EndElement
                    && EqualsNodeName(xmlReader.Name, "dailyrecurrence"))
                {
                    return true;
                }
                if (xmlReader.NodeType == System.Xml.XmlNodeType.Element)
                {
                    currentElementName = GetNodeName(xmlReader.Name);
                }
                else if (xmlReader.NodeType == System.Xml.XmlNodeType.Text)
                {
                    // Text is dispatched on the remembered element name, not on the reader's
                    // current name, because on a Text node the reader's Name is empty.
                    switch (currentElementName.ToLowerInvariant())
                    {
                        case "interval":
                            if (Int32.TryParse(xmlReader.Value, out intValue))
                            {
                                dailyRecurrence.Interval = intValue;
                            }
                            break;
                    }
                }
            }

            return true;
        }

        /// <summary>
        /// Reads Interval, DaysOfWeek and FirstDayOfWeek. Interval is converted to int, but the two
        /// day fields are stored as the raw text, e.g. a space-separated day list is kept exactly
        /// as written. Always returns true.
        /// </summary>
        protected bool TryParse(out WeeklyRecurrencePatternType weeklyRecurrence)
        {
            weeklyRecurrence = new WeeklyRecurrencePatternType();

            string currentElementName = string.Empty;
            int intValue;
            while (xmlReader.Read())
            {
                if (xmlReader.NodeType == System.Xml.XmlNodeType.EndElement
                    && EqualsNodeName(xmlReader.Name, "weeklyrecurrence"))
                {
                    return true;
                }
                if (xmlReader.NodeType == System.Xml.XmlNodeType.Element)
                {
                    currentElementName = GetNodeName(xmlReader.Name);
                }
                else if (xmlReader.NodeType == System.Xml.XmlNodeType.Text)
                {
                    switch (currentElementName.ToLowerInvariant())
                    {
                        case "interval":
                            if (Int32.TryParse(xmlReader.Value, out intValue))
                            {
                                weeklyRecurrence.Interval = intValue;
                            }
                            break;
                        case "daysofweek":
                            weeklyRecurrence.DaysOfWeek = xmlReader.Value;
                            break;
                        case "firstdayofweek":
                            weeklyRecurrence.FirstDayOfWeek = xmlReader.Value;
                            break;
                    }
                }
            }

            return true;
        }

        /// <summary>
        /// Reads Interval plus the DayOfWeekIndex and DaysOfWeek enums. Unlike the weekly parser,
        /// DaysOfWeek is converted here to a single DayOfWeekType value. Text that fails any
        /// conversion leaves that field at its default, and the method always returns true.
        /// </summary>
        protected bool TryParse(out RelativeMonthlyRecurrencePatternType relMonthlyRecurrence)
        {
            relMonthlyRecurrence = new RelativeMonthlyRecurrencePatternType();

            string currentElementName = string.Empty;
            int intValue;

            while (xmlReader.Read())
            {
                if (xmlReader.NodeType == System.Xml.XmlNodeType.EndElement
                    && EqualsNodeName(xmlReader.Name, "relativemonthlyrecurrence"))
                {
                    return true;
                }
                if (xmlReader.NodeType == System.Xml.XmlNodeType.Element)
                {
                    currentElementName = GetNodeName(xmlReader.Name);
                }
                else if (xmlReader.NodeType == System.Xml.XmlNodeType.Text)
                {
                    switch (currentElementName.ToLowerInvariant())
                    {
                        case "interval":
                            if (Int32.TryParse(xmlReader.Value, out intValue))
                            {
                                relMonthlyRecurrence.Interval = intValue;
                            }
                            break;
                        case "dayofweekindex":
                            DayOfWeekIndexType dayOfWeekIndexType;
                            // The generic Enum.TryParse without an ignoreCase argument is
                            // case-sensitive and also accepts numeric strings, so the text must
                            // match a member name exactly or be a number; otherwise the field
                            // keeps its default.
                            if (Enum.TryParse(xmlReader.Value, out dayOfWeekIndexType))
                            {
                                relMonthlyRecurrence.DayOfWeekIndex = dayOfWeekIndexType;
                            }
                            break;
                        case "daysofweek":
                            DayOfWeekType dayOfWeekType;
                            // Parsed as one DayOfWeekType value; a comma-separated list of member
                            // names would be combined, but a space-separated list fails and leaves
                            // the default.
                            if (Enum.TryParse<DayOfWeekType>(xmlReader.Value, out dayOfWeekType))
                            {
                                relMonthlyRecurrence.DaysOfWeek = dayOfWeekType;
                            }
                            break;
                    }
                }
            }

            return true;
        }

        /// <summary>
        /// Reads DayOfMonth and Interval as plain integers with no range check, e.g. "31" gives 31
        /// and "0" gives 0. Unparseable text leaves the field at its default, and the method always
        /// returns true.
        /// </summary>
        protected bool TryParse(out AbsoluteMonthlyRecurrencePatternType absMonthlyRecurrence)
        {
            absMonthlyRecurrence = new AbsoluteMonthlyRecurrencePatternType();

            string currentElementName = string.Empty;
            int intValue;
            while (xmlReader.Read())
            {
                if (xmlReader.NodeType == System.Xml.XmlNodeType.EndElement
                    && EqualsNodeName(xmlReader.Name, "absolutemonthlyrecurrence"))
                {
                    return true;
                }
                if (xmlReader.NodeType == System.Xml.XmlNodeType.Element)
                {
                    currentElementName = GetNodeName(xmlReader.Name);
                }
                else if (xmlReader.NodeType == System.Xml.XmlNodeType.Text)
                {
                    switch (currentElementName.ToLowerInvariant())
                    {
                        // The same intValue local is reused for both fields; each successful parse
                        // overwrites it before assignment, so no stale value leaks between cases.
                        case "dayofmonth":
                            if (Int32.TryParse(xmlReader.Value, out intValue))
                            {
                                absMonthlyRecurrence.DayOfMonth = intValue;
                            }
                            break;
                        case "interval":
                            if (Int32.TryParse(xmlReader.Value, out intValue))
                            {
                                absMonthlyRecurrence.Interval = intValue;
                            }
                            break;
                    }
                }
            }

            return true;
        }

        /// <summary>
        /// Reads DaysOfWeek as raw text and converts DayOfWeekIndex and Month through the generic
        /// Enum.TryParse, which is case-sensitive. Failed conversions keep the defaults, and the
        /// method always returns true.
        /// </summary>
        protected bool TryParse(out RelativeYearlyRecurrencePatternType relYearlyRecurrence)
        {
            relYearlyRecurrence = new RelativeYearlyRecurrencePatternType();

            string currentElementName = string.Empty;
            while (xmlReader.Read())
            {
                if (xmlReader.NodeType == System.Xml.XmlNodeType.EndElement
                    && EqualsNodeName(xmlReader.Name, "relativeyearlyrecurrence"))
                {
                    return true;
                }
                if (xmlReader.NodeType == System.Xml.XmlNodeType.Element)
                {
                    currentElementName = GetNodeName(xmlReader.Name);
                }
                else if (xmlReader.NodeType == System.Xml.XmlNodeType.Text)
                {
                    switch (currentElementName.ToLowerInvariant())
                    {
                        case "daysofweek":
                            relYearlyRecurrence.DaysOfWeek = xmlReader.Value;
                            break;
                        case "dayofweekindex":
                            DayOfWeekIndexType dayOfWeekIndex;
                            if (Enum.TryParse(xmlReader.Value, out dayOfWeekIndex))
                            {
                                relYearlyRecurrence.DayOfWeekIndex = dayOfWeekIndex;
                            }
                            break;
                        case "month":
                            MonthNamesType month;
                            if (Enum.TryParse(xmlReader.Value, out month))
                            {
                                relYearlyRecurrence.Month = month;
                            }
                            break;
                    }
                }
            }

            return true;
        }

        /// <summary>
        /// Reads DayOfMonth as an int and Month as a MonthNamesType enum. There is no check that
        /// the day fits the month. Always returns true.
        /// </summary>
        protected bool TryParse(out AbsoluteYearlyRecurrencePatternType absYearlyRecurrence)
        {
            absYearlyRecurrence = new AbsoluteYearlyRecurrencePatternType();

            string currentElementName = string.Empty;
            int intValue;

            while (xmlReader.Read())
            {
                if (xmlReader.NodeType == System.Xml.XmlNodeType.EndElement
                    && EqualsNodeName(xmlReader.Name, "absoluteyearlyrecurrence"))
                {
                    return true;
                }
                if (xmlReader.NodeType == System.Xml.XmlNodeType.Element)
                {
                    currentElementName = GetNodeName(xmlReader.Name);
                }
                else if (xmlReader.NodeType == System.Xml.XmlNodeType.Text)
                {
                    switch (currentElementName.ToLowerInvariant())
                    {
                        case "dayofmonth":
                            if (Int32.TryParse(xmlReader.Value, out intValue))
                            {
                                absYearlyRecurrence.DayOfMonth = intValue;
                            }
                            break;
                        case "month":
                            MonthNamesType month;
                            if (Enum.TryParse(xmlReader.Value, out month))
                            {
                                absYearlyRecurrence.Month = month;
                            }
                            break;
                    }
                }
            }

            return true;
        }

        /// <summary>
        /// Reads StartDate and EndDate with DateTime.TryParse, which uses the current culture. A
        /// value carrying a "Z" or an offset is converted to local time with Kind Local, so the
        /// stored value depends on the machine's time zone. Unparseable text leaves the default
        /// DateTime.
        /// </summary>
        protected bool TryParse(out EndDateRecurrenceRangeType endDateRecurrence)
        {
            endDateRecurrence = new EndDateRecurrenceRangeType();

            DateTime dateValue;
            string currentElementName = string.Empty;
            while (xmlReader.Read())
            {
                if (xmlReader.NodeType == System.Xml.XmlNodeType.EndElement
                    && EqualsNodeName(xmlReader.Name, "enddaterecurrence"))
                {
                    return true;
                }
                if (xmlReader.NodeType == System.Xml.XmlNodeType.Element)
                {
                    currentElementName = GetNodeName(xmlReader.Name);
                }
                else if (xmlReader.NodeType == System.Xml.XmlNodeType.Text)
                {
                    switch (currentElementName.ToLowerInvariant())
                    {
                        case "enddate":
                            // The same dateValue local serves both cases; it is written by each
                            // successful TryParse just before use.
                            if (DateTime.TryParse(xmlReader.Value, out dateValue))
                            {
                                endDateRecurrence.EndDate = dateValue;
                            }
                            break;
                        case "startdate":
                            if (DateTime.TryParse(xmlReader.Value, out dateValue))
                            {
                                endDateRecurrence.StartDate = dateValue;
                            }
                            break;
                    }
                }
            }

            return true;
        }

        /// <summary>
        /// Reads NumberOfOccurrences as an int and StartDate as a DateTime. A negative or zero
        /// count is stored as given, because Int32.TryParse accepts a sign and no check follows.
        /// Always returns true.
        /// </summary>
        protected bool TryParse(out NumberedRecurrenceRangeType numberedRecurrence)
        {
            numberedRecurrence = new NumberedRecurrenceRangeType();

            int intValue;
            DateTime dateValue;
            string currentElementName = string.Empty;
            while (xmlReader.Read())
            {
                if (xmlReader.NodeType == System.Xml.XmlNodeType.EndElement
                    && EqualsNodeName(xmlReader.Name, "numberedrecurrence"))
                {
                    return true;
                }
                if (xmlReader.NodeType == System.Xml.XmlNodeType.Element)
                {
                    currentElementName = GetNodeName(xmlReader.Name);
                }
                else if (xmlReader.NodeType == System.Xml.XmlNodeType.Text)
                {
                    switch (currentElementName.ToLowerInvariant())
                    {
                        case "numberofoccurrences":
                            if (Int32.TryParse(xmlReader.Value, out intValue))
                            {
                                numberedRecurrence.NumberOfOccurrences = intValue;
                            }
                            break;
                        case "startdate":
                            if (DateTime.TryParse(xmlReader.Value, out dateValue))
                            {
                                numberedRecurrence.StartDate = dateValue;
                            }
                            break;
                    }
                }
            }

            return true;
        }

        /// <summary>
        /// Reads only StartDate for an open-ended range. As with the other date fields,
        /// DateTime.TryParse converts offset-bearing text to local time. Always returns true.
        /// </summary>
        protected bool TryParse(out NoEndRecurrenceRangeType noEndRecurrence)
        {
            noEndRecurrence = new NoEndRecurrenceRangeType();

            DateTime startDateValue;
            string currentElementName = string.Empty;
            while (xmlReader.Read())
            {
                if (xmlReader.NodeType == System.Xml.XmlNodeType.EndElement
                    && EqualsNodeName(xmlReader.Name, "NoEndRecurrence"))
                {
                    return true;
                }
                if (xmlReader.NodeType == System.Xml.XmlNodeType.Element)
                {
                    currentElementName = GetNodeName(xmlReader.Name);
                }
                else if (xmlReader.NodeType == System.Xml.XmlNodeType.Text)
                {
                    switch (currentElementName.ToLowerInvariant())
                    {
                        case "startdate":
                            if (DateTime.TryParse(xmlReader.Value, out startDateValue))
                            {
                                noEndRecurrence.StartDate = startDateValue;
                            }
                            break;
                    }
                }
            }

            return true;
        }

        #endregion

        /// <summary>
        /// Collects Attendee children of a list element whose name the caller supplies, so the same
        /// code serves any attendee list. Each Attendee child is parsed by the single-attendee
        /// overload and kept only if that returns true. The method returns true on every path.
        /// </summary>
        protected bool TryParse(out AttendeeType[] requiredAttendees, string rootElementName)
        {
            // Preset so the out parameter is assigned on every path; the real value is written
            // after the loop.
            requiredAttendees = new AttendeeType[0];

            List<AttendeeType> attendees = new List<AttendeeType>();
            while (xmlReader.Read())
            {
                if (xmlReader.NodeType == System.Xml.XmlNodeType.EndElement
                    && EqualsNodeName(xmlReader.Name, rootElementName))
                {
                    // Break instead of return so the collected list is still copied below.
                    break;
                }
                if (xmlReader.NodeType == System.Xml.XmlNodeType.Element)
                {
                    string nodeName = GetNodeName(xmlReader.Name).ToLowerInvariant();
                    AttendeeType attendee;
                    if (nodeName == "attendee"
                        && TryParse(out attendee))
                    {
                        attendees.Add(attendee);
                    }
                }
            }

            // An empty list becomes an empty array, not null, so callers can iterate without a
            // null check.
            requiredAttendees = attendees.ToArray();

            return true;
        }

        /// <summary>
        /// Parses one Attendee: a Mailbox child through the mailbox overload, plus
        /// LastResponseTime, ProposedStart, ProposedEnd and ResponseType from text. Returns false
        /// only when the mailbox parse returns false, in which case the rest of the attendee is not
        /// read and the list parser drops it.
        /// </summary>
        protected bool TryParse(out AttendeeType attendee)
        {
            attendee = new AttendeeType();

            DateTime dateTimeValue;
            string currentElementName = string.Empty;
            while (xmlReader.Read())
            {
                if (xmlReader.NodeType == System.Xml.XmlNodeType.EndElement
                    && EqualsNodeName(xmlReader.Name, "attendee"))
                {
                    return true;
                }
                else if (xmlReader.NodeType == System.Xml.XmlNodeType.Element)
                {
                    currentElementName = GetNodeName(xmlReader.Name);
                    string nodeName = currentElementName.ToLowerInvariant();
                    // The mailbox parser reads up to the Mailbox end tag, so its Name,
                    // EmailAddress and other children never reach the text switch below.
                    if (nodeName == "mailbox")
                    {
                        EmailAddressType mailbox;
                        if (TryParse(out mailbox, "mailbox"))
                        {
                            attendee.Mailbox = mailbox;
                        }
                        else
                        {
                            return false;
                        }
                    }
                }
                else if (xmlReader.NodeType == System.Xml.XmlNodeType.Text)
                {
                    switch (currentElementName.ToLowerInvariant())
                    {
                        case "lastresponsetime":
                            if (DateTime.TryParse(xmlReader.Value, out dateTimeValue))
                            {
                                // The paired Specified flag marks the value as present, because a
                                // DateTime field alone cannot tell an unset value from its
                                // default; it is set only when the parse succeeds.
                                attendee.LastResponseTime = dateTimeValue;
                                attendee.LastResponseTimeSpecified = true;
                            }
                            break;
                        case "proposedend":
                            if (DateTime.TryParse(xmlReader.Value, out dateTimeValue))
                            {
                                attendee.ProposedEnd = dateTimeValue;
                                attendee.ProposedEndSpecified = true;
                            }
                            break;
                        case "proposedstart":
                            if (DateTime.TryParse(xmlReader.Value, out dateTimeValue))
                            {
                                attendee.ProposedStart = dateTimeValue;
                                attendee.ProposedStartSpecified = true;
                            }
                            break;
                        case "responsetype":
                            ResponseTypeType responseType;
                            // Case-sensitive enum match, as elsewhere here; a mismatch leaves both
                            // ResponseType and ResponseTypeSpecified unset.
                            if (Enum.TryParse(xmlReader.Value, out responseType))
                            {
                                attendee.ResponseType = responseType;
                                attendee.ResponseTypeSpecified = true;
                            }
                            break;
                    }
                }
            }

            return true;
        }

        /// <summary>
        /// Parses a container element named by the caller that wraps one Mailbox child, storing
        /// that mailbox in Item. A second Mailbox child would overwrite the first. Returns false
        /// only if the mailbox parse returns false.
        /// </summary>
        protected bool TryParse(out SingleRecipientType recipient, string rootElementName)
        {
            recipient = new SingleRecipientType();

            while (xmlReader.Read())
            {
                if (xmlReader.NodeType == System.Xml.XmlNodeType.EndElement
                    && EqualsNodeName(xmlReader.Name, rootElementName))
                {
                    return true;
                }
                else if (xmlReader.NodeType == System.Xml.XmlNodeType.Element)
                {
                    string nodeName = GetNodeName(xmlReader.Name).ToLowerInvariant();
                    if (nodeName == "mailbox")
                    {
                        EmailAddressType mailbox;
                        // This overload reads until a Mailbox end tag, which matches the child
                        // element being parsed here.
                        if (TryParse(out mailbox))
                        {
                            recipient.Item = mailbox;
                        }
                        else
                        {
                            return false;
                        }
                    }
                }
            }

            return true;
        }

        /// <summary>
        /// Shorthand for the two-argument overload with "mailbox" as the closing element name.
        /// </summary>
        protected bool TryParse(out EmailAddressType mailbox)
        {
            return TryParse(out mailbox, "mailbox");
        }

        /// <summary>
        /// Parses an EmailAddressType from the element named by rootElementName: text children fill
        /// Name, EmailAddress, RoutingType, OriginalDisplayName and MailboxType, and an ItemId
        /// child is handed to its own parser. Returns true on every path, and an unknown child is
        /// skipped.
        /// </summary>
        protected bool TryParse(out EmailAddressType mailbox, string rootElementName)
        {
            mailbox = new EmailAddressType();

            string currentElementName = string.Empty;
            while (xmlReader.Read())
            {
                if (xmlReader.NodeType == System.Xml.XmlNodeType.EndElement
                    && EqualsNodeName(xmlReader.Name, rootElementName))
                {
                    return true;
                }
                else if (xmlReader.NodeType == System.Xml.XmlNodeType.Element)
                {
                    currentElementName = GetNodeName(xmlReader.Name);
                    string nodeName = currentElementName.ToLowerInvariant();
                    // The ItemId child is consumed by its own overload; if that returns false,
                    // ItemId stays unset and parsing of the mailbox continues.
                    if (nodeName == "itemid")
                    {
                        ItemIdType itemId;
                        if (TryParse(out itemId))
                        {
                            mailbox.ItemId = itemId;
                        }
                    }
                }
                else if (xmlReader.NodeType == System.Xml.XmlNodeType.Text)
                {
                    // Because currentElementName is not cleared, text that follows a closed child
                    // is still matched against that child's name; e.g. after the ItemId element it
                    // remains "ItemId", which matches no case.
                    string nodeName = currentElementName.ToLowerInvariant();
                    switch (nodeName)
                    {
                        case "name":
                            mailbox.Name = xmlReader.Value;
                            break;
                        case "emailaddress":
                            mailbox.EmailAddress = xmlReader.Value;
                            break;
                        case "routingtype":
                            mailbox.RoutingType = xmlReader.Value;
                            break;
                        case "mailboxtype":
                            MailboxTypeType mailboxType;
                            // MailboxTypeSpecified is set only on a successful, case-sensitive
                            // match, so an unknown value leaves both fields unset.
                            if (Enum.TryParse(xmlReader.Value, out mailboxType))
                            {
                                mailbox.MailboxType = mailboxType;
                                mailbox.MailboxTypeSpecified = true;
                            }
                            break;
                        case "originaldisplayname":
                            mailbox.OriginalDisplayName = xmlReader.Value;
                            break;
                    }
                }
            }

            return true;
        }

        /// <summary>
        /// Collects DeletedOccurrence children until the DeletedOccurrences end tag. Children whose
        /// parse returns false, such as empty elements or ones with an unreadable Start, are left
        /// out, and the method always returns true with the survivors.
        /// </summary>
        protected bool TryParse(out DeletedOccurrenceInfoType[] deletedOccurrences)
        {
            deletedOccurrences = new DeletedOccurrenceInfoType[0];

            List<DeletedOccurrenceInfoType> occurrences = new List<DeletedOccurrenceInfoType>();
            while (xmlReader.Read())
            {
                if (xmlReader.NodeType == System.Xml.XmlNodeType.EndElement
                    && EqualsNodeName(xmlReader.Name, "deletedoccurrences"))
                {
                    // The loop stops here, and the list is copied into the out array below.
                    break;
                }
                else if (xmlReader.NodeType == System.Xml.XmlNodeType.Element)
                {
                    string nodeName = GetNodeName(xmlReader.Name).ToLowerInvariant();
                    DeletedOccurrenceInfoType occurrence;
                    if (nodeName == "deletedoccurrence"
                        && TryParse(out occurrence))
                    {
                        occurrences.Add(occurrence);
                    }
                }
            }
            deletedOccurrences = occurrences.ToArray();

            return true;
        }

        /// <summary>
        /// Parses one DeletedOccurrence, reading only its Start text. The reader must be on the
        /// element's start tag.
        /// </summary>
        protected bool TryParse(out DeletedOccurrenceInfoType deletedOccurrence)
        {
            deletedOccurrence = new DeletedOccurrenceInfoType();

            // An empty element has no end tag, so the loop below would read past it into the
            // following nodes; returning false makes the list parser skip it.
            if (xmlReader.IsEmptyElement)
            {
                return false;
            }

            string currentElementName = string.Empty;
            while (xmlReader.Read())
            {
                if (xmlReader.NodeType == System.Xml.XmlNodeType.EndElement
                    && EqualsNodeName(xmlReader.Name, "deletedoccurrence"))
                {
                    return true;
                }
                else if (xmlReader.NodeType == System.Xml.XmlNodeType.Element)
                {
                    currentElementName = GetNodeName(xmlReader.Name);
                }
                else if (xmlReader.NodeType == System.Xml.XmlNodeType.Text)
                {
                    string nodeName = currentElementName.ToLowerInvariant();
                    if (nodeName == "start")
                    {
                        DateTime dateValue;
                        // A Start that is not a valid date fails the whole occurrence at once,
                        // leaving the reader inside the element; the list loop then keeps reading
                        // and ignores the remaining children because they are not
                        // DeletedOccurrence elements.
                        if (!DateTime.TryParse(xmlReader.Value, out dateValue))
                        {
                            return false;
                        }
                        deletedOccurrence.Start = dateValue;
                    }
                }
            }

            return true;
        }

        /// <summary>
        /// Parses a time zone definition: Name and Id from attributes, then Periods,
        /// TransitionsGroups and Transitions children through their own overloads. tzElementName
        /// names the closing element so the same code works under different parent names. Returns
        /// false for an empty element or when a child parser returns false.
        /// </summary>
        protected bool TryParse(out TimeZoneDefinitionType timeZone, string tzElementName)
        {
            timeZone = new TimeZoneDefinitionType();

            // Checked before the attribute loop because IsEmptyElement is only meaningful while
            // the reader is on the element node; after MoveToAttribute it reports false.
            if (xmlReader.IsEmptyElement)
            {
                return false;
            }

            // MoveToAttribute moves the cursor onto each attribute in turn. The match uses the
            // attribute's qualified name, lowercased, so a prefixed attribute would not match
            // "name" or "id".
            for (int i = 0; i < xmlReader.AttributeCount; i++)
            {
                xmlReader.MoveToAttribute(i);
                switch (xmlReader.Name.ToLowerInvariant())
                {
                    case "name":
                        timeZone.Name = xmlReader.Value;
                        break;
                    case "id":
                        timeZone.Id = xmlReader.Value;
                        break;
                }
            }

            // The first Read after the attribute loop continues from the element's content, so the
            // attributes are not revisited.
            while (xmlReader.Read())
            {
                if (xmlReader.NodeType == System.Xml.XmlNodeType.EndElement
                    && EqualsNodeName(xmlReader.Name, tzElementName))
                {
                    return true;
                }
                else if (xmlReader.NodeType == System.Xml.XmlNodeType.Element)
                {
                    string nodeName = GetNodeName(xmlReader.Name).ToLowerInvariant();
                    if (nodeName == "periods")
                    {
                        PeriodType[] periods;
                        if (!TryParse(out periods))
                        {
                            return false;
                        }
                        timeZone.Periods = periods;
                    }
                    else if (nodeName == "transitionsgroups")
                    {
                        ArrayOfTransitionsType[] transitionsGroups;
                        if (!TryParse(out transitionsGroups))
                        {
                            return false;
                        }
                        timeZone.TransitionsGroups = transitionsGroups;
                    }
                    else if (nodeName == "transitions")
                    {
                        ArrayOfTransitionsType transitions;
                        // A Transitions element directly under the time zone is parsed with
                        // "transitions" as its closing name, while the same overload is used for
                        // each TransitionsGroup inside TransitionsGroups.
                        if (!TryParse(out transitions, "transitions"))
                        {
                            return false;
                        }
                        timeZone.Transitions = transitions;
                    }
                }
            }

            return true;
        }

        /// <summary>
        /// Collects Period children of a Periods element. An empty Periods element returns true
        /// with an empty array, unlike the time zone parser, which rejects an empty element.
        /// </summary>
        protected bool TryParse(out PeriodType[] periods)
        {
            periods = new PeriodType[0];

            if (xmlReader.IsEmptyElement)
            {
                return true;
            }

            List<PeriodType> periodsList = new List<PeriodType>();
            while (xmlReader.Read())
            {
                if (xmlReader.NodeType == System.Xml.XmlNodeType.EndElement
                    && EqualsNodeName(xmlReader.Name, "periods"))
                {
                    // Break keeps the collected periods for the copy below.
                    break;
                }
                else if (xmlReader.NodeType == System.Xml.XmlNodeType.Element)
                {
                    string nodeName = GetNodeName(xmlReader.Name).ToLowerInvariant();
                    PeriodType period;
                    if (nodeName == "period"
                        && TryParse(out period))
                    {
                        periodsList.Add(period);
                    }
                }
            }

            periods = periodsList.ToArray();

            return true;
        }

        /// <summary>
        /// Reads a Period entirely from its Bias, Name and Id attributes and never calls Read,
        /// leaving the reader on the last attribute for the caller's loop. Bias is kept as the raw
        /// text. Always returns true.
        /// </summary>
        protected bool TryParse(out PeriodType period)
        {
            period = new PeriodType();

            for (int i = 0; i < xmlReader.AttributeCount; i++)
            {
                xmlReader.MoveToAttribute(i);
                switch (xmlReader.Name.ToLowerInvariant())
                {
                    case "bias":
                        period.Bias = xmlReader.Value;
                        break;
                    case "name":
                        period.Name = xmlReader.Value;
                        break;
                    case "id":
                        period.Id = xmlReader.Value;
                        break;
                }
            }

            return true;
        }

        /// <summary>
        /// Collects TransitionsGroup children, each parsed by the transitions overload with
        /// "transitionsgroup" as the closing name. An empty TransitionsGroups element returns an
        /// empty array. Always returns true.
        /// </summary>
        protected bool TryParse(out ArrayOfTransitionsType[] transitionGroups)
        {
            transitionGroups = new ArrayOfTransitionsType[0];

            if (xmlReader.IsEmptyElement)
            {
                return true;
            }

            List<ArrayOfTransitionsType> transitionGroupsList =
                new List<ArrayOfTransitionsType>();
            while (xmlReader.Read())
            {
                if (xmlReader.NodeType == System.Xml.XmlNodeType.EndElement
                    && EqualsNodeName(xmlReader.Name, "transitionsgroups"))
                {
                    break;
                }
                else if (xmlReader.NodeType == System.Xml.XmlNodeType.Element)
                {
                    string nodeName = GetNodeName(xmlReader.Name).ToLowerInvariant();
                    ArrayOfTransitionsType transitionGroup;
                    if (nodeName == "transitionsgroup"
                        && TryParse(out transitionGroup, "transitionsgroup"))
                    {
                        transitionGroupsList.Add(transitionGroup);
                    }
                }
            }

            transitionGroups = transitionGroupsList.ToArray();

            return true;
        }

        /// <summary>
        /// Reads an element holding Transition children: its Id attribute, then each Transition
        /// child. rootElementName names the closing tag, so this serves both TransitionsGroup and
        /// Transitions. Only children named "transition" are collected, and one whose parse returns
        /// false is dropped.
        /// </summary>
        protected bool TryParse(out ArrayOfTransitionsType transitions, string rootElementName)
        {
            transitions = new ArrayOfTransitionsType();

            // Captured before moving to attributes, since IsEmptyElement reports false once the
            // reader is on an attribute.
            bool isEmptyElement = xmlReader.IsEmptyElement;
            for (int i = 0; i < xmlReader.AttributeCount; i++)
            {
                xmlReader.MoveToAttribute(i);
                string attributeName = xmlReader.Name.ToLowerInvariant();
                switch (attributeName)
                {
                    case "id":
                        transitions.Id = xmlReader.Value;
                        break;
                }
            }

            // For an empty element, Items is never assigned and stays at its default, while a
            // non-empty element with no Transition children gets an empty array.
            if (isEmptyElement)
            {
                return true;
            }

            List<TransitionType> transitionsList = new List<TransitionType>();
            while (xmlReader.Read())
            {
                if (xmlReader.NodeType == System.Xml.XmlNodeType.EndElement
                    && EqualsNodeName(xmlReader.Name, rootElementName))
                {
                    break;
                }
                else if (xmlReader.NodeType == System.Xml.XmlNodeType.Element)
                {
                    string nodeName = GetNodeName(xmlReader.Name).ToLowerInvariant();
                    TransitionType transition;
                    if (nodeName == "transition"
                        && TryParse(out transition))
                    {
                        transitionsList.Add(transition);
                    }
                }
            }

            transitions.Items = transitionsList.ToArray();

            return true;
        }

        /// <summary>
        /// Parses one Transition, reading the To child: its Kind attribute becomes To.Kind and its
        /// text becomes To.Value. Other children are read past and ignored. Returns false if Kind
        /// does not parse; otherwise true.
        /// </summary>
        protected bool TryParse(out TransitionType transition)
        {
            transition = new TransitionType();
            // To is created up front so the attribute and text branches below can set its fields
            // without a null check.
            transition.To = new TransitionTargetType();

            string currentLocalName = string.Empty;
            while (xmlReader.Read())
            {
                if (xmlReader.NodeType == System.Xml.XmlNodeType.EndElement
                    && EqualsNodeName(xmlReader.Name, "transition"))
                {
                    break;
                }
                else if (xmlReader.NodeType == System.Xml.XmlNodeType.Element)
                {
                    currentLocalName = GetNodeName(xmlReader.Name);
                    string nodeName = currentLocalName.ToLowerInvariant();
                    if (nodeName == "to")
                    {
                        for (int i = 0; i < xmlReader.AttributeCount; i++)
                        {
                            xmlReader.MoveToAttribute(i);
                            string attributeName = xmlReader.Name.ToLowerInvariant();
                            if (attributeName == "kind")
                            {
                                TransitionTargetKindType kindValue;
                                // An unknown Kind aborts the transition with the reader still
                                // inside it; the surrounding list loop keeps reading and does not
                                // add this transition.
                                if (!Enum.TryParse(xmlReader.Value, out kindValue))
                                {
                                    return false;
                                }
                                transition.To.Kind = kindValue;
                            }
                        }
                    }
                }
                else if (xmlReader.NodeType == System.Xml.XmlNodeType.Text)
                {
                    string nodeName = currentLocalName.ToLowerInvariant();
                    // To.Value is the text of the To element; a Text node of any other child is
                    // ignored.
                    if (nodeName == "to")
                    {
                        transition.To.Value = xmlReader.Value;
                    }
                }
            }

            return true;
        }

        /// <summary>
        /// Collects FileAttachment children of an Attachments element; other children are ignored.
        /// The list is typed as FileAttachmentType, so through array covariance the out array's
        /// runtime type is FileAttachmentType[], and storing any other AttachmentType into it later
        /// throws ArrayTypeMismatchException. A failed attachment makes the whole call return false
        /// and discards the ones already gathered.
        /// </summary>
        protected bool TryParse(out AttachmentType[] attachments)
        {
            attachments = new AttachmentType[0];

            List<FileAttachmentType> attachmentsList = new List<FileAttachmentType>();
            while (xmlReader.Read())
            {
                if (xmlReader.NodeType == System.Xml.XmlNodeType.EndElement
                    && EqualsNodeName(xmlReader.Name, "attachments"))
                {
                    break;
                }
                else if (xmlReader.NodeType == System.Xml.XmlNodeType.Element)
                {
                    string nodeName = GetNodeName(xmlReader.Name).ToLowerInvariant();
                    if (nodeName == "fileattachment")
                    {
                        FileAttachmentType attachment;
                        if (!TryParse(out attachment))
                        {
                            return false;
                        }
                        attachmentsList.Add(attachment);
                    }
                }
            }
            attachments = attachmentsList.ToArray();

            return true;
        }

        /// <summary>
        /// Parses one FileAttachment: an AttachmentId child through its own overload, and the
        /// content, metadata and flag fields from text. Returns false only when the AttachmentId
        /// parse fails; otherwise reads to the FileAttachment end tag and returns true.
        /// </summary>
        protected bool TryParse(out FileAttachmentType fileAttachment)
        {
            fileAttachment = new FileAttachmentType();

            int nonNegativeInt;
            DateTime dateTimeValue;
            bool boolValue;

            string currentElementName = string.Empty;
            while (xmlReader.Read())
            {
                if (xmlReader.NodeType == System.Xml.XmlNodeType.EndElement
                    && EqualsNodeName(xmlReader.Name, "fileattachment"))
                {
                    break;
                }
                else if (xmlReader.NodeType == System.Xml.XmlNodeType.Element)
                {
                    currentElementName = GetNodeName(xmlReader.Name);
                    string nodeName = currentElementName.ToLowerInvariant();
                    if (nodeName == "attachmentid")
                    {
                        AttachmentIdType attachmentId;
                        if (!TryParse(out attachmentId))
                        {
                            return false;
                        }
                        fileAttachment.AttachmentId = attachmentId;
                    }
                }
                else if (xmlReader.NodeType == System.Xml.XmlNodeType.Text)
                {
                    string nodeName = currentElementName.ToLowerInvariant();
                    switch (nodeName)
                    {
                        case "content":
                            // Convert.FromBase64String throws FormatException on malformed text,
                            // so bad content surfaces as an exception from this method rather than
                            // as a false result.
                            fileAttachment.Content = Convert.FromBase64String(xmlReader.Value);
                            break;
                        case "contentid":
                            fileAttachment.ContentId = xmlReader.Value;
                            break;
                        case "contentlocation":
                            fileAttachment.ContentLocation = xmlReader.Value;
                            break;
                        case "contenttype":
                            fileAttachment.ContentType = xmlReader.Value;
                            break;
                        case "iscontactphoto":
                            // bool.TryParse accepts "true" or "false" in any letter case, but not
                            // "1" or "0"; those leave the flag and its Specified marker unset.
                            if (bool.TryParse(xmlReader.Value, out boolValue))
                            {
                                fileAttachment.IsContactPhoto = boolValue;
                                fileAttachment.IsContactPhotoSpecified = true;
                            }
                            break;
                        case "isinline":
                            if (bool.TryParse(xmlReader.Value, out boolValue))
                            {
                                fileAttachment.IsInline = boolValue;
                                fileAttachment.IsInlineSpecified = true;
                            }
                            break;
                        case "lastmodifiedtime":
                            // Like the other date fields, converted with DateTime.TryParse, which
                            // turns offset-bearing text into local time.
                            if (DateTime.TryParse(xmlReader.Value, out dateTimeValue))
                            {
                                fileAttachment.LastModifiedTime = dateTimeValue;
                                fileAttachment.LastModifiedTimeSpecified = true;
                            }
                            break;
                        case "name":
                            fileAttachment.Name = xmlReader.Value;
                            break;
                        case "size":
                            // Int32.TryParse with default style accepts a leading minus, and no
                            // range check follows, so a negative size is stored as given.
                            if (Int32.TryParse(xmlReader.Value, out nonNegativeInt))
                            {
                                fileAttachment.Size = nonNegativeInt;
                                fileAttachment.SizeSpecified = true;
                            }
                            break;
                    }
                }
            }
            return true;
        }

        /// <summary>
        /// Parses an attachment response shape: BodyType, FilterHtmlContent and IncludeMimeContent
        /// from text, and an AdditionalProperties child through its own overload. Each value is
        /// stored with its Specified flag only when its conversion succeeds. Always returns true.
        /// </summary>
        protected bool TryParse(out AttachmentResponseShapeType shape)
        {
            shape = new AttachmentResponseShapeType();

            bool boolValue;

            string currentElementName = string.Empty;
            while (xmlReader.Read())
            {
                if (xmlReader.NodeType == System.Xml.XmlNodeType.EndElement
                    && EqualsNodeName(xmlReader.Name, "attachmentshape"))
                {
                    break;
                }
                else if (xmlReader.NodeType == System.Xml.XmlNodeType.Element)
                {
                    currentElementName = GetNodeName(xmlReader.Name);
                    string nodeName = currentElementName.ToLowerInvariant();

                    if (nodeName == "additionalproperties")
                    {
                        BasePathToElementType[] additionalProperties;
                        // If the property-path parser returns false, AdditionalProperties stays
                        // unset while the rest of the shape is still read.
                        if (TryParse(out additionalProperties))
                        {
                            shape.AdditionalProperties = additionalProperties;
                        }
                    }
                }
                else if (xmlReader.NodeType == System.Xml.XmlNodeType.Text)
                {
                    string nodeName = currentElementName.ToLowerInvariant();

                    switch (nodeName)
                    {
                        case "bodytype":
                            BodyTypeResponseType bodyType;
                            if (Enum.TryParse(xmlReader.Value, out bodyType))
                            {
                                shape.BodyType = bodyType;
                                shape.BodyTypeSpecified = true;
                            }
                            break;
                        case "filterhtmlcontent":
                            if (bool.TryParse(xmlReader.Value, out boolValue))
                            {
                                shape.FilterHtmlContent = boolValue;
                                shape.FilterHtmlContentSpecified = true;
                            }
                            break;
                        case "includemimecontent":
                            if (bool.TryParse(xmlReader.Value, out boolValue))
                            {
                                shape.IncludeMimeContent = boolValue;
                                shape.IncludeMimeContentSpecified = true;
                            }
                            break;
                    }
                }
            }

            return true;
        }

        /// <summary>
        /// Collects AttachmentId children of an AttachmentIds element. Any child without an Id
        /// attribute fails the whole call with false, discarding the ids gathered so far; a list
        /// with no AttachmentId children returns an empty array.
        /// </summary>
        protected bool TryParse(out RequestAttachmentIdType[] attachmentIds)
        {
            attachmentIds = new RequestAttachmentIdType[0];
            List<RequestAttachmentIdType> attachmentIdsList =
                new List<RequestAttachmentIdType>();

            while (xmlReader.Read())
            {
                if (xmlReader.NodeType == System.Xml.XmlNodeType.EndElement
                    && EqualsNodeName(xmlReader.Name, "attachmentids"))
                {
                    break;
                }
                else if (xmlReader.NodeType == System.Xml.XmlNodeType.Element)
                {
                    string nodeName = GetNodeName(xmlReader.Name).ToLowerInvariant();
                    if (nodeName == "attachmentid")
                    {
                        RequestAttachmentIdType attachmentId;
                        if (!TryParse(out attachmentId))
                        {
                            return false;
                        }
                        attachmentIdsList.Add(attachmentId);
                    }
                }
            }

            attachmentIds = attachmentIdsList.ToArray();

            return true;
        }

        /// <summary>
        /// Reads an attachment id from the element's attributes only, without calling Read, so the
        /// caller's loop moves on from the attribute where the reader was left.
        /// </summary>
        protected bool TryParse(out RequestAttachmentIdType attachmentId)
        {
            attachmentId = new RequestAttachmentIdType();

            for (int attributeIndex = 0; attributeIndex < xmlReader.AttributeCount; attributeIndex++)
            {
                xmlReader.MoveToAttribute(attributeIndex);
                string attributeName = xmlReader.Name.ToLowerInvariant();
                if (attributeName == "id")
                {
                    attachmentId.Id = xmlReader.Value;
                    // Returns at the first attribute named "id", so any later duplicate is
                    // ignored.
                    return true;
                }
            }

            // No Id attribute was found, which the list parser treats as a failure of the whole
            // list.
            return false;
        }
    }
}
