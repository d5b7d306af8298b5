/*
 * Holds two calendar popups that both start from the current user's view settings, filtered to
 * entries of type Calendar. frmCalDAVUrl builds an HTML list of WebDAV addresses: one root address
 * for all calendars, then one address for each calendar. frmImportICS lists the user's own
 * calendars and, when licensing and domain settings allow, shared calendars with full access. It
 * then takes an uploaded .ics file and splits it into one VCalendar per event UID. Each VCalendar
 * is written into the chosen calendar, and the whole calendar is saved through RemoteWrapper in a
 * single call.
 */
using System;
using System.Text;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using EvbeDex;
using ZallaLio.Config;
using ZallaLio.Common.RemoteInterface;
using System.Collections.Generic;
using RenbeRix.HelperClasses;
using System.Linq;

namespace RenbeRix.UserControls.Popups
{
    public class frmCalDAVUrl : CustomPage
    {
        protected EvbeDex.Web.Controls.ButtonBarIcon btnClose;
        protected EvbeDex.Web.Controls.WarningMessage WarningMessage;
        protected System.Web.UI.WebControls.Literal lblCalDAVUrl;

        #region Page_Load
        /// <summary>
        /// Handles the Page's Load event.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="EventArgs"/> instance containing the event data.</param>
        protected void Page_Load(object sender, EventArgs e)
        {
            this.Title = RenbeRix.HelperClasses.GlobalStrings.Message;

            // The HTML is built only on the first request. On postbacks the Literal is left to
            // keep its earlier text.
            if (!this.IsPostBack)
            {
                var sharedCalSettings = RenbeRix.HelperClasses.Users.UserCache.GetUsersMailSettings(Global.CurrentUser, Global.CurrentUser.EmailAddress).CalendarSettings.ViewSettings.Where(p => p.Type == ZallaLio.Config.Sharing.ShareType.Calendar);

                StringBuilder calDAVInfo = new StringBuilder();
                calDAVInfo.Append("<p>");
                // The first block is the shared root URL that clients can use to discover every
                // calendar, rendered as {root}WebDAV/.
                calDAVInfo.AppendFormat("<b>{0} ({1}):</b><br>", HelperClasses.GlobalStrings.AllCalendars, HelperClasses.GlobalStrings.Autodiscover);
                calDAVInfo.AppendFormat("{0}WebDAV/", EvbeDex.Web.WebPath.HttpAbsoluteRootPath);
                calDAVInfo.Append("</p>");

                foreach (var cal in sharedCalSettings)
                {
                    calDAVInfo.Append("<br><p>");
                    // lblCalDAVUrl is a Literal, so the markup is emitted raw. The user-supplied
                    // friendly name is HTML-encoded, and " (Primary)" is appended only for the
                    // default calendar.
                    calDAVInfo.AppendFormat("<b>{0}{1}:</b><br>", HttpUtility.HtmlEncode(cal.FriendlyName), cal.IsDefault ? string.Format(" ({0})", HelperClasses.GlobalStrings.Primary) : "");
                    // The default calendar always gets the fixed segment "cal". Any other calendar
                    // uses its encoded UID, so a calendar with UID abc becomes {root}WebDAV/abc/.
                    calDAVInfo.AppendFormat("{0}WebDAV/{1}/", EvbeDex.Web.WebPath.HttpAbsoluteRootPath, cal.IsDefault ? "cal" : HttpUtility.HtmlEncode(cal.UID));
                    calDAVInfo.Append("</p>");
                }

                this.lblCalDAVUrl.Text = calDAVInfo.ToString();
            }
        }
        #endregion
    }

    public class frmImportICS : CustomPage
    {
        protected EvbeDex.Web.Controls.ButtonBarIcon btnClose;
        protected EvbeDex.Web.Controls.ButtonBarIcon btnOK;
        protected EvbeDex.HyperControls.DropDownSetting CalendarListDropDown;
        protected FileUploader Uploader;

        #region Event Handlers

        #region Page Events - OnInit()
        /// <summary>
        /// Sets up our Load and Click events
        /// </summary>
        /// <param name="e">Event Arguments</param>
        protected override void OnInit(EventArgs e)
        {
            // The handlers are attached before base.OnInit runs, so both are in place before the
            // Load and postback event stages of the request.
            this.Load += new EventHandler(this.Page_Load);
            this.btnOK.Click += new EventHandler(this.btnOK_Click);
            base.OnInit(e);
        }
        #endregion

        #region Page Load Event
        /// <summary>
        /// Handles the loading of the page
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="EventArgs"/> instance containing the event data.</param>
        protected void Page_Load(object sender, System.EventArgs e)
        {
            this.Title = RenbeRix.HelperClasses.GlobalStrings.ImportICS;    

            // 5242880 is 5 × 1024 × 1024 bytes, so the limit is shown as 5 MB through MBytes. It
            // is set on every load, postbacks included, so the limit is in force when btnOK_Click
            // reads the upload.
            this.Uploader.MaxFileSizeInBytes = 5242880;
            this.Uploader.MaxFileSizeLabelUnit = EvbeDex.Common.SmartBytesDisplay.ByteUnit.MBytes;

            if (!this.IsPostBack)
            {
                this.PopulateDropDown();
            }
        }

