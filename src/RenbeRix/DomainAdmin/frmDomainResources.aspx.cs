/*
 * Lists the current domain's shared resources in a searchable grid and lets an admin delete them
 * or open a rename popup. Every handler ends by rebuilding the grid through GenerateGrid, which
 * reads resources and their share counts from the remote server and filters them by the search
 * text kept in session. Deleting first clears the share-connector cache of every user who could
 * see each resource, whether shared to a user directly or through a group, and only then removes
 * the resource.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using ZallaLio.Config;
using EvbeDex.HyperControls;
using EvbeDex.Web;
using RenbeRix.HelperClasses;

namespace RenbeRix.DomainAdmin
{
    public class frmDomainResources : RenbeRix.HelperClasses.CustomPage
    {
        protected EvbeDex.Web.WebControls.MenuBar menuDomainResources;
        protected EvbeDex.Web.WebControls.MenuItem btnAdd;
        protected EvbeDex.Web.WebControls.MenuItem btnEdit2;
        protected EvbeDex.Web.WebControls.MenuItem btnDelete2;
        protected EvbeDex.Web.WebControls.MenuItem btnRename;
        protected EvbeDex.Web.WebControls.MenuContext contextDomainResource;
        protected RenbeRix.UserControls.SearchBar SearchBar;
        protected System.Web.UI.UpdatePanel UpdatePanel1;
        protected System.Web.UI.WebControls.LinkButton lnkRefresh;
        protected EvbeDex.HyperControls.HyperGrid HyperGrid1;

        /// <summary>
        /// Kept in session rather than view state, so the last search survives leaving and
        /// returning to the page; a missing entry reads as an empty string, which matches every
        /// name.
        /// </summary>
        private string SearchString { get { return Session["LastAliasSearchString"] == null ? string.Empty : (string)Session["LastAliasSearchString"]; } set { Session["LastAliasSearchString"] = value; } }

        protected override void OnInit(EventArgs e)
        {
            // Handlers are attached before base.OnInit so they are registered before the page's
            // Load and postback events fire.
            SearchBar.DoSearch += btnGo_Click;
            SearchBar.ClearSearch += btnClear_Click;
            base.Load += Page_Load;
            btnDelete2.Click += btnDelete_Click;
            lnkRefresh.Click += lnkRefresh_Click;
            btnRename.Click += btnRename_Click;
            base.OnInit(e);
        }

        private void Page_Load(object sender, EventArgs e)
        {
            Title = RenbeRix.HelperClasses.GlobalStrings.SharedResources;
            // Right-clicking a grid row offers the edit and delete menu items as a context menu.
            contextDomainResource.CreateContext(HyperGrid1, new object[] { btnEdit2, btnDelete2 });
            ShowGridFooter = true;

            if (!IsPostBack)
            {
                SearchBar.TextBox.Text = SearchString;
                GenerateGrid();
            }
            // A postback whose event target is the search button's client id reruns the search
            // here as well.
            if (Request.Form["__EVENTTARGET"] != null && Request.Form["__EVENTTARGET"] == "ctl00_SPH_btnGo")
            {
                btnGo_Click(null, null);
            }
        }

        private void btnDelete_Click(object sender, EventArgs e)
        {
            try
            {
                // CheckedRows yields resource ids, because the checkbox column is bound to
                // TypeData, which holds resource.id.
                foreach (string resource in HyperGrid1.CheckedRows)
                {
                    ZallaLio.RemoteInterface.Sharing.ShareUser[] shares = RemoteWrapper.GetDomainResourceShares(Global.CurrentUser, Global.CurrentUser.Domain, resource);
                    foreach (ZallaLio.RemoteInterface.Sharing.ShareUser shareUser in shares)
                    {
                        // A share names either a single user or a group; a user name is qualified
                        // with the current domain before the lookup.
                        if (shareUser.User != null)
                            HelperClasses.Users.UserCache.InvalidateGetUsersShareConntectors(RemoteWrapper.GetUser(Global.CurrentUser, shareUser.User + "@" + Global.CurrentUser.Domain));
                        else
                        {
                            List<ZallaLio.RemoteInterface.DataClasses.UserData> users = new List<ZallaLio.RemoteInterface.DataClasses.UserData>();
                            ZallaLio.RemoteInterface.DataClasses.UserGroup group = RemoteWrapper.GetUserGroup(Global.CurrentUser, Global.CurrentUser.Domain, shareUser.Group);
                            // Group types other than these three add no users, so no cache is
                            // cleared for them.
                            switch (group.Type)
                            {
                                case ZallaLio.RemoteInterface.DataClasses.UserGroupType.Administrator:
                                    users.AddRange(RemoteWrapper.ListUsers(Global.CurrentUser, Global.CurrentUser.Domain).Where(p => p.SecurityFlags.IsDomainAdmin));
                                    break;
                                case ZallaLio.RemoteInterface.DataClasses.UserGroupType.Everyone:
                                    users.AddRange(RemoteWrapper.ListUsers(Global.CurrentUser, Global.CurrentUser.Domain));
                                    break;
                                case ZallaLio.RemoteInterface.DataClasses.UserGroupType.Custom:
                                    // Custom groups list bare user names, each qualified with the
                                    // current domain and fetched one remote call at a time.
                                    users.AddRange(group.UserNames.Select(p => RemoteWrapper.GetUser(Global.CurrentUser, p + "@" + Global.CurrentUser.Domain)));
                                    break;
                            }

                            foreach (ZallaLio.RemoteInterface.DataClasses.UserData user in users)
                                HelperClasses.Users.UserCache.InvalidateGetUsersShareConntectors(user);
                        }
                    }

                    // Each resource is deleted only after its users' caches are cleared; if any
                    // call throws, the remaining checked rows are left untouched and the error is
                    // shown.
                    RemoteWrapper.DeleteDomainResource(Global.CurrentUser, Global.CurrentUser.Domain, resource);
                }

                GenerateGrid();
            }
            catch (Exception ex)
            {
                // Only the message is shown; resources processed before the failure stay deleted.
                ResultFailure = ex.Message;
                GenerateGrid();
            }
        }

        private void btnRename_Click(object sender, EventArgs e)
        {
            // Renaming works on one resource at a time, so more than one checked row, or no row
            // at all, is rejected with an error.
            if (HyperGrid1.CheckedRows.Count > 1 || (HyperGrid1.CheckedRows.Count == 0 && string.IsNullOrEmpty(HyperGrid1.SelectedRow)))
            {
                ResultFailure = RenbeRix.HelperClasses.GlobalStrings.EditErrorText;
                GenerateGrid();
                return;
            }

            // SelectedRow wins over the checkboxes; with no selection and CheckedRows ["r1"], the
            // id is "r1".
            string resourceID = string.IsNullOrEmpty(HyperGrid1.SelectedRow) ? HyperGrid1.CheckedRows[0] : HyperGrid1.SelectedRow;
            // The id is URL-escaped, then JavaScript-escaped, so it cannot break out of the quoted
            // script string; the popup opens at 450 by 250 and is handed UpdateGrid as its
            // callback.
            ScriptManager.RegisterStartupScript(this, typeof(Page), "RenameResource", string.Format("SpawnHyperWindow('{0}UserControls/Popups/frmRenameResource.aspx?resourceID={1}',450,250,UpdateGrid);", VPath, HttpUtility.JavaScriptStringEncode(Uri.EscapeDataString(resourceID ?? string.Empty))), true);
            GenerateGrid();
        }

        private void lnkRefresh_Click(object sender, EventArgs e)
        {
            GenerateGrid();
        }

        private void btnGo_Click(object sender, EventArgs e)
        {
            SearchString = SearchBar.TextBox.Text.Trim();
            GenerateGrid();
        }

        private void btnClear_Click(object sender, EventArgs e)
        {
            SearchString = string.Empty;
            GenerateGrid();
        }

        /// <summary>
        /// Raised by the grid itself when it needs its data rebound, for example after sorting or
        /// paging.
        /// </summary>
        protected void HyperGrid1_RegenerateGrid(object sender, EventArgs args)
        {
            GenerateGrid();
        }

        [SmartAssembly.Attributes.DoNotObfuscateType]
        private class ResourceData
        {
            public string Image { get; set; }
            public string Name { get; set; }
            public string Resource { get; set; }
            public int NumPermissions { get; set; }
            public string TypeData { get; set; }
            public string RemoveLink { get; set; }
            public string EditUrl { get; set; }
        }

        /// <summary>
        /// Makes one remote call for the resource list plus one per matching resource to count its
        /// shares, so cost grows with the number of resources.
        /// </summary>
        private void GenerateGrid()
        {
            ShowGridFooter = true;
            HyperGrid1.Columns = new List<HGDataColumn>
            {
                    new HGUrlColumn("EditUrl", WebPath.VirtualAppPath + "Main/{0}"),
                    new HGCheckBoxColumn("TypeData"),
                    new HGDataColumn("Name", RenbeRix.HelperClasses.GlobalStrings.Resource),
                    new HGDataColumn("Resource", RenbeRix.HelperClasses.GlobalStrings.Type) {HorizontalAlign = System.Web.UI.WebControls.HorizontalAlign.Center},
                    new HGNumberColumn("NumPermissions", RenbeRix.HelperClasses.GlobalStrings.NumPermissions) {HorizontalAlign = System.Web.UI.WebControls.HorizontalAlign.Center},
            };

            // Double-clicking a row follows the same URL as the first column.
            HyperGrid1.DoubleClickUrlColumn = (HGUrlColumn)HyperGrid1.Columns[0];
            // The search text is lowered before the comparison; an empty search string keeps every
            // resource.
            var data = RemoteWrapper.GetDomainResources(Global.CurrentUser, Global.CurrentUser.Domain).Where(resource => resource.name.ContainsInvariant(SearchString.ToLowerInvariant())).Select(resource => new ResourceData
            {
                Name = resource.name,
                Image = "<span class='inline-icon'><span class='icon icon-calendarmonth'></span></span>",
                Resource = resource.type.EqualsInvariant("calendar") ? RenbeRix.HelperClasses.GlobalStrings.Calendar : resource.type,
                TypeData = resource.id,
                EditUrl = string.Format("frmSharingPermissions.aspx?domainresource=true&type={0}&data={1}&isRoom={2}", resource.type, resource.id, resource.isRoom.ToString()),
                NumPermissions = RemoteWrapper.GetDomainResourceShares(Global.CurrentUser, Global.CurrentUser.Domain, resource.id).Length
            }).ToArray();
            HyperGrid1.DataSource = data;
            HyperGrid1.DataBind();

            // The count reflects the filtered rows, not every resource in the domain.
            SetSecondaryTitleToItemCount(data.Length);
        }
    }
}
