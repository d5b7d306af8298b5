/*
 * Popup page where a user picks which grid columns are visible, and in what order, for the list
 * view named by the type query value. The working column list lives in ViewState through
 * CurrentColumns. It is first loaded from the user's mail settings by GridColumnFactory, then
 * edited across postbacks by checkbox reads, arrow moves and the defaults button. It is saved with
 * SetAll only when OK is pressed with at least one column selected. The grid is built on first
 * load and again by every handler that changes the list.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web.UI;
using ZallaLio.Config.GridColumn;
using RenbeRix.HelperClasses;
using RenbeRix.HelperClasses.GridColumn;
using ZallaLio.RemoteInterface.DataClasses;
using EvbeDex.HyperControls;
using EvbeDex.Web;

namespace RenbeRix.UserControls.Popups
{
    /// <summary>
    /// Grid setup popup window
    /// </summary>
    public partial class frmGridSetup : CustomPage
    {
        public enum SetupType
        {
            Unknown, Notes, Contacts, Calendars, Tasks, Domains
        }

        public enum MoveType
        {
            MoveUp, MoveDown
        }

        /// <summary>
        /// The type of grid setup this will be used for
        /// </summary>
        public SetupType SetupMode
        {
            // Matching ignores case, and a missing value counts as empty. The singular "calendar"
            // is the value that selects Calendars, and any unmatched value gives Unknown.
            get
            {
                var returnType = SetupType.Unknown;
                switch ((Request.QueryString["type"] ?? string.Empty).ToLowerInvariant())
                {
                    case "contacts":
                        returnType = SetupType.Contacts;
                        break;
                    case "notes":
                        returnType = SetupType.Notes;
                        break;
                    case "calendar":
                        returnType = SetupType.Calendars;
                        break;
                    case "tasks":
                        returnType = SetupType.Tasks;
                        break;
                    case "domains":
                        returnType = SetupType.Domains;
                        break;
                }

                return returnType;
            }
        }

        /// <summary>
        /// The columns being currently worked on in the state of the grid setup
        /// </summary>
        public List<GridColumnConfig> CurrentColumns
        {
            // An empty stored list is treated like no stored list, so the columns are reloaded
            // from the user's settings. In Unknown mode no factory fills the list, so it stays
            // empty and the settings are fetched again on every read.
            get
            {
                var value = ViewState["CurrentColumns"];

                var columns = new List<GridColumnConfig>();

                if (value != null)
                {
                    columns = (List<GridColumnConfig>)value;
                }

                if (columns.Count > 0)
                {
                    return columns;
                }

                var userSettings = RemoteWrapper.GetUsersMailSettings(Global.CurrentUser, Global.CurrentUser.EmailAddress);

                switch (SetupMode)
                {
                    case SetupType.Contacts:
                        columns = GridColumnFactory.Contacts.GetAll(userSettings);
                        break;
                    case SetupType.Notes:
                        columns = GridColumnFactory.Notes.GetAll(userSettings);
                        break;
                    case SetupType.Calendars:
                        columns = GridColumnFactory.Calendars.GetAll(userSettings);
                        break;
                    case SetupType.Tasks:
                        columns = GridColumnFactory.Tasks.GetAll(userSettings);
                        break;
                    case SetupType.Domains:
                        columns = GridColumnFactory.Domains.GetAll(userSettings);
                        break;
                }

                // Storing the loaded list lets later reads in this request, and later postbacks,
                // work on the same edited columns instead of reloading them.
                ViewState["CurrentColumns"] = columns;
                return columns;
            }
            set { ViewState["CurrentColumns"] = value; }
        }

        /// <summary>
        /// The grid's move events and the three buttons are wired before base initialization runs.
        /// </summary>
        protected override void OnInit(EventArgs e)
        {
            HyperGrid1.OnMoveItemUp += HyperGrid1_OnMoveItemUp;
            HyperGrid1.OnMoveItemDown += HyperGrid1_OnMoveItemDown;
            btnOK.Click += btnOK_Click;
            btnDefaults.Click += btnDefaults_Click;
            btnCancel.Click += btnCancel_Click;
            base.OnInit(e);
        }

        protected void Page_Load(object sender, EventArgs e)
        {
            Title = GlobalStrings.VisibleFields;
            // On postbacks the grid is rebuilt by whichever handler changes the columns, not here.
            if (!IsPostBack)
            {
                GenerateGrid();
            }
        }

        /// <summary>
        /// Event handler for the cancel button click
        /// </summary>
        /// <param name="sender">The object that fired the event</param>
        /// <param name="e">The event data</param>
        protected void btnCancel_Click(object sender, EventArgs e)
        {
            // Closes the popup without saving, so any edits held in ViewState are dropped.
            ScriptManager.RegisterStartupScript(Page, GetType(), "CloseWindow", "ClosePopup();", true);
        }

        /// <summary>
        /// Event handler for the OK button click
        /// </summary>
        /// <param name="sender">The object that fired the event</param>
        /// <param name="e">The event data</param>
        protected void btnOK_Click(object sender, EventArgs e)
        {
            // The ticked checkboxes are read from the posted form first, so the selection check
            // below sees what the user actually chose.
            SaveSelectedColumns();

            // At least one column must stay visible. Otherwise the error is shown and the grid is
            // redrawn with the user's choices kept.
            if (CurrentColumns.Count(p => p.Selected) == 0)
            {
                ResultFailure = GlobalStrings.ErrorGridSetup;
                GenerateGrid();
                return;
            }

            // In Unknown mode nothing is saved, but the popup still closes.
            var userSettings = RemoteWrapper.GetUsersMailSettings(Global.CurrentUser, Global.CurrentUser.EmailAddress);
            switch (SetupMode)
            {
                case SetupType.Contacts:
                    GridColumnFactory.Contacts.SetAll(CurrentColumns, userSettings);
                    break;
                case SetupType.Notes:
                    GridColumnFactory.Notes.SetAll(CurrentColumns, userSettings);
                    break;
                case SetupType.Calendars:
                    GridColumnFactory.Calendars.SetAll(CurrentColumns, userSettings);
                    break;
                case SetupType.Tasks:
                    GridColumnFactory.Tasks.SetAll(CurrentColumns, userSettings);
                    break;
                case SetupType.Domains:
                    GridColumnFactory.Domains.SetAll(CurrentColumns, userSettings);
                    break;
            }

            ScriptManager.RegisterStartupScript(Page, GetType(), "CloseWindow", "ClosePopup();", true);
        }

        /// <summary>
        /// Sets all the columns back to default
        /// </summary>
        /// <param name="sender">The object that fired the event</param>
        /// <param name="e">The event data</param>
        protected void btnDefaults_Click(object sender, EventArgs e)
        {
            // The working list is replaced with a new list of the factory defaults. These are
            // shown but not saved until OK is pressed. In Unknown mode the list is left as it is.
            switch (SetupMode)
            {
                case SetupType.Notes:
                    CurrentColumns = new List<GridColumnConfig>(GridColumnFactory.Notes.DefaultColumns.Values);
                    break;
                case SetupType.Contacts:
                    CurrentColumns = new List<GridColumnConfig>(GridColumnFactory.Contacts.DefaultColumns.Values);
                    break;
                case SetupType.Calendars:
                    CurrentColumns = new List<GridColumnConfig>(GridColumnFactory.Calendars.DefaultColumns.Values);
                    break;
                case SetupType.Tasks:
                    CurrentColumns = new List<GridColumnConfig>(GridColumnFactory.Tasks.DefaultColumns.Values);
                    break;
                case SetupType.Domains:
                    CurrentColumns = new List<GridColumnConfig>(GridColumnFactory.Domains.DefaultColumns.Values);
                    break;
            }
            GenerateGrid();
        }

        /// <summary>
        /// Saves the columns in the grid that are currently selected to the state
        /// </summary>
        public void SaveSelectedColumns()
        {
            var columns = new List<GridColumnConfig>();
            foreach (var column in CurrentColumns)
            {
                // A checkbox field is posted only when it is ticked, so the presence of
                // "chk_column_" plus the column ID means the column is selected.
                column.Selected = Request.Form["chk_column_" + column.ID] != null;
                columns.Add(column);
            }
            CurrentColumns = columns;
        }

        /// <summary>
        /// The grid passes the row ID as an object holding a string. A value that does not parse
        /// leaves the order unchanged, but the grid is still redrawn.
        /// </summary>
        protected void HyperGrid1_OnMoveItemUp(object ID)
        {
            int colId;
            if (int.TryParse((string)ID, out colId))
            {
                MoveItemInList(MoveType.MoveUp, colId);
            }
            GenerateGrid();
        }

        protected void HyperGrid1_OnMoveItemDown(object ID)
        {
            int colId;
            if (int.TryParse((string)ID, out colId))
            {
                MoveItemInList(MoveType.MoveDown, colId);
            }
            GenerateGrid();
        }

        /// <summary>
        /// Moves an item in the column list either up or down
        /// </summary>
        /// <param name="type">The direction the item will be moved</param>
        /// <param name="id">The ID of the item to be moved</param>
        public void MoveItemInList(MoveType type, int id)
        {
            // Ticks made before an arrow click are captured first; otherwise they would be lost
            // when the grid is rebuilt from state.
            SaveSelectedColumns();

            var columns = CurrentColumns;

            // First throws if no column has this ID.
            var colToMove = columns.First(p => p.ID == id);
            // This is a swap of SortOrder with the neighbour whose order differs by 1. For
            // example, moving order 3 up makes the order-2 column 3 and this one 2. The first
            // column moved up, or the last moved down, keeps its order.
            switch (type)
            {
                case MoveType.MoveUp:
                    // Deferred LINQ queries run in order, so this loop finishes before the next
                    // condition is checked against the neighbour's already-raised order.
                    foreach (var col in columns.Where(t => t.SortOrder == colToMove.SortOrder - 1))
                    {
                        col.SortOrder++;
                    }

                    // The moved column steps up only if some other column's order is at or below
                    // its own. Moving order 3 up, the neighbour now at 3 qualifies, so the moved
                    // column becomes 2. With order 1 nothing qualifies, so it stays.
                    foreach (var col in columns.Where(t => t.ID == id && columns.Any(c => c.ID != id && c.SortOrder <= t.SortOrder)))
                    {
                        col.SortOrder--;
                    }
                    break;
                case MoveType.MoveDown:
                    // Mirror of the upward case: the column just below, with order one higher, is
                    // pulled up by one.
                    foreach (var col in columns.Where(t => t.SortOrder == colToMove.SortOrder + 1))
                    {
                        col.SortOrder--;
                    }

                    // Moving order 3 down in four columns: the old order-4 column is now 3, which
                    // qualifies, so the moved column becomes 4. The last column finds no other
                    // column at or above it and keeps its order.
                    foreach (var col in columns.Where(t => t.ID == id && columns.Any(c => c.ID != id && c.SortOrder >= t.SortOrder)))
                    {
                        col.SortOrder++;
                    }
                    break;
            }

            // Writes the reordered list back to ViewState so the next postback sees it.
            CurrentColumns = columns;
        }

        /// <summary>
        /// Generates the grid from the current state column lists
        /// </summary>
        public void GenerateGrid()
        {
            // The column layout is rebuilt on every call. The header checkbox calls the client
            // ToggleCheckboxes function, and the order column's arrows target lnkRefreshGrid.
            HyperGrid1.UseAutoSelect = false;
            HyperGrid1.UseAutoFocus = false;

            HyperGrid1.IsStaticGrid = true;
            HyperGrid1.Columns = new List<HGDataColumn>
            {
                new HGDataColumn("SelectedCheckbox", "<input type=\"checkbox\" ID=\"chkallcolumn\" name=\"chkallcolumn\" onclick=\"ToggleCheckboxes();\"></input>") { CssClass = "CheckBoxColumn" },
                new HGSortColumn("ID", GlobalStrings.Order)
                    { CssClass = "SmallImage",
                      UpImageUrl=string.Format("{0}Images/Misc/Up.gif", WebPath.VirtualSkinPath + Page.Theme + "/"),
                      DownImageUrl = string.Format("{0}Images/Misc/Down.gif", WebPath.VirtualSkinPath + Page.Theme + "/"),
                      TargetClientID=lnkRefreshGrid.ClientID,
                      DashOnEmpty=true
                    },
                new HGDataColumn("Name", GlobalStrings.Name),
            };

            // Rows are bound sorted by SortOrder, not by list position, so moves only need to
            // change SortOrder. OrderBy is stable, so equal orders keep their list order.
            HyperGrid1.QuickBind(CurrentColumns.OrderBy(p => p.SortOrder).ToArray());
        }
    }
}
