/*
 * Wraps a TPGValue for the evaluation engine, using the same pending-and-committed scheme as the
 * string variable. SetTPGValue, SetValue and CopyFrom fill m_temp_value, CommitValue assigns it
 * into m_value, and the getters, CopyTo, CompareTo and storage work on m_value. Scalar reads come
 * from the committed value's CurrentValues, which SetCurrentValues refreshes for a given time,
 * while the four scalar setters throw. Transfers work only between TPG types: other types are
 * ignored or answered with NotValid, and exceptions in these transfers are swallowed. Persistence
 * goes through XML: GetStringForStorage writes the value and SetFromStorageString parses it back.
 */
using System;
using System.Globalization;
using System.IO;
using System.Xml;
using RALROVO.JalmeDor.SCADA.Runtime.Shared.Data;

namespace RALROVO.EvaluationEngine.FBD.Variables
{
    public class TPGVariable : IVariable
    {
        /// <summary>
        /// Pending value filled by SetTPGValue, SetValue and CopyFrom; the constructor does not set
        /// it.
        /// </summary>
        TPGValue m_temp_value;
        /// <summary>
        /// Committed value read by the getters, CopyTo, CompareTo and GetStringForStorage.
        /// </summary>
        TPGValue m_value;

        /// <summary>
        /// A null init_value, or one that is not a TPGValue so that the cast throws, yields
        /// TPGValue.CreateMinimalWellDefined(); otherwise the cast object is stored as the
        /// committed value.
        /// </summary>
        public TPGVariable(string variable_name, string unit, Guid guid, object init_value, FunctionNode parent_node)
            : base(parent_node, variable_name, unit, guid)
        {
            try
            {
                if (init_value != null)
                {
                    m_value = (TPGValue)init_value;
                }
                else
                {
                    m_value = TPGValue.CreateMinimalWellDefined();
                }
            }
            catch
            {
                m_value = TPGValue.CreateMinimalWellDefined();
            }
        }

        public TPGVariable(string variable_name, string unit, object init_value, FunctionNode parent_node) :
            this(variable_name, unit, Guid.Empty, init_value, parent_node)
        {
        }

        public TPGVariable(string variable_name, string unit, object init_value) :
            this(variable_name, unit, Guid.Empty, init_value, null)
        {
        }

        public TPGVariable(string variable_name, string unit, Guid guid, object init_value) :
            this(variable_name, unit, guid, init_value, null)
        {
        }

        public override Type UnderlyingType { get { return (typeof(TPGValue)); } }

        /// <summary>
        /// Acts on the committed value, not the pending one, so it needs no CommitValue; the scalar
        /// getters below read the CurrentValues held by that same committed TPGValue.
        /// </summary>
        public void SetCurrentValues(DateTime associated_date_time)
        {
            lock (m_value_access_lock)
            {
                m_value.SetCurrentValues(associated_date_time);
            }
        }

        /// <summary>
        /// Returns the bool part of the committed value's CurrentValues; no conversion happens in
        /// this class.
        /// </summary>
        public override bool GetBoolValue()
        {
            lock (m_value_access_lock)
            {                
                return (m_value.CurrentValues.BoolValue);
            }
        }

        public override bool GetBoolValue(out ValueAttributes value_attribs)
        {
            lock (m_value_access_lock)
            {
                value_attribs = m_value_attributes;
                return (m_value.CurrentValues.BoolValue);
            }
        }        

        public override double GetDoubleValue()
        {
            lock (m_value_access_lock)
            {
                return (m_value.CurrentValues.DoubleValue);
            }
        }

        public override double GetDoubleValue(out ValueAttributes value_attribs)
        {
            lock (m_value_access_lock)
            {
                value_attribs = m_value_attributes;
                return (m_value.CurrentValues.DoubleValue);
            }
        }

        public override Int64 GetInt64Value()
        {
            lock (m_value_access_lock)
            {
                return (m_value.CurrentValues.Int64Value);
            }
        }

        public override Int64 GetInt64Value(out ValueAttributes value_attribs)
        {
            lock (m_value_access_lock)
            {
                value_attribs = m_value_attributes;
                return (m_value.CurrentValues.Int64Value);
            }
        }

        /// <summary>
        /// formatting_string is not used. A null or empty current string is replaced by the literal
        /// "TPG", so callers always get non-empty text.
        /// </summary>
        public override string GetStringValue(string formatting_string)
        {
            lock (m_value_access_lock)
            {
                string ret_value = m_value.CurrentValues.StringValue;
                if (ret_value != null && ret_value != "")
                {
                    return ret_value;
                }
                else
                {
                    return "TPG";
                }
            }
        }

