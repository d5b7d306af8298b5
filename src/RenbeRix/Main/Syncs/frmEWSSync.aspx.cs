/*
 * Popup page for the Exchange Web Services sync, with its master page chosen from the current
 * theme; on first load it fills the name and type boxes and shows the last sync time, converted
 * from UTC to the user's local time.
 */
using System;
using System.Web.UI;
using System.Web.UI.WebControls;

using EvbeDex.Web;

namespace RenbeRix.Main.Syncs
{
	public partial class frmEWSSync : HelperClasses.CustomPage
	{
		protected override void OnPreInit(EventArgs e)
		{
			base.OnPreInit(e);
			// A page's master page can only be changed in or before PreInit.
			MasterPageFile = WebPath.VirtualAppPath + "/MasterPages/" + this.Theme + "/InnerPopup.master";
		}

		protected void Page_Load(object sender, EventArgs e)
		{
			this.Title = HelperClasses.GlobalStrings.Synchronization;

			if (!IsPostBack)
			{
				btnCancel.ClientSideScriptOnClick = "ClosePopup();";

				txtName.Text = HelperClasses.GlobalStrings.EWS;
				txtType.Text = HelperClasses.GlobalStrings.EWS;

				DateTime loginTime;
				HelperClasses.RemoteWrapper.CheckExchangeWebServicesSync(Global.CurrentUser, out loginTime);
				lblLastSync.Text = HelperClasses.UserInformation.ConvertUtcToLocal(loginTime).ToString();
			}
		}
	}
}
