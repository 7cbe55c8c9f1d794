/*
 * Coalesces bursts of events into one handler call. OnHandler stores each distinct argument in a
 * set guarded by a mutex named per instance, then restarts a one-shot timer. When the timer fires,
 * OnTimer drains the set under that mutex and calls Handler once with the last argument in the
 * set's enumeration order. Any other arguments collected in the burst are dropped.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;

namespace MovieMaker.Common.Base
{
    /// <summary>
    /// EventQueue 队列出列
    /// </summary>
    public class EventQueue
    {
        private readonly string m_MutexName;
        Timer m_timer;
        public Action<object, object> Handler { get; private set; }
        int m_timeoutMillis = 50;
        HashSet<object> m_args = new HashSet<object>();
        DateTime last = System.DateTime.Now;

        protected EventQueue()
        {
            // A new GUID per instance gives each queue its own mutex name, so separate queues
            // never block one another.
            m_MutexName = Guid.NewGuid().ToString();
        }

        public EventQueue(Action<object, object> handler, int timerInterval) : this()
        {
            Handler = handler;
            m_timeoutMillis = timerInterval;
            // The timer starts disarmed and only OnHandler arms it.
            m_timer = new Timer(OnTimer, null, Timeout.Infinite, Timeout.Infinite);
        }


        /// <summary>
        /// 清空队列
        /// </summary>
        public void Clear()
        {
            Mutex mtx = new Mutex(false, m_MutexName);
            mtx.WaitOne();
            m_args.Clear();
            mtx.ReleaseMutex();
            mtx.Dispose();
        }


        public void OnHandler(object sender, object e)
        {
            Mutex mtx = new Mutex(false, m_MutexName);
            mtx.WaitOne();
            if (!m_args.Contains(e))
                m_args.Add(e);
            mtx.ReleaseMutex();
            mtx.Dispose();
            // Each call pushes the deadline back. With a 50 ms interval and calls every 30 ms, the
            // handler runs 50 ms after the last call.
            m_timer.Change(m_timeoutMillis, Timeout.Infinite);
        }

        void OnTimer(object state)
        {
            List<object> pendingArgs = new List<object>();
            Mutex mtx = new Mutex(false, m_MutexName);
            mtx.WaitOne();
            pendingArgs.AddRange(m_args);
            m_args.Clear();
            mtx.ReleaseMutex();
            mtx.Dispose();
            if (pendingArgs.Count == 0)
                return;
            Handler?.Invoke(this, pendingArgs.LastOrDefault());
            pendingArgs.Clear();
        }
    }
}
