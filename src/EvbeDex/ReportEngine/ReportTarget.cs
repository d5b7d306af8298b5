namespace EvbeDex.ReportEngine
{
    /// <summary>
    /// Where a generated report is shown: as a file (print preview, e-mail), which needs its
    /// markup complete in itself, or in a page of the web interface (the pages set 1 for it).
    /// </summary>
    public enum ReportTarget
    {
        File = 0,
        WebDisplay = 1
    }
}
