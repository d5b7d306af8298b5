/*
 * Builds a popup that lets the current user pick one of their own or shared calendar, contact or
 * task lists and hand it to a desktop client through an stssync link. OnInit reads the list type,
 * name and owner from the query string and wires the handlers. Page_Load fills the drop-downs on
 * the first request and, on every request, derives ShareOwner and ListName from the selected
 * "owner|id" item value. On OK, a lookup record keyed by a fresh GUID is stored remotely, and a
 * startup script navigates to an stssync URL carrying that GUID and then closes the popup.
 */
using System;
using System.Linq;
using System.Text;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using ZallaLio.Config.Calendaring;
using ZallaLio.Config.Sharing;
using ZallaLio.RemoteInterface;
using ZallaLio.RemoteInterface.Sharing;
using EvbeDex.Common.Utilities;
using EvbeDex.HyperControls;
using EvbeDex.Web;
using EvbeDex.Web.Controls;
using RenbeRix.HelperClasses;
using RenbeRix.HelperClasses.Logs;
using RenbeRix.HelperClasses.Users;

namespace RenbeRix.Main
{
    public class frmPopupAddToOutlook : CustomPage
    {
        protected ButtonBarIcon btnCancel;
        protected ButtonBarIcon btnOK;
        protected WarningMessage OutlookInfo;
        protected DropDownSetting lstStsVersion;
        protected DropDownSetting lstCalendars;
        protected DropDownSetting lstContacts;
        protected DropDownSetting lstTasks;
        protected TextSetting txtDescription;
        protected TextSetting txtStsDisplayName;
        protected UpdatePanel UpdatePanel1;

        private string ShareOwner { get; set; }
        private string ListType { get; set; }
        private string Name { get; set; }
        private string ListName { get; set; }
        
        #region Page Events
        protected override void OnInit(EventArgs e)
        {
            // Missing query values become empty strings, so the EqualsInvariant checks below get a
            // string rather than null; a ListType matching none of the three known types leaves
            // every list hidden.
            ListName = Request.QueryString["calname"] ?? "";
            Name = Request.QueryString["name"] ?? "";
            ListType = Request.QueryString["type"] ?? "";
            ShareOwner = Request.QueryString["shareowner"] ?? "";

            // Handlers are attached before base.OnInit so that Page_Load runs on each request,
            // including the postback that raises the click.
            btnOK.Click += btnOK_Click;
            Load += Page_Load;
            base.OnInit(e);
        }

        private void Page_Load(object sender, EventArgs e)
        {
            Title = GlobalStrings.AddToOutlook;
            if (!IsPostBack)
            {
                // For each of the three known types this is replaced below by the selected item's
                // text, so the query name remains only for an unknown type.
                txtStsDisplayName.Text = ListName;
                txtDescription.Text = Strings.Main.frmPopupAddToOutlook.DescriptionDefault;
                // FillLists must run before the SelectedItem reads below; it is not called again
                // on postbacks.
                FillLists();
                lstCalendars.Visible = ListType.EqualsInvariant("calendar");
                lstContacts.Visible = ListType.EqualsInvariant("contacts");
                lstTasks.Visible = ListType.EqualsInvariant("tasks");
            }

            // This block also runs on postbacks, so ShareOwner and ListName follow the current
            // selection when btnOK_Click runs. For example, the value "user1|" splits into
            // ShareOwner "user1" and ListName "".
            if (ListType.EqualsInvariant("calendar"))
            {
                if (!IsPostBack)
                    txtStsDisplayName.Text = lstCalendars.SelectedItem.Text;
                ShareOwner = lstCalendars.SelectedItem.Value.Split('|')[0];
                ListName = lstCalendars.SelectedItem.Value.Split('|')[1];
                // An id of "Calendar_" is handled like the default calendar and maps to an empty
                // ListName.
                if (ListName.EqualsInvariant("Calendar_"))
                    ListName = string.Empty;
            } 
            else if (ListType.EqualsInvariant("contacts"))
            {
                if (!IsPostBack)
                    txtStsDisplayName.Text = lstContacts.SelectedItem.Text;
                // The "gal" value has no "|" separator, so it is checked before splitting and
                // clears both owner and list name.
                if (lstContacts.SelectedItem.Value != "gal")
                {
                    ShareOwner = lstContacts.SelectedItem.Value.Split('|')[0];
                    ListName = lstContacts.SelectedItem.Value.Split('|')[1];
                }
                else
                {
                    ShareOwner = string.Empty;
                    ListName = string.Empty;
                }
            }
            else if (ListType.EqualsInvariant("tasks"))
            {
                if (!IsPostBack)
                    txtStsDisplayName.Text = lstTasks.SelectedItem.Text;
                ShareOwner = lstTasks.SelectedItem.Value.Split('|')[0];
                ListName = lstTasks.SelectedItem.Value.Split('|')[1];
            }
        }

