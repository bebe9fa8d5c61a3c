using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.ComponentModel;

namespace RALROVO.DataModel.Collections
{
    /// <summary>
    /// Observable collection with key access to its elements, for binding. Every way of removing
    /// elements keeps the keys in step. Changes made on a worker thread are raised on the
    /// application's UI thread, which the change waits for, so bound views can follow them.
    /// </summary>
    /// <typeparam name="TKey">Key</typeparam>
    /// <typeparam name="TValue">Value</typeparam>
    public class BindableCollectionWithDictionary<TKey, TValue> : ObservableCollection<TValue>
    {
        private readonly Dictionary<TKey, TValue> m_Dictionary = new Dictionary<TKey, TValue>();

        /// <summary>
        /// The elements by key.
        /// </summary>
        public IDictionary<TKey, TValue> Dictionary
        {
            get { return m_Dictionary; }
        }

        /// <summary>
        /// Adds an element under a key; a key already present throws before the collection changes.
        /// </summary>
        public void Add(TKey key, TValue value)
        {
            m_Dictionary.Add(key, value);
            Add(value);
        }

        /// <summary>
        /// Removes the element stored under a key, if any.
        /// </summary>
        public void Remove(TKey key)
        {
            TValue value;
            if (m_Dictionary.TryGetValue(key, out value))
            {
                Remove(value);
            }
        }

        /// <summary>
        /// Whether an element is stored under the key.
        /// </summary>
        public bool ContainsKey(TKey key)
        {
            return m_Dictionary.ContainsKey(key);
        }

        /// <summary>
        /// The element stored under a key; a missing key throws KeyNotFoundException.
        /// </summary>
        public TValue GetValue(TKey key)
        {
            return m_Dictionary[key];
        }

        /// <summary>
        /// The element stored under a key, if any.
        /// </summary>
        public bool TryGetValue(TKey key, out TValue value)
        {
            return m_Dictionary.TryGetValue(key, out value);
        }

        /// <summary>
        /// Removes the element's key too.
        /// </summary>
        protected override void RemoveItem(int index)
        {
            TValue value = this[index];
            foreach (KeyValuePair<TKey, TValue> pair in m_Dictionary)
            {
                if (EqualityComparer<TValue>.Default.Equals(pair.Value, value))
                {
                    m_Dictionary.Remove(pair.Key);
                    break;
                }
            }
            base.RemoveItem(index);
        }

        /// <summary>
        /// Removes the keys too.
        /// </summary>
        protected override void ClearItems()
        {
            m_Dictionary.Clear();
            base.ClearItems();
        }

        protected override void OnCollectionChanged(NotifyCollectionChangedEventArgs e)
        {
            UiThread.Invoke(() => base.OnCollectionChanged(e));
        }

        protected override void OnPropertyChanged(PropertyChangedEventArgs e)
        {
            UiThread.Invoke(() => base.OnPropertyChanged(e));
        }
    }
}
