/*
 * Checks the concurrency helpers: ThreadSafeDictionary's add rules and parallel updates,
 * EventQueue merging a burst into one call, CacheStack passing on only the newest item,
 * WatcherTimer batching file events and parsing frame names, and AsyncObservableCollection raising
 * its events on the calling thread. Timed checks wait with Wait.Until and then sleep past the
 * delay, so late extra calls would show up.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Threading;
using MovieMaker.Common.Base;
using MovieMaker.Common.Cache;
using MovieMaker.Common.Core;
using MovieMaker.Common.FileWatcher;
using Xunit;

namespace MovieMaker.Common.Tests
{
    public class ThreadingTests
    {
        [Fact]
        public void ThreadSafeDictionaryRules()
        {
            var dict = new ThreadSafeDictionary<string, int>();
            // A missing key reads as the default 0; Add keeps the first value of a duplicate key,
            // while AddOrUpdate overwrites.
            Assert.Equal(0, dict["missing"]);
            dict.Add("a", 1);
            dict.Add("a", 2);
            Assert.Equal(1, dict["a"]);
            dict.AddOrUpdate("a", 3);
            dict.AddOrUpdate("b", 4);
            Assert.Equal(3, dict["a"]);
            Assert.Equal(4, dict["b"]);
            Assert.False(dict.Remove("missing"));
            Assert.True(dict.Remove("b"));

            Parallel.For(0, 4, t =>
            {
                for (int i = 0; i < 250; i++)
                    dict.AddOrUpdate(t + "-" + i, i);
            });
            // Four threads add 250 distinct keys each, 1000 in all, plus the remaining "a", giving
            // 1001.
            Assert.Equal(1001, dict.Count);
        }

        [Fact]
        public void EventQueueMergesBurstAndClearDropsPending()
        {
            var calls = new ConcurrentQueue<object>();
            // Declared first so the handler can call back into the queue.
            EventQueue queue = null;
            queue = new EventQueue((s, e) =>
            {
                calls.Enqueue(e);
                if ("again".Equals(e))
                    queue.OnHandler(this, "queued while handling");
            }, 300);
            // Five identical events within the 300 ms delay are expected to reach the handler
            // once.
            for (int i = 0; i < 5; i++)
                queue.OnHandler(this, "same");
            Assert.True(Wait.Until(() => calls.Count > 0));
            Thread.Sleep(1000);
            Assert.Equal(new object[] { "same" }, calls.ToArray());

            queue.OnHandler(this, "dropped");
            // Clear drops the pending "dropped" event, so the count stays at one.
            queue.Clear();
            Thread.Sleep(1000);
            Assert.Single(calls);

            // An event raised from inside the handler must still be delivered later.
            queue.OnHandler(this, "again");
            Assert.True(Wait.Until(() => calls.Contains("queued while handling")));
        }

        [Fact]
        public void CacheStackHandsOnOnlyNewest()
        {
            var got = new ConcurrentQueue<int>();
            var stack = new CacheStack<int>(i =>
            {
                got.Enqueue(i);
                if (i == 0)
                    throw new InvalidOperationException("the action fails once");
            }, 200);
            // 0 is handled on its own and its handler throws; 1 to 3 arrive within 200 ms, so only
            // 3 is expected next, and the earlier failure must not stop it.
            stack.Push(0);
            Assert.True(Wait.Until(() => got.Count > 0));
            stack.Push(1);
            stack.Push(2);
            stack.Push(3);
            Assert.True(Wait.Until(() => got.Count > 1));
            Thread.Sleep(600);
            Assert.Equal(new[] { 0, 3 }, got.ToArray());
        }

        [Fact]
        public void WatcherTimerReportsBatchedChanges()
        {
            var reports = new ConcurrentQueue<ExtFileSystemEventArgs>();
            var timer = new WatcherTimer((s, e) => reports.Enqueue(e), 300);
            using (var dir = new TempDir())
            {
                for (int i = 0; i < 3; i++)
                    timer.OnFileChanged(this, new FileSystemEventArgs(WatcherChangeTypes.Changed, dir.Path, "12_3.png"));
                Assert.True(Wait.Until(() => reports.Count > 0));
                Thread.Sleep(1000);
                var report = Assert.Single(reports);
                Assert.Equal(12, report.StartNo);
                Assert.Equal(3, report.OffSet);
                // From the name "12_3.png", StartNo is 12, OffSet is 3, and Key is their sum, 15.
                Assert.Equal(15, report.Key);
                Assert.Equal(Path.Combine(dir.Path, "12_3.png"), report.FullPath);
                Assert.Equal("12_3.png", report.Name);

                using (var watcher = new FileSystemWatcher(dir.Path))
                {
                    // A real watcher feeds the timer through both Created and Changed.
                    watcher.Created += timer.OnFileChanged;
                    watcher.Changed += timer.OnFileChanged;
                    watcher.EnableRaisingEvents = true;
                    dir.File("4_5.png", "frame");
                    Assert.True(Wait.Until(() => reports.Any(r => r.StartNo == 4 && r.OffSet == 5)));
                }
            }
        }

        /// <summary>
        /// Created on the test thread, so its Dispatcher belongs to that thread.
        /// </summary>
        class Owner : DispatcherObject
        {
            public List<NotifyCollectionChangedAction> Got = new List<NotifyCollectionChangedAction>();

            public void OnChanged(object sender, NotifyCollectionChangedEventArgs e)
            {
                Got.Add(e.Action);
            }
        }

        [Fact]
        public void CollectionChangeReachesHandlersOfCallingThread()
        {
            var collection = new AsyncObservableCollection<int>();
            var plain = new List<NotifyCollectionChangedEventArgs>();
            var owner = new Owner();
            collection.CollectionChanged += (s, e) => plain.Add(e);
            collection.CollectionChanged += owner.OnChanged;
            collection.Add(7);
            // Both handlers are checked right after Add with no wait, so the events are expected
            // to run on the calling thread.
            Assert.Equal(NotifyCollectionChangedAction.Add, Assert.Single(plain).Action);
            Assert.Equal(7, plain[0].NewItems[0]);
            Assert.Equal(NotifyCollectionChangedAction.Add, Assert.Single(owner.Got));
        }
    }
}
