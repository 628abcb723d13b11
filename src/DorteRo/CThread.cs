using System;
using System.Threading;

namespace DorteRo
{
    /// <summary>
    /// A worker thread that hands itself to its delegate. The delegate waits through Sleep, which
    /// also watches a stop event, so Stop ends the worker even while it waits without limit.
    /// </summary>
    public class CThread
    {
        public delegate void ThreadMethod(CThread thread);

        /// <summary>
        /// Thrown out of Sleep once Stop is called, to unwind the delegate; Run catches it.
        /// </summary>
        private class StopException : Exception
        {
        }

        private Thread m_Thread;
        private ThreadMethod m_Method;
        private ManualResetEvent m_StopEvent = new ManualResetEvent(false);
        private ManualResetEvent m_StartedEvent = new ManualResetEvent(false);

        /// <summary>
        /// The state object is accepted for the callers' form; nothing reads it.
        /// </summary>
        public CThread(bool bBackground, ThreadPriority priority, ThreadMethod method, object state)
        {
            m_Method = method;
            m_Thread = new Thread(Run);
            m_Thread.IsBackground = bBackground;
            m_Thread.Priority = priority;
        }

        /// <summary>
        /// Starts the thread in the given apartment; with bWaitUntilRunning the call returns only
        /// once the delegate has begun.
        /// </summary>
        public void Start(bool bWaitUntilRunning, ApartmentState apartmentState)
        {
            m_Thread.SetApartmentState(apartmentState);
            m_Thread.Start();
            if (bWaitUntilRunning)
            {
                m_StartedEvent.WaitOne();
            }
        }

        /// <summary>
        /// Waits until one of the handles is set or the timeout passes (-1 waits without limit).
        /// Returns the index of the handle that was set, or -1 when the timeout passed.
        /// </summary>
        public int Sleep(int millisecondsTimeout, params WaitHandle[] waitHandles)
        {
            WaitHandle[] allHandles = new WaitHandle[waitHandles.Length + 1];
            allHandles[0] = m_StopEvent;
            waitHandles.CopyTo(allHandles, 1);

            int nIndex = WaitHandle.WaitAny(allHandles, millisecondsTimeout);
            if (nIndex == 0)
            {
                throw new StopException();
            }
            if (nIndex == WaitHandle.WaitTimeout)
            {
                return -1;
            }
            return nIndex - 1;
        }

        /// <summary>
        /// Sets the stop event; with bWait the call returns only once the thread has ended.
        /// </summary>
        public void Stop(bool bWait)
        {
            m_StopEvent.Set();
            if (bWait && m_Thread.IsAlive)
            {
                m_Thread.Join();
            }
        }

        private void Run()
        {
            m_StartedEvent.Set();
            try
            {
                m_Method(this);
            }
            catch (StopException)
            {
            }
        }
    }
}
