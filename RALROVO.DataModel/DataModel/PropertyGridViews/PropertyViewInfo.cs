/*
 * Holds display metadata for one property, such as its name and tooltip, keyed by arbitrary
 * objects.
 */
using System.Collections.Generic;

namespace RALROVO.DataModel.PropertyGridViews
{
	public class PropertyViewInfo
	{
		private Dictionary<object, object> m_Dict;

		internal PropertyViewInfo(Dictionary<object, object> keysAndValues)
		{
			this.m_Dict = new Dictionary<object, object>(keysAndValues);
		}

		public object this[object key]
		{
			get
			{
				object result = null;
				// A missing key yields null instead of throwing.
				this.m_Dict.TryGetValue(key, out result);
				return result;
			}
		}

		public void Add(object key, object value)
		{
			// An existing key keeps its first value.
			if (!this.m_Dict.ContainsKey(key))
				this.m_Dict.Add(key, value);
		}

		public override string ToString()
		{
			return this[PropertyViewInfoAttribute.Name].ToString();
		}
	}
}
