/*
 * A report options panel: a calendar and a pair of start/end pickers let the user choose a date
 * range, and a button raises GetReportClicked with that range and a grouping. The range is kept in
 * ReportUpdater.StartDate and EndDate. SetSessionCalendarDates writes those two values after
 * reading whichever view is visible, UpdateDates copies the range into both views, and
 * FireGetReportClicked reads it back. LoadDefaultDateRange seeds the range from a DateRangeHelper
 * preset on first load, and the remaining properties expose or toggle the option rows and
 * drop-downs.
 */
using System;
using System.Linq;
using System.Text;
using EvbeDex.Web;
using System.Web.UI.HtmlControls;
using EvbeDex.ReportEngine;
using EvbeDex.Common;

namespace RenbeRix.UserControls.PanelBarTemplates
{
    public partial class ReportOptions : SmarterPanelItem
    {
        #region Constructor, Event Handlers
        /// <summary>
        /// Handlers receive the range and the grouping in a ReportConsoleEventArgs.
        /// </summary>
        public delegate void GetReportClickedHandler(object sender, RenbeRix.Reports.ReportConsoleEventArgs e);
        
        public event GetReportClickedHandler GetReportClicked;

        #endregion

        #region Page Controls
        //SETUP CONTROLS
        protected void Page_Load(object sender, EventArgs e)
        {
            //setup the report calendar
            RenbeRix.HelperClasses.Skinning.PrometheusHelper.Setup(RadCalendar1, this.Page);
            // The same setup for the two range pickers; they get the page through an as-cast to
            // CustomPage, which gives null for any other page type.
            RenbeRix.HelperClasses.Skinning.PrometheusHelper.Setup(RadEndDate, this.Page as HelperClasses.CustomPage);
            RenbeRix.HelperClasses.Skinning.PrometheusHelper.Setup(RadStartDate, this.Page as HelperClasses.CustomPage);
            RadCalendar1.RowHeaderImage = WebPath.VirtualSkinPath + this.Page.Theme + "/Images/misc/right.gif";
            RadCalendar1.ViewSelectorImage = WebPath.VirtualSkinPath + this.Page.Theme + "/Images/misc/right2.gif";
            RadCalendar1.EnableViewSelector = true;
            RadCalendar1.UseColumnHeadersAsSelectors = false;
        }
        //Telerick Day render to make custom days (Called by HTML markup)
        public void RadCalendar1_DayRender(object sender, Telerik.Web.UI.Calendar.DayRenderEventArgs e)
        {
            // Days are compared with the focused month, so days from neighbouring months that show
            // in the grid get the disabled style.
            int month = RadCalendar1.FocusedDate.Month;

            StringBuilder content = new StringBuilder();
            string type = "CalDay";
            //we don't want anything but days
            if (e.Day.Date.Month != month)
            {
                type = "CalDayDisabled";
            }
            else
            {
                // Today takes precedence over selection, so a selected today still renders as
                // CalDayToday.
                if (e.Day.IsToday)
                {
                    type = "CalDayToday";
                }
                else if (e.Day.IsSelected)
                {
                    type = "CalDayHover";
                }
            }
            content.AppendFormat(@"<div class=""{0}"">", type);
            content.Append(e.Day.Date.Day);
            content.AppendFormat(@"</div>");
            // Replaces the cell contents with a div that holds only the day number, styled by the
            // class chosen above.
            e.Cell.Text = content.ToString();
        }

        #endregion

        #region Helpers
        /// <summary>
        /// Builds a resource key from the base type of the runtime control type plus ID, removing
        /// the "EvbeDex.SmarterTicket." namespace prefix when it is present.
        /// </summary>
        private string PageString(string ID)
        {
            string strPrefix = "EvbeDex.SmarterTicket.";
            string strClassType = GetType().BaseType.ToString();
            if (strClassType.StartsWith(strPrefix))
            {
                strClassType = strClassType.Substring(strPrefix.Length);
            }
            return ResourceManager.GetGlobalResourceString(strClassType + "_" + ID, strClassType + "_");
        }
        private string GlobalString(string ID)
        {
            return ResourceManager.GetGlobalResourceString(ID);
        }


        #endregion

