// Stand-in for the notifications connector library (SmarterNotify.Connector), which cannot be had:
// the types the web interface's svcNotifications service answers with. Only what it uses.

namespace SmarterNotify.Connector
{
    /// <summary>
    /// Marks a web service the notifications product reads reminders from.
    /// </summary>
    public interface INotifyProvider
    {
    }
}
