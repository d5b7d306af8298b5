/*
 * Edits one mailing-list message template. OnInit reads the "id" query value, loads that template
 * through RemoteWrapper when it is positive or starts an empty one otherwise, and wires the Save
 * and Cancel buttons. On the first request BindForm offers subscriber field placeholders and the
 * unsubscribe link as editor variables, then copies the template's name, subject and text into the
 * form. Saving copies the form back onto the same template object, sends it to RemoteWrapper and
 * returns to the template list; a failed save stays on the page with an error message.
 */
using System;
using System.Collections.Generic;
using System.Web;
using System.Web.UI;
using EvbeDex.HyperControls;
using EvbeDex.Web.Controls;
using RenbeRix.HelperClasses;
using RenbeRix.HelperClasses.Skinning;

namespace RenbeRix.DomainAdmin
{
    public class frmListTemplate : CustomPage
    {
        protected UpdatePanel ButtonPanel;
        protected ButtonBarIcon SaveIcon;
        protected ButtonBarIcon CancelIcon;
        protected SettingsContainer MessagesSettings;
        protected TextSetting NameSetting;
        protected TextSetting SubjectSetting;
        protected RenbeRix.UserControls.RadEditorEx MessageEditor;

        /// <summary>
        /// A positive value selects an existing template; any other value makes OnInit start a new,
        /// empty one.
        /// </summary>
        private int templateId;
        /// <summary>
        /// Loaded in OnInit on every request, postbacks included, so SaveIconOnClick writes into a
        /// freshly loaded object and keeps whatever fields the form does not edit.
        /// </summary>
        private ZallaLio.Config.MailingLists.MessageTemplate theTemplate;

        protected override void OnInit(EventArgs e)
        {
            base.OnInit(e);

            SaveIcon.Click += SaveIconOnClick;
            CancelIcon.Click += CancelIconOnClick;
            templateId = Request.QueryInt("id");
            theTemplate = templateId > 0 ? RemoteWrapper.GetMessageTemplateForList(Global.CurrentUser, templateId) : new ZallaLio.Config.MailingLists.MessageTemplate();

            PrometheusHelper.Setup(MessageEditor, this, Request.Browser);
        }

        private void CancelIconOnClick(object sender, EventArgs args)
        {
            Response.Redirect(string.Format("{0}DomainAdmin/frmListTemplates.aspx", VPath));
        }

        private void SaveIconOnClick(object sender, EventArgs args)
        {
            if (!ValidateSettings())
                return;

            theTemplate.Name = NameSetting.Text;
            theTemplate.Subject = SubjectSetting.Text;
            theTemplate.Text = MessageEditor.Content;
            // An existing owner is kept when a template is edited; only a template without an
            // owner, such as a new one, is given the current user.
            if (string.IsNullOrEmpty(theTemplate.OwnerUsername))
                theTemplate.OwnerUsername = Global.CurrentUser.userName;

            try
            {
                RemoteWrapper.SaveMailListTemplate(Global.CurrentUser, theTemplate);
            }
            catch (Exception)
            {
                ResultFailure = GlobalStrings.FailedToSaveSettings;
                return;
            }

            Response.Redirect(string.Format("{0}DomainAdmin/frmListTemplates.aspx", VPath));
        }

        protected void Page_Load(object sender, EventArgs e)
        {
            // Binding only on the first request keeps a postback from overwriting what the user
            // typed before SaveIconOnClick reads the controls.
            if (!IsPostBack)
            {
                BindForm();
            }
        }

        private void BindForm()
        {
            List<ZallaLio.Config.MailingLists.SubscriberFieldDefinition> mailListSubscriberFieldDefinitions = RemoteWrapper.GetMailListSubscriberFieldDefinitions(Global.CurrentUser);
            foreach (ZallaLio.Config.MailingLists.SubscriberFieldDefinition field in mailListSubscriberFieldDefinitions)
            {
                // Each subscriber field becomes a placeholder wrapped in hashes, labelled with its
                // name; a field named City is offered as "#City#".
                MessageEditor.Variables.Add(string.Format("#{0}#", field.Name), field.Name);
            }

            MessageEditor.Variables.Add("#UnsubscribeLink#", GlobalStrings.UnsubscribeLinkVariable);

            NameSetting.Text = theTemplate.Name;
            SubjectSetting.Text = theTemplate.Subject;
            MessageEditor.Content = theTemplate.Text;
        }
    }
}
