using System;
using System.Collections.Generic;
using System.Linq;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using EvbeDex.HyperControls;
using EvbeDex.Reports;
using EvbeDex.Web;
using RenbeRix.HelperClasses;
using ZallaLio.RemoteInterface.DataClasses;
using SmartAssembly.Attributes;
using EvbeDex.Web.WebControls;
using MenuItem = EvbeDex.Web.WebControls.MenuItem;

namespace RenbeRix.Reports
{
    /// <summary>
    /// This is the page that shows all the email reports that are scheduled.
    /// </summary>
    public partial class frmEditEmailReports : CustomPage
    {
        #region Protected Variables

        protected UpdatePanel UpdatePanel3;
        protected MenuBar menuEmailReports;
        protected MenuItem btnNew;
        protected MenuItem btnSend;
        protected MenuItem btnEdit;
        protected MenuItem btnDelete;
        protected MenuContext contextEmailReports;
        protected UpdatePanel UpdatePanel1;
        protected HyperGrid HyperGrid1;
        protected LinkButton lnkRefresh;

        #endregion

        #region Properties

        /// <summary>
        /// Used to see if the page is shown at user level.
        /// </summary>
        public bool isUser
        {
            get
            {
                // A missing "level" parameter is treated as administrator level rather than
                // throwing.
                return (Request.QueryString["level"] ?? "") == "user";
            }
        }

        /// <summary>
        /// The EmailIDList to that the report options page knows what one(s) it will send to.
        /// </summary>
        public List<string> EmailIDList
        {
            // Returns null until the send button has stored a list in this session.
            get { return (List<string>)Session["EmailToSendIDList"]; }
            set { Session["EmailToSendIDList"] = value; }
        }

        #endregion

        #region Events

        protected override void OnInit(EventArgs e)
        {
            btnSend.Click += SendIcon_Click;
            btnDelete.Click += DeleteIcon_Click;
            // Refresh only rebuilds the grid; it does not reset checked rows or the send list.
            lnkRefresh.Click += delegate { GenerateGrid(); };
            base.OnInit(e);
        }

        /// <summary>
        /// The page load event.
        /// </summary>
        protected void Page_Load(object sender, EventArgs e)
        {
            ReportHelper.RedirectIfNotEnterprise(true);
            Title = GlobalStrings.ScheduledEmailReports;
            contextEmailReports.CreateContext(HyperGrid1, btnSend, btnEdit, btnDelete);
            HyperGrid1.DeleteKeyCallback = btnDelete.GetDeleteScriptName();
            ShowGridFooter = true;

            // On postbacks the grid is rebuilt by the click handlers instead, so it is not built
            // twice.
            if (!IsPostBack)
                GenerateGrid();
        }

        /// <summary>
        /// The event for the delete item button.
        /// </summary>
        protected void DeleteIcon_Click(object sender, EventArgs e)
        {
            // CheckedRows holds report IDs, since the checkbox column binds to "ID".
            foreach (string email in HyperGrid1.CheckedRows)
                ReportHelper.DeleteEmailReport(email, isUser);

            // Rebuilt after deleting so the removed rows and the item count disappear from the
            // page.
            GenerateGrid();
        }

        /// <summary>
        /// The event for the new item button.
        /// </summary>
        protected void NewIcon_Click(object sender, EventArgs e)
        {
            // isUser is written as "True" or "False", which the client script receives as its
            // argument.
            ScriptManager.RegisterStartupScript((Page)this, GetType(), "newitem", "NewItem(" + isUser + ");", true);
        }

        /// <summary>
        /// The event for the send item button.
        /// </summary>
        protected void SendIcon_Click(object sender, EventArgs e)
        {
            // With nothing checked the grid is refreshed but the stored send list and popup are
            // left untouched.
            if (HyperGrid1.CheckedRows.Count > 0)
            {
                // A new list replaces any earlier selection so the confirm popup sends only to the
                // rows checked now.
                EmailIDList = new List<string>();
                foreach (string email in HyperGrid1.CheckedRows)
                    EmailIDList.Add(email);
                GenerateGrid();
                // The popup reads EmailIDList from the session, so it must be stored before this
                // script runs.
                ScriptManager.RegisterClientScriptBlock(Page, GetType(), "EmailPopup", "var url = \"" +
                    WebPath.VirtualAppPath + "UserControls/Popups/frmEmailConfirm.aspx" +
                    (isUser ? "?level=user" : "") + "\"; window.name = \"GenericWindow\"; " +
                    "SpawnHyperWindow(url, 380, 125);", true);
            }
            else
                GenerateGrid();
        }

        /// <summary>
        /// Function used to generate our data grid.
        /// </summary>
        public void GenerateGrid()
        {
            HyperGrid1.Columns = new List<HGDataColumn> {
                    new HGUrlColumn("ID", WebPath.VirtualAppPath + "Reporting/frmEditEmailReport.aspx?emailID={0}" + (isUser ? "&level=user" : "")),
                    new HGCheckBoxColumn("ID"),
                    new HGDataColumn("ReportItem", Strings.Reports.frmEditEmailReports.ReportItem),
                    new HGDataColumn("Subject", GlobalStrings.Subject),
                    new HGDataColumn("DateRange", GlobalStrings.Frequency) { HorizontalAlign = HorizontalAlign.Center },
                };
            // Double-click opens the same editor URL as the first column; this cast depends on
            // that column staying first.
            HyperGrid1.DoubleClickUrlColumn = (HGUrlColumn)HyperGrid1.Columns[0];
            HyperGrid1.DoubleClickCallback = "DoubleClick";

            EmailReport[] realemailreports = ReportHelper.GetEmailReports(isUser);
            List<ModifiedEmailReport> modEmailReports = new List<ModifiedEmailReport>();
            foreach (EmailReport er in realemailreports)
            {
                try
                {
                    // Called only to check that the underlying report still exists; the result is
                    // discarded.
                    ReportHelper.GetCustomReport(er.ReportID, isUser);
                    modEmailReports.Add(new ModifiedEmailReport
                    {
                        ID = er.ID,
                        Subject = er.Subject,
                        ReportItem = er.Name,
                        DateRange = er.Frequency.ToString()
                    });
                }
                catch (Exception ex)
                {
                    // Only an email report whose report no longer exists is deleted; after any
                    // other error it is kept and left out of the list.
                    if (ex.Message.IndexOf("does not exist") != -1)
                        ReportHelper.DeleteEmailReport(er.ID, isUser);
                }
            }
            // Binds the trimmed ModifiedEmailReport rows rather than EmailReport, so the grid gets
            // only these four fields.
            HyperGrid1.QuickBind(modEmailReports);
            SetSecondaryTitleToItemCount(modEmailReports.Count);
        }

        #endregion

        /// <summary>
        /// The HyperGrid1 regenerate grid event.
        /// </summary>
        protected void HyperGrid1_RegenerateGrid(object sender, EventArgs args)
        {
            GenerateGrid();
        }

        /// <summary>
        /// Modified EmailReport Class to obscure certain data.
        /// </summary>
        [DoNotObfuscateType]
        private class ModifiedEmailReport
        {
            public string ID { get; set; }
            public string Subject { get; set; }
            public string ReportItem { get; set; }
            public string DateRange { get; set; }
        }
    }
}
