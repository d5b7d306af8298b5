using System;

namespace EvbeDex.Standards.Calendaring
{
    /// <summary>
    /// An ATTENDEE (or ORGANIZER): its address is a URI such as "mailto:user@example.com".
    /// ParticipationStatus (PARTSTAT) and Rsvp ("TRUE"/"FALSE") hold the values as written.
    /// </summary>
    [Serializable]
    public class Attendee
    {
        public string Address = "";
        public string CommonName = "";
        public RoleTypes Role = RoleTypes.REQ_PARTICIPANT;
        public string ParticipationStatus = "";
        public string Rsvp = "";

        public Attendee()
        {
        }

        public Attendee(string address)
        {
            Address = address;
        }

        public Attendee(string commonName, RoleTypes role, string address)
        {
            CommonName = commonName;
            Role = role;
            Address = address;
        }

        /// <summary>
        /// The address without its "mailto:" scheme.
        /// </summary>
        public string AddressStripped
        {
            get { return Address.StartsWith("mailto:", StringComparison.OrdinalIgnoreCase) ? Address.Substring(7) : Address; }
        }
    }
}
