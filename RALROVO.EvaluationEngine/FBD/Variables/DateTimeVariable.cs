/*
 * Holds a DateTime value for the evaluation engine using two buffers. Setters and CopyFrom write a
 * staged value and its attributes, and CommitValue copies the staged value into the committed
 * value that every getter, copy and comparison reads. Numeric getters, setters and copies carry
 * the value as a tick count. Text uses the fixed invariant pattern "dd.MM yyyy HH:mm:ss.fff" when
 * no format is given, and storage uses ticks. Each value access takes the inherited lock.
 */
using System;
using System.Xml;
using System.Globalization;

using RALROVO.JalmeDor.SCADA.Runtime.Shared;
using RALROVO.JalmeDor.SCADA.Runtime.Shared.Data;

using RALROVO.EvaluationEngine.FBD.Variables;

namespace RALROVO.EvaluationEngine.FBD.Variables
{
	#region DateTimeVariable

	/// <summary>
	/// Represents an IVariable of type DateTime.
	/// </summary>
	public class DateTimeVariable : IVariable
	{
		/// <summary>
		/// Staged value: it is written by the setters and CopyFrom, and it becomes visible only
		/// after CommitValue.
		/// </summary>
		private DateTime m_temp_value;
		/// <summary>
		/// Committed value, read by the getters, the copies, CompareTo and the storage methods.
		/// </summary>
		private DateTime m_value;

		/// <summary>
		/// Baseline for change detection. CopyFrom resets it, and so does each change that
		/// XChangedDuringEvaluationAndNewValue reports.
		/// </summary>
		private DateTime m_CycleInitValue;

		public DateTimeVariable(string variable_name, string unit, Guid guid, object init_value, FunctionNode parent_node)
			:base(parent_node, variable_name, unit, guid)
		{
			try
			{
				// An init value that cannot be converted, such as a non-date string, falls back to
				// MinValue.
				m_value=Convert.ToDateTime(init_value, System.Globalization.CultureInfo.InvariantCulture);
			}
			catch
			{
				m_value=DateTime.MinValue;
			}
			// Both buffers start equal, so a CommitValue made before any setter runs keeps the
			// initial value.
			m_temp_value=m_value;
		}
		public DateTimeVariable(string variable_name, string unit, object init_value, FunctionNode parent_node)
			: this(variable_name, unit, Guid.Empty, init_value, parent_node)
		{
		}
		public DateTimeVariable(string variable_name, string unit, object init_value)
			: this(variable_name, unit, Guid.Empty, init_value, null)
		{
		}
		public DateTimeVariable(string variable_name, string unit, Guid guid, object init_value)
			: this(variable_name, unit, guid, init_value, null)
		{
		}

		#region Standard Type Access
		public override Type UnderlyingType
		{
			get
			{
				return typeof(DateTime);
			}
		}

		public override bool GetBoolValue()
		{
			lock (m_value_access_lock)
			{
				// MinValue and MaxValue read as false, and every other time reads as true.
				return m_value != DateTime.MinValue && m_value != DateTime.MaxValue;
			}
		}

		public override bool GetBoolValue(out ValueAttributes value_attribs)
		{
			lock (m_value_access_lock)
			{
				value_attribs = m_value_attributes;
				return m_value != DateTime.MinValue && m_value != DateTime.MaxValue;
			}
		}

		public override double GetDoubleValue()
		{
			lock (m_value_access_lock)
			{
				return m_value.Ticks;
			}
		}

		public override double GetDoubleValue(out ValueAttributes value_attribs)
		{
			lock (m_value_access_lock)
			{
				value_attribs = m_value_attributes;
				return m_value.Ticks;
			}
		}

		public override long GetInt64Value()
		{
			lock (m_value_access_lock)
			{
				return m_value.Ticks;
			}
		}

		public override long GetInt64Value(out ValueAttributes value_attribs)
		{
			lock (m_value_access_lock)
			{
				value_attribs = m_value_attributes;
				return m_value.Ticks;
			}
		}

		public override string GetStringValue(string formatting_string)
		{
			lock (m_value_access_lock)
			{
				// The default pattern is the one SetStringValue parses, so the text round-trips. A
				// caller-supplied format is applied with the current culture.
				if (formatting_string == null || formatting_string == "")
					return m_value.ToString("dd.MM yyyy HH:mm:ss.fff", System.Globalization.CultureInfo.InvariantCulture);

				return m_value.ToString(formatting_string);
			}
		}

		public override string GetStringValue(string formatting_string, out ValueAttributes value_attribs)
		{
			lock (m_value_access_lock)
			{
				value_attribs = m_value_attributes;

				if (formatting_string == null || formatting_string == "")
					return m_value.ToString("dd.MM yyyy HH:mm:ss.fff", System.Globalization.CultureInfo.InvariantCulture);

				return m_value.ToString(formatting_string);
			}
		}

		public override void CopyTo(IVariable destination)
		{
			// The destination receives raw ticks and interprets them through its own
			// SetInt64Value.
			lock (m_value_access_lock)
				destination.SetInt64Value(m_value.Ticks, m_value_attributes);
		}

