/*
 * Serves contact downloads from a page: Page_Load reads the "Export" query value and hands off to
 * one of four exporters. Each exporter loads the per-session ContactsMetaData named by the
 * "SessionKey" query value. It then collects contacts either from the domain address book, when
 * UseGAL is set, or from the address book of each enabled account. The two selected-contact
 * exporters keep only the ids in ExportCheckedRows, while the two "all" exporters take every
 * collected contact. vCards go out as one .vcf for a single selection or as a zip file written
 * under MailProcessingPath; CSV is built in a StringBuilder that starts with ContactCSVHeader's
 * row.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using EvbeDex.Standards.Contacts;
using ZallaLio.RemoteInterface.DataClasses;
using RenbeRix.HelperClasses;
using RenbeRix.HelperClasses.Contacts;
using RenbeRix.HelperClasses.Files;
using RenbeRix.HelperClasses.Misc;
using static RenbeRix.UserControls.PanelBarTemplates.ContactsView;
using Utility = RenbeRix.HelperClasses.Misc.Utility;
using BrowserDownload = RenbeRix.HelperClasses.Files.BrowserDownload;
using ZallaLioPaths = RenbeRix.HelperClasses.Misc.ZallaLioPaths;

namespace RenbeRix.Main
{
    public class frmContactExport : CustomPage
    {
        /// <summary>
        /// Only the four exact, case-sensitive values below start an export; any other value,
        /// including a missing parameter (null), is logged and the response carries no download.
        /// </summary>
        protected void Page_Load(object sender, EventArgs e)
        {
            switch (Request.QueryString["Export"])
            {
                case "VCard":
                    Export();
                    break;
                case "allVCards":
                    ExportAll();
                    break;
                case "csv":
                    ExportCSV();
                    break;
                case "csvall":
                    ExportCSVAll();
                    break;
                default:
                    Utility.LogError("Invalid export option.");
                    break;
            }
        }

        /// <summary>
        /// Static and tied to HttpContext.Current, so it only works inside a request with session
        /// state. If the session slot is empty or holds another type, a new empty instance is
        /// stored there, so callers never get null and later requests with the same key share that
        /// object.
        /// </summary>
        public static ContactsMetaData GetContactsMetaData(string sessionKey)
        {
            ContactsMetaData mdLoad = (System.Web.HttpContext.Current.Session["ContactsSection2" + sessionKey] as ContactsMetaData);
            if (mdLoad == null)
            {
                mdLoad = new ContactsMetaData();
                System.Web.HttpContext.Current.Session["ContactsSection2" + sessionKey] = mdLoad;
            }
            return mdLoad;
        }

        /// <summary>
        /// Ignores ExportCheckedRows and zips every collected contact as a version 2.1 vCard.
        /// </summary>
        private void ExportAll()
        {
            ContactsMetaData md = GetContactsMetaData(Request.QueryString["SessionKey"]);
            ContactData[] allCds;

            if (md.UseGAL)
            {
                // Only contacts are used; the groups returned by the domain address book are
                // discarded.
                ContactGroupData[] cgds;
                RemoteWrapper.GetDomainAddressBook(Global.CurrentUser, Global.CurrentUser.Domain, out allCds, out cgds);
            }
            else
            {
                List<ContactData> cds = new List<ContactData>();
                // Accounts count only when the name is non-empty and the flag is true. Contacts
                // from several accounts are concatenated, so the same person in two books is
                // exported twice.
                foreach (KeyValuePair<string, bool> account in md.Accounts)
                {
                    if (!account.Key.IsNullOrEmpty() && account.Value)
                    {
                        AddressBook ab = WebHelper.Current.GetUserAddressBook(account.Key);
                        cds.AddRange(ab.GetContacts());
                    }
                }
                allCds = cds.ToArray();
            }

            BrowserDownload bd = new BrowserDownload(Context);

            try
            {
                Zipper zipper = new Zipper();
                zipper.Zip(allCds.Select<ContactData, VCard>((cd) => cd.ToVCard("2.1")).ToArray());
                // The new Guid gives each request its own file name. The name is appended
                // directly, so MailProcessingPath must end with a directory separator for the file
                // to land inside that folder.
                string filePath = ZallaLioPaths.MailProcessingPath + Guid.NewGuid() + "vCards.zip";
                zipper.Save(filePath);
                bd.BrowserSaveFile(filePath, "vCards.zip");
                return;
            }
            catch (Exception ex)
            {
                // A failure in conversion, zipping, saving or sending is only logged, so the
                // browser receives no file.
                Utility.LogError(ex, "Could not send zipped vCards to the browser.");
                return;
            }
        }

        /// <summary>
        /// Exports just the contacts selected in the session metadata, as a single .vcf or a zip of
        /// several.
        /// </summary>
        private void Export()
        {
            ContactsMetaData md = GetContactsMetaData(Request.QueryString["SessionKey"]);
            ContactData[] allCds;

            if (md.UseGAL)
            {
                ContactGroupData[] cgds;
                RemoteWrapper.GetDomainAddressBook(Global.CurrentUser, Global.CurrentUser.Domain, out allCds, out cgds);
            }
            else
            {
                List<ContactData> cds = new List<ContactData>();
                foreach (KeyValuePair<string, bool> account in md.Accounts)
                {
                    if (!account.Key.IsNullOrEmpty() && account.Value)
                    {
                        AddressBook ab = WebHelper.Current.GetUserAddressBook(account.Key);
                        cds.AddRange(ab.GetContacts());
                    }
                }
                allCds = cds.ToArray();
            }

            BrowserDownload bd = new BrowserDownload(Context);

            // Entries shaped like "x|id" are reduced to the part after the first '|', which is
            // element 1 of the split: "a|b|c" gives "b". Entries without '|' are used whole.
            List<string> checkedRows = md.ExportCheckedRows.Select<string, string>((p) => p.IndexOf('|') > -1 ? p.Split('|')[1] : p).ToList();

            // With nothing selected, the method returns with neither a download nor a log entry.
            if (checkedRows.Count == 0)
                return;

            // A single selection is sent as a plain .vcf rather than a one-entry zip.
            if (checkedRows.Count == 1)
            {
                bd.BrowserSaveAsVcf(allCds.FirstOrDefault<ContactData>((cd) => cd.Guid.EqualsInvariant(checkedRows[0])));
                return;
            }


            try
            {
                List<VCard> vCards = new List<VCard>();
                foreach (string cid in checkedRows)
                {
                    // Any exception while finding or converting one selected contact is swallowed
                    // and that contact is left out, so the zip can hold fewer cards than rows
                    // selected. Repeated ids produce repeated cards.
                    try
                    {
                        vCards.Add(allCds.FirstOrDefault<ContactData>((cd) => cd.Guid.EqualsInvariant(cid)).ToVCard("2.1"));
                    }
                    catch
                    { }
                }
                Zipper zipper = new Zipper();
                zipper.Zip(vCards.ToArray());
                string filePath = ZallaLioPaths.MailProcessingPath + Guid.NewGuid() + "vCards.zip";
                zipper.Save(filePath);
                bd.BrowserSaveFile(filePath, "vCards.zip");
                return;
            }
            catch (Exception ex)
            {
                Utility.LogError(ex, "Could not send zipped vCards to the browser.");
                return;
            }
        }

        /// <summary>
        /// Writes one line of 35 column names, each wrapped in double quotes and joined by commas,
        /// e.g. "Title","First Name","Middle Name",... Data rows appended later are read against
        /// this column order.
        /// </summary>
        public void ContactCSVHeader(StringBuilder csvOutput)
        {
            if (csvOutput == null)
                throw new ArgumentNullException("csvOutput");

            string[] parts = new string[] {
                "Title",
                "First Name",
                "Middle Name",
                "Last Name",
                "Suffix",
                "Company",
                "Department",
                "Job Title",
                "Business street",
                "Business City",
                "Business State",
                "Business Postal Code",
                "Business Country",
                "Office",
                "Work Website",
                "Home Street",
                "Home City",
                "Home State",
                "Home Postal Code",
                "Home Country",
                "Business Fax",
                "Business Phone",
                "Home Fax",
                "Home Phone",
                "Mobile Phone",
                "Birthday",
                "E-mail Display Name",
                "E-mail Address",
                "E-mail Address2",
                "E-mail Address3",
                "Notes",
                "Web page",
                "Instant Messenger",
                "Pager",
                "Categories",
            };
            // None of the names contains a quote or comma, so wrapping them in quotes is enough.
            // The trailing comma in the array initializer adds no empty column.
            csvOutput.AppendLine(string.Join(",", parts.Select<string, string>((p) => "\"" + p + "\"")));
        }


        /// <summary>
        /// Same contact gathering and id parsing as Export, but emits a CSV file named "contacts"
        /// holding only the selected contacts.
        /// </summary>
        private void ExportCSV()
        {
            ContactsMetaData md = GetContactsMetaData(Request.QueryString["SessionKey"]);
            ContactData[] allCds;

            if (md.UseGAL)
            {
                ContactGroupData[] cgds;
                RemoteWrapper.GetDomainAddressBook(Global.CurrentUser, Global.CurrentUser.Domain, out allCds, out cgds);
            }
            else
            {
                List<ContactData> cds = new List<ContactData>();
                foreach (KeyValuePair<string, bool> account in md.Accounts)
                {
                    if (!account.Key.IsNullOrEmpty() && account.Value)
                    {
                        AddressBook ab = WebHelper.Current.GetUserAddressBook(account.Key);
                        cds.AddRange(ab.GetContacts());
                    }
                }
                allCds = cds.ToArray();
            }

            BrowserDownload bd = new BrowserDownload(Context);

            List<string> checkedRows = md.ExportCheckedRows.Select<string, string>((p) => p.IndexOf('|') > -1 ? p.Split('|')[1] : p).ToList();

            if (checkedRows.Count == 0)
                return;

            // The header goes in before any row, so if every selected contact fails the download
            // still contains the header line.
            StringBuilder csvOutput = new StringBuilder();
            ContactCSVHeader(csvOutput);
            try
            {
                foreach (string cid in checkedRows)
                {
                    try
                    {
                        // A missing or failing contact is skipped silently. Rows appear in
                        // selection order, and repeated ids give repeated rows.
                        allCds.FirstOrDefault<ContactData>((cd) => cd.Guid.EqualsInvariant(cid)).ToCSV(csvOutput);
                    }
                    catch
                    { }
                }
                bd.BrowserSaveAsCsv("contacts", csvOutput);
            }
            catch (Exception ex)
            {
                // Only errors from the final send reach this handler, because per-row errors are
                // already swallowed above.
                Utility.LogError(ex, "Could not send csv to the browser.");
            }
        }

        /// <summary>
        /// Exports every collected contact to CSV. Unlike ExportCSV, there is no per-contact catch,
        /// so one contact that throws aborts the whole export with only a log entry and no partial
        /// file. An empty contact list yields a header-only file.
        /// </summary>
        private void ExportCSVAll()
        {
            ContactsMetaData md = GetContactsMetaData(Request.QueryString["SessionKey"]);
            ContactData[] allCds;

            if (md.UseGAL)
            {
                ContactGroupData[] cgds;
                RemoteWrapper.GetDomainAddressBook(Global.CurrentUser, Global.CurrentUser.Domain, out allCds, out cgds);
            }
            else
            {
                List<ContactData> cds = new List<ContactData>();
                foreach (KeyValuePair<string, bool> account in md.Accounts)
                {
                    if (!account.Key.IsNullOrEmpty() && account.Value)
                    {
                        AddressBook ab = WebHelper.Current.GetUserAddressBook(account.Key);
                        cds.AddRange(ab.GetContacts());
                    }
                }
                allCds = cds.ToArray();
            }

            BrowserDownload bd = new BrowserDownload(Context);

            try
            {
                StringBuilder csvOutput = new StringBuilder();
                ContactCSVHeader(csvOutput);
                foreach (ContactData cd in allCds)
                {
                    cd.ToCSV(csvOutput);
                }
                bd.BrowserSaveAsCsv("contacts", csvOutput);
            }
            catch (Exception ex)
            {
                // Both collection and sending happen outside this try, except the send itself, so
                // errors while loading address books propagate out of Page_Load instead of being
                // logged here.
                Utility.LogError(ex, "Could not export csv file to the browser.");
            }
        }
    }
}
