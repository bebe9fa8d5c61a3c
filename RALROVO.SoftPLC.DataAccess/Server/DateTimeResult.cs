/*
 * Wraps a DateTime reply, MinValue by default. The value travels as its Ticks in one Int64 after
 * the Res_DateTime tag, and both readers rebuild it with new DateTime(ticks).
 */
using RALROVO.EvaluationEngine.FBD.Platforms;
using RALROVO.SoftPLC.DataAccess.RemoteAccess;
using System;
using System.IO;
using RALROVO.JalmeDor.SCADA.Runtime.Shared;
using RALROVO.Core.Networking.Tcp.Server;
using RALROVO.SoftPLCProxy.Engine;
using System.Threading.Tasks;
using RALROVO.Core.Platforms;

namespace RALROVO.SoftPLC.DataAccess.Server
{
    [Serializable()]
    public class DateTimeResult : IMessageObject
    {
        #region IMessageObject Members

        public MessageType MessageType
        {
            get { return MessageType.Res_DateTime; }
        }

        public IMessageObject LastReceivedMessage
        {
            set { }
        }

        public void Read(BinaryReader reader)
        {
            // Only ticks cross the wire, so the result's Kind is Unspecified. A tick count outside
            // DateTime's range throws ArgumentOutOfRangeException.
            m_value = new DateTime(reader.ReadInt64());
        }

        public async Task ReadNonBlock(IDataCommunicator dataCommunicator, MemoryStreamWithDifferentReadAndWritePosition stream)
        {
            // The Int64 tick count takes 8 bytes.
            await Helpers.EnsureByteCount(dataCommunicator, stream, 8);
            m_value = new DateTime(GenericBitConverter.ReadInt64(Endianness.LittleEndian, stream));
        }

        public void Send(BinaryWriter writer, IPlatform platform, ref ActionAfterSend action_after_send)
        {
            writer.Write((int)MessageType.Res_DateTime);
            writer.Write(m_value.Ticks);
        }

        #endregion
        private DateTime m_value;

        /// <summary>
        /// Value
        /// </summary>
        public DateTime Value
        {
            get { return m_value; }
            set { m_value = value; }
        }
        /// <summary>
        /// DateTimeResult
        /// </summary>
        public DateTimeResult()
            : this(DateTime.MinValue)
        {
        }
        /// <summary>
        /// DateTimeResult
        /// </summary>
        public DateTimeResult(DateTime val)
        {
            m_value = val;
        }
    }
}
