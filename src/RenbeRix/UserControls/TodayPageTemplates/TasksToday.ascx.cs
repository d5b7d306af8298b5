using System;
using System.Text;
using System.Web;
using System.Web.UI.WebControls;
using EvbeDex.Standards.Calendaring;
using RenbeRix.HelperClasses;
using Strings = RenbeRix.HelperClasses.Strings.Main.frmToday;

namespace RenbeRix.UserControls.TodayPageTemplates
{
	/// <summary>
	/// The today page's task panel: the user's tasks not yet completed, each with its due date and
	/// opening its task page.
	/// </summary>
	public class TasksToday : System.Web.UI.UserControl
	{
		protected Literal litTasks;

		protected override void OnLoad(EventArgs e)
		{
			base.OnLoad(e);
			EvbeDex.ZallaLio.MailStore.TaskData tasks = RemoteWrapper.GetTasks(Global.CurrentUser, Global.CurrentUser.domain, Global.CurrentUser.userName, "");
			StringBuilder html = new StringBuilder("<h3>").Append(GlobalStrings.Tasks).Append("</h3><ul>");
			int count = 0;
			foreach (EvbeDex.ZallaLio.MailStore.TaskEventData data in tasks.Events)
			{
				VCalendar cal = VCalendar.Parse(data.Data);
				Todo todo = cal.TodoList.Count > 0 ? cal.TodoList[0] : null;
				if (todo == null || todo.PercentComplete == 100 || todo.Status == EventStatus.Completed)
					continue;
				DateTime due = cal.Adjust(todo.Due, UserInformation.GetUserTimeZoneBias(todo.Due.Date));
				html.AppendFormat("<li><a href=\"{0}Main/frmTask.aspx?edit={1}\">{2}</a>{3}</li>", EvbeDex.Web.WebPath.VirtualAppPath, HttpUtility.UrlEncode(todo.UID),
					HttpUtility.HtmlEncode(todo.Summary), due.Year > 1900 ? " (" + due.ToShortDateString() + ")" : "");
				count++;
			}
			litTasks.Text = count == 0 ? "<h3>" + GlobalStrings.Tasks + "</h3><p>" + Strings.NoTasks + "</p>" : html.Append("</ul>").ToString();
		}
	}
}
