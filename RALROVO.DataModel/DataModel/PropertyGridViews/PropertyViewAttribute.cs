/*
 * Class attribute naming a custom property view type; PropertyGridView asks each one for a view
 * over the selected targets.
 */
#region

using System;
using System.Collections.Generic;
using System.Reflection;

#endregion

namespace RALROVO.DataModel.PropertyGridViews
{
	[AttributeUsage(AttributeTargets.Class, Inherited = true, AllowMultiple = true)]
	public sealed class PropertyViewAttribute : Attribute
	{
		public Type PropertyViewType { get; set; }

		public PropertyViewAttribute(Type type)
		{
			this.PropertyViewType = type;

			if (type.GetInterface(typeof(IPropertyView).FullName) == null)
				throw new ArgumentException("provided type is not property view");
		}

		public IPropertyView GetPropertyViewFor(IEnumerable<object> targets)
		{
			IPropertyView result = null;
			// Only a constructor taking exactly one IEnumerable<object> qualifies. Without one, or
			// if the instance is not an IPropertyView, null is returned and no view is added.
			ConstructorInfo ci = PropertyViewType.GetConstructor(new Type[] { typeof(IEnumerable<object>) });
			if (ci != null)
				result = ci.Invoke(new object[] { targets }) as IPropertyView;

			return result;
		}
	}
}
