using System;

namespace EvbeDex.ReportEngine.Definition
{
    /// <summary>
    /// A setting a report offers its viewer (such as Value1, the first plotted value).
    /// </summary>
    [Serializable]
    public class RptOption
    {
        public string Name = "";
        public bool Visible;
    }
}
