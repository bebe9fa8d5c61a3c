using System;
using System.Globalization;
using System.Xml;

namespace RALROVO.JalmeDor.SCADA.Runtime.Shared.Data
{
    /// <summary>
    /// The class holding and managing the value of the double communication variable.
    /// </summary>
    public class DoubleCommunicationVariable : CommunicationVariable
    {
        /// <summary>
        /// The actual value of the variable.
        /// </summary>
        private double m_input_value;
        /// <summary>
        /// The actual value of the variable gotten via output.
        /// </summary>
        private double m_output_value;
		/// <summary>
		/// Default value used when communication is bad.
		/// </summary>
		double m_DefaultBadComm;

        /// <summary>
        /// The constructor.
        /// </summary>
        /// <param name="name">The name of variable.</param>
        /// <param name="unit">The unit of variable.</param>
        /// <param name="init_value">The initial value.</param>
        /// <param name="value_access">The value access attribute – read,
        /// write or read-write.</param>
        public DoubleCommunicationVariable(string name, string unit, ValueAccess value_access, 
            double init_value, Guid guid) : base(name, unit, value_access, guid)
        {
            // initial value:
            m_input_value = init_value;
            // Both sides start at init_value, but their attributes stay Bad until set.
            m_output_value = init_value; 
			 // The bad-comm default starts at -1.0, the value of AnyChange. Until it is
			 // configured, a Bad input reads as -1.
			 m_DefaultBadComm = AnyChange;
        }

		/// <summary>
		/// Stored as-is, in final variable units. The transformation is never applied to the
		/// default.
		/// </summary>
		public double DefaultBadComm
		{
			get { return m_DefaultBadComm;}
			set { m_DefaultBadComm = value;}
		}

        #region Inherited functions

        /// <summary>
        /// The underlying type of the variable.
        /// </summary>
        public override Type UnderlyingType
        {
            get
            {
                return typeof(double);
            }
        }

        /// <summary>
        /// Gets the value from the variable.
        /// </summary>
        /// <param name="type">Selects whether the input or output value will be gotten.</param>
        /// <param name="value_data">The value data.</param>
        /// <param name="transformation">Determines if value is to be transformed.</param>
        /// <returns>The value data.</returns>
        public override object GetValue(ValueSelection type, out RuntimeValueAttributes value_data,
            ValueTransformation transformation)
        {
            // Boxes a double. The transformation and locking are handled in GetDouble.
            return GetDouble(type, out value_data, transformation);
        }

        /// <summary>
        /// Gets the value from the variable as a double number.
        /// </summary>
        /// <param name="type">Selects whether the input or output value will be gotten.</param>
        /// <param name="value_data">The value data.</param>
        /// <param name="transformation">Determines if value is to be transformed.</param>
        /// <returns>The double number.</returns>
        public override double GetDouble(ValueSelection type, out RuntimeValueAttributes value_data, 
            ValueTransformation transformation)
        {
            // The value and its attributes are read under one lock, so they always belong
            // together.
            lock (SyncRoot)
            {
                if (type == ValueSelection.Input)
                {
                    value_data = m_input_value_data;
                    return ComputeTransformedValue(m_input_value, transformation);
                }
                else
                {
                    value_data = m_output_value_data;
                    return ComputeTransformedValue(m_output_value, transformation);
                }
            }
        }

        /// <summary>
        /// Gets the value from the variable as a bool value.
        /// </summary>
        /// <param name="type">Selects whether the input or output value will be gotten.</param>
        /// <param name="value_data">The value data.</param>
        /// <param name="transformation">Determines if value is to be transformed.</param>
        /// <returns>The bool value.</returns>
        public override bool GetBool(ValueSelection type, out RuntimeValueAttributes value_data, 
            ValueTransformation transformation)
        {
            // Any non-zero value, including NaN, reads as true.
            return (GetDouble(type, out value_data, transformation) == 0) ? false : true;
        }

