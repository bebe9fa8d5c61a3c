/*
 * Provides the Boolean implementation of IVariable together with an internal wrapper that presents
 * another variable with its value inverted. BoolVariable uses the same two-phase scheme as the
 * other variables: setters stage into m_temp_value under m_value_access_lock, and CommitValue
 * publishes it for the getters. BoolNegatorVariable keeps no value of its own. Every read inverts
 * the source's current value, every write passes the inverted value to the source's setters (where
 * it is staged), and CommitValue is forwarded to the source, so commit timing stays with the
 * wrapped variable.
 */
using System; using static System.Math;
using System.Xml;

using RALROVO.JalmeDor.SCADA.Runtime.Shared;
using RALROVO.JalmeDor.SCADA.Runtime.Shared.Data;

namespace RALROVO.EvaluationEngine.FBD.Variables
{
  internal class BoolNegatorVariable : IVariable, IInputTransformationVariable
  {
    private IVariable m_source;

    public BoolNegatorVariable(IVariable source)
      :base(source.ParentNode, source.Name, source.Unit)
    {
      // The wrapper shares the source's parent node, name and unit, so it appears under the same
      // identity as the variable it inverts.
      m_source = source;
    }

    public override Type UnderlyingType{get{return typeof(Boolean);}}

    public override Boolean GetBoolValue()
    {
      return !m_source.GetBoolValue();
    }

    public override Boolean GetBoolValue(out ValueAttributes value_attribs)
    {
      return !m_source.GetBoolValue(out value_attribs);
    }

    public override Double GetDoubleValue()
    {
      // A true source gives 0 and a false source gives 1, for both the double and the Int64 views.
      if (m_source.GetBoolValue()) return 0;
                                 return 1;
    }

    public override Double GetDoubleValue(out ValueAttributes value_attribs)
    {
      if (m_source.GetBoolValue(out value_attribs)) return 0;
                                                    return 1;
    }

    public override Int64 GetInt64Value()
    {
      if (m_source.GetBoolValue()) return 0;
                                   return 1;
    }

    public override Int64 GetInt64Value(out ValueAttributes value_attribs)
    {
      if (m_source.GetBoolValue(out value_attribs)) return 0;
                                                    return 1;
    }

    public override String GetStringValue(String formatting_string)
    {
      // The formatting string is ignored. bool.ToString yields "True" or "False", whereas
      // GetStringForStorage uses XmlConvert and yields "true" or "false".
      return (!m_source.GetBoolValue()).ToString(System.Globalization.CultureInfo.InvariantCulture);
    }

    public override String GetStringValue(String formatting_string, out ValueAttributes value_attribs)
    {
      return (!m_source.GetBoolValue(out value_attribs)).ToString(System.Globalization.CultureInfo.InvariantCulture);
    }

    public override void CopyTo(IVariable destination)
    {
      destination.SetBoolValue(!m_source.GetBoolValue(), m_source.ValueAttrs);
    }

    public override void CopyTo(CommunicationVariable destination, ValueSelection selection_type)
    {
      destination.SetBoolValue(selection_type, !m_source.GetBoolValue(), m_source.ValueAttrs.RuntimeAttributes);
    }

    public override void CopyFrom(CommunicationVariable source)
    {
      RuntimeValueAttributes temp_rva;
      // The communication value is inverted before it reaches the source, and it is only staged
      // there until the source commits.
      bool temp_val = !source.GetBool(ValueSelection.CurrentInUse, out temp_rva);
      m_source.SetBoolValue(temp_val, new ValueAttributes(temp_rva));
    }

    public override VariableComparison CompareTo(CommunicationVariable comm_variable, ValueSelection selection)
    {
      RuntimeValueAttributes comm_value_attrs;
      Boolean comm_val = comm_variable.GetBool(selection, out comm_value_attrs);
      VariableComparison result;
      
      lock(m_value_access_lock)
      {
        // Only equal or differ is reported, with no ordering. The source is read while holding
        // this wrapper's lock, not the source's lock.
        result = (!m_source.GetBoolValue() == comm_val ? VariableComparison.ValueEqual : VariableComparison.ValueDiffer);
        result |= CompareUpdateTime(comm_value_attrs.Time);
      }
      return result;
    }

    public override void SetBoolValue(Boolean val, ValueAttributes value_attribs)
    {
      m_source.SetBoolValue(!val, value_attribs);
    }

