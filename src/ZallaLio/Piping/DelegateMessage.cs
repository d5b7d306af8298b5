namespace ZallaLio.Piping
{
    /// <summary>
    /// Receives one message read from a pipe by <see cref="PipeServer"/>.
    /// </summary>
    public delegate void DelegateMessage(string data);
}
