/*
 * Holds a string value in two stages: setters and CopyFrom write a pending value under the shared
 * lock, CommitValue moves it into the committed value, and every getter reads only the committed
 * value. Numeric and boolean reads parse the committed text, falling back to NaN, 0 or false when
 * it does not parse. A third field keeps the value from the start of an evaluation cycle, so the
 * engine can ask once whether the committed value changed since then.
 */
#region Using directives

using System;
using System.Globalization;
using System.Xml;
using System.Text;

using RALROVO.JalmeDor.SCADA.Runtime.Shared;
using RALROVO.JalmeDor.SCADA.Runtime.Shared.Data;

#endregion

namespace RALROVO.EvaluationEngine.FBD.Variables
{
	public class StringVariable : IVariable
	{
		#region Instance variables

		/// <summary>
		/// Pending value written by the setters; getters see it only after CommitValue.
		/// </summary>
		private string m_temp_value;
		private string m_value;
		/// <summary>
		/// Baseline for change detection, set by CopyFrom and by
		/// XChangedDuringEvaluationAndNewValue and null until one of them runs.
		/// </summary>
		private string m_CycleInitValue;

		#endregion

		#region Constructors

		public StringVariable(string variable_name, string unit, Guid guid, object init_value, FunctionNode parent_node) :
			base(parent_node, variable_name, unit, guid)
		{
			// With the invariant culture a null init value becomes an empty string and numbers use
			// a dot, so 1.5 becomes "1.5".
			try
			{
				m_value = Convert.ToString(
					init_value,
					CultureInfo.InvariantCulture
					);
			}
			catch
			{
				m_value = "";
			}
			m_temp_value = m_value;
		}

		public StringVariable(string variable_name, string unit, object init_value, FunctionNode parent_node) :
			this (variable_name, unit, Guid.Empty, init_value, parent_node)
		{
		}

		public StringVariable(string variable_name, string unit, object init_value) :
			this (variable_name, unit, Guid.Empty, init_value, null)
		{
		}

		public StringVariable(string variable_name, string unit, Guid guid, object init_value) :
			this (variable_name, unit, guid, init_value, null)
		{
		}


		#endregion

		#region Properties

		public override Type UnderlyingType
		{
			get
			{
				return typeof(string);
			}
		}

		#endregion

		#region IVariable Members

		public override bool GetBoolValue()
		{
			lock(m_value_access_lock)
			{
				// Case-insensitive match on true: "True" gives true, while "1", "yes" or an empty
				// string give false.
				return m_value.ToUpper() == "TRUE";
			}
		}

		public override bool GetBoolValue(out ValueAttributes value_attribs)
		{
			lock(m_value_access_lock)
			{
				value_attribs = m_value_attributes;
				return m_value.ToUpper() == "TRUE";
			}
		}

		public override double GetDoubleValue()
		{
			lock(m_value_access_lock)
			{
				// XmlConvert expects XML number format, so "1.5" gives 1.5 while "1,5" or an empty
				// string throw and leave NaN.
				double ret_value = Double.NaN;
				try
				{
					ret_value = XmlConvert.ToDouble(m_value);
				}
				catch
				{
				}

				return ret_value;
			}
		}

		public override double GetDoubleValue(out ValueAttributes value_attribs)
		{
			lock(m_value_access_lock)
			{
				double ret_value = Double.NaN;
				value_attribs = m_value_attributes;
				try
				{
					ret_value = XmlConvert.ToDouble(m_value);
				}
				catch
				{
				}

				return ret_value;
			}
		}

		public override long GetInt64Value()
		{
			lock(m_value_access_lock)
			{
				// Only whole numbers parse: "42" gives 42, while "4.2" or "abc" throw and return
				// 0.
				long ret_value = 0;
				try
				{
					ret_value = XmlConvert.ToInt64(m_value);
				}
				catch
				{
				}

				return ret_value;
			}
		}

		public override long GetInt64Value(out ValueAttributes value_attribs)
		{
			lock(m_value_access_lock)
			{
				long ret_value = 0;
				value_attribs = m_value_attributes;
				try
				{
					ret_value = XmlConvert.ToInt64(m_value);
				}
				catch
				{
				}

				return ret_value;
			}
		}
		public override string GetStringValue(string formatting_string)
		{
			lock(m_value_access_lock)
			{
				return m_value;
			}
		}

		public override string GetStringValue(string formatting_string, out ValueAttributes value_attribs)
		{
			lock(m_value_access_lock)
			{
				value_attribs = m_value_attributes;
				return m_value;
			}
		}

