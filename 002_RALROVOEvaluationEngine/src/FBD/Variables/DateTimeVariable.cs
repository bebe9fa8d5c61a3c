/*
 * Holds a DateTime for a function-block variable and exchanges it with other variables and
 * communication variables as a tick count. Setters and CopyFrom write only the staged
 * m_temp_value, and CommitValue copies it into m_value. Every getter, comparison and storage call
 * reads m_value under the shared value lock. As a bool, MinValue and MaxValue read as false and
 * any other time as true, and writing true stages the current UTC time. The default text format is
 * the same pattern SetStringValue parses, while storage keeps the raw tick count.
 */
using System;
using System.Xml;
using System.Xml.Schema;
using System.ComponentModel.Design;

using RALROVO.JalmeDor.SCADA.Runtime.Shared.Data;

namespace RALROVO.EvaluationEngine.FBD.Variables
{
	#region DateTimeVariable
	public class DateTimeVariable: IVariable
	{
		#region Fields

		/// <summary>
		/// Staged value; it becomes visible only through CommitValue.
		/// </summary>
		private DateTime m_temp_value;
		private DateTime m_value;

		#endregion Fields

		#region Constructors

		/// <summary>
		/// Conversion uses the invariant culture; anything Convert.ToDateTime rejects leaves
		/// DateTime.MinValue.
		/// </summary>
		public DateTimeVariable(string variable_name, string unit, Guid guid, object init_value, FunctionNode parent_node) : base(parent_node, variable_name, unit, guid)
		{
			try
			{
				m_value = Convert.ToDateTime(init_value, System.Globalization.CultureInfo.InvariantCulture);
			}
			catch
			{
				m_value = DateTime.MinValue;
			}
		}

		public DateTimeVariable(string variable_name, string unit, object init_value, FunctionNode parent_node) : this(variable_name, unit, Guid.Empty, init_value, parent_node)
		{
		}

		public DateTimeVariable(string variable_name, string unit, object init_value) : this(variable_name, unit, Guid.Empty, init_value, null)
		{
		}

		public DateTimeVariable(string variable_name, string unit, Guid guid, object init_value) : this(variable_name, unit, guid, init_value, null)
		{
		}

		#endregion Constructors

		#region Properties

		public override Type UnderlyingType
		{
			get
			{
				return typeof(DateTime);
			}
		}

		#endregion Properties

		#region Interface implementation
		public override bool GetBoolValue()
		{
			lock(m_value_access_lock)
			{
				return (m_value != DateTime.MinValue && m_value != DateTime.MaxValue);
			}
		}

		public override bool GetBoolValue(out ValueAttributes value_attribs)
		{
			lock(m_value_access_lock)
			{
				value_attribs = m_value_attributes;
				return (m_value != DateTime.MinValue && m_value != DateTime.MaxValue);
			}
		}

		/// <summary>
		/// Returns the tick count as a double; counts above 2^53 lose their lowest bits in the
		/// conversion.
		/// </summary>
		public override double GetDoubleValue()
		{
			lock(m_value_access_lock)
			{
				return m_value.Ticks;
			}
		}

		public override double GetDoubleValue(out ValueAttributes value_attribs)
		{
			lock(m_value_access_lock)
			{
				value_attribs = m_value_attributes;
				return m_value.Ticks;
			}
		}

		public override long GetInt64Value()
		{
			lock(m_value_access_lock)
			{
				return m_value.Ticks;
			}
		}

		public override long GetInt64Value(out ValueAttributes value_attribs)
		{
			lock(m_value_access_lock)
			{
				value_attribs = m_value_attributes;
				return m_value.Ticks;
			}
		}

		public override string GetStringValue(string formatting_string)
		{
			lock(m_value_access_lock)
			{
				// A null or empty format falls back to a fixed invariant pattern with day, month,
				// year and milliseconds. A custom format uses the current culture, since no
				// provider is passed.
				if(formatting_string == null || formatting_string == "")
				{
					return m_value.ToString("dd.MM yyyy HH:mm:ss.fff", System.Globalization.CultureInfo.InvariantCulture);
				}
				return m_value.ToString(formatting_string);
			}
		}

		public override string GetStringValue(string formatting_string, out ValueAttributes value_attribs)
		{
			lock(m_value_access_lock)
			{
				value_attribs = m_value_attributes;
				if(formatting_string == null || formatting_string == "")
				{
					return m_value.ToString("dd.MM yyyy HH:mm:ss.fff", System.Globalization.CultureInfo.InvariantCulture);
				}
				return m_value.ToString(formatting_string);
			}
		}

		/// <summary>
		/// Sends ticks through SetInt64Value, so the destination decides their meaning: an
		/// Int64Variable stores the raw count, and a DoubleVariable stores the count as a double.
		/// </summary>
		public override void CopyTo(IVariable destination)
		{
			lock(m_value_access_lock)
			{
				destination.SetInt64Value(m_value.Ticks, m_value_attributes);
			}
		}

