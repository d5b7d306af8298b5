using System;

namespace EvbeDex.Common.Utilities
{
    /// <summary>
    /// A duration shown to the minute: whole hours and minutes ("26:05"), seconds dropped.
    /// </summary>
    public class TimeSpanMinutesOnly
    {
        private readonly TimeSpan value;

        public TimeSpanMinutesOnly(TimeSpan value)
        {
            this.value = value;
        }

        public override string ToString()
        {
            TimeSpan span = value.Duration();
            return (value < TimeSpan.Zero ? "-" : "") + (long)span.TotalHours + ":" + span.Minutes.ToString("00");
        }
    }
}
