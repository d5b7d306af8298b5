namespace RenbeRix.HelperClasses
{
    using System;
    using System.Threading;
    using System.Web;
    using System.Web.UI;

    /// <summary>
    /// Provides the ability to perform async processing on a threadpool
    /// </summary>
    public class AsyncProcess : IAsyncResult
    {
        /// <summary>
        /// Delegate for the worker thread
        /// </summary>
        /// <param name="state">State of the thread</param>
        public delegate void WorkerThread(Object state);

        /// <summary>
        /// Worker thread 
        /// </summary>
        private WorkerThread _workerThread;

        /// <summary>
        /// End thread
        /// </summary>
        private WorkerThread _endThread;

        /// <summary>
        /// Timeout thread
        /// </summary>
        private WorkerThread _timeoutThread;

        /// <summary>
        /// State of this object
        /// </summary>
        private Object _state;

        /// <summary>
        /// Page operations will occur on
        /// </summary>
        private Page _page;

        /// <summary>
        /// Callback object
        /// </summary>
        private AsyncCallback _cb;

        /// <summary>
        /// Whether or not we are completed
        /// </summary>
        private bool _isCompleted;

        /// <summary>
        /// Completion event object
        /// </summary>
        private ManualResetEvent _callCompleteEvent;

        /// <summary>
        /// Initializes a new instance of the <see cref="AsyncProcess" /> class
        /// </summary>
        /// <param name="page">Page the operations will occur on</param>
        /// <param name="workerThread">Worker thread</param>
        /// <param name="state">State of the thread</param>
        public AsyncProcess(Page page, WorkerThread workerThread, Object state)
        {
            _workerThread = workerThread;
            _page = page;
            // Registration only queues the work; ASP.NET starts it at the page's async point, and
            // the state passed here reaches beginHandler.
            page.RegisterAsyncTask(new PageAsyncTask(new BeginEventHandler(beginHandler), new EndEventHandler(endHandler), new EndEventHandler(timeoutHandler), state));
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="AsyncProcess" /> class
        /// </summary>
        /// <param name="page">Page the operations will occur on</param>
        /// <param name="workerThread">Worker thread</param>
        /// <param name="endThread">End thread</param>
        /// <param name="state">State of the thread</param>
        public AsyncProcess(Page page, WorkerThread workerThread, WorkerThread endThread, Object state)
        {
            _workerThread = workerThread;
            _page = page;
            _endThread = endThread;
            page.RegisterAsyncTask(new PageAsyncTask(new BeginEventHandler(beginHandler), new EndEventHandler(endHandler), new EndEventHandler(timeoutHandler), state));
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="AsyncProcess" /> class
        /// </summary>
        /// <param name="page">Page the operations will occur on</param>
        /// <param name="workerThread">Worker thread</param>
        /// <param name="endThread">End thread</param>
        /// <param name="timeoutThread">Timeout thread</param>
        /// <param name="state">State of the thread</param>
        public AsyncProcess(Page page, WorkerThread workerThread, WorkerThread endThread, WorkerThread timeoutThread, Object state)
        {
            _workerThread = workerThread;
            _page = page;
            _endThread = endThread;
            _timeoutThread = timeoutThread;
            page.RegisterAsyncTask(new PageAsyncTask(new BeginEventHandler(beginHandler), new EndEventHandler(endHandler), new EndEventHandler(timeoutHandler), state));
        }

        /// <summary>
        /// Handles beginning an operation
        /// </summary>
        /// <param name="sender">Sender of the begin happening</param>
        /// <param name="e">EventArgs - nothing will be here</param>
        /// <param name="cb">Callback</param>
        /// <param name="state">Thread state</param>
        /// <returns>AsyncResult</returns>
        private IAsyncResult beginHandler(Object sender, EventArgs e, AsyncCallback cb, Object state)
        {
            // The callback and state are stored before the thread starts, because the worker reads
            // _state and CompleteRequest calls _cb.
            _cb = cb;
            _state = state;
            ThreadStart workerStart = new ThreadStart(InternalWorkerThread);
            // Runs on a dedicated thread, not a pool thread; an exception thrown by the worker is
            // caught, so CompleteRequest is still reached.
            Thread worker = new Thread(workerStart);
            worker.Name = "AsyncProcessingThread";
            worker.Start();
            // Returns this object as the IAsyncResult, and ASP.NET waits on it until
            // CompleteRequest calls the callback.
            return this;
        }

        /// <summary>
        /// Handles end happening
        /// </summary>
        /// <param name="ar">AsyncResult for this object</param>
        private void endHandler(IAsyncResult ar)
        {
            if (_endThread != null)
            {
                // Runs on the page's request after the worker has finished and is given the same
                // state the worker received.
                _endThread(_state);
            }
        }

        /// <summary>
        /// Handles timeout happening
        /// </summary>
        /// <param name="ar">AsyncResult for this object</param>
        private void timeoutHandler(IAsyncResult ar)
        {
            if (_timeoutThread != null)
            {
                // Runs when the page's async timeout elapses before completion; the worker thread
                // is not stopped and may still finish later.
                _timeoutThread(_state);
            }
        }
        
        /// <summary>
        /// Operation processing on it's own thread
        /// </summary>
        private void InternalWorkerThread()
        {
            try
            {
                _workerThread(_state);
            }
            catch (Exception)
            {
                // Not rethrown, so the dedicated thread ends normally and completion is still signalled.
            }

            CompleteRequest();
        }

        /// <summary>
        /// Handles completing a request
        /// </summary>
        internal void CompleteRequest()
        {
            // The flag is set before the event, so a waiter woken by Set sees IsCompleted as true.
            _isCompleted = true;
            lock (this)
            {
                // The event exists only once AsyncWaitHandle has been read; the lock keeps
                // creation and Set from racing.
                if (_callCompleteEvent != null)
                {
                    _callCompleteEvent.Set();
                }
            }

            if (_cb != null)
            {
                // Invoked outside the lock, so ASP.NET continuing the page cannot deadlock against
                // a thread inside AsyncWaitHandle.
                _cb(this);
            }
        }

        /// <summary>
        /// Gets AsyncState for this object
        /// </summary>
        public Object AsyncState
        {
            get
            {
                return _state;
            }
        }

        /// <summary>
        /// Gets whether or not this is completed synchronously
        /// </summary>
        public bool CompletedSynchronously
        {
            get
            {
                // Always false, because the work runs on a separate thread.
                return false;
            }
        }

        /// <summary>
        /// Gets whether or not this has completed
        /// </summary>
        public bool IsCompleted
        {
            get
            {
                return _isCompleted;
            }
        }

        /// <summary>
        /// Gets the wait handle for async method invocations
        /// </summary>
        public WaitHandle AsyncWaitHandle
        {
            get
            {
                lock (this)
                {
                    if (_callCompleteEvent == null)
                    {
                        // Created on demand, already signalled when the work has finished, so a
                        // caller that reads this handle only after completion does not wait.
                        _callCompleteEvent = new ManualResetEvent(_isCompleted);
                    }

                    return _callCompleteEvent;
                }
            }
        }
    }
}
