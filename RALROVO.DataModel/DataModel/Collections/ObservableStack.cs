using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.Specialized;

namespace RALROVO.DataModel.Collections
{
    /// <summary>
    /// Stack that raises CollectionChanged after each change. Every change is reported as a Reset
    /// with no item or index, so bound lists rebuild fully. The event runs on the thread that made
    /// the change.
    /// </summary>
    public class ObservableStack<T>: IEnumerable<T>, IEnumerable, INotifyCollectionChanged
    {
        /// <summary>
        /// Gets the number of elements contained in the Stack<T>.
        /// </summary>
        public int Count
        {
            get
            {
                return m_Stack.Count;
            }
        }
        /// <summary>
        /// The internal stack
        /// </summary>
        private Stack<T> m_Stack;

        /// <summary>
        /// Default constructor
        /// </summary>
        public ObservableStack()
        {
            m_Stack = new Stack<T>();
        }

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="capacity">initial stack capacity</param>
        public ObservableStack(Int32 capacity)
        {
            m_Stack = new Stack<T>(capacity);
        }

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="collection">initial collection with which the stack is to be initialized</param>
        public ObservableStack(IEnumerable<T> collection)
        {
            // The collection's elements are pushed in order, so its last element ends up on top
            // and is popped first.
            m_Stack = new Stack<T>(collection);
            this.RaiseCollectionChanged(new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Reset));
        }

        /// <summary>
        /// Inserts an object at the top of the stack
        /// </summary>
        /// <param name="item"></param>
        public void Push(T item)
        {
            m_Stack.Push(item);
            this.RaiseCollectionChanged(new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Reset));
        }

        /// <summary>
        /// Removes and returns the object at the top of the stack
        /// </summary>
        /// <returns></returns>
        public T Pop()
        {
            // Pop on an empty stack throws InvalidOperationException before any event is raised.
            T returnValue = m_Stack.Pop();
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
        /// Returns an enumerator that iterates through the ObservableStack<T>.
        /// </summary>
        /// <returns>An IEnumerator<T> for the ObservableStack<T>.</returns>
        public IEnumerator<T> GetEnumerator()
        {
            // Enumerates from top to bottom, which is the order Pop would return the items.
            return m_Stack.GetEnumerator();
        }
        
        /// <summary>
        /// Returns an enumerator that iterates through a collection.
        /// </summary>
        /// <returns>An IEnumerator object that can be used to iterate through the collection.</returns>
        IEnumerator IEnumerable.GetEnumerator()
        {
            return m_Stack.GetEnumerator();
        }
        #endregion

    }
}
