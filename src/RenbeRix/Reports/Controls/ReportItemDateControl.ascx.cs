using System;
using System.Web.UI;
using System.Web.UI.WebControls;
using EvbeDex.Web.WebControls;

namespace RenbeRix.Reports.Controls
{
    /// <summary>
    /// Custom web control used to display a date range picker
    /// </summary>
    public class ReportItemDateControl : Control, INamingContainer
    {
        /// <summary>
        /// The picker is created once per control and carries all date values; the properties below
        /// only forward to it.
        /// </summary>
        private readonly DatePicker ReportDatePicker = new DatePicker() { ShowLabels = false, Mode = DatePicker.Modes.Calendar };

        public string Text
        {
            get;
            set;
        }

        /// <summary>
        /// First date of the range
        /// </summary>
        public DateTime? Date
        {
            get { return ReportDatePicker.Date; }
            set { ReportDatePicker.Date = value; }
        }

        /// <summary>
        /// Start date of the range
        /// </summary>
        public DateTime? StartDate
        {
            get { return ReportDatePicker.StartDate; }
            set { ReportDatePicker.StartDate = value; }
        }

        /// <summary>
        /// End date of the range
        /// </summary>
        public DateTime? EndDate
        {
            get { return ReportDatePicker.EndDate; }
            set { ReportDatePicker.EndDate = value; }
        }

        /// <summary>
        /// Get the selected date string
        /// </summary>
        public string SelectedDate
        {
            get
            {
                // Empty when unset; otherwise the short date in the current culture.
                return Date == null ? "" : String.Format("{0:d}", Date);
            }

            set
            {
                DateTime parsedDate;
                // Unparseable text clears the date rather than keeping the previous value.
                if (DateTime.TryParse(value, out parsedDate))
                    Date = parsedDate;
                else
                    Date = null;
            }
        }

        /// <summary>
        /// Get the selected start date string
        /// </summary>
        public string SelectedStartDate
        {
            get
            {
                return StartDate == null ? "" : String.Format("{0:d}", StartDate);
            }

            set
            {
                DateTime parsedDate;
                if (DateTime.TryParse(value, out parsedDate))
                    StartDate = parsedDate;
                else
                    StartDate = null;
            }
        }

        /// <summary>
        /// Get the selected End date string
        /// </summary>
        public string SelectedEndDate
        {
            get
            {
                return EndDate == null ? "" : String.Format("{0:d}", EndDate);
            }

            set
            {
                DateTime parsedDate;
                if (DateTime.TryParse(value, out parsedDate))
                    EndDate = parsedDate;
                else
                    EndDate = null;
            }
        }

        /// <summary>
        /// Wire up references between the UserControl singleton and the page calendar control.
        /// </summary>
        /// <param name="e"></param>
        protected override void OnInit(EventArgs e)
        {
            base.OnInit(e);
            Controls.Add(ReportDatePicker);
            // The picker takes this control's client ID as its own ID so its client-side identity
            // follows the control's place in the page.
            ReportDatePicker.ID = this.ClientID;
        }

        protected override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);
        }

        protected override void OnPreRender(EventArgs e)
        {
            base.OnPreRender(e);
        }

        protected override void RenderChildren(HtmlTextWriter writer)
        {
            base.RenderChildren(writer);
        }
    }
}
