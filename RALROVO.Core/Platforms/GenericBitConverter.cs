using System;
using System.Buffers.Binary;
using System.IO;

namespace RALROVO.Core.Platforms
{
	/// <summary>
	/// Takes values from a stream's read position and decodes them in the given byte order.
	/// The caller makes sure the bytes are there; a short stream throws EndOfStreamException.
	/// </summary>
	public static class GenericBitConverter
	{
		/// <summary>
		/// Reads exactly count bytes.
		/// </summary>
		public static byte[] ReadBytes(Stream stream, int count)
		{
			byte[] bytes = new byte[count];
			int done = 0;
			while (done < count)
			{
				int read = stream.Read(bytes, done, count - done);
				if (read == 0)
				{
					throw new EndOfStreamException();
				}
				done += read;
			}
			return bytes;
		}

		public static int ReadInt32(Endianness endianness, Stream stream)
		{
			byte[] bytes = ReadBytes(stream, sizeof(int));
			return endianness == Endianness.LittleEndian ? BinaryPrimitives.ReadInt32LittleEndian(bytes) : BinaryPrimitives.ReadInt32BigEndian(bytes);
		}

		public static long ReadInt64(Endianness endianness, Stream stream)
		{
			byte[] bytes = ReadBytes(stream, sizeof(long));
			return endianness == Endianness.LittleEndian ? BinaryPrimitives.ReadInt64LittleEndian(bytes) : BinaryPrimitives.ReadInt64BigEndian(bytes);
		}

		public static double ReadFloat64(Endianness endianness, Stream stream)
		{
			return BitConverter.Int64BitsToDouble(ReadInt64(endianness, stream));
		}

		/// <summary>
		/// One byte has no byte order; the argument keeps the calls alike.
		/// </summary>
		public static byte ReadUInt8(Endianness endianness, Stream stream)
		{
			return ReadBytes(stream, 1)[0];
		}

		/// <summary>
		/// Any non-zero byte is true, as BinaryReader.ReadBoolean reads it.
		/// </summary>
		public static bool ReadBool(Endianness endianness, Stream stream)
		{
			return ReadUInt8(endianness, stream) != 0;
		}
	}
}
