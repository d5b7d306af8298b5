/*
 * Adds or renames one entry in the forwarding blacklist from a popup. Page_Load fills the text box
 * from the DomainName query value, and SaveIcon_Click rewrites the list on the server and then
 * closes the popup by script.
 */
using System;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;
using ZallaLio.Config;
using EvbeDex.Web.WebControls;
using EvbeDex.HyperControls;
using RenbeRix.HelperClasses;

namespace RenbeRix.SystemAdmin
{
    public class frmSmtpBlockedRecipient : CustomPage
    {
        protected EvbeDex.Web.Controls.ButtonBarIcon CancelIcon;
        protected EvbeDex.Web.Controls.ButtonBarIcon SaveIcon;
        protected System.Web.UI.UpdatePanel UpdatePanel1;
        protected EvbeDex.HyperControls.SettingsContainer SettingsContainer1;
        protected EvbeDex.HyperControls.TextSetting txtDomainName;

        /// <summary>
        /// Gets or sets the blocked senders list
        /// </summary>
        private string[] BlockedSenders
        {
            // Each read and each write goes straight to the remote config, and nothing is cached
            // on the page.
            get { return RemoteWrapper.GetForwardBlackList(Global.CurrentUser); }
            set { RemoteWrapper.SetForwardBlackList(Global.CurrentUser, value); }
        }

        /// <summary>The load routine for the page</summary>
        /// <param name="sender">the form</param>
        /// <param name="e">load event arguments</param>
        protected void Page_Load(object sender, EventArgs e)
        {

            this.Title = RenbeRix.HelperClasses.GlobalStrings.ForwardingBlacklist;
            if (!IsPostBack)
            {
                if (Request.QueryString["DomainName"] != null)
                    this.txtDomainName.Text = Request.QueryString["DomainName"];
                this.txtDomainName.Focus();
            }
        }

        /// <summary>Click event for the save button</summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        protected void SaveIcon_Click(object sender, EventArgs e)
        {
            if (!ValidateSettingsAndResize())
                return;
            string[] blockedSenders = BlockedSenders;

            // Stays true only when no entry equals the query value, so true here means a new entry
            // is appended.
            bool found = true;
            for (int i = 0; i < blockedSenders.Length; i++)
            {
                if (blockedSenders[i] == Request.QueryString["DomainName"])
                {
                    found = false;
                    blockedSenders[i] = this.txtDomainName.Text;
                    // Saved once for each matching entry: with [a, b], DomainName=b and text c,
                    // the list becomes [a, c].
                    BlockedSenders = blockedSenders;
                }
            }

            if (found)//create
            {
                // Without a matching query value the text is appended, so [a, b] plus c gives [a,
                // b, c].
                string[] newDomains = new string[blockedSenders.Length + 1];
                for (int i = 0; i < blockedSenders.Length; i++)
                    newDomains[i] = blockedSenders[i];
                newDomains[blockedSenders.Length] = this.txtDomainName.Text;
                BlockedSenders = newDomains;
            }

            // Runs after either save path and asks the browser to run ClosePopup once the response
            // is applied.
            ScriptManager.RegisterStartupScript(this, GetType(), "closewindow", "ClosePopup();", true);
        }
    }
}
