/*
 * Code-behind for a popup form that adds or edits a single folder auto-clean rule, either for the
 * current user or, when the query string has level=domain, for the whole domain. On first load it
 * fills the folder and type lists, then either pre-fills the fields from the rule whose Guid is in
 * the "edit" query value or applies defaults. Saving rebuilds the whole rule array, replacing the
 * matching rule or appending a new one, and writes it back through RemoteWrapper before closing
 * the popup by script.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web.UI;
using System.Web.UI.WebControls;
using ZallaLio.Config;
using ZallaLio.Config.AutoClean;
using ZallaLio.RemoteInterface.DataClasses;
using EvbeDex.Common.Logging;
using EvbeDex.Web.Controls;
using RenbeRix.HelperClasses;
using RenbeRix.HelperClasses.Logs;

namespace RenbeRix.Main
{
	public partial class frmFolderAutoCleanAdd : RenbeRix.HelperClasses.CustomPage
	{
		protected ButtonBarIcon CancelTextImageButton;
		protected ButtonBarIcon SaveTextImageButton;
		protected UpdatePanel UpdatePanel1;
		protected EvbeDex.HyperControls.DropDownSetting ddFolder;
		protected EvbeDex.HyperControls.DropDownSetting drpType;
		protected EvbeDex.HyperControls.NumberSetting txtDays;
		protected EvbeDex.HyperControls.NumberSetting txtBefore;
		protected EvbeDex.HyperControls.NumberSetting txtAfter;
		protected EvbeDex.HyperControls.CheckBoxSetting chkEnable;

		/// <summary>
		/// Yields "" when the "edit" query value is absent or empty, and other methods treat "" as
		/// meaning a new rule.
		/// </summary>
		private string EditGuid
		{
			get
			{
				if (Request.QueryString["edit"] != null && Request.QueryString["edit"] != "")
				{
					return Request.QueryString["edit"];
				}
				return "";
			}
		}

        /// <summary>
        /// Kept in ViewState so that postbacks, such as a save, still target the domain or user
        /// settings chosen on first load.
        /// </summary>
        public bool VS_DomainLevel
        {
            get { return GetVSBool("VS_DomainLevel"); }
            set { ViewState["VS_DomainLevel"] = value; }
        }

        /// <summary>
        /// Returns false when the key is missing or holds a non-bool, because the failed cast is
        /// caught.
        /// </summary>
        public bool GetVSBool(string var)
        {
            bool vsb = false;
            try
            {
                object obj = ViewState[var];
                if (obj != null)
                {
                    vsb = (bool)obj;
                }
            }
            catch { }
            return vsb;
        }

		public frmFolderAutoCleanAdd()
		{
		}

		/// <summary>
		/// Both handlers are attached before base.OnInit, so they are in place when the page raises
		/// Load and the dropdown change events.
		/// </summary>
		protected override void OnInit(EventArgs e)
		{
			this.Load += new System.EventHandler(this.Page_Load);
			this.drpType.SelectedIndexChanged += new System.EventHandler(this.drpType_SelectedIndexChanged);
			base.OnInit(e);
		}

		/// <summary>
		/// Size rules use the threshold and goal fields and date rules use the days field. Only the
		/// set matching the selected type is shown.
		/// </summary>
		protected void drpType_SelectedIndexChanged(object sender, EventArgs e)
		{
			if (drpType.SelectedValue == "size")
			{
				txtBefore.Visible = true;
				txtAfter.Visible = true;
				txtDays.Visible = false;
			}
			else
			{
				txtBefore.Visible = false;
				txtAfter.Visible = false;
				txtDays.Visible = true;
			}
		}

		protected void Page_Load(object sender, System.EventArgs e)
		{
			base.Title = GlobalStrings.Rule;

			if (!IsPostBack)
			{
                // This must be set before LoadFolders runs, because the folder list depends on it.
                VS_DomainLevel = Request.QueryString["level"] != null && Request.QueryString["level"].EqualsInvariant("domain");

				drpType.Items.Add(new ListItem(GlobalStrings.Size, "size"));
				drpType.Items.Add(new ListItem(GlobalStrings.Date, "date"));

				// Folders have to be loaded before SetupEdit, since selecting a stored folder
				// needs its item to exist.
				LoadFolders();

				if (EditGuid != "")
				{
					SetupEdit();
				}
				else
				{
					SetupNew();
				}

				// Called directly so the visible fields match the type that SetupEdit or SetupNew
				// has just selected.
				drpType_SelectedIndexChanged(null, null);
			}
		}

		public void LoadFolders()
		{
			bool autoCleanAllowInbox = RemoteWrapper.GetGlobalMailSettings(Global.CurrentUser).AutoCleanSettings.AutoCleanAllowInbox;
			ddFolder.Items.Clear();

			// Domain rules offer a fixed set of folder names, and Inbox is listed only when the
			// global auto-clean setting allows it.
			if (VS_DomainLevel)
			{
				ddFolder.Items.Add(new ListItem("Deleted Items", "Deleted Items"));
				ddFolder.Items.Add(new ListItem("Junk E-Mail", "Junk E-Mail"));
				ddFolder.Items.Add(new ListItem("Sent Items", "Sent Items"));
				if (autoCleanAllowInbox)
				{
					ddFolder.Items.Add(new ListItem("Inbox", "Inbox"));
				}
			}
			else
			{
				var folders = RemoteWrapper.ListFolders(Global.CurrentUser, Global.CurrentUser.EmailAddress);
				foreach (Folder folder in folders)
				{
					// Drafts is always excluded. Inbox is excluded unless the global setting
					// allows it.
					if ((!folder.Name.EqualsInvariant("inbox") || autoCleanAllowInbox) && !folder.Name.EqualsInvariant("drafts"))
					{
						ListItem item = new ListItem(folder.TranslatedName, folder.Name);
						ddFolder.Items.Add(item);
					}
				}
			}
		}

		/// <summary>
		/// Default values: a 10 MB threshold with a 5 MB goal for size rules, or 30 days for date
		/// rules.
		/// </summary>
		public void SetupNew()
		{
			chkEnable.Checked = true;
			drpType.SelectedValue = "size";
			txtBefore.Text = "10";
			txtAfter.Text = "5";
			txtDays.Text = "30";
		}

        public AutoCleanSetting[] GetAppropriateAutoCleanSettings()
        {
            if (!VS_DomainLevel)
            {
                return RemoteWrapper.GetUsersMailSettings(Global.CurrentUser, Global.CurrentUser.EmailAddress).AutoCleanUserSettings;
            }
            return RemoteWrapper.GetDomainSettings(Global.CurrentUser, Global.CurrentUser.Domain).AutoCleanDomainSettings;
        }

        /// <summary>
        /// Read-modify-write: the full settings object is fetched again, only its auto-clean array
        /// is replaced, and the object is saved back.
        /// </summary>
        public void SaveAppropriateAutoCleanSettings(AutoCleanSetting[] settings)
        {
            if (VS_DomainLevel)
            {
                DomainSettingsData domainSettings = RemoteWrapper.GetDomainSettings(Global.CurrentUser, Global.CurrentUser.Domain);
                domainSettings.AutoCleanDomainSettings = settings;
                RemoteWrapper.SetDomainSettings(Global.CurrentUser, Global.CurrentUser.Domain, domainSettings);

                AdministrativeLog.Instance.Log(string.Format("Domain level folder auto clean settings added on domain '{0}' by '{1}'", Global.CurrentUser.Domain, Global.CurrentUser.EmailAddress), LogLevels.Information);
            }
            else
            {
                UserMailSettingsData userMailSettings = RemoteWrapper.GetUsersMailSettings(Global.CurrentUser, Global.CurrentUser.EmailAddress);
                userMailSettings.AutoCleanUserSettings = settings;
                RemoteWrapper.SetUsersMailSettings(Global.CurrentUser, Global.CurrentUser.EmailAddress, userMailSettings);

                AdministrativeLog.Instance.Log(string.Format("User level folder auto clean settings edited for user '{0}' on domain '{1}' by '{2}'", Global.CurrentUser.EmailAddress, Global.CurrentUser.Domain, Global.CurrentUser.EmailAddress), LogLevels.Verbose);
            }
        }

		public void SetupEdit()
		{
            AutoCleanSetting setting = null;
            AutoCleanSetting[] acss = GetAppropriateAutoCleanSettings();
            // If several rules share the Guid, the last match wins. If none matches, the form
            // keeps the defaults set in the markup.
            foreach (AutoCleanSetting acs in acss)
			{
				if (acs.Guid == EditGuid)
				{ setting = acs; }
			}

			if (setting == null) { return; }

			// Setting SelectedValue to a value that is not among the items throws. The fallback
			// then looks for an item whose value matches by EqualsInvariant, and if none matches
			// the selection stays unchanged.
			try { ddFolder.SelectedValue = setting.FolderName; }
			catch
			{
				try
				{
					foreach (ListItem item in ddFolder.Items)
					{
						if (item.Value.EqualsInvariant(setting.FolderName))
						{
							ddFolder.SelectedValue = item.Value;
						}
					}
				}
				catch { }
			}
			chkEnable.Checked = setting.Enabled;

			if (setting.Type == AutoCleanType.Size)
			{
				drpType.SelectedValue = "size";
				txtBefore.Text = "" + setting.ProcessThresholdMB;
				txtAfter.Text = "" + setting.ProcessGoalMB;
				// The fields for the other type get defaults, so switching the type shows usable
				// values.
				txtDays.Text = "30";
			}
			else
			{
				drpType.SelectedValue = "date";
				txtBefore.Text = "10";
				txtAfter.Text = "5";
				txtDays.Text = "" + setting.ThresholdDays;
			}
		}

		public void SaveTextImageButton_Click(object sender, System.EventArgs e)
		{
			if (!ValidateSettingsAndResize()) { return; }

			if (EditGuid != "")
			{ SaveEdit(); }
			else
			{ SaveNew(); }
		}

		public void SaveEdit()
		{
			try
			{
				AutoCleanSetting setting;

				if (drpType.SelectedValue == "size")
				{
					int before = Int32.Parse(txtBefore.Text);
					int after = Int32.Parse(txtAfter.Text);
					setting = new AutoCleanSetting(EditGuid, ddFolder.SelectedValue, chkEnable.Checked, before, after);
				}
				else
				{
					int days = Int32.Parse(txtDays.Text);
					setting = new AutoCleanSetting(EditGuid, ddFolder.SelectedValue, chkEnable.Checked, days);
				}

                // The rule whose Guid equals EditGuid is swapped for the new one and the order is
                // kept. For example, rules [A, B, C] with EditGuid B become [A, B', C]. If the
                // Guid is gone, the array is saved unchanged.
                SaveAppropriateAutoCleanSettings((from acs in GetAppropriateAutoCleanSettings() select acs.Guid == EditGuid ? setting : acs).ToArray());
				ScriptManager.RegisterStartupScript(this, this.GetType(), "closepopup", "ClosePopup();", true);

			}
			catch { }
		}

		public void SaveNew()
		{
			try
			{
				// All three fields are parsed whatever the type, so non-numeric text in a hidden
				// field also aborts the save.
				int before = Int32.Parse(txtBefore.Text);
				int after = Int32.Parse(txtAfter.Text);
				int days = Int32.Parse(txtDays.Text);

				AutoCleanSetting setting = (drpType.SelectedValue == "size") ? new AutoCleanSetting(Guid.NewGuid().ToString(), ddFolder.SelectedValue, chkEnable.Checked, before, after) : new AutoCleanSetting(Guid.NewGuid().ToString(), ddFolder.SelectedValue, chkEnable.Checked, days);
                List<AutoCleanSetting> newSettings = GetAppropriateAutoCleanSettings().ToList();
				newSettings.Add(setting);

                SaveAppropriateAutoCleanSettings(newSettings.ToArray());
                // After adding a rule, the grid in the top window is refreshed when that window
                // defines UpdateGrid, and then the popup closes.
                ScriptManager.RegisterStartupScript(this, this.GetType(), "closepopup", "if(top.UpdateGrid) top.UpdateGrid();ClosePopup();", true);
			}
			catch { }
		}
	}
}
