using System;
using System.Collections.Generic;

namespace EvbeDex.ReportEngine.Definition
{
    /// <summary>
    /// A setting a report offers its viewer (such as MaxRows, Sort, Chart, Value1, GroupBy, Dates)
    /// and the values it may take.
    /// </summary>
    [Serializable]
    public class UserOption
    {
        public string Name = "";
        public bool Visible;
        public List<string> Values = new List<string>();
    }
}
