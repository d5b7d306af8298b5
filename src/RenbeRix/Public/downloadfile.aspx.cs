/*
 * Runs a public file download page reached through an encrypted link. OnInit decodes the f query
 * value into a file id, domain and user name and wires the two buttons. Page_Load asks the remote
 * service for the file's status, fills the labels and shows either the download panel or the
 * password panel. Button clicks fire after Page_Load, so filePassword is already set when
 * SubmitButtonOnClick checks the typed text and when SendFile streams the file. An accepted
 * password is kept in session state, so the later download postback still passes the check.
 */
using System;
using System.Reflection;
using System.Web.UI;
using ZallaLio.Config.FileStorage;
using ZallaLio.RemoteInterface;
using ZallaLio.RemoteInterface.FileStorage;
using EvbeDex.Common.ExtensionMethods;
using EvbeDex.Common.Utilities;
using EvbeDex.Web.HttpHandlers;
using RenbeRix.HelperClasses;
using RenbeRix.HelperClasses.Files;
using RenbeRix.HelperClasses.FileStorage;
using BrowserDownload = RenbeRix.HelperClasses.Files.BrowserDownload;
using Strings = RenbeRix.HelperClasses.Strings.Public.downloadfile;

namespace RenbeRix.Public
{
    public class downloadfile : Page
    {
        /// <summary>
        /// Key handed to CryptographyHelper.DecodeFromBase64 to decrypt the link; a link must be
        /// encoded with the same key, or decoding fails and the page answers 404.
        /// </summary>
        private const string _key = "YOUR_LINK_ENCRYPTION_KEY";

        protected System.Web.UI.WebControls.Literal TitleLiteral;
        protected System.Web.UI.HtmlControls.HtmlForm form1;
        protected System.Web.UI.WebControls.Literal FileStorageTitleLiteral;
        protected System.Web.UI.WebControls.Literal FileStorageExplanationLiteral;
        protected System.Web.UI.WebControls.Panel PasswordPanel;
        protected EvbeDex.Web.Controls.GlobalizedLabel PasswordLabel;
        protected System.Web.UI.WebControls.TextBox PasswordText;
        protected EvbeDex.Web.Controls.ButtonBarIcon SubmitButton;
        protected System.Web.UI.WebControls.Panel ErrorPanel;
        protected EvbeDex.Web.Controls.GlobalizedLabel InvalidPasswordLabel;
        protected System.Web.UI.WebControls.Panel DownloadPanel;
        protected System.Web.UI.WebControls.LinkButton DownloadButton;
        protected System.Web.UI.WebControls.Panel ExpirationPanel;
        protected System.Web.UI.WebControls.Literal ExpirationDate;

        private string domainName = string.Empty;
        /// <summary>
        /// Link target fields are filled in OnInit on every request, postbacks included, because
        /// page fields do not survive between requests.
        /// </summary>
        private Guid id = Guid.Empty;
        private string userName = string.Empty;
        /// <summary>
        /// Set by Page_Load only when the status is PasswordRequired, so null means no password is
        /// needed. A protected file whose password came back null gets an empty string instead.
        /// </summary>
        private string filePassword;
        /// <summary>
        /// The password the visitor has entered correctly, kept in session so it survives
        /// postbacks. The session key is fixed, so opening a second file in the same session
        /// replaces it. The getter stores an empty string on first read, so it never returns null.
        /// </summary>
        public string Password
        {
            get
            {
                if (Session["downloadfile_Password"] == null) Session["downloadfile_Password"] = string.Empty;
                return (string) Session["downloadfile_Password"];
            }
            set { Session["downloadfile_Password"] = value; }
        }

        public string ZallaLioLinkHref
        {
            get { return Global.Content_ProductUrl; }
        }

        public string ZallaLioLinkText
        {
            get { return CustomMailPage.ShortApplicationFriendlyName + " " + Assembly.GetExecutingAssembly().GetName(false).Version.ToString(2); }
        }

        protected override void OnPreInit(EventArgs e)
        {
            base.OnPreInit(e);

            // Theme can only be set in PreInit or earlier, so the page is fixed to the Default
            // theme here.
            Theme = "Default";
        }

