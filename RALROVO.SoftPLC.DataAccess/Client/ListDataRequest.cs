/*
 * Lists the variables the data storage exposes, filtered by a VariableSelection. Send writes the
 * message type and the selection as an Int32. Read or ReadNonBlock restores the selection after
 * the message type has been consumed. GenerateResponse returns the storage's matching variable
 * descriptions in a ListDataResponse, or an empty list when no storage is attached.
 */
using System;
using System.IO;
using System.Threading.Tasks;
using RALROVO.Core.Networking.Tcp.Server;
using RALROVO.EvaluationEngine.FBD.Platforms;
using RALROVO.SoftPLC.DataAccess.RemoteAccess;
using RALROVO.SoftPLC.DataAccess.Server;
using RALROVO.SoftPLCProxy.Engine;
using RALROVO.JalmeDor.SCADA.Runtime.Shared;

namespace RALROVO.SoftPLC.DataAccess.Client
{
    public class ListDataRequest : IServerMessageObject
    {
        private VariableSelection m_variable_selection;
        private ISoftPLCDataStorage m_soft_plc_data_storage;

        /// <summary>
        /// Defaults to VariableSelection.All, and a read replaces the value with whatever it
        /// parses.
        /// </summary>
        public ListDataRequest(ISoftPLCDataStorage data_storage)
            : this(data_storage, VariableSelection.All) { }

        public ListDataRequest(ISoftPLCDataStorage data_storage, VariableSelection selection)
        {
            this.m_soft_plc_data_storage = data_storage;
            this.m_variable_selection = selection;
        }

        public IMessageObject GenerateResponse()
        {
            if (m_soft_plc_data_storage != null)
            {
                return new ListDataResponse(RemoteVersion.DontCareRemoteVersion, m_soft_plc_data_storage.ListAvailableVariables(m_variable_selection));
            }
            return new ListDataResponse(RemoteVersion.DontCareRemoteVersion, new VariableDescriptionList(RemoteVersion.DontCareRemoteVersion));
        }

        public MessageType MessageType
        {
            get { return MessageType.Req_ListData; }
        }

        public IMessageObject LastReceivedMessage
        {
            set { return; }
        }

        public void Read(BinaryReader reader)
        {
            // Message type has already been read!
            m_variable_selection = (VariableSelection)reader.ReadInt32();
        }

        public async Task ReadNonBlock(IDataCommunicator dataCommunicator, MemoryStreamWithDifferentReadAndWritePosition stream)
        {
            // Message type has already been read!
            await Helpers.EnsureByteCount(dataCommunicator, stream, 4);
            // The 4 bytes are awaited first, and the value is little-endian, matching what
            // BinaryWriter writes in Send.
            m_variable_selection = (VariableSelection)RALROVO.Core.Platforms.GenericBitConverter.ReadInt32(RALROVO.Core.Platforms.Endianness.LittleEndian, stream);
        }

        public void Send(BinaryWriter writer, IPlatform platform, ref ActionAfterSend action_after_send)
        {
            writer.Write((Int32)MessageType.Req_ListData);
            // The enum travels as its Int32 value, and neither read path range-checks the value it
            // casts back.
            writer.Write((Int32)m_variable_selection);
        }
    }
}