        private void FillLists()
        {
            // The values "3.0" and "1.0" become both the ver parameter of the URL and the stored
            // StsVersion.
            lstStsVersion.Items.Add(new ListItem(Strings.Main.frmPopupAddToOutlook.OutlookOption_2007OrLater, "3.0"));
            lstStsVersion.Items.Add(new ListItem(Strings.Main.frmPopupAddToOutlook.OutlookOption_2003, "1.0"));
            lstStsVersion.Visible = !ListType.EqualsInvariant("tasks");

            if (ListType.EqualsInvariant("calendar"))
            {
                // The user's own calendars come from mail settings; the default calendar gets an
                // empty id, matching how Page_Load reads it.
                foreach (var calendar in UserCache.GetUsersMailSettings(Global.CurrentUser, Global.CurrentUser.EmailAddress).CalendarSettings.ViewSettings.Where(p => p.Type == ShareType.Calendar))
                {
                    var name = calendar.FriendlyName;
                    lstCalendars.Items.Add(new ListItem(name, string.Format("{0}|{1}", Global.CurrentUser.UserName, calendar.IsDefault ? "" : calendar.UID)));
                }

                // Shared calendars whose owner username equals the user's domain are left out.
                foreach (var item in UserCache.GetUsersShareConnectors(Global.CurrentUser).Where(p => p.ShareType == SharingItem.Calendar && !p.OwnerUsername.EqualsInvariant(Global.CurrentUser.Domain)))
                    lstCalendars.Items.Add(new ListItem(item.FriendlyName, string.Format("{0}|{1}", item.OwnerUsername, item.ItemID)));
            }
            else if (ListType.EqualsInvariant("contacts"))
            {
                // The user's own contacts use the user name as both owner and id.
                lstContacts.Items.Add(new ListItem(GlobalStrings.MyContacts, string.Format("{0}|{1}", Global.CurrentUser.UserName, Global.CurrentUser.UserName)));
                foreach (var item in UserCache.GetUsersShareConnectors(Global.CurrentUser).Where(p => p.ShareType == SharingItem.AddressBook))
                    lstContacts.Items.Add(new ListItem(item.FriendlyName, string.Format("{0}|{1}", item.OwnerUsername, item.ItemID)));

                // The global address list entry is added last, and only when the domain settings
                // enable it; Page_Load and GetStsScript recognise its "gal" value.
                if (UserCache.GetDomainSettings(Global.CurrentUser, Global.CurrentUser.Domain).SharedGlobalAddressList)
                    lstContacts.Items.Add(new ListItem(GlobalStrings.GlobalAddressList, "gal"));
            }
            else if (ListType.EqualsInvariant("tasks"))
            {
                // Falls back to the generic tasks text when no default tasks view exists; this
                // entry's id is always empty.
                var mytasks = UserCache.GetUsersMailSettings(Global.CurrentUser, Global.CurrentUser.EmailAddress).CalendarSettings.ViewSettings.FirstOrDefault(p => p.Type == ShareType.Tasks && p.IsDefault);
                
                var name = mytasks != null ? mytasks.FriendlyName : GlobalStrings.MyTasks;
                lstTasks.Items.Add(new ListItem(name, string.Format("{0}|{1}", Global.CurrentUser.UserName, "")));

                foreach (var item in UserCache.GetUsersShareConnectors(Global.CurrentUser).Where(p => p.ShareType == SharingItem.Tasks))
                    lstTasks.Items.Add(new ListItem(item.FriendlyName, string.Format("{0}|{1}", item.OwnerUsername, item.ItemID)));
            }
        }

        private void btnOK_Click(object sender, EventArgs e)
        {
            // Building the script also stores a lookup record, so each click creates a new record
            // with a new GUID.
            string script = GetStsScript();
            ScriptManager.RegisterStartupScript(Page, GetType(), "StsScript", script, true);

            SharePointLog.Instance.Log("Adding new SharePoint connection: " + script, EvbeDex.Common.Logging.LogLevels.AllFull);
        }
        #endregion

