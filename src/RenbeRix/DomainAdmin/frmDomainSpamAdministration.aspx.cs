/*
 * Manages which spam checks the current domain uses and the weight given to each. LoadStuff fills
 * lstSpamChecks with the domain's checks and lstExclusive with the available checks not yet used,
 * comparing names without regard to case. Add and Edit set PageMode, and OK sends one check with
 * its weight to the server. OK and Delete both redirect to PageName, so the lists are rebuilt by a
 * fresh, non-postback load.
 */
using System;
using RenbeRix.HelperClasses;
using EvbeDex.ZallaLio.Remoting;
using System.Collections;
using EvbeDex.WebControls;
using ZallaLio.RemoteInterface.DataClasses;

namespace RenbeRix.DomainAdmin
{
	public class frmDomainSpamAdministration : CustomPage
	{
		#region Controls

		protected CYBERAKT.WebControls.Navigation.ASPnetMenu WinXpMenu;
		protected System.Web.UI.WebControls.LinkButton btnAdd;
		protected System.Web.UI.WebControls.LinkButton btnEdit;
		protected System.Web.UI.WebControls.DropDownList lstExclusive;
		protected System.Web.UI.WebControls.LinkButton btnOK;
		protected System.Web.UI.WebControls.LinkButton btnCancel;
		protected System.Web.UI.WebControls.ListBox lstSpamChecks;
		protected System.Web.UI.WebControls.LinkButton btnDelete;
		protected System.Web.UI.WebControls.Label lblEditName;
		protected System.Web.UI.WebControls.LinkButton btnSave;
		protected ValidatedTextBox txtThreshhold_old;
		protected System.Web.UI.WebControls.Label lblAltMenu;
		protected System.Web.UI.WebControls.Label lblDescription;
		protected ValidatedTextBox txtWeight;
		
		#endregion		

		/// <summary>
		/// Add and Edit tell btnOK_Click where to take the check name from: the dropdown in Add,
		/// the label in Edit.
		/// </summary>
		protected enum PageModes
		{
			Normal,
			Add,
			Edit,
		}

		/// <summary>
		/// The mode is kept in view state so it survives postbacks. When nothing has been stored
		/// yet, the unboxing cast throws and the catch returns Normal.
		/// </summary>
		protected PageModes PageMode
		{
			get
			{
				try
				{
					return (PageModes)ViewState["___PageMode"];
				}
				catch
				{
					return PageModes.Normal;
				}
			}
			set
			{
				ViewState["___PageMode"] = value;
			}
		}

		/// <summary>
		/// Redirect target after OK and Delete, which reloads this page from scratch.
		/// </summary>
		public string PageName = "frmDomainSpamAdministration.aspx";

		#region Event Handling

		protected override void OnInit(System.EventArgs e)
		{
			InitializeComponent();    
			base.OnInit(e);
		}
		
		private void InitializeComponent()
		{    
			btnSave.Click += new System.EventHandler(this.btnSave_Click);
			btnOK.Click += new System.EventHandler(this.btnOK_Click);
			btnCancel.Click += new System.EventHandler(this.btnCancel_Click);
			btnAdd.Click += new System.EventHandler(this.btnAdd_Click);
			btnEdit.Click += new System.EventHandler(this.btnEdit_Click);
			btnDelete.Click += new System.EventHandler(this.btnDelete_Click);
			lstExclusive.SelectedIndexChanged += new System.EventHandler(this.lstExclusive_SelectedIndexChanged);
			this.Load += new System.EventHandler(this.Page_Load);
		}

		private void Page_Load(object sender, System.EventArgs e)
		{
            RenbeRix.HelperClasses.MENU_Functions.BuildDynamicMenu(WinXpMenu, this, ref lblAltMenu);

			if (!IsPostBack)
			{
				Title = "Domain Spam Administration";
				TipText = "From this page, you can manage what Spam checks should allowed on the Domain.  " + 
					"Each spam check can be given a weight so that different formulas and levels can be created in content filtering.  " +
					"The weight system gives administrators and users the ability to have the highest level of spam protection while decreasing " +
					"the possibility of lost messages.";

				LoadStuff();
			}
		}

		private void LoadStuff()
		{
            DomainSettingsData domSettings = RemoteWrapper.GetDomainSettings(Global.CurrentUser, Global.CurrentUser.domain);
            SpamCheckData[] available = RemoteWrapper.GetAvailableSpamChecks(Global.CurrentUser);
			// This branch applies only when the domain has no checks and none are available. Add,
			// edit and delete are then hidden.
			if (domSettings.spamChecks.Length == 0 && available.Length == 0)
			{
				ErrorText = "There are no spam checks available to add.";
				btnAdd.Visible = false;
				btnEdit.Visible = false;
				btnDelete.Visible = false;
			}
			else
			{
                ArrayList newSpamCheckNames = new ArrayList();
				lstSpamChecks.Items.Clear();
                String domSettingname;
                bool isAvailable;
                foreach (SpamCheckData scd in domSettings.spamChecks)
                {
                    domSettingname = scd.Name.ToLower();
                    isAvailable = false; 
                    foreach (SpamCheckData scd2 in available)
                    {
                        if (domSettingname == scd2.Name.ToLower())
                        {
                            isAvailable = true;
                            break;
                        }
                    }
                    // A configured check that is missing from the available list is still shown,
                    // with an (UNAVAILABLE) suffix. The item value is the raw check name, used by
                    // edit, delete and the description lookup. The text comes from ToString and
                    // holds the weight that GetWeight parses back.
                    lstSpamChecks.Items.Add(new System.Web.UI.WebControls.ListItem(scd.ToString() + (isAvailable ? "" : " (UNAVAILABLE)"), scd.Name));
                    // Names are stored lowercased so the Contains check below ignores case; for
                    // example, a configured 'RBL' keeps an available 'rbl' out of lstExclusive.
                    newSpamCheckNames.Add(scd.Name.ToLower());
                }

			    lstExclusive.Items.Clear();
			    foreach (SpamCheckData chk in available)
			    {
                    if (!newSpamCheckNames.Contains(chk.Name.ToLower()))
				        lstExclusive.Items.Add(new System.Web.UI.WebControls.ListItem(chk.Name));	
			    }
			}

			// Preselecting the first check lets Edit and Delete work without an explicit pick.
			if (lstSpamChecks.Items.Count > 0)
				lstSpamChecks.SelectedIndex = 0;
		}

