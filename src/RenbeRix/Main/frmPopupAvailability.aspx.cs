/*
 * Renders a one-day availability view as an HTML table of PNG strips, one strip per row and each
 * 24 hourly sections wide; the date, user list and optional resource come from the query string.
 * For each row, busy intervals are read from calendar folders or from a domain resource calendar.
 * They become start and end markers in a SortedList, and DrawTime merges those markers into
 * blocks. Every marker is also copied into the page-wide slXor list, and the group row is drawn
 * last so that DrawGroup can paint the gaps where no shown row is busy. Each image is saved under
 * a random name in the mail-processing folder and referenced by an img tag. Previous and next
 * links reload the page one day earlier or later.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using ZallaLio.Config;
using System.Drawing;
using ZallaLio.Config.Sharing;
using System.Drawing.Drawing2D;
using EvbeDex.Common.Text;
using EvbeDex.Common.Utilities;
using System.Drawing.Imaging;
using EvbeDex.Web;
using EvbeDex.HyperControls;
using ZallaLio.RemoteInterface.Sharing;
using ZallaLio.RemoteInterface.DataClasses;
using RenbeRix.HelperClasses.Users;
using System.Web.UI;
using System.Linq;
using ZallaLio.Config.Calendaring;
using EvbeDex.Standards.Calendaring;
using CalendarEvent = EvbeDex.Standards.Calendaring.Event;
using ZallaLio.RemoteInterface;
using RenbeRix.HelperClasses;
using EvbeDex.Web.Controls;
using Newtonsoft.Json;
using EmailUtil = global::EvbeDex.Common.Text.EmailParser;
using System.Text.RegularExpressions;


namespace RenbeRix.Main {
    public class frmPopupAvailability : CustomPage {
        /// <summary>
        /// The shown day as a half-open range: GetDates sets startdate to midnight and enddate to
        /// 24 hours later, and every calendar query is clipped to it.
        /// </summary>
        DateTime startdate = DateTime.MinValue;
        DateTime enddate = DateTime.MinValue;

        /// <summary>
        /// Midnight of the shown day; the header labels, the group sentinel and the group gap
        /// origin are measured from it.
        /// </summary>
        DateTime thedate = DateTime.MinValue;
        /// <summary>
        /// Running tick offset added to every marker key so that markers at equal times never share
        /// a key, for example two events that both start at 09:00. Page_Load resets it for each
        /// request.
        /// </summary>
        int ticker;
        string CalendarName {
            get {
                return "";
            }
        }
        DomainSettingsData _dsd = null;
        /// <summary>
        /// Domain-wide public-availability flag, loaded on first use and cached in _dsd for the
        /// rest of the request.
        /// </summary>
        bool publicAvail {
            get {
                if (_dsd == null)
                    _dsd = UserCache.GetDomainSettings(Global.CurrentUser, Global.CurrentUser.Domain);
                return _dsd.PublicAvailability;
            }
        }
        ShareConnectorData[] _scd = null;
        /// <summary>
        /// Shares visible to the current user, fetched once per request on first use and then
        /// reused by every row.
        /// </summary>
        ShareConnectorData[] scd {
            get {
                if (_scd == null)
                    _scd = RemoteWrapper.GetSharesAvailableToUser(Global.CurrentUser);
                return _scd;
            }
        }

        protected ButtonBarIcon PreviousDate;
        protected ButtonBarIcon NextDate;
        protected ButtonBarIcon OKImageButton;
        protected SettingsHeader DateLiteral;
        protected System.Web.UI.WebControls.Literal ImageLiteral;

        /// <summary>
        /// Strip geometry: 20 pixels per hour, so 5 pixels per 15 minutes, and 24 × 20 + 1 = 481
        /// pixels wide, leaving room for the closing border pixel.
        /// </summary>
        static int height = 20;
        static int sectionWidth = 20;
        static int quarterSectionWidth = sectionWidth / 4;
        static int width = (sectionWidth * 24) + 1;

        protected override void OnInit(System.EventArgs e) {
            Load += Page_Load;
            base.OnInit(e);
        }

        /// <summary>
        /// Chooses block colours: My is yellow for the current user's row, Others is blue for other
        /// users and the resource, and Group is green for the shared free time.
        /// </summary>
        enum ColorScheme { My, Group, Others }

        /// <summary>
        /// Row order matters: every call to GenerateImage or GenerateDomainResourceImage adds
        /// markers to slXor, so the Group row must be generated after all other rows.
        /// </summary>
        void Page_Load(object sender, EventArgs e) {
            Title = GlobalStrings.Availability;
            string[] users = GetUserList();

            GetDates(out startdate, out enddate);

            DateLiteral.Text = startdate.ToLongDateString();
            SetButtons(users);
            // Starts a fresh combined marker list and tick offset so that only this request's rows
            // feed the group row.
            slXor = new SortedList();
            ticker = 0;
            ImageLiteral.Text += string.Format("<table class=\"SettingsContainer\"><tr><td class=\"AvailabilityLabel\">{0}</td><td class=\"AvailabilitySetting\">{1}</td></tr>", "", GenerateHeader());
            ImageLiteral.Text += string.Format("<tr><td class=\"AvailabilityLabel\">{0}</td><td class=\"AvailabilitySetting\">{1}</td></tr>", Strings.Main.frmPopupAvailability.MyAvailability, GenerateImage(Global.CurrentUser.EmailAddress, ColorScheme.My));
            foreach (string s in users) {
                // A row is treated as visible when the domain publishes availability or when the
                // user owns an Availability share matched by the local part of the address. The
                // loop stops at the first match.
                bool thisPublicAvail = publicAvail;
                foreach (ShareConnectorData scdtmp in scd) {
                    if (thisPublicAvail)
                        break;
                    if (scdtmp.OwnerUsername == s.Split('@')[0] && scdtmp.ShareType == SharingItem.Availability)
                        thisPublicAvail = true;
                }
                // The trailing asterisk marks users whose availability is neither public nor
                // shared with the current user.
                ImageLiteral.Text += string.Format("<tr><td class=\"AvailabilityLabel\">{0}{2}</td><td class=\"AvailabilitySetting\">{1}</td></tr>", System.Web.HttpUtility.HtmlEncode(s.Split('@')[0]), GenerateImage(s, ColorScheme.Others), thisPublicAvail ? "" : "*");
            }

            string resource = Request.QueryString["resource"];
            Guid g;
            // The resource row is added only for a query value that parses as a non-empty Guid.
            if (!string.IsNullOrEmpty(resource) && Guid.TryParse(resource, out g) && g != Guid.Empty) {
                var domainResource = RemoteWrapper.GetDomainResource(Global.CurrentUser, Global.CurrentUser.Domain, resource);
                ImageLiteral.Text += string.Format("<tr><td class=\"AvailabilityLabel\">{0}{2}</td><td class=\"AvailabilitySetting\">{1}</td></tr>", System.Web.HttpUtility.HtmlEncode(domainResource.name), GenerateDomainResourceImage(resource, ColorScheme.Others), "");
            }
            // With no other users, the group row would repeat the current user's gaps, so it is
            // left out.
            if (users.Length > 0)
                ImageLiteral.Text += string.Format("<tr><td class=\"AvailabilityLabel\">{0}</td><td class=\"AvailabilitySetting\">{1}</td></tr>", GlobalStrings.Group, GenerateImage(Global.CurrentUser.EmailAddress, ColorScheme.Group));
            ImageLiteral.Text += "</table>";
        }

        /// <summary>
        /// Builds the day-navigation links. Users are joined with ';' as GetUserList expects, and
        /// the date uses the invariant short format so that GetDates can parse it back with the
        /// same culture.
        /// </summary>
        void SetButtons(string[] userlist) {
            string userlistString = string.Join(";", userlist);
            string nextDateString = startdate.AddDays(1).ToString("d", System.Globalization.CultureInfo.InvariantCulture);
            string prevDateString = startdate.AddDays(-1).ToString("d", System.Globalization.CultureInfo.InvariantCulture);
            string resource = Request.QueryString["resource"] ?? "";

            NextDate.NavigateURL = string.Format("frmPopupAvailability.aspx?users={0}&date={1}&resource={2}", userlistString, nextDateString, resource);
            PreviousDate.NavigateURL = string.Format("frmPopupAvailability.aspx?users={0}&date={1}&resource={2}", userlistString, prevDateString, resource);
        }

        /// <summary>
        /// Missing or unparseable dates fall back to today. A parsed value keeps only its date
        /// part, so "2/3/2020 14:00" is shown as the whole of that day.
        /// </summary>
        void GetDates(out DateTime start, out DateTime end) {
            string dateString = Request.QueryString["date"];
            if (string.IsNullOrEmpty(dateString)) {
                thedate = DateTime.Today;
                start = DateTime.Today;
                end = start.AddDays(1);
            }
            else {
                try {
                    thedate = (DateTime.Parse(dateString, System.Globalization.CultureInfo.InvariantCulture)).Date;
                    start = thedate;
                    end = start.AddDays(1);
                }
                catch {
                    thedate = DateTime.Today;
                    start = DateTime.Today;
                    end = start.AddDays(1);
                }
            }
        }

        /// <summary>
        /// Draws a block with a drop shadow: the shadow is shifted one pixel right and up and is
        /// one pixel taller, the fill is two pixels narrower than width, and the border outlines
        /// the fill. For x=0, y=7, width=481, height=4, the shadow is (1,6,480,5) and the fill is
        /// (0,7,479,4).
        /// </summary>
        void DrawSemi3dBlock(Graphics g, Color inner, Color border, Color shadow, int x, int y, int width, int height) {
            using (SolidBrush shadowBrush = new SolidBrush(shadow))
            using (SolidBrush innerBrush = new SolidBrush(inner))
            using (Pen borderPen = new Pen(border, 1)) {
                g.FillRectangle(shadowBrush, new Rectangle(x + 1, y - 1, width - 1, height + 1));
                g.FillRectangle(innerBrush, new Rectangle(x, y, width - 2, height));
                g.DrawRectangle(borderPen, new Rectangle(x, y, width - 2, height));
            }
        }

        /// <summary>
        /// Draws the hour labels for thedate into a strip of the same width as the rows, so each
        /// label sits over its hour section.
        /// </summary>
        string GenerateHeader() {
            string filename = Guid.NewGuid().ToString("n") + ".png";
            
            using (Bitmap bmp = new Bitmap(width, height, PixelFormat.Format32bppArgb))
            using (Graphics g = Graphics.FromImage(bmp))
            using (SolidBrush whiteBrush = new SolidBrush(System.Drawing.Color.White))
            using (SolidBrush blackBrush = new SolidBrush(System.Drawing.Color.Black))
            using (Font font = new Font("Arial", 9)) {
                g.PageUnit = GraphicsUnit.Pixel;
                g.PageScale = 1;
                g.FillRectangle(whiteBrush, 0, 0, width, height);

                int section = 0;
                // Steps hour by hour through the day, giving 24 labels with section counting 0 to
                // 23.
                for (DateTime dt = thedate; dt < thedate.AddDays(1); dt = dt.AddHours(1)) {
                    string header = dt.ToString("hh");
                    // Uses the part of the culture's long time format before the first colon, so
                    // 24-hour cultures label "13" rather than "01". If the format has no colon,
                    // Substring throws and the two-digit 12-hour "hh" value is kept.
                    try {
                        string time = dt.ToString("T");
                        header = time.Substring(0, time.IndexOf(':'));
                    }
                    catch { }
                    float width = g.MeasureString(header, font).Width;
                    // Centres the label in its section: for hour 3 with a 14-pixel label, x = 3 ×
                    // 20 + 10 − 7 = 63.
                    float x = (section * sectionWidth + sectionWidth / 2 - width / 2);
                    g.DrawString(header, font, blackBrush, x, 4);
                    section++;
                }

                g.Dispose();
                string filepath = System.IO.Path.Combine(RenbeRix.HelperClasses.Misc.ZallaLioPaths.MailProcessingPath, filename);
                try {
                    bmp.Save(filepath, ImageFormat.Png);
                }
                catch { }
            }
            // A failed save is swallowed, so the returned tag still points at the generated name
            // even when no file was written.
            return string.Format("<img src=\"{1}MailProcessing/{0}\">", filename, WebPath.VirtualAppPath);
        }

        string GenerateDomainResourceImage(string domainResourceID, ColorScheme cs) {
            string filename = Guid.NewGuid().ToString("n") + ".png";
            string domain = Global.CurrentUser.Domain;
            
            using (Bitmap bmp = new Bitmap(width, height, PixelFormat.Format32bppArgb))
            using (Graphics g = Graphics.FromImage(bmp))
            using (SolidBrush whiteBrush = new SolidBrush(System.Drawing.Color.White))
            using (Pen blackPen = new Pen(System.Drawing.Color.Black, 1)) {
                g.PageUnit = GraphicsUnit.Pixel;
                g.PageScale = 1;
                g.FillRectangle(whiteBrush, 0, 0, width, height);
                // Thin grey base bar across the whole day, with hour ticks drawn over it at x =
                // 20, 40, …, 460.
                DrawSemi3dBlock(g, System.Drawing.Color.LightGray, System.Drawing.Color.Black, System.Drawing.Color.DarkGray, 0, 7, width, 4);
                for (int i = 1; i < 24; i++) {
                    g.DrawLine(blackPen, i * sectionWidth, 7, i * sectionWidth, 10);
                }

                GetDomainResourceTimes(domainResourceID, domain, g, cs);
                g.Dispose();
                string filepath = System.IO.Path.Combine(RenbeRix.HelperClasses.Misc.ZallaLioPaths.MailProcessingPath, filename);
                try {
                    bmp.Save(filepath, ImageFormat.Png);
                }
                catch { }
            }
            return string.Format("<img src=\"{1}MailProcessing/{0}\">", filename, WebPath.VirtualAppPath);
        }

        string GenerateImage(string username, ColorScheme cs) {
            string filename = Guid.NewGuid().ToString("n") + ".png";
            string domain = Global.CurrentUser.Domain;
            string user = username;
            // "name@domain" is split into its two parts. A bare name keeps the current user's
            // domain.
            if (user.IndexOf("@") > -1) {
                string[] Split = user.Split('@');
                user = Split[0];
                domain = Split[1];
            }
            
            using (Bitmap bmp = new Bitmap(width, height, PixelFormat.Format32bppArgb))
            using (Graphics g = Graphics.FromImage(bmp))
            using (SolidBrush whiteBrush = new SolidBrush(System.Drawing.Color.White))
            using (Pen blackPen = new Pen(System.Drawing.Color.Black, 1)) {
                g.PageUnit = GraphicsUnit.Pixel;
                g.PageScale = 1;
                g.FillRectangle(whiteBrush, 0, 0, width, height);
                DrawSemi3dBlock(g, System.Drawing.Color.LightGray, System.Drawing.Color.Black, System.Drawing.Color.DarkGray, 0, 7, width, 4);
                for (int i = 1; i < 24; i++) {
                    g.DrawLine(blackPen, i * sectionWidth, 7, i * sectionWidth, 10);
                }

                // The group strip fetches nothing; it is drawn only from markers already collected
                // in slXor by earlier rows.
                if (cs == ColorScheme.Group)
                    DrawGroup(g, cs);
                else
                    GetTimes(user, domain, g, cs);
                g.Dispose();
                string filepath = System.IO.Path.Combine(RenbeRix.HelperClasses.Misc.ZallaLioPaths.MailProcessingPath, filename);
                try {
                    bmp.Save(filepath, ImageFormat.Png);
                }
                catch { }
            }
            return string.Format("<img src=\"{1}MailProcessing/{0}\">", filename, WebPath.VirtualAppPath);
        }

        /// <summary>
        /// Collects the resource's non-transparent occurrences for the shown day into a local list
        /// and into slXor, then draws them. Any exception stops collection but still draws what was
        /// gathered.
        /// </summary>
        void GetDomainResourceTimes(string resource, string domain, Graphics g, ColorScheme cs) {
            SortedList sl = new SortedList();
            try {
                var data = RemoteWrapper.GetDomainResourceCalendarData(Global.CurrentUser, resource);
                if (data != null) {
                    data.ParseAllEvents();
                    foreach (VCalendar calendar in data.ParsedEvents) {
                        foreach (CalendarEvent calendarEvent in calendar.EventList) {
                            if (calendarEvent.Transparent != Transparencies.Transparent) {
                                int timezone = UserCache.GetUsersMailSettings(Global.CurrentUser, Global.CurrentUser.EmailAddress).TimeZoneIndex;
                                foreach (DateTime eventDate in calendarEvent.DatesInRange(startdate, enddate, calendar, timezone)) {
                                    if (eventDate == DateTime.MinValue)
                                        continue;
                                    // Clips each occurrence to the shown day. A null result means
                                    // the occurrence falls outside it and is skipped.
                                    DateTime[] startAndEnd = calendarEvent.Constrain(eventDate, startdate.Date, enddate);
                                    if (startAndEnd == null)
                                        continue;
                                    // Skips spans that run from midnight to a midnight on a later
                                    // date, so a 00:00–00:00 whole-day item does not fill the
                                    // strip. A 09:00–10:00 span, or any span with a non-midnight
                                    // end, is kept.
                                    if (startAndEnd[0].Date == startAndEnd[1].Date || startAndEnd[0].TimeOfDay != new TimeSpan(0, 0, 0) || startAndEnd[1].TimeOfDay != new TimeSpan(0, 0, 0)) {
                                        // Start markers are true and end markers are false. Each
                                        // key gets a new tick offset so that SortedList never
                                        // overwrites an earlier marker.
                                        sl[startAndEnd[0].AddTicks(ticker++)] = true;
                                        sl[startAndEnd[1].AddTicks(ticker++)] = false;
                                        slXor[startAndEnd[0].AddTicks(ticker++)] = true;
                                        slXor[startAndEnd[1].AddTicks(ticker++)] = false;
                                    }
                                }
                            }
                        }
                    }
                }
            }
            catch {
            }
            DrawTime(g, sl, cs);
        }

        void GetTimes(string user, string domain, Graphics g, ColorScheme cs) {
            SortedList sl = new SortedList();

            // Folder IDs come from the current user's calendar view settings of type Publisher.
            // The default folder is requested with an empty name, and the others by UID.
            if (publicAvail || user == Global.CurrentUser.UserName) {
                //Show free/busy from all public folders
                var ssdes = RemoteWrapper.GetUsersMailSettings(Global.CurrentUser, Global.CurrentUser.EmailAddress).CalendarSettings.ViewSettings;
                foreach (CalendarTaskViewSettings settings in ssdes.Where(p => p.Type == ShareType.Publisher)) {
                    string folder = settings.IsDefault ? "" : settings.UID;
                    GetTimes(user, domain, sl, folder);
                }
            }
            // Without public availability, the folders this user shares as Availability with the
            // current user are also read. Both branches can run for the current user, adding
            // markers to the same list.
            if (!publicAvail) {
                //Show all shared ones
                foreach (ShareConnectorData scd2 in scd.Where(p => p.ShareType == SharingItem.Availability && p.OwnerUsername == user)) {
                    string folder = scd2.IsDefault ? "" : scd2.ItemID;
                    GetTimes(user, domain, sl, folder);
                }
            }

            DrawTime(g, sl, cs);
        }

        /// <summary>
        /// Reads one calendar folder and appends start and end markers for its busy occurrences to
        /// sl and slXor. The CalendarName parameter hides the property of the same name. Exceptions
        /// are swallowed, so a failing folder adds nothing, while markers from earlier folders are
        /// kept.
        /// </summary>
        void GetTimes(string user, string domain, SortedList sl, string CalendarName) {
            try {
                CalendarData data = RemoteWrapper.GetCalendarEvents(Global.CurrentUser, domain, user, CalendarName);

                if (data != null) {
                    data.ParseAllEvents();
                    foreach (VCalendar calendar in data.ParsedEvents) {
                        CalendarEvent e = calendar.GetMainEvent();
                        if (e != null && e.Transparent != Transparencies.Transparent) {


                            bool include = true;
                            // Invitations the user has not answered are left out. If the user is
                            // an attendee with no participation status or NEEDS-ACTION, the event
                            // is excluded. Any other status, or not being an attendee at all,
                            // keeps it.
                            foreach (Attendee at in e.AttendeeList) {
                                if (at.AddressStripped.EqualsInvariant(user + "@" + domain)) {
                                    if (at.ParticipationStatus.HasValue() && !at.ParticipationStatus.EqualsInvariant("NEEDS-ACTION")) { //Me as attendee
                                        break;
                                    }
                                    include = false;
                                    break;
                                }
                            }
                            if (include) {
                                int timezone = UserCache.GetUsersMailSettings(Global.CurrentUser, Global.CurrentUser.EmailAddress).TimeZoneIndex;
                                foreach (DateTime eventDate in e.DatesInRange(startdate, enddate, calendar, timezone)) {
                                    if (eventDate == DateTime.MinValue)
                                        continue;
                                    DateTime[] startAndEnd = e.Constrain(eventDate, startdate, enddate);
                                    if (startAndEnd == null)
                                        continue;
                                    // Same whole-day filter and marker scheme as
                                    // GetDomainResourceTimes.
                                    if (startAndEnd[0].Date == startAndEnd[1].Date || startAndEnd[0].TimeOfDay != new TimeSpan(0, 0, 0) || startAndEnd[1].TimeOfDay != new TimeSpan(0, 0, 0)) {
                                        sl[startAndEnd[0].AddTicks(ticker++)] = true;
                                        sl[startAndEnd[1].AddTicks(ticker++)] = false;
                                        slXor[startAndEnd[0].AddTicks(ticker++)] = true;
                                        slXor[startAndEnd[1].AddTicks(ticker++)] = false;
                                    }
                                }
                            }
                        }
                    }
                }
            }
            catch {
            }
        }


        /// <summary>
        /// Combined start and end markers from every row drawn so far. DrawGroup reads them to find
        /// the shared free time.
        /// </summary>
        SortedList slXor = new SortedList();
        /// <summary>
        /// Walks the combined markers keeping a count of overlapping busy intervals and paints each
        /// stretch where the count is zero. A gap starts at thedate, or at the marker that brought
        /// the count back to zero, and ends at the next start marker.
        /// </summary>
        void DrawGroup(Graphics g, ColorScheme cs) {
            int most = 0;
            DateTime start = thedate;
            // A sentinel start just past the end of the day closes the last gap at midnight, so
            // free time after the final busy interval is drawn.
            slXor[thedate.AddDays(1).AddTicks(99999)] = true;
            foreach (DateTime dt in slXor.Keys) {
                if ((bool)slXor[dt] == false) {
                    most--;
                    if (most == 0)
                        start = dt;

                }
                else {
                    most++;
                    if (most == 1) {
                        TimeSpan ts = dt.Subtract(start);
                        int length = (int)(ts.TotalMinutes / 15 * quarterSectionWidth + 1);
                        // Gaps under 12 minutes are not drawn: length is (int)(minutes / 3 + 1),
                        // which exceeds 4 only from 12 minutes up. A 30-minute gap gives 11
                        // pixels, and 09:00 begins at 540 / 15 × 5 = 180.
                        if (length > 4) {
                            TimeSpan ts1 = start.Subtract(start.Date);
                            int begin = (int)(ts1.TotalMinutes / 15 * quarterSectionWidth);
                            if (cs == ColorScheme.My)
                                DrawSemi3dBlock(g, System.Drawing.Color.LightYellow, System.Drawing.Color.Black, System.Drawing.Color.PaleGoldenrod, begin, 4, length, 11);
                            else if (cs == ColorScheme.Group)
                                DrawSemi3dBlock(g, System.Drawing.Color.LightGreen, System.Drawing.Color.Black, System.Drawing.Color.ForestGreen, begin, 4, length, 11);
                            else if (cs == ColorScheme.Others) {
                                DrawSemi3dBlock(g, System.Drawing.Color.LightBlue, System.Drawing.Color.Black, System.Drawing.Color.DarkBlue, begin, 4, length, 11);
                            }
                            // Redraws the hour ticks that fall strictly inside the block so that
                            // hour boundaries stay visible on top of it.
                            for (int i = 1; i < 24; i++) {
                                if (i * sectionWidth > begin && i * sectionWidth < begin + length) {
                                    g.DrawLine(Pens.Black, i * sectionWidth, 4, i * sectionWidth, 15);
                                }
                            }
                        }
                    }
                }
            }
        }
        /// <summary>
        /// Merges overlapping busy intervals from one row's markers into single blocks. For
        /// 09:00–10:00 and 09:30–11:00, the keys run T, T, F, F, so one block is drawn from x=180
        /// with length 120 / 15 × 5 + 1 = 41.
        /// </summary>
        void DrawTime(Graphics g, SortedList sl, ColorScheme cs) {


            int count = 0;
            DateTime start = DateTime.MinValue;
            foreach (DateTime dt in sl.Keys) {
                if ((bool)sl[dt] == true) {
                    count++;
                    if (count == 1) {
                        start = dt;
                    }

                }
                else {
                    count--;
                    if (count == 0) {
                        // Skips the case where an end brings the count to zero before any start
                        // has been recorded.
                        if (start == DateTime.MinValue)
                            continue;
                        TimeSpan ts = dt.Subtract(start);
                        int length = (int)(ts.TotalMinutes / 15 * quarterSectionWidth + 1);
                        TimeSpan ts1 = start.Subtract(start.Date);
                        int begin = (int)(ts1.TotalMinutes / 15 * quarterSectionWidth);
                        if (cs == ColorScheme.My)
                            DrawSemi3dBlock(g, System.Drawing.Color.LightYellow, System.Drawing.Color.Black, System.Drawing.Color.Goldenrod, begin, 4, length, 11);
                        else if (cs == ColorScheme.Group)
                            DrawSemi3dBlock(g, System.Drawing.Color.LightGreen, System.Drawing.Color.Black, System.Drawing.Color.ForestGreen, begin, 4, length, 11);
                        else if (cs == ColorScheme.Others) {
                            DrawSemi3dBlock(g, System.Drawing.Color.LightBlue, System.Drawing.Color.Black, System.Drawing.Color.DarkBlue, begin, 4, length, 11);
                        }
                        for (int i = 1; i < 24; i++) {
                            if (i * sectionWidth > begin && i * sectionWidth < begin + length) {
                                g.DrawLine(Pens.Black, i * sectionWidth, 4, i * sectionWidth, 15);
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Reads the ';'-separated users query value with leading and trailing spaces and
        /// semicolons removed. Entries that throw are skipped.
        /// </summary>
        string[] GetUserList() {
            List<string> usernames = new List<string>();
            foreach (EmailAddress address in EmailParser.GetEmailAddressesFromString((Request.QueryString["users"] ?? "").Trim(' ', ';'))) {
                try {
                    string user = address.Address.Trim();
                    // Only addresses that contain '@' and pass verification are kept, so every
                    // returned entry can be split into a user and a domain by GenerateImage.
                    if (user.IndexOf('@') > -1 && Parser.VerifyEmail(user))
                        usernames.Add(address.Address);
                }
                catch { }
            }
            return usernames.ToArray();
        }
    }
}
