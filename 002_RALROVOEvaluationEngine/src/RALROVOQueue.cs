/*
 * Wraps a FIFO Queue and also remembers the item most recently enqueued. Only Enqueue updates
 * YoungestItem, and Dequeue and Clear leave it as it was. OldestItem and Peek both read the head
 * without removing it, and the ICollection members pass straight through to the inner queue.
 */
using System;
using System.Collections;

namespace RALROVO.EvaluationEngine
{
	public class RALROVOQueue : ICollection, ICloneable
	{
		#region private data fields
		private Queue m_queue;
		private object m_youngest;
		#endregion

		#region public properties
		public object YoungestItem{get{return m_youngest;}}
		/// <summary>
		/// Like Peek, this throws InvalidOperationException when the queue is empty.
		/// </summary>
		public object OldestItem{get{return m_queue.Peek();}}
		#endregion

		#region public construction
		public RALROVOQueue(int capacity)
		{
			m_queue=new Queue(capacity);
			m_youngest=null;
		}
		public RALROVOQueue()
		{
			m_queue=new Queue();
			m_youngest=null;
		}
		#endregion

		#region public manipulation
		public void Enqueue(object obj)
		{
			m_queue.Enqueue(obj);
			m_youngest=obj;
		}
		/// <summary>
		/// The removed item is discarded, so read it first with Peek or OldestItem if it is needed.
		/// </summary>
		public void Dequeue()
		{
			m_queue.Dequeue();
		}
		public void Clear()
		{
			m_queue.Clear();
		}
		public object Peek()
		{
			return m_queue.Peek();
		}
		#endregion

		#region ICollection Members

		public bool IsSynchronized
		{
			get
			{
				return m_queue.IsSynchronized;
			}
		}

		public int Count
		{
			get
			{
				return m_queue.Count;
			}
		}

		public void CopyTo(Array array, int index)
		{
			m_queue.CopyTo(array,index);
		}

		public object SyncRoot
		{
			get
			{
				return m_queue.SyncRoot;
			}
		}

		#endregion

		#region IEnumerable Members

		public IEnumerator GetEnumerator()
		{
			return m_queue.GetEnumerator();
		}

		#endregion

		#region ICloneable Members

		/// <summary>
		/// Returns a clone of the inner Queue, not a RALROVOQueue, so YoungestItem is not carried
		/// over.
		/// </summary>
		public object Clone()
		{
			return m_queue.Clone();
		}

		#endregion
	}
}
