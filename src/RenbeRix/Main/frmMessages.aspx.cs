/*
 * Code-behind for a web page that lists the mail messages of one folder, or of a flagged,
 * task-linked or with-attachments view, in a paged grid, and runs menu, toolbar and drag-drop
 * actions on the checked rows. Each page instance keeps its state in a MessagesMetaData object in
 * session, under a key stored in a hidden field, and the public static methods take that key so
 * they work without a page instance. Grid data is paged straight from the server for a plain
 * folder; every other case searches once and keeps the full result list in UserCache under
 * SearchCacheKey, with a session copy as a fallback. Actions turn checked row ids of the form
 * "folder*owner*uid" into per-folder groups, call RemoteWrapper, then patch or trim the cached
 * list and regenerate the grid. Most changing actions need Full sharing access.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Linq.Expressions;
using System.Web;
using System.Web.Caching;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using ZallaLio.Config.ContentFilters;
using ZallaLio.Config.Exceptions;
using ZallaLio.Config.Messages;
using ZallaLio.Config.Searching;
using ZallaLio.RemoteInterface;
using ZallaLio.RemoteInterface.DataClasses;
using ZallaLio.RemoteInterface.Sharing;
using EvbeDex.Common;
using EvbeDex.Common.ExtensionMethods;
using EvbeDex.Common.Utilities;
using EvbeDex.Common.Text;
using EvbeDex.HyperControls;
using EvbeDex.MasterPages.V5;
using EvbeDex.Web;
using EvbeDex.Web.WebControls;
using RenbeRix.HelperClasses;
using RenbeRix.HelperClasses.Messages;
using RenbeRix.HelperClasses.Misc;
using RenbeRix.HelperClasses.Users;
using RenbeRix.Services;
using RenbeRix.UserControls;
using MenuItem = EvbeDex.Web.WebControls.MenuItem;
using MenuClickedEventArgs = EvbeDex.Web.WebControls.MenuClickedEventArgs;
using ContentFilterType2 = ZallaLio.Config.ContentFilters.ContentFilterType2;
using ContentFilterFieldType2 = ZallaLio.Config.ContentFilters.ContentFilterFieldType2;
using ContentFilterGroupMatchType = ZallaLio.Config.ContentFilters.ContentFilterGroupMatchType;
using FolderInfo = EvbeDex.ZallaLio.MailStore.FolderInfo;

namespace RenbeRix.Main
{
    public class frmMessages : CustomPage
    {
        /// <summary>
        /// Per-request cache for TranslatedFolderName; an empty value means it has not been
        /// computed yet.
        /// </summary>
        private string _translatedFolderName;
        /// <summary>
        /// Filled lazily by the UserSettings property the first time it is read in a request.
        /// </summary>
        private UserMailSettingsData _userSettings;
        /// <summary>
        /// The three counters start at -1 and are filled only by SetTitle through
        /// GetDisplayMessageCounts. SetTitle returns before that call for list-only shared access
        /// and the special views, so the public count properties then still return -1.
        /// </summary>
        private int deleteCount = -1;
        private int totalCount = -1;
        private int unreadCount = -1;

        /// <summary>
        /// Controls bound from the markup. The menu items' Value strings are what
        /// menuMessages_Clicked switches on, after upper-casing them.
        /// </summary>
        protected UpdatePanel UpdatePanel2;
        protected MenuBar menuMessages;
        protected MenuItem btnNewMessage;
        protected MenuItem btnOpen;
        protected MenuItem menuActions;
        protected MenuItem menuMark;
        protected MenuItem menuMarkRead;
        protected MenuItem menuMarkUnread;
        protected MenuItem menuMarkFlagged;
        protected MenuItem menuMarkNotFlagged;
        protected MenuItem menuMarkSpam;
        protected MenuItem menuMarkNotSpam;
        protected MenuItem menuMove;
        protected MenuItem menuForward;
        protected MenuItem menuBlockSender;
        protected MenuItem menuUnblockSender;
        protected MenuItem menuDeleteActions;
        protected MenuItem menuDelete;
        protected MenuItem menuUndelete;
        protected MenuItem menuPurge;
        protected MenuItem menuDeleteAll;
        protected MenuItem menuViewActions;
        protected MenuItem menuRefresh;
        protected MenuItem menuFilter;
        protected MenuItem menuFilterRead;
        protected MenuItem menuFilterReplied;
        protected MenuItem menuFilterForwarded;
        protected MenuItem menuSeparator;
        protected MenuItem menuClear;
        protected MenuItem btnRefresh;
        protected MenuItem btnDelete;
        protected MenuContext contextMenuMessages;
        protected HtmlAnchor altSearchLoc;
        protected Literal ShareLiteral;
        protected UpdatePanel UpdatePanel1;
        /// <summary>
        /// The grid is reassigned from GenerateGrid after most actions; GenerateGrid returns the
        /// same instance it was given, rebuilt and rebound.
        /// </summary>
        protected SuperHyperGrid HyperGrid1;
        protected LinkButton lnkToggleFlag;
        protected HiddenField hfToggleFlagGuid;
        protected LinkButton lnkMoveFolder;
        protected HiddenField hfSelectedFolder;
        /// <summary>
        /// Holds the per-page key that sessionKey returns and that every MessagesMetaData lookup
        /// uses.
        /// </summary>
        protected HiddenField SessionKey;
        protected LinkButton btnDoFilter;
        protected SearchBar searchBar;

        /// <summary>
        /// Wires events, adjusts the search bar placement and builds the filter sub-menus before
        /// the page loads.
        /// </summary>
        protected override void OnInit(EventArgs e)
        {
            // Handlers are attached during init so the postback events raised later in the
            // lifecycle reach them. GetUidsFunc lets the grid turn a start and end row, or a
            // select-all, into row ids through GetUIDsFromSelection.
            Load += frmMessages_Load;
            HyperGrid1.DragDropped += HyperGrid1_DragDropped;
            HyperGrid1.SortChanged += HyperGrid1_SortChanged;
            HyperGrid1.GetUidsFunc = GetUIDsFromSelection;
            btnDoFilter.Click += BtnDoFilterOnClick;
            lnkToggleFlag.Click += lnkToggleFlag_Click;
            lnkMoveFolder.Click += lnkMoveFolder_Click;
            btnRefresh.Click += btnRefresh_Click;
            btnDelete.Click += btnDelete_Click;
            menuMessages.Clicked += menuMessages_Clicked;
            // The search bar's search event and the filter button share one handler, which reads
            // the search bar's text box either way.
            searchBar.DoSearch += BtnDoFilterOnClick;
            searchBar.ClearSearch += btnClear_Click;

            // UserSettings is null when there is no signed-in user. In that case, and when preview
            // is on, btnOpen keeps the visibility set in the markup.
            if (UserSettings != null)
            {
                if (!UserSettings.PreviewUsePreview)
                {
                    btnOpen.Visible = true;
                }
            }
            base.OnInit(e);

            try
            {
                // This condition is the negation of the one CreateColumns uses for its
                // right-preview layout. When preview is off or below the list, the filter bar is
                // hidden and the search bar is placed in altSearchLoc. The async trigger lets
                // search bar postbacks refresh UpdatePanel1. Any exception here, including
                // unreadable settings, is swallowed so the page still renders.
                UserMailSettingsData settings = UserCache.GetUsersMailSettings(Global.CurrentUser, Global.CurrentUser.EmailAddress);
                if (!settings.PreviewUsePreview || !settings.PreviewOnRight)
                {
                    ((InnerSplit)Master).HideFilterBar();
                    var parent = searchBar.Parent;
                    parent.Controls.Remove(parent);
                    altSearchLoc.Parent.Controls.Add(searchBar);
                }
                UpdatePanel1.Triggers.Add(new AsyncPostBackTrigger { ControlID = searchBar.UniqueID });
            }
            catch
            {

            }
            // The filter sub-items are rebuilt on every request. On the first request reset is
            // forced to true inside SetupFilterMenu.
            SetupFilterMenu(false);
        }

        /// <summary>
        /// Sets up the session metadata on a first request, then the menus, the context menu and,
        /// on a first request only, the grid and the title.
        /// </summary>
        private void frmMessages_Load(object sender, EventArgs e)
        {
            ((InnerSplit)Master).RegisterSuperHyperGridService();
            // Move runs a client-side script instead of posting back the menu item itself.
            menuMove.ClientSideCommand = "SpawnMoveModal();";

            // The view state is rebuilt on the first request, or when the session has no metadata.
            // Postbacks keep the existing MMD.
            if (!IsPostBack || MMD.CurrentUser == null)
            {
                // Clearing the session copy stops a new list from resolving selections against
                // results left by an earlier list in the same session.
                SessionCachedMessageList = null;
                MMD.FilterRead = FilterOption.All;
                MMD.FilterReplied = FilterOption.All;
                MMD.SkinPath = SkinPath;
                MMD.CurrentUser = Global.CurrentUser;

                MMD.Culture = CultureInfo.CurrentCulture;

                MMD.ResourceOwnerName = WebHelper.Current.ResourceOwnerUsername;
                // The owner address is built from the resource owner's username and the signed-in
                // user's domain, so the owner is always looked up in the user's own domain.
                MMD.ResourceOwnerEmail = MMD.ResourceOwnerName + "@" +
                                         MMD.CurrentUser.Domain;

                // The folder comes from the "folder" query value and defaults to Inbox when that
                // value is absent.
                MMD.Folder = RemoteWrapper.GetFolder(Global.CurrentUser, MMD.ResourceOwnerEmail, Request["folder"] ?? "Inbox");
                // Sorting starts from the user's saved settings; HyperGrid1_SortChanged changes it
                // for later requests.
                MMD.SortString = UserSettings.SortBy;
                MMD.SortAscending = !UserSettings.SortDescending;
                // Each page instance gets its own search cache key, so two open lists do not share
                // results.
                MMD.SearchCacheKey = Guid.NewGuid().ToString("n");

                // The view flags are tested in order, so if the query sets several, flagged wins
                // over tasks and tasks wins over attachments. The special views clear
                // FolderToSearch, which makes SearchMessages search every folder except drafts.
                if (IsFlaggedView)
                {
                    MMD.ShowFlaggedItemsOnly = true;
                    MMD.SearchQuery.Query = string.Empty;
                    MMD.SearchQuery.FolderToSearch = string.Empty;
                    MMD.SearchQuery.SearchFlags[EmailSearchMessageFlags.Flagged] = true;

                }
                else if (IsLinkedToTasksView)
                {
                    MMD.ShowLinkedToTaskItemsOnly = true;
                    MMD.SearchQuery.MessageIDs.Clear();
                    // The list is cleared first so the ids are not added twice when the metadata
                    // is rebuilt.
                    MMD.SearchQuery.MessageIDs.AddRange(GetMessageIDsForTasks());
                    MMD.SearchQuery.Query = string.Empty;
                    MMD.SearchQuery.FolderToSearch = string.Empty;
                }
                else if (IsAttachmentsView)
                {
                    MMD.SearchQuery.FolderToSearch = string.Empty;
                    MMD.SearchQuery.WithAttachmentsOnly = true;
                    MMD.ShowAttachmentsOnly = true;
                }
                else
                {
                    // A non-empty FolderToSearch makes SearchMessages search only the viewed
                    // folder, using the owner's mailbox.
                    MMD.SearchQuery.FolderToSearch = MMD.Folder.Name.ToLowerInvariant();
                }

                // Real-time updates are tied to the folder only when viewing your own plain
                // folder. Special and shared views clear the key.
                if (!(IsFlaggedView || IsLinkedToTasksView || IsAttachmentsView) && MMD.CurrentUser.EmailAddress.EqualsInvariant(MMD.ResourceOwnerEmail))
                    ScriptManager.RegisterStartupScript(Page, GetType(), "RealtimeUpdateKey",
                        "if (parent.SetRealTimeUpdateKey) parent.SetRealTimeUpdateKey(\"" + MMD.Folder.Name.SanitizeForScript() + "\");\r\n", true);
                else
                    ScriptManager.RegisterStartupScript(Page, GetType(), "RealtimeUpdateKey",
                    "if (parent.SetRealTimeUpdateKey) parent.SetRealTimeUpdateKey('');\r\n", true);
            }

            // The new-message button opens the compose page through the client script
            // GetNewMessageUrl builds.
            btnNewMessage.ClientSideCommand = GetNewMessageUrl();
            HyperGrid1.DragDropEnabled = true;
            HyperGrid1.UseAutoFocus = true;
            // The remaining grid flags are set on every request, before the sharing check can stop
            // the load.
            ShowGridFooter = true;
            // If the access check fails, the menus, context menu and grid are not set up for this
            // request.
            if (!CheckSharing())
                return;
            SetupMenu();

            //Must do this after setting up the menus
            contextMenuMessages.CreateContext(HyperGrid1, menuMessages_Clicked, menuMessages);

            // For enabling Sorting and Grouping
            if (!IsPostBack)
            {
                // The auto-mark setting is copied into the metadata so GenerateGrid can apply it
                // without reading settings again.
                MMD.AutoMarkAsRead = UserSettings.PreviewAutoMarkAsRead;
                // The grid sort string joins the field and direction. For example, SortString
                // "Subject" ascending gives "Subject asc", which HyperGrid1_SortChanged splits
                // back on the space.
                HyperGrid1.SortString = MMD.SortString + (MMD.SortAscending ? " asc" : " desc");
                // First data bind of this page, which either pages the folder from the server or
                // runs and caches a search.
                HyperGrid1 = GenerateGrid(HyperGrid1, false, sessionKey);

                // Search results already cached under this key are copied into the session list,
                // where GetUIDsFromSelection can fall back to them.
                object searchResults = UserCache.cache[MMD.SearchCacheKey];
                if (searchResults != null)
                {
                    SessionCachedMessageList = (List<ExpandedMessageInfo>)searchResults;
                }

                // With no rowNumber, auto-select follows the preview setting. With one, that row
                // index is selected and auto-select is forced on.
                if (Request.QueryString["rowNumber"] == null)
                {
                    HyperGrid1.UseAutoSelect = UserSettings.PreviewAutoPreview;
                }
                else
                {
                    var autoFocusRow = 0;
                    // An unparsable rowNumber leaves the selection at row 0.
                    int.TryParse(Request.QueryString["rowNumber"], out autoFocusRow);
                    HyperGrid1.UseAutoSelect = true;
                    HyperGrid1.SelectedIndex = autoFocusRow;
                }

                SetTitle();
            }
            // The grid's Delete key runs the same client script as the delete button.
            HyperGrid1.DeleteKeyCallback = btnDelete.GetDeleteScriptName();
        }

        /// <summary>
        /// A single session slot, "CachedMessageList", is shared by every message list open in the
        /// session, unlike SearchCacheKey, which is unique to each page.
        /// </summary>
        private List<ExpandedMessageInfo> SessionCachedMessageList
        {
            get
            {
                // The getter never returns null. A missing entry is replaced by an empty list, so
                // a null assignment only clears the value.
                if (Session["CachedMessageList"] == null)
                    Session["CachedMessageList"] = new List<ExpandedMessageInfo>();
                return (List<ExpandedMessageInfo>)Session["CachedMessageList"];
            }
            set
            {
                Session["CachedMessageList"] = value;
            }
        }

        /// <summary>
        /// SetTitle runs again here, after the postback event handlers, so titles and counters show
        /// the result of the action just taken.
        /// </summary>
        protected override void OnPreRender(EventArgs e)
        {
            base.OnPreRender(e);
            SetTitle();
        }

        /// <summary>
        /// Converts a grid selection into row ids. With a cached list the range follows the cached
        /// list's order. Otherwise the server resolves the range by UID under the current sort.
        /// </summary>
        public List<string> GetUIDsFromSelection(string start, string end, bool all)
        {
            var list = new List<string>();
            object searchResults = UserCache.cache[MMD.SearchCacheKey];
            // The session copy is used only when the cache entry has expired and the copy is not
            // empty.
            if (searchResults == null && SessionCachedMessageList != null && SessionCachedMessageList.Count > 0)
            {
                searchResults = SessionCachedMessageList;
            }
            if (searchResults != null)
            {
                var cachedMessages = (List<ExpandedMessageInfo>)searchResults;
                // With all set, every cached Guid is returned and start and end are ignored.
                if (all)
                {
                    list.AddRange(cachedMessages.Select(mess => mess.Guid));
                    return list;
                }

                // Walk example: cached Guids A, B, C, D with start B and end C give [B, C]. If end
                // comes before start in the list, the loop breaks at end before anything is added,
                // and the result is empty.
                var inRange = false;
                foreach (ExpandedMessageInfo item in cachedMessages)
                {
                    if (item.Guid == start)
                    {
                        inRange = true;
                    }

                    if (inRange)
                    {
                        list.Add(item.Guid);
                    }

                    // The end row is included before the loop stops. When start and end are the
                    // same item, exactly that one Guid is returned.
                    if (item.Guid != end) continue;
                    inRange = false;
                    break;
                }

                // If the start row was found but the end row never was, the range is unmatched and
                // an empty list is returned, so a partial range is never acted on.
                if (inRange && list.Count > 0)
                {
                    list.Clear();
                }

                return list;
            }

            // With no cached list, rows are resolved by UID on the server. Each row id has the
            // form "folder*owner*uid", so part [2] is the UID. If start or end is missing, both
            // UIDs stay 0.
            uint startUid = 0, endUid = 0;

            if (start.HasValue() && end.HasValue())
            {
                // An id with fewer than three parts, or a non-numeric third part, throws here,
                // because Split and Parse are not guarded.
                startUid = uint.Parse(start.Split('*')[2]);
                endUid = uint.Parse(end.Split('*')[2]);
            }

            // The server picks the UIDs between the two bounds under the page's sort type and
            // direction, or every UID when all is set.
            var uids = RemoteWrapper.GetMessageUIDs(MMD.CurrentUser, MMD.ResourceOwnerEmail, MMD.Folder.Name, startUid, endUid, all, MMD.SortType, MMD.SortAscending);
            // These ids rebuild the "folder*owner*uid" format that GetSelectedMessages splits on
            // '*' and expects to have exactly three parts.
            list.AddRange(uids.Select(id => MMD.Folder.Name + "*" + MMD.ResourceOwnerName + "*" + id));

            return list;
        }

        /// <summary>
        /// Adjusts menu commands and visibility for the current folder and sharing access.
        /// </summary>
        private void SetupMenu()
        {
            // The format puts the callback name in {0}, the confirm text resource in {1} and the
            // third argument in {2}. For delete all this yields
            // "parent.ShowConfirmWindow('@DeleteConfirm',0,'DeleteAllMessages',DoDeleteAll);".
            menuDeleteAll.ClientSideCommand = string.Format("parent.ShowConfirmWindow('{1}',0,'{2}',{0});", "DoDeleteAll", "@DeleteConfirm", "DeleteAllMessages");
            menuPurge.ClientSideCommand = string.Format("parent.ShowConfirmWindow('{1}',0,'{2}',{0});", "DoPurgeAll", "@PurgeConfirm", "DeleteAllMessages");
            // In drafts, the spam, not-spam and unflag items are hidden. The folder name is
            // compared case-insensitively.
            if (string.Compare(MMD.Folder.Name, "drafts", true, CultureInfo.InvariantCulture) == 0)
            {
                menuMarkSpam.Visible = false;
                menuMarkNotSpam.Visible = false;
                menuMarkNotFlagged.Visible = false;
            }
            // Both delete menu entries run the same client script as the delete button, so all
            // delete paths share one confirmation flow.
            menuDeleteActions.ClientSideCommand = btnDelete.GetDeleteScript();
            menuDelete.ClientSideCommand = btnDelete.GetDeleteScript();

            // Below Full access, marking and delete actions are hidden, and move works as a copy.
            if (MMD.SharingAccess < ShareAccess.Full)
            {
                menuMark.Visible = false;
                menuDeleteActions.Visible = false;
                menuMove.ResourceID = "@Copy";
            }
        }

        /// <summary>
        /// Sets the page title, the master page's secondary title and the client counters, with
        /// early returns for views that show a fixed title.
        /// </summary>
        private void SetTitle()
        {
            // List-only shared access shows just the folder name, so no counts are fetched.
            if (MMD.IsShared && MMD.SharingAccess == ShareAccess.List)
            {
                Title = MMD.Folder.TranslatedName.SanitizeForHtml();
                return;
            }
            if (MMD.ShowFlaggedItemsOnly)
            {
                Title = GlobalStrings.FollowUps;
                return;
            }
            if (MMD.ShowLinkedToTaskItemsOnly)
            {
                Title = GlobalStrings.LinkedToTasks;
                return;
            }
            if (MMD.ShowAttachmentsOnly)
            {
                Title = GlobalStrings.AllAttachmentsTitle;
                return;
            }

            // Counts come from the cached search list when one exists, otherwise from the server's
            // folder info.
            GetDisplayMessageCounts(sessionKey, out totalCount, out unreadCount, out deleteCount);

            // Example: a folder shown as "Inbox" with 1234 unread gives "Inbox (1,234) - "
            // followed by the domain and welcome title, with group separators from the current
            // culture. With no unread mail the count is left out, and without a domain only the
            // welcome title follows.
            string title = string.Format("{0} - {1}", unreadCount > 0 ? TranslatedFolderName + " (" + unreadCount.ToString("N0") + ")" : TranslatedFolderName, string.Format("{0}", !string.IsNullOrEmpty(DomainName) ? MMD.CurrentUser.Domain + " - " + GlobalStrings.AdminWelcomeTitle : GlobalStrings.AdminWelcomeTitle));

            string messageCounterTitle = ResourceStringHelper.FormatItemCounter(
                totalCount,
                GlobalStrings.MessageCounterFormatterSingular,
                GlobalStrings.MessageCounterFormatterPlural);

            string counterTitle;

            // if they are searching the count will get thrown off, because the count is for all messages
            if (!MMD.SearchQuery.Query.HasValue())
                counterTitle = ResourceStringHelper.FormatMessageCounters(totalCount, deleteCount, unreadCount);
            else
            {
                // During a text search the counters are zeroed, so the client variables and the
                // title carry only the result count.
                unreadCount = 0;
                deleteCount = 0;
                counterTitle = messageCounterTitle;
            }

            // The folder name is HTML-encoded before it goes into the script argument.
            var escapedTranslatedFolderName = HttpUtility.HtmlEncode(TranslatedFolderName);
            // Backslashes are doubled because the name is placed inside a single-quoted script
            // string.
            escapedTranslatedFolderName = escapedTranslatedFolderName.Replace("\\", "\\\\");

            var escapedTitle = title.SanitizeForScript();
            // These assignments update client-side counter variables before UpdateTitles runs.
            string newMessage = string.Format("newMessages = {0}; totalMessages = {1}; deletedMessages = {2};", unreadCount, totalCount, deleteCount);
            string args = string.Format("UpdateTitles('{0}', '{1}', '{2}', '{3}');", escapedTranslatedFolderName, counterTitle, escapedTitle, DomainName);
            // Only on postback are the counters and all four UpdateTitles arguments pushed to the
            // client, and TopTitle is set.
            if (IsPostBack)
            {
                TopTitle = escapedTitle;
                ScriptManager.RegisterStartupScript(Page, Page.GetType(), "UpdateTitleScript", string.Format("{0}\r\n{1}", newMessage, args), true);
            }
            Title = TranslatedFolderName;
            ((InnerSplit)Master).SetSecondaryTitle(GetLabelText(sessionKey));
            // The SetTopTitle script runs on every request with empty folder and counter
            // arguments, so it updates only the top title and the domain.
            ScriptManager.RegisterStartupScript(Page, Page.GetType(), "SetTopTitle", string.Format("UpdateTitles('{0}', '{1}', '{2}', '{3}');", "", "", escapedTitle, DomainName), true);
        }

        /// <summary>
        /// Runs the sharing access check for the viewed folder and fills the sharing fields of the
        /// metadata; returns false when access is refused.
        /// </summary>
        private bool CheckSharing()
        {
            try
            {
                // The raw query value is passed on as it is, so it is null when the page was
                // opened without a folder.
                var sharedFolder = Request.QueryString["folder"];

                // VerifyAccess throws when access is denied. In that case the page is treated as
                // shared with no access, and the caller stops loading.
                WebHelper.Current.VerifyAccess(SharingItem.Folder, sharedFolder, out MMD.IsShared,
                    out MMD.SharingAccess);
                ShowShareInfo = MMD.IsShared;
                if (MMD.IsShared)
                {
                    // The access label is looked up as "@Sharing_" plus the enum name, for example
                    // "@Sharing_Full" for ShareAccess.Full.
                    ShareLiteral.Text = string.Format(GlobalStrings.SharedResource, MMD.ResourceOwnerName,
                        ResourceManager.GetGlobalResourceString("@Sharing_" + MMD.SharingAccess));
                }
                return true;
            }
            catch (Exception ex)
            {
                // On failure the share literal shows the no-access text, the page counts as shared
                // and the exception message goes to ResultFailure.
                ShareLiteral.Text = GlobalStrings.NoAccess;
                ShowShareInfo = true;
                MMD.IsShared = true;
                ResultFailure = ex.Message;
                return false;
            }
        }

        /// <summary>
        /// Builds the Read, Replied and Forwarded filter sub-menus; only a reset changes which
        /// items are checked.
        /// </summary>
        private void SetupFilterMenu(bool reset)
        {
            // The first request always resets the checks, so "All" starts checked in every filter
            // group.
            reset |= (!IsPostBack);

            // Read uses the Read and Unread labels, while the other groups use Yes and No. Item
            // values such as "*FilterRead_yes" upper-case to "*FILTERREAD_YES", which
            // menuMessages_Clicked matches.
            AddSubItemForRead(menuFilterRead, "FilterRead", reset);
            AddSubItem(menuFilterReplied, "FilterReplied", reset);
            AddSubItem(menuFilterForwarded, "FilterForwarded", reset);
        }

        /// <summary>
        /// Clears the menu and adds three checkable items in one check group, with ids made from
        /// the group plus "All", "Yes" and "No". On reset, All is checked and the other two are
        /// unchecked; otherwise Checked is left untouched.
        /// </summary>
        private void AddSubItemForRead(MenuItem menu, string checkgroup, bool reset)
        {
            menu.Items.Clear();

            menu.Items.Add(new MenuItem
            {
                ResourceID = "@All",
                ID = checkgroup + "All",
                Checkable = true,
                Checkgroup = checkgroup,
                Value = "*" + checkgroup + "_all"
            });
            if (reset)
                menu.Items[menu.Items.Count - 1].Checked = true;

            menu.Items.Add(new MenuItem
            {
                ResourceID = "@Read",
                ID = checkgroup + "Yes",
                Checkable = true,
                Checkgroup = checkgroup,
                Value = "*" + checkgroup + "_yes"
            });
            if (reset)
                menu.Items[menu.Items.Count - 1].Checked = false;

            menu.Items.Add(new MenuItem
            {
                ResourceID = "@Unread",
                ID = checkgroup + "No",
                Checkable = true,
                Checkgroup = checkgroup,
                Value = "*" + checkgroup + "_no"
            });
            if (reset)
                menu.Items[menu.Items.Count - 1].Checked = false;

        }

        /// <summary>
        /// Same layout as AddSubItemForRead, but labelled All, Yes and No.
        /// </summary>
        private void AddSubItem(MenuItem menu, string checkgroup, bool reset)
        {
            menu.Items.Clear();

            menu.Items.Add(new MenuItem
            {
                ResourceID = "@All",
                ID = checkgroup + "All",
                Checkable = true,
                Checkgroup = checkgroup,
                Value = "*" + checkgroup + "_all"
            });
            if (reset)
                menu.Items[menu.Items.Count - 1].Checked = true;

            menu.Items.Add(new MenuItem
            {
                ResourceID = "@Yes",
                ID = checkgroup + "Yes",
                Checkable = true,
                Checkgroup = checkgroup,
                Value = "*" + checkgroup + "_yes"
            });
            if (reset)
                menu.Items[menu.Items.Count - 1].Checked = false;

            menu.Items.Add(new MenuItem
            {
                ResourceID = "@No",
                ID = checkgroup + "No",
                Checkable = true,
                Checkgroup = checkgroup,
                Value = "*" + checkgroup + "_no"
            });
            if (reset)
                menu.Items[menu.Items.Count - 1].Checked = false;

        }

        /// <summary>
        /// Collects the distinct, non-empty message ids attached to the resource owner's tasks.
        /// Null task data or null events give an empty array, which GetGridDataSource treats as an
        /// empty tasks view.
        /// </summary>
        private string[] GetMessageIDsForTasks()
        {
            var taskData = RemoteWrapper.GetTasks(Global.CurrentUser, Global.CurrentUser.Domain,
                WebHelper.Current.ResourceOwnerUsername, "");

            if (taskData != null && taskData.Events != null)
            {
                return (from p in taskData.Events where p.AttachedMessageID.HasValue() select p.AttachedMessageID)
                    .Distinct()
                    .ToArray();
            }
            return new string[0];
        }

        /// <summary>
        /// Builds the attachment text shown in the grid's AttachmentString column and used when
        /// sorting by it.
        /// </summary>
        private static string GetAttachmentString(MessageInfo messageInfo)
        {
            if (messageInfo.AttachmentCount > 1)
            {
                // For example, three attachments give "[3 " followed by the localized attachments
                // word and "]".
                return string.Format("[{0} {1}]", messageInfo.AttachmentCount, GlobalStrings.Attachments);
            }
            // Exactly one attachment shows its name, two or more show a count, and none gives an
            // empty string.
            return (messageInfo.AttachmentCount >= 1) ? messageInfo.AttachmentName : string.Empty;
        }

        //Selected Messages are grouped by folder and user
        private MessageList[] GetSelectedMessages(List<string> list)
        {
            // The "@domain" suffix is added to each owner username to form the full owner address
            // used in remote calls.
            string domainName = "@" + MMD.CurrentUser.Domain;
            var ml = new Dictionary<string, MessageList>();
            foreach (string tmp in list)
            {
                string[] parts = tmp.Split('*');

                // Ids without exactly three '*' separated parts are skipped. A folder name that
                // contains '*' therefore yields an unusable id and is dropped.
                if (parts.Length != 3) continue;

                string folderName = parts[0];

                // A row is accepted only if it belongs to the signed-in user, or to the shared
                // resource owner and the folder being viewed. Rows for any other owner or folder
                // are silently ignored.
                if (!parts[1].EqualsInvariant(MMD.CurrentUser.UserName) &&
                    !(parts[1].EqualsInvariant(MMD.ResourceOwnerName) && folderName.EqualsInvariant(MMD.Folder.Name)))
                {
                    continue;
                }

                // userName is the owner's full address, which MessageList.owner keeps and every
                // remote call receives.
                string userName = parts[1] + domainName;
                string foldAndOwner = folderName + "*" + parts[1];

                uint uid;

                if (!uint.TryParse(parts[2], out uid))
                {
                    //This is a problem as the user will not always be notified of errors
                    continue;
                }

                // Selections are grouped per folder and owner, so each remote call covers one
                // mailbox folder. For example, "Inbox*bob*5" and "Inbox*bob*9" become one
                // MessageList holding UIDs 5 and 9.
                if (!ml.ContainsKey(foldAndOwner))
                {
                    ml[foldAndOwner] = new MessageList(folderName, userName);
                }
                ml[foldAndOwner].selected.Add(uid);
            }

            // The groups are copied out as an array, one MessageList per folder and owner pair.
            var messages = new MessageList[ml.Count];
            ml.Values.CopyTo(messages, 0);
            return messages;
        }

        /// <summary>
        /// Static, so it needs only the session key. It fills total, unread and deleted counts,
        /// preferring the cached search list over a server call.
        /// </summary>
        public static void GetDisplayMessageCounts(string sessionKey, out int totalCount, out int unreadCount, out int deletedCount)
        {
            // A totalCount of -1 marks the cache as unusable, and folder info from the server is
            // used instead.
            totalCount = -1;
            unreadCount = 0;
            deletedCount = 0;
            MessagesMetaData mmd = GetMessagesMetaData(sessionKey);

            object messageCache = UserCache.cache.Get(mmd.SearchCacheKey);
            //use cache
            if (messageCache != null)
            {
                try
                {
                    var messages = (List<ExpandedMessageInfo>)messageCache;

                    // An empty cached list gives a total of 0, not -1, so the server is not
                    // consulted in that case.
                    totalCount = messages.Count;
                    unreadCount = messages.Count(m => m.IsNew);
                    deletedCount = messages.Count(m => m.IsDeleted);
                }
                catch
                {
                    //Invalid cache
                }
            }

            // Reached when nothing was cached or the cached value was not a message list.
            if (totalCount == -1)
            {
                FolderInfo fi = RemoteWrapper.GetFolderInfo(mmd.CurrentUser, mmd.ResourceOwnerEmail, mmd.Folder.Name);
                totalCount = fi.TotalMessages;
                unreadCount = fi.UnreadCount;
                deletedCount = fi.DeletedMessages;
            }
        }

        /// <summary>
        /// Builds the master page's secondary title. Folder info is always fetched from the server,
        /// even when a cached list supplies the message number.
        /// </summary>
        public static string GetLabelText(string sessionKey)
        {
            MessagesMetaData mmd = GetMessagesMetaData(sessionKey);
            FolderInfo folderInfo = RemoteWrapper.GetFolderInfo(mmd.CurrentUser, mmd.ResourceOwnerEmail, mmd.Folder.Name);

            string counterTitle;
            bool noMailboxViewing = !mmd.SearchQuery.Query.HasValue();

            // The number is the cached result count when a search list exists, otherwise the
            // folder total from the server.
            int numberOfMessages = UserCache.cache.Get(mmd.SearchCacheKey) != null
                ? ((List<ExpandedMessageInfo>)UserCache.cache[mmd.SearchCacheKey]).Count
                : folderInfo.TotalMessages;

            string messageCounterTitle = ResourceStringHelper.FormatItemCounter(
                numberOfMessages,
                GlobalStrings.MessageCounterFormatterSingular,
                GlobalStrings.MessageCounterFormatterPlural);

            // Special views and text searches show only an item count. A plain folder view shows
            // the total with the server's deleted and unread counts.
            if (mmd.ShowFlaggedItemsOnly || mmd.ShowLinkedToTaskItemsOnly || mmd.ShowAttachmentsOnly)
                counterTitle = messageCounterTitle;
            else if (!noMailboxViewing)
                counterTitle = messageCounterTitle;
            else
                counterTitle = ResourceStringHelper.FormatMessageCounters(numberOfMessages, folderInfo.DeletedMessages,
                    folderInfo.UnreadCount);
            return counterTitle;
        }

        /// <summary>
        /// The hidden field holds the move target, which MoveMessages also accepts in
        /// "folder*owner" form.
        /// </summary>
        private void lnkMoveFolder_Click(object sender, EventArgs e)
        {
            if (hfSelectedFolder.Value != null)
            {
                MoveMessages(hfSelectedFolder.Value);
                HyperGrid1 = GenerateGrid(HyperGrid1, false, sessionKey);
            }
        }

        #region Sorting

        /// <summary>
        /// Stores the new sort from the grid and rebinds.
        /// </summary>
        private void HyperGrid1_SortChanged(object sender, HyperGrid.SortChangedEventArgs args)
        {
            // Example: "InternalDate desc" gives SortString "InternalDate" and SortAscending
            // false, because the string does not end with "asc".
            MMD.SortString = args.SortString.Split(' ')[0];
            MMD.SortAscending = args.SortString.EndsWith("asc");
            HyperGrid1 = GenerateGrid(HyperGrid1, false, sessionKey);
        }

        #endregion


        /// <summary>
        /// A drop moves the checked rows to the dropped folder and rebinds the grid.
        /// </summary>
        private void HyperGrid1_DragDropped(object sender, HyperGrid.DragDropEventArgs args)
        {
            MoveMessages(args.DropFolder);
            HyperGrid1 = GenerateGrid(HyperGrid1, false, sessionKey);
        }

        /// <summary>
        /// Toggles the flag of the one row whose id is in hfToggleFlagGuid, then rebinds the grid
        /// and refreshes the right-hand side.
        /// </summary>
        private void lnkToggleFlag_Click(object sender, EventArgs e)
        {
            // Toggling uses the current flag of the first selected UID and applies the opposite
            // value to every UID in the group.
            if (MMD.SharingAccess < ShareAccess.Full) return;
            List<string> checkedRows = new List<string>();
            checkedRows.Add(hfToggleFlagGuid.Value);

            MessageList[] messageLists = GetSelectedMessages(checkedRows);

            foreach (MessageList ml in messageLists)
            {
                // The current flag is read from the server for the first UID of the group, which
                // is the only UID here.
                MessageData message = RemoteWrapper.GetMessage(MMD.CurrentUser, ml.owner, ml.folder, ml.selected[0]);
                MessageFlagsUpdateData flags = new MessageFlagsUpdateData
                {
                    IsFlagged = (message.isFlagged) ? MessageFlagUpdateType.False : MessageFlagUpdateType.True
                };
                RemoteWrapper.StoreMessageFlags(MMD.CurrentUser, ml.owner, ml.folder, ml.selected.ToArray(), flags);
                // The cache is updated alongside the server so the cached search grid shows the
                // new flag without searching again.
                ApplyOperationToCacheItems(sessionKey, ml.selected, m => m.baseMessage.MessageFlags.IsFlagged = !message.isFlagged);
                // In the flagged view, toggled rows are removed from the cache, because they may
                // no longer match the view.
                if (MMD.ShowFlaggedItemsOnly)
                {
                    RemoveMessagesFromCurrentCache(sessionKey, ml.selected.ToArray());
                }
            }
            // Checked rows are cleared before the rebind so the grid does not keep the old
            // selection.
            HyperGrid1.ClearInternalCheckedRows();
            HyperGrid1 = GenerateGrid(HyperGrid1, false, sessionKey);
            ScriptManager.RegisterStartupScript(this, GetType(), "UpdateRightSide", "UpdateRightSide();", true);
        }

        /// <summary>
        /// Dropping the cached results makes GetGridDataSource search or page the server again.
        /// </summary>
        private void btnRefresh_Click(object sender, EventArgs e)
        {
            ClearSearchCache();
            HyperGrid1.ClearInternalCheckedRows();
            HyperGrid1 = GenerateGrid(HyperGrid1, false, sessionKey);
        }

        /// <summary>
        /// Clears the text query and the box. Filter flags stay, so the grid can still use the
        /// cached search path.
        /// </summary>
        private void btnClear_Click(object sender, EventArgs eventArgs)
        {
            ClearSearchCache();
            HyperGrid1.ClearInternalCheckedRows();
            // The chained assignment empties the text box and the stored query together.
            MMD.SearchQuery.Query = searchBar.TextBox.Text = string.Empty;
            HyperGrid1 = GenerateGrid(HyperGrid1, false, sessionKey);
        }

        /// <summary>
        /// Runs a content search from the search bar text, or returns to the unfiltered list when
        /// the text is blank.
        /// </summary>
        private void BtnDoFilterOnClick(object sender, EventArgs eventArgs)
        {
            HyperGrid1.UseAutoFocus = false;
            ClearSearchCache();
            HyperGrid1.ClearInternalCheckedRows();
            HyperGrid1.UseAutoSelect = true;
            HyperGrid1.SelectedIndex = 0;
            var query = searchBar.TextBox.Text.Trim();

            if (query == string.Empty)
            {
                MMD.SearchQuery.Query = string.Empty;
                HyperGrid1 = GenerateGrid(HyperGrid1, false, sessionKey);
                return;
            }

            var filteredSearch = query.Aggregate("", (current, c) => current + FilterOutBadCharacters(c));

            MMD.SearchQuery.Query = filteredSearch;
            MMD.SearchQuery.SearchFieldValueMap.Clear();
            MMD.SearchQuery.UseContentFieldOnly = true;
            HyperGrid1 = GenerateGrid(HyperGrid1, false, sessionKey);
            // After GenerateGrid the search results are normally in the cache, so they are copied
            // to the session fallback. If the cache insert failed, the cache is null and the
            // session copy stays cleared.
            object cache = UserCache.cache[MMD.SearchCacheKey];
            if (cache != null)
            {
                SessionCachedMessageList = (List<ExpandedMessageInfo>)cache;
            }

        }

        /// <summary>
        /// Keeps letters, digits and dots and turns every other character into a space.
        /// </summary>
        private char FilterOutBadCharacters(char c)
        {
            if (char.IsLetterOrDigit(c)) return c;
            // The dot is kept so that addresses and file names remain searchable.
            return c.Equals('.') ? '.' : ' ';
        }

        #region Menu Messages_Clicked

        /// <summary>
        /// Dispatches a menu or context menu click. Filter cases only change the metadata, and
        /// GetGridDataSource turns them into search flags when the grid is regenerated at the end.
        /// </summary>
        private void menuMessages_Clicked(object sender, MenuClickedEventArgs args)
        {
            try
            {
                // Values are upper-cased with the invariant culture, so item values in any case
                // match these labels.
                switch (args.ClickedItem.Value.ToUpperInvariant())
                {
                    // Resets all three filters and rebuilds the sub-menus with All checked in each
                    // group.
                    case "*FILTERCLEAR":
                        MMD.FilterRead = FilterOption.All;
                        MMD.FilterReplied = FilterOption.All;
                        MMD.FilterForwarded = FilterOption.All;
                        SetupFilterMenu(true);
                        break;
                    case "*FORWARD":
                        ForwardMessages();
                        break;
                    case "*FILTERREAD_YES":
                        MMD.FilterRead = FilterOption.Yes;
                        break;
                    case "*FILTERREAD_NO":
                        MMD.FilterRead = FilterOption.No;
                        break;
                    case "*FILTERREAD_ALL":
                        MMD.FilterRead = FilterOption.All;
                        break;
                    case "*FILTERFORWARDED_YES":
                        MMD.FilterForwarded = FilterOption.Yes;
                        break;
                    case "*FILTERFORWARDED_NO":
                        MMD.FilterForwarded = FilterOption.No;
                        break;
                    case "*FILTERFORWARDED_ALL":
                        MMD.FilterForwarded = FilterOption.All;
                        break;
                    case "*FILTERREPLIED_YES":
                        MMD.FilterReplied = FilterOption.Yes;
                        break;
                    case "*FILTERREPLIED_NO":
                        MMD.FilterReplied = FilterOption.No;
                        break;
                    case "*FILTERREPLIED_ALL":
                        MMD.FilterReplied = FilterOption.All;
                        break;
                    case "*DELETE":
                        DeleteMessages();
                        break;
                    case "*UNDELETE":
                        UndeleteMessages();
                        break;
                    case "*READ":
                        MarkRead(true);
                        break;
                    case "*UNREAD":
                        MarkRead(false);
                        break;
                    case "*MARKFLAGGED":
                        MarkFlagged(true);
                        break;
                    case "*UNMARKFLAGGED":
                        MarkFlagged(false);
                        break;
                    case "*MARKSPAM":
                        MarkSpam();
                        break;
                    case "*UNMARKSPAM":
                        UnmarkSpam();
                        break;
                    case "*DELETEALL":
                        DeleteAll();
                        break;
                    case "*PURGE":
                        // Purge needs at least Full access; below that the click does nothing.
                        if (MMD.SharingAccess >= ShareAccess.Full)
                        {
                            // Purging is refused during a text search, and the user sees an alert
                            // instead.
                            if (string.IsNullOrEmpty(MMD.SearchQuery.Query))
                            {
                                // Purges the owner's viewed folder.
                                RemoteWrapper.ExpungeMessages(MMD.CurrentUser, MMD.ResourceOwnerEmail, MMD.Folder.Name);
                            }
                            else
                            {
                                ScriptManager.RegisterStartupScript(Page, GetType(), "PurgeNotAllowedInSearch",
                                    "ShowAlertWindow('" + GlobalStrings.PurgeNotAllowedInSearch.SanitizeForScript() + "');",
                                    true);
                            }
                        }
                        break;
                    case "*BLOCKSENDER":
                        BlockSender(true);
                        break;
                    case "*UNBLOCKSENDER":
                        BlockSender(false);
                        break;
                    // Empty or blank values come from non-actionable menu slots and do nothing.
                    // Every other unknown value is treated as a folder to move to.
                    case "":
                        break;
                    case " ":
                        break;
                    default:
                        MoveMessages(args.ClickedItem.Value);
                        break;
                }
            }
            catch
            {
                //Ignore error if user clicks on slot between folders names
            }
            // After any menu action the search cache is dropped, so the grid rebuilds from the
            // server.
            ClearSearchCache();
            HyperGrid1 = GenerateGrid(HyperGrid1, false, sessionKey);
        }

        /// <summary>
        /// Deletes the checked rows and rebinds. Unlike the menu path, it keeps the search cache,
        /// because DeleteMessages already removes the deleted rows from it.
        /// </summary>
        public void btnDelete_Click(object sender, EventArgs e)
        {
            DeleteMessages();
            HyperGrid1 = GenerateGrid(HyperGrid1, false, sessionKey);
        }

        /// <summary>
        /// Sets or clears the read flag on the checked rows on the server and then in the cached
        /// list, so the grid matches without a new search.
        /// </summary>
        private void MarkRead(bool val)
        {
            if (MMD.SharingAccess < ShareAccess.Full) return;
            if (!CheckForSelectedRows()) return;

            foreach (MessageList ml in GetSelectedMessages(HyperGrid1.CheckedRows))
            {
                // The flag value follows val: true sets the flag and false clears it.
                MessageFlagsUpdateData flags = new MessageFlagsUpdateData { IsSeen = (val) ? MessageFlagUpdateType.True : MessageFlagUpdateType.False };
                RemoteWrapper.StoreMessageFlags(MMD.CurrentUser, ml.owner, ml.folder, ml.selected.ToArray(), flags);
                ApplyOperationToCacheItems(sessionKey, ml.selected, m => m.baseMessage.MessageFlags.IsSeen = val);
            }
        }

        private void MarkFlagged(bool val)
        {
            if (MMD.SharingAccess < ShareAccess.Full) return;
            if (!CheckForSelectedRows()) return;

            foreach (MessageList ml in GetSelectedMessages(HyperGrid1.CheckedRows))
            {
                MessageFlagsUpdateData flags = new MessageFlagsUpdateData
                {
                    IsFlagged = (val) ? MessageFlagUpdateType.True : MessageFlagUpdateType.False
                };
                RemoteWrapper.StoreMessageFlags(MMD.CurrentUser, ml.owner, ml.folder, ml.selected.ToArray(), flags);
                ApplyOperationToCacheItems(sessionKey, ml.selected, m => m.baseMessage.MessageFlags.IsFlagged = val);
                if (MMD.ShowFlaggedItemsOnly)
                {
                    RemoveMessagesFromCurrentCache(sessionKey, ml.selected.ToArray());
                }
            }
            // UpdateRightSide runs in the browser after flagging, as it does after a single
            // toggle.
            ScriptManager.RegisterStartupScript(this, GetType(), "UpdateRightSide", "UpdateRightSide();", true);
        }

        /// <summary>
        /// Clears the deleted flag on the checked rows. The cached list is not changed here.
        /// </summary>
        private void UndeleteMessages()
        {
            if (MMD.SharingAccess < ShareAccess.Full) return;
            if (!CheckForSelectedRows()) return;

            foreach (MessageList ml in GetSelectedMessages(HyperGrid1.CheckedRows))
            {
                MessageFlagsUpdateData flags = new MessageFlagsUpdateData { IsDeleted = MessageFlagUpdateType.False };
                RemoteWrapper.StoreMessageFlags(MMD.CurrentUser, ml.owner, ml.folder, ml.selected.ToArray(), flags);
            }

            // Undeleting in Deleted Items also moves the checked rows to the inbox.
            if (MMD.Folder.Path.EqualsInvariant("deleted items"))
            {
                // The checked rows are still set, because nothing above clears them, so
                // MoveMessages acts on the same selection.
                MoveMessages("inbox");
            }
        }

        /// <summary>
        /// Reports the checked messages as spam. Own folders are always allowed, and shared folders
        /// only with Full access.
        /// </summary>
        private void MarkSpam()
        {
            if (MMD.IsShared && MMD.SharingAccess != ShareAccess.Full) return;
            if (!CheckForSelectedRows()) return;

            foreach (MessageList ml in GetSelectedMessages(HyperGrid1.CheckedRows))
            {
                // Each group is reported for its own owner and folder, so a cross-folder selection
                // produces one report per folder.
                RemoteWrapper.ReportSpam(MMD.CurrentUser, ml.owner, ml.folder, ml.selected.ToArray());
                // Messages outside Junk E-Mail are copied there and then deleted from their
                // source. Messages already in Junk E-Mail are only reported.
                if (!ml.folder.EqualsInvariant("junk e-mail"))
                {
                    RemoteWrapper.CopyMessage(MMD.CurrentUser, ml.owner, ml.folder, ml.selected.ToArray(), "Junk E-Mail", ml.owner);
                }

                if (!ml.folder.EqualsInvariant("junk e-mail"))
                {
                    RemoteWrapper.DeleteMessages(MMD.CurrentUser, ml.owner, ml.folder, ml.selected.ToArray(), true);
                }

                RemoveMessagesFromCurrentCache(sessionKey, ml.selected.ToArray());

            }

            HyperGrid1.ClearInternalCheckedRows();
        }

        /// <summary>
        /// Reports the checked messages as not spam; only rows in Junk E-Mail are moved to the
        /// owner's Inbox.
        /// </summary>
        private void UnmarkSpam()
        {
            // Marking as not spam is refused for any shared folder, whatever the access level.
            if (MMD.IsShared) return;
            if (!CheckForSelectedRows()) return;

            foreach (MessageList ml in GetSelectedMessages(HyperGrid1.CheckedRows))
            {
                RemoteWrapper.ReportNotSpam(MMD.CurrentUser, ml.owner, ml.folder, ml.selected.ToArray());
                if (ml.folder.EqualsInvariant("junk e-mail"))
                {
                    // The message is copied to Inbox first and deleted from Junk E-Mail only after
                    // the copy call returns.
                    RemoteWrapper.CopyMessage(MMD.CurrentUser, ml.owner, ml.folder, ml.selected.ToArray(), "Inbox", ml.owner);
                    RemoteWrapper.DeleteMessages(MMD.CurrentUser, ml.owner, ml.folder, ml.selected.ToArray(), true);
                }

                RemoveMessagesFromCurrentCache(sessionKey, ml.selected.ToArray());
            }
            HyperGrid1.ClearInternalCheckedRows();
        }

        /// <summary>
        /// Deletes the checked rows and removes them from the cached list. With no checked rows
        /// nothing happens and no alert is shown.
        /// </summary>
        private void DeleteMessages()
        {
            if (MMD.SharingAccess < ShareAccess.Full) return;

            foreach (MessageList ml in GetSelectedMessages(HyperGrid1.CheckedRows))
            {
                RemoteWrapper.DeleteMessages(MMD.CurrentUser, ml.owner, ml.folder, ml.selected.ToArray(), false);
                RemoveMessagesFromCurrentCache(sessionKey, ml.selected.ToArray());
            }

            HyperGrid1.ClearInternalCheckedRows();
        }

        /// <summary>
        /// Deletes everything in the current view, gated by Full access and by the absence of a
        /// text query.
        /// </summary>
        private void DeleteAll()
        {
            if (MMD.SharingAccess < ShareAccess.Full) return;

            // Delete all is refused while a text search is active, so it never removes more than
            // the user can see.
            if (!string.IsNullOrEmpty(MMD.SearchQuery.Query)) return;

            // A normal folder is cleared in one call. The special views instead search every
            // folder except drafts with the current query and delete each match.
            if (!MMD.ShowAttachmentsOnly && !MMD.ShowFlaggedItemsOnly && !MMD.ShowLinkedToTaskItemsOnly)
            {
                // One server call clears the whole viewed folder of the owner.
                RemoteWrapper.ClearFolder(MMD.CurrentUser, MMD.ResourceOwnerEmail, MMD.Folder.Name);
            }
            else
            {
                // Matches are gathered from the signed-in user's own folders with the same query
                // as the view.
                var searchList = new List<ExpandedMessageInfo>();
                foreach (var fd in RemoteWrapper.ListFolders(MMD.CurrentUser, MMD.CurrentUser.EmailAddress))
                {
                    if (!fd.Name.EqualsInvariant("drafts"))
                        SearchInFolder(MMD.CurrentUser.EmailAddress, fd.Name, MMD.SearchQuery, searchList, MMD);
                }

                foreach (var exp in searchList)
                {
                    RemoteWrapper.DeleteMessage(MMD.CurrentUser, MMD.ResourceOwnerEmail, exp.Folder, exp.Uid, false);
                }
            }
            HyperGrid1.ClearInternalCheckedRows();
        }

        /// <summary>
        /// Adds the senders of the checked messages to a blocked-senders content filter, or removes
        /// them from existing delete filters, and saves all filter groups back.
        /// </summary>
        private void BlockSender(bool block)
        {
            if (!CheckForSelectedRows()) return;
            var senders = new List<string>();

            foreach (var list in GetSelectedMessages(HyperGrid1.CheckedRows))
            {
                foreach (var uid in list.selected)
                {
                    // Sender lookups use the owner and folder that each group names.
                    var message = RemoteWrapper.GetMessageInfo(MMD.CurrentUser, list.owner, list.folder, uid);
                    // The sender's address is parsed out of the From value, and each address is
                    // added only once.
                    var tmpFrom = EmailParser.GetEmailAddress(message.From);
                    if (!senders.Contains(tmpFrom))
                        senders.Add(tmpFrom);
                }
            }
            // The user's own address is never blocked or unblocked.
            senders.RemoveAll(x => x.ContainsInvariant(MMD.CurrentUser.EmailAddress));

            // Groups are read for the signed-in user, and the whole list is written back at the
            // end, so every existing group is preserved.
            var groups = RemoteWrapper.GetContentFilterGroups_User(Global.CurrentUser, Global.CurrentUser.EmailAddress);


            // Copy all current filters
            var newFilters = new List<ContentFilterGroup>();

            var newSearchArgs = senders.ToArray();
            var searchOn = ContentFilterFieldType2.FromAddress.ToString();
            var searchType = ContentFilterType2.Equals.ToString();

            // In the unblock branch this filter is used only for its FilterType in the comparison
            // below.
            var newFilter = new ContentFilter2(newSearchArgs, searchOn, searchType);

            if (!block)
            {
                foreach (var filterGroup in groups)
                {
                    foreach (var filter in filterGroup.Filters)
                    {
                        // Unblocking removes the senders from every non-negated filter of the same
                        // type in any group that has a Discard action. The groups are still kept
                        // and saved back.
                        if (filter.FilterType == newFilter.FilterType && !filter.ApplyLogicalNot)
                        {
                            foreach (var action in filterGroup.Actions)
                            {
                                if (action.ActionType == ContentFilterActionType2.Delete)
                                {
                                    foreach (var email in senders)
                                    {
                                        // Only exact matches are removed from the filter's
                                        // arguments; all other arguments keep their order.
                                        if (filter.SearchArguments.Contains(email))
                                        {
                                            var argsToKeep = new List<string>();
                                            foreach (var searchArg in filter.SearchArguments)
                                            {
                                                if (searchArg != email)
                                                    argsToKeep.Add(searchArg);
                                            }
                                            filter.SearchArguments = argsToKeep.ToArray();
                                        }
                                    }
                                }
                            }
                        }
                    }
                    newFilters.Add(filterGroup);
                }
                // The alert reports senders.Count, the number of distinct selected senders.
                ScriptManager.RegisterStartupScript(Page, GetType(), "UnblockSenders", "ShowAlertWindow('" + string.Format(Strings.Main.frmMessages.UnblockSenders, senders.Count) + "');", true);
            }
            else
            {
                foreach (var group in groups)
                {
                    newFilters.Add(group);
                }

                // see if we have a filter
                var filter = groups.Where(g => g.title.EqualsInvariant(GlobalStrings.InternalBlockedSenders)).FirstOrDefault();
                // A group whose title equals the localized blocked-senders string is reused, and
                // only its first filter receives the new addresses.
                if (filter != null)
                {
                    // we already have a filter let's just add this to it.
                    var currentSenders = filter.Filters[0].SearchArguments.ToList();
                    // Only addresses not already in the filter are appended, so blocking the same
                    // sender twice adds nothing.
                    foreach (var newResult in senders.Where(email => !currentSenders.Contains(email)))
                    {
                        currentSenders.Add(newResult);
                    }

                    filter.Filters[0].SearchArguments = currentSenders.ToArray();
                    // The edited group is the same object as the copied one, so removing it by ID
                    // and adding it again moves it to the end of the list.
                    newFilters.Remove(
                        newFilters.Where(g => g.ID == filter.ID).FirstOrDefault());
                    newFilters.Add(filter);

                }
                else
                {
                    // Picks the smallest free ID starting at 0. For example, existing IDs 0, 1 and
                    // 3 give 2.
                    var id = 0;

                    //find an id that isn't used
                    while (groups.Where(idgroup => idgroup.ID == id).FirstOrDefault() != null)
                        id++;

                    //create a new filter
                    var filterList = new List<ContentFilter2>();
                    filterList.Add(new ContentFilter2(senders.ToArray(), ContentFilterFieldType2.FromAddress.ToString(), ContentFilterType2.Equals.ToString())
                    {
                        ApplyLogicalNot = false
                    });
                    var actions = new List<ContentFilterAction2>()
                    {
                        new ContentFilterAction2(ContentFilterActionType2.Delete.ToString(), "")
                    };

                    // The new group holds one FromAddress Equals filter and one Delete action,
                    // with the And match type.
                    filter = new ContentFilterGroup(id, GlobalStrings.InternalBlockedSenders, ContentFilterGroupMatchType.And)
                    {
                        Filters = filterList.ToArray(),
                        Actions = actions.ToArray()
                    };
                    newFilters.Add(filter);
                }
                ScriptManager.RegisterStartupScript(Page, GetType(), "BlockSenders", "ShowAlertWindow('" + string.Format(Strings.Main.frmMessages.BlockSenders, senders.Count) + "');", true);
            }

            // Done, send off our list of filters to the webservice.
            RemoteWrapper.SetContentFilterGroups_User(Global.CurrentUser, Global.CurrentUser.EmailAddress, newFilters.ToArray());
        }

        /// <summary>
        /// Opens the compose page to forward the checked messages of the first group.
        /// </summary>
        private void ForwardMessages()
        {
            if (!CheckForSelectedRows()) return;
            // Only the first folder and owner group is forwarded. One UID opens a single forward,
            // and more UIDs are passed through session state.
            List<uint> uids = GetSelectedMessages(HyperGrid1.CheckedRows)[0].selected;
            string url = string.Empty;
            // A single UID goes into the URL with rowNumber 0; mapped is the bool's text, "True"
            // or "False".
            if (uids.Count == 1)
            {
                url = string.Format(
                    "{0}Main/frmCompose.aspx?action=forward&folder={1}&uid={2}&user={3}&mapped={4}&rowNumber={5}&popup=true",
                    WebPath.VirtualAppPath,
                    HttpUtility.UrlEncode(MMD.Folder.Name),
                    uids[0],
                    HttpUtility.UrlEncode(MMD.ResourceOwnerName),
                    MMD.IsShared,
                    0);
            }
            else if (uids.Count >= 1)
            {
                // Several UIDs are left in session under SelectedUidsForForward for the
                // forwardmany request, replacing any earlier list.
                SelectedUidsForForward.Clear();
                SelectedUidsForForward.AddRange(uids);

                url = string.Format(
                    "{0}Main/frmCompose.aspx?action=forwardmany&folder={1}&user={2}&mapped={3}&popup=true",
                    WebPath.VirtualAppPath,
                    HttpUtility.UrlEncode(MMD.Folder.Name),
                    HttpUtility.UrlEncode(MMD.ResourceOwnerName),
                    MMD.IsShared);
            }

            // With no UIDs no window is opened.
            if (uids.Count != 0)
                ClientScriptProxy.Current.RegisterStartupScript(this, GetType(), "openForward",
                    "OpenNewMessage('" + url + "', 800, 600);", true);
        }

        #endregion

        #region Move Messages

        /// <summary>
        /// Copies the checked rows to a target folder and, with Full access, deletes them from
        /// their source. Size limit errors are collected and shown once.
        /// </summary>
        private void MoveMessages(string folder)
        {
            if (!CheckForSelectedRows()) return;
            string username = MMD.CurrentUser.EmailAddress;

            // A target of the form "folder*owner" sends messages to another user's folder in the
            // same domain.
            if (folder.Contains("*"))
            {
                string[] mapped = folder.Split('*');
                folder = mapped[0];
                // For example, "Archive*owner" gives folder "Archive" and the owner name plus "@"
                // and the signed-in user's domain.
                username = mapped[1] + "@" + MMD.CurrentUser.Domain;
            }

            bool wasError = false;

            foreach (MessageList ml in GetSelectedMessages(HyperGrid1.CheckedRows))
            {
                // Messages already in the target folder for the same owner are skipped, which
                // avoids copying a message onto itself.
                if (ml.folder.EqualsInvariant(folder) && ml.owner.EqualsInvariant(username))
                {
                    continue;
                }

                try
                {
                    // The copy goes first; the source is deleted only if the copy did not throw.
                    RemoteWrapper.CopyMessage(MMD.CurrentUser, ml.owner, ml.folder, ml.selected.ToArray(), folder, username);
                    // Below Full access the source messages are only copied and never deleted,
                    // which is why the menu item is relabelled "@Copy".
                    if (MMD.SharingAccess >= ShareAccess.Full)
                    {
                        RemoteWrapper.DeleteMessages(MMD.CurrentUser, ml.owner, ml.folder, ml.selected.ToArray(), true);
                    }
                    // The rows are taken out of the cached list even when they were only copied.
                    RemoveMessagesFromCurrentCache(sessionKey, ml.selected.ToArray());
                }
                catch (MailboxSizeLimitExceededException)
                {
                    // A size limit error skips the rest of that group and moves on to the next.
                    // Other exceptions propagate to the caller.
                    wasError = true;
                }
                catch (DomainSizeLimitExceededException)
                {
                    wasError = true;
                }
            }
            HyperGrid1.ClearInternalCheckedRows();
            // One alert covers every group that hit a size limit.
            if (wasError)
            {
                ScriptManager.RegisterStartupScript(Page, GetType(), "SizeLimitError",
                    "ShowAlertWindow('" + GlobalStrings.SizeLimitWarning.SanitizeForScript() + "');", true);
            }
            return;

        }

        #endregion

        /// <summary>
        /// Runs an action on each cached row whose Uid is in the list, under the cache entry's
        /// lock. With no cached list nothing happens.
        /// </summary>
        public static void ApplyOperationToCacheItems(string sessionKey, List<uint> uids,
            Action<ExpandedMessageInfo> action)
        {
            // The cache key is read from the session metadata, so it works from any caller that
            // has the session key.
            string cacheKey = GetMessagesMetaData(sessionKey).SearchCacheKey;
            var messages = (List<ExpandedMessageInfo>)UserCache.cache[cacheKey];
            if (messages != null)
            {
                // The lock is taken around iteration because the same cached list is read by the
                // grid service while it is being changed.
                using (UserCache.cache[cacheKey].FullLock())
                {
                    foreach (ExpandedMessageInfo message in messages)
                    {
                        if (uids.Contains(message.Uid))
                        {
                            action(message);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Removes rows from the cached search list by Uid, matching on Uid only.
        /// </summary>
        private static void RemoveMessagesFromCurrentCache(string sessionKey, uint[] uids)
        {
            string cacheKey = GetMessagesMetaData(sessionKey).SearchCacheKey;
            var cache = (List<ExpandedMessageInfo>)UserCache.cache[cacheKey];
            if (cache == null) return;
            // The removal runs under the same lock as ApplyOperationToCacheItems.
            using (UserCache.cache[cacheKey].FullLock())
            {
                // Removing rows from the cache keeps the grid in step after a move, delete or spam
                // action without running a new search.
                cache.RemoveAll(emi => uids.Contains(emi.Uid));
            }
        }

        /// <summary>
        /// Returns false and shows an alert when no rows are checked.
        /// </summary>
        private bool CheckForSelectedRows()
        {
            if (HyperGrid1.CheckedRows.Count == 0)
            {
                ScriptManager.RegisterStartupScript(Page, GetType(), "NoItemsSelected", "ShowAlertWindow('" + GlobalStrings.NoItemSelected + "');", true);
                return false;
            }
            return true;
        }

        /// <summary>
        /// Builds the javascript URL that opens the compose page in an 800 by 600 window through
        /// the parent frame.
        /// </summary>
        public string GetNewMessageUrl()
        {
            string url = "javascript:parent.OpenNewMessage('" + WebPath.VirtualAppPath +
                         "Main/frmCompose.aspx', 800, 600);";
            return (url);
        }

        /// <summary>
        /// Maps a filter option onto one search flag. All removes the key; Yes sets true and No
        /// sets false. For example, FilterRead No gives SearchFlags[Read] = false.
        /// </summary>
        private static void SetSearchQuery(MessagesMetaData MMD, EmailSearchMessageFlags emailSearchMessageFlags, FilterOption filterOption)
        {
            if (filterOption == FilterOption.All)
            {
                if (MMD.SearchQuery.SearchFlags.ContainsKey(emailSearchMessageFlags))
                    MMD.SearchQuery.SearchFlags.Remove(emailSearchMessageFlags);
            }
            else
            {
                // The indexer adds or overwrites the key.
                MMD.SearchQuery.SearchFlags[emailSearchMessageFlags] = (filterOption == FilterOption.Yes);
            }
        }

        /// <summary>
        /// Runs the current query and returns the expanded rows for the grid and the cache.
        /// </summary>
        private static List<ExpandedMessageInfo> SearchMessages(MessagesMetaData mmd)
        {
            var messages = new List<ExpandedMessageInfo>();

            // When FolderToSearch is set, the search runs on the viewed folder name in the owner's
            // mailbox, not on the stored lower-cased value.
            if (mmd.SearchQuery.FolderToSearch != String.Empty)
            {
                SearchInFolder(mmd.ResourceOwnerEmail, mmd.Folder.Name, mmd.SearchQuery, messages, mmd);
            }
            else
            {
                // Searches across all folders always use the signed-in user's own mailbox, not the
                // shared owner's, and they skip drafts.
                foreach (var fd in RemoteWrapper.ListFolders(mmd.CurrentUser, mmd.CurrentUser.EmailAddress))
                {
                    if (!fd.Name.EqualsInvariant("drafts"))
                        SearchInFolder(mmd.CurrentUser.EmailAddress, fd.Name, mmd.SearchQuery, messages, mmd);
                }
                // FolderToSearch is left empty so CreateColumns keeps adding the Folder column for
                // a search across all folders.
                mmd.SearchQuery.FolderToSearch = String.Empty;
            }
            return messages;
        }

        /// <summary>
        /// Forgets the page's results so the next data load searches or pages the server again.
        /// </summary>
        private void ClearSearchCache()
        {
            SessionCachedMessageList = null;

            // The key itself stays in the metadata, so the next search is stored under the same
            // key.
            string cacheKey = GetMessagesMetaData(sessionKey).SearchCacheKey;

            if (cacheKey.HasValue())
                UserCache.cache.Remove(cacheKey);
        }

        /// <summary>
        /// Searches one folder and appends its rows to the shared list.
        /// </summary>
        private static void SearchInFolder(string owneremail, string folderName, EmailSearchQuery query, List<ExpandedMessageInfo> messages, MessagesMetaData mmd)
        {
            // FolderToSearch is set to each folder only for the duration of the call and then
            // restored. SearchMessages relies on an empty FolderToSearch to mean that all folders
            // are searched.
            string origFolder = query.FolderToSearch;
            query.FolderToSearch = folderName;
            // The owner username is the part of the address before '@', and it becomes the Owner
            // in each row id.
            ExpandMessages(RemoteWrapper.SearchMailbox(mmd.CurrentUser, owneremail, folderName, query, -1, -1).Contents, folderName,
                owneremail.Split('@')[0], messages, true, 0, mmd);
            // Each folder's rows are numbered from 0, so in an all-folder search RowNumber
            // restarts for every folder.
            query.FolderToSearch = origFolder;
        }

        /// <summary>
        /// Rebuilds the grid columns and, except for callbacks, binds one page of data around the
        /// visible row.
        /// </summary>
        public static SuperHyperGrid GenerateGrid(SuperHyperGrid hyperGrid1, bool isCallback, string sessionKey)
        {
            var mmd = GetMessagesMetaData(sessionKey);

            CreateColumns(hyperGrid1, mmd);

            hyperGrid1.AutoMarkAsRead = mmd.AutoMarkAsRead;
            // On a callback only the service settings are set; data is not bound here.
            if (isCallback)
            {
                hyperGrid1.SessionKey = sessionKey;
                hyperGrid1.WebService = typeof(svcSuperHyperGrid) + ".GetData";
                hyperGrid1.StartRow = 0;
            }
            else
            {
                // The window spans 50 rows before the visible row and 75 after it. For VisibleRow
                // 20 this gives rows 0 to 95, because the start is clamped at 0.
                var startRow = hyperGrid1.VisibleRow - 50;
                var endRow = hyperGrid1.VisibleRow + 75;

                if (startRow < 0)
                    startRow = 0;

                int virtualCount;
                long lastUpdate;
                // The data source returns the window's rows, while virtualCount is the full total,
                // so the grid can page the rest.
                hyperGrid1.DataSource = GetGridDataSource(sessionKey, out virtualCount, out lastUpdate, startRow, endRow);
                // lastUpdate becomes the grid's dirty key; when it changes, clients reload the
                // data.
                hyperGrid1.dirtyKey = lastUpdate.ToString();
                hyperGrid1.SessionKey = sessionKey;
                hyperGrid1.WebService = typeof(svcSuperHyperGrid) + ".GetData";
                hyperGrid1.WebServiceKey = "frmMessages";
                hyperGrid1.StartRow = startRow;
                hyperGrid1.TotalRows = virtualCount;
                hyperGrid1.DataBind();
            }
            return hyperGrid1;
        }

        /// <summary>
        /// Gets or creates the MessagesMetaData stored in session under the page's key.
        /// </summary>
        public static MessagesMetaData GetMessagesMetaData(string sessionKey)
        {
            // Without a signed-in user no metadata is created, so this returns null.
            if (Global.CurrentUser == null)
                return null;

            object mdm = HttpContext.Current.Session[sessionKey];
            if (mdm != null && mdm is MessagesMetaData)
                return mdm as MessagesMetaData;

            // Missing or wrongly typed session data is replaced with fresh metadata for this key.
            mdm = new MessagesMetaData();
            HttpContext.Current.Session[sessionKey] = mdm;
            return mdm as MessagesMetaData;
        }

        /// <summary>
        /// Clears and rebuilds every grid column for the current preview layout, folder and search.
        /// </summary>
        private static void CreateColumns(SuperHyperGrid hyperGrid1, MessagesMetaData mmd)
        {

            // The first column is a check box bound to each row's Guid value.
            hyperGrid1.DragMultipleText = GlobalStrings.DragDropMultipleItems;
            hyperGrid1.Columns.Clear();
            HGCheckBoxColumn cbCol = new HGCheckBoxColumn("Guid");
            hyperGrid1.AddColumn(cbCol);

            // Determine which previewPane mode we are in
            // We need seperate columns since they have different look

            var settings = UserCache.GetUsersMailSettings(mmd.CurrentUser, mmd.CurrentUser.EmailAddress);
            // Settings are read for the signed-in user, not the resource owner.
            if (settings.PreviewUsePreview && settings.PreviewOnRight)
            {
                // The drag-drop column index depends on the column layout, and the other layout
                // sets it to 4 or 3.
                hyperGrid1.DragDropColumn = 2;
                #region PreviewRightColumns
                // From and Subject share one two-line column, and each header item has its own
                // ascending and descending sort strings.
                var fromSubject = new HGMultiLineData("From,Subject", new HGMultiLineData.HGMultiHeaderItem[]
				{ 
					new HGMultiLineData.HGMultiHeaderItem(GlobalStrings.From, "From asc", "From desc"),
					new HGMultiLineData.HGMultiHeaderItem(GlobalStrings.Subject, "Subject asc", "Subject desc")
				})
                {
                    HorizontalAlign = HorizontalAlign.Left,
                    InsertWBRs = false,
                    MinWidth = Unit.Pixel(0),
                    MaxWidth = Unit.Pixel(0),
                    HtmlEncode = true,
                    HideOverflow = true
                };
                // Sent and draft folders, including their subfolders, show recipients instead of
                // senders.
                if (mmd.Folder.Name.EqualsInvariant("sent items") ||
                    mmd.Folder.Name.StartsWithInvariant("sent items\\") ||
                    mmd.Folder.Name.EqualsInvariant("drafts") ||
                    mmd.Folder.Name.StartsWithInvariant("drafts\\"))
                {
                    // Only the first header item is replaced, so Subject stays as the second line.
                    fromSubject.DataFields = "To,Subject";
                    fromSubject.HeaderItems[0] = new HGMultiLineData.HGMultiHeaderItem(GlobalStrings.To, "To asc", "To desc");
                }

                if (!string.IsNullOrEmpty(mmd.SearchQuery.Query) || mmd.SearchQuery.SearchFlags.Count > 0 || mmd.SearchQuery.MessageIDs.Count > 0)
                {
                    // A Folder column is added only for searches across all folders, where rows
                    // may come from different folders.
                    if (string.IsNullOrEmpty(mmd.SearchQuery.FolderToSearch) && !mmd.ShowAttachmentsOnly)
                    {
                        // The Folder line is added to the same two-line column, under the same
                        // conditions as the Folder column in the other layout.
                        fromSubject.AddMultiHeaderItem("Folder",
                            new HGMultiLineData.HGMultiHeaderItem(GlobalStrings.Folder, "Folder asc", "Folder desc"));
                    }
                }

                if (mmd.ShowAttachmentsOnly)
                {
                    fromSubject.AddMultiHeaderItem("AttachmentString", new HGMultiLineData.HGMultiHeaderItem(GlobalStrings.Attachment, "attachmentstring asc", "attachmentstring desc"));
                }
                hyperGrid1.Columns.Add(fromSubject);
                // Date and Size share one fixed 90-pixel right-aligned column, with a " / "
                // separator header between them.
                hyperGrid1.Columns.Add(new HGMultiLineData("Date,Size", new HGMultiLineData.HGMultiHeaderItem[]
				{ 
					new HGMultiLineData.HGMultiHeaderItem(GlobalStrings.Date, "InternalDate asc", "InternalDate desc", "InternalDate desc"),
					new HGMultiLineData.HGMultiHeaderItem(" / "),
					new HGMultiLineData.HGMultiHeaderItem(GlobalStrings.Size, "Size asc", "Size desc")
				})
                {
                    MinWidth = Unit.Pixel(90),
                    MaxWidth = Unit.Pixel(90),
                    HorizontalAlign = HorizontalAlign.Right,
                    HtmlEncode = false,
                    NoWrap = true,
                    CssClass = "leftpadtop"
                });

                //	Status Column
                hyperGrid1.Columns.Add(new HGImageColumn("IconFlagged", "{0}")
                {
                    ImageLinkOnMouseDown = true,
                    ImageLinkUrlField = "FlagLink",
                    OverrideImg = true,
                    CssClass = "status"
                });
                #endregion
            }
            else
            {
                // In the preview-below layout, the drag column is 4 by default; it is set to 3
                // when an attachment or Folder column is added.
                hyperGrid1.DragDropColumn = 4;
                #region PreviewBelowColumns
                // Status Icon Column
                hyperGrid1.Columns.Add(new HGImageColumn("Icon2", "")
                {
                    SizeStr = "width:7px;height:14px;",
                    MinWidth = Unit.Pixel(16),
                    MaxWidth = Unit.Pixel(16),
                    CssClass = "SmallImage"
                });
                //enable sorting for the all columns
                if (mmd.Folder.Name.EqualsInvariant("sent items") ||
                    mmd.Folder.Name.StartsWithInvariant("sent items\\") ||
                    mmd.Folder.Name.EqualsInvariant("drafts") ||
                    mmd.Folder.Name.StartsWithInvariant("drafts\\"))
                {
                    // In sent and draft folders the address column shows To and sorts by To.
                    hyperGrid1.Columns.Add(new HGEmailColumn("To", GlobalStrings.To)
                    {
                        MinWidth = Unit.Pixel(100),
                        MaxWidth = Unit.Pixel(175),
                        HtmlEncode = true
                    });
                    hyperGrid1.LastColumn.EnableSorting("To asc", "To desc", "To asc");
                }
                else
                {
                    hyperGrid1.Columns.Add(new HGEmailColumn("From", GlobalStrings.From)
                    {
                        MinWidth = Unit.Pixel(100),
                        MaxWidth = Unit.Pixel(175),
                        HtmlEncode = true
                    });
                    hyperGrid1.LastColumn.EnableSorting("From asc", "From desc", "From asc");
                }

                hyperGrid1.Columns.Add(new HGDataColumn("Subject", GlobalStrings.Subject)
                {
                    MinWidth = Unit.Pixel(100),
                    MaxWidth = Unit.Pixel(0),
                    HtmlEncode = true
                });
                hyperGrid1.LastColumn.EnableSorting("Subject asc", "Subject desc", "Subject asc");

                if (mmd.ShowAttachmentsOnly)
                {
                    hyperGrid1.Columns.Add(new HGDataColumn("AttachmentString", GlobalStrings.Attachment)
                    {
                        MinWidth = Unit.Pixel(75),
                        MaxWidth = Unit.Pixel(200),
                        HtmlEncode = true
                    });
                    hyperGrid1.LastColumn.EnableSorting("attachmentstring asc", "attachmentstring desc", "attachmentstring asc");
                    // With the attachment column present, the drag column moves to 3.
                    hyperGrid1.DragDropColumn = 3;
                }


                hyperGrid1.Columns.Add(new HGDataColumn("Date", GlobalStrings.Date)
                {
                    NoWrap = true,
                    MinWidth = Unit.Pixel(90),
                    MaxWidth = Unit.Pixel(120)
                });
                hyperGrid1.LastColumn.EnableSorting("InternalDate asc", "InternalDate desc", "InternalDate desc");

                hyperGrid1.Columns.Add(new HGDataColumn("Size", GlobalStrings.Size)
                {
                    NoWrap = true,
                    MinWidth = Unit.Pixel(40),
                    MaxWidth = Unit.Pixel(60)
                });
                hyperGrid1.LastColumn.EnableSorting("Size asc", "Size desc", "Size desc");

                if (!string.IsNullOrEmpty(mmd.SearchQuery.Query) || mmd.SearchQuery.SearchFlags.Count > 0 || mmd.SearchQuery.MessageIDs.Count > 0)
                {
                    if (string.IsNullOrEmpty(mmd.SearchQuery.FolderToSearch) && !mmd.ShowAttachmentsOnly)
                    {
                        hyperGrid1.Columns.Add(new HGDataColumn("Folder", GlobalStrings.Folder)
                        {
                            MinWidth = Unit.Pixel(75),
                            MaxWidth = Unit.Pixel(100),
                            HtmlEncode = true
                        });
                        hyperGrid1.LastColumn.EnableSorting("Folder asc", "Folder desc", "Folder asc");
                        // The Folder column also moves the drag column to 3.
                        hyperGrid1.DragDropColumn = 3;
                    }
                }
                //	Status Column
                hyperGrid1.Columns.Add(new HGImageColumn("IconFlagged", "{0}")
                {
                    ImageLinkOnMouseDown = true,
                    ImageLinkUrlField = "FlagLink",
                    OverrideImg = true,
                    CssClass = "status"
                });
                #endregion
            }

            // The URL field indices match the order of NavigateUrlField. For example, {4} is
            // Mapped and {7} is FromSearch, and drafts open in compose instead.
            hyperGrid1.FlagsColumn = new HGFlagsColumn("IsNew", "IsDeleted");

            // UrlField for clickable rows
            var urlField = new HGUrlColumn
            {
                UrlEncode = true,
                NavigateUrlField = "Folder,Uid,SortType,SortAscending,Mapped,Owner,RowNumber,FromSearch",
                NavigateUrlFormatString = mmd.Folder.Name.EqualsInvariant("drafts")
                    ? WebPath.VirtualAppPath +
                      @"Main/frmCompose.aspx?folder={0}&messageid={1}&isdraft=true&mapped={4}&user={5}&fromSearch={7}&rowNumber={6}"
                    : WebPath.VirtualAppPath +
                      @"Main/frmMessage.aspx?mode=preview&folder={0}&messageid={1}&mapped={4}&user={5}&fromSearch={7}&rowNumber={6}"
            };
            // One URL column supplies the double-click target and, when preview is on, the preview
            // pane target as well.
            hyperGrid1.AddColumn(urlField);
            hyperGrid1.DoubleClickUrlColumn = urlField;
            hyperGrid1.DoubleClickCallback = "DoubleClick";

            // The preview pane callback is set only when preview is enabled.
            if (settings.PreviewUsePreview)
            {
                hyperGrid1.PreviewUrlColumn = urlField;
                hyperGrid1.PreviewPaneCallback = "NavPreviewPane";
            }

        }

        /// <summary>
        /// Returns one page of grid rows, plus the total count and a change stamp, from either
        /// server paging or the cached search list.
        /// </summary>
        public static List<ExpandedMessageInfo> GetGridDataSource(string sessionKey, out int virtualCount, out long lastUpdate, int startRow, int endRow)
        {
            var mmd = GetMessagesMetaData(sessionKey);

            // Filter options are applied as search flags first. Any Read, Answered or Forwarded
            // filter other than All makes SearchFlags non-empty, which moves the grid onto the
            // cached search path.
            SetSearchQuery(mmd, EmailSearchMessageFlags.Read, mmd.FilterRead);
            SetSearchQuery(mmd, EmailSearchMessageFlags.Answered, mmd.FilterReplied);
            SetSearchQuery(mmd, EmailSearchMessageFlags.Forwarded, mmd.FilterForwarded);

            // A tasks view with no linked message ids returns an empty page at once. An empty
            // MessageIDs list would otherwise not restrict the search at all.
            if (mmd.ShowLinkedToTaskItemsOnly && mmd.SearchQuery.MessageIDs.Count == 0)
            {
                // The last search time is returned unchanged, so the dirty key does not change for
                // an empty tasks view.
                lastUpdate = mmd.LastSearchTime;
                virtualCount = 0;
                return new List<ExpandedMessageInfo>();
            }

            // A plain folder view with no query, no flags and no special view pages through the
            // server directly. Every other case builds the full result list, caches it and pages
            // it in memory.
            if (string.IsNullOrEmpty(mmd.SearchQuery.Query) && mmd.SearchQuery.SearchFlags.Count == 0 && !mmd.ShowLinkedToTaskItemsOnly && !mmd.ShowAttachmentsOnly)
            {
                // The server is asked for endRow minus startRow rows (125 from GenerateGrid),
                // starting at startRow, under the current sort.
                var folder = RemoteWrapper.GetMessageList(mmd.CurrentUser, mmd.ResourceOwnerEmail, mmd.Folder.Name, startRow,
                    endRow - startRow, mmd.SortType, mmd.SortAscending);
                lastUpdate = folder.LastUpdate;
                virtualCount = folder.MailboxMessageCount;
                var messages = new List<ExpandedMessageInfo>();
                // RowNumber starts at startRow, so rows carry their absolute position in the
                // folder.
                ExpandMessages(folder.MessageInfoList, mmd.Folder.Name, mmd.ResourceOwnerName, messages, false,
                    startRow, mmd);
                return messages;
            }

            // A cached list is reused as it is, with no new search.
            var cacheResult = UserCache.cache[mmd.SearchCacheKey];

            List<ExpandedMessageInfo> expandedList;

            if (cacheResult != null)
            {
                expandedList = (List<ExpandedMessageInfo>)cacheResult;
                lastUpdate = mmd.LastSearchTime;
            }
            else
            {
                // A fresh search runs when no cached list exists, for example after
                // ClearSearchCache or after the entry expired.
                expandedList = SearchMessages(mmd);
                try
                {
                    // The search cache entry uses a five-minute sliding expiration, so an idle
                    // page loses its results and the next call searches again.
                    UserCache.cache.Insert(mmd.SearchCacheKey, expandedList, null, DateTime.MaxValue,
                        TimeSpan.FromMinutes(5));
                }
                catch
                {
                    // Most likely the cache of messages is too big. We can still sort and such, so no issue here.
                }
                // lastUpdate is set to the current time on a fresh search. This changes the grid's
                // dirtyKey, so clients reload the data.
                lastUpdate = DateTime.UtcNow.Ticks;
            }

            // Sort types not listed here leave the cached list in search order.
            switch (mmd.SortType)
            {
                // OrderBy with ToList builds a new list, so the cached list keeps its search order
                // and sorting is repeated on each request.
                case MessageSortType.Date:
                case MessageSortType.InternalDate:
                    expandedList = mmd.SortAscending ? expandedList.OrderBy(emi => emi.DateTime).ToList() : expandedList.OrderByDescending(emi => emi.DateTime).ToList();
                    break;
                case MessageSortType.Size:
                    expandedList = mmd.SortAscending ? expandedList.OrderBy(emi => emi.SizeInteger).ToList() : expandedList.OrderByDescending(emi => emi.SizeInteger).ToList();
                    break;
                case MessageSortType.Subject:
                    expandedList = mmd.SortAscending ? expandedList.OrderBy(emi => emi.Subject).ToList() : expandedList.OrderByDescending(emi => emi.Subject).ToList();
                    break;
                case MessageSortType.From:
                    expandedList = mmd.SortAscending ? expandedList.OrderBy(emi => emi.From).ToList() : expandedList.OrderByDescending(emi => emi.From).ToList();
                    break;
                case MessageSortType.To:
                    expandedList = mmd.SortAscending ? expandedList.OrderBy(emi => emi.To).ToList() : expandedList.OrderByDescending(emi => emi.To).ToList();
                    break;
                case MessageSortType.AttachmentString:
                    expandedList = mmd.SortAscending ? expandedList.OrderBy(emi => emi.AttachmentString).ToList() : expandedList.OrderByDescending(emi => emi.AttachmentString).ToList();
                    break;
            }
            // The total is the full result count, before the page window is cut.
            virtualCount = expandedList.Count;

            if (virtualCount < startRow)
                startRow = 0;

            // The page size is endRow minus startRow (125 rows), clipped to what remains. For
            // example, 40 cached results with startRow 0 give GetRange(0, 40). A startRow past the
            // end of the list is reset to 0, so a shrunken result set shows its first page instead
            // of an empty one.
            return expandedList.GetRange(startRow, Math.Min(endRow - startRow, expandedList.Count - startRow));
        }

        /// <summary>
        /// Wraps server MessageInfo rows in ExpandedMessageInfo with the view context the grid
        /// needs: owner, folder, sort, culture, row number and display templates.
        /// </summary>
        private static void ExpandMessages(MessageInfo[] messageList, string folderName, string ownerUsername, List<ExpandedMessageInfo> newMessageList, bool fromSearch, int rowNumber, MessagesMetaData mmd)
        {
            // A row counts as mapped when its owner is not the signed-in user. The mapped value is
            // then passed on in the preview and compose URLs.
            bool mapped = !mmd.CurrentUser.UserName.EqualsInvariant(ownerUsername);
            // The user's local time is read once and shared by every row of this batch.
            DateTime usersNow = UserInformation.GetUsersLocalTime();
            // en-US is the culture used when there is no current HTTP context.
            var expCulture = new CultureInfo("en-US");

            // Get the culture info from this browsers request
            if (HttpContext.Current != null)
            {
                try
                {
                    var lang = "en-US";
                    // Only the first Accept-Language entry is used, with its quality part removed.
                    // For example, "de-DE;q=0.9,en" gives "de-DE". A missing header or an unknown
                    // culture falls back to CurrentCulture.
                    var requestLangParts = HttpContext.Current.Request.Headers["Accept-Language"].Split(',');
                    if (requestLangParts.Length > 0)
                    {
                        var mainLangParts = requestLangParts[0].Split(';');
                        if (mainLangParts.Length > 0)
                            lang = mainLangParts[0];
                    }
                    expCulture = new CultureInfo(lang);
                }
                catch
                {
                    // Unknown browser culture request
                    expCulture = CultureInfo.CurrentCulture;
                }
            }

            // RowNumber increases by one per message from the starting value, and the template
            // strings keep their placeholders for the row to fill.
            newMessageList.AddRange(
                messageList.Select(oldmessage => new ExpandedMessageInfo(oldmessage)
                {
                    importanceHigh = oldmessage.importanceHigh,
                    importanceLow = oldmessage.importanceLow,
                    sortType = mmd.SortType,
                    SortAscending = mmd.SortAscending,
                    Owner = ownerUsername,
                    Mapped = mapped,
                    FromSearch = fromSearch,
                    Folder = folderName,
                    usersNow = usersNow,
                    timeZoneBias = UserInformation.GetUserTimeZoneBias(oldmessage.InternalDate),
                    RowNumber = rowNumber++,
                    additionalSizeStr = "<span class='icon attachment' title=\"{0}\"></span>",
                    importanceStr = "<span class='icon important' title=\"{0}\"></span>",
                    fwdOrRepliedStr = "<span class=\"icon {0}\" title=\"{1}\"></span>",
                    AttachmentString = GetAttachmentString(oldmessage),
                    culture = expCulture
                }));
        }

        /// <summary>
        /// Null when the metadata is null, which happens without a signed-in user.
        /// </summary>
        public UserMailSettingsData UserSettings
        {
            get
            {
                if (MMD == null)
                    return null;

                // The settings are loaded once per request and are null when there is no metadata.
                return _userSettings ?? (_userSettings = UserCache.GetUsersMailSettings(MMD.CurrentUser, MMD.CurrentUser.EmailAddress));
            }
        }
        public string MessagesText
        {
            get { return GlobalStrings.MessagesLower.SanitizeForHtml(); }
        }

        public string MessageText
        {
            get { return GlobalStrings.MessageLower.SanitizeForHtml(); }
        }

        public string UnreadText
        {
            get { return GlobalStrings.Unread.ToLower().SanitizeForHtml(); }
        }

        public string DeletedText
        {
            get { return GlobalStrings.Deleted.ToLower().SanitizeForHtml(); }
        }

        public string EscapedDomainName
        {
            get { return RenbeRix.Global.CurrentUser.Domain.SanitizeForScript(); }
        }

        public string EscapedTranslatedFolderName
        {
            get { return TranslatedFolderName.SanitizeForScript(); }
        }

        /// <summary>
        /// Read through the session on every access; GetMessagesMetaData creates fresh metadata on
        /// a miss.
        /// </summary>
        private MessagesMetaData MMD
        {
            get { return GetMessagesMetaData(sessionKey); }
        }

        /// <summary>
        /// Builds the display name of the view, checking shared first, then the special views, then
        /// automatic folders, then the user's folder list.
        /// </summary>
        private string TranslatedFolderName
        {
            get
            {
                // The name is computed once per request, because an empty result is recomputed
                // each time.
                if (!string.IsNullOrEmpty(_translatedFolderName))
                {
                    return _translatedFolderName;
                }
                // For a shared folder the connector's friendly name is used when a connector is
                // found, otherwise the raw folder name.
                if (MMD.IsShared)
                {
                    var connector = WebHelper.Current.GetUsersShareConnector(MMD.CurrentUser, SharingItem.Folder, MMD.Folder.Name);
                    _translatedFolderName = connector != null ? connector.FriendlyName : MMD.Folder.Name;
                    return _translatedFolderName;
                }
                if (MMD.ShowFlaggedItemsOnly)
                {
                    _translatedFolderName = GlobalStrings.FollowUps;
                    return _translatedFolderName;
                }
                if (MMD.ShowLinkedToTaskItemsOnly)
                {
                    _translatedFolderName = GlobalStrings.LinkedToTasks;
                    return _translatedFolderName;
                }

                if (MMD.ShowAttachmentsOnly)
                {
                    _translatedFolderName = GlobalStrings.AllAttachmentsTitle;
                    return _translatedFolderName;
                }

                // Automatic folders, as the folder reports them, take their name from a global
                // resource string.
                if (MMD.Folder.IsTranslatableAutomaticFolder)
                {
                    _translatedFolderName = ResourceManager.GetGlobalResourceString(MMD.Folder.FolderResourceID);
                    return _translatedFolderName;
                }
                else
                {
                    // Folder names are matched case-insensitively against the user's list before
                    // being untranslated, and otherwise the stored name is used.
                    foreach (var folder in UserCache.ListFolderNames(MMD.CurrentUser, MMD.CurrentUser.EmailAddress))
                    {
                        if (!folder.EqualsInvariant(MMD.Folder.Name))
                            continue;

                        _translatedFolderName = FolderNameTranslater.UnTranslate(folder);
                        break;
                    }
                    if (string.IsNullOrEmpty(_translatedFolderName))
                        _translatedFolderName = FolderNameTranslater.UnTranslate(MMD.Folder.Name);
                }

                return _translatedFolderName;
            }
        }

        /// <summary>
        /// Empty when there is no user or domain, or while impersonating; otherwise the signed-in
        /// user's domain.
        /// </summary>
        public string DomainName
        {
            get
            {
                // The domain is hidden while impersonating.
                return (MMD.CurrentUser != null && MMD.CurrentUser.Domain.HasValue() && !Global.IsImpersonating) ?
                      MMD.CurrentUser.Domain : "";
            }
        }

        /// <summary>
        /// These three read the fields SetTitle fills, so they return -1 until SetTitle has run in
        /// the request.
        /// </summary>
        public int DeletedMessagesCount
        {
            get
            {
                return deleteCount;
            }
        }

        public int TotalMessagesCount
        {
            get
            {
                return totalCount;
            }
        }

        public int UnreadMessagesCount
        {
            get
            {
                return unreadCount;
            }
        }

        /// <summary>
        /// Read fresh from the settings cache on every access.
        /// </summary>
        public bool PreviewOnRight
        {
            get
            {
                try
                {
                    return UserCache.GetUsersMailSettings(Global.CurrentUser, Global.CurrentUser.EmailAddress).PreviewOnRight;
                }
                catch
                {
                    // If the settings cannot be read, preview on the right is assumed.
                    return true;
                }
            }
        }

        /// <summary>
        /// The view flags are read from the query string on every access, defaulting to false.
        /// </summary>
        public bool IsFlaggedView
        {
            get { return Request.QueryBool("flagged", false); }
        }

        public bool IsLinkedToTasksView
        {
            get { return Request.QueryBool("linkedToTasks", false); }
        }

        public bool IsAttachmentsView
        {
            get { return Request.QueryBool("withattachments", false); }
        }

        /// <summary>
        /// A single session slot shared by every page of the session; ForwardMessages replaces its
        /// contents before each forwardmany.
        /// </summary>
        protected List<uint> SelectedUidsForForward
        {
            get
            {
                if (Session["SelectedUidsForForward"] == null)
                    Session["SelectedUidsForForward"] = new List<uint>();
                return (List<uint>)Session["SelectedUidsForForward"];
            }
        }

        public string sessionKey
        {
            get
            {
                // The key is created on first use and kept in a hidden field, so later postbacks
                // find the same session metadata.
                if (SessionKey.Value.IsNullOrEmpty())
                    SessionKey.Value = Guid.NewGuid().ToString("n");
                return SessionKey.Value;
            }
        }

        public string AttachmentsText
        {
            get { return GlobalStrings.Attachments; }
        }

        /// <summary>
        /// One group of selected UIDs for a single folder and owner address, built by
        /// GetSelectedMessages.
        /// </summary>
        private sealed class MessageList
        {
            public readonly string folder;
            public readonly string owner;
            /// <summary>
            /// UIDs are added in the order their row ids were given.
            /// </summary>
            public readonly List<uint> selected = new List<uint>();

            public MessageList(string folder, string owner)
            {
                this.folder = folder;
                this.owner = owner;
            }
        }
    }
}