    public override void SetDoubleValue(Double val, ValueAttributes value_attribs)
    {
      // Any nonzero double counts as true before inversion. Example: 2.5 becomes true, then false,
      // and the source receives 0.0, while 0.0 makes the source receive 1.0.
      m_source.SetDoubleValue(Convert.ToDouble(!Convert.ToBoolean(val)), value_attribs);
    }

    public override void SetInt64Value(Int64 val, ValueAttributes value_attribs)
    {
      m_source.SetInt64Value(Convert.ToInt64(!Convert.ToBoolean(val)), value_attribs);
    }

    public override void SetStringValue(String val, ValueAttributes value_attribs)
    {
      // Convert.ToBoolean accepts only "True" or "False" in any letter case. Other text, such as
      // "1", throws here instead of being caught.
      m_source.SetStringValue(XmlConvert.ToString(!Convert.ToBoolean(val)), value_attribs);
    }

    /// <summary>
    /// This method id provided so that IVariable implements IGenericAccess.
    /// </summary>
    public override Object GetValue()
    {
      return !m_source.GetBoolValue();
    }
    /// <summary>
    /// This method id provided so that IVariable implements IGenericAccess.
    /// </summary>
    public override Object GetValue(out ValueAttributes value_attribs)
    {
      return !m_source.GetBoolValue(out value_attribs);
    }
    /// <summary>
    /// This method is provided so that IVariable implements IGenericAccess.
    /// </summary>
    public override void SetValue(Object val, ValueAttributes value_attribs)
    {
      // The source receives a bool, not the caller's original object, so its SetValue sees a
      // Boolean whatever the incoming type was.
      m_source.SetValue(!Convert.ToBoolean(val), value_attribs);
    }

    public override void CommitValue(Boolean set_value_written, Boolean replace_bad_comm_quality)
    {
      m_source.CommitValue(set_value_written, replace_bad_comm_quality);
    }

    public override String GetStringForStorage()
    {
      // The stored text holds the inverted value, and SetFromStorageString inverts it again. A
      // source holding true is saved as "false" and restored as true.
      return XmlConvert.ToString(!m_source.GetBoolValue());
    }

    public override void SetFromStorageString(String val)
    {
      // Unlike BoolVariable, restoring goes through the source's setter with NowAndGood
      // attributes, so it is only staged and needs a commit on the source.
      m_source.SetBoolValue(!XmlConvert.ToBoolean(val), ValueAttributes.NowAndGood);
    }
  }

  public class BoolVariable : IVariable
  {
    private Boolean m_value;
    private Boolean m_temp_value;
    
    public BoolVariable(String variable_name,    String unit,
                         Guid guid,               Object init_value, FunctionNode parent_node)
      :base(parent_node, variable_name, unit, guid)
    {
      // Conversion uses the invariant culture. If init_value cannot be converted, the exception is
      // swallowed and the field keeps its default of false.
      try
      {
        m_value = Convert.ToBoolean(init_value, System.Globalization.CultureInfo.InvariantCulture);
      }
      catch
      {
      }
    }
    /// <summary>
    /// These three constructors all chain to the main one: the missing GUID becomes Guid.Empty and
    /// the missing parent node becomes null.
    /// </summary>
    public BoolVariable(String variable_name, String unit, Object init_value, FunctionNode parent_node)
      :this(variable_name, unit, Guid.Empty, init_value, parent_node)
    {}

    public BoolVariable(String variable_name,    String unit,
                         Guid guid,               Object init_value)
      :this(variable_name, unit, guid, init_value, null)
    {}
    public BoolVariable(String variable_name, String unit, Object init_value)
      :this(variable_name, unit, init_value, (FunctionNode)null)
    {}

    public override Type UnderlyingType{get{return typeof(Boolean);}}

    public override Boolean GetBoolValue()
    {
      lock(m_value_access_lock)
        return m_value;
    }

    public override Boolean GetBoolValue(out ValueAttributes value_attribs)
    {
      lock(m_value_access_lock)
      {
        value_attribs = m_value_attributes;
        return m_value;
      }
    }

    public override Double GetDoubleValue()
    {
      lock(m_value_access_lock)
        return (m_value ? 1 : 0);
    }

