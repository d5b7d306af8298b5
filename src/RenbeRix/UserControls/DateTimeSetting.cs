/*
 * Shows one date, time or date-and-time picker inside a setting row, with an optional checkbox
 * beside it and a read-only label that replaces the picker when ReadOnly is set. Mode chooses
 * which of the three pickers CreateControls places and which one SelectedDate reads and writes, so
 * Mode must be set before either is used. The SelectedDate setter also fills the label, and the
 * getter parses that label back in read-only mode. Validate combines the checkbox state with the
 * two requirement flags to reject an empty date.
 */
using System;
using System.ComponentModel;
using System.Web.UI;
using System.Web.UI.WebControls;
using Telerik.Web.UI;
using EvbeDex.HyperControls;

namespace RenbeRix.UserControls
{
    [ToolboxData("<{0}:DateTimeSetting runat=\"server\" />")]
    public class DateTimeSetting : BaseSetting
    {
        #region Fields
        /// <summary>
        /// Created hidden in the constructor; ShowCheckbox and Checked go straight to it, and it is
        /// always added to the page, with only its Visible flag changing.
        /// </summary>
        public CheckBox CheckBox { get; set; }

        /// <summary>
        /// Resolved through GlobalString only once, in CreateControls, so it must be set before
        /// that runs.
        /// </summary>
        [Category("Behavior"), DefaultValue(""), Bindable(true)]
        public string CheckBoxResourceID { get; set; }
        public RadDateTimePicker DateTimePicker { get; private set; }
        public RadDatePicker DatePicker { get; private set; }
        public RadTimePicker TimePicker { get; private set; }
        public Label LabelForReadOnlyMode { get; private set; }

        /// <summary>
        /// Sets if AutoPostBack is enabled for the date/time setting (defaults false)
        /// </summary>
        [Bindable(true), Category("Behavior"), DefaultValue(false)]
        public bool AutoPostBack
        {
            // Reads true if any of the three pickers has AutoPostBack; the setter writes all
            // three, so the setting holds whichever Mode is chosen.
            get { return DateTimePicker.AutoPostBack || TimePicker.AutoPostBack || DatePicker.AutoPostBack; }
            set
            {
                DateTimePicker.AutoPostBack = value;
                // AutoPostBackControl is set to Both on the combined picker every time, whatever
                // the value.
                DateTimePicker.AutoPostBackControl = Telerik.Web.UI.Calendar.AutoPostBackControl.Both;
                TimePicker.AutoPostBack = value;
                DatePicker.AutoPostBack = value;
            }
        }

        public enum Modes
        {
            Date,
            Time,
            DateTime
        }
        #endregion

        #region Constructor
        public DateTimeSetting()
        {
            CheckBox = new CheckBox();
            // Stays hidden until ShowCheckbox is set to true.
            CheckBox.Visible = false;

            DateTimePicker = new RadDateTimePicker();
            DatePicker = new RadDatePicker();
            TimePicker = new RadTimePicker();

            // Earliest selectable date for the date picker and the combined picker; the time
            // picker's range is left as it is.
            string minDateString = "1900-01-01";
            DateTimePicker.MinDate = DateTime.Parse(minDateString);
            DatePicker.MinDate = DateTime.Parse(minDateString);

            LabelForReadOnlyMode = new Label();
        }
        #endregion

        #region Public Properties
        [Category("Appearance"), DefaultValue(""), Bindable(true)]
        public bool Checked
        {
            get { return CheckBox.Checked; }
            set { CheckBox.Checked = value; }
        }
        [Category("Appearance"), DefaultValue(false), Bindable(true)]
        public bool ShowCheckbox
        {
            get { return CheckBox.Visible; }
            set { CheckBox.Visible = value; }
        }

        [Category("Appearance"), DefaultValue(""), Bindable(true)]
        public DateTime? SelectedDate
        {
            get
            {
                // In read-only mode the value is parsed from the label text, so an empty label or
                // text DateTime.TryParse cannot read under the current culture gives null.
                if (ReadOnly)
                {
                    DateTime dt;
                    if (DateTime.TryParse(LabelForReadOnlyMode.Text, out dt))
                        return dt;

                    return null;
                }

                // Reads only the picker for the current Mode, with DateTime and any other value
                // going to DateTimePicker; a value set under another Mode is not seen here.
                switch (Mode)
                {
                    case Modes.Date:
                        return DatePicker.SelectedDate;
                    case Modes.Time:
                        return TimePicker.SelectedDate;
                    default:
                        return DateTimePicker.SelectedDate;
                }
            }
            set
            {
                // Only the current Mode's picker is written, but the label is filled in every mode
                // so read-only display still works; null clears it to an empty string.
                switch (Mode)
                {
                    case Modes.Date:
                        DatePicker.SelectedDate = value;
                        break;
                    case Modes.Time:
                        TimePicker.SelectedDate = value;
                        break;
                    default:
                        DateTimePicker.SelectedDate = value;
                        break;

                }

                LabelForReadOnlyMode.Text = value == null ? "" : value.Value.ToShortDateAndTimeString();
            }
        }
        [Category("Appearance"), DefaultValue(false), Bindable(true)]
        public bool RequiresValue { get; set; }
        [Category("Behavior"), Bindable(true), DefaultValue(Modes.Date)]
        public Modes Mode { get; set; }
        [Category("Behavior"), Bindable(true), DefaultValue(false)]
        public bool RequiresValueIfChecked { get; set; }
        #endregion

