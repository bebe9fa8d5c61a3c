/*
 * Gathers the PropertyViewInfoAttribute declarations on a property into a PropertyViewInfo and
 * fills in default values.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Resources;

namespace RALROVO.DataModel.PropertyGridViews
{
	[AttributeUsage(AttributeTargets.Property, Inherited = true, AllowMultiple = true)]
	public class PropertyViewInfoAttribute : Attribute
	{
		public const string Name = "Name";
		public const string ToolTip = "ToolTip";
		public const string ValidationHint = "ValidationHint";
		public const string InvalidTypeHint = "InvalidTypeHint";

		public PropertyViewInfoAttribute(object key, object value)
		{
			this.Key = key;
			this.Value = value;
		}

		public object Key { get; set; }
		public object Value { get; set; }
		public Type Resources { get; set; }

		public static PropertyViewInfo GetPropertyViewInfoFor(PropertyInfo property)
		{
			object[] attrs = property.GetCustomAttributes(typeof(PropertyViewInfoAttribute), false);
			Dictionary<object, object> names = new Dictionary<object, object>();
			// Two attributes with the same Key make Dictionary.Add throw ArgumentException.
			foreach (PropertyViewInfoAttribute attr in attrs)
			{
				// When Resources names a resource type, a string Value is treated as a resource
				// key and replaced by the string looked up for it.
				if (attr.Resources != null && attr.Value is string)
				{
					ResourceManager rm = new ResourceManager(attr.Resources);
					names.Add(attr.Key, rm.GetString(attr.Value as string));
				}
				else
					names.Add(attr.Key, attr.Value);
			}
			// Example: a property named Speed with no attributes yields Name "Speed" and an empty
			// ToolTip.
			if (!names.ContainsKey(PropertyViewInfoAttribute.Name))
				names.Add(PropertyViewInfoAttribute.Name, property.Name);

			if (!names.ContainsKey(PropertyViewInfoAttribute.ToolTip))
				names.Add(PropertyViewInfoAttribute.ToolTip, string.Empty);

			return new PropertyViewInfo(names);
		}
	}
}
