/*
 * Turns a named preset such as TODAY, LASTWEEK or QUARTERTODATE into a start and end DateTime,
 * which callers read from DTStart and DTEnd after calling SetDateRange. Every preset is measured
 * from LocalDate, which is worked out again on each read, and the quarter presets also use the
 * Quarters table that the constructor fills. Ends are inclusive: they are set to the last
 * millisecond of the final day (23:59:59.999), not to the next midnight.
 */
using System;
using System.Globalization;

namespace RenbeRix.Reports
{
   public class DateRangeHelper
    {
        private DateTime dtStart;
        private DateTime dtEnd;
        private DateTime[] quarters;

        /// <summary>
        /// Today's date for the current user. When the user is neither a system admin nor
        /// impersonating, the UTC clock is passed through UserInformation.ConvertUtcToLocal and cut
        /// to a date; otherwise the server's DateTime.Today is used.
        /// </summary>
        private DateTime LocalDate
        {
            get
            {
                DateTime dtLocalDate = DateTime.Today;
                if (!Global.CurrentUser.securityFlags.IsSystemAdmin && !Global.IsImpersonating)
                {
                    dtLocalDate = DateTime.UtcNow;
                    return HelperClasses.UserInformation.ConvertUtcToLocal(dtLocalDate).Date;
                }
                return dtLocalDate.Date;
            }
        }
        public DateTime DTStart
        {
            get { return dtStart; }
            set { dtStart = value; }
        }
        public DateTime DTEnd
        {
            get { return dtEnd; }
            set { dtEnd = value; }
        }
        public DateTime[] Quarters
        {
            get { return quarters; }
            set { quarters = value; }
        }
        
