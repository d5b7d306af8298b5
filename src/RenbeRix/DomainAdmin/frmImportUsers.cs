/*
 * Searches an LDAP directory and creates matching mailbox users on the current domain. On first
 * load the form shows the LDAP path box. A search lists the directory users not yet on the domain
 * in a checkbox grid and swaps the form for the grid. Creating users queries the directory again,
 * adds each checked entry, then reruns the search so the created users drop out of the grid.
 * Domain settings are fetched once per page instance through a lazily filled property. The LDAP
 * path is saved back into them when it is defaulted, or when a search with a new path finds users.
 */
using System;
using System.Linq;
using System.Web.UI;
using ZallaLio.Config;
using ZallaLio.RemoteInterface.DataClasses;
using EvbeDex.Common.Text;
using EvbeDex.HyperControls;
using EvbeDex.Web;
using EvbeDex.Web.Controls;
using EvbeDex.Web.WebControls;
using RenbeRix.HelperClasses;

namespace RenbeRix.DomainAdmin
{
    using RenbeRix.HelperClasses.Misc;
    using static RenbeRix.HelperClasses.Strings;
    using RenbeRix.HelperClasses.Users;
    using System.Collections.Generic;

    public class frmImportUsers : CustomPage
    {
        private DomainSettingsData _domainSettings;
        /// <summary>
        /// Filled on first use and then shared by every method in this request, so a change made to
        /// it and saved is also seen by later reads in the same request.
        /// </summary>
        private DomainSettingsData DomainSettings
        {
            get { return _domainSettings ?? (_domainSettings = RemoteWrapper.GetDomainSettings(Global.CurrentUser, Global.CurrentUser.Domain)); }
        }
        protected UpdatePanel upMenu;
        protected MenuBar menuImportUsers;
        protected MenuItem btnSearch;
        protected MenuItem btnCreateUsers;
        protected UpdatePanel upMain;
        protected HyperContextMenu HyperContextMenu1;
        protected SettingsContainer tblAdd;
        protected MultiLineTextSetting txtADLdapString;
        protected CheckBoxSetting chkUseAdEmailAddress;
        protected HyperGrid HyperGrid1;
        protected override void OnInit(EventArgs e)
        {
            btnSearch.Click += btnSearch_Click;
            btnCreateUsers.Click += btnCreateUsers_Click;
            Load += Page_Load;
            base.OnInit(e);
        }

        private void Page_Load(object sender, EventArgs e)
        {
            Title = GlobalStrings.LdapUsers;
            HyperContextMenu1.CreateHyperMenu(HyperGrid1, null, new object[] { btnCreateUsers });

            if (!IsPostBack)
            {
                txtADLdapString.Text = GetLDAPString();
                ShowAddForm();
            }

        }

        private string GetLDAPString()
        {
            if (string.IsNullOrEmpty(DomainSettings.LDAPDomain))
            {
                DomainSettings.LDAPDomain = string.Format(@"LDAP://{0}/CN=Users,DC={1}",
                                        Global.CurrentUser.Domain,
                                        string.Join(",DC=", Global.CurrentUser.Domain.Split('.')));
                RemoteWrapper.SetDomainSettings(Global.CurrentUser, Global.CurrentUser.Domain, DomainSettings);
            }

            return DomainSettings.LDAPDomain;
        }

        private void btnSearch_Click(object sender, EventArgs e)
        {
            SearchAndDisplayUsers();
        }

        private void SearchAndDisplayUsers()
        {
            if (!ValidateSettings())
            {
                return;
            }

            ContactData[] adUsers = GetActiveDirectoryUsers(txtADLdapString.Text);
            var users = new List<ContactData>();
            // GetActiveDirectoryUsers returns null when the directory call throws, so a failed
            // search shows as an empty grid rather than an error.
            if (adUsers != null)
                users.AddRange(adUsers);
            users.Sort();

            // The typed path is saved only when it found at least one user and differs from the
            // stored one, so a path that matches nobody is never kept.
            if (users.Count > 0 && txtADLdapString.Text != DomainSettings.LDAPDomain)
            {
                DomainSettings.LDAPDomain = txtADLdapString.Text;
                RemoteWrapper.SetDomainSettings(Global.CurrentUser, Global.CurrentUser.Domain, DomainSettings);
            }

            // The checkbox column is keyed on UserName, and that value is what CheckedRows returns
            // later when users are created.
            HyperGrid1.Columns = new List<HGDataColumn>
            {
                new HGCheckBoxColumn("UserName"),
                new HGDataColumn("UserName", GlobalStrings.Username),
                new HGDataColumn("EmailAddress", GlobalStrings.EmailAddress),
                new HGDataColumn("DisplayAs", GlobalStrings.DisplayName),
                new HGDataColumn("Description", GlobalStrings.Description)
            };

            var gridItems = new List<GridItem>();
            if (users.Count > 0)
            {
                UserData[] currentSmUsers = RemoteWrapper.ListUsers(Global.CurrentUser, Global.CurrentUser.Domain);
                // Existing users are matched ignoring case, so a directory user whose name differs
                // from an existing user only in letter case is left out of the grid.
                var smUsers = new HashSet<string>(currentSmUsers.Select(ud => ud.UserName), StringComparer.OrdinalIgnoreCase);
                gridItems.AddRange(from p in users where !smUsers.Contains(p.Username) select new GridItem { UserName = p.Username, EmailAddress = p.EmailAddressList.FirstOrDefault() ?? string.Empty, DisplayAs = p.DisplayAs, Description = p.JobTitle });
            }

            HyperGrid1.DataSource = gridItems;
            HyperGrid1.DataBind();
            HideAddForm();
        }

