using System;
using System.Reflection;

namespace RALROVO.JalmeDor.SCADA.Runtime.Shared.Data
{
    /// <summary>
    /// Base class for all communication variables.
    /// </summary>
    public abstract class CommunicationVariable
    {
        #region Constants

        // Constant used for Write Hysteresis for indicating any change should lead to a value write
        public const double AnyChange = -1.0;

        // Constant for indicating maximal timeout of locking a variable
        public const int LockTimeOut = -1;

        #endregion

        #region Fields

        /// <summary>
        /// Lock object for the value, attribute and access fields. Subclasses take it in their
        /// getters and setters so that a value and its RuntimeValueAttributes are always read and
        /// written as one pair.
        /// </summary>
        protected object SyncRoot = new object();

        /// <summary>
        /// Volatile, so the flag can be read without SyncRoot. SetValueData and SetDoubleValue read
        /// it under the lock, but a concurrent change is not ordered with the value they store.
        /// </summary>
        protected volatile bool m_UseDefaultValueIfBadComm;

        #endregion

        #region Interface

        /// <summary>
        /// When true, an input whose quality has the Bad flag set is replaced by the subclass's
        /// bad-comm default instead of the received value. Output values are never replaced.
        /// </summary>
        public bool UseDefaultValueIfBadComm
        {
            get { return m_UseDefaultValueIfBadComm; }
            set { m_UseDefaultValueIfBadComm = value; }
        }

        /// <summary>
        /// Returns the bad-comm default boxed as the variable's underlying type.
        /// </summary>
        public abstract object GetDefaultValueIfBadComm();

        /// <summary>
        /// Each subclass decides how to handle an object of the wrong type.
        /// </summary>
        public abstract void SetDefaultValueIfBadComm(object val);

        /// <summary>
        /// Called under SyncRoot from SetValueData. It should only assign the input value and
        /// should not raise events, because the lock is still held at that point.
        /// </summary>
        protected abstract void SetDefaultBadCommValue();

        /// <summary>
        /// The underlying type of the variable.
        /// </summary>
        public abstract Type UnderlyingType { get; }

        /// <summary>
        /// Gets the value from the variable.
        /// </summary>
        public abstract object GetValue(ValueSelection type, out RuntimeValueAttributes value_data,
            ValueTransformation transformation);

        /// <summary>
        /// Gets the value from the variable as a double number.
        /// </summary>
        public abstract double GetDouble(ValueSelection type, out RuntimeValueAttributes value_data,
            ValueTransformation transformation);

        /// <summary>
        /// Gets the value from the variable as a bool value.
        /// </summary>
        public abstract bool GetBool(ValueSelection type, out RuntimeValueAttributes value_data,
            ValueTransformation transformation);

        /// <summary>
        /// Gets the value from the variable as an Int64 number.
        /// </summary>
        public abstract Int64 GetInt64(ValueSelection type, out RuntimeValueAttributes value_data,
            ValueTransformation transformation);

        /// <summary>
        /// Gets the value from the variable as a string value.
        /// </summary>
        public abstract string GetString(ValueSelection type, out RuntimeValueAttributes value_data,
            ValueTransformation transformation);

        /// <summary>
        /// Sets the double number into variable.
        /// </summary>
        public abstract void SetDoubleValue(ValueSelection type, double val, RuntimeValueAttributes value_data,
            ValueTransformation transformation);

        /// <summary>
        /// Sets the value into variable.
        /// </summary>
        public abstract void SetValue(ValueSelection type, object val,
            RuntimeValueAttributes value_data, ValueTransformation transformation);

        /// <summary>
        /// Sets the bool value into variable.
        /// </summary>
        public abstract void SetBoolValue(ValueSelection type, bool val,
            RuntimeValueAttributes value_data, ValueTransformation transformation);

        /// <summary>
        /// Sets the Int64 number into variable.
        /// </summary>
        public abstract void SetInt64Value(ValueSelection type, Int64 val,
            RuntimeValueAttributes value_data, ValueTransformation transformation);

        /// <summary>
        /// Sets the string into variable.
        /// </summary>
        public abstract void SetStringValue(ValueSelection type, string val,
            RuntimeValueAttributes value_data, ValueTransformation transformation);