       public DateRangeHelper()
        {
            dtStart = new DateTime(); //minvalue
            dtEnd = new DateTime();
            // The invariant culture parses month first, so "4/1/2024" is 1 April; the year comes
            // from the UTC clock at construction time.
            quarters = new DateTime[] { DateTime.Parse("1/1/" + DateTime.UtcNow.Year, CultureInfo.InvariantCulture), DateTime.Parse("4/1/" + DateTime.UtcNow.Year, CultureInfo.InvariantCulture), DateTime.Parse("7/1/" + DateTime.UtcNow.Year, CultureInfo.InvariantCulture), DateTime.Parse("10/1/" + DateTime.UtcNow.Year, CultureInfo.InvariantCulture) };

        }
        /// <summary>
        /// The preset is matched without regard to case. A null parameter throws at
        /// ToUpperInvariant, and an unrecognised one falls to the default range.
        /// </summary>
        public void SetDateRange(string parameter)
        {
            switch (parameter.ToUpperInvariant())
            {
                case "TODAY":
                    {
                        dtStart = LocalDate;
                        dtEnd = LocalDate.Date.AddDays(1).AddMilliseconds(-1);
                        break;
                    }
                case "YESTERDAY":
                    {
                        dtStart = LocalDate.AddDays(-1);
                        dtEnd = LocalDate.Date.AddMilliseconds(-1);
                        break;
                    }
                case "LAST7DAYS":
                    {
                        // Going back six days rather than seven keeps today among the seven days:
                        // on 15 May this covers 9 May through 15 May 23:59:59.999.
                        dtStart = LocalDate.AddDays(-6);
                        dtEnd = LocalDate.AddDays(1).AddMilliseconds(-1);
                        break;
                    }
                case "LAST30DAYS":
                    {
                        dtStart = LocalDate.AddDays(-29);
                        dtEnd = LocalDate.AddDays(1).AddMilliseconds(-1);
                        break;
                    }
                case "WEEKTODATE":
                    {
                        // This preset starts from LocalDate, like the other presets.
                        dtStart = LocalDate;
                        // Walks back to the Sunday on or before today; for example, Wednesday 15
                        // May 2024 gives Sunday 12 May.
                        while (dtStart.DayOfWeek != DayOfWeek.Sunday)
                        {
                            dtStart = dtStart.AddDays(-1);
                        }
                        dtEnd = LocalDate.AddDays(1).AddMilliseconds(-1);
                        break;
                    }
                case "MONTHTODATE":
                    {
                        dtStart = LocalDate;
                        dtStart = new DateTime(dtStart.Year, dtStart.Month, 1);
                        dtEnd = LocalDate.Date.AddDays(1).AddMilliseconds(-1);
                        break;
                    }
                case "QUARTERTODATE":
                    {
                        // Every quarter start on or before today overwrites dtStart, so the latest
                        // one wins; on 15 May that is 1 April.
                        for (int i = 0; i < quarters.Length; i++)
                        {
                            if (LocalDate >= quarters[i])
                            {
                                dtStart = quarters[i];
                            }
                        }
                        dtEnd = LocalDate.Date.AddDays(1).AddMilliseconds(-1);
                        break;
                    }
                case "YEARTODATE":
                    {
                        dtStart = LocalDate;
                        dtStart = new DateTime(dtStart.Year, 1, 1);
                        dtEnd = LocalDate.Date.AddDays(1).AddMilliseconds(-1);
                        break;
                    }
                case "LASTWEEK":
                    {
                        dtStart = LocalDate;
                        dtEnd = LocalDate.Date.AddDays(1).AddMilliseconds(-1);
                        // Moves the end-of-today value back to the most recent Sunday while
                        // keeping its 23:59:59.999 time; stepping one more day back gives the
                        // Saturday that closes the previous full Sunday-to-Saturday week.
                        while (dtEnd.DayOfWeek != DayOfWeek.Sunday)
                        {
                            dtEnd = dtEnd.AddDays(-1);
                        }
                        dtEnd = dtEnd.AddDays(-1);
                        dtStart = dtEnd.Date;
                        // Example: on Wednesday 15 May 2024 the end is Saturday 11 May
                        // 23:59:59.999, and this walk sets the start to Sunday 5 May. When run on
                        // a Sunday, the week that just ended is returned.
                        while (dtStart.DayOfWeek != DayOfWeek.Sunday)
                        {
                            dtStart = dtStart.AddDays(-1);
                        }
                        break;
                    }
                case "LASTMONTH":
                    {
                        dtStart = LocalDate;
                        dtEnd = LocalDate.AddDays(1).AddMilliseconds(-1);
                        // January wraps to December of the year before; for example, 15 January
                        // 2024 gives 1 December 2023.
                        if (dtStart.Month == 1)
                        {
                            dtStart = new DateTime(dtStart.Year - 1, 12, 1);
                        }
                        else
                        {
                            dtStart = new DateTime(dtStart.Year, dtStart.Month - 1, 1);
                        }
                        // This end is the last millisecond of the last day, like the end-of-day
                        // value the other presets use.
                        dtEnd = new DateTime(dtStart.Year, dtStart.Month, DateTime.DaysInMonth(dtStart.Year, dtStart.Month)).AddDays(1).AddMilliseconds(-1);
                        break;
                    }
                case "LASTQUARTER":
                    {
                        // Each quarter start on or before today sets the range to the quarter
                        // ending just before it, and later matches overwrite earlier ones; a match
                        // on the first quarter reaches back to the fourth quarter's start in the
                        // previous year. On 15 May 2024, 1 January first gives 1 October 2023 to
                        // 31 December 2023 23:59:59.999, then 1 April replaces it with 1 January
                        // to 31 March 23:59:59.999.
                        for (int i = 0; i < quarters.Length; i++)
                        {
                            if (LocalDate >= quarters[i])
                            {
                                if (quarters[i].Month < 4 && quarters.Length >= 3)
                                {
                                    dtStart = new DateTime(quarters[3].Year - 1, quarters[3].Month, quarters[3].Day);
                                }
                                else
                                {
                                    dtStart = quarters[i - 1];
                                }
                                dtEnd = quarters[i].AddMilliseconds(-1);
                            }
                        }
                        break;
                    }
                case "LASTYEAR":
                    {
                        dtStart = LocalDate;
                        dtEnd = LocalDate.AddMilliseconds(-1);
                        dtStart = new DateTime(dtStart.Year - 1, 1, 1);
                        // Runs from 1 January to the last millisecond of 31 December of the
                        // previous year.
                        dtEnd = new DateTime(dtStart.Year, 12, 31).AddDays(1).AddMilliseconds(-1);
                        break;
                    }
                default:
                    {
                        // Any other parameter gives the seven whole days before today: the start
                        // is seven days back and the end is the last millisecond of yesterday.
                        dtStart = LocalDate.AddDays( -7);
                        dtEnd = LocalDate.AddMilliseconds(-1);
                        break;
                    }
            }
        }
    }
}
