/*
 * Holds a double value for a function-block variable, using the same two stages as the other
 * variables, guarded by m_value_access_lock. Setters and CopyFrom write m_temp_value and its
 * attributes, CommitValue copies them into m_value, and all getters, CopyTo, CompareTo and the
 * storage methods read or write m_value. CopyFrom also records a cycle start value, and
 * XChangedDuringEvaluationAndNewValue compares the committed value against it. Failed conversions
 * leave NaN or 0.0 instead of throwing.
 */
using System;
using System.Linq;
using System.Xml;

using RALROVO.JalmeDor.SCADA.Runtime.Shared.Data;



using System.Globalization;


namespace RALROVO.EvaluationEngine.FBD.Variables
{
    public class DoubleVariable : IVariable
    {


        /// <summary>
        /// Pending value written by the setters; it becomes visible only after CommitValue.
        /// </summary>
        private double m_temp_value;
        private double m_value;
        /// <summary>
        /// Baseline recorded by CopyFrom for XChangedDuringEvaluationAndNewValue.
        /// </summary>
        private double m_CycleInitValue;


        public DoubleVariable( string variable_name, string unit, Guid guid, Object init_value, FunctionNode parent_node ) :
        base( parent_node, variable_name, unit, guid )
        {
            try
            {
                m_value = (double) Convert.ToDouble( init_value, CultureInfo.InvariantCulture );
            }
            catch
            {
                // An unconvertible init_value starts the variable at NaN.
                m_value = double.NaN;
            }
            m_temp_value = m_value;
        }

        /// <summary>
        /// The shorter constructors fill in Guid.Empty and, where no node is given, a null
        /// parent_node.
        /// </summary>
        public DoubleVariable( String variable_name, String unit, Object init_value, FunctionNode parent_node ) :
            this( variable_name, unit, Guid.Empty, init_value, parent_node )
        {
        }

        public DoubleVariable( String variable_name, String unit, Object init_value ) :
            this( variable_name, unit, Guid.Empty, init_value, null )
        {
        }

        public DoubleVariable( String variable_name, String unit, Guid guid, Object init_value ) :
            this( variable_name, unit, guid, init_value, null )
        {
        }

        public override Type UnderlyingType
        {
            get
            {
                return typeof( Double );
            }
        }

		public override bool GetBoolValue()
		{
			lock ( m_value_access_lock )
			{
				// Any nonzero value, including NaN, reads as true.
				return !( m_value == 0.0 );
			}
		}

		public override bool GetBoolValue( out ValueAttributes value_attribs )
		{
			lock ( m_value_access_lock )
			{
				value_attribs = m_value_attributes;
				return !( m_value == 0.0 );
			}
		}
       
		public override double GetDoubleValue()
		{
			lock ( m_value_access_lock )
			{
				return m_value;
			}
		}
       
		public override double GetDoubleValue( out ValueAttributes value_attribs )
		{
			lock ( m_value_access_lock )
			{
				value_attribs = m_value_attributes;
				return m_value;
			}
		}

		public override long GetInt64Value()
		{
			lock ( m_value_access_lock )
			{
				// The cast truncates toward zero, so 2.7 becomes 2 and -2.7 becomes -2.
				return (long) m_value;
			}
		}

		public override long GetInt64Value( out ValueAttributes value_attribs )
		{
			lock ( m_value_access_lock )
			{
				value_attribs = m_value_attributes;
				return (long) m_value;
			}
		}

		public override String GetStringValue( string formatting_string )
		{
			lock ( m_value_access_lock )
			{
				if( formatting_string == null || formatting_string == "" )
				{
					// Without a format string, XmlConvert gives culture-independent text that
					// SetFromStorageString can read back.
					return(XmlConvert.ToString( m_value ) );
				}

				return( m_value.ToString( formatting_string, CultureInfo.InvariantCulture) );
			}
		}

		public override String GetStringValue( string formatting_string, out ValueAttributes value_attribs )
		{
			lock ( m_value_access_lock )
			{
				value_attribs = m_value_attributes;
				if( formatting_string == null || formatting_string == "" )
				{
					return( XmlConvert.ToString( m_value ) );
				}

				return( m_value.ToString( formatting_string, CultureInfo.InvariantCulture) );
			}
		}

		public override void CopyTo( IVariable destination )
		{
			lock ( m_value_access_lock )
			{
				destination.SetDoubleValue( m_value, m_value_attributes );
			}
		}

