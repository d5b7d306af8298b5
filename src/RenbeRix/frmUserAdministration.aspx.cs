/*
 * Lists the users of one domain and lets the operator add, edit, delete or mark a primary domain
 * admin. The domain comes from the query string for an admin and otherwise from the logged-in
 * user, and is kept in ViewState across postbacks. Deleting takes several steps: the Delete button
 * redirects with a deleteuser parameter, the first load checks the rules and shows a yes/no
 * dialog, Yes deletes after checking again, and No redirects without the parameter. All data comes
 * through RemoteWrapper calls made for Global.CurrentUser.
 */
using System;
using System.Collections;
using System.ComponentModel;
using System.Web;
using System.Web.SessionState;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;
using EvbeDex.ZallaLio.Remoting;
using ZallaLio.RemoteInterface.DataClasses;
using RenbeRix.HelperClasses;

namespace RenbeRix
{
    public class frmUserAdministration : CustomPage
    {
        protected System.Web.UI.WebControls.LinkButton btnAdd;
        protected System.Web.UI.WebControls.ListBox lbUsers;
        protected System.Web.UI.WebControls.LinkButton btnEdit;
        protected System.Web.UI.WebControls.LinkButton btnDelete;
        protected System.Web.UI.WebControls.LinkButton btnSetAsPrimaryUser;
        protected CYBERAKT.WebControls.Navigation.ASPnetMenu WinXpMenu;
        protected System.Web.UI.WebControls.Label lblAltMenu;
        protected RenbeRix.UserControls.YesNoDialog ucYesNoDialog;

        #region Web Form Designer generated code
        override protected void OnInit( EventArgs e )
        {
            //
            // CODEGEN: This call is required by the ASP.NET Web Form Designer.
            //
            InitializeComponent();
            // The dialog's Yes and No handlers are attached on every request, so a postback from
            // the dialog finds them.
            AttachEvents();
            base.OnInit( e );
        }

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.btnSetAsPrimaryUser.Click += new System.EventHandler( this.btnSetAsPrimaryUser_Click );
            this.btnAdd.Click += new System.EventHandler( this.btnAddUser_Click );
            this.btnEdit.Click += new System.EventHandler( this.btnEdit_Click );
            this.btnDelete.Click += new System.EventHandler( this.btnDelete_Click );
            this.Load += new System.EventHandler( this.Page_Load );

        }

        private void AttachEvents()
        {
            ucYesNoDialog.OnYesClick += new System.EventHandler( btnYes_Click );
            ucYesNoDialog.OnNoClick += new System.EventHandler( btnCancel_Click );
        }

        #endregion

        private void btnCancel_Click( object sender, System.EventArgs e )
        {
            // Leaving out deleteuser keeps the confirmation dialog from appearing again on the
            // reloaded page.
            Response.Redirect( String.Format( "frmUserAdministration.aspx?domain={0}", Request.QueryString["domain"] ) );
        }

        private void Page_Load( object sender, System.EventArgs e )
        {
            // The menu is built on every request, postbacks included.
            RenbeRix.HelperClasses.MENU_Functions.BuildDynamicMenu( WinXpMenu, this, ref lblAltMenu );
            if ( !IsPostBack )
            {
                ucYesNoDialog.Visible = false;
                ucYesNoDialog.UseManualCancel = true;
                if ( Global.CurrentAdmin == null )
                    btnSetAsPrimaryUser.Visible = false;

                Title = "User Administration";
                // Only an admin can pick the domain through the query string, and anyone else is
                // held to their own domain.
                if ( Global.CurrentAdmin != null && Request.QueryString["Domain"] != null )
                {
                    CurrentDomain = Request.QueryString["Domain"];
                    string pageName = Request.UrlReferrer != null ? Request.UrlReferrer.AbsoluteUri : "";
                    // A referrer ending in "/frmManageDomains.aspx?id=3" becomes
                    // "frmmanagedomains.aspx", which triggers the no-primary-user tip.
                    pageName = pageName.Substring( pageName.LastIndexOf( '/' ) + 1 ).Split( '?' )[0].ToLower();
                    if ( pageName == "frmmanagedomains.aspx" )
                        TipText = "There is no primary user set for the domain <b>" + Server.HtmlEncode( CurrentDomain ) + "</b>.<br>Please create a primary user or select an existing user and click 'set as primary domain user'";
                }
                else
                    CurrentDomain = Global.CurrentUser.domain;

                // This must come after CurrentDomain is set, because LoadUsers reads it.
                LoadUsers();

                string deleteUser = Request.QueryString["deleteuser"];
                if ( deleteUser != null && deleteUser != "" )
                {
                    UserData userData;
                        userData = RemoteWrapper.GetUser( Global.CurrentUser, deleteUser );
                    string flaoEmail = RemoteWrapper.GetPrimaryDomainAdmin( Global.CurrentUser, userData.domain ).EmailAddress.ToLower();

                    // The primary-admin match ignores letter case because both sides are
                    // lowercased.
                    if ( userData.EmailAddress.ToLower() == flaoEmail )
                    {
                        ErrorText = "You cannot delete the primary domain admin.";
                        return;
                    }

                    if ( userData.EmailAddress == Global.CurrentUser.EmailAddress )
                    {
                        ErrorText = "You cannot delete the account you are currently logged into.";
                        return;
                    }

                    // The dialog shows the target user name, and it stays hidden whenever either
                    // earlier check returns.
                    ucYesNoDialog.Items.Clear();
                    ucYesNoDialog.TitleBarText = "Delete User";
                    ucYesNoDialog.Items.Add( new ListItem( "UserName", deleteUser ) );
                    ucYesNoDialog.Visible = true;
                }
            }
        }

