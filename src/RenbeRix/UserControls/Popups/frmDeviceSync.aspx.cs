/*
 * Runs a popup page that shows the device types the user can sync, split into mobile and desktop
 * lists, each with a description panel for the selected type, plus a grid of the user's current
 * sync connections. The grid merges SyncML and ActiveSync devices, calendar lookups and the last
 * CalDAV and CardDAV access stamps kept in the user's mail settings. Each row is keyed as a type
 * prefix, a bar and an ID. Deleting checked rows reads that prefix to pick the removal call. It
 * then reruns the refresh path, which rebuilds the grid and redraws both description panels from
 * the device IDs held in hidden fields. Every request also records the time the page was viewed.
 */
using System;
using System.Web.UI.WebControls;
using System.Collections.Generic;
using System.Linq;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Globalization;
using EvbeDex.ZallaLio.Remoting;
using RenbeRix.ProductInfo;
using EvbeDex.Web.Controls;
using System.Text;
using ZallaLio.Config;
using ZallaLio.Config.Calendaring;
using SmarterTrack.HelperClasses.Translation;
using HyperControls = EvbeDex.HyperControls;
using ZallaLio.RemoteInterface.DataClasses;

namespace RenbeRix.UserControls.Popups
{
    public partial class frmDeviceSync : HelperClasses.CustomPage
    {
        #region Page Events

        /// <summary>
        /// Handlers are attached on each init so postback events from the checkbox, the delete
        /// button and the refresh link reach this page.
        /// </summary>
        protected override void OnInit(EventArgs e)
        {
            base.OnInit(e);
            chkShowAtLogin.CheckedChanged += chkShowAtLogin_CheckedChanged;
            btnDelete.Click += btnDelete_Click;
            lnkRefresh.Click += lnkRefresh_Click;
        }

        /// <summary>
        /// Reloads the user's settings, changes only the show-at-login flag and saves them back, so
        /// the other settings are written as they were read.
        /// </summary>
        void chkShowAtLogin_CheckedChanged(object sender, EventArgs e)
        {
            var userMailSettingsData = HelperClasses.RemoteWrapper.GetUsersMailSettings(Global.CurrentUser, Global.CurrentUser.EmailAddress);
            userMailSettingsData.showSUSC = chkShowAtLogin.Checked;
            HelperClasses.RemoteWrapper.SetUsersMailSettings(Global.CurrentUser, Global.CurrentUser.EmailAddress, userMailSettingsData);
        }

        /// <summary>
        /// Rebuilds the grid, then redraws both panels for the device IDs held in the hidden
        /// fields, which Page_Load fills on the first load.
        /// </summary>
        void lnkRefresh_Click(object sender, EventArgs e)
        {
            GenerateGrid();

            ShowMobileDeviceInfo(hfMobileDeviceID.Value);
            ShowDesktopDeviceInfo(hfDesktopDeviceID.Value);
        }

        private void ShowDesktopDeviceInfo(string deviceId)
        {
            litDesktopDeviceInfo.Text = BuildDeviceText(deviceId);
        }

        private void ShowMobileDeviceInfo(string deviceId)
        {
            litMobileDeviceInfo.Text = BuildDeviceText(deviceId);
        }

