using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text;

namespace EvbeDex.Standards.Calendaring
{
    /// <summary>
    /// An RRULE (RFC 5545): FREQ (DAILY, WEEKLY, MONTHLY, YEARLY) with INTERVAL, COUNT, UNTIL,
    /// WKST, BYDAY (plain in Days, with an ordinal in XthDays), BYMONTHDAY, BYMONTH and BYSETPOS.
    /// A rule whose Frequency is None does not repeat. Until is DateTime.MinValue when not set.
    /// </summary>
    [Serializable]
    public class RecurringRule
    {
        public enum FrequencyTypes
        {
            None = 0,
            Daily,
            Weekly,
            Monthly,
            Yearly,
            // Named by the calendar views' icon choice; no RRULE FREQ has them, so a rule never
            // gets one from Parse, and one set by hand does not repeat.
            YearNthDay,
            YearNthWeekday,
            MonthNthDay,
            EveryWeekday,
            WorkDayEveryCurrentMonthOfQuarter,
            Quarterly,
            WorkDayOfCurrentMonth
        }

        private const int MaxPeriods = 10000;
        private static readonly string[] DayCodes = { "SU", "MO", "TU", "WE", "TH", "FR", "SA" };

        public FrequencyTypes Frequency = FrequencyTypes.None;
        public int Interval = 1;
        public int Count;
        public DateTime Until = DateTime.MinValue;
        public DayOfWeek WeekStart = DayOfWeek.Monday;
        public DayOfWeek[] Days;
        public XthDay[] XthDays;
        public int[] MonthDays;
        public int[] Months;
        public int[] SetPos;

        public RecurringRule()
        {
        }

        public RecurringRule(FrequencyTypes frequency, int interval)
        {
            Frequency = frequency;
            Interval = interval;
        }

        public void SetDays(params DayOfWeek[] days)
        {
            Days = days;
        }

        public void SetXthDays(params XthDay[] days)
        {
            XthDays = days;
        }

        public void SetMonthDays(params int[] days)
        {
            MonthDays = days;
        }

        public void SetMonths(params int[] months)
        {
            Months = months;
        }

        public void SetSetPos(params int[] positions)
        {
            SetPos = positions;
        }

        private bool Repeats
        {
            get { return Frequency != FrequencyTypes.None && Frequency <= FrequencyTypes.Yearly; }
        }

        public static RecurringRule Parse(string value)
        {
            RecurringRule rule = new RecurringRule();
            List<DayOfWeek> days = new List<DayOfWeek>();
            List<XthDay> xthDays = new List<XthDay>();
            foreach (string part in value.Split(';'))
            {
                int eq = part.IndexOf('=');
                if (eq <= 0)
                    continue;
                string name = part.Substring(0, eq).Trim().ToUpperInvariant();
                string val = part.Substring(eq + 1).Trim().ToUpperInvariant();
                switch (name)
                {
                    case "FREQ":
                        FrequencyTypes frequency;
                        rule.Frequency = Enum.TryParse(val, true, out frequency) && frequency <= FrequencyTypes.Yearly ? frequency : FrequencyTypes.None;
                        break;
                    case "INTERVAL": int.TryParse(val, out rule.Interval); if (rule.Interval < 1) rule.Interval = 1; break;
                    case "COUNT": int.TryParse(val, out rule.Count); break;
                    case "UNTIL":
                        DateTime until;
                        string u = val.TrimEnd('Z');
                        if (DateTime.TryParseExact(u, "yyyyMMdd'T'HHmmss", CultureInfo.InvariantCulture, DateTimeStyles.None, out until) ||
                            DateTime.TryParseExact(u, "yyyyMMdd", CultureInfo.InvariantCulture, DateTimeStyles.None, out until))
                            rule.Until = u.Length == 8 ? until.AddDays(1).AddTicks(-1) : until;
                        break;
                    case "WKST":
                        int wkst = Array.IndexOf(DayCodes, val);
                        if (wkst >= 0)
                            rule.WeekStart = (DayOfWeek)wkst;
                        break;
                    case "BYDAY":
                        foreach (string day in val.Split(','))
                        {
                            string code = day.Trim();
                            int dow = code.Length >= 2 ? Array.IndexOf(DayCodes, code.Substring(code.Length - 2)) : -1;
                            if (dow < 0)
                                continue;
                            int ordinal;
                            if (code.Length > 2 && int.TryParse(code.Substring(0, code.Length - 2), NumberStyles.AllowLeadingSign, CultureInfo.InvariantCulture, out ordinal) && ordinal != 0)
                                xthDays.Add(new XthDay((DayOfWeek)dow, ordinal));
                            else
                                days.Add((DayOfWeek)dow);
                        }
                        break;
                    case "BYMONTHDAY": rule.MonthDays = Numbers(val); break;
                    case "BYMONTH": rule.Months = Numbers(val); break;
                    case "BYSETPOS": rule.SetPos = Numbers(val); break;
                }
            }
            if (days.Count > 0)
                rule.Days = days.ToArray();
            if (xthDays.Count > 0)
                rule.XthDays = xthDays.ToArray();
            return rule;
        }

