/*
 * Carries license data: authorization type, license number and comment as strings, then a boolean
 * authorization flag. Send and both readers use this order, and the layout does not depend on the
 * peer version.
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
    public class LicenseInfoResult : IMessageObject
    {
        #region IMessageObject Members

        /// <summary>
        /// Replaced by a new object on every read.
        /// </summary>
        private LicenseInfo m_value;

        public MessageType MessageType
        {
            get { return MessageType.Res_LicenseInfo; }
        }

        public IMessageObject LastReceivedMessage
        {
            set { }
        }

        public void Read(BinaryReader reader)
        {
            m_value = new LicenseInfo();
            m_value.AuthorizationType = reader.ReadString();
            m_value.LicenseNumber = reader.ReadString();
            m_value.Comment = reader.ReadString();
            m_value.Authorized = reader.ReadBoolean();
        }

        public async Task ReadNonBlock(IDataCommunicator dataCommunicator, MemoryStreamWithDifferentReadAndWritePosition stream)
        {
            m_value = new LicenseInfo();
            // Each string waits for its own length prefix and bytes inside ReadStringFromStream.
            // Only the final bool needs an explicit one-byte wait.
            m_value.AuthorizationType = await Helpers.ReadStringFromStream(dataCommunicator, stream);
            m_value.LicenseNumber = await Helpers.ReadStringFromStream(dataCommunicator, stream);
            m_value.Comment = await Helpers.ReadStringFromStream(dataCommunicator, stream);
            await Helpers.EnsureByteCount(dataCommunicator, stream, 1);
            m_value.Authorized = GenericBitConverter.ReadBool(Endianness.LittleEndian, stream);
        }

        public void Send(BinaryWriter writer, IPlatform platform, ref ActionAfterSend action_after_send)
        {
            writer.Write((int)MessageType.Res_LicenseInfo);
            // BinaryWriter.Write(string) throws on null, so all three strings must be set before
            // Send.
            writer.Write(m_value.AuthorizationType);
            writer.Write(m_value.LicenseNumber);
            writer.Write(m_value.Comment);
            writer.Write(m_value.Authorized);
        }
        #endregion

        /// <summary>
        /// Value
        /// </summary>
        public LicenseInfo Value
        {
            get { return m_value; }
            set { m_value = value; }
        }
        /// <summary>
        /// LicenseInfoResult
        /// </summary>
        public LicenseInfoResult(RemoteVersion remote_version)
            : this(new LicenseInfo(), remote_version)
        {
        }
        /// <summary>
        /// LicenseInfoResult
        /// </summary>
        public LicenseInfoResult(LicenseInfo val, RemoteVersion remote_version)
        {
            m_value = val;
        }


    }
}
