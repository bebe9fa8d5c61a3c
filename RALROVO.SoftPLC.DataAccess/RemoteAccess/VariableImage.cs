/*
 * Carries one variable's state between processes: GUID, value, type tag and value attributes with
 * time and quality. An image is built from an IVariable, whose runtime type picks the tag. It can
 * also be read from a binary stream, either blocking through BinaryReader or asynchronously from a
 * stream filled by a data communicator. Send writes the layout both readers expect: 16 GUID bytes,
 * 8 bytes of time ticks, 4 bytes of quality, 4 bytes of type, then a payload chosen by the type.
 */
using System;
using System.IO;

using RALROVO.EvaluationEngine.FBD.Variables;
using RALROVO.JalmeDor.SCADA.Runtime.Shared.Data;

using RALROVO.SoftPLCProxy.Engine;

using RALROVO.Core.Networking.Tcp.Server;
using System.Threading.Tasks;
using RALROVO.JalmeDor.SCADA.Runtime.Shared;

namespace RALROVO.SoftPLC.DataAccess.RemoteAccess
{
	/// <summary>
	/// Summary description for VariableImage.
	/// </summary>
	[Serializable]
	public class VariableImage
	{
		#region Fields

		/// <summary>
		/// Value's CLR type must match m_type (bool, double, Int64, string, DateTime, TPGValue or
		/// ByteArrayValue), since Send casts it according to the tag.
		/// </summary>
		private Guid m_guid;
		private object m_value;
		private VariableType m_type;
		private ValueAttributes m_value_attrs;

		#endregion Fields
		#region Properties

		public Guid GUID
		{
			get
			{
				return m_guid;
			}
		}	// GUID

		public object Value
		{
			get
			{
				return m_value;
			}
			set
			{
				m_value = value;
			}
		}	// Value
		
		public ValueAttributes ValueAttrs
		{
			get
			{
				return m_value_attrs;
			}
			set
			{
				m_value_attrs = value;
			}
		}	// ValueAttr

		public VariableType VariableType
		{
			get
			{
				return m_type;
			}
			set
			{
				m_type = value;
			}
		}	// Type

		#endregion Properties
		#region Constructors
		/// <summary>
		/// Blank image that the readers create before filling each field.
		/// </summary>
		public VariableImage()
			:this(
			     Guid.Empty, 
			     null, 
			     VariableType.VT_None, 
			     ValueAttributes.NowAndGood)
		{
		}

		public VariableImage(
			Guid guid, 
		    object val,
			VariableType type, 
		    ValueAttributes val_attrs)
		{
			m_guid = guid;
			m_value = val;
			m_type = type;
			m_value_attrs = val_attrs;
		}	// VariableImage()

		/// <summary>
		/// Compares exact runtime types, so a subclass of any listed type maps to VT_None.
		/// AlarmStateVariable travels as VT_Int64, so a reader sees it as a plain Int64.
		/// </summary>
		public static VariableType GetVariableType(IVariable variable)
		{
			if (variable.GetType() == typeof(BoolVariable))
			{
				return VariableType.VT_Bool;
			}
			else if (variable.GetType() == typeof(DoubleVariable))
			{
				return VariableType.VT_Double;
			}
			else if (variable.GetType() == typeof(Int64Variable))
			{
				return VariableType.VT_Int64;
			}
			else if (variable.GetType() == typeof(StringVariable)) 
			{
				return VariableType.VT_String;
			}
			else if (variable.GetType() == typeof(DateTimeVariable)) 
			{
				return VariableType.VT_DateTime;
			}
			else  if (variable.GetType() == typeof(TPGVariable)) 
			{
				return VariableType.VT_TPG;
			}
			else if (variable.GetType() == typeof(ByteArrayVariable)) 
			{
				return VariableType.VT_ByteArray;
			}
			else if (variable.GetType() == typeof(AlarmStateVariable))
			{
				return VariableType.VT_Int64;
			}

			return VariableType.VT_None;
		}	// GetVariableType()

		/// <summary>
		/// Same exact-type mapping for communication variables; there is no alarm-state case here.
		/// </summary>
		public static VariableType GetVariableType(CommunicationVariable variable)
		{
			if (variable.GetType() == typeof(BoolCommunicationVariable))
			{
				return VariableType.VT_Bool;
			}
			else if (variable.GetType() == typeof(DoubleCommunicationVariable))
			{
				return VariableType.VT_Double;
			}
			else if (variable.GetType() == typeof(Int64CommunicationVariable))
			{
				return VariableType.VT_Int64;
			}
			else if (variable.GetType() == typeof(StringCommunicationVariable)) 
			{
				return VariableType.VT_String;
			}
			else if (variable.GetType() == typeof(DateTimeCommunicationVariable)) 
			{
				return VariableType.VT_DateTime;
			}
			else  if (variable.GetType() == typeof(TPGCommunicationVariable)) 
			{
				return VariableType.VT_TPG;
			}
			else if (variable.GetType() == typeof(ByteArrayCommunicationVariable)) 
			{
				return VariableType.VT_ByteArray;
			}

			return VariableType.VT_None;
		}	// GetVariableType()

		/// <summary>
		/// Throws ArgumentException when the variable's type is unmapped or its current value is
		/// null, so every image built here has a sendable tag and value.
		/// </summary>
		public VariableImage(IVariable variable)
		{
			m_guid = variable.GUID;
			m_value = variable.GetValue(out m_value_attrs);
			m_type = GetVariableType(variable);
			if (m_type == VariableType.VT_None || m_value == null)
			{
				throw new ArgumentException("Cannot create variable image");
			}
		}	// VariableImage()

		#endregion Constructors

		#region Serialization

