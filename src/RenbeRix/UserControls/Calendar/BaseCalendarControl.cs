using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Web;
using ZallaLio.Config;
using ZallaLio.Config.Calendaring;
using EvbeDex.Standards.Calendaring;
using CalendarEvent = EvbeDex.Standards.Calendaring.Event;
using ZallaLio.RemoteInterface.DataClasses;
using ZallaLio.RemoteInterface.Sharing;
using EvbeDex.Common.Utilities;
using EvbeDex.Common.Text;
using EvbeDex.Web;
using EvbeDex.Common.XSS;
using RenbeRix.HelperClasses;
using RenbeRix.HelperClasses.Calendar;
using RenbeRix.HelperClasses.Misc;
using RenbeRix.HelperClasses.Users;
using RenbeRix.HelperClasses.Weather;

namespace RenbeRix.UserControls.Calendar
{
    /// <summary>
    ///		Base for all calendar views
    /// </summary>
    public class BaseCalendarControl : System.Web.UI.UserControl
    {
        private CalendarSettings _businessHours;
        private Dictionary<DayOfWeek, BusinessHourDay> _businessHoursDict;
        private readonly string[] splitString;

        public BaseCalendarControl()
        {
            splitString = new[] { DateTimeFormatInfo.GetInstance(CultureInfo.CurrentCulture).TimeSeparator };
        }

        public CalendarState CalendarSettings { get; set; }

        /// <summary>
        /// Indicates if the current culture shows times with a 24 hour clock
        /// </summary>
        /// <returns>If a 24 hour clock is used</returns>
        private bool Show24HourClock
        {
            get
            {
                if (Session["Show24HourClock"] == null)
                {
                    var timeTest = new DateTime(2011, 11, 1, 14, 0, 0);
                    if (timeTest.ToString("t").Split(splitString, StringSplitOptions.None)[0].ToInt32() > 12)
                        Session["Show24HourClock"] = true;
                    else
                        Session["Show24HourClock"] = false;
                }
                return (bool)Session["Show24HourClock"];
            }
        }

        /// <summary>
        /// Gets the calendar settings of the current user
        /// </summary>
        /// <returns>Users calendar settings</returns>
        public CalendarSettings BusinessHours
        {
            get
            {
                if (_businessHours == null)
                    _businessHours = UserCache.GetUsersMailSettings(Global.CurrentUser, Global.CurrentUser.EmailAddress).CalendarSettings;

                return _businessHours;
            }
        }

        private Dictionary<DayOfWeek, BusinessHourDay> businessHoursDict
        {
            get
            {
                if (_businessHoursDict == null)
                    _businessHoursDict = BusinessHours.ToDictionary();

                return _businessHoursDict;
            }
        }

        /// <summary>
        /// Indicates if we have a weather forecast available for the local date
        /// </summary>
        /// <param name="localDate">Base holidayDate to test weather</param>
        /// <returns>If weather is available</returns>
        protected bool IsWeatherAvailable(DateTime localDate)
        {
            return (UserCache.GetUsersMailSettings(Global.CurrentUser, Global.CurrentUser.EmailAddress).CalendarSettings.ShowWeather && UserCache.Weather.ContainsKey(localDate));
        }

        /// <summary>
        /// Gets the weather string for the given local holidayDate, returns an empty string if no weather
        /// is setup for the given holidayDate.
        /// </summary>
        /// <param name="localDate">Local holidayDate to get weather for</param>
        /// <returns></returns>
        protected string GetWeatherString(DateTime localDate)
        {
            if (UserCache.GetUsersMailSettings(Global.CurrentUser, Global.CurrentUser.EmailAddress).CalendarSettings.ShowWeather && UserCache.Weather.ContainsKey(localDate))
            {
                return WeatherManager.BuildWeatherText(false, localDate, (Page as CustomPage).SkinImages);
            }

            return "";
        }

