using System;
using System.Collections.Generic;
using System.Globalization;

namespace EvbeDex.Standards.Calendaring
{
    /// <summary>
    /// An RRULE: FREQ (DAILY, WEEKLY, MONTHLY, YEARLY) with INTERVAL, COUNT, UNTIL, BYDAY and
    /// BYMONTHDAY.
    /// </summary>
    [Serializable]
    public class RecurrenceRule
    {
        private const int MaxOccurrences = 10000;

        public string Frequency = "";
        public int Interval = 1;
        public int Count;
        public DateTime Until = DateTime.MaxValue;
        public List<string> ByDay = new List<string>();
        public List<int> ByMonthDay = new List<int>();
        private string text = "";

        public static RecurrenceRule Parse(string value)
        {
            RecurrenceRule rule = new RecurrenceRule { text = value };
            foreach (string part in value.Split(';'))
            {
                int eq = part.IndexOf('=');
                if (eq <= 0)
                    continue;
                string name = part.Substring(0, eq).Trim().ToUpperInvariant();
                string val = part.Substring(eq + 1).Trim().ToUpperInvariant();
                switch (name)
                {
                    case "FREQ": rule.Frequency = val; break;
                    case "INTERVAL": int.TryParse(val, out rule.Interval); if (rule.Interval < 1) rule.Interval = 1; break;
                    case "COUNT": int.TryParse(val, out rule.Count); break;
                    case "UNTIL":
                        DateTime until;
                        string u = val.TrimEnd('Z');
                        if (DateTime.TryParseExact(u, "yyyyMMdd'T'HHmmss", CultureInfo.InvariantCulture, DateTimeStyles.None, out until) ||
                            DateTime.TryParseExact(u, "yyyyMMdd", CultureInfo.InvariantCulture, DateTimeStyles.None, out until))
                            rule.Until = u.Length == 8 ? until.AddDays(1).AddTicks(-1) : until;
                        break;
                    case "BYDAY": rule.ByDay.AddRange(val.Split(',')); break;
                    case "BYMONTHDAY":
                        foreach (string day in val.Split(','))
                        {
                            int d;
                            if (int.TryParse(day, out d))
                                rule.ByMonthDay.Add(d);
                        }
                        break;
                }
            }
            return rule;
        }

        public override string ToString()
        {
            return text;
        }

        /// <summary>
        /// The occurrences starting at start (the first is start itself) up to and including end.
        /// </summary>
        public List<DateTime> GetOccurrences(DateTime start, DateTime end)
        {
            List<DateTime> result = new List<DateTime>();
            int produced = 0;
            for (int period = 0; period < MaxOccurrences; period++)
            {
                DateTime periodStart;
                switch (Frequency)
                {
                    case "DAILY": periodStart = start.AddDays((double)period * Interval); break;
                    case "WEEKLY": periodStart = start.AddDays(7.0 * period * Interval); break;
                    case "MONTHLY": periodStart = start.AddMonths(period * Interval); break;
                    case "YEARLY": periodStart = start.AddYears(period * Interval); break;
                    default:
                        if (start <= end)
                            result.Add(start);
                        return result;
                }
                if (periodStart > end && (Frequency != "WEEKLY" || periodStart.AddDays(-7) > end))
                    break;

                List<DateTime> candidates = Expand(start, periodStart);
                candidates.Sort();
                foreach (DateTime candidate in candidates)
                {
                    if (candidate < start)
                        continue;
                    if (candidate > Until || (Count > 0 && produced >= Count) || candidate > end)
                        return result;
                    produced++;
                    result.Add(candidate);
                }
            }
            return result;
        }

        private List<DateTime> Expand(DateTime start, DateTime periodStart)
        {
            List<DateTime> dates = new List<DateTime>();
            if (Frequency == "WEEKLY" && ByDay.Count > 0)
            {
                DateTime weekStart = periodStart.AddDays(-(int)periodStart.DayOfWeek);
                foreach (string day in ByDay)
                {
                    int dow = DayIndex(day);
                    if (dow >= 0)
                        dates.Add(weekStart.AddDays(dow));
                }
            }
            else if (Frequency == "MONTHLY" && ByMonthDay.Count > 0)
            {
                int daysInMonth = DateTime.DaysInMonth(periodStart.Year, periodStart.Month);
                DateTime monthStart = new DateTime(periodStart.Year, periodStart.Month, 1).Add(start.TimeOfDay);
                foreach (int day in ByMonthDay)
                {
                    int d = day > 0 ? day : daysInMonth + day + 1;
                    if (d >= 1 && d <= daysInMonth)
                        dates.Add(monthStart.AddDays(d - 1));
                }
            }
            else if (Frequency == "MONTHLY" && ByDay.Count > 0)
            {
                DateTime monthStart = new DateTime(periodStart.Year, periodStart.Month, 1).Add(start.TimeOfDay);
                int daysInMonth = DateTime.DaysInMonth(periodStart.Year, periodStart.Month);
                foreach (string day in ByDay)
                {
                    int dow = DayIndex(day);
                    int ordinal;
                    if (dow < 0 || !int.TryParse(day.Substring(0, day.Length - 2).Replace("+", ""), out ordinal))
                        ordinal = 0;
                    List<DateTime> matches = new List<DateTime>();
                    for (int d = 0; d < daysInMonth; d++)
                    {
                        if ((int)monthStart.AddDays(d).DayOfWeek == dow)
                            matches.Add(monthStart.AddDays(d));
                    }
                    if (ordinal == 0)
                        dates.AddRange(matches);
                    else if (ordinal > 0 && ordinal <= matches.Count)
                        dates.Add(matches[ordinal - 1]);
                    else if (ordinal < 0 && -ordinal <= matches.Count)
                        dates.Add(matches[matches.Count + ordinal]);
                }
            }
            else
                dates.Add(periodStart);
            return dates;
        }

        private static int DayIndex(string day)
        {
            string code = day.Length >= 2 ? day.Substring(day.Length - 2) : day;
            return Array.IndexOf(new[] { "SU", "MO", "TU", "WE", "TH", "FR", "SA" }, code);
        }
    }
}