        /// <summary>
        /// Returns HTML for one device type: its name, its description, a line listing what it
        /// syncs, and a block for each protocol with that protocol's status for this user. An ID
        /// that matches no device returns the text "Device not found!".
        /// </summary>
        private string BuildDeviceText(string deviceId)
        {
            // Matches by comparing each device ID as a string, because the callers pass string IDs
            // from the hidden fields or the device list.
            ProductInfo.SyncDevice sd = HelperClasses.Users.UserCache.GetSyncableDeviceList().FirstOrDefault(d => d.DeviceID.ToString() == deviceId);

            if (sd == null)
                return "Device not found!";

            StringBuilder sb = new StringBuilder();
            
            // Collects the labels of the available capabilities, each followed by a comma and a
            // space.
            StringBuilder sbCaps = new StringBuilder();
            sbCaps.Append(HelperClasses.GlobalStrings.Synchronizes + " ");

            foreach (var cap in sd.CapabilityMap)
            {
                if (cap.Available == true)
                {
                    switch (cap.Capability)
                    {
                        case SyncCapabilities.Calendars:
                            sbCaps.AppendFormat("{0}, ", HelperClasses.GlobalStrings.Appointments);
                            break;
                        case SyncCapabilities.Contacts:
                            sbCaps.AppendFormat("{0}, ", HelperClasses.GlobalStrings.Contacts);
                            break;
                        case SyncCapabilities.PushEmail:
                            sbCaps.AppendFormat("{0}, ", HelperClasses.GlobalStrings.Email);
                            break;
                        case SyncCapabilities.Notes:
                            sbCaps.AppendFormat("{0}, ", HelperClasses.GlobalStrings.Notes);
                            break;
                        case SyncCapabilities.Tasks:
                            sbCaps.AppendFormat("{0}, ", HelperClasses.GlobalStrings.Tasks);
                            break;
                        // Capabilities other than these five add no label.
                        default:
                            break;
                    }
                }
            }

            sb.Append("<div class='DeviceWrapper'>");
            sb.AppendFormat("<div class='DeviceName'>{0}</div>", sd.LongName);
            sb.AppendFormat("<div class='DeviceDescription'>{0}</div>", sd.Description);
            // Trimming commas and spaces from both ends drops the last separator: "Synchronizes
            // Appointments, Contacts, " becomes "Synchronizes Appointments, Contacts".
            sb.AppendFormat("<div class='DeviceCapabilities'>{0}</div>", sbCaps.ToString().Trim(new char []{',',' '}));
            
            foreach (SyncProtocol protocol in sd.Protocols)
            {
                sb.Append("<div class='ProtocolWrapper'>");
                sb.AppendFormat("<div class='ProtocolName'>{0}</div>", protocol.LongName);
                sb.AppendFormat("<div class='ProtocolDescription'>{0}</div>", protocol.ProtocolDescription);
                sb.AppendFormat("<div class='ProtocolDescription'>{0}</div>", protocol.DeviceProtocolDescription);
                sb.AppendFormat("<div class='ProtocolStatus'>{0}</div>", GetStatus(protocol.ShortName));
                sb.Append("</div>");
            }

            sb.Append("</div>");

            return sb.ToString();
        }

        /// <summary>
        /// Maps a protocol short name to an enabled or disabled label for the current user. Names
        /// other than the three handled return an empty string. All three flags are computed on
        /// every call, whichever name is asked for.
        /// </summary>
        private string GetStatus(string p)
        {
            var mailSettings = HelperClasses.Users.UserCache.GetGlobalMailSettings(Global.CurrentUser);
            var domainSettings = HelperClasses.Users.UserCache.GetDomainSettings(Global.CurrentUser, Global.CurrentUser.domain);
            var enterprise = HelperClasses.LicensingHelper.Details.HasEnterpriseFunctionality;
            // ActiveSync needs enterprise features, ActiveSync in the license and ActiveSync
            // enabled for this user.
            bool activeSync = (enterprise &&
                HelperClasses.LicensingHelper.Details.IsActiveSyncEnabled &&
                HelperClasses.RemoteWrapper.IsUserEnabledForActiveSync(Global.CurrentUser, Global.CurrentUser.EmailAddress));

            // SyncML needs enterprise features, the server-wide SyncML service and SyncML turned
            // on for the domain.
            bool syncML = (enterprise &&
                mailSettings.ServiceSettings.syncMLServiceEnabled &&
                domainSettings.syncML);

            // Calendar-list sync counts as enabled when enterprise features are on and the domain
            // shares at least one of calendars, contacts or tasks.
            bool stsSync = enterprise && (domainSettings.sharedCalendars || domainSettings.sharedContacts || domainSettings.sharedTasks);

            switch (p)
            {
                case "ActiveSync":
                    if (activeSync)
                        return HelperClasses.GlobalStrings.ActiveSyncEnabled;
                    else                        
                        return HelperClasses.GlobalStrings.ActiveSyncDisabled;
                case "SyncML":
                    if (syncML)
                        return HelperClasses.GlobalStrings.SyncMLEnabled;
                    else
                        return HelperClasses.GlobalStrings.SyncMLDisabled;
                case "Add To Outlook":
                    if (stsSync)
                        return HelperClasses.GlobalStrings.AddToOutlookEnabled;
                    else
                        return HelperClasses.GlobalStrings.AddToOutlookDisabled;
                default:
                    break;
            }
            

            return "";
        }