        /// <summary>
        /// Each item's value is "owner|calendar": the current user's name plus an empty string for
        /// the default calendar or the calendar UID for others. btnOK_Click splits this value on
        /// '|'.
        /// </summary>
        private void PopulateDropDown()
        {
            List<ZallaLio.Config.CalendarTaskViewSettings> sharedCalSettings = RenbeRix.HelperClasses.Users.UserCache.GetUsersMailSettings(Global.CurrentUser, Global.CurrentUser.EmailAddress).CalendarSettings.ViewSettings.Where(p => p.Type == ZallaLio.Config.Sharing.ShareType.Calendar).ToList<ZallaLio.Config.CalendarTaskViewSettings>();
            foreach (var cal in sharedCalSettings)
            {
                CalendarListDropDown.Items.Add(cal.FriendlyName, Global.CurrentUser.UserName + "|" + (cal.IsDefault ? "" : cal.UID));
            }

            // Shared calendars are added only when enterprise functionality is licensed and the
            // user's domain has SharedCalendars enabled. Either check failing leaves only the
            // user's own calendars.
            if (!HelperClasses.LicensingHelper.Details.HasEnterpriseFunctionality)return;
            if (!RenbeRix.HelperClasses.Users.UserCache.GetDomainSettings(Global.CurrentUser, Global.CurrentUser.Domain).SharedCalendars)return;

            // Only calendar shares with Full access are offered, and each gets the value
            // "ownerUsername|ItemID" so an import can target the owner's calendar.
            var shareConnectors = HelperClasses.Users.UserCache.GetUsersShareConnectors(Global.CurrentUser).Where(p => p.ShareType == ZallaLio.RemoteInterface.Sharing.SharingItem.Calendar && p.Access == ZallaLio.RemoteInterface.Sharing.ShareAccess.Full).ToList();
            foreach (var cal in shareConnectors)
            {
                this.CalendarListDropDown.Items.Add(cal.FriendlyName, cal.OwnerUsername + "|" + cal.ItemID);
            }
        }

        #endregion

        #region OK Click
        /// <summary>
        /// Handles the click and performs the import
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="EventArgs"/> instance containing the event data.</param>
        private void btnOK_Click(object sender, System.EventArgs e)
        {
            //Double check they didn't just hit ... on back button with an already completed import
            if (this.ViewState["Uploaded"] != null)
            {
                bool wasUploaded;
                // A missing or unparsable value leaves wasUploaded false. The flag is written as
                // the string "True" after a successful import.
                bool.TryParse(this.ViewState["Uploaded"].ToString(), out wasUploaded);
                if (wasUploaded)
                {
                    CloseWindow();
                }
            }

            // A missing upload, or one of zero bytes, stops the import before any parsing.
            if (!Uploader.FilePosted || Uploader.FileSize == 0)
            {
                ResultFailure = RenbeRix.HelperClasses.Strings.UserControls.Popups.frmImportICS.ErrorImportingICS;
                return;
            }
            List<EvbeDex.Standards.Calendaring.VCalendar> vcals = new List<EvbeDex.Standards.Calendaring.VCalendar>();

            // Determine type of file
            string extension = System.IO.Path.GetExtension(Uploader.Filename).ToLowerInvariant();

            if (extension == ".ics")
            {
                if (!ImportICS(vcals))
                {
                    return;
                }
            }
            else
            {
                ResultFailure = GlobalStrings.InvalidFileType;
                return;
            }

            // For the user's default calendar, index 1 is the empty string, because
            // PopulateDropDown stored "username|".
            string userName = CalendarListDropDown.SelectedValue.Split('|')[0];
            string sharedCalUid = CalendarListDropDown.SelectedValue.Split('|')[1];
            // The whole calendar is loaded first and changed in memory. Nothing is persisted until
            // UpdateCalendarEvents runs after the loop.
            ZallaLio.Config.Calendaring.CalendarData calendar = HelperClasses.Users.UserCache.GetUsersCalendar(Global.CurrentUser, Global.CurrentUser.Domain, userName, sharedCalUid);
            
            foreach (EvbeDex.Standards.Calendaring.VCalendar @event in vcals)
            {
                EvbeDex.Standards.Calendaring.Event mainEvent = @event.GetMainEvent();
                // A split calendar with no main event aborts the whole import. Events already
                // placed into the in-memory calendar are discarded, because the save below is
                // never reached.
                if (mainEvent == null)
                {
                    ResultFailure = RenbeRix.HelperClasses.Strings.UserControls.Popups.frmImportICS.ErrorImportingICS;
                    return;
                }

                ZallaLio.Config.Calendaring.CalendarEventData eventData = new ZallaLio.Config.Calendaring.CalendarEventData();
                eventData.UID = mainEvent.UID;
                eventData.Data = @event.ToString();
                // NextEvent is stamped with the current UTC time for every imported event.
                eventData.NextEvent = DateTime.UtcNow;
                // Events is a list: an event of the same UID is replaced.
                calendar.SetEvent(eventData);
            }

            try
            {
                // A failure from the remote save is caught, reported as an import error, and the
                // Uploaded flag stays unset.
                RenbeRix.HelperClasses.RemoteWrapper.UpdateCalendarEvents(Global.CurrentUser, Global.CurrentUser.Domain, userName, sharedCalUid, calendar, "WebInterface-ImportICS", false);
            }
            catch
            {
                ResultFailure = RenbeRix.HelperClasses.Strings.UserControls.Popups.frmImportICS.ErrorImportingICS;
                return;
            }
            

            this.ResultSuccess = RenbeRix.HelperClasses.GlobalStrings.Uploaded;
            // This flag is set only after a successful save and is read at the top of this handler
            // on the next click.
            this.ViewState["Uploaded"] = true.ToString();
        }

