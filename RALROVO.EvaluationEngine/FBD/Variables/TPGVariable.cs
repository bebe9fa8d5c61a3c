/*
 * Holds a TPGValue in two stages: SetTPGValue, SetValue and CopyFrom write a pending value under
 * the shared lock, CommitValue copies it into the committed value, and getters read the committed
 * one. Scalar reads go through the committed value's CurrentValues, which SetCurrentValues updates
 * for a given date and time, while every scalar setter throws. Change detection and comparison
 * both match item arrays and special-event arrays element by element. The value is saved and
 * restored as XML text.
 */
#region Using directives

using System;
using System.Xml;
using System.IO;
using System.Globalization;

using RALROVO.JalmeDor.SCADA.Runtime.Shared;
using RALROVO.JalmeDor.SCADA.Runtime.Shared.Data;

#endregion

namespace RALROVO.EvaluationEngine.FBD.Variables
{
	public class TPGVariable : IVariable
	{
		#region Instance variables

		private TPGValue m_temp_value;

		private TPGValue m_value;

		/// <summary>
		/// Baseline from the start of the evaluation cycle, compared against the committed value in
		/// XChangedDuringEvaluationAndNewValue.
		/// </summary>
		private TPGValue m_CycleInitValue;

		#endregion

		#region Constructors

		public TPGVariable(string variable_name, string unit, Guid guid, object init_value, FunctionNode parent_node) :
			base(parent_node, variable_name, unit, guid)
		{
			try
			{
				// A null init value gives a minimal well-defined TPGValue; a value of another type
				// fails the cast and takes the same fallback in the catch.
				if (init_value != null)
					m_value = (TPGValue) init_value;
				else
					m_value = TPGValue.CreateMinimalWellDefined();
			}
			catch
			{
				m_value = TPGValue.CreateMinimalWellDefined();
			}
			m_temp_value = m_value;
		}

		public TPGVariable(string variable_name, string unit, object init_value, FunctionNode parent_node) :
			this (variable_name, unit, Guid.Empty, init_value, parent_node)
		{
		}

		public TPGVariable(string variable_name, string unit, object init_value) :
			this (variable_name, unit, Guid.Empty, init_value, null)
		{
		}

		public TPGVariable(string variable_name, string unit, Guid guid, object init_value) :
			this (variable_name, unit, guid, init_value, null)
		{
		}

		#endregion

		#region Properties

		public override Type UnderlyingType
		{
			get
			{
				return typeof(TPGValue);
			}
		}

		#endregion

		#region Methods

		public void SetCurrentValues(DateTime associated_date_time)
		{
			lock(m_value_access_lock)
			{
				// Updates the committed value's CurrentValues for the given time; the scalar
				// getters return whatever this last produced.
				m_value.SetCurrentValues(associated_date_time);
			}
		}

		#endregion

		#region IVariable Members

		public override bool GetBoolValue()
		{
			lock(m_value_access_lock)
			{
				return m_value.CurrentValues.BoolValue;
			}
		}

		public override bool GetBoolValue(out ValueAttributes value_attribs)
		{
			lock(m_value_access_lock)
			{
				value_attribs = m_value_attributes;
				return m_value.CurrentValues.BoolValue;
			}
		}

		public override double GetDoubleValue()
		{
			lock(m_value_access_lock)
			{
				return m_value.CurrentValues.DoubleValue;
			}
		}

		public override double GetDoubleValue(out ValueAttributes value_attribs)
		{
			lock(m_value_access_lock)
			{
				value_attribs = m_value_attributes;
				return m_value.CurrentValues.DoubleValue;
			}
		}

		public override long GetInt64Value()
		{
			lock(m_value_access_lock)
			{
				return m_value.CurrentValues.Int64Value;
			}
		}

		public override long GetInt64Value(out ValueAttributes value_attribs)
		{
			lock(m_value_access_lock)
			{
				value_attribs = m_value_attributes;
				return m_value.CurrentValues.Int64Value;
			}
		}

		public override string GetStringValue(string formatting_string)
		{
			lock(m_value_access_lock)
			{
				string str_val = m_value.CurrentValues.StringValue;
				// A null or empty current string is shown as the placeholder "TPG"; the formatting
				// string is not used.
				if ((str_val == null) || (str_val == ""))
					return "TPG";
				return str_val;
			}
		}

		public override string GetStringValue(string formatting_string, out ValueAttributes value_attribs)
		{
			lock(m_value_access_lock)
			{
				value_attribs = m_value_attributes;
				string str_val = m_value.CurrentValues.StringValue;
				if ((str_val == null) || (str_val == ""))
					return "TPG";
				return str_val;
			}
		}