        /// <summary>
        /// Deletes each checked grid row according to the prefix of its key, passing the part after
        /// the prefix as the ID. For example, SYNCML|abc calls DeleteSyncMLDevice with abc. For
        /// CalDAV and CardDAV rows, the deletion is clearing the access stamp in the loaded
        /// settings, so GenerateGrid no longer adds those rows.
        /// </summary>
        void btnDelete_Click(object sender, EventArgs e)
        {
            var userSettings = HelperClasses.Users.UserCache.GetUsersMailSettings(Global.CurrentUser, Global.CurrentUser.EmailAddress);
            foreach (var key in grdActiveDevices.CheckedRows)
            {
                if (key.StartsWith("ACTIVESYNC|"))
                {
                    HelperClasses.RemoteWrapper.DeleteActiveSyncDevice(Global.CurrentUser, Global.CurrentUser.domain, Global.CurrentUser.userName, key.Substring("ACTIVESYNC|".Length));
                } 
                else if (key.StartsWith("SYNCML|"))
                {
                    HelperClasses.RemoteWrapper.DeleteSyncMLDevice(Global.CurrentUser, Global.CurrentUser.domain, Global.CurrentUser.userName, key.Substring("SYNCML|".Length));
                }
                else if (key.StartsWith("STSSYNC|"))
                {
                    HelperClasses.RemoteWrapper.DeleteStsMap(Global.CurrentUser, Global.CurrentUser.EmailAddress, key.Substring("STSSYNC|".Length));
                }
                else if (key.StartsWith("CALDAV|"))
                {
                    userSettings.lastCalDAVAccess = "";
                }
                else if (key.StartsWith("CARDDAV|"))
                {
                    userSettings.lastCardDAVAccess = "";
                }
            }
            // Saved once after the loop, so every cleared stamp is written in a single update.
            // This save also runs when no DAV row was checked.
            HelperClasses.RemoteWrapper.SetUsersMailSettings(Global.CurrentUser, Global.CurrentUser.EmailAddress, userSettings);
            // Reuses the refresh path so the grid and panels show the state after deletion.
            lnkRefresh_Click(sender, e);
        }
        #endregion

        #region Javascript properties

        public string GoogleTranslateLanguage
        {
            get { return GoogleTranslation.GetGoogleSafeCulture(CultureInfo.CurrentCulture.Name); }
        }

        /// <summary>
        /// Returns script tags that load the translation API and call InitTranslate. It returns an
        /// empty string when the culture maps to en.
        /// </summary>
        public string GoogleTranslate
        {
            get
            {
                if (GoogleTranslateLanguage == "en")
                {
                    return "";
                }

                // The scheme follows the request, so the script loads over the same protocol as
                // the page.
                string httpStr = (Request.IsSecureConnection) ? "https" : "http";

                return "<script type=\"text/javascript\" src=\"" + httpStr + "://www.google.com/jsapi\"></script>" +
                        "<script type=\"text/javascript\">" +
                    "google.load(\"language\", \"1\"); InitTranslate(); " +
                        "</script>";
            }
        }

