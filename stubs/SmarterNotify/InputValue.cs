// Stand-in for the notifications connector library (SmarterNotify.Connector), which cannot be had:
// the types the web interface's svcNotifications service answers with. Only what it uses.

namespace SmarterNotify.Connector
{
    /// <summary>
    /// A custom variable the notifications product sends with a request (the service reads none).
    /// </summary>
    public class InputValue
    {
    }
}
