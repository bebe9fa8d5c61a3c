using System;
using System.Xml;
using System.Text;
using System.IO;
using System.Globalization;

using RALROVO.JalmeDor.SCADA.Runtime.Shared.Data;

namespace RALROVO.EvaluationEngine.FBD.Variables
{

	/// <summary>
	/// Variable that holds the complex type ByteArrayValue.
	/// </summary>
	public class ByteArrayVariable : IVariable
	{

		/// <summary>
		/// Constructor. If the variable should not be recalculated, the unit should be a string equal of "NotRecalc".
		/// </summary>
		public ByteArrayVariable(string variable_name, string unit, System.Guid guid, Object init_value, FunctionNode parent_node)
			: base(parent_node, variable_name, unit, guid)
		{
			try
			{
				// Any value that is not a ByteArrayValue, including null if ByteArrayValue is a
				// value type, falls back to a new empty value.
				m_value = (ByteArrayValue)init_value;
			}
			catch {m_value = new ByteArrayValue();}
			m_temp_value = m_value;
		}

		/// <summary>
		/// Constructor. If the variable should not be recalculated, the unit should be a string equal of "NotRecalc".
		/// </summary>
		public ByteArrayVariable(string variable_name, string unit, Object init_value, FunctionNode parent_node)
			: this(variable_name, unit, Guid.Empty, init_value, parent_node) {}

		/// <summary>
		/// Constructor. If the variable should not be recalculated, the unit should be a string equal of "NotRecalc".
		/// </summary>
		public ByteArrayVariable(string variable_name, string unit, Object init_value)
			: this(variable_name, unit, Guid.Empty, init_value, null) {}

		/// <summary>
		/// Constructor. If the variable should not be recalculated, the unit should be a string equal of "NotRecalc".
		/// </summary>
		public ByteArrayVariable(string variable_name, string unit, System.Guid guid, Object init_value)
			: this(variable_name, unit, guid, init_value, null) {}

		/// <summary>
		/// Returns type of value.
		/// </summary>
		public override Type UnderlyingType { get { return typeof(ByteArrayValue); } }

		/// <summary>
		/// Returns bool representation of variable value. Visu bitmask can be implemented by that function.
		/// </summary>
		public override bool GetBoolValue()
		{
			throw new ApplicationException("Byte array doesn't have a bool value.");
		}

		/// <summary>
		/// Returns bool representation of variable value. Visu bitmask can be implemented by that function.
		/// </summary>
		public override bool GetBoolValue(out ValueAttributes value_attribs)
		{
			throw new ApplicationException("Byte array doesn't have a bool value.");
		}

		/// <summary>
		/// Returns double representation of variable value.
		/// </summary>
		public override double GetDoubleValue()
		{
			throw new ApplicationException("Byte array doesn't have a double value.");
		}

		/// <summary>
		/// Returns double representation of variable value.
		/// </summary>
		public override double GetDoubleValue(out ValueAttributes value_attribs)
		{
			throw new ApplicationException("Byte array doesn't have a double value.");
		}

		/// <summary>
		/// Returns Int64 representation of variable value.
		/// </summary>
		public override Int64 GetInt64Value()
		{
			throw new ApplicationException("Byte array doesn't have a int64 value.");
		}

		/// <summary>
		/// Returns Int64 representation of variable value.
		/// </summary>
		public override Int64 GetInt64Value(out ValueAttributes value_attribs)
		{
			throw new ApplicationException("Byte array doesn't have a int64 value.");
		}

		/// <summary>
		/// Creates a string representation based on the actual value.
		/// </summary>
		/// <returns>String representation of the actual value.</returns>
		private string CreateStringValue()
		{
			StringBuilder buff = new StringBuilder();
			// The text has the form "id:[n]-{b0, b1, }". Each byte is followed by ", ", including
			// the last. A null array gives only "id:".
			buff.Append(string.Format("{0}:", m_value.ArrayIdentification));
			if (m_value.DataArray != null)
			{
				buff.Append(string.Format("[{0}]-{{", m_value.DataArray.Length));
				for (int i = 0; i < m_value.DataArray.Length; i++)
				{
					buff.Append(string.Format("{0}, ", m_value.DataArray[i]));
				}
				buff.Append("}");
			}
			return buff.ToString();
		}

