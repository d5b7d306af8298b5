/*
 * Adds or edits one outgoing mail gateway. A "guid" query parameter selects an existing gateway,
 * and its absence means a new one. On the first request InitializeControls fills the priority and
 * encryption lists before SetFields selects values in them. Saving validates the form, copies the
 * fields onto the fetched GatewayConfig or a new one, orders the priority range, trims page names
 * off the URL, then calls UpdateGateway or AddGateway, logs the action and redirects to the
 * gateway list. The IsZallaLioServer checkbox turns on the second tab, which holds that server's
 * URL and login.
 */
using ZallaLio.Config;
using ZallaLio.Config.Gateway;
using ZallaLio.Config.SmtpAccount;
using ZallaLio.Config.SMTP;
using RenbeRix.HelperClasses;
using RenbeRix.HelperClasses.Logs;
using EvbeDex.Common.Logging;
using EvbeDex.Web;
using EvbeDex.Web.WebControls;
using System;
using System.Web.UI.WebControls;

namespace RenbeRix.SystemAdmin
{
	/// <summary>
	/// The code behind for frmGateway
	/// </summary>
	public class frmGateway : CustomPage
	{
		protected EvbeDex.Web.WebControls.MenuBar menuGateway;
		protected EvbeDex.Web.WebControls.MenuItem btnSave;
		protected EvbeDex.Web.WebControls.MenuItem btnCancel;
		protected System.Web.UI.UpdatePanel UpdatePanel2;
		protected EvbeDex.HyperControls.HyperTabStrip TabStrip;
		protected EvbeDex.HyperControls.HyperTabItem Tab1;
		protected EvbeDex.HyperControls.HyperTabItem Tab2;
		protected System.Web.UI.UpdatePanel UpdatePanel1;
		protected EvbeDex.HyperControls.HyperMultiPage MP1;
		protected EvbeDex.HyperControls.HyperPageView OptionsTab;
		protected EvbeDex.HyperControls.SettingsContainer SettingsContainer1;
		protected EvbeDex.HyperControls.TextCheckBoxSetting txtGatewayAddress;
		protected EvbeDex.HyperControls.NumberSetting txtPort;
		protected EvbeDex.HyperControls.TextCheckBoxSetting txtAuthUsername;
		protected EvbeDex.HyperControls.PasswordSetting txtAuthPassword;
		protected EvbeDex.HyperControls.DropDownSetting lstEncryptionType;
		protected EvbeDex.HyperControls.DoubleDropDownSetting lstPriority;
		protected EvbeDex.HyperControls.TextSetting txtGatewayDescription;
		protected EvbeDex.HyperControls.CheckBoxSetting chkIsZallaLioServer;
		protected EvbeDex.HyperControls.HyperPageView DetailsTab;
		protected EvbeDex.HyperControls.SettingsContainer SettingsContainer2;
		protected EvbeDex.HyperControls.TextSetting txtZallaLioUrl;
		protected EvbeDex.HyperControls.TextSetting txtUserName;
		protected EvbeDex.HyperControls.PasswordSetting txtPassword;

		/// <summary>
		/// Initializes the controls on the page
		/// </summary>
		/// <param name="e">EventArgs</param>
		protected override void OnInit(EventArgs e)
		{
			//Hook events
			Load += new EventHandler(Page_Load);
			btnSave.Click += new EventHandler(btnSave_Click);
			// The handler is attached to the inner CheckBox of the setting control rather than to
			// the setting itself.
			chkIsZallaLioServer.CheckBox.CheckedChanged += CheckBox_CheckedChanged;

			base.OnInit(e);
		}

		/// <summary>
		/// Handles the Page Load event.
		/// </summary>
		/// <param name="sender">The source of the event.</param>
		/// <param name="e">The <see cref="System.EventArgs" /> instance containing the event data.</param>
		protected void Page_Load(object sender, EventArgs e)
		{
			Title = GlobalStrings.OutgoingGateways;

			if (!IsPostBack)
			{
				InitializeControls();
				SetFields();
			}
		}

