/*
 * Holds one text value for the evaluation engine and converts it to and from bool, double, Int64,
 * object, communication variables and storage strings. Writes use two stages: the setters and
 * CopyFrom fill m_temp_value and m_temp_value_attributes, and only CommitValue moves the pending
 * text into m_value. The getters, CopyTo, CompareTo and GetStringForStorage all read m_value.
 * Every member that touches these fields takes m_value_access_lock, so reads and writes of the two
 * slots are serialized. Numeric reads parse the text in XML (culture-independent) form and fall
 * back to NaN or 0 when it does not parse.
 */
using System;
using System.Globalization;
using System.Xml;
using RALROVO.JalmeDor.SCADA.Runtime.Shared.Data;

namespace RALROVO.EvaluationEngine.FBD.Variables
{
    public class StringVariable : IVariable
    {
        /// <summary>
        /// Pending text written by the setters and CopyFrom; readers do not see it until
        /// CommitValue copies it into m_value.
        /// </summary>
        string m_temp_value;
        /// <summary>
        /// Committed text returned by every getter and used by CopyTo, CompareTo and storage.
        /// </summary>
        string m_value;

        /// <summary>
        /// Convert.ToString with the invariant culture turns the initial object into text, so 1.5
        /// becomes "1.5" whatever the machine culture, and a null init_value becomes an empty
        /// string; if the conversion throws, the value starts empty.
        /// </summary>
        public StringVariable(string variable_name, string unit, Guid guid, object init_value, FunctionNode parent_node)
            : base(parent_node, variable_name, unit, guid)
        {
            try
            {
                m_value = Convert.ToString(init_value, CultureInfo.InvariantCulture);
            }
            catch
            {
                m_value = "";
            }
            // Seeds the pending slot with the initial text, so a CommitValue that comes before any
            // set keeps the initial value instead of replacing it.
            m_temp_value = m_value;
        }

        public StringVariable(string variable_name, string unit, object init_value, FunctionNode parent_node) :
            this(variable_name, unit, Guid.Empty, init_value, parent_node)
        {
        }

        public StringVariable(string variable_name, string unit, object init_value) :
            this(variable_name, unit, Guid.Empty, init_value, null)
        {
        }

        public StringVariable(string variable_name, string unit, Guid guid, object init_value) :
            this(variable_name, unit, guid, init_value, null)
        {
        }
        public override Type UnderlyingType { get { return (typeof(string)); } }

        /// <summary>
        /// True only when the text equals "TRUE" ignoring case, so "true" and "True" give true,
        /// while "1", "yes" or an empty string give false.
        /// </summary>
        public override bool GetBoolValue()
        {
            lock (m_value_access_lock)
            {
                return ((m_value.ToUpper() == "TRUE"));
            }
        }

        public override bool GetBoolValue(out ValueAttributes value_attribs)
        {
            lock (m_value_access_lock)
            {
                value_attribs = m_value_attributes;
                return (m_value.ToUpper() == "TRUE");
            }
        }

        public override double GetDoubleValue()
        {
            lock (m_value_access_lock)
            {
                double ret_val = double.NaN;
                try
                {
                    ret_val = XmlConvert.ToDouble(m_value);
                }
                catch { }
                return ret_val;
            }
        }

        public override double GetDoubleValue(out ValueAttributes value_attribs)
        {
            lock (m_value_access_lock)
            {
                double ret_val = double.NaN;
                value_attribs = m_value_attributes;
                try
                {
                    ret_val = XmlConvert.ToDouble(m_value);
                }
                catch { }
                return ret_val;
            }
        }

        /// <summary>
        /// XmlConvert.ToInt64 accepts only whole numbers, so "42" gives 42, while "3.5", "abc" or a
        /// number outside the Int64 range gives 0, which looks the same as a stored "0".
        /// </summary>
        public override Int64 GetInt64Value()
        {
            lock (m_value_access_lock)
            {
                Int64 ret_val = 0;
                try
                {
                    ret_val = XmlConvert.ToInt64(m_value);
                }
                catch { }
                return ret_val;
            }
        }

        public override Int64 GetInt64Value(out ValueAttributes value_attribs)
        {
            lock (m_value_access_lock)
            {
                Int64 ret_val = 0;
                value_attribs = m_value_attributes;
                try
                {
                    ret_val = XmlConvert.ToInt64(m_value);
                }
                catch { }
                return ret_val;
            }
        }

        /// <summary>
        /// formatting_string is not used; the committed text is returned unchanged.
        /// </summary>
        public override string GetStringValue(string formatting_string)
        {
            lock (m_value_access_lock)
            {
                return (m_value);
            }
        }

        public override string GetStringValue(string formatting_string, out ValueAttributes value_attribs)
        {
            lock (m_value_access_lock)
            {
                value_attribs = m_value_attributes;
                return (m_value);
            }
        }

        /// <summary>
        /// Passes the committed text and attributes to the destination's SetStringValue, which does
        /// any conversion to the destination type; that setter runs while this variable's lock is
        /// held.
        /// </summary>
        public override void CopyTo(IVariable destination)
        {
            lock (m_value_access_lock)
            {
                destination.SetStringValue(m_value, m_value_attributes);
            }
        }

