/*
 * Imports contacts from an uploaded file into an address book the user chooses. On the first
 * request the dropdown is filled with the user's own contacts and, when enterprise licensing and
 * the domain's shared-contacts setting allow it, with full-access address book shares. On Next,
 * access is verified and the chosen address book is put in session. The file is then parsed by its
 * extension: .vcf, .csv, or a .zip holding either. The parsed contacts are stored in session. CSV
 * data goes to the field-mapping page; vCard-only data is imported at once and its conflicts go to
 * the conflict page. Each failure sets ResultFailure and returns without redirecting.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Web.UI;
using ZallaLio.RemoteInterface.DataClasses;
using ZallaLio.RemoteInterface.Sharing;
using EvbeDex.Web;
using EvbeDex.Web.WebControls;
using RenbeRix;
using RenbeRix.HelperClasses;
using RenbeRix.HelperClasses.Contacts;
using RenbeRix.HelperClasses.Files;
using RenbeRix.HelperClasses.Misc;
using static RenbeRix.HelperClasses.Strings.Main;
using RenbeRix.HelperClasses.Users;
using RenbeRix.UserControls;
using EvbeDex.Standards.Contacts;
using UploadStrings = RenbeRix.HelperClasses.Strings.Main.frmUploadContacts;

namespace RenbeRix.Main
{
    public class frmUploadContacts : CustomPage
    {
        #region Fields

        /// <summary>
        /// Filled as out arguments by VerifyAccess in btnOK_Click.
        /// </summary>
        private ShareAccess _access;
        private bool _shared;

        #endregion

        #region Controls

        protected EvbeDex.Web.WebControls.MenuBar menuUpload;
        protected EvbeDex.Web.WebControls.MenuItem btnNext;
        protected EvbeDex.HyperControls.DropDownSetting ContactListDropDown;
        protected RenbeRix.UserControls.FileUploader Uploader;

        #endregion

        #region Events

        protected override void OnInit(EventArgs e)
        {
            Load += Page_Load;
            // The Next menu item drives the whole import through btnOK_Click.
            btnNext.Click += btnOK_Click;
            base.OnInit(e);
        }

        private void Page_Load(object sender, EventArgs e)
        {
            // A "reload" query value makes the page close its popup and ask the parent frame to
            // reload its section, if the parent defines UpdateSection.
            if (Request.QueryString["reload"] != null)
                ScriptManager.RegisterStartupScript(this, GetType(), "reloadleftbar", "ClosePopup(); if (parent.UpdateSection) parent.UpdateSection('reload');", true);

            (Page.Master as global::EvbeDex.MasterPages.V5.Inner).ForceHideHeaderPanel = true;
            Title = GlobalStrings.ImportVcards;

            // 5 * 1024 * 1024 = 5,242,880 bytes, shown to the user in megabytes.
            Uploader.MaxFileSizeInBytes = 5 * 1024 * 1024;
            Uploader.MaxFileSizeLabelUnit = EvbeDex.Common.SmartBytesDisplay.ByteUnit.MBytes;

            // The list is filled only on the first request and not again on postbacks.
            if (IsPostBack == false)
            {
                PopulateDropDown();
            }
        }

        private void PopulateDropDown()
        {
            // The value is a user name; btnOK_Click passes the selected value to
            // GetUserAddressBook to find the target book.
            ContactListDropDown.Items.Add(GlobalStrings.MyContacts, Global.CurrentUser.UserName);

            // Without enterprise functionality or domain-level shared contacts, only the user's
            // own book is offered.
            if (!LicensingHelper.Details.HasEnterpriseFunctionality || !UserCache.GetDomainSettings(Global.CurrentUser, Global.CurrentUser.Domain).SharedContacts)
            {
                return;   
            }

            // Only contact shares with full access, which can take the imported contacts, are
            // listed, with the owner's user name as the value.
            foreach (var connector in UserCache.GetUsersShareConnectors(Global.CurrentUser).Where(p => p.ShareType == SharingItem.AddressBook && p.Access == ShareAccess.Full))
            {
                ContactListDropDown.Items.Add(connector.FriendlyName, connector.OwnerUsername);
            }
        }
        #endregion

        #region private void btnOK_Click(object sender, EventArgs e)
        private void btnOK_Click(object sender, EventArgs e)
        {
            try
            {
                // When access is refused, the exception's message becomes the error shown and
                // nothing is imported.
                WebHelper.Current.VerifyAccess(SharingItem.AddressBook, String.Empty, out _shared, out _access);
            }
            catch (Exception ex)
            {
                ResultFailure = ex.Message;
                return;
            }

            // The target book is stored in session before the file is checked, so the later
            // mapping or conflict pages can read it.
            SessionData.AddressBook = WebHelper.Current.GetUserAddressBook(ContactListDropDown.SelectedValue);

            // A missing upload and a zero-byte upload are both rejected with the same generic
            // error.
            if (Uploader.FilePosted == false || Uploader.FileSize == 0)
            {
                ResultFailure = UploadStrings.GenericUploadError;
                return;
            }

            ContactData[] contacts = null;
            // Lower-casing lets "Contacts.VCF" match ".vcf". A name with no extension yields an
            // empty string and falls to the unsupported-file case.
            String extension = Path.GetExtension(Uploader.Filename).ToLowerInvariant();
            bool mappingRequired = false;

            switch (extension)
            {
                case ".vcf":
                    // The vcf and zip helpers set ResultFailure themselves, so a false result only
                    // needs a return here.
                    if (!ImportVcfFile(out contacts))
                    {
                        return;
                    }
                    break;
                case ".zip":
                    if (!ImportZipFile(ref contacts, ref mappingRequired))
                    {
                        return;
                    }
                    break;
                case ".csv":
                    // CSV parsing has no failure flag, so a null or empty result is caught by the
                    // check below.
                    contacts = ImportCsvFile(out mappingRequired);
                    break;
                default:
                    ResultFailure = UploadStrings.UnsupportedFileError;
                    return;
            }

            // For example, a CSV with a header row only yields no contacts and ends here, with the
            // client file path appended after a line break.
            if (contacts == null || contacts.Length == 0)
            {
                ResultFailure = UploadStrings.NoValidContactsFoundError + "<br/>" + Uploader.ClientFilePath;
                return;
            }

            SessionData.UploadedContacts = contacts;

            String nextPage;

            // On the mapping path the parsed contacts stay in session for the mapping page. On the
            // direct path they are imported now and cleared, and only the conflicts are kept.
            if (mappingRequired)
            {
                nextPage = "frmContactMapping.aspx";
            }
            else
            {
                ImportContactFilter.ImportContacts(SessionData.AddressBook, SessionData.UploadedContacts, out ImportContactConflict[] conflicts);
                SessionData.Conflicts = conflicts;
                SessionData.UploadedContacts = null;
                nextPage = "frmContactConflict.aspx";
            }

            nextPage = WebHelper.Current.AddSharingQuery(nextPage);
            Response.Redirect(nextPage);
        }
        #endregion

        #region private ContactData[] ImportCsvFile(out bool mappingRequired)
        private ContactData[] ImportCsvFile(out bool mappingRequired)
        {
            mappingRequired = true;
            // CSV columns always need mapping. The bytes are decoded with the text encoding from
            // the user's mail settings.
            return ContactData.FromCSV(Encoding.GetEncoding(UserCache.GetUsersMailSettings(Global.CurrentUser, Global.CurrentUser.EmailAddress).TextEncoding).GetString(Uploader.Content), true);
        }
        #endregion

        #region private bool ImportZipFile(ref ContactData[] contacts, ref bool mappingRequired)
        /// <summary>
        /// Collects contacts from every .vcf and .csv entry in the archive and ignores other
        /// entries. mappingRequired is set true only when at least one .csv entry is decoded. On
        /// any failure ResultFailure is set, contacts is null and the result is false.
        /// </summary>
        private bool ImportZipFile(ref ContactData[] contacts, ref bool mappingRequired)
        {
            try
            {
                HelperClasses.Files.Unzipper unzipper = new HelperClasses.Files.Unzipper();
                unzipper.Unzip(Uploader.Stream, true);
                // The whole archive is unpacked from the upload stream first, so the stream can be
                // closed before the entries are processed.
                Uploader.CloseStream();

                List<ContactData> data = new List<ContactData>();
                List<String> csvData = new List<String>();
                Encoding textEncoding = Encoding.GetEncoding(UserCache.GetUsersMailSettings(Global.CurrentUser, Global.CurrentUser.EmailAddress).TextEncoding);
                foreach (HelperClasses.Files.UnzippedFile file in unzipper.Files)
                {
                    // This inner try covers one entry: an entry that fails to decode or parse is
                    // skipped and the rest are still read.
                    try
                    {
                        if (Path.GetExtension(file.Name).EqualsInvariant(".vcf"))
                        {
                            data.AddRange(ExtractContactData(textEncoding.GetString(file.Content)));
                        }
                        else if (Path.GetExtension(file.Name).EqualsInvariant(".csv"))
                        {
                            csvData.Add(textEncoding.GetString(file.Content));
                            mappingRequired = true;
                        }
                    }
                    catch
                    {
                        // Ignore and continue
                    }
                }

                // The empty exception only jumps to the outer catch, so an archive with no usable
                // entry reports the zip import error.
                if (data.Count == 0 && csvData.Count == 0)
                {
                    throw new Exception();
                }

                // vCard contacts come first, then CSV contacts in archive order. For example,
                // a.vcf with 2 cards and b.csv with 3 rows give 5 contacts. Parsing here is
                // outside the inner try, so a CSV that throws fails the whole archive.
                var finalData = new List<ContactData>(data);
                foreach (var csv in csvData)
                {
                    finalData.AddRange(ContactData.FromCSV(csv, true));
                }

                contacts = finalData.ToArray();
            }
            catch
            {
                ResultFailure = UploadStrings.VcfZipImportError;
                contacts = null;
                return false;
            }

            return true;
        }
        #endregion

        #region private bool ImportVcfFile(out ContactData[] contacts)
        /// <summary>
        /// Returns false with the vcf import error when decoding or parsing throws, or when no
        /// contact is found.
        /// </summary>
        private bool ImportVcfFile(out ContactData[] contacts)
        {
            try
            {
                Encoding textEncoding = Encoding.GetEncoding(UserCache.GetUsersMailSettings(Global.CurrentUser, Global.CurrentUser.EmailAddress).TextEncoding);

                contacts = ExtractContactData(textEncoding.GetString(Uploader.Content)).ToArray();

                if (contacts.Length == 0)
                {
                    // A file with no usable card gets the same error as a parse failure, through
                    // the catch below.
                    throw new Exception();
                }
            }
            catch
            {
                ResultFailure = UploadStrings.VcfImportError;
                contacts = null;
                return false;
            }

            return true;
        }
        #endregion

        /// <summary>
        /// Splits the text on the case-sensitive marker "END:VCARD", which drops the marker from
        /// each piece. RemoveEmptyEntries drops only zero-length pieces. So
        /// "A…END:VCARD\r\nB…END:VCARD\r\n" gives two card pieces plus a trailing "\r\n", and every
        /// piece is parsed. Contacts equal to ContactData.Empty are left out.
        /// </summary>
        private IEnumerable<ContactData> ExtractContactData(String raw)
        {
            var splitCards = raw.Split(new[] {"END:VCARD"}, StringSplitOptions.RemoveEmptyEntries);
            List<ContactData> data = new List<ContactData>();
            foreach (var card in splitCards)
            {
                var contact = ContactData.FromVCard(VCard.Parse(card));
                if (contact != ContactData.Empty)
                {
                    data.Add(contact);
                }
            }

            return data;
        }
    }
}