        public string BlankGif
        {
            get { return EvbeDex.Web.WebPath.VirtualAppPath + "s.gif"; }
        }

        #endregion

        #region Tab Selection
        protected void Page_Load(object sender, EventArgs e)
        {
            // Selects the third tab when the query string asks for tab=devices.
            if (Request.QueryString["tab"] == "devices")
            {
                tabStrip.SelectedIndex = 2;
            }

            // This runs on every request, postbacks included, so the view time is stamped each
            // time.
            UserMailSettingsData userSettings = HelperClasses.RemoteWrapper.GetUsersMailSettings(Global.CurrentUser, Global.CurrentUser.EmailAddress);
            userSettings.lastViewedSUSC = DateTime.UtcNow;
            HelperClasses.RemoteWrapper.SetUsersMailSettings(Global.CurrentUser, Global.CurrentUser.EmailAddress, userSettings);
            tabStrip.Options.TabChanged = "TabChanged";

            // The checkbox state, the client-side preselection of the first device of each kind
            // through SelectDevice, and the grid are all set up only on the first load.
            if (!IsPostBack)
            {
                chkShowAtLogin.Checked = HelperClasses.Users.UserCache.GetUsersMailSettings(Global.CurrentUser, Global.CurrentUser.EmailAddress).showSUSC;

                ProductInfo.SyncDevice sd = HelperClasses.Users.UserCache.GetSyncableDeviceList().FirstOrDefault(d => d.DeviceType == ZallaLioDeviceType.Device);

                if (sd != null)
                {
                    ShowMobileDeviceInfo(sd.DeviceID.ToString());
                    hfMobileDeviceID.Value = sd.DeviceID.ToString();
                    ClientScript.RegisterStartupScript(GetType(), "setMobileDevice", "SelectDevice(" + sd.DeviceID.ToString() + ");", true);
                }

                sd = HelperClasses.Users.UserCache.GetSyncableDeviceList().FirstOrDefault(d => d.DeviceType == ZallaLioDeviceType.Desktop);

                if (sd != null)
                {
                    ShowDesktopDeviceInfo(sd.DeviceID.ToString());
                    hfDesktopDeviceID.Value = sd.DeviceID.ToString();

                    ClientScript.RegisterStartupScript(GetType(), "setDesktopDevice", "SelectDevice(" + sd.DeviceID.ToString() + ");", true);
                }

                GenerateGrid();
            }

            // Attaches the context menu with edit and delete actions to the grid on every request.
            HyperContextMenu1.CreateHyperMenu(grdActiveDevices, null, new object[] { btnEdit, btnDelete });

            // The device lists are made of dynamically loaded controls, which ASP.NET does not
            // recreate on postback, so they are rebuilt on every request.
            BuildMobileDeviceList();
            BuildDesktopDeviceList();

            // Any culture other than en shows a notice that the page was translated automatically.
            if (GoogleTranslateLanguage != "en")
            {
                ResultSuccess = HelperClasses.GlobalStrings.AutomaticallyTranslated;
            }
        }

        /// <summary>
        /// Adds one SyncDevice user control for each desktop device type, then a div with
        /// clear:both after them.
        /// </summary>
        private void BuildDesktopDeviceList()
        {
            var devices = HelperClasses.Users.UserCache.GetSyncableDeviceList();

            foreach (var device in devices.Where(d => d.DeviceType == ZallaLioDeviceType.Desktop))
            {
                UserControls.SyncDevice dev = LoadControl("~/UserControls/SyncDevice.ascx") as UserControls.SyncDevice;
                dev.DeviceID = device.DeviceID.ToString();
                dev.DeviceName = device.ShortName;
                dev.ImageUrl = device.ImageUrl;
                divDesktopDevices.Controls.Add(dev);
            }

            divDesktopDevices.Controls.Add(new LiteralControl("<div style='clear:both'></div>"));
        }

