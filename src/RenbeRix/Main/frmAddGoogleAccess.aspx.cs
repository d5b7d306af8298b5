/*
 * Drives a Google OAuth sign-in inside a popup and saves the result as a Google Drive connected
 * service account. Page_Load follows the same redirect-then-exchange path as the other add pages,
 * using Authenticate2. After a successful exchange it asks the Google+ People API for the
 * account's email address to use as the default display name. The save click, wired in OnInit,
 * stores the token from the hidden field, refreshes the opener's grid and closes the popup.
 */
using System;
using System.Linq;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using RenbeRix.HelperClasses;
using Google.Apis.Auth.OAuth2;
using Google.Apis.Auth.OAuth2.Flows;
using Google.Apis.Services;
using Google.Apis.Auth.OAuth2.Responses;
using EvbeDex.ZallaLio.Remoting;
using ZallaLio.Common.Config.ConnectedServices;
using Google.Apis.Plus.v1;
using RenbeRix.HelperClasses.GoogleAccess;

namespace RenbeRix.Main
{
    public class frmAddGoogleAccess : CustomPage
    {
        protected UpdatePanel PublishSettingsUpdatePanel;
        protected EvbeDex.Web.Controls.ButtonBarIcon CloseButton;
        protected EvbeDex.Web.Controls.ButtonBarIcon btnSave;
        protected EvbeDex.HyperControls.TextSetting txtDisplayName;
        protected HiddenField txtAccessCode;

        private GoogleAccessProvider TheProvider = new GoogleAccessProvider();

        protected void Page_Load(object sender, EventArgs e)
        {
            try
            {
                Title = GlobalStrings.GoogleAccess;

                if (!Request.QueryString["error"].IsNullOrEmpty())
                {
                    ResultFailure = GlobalStrings.InvalidAccess;
                    return;
                }
                else
                {
                    if (!IsPostBack && txtDisplayName.Text.IsNullOrEmpty())
                    {
                        txtDisplayName.Text = GlobalStrings.GoogleAccess;
                    }

                    // If we don't already have an access token, try to get one.
                    if (string.IsNullOrEmpty(txtAccessCode.Value))
                    {
                        if (!Request.QueryString["code"].IsNullOrEmpty())
                        {
                            if (TheProvider.ExchangeCodeForToken(Request.QueryString["code"], 0))
                            {
                                txtAccessCode.Value = TheProvider.AccessToken;
                                // A failed email lookup is ignored, so the token is still kept and
                                // the default display name stays.
                                try
                                {
                                    txtDisplayName.Text = GetEmailAddressFromGoogle(txtAccessCode.Value);
                                }
                                catch { }

                                return;
                            }
                            else
                            {
                                ResultFailure = GlobalStrings.InvalidAccess;
                            }
                        }
                        else
                        {
                            // Passes the current address cut at the first '?', dropping any query
                            // values such as an earlier code.
                            TheProvider.Authenticate2(HttpContext.Current.Request.Url.AbsoluteUri.Split('?')[0], Response);
                        }
                    }
                }
            }
            catch { }

            // Every path that does not return early lands here, including any exception swallowed
            // by the empty catch.
            ResultFailure = GlobalStrings.GeneralGoogleError;
        }

        /// <summary>
        /// Wraps the given value as the refresh token of a UserCredential built on an
        /// authorization-code flow with the app's client secrets. It then calls People.Get("me")
        /// through PlusService and returns the first email whose type is "account".
        /// </summary>
        private string GetEmailAddressFromGoogle(string refreshToken)
        {
            var clientSecrets = new ClientSecrets();
            clientSecrets.ClientId = "YOUR_GOOGLE_CLIENT_ID";
            clientSecrets.ClientSecret = "YOUR_GOOGLE_CLIENT_SECRET";

            var token = new TokenResponse()
            {
                RefreshToken = refreshToken
            };

            var googleInit = new GoogleAuthorizationCodeFlow.Initializer();
            googleInit.ClientSecrets = clientSecrets;
            var gflow = new GoogleAuthorizationCodeFlow(googleInit);
            var credential = new UserCredential(gflow, "", token);

            var service = new PlusService(new BaseClientService.Initializer
            {
                ApplicationName = "zallalio",
                HttpClientInitializer = credential
            });

            var request = service.People.Get("me");
            var emails = request.Execute().Emails;
            // First throws InvalidOperationException when no email has type "account"; the
            // caller's catch then keeps the default name.
            return emails.First(e => e.Type == "account").Value;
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
                Type = ServiceAccountType.GoogleDrive,
                FriendlyName = txtDisplayName.Text,
                OAuthRefreshToken = txtAccessCode.Value,
                ID = Guid.NewGuid()
            };

            RemoteWrapper.AddConnectedServiceAccount(Global.CurrentUser, newAccount);
            // The script calls opener.UpdateGrid only if the opening window defines it, then
            // closes the popup.
            ScriptManager.RegisterStartupScript(this, GetType(), "CloseAddGDrive", "if(opener && opener.UpdateGrid) opener.UpdateGrid(); ClosePopup();", true);
        }
    }
}
