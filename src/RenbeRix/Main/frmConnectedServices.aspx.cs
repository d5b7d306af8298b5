/*
 * Shows the current user's connected service accounts in a checkbox grid and deletes the rows the
 * user checks. Page_Load binds the grid on every request. The delete handler runs after that
 * binding. For each checked Google Drive account, it first revokes the account's refresh token. It
 * then removes every checked ID and rebinds the grid so the removed rows disappear. Rows are
 * identified throughout by the account ID string held in the checkbox column.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web;
using ZallaLio.Common.Config.ConnectedServices;
using EvbeDex.Web;
using EvbeDex.Web.WebControls;
using RenbeRix.HelperClasses;
using RenbeRix.HelperClasses.GoogleDrive;
using EvbeDex.Common.Utilities;
using ZallaLio.Config.Messages;
using ZallaLio.RemoteInterface;
using ZallaLio.RemoteInterface.Sharing;
using SmarterNotify;
using EvbeDex.Common.TNEF;
using EvbeDex.Web.HttpHandlers;
using EvbeDex.Web.WebControls.Configuration;
using EvbeDex.Web.Controls;
using EvbeDex.MasterPages.V5;
using RenbeRix.HelperClasses.Misc;
using RenbeRix.HelperClasses.Users;
using RenbeRix.UserControls;
using TnefAttachment = EvbeDex.Common.TNEF.TnefAttachment;
using TnefFile = EvbeDex.Common.TNEF.TnefFile;

namespace RenbeRix.Main
{
    public class frmConnectedServices : CustomPage
    {
        protected EvbeDex.Web.WebControls.MenuBar menuRssList;
        protected EvbeDex.Web.WebControls.MenuItem btnAdd;
        protected EvbeDex.Web.WebControls.MenuItem btnDelete;
        protected EvbeDex.Web.WebControls.MenuContext contextRssList;
        protected System.Web.UI.UpdatePanel UpdatePanel1;
        protected EvbeDex.HyperControls.HyperGrid HyperGrid1;
        protected System.Web.UI.WebControls.LinkButton lnkRefresh;
        protected EvbeDex.Web.WebControls.MenuContext context;

        protected override void OnInit(EventArgs e)
        {
            // The handler is attached in OnInit, before the postback event stage, so the click on
            // the delete menu item reaches btnDelete_Click.
            btnDelete.Click += btnDelete_Click;
            base.OnInit(e);
        }

        protected void Page_Load(object sender, EventArgs e)
        {
            Title = GlobalStrings.ConnectedServices;
            // Ties the context menu to the grid and the delete item.
            context.CreateContext(HyperGrid1, btnDelete);
            GenerateGrid();
        }

        private void btnDelete_Click(object sender, EventArgs e)
        {
            // Accounts are fetched again and kept only when their ID, as a string, appears in
            // CheckedRows, compared without regard to case.
            foreach (ConnectedServiceAccount acnt in RemoteWrapper.GetUsersConnectedServiceAccounts(Global.CurrentUser).Where(acnt => HyperGrid1.CheckedRows.Contains(acnt.ID.ToString(), StringComparer.OrdinalIgnoreCase)))
            {
                if (acnt.Type == ServiceAccountType.GoogleDrive)
                {
                    // Any exception from creating the provider or revoking the token is ignored,
                    // so the removal below still runs for every checked row.
                    try
                    {
                        GoogleDriveProvider googleProvider = new GoogleDriveProvider();
                        googleProvider.Revoke(acnt.OAuthRefreshToken);
                    }
                    catch (Exception)
                    {
                    }
                }
            }

            // Removal uses the checked row IDs directly, not the filtered account list above.
            RemoteWrapper.RemoveConnectedServiceAccounts(Global.CurrentUser, HyperGrid1.CheckedRows.ToArray());
            // Page_Load already bound the grid before this click handler ran, so it is rebuilt
            // here to drop the removed accounts.
            GenerateGrid();
        }

        private void GenerateGrid()
        {
            // The column keys name properties of the bound account objects. The checkbox column is
            // keyed on "ID", which supplies the values later read back from CheckedRows.
            HyperGrid1.Columns = new List<EvbeDex.HyperControls.HGDataColumn>
            {
                new EvbeDex.HyperControls.HGCheckBoxColumn("ID"),
                new EvbeDex.HyperControls.HGDataColumn("FriendlyName", GlobalStrings.DisplayName){HtmlEncode = true},
                new EvbeDex.HyperControls.HGDataColumn("TypeStr", GlobalStrings.Type){HtmlEncode = true}
            };
            var accounts = RemoteWrapper.GetUsersConnectedServiceAccounts(Global.CurrentUser);
            HyperGrid1.DataSource = accounts;
            HyperGrid1.DataBind();
        }
    }
}
