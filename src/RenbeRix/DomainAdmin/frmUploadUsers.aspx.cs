/*
 * Accepts an uploaded CSV file, or a zip archive of CSV files, holding user records, and parses
 * them into UserData objects. The records are handed to frmUserMapping.aspx through
 * UserSessionData.UploadedUsers. Page_Load sets the upload limits, and btnOK_Click validates,
 * decodes and parses the file before it redirects. A rejected upload leaves the user on this page
 * with ResultFailure set.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Web.UI;
using ZallaLio.RemoteInterface.DataClasses;
using EvbeDex.MasterPages.V5;
using EvbeDex.Web.WebControls;
using RenbeRix.HelperClasses;
using RenbeRix.HelperClasses.Files;
using RenbeRix.HelperClasses.Users;
using RenbeRix.UserControls;

namespace RenbeRix.DomainAdmin
{
    public class frmUploadUsers : CustomPage
    {
        #region Web Controls
        protected MenuBar menuUpload;
        protected MenuItem btnNext;
        protected FileUploader Uploader;
        #endregion

        #region Event Handlers

        protected override void OnInit(EventArgs e)
        {
            Load += Page_Load;
            btnNext.Click += btnOK_Click;
            base.OnInit(e);
        }

        #endregion

        #region Page Events

        /// <summary>
        ///     Page load events
        /// </summary>
        protected void Page_Load(object sender, EventArgs e)
        {
            (Master as Inner).ForceHideHeaderPanel = true;
            Title = GlobalStrings.ImportItems;
            // 5242880 bytes is 5 × 1024 × 1024, so with the unit set below the limit shows as 5
            // MB.
            Uploader.MaxFileSizeInBytes = 5242880;
            Uploader.MaxFileSizeLabelUnit = EvbeDex.Common.SmartBytesDisplay.ByteUnit.MBytes;
        }

        #endregion

        #region Processing

        /// <summary>
        ///     Handles the OK click
        /// </summary>
        private void btnOK_Click(object sender, EventArgs e)
        {
            // A missing file and an empty file get the same generic upload error.
            if (!Uploader.FilePosted || Uploader.FileSize == 0)
            {
                ResultFailure = GlobalStrings.ErrorUploadingOneOrMoreFiles;
                return;
            }

            // Lowercasing lets ".ZIP" or ".Csv" reach the same cases; any other extension, or
            // none, falls to default.
            var extension = System.IO.Path.GetExtension(Uploader.Filename).ToLowerInvariant();
            List<UserData> users;
            switch (extension)
            {
                case ".zip":
                    try
                    {
                        HelperClasses.Files.Unzipper uz = new HelperClasses.Files.Unzipper();
                        uz.Unzip(Uploader.Stream, true);
                        Uploader.CloseStream();
                        var files = new List<string>();
                        foreach (HelperClasses.Files.UnzippedFile f in uz.Files)
                        {
                            // Entries other than .csv are skipped, and each kept entry is decoded
                            // with the text encoding from the current user's mail settings.
                            if (!System.IO.Path.GetExtension(f.Name).EqualsInvariant(".csv")) continue;
                            files.Add(
                                Encoding.GetEncoding(
                                    UserCache.GetUsersMailSettings(Global.CurrentUser, Global.CurrentUser.EmailAddress).
                                        TextEncoding).GetString(f.Content));
                        }
                        // An archive with no .csv entry is turned into an exception, so it ends in
                        // the same catch and message as an unreadable archive.
                        if (files.Count == 0) throw new Exception();
                        var lData = new List<UserData>();
                        foreach (var f in files.ToArray())
                        {
                            lData.AddRange(UserData.FromCSV(f, true));
                        }
                        users = lData;
                    }
                    catch
                    {
                        ResultFailure = GlobalStrings.ErrorUploadingOneOrMoreFiles;
                        return;
                    }
                    break;
                // This branch has no try/catch, so a decoding or parsing exception here is not
                // turned into ResultFailure.
                case ".csv":
                    users =
                        new List<UserData>(
                            UserData.FromCSV(
                                Encoding.GetEncoding(
                                    UserCache.GetUsersMailSettings(Global.CurrentUser, Global.CurrentUser.EmailAddress).
                                        TextEncoding).GetString(Uploader.Content), true));
                    break;
                default:
                    ResultFailure = GlobalStrings.ErrorUploadingOneOrMoreFiles;
                    return;
            }

            // A file that parses to zero rows gets ValidationError rather than the upload error.
            if (users.Count == 0)
            {
                ResultFailure = GlobalStrings.ValidationError;
                return;
            }

            UserSessionData.UploadedUsers = users.ToArray();
            // The array is stored in session before the redirect, and passing true ends the
            // current response.
            Response.Redirect("frmUserMapping.aspx", true);
        }

        #endregion
    }
}
