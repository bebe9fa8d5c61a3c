/*
 * Synchronized list of UpdaterItem objects. Single calls are locked, but enumerating while another
 * thread adds or clears is not protected and can throw.
 */
using System.Collections;

namespace RALROVO.JalmeDor.SCADA.Runtime.Shared.DataUpdating
{
	/// <summary>
	/// Summary description for UpdaterItemsList.
	/// </summary>
	public class UpdaterItemsList : IEnumerable
	{
		private ArrayList m_items;

		public UpdaterItemsList()
		{
			m_items = ArrayList.Synchronized(new ArrayList());
		}

		public void Add(UpdaterItem item)
		{
			m_items.Add(item);
		}

		public void Clear()
		{
			m_items.Clear();
		}

		public int Count
		{
			get
			{
				return m_items.Count;
			}
		}

		public UpdaterItem this[int index]
		{
			get
			{
				// Out-of-range indexes throw.
				return m_items[index] as UpdaterItem;
			}
		}

		public IEnumerator GetEnumerator()
		{
			return m_items.GetEnumerator();
		}
	}
}