        public override string GetStringValue(string formatting_string, out ValueAttributes value_attribs)
        {
            lock (m_value_access_lock)
            {
                value_attribs = m_value_attributes;
                string ret_value = m_value.CurrentValues.StringValue;
                if (ret_value != null && ret_value != "")
                {
                    return ret_value;
                }
                else
                {
                    return "TPG";
                }
            }
        }

        /// <summary>
        /// Only a TPGVariable destination receives anything: its SetTPGValue puts this committed
        /// value and these attributes into its pending slot, and any exception from it is
        /// swallowed. A destination of any other type is left untouched, with no error.
        /// </summary>
        public override void CopyTo(IVariable destination)
        {
            if (destination is TPGVariable)
            {
                lock (m_value_access_lock)
                {
                    try
                    {
                        (destination as TPGVariable).SetTPGValue(m_value, m_value_attributes);
                    }
                    catch
                    { }
                }
            }
        }

        /// <summary>
        /// If the destination is not a TPGCommunicationVariable, the as-cast yields null; the
        /// resulting NullReferenceException is swallowed, so nothing is written.
        /// </summary>
        public override void CopyTo(CommunicationVariable destination, ValueSelection selection_type)
        {
            lock (m_value_access_lock)
            {
                try
                {
                    TPGCommunicationVariable tpg_dst = destination as TPGCommunicationVariable;
                    tpg_dst.SetTPGValue(selection_type, m_value, m_value_attributes.RuntimeAttributes, ValueTransformation.None);
                }
                catch
                { }
            }
        }

        /// <summary>
        /// The type check happens before the lock is taken. For a TPG source, the runtime
        /// attributes land in the pending attributes through the out parameter, and then the value
        /// is put into the pending slot with TPGValue.Assign; any failure is swallowed.
        /// </summary>
        public override void CopyFrom(CommunicationVariable source)
        {
            try
            {
                if (source != null && source is TPGCommunicationVariable)
                {
                    lock (m_value_access_lock)
                    {
                        TPGCommunicationVariable tpg_source = source as TPGCommunicationVariable;          
                        TPGValue temp = tpg_source.GetTPGValue(ValueSelection.Current, out m_temp_value_attributes.RuntimeAttributes, ValueTransformation.None);
                        TPGValue.Assign(ref m_temp_value, temp);
                    }
                }
            }
            catch
            { }
        }

        /// <summary>
        /// The result stays NotValid when the communication variable is null or not a TPG one, or
        /// when an exception occurs, for example if its GetValue returns something other than a
        /// TPGValue.
        /// </summary>
        public override VariableComparison CompareTo(CommunicationVariable comm_variable, ValueSelection selection)
        {
            VariableComparison ret_val = VariableComparison.NotValid;
            try
            {
                TPGCommunicationVariable tpg_cv = comm_variable as TPGCommunicationVariable;
                if (comm_variable != null && comm_variable is TPGCommunicationVariable)
                {
                    lock (m_value_access_lock)
                    {
                        // A mismatch is reported as ValueLess and ValueGreater together; only a
                        // full match below replaces this with ValueEqual.
                        ret_val = VariableComparison.ValueLess | VariableComparison.ValueGreater;
                        RuntimeValueAttributes attrs;
                        TPGValue cv_value = (TPGValue)comm_variable.GetValue(selection, out attrs, ValueTransformation.None);
                        TPGItem[] l_items1 = cv_value.GetItemsCopy();
                        TPGItem[] l_items2 = m_value.GetItemsCopy();
                        // -1 stands for a null SpecialEvents array, so null and an empty array
                        // count as different (-1 against 0), while two nulls match and the event
                        // loop never runs.
                        int spec_num1 = -1, spec_num2 = -1;
                        if (cv_value.SpecialEvents != null)
                        {
                            spec_num1 = cv_value.SpecialEvents.Length;
                        }
                        if (m_value.SpecialEvents != null)
                        {
                            spec_num2 = m_value.SpecialEvents.Length;
                        }
                        // Equality needs the same item count, the same event count and pairwise
                        // equality under TPGItem's != and the events' !=. For example, 3 items
                        // against 3 items with one differing item keeps ValueLess and
                        // ValueGreater.
                        if (l_items1.Length == l_items2.Length && spec_num1 == spec_num2)
                        {
                            bool value_ok = true;
                            for (int i = 0; i < l_items1.Length; i++)
                            {
                                if (l_items1[i] != l_items2[i])
                                {
                                    value_ok = false;
                                    break;
                                }
                            }
                            if (value_ok)
                            {
                                for (int i = 0; i < spec_num1; i++)
                                {
                                    if (cv_value.SpecialEvents[i] != m_value.SpecialEvents[i])
                                    {
                                        value_ok = false;
                                        break;
                                    }
                                }
                            }
                            if (value_ok)
                            {
                                ret_val = VariableComparison.ValueEqual;
                            }
                        }

                        // The time comparison is OR-ed in whether or not the values matched.
                        ret_val = ret_val | this.CompareUpdateTime(attrs.Time);
                    }
                }
            }
            catch
            {
                ret_val = VariableComparison.NotValid;
            }
            return ret_val;
        }