        private static int[] Numbers(string value)
        {
            List<int> numbers = new List<int>();
            foreach (string item in value.Split(','))
            {
                int n;
                if (int.TryParse(item.Trim(), NumberStyles.AllowLeadingSign, CultureInfo.InvariantCulture, out n))
                    numbers.Add(n);
            }
            return numbers.ToArray();
        }

        /// <summary>
        /// The RRULE value, or "" when the rule does not repeat.
        /// </summary>
        public override string ToString()
        {
            if (!Repeats)
                return "";
            StringBuilder sb = new StringBuilder("FREQ=" + Frequency.ToString().ToUpperInvariant());
            if (Interval > 1)
                sb.Append(";INTERVAL=").Append(Interval);
            if (Count > 0)
                sb.Append(";COUNT=").Append(Count);
            if (Until != DateTime.MinValue)
                sb.Append(";UNTIL=").Append(Until.ToString("yyyyMMdd'T'HHmmss'Z'", CultureInfo.InvariantCulture));
            List<string> byDay = new List<string>();
            if (Days != null)
                byDay.AddRange(Days.Select(d => DayCodes[(int)d]));
            if (XthDays != null)
                byDay.AddRange(XthDays.Select(x => x.Occurence.ToString(CultureInfo.InvariantCulture) + DayCodes[(int)x.Day]));
            if (byDay.Count > 0)
                sb.Append(";BYDAY=").Append(string.Join(",", byDay));
            if (MonthDays != null && MonthDays.Length > 0)
                sb.Append(";BYMONTHDAY=").Append(string.Join(",", MonthDays));
            if (Months != null && Months.Length > 0)
                sb.Append(";BYMONTH=").Append(string.Join(",", Months));
            if (SetPos != null && SetPos.Length > 0)
                sb.Append(";BYSETPOS=").Append(string.Join(",", SetPos));
            if (WeekStart != DayOfWeek.Monday)
                sb.Append(";WKST=").Append(DayCodes[(int)WeekStart]);
            return sb.ToString();
        }

        /// <summary>
        /// In words, e.g. "Every 2 weeks on Monday, Friday until 5/1/2026", for a series
        /// starting at start.
        /// </summary>
        public string Describe(DateTime start)
        {
            if (!Repeats)
                return "";
            string[] units = { "", "day", "week", "month", "year" };
            string unit = units[(int)Frequency];
            StringBuilder sb = new StringBuilder(Interval > 1 ? "Every " + Interval + " " + unit + "s" : "Every " + unit);
            List<string> on = new List<string>();
            if (XthDays != null)
                on.AddRange(XthDays.Select(x => (x.Occurence == -1 ? "last" : Ordinal(x.Occurence)) + " " + x.Day));
            if (Days != null)
                on.AddRange(Days.Select(d => d.ToString()));
            if (MonthDays != null)
                on.AddRange(MonthDays.Select(d => "day " + d));
            if (on.Count > 0)
                sb.Append(" on ").Append(string.Join(", ", on));
            if (Months != null && Months.Length > 0)
                sb.Append(" in ").Append(string.Join(", ", Months.Select(m => CultureInfo.InvariantCulture.DateTimeFormat.GetMonthName(m))));
            if (SetPos != null && SetPos.Length > 0)
                sb.Append(" (occurrence ").Append(string.Join(", ", SetPos.Select(p => p == -1 ? "last" : Ordinal(p)))).Append(")");
            sb.Append(" at ").Append(start.ToShortTimeString());
            sb.Append(" starting ").Append(start.ToShortDateString());
            if (Count > 0)
                sb.Append(", ").Append(Count).Append(" times");
            if (Until != DateTime.MinValue)
                sb.Append(" until ").Append(Until.ToShortDateString());
            return sb.ToString();
        }

