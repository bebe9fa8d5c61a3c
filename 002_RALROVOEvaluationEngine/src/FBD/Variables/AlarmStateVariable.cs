/*
 * Stores an alarm state as a 64-bit integer in which REQ_TO_ACK and REQ_TO_RES are low-byte
 * request bits and ACTIVE, ACK and MEM sit in the second byte. Writes are two-phase: the setters
 * and CopyFrom stage a value into m_temp_value under m_value_access_lock, and only CommitValue
 * makes it the value that the getters, CopyTo and CompareTo read. The ordinary setters replace
 * only the low byte and keep the committed higher bits, while ForceValue and ForceValueImage let a
 * caller set the higher bits as well. SetFromStorageString writes the committed value directly,
 * bypassing staging.
 */
using System; using static System.Math;
using System.Xml;

using RALROVO.JalmeDor.SCADA.Runtime.Shared;
using RALROVO.JalmeDor.SCADA.Runtime.Shared.Data;


namespace RALROVO.EvaluationEngine.FBD.Variables
{
  public class AlarmStateVariable : IVariable
  {
    public const long REQ_TO_ACK_BIT_MASK = 1L;
    public const long REQ_TO_RES_BIT_MASK = 2L;
    public const long ALARM_ACTIVE_BIT_MASK = 256L;
    public const long ALARM_ACK_BIT_MASK    = 512L;
    public const long ALARM_MEM_BIT_MASK = 1024L;
    
    long m_temp_value;
    long m_value;

    public AlarmStateVariable(string variable_name, Guid guid, object init_value, FunctionNode parent_node)
      : base(parent_node, variable_name, "", guid)
    {
      try
      {
        // A value that cannot be converted to Int64 starts the variable at 0.
        m_value = Convert.ToInt64(init_value, System.Globalization.CultureInfo.InvariantCulture);
      }
      catch 
      {
        m_value = 0;
      }
    }

    public override Type UnderlyingType { get { return typeof(AlarmState);}}
    
    public override Boolean GetBoolValue()
    {
      lock(m_value_access_lock)
        return (m_value != 0);
    }
    public override Boolean GetBoolValue(out ValueAttributes value_attribs)
    {
      lock(m_value_access_lock)
      {
        value_attribs = m_value_attributes;
        return (m_value != 0);
      }
    }

    public override Double GetDoubleValue()
    {
      lock(m_value_access_lock)
        return m_value;
    }
    public override Double GetDoubleValue(out ValueAttributes value_attribs)
    {
      lock(m_value_access_lock)
      {
        value_attribs = m_value_attributes;
        return m_value;
      }
    }

    public override Int64 GetInt64Value()
    {
      lock(m_value_access_lock)
        return m_value;
    }
    public override Int64 GetInt64Value(out ValueAttributes value_attribs)
    {
      lock(m_value_access_lock)
      {
        value_attribs = m_value_attributes;
        return m_value;
      }
    }

    public override String GetStringValue(String formatting_string)
    {
      lock(m_value_access_lock)
      {
        // A null or empty format uses XmlConvert's invariant form; otherwise the format string is
        // applied with the invariant culture.
        if(formatting_string == null || formatting_string == "")
          return XmlConvert.ToString(m_value);
        else
          return m_value.ToString(formatting_string, System.Globalization.CultureInfo.InvariantCulture);
      }
    }
    public override String GetStringValue(String formatting_string, out ValueAttributes value_attribs)
    {
      lock(m_value_access_lock)
      {
        value_attribs = m_value_attributes;
        if(formatting_string == null || formatting_string == "")
          return XmlConvert.ToString(m_value);
        else
          return m_value.ToString(formatting_string, System.Globalization.CultureInfo.InvariantCulture);
      }
    }

    public override void CopyTo(IVariable destination)
    {
      lock(m_value_access_lock)
        destination.SetInt64Value(m_value, m_value_attributes);
    }
    
    public override void CopyTo(CommunicationVariable destination, ValueSelection selection_type)
    {
      lock(m_value_access_lock)
        destination.SetInt64Value(selection_type, m_value, m_value_attributes.RuntimeAttributes);
    }
    public override void CopyFrom(CommunicationVariable source)
    {
      lock(m_value_access_lock)
        m_temp_value = source.GetInt64(ValueSelection.CurrentInUse, out m_temp_value_attributes.RuntimeAttributes);
    }

