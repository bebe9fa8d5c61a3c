using System.Collections;
using System.Collections.Generic;

namespace RALROVO.DataModel.Collections
{
    /// <summary>
    /// Handy collection allowing index and key access to the elements.
    /// We could use SortedList for this, but would need to create the key in a fixed other way...
    /// </summary>
    /// <typeparam name="TKey">Key</typeparam>
    /// <typeparam name="TValue">Value</typeparam>
    public class ListWithDictionary<TKey, TValue> : List<TValue>
    {
        #region Properties
        /// <summary>
        /// Dictionary containing all the elements too
        /// </summary>
        public Dictionary<TKey, TValue> Dictionary
        {
            get
            {
                return m_Dictionary;
            }
        }
        #endregion
        #region Fields
        // The internal dictionary
        private Dictionary<TKey, TValue> m_Dictionary = new Dictionary<TKey, TValue>();
        #endregion

        /// <summary>
        /// Add item and key to the list
        /// </summary>
        /// <param name="key">key</param>
        /// <param name="value">value</param>
        public void Add(TKey key, TValue value) 
        {
            // The dictionary is updated first, so a duplicate or null key throws before the list
            // changes. Only these keyed methods keep the list and the dictionary in step; the
            // inherited List members change the list alone.
            m_Dictionary.Add(key, value);
            base.Add(value);
        }

        /// <summary>
        /// Remove item by key from list
        /// </summary>
        /// <param name="key">key to remove from the list</param>
        public void Remove(TKey key) 
        {
            // A missing key throws KeyNotFoundException here, before anything is removed. The list
            // then drops the first element equal to the value, which can be an entry stored under
            // another key if values repeat.
            TValue value = m_Dictionary[key];
            m_Dictionary.Remove(key);
            base.Remove(value);
        }

        /// <summary>
        /// Clears both list and dictionary
        /// </summary>
        public new void Clear() 
        {
            m_Dictionary.Clear();
            base.Clear();
        }

        /// <summary>
        /// Whether the key given is in the collection
        /// </summary>
        /// <param name="key">key to be checked</param>
        /// <returns>true if it is in the dictionary</returns>
        public bool ContainsKey(TKey key) 
        {
            return m_Dictionary.ContainsKey(key);
        }

        /// <summary>
        /// Try to get the element by key
        /// </summary>
        /// <param name="key">key</param>
        /// <param name="value">found value, default of specific the type if none found</param>
        /// <returns>whether the key return a existing element</returns>
        public bool TryGetValue(TKey key, out TValue value)
        {
            value = default(TValue);
            if (m_Dictionary.ContainsKey(key))
            {
                value = m_Dictionary[key];
                return true;
            }
            return false;
        }

        /// <summary>
        /// Try to get the value, not taking into account whether exists or not
        /// </summary>
        /// <param name="key">key to get the value</param>
        /// <returns></returns>
        public TValue GetValue(TKey key) 
        {
            // Throws KeyNotFoundException for a missing key; use TryGetValue when the key may be
            // absent.
            return m_Dictionary[key];
        }
    }
}
