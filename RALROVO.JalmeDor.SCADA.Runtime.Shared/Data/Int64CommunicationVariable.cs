/*
 * A communication variable holding a long for the input and the output side, each with its own
 * RuntimeValueAttributes. Every typed getter funnels through GetInt64 and every typed setter
 * through SetInt64Value, and these two take the SyncRoot lock; the other typed accessors only
 * convert. On the input side, SetInt64Value can replace a bad-quality value with the configured
 * bad-communication default.
 */
using System;
using System.Threading;
using System.Globalization;
using System.Xml;

namespace RALROVO.JalmeDor.SCADA.Runtime.Shared.Data
{
	/// <summary>
	/// Summary description for Int64CommunicationVariable.
	/// </summary>
	public class Int64CommunicationVariable : CommunicationVariable
	{
		private long m_input_value;
		private long m_output_value;

		/// <summary>
		/// Starts at -1. It can also be set through the property, SetDefaultValueIfBadComm and the
		/// storage string.
		/// </summary>
		private long m_DefaultBadComm;
		public long DefaultBadComm { get { return m_DefaultBadComm; } set { m_DefaultBadComm = value; } }

		public Int64CommunicationVariable(string name, string unit, ValueAccess value_access, long init_value, Guid guid)
			: base(name, unit, value_access, guid)
		{
			m_input_value = init_value;
			m_output_value = init_value;

			m_DefaultBadComm = -1;
		}

		public override Type UnderlyingType
		{
			get { return typeof(long); }
		}

		public override object GetValue(ValueSelection type, out RuntimeValueAttributes value_data, ValueTransformation transformation)
		{
			return GetInt64(type, out value_data, transformation);
		}

		public override double GetDouble(ValueSelection type, out RuntimeValueAttributes value_data, ValueTransformation transformation)
		{
			// Longs above 2^53 in magnitude lose precision when returned as a double.
			return GetInt64(type, out value_data, transformation);
		}


		public override bool GetBool(ValueSelection type, out RuntimeValueAttributes value_data, ValueTransformation transformation)
		{
			return GetInt64(type, out value_data, transformation) == 0 ? false : true;
		}

		public override long GetInt64(ValueSelection type, out RuntimeValueAttributes value_data, ValueTransformation transformation)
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

		public override string GetString(ValueSelection type, out RuntimeValueAttributes value_data, ValueTransformation transformation)
		{
			return GetInt64(type, out value_data, transformation).ToString(CultureInfo.InvariantCulture);
		}

		//********************

		public override void SetDoubleValue(ValueSelection type, double val, RuntimeValueAttributes value_data, ValueTransformation transformation)
		{
			// The cast truncates toward zero, so 2.9 stores 2 and -2.9 stores -2.
			SetInt64Value(type, ((long)val), value_data, transformation);
		}

		public override void SetValue(ValueSelection type, object val, RuntimeValueAttributes value_data, ValueTransformation transformation)
		{
			long v;
			try
			{
				// Convert rounds fractional numbers to even, so 2.5 becomes 2 and 3.5 becomes 4,
				// unlike SetDoubleValue. Text that is not an integer, such as "12.5", and any
				// unconvertible object store 0 instead of throwing.
				v = Convert.ToInt64(val);
			}
			catch
			{
				v = 0;
			}

			SetInt64Value(type, v, value_data, transformation);
		}

		public override void SetBoolValue(ValueSelection type, bool val, RuntimeValueAttributes value_data, ValueTransformation transformation)
		{
			SetInt64Value(type, (val ? 1 : 0), value_data, transformation);
		}

		public override void SetInt64Value(ValueSelection type, long val, RuntimeValueAttributes value_data, ValueTransformation transformation)
		{
			try
			{
				Monitor.Enter(SyncRoot);

				if (type == ValueSelection.Input)
				{
					// When m_UseDefaultValueIfBadComm is set and the quality carries the Bad flag,
					// the default replaces the incoming input value. The attributes are stored
					// either way, so the quality still reports bad. Output values are never
					// substituted.
					if (m_UseDefaultValueIfBadComm && ((value_data.Quality & ValueQuality.Bad) == ValueQuality.Bad))
					{
						m_input_value = m_DefaultBadComm;
					}
					else
					{
						m_input_value = val;
					}

					m_input_value_data = value_data;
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

		public override void SetStringValue(ValueSelection type, string val, RuntimeValueAttributes value_data, ValueTransformation transformation)
		{
			// Goes through SetValue, so unparsable text stores 0.
			SetValue(type, val, value_data, transformation);
		}

		//********************

		public override string GetStringForStorage(out RuntimeValueAttributes value_data)
		{
			try
			{
				Monitor.Enter(SyncRoot);

				value_data = m_input_value_data;
				return XmlConvert.ToString(m_input_value);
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
				// Replaces the input without raising value-set handlers; non-integer text throws
				// FormatException.
				m_input_value = XmlConvert.ToInt64(val);
			}
			finally
			{
				Monitor.Exit(SyncRoot);
			}
		}

		public override string GetDefaultValueIfBadCommStringForStorage()
		{
			return XmlConvert.ToString(m_DefaultBadComm);
		}

		public override void SetDefaultValueIfBadCommFromStorageString(string val)
		{
			m_DefaultBadComm = XmlConvert.ToInt64(val);
		}

		public override object GetDefaultValueIfBadComm()
		{
			return m_DefaultBadComm;
		}

		public override void SetDefaultValueIfBadComm(object val)
		{
			try
			{
				// Unboxing needs exactly a boxed long. A boxed int, any other type or null fails
				// the cast and keeps the previous default.
				m_DefaultBadComm = (long)val;
			}
			catch
			{ }
		}
	}
}
