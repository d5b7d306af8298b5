using System;
using System.Threading;
using System.Web;

namespace EvbeDex.ActiveSync
{
    /// <summary>
    /// The state of an ActiveSync request the handler answers asynchronously: the request's
    /// context, and ASP.NET's callback, called once when the request is completed.
    /// </summary>
    public class AsyncRequestState : IAsyncResult
    {
        public HttpContext _ctx;
        public DateTime Created = DateTime.UtcNow;

        private readonly AsyncCallback _cb;
        private readonly object _extraData;
        private readonly ManualResetEvent _completed = new ManualResetEvent(false);
        private bool _isCompleted;

        public AsyncRequestState(HttpContext ctx, AsyncCallback cb, object extraData)
        {
            _ctx = ctx;
            _cb = cb;
            _extraData = extraData;
        }

        public bool IsCompleted
        {
            get { return _isCompleted; }
        }

        public WaitHandle AsyncWaitHandle
        {
            get { return _completed; }
        }

        public object AsyncState
        {
            get { return _extraData; }
        }

        public bool CompletedSynchronously
        {
            get { return false; }
        }

        /// <summary>
        /// Completes the request: the first call signals the wait handle and calls back ASP.NET,
        /// later calls do nothing.
        /// </summary>
        public void CompleteRequest()
        {
            lock (this)
            {
                if (_isCompleted)
                    return;
                _isCompleted = true;
            }
            _completed.Set();
            if (_cb != null)
                _cb(this);
        }
    }
}
