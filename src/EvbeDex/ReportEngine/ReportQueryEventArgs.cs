using System;

namespace EvbeDex.ReportEngine
{
    public class ReportQueryEventArgs : EventArgs
    {
        public Report DataReport;

        public ReportQueryEventArgs(Report dataReport)
        {
            DataReport = dataReport;
        }
    }
}