        /// <summary>
        /// The details tab and its settings container follow the checkbox, so its URL and login
        /// fields are only reachable while the checkbox is ticked.
        /// </summary>
        private void CheckBox_CheckedChanged(object sender, EventArgs e)
        {
            SettingsContainer2.Visible = chkIsZallaLioServer.Checked;
            Tab2.Enabled = chkIsZallaLioServer.Checked;
        }

		/// <summary>
		/// Saves the new mail gateway settings
		/// </summary>
		/// <param name="sender">The source of the event</param>
		/// <param name="e">The <see cref="EventArgs" /> instance containing the event data</param>
		private void btnSave_Click(object sender, EventArgs e)
		{
			if (!ValidateSettings())
				return;

			string guid = Request.QueryString["guid"];
			// A present guid loads the stored gateway, so fields this form does not touch keep
			// their stored values. Without a guid a default GatewayConfig is built.
			GatewayConfig gateway = guid != null ? RemoteWrapper.GetGateway(Global.CurrentUser, guid) : new GatewayConfig();

			gateway.Description = txtGatewayDescription.Text.Trim();
			gateway.Address = txtGatewayAddress.Text.Trim();
			// The address control carries its own checkbox, which stores whether the gateway is
			// enabled.
			gateway.IsEnabled = txtGatewayAddress.Checked;
            gateway.IsZallaLioServer = chkIsZallaLioServer.Checked;
	        gateway.SmUserName = txtUserName.Text;
	        gateway.SmUrl = CleanURL(txtZallaLioUrl.Text);
			gateway.ShouldAuthenticate = txtAuthUsername.Checked;
			gateway.AuthUsername = txtAuthUsername.Text;
			gateway.AuthPassword = txtAuthPassword.Text;
			// The value is parsed directly into the gateway's port field, so text that is not a
			// number leaves it at 0.
			Int32.TryParse(txtPort.Text.Trim(), out gateway.port);
			try
			{
				// If parsing fails, the exception is ignored and EncryptionType keeps whatever
				// value the gateway already had.
				gateway.EncryptionType = (SmtpConnectionEncryptionType)Enum.Parse(typeof(SmtpConnectionEncryptionType), lstEncryptionType.SelectedValue);
			}
			catch
			{
			}
			
			int priorityLow = 1;
			int priorityHigh = 10;
			Int32.TryParse(lstPriority.SelectedValue1, out priorityLow);
			Int32.TryParse(lstPriority.SelectedValue2, out priorityHigh);
			// The two drop-downs may be picked in either order, so the pair is swapped when
			// needed. For example, choosing 8 and 3 stores PriorityLow 3 and PriorityHigh 8.
			bool wasSwitched = priorityLow > priorityHigh;

			gateway.PriorityLow = wasSwitched ? priorityHigh : priorityLow;
			gateway.PriorityHigh = wasSwitched ? priorityLow : priorityHigh;

            string password = txtPassword.Text.Trim();


            if (guid != null)
			{
			    // When editing, a blank password box keeps the stored password. When adding, the
			    // blank value is stored as it is.
			    if (password.Length > 0)
			        gateway.SmPassword = password;

				RemoteWrapper.UpdateGateway(Global.CurrentUser, gateway);
				AdministrativeLog.Instance.Log(string.Format("Outgoing Gateway edited by '{0}'", Global.CurrentAdmin), LogLevels.Information);
			}
			else
			{
			    gateway.SmPassword = password;

				RemoteWrapper.AddGateway(Global.CurrentUser, gateway);
				AdministrativeLog.Instance.Log(string.Format("Outgoing Gateway added by '{0}'", Global.CurrentAdmin), LogLevels.Information);
			}
			// The redirect ends this request, so the page is not rendered again after a save.
			Response.Redirect("frmGatewayList.aspx");
		}

