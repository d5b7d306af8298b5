/*
 * Adds, edits or deletes a user group in the current user's domain, depending on the query string.
 * A "deletegroup" parameter removes the group and redirects to the group list. An "edit" parameter
 * loads the group's name and members into the form. On the first request Page_Load fills the user
 * list box and preselects the members. The save handler collects the selected users and either
 * updates the group named by "edit" or creates a new one, then closes the popup. No state is kept
 * in fields; both handlers read the "edit" parameter again.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web.UI;
using System.Web.UI.WebControls;
using ZallaLio.RemoteInterface.DataClasses;
using EvbeDex.Common.Logging;
using EvbeDex.HyperControls;
using EvbeDex.Web.Controls;
using RenbeRix.HelperClasses;
using RenbeRix.HelperClasses.Logs;
using RenbeRix.HelperClasses.Misc;
using ListItem = System.Web.UI.WebControls.ListItem;

namespace RenbeRix.DomainAdmin
{
    /// <summary>
    /// Add or edit a usergroup
    /// </summary>
    public class frmUserGroup : CustomPage
    {
        /// <summary>
        /// Instance of a cancel button
        /// </summary>
        protected ButtonBarIcon CancelTextImageButton;
        /// <summary>
        /// Instance of a save button
        /// </summary>
        protected ButtonBarIcon SaveTextImageButton;
        /// <summary>
        /// Group name
        /// </summary>
        protected TextSetting groupNameBox;
        /// <summary>
        /// Extensible settings
        /// </summary>
        protected ExtensibleSetting Ex1;
        /// <summary>
        /// List of users to add to the group
        /// </summary>
        protected ListBox listUsers;

        /// <summary>
        /// Custom page init
        /// </summary>
        /// <param name="e">Event arguments</param>
        protected override void OnInit(EventArgs e)
        {
        	// Wired in OnInit so the handlers are attached on every request, postbacks included.
        	SaveTextImageButton.Click += SaveTextImageButton_Click;
        	Load += Page_Load;

        	base.OnInit(e);
        }

        /// <summary>
        /// Custom page load
        /// </summary>
        /// <param name="sender">Sender of the event</param>
        /// <param name="e">Event arguments</param>
        private void Page_Load(object sender, EventArgs e)
        {
            Title = GlobalStrings.UserGroup;

            if (!IsPostBack)
            {
                // First get our users
                var users = new List<UserData>(RemoteWrapper.ListUsers(Global.CurrentUser, Global.CurrentUser.Domain));
                users.Sort();
                foreach (var u in users)
                {
                    // The item shows "FullName (UserName)", and its value is the user name; group
                    // membership is matched and saved by that value.
                    listUsers.Items.Add(new ListItem(u.FullName + " (" + u.UserName + ")", u.UserName));
                }

                // Are we deleting a group?
                if (Request.QueryString["deletegroup"] != null && Request.QueryString["deletegroup"] != "")
                {
                    // Delete is handled before edit. Response.Redirect ends the request, so the
                    // edit block does not run afterwards.
                    var uid = Request.QueryString["deletegroup"];
                    RemoteWrapper.RemoveUserGroup(Global.CurrentUser, Global.CurrentUser.Domain, uid);
                    Response.Redirect("frmUserGroups.aspx");
                }

                // Are we editing a group?
                if (Request.QueryString["edit"] != null && Request.QueryString["edit"] != "")
                {
                    var uid = Request.QueryString["edit"];
                    var ug = RemoteWrapper.GetUserGroup(Global.CurrentUser, Global.CurrentUser.Domain, uid);

                    // When the group is missing, the form stays empty with a message. On save, a
                    // missing group is skipped, but the popup still closes.
                    if (ug == null)
                    {
                        ResultFailure = "Could not find user group.";
                        return;
                    }

                    // Protected groups are shown read-only, with Save hidden, so they cannot be
                    // changed here.
                    if (ug.IsProtected)
                    {
                        groupNameBox.ReadOnly = true;
                        listUsers.Enabled = false;
                        groupNameBox.CssClass = "cDisabled";
                        listUsers.CssClass = "cDisabled";
                        SaveTextImageButton.Visible = false;
                    }

                    groupNameBox.Text = ug.Name;
                    foreach (var gn in ug.UserNames)
                    {
                        // The loop variable is copied so the lambda captures a variable of its
                        // own.
                        var name = gn;
                        foreach (var item in listUsers.Items.Cast<ListItem>().Where(item => name == item.Value))
                            item.Selected = true;
                    }
                }
            }
        }

        /// <summary>
        /// Save button click
        /// </summary>
        /// <param name="sender">Sender of the event</param>
        /// <param name="e">Event arguments</param>
        private void SaveTextImageButton_Click(object sender, EventArgs e)
        {
            // If validation fails, the user stays on the form with nothing saved.
            if (!ValidateSettings())
                return;

            // Now find out which users are selected
            var users = (from ListItem item in listUsers.Items where item.Selected select item.Value).ToArray();

            // Are we editing a group?
            if (Request.QueryString["edit"] != null && Request.QueryString["edit"] != "")
            {
                // The "edit" parameter is read again because the page keeps no field for it; the
                // postback goes to the same URL, so the parameter is still present.
                var uid = Request.QueryString["edit"];

                // The group is fetched again so that properties other than the name and members
                // keep their stored values.
                var ug = RemoteWrapper.GetUserGroup(Global.CurrentUser, Global.CurrentUser.Domain, uid);

                if (ug != null)
                {
                    ug.Name = groupNameBox.Text;
                    // Membership is replaced entirely by the current selection.
                    ug.UserNames = users;
                    RemoteWrapper.UpdateUserGroup(Global.CurrentUser, Global.CurrentUser.Domain, ug);
                    AdministrativeLog.Instance.Log(string.Format("User group '{0}' changed on domain '{1}' by '{2}'", ug.Name, Global.CurrentUser.Domain, Global.CurrentUser.EmailAddress), LogLevels.Verbose);
                }
            }
            else
            {
                // A new id is made from a GUID in "n" format: 32 hex digits without hyphens.
                var ug = new UserGroup(Guid.NewGuid().ToString("n"), groupNameBox.Text, users, false);
                RemoteWrapper.AddUserGroup(Global.CurrentUser, Global.CurrentUser.Domain, ug);
                AdministrativeLog.Instance.Log(string.Format("User group '{0}' added on domain '{1}' by '{2}'", ug.Name, Global.CurrentUser.Domain, Global.CurrentUser.EmailAddress), LogLevels.Information);
            }
            // Unlike the alias page, this only closes the popup and makes no call to refresh a
            // parent grid.
            ScriptManager.RegisterStartupScript(this, GetType(), "closewindow", "ClosePopup();", true);
        }
    }
}
