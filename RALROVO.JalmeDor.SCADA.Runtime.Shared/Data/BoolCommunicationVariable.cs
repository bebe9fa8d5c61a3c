/*
 * Holds a boolean communication variable with separate input and output values, each paired with
 * its own RuntimeValueAttributes and read or written under SyncRoot. Every typed getter goes
 * through GetBool and every typed setter ends in SetBoolValue, so the numeric and string forms are
 * only conversions of one bool. When m_UseDefaultValueIfBadComm is on, an input that arrives with
 * Bad quality is stored as DefaultBadComm instead. Storage strings cover only the input value and
 * that default.
 */
using System;
using System.Xml;
using System.Globalization;

namespace RALROVO.JalmeDor.SCADA.Runtime.Shared.Data
{
	public class BoolCommunicationVariable : CommunicationVariable
	{
		// values
		private bool		m_input_value;
		private bool		m_output_value;
		
		// def values
		private bool		m_DefaultBadComm;
		
		/// <summary>
		/// Substituted for the input when a Bad-quality input arrives and bad-communication
		/// defaults are enabled; false until set.
		/// </summary>
		public bool DefaultBadComm 
		{ 
			get 
			{
				return m_DefaultBadComm;
			}
			set 
			{
				m_DefaultBadComm = value;
			}
		}

		public BoolCommunicationVariable( string name, string unit, ValueAccess value_access, bool init_value, Guid guid ) : base( name, unit, value_access, guid )
		{
			m_input_value  = init_value;
			m_output_value = init_value;
			
			m_DefaultBadComm = false;
		}
		
		public override Type UnderlyingType
		{
			get { return typeof( System.Boolean ); }
		}

		public override object GetValue( ValueSelection type, out RuntimeValueAttributes value_data, ValueTransformation transformation )
		{
			return GetBool( type, out value_data, transformation );
		}

		public override double GetDouble( ValueSelection type, out RuntimeValueAttributes value_data, ValueTransformation transformation )
		{
			// True maps to 1.0 and false to 0.0, after GetBool has applied the transformation.
			return GetBool( type, out value_data, transformation ) ? 1 : ( ( double ) 0 );
		}
		
		public override bool GetBool( ValueSelection type, out RuntimeValueAttributes value_data, ValueTransformation transformation )
		{
			bool val;
			
			// Value and attributes are read under one lock so they stay a matching pair; any
			// selection other than Input reads the output pair.
			lock( SyncRoot )
			{
				switch( type )
				{
					case ValueSelection.Input:
						value_data = m_input_value_data;
						val = m_input_value;
						break;
						
					default:
						value_data = m_output_value_data;
						val = m_output_value;
						break;
				}
			}
			
			// The transformation is applied on read to whatever is stored, including a
			// DefaultBadComm value that was stored without it.
			return NegateIfSetToBeNegated( val, transformation );
		}

		public override long GetInt64( ValueSelection type, out RuntimeValueAttributes value_data, ValueTransformation transformation )
		{
			return GetBool( type, out value_data, transformation ) ? 1 : 0;
		}

		public override string GetString( ValueSelection type, out RuntimeValueAttributes value_data, ValueTransformation transformation )
		{
			return GetBool( type, out value_data, transformation ).ToString( CultureInfo.InvariantCulture );
		}

		public override void SetDoubleValue( ValueSelection type, double val, RuntimeValueAttributes value_data, ValueTransformation transformation )
		{
			SetBoolValue( type, val != 0, value_data, transformation );
		}

		public override void SetValue( ValueSelection type, object val, RuntimeValueAttributes value_data, ValueTransformation transformation )
		{
			bool b_val; 
	
			try
			{
				// Null gives false, and the strings True or False are accepted in any case;
				// anything rejected, such as the string 1, falls into the catch and also becomes
				// false.
				b_val = Convert.ToBoolean( val, CultureInfo.InvariantCulture );
			}
			catch
			{
				b_val = false;
			}
			
			SetBoolValue( type, b_val, value_data, transformation );
		}

		public override void SetBoolValue( ValueSelection type, bool val, RuntimeValueAttributes value_data, ValueTransformation transformation )
		{
			lock( SyncRoot )
			{
				switch( type )
				{
					case ValueSelection.Input:
						
						// Only inputs get the substitution; the attributes are still stored as
						// received, so readers can see the Bad flag.
						if( m_UseDefaultValueIfBadComm && ( value_data.Quality & ValueQuality.Bad ) == ValueQuality.Bad )
						{
							m_input_value = m_DefaultBadComm;						
						}
						else
						{	
							m_input_value = NegateIfSetToBeNegated( val, transformation );
						}
						m_input_value_data = value_data;
						break;
						
					default:
						m_output_value_data = value_data;
						m_output_value      = NegateIfSetToBeNegated( val, transformation );
						break;
				}
			}
			
			// Handlers are called after the lock is released, so they never run while SyncRoot is
			// held.
			CallValueSetEventHandlers( type );
		}

		protected override void SetDefaultBadCommValue()
		{		
			m_input_value = m_DefaultBadComm;
		}

		public override void SetInt64Value( ValueSelection type, long val, RuntimeValueAttributes value_data, ValueTransformation transformation )
		{
			SetBoolValue( type, val != 0, value_data, transformation );
		}

		public override void SetStringValue( ValueSelection type, string val, RuntimeValueAttributes value_data, ValueTransformation transformation )
		{
			SetValue( type, val, value_data, transformation );
		}

		public override string GetStringForStorage( out RuntimeValueAttributes value_data )
		{
			lock( SyncRoot )
			{
				value_data = m_input_value_data;
				return XmlConvert.ToString( m_input_value );
			}
		}

		public override void SetFromStorageString( string val, RuntimeValueAttributes value_data )
		{
			lock( SyncRoot )
			{
				m_input_value_data    = value_data;
				m_input_value         = XmlConvert.ToBoolean( val );
			}
		}

		public override string GetDefaultValueIfBadCommStringForStorage()
		{
			return XmlConvert.ToString( m_DefaultBadComm );
		}

		public override void SetDefaultValueIfBadCommFromStorageString( string val )
		{
			m_DefaultBadComm = XmlConvert.ToBoolean( val );
		}

		public override object GetDefaultValueIfBadComm()
		{
			return m_DefaultBadComm;
		}

		public override void SetDefaultValueIfBadComm( object val )
		{
			// A value that is not a boxed bool makes the cast throw, and the empty catch leaves
			// the previous default unchanged.
			try
			{
				m_DefaultBadComm = (bool) val;		
			}
			catch
			{
			}	
		}
	}
}
