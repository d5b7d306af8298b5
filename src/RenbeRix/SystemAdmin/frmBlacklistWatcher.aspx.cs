/*
 * Shows the current user's self-blacklist check results in a sortable grid and lets the user ask
 * for a fresh check. Every display path goes through GenerateGrid, which fetches the results,
 * orders them by the sort expression kept in session state and rebinds the grid. The first load,
 * Refresh, Check Now and a column sort change each call it. The sort choice survives postbacks
 * because it is stored in Session, not on the page.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Dynamic.Core;
using ZallaLio.Common.Config.Spam;
using EvbeDex.HyperControls;
using EvbeDex.Web.WebControls;
using RenbeRix.HelperClasses;
using Strings = RenbeRix.HelperClasses.Strings;

namespace RenbeRix.SystemAdmin
{
    public class frmBlacklistWatcher : CustomPage
    {
        protected MenuBar menuCurrentBlocks;
        protected MenuItem btnRefresh;
        protected MenuItem btnCheckNow;
        protected MenuContext contextMenuBlocks;
        protected EvbeDex.Web.Controls.HyperContextMenu HyperContextMenu1;
        protected System.Web.UI.UpdatePanel UpdatePanel1;
        protected HyperGrid HyperGrid1;

        /// <summary>
        /// Falls back to IpAddress when nothing is stored, so the first visit in a session sorts by
        /// address. The stored text goes straight into dynamic LINQ OrderBy, so it must be a valid
        /// ordering expression over the result properties.
        /// </summary>
        private string SortString
        {
            get
            {
                if (Session["BlacklistWatcherSortString"] == null) return "IpAddress";
                return (string)Session["BlacklistWatcherSortString"];
            }
            set { Session["BlacklistWatcherSortString"] = value; }
        }

        protected override void OnInit(EventArgs e)
        {
            Load += new EventHandler(Page_Load);
            btnRefresh.Click += new EventHandler(btnRefresh_Click);
            btnCheckNow.Click += new EventHandler(btnCheckNow_Click);
            HyperGrid1.SortChanged += new HyperGrid.SortChangedEventHandler(HyperGrid1_SortChanged);
            base.OnInit(e);
        }

        protected void Page_Load(object sender, EventArgs e)
        {
            Title = GlobalStrings.BlacklistCheck;

            // Only the first request binds here. On a postback, the handler that caused it
            // rebuilds the grid, so the results are not fetched twice.
            if (!IsPostBack)
            {
                GenerateGrid();
            }
        }

        private void HyperGrid1_SortChanged(object sender, HyperGrid.SortChangedEventArgs args)
        {
            SortString = args.SortString;
            GenerateGrid();
        }

        private void btnRefresh_Click(object sender, EventArgs e)
        {
            GenerateGrid();
        }

        private void btnCheckNow_Click(object sender, EventArgs e)
        {
            // The grid is rebuilt from results fetched before the update request is sent, so it
            // shows the previous state. The success message only reports that a check was started.
            GenerateGrid();
            RemoteWrapper.GetUpdatedSelfBlacklistResults(Global.CurrentUser);
            ResultSuccess = GlobalStrings.BlacklistCheckStart;
        }

        private void GenerateGrid()
        {
            var results = RemoteWrapper.GetSelfBlacklistCheckResults(Global.CurrentUser);
            // Dynamic LINQ parses SortString at run time. For example, "Failed" orders by that
            // property, and an unknown name throws here rather than at compile time.
            results = results.AsQueryable().OrderBy(SortString).ToArray();

            // Each AutoSort name equals its column's data field, which is also a property of the
            // results, so it is a name OrderBy can accept.
            HyperGrid1.Columns = new List<HGDataColumn>
                                              {
                                                  new HGDataColumn("IpAddress", GlobalStrings.IPAddress){AutoSort = "IpAddress"},
                                                  new HGDataColumn("CheckName", GlobalStrings.SpamCheck){AutoSort = "CheckName"},
                                                  new HGDataColumn("Failed", GlobalStrings.Blocked){AutoSort = "Failed"},
                                                  new HGDataColumn("ResultChange", GlobalStrings.LastChanged){AutoSort = "ResultChange"},
                                                  new HGDataColumn("LastCheckDateTime", GlobalStrings.LastChecked){AutoSort = "LastCheckDateTime"},
                                              };
            
            HyperGrid1.DataSource = results;
            HyperGrid1.DataBind();
        }
    }
}
