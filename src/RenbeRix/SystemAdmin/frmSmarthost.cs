/*
 * An ASP.NET admin page that lists and edits the current user's smarthost rules, each a single IP
 * address or a "start-stop" range, read and written as a string array through RemoteWrapper. On
 * first load, Page_Load builds the tab strip, then handles a "del" query value by removing that
 * rule and an "add" query value by showing the add form in place of the list. The grid is rebuilt
 * from the stored list on every load. Rule edits read the whole list, change it in memory and
 * write the whole array back.
 */
namespace RenbeRix.SystemAdmin
{
	using System;
	using RenbeRix.HelperClasses;
	using System.Data;
	using System.Web;
	using System.Web.UI.WebControls;
	using System.Web.UI.HtmlControls;
    using EvbeDex.ZallaLio.Remoting;

	/// <summary>
	///		Summary description for frmSmarthost.
	/// </summary>
	public class frmSmarthost : CustomPage
	{
		private const string PAGE_Add = "Add";
		private const string PAGE_Item = "Item";
		private const string PAGE_ErrorFailedToLoad = "ErrorFailedToLoad";

		protected Label AddServerLabel;

		protected EvbeDex.Web.Controls.HoverGrid HoverGridResults;

		protected EvbeDex.Web.Controls.ValidatedTextBox AddIPAddress;
		protected EvbeDex.Web.Controls.ValidatedTextBox AddIPRangeStart;
		protected EvbeDex.Web.Controls.ValidatedTextBox AddIPRangeStop;
		protected HtmlTable ListTable;
		protected EvbeDex.Web.Controls.GlobalizedLabel Globalizedlabel3;
		protected EvbeDex.Web.Controls.GlobalizedLabel Globalizedlabel1;
		protected EvbeDex.Web.Controls.GlobalizedLabel Globalizedlabel2;
		protected EvbeDex.Web.Controls.GlobalizedLabel Globalizedlabel4;
		protected EvbeDex.Web.Controls.GlobalizedLabel Globalizedlabel6;
		protected EvbeDex.Web.Controls.CustomPageTitle titleControl;
		protected RenbeRix.UserControls.SkinTextImageButton SaveTextImageButton;
		protected RenbeRix.UserControls.IconBarSeparator IconBarSeparator1;
		protected RenbeRix.UserControls.SkinTextImageButton CancelTextImageButton;
		protected ComponentArt.Web.UI.TabStrip TabStrip1;
		protected ComponentArt.Web.UI.MultiPage MultiPage1;
		protected HtmlTable AddTable;
		/// <summary>
		/// Set only when AddRule's write throws; the Save handler checks it to keep the add form on
		/// screen.
		/// </summary>
		private bool addFailed;

		public frmSmarthost()
		{
			SkinPart = "SystemAdmin";
		}

		#region Page Load Code
		private void Page_Load(object sender, System.EventArgs e)
		{
			this.SetLinks();

			if(!this.IsPostBack)
			{
				((ComponentArt.Web.UI.BaseNavigator)this.TabStrip1).MultiPageId = "MultiPage1";

				TabStripHelper.SetupTabStrip(this.TabStrip1);

				// Tab Strip
				TabStripHelper.ClearTabs(this.TabStrip1);
				TabStripHelper.AddTab(this.TabStrip1, this.GlobalString("@Options"), "OptionsTab");

				// Runs before LoadList below, so the grid already reflects a deletion on the same
				// request.
				this.DeleteIfRequested();
				this.AddIfRequested();
			}

			this.LoadList();
		}

		public void SetLinks()
		{
			AddServerLabel.Text = String.Format(LinkTemplate, "frmSmarthost.aspx?add=true", SkinImages + "Icons/Add.gif", PageString(PAGE_Add));
			HoverGridResults.Columns[1].HeaderText = GlobalString("@IPs");
		}

        /// <summary>
        /// Removes the rule from the list
        /// </summary>
        /// <param name="rule">Provides the rule</param>
        public void RemoveRule(string rule)
        {
            // ArrayList.Remove drops the first equal string and does nothing if the rule is
            // absent, yet the list is still written back; errors inside the try are swallowed.
            System.Collections.ArrayList listAssignedServices = new System.Collections.ArrayList(RemoteWrapper.GetSmarterhostServers(Global.CurrentUser));

            try
            {
                listAssignedServices.Remove(rule);
                RemoteWrapper.SetSmarthostServers(Global.CurrentUser, (string[])listAssignedServices.ToArray(typeof(string)));
            }
            catch
            { }
        }

