/*
 * Wraps a Guid reply, Guid.Empty by default. The value travels as the 16 bytes of ToByteArray
 * after the Res_Guid tag, and both readers pass those bytes to the Guid constructor, so both ends
 * use the same byte order.
 */
using RALROVO.EvaluationEngine.FBD.Platforms;
using RALROVO.SoftPLC.DataAccess.RemoteAccess;
using System.IO;
using RALROVO.Core.Networking.Tcp.Server;
using RALROVO.SoftPLCProxy.Engine;
using System;
using System.Threading.Tasks;
using RALROVO.Core.Platforms;
using RALROVO.JalmeDor.SCADA.Runtime.Shared;

namespace RALROVO.SoftPLC.DataAccess.Server
{
    [Serializable()]
    public class GUIDResult : IMessageObject
    {
        #region IMessageObject Members

        public MessageType MessageType
        {
            get { return MessageType.Res_Guid; }
        }

        public IMessageObject LastReceivedMessage
        {
            set { }
        }

        public void Read(BinaryReader reader)
        {
            // At end of stream ReadBytes can return fewer than 16 bytes, and the Guid constructor
            // then throws ArgumentException.
            m_value = new Guid(reader.ReadBytes(16));
        }

        public async Task ReadNonBlock(IDataCommunicator dataCommunicator, MemoryStreamWithDifferentReadAndWritePosition stream)
        {
            // All 16 bytes must be buffered before the Guid is built.
            await Helpers.EnsureByteCount(dataCommunicator, stream, 16);
            m_value = new Guid(GenericBitConverter.ReadBytes(stream, 16));
        }

        public void Send(BinaryWriter writer, IPlatform platform, ref ActionAfterSend action_after_send)
        {
            writer.Write((int)MessageType.Res_Guid);
            writer.Write(m_value.ToByteArray());
        }

        #endregion
        private Guid m_value;

        /// <summary>
        /// Value
        /// </summary>
        public Guid Value
        {
            get { return m_value; }
            set { m_value = value; }
        }
        /// <summary>
        /// GUIDResult
        /// </summary>
        public GUIDResult()
            : this(Guid.Empty)
        {
        }
        /// <summary>
        /// GUIDResult
        /// </summary>
        public GUIDResult(Guid val)
        {
            m_value = val;
        }
    }
}
