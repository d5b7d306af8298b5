// Stands in for the EWS schema proxy classes (Exchange Web Services types): written from the callers in src/RenbeRix/EWS/ only.
using System;
namespace EWS
{
    public class AttendeeType
    {
        public DateTime LastResponseTime { get; set; }
        public bool LastResponseTimeSpecified { get; set; }
        public EmailAddressType Mailbox { get; set; }
        public DateTime ProposedEnd { get; set; }
        public bool ProposedEndSpecified { get; set; }
        public DateTime ProposedStart { get; set; }
        public bool ProposedStartSpecified { get; set; }
        public ResponseTypeType ResponseType { get; set; }
        public bool ResponseTypeSpecified { get; set; }
    }
}
