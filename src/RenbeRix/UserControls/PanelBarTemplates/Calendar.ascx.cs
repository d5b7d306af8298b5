/*
 * Builds the calendar navigation panel as a tree of links to calendar pages. The tree holds the
 * user's own calendar and, when licensing and domain settings allow, one branch for each calendar
 * shared with the user. Page_Load sets the tree's client callbacks and image path, then calls
 * Calendars_Load, which builds every node through CreateNode using URLs from GetCalendarUrl.
 * OnPreRender runs after the tree is filled and hands it to the base class's PerformTreeToggle and
 * FindAndExpandCurrentNode.
 */
using System;
using System.Linq;
using System.Web;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using RenbeRix.HelperClasses;
using RenbeRix.HelperClasses.Users;
using EvbeDex.Web;
using EvbeDex.Web.Controls;
using EvbeDex.HyperControls;
using EvbeDex.ZallaLio.Remoting;
using ZallaLio.RemoteInterface.Sharing;
using ZallaLio.RemoteInterface.DataClasses;

namespace RenbeRix.UserControls.PanelBarTemplates
{
    public class Calendar : EvbeDex.Web.SmarterPanelItem
    {
        protected Literal HeaderText;											  // The header text placed in the top bar of the panel
        protected HyperMenu menuCal;												  // The calendar menu control
        protected HyperMenuItem menuGlobalNew;									  // The new dropdown menu
        protected HyperTreeView treeCal;										  // The sharing tree
        protected HtmlGenericControl Footer;									  // The footer section
        protected ScriptBlock ScriptBlock1;									  // The script block that contains the JS tooltips

        /// <summary>
        /// Sets up the sharing tree panel control
        /// </summary>
        protected void Page_Load(object sender, EventArgs e)
        {

            // These are the names of client-side script functions that the tree calls when a node
            // is expanded or collapsed.
            treeCal.Options.ClientExpanded = "RecordTreeExpanded";
            treeCal.Options.ClientCollapsed = "RecordTreeCollapsed";
            treeCal.Options.imagePath = WebPath.ImagesPath(this.Page.Theme) + "16x16/";

            // The tree must be filled here, before OnPreRender works on its nodes.
            Calendars_Load();
        }

        /// <summary>
        /// A node built with an empty url gets no click command, so it only groups its children.
        /// The "My Calendar" node and each share header are built this way.
        /// </summary>
        private HyperTreeViewNode CreateNode(string Text, string Image, string url)
        {
            HyperTreeViewNode node = new HyperTreeViewNode { Text = Text, ImageName = Image, NavigateUrl = url };

            if (url.HasValue())
                node.ClientSideCommand = "UpdateFrame('" + url + "');";

            return node;
        }

        protected override void OnPreRender(EventArgs e)
        {
            // The key "Cal" is passed together with the session to PerformTreeToggle.
            PerformTreeToggle(treeCal, Session, "Cal");

            HyperTreeViewNode selectedNode;
            // The tree is matched against PageURL; the node it returns is not used here.
            FindAndExpandCurrentNode(treeCal.Nodes, PageURL, out selectedNode);

            base.OnPreRender(e);
        }

