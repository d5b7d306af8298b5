/*
 * Resolves contact import conflicts one at a time: it shows an incoming contact next to a grid of
 * existing address book contacts it clashes with, and the user can add, replace or skip it.
 * Page_Load recalculates the conflicts against the current address book on every request. When
 * none are left, it redirects to the upload page; otherwise, on first load, it renders the current
 * conflict. Each button changes the address book as needed, saves it, dismisses the current
 * conflict and redirects back here, so the next request recalculates and shows the next conflict.
 * All state that carries between requests lives in SessionData: the address book, the conflict
 * list and the current group.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using RenbeRix.HelperClasses;
using RenbeRix.HelperClasses.Contacts;
using ZallaLio.RemoteInterface.DataClasses;
using EvbeDex.Web;
using EvbeDex.Web.WebControls;
using EvbeDex.Web.Controls;
using EvbeDex.HyperControls;
using EvbeDex.MasterPages.V5;
using RenbeRix.HelperClasses.Misc;
using SmartAssembly.Attributes;

namespace RenbeRix.Main
{
    /// <summary>
    /// Keeps no conflict state of its own; every handler reads and changes SessionData.
    /// </summary>
    public class frmContactConflict : CustomPage
    {
        protected MenuBar menuConflict;
        protected EvbeDex.Web.WebControls.MenuItem btnAdd;
        protected EvbeDex.Web.WebControls.MenuItem btnReplace;
        protected EvbeDex.Web.WebControls.MenuItem btnSkip;
        protected HyperContextMenu HyperContextMenu1;
        protected HyperGrid HyperGrid1;
        protected SettingsContainer tblNewContact;
        protected UpdatePanel UpdatePanel1;
        protected SettingsContainer tblReplacement;
        protected LinkButton lnkRefresh;

        /// <summary>
        /// One grid row per existing contact in the current conflict; ID holds the contact Guid,
        /// which the checkbox column carries and which handlers pass to GetContact.
        /// </summary>
        [DoNotObfuscateType]
        private class GridItem
        {
            public int Index { get; set; }
            public string ID { get; set; }
            public string Name { get; set; }
            public string Email { get; set; }
        }

        /// <summary>
        /// Handlers are attached before base.OnInit so they are in place before Load and the
        /// postback events are raised.
        /// </summary>
        protected override void OnInit(EventArgs e)
        {
            Load += Page_Load;
            lnkRefresh.Click += lnkRefresh_Click;
            btnSkip.Click += btnSkipThisContact_Click;
            btnAdd.Click += btnAddNewContact_Click;
            btnReplace.Click += btnReplaceExistingContact_Click;

            base.OnInit(e);
        }

        private void Page_Load(object sender, EventArgs e)
        {
            Title = GlobalStrings.ImportVcards;
            (Master as Inner).ForceHideHeaderPanel = true;
            // resolve issue with extra contacts and multiple conflicts not being resolved.  When multiple conflicts occurred with the same contact, it would add extra contacts when choosing "add" 
            RecalculateConflicts();

            // Redirect with endResponse true ends the request by throwing, so the session reset
            // sits in a finally block to make sure it still runs once the last conflict has been
            // resolved.
            if (SessionData.CurrentConflict == null)
            {
                try
                {
                    Response.Redirect("frmUploadContacts.aspx?reload=true", true);
                }
                finally
                {
                    SessionData.ResetSession();
                }
            }
            else
            {
                // Cards and grid are built only on a first load; every button handler redirects,
                // so the next conflict is always shown by a fresh request.
                if (IsPostBack == false)
                    ShowCurrentConflict();
            }
        }

        /// <summary>
        /// Renders the card of the first checked existing contact into tblReplacement; nothing is
        /// rendered when no row is checked.
        /// </summary>
        private void lnkRefresh_Click(object sender, EventArgs e)
        {
            if (HyperGrid1.CheckedRows.Count == 0)
                return;

            ContactData cd = SessionData.AddressBook.GetContact(HyperGrid1.CheckedRows[0]);
            BuildContactCardHtml(cd, ref tblReplacement, "OldContactTitle");
        }

        /// <summary>
        /// Feeds only the new contacts of the remaining conflicts back through the import filter
        /// against the address book as it now stands, and replaces the conflict list with the
        /// result. For example, if two incoming contacts clash with the same entry and the first
        /// replaces it, the second is checked against the updated book rather than a stale match
        /// list.
        /// </summary>
        private void RecalculateConflicts()
        {
            ImportContactConflict[] newConflicts;
            ImportContactFilter.ImportContacts(SessionData.AddressBook, SessionData.Conflicts.Select(conflict => conflict.NewContact).ToArray(), out newConflicts);

            SessionData.Conflicts = newConflicts;
        }

        private void ShowCurrentConflict()
        {
            ContactData conflictingContact = SessionData.CurrentConflict.NewContact;
            BuildContactCardHtml(conflictingContact, ref tblNewContact, "NewContactTitle");

            HyperGrid1.Columns = new System.Collections.Generic.List<HGDataColumn>
                {
                    new HGUrlColumn("Index"),
                    new HGCheckBoxColumn("ID"),
                    new HGDataColumn("Name", GlobalStrings.Name),
                    new HGDataColumn("Email", GlobalStrings.Email)
                };

            // The Index column doubles as the column that drives the preview pane.
            HyperGrid1.PreviewUrlColumn = HyperGrid1.Columns[0] as HGUrlColumn;

            // idx is bumped inside the Select lambda, and ToList runs it exactly once, so rows are
            // numbered 1, 2, 3 in the order of ConflictingContacts; enumerating the query lazily a
            // second time would keep counting. Email falls back to an empty string for contacts
            // with no addresses.
            int idx = 0;
            var data = SessionData.CurrentConflict.ConflictingContacts.Select(cd => new GridItem {Index = ++idx, Name = cd.DisplayAs, Email = cd.EmailAddressList.FirstOrDefault() ?? String.Empty, ID = cd.Guid}).ToList();

            HyperGrid1.PreviewPaneCallback = "UpdateContact";
            HyperGrid1.DataSource = data;
            HyperGrid1.DataBind();
        }

        /// <summary>
        /// Label text is used as given, while values go through BuildFieldValue, which HTML-encodes
        /// them.
        /// </summary>
        private TableCell BuildFieldName(string localizationKey)
        {
            return (new TableCell
            {
                CssClass = "ConflictLabel",
                Text = localizationKey
            });
        }

        /// <summary>
        /// Encodes the value so contact data shows up as literal text in the cell.
        /// </summary>
        private TableCell BuildFieldValue(string val)
        {
            return new TableCell
            {
                CssClass = "ConflictField",
                Text = HttpUtility.HtmlEncode(val)
            };
        }

        /// <summary>
        /// Appends a subheader whose label comes from the resource id in header, then one
        /// label/value row for each non-empty field in a fixed order. Multi-valued fields such as
        /// emails and phones show only their first entry. Rows are appended to whatever the table
        /// already holds.
        /// </summary>
        private void BuildContactCardHtml(ContactData cd, ref SettingsContainer table, string header)
        {
            var rows = table.Rows;
            var tr = new SettingsHeader
            {
                LabelResourceID = header,
                Mode = SettingsHeader.Modes.Subheader
            };
            rows.Add(tr);

            if (cd.DisplayAs.HasValue())
                table.Rows.Add(CreateRow(GlobalStrings.DisplayName, cd.DisplayAs));

            if (cd.FullName.HasValue())
                table.Rows.Add(CreateRow(GlobalStrings.FullName, cd.FullName));

            if (cd.EmailAddressList.FirstOrDefault().HasValue())
                table.Rows.Add(CreateRow(GlobalStrings.Email, cd.EmailAddressList.FirstOrDefault()));

            if (cd.FirstName.HasValue())
                table.Rows.Add(CreateRow(GlobalStrings.FirstName, cd.FirstName));

            if (cd.MiddleName.HasValue())
                table.Rows.Add(CreateRow(GlobalStrings.MiddleName, cd.MiddleName));

            if (cd.LastName.HasValue())
                table.Rows.Add(CreateRow(GlobalStrings.LastName, cd.LastName));

            if (cd.Company.HasValue())
                table.Rows.Add(CreateRow(GlobalStrings.Company, cd.Company));

            if (cd.CompanyOffice.HasValue())
                table.Rows.Add(CreateRow(GlobalStrings.Office, cd.CompanyOffice));

            if (cd.CompanyDepartment.HasValue())
                table.Rows.Add(CreateRow(GlobalStrings.Department, cd.CompanyDepartment));

            if (cd.JobTitle.HasValue())
                table.Rows.Add(CreateRow(GlobalStrings.JobTitle, cd.JobTitle));

            if (cd.BusinessPhones.FirstOrDefault().HasValue())
                table.Rows.Add(CreateRow(GlobalStrings.WorkPhone, cd.BusinessPhones.FirstOrDefault()));

            if (cd.MobilePhones.FirstOrDefault().HasValue())
                table.Rows.Add(CreateRow(GlobalStrings.MobilePhone, cd.MobilePhones.FirstOrDefault()));

            if (cd.BusinessPagers.FirstOrDefault().HasValue())
                table.Rows.Add(CreateRow(GlobalStrings.Pager, cd.BusinessPagers.FirstOrDefault()));

            if (cd.HomePhones.FirstOrDefault().HasValue())
                table.Rows.Add(CreateRow(GlobalStrings.HomePhone, cd.HomePhones.FirstOrDefault()));

            if (cd.CompanyFaxNumbers.FirstOrDefault().HasValue())
                table.Rows.Add(CreateRow(GlobalStrings.WorkFax, cd.CompanyFaxNumbers.FirstOrDefault()));

            if (cd.PersonalFaxNumbers.FirstOrDefault().HasValue())
                table.Rows.Add(CreateRow(GlobalStrings.HomeFax, cd.PersonalFaxNumbers.FirstOrDefault()));

            if (cd.BusStreet.HasValue())
                table.Rows.Add(CreateRow(GlobalStrings.BusinessAddress, cd.BusStreet));

            if (cd.BusCity.HasValue())
                table.Rows.Add(CreateRow(GlobalStrings.BusinessCity, cd.BusCity));

            if (cd.BusState.HasValue())
                table.Rows.Add(CreateRow(GlobalStrings.BusinessState, cd.BusState));

            if (cd.BusZip.HasValue())
                table.Rows.Add(CreateRow(GlobalStrings.BusinessZip, cd.BusZip));

            if (cd.BusCountry.HasValue())
                table.Rows.Add(CreateRow(GlobalStrings.BusinessCountry, cd.BusCountry));

            if (cd.HomeStreet.HasValue())
                table.Rows.Add(CreateRow(GlobalStrings.HomeAddress, cd.HomeStreet));

            if (cd.HomeCity.HasValue())
                table.Rows.Add(CreateRow(GlobalStrings.HomeCity, cd.HomeCity));

            if (cd.HomeState.HasValue())
                table.Rows.Add(CreateRow(GlobalStrings.HomeState, cd.HomeState));

            if (cd.HomeZip.HasValue())
                table.Rows.Add(CreateRow(GlobalStrings.HomeZip, cd.HomeZip));

            if (cd.HomeCountry.HasValue())
                table.Rows.Add(CreateRow(GlobalStrings.HomeCountry, cd.HomeCountry));

            if (cd.IM.HasValue())
                table.Rows.Add(CreateRow(GlobalStrings.InstantMessenger, cd.IM));

            if (cd.WebPage.HasValue())
                table.Rows.Add(CreateRow(GlobalStrings.HomePage, cd.WebPage));

            if (cd.CompanyUrl.HasValue())
                table.Rows.Add(CreateRow(GlobalStrings.Website, cd.CompanyUrl));

            if (cd.BirthDate.HasValue())
                table.Rows.Add(CreateRow(GlobalStrings.Birthday, cd.BirthDate));
        }

        /// <summary>
        /// Pairs a plain label cell with an encoded value cell.
        /// </summary>
        private TableRow CreateRow(string field, string value)
        {
            var row = new TableRow {Cells = {BuildFieldName(field), BuildFieldValue(value)}};
            return row;
        }

        /// <summary>
        /// Adds the incoming contact without touching the existing ones. When the import targets a
        /// group, the contact is also put into that group, and AddGroup writes the group back to
        /// the book. The order of save, dismiss and redirect means the next request recalculates
        /// conflicts from the saved book.
        /// </summary>
        private void btnAddNewContact_Click(object sender, System.EventArgs e)
        {
            SessionData.AddressBook.AddContact(SessionData.CurrentConflict.NewContact);
            if (SessionData.CurrentGroup != null)
            {
                SessionData.CurrentGroup.AddContact(SessionData.CurrentConflict.NewContact);
                SessionData.AddressBook.AddGroup(SessionData.CurrentGroup);
            }

            SessionData.AddressBook.Save();
            SessionData.DismissCurrentConflict();
            Response.Redirect(GetPostbackUrl(), true);
        }

        /// <summary>
        /// Acts only when exactly one existing contact is checked; with zero or several checked,
        /// nothing happens.
        /// </summary>
        private void btnReplaceExistingContact_Click(object sender, System.EventArgs e)
        {
            if (this.HyperGrid1.CheckedRows.Count != 1)
                return;

            ContactData existing = SessionData.AddressBook.GetContact(this.HyperGrid1.CheckedRows[0]);

            // Add the new contact
            SessionData.AddressBook.AddContact(SessionData.CurrentConflict.NewContact);
            // Groups of the existing contact are read while it is still in the book, so the new
            // contact takes over its group memberships before the delete.
            foreach (var grp in SessionData.AddressBook.GetGroups(existing))
            {
                grp.AddContact(SessionData.CurrentConflict.NewContact);
                SessionData.AddressBook.AddGroup(grp);
            }

            if (SessionData.CurrentGroup != null)
            {
                SessionData.CurrentGroup.AddContact(SessionData.CurrentConflict.NewContact);
                SessionData.AddressBook.AddGroup(SessionData.CurrentGroup);
            }

            // delete the one they chose
            SessionData.AddressBook.DeleteContact(existing);

            SessionData.AddressBook.Save();
            SessionData.DismissCurrentConflict();

            Response.Redirect(GetPostbackUrl(), true);
        }

        /// <summary>
        /// Dismisses the conflict without changing the address book, so this incoming contact is
        /// not imported.
        /// </summary>
        private void btnSkipThisContact_Click(object sender, System.EventArgs e)
        {
            SessionData.DismissCurrentConflict();
            Response.Redirect(GetPostbackUrl(), true);
        }

        /// <summary>
        /// Points back to this page, with the sharing query added by WebHelper, so the next
        /// conflict loads in a fresh request.
        /// </summary>
        private string GetPostbackUrl()
        {
            return WebHelper.Current.AddSharingQuery("frmContactConflict.aspx");
        }
    }
}