        private void btnYes_Click( object sender, System.EventArgs e )
        {
            // A postback keeps the URL, so deleteuser is still present, and both checks run again
            // so they hold at the moment of deletion.
            string deleteUser = Request.QueryString["deleteuser"];
            if ( deleteUser != null && deleteUser != "" )
            {
                UserData userData;
                userData = RemoteWrapper.GetUser( Global.CurrentUser, deleteUser );
                string flaoEmail = RemoteWrapper.GetPrimaryDomainAdmin( Global.CurrentUser, userData.domain ).EmailAddress.ToLower();

                if ( userData.EmailAddress.ToLower() == flaoEmail )
                    ErrorText = "You cannot delete the primary domain admin.";
                else if ( userData.EmailAddress == Global.CurrentUser.EmailAddress )
                    ErrorText = "You cannot delete the account you are currently logged into.";
                else
                RemoteWrapper.DeleteUser( Global.CurrentUser, userData.domain, userData.userName );
                // Whether or not the deletion ran, the dialog is hidden and the list is reloaded.
                ucYesNoDialog.Visible = false;
                LoadUsers();
            }
        }

        /// <summary>
        /// Stored in ViewState so it survives postbacks, and it is null until the first Page_Load
        /// sets it.
        /// </summary>
        private string CurrentDomain
        {
            get
            {
                return (string)ViewState["___CurrentDomain"];
            }
            set
            {
                ViewState["___CurrentDomain"] = value;
            }
        }

        private void btnGo_Click( object sender, System.Web.UI.ImageClickEventArgs e )
        {
        }


        /// <summary>
        /// Fills the list box with the domain's users, each labeled as primary admin, admin or
        /// plain user, with the address as the value.
        /// </summary>
        private void LoadUsers()
        {
            lbUsers.Items.Clear();
            UserData[] users = RemoteWrapper.ListUsers( Global.CurrentUser, CurrentDomain );
            string flaoEmail = RemoteWrapper.GetPrimaryDomainAdmin( Global.CurrentUser, CurrentDomain ).EmailAddress.ToLower();
            // Keys are lowercased addresses, so the list is sorted without regard to case, and two
            // addresses differing only in case would make Add throw.
            SortedList sortedList = new SortedList();
            foreach ( UserData user in users )
            {
                if ( flaoEmail == user.EmailAddress.ToLower() )
                    sortedList.Add( user.EmailAddress.ToLower(), new ListItem( user.EmailAddress + " [Primary Admin]", user.EmailAddress ) );
                else
                    if ( user.securityFlags.IsDomainAdmin )
                        sortedList.Add( user.EmailAddress.ToLower(), new ListItem( user.EmailAddress + " [Admin]", user.EmailAddress ) );
                    else
                        sortedList.Add( user.EmailAddress.ToLower(), new ListItem( user.EmailAddress, user.EmailAddress ) );
            }
            foreach ( ListItem item in sortedList.Values )
                lbUsers.Items.Add( item );

            // Selecting the first entry lets Edit, Delete and Set Primary act without an explicit
            // pick.
            if ( lbUsers.Items.Count > 0 )
                lbUsers.SelectedIndex = 0;
        }

        private void btnAddUser_Click( object sender, System.EventArgs e )
        {
            // The edit page receives the domain through the query string.
            Response.Redirect( "frmAddEditUser.aspx?domain=" + CurrentDomain );
        }

        private void btnEdit_Click( object sender, System.EventArgs e )
        {
            if ( lbUsers.SelectedIndex != -1 )
                Response.Redirect( "frmAddEditUser.aspx?mode=edit&email=" + lbUsers.SelectedItem.Value );
        }

        private void btnDelete_Click( object sender, System.EventArgs e )
        {
            // This is the first step of deletion: the reloaded page checks the rules and asks for
            // confirmation.
            if ( lbUsers.SelectedIndex != -1 )
                Response.Redirect( "frmUserAdministration.aspx?domain=" + CurrentDomain + "&deleteuser=" + lbUsers.SelectedItem.Value );
        }

        private void btnSetAsPrimaryUser_Click( object sender, System.EventArgs e )
        {
            // The selected address is sent as the new primary admin for the current domain.
            if ( lbUsers.SelectedIndex != -1 )
                   RemoteWrapper.SetPrimaryDomainAdmin( Global.CurrentUser, CurrentDomain, lbUsers.SelectedItem.Value );
        }
    }
}
