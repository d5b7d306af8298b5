/*
 * Edits two system-wide skin settings: the default skin and whether domains may choose their own.
 * The global mail settings object is fetched lazily through GlobalMailSettings. On first load it
 * fills the skin list and the checkbox. On save that same object is changed in place and written
 * back whole. Save also stores the chosen skin in a cookie and registers a script that reloads the
 * parent document, so the new skin appears.
 */
using System;
using System.Web;
using ZallaLio.Config.GlobalSettings;
using GlobalMailSettingsData = ZallaLio.Config.GlobalMailSettingsData;
using EvbeDex.Web;
using EvbeDex.Web.WebControls;
using EvbeDex.HyperControls;
using System.Web.UI;

namespace RenbeRix.SystemAdmin
{
    public class frmSkins : HelperClasses.CustomPage
    {
        protected MenuBar menuSkins;
        protected MenuItem btnSave;
        protected UpdatePanel UpdatePanel1;
        protected SettingsContainer SettingsContainer1;
        protected DropDownSetting lstSkins;
        protected CheckBoxSetting chkEnableDomainOverride;

        private GlobalMailSettingsData globalMailSettings;

        /// <summary>
        /// The fetched object is kept in globalMailSettings, so each request makes at most one
        /// remote call. The save handler changes this cached instance and then sends it back, so
        /// any other settings it holds are written back unchanged.
        /// </summary>
        private GlobalMailSettingsData GlobalMailSettings
        {
            get
            {
                if (globalMailSettings == null)
                {
                    globalMailSettings = HelperClasses.RemoteWrapper.GetGlobalMailSettings(Global.CurrentUser);
                }
                return globalMailSettings;
            }
        }

        protected override void OnInit(EventArgs e)
        {
            btnSave.Click += btnSave_Click;
            Load += frmSkins_Load;

            base.OnInit(e);
        }

        private void frmSkins_Load(object sender, EventArgs e)
        {
            Title = HelperClasses.GlobalStrings.Skins;

            if (!IsPostBack)
            {
                LoadSkins();
            }
        }

        private void LoadSkins()
        {
            // The text and value of each list item are both the skin name, so either can be
            // compared against the stored default.
            foreach (string skin in SkinXml.GetSTIF3Skins())
            {
                lstSkins.Items.Add(new System.Web.UI.WebControls.ListItem(skin, skin));
            }

            // The item whose text equals the stored default is selected. If no item matches, the
            // list keeps its normal initial selection. The break stops at the first match.
            foreach (System.Web.UI.WebControls.ListItem item in lstSkins.Items)
            {
                if (item.Text == GlobalMailSettings.SysAdminSettings.defaultSkin)
                {
                    lstSkins.SelectedValue = item.Text;
                    break;
                }
            }

            chkEnableDomainOverride.Checked = GlobalMailSettings.SysAdminSettings.allowSkinSettingForDomains;
        }

        private void btnSave_Click(object sender, EventArgs e)
        {
            if (!ValidateSettings())
            {
                return;
            }

            GlobalMailSettings.SysAdminSettings.allowSkinSettingForDomains = chkEnableDomainOverride.Checked;
            // The skin is saved by item text, while the cookie below uses the value; the two are
            // equal because LoadSkins builds each item from one string.
            GlobalMailSettings.SysAdminSettings.defaultSkin = lstSkins.SelectedItem.Text;
            HelperClasses.RemoteWrapper.SetGlobalMailSettings(Global.CurrentUser, GlobalMailSettings);

            // The cookie holds the chosen skin for ten days from now.
            Response.Cookies.Add(new HttpCookie("SM5Skin", lstSkins.SelectedItem.Value) { Expires = DateTime.Now.AddDays(10) });
            Session["Theme"] = null;
            ResultSuccess = HelperClasses.GlobalStrings.SettingsSaved;
            if (Session["Theme"] == null)
            {
                // The script reloads the parent document, with reload(true), so the surrounding
                // page picks up the new skin.
                ScriptManager.RegisterClientScriptBlock(Page, GetType(), "reload", "parent.document.location.reload(true);", true);
            }
        }
    }
}
