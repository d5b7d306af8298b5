/*
 * Edits one mailing-list subscriber field definition, meaning its name and default value, inside a
 * popup. Page_Load loads the definition named by the "id" query value on every request, or starts
 * a new one when id is not positive. On first display it copies the values into the two text
 * settings. Save writes the settings back onto that loaded object and sends it through
 * RemoteWrapper. Cancel and a successful save both close the popup with a startup script.
 */
using System;
using System.Web;
using System.Web.UI;
using ZallaLio.Config.Exceptions;
using ZallaLio.Config.MailingLists;
using EvbeDex.HyperControls;
using EvbeDex.Web.Controls;
using RenbeRix.HelperClasses;
using static RenbeRix.HelperClasses.Strings.DomainAdmin;

namespace RenbeRix.DomainAdmin
{
    public class frmListSubscriberField : CustomPage
    {
        private SubscriberFieldDefinition _theFieldDefinition;

        protected ButtonBarIcon CancelIcon;
        protected ButtonBarIcon SaveIcon;
        protected SettingsContainer Settings;
        protected TextSetting NameSetting;
        protected TextSetting DefaultValueSetting;

        protected override void OnInit(EventArgs e)
        {
            base.OnInit(e);
            SaveIcon.Click += new EventHandler(SaveIcon_Click);
            CancelIcon.Click += new EventHandler(CancelIcon_Click);
        }

        protected void Page_Load(object sender, EventArgs e)
        {
            Title = GlobalStrings.SubscriberField;

            int id = Request.QueryInt("id");
            // The definition is reloaded on postbacks as well, so the Save handler fills an object
            // that still carries the stored ID (or a new one when id is 0 or missing).
            _theFieldDefinition = id > 0 ? RemoteWrapper.GetMailListSubscriberFieldDefinition(Global.CurrentUser, id) : new SubscriberFieldDefinition();

            // Binding only on first display stops a postback from overwriting what the user typed
            // before Save reads the text settings.
            if (!IsPostBack)
            {
                BindForm();
            }
        }

        private void CancelIcon_Click(object sender, EventArgs e)
        {
            ScriptManager.RegisterStartupScript(this, GetType(), "closepopup", "ClosePopup();", true);
        }

        private void SaveIcon_Click(object sender, EventArgs e)
        {
            // When validation fails, nothing is saved and the popup stays open.
            if (!ValidateSettings())
                return;

            try
            {
                _theFieldDefinition.Name = NameSetting.Text;
                _theFieldDefinition.DefaultValue = DefaultValueSetting.Text;
                RemoteWrapper.SaveMailListSubscriberFieldDefinition(Global.CurrentUser, _theFieldDefinition);
            }
            catch (EvbeDex.ZallaLio.MailStore.NameInUseException)
            {
                ResultFailure = RenbeRix.HelperClasses.Strings.DomainAdmin.frmListSubscriberField.NameInUse;
            }
            catch (Exception)
            {
                ResultFailure = GlobalStrings.FailedToSaveSettings;
            }

            // Either catch block sets ResultFailure, so the popup closes only when the save did
            // not throw.
            if (string.IsNullOrEmpty(ResultFailure))
            {
                ScriptManager.RegisterStartupScript(this, GetType(), "closepopup", "ClosePopup();", true);
            }
        }

        private void BindForm()
        {
            DefaultValueSetting.Text = _theFieldDefinition.DefaultValue;
            NameSetting.Text = _theFieldDefinition.Name;
        }
    }
}
