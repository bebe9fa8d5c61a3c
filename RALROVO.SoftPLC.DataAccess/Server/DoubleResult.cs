/*
 * Wraps a double reply. It travels as the Res_Double tag and then an 8-byte IEEE value. The
 * default is NaN, which never equals itself, so test it with double.IsNaN rather than ==.
 */
using RALROVO.EvaluationEngine.FBD.Platforms;
using RALROVO.SoftPLC.DataAccess.RemoteAccess;
using System;
using System.IO;
using RALROVO.Core.Networking.Tcp.Server;
using RALROVO.SoftPLCProxy.Engine;
using System.Threading.Tasks;
using RALROVO.Core.Platforms;
using RALROVO.JalmeDor.SCADA.Runtime.Shared;

namespace RALROVO.SoftPLC.DataAccess.Server
{
    [Serializable()]
    public class DoubleResult : IMessageObject
    {
        #region IMessageObject Members

        public MessageType MessageType
        {
            get { return MessageType.Res_Double; }
        }

        public IMessageObject LastReceivedMessage
        {
            set { }
        }

        public void Read(BinaryReader reader)
        {
            m_value = reader.ReadDouble();
        }

        public async Task ReadNonBlock(IDataCommunicator dataCommunicator, MemoryStreamWithDifferentReadAndWritePosition stream)
        {
            // Eight bytes must be buffered before the little-endian double is parsed.
            await Helpers.EnsureByteCount(dataCommunicator, stream, 8);
            m_value = GenericBitConverter.ReadFloat64(Endianness.LittleEndian, stream);
        }

        public void Send(BinaryWriter writer, IPlatform platform, ref ActionAfterSend action_after_send)
        {
            writer.Write((int)MessageType.Res_Double);
            writer.Write(m_value);
        }

        #endregion
        private double m_value;

        /// <summary>
        /// Value
        /// </summary>
        public double Value
        {
            get { return m_value; }
            set { m_value = value; }
        }
        /// <summary>
        /// DoubleResult
        /// </summary>
        public DoubleResult()
            : this(Double.NaN)
        {
        }
        /// <summary>
        /// DoubleResult
        /// </summary>
        public DoubleResult(double val)
        {
            m_value = val;
        }
    }
}
