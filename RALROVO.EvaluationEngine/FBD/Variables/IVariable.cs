/*
 * Abstract base for the engine's typed variables, each with a value, committed quality and time
 * attributes, identity, a change event and a reference count. Subclasses stage writes and publish
 * them in CommitValue, which can use TryToReplaceQuality to choose between staged and committed
 * attributes and ValueWritten to raise OnVariableValueChanged. The static CreateVariable maps a
 * runtime Type to a concrete subclass, and GetVariableType turns a stored type name back into a
 * Type for it. SaveToXML and LoadFromXML move name, type, unit, value and attributes to and from
 * XML, taking the value lock so value and attributes stay paired.
 */
using System;
using System.Xml;
using RALROVO.JalmeDor.SCADA.Runtime.Shared;
using RALROVO.JalmeDor.SCADA.Runtime.Shared.Data;

namespace RALROVO.EvaluationEngine.FBD.Variables
{
    /// <summary>
    /// Base of all engine variables. Values are double-buffered: setters write the temp fields and
    /// CommitValue publishes them under m_value_access_lock.
    /// </summary>
    public abstract class IVariable
    {
        /// <summary>
        /// Owning node; the constructors and ParentNode set it without taking either lock.
        /// </summary>
        FunctionNode m_parent_node;
        Guid m_guid;
        string m_name;
        string m_unit;
        SystemVariableType m_system_type;
        /// <summary>
        /// Set to true only through ValueSet, for example when ValueWritten is called with its flag
        /// set; it is never cleared here.
        /// </summary>
        bool m_value_set;
        /// <summary>
        /// Starts at 0 and changes only through the two reference count methods, under
        /// m_value_set_lock.
        /// </summary>
        int m_reference_count;
        public abstract Type UnderlyingType { get; }

        /// <summary>
        /// Guards the committed attributes in ValueAttrs, SaveToXML and LoadFromXML; SyncRoot hands
        /// this same object out.
        /// </summary>
        protected object m_value_access_lock = new object();
        /// <summary>
        /// Separate lock for flags and reference count, so they do not block value access.
        /// </summary>
        protected object m_value_set_lock = new object();

        // Quality and time of last update
        protected ValueAttributes m_temp_value_attributes;
        protected ValueAttributes m_value_attributes;
        
        public abstract bool GetBoolValue();
        public abstract bool GetBoolValue(out ValueAttributes value_attribs);
        public abstract double GetDoubleValue();
        public abstract double GetDoubleValue(out ValueAttributes value_attribs);
        public abstract Int64 GetInt64Value();
        public abstract Int64 GetInt64Value(out ValueAttributes value_attribs);
        public abstract string GetStringValue(string formatting_string);
        public abstract string GetStringValue(string formatting_string, out ValueAttributes value_attribs);
        public abstract object GetValue();
        public abstract object GetValue(out ValueAttributes value_attribs);
        
        public abstract void CopyTo(IVariable destination);
        public abstract void CopyTo(CommunicationVariable destination, ValueSelection selection_type);
        public abstract void CopyFrom(CommunicationVariable source);
        public abstract VariableComparison CompareTo(CommunicationVariable comm_variable, ValueSelection selection);

        /// <summary>
        /// A plain field with no lock, unlike the flags guarded by m_value_set_lock.
        /// </summary>
        bool m_CopyCommError = false;
        public bool CopyCommError
        {
            get { return m_CopyCommError; }
            set { m_CopyCommError = value; }
        }

        /// <summary>
        /// The committed attributes get Good quality and the current UTC time first, and only then
        /// are copied to the staged field, so both start equal.
        /// </summary>
        public IVariable(FunctionNode parent_node, string name, string unit, Guid guid)
        {
            m_value_attributes.RuntimeAttributes.Quality = ValueQuality.Good;
            m_value_attributes.RuntimeAttributes.Time = DateTime.UtcNow;
            m_temp_value_attributes = m_value_attributes;
            m_parent_node = parent_node;
            m_guid = guid;
            m_name = name;
            m_unit = unit;
            m_system_type = SystemVariableType.None;
            m_reference_count = 0;
        }

        /// <summary>
        /// Callers that have no identity get Guid.Empty as the GUID.
        /// </summary>
        public IVariable(FunctionNode parent_node, string name, string unit) : this(parent_node, name, unit, Guid.Empty)
        {
        }

        /// <summary>
        /// Exposes the value lock so callers can group several reads consistently.
        /// </summary>
        public object SyncRoot { get { return m_value_access_lock; } }

        public Guid GUID
        {
            get { return m_guid; }
            set { m_guid = value; }
        }

        public string Name
        {
            get { return m_name; }
            set { m_name = value; }
        }

        public string Unit
        {
            get { return m_unit; }
            set { m_unit = value; }
        }