        /// <summary>
        /// Gets the value from the variable as an Int64 number.
        /// </summary>
        /// <param name="type">Selects whether the input or output value will be gotten.</param>
        /// <param name="value_data">The value data.</param>
        /// <param name="transformation">Determines if value is to be transformed.</param>
        /// <returns>The Int64 number.</returns>
        public override Int64 GetInt64(ValueSelection type, out RuntimeValueAttributes value_data, 
            ValueTransformation transformation)
        {
            // The cast truncates toward zero, for example 2.9 gives 2 and -2.9 gives -2. NaN or
            // values beyond Int64 range do not throw in an unchecked context, and the result is
            // unspecified.
            return (Int64)GetDouble(type, out value_data, transformation);
        }

        /// <summary>
        /// Gets the value from the variable as a string value.
        /// </summary>
        /// <param name="type">Selects whether the input or output value will be gotten.</param>
        /// <param name="value_data">The value data.</param>
        /// <param name="transformation">Determines if value is to be transformed.</param>
        /// <returns>The string value.</returns>
        public override string GetString(ValueSelection type, out RuntimeValueAttributes value_data, 
            ValueTransformation transformation)
        {
            // Invariant culture keeps the decimal point as ".", whatever the system locale.
            return GetDouble(type, out value_data, transformation).ToString(CultureInfo.InvariantCulture);
        }

        /// <summary>
        /// Sets the double number into variable.
        /// </summary>
        /// <param name="type">Selects whether the input or output value will
        /// be set.</param>
        /// <param name="val">The value setting the variable to.</param>
        /// <param name="value_data">The value data.</param>
        /// <param name="transformation">Determines if value is to be transformed.</param>
        public override void SetDoubleValue(ValueSelection type, double val, RuntimeValueAttributes value_data, 
            ValueTransformation transformation)
        {
            // The event is raised after the lock is released, so handlers do not run under
            // SyncRoot.
            lock (SyncRoot)
            {
                // On Bad quality with substitution enabled, the default bypasses the
                // transformation. On the input side the transformed value is stored, so reads with
                // None return stored units.
                if (type == ValueSelection.Input)
                {
                    // Set Default Badcomm value if set and comm is bad
                    if (m_UseDefaultValueIfBadComm && (value_data.Quality & ValueQuality.Bad) == ValueQuality.Bad)
                        m_input_value = m_DefaultBadComm;
                    else
                        m_input_value = ComputeTransformedValue(val, transformation);

                    m_input_value_data = value_data;
                }
                else
                {
                    m_output_value_data = value_data;
                    // The output side never substitutes a default, whatever its quality.
                    m_output_value = ComputeTransformedValue(val, transformation);
                }
            }
            // fire event
            CallValueSetEventHandlers(type);
        }

		/// <summary>
		/// Called from SetValueData while SyncRoot is held.
		/// </summary>
		protected override void SetDefaultBadCommValue()
		{
			m_input_value = m_DefaultBadComm;
		}
        /// <summary>
        /// Sets the value from the variable.
        /// </summary>
        /// <param name="type">Selects whether the input or output value will be set.</param>
        /// <param name="val">The value setting variable to.</param>
        /// <param name="value_data">The value data.</param>
        /// <param name="transformation">Determines if value is to be transformed.</param>
        public override void SetValue(ValueSelection type, object val, 
            RuntimeValueAttributes value_data, ValueTransformation transformation)
        {
            // A value that cannot be converted, such as a non-numeric string or an overflowing
            // one, is stored as 0 with the caller's attributes. No error is reported. A null val
            // converts to 0 without throwing.
            double v;
            try
            {
                v = Convert.ToDouble(val, CultureInfo.InvariantCulture);
            }
            catch
            {
                v = 0;
            }
            SetDoubleValue(type, v, value_data, transformation);
        }

