/*
 * Lists the forwarding blacklist in a grid and lets the admin delete checked entries or open
 * frmSmtpBlockedRecipient.aspx to add or edit one. Every grid build and every delete reads the
 * list afresh through BlockedSenders, which calls the remote config. A delete writes the whole
 * reduced array back before the grid is rebuilt. Rows are keyed by the domain text itself, so the
 * checkbox values in CheckedRows are domain names and the edit link carries the name in its query
 * string.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;
using ZallaLio.Config;
using EvbeDex.Web.WebControls;
using EvbeDex.HyperControls;
using RenbeRix.HelperClasses;
using EvbeDex.Web;
using System.Collections.Generic;
using System.Linq;
using EvbeDex.HyperControls;

namespace RenbeRix.SystemAdmin
{
    public class frmSmtpBlockedRecipients : CustomPage
    {
        protected EvbeDex.Web.WebControls.MenuBar menuBlockedRecipients;
        protected EvbeDex.Web.WebControls.MenuItem btnAdd;
        protected EvbeDex.Web.WebControls.MenuItem btnEdit;
        protected EvbeDex.Web.WebControls.MenuItem btnDelete;
        protected EvbeDex.Web.WebControls.MenuContext contextMenuBlockedRecipients;
        protected System.Web.UI.UpdatePanel UP1;
        protected EvbeDex.HyperControls.HyperGrid HyperGrid1;
        protected System.Web.UI.WebControls.LinkButton lnkRefresh;

        /// <summary>Gets or sets the list of blocked domains</summary>
        private string[] BlockedSenders
        {
            get { return RemoteWrapper.GetForwardBlackList(Global.CurrentUser); }
            set { RemoteWrapper.SetForwardBlackList(Global.CurrentUser, value); }
        }

        /// <summary>Performs customized initialization of the page</summary>
        /// <param name="e"></param>
        protected override void OnInit(EventArgs e)
        {
            this.Load += this.frmSmtpBlockedRecipients_Load;

            this.lnkRefresh.Click += lnkRefresh_Click;
            this.btnAdd.Click += btnAdd_Click;
            this.btnDelete.Click += btnDelete_Click;
            // Lets the Delete key in the grid trigger the same delete script as the Delete menu
            // item.
            this.HyperGrid1.DeleteKeyCallback = this.btnDelete.GetDeleteScriptName();
            base.OnInit(e);
        }

        /// <summary>The load routine for the page</summary>
        /// <param name="sender">the form</param>
        /// <param name="e">load event arguments</param>
        private void frmSmtpBlockedRecipients_Load(object sender, EventArgs e)
        {
            this.Title = RenbeRix.HelperClasses.GlobalStrings.ForwardingBlacklist;
            // Only the first request binds here; later rebinding comes from the refresh,
            // regenerate and delete handlers.
            if (!IsPostBack)
            {
                GenerateGrid();
            }
        }

        /// <summary>Click event used to build a refresh button</summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void lnkRefresh_Click(object sender, EventArgs e)
        {
            GenerateGrid();
        }

        /// <summary>The DataBinding of the grid.</summary>
        /// <param name="sender">The HyperGrid this event originated from</param>
        /// <param name="args">Event Args for the event</param>
        protected void HyperGrid1_RegenerateGrid(object sender, EventArgs args)
        {
            GenerateGrid();
        }

        private void GenerateGrid()
        {
            this.contextMenuBlockedRecipients.CreateContext(HyperGrid1, null, this.btnEdit, this.btnDelete);
            this.ShowGridFooter = true;

            // Wraps each string in a record so the grid can bind to the DomainName property by
            // name.
            List<BlockedSender> ipList = BlockedSenders.Select(item => new BlockedSender { DomainName = item }).ToList();

            HyperGrid1.Columns = new List<HGDataColumn>
			{
				new HGUrlColumn("DomainName", WebPath.VirtualAppPath + "SystemAdmin/frmSmtpBlockedRecipient.aspx?DomainName={0}"),
				new HGCheckBoxColumn("DomainName"),
				new HGDataColumn("DomainName", GlobalStrings.DomainName) {HtmlEncode = true}
			};
            // Double-clicking a row follows the edit link built by the first column.
            HyperGrid1.DoubleClickUrlColumn = (HGUrlColumn)HyperGrid1.Columns[0];
            HyperGrid1.DoubleClickCallback = "DoubleClick";
            HyperGrid1.QuickBind(ipList);

            SetSecondaryTitleToItemCount(ipList.Count);
        }

        protected void btnAdd_Click(object sender, EventArgs e)
        {
            // No DomainName is passed, so the editor finds no match and appends a new entry on
            // save.
            Response.Redirect(WebPath.VirtualAppPath + "SystemAdmin/frmSmtpBlockedRecipient.aspx");
        }

        protected void btnDelete_Click(object sender, EventArgs e)
        {
            List<string> newBlockedSenders = new List<string>();
            foreach (string currentDomainName in BlockedSenders)
            {
                bool found = false;
                // Compares with case ignored: with [A.com, b.com] and a.com checked, only b.com is
                // kept, and every duplicate of a checked name is dropped.
                foreach (string checkedRow in this.HyperGrid1.CheckedRows)
                    if (String.Compare(currentDomainName, checkedRow, true) == 0)
                    {
                        found = true;
                        break;
                    }
                if (!found)
                    newBlockedSenders.Add(currentDomainName);
            }
            // The whole array is written back in one call, then GenerateGrid reads it again so the
            // grid shows what was saved.
            BlockedSenders = newBlockedSenders.ToArray();
            GenerateGrid();
        }

        /// <summary>A grid data record used by the HyperGrid for displaying blocked domains in grid</summary>
        [global::SmartAssembly.Attributes.DoNotObfuscateType]
        private class BlockedSender
        {
            /// <summary>
            /// Domain to block
            /// </summary>
            public string DomainName { get; set; }
        }
    }
}
