/*
 * Response that carries subscribed variable values as a VariableImageList. After Send writes the
 * message type, all three transfer paths hand the body to the list, so the layout is defined
 * entirely by the list.
 */
using System;
using System.IO;
using RALROVO.SoftPLC.DataAccess.RemoteAccess;
using RALROVO.SoftPLC.DataAccess.Server;
using RALROVO.Core.Networking.Tcp.Server;
using System.Threading.Tasks;
using RALROVO.SoftPLCProxy.Engine;


namespace RALROVO.SoftPLC.DataAccess.Server
{
	public class SubscribedDataResponse : IMessageObject
	{
		private VariableImageList	m_variable_image_list;

		/// <summary>
		/// Gives Read an empty list to fill. With the other constructor, reads fill the supplied
		/// list, which must be non-null.
		/// </summary>
		public SubscribedDataResponse()
		{
			m_variable_image_list = new VariableImageList();
		}

		public SubscribedDataResponse(VariableImageList variable_image_list)
		{
			m_variable_image_list = variable_image_list;
		}

		/// <summary>
		/// Returns the held list itself, so callers see later reads into it.
		/// </summary>
		public VariableImageList TransferredVariables
		{
			get { return m_variable_image_list; }
		}

		#region IMessageObject Members

		public MessageType MessageType
		{
			get { return MessageType.Res_SubscribedData; }
		}

		public IMessageObject LastReceivedMessage { set {} }

		public void Read(BinaryReader reader)
		{
			// The same false argument is passed in Read, ReadNonBlock and Send. It must stay equal
			// across all three, or written and read layouts would differ.
			m_variable_image_list.Read(reader, false);
		}

        public async Task ReadNonBlock(IDataCommunicator dataCommunicator, MemoryStreamWithDifferentReadAndWritePosition stream)
        {
            await this.m_variable_image_list.ReadNonBlock(dataCommunicator, stream, false);
        }

        public void Send(BinaryWriter writer, RALROVO.EvaluationEngine.FBD.Platforms.IPlatform platform, ref ActionAfterSend action_after_send)
		{
			writer.Write((int)MessageType.Res_SubscribedData);
			m_variable_image_list.Send(writer, false);
		}

		#endregion
	}
}
