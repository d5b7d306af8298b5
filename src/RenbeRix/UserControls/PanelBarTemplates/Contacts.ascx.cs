using System;
using System.Linq;
using System.Web;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using RenbeRix.HelperClasses;
using EvbeDex.Web;
using EvbeDex.Web.Controls;
using EvbeDex.HyperControls;
using EvbeDex.ZallaLio.Remoting;
using ZallaLio.RemoteInterface.Sharing;
using ZallaLio.RemoteInterface.DataClasses;
using RenbeRix.HelperClasses.Users;

namespace RenbeRix.UserControls.PanelBarTemplates
{
    /// <summary>
    /// Sidebar panel that builds the contacts tree: personal contacts always, then the global
    /// address list and contacts shared by others only when the licence and domain settings allow
    /// them.
    /// </summary>
    public class Contacts : EvbeDex.Web.SmarterPanelItem
    {
        protected Literal HeaderText;                       // The header text placed in the top bar of the panel
        protected HyperMenu menuContacts;                      // The contacts menu control
        protected HyperMenuItem menuGlobalNew;                 // The new dropdown menu
        protected HyperTreeView treeCon;                       // The sharing tree
        protected HtmlGenericControl Footer;                // The footer section
        protected ScriptBlock ScriptBlock1;                 // The script block that contains the JS tooltips

        /// <summary>
        /// Sets up the sharing tree panel control
        /// </summary>
        protected void Page_Load(object sender, EventArgs e)
        {
            HeaderText.Text = PanelText;

            treeCon.Options.ClientExpanded = "RecordTreeExpanded";
            treeCon.Options.ClientCollapsed = "RecordTreeCollapsed";
            treeCon.Options.imagePath = WebPath.ImagesPath(this.Page.Theme) + "16x16/";

            menuContacts.Options.ClearFloat = true;

            CreateGlobalNewMenu(menuGlobalNew, false);

            Contacts_Load();
        }

        /// <summary>
        /// Runs after Page_Load has filled the tree, so the toggle and selection steps see every
        /// node.
        /// </summary>
        protected override void OnPreRender(EventArgs e)
        {
            // Applies the expand or collapse state kept in session under the "Con" key to the
            // finished tree.
            PerformTreeToggle(treeCon, Session, "Con");

            HyperTreeViewNode selectedNode;
            // Expands the path to the node whose url matches the current page; the found node
            // itself is not used here.
            FindAndExpandCurrentNode(treeCon.Nodes, PageURL, out selectedNode);

            base.OnPreRender(e);
        }

        /// <summary>
        /// Adds the sub-items to an address book node: the "all contacts" item and,
        /// when the owner has categories, a category node with one item per category.
        /// </summary>
        /// <param name="node">The node to add sub-items to</param>
        /// <param name="url">The base url of the contacts page that shows the actual data</param>
        private void AddSubItems(HyperTreeViewNode node, string url, bool isShared, ShareConnectorData share)
        {
            node.Nodes.Add(CreateNode(GlobalString("MENU_AllContacts"), "allContacts.gif", url));

            // Get the users list of categories
            string username = Global.CurrentUser.EmailAddress;
            // A shared book without a share connector gets only the "all contacts" item, since
            // there is no owner whose categories can be looked up.
            if (isShared && share == null)
                return;

            // Shared owners are named without a domain, so the current user's domain is appended
            // to form the address for the category lookup.
            if (isShared)
                username = share.OwnerUsername + "@" + Global.CurrentUser.domain;

            string[] categories = UserCache.GetUsersCategories(Global.CurrentUser, username);
            // An owner with no categories gets no "by category" node at all, rather than one
            // holding only the no-category item.
            if (categories.Length == 0)
                return;

            HyperTreeViewNode categoriesNode = CreateNode(GlobalString("MENU_ByCategory"), "categories.gif", "");
            node.Nodes.Add(categoriesNode);
            categoriesNode.Nodes.Add(CreateNode(GlobalStrings.NoCategory, "folder.gif", url + "&nocategory=true"));
            foreach (string category in categories)
            {
                // Categories are url encoded so names with spaces or ampersands do not break the
                // query string.
                categoriesNode.Nodes.Add(CreateNode(category, "folder.gif", url + "&category=" + HttpUtility.UrlEncode(category)));
            }
        }

        private HyperTreeViewNode CreateNode(string Text, string Image, string url)
        {
            HyperTreeViewNode node = new HyperTreeViewNode { Text = Text, ImageName = Image, NavigateUrl= url };

            // Grouping nodes with an empty url get no client command, so clicking them does not
            // load the frame.
            if (url.HasValue())
                node.ClientSideCommand = "UpdateFrame('" + url + "');";

            return node;
        }


        /// <summary>
        /// Creates the SharingTree
        /// </summary>
        private void Contacts_Load()
        {
            HyperTreeViewNode myContactsNode = CreateNode(GlobalStrings.MyContacts, "contacts.gif", "");
            myContactsNode.Expanded = true;
            treeCon.Nodes.Add(myContactsNode);
            AddSubItems(myContactsNode, WebPath.VirtualAppPath + "Main/frmContacts.aspx?mapped=false&friendlyName=" + MakeUrlSafe(GlobalStrings.MyContacts), false, null);

            // License Check: Is this interface licensed?
            if (!LicensingHelper.Details.HasEnterpriseFunctionality)
                return;

            DomainSettingsData domainSettings = UserCache.GetDomainSettings(Global.CurrentUser, Global.CurrentUser.domain);

            if (domainSettings.sharedGlobalAddressList)
            {
                HyperTreeViewNode galNode = CreateNode(GlobalStrings.GlobalAddressList, "contacts-mapped.gif", "");
                treeCon.Nodes.Add(galNode);
                AddSubItems(galNode, WebPath.VirtualAppPath + "Main/frmGAL.aspx?ab=global&mapped=true&friendlyName=" + MakeUrlSafe(GlobalStrings.GlobalAddressList), true, null);
            }

            if (domainSettings.sharedContacts)
            {
                ShareConnectorData[] shareConnectors = UserCache.GetUsersShareConnectors(Global.CurrentUser);
                // Returning here ends the whole load; nothing is added after the shared contacts
                // block.
                if (shareConnectors == null)
                    return;

                // Connectors of other share types, such as calendars, are skipped here.
                foreach (ShareConnectorData share in shareConnectors.Where(sh => sh.ShareType == SharingItem.AddressBook))
                {
                    HyperTreeViewNode shareNode = CreateNode(share.FriendlyName, "contacts-mapped.gif", "");
                    treeCon.Nodes.Add(shareNode);
                    AddSubItems(shareNode, WebPath.VirtualAppPath + "Main/frmContacts.aspx?mapped=true&user=" + MakeUrlSafe(share.OwnerUsername) + "&friendlyName=" + MakeUrlSafe(share.FriendlyName), true, share);
                }
            }
        }

    }
}
