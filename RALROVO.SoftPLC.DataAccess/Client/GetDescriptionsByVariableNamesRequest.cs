/*
 * Asks the data storage for the descriptions of a list of variables by name. The client builds it
 * with the names and the remote's version, and Send writes the message type, a name count and each
 * name. The server side builds it with only the storage, lets Read fill in the names, and has
 * GenerateResponse return the storage's descriptions in a ListDataResponse, or an empty list when
 * no storage is attached.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Threading.Tasks;
using RALROVO.Core.Networking.Tcp.Server;
using RALROVO.EvaluationEngine.FBD.Platforms;
using RALROVO.SoftPLC.DataAccess.RemoteAccess;
using RALROVO.SoftPLC.DataAccess.Server;
using RALROVO.SoftPLCProxy.Engine;

namespace RALROVO.SoftPLC.DataAccess.Client
{
    public class GetDescriptionsByVariableNamesRequest : IServerMessageObject
    {
        private RemoteVersion m_remote_version;
        private String[] m_variable_names;
        private ISoftPLCDataStorage m_soft_plc_data_storage;

        /// <summary>
        /// Server-side form that holds no names until Read runs.
        /// </summary>
        public GetDescriptionsByVariableNamesRequest(ISoftPLCDataStorage data_storage)
            : this(RemoteVersion.DontCareRemoteVersion, data_storage, new String[0]) { }

        public GetDescriptionsByVariableNamesRequest(RemoteVersion remote_version, 
            ISoftPLCDataStorage data_storage,   String[] variable_names)
        {
            this.m_remote_version = remote_version;
            this.m_soft_plc_data_storage = data_storage;
            this.m_variable_names = variable_names;
        }

        public IMessageObject GenerateResponse()
        {
            if (m_soft_plc_data_storage != null)
            {
                return new ListDataResponse(RemoteVersion.DontCareRemoteVersion,
                    m_soft_plc_data_storage.GetDescriptionsByName(m_variable_names));

            }
            return new ListDataResponse(RemoteVersion.DontCareRemoteVersion,
                    new VariableDescriptionList(RemoteVersion.DontCareRemoteVersion));
        }

        public MessageType MessageType
        {
            get { return MessageType.Req_GetDescriptionsByNames; }
        }

        public IMessageObject LastReceivedMessage
        {
            set { return; }
        }

        public void Read(BinaryReader reader)
        {
            Int32 len = reader.ReadInt32();
            // A negative count is rejected, while zero gives an empty name array.
            if (len < 0)
            {
                throw new InvalidDataException();
            }
            List<String> names = new List<String>();
            for (Int32 i = 0; i < len; ++i)
            {
                names.Add(reader.ReadString());
            }
            m_variable_names = names.ToArray();
        }

        /// <summary>
        /// This message has no non-blocking reader, so the synchronous Read is the only parse path.
        /// </summary>
        public Task ReadNonBlock(IDataCommunicator dataCommunicator, MemoryStreamWithDifferentReadAndWritePosition stream)
        {
            throw new System.NotSupportedException();
        }

        public void Send(BinaryWriter writer, IPlatform platform, ref ActionAfterSend action_after_send)
        {
            if (m_remote_version < new RemoteVersion(0, 5, 0, 0))
            {
                throw new UnsupportedVersionException();
            }

            writer.Write((Int32)MessageType.Req_GetDescriptionsByNames);

            if (m_variable_names != null)
            {
                writer.Write(m_variable_names.Length);

                for (Int32 i = 0; i < m_variable_names.Length; ++i)
                {
                    // Null entries go out as empty strings, so the written count still matches the
                    // number of strings that follow.
                    if (m_variable_names[i] != null)
                    {
                        writer.Write(m_variable_names[i]);
                    }
                    else
                    {
                        writer.Write(string.Empty);
                    }
                }
            }
            else
            {
                // A null array is sent as count 0, which Read turns into an empty array.
                writer.Write(0);
            }
        }
    }
}
