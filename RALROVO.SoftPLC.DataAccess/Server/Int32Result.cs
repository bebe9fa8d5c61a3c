/*
 * Wraps a 32-bit integer reply, 0 by default. Send writes the Res_Int32 tag and then the value.
 * Read and ReadNonBlock parse only the value, because the tag has already been read when this
 * class is chosen.
 */
using System;
using System.IO;
using RALROVO.EvaluationEngine.FBD.Platforms;
using RALROVO.SoftPLC.DataAccess.RemoteAccess;
using RALROVO.Core.Networking.Tcp.Server;
using RALROVO.SoftPLCProxy.Engine;
using System.Threading.Tasks;
using RALROVO.Core.Platforms;
using RALROVO.JalmeDor.SCADA.Runtime.Shared;

namespace RALROVO.SoftPLC.DataAccess.Server
{
    [Serializable()]
    public class Int32Result : IMessageObject
    {
        #region IMessageObject Members

        public MessageType MessageType
        {
            get { return MessageType.Res_Int32; }
        }

        public IMessageObject LastReceivedMessage
        {
            // No state is carried over from a previous message.
            set { }
        }

        public void Read(BinaryReader reader)
        {
            m_value = reader.ReadInt32();
        }

        public async Task ReadNonBlock(IDataCommunicator dataCommunicator, MemoryStreamWithDifferentReadAndWritePosition stream)
        {
            // Four bytes must be buffered before the little-endian Int32 is parsed.
            await Helpers.EnsureByteCount(dataCommunicator, stream, 4);
            m_value = GenericBitConverter.ReadInt32(Endianness.LittleEndian, stream);
        }

        public void Send(BinaryWriter writer, IPlatform platform, ref ActionAfterSend action_after_send)
        {
            writer.Write((int)MessageType.Res_Int32);
            writer.Write(m_value);
        }

        #endregion
        private Int32 m_value;

        /// <summary>
        /// Value
        /// </summary>
        public Int32 Value
        {
            get { return m_value; }
            set { m_value = value; }
        }
        /// <summary>
        /// Int32Result
        /// </summary>
        public Int32Result()
            : this(0)
        {
        }
        /// <summary>
        /// Int32Result
        /// </summary>
        public Int32Result(Int32 val)
        {
            m_value = val;
        }
    }
}
