using System;
using System.Collections.Generic;

namespace EvbeDex.Standards.Calendaring
{
    [Serializable]
    public class Alarms : List<Alarm>
    {
    }
}
