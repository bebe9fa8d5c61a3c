/*
 * A communication variable holding a DateTime for both the input and the output side, each with
 * its own RuntimeValueAttributes. Every typed getter and setter reads or writes one side under the
 * SyncRoot lock inherited from the base class, converting as needed. Numbers are tick counts,
 * booleans map to MinValue or a timestamp, and strings use USER_FULL_TIME_FORMAT. Setters raise
 * the value-set handlers only after the lock is released. Storage round-trips the input as a tick
 * count, while the bad-communication default is stored as XML dateTime text.
 */
using System;
using System.Threading;
using System.Globalization;
using System.Xml;

namespace RALROVO.JalmeDor.SCADA.Runtime.Shared.Data
{
	/// <summary>
	/// Summary description for DateTimeCommunicationVariable.
	/// </summary>
	public class DateTimeCommunicationVariable : CommunicationVariable
	{
		public const string SYSTEM_FULL_TIME_FORMAT = "yyyy-MM-dd HH:mm:ss.fff";

		/// <summary>
		/// The format used to display time on user interfaces
		/// </summary>
		public const string USER_FULL_TIME_FORMAT = "dd.MM yyyy HH:mm:ss.fff";
		
		private DateTime m_input_value;
		private DateTime m_output_value;
		
		/// <summary>
		/// Input value used when communication fails. It starts at DateTime.MinValue and reaches
		/// the input only through SetDefaultBadCommValue, because the setters here store the given
		/// value whatever its quality.
		/// </summary>
		private DateTime m_DefaultBadComm;

		public DateTimeCommunicationVariable(string name, string unit, ValueAccess value_access, DateTime init_value, Guid guid)
			: base(name, unit, value_access, guid)
		{
			m_input_value = init_value;
			m_output_value = init_value;

			m_DefaultBadComm = DateTime.MinValue;
		}

		public override Type UnderlyingType
		{
			get { return typeof(DateTime); }
		}

		public override object GetValue(ValueSelection type, out RuntimeValueAttributes value_data, ValueTransformation transformation)
		{
			return GetDateTimeValue(type, out	value_data, transformation);
		}

		public DateTime GetDateTimeValue(ValueSelection type, out RuntimeValueAttributes value_data, ValueTransformation transformation)
		{
			try
			{
				Monitor.Enter(SyncRoot);

				if (type == ValueSelection.Input)
				{
					value_data = m_input_value_data;
					return m_input_value;
				}
				else
				{
					value_data = m_output_value_data;
					return m_output_value;
				}

			}
			finally
			{
				Monitor.Exit(SyncRoot);
			}
		}

		public override double GetDouble(ValueSelection type, out RuntimeValueAttributes value_data, ValueTransformation transformation)
		{
			try
			{
				Monitor.Enter(SyncRoot);

				if (type == ValueSelection.Input)
				{
					value_data = m_input_value_data;
					// The tick count is returned as a double, so the numeric getters and the
					// numeric setters share one tick scale and values round-trip through
					// SetDoubleValue or SetInt64Value.
					return m_input_value.Ticks;
				}
				else
				{
					value_data = m_output_value_data;
					return m_output_value.Ticks;
				}
			}
			finally
			{
				Monitor.Exit(SyncRoot);
			}
		}

		public override bool GetBool(ValueSelection type, out RuntimeValueAttributes value_data, ValueTransformation transformation)
		{
			try
			{
				Monitor.Enter(SyncRoot);

				if (type == ValueSelection.Input)
				{
					value_data = m_input_value_data;
					// True for any ordinary time. MinValue, which SetBoolValue(false) and failed
					// string parsing store, reads as false, and so does MaxValue.
					return (m_input_value != DateTime.MinValue && m_input_value != DateTime.MaxValue);
				}
				else
				{
					value_data = m_output_value_data;
					return (m_output_value != DateTime.MinValue && m_output_value != DateTime.MaxValue);
				}
			}
			finally
			{
				Monitor.Exit(SyncRoot);
			}
		}

		public override long GetInt64(ValueSelection type, out RuntimeValueAttributes value_data, ValueTransformation transformation)
		{
			try
			{
				Monitor.Enter(SyncRoot);

				if (type == ValueSelection.Input)
				{
					value_data = m_input_value_data;
					return m_input_value.Ticks;
				}
				else
				{
					value_data = m_output_value_data;
					return m_output_value.Ticks;
				}
			}
			finally
			{
				Monitor.Exit(SyncRoot);
			}
		}

		public override string GetString(ValueSelection type, out RuntimeValueAttributes value_data, ValueTransformation transformation)
		{
			try
			{
				Monitor.Enter(SyncRoot);

				if (type == ValueSelection.Input)
				{
					value_data = m_input_value_data;
					// Formats with the pattern SetStringValue parses, but in the current culture,
					// whereas parsing uses the invariant culture.
					return m_input_value.ToString(USER_FULL_TIME_FORMAT);
				}
				else
				{
					value_data = m_output_value_data;
					return m_output_value.ToString(USER_FULL_TIME_FORMAT);
				}
			}
			finally
			{
				Monitor.Exit(SyncRoot);
			}
		}

		//********************

