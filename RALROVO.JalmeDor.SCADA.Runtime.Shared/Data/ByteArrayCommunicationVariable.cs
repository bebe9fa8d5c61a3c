/*
 * Stores a byte array tagged with a Guid as a communication variable with separate input and
 * output values. ByteArrayValue carries that pair and serializes it either to XML, with the data
 * in Base64, or to a binary stream as Guid bytes, an Int32 length and the data. The variable is
 * read through GetValue or GetByteArrayValue and set publicly only through SetByteArrayValue;
 * every other typed getter and setter and every storage or default accessor throws
 * ApplicationException. As with other communication variables, a Bad-quality input is replaced by
 * the bad-communication default when that option is on.
 */
using System;
using System.Xml;
using System.IO;

namespace RALROVO.JalmeDor.SCADA.Runtime.Shared.Data
{
	/// <summary>
	/// Assigning this struct copies the Guid and the array reference, not the bytes, so copies
	/// share one DataArray.
	/// </summary>
	public struct ByteArrayValue
	{
		public Guid ArrayIdentification;

		public byte[]  DataArray;

		public static ByteArrayValue Empty
		{
			get
			{
				// Default struct with a null DataArray.
				return new ByteArrayValue();
			}
		}

		public ByteArrayValue( Guid id, byte[] byte_array )
		{
			ArrayIdentification = id;
			DataArray = byte_array;		
		}

		public static ByteArrayValue LoadFromXML( XmlNode node )
		{
			ByteArrayValue val = new ByteArrayValue();

			// Child elements other than ID and Data are ignored; a missing Data element leaves
			// DataArray null, matching SaveToXML, which omits Data when the array is null.
			foreach( XmlNode el in node )
			{
				if( el.Name == "ID" )
				{	
					val.ArrayIdentification = new Guid( el.InnerText );
				}

				if( el.Name == "Data" )
				{	
					val.DataArray = Convert.FromBase64String( el.InnerText );
				}
			}

			return val;
		}

		public void SaveToXML( XmlWriter writer )
		{
			writer.WriteElementString( "ID",   ArrayIdentification.ToString() );	

			if( DataArray != null )
			{
				writer.WriteElementString( "Data", Convert.ToBase64String( DataArray, 0, DataArray.Length ) );
			}
		}

		public static ByteArrayValue Read( BinaryReader reader )
		{
			ByteArrayValue barr = new ByteArrayValue();
			
			Guid g = Guid.Empty;
			// Guid byte length (16) taken from ToByteArray, matching what Write emits first.
			int gs = g.ToByteArray().Length;

			barr.ArrayIdentification = new Guid( reader.ReadBytes( gs ) );
			int arr_len = reader.ReadInt32();
			// A zero length yields an empty array, so a null DataArray written by Write reads back
			// as empty, not null.
			barr.DataArray = reader.ReadBytes( arr_len );
            
            return barr;
		}

		public void Write( BinaryWriter writer )
		{
			writer.Write( ArrayIdentification.ToByteArray() );

			if( DataArray !=null )
			{
				writer.Write( DataArray.Length );
				writer.Write( DataArray );
			}
			else
			{
				// A null array is written as length 0 with no data bytes.
				writer.Write( 0 );
			}
		}
	}


	public class ByteArrayCommunicationVariable : CommunicationVariable
	{
		// values
		ByteArrayValue m_input_value;
		ByteArrayValue m_output_value;

		// default values
		ByteArrayValue m_DefaultBadComm;

		public ByteArrayCommunicationVariable( string name, string unit, ValueAccess value_access, ByteArrayValue init_value, Guid guid ) : base( name, unit, value_access, guid )
		{
            m_input_value  = init_value;
			m_output_value = init_value;

			// The initial value also becomes the bad-communication default, and nothing in this
			// class changes it afterwards, since SetDefaultValueIfBadComm throws.
			m_DefaultBadComm = init_value;
		}

		public override Type UnderlyingType
		{
			get { return typeof( ByteArrayValue ); }
		}

		public override object GetValue( ValueSelection type, out RuntimeValueAttributes value_data, ValueTransformation transformation )
		{
			// Boxes the ByteArrayValue; the transformation is passed on but never applied to byte
			// arrays.
			return GetByteArrayValue( type, out value_data, transformation );
		}

