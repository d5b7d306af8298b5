namespace RenbeRix.Main
{
    using System;
    using System.Linq;
    using System.Web;
    using EvbeDex.Common.Utilities;
    using EvbeDex.Common.XSS;
    using EvbeDex.Standards.Calendaring;
    using EvbeDex.Web.Controls;
    using EvbeDex.Web.WebControls;
    using RenbeRix.HelperClasses;
    using RenbeRix.HelperClasses.Misc;
    using RenbeRix.HelperClasses.Users;

    /// <summary>
    /// Shows one task read-only, as the TasksView panel's list links it (query "guid" the task's UID, "user" its
    /// owner), with an Edit action that opens it on frmTask.
    /// </summary>
    public class frmTaskView : CustomPage
    {
        protected MenuBar menuTaskView;
        protected MenuItem btnEdit;
        protected TiledItem tiledTask;
        protected TiledItem tiledNotes;

        protected void Page_Load(object sender, EventArgs e)
        {
            this.Title = GlobalStrings.Task;
            string uid = Request.QueryString["guid"] ?? "";
            string owner = Request.QueryString["user"] ?? WebHelper.Current.ResourceOwnerUsername;
            var tasks = RemoteWrapper.GetTasks(Global.CurrentUser, Global.CurrentUser.Domain, owner, "");
            var data = tasks.Events.FirstOrDefault(t => t.UID == uid);
            if (data == null)
            {
                // An unknown task leaves the page with empty tiles and no edit action.
                btnEdit.Visible = false;
                return;
            }
            var vCal = VCalendar.Parse(data.Data);
            var todo = vCal.TodoList[0];
            this.Title = HttpUtility.HtmlEncode(todo.Summary);
            this.tiledTask.HeaderText = GlobalStrings.Task;
            this.tiledTask.AddSubHeader(GlobalStrings.Subject, HttpUtility.HtmlEncode(todo.Summary));
            this.tiledTask.AddSubHeader(GlobalStrings.StartDate, vCal.Adjust(todo.DateStart, UserInformation.GetUserTimeZoneBias(todo.DateStart.Date)).ToString());
            this.tiledTask.AddSubHeader(GlobalStrings.DueDate, vCal.Adjust(todo.Due, UserInformation.GetUserTimeZoneBias(todo.Due.Date)).ToString());
            string status = todo.Status == EventStatus.Completed ? GlobalStrings.Completed : todo.Status == EventStatus.InProgress ? GlobalStrings.InProcess
                : todo.Status == EventStatus.Cancelled ? GlobalStrings.Canceled : GlobalStrings.NeedsAction;
            this.tiledTask.AddSubHeader(GlobalStrings.Status, status);
            this.tiledNotes.HeaderText = GlobalStrings.Notes;
            this.tiledNotes.BodyText = todo.Description.HasValue() ? HttpUtility.HtmlEncode(todo.Description).Replace("\n", "<br />") : GlobalStrings.NA;
            string href = EvbeDex.Web.WebPath.VirtualAppPath + "Main/frmTask.aspx?popup=true&edit=" + HttpUtility.UrlEncode(uid);
            btnEdit.ClientSideCommand = "OpenNewMessage('" + XSSHelper.SanitizeForScript(href) + "', 600, 500)";
        }
    }
}