        protected virtual List<EventOccurrence> GetTasksForDay(DateTime local, string searchString, string categoryFilter, List<VCalendar> tasks, string userName, string backgroundColor)
        {
            List<EventOccurrence> data = new List<EventOccurrence>();

            var mapped = "true";
            foreach (VCalendar cal in tasks)
            {
                foreach (Todo todo in cal.TodoList)
                {
                    if (BusinessHours.HideCompleteTasks && todo.Status == EventStatus.Completed)
                        continue;

                    if (searchString.HasValue() && todo.Summary.ContainsInvariant(searchString) == false)
                        continue;
                    if (categoryFilter.HasValue())
                    {
                        if (categoryFilter == "@@NOCATEGORY@@")
                        {
                            if (todo.Categories.Length > 0)
                                continue;
                        }
                        else
                        {
                            if (todo.Categories.SplitAndTrim(',').Contains(categoryFilter) == false)
                                continue;
                        }
                    }

                    DateTime taskStart = cal.Adjust(todo.DateStart, UserInformation.GetUserTimeZoneBias(todo.DateStart.Date));
                    DateTime taskDue = cal.Adjust(todo.Due, UserInformation.GetUserTimeZoneBias(todo.Due.Date));

                    if (BusinessHours.ShowTaskStarts == true && local.Date == taskStart.Date)
                    {
                        data.Add(BuildEventOccurrence(mapped, todo, taskStart, false, userName, backgroundColor));
                    }

                    if (BusinessHours.ShowTaskDues == true && local.Date == taskDue.Date)
                    {
                        data.Add(BuildEventOccurrence(mapped, todo, taskDue, true, userName, backgroundColor));
                    }
                }
            }
            return data;
        }

        protected virtual List<EventOccurrence> GetOccurrencesForDay(DateTime local, string searchString, string categoryFilter, List<VCalendar> events, string userName, ShareConnectorData scd, UserMailSettingsData umsd, string itemID)
        {
            DateTime start = DateTime.UtcNow.Date.AddYears(-3), end = start.AddYears(10);
            List<EventOccurrence> data = new List<EventOccurrence>();

            var mapped = "true";
            foreach (VCalendar cal in events)
            {
                if (cal.EventList.Count == 0) continue;

                CalendarEvent evt = cal.GetMainEvent();

                if (evt == null) continue;
                if (CalendarSettings.ShowRecurring == false && evt.RRule.Frequency != RecurringRule.FrequencyTypes.None) continue;

                if (searchString.HasValue() && evt.Summary.ContainsInvariant(searchString) == false && evt.Location.ContainsInvariant(searchString) == false) continue;
                if (categoryFilter.HasValue())
                {
                    if (categoryFilter == "@@NOCATEGORY@@")
                    {
                        if (evt.Categories.Length > 0)
                            continue;
                    }
                    else
                    {
                        if (evt.Categories.SplitAndTrim(',').Contains(categoryFilter) == false)
                            continue;
                    }
                }

                int timeZoneIndex = UserCache.GetUsersMailSettings(Global.CurrentUser, Global.CurrentUser.EmailAddress).TimeZoneIndex;
                evt.PreloadDates(start, end, cal, timeZoneIndex);
                foreach (DateTime dt in evt.DatesInRange(local, local.AddDays(1), cal, timeZoneIndex))
                {
                    DateTime adjStart = dt;
                    DateTime adjEnd = dt.Add(evt.Duration);
                    DateTime[] results = new[] { adjStart, adjEnd };
                    if (!CalendarSettings.ShowAllDay && IsAllDayEvent(results[0], results[1])) continue;

                    TimeSpan dur = results[1] - results[0];

                    data.Add(BuildEventOccurrence(mapped, evt, results, dur, userName, scd, umsd, itemID, local));
                }
            }

            return data;
        }

        private string TextOrNA(string text)
        {
            if (!text.HasValue())
                return GlobalStrings.NA;

            return text;
        }

