namespace ZallaLio.Piping
{
    /// <summary>
    /// Receives a log line from <see cref="PipeServer"/> or <see cref="PipeClient"/>. notify is true
    /// when the other end of the pipe should be told as well; a failed send is never flagged, since
    /// telling the other end would need another send.
    /// </summary>
    public delegate void LogDelegate(string text, bool notify);
}
