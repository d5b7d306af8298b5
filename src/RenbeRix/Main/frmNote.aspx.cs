/*
 * Creates or edits a single note (HTML text, color and categories), either for the current user or
 * for an owner whose notes are shared with them. Page_Load first sets the mapping and read-only
 * state with SetMappingVariables. On the first request it fills the lists and fields from
 * EditNote, which is loaded lazily from the "edit" and "user" query values. Categories are drawn
 * as dynamic checkboxes whose IDs combine a hash of the user's category list with each checkbox's
 * index. SetCategories recreates them on every request, and GetCategories reads the posted values
 * back by building the same IDs. Save and delete act on the owner selected in lstAccounts; save
 * then either redirects to frmNotes.aspx with the view's query values carried along, or closes the
 * popup.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using Note = ZallaLio.RemoteInterface.DataClasses.NoteData;
using RenbeRix.HelperClasses;
using ZallaLio.RemoteInterface.Sharing;
using ZallaLio.RemoteInterface.DataClasses;
using EvbeDex.Web;
using EvbeDex.Common.Utilities;
using EvbeDex.Common.Text;
using RenbeRix.HelperClasses.Misc;
using RenbeRix.HelperClasses.Users;
using EvbeDex.Web.Controls;
using EvbeDex.Common.XSS;

namespace RenbeRix.Main
{
    public class frmNote : CustomPage
    {
        #region Private Fields

        /// <summary>
        /// Full owner address, made from the selected account's username plus "@" and the current
        /// user's domain.
        /// </summary>
        private string notesOwner = "";
        private string notesOwnerUserName = "";
        /// <summary>
        /// True when the notes belong to someone else; set by VerifyAccess, or by btnSave_Click
        /// when the selected owner is not the current user.
        /// </summary>
        private bool isMapped = false;
        /// <summary>
        /// True when the notes are mapped and the access level is not Full; it hides delete and
        /// save and stops writes.
        /// </summary>
        private bool readOnly = false;
        /// <summary>
        /// Holds the enum's default until VerifyAccess assigns it.
        /// </summary>
        private ShareAccess shareAccess;
        private bool showCategories;
        /// <summary>
        /// Caches ShowCategories so the query string is read only once per request.
        /// </summary>
        private bool showCategoriesDetermined;

        #endregion

        #region Controls

        protected EvbeDex.Web.WebControls.MenuBar menuContact;
        protected EvbeDex.Web.WebControls.MenuItem btnSave;
        protected EvbeDex.Web.WebControls.MenuItem btnDelete;
        protected EvbeDex.Web.WebControls.MenuItem btnManageCategories;
        protected EvbeDex.HyperControls.HyperTabStrip TabStrip;
        protected EvbeDex.HyperControls.HyperTabItem Tab1;
        protected EvbeDex.HyperControls.HyperTabItem Tab2;
        protected System.Web.UI.UpdatePanel UP1;
        protected EvbeDex.HyperControls.HyperMultiPage MP1;
        protected EvbeDex.HyperControls.HyperPageView OptionsTab;
        protected EvbeDex.HyperControls.DropDownSetting lstAccounts;
        protected EvbeDex.HyperControls.DropDownSetting lstColors;
        protected EvbeDex.Web.Controls.HtmlEditor ckeditor;
        protected EvbeDex.HyperControls.HyperPageView CategoriesTab;
        protected EvbeDex.HyperControls.SettingsContainer tblCategories;
        protected System.Web.UI.WebControls.TextBox txtCategoryCount;
        protected System.Web.UI.WebControls.TextBox txtCategories;
        protected System.Web.UI.WebControls.LinkButton lnkRefresh;

        #endregion


        #region Properties

        /// <summary>
        /// Each part starts with "&amp;", for example "&amp;nocategory=1&amp;color=yellow";
        /// btnSave_Click turns the leading "&amp;" into "?" when nothing comes before it.
        /// </summary>
        private string ReturnQS
        {
            get
            {
                string colorQs = Request.QueryString["color"] == null ? "" : "&color=" + Request.QueryString["color"];
                string noCat = Request.QueryString["nocategory"] == null ? "" : "&nocategory=" + Request.QueryString["nocategory"];
                // category is already carried in the save link's own query string
                return noCat + colorQs;
            }
        }

        private bool ShowCategories
        {
            get
            {
                if (!showCategoriesDetermined)
                {
                    // This local hides the field of the same name; only the "mapped" query value
                    // decides whether categories are shown.
                    bool isMapped = (Request.QueryString["mapped"] ?? "").EqualsInvariant("True");
                    showCategories = !isMapped;
                    showCategoriesDetermined = true;
                }

                return showCategories;
            }
        }

        #endregion

        #region Event Handling

        protected override void OnInit(EventArgs e)
        {
            this.btnSave.Click += new EventHandler(btnSave_Click);
            this.btnDelete.Click += new EventHandler(btnDelete_Click);
            this.Load += new EventHandler(Page_Load);

            base.OnInit(e);
        }

        /// <summary>
        /// Access is checked again here, so a mapped user without Full access cannot delete.
        /// </summary>
        private void btnDelete_Click(object sender, EventArgs e)
        {
            WebHelper.Current.VerifyAccess(SharingItem.Notes, "", out isMapped, out shareAccess);
            if (isMapped && shareAccess != ShareAccess.Full)
                return;
            
            if (EditNote != null)
                DeleteNote(EditNote.guid);
            
            // The session flag is set whether or not a note was actually deleted.
            Session["NotesViewDeleteClicked"] = true;

            // if came from popup, close popup
            if(Request.QueryString["popup"].HasValue())
                ScriptManager.RegisterStartupScript(Page, this.GetType(), "CloseWindow", "if (window.opener.UpdateGrid) window.opener.UpdateGrid(); window.close();", true);
        }

        /// <summary>
        /// The owner comes from the currently selected account, so the note is removed from that
        /// owner's store.
        /// </summary>
        private void DeleteNote(string noteGuid)
        {
            if (!readOnly)
            {
                notesOwnerUserName = lstAccounts.SelectedValue;
                notesOwner = lstAccounts.SelectedValue + "@" + Global.CurrentUser.Domain;

                RemoteWrapper.RemoveNote(Global.CurrentUser, notesOwner, noteGuid);
            }
        }

        private void Page_Load(object sender, EventArgs e)
        {
            // The friendly name comes from the query string, so it is sanitized before it becomes
            // the title.
            Title = Request.QueryString["friendlyName"] != null ? XSSHelper.SanitizeForHtml(Request.QueryString["friendlyName"]) : GlobalStrings.MyNotes;
            ckeditor.ConfigString = "{toolbar:'" + GetDefaultFullToolbar(Context) + "', startupFocus:true}";
            
            if (shareAccess == ShareAccess.Read)
            {
                btnDelete.Visible = false;
                btnSave.Visible = false;
            }
            
            // Must run before SetCategories, which decides from isMapped whether to draw the
            // category checkboxes.
            SetMappingVariables();
            
            if (IsPostBack)
            {
                // The dynamic category checkboxes are not kept across postbacks, so they are
                // recreated before the event handlers run; other fields keep their posted values.
                SetCategories();
                return;
            }

            if(!ShowCategories)
            {
                TabStrip.Tabs[1].Visible = false;
                btnManageCategories.Visible = false;
            }

            // With no note loaded there is nothing to delete.
            if (EditNote == null)
                btnDelete.Visible = false;

            SetFields();
        }

        private void btnSave_Click(object sender, EventArgs e)
        {
            if (!ValidateSettings())
                return;

            // An empty editor is rejected with a message that names the item as a note.
            if (ckeditor.Text.Length == 0)
            {
                ResultFailure = string.Format(GlobalStrings.ResultFailure_EditorCannotBeEmpty, GlobalStrings.Note);
                return;
            }

            notesOwnerUserName = lstAccounts.SelectedValue;
            notesOwner = lstAccounts.SelectedValue + "@" + Global.CurrentUser.Domain;

            // notes can be mapped because they are shared to you, or you can be editing your own note under the domain admin UI.
            // if the selected owner is not the current user, treat the notes as mapped so categories are not saved.
            isMapped = !notesOwnerUserName.EqualsInvariant(Global.CurrentUser.UserName);

            string qs = "";
            
            //check if mapped 
            if (isMapped)
                qs = string.Format("?mapped=true&user={0}", HttpUtility.UrlEncode(notesOwnerUserName));

            // categories
            string category = Request.QueryString["category"];
            if (category != null)
            {
                qs += qs.Length == 0 ? "?" : "&";
                qs += string.Format("category={0}", HttpUtility.UrlEncode(category));
            }

            // friendly name
            string friendlyName = Request.QueryString["friendlyName"];
            if (friendlyName != null)
            {
                qs += qs.Length == 0 ? "?" : "&";
                qs += string.Format("friendlyName={0}", HttpUtility.UrlEncode(friendlyName));
            }

            //build satus string
            string returnQs = ReturnQS;
            // For example, with no mapping, category or friendly name and only a color of
            // "yellow", qs is empty and "&color=yellow" becomes "?color=yellow", giving
            // "frmNotes.aspx?color=yellow".
            if (returnQs.Length > 0 && qs.Length == 0)
                returnQs = "?" + returnQs.Substring(1);
            string linkUrl = string.Format("frmNotes.aspx{0}", qs + returnQs);

            // Read-only users only navigate back; nothing is written.
            if (readOnly)
            {
                Response.Redirect(linkUrl);
                return;
            }
            else
            {
                // An existing note is updated in place; otherwise a new HTML note is added to the
                // selected owner's store.
                if (EditNote != null)
                {
                    SetNoteValues(EditNote);
                    RemoteWrapper.UpdateNote(Global.CurrentUser, notesOwner, EditNote);
                }
                else
                {
                    Note n = new Note();
                    n.IsPlainText = false;
                    SetNoteValues(n);
                    RemoteWrapper.AddNote(Global.CurrentUser, notesOwner, n);
                }
            }

            // Marks that a save happened before leaving the page.
            Session["NotesViewSaveClicked"] = true;
            
            // if came from popup, close popup
            if(Request.QueryString["popup"].HasValue())
                ScriptManager.RegisterStartupScript(Page, this.GetType(), "CloseWindow", "if (window.opener.UpdateGrid) window.opener.UpdateGrid(); window.close();", true);
            else
                Response.Redirect(linkUrl);
        }

        private void SetNoteValues(Note note)
        {
            note.color = lstColors.SelectedValue;
            note.text = ckeditor.Text;
            note.LastModifiedUTC = DateTime.UtcNow;
            // The subject is the first line of the note's text after it is converted from HTML to
            // plain text and split on newlines.
            note.subject = EvbeDex.ZallaLio.MailStore.HtmlConverter.HtmlToPlainText(note.text, false).SplitAndTrim('\n')[0];

            // always save as html now
            note.IsPlainText = false;

            // Mapped notes keep their existing categories, because categories come from the
            // current user's own list.
            if (!isMapped)
                note.Categories = GetCategories();
        }

        private void SetFields()
        {
            FillColorsList();
            FillAccountsList();

            if (EditNote != null)
            {
                ckeditor.Text = EditNote.text;

                try
                {
                    // Stored colors are lowercased to match the list values; if the assignment
                    // throws, the exception is swallowed and the selection is left as it was.
                    lstColors.SelectedValue = EditNote.color.ToLowerInvariant();
                }
                catch
                {
                    //just leave the color as white then
                }

                // When the "user" query value names an account in the list, that owner is
                // preselected.
                string user = Request.QueryString["user"];
                if (!user.IsNullOrEmpty())
                {
                    ListItem l = lstAccounts.Items.FindByValue(user);
                    if (l != null)
                        lstAccounts.SelectedValue = l.Value;
                }
            }

            // The owner can be chosen only for a new note; an existing note stays with its owner.
            lstAccounts.Enabled = EditNote == null;

            SetCategories();
            SetButtons();
        }

        private void SetButtons()
        {
            if (readOnly)
                btnSave.Visible = false;
        }

        #endregion

        #region Helper Methods

        private void FillColorsList()
        {
            lstColors.Items.Clear();
            lstColors.Items.Add(new ListItem(GlobalStrings.white, "white"));
            lstColors.Items.Add(new ListItem(GlobalStrings.Yellow, "yellow"));
            lstColors.Items.Add(new ListItem(GlobalStrings.pink, "pink"));
            lstColors.Items.Add(new ListItem(GlobalStrings.Green, "green"));
            lstColors.Items.Add(new ListItem(GlobalStrings.Blue, "blue"));
        }

        /// <summary>
        /// The first entry is always the current user. Other owners are added only with enterprise
        /// functionality and domain-level shared notes, taken from the notes share connectors. A
        /// new note needs Full access to the connector, while editing an existing note needs only
        /// Read.
        /// </summary>
        private void FillAccountsList()
        {
            lstAccounts.Items.Clear();
            lstAccounts.Items.Add(new ListItem(GlobalStrings.MyNotes, Global.CurrentUser.UserName));

            // only if type enterprise
            if (!LicensingHelper.Details.HasEnterpriseFunctionality)
                return;

            if (!UserCache.GetDomainSettings(Global.CurrentUser, Global.CurrentUser.Domain).SharedNotes)
                return;

            ShareAccess minAccess = ShareAccess.Full;
            if (EditNote != null)
                minAccess = ShareAccess.Read;

            foreach (ShareConnectorData data in UserCache.GetUsersShareConnectors(Global.CurrentUser).Where(p => p.ShareType == SharingItem.Notes && p.Access >= minAccess))
            {
                lstAccounts.Items.Add(new ListItem(data.FriendlyName, data.OwnerUsername));
            }
        }

        /// <summary>
        /// A "mapped" value is ignored when "user" names the current user. Otherwise "mapped=true"
        /// triggers an access check, and if it finds no mapping or no access, an error message is
        /// set and the method returns before readOnly is computed.
        /// </summary>
        private void SetMappingVariables()
        {
            // coming in with mapped for yourself is ignored
            string qsMapped = Request.QueryString["mapped"];
            if (Request.QueryString["user"] != null && Request.QueryString["user"].EqualsInvariant(Global.CurrentUser.UserName))
                qsMapped = null;

            if (qsMapped != null && qsMapped.Trim().EqualsInvariant("true"))
            {
                WebHelper.Current.VerifyAccess(SharingItem.Notes, "", out isMapped, out shareAccess);

                // quick double check here...
                if (!isMapped || shareAccess == ShareAccess.None)
                {
                    ResultFailure = GlobalStrings.Sharing_NoAccessToResource;
                    return;
                }
            }

            readOnly = isMapped && shareAccess != ShareAccess.Full;

            if (readOnly)
                btnDelete.Visible = false;
        }

        #endregion

        #region Category Stuff

        /// <summary>
        /// Mapped notes have no categories, so an empty array is returned.
        /// </summary>
        private string[] GetCategories()
        {
            if (isMapped)
                return new string[0];

            List<string> cats = new List<string>();
            try
            {
                // The hash is recomputed from the user's current category list, so it only matches
                // the rendered IDs if that list has not changed since the page was drawn.
                int hash = TextHelper.HashStringArray(RemoteWrapper.GetUsersCategories(Global.CurrentUser, Global.CurrentUser.EmailAddress));
                int categoryCount = Int32.Parse(txtCategoryCount.Text);
                if (categoryCount == 0)
                    return new string[0];

                string[] categories = txtCategories.Text.Split(',');
                for (int i = 0; i < categoryCount; i++)
                {
                    // The hash fills slot {1} and the index fills slot {0}; with hash 12345 and i
                    // = 2 this gives "chkCategory_12345_2".
                    string uniqueId = string.Format("chkCategory_{1}_{0}", i, hash);
                    // The posted field name reuses txtCategoryCount's naming-container prefix,
                    // with only the control's own ID swapped for the checkbox ID.
                    string value = Request.Form[txtCategoryCount.UniqueID.Replace("txtCategoryCount", uniqueId)];
                    // A checked box posts "on" and an unchecked one posts nothing; index i maps
                    // back to position i of the comma-joined list in txtCategories.
                    if (value != null && value.EqualsInvariant("on"))
                        cats.Add(categories[i]);
                }
            }
            catch { }
            // Any parse or index error is swallowed, and whatever was collected up to that point
            // is returned.
            return cats.ToArray();
        }

        /// <summary>
        /// Draws category checkboxes for unmapped notes, pre-checking the edited note's categories;
        /// for mapped notes it hides the categories tab and the manage button.
        /// </summary>
        public void SetCategories()
        {
            if (!isMapped)
            {
                btnManageCategories.Visible = true;

                string[] usersCategories = RemoteWrapper.GetUsersCategories(Global.CurrentUser, Global.CurrentUser.EmailAddress);
                int hash = TextHelper.HashStringArray(usersCategories);
                string[] categories = new string[0];
                if (EditNote != null)
                    categories = EditNote.Categories;

                SetCategories(categories, usersCategories, hash);
            }
            else
            {
                TabStrip.Tabs[1].Visible = false;
                btnManageCategories.Visible = false;
            }
        }

        /// <summary>
        /// Logic for setting up categories.
        /// </summary>
        /// <param name="categories">The categories that are selected for this note</param>
        public void SetCategories(string[] categories, string[] usersCategories, int hash)
        {
            StringBuilder sb = new StringBuilder();

            // Collect/modify existing selected categories
            HashSet<string> existingFilterSettings = new HashSet<string>(StringComparer.OrdinalIgnoreCase);
            if (categories != null)
            {
                foreach (string filter in categories)
                    existingFilterSettings.Add(filter.Trim());
            }

            tblCategories.Rows.Clear();
            // Postback reads this count to know how many checkbox IDs to look for.
            txtCategoryCount.Text = usersCategories.Length.ToString();

            if (usersCategories.Length == 0)
                WriteEmptyCategoriesRow();
            else
            {
                // If there are a lot of categories to show, loop through them in steps of 2. Anything less than/equal to 10 categories
                // will be shown with only one label/checkbox pair per row. We wouldn't want too many categories so we wouldn't have to scroll
                // down a lot to set our contact categories. 
                for (int i = 0; i < usersCategories.Length; i += 2)
                {
                    string category = usersCategories[i];
                    bool isChecked = existingFilterSettings.Contains(category.Trim());
                    sb.AppendFormat("{0}{1}", i > 0 ? "," : "", category); // Do not encode here - encoded in WriteSingleCategoryRow

                    if (i + 1 < usersCategories.Length)
                    {
                        string category2 = usersCategories[i + 1];
                        bool isChecked2 = existingFilterSettings.Contains(category2.Trim());
                        sb.AppendFormat(",{0}", category2); // Do not encode here - encoded in WriteSingleCategoryRow

                        if (usersCategories.Length > 10)
                            WriteTwoCategoriesRow(category, isChecked, category2, isChecked2, i, hash);
                        else
                        {
                            WriteSingleCategoryRow(category, isChecked, i, hash);
                            WriteSingleCategoryRow(category2, isChecked2, i + 1, hash);
                        }
                    }
                    else
                        WriteSingleCategoryRow(category, isChecked, i, hash);
                }
            }

            txtCategories.Text = sb.ToString();
        }

        /// <summary>
        /// Displays an empty row stating No categories. 
        /// </summary>
        private void WriteEmptyCategoriesRow()
        {
            TableRow categenRow = new TableRow();
            categenRow.Cells.Add(new TableCell { Text = GlobalStrings.NoCategories});
            tblCategories.Rows.Add(categenRow);
        }

        /// <summary>
        /// Displays a single row containing one category at a time.
        /// </summary>
        /// <param name="category">Category to display.</param>
        /// <param name="isChecked">Is this row's category checked?</param>
        /// <param name="index">The category/checkbox id</param>
        /// <param name="hash">Hash to ensure category checkboxes ids are always set properly.</param>
        private void WriteSingleCategoryRow(string category, bool isChecked, int index, int hash)
        {
            TableRow categoryRow = new TableRow();
            WriteCategoryCell(categoryRow, category, isChecked, index, hash);
            tblCategories.Rows.Add(categoryRow);
        }

        /// <summary>
        /// Displays two table cells containing one category per cell.
        /// </summary>
        /// <param name="category1">First category to display.</param>
        /// <param name="isChecked1">Is the category in the first cell checked?</param>
        /// <param name="category2">Second category to display.</param>
        /// <param name="isChecked2">Is the category in the second cell checked?</param>
        /// <param name="index">The index to start at for the checkbox id</param>
        /// <param name="hash">Hash to ensure category checkboxes ids are always set properly.</param>
        private void WriteTwoCategoriesRow(string category1, bool isChecked1, string category2, bool isChecked2, int index, int hash)
        {
            TableRow categoryRow = new TableRow();
            // The post-increment gives the first cell the starting index and the second cell the
            // next one.
            WriteCategoryCell(categoryRow, category1, isChecked1, index++, hash);
            WriteCategoryCell(categoryRow, category2, isChecked2, index, hash);
            tblCategories.Rows.Add(categoryRow);
        }

        /// <summary>
        /// Displays a table cell that contains a category.
        /// </summary>
        /// <param name="categoryRow">TableRow that contains the category TableCell.</param>
        /// <param name="category">Category to set</param>
        /// <param name="isChecked">Sets whether or not the category is checked.</param>
        /// <param name="index">The category index.</param>
        /// <param name="hash">Hash to ensure category checkboxes ids are always set properly.</param>
        private void WriteCategoryCell(TableRow categoryRow, string category, bool isChecked, int index, int hash)
        {
            TableCell singleCell = new TableCell();
            singleCell.Controls.Add(new CheckBox
            {
                ID = string.Format("chkCategory_{1}_{0}", index, hash),
                Text = XSSHelper.SanitizeForHtml(category),
                Checked = isChecked
            });
            categoryRow.Cells.Add(singleCell);
        }

        #endregion


        private Note editNote;
        private bool editNoteLoaded = false;
        /// <summary>
        /// Loaded at most once per request from the "edit" GUID, in the store of the "user" query
        /// value plus the current domain; it is null when no "edit" value is given.
        /// </summary>
        private Note EditNote
        {
            get
            {
                if (!editNoteLoaded)
                {
                    string guid = Request.QueryString["edit"];
                    string user = Request.QueryString["user"];
                    if (guid != null)
                        editNote = RemoteWrapper.GetNote(Global.CurrentUser, user + "@" + Global.CurrentUser.Domain, guid);

                    editNoteLoaded = true;
                }

                return editNote;
            }
        }
    }
}
