/*
 * Wraps a non-generic Queue in first-in, first-out order and also remembers the object enqueued
 * most recently; collection, enumeration and cloning calls go straight to the inner queue.
 */
using System;
using System.Collections;

namespace RALROVO.EvaluationEngine {
    public class RALROVOQueue : ICollection, ICloneable {
        private Queue m_queue;
        /// <summary>
        /// Last object passed to Enqueue. Dequeue and Clear leave it set, so it can refer to an
        /// object that is no longer queued.
        /// </summary>
        private object m_youngest;
        public object YoungestItem { get { return m_youngest; } }
        /// <summary>
        /// Queue.Peek throws InvalidOperationException when the queue is empty, so check Count
        /// first.
        /// </summary>
        public object OldestItem { get { return m_queue.Peek (); } }

        #region Constructors
        public RALROVOQueue(int capacity) {
            m_queue = new Queue(capacity);
            m_youngest = null;
        }
        public RALROVOQueue() {
            m_queue = new Queue();
            m_youngest = null;
        }
        #endregion
        #region Queue interface
        public void Enqueue(object obj) {
            m_queue.Enqueue(obj);
            m_youngest = obj;
        }
        public void Dequeue() { m_queue.Dequeue(); }
        public void Clear() { m_queue.Clear(); }
        public object Peek() { return m_queue.Peek(); }
        #endregion
        #region ICollection Members

        public bool IsSynchronized { get { return m_queue.IsSynchronized; } }
        public int Count { get { return m_queue.Count; } }

        public void CopyTo(Array array, int index) { m_queue.CopyTo(array, index); }
        public object SyncRoot { get { return m_queue.SyncRoot; } }

        #endregion

        #region IEnumerable Members

        public IEnumerator GetEnumerator() { return m_queue.GetEnumerator(); }
        #endregion
        #region ICloneable interface
        /// <summary>
        /// Returns a shallow copy of the inner Queue, which does not carry YoungestItem.
        /// </summary>
        public object Clone() { return m_queue.Clone(); }
        #endregion
    }
}
