/*
 * Builds the tasks panel's navigation tree. Tasks_Load adds a "my tasks" root and, when enterprise
 * functionality and domain task sharing are on, one root for each task share connector.
 * AddSubItems and AddStatus hang "all tasks", status and category child nodes under each root, and
 * each of these links to frmTasks.aspx with extra query parameters. Page_Load sets up the header,
 * menu and tree options before it fills the tree. OnPreRender then works on the filled tree,
 * passing it to PerformTreeToggle and looking for the node that matches PageURL.
 */
using System;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;

using EvbeDex;
using EvbeDex.HyperControls;
using EvbeDex.Web;

using RenbeRix.HelperClasses;
using RenbeRix.HelperClasses.Users;
using EvbeDex.ZallaLio.Remoting;
using ZallaLio.RemoteInterface.Sharing;
using ZallaLio.RemoteInterface.DataClasses;

namespace RenbeRix.UserControls.PanelBarTemplates
{
    public partial class Tasks : SmarterPanelItem
    {
        protected void Page_Load(object sender, EventArgs e)
        {
            HeaderText.Text = PanelText;
            
            menuTasks.Options.ClearFloat = true;

            CreateGlobalNewMenu(menuGlobalNew, false);
            treeTask.Options.ClientExpanded = "RecordTreeExpanded";
            treeTask.Options.ClientCollapsed = "RecordTreeCollapsed";
            treeTask.Options.imagePath = WebPath.ImagesPath(Page.Theme) + "16x16/";

            Tasks_Load();
        }

        protected override void OnPreRender(EventArgs e)
        {
            PerformTreeToggle(treeTask, Session, "Task");

            HyperTreeViewNode hitNode;
            FindAndExpandCurrentNode(treeTask.Nodes, PageURL, out hitNode);
            
            base.OnPreRender(e);
        }

        private HyperTreeViewNode CreateNode(string Text, string Image, string url)
        {
            HyperTreeViewNode node = new HyperTreeViewNode() { Text = Text, ImageName = Image, NavigateUrl = url };

            // Only linked nodes get the UpdateFrame script; the Status and By Category group nodes
            // pass an empty url.
            if (url.HasValue())
                node.ClientSideCommand = "UpdateFrame('" + url + "');";

            return node;
        }

        private void AddSubItems(HyperTreeViewNode node, string url, bool isShared, ShareConnectorData share)
        {
            node.Nodes.Add(CreateNode(GlobalString("MENU_AllTasks"), "AllTasks.gif", url));
            AddStatus(node, url);

            // Categories are read for the signed-in user's own address unless the root belongs to
            // a share.
            string username = Global.CurrentUser.EmailAddress;

            // A shared root without connector data stops after the All Tasks and Status nodes,
            // since there is no owner to read categories for.
            if (isShared && share == null)
                return;

            if (isShared)
                username = share.OwnerUsername + "@" + Global.CurrentUser.domain;

            string[] categories = UserCache.GetUsersCategories(Global.CurrentUser, username);

            // With no categories, the By Category group is left out entirely.
            if (categories.Length == 0)
                return;

            HyperTreeViewNode categoryNode = CreateNode(GlobalString("MENU_ByCategory"), "categories.gif", "");
            node.Nodes.Add(categoryNode);

            // The root url already holds a '?', so extra parameters are appended with '&'; a "no
            // category" entry comes before the named categories.
            categoryNode.Nodes.Add(CreateNode(GlobalStrings.NoCategory, "folder.gif", url + "&nocategory=true"));

            foreach (string cat in categories)
                categoryNode.Nodes.Add(CreateNode(cat, "folder.gif", url + "&category=" + MakeUrlSafe(cat)));
        }

        private void AddStatus(HyperTreeViewNode parent, string url)
        {
            HyperTreeViewNode statusNode = CreateNode(GlobalString("MENU_Status"), "Status_Diagnostic.gif", "");
            parent.Nodes.Add(statusNode);

            statusNode.Nodes.Add(CreateNode(GlobalString("MENU_Upcoming"), "Upcoming.gif", url + "&statusType=Upcoming"));
            statusNode.Nodes.Add(CreateNode(GlobalString("MENU_Incomplete"), "Incomplete.gif", url + "&statusType=Incomplete"));
            statusNode.Nodes.Add(CreateNode(GlobalStrings.Completed, "Complete.gif", url + "&statusType=Completed"));
        }

        private void Tasks_Load()
        {
            HyperTreeViewNode myNode = CreateNode(GlobalStrings.MyTasks, "MyTasks.gif", "");
            myNode.Expanded = true;
            treeTask.Nodes.Add(myNode);

            // The user's own tasks use mapped=false, while share roots below use mapped=true plus
            // the owner and friendly name.
            AddSubItems(myNode, WebPath.VirtualAppPath + "Main/frmTasks.aspx?mapped=false", false, null);

            // Shares are added only when enterprise functionality is present, the domain allows
            // shared tasks, and the connector list is not null.
            if (CustomMailPage.HasEnterpriseFunctionality == false)
                return;

            DomainSettingsData ds = UserCache.GetDomainSettings(Global.CurrentUser, Global.CurrentUser.domain);
            if (ds.sharedTasks == false)
                return;

            ShareConnectorData[] shares = UserCache.GetUsersShareConnectors(Global.CurrentUser);
            if (shares == null)
                return;

            HyperTreeViewNode pNode;
            string url;
            foreach (ShareConnectorData share in shares)
            {
                // Connectors of other share types get no node.
                if (share.ShareType == SharingItem.Tasks)
                {
                    pNode = CreateNode(share.FriendlyName, "tasks-mapped.gif", "");
                    treeTask.Nodes.Add(pNode);

                    url = WebPath.VirtualAppPath + "Main/frmTasks.aspx?mapped=true&user=" + MakeUrlSafe(share.OwnerUsername) + "&friendlyName=" + MakeUrlSafe(share.FriendlyName);
                    AddSubItems(pNode, url, true, share);
                }
            }
        }
    }
}
