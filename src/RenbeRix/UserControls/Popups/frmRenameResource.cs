/*
 * Shows a popup that renames a domain resource identified by the "resourceID" query value.
 * Page_Load loads the resource on every request and shows its current name. The save handler then
 * renames it on the server and closes the popup with a client script.
 */
using System;
using System.Web.UI;
using RenbeRix.HelperClasses;

namespace RenbeRix.UserControls.Popups
{
	public class frmRenameResource : CustomPage
	{
		private string _resourceID;
		/// <summary>
		/// Reads the query value once and caches it in _resourceID; an empty or null cached value
		/// makes the next access read the query string again.
		/// </summary>
		private string ResourceID
		{
			get
			{
				if (string.IsNullOrEmpty(_resourceID))
					_resourceID = Request.QueryString["resourceID"];
				return _resourceID;
			}
		}
		private ZallaLio.Config.DomainResourceData _data;

		protected EvbeDex.Web.Controls.ButtonBarIcon btnCancel;
		protected EvbeDex.Web.Controls.ButtonBarIcon btnSave;
		protected EvbeDex.HyperControls.SettingsContainer scLicenseKey;
		protected EvbeDex.HyperControls.TextSetting txtOldName;
		protected EvbeDex.HyperControls.TextSetting txtNewName;

		protected override void OnInit(EventArgs e)
		{
			Title = GlobalStrings.Rename;
			btnSave.Click += btnSave_Click;
			base.OnInit(e);
		}

		protected void Page_Load(object sender, EventArgs e)
		{
			// Runs on postbacks too, so _data is loaded before btnSave_Click, which Web Forms
			// raises after Load.
			_data = RemoteWrapper.GetDomainResource(Global.CurrentUser, Global.CurrentUser.Domain, ResourceID);
			if (_data == null)
			{
				ResultFailure = GlobalStrings.ErrorMessageNotFound;
				return;
			}
			txtOldName.Text = _data.name;
		}

		private void btnSave_Click(object sender, EventArgs e)
		{
			if (_data == null)
			{
				ResultFailure = GlobalStrings.ErrorMessageNotFound;
				return;
			}

			// Uses the field directly; it is already filled because Page_Load read ResourceID
			// first.
			RemoteWrapper.RenameDomainResource(Global.CurrentUser, _resourceID, txtNewName.Text);
			ScriptManager.RegisterStartupScript(this, typeof(Page), "CloseRenamePopup", "ClosePopup();", true);
		}
	}
}
