/*
 * Lets the current user edit their category list in a popup. The first load shows the stored
 * categories joined with ", ". On OK, the text is split on line breaks and commas, trimmed,
 * cleared of blanks and deduplicated before it is saved. The parent page is then told to reload,
 * and the popup closes.
 */
using System;
using System.Web.UI;
using System.Linq;
using System.Text;
using System.Collections.Generic;
using RenbeRix.HelperClasses;
using EvbeDex.Web.Controls;
using EvbeDex.HyperControls;
using EvbeDex.Common.Utilities;
using RenbeRix.HelperClasses.Misc;
using ZallaLio.RemoteInterface;
using EvbeDex.Common.Text;

namespace RenbeRix.Main {
    public class frmPopupContactCategories : CustomPage {
        protected ButtonBarIcon CancelTextImageButton;
        protected ButtonBarIcon OKImageButton;
        protected System.Web.UI.WebControls.Label lblScript;
        protected MultiLineTextSetting txtCategories;

        #region Web Form Designer generated code
        override protected void OnInit(EventArgs e) {
            OKImageButton.Click += OKImageButton_Click;
            Load += Page_Load;
            base.OnInit(e);
        }
        #endregion

        private void Page_Load(object sender, EventArgs e) {
            Title = GlobalStrings.MasterCategories;

            // Loading only on the first request keeps the user's edited text on postback, so OK
            // saves what they typed.
            if (!IsPostBack) {
                LoadUsersCategories();
            }
        }

        private void LoadUsersCategories() {
            string[] categories = RemoteWrapper.GetUsersCategories(Global.CurrentUser, Global.CurrentUser.EmailAddress);

            StringBuilder sb = new StringBuilder();
            for(int i = 0; i < categories.Length; i ++) {
                if(i > 0) {
                    sb.Append(", ");
                }
                sb.Append(categories[i]);
            }

            txtCategories.Text = sb.ToString();
        }

        private void OKImageButton_Click(object sender, EventArgs e) {
            string[] categories = GetCategories();

            // Remove dupes before saving
            categories = CleanCategories(categories);

            RemoteWrapper.SetUsersCategories(Global.CurrentUser, Global.CurrentUser.EmailAddress, categories);

            // Asks the opener to reload its section when it defines UpdateSection, then closes the
            // popup.
            Page.ClientScript.RegisterStartupScript(GetType(), "CLOSE", "if (parent.UpdateSection) parent.UpdateSection('reload');ClosePopup();", true);
        }

        /// <summary>
        /// Keeps the first spelling of each category, comparing trimmed lower-case text. "Work,
        /// work, Home" becomes "Work", "Home".
        /// </summary>
        private string[] CleanCategories(string[] categories) {

            Dictionary<string, int> dictionary = new Dictionary<string, int>();
            List<string> cleanedList = new List<string>();
            foreach(string category in categories) {
                string trimmedLowerCase = category.Trim().ToLowerInvariant();
                if(!dictionary.ContainsKey(trimmedLowerCase)) {
                    dictionary[trimmedLowerCase] = 0;
                    cleanedList.Add(category);
                }
            }

            return cleanedList.ToArray();
        }

        /// <summary>
        /// Carriage returns are removed so that Windows line breaks split like commas. Every piece
        /// is trimmed, and empty pieces, such as those from ",," or a trailing comma, are dropped.
        /// </summary>
        private string[] GetCategories() {
            String trimmednewText = txtCategories.Text.Replace("\r", "");

            List<string> userList = new List<string>();

            string[] allTags = trimmednewText.Split('\n', ',');

            for(int i = 0; i < allTags.Length; i ++) {
                allTags[i] = allTags[i].Trim();
                if(allTags[i].Length == 0)
                    continue;
                userList.Add(allTags[i]);

            }

            return userList.ToArray();
        }
    }
}
