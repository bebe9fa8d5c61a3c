using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.Specialized;

namespace RALROVO.DataModel.Collections
{
    /// <summary>
    /// Queue that raises CollectionChanged after each change. Every change is reported as a Reset
    /// with no item or index, so bound lists rebuild fully. The event runs on the thread that made
    /// the change.
    /// </summary>
    public class ObservableQueue<T>: IEnumerable<T>, IEnumerable, INotifyCollectionChanged
    {
        /// <summary>
        /// Gets the number of elements contained in the Queue<T>.
        /// </summary>
        public int Count
        {
            get
            {
                return m_Queue.Count;
            }
        }
        /// <summary>
        /// The internal queue
        /// </summary>
        private Queue<T> m_Queue;

        /// <summary>
        /// Default constructor
        /// </summary>
        public ObservableQueue()
        {
            m_Queue = new Queue<T>();
        }

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="capacity">initial queue capacity</param>
        public ObservableQueue(Int32 capacity)
        {
            // A negative capacity throws ArgumentOutOfRangeException.
            m_Queue = new Queue<T>(capacity);
        }

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="collection">initial collection with which the queue is to be initialized</param>
        public ObservableQueue(IEnumerable<T> collection)
        {
            m_Queue = new Queue<T>(collection);
            this.RaiseCollectionChanged(new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Reset));
        }

        /// <summary>
        /// Adds an item to the end of the queue
        /// </summary>
        /// <param name="item">The item to be added</param>
        public void Enqueue(T item)
        {
            m_Queue.Enqueue(item);
            this.RaiseCollectionChanged(new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Reset));
        }

        /// <summary>
        /// Removes and returns the object at the beginning of the queue
        /// </summary>
        /// <returns>The object that is removed from the beginning of the queue</returns>
        public T Dequeue()
        {
            // Dequeue on an empty queue throws InvalidOperationException before any event is
            // raised.
            T returnValue = m_Queue.Dequeue();
            this.RaiseCollectionChanged(new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Reset));
            return returnValue;
        }
        #region INotifyCollectionChanged
        /// <summary>
        /// Collection changed event for inherited notification.
        /// </summary>
        public event NotifyCollectionChangedEventHandler CollectionChanged;

        /// <summary>
        /// Raises NotifyCollectionChangedEventHandler with the given args.
        /// </summary>
        /// <param name="notifyCollectionChangedEventArgs">notification args</param>
        private void RaiseCollectionChanged(NotifyCollectionChangedEventArgs notifyCollectionChangedEventArgs)
        {
            if (this.CollectionChanged != null)
            {
                this.CollectionChanged(this, notifyCollectionChangedEventArgs);
            }
        }
        #endregion
        #region IEnumerable
        /// <summary>
        /// Returns an enumerator that iterates through the ObservableQueue<T>.
        /// </summary>
        /// <returns>An IEnumerator<T> for the ObservableQueue<T>.</returns>
        public IEnumerator<T> GetEnumerator()
        {
            // Enumerates from front to back. Changing the queue during enumeration makes the
            // enumerator throw.
            return m_Queue.GetEnumerator();
        }
        
        /// <summary>
        /// Returns an enumerator that iterates through a collection.
        /// </summary>
        /// <returns>An IEnumerator object that can be used to iterate through the collection.</returns>
        IEnumerator IEnumerable.GetEnumerator()
        {
            return m_Queue.GetEnumerator();
        }
        #endregion

    }
}
