/*
 * Shared helpers for the tests: a logger that records entry levels, a private temp folder deleted
 * with its contents, and a polling wait with a timeout.
 */
using System;
using System.Collections.Concurrent;
using System.Diagnostics;
using System.IO;
using System.Threading;
using MovieMaker.LogFactory;
using MovieMaker.LogFactory.ITF;

namespace MovieMaker.Common.Tests
{
    /// <summary>
    /// The caller's logger: records what the library tells it.
    /// </summary>
    public class RecordingLog : ILog
    {
        /// <summary>
        /// A concurrent queue, so levels logged from other threads during the async HTTP tests can
        /// be enqueued while the test reads them.
        /// </summary>
        public ConcurrentQueue<LogType> Types { get; } = new ConcurrentQueue<LogType>();

        public void Log(LogType type, string message, Exception ex)
        {
            Types.Enqueue(type);
        }
    }

    /// <summary>
    /// A temp folder of the test's own, removed with everything in it.
    /// </summary>
    public sealed class TempDir : IDisposable
    {
        public string Path { get; } = System.IO.Path.Combine(System.IO.Path.GetTempPath(), "mmc-" + Guid.NewGuid().ToString("n"));

        public TempDir()
        {
            Directory.CreateDirectory(Path);
        }

        /// <summary>
        /// Without content, only the path is returned and nothing is created, which tests use for
        /// targets and missing files; with content, even "", parent folders such as "out/sub" are
        /// created and the file is written.
        /// </summary>
        public string File(string name, string content = null)
        {
            string file = System.IO.Path.Combine(Path, name);
            if (content != null)
            {
                Directory.CreateDirectory(System.IO.Path.GetDirectoryName(file));
                System.IO.File.WriteAllText(file, content);
            }
            return file;
        }

        public void Dispose()
        {
            Directory.Delete(Path, true);
        }
    }

    public static class Wait
    {
        /// <summary>
        /// Polls generously, since the machines are noisy.
        /// </summary>
        public static bool Until(Func<bool> condition, int timeoutMillis = 15000)
        {
            var watch = Stopwatch.StartNew();
            // The condition is checked before any wait, then every 20 ms, and false comes back
            // once more than timeoutMillis have passed.
            while (!condition())
            {
                if (watch.ElapsedMilliseconds > timeoutMillis)
                    return false;
                Thread.Sleep(20);
            }
            return true;
        }
    }
}
