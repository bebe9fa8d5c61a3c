using System;
using System.IO;
using System.Threading.Tasks;
using RALROVO.Core.Platforms;
using RALROVO.EvaluationEngine.FBD.Platforms;
using RALROVO.SoftPLC.DataAccess.RemoteAccess;
using RALROVO.SoftPLC.DataAccess.Server;
using RALROVO.JalmeDor.SCADA.Runtime.Shared;

namespace RALROVO.SoftPLC.DataAccess.Client
{
    public class DataRequest : IServerMessageObject
    {
        #region Variables

        /// <summary>
        /// Index prvku v poli GUID, od ktoreho sa posielaju GUID.
        /// </summary>
        int m_start_at_index = 0;
        /// <summary>
        /// Zoznam GUID premennych, pre ktore nam runtime posle aktualne hodnoty.
        /// </summary>
        Guid[] m_variable_guids;
        /// <summary>
        /// Odkaz na data storage, z ktoreho sa citaju hodnoty premennych.
        /// </summary>
        ISoftPLCDataStorage m_soft_plc_data_storage;
        #endregion

        #region Public interface

        /// <summary>
        /// Konstruktorov trieda.
        /// </summary>
        /// <param name="data_storage">Ukazovatel na objekt, ktor ziskava z runtimu nazajom data z vypoctu.
        /// Metoda GenerateResponse dostava na zaklade tohto podla priania premenne z runtimu.</param>
        public DataRequest(ISoftPLCDataStorage data_storage)
            : this(data_storage, null)
        {
            m_start_at_index = 0;
        }

        /// <summary>
        /// Konstruktorov trieda.
        /// </summary>
        /// <param name="data_storage">Ukazovatel na objekt, ktor ziskava z runtimu nazajom data z vypoctu.
        /// Metoda GenerateResponse dostava na zaklade tohto podla priania premenne z runtimu.</param>
        /// <param name="variable_guids">Pole GUID premennych, ktore sa maju vrati v odpovedi.</param>
        public DataRequest(ISoftPLCDataStorage data_storage, Guid[] variable_guids)
        {
            m_soft_plc_data_storage = data_storage;
            m_variable_guids = variable_guids;
            m_start_at_index = 0;
        }

        #endregion

        #region IServerMessageObject

        /// <summary>
        /// Vráti DataResponse s hodnotami premenných požadovaných GUID z data storage.
        /// Ak data storage nie je nastavený, vráti prázdny zoznam.
        /// </summary>
        /// <returns></returns>
        public IMessageObject GenerateResponse()
        {
            if (m_soft_plc_data_storage != null)
            {
                return new DataResponse(m_soft_plc_data_storage.GetVariablesByGUIDs(m_variable_guids));
            }
            return new DataResponse(new VariableImageList());
        }

        /// <summary>
        /// Inherited from IServerMessageObject.
        /// </summary>
        public MessageType MessageType
        {
            get
            {
                return MessageType.Req_RequestData;
            }
        }

        /// <summary>
        /// Prijatá správa sa nepoužíva.
        /// </summary>
        public IMessageObject LastReceivedMessage
        {
            set { }
        }

        /// <summary>
        /// Nastaví do premennej m_variable_guids zoznam guid, ktoré nás zaujímajú u klienta.
        /// </summary>
        /// <param name="reader"></param>
        public void Read(System.IO.BinaryReader reader)
        {
            Int32 guids_count = reader.ReadInt32();
            if (guids_count < 0)
            {
                throw new InvalidDataException();
            }

            // alokuje sa pole GUIDsov
            System.Collections.Generic.List<Guid> variable_guids = new System.Collections.Generic.List<Guid>();

            // nacitaju sa pomocou guid tuple z prenosu
            for (Int32 i = 0; i < guids_count; i++)
            {
                variable_guids.Add(new Guid(reader.ReadBytes(16)));
            }
            m_variable_guids = variable_guids.ToArray();
        }

        public async Task ReadNonBlock(RALROVO.Core.Networking.Tcp.Server.IDataCommunicator dataCommunicator, RALROVO.SoftPLCProxy.Engine.MemoryStreamWithDifferentReadAndWritePosition stream)
        {
            await Helpers.EnsureByteCount(dataCommunicator, stream, 4);
            var guids_count = GenericBitConverter.ReadInt32(Endianness.LittleEndian, stream);

            // alokuje sa pole GUIDsov
            m_variable_guids = new Guid[guids_count];

            // nacitaju sa pomocou guid tuple z prenosu
            for (Int32 i = 0; i < guids_count; i++)
            {
                await Helpers.EnsureByteCount(dataCommunicator, stream, 16);
                m_variable_guids[i] = new Guid(GenericBitConverter.ReadBytes(stream, 16));
            }
        }

        public void Send(System.IO.BinaryWriter writer, IPlatform platform, ref ActionAfterSend action_after_send)
        {
            int maxRequestDataLen = platform == null ? int.MaxValue : platform.Capabilities.MaxRequestDataLen;

            int guids_count = m_variable_guids.Length - m_start_at_index;
            if (maxRequestDataLen >= guids_count)
            {
                action_after_send = ActionAfterSend.ReceiveResponseAndReturn;
            }
            else
            {
                action_after_send = ActionAfterSend.ReceiveResponseAndCallMeOnceMore;
                guids_count = maxRequestDataLen;
            }

            writer.Write(1);
            writer.Write(guids_count);

            int len = m_variable_guids.Length;
            for (int i = m_start_at_index; i < m_start_at_index + guids_count; i++)
            {
                if (i < len)
                {
                    writer.Write(m_variable_guids[i].ToByteArray());
                }
            }

            if (action_after_send == ActionAfterSend.ReceiveResponseAndCallMeOnceMore)
            {
                m_start_at_index += guids_count;
            }
        }

        #endregion

        internal static Boolean IsVersionData(RemoteVersion remoteVersion)
        {
            return !(remoteVersion < new RemoteVersion(0, 6, 0, 0));
        }
    }
}
