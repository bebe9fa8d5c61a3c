/*
 * Response that carries an optional string. A leading bool tells whether a string follows, so null
 * travels distinctly from the empty string. Send writes the message type, the flag and the string;
 * Read and ReadNonBlock parse the same layout after the type.
 */
using System;
using System.IO;
using RALROVO.Core.Networking.Tcp.Server;
using RALROVO.JalmeDor.SCADA.Runtime.Shared;
using RALROVO.SoftPLC.DataAccess.RemoteAccess;
using RALROVO.SoftPLC.DataAccess.Server;
using RALROVO.SoftPLCProxy.Engine;


namespace RALROVO.SoftPLC.DataAccess.Server
{
	[Serializable]
	public class StringResult : IMessageObject
    {
		private string m_value;
		public string Value
		{
			get { return this.m_value; }
			set { this.m_value = value; }
		}

		public StringResult() : this(null)
		{
		}

		public StringResult(string val)
		{
			this.m_value = val;
		}

		#region IMessageObject Members

		public MessageType MessageType
		{
			get { return MessageType.Res_String; }
		}

		public IMessageObject LastReceivedMessage { set {} }

		/// <summary>
		/// A false flag yields null; a true flag followed by "" yields the empty string.
		/// </summary>
		public void Read(BinaryReader reader)
		{
			bool result = reader.ReadBoolean();
			if (result)
				m_value = reader.ReadString(); 			
			else 			
				m_value = null;
		}

        public async System.Threading.Tasks.Task ReadNonBlock(IDataCommunicator dataCommunicator, MemoryStreamWithDifferentReadAndWritePosition stream)
        {
            // Ensures only the flag byte first; the string length is handled by
            // ReadStringFromStream.
            await Helpers.EnsureByteCount(dataCommunicator, stream, 1);
            // A bool is one byte, so the BigEndian argument does not change the result, unlike the
            // little-endian reads elsewhere.
            bool result = Core.Platforms.GenericBitConverter.ReadBool(Core.Platforms.Endianness.BigEndian, stream);
            if (result)
                this.m_value = await Helpers.ReadStringFromStream(dataCommunicator, stream);
            else
                this.m_value = null;
        }

        public void Send(BinaryWriter writer, RALROVO.EvaluationEngine.FBD.Platforms.IPlatform platform, ref ActionAfterSend action_after_send)
		{
			writer.Write((int)MessageType.Res_String);
			// Only a non-null value is written after true; null writes just false.
			if (m_value != null)
			{
				writer.Write(true);
				writer.Write(m_value);
			}
			else
				writer.Write(false);
		}

		#endregion
	}
}
