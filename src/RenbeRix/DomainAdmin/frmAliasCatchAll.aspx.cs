/*
 * Lets a domain administrator pick which alias of the current user's domain is stored as the
 * domain's CatchAll setting, or pick none. On the first load the drop-down gets a "none" entry and
 * then each alias, and the stored value is preselected. On save, the domain settings are fetched
 * again, only CatchAll is replaced with the selected value, and the settings are written back. The
 * page then tells its parent window to refresh its grid and close the popup.
 */
using System;
using System.Linq;
using System.Security;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using ZallaLio.RemoteInterface;
using ZallaLio.RemoteInterface.DataClasses;
using RenbeRix.HelperClasses;
using RenbeRix.HelperClasses.Logs;

namespace RenbeRix.DomainAdmin
{
    public partial class frmAliasCatchAll : CustomPage
    {
        public string CatchAllWarning
        {
            // The warning is HTML-encoded so it can be placed straight into page markup.
            get { return HttpUtility.HtmlEncode(GlobalStrings.Warning_CatchAllNotRecommended); }
        }

        protected override void OnInit(EventArgs e)
        {
            SaveTextImageButton.Click += SaveTextImageButton_Click;
            Load += Page_Load;
            base.OnInit(e);
        }

        private void Page_Load(object sender, EventArgs e)
        {
            Title = GlobalStrings.SetCatchall;
            if (!IsPostBack)
                FillCatchAlls();
        }

        private void FillCatchAlls()
        {
            CatchAllDropDown.Items.Clear();
            // The empty value stands for no catch-all, and saving with it selected stores an empty
            // string.
            CatchAllDropDown.Items.Add(new ListItem("- " + GlobalStrings.None + " -", ""));

            // The display text keeps the alias's own case, but the value is lowercased. This lets
            // the lowercased stored setting match it when it is preselected.
            foreach (var newAlias in RemoteWrapper.ListAliases(Global.CurrentUser, Global.CurrentUser.Domain).OrderBy(p => p))
                CatchAllDropDown.Items.Add(new ListItem(newAlias + "@" + Global.CurrentUser.Domain, newAlias.ToLowerInvariant()));

            // If the fetch fails, CatchAll is null, or the stored value is not in the list, the
            // exception is swallowed and the "none" entry stays selected.
            try
            {
                DomainSettingsData ds = RemoteWrapper.GetDomainSettings(Global.CurrentUser, Global.CurrentUser.Domain);
                CatchAllDropDown.SelectedValue = ds.CatchAll.ToLowerInvariant();
            }
            catch { }
        }

        private void SaveTextImageButton_Click(object sender, EventArgs e)
        {
            // Settings are re-read when the button is clicked, so every other field keeps its
            // stored value.
            DomainSettingsData ds = RemoteWrapper.GetDomainSettings(Global.CurrentUser, Global.CurrentUser.Domain);
            ds.CatchAll = CatchAllDropDown.SelectedValue;

            RemoteWrapper.SetDomainSettings(Global.CurrentUser, Global.CurrentUser.Domain, ds);

            ScriptManager.RegisterStartupScript(Page, GetType(), "closewindow", "if (parent.UpdateGrid) { parent.UpdateGrid(); } ClosePopup();", true);
        }

      
    }
}
