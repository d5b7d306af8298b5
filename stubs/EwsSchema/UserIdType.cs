// Stands in for the EWS schema proxy classes (Exchange Web Services types): written from the callers in src/RenbeRix/EWS/ only.
namespace EWS
{
    public class UserIdType
    {
        public string DisplayName { get; set; }
        public string PrimarySmtpAddress { get; set; }
    }
}
