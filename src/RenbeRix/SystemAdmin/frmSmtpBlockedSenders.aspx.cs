/*
 * Lists SMTP block rules with a readable type column and deletes the checked ones. BlockRules
 * reads and writes the whole rule array through the remote config on every access, so GenerateGrid
 * shows the server state and btnDelete_Click writes back a filtered copy before rebuilding. Rows
 * are keyed by rule ID: the checkbox column feeds IDs to CheckedRows, and the edit link passes the
 * ID to frmSmtpBlockedSender.aspx. Deletions are recorded in the administrative log with the
 * current admin's name.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;
using ZallaLio.Config.Security;
using EvbeDex.Web.WebControls;
using EvbeDex.HyperControls;
using RenbeRix.HelperClasses;
using EvbeDex.Web;
using System.Collections.Generic;
using System.Linq;
using EvbeDex.HyperControls;

namespace RenbeRix.SystemAdmin
{
    public class frmSmtpBlockedSenders : CustomPage
    {
        protected EvbeDex.Web.WebControls.MenuBar menuSmtpBlockSenders;
        protected EvbeDex.Web.WebControls.MenuItem btnAdd;
        protected EvbeDex.Web.WebControls.MenuItem btnEdit;
        protected EvbeDex.Web.WebControls.MenuItem btnDelete;
        protected EvbeDex.Web.WebControls.MenuContext contextSmtpBlockSenders;
        protected System.Web.UI.UpdatePanel UP1;
        protected EvbeDex.HyperControls.HyperGrid HyperGrid1;
        protected System.Web.UI.WebControls.LinkButton lnkRefresh;

        /// <summary>Gets or sets the smtp block rules</summary>
        private SmtpBlockRule[] BlockRules
        {
            get { return RemoteWrapper.GetSmtpBlockRules(Global.CurrentUser); }
            set { RemoteWrapper.SetSmtpBlockRules(Global.CurrentUser, value); }
        }

        /// <summary>Performs customized initialization of the page</summary>
        /// <param name="e"></param>
        protected override void OnInit(EventArgs e)
        {
            this.Load += this.frmSmtpBlockedSenders_Load;

            this.lnkRefresh.Click += lnkRefresh_Click;
            this.btnDelete.Click += btnDelete_Click;
            // The Delete key in the grid uses the same delete script as the Delete menu item.
            this.HyperGrid1.DeleteKeyCallback = this.btnDelete.GetDeleteScriptName();
            base.OnInit(e);
        }

        /// <summary>The load routine for the page</summary>
        /// <param name="sender">the form</param>
        /// <param name="e">load event arguments</param>
        private void frmSmtpBlockedSenders_Load(object sender, EventArgs e)
        {
            this.Title = RenbeRix.HelperClasses.GlobalStrings.SMTPBlockedSenders;
            // The context menu is attached on every load, postbacks included, while this handler
            // binds the grid only on the first request.
            this.contextSmtpBlockSenders.CreateContext(HyperGrid1, this.btnEdit, this.btnDelete);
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
            // The property names must match the column field names below: ID, AddressToBlock,
            // BlockType, Description.
            var blockList = BlockRules.Select(r => new { ID = r.ID, AddressToBlock = r.AddressToBlock, BlockType = this.GetTypeText(r), Description = r.Description }).ToList();
            this.ShowGridFooter = true;
            HyperGrid1.Columns = new List<HGDataColumn>
			{
				new HGUrlColumn("ID", WebPath.VirtualAppPath + "SystemAdmin/frmSmtpBlockedSender.aspx?ID={0}"),
				new HGCheckBoxColumn("ID"),
				new HGDataColumn("AddressToBlock", RenbeRix.HelperClasses.Strings.SystemAdmin.frmSmtpBlockedSender.BlockedSender) {HtmlEncode = true},
				new HGDataColumn("BlockType", GlobalStrings.Type) {HtmlEncode = true},
				new HGDataColumn("Description", GlobalStrings.Description) {HtmlEncode = true}
			};
            HyperGrid1.DoubleClickCallback = "DoubleClick";
            this.HyperGrid1.DoubleClickUrlColumn = (HGUrlColumn)HyperGrid1.Columns[0];
            HyperGrid1.QuickBind(blockList);

            SetSecondaryTitleToItemCount(blockList.Count);
        }

        private string GetTypeText(SmtpBlockRule blockRule)
        {
            // Any type other than EmailAddress is labelled as an EHLO domain rule.
            string result = blockRule.Type == SmtpBlockRuleType.EmailAddress ? GlobalStrings.EmailAddress : RenbeRix.HelperClasses.Strings.SystemAdmin.frmSmtpBlockedSender.EhloDomain;
            // Direction is shown only for email address rules; an unspecified direction, or a
            // value not handled by the switch, leaves the bare type label.
            if (blockRule.Type == SmtpBlockRuleType.EmailAddress && blockRule.Direction != SmtpBlockRuleDirection.Unspecified)
            {
                switch(blockRule.Direction)
                {
                    case SmtpBlockRuleDirection.Incoming:
                        // An incoming email rule reads as the email address label followed by the
                        // incoming label in square brackets.
                        result = string.Format("{0} [{1}]", result, GlobalStrings.Incoming);
                        break;
                    case SmtpBlockRuleDirection.Outgoing:
                        result = string.Format("{0} [{1}]", result, GlobalStrings.Outgoing);
                        break;
                    case SmtpBlockRuleDirection.Both:
                        result = string.Format("{0} [{1}]", result, GlobalStrings.Both);
                        break;
                }
            }
            return result;
        }

        protected void btnDelete_Click(object sender, EventArgs e)
        {
            // Keeps rules whose ID is not among the checked row values, so with rules 1, 2 and 3
            // and rule 2 checked, rules 1 and 3 are saved. The getter here is one remote read and
            // the assignment is one remote write.
            BlockRules = BlockRules.Where(r => !this.HyperGrid1.CheckedRows.Contains(r.ID)).ToArray();
            RenbeRix.HelperClasses.Logs.AdministrativeLog.Instance.Log(String.Format("SMTP blocking item(s) deleted by '{0}'", Global.CurrentAdmin), EvbeDex.Common.Logging.LogLevels.Information);
            // Reads the rules again so the grid and item count reflect the saved list.
            GenerateGrid();
        }
    }
}
