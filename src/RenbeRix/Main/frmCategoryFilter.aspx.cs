/*
 * Lists mail categories as a single-choice filter in a popup and returns the chosen category to
 * the opener. GetInfo merges the user's own categories with those of share owners whose connectors
 * are shown in any view. It puts an all-categories row and a no-category row ahead of them. The
 * same list is rebuilt on each call, so the OK handler maps the grid's selected index back to a
 * row by position.
 */
using EvbeDex.Common.Utilities;
using EvbeDex.HyperControls;
using EvbeDex.Web.Controls;
using RenbeRix.HelperClasses;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web.UI;
using System.Web.UI.WebControls;

namespace RenbeRix.Main
{
    public partial class frmCategoryFilter : CustomPage
    {
        #region GridData Class

        [SmartAssembly.Attributes.DoNotObfuscateType()]
        private class GridData
        {
            /// <summary>
            /// Access the id of the rule
            /// </summary>
            public int id { get; set; }

            /// <summary>
            /// Access the name of the category
            /// </summary>
            public string name { get; set; }

            /// <summary>
            /// Access the value of the category
            /// </summary>
            public string value { get; set; }
        }

        #endregion

        #region Methods

        #region Public

        /// <summary>
        /// Initializes the page and wires up the event handlers.
        /// </summary>
        /// <param name="e"></param>
        protected override void OnInit(EventArgs e)
        {
            // Focus is requested during init so the OK button starts focused.
            OKImageButton.Click += new EventHandler(OKImageButton_Click);
            Load += new EventHandler(Page_Load);
            OKImageButton.Focus();

            base.OnInit(e);
        }

        #endregion

        #region Private

        /// <summary>
        /// Handles the Page Load method
        /// </summary>
        private void Page_Load(object sender, EventArgs e)
        {
            Title = GlobalStrings.Filter;

            if (!IsPostBack)
            {
                PopulateGrid();
            }

        }

        /// <summary>
        /// Handles the OKImageButton.Click event.
        /// </summary>
        private void OKImageButton_Click(object sender, EventArgs e)
        {
            // The list is rebuilt rather than stored, and the selected row index is used as a list
            // position, so GetInfo must return rows in the same order as when the grid was bound.
            string value = GetInfo()[HyperGrid1.SelectedIndex].value;
            // The value is escaped with SanitizeForScript before it is placed inside the quoted
            // script argument.
            ScriptManager.RegisterStartupScript(Page, GetType(), "UpdateControl", string.Format("ReturnData('{0}'); ClosePopup();", value.SanitizeForScript()), true);
        }

        /// <summary>
        /// Handles the RegenerateGrid event of the HyperGrid control.
        /// </summary>
        protected void HyperGrid1_RegenerateGrid(object sender, EventArgs args)
        {
            PopulateGrid();
        }

        /// <summary>
        /// Populates the HyperGrid control.
        /// </summary>
        private void PopulateGrid()
        {
            ShowGridFooter = true;
            List<GridData> myInfo = GetInfo();
            
            HyperGrid1.ShowHeader = false;
            // A hidden checkbox column is bound to id, and names are HTML-encoded because they
            // come from user and share data.
            HyperGrid1.Columns = new List<HGDataColumn>()
            {
                new HGCheckBoxColumn("id") {Visible = false},
                new HGDataColumn("name", GlobalStrings.Category) { HtmlEncode = true}
            };
            HyperGrid1.DataSource = myInfo;
            HyperGrid1.DataBind();
        }

        /// <summary>
        /// Returns the sorted list of grid data.
        /// </summary>
        /// <returns></returns>
        private List<GridData> GetInfo()
        {
            // Maps each category name to the usernames that have it; the first time a name is seen
            // fixes its entry.
            Dictionary<string, List<string>> categories = new Dictionary<string, List<string>>();
            string[] userCategories = new string[0];
            try
            {
                // If this call throws, the empty array stays and the user contributes no
                // categories.
                userCategories = RemoteWrapper.GetUsersCategories(Global.CurrentUser, Global.CurrentUser.EmailAddress);
            }
            catch { }

            foreach (string category in userCategories)
            {
                // Repeated names in the user's own list keep just one owner entry.
                if (!categories.ContainsKey(category))
                    categories.Add(category, new List<string>() { Global.CurrentUser.UserName });
            }

            // Leaves out connectors whose owner name equals the user's domain, and connectors
            // shown in none of the calendar, contacts, notes or tasks views.
            var shareOwners = RemoteWrapper.GetUsersShareConnectors(Global.CurrentUser).Where(p => !p.OwnerUsername.EqualsInvariant(Global.CurrentUser.Domain) && (p.ShowInCalendar || p.ShowInContacts || p.ShowInNotes || p.ShowInTasks)).ToArray();
            foreach (var shareOwner in shareOwners)
            {
                try
                {
                    // The owner's address is formed as the owner username, then @, then the
                    // current user's domain.
                    userCategories = RemoteWrapper.GetUsersCategories(Global.CurrentUser, string.Format("{0}@{1}", shareOwner.OwnerUsername, Global.CurrentUser.Domain));
                }
                catch
                {
                    // An owner whose categories cannot be read is skipped, and the rest continue.
                    continue;
                }

                foreach (string category in userCategories)
                {
                    if (!categories.ContainsKey(category))
                        categories.Add(category, new List<string>());

                    // A category the user and a share owner both have lists both names, with the
                    // user first.
                    categories[category].Add(shareOwner.OwnerUsername);
                }
            }

            // Ids run from 0 in list order: all categories 0, no category 1, then each category,
            // so each id equals its row's index.
            int i = 0;
            List<GridData> myInfo = new List<GridData>();
            
            myInfo.Add(new GridData { id = i++, name = GlobalStrings.AllCategories, value = "" });
            myInfo.Add(new GridData { id = i++, name = GlobalStrings.NoCategory, value = "@@NOCATEGORY@@" });
            // With no share owners a row shows just the category; otherwise it shows the owners in
            // brackets, for example "Work (u1, u2)".
            myInfo.AddRange(categories.Select(cat => new GridData { id = i++, name = shareOwners.Length == 0 ? cat.Key : string.Format("{0} ({1})", cat.Key, string.Join(", ", cat.Value)), value = cat.Key }));

            return myInfo;
        }

        #endregion

        #endregion
    }
}
