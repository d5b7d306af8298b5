using System;
using System.Collections.Generic;
using System.Text;

namespace EvbeDex.Standards.Calendaring
{
    /// <summary>
    /// A VTIMEZONE: its TZID and its STANDARD/DAYLIGHT observances.
    /// </summary>
    [Serializable]
    public class VTimeZone
    {
        public string TZID = "";
        public List<VTimeZoneProp> RuleList = new List<VTimeZoneProp>();

        internal void Write(StringBuilder sb)
        {
            ContentLine.Write(sb, "BEGIN:VTIMEZONE");
            ContentLine.Write(sb, "TZID:" + TZID);
            foreach (VTimeZoneProp prop in RuleList)
                prop.Write(sb);
            ContentLine.Write(sb, "END:VTIMEZONE");
        }
    }
}
