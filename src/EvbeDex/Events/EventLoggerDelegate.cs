namespace EvbeDex.Events
{
    public delegate void EventLoggerDelegate(string operationLog, int logLevel);
}
