/*
 * Carries a BasicDeviceStatistics reply made of last cycle duration, up time and status. Send
 * writes the type tag, two doubles and the status as an int. Read and ReadNonBlock parse the same
 * body without the tag. The remote version given to the constructor decides whether the reader
 * expects the status field.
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
    #region BasicDeviceStatisticsResult

    [Serializable()]
    public class BasicDeviceStatisticsResult : IMessageObject
    {
        /// <summary>
        /// Affects reading only; Send writes the status whatever this version is.
        /// </summary>
        private RemoteVersion m_remote_version;
        #region IMessageObject Members

        public MessageType MessageType
        {
            get { return MessageType.Res_BasicDeviceStatistics; }
        }

        public IMessageObject LastReceivedMessage
        {
            // This reply keeps nothing from the previous message.
            set { }
        }

        public void Read(BinaryReader reader)
        {
            // A new object is created on each read, so a BasicDeviceStatistics passed to the
            // constructor is replaced rather than filled in.
            m_value = new BasicDeviceStatistics();
            m_value.LastCycleDuration = reader.ReadDouble();
            m_value.UpTime = reader.ReadDouble();
            if (m_remote_version > new RemoteVersion(0, 4, 0, 0))
            {
                m_value.Status = (DeviceStatus)reader.ReadInt32();
            }
            else
            {
                m_value.Status = DeviceStatus.Unknown;
            }
        }

        public async Task ReadNonBlock(IDataCommunicator dataCommunicator, MemoryStreamWithDifferentReadAndWritePosition stream)
        {
            // Both doubles, 8 bytes each, must be buffered before they are parsed. The status is
            // awaited separately because it is conditional.
            await Helpers.EnsureByteCount(dataCommunicator, stream, 16);
            m_value = new BasicDeviceStatistics();
            m_value.LastCycleDuration = GenericBitConverter.ReadFloat64(Endianness.LittleEndian, stream);
            m_value.UpTime = GenericBitConverter.ReadFloat64(Endianness.LittleEndian, stream);
            if (m_remote_version > new RemoteVersion(0, 4, 0, 0))
            {
                await Helpers.EnsureByteCount(dataCommunicator, stream, 4);
                m_value.Status = (DeviceStatus)GenericBitConverter.ReadInt32(Endianness.LittleEndian, stream);
            }
            else
            {
                m_value.Status = DeviceStatus.Unknown;
            }
        }

        public void Send(BinaryWriter writer, IPlatform platform, ref ActionAfterSend action_after_send)
        {
            // Read starts after this tag, so the tag has already been consumed by the time Read or
            // ReadNonBlock runs.
            writer.Write((int)MessageType.Res_BasicDeviceStatistics);
            writer.Write(m_value.LastCycleDuration);
            writer.Write(m_value.UpTime);
            writer.Write((int)(m_value.Status));
        }

        #endregion
        private BasicDeviceStatistics m_value;

        /// <summary>
        /// Value
        /// </summary>
        public BasicDeviceStatistics Value
        {
            get { return m_value; }
            set { m_value = value; }
        }
        /// <summary>
        /// BasicDeviceStatisticsResult
        /// </summary>
        public BasicDeviceStatisticsResult(RemoteVersion remote_version)
            : this(new BasicDeviceStatistics(), remote_version)
        {
        }
        /// <summary>
        /// BasicDeviceStatisticsResult
        /// </summary>
        public BasicDeviceStatisticsResult(BasicDeviceStatistics val, RemoteVersion remote_version)
        {
            m_remote_version = remote_version;
            m_value = val;
        }
    }
    #endregion
}
