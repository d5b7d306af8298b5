/*
 * Serves the domain content filtering page. The udBox user control does the filter work, and this
 * code-behind only wires buttons, sets the page text and redirects. Both the page's add button and
 * the control's own add event run the same handler, which sends the browser to
 * frmaddeditdomaincontentfilter.aspx. Saving is handed to udBox.Save.
 */
using System;
using RenbeRix.HelperClasses;

namespace RenbeRix.DomainAdmin
{
    public class frmDomainContentFiltering : CustomPage
    {
        #region Controls

        protected CYBERAKT.WebControls.Navigation.ASPnetMenu WinXpMenu;
        protected System.Web.UI.WebControls.LinkButton btnAddRule;
        protected System.Web.UI.WebControls.LinkButton btnSave;
        protected System.Web.UI.WebControls.Label lblAltMenu;
        protected RenbeRix.UserControls.UpDownBox udBox;
        
        #endregion

        #region Event handling

        protected override void OnInit(EventArgs e)
        {
            InitializeComponent();
            // Also subscribes to the user control's add event, so adding a rule behaves the same
            // from either button.
            AttachEvents();
            base.OnInit(e);
        }

        private void InitializeComponent()
        {
            btnAddRule.Click += new System.EventHandler(this.btnAddRule_Click);
            btnSave.Click += new System.EventHandler(this.btnSave_Click);
            this.Load += new System.EventHandler(this.Page_Load);
        }

        private void AttachEvents()
        {
            udBox.OnAddClick += new System.EventHandler(this.btnAddRule_Click);
        }

        private void Page_Load(object sender, System.EventArgs e)
        {
            // The menu is rebuilt on every request, postbacks included, because this call sits
            // outside the IsPostBack check.
            RenbeRix.HelperClasses.MENU_Functions.BuildDynamicMenu(WinXpMenu, this, ref lblAltMenu);

            if (!IsPostBack)
            {
                Title = "Domain Content Filtering";
                TipText = "From this page you can configure content filtering for all emails that are destined for your domain.  An unlimited number of " +
                    "filters can be created with different actions allowing users to organize their emails or in an attempt to eliminate spam.  " +
                    "<div class=tiptextcaution>Be aware, this will filter emails prior to being sent to the user’s mailbox.  Since users can configure their own content " +
                    "filtering, you may want to minimize the loss of emails at the domain level, eliminating or filtering only items that affect the entire domain.</div>";

                udBox.DomainMode = true;
            }
        }

        private void btnSave_Click(object sender, System.EventArgs e)
        {
            udBox.Save();
            // The success message is set only after Save returns, so an exception from Save leaves
            // it unset.
            ResultSuccess = "Your settings have been saved.";
        }

		private void btnAddRule_Click(object sender, System.EventArgs e)
        {
            this.Response.Redirect("frmaddeditdomaincontentfilter.aspx");
        }

        #endregion


    }
}
