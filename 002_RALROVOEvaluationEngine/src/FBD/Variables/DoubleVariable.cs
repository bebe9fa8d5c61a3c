/*
 * Holds a double for a function-block variable and converts it to and from bool, Int64, string and
 * object forms. Writes go to m_temp_value and reach m_value only when CommitValue runs. Reads,
 * comparisons, CopyTo and storage use m_value, each under the shared value lock. Text and storage
 * use XmlConvert, so values round-trip in the invariant XML number form, including NaN and
 * infinities. Failed conversions fall back to NaN in the constructor and SetValue, but to 0 in
 * SetStringValue.
 */
using System;
using System.Xml;
using System.Xml.Schema;
using System.ComponentModel.Design;

using RALROVO.JalmeDor.SCADA.Runtime.Shared.Data;

namespace RALROVO.EvaluationEngine.FBD.Variables
{
	#region DoubleVariable

	public class DoubleVariable: IVariable
	{
		#region Fields

		/// <summary>
		/// Staged value; readers see it only after CommitValue.
		/// </summary>
		private double m_temp_value;
		private double m_value;

		#endregion Fields

		#region Constructors

		public DoubleVariable(string variable_name, string unit, Guid guid, object init_value, FunctionNode parent_node) : base(parent_node, variable_name, unit, guid)
		{
			try
			{
				m_value = Convert.ToDouble(init_value, System.Globalization.CultureInfo.InvariantCulture);
			}
			catch
			{
				m_value = double.NaN;
			}
		}

		public DoubleVariable(string variable_name, string unit, object init_value, FunctionNode parent_node) : this(variable_name, unit, Guid.Empty, init_value, parent_node)
		{
		}

		public DoubleVariable(string variable_name, string unit, object init_value) : this(variable_name, unit, Guid.Empty, init_value, null)
		{
		}

		public DoubleVariable(string variable_name, string unit, Guid guid, object init_value) : this(variable_name, unit, guid, init_value, null)
		{
		}

		#endregion Constructors

		#region Properties

		public override Type UnderlyingType
		{
			get
			{
				return typeof(double);
			}
		}

		#endregion Properties
		#region Interface implementation
		/// <summary>
		/// Any non-zero value is true, including NaN, since NaN != 0 holds.
		/// </summary>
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

		/// <summary>
		/// The cast truncates toward zero, so 2.9 becomes 2 and -2.9 becomes -2.
		/// </summary>
		public override long GetInt64Value()
		{
			lock(m_value_access_lock)
			{
				return (long)m_value;
			}
		}

		public override long GetInt64Value(out ValueAttributes value_attribs)
		{
			lock(m_value_access_lock)
			{
				value_attribs = m_value_attributes;
				return (long)m_value;
			}
		}

		public override string GetStringValue(string formatting_string)
		{
			lock(m_value_access_lock)
			{
				// A null or empty format gives XmlConvert output, which writes infinities as INF
				// and -INF; otherwise the invariant culture applies.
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
				destination.SetDoubleValue(m_value, m_value_attributes);
			}
		}

		public override void CopyTo(CommunicationVariable destination, ValueSelection selection_type)
		{
			lock(m_value_access_lock)
			{
				destination.SetDoubleValue(selection_type, m_value, m_value_attributes.RuntimeAttributes);
			}
		}

		public override void CopyFrom(CommunicationVariable source)
		{
			lock(m_value_access_lock)
			{
				m_temp_value = source.GetDouble(ValueSelection.Value, out m_temp_value_attributes.RuntimeAttributes);
			}
		}

		/// <summary>
		/// NaN on either side fails both == and &lt;, so it falls to ValueGreater. The
		/// communication value is read before locking, and the update-time flag from
		/// CompareUpdateTime is OR-ed onto the value result.
		/// </summary>
		public override VariableComparison CompareTo(CommunicationVariable comm_variable, ValueSelection selection)
		{
			RuntimeValueAttributes tmp_attribs;
			double val = comm_variable.GetDouble(selection, out tmp_attribs);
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

		public override void SetBoolValue(bool val, ValueAttributes value_data)
		{
			lock(m_value_access_lock)
			{
				m_temp_value_attributes = value_data;
				// True stages 1 and false stages 0.
				m_temp_value = val? 1: 0;
			}
		}

		public override void SetDoubleValue(double val, ValueAttributes value_data)
		{
			lock(m_value_access_lock)
			{
				m_temp_value_attributes = value_data;
				m_temp_value = val;
			}
		}

		public override void SetInt64Value(long val, ValueAttributes value_data)
		{
			lock(m_value_access_lock)
			{
				m_temp_value_attributes = value_data;
				m_temp_value = val;
			}
		}

		public override void SetStringValue(string val, ValueAttributes value_data)
		{
			lock(m_value_access_lock)
			{
				try
				{
					m_temp_value_attributes = value_data;
					// XmlConvert accepts only the XML number form, so '1,5' fails and stages 0
					// while the new attributes stay stored.
					m_temp_value = XmlConvert.ToDouble(val);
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
					m_temp_value = Convert.ToDouble(val);
				}
				catch
				{
					m_temp_value = double.NaN;
				}
			}
		}

		/// <summary>
		/// Quality replacement runs before the swap and ValueWritten after it, all within the lock.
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
				// Assigns m_value directly, skipping staging; text that XmlConvert rejects throws
				// here.
				m_value = XmlConvert.ToDouble(val);
			}
		}
		#endregion Interface implementation
	}
	#endregion DoubleVariable
}
