/*
 * Carries the variable values of a data reply as a VariableImageList. Read, ReadNonBlock and Send
 * all delegate to the list. Each passes DataRequest.IsVersionData of the remote runtime version so
 * both ends use the same layout.
 */
using System;
using System.IO;
using RALROVO.EvaluationEngine.FBD.Platforms;
using RALROVO.SoftPLC.DataAccess.RemoteAccess;
using System.Threading.Tasks;
using RALROVO.JalmeDor.SCADA.Runtime.Shared;
using RALROVO.Core.Networking.Tcp.Server;
using RALROVO.SoftPLCProxy.Engine;
using RALROVO.SoftPLC.DataAccess.Client;

namespace RALROVO.SoftPLC.DataAccess.Server
{
    #region DataResponse

    public class DataResponse : IMessageObject
    {
        /// <summary>
        /// Used only to choose the list layout through IsVersionData.
        /// </summary>
        private RemoteVersion m_RemoteRuntimeVersion;
        private VariableImageList m_variable_image_list;
        #region IMessageObject Members

        public MessageType MessageType
        {
            get { return MessageType.Res_RequestData; }
        }

        public IMessageObject LastReceivedMessage
        {
            // If the previous message was also a DataResponse, its list object is taken over. The
            // next Read then fills that same list instead of the one created in the constructor.
            set
            {
                if (value is DataResponse)
                {
                    DataResponse values = value as DataResponse;
                    m_variable_image_list = values.m_variable_image_list;
                }
            }
        }

        public void Read(BinaryReader reader)
        {
            // The list itself reads the values; this class only picks the format flag.
            m_variable_image_list.Read(reader, DataRequest.IsVersionData(m_RemoteRuntimeVersion));
        }

        public async Task ReadNonBlock(IDataCommunicator dataCommunicator, MemoryStreamWithDifferentReadAndWritePosition stream)
        {
            await m_variable_image_list.ReadNonBlock(dataCommunicator, stream, DataRequest.IsVersionData(m_RemoteRuntimeVersion));
        }

        public void Send(BinaryWriter writer, IPlatform platform, ref ActionAfterSend action_after_send)
        {
            writer.Write((int)MessageType.Res_RequestData);
            m_variable_image_list.Send(writer, DataRequest.IsVersionData(m_RemoteRuntimeVersion));
        }

        #endregion

        public DataResponse(RemoteVersion remoteVersion)
        {
            m_RemoteRuntimeVersion = remoteVersion;
            // The reading side starts with an empty list that Read or ReadNonBlock fill.
            m_variable_image_list = new VariableImageList();
        }

        /// <summary>
        /// Used when the list is already built for sending. The version set below matters only for
        /// the format flag.
        /// </summary>
        public DataResponse(VariableImageList variable_image_list)
        {
            m_RemoteRuntimeVersion = new RemoteVersion(0, 6, 0, 0); // vsetky hlavne verzie zacinajuce od 0.6.0.0 pouzivaju nove DataResponsy
            m_variable_image_list = variable_image_list;
        }

        public VariableImageList TransferredVariables { get { return m_variable_image_list; } }
    }
    #endregion
}
