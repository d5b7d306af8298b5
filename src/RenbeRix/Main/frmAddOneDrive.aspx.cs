/*
 * Drives a OneDrive OAuth sign-in inside a popup and saves the refresh token as a OneDrive
 * connected service account. Page_Load redirects to the provider, exchanges the returned code and
 * keeps the provider's refresh token in the hidden field. When no refresh token comes back and the
 * user already has a OneDrive account, it shows a warning and hides saving. The save click, wired
 * in OnInit, stores the account, refreshes the opener's grid and closes the popup.
 */
using System;
using System.Linq;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using EvbeDex.ZallaLio.Remoting;
using RenbeRix.HelperClasses;
using ZallaLio.Common.Config.ConnectedServices;
using RenbeRix.HelperClasses.OnedriveAccess;

namespace RenbeRix.Main
{
    public class frmAddOneDrive : CustomPage
    {
        protected UpdatePanel PublishSettingsUpdatePanel;
        protected EvbeDex.Web.Controls.ButtonBarIcon CloseButton;
        protected EvbeDex.Web.Controls.ButtonBarIcon btnSave;
        protected EvbeDex.HyperControls.TextSetting txtDisplayName;
        protected HiddenField txtAccessCode;

        private OnedriveProvider TheProvider = new OnedriveProvider();

        protected void Page_Load(object sender, EventArgs e)
        {
            try
            {
                Title = GlobalStrings.OneDrive;

                if (!Request.QueryString["error"].IsNullOrEmpty())
                {
                    ResultFailure = GlobalStrings.InvalidAccess;
                    return;
                }
                else
                {
                    if (!IsPostBack && txtDisplayName.Text.IsNullOrEmpty())
                    {
                        txtDisplayName.Text = GlobalStrings.OneDriveAccess;
                    }

                    // If we don't already have an access token, try to get one.
                    if (string.IsNullOrEmpty(txtAccessCode.Value))
                    {
                        if (!Request.QueryString["code"].IsNullOrEmpty())
                        {
                            if (TheProvider.ExchangeCodeForToken(Request.QueryString["code"]))
                            {
                                // Unlike the access token kept by the other add pages, the refresh
                                // token is kept here and later saved as OAuthRefreshToken.
                                txtAccessCode.Value = TheProvider.RefreshToken;
                                // When the exchange yields no refresh token and the user already
                                // owns at least one OneDrive account, the warning is shown and
                                // both the name box and the save button are turned off; with no
                                // such account nothing changes and the return still happens.
                                if (string.IsNullOrEmpty(txtAccessCode.Value))
                                {
                                    if (RemoteWrapper.GetUsersConnectedServiceAccounts(Global.CurrentUser).Count(x => x.Type == ServiceAccountType.OneDrive) > 0)
                                    {
                                        ResultFailure = GlobalStrings.WarnOneDriveAuthed;
                                        txtDisplayName.Enabled = false;
                                        btnSave.Visible = false;
                                    }
                                }
                                return;
                            }
                            else
                            {
                                ResultFailure = GlobalStrings.InvalidAccess;
                            }
                        }
                        else
                        {
                            TheProvider.Authenticate(HttpContext.Current.Request.Url.AbsoluteUri.Split('?')[0], Response);
                        }
                    }
                }
            }
            catch { }

            // Any path that does not return early ends here, exceptions included, because the
            // empty catch swallows them.
            ResultFailure = GlobalStrings.GeneralOneDriveError;
        }

        protected override void OnInit(EventArgs e)
        {
            btnSave.Click += btnSave_Click;
            base.OnInit(e);
        }

        void btnSave_Click(object sender, EventArgs e)
        {
            var newAccount = new ConnectedServiceAccount()
            {
                Type = ServiceAccountType.OneDrive,
                FriendlyName = txtDisplayName.Text,
                OAuthRefreshToken = txtAccessCode.Value,
                ID = Guid.NewGuid()
            };

            RemoteWrapper.AddConnectedServiceAccount(Global.CurrentUser, newAccount);
            ScriptManager.RegisterStartupScript(this, GetType(), "CloseAddGDrive", "if(opener && opener.UpdateGrid) opener.UpdateGrid(); ClosePopup();", true);
        }
    }
}
