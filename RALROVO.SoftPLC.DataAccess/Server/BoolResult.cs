/*
 * Wraps a single boolean reply, false by default. Send writes the Res_Boolean tag and then the
 * value. Read and ReadNonBlock parse only the value, because the tag has already been read when
 * this class is chosen.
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
    public class BoolResult : IMessageObject
    {
        #region IMessageObject Members

        public MessageType MessageType
        {
            get { return MessageType.Res_Boolean; }
        }

        public IMessageObject LastReceivedMessage
        {
            // No state is carried over from a previous message.
            set { }
        }

        public void Read(BinaryReader reader)
        {
            m_value = reader.ReadBoolean();
        }

        public async Task ReadNonBlock(IDataCommunicator dataCommunicator, MemoryStreamWithDifferentReadAndWritePosition stream)
        {
            // BinaryWriter writes a bool as one byte, so exactly one byte must be buffered before
            // it is parsed.
            await Helpers.EnsureByteCount(dataCommunicator, stream, 1);
            m_value = GenericBitConverter.ReadBool(Endianness.LittleEndian, stream);
        }

        public void Send(BinaryWriter writer, IPlatform platform, ref ActionAfterSend action_after_send)
        {
            writer.Write((int)MessageType.Res_Boolean);
            writer.Write(m_value);
        }

        #endregion
        private bool m_value;

        /// <summary>
        /// Value
        /// </summary>
        public bool Value
        {
            get { return m_value; }
            set { m_value = value; }
        }
        /// <summary>
        /// BoolResult
        /// </summary>
        public BoolResult()
            : this(false)
        {
        }
        /// <summary>
        /// BoolResult
        /// </summary>
        public BoolResult(bool val)
        {
            m_value = val;
        }
    }
}
