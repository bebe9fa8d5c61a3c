/*
 * Holds a 64-bit integer for a function-block variable and converts it to bool, double, string and
 * object forms. It also exchanges the value with other variables and communication variables.
 * Every setter and CopyFrom only stages into m_temp_value, and CommitValue moves the staged value
 * into m_value. Getters, CompareTo, CopyTo and storage read m_value under the shared value lock.
 * Conversion failures stage, or start with, 0, and text passes through XmlConvert in the invariant
 * integer form.
 */
using System;
using System.Xml;
using System.Xml.Schema;
using System.ComponentModel.Design;

using RALROVO.JalmeDor.SCADA.Runtime.Shared.Data;

namespace RALROVO.EvaluationEngine.FBD.Variables
{
	#region Int64Variable
	public class Int64Variable: IVariable
	{
		#region Fields

		/// <summary>
		/// Staged value; readers see it only after CommitValue.
		/// </summary>
		private long m_temp_value;
		private long m_value;

		#endregion Fields

		#region Constructors

		public Int64Variable(string variable_name, string unit, Guid guid, object init_value, FunctionNode parent_node) : base(parent_node, variable_name, unit, guid)
		{
			try
			{
				// String input uses the invariant culture. Convert.ToInt64 rounds doubles to the
				// nearest even integer, so 2.5 gives 2 and 3.5 gives 4, and any failure leaves 0.
				m_value = Convert.ToInt64(init_value, System.Globalization.CultureInfo.InvariantCulture);
			}
			catch
			{
				m_value = 0;
			}
		}

		public Int64Variable(string variable_name, string unit, object init_value, FunctionNode parent_node) : this(variable_name, unit, Guid.Empty, init_value, parent_node)
		{
		}

		public Int64Variable(string variable_name, string unit, object init_value) : this(variable_name, unit, Guid.Empty, init_value, null)
		{
		}

		public Int64Variable(string variable_name, string unit, Guid guid, object init_value) : this(variable_name, unit, guid, init_value, null)
		{
		}

		#endregion Constructors

		#region Properties

		public override Type UnderlyingType
		{
			get
			{
				return typeof(long);
			}
		}

		#endregion Properties

		#region Interface implementation
		public override bool GetBoolValue()
		{
			lock(m_value_access_lock)
			{
				return (m_value != 0);
			}
		}

		public override bool GetBoolValue(out ValueAttributes value_attribs)
		{
			lock(m_value_access_lock)
			{
				value_attribs = m_value_attributes;
				return (m_value != 0);
			}
		}

		/// <summary>
		/// The implicit long-to-double conversion rounds values above 2^53 in magnitude.
		/// </summary>
		public override double GetDoubleValue()
		{
			lock(m_value_access_lock)
			{
				return m_value;
			}
		}

		public override double GetDoubleValue(out ValueAttributes value_attribs)
		{
			lock(m_value_access_lock)
			{
				value_attribs = m_value_attributes;
				return m_value;
			}
		}

		public override long GetInt64Value()
		{
			lock(m_value_access_lock)
			{
				return m_value;
			}
		}

		public override long GetInt64Value(out ValueAttributes value_attribs)
		{
			lock(m_value_access_lock)
			{
				value_attribs = m_value_attributes;
				return m_value;
			}
		}

		public override string GetStringValue(string formatting_string)
		{
			lock(m_value_access_lock)
			{
				// A null or empty format gives plain XmlConvert digits, the same text that
				// SetStringValue and SetFromStorageString accept.
				if(formatting_string == null || formatting_string == "")
				{
					return XmlConvert.ToString(m_value);
				}
				return m_value.ToString(formatting_string, System.Globalization.CultureInfo.InvariantCulture);
			}
		}

		public override string GetStringValue(string formatting_string, out ValueAttributes value_attribs)
		{
			lock(m_value_access_lock)
			{
				value_attribs = m_value_attributes;
				if(formatting_string == null || formatting_string == "")
				{
					return XmlConvert.ToString(m_value);
				}
				return m_value.ToString(formatting_string, System.Globalization.CultureInfo.InvariantCulture);
			}
		}

