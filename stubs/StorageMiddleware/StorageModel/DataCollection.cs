// Stand-in for the storage driver middleware (a device): see README.md, Stand-ins.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Linq;

namespace StorageModel
{
    /// <summary>
    /// Items of the machine's state that reload from the data provider when it reports a change.
    /// </summary>
    public class DataCollection<T> : IEnumerable<T>, INotifyCollectionChanged
    {
        private readonly Func<IEnumerable<T>> _load;

        internal DataCollection(Func<IEnumerable<T>> load)
        {
            _load = load;
        }

        public IReadOnlyList<T> Items { get; private set; } = new List<T>();

        public event NotifyCollectionChangedEventHandler CollectionChanged;

        public void StorageDataProvider_DataChanged(object sender, EventArgs e)
        {
            Items = (_load() ?? Enumerable.Empty<T>()).ToList();
            CollectionChanged?.Invoke(this, new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Reset));
        }

        public IEnumerator<T> GetEnumerator() => Items.GetEnumerator();

        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
    }
}