        /// <summary>
        /// Gets the string value for storing in a database (or other storage).
        /// </summary>
        public abstract string GetStringForStorage(out RuntimeValueAttributes value_data);

        /// <summary>
        /// Sets the variable from a string formatted in storage format.
        /// </summary>
        public abstract void SetFromStorageString(string val, RuntimeValueAttributes value_data);

        /// <summary>
        /// Gets the bad comm default value formatted in storage format.
        /// </summary>
        public abstract string GetDefaultValueIfBadCommStringForStorage();

        /// <summary>
        /// Sets the bad comm default value from a string formatted in storage format.
        /// </summary>
        public abstract void SetDefaultValueIfBadCommFromStorageString(string val);

        /// <summary>
        /// Factory method for creating a CommunicationVariable class of given type.
        /// </summary>
        /// <param name="type">Assembly qualified name of the type to create. In this case, solution using generics
        /// is not possible since when we try CommunicationVariable variable = new DoubleCommunicationVariable(),
        /// the resulting variable type will be DoubleCommunicationVariable. Similarly, when we do
        /// double a = new DoubleCommunicationVariable(), a will be double without a possibility of cast to
        /// CommunicationVariable.</param>
        /// <param name="name">Name of the variable (must be unique among variables).</param>
        /// <param name="unit">Unit of the variable value.</param>
        /// <param name="guid">Global variable identification</param>
        /// <returns>Created variable.</returns>
        public static CommunicationVariable CreateVariable(string type, string name, string unit, Guid guid)
        {
            // Type.GetType returns null for an unknown or unresolvable name, so no branch matches
            // and the method returns null. TargetInvocationException and ArgumentNullException (a
            // null type name) also end in null.
            try
            {
                // Type.GetType is resolved again for every comparison. The name must resolve to
                // exactly one of the listed types, for example "System.Double", or no variable is
                // created.
                if (Type.GetType(type) == typeof(double))
                    return new DoubleCommunicationVariable(name, unit, (ValueAccess.Read | ValueAccess.Write), 0.0, guid);
                else if (Type.GetType(type) == typeof(bool))
                    return new BoolCommunicationVariable(name, unit, (ValueAccess.Read | ValueAccess.Write), false, guid);
                else if (Type.GetType(type) == typeof(Int64))
                    return new Int64CommunicationVariable(name, unit, (ValueAccess.Read | ValueAccess.Write), 0, guid);
                else if (Type.GetType(type) == typeof(string))
                    return new StringCommunicationVariable(name, unit, (ValueAccess.Read | ValueAccess.Write), "", guid);
                else if (Type.GetType(type) == typeof(DateTime))
                    return new DateTimeCommunicationVariable(name, unit, (ValueAccess.Read | ValueAccess.Write), DateTime.MinValue, guid);
                else if (Type.GetType(type) == typeof(TPGValue))
                    return new TPGCommunicationVariable(name, unit, (ValueAccess.Read | ValueAccess.Write), TPGValue.CreateMinimalWellDefined(), guid);
                else if (Type.GetType(type) == typeof(ByteArrayValue))
                    return new ByteArrayCommunicationVariable(name, unit, (ValueAccess.Read | ValueAccess.Write), ByteArrayValue.Empty, guid);
            }
            catch (TargetInvocationException)
            {
            }
            catch (ArgumentNullException)
            {
            }
            // Callers must expect null for any type outside the list above.
            return null;
        }

