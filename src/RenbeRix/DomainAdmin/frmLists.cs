/*
 * Shows the mailing lists of the current user's domain in a sortable checkbox grid and runs add,
 * delete and send-digest actions on the checked rows. Domain administrators see every list. Other
 * users see only the lists they moderate, and the add and delete buttons are hidden from them.
 * Each action and each sort change ends by calling LoadInfo, which fetches the lists again and
 * rebuilds the grid, so the grid shows the server state after the action.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using ZallaLio.Config.MailingLists;
using RenbeRix.HelperClasses;
using RenbeRix.HelperClasses.Logs;
using RenbeRix.HelperClasses.Misc;
using RenbeRix.HelperClasses.Users;
using ZallaLio.RemoteInterface.DataClasses;
using EvbeDex.HyperControls;
using EvbeDex.Web;
using EvbeDex.Web.WebControls;
using EvbeDex.Common.Text;
using System.Linq.Dynamic.Core;
using static RenbeRix.HelperClasses.Strings.DomainAdmin;

namespace RenbeRix.DomainAdmin
{
    public class frmLists : CustomPage
    {
        protected MenuBar menuLists;
        protected MenuItem btnAdd;
        protected MenuItem btnEdit;
        protected MenuItem btnDelete;
        protected MenuItem btnSendDigest;
        protected MenuContext contextLists;
        protected System.Web.UI.UpdatePanel UP1;
        protected HyperGrid HyperGrid1;
        protected System.Web.UI.WebControls.Label txtShareMessage;
        protected override void OnInit(EventArgs e)
        {
            Load += Page_Load;
            btnAdd.Click += btnAdd_Click;
            btnSendDigest.Click += SendDigestNowIconOnClick;
            HyperGrid1.SortChanged += HyperGrid1OnSortChanged;
            btnDelete.Click += DeleteIcon_Click;
            btnEdit.Click += EditIcon_Click;
            base.OnInit(e);
        }

        private void Page_Load(object sender, EventArgs e)
        {
            // The share notice is cleared on every request. LoadInfo turns it back on only when a
            // double opt-in list needs a base URL that is not configured.
            ShowShareInfo = false;
            Title = Global.IsImpersonating && Global.CurrentUser.SecurityFlags.IsDomainAdmin ? string.Format("{0} [{1}]", GlobalStrings.MailingLists, Global.CurrentUser.Domain) : GlobalStrings.MailingLists;
            contextLists.CreateContext(HyperGrid1, btnEdit, btnDelete, btnSendDigest);

            // A user without an admin session, on a domain whose settings hide the list menu, is
            // redirected to the logout page.
            if (Global.CurrentAdmin == null && !RemoteWrapper.GetDomainSettings(Global.CurrentUser, Global.CurrentUser.Domain).ShowListMenu)
            {
                Response.Redirect(WebPath.VirtualAppPath + "Logout.aspx");
                return;
            }

            // Both branches of this condition reduce to the user not being a domain administrator,
            // whether impersonating or not.
            if ((!Global.CurrentUser.SecurityFlags.IsDomainAdmin && !Global.IsImpersonating) || (Global.IsImpersonating && !Global.CurrentUser.SecurityFlags.IsDomainAdmin))
            {
                btnAdd.Visible = false;
                btnDelete.Visible = false;
            }

            LoadInfo();
        }

        private void HyperGrid1OnSortChanged(object sender, EvbeDex.HyperControls.HyperGrid.SortChangedEventArgs args)
        {
            LoadInfo();
        }

        private void btnAdd_Click(object sender, EventArgs e)
        {
            try
            {
                int max = RemoteWrapper.GetDomainSettings(Global.CurrentUser, Global.CurrentUser.Domain).MaxLists;
                int current = RemoteWrapper.GetDomain(Global.CurrentUser, Global.CurrentUser.Domain).ListCount;
                // A maximum of zero means no limit; otherwise adding is allowed only below the
                // limit. With a maximum of 5 and 5 existing lists, the limit message is shown.
                if ((max == 0) || (max > current))
                    Response.Redirect(WebPath.VirtualAppPath + "DomainAdmin/frmListSettings.aspx");
                else
                    ResultFailure = RenbeRix.HelperClasses.Strings.DomainAdmin.frmListSettings.ErrorListLimitReached;
            }
            catch
            {
                ResultFailure = GlobalStrings.GeneralPageError;
            }
        }

        private void SendDigestNowIconOnClick(object sender, EventArgs args)
        {
            var mailingListEmail = string.Empty;
            try
            {
                foreach (int id in HyperGrid1.CheckedRowIntegers)
                {
                    var ml = RemoteWrapper.GetMailListById(Global.CurrentUser, id);
                    if (ml.EnableDigest == false)
                    {
                        LoadInfo();
                        return;
                    }
                    mailingListEmail = ml.ListAddress + "@" + Global.CurrentUser.Domain;
                    RemoteWrapper.SendDigestList(Global.CurrentUser, mailingListEmail);

                }
                HyperGrid1_RegenerateGrid(sender, args);
                // The success message appears only when at least one row was checked.
                if (HyperGrid1.CheckedRowIntegers.Count > 0)
                    ResultSuccess = RenbeRix.HelperClasses.Strings.DomainAdmin.frmLists.SuccessfullySentDigest;
            }
            catch (Exception ex)
            {
                ResultFailure = RenbeRix.HelperClasses.Strings.DomainAdmin.frmLists.ErrorFailedToSend;
                HelperClasses.Misc.Utility.LogError(ex, "Failed to manually send list " + mailingListEmail);
            }
        }

        private void LoadInfo()
        {
            List<MailingListWithSubscriberCountsDTO> mailingLists = GetData();
            HyperGrid1.Columns = new List<HGDataColumn> {
				new HGUrlColumn("ID", WebPath.VirtualAppPath + "DomainAdmin/frmListSettings.aspx?id={0}"),
				new HGCheckBoxColumn("ID"),
                new HGDataColumn("ListName", RenbeRix.HelperClasses.Strings.DomainAdmin.frmLists.ListName) {AutoSort = "ListName"},
                new HGDataColumn("Moderator", RenbeRix.HelperClasses.Strings.DomainAdmin.frmLists.Moderator) {AutoSort = "Moderator", HorizontalAlign = System.Web.UI.WebControls.HorizontalAlign.Center},
                new HGDataColumn("Description", GlobalStrings.Description) {AutoSort = "Description"},
                new HGNumberColumn("SubscriberCount", GlobalStrings.Subscribers) {AutoSort = "SubscriberCount", HorizontalAlign = System.Web.UI.WebControls.HorizontalAlign.Center},
                new HGNumberColumn("DigestSubscriberCount", GlobalStrings.DigestSubscribers) {AutoSort = "DigestSubscriberCount", HorizontalAlign = System.Web.UI.WebControls.HorizontalAlign.Center},
				new HGUrlColumn("ID", WebPath.VirtualAppPath + "Main/frmComposeInner.aspx?listid={0}")
            };
            // The first column, the link to the settings page, is what a double click opens, so
            // the order of the columns matters here.
            HyperGrid1.DoubleClickUrlColumn = (HGUrlColumn)HyperGrid1.Columns[0];

            // With no sort chosen, the grid sorts by list name. System.Linq.Dynamic.Core parses
            // SortString as an ordering expression over the DTO's properties, so it must name one
            // of them.
            if (HyperGrid1.SortString.IsNullOrEmpty())
            {
                HyperGrid1.SortString = "ListName";
            }

            HyperGrid1.DataSource = mailingLists.AsQueryable().OrderBy(HyperGrid1.SortString);
            HyperGrid1.DataBind();
            SetSecondaryTitleToItemCount(mailingLists.Count);

            // If any shown list uses double opt-in while the base URL is disabled or no host
            // header is set, the notice is shown.
            if (mailingLists.Any(p => p.HasDoubleOptIn))
            {
                var domainSettings = RemoteWrapper.GetDomainSettings(Global.CurrentUser, Global.CurrentUser.Domain);
                if(domainSettings.MailingListBaseUrlEnabled == false || string.IsNullOrWhiteSpace(domainSettings.MailingListHostHeader))
                {
                    ShowShareInfo = true;
                    txtShareMessage.Text = RenbeRix.HelperClasses.Strings.DomainAdmin.frmLists.DoubleOptInRequiresUrl;
                }
            }
        }

        private static List<MailingListWithSubscriberCountsDTO> GetData()
        {
            var mailingLists = RemoteWrapper.GetMailListsWithSubscriberCounts(Global.CurrentUser);

            // Non-domain-admins see only the lists they moderate. The match compares the
            // StripUserName result of each Moderator value with the trimmed user name.
            if ((!Global.CurrentUser.SecurityFlags.IsDomainAdmin && !Global.IsImpersonating) || (Global.IsImpersonating && !Global.CurrentUser.SecurityFlags.IsDomainAdmin))
            {
                string userNameLow = Global.CurrentUser.UserName.Trim();
                mailingLists = mailingLists.Where(listItem => listItem.Moderator.StripUserName().EqualsInvariant(userNameLow)).ToList();
            }

            return mailingLists;
        }

        protected void EditIcon_Click(object sender, EventArgs e)
        {
            
        }

        protected void HyperGrid1_RegenerateGrid(object sender, EventArgs args)
        {
            LoadInfo();
        }

        protected void DeleteIcon_Click(object sender, EventArgs e)
        {
            foreach (int id in HyperGrid1.CheckedRowIntegers)
            {
                // Ids of zero or below are skipped.
                if (id <= 0)
                    continue;

                // The list is fetched before it is deleted so that its address can still be
                // written to the administrative log. The autocomplete cache is then invalidated
                // after each deletion.
                var ml = RemoteWrapper.GetMailListById(Global.CurrentUser, id);
                RemoteWrapper.DeleteMailList(Global.CurrentUser, id);
                AdministrativeLog.Instance.Log("Mailing list '" + ml.ListAddress + "' deleted on domain '" + Global.CurrentUser.Domain + "' by '" + Global.CurrentUser.EmailAddress + "'", EvbeDex.Common.Logging.LogLevels.Information);
                UserCache.InvalidateAutoComplete(Global.CurrentUser);
            }

            LoadInfo();
        }
    }
}
