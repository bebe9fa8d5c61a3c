/*
 * Generic single-property editor. typeof(T) selects the target property, and target values that
 * differ are shown as default(T).
 */
using System.Collections.Generic;

namespace RALROVO.DataModel.PropertyGridViews
{
	public class SinglePropertyView<T> : SinglePropertyViewBase
	{
		private T m_Value;

		public T Value
		{
			get { return m_Value; }
			set
			{
				this.m_Value = value;
				InvokePropagateValueDown();
				RaisePropertyChanged("Value");
			}
		}

		protected override object ResolveValue(object[] values)
		{
			// For targets holding 3 and 3 the result is 3. For 3 and 4 it is default(T), which is
			// 0 for int, so a shared real 0 looks the same as a mix.
			if (values.Length == 0)
				return default(T);
			else if (values.Length == 1)
				return values[0];
			else
			{
				T result = (T)values[0];
				for (int i = 1; i < values.Length; i++)
				{
					T current = (T)values[i];
					if (!object.Equals(result, current))
					{
						result = default(T);
						break;
					}
				}
				return result;
			}
		}

		public SinglePropertyView(string propertyName, IEnumerable<object> targets)
			: base(propertyName, typeof(T), targets)
		{ }
	}
}