    public override VariableComparison CompareTo(CommunicationVariable comm_variable, ValueSelection selection)
    {
      RuntimeValueAttributes comm_value_attrs;
      VariableComparison result;
      // The communication value is read before taking this variable's lock. The ordering
      // comparison is then combined, by bitwise OR, with the result of CompareUpdateTime for the
      // communication value's time.
      long comm_val = comm_variable.GetInt64(selection, out comm_value_attrs);
      
      lock(m_value_access_lock)
      {
        if(m_value == comm_val)
          result = VariableComparison.ValueEqual;
        else if(m_value < comm_val)
          result = VariableComparison.ValueLess;
        else
          result = VariableComparison.ValueGreater;
        
        result |= CompareUpdateTime(comm_value_attrs.Time);
      }
      return result;
    }

    public override void SetBoolValue(Boolean val, ValueAttributes value_attribs)
    {
      // A true value stages low byte 1 and false stages 0; the committed higher bits are kept.
      SetInt64Value(val?1:0, value_attribs);
    }

    public override void SetDoubleValue(Double val, ValueAttributes value_attribs)
    {
      // The cast truncates toward zero, so 2.9 becomes 2 before the low-byte masking.
      SetInt64Value((Int64)val, value_attribs);
    }

    public override void SetInt64Value(Int64 val, ValueAttributes value_attribs)
    {
      lock(m_value_access_lock)
      {
        m_temp_value_attributes = value_attribs;
        // Only the low byte of val is taken; bits 8 to 31 come from the committed value, and bits
        // above 31 become zero. Example: committed 0x300 (active and acknowledged) with val 3
        // stages 0x303.
        m_temp_value = (m_value & 0xFFFFFF00L) | (val & 0xFFL);
      }
    }

    public void ForceValue(Int64 val, ValueAttributes value_attribs)
    {
      lock(m_value_access_lock)
      {
        // The low byte is toggled rather than assigned: each bit set in val's low byte flips the
        // matching committed bit. Every bit above the low byte comes from val. Example: committed
        // low byte 1 with val 0x103 gives ack_res 2 and stages 0x102.
        Int64 ack_res = (m_value & 0xFFL) ^ (val & 0xFFL);
        m_temp_value = (val & ~0xFFL) | ack_res;
        m_temp_value_attributes = value_attribs;
      }
    }

    public void ForceValueImage(Int64 val, ValueAttributes value_attribs)
    {
      lock(m_value_access_lock)
      {
        m_temp_value = val;
        m_temp_value_attributes = value_attribs;
      }
    }

    public override void SetStringValue(String val, ValueAttributes value_attribs)
    {
      try
      {
        SetInt64Value(Convert.ToInt64(val), value_attribs);
      }
      catch
      {
        // On parse failure the staged low byte is cleared to 0, but the staged attributes are kept
        // from the previous write.
        lock(m_value_access_lock)
          m_temp_value = m_value & 0xFFFFFF00L;
      }
    }

    /// <summary>
    /// This method id provided so that IVariable implements IGenericAccess.
    /// </summary>
    public override Object GetValue()
    {
      lock(m_value_access_lock)
        return m_value;
    }
    /// <summary>
    /// This method id provided so that IVariable implements IGenericAccess.
    /// </summary>
    public override Object GetValue(out ValueAttributes value_attribs)
    {
      lock(m_value_access_lock)
      {
        value_attribs = m_value_attributes;
        return m_value;
      }
    }
    /// <summary>
    /// This method is provided so that IVariable implements IGenericAccess.
    /// </summary>
    public override void SetValue(Object val, ValueAttributes value_attribs)
    {
      try
      {
        SetInt64Value(Convert.ToInt64(val), value_attribs);
      }
      catch
      {
        // As in SetStringValue, a failed conversion stages the committed value with a cleared low
        // byte and leaves the staged attributes untouched.
        lock(m_value_access_lock)
          m_temp_value = m_value & 0xFFFFFF00L;
      }
    }
    
    public override void CommitValue(Boolean set_value_written, Boolean replace_bad_comm_quality)
    {
      lock(m_value_access_lock)
      {
        // Inside one lock, the quality replacement step runs first, then the staged value becomes
        // current, then the written notification runs.
        TryToReplaceQuality(replace_bad_comm_quality);
        m_value = m_temp_value;
        ValueWritten(set_value_written);
      }
    }

    public override String GetStringForStorage()
    {
      lock(m_value_access_lock)
        return XmlConvert.ToString(m_value);
    }

    public override void SetFromStorageString(string val)
    {
      lock(m_value_access_lock)
        m_value = XmlConvert.ToInt64(val);
    }
  }
}
