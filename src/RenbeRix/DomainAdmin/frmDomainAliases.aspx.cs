/*
 * Lists the current domain's domain aliases in a grid and lets the user add and delete them.
 * LoadData rebuilds the columns and binds the remote alias array on every Page_Load, on refresh
 * and after deletions. Adding checks the domain alias limit before a startup script opens the
 * client-side dialog. Users without an admin session are sent to logout when the domain hides the
 * domain alias menu.
 */
using System;
using System.Collections.Generic;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using ZallaLio;
using ZallaLio.RemoteInterface.DataClasses;
using EvbeDex.Web;
using EvbeDex.Web.Controls;
using EvbeDex.Web.WebControls;
using EvbeDex.HyperControls;
using RenbeRix.HelperClasses;
using EvbeDex.Common.Logging;
using RenbeRix.HelperClasses.Logs;

namespace RenbeRix.DomainAdmin
{
    public partial class frmDomainAliases : CustomPage
    {
        /// <summary>
        /// The on initialization event for this page
        /// </summary>
        /// <param name="e">The arguments for the load event</param>
        protected override void OnInit(EventArgs e)
        {
            lnkRefresh.Click += new System.EventHandler(lnkRefresh_Click);
            btnAdd.Click += new System.EventHandler(btnAdd_Click);
            btnDelete.Click += new System.EventHandler(this.btnDelete_Click);
            Load += new EventHandler(Page_Load);
            base.OnInit(e);
        }

        /// <summary>
        /// The main page load function
        /// </summary>
        private void Page_Load(object sender, EventArgs e)
        {
            Title = Global.IsImpersonating ? GlobalStrings.DomainAliases + " [" + Global.CurrentUser.Domain + "]" : GlobalStrings.DomainAliases;

            contextMenuDomainAliases.CreateContext(this.HyperGrid1, null, this.btnEdit, this.btnDelete);

            // The grid is not loaded for users who are redirected here.
            if (Global.CurrentAdmin == null)
                if (!RemoteWrapper.GetDomainSettings(Global.CurrentUser, Global.CurrentUser.Domain).ShowDomainAliasMenu)
                {
                    Response.Redirect(WebPath.VirtualAppPath + "Logout.aspx");
                    return;
                }

            // The grid is loaded on every request, including postbacks, so the refresh and delete
            // handlers bind it a second time.
            LoadData();
        }

        /// <summary>
        /// Load the grid
        /// </summary>
        public void LoadData()
        {
            HyperGrid1.Columns = new System.Collections.Generic.List<HGDataColumn>()
            { 
                new HGUrlColumn("Url", WebPath.VirtualAppPath + "DomainAdmin/{0}"),
                new HGCheckBoxColumn("Name"),
                new HGDataColumn("Name", GlobalStrings.AliasName),
                new HGDataColumn("DomainName", Strings.DomainAdmin.frmDomainAlias.PointsTo)
            };
            HyperGrid1.DoubleClickUrlColumn = (HGUrlColumn)HyperGrid1.Columns[0];
            HyperGrid1.DoubleClickCallback = "DoubleClick";
            HyperGrid1.DeleteKeyCallback = btnDelete.GetDeleteScriptName();

            // The remote array is bound directly, so the column field names refer to
            // DomainAliasData members.
            DomainAliasData[] ds = RemoteWrapper.GetDomainAliases(Global.CurrentUser, Global.CurrentUser.Domain);
            HyperGrid1.DataSource = ds;
            HyperGrid1.DataBind();
            SetSecondaryTitleToItemCount(ds.Length);
        }

        private void lnkRefresh_Click(object sender, System.EventArgs e)
        {
            LoadData();
        }

        /// <summary>
        /// Shows the add dialog
        /// </summary>
        private void btnAdd_Click(object sender, EventArgs e)
        {
            try
            {
                // A MaxDomainAliases of zero counts as no limit.
                int max = RemoteWrapper.GetDomainSettings(Global.CurrentUser, Global.CurrentUser.Domain).MaxDomainAliases;
                int count = RemoteWrapper.GetDomain(Global.CurrentUser, Global.CurrentUser.Domain).DomainAliasCount;

                // Example: max 3 with count 2 opens the dialog, max 3 with count 3 shows the limit
                // error, and max 0 always opens it.
                if (max == 0 || max > count)
                    ScriptManager.RegisterStartupScript(this, this.GetType(), "AddAlias", "NewItem();", true);
                else
                    ResultFailure = Strings.DomainAdmin.frmAlias.ErrorDomainLimitReached;
            }
            catch (Exception)
            {
                // A failure in either remote lookup shows a generic message, and no dialog opens.
                ResultFailure = GlobalStrings.GeneralPageError;
            }
        }

        /// <summary>
        /// Delete the selected aliases
        /// </summary>
        private void btnDelete_Click(object sender, EventArgs e)
        {
            // Each checked value is passed to the delete call as it is, without the domain. The
            // checkbox column is bound to Name.
            foreach (String s in HyperGrid1.CheckedRows)
            {
                RemoteWrapper.DeleteDomainAlias(Global.CurrentUser, s);

                AdministrativeLog.Instance.Log(
                    String.Format("Domain alias '{0}' deleted on domain '{1}' by '{2}'", s, Global.CurrentUser.Domain, Global.CurrentUser.EmailAddress),
                    LogLevels.Information);
            }

            // The grid is reloaded after the loop, so removed aliases disappear and the item count
            // updates.
            LoadData();
        }
    }
}