		#endregion

		private void btnCancel_Click(object sender, System.EventArgs e)
		{
			PageMode = PageModes.Normal;
		}

		private void btnAdd_Click(object sender, System.EventArgs e)
		{
			// With nothing left to add, the mode stays unchanged and only the error is shown.
			if (lstExclusive.Items.Count == 0)
			{
				ErrorText = "You have already set weights for every Spam Check available, so there are no more to add.";
				return;
			}
			
			txtWeight.Text = string.Empty;
			// Defaults to the first remaining check, so a description can be shown and btnOK_Click
			// has an item to read.
			if (lstExclusive.Items.Count > 0 && lstExclusive.SelectedItem == null)
				lstExclusive.SelectedIndex = 0;

			if (lstExclusive.SelectedItem != null)
				lblDescription.Text = GetSpamCheckDescription(lstExclusive.SelectedValue);
	
			PageMode = PageModes.Add;
		}

		private void btnOK_Click(object sender, System.EventArgs e)
		{
            if (!VerifyInput(txtWeight))
				return;

            SpamCheckData scd;
			// Convert.ToInt32 runs only after VerifyInput on txtWeight has passed.
			if (PageMode == PageModes.Edit)
                scd = new SpamCheckData(lblEditName.Text, Convert.ToInt32(txtWeight.Text));
			else
                scd = new SpamCheckData(lstExclusive.SelectedItem.Text, Convert.ToInt32(txtWeight.Text));

            RemoteWrapper.AddOrSetDomainSpamCheck(Global.CurrentUser, Global.CurrentUser.domain, scd);
            this.Response.Redirect(PageName);
		}

		private void btnEdit_Click(object sender, System.EventArgs e)
		{
			if (lstSpamChecks.SelectedIndex != -1)
			{
				lblEditName.Text = lstSpamChecks.SelectedValue;
				lblDescription.Text = GetSpamCheckDescription(lstSpamChecks.SelectedValue);
				// The weight is read back from the displayed item text, not fetched from the
				// server.
				txtWeight.Text = GetWeight(lstSpamChecks.SelectedItem.Text).ToString();
				PageMode = PageModes.Edit;
			}
		}

		/// <summary>
		/// Takes the text after the last '=' up to the next ']', trims it and parses it. For 'Check
		/// [Weight = 15] (UNAVAILABLE)' this gives ' 15 ', then 15, so the suffix after the bracket
		/// does no harm. Text with no ']' after the last '=' makes Substring throw.
		/// </summary>
		private int GetWeight(string s)
		{
			s = s.Substring(s.LastIndexOf('=')+1);
			s = s.Substring(0, s.IndexOf(']'));
			s = s.Trim();
			return Convert.ToInt32(s);
		}

		private void btnDelete_Click(object sender, System.EventArgs e)
		{
			if (lstSpamChecks.SelectedIndex != -1)
			{
                RemoteWrapper.RemoveDomainSpamCheck(Global.CurrentUser, Global.CurrentUser.domain, lstSpamChecks.SelectedValue);
				this.Response.Redirect(PageName);
			}
		}

		/// <summary>
		/// Reads the domain settings and writes the same object back. Success is reported only if
		/// both calls return; any exception shows the generic failure text.
		/// </summary>
		private void btnSave_Click(object sender, System.EventArgs e)
		{
			try
			{
                DomainSettingsData domSettings = RemoteWrapper.GetDomainSettings(Global.CurrentUser, Global.CurrentUser.domain);
                RemoteWrapper.SetDomainSettings(Global.CurrentUser, Global.CurrentUser.domain, domSettings);
				ResultSuccess = "Your settings have been saved.";
			}
			catch 
			{
				ErrorText = "Failed to save.";
			}
		}

		private void lstExclusive_SelectedIndexChanged(object sender, System.EventArgs e)
		{
			if (lstExclusive.SelectedItem != null)
			{
				string desc = GetSpamCheckDescription(lstExclusive.SelectedValue);
				lblDescription.Text = desc;
			}
		}
		
		
		/// <summary>
		/// Finds the name among the available checks without regard to case, fetching that list
		/// from the server on every call. It returns HTML with the name in bold and CRLF turned
		/// into &lt;br&gt;, or an empty string when no check matches.
		/// </summary>
		private string GetSpamCheckDescription(string name)
		{
			string lname = name.ToLower();
			SpamCheckData[] available = RemoteWrapper.GetAvailableSpamChecks(Global.CurrentUser);
			SpamCheckData chk = null;
			
			foreach (SpamCheckData scd in available)
				if (scd.Name.ToLower() == lname)
				{
					chk = scd;
					break;
				}

			if (chk != null)
				return string.Format("<b>{0}:</b><br>{1}", name, chk.Description.Replace("\r\n", "<br>"));
			else
				return string.Empty;
		}
	}
}