        #region Events
        //call this to fire event
        protected void FireGetReportClicked(string groupBy)
        {
            if (GetReportClicked != null)
            {
                RenbeRix.Reports.ReportConsoleEventArgs e = new RenbeRix.Reports.ReportConsoleEventArgs();
                // The range comes from ReportUpdater, so SetSessionCalendarDates must run first
                // for it to reflect the current selection, as GetReport does.
                e.DTStart = EvbeDex.ReportEngine.ReportUpdater.StartDate;
                e.DTStop = EvbeDex.ReportEngine.ReportUpdater.EndDate;
                if (groupBy == "" || groupBy == null)
                {
                    // A missing grouping falls back to the starting group-by held in
                    // lblStartingGroupBy, and to "Hour" when that is empty too.
                    e.GroupBy = FirstGroupBy == "" ? "Hour" : FirstGroupBy;
                }
                else
                {
                    e.GroupBy = groupBy;
                }
                e.ImpUserEmail = Global.CurrentUser.EmailAddress;
                e.ImpDomainName = Global.CurrentUser.domain;

                GetReportClicked(this, e);
            }
        }
        #endregion

        #region Other Tech Functions
        public void GetReport()
        {
            // Stores the on-screen range before raising the event, because the event reads it back
            // from ReportUpdater.
            SetSessionCalendarDates(DateTime.MinValue, DateTime.MinValue);
            FireGetReportClicked(lstGroupBy.SelectedValue);
        }

