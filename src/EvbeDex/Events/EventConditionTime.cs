using System;
using System.Collections.Generic;
using System.Globalization;

namespace EvbeDex.Events
{
    /// <summary>
    /// Holds while the current GMT time of day is "Between" (or "Outside") Value1 and Value2,
    /// times of day in ticks, as the alert page stores its time-of-day condition.
    /// </summary>
    [Serializable]
    public class EventConditionTime : EventCondition
    {
        public EventConditionTime()
        {
        }

        public EventConditionTime(string name, string key) : base(name, key)
        {
        }

        public override List<string> GetConditions()
        {
            return new List<string> { "Between", "Outside" };
        }

        public override object GetValue1()
        {
            return long.Parse(Value1, CultureInfo.InvariantCulture);
        }

        public override object GetValue2()
        {
            return long.Parse(Value2, CultureInfo.InvariantCulture);
        }

        public override bool IsMet(EventArgument argument)
        {
            long start, end;
            if (!long.TryParse(Value1, NumberStyles.Integer, CultureInfo.InvariantCulture, out start) || !long.TryParse(Value2, NumberStyles.Integer, CultureInfo.InvariantCulture, out end))
                return false;
            long day = TimeSpan.TicksPerDay, now = DateTime.UtcNow.TimeOfDay.Ticks;
            start = ((start % day) + day) % day;
            end = ((end % day) + day) % day;
            bool inside = start <= end ? now >= start && now <= end : now >= start || now <= end;
            return Operator == "Outside" ? !inside : inside;
        }
    }
}
