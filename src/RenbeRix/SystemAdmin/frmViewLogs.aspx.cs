/*
 * Lets an administrator pick a log type and date range, then either search the logs as text or
 * download the log files. Page_Load fills the type list on first load. btnSearch_Click and
 * btnDownload_Click both widen the end date to cover that whole day, then use IsWebType to choose
 * between a local helper and RemoteWrapper. Search results go into the results box, with distinct
 * messages for a missing file, an empty result and a capped result. A download streams the file
 * straight into the HTTP response and ends the request.
 */
namespace RenbeRix.SystemAdmin
{
    using RenbeRix.HelperClasses;
    using RenbeRix.HelperClasses.Misc;
    using ZallaLio.RemoteInterface;
    using ZallaLio.RemoteInterface.FileStorage;
    using RenbeRix.HelperClasses.FileStorage;
    using EvbeDex.HyperControls;
    using EvbeDex.Web.WebControls;
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Web;
    using System.Web.UI;
    using System.Web.UI.WebControls;

    public class frmViewLogs : CustomPage
    {
        protected MenuBar menuViewLogs;
        protected EvbeDex.Web.WebControls.MenuItem btnSearch;
        protected EvbeDex.Web.WebControls.MenuItem btnDownload;
        protected UpdatePanel UpdatePanel1;
        protected SettingsContainer tblSelect;
        protected DateSetting ViewLogsDateRange;
        protected DropDownSetting ddType;
        protected TextCheckBoxSetting txtSearchString;
        protected SettingsContainer tblResults;
        protected MultiLineTextSetting txtResults;

        protected override void OnInit(EventArgs e)
        {
            this.btnDownload.Click += new EventHandler(this.btnDownload_Click);
            this.btnSearch.Click += new EventHandler(this.btnSearch_Click);
            base.OnInit(e);
        }

        /// <summary>
        /// Types this web application logs itself; they are read through
        /// HelperClasses.Misc.Utility, and every other type is fetched through RemoteWrapper.
        /// </summary>
        private bool IsWebType(string type)
        {
            return ((type == "ewslog") || ((type == "administrative") || ((type == "errorlog") || (type == "sharePoint"))));
        }

        protected void Page_Load(object sender, EventArgs e)
        {
            base.Title = Strings.MENU.ViewLogs;
            if (!base.IsPostBack)
            {
                // Start and end both default to today, giving a one-day range.
                this.ViewLogsDateRange.EndDate = new DateTime?(DateTime.Today);
                this.ViewLogsDateRange.StartDate = new DateTime?(DateTime.Today);
                Dictionary<string, string> source = new Dictionary<string, string> {
                    { 
                        "delivery",
                        GlobalStrings.Delivery
                    },
                    { 
                        "smtpLog",
                        GlobalStrings.SMTP
                    },
                    { 
                        "xmppLog",
                        GlobalStrings.XMPP
                    },
                    { 
                        "imapLog",
                        GlobalStrings.IMAP
                    },
                    { 
                        "popLog",
                        GlobalStrings.POP
                    },
                    { 
                        "popRetrieval",
                        GlobalStrings.POPRetrieval
                    },
                    { 
                        "imapRetrieval",
                        GlobalStrings.IMAPRetrieval
                    },
                    { 
                        "activation",
                        GlobalStrings.Licensing
                    },
                    { 
                        "event",
                        GlobalStrings.Events
                    },
                    { 
                        "indexing",
                        GlobalStrings.Indexing
                    },
                    { 
                        "reports",
                        GlobalStrings.Reports
                    },
                    { 
                        "syncml",
                        GlobalStrings.SyncML
                    },
                    { 
                        "webdav",
                        GlobalStrings.WebDAV
                    },
                    { 
                        "administrative",
                        GlobalStrings.Administrative
                    },
                    { 
                        "errorlog",
                        GlobalStrings.Error
                    },
                    { 
                        "ewslog",
                        GlobalStrings.EWS
                    },
                    { 
                        "mailboxImport",
                        GlobalStrings.MailboxImporting
                    },
                    { 
                        "maintenance",
                        GlobalStrings.Maintenance
                    },
                    { 
                        "autocleanfolders",
                        GlobalStrings.AutoCleanFolders
                    },
                    { 
                        "calendars",
                        GlobalStrings.Calendars
                    },
                    { 
                        "sharePoint",
                        GlobalStrings.SharePoint
                    },
                    { 
                        "mailinglists",
                        GlobalStrings.MailingLists
                    }
                };
                // ActiveSync and LDAP logs are offered only when the license enables those
                // features.
                if (LicensingHelper.Details.IsActiveSyncEnabled)
                {
                    source["activeSync"] = GlobalStrings.ActiveSync;
                }
                if (LicensingHelper.Details.HasEnterpriseFunctionality)
                {
                    source["ldapLog"] = GlobalStrings.LDAP;
                }
                this.ddType.Items.Clear();
                // Items are ordered by display text, not key, so the list order follows the
                // localized names.
                foreach (KeyValuePair<string, string> pair in from p in source
                         orderby p.Value
                         select p)
                {
                    this.ddType.Items.Add(pair.Value, pair.Key);
                }
                // Preselects delivery, which is among the fixed entries and so is always present.
                this.ddType.SelectedValue = "delivery";
            }
        }

