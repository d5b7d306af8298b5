using System;
using System.Globalization;
using System.Web.UI;
using System.Web.UI.WebControls;
using EvbeDex.HyperControls;

namespace EvbeDex.Web.WebControls
{
    /// <summary>
    /// Setting for a range of dates: a start and an end date box (HTML date inputs, yyyy-MM-dd).
    /// An empty or unreadable box reads null.
    /// </summary>
    [ToolboxData("<{0}:DateSetting runat=\"server\" />")]
    public class DateSetting : BaseSetting
    {
        public TextBox StartTextBox { get; private set; }
        public TextBox EndTextBox { get; private set; }

        public DateSetting()
        {
            StartTextBox = new TextBox();
            EndTextBox = new TextBox();
        }

        /// <summary>
        /// The input type and the format its value has.
        /// </summary>
        protected virtual string InputType
        {
            get { return "date"; }
        }

        protected virtual string ValueFormat
        {
            get { return "yyyy-MM-dd"; }
        }

        public DateTime? StartDate
        {
            get { return Parse(StartTextBox.Text); }
            set { StartTextBox.Text = Format(value); }
        }

        public DateTime? EndDate
        {
            get { return Parse(EndTextBox.Text); }
            set { EndTextBox.Text = Format(value); }
        }

        private DateTime? Parse(string text)
        {
            DateTime date;
            if (DateTime.TryParseExact(text, ValueFormat, CultureInfo.InvariantCulture, DateTimeStyles.None, out date)
                || DateTime.TryParse(text, out date))
                return date;
            return null;
        }

        private string Format(DateTime? date)
        {
            return date == null ? string.Empty : date.Value.ToString(ValueFormat, CultureInfo.InvariantCulture);
        }

        protected override void CreateControls()
        {
            base.CreateControls();
            StartTextBox.ID = ID + "_SettingStart";
            EndTextBox.ID = ID + "_SettingEnd";
            foreach (TextBox box in new[] { StartTextBox, EndTextBox })
            {
                box.CssClass = "text";
                box.Attributes["type"] = InputType;
            }
            colSetting.Controls.Add(StartTextBox);
            colSetting.Controls.Add(new LiteralControl(" - "));
            colSetting.Controls.Add(EndTextBox);
        }

        public override void Focus()
        {
            base.Focus();
            StartTextBox.Focus();
        }

        protected override void RegisterClientModules(EvbeDex.HyperControls.ValidationSettings settings)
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
