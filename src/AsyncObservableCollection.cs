/*
 * An observable collection whose change notices reach each subscriber on the right thread.
 * Handlers whose target is a WPF DispatcherObject owned by another thread get a Reset notice
 * posted to that object's dispatcher. All other handlers run at once on the calling thread with
 * the original change, so worker threads can edit the collection while bound views update on their
 * UI threads.
 */
using System;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.Threading;
using System.Windows.Threading;

namespace MovieMaker.Common
{
    /// <summary>
    /// 异步操作结果集合
    /// </summary>
    /// <typeparam name="T"></typeparam>
    public class AsyncObservableCollection<T> : ObservableCollection<T>
    {
        private SynchronizationContext synchronizationContext = SynchronizationContext.Current;

        public AsyncObservableCollection()
        {

        }

        public AsyncObservableCollection(System.Collections.Generic.IEnumerable<T> list) : base(list)
        {

        }
        public override event NotifyCollectionChangedEventHandler CollectionChanged;

        protected override void OnCollectionChanged(NotifyCollectionChangedEventArgs e)
        {
            NotifyCollectionChangedEventHandler notifyChanged = CollectionChanged;
            if (notifyChanged != null)
            {
                foreach (NotifyCollectionChangedEventHandler handler in notifyChanged.GetInvocationList())
                {
                    // Static handlers have a null Target and non-WPF targets fail the cast, so
                    // both fall through to the direct call below.
                    DispatcherObject dispatcherObject = handler.Target as DispatcherObject;
                    if (dispatcherObject != null)
                    {
                        Dispatcher dispatcher = dispatcherObject.Dispatcher;
                        if (dispatcher != null && !dispatcher.CheckAccess())
                        {
                            // The posted call runs later, when the collection may have changed
                            // again, so it sends Reset rather than e. The view then re-reads every
                            // item instead of applying an index-based change that may be stale.
                            dispatcher.BeginInvoke(
                                (Action)(() => handler.Invoke(this,
                                    new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Reset))),
                                DispatcherPriority.DataBind);
                            continue;
                        }
                    }
                    handler(this, e);
                }
            }
        }
    }
}