        /// <summary>
        /// Builds an event occurrence from a calendar event and it's start and end times, can be used to show instances of recurring events
        /// </summary>
        /// <param name="mapped">Mapped parameter</param>
        /// <param name="todo">Base event</param>
        /// <param name="time">Start times</param>
        /// <param name="isDue">Indicates the time is for the Due Date of a task</param>
        /// <param name="resourceOwner">Resource owner name</param>
        /// <returns></returns>
        protected virtual EventOccurrence BuildEventOccurrence(string mapped, Todo todo, DateTime time, bool isDue, string resourceOwner, string backgroundColor)
        {
            try
            {
                var shortTime = CultureInfo.CurrentCulture.DateTimeFormat.ShortTimePattern;
                var startTime = time.ToString(shortTime);
                string status = string.Empty;
                switch (todo.Status)
                {
                    case EventStatus.NotStarted:
                        status = GlobalStrings.NeedsAction;
                        break;
                    case EventStatus.InProgress:
                        status = GlobalStrings.InProcess;
                        break;
                    case EventStatus.Completed:
                        status = GlobalStrings.Completed;
                        break;
                    case EventStatus.Cancelled:
                        status = GlobalStrings.Canceled;
                        break;
                }

                return new EventOccurrence
                {
                    Start = time,
                    End = time,
                    Url = string.Format("{0}Main/frmTask.aspx?edit={1}&user={2}&mapped={3}", WebPath.VirtualAppPath, todo.UID, resourceOwner, mapped),
                    Text = string.Format("{0}: {1}", isDue ? GlobalStrings.Due : GlobalStrings.Start, HttpUtility.HtmlEncode(todo.Summary)),
                    HoverText = string.Format(GlobalStrings.TaskTooltip,
                        XSSHelper.SanitizeForHtml(TextOrNA(todo.Summary)),
                        XSSHelper.SanitizeForHtml(status),
                        XSSHelper.SanitizeForHtml(startTime)),
                    Uid = todo.UID,
                    IsAllDay = false,
                    IsRecurring = false,
                    Transparent = Transparencies.Opaque,
                };
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        /// <summary>
        /// Builds an event occurrence from a calendar event and it's start and end times, can be used to show instances of recurring events
        /// </summary>
        /// <param name="mapped">Mapped parameter</param>
        /// <param name="evt">Base event</param>
        /// <param name="results">Start and End time</param>
        /// <param name="dur">Duration</param>
        /// <param name="userName">User name</param>
        /// <param name="scd">Share connector data for this event</param>
        /// <param name="umsd">UserMailSettingsData to use for base level festivals</param>
        /// <param name="itemID">Calendar Folder ID</param>
        /// <param name="local">Local date to get occurrences for</param>
        /// <returns>Event occurrence object suitable for html rendering</returns>
        protected virtual EventOccurrence BuildEventOccurrence(string mapped, CalendarEvent evt, DateTime[] results, TimeSpan dur, string userName, ShareConnectorData scd, UserMailSettingsData umsd, string itemID, DateTime local)
        {
            try
            {
                var shortTime = CultureInfo.CurrentCulture.DateTimeFormat.ShortTimePattern;
                bool allDayEvt = IsAllDayEvent(results[0], results[1]);

                string time;
                if (allDayEvt)
                {
                    time = GlobalStrings.AllDay;
                }
                else
                {
                    string start = results[0].ToString(shortTime);
                    string end = results[1].ToString(shortTime);
                    if (results[0].Day != local.Day)
                        start = string.Format("{0} ({1})", start, results[0].ToString("ddd", CultureInfo.CurrentCulture));
                    if (results[1].Day != local.Day)
                        end = string.Format("{0} ({1})", end, results[1].ToString("ddd", CultureInfo.CurrentCulture));

                    time = string.Format(GlobalStrings.DateRangeValue, start, end);
                }
                string fix = HttpUtility.HtmlEncode(evt.Summary);
                bool meeting = evt.AttendeeList.Count > 0;
                string organizer = evt.OrganizedBy != null ? evt.OrganizedBy.AddressStripped : string.Empty;
                bool allResponded = true;
                foreach (var attendee in evt.AttendeeList)
                {
                    string email = Parser.StripUserName(attendee.AddressStripped);

                    if (email.EqualsInvariant(userName) == false || email.EqualsInvariant(Parser.StripUserName(organizer)))
                        continue;

                    if (attendee.ParticipationStatus == "NEEDS-ACTION")
                        allResponded = false;

                    break;
                }

                string navigateTo = string.Format("{0}Main/Calendar/frmEvent.aspx?edit={1}&user={2}&mapped={3}&cal={4}&meeting={5}&org={6}&responded={7}",
                    WebPath.VirtualAppPath, evt.UID, userName, mapped, itemID, meeting.ToString().ToLowerInvariant(), organizer, allResponded.ToString().ToLowerInvariant());

                if (evt.RRule.Frequency != RecurringRule.FrequencyTypes.None)
                {
                    navigateTo += string.Format("&occurStart={0}", results[0].ToBinary());
                }

                if (scd != null)
                {
                    if (scd.Access < ShareAccess.Full || evt.Class != ClassTypes.Public)
                    {
                        navigateTo += "&fc=false";
                    }
                }

                string hover = string.Format(GlobalStrings.CalendarTooltip,
                    XSSHelper.SanitizeForHtml(TextOrNA(evt.Summary)),
                    XSSHelper.SanitizeForHtml(TextOrNA(evt.Location)),
                    XSSHelper.SanitizeForHtml(time));

                if (scd != null)
                {
                    if (scd.Access == ShareAccess.Availability || (evt.Class != ClassTypes.Public && scd.Access < ShareAccess.Full))
                    {
                        hover = string.Format(GlobalStrings.CalendarTooltip, GlobalStrings.BusyTime, GlobalStrings.BusyTime, time);
                        fix = GlobalStrings.BusyTime;
                        navigateTo = "";
                    }
                }

                return new EventOccurrence
                {
                    Start = results[0],
                    End = results[1],
                    Url = navigateTo,
                    Text = fix,
                    HoverText = hover,
                    Uid = evt.UID,
                    IsAllDay = allDayEvt,
                    IsRecurring = evt.RRule.Frequency != RecurringRule.FrequencyTypes.None,
                    Transparent = evt.Transparent,
                };
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        /// <summary>
        /// Checks if an times make up an all day event
        /// </summary>
        /// <param name="start">Start time of event</param>
        /// <param name="end">End time of event</param>
        /// <returns>If the times make up an all day event</returns>
        public static bool IsAllDayEvent(DateTime start, DateTime end)
        {
            double hours = (end - start).TotalHours;
            return hours == 24 || (hours > 24 && start.TimeOfDay == end.TimeOfDay);
        }

        /// <summary>
        /// Gets a time string for the given date, using the proper 12/24 hour setting.  Has some exception handling
        /// built in so it'll actually probably return a half decent time.
        /// </summary>
        /// <param name="dayTime">Time to get string value for</param>
        /// <returns>Day time in users preferred format</returns>
        protected string Get24HourTimeString(DateTime dayTime)
        {
            try
            {
                return Show24HourClock ? dayTime.ToString("t") : (dayTime.ToString("t").Split(splitString, StringSplitOptions.None)[0] + dayTime.ToString(" tt"));
            }
            catch
            {
                return Show24HourClock ? dayTime.ToString("t", CultureInfo.CurrentCulture) : dayTime.ToString("HH tt", CultureInfo.CurrentCulture);
            }
        }

        /// <summary>
        /// Indicates if the local holidayDate is a business day
        /// </summary>
        /// <param name="localTime">Local time to test</param>
        /// <returns>If time is a business day</returns>
        protected bool IsBusinessDay(DateTime localTime)
        {
            return false;
        }

        /// <summary>
        /// Indicates the business hours start
        /// </summary>
        /// <param name="localTime">Time to test inside date</param>
        /// <returns>Hour of business hours start</returns>
        protected int BusinessHoursStart(DateTime localTime)
        {
            return businessHoursDict[localTime.DayOfWeek].Start.Hours;
        }

        /// <summary>
        /// Indicates the business hours end
        /// </summary>
        /// <param name="localTime">Time to test inside date</param>
        /// <returns>Hour of business hours end</returns>
        protected int BusinessHoursEnd(DateTime localTime)
        {
            return businessHoursDict[localTime.DayOfWeek].End.Hours;
        }
    }
}
