namespace EvbeDex.LicensingEx.ActivationService
{
    /// <summary>
    /// The activation server's answer to a usage report, with reminders to show the admin.
    /// </summary>
    public class SendDataResult
    {
        public bool Result;
        public SendDataReminder[] Reminders = new SendDataReminder[0];
    }
}
