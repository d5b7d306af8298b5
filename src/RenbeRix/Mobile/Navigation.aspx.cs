/*
 * Builds the HTML for a mobile navigation page and puts it into one literal control. On a
 * non-postback load, Page_Load has SetupNavigationValues copy query-string values into a
 * NavigationArgs object kept in Session, and WriteNavigation then picks one Setup* method by
 * navigation level: the home grid, mail folders and messages, calendars, contacts, tasks or notes.
 * The Setup* methods fetch data through RemoteWrapper and UserCache, append list markup through
 * the Add*NavItem helpers, and add paging controls when a total exceeds the 25-item page size.
 * NavigationArgs lives across requests, so most list views clear values such as startIndex,
 * ownerUserName or calIndex after rendering, and later requests start clean unless their query
 * string sets them again. NavHistory receives the level that a back action should lead to.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Threading;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using ZallaLio.Common;
using ZallaLio.Config;
using ZallaLio.Config.Calendaring;
using EvbeDex.Standards.Calendaring;
using CalendarEvent = EvbeDex.Standards.Calendaring.Event;
using ZallaLio.Config.Sharing;
using ZallaLio.RemoteInterface;
using ZallaLio.RemoteInterface.DataClasses;
using ZallaLio.RemoteInterface.Sharing;
using EvbeDex.Web;
using RenbeRix.HelperClasses;
using RenbeRix.HelperClasses.Misc;
using RenbeRix.HelperClasses.Users;

namespace RenbeRix.Mobile
{
	public class Navigation : RenbeRix.Mobile.HelperClasses.MobilePage
    {
        /// <summary>
        /// Marked serializable because instances are kept in Session through NavArgs and in
        /// ViewState through BackNavArgs, and ViewState can only hold custom classes that
        /// serialize. Its fields are public and the Setup* methods change them in place.
        /// </summary>
        [Serializable]
        class NavigationArgs
        {
            /// <summary>
            /// Level key matched by WriteNavigation after lowercasing and dropping everything from
            /// the first '?'. So "MyEvents" and "myevents?x" select the same view, and a value
            /// matching no case renders an empty navigation list.
            /// </summary>
            public String navigationLevel = "";
            /// <summary>
            /// Zero-based offset into the sorted item list, used for paging. SetupNavigationValues
            /// only overwrites it with query values of zero or more, and most list views set it
            /// back to 0 once their paging links are written.
            /// </summary>
            public int startIndex = 0;
            public bool isMessagesList = false;
            public String folderId = "";
            public String folderName = "";
            public String subId = "";
            public String pageTitle = "";
            public String ownerUserName = "";
            public String calID = "";
            /// <summary>
            /// Month offset that GetDateState applies to the focused date. It is null until
            /// SetupNavigationValues assigns it. GetDateState reads .Value, so the calendar views
            /// need it set. An absent calIndex query value parses to 0, and that value is written
            /// because 0 is at least -1.
            /// </summary>
            public int? calIndex = null;

            /// <summary>
            /// Returns a new object that carries only navigationLevel, startIndex, isMessagesList
            /// and folderName. folderId, subId, pageTitle, ownerUserName and calID come back empty
            /// and calIndex comes back null. SetupMessagesList uses it to seed BackNavArgs and then
            /// overrides the level and paging fields.
            /// </summary>
            public NavigationArgs Copy()
            {
                NavigationArgs copy = new NavigationArgs();
                copy.navigationLevel = this.navigationLevel;
                copy.startIndex = this.startIndex;
                copy.isMessagesList = this.isMessagesList;
                copy.folderId = "";
                copy.folderName = this.folderName;
                copy.subId = "";
                copy.pageTitle = "";
                copy.ownerUserName = "";
                copy.calID = "";
                return copy;
            }
        }

        /// <summary>
        /// One dated occurrence of a calendar event inside the month being shown, built by
        /// AddEventOccurrence from a single or recurring event. Summary and Location hold
        /// ready-to-write HTML (encoded text or an italic caption), and AddEventNavItem emits them
        /// without encoding them again.
        /// </summary>
        public struct EventOccurrence
        {
            public bool IsAllDay { get; set; }
            public bool IsRecurring { get; set; }
            public DateTime Start { get; set; }
            public DateTime End { get; set; }
            /// <summary>
            /// Length of this occurrence, End minus Start. GetEventOccurrences builds End as Start
            /// plus the event's Duration, so DT equals that Duration.
            /// </summary>
            public TimeSpan DT { get; set; }
            public String Uid { get; set; }
            public String Summary { get; set; }
            public String Location { get; set; }
            public String Availability { get; set; }
            public Transparencies Transparent { get; set; }
        }

        /// <summary>
        /// Receives the name of the level a back action should go to, such as "Root" or "AllTasks".
        /// Setup* methods assign it, and nothing in this class reads it back.
        /// </summary>
        protected HiddenField NavHistory;
        protected ScriptManager ScriptManager1;
        protected Literal ltrlNavigationList;
        protected Literal ltrlNavigationPaging;
        protected Label lblPageFooter;

        /// <summary>
        /// Page size for every paged list. It feeds Skip/Take, the comparisons that decide whether
        /// paging controls appear, and the previous/next offsets.
        /// </summary>
        private int resultLimitCount = 25;

        private NavigationArgs _navArgs;
        /// <summary>
        /// Loads the shared navigation state from Session once per request and caches it in
        /// _navArgs. With no session entry, a new object set to the "folders" level is created and
        /// stored right away, so a first visit without a level parameter shows the mail folders.
        /// Setup* methods change its fields in place rather than going through the setter.
        /// </summary>
        private NavigationArgs NavArgs
        {
            get
            {
                if (_navArgs == null)
                {
                    Object oNavArgs = Session["NavigationArgs"];
                    if (oNavArgs != null)
                        _navArgs = (NavigationArgs)oNavArgs;
                    else
                    {
                        _navArgs = new NavigationArgs();
                        _navArgs.navigationLevel = "folders";
                        Session["NavigationArgs"] = _navArgs;
                    }
                }
                return _navArgs;
            }
            set
            {
                _navArgs = value;
                Session["NavigationArgs"] = _navArgs;
            }
        }
        private NavigationArgs _backNavArgs;
        /// <summary>
        /// Works like NavArgs but is kept in ViewState, so its value travels with this page's form
        /// instead of the user's session. When nothing is stored it starts at the "folders" level.
        /// Only SetupMessagesList assigns it.
        /// </summary>
        private NavigationArgs BackNavArgs
        {
            get
            {
                if (_backNavArgs == null)
                {
                    Object oNavArgs = ViewState["BackNavigationArgs"];
                    if (oNavArgs != null)
                        _backNavArgs = (NavigationArgs)oNavArgs;
                    else
                    {
                        _backNavArgs = new NavigationArgs();
                        _backNavArgs.navigationLevel = "folders";
                        ViewState["BackNavigationArgs"] = _backNavArgs;
                    }
                }
                return _backNavArgs;
            }
            set
            {
                _backNavArgs = value;
                ViewState["BackNavigationArgs"] = _backNavArgs;
            }
        }

        /// <summary>
        /// Session-held value that anchors the calendar month views. The stored value is read back
        /// by turning it into text and parsing it, and the current UTC time is used when nothing is
        /// stored. DateTime.MinValue is a reset marker: SetupRootNav and SetupAllEvents store it,
        /// and GetDateState replaces it with the current time.
        /// </summary>
        private DateTime FocusedDate
        {
            get
            {
                DateTime date = DateTime.UtcNow;
                Object oDate = Session["focusedDate"];
                if (oDate != null)
                    date = DateTime.Parse(oDate.ToString());
                return date;
            }
            set {Session["focusedDate"] = value;}
        }

        private String _navigationLevel = "";
        /// <summary>
        /// Raw "level" query value. An empty string counts as not yet read, so the query string is
        /// checked again on each access while the value stays empty.
        /// </summary>
        String NavigationLevel
        {
            get
            {
                if (!_navigationLevel.HasValue())
                    _navigationLevel = Request.QueryString["level"] ?? "";
                return _navigationLevel;
            }
            set
            {
                _navigationLevel = value;
            }
        }

        private String _folderID;
        /// <summary>
        /// Raw "folderId" query value, read once per request. Null means not yet read; empty means
        /// the parameter is absent. SetupNavigationValues decodes it once more before storing it in
        /// NavArgs.
        /// </summary>
        private String FolderID
        {
            get {
                if (_folderID == null)
                    _folderID = Request.QueryString["folderId"] ?? "";
                return _folderID;
            }
        }

        private String _folderName;
        private String FolderName
        {
            get
            {
                if (_folderName == null)
                    _folderName = Request.QueryString["name"] ?? "";
                return _folderName;
            }
        }

        private String _subId; 
        private String SubID
        {
            get {
                if (_subId == null)
                    _subId = Request.QueryString["subId"] ?? "";
                return _subId;
            }
        }

        private String _ownerUserName;
        /// <summary>
        /// Raw "ownerId" query value. HasFullAccess and the shared task, note and contact title
        /// lookups read this property directly. The list code uses NavArgs.ownerUserName instead,
        /// which keeps its session value when the parameter is absent.
        /// </summary>
        private String OwnerUserName
        {
            get {
                if (_ownerUserName == null)
                    _ownerUserName = Request.QueryString["ownerId"] ?? "";
                return _ownerUserName;
            }
        }

        private String _pageTitle;
        private String PageTitle
        {
            get {
                if (_pageTitle == null)
                    _pageTitle = Request.QueryString["pageTitle"] ?? "";
                return _pageTitle;
            }
        }

        private int? _startIndex;
        /// <summary>
        /// Parsed "startIndex" query value, cached for the request. An absent or non-numeric value
        /// becomes -1, which SetupNavigationValues treats as "keep the session value"; for example,
        /// ?startIndex=abc leaves NavArgs.startIndex unchanged.
        /// </summary>
        private int StartIndex
        {
            get
            {
                if (!_startIndex.HasValue)
                {
                    int res = -1;
                    if(!int.TryParse(Request.QueryString["startIndex"] ?? "-1", out res))
                        res = -1;
                    _startIndex = res;
                }
                return _startIndex.Value;
            }
        }

        private int? _calIndex;
        /// <summary>
        /// Parsed "calIndex" query value, cached for the request. Absent or non-numeric input
        /// becomes 0, which means the focused month itself.
        /// </summary>
        private int CalIndex
        {
            get
            {
                if (!_calIndex.HasValue)
                {
                    int res = 0;
                    if (!int.TryParse(Request.QueryString["calIndex"] ?? "0", out res))
                        res = 0;
                    _calIndex = res;
                }
                return _calIndex.Value;
            }
        }

        private String _calID;
        /// <summary>
        /// Raw "calId" query value. Links written elsewhere use the key "calID", and
        /// Request.QueryString looks up keys without regard to case, so both spellings reach this
        /// property.
        /// </summary>
        private String CalID
        {
            get
            {
                if (_calID == null)
                    _calID = Request.QueryString["calId"] ?? "";
                return _calID;
            }
        }

        /// <summary>
        /// Returns true when no ownerId was passed. Otherwise it finds the current user's first
        /// share connector, of any share type, whose owner matches ownerId. It returns false when
        /// no such connector exists or when that connector's access level, compared as an integer,
        /// is below ShareAccess.Full.
        /// </summary>
        public Boolean HasFullAccess
        {
            get
            {
                if (!OwnerUserName.IsNullOrEmpty())
                {
                    var connector = UserCache.GetUsersShareConnectors(Global.CurrentUser).FirstOrDefault(p => p.OwnerUsername.EqualsInvariant(OwnerUserName));
                    if (connector == null || (int)connector.Access < (int)ShareAccess.Full)
                        return false;
                }
                return true;
            }
        }

        /// <summary>
        /// Hooks Page_Load to the Load event before the base initialization runs, so the handler
        /// fires during the page's Load phase.
        /// </summary>
        protected override void OnInit(EventArgs e)
        {
            this.Load += new EventHandler(Page_Load);
            base.OnInit(e);
        }

        /// <summary>
        /// All rendering happens only on the initial request; a postback leaves the navigation
        /// markup untouched here.
        /// </summary>
        protected void Page_Load(object sender, EventArgs e)
        {
            if (!IsPostBack)
            {
                // The footer is filled only when both the company text and the company URL are
                // configured. Math.Max keeps the displayed year at 2008 or later.
                if (!String.IsNullOrEmpty(Global.Content_CompanyText) && !String.IsNullOrEmpty(Global.Content_CompanyUrl))
                {
                    lblPageFooter.Text = String.Format("&copy; {0} {1}", Math.Max(2008, DateTime.Now.Year), Global.Content_CompanyText);
                }
                // Order matters here. SetupNavigationValues must merge the query string into
                // NavArgs before WriteNavigation reads NavArgs.navigationLevel to choose a view.
                SetupNavigationValues();
                WriteNavigation();
            }
        }

        /// <summary>
        /// Dispatches on the stored navigation level to at most one Setup* method, which appends to
        /// the shared builder, and then writes the whole builder to the list literal in one
        /// assignment.
        /// </summary>
        private void WriteNavigation()
        {
            StringBuilder nav = new StringBuilder();
            // Example: a stored level of "SharedEvents?x=1" becomes "sharedevents" and selects
            // SetupSharedEventsList. A level that matches no case leaves the builder empty.
            string navigationLevel = NavArgs.navigationLevel.Contains('?') ? NavArgs.navigationLevel.ToLowerInvariant().Split('?')[0] : NavArgs.navigationLevel.ToLowerInvariant();
            switch (navigationLevel)
            {
                case "root"           : SetupRootNav(nav);            break;
                case "folders"        : SetupFolderNav(nav);          break;
                case "subfolders"     : SetupSubFolderNav(nav);       break;
                case "messages"       : SetupMessagesList(nav);       break;
                case "allcalendars"   : SetupAllEvents(nav);          break;
                case "myevents"       : SetupEventsList(nav);         break;
                case "sharedevents"   : SetupSharedEventsList(nav);   break;
                case "allcontacts"    : SetupAllContactsList(nav);    break;
                case "mycontacts"     : SetupContactsList(nav);       break;
                case "galcontacts"    : SetupGalContactsList(nav);    break;
                case "sharedcontacts" : SetupSharedContactsList(nav); break;
                case "alltasks"       : SetupAllTasksList(nav);       break;
                case "mytasks"        : SetupTasksList(nav);          break;
                case "sharedtasks"    : SetupSharedTaskList(nav);     break;
                case "allnotes"       : SetupAllNotesList(nav);       break;
                case "mynotes"        : SetupNotesList(nav);          break;
                case "sharednotes"    : SetupSharedNotesList(nav);    break;
            }

            ltrlNavigationList.Text = nav.ToString();
        }

        /// <summary>
        /// Renders the home screen as a two-column button grid: mail first, then calendar,
        /// contacts, tasks and notes when the domain settings enable them, then logout. It also
        /// resets FocusedDate so the next calendar visit opens on the current month. Only
        /// exceptions thrown inside the try send the user to the logout page; a failure in
        /// GetDomainSettings or in the title setup above it propagates to the caller.
        /// </summary>
        private void SetupRootNav(StringBuilder nav)
        {
            DomainSettingsData domainSettings = RemoteWrapper.GetDomainSettings(Global.CurrentUser, Global.CurrentUser.Domain);
            // Two-component assembly version, major and minor, shown in the title next to the
            // licensed edition.
            string version = Assembly.GetExecutingAssembly().GetName(false).Version.ToString(2);
            SetPageTitle(String.Format("{0} {1} {2}", GlobalStrings.AdminWelcomeTitle, version, LicensingHelper.Details.Edition));
            NavHistory.Value = "Root";
            FocusedDate = DateTime.MinValue;
            try
            {
                // Counts the current user's share connectors per share type. The calendar, task
                // and notes counts decide below whether each button opens an overview of all
                // sources or goes straight to the user's own list.
                ShareConnectorData[] sharesAvailable = UserCache.GetUsersShareConnectors(Global.CurrentUser);
                int nCalendars = 0, nContacts = 0, nTasks = 0, nDomainContactsShares = 0, nNotes = 0;
                for (var i = 0; i < sharesAvailable.Length; i++)
                {
                    switch (sharesAvailable[i].ShareType)
                    {
                        case SharingItem.Calendar: nCalendars++;         break;
                        case SharingItem.AddressBook : nContacts++;          break;
                        case SharingItem.Tasks    : nTasks++;             break;
                        case SharingItem.Notes   : nNotes++;             break;
                        case SharingItem.Folder    : nDomainContactsShares++; break;
                    }
                }

                // Blocks alternate between the a and b columns in the order they are written, so
                // when a module is hidden the buttons after it shift into the other column.
                nav.AppendFormat("<div class=\"nav-grid\">");
                    nav.AppendFormat("<div class=\"ui-grid-a nav-bottom-custom\">");
                        nav.AppendFormat("<div class=\"ui-block-a\" style=\"margin:0;\">");
                            nav.AppendFormat("<div class=\"ui-bar\">");
                                nav.AppendFormat("<a href=\"{0}Mobile/Navigation.aspx?level=Folders\"id=\"NavMail\" data-shadow=\"false\" class=\"custom-icon nav-button-size\" data-icon=\"custom\" data-iconpos=\"top\">{1}</a>", WebPath.VirtualAppPath, GlobalStrings.Mailbox);
                            nav.AppendFormat("</div>");
                        nav.AppendFormat("</div>");

                        // Calendar
                        if (domainSettings.ShowCalendar)
                        {
                            string calendarHref = "";
                            var calendarViews = UserCache.GetUsersMailSettings(Global.CurrentUser, Global.CurrentUser.EmailAddress).CalendarSettings.ViewSettings.Where(p => p.Type == ShareType.Calendar);
                            // Own calendar views plus calendar share connectors decide the target.
                            // One own calendar and no shares gives 1, so the button opens
                            // MyEvents; one own calendar and one share gives 2, so it opens the
                            // AllCalendars overview.
                            if ((nCalendars + calendarViews.Count()) > 1)
                                calendarHref = String.Format("{0}Mobile/Navigation.aspx?level={1}", WebPath.VirtualAppPath, "AllCalendars");
                            else
                                calendarHref = String.Format("{0}Mobile/Navigation.aspx?level={1}", WebPath.VirtualAppPath, "MyEvents");

                            nav.AppendFormat("<div class=\"ui-block-b\">");
                                nav.AppendFormat("<div class=\"ui-bar\">");
                                    nav.AppendFormat("<a href=\"{0}\" id=\"NavCalendar\" data-shadow=\"false\" class=\"custom-icon nav-button-size\" data-icon=\"custom\" data-iconpos=\"top\">{1}</a>", calendarHref, GlobalStrings.Calendar);
                                nav.AppendFormat("</div>");
                            nav.AppendFormat("</div>");
                        }

                        // Contacts
                        if (domainSettings.ShowContacts)
                        {
                            nav.AppendFormat("<div class=\"ui-block-a\">");
                                nav.AppendFormat("<div class=\"ui-bar\">");
                                    nav.AppendFormat("<a href=\"{0}Mobile/Navigation.aspx?level=AllContacts\"id=\"NavContacts\"  data-shadow=\"false\" class=\"custom-icon nav-button-size\" data-icon=\"custom\" data-iconpos=\"top\">{1}</a>", WebPath.VirtualAppPath, GlobalStrings.Contacts);
                                nav.AppendFormat("</div>");
                            nav.AppendFormat("</div>");
                        }

                        // Tasks
                        if (domainSettings.ShowTasks)
                        {
                            string taskHref = "";
                            // With at least one task share connector the button opens the AllTasks
                            // overview; otherwise it opens the user's own task list.
                            if ((nTasks) > 0)
                                taskHref = String.Format("{0}Mobile/Navigation.aspx?level={1}", WebPath.VirtualAppPath, "AllTasks");
                            else
                                taskHref = String.Format("{0}Mobile/Navigation.aspx?level={1}", WebPath.VirtualAppPath, "MyTasks");

                            nav.AppendFormat("<div class=\"ui-block-b\">");
                                nav.AppendFormat("<div class=\"ui-bar\">");
                                    nav.AppendFormat("<a href=\"{0}\" id=\"NavTasks\"  data-shadow=\"false\" class=\"custom-icon nav-button-size\" data-icon=\"custom\" data-iconpos=\"top\">{1}</a>", taskHref, GlobalStrings.Tasks);
                                nav.AppendFormat("</div>");
                            nav.AppendFormat("</div>");
                        }

                        // Notes
                        if (domainSettings.ShowNotes)
                        {
                            string notesHref = "";
                            // Same rule as for tasks: any notes share connector leads to AllNotes,
                            // and none leads straight to MyNotes.
                            if((nNotes) > 0)
                                notesHref = String.Format("{0}Mobile/Navigation.aspx?level={1}", WebPath.VirtualAppPath, "AllNotes");
                            else
                                notesHref = String.Format("{0}Mobile/Navigation.aspx?level={1}", WebPath.VirtualAppPath, "MyNotes");

                            nav.AppendFormat("<div class=\"ui-block-a\">");
                                nav.AppendFormat("<div class=\"ui-bar\">");
                                    nav.AppendFormat("<a href=\"{0}\" id=\"NavNotes\" data-shadow=\"false\" class=\"custom-icon nav-button-size\" data-icon=\"custom\" data-iconpos=\"top\">{1}</a>", notesHref, GlobalStrings.Notes);
                                nav.AppendFormat("</div>");
                            nav.AppendFormat("</div>");
                        }

                        nav.AppendFormat("<div class=\"ui-block-b\">");
                            nav.AppendFormat("<div class=\"ui-bar\">");
                                nav.AppendFormat("<a href=\"{0}Mobile/Logout.aspx\"id=\"NavLogout\"  data-shadow=\"false\" class=\"custom-icon nav-button-size\" data-icon=\"custom\" data-iconpos=\"top\">{1}</a>", WebPath.VirtualAppPath, GlobalStrings.Logout);
                            nav.AppendFormat("</div>");
                        nav.AppendFormat("</div>");
                    nav.AppendFormat("</div>");
                nav.AppendFormat("</div>");
            }
            catch
            {
                // Response.Redirect with endResponse true stops the rest of the request, so
                // WriteNavigation never writes the partial grid.
                Response.Redirect(String.Format("{0}Mobile/Logout.aspx", WebPath.VirtualAppPath), true);
            }
        }


        /// <summary>
        /// Lists mail folders: the Inbox first, fetched on its own, then every other folder, then
        /// mapped folder shares from other users. Folders that have subfolders link to the
        /// SubFolders level instead of to their messages. If anything throws, the catch appends a
        /// no-items row and closes the list, keeping whatever items were already written.
        /// </summary>
        private void SetupFolderNav(StringBuilder nav)
        {
            try
            {
                SetPageTitle(GlobalStrings.Mailbox);
                nav.AppendFormat("<ul data-role=\"listview\" data-theme=\"d\" data-inset=\"true\" data-count-theme=\"b\">");
                var inbox = RemoteWrapper.GetFolder(Global.CurrentUser, Global.CurrentUser.EmailAddress, "Inbox");
                // The Inbox link uses its Name unchanged for both folderId and label. The folders
                // below use a lowercased Name for folderId and TranslatedName for the label.
                AddFolderNavItem(inbox.Name, inbox.UnRead, String.Format("Navigation.aspx?level=Messages&folderId={0}&name={1}", Uri.EscapeDataString(inbox.Name), HttpUtility.UrlEncode(inbox.Name)), nav);
                var folders = RemoteWrapper.ListFolders(Global.CurrentUser, Global.CurrentUser.EmailAddress);
                // An empty folder list still shows the Inbox item above, followed by the no-items
                // row.
                if (folders.Length == 0)
                {
                    nav.AppendFormat("<li data-inset=\"true\" data-role=\"fieldcontain\">");
                    nav.AppendFormat("<span>{0}</span>", GlobalStrings.NoItemsInThisView);
                    nav.AppendFormat("</li>");
                }
                foreach (var folder in folders)
                {
                    if (folder.SubFolders.Length > 0)
                    {
                        AddFolderNavItem(folder.TranslatedName, folder.UnRead, String.Format("Navigation.aspx?level=SubFolders&folderId={0}&name={1}", Uri.EscapeDataString(folder.Name.ToLowerInvariant()), HttpUtility.UrlEncode(folder.TranslatedName)), nav);
                    }
                    else if (!folder.Name.EqualsInvariant("inbox"))
                    {
                        AddFolderNavItem(folder.TranslatedName, folder.UnRead, String.Format("Navigation.aspx?level=Messages&folderId={0}&name={1}", Uri.EscapeDataString(folder.Name.ToLowerInvariant()), HttpUtility.UrlEncode(folder.TranslatedName)), nav);
                    }
                }

                var sharesAvailable = RemoteWrapper.GetSharesAvailableToUser(Global.CurrentUser);
                foreach (var share in sharesAvailable)
                {
                    if (share.Mapped && share.ShareType == SharingItem.Folder && share.Access != ShareAccess.None)
                    {
                        // The owner's mailbox address is built from the share owner's user name
                        // and the current user's domain; the share's ItemID identifies the folder.
                        var sharedFolder = RemoteWrapper.GetFolder(Global.CurrentUser, share.OwnerUsername + "@" + Global.CurrentUser.Domain, share.ItemID);
                        // This link adds ownerId so that SetupMessagesList reads the owner's
                        // mailbox. folderId here is encoded with UrlEncode rather than
                        // EscapeDataString.
                        AddFolderNavItem(share.FriendlyName, sharedFolder.UnRead, String.Format("Navigation.aspx?level=Messages&folderId={0}&ownerId={1}&name={2}", HttpUtility.UrlEncode(sharedFolder.Name), HttpUtility.UrlEncode(share.OwnerUsername), HttpUtility.UrlEncode(share.FriendlyName)), nav);
                    }
                }

                nav.AppendFormat("</ul>");
            }
            catch
            {
                nav.AppendFormat("<li data-inset=\"true\" data-role=\"fieldcontain\">");
                nav.AppendFormat("<span>{0}</span>", GlobalStrings.NoItemsInThisView);
                nav.AppendFormat("</li>");
                nav.AppendFormat("</ul>");
            }
        }

        /// <summary>
        /// Lists one level of subfolders of NavArgs.folderId in the user's own mailbox, with
        /// NavArgs.folderName as the title. Links to deeper levels carry only folderId, so the
        /// title on those pages stays the folderName already held in the session. The list opened
        /// before the try is closed after the catch, so both paths end with one closing tag.
        /// </summary>
        private void SetupSubFolderNav(StringBuilder nav)
        {
            try
            {
                nav.AppendFormat("<ul data-role=\"listview\" data-inset=\"true\">");
                SetPageTitle(NavArgs.folderName);
                var subFolders = RemoteWrapper.GetFolder(Global.CurrentUser, Global.CurrentUser.EmailAddress, NavArgs.folderId).SubFolders;
                foreach (var folder in subFolders)
                {
                    // A subfolder with children links to another SubFolders page; a leaf links
                    // straight to its messages.
                    if (folder.SubFolders.Length > 0)
                        AddFolderNavItem(folder.Name, folder.UnRead, String.Format("Navigation.aspx?level=SubFolders&folderId={0}", Uri.EscapeDataString(folder.Name)), nav);
                    else
                        AddFolderNavItem(folder.Name, folder.UnRead, String.Format("Navigation.aspx?level=Messages&folderId={0}", Uri.EscapeDataString(folder.Name)), nav);
                }
            }
            catch
            {
                nav.AppendFormat("<span class=\"graytitle\">{0}</span>", GlobalStrings.NoItemsInThisView);
            }
            nav.AppendFormat("</ul>");
        }

        /// <summary>
        /// Renders one page of messages from NavArgs.folderId, either in the user's mailbox or,
        /// when ownerUserName is set, in the owner's mailbox. Messages are grouped under one
        /// divider per calendar day, and paging controls follow when the mailbox count exceeds the
        /// page size. ownerUserName and startIndex are cleared at the end, after AddMessageNavItem
        /// and AddPagingNav have used them in their links.
        /// </summary>
        private void SetupMessagesList(StringBuilder nav)
        {
            // The back state is a copy of the current state, pointed at the folder list and the
            // first page; the copy drops folderId and the owner.
            BackNavArgs = NavArgs.Copy();
            BackNavArgs.isMessagesList = false;
            BackNavArgs.startIndex = 0;
            BackNavArgs.navigationLevel = "Folders";
            NavHistory.Value = "Folders";
            try
            {
                if (NavArgs.folderName.HasValue())
                    SetPageTitle(NavArgs.folderName);
                else
                    SetPageTitle(GlobalStrings.Messages);

                nav.AppendFormat("<ul data-role=\"listview\" data-inset=\"true\" data-theme=\"d\" data-divider-theme=\"b\" data-split-icon=\"flagged\">");

                MessageListing messageList;
                // Fetches resultLimitCount messages starting at startIndex, ordered by internal
                // date. folderId is unescaped once more before the call.
                if (NavArgs.ownerUserName.HasValue())
                    messageList = RemoteWrapper.GetMessageList(Global.CurrentUser, NavArgs.ownerUserName + "@" + Global.CurrentUser.Domain, Uri.UnescapeDataString(NavArgs.folderId), NavArgs.startIndex, resultLimitCount, MessageSortType.InternalDate, false);
                else
                    messageList = RemoteWrapper.GetMessageList(Global.CurrentUser, Global.CurrentUser.EmailAddress, Uri.UnescapeDataString(NavArgs.folderId), NavArgs.startIndex, resultLimitCount, MessageSortType.InternalDate, false);

                // The check uses the total mailbox count, not the returned page, so a startIndex
                // past the end yields an empty list without the no-items row.
                if (messageList.MailboxMessageCount == 0)
                {
                    nav.AppendFormat("<li data-inset=\"true\" data-role=\"fieldcontain\">");
                    nav.AppendFormat("<span>{0}</span>", GlobalStrings.NoItemsInThisView);
                    nav.AppendFormat("</li>");
                }

                // Starts at the default DateTime, so the first message normally opens a divider.
                // Example: two messages from one day followed by one from the day before produce
                // two dividers, the second one just before the third message.
                DateTime lastDateTimeHeader = new DateTime();
                // The page is re-sorted newest first here, so the dividers follow descending date
                // order whatever order the service returned.
                foreach(MessageInfo message in messageList.MessageInfoList.OrderByDescending(p => p.InternalDate))
                {
                    if (lastDateTimeHeader.Date != message.InternalDate.Date)
                        nav.AppendFormat("<li class=\"ui-li-inline-header-medium\" data-role=\"list-divider\">{0}</li>", message.InternalDate.ToString("ddd MMMM dd, yyyy"));
                    AddMessageNavItem(message, nav);
                    lastDateTimeHeader = message.InternalDate;
                }
                nav.AppendFormat("</ul>");
                // Example: with 60 messages and startIndex 25, the values 26, 50 and 60 go to
                // MobilePagingText and the links point to offsets 0 and 50. With 25 or fewer
                // messages no paging controls are written.
                if (messageList.MailboxMessageCount > resultLimitCount)
                    AddPagingNav(messageList.MailboxMessageCount, ItemType.Messages, nav);

                // Clearing happens after paging so the links above still carry the owner and
                // offset; the next request must supply them again.
                if (NavArgs.ownerUserName.HasValue())
                    NavArgs.ownerUserName = "";

                NavArgs.startIndex = 0;
            }
            catch
            {
                nav.AppendFormat("<li data-inset=\"true\" data-role=\"fieldcontain\">");
                nav.AppendFormat("<span>{0}</span>", GlobalStrings.NoItemsInThisView);
                nav.AppendFormat("</li>");
                nav.AppendFormat("</ul>");
            }
        }

        /// <summary>
        /// Overview of task sources: the user's own list, followed by each mapped task share. Share
        /// names are HTML-encoded here because AddTaskNavItem writes its label without encoding.
        /// </summary>
        private void SetupAllTasksList(StringBuilder nav)
        {
            NavHistory.Value = "Root";
            try
            {
                SetPageTitle(GlobalStrings.AllTasks);
                nav.AppendFormat("<ul data-role=\"listview\" data-theme=\"d\" data-inset=\"true\" data-count-theme=\"b\">");
                AddTaskNavItem(GlobalStrings.MyTasks, String.Format("Navigation.aspx?level=MyTasks"), nav);
                var sharesAvailable = RemoteWrapper.GetSharesAvailableToUser(Global.CurrentUser);
                foreach (var share in sharesAvailable)
                {
                    // Only mapped shares whose access level is not None get a link, and the link
                    // carries the owner as ownerId.
                    if (share.Mapped && share.ShareType == SharingItem.Tasks && share.Access != ShareAccess.None)
                        AddTaskNavItem(HttpUtility.HtmlEncode(share.FriendlyName), String.Format("Navigation.aspx?level=SharedTasks&ownerId={0}", HttpUtility.UrlEncode(share.OwnerUsername)), nav);
                }
                nav.AppendFormat("</ul>");
            }
            catch
            {
                nav.AppendFormat("<li data-inset=\"true\" data-role=\"fieldcontain\">");
                nav.AppendFormat("<span>{0}</span>", GlobalStrings.NoItemsInThisView);
                nav.AppendFormat("</li>");
                nav.AppendFormat("</ul>");
            }
        }

        /// <summary>
        /// Renders the user's own tasks, incomplete ones first and completed ones after, each group
        /// under its own divider. The back target becomes AllTasks when any mapped task share
        /// exists, matching the home grid's choice. Paging and the empty check use the count of
        /// returned events.
        /// </summary>
        private void SetupTasksList(StringBuilder nav)
        {
            NavHistory.Value = "Root";
            try
            {
                SetPageTitle(GlobalStrings.MyTasks);
                nav.AppendFormat("<ul data-role=\"listview\" data-inset=\"true\" data-theme=\"d\" data-divider-theme=\"b\">");

                var sharesAvailable = RemoteWrapper.GetSharesAvailableToUser(Global.CurrentUser);
                // Counts mapped task shares whatever their access level.
                int nTasks = sharesAvailable.Where(p => p.Mapped && p.ShareType == SharingItem.Tasks).Count();
                if (nTasks > 0)
                    NavHistory.Value = "AllTasks";

                var tasks = RemoteWrapper.GetTasks(Global.CurrentUser, Global.CurrentUser.Domain, Global.CurrentUser.UserName, "");

                var completed = new List<Todo>();
                var incomplete = new List<Todo>();

                foreach (VCalendar todoItem in tasks.ParsedEvents.Cast<VCalendar>().Skip(NavArgs.startIndex).Take(resultLimitCount))
                {
                    foreach (Todo todo in todoItem.TodoList)
                    {
                        if (todo.Status == EventStatus.Completed)
                            completed.Add(todo);
                        else
                            incomplete.Add(todo);
                    }
                }

                if (incomplete.Count > 0)
                {
                    nav.AppendFormat("<li class=\"ui-li-inline-header-medium\" data-role=\"list-divider\">{0}</li>", GlobalStrings.Incomplete);
                    for (int i = 0; i < incomplete.Count; i++)
                        AddTaskNavItem(incomplete[i], nav);
                }

                if (completed.Count > 0)
                {
                    nav.AppendFormat("<li class=\"ui-li-inline-header-medium\" data-role=\"list-divider\">{0}</li>", GlobalStrings.Completed);
                    for (int i = 0; i < completed.Count; i++)
                        AddTaskNavItem(completed[i], nav);
                }

                if (tasks.Events.Count == 0)
                {
                    nav.AppendFormat("<li data-inset=\"true\" data-role=\"fieldcontain\">");
                    nav.AppendFormat("<span>{0}</span>", GlobalStrings.NoItemsInThisView);
                    nav.AppendFormat("</li>");
                }

                nav.AppendFormat("</ul>");

                if (tasks.Events.Count > resultLimitCount)
                    AddPagingNav(tasks.Events.Count, ItemType.Tasks, nav);

                if (NavArgs.ownerUserName.HasValue())
                    NavArgs.ownerUserName = "";

                NavArgs.startIndex = 0;
            }
            catch
            {
                nav.AppendFormat("<li data-inset=\"true\" data-role=\"fieldcontain\">");
                nav.AppendFormat("<span>{0}</span>", GlobalStrings.NoItemsInThisView);
                nav.AppendFormat("</li>");
                nav.AppendFormat("</ul>");
            }
        }

        /// <summary>
        /// Renders another user's tasks when ownerUserName is set and CanAccessShare allows task
        /// access; otherwise it writes a no-access row. The title comes from the first task share
        /// connector whose owner equals the raw ownerId query value, with a generic title when none
        /// matches or the lookup throws. Listing, grouping and paging follow SetupTasksList, with
        /// the tasks read from the owner's account.
        /// </summary>
        private void SetupSharedTaskList(StringBuilder nav)
        {
            NavHistory.Value = "AllTasks";
            try
            {
                try
                {
                    var owner = UserCache.GetUsersShareConnectors(Global.CurrentUser).FirstOrDefault(p => p.ShareType == SharingItem.Tasks && p.OwnerUsername == OwnerUserName);
                    if (owner != null)
                        SetPageTitle(owner.FriendlyName);
                    else
                        SetPageTitle(GlobalStrings.SharedTasks);
                }
                catch
                {
                    SetPageTitle(GlobalStrings.SharedTasks);
                }

                nav.AppendFormat("<ul data-role=\"listview\" data-inset=\"true\" data-theme=\"d\" data-divider-theme=\"b\">");

                // Both conditions are needed: without an owner there is no account to read, and
                // CanAccessShare gates the read.
                if (NavArgs.ownerUserName.HasValue() && CanAccessShare(NavArgs.ownerUserName, SharingItem.Tasks, false))
                {
                    var tasks = RemoteWrapper.GetTasks(Global.CurrentUser, Global.CurrentUser.Domain, NavArgs.ownerUserName, "");
                    var completed = new List<Todo>();
                    var incomplete = new List<Todo>();

                    foreach (VCalendar todoItem in tasks.ParsedEvents.Cast<VCalendar>().Skip(NavArgs.startIndex).Take(resultLimitCount))
                    {
                        foreach (Todo todo in todoItem.TodoList)
                        {
                            if (todo.Status == EventStatus.Completed)
                                completed.Add(todo);
                            else
                                incomplete.Add(todo);
                        }
                    }

                    if (incomplete.Count > 0)
                    {
                        nav.AppendFormat("<li class=\"ui-li-inline-header-medium\" data-role=\"list-divider\">{0}</li>", GlobalStrings.Incomplete);
                        for (int i = 0; i < incomplete.Count; i++)
                            AddTaskNavItem(incomplete[i], nav); 
                    }
                    if (completed.Count > 0)
                    {
                        nav.AppendFormat("<li class=\"ui-li-inline-header-medium\" data-role=\"list-divider\">{0}</li>", GlobalStrings.Completed);
                        for (int i = 0; i < completed.Count; i++)
                            AddTaskNavItem(completed[i], nav); 
                    }
                    if (tasks.Events.Count == 0)
                    {
                        nav.AppendFormat("<li data-inset=\"true\" data-role=\"fieldcontain\">");
                        nav.AppendFormat("<span>{0}</span>", GlobalStrings.NoItemsInThisView);
                        nav.AppendFormat("</li>");
                    }
                    nav.AppendLine("</ul>");

                    if (tasks.Events.Count > resultLimitCount)
                        AddPagingNav(tasks.Events.Count, ItemType.Tasks, nav);

                    if (NavArgs.ownerUserName.HasValue())
                        NavArgs.ownerUserName = "";

                    NavArgs.startIndex = 0;
                }
                else
                {
                    nav.AppendFormat("<li data-inset=\"true\" data-role=\"fieldcontain\">");
                    nav.AppendFormat("<span>{0}</span>", GlobalStrings.NoAccess);
                    nav.AppendFormat("</li>");
                    nav.AppendLine("</ul>");
                }

                // Runs after either branch, so the owner and offset are cleared even when access
                // was refused.
                if (NavArgs.ownerUserName.HasValue())
                    NavArgs.ownerUserName = "";

                NavArgs.startIndex = 0;
            }
            catch
            {
                nav.AppendFormat("<li data-inset=\"true\" data-role=\"fieldcontain\">");
                nav.AppendFormat("<span>{0}</span>", GlobalStrings.NoItemsInThisView);
                nav.AppendFormat("</li>");
                nav.AppendFormat("</ul>");
            }
        }

        /// <summary>
        /// Overview of note sources: own notes first, then each mapped notes share whose access is
        /// not None. Share names are HTML-encoded because AddNoteNavItem writes its label as given.
        /// </summary>
        private void SetupAllNotesList(StringBuilder nav)
        {
            NavHistory.Value = "Root";
            try
            {
                SetPageTitle(GlobalStrings.AllNotes);
                nav.AppendFormat("<ul data-role=\"listview\" data-theme=\"d\" data-inset=\"true\" data-divider-theme=\"b\">");
                AddNoteNavItem(GlobalStrings.MyNotes, String.Format("Navigation.aspx?level=MyNotes"), nav);
                var sharesAvailable = RemoteWrapper.GetSharesAvailableToUser(Global.CurrentUser);
                foreach (var share in sharesAvailable)
                {
                    if (share.Mapped && share.ShareType == SharingItem.Notes && share.Access != ShareAccess.None)
                        AddNoteNavItem(HttpUtility.HtmlEncode(share.FriendlyName), String.Format("Navigation.aspx?level=SharedNotes&ownerId={0}", HttpUtility.UrlEncode(share.OwnerUsername)), nav);
                }
                nav.AppendFormat("</ul>");
            }
            catch
            {
                nav.AppendFormat("<li data-inset=\"true\" data-role=\"fieldcontain\">");
                nav.AppendFormat("<span>{0}</span>", GlobalStrings.NoItemsInThisView);
                nav.AppendFormat("</li>");
                nav.AppendFormat("</ul>");
            }
        }

        /// <summary>
        /// Renders one page of the user's own notes, with paging when the total exceeds the page
        /// size. The back target becomes AllNotes when any mapped notes share exists.
        /// </summary>
        private void SetupNotesList(StringBuilder nav)
        {
            NavHistory.Value = "Root";
            try
            {
                SetPageTitle(GlobalStrings.MyNotes);
                nav.AppendFormat("<ul data-role=\"listview\" data-theme=\"d\" data-inset=\"true\">");

                var sharesAvailable = RemoteWrapper.GetSharesAvailableToUser(Global.CurrentUser);
                int nNotes = sharesAvailable.Where(p => p.Mapped && p.ShareType == SharingItem.Notes).Count();
                if (nNotes > 0)
                    NavHistory.Value = "AllNotes";

                var notes = RemoteWrapper.GetNotes(Global.CurrentUser, Global.CurrentUser.EmailAddress);
                if (notes.Length == 0)
                {
                    nav.AppendFormat("<li data-inset=\"true\" data-role=\"fieldcontain\">");
                    nav.AppendFormat("<span>{0}</span>", GlobalStrings.NoItemsInThisView);
                    nav.AppendFormat("</li>");
                }
                // Own notes are ordered by their text, descending, before paging; the shared notes
                // view orders by last modification instead.
                foreach (NoteData note in notes.OrderByDescending(p => p.text).Skip(NavArgs.startIndex).Take(resultLimitCount))
                    AddNoteNavItem(note, nav);

                nav.AppendFormat("</ul>");

                if (notes.Length > resultLimitCount)
                    AddPagingNav(notes.Length, ItemType.Notes , nav);

                if (NavArgs.ownerUserName.HasValue())
                    NavArgs.ownerUserName = "";

                NavArgs.startIndex = 0;
            }
            catch
            {
                nav.AppendFormat("<li data-inset=\"true\" data-role=\"fieldcontain\">");
                nav.AppendFormat("<span>{0}</span>", GlobalStrings.NoItemsInThisView);
                nav.AppendFormat("</li>");
                nav.AppendFormat("</ul>");
            }
        }

        /// <summary>
        /// Renders another user's notes when ownerUserName is set and CanAccessShare allows notes
        /// access; otherwise it writes a no-access row. The title comes from the notes share
        /// connector whose owner equals the raw ownerId value. ownerUserName is still set while
        /// AddNoteNavItem and AddPagingNav run, so their links point at the shared note and shared
        /// paging pages.
        /// </summary>
        private void SetupSharedNotesList(StringBuilder nav)
        {
            NavHistory.Value = "AllNotes";
            try
            {
                try
                {
                    var owner = UserCache.GetUsersShareConnectors(Global.CurrentUser).FirstOrDefault(p => p.ShareType == SharingItem.Notes && p.OwnerUsername == OwnerUserName);
                    if (owner != null)
                        SetPageTitle(owner.FriendlyName);
                    else
                        SetPageTitle(GlobalStrings.SharedNotes);
                }
                catch
                {
                    SetPageTitle(GlobalStrings.SharedNotes);
                }

                nav.AppendFormat("<ul data-role=\"listview\" data-theme=\"d\" data-inset=\"true\" data-divider-theme=\"b\">");

                if (NavArgs.ownerUserName.HasValue() && CanAccessShare(NavArgs.ownerUserName, SharingItem.Notes, false))
                {
                    // The owner's address is built from ownerUserName and the current user's
                    // domain.
                    var notes = RemoteWrapper.GetNotes(Global.CurrentUser, NavArgs.ownerUserName + "@" + Global.CurrentUser.Domain);
                    if (notes.Length == 0)
                    {
                        nav.AppendFormat("<li data-inset=\"true\" data-role=\"fieldcontain\">");
                        nav.AppendFormat("<span>{0}</span>", GlobalStrings.NoItemsInThisView);
                        nav.AppendFormat("</li>");
                    }
                    // Most recently modified first, then the current page of resultLimitCount
                    // notes.
                    foreach (NoteData note in notes.OrderByDescending(p => p.LastModifiedUTC).Skip(NavArgs.startIndex).Take(resultLimitCount))
                        AddNoteNavItem(note, nav);

                    nav.AppendFormat("</ul>");

                    if (notes.Length > resultLimitCount)
                        AddPagingNav(notes.Length, ItemType.Notes, nav);

                    if (NavArgs.ownerUserName.HasValue())
                        NavArgs.ownerUserName = "";

                    NavArgs.startIndex = 0;
                }
                else
                {
                    nav.AppendFormat("<li data-inset=\"true\" data-role=\"fieldcontain\">");
                    nav.AppendFormat("<span>{0}</span>", GlobalStrings.NoAccess);
                    nav.AppendFormat("</li>");
                    nav.AppendFormat("</ul>");
                }

                if (NavArgs.ownerUserName.HasValue())
                    NavArgs.ownerUserName = "";

                NavArgs.startIndex = 0;
            }
            catch
            {
                nav.AppendFormat("<li data-inset=\"true\" data-role=\"fieldcontain\">");
                nav.AppendFormat("<span>{0}</span>", GlobalStrings.NoItemsInThisView);
                nav.AppendFormat("</li>");
                nav.AppendFormat("</ul>");
            }
        }

        /// <summary>
        /// Overview of contact sources: own contacts always, the global address list when the
        /// domain shares it, and mapped address book shares when the domain allows shared contacts.
        /// A failure reading the domain settings is swallowed and leaves domainSettings null, so
        /// only the own-contacts link appears.
        /// </summary>
        private void SetupAllContactsList(StringBuilder nav)
        {
            DomainSettingsData domainSettings = null;
            NavHistory.Value = "Root";
            try
            {
                SetPageTitle(GlobalStrings.All + " " + GlobalStrings.Contacts);
                nav.AppendFormat("<ul data-role=\"listview\" data-theme=\"d\" data-inset=\"true\" data-divider-theme=\"b\">");
                AddContactNavItem(GlobalStrings.MyContacts, String.Format("Navigation.aspx?level=MyContacts"), nav);

                try { domainSettings = RemoteWrapper.GetDomainSettings(Global.CurrentUser, Global.CurrentUser.Domain); }
                catch {}

                if (domainSettings != null && domainSettings.SharedGlobalAddressList)
                    AddContactNavItem(GlobalStrings.GlobalAddressList, String.Format("Navigation.aspx?level=GalContacts"), nav);

                if (domainSettings != null && domainSettings.SharedContacts)
                {
                    var sharesAvailable = RemoteWrapper.GetSharesAvailableToUser(Global.CurrentUser);
                    foreach (var share in sharesAvailable)
                    {
                        if (share.Mapped && share.ShareType == SharingItem.AddressBook && share.Access != ShareAccess.None)
                            AddContactNavItem(HttpUtility.HtmlEncode(share.FriendlyName), String.Format("Navigation.aspx?level=SharedContacts&ownerId={0}", HttpUtility.UrlEncode(share.OwnerUsername)), nav);
                    }
                }

                nav.AppendFormat("</ul>");
            }
            catch
            {
                nav.AppendFormat("<li data-inset=\"true\" data-role=\"fieldcontain\">");
                nav.AppendFormat("<span>{0}</span>", GlobalStrings.NoItemsInThisView);
                nav.AppendFormat("</li>");
                nav.AppendFormat("</ul>");
            }
        }
        /// <summary>
        /// Renders one page of the user's own contacts, grouped by the first character of
        /// DisplayAs. The full list is sorted by DisplayAs, the page is cut with Skip/Take, and the
        /// page is grouped into a lookup keyed by the code of the lowercased first character. A
        /// first pass writes groups whose key is ':' or above, a second pass writes the digit
        /// groups '0' to '9' after them, and paging follows when the total exceeds the page size.
        /// </summary>
        private void SetupContactsList(StringBuilder nav)
        {
            NavHistory.Value = "AllContacts";
            try
            {
                SetPageTitle(GlobalStrings.MyContacts);
                nav.AppendFormat("<ul data-role=\"listview\" data-theme=\"d\" data-inset=\"true\" data-divider-theme=\"b\">");

                ContactData[] addressFolder;
                ContactGroupData contactGroup;
                ContactGroupData[] groups;
                RemoteWrapper.GetAddressBook(Global.CurrentUser, Global.CurrentUser.EmailAddress, out addressFolder ,out groups, out contactGroup);

                if (addressFolder.Length > 0)
                {
                    var addresses = addressFolder.OrderBy(p => p.DisplayAs).Skip(NavArgs.startIndex).Take(resultLimitCount);
                    // Keys are character codes; for example, "Anna" gives 'a' (97). A contact with
                    // an empty DisplayAs makes the key selector throw, which sends control to the
                    // catch and its no-items row. ToLookup keeps keys in order of first
                    // appearance, which follows the sort above.
                    var addressLookup = addresses.Select(contact => new { Hash = (int)(Char.ToLower(contact.DisplayAs.ToCharArray()[0])), Contact = contact }).ToLookup(k => k.Hash, v => v.Contact);
                    int currentIndex = -1;
                    foreach(var address in addressLookup.ToArray())
                    {
                        var hash = address.Key;
                        // Keys below ':' are the digits and other low characters; digits are
                        // handled by the loop after this one.
                        if (hash >= ':')
                        {
                            // Keys from ':' to 'z' get their uppercased character as the divider.
                            // A key above 'z' gets a "-" divider only when the previous key was at
                            // most 'z'. For keys 'c', 'é' and 'ø' in that order, the dividers are
                            // "C", "-" and none.
                            if (currentIndex != hash && addressLookup[hash].Count() > 0 && hash <= 'z')
                                nav.AppendFormat("<li class=\"ui-li-inline-header-medium\" data-role=\"list-divider\">{0}</li>", Char.ToUpper((char)hash));
                            else if (currentIndex <= 'z' && addressLookup[hash].Count() > 0)
                                nav.AppendFormat("<li class=\"ui-li-inline-header-medium\" data-role=\"list-divider\">-</li>");

                            // Members of a group are found by scanning the page again for
                            // DisplayAs values that start with the key character, rather than by
                            // reading the lookup group.
                            foreach (var add in addresses)
                            {
                                if (add.DisplayAs.StartsWithInvariant(((char)hash).ToString()))
                                    AddContactNavItem(add, "user", nav);
                            }
                            currentIndex = hash;
                        }
                    }

                    // Digit pass over '0' to '9' in order. The lookup returns an empty sequence
                    // for an absent digit, so only digits that occur get a divider and items.
                    currentIndex = -1;
                    for (var i = '0'; i < ':'; i++)
                    {
                        if (currentIndex != i && addressLookup[i].Count() > 0)
                            nav.AppendFormat("<li class=\"ui-li-inline-header-medium\" data-role=\"list-divider\">{0}</li>", Char.ToUpper((char)i));
                        foreach (var asd in addressLookup[i])
                            AddContactNavItem(asd, "user", nav);
                        currentIndex = i;
                    }
                }
                else
                {
                    nav.AppendFormat("<li data-inset=\"true\" data-role=\"fieldcontain\">");
                    nav.AppendFormat("<span>{0}</span>", GlobalStrings.NoItemsInThisView);
                    nav.AppendFormat("</li>");
                }
                nav.AppendFormat("</ul>");

                if (addressFolder.Length > resultLimitCount)
                    AddContactPaging(addressFolder.Length, "user", nav);
                NavArgs.startIndex = 0;
            }
            catch
            {
                nav.AppendFormat("<li data-inset=\"true\" data-role=\"fieldcontain\">");
                nav.AppendFormat("<span>{0}</span>", GlobalStrings.NoItemsInThisView);
                nav.AppendFormat("</li>");
                nav.AppendFormat("</ul>");
            }
        }

        /// <summary>
        /// Same grouping and paging as SetupContactsList, applied to the domain address book. Items
        /// use the "gal" resource, so their links include the GAL user id and the paging links
        /// target GalContacts.
        /// </summary>
        private void SetupGalContactsList(StringBuilder nav)
        {
            NavHistory.Value = "AllContacts";
            try
            {
                SetPageTitle(GlobalStrings.GlobalAddressList);
                nav.AppendFormat("<ul data-role=\"listview\" data-inset=\"true\" data-theme=\"d\" data-divider-theme=\"b\">");
               
                ContactData[] addressFolder;
                ContactGroupData[] groups;
                RemoteWrapper.GetDomainAddressBook(Global.CurrentUser, Global.CurrentUser.Domain, out addressFolder, out groups);

                if (addressFolder.Length > 0)
                {
                    var addresses = addressFolder.OrderBy(p => p.DisplayAs).Skip(NavArgs.startIndex).Take(resultLimitCount);
                    var addressLookup = addresses.Select(contact => new { Hash = (int)(Char.ToLower(contact.DisplayAs.ToCharArray()[0])), Contact = contact }).ToLookup(k => k.Hash, v => v.Contact);
                    int currentIndex = -1;
                    foreach (var address in addressLookup.ToArray())
                    {
                        var hash = address.Key;
                        // Digits and other low keys are left for the digit pass below.
                        if (hash < ':')
                            continue;
                        if (currentIndex != hash && addressLookup[hash].Count() > 0 && hash <= 'z')
                            nav.AppendFormat("<li class=\"ui-li-inline-header-medium\" data-role=\"list-divider\">{0}</li>", Char.ToUpper((char)hash));
                        else if (currentIndex <= 'z' && addressLookup[hash].Count() > 0)
                            nav.AppendFormat("<li class=\"ui-li-inline-header-medium\" data-role=\"list-divider\">-</li>");
                        foreach (var add in addresses)
                        {
                            if (add.DisplayAs.StartsWithInvariant(((char)hash).ToString()))
                                AddContactNavItem(add, "gal", nav);
                        }
                        currentIndex = hash;
                    }

                    currentIndex = -1;
                    for (var i = '0'; i < ':'; i++)
                    {
                        if (currentIndex != i && addressLookup[i].Count() > 0)
                            nav.AppendFormat("<li class=\"ui-li-inline-header-medium\" data-role=\"list-divider\">{0}</li>", Char.ToUpper((char)i));
                        foreach (var asd in addressLookup[i])
                            AddContactNavItem(asd, "gal", nav);
                        currentIndex = i;
                    }
                }
                else
                {
                    nav.AppendFormat("<li data-inset=\"true\" data-role=\"fieldcontain\">");
                    nav.AppendFormat("<span>{0}</span>", GlobalStrings.NoItemsInThisView);
                    nav.AppendFormat("</li>");
                }
                nav.AppendFormat("</ul>");

                if (addressFolder.Length > resultLimitCount)
                    AddContactPaging(addressFolder.Length, "gal", nav);
                NavArgs.startIndex = 0;
            }
            catch
            {
                nav.AppendFormat("<li data-inset=\"true\" data-role=\"fieldcontain\">");
                nav.AppendFormat("<span>{0}</span>", GlobalStrings.NoItemsInThisView);
                nav.AppendFormat("</li>");
                nav.AppendFormat("</ul>");
            }
        }

        /// <summary>
        /// Renders another user's address book when ownerUserName is set and CanAccessShare allows
        /// address book access; otherwise it writes a no-access row. Grouping and paging match
        /// SetupContactsList. Because ownerUserName is still set while rendering, item links carry
        /// ownerId and AddContactPaging targets SharedContacts. The title comes from the address
        /// book share connector whose owner equals the raw ownerId value.
        /// </summary>
        private void SetupSharedContactsList(StringBuilder nav)
        {
            NavHistory.Value = "AllContacts";
            try
            {
                try
                {
                    var owner = UserCache.GetUsersShareConnectors(Global.CurrentUser).FirstOrDefault(p => p.ShareType == SharingItem.AddressBook && p.OwnerUsername == OwnerUserName);
                    if (owner != null)
                        SetPageTitle(owner.FriendlyName);
                    else
                        SetPageTitle(GlobalStrings.SharedContacts);
                }
                catch
                {
                    SetPageTitle(GlobalStrings.SharedContacts);
                }
                nav.AppendFormat("<ul data-role=\"listview\" data-inset=\"true\" data-theme=\"d\" data-divider-theme=\"b\">");

                if (NavArgs.ownerUserName.HasValue() && CanAccessShare(NavArgs.ownerUserName, SharingItem.AddressBook, false))
                {
                    ContactData[] addressFolder;
                    ContactGroupData contactGroup;
                    ContactGroupData[] groups;
                    RemoteWrapper.GetAddressBook(Global.CurrentUser, NavArgs.ownerUserName + "@" + Global.CurrentUser.Domain, out addressFolder, out groups, out contactGroup);

                    if (addressFolder.Length > 0)
                    {
                        var addresses = addressFolder.OrderBy(p => p.DisplayAs).Skip(NavArgs.startIndex).Take(resultLimitCount);
                        var addressLookup = addresses.Select(contact => new { Hash = (int)(Char.ToLower(contact.DisplayAs.ToCharArray()[0])), Contact = contact }).ToLookup(k => k.Hash, v => v.Contact);
                        int currentIndex = -1;
                        foreach (var address in addressLookup.ToArray())
                        {
                            var hash = address.Key;
                            if (hash < ':')
                                continue;
                            if (currentIndex != hash && addressLookup[hash].Count() > 0 && hash <= 'z')
                                nav.AppendFormat("<li class=\"ui-li-inline-header-medium\" data-role=\"list-divider\">{0}</li>", Char.ToUpper((char)hash));
                            else if (currentIndex <= 'z' && addressLookup[hash].Count() > 0)
                                nav.AppendFormat("<li class=\"ui-li-inline-header-medium\" data-role=\"list-divider\">-</li>");
                            foreach (var add in addresses)
                            {
                                if (add.DisplayAs.StartsWithInvariant(((char)hash).ToString()))
                                    AddContactNavItem(add, "shared", nav);
                            }
                            currentIndex = hash;
                        }

                        currentIndex = -1;
                        for (var i = '0'; i < ':'; i++)
                        {
                            if (currentIndex != i && addressLookup[i].Count() > 0)
                                nav.AppendFormat("<li class=\"ui-li-inline-header-medium\" data-role=\"list-divider\">{0}</li>", Char.ToUpper((char)i));
                            foreach (var asd in addressLookup[i])
                                AddContactNavItem(asd, "shared", nav);
                            currentIndex = i;
                        }
                    }
                    else
                    {
                        nav.AppendFormat("<li data-inset=\"true\" data-role=\"fieldcontain\">");
                        nav.AppendFormat("<span>{0}</span>", GlobalStrings.NoItemsInThisView);
                        nav.AppendFormat("</li>");
                    }
                    nav.AppendLine("</ul>");

                    if (addressFolder.Length > resultLimitCount)
                        AddContactPaging(addressFolder.Length, "shared", nav);
                }
                else
                {
                    nav.AppendFormat("<li data-inset=\"true\" data-role=\"fieldcontain\">");
                    nav.AppendFormat("<span>{0}</span>", GlobalStrings.NoAccess);
                    nav.AppendFormat("</li>");
                    nav.AppendLine("</ul>");
                }

                if (NavArgs.ownerUserName.HasValue())
                    NavArgs.ownerUserName = "";

                NavArgs.startIndex = 0;
            }
            catch
            {
                nav.AppendFormat("<li data-inset=\"true\" data-role=\"fieldcontain\">");
                nav.AppendFormat("<span>{0}</span>", GlobalStrings.NoItemsInThisView);
                nav.AppendFormat("</li>");
                nav.AppendFormat("</ul>");
            }
        }

        /// <summary>
        /// Lists calendar sources: each of the user's own calendar views, then each mapped calendar
        /// share whose access is not None and which is not a domain resource. FocusedDate is reset
        /// so that a calendar opened from here starts on the current month.
        /// </summary>
        private void SetupAllEvents(StringBuilder nav)
        {
            NavHistory.Value = "Root";
            try
            {
                SetPageTitle(GlobalStrings.AllAppointments);
                FocusedDate = DateTime.MinValue;
                nav.AppendFormat("<ul data-role=\"listview\" data-theme=\"d\" data-inset=\"true\" data-divider-theme=\"b\">");
                var mailCalSettings = UserCache.GetUsersMailSettings(Global.CurrentUser, Global.CurrentUser.EmailAddress);
                foreach (var calendar in mailCalSettings.CalendarSettings.ViewSettings.Where(p => p.Type == ShareType.Calendar))
                {
                    // The default calendar is passed as the literal "default" and the others by
                    // UID. SetupEventsList and GetEventOccurrences treat "default" like an empty
                    // id.
                    AddEventNavItem(HttpUtility.HtmlEncode(calendar.FriendlyName), String.Format("Navigation.aspx?level=MyEvents&calID={0}", calendar.IsDefault ? "default" : HttpUtility.UrlEncode(calendar.UID)), nav);
                }

                var sharesAvailable = RemoteWrapper.GetSharesAvailableToUser(Global.CurrentUser);
                foreach (var share in sharesAvailable)
                {
                    if (share.Mapped && share.ShareType == SharingItem.Calendar && share.Access != ShareAccess.None && !share.IsDomainResource)
                        AddEventNavItem(HttpUtility.HtmlEncode(share.FriendlyName), String.Format("Navigation.aspx?level=SharedEvents&ownerId={0}", HttpUtility.UrlEncode(share.OwnerUsername)), nav);
                }

                nav.AppendFormat("</ul>");
            }
            catch
            {
                nav.AppendFormat("<li data-inset=\"true\" data-role=\"fieldcontain\">");
                nav.AppendFormat("<span>{0}</span>", GlobalStrings.NoItemsInThisView);
                nav.AppendFormat("</li>");
                nav.AppendFormat("</ul>");
            }
        }

        /// <summary>
        /// Renders one month of the user's own calendar: a month heading, previous/next buttons,
        /// then the month's occurrences grouped by day. The title is the selected calendar's
        /// friendly name, or a generic title when that calendar is not found or the settings can't
        /// be read. The month comes from GetDateState, which shifts FocusedDate by calIndex. The
        /// buttons pass calIndex -1 and 1, so each press moves one month from the month last shown.
        /// </summary>
        private void SetupEventsList(StringBuilder nav)
        {
            NavHistory.Value = "Root";
            int numCalendars = 1;
            try
            {
                try
                {
                    var mailCalSettings = UserCache.GetUsersMailSettings(Global.CurrentUser, Global.CurrentUser.EmailAddress);
                    var calendars = mailCalSettings.CalendarSettings.ViewSettings.Where(p => p.Type == ShareType.Calendar);

                    CalendarTaskViewSettings calSetting = null;
                    // An empty calID or "default" selects the calendar flagged IsDefault; any
                    // other value must equal a view's UID.
                    if (NavArgs.calID.IsNullOrEmpty() || NavArgs.calID.EqualsInvariant("default"))
                        calSetting = calendars.FirstOrDefault(p => p.IsDefault);
                    else
                        calSetting = calendars.FirstOrDefault(p => p.UID == NavArgs.calID);
                    numCalendars = calendars.Count();
                    if (calSetting == null)
                        SetPageTitle(GlobalStrings.MyAppointments);
                    else
                        SetPageTitle(calSetting.FriendlyName);
                }
                catch
                {
                    SetPageTitle(GlobalStrings.MyAppointments);
                }

                // The returned value is the first day of the month in the user's local time.
                DateTime state = GetDateState();
                nav.AppendFormat("<ul data-role=\"listview\" data-theme=\"d\" style=\"padding-bottom:2%;\">");
                    nav.AppendFormat("<li data-role=\"fieldcontain\" data-icon=\"false\">");
                        nav.AppendFormat("<h3 class=\"ui-li-inline-headr-centered ui-li-text-truncate-two\">{0}</h3>", state.ToString("MMMM yyyy"));
                    nav.AppendFormat("</li>");
                nav.AppendFormat("</ul>");

                // Left right arrows
                nav.AppendFormat("<div data-role=\"content\" class=\"content-adjust-\" style=\"padding-bottom:0;\">");
                    // The buttons keep the current calID, so paging stays on the same calendar.
                    nav.AppendFormat("<a id=\"NavPagePrev\" href=\"{0}Mobile/Navigation.aspx?level=MyEvents&calIndex={1}&calID={3}\" data-role=\"button\" class=\"button-width-adjust\" data-inline=\"true\" data-icon=\"arrow-l\" data-iconpos=\"left\" data-theme=\"b\">{2}</a>", WebPath.VirtualAppPath, -1, GlobalStrings.PreviousMini, HttpUtility.UrlEncode(NavArgs.calID));
                    nav.AppendFormat("<a id=\"NavPageNext\" href=\"{0}Mobile/Navigation.aspx?level=MyEvents&calIndex={1}&calID={3}\" style=\"float:right;\" class=\"button-width-adjust\" data-role=\"button\" data-inline=\"true\" data-icon=\"arrow-r\" data-iconpos=\"right\" data-theme=\"b\">{2}</a>", WebPath.VirtualAppPath, 1, GlobalStrings.Next, HttpUtility.UrlEncode(NavArgs.calID));
                nav.AppendFormat("</div>");

                nav.AppendFormat("<ul data-role=\"listview\" data-inset=\"true\" data-theme=\"d\" data-divider-theme=\"b\">");

                var sharesAvailable = RemoteWrapper.GetSharesAvailableToUser(Global.CurrentUser);
                int nCalendars = sharesAvailable.Where(p => p.Mapped && p.ShareType == SharingItem.Calendar).Count();
                // When shared calendars plus own calendars number more than one, the back target
                // is AllCalendars. numCalendars stays 1 if the settings lookup above failed.
                if((nCalendars + numCalendars) > 1)
                    NavHistory.Value = "AllCalendars";

                // Occurrences come back unordered and are sorted by start here, which the day
                // dividers below depend on.
                var appointments = GetEventOccurrences(Global.CurrentUser.EmailAddress, state, NavArgs.calID).OrderBy(p => p.Start);
                if (appointments.Count() > 0)
                {
                    DateTime lastDateTimeHeader = new DateTime();
                    // Today's divider gets the dateToday id; "today" is taken from the server's
                    // clock, not from the user's time zone.
                    DateTime todays = new DateTime(DateTime.Now.Year, DateTime.Now.Month, DateTime.Now.Day, 0, 0, 0, 0);
                    foreach (EventOccurrence appointment in appointments)
                    {
                        DateTime dateStart = new DateTime(appointment.Start.Year, appointment.Start.Month, appointment.Start.Day, 0, 0, 0, 0);
                        if (lastDateTimeHeader.Date != dateStart.Date)
                        {
                            if(dateStart.Date.Equals(todays))
                                nav.AppendFormat("<li id=\"dateToday\" class=\"ui-li-inline-header-medium\" data-role=\"list-divider\">{0}</li>", appointment.Start.ToString("ddd MMMM dd, yyyy"));
                            else
                                nav.AppendFormat("<li class=\"ui-li-inline-header-medium\" data-role=\"list-divider\">{0}</li>", appointment.Start.ToString("ddd MMMM dd, yyyy"));
                        }
                        // Own events are always rendered with full access, so every item links to
                        // its detail page.
                        AddEventNavItem(appointment, "user", ShareAccess.Full, nav);
                        lastDateTimeHeader = dateStart.Date;
                    }
                }
                else
                {
                    nav.AppendFormat("<li data-inset=\"true\" data-role=\"fieldcontain\">");
                    nav.AppendFormat("<span>{0}</span>", GlobalStrings.NoItemsInThisView);
                    nav.AppendFormat("</li>");
                }

                nav.AppendFormat("</ul>");

                // calIndex is set back to 0 so the session does not keep a month offset unless a
                // later query supplies one.
                if (NavArgs.ownerUserName.HasValue())
                    NavArgs.ownerUserName = "";
                if (NavArgs.calIndex.HasValue)
                    NavArgs.calIndex = 0;
            }
            catch
            {
                nav.AppendFormat("<li data-inset=\"true\" data-role=\"fieldcontain\">");
                nav.AppendFormat("<span>{0}</span>", GlobalStrings.NoItemsInThisView);
                nav.AppendFormat("</li>");
                nav.AppendFormat("</ul>");
            }
        }

        /// <summary>
        /// Renders one month of another user's calendar. The access level from GetAccessToShareWS
        /// decides the detail. With Full access, all events are listed with summary, location and
        /// availability and link to their details. Otherwise, only events of Public class are
        /// listed, each as an unlinked busy entry. Without ownerUserName, only a no-items row is
        /// written.
        /// </summary>
        private void SetupSharedEventsList(StringBuilder nav)
        {
            NavHistory.Value = "AllCalendars";
            try
            {
                try
                {
                    // Unlike the other shared views, this lookup compares against
                    // NavArgs.ownerUserName, so a title is found even when the owner came from the
                    // session.
                    var owner = UserCache.GetUsersShareConnectors(Global.CurrentUser).FirstOrDefault(p => p.ShareType == SharingItem.Calendar && p.OwnerUsername == NavArgs.ownerUserName);
                    if (owner != null)
                        SetPageTitle(owner.FriendlyName);
                    else
                        SetPageTitle(GlobalStrings.SharedAppointments);
                }
                catch
                {
                    SetPageTitle(GlobalStrings.SharedAppointments);
                }

                if (NavArgs.ownerUserName.HasValue())
                {
                    DateTime state = GetDateState();
                    nav.AppendFormat("<ul data-role=\"listview\" data-theme=\"d\" style=\"padding-bottom:2%;\">");
                        nav.AppendFormat("<li data-role=\"fieldcontain\" data-icon=\"false\">");
                            nav.AppendFormat("<h3 class=\"ui-li-inline-headr-centered ui-li-text-truncate-two\">{0}</h3>", state.ToString("MMMM yyyy"));
                        nav.AppendFormat("</li>");
                    nav.AppendFormat("</ul>");

                    // Left right arrows
                    nav.AppendFormat("<div data-role=\"content\" class=\"content-adjust-\" style=\"padding-bottom:0;\">");
                        // The links carry ownerId so the next month's request still knows whose
                        // calendar to read.
                        nav.AppendFormat("<a id=\"NavPagePrev\" href=\"{0}Mobile/Navigation.aspx?level=SharedEvents&calIndex={1}&ownerId={2}\" data-role=\"button\" class=\"button-width-adjust\" data-inline=\"true\" data-icon=\"arrow-l\" data-iconpos=\"left\" data-theme=\"b\">{3}</a>", WebPath.VirtualAppPath, -1, HttpUtility.UrlEncode(NavArgs.ownerUserName), GlobalStrings.PreviousMini);
                        nav.AppendFormat("<a id=\"NavPageNext\" href=\"{0}Mobile/Navigation.aspx?level=SharedEvents&calIndex={1}&ownerId={2}\" style=\"float:right;\" class=\"button-width-adjust\" data-role=\"button\" data-inline=\"true\" data-icon=\"arrow-r\" data-iconpos=\"right\" data-theme=\"b\">{3}</a>", WebPath.VirtualAppPath, 1, HttpUtility.UrlEncode(NavArgs.ownerUserName) , GlobalStrings.Next);

                    nav.AppendFormat("<div>");
                        nav.AppendFormat("<ul data-role=\"listview\" data-inset=\"true\" data-theme=\"d\" data-divider-theme=\"b\">");
                            ShareAccess access = WebHelper.GetAccessToShareWS(Global.CurrentUser, NavArgs.ownerUserName, SharingItem.Calendar, String.Empty);
                            // Passing fullAccess false makes GetEventOccurrences drop events whose
                            // class is not Public.
                            var appointments = GetEventOccurrences(NavArgs.ownerUserName + "@" + Global.CurrentUser.Domain, state, "", access == ShareAccess.Full).OrderBy(p => p.Start);
                            if (appointments.Count() > 0)
                            {
                                DateTime lastOccurrence = new DateTime();
                                foreach (EventOccurrence appointment in appointments)
                                {
                                    DateTime date = new DateTime(appointment.Start.Date.Year, appointment.Start.Date.Month, appointment.Start.Date.Day, 0, 0, 0, 0);
                                    if (lastOccurrence.Date != date.Date)
                                        nav.AppendFormat("<li class=\"ui-li-inline-header-medium\" data-role=\"list-divider\">{0}</li>", appointment.Start.Date.ToString("ddd MMMM dd, yyyy"));
                                    AddEventNavItem(appointment, "shared", access, nav);
                                    lastOccurrence = date.Date;
                                }
                            }
                            else
                            {
                                nav.AppendFormat("<li data-inset=\"true\" data-role=\"fieldcontain\">");
                                nav.AppendFormat("<span>{0}</span>", GlobalStrings.NoItemsInThisView);
                                nav.AppendFormat("</li>");
                            }
                        nav.AppendFormat("</ul>");

                        if (NavArgs.ownerUserName.HasValue())
                            NavArgs.ownerUserName = "";
                        if (NavArgs.calIndex.HasValue)
                            NavArgs.calIndex = 0;
                }
                else
                {
                    nav.AppendFormat("<li data-inset=\"true\" data-role=\"fieldcontain\">");
                    nav.AppendFormat("<span>{0}</span>", GlobalStrings.NoItemsInThisView);
                    nav.AppendFormat("</li>");
                    nav.AppendFormat("</ul>");
                }
            }
            catch
            {
                nav.AppendFormat("<li data-inset=\"true\" data-role=\"fieldcontain\">");
                nav.AppendFormat("<span>{0}</span>", GlobalStrings.NoItemsInThisView);
                nav.AppendFormat("</li>");
                nav.AppendFormat("</ul>");
            }
        }

        /// <summary>
        /// Generic list item with the label written without encoding; href is relative to the
        /// Mobile folder under the application path.
        /// </summary>
        private void AddNavItem(String label, String href, StringBuilder nav)
        {
            nav.AppendFormat("<li data-inset=\"true\" data-role=\"fieldcontain\">");
            nav.AppendFormat("<a href=\"{0}Mobile/{1}\">{2}</a>", WebPath.VirtualAppPath, href, label);
            nav.AppendFormat("</li>");
        }

        /// <summary>
        /// Selects the link targets in AddPagingNav. Contact paging is done by AddContactPaging,
        /// and the Contacts case there writes no paging text and no links.
        /// </summary>
        private enum ItemType
        {
            Messages,
            Notes,
            Tasks,
            Contacts,
        }

        /// <summary>
        /// Writes a range heading and previous/next buttons for messages, notes or tasks. While
        /// NavArgs.ownerUserName is set, the links go to the shared variant of the view with
        /// ownerId, so callers invoke this before clearing it. On the first or last page the
        /// matching button is written disabled and without href.
        /// </summary>
        private void AddPagingNav(int count, ItemType pagedItemType, StringBuilder nav)
        {
            int pageIndexPrev = 0;
            int pageIndexNext = 0;
            String pagingText = "";
            String hyperLinkPrev = "";
            String hyperLinkNext = "";
            switch (pagedItemType)
            {
                case ItemType.Messages:
                    if (NavArgs.startIndex > 0)
                    {
                        // The previous offset never drops below 0: startIndex 10 gives 0, and
                        // startIndex 50 gives 25.
                        pageIndexPrev = (NavArgs.startIndex >= resultLimitCount) ? (NavArgs.startIndex - resultLimitCount) : 0;
                        if (NavArgs.ownerUserName.HasValue())
                            hyperLinkPrev = String.Format("{0}Mobile/Navigation.aspx?level=Messages&folderId={1}&ownerId={2}&startIndex={3}", WebPath.VirtualAppPath, Uri.EscapeDataString(NavArgs.folderId), HttpUtility.UrlEncode(NavArgs.ownerUserName), pageIndexPrev);
                        else
                            hyperLinkPrev = String.Format("{0}Mobile/Navigation.aspx?level=Messages&folderId={1}&startIndex={2}", WebPath.VirtualAppPath, Uri.EscapeDataString(NavArgs.folderId), pageIndexPrev);
                    }
                    // The arguments are the one-based first item, the last item capped at count,
                    // and count. startIndex 50 with count 60 gives 51, 60 and 60.
                    pagingText = String.Format(GlobalStrings.MobilePagingText, (NavArgs.startIndex + 1), (NavArgs.startIndex + resultLimitCount) > count ? count : (NavArgs.startIndex + resultLimitCount), count);
                    // A next link exists only while items remain past this page. startIndex 25
                    // with count 60 gives a next offset of 50; startIndex 50 gives none.
                    if ((NavArgs.startIndex + resultLimitCount) < count)
                    {
                        pageIndexNext = NavArgs.startIndex + resultLimitCount;
                        if (NavArgs.ownerUserName.HasValue())
                            hyperLinkNext = String.Format("{0}Mobile/Navigation.aspx?level=Messages&folderId={1}&ownerId={2}&startIndex={3}", WebPath.VirtualAppPath, Uri.EscapeDataString(NavArgs.folderId), HttpUtility.UrlEncode(NavArgs.ownerUserName), pageIndexNext);
                        else
                            hyperLinkNext = String.Format("{0}Mobile/Navigation.aspx?level=Messages&folderId={1}&startIndex={2}", WebPath.VirtualAppPath, Uri.EscapeDataString(NavArgs.folderId), pageIndexNext);
                    }
                    break;

                case ItemType.Notes:
                    if (NavArgs.startIndex > 0)
                    {
                        pageIndexPrev = (NavArgs.startIndex >= resultLimitCount) ? (NavArgs.startIndex - resultLimitCount) : 0;

                        if (NavArgs.ownerUserName.HasValue())
                            hyperLinkPrev = String.Format("{0}Mobile/Navigation.aspx?level=SharedNotes&ownerId={1}&startIndex={2}", WebPath.VirtualAppPath, HttpUtility.UrlEncode(NavArgs.ownerUserName), pageIndexPrev);
                        else
                            hyperLinkPrev = String.Format("{0}Mobile/Navigation.aspx?level=MyNotes&startIndex={1}", WebPath.VirtualAppPath, pageIndexPrev);
                    }
                    pagingText = String.Format(GlobalStrings.MobilePagingText, (NavArgs.startIndex + 1), (NavArgs.startIndex + resultLimitCount) > count ? count : (NavArgs.startIndex + resultLimitCount), count);
                    if ((NavArgs.startIndex + resultLimitCount) < count)
                    {
                        pageIndexNext = NavArgs.startIndex + resultLimitCount;

                        if (NavArgs.ownerUserName.HasValue())
                            hyperLinkNext = String.Format("{0}Mobile/Navigation.aspx?level=SharedNotes&ownerId={1}&startIndex={2}", WebPath.VirtualAppPath, HttpUtility.UrlEncode(NavArgs.ownerUserName), pageIndexNext);
                        else
                            hyperLinkNext = String.Format("{0}Mobile/Navigation.aspx?level=MyNotes&startIndex={1}", WebPath.VirtualAppPath, pageIndexNext);
                    }
                    break;

                case ItemType.Tasks:
                    if (NavArgs.startIndex > 0)
                    {
                        pageIndexPrev = (NavArgs.startIndex >= resultLimitCount) ? (NavArgs.startIndex - resultLimitCount) : 0;

                        if (NavArgs.ownerUserName.HasValue())
                            hyperLinkPrev = String.Format("{0}Mobile/Navigation.aspx?level=SharedTasks&ownerId={1}&startIndex={2}", WebPath.VirtualAppPath, HttpUtility.UrlEncode(NavArgs.ownerUserName), pageIndexPrev);
                        else
                            hyperLinkPrev = String.Format("{0}Mobile/Navigation.aspx?level=MyTasks&startIndex={1}", WebPath.VirtualAppPath, pageIndexPrev);
                    }
                    pagingText = String.Format(GlobalStrings.MobilePagingText, (NavArgs.startIndex + 1), (NavArgs.startIndex + resultLimitCount) > count ? count : (NavArgs.startIndex + resultLimitCount), count);
                    if ((NavArgs.startIndex + resultLimitCount) < count)
                    {
                        pageIndexNext = NavArgs.startIndex + resultLimitCount;

                        if (NavArgs.ownerUserName.HasValue())
                            hyperLinkNext = String.Format("{0}Mobile/Navigation.aspx?level=SharedTasks&ownerId={1}&startIndex={2}", WebPath.VirtualAppPath, HttpUtility.UrlEncode(NavArgs.ownerUserName), pageIndexNext);
                        else
                            hyperLinkNext = String.Format("{0}Mobile/Navigation.aspx?level=MyTasks&startIndex={1}", WebPath.VirtualAppPath, pageIndexNext);
                    }
                    break;

                case ItemType.Contacts:
                    break;
            }

            // The Contacts case leaves pagingText empty, so the heading is skipped there.
            if (!pagingText.IsNullOrEmpty())
            {
                nav.AppendFormat("<ul data-role=\"listview\" data-theme=\"d\" >");
                    nav.AppendFormat("<li data-role=\"fieldcontain\" data-icon=\"false\" style=\"background:transparent;border:none;\">");
                        nav.AppendFormat("<h3 class=\"ui-li-inline-headr-centered ui-li-text-truncate-two\">{0}</h3>", pagingText);
                    nav.AppendFormat("</li>");
                nav.AppendFormat("</ul>");
            }

            nav.AppendFormat("<div data-role=\"content\" class=\"content-adjust-\" style=\"padding-bottom:0;\">");
                // Each button's enabled state uses the same condition that built its link in the
                // cases above.
                if (NavArgs.startIndex > 0)
                    nav.AppendFormat("<a id=\"NavPagePrev\" href=\"{0}\" data-role=\"button\" class=\"button-width-adjust\" data-inline=\"true\" data-icon=\"arrow-l\" data-iconpos=\"left\" data-theme=\"b\">{1}</a>", hyperLinkPrev, GlobalStrings.PreviousMini);
                else
                    nav.AppendFormat("<a id=\"NavPagePrev\" data-role=\"button\" class=\"button-width-adjust ui-disabled\" data-inline=\"true\" data-icon=\"arrow-l\" data-iconpos=\"left\" data-theme=\"b\">{0}</a>", GlobalStrings.PreviousMini);

                if ((NavArgs.startIndex + resultLimitCount) < count)
                    nav.AppendFormat("<a id=\"NavPageNext\" href=\"{0}\" style=\"float:right;\" class=\"button-width-adjust\" data-role=\"button\" data-inline=\"true\" data-icon=\"arrow-r\" data-iconpos=\"right\" data-theme=\"b\">{1}</a>", hyperLinkNext, GlobalStrings.Next);
                else
                    nav.AppendFormat("<a id=\"NavPageNext\" style=\"float:right;\" class=\"button-width-adjust ui-disabled\" data-role=\"button\" data-inline=\"true\" data-icon=\"arrow-r\" data-iconpos=\"right\" data-theme=\"b\">{0}</a>", GlobalStrings.Next);
            nav.AppendFormat("</div>");
        }

        /// <summary>
        /// Paging controls for contact lists, laid out in three columns: previous, the range text,
        /// next. Link targets are SharedContacts with ownerId whenever NavArgs.ownerUserName is
        /// set, whatever resource was passed; otherwise GalContacts for "gal" and MyContacts for
        /// anything else. The offsets use the same arithmetic as AddPagingNav.
        /// </summary>
        private void AddContactPaging(int count, string resource, StringBuilder nav)
        {
            int pageIndexPrev = 0;
            int pageIndexNext = 0;
            String pagingText = "";
            String hyperLinkPrev = "";
            String hyperLinkNext = "";
            if (NavArgs.startIndex > 0)
            {
                pageIndexPrev = (NavArgs.startIndex >= resultLimitCount) ? (NavArgs.startIndex - resultLimitCount) : 0;
                if (NavArgs.ownerUserName.HasValue())
                    hyperLinkPrev = String.Format("{0}Mobile/Navigation.aspx?level=SharedContacts&ownerId={1}&startIndex={2}", WebPath.VirtualAppPath, HttpUtility.UrlEncode(NavArgs.ownerUserName), pageIndexPrev);
                else if (resource.EqualsInvariant("gal"))
                    hyperLinkPrev = String.Format("{0}Mobile/Navigation.aspx?level=GalContacts&startIndex={1}", WebPath.VirtualAppPath, pageIndexPrev);
                else
                    hyperLinkPrev = String.Format("{0}Mobile/Navigation.aspx?level=MyContacts&startIndex={1}", WebPath.VirtualAppPath, pageIndexPrev);
            }
            pagingText = String.Format(GlobalStrings.MobilePagingText, (NavArgs.startIndex + 1), (NavArgs.startIndex + resultLimitCount) > count ? count : (NavArgs.startIndex + resultLimitCount), count);
            if ((NavArgs.startIndex + resultLimitCount) < count)
            {
                pageIndexNext = NavArgs.startIndex + resultLimitCount;
                if (NavArgs.ownerUserName.HasValue())
                    hyperLinkNext = String.Format("{0}Mobile/Navigation.aspx?level=SharedContacts&ownerId={1}&startIndex={2}", WebPath.VirtualAppPath, HttpUtility.UrlEncode(NavArgs.ownerUserName), pageIndexNext);
                else if (resource.EqualsInvariant("gal"))
                    hyperLinkNext = String.Format("{0}Mobile/Navigation.aspx?level=GalContacts&startIndex={1}", WebPath.VirtualAppPath, pageIndexNext);
                else
                    hyperLinkNext = String.Format("{0}Mobile/Navigation.aspx?level=MyContacts&startIndex={1}", WebPath.VirtualAppPath, pageIndexNext);
            }

            nav.AppendFormat("<div data-role=\"content\" class=\"content-adjust\" style=\"padding-bottom:0;\">");
            nav.AppendFormat("<div class=\"ui-grid-b content-adjust\">");
                nav.AppendFormat("<div class=\"ui-block-a\">");
                if (NavArgs.startIndex > 0)
                    nav.AppendFormat("<a id=\"NavPagePrev\" href=\"{0}\" data-role=\"button\" data-inline=\"true\" data-icon=\"arrow-l\" data-iconpos=\"left\" data-theme=\"b\">{1}</a>", hyperLinkPrev, GlobalStrings.PreviousMini);
                else
                    nav.AppendFormat("<a id=\"NavPagePrev\" class=\"ui-disabled\" data-role=\"button\" data-inline=\"true\" data-icon=\"arrow-l\" data-iconpos=\"left\" data-theme=\"b\">{0}</a>", GlobalStrings.PreviousMini);
            
                nav.AppendFormat("</div>");
            
            nav.AppendFormat("<div class=\"ui-block-b paging-number-format\">");
                nav.AppendFormat("<p><b>{0}</b></p>", pagingText);
                nav.AppendFormat("</div>");
            
            nav.AppendFormat("<div class=\"ui-block-c\">");
                if ((NavArgs.startIndex + resultLimitCount) < count)
                    nav.AppendFormat("<a id=\"NavPageNext\" href=\"{0}\" style=\"float:right;\" data-role=\"button\" data-inline=\"true\" data-icon=\"arrow-r\" data-iconpos=\"left\" data-theme=\"b\">{1}</a>", hyperLinkNext, GlobalStrings.Next);
                else
                    nav.AppendFormat("<a id=\"NavPageNext\" class=\"ui-disabled\" style=\"float:right;\" data-role=\"button\" data-inline=\"true\" data-icon=\"arrow-r\" data-iconpos=\"left\" data-theme=\"b\">{0}</a>", GlobalStrings.Next);
            nav.AppendFormat("</div>");
            nav.AppendFormat("</div>");
            nav.AppendFormat("</div>");
        }

        /// <summary>
        /// Same output as AddNavItem: a linked list item whose label is inserted unencoded, so
        /// callers encode share names beforehand.
        /// </summary>
        private void AddTaskNavItem(String label, String href, StringBuilder nav)
        {
            nav.AppendFormat("<li data-inset=\"true\" data-role=\"fieldcontain\">");
            nav.AppendFormat("<a href=\"{0}Mobile/{1}\">{2}</a>", WebPath.VirtualAppPath, href, label);
            nav.AppendFormat("</li>");
        }

        /// <summary>
        /// Same markup as AddTaskNavItem; used for the notes overview links.
        /// </summary>
        private void AddNoteNavItem(String label, String href, StringBuilder nav)
        {
            nav.AppendFormat("<li data-inset=\"true\" data-role=\"fieldcontain\">");
            nav.AppendFormat("<a href=\"{0}Mobile/{1}\">{2}</a>", WebPath.VirtualAppPath, href, label);
            nav.AppendFormat("</li>");
        }

        /// <summary>
        /// Same markup; used for the contacts overview links.
        /// </summary>
        private void AddContactNavItem(String label, String href, StringBuilder nav)
        {
            nav.AppendFormat("<li data-inset=\"true\" data-role=\"fieldcontain\">");
            nav.AppendFormat("<a href=\"{0}Mobile/{1}\">{2}</a>", WebPath.VirtualAppPath, href, label);
            nav.AppendFormat("</li>");
        }

        /// <summary>
        /// Same markup; used for the calendar source links in SetupAllEvents.
        /// </summary>
        private void AddEventNavItem(String label, String href, StringBuilder nav)
        {
            nav.AppendFormat("<li data-inset=\"true\" data-role=\"fieldcontain\">");
            nav.AppendFormat("<a href=\"{0}Mobile/{1}\">{2}</a>", WebPath.VirtualAppPath, href, label);
            nav.AppendFormat("</li>");
        }

        /// <summary>
        /// Folder labels are HTML-encoded here, and an unread-count badge is added only when count
        /// is above zero.
        /// </summary>
        private void AddFolderNavItem(String label, int count, String href, StringBuilder nav)
        {
            nav.AppendFormat("<li data-inset=\"true\" data-role=\"fieldcontain\">");
            if (count > 0)
                nav.AppendFormat("<a href=\"{0}Mobile/{1}\">{2}</a><span class=\"ui-li-count\">{3}</span>", WebPath.VirtualAppPath, href, HttpUtility.HtmlEncode(label), count);
            else
                nav.AppendFormat("<a href=\"{0}Mobile/{1}\">{2}</a>", WebPath.VirtualAppPath, href, HttpUtility.HtmlEncode(label));
            nav.AppendFormat("</li>");
        }

        /// <summary>
        /// Writes one message row that links to ViewMessage.aspx with the folder, the owner when
        /// one is set, the message uid and the folder name. An empty subject or sender is shown as
        /// "-".
        /// </summary>
        private void AddMessageNavItem(MessageInfo message, StringBuilder nav)
        {
            String href = "";
            if (NavArgs.ownerUserName.HasValue())
                href = String.Format("{0}Mobile/ViewMessage.aspx?folderId={1}&ownerId={2}&messageId={3}&name={4}", WebPath.VirtualAppPath, Uri.EscapeDataString(NavArgs.folderId), HttpUtility.UrlEncode(NavArgs.ownerUserName), message.Uid, HttpUtility.UrlEncode(NavArgs.folderName));
            else
                href = String.Format("{0}Mobile/ViewMessage.aspx?folderId={1}&messageId={2}&name={3}", WebPath.VirtualAppPath, Uri.EscapeDataString(NavArgs.folderId), message.Uid, HttpUtility.UrlEncode(NavArgs.folderName));
            
            // Icon precedence: flagged with attachment, then flagged, then attachment, then
            // calendar item, then none. A flagged calendar message therefore shows the flag icon.
            if (message.MessageFlags.IsFlagged && message.HasAttachments)
                nav.AppendFormat("<li data-role=\"fieldcontain\" data-inline=\"true\" data-icon=\"flag-attach\">");
            else if (message.MessageFlags.IsFlagged)
                nav.AppendFormat("<li data-role=\"fieldcontain\" data-inline=\"true\" data-icon=\"flagged\">");
            else if (message.HasAttachments)
                nav.AppendFormat("<li data-role=\"fieldcontain\" data-inline=\"true\" data-icon=\"attachment\">");
            else if (message.IsCalendar)
                nav.AppendFormat("<li data-role=\"fieldcontain\" data-inline=\"true\" data-icon=\"clock\">");
            else
                nav.AppendFormat("<li data-role=\"fieldcontain\" data-inline=\"true\" data-icon=\"false\">");

            nav.AppendFormat("<a style=\"padding-bottom:1px;\" href=\"{0}\">", href);
            String subject = String.IsNullOrEmpty(message.Subject) ? "-" : HttpUtility.HtmlEncode(message.Subject);
            TimeSpan bias = UserInformation.GetUserTimeZoneBias(message.InternalDate);
            // ToUniversalTime treats values of Local or Unspecified kind as server-local time. The
            // user's time zone bias for that date is then added, and the result is formatted with
            // the current UI culture's short time pattern.
            String time = message.InternalDate.ToUniversalTime().Add(bias).ToString(Thread.CurrentThread.CurrentUICulture.DateTimeFormat.ShortTimePattern);
            // Encoded after removing one surrounding pair of angle brackets, so a bare "<name>"
            // sender shows as "name".
            String from = String.IsNullOrEmpty(message.From) ? "-" : HttpUtility.HtmlEncode(StripAngleBrackets(message.From));
            // Unseen messages show the time and sender in bold; the subject is plain either way.
            if (message.MessageFlags.IsSeen)
            {
                nav.AppendFormat("<p class=\"ui-li-aside ui-li-aside-width\">{0}</p>", time);
                nav.AppendFormat("<h3 class=\"ui-li-inline-header ui-li-text-truncate\" style=\"font-weight:normal;\">{0}</h3>", from);
                nav.AppendFormat("<p class=\"clear ui-li-subject\">{0}</p>", subject);
            }
            else
            {
                nav.AppendFormat("<p class=\"ui-li-aside ui-li-aside-width\"><b>{0}</b></p>", time);
                nav.AppendFormat("<h3 class=\"ui-li-inline-header ui-li-text-truncate\"><b>{0}</b></h3>", from);
                nav.AppendFormat("<p class=\"clear ui-li-subject\">{0}</p>", subject);
            }
            nav.AppendFormat("</a>");
            nav.AppendFormat("</li>");
        }

        /// <summary>
        /// Writes one contact row. The link depends on resource: "user" opens ViewContact by
        /// lowercased guid, "gal" adds the GAL username, and "shared" adds ownerId but leaves href
        /// empty when no owner is set. The label is DisplayAs, or FullName when DisplayAs is empty.
        /// Empty email, company or phone data is replaced by italic field captions.
        /// </summary>
        private void AddContactNavItem(ContactData contact, string resource, StringBuilder nav)
        {
            String href = "";
            switch (resource.ToLowerInvariant())
            {
                case "user":
                    href = String.Format("{0}Mobile/ViewContact.aspx?guid={1}", WebPath.VirtualAppPath, HttpUtility.UrlEncode(contact.Guid.ToLowerInvariant()));
                    if (!contact.EmailAddressList.FirstOrDefault().IsNullOrEmpty())
                        String.Format("{0}Mobile/Compose.aspx?user={1}&domain={2}", WebPath.VirtualAppPath, contact.EmailAddressList.FirstOrDefault().Split('@')[0], contact.EmailAddressList.FirstOrDefault().Split('@')[1]);

                    break;
                case "gal":
                    href = String.Format("{0}Mobile/ViewContact.aspx?guid={1}&galuserId={2}", WebPath.VirtualAppPath, HttpUtility.UrlEncode(contact.Guid.ToLowerInvariant()), HttpUtility.UrlEncode(contact.Username));
                    if (!contact.EmailAddressList.FirstOrDefault().IsNullOrEmpty())
                        String.Format("{0}Mobile/Compose.aspx?user={1}&domain={2}&ownerId={3}", WebPath.VirtualAppPath, contact.EmailAddressList.FirstOrDefault().Split('@')[0], contact.EmailAddressList.FirstOrDefault().Split('@')[1], "global");
                    break;
                case "shared":
                    if (NavArgs.ownerUserName.HasValue())
                    {
                        href = String.Format("{0}Mobile/ViewContact.aspx?guid={1}&ownerId={2}", WebPath.VirtualAppPath, HttpUtility.UrlEncode(contact.Guid), HttpUtility.UrlEncode(NavArgs.ownerUserName));
                        if (!contact.EmailAddressList.FirstOrDefault().IsNullOrEmpty())
                            String.Format("{0}Mobile/Compose.aspx?user={1}&domain={2}&ownerId={3}", WebPath.VirtualAppPath, contact.EmailAddressList.FirstOrDefault().Split('@')[0], contact.EmailAddressList.FirstOrDefault().Split('@')[1], NavArgs.ownerUserName);
                    }
                    break;
            }

            var label = HttpUtility.HtmlEncode((!string.IsNullOrEmpty(contact.DisplayAs))  ?  contact.DisplayAs : contact.FullName);
            var company = (!string.IsNullOrEmpty(contact.Company)) ? contact.Company :  GlobalStrings.Company;

            nav.AppendFormat("<li data-role=\"fieldcontain\" data-line=\"true\" data-icon=\"false\">");
            nav.AppendFormat("<a style=\"padding-bottom:1px;\" href=\"{0}\">", href);
                nav.AppendFormat("<h3 class=\"ui-li-inline-header ui-li-text-truncate\">{0}</h3>", label);

                // Emails
                if(contact.EmailAddressList.Count > 0 )
                {
                    // A list that has entries, all of them empty, writes no email line at all; the
                    // italic caption appears only for an empty list.
                    foreach(var email in contact.EmailAddressList)
                    {
                        if(email.HasValue())
                            nav.AppendFormat("<p class=\"clear ui-li-subject\">{0}</p>", HttpUtility.HtmlEncode(email));
                    }
                }
                else
                    nav.AppendFormat("<p class=\"clear ui-li-subject\">{0}</p>", String.Format("<i>{0}</i>", GlobalStrings.EmailAddress));
                
                // A company equal to the fallback caption is written in italics without encoding;
                // any other value is encoded.
                nav.AppendFormat("<p class=\"clear ui-li-subject\">{0}</p>", (company.EqualsInvariant(GlobalStrings.Company)) ? String.Format("<i>{0}</i>",company): HttpUtility.HtmlEncode(company));
                
                // Work Phones
                if(contact.BusinessPhones.Count > 0)
                {
                    foreach(var workPhone in contact.BusinessPhones)
                    {
                        if(workPhone.HasValue())
                            nav.AppendFormat("<p class=\"clear ui-li-subject\">{0}</p>", HttpUtility.HtmlEncode(workPhone));
                    }
                }
                else
                    nav.AppendFormat("<p class=\"clear ui-li-subject\">{0}</p>", String.Format("<i>{0}</i>", GlobalStrings.WorkPhone));

                // Mobile Phones
                if(contact.MobilePhones.Count > 0)
                {
                    foreach(var mobilePhine in contact.MobilePhones)
                    {
                        if(mobilePhine.HasValue())
                            nav.AppendFormat("<p class=\"clear ui-li-subject\">{0}</p>", HttpUtility.HtmlEncode(mobilePhine));
                    }
                }
                else
                    nav.AppendFormat("<p class=\"clear ui-li-subject\">{0}</p>", String.Format("<i>{0}</i>", GlobalStrings.MobilePhone));

            nav.AppendFormat("</a>");
            nav.AppendFormat("</li>");
        }

        /// <summary>
        /// Writes one occurrence row. Only with Full access is the row wrapped in a link and the
        /// summary, location and availability shown; other access levels show just the time and a
        /// busy caption. For "shared" rows the link needs both an owner and Full access. Summary
        /// and location were already encoded in AddEventOccurrence, so they are written directly.
        /// </summary>
        private void AddEventNavItem(EventOccurrence appointment, string resource, ShareAccess access, StringBuilder nav)
        {
            String href = "";
            switch (resource.ToLowerInvariant())
            {
                case "user":
                    href = String.Format("{0}Mobile/ViewEvent.aspx?guid={1}&calID={2}", WebPath.VirtualAppPath, HttpUtility.UrlEncode(appointment.Uid.ToLowerInvariant()), HttpUtility.UrlEncode(NavArgs.calID));
                    break;
                case "shared":
                    if (NavArgs.ownerUserName.HasValue())
                    {
                        if (access == ShareAccess.Full)
                            href = String.Format("{0}Mobile/ViewEvent.aspx?guid={1}&ownerId={2}", WebPath.VirtualAppPath, HttpUtility.UrlEncode(appointment.Uid.ToLowerInvariant()), HttpUtility.UrlEncode(NavArgs.ownerUserName));
                    }
                    break;
            }
            nav.AppendFormat("<li data-role=\"fieldcontain\" data-line=\"true\" data-icon=\"false\">");
            if(access == ShareAccess.Full)
                nav.AppendFormat("<a style=\"padding-bottom:1px;\" href=\"{0}\">", href);
            
            String startTime = "", endTime = "", duration = "";
            // Timed events show start and end times, with the duration beside them.
            if (!appointment.IsAllDay)
            {
                
                startTime = appointment.Start.ToShortTimeString();
                endTime = appointment.End.ToShortTimeString();
                duration = ToReadableTimespan(appointment.DT);

                nav.AppendFormat("<p class=\"ui-li-aside ui-li-aside-width\"><b>{0}</b></p>", duration);
                nav.AppendFormat("<h3 class=\"ui-li-inline-header ui-li-text-truncate\">{0} - {1}</h3>", startTime, endTime);
            }
            else
            {
                // All-day events show a duration only when they last longer than a day: a 48-hour
                // event shows two days, and a 24-hour one shows none.
                if(appointment.DT.TotalHours > 24)
                {
                    duration = ToReadableTimespan(appointment.DT);
                    nav.AppendFormat("<p class=\"ui-li-aside ui-li-aside-width\"><b>{0}</b></p>", duration);
                }
                nav.AppendFormat("<h3 class=\"ui-li-inline-header ui-li-text-truncate\">{0}</h3>", GlobalStrings.AllDay);
            }
            String summary = appointment.Summary;
            String location = appointment.Location;
            String availability = appointment.Availability;

            if (access == ShareAccess.Full)
            {
                nav.AppendFormat("<p class=\"clear ui-li-subject\">{0}</p>", summary);
                nav.AppendFormat("<p class=\"clear ui-li-subject\">{0}</p>", location);
                nav.AppendFormat("<p class=\"clear ui-li-subject\">{0}</p>", availability);
            }
            else
                nav.AppendFormat("<p class=\"clear ui-li-subject\">{0}</p>", GlobalStrings.BusyTime);

            if (access == ShareAccess.Full)
                nav.AppendFormat("</a>");
            nav.AppendFormat("</li>");
        }

        /// <summary>
        /// Row writer for a raw calendar event, linking to Appointment.aspx. It encodes summary,
        /// attendees and location itself and uses italic captions when they are empty.
        /// </summary>
        private void AddEventNavItem(CalendarEvent appointment, string resource, StringBuilder nav)
        {
            String href = "";
            switch (resource.ToLowerInvariant())
            {
                case "user":
                    href = String.Format("{0}Mobile/Appointment.aspx?guid={1}", WebPath.VirtualAppPath, HttpUtility.UrlEncode(appointment.UID.ToLowerInvariant()));
                    break;
                case "shared":
                    if (NavArgs.ownerUserName.HasValue())
                        href = String.Format("{0}Mobile/Appointment.aspx?guid={1}&ownerId={2}", WebPath.VirtualAppPath, HttpUtility.UrlEncode(appointment.UID.ToLowerInvariant()), HttpUtility.UrlEncode(NavArgs.ownerUserName));
                    break;
            }

            String startTime = "", endTime = "";
            String duration = ToReadableTimespan(appointment.Duration);
            String summary = !appointment.Summary.IsNullOrEmpty() ? HttpUtility.HtmlEncode(appointment.Summary) : String.Format("<i>{0}</i>", GlobalStrings.Subject);
            // The attendee text drops the MAILTO prefix and colons and turns semicolons into
            // commas, so "MAILTO:one;MAILTO:two" becomes "one,two".
            String attendees = appointment.AttendeeCsv.Length > 0 ? HttpUtility.HtmlEncode(appointment.AttendeeCsv.Replace("MAILTO", "").Replace(":", "").Replace(";", ",")) : String.Format("<i>{0}</i>", GlobalStrings.Attendees);
            String location = !appointment.Location.IsNullOrEmpty() ? HttpUtility.HtmlEncode(appointment.Location) : String.Format("<i>{0}</i>", GlobalStrings.EventInput_Location);
            String busy = appointment.Busy.ToString();

            nav.AppendFormat("<li data-role=\"fieldcontain\" data-line=\"true\" data-icon=\"false\">");
            nav.AppendFormat("<a style=\"padding-bottom:1px;\" href=\"{0}\">", href);
            // Start and end are converted from UTC to the user's local time before the all-day
            // test.
            DateTime start = UserInformation.ConvertUtcToLocal(appointment.DateStart.Date);
            DateTime end = UserInformation.ConvertUtcToLocal(appointment.DateEnd.Date);
            if (!IsAllDayEvent(start, end))
            {
                startTime = start.ToShortTimeString();
                endTime = end.ToShortTimeString();
                nav.AppendFormat("<p class=\"ui-li-aside ui-li-aside-width\">{0}</p>", duration);
                nav.AppendFormat("<h3 class=\"ui-li-inline-header ui-li-text-truncate\">{0} - {1}</h3>", startTime, endTime);
            }
            else
                nav.AppendFormat("<h3 class=\"ui-li-inline-header ui-li-text-truncate\">{0}</h3>", GlobalStrings.AllDay);

            nav.AppendFormat("<p class=\"clear ui-li-subject\">{0}</p>", summary);
            nav.AppendFormat("<p class=\"clear ui-li-subject\">{0}</p>", attendees);
            nav.AppendFormat("<p class=\"clear ui-li-subject\">{0}</p>", location);
            nav.AppendFormat("<p class=\"clear ui-li-subject\">{0}</p>", busy);
            nav.AppendFormat("</a>");
            nav.AppendFormat("</li>");
        }

        /// <summary>
        /// Writes one note row linking to ViewNote.aspx, with ownerId when a shared owner is set.
        /// The row gets a color class for yellow, pink, green or blue; white and unrecognised
        /// colors get an empty class.
        /// </summary>
        private void AddNoteNavItem(NoteData note, StringBuilder nav)
        {
            String href = "";
            if (NavArgs.ownerUserName.HasValue())
                href = String.Format("{0}Mobile/ViewNote.aspx?noteId={1}&ownerId={2}", WebPath.VirtualAppPath, HttpUtility.UrlEncode(note.guid), HttpUtility.UrlEncode(NavArgs.ownerUserName));
            else
                href = String.Format("{0}Mobile/ViewNote.aspx?noteId={1}", WebPath.VirtualAppPath, HttpUtility.UrlEncode(note.guid));

            String color = "";
            switch (note.color.ToLowerInvariant())
            {
                case "yellow" : color = "ui-li-yellow";   break;
                case "pink"   : color = "ui-li-pink";     break;
                case "green"  : color = "ui-li-green";    break;
                case "blue"   : color = "ui-li-blue";     break;
                case "white"  : color = "";               break;
            }
            nav.AppendFormat("<li data-role=\"fieldcontain\" data-line=\"true\" data-icon=\"false\" class=\"{0}\">", color);
            nav.AppendFormat("<a style=\"padding-bottom:1px;\" href=\"{0}\">", href);
                // Capitalises the first letter for display when the color has more than one
                // character: "pink" becomes "Pink", and a one-letter value stays as it is.
                String displayColor = !string.IsNullOrEmpty(note.color) && note.color.Length > 1 ? char.ToUpper(note.color[0]) + note.color.Substring(1) : note.color;
                nav.AppendFormat("<p class=\"ui-li-aside ui-li-aside-width\"><b>{0}</b></p>", HttpUtility.HtmlEncode(displayColor));
                nav.AppendFormat("<h3 class=\"ui-li-inline-header ui-li-text-truncate\">{0}</h3>", HttpUtility.HtmlEncode(note.text));
                nav.AppendFormat("<p class=\"clear ui-li-subject\">{0}: {1}</p>", GlobalStrings.LastModified, note.LastModifiedUTC.ToString("MMMM dd, yyyy"));
            nav.AppendFormat("</a>");
            nav.AppendFormat("</li>");
        }

        /// <summary>
        /// Writes one task row linking to ViewTask.aspx, with ownerId when a shared owner is set.
        /// The row shows the summary, due time, status caption, percent complete and priority.
        /// </summary>
        private void AddTaskNavItem(EvbeDex.Standards.Calendaring.Todo todo, StringBuilder nav)
        {
            String href = "";
            if (NavArgs.ownerUserName.HasValue())
                href = String.Format("{0}Mobile/ViewTask.aspx?taskId={1}&ownerId={2}", WebPath.VirtualAppPath, HttpUtility.UrlEncode(todo.UID), HttpUtility.UrlEncode(NavArgs.ownerUserName));
            else
                href = String.Format("{0}Mobile/ViewTask.aspx?taskId={1}", WebPath.VirtualAppPath, HttpUtility.UrlEncode(todo.UID));

            String status = "";
            // Statuses outside the five mapped values are shown as "-".
            switch (todo.Status)
            {
                case EventStatus.Cancelled      : status = GlobalStrings.Canceled;     break;
                case EventStatus.Completed      : status = GlobalStrings.Completed;    break;
                case EventStatus.Confirmed      : status = GlobalStrings.Confirmed;    break;
                case EventStatus.InProgress      : status = GlobalStrings.InProcess;    break;
                case EventStatus.NotStarted    : status = GlobalStrings.NeedsAction;  break;
                default                         : status = "-";                        break;
            }

            // The bias is taken for the current moment and added to the due value's Date. The
            // result is formatted with a fixed month/day/year pattern whatever the culture.
            TimeSpan bias = UserInformation.GetUserTimeZoneBias(DateTime.UtcNow);
            nav.AppendFormat("<li data-role=\"fieldcontain\" data-line=\"true\" data-icon=\"false\">");
            nav.AppendFormat("<a style=\"padding-bottom:1px;\" href=\"{0}\">", href);
                nav.AppendFormat("<h3 class=\"ui-li-inline-header ui-li-text-truncate\">{0}</h3>", HttpUtility.HtmlEncode(todo.Summary));
                nav.AppendFormat("<p class=\"clear ui-li-subject\">{0}: {1}</h3>", GlobalStrings.Due, todo.Due.Date.Add(bias).ToString("M/d/yyyy h:mm tt"));
                nav.AppendFormat("<p class=\"clear ui-li-subject\">{0}: {1}</p>", GlobalStrings.Status, status);
                nav.AppendFormat("<p class=\"clear ui-li-subject\">{0}: {1}%</p>", GlobalStrings.EventInput_PercentComplete, todo.PercentComplete);
                nav.AppendFormat("<p class=\"clear ui-li-subject\">{0}: {1}</p>", GlobalStrings.Priority, todo.Priority);
            nav.AppendFormat("</a>");
            nav.AppendFormat("</li>");
        }

        /// <summary>
        /// Works out which month to show and remembers it. Starting from FocusedDate (or now, after
        /// a reset), it converts to the user's local time, walks back to day 1 of that month, adds
        /// calIndex months, stores the UTC form of that month start as the new FocusedDate, and
        /// returns the local month start. Example: a local value on the 15th with calIndex -1 steps
        /// back 14 days to the 1st, and AddMonths(-1) then gives the 1st of the previous month.
        /// </summary>
        private DateTime GetDateState()
        {
            DateTime state = FocusedDate;
            if (state == DateTime.MinValue)
                state = DateTime.UtcNow;

            DateTime localView = UserInformation.ConvertUtcToLocal(state);
            int monthRelative = NavArgs.calIndex.Value;
            // Steps back one day at a time until day 1. No month needs more than 30 steps, so the
            // cap of 32 never cuts a walk short.
            for (int i = 0; (i < 32 && localView.Day != 1); localView = localView.AddDays(-1), i++) ;
            localView = localView.AddMonths(monthRelative);
            // Storing the shifted month means the next request's calIndex applies to this month,
            // not to the original value. The time of day is kept; only the day changes.
            state = UserInformation.ConvertLocalToUtc(localView);
            FocusedDate = state;
            return localView;
        }

        /// <summary>
        /// Trims the string, then removes one outer pair of angle brackets when it is longer than
        /// two characters. "&lt;&gt;" and "&lt;a" come back trimmed but otherwise unchanged.
        /// </summary>
        private String StripAngleBrackets(String s)
        {
            s = s.Trim();
            if (s.StartsWith("<") && s.EndsWith(">") && s.Length > 2)
                s = s.Substring(1, s.Length - 2);
            return s;
        }

        /// <summary>
        /// Joins weeks, remaining days and hours with single spaces, leaving an empty slot for each
        /// zero part, and ignores minutes. Example: 10 days 3 hours gives 1, 3 and 3 followed by
        /// the week, day and hour captions; 45 minutes gives only spaces.
        /// </summary>
        private String ToReadableTimespan(TimeSpan dt)
        {
            String result = String.Format("{0} {1} {2}", (dt.Days / 7) > 0 ? String.Format("{0:0} {1}", dt.Days / 7, GlobalStrings.Weeks) : String.Empty,
                                                         (dt.Days % 7) > 0 ? String.Format("{0:0} {1}", dt.Days % 7, GlobalStrings.Days) : String.Empty,
                                                         (dt.Hours > 0) ? String.Format("{0:0} {1}", dt.Hours, GlobalStrings.Hours) : String.Empty);
            result = result.EndsWith(",") ? result.Substring(0, result.Length - 2) : result;
            return result;
        }

        /// <summary>
        /// Expands the user's calendar events into the occurrences that fall in focusDate's month.
        /// Events are fetched by the part of user before '@', and with fullAccess false, events
        /// whose class is not Public are skipped. Each event's dates are preloaded for a window
        /// from three years before today to seven years after; DatesInRange then returns the starts
        /// within the month, and each occurrence ends at its start plus the event's duration. The
        /// list is returned unsorted.
        /// </summary>
        private List<EventOccurrence> GetEventOccurrences(String user, DateTime focusDate, String calId, bool fullAccess = true)
        {
            List<EventOccurrence> events = new List<EventOccurrence>();

            DateTime current = new DateTime(focusDate.Year, focusDate.Month, focusDate.Day);

            DateTime monthStart = new DateTime(current.Year, current.Month, 1);
            // The month runs from the 1st at midnight to one tick before the next month's 1st. An
            // occurrence at the last instant of the month is included, and the next month's first
            // instant is not.
            DateTime monthEnd = monthStart.AddMonths(1).AddTicks(-1);

            // Preload window: today's UTC date minus three years, spanning ten years in all.
            DateTime preloadStart = DateTime.UtcNow.Date.AddYears(-3);
            DateTime preloadEnd = preloadStart.AddYears(10);

            // "default" is mapped to an empty id for the service call.
            if (calId.EqualsInvariant("default"))
                calId = string.Empty;

            foreach (VCalendar calendarItem in RemoteWrapper.GetCalendarEvents(Global.CurrentUser, Global.CurrentUser.Domain, user.Split('@')[0], calId).ParsedEvents)
            {
                foreach (CalendarEvent appointment in calendarItem.EventList)
                {
                    if (appointment.Class == ClassTypes.Public || fullAccess)
                    {
                        // The user's time zone index is fetched inside the loop, once per included
                        // event, and passed to both date calculations.
                        int localTz = UserCache.GetUsersMailSettings(Global.CurrentUser, Global.CurrentUser.EmailAddress).TimeZoneIndex;
                        appointment.PreloadDates(preloadStart, preloadEnd, calendarItem, localTz);
                        foreach (DateTime recurring in appointment.DatesInRange(monthStart, monthEnd, calendarItem, localTz))
                        {
                            DateTime[] dates = new DateTime[] { recurring, recurring.Add(appointment.Duration) };
                            TimeSpan dt = (dates[1] - dates[0]);
                            events.Add(AddEventOccurrence(appointment, dates, dt));
                        }
                    }
                }
            }
            return events;
        }

        /// <summary>
        /// Packs one occurrence. It encodes summary and location or substitutes italic captions,
        /// and maps Opaque to Busy and Transparent to Free, leaving availability empty for other
        /// values. It marks all-day through IsAllDayEvent and flags the occurrence as recurring
        /// when the RRule frequency is non-zero.
        /// </summary>
        private EventOccurrence AddEventOccurrence(CalendarEvent evt, DateTime[] results, TimeSpan dt)
        {
            bool isAllDay = IsAllDayEvent(results[0], results[1]);
            String summary = !evt.Summary.IsNullOrEmpty() ? HttpUtility.HtmlEncode(evt.Summary) : String.Format("<i>{0}</i>", GlobalStrings.Subject);
            String location = !evt.Location.IsNullOrEmpty() ? HttpUtility.HtmlEncode(evt.Location) : String.Format("<i>{0}</i>", GlobalStrings.EventInput_Location);
            String availability = "";
            switch (evt.Transparent)
            {
                case Transparencies.Opaque:      availability = GlobalStrings.Busy;   break;
                case Transparencies.Transparent: availability = GlobalStrings.Free; break;
            }
            
            return new EventOccurrence()
            {
                Start = results[0],
                End = results[1],
                DT = dt,
                Summary = summary,
                Location = location,
                Availability = availability,
                Uid = evt.UID,
                IsAllDay = isAllDay,
                IsRecurring = (uint)evt.RRule.Frequency > 0,
                Transparent = evt.Transparent,
            };
        }

        /// <summary>
        /// All-day means exactly 24 hours, or more than 24 hours with start and end at the same
        /// time of day. Midnight to the next midnight is all-day, and so is 09:00 to 09:00 two days
        /// later (48 hours); a 25-hour or a 23-hour span is not.
        /// </summary>
        private bool IsAllDayEvent(DateTime start, DateTime end)
        {
            double totalHours = (end - start).TotalHours;
            return totalHours == 24 || (totalHours > 24 && start.TimeOfDay == end.TimeOfDay);
        }

        /// <summary>
        /// Merges this request's query string into the session NavArgs. Each field is overwritten
        /// only when the request supplies a usable value, so anything absent keeps its value from
        /// earlier requests; for example, a SubFolders link without a name keeps the previous
        /// folderName.
        /// </summary>
        private void SetupNavigationValues()
        {
            if (NavigationLevel.HasValue())
                NavArgs.navigationLevel = NavigationLevel;
            // A StartIndex of -1 means absent or invalid, which keeps the stored offset.
            if (StartIndex >= 0)
                NavArgs.startIndex = StartIndex;
            // An absent calIndex parses to 0 and is written, so a link without it shows the
            // focused month; values below -1 are ignored.
            if (CalIndex >= -1)
                NavArgs.calIndex = CalIndex;
            // Request.QueryString has already decoded the value once. '+' is turned into %2b
            // before this second decode so a literal plus survives instead of becoming a space.
            if (FolderID.HasValue())
                NavArgs.folderId = System.Web.HttpUtility.UrlDecode(FolderID.Replace("+", "%2b"));
            if (FolderName.HasValue())
                NavArgs.folderName = System.Web.HttpUtility.UrlDecode(FolderName);
            if (SubID.HasValue())
                NavArgs.subId = SubID;
            if (OwnerUserName.HasValue())
                NavArgs.ownerUserName = OwnerUserName;
            if (PageTitle.HasValue())
                NavArgs.pageTitle = PageTitle;
            if (CalID.HasValue())
                NavArgs.calID = CalID;
        }
    }
}
