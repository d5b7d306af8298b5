/*
 * Saves the current advanced search under a name that the user enters in a popup. The search state
 * comes from the "GlobalAdvancedSearchMetaData" session entry, which must be stored before Save is
 * clicked; without it the save fails with the generic error. Each save builds a new AdvancedSearch
 * with a fresh GUID id and copies the section, text query and criteria into it. The search is
 * stored for the current user through RemoteWrapper, and a startup script then closes the popup.
 */
using System;
using System.Collections.Generic;
using EvbeDex.HyperControls;
using EvbeDex.Web.Controls;
using RenbeRix.HelperClasses;
using RenbeRix.HelperClasses.AdvancedSearch;
using ZallaLio.Config.Searching;

namespace RenbeRix.UserControls.Popups
{
    public class frmSaveAdvancedSearch : CustomPage
    {
        protected ButtonBarIcon CancelButton;
        protected ButtonBarIcon SaveButton;
        protected SettingsContainer SettingsContainer;
        protected TextSetting NameSetting;

        /// <summary>
        /// Read from Session on every access; the cast throws if something of another type is
        /// stored under this key.
        /// </summary>
        private AdvancedSearchMetaData CurrentSearchMetaData { get { return (AdvancedSearchMetaData)Session["GlobalAdvancedSearchMetaData"]; } }

        protected override void OnInit(EventArgs e)
        {
            base.OnInit(e);

            SaveButton.Click += SaveButtonOnClick;

            Title = GlobalStrings.Save;
        }

        private void SaveButtonOnClick(object sender, EventArgs eventArgs)
        {
            if (!ValidateSettings())
                return;

            if (CurrentSearchMetaData == null)
            {
                ResultFailure = GlobalStrings.FailedToSaveSettings;
                return;
            }

            // The "n" format gives 32 hex digits without hyphens, and every save gets a new id.
            var search = new AdvancedSearch { DisplayName = NameSetting.Text, Id = Guid.NewGuid().ToString("n") };
            BuildSearchCriteriaMap(search);
            RemoteWrapper.SaveAdvancedSearch(Global.CurrentUser, Global.CurrentUser.domain, Global.CurrentUser.userName, search);
            // The close script is registered only after the save call returns; if the save throws,
            // the popup stays open.
            ClientScript.RegisterStartupScript(GetType(), "close", "ClosePopup();", true);
        }

        private void BuildSearchCriteriaMap(AdvancedSearch search)
        {
            search.Section = CurrentSearchMetaData.CurrentSection;
            search.SearchQuery = CurrentSearchMetaData.TextSearchQuery;
            // Clearing first leaves the map holding only the session's criteria; setting by
            // indexer overwrites rather than throws if a key repeats.
            search.SearchCriteriaMap.Clear();

            foreach (KeyValuePair<string, string> keyValuePair in CurrentSearchMetaData.SearchCriteriaValues)
            {
                search.SearchCriteriaMap[keyValuePair.Key] = keyValuePair.Value;
            }
        }
    }
}
