using System;
using System.Linq;
using System.Web.UI;
using ZallaLio.Config;
using ZallaLio.Config.GlobalSettings;
using EvbeDex.Web;
using RenbeRix.HelperClasses;

namespace RenbeRix.SystemAdmin
{
    /// <summary>
    /// Represents functionality for the file storage entry form
    /// </summary>
    public partial class frmFileStorageEntry : CustomPage
    {
        private Guid id;

        /// <summary>
        /// Page initialization, bind events that are not handled in the .designer.cs
        /// </summary>
        /// <param name="e"></param>
        protected override void OnInit(EventArgs e)
        {
            // Guid.Empty means a new entry is being created. Any valid id puts the form into edit
            // mode.
            id = Request.QueryGuid("id") ?? Guid.Empty;
            SaveButton.Click += new EventHandler(SaveButtonOnClick);

            Title = GlobalStrings.ExtensionBlacklist + " " + GlobalStrings.Entry;
            base.OnInit(e);
        }

        /// <summary>
        /// Redirects the calling window to the specified page. Page is added as a startup script.
        /// </summary>
        private void RedirectToParent()
        {
            ScriptManager.RegisterStartupScript(this, GetType(), "closepopup", "ClosePopup();", true);
        }

        #region Events
        /// <summary>
        /// Save button click
        /// </summary>
        /// <param name="sender">the object that fired the event</param>
        /// <param name="eventArgs">the event arguments</param>
        private void SaveButtonOnClick(object sender, EventArgs eventArgs)
        {
            if (!ValidateSettings())
                return;

            GlobalMailSettingsData curSettings = RemoteWrapper.GetGlobalMailSettings(Global.CurrentUser);

            if (id != Guid.Empty)   // Editing
            {
                FileRestrictionInfo fri = curSettings.FileStorageSettings.FileRestriction.BlackList.FirstOrDefault(bl => bl.ID == id);

                // The entry may have been deleted since the popup opened; in that case the save is
                // refused.
                if (fri == null)
                {
                    ResultFailure = GlobalStrings.FailedToSaveSettings;
                    return;
                }

                // Surrounding spaces and leading dots are removed, so ".exe" and "exe" are stored
                // the same way. Duplicate extensions are not checked for.
                fri.Extension = ExtensionSetting.Text.Trim().TrimStart('.');
                fri.Description = DescriptionSetting.Text;
            }
            else                    // New
            {
                // The new entry's ID is not set on this page.
                FileRestrictionInfo fri = new FileRestrictionInfo() { Extension = ExtensionSetting.Text.Trim().TrimStart('.'), Description = DescriptionSetting.Text };
                curSettings.FileStorageSettings.FileRestriction.BlackList.Add(fri);
            }

            RemoteWrapper.SetGlobalMailSettings(Global.CurrentAdmin, curSettings);
            // The same "added" log message is written for edits as well as for new entries.
            HelperClasses.Logs.AdministrativeLog.Instance.Log(string.Format("File storage blacklist option added by '{0}'", Global.CurrentAdmin), EvbeDex.Common.Logging.LogLevels.Warning);

            RedirectToParent();
        }

        /// <summary>
        /// Handler for the page load event
        /// <param name="sender">the object that raised this event</param>
        /// <param name="e">the event arguments</param>
        /// </summary>
        protected void Page_Load(object sender, EventArgs e)
        {
            if (!IsPostBack)
                BindForm();
        }
        #endregion

        /// <summary>
        /// Method which handles initial form data binding.
        /// </summary>
        private void BindForm()
        {
            if (id != Guid.Empty)
            {
                FileRestrictionInfo fri = RemoteWrapper.GetGlobalMailSettings(Global.CurrentUser).FileStorageSettings.FileRestriction.BlackList.FirstOrDefault(bl => bl.ID == id);

                if (fri == null)
                {
                    ResultFailure = GlobalStrings.FailedToLoad;
                    return;
                }

                ExtensionSetting.Text = fri.Extension;
                DescriptionSetting.Text = fri.Description;
            }
        }
    }
}
