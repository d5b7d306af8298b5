/*
 * Edits the description of a calendar lookup entry chosen by the "guid" query value and shows the
 * RSS reminders link for it. With from=DS the page runs as a popup. PreInit swaps in the popup
 * master page, the popup save button replaces the normal one, and Redirect closes the popup by
 * script instead of returning to the sync list.
 */
using System;
using System.Web.UI;
using RenbeRix.HelperClasses;
using g = RenbeRix.HelperClasses.GlobalStrings;

namespace RenbeRix.Main
{
    public class frmStsSync : CustomPage
    {
        private string _listGuid = "";
        private ZallaLio.Config.Calendaring.CalendarLookupData _lookupData = null;

        protected EvbeDex.Web.Controls.ButtonBarIcon btnSave;
        protected EvbeDex.Web.Controls.ButtonBarIcon btnCancel;
        protected EvbeDex.Web.Controls.ButtonBarIcon btnSavePopup;
        protected EvbeDex.HyperControls.SettingsContainer SettingsContainer1;
        protected EvbeDex.HyperControls.TextSetting txtDescription;
        protected EvbeDex.HyperControls.TextSetting lblRemindersRssLink;

        /// <summary>
        /// Reads the guid on first use. A missing value becomes an empty string, and an empty value
        /// is read again on each access.
        /// </summary>
        private string ListGuid
        {
            get
            {
                if (_listGuid.HasValue() == false)
                    _listGuid = Request.QueryString["guid"] ?? "";

                return _listGuid;
            }
        }

        /// <summary>
        /// Loads the lookup data on first use and caches it for the request. A null result is
        /// fetched again on later accesses.
        /// </summary>
        private ZallaLio.Config.Calendaring.CalendarLookupData LookupData
        {
            get
            {
                if (_lookupData == null)
                    _lookupData = RemoteWrapper.GetCalendarLookupData(ListGuid);
                return _lookupData;
            }
        }

        protected override void OnInit(EventArgs e)
        {
            btnCancel.Click += new EventHandler(btnCancel_Click);
            btnSave.Click += new EventHandler(btnSave_Click);
            btnSavePopup.Click += new EventHandler(btnSave_Click);
            Load += new EventHandler(Page_Load);

            base.OnInit(e);
        }

        private void btnCancel_Click(object sender, EventArgs e)
        {
            Redirect();
        }


        /// <summary>
        /// The master page can only be changed during PreInit, so popup mode is chosen here.
        /// </summary>
        protected override void OnPreInit(EventArgs e)
        {
            base.OnPreInit(e);

            if (Request.QueryString["from"] == "DS")
            {
                MasterPageFile = EvbeDex.Web.WebPath.VirtualAppPath + "/MasterPages/" + Theme + "/InnerPopup.master";
            }
        }

        protected void Page_Load(object sender, EventArgs e)
        {
            Title = g.Synchronization;

            if (Request.QueryString["from"] == "DS")
            {
                btnSave.Visible = false;
                btnSavePopup.Visible = true;
            }

            // On first load an unknown guid sends the user away instead of showing an empty form.
            if (IsPostBack == false)
            {
                if (LookupData == null)
                {
                    Redirect();
                    return;
                }

                txtDescription.Text = LookupData.Description;
                lblRemindersRssLink.Text = String.Format("{0}Main/Calendar/frmEventRemindersRSS.aspx?guid={1}",
                    EvbeDex.Web.WebPath.HttpAbsoluteRootPath, ListGuid);
            }
        }

        /// <summary>
        /// Saves the trimmed description only when the entry exists; either way the page then
        /// leaves through Redirect.
        /// </summary>
        private void btnSave_Click(object sender, EventArgs e)
        {
            if (LookupData != null)
            {
                LookupData.Description = txtDescription.Text.Trim();
                RemoteWrapper.UpdateCalendarLookupData(LookupData);
            }
            Redirect();
        }

        private void Redirect()
        {
            if (Request.QueryString["from"] == "DS")
            {
                ScriptManager.RegisterStartupScript(this, GetType(), "Close", "ClosePopup();", true);
                return;
            }

            Response.Redirect("frmSyncMLList.aspx?tab=sts");
        }

    }
}
