/*
 * Holds a 64-bit alarm state word for a function-block variable, using a two-stage value guarded
 * by m_value_access_lock. Setters and CopyFrom write only the pending m_temp_value and its
 * attributes, CommitValue copies it into m_value, and all getters, CopyTo and CompareTo read
 * m_value. SetInt64Value and the setters built on it replace only the low byte of the committed
 * word. ForceValue takes the higher bits from the caller, and ForceValueImage takes the whole
 * word. CopyFrom also records a cycle start value, and XChangedDuringEvaluationAndNewValue
 * compares the committed value against it.
 */
using System;
using System.Linq;
using System.Xml;

using RALROVO.JalmeDor.SCADA.Runtime.Shared.Data;



using System.Globalization;


namespace RALROVO.EvaluationEngine.FBD.Variables
{
	public class AlarmStateVariable : IVariable
	{
		// Constants
		public const Int64 REQ_TO_ACK_BIT_MASK = 0x00000001;
		public const Int64 REQ_TO_RES_BIT_MASK = 0x00000002;
		/// <summary>
		/// Bits 0 to 7 hold request bits that SetInt64Value accepts; bits 8 and up hold alarm
		/// flags, which SetInt64Value keeps from the committed value.
		/// </summary>
		public const Int64 ALARM_ACTIVE_BIT_MASK = 0x00000100;
		public const Int64 ALARM_ACK_BIT_MASK = 0x00000200;
		public const Int64 ALARM_MEM_BIT_MASK = 0x00000400;



		/// <summary>
		/// Pending value written by the setters; it becomes visible only after CommitValue.
		/// </summary>
		private Int64 m_temp_value;
		private Int64 m_value;
		/// <summary>
		/// Value loaded by CopyFrom, used as the baseline for XChangedDuringEvaluationAndNewValue.
		/// </summary>
		private Int64 m_CycleInitValue;



		public AlarmStateVariable( string variable_name, Guid guid, Object init_value, FunctionNode parent_node ) :
		base( parent_node, variable_name, "", guid )
		{
			try
			{
				// Any conversion failure, such as init_value "abc", falls to the catch and starts
				// the word at 0.
				m_value = (Int64) Convert.ToInt64( init_value, CultureInfo.InvariantCulture );
			}
			catch
			{
				m_value = (Int64) 0;
			}
			// Pending starts equal to committed, so a CommitValue before any setter call keeps the
			// initial value.
			m_temp_value = m_value;
		}



		public override Type UnderlyingType
		{
			get
			{
				// Reports AlarmState as the type even though the storage is Int64.
				return typeof( AlarmState );
			}
		}

		public override bool GetBoolValue()
		{
			lock( m_value_access_lock )
			{
				return ( m_value != 0 );
			}
		}

		public override bool GetBoolValue( out ValueAttributes value_attribs )
		{
			lock( m_value_access_lock )
			{
				value_attribs = m_value_attributes;
				return ( m_value != 0 );
			}
		}

		public override double GetDoubleValue()
		{
			lock( m_value_access_lock )
			{
				return (double) m_value;
			}
		}

		public override double GetDoubleValue( out ValueAttributes value_attribs )
		{
			lock( m_value_access_lock )
			{
				value_attribs = m_value_attributes;
				return (double) m_value;
			}
		}


		public override long GetInt64Value()
		{
			lock( m_value_access_lock )
			{
				return m_value;
			}
		}

		public override long GetInt64Value( out ValueAttributes value_attribs )
		{
			lock( m_value_access_lock )
			{
				value_attribs = m_value_attributes;
				return m_value;
			}
		}

		public override String GetStringValue( string formatting_string )
		{
			lock( m_value_access_lock )
			{
				if( formatting_string == null || formatting_string == "" )
				{
					// Without a format string, XmlConvert gives culture-independent integer text.
					return ( XmlConvert.ToString( m_value ) );
				}

				return ( m_value.ToString( formatting_string, CultureInfo.InvariantCulture ) );
			}
		}

		public override String GetStringValue( string formatting_string, out ValueAttributes value_attribs )
		{
			lock( m_value_access_lock )
			{
				value_attribs = m_value_attributes;
				if( formatting_string == null || formatting_string == "" )
				{
					return ( XmlConvert.ToString( m_value ) );
				}

				return ( m_value.ToString( formatting_string, CultureInfo.InvariantCulture ) );
			}
		}

		public override void CopyTo( IVariable destination )
		{
			lock( m_value_access_lock )
			{
				// The destination's own setter decides what is kept; another AlarmStateVariable
				// would keep only the low byte.
				destination.SetInt64Value( m_value, m_value_attributes );
			}
		}

		public override void CopyTo( CommunicationVariable destination, ValueSelection selection_type )
		{
			lock( m_value_access_lock )
			{
				destination.SetInt64Value( selection_type, m_value, m_value_attributes.RuntimeAttributes, ValueTransformation.None );
			}
		}

		public override void CopyFrom( CommunicationVariable source )
		{
			lock( m_value_access_lock )
			{
				// Grab the "output" values from the source communication variable and set them as the "current" values for this variable
				m_temp_value = source.GetInt64( ValueSelection.Input, out m_temp_value_attributes.RuntimeAttributes, ValueTransformation.None );

				// m_value is not touched here, so the loaded value shows only after CommitValue.
				m_CycleInitValue = m_temp_value;
			}
		}

        public override bool XChangedDuringEvaluationAndNewValue()
        {
            lock( m_value_access_lock )
            {
                // Example: cycle start 0x100, then 0x101 is committed, so the first call returns
                // true and moves the baseline to 0x101; a second call with no new commit returns
                // false.
                bool changed = ( m_value != m_CycleInitValue );
                if( changed )
                    m_CycleInitValue = m_value;
                return( changed );
            }
        }