	    private string CleanURL(string url)
	    {
	        url = url.Trim();
	        if (url.EndsWithInvariant("/login.aspx") && url.Length > 11)
	            return url.Substring(0, url.Length - 11);

	        if (url.EndsWithInvariant("/default.aspx") && url.Length > 13)
                return url.Substring(0, url.Length - 13);

	        return url;
	    }

        /// <summary>
        /// Initializes lstEncryptionType
        /// </summary>
        private void InitializeEncryptionList()
        {
            // The enum names are the item values, which is how btnSave_Click can turn the
            // selection back into the enum with Enum.Parse and SetFields can select it with
            // ToString.
            lstEncryptionType.Items.Add(new ListItem(GlobalStrings.None, SmtpConnectionEncryptionType.None.ToString()));
            lstEncryptionType.Items.Add(new ListItem(GlobalStrings.SSL, SmtpConnectionEncryptionType.SSLV23.ToString()));
            lstEncryptionType.Items.Add(new ListItem(GlobalStrings.TLS, SmtpConnectionEncryptionType.TLS.ToString()));
        }

		/// <summary>
		/// Initializes all controls on the form
		/// </summary>
		private void InitializeControls()
		{
			// The priority control is hidden without enterprise functionality, but its lists are
			// still filled so SetFields can set values on them.
			lstPriority.Visible = CustomMailPage.HasEnterpriseFunctionality;
			InitializePriorityList(lstPriority.DropDownList1);
			InitializePriorityList(lstPriority.DropDownList2);
            InitializeEncryptionList();
		}

		/// <summary>
		/// Initializes the values for the the priority lists
		/// </summary>
		/// <param name="lst">The System.Web.UI.WebControls.ListControl to initialize</param>
		private void InitializePriorityList(ListControl lst)
		{
			// The items run from 10 down to 1, and each text is the same as its value.
			lst.Items.Add("10", "10");
			lst.Items.Add("9", "9");
			lst.Items.Add("8", "8");
			lst.Items.Add("7", "7");
			lst.Items.Add("6", "6");
			lst.Items.Add("5", "5");
			lst.Items.Add("4", "4");
			lst.Items.Add("3", "3");
			lst.Items.Add("2", "2");
			lst.Items.Add("1", "1");
		}

		/// <summary>
		/// Sets the gateway settings values
		/// </summary>
		private void SetFields()
		{
			string guid = Request.QueryString["guid"];
			if (guid != null)
			{
				GatewayConfig gateway = RemoteWrapper.GetGateway(Global.CurrentUser, guid);

				txtGatewayDescription.Text = gateway.Description;
				txtGatewayAddress.Text = gateway.Address;
				txtGatewayAddress.Checked = gateway.IsEnabled;

			    txtUserName.Text = gateway.SmUserName;
                txtPassword.Text = gateway.SmPassword;

			    // A chained assignment sets the tab, the container visibility and the checkbox all
			    // from the stored flag.
			    Tab2.Enabled = SettingsContainer2.Visible = chkIsZallaLioServer.Checked = gateway.IsZallaLioServer;
			    txtZallaLioUrl.Text = gateway.SmUrl;
                
                lstPriority.SelectedValue1 = gateway.PriorityLow.ToString();
				lstPriority.SelectedValue2 = gateway.PriorityHigh.ToString();
				txtAuthPassword.Text = gateway.AuthPassword;
				txtAuthUsername.Text = gateway.AuthUsername;
				txtAuthUsername.Checked = gateway.ShouldAuthenticate;
				txtPort.Text = gateway.Port.ToString();
				// The encryption list is selected by the enum name, which matches the values set
				// in InitializeEncryptionList.
				SetListValue(lstEncryptionType.DropDownList, gateway.EncryptionType.ToString()); ;
			}
			else
			{
				// A new gateway starts with the full priority range 1 to 10, starts enabled, and
				// has the details tab turned off.
				lstPriority.SelectedValue1 = "1";
				lstPriority.SelectedValue2 = "10";
				txtGatewayAddress.Checked = true;
				Tab2.Enabled = chkIsZallaLioServer.Checked = false;
			}
		}
	}
}
