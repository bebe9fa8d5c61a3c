/*
 * Stores a boolean behind a two-phase write: setters and CopyFrom stage a value and its
 * attributes, and CommitValue publishes the staged value so getters see it. Every read and write
 * takes the inherited m_value_access_lock, so a value and its attributes are always read together.
 * Numeric views map true/false to 1/0, and numeric writes treat any nonzero value as true.
 * CopyFrom also records the received value as the cycle's starting point.
 * XChangedDuringEvaluationAndNewValue later compares the committed value against it to report a
 * change once.
 */
using System;
using System.Globalization;
using System.Xml;
using RALROVO.EvaluationEngine.FBD.Terminals;
using RALROVO.JalmeDor.SCADA.Runtime.Shared.Data;


namespace RALROVO.EvaluationEngine.FBD.Variables
{
	public class BoolVariable : IVariable
	{
		/// <summary>
		/// Staged value written by the setters and by CopyFrom; getters see it only after
		/// CommitValue.
		/// </summary>
		private bool m_temp_value;
		private bool m_value;
		/// <summary>
		/// Value at the start of the cycle; CopyFrom sets it, and it moves forward each time a
		/// change is reported.
		/// </summary>
		private bool m_CycleInitValue;



		public BoolVariable(string variable_name, string unit, Guid guid, object init_value, FunctionNode parent_node)
			: base(parent_node, variable_name, unit, guid)
		{
			// If init_value can't be converted, m_value keeps its default of false. The staged
			// value is then aligned with it, so an early commit doesn't overwrite it.
			try
			{
				m_value = Convert.ToBoolean(init_value, CultureInfo.InvariantCulture);
			}
			catch { }
			m_temp_value = m_value;
		}



		public BoolVariable(string variable_name, string unit, object init_value, FunctionNode parent_node)
			: this(variable_name, unit, Guid.Empty, init_value, parent_node)
		{
		}



		public BoolVariable(string variable_name, string unit, Guid guid, object init_value)
			: this(variable_name, unit, guid, init_value, null)
		{
		}



		public BoolVariable(string variable_name, string unit, object init_value)
			: this(variable_name, unit, init_value, null)
		{
		}


		public override Type UnderlyingType { get { return typeof(bool); } }


		public override bool GetBoolValue()
		{
			lock (m_value_access_lock)
			{
				return m_value;
			}
		}



		public override bool GetBoolValue(out ValueAttributes value_attribs)
		{
			lock (m_value_access_lock)
			{
				value_attribs = m_value_attributes;
				return m_value;
			}
		}



		public override double GetDoubleValue()
		{
			lock (m_value_access_lock)
			{
				return (m_value ? 1.0 : 0.0);
			}
		}



		public override double GetDoubleValue(out ValueAttributes value_attribs)
		{
			lock (m_value_access_lock)
			{
				value_attribs = m_value_attributes;
				return (m_value ? 1.0 : 0.0);
			}
		}



		public override long GetInt64Value()
		{
			lock (m_value_access_lock)
			{
				return (m_value ? 1 : 0);
			}
		}



		public override long GetInt64Value(out ValueAttributes value_attribs)
		{
			lock (m_value_access_lock)
			{
				value_attribs = m_value_attributes;
				return (m_value ? 1 : 0);
			}
		}



		/// <summary>
		/// Always returns XmlConvert's "true" or "false"; formatting_string isn't used.
		/// </summary>
		public override string GetStringValue(string formatting_string)
		{
			lock (m_value_access_lock)
			{
				return XmlConvert.ToString(m_value);
			}
		}



		public override string GetStringValue(string formatting_string, out ValueAttributes value_attribs)
		{
			lock (m_value_access_lock)
			{
				value_attribs = m_value_attributes;
				return XmlConvert.ToString(m_value);
			}
		}



		public override void CopyTo(IVariable destination)
		{
			lock (m_value_access_lock)
			{
				destination.SetBoolValue(m_value, m_value_attributes);
			}
		}



		public override void CopyTo(CommunicationVariable destination, ValueSelection selection_type)
		{
			lock (m_value_access_lock)
			{
				destination.SetBoolValue(selection_type, m_value, m_value_attributes.RuntimeAttributes, ValueTransformation.None);
			}
		}



