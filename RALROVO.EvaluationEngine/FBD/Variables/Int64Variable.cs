/*
 * Holds a 64-bit integer for the evaluation engine with double buffering: the Set...Value methods
 * and CopyFrom write only a pending value and pending attributes, while the getters, CopyTo and
 * CompareTo read the committed value. CommitValue moves the pending value into the committed one,
 * so writes become visible only after a commit. CopyFrom also records a cycle baseline that
 * XChangedDuringEvaluationAndNewValue compares with the committed value. Every member after the
 * constructors takes m_value_access_lock around its field access.
 */
using System;
using System.Globalization;
using System.Xml;
using RALROVO.JalmeDor.SCADA.Runtime.Shared;
using RALROVO.JalmeDor.SCADA.Runtime.Shared.Data;

namespace RALROVO.EvaluationEngine.FBD.Variables {
    public class Int64Variable : IVariable {
        /// <summary>
        /// Pending value from the Set methods and CopyFrom; it reaches m_value only in CommitValue.
        /// </summary>
        private Int64 m_temp_value;
        private Int64 m_value;
        /// <summary>
        /// Baseline set by CopyFrom and by each detected change.
        /// </summary>
        private Int64 m_CycleInitValue;
        /// <summary>
        /// Converts init_value with the invariant culture, so a boxed double 12.7 becomes 13, null
        /// becomes 0, and any conversion failure leaves 0; the pending value starts equal to the
        /// committed one, so an early commit keeps it.
        /// </summary>
        public Int64Variable (string variable_name, string unit, Guid guid, object init_value, FunctionNode parent_node) : 
            base (parent_node, variable_name, unit, guid) {
            try {
                m_value = Convert.ToInt64 (init_value, CultureInfo.InvariantCulture);
            } catch { m_value = 0; }
            m_temp_value = m_value;
        }
        public Int64Variable (string variable_name, string unit, object init_value, FunctionNode parent_node) :
            this (variable_name, unit, Guid.Empty, init_value, parent_node) { }
        public Int64Variable (string variable_name, string unit, object init_value) :
            this (variable_name, unit, Guid.Empty, init_value, null) { }
        public Int64Variable (string variable_name, string unit, Guid guid, object init_value):
            this (variable_name, unit, guid, init_value, null) { }

        #region IVariable implementation
        public override Type UnderlyingType { get { return typeof (Int64); } }

        public override bool GetBoolValue () {
            // Any nonzero value reads as true, e.g. -5.
            lock (m_value_access_lock) return m_value != 0;
        }
        public override bool GetBoolValue (out ValueAttributes value_attribs) {
            lock (m_value_access_lock) {
                value_attribs = m_value_attributes;
                return m_value != 0;
            }
        }
        public override double GetDoubleValue () {
            lock (m_value_access_lock) return (double) m_value;
        }
        public override double GetDoubleValue (out ValueAttributes value_attribs) {
            lock (m_value_access_lock) {
                value_attribs = m_value_attributes;
                return m_value;
            }
        }

        public override Int64 GetInt64Value () {
            lock (m_value_access_lock) return m_value;
        }
        public override Int64 GetInt64Value (out ValueAttributes value_attribs) {
            lock (m_value_access_lock) {
                value_attribs = m_value_attributes;
                return m_value;
            }
        }
        public override string GetStringValue (string formatting_string) {
            lock (m_value_access_lock) {
                // A null or empty format gives the XML schema form, so -42 becomes "-42";
                // otherwise .NET numeric formats apply with the invariant culture, so "N0" turns
                // 1234567 into "1,234,567".
                if (formatting_string == null || formatting_string == "")
                    return XmlConvert.ToString(m_value);
                return m_value.ToString (formatting_string, CultureInfo.InvariantCulture);
            }
        }
        public override string GetStringValue (string formatting_string, out ValueAttributes value_attribs) {
            lock (m_value_access_lock) {
                value_attribs = m_value_attributes;
                if (formatting_string == null || formatting_string == "")
                    return XmlConvert.ToString(m_value);
                return m_value.ToString (formatting_string, CultureInfo.InvariantCulture);
            }
        }