        #region Methods
        private string GetStsScript()
        {
            string type = ListType;
            // Choosing the global address list turns type into "domaincontacts", which is used for
            // list-url and the stored CalendarType, while the type parameter still comes from
            // ListType.
            if (lstContacts.SelectedItem != null && lstContacts.SelectedItem.Value == "gal")
                type = "domaincontacts";

            Guid guid = CreateNewLookupGuid(type);
            
            var version = lstStsVersion.SelectedValue;
            var baseUrl = WebPath.HttpAbsoluteRootPath + "Main/Calendar";
            var listUrl = string.Format("/{0}/AllItems.aspx", type);
            // A ListType of "domaincontacts" is sent as "Contacts"; any other value, such as
            // "calendar", is sent unchanged.
            var sts = ListType.EqualsInvariant("domaincontacts") ? "Contacts" : ListType;
            // The GUID uses the braced "B" format both here and in the stored record, so the two
            // match; ver and type are not passed through StsEncode.
            return string.Format("window.location.href = 'stssync://sts/?ver={0}&type={1}&cmd=add-folder&base-url={2}&list-url={3}&guid={4}&site-name=ZallaLio&list-name={5}'; ClosePopupOnDelay();", version, sts, StsEncode(baseUrl), StsEncode(listUrl), StsEncode(guid.ToString("B")), StsEncode(txtStsDisplayName.Text.Trim()));
        }

        private Guid CreateNewLookupGuid(string type)
        {
            Guid guid = Guid.NewGuid();
            string calendarName = "";
            // CalendarName stays empty when the first calendar item is selected; otherwise it
            // takes the id part of the selected value.
            if (type.EqualsInvariant("calendar") && lstCalendars.SelectedIndex > 0)
                calendarName = lstCalendars.SelectedValue.Split('|')[1];

            var calendarLookup = new CalendarLookupData
                    {
                        Guid = guid.ToString("B"),
                        CalendarName = calendarName,
                        CalendarType = type,
                        UserName = Global.CurrentUser.EmailAddress,
                        Password = GetEncodedPassword(),
                        ShareOwner = ShareOwner,
                        LastSyncTimeUtc = DateTime.Now,
                        StsVersion = lstStsVersion.SelectedValue,
                        Description = txtDescription.Text.Trim(),
                        FriendlyName = txtStsDisplayName.Text.Trim()
                    };
            // The record is stored before the URL reaches the client, since the GUID in the URL is
            // the record's key.
            RemoteWrapper.AddCalendarLookupData(Global.CurrentUser, calendarLookup);
            return guid;
        }

        private string GetEncodedPassword()
        {
            var crypt = new CryptographyHelper();
            // The key is built from the user's email address, so decoding the stored Password
            // depends on that same address.
            crypt.SetKey(Global.CurrentUser.EmailAddress + "ENCRYPTION_KEY_SUFFIX_PLACEHOLDER");
            return crypt.EncodeToBase64(Global.CurrentUser.Password);
        }

        private string StsEncode(string inName)
        {
            StringBuilder outName = new System.Text.StringBuilder();
            // inRange records whether a "[" group is open, so consecutive non-ASCII characters
            // share one bracket pair.
            bool inRange = false;

            foreach (char c in inName)
            {
                // Punctuation and unsupported characters need to be escaped
                if ((c == '&') || (c == '|') || (c == '\\') || (c == ']') || (c == '['))
                {
                    // Reserved characters are written as "|" plus their URL-encoded form, e.g. "&"
                    // becomes "|%26"; any open group is closed first.
                    if (inRange) outName.Append(']');
                    outName.Append('|');
                    outName.Append(HttpUtility.UrlEncode(c.ToString()));
                    inRange = false;
                    continue;
                }

                // Non ASCII characters need to be double encoded in []
                if (c >= 0x7f)
                {
                    // Each character at or above 0x7F becomes four hex digits, e.g. "Café" gives
                    // "Caf[00E9]".
                    if (!inRange) outName.Append('[');
                    outName.AppendFormat("{0:X4}", (int)c);
                    inRange = true;
                    continue;
                }

                // Regular ASCII
                {
                    // Closing the group here keeps ASCII text outside the brackets, e.g. "éa"
                    // gives "[00E9]a".
                    if (inRange) outName.Append(']');
                    outName.Append(HttpUtility.UrlEncode(c.ToString()));
                    inRange = false;
                    continue;
                }
            }

            // Closes a group left open when the string ends in a non-ASCII character.
            if (inRange)
                outName.Append(']');

            // Finally, set all spaces and decimal points with HTML meta "chars"
            return outName.ToString().Replace("+", "%20").Replace("-", "%2D").Replace(".", "%2E");
        }
        #endregion
    }
}