		public override void CopyTo(IVariable destination)
		{
			// Only TPGVariable destinations receive a value; any other destination is left
			// unchanged, and errors from the copy are swallowed.
			if (destination is TPGVariable)
			{
				lock(m_value_access_lock)
				{
					try
					{
						((destination as TPGVariable)).SetTPGValue(m_value, m_value_attributes);
					}
					catch
					{
					}
				}
			}
		}

		public override void CopyTo(CommunicationVariable destination, ValueSelection selection_type)
		{
			lock(m_value_access_lock)
			{
				try
				{
					// The as-cast gives null for a communication variable of another type; the
					// resulting exception is caught, so nothing is copied.
					TPGCommunicationVariable tpg_comm_ref =
						(destination as TPGCommunicationVariable);
					tpg_comm_ref.SetTPGValue(selection_type, m_value, m_value_attributes.RuntimeAttributes, ValueTransformation.None);
				}
				catch
				{
				}
			}
		}

		public override void CopyFrom(CommunicationVariable source)
		{
			try
			{
				// A null source or one of another type is ignored, so the pending value and the
				// baseline stay as they were.
				if ((source != null) && (source is TPGCommunicationVariable))
				{
					lock(m_value_access_lock)
					{
						TPGCommunicationVariable tpg_comm_ref = (source as TPGCommunicationVariable);
						TPGValue new_src_val = tpg_comm_ref.GetTPGValue(ValueSelection.Input, out m_temp_value_attributes.RuntimeAttributes, ValueTransformation.None);
						// The same source value becomes both the pending value and the cycle
						// baseline, so committing it alone is not reported as a change.
						TPGValue.Assign(ref m_temp_value, new_src_val);
						TPGValue.Assign(ref m_CycleInitValue, new_src_val);
					}
				}
			}
			catch
			{
			}
		}

		public override bool XChangedDuringEvaluationAndNewValue()
		{
			lock (m_value_access_lock)
			{
				TPGItem[] old_items = m_CycleInitValue.GetItemsCopy();
				TPGItem[] new_items = m_value.GetItemsCopy();

				// -1 stands for a null SpecialEvents array, so null and an empty array of length 0
				// count as different.
				int old_spec_evts_len = -1;
				int new_spec_evts_len = -1;

				if (m_CycleInitValue.SpecialEvents != null)
					old_spec_evts_len = m_CycleInitValue.SpecialEvents.Length;
				if (m_value.SpecialEvents != null)
					new_spec_evts_len = m_value.SpecialEvents.Length;

				// Elements are compared only when both counts match. Example: 3 items on each side
				// with both SpecialEvents null gives -1 and -1, so the item loop runs and the
				// special-event loop runs zero times.
				if ((old_items.Length == new_items.Length) && (old_spec_evts_len == new_spec_evts_len))
				{
					bool is_equal = true;

					for (int i = 0; i < old_items.Length; i++)
					{
						// Items are compared with the TPGItem != operator, and the first mismatch
						// ends the loop.
						if (old_items[i] != new_items[i])
						{
							is_equal = false;
							break;
						}
					}

					if (is_equal)
					{
						for (int i = 0; i < old_spec_evts_len; i++)
						{
							if (m_CycleInitValue.SpecialEvents[i] != m_value.SpecialEvents[i])
							{
								is_equal = false;
								break;
							}
						}
					}

					// The baseline moves to the committed value whatever the result, so each
					// change is reported once.
					TPGValue.Assign(ref m_CycleInitValue, m_value);

					return !is_equal;
				}

				// A length difference is a change; the new value becomes the baseline as well.
				TPGValue.Assign(ref m_CycleInitValue, m_value);
				return true;
			}
		}

		public override VariableComparison CompareTo(CommunicationVariable comm_variable, ValueSelection selection)
		{
			// NotValid remains when the communication variable is null or not a
			// TPGCommunicationVariable, or when anything in the comparison throws.
			VariableComparison compare = VariableComparison.NotValid;

			try
			{
				if ((comm_variable != null) && (comm_variable is TPGCommunicationVariable))
				{
					lock (m_value_access_lock)
					{
						// Differing values have no order, so a difference is reported as both
						// ValueLess and ValueGreater; only a full element match replaces this with
						// ValueEqual.
						compare = VariableComparison.ValueLess | VariableComparison.ValueGreater;

						RuntimeValueAttributes new_attribs;
						// The value is read through GetValue and cast, so a result of another type
						// throws and ends in NotValid.
						TPGValue new_src_val = (TPGValue) comm_variable.GetValue(selection, out new_attribs, ValueTransformation.None);

						TPGItem[] new_items = new_src_val.GetItemsCopy();
						TPGItem[] local_items = m_value.GetItemsCopy();

						int new_spec_evts_len = -1;
						int local_spec_evts_len = -1;

						//////////////////////////////////////
						// Assume less or greater differences
						if (new_src_val.SpecialEvents != null)
							new_spec_evts_len = new_src_val.SpecialEvents.Length;
						if (m_value.SpecialEvents != null)
							local_spec_evts_len = m_value.SpecialEvents.Length;

						if ((new_items.Length == local_items.Length) && (new_spec_evts_len == local_spec_evts_len))
						{
							bool is_equal = true;

							for (int i = 0; i < new_items.Length; i++)
							{
								if (new_items[i] != local_items[i])
								{
									is_equal = false;
									break;
								}
							}

							if (is_equal)
							{
								for (int i = 0; i < new_spec_evts_len; i++)
								{
									if (new_src_val.SpecialEvents[i] != m_value.SpecialEvents[i])
									{
										is_equal = false;
										break;
									}
								}
							}

							if (is_equal)
								compare = VariableComparison.ValueEqual;
						}

						//////////////////////////////////////
						// Handle time comparison
						compare = compare | CompareUpdateTime(new_attribs.Time);
					}
				}
			}
			catch
			{
				compare = VariableComparison.NotValid;
			}

			return compare;
		}

