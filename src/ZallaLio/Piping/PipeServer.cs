using System;
using System.IO;
using System.IO.Pipes;
using System.Text;
using System.Threading;

namespace ZallaLio.Piping
{
    /// <summary>
    /// Listens on a named pipe and raises <see cref="PipeMessage"/> once for every connection, with
    /// everything the client wrote before closing. Each message is handled on its own thread.
    /// </summary>
    public class PipeServer
    {
        public event DelegateMessage PipeMessage;
        public event LogDelegate LogEvent;

        /// <summary>
        /// Starts listening on a background thread and returns.
        /// </summary>
        public void Listen(string pipeName)
        {
            Thread thread = new Thread(() => ListenLoop(pipeName));
            thread.IsBackground = true;
            thread.Start();
        }

        private void ListenLoop(string pipeName)
        {
            NamedPipeServerStream pipe = null;
            while (true)
            {
                try
                {
                    if (pipe == null)
                    {
                        pipe = CreatePipe(pipeName);
                    }
                    pipe.WaitForConnection();
                    NamedPipeServerStream connected = pipe;
                    // The next instance is made before the connected one is released. On Unix the
                    // listening socket lives only while an instance exists, and a client queued in
                    // between would otherwise be lost.
                    pipe = CreatePipe(pipeName);
                    ThreadPool.QueueUserWorkItem(state => Read(connected));
                }
                catch (Exception ex)
                {
                    // An abort ends the thread when the process exits; it is not a pipe error.
                    if (!(ex is ThreadAbortException))
                    {
                        LogEvent?.Invoke("Pipe " + pipeName + " listener error: " + ex.Message, true);
                    }
                    if (pipe != null)
                    {
                        pipe.Dispose();
                        pipe = null;
                    }
                    Thread.Sleep(1000);
                }
            }
        }

        private static NamedPipeServerStream CreatePipe(string pipeName)
        {
            return new NamedPipeServerStream(pipeName, PipeDirection.In, NamedPipeServerStream.MaxAllowedServerInstances, PipeTransmissionMode.Byte);
        }

        private void Read(NamedPipeServerStream pipe)
        {
            string data;
            try
            {
                using (pipe)
                using (StreamReader reader = new StreamReader(pipe, Encoding.UTF8))
                {
                    data = reader.ReadToEnd();
                }
            }
            catch (Exception ex)
            {
                LogEvent?.Invoke("Unable to read from pipe: " + ex.Message, true);
                return;
            }
            try
            {
                PipeMessage?.Invoke(data);
            }
            catch (Exception ex)
            {
                LogEvent?.Invoke("Error handling pipe message: " + ex.Message, true);
            }
        }
    }
}
