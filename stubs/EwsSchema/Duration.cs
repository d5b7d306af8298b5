// Stands in for the EWS schema proxy classes (Exchange Web Services types): written from the callers in src/RenbeRix/EWS/ only.
using System;
namespace EWS
{
    public class Duration
    {
        public DateTime EndTime { get; set; }
        public DateTime StartTime { get; set; }
    }
}