		public override void SetDoubleValue(ValueSelection type, double val, RuntimeValueAttributes value_data, ValueTransformation transformation)
		{
			try
			{
				Monitor.Enter(SyncRoot);

				if (type == ValueSelection.Input)
				{
					m_input_value_data = value_data;
					// The double is truncated to a tick count. A value outside the DateTime range
					// throws from the constructor; the finally block releases the lock and the
					// handlers are not called.
					m_input_value = new DateTime((long)val);
				}
				else
				{
					m_output_value_data = value_data;
					m_output_value = new DateTime((long)val);
				}
			}
			finally
			{
				Monitor.Exit(SyncRoot);
			}

			// Called outside the lock, so handler code never runs while SyncRoot is held.
			CallValueSetEventHandlers(type);
		}

		public void SetDateTimeValue(ValueSelection type, DateTime val, RuntimeValueAttributes value_data, ValueTransformation transformation)
		{
			try
			{
				Monitor.Enter(SyncRoot);

				if(type == ValueSelection.Input)
				{
					m_input_value_data = value_data;
					m_input_value = val;
				}
				else
				{
					m_output_value_data = value_data;
					m_output_value = val;
				}
			}
			finally
			{
				Monitor.Exit(SyncRoot);
			}

			CallValueSetEventHandlers(type);
		}

		protected override void SetDefaultBadCommValue()
		{
			m_input_value = m_DefaultBadComm;
		}

		public override void SetValue(ValueSelection type, object val, RuntimeValueAttributes value_data, ValueTransformation transformation)
		{
			SetDateTimeValue(type, Convert.ToDateTime(val), value_data, transformation);
		}

		public override void SetBoolValue(ValueSelection type, bool val, RuntimeValueAttributes value_data, ValueTransformation transformation)
		{
			try
			{
				Monitor.Enter(SyncRoot);

				if (type == ValueSelection.Input)
				{
					m_input_value_data = value_data;
					// True stamps the current UTC time and false stores MinValue, which GetBool
					// maps back to the same boolean.
					m_input_value = (val == true ? DateTime.UtcNow : DateTime.MinValue);
				}
				else
				{
					m_output_value_data = value_data;
					m_output_value = (val == true ? DateTime.UtcNow : DateTime.MinValue);
				}
			}
			finally
			{
				Monitor.Exit(SyncRoot);
			}

			CallValueSetEventHandlers(type);
		}

		public override void SetInt64Value(ValueSelection type, long val, RuntimeValueAttributes value_data, ValueTransformation transformation)
		{
			try
			{
				Monitor.Enter(SyncRoot);

				if (type == ValueSelection.Input)
				{
					m_input_value_data = value_data;
					m_input_value = new DateTime(val);
				}
				else
				{
					m_output_value_data = value_data;
					m_output_value = new DateTime(val);
				}
			}
			finally
			{
				Monitor.Exit(SyncRoot);
			}

			CallValueSetEventHandlers(type);
		}

		public override void SetStringValue(ValueSelection type, string val, RuntimeValueAttributes value_data, ValueTransformation transformation)
		{
			try
			{
				Monitor.Enter(SyncRoot);
				if (type == ValueSelection.Input)
				{
					m_input_value_data = value_data;
					try
					{
						// Text must match USER_FULL_TIME_FORMAT exactly. Null or mismatched text
						// stores MinValue instead of throwing, and the handlers are still called.
						m_input_value = DateTime.ParseExact(val, USER_FULL_TIME_FORMAT, CultureInfo.InvariantCulture);
					}
					catch 
					{
						m_input_value = DateTime.MinValue;
					}
				}
				else
				{
					m_output_value_data = value_data;
					try
					{
						m_output_value = DateTime.ParseExact(val, USER_FULL_TIME_FORMAT, CultureInfo.InvariantCulture);
					}
					catch
					{
						m_output_value = DateTime.MinValue;
					}
				}
			}
			finally
			{
				Monitor.Exit(SyncRoot);
			}

			CallValueSetEventHandlers(type);
		}

		//********************

		public override string GetStringForStorage(out RuntimeValueAttributes value_data)
		{
			try
			{
				Monitor.Enter(SyncRoot);

				// in xml schema dateTime type is implicitly timezone sensitive,
				// let's avoid this

				value_data = m_input_value_data;
				return XmlConvert.ToString(m_input_value.Ticks);
			}
			finally
			{
				Monitor.Exit(SyncRoot);
			}
		}

		public override void SetFromStorageString(string val, RuntimeValueAttributes value_data)
		{
			try
			{
				Monitor.Enter(SyncRoot);

				m_input_value_data = value_data;
				// Replaces the input value and attributes but raises no value-set handlers.
				// Non-integer text throws FormatException, and the finally block still releases
				// the lock.
				m_input_value = new DateTime(XmlConvert.ToInt64(val));
			}
			finally
			{
				Monitor.Exit(SyncRoot);
			}
		}

		public override string GetDefaultValueIfBadCommStringForStorage()
		{
			// Unlike the value itself, the default is stored as XML dateTime text, and
			// SetDefaultValueIfBadCommFromStorageString parses it with the same format.
			return XmlConvert.ToString(m_DefaultBadComm, "yyyy-MM-ddTHH:mm:sszzzzz");
		}

		public override void SetDefaultValueIfBadCommFromStorageString(string val)
		{
			m_DefaultBadComm = XmlConvert.ToDateTime(val, "yyyy-MM-ddTHH:mm:sszzzzz");
		}

		public override object GetDefaultValueIfBadComm()
		{
			return m_DefaultBadComm;
		}

		public override void SetDefaultValueIfBadComm(object val)
		{
			try
			{
				// Anything that is not a boxed DateTime, including null, fails the cast and leaves
				// the previous default in place.
				m_DefaultBadComm = (DateTime)val;
			}
			catch
			{ }
		}
	}
}
