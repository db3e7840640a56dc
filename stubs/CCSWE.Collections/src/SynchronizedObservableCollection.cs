// Stand-in for CCSWE.Collections' SynchronizedObservableCollection<T> (package not served): a locked list whose changes run on the creating thread's context.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Threading;

namespace CCSWE.Collections.ObjectModel
{
    /// <summary>
    /// Reads take a lock, so any thread may read. A change made on another thread is passed synchronously to the
    /// SynchronizationContext that created the collection (when there was one), so the change events reach bound
    /// views on their own thread and in step with the contents.
    /// </summary>
    public class SynchronizedObservableCollection<T> : IList<T>, IList, INotifyCollectionChanged, INotifyPropertyChanged
    {
        private readonly List<T> _items;
        private readonly object _sync = new object();
        private readonly SynchronizationContext _context = SynchronizationContext.Current;
        private readonly int _threadId = Thread.CurrentThread.ManagedThreadId;

        public SynchronizedObservableCollection() => _items = new List<T>();

        public SynchronizedObservableCollection(IEnumerable<T> collection) => _items = new List<T>(collection);

        public event NotifyCollectionChangedEventHandler CollectionChanged;
        public event PropertyChangedEventHandler PropertyChanged;

        public int Count { get { lock (_sync) return _items.Count; } }

        public T this[int index]
        {
            get { lock (_sync) return _items[index]; }
            set => Change(() =>
            {
                var old = _items[index];
                _items[index] = value;
                return new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Replace, value, old, index);
            }, false);
        }

        public void Add(T item) => Change(() =>
        {
            _items.Add(item);
            return new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Add, item, _items.Count - 1);
        });

        public void Insert(int index, T item) => Change(() =>
        {
            _items.Insert(index, item);
            return new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Add, item, index);
        });

        public void RemoveAt(int index) => Change(() =>
        {
            var old = _items[index];
            _items.RemoveAt(index);
            return new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Remove, old, index);
        });

        public bool Remove(T item)
        {
            bool removed = false;
            Change(() =>
            {
                int index = _items.IndexOf(item);
                if (index < 0) return null;
                _items.RemoveAt(index);
                removed = true;
                return new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Remove, item, index);
            });
            return removed;
        }

        public void Clear() => Change(() =>
        {
            _items.Clear();
            return new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Reset);
        });

        public bool Contains(T item) { lock (_sync) return _items.Contains(item); }

        public int IndexOf(T item) { lock (_sync) return _items.IndexOf(item); }

        public void CopyTo(T[] array, int arrayIndex) { lock (_sync) _items.CopyTo(array, arrayIndex); }

        /// <summary>Enumerates a snapshot, so other threads may change the collection meanwhile.</summary>
        public IEnumerator<T> GetEnumerator()
        {
            T[] snapshot;
            lock (_sync) snapshot = _items.ToArray();
            return ((IEnumerable<T>)snapshot).GetEnumerator();
        }

        /// <summary>
        /// Runs the change under the lock on the creating context, then raises the events there. A change that
        /// returns null changed nothing.
        /// </summary>
        private void Change(Func<NotifyCollectionChangedEventArgs> change, bool countChanges = true)
        {
            if (_context != null && Thread.CurrentThread.ManagedThreadId != _threadId)
            {
                _context.Send(_ => Change(change, countChanges), null);
                return;
            }

            NotifyCollectionChangedEventArgs args;
            lock (_sync) args = change();
            if (args == null) return;
            if (countChanges) PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(Count)));
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs("Item[]"));
            CollectionChanged?.Invoke(this, args);
        }

        bool ICollection<T>.IsReadOnly => false;
        bool IList.IsReadOnly => false;
        bool IList.IsFixedSize => false;
        bool ICollection.IsSynchronized => true;
        object ICollection.SyncRoot => _sync;
        object IList.this[int index] { get => this[index]; set => this[index] = (T)value; }
        int IList.Add(object value)
        {
            int index = -1;
            Change(() =>
            {
                _items.Add((T)value);
                index = _items.Count - 1;
                return new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Add, value, index);
            });
            return index;
        }
        bool IList.Contains(object value) => value is T item && Contains(item);
        int IList.IndexOf(object value) => value is T item ? IndexOf(item) : -1;
        void IList.Insert(int index, object value) => Insert(index, (T)value);
        void IList.Remove(object value) { if (value is T item) Remove(item); }
        void ICollection.CopyTo(Array array, int index) { lock (_sync) ((ICollection)_items).CopyTo(array, index); }
        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
    }
}