        /// <summary>
        /// Factory method for creating clone of given CommunicationVariable class of given type.
        /// </summary>
        /// <param name="variable">CommunicationVariable to clone parameters of.</param>
        /// <returns>Cloned variable.</returns>
        public static CommunicationVariable CreateVariable(CommunicationVariable variable)
        {
            // UnderlyingType.ToString() gives the full name, for example "System.Double", which
            // Type.GetType resolves for the core types. CreateVariable returns null for a type it
            // does not know, and the next calls would then throw.
            CommunicationVariable newvar = CreateVariable(variable.UnderlyingType.ToString(), variable.Name, variable.Unit, variable.GUID);
            RuntimeValueAttributes vattr;
            // Only the input value and its attributes are copied, untransformed. The output value,
            // its attributes, the bad-comm default and flag, and event subscribers are not copied.
            object val = variable.GetValue(ValueSelection.Input, out vattr, ValueTransformation.None);
            // SetValue runs the bad-comm check on the copied input attributes and raises
            // OnValueSet on the new variable. That variable has no subscribers yet.
            newvar.SetValue(ValueSelection.Input, val, vattr, ValueTransformation.None);
            // Access, CommunicationBlock and ParentStructure are shared by reference or value.
            // Only CommunicationParameters and LinearInterpolationTransform get their own copies.
            newvar.Access = variable.Access;
            newvar.CommunicationBlock = variable.CommunicationBlock;
            // CommunicationParameters must not be null here, or this line throws.
            newvar.CommunicationParameters = variable.CommunicationParameters.CloneCommunicationParameters();
            newvar.BoolNegated = variable.BoolNegated;
            newvar.KTransform = variable.KTransform;
            newvar.QTransform = variable.QTransform;
            newvar.KPostTransform = variable.KPostTransform;
            newvar.QPostTransform = variable.QPostTransform;
            newvar.MaximalWriteFrequency = variable.MaximalWriteFrequency;
            newvar.WriteHysteresis = variable.WriteHysteresis;
            newvar.ParentStructure = variable.ParentStructure;
            newvar.UpdatePeriod = variable.UpdatePeriod;
            // A null interpolation stays null, which means ComputeTransformedValue skips the
            // interpolation step.
            if (variable.LinearInterpolationTransform != null)
                newvar.LinearInterpolationTransform = variable.LinearInterpolationTransform.Clone();
            return newvar;
        }

        /// <summary>
        /// Method for determining if a given type is acceptable as a variable type.
        /// (e.g. Vector2d is not acceptable since it does not have corresponding class
        /// as (e.g.) DoubleCommunicationVariable).
        /// </summary>
        /// <param name="variable_type">Checked variable type.</param>
        public static void CheckVariableType(Type variable_type)
        {
            // Only these four types pass. DateTime, TPGValue and ByteArrayValue are rejected here
            // even though CreateVariable builds variables for them.
            if (variable_type != typeof(double) &&
                variable_type != typeof(bool) &&
                variable_type != typeof(Int64) &&
                variable_type != typeof(string))
            {
                throw new ArgumentException("Cannot use variable of given type",
                    "variable_type");
            }
        }

        #endregion

        #region Properties

        /// <summary>
        /// Time the variable was last appended to the write queue. It starts at DateTime.MinValue,
        /// and this class stores it without reading it.
        /// </summary>
        public DateTime LastAppendWriteQueue
        {
            get { return m_last_append_write_queue; }
            set { m_last_append_write_queue = value; }
        }

        /// <summary>
        /// Structure this variable is parented in.
        /// </summary>
        public object ParentStructure
        {
            get { return m_parent_structure; }
            set  { m_parent_structure = value;  }
        }

        /// <summary>
        /// GUId of this variable.
        /// </summary>
        public Guid GUID
        {
            get { return m_guid; }
            set { m_guid = value; }
        }

        /// <summary>
        /// Event that happens when value of variable is set.
        /// </summary>
        public event ValueSetDelegate OnValueSet;

        /// <summary>
        /// Event that happens when value of variable is read from channel.
        /// </summary>
        public event ValueReadFromChannelDelegate OnValueReadFromChannel;

        /// <summary>
        /// Event that happens when value of variable is written from channel.
        /// </summary>
        public event ValueWrittenToChannelDelegate OnValueWrittenToChannel;

        /// <summary>
        /// Communication parameters.
        /// </summary>
        public ICommunicationParameters CommunicationParameters
        {
            get { return m_communication_parameters; }
            set { m_communication_parameters = value; }
        }

        /// <summary>
        /// Name of the variable.
        /// </summary>
        public string Name
        {
            get { return m_name; }
            set { m_name = value; }
        }

        /// <summary>
        /// Unit of the variable.
        /// </summary>
        public string Unit
        {
            get { return m_unit; }
            set { m_unit = value; }
        }

        /// <summary>
        /// Update period for reading the variable.
        /// </summary>
        public TimeSpan UpdatePeriod
        {
            get { return m_update_period; }
            set { m_update_period = value; }
        }

