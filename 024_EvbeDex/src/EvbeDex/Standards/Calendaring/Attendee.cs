using System;

namespace EvbeDex.Standards.Calendaring
{
    /// <summary>
    /// An ATTENDEE: its address is a URI such as "mailto:user@example.com".
    /// </summary>
    [Serializable]
    public class Attendee
    {
        public string Address = "";
        public string CommonName = "";

        public Attendee()
        {
        }

        public Attendee(string address)
        {
            Address = address;
        }
    }
}
