// Stands in for the EWS schema proxy classes (Exchange Web Services types): written from the callers in src/RenbeRix/EWS/ only.
namespace EWS
{
    public class GetUserOofSettingsResponse
    {
        public ExternalAudience AllowExternalOof { get; set; }
        public bool AllowExternalOofSpecified { get; set; }
        public UserOofSettings OofSettings { get; set; }
        public ResponseMessageType ResponseMessage { get; set; }
    }
}
