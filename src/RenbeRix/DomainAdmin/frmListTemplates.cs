/*
 * Lists mailing-list message templates in a grid with delete and refresh actions.
 * TemplatesGridOnRegenerateGrid rebuilds the columns and rebinds the data every time it runs: on
 * the first request, on the grid's RegenerateGrid event, from the refresh link and after a delete.
 * Domain admins get all templates sorted by owner and then name, plus an owner column. Other users
 * get only the templates returned for them, sorted by name. The Contents column shows a plain-text
 * preview of each template, cut to 100 characters.
 */
using System;
using System.Linq;
using System.Web.UI;
using EvbeDex.HyperControls;
using EvbeDex.Web;
using EvbeDex.Web.Controls;
using RenbeRix.HelperClasses;

namespace RenbeRix.DomainAdmin
{
    public class frmListTemplates : CustomPage
    {
        protected ButtonBarIcon NewTemplateIcon;
        protected UpdatePanel TemplateButtonPanel;
        protected ButtonBarEditIcon EditTemplateIcon;
        protected ButtonBarDeleteIcon DeleteTemplateIcon;
        protected HyperPager TemplatePager;
        protected UpdatePanel GridPanel;
        protected System.Web.UI.WebControls.LinkButton RefreshGridButton;
        protected HyperGrid TemplatesGrid;

        protected override void OnInit(EventArgs e)
        {
            base.OnInit(e);

            DeleteTemplateIcon.Click += DeleteTemplateIconOnClick;
            RefreshGridButton.Click += RefreshGridButtonOnClick;
            TemplatesGrid.RegenerateGrid += TemplatesGridOnRegenerateGrid;
        }

        private void RefreshGridButtonOnClick(object sender, EventArgs args)
        {
            // A refresh is simply a full rebuild of the columns and data.
            TemplatesGridOnRegenerateGrid(sender, args);
        }

        private void DeleteTemplateIconOnClick(object sender, EventArgs args)
        {
            try
            {
                // Deletes the templates whose rows are checked, using the IDs bound into the
                // checkbox column, then rebuilds the grid so the removed rows disappear.
                RemoteWrapper.DeleteMailListMessageTemplates(Global.CurrentUser, TemplatesGrid.CheckedRowIntegers);
                TemplatesGridOnRegenerateGrid(sender, args);
            }
            catch (Exception)
            {
                ResultFailure = GlobalStrings.FailedToSaveSettings;
                return;
            }
        }

        private void TemplatesGridOnRegenerateGrid(object sender, EventArgs args)
        {
            // Clearing first means each call starts from an empty column set instead of adding a
            // second copy of every column.
            TemplatesGrid.Columns.Clear();
            // The template ID is placed into the script call, so ID 7 gives
            // javascript:PopupCompose('edittemplate',7), which opens the editor for that template.
            TemplatesGrid.Columns.Add(new HGUrlColumn("ID", "javascript:PopupCompose('edittemplate',{0})"));
            // LastColumn is the URL column added just above, so this cast holds only while this
            // line directly follows that Add.
            TemplatesGrid.DoubleClickUrlColumn = (HGUrlColumn)TemplatesGrid.LastColumn;

            TemplatesGrid.Columns.Add(new HGCheckBoxColumn("ID"));
            TemplatesGrid.Columns.Add(new HGDataColumn("Name", GlobalStrings.Name));
            // The owner column appears only for domain admins, who are also the only users given
            // templates from every owner.
            if (Global.CurrentUser.securityFlags.IsDomainAdmin)
                TemplatesGrid.Columns.Add(new HGDataColumn("OwnerUsername", GlobalStrings.Owner));
            TemplatesGrid.Columns.Add(new HGDataColumn("Contents", Strings.DomainAdmin.frmListTemplates.Contents));

            IOrderedEnumerable<ZallaLio.Config.MailingLists.MessageTemplate> templates = Global.CurrentUser.securityFlags.IsDomainAdmin
                ? RemoteWrapper.GetAllMessageTemplates(Global.CurrentUser).OrderBy(m => m.OwnerUsername).ThenBy(m => m.Name)
                : RemoteWrapper.GetMessageTemplatesForUser(Global.CurrentUser).OrderBy(sm => sm.Name);
            // Projects each template onto the field names the columns bind to; ButtonDelete is
            // always an empty string.
            var templatesData = templates.Select(m => new
                                                       {
                                                           m.ID,
                                                           m.Name,
                                                           m.OwnerUsername,
                                                           Contents = TrimIfNeccesary(m.Text),
                                                           ButtonDelete = string.Empty
                                                       });

            // ToList runs the deferred sort and projection here, which calls TrimIfNeccesary once
            // for each template.
            TemplatesGrid.QuickBind(templatesData.ToList());
        }

        /// <summary>
        /// The HTML is converted to plain text before measuring, so the limit counts visible
        /// characters rather than markup. A 150-character text returns its first 100 characters
        /// plus "...", 103 in all, while 100 characters or fewer come back unchanged.
        /// </summary>
        private string TrimIfNeccesary(string oldString)
        {
            var plainText = EvbeDex.ZallaLio.MailStore.HtmlConverter.HtmlToPlainText(oldString);
            if (plainText.Length > 100)
                return plainText.Substring(0, 100) + "...";
            return plainText;
        }

        protected void Page_Load(object sender, EventArgs e)
        {
            // Postbacks rebuild the grid only through the delete, refresh and RegenerateGrid
            // handlers.
            if (!IsPostBack)
                TemplatesGridOnRegenerateGrid(sender, e);
        }
    }
}
