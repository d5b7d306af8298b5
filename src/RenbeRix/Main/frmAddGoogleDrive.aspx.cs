/*
 * Connects a Google Drive account to the current user through an OAuth round trip that starts and
 * ends on this page. A first visit with no code in the query string hands the page's own address
 * to the provider to begin authorization. A return visit with a code exchanges it for a token. The
 * token is parked in a hidden field so that it survives the postback. The save click turns the
 * display name and that token into a new connected service account, then refreshes the opener's
 * grid and closes the popup.
 */
using ZallaLio.Common.Config.ConnectedServices;
using EvbeDex.Common.Utilities;
using EvbeDex.Web.Controls;
using RenbeRix.HelperClasses;
using RenbeRix.HelperClasses.GoogleDrive;
using System;
using System.Linq;
using System.Web;
using System.Web.UI;

namespace RenbeRix.Main
{
    public partial class frmAddGoogleDrive : CustomPage
    {
        /// <summary>
        /// Created fresh for each request, so its AccessToken exists only during the request that
        /// made the exchange; that is why the token is copied into a hidden field.
        /// </summary>
        GoogleDriveProvider TheProvider = new GoogleDriveProvider();

        /// <summary>
        /// Handles the Page_Load event.
        /// </summary>
        protected void Page_Load(object sender, EventArgs e)
        {
            try
            {
                Title = GlobalStrings.GoogleDrive;
                // An error value in the query string ends the load before any code exchange or new
                // authorization is tried.
                if (!Request.QueryString["error"].IsNullOrEmpty())
                {
                    ResultFailure = GlobalStrings.InvalidAccess;
                    return;
                }

                // The default name is filled in only on the first load, and only when the box is
                // empty, so a typed name is not overwritten.
                if (!IsPostBack && txtDisplayName.Text.IsNullOrEmpty())
                {
                    txtDisplayName.Text = GlobalStrings.GoogleFiles;
                }

                // Once the hidden field holds a token, as on the save postback, neither the
                // exchange nor a fresh authorization runs again.
                if (string.IsNullOrEmpty(txtAccessCode.Value))
                {
                    if (!Request.QueryString["code"].IsNullOrEmpty())
                    {
                        var result = TheProvider.ExchangeCodeForToken(Request.QueryString["code"]);
                        if (result)
                        {
                            // The hidden field carries the token across the postback to
                            // btnSave_Click, which reads it as the refresh token.
                            txtAccessCode.Value = TheProvider.AccessToken;

                            if (txtAccessCode.Value.IsNullOrEmpty())
                            {
                                // If the exchange succeeded but gave no token and the user already
                                // has a Google Drive account, the page shows a warning and blocks
                                // saving.
                                if (RemoteWrapper.GetUsersConnectedServiceAccounts(Global.CurrentUser).Count(x => x.Type == ServiceAccountType.GoogleDrive) > 0)
                                {
                                    ResultFailure = GlobalStrings.WarnGoogleAuthed;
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
                        // Passes the current URL with its query string removed, so the provider is
                        // given this page's bare address.
                        TheProvider.Authenticate(HttpContext.Current.Request.Url.AbsoluteUri.Split('?')[0], Response);
                    }
                }
            }
            catch
            {
            }
            ResultFailure = GlobalStrings.GeneralGoogleError;
        }

        /// <summary>
        /// Initializes the page and wires up the event handlers.
        /// </summary>
        /// <param name="e"></param>
        protected override void OnInit(EventArgs e)
        {
            this.btnSave.Click += new EventHandler(this.btnSave_Click);

            base.OnInit(e);
        }

        /// <summary>
        /// Handles the Click event of the btnSave control.
        /// </summary>
        private void btnSave_Click(object sender, EventArgs e)
        {
            // Each save adds a separate account with a new Guid; nothing here checks for an
            // existing Google Drive account.
            var primaryAccount = new ConnectedServiceAccount
            {
                Type = ServiceAccountType.GoogleDrive,
                FriendlyName = txtDisplayName.Text,
                OAuthRefreshToken = txtAccessCode.Value,
                ID = Guid.NewGuid()
            };

            RemoteWrapper.AddConnectedServiceAccount(Global.CurrentUser, primaryAccount);

            // The opener's grid is refreshed only when the opener exists and defines UpdateGrid;
            // the popup closes either way.
            ScriptManager.RegisterStartupScript(this, GetType(), "CloseAddGDrive", "if(opener && opener.UpdateGrid) opener.UpdateGrid(); ClosePopup();", true);
        }

    }
}