		public override void  SetBoolValue(bool val, ValueAttributes value_data)
		{
			// Scalar setters are not supported; values enter only through SetTPGValue, SetValue or
			// CopyFrom.
			throw new ApplicationException("not implemented");
		}

		public override void  SetDoubleValue(double val, ValueAttributes value_data)
		{
			throw new ApplicationException("not implemented");
		}

		public override void  SetInt64Value(long val, ValueAttributes value_data)
		{
			throw new ApplicationException("not implemented");
		}

		public override void SetStringValue(string val, ValueAttributes value_data)
		{
			throw new ApplicationException("not implemented");
		}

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

		/// <summary>
		/// CopyTo uses this to pass a value between TPGVariables; the value lands in the pending
		/// slot and needs CommitValue before getters see it.
		/// </summary>
		public void SetTPGValue(TPGValue val, ValueAttributes value_attribs)
		{
			lock (m_value_access_lock)
			{
				m_temp_value_attributes = value_attribs;
				TPGValue.Assign(ref m_temp_value, val);
			}
		}

		/// <summary>
		/// Returns the committed value, so a value set since the last CommitValue is not seen here.
		/// </summary>
		public TPGValue GetTPGValue()
		{
			lock (m_value_access_lock)
			{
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
					// A val of another type fails the cast; the catch then puts a minimal
					// well-defined value in the pending slot and keeps the new attributes.
					TPGValue.Assign(ref m_temp_value, (TPGValue) val);
				} 
				catch
				{
					m_temp_value = TPGValue.CreateMinimalWellDefined();
				}
			}
		}

		public override void CommitValue(bool set_value_written, bool replace_bad_comm_quality)
		{
			lock (m_value_access_lock)
			{
				TryToReplaceQuality(replace_bad_comm_quality);
				// Quality handling, the copy into the committed value and ValueWritten all run
				// under one lock.
				TPGValue.Assign(ref m_value, m_temp_value);
				ValueWritten(set_value_written);
			}
		}

		public override string GetStringForStorage()
		{
			lock(m_value_access_lock)
			{
 				// The invariant-culture StringWriter collects the XML text that
 				// SetFromStorageString later parses back.
 				using(StringWriter sw = new StringWriter (CultureInfo.InvariantCulture))
				{
					// Save out into an XmlTextWriter
					XmlTextWriter xtw = new XmlTextWriter(sw);

					m_value.SaveToXMLWithBackwardCompatibility(xtw);

					// Closing the XML writer flushes its output before the text is read out of the
					// StringWriter.
					xtw.Close();

					return sw.ToString();
				}
			}
		}


		/// <summary>
		/// Restores the committed value directly; the pending value and the baseline are left as
		/// they were.
		/// </summary>
		public override void SetFromStorageString(string val)
		{
			lock(m_value_access_lock)
			{
				///////////////
				// Note that the TPGVariable implementation requires that we add surrounding <Value> tags
				val = "<Value>" + val + "</Value>";

				try
				{
					XmlDocument doc = new XmlDocument();
					// With no resolver, LoadXml fetches no external DTDs or entities named in the
					// stored text.
					doc.XmlResolver = null;
					doc.LoadXml(val);
					// ChildNodes[0] is the added Value element, which is the only top-level node
					// of the wrapped text.
					m_value = TPGValue.LoadFromXMLAndMakeWellDefined(doc.ChildNodes[0]);
				}
				catch (Exception )
				{
					// Text that is not well-formed XML, or that the loader rejects, leaves a
					// minimal well-defined value instead of an exception.
					m_value = TPGValue.CreateMinimalWellDefined();
				}
			}
		}

		#endregion
	}
}