        /// <summary>
        /// Adds the rule to the list
        /// </summary>
        /// <param name="rule">Provides the rule</param>
        public void AddRule(string rule)
        {
            System.Collections.ArrayList listAssignedServices = new System.Collections.ArrayList(RemoteWrapper.GetSmarterhostServers(Global.CurrentUser));

            try
            {
                if (listAssignedServices.IndexOf(rule) == -1)
                {
                    listAssignedServices.Add(rule);
                    RemoteWrapper.SetSmarthostServers(Global.CurrentUser, (string[])listAssignedServices.ToArray(typeof(string)));
                }
            }
            catch (Exception ex)
            {
                // The message is shown through ResultFailure, and the Save handler returns before
                // switching back to the list.
                addFailed = true;
                ResultFailure = ex.Message;
            }
        }

        /// <summary>
        /// Renders the add form if requested
        /// </summary>
        public void AddIfRequested()
        {
            string username = Request.QueryString["add"];
            // Any non-empty "add" value, such as "true" from the link built in SetLinks, shows the
            // form.
            if (username == null || username == "")
                return;

            AddTable.Visible = true;
            ListTable.Visible = false;
        }

        /// <summary>
        /// Deletes a server route
        /// </summary>
        public void DeleteIfRequested()
        {
            string username = Request.QueryString["del"];
            if (username == null || username == "")
                return;

            RemoveRule(username);
        }

		/// <summary>
		///     Loads the list.
		/// </summary>
		private void LoadList()
		{
			try
			{
				string[] rules = RemoteWrapper.GetSmarterhostServers(Global.CurrentUser);

				DataTable dt = new DataTable();
				dt.Columns.Add("img");
				dt.Columns.Add(PAGE_Item);
				dt.Columns.Add("deletelink");

				System.Array.Sort(rules);

				foreach (string rule in rules)
				{
					DataRow dr = dt.NewRow();
                    if (rule.IndexOf("-") != -1)
                        dr["img"] = SkinImages + "Misc/IPRange.gif";
                    else
                        dr["img"] = SkinImages + "Misc/IP.gif";

					dr[PAGE_Item] = rule.Replace("-", " - ");
					// The stored text is URL-encoded so the "del" query value carries it back
					// unchanged to RemoveRule.
					dr["deletelink"] = String.Format("<a href='frmSmarthost.aspx?del={0}'>{1}</a>", HttpUtility.UrlEncode(rule), GlobalString(GLOBAL_Delete));
					dt.Rows.Add(dr);
				}

				HoverGridResults.DataSource = dt;
				HoverGridResults.DataBind();
			}
			catch
			{
				ResultFailure = PageString(PAGE_ErrorFailedToLoad);
			}
		}
		#endregion

		#region Web Form Designer generated code
		override protected void OnInit(System.EventArgs e)
		{
			//
			// CODEGEN: This call is required by the ASP.NET Web Form Designer.
			//
			InitializeComponent();
			base.OnInit(e);
		}
		
		/// <summary>
		///		Required method for Designer support - do not modify
		///		the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{    
            this.SaveTextImageButton.Click += new EventHandler(this.SaveTextImageButton_Click);
			this.Load += new System.EventHandler(this.Page_Load);

		}
		#endregion

		private void SaveTextImageButton_Click(object sender, EventArgs e)
		{
			bool ipOk = AddIPAddress.Validate();
			bool rangeOk1 = AddIPRangeStart.Validate();
			bool rangeOk2 = AddIPRangeStop.Validate();

			// If the single address fails validation, both range ends must pass; for example, a
			// failing address, passing start and failing stop is rejected.
			if (!ipOk && (!rangeOk1 || !rangeOk2))
			{
				ResultFailure = GlobalString("@ErrorEnterValidIpOrIpRange");
				return;
			}

			// Rejects a valid single address combined with any valid range field, so only one kind
			// of rule is accepted.
			if (ipOk && (rangeOk1 || rangeOk2))
			{
				ResultFailure = GlobalString("@ErrorEnterValidIpOrIpRange");
				return;
			}

			string rule = "";

			if (ipOk)
				rule = AddIPAddress.Text.Trim();
			else
				rule = AddIPRangeStart.Text.Trim() + "-" + AddIPRangeStop.Text.Trim();

			this.AddRule(rule);
			if (addFailed)
				return;

			// Reached only on success; the list is reloaded here because Page_Load's LoadList ran
			// before this click handler.
			AddTable.Visible = false;
			ListTable.Visible = true;
			this.LoadList();
		}
	}
}