        /// <summary>
        /// On a postback, takes the range from whichever view is visible and widens it to whole
        /// days. On a first load, keeps any range already in ReportUpdater, otherwise the
        /// arguments. The result is copied into both views by UpdateDates and then stored in
        /// ReportUpdater.
        /// </summary>
        private void SetSessionCalendarDates(DateTime dtStart, DateTime dtEnd)
        {
            // CheckDates swaps the two pickers when the start is later than the end; its DateTime
            // arguments are copies, so only the pickers change.
            if (RadStartDate.SelectedDate != null && RadEndDate.SelectedDate != null)
            {
                CheckDates(RadStartDate.SelectedDate.Value.Date, RadEndDate.SelectedDate.Value.Date);
            }
            try
            {
                if (IsPostBack)
                {
                    //Get what is currently selected on the calendar and add that as dates? (High order number will always come first)
                    dtStart = DateTime.MinValue;
                    dtEnd = DateTime.MaxValue;
                    if (RadCal.Visible) //calendar control is visible
                    {
                        // Seeded with the first and last selected dates and then widened by the
                        // scan below, so the order of SelectedDates does not matter; with nothing
                        // selected, both ends are the current UTC date.
                        DateTime posStart = RadCalendar1.SelectedDates.Count > 0 ? RadCalendar1.SelectedDates[0].Date : DateTime.UtcNow; //lowest number
                        DateTime posStop = RadCalendar1.SelectedDates.Count > 0 ? RadCalendar1.SelectedDates[RadCalendar1.SelectedDates.Count - 1].Date : DateTime.UtcNow; //highest number
                        if (dtStart <= dtEnd)
                        {
                            if (RadCalendar1.SelectedDates.Count > 0)
                            {
                                foreach (Telerik.Web.UI.RadDate r in RadCalendar1.SelectedDates)
                                {
                                    if (r.Date < posStart)
                                    {
                                        posStart = r.Date;
                                    }

                                    if (r.Date > posStop)
                                    {
                                        posStop = r.Date;
                                    }
                                }
                            }
                            else
                            {
                                posStart = DateTime.UtcNow;
                                posStop = DateTime.UtcNow;
                            }

                            dtStart = posStart.Date;
                            dtEnd = posStop.Date;
                        }
                        else
                        {
                            dtStart = DateTime.UtcNow;
                            dtEnd = DateTime.UtcNow;
                        }
                    }
                    else if (RadDatePicker.Visible) //start-end time
                    {
                        // Value throws when a picker is empty; the catch below then keeps the
                        // range already stored.
                        dtStart = RadStartDate.SelectedDate.Value;
                        dtEnd = RadEndDate.SelectedDate.Value;
                    }

                    // Example: picks of 5 May and 7 May become 5 May 00:00:00 through 7 May
                    // 23:59:59.999, which matches DateRangeHelper's end-of-day convention.
                    dtStart = dtStart.Date;
                    dtEnd = dtEnd.Date;
                    dtEnd = dtEnd.AddDays(1).AddMilliseconds(-1);
                    if (dtStart > dtEnd)
                    {
                        string s = HelperClasses.Strings.UserControls.PanelBarTemplates.ReportOptions.ErrorDatesInverted;
                    }
                }
                else
                {
                    //keep the dates already in use
                    if (EvbeDex.ReportEngine.ReportUpdater.StartDate != DateTime.MinValue && EvbeDex.ReportEngine.ReportUpdater.EndDate != DateTime.MinValue)
                    {
                        // Both stored dates must be set; if either is still MinValue, the
                        // arguments pass through unchanged.
                        dtStart = EvbeDex.ReportEngine.ReportUpdater.StartDate;
                        dtEnd = EvbeDex.ReportEngine.ReportUpdater.EndDate;
                    }
                }
                //Update the calendar control
                UpdateDates(dtStart, dtEnd);
            }
            catch //date isn't valid
            {
                // Any failure in the try, including one from UpdateDates, lands here. The message
                // is shown only on a CustomPage, and the range falls back to what ReportUpdater
                // already holds, so the write below leaves it as it was.
                string s = HelperClasses.Strings.UserControls.PanelBarTemplates.ReportOptions.ErrorDatesInvalid;
                if (Page is HelperClasses.CustomPage)
                    ((HelperClasses.CustomPage)Page).ResultFailure = s;
                dtStart = EvbeDex.ReportEngine.ReportUpdater.StartDate;
                dtEnd = EvbeDex.ReportEngine.ReportUpdater.EndDate;
            }
            //save them to class dates so the class can use them
            EvbeDex.ReportEngine.ReportUpdater.StartDate = dtStart;
            EvbeDex.ReportEngine.ReportUpdater.EndDate = dtEnd;
        }
        /// <summary>
        /// When the start is after the end, writes the two dates to the pickers in reverse order;
        /// equal or ordered dates leave the pickers untouched.
        /// </summary>
        private void CheckDates(DateTime dtStart, DateTime dtEnd)
        {
            if (dtStart > dtEnd)
            {
                DateTime tmp = dtStart;
                dtStart = dtEnd;
                dtEnd = tmp;
                RadStartDate.SelectedDate = dtStart;
                RadEndDate.SelectedDate = dtEnd;
            }
        }
        private void UpdateDates(DateTime dtStart, DateTime dtEnd)
        {
            CheckDates(dtStart, dtEnd);


            // The selection is rebuilt from scratch, and the calendar is focused on the month of
            // the end date.
            RadCalendar1.SelectedDates.Clear();
            RadCalendar1.FocusedDate = dtEnd;
            // Adds one entry per day from the start day through the end day: 5 May 00:00 to 7 May
            // 23:59:59.999 is compared against 8 May and adds 5, 6 and 7 May. The first entry
            // keeps dtStart's time and later ones are at midnight; a start after the end adds
            // nothing.
            for (DateTime d = dtStart; d.Date < dtEnd.AddDays(1).Date; d = d.Date.AddDays(1))
            {
                RadCalendar1.SelectedDates.Add(new Telerik.Web.UI.RadDate(d));
            }

            RadStartDate.SelectedDate = dtStart;
            RadEndDate.SelectedDate = dtEnd;

        }
        public void LoadDefaultDateRange(string param, bool isSpecial) //Used with user control to load reports and set a default schedule
        {
            // Runs only on the first load, and then only when ReportUpdater holds no range yet or
            // when isSpecial forces the preset over an existing range; postbacks never reset the
            // range here.
            if ((!IsPostBack && EvbeDex.ReportEngine.ReportUpdater.StartDate == DateTime.MinValue && EvbeDex.ReportEngine.ReportUpdater.EndDate == DateTime.MinValue) || (!IsPostBack && isSpecial == true))
            {
                RenbeRix.Reports.DateRangeHelper design = new RenbeRix.Reports.DateRangeHelper();
                // For example, LAST7DAYS on 15 May gives 9 May 00:00 to 15 May 23:59:59.999; that
                // range is shown in both views and stored in ReportUpdater.
                design.SetDateRange(param);
                DateTime start = design.DTStart;
                DateTime end = design.DTEnd;
                UpdateDates(start, end);
                EvbeDex.ReportEngine.ReportUpdater.StartDate = design.DTStart;
                EvbeDex.ReportEngine.ReportUpdater.EndDate = design.DTEnd;
            }
        }
        #endregion

        #region Events 2
        //Show date range
        protected void ShowDateRange_Click(object sender, EventArgs e)
        {
            // Reads the range from the calendar while it is still the visible view, and
            // UpdateDates copies it into the pickers, so the picker view opens on the same range.
            SetSessionCalendarDates(DateTime.MinValue, DateTime.MinValue);
            RadCal.Visible = false;
            RadDatePicker.Visible = true;
        }

