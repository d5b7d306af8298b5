namespace EvbeDex.ReportEngine
{
    public delegate void ReportQueryEventHandler(object sender, ReportQueryEventArgs args);
}
