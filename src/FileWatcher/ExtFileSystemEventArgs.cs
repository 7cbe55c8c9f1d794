/*
 * File-system event arguments that also carry two integers, StartNo and OffSet, along with their
 * sum exposed as Key.
 */
using System.IO;

namespace MovieMaker.Common.FileWatcher
{
    public class ExtFileSystemEventArgs : FileSystemEventArgs
    {
        public int StartNo { get; set; }
        public int OffSet { get; set; }
        /// <summary>
        /// Computed on every read. With StartNo 12 and OffSet 3, Key is 15.
        /// </summary>
        public int Key { get { return StartNo + OffSet; } }
        public ExtFileSystemEventArgs(WatcherChangeTypes changeType, string directory, string name)
          : base(changeType, directory, name)
        {
        }

        public ExtFileSystemEventArgs(WatcherChangeTypes changeType, string directory, string name, int index, int offset) : this(changeType, directory, name)
        {
            this.StartNo = index;
            this.OffSet = offset;
        }
    }
}
