namespace EvbeDex.LicensingEx.ActivationService
{
    public class SendDataReminder
    {
        public string ReminderID = "";
        public string subject = "";
        public string body = "";
    }
}