		public override void CopyTo(CommunicationVariable destination, ValueSelection selection_type)
		{
			lock (m_value_access_lock)
				destination.SetInt64Value(selection_type, m_value.Ticks, m_value_attributes.RuntimeAttributes, ValueTransformation.None);
		}

		public override void CopyFrom(CommunicationVariable source)
		{
			lock (m_value_access_lock)
			{
				// Setting the baseline to the incoming value means that, once it is committed,
				// XChangedDuringEvaluationAndNewValue returns false for it.
				m_temp_value = new DateTime(source.GetInt64(ValueSelection.Input, out m_temp_value_attributes.RuntimeAttributes, ValueTransformation.None));
				m_CycleInitValue = m_temp_value;
			}
		}

		public override bool XChangedDuringEvaluationAndNewValue()
		{
			lock (m_value_access_lock)
			{
				// A change is reported once. With baseline T1 and committed T2, this returns true
				// and moves the baseline to T2, so the next call returns false.
				bool xchanged = (m_value != m_CycleInitValue);

				if (xchanged)
					m_CycleInitValue = m_value;

				return xchanged;
			}
		}

		public override VariableComparison CompareTo(CommunicationVariable comm_variable, ValueSelection selection)
		{
			RuntimeValueAttributes rtval_attribs;
			// The communication value is read before the lock is taken.
			long rtval = comm_variable.GetInt64(selection, out rtval_attribs, ValueTransformation.None);

			lock (m_value_access_lock)
			{
				VariableComparison c;

				if (m_value.Ticks == rtval)
					c = VariableComparison.ValueEqual;
				else if (m_value.Ticks < rtval)
					c = VariableComparison.ValueLess;
				else
					c = VariableComparison.ValueGreater;

				// The value ordering flag is combined with the flag from comparing update times.
				return c | CompareUpdateTime(rtval_attribs.Time);
			}
		}
		
		public override void SetBoolValue(bool val, Variables.ValueAttributes value_data)
		{
			lock (m_value_access_lock)
			{
				m_temp_value_attributes = value_data;

				// True stages the current UTC time and false stages MinValue, which matches how
				// GetBoolValue reads them back.
				m_temp_value = val ? DateTime.UtcNow : DateTime.MinValue;
			}
		}

		public override void SetDoubleValue(double val, Variables.ValueAttributes value_data)
		{
			lock (m_value_access_lock)
			{
				m_temp_value_attributes = value_data;

				// The cast truncates any fraction. DateTime's constructor throws for ticks outside
				// its range, and that exception is not caught here.
				m_temp_value = new DateTime((long)val);
			}
		}

		public override void SetInt64Value(long val, Variables.ValueAttributes value_data)
		{
			lock (m_value_access_lock)
			{
				m_temp_value_attributes = value_data;

				m_temp_value = new DateTime(val);
			}
		}

		public override void SetStringValue(string val, Variables.ValueAttributes value_data)
		{
			lock (m_value_access_lock)
			{
				try
				{
					m_temp_value_attributes = value_data;

					// The text must match the pattern exactly. Any parse failure stages MinValue,
					// while the attributes already staged stay in place.
					m_temp_value = DateTime.ParseExact(val, "dd.MM yyyy HH:mm:ss.fff", System.Globalization.CultureInfo.InvariantCulture);
				}
				catch
				{
					m_temp_value = DateTime.MinValue;
				}
			}
		}
		#endregion

		#region Common Type Access

		public override object GetValue()
		{
			lock (m_value_access_lock)
			{
				return m_value;
			}
		}

		public override object GetValue(out ValueAttributes value_data)
		{
			lock (m_value_access_lock)
			{
				value_data = m_value_attributes;

				return m_value;
			}
		}

		public override void SetValue(object val, ValueAttributes value_attribs)
		{
			lock (m_value_access_lock)
			{
				try
				{
					m_temp_value_attributes = value_attribs;

					// A string argument is parsed with the current culture, whereas the
					// constructor uses the invariant culture.
					m_temp_value = Convert.ToDateTime(val);
				}
				catch
				{
					m_temp_value = DateTime.MinValue;
				}
			}
		}
		#endregion

		#region Value manipulation methods

		public override void CommitValue(bool set_value_written, bool replace_bad_comm_quality)
		{
			lock (m_value_access_lock)
			{
				// Quality replacement happens before the value is committed, and ValueWritten runs
				// after it, all under one lock.
				TryToReplaceQuality(replace_bad_comm_quality);

				m_value = m_temp_value;

				ValueWritten(set_value_written);
			}
		}
		#endregion

		#region Variable Manipulation methods

		public override string GetStringForStorage()
		{
			lock (m_value_access_lock)
			{
				// XmlConvert keeps the tick text independent of culture.
				return XmlConvert.ToString(m_value.Ticks);
			}
		}

		public override void SetFromStorageString(string val)
		{
			lock (m_value_access_lock)
			{
				// This writes the committed value directly, bypassing the staged value and leaving
				// m_temp_value unchanged.
				m_value = new DateTime(XmlConvert.ToInt64(val));
			}
		}
		#endregion
	}

	#endregion
}
