/*
 * Lets the user create a folder, including nested folders typed as a slash- or backslash-separated
 * path. On the first request Page_Load sets the text box's rules. On Save,
 * SaveTextImageButton_Click normalises the path and rejects forbidden characters and empty input.
 * It then asks the remote service to add each path prefix in turn, parent first, and reports only
 * the final segment's outcome: success redirects to the folder list, and failure sets
 * ResultFailure.
 */
namespace RenbeRix.Main
{
    using System;
    using System.Web.UI;
    using System.Web.UI.WebControls;
    using EvbeDex.ZallaLio.Remoting;
    using RenbeRix.HelperClasses;

    public class frmFolder : CustomPage
    {
        private const string PAGE_ErrorEnterFolderName = "ErrorEnterFolderName";
        private const string PAGE_ErrorAlreadyExists = "ErrorAlreadyExists";
        private const string PAGE_ErrorFailedToAdd = "ErrorFailedToAdd";
        protected EvbeDex.Web.Controls.ValidatedTextBox txtFolderName;
        protected System.Web.UI.WebControls.LinkButton btnCancel;
        protected LinkButton btnOK;
        protected Label lblAltMenu;
        protected Label titleLabel;
        protected RenbeRix.UserControls.SkinTextImageButton SaveTextImageButton;
        protected RenbeRix.UserControls.IconBarSeparator IconBarSeparator1;
        protected RenbeRix.UserControls.SkinTextImageButton CancelTextImageButton;
        protected EvbeDex.Web.Controls.CustomPageTitle titleControl;
        protected EvbeDex.Web.Controls.CustomPageTitle Custompagetitle1;
        protected EvbeDex.Web.Controls.GlobalizedLabel Globalizedlabel1;
        protected EvbeDex.Web.Controls.GlobalizedLabel Globalizedlabel3;
        protected EvbeDex.Web.Controls.GlobalizedLabel Globalizedlabel4;
        protected EvbeDex.Web.Controls.GlobalizedLabel Globalizedlabel5;

        public frmFolder()
        {
            SkinPart = "Standard";
        }

        private void Page_Load(object sender, EventArgs e)
        {
            this.SetLinks();

            if (!IsPostBack)
            {
                // These are set only on the first request; the save handler reads InvalidChars
                // back on postback to check the text.
                this.txtFolderName.MinTextLength = 1;
                this.txtFolderName.InvalidChars = new char[] { '/', ':', '*', '?', '|' };
            }
        }

        public void SetLinks()
        {
        }

        /// <summary>
        /// Page to return to, kept in view state. The getter fails if nothing was stored, because a
        /// missing view-state key yields null.
        /// </summary>
        private string Referrer
        {
            get { return ViewState["___Referrer"].ToString(); }
            set { ViewState["___Referrer"] = value; }
        }

        protected override void OnInit(EventArgs e)
        {
            this.InitializeComponent();
            base.OnInit(e);
        }

        private void InitializeComponent()
        {
            this.SaveTextImageButton.Click += new EventHandler(this.SaveTextImageButton_Click);
            this.Load += new EventHandler(this.Page_Load);
            this.PreRender += new EventHandler(this.frmFolder_PreRender);
        }

        private void btnCancel_Click(object sender, EventArgs e)
        {
            Response.Redirect(this.Referrer);
        }

        private void frmFolder_PreRender(object sender, EventArgs e)
        {
        }

        private bool ContainsInvalidCharacters(string text, params char[] invalidCharacters)
        {
            // IndexOfAny returns -1 only when none of the characters occur.
            return (text.IndexOfAny(invalidCharacters) != -1);
        }
        /// <summary>
        /// Joins the characters for the error message, e.g. { '/', ':' } gives "/:".
        /// </summary>
        private string CharsToString(params char[] chars)
        {
            System.Text.StringBuilder ret = new System.Text.StringBuilder();

            foreach (char c in chars)
            {
                ret.Append(c);
            }

            return ret.ToString();
        }
        
        private void SaveTextImageButton_Click(object sender, EventArgs e)
        {
            // Slashes become backslashes first, so "A/B" is read as a nested path and '/' never
            // trips the invalid-character check below.
            txtFolderName.Text = txtFolderName.Text.Replace("/", @"\");

            // Check for invalid characters
            if (ContainsInvalidCharacters(txtFolderName.Text, txtFolderName.InvalidChars))
            {
                this.ResultFailure = string.Format(PageString("InvalidCharacters"),
                                                    CharsToString(txtFolderName.InvalidChars));

                return;
            }

            if (!this.VerifyInput())
            {
                return;
            }

            // Surrounding spaces are removed before the empty check, so input made only of spaces
            // is rejected here.
            txtFolderName.Text = txtFolderName.Text.Trim();

            if (txtFolderName.Text.Length == 0)
            {
                this.ResultFailure = this.PageString(PAGE_ErrorEnterFolderName);
                return;
            }

            // Each prefix is added in turn. For "A \ \ B" the segments "A ", " " and " B" give
            // "A", then "A" again, which is skipped because a blank segment adds no separator,
            // then "A\B".
            string[] folders = txtFolderName.Text.Split(new char[] {'\\'});
            string currfolder = "";
            for (int x = 0; x < folders.Length; x++)
            {
                string newfolder = currfolder;
                if (newfolder.Length > 0 && folders[x].Trim().Length > 0)
                    newfolder += @"\";
                newfolder += folders[x].Trim();

                if (newfolder != currfolder)
                {
                    currfolder = newfolder;

                    try
                    {
                        // A failure on an intermediate prefix, such as a parent that already
                        // exists, is ignored so the children can still be created.
                        RemoteWrapper.AddFolder(Global.CurrentUser, Global.CurrentUser.EmailAddress, currfolder);

                        // Only the last segment redirects, so every prefix is attempted first.
                        if (x == folders.Length - 1)
                            Response.Redirect("frmFolders.aspx");
                    }
                    catch (Exception ex)
                    {
                        if (x == folders.Length - 1)
                        {
                            // The exception text is matched case-insensitively to tell a duplicate
                            // name from other failures.
                            if (ex.Message.ToLower().IndexOf(" already exists") > -1)
                                ResultFailure = PageString(PAGE_ErrorAlreadyExists);
                            else
                                ResultFailure = string.Format(PageString(PAGE_ErrorFailedToAdd), txtFolderName.Text);
                        }
                    }
                }
            }
        }
    }
}
