using System;
using System.Web.UI;

namespace EvbeDex.Web.WebControls
{
    /// <summary>
    /// A <see cref="DateSetting"/> whose boxes hold a date and a time (HTML datetime-local).
    /// </summary>
    [ToolboxData("<{0}:DateTimeSetting runat=\"server\" />")]
    public class DateTimeSetting : DateSetting
    {
        protected override string InputType
        {
            get { return "datetime-local"; }
        }

        protected override string ValueFormat
        {
            get { return "yyyy-MM-ddTHH:mm"; }
        }

        public DateTime? StartDateTime
        {
            get { return StartDate; }
            set { StartDate = value; }
        }

        public DateTime? EndDateTime
        {
            get { return EndDate; }
            set { EndDate = value; }
        }
    }
}
