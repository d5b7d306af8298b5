using System;

namespace EvbeDex.ZallaLio.Remoting
{
    /// <summary>
    /// A chart of a ReportingReport. No caller reads or writes a member of it.
    /// </summary>
    [Serializable]
    public class ReportingChart
    {
    }
}
