/*
 * Picks which autodiscover task runs from the client's user-agent string.
 */
namespace RenbeRix.HelperClasses.AutoDiscover {
    public class TaskFactory {
        public static TaskBase CreateTask(string userAgent) {
            TaskBase task = null;

            // Checks run in order and the first match wins: Outlook 15 or 16 tokens give
            // OutlookTask, Office or Outlook 12 or 14 tokens give OutlookTask10, and anything else
            // gets TaskBase.
            if (userAgent.ContainsInvariant("outlook/16.0") || userAgent.ContainsInvariant("microsoft outlook 16.0") || userAgent.ContainsInvariant("outlook/15.0") || userAgent.ContainsInvariant("microsoft outlook 15.0"))
                task = new OutlookTask();
            else if (userAgent.ContainsInvariant("office/12") || userAgent.ContainsInvariant("microsoft office outlook 12") || userAgent.ContainsInvariant("office/14") || userAgent.ContainsInvariant("microsoft office outlook 14"))
                task = new OutlookTask10();
            else
                task = new TaskBase();

            return task;
        }
    }
}