		/// <summary>
		/// Returns string representation of variable value.
		/// </summary>
		/// <param name="formatting_string">Format string.</param>
        public override string GetStringValue(string formatting_string)
        {
            // The formatting string is ignored. The lock keeps the value from changing while the
            // text is built.
            lock (m_value_access_lock)
            {
                return this.CreateStringValue();
            }
        }

		/// <summary>
		/// Returns string representation of variable value.
		/// </summary>
		/// <param name="formatting_string">Format string.</param>
		/// <param name="value_attribs">Value attributes.</param>
        public override string GetStringValue(string formatting_string, out ValueAttributes value_attribs)
        {
            lock (m_value_access_lock)
            {
                value_attribs = m_value_attributes;

                return this.CreateStringValue();
            }
        }

		/// <summary>
		/// Copies variable to destination variable of the same or inheriting class.
		/// </summary>       
        public override void CopyTo(IVariable destination)
        {
            // A destination of another type is silently left unchanged.
            if (destination is ByteArrayVariable)
            {
                lock (m_value_access_lock)
                {
                    (destination as ByteArrayVariable).SetByteArrayValue(m_value, m_value_attributes);
                }
            }
        }

		/// <summary>
		/// Copies variable to communication variable. Variable will be copied based on the
        /// selection type.
		/// </summary>
		/// <param name="destination">Communication variable to copy to.</param>
		/// <param name="selection_type">
        /// Selection type which can be VS_CALCULATED_VALUE or VS_LAST_WRITTEN_VALUE (TCP) or VS_WRITE_VALUE (Modbus).
		/// </param>
		public override void CopyTo(CommunicationVariable destination, ValueSelection selection_type)
		{
			throw new ApplicationException("not implemented for byte array");
		}

		/// <summary>
		/// Copies variable from communication variable.
		/// </summary>
		/// <param name="source">Communication variable to copy from.</param>
		public override void CopyFrom(CommunicationVariable source)
		{
            lock (m_value_access_lock)
            {
                throw new ApplicationException("not implemented for byte array");
            }
		}

		/// <summary>
		/// This function is used for determining if the variable should be written to the master process.
		/// </summary>
		public override bool XChangedDuringEvaluationAndNewValue()
		{
            lock (m_value_access_lock)
            {
                throw new ApplicationException("not implemented for byte array");
            }
		}

		/// <summary>
		/// Compares two variables to determine if they have equal values.
		/// </summary>
        /// <param name="comm_variable">Communication variable to compare to.</param>
		/// <param name="selection">Selection type.</param>
		public override VariableComparison CompareTo(CommunicationVariable comm_variable, ValueSelection selection)
		{
			throw new ApplicationException("not implemented for byte array");
		}

		/// <summary>
		/// Sets bool value of the variable.
		/// </summary>
		public override void SetBoolValue(bool val, ValueAttributes value_data)
		{
			throw new ApplicationException("not implemented for byte array");
		}

		/// <summary>
		/// Sets double value of the variable.
		/// </summary>
		public override void SetDoubleValue(double val, ValueAttributes value_data)
		{
			throw new ApplicationException("not implemented for byte array");
		}

		/// <summary>
		/// Sets integer 64 value of the variable.
		/// </summary>
		public override void SetInt64Value(Int64 val, ValueAttributes value_data)
		{
			throw new ApplicationException("not implemented for byte array");
		}

		/// <summary>
		/// Sets string value of the variable.
		/// </summary>
		public override void SetStringValue(string val, ValueAttributes value_data)
		{
			throw new ApplicationException("not implemented for byte array");
		}

		/// <summary>
		/// Returns reference to actual value of the variable.
		/// </summary>
		public override object GetValue()
		{
            lock (m_value_access_lock)
            {
                return m_value;
            }
		}

		/// <summary>
		/// Returns reference to actual value of the variable.
		/// </summary>
		public override object GetValue(out ValueAttributes value_data)
		{
            lock (m_value_access_lock)
            {
                value_data = m_value_attributes;

                return m_value;
            }
		}