        /// <summary>
        /// Sets the bool value into variable.
        /// </summary>
        /// <param name="type">Selects whether the input or output value will be set.</param>
        /// <param name="val">The value setting the variable to.</param>
        /// <param name="value_data">The value data.</param>
        /// <param name="transformation">Determines if value is to be transformed.</param>
        public override void SetBoolValue(ValueSelection type, bool val,
            RuntimeValueAttributes value_data, ValueTransformation transformation)
        {
            // Bools map to 1 and 0 before any k/q transformation is applied.
            SetDoubleValue(type, (val ? 1 : 0), value_data, transformation);
        }

        /// <summary>
        /// Sets the Int64 number into variable.
        /// </summary>
        /// <param name="type">Selects whether the input or output value will be set.</param>
        /// <param name="val">The value setting the variable to.</param>
        /// <param name="value_data">The value data.</param>
        /// <param name="transformation">Determines if value is to be transformed.</param>
        public override void SetInt64Value(ValueSelection type, Int64 val,
            RuntimeValueAttributes value_data, ValueTransformation transformation)
        {
            // Int64 values above 2^53 lose precision when converted to double.
            SetDoubleValue(type, val, value_data, transformation);
        }

        /// <summary>
        /// Sets the string into variable.
        /// </summary>
        /// <param name="type">Selects whether the input or output value will be set.</param>
        /// <param name="val">The value setting variable to.</param>
        /// <param name="value_data">The value data.</param>
        /// <param name="transformation">Determines if value is to be transformed.</param>
        public override void SetStringValue(ValueSelection type, string val, 
            RuntimeValueAttributes value_data, ValueTransformation transformation)
        {
            // Goes through SetValue, so an unparsable string becomes 0.
            SetValue(type, val, value_data, transformation);
        }

        /// <summary>
        /// Gets the string value for storing in a database (or other storage).
        /// Number is formated using equivalent of "G17" formatting. This
        /// is also used for storing as a setting.
        /// </summary>
        public override string GetStringForStorage(out RuntimeValueAttributes value_data)
        {
            lock (SyncRoot)
            {
                value_data = m_input_value_data;
                // XmlConvert gives culture-independent, round-trippable text, including "INF",
                // "-INF" and "NaN".
                return XmlConvert.ToString(m_input_value);
            }
        }

        /// <summary>
        /// Sets the variable from a string formatted in storage format.
        /// </summary>
        public override void SetFromStorageString(string val, RuntimeValueAttributes value_data)
        {
            lock (SyncRoot)
            {
                m_input_value_data = value_data;
                // The value is stored without transformation, bad-comm substitution or an
                // OnValueSet event. An invalid string throws FormatException after the attributes
                // have already been replaced.
                m_input_value = XmlConvert.ToDouble(val);
            }
        }
		
		
		/// <summary>
        /// Gets the bad COmm value for storing in a database (or other storage).
        /// Number is formated using equivalent of "G17" formatting. This
        /// is also used for storing as a setting.
        /// </summary>
        public override string GetDefaultValueIfBadCommStringForStorage()
        {
			// Read without SyncRoot. Concurrent writers are not coordinated with this read.
			return XmlConvert.ToString(m_DefaultBadComm);
		}
		
		/// <summary>
        /// Sets the bad comm variables from a string formatted in storage format.
        /// </summary>
        public override void SetDefaultValueIfBadCommFromStorageString(string val)
        {
            // Throws FormatException on invalid text and leaves the old default in place. This
            // uses the same XmlConvert format as GetDefaultValueIfBadCommStringForStorage.
            m_DefaultBadComm  = XmlConvert.ToDouble(val);
        } 
		
        #endregion
		
		public override object GetDefaultValueIfBadComm()
		{
			return m_DefaultBadComm;
		}

		public override void SetDefaultValueIfBadComm(object val)
		{
			try 
			{
				// The unbox succeeds only for a boxed double. A boxed int, a string or null is
				// silently ignored and keeps the previous default.
				m_DefaultBadComm = (double)val;
			}
			catch {}
		}
    }
}
