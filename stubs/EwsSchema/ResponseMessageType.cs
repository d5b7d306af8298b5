// Stands in for the EWS schema proxy classes (Exchange Web Services types): written from the callers in src/RenbeRix/EWS/ only.
namespace EWS
{
    public class ResponseMessageType
    {
        public ResponseClassType ResponseClass { get; set; }
        public ResponseCodeType ResponseCode { get; set; }
        public bool ResponseCodeSpecified { get; set; }
        public string MessageText { get; set; }
        public int DescriptiveLinkKey { get; set; }
        public bool DescriptiveLinkKeySpecified { get; set; }
    }
}
