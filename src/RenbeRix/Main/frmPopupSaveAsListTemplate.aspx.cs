/*
 * Popup that names and saves a mailing-list message template held in session under
 * "_TemplateToSave", which is created empty if absent. OK validates, applies the entered name,
 * saves the template and removes it from session before closing the popup.
 */
using System;
using ZallaLio.Config.MailingLists;
using EvbeDex.HyperControls;
using EvbeDex.Web;
using EvbeDex.Web.Controls;
using RenbeRix.HelperClasses;

namespace RenbeRix.Main
{
    public class frmPopupSaveAsListTemplate : CustomPage
    {
        protected ButtonBarIcon CancelButton;
        protected ButtonBarIcon OkButton;
        protected SettingsContainer SettingsContainer1;
        protected TextSetting TemplateNameSetting;

        /// <summary>
        /// Never returns null: on first read, a new MessageTemplate is stored when the session has
        /// none.
        /// </summary>
        public MessageTemplate TemplateToSave
        {
            get
            {
                if (Session[@"_TemplateToSave"] == null)
                    Session[@"_TemplateToSave"] = new MessageTemplate();

                return (MessageTemplate)Session[@"_TemplateToSave"];
            }
            set
            {
                Session[@"_TemplateToSave"] = value;
            }
        }

        protected override void OnInit(EventArgs e)
        {
            OkButton.Click += OkButton_Click;
            base.OnInit(e);
        }

        private void OkButton_Click(object sender, EventArgs e)
        {
            if (!ValidateSettings())
                return;

            TemplateToSave.Name = TemplateNameSetting.Text;

            RemoteWrapper.SaveMailListTemplate(Global.CurrentUser, TemplateToSave);
            // After this removal, the next use of the popup starts from a new, empty template
            // unless one is set again.
            Session.Remove(@"_TemplateToSave");
            ClientScriptProxy.Current.RegisterStartupScript(this, GetType(), @"closewindow", @"ClosePopup();", true);
        }

        protected void Page_Load(object sender, EventArgs e)
        {
            this.Title = GlobalStrings.SaveAs;
        }
    }
}
