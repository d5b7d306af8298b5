namespace RenbeRix.Main
{
	using System;
	using EvbeDex.ZallaLio.Remoting;
	using RenbeRix.HelperClasses;
	using CYBERAKT.WebControls.Navigation;

	/// <summary>
	/// The content filtering page.
	/// </summary>
	public class frmMyContentFiltering : CustomPage
	{
		protected System.Web.UI.WebControls.LinkButton btnAddRule;
		protected ASPnetMenu WinXpMenu;
		protected System.Web.UI.WebControls.LinkButton btnSave;
		protected System.Web.UI.WebControls.Label lblAltMenu;
		protected RenbeRix.UserControls.UpDownBox udBox;
		
		
		/// <summary>
		/// Wires up all events;
		/// </summary>
		protected override void OnInit(EventArgs e)
		{
			//
			// CODEGEN: This call is required by the ASP.NET Web Form Designer.
			//
			InitializeComponent();
			AttachEvents();
			base.OnInit(e);
		}
		
		/// <summary>
		/// Wires up the designer events.
		/// </summary>
		private void InitializeComponent()
		{
			this.btnAddRule.Click += new System.EventHandler(this.btnAddRule_Click);
			this.btnSave.Click += new System.EventHandler(this.btnSave_Click);
			this.Load += new System.EventHandler(this.Page_Load);
		}

		/// <summary>
		/// Wires ups all events.
		/// </summary>
		private void AttachEvents()
		{
			udBox.OnAddClick +=new EventHandler(btnAddRule_Click); 
		}

		/// <summary>
		/// triggers on the pageload event.
		/// </summary>
		private void Page_Load(object sender, System.EventArgs e)
		{
			// build the dynamic menu
			RenbeRix.HelperClasses.MENU_Functions.BuildDynamicMenu(WinXpMenu, this, ref lblAltMenu);
			
			
			// if they aren't coming back from a postback
			if(!IsPostBack)
			{
				Title = "My Content Filtering";
				TipText = "From this page you can configure content filtering for all emails that are destined for your user.  "
					+ "An unlimited number of filters can be created with different actions allowing you to organize your emails "
					+ "or attempt to eliminate spam.  "
					+ "<div class=tiptextcaution>Be aware, content filtering is also available at the domain level in place of duplicating rules for every user.</div>";
			}
		}

		/// <summary>
		/// creates a new rule
		/// </summary>
		private void btnAddRule_Click(object sender, System.EventArgs e)
		{
			Response.Redirect("frmaddeditcontentfilteringrule.aspx");
		}

		/// <summary>
		/// saves any changes to the filters.
		/// </summary>
		private void btnSave_Click(object sender, System.EventArgs e)
		{
			udBox.Save();
			
			TipText = "Your settings have been saved";
		}
	}
}
