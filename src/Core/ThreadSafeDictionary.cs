/*
 * Wraps a Dictionary behind one ReaderWriterLockSlim, so many threads can read at once while each
 * write runs alone. Every member takes the lock, does its dictionary work and releases the lock in
 * finally, so an exception never leaves it held. Collection reads return copies, and missing keys
 * yield defaults instead of exceptions. A sequence of separate calls is not atomic: between
 * ContainsKey and the indexer another thread may change the entry. AddOrUpdate is the member that
 * checks and writes under one hold.
 */
using System;
using System.Collections.Generic;
using System.Threading;

namespace MovieMaker.Common.Core
{
    public class ThreadSafeDictionary<TK, TV>
    {
        /// <summary>
        /// The lock is created without recursion support, so members must not call each other while
        /// holding it.
        /// </summary>
        private ReaderWriterLockSlim _lock;

        private Dictionary<TK, TV> _innerData;

        public ThreadSafeDictionary()
        {
            _lock = new ReaderWriterLockSlim();
            _innerData = new Dictionary<TK, TV>();
        }

        public TV this[TK key]
        {
            get
            {
                _lock.EnterReadLock();
                try
                {
                    // A missing key returns default(TV), which cannot be told apart from a stored
                    // default. Use TryGetValue to tell the two apart.
                    return _innerData.ContainsKey(key) ? _innerData[key] : default(TV);
                }
                finally
                {
                    _lock.ExitReadLock();
                }
            }
            set
            {
                _lock.EnterWriteLock();
                try
                {
                    // The setter adds or overwrites without checking.
                    _innerData[key] = value;
                }
                finally
                {
                    _lock.ExitWriteLock();
                }

            }
        }

        public void Add(TK key, TV value)
        {
            _lock.EnterWriteLock();
            try
            {
                // A duplicate key is ignored silently, so the first value stays and nothing
                // reports the rejected one.
                if (!_innerData.ContainsKey(key))
                {
                    _innerData.Add(key, value);
                }
            }
            finally
            {
                _lock.ExitWriteLock();
            }
        }

        public bool Remove(TK key)
        {
            _lock.EnterWriteLock();
            try
            {
                if (!_innerData.ContainsKey(key))
                {
                    return false;
                }
                else
                {
                    _innerData.Remove(key);
                    return true;
                }
            }
            finally
            {
                _lock.ExitWriteLock();
            }
        }

        public int Count
        {
            get
            {
                _lock.EnterReadLock();
                try
                {
                    return _innerData.Count;
                }
                finally
                {
                    _lock.ExitReadLock();
                }
            }
        }

        public void AddOrUpdate(TK key, TV addValue)
        {
            // Only one thread at a time can hold the upgradeable lock, so the lookup and the
            // following write cannot be split by another writer. Plain readers can still run until
            // the write lock is entered.
            _lock.EnterUpgradeableReadLock();
            try
            {
                TV val;
                if (_innerData.TryGetValue(key, out val))
                {
                    // An equal value, compared with object.Equals, skips the write lock entirely.
                    if (!object.Equals(val, addValue))
                    {
                        _lock.EnterWriteLock();
                        try
                        {
                            _innerData[key] = addValue;
                        }
                        finally
                        {
                            _lock.ExitWriteLock();
                        }
                    }
                }
                else
                {
                    _lock.EnterWriteLock();
                    try
                    {
                        _innerData.Add(key, addValue);
                    }
                    finally
                    {
                        _lock.ExitWriteLock();
                    }
                }
            }
            finally
            {
                _lock.ExitUpgradeableReadLock();
            }
        }

        public bool ContainsKey(TK key)
        {
            _lock.EnterReadLock();
            try
            {
                return _innerData.ContainsKey(key);
            }
            finally
            {
                _lock.ExitReadLock();
            }
        }

        public bool ContainsValue(TV value)
        {
            _lock.EnterReadLock();
            try
            {
                // This scans every value, so its cost grows with Count.
                return _innerData.ContainsValue(value);
            }
            finally
            {
                _lock.ExitReadLock();
            }
        }

        public List<TV> GetAllItems()
        {
            _lock.EnterReadLock();
            try
            {
                // Returns a snapshot that callers can enumerate without holding the lock. Later
                // changes do not show up in it.
                return new List<TV>(_innerData.Values);
            }
            finally
            {
                _lock.ExitReadLock();
            }
        }

        public List<TK> GetAllKeys()
        {
            _lock.EnterReadLock();
            try
            {
                return new List<TK>(_innerData.Keys);
            }
            finally
            {
                _lock.ExitReadLock();
            }
        }

        public bool TryGetValue(TK key, out TV outValue)
        {
            _lock.EnterReadLock();
            try
            {
                return _innerData.TryGetValue(key, out outValue);
            }
            finally
            {
                _lock.ExitReadLock();
            }
        }

        public void Clear()
        {
            _lock.EnterWriteLock();
            try
            {
                _innerData.Clear();
            }
            finally
            {
                _lock.ExitWriteLock();
            }
        }

        ~ThreadSafeDictionary()
        {
            // The finalizer releases the lock's resources when the dictionary is collected.
            if (_lock != null)
                _lock.Dispose();
        }
    }
}
