/*
 * Lists the mailboxes that have ActiveSync enabled in a grid, filtered by the search bar and
 * sorted, and lets the admin turn ActiveSync off for the checked rows. Each wired handler
 * (refresh, search, clear, grid regenerate and delete) ends by calling GenerateGrid, which fetches
 * the remote mailbox list again and rebinds the grid.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web.UI;
using RenbeRix.HelperClasses;
using EvbeDex.HyperControls;
using EvbeDex.Web.Controls;

namespace RenbeRix.SystemAdmin
{
    /// <summary>
    /// Lists the active sync mailboxes page
    /// </summary>
    public partial class frmActiveSyncMailboxes : CustomPage
    {
        /// <summary>
        /// Overrides OnInit
        /// </summary>
        /// <param name="e"></param>
        protected override void OnInit(EventArgs e)
        {
            ShowGridFooter = true;

            // The grid can ask for its data again through RegenerateGrid, and it is rebuilt the
            // same way as a refresh.
            HyperGrid1.RegenerateGrid += HyperGrid1_RegenerateGrid;
            btnDelete.Click += btnDelete_Click;
            // Pressing the delete key in the grid runs the delete button's client command, so both
            // paths reach btnDelete_Click.
            HyperGrid1.DeleteKeyCallback = btnDelete.GetJavascriptCommand();
            lnkRefresh.Click += lnkRefresh_Click;
            SearchBar.DoSearch += btnGo_Click;
            SearchBar.ClearSearch += btnClear_Click;
            base.OnInit(e);
        }

        void lnkRefresh_Click(object sender, EventArgs e)
        {
            GenerateGrid();
        }

        void btnClear_Click(object sender, EventArgs e)
        {
            GenerateGrid();
        }

        void btnGo_Click(object sender, EventArgs e)
        {
            GenerateGrid();
        }

        void HyperGrid1_RegenerateGrid(object sender, EventArgs args)
        {
            GenerateGrid();
        }

        /// <summary>
        /// Fires when the delete button is pressed to delete a mailbox
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void btnDelete_Click(object sender, EventArgs e)
        {
            // CheckedRows holds values of the checkbox column keyed on Email, so each entry is a
            // mailbox address; passing false turns ActiveSync off for that address.
            foreach (string mailbox in HyperGrid1.CheckedRows)
                RemoteWrapper.ActiveSyncEnableUser(Global.CurrentUser, mailbox, false);

            GenerateGrid();
        }

        /// <summary>
        /// Fires when the page is loaded
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        protected void Page_Load(object sender, EventArgs e)
        {
            // The context menu is built on every request, postbacks included, and ties the grid to
            // btnDelete.
            HyperContextMenu1.CreateHyperMenu(HyperGrid1, null, btnDelete);

            // Postbacks do not rebuild the grid here; the handlers above call GenerateGrid for the
            // events that need it.
            if (!IsPostBack)
                GenerateGrid();
        }

        /// <summary>
        /// Generates the grid of mailboxes
        /// </summary>
        private void GenerateGrid()
        {
            HyperGrid1.Columns.Add(new HGCheckBoxColumn("Email"));
            HyperGrid1.Columns.Add(new HGDataColumn("Email", GlobalStrings.EmailAddress));

            string searchString = "";
            // When the box still holds FilterBarSearchString, the search string stays empty
            // instead of filtering on that text.
            if (SearchBar.TextBox.Text != GlobalStrings.FilterBarSearchString)
                searchString = SearchBar.TextBox.Text;

            // The remote list is filtered, sorted with the default string comparer, then wrapped
            // in anonymous objects whose Email property feeds both columns.
            List<string> users = RemoteWrapper.ActiveSyncGetMailboxes(Global.CurrentUser).Where(mailbox => mailbox.ContainsInvariant(searchString)).ToList();
            users.Sort();
            var usersObj = users.Select(mb => new {Email = mb});

            HyperGrid1.DataSource = usersObj;
            HyperGrid1.DataBind();
        }
    }
}
