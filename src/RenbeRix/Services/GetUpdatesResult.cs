/*
 * Fields start as empty strings, zero and false, except sessionTimeoutMessage, which starts null.
 */
using System.Web;

namespace RenbeRix.Services
{
    public class GetUpdatesResult
    {
        public string realTimeUpdateKey = "";
        public long realTimeUpdateVal = 0;
        public string reminderText = "";
        public string showReminderPopup = "";
        public string username = "";
        public string newMessages = "";
        public bool notLoggedIn = false;
        public string sessionTimeoutMessage;
    }
}