		public ByteArrayValue GetByteArrayValue( ValueSelection type, out RuntimeValueAttributes value_data, ValueTransformation transformation )
		{
			ByteArrayValue val;

			// Value and attributes are read under SyncRoot as a pair; any selection other than
			// Input returns the output pair.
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

			return val;
		}

        
		public override double GetDouble( ValueSelection type, out RuntimeValueAttributes value_data, ValueTransformation transformation )
		{
			// Scalar getters and setters have no meaning for a byte array and always throw, so
			// callers must use GetValue, GetByteArrayValue or SetByteArrayValue.
			throw new ApplicationException( "Byte array doesn't have a double value." );
		}
		
		public override bool GetBool( ValueSelection type, out RuntimeValueAttributes value_data, ValueTransformation transformation )
		{
			throw new ApplicationException( "Byte array doesn't have a bool value." );
		}

		public override long GetInt64( ValueSelection type, out RuntimeValueAttributes value_data, ValueTransformation transformation )
		{
			throw new ApplicationException( "Byte array doesn't have a long value." );
		}

		public override string GetString( ValueSelection type, out RuntimeValueAttributes value_data, ValueTransformation transformation )
		{
			throw new ApplicationException( "Byte array doesn't have a string value." );
		}

		public override void SetDoubleValue( ValueSelection type, double val, RuntimeValueAttributes value_data, ValueTransformation transformation )
		{	
			throw new ApplicationException( "not implemented for byte array" );
		}

		public override void SetValue( ValueSelection type, object val, RuntimeValueAttributes value_data, ValueTransformation transformation )
		{
			throw new ApplicationException( "not implemented for byte array" );
		}

		public override void SetBoolValue( ValueSelection type, bool val, RuntimeValueAttributes value_data, ValueTransformation transformation )
		{
			throw new ApplicationException( "not implemented for byte array" );
		}

		/// <summary>
		/// Like the bool variable, this raises the ValueSet event after storing, outside the lock.
		/// </summary>
		public void SetByteArrayValue( ValueSelection type, ByteArrayValue val, RuntimeValueAttributes value_data, ValueTransformation transformation )
		{
			lock( SyncRoot )
			{
				switch( type )
				{
					case ValueSelection.Input:

						// For inputs with Bad quality and the option on, the stored bytes become
						// the default while the received attributes, Bad flag included, are still
						// kept.
						if( m_UseDefaultValueIfBadComm && ( value_data.Quality & ValueQuality.Bad ) == ValueQuality.Bad )
						{
							val = m_DefaultBadComm;						
						}

						m_input_value_data = value_data;
						// The caller's array is stored by reference, so later changes to it show
						// through this variable.
						m_input_value = val;

						break;
						
					default:
						
                        m_output_value_data = value_data;
						m_output_value = val;

						break;
				}
			}

			CallValueSetEventHandlers( type );
		}

		protected override void SetDefaultBadCommValue()
		{
			// Resets only the input; the output pair is left as it was.
			m_input_value = m_DefaultBadComm;
		}

		public override void SetInt64Value( ValueSelection type, long val, RuntimeValueAttributes value_data, ValueTransformation transformation )
		{
			throw new ApplicationException( "not implemented for byte array" );
		}
       
		public override void SetStringValue( ValueSelection type, string val, RuntimeValueAttributes value_data, ValueTransformation transformation )
		{
			throw new ApplicationException( "not implemented for byte array" );
		}
		public override string GetStringForStorage( out RuntimeValueAttributes value_data )
		{
			throw new ApplicationException("not implemented for byte array");
		}

		public override void SetFromStorageString( string val, RuntimeValueAttributes value_data )
		{
			throw new ApplicationException("not implemented for byte array");
		}

		public override string GetDefaultValueIfBadCommStringForStorage()
		{
			throw new ApplicationException( "not implemented for byte array" );
		}

		public override void SetDefaultValueIfBadCommFromStorageString( string val )
		{
			throw new ApplicationException( "not implemented for byte array" );
		}

		public override object GetDefaultValueIfBadComm()
		{
			throw new ApplicationException( "not implemented for byte array" );
		}

		public override void SetDefaultValueIfBadComm( object val )
		{
			throw new ApplicationException( "not implemented for byte array" );
		}

	}
}
