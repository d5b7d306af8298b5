// Stands in for the EWS schema proxy classes (Exchange Web Services types): written from the callers in src/RenbeRix/EWS/ only.
namespace EWS
{
    public class UserOofSettings
    {
        public Duration Duration { get; set; }
        public ExternalAudience ExternalAudience { get; set; }
        public ReplyBody ExternalReply { get; set; }
        public ReplyBody InternalReply { get; set; }
        public OofState OofState { get; set; }
    }
}