		public override void CopyTo(IVariable destination)
		{
			lock(m_value_access_lock)
			{
				destination.SetInt64Value(m_value, m_value_attributes);
			}
		}

		public override void CopyTo(CommunicationVariable destination, ValueSelection selection_type)
		{
			lock(m_value_access_lock)
			{
				destination.SetInt64Value(selection_type, m_value, m_value_attributes.RuntimeAttributes);
			}
		}

		public override void CopyFrom(CommunicationVariable source)
		{
			lock(m_value_access_lock)
			{
				m_temp_value = source.GetInt64(ValueSelection.Value, out m_temp_value_attributes.RuntimeAttributes);
			}
		}

		/// <summary>
		/// The communication value is fetched before locking. A plain numeric compare gives the
		/// result, so 7 against 5 yields ValueGreater, and then the update-time flag is OR-ed in.
		/// </summary>
		public override VariableComparison CompareTo(CommunicationVariable comm_variable, ValueSelection selection)
		{
			RuntimeValueAttributes tmp_attribs;
			long val = comm_variable.GetInt64(selection, out tmp_attribs);
			lock(m_value_access_lock)
			{
				VariableComparison ret_data;
				if(m_value == val)
				{
					ret_data = VariableComparison.ValueEqual;
				}
				else if(m_value < val)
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

		public override void SetBoolValue(bool val, ValueAttributes value_attribs)
		{
			lock(m_value_access_lock)
			{
				m_temp_value_attributes = value_attribs;
				m_temp_value = val? 1: 0;
			}
		}

		public override void SetDoubleValue(double val, ValueAttributes value_attribs)
		{
			lock(m_value_access_lock)
			{
				m_temp_value_attributes = value_attribs;
				// Truncates toward zero, so 3.7 stages 3, while SetValue with the same double
				// would round to 4.
				m_temp_value = (long)val;
			}
		}

		public override void SetInt64Value(long val, ValueAttributes value_attribs)
		{
			lock(m_value_access_lock)
			{
				m_temp_value_attributes = value_attribs;
				m_temp_value = val;
			}
		}

		public override void SetStringValue(string val, ValueAttributes value_attribs)
		{
			lock(m_value_access_lock)
			{
				try
				{
					m_temp_value_attributes = value_attribs;
					// XmlConvert.ToInt64 rejects decimals such as '1.5', which stages 0 with the
					// new attributes already stored.
					m_temp_value = XmlConvert.ToInt64(val);
				}
				catch
				{
					m_temp_value = 0;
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

		public override object GetValue(out ValueAttributes value_attribs)
		{
			lock(m_value_access_lock)
			{
				value_attribs = m_value_attributes;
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
					// Unlike the constructor, no culture is passed, so strings parse in the
					// current culture; null converts to 0.
					m_temp_value = Convert.ToInt64(val);
				}
				catch
				{
					m_temp_value = 0;
				}
			}
		}

		/// <summary>
		/// Quality replacement runs before the swap and ValueWritten after it, inside one lock.
		/// </summary>
		public override void CommitValue(bool set_value_written, bool replace_bad_comm_quality)
		{
			lock(m_value_access_lock)
			{
				TryToReplaceQuality(replace_bad_comm_quality);
				m_value = m_temp_value;
				ValueWritten(set_value_written);
			}
		}

		public override string GetStringForStorage()
		{
			lock( m_value_access_lock )
			{
				return XmlConvert.ToString(m_value);
			}
		}

		public override void SetFromStorageString(string val)
		{
			lock(m_value_access_lock)
			{
				// Writes m_value directly, bypassing staging; invalid text throws.
				m_value = XmlConvert.ToInt64(val);
			}
		}

		#endregion Interface implementation
	}
	#endregion Int64Variable
}