        private static string Ordinal(int n)
        {
            int abs = Math.Abs(n);
            string suffix = abs % 100 >= 11 && abs % 100 <= 13 ? "th" : abs % 10 == 1 ? "st" : abs % 10 == 2 ? "nd" : abs % 10 == 3 ? "rd" : "th";
            return n + suffix;
        }

        /// <summary>
        /// All occurrences of a series starting at start, within COUNT and UNTIL (at most the
        /// occurrences of 10000 periods for a series without either).
        /// </summary>
        public DateTime[] GetDates(DateTime start)
        {
            return GetOccurrences(start, DateTime.MaxValue).ToArray();
        }

        /// <summary>
        /// The occurrences of a series starting at start, up to and including end. A rule that
        /// does not repeat gives start alone.
        /// </summary>
        public List<DateTime> GetOccurrences(DateTime start, DateTime end)
        {
            List<DateTime> result = new List<DateTime>();
            if (!Repeats)
            {
                if (start <= end)
                    result.Add(start);
                return result;
            }
            int interval = Math.Max(1, Interval);
            DateTime last = Until != DateTime.MinValue && Until < end ? Until : end;
            DateTime weekStart = start.Date.AddDays(-(((int)start.DayOfWeek - (int)WeekStart + 7) % 7));
            for (int period = 0; period < MaxPeriods; period++)
            {
                DateTime periodStart;
                try
                {
                    switch (Frequency)
                    {
                        case FrequencyTypes.Daily: periodStart = start.Date.AddDays((double)period * interval); break;
                        case FrequencyTypes.Weekly: periodStart = weekStart.AddDays(7.0 * period * interval); break;
                        case FrequencyTypes.Monthly: periodStart = new DateTime(start.Year, start.Month, 1).AddMonths(period * interval); break;
                        default: periodStart = new DateTime(start.Year, 1, 1).AddYears(period * interval); break;
                    }
                }
                catch (ArgumentOutOfRangeException)
                {
                    break;
                }
                if (periodStart > last)
                    break;

                List<DateTime> candidates = Expand(start, periodStart).Distinct().ToList();
                candidates.Sort();
                if (SetPos != null && SetPos.Length > 0)
                    candidates = ApplySetPos(candidates);
                foreach (DateTime day in candidates)
                {
                    if (day.Date > DateTime.MaxValue.Date.AddDays(-1))
                        return result;
                    DateTime candidate = day.Date.Add(start.TimeOfDay);
                    if (candidate < start)
                        continue;
                    if (candidate > last || (Count > 0 && result.Count >= Count))
                        return result;
                    result.Add(candidate);
                }
            }
            return result;
        }

        private List<DateTime> ApplySetPos(List<DateTime> candidates)
        {
            List<DateTime> chosen = new List<DateTime>();
            foreach (int pos in SetPos)
            {
                int index = pos > 0 ? pos - 1 : candidates.Count + pos;
                if (pos != 0 && index >= 0 && index < candidates.Count)
                    chosen.Add(candidates[index]);
            }
            chosen.Sort();
            return chosen.Distinct().ToList();
        }

