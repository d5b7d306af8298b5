/*
 * Popup form that creates a domain resource, or shows an existing one read-only in edit mode. The
 * mode comes from the mode query value, defaults to Add, and is recomputed in Page_Load on every
 * request so the save handler can branch on it. In add mode the form is validated, the selected
 * type is parsed into a SharingItem and the resource is created remotely. An empty returned id is
 * reported as a failure; otherwise the popup closes. The add form offers one type, Calendar.
 */
using System;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using ZallaLio;
using ZallaLio.RemoteInterface.DataClasses;
using EvbeDex.Web;
using EvbeDex.Web.Controls;
using EvbeDex.Web.WebControls;
using EvbeDex.HyperControls;
using RenbeRix.HelperClasses;
using EvbeDex.Common.Logging;
using RenbeRix.HelperClasses.Logs;
using RenbeRix.HelperClasses.Misc;
using ZallaLio.RemoteInterface.Sharing;

namespace RenbeRix.DomainAdmin
{
	public partial class frmDomainResource : CustomPage
	{
		#region Members
		/// <summary>
		/// Any mode value other than edit, as compared by EqualsInvariant, is treated as Add.
		/// </summary>
		private string ModeIn { get { return Request.QueryString["mode"] ?? "Add"; } }
		private SharingItem _item;
		/// <summary>
		/// The mode is set from the query string on every request, which the save handler then
		/// compares against Edit and Add.
		/// </summary>
		private WebHelper.Mode _mode;
		/// <summary>
		/// The id is set from the query string only on the first edit request and by the create
		/// call in add mode. It is not kept across postbacks.
		/// </summary>
		private string _shareID;
		#endregion

		protected override void OnInit(EventArgs e)
		{
			SaveButton.Click += new EventHandler(SaveTextImageButton_Click);
			Load += new EventHandler(Page_Load);
			base.OnInit(e);
		}

		private void Page_Load(object sender, EventArgs e)
		{
			this.Title = GlobalStrings.DomainResource + (Global.IsImpersonating ? " [" + Global.CurrentUser.Domain + "]" : "");
			// The mode is set before the IsPostBack check so the save handler, which runs after
			// Load, also sees it on postbacks.
			_mode = ModeIn.EqualsInvariant("edit") ? WebHelper.Mode.Edit : WebHelper.Mode.Add;

			if (!IsPostBack)
			{
				if (ModeIn.EqualsInvariant("edit"))
				{
					_shareID = Request.QueryString["id"];
					SetEdit();
					return;
				}
				else
				{
					SetForm_AddMode();
				}
			}
		}

		private void SetEdit()
		{
			_mode = WebHelper.Mode.Edit;
			// A null result shows an unavailable-resource error and leaves the form empty.
			ZallaLio.Config.DomainResourceData sharing = RemoteWrapper.GetDomainResource(Global.CurrentUser, Global.CurrentUser.Domain, _shareID);

			if (sharing == null)
			{
				ResultFailure = GlobalStrings.Sharing_ResourceUnavailable;
				return;
			}

			txtName.Text = sharing.name;

			// In edit mode the name can't be changed.
			txtName.ReadOnly = true;
		}

		private void EditAndSave()
		{
		}

		private void AddAndSave()
		{
			if (!ValidateSettingsAndResize())
				return;

			// The dropdown value, such as Calendar, is mapped to a SharingItem member by name. A
			// value that matches no member shows an invalid-input error.
			if (!Enum.TryParse<SharingItem>(ddType.SelectedValue, out _item))
			{
				ResultFailure = string.Format(GlobalStrings.ErrorInvalidInput, GlobalStrings.ResourceType);
				return;
			}

			RemoteWrapper.CreateDomainResource(Global.CurrentUser, _item, txtName.Text, cbIsRoom.Checked, out _shareID);

			// The id comes back through the out parameter. An empty id is treated as a failed
			// save.
			if (string.IsNullOrEmpty(_shareID))
			{
				ResultFailure = GlobalStrings.FailedToSaveSettings;
				return;
			}

			ScriptManager.RegisterStartupScript(this, this.GetType(), "closepopup", "ClosePopup();", true);
		}

		private void SaveTextImageButton_Click(object sender, EventArgs e)
		{
			if (_mode == WebHelper.Mode.Edit)
			{
				EditAndSave();
				return;
			}

			if (_mode == WebHelper.Mode.Add)
			{
				AddAndSave();
				return;
			}

			// This is raised for any mode other than Edit or Add.
			throw new Exception("Mode not supported");
		}

		private void SetForm_AddMode()
		{
			_mode = WebHelper.Mode.Add;

			ddType.Visible = true;
			// The item's value, Calendar, must match a SharingItem name for the parse in
			// AddAndSave to succeed.
			ddType.Items.Add(GlobalStrings.Calendar, "Calendar");

			ddType.SelectedIndex = 0;
		}
	}
}