        /// <summary>
        /// Status of communication block associated with this variable.
        /// </summary>
        public CommunicationBlockStatus CommunicationBlock
        {
            // CommunicationBlock and Access are guarded by SyncRoot. The other simple properties
            // are not locked.
            get 
            {
                lock (SyncRoot)
                    return m_communication_block;
            }
            set 
            {
                lock (SyncRoot) 
                    m_communication_block = value; 
            }
        }

        /// <summary>
        /// Value data of the variable.
        /// </summary>
        public RuntimeValueAttributes GetValueData(ValueSelection type)
        {
            // Any selection other than Input returns the output attributes. RuntimeValueAttributes
            // is assigned as a value, as the constructor's member writes on a field show, so the
            // caller gets a snapshot.
            lock (SyncRoot)
                if (type == ValueSelection.Input) return m_input_value_data;
                else return m_output_value_data;
        }

        /// <summary>
        /// Maximal frequency of writing changes to a controller.
        /// </summary>
        public TimeSpan MaximalWriteFrequency
        {
            get { return m_maximal_write_frequency; }
            set { m_maximal_write_frequency = value; }
        }

        /// <summary>
        /// Write hysteresis limiting frequency of writing to a controller
        /// according to variable value.
        /// </summary>
        public double WriteHysteresis
        {
            get { return m_write_hysteresis; }
            set { m_write_hysteresis = value; }
        }

        /// <summary>
        /// Sets the value data of the variable.
        /// </summary>
        /// <param name="type">Value type of the variable to work with.</param>
        /// <param name="value_data">Value data to set.</param>
        public void SetValueData(ValueSelection type, RuntimeValueAttributes value_data)
        {
            lock (SyncRoot)
            {
                // The default is substituted before the attributes are stored, and both happen
                // under one lock. Readers therefore never see Bad quality paired with the last
                // good value.
                if (type == ValueSelection.Input)
                {
                    // Set Default badcomm value if set and comm is bad
                    if (m_UseDefaultValueIfBadComm && (value_data.Quality & ValueQuality.Bad) == ValueQuality.Bad)
                    {
                        SetDefaultBadCommValue();
                    }

                    // The attributes are stored even when Bad. This is what later readers use to
                    // detect that the value is a substitute.
                    m_input_value_data = value_data;
                }
                else
                    m_output_value_data = value_data;
            }
        }

        /// <summary>
        /// The accessibility of variable (read, write, read - write).
        /// </summary>
        public ValueAccess Access
        {
            get 
            { 
                lock (SyncRoot)
                    return m_value_access; 
            }
            set 
            { 
                lock (SyncRoot)
                    m_value_access = value;
            }
        }

        /// <summary>
        /// Indicates if bool variable is to be negated before it is written 
        /// into communication variable.
        /// </summary>
        public bool BoolNegated
        {
            get { return m_bool_negated; }
            set { m_bool_negated = value; }
        }

        /// <summary>
        /// The converion factor k from resource units to variable units.
        /// </summary>
        public double KTransform
        {
            get { return m_k_transform; }
            set { m_k_transform = value; }
        }

        /// <summary>
        /// The converion constant q from resource units to variable units.
        /// </summary>
        public double QTransform
        {
            get { return m_q_transform; }
            set { m_q_transform = value; }
        }

        /// <summary>
        /// The postconverion factor k from resource units to variable units.
        /// </summary>
        public double KPostTransform
        {
            get { return m_k_post_transform; }
            set { m_k_post_transform = value; }
        }

        /// <summary>
        /// The postscale constant q from resource units to variable units.
        /// </summary>
        public double QPostTransform
        {
            get { return m_q_post_transform; }
            set { m_q_post_transform = value; }
        }

        /// <summary>
        /// The linear interpolation transfromation.
        /// </summary>
        public LinearInterpolation LinearInterpolationTransform
        {
            get { return m_interpolation_transform; }
            set { m_interpolation_transform = value; }
        }

        #endregion

        #region Public methods

        /// <summary>
        /// Clears the time history so that the next write will come immediately.
        /// </summary>
        public void ResetLastWriteHistory()
        {
            // With m_last_write_time at MinValue, the time check in CanWrite passes on the next
            // call. The hysteresis check still applies.
            m_last_write_time = DateTime.MinValue;
        }

