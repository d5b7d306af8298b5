// Stand-in for Telerik.Web.UI (Telerik ASP.NET AJAX controls), which cannot be had. Only the members the web
// interface calls; renders plain HTML.

using System;
using System.Globalization;
using System.Web.UI;
using System.Web.UI.WebControls;
using Telerik.Web.UI.Calendar;
using DayRenderEventHandler = Telerik.Web.UI.Calendar.DayRenderEventHandler;
using DayRenderEventArgs = Telerik.Web.UI.Calendar.DayRenderEventArgs;

namespace Telerik.Web.UI
{
    /// <summary>
    /// A month calendar: a table of the focused month's weeks. Clicking a day posts back "d:yyyyMMdd"
    /// (selects it, raises SelectionChanged); the arrows post back "m:yyyyMM" (raises DefaultViewChanged).
    /// </summary>
    public class RadCalendar : RadWebControl, IPostBackEventHandler
    {
        public RadCalendar() : base(HtmlTextWriterTag.Table) { }

        public event DayRenderEventHandler DayRender;
        public event SelectedDatesEventHandler SelectionChanged;
        public event DefaultViewChangedEventHandler DefaultViewChanged;

        public bool EnableShadows { get; set; }
        public bool ShowRowHeaders { get; set; } = true;
        public string RowHeaderImage { get; set; }
        public string ViewSelectorImage { get; set; }
        public bool EnableViewSelector { get; set; }
        public bool UseColumnHeadersAsSelectors { get; set; } = true;
        public string FastNavigationNextText { get; set; } = "&gt;&gt;";
        public string FastNavigationPrevText { get; set; } = "&lt;&lt;";
        public string NavigationNextText { get; set; } = "&gt;";
        public string NavigationPrevText { get; set; } = "&lt;";
        private CultureInfo Culture
        {
            get { return CultureInfo.CurrentCulture; }
        }

        public DateTime FocusedDate
        {
            get { return (DateTime?)ViewState["FocusedDate"] ?? DateTime.Today; }
            set { ViewState["FocusedDate"] = value; }
        }

        public RadDateCollection SelectedDates
        {
            get
            {
                var dates = ViewState["SelectedDates"] as RadDateCollection;
                if (dates == null)
                    ViewState["SelectedDates"] = dates = new RadDateCollection();
                return dates;
            }
        }

        /// <summary>The first selected day (DateTime.MinValue when none); setting it makes it the only one.</summary>
        public DateTime SelectedDate
        {
            get { return SelectedDates.Count > 0 ? SelectedDates[0].Date : DateTime.MinValue; }
            set
            {
                SelectedDates.Clear();
                SelectedDates.Add(new RadDate(value));
            }
        }

        public bool ShowColumnHeaders { get; set; } = true;
        public DayNameFormat DayNameFormat { get; set; } = DayNameFormat.Shortest;

        public void RaisePostBackEvent(string eventArgument)
        {
            if (string.IsNullOrEmpty(eventArgument) || eventArgument.Length < 3)
                return;
            string value = eventArgument.Substring(2);
            if (eventArgument.StartsWith("d:"))
            {
                DateTime day;
                if (!DateTime.TryParseExact(value, "yyyyMMdd", CultureInfo.InvariantCulture, DateTimeStyles.None, out day))
                    return;
                SelectedDates.Clear();
                SelectedDates.Add(new RadDate(day));
                SelectionChanged?.Invoke(this, new SelectedDatesEventArgs(SelectedDates));
            }
            else if (eventArgument.StartsWith("m:"))
            {
                DateTime month;
                if (!DateTime.TryParseExact(value, "yyyyMM", CultureInfo.InvariantCulture, DateTimeStyles.None, out month))
                    return;
                DateTime old = FocusedDate;
                FocusedDate = month;
                DefaultViewChanged?.Invoke(this, new DefaultViewChangedEventArgs(old, month));
            }
        }

        protected override void RenderContents(HtmlTextWriter writer)
        {
            DateTime focused = FocusedDate;
            DateTime first = new DateTime(focused.Year, focused.Month, 1);
            DayOfWeek firstDay = Culture.DateTimeFormat.FirstDayOfWeek;
            DateTime start = first.AddDays(-(((int)first.DayOfWeek - (int)firstDay + 7) % 7));

            // Title row: previous month, month name, next month.
            writer.Write("<tr><th><a href=\"" + PostBackHref("m:" + first.AddMonths(-1).ToString("yyyyMM", CultureInfo.InvariantCulture)) + "\">" + NavigationPrevText + "</a></th>");
            writer.Write("<th colspan=\"5\">" + System.Web.HttpUtility.HtmlEncode(first.ToString("MMMM yyyy", Culture)) + "</th>");
            writer.Write("<th><a href=\"" + PostBackHref("m:" + first.AddMonths(1).ToString("yyyyMM", CultureInfo.InvariantCulture)) + "\">" + NavigationNextText + "</a></th></tr>");

            if (ShowColumnHeaders)
            {
                writer.Write("<tr>");
                for (int i = 0; i < 7; i++)
                    writer.Write("<th>" + System.Web.HttpUtility.HtmlEncode(DayName((DayOfWeek)(((int)firstDay + i) % 7))) + "</th>");
                writer.Write("</tr>");
            }

            for (int week = 0; week < 6; week++)
            {
                var row = new TableRow();
                for (int i = 0; i < 7; i++)
                {
                    DateTime date = start.AddDays(week * 7 + i);
                    var day = new RadCalendarDay
                    {
                        Date = date,
                        IsToday = date == DateTime.Today,
                        IsSelected = SelectedDates.Contains(date),
                        IsOtherMonth = date.Month != focused.Month
                    };
                    var cell = new TableCell();
                    cell.Text = "<a href=\"" + PostBackHref("d:" + date.ToString("yyyyMMdd", CultureInfo.InvariantCulture)) + "\">" + date.Day + "</a>";
                    if (day.IsSelected) cell.CssClass = "rcSelected";
                    else if (day.IsOtherMonth) cell.CssClass = "rcOtherMonth";
                    DayRender?.Invoke(this, new DayRenderEventArgs(cell, day));
                    row.Cells.Add(cell);
                }
                row.RenderControl(writer);
            }
        }

        private string DayName(DayOfWeek day)
        {
            switch (DayNameFormat)
            {
                case DayNameFormat.Full: return Culture.DateTimeFormat.GetDayName(day);
                case DayNameFormat.Shortest: return Culture.DateTimeFormat.GetShortestDayName(day);
                case DayNameFormat.FirstLetter: return Culture.DateTimeFormat.GetDayName(day).Substring(0, 1);
                case DayNameFormat.FirstTwoLetters: return Culture.DateTimeFormat.GetDayName(day).Substring(0, 2);
                default: return Culture.DateTimeFormat.GetAbbreviatedDayName(day);
            }
        }

        private string PostBackHref(string argument)
        {
            if (Page == null)
                return "#";
            return Page.ClientScript.GetPostBackClientHyperlink(this, argument);
        }
    }
}
