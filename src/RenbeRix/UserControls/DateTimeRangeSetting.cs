/*
 * Shows a pair of date, time or date-and-time pickers as a start and end range inside a setting
 * row, with read-only labels that replace the pickers when ReadOnly is set. Mode chooses which of
 * the three picker pairs CreateControls adds to the page and which pair SelectedDate1 and
 * SelectedDate2 read and write, so Mode must be set before the values are set and before the
 * controls are created. The setters also copy each value into a label, and the getters parse that
 * label back in read-only mode. Render decides at render time whether pickers or labels are shown.
 */
using System;
using System.ComponentModel;
using System.Web.UI;
using System.Web.UI.WebControls;
using EvbeDex.HyperControls;
using Telerik.Web.UI;

namespace RenbeRix.UserControls
{
    [ToolboxData("<{0}:DateTimeRangeSetting runat=\"server\" />")]
    public class DateTimeRangeSetting : BaseSetting
    {
        #region Fields
        /// <summary>
        /// Created only in CreateControls and only when CheckableLabel is true, so it stays null
        /// otherwise.
        /// </summary>
        public CheckBox Checkbox { get; private set; }
        /// <summary>
        /// All six pickers are built in the constructor, so the value properties work before
        /// CreateControls runs, but only the two that match Mode are ever added to the page.
        /// </summary>
        public RadDateTimePicker DateTimePicker1 { get; private set; }
        public RadDatePicker DatePicker1 { get; private set; }
        public RadTimePicker TimePicker1 { get; private set; }
        public RadDateTimePicker DateTimePicker2 { get; private set; }
        public RadDatePicker DatePicker2 { get; private set; }
        public RadTimePicker TimePicker2 { get; private set; }
        /// <summary>
        /// Hold the formatted values written by the SelectedDate setters; in read-only mode they
        /// are both what the user sees and what the getters parse.
        /// </summary>
        protected Label LabelForReadOnlyMode1 { get; private set; }
        protected Label LabelForReadOnlyMode2 { get; private set; }
        protected Label LabelBetween { get; private set; }

        /// <summary>
        /// Picks the picker type; Date is the first member, so it is also Mode's value when Mode is
        /// never set.
        /// </summary>
        public enum Modes
        {
            Date,
            Time,
            DateTime,
        }
        #endregion

        #region Constructor
        public DateTimeRangeSetting()
        {
            DateTimePicker1 = new RadDateTimePicker();
            DatePicker1 = new RadDatePicker();
            TimePicker1 = new RadTimePicker();

            DateTimePicker2 = new RadDateTimePicker();
            DatePicker2 = new RadDatePicker();
            TimePicker2 = new RadTimePicker();

            LabelForReadOnlyMode1 = new Label();
            LabelForReadOnlyMode2 = new Label();
            LabelBetween = new Label();
        }
        #endregion

        #region Public Properties
        /// <summary>
        /// Must be set before CreateControls, which alone decides whether Checkbox is created and
        /// placed in the label column.
        /// </summary>
        public bool CheckableLabel { get; set; }
        public string CheckableLabelText { get; set; }

        [Category("Appearance"), DefaultValue(""), Bindable(true)]
        public DateTime? SelectedDate1
        {
            get
            {
                // In read-only mode the value comes from the label text, not the picker; an empty
                // label, or text that DateTime.TryParse cannot read under the current culture,
                // gives null, so the round trip depends on the text ToShortDateAndTimeString
                // writes.
                if (ReadOnly)
                {
                    DateTime dt;
                    if (DateTime.TryParse(LabelForReadOnlyMode1.Text, out dt))
                        return dt;

                    return null;
                }

                // Reads only the picker for the current Mode, with DateTime and any other value
                // going to DateTimePicker1. A value set while Mode was Date comes back null once
                // Mode is changed to DateTime, because a different picker is read.
                switch (Mode)
                {
                    case Modes.Date:
                        return DatePicker1.SelectedDate;
                    case Modes.Time:
                        return TimePicker1.SelectedDate;
                    default:
                        return DateTimePicker1.SelectedDate;
                }
            }
            set
            {
                // Only the current Mode's picker is written, but the label is written in every
                // mode so that switching to ReadOnly later still shows the value; null clears the
                // label to an empty string.
                switch (Mode)
                {
                    case Modes.Date:
                        DatePicker1.SelectedDate = value;
                        break;
                    case Modes.Time:
                        TimePicker1.SelectedDate = value;
                        break;
                    default:
                        DateTimePicker1.SelectedDate = value;
                        break;

                }

                LabelForReadOnlyMode1.Text = value == null ? "" : value.Value.ToShortDateAndTimeString();
            }
        }
        [Category("Appearance"), DefaultValue(""), Bindable(true)]
        public DateTime? SelectedDate2
        {
            get
            {
                // Same read-only parsing as SelectedDate1, applied to the second label.
                if (ReadOnly)
                {
                    DateTime dt;
                    if (DateTime.TryParse(LabelForReadOnlyMode2.Text, out dt))
                        return dt;

                    return null;
                }

                switch (Mode)
                {
                    case Modes.Date:
                        return DatePicker2.SelectedDate;
                    case Modes.Time:
                        return TimePicker2.SelectedDate;
                    default:
                        return DateTimePicker2.SelectedDate;
                }
            }
            set
            {
                // Mirrors the SelectedDate1 setter for the end of the range, including the label
                // update.
                switch (Mode)
                {
                    case Modes.Date:
                        DatePicker2.SelectedDate = value;
                        break;
                    case Modes.Time:
                        TimePicker2.SelectedDate = value;
                        break;
                    default:
                        DateTimePicker2.SelectedDate = value;
                        break;

                }

                LabelForReadOnlyMode2.Text = value == null ? "" : value.Value.ToShortDateAndTimeString();
            }
        }
        [Category("Behavior"), Bindable(true), DefaultValue(Modes.Date)]
        public Modes Mode { get; set; }
        #endregion