		public override void CopyFrom(CommunicationVariable source)
		{
			lock (m_value_access_lock)
			{
				// The incoming value lands in the staged slot, so it becomes visible only after
				// CommitValue.
				this.m_temp_value = source.GetBool(ValueSelection.Input, out m_temp_value_attributes.RuntimeAttributes, ValueTransformation.None);
				m_CycleInitValue = m_temp_value;
			}
		}



		public override bool XChangedDuringEvaluationAndNewValue()
		{
			lock (m_value_access_lock)
			{
				// Example: CopyFrom stages true, evaluation sets false, and the commit runs. The
				// committed false differs from true, so the first call returns true and resets the
				// start value to false. A second call then returns false.
				bool changed = (this.m_value != this.m_CycleInitValue);
				if (changed)
				{
					this.m_CycleInitValue = this.m_value;
				}
				return changed;
			}
		}

		public override VariableComparison CompareTo(CommunicationVariable comm_variable, ValueSelection selection)
		{
			RuntimeValueAttributes timestamp;
			// The communication value is read before the lock is taken, so only this variable's
			// state is held under it.
			bool value = comm_variable.GetBool(selection, out timestamp, ValueTransformation.None);

			lock (m_value_access_lock)
			{
				// Booleans have no order, so a mismatch sets both Less and Greater; the timestamp
				// comparison is then OR-ed into the result.
				VariableComparison result = (this.m_value == value ? VariableComparison.ValueEqual : VariableComparison.ValueLess | VariableComparison.ValueGreater);			// compare values first
				result |= this.CompareUpdateTime(timestamp.Time);
				return result;
			}
		}



		public override void SetBoolValue(bool val, ValueAttributes value_attribs)
		{
			lock (m_value_access_lock)
			{
				this.m_temp_value_attributes = value_attribs;
				this.m_temp_value = val;
			}
		}



		public override void SetDoubleValue(double val, ValueAttributes value_attribs)
		{
			lock (m_value_access_lock)
			{
				this.m_temp_value_attributes = value_attribs;
				// Any nonzero value stages true, and so does NaN, because NaN == 0.0 is false.
				this.m_temp_value = (val == 0.0 ? false : true);
			}
		}



		public override void SetInt64Value(long val, ValueAttributes value_attribs)
		{
			lock (m_value_access_lock)
			{
				this.m_temp_value_attributes = value_attribs;
				this.m_temp_value = (val == 0 ? false : true);
			}
		}



		public override void SetStringValue(string val, ValueAttributes value_attribs)
		{
			lock (m_value_access_lock)
			{
				try
				{
					// The attributes are staged before parsing, so a string that XmlConvert
					// rejects still stores them, with false as the value.
					this.m_temp_value_attributes = value_attribs;
					this.m_temp_value = XmlConvert.ToBoolean(val);
				}
				catch
				{
					m_temp_value = false;
				}
			}
		}



		public override object GetValue()
		{
			lock (m_value_access_lock)
			{
				return m_value;
			}
		}



		public override object GetValue(out ValueAttributes value_attribs)
		{
			lock (m_value_access_lock)
			{
				value_attribs = m_value_attributes;
				return m_value;
			}
		}



		public override void SetValue(object val, ValueAttributes value_attribs)
		{
			lock (m_value_access_lock)
			{
				try
				{
					this.m_temp_value_attributes = value_attribs;
					this.m_temp_value = Convert.ToBoolean(val);
				}
				catch
				{
					m_temp_value = false;
				}
			}
		}



		public override void CommitValue(bool set_value_written, bool replace_bad_comm_quality)
		{
			lock (m_value_access_lock)
			{
				TryToReplaceQuality(replace_bad_comm_quality);
				// Quality is adjusted before the staged value is published, all while holding the
				// lock.
				this.m_value = m_temp_value;

				ValueWritten(set_value_written);			// set being written
			}
		}


		public override string GetStringForStorage()
		{
			lock (m_value_access_lock)
			{
				return XmlConvert.ToString(m_value);
			}
		}



		public override void SetFromStorageString(string val)
		{
			lock (m_value_access_lock)
			{
				// Writes the committed value directly and skips the staged one; a string that
				// XmlConvert can't parse throws here.
				m_value = XmlConvert.ToBoolean(val);
			}
		}
	}
}
