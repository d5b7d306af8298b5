/*
 * Lists system message templates in a grid sorted by key, with each row linking to the edit page
 * for its key. The grid is rebuilt on the first request, on the refresh link and on the grid's own
 * regenerate event. After each rebuild the messages tab count is set to the number of bound rows.
 * The messages view is hidden on the first request for users who are not system admins and are not
 * impersonating. An edit-mode flag is kept in ViewState.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ZallaLio.Config.GlobalSettings;
using RenbeRix.HelperClasses;
using EvbeDex.HyperControls;

namespace RenbeRix.SystemAdmin
{
    /// <summary>
    /// System messages list codebehind
    /// </summary>
    public partial class frmSystemMessagesSettings : CustomPage
    {
        protected bool EditMode
        {
            get
            {
                // A missing ViewState entry reads as false.
                object obj = ViewState["__EditMode"];
                return (obj != null) && ((bool)obj);
            }
            set { ViewState["__EditMode"] = value; }
        }

        protected override void OnInit(EventArgs e)
        {
            // The name of a client-side function that the tab strip calls on tab change.
            TabStrip.Options.TabChanged = "TabChanged";
            lnkRefresh.Click += lnkRefresh_Click;
            Load += Page_Load;
            SystemMessagesGrid.RegenerateGrid += SystemMessagesGridOnRegenerateGrid;

            base.OnInit(e);
        }

        protected void Page_Load(object sender, EventArgs e)
        {
            Title = GlobalStrings.SystemMessages;

            contextSysMessages.CreateContext(SystemMessagesGrid, btnEdit);

            if (!IsPostBack)
            {
                SystemMessagesGridOnRegenerateGrid(sender, e);

                // Visibility is set only on the first request.
                SetVisibility();
            }
        }

        private void lnkRefresh_Click(object sender, EventArgs e)
        {
            SystemMessagesGridOnRegenerateGrid(sender, e);
        }

        private void SystemMessagesGridOnRegenerateGrid(object sender, EventArgs args)
        {
            SystemMessagesGrid.Columns = new List<HGDataColumn>
            {
                new HGUrlColumn("Key", string.Format("{0}SystemAdmin/frmEditSystemMessage.aspx?Key={{0}}", VPath)),
                new HGDataColumn("Key", GlobalStrings.Name),
                new HGDataColumn("Subject", GlobalStrings.Subject),
                new HGDataColumn("SenderName", GlobalStrings.DisplayName),
                new HGDataColumn("SenderEmail", GlobalStrings.FromAddress)
            };

            // Double-clicking a row opens the URL of the first column.
            SystemMessagesGrid.DoubleClickUrlColumn = (HGUrlColumn)SystemMessagesGrid.Columns[0];
            SystemMessagesGrid.DoubleClickCallback = "DoubleClick";
            
            var systemMessages = RemoteWrapper.GetSystemMessages(Global.CurrentUser);
            // Rows are ordered by Key and reduced to four properties whose names match the column
            // fields.
            var data = from m in systemMessages.OrderBy(m =>m.Key) select new {m.Key, m.Subject, m.SenderName, m.SenderEmail};

            SystemMessagesGrid.QuickBind(data.ToList());

            // Counted from the grid's rows after binding, not from the source list.
            MessagesTab.Count = SystemMessagesGrid.rowIds.Count;
        }

        private string TrimIfNeccesary(string oldString)
        {
            // Converts HTML to plain text and cuts anything over 100 characters to 100 plus "...".
            // For example 150 characters become 103.
            string returnValue = EvbeDex.ZallaLio.MailStore.HtmlConverter.HtmlToPlainText(oldString);

            if (returnValue.Length > 100)
                return returnValue.Substring(0, 100) + "...";
            return returnValue;
        }

        private void SetVisibility()
        {
            // Both conditions must hold before the panel is hidden.
            if (!Global.CurrentUser.SecurityFlags.IsSystemAdmin && !Global.IsImpersonating)
            {
                PageViewSystemMessages.Visible = false;
            }
        }

        private void LoadSettings()
        {
        }
    }
}
