/*
 * Response that carries project properties: GUID, save time, directory separator, name and
 * location. Send writes the message type and then these fields, and Read parses them back after
 * the type has been consumed. The async read path is not supported and throws.
 */
using System;
using RALROVO.SoftPLC.DataAccess.RemoteAccess;
using RALROVO.SoftPLC.DataAccess.Server;
using System.IO;
using RALROVO.Core.Networking.Tcp.Server;
using System.Threading.Tasks;
using RALROVO.SoftPLCProxy.Engine;

namespace RALROVO.SoftPLC.DataAccess.Server
{
	[Serializable]
	public class ProjectPropertiesResult : IMessageObject
	{
		private ProjectProperties m_value;
		public ProjectProperties Value
		{
			get { return this.m_value; }
			set { this.m_value = value; }
		}

		/// <summary>
		/// Starts with a fresh ProjectProperties, so Value is non-null until it is replaced.
		/// </summary>
		public ProjectPropertiesResult() : this(new ProjectProperties())
		{
		}

		public ProjectPropertiesResult(ProjectProperties val)
		{
			this.m_value = val;
		}

		#region IMessageObject Members

		public MessageType MessageType
		{
			get { return MessageType.Res_ProjectProperties; }
		}

		public IMessageObject LastReceivedMessage { set {} }

		public void Read(BinaryReader reader)
		{
			m_value = new ProjectProperties();
			m_value.GUID = new Guid(reader.ReadBytes(16));
			// Only the ticks travel, so the DateTime comes back with Unspecified kind whatever
			// kind it was sent with.
			m_value.SaveTime = new DateTime(reader.ReadInt64());
			m_value.DirectorySeparator = reader.ReadChar();
			m_value.Name = reader.ReadString();
			m_value.Location = reader.ReadString();
		}

		public void Send(BinaryWriter writer, RALROVO.EvaluationEngine.FBD.Platforms.IPlatform platform, ref ActionAfterSend action_after_send)
		{
			writer.Write((int)MessageType.Res_ProjectProperties);
			writer.Write(m_value.GUID.ToByteArray());
			writer.Write(m_value.SaveTime.Ticks);
			writer.Write(m_value.DirectorySeparator);
			// Null name and location are written as empty strings, so after a round trip null
			// arrives as "".
			if (m_value.Name == null)
				writer.Write("");
			else
				writer.Write(m_value.Name);
			if (m_value.Location == null)
				writer.Write("");
			else
				writer.Write(m_value.Location);
		}

        /// <summary>
        /// Throws NotSupportedException; this message can only be read with the blocking Read.
        /// </summary>
        public Task ReadNonBlock(IDataCommunicator dataCommunicator, MemoryStreamWithDifferentReadAndWritePosition stream)
        {
            throw new NotSupportedException();
        }

        #endregion
	}
}
