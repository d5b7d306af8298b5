namespace RenbeRix.UserControls
{
    using System;
    using System.Text;
    using System.Web;
    using System.Web.UI;
    using EvbeDex.Standards.Calendaring;
    using RenbeRix.HelperClasses;
    using RenbeRix.HelperClasses.Misc;

    /// <summary>
    /// The related-items list that frmContactView declares as relatedItems: the owner's events and tasks whose
    /// calendar data names the contact's address (as organizer or attendee), each linking to its edit page.
    /// </summary>
    public class RelatedItems : UserControl
    {
        private string html = string.Empty;

        public void DisplayRelatedItemsForAddress(string address)
        {
            var sb = new StringBuilder();
            if (address.HasValue())
            {
                var mailto = "mailto:" + address;
                var cal = RemoteWrapper.GetCalendarEvents(Global.CurrentUser, Global.CurrentUser.Domain, WebHelper.Current.ResourceOwnerUsername, "");
                foreach (ZallaLio.Config.Calendaring.CalendarEventData ev in cal.Events)
                {
                    if (ev.Data != null && ev.Data.IndexOf(mailto, StringComparison.OrdinalIgnoreCase) >= 0)
                        Append(sb, GlobalStrings.Event, VCalendar.Parse(ev.Data).EventList.Count > 0 ? VCalendar.Parse(ev.Data).EventList[0].Summary : ev.UID, "Calendar/frmEvent.aspx?edit=" + ev.UID);
                }
                var tasks = RemoteWrapper.GetTasks(Global.CurrentUser, Global.CurrentUser.Domain, WebHelper.Current.ResourceOwnerUsername, "");
                foreach (var t in tasks.Events)
                {
                    if (t.Data != null && t.Data.IndexOf(mailto, StringComparison.OrdinalIgnoreCase) >= 0)
                        Append(sb, GlobalStrings.Task, VCalendar.Parse(t.Data).TodoList.Count > 0 ? VCalendar.Parse(t.Data).TodoList[0].Summary : t.UID, "frmTask.aspx?popup=true&edit=" + t.UID);
                }
            }
            html = sb.Length > 0 ? sb.ToString() : string.Format("<div class='NoItems'>{0}</div>", GlobalStrings.NoItemsInThisView);
        }

        private static void Append(StringBuilder sb, string kind, string summary, string url)
        {
            sb.AppendFormat("<div class='relateditem'><a href=\"javascript:OpenNewMessage('{0}', 600, 500)\">{1}: {2}</a></div>", HttpUtility.HtmlAttributeEncode(url), kind, HttpUtility.HtmlEncode(summary));
        }

        protected override void Render(HtmlTextWriter writer)
        {
            writer.Write(html);
        }
    }
}
