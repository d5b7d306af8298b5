/*
 * Builds the notes side-panel tree: a My Notes root with All Notes, colour filters and
 * per-category links. When enterprise features and domain notes sharing allow it, one similar
 * branch is added for each notes share the user is connected to. Each leaf points at frmNotes.aspx
 * with query options and loads it on the client through UpdateFrame. Page_Load builds the tree on
 * each request, and OnPreRender then applies toggle handling and expands the node for the current
 * page.
 */
using System;
using System.Data;
using System.Linq;
using System.Web;
using System.Web.Caching;
using System.Web.Security;
using System.Web.SessionState;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Xml.Linq;
using EvbeDex.HyperControls;
using EvbeDex.ZallaLio.Remoting;
using ZallaLio.RemoteInterface.Sharing;
using EvbeDex.Web;
using RenbeRix.HelperClasses;
using RenbeRix.HelperClasses.Users;
using EvbeDex.Common.XSS;
using ZallaLio.RemoteInterface.DataClasses;

namespace RenbeRix.UserControls.PanelBarTemplates
{
    public partial class Notes : SmarterPanelItem
    {
        protected void Page_Load(object sender, EventArgs e)
        {
            HeaderText.Text = PanelText;

            treeNotes.Options.ClientExpanded = "RecordTreeExpanded";
            treeNotes.Options.ClientCollapsed = "RecordTreeCollapsed";
            treeNotes.Options.imagePath = WebPath.ImagesPath(Page.Theme) + "16x16/";

            Notes_Load();
        }

        protected override void OnPreRender(EventArgs e)
        {
            // Runs after Load has built the tree, so the toggle handling and the search for the
            // node matching PageURL see every node. The node found here is not used afterwards.
            PerformTreeToggle(treeNotes, Session, "Notes");
            HyperTreeViewNode node;
            FindAndExpandCurrentNode(treeNotes.Nodes, PageURL, out node);

            base.OnPreRender(e);
        }

        private HyperTreeViewNode CreateNode(string Text, string Image, string url)
        {
            HyperTreeViewNode node = new HyperTreeViewNode();
            node.Text = Text;
            node.ImageName = Image;
            node.NavigateUrl = url;
            // Only nodes with a URL get a click command. Null or empty URLs make plain grouping
            // nodes, such as the colour and category headers.
            if (url.HasValue())
                node.ClientSideCommand = "UpdateFrame('" + XSSHelper.SanitizeForScript(url) + "');";
            return node;
        }

        private void AddSubItems(HyperTreeViewNode node, string url, bool isShared, ShareConnectorData share)
        {
            node.Nodes.Add(CreateNode(GlobalString("MENU_AllNotes"),"AllNotes.gif",url));
            AddColors(node, url);
            string username = Global.CurrentUser.EmailAddress;
            // A shared branch with no share data gets only All Notes and the colours. Otherwise
            // categories are read for the share owner's address rather than the current user's.
            if (isShared && share == null)
                return;
            else if (isShared)
                username = share.OwnerUsername + "@" + Global.CurrentUser.domain;

            string[] cats = UserCache.GetUsersCategories(Global.CurrentUser, username);
            // With no categories, the By Category header is left out entirely.
            if (cats.Length == 0)
                return;

            HyperTreeViewNode catsNode = CreateNode(GlobalString("MENU_ByCategory"), "categories.gif", "");
            node.Nodes.Add(catsNode);
            catsNode.Nodes.Add(CreateNode(GlobalStrings.NoCategory, "folder.gif", url + "&nocategory=true"));
            foreach (string cat in cats)
                catsNode.Nodes.Add(CreateNode(cat, "folder.gif", url + "&category=" + HttpUtility.UrlEncode(cat)));
            
        }

        private void AddColors(HyperTreeViewNode parent, string url)
        {
            HyperTreeViewNode colorNode = CreateNode(GlobalString("MENU_Color"), "ByColor.gif", null);
            parent.Nodes.Add(colorNode);
            colorNode.Nodes.Add(CreateNode(GlobalString("MENU_White"),"notes-mapped.gif", url + "&color=white"));
            colorNode.Nodes.Add(CreateNode(GlobalString("MENU_Yellow"),"YellowNote.gif", url + "&color=yellow"));
            colorNode.Nodes.Add(CreateNode(GlobalString("MENU_Pink"),"PinkNote.gif", url + "&color=pink"));
            colorNode.Nodes.Add(CreateNode(GlobalString("MENU_Green"),"GreenNote.gif", url + "&color=green"));
            colorNode.Nodes.Add(CreateNode(GlobalString("MENU_Blue"),"BlueNote.gif", url + "&color=blue"));
        }

        private void Notes_Load()
        {
            HyperTreeViewNode node = CreateNode(GlobalStrings.MyNotes, "mynotes.gif", "");
            node.Expanded = true;
            treeNotes.Nodes.Add(node);
            // mapped=false marks the user's own notes. Shared branches below use mapped=true
            // together with the owner and the friendly name.
            string url = WebPath.VirtualAppPath + "Main/frmNotes.aspx?mapped=false";
            AddSubItems(node, url, false, null);

            if (!CustomMailPage.HasEnterpriseFunctionality)
                return;

            // get the users sharing, and add the option for them
            DomainSettingsData dsd = UserCache.GetDomainSettings(Global.CurrentUser, Global.CurrentUser.domain);
            if (!dsd.sharedNotes)
                return;

            ShareConnectorData[] shares = UserCache.GetUsersShareConnectors(Global.CurrentUser);
            if (shares == null) 
                return;
            // Only share connectors of the notes type become branches, and each is added as a
            // top-level node beside My Notes.
            foreach (ShareConnectorData share in shares.Where(share => share.ShareType == SharingItem.Notes))
            {
                url = WebPath.VirtualAppPath + "Main/frmNotes.aspx?mapped=true&user=" + MakeUrlSafe(share.OwnerUsername) + "&friendlyName=" + MakeUrlSafe(share.FriendlyName);
                HyperTreeViewNode sharedNode = CreateNode(share.FriendlyName, "notes-mapped.gif", null);
                treeNotes.Nodes.Add(sharedNode);
                AddSubItems(sharedNode, url, true, share);
            }
        }
    }
}
