using System;
using System.IO.Pipes;
using System.Text;

namespace ZallaLio.Piping
{
    /// <summary>
    /// Sends one message per connection to a named pipe that a <see cref="PipeServer"/> listens on.
    /// Under Mono a named pipe is a Unix domain socket.
    /// </summary>
    public class PipeClient
    {
        public event LogDelegate LogEvent;

        /// <summary>
        /// Connects to the pipe on this machine, waiting up to timeout milliseconds for a listener,
        /// writes the message as UTF-8 and closes. Returns false when the message could not be sent.
        /// </summary>
        public bool Send(string message, string pipeName, int timeout)
        {
            try
            {
                using (NamedPipeClientStream pipe = new NamedPipeClientStream(".", pipeName, PipeDirection.Out))
                {
                    pipe.Connect(timeout);
                    byte[] buffer = Encoding.UTF8.GetBytes(message);
                    pipe.Write(buffer, 0, buffer.Length);
                    pipe.Flush();
                }
                return true;
            }
            catch (Exception ex)
            {
                LogEvent?.Invoke("Unable to send to pipe " + pipeName + ": " + ex.Message, false);
                return false;
            }
        }
    }
}
