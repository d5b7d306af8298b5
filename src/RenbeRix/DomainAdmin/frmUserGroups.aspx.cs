using System;
using System.Collections.Generic;
using System.Linq;
using System.Web.UI;
using System.Web.UI.WebControls;
using EvbeDex.Common.Logging;
using EvbeDex.HyperControls;
using EvbeDex.Web;
using EvbeDex.Web.WebControls;
using RenbeRix.HelperClasses;
using RenbeRix.HelperClasses.Logs;
using RenbeRix.HelperClasses.Misc;
using MenuItem = EvbeDex.Web.WebControls.MenuItem;

namespace RenbeRix.DomainAdmin
{
	/// <summary>
	/// View user groups
	/// </summary>
	public class frmUserGroups : CustomPage
	{
        /// <summary>
        /// Menubar instance
        /// </summary>
        protected MenuBar menuUserGroups;
        /// <summary>
        /// Add button
        /// </summary>
        protected MenuItem btnAdd;
        /// <summary>
        /// Edit button
        /// </summary>
        protected MenuItem btnEdit;
        /// <summary>
        /// Delete button
        /// </summary>
        protected MenuItem btnDelete;
        /// <summary>
        /// Menu context instance
        /// </summary>
        protected MenuContext contextMenuUserGroups;
        /// <summary>
        /// Update panel instance
        /// </summary>
        protected UpdatePanel UpdatePanel1;
        /// <summary>
        /// Grid instance
        /// </summary>
        protected HyperGrid HyperGrid1;
        /// <summary>
        /// Refresh button
        /// </summary>
        protected LinkButton lnkRefresh;
        
		/// <summary>
		/// Custom page init
		/// </summary>
		/// <param name="e">Event arguments</param>
		protected override void OnInit(EventArgs e)
		{
            Load += Page_Load;
            btnDelete.Click += btnDelete_Click;
            lnkRefresh.Click += lnkRefresh_Click;

			base.OnInit(e);
		}

        void lnkRefresh_Click(object sender, EventArgs e)
        {
            PopulateGrid();
        }

		/// <summary>
		/// Custom page load
		/// </summary>
		/// <param name="sender">Sender of the event</param>
		/// <param name="e">Event arguments</param>
        private void Page_Load(object sender, EventArgs e)
        {
            Title = GlobalStrings.UserGroups;

            contextMenuUserGroups.CreateContext(HyperGrid1, null, btnEdit, btnDelete);

            if (!IsPostBack)
                PopulateGrid();
        }

        /// <summary>
        /// Delete button click
        /// </summary>
        /// <param name="sender">Sender of the event</param>
        /// <param name="e">Event arguments</param>
        private void btnDelete_Click(object sender, EventArgs e)
        {
            foreach (var uid in HyperGrid1.CheckedRows)
            {
                var ug = RemoteWrapper.GetUserGroup(Global.CurrentUser, Global.CurrentUser.Domain, uid);
                RemoteWrapper.RemoveUserGroup(Global.CurrentUser, Global.CurrentUser.Domain, uid);
                AdministrativeLog.Instance.Log(string.Format("User group '{0}' deleted on domain '{1}' by '{2}'", ug.Name, Global.CurrentUser.Domain, Global.CurrentUser.EmailAddress), LogLevels.Information);
            }
            PopulateGrid();
        }

        /// <summary>
        /// Populate the grid with user groups
        /// </summary>
        private void PopulateGrid()
        {
            HyperGrid1.Columns = new List<HGDataColumn>
                {
                    { new HGUrlColumn("Url", WebPath.VirtualAppPath + "DomainAdmin/{0}") },
                    { new HGCheckBoxColumn("Uid") },
                    { new HGDataColumn("Name", GlobalStrings.Name) { HtmlEncode = true } },
                    { new HGDataColumn("UserCount", GlobalStrings.Users) { HorizontalAlign = HorizontalAlign.Center }}
                };

            HyperGrid1.DoubleClickUrlColumn = (HGUrlColumn)HyperGrid1.Columns[0];
            HyperGrid1.DeleteKeyCallback = btnDelete.GetDeleteScriptName();
            HyperGrid1.DoubleClickCallback = "DoubleClick";

            var data = RemoteWrapper.GetUserGroupCollection(Global.CurrentUser, Global.CurrentUser.Domain).CustomUserGroups.Select(g => new GridItem
            {
                Uid = g.Uid,
                Name = g.Name,
                UserCount = g.UserNames.Length,
                Url = g.IsProtected ? null : "frmUserGroup.aspx?edit=" + g.Uid
            }).ToList();
            HyperGrid1.DataSource = data;
            HyperGrid1.DataBind();
            SetSecondaryTitleToItemCount(data.Count);
        }

        /// <summary>
        /// Grid item to hold data in the grid
        /// </summary>
        private class GridItem
        {
            /// <summary>
            /// Name property
            /// </summary>
            public string Name { get; set; }
            /// <summary>
            /// URL property
            /// </summary>
            public string Url { get; set; }
            /// <summary>
            /// UID property
            /// </summary>
            public string Uid { get; set; }
            /// <summary>
            /// User count property
            /// </summary>
            public int UserCount { get; set; }
        }
    }
}