		public override void CopyTo(IVariable destination)
		{
			lock(m_value_access_lock)
			{
				destination.SetStringValue(m_value, m_value_attributes);
			}
		}

		public override void CopyTo(CommunicationVariable destination, ValueSelection selection_type)
		{
			lock(m_value_access_lock)
			{
				destination.SetStringValue(selection_type, m_value, m_value_attributes.RuntimeAttributes, ValueTransformation.None);
			}
		}

		public override void CopyFrom(CommunicationVariable source)
		{
			lock(m_value_access_lock)
			{
				// The Input value also becomes the cycle baseline, so committing this same value
				// alone is not reported as a change.
				m_temp_value = source.GetString(ValueSelection.Input, out m_temp_value_attributes.RuntimeAttributes, ValueTransformation.None);
				m_CycleInitValue = m_temp_value;
			}
		}

		public override bool XChangedDuringEvaluationAndNewValue()
		{
			lock (m_value_access_lock)
			{
				// The baseline moves up after a change, so it is reported once: committing "b"
				// over baseline "a" returns true, and a second call returns false.
				bool changed = (m_value != m_CycleInitValue);
				if (changed)
					m_CycleInitValue = m_value;
				return changed;
			}
		}

		public override VariableComparison CompareTo(CommunicationVariable comm_variable, ValueSelection selection)
		{
			RuntimeValueAttributes new_attribs;
			// The communication value is read before this variable's lock is taken.
			string new_value = comm_variable.GetString(selection, out new_attribs, ValueTransformation.None);

			lock (m_value_access_lock)
			{
				VariableComparison compare;
				// Equality is ordinal through ==, while ordering uses string.CompareTo, which is
				// culture-sensitive; "abc" against "abd" gives ValueLess.
				if (m_value == new_value)
				{
					compare = VariableComparison.ValueEqual;
				}
				else if (m_value.CompareTo(new_value) < 0)
				{
					compare = VariableComparison.ValueLess;
				}
				else
				{
					compare = VariableComparison.ValueGreater;
				}

				// The value result is combined as flags with the result of comparing update times.
				compare |= CompareUpdateTime(new_attribs.Time);
				return compare;
			}
		}
		
		public override void  SetBoolValue(bool val, ValueAttributes value_attribs)
		{
			lock(m_value_access_lock)
			{
				m_temp_value_attributes = value_attribs;
				// Lower-case text is read back correctly by GetBoolValue, which compares
				// case-insensitively.
				m_temp_value = val ? "true" : "false";
			}
		}

		public override void  SetDoubleValue(double val, ValueAttributes value_attribs)
		{
			lock(m_value_access_lock)
			{
				m_temp_value_attributes = value_attribs;
				// Uses the XML (invariant) format, so GetDoubleValue reads the same value back.
				m_temp_value = XmlConvert.ToString(val);
			}
		}

		public override void  SetInt64Value(long val, ValueAttributes value_attribs)
		{
			lock(m_value_access_lock)
			{
				m_temp_value_attributes = value_attribs;
				m_temp_value = val.ToString();	
			}
		}

		public override void SetStringValue(string val, ValueAttributes value_attribs)
		{
			lock(m_value_access_lock)
			{
				// Null becomes empty, so the readers that call ToUpper or parse the committed text
				// get a string.
				if (val == null)
					val = string.Empty;
				m_temp_value_attributes = value_attribs;
				m_temp_value = val;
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
				// A null val throws on ToString; the catch stores an empty string, and the
				// attributes set just before are kept.
				try
				{
					m_temp_value_attributes = value_attribs;
					m_temp_value = val.ToString();
				} 
				catch
				{
					m_temp_value = "";
				}
			}
		}

		public override void CommitValue(bool set_value_written, bool replace_bad_comm_quality)
		{
			lock (m_value_access_lock)
			{
				// Quality handling, the value swap and ValueWritten all run under one lock, so a
				// reader taking that lock sees the state either before or after the commit.
				TryToReplaceQuality(replace_bad_comm_quality);
				m_value = m_temp_value;
				ValueWritten(set_value_written);
			}
		}

		/// <summary>
		/// The storage form is the raw committed text, which SetFromStorageString takes back
		/// unchanged.
		/// </summary>
		public override string GetStringForStorage()
		{
			lock(m_value_access_lock)
			{
				return m_value;
			}
		}

		public override void SetFromStorageString(string val)
		{
			lock(m_value_access_lock)
			{
				if (val == null)
					val = string.Empty;
				// Writes the committed value directly, leaving the pending value and the baseline
				// as they were.
				m_value = val;
			}
		}

		#endregion
	}
}
