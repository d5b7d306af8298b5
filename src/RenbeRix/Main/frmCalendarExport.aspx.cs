/*
 * Sends calendar data collected earlier in session state to the browser as an .ics download when
 * the page loads. Data is stored under "CalendarsSection" plus the SessionKey query value.
 * GetMetaData both reads and lazily creates that entry, so other code can append to the same
 * StringBuilder before this page exports it.
 */
using ZallaLio.Common.Config;
using EvbeDex.Common.Utilities;
using RenbeRix.HelperClasses;
using RenbeRix.HelperClasses.Files;
using RenbeRix.HelperClasses.Misc;
using System;
using System.Text;
using System.Web;
using Utility = RenbeRix.HelperClasses.Misc.Utility;
using BrowserDownload = RenbeRix.HelperClasses.Files.BrowserDownload;

namespace RenbeRix.Main
{
    public class frmCalendarExport : CustomPage
    {

        #region Methods

        #region Public

        /// <summary>
        /// Handles the Load event of the Page control.
        /// </summary>
        protected void Page_Load(object sender, EventArgs e)
        {
            Export();
        }

        public static CalendarExportMetaData GetMetaData(string sessionKey)
        {
            // A null sessionKey concatenates to the bare prefix, so those callers all share one
            // entry.
            CalendarExportMetaData metaData = HttpContext.Current.Session["CalendarsSection" + sessionKey] as CalendarExportMetaData;
            if (metaData == null)
            {
                // The new empty builder is stored at once, so later calls with the same key append
                // to this instance.
                metaData = new CalendarExportMetaData() { sb = new StringBuilder() };
                HttpContext.Current.Session["CalendarsSection" + sessionKey] = metaData;
            }
            return metaData;
        }

        #endregion

        #region Private

        /// <summary>
        /// Exports the selected items based on the query string.
        /// </summary>
        private void Export()
        {
            try
            {
                CalendarExportMetaData metaData = GetMetaData(Request.QueryString["SessionKey"]);
                BrowserDownload browserDownload = new BrowserDownload(Context);
                // An entry that was never filled still downloads, with an empty builder.
                browserDownload.BrowserSaveAsIcs(null, metaData.sb);
            }
            catch (Exception ex)
            {
                // Failures are logged and not rethrown, so the page ends without a download.
                Utility.LogError(ex, "Could not export selected calendar events to the browser.");
            }

        }

        #endregion

        #endregion

        #region CalendarExportMetaData

        /// <summary>
        /// Marked serializable so it can be held in session state that serializes its values.
        /// </summary>
        [Serializable]
        public class CalendarExportMetaData
        {
            public StringBuilder sb;
        }

        #endregion
    }
}