    public override Double GetDoubleValue(out ValueAttributes value_attribs)
    {
      lock(m_value_access_lock)
      {
        value_attribs = m_value_attributes;
        return (m_value ? 1 : 0);
      }
    }

    public override Int64 GetInt64Value()
    {
      lock(m_value_access_lock)
        return (m_value ? 1 : 0);
    }

    public override Int64 GetInt64Value(out ValueAttributes value_attribs)
    {
      lock(m_value_access_lock)
      {
        value_attribs = m_value_attributes;
        return (m_value ? 1 : 0);
      }
    }

    public override String GetStringValue(String formatting_string)
    {
      lock(m_value_access_lock)
        return XmlConvert.ToString(m_value);
    }

    /// <summary>
    /// As in the overload without attributes, the formatting string is ignored and the text is
    /// always XmlConvert's "true" or "false".
    /// </summary>
    public override String GetStringValue(String formatting_string,out ValueAttributes value_attribs)
    {
      lock(m_value_access_lock)
      {
        value_attribs = m_value_attributes;
        return XmlConvert.ToString(m_value);
      }
    }

    public override void CopyTo(IVariable destination)
    {
      lock(m_value_access_lock)
        destination.SetBoolValue(m_value, m_value_attributes);
    }
    
    public override void CopyTo(CommunicationVariable destination, ValueSelection selection_type)
    {
      lock(m_value_access_lock)
        destination.SetBoolValue(selection_type, m_value, m_value_attributes.RuntimeAttributes);
    }

    public override void CopyFrom(CommunicationVariable source)
    {
      lock(m_value_access_lock)
        m_temp_value = source.GetBool(ValueSelection.CurrentInUse, out m_temp_value_attributes.RuntimeAttributes);
    }

    public override VariableComparison CompareTo(CommunicationVariable comm_variable, ValueSelection selection)
    {
      RuntimeValueAttributes comm_value_attrs;
      Boolean comm_val = comm_variable.GetBool(selection, out comm_value_attrs);
      VariableComparison result;
      lock(m_value_access_lock)
      {
        // Only equality is reported, since a Boolean has no ordering. The result is combined, by
        // bitwise OR, with the result of CompareUpdateTime for the communication value's time.
        result = (m_value == comm_val ? VariableComparison.ValueEqual : VariableComparison.ValueDiffer);
        result |= CompareUpdateTime(comm_value_attrs.Time);
      }
      return result;
    }

    public override void SetBoolValue(Boolean val, ValueAttributes value_attribs)
    {
      lock(m_value_access_lock)
      {
        m_temp_value_attributes = value_attribs;
        m_temp_value = val;
      }
    }

    public override void SetDoubleValue(Double val, ValueAttributes value_attribs)
    {
      lock(m_value_access_lock)
      {
        m_temp_value_attributes = value_attribs;
        // Only exact zero maps to false. Negative values and NaN compare unequal to 0, so they
        // stage true.
        m_temp_value = (val == 0 ? false : true);
      }
    }

    public override void SetInt64Value(Int64 val, ValueAttributes value_attribs)
    {
      lock(m_value_access_lock)
      {
        m_temp_value_attributes = value_attribs;
        m_temp_value = (val == 0 ? false : true);       
      }
    }

    public override void SetStringValue(String val, ValueAttributes value_attribs)
    {
      lock(m_value_access_lock)
      {
        try
        {
          // The attributes are staged before parsing, so a failed parse leaves the new attributes
          // with a staged false. XmlConvert accepts "true", "false", "1" and "0", but not "True".
          m_temp_value_attributes = value_attribs;
          m_temp_value = XmlConvert.ToBoolean(val);
        }
        catch
        {
          m_temp_value = false;
        }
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
      lock(m_value_access_lock)
      {
        try
        {
          m_temp_value_attributes = value_attribs;
          // Convert.ToBoolean on an object treats nonzero numbers as true and accepts "True" or
          // "False" text. Anything it rejects stages false with the new attributes already stored.
          m_temp_value = Convert.ToBoolean(val);
        }
        catch
        {
          m_temp_value = false;
        }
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
      // Restoring from storage assigns the committed value directly, without staging or touching
      // the attributes. Text outside XmlConvert's Boolean forms throws to the caller.
      lock(m_value_access_lock)
        m_value = XmlConvert.ToBoolean(val);
    }
  }
}