        /// <summary>
        /// Uses the flag lock rather than the value lock, so checking this flag does not wait on a
        /// reader that holds SyncRoot.
        /// </summary>
        public bool ValueSet
        {
            get { lock (m_value_set_lock) { return m_value_set; } }
            set { lock (m_value_set_lock) { m_value_set = value; } }
        }

        public SystemVariableType SystemType
        {
            get { lock (m_value_set_lock) { return m_system_type; } }
            set { lock (m_value_set_lock) { m_system_type = value; } }
        }

        /// <summary>
        /// Reads and replaces the committed attributes only; the staged ones are not touched.
        /// </summary>
        public ValueAttributes ValueAttrs
        {
            get { lock (m_value_access_lock) { return (m_value_attributes); } }
            set { lock (m_value_access_lock) { m_value_attributes = value; } }
        }

        public abstract void SetBoolValue(bool val, ValueAttributes value_attribs);
        public abstract void SetDoubleValue(double val, ValueAttributes value_attribs);
        public abstract void SetInt64Value(Int64 val, ValueAttributes value_attribs);
        public abstract void SetStringValue(string val, ValueAttributes value_attribs);
        public abstract void SetValue(object val, ValueAttributes value_attribs);
        public abstract void CommitValue(bool set_value_written, bool replace_bad_comm_quality);
        /// <summary>
        /// Returns true once when the committed value differs from the value at the start of the evaluation cycle.
        /// </summary>
        public abstract bool XChangedDuringEvaluationAndNewValue();

        public FunctionNode ParentNode
        {
            get
            {
                return (m_parent_node);
            }
            set
            {
                m_parent_node = value;
            }
        }

        /// <summary>
        /// Raised by LoadFromXML when asked and by ValueWritten; both check for null before
        /// invoking.
        /// </summary>
        public event VariableValueChangedDelegate OnVariableValueChanged;

        /// <summary>
        /// Keeps a communication-error quality unless replacement is requested. Otherwise the
        /// staged attributes win.
        /// </summary>
        protected void TryToReplaceQuality(bool replace_bad_comm_quality)
        {
            // The test is a flag mask: if the committed quality has the CommError bit and
            // replace_bad_comm_quality is false, the committed attributes stay as they are, with
            // their time too, and the staged ones are dropped; otherwise the staged attributes are
            // copied in whole.
            if (replace_bad_comm_quality || (m_value_attributes.RuntimeAttributes.Quality & ValueQuality.CommError) != ValueQuality.CommError)
            {
                m_value_attributes = m_temp_value_attributes;
            }
        }

        public static IVariable CreateVariable(string variable_name, string unit, Guid guid, System.Type type, object init_value)
        {
            // AlarmState variables are created without a unit.
            if (type != typeof(long) && type != typeof(double) && type != typeof(string) && type != typeof(bool) && 
                type != typeof(DateTime) && type != typeof(TPGValue) && type != typeof(ByteArrayValue) && type != typeof(AlarmState))
            {
                throw (new System.ArgumentException("Allowed types are only double, long, bool, DateTime, TPG, ByteArray and string", "type"));
            }
            // Every type that passes the check above has its own branch, so the result is non-null
            // for each accepted type.
            IVariable variable = null;
            if (type == typeof(double))
                variable = new DoubleVariable(variable_name, unit, guid, init_value);
            else if (type == typeof(bool))
                variable = new BoolVariable(variable_name, unit, guid, init_value);
            else if (type == typeof(long))
                variable = new Int64Variable(variable_name, unit, guid, init_value);
            else if (type == typeof(string))
                variable = new StringVariable(variable_name, unit, guid, init_value);
            else if (type == typeof(DateTime))
                variable = new DateTimeVariable(variable_name, unit, guid, init_value);
            else if (type == typeof(TPGValue))
                variable = new TPGVariable(variable_name, unit, guid, init_value);
            else if (type == typeof(ByteArrayValue))
                variable = new ByteArrayVariable(variable_name, unit, guid, init_value);
            else if (type == typeof(AlarmState))
                variable = new AlarmStateVariable(variable_name, guid, init_value, null);

            return (variable);
        }



        /// <summary>
        /// Example: a name starting with the shared namespace prefix gets
        /// ",RALROVO.JalmeDor.SCADA.Runtime.Shared" appended, while "System.Double" passes through
        /// unchanged; Type.GetType returns null when it cannot resolve the name.
        /// </summary>
        public static Type GetVariableType(string typeName)
        {
            // Types from the shared assembly get an assembly qualifier, because Type.GetType alone
            // only searches the calling assembly and mscorlib.
            if (typeName.StartsWith("RALROVO.JalmeDor.SCADA.Runtime.Shared"))
            {
                typeName = typeName + ",RALROVO.JalmeDor.SCADA.Runtime.Shared";
            }
            return Type.GetType(typeName);
        }


