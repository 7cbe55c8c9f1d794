using System.Collections.Concurrent;
using System.Timers;

namespace MovieMaker.Common.Cache
{
    /// <summary>
    /// Keeps only the newest pushed item and hands it to the action on the next timer tick; older
    /// items are dropped.
    /// </summary>
    public class CacheStack<T>
    {
        private ConcurrentStack<T> cache;
        private System.Action<T> action;
        private Timer timer;

        public CacheStack(System.Action<T> action)
            : this(action, 100)
        {
        }

        /// <summary>
        /// Skips ticks while the action is running, because System.Timers.Timer can fire again on
        /// another thread.
        /// </summary>
        private bool isComplete = true;

        public CacheStack(System.Action<T> action, double sleep)
        {
            this.action = action;
            cache = new ConcurrentStack<T>();
            timer = new Timer();
            timer.Interval = sleep;
            timer.Elapsed += Timer_Elapsed;
            timer.Start();
        }

        private void Timer_Elapsed(object sender, ElapsedEventArgs e)
        {
            T data = default(T);
            lock (cache)
            {
                // Peeks and clears under Push's lock, so no newer item is cleared unseen, and tests
                // and sets the flag in the same step, so two ticks can't both pass.
                if (!isComplete || !cache.TryPeek(out data))
                {
                    return;
                }
                cache.Clear();
                isComplete = false;
            }
            try
            {
                if (action != null)
                {
                    action(data);
                }
            }
            finally
            {
                // An action that throws must not stop the items after it.
                isComplete = true;
            }

        }

        public void Push(T item)
        {
            lock (cache)
            {
                // Clearing first keeps at most one pending item.
                cache.Clear();
                cache.Push(item);
            }
        }
    }
}