        /// <summary>
        /// Indicates if the value can be written according to maximal write frequency,
        /// write hysterezis and new_value.
        /// </summary>
        /// <param name="new_value">The value to be assigned to variable.</param>
        /// <returns>True if it is okay to write.</returns>
        public bool CanWrite(double new_value)
        {
            // the condition for maximal write frequency
            bool maximal_freq_ok = ((DateTime.UtcNow >= m_last_write_time + m_maximal_write_frequency));
            // the conditions for write hysterezis:
            RuntimeValueAttributes dummy_attrs;
            // The hysteresis compares against the current input value without transformation, so
            // new_value must be in channel units. For example, with hysteresis 0.5 and input 10.0,
            // a new value of 10.4 is refused and 10.6 is allowed. The test is strictly greater
            // than, so a change of exactly 0.5 is refused. The default of -1 (AnyChange) allows
            // every value, including an unchanged one.
            bool hysterezis_ok = ((m_write_hysteresis == AnyChange) ||
                                  (Math.Abs(GetDouble(ValueSelection.Input, out dummy_attrs, ValueTransformation.None) - new_value) > m_write_hysteresis));

            // Both conditions must hold. The frequency check compares against UtcNow, so a
            // MaximalWriteFrequency of zero never blocks a write.
            if (maximal_freq_ok)
                return hysterezis_ok;
            else
                return false;
        }

        /// <summary>
        /// Sets last writes for maximal write frequency and write hysterezis.
        /// </summary>
        public void SetLastWrites()
        {
            // Only the time is recorded. The hysteresis reference is the input value itself, so a
            // successful write only moves that reference once the value is read back into the
            // input.
            m_last_write_time = DateTime.UtcNow;
        }

        #endregion

        #region Implementation

        /// <summary>
        /// The constructor.
        /// </summary>
        /// <param name="name">The name of variable.</param>
        /// <param name="unit">The unit of variable.</param>
        /// <param name="value_access">Determines if variable can be read, written or both.</param>
        public CommunicationVariable(string name, string unit, ValueAccess value_access, Guid guid)
        {
            m_guid = guid;
            m_name = name;
            m_unit = unit;
            m_value_access = value_access;
            // Both sides start as Bad with MinValue time, so nothing is trusted until the first
            // real read or write sets the attributes.
            m_input_value_data.Time = DateTime.MinValue;
            m_input_value_data.Quality = ValueQuality.Bad;
            m_output_value_data.Time = DateTime.MinValue;
            m_output_value_data.Quality = ValueQuality.Bad;
            // A null interpolation means the transformation is purely linear, k*x + q.
            m_interpolation_transform = null;
        }

        /// <summary>
        /// Computes transformation between channel value and value according to given transformation type.
        /// </summary>
        /// <param name="val">Value input of transformation.</param>
        /// <param name="transformation">Type of transformation.</param>
        /// <returns>Transformed value.</returns>
        protected double ComputeTransformedValue(double val, ValueTransformation transformation)
        {
            // apply the transformation according to the given transformation mode:
            if (transformation == ValueTransformation.None)
                return val;
            else if (transformation == ValueTransformation.Direct)
            {
                //first apply transformation from MCU to variable units
                val = m_k_transform * val + m_q_transform;
                //apply the linear interpolation transformation
                if (m_interpolation_transform != null)
                    val = m_interpolation_transform.ComputeY(val);

                // apply post-transformation from variable units to some useful unit
                return m_k_post_transform * val + m_q_post_transform;
            }
            else if (transformation == ValueTransformation.Reverse) // inverse transformation
            {
                // apply inverse post-transformation
                try
                {
                    // Reverse undoes Direct in the opposite order: post-scale, then interpolation,
                    // then pre-scale. For example, with k=2, q=1 and no interpolation or
                    // post-scale, 7 maps back to (7-1)/2 = 3. Dividing by a k of zero gives
                    // Infinity or NaN, not an exception.
                    val = (val - m_q_post_transform) / m_k_post_transform;
                    // If interpolation ComputeX throws, the catch returns val after the post-scale
                    // step only, so the result is partially transformed.
                    if (m_interpolation_transform != null)
                        val = m_interpolation_transform.ComputeX(val);
                    // Division by zero on doubles does not throw, so the catch only guards against
                    // exceptions from ComputeX.
                    return (val - m_q_transform) / m_k_transform;

                }
                catch { }

            }
            // This line is reached for an unrecognised transformation, and for Reverse when an
            // exception was caught.
            return val;
        }

