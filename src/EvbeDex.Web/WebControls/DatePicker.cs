using System;
using System.Globalization;
using System.Web.UI;
using System.Web.UI.WebControls;

namespace EvbeDex.Web.WebControls
{
    /// <summary>
    /// A date picker of HTML inputs: one date (Date), or a range (StartDate to EndDate) once either
    /// end is set. SelectMode picks a whole week or month instead of a day; an empty or unreadable
    /// box reads null. With PostTriggerID set, changing a date clicks that control (a "Go" button).
    /// </summary>
    [ToolboxData("<{0}:DatePicker runat=\"server\" />")]
    public class DatePicker : WebControl, INamingContainer
    {
        public enum Modes
        {
            Calendar
        }

        public enum SelectModes
        {
            Day,
            Week,
            Month
        }

        private readonly TextBox dateBox = new TextBox { ID = "Date" };
        private readonly TextBox startBox = new TextBox { ID = "Start" };
        private readonly TextBox endBox = new TextBox { ID = "End" };

        public DatePicker() : base(HtmlTextWriterTag.Span)
        {
            ShowLabels = true;
        }

        public bool ShowLabels { get; set; }
        public Modes Mode { get; set; }
        public SelectModes SelectMode { get; set; }
        public string PostTriggerID { get; set; }

        public DateTime? Date
        {
            get { return Parse(dateBox.Text); }
            set { dateBox.Text = Format(value); }
        }

        public DateTime? StartDate
        {
            get { return Parse(startBox.Text); }
            set { startBox.Text = Format(value); }
        }

        public DateTime? EndDate
        {
            get { return Parse(endBox.Text); }
            set { endBox.Text = Format(value); }
        }

        private bool IsRange
        {
            get { return startBox.Text.Length > 0 || endBox.Text.Length > 0; }
        }

        private string InputType
        {
            get { return SelectMode == SelectModes.Week ? "week" : SelectMode == SelectModes.Month ? "month" : "date"; }
        }

        /// <summary>
        /// The date a box's text gives: yyyy-MM-dd, a month yyyy-MM (its first day), an ISO week
        /// yyyy-Www (its Monday), or a date in the current culture.
        /// </summary>
        private static DateTime? Parse(string text)
        {
            if (string.IsNullOrEmpty(text))
                return null;
            DateTime date;
            if (DateTime.TryParseExact(text, "yyyy-MM-dd", CultureInfo.InvariantCulture, DateTimeStyles.None, out date)
                || DateTime.TryParseExact(text, "yyyy-MM", CultureInfo.InvariantCulture, DateTimeStyles.None, out date))
                return date;
            int year, week;
            if (text.Length == 8 && text[4] == '-' && (text[5] == 'W' || text[5] == 'w')
                && int.TryParse(text.Substring(0, 4), out year) && int.TryParse(text.Substring(6), out week))
            {
                // ISO week 1 holds January 4th; its Monday starts the count.
                DateTime jan4 = new DateTime(year, 1, 4);
                int offset = ((int)jan4.DayOfWeek + 6) % 7;
                return jan4.AddDays(-offset).AddDays(7 * (week - 1));
            }
            if (DateTime.TryParse(text, out date))
                return date;
            return null;
        }

        private string Format(DateTime? date)
        {
            if (date == null)
                return string.Empty;
            DateTime value = date.Value;
            if (SelectMode == SelectModes.Month)
                return value.ToString("yyyy-MM", CultureInfo.InvariantCulture);
            if (SelectMode == SelectModes.Week)
            {
                DateTime thursday = value.Date.AddDays(3 - ((int)value.DayOfWeek + 6) % 7);
                int week = (thursday.DayOfYear - 1) / 7 + 1;
                return thursday.Year.ToString("0000", CultureInfo.InvariantCulture) + "-W" + week.ToString("00", CultureInfo.InvariantCulture);
            }
            return value.ToString("yyyy-MM-dd", CultureInfo.InvariantCulture);
        }

        protected override void CreateChildControls()
        {
            base.CreateChildControls();
            Controls.Add(dateBox);
            Controls.Add(startBox);
            Controls.Add(endBox);
        }

        protected override void OnInit(EventArgs e)
        {
            base.OnInit(e);
            EnsureChildControls();
        }

        protected override void RenderContents(HtmlTextWriter writer)
        {
            foreach (TextBox box in new[] { dateBox, startBox, endBox })
            {
                box.CssClass = "text datepicker";
                box.Attributes["type"] = InputType;
                if (!string.IsNullOrEmpty(PostTriggerID))
                    box.Attributes["onchange"] = "var b = document.getElementById('" + PostTriggerID + "'); if (b) b.click();";
            }
            if (!IsRange)
            {
                dateBox.RenderControl(writer);
                return;
            }
            if (ShowLabels)
                writer.Write(EvbeDex.Common.ResourceManager.GetGlobalResourceString("@StartDate") + " ");
            startBox.RenderControl(writer);
            writer.Write(ShowLabels ? " " + EvbeDex.Common.ResourceManager.GetGlobalResourceString("@EndDate") + " " : " - ");
            endBox.RenderControl(writer);
        }
    }
}