        public override VariableComparison CompareTo( CommunicationVariable comm_variable, ValueSelection selection )
		{
			RuntimeValueAttributes other_runtime_attribs;
			// The other value is read before the lock is taken, so only the comparison runs under
			// it.
			Int64 other_value = comm_variable.GetInt64( selection, out other_runtime_attribs, ValueTransformation.None );

			lock ( m_value_access_lock )
			{
				VariableComparison ret_val;

				if( m_value == other_value )
				{
					ret_val = VariableComparison.ValueEqual;
				}
				else if( m_value < other_value )
				{
					ret_val = VariableComparison.ValueLess;
				}
				else
				{
					ret_val = VariableComparison.ValueGreater;
				}

				// The update-time result is ORed in, so the return carries both a value flag and a
				// time flag.
				ret_val |= CompareUpdateTime( other_runtime_attribs.Time );

				return ret_val;
			}
		}


		public override void SetBoolValue( Boolean val, ValueAttributes value_attribs )
		{
			// true becomes 1, which sets only REQ_TO_ACK in the request byte.
			SetInt64Value( val ? (Int64) 1 : 0, value_attribs );
		}

		public override void SetDoubleValue( double val, ValueAttributes value_attribs )
		{
			// The cast truncates toward zero, for example 2.9 becomes 2, and then only the low
			// byte is used.
			SetInt64Value( (Int64) val, value_attribs );
		}

		/// <summary>
		/// Modify the values according to the FB-Alarm-State bit values
		/// </summary>
		public override void SetInt64Value( Int64 val, ValueAttributes value_attribs )
		{
			lock( m_value_access_lock )
			{
				m_temp_value_attributes = value_attribs;
				// Example: committed 0x701 and val 0x102 give (0x700) | 0x02 = 0x702. The mask is
				// a 32-bit unsigned literal widened to Int64, so only bits 8 to 31 of the
				// committed value survive.
				m_temp_value = ( (Int64) ( m_value & 0xFFFFFF00 ) | ( (Int64) ( val & 0xFF ) ) );
			}
		}

        public void ForceValue( Int64 val, ValueAttributes value_attribs )
        {
            lock( m_value_access_lock )
            {
                // Merge the current low byte with the low byte of val, keep the upper bits of val
                Int64 merged_msb_and_val_msb = ( m_value & 0xFF ) ^ ( val & 0xFF );
                // Example: committed low byte 0x03 and val 0x501 give 0x03 ^ 0x01 = 0x02, so the
                // result is 0x502; a request bit set in both inputs ends up cleared.
                m_temp_value = ( ( val & ~( (Int64) 0xFF ) ) | merged_msb_and_val_msb );
  				m_temp_value_attributes = value_attribs;
            }
        }


        public void ForceValueImage( Int64 val, ValueAttributes value_attribs )
        {
            lock( m_value_access_lock )
            {
                // Takes the whole word as given, with no masking or merging.
                m_temp_value = val;
                m_temp_value_attributes = value_attribs;
            }
        }


        /// <summary>
        /// Setting the string value is much the same as the int64 one...apart from that a non-int64 sequence will set the request bits to zero
        /// </summary>
 		public override void SetStringValue( string val, ValueAttributes value_attribs )
		{
			try
			{
				// The parsed number goes through SetInt64Value, so "258" (0x102) gives request
				// bits 0x02.
				SetInt64Value( Convert.ToInt64( val ) , value_attribs );
			}
			catch
			{
				// The failure path clears the pending request bits, keeps the committed upper bits,
				// and leaves the pending attributes unchanged.
				lock( m_value_access_lock )
				{
					m_temp_value = (Int64) ( m_value & 0xFFFFFF00 );
				}
			}
		}

		public override Object GetValue()
		{
			lock( m_value_access_lock )
			{
				return m_value;
			}
		}

		public override Object GetValue( out ValueAttributes value_attribs )
		{
			lock( m_value_access_lock )
			{
				value_attribs = m_value_attributes;
				return m_value;
			}
		}


		public override void SetValue( Object val, ValueAttributes value_attribs )
		{
			try
			{
				// Convert.ToInt64 turns null into 0, which clears the pending request bits but
				// still takes the new attributes.
				SetInt64Value( Convert.ToInt64( val ), value_attribs );
			}
			catch
			{
				lock( m_value_access_lock )
				{
					// Same failure rule as SetStringValue: request bits are cleared and the
					// pending attributes are kept.
					m_temp_value = (Int64) ( m_value & 0xFFFFFF00 );
				}
			}
		}

		public override void CommitValue( bool set_value_written, bool replace_bad_comm_quality )
		{
			lock ( m_value_access_lock )
			{
				// The quality step runs under the same lock, before the value copy.
				TryToReplaceQuality( replace_bad_comm_quality );
				// Pending is not reset, so a second commit with no setter call in between applies
				// the same value again.
				m_value = m_temp_value;
				ValueWritten( set_value_written );
			}
		}

		public override string GetStringForStorage()
		{
			lock ( m_value_access_lock )
			{
				return XmlConvert.ToString( m_value );
			}
		}

		public override void SetFromStorageString( string val )
		{
			lock ( m_value_access_lock )
			{
				// Writes m_value directly, skipping masking and leaving m_temp_value as it was; a
				// later CommitValue with no setter call in between replaces the restored value
				// with that pending value.
				m_value = XmlConvert.ToInt64( val );
			}
		}
	}

}