        /// <summary>
        /// Only the runtime part of the attributes is forwarded, and ValueTransformation.None hands
        /// the text over without transformation.
        /// </summary>
        public override void CopyTo(CommunicationVariable destination, ValueSelection selection_type)
        {
            lock (m_value_access_lock)
            {
                destination.SetStringValue(selection_type, m_value, m_value_attributes.RuntimeAttributes, ValueTransformation.None);
            }
        }

        /// <summary>
        /// Reads the source's current text into the pending slot and writes its runtime attributes
        /// straight into the pending attributes through the out parameter; a CommitValue is still
        /// needed to make them visible.
        /// </summary>
        public override void CopyFrom(CommunicationVariable source)
        {
            lock (m_value_access_lock)
            {
                m_temp_value = source.GetString(ValueSelection.Current, out m_temp_value_attributes.RuntimeAttributes, ValueTransformation.None);
            }
        }

        /// <summary>
        /// The communication value is fetched before the lock is taken. Equality uses ordinal ==,
        /// while ordering uses string.CompareTo, which compares by the current culture. The value
        /// flag is then OR-ed with CompareUpdateTime on the communication value's time stamp; for
        /// example "abc" against "abd" gives ValueLess combined with the time flag.
        /// </summary>
        public override VariableComparison CompareTo(CommunicationVariable comm_variable, ValueSelection selection)
        {
            RuntimeValueAttributes attrs;
            String cv_value = comm_variable.GetString(selection, out attrs, ValueTransformation.None);
            VariableComparison ret_val;
            lock (m_value_access_lock)
            {
                if (m_value == cv_value)
                {
                    ret_val = VariableComparison.ValueEqual;
                }
                else if (m_value.CompareTo(cv_value) < 0)
                {
                    ret_val = VariableComparison.ValueLess;
                }
                else
                {
                    ret_val = VariableComparison.ValueGreater;
                }

                ret_val = ret_val | this.CompareUpdateTime(attrs.Time);
            }
            return ret_val;
        }

        /// <summary>
        /// Stores lowercase "true" or "false", which GetBoolValue reads back without regard to
        /// case.
        /// </summary>
        public override void SetBoolValue(bool val, ValueAttributes value_attribs)
        {
            lock (m_value_access_lock)
            {
                m_temp_value_attributes = value_attribs;
                m_temp_value = val ? "true" : "false";
            }
        }

        public override void SetDoubleValue(double val, ValueAttributes value_attribs)
        {
            lock (m_value_access_lock)
            {
                m_temp_value_attributes = value_attribs;
                // Stored in XML number form so that GetDoubleValue can parse it in any culture.
                m_temp_value = XmlConvert.ToString(val);
            }
        }

        /// <summary>
        /// Int64.ToString without a format provider uses the current culture.
        /// </summary>
        public override void SetInt64Value(Int64 val, ValueAttributes value_attribs)
        {
            lock (m_value_access_lock)
            {
                m_temp_value_attributes = value_attribs;
                m_temp_value = val.ToString();
            }
        }

        /// <summary>
        /// A null string is stored as empty, so this path never hands null to the getters.
        /// </summary>
        public override void SetStringValue(string val, ValueAttributes value_attribs)
        {
            lock (m_value_access_lock)
            {
                if (val == null)
                {
                    val = string.Empty;
                }
                m_temp_value_attributes = value_attribs;
                m_temp_value = val;
            }
        }
        
        public override object GetValue()
        {
            lock (m_value_access_lock)
            {
                return (m_value);
            }
        }

        public override object GetValue(out ValueAttributes value_attribs)
        {
            lock (m_value_access_lock)
            {
                value_attribs = m_value_attributes;
                return (m_value);
            }
        }

        /// <summary>
        /// The attributes are assigned before ToString is called; if val is null, ToString throws,
        /// the new attributes stay and the pending text becomes empty.
        /// </summary>
        public override void SetValue(object val, ValueAttributes value_attribs)
        {
            lock (m_value_access_lock)
            {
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

        /// <summary>
        /// TryToReplaceQuality runs first with replace_bad_comm_quality. Then the pending text
        /// becomes the committed value, and ValueWritten is called with set_value_written, all
        /// under one lock.
        /// </summary>
        public override void CommitValue(bool set_value_written, bool replace_bad_comm_quality)
        {
            lock (m_value_access_lock)
            {
                this.TryToReplaceQuality(replace_bad_comm_quality);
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
            lock (m_value_access_lock)
            {
                return (m_value);
            }
        }

        /// <summary>
        /// Writes the committed value directly, bypassing the pending slot and CommitValue, and
        /// leaves the attributes as they are; null becomes an empty string.
        /// </summary>
        public override void SetFromStorageString(string val)
        {
            lock (m_value_access_lock)
            {
                if (val == null)
                {
                    val = string.Empty;
                }
                m_value = val;
            }
        }
    }    
}