        private void btnDownload_Click(object sender, EventArgs e)
        {
            string selectedValue = this.ddType.SelectedValue;
            DateTime start = this.ViewLogsDateRange.StartDate.Value;
            // Moves the end date's midnight forward a day, then back a minute, so the range ends
            // at 23:59 of the chosen end day.
            DateTime end = this.ViewLogsDateRange.EndDate.Value.AddDays(1.0).AddMinutes(-1.0);
            FileSenderBasedOnStream fileSenderBasedOnStream = this.IsWebType(selectedValue) ? HelperClasses.Misc.Utility.GetLogFilesSender(start, end, selectedValue) : RemoteWrapper.GetLogFilesSender(Global.CurrentAdmin, start, end, selectedValue);
            // A null sender means no file matched; the results box is cleared and an error is
            // shown instead of a download.
            if (fileSenderBasedOnStream == null)
            {
                this.txtResults.Text = "";
                base.ResultFailure = Strings.SystemAdmin.frmViewLogs.NoFileFound;
            }
            else
            {
                string fileName = fileSenderBasedOnStream.FileName;
                // Output is unbuffered and headers are cleared so the file bytes go straight to
                // the client without page markup.
                base.Context.Response.BufferOutput = false;
                base.Context.Response.Clear();
                base.Context.Response.ClearContent();
                base.Context.Response.ClearHeaders();
                base.Context.Response.ContentType = "application/octet-stream";
                // The file name is wrapped in quotes so names with spaces stay whole in the
                // header.
                base.Context.Response.AddHeader("content-disposition", $"attachment; filename={"\"" + fileName + "\""}");
                // Reads the remote file in 0x10000 (65,536) byte blocks and copies it to the
                // response with the same buffer size.
                RemoteStream stream = new RemoteStream(fileSenderBasedOnStream, fileSenderBasedOnStream.TotalSize, 0x10000);
                stream.CopyTo(base.Context.Response.OutputStream, 0x10000);
                stream.Flush();
                stream.Close();
                base.Context.Response.Flush();
                // Ends the response so no page HTML follows the file; CompleteRequest then skips
                // the rest of the pipeline.
                base.Context.Response.End();
                base.Context.ApplicationInstance.CompleteRequest();
            }
        }

        private void btnSearch_Click(object sender, EventArgs e)
        {
            // Registers a script that resizes the log view on the client after this partial
            // postback.
            ScriptManager.RegisterClientScriptBlock(this, base.GetType(), "resize", "setLogViewHeight();", true);
            string selectedValue = this.ddType.SelectedValue;
            string query = this.txtSearchString.Text;
            bool related = this.txtSearchString.Checked;
            DateTime start = this.ViewLogsDateRange.StartDate.Value;
            // Uses the same end-of-day widening as the download.
            DateTime end = this.ViewLogsDateRange.EndDate.Value.AddDays(1.0).AddMinutes(-1.0);
            // The query is lowercased for both sources; the related-lines checkbox is passed only
            // to the remote search.
            string results = this.IsWebType(selectedValue) ? HelperClasses.Misc.Utility.SearchLogFiles(start, end, selectedValue, query.ToLowerInvariant()) : RemoteWrapper.SearchLogFiles(Global.CurrentAdmin, start, end, selectedValue, query.ToLowerInvariant(), related);
            // "filenotfound" is a sentinel string from the search call, so it must be checked
            // before treating the text as results.
            if (results == "filenotfound")
            {
                // A single space rather than an empty string is written to the box here and in the
                // no-results branch.
                this.txtResults.Text = " ";
                base.ResultFailure = Strings.SystemAdmin.frmViewLogs.NoFileFound;
            }
            else if (string.IsNullOrEmpty(results))
            {
                this.txtResults.Text = " ";
                base.ResultFailure = Strings.SystemAdmin.frmViewLogs.NoResults;
            }
            else
            {
                this.txtResults.Text = results;
                // The results table is shown only when there is text to display.
                this.tblResults.Visible = true;
                // A result of exactly 0x100000 (1,048,576) characters is read as truncated at the
                // 1 MB cap and flagged to the user, while the text is still shown.
                if (results.Length == 0x100000)
                {
                    base.ResultFailure = Strings.SystemAdmin.frmViewLogs.LimitedTo1MB;
                }
            }
        }
    }
}
