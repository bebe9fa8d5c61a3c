/*
 * Holds a communication variable whose input and output values are strings, each paired with its
 * own RuntimeValueAttributes. Typed getters read the string and convert it with the invariant
 * culture; typed setters format their argument with the invariant culture and funnel into
 * SetStringValue, which updates the chosen side under SyncRoot and then notifies value-set
 * handlers. Storage methods save and restore only the input side, and a separate default string
 * can replace incoming input whose quality is bad.
 */
using System;
using System.Globalization;

namespace RALROVO.JalmeDor.SCADA.Runtime.Shared.Data
{
	public class StringCommunicationVariable: CommunicationVariable
	{
		private string m_input_value;
		private string m_output_value;

		/// <summary>
		/// Substitute input text used when bad-quality input arrives and substitution is enabled;
		/// starts as an empty string.
		/// </summary>
		private string m_DefaultBadComm;
		
		/// <summary>
		/// Constructor
		/// </summary>
		/// <param name="name">Variable name</param>
		/// <param name="unit">Variable unit</param>
		/// <param name="value_access">Access to the variable value from Input device. For Io device it's read/write access, for driver it's just write access</param>
		/// <param name="init_value">Initial value of the variable</param>
		/// <param name="guid">Guid of the communication variable</param>
		public StringCommunicationVariable(string name, string unit, ValueAccess value_access, string init_value, Guid guid):base(name,unit,value_access,guid)
		{
			m_input_value=init_value;
			m_output_value=init_value;
			m_DefaultBadComm = "";
		}

		public override Type UnderlyingType{get{return typeof(string);}}

		public override object GetValue(ValueSelection type, out RuntimeValueAttributes value_data, ValueTransformation transformation)
		{
			return GetString (type, out value_data, transformation);
		}
		public override double GetDouble (ValueSelection type, out RuntimeValueAttributes value_data, ValueTransformation transformation)
		{
			try
			{
			// Text that fails to parse sets the attributes to NowAndBad and returns 0, discarding
			// the attributes just read; a null string converts to 0 without error.
			return Convert.ToDouble(GetString (type, out value_data, transformation), CultureInfo.InvariantCulture);
			}
			catch
			{
				value_data = RuntimeValueAttributes.NowAndBad;
				return 0;
			}
		}
		public override bool GetBool (ValueSelection type, out RuntimeValueAttributes value_data, ValueTransformation transformation)
		{
			try
			{
				// Text such as "true" or "False" parses; "1" or "yes" fails and yields false with
				// NowAndBad.
				return Convert.ToBoolean(GetString (type, out value_data, transformation), CultureInfo.InvariantCulture);
			}
			catch
			{
				value_data = RuntimeValueAttributes.NowAndBad;
				return false;
			}
		}
		public override Int64 GetInt64 (ValueSelection type, out RuntimeValueAttributes value_data, ValueTransformation transformation)
		{
			try
			{
				// Fractional text such as "2.5" fails Int64 parsing and yields 0 with NowAndBad.
				return Convert.ToInt64(GetString (type, out value_data, transformation), CultureInfo.InvariantCulture);
			}
			catch
			{
				value_data = RuntimeValueAttributes.NowAndBad;
				return 0;
			}
		}

		public override string GetString (ValueSelection type, out RuntimeValueAttributes value_data, ValueTransformation transformation)
		{
			// Value and attributes are read under one lock so they come from the same update; any
			// selection other than Input reads the output side.
			lock (SyncRoot)
			{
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
		}

		public override void SetDoubleValue (ValueSelection type, double val, RuntimeValueAttributes value_data, ValueTransformation transformation)
		{
			// Invariant formatting keeps the decimal point, e.g. 1.5 is stored as "1.5" whatever
			// the thread culture.
			SetStringValue (type, val.ToString(CultureInfo.InvariantCulture), value_data, transformation);
		}
		public override void SetValue (ValueSelection type, object val, RuntimeValueAttributes value_data, ValueTransformation transformation)
		{
			// string.Format renders a null argument as an empty string.
			SetStringValue (type, string.Format(CultureInfo.InvariantCulture, "{0}", val), value_data, transformation);
		}
		public override void SetBoolValue (ValueSelection type, bool val, RuntimeValueAttributes value_data, ValueTransformation transformation)
		{
			SetStringValue (type, val.ToString(CultureInfo.InvariantCulture), value_data, transformation);
		}
		public override void SetInt64Value(ValueSelection type, Int64 val, RuntimeValueAttributes value_data, ValueTransformation transformation)
		{
			SetStringValue (type, val.ToString(CultureInfo.InvariantCulture), value_data, transformation);
		}
		public override void SetStringValue (ValueSelection type, string val, RuntimeValueAttributes value_data, ValueTransformation transformation)
		{
			lock (SyncRoot)
			{
				if (type == ValueSelection.Input)
				{
					// With substitution on and the Bad flag present in the quality, the incoming
					// text is replaced by the default, but the bad attributes are still stored.
					if(m_UseDefaultValueIfBadComm && ((value_data.Quality & ValueQuality.Bad) == ValueQuality.Bad))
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

			// Handlers run after the lock is released, so it is not held while they execute.
			CallValueSetEventHandlers (type);
		}

		protected override void SetDefaultBadCommValue()
		{
			// Replaces only the input string; its attributes stay as they are.
			this.m_input_value = m_DefaultBadComm;
		}

		public override string GetStringForStorage (out RuntimeValueAttributes value_data)
		{
			lock (SyncRoot)
			{
				value_data = m_input_value_data;
				return m_input_value;
			}
		}

		/// <summary>
		/// Restores the input side without notifying value-set handlers.
		/// </summary>
		public override void SetFromStorageString (string val, RuntimeValueAttributes value_data)
		{
			lock (SyncRoot)
			{
				m_input_value_data = value_data;
				m_input_value = val;
			}
		}

				
		public override string GetDefaultValueIfBadCommStringForStorage()
		{
			return m_DefaultBadComm;
		}
		
		public override void SetDefaultValueIfBadCommFromStorageString(string val)
		{
			m_DefaultBadComm = val;
		}
		
		public override object GetDefaultValueIfBadComm()
		{
			return m_DefaultBadComm;
		}
		
		public override void SetDefaultValueIfBadComm(object val)
		{
			try
			{
				// A non-string argument throws InvalidCastException, which is swallowed, keeping
				// the previous default; null is accepted and stored.
				m_DefaultBadComm = (string)val;
			}
			catch
			{
			}
		}
		
	}
}