		/// <summary>
		/// Must read the fields in the order Send writes them. The type read decides how the
		/// payload is decoded, and an unknown tag throws after the header has been consumed.
		/// </summary>
		public void Read(BinaryReader reader, bool versionedTpg)
		{
			m_guid = new Guid(reader.ReadBytes(16));
			m_value_attrs.RuntimeAttributes.Time = new DateTime(reader.ReadInt64());
			m_value_attrs.RuntimeAttributes.Quality = (ValueQuality)reader.ReadInt32();

			m_type = (VariableType)reader.ReadInt32();
			switch (m_type)
			{
				case VariableType.VT_Double: 		m_value = reader.ReadDouble(); break;
				case VariableType.VT_Bool: 			m_value = reader.ReadBoolean(); break;
				case VariableType.VT_Int64: 		m_value = reader.ReadInt64(); break;
				case VariableType.VT_String: 		m_value = reader.ReadString(); break;
				// Only ticks travel, so the DateTime read here has Kind Unspecified whatever Kind
				// it had on the sender.
				case VariableType.VT_DateTime: 		m_value = new DateTime(reader.ReadInt64());	break;
				case VariableType.VT_TPG: 			m_value = TPGValue.Read(reader, versionedTpg);	break;
				case VariableType.VT_ByteArray: 	m_value = ByteArrayValue.Read(reader); break;

				default: 	// not defined
					throw new ArgumentException("Not existing variable type", m_type.ToString());
			}
		}

		/// <summary>
		/// BinaryWriter writes numbers little-endian, which matches the explicit little-endian
		/// reads in ReadNonBlock.
		/// </summary>
		public void Send(BinaryWriter writer, bool versionedTpg)
		{
			writer.Write(m_guid.ToByteArray());
			writer.Write(m_value_attrs.RuntimeAttributes.Time.Ticks);
			writer.Write((int)m_value_attrs.RuntimeAttributes.Quality);
			writer.Write((int)m_type);

			switch (m_type)
			{
				case VariableType.VT_Bool: 		writer.Write((bool)m_value); break;
				case VariableType.VT_Double:	writer.Write((double)m_value); break;
				case VariableType.VT_Int64: 	writer.Write((Int64)m_value); break;
				case VariableType.VT_String: 	writer.Write((string)m_value); break;
				case VariableType.VT_DateTime: 	writer.Write(((DateTime)m_value).Ticks); break;
				case VariableType.VT_TPG: 		((TPGValue)m_value).Write(writer, versionedTpg); break;
				case VariableType.VT_ByteArray: ((ByteArrayValue)m_value).Write(writer); break;

				default: 	// not defined
					throw new ArgumentException("Not existing variable type", m_type.ToString());

			}
		}	// Send()

		/// <summary>
		/// Asynchronous twin of Read. It asks Helpers.EnsureByteCount for the 32 header bytes
		/// (16+8+4+4) before reading them, then for the size of each fixed payload. Strings, TPG
		/// values and byte arrays are read by helpers that handle their own lengths.
		/// </summary>
		internal static async Task<VariableImage> ReadNonBlock(IDataCommunicator dataCommunicator, MemoryStreamWithDifferentReadAndWritePosition stream, bool versionedTpg)
		{
			await Helpers.EnsureByteCount(dataCommunicator, stream, 32);

			VariableImage image = new VariableImage();

			image.m_guid = new Guid(Core.Platforms.GenericBitConverter.ReadBytes(stream, 16));
			image.m_value_attrs.RuntimeAttributes.Time = new DateTime(Core.Platforms.GenericBitConverter.ReadInt64(Core.Platforms.Endianness.LittleEndian, stream));
			image.m_value_attrs.RuntimeAttributes.Quality = (ValueQuality)Core.Platforms.GenericBitConverter.ReadInt32(Core.Platforms.Endianness.LittleEndian, stream);

			image.m_type = (VariableType)Core.Platforms.GenericBitConverter.ReadInt32(Core.Platforms.Endianness.LittleEndian, stream);
			switch (image.m_type)
			{
				case VariableType.VT_Double: 	
					await Helpers.EnsureByteCount(dataCommunicator, stream, 8);
					image.m_value = Core.Platforms.GenericBitConverter.ReadFloat64(Core.Platforms.Endianness.LittleEndian, stream); break;
				case VariableType.VT_Bool: 		
					await Helpers.EnsureByteCount(dataCommunicator, stream, 1);
					// One byte is read, and any non-zero value counts as true; BinaryWriter writes
					// a bool as a single byte.
					image.m_value = Core.Platforms.GenericBitConverter.ReadUInt8(Core.Platforms.Endianness.LittleEndian, stream) > 0; break;
				case VariableType.VT_Int64: 	
					await Helpers.EnsureByteCount(dataCommunicator, stream, 8);
					image.m_value = Core.Platforms.GenericBitConverter.ReadInt64(Core.Platforms.Endianness.LittleEndian, stream); break;
				case VariableType.VT_String: 	
					image.m_value = await Helpers.ReadStringFromStream(dataCommunicator, stream); break;
				case VariableType.VT_DateTime: 	
					await Helpers.EnsureByteCount(dataCommunicator, stream, 8);
					image.m_value = new DateTime(Core.Platforms.GenericBitConverter.ReadInt64(Core.Platforms.Endianness.LittleEndian, stream)); break;
				case VariableType.VT_TPG: 		
					image.m_value = await TPGValue.ReadNonBlock(dataCommunicator, stream, versionedTpg); break;
				case VariableType.VT_ByteArray: 
					image.m_value = await ByteArrayValue.ReadNonBlock(dataCommunicator, stream); break;

				default: 	// not defined
					throw new ArgumentException("Not existing variable type", image.m_type.ToString());
			}

			return image;
		}

		#endregion Serialization
	}
}
