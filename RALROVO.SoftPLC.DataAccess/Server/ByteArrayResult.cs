/*
 * Transfers an optional byte array. Send writes the type tag and a presence flag, and for a
 * non-null array also its Int32 length and the raw bytes. Read and ReadNonBlock parse the flag,
 * the length and the bytes back, so null and an empty array stay distinct on the wire.
 */
using System;
using System.IO;
using RALROVO.EvaluationEngine.FBD.Platforms;
using RALROVO.SoftPLC.DataAccess.RemoteAccess;
using RALROVO.SoftPLCProxy.Engine;
using System.Threading.Tasks;
using RALROVO.Core.Networking.Tcp.Server;
using RALROVO.JalmeDor.SCADA.Runtime.Shared;
using static RALROVO.Core.Platforms.GenericBitConverter;
using RALROVO.Core.Platforms;

namespace RALROVO.SoftPLC.DataAccess.Server
{
    [Serializable()]
    public class ByteArrayResult : IMessageObject
    {
        #region IMessageObject Members

        public MessageType MessageType
        {
            get { return MessageType.Res_ByteArray; }
        }

        public IMessageObject LastReceivedMessage
        {
            set { }
        }

        public void Read(BinaryReader reader)
        {
            // A false flag means null and is followed by no length.
            if (reader.ReadBoolean())
            {
                Int32 len = reader.ReadInt32();
                // A negative length is rejected before anything is allocated or read.
                if (len < 0)
                {
                    throw new InvalidDataException();
                }
                // Reading in bounded chunks makes memory grow with the bytes actually received
                // rather than with the declared length.
                m_value = ReadBytesInChunks(reader, len);
            }
            else
            {
                m_value = null;
            }
        }

        private static byte[] ReadBytesInChunks(BinaryReader reader, Int32 count)
        {
            using (var buffer = new MemoryStream())
            {
                var remaining = count;
                while (remaining > 0)
                {
                    // Each call asks for at most 81920 bytes. For a length of 200000 the calls
                    // request 81920, 81920 and 36160.
                    var chunk = reader.ReadBytes(Math.Min(remaining, 81920));
                    // ReadBytes returns an empty array at end of stream. The loop then stops and
                    // the result is shorter than the declared length, with no exception.
                    if (chunk.Length == 0)
                    {
                        break;
                    }
                    buffer.Write(chunk, 0, chunk.Length);
                    remaining -= chunk.Length;
                }
                // A length of 0 skips the loop and yields an empty array, not null.
                return buffer.ToArray();
            }
        }

        public async Task ReadNonBlock(IDataCommunicator dataCommunicator, MemoryStreamWithDifferentReadAndWritePosition stream)
        {
            await Helpers.EnsureByteCount(dataCommunicator, stream, 1);
            if (ReadBool(Endianness.LittleEndian, stream))
            {
                await Helpers.EnsureByteCount(dataCommunicator, stream, 4);
                Int32 len = ReadInt32(Endianness.LittleEndian, stream);
                if (len < 0)
                {
                    throw new InvalidDataException();
                }
                // All len bytes must be buffered before ReadBytes is called on the stream.
                await Helpers.EnsureByteCount(dataCommunicator, stream, len);
                m_value = ReadBytes(stream, len);
            }
            else
            {
                m_value = null;
            }
        }

        public void Send(BinaryWriter writer, IPlatform platform, ref ActionAfterSend action_after_send)
        {
            writer.Write((int)MessageType.Res_ByteArray);
            writer.Write(!(m_value == null));
            if (!(m_value == null))
            {
                writer.Write(m_value.Length);
                // Write(byte[]) adds no length prefix, which is why the length is written just
                // before it.
                writer.Write(m_value);
            }
        }
        #endregion
        private byte[] m_value;

        /// <summary>
        /// Value
        /// </summary>
        public byte[] Value
        {
            get { return m_value; }
            set { m_value = value; }
        }
        /// <summary>
        /// ByteArrayResult
        /// </summary>
        public ByteArrayResult()
            : this(null)
        {
        }
        /// <summary>
        /// ByteArrayResult
        /// </summary>
        public ByteArrayResult(byte[] val)
        {
            m_value = val;
        }
    }
}
