/*
 * Shows the custom antispam rules from the global spam settings in a sortable grid, fetching them
 * from the server again on every bind. The first request, the refresh link, sort changes, the
 * grid's RegenerateGrid event and deletes all lead to BindRulesGrid. BindRulesGrid turns each rule
 * into display strings, orders the rows by the sort string kept in ViewState and rebuilds the
 * columns. Deleting sends the checked rule ids to the server and then rebinds.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Dynamic.Core;
using System.Web.UI;
using System.Web.UI.WebControls;
using RenbeRix.HelperClasses;
using static RenbeRix.HelperClasses.Strings;
using static RenbeRix.HelperClasses.Strings.SystemAdmin;
using ZallaLio.Config;
using EvbeDex.HyperControls;
using EvbeDex.Web;
using EvbeDex.Web.WebControls;
using MenuItem = EvbeDex.Web.WebControls.MenuItem;

namespace RenbeRix.SystemAdmin
{
    /// <summary>
    /// Lists custom antispam rules with a sortable grid; new and edit open frmSpamBodyRule in a
    /// popup.
    /// </summary>
    public class frmSpamBodyRules : CustomPage
    {
        protected UpdatePanel ButtonUpdatePanel;
        protected MenuBar menuSpamRules;
        protected MenuItem btnNew;
        protected MenuItem btnEdit;
        protected MenuItem btnDelete;
        protected MenuContext contextSpamRules;
        protected UpdatePanel RulesGridUpdatePanel;
        protected HyperGrid RulesGrid;
        protected LinkButton lnkRefresh;

        /// <summary>
        /// Kept in ViewState so the chosen sort survives postbacks; it is empty until the first
        /// bind sets it.
        /// </summary>
        public string GridSortString
        {
            get
            {
                // ViewState gives null for a key that was never set, so the getter stores an empty
                // string first and callers never receive null.
                if (ViewState["frmSpamBodyRules_GridSortString"] == null)
                    ViewState["frmSpamBodyRules_GridSortString"] = String.Empty;
                return (string) ViewState["frmSpamBodyRules_GridSortString"];
            }
            set { ViewState["frmSpamBodyRules_GridSortString"] = value; }
        }

        protected override void OnInit(EventArgs e)
        {
            base.OnInit(e);

            ShowGridFooter = false;
            lnkRefresh.Click += lnkRefresh_Click;
            // The anonymous handler ignores the event arguments and rebinds from the server
            // whenever the grid asks to regenerate.
            RulesGrid.RegenerateGrid += delegate { BindRulesGrid(); };

            RulesGrid.SortChanged += RulesGridOnSortChanged;
            // UpdateGrid is passed as the callback, which presumably refreshes this grid once the
            // popup closes.
            btnNew.ClientSideCommand = String.Format("SpawnHyperWindow('{0}SystemAdmin/frmSpamBodyRule.aspx', 450, 450,UpdateGrid);", WebPath.VirtualAppPath);
            // CheckedRows is passed as it is, so the remove call is made even when no rows are
            // checked.
            btnDelete.Click += delegate
            {
                // Deletes by the RuleId values of the checked rows, then rebinds.
                List<string> theRules = RulesGrid.CheckedRows;
                RemoteWrapper.RemoveCustomBodyRules(Global.CurrentUser, theRules);
                BindRulesGrid();
            };
            // Runs on every request, postbacks included, so edit and delete stay attached to the
            // grid's context menu.
            contextSpamRules.CreateContext(RulesGrid, btnEdit, btnDelete);
        }

        private void lnkRefresh_Click(object sender, EventArgs e)
        {
            BindRulesGrid();
        }

        private void RulesGridOnSortChanged(object sender, HyperGrid.SortChangedEventArgs args)
        {
            // Stored before binding because BindRulesGrid reads GridSortString, not the event
            // arguments, so the new order also holds for later rebinds.
            GridSortString = args.SortString;
            BindRulesGrid();
        }

        protected void Page_Load(object sender, EventArgs e)
        {
            Title = GlobalStrings.CustomRules;

            // Postbacks rebind only through the refresh, sort, regenerate and delete handlers.
            if (!IsPostBack)
            {
                BindRulesGrid();
            }
        }

        private void BindRulesGrid()
        {
            // Falls back to sorting by name when no sort has been chosen yet.
            if (GridSortString.IsNullOrEmpty()) GridSortString = "RuleName";
            // Projects display strings, so RuleSource, RuleType and RuleText sort by their shown
            // text. Previews over 50 characters are cut to 47 plus "...", giving exactly 50.
            var query = RemoteWrapper.GetGlobalSpamSettings(Global.CurrentUser).SpamCheckSettings.spamCheckCustomBodyRuleSettings.RulesCollection
                        .Select(r => new {r.RuleName, r.RuleId, RuleSource = GetRuleSourceString(r.RuleSource), RuleText = r.RulePreviewText.Length > 50 ? r.RulePreviewText.Substring(0, 47) + "..." : r.RulePreviewText, RuleType = GetRuleTypeString(r.RuleType), r.SpamWeight})
                        .AsQueryable().OrderBy(GridSortString);

            // Dynamic LINQ resolves the sort string against the property names of the anonymous
            // projection, so each AutoSort value must name one of those properties or OrderBy
            // throws.
            RulesGrid.Columns = new List<HGDataColumn>
                                    {
                                        new HGUrlColumn("RuleId", WebPath.VirtualAppPath + "SystemAdmin/frmSpamBodyRule.aspx?id={0}"),
                                        new HGCheckBoxColumn("RuleId"),
                                        new HGDataColumn("RuleName", GlobalStrings.RuleName) {AutoSort = "RuleName"},
                                        new HGDataColumn("RuleSource", GlobalStrings.RuleSource) {AutoSort = "RuleSource"},
                                        new HGDataColumn("RuleType", RenbeRix.HelperClasses.Strings.SystemAdmin.frmSpamBodyRules.RuleType) {AutoSort = "RuleType"},
                                        new HGDataColumn("RuleText", GlobalStrings.RuleText) {AutoSort = "RuleText"},
                                        new HGNumberColumn("SpamWeight", GlobalStrings.Weight) {AutoSort = "SpamWeight"}
                                    };

            // Column 0 is the edit URL column built above, so this cast depends on it staying
            // first; a double-click opens frmSpamBodyRule with the row's RuleId.
            RulesGrid.DoubleClickUrlColumn = (HGUrlColumn) RulesGrid.Columns[0];
            RulesGrid.DoubleClickCallback = "DoubleClick";
            // The Select projection is deferred, so an exception from GetRuleSourceString or
            // GetRuleTypeString appears while DataBind enumerates the rows, not when the query is
            // built.
            RulesGrid.DataSource = query;                   
            RulesGrid.DataBind();
        }

        #region Private methods

        /// <summary>
        /// Throws on any enum value not listed here, which makes the whole grid bind fail.
        /// </summary>
        private static string GetRuleSourceString(CustomRuleSource source)
        {
            switch (source)
            {
                case CustomRuleSource.Header:
                    return GlobalStrings.Header;
                case CustomRuleSource.Body:
                    return GlobalStrings.Body;
                case CustomRuleSource.Raw:
                    return GlobalStrings.RawContent;
                default:
                    throw new ArgumentOutOfRangeException("source");
            }
        }

        /// <summary>
        /// Throws ArgumentOutOfRangeException for any value other than the three listed. It runs
        /// inside the grid projection, so a single rule with another type makes the whole bind
        /// fail.
        /// </summary>
        private static string GetRuleTypeString(CustomBodyRuleType type)
        {
            switch (type)
            {
                case CustomBodyRuleType.RegularExpression:
                    return GlobalStrings.RegularExpression;
                case CustomBodyRuleType.WildCard:
                    return GlobalStrings.Wildcard;
                case CustomBodyRuleType.Contains:
                    return GlobalStrings.Contains;
                default:
                    throw new ArgumentOutOfRangeException("type");
            }
        }

        #endregion
    }
}
