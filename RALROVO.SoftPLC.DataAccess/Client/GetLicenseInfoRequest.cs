/*
 * Requests licensing information. The client constructs it with the remote's version, and Send
 * writes only the message type. The server constructs it with the device configuration, and
 * GenerateResponse returns that configuration's LicensingInfo, or a result built from
 * DontCareRemoteVersion alone when no configuration is attached.
 */
using System;
using System.IO;
using System.Threading.Tasks;
using RALROVO.Core.Networking.Tcp.Server;
using RALROVO.EvaluationEngine.FBD.Platforms;
using RALROVO.SoftPLC.DataAccess.RemoteAccess;
using RALROVO.SoftPLC.DataAccess.Server;
using RALROVO.SoftPLCProxy.Engine;

namespace RALROVO.SoftPLC.DataAccess.Client
{
    public class GetLicenseInfoRequest : IServerMessageObject
    {
        private ISoftPLCDeviceConfiguration m_soft_plc_configuration;
        private RemoteVersion m_remote_version;

        /// <summary>
        /// Server-side form. m_remote_version keeps its default value and is read only by Send.
        /// </summary>
        public GetLicenseInfoRequest(ISoftPLCDeviceConfiguration soft_plc_configuration)
        {
            this.m_soft_plc_configuration = soft_plc_configuration;
        }

        public GetLicenseInfoRequest(RemoteVersion remote_version)
        {
            m_soft_plc_configuration = null;
            this.m_remote_version = remote_version;
        }

        public IMessageObject GenerateResponse()
        {
            if (m_soft_plc_configuration != null)
            {
                return new LicenseInfoResult(m_soft_plc_configuration.LicensingInfo, new RemoteVersion(0, 5, 0, 0));
            }
            return new LicenseInfoResult(RALROVO.SoftPLC.DataAccess.Server.RemoteVersion.DontCareRemoteVersion);
        }

        public MessageType MessageType
        {
            get { return MessageType.Req_GetLicenseInfo; }
        }

        public IMessageObject LastReceivedMessage
        {
            set { return; }
        }

        /// <summary>
        /// No payload follows the message type.
        /// </summary>
        public void Read(BinaryReader reader)
        {
        }

        public async Task ReadNonBlock(IDataCommunicator dataCommunicator, MemoryStreamWithDifferentReadAndWritePosition stream)
        {
            await Task.Yield();
        }

        public void Send(BinaryWriter writer, IPlatform platform, ref ActionAfterSend action_after_send)
        {
            if (m_remote_version < new RemoteVersion(0, 4, 0, 0))
            {
                throw new UnsupportedVersionException();
            }
            writer.Write((Int32)MessageType.Req_GetLicenseInfo);
        }
    }
}
