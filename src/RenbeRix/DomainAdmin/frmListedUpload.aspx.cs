/*
 * Imports a CSV file of email addresses into a mailing list's poster blacklist or whitelist. The
 * upload handler checks that a file is present, has a .csv extension and is within 5 MB, and
 * requires a header row with an EmailAddress column. Each following row then becomes an entry for
 * the list type named in the query string. The entries go to the server in one import call, and
 * the popup closes only when no check or import has failed.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Web.UI;
using RenbeRix.HelperClasses.Users;
using RenbeRix.UserControls;
using ZallaLio.Config.MailingLists;
using EvbeDex.Common;
using EvbeDex.Common.IO;
using EvbeDex.Common.IO.Csv;
using EvbeDex.Web;
using EvbeDex.Web.Controls;
using EvbeDex.Web.WebControls;

///<summary>
///RenbeRix Page
///</summary>
namespace RenbeRix.DomainAdmin
{
    ///<summary>
    ///frmListedUpload class.
    ///</summary>
    public class frmListedUpload : RenbeRix.HelperClasses.CustomPage
    {
        protected EvbeDex.Web.Controls.ButtonBarIcon CancelButton;
        protected EvbeDex.Web.Controls.ButtonBarIcon UploadButton;
        protected RenbeRix.UserControls.FileUploader FileUploader;

        private int PassedListId { get; set; }
        private string PassedListType { get; set; }

        protected override void OnInit(EventArgs e)
        {
            PassedListId = Request.QueryInt("listid");
            // A missing listtype becomes empty and matches neither list type: rows are still read,
            // nothing is imported, and the popup still closes.
            PassedListType = Request.QueryString["listtype"] ?? string.Empty;

            base.OnInit(e);

            UploadButton.Click += UploadButtonOnClick;
        }

        protected void Page_Load(object sender, EventArgs e)
        {
            Title = HelperClasses.GlobalStrings.UploadList;
            // 5 * 1024 * 1024 is 5,242,880 bytes; the upload handler checks the file size against
            // this same limit.
            FileUploader.MaxFileSizeInBytes = (int)(5 * 1024 * 1024);
            FileUploader.MaxFileSizeLabelUnit = EvbeDex.Common.SmartBytesDisplay.ByteUnit.MBytes;
        }

        private void UploadButtonOnClick(object sender, EventArgs args)
        {
            if (FileUploader.Filename == string.Empty)
            {
                ResultFailure = HelperClasses.Strings.DomainAdmin.frmListedUpload.FileIsRequired;
                return;
            }

            // Only the extension of the file name is checked here; the content is judged by the
            // header test below.
            if (!Path.GetExtension(FileUploader.Filename).EqualsInvariant(".csv"))
            {
                ResultFailure = HelperClasses.Strings.DomainAdmin.frmListedUpload.InvalidFileType;
                return;
            }

            if (FileUploader.FileSize > FileUploader.MaxFileSizeInBytes)
            {
                ResultFailure = HelperClasses.GlobalStrings.FileTooLarge;
                return;
            }

            var csv = new CSVReader(FileUploader.Stream);
            // The first line is the header row; an empty file yields null and is rejected.
            var values = csv.GetCSVLine();
            if (values == null)
            {
                ResultFailure = HelperClasses.Strings.DomainAdmin.frmListedUpload.UnableToImportInvalidFile;
                return;
            }

            var headerList = new List<string>(values);

            // Header names are compared with spaces removed, so both "Email Address" and
            // "EmailAddress" are accepted as the address column.
            if (!headerList.Any(f => f.Replace(" ", "").EqualsInvariant("emailaddress")))
            {
                ResultFailure = HelperClasses.Strings.DomainAdmin.frmListedUpload.UnableToImportInvalidFile;
                return;
            }

            var whitelist = new List<PosterWhitelistEntry>();
            var blacklist = new List<PosterBlacklistEntry>();

            while (values != null)
            {
                values = csv.GetCSVLine();
                if (values == null) break;
                // Every data row must have exactly as many fields as the header. A single
                // mismatched row rejects the whole file, and nothing is imported.
                if (values.Length != headerList.Count)
                {
                    ResultFailure = HelperClasses.Strings.DomainAdmin.frmListedUpload.UnableToImportInvalidFile;
                    return;
                }

                var address = string.Empty;
                // If several header columns match, the loop keeps overwriting address, so the last
                // matching column wins.
                for (int i = 0; i < headerList.Count; i++)
                {
                    if (headerList[i].Replace(" ", "").EqualsInvariant("emailaddress"))
                        address = values[i];
                }

                if (PassedListType == "blacklist")
                    blacklist.Add(new PosterBlacklistEntry { EmailAddress = address, MailingListID = PassedListId });
                else if (PassedListType == "whitelist")
                    whitelist.Add(new PosterWhitelistEntry { EmailAddress = address, MailingListID = PassedListId });
            }

            // Any exception from the import shows the invalid-file message and leaves the popup
            // open.
            try
            {
                if (PassedListType == "blacklist")
                {
                    HelperClasses.RemoteWrapper.ImportMailListBlacklist(Global.CurrentUser, blacklist, false);
                }
                else if (PassedListType == "whitelist")
                {
                    HelperClasses.RemoteWrapper.ImportMailListWhitelist(Global.CurrentUser, whitelist, false);   
                }
            }
            catch (Exception)
            {
                ResultFailure = HelperClasses.Strings.DomainAdmin.frmListedUpload.UnableToImportInvalidFile;
                return;
            }

            ScriptManager.RegisterStartupScript(this, GetType(), "closepopup", "ClosePopup();", true);

        }
    }
}