        /// <summary>
        /// This is the row shape bound to the grid. Its property names must match the field names
        /// of the columns set in SearchAndDisplayUsers.
        /// </summary>
        [SmartAssembly.Attributes.DoNotObfuscateType]
        private class GridItem
        {
            public string UserName { get; set; }
            public string EmailAddress { get; set; }
            public string DisplayAs { get; set; }
            public string Description { get; set; }
        }

        private ContactData[] GetActiveDirectoryUsers(string search)
        {
            try
            {
                // A null directory result becomes an empty array, so callers get null only when
                // the call threw.
                return RemoteWrapper.GetActiveDirectoryUsers(Global.CurrentUser, search, false) ?? new ContactData[0];
            }
            catch (Exception ex)
            {
                Utility.LogError(ex, "Could not retrieve users from active directory.");
                return null;
            }
        }

        private String ParseDomainFromLDAP(string text)
        {
            String retVal = "";
            String str = text.Substring(text.IndexOfInvariant("LDAP://") + 7);
            for (int i = 0; i < str.Length; i++)
            {
                if (str[i] == '/')
                    break;
                retVal += str[i];
            }
            return retVal;
        }

        private void btnCreateUsers_Click(object sender, EventArgs e)
        {
            // The directory is queried again rather than reading the grid, and only the entries
            // whose username is among the checked rows are created.
            var usernames = new HashSet<string>(HyperGrid1.CheckedRows);
            // An empty path box falls back to the stored or default path from GetLDAPString.
            string ldapString = txtADLdapString.Text == "" ? GetLDAPString() : txtADLdapString.Text;
            ContactData[] users = GetActiveDirectoryUsers(ldapString);
            UserSettings defaultUserSettings = RemoteWrapper.GetNewUserDefaultSettings(Global.CurrentUser, Global.CurrentUser.Domain);
            int usersCreated = 0;
            var errors = new System.Collections.Generic.List<String>();
            if (users != null)
            {
                foreach (ContactData user in users)
                {
                    if (usernames.Contains(user.Username))
                    {
                        var authFlags = new SecurityFlagsData(false, false);
                        string domain = "";
                        if (ldapString.StartsWith("LDAP://"))
                        {
                            domain = ParseDomainFromLDAP(ldapString);
                        }
                        // When the path yields no host, for example a bare domain name without the
                        // LDAP prefix, the whole string is used as the authenticating Windows
                        // domain.
                        if (domain == "")
                        {
                            domain = ldapString;
                        }
                        authFlags.AuthenticatingWindowsDomain = domain;
                        authFlags.AuthType = ZallaLio.Config.AuthenticationType.MicrosoftActiveDirectory;

                        var newUser = new UserData(authFlags, user.DisplayAs, user.Username, user.Username, Global.CurrentUser.Domain, string.Empty, defaultUserSettings.ServiceAccessMap);
                        var usms = new UserMailSettingsData { UserContactInfo = user };
                        var fwds = new MailboxForwardList(new string[0]);
                        UserSettingsHelper.CopyDefaultUserSettings(usms, fwds, defaultUserSettings);
                        try
                        {
                            // With this option checked and a non-empty first directory address,
                            // the mailbox name is taken from that address through StripUserName,
                            // and the directory username is kept in AdUsername.
                            if (chkUseAdEmailAddress.Checked && user.EmailAddressList.FirstOrDefault().HasValue())
                            {
                                newUser.AdUsername = user.Username;
                                newUser.UserName = user.EmailAddressList.FirstOrDefault().StripUserName();
                            }
                            // The user is added first because the forwarding and mail settings are
                            // addressed by the new user's email address. A failure at any of the
                            // three calls counts the user as not created, even if AddUser already
                            // succeeded.
                            RemoteWrapper.AddUser(Global.CurrentUser, Global.CurrentUser.Domain, newUser);
                            RemoteWrapper.SetMailboxForwardList(Global.CurrentUser, newUser.EmailAddress, fwds);
                            RemoteWrapper.SetUsersMailSettings(Global.CurrentUser, newUser.EmailAddress, usms);
                            usersCreated++;
                        }
                        catch (Exception ex)
                        {
                            errors.Add(user.Username);
                            Utility.LogError(ex, @"Could not create user " + user.Username);
                        }
                    }
                }
                // The success message is set even when some users failed. The failures are
                // appended as a list of usernames, one per line.
                ResultSuccess = String.Format(RenbeRix.HelperClasses.Strings.DomainAdmin.frmImportUsers.CreateUsersSuccess, usersCreated);
                if (errors.Count > 0)
                {
                    ResultSuccess += string.Format("<br/>{0}<br/>{1}", RenbeRix.HelperClasses.Strings.DomainAdmin.frmImportUsers.CouldNotCreateUsers, string.Join("<br/>", errors));
                }
                // Rerunning the search rebuilds the grid, and the users just created no longer
                // appear because they now exist on the domain.
                SearchAndDisplayUsers();
            }
            else
            {
                // Reached only when the directory call threw, since a null result is otherwise
                // turned into an empty array.
                ResultFailure = RenbeRix.HelperClasses.Strings.DomainAdmin.frmImportUsers.NoUserImport;
            }
        }

        private void ShowAddForm()
        {
            btnSearch.Visible = true;
            tblAdd.Visible = true;
            chkUseAdEmailAddress.Visible = true;
            btnCreateUsers.Visible = false;
            HyperGrid1.Visible = false;
        }

        private void HideAddForm()
        {
            btnSearch.Visible = false;
            tblAdd.Visible = false;
            chkUseAdEmailAddress.Visible = false;
            btnCreateUsers.Visible = true;
            HyperGrid1.Visible = true;
        }
    }
}
