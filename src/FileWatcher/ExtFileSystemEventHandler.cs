/*
 * The callback signature WatcherTimer uses to deliver ExtFileSystemEventArgs.
 */
namespace MovieMaker.Common.FileWatcher
{
    public delegate void ExtFileSystemEventHandler(object sender, ExtFileSystemEventArgs e);
}