        /// <summary>
        /// The copy keeps unit, GUID and current value under the new name, but not the attributes:
        /// its constructor starts them as Good at the current time. No parent node is passed.
        /// </summary>
        public static IVariable CreateVariable(IVariable var, string new_name)
        {
            return (IVariable.CreateVariable(new_name, var.Unit, var.GUID, var.UnderlyingType, var.GetValue()));
        }

        /// <summary>
        /// A null format string asks the subclass for its default text form.
        /// </summary>
        public override string ToString()
        {
            return (GetStringValue(null));
        }

        /// <summary>
        /// UpdateOlder means this variable's time is earlier than the other time.
        /// </summary>
        protected VariableComparison CompareUpdateTime(DateTime other)
        {
            // Times must match exactly for UpdateSame; any difference gives Older or Newer.
            if (m_value_attributes.RuntimeAttributes.Time == other)
            {
                return (VariableComparison.UpdateSame);
            }
            else if (m_value_attributes.RuntimeAttributes.Time < other)
            {
                return (VariableComparison.UpdateOlder);
            }
            return (VariableComparison.UpdateNewer);
        }

        public abstract string GetStringForStorage();
        public abstract void SetFromStorageString(string val);

        /// <summary>
        /// Writes one Variable element with the attributes Name, Type and Unit, and GUID only when
        /// write_guid is set, then the Value element and the attributes in that order. Type is the
        /// full name of UnderlyingType, which GetVariableType can resolve again.
        /// </summary>
        public void SaveToXML(XmlWriter text_writer, bool write_guid, string trim_start)
        {
            text_writer.WriteStartElement("Variable");
            if (write_guid)
                text_writer.WriteAttributeString("GUID", XmlConvert.ToString(m_guid));

            string var_name = m_name;
            // Removes a name prefix, e.g. "Plant.Tank1" with "Plant." becomes "Tank1".
            if (trim_start != null && trim_start != "" && var_name.StartsWith(trim_start))
            {
                // This runs only when the name starts with the prefix; a null or empty trim_start
                // leaves the name as it is.
                var_name = var_name.Substring(trim_start.Length);
            }

            text_writer.WriteAttributeString("Name", var_name);
            text_writer.WriteAttributeString("Type", this.UnderlyingType.ToString());
            text_writer.WriteAttributeString("Unit", m_unit);
            // Value and attributes are written under one lock so they describe the same update.
            lock (m_value_access_lock)
            {
                text_writer.WriteElementString("Value", this.GetStringForStorage());
                m_value_attributes.SaveToXML(text_writer);
            }            
            text_writer.WriteEndElement();
        }

        /// <summary>
        /// Only the committed attributes are loaded; m_temp_value_attributes keeps its older
        /// content, which TryToReplaceQuality would copy over these loaded attributes, and ValueSet
        /// is not changed.
        /// </summary>
        public void LoadFromXML(XmlReader node_reader, bool launch_write_event)
        {
            // Starts as an empty string until the attribute loader fills it through its out
            // parameter.
            string value_string = "";
            lock (m_value_access_lock)
            {
                // Reads the attributes and the raw value text in one pass. The text is then
                // applied directly, with no staging.
                m_value_attributes.RuntimeAttributes.LoadFromXML(node_reader, "Variable", out value_string);
                this.SetFromStorageString(value_string);
                // The event is raised while still holding the value lock, so handlers run inside
                // it.
                if (launch_write_event && OnVariableValueChanged != null)
                {
                    OnVariableValueChanged(this);
                }
            }
        }

        /// <summary>
        /// Raises the change event even when set_value_set_flag is false; the flag only decides
        /// whether ValueSet is marked.
        /// </summary>
        protected void ValueWritten(bool set_value_set_flag)
        {
            if (set_value_set_flag)
            {
                this.ValueSet = true;
            }
            // This is reached from CommitValue with the value lock held, so handlers run under it.
            if (OnVariableValueChanged != null)
            {
                OnVariableValueChanged(this);
            }
        }

        #region Creation and deletion of instances.... 

        /// <summary>
        /// Example: a count of 1 goes to 0 and returns 0; a second call finds 0, leaves it there
        /// and returns 0 again.
        /// </summary>
        public int DecrementReferenceCount()
        {
            lock (m_value_set_lock)
            {
                // The count never goes below zero, so extra decrements return 0.
                if (m_reference_count > 0) m_reference_count--;
                return (m_reference_count);
            }
        }

        /// <summary>
        /// Returns the count after the increment, so the first reference turns 0 into 1 and returns
        /// 1.
        /// </summary>
        public int IncrementReferenceCount()
        {
            lock (m_value_set_lock)
            {
                m_reference_count++;
                return (m_reference_count);
            }
        }
        #endregion
    }
}
