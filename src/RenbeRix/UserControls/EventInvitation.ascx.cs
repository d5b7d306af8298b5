namespace RenbeRix.UserControls
{
    using System;
    using System.Collections.Generic;
    using System.Globalization;
    using System.Linq;
    using System.Net.Mail;
    using System.Text;
    using System.Web;
    using System.Web.SessionState;
    using System.Web.UI;
    using System.Web.UI.HtmlControls;
    using System.Web.UI.WebControls;

    using ZallaLio.Config.Calendaring;
    using EvbeDex.Standards.Calendaring;
    using CalendarEvent = EvbeDex.Standards.Calendaring.Event;
    using ZallaLio.Config.Messages;
    using ZallaLio.RemoteInterface.DataClasses;

    using EvbeDex.Web;
    using EvbeDex.HyperControls;

    using RenbeRix.HelperClasses;
    using RenbeRix.HelperClasses.Users;

    using EvbeDex.Common.MIME;
    using EvbeDex.Common.Text;

    using Encoder = EvbeDex.Common.Text.Encoder;

    public class EventInvitation : System.Web.UI.UserControl
    {
        public delegate void DeleteMessageDelegate();
        private const string NavigateTarget = "_popup600";
        public DeleteMessageDelegate DeleteMessage;
        public UserData owner = Global.CurrentUser;
        public string FolderName;

        private CalendarEvent _calendarEvent;
        private VCalendar _vcal;
        public MessageData msg;

        protected Literal EventAboutLabel;
        protected HyperButton AcceptImageButton;
        protected HyperButton DeclineImageButton;
        protected HyperButton CheckAvailabilityButotn;
        protected HyperButton btnDelete;
        protected HyperButton CalendarImageButton;
        protected TextSetting EventSubjectLabel;
        protected TextSetting EventAttendeesLabel;
        protected TextSetting EventWhenLabel;
        protected TextSetting EventWhereLabel;
        protected TextSetting EventReminderLabel;
        protected TextSetting DescriptionLabel;
        protected TextSetting AcceptedLabel;

        protected override void OnInit(EventArgs e)
        {
            AcceptImageButton.Click += AcceptImageButton_Click;
            DeclineImageButton.Click += DeclineImageButton_Click;
            btnDelete.Click += btnDelete_Click;
            CheckAvailabilityButotn.Click += AvailabilityButtonOnClick;

            base.OnInit(e);
        }

        protected void Page_Load(object sender, EventArgs e)
        {
            // Without a message there is nothing to parse, so the panel stays unfilled.
            if (msg == null)
                return;

            DisplayInvitation();
        }

        private void AvailabilityButtonOnClick(object sender, EventArgs eventArgs)
        {
            // The dates are shifted to the current user's bias before being formatted as
            // yyyy-MM-dd for the availability popup.
            var dateStart = _vcal.Adjust(_calendarEvent.DateStart, UserInformation.GetUserTimeZoneBias(Global.CurrentUser, _calendarEvent.DateStart.Date));
            var dateEnd = _vcal.Adjust(_calendarEvent.DateEnd, UserInformation.GetUserTimeZoneBias(Global.CurrentUser, _calendarEvent.DateEnd.Date));
            String sURL = String.Format("{0}UserControls/Popups/frmPopupAvailability.aspx?date={1}&eDate={2}",
                                        WebPath.VirtualAppPath, dateStart.ToString("yyyy-MM-dd"), dateEnd.ToString("yyyy-MM-dd"));

            ScriptManager.RegisterStartupScript(this, GetType(), "popupScript",
                String.Format("GenericPopup('{0}', 'availabilitywindow', 'width=600,height=250,scrollbars,resizable=yes');", sURL), true);
        }

        /// <summary>
        /// An event is treated as all day when any event has the CDO all-day flag set, or when
        /// start and end fall on different dates and both are at midnight.
        /// </summary>
        private static bool IsAllDayEvent(DateTime start, DateTime end, VCalendar cal)
        {
            foreach (CalendarEvent ev in cal.EventList)
            {
                if (ev.XMicrosoftCdoAllDayEvent)
                {
                    return true;
                }
            }

            var emttyTime = new TimeSpan(0, 0, 0);

            if (start.Date != end.Date && start.TimeOfDay == emttyTime)
            {
                return end.TimeOfDay == emttyTime;
            }

            return false;
        }

        /// <summary>
        /// Parse failures and invitations without a main event leave the panel unfilled without
        /// raising an error. The method shown depends on the calendar METHOD, and anything other
        /// than REPLY or CANCEL is shown as an invite.
        /// </summary>
        private void DisplayInvitation()
        {
            AcceptedLabel.Visible = false;

            try
            {
                MessagePartData part = this.msg.FindCalendarSubPart(this.msg.mainPart);
                _vcal = VCalendar.Parse(part.GetDecodedString());
            }
            catch
            {
                return;
            }

            _calendarEvent = _vcal.GetMainEvent();
            if (_calendarEvent == null)
                return; // No calendar event in this invitation

            if (_vcal.Method == MethodTypes.REPLY)
            {
                DisplayInvitationReply();
            }
            else if (_vcal.Method == MethodTypes.CANCEL)
            {
                DisplayInvitationCancel();
            }
            else
            {
                DisplayInvitationInvite();
            }
        }

        private void DisplayInvitationInvite()
        {
            CalendarImageButton.Visible = false;

            // Without a signed-in user and an owner that has both a domain and a user name, every
            // action button is hidden.
            if (Global.CurrentUser != null && owner != null && owner.Domain.HasValue() && owner.UserName.HasValue())
            {
                CalendarData calendar = RemoteWrapper.GetCalendarEvents(Global.CurrentUser, owner.Domain, owner.UserName, "");
                CalendarEventData existingCalendarEventData = calendar.FindEvent(_calendarEvent.UID);
                bool isOrganizer = _calendarEvent.OrganizedBy.AddressStripped.EqualsInvariant(owner.EmailAddress);
                // An event counts as accepted only when Accepted holds text that does not start
                // with "!"; a decline stores "!" plus the decline time, so such an entry reads as
                // not accepted here.
                bool hasAccepted = existingCalendarEventData != null && existingCalendarEventData.Accepted.HasValue() && !existingCalendarEventData.Accepted.StartsWith("!");
                bool hasDeclined = calendar.DeclinedEvents.ContainsKey(_calendarEvent.UID);

                // The stored calendar is checked only when the user is the organizer or has
                // already answered. Otherwise the buttons keep their markup defaults.
                if (hasAccepted || hasDeclined || isOrganizer)
                {
                    CalendarEvent eventInCalendar = null;
                    if (existingCalendarEventData != null)
                    {
                        eventInCalendar = VCalendar.Parse(existingCalendarEventData.Data).GetMainEvent();
                    }

                    if (isOrganizer)
                    {
                        AcceptImageButton.Visible = false;
                        DeclineImageButton.Visible = false;
                        CalendarImageButton.Visible = true;
                        CheckAvailabilityButotn.Visible = false;
                    }
                    else if (hasDeclined)
                    {
                        DeclinedEvent declinedEvent = null;
                        bool foundDeclinedEvent = calendar.DeclinedEvents.TryGetValue(_calendarEvent.UID, out declinedEvent) && declinedEvent.DateTime > DateTime.MinValue;

                        // The event was declined. Accept stays available, and Decline is offered
                        // again only when the invitation carries a higher Sequence than the stored
                        // copy, which means the organizer changed it. When no stored copy exists,
                        // both buttons stay hidden.
                        if (eventInCalendar != null && eventInCalendar.Sequence == _calendarEvent.Sequence)
                        {
                            AcceptImageButton.Visible = true;
                            DeclineImageButton.Visible = false;
                        }
                        else if (eventInCalendar != null && eventInCalendar.Sequence < _calendarEvent.Sequence)
                        {
                            AcceptImageButton.Visible = true;
                            DeclineImageButton.Visible = true;
                        }
                        else
                        {
                            AcceptImageButton.Visible = false;
                            DeclineImageButton.Visible = false;
                        }

                        CalendarImageButton.Visible = false;
                        AcceptedLabel.Visible = true;
                        if (foundDeclinedEvent)
                        {
                            AcceptedLabel.Text = string.Format(GlobalStrings.DeclinedOn, declinedEvent.DateTime);
                        }
                        else
                        {
                            AcceptedLabel.Text = string.Format(GlobalStrings.DeclinedOn, "I NEED TO FIX THIS!");
                        }
                    }
                    else
                    {
                        // The LastModified date is compared before Sequence, so a newer invitation
                        // shows the older-version notice even when both copies have the same
                        // Sequence.
                        if (eventInCalendar != null && eventInCalendar.LastModified.Date < _calendarEvent.LastModified.Date)
                        {
                            AcceptedLabel.Visible = true;
                            AcceptedLabel.Text = Strings.Invitation.AnOlderVersionWasFound;
                            CalendarImageButton.Visible = true;
                        }
                        else if (eventInCalendar != null && eventInCalendar.Sequence == _calendarEvent.Sequence)
                        {
                            AcceptImageButton.Visible = false;
                            DeclineImageButton.Visible = false;
                            CalendarImageButton.Visible = true;
                            AcceptedLabel.Visible = true;
                            AcceptedLabel.Text = string.Format(GlobalStrings.AcceptedOn, existingCalendarEventData.Accepted);
                        }
                        else if (eventInCalendar != null && eventInCalendar.Sequence < _calendarEvent.Sequence)
                        {
                            AcceptedLabel.Visible = true;
                            AcceptedLabel.Text = Strings.Invitation.AnOlderVersionWasFound;
                            CalendarImageButton.Visible = true;
                        }
                        else
                        {
                            AcceptedLabel.Visible = true;
                            AcceptedLabel.Text = Strings.Invitation.ANewerVersionWasFound;
                            AcceptImageButton.Visible = false;
                            DeclineImageButton.Visible = false;
                            CalendarImageButton.Visible = true;
                        }
                    }

                    CalendarImageButton.NavigateURL = string.Format("Calendar/frmEvent.aspx?popup=true&details=true&edit={0}&user={1}", _calendarEvent.UID, owner.UserName);
                    CalendarImageButton.NavigateTarget = NavigateTarget;
                }
            }
            else
            {
                AcceptImageButton.Visible = false;
                DeclineImageButton.Visible = false;
                CalendarImageButton.Visible = false;
                CheckAvailabilityButotn.Visible = false;
            }

            EventSubjectLabel.Text = HttpUtility.HtmlEncode(_calendarEvent.Summary);
            EventSubjectLabel.Visible = EventSubjectLabel.Text.HasValue();

            string attendees = "";
            foreach (Attendee attendee in _calendarEvent.AttendeeList)
            {
                string address = attendee.AddressStripped;
                if (!string.IsNullOrEmpty(attendee.CommonName))
                {

                    attendees = attendees + '\"' + attendee.CommonName + "\" <" + address + ">\r\n";
                }
                else
                {
                    attendees = attendees + address + "\r\n";
                }
            }

            EventAboutLabel.Text = string.Format(Strings.Invitation.InvitedTo, HttpUtility.HtmlEncode(msg.from));
            EventAttendeesLabel.Text = HttpUtility.HtmlEncode(attendees).Replace("\r\n", "<br>");
            EventAttendeesLabel.Visible = EventAttendeesLabel.Text.HasValue();

            /* Assume all day for events marked as spanning at least 24 hours that start and end at midnight in UTC/GMT */
            if (_calendarEvent.Duration.TotalHours >= 24 &&
                _calendarEvent.DateStart.Date.TimeOfDay == TimeSpan.Zero &&
                _calendarEvent.DateEnd.Date.TimeOfDay == TimeSpan.Zero &&
                _calendarEvent.DateStart.TimeZone.EqualsInvariant("UTC") &&
                _calendarEvent.DateEnd.TimeZone.EqualsInvariant("UTC"))
            {
                /* set the event time zone to Local, and avoid any time zone conversions at all - display as a local time */
                _calendarEvent.DateStart = new DateTimeZone(_calendarEvent.DateStart.Date, "LOCAL");
                _calendarEvent.DateEnd = new DateTimeZone(_calendarEvent.DateEnd.Date, "LOCAL");
            }

            DateTime start;
            // A LOCAL start that is paired with a UTC end is still converted from UTC. This keeps
            // both ends on the same basis after only one side has been re-tagged.
            if (_calendarEvent.DateStart.TimeZone.EqualsInvariant("UTC") ||
                (_calendarEvent.DateStart.TimeZone.EqualsInvariant("LOCAL") && _calendarEvent.DateEnd.TimeZone.EqualsInvariant("UTC"))
                )
            {
                start = UserInformation.ConvertUtcToLocal(_calendarEvent.DateStart.Date);
            }
            else if (_calendarEvent.DateStart.TimeZone.EqualsInvariant("LOCAL"))
            {
                start = _calendarEvent.DateStart.Date;
            }
            else
            {
                start = _vcal.Adjust(_calendarEvent.DateStart, UserInformation.GetUserTimeZoneBias(_calendarEvent.DateStart.Date));
            }

            DateTime end;
            if (_calendarEvent.DateEnd.TimeZone.EqualsInvariant("UTC") ||
                (_calendarEvent.DateEnd.TimeZone.EqualsInvariant("LOCAL") && _calendarEvent.DateStart.TimeZone.EqualsInvariant("UTC"))
                )
            {
                end = UserInformation.ConvertUtcToLocal(_calendarEvent.DateEnd.Date);
            }
            else if (_calendarEvent.DateEnd.TimeZone.EqualsInvariant("LOCAL"))
            {
                end = _calendarEvent.DateEnd.Date;
            }
            else
            {
                end = _vcal.Adjust(_calendarEvent.DateEnd, UserInformation.GetUserTimeZoneBias(_calendarEvent.DateEnd.Date));
            }

            // All-day ends are exclusive, so one day is taken off here. For example, a single day
            // on 10 May stored as 10 May to 11 May becomes 10 May to 10 May.
            var isAllDay = _calendarEvent.IsAllDay();
            if (_calendarEvent.IsAllDay())
            {
                end = end.AddDays(-1);
            }

            EventWhenLabel.Text = start.ToLongDateString();
            if (isAllDay)
            {
                // The range suffix shows only when the event runs at least two calendar days. For
                // example, 10 to 13 May (exclusive) becomes an end of 12 May here, checked as
                // 12 May > 10 May, and 12 May is shown as the end.
                if (end.Date > start.Date)
                {
                    EventWhenLabel.Text += " - " + end.ToLongDateString();
                }
            }
            else
            {
                // Only the en-US culture gets the recurrence description. Other cultures show just
                // the start time.
                EventWhenLabel.Text += CultureInfo.CurrentUICulture.Name == "en-US"
                                           ? "<br />" + _calendarEvent.RRule.Describe(start)
                                           : "<br />" + start.ToLongTimeString();
            }

            EventWhereLabel.Text = HttpUtility.HtmlEncode(_calendarEvent.Location);
            EventWhereLabel.Visible = EventWhereLabel.Text.HasValue();

            DescriptionLabel.Text = HttpUtility.HtmlEncode(_calendarEvent.Description).Replace("\r\n", "<br>");
            DescriptionLabel.Visible = DescriptionLabel.Text.HasValue();

            if (_calendarEvent.AlarmList != null && _calendarEvent.AlarmList.Count > 0)
            {
                // Only the first alarm is shown. Its trigger is usually negative, meaning before
                // the start, so the absolute value is used. Anything over 60 minutes is shown in
                // hours, for example 90 minutes as 1.5.
                double minutes = Math.Abs(_calendarEvent.AlarmList[0].Trigger.Relative.TotalMinutes);
                EventReminderLabel.Visible = true;
                EventReminderLabel.Text = (minutes > 60) ? string.Format(GlobalStrings.HoursFormatString, minutes / 60) : string.Format(GlobalStrings.MinutesFormatString, minutes);
            }
            else
            {
                EventReminderLabel.Visible = false;
            }
        }

        private void DisplayInvitationCancel()
        {
            CalendarData calendar = RemoteWrapper.GetCalendarEvents(Global.CurrentUser, owner.Domain, owner.UserName, "");

            if (calendar.FindEvent(_calendarEvent.UID) != null)
            {
                btnDelete.Visible = true;
            }

            AcceptImageButton.Visible = false;
            DeclineImageButton.Visible = false;
            CalendarImageButton.Visible = false;

            CalendarImageButton.NavigateURL = string.Format("Calendar/frmEvent.aspx?popup=true&details=true&edit={0}&user={1}", _calendarEvent.UID, owner.UserName);
            CalendarImageButton.NavigateTarget = NavigateTarget;

            EventSubjectLabel.Text = HttpUtility.HtmlEncode(_calendarEvent.Summary);
            EventSubjectLabel.Visible = EventSubjectLabel.Text.HasValue();

            string attendees = "";
            foreach (Attendee attendee in _calendarEvent.AttendeeList)
            {
                string address = attendee.AddressStripped;
                attendees = attendees + address + "\r\n";
            }

            EventAboutLabel.Text = string.Format(Strings.Invitation.Cancel, HttpUtility.HtmlEncode(msg.from));
            // Commas and semicolons also become line breaks, because a single attendee entry may
            // list several addresses.
            EventAttendeesLabel.Text = HttpUtility.HtmlEncode(attendees).Replace(",", "<br>").Replace(";", "<br>").Replace("\r\n", "<br>");
            EventAttendeesLabel.Visible = EventAttendeesLabel.Text.HasValue();

            /* Assume all day for events marked as spanning at least 24 hours that start and end at midnight in UTC/GMT */
            if (_calendarEvent.Duration.TotalHours >= 24 &&
                _calendarEvent.DateStart.Date.TimeOfDay == TimeSpan.Zero &&
                _calendarEvent.DateEnd.Date.TimeOfDay == TimeSpan.Zero &&
                _calendarEvent.DateStart.TimeZone.EqualsInvariant("UTC") &&
                _calendarEvent.DateEnd.TimeZone.EqualsInvariant("UTC"))
            {
                /* set the event time zone to Local, and avoid any time zone conversions at all - display as a local time */
                _calendarEvent.DateStart = new DateTimeZone(_calendarEvent.DateStart.Date, "LOCAL");
                _calendarEvent.DateEnd = new DateTimeZone(_calendarEvent.DateEnd.Date, "LOCAL");
            }

            DateTime start;
            if (_calendarEvent.DateStart.TimeZone.EqualsInvariant("UTC") ||
                (_calendarEvent.DateStart.TimeZone.EqualsInvariant("LOCAL") && _calendarEvent.DateEnd.TimeZone.EqualsInvariant("UTC"))
            )
            {
                start = UserInformation.ConvertUtcToLocal(_calendarEvent.DateStart.Date);
            }
            else if (_calendarEvent.DateStart.TimeZone.EqualsInvariant("LOCAL"))
            {
                start = _calendarEvent.DateStart.Date;
            }
            else
            {
                start = _vcal.Adjust(_calendarEvent.DateStart, UserInformation.GetUserTimeZoneBias(_calendarEvent.DateStart.Date));
            }

            DateTime end;
            if (_calendarEvent.DateEnd.TimeZone.EqualsInvariant("UTC") ||
                (_calendarEvent.DateEnd.TimeZone.EqualsInvariant("LOCAL") && _calendarEvent.DateStart.TimeZone.EqualsInvariant("UTC"))
            )
            {
                end = UserInformation.ConvertUtcToLocal(_calendarEvent.DateEnd.Date);
            }
            else if (_calendarEvent.DateEnd.TimeZone.EqualsInvariant("LOCAL"))
            {
                end = _calendarEvent.DateEnd.Date;
            }
            else
            {
                end = _vcal.Adjust(_calendarEvent.DateEnd, UserInformation.GetUserTimeZoneBias(_calendarEvent.DateEnd.Date));
            }

            var isAllDay = _calendarEvent.IsAllDay();
            if (_calendarEvent.IsAllDay())
            {
                end = end.AddDays(-1);
            }

            EventWhenLabel.Text = start.ToLongDateString();
            if (isAllDay)
            {
                if (end.Date > start.Date)
                {
                    EventWhenLabel.Text += " - " + end.ToLongDateString();
                }
            }
            else
            {
                EventWhenLabel.Text += CultureInfo.CurrentUICulture.Name == "en-US"
                                           ? "<br />" + _calendarEvent.RRule.Describe(start)
                                           : "<br />" + start.ToLongTimeString();
            }

            EventWhereLabel.Text = HttpUtility.HtmlEncode(_calendarEvent.Location);
            EventWhereLabel.Visible = EventWhereLabel.Text.HasValue();

            DescriptionLabel.Text = HttpUtility.HtmlEncode(_calendarEvent.Description).Replace("\r\n", "<br>");
            DescriptionLabel.Visible = DescriptionLabel.Text.HasValue();
        }

        private void DisplayInvitationReply()
        {
            AcceptImageButton.Visible = false;
            DeclineImageButton.Visible = false;
            CalendarImageButton.Visible = true;

            CalendarImageButton.NavigateURL = string.Format("Calendar/frmEvent.aspx?popup=true&details=true&edit={0}&user={1}", _calendarEvent.UID, owner.UserName);
            CalendarImageButton.NavigateTarget = NavigateTarget;

            EventSubjectLabel.Text = HttpUtility.HtmlEncode(_calendarEvent.Summary);
            EventSubjectLabel.Visible = EventSubjectLabel.Text.HasValue();

            string attendees = "";
            foreach (Attendee attendee in _calendarEvent.AttendeeList)
            {
                string address = attendee.AddressStripped;

                if (attendee.ParticipationStatus.EqualsInvariant("accepted"))
                {
                    attendees += string.Format(GlobalStrings.HasAccepted + "\r\n", address);
                }
                else if (attendee.ParticipationStatus.EqualsInvariant("declined"))
                {
                    attendees += string.Format(GlobalStrings.HasDeclined + "\r\n", address);
                    // Any attendee who declined hides the calendar link.
                    CalendarImageButton.Visible = false;
                }
                else
                {
                    attendees = attendees + address + "\r\n";
                }
            }

            EventAboutLabel.Text = string.Format(GlobalStrings.EventReply, HttpUtility.HtmlEncode(msg.from));
            EventAttendeesLabel.Text = HttpUtility.HtmlEncode(attendees).Replace("\r\n", "<br>");
            EventAttendeesLabel.Visible = EventAttendeesLabel.Text.HasValue();

            /* Assume all day for events marked as spanning at least 24 hours that start and end at midnight in UTC/GMT */
            if (_calendarEvent.Duration.TotalHours >= 24 &&
                _calendarEvent.DateStart.Date.TimeOfDay == TimeSpan.Zero &&
                _calendarEvent.DateEnd.Date.TimeOfDay == TimeSpan.Zero &&
                _calendarEvent.DateStart.TimeZone.EqualsInvariant("UTC") &&
                _calendarEvent.DateEnd.TimeZone.EqualsInvariant("UTC"))
            {
                /* set the event time zone to Local, and avoid any time zone conversions at all - display as a local time */
                _calendarEvent.DateStart = new DateTimeZone(_calendarEvent.DateStart.Date, "LOCAL");
                _calendarEvent.DateEnd = new DateTimeZone(_calendarEvent.DateEnd.Date, "LOCAL");
            }

            DateTime start;
            if (_calendarEvent.DateStart.TimeZone.EqualsInvariant("UTC") ||
                (_calendarEvent.DateStart.TimeZone.EqualsInvariant("LOCAL") && _calendarEvent.DateEnd.TimeZone.EqualsInvariant("UTC"))
                )
            {
                start = UserInformation.ConvertUtcToLocal(_calendarEvent.DateStart.Date);
            }
            else if (_calendarEvent.DateStart.TimeZone.EqualsInvariant("LOCAL"))
            {
                start = _calendarEvent.DateStart.Date;
            }
            else
            {
                start = _vcal.Adjust(_calendarEvent.DateStart, UserInformation.GetUserTimeZoneBias(_calendarEvent.DateStart.Date));
            }

            DateTime end;
            if (_calendarEvent.DateEnd.TimeZone.EqualsInvariant("UTC") ||
                (_calendarEvent.DateEnd.TimeZone.EqualsInvariant("LOCAL") && _calendarEvent.DateStart.TimeZone.EqualsInvariant("UTC"))
                )
            {
                end = UserInformation.ConvertUtcToLocal(_calendarEvent.DateEnd.Date);
            }
            else if (_calendarEvent.DateEnd.TimeZone.EqualsInvariant("LOCAL"))
            {
                end = _calendarEvent.DateEnd.Date;
            }
            else
            {
                end = _vcal.Adjust(_calendarEvent.DateEnd, UserInformation.GetUserTimeZoneBias(_calendarEvent.DateEnd.Date));
            }

            var isAllDay = _calendarEvent.IsAllDay();
            if (_calendarEvent.IsAllDay())
            {
                end = end.AddDays(-1);
            }

            EventWhenLabel.Text = start.ToLongDateString();
            if (isAllDay)
            {
                if (end.Date > start.Date)
                {
                    EventWhenLabel.Text += " - " + end.ToLongDateString();
                }
            }
            else
            {
                EventWhenLabel.Text += "<br />" + _calendarEvent.RRule.Describe(start);
            }

            EventWhereLabel.Text = HttpUtility.HtmlEncode(_calendarEvent.Location);
            EventWhereLabel.Visible = EventWhereLabel.Text.HasValue();

            DescriptionLabel.Text = HttpUtility.HtmlEncode(_calendarEvent.Description).Replace("\r\n", "<br>");
            DescriptionLabel.Visible = DescriptionLabel.Text.HasValue();
        }

        private void btnDelete_Click(object sender, EventArgs e)
        {
            try
            {
                MessagePartData part = this.msg.FindCalendarSubPart(this.msg.mainPart);

                VCalendar vcal = VCalendar.Parse(part.GetDecodedString());
                CalendarData calendar = RemoteWrapper.GetCalendarEvents(Global.CurrentUser, owner.Domain, owner.UserName, "");

                foreach (CalendarEvent eachEvent in vcal.EventList)
                {
                    string id = eachEvent.UID;

                    // The calendar is written back and other parts are notified only when the UID
                    // was actually present, so deleting an event that is already gone does nothing
                    // remotely.
                    if (calendar.FindEvent(id) is CalendarEventData found)
                    {
                        calendar.Events.Remove(found);
                        RemoteWrapper.OnDeletedAppointments(Global.CurrentUser, owner.EmailAddress, new List<string> { id });
                        RemoteWrapper.UpdateCalendarEvents(Global.CurrentUser, owner.Domain, owner.UserName, "", calendar, "WebInterface-EventInvitation", false);
                    }

                    // The view is redrawn and DeleteMessage is raised once for each event in the
                    // calendar data, not once per click.
                    DisplayInvitation();

                    if (DeleteMessage != null)
                        DeleteMessage.Invoke();
                }
            }
            catch
            {
            }
        }

        private void AcceptImageButton_Click(object sender, EventArgs e)
        {
            try
            {
                MessagePartData part = this.msg.FindCalendarSubPart(this.msg.mainPart);
                var vcal = VCalendar.Parse(part.GetDecodedString());

                CalendarData calendar = RemoteWrapper.GetCalendarEvents(Global.CurrentUser, owner.Domain, owner.UserName, "");

                CalendarEventData updatedCalendarEventData = new CalendarEventData
                {
                    UID = vcal.GetMainEvent().UID,
                    Data = vcal.ToString(),
                    Accepted = DateTime.Now.ToString()
                };

                CalendarEvent ev = vcal.GetMainEvent();
                if (ev != null)
                {
                    ev.Status = EventStatus.Confirmed;

                    foreach (Attendee attendee in ev.AttendeeList)
                    {
                        string attendeeAddress = attendee.AddressStripped;

                        // The owner may be invited through an alias address, so alias targets are
                        // resolved before an RSVP reply is sent.
                        if (attendeeAddress.EqualsInvariant(owner.EmailAddress) || this.IsInAlias(owner.EmailAddress, attendeeAddress))
                        {
                            // A reply goes to the organizer only when the attendee asked for one
                            // with RSVP=TRUE. The break sends at most one reply for each event.
                            if (attendee.Rsvp.EqualsInvariant("TRUE"))
                            {
                                string organizer = ev.OrganizedBy.AddressStripped;

                                CalendarEvent acceptEvent = new CalendarEvent
                                                            {
                                                                UID = ev.UID,
                                                                OrganizedBy = ev.OrganizedBy,
                                                                Location = ev.Location,
                                                                Transparent = ev.Transparent,
                                                                Sequence = ev.Sequence,
                                                                TimeStamp = ev.TimeStamp,
                                                                Summary = ev.Summary,
                                                                Class = ev.Class
                                                            };

                                if (ev.IsAllDay())
                                {
                                    acceptEvent.DateStart = ev.DateStart;
                                    acceptEvent.DateEnd = ev.DateEnd;
                                }
                                else
                                {
                                    // Timed events have their start and end set through
                                    // SetDateStart and SetDateEnd with true, while all-day events
                                    // copy their date values unchanged.
                                    acceptEvent.SetDateStart(ev.DateStart, true);
                                    acceptEvent.SetDateEnd(ev.DateEnd, true);
                                }

                                acceptEvent.AttendeeList.Add(new Attendee { Address = owner.EmailAddress, ParticipationStatus = "ACCEPTED" });

                                VCalendar accepted = new VCalendar { Method = MethodTypes.REPLY };
                                accepted.EventList.Add(acceptEvent);

                                SendMail(organizer, acceptEvent, accepted, true, owner);
                                break;
                            }
                        }
                    }
                }

                // Remove and put back in just to make sure it uses the correct gmt offsets for timezones
                calendar.Events.Remove(updatedCalendarEventData.UID);

                // Only the first event's attendee matching the current user's own address is
                // marked ACCEPTED. Alias matches are used only to decide whether to mail the
                // organizer.
                foreach (Attendee attendee in vcal.EventList[0].AttendeeList)
                {
                    if (attendee.AddressStripped.EqualsInvariant(Global.CurrentUser.EmailAddress))
                    {
                        attendee.ParticipationStatus = "ACCEPTED";
                    }
                }

                updatedCalendarEventData.Data = vcal.ToString();
                calendar.Events.Remove(calendar.FindEvent(updatedCalendarEventData.UID));
                calendar.Events.Add(updatedCalendarEventData);

                RemoteWrapper.UpdateCalendarEvents(Global.CurrentUser, owner.Domain, owner.UserName, "", calendar, "WebInterface-EventInvitation", false);

                DisplayInvitation();

                if (DeleteMessage != null)
                    DeleteMessage.Invoke();
            }
            catch (Exception ex)
            {
                AcceptedLabel.Visible = true;
                AcceptedLabel.Text = HttpUtility.HtmlEncode(ex.Message);
            }
        }

        private void DeclineImageButton_Click(object sender, EventArgs e)
        {
            try
            {
                MessagePartData part = this.msg.FindCalendarSubPart(this.msg.mainPart);
                var vcal = VCalendar.Parse(part.GetDecodedString());

                CalendarData calendar = RemoteWrapper.GetCalendarEvents(Global.CurrentUser, owner.Domain, owner.UserName, "");

                // A decline keeps a placeholder entry under the event's UID that holds only the
                // UID, with Accepted set to "!" plus the current time. Any reader of Accepted has
                // to treat the "!" prefix as a decline marker.
                var data = "BEGIN:VCALENDAR\r\nMETHOD:PUBLISH\r\nBEGIN:VEVENT\r\nUID:" + vcal.EventList[0].UID + "\r\nEND:VEVENT\r\nEND:VCALENDAR";
                CalendarEventData updatedCalendarEventData = new CalendarEventData { UID = vcal.EventList[0].UID, Data = data, Accepted = "!" + DateTime.Now.ToString() };

                calendar.Events.Remove(calendar.FindEvent(updatedCalendarEventData.UID));
                calendar.Events.Add(updatedCalendarEventData);

                foreach (CalendarEvent ev in vcal.EventList)
                {
                    foreach (Attendee attendee in ev.AttendeeList)
                    {
                        string attendeeAddress = attendee.AddressStripped;

                        if (attendeeAddress.EqualsInvariant(owner.EmailAddress) || this.IsInAlias(owner.EmailAddress, attendeeAddress))
                        {
                            if (attendee.Rsvp.EqualsInvariant("TRUE"))
                            {
                                string organizer = ev.OrganizedBy.AddressStripped;

                                CalendarEvent declineEvent = new CalendarEvent
                                {
                                    UID = ev.UID,
                                    OrganizedBy = ev.OrganizedBy,
                                    Location = ev.Location,
                                    Transparent = ev.Transparent,
                                    Sequence = ev.Sequence,
                                    TimeStamp = ev.TimeStamp,
                                    Summary = ev.Summary,
                                    Class = ev.Class
                                };

                                if (ev.IsAllDay())
                                {
                                    declineEvent.DateStart = ev.DateStart;
                                    declineEvent.DateEnd = ev.DateEnd;
                                }
                                else
                                {
                                    declineEvent.SetDateStart(ev.DateStart, true);
                                    declineEvent.SetDateEnd(ev.DateEnd, true);
                                }

                                // Unlike the accept reply, this attendee address carries a
                                // "MAILTO:" prefix.
                                declineEvent.AttendeeList.Add(new Attendee { Address = "MAILTO:" + owner.EmailAddress, ParticipationStatus = "DECLINED" });

                                VCalendar decline = new VCalendar { Method = MethodTypes.REPLY };
                                decline.EventList.Add(declineEvent);

                                SendMail(organizer, declineEvent, decline, false, owner);
                                break;
                            }
                        }
                    }
                }

                RemoteWrapper.UpdateCalendarEvents(Global.CurrentUser, owner.Domain, owner.UserName, "", calendar, "WebInterface-EventInvitation", false);

                DisplayInvitation();

                if (DeleteMessage != null)
                    DeleteMessage.Invoke();
            }
            catch (Exception ex)
            {
                AcceptedLabel.Visible = true;
                AcceptedLabel.Text = HttpUtility.HtmlEncode(ex.Message);
            }
        }

        /// <summary>
        /// This follows alias targets recursively to see whether the email is reached from
        /// targetAlias. checkedNames, which ignores case, stops cycles between aliases. Only the
        /// local part before "@" is looked up, and always in the owner's domain.
        /// </summary>
        private bool IsInAlias(string email, string targetAlias, HashSet<string> checkedNames = null)
        {
            checkedNames = checkedNames ?? new HashSet<string>(StringComparer.OrdinalIgnoreCase);
            var alias = RemoteWrapper.GetAlias(Global.CurrentUser, this.owner.Domain, targetAlias.Split('@')[0]);

            // An alias that was already visited returns false, so a loop ends rather than
            // recursing forever.
            if (alias == null || checkedNames.Contains(targetAlias))
            {
                return false;
            }

            checkedNames.Add(targetAlias);
            return alias.aliasTargetList.Any(target => email.EqualsInvariant(target) || this.IsInAlias(email, target, checkedNames));
        }

        public static void CancelInvitation(VCalendar calItem)
        {
            CancelInvitation(calItem, Global.CurrentUser);
        }

        /// <summary>
        /// This mails a CANCEL to every attendee other than the user, but only when the user is the
        /// organizer of at least one event. The caller's calendar is not changed because the work
        /// is done on a reparsed copy.
        /// </summary>
        public static void CancelInvitation(VCalendar calItem, UserData user)
        {
            VCalendar vc = VCalendar.Parse(calItem.ToString());
            List<string> recipients = new List<string>();
            string subject = "";
            bool imOrganizer = false;

            foreach (CalendarEvent ce in vc.EventList)
            {
                subject = ce.Summary;

                foreach (Attendee attendee in ce.AttendeeList)
                {
                    string attendeeAddress = attendee.AddressStripped;
                    if (!attendeeAddress.EqualsInvariant(user.EmailAddress))
                    {
                        recipients.Add(attendeeAddress);
                    }
                }

                // The match compares the raw organizer address, including the "MAILTO:" prefix,
                // not the stripped form.
                if (ce.OrganizedBy.Address.EqualsInvariant("MAILTO:" + user.EmailAddress))
                {
                    imOrganizer = true;
                }

                // Sequence is raised so that recipients treat this as newer than the invitation
                // they already hold.
                ce.Sequence = ce.Sequence + 1;
                ce.Summary = GlobalStrings.Canceled + ": " + ce.Summary;
            }

            // Nothing is sent when the user is not the organizer or when there are no other
            // attendees.
            if (recipients.Count == 0 || !imOrganizer)
            {
                return;
            }

            vc.Method = MethodTypes.CANCEL;
            UserMailSettingsData settings = RemoteWrapper.GetUsersMailSettings(user, user.EmailAddress);

            // An empty Reply-To setting falls back to the user's own address.
            string replyTo = settings.ReplyToAddress.Trim();
            if (replyTo.Length == 0)
            {
                replyTo = user.EmailAddress;
            }

            try
            {
                string from = user.EmailAddress;
                string displayas = settings.UserContactInfo.DisplayAs.Trim();
                if (displayas.Length > 0)
                {
                    from = "\"" + displayas + "\" <" + from + ">";
                }

                var codePage = Encoding.UTF8.CodePage;
                var data = new MimeMessageCreator("text", "calendar; method=CANCEL", codePage, MIMETransferEncoding.QuotedPrintable)
                           {
                               Data = vc.ToString(),
                               Date = TextHelper.GetRFC822Date(),
                               From = from,
                               Subject = Encoder.EncodeHeaderString(GlobalStrings.Canceled + ": " + subject, settings.TextEncoding, "Subject: ").text,
                               To = recipients.ToArray().Join(", ").Trim(',', ' ')
                           };
                data.SetHeader("Reply-To", replyTo);

                RemoteWrapper.SendMessage(user, user.EmailAddress, recipients.ToArray(), data.ToString(), true);
            }
            catch
            {
            }
        }

        public static void AlertOrganizerOfCancellation(VCalendar calItem, string organizer)
        {
            AlertOrganizerOfCancellation(calItem, Global.CurrentUser, organizer);
        }

        /// <summary>
        /// The cancellation is sent only to the given organizer, and the caller's calendar is not
        /// changed because a reparsed copy is used. Unlike CancelInvitation, this sends no matter
        /// whether the user organizes the event.
        /// </summary>
        public static void AlertOrganizerOfCancellation(VCalendar calItem, UserData user, string organizer)
        {
            VCalendar vc = VCalendar.Parse(calItem.ToString());
            vc.Method = MethodTypes.CANCEL;
            string subject = string.Empty;

            foreach (CalendarEvent ce in vc.EventList)
            {
                subject = ce.Summary;

                ce.Sequence = ce.Sequence + 1;
                ce.Summary = GlobalStrings.Canceled + ": " + ce.Summary;
            }

            try
            {
                UserMailSettingsData settings = RemoteWrapper.GetUsersMailSettings(user, user.EmailAddress);
                string replyTo = settings.ReplyToAddress.Trim();
                if (replyTo.Length == 0)
                {
                    replyTo = user.EmailAddress;
                }

                string from = user.EmailAddress;
                string displayas = settings.UserContactInfo.DisplayAs.Trim();
                if (displayas.Length > 0)
                {
                    from = "\"" + displayas + "\" <" + from + ">";
                }

                var codePage = Encoding.UTF8.CodePage;
                var data = new MimeMessageCreator("text", "calendar; method=CANCEL", codePage, MIMETransferEncoding.QuotedPrintable)
                           {
                               Data = vc.ToString(),
                               Date = TextHelper.GetRFC822Date(),
                               From = from,
                               Subject = Encoder.EncodeHeaderString("CANCELED: " + subject, codePage, "Subject: ").text,
                               To = organizer
                           };
                data.SetHeader("Reply-To", replyTo);
                RemoteWrapper.SendMessage(user, user.EmailAddress, new string[] { organizer }, data.ToString(), true);
            }
            catch
            {
            }
        }

        /// <summary>
        /// This mails an iTIP REPLY to the organizer as owner. Any failure while building or
        /// sending is ignored, but a failure while reading the settings at the start is not caught.
        /// </summary>
        public static void SendMail(string org, CalendarEvent newevt, VCalendar vc, bool accepted, UserData owner)
        {
            UserMailSettingsData settings = RemoteWrapper.GetUsersMailSettings(Global.CurrentUser, owner.EmailAddress);
            string replyTo = settings.ReplyToAddress.Trim();
            if (replyTo.Length == 0)
            {
                replyTo = owner.EmailAddress;
            }

            try
            {
                string from = owner.EmailAddress;
                string displayas = settings.UserContactInfo.DisplayAs.Trim();
                if (displayas.Length > 0)
                {
                    from = "\"" + displayas + "\" <" + from + ">";
                }

                var codePage = Encoding.UTF8.CodePage;
                var data = new MimeMessageCreator("text", "calendar; method=REPLY", codePage, MIMETransferEncoding.QuotedPrintable)
                           {
                               Data = vc.ToString(),
                               Date = TextHelper.GetRFC822Date(),
                               From = Encoder.EncodeHeaderString(from, settings.TextEncoding, "").text,
                               Subject = Encoder.EncodeHeaderString((accepted ? GlobalStrings.Accepted : GlobalStrings.Declined) + ": " + newevt.Summary, codePage, "Subject: ").text,
                               To = org
                           };
                data.SetHeader("Reply-To", replyTo);

                RemoteWrapper.SendMessage(Global.CurrentUser, owner.EmailAddress, new string[] { org }, data.ToString(), true);
            }
            catch
            {
            }
        }
    }
}