        protected override void CreateControls()
        {
            base.CreateControls();

            if (CheckableLabel)
            {
                Checkbox = new CheckBox();
                Checkbox.Text = CheckableLabelText;
                colLabel.Controls.Add(Checkbox);
            }

            colSetting.Controls.Add(new Literal() { Text = "<table class='table'><tr><td>" });
            // Only the picker for Mode is added; date and time pickers are 110 pixels wide and the
            // combined picker is 160. The suffixes _SettingText1 and _SettingText2 keep the IDs of
            // the two ends distinct under the same control ID.
            switch (Mode)
            {
                case Modes.Date:
                    DatePicker1.ID = this.ID + "_SettingText1";
                    DatePicker1.CssClass = "text";
                    DatePicker1.Width = Unit.Pixel(110);
                    colSetting.Controls.Add(DatePicker1);
                    break;
                case Modes.Time:
                    TimePicker1.ID = this.ID + "_SettingText1";
                    TimePicker1.CssClass = "text";
                    TimePicker1.Width = Unit.Pixel(110);
                    colSetting.Controls.Add(TimePicker1);
                    break;
                case Modes.DateTime:
                    DateTimePicker1.ID = this.ID + "_SettingText1";
                    DateTimePicker1.CssClass = "text";
                    DateTimePicker1.Width = Unit.Pixel(160);
                    colSetting.Controls.Add(DateTimePicker1);
                    break;
            }
            // The label is always added next to its picker, and Render hides one or the other.
            LabelForReadOnlyMode1.ID = this.ID + "_ReadOnlyLabel1";
            colSetting.Controls.Add(LabelForReadOnlyMode1);
            colSetting.Controls.Add(new Literal() { Text = "</td><td class='RangeSeparator'>" + GlobalString("@RangeSeparator") + "</td><td>" });
            switch (Mode)
            {
                case Modes.Date:
                    DatePicker2.ID = this.ID + "_SettingText2";
                    DatePicker2.CssClass = "text";
                    DatePicker2.Width = Unit.Pixel(110);
                    colSetting.Controls.Add(DatePicker2);
                    break;
                case Modes.Time:
                    TimePicker2.ID = this.ID + "_SettingText2";
                    TimePicker2.CssClass = "text";
                    TimePicker2.Width = Unit.Pixel(110);
                    colSetting.Controls.Add(TimePicker2);
                    break;
                case Modes.DateTime:
                    DateTimePicker2.ID = this.ID + "_SettingText2";
                    DateTimePicker2.CssClass = "text";
                    DateTimePicker2.Width = Unit.Pixel(160);
                    colSetting.Controls.Add(DateTimePicker2);
                    break;
            }
            LabelForReadOnlyMode2.ID = this.ID + "_ReadOnlyLabel2";
            colSetting.Controls.Add(LabelForReadOnlyMode2);
            colSetting.Controls.Add(new Literal() { Text = "</td></tr></table>" });
        }

        #region Methods
        /// <summary>
        /// Focus goes to the start picker only, chosen by Mode.
        /// </summary>
        public override void Focus()
        {
            base.Focus();

            switch (Mode)
            {
                case Modes.Date:
                    this.DatePicker1.Focus();
                    break;
                case Modes.Time:
                    this.TimePicker1.Focus();
                    break;
                case Modes.DateTime:
                    this.DateTimePicker1.Focus();
                    break;
            }
        }

        public override bool Validate(string validationGroup, out string reason)
        {
            // Every path sets an empty reason and returns true, whatever ReadOnly, the validation
            // group or visibility.
            reason = string.Empty;
            if (!(ReadOnly || (!IsInValidationGroup(validationGroup) || !Visible)))
            {
                return true;
            }

            return true;
        }

        protected override void Render(HtmlTextWriter output)
        {
            // The CheckableLabel test guards Checkbox, which exists only if CheckableLabel was
            // true when CreateControls ran; the text is copied again so that a change to
            // CheckableLabelText after creation still reaches the page.
            if (CheckableLabel && CheckableLabelText.HasValue())
            {
                Checkbox.Text = CheckableLabelText;
            }

            // Visibility is set from ReadOnly at render time on all six pickers, including those
            // never added, and on both labels, so ReadOnly can change at any point before
            // rendering.
            DatePicker1.Visible = !ReadOnly;
            TimePicker1.Visible = !ReadOnly;
            DateTimePicker1.Visible = !ReadOnly;

            DatePicker2.Visible = !ReadOnly;
            TimePicker2.Visible = !ReadOnly;
            DateTimePicker2.Visible = !ReadOnly;

            LabelForReadOnlyMode1.Visible = ReadOnly;
            LabelForReadOnlyMode2.Visible = ReadOnly;

            base.Render(output);
        }

        protected override void RegisterClientModules(EvbeDex.HyperControls.ValidationSettings settings)
        {

        }
        #endregion
    }
}
