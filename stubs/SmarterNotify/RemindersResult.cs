// Stand-in for the notifications connector library (SmarterNotify.Connector), which cannot be had:
// the types the web interface's svcNotifications service answers with. Only what it uses.

namespace SmarterNotify.Connector
{
    public class RemindersResult
    {
        public bool Result;
        public int ResultCode;
        public string Message;
        public System.Collections.Generic.List<ReminderValue> Reminders;
    }
}