        protected override void OnInit(EventArgs e)
        {
            base.OnInit(e);
            CommonCssHandler.RegisterCommonCssFile(this, "FileDownload/");

            // f holds the encrypted part, then "|" and the file name; only the text before the
            // first "|" is decrypted.
            string itemToDecrypt = Request["f"];

            if (itemToDecrypt.IsNullOrEmpty())
            {
                Response.StatusCode = 404;
                Response.Write("404 - " + Strings.FileNotFound);
                Response.End();
                return;
            }
            
            string decryptedRequest;

            // A missing value and a failed decode both get the same 404 response.
            try
            {
                decryptedRequest = CryptographyHelper.DecodeFromBase64(0, _key, itemToDecrypt.Split('|')[0]); // the link adds "|<file name>"
            }
            catch
            {
                Response.StatusCode = 404;
                Response.Write("404 - " + Strings.FileNotFound);
                Response.End();
                return;
            }

            // Both handlers are wired here but run only after Page_Load, once the file status and
            // filePassword are known.
            DownloadButton.Click += (sender, args) => SendFile();

            // Decrypted text has the form id|domain|user, e.g. "<guid>|example.org|user1" gives
            // that id, domainName "example.org" and userName "user1".
            string[] requestItems = decryptedRequest.Split('|');
            id = new Guid(requestItems[0]);
            domainName = requestItems[1];
            userName = requestItems[2];
            SubmitButton.Click += SubmitButtonOnClick;
        }

        private void SubmitButtonOnClick(object sender, EventArgs args)
        {
            // filePassword stays null unless Page_Load found the file protected, so a submit for
            // an unprotected file only shows the error panel. On a match the text goes to session
            // and the download panel replaces the password panel.
            if (filePassword != null && PasswordText.Text == filePassword)
            {
                Password = PasswordText.Text;
                PasswordPanel.Visible = false;
                DownloadPanel.Visible = true;
                FileStorageExplanationLiteral.Text = GlobalStrings.FileStorageExplanationNoPassword;
                ErrorPanel.Visible = false;
            }
            else
            {
                ErrorPanel.Visible = true;
            }
        }

        protected void Page_Load(object sender, EventArgs e)
        {
            TitleLiteral.Text = GlobalStrings.ZallaLioFileStorage;
            FileStorageExplanationLiteral.Text = GlobalStrings.FileStorageExplanationNoPassword;
            FileStorageTitleLiteral.Text = GlobalStrings.ZallaLioFileStorage;

            // The status is fetched on each request, postbacks included, so a file removed between
            // the first view and the download click is reported as NotFound here.
            PublicFileStatus status = RemoteWrapper.IsPublicFile(userName, domainName, id);
            DownloadButton.Text = status.FileName;

            if (status.Expiration != null)
            {
                ExpirationPanel.Visible = true;
                // Expiration is known to be non-null here, so the MaxValue fallback does not
                // apply. The remaining time is taken in UTC; e.g. an expiry two hours ahead gives
                // a two-hour span in the label.
                TimeSpan expDiff = (status.Expiration ?? DateTime.MaxValue).ToUniversalTime() - DateTime.UtcNow;
                ExpirationDate.Text = "(" + GlobalStrings.LinkExpires + ": " + expDiff.ToDurationString(false, true, true) + ")";
            }

            switch (status.Status)
            {
                case FileStatus.NotFound:
                    // Response.End stops the request here, so none of the panels is rendered.
                    Response.StatusCode = 404;
                    Response.Write("404 - " + Strings.FileNotFound);
                    Response.End();
                    break;
                case FileStatus.AccessAllowed:
                    DownloadPanel.Visible = true;
                    PasswordPanel.Visible = false;
                    break;
                case FileStatus.PasswordRequired:
                    DownloadPanel.Visible = false;
                    FileStorageExplanationLiteral.Text = GlobalStrings.FileStorageExplanationPassword;
                    // The empty-string fallback keeps filePassword non-null, so SendFile still
                    // checks the session password for a protected file.
                    filePassword = status.PasswordIfApplicable ?? string.Empty;
                    PasswordPanel.Visible = true;
                    PasswordText.Focus();
                    break;
                default:
                    // Any status value other than these three fails the request.
                    throw new ArgumentOutOfRangeException();
            }
        }

        private void SendFile()
        {
            // Any exception during lookup or transfer is swallowed, so a failed download ends
            // without an error page.
            try
            {
                FileSenderBasedOnStream sender = null;
                // A sender is requested only when no password is needed or the session password
                // matches the current one; otherwise sender stays null and the visitor gets a 404.
                if (filePassword == null || Password == filePassword)
                    sender = RemoteWrapper.GetPubliclyStoredFileSender(userName, domainName, id, Password);

                if (sender == null)
                {
                    Response.StatusCode = 404;
                    Response.Write("404 - " + Strings.FileNotFound);
                    Response.End();
                    return;
                }

                BrowserDownload downloader = new BrowserDownload(Context);
                using (RemoteStream remoteStream = new RemoteStream(sender, sender.TotalSize, 65536))
                {
                    // Bytes are pulled from the remote sender through the stream and written to
                    // the browser under the sender's file name and total size.
                    downloader.DownloadFile(remoteStream, sender.FileName, sender.TotalSize);
                }

                // Mono's End does not stop the page where no request timeout runs: the page's HTML is kept out.
                Context.Response.Flush();
                Context.Response.SuppressContent = true;
                Context.Response.End();
            }
            catch (Exception)
            {
            }
        }
    }
}