        private void Calendars_Load()
        {
            HeaderText.Text = PanelText;
            
            // An empty url makes this a grouping node with no link.
            HyperTreeViewNode myCalendarNode = CreateNode(GlobalStrings.MyCalendar, "MyCalendar.gif", "");
            myCalendarNode.Expanded = true;

            // Add the calendar summary tree view selection options
            treeCal.Nodes.Add(myCalendarNode);

            menuCal.Options.ClearFloat = true;

            CreateGlobalNewMenu(menuGlobalNew, false);

            // For example, GetCalendarUrl("Today", false, "") returns VirtualAppPath +
            // "Main/Calendar/frmOverview.aspx?mapped=False&range=today", because bool.ToString()
            // gives "False".
            myCalendarNode.Nodes.Add(CreateNode(GlobalStrings.Daily, "Today.gif", GetCalendarUrl("Today", false, "")));
            myCalendarNode.Nodes.Add(CreateNode(GlobalStrings.Weekly, "CalendarWeek.gif", GetCalendarUrl("ThisWeek", false, "")));
            myCalendarNode.Nodes.Add(CreateNode(GlobalStrings.Monthly, "CalendarMonth.gif", GetCalendarUrl("ThisMonth", false, "")));
            myCalendarNode.Nodes.Add(CreateNode(GlobalString("MENU_UpcomingEvents"), "Upcoming.gif", GetCalendarUrl("UpcomingEvent", false, "")));
            // "All events" links straight to frmEvents.aspx instead of going through
            // GetCalendarUrl.
            myCalendarNode.Nodes.Add(CreateNode(GlobalString("MENU_AllEvents"), "AllEvents.gif", WebPath.VirtualAppPath + "Main/Calendar/frmEvents.aspx"));

            // License Check: Is this interface licensed?
            if (!LicensingHelper.Details.HasEnterpriseFunctionality)
                return;

            // Each check below returns early, so the user's own calendar branch stays in place
            // even when no shared branches are added.
            DomainSettingsData domainSettings = UserCache.GetDomainSettings(Global.CurrentUser, Global.CurrentUser.domain);
            if (!domainSettings.sharedCalendars)
                return;

            ShareConnectorData[] shareConnectors = UserCache.GetUsersShareConnectors(Global.CurrentUser);
            if (shareConnectors == null)
                return;

            HyperTreeViewNode shareNode;
            // Only shares of type Calendar are used. Each one becomes a top-level node beside "My
            // Calendar".
            foreach(ShareConnectorData share in shareConnectors.Where(sh => sh.ShareType == SharingItem.Calendar))
            {
                shareNode = CreateNode(share.FriendlyName, "calendar-mapped.gif", "");
                treeCal.Nodes.Add(shareNode);

                // Add the calendar summary tree view selection options
                shareNode.Nodes.Add(CreateNode(GlobalStrings.Daily, "Today.gif", GetCalendarUrl("Today", true, "&user=" + HttpUtility.UrlEncode(share.OwnerUsername) + "&friendlyName=" + HttpUtility.UrlEncode(share.FriendlyName))));
                // qsMapped starts with "&" because GetCalendarUrl inserts it right after the
                // mapped value. This gives, for example,
                // "?mapped=True&user=...&friendlyName=...&range=week".
                shareNode.Nodes.Add(CreateNode(GlobalStrings.Weekly, "CalendarWeek.gif", GetCalendarUrl("ThisWeek", true, "&user=" + HttpUtility.UrlEncode(share.OwnerUsername) + "&friendlyName=" + HttpUtility.UrlEncode(share.FriendlyName))));
                shareNode.Nodes.Add(CreateNode(GlobalStrings.Monthly, "CalendarMonth.gif", GetCalendarUrl("ThisMonth", true, "&user=" + HttpUtility.UrlEncode(share.OwnerUsername) + "&friendlyName=" + HttpUtility.UrlEncode(share.FriendlyName))));
                shareNode.Nodes.Add(CreateNode(GlobalString("MENU_UpcomingEvents"), "Upcoming.gif", GetCalendarUrl("UpcomingEvent", true, "&user=" + HttpUtility.UrlEncode(share.OwnerUsername) + "&friendlyName=" + HttpUtility.UrlEncode(share.FriendlyName))));
                // The shared "All events" link passes the owner as user with mapped=true in
                // lowercase, and it sends no friendlyName.
                shareNode.Nodes.Add(CreateNode(GlobalString("MENU_AllEvents"), "AllEvents.gif", WebPath.VirtualAppPath + "Main/Calendar/frmEvents.aspx?user=" + HttpUtility.UrlEncode(share.OwnerUsername) + "&mapped=true"));
            }
        }

        /// <summary>
        /// Maps a range keyword to an overview URL. qsMapped is inserted between the mapped flag
        /// and the range parameter.
        /// </summary>
        private string GetCalendarUrl(string param, bool isMapped, string qsMapped)
        {
            string url = "";
            // ToUpper makes the match case-insensitive. A keyword that matches no case leaves url
            // empty, and CreateNode then builds a node with no click command.
            switch (param.ToUpper())
            {
                case "TODAY":
                    url = WebPath.VirtualAppPath + "Main/Calendar/frmOverview.aspx?mapped=" + isMapped.ToString() + qsMapped + "&range=today";
                    break;
                case "THISWEEK":
                    url = WebPath.VirtualAppPath + "Main/Calendar/frmOverview.aspx?mapped=" + isMapped.ToString() + qsMapped + "&range=week";
                    break;
                case "THISMONTH":
                    url = WebPath.VirtualAppPath + "Main/Calendar/frmOverview.aspx?mapped=" + isMapped.ToString() + qsMapped + "&range=month";
                    break;
                case "UPCOMINGEVENT":
                    url = WebPath.VirtualAppPath + "Main/Calendar/frmOverview.aspx?mapped=" + isMapped.ToString() + qsMapped + "&range=upcoming";
                    break;
            }
            return url;
        }
    }
}