        //Show calendar
        protected void ShowCalendar_Click(object sender, EventArgs e)
        {
            // The reverse case: the pickers are read while they are visible, and the range is
            // copied onto the calendar before it is shown.
            SetSessionCalendarDates(DateTime.MinValue, DateTime.MinValue);
            RadCal.Visible = true;
            RadDatePicker.Visible = false;
        }

        //Generate a report
        protected void GenReportButton_Click(object sender, EventArgs e)
        {
            GetReport();
        }

        //Calendar selection changed
        protected void RadCalendar1_SelectionChanged(object sender, Telerik.Web.UI.Calendar.SelectedDatesEventArgs e)
        {
            // Each selection change is stored at once, so later view switches and report requests
            // use it.
            SetSessionCalendarDates(DateTime.MinValue, DateTime.MinValue);
        }
        #endregion

        #region Getters and Setters
        public bool ShowMaxRows
        {
            get
            {
                return MaxRows.Visible;
            }
            set
            {
                MaxRows.Visible = value;
            }
        }
        public bool ShowSortChoice
        {
            get
            {
                return SortChoice.Visible;
            }
            set
            {
                SortChoice.Visible = value;
            }
        }
        /// <summary>
        /// The getter reflects SortList alone, while the setter shows or hides both the list and
        /// the SortOrder row.
        /// </summary>
        public bool ShowSortOrder
        {
            get
            {
                return SortList.Visible;
            }
            set
            {
                SortList.Visible = value;
                SortOrder.Visible = value;
            }
        }
        public bool ShowChartChoice
        {
            get
            {
                return ChartChoice.Visible;
            }
            set
            {
                ChartChoice.Visible = value;
            }
        }
        public bool ShowValue1
        {
            get
            {
                return Value1.Visible;
            }
            set
            {
                Value1.Visible = value;
            }
        }
        public bool ShowValue2
        {
            get
            {
                return Value2.Visible;
            }
            set
            {
                Value2.Visible = value;
            }
        }
        public bool ShowGroupBy
        {
            get
            {
                return GroupBy.Visible;
            }
            set
            {
                GroupBy.Visible = value;
            }
        }

        /// <summary>
        /// These properties hand out the designer controls directly; a setter replaces the field
        /// and leaves the control in the page's tree as it is.
        /// </summary>
        public System.Web.UI.WebControls.DropDownList lstMaxRows
        {
            get
            {
                return MaxRowsList;
            }
            set
            {
                MaxRowsList = value;
            }
        }
        public System.Web.UI.WebControls.DropDownList lstSortList
        {
            get
            {
                return SortList;
            }
            set
            {
                SortList = value;
            }
        }
        public System.Web.UI.WebControls.DropDownList lstSortOrder
        {
            get
            {
                return SortOrderList;
            }
            set
            {
                SortOrderList = value;
            }
        }
        public System.Web.UI.WebControls.DropDownList lstValue1
        {
            get
            {
                return Value1List;
            }
            set
            {
                Value1List = value;
            }
        }
        public System.Web.UI.WebControls.DropDownList lstValue2
        {
            get
            {
                return Value2List;
            }
            set
            {
                Value2List = value;
            }
        }
        public System.Web.UI.WebControls.DropDownList lstGroupBy
        {
            get
            {
                return GroupByList;
            }
            set
            {
                GroupByList = value;
            }
        }
        public System.Web.UI.WebControls.DropDownList lstChartList
        {
            get
            {
                return ChartList;
            }
            set
            {
                ChartList = value;
            }
        }
        /// <summary>
        /// The default grouping used when the group-by list has no selection, kept as the text of a
        /// label.
        /// </summary>
        public string FirstGroupBy
        {
            get
            {
                return lblStartingGroupBy.Text;
            }
            set
            {
                lblStartingGroupBy.Text = value;
            }
        }
        /// <summary>
        /// Kept in session under "LastReportTypeView", so it is shared by pages within the same
        /// session; a read returns "" when it is unset.
        /// </summary>
        public string ReportType
        {
            get
            {
                if (Session["LastReportTypeView"] != null)
                {
                    return Session["LastReportTypeView"].ToString();
                }
                else
                {
                    return "";
                }
            }
            set
            {
                Session["LastReportTypeView"] = value;
            }
        }
        #endregion
    }
}