		/// <summary>
		/// Sets complex type variable value.
		/// </summary>
		/// <param name="val">Value.</param>
		/// <param name="value_attribs">Value attributes.</param>
        public void SetByteArrayValue(ByteArrayValue val, ValueAttributes value_attribs)
        {
            lock (m_value_access_lock)
            {
                // This writes only to the temporary value. Readers see it after CommitValue. The
                // byte array is copied, so later changes to the caller's array do not leak in.
                m_temp_value.ArrayIdentification = val.ArrayIdentification;

                m_temp_value_attributes = value_attribs;
                if (val.DataArray != null)
                {
                    m_temp_value.DataArray = new byte[val.DataArray.Length];
                    val.DataArray.CopyTo(m_temp_value.DataArray, 0);
                }
                else
                {
                    m_temp_value.DataArray = null;
                }
            }
        }

        /// <summary>
        /// Returns copy of actual value of the variable.
        /// </summary>
        /// <returns>Actual value of the variable.</returns>
        public ByteArrayValue GetByteArrayValue()
        {
            // Despite the summary, this returns the stored value itself and not a fresh copy of
            // the byte array.
            lock (m_value_access_lock)
            {
                return m_value;
            }
        }

		/// <summary>
		/// Sets complex type variable value.
		/// </summary>
		/// <param name="val">Value.</param>
		/// <param name="value_attribs">Value attributes.</param>
		public override void SetValue(Object val, ValueAttributes value_attribs)
		{
            lock (m_value_access_lock)
            {
                try
                {
                    m_temp_value_attributes = value_attribs;
                    // The cast is done before any assignment, so a wrong type leaves a new empty
                    // temporary value. The attributes were still assigned before the cast.
                    m_temp_value = (ByteArrayValue)val;
                }
                catch { m_temp_value = new ByteArrayValue(); }
            }
		}

		/// <summary>
		/// Commits temporary value, and makes it available -> REAL VALUE.
		/// </summary>
        /// <param name="set_value_written">
        /// True to indicate that value written has been changed. False to keep last value written.
        /// </param>
        /// <param name="replace_bad_comm_quality">
        /// Try to replace bad comm quality.
        /// </param>
		public override void CommitValue(bool set_value_written, bool replace_bad_comm_quality)
		{
            lock (m_value_access_lock)
            {
                // Quality is adjusted before the value becomes visible, and the write flag is set
                // after, all under one lock.
                TryToReplaceQuality(replace_bad_comm_quality);

                // The temporary value is not reset, so committing again republishes the same
                // value.
                m_value = m_temp_value;

                ValueWritten(set_value_written);
            }
		}

		/// <summary>
		/// Gets storage string value.
		/// </summary>
		/// <returns>Storage string value.</returns>
		public override string GetStringForStorage()
		{
            lock (m_value_access_lock)
            {
                // The invariant culture keeps the stored text independent of the machine locale.
                using (StringWriter writer = new StringWriter(CultureInfo.InvariantCulture))
                {
                    XmlTextWriter textWriter = new XmlTextWriter(writer);
                    m_value.SaveToXML(textWriter);
                    textWriter.Close();
                    return writer.ToString();
                }
            }
		}

		/// <summary>
		/// Gets storage string value.
		/// </summary>
		/// <param name="val">Storage string value.</param>
		public override void SetFromStorageString(string val)
		{
            lock (m_value_access_lock)
            {
                if (val == null)
                    val = string.Empty;

                // The stored fragment is wrapped in a single root element so that it parses as a
                // document. ChildNodes[0] is that root.
                val = "<Value>" + val + "</Value>";

                try
                {
                    XmlDocument doc = new XmlDocument();
                    // No resolver is set, so external entities and DTDs in the stored text are not
                    // fetched.
                    doc.XmlResolver = null;
                    doc.LoadXml(val);
                    m_value = ByteArrayValue.LoadFromXML(doc.ChildNodes[0]);
                }
                catch (Exception)
                {
                    m_value = new ByteArrayValue();
                }
            }
		}

		/// <summary>
		/// Temporary ByteArrayValue variable value.
		/// </summary>
		private ByteArrayValue m_temp_value;

		/// <summary>
		/// Current ByteArrayValue variable value.
		/// </summary>
		private ByteArrayValue m_value;

		/// <summary>
        /// Current ByteArrayValue variable cycle init value.
		/// </summary>
        private ByteArrayValue m_CycleInitValue;
	}
}
