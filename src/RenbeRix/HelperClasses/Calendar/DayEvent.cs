/*
 * Holds one calendar event's start and stop times and descriptive text, and renders it as a
 * clickable HTML entry for a calendar view. CreateLink picks one of three layouts based on
 * IsAllDayEvent and on whether start and stop share a time of day, and overwrites the title field
 * on every call. CompareTo orders events by start time so collections of them can be sorted
 * chronologically.
 */
using System;
using RenbeRix.HelperClasses;
using EvbeDex.Common;
using EvbeDex.HyperControls;
using System.Web;
using System.Web.UI.WebControls;

namespace RenbeRix.HelperClasses.Calendar
{
    public class DayEvent : IComparable
    {
        public DateTime EventDateStart;
        public DateTime EventDateStop;
        public string Name;
        public string Link;
        public string Location;
        public string icon;
        public string title;
        public string guid;
        public bool Shown;

        public DayEvent()
        {
        }

        public DayEvent(string guid, DateTime eventDateStart, DateTime eventDateStop, string name, string location, string icon, string link, string title)
        {
            this.EventDateStart = eventDateStart;
            this.EventDateStop = eventDateStop;
            this.Name = name;
            this.Link = link;
            this.title = title;
            this.guid = guid;
            this.Location = location;
            this.icon = icon;
        }

        /// <summary>
        /// AltClassName is appended to "CalText" to form the inner div's class, and ShowTime adds a
        /// CalTextTime span; the title tooltip is rebuilt each call, so any title passed to the
        /// constructor is replaced.
        /// </summary>
        public string CreateLink(string AltClassName, bool ShowTime)
        {
            string name = TextHelper.InsertWBRsIntoHtml(this.Name, 4);
            string locationSpan = "";
            if(!string.IsNullOrEmpty(Location))
                locationSpan = " <span class=\"CalTextLocation\">(" + HttpUtility.HtmlEncode(this.Location) + ")</span>";

            // The fragment keeps a literal {1} placeholder, so each later string.Format fills it
            // with Link, while guid is concatenated in before formatting.
            string url = @"onclick=""OpenUniqueNewMessage('{1}&popup=true', 600, 500, '" + guid + @"');""";
            // Checked first, so a midnight-to-midnight event spanning days never shows a time.
            if (IsAllDayEvent())
            {
                this.title = Name + " (" + Location + ")";
                return string.Format(@"<div class=""CalHourlyAllDay""><a oncontextmenu=""return ShowRightClick(event, '{6}');"" " + url + @" title=""{5}""><div class=""CalText{3}"">{2}{0}{4}</div></a></div>", name, Link, icon, AltClassName, locationSpan, HttpUtility.HtmlEncode(this.title), this.guid);
            }
            // Matching times of day show only the start, e.g. 14:00 to 14:00 gives a tooltip of
            // "[14:00] Name (Location)" in a 24-hour culture, since {0:t} follows the current
            // culture.
            if (this.EventDateStart.TimeOfDay == this.EventDateStop.TimeOfDay)
            {
                this.title = string.Format("[{0:t}] ", this.EventDateStart) + Name + " (" + Location + ")";
                if (ShowTime)
                    return String.Format(@"<a oncontextmenu=""return ShowRightClick(event, '{7}');"" " + url + @" title=""{6}""><div class=""CalText{4}"">{3}<span class=""CalTextTime"">{2:t}:</span> {0}{5}</div></a>", name, Link, EventDateStart, icon, AltClassName, locationSpan, HttpUtility.HtmlEncode(this.title), this.guid);
                else
                    return String.Format(@"<a oncontextmenu=""return ShowRightClick(event, '{7}');"" " + url + @" title=""{6}""><div class=""CalText{4}"">{3}{0}{5}</div></a>", name, Link, this.EventDateStart, icon, AltClassName, locationSpan, HttpUtility.HtmlEncode(this.title), this.guid);
            }
            else
            {
                // Differing times produce a range, e.g. 9:00 to 10:30 gives "[9:00 - 10:30] Name
                // (Location)".
                this.title = string.Format("[{0:t} - {1:t}] ", this.EventDateStart, this.EventDateStop) + Name + " (" + Location + ")";
                if (ShowTime)
                    return String.Format(@"<a oncontextmenu=""return ShowRightClick(event, '{8}');"" " + url + @" title=""{7}""><div class=""CalText{5}"">{4}<span class=""CalTextTime"">{2:t} - {3:t}:</span> {0}{6}</div></a>", name, Link, EventDateStart, EventDateStop, icon, AltClassName, locationSpan, HttpUtility.HtmlEncode(this.title), this.guid);
                else
                    return String.Format(@"<a oncontextmenu=""return ShowRightClick(event, '{8}');"" " + url + @" title=""{7}""><div class=""CalText{5}"">{4}{0}{6}</div></a>", name, Link, EventDateStart, EventDateStop, icon, AltClassName, locationSpan, HttpUtility.HtmlEncode(this.title), this.guid);
            }
        }

        public bool IsAllDayEvent()
        {
            // Both conditions are needed: Mar 1 00:00 to Mar 2 00:00 is all-day, but Mar 1 00:00
            // to Mar 1 00:00 shares a date and falls through to the single-time layout.
            if (EventDateStart.Date != EventDateStop.Date && EventDateStart.TimeOfDay == new TimeSpan(0, 0, 0) && EventDateStop.TimeOfDay == new TimeSpan(0, 0, 0))
                return true;

            return false;
        }

        public int CompareTo(Object obj)
        {
            // Null or a non-DayEvent argument compares as equal, returning 0 instead of throwing.
            DayEvent p = obj as DayEvent;
            if (p == null)
                return 0;

            // Only the start is compared, so events starting together sort as equal whatever their
            // stop times.
            return this.EventDateStart.CompareTo(p.EventDateStart);
        }
    }
}