        /// <summary>
        /// Works like BuildDesktopDeviceList but for mobile device types, filling divMobileDevices.
        /// </summary>
        private void BuildMobileDeviceList()
        {
            var devices = HelperClasses.Users.UserCache.GetSyncableDeviceList();

            foreach (var device in devices.Where(d => d.DeviceType == ZallaLioDeviceType.Device))
            {
                UserControls.SyncDevice dev = LoadControl("~/UserControls/SyncDevice.ascx") as UserControls.SyncDevice;
                dev.DeviceID = device.DeviceID.ToString();
                dev.DeviceName = device.ShortName;
                dev.ImageUrl = device.ImageUrl;
                divMobileDevices.Controls.Add(dev);
            }

            divMobileDevices.Controls.Add(new LiteralControl("<div style='clear:both'></div>"));
        }

        /// <summary>
        /// Collects the user's sync connections from five sources into SyncDevice rows and binds
        /// them to the grid. Each DeviceId is a prefix naming the source, a bar and the source's
        /// own ID, which btnDelete_Click relies on. Url names the page that handles that
        /// connection.
        /// </summary>
        private void GenerateGrid()
        {
            UserMailSettingsData userMailSettingsData = HelperClasses.Users.UserCache.GetUsersMailSettings(Global.CurrentUser, Global.CurrentUser.EmailAddress);
            List<SyncMLDevice> syncmlDevices = new List<SyncMLDevice>(HelperClasses.RemoteWrapper.GetSyncMLDevices(Global.CurrentUser, Global.CurrentUser.domain, Global.CurrentUser.userName));
            List<EvbeDex.ActiveSync.Storage.ActiveSyncDevice> activeSyncDevices = new List<EvbeDex.ActiveSync.Storage.ActiveSyncDevice>(HelperClasses.RemoteWrapper.GetActiveSyncDevices(Global.CurrentUser, Global.CurrentUser.domain, Global.CurrentUser.userName));
            CalendarLookupData[] calendarLookups = new List<CalendarLookupData>(HelperClasses.RemoteWrapper.GetCalendarLookupDataByUser(Global.CurrentUser, Global.CurrentUser.EmailAddress)).ToArray();
            
            // Only calendar lookups with stsVersion 1.1 appear as grid rows.
            calendarLookups = calendarLookups.Where(c => c.stsVersion == "1.1").ToArray();

            List<SyncDevice> devices = new List<SyncDevice>();


            foreach (SyncMLDevice device in syncmlDevices)
            {
                devices.Add(new SyncDevice
                {
                    DeviceId = "SYNCML|" + device.DeviceID,
                    LastSyncTimeUTC = device.LastSyncTimeUTC,
                    Name = device.Name,
                    SyncType = HelperClasses.GlobalStrings.SyncML,
                    Description = device.Type,
                    Url = "frmSyncML.aspx?from=DS&device=" + device.DeviceID
                });
            }

            foreach (EvbeDex.ActiveSync.Storage.ActiveSyncDevice device in activeSyncDevices)
            {
                devices.Add(new SyncDevice
                {
                    DeviceId = "ACTIVESYNC|" + device.DeviceId,
                    LastSyncTimeUTC = device.LastSyncTimeUTC,
                    SyncType = HelperClasses.GlobalStrings.ActiveSync,
                    Name = device.Name,
                    Description = "",
                    Url = "frmActiveSync.aspx?from=DS&device=" + device.DeviceId
                });
            }

            foreach (CalendarLookupData lookup in calendarLookups)
            {
                devices.Add(new SyncDevice
                {
                    DeviceId = "STSSYNC|" + lookup.Guid.ToString(),
                    LastSyncTimeUTC = lookup.LastSyncTimeUtc,
                    SyncType = HelperClasses.GlobalStrings.AddToOutlook,
                    Name = lookup.FriendlyName,
                    Description = lookup.Description,
                    Url = "frmStsSync.aspx?from=DS&guid=" + lookup.Guid.ToString()
                });
            }

            // The stamp holds a bar-separated value whose second part is parsed as a long and
            // passed to DateTime.FromBinary; a value shaped "x|n" gives FromBinary(n).
            if (userMailSettingsData.lastCalDAVAccess.HasValue())
            {
                DateTime utcTime = DateTime.FromBinary(long.Parse(userMailSettingsData.lastCalDAVAccess.Split('|')[1]));

                devices.Add(new SyncDevice
                {
                    DeviceId = "CALDAV|",
                    LastSyncTimeUTC = utcTime,
                    SyncType = HelperClasses.GlobalStrings.CalDAV,
                    Name = HelperClasses.GlobalStrings.CalDAV,
                    Description = "",
                    Url = "frmDAVSync.aspx?type=cal"
                });
            }

            // Works like the CalDAV branch, using the CardDAV stamp.
            if (userMailSettingsData.lastCardDAVAccess.HasValue())
            {
                DateTime utcTime = DateTime.FromBinary(long.Parse(userMailSettingsData.lastCardDAVAccess.Split('|')[1]));

                devices.Add(new SyncDevice
                {
                    DeviceId = "CARDDAV|",
                    LastSyncTimeUTC = utcTime,
                    SyncType = HelperClasses.GlobalStrings.CardDAV,
                    Name = HelperClasses.GlobalStrings.CardDAV,
                    Description = "",
                    Url = "frmDAVSync.aspx?type=card"
                });
            }

            // The checkbox column holds each row's prefixed DeviceId.
            grdActiveDevices.AddColumn(new HyperControls.HGCheckBoxColumn("DeviceId"));
            grdActiveDevices.AddColumn(new HyperControls.HGDataColumn("Name", HelperClasses.GlobalStrings.Name) { HtmlEncode = true });
            grdActiveDevices.AddColumn(new HyperControls.HGDataColumn("SyncType", HelperClasses.GlobalStrings.Type) { HtmlEncode = true});
            grdActiveDevices.AddColumn(new HyperControls.HGDataColumn("Description", HelperClasses.GlobalStrings.Description) { HtmlEncode = true });
            // The offset is the user's time zone bias at the current time, in minutes; a bias of
            // two hours gives 120.
            grdActiveDevices.AddColumn(new HyperControls.HGDateTimeColumn("LastSyncTimeUTC", HelperClasses.GlobalStrings.LastSync) { MinutesToAdjustTimeFromUTC = (int) HelperClasses.UserInformation.GetUserTimeZoneBias(DateTime.UtcNow).TotalMinutes });
            // Double-clicking a row opens Main/ plus its Url, for example
            // Main/frmSyncML.aspx?from=DS&device= followed by the device ID.
            grdActiveDevices.DoubleClickUrlColumn = grdActiveDevices.AddColumn(new HyperControls.HGUrlColumn("Url", EvbeDex.Web.WebPath.VirtualAppPath + "Main/{0}"));
            // Pressing delete in the grid runs the same server action as the delete button.
            grdActiveDevices.DeleteKeyCallback = btnDelete.GetJavascriptCommand();
            grdActiveDevices.DataSource = devices;
            grdActiveDevices.DataBind();

            // An empty list hides the grid and shows the no-devices message instead.
            if (devices.Count == 0)
            {
                NoDevicesDiv.Visible = true;
                grdActiveDevices.Visible = false;
            }
            else
            {
                NoDevicesDiv.Visible = false;
                grdActiveDevices.Visible = true;
            }
        }

        /// <summary>
        /// Row type used only by the grid. It is distinct from ProductInfo.SyncDevice, which
        /// describes syncable device types, and from the SyncDevice user control.
        /// </summary>
        class SyncDevice
        {
            public string DeviceId { get; set; }
            public string Name { get; set; }
            public string Description { get; set; }
            public string SyncType { get; set; }
            public DateTime LastSyncTimeUTC { get; set; }
            public string Url { get; set; }
        }
        #endregion
    }
}