        /// <summary>
        /// The days of one period (a day, a week, a month or a year) the BY* parts select.
        /// </summary>
        private List<DateTime> Expand(DateTime start, DateTime periodStart)
        {
            List<DateTime> days = new List<DateTime>();
            bool hasDays = (Days != null && Days.Length > 0) || (XthDays != null && XthDays.Length > 0);
            bool hasMonthDays = MonthDays != null && MonthDays.Length > 0;
            bool hasMonths = Months != null && Months.Length > 0;
            switch (Frequency)
            {
                case FrequencyTypes.Daily:
                    days.Add(periodStart);
                    break;
                case FrequencyTypes.Weekly:
                    for (int i = 0; i < 7; i++)
                    {
                        DateTime day = periodStart.AddDays(i);
                        if (hasDays ? MatchesDay(day) : day.DayOfWeek == start.DayOfWeek)
                            days.Add(day);
                    }
                    return FilterMonths(days);
                case FrequencyTypes.Monthly:
                    days.AddRange(ExpandMonth(start, periodStart, hasDays, hasMonthDays));
                    break;
                default:
                    if (hasMonths)
                    {
                        foreach (int month in Months)
                        {
                            if (month >= 1 && month <= 12)
                                days.AddRange(ExpandMonth(start, periodStart.AddMonths(month - 1), hasDays, hasMonthDays));
                        }
                        return days;
                    }
                    if (hasMonthDays)
                    {
                        for (int month = 0; month < 12; month++)
                            days.AddRange(ExpandMonth(start, periodStart.AddMonths(month), hasDays, true));
                        return days;
                    }
                    if (hasDays)
                    {
                        int daysInYear = DateTime.IsLeapYear(periodStart.Year) ? 366 : 365;
                        days.AddRange(WeekdaysIn(periodStart, daysInYear));
                        return days;
                    }
                    if (start.Day <= DateTime.DaysInMonth(periodStart.Year, start.Month))
                        days.Add(new DateTime(periodStart.Year, start.Month, start.Day));
                    return days;
            }
            // DAILY and MONTHLY: the other BY* parts limit.
            return days.Where(d => (!hasMonths || Months.Contains(d.Month)) &&
                (!hasMonthDays || MatchesMonthDay(d)) &&
                (Frequency != FrequencyTypes.Daily || !hasDays || MatchesDay(d))).ToList();
        }

        private List<DateTime> ExpandMonth(DateTime start, DateTime monthStart, bool hasDays, bool hasMonthDays)
        {
            int daysInMonth = DateTime.DaysInMonth(monthStart.Year, monthStart.Month);
            List<DateTime> days = new List<DateTime>();
            if (hasDays)
            {
                days.AddRange(WeekdaysIn(monthStart, daysInMonth));
                if (hasMonthDays)
                    days = days.Where(MatchesMonthDay).ToList();
            }
            else if (hasMonthDays)
            {
                foreach (int day in MonthDays)
                {
                    int d = day > 0 ? day : daysInMonth + day + 1;
                    if (day != 0 && d >= 1 && d <= daysInMonth)
                        days.Add(monthStart.AddDays(d - 1));
                }
            }
            else if (start.Day <= daysInMonth)
                days.Add(monthStart.AddDays(start.Day - 1));
            return days;
        }

        /// <summary>
        /// The days of a span (a month or a year) that BYDAY selects: every matching weekday for
        /// Days, the n-th (from the end when negative) matching weekday for XthDays.
        /// </summary>
        private List<DateTime> WeekdaysIn(DateTime spanStart, int length)
        {
            List<DateTime> days = new List<DateTime>();
            for (int i = 0; i < length; i++)
            {
                DateTime day = spanStart.AddDays(i);
                if (Days != null && Days.Contains(day.DayOfWeek))
                    days.Add(day);
            }
            if (XthDays != null)
            {
                foreach (XthDay xth in XthDays)
                {
                    List<DateTime> matches = new List<DateTime>();
                    for (int i = 0; i < length; i++)
                    {
                        if (spanStart.AddDays(i).DayOfWeek == xth.Day)
                            matches.Add(spanStart.AddDays(i));
                    }
                    int index = xth.Occurence > 0 ? xth.Occurence - 1 : matches.Count + xth.Occurence;
                    if (xth.Occurence != 0 && index >= 0 && index < matches.Count)
                        days.Add(matches[index]);
                }
            }
            return days;
        }

        private bool MatchesDay(DateTime day)
        {
            return (Days != null && Days.Contains(day.DayOfWeek)) || (XthDays != null && XthDays.Any(x => x.Day == day.DayOfWeek));
        }

        private bool MatchesMonthDay(DateTime day)
        {
            int daysInMonth = DateTime.DaysInMonth(day.Year, day.Month);
            return MonthDays.Any(d => d == day.Day || (d < 0 && daysInMonth + d + 1 == day.Day));
        }

        private List<DateTime> FilterMonths(List<DateTime> days)
        {
            return Months == null || Months.Length == 0 ? days : days.Where(d => Months.Contains(d.Month)).ToList();
        }
    }
}
