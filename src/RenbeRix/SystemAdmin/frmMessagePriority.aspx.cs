/*
 * Lists the current user's sender priority overrides in a sortable, searchable grid and deletes
 * the checked ones. The sort expression and the search text live in session, so they survive
 * postbacks and later visits to the page within that session. Each handler updates one of them and
 * then calls GenerateGrid, which fetches the overrides again, filters, sorts and rebinds.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Linq.Dynamic.Core;
using SmartAssembly.Attributes;
using ZallaLio.RemoteInterface.DataClasses;
using RenbeRix.HelperClasses;
using RenbeRix.UserControls;
using EvbeDex.HyperControls;
using EvbeDex.Web;
using EvbeDex.Web.WebControls;

namespace RenbeRix.SystemAdmin
{
    public class frmMessagePriority : CustomPage
    {
        protected MenuBar menuMessagePriority;
        protected EvbeDex.Web.WebControls.MenuItem btnAdd;
        protected EvbeDex.Web.WebControls.MenuItem btnEdit;
        protected EvbeDex.Web.WebControls.MenuItem btnDelete;
        protected MenuContext contextMenuMessagePriority;
        protected SearchBar SearchBar;
        protected System.Web.UI.UpdatePanel UpdatePanel1;
        protected HyperGrid HyperGrid1;
        protected System.Web.UI.WebControls.LinkButton lnkRefresh;

        /// <summary>
        /// Defaults to "Address" when nothing is stored. The value goes to Dynamic LINQ's OrderBy
        /// as an ordering expression, so it must name a PriorityGridItem property.
        /// </summary>
        private string SortString
        {
            get
            {
                if (Session["LastMessagePrioritySortString"] == null)
                    return "Address";
                return (string)Session["LastMessagePrioritySortString"];
            }
            set { Session["LastMessagePrioritySortString"] = value; }
        }

        /// <summary>
        /// Empty when unset. GenerateGrid trims the value and writes it back.
        /// </summary>
        private string SearchString
        {
            get
            {
                if (Session["LastMessagePrioritySearchString"] == null)
                    return string.Empty;
                return (string)Session["LastMessagePrioritySearchString"];
            }
            set { Session["LastMessagePrioritySearchString"] = value; }
        }

        protected override void OnInit(EventArgs e)
        {
            HyperGrid1.SortChanged += HyperGrid1_SortChanged;
            SearchBar.DoSearch += btnGo_Click;
            SearchBar.ClearSearch += btnClear_Click;
            lnkRefresh.Click += lnkRefresh_Click;
            btnDelete.Click += btnDelete_Click;
            Load += Page_Load;
            base.OnInit(e);
        }

        private void lnkRefresh_Click(object sender, EventArgs e)
        {
            GenerateGrid();
        }

        /// <summary>
        /// The search box and the grid are filled only on the first request; postbacks rebuild the
        /// grid through the handlers. When the posted event target is the Go button's client id,
        /// the search handler runs directly from here.
        /// </summary>
        protected void Page_Load(object sender, EventArgs e)
        {
            Title = GlobalStrings.SenderPriorityOverrides;
            contextMenuMessagePriority.CreateContext(HyperGrid1, null, btnEdit, btnDelete);
            ShowGridFooter = true;

            if (!IsPostBack)
            {
                InitializeControls();
                GenerateGrid();
            }

            if (Request.Form["__EVENTTARGET"] == "ctl00_SPH_btnGo")
            {
                btnGo_Click(null, null);
            }
        }

        private void InitializeControls()
        {
            SearchBar.TextBox.Text = SearchString;
        }

        private void GenerateGrid()
        {
            SearchString = SearchString.Trim();
            var messagePriorities = RemoteWrapper.GetPriorityOverrides(Global.CurrentUser);

            // An empty search keeps every override; otherwise only addresses containing the search
            // text remain, so "abc" keeps any address containing "abc". Sorting happens after
            // projection, so the sort string refers to grid item names such as Priority.
            var items = messagePriorities.Where(poItem => SearchString.Length == 0 || poItem.address.ContainsInvariant(SearchString)).Select(poItem => new PriorityGridItem
            {
                Address = poItem.address,
                Priority = poItem.priority,
                Description = poItem.description
            }).AsQueryable().OrderBy(SortString).ToList();

            HyperGrid1.SortString = SortString;
            // The doubled braces survive string.Format as a literal {0}, which the grid fills with
            // each row's address for the edit link. This Url column must stay first for the
            // Columns[0] cast. The checkbox column binds Address, so CheckedRows yields addresses.
            HyperGrid1.Columns = new List<HGDataColumn>
            {
                new HGUrlColumn("Address", string.Format("{0}SystemAdmin/frmMessagePriorityOverride.aspx?edit={{0}}", WebPath.VirtualAppPath)),
                new HGCheckBoxColumn("Address")
                {
                },
                new HGDataColumn("Address", GlobalStrings.EmailAddress)
                {
                    AutoSort = "Address"
                },
                new HGNumberColumn("Priority", GlobalStrings.MessageDeliveryPriority)
                {
                    AutoSort = "Priority"
                },
                new HGDataColumn("Description", GlobalStrings.Description)
                {
                    AutoSort = "Description"
                }
            };
            HyperGrid1.DoubleClickUrlColumn = (HGUrlColumn)HyperGrid1.Columns[0];
            HyperGrid1.DoubleClickCallback = "DoubleClick";
            // Pressing Delete in the grid runs the same script as the delete button.
            HyperGrid1.DeleteKeyCallback = btnDelete.GetDeleteScriptName();
            HyperGrid1.DataSource = items;
            HyperGrid1.DataBind();

            // The secondary title shows the count after filtering, not the total.
            SetSecondaryTitleToItemCount(items.Count);
        }

        protected void HyperGrid1_RegenerateGrid(object sender, EventArgs args)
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
            SearchString = "";
            GenerateGrid();
        }

        /// <summary>
        /// Removes each checked address with a separate call, then rebuilds the grid so the removed
        /// rows disappear.
        /// </summary>
        private void btnDelete_Click(object sender, EventArgs e)
        {
            foreach (string addr in HyperGrid1.CheckedRows)
            {
                RemoteWrapper.RemovePriorityOverride(Global.CurrentUser, addr);
            }

            GenerateGrid();
        }

        /// <summary>
        /// Stores the new sort so later rebuilds and later requests keep it.
        /// </summary>
        private void HyperGrid1_SortChanged(object sender, HyperGrid.SortChangedEventArgs args)
        {
            SortString = args.SortString;
            GenerateGrid();
        }

        /// <summary>
        /// Row model for the grid. Its property names match the column field names and the sort
        /// expression.
        /// </summary>
        [DoNotObfuscateType]
        private class PriorityGridItem
        {
            public string Address { get; set; }

            public int Priority { get; set; }

            public string Description { get; set; }
        }
    }
}
