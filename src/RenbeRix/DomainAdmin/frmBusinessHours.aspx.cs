/*
 * Lets a domain administrator view and edit weekly business hours through seven day-range
 * controls, one per weekday, each with an enable checkbox and start and end time pickers.
 * SetupControls runs from OnInit before the save handler is attached. It labels each control and,
 * on the first request only, fills it from the domain's stored hours. On save, btnSave_Click reads
 * every control back into the per-day entries, sends the domain settings through RemoteWrapper and
 * reports success. Both methods pair controls with days by position in matching Sunday-to-Saturday
 * lists.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using ZallaLio.Config;
using RenbeRix.HelperClasses;
using RenbeRix.HelperClasses.Users;
using System.Web.UI.WebControls;
using RenbeRix.HelperClasses.Skinning;
using RenbeRix.UserControls;
using EvbeDex.ZallaLio.Remoting;
using ZallaLio.RemoteInterface.DataClasses;

namespace RenbeRix.DomainAdmin
{
    public class frmBusinessHours : CustomPage
    {
        protected EvbeDex.Web.Controls.ButtonBarIcon btnSave;
        protected EvbeDex.HyperControls.SettingsContainer scBusinessHours;
        protected DateTimeRangeSetting tfSunday;
        protected DateTimeRangeSetting tfMonday;
        protected DateTimeRangeSetting tfTuesday;
        protected DateTimeRangeSetting tfWednesday;
        protected DateTimeRangeSetting tfThursday;
        protected DateTimeRangeSetting tfFriday;
        protected DateTimeRangeSetting tfSaturday;

        #region protected override void OnInit(EventArgs e)

        protected override void OnInit(EventArgs e)
        {
            SetupControls();
            btnSave.Click += btnSave_Click;
            base.OnInit(e);
        }

        #endregion

        /// <summary>
        /// Copies each day's checkbox and times into the matching business-hours entry, then saves
        /// the domain settings. A picker with no value falls back to 08:00 for start or 17:00 for
        /// end.
        /// </summary>
        void btnSave_Click(object sender, EventArgs e)
        {
            // Get the current business hour periods
            var hours = DomainSettings.BusinessHours.ToDictionary();

            // Index i in both lists must name the same day; reordering one list without the other
            // would store one day's settings under another.
            var getControls = new List<DateTimeRangeSetting> { tfSunday, tfMonday, tfTuesday, tfWednesday, tfThursday, tfFriday, tfSaturday };
            var getKeys = new List<DayOfWeek>
                              {
                                  DayOfWeek.Sunday,
                                  DayOfWeek.Monday,
                                  DayOfWeek.Tuesday,
                                  DayOfWeek.Wednesday,
                                  DayOfWeek.Thursday,
                                  DayOfWeek.Friday,
                                  DayOfWeek.Saturday
                              };
            for (int i = 0; i < getControls.Count; i++)
            {
                var control = getControls[i];
                var key = getKeys[i];

                // Only the time of day is kept and the picker's date part is dropped, so 09:30 on
                // any date is stored as 09:30.
                var start = control.TimePicker1.SelectedDate.HasValue ? control.TimePicker1.SelectedDate.Value.TimeOfDay : 8.Hours(); // Default, just in case the calendar is somehow null
                var end = control.TimePicker2.SelectedDate.HasValue ? control.TimePicker2.SelectedDate.Value.TimeOfDay : 17.Hours(); // Default, just in case the calendar is somehow null

                // Map the controller values to the business hours
                hours[key].Enabled = control.Checkbox.Checked;
                hours[key].Start = start;
                hours[key].End = end;
            }

            // Save the settings and show the success message
            RemoteWrapper.SetDomainSettings(Global.CurrentUser, Global.CurrentUser.domain, DomainSettings);
            ResultSuccess = GlobalStrings.SettingsSaved;
        }

        #region protected void Page_Load(object sender, EventArgs e)

        protected void Page_Load(object sender, EventArgs e)
        {
			Title = GlobalStrings.CalendarSettings;
        }

        #endregion

        #region private DomainSettingsData DomainSettings

        /// <summary>
        /// Read from UserCache on every access rather than held in a field, so each use looks up
        /// the current user's domain again.
        /// </summary>
        private DomainSettingsData DomainSettings
        {
            get { return UserCache.GetDomainSettings(Global.CurrentUser, Global.CurrentUser.domain); }
        }

        #endregion

        #region private void SetupControls()

        private void SetupControls()
        {
            // Get a ref of of the controls
            var controls = new List<DateTimeRangeSetting> { tfSunday, tfMonday, tfTuesday, tfWednesday, tfThursday, tfFriday, tfSaturday };
            // Sunday-first like the controls, which also matches the culture's DayNames, whose
            // first entry is Sunday. So dayLabels[i] names control i in the user's language.
            var keys = new List<DayOfWeek>
                           {
                               DayOfWeek.Sunday,
                               DayOfWeek.Monday,
                               DayOfWeek.Tuesday,
                               DayOfWeek.Wednesday,
                               DayOfWeek.Thursday,
                               DayOfWeek.Friday,
                               DayOfWeek.Saturday
                           };

            // Get the day labels
            var dayLabels = CultureInfo.CurrentCulture.DateTimeFormat.DayNames;

            // Get the business hour settings
            var hours = DomainSettings.BusinessHours.ToDictionary();

            for (int i = 0; i < controls.Count; i++)
            {
                var control = controls[i];
                var key = keys[i];

                // The lookup expects the map built from the stored settings to hold an entry for
                // every day of the week.
                var hour = hours[key];

                STRadHelper.Setup(control.TimePicker1, this);
                STRadHelper.Setup(control.TimePicker2, this);
                control.CheckableLabel = true;
                control.CheckableLabelText = dayLabels[i];

                // Stored values are loaded only on the first request. On a postback this is
                // skipped, so the user's edits are not overwritten before btnSave_Click reads
                // them.
                if (IsPostBack == false)
                {
                    // Set the control state
                    control.Checkbox.Checked = hour.Enabled;

                    // Set up the times from the stored business hours
                    control.TimePicker1.SelectedDate = DateTime.Now.Date.Add(hour.Start);
                    // The pickers hold full dates, so each stored TimeSpan is added to today's
                    // date; only its time of day is read back on save.
                    control.TimePicker2.SelectedDate = DateTime.Now.Date.Add(hour.End);
                }
            }
        }

        #endregion
    }
}