        /// <summary>
        /// Negation is applied for both Direct and Reverse, because negation is its own inverse.
        /// Only None leaves the value as it is.
        /// </summary>
        protected bool NegateIfSetToBeNegated(bool val, ValueTransformation transformation)
        {
            // negation of boolean value if needed
            if (transformation == ValueTransformation.None)
                return val;
            else
                return (m_bool_negated ? !val : val);
        }

        /// <summary>
        /// Handlers run on the caller's thread. The null check and the invocation read the event
        /// field separately, so they are not atomic with respect to unsubscription.
        /// </summary>
        protected void CallValueSetEventHandlers(ValueSelection value_type)
        {
            // launch event if there was one:
            if (OnValueSet != null)
                OnValueSet(this, value_type);
        }

        /// <summary>
        /// Launches corresponding event if there are any subscribers for report about writing to device.
        /// </summary>
        public void LaunchVariableWrittenEvent()
        {
            // Raised without holding SyncRoot, so handlers may call back into the variable.
            if (OnValueWrittenToChannel != null)
                OnValueWrittenToChannel(this);
        }

        /// <summary>
        /// Launches corresponding event if there are any subscribers for report about reading from device.
        /// </summary>
        public void LaunchVariableReadEvent()
        {
            // Raised without holding SyncRoot, so handlers may read the freshly set value through
            // the locked getters.
            if (OnValueReadFromChannel != null)
                OnValueReadFromChannel(this);
        }

        #endregion

        #region Fields
        /// <summary>
        /// Structure this variable is parented in.
        /// </summary>
        private object m_parent_structure;
        /// <summary>
        /// Communication parameters.
        /// </summary>
        private ICommunicationParameters m_communication_parameters;
        /// <summary>
        /// The name of the variable.
        /// </summary>
        private string m_name;
        /// <summary>
        /// The unit of variable.
        /// </summary>
        private string m_unit;
        /// <summary>
        /// Update period of variable.
        /// </summary>
        private TimeSpan m_update_period;

        /// <summary>
        /// GUId of the variable.
        /// </summary>
        private Guid m_guid;

        /// <summary>
        /// Indicates if the boolean variable is negated before it is
        /// written into channel buffer.
        /// </summary>
        private bool m_bool_negated;
        /// <summary>
        /// The converion constant q from resourse units to variable units.
        /// </summary>
        private double m_q_transform;
        /// <summary>
        /// The postincrement constant q from resourse units to variable units.
        /// </summary>
        private double m_q_post_transform;
        /// <summary>
        /// Channel to variable unit linear interpolation transformation.
        /// </summary>
        private LinearInterpolation m_interpolation_transform;

        /// <summary>
        /// The k factors default to 1 and the q constants default to 0, so an unconfigured Direct
        /// or Reverse transformation returns the value unchanged.
        /// </summary>
        private double m_k_transform = 1;
        private double m_k_post_transform = 1;
        /// <summary>
        /// Last time the variable was appended to write queue.
        /// </summary>
        private DateTime m_last_append_write_queue = DateTime.MinValue;

        /// <summary>
        /// Last time the variable was written to communication buffer.
        /// </summary>
        private DateTime m_last_write_time = DateTime.MinValue;

        /// <summary>
        /// Maximal write frequency.
        /// </summary>
        protected TimeSpan m_maximal_write_frequency;
     
        /// <summary>
        /// Write hysteresis limiting frequency of writing to a controller
        /// according to variable value.
        /// </summary>
        protected double m_write_hysteresis = -1.0;

        /// <summary>
        /// The communication communication_block the variable is locked in.
        /// </summary>
        protected CommunicationBlockStatus m_communication_block;

        /// <summary>
        /// The input runtime value attributes.
        /// </summary>
        protected RuntimeValueAttributes m_input_value_data;

        /// <summary>
        /// The output runtime value attributes.
        /// </summary>
        protected RuntimeValueAttributes m_output_value_data;

        /// <summary>
        /// The value access attribute – read, write or read-write.
        /// </summary>
        protected ValueAccess m_value_access;
        #endregion
    }
}