        public override void CopyTo (IVariable destination) {
            // Sends the committed value, not the pending one, through the destination's
            // SetInt64Value.
            lock (m_value_access_lock) destination.SetInt64Value (m_value, m_value_attributes);
        }
        public override void CopyTo(CommunicationVariable destination, ValueSelection selection_type) {
            lock (m_value_access_lock)
                destination.SetInt64Value (selection_type, m_value, m_value_attributes.RuntimeAttributes,
                    ValueTransformation.None);
        }
        public override void CopyFrom(RALROVO.JalmeDor.SCADA.Runtime.Shared.Data.CommunicationVariable source) {
            lock(m_value_access_lock)
            {
                // Fills the pending value and the runtime part of the pending attributes from the
                // source's input selection, and sets the cycle baseline to the same value; m_value
                // changes only at the next CommitValue.
                m_temp_value = source.GetInt64(ValueSelection.Input, out m_temp_value_attributes.RuntimeAttributes, ValueTransformation.None);
                m_CycleInitValue = m_temp_value;
            }
        }
        /// <summary>
        /// Returns true when the committed value differs from the baseline and moves the baseline
        /// to it. Example: baseline 5 and committed 7 give true, and a second call without a new
        /// commit gives false.
        /// </summary>
        public override bool XChangedDuringEvaluationAndNewValue() {
            lock(m_value_access_lock)
            {
                bool changed = (m_value != m_CycleInitValue);
                if(changed)
                    m_CycleInitValue = m_value;
        
                return changed;
            }
        }
        public override VariableComparison CompareTo(CommunicationVariable comm_variable, ValueSelection selection) {
            RuntimeValueAttributes runtime_attributes;
            // The other variable is read before the lock is taken, so the lock guards only this
            // object's fields.
            Int64 other_value = comm_variable.GetInt64(selection, out runtime_attributes,
                ValueTransformation.None);
            VariableComparison value_comparison;
            lock (m_value_access_lock) {
                if (m_value == other_value)
                    value_comparison = VariableComparison.ValueEqual;
                else if (m_value < other_value)
                    value_comparison = VariableComparison.ValueLess;
                else
                    value_comparison = VariableComparison.ValueGreater;

                // ORs the base-class update-time flag into the value ordering, so the result
                // carries both.
                value_comparison |= CompareUpdateTime(runtime_attributes.Time);
            }

            return value_comparison;
        }

        public override void SetBoolValue(bool val, ValueAttributes value_attribs) {
            lock (m_value_access_lock) {
                m_temp_value_attributes = value_attribs;
                m_temp_value = val ? 1 : 0;
            }
        }
        public override void SetDoubleValue (double val, ValueAttributes value_attribs) {
            lock (m_value_access_lock) {
                m_temp_value_attributes = value_attribs;
                // The cast truncates toward zero, so 2.9 becomes 2 and -2.9 becomes -2.
                m_temp_value = (Int64)val;
            }
        }
        public override void SetInt64Value(Int64 val, ValueAttributes value_attribs) {
            lock (m_value_access_lock) {
                m_temp_value_attributes = value_attribs;
                m_temp_value = val;
            }
        }

        public override void SetStringValue (string val, ValueAttributes value_attribs) {
        	lock (m_value_access_lock) {
        		// The attributes are stored before parsing, so input that is not a valid xs:long,
        		// such as "1.5", still updates them while the pending value becomes 0.
        		try {
        			m_temp_value_attributes = value_attribs;
        			m_temp_value = XmlConvert.ToInt64 (val);
        		} catch { m_temp_value = 0; }
        	}
        }

        public override object GetValue () {
            lock (m_value_access_lock) return m_value;
        }
        public override object GetValue (out ValueAttributes value_attribs) {
            lock (m_value_access_lock) {
                value_attribs = m_value_attributes;
                return m_value;
            }
        }
        public override void SetValue (object val, ValueAttributes value_attribs) {
            lock (m_value_access_lock) {
                try {
                    m_temp_value_attributes = value_attribs;
                    // Convert.ToInt64 rounds to the nearest even integer, so 2.5 gives 2 and 3.5
                    // gives 4, unlike the truncation in SetDoubleValue; null gives 0.
                    m_temp_value = Convert.ToInt64 (val);
                } catch { m_temp_value = 0; }
            }
        }

        /// <summary>
        /// TryToReplaceQuality runs before the pending value is copied, and ValueWritten runs after
        /// it, all under one lock.
        /// </summary>
        public override void CommitValue(bool set_value_written, bool replace_bad_comm_quality) {
            lock (m_value_access_lock) {
                TryToReplaceQuality (replace_bad_comm_quality);
                m_value = m_temp_value;
                ValueWritten (set_value_written);
            }
        }

        public override string GetStringForStorage () {
            lock (m_value_access_lock) return XmlConvert.ToString (m_value);
        }

        public override void SetFromStorageString (string val) {
            // Writes the committed value directly and skips the pending one, so a later
            // CommitValue replaces it with whatever is pending; parse exceptions from XmlConvert
            // are not caught.
            lock (m_value_access_lock) m_value = XmlConvert.ToInt64 (val);
        }
        #endregion
    }
}
