/*
 * Class attribute naming one property of the targets and producing its editor row. The row is
 * either a built-in view chosen by the property's type or an explicit PropertyViewType, optionally
 * constructed with extra Parameters. It returns null, so no row is added, when the targets or the
 * name are missing or when no matching view or constructor exists.
 */
#region

using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

#endregion

namespace RALROVO.DataModel.PropertyGridViews
{
	[AttributeUsage(AttributeTargets.Class, Inherited = true, AllowMultiple = true)]
	public sealed class SinglePropertyViewAttribute : Attribute
	{
		public SinglePropertyViewAttribute(string propertyName)
		{
			this.PropertyName = propertyName;
		}

		public string PropertyName { get; set; }
		public Type PropertyViewType { get; set; }
		public object[] Parameters { get; set; }

		public ISinglePropertyView GetPropertyViewFor(System.Type typeOfTargets, IEnumerable<object> targets)
		{
			ISinglePropertyView result = null;
			if (targets != null && this.PropertyName != null)
			{
				if (this.PropertyViewType == null)
				{
					// Looks the property up on the common type resolved by PropertyGridView, not
					// on each target separately.
					PropertyInfo p = typeOfTargets.GetProperty(this.PropertyName);
					if (p != null)
					{
						// Types are matched exactly, so other non-enum types, nullable ones
						// included, get no view.
						if (p.PropertyType == typeof(int))
							result = new IntPropertyView(this.PropertyName, targets);
						else if (p.PropertyType == typeof(string))
							result = new StringPropertyView(this.PropertyName, targets);
						else if (p.PropertyType == typeof(TimeSpan))
							result = new TimespanPropertyView(this.PropertyName, targets);
						else if (p.PropertyType == typeof(bool))
							result = new BoolPropertyView(this.PropertyName, targets);
						else if (p.PropertyType == typeof(Guid))
							result = new GuidPropertyView(this.PropertyName, targets);
						else if (p.PropertyType == typeof(DateTime))
							result = new DateTimePropertyView(this.PropertyName, targets);
						else if (p.PropertyType.IsEnum)
						{
							// The enum values go in as a single array inside the parameters array;
							// the EnumeratedPropertyView constructor flattens that into its choice
							// list.
							var ctor = typeof(EnumeratedPropertyView<>).
								MakeGenericType(new[] { p.PropertyType }).
								GetConstructor(new[] { typeof(string), typeof(IEnumerable<object>), typeof(object[]) });
							if (ctor != null)
								result = (ISinglePropertyView)ctor.Invoke(new object[] {
								this.PropertyName, 
								targets,
								new object[] {
									Enum.GetValues(p.PropertyType).Cast<object>().ToArray()
								}
							});
						}
					}
				}
				else
				{
					if (this.Parameters == null)
					{
						ConstructorInfo ci = this.PropertyViewType.GetConstructor(new Type[] {
							typeof(string),
							typeof(IEnumerable<object>)
						});
						if (ci != null)
							result = ci.Invoke(new object[] {
								this.PropertyName,
								targets,
						}) as ISinglePropertyView;
					}
					else
					{
						// The third parameter type comes from the runtime type of Parameters, so
						// an object[] matches a constructor declared with object[].
						ConstructorInfo ci = this.PropertyViewType.GetConstructor(new Type[] {
							typeof(string),
							typeof(IEnumerable<object>),
							this.Parameters.GetType()}
						);
						if (ci != null)
							result = ci.Invoke(new object[] {
								this.PropertyName,
								targets,
								this.Parameters}
							) as ISinglePropertyView;
					}
				}
			}
			return result;
		}
	}
}