		public override void CopyTo( CommunicationVariable destination, ValueSelection selection_type )
		{
			lock ( m_value_access_lock )
			{
				destination.SetDoubleValue( selection_type, m_value, m_value_attributes.RuntimeAttributes, ValueTransformation.None );
			}
		}

        public override void CopyFrom( CommunicationVariable source )
        {
            lock( m_value_access_lock )
            {
                // Grab the "output" values from the source communication variable and set them as the "current" values for this variable
                m_temp_value = source.GetDouble( ValueSelection.Input, out m_temp_value_attributes.RuntimeAttributes, ValueTransformation.None );

                // m_value changes only when CommitValue runs.
                m_CycleInitValue = m_temp_value;
            }
        }


        public override bool XChangedDuringEvaluationAndNewValue()
        {
            lock( m_value_access_lock )
            {
                // NaN never equals itself, so a NaN value reports a change on every call.
                bool changed = (m_value != m_CycleInitValue);
                if( changed )
                    m_CycleInitValue = m_value; // Sätt den nya preCycle-in värdet till det nyligen uppdaterade värdet
                return( changed );        
            }
        }




        public override VariableComparison CompareTo( CommunicationVariable comm_variable, ValueSelection selection )
        {
            RuntimeValueAttributes other_runtime_attribs;
            // The other value is read before the lock is taken.
            double other_value = comm_variable.GetDouble( selection, out other_runtime_attribs, ValueTransformation.None );


			lock ( m_value_access_lock )
			{
				VariableComparison ret_val;

				// If either value is NaN, both tests fail and the result is ValueGreater.
				if ( m_value == other_value )
				{
					ret_val = VariableComparison.ValueEqual;
				}
				else if ( m_value < other_value )
				{
					ret_val = VariableComparison.ValueLess;
				}
				else
				{
					ret_val = VariableComparison.ValueGreater;
				}

				// The update-time flag is ORed into the value flag.
				ret_val |= CompareUpdateTime( other_runtime_attribs.Time );

				return ret_val;
			}
		}

		public override void SetBoolValue( Boolean val, ValueAttributes value_data )
		{
			lock ( m_value_access_lock )
			{
				m_temp_value_attributes = value_data;
				// true is stored as 1.0 and false as 0.0.
				m_temp_value = ( val ) ? (1) : (0);
			}
		}

        public override void SetDoubleValue( double val, ValueAttributes value_data )
		{
			lock ( m_value_access_lock )
			{
				m_temp_value_attributes = value_data;
				m_temp_value = val;
			}
		}

		public override void SetInt64Value( Int64 val, ValueAttributes value_data )
		{
			lock ( m_value_access_lock )
			{
				m_temp_value_attributes = value_data;
				m_temp_value = val;
			}
		}

		public override void SetStringValue( string val, ValueAttributes value_data )
		{
			lock ( m_value_access_lock )
			{
				try
				{
					// The attributes are set before parsing, so a failed parse still replaces
					// them.
					m_temp_value_attributes = value_data;
					// XmlConvert uses the invariant form, so "1.5" parses, "INF" gives infinity,
					// and "1,5" fails and leaves 0.0.
					m_temp_value = XmlConvert.ToDouble( val );
				}
				catch
				{
					m_temp_value = 0.0;
				}
			}
		}

		public override Object GetValue()
		{
			lock ( m_value_access_lock )
			{
				return m_value;
			}
		}

		public override Object GetValue( out ValueAttributes value_data )
		{
			lock ( m_value_access_lock )
			{
				value_data = m_value_attributes;
				return m_value;
			}
		}


		public override void SetValue( Object val, ValueAttributes value_attribs )
		{
			lock ( m_value_access_lock )
			{
				try
				{
					m_temp_value_attributes = value_attribs;
					m_temp_value = Convert.ToDouble( val );
				}
				catch
				{
					m_temp_value = Double.NaN;
				}
			}
		}

		public override void CommitValue( bool set_value_written, bool replace_bad_comm_quality )
		{
			lock ( m_value_access_lock )
			{
				TryToReplaceQuality( replace_bad_comm_quality );
				// Pending is not reset, so a repeated commit applies the same value again.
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
				// Writes m_value directly and leaves m_temp_value unchanged, so a later
				// CommitValue with no setter call in between overwrites the restored value.
				m_value = XmlConvert.ToDouble( val );
			}
		}
    }
}
