using System;
using System.Buffers.Binary;
using System.Text;
using System.Threading.Tasks;
using RALROVO.Core.Networking.Tcp.Server;
using RALROVO.Core.Platforms;
using RALROVO.JalmeDor.SCADA.Runtime.Shared.Data;
using RALROVO.SoftPLCProxy.Engine;

namespace RALROVO.JalmeDor.SCADA.Runtime.Shared
{
	/// <summary>
	/// Reading helpers of the asynchronous path: they pull bytes through the data communicator into
	/// the receive buffer until a value can be decoded. Values are little-endian, as BinaryWriter
	/// writes them.
	/// </summary>
	public static class Helpers
	{
		/// <summary>
		/// The longest wait for one read, as the client's default read timeout.
		/// </summary>
		private static readonly TimeSpan READ_TIMEOUT = TimeSpan.FromSeconds(60);

		/// <summary>
		/// Returns once the stream holds at least count unread bytes.
		/// </summary>
		public static async Task EnsureByteCount(IDataCommunicator dataCommunicator, MemoryStreamWithDifferentReadAndWritePosition stream, int count)
		{
			while (stream.UnreadCount < count)
			{
				await dataCommunicator.Read(stream, (int)(count - stream.UnreadCount), READ_TIMEOUT);
			}
		}

		/// <summary>
		/// Reads a string as BinaryWriter writes it: a 7-bit encoded length, then UTF-8 bytes.
		/// </summary>
		public static async Task<string> ReadStringFromStream(IDataCommunicator dataCommunicator, MemoryStreamWithDifferentReadAndWritePosition stream)
		{
			int length = 0;
			int shift = 0;
			byte b;
			do
			{
				await EnsureByteCount(dataCommunicator, stream, 1);
				b = GenericBitConverter.ReadUInt8(Endianness.LittleEndian, stream);
				length |= (b & 0x7F) << shift;
				shift += 7;
			}
			while ((b & 0x80) != 0);
			await EnsureByteCount(dataCommunicator, stream, length);
			return Encoding.UTF8.GetString(GenericBitConverter.ReadBytes(stream, length));
		}

		extension(TPGValue)
		{
			/// <summary>
			/// Asynchronous twin of TPGValue.Read.
			/// </summary>
			public static async Task<TPGValue> ReadNonBlock(IDataCommunicator dataCommunicator, MemoryStreamWithDifferentReadAndWritePosition stream, bool versionedTpg)
			{
				short tpg_version = 1;
				if (versionedTpg)
				{
					await EnsureByteCount(dataCommunicator, stream, 2);
					tpg_version = BinaryPrimitives.ReadInt16LittleEndian(GenericBitConverter.ReadBytes(stream, 2));
				}

				TPGItem inital_value = await ReadTPGItem(dataCommunicator, stream);

				await EnsureByteCount(dataCommunicator, stream, 4);
				TPGItem[] items = new TPGItem[GenericBitConverter.ReadInt32(Endianness.LittleEndian, stream)];
				for (int i = 0; i < items.Length; i++)
				{
					items[i] = await ReadTPGItem(dataCommunicator, stream);
				}

				TPGValue new_value = TPGValue.CreateWellDefined(items, inital_value);

				if (tpg_version > 1)
				{
					await EnsureByteCount(dataCommunicator, stream, 4);
					new_value.SpecialEvents = new TPGItem[GenericBitConverter.ReadInt32(Endianness.LittleEndian, stream)];
					for (int i = 0; i < new_value.SpecialEvents.Length; i++)
					{
						new_value.SpecialEvents[i] = await ReadTPGItem(dataCommunicator, stream);
					}
				}
				return new_value;
			}
		}

		extension(ByteArrayValue)
		{
			/// <summary>
			/// Asynchronous twin of ByteArrayValue.Read: 16 Guid bytes, an Int32 length, the data.
			/// </summary>
			public static async Task<ByteArrayValue> ReadNonBlock(IDataCommunicator dataCommunicator, MemoryStreamWithDifferentReadAndWritePosition stream)
			{
				await EnsureByteCount(dataCommunicator, stream, 20);
				ByteArrayValue barr = new ByteArrayValue();
				barr.ArrayIdentification = new Guid(GenericBitConverter.ReadBytes(stream, 16));
				int arr_len = GenericBitConverter.ReadInt32(Endianness.LittleEndian, stream);
				await EnsureByteCount(dataCommunicator, stream, arr_len);
				barr.DataArray = GenericBitConverter.ReadBytes(stream, arr_len);
				return barr;
			}
		}

		/// <summary>
		/// Asynchronous twin of TPGItem.Read: Start, End, Bool, Double, Int64, string flag, string, ID.
		/// </summary>
		private static async Task<TPGItem> ReadTPGItem(IDataCommunicator dataCommunicator, MemoryStreamWithDifferentReadAndWritePosition stream)
		{
			await EnsureByteCount(dataCommunicator, stream, 34);
			TPGItem item = new TPGItem();
			item.Start = new TimeSpan(GenericBitConverter.ReadInt64(Endianness.LittleEndian, stream));
			item.End = new TimeSpan(GenericBitConverter.ReadInt64(Endianness.LittleEndian, stream));
			item.BoolValue = GenericBitConverter.ReadBool(Endianness.LittleEndian, stream);
			item.DoubleValue = GenericBitConverter.ReadFloat64(Endianness.LittleEndian, stream);
			item.Int64Value = GenericBitConverter.ReadInt64(Endianness.LittleEndian, stream);
			if (GenericBitConverter.ReadBool(Endianness.LittleEndian, stream))
			{
				item.StringValue = await ReadStringFromStream(dataCommunicator, stream);
			}
			await EnsureByteCount(dataCommunicator, stream, 4);
			item.ID = GenericBitConverter.ReadInt32(Endianness.LittleEndian, stream);
			return item;
		}
	}
}