        /// <summary>
        /// This and the three setters below throw ApplicationException for every call. A TPG
        /// variable can be written only through SetTPGValue, SetValue, CopyFrom or
        /// SetFromStorageString.
        /// </summary>
        public override void SetBoolValue(bool val, ValueAttributes value_data)
        {
            throw (new System.ApplicationException("not implemented"));
        }

        public override void SetDoubleValue(double val, ValueAttributes value_data)
        {
            throw (new System.ApplicationException("not implemented"));
        }

        public override void SetInt64Value(Int64 val, ValueAttributes value_data)
        {
            throw (new System.ApplicationException("not implemented"));
        }

        public override void SetStringValue(string val, ValueAttributes value_data)
        {
            throw (new System.ApplicationException("not implemented"));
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
        /// Writes the pending slot only; readers see the value after CommitValue.
        /// </summary>
        public void SetTPGValue(TPGValue val, ValueAttributes value_attribs)
        {
            lock (m_value_access_lock)
            {
                m_temp_value_attributes = value_attribs;
                TPGValue.Assign(ref m_temp_value, val);
            }
        }

        public TPGValue GetTPGValue()
        {            
            lock (m_value_access_lock)
            {
                return (m_value);
            }
        }

        /// <summary>
        /// The attributes are set before the cast. If val is not a TPGValue, the cast throws and
        /// the pending value becomes a minimal well-defined TPGValue, while the new attributes
        /// remain.
        /// </summary>
        public override void SetValue(object val, ValueAttributes value_attribs)
        {
            lock (m_value_access_lock)
            {
                try
                {
                    m_temp_value_attributes = value_attribs;
                    TPGValue.Assign(ref m_temp_value, (TPGValue)val);
                }
                catch
                {
                    m_temp_value = TPGValue.CreateMinimalWellDefined();
                }
            }
        }
        
        /// <summary>
        /// TryToReplaceQuality runs first. Then the pending value is assigned into m_value with
        /// TPGValue.Assign and ValueWritten is called, all under one lock.
        /// </summary>
        public override void CommitValue(bool set_value_written, bool replace_bad_comm_quality)
        {
            lock (m_value_access_lock)
            {
                this.TryToReplaceQuality(replace_bad_comm_quality);
                TPGValue.Assign(ref m_value, m_temp_value);
                ValueWritten(set_value_written);
            }
        }

        /// <summary>
        /// The XmlTextWriter writes into a StringWriter set to the invariant culture; Close flushes
        /// the writer before the text is read, so the returned string is complete.
        /// </summary>
        public override string GetStringForStorage()
        {
            lock (m_value_access_lock)
            {
                using (StringWriter str_wrtr = new StringWriter(CultureInfo.InvariantCulture))
                {
                    XmlTextWriter txt_wrtr = new XmlTextWriter(str_wrtr);
                    m_value.SaveToXMLWithBackwardCompatibility(txt_wrtr);
                    txt_wrtr.Close();
                    return (str_wrtr.ToString());
                }
            }
        }

        public override void SetFromStorageString(string val)
        {
            lock (m_value_access_lock)
            {
                // Wrapping the stored text in a Value element makes it a single-root document that
                // XmlDocument.LoadXml accepts; ChildNodes[0] is then that wrapper, which is passed
                // to LoadFromXMLAndMakeWellDefined.
                val = "<Value>" + val + "</Value>";
                try
                {
                    XmlDocument doc = new XmlDocument();
                    doc.LoadXml(val);
                    m_value = TPGValue.LoadFromXMLAndMakeWellDefined(doc.ChildNodes[0]);
                }
                catch (System.Exception)
                {
                    // Any parse or load failure leaves a minimal well-defined value. In every case
                    // this method writes m_value directly, bypassing the pending slot and
                    // CommitValue.
                    m_value = TPGValue.CreateMinimalWellDefined();
                }
            }
        }
    }
}
