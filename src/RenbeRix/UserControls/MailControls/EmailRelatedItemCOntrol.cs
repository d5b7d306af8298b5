using System;
using System.Linq;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using TaskData = EvbeDex.ZallaLio.MailStore.TaskData;
using EvbeDex.Common.Utilities;
using EvbeDex.Web.Controls;
using RenbeRix.HelperClasses;
using RenbeRix.HelperClasses.Misc;
using RenbeRix.HelperClasses.Users;
using ZallaLio.Config.Calendaring;
using EvbeDex.Standards.Calendaring;

namespace RenbeRix.UserControls.MailControls
{
    /// <summary>
    /// User control used to display any sort of related item to the email.
    /// </summary>
    public class EmailRelatedItemControl : Panel
    {
        /// <summary>
        /// Folder Name where the email is located
        /// </summary>
        public string FolderName;

        /// <summary>
        /// Message ID for which to search related items on
        /// </summary>
        public string MessageID;

        /// <summary>
        /// Initializes the control, also will see if they need to delete a task
        /// </summary>
        /// <param name="e">EventArgs to send along to the base</param>
        protected override void OnInit(EventArgs e)
        {
            base.OnInit(e);

            if (Page.IsPostBack && Page.Request.Form["__EVENTTARGET"] == UniqueID)
                DeleteTask(Page.Request.Form["__EVENTARGUMENT"]);
        }

        /// <summary>
        /// Actually deletes the task for the Task UID
        /// </summary>
        /// <param name="argumentText">Task UID to delete</param>
        private void DeleteTask(string argumentText)
        {
            TaskData tasks = RemoteWrapper.GetTasks(Global.CurrentUser, Global.CurrentUser.Domain, WebHelper.Current.ResourceOwnerUsername, "");
            tasks.Events = tasks.Events.Where(t => t.UID != argumentText).ToList();
            RemoteWrapper.UpdateTasks(Global.CurrentUser, Global.CurrentUser.Domain, WebHelper.Current.ResourceOwnerUsername, "", tasks);
        }

        /// <summary>
        /// Renders the contents of the control, doesn't actually fill the panel but lets you render it inside
        /// another surroudning panel.
        /// </summary>
        /// <param name="writer">Writer to output HTML to</param>
        protected override void RenderChildren(HtmlTextWriter writer)
        {
            var hasRelatedItems = false;
            var tasks = RemoteWrapper.GetTasks(Global.CurrentUser, Global.CurrentUser.Domain, WebHelper.Current.ResourceOwnerUsername, "");
            foreach (var evt in tasks.Events)
            {
                if (evt.AttachedMessageID.HasValue() && evt.AttachedMessageID.EqualsInvariant(MessageID))
                {
                    var vCal = VCalendar.Parse(evt.Data);
                    var todo = vCal.TodoList[0];
                    if (todo == null)
                        continue;

                    hasRelatedItems = true;

                    writer.Write("<div class='relateditem {0}'>", (todo.Status == EventStatus.Cancelled || todo.Status == EventStatus.Completed || todo.PercentComplete >= 100) ? " completed" : "");

                    var lnkDelete = new ButtonBarIcon
                        {
                            ClientSideScriptOnClick = Page.ClientScript.GetPostBackEventReference(this, todo.UID),
                            ID = Guid.NewGuid().ToString("n"),
                            ResourceIDGlobal = "@Delete"
                        };
                    Controls.Add(lnkDelete);
                    writer.Write("<h4><a href=\"javascript:OpenNewMessage('{2}', 600, 500)\"><span class='icon'></span>{0}: {1}</a></h4>", GlobalStrings.Task, HttpUtility.HtmlEncode(todo.Summary), "frmTask.aspx?popup=true&edit=" + todo.UID);
                    var details = new System.Collections.Generic.List<string>
                        {
                            string.Format("{0}: {1}", GlobalStrings.StartDate, vCal.Adjust(todo.DateStart, UserInformation.GetUserTimeZoneBias(todo.DateStart.Date))),
                            string.Format("{0}: {1}", GlobalStrings.DueDate, vCal.Adjust(todo.Due, UserInformation.GetUserTimeZoneBias(todo.Due.Date))),
                        };
                    string status = string.Empty;
                    switch (todo.Status)
                    {
                        case EventStatus.NotStarted:
                            status = GlobalStrings.NeedsAction;
                            break;
                        case EventStatus.InProgress:
                            status = GlobalStrings.InProcess;
                            break;
                        case EventStatus.Completed:
                            status = GlobalStrings.Completed;
                            break;
                        case EventStatus.Cancelled:
                            status = GlobalStrings.Canceled;
                            break;
                    }
                    details.Add(string.Format("{0}: {1}", GlobalStrings.Status, status));
                    writer.Write("<p>{0}</p>", string.Join("<br/>", details.ToArray()));
                    lnkDelete.RenderControl(writer);
                    writer.Write("</div>");
                }
            }

            if (!hasRelatedItems)
                writer.Write("<div class='NoItems NoItemsPadBottom'>{0}</div>", GlobalStrings.NoItemsInThisView);
        }
    }
}
