// Stand-in for the notifications connector library (SmarterNotify.Connector), which cannot be had:
// the types the web interface's svcNotifications service answers with. Only what it uses.

namespace SmarterNotify.Connector
{
    public class ReminderValuePair
    {
        public enum ReminderAttributes
        {
            Guid,
            Subject,
            Description,
            Type,
            RawDescription,
            SnoozeTime,
            Time
        }

        public ReminderAttributes Attribute;
        public string Value;

        public ReminderValuePair()
        {
        }

        public ReminderValuePair(ReminderAttributes attribute, string value)
        {
            Attribute = attribute;
            Value = value;
        }
    }
}
