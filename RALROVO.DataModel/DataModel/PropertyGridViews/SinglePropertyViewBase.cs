/*
 * Binds an editor to one named property of a set of targets by reflection. The target property is
 * found on the first target's runtime type. The derived view's public Value property of the same
 * type is read and written reflectively to pull values up, push them down to every target, and
 * validate them. Display info and rules are read lazily from attributes on the target property.
 * Validation errors surface through IDataErrorInfo for the Value column.
 */
#region

using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Reflection;
using RALROVO.DataModel.Validation;

#endregion

namespace RALROVO.DataModel.PropertyGridViews
{
	public abstract class SinglePropertyViewBase : PropertyViewBase, ISinglePropertyView, IDataErrorInfo
	{
		private string m_PropertyName;
		private PropertyInfo m_TargetPropertyInfo;
		private PropertyViewInfo m_PropertyViewvInfo;
		private IPropertyViewRules m_PropertyViewRules;
		private object[] m_ValuesToCoerce;

		protected abstract object ResolveValue(object[] values);

		protected PropertyInfo TargetPropertyInfo
		{
			get
			{
				return this.m_TargetPropertyInfo;
			}
		}

		public Type ValueType
		{
			get
			{
				return this.m_TargetPropertyInfo.PropertyType;
			}
		}

		public string TargetPropertyName
		{
			get
			{
				return this.m_PropertyName;
			}
			private set
			{
				this.m_PropertyName = value;
			}
		}

		public override object PropertyViewInfo
		{
			get
			{
				// Computed once, on first access. If the target property was not found, the bare
				// property name is returned instead.
				if (this.m_PropertyViewvInfo == null && this.m_TargetPropertyInfo != null)
				{
					this.m_PropertyViewvInfo = PropertyViewInfoAttribute.GetPropertyViewInfoFor(this.m_TargetPropertyInfo);
				}
				if (this.m_PropertyViewvInfo != null)
				{
					return this.m_PropertyViewvInfo;
				}
				return this.TargetPropertyName;
			}
		}

		public override IPropertyViewRules Rules
		{
			get
			{
				// For a property with no rules the cache stays null, so the lookup repeats on each
				// access and Rules returns null.
				if (this.m_PropertyViewRules == null && this.m_TargetPropertyInfo != null)
				{
					this.m_PropertyViewRules = Enumerable.FirstOrDefault<IPropertyViewRules>(PropertyRulesAttribute.GetRulesFor(this.m_TargetPropertyInfo));
				}
				return this.m_PropertyViewRules;
			}
		}
		
		protected sealed override void PropagateValueDownCore(IEnumerable<object> targets)
		{
			// Does nothing when the target type lacks the property.
			PropertyInfo otherP = (this.m_TargetPropertyInfo != null) ? GetType().GetProperty("Value", this.m_TargetPropertyInfo.PropertyType) : null;
			if ((this.m_TargetPropertyInfo != null) && (otherP != null))
			{
				foreach (object item in targets)
				{
					this.m_TargetPropertyInfo.SetValue(item, otherP.GetValue(this, null), null);
				}
			}
		}

		protected sealed override void PropagateValueUpCore(IEnumerable<object> targets)
		{
			if (this.m_TargetPropertyInfo != null)
			{
				int i = 0;
				foreach (object item in targets)
				{
					// Slots follow the order of the targets; the array was sized from the target
					// count in the constructor.
					m_ValuesToCoerce[i] = this.m_TargetPropertyInfo.GetValue(item, null);
					++i;
				}

				PropertyInfo otherP = GetType().GetProperty("Value", this.m_TargetPropertyInfo.PropertyType);
				if (otherP != null)
				{
					otherP.SetValue(this, ResolveValue(this.m_ValuesToCoerce), null);
				}
			}
		}

		private String m_ValidationError;

		protected override int ValidateValueCore()
		{
			int result = 0;
			PropertyInfo otherP = (this.m_TargetPropertyInfo != null) ? GetType().GetProperty("Value", this.m_TargetPropertyInfo.PropertyType) : null;
			if (otherP != null)
			{
				object value = otherP.GetValue(this, null);
				var validations = PropertyValidationAttribute.GetValidationFor(this.m_TargetPropertyInfo);
				foreach (var validation in validations)
				{
					// All stops at the first target whose check returns nonzero, leaving that code
					// in result. The first failing validation wins, and its message is kept for
					// the indexer.
					Enumerable.All(TargetObjects,
						x => (result = validation.Validate(x, value)) == 0);
					if (result != 0)
					{
						m_ValidationError = validation.GetErrorInfo(result);
						break;
					}
				}
			}
			return result;
		}

		public SinglePropertyViewBase(string propertyName, Type propertyType, IEnumerable<object> targets)
			: base(propertyName, targets)
		{
			this.TargetPropertyName = propertyName;
			Type type = typeof(object);
			// The targets must not be empty, because First throws on an empty sequence;
			// PropertyGridView only builds views for non-empty selections.
			type = Enumerable.First<object>(targets).GetType();
			this.m_TargetPropertyInfo = type.GetProperty(propertyName, propertyType);
			this.m_ValuesToCoerce = new object[Enumerable.Count<object>(targets)];
			InvokePropagateValueUp();
		}

		#region IDataErrorInfo Members

		public virtual string Error
		{
			get { return null; }
		}

		public virtual string this[string columnName]
		{
			get
			{
				string result = null;
				// m_ValidationError is not cleared after a later success, so checking IsValid
				// keeps a stale message from showing.
				if (columnName == "Value"
						&& !IsValid)
					result = m_ValidationError;

				return result;
			}
		}

		#endregion
	}
}
