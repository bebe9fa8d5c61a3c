/*
 * Response to a login request that carries a success flag and a four-part version. After Send's
 * leading message-type int, Read, ReadNonBlock and Send all use the same layout: one bool, then
 * four 32-bit version parts.
 */
using System;
using RALROVO.SoftPLC.DataAccess.RemoteAccess;
using RALROVO.SoftPLC.DataAccess.Server;
using System.IO;
using RALROVO.Core.Networking.Tcp.Server;
using RALROVO.SoftPLCProxy.Engine;

namespace RALROVO.SoftPLC.DataAccess.Server
{
	[Serializable]
	public class LoginResult : IMessageObject
	{
		private bool				m_success;
		/// <summary>
		/// RemoteVersion is a struct, so Read assigns the parts straight into this object's own
		/// copy and needs no allocation.
		/// </summary>
		public RemoteVersion		m_version;

		public bool Success
		{
			get { return this.m_success; }
			set { this.m_success = value; }
		}
		public RemoteVersion Version
		{
			get { return this.m_version; }
		}

		public LoginResult(bool success, RemoteVersion version)
		{
			this.m_success = success;
			this.m_version = version;
		}

		#region IMessageObject Members

		public MessageType MessageType
		{
			get { return MessageType.Res_Login; }
		}

		/// <summary>
		/// The previous message is not needed to build or read this response, so the value is
		/// discarded.
		/// </summary>
		public IMessageObject LastReceivedMessage { set {} }

		/// <summary>
		/// Starts at the success flag, not at the message type that Send writes first. The caller
		/// must have consumed the type before calling Read.
		/// </summary>
		public void Read(BinaryReader reader)
		{
			m_success = reader.ReadBoolean();
			m_version.Version1 = reader.ReadInt32();
			m_version.Version2 = reader.ReadInt32();
			m_version.Version3 = reader.ReadInt32();
			m_version.Version4 = reader.ReadInt32();
		}

        public async System.Threading.Tasks.Task ReadNonBlock(IDataCommunicator dataCommunicator, MemoryStreamWithDifferentReadAndWritePosition stream)
        {
            // 17 bytes covers everything that follows: a 1-byte bool plus four 4-byte ints, all
            // read little-endian as BinaryWriter writes them.
            await JalmeDor.SCADA.Runtime.Shared.Helpers.EnsureByteCount(dataCommunicator, stream, 17);
            this.m_success = Core.Platforms.GenericBitConverter.ReadBool(Core.Platforms.Endianness.LittleEndian, stream);
            this.m_version.Version1 = Core.Platforms.GenericBitConverter.ReadInt32(Core.Platforms.Endianness.LittleEndian, stream);
            this.m_version.Version2 = Core.Platforms.GenericBitConverter.ReadInt32(Core.Platforms.Endianness.LittleEndian, stream);
            this.m_version.Version3 = Core.Platforms.GenericBitConverter.ReadInt32(Core.Platforms.Endianness.LittleEndian, stream);
            this.m_version.Version4 = Core.Platforms.GenericBitConverter.ReadInt32(Core.Platforms.Endianness.LittleEndian, stream);
        }

		public void Send(BinaryWriter writer, RALROVO.EvaluationEngine.FBD.Platforms.IPlatform platform, ref ActionAfterSend action_after_send)
		{
			writer.Write((int)MessageType.Res_Login);
			writer.Write(m_success);
			writer.Write(m_version.Version1);
			writer.Write(m_version.Version2);
			writer.Write(m_version.Version3);
            writer.Write(m_version.Version4);
		}

		#endregion
	}
}