		public override void CopyTo(CommunicationVariable destination, ValueSelection selection_type)
		{
			lock(m_value_access_lock)
			{
				destination.SetInt64Value(selection_type, m_value.Ticks, m_value_attributes.RuntimeAttributes);
			}
		}

		public override void CopyFrom(CommunicationVariable source)
		{
			lock(m_value_access_lock)
			{
				// The out argument writes the communication attributes straight into the staged
				// attributes' RuntimeAttributes. The ticks become a DateTime of unspecified kind.
				m_temp_value = new DateTime(source.GetInt64(ValueSelection.Value, out m_temp_value_attributes.RuntimeAttributes));
			}
		}

		/// <summary>
		/// The communication value is read before this lock is taken. Ticks are compared
		/// numerically, so 100 against 250 gives ValueLess, and the flag from CompareUpdateTime is
		/// OR-ed in.
		/// </summary>
		public override VariableComparison CompareTo(CommunicationVariable comm_variable, ValueSelection selection)
		{
			RuntimeValueAttributes tmp_attribs;
			long val = comm_variable.GetInt64(selection, out tmp_attribs);
			lock(m_value_access_lock)
			{
				VariableComparison ret_data;
				if(m_value.Ticks == val)
				{
					ret_data = VariableComparison.ValueEqual;
				}
				else if(m_value.Ticks < val)
				{
					ret_data = VariableComparison.ValueLess;
				}
				else
				{
					ret_data = VariableComparison.ValueGreater;
				}
				ret_data |= CompareUpdateTime(tmp_attribs.Time);
				return ret_data;
			}
		}

		public override void SetBoolValue(bool val, ValueAttributes value_data)
		{
			lock(m_value_access_lock)
			{
				m_temp_value_attributes = value_data;
				// True stages the current UTC time and false stages MinValue, so a false write
				// reads back as false from GetBoolValue.
				m_temp_value = val? DateTime.UtcNow: DateTime.MinValue;
			}
		}

		public override void SetDoubleValue(double val, ValueAttributes value_data)
		{
			lock(m_value_access_lock)
			{
				m_temp_value_attributes = value_data;
				// The cast truncates toward zero, and tick counts outside DateTime's range make
				// the constructor throw, with no catch here.
				m_temp_value = new DateTime((long)val);
			}
		}

		public override void SetInt64Value(long val, ValueAttributes value_data)
		{
			lock(m_value_access_lock)
			{
				m_temp_value_attributes = value_data;
				m_temp_value = new DateTime(val);
			}
		}

		public override void SetStringValue(string val, ValueAttributes value_data)
		{
			lock(m_value_access_lock)
			{
				try
				{
					m_temp_value_attributes = value_data;
					// Only the exact default display pattern parses. On failure the new attributes
					// stay stored and the staged value becomes MinValue.
					m_temp_value = DateTime.ParseExact(val, "dd.MM yyyy HH:mm:ss.fff", System.Globalization.CultureInfo.InvariantCulture);
				}
				catch
				{
					m_temp_value = DateTime.MinValue;
				}
			}
		}

		public override object GetValue()
		{
			lock(m_value_access_lock)
			{
				return m_value;
			}
		}

		public override object GetValue(out ValueAttributes value_data)
		{
			lock(m_value_access_lock)
			{
				value_data = m_value_attributes;
				return m_value;
			}
		}

		public override void SetValue(object val, ValueAttributes value_attribs)
		{
			lock(m_value_access_lock)
			{
				try
				{
					m_temp_value_attributes = value_attribs;
					// With no provider, string input is parsed in the current culture, unlike in
					// the constructor.
					m_temp_value = Convert.ToDateTime(val);
				}
				catch
				{
					m_temp_value = DateTime.MinValue;
				}
			}
		}

		public override void CommitValue(bool set_value_written, bool replace_bad_comm_quality)
		{
			lock(m_value_access_lock)
			{
				TryToReplaceQuality(replace_bad_comm_quality);
				m_value = m_temp_value;
				ValueWritten(set_value_written);
			}
		}

		/// <summary>
		/// Stores only the tick count, so DateTime.Kind is not kept across storage.
		/// </summary>
		public override string GetStringForStorage()
		{
			lock( m_value_access_lock )
			{
				return XmlConvert.ToString(m_value.Ticks);
			}
		}

		/// <summary>
		/// Writes m_value directly without staging; malformed text throws from XmlConvert.
		/// </summary>
		public override void SetFromStorageString(string val)
		{
			lock(m_value_access_lock)
			{
				m_value = new DateTime(XmlConvert.ToInt64(val));
			}
		}

		#endregion Interface implementation
	}
	#endregion DateTimeVariable
}