        /// <summary>
        /// Fills vcals with one VCalendar per distinct UID and returns true. It returns false after
        /// setting ResultFailure when the file holds no events or when decoding or parsing throws.
        /// </summary>
        private bool ImportICS(List<EvbeDex.Standards.Calendaring.VCalendar> vcals)
        {
            // Attempt to read the ics file into a VCalendar
            try
            {
                // The bytes are decoded with the text encoding from the current user's mail
                // settings before parsing, so the same file can decode differently for users with
                // different settings.
                EvbeDex.Standards.Calendaring.VCalendar vcal = EvbeDex.Standards.Calendaring.VCalendar.Parse(System.Text.Encoding.GetEncoding(RenbeRix.HelperClasses.Users.UserCache.GetUsersMailSettings(Global.CurrentUser, Global.CurrentUser.EmailAddress).TextEncoding).GetString(Uploader.Content));
                if (vcal.EventList.Count == 0)
                {
                    ResultFailure = RenbeRix.HelperClasses.Strings.UserControls.Popups.frmImportICS.ErrorImportingICS;
                    return false;
                }

                // Distinct UIDs are collected case-insensitively, and the first spelling seen is
                // kept. For events A, A and one without a UID, the set ends up holding A and one
                // new GUID.
                HashSet<string> uids = new HashSet<string>(StringComparer.InvariantCultureIgnoreCase);
                foreach (EvbeDex.Standards.Calendaring.Event calendarEvent in vcal.EventList)
                {
                    if (calendarEvent.UID.IsNullOrEmpty())
                    {
                        // An event without a UID gets a fresh upper-case GUID, so it becomes its
                        // own group and a valid key for CalendarEventData.UID.
                        calendarEvent.UID = Guid.NewGuid().ToString().ToUpperInvariant();
                        uids.Add(calendarEvent.UID);
                    }
                    else
                    {
                        if (uids.Contains(calendarEvent.UID) == false)
                        {
                            uids.Add(calendarEvent.UID);
                        }
                    }

                }

                foreach (string uid in uids)
                {
                    // Each group keeps the source file's METHOD and receives its time-zone data,
                    // so events that refer to time zones defined elsewhere in the file still
                    // resolve.
                    EvbeDex.Standards.Calendaring.VCalendar newcal = new EvbeDex.Standards.Calendaring.VCalendar
                    {
                        Method = vcal.Method
                    };
                    newcal.CopyTimeZoneDataIfMissing(vcal);

                    // All events sharing a UID go into one VCalendar. For example, a recurring
                    // event and its overrides stay together and are stored as one calendar entry.
                    foreach (EvbeDex.Standards.Calendaring.Event @event in vcal.EventList)
                    {
                        if (@event.UID == uid)
                        {
                            // An organizer with an address is cleared only when the event has no
                            // attendees. Events that have attendees keep their organizer.
                            if (@event.OrganizedBy?.Address.IsNullOrEmpty() == false && @event.AttendeeList.Count == 0)
                            {
                                @event.OrganizedBy = null;
                            }
                            newcal.EventList.Add(@event);
                        }
                    }
                    // Only groups that collected at least one event are added to the output list.
                    if (newcal.EventList.Count > 0)
                    {
                        vcals.Add(newcal);
                    }
                }
                return true;
            }
            catch
            {
                ResultFailure = RenbeRix.HelperClasses.GlobalStrings.Error;

                return false;
            }
        }
        #endregion

        #endregion
        #region Private Methods

        #region CloseWindow
        /// <summary>
        /// Close the window using Javascript and refresh the parent window
        /// </summary>
        private void CloseWindow()
        {
            // ScriptManager adds the startup script under the key "CloseWindow". The browser runs
            // CloseIt() after the response loads.
            ScriptManager.RegisterStartupScript(this, GetType(), "CloseWindow", "CloseIt();", true);
        }
        #endregion
        #endregion
    }
}