        #region Methods
        protected override void CreateControls()
        {
            base.CreateControls();

            // Lays out one table row with two cells: the first holds the picker for Mode and the
            // read-only label, and the second, with CSS class Setting, holds the checkbox. The
            // whole table then goes into the setting column.
            Table controlTable = new Table();
            TableRow innerRow = new TableRow();
            controlTable.Controls.Add(innerRow);

            TableCell preCheckCell = new TableCell();
            TableCell checkCell = new TableCell();
            checkCell.CssClass = "Setting";
            innerRow.Controls.Add(preCheckCell);
            innerRow.Controls.Add(checkCell);

            // Only the picker for Mode is added, under the ID suffix _SettingText; date and time
            // pickers are 110 pixels wide and the combined picker is 160.
            switch (Mode)
            {
                case Modes.Date:
                    DatePicker.ID = this.ID + "_SettingText";
                    DatePicker.CssClass = "text";
                    DatePicker.Width = Unit.Pixel(110);
                    preCheckCell.Controls.Add(DatePicker);
                    break;
                case Modes.Time:
                    TimePicker.ID = this.ID + "_SettingText";
                    TimePicker.CssClass = "text";
                    TimePicker.Width = Unit.Pixel(110);
                    preCheckCell.Controls.Add(TimePicker);
                    break;
                case Modes.DateTime:
                    DateTimePicker.ID = this.ID + "_SettingText";
                    DateTimePicker.CssClass = "text";
                    DateTimePicker.Width = Unit.Pixel(160);
                    preCheckCell.Controls.Add(DateTimePicker);
                    break;
            }

            CheckBox.Text = GlobalString(CheckBoxResourceID);
            // The checkbox is added even while hidden, so ShowCheckbox can still be changed after
            // this runs.
            checkCell.Controls.Add(CheckBox);


            LabelForReadOnlyMode.ID = this.ID + "_ReadOnlyLabel";
            preCheckCell.Controls.Add(LabelForReadOnlyMode);

            colSetting.Controls.Add(controlTable);

        }

        public override void Focus()
        {
            base.Focus();

            // Focus goes to the single picker chosen by Mode.
            switch (Mode)
            {
                case Modes.Date:
                    this.DatePicker.Focus();
                    break;
                case Modes.Time:
                    this.TimePicker.Focus();
                    break;
                case Modes.DateTime:
                    this.DateTimePicker.Focus();
                    break;
            }
        }

        public override bool Validate(string validationGroup, out string reason)
        {
            reason = string.Empty;
            // Read-only, out-of-group and hidden settings always pass. Because read-only returns
            // here, the SelectedDate reads below come from the picker, not the label.
            if(ReadOnly || !IsInValidationGroup(validationGroup) || !Visible)
            {
                return true;
            }

            // Applies only while the box is ticked: with RequiresValueIfChecked true and no date,
            // an unticked box passes and a ticked one fails.
            if (RequiresValueIfChecked && CheckBox.Checked)
            {
                DateTime? date = SelectedDate;
                if (date == null)
                {
                    // The not-blank message is formatted with this setting's own label text,
                    // looked up from LabelResourceID.
                    reason = string.Format(this.GlobalString("@Validation_NotBlank"), GlobalString(LabelResourceID));
                    return false;
                }
            }

            // Required whether or not the box is ticked; both checks give the same message.
            if (RequiresValue)
            {
                if (SelectedDate == null)
                {
                    reason = string.Format(this.GlobalString("@Validation_NotBlank"), GlobalString(LabelResourceID));
                    return false;
                }
            }

            return true;
        }

        protected override void Render(HtmlTextWriter output)
        {
            // Visibility of all three pickers and the label follows ReadOnly at render time, so
            // ReadOnly can change at any point before rendering.
            DatePicker.Visible = !ReadOnly;
            TimePicker.Visible = !ReadOnly;
            DateTimePicker.Visible = !ReadOnly;

            LabelForReadOnlyMode.Visible = ReadOnly;
            base.Render(output);
        }

        protected override void RegisterClientModules(EvbeDex.HyperControls.ValidationSettings settings)
        {

        }
        #endregion
    }
}
