using System;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;

namespace EvbeDex.HyperControls
{
    /// <summary>
    /// Setting for a range of the day: a start time and an end time box ("08:00", "5:30 PM").
    /// A time reads back as that time of today; an empty or unreadable box reads null.
    /// </summary>
    [ToolboxData("<{0}:TimeSetting runat=\"server\" />")]
    public class TimeSetting : BaseSetting
    {
        public TextBox StartTextBox { get; private set; }
        public TextBox EndTextBox { get; private set; }

        public TimeSetting()
        {
            StartTextBox = new TextBox { Columns = 8 };
            EndTextBox = new TextBox { Columns = 8 };
        }

        public DateTime? StartTime
        {
            get { return ParseTime(StartTextBox.Text); }
            set { StartTextBox.Text = FormatTime(value); }
        }

        public DateTime? EndTime
        {
            get { return ParseTime(EndTextBox.Text); }
            set { EndTextBox.Text = FormatTime(value); }
        }

        private static DateTime? ParseTime(string text)
        {
            DateTime time;
            if (DateTime.TryParse(text, out time))
                return DateTime.Today.Add(time.TimeOfDay);
            return null;
        }

        private static string FormatTime(DateTime? time)
        {
            return time == null ? string.Empty : time.Value.ToShortTimeString();
        }

        protected override void CreateControls()
        {
            base.CreateControls();

            StartTextBox.ID = ID + "_SettingStart";
            StartTextBox.CssClass = "text";
            EndTextBox.ID = ID + "_SettingEnd";
            EndTextBox.CssClass = "text";
            colSetting.Controls.Add(StartTextBox);
            colSetting.Controls.Add(new LiteralControl(" - "));
            colSetting.Controls.Add(EndTextBox);
        }

        public override void Focus()
        {
            base.Focus();
            StartTextBox.Focus();
        }

        protected override void RegisterClientModules(ValidationSettings settings)
        {
        }

        protected override void Render(HtmlTextWriter writer)
        {
            StartTextBox.ReadOnly = ReadOnly;
            EndTextBox.ReadOnly = ReadOnly;
            base.Render(writer);
        }
    }
}
