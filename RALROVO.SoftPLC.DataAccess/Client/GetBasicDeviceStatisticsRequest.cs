/*
 * Requests the device's basic statistics. On the wire the request is only its message type. On the
 * receiving side, GenerateResponse wraps the statistics from the attached ISoftPLCStatistics, or
 * an empty set when none is attached.
 */
using System;
using System.IO;
using System.Threading.Tasks;
using RALROVO.Core.Networking.Tcp.Server;
using RALROVO.EvaluationEngine.FBD.Platforms;
using RALROVO.JalmeDor.SCADA.Runtime.Shared;
using RALROVO.SoftPLC.DataAccess.RemoteAccess;
using RALROVO.SoftPLC.DataAccess.Server;
using RALROVO.SoftPLCProxy.Engine;

namespace RALROVO.SoftPLC.DataAccess.Client
{
    public class GetBasicDeviceStatisticsRequest : IServerMessageObject
    {
        private ISoftPLCStatistics m_device_statistics;

        public GetBasicDeviceStatisticsRequest(ISoftPLCStatistics device_statistics)
        {
            this.m_device_statistics = device_statistics;
        }

        public IMessageObject GenerateResponse()
        {
            if (m_device_statistics != null)
            {
                return new BasicDeviceStatisticsResult(m_device_statistics.BasicStatistics, new RemoteVersion(0, 5, 0, 0));

            }
            return new BasicDeviceStatisticsResult(new BasicDeviceStatistics(), RemoteVersion.DontCareRemoteVersion);
        }

        public MessageType MessageType
        {
            get { return MessageType.Req_GetBasicDeviceStatistics; }
        }

        public IMessageObject LastReceivedMessage
        {
            set { return; }
        }

        /// <summary>
        /// No payload follows the message type, so both read paths consume nothing.
        /// </summary>
        public void Read(BinaryReader reader)
        {
        }

        public async Task ReadNonBlock(IDataCommunicator dataCommunicator, MemoryStreamWithDifferentReadAndWritePosition stream)
        {
            // Yield keeps the method asynchronous while it reads no bytes.
            await Task.Yield();
        }

        public void Send(BinaryWriter writer, IPlatform platform, ref ActionAfterSend action_after_send)
        {
            writer.Write((Int32)MessageType.Req_GetBasicDeviceStatistics);
        }
    }
}
