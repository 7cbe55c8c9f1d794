/*
 * Debounces file-change events. OnFileChanged records each changed full path and restarts a
 * one-shot timer. When the timer fires, OnTimer drains the paths and calls the handler once per
 * file, parsing two numbers from each file name. The mutex name "FSW" is fixed and named mutexes
 * are system-wide, so every instance shares it.
 */
using System.Collections.Generic;
using System.IO;
using System.Threading;

namespace MovieMaker.Common.FileWatcher
{
    public class WatcherTimer
    {
        Timer m_timer;
        private ExtFileSystemEventHandler m_fswHandler;
        private int TimeoutMillis = 50;
        private FileSystemWatcher m_watcher = new FileSystemWatcher();
        HashSet<string> m_files = new HashSet<string>();
        public WatcherTimer(ExtFileSystemEventHandler watchHandler)
        {
            m_timer = new Timer(OnTimer, null, Timeout.Infinite, Timeout.Infinite);
            m_fswHandler = watchHandler;
        }

        public WatcherTimer(ExtFileSystemEventHandler watchHandler, int timerInterval)
        {
            m_timer = new Timer(OnTimer, null, Timeout.Infinite, Timeout.Infinite);
            TimeoutMillis = timerInterval;
            m_fswHandler = watchHandler;
        }

        public void OnFileChanged(object sender, FileSystemEventArgs e)
        {
            Mutex mtx = new Mutex(false, "FSW");
            mtx.WaitOne();
            if (!m_files.Contains(e.FullPath))
                m_files.Add(e.FullPath);
            mtx.ReleaseMutex();
            mtx.Dispose();

            // Each event pushes the timer deadline back, so the handler runs only after a quiet
            // interval.
            m_timer.Change(TimeoutMillis, Timeout.Infinite);
        }

        void OnTimer(object state)
        {
            List<string> WatchedFiles = new List<string>();
            Mutex mtx = new Mutex(false, "FSW");
            mtx.WaitOne();
            WatchedFiles.AddRange(m_files);
            m_files.Clear();
            mtx.ReleaseMutex();
            mtx.Dispose();
            foreach (string s in WatchedFiles)
            {
                var name = Path.GetFileName(s);
                // For "12_3.png" the split gives "12", "3" and "png", so StartNo is 12 and OffSet
                // is 3. A name without two leading numeric parts makes int.Parse throw, which ends
                // this drain at that file.
                var nums = name.Split('_', '.');
                m_fswHandler.Invoke(this, new ExtFileSystemEventArgs(WatcherChangeTypes.Changed, Path.GetDirectoryName(s), name, int.Parse(nums[0]), int.Parse(nums[1])));
            }
        }
    }
}
