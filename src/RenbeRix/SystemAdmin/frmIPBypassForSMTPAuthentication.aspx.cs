/*
 * Keeps the list of IP addresses and IP ranges that may skip SMTP authentication, shown in a list
 * box that stands in for the stored list. The list is read through RemoteWrapper only on the first
 * request of the page. Each add or delete edits the list box first, and SaveList then writes every
 * entry back in one call. ErrorText carries the outcome of each step, and btnAdd_Click also uses
 * it to decide whether to save.
 */
namespace RenbeRix.SystemAdmin {
    using System;
    using RenbeRix.HelperClasses;
    using System.ComponentModel;
    using System.Web;
    using System.Web.SessionState;
    using System.Web.UI;
    using System.Web.UI.WebControls;
    using System.Web.UI.HtmlControls;

    public class frmIPBypassForSMTPAuthentication : CustomPage {
        protected System.Web.UI.WebControls.ListBox lbWhiteList;
        protected System.Web.UI.WebControls.LinkButton btnAdd;
        protected System.Web.UI.WebControls.TextBox txtAdd;
        protected System.Web.UI.WebControls.LinkButton btnDeleteSelectedItem;
        protected System.Web.UI.WebControls.Panel pnlMain;
        protected CYBERAKT.WebControls.Navigation.ASPnetMenu WinXpMenu;

        protected override void OnInit(EventArgs e) {
            InitializeComponent();
            base.OnInit(e);
        }
        
        /// <summary>
        ///		Required method for Designer support - do not modify
        ///		the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent() {
            this.btnAdd.Click += new System.EventHandler(this.btnAdd_Click);
            this.btnDeleteSelectedItem.Click += new System.EventHandler(this.btnDeleteSelectedItem_Click);
            this.Load += new System.EventHandler(this.Page_Load);
        }

        /// <summary>
        /// The menu is built on every request, but the list is loaded only on the first one; on
        /// postbacks the handlers work on whatever items the list box carried across the round
        /// trip.
        /// </summary>
        private void Page_Load(object sender, System.EventArgs e) {
            RenbeRix.HelperClasses.MENU_Functions.BuildAdminMenu(WinXpMenu, this);
            if(!IsPostBack) {
                this.Title = "IP Bypass For SMTP Authentication";
                this.TipText = "From this page you can control what IP’s will bypass any domain that has SMTP authentication enabled.  " +
                    "This is often used to allow clients who have applications that do not support SMTP authentication to bypass this check. To enter in a range " +
                    "of IP’s, please use the following syntax: 10.0.0.1-10.0.0.255  Please see the [help] for more information.";
                //we want to load the list
                this.LoadList();
            }
        }

        /// <summary>
        /// SelectedIndex is -1 when nothing is picked, so the click then does nothing and makes no
        /// save call.
        /// </summary>
        private void btnDeleteSelectedItem_Click(object sender, System.EventArgs e) {
            //deletes selected item
            if(this.lbWhiteList.SelectedIndex != -1) {
                this.lbWhiteList.Items.Remove(this.lbWhiteList.SelectedItem);
                this.SaveList();
            }
        }

        private void btnAdd_Click(object sender, System.EventArgs e) {
            //adds item to the list
            this.ErrorText = "";

            //first we need to validate the data.  We only attempt to add IP's or IP ranges
            string text = this.txtAdd.Text.Trim().Replace(" ", "");
            // One part means a single address, two parts mean a start and end of a range, and
            // three or more (such as "a-b-c") fall through to the invalid branch.
            string[] rangeCheck = text.Split(Convert.ToChar("-"));

            if(rangeCheck.Length == 1) {
                if(EvbeDex.Common.Parser.VerifyIP(text)) {
                    // ListItem equality compares text and value, so a duplicate is caught only
                    // when the cleaned string matches exactly; the same address written another
                    // way is added again.
                    if(!this.lbWhiteList.Items.Contains(new ListItem(text))) {
                        this.lbWhiteList.Items.Add(text);
                    }
                    else {
                        this.ErrorText = "You have already added that IP or range.";
                    }
                }
                else {
                    this.ErrorText = "You did not enter a valid IP or IP range.";
                }
            }
            else if(rangeCheck.Length == 2) {
                // Each end of the range is checked on its own with the same parser used for single
                // addresses.
                bool start = EvbeDex.Common.Parser.VerifyIP(rangeCheck[0]);
                bool end = EvbeDex.Common.Parser.VerifyIP(rangeCheck[1]);
                if(!start || !end) {
                    this.ErrorText = "You did not enter a valid IP or IP range.";
                }
                else if(!this.lbWhiteList.Items.Contains(new ListItem(text))) {
                    this.lbWhiteList.Items.Add(text);
                }
                else {
                    this.ErrorText = "That item has already been added.";
                }
            }
            else {
                this.ErrorText = "You did not enter a valid IP or IP range.";
            }

            // Save and clear the text box only on success; on error the typed text stays so it can
            // be corrected.
            if(this.ErrorText == "") {
                //then the IP's were valid and are now added, we need to save the list
                //and clear the text box
                this.SaveList();
                this.txtAdd.Text = "";
            }
        }

        /// <summary>
        /// If the remote call throws, the list box is left as it was, because Clear runs only after
        /// the data has arrived.
        /// </summary>
        private void LoadList() {
            //this method attempts to load the white list
            try {
                System.Collections.Generic.List<ZallaLio.Config.SMTPAuthBypassItem> data = RemoteWrapper.GetSMTPAuthWhiteList(Global.CurrentUser);
                this.lbWhiteList.Items.Clear();
                foreach(ZallaLio.Config.SMTPAuthBypassItem item in data) {
                    // Only the address of each stored item is shown, so the list box text is the
                    // whole round-tripped state.
                    this.lbWhiteList.Items.Add(item.address);
                }
            }
            catch {
                this.ErrorText = "Failed to load list";
            }
        }

        /// <summary>
        /// Rebuilds the full list from the text of every list box entry and replaces the stored
        /// list with it. If this throws, the list box already holds the change while the stored
        /// list does not, until the page loads again.
        /// </summary>
        private void SaveList() {
            //this method attempts to save the current list
            try {
                System.Collections.Generic.List<ZallaLio.Config.SMTPAuthBypassItem> items = new System.Collections.Generic.List<ZallaLio.Config.SMTPAuthBypassItem>();
                for(int i=0; i<this.lbWhiteList.Items.Count; i++) {
                    items.Add(new ZallaLio.Config.SMTPAuthBypassItem { address = this.lbWhiteList.Items[i].Text });
                }
                RemoteWrapper.SetSMTPAuthWhiteList(Global.CurrentUser, items);
            }
            catch(System.Exception ex) {
                Utility.LogError(ex, "Failed to save IP bypass list");
                this.ErrorText = "Failed to save list";
            }
        }
    }
}
