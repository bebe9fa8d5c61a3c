/*
 * Reply to a list-data request, carrying variable descriptions. Read, ReadNonBlock and Send
 * delegate wholly to the VariableDescriptionList, and Send first writes the Res_ListData tag. On
 * the reading side the list is created with the remote runtime version; on the sending side the
 * given list is used as it is.
 */
using System.IO;
using RALROVO.EvaluationEngine.FBD.Platforms;
using RALROVO.SoftPLC.DataAccess.RemoteAccess;
using RALROVO.Core;
using RALROVO.Core.Networking.Tcp.Server;
using RALROVO.SoftPLCProxy.Engine;
using RALROVO.SoftPLC.DataAccess.Client;
using System.Threading.Tasks;

namespace RALROVO.SoftPLC.DataAccess.Server
{
    #region ListDataResponse

    public class ListDataResponse : IMessageObject
    {
        private RemoteVersion m_remote_runtime_version;
        private VariableDescriptionList m_variable_description_list;
        #region IMessageObject Members

        public MessageType MessageType
        {
            get { return MessageType.Res_ListData; }
        }

        public IMessageObject LastReceivedMessage
        {
            // Unlike DataResponse, nothing is taken from the previous message, so each reply reads
            // into its own list.
            set { }
        }

        public void Read(BinaryReader reader)
        {
            m_variable_description_list.Read(reader);
        }

        public async Task ReadNonBlock(IDataCommunicator dataCommunicator, MemoryStreamWithDifferentReadAndWritePosition stream)
        {
            await m_variable_description_list.ReadNonBlock(dataCommunicator, stream);
        }

        public void Send(BinaryWriter writer, IPlatform platform, ref ActionAfterSend action_after_send)
        {
            writer.Write((int)MessageType.Res_ListData);
            m_variable_description_list.Send(writer);
        }

        #endregion

        public ListDataResponse(RemoteVersion remote_runtime_version)
        {
            m_remote_runtime_version = remote_runtime_version;
            // The list receives the remote version, which it uses for its own reading.
            m_variable_description_list = new VariableDescriptionList(m_remote_runtime_version);
        }

        public ListDataResponse(RemoteVersion remote_runtime_version, VariableDescriptionList variable_description_list)
        {
            m_remote_runtime_version = remote_runtime_version;
            m_variable_description_list = variable_description_list;
        }

        public VariableDescriptionList TransferredDescriptions { get { return m_variable_description_list; } }
    }
    #endregion
}
