/*
 * Reads and writes runtime variables over a network socket client: each call builds a request
 * object, sends it through the shared socket client, and unwraps the reply with an `as` cast, so a
 * reply of another type yields null. Value writes that fail with a SocketClientException are kept
 * in a table keyed by variable GUID. Value reads and writes first try to resend that table to the
 * server in batches before doing their own work. The table is locked for each access, but the
 * resends themselves happen outside the lock.
 */
using System;
using System.Collections;
using System.Threading.Tasks;
using RALROVO.SoftPLC.DataAccess.RemoteAccess;
using RALROVO.SoftPLC.DataAccess.Server;

namespace RALROVO.SoftPLC.DataAccess.Client
{
    /// <summary>
    /// Zaznamenava komunikacne sposoby, ktore su dostupne z ISoftPLCDataStorage rozhrania
    /// pri sietovom vytvypocte.
    /// </summary>
    public class DataStorageDeviceAccess : ISoftPLCDataStorage
    {
        /// <summary>
        /// Socket prostredníctvom ktorého sa komunikuje medzi klientom a serverom.
        /// </summary>
        SocketClient m_socket_client;

        /// <summary>
        /// Premenné, ktoré sa nepodarilo nastaviť, podľa ich GUID.
        /// </summary>
        Hashtable m_UnsettableItems;
        
        /// <summary>
        /// Konštruktor triedy.
        /// </summary>
        /// <param name="socket_client">Socket prostredníctvom ktorého sa komunikuje medzi klientom a serverom.</param>
        public DataStorageDeviceAccess(SocketClient socket_client)
        {
            m_socket_client = socket_client;

            // Keyed by GUID, so a second failed write to the same variable replaces the pending
            // value instead of adding another entry.
            m_UnsettableItems = new Hashtable();
        }

        /// <summary>
        /// Called after a failed send; only the newest value per GUID is kept for the next resend.
        /// </summary>
        internal void StoreUnsettableVariables(VariableImageList varImages)
        {
            lock (m_UnsettableItems)
            {
                for (int i = 0; i < varImages.Count; i++)
                {
                    var varImage = varImages[i];
                    if (varImage == null) continue;

                    m_UnsettableItems[varImage.GUID] = new UnsettableVariableItem(varImage);
                }
            }
        }

        /// <summary>
        /// Vrati zoznam popisov premennych, ktore su dostupne pre dany vypocet.
        /// </summary>
        /// <param name="selection">Urcuje o ake premenne ide (vstupne, vystupne, vnutorne).</param>
        /// <returns>Zoznam popisov premennych.</returns>
        public VariableDescriptionList ListAvailableVariables(VariableSelection selection)
        {
            ListDataRequest request = new ListDataRequest(null, selection);
            // A null result means the reply was not a ListDataResponse.
            ListDataResponse variable_descriptions_response = m_socket_client.SendObject(request, false) as ListDataResponse;
            if (variable_descriptions_response != null)
            {
                return variable_descriptions_response.TransferredDescriptions;
            }
            return null;
        }

        /// <summary>
        /// Vrati zoznam popisov premennych, urcenych svojimi nazvami.
        /// </summary>
        /// <param name="variable_names">Zoznam nazvov premennych.</param>
        /// <returns>Zoznam popisov premennych.</returns>
        public VariableDescriptionList GetDescriptionsByName(string[] variable_names)
        {
            GetDescriptionsByVariableNamesRequest request = new GetDescriptionsByVariableNamesRequest(m_socket_client.ConnectedVersion, null, variable_names);
            ListDataResponse variable_descriptions_response = m_socket_client.SendObject(request, false) as ListDataResponse;
            if (variable_descriptions_response != null)
            {
                return variable_descriptions_response.TransferredDescriptions;
            }
            return null;
        }

        /// <summary>
        /// Vráti obraz požadovaných premenných v danom vyhodnocovacom runtime.
        /// </summary>
        /// <param name="guids">Zoznam požadovaných premenných.</param>
        /// <returns>Obraz premenných.</returns>
        public VariableImageList GetVariablesByGUIDs(Guid[] guids)
        {
            // Pending failed writes go out before the read, so the values read back already
            // include them; if that resend throws, the read is never sent.
            ProcessUnsettableItems();
            // The storage argument is null because this object is only serialized and sent here,
            // and its GenerateResponse is not used. Its Send may split a long GUID array into
            // chunks when the platform limits the request length.
            DataRequest request = new DataRequest(null, guids);
            DataResponse data_response = m_socket_client.SendObject(request, false) as DataResponse;
            if (data_response != null)
            {
                return data_response.TransferredVariables;
            }
            return null;
        }

        public async Task<VariableImageList> GetVariablesByGUIDsAsync(Guid[] guids)
        {
            // The resend runs synchronously, before the first await.
            ProcessUnsettableItems();
            DataRequest request = new DataRequest(null, guids);
            DataResponse data_response = await m_socket_client.SendObjectAsync(request, false) as DataResponse;
            if (data_response != null)
            {
                return data_response.TransferredVariables;
            }
            return null;
        }

        /// <summary>
        /// Vráti obraz požadovaných premenných v danom vyhodnocovacom runtime.
        /// </summary>
        /// <param name="guids">Zoznam požadovaných premenných.</param>
        /// <param name="offset">Prvý index vrátane požadovaných premenných v GUIDs.</param>
        /// <param name="length">Počet požadovaných premenných, od indexu offset.</param>
        /// <returns>Obraz premenných.</returns>
        public VariableImageList GetVariablesByGUIDs(Guid[] guids, Int32 offset, Int32 length)
        {
            ProcessUnsettableItems();
            // Clamps the count to what is left after offset. Example: 10 GUIDs, offset 8, length 5
            // gives min(5, 2) = 2, so guids[8] and guids[9] are requested. A negative offset, or
            // an offset at or past the end, returns an empty list.
            Int32 req_length = Math.Min(length, guids.Length - offset);
            if (offset >= 0 &&
                req_length > 0)
            {
                Guid[] request_guids = new Guid[req_length];
                for (Int32 temp = 0; temp < req_length; temp++)
                {
                    request_guids[temp] = guids[offset + temp]; 
                }
                // The called overload runs the resend again, and that call returns at once when
                // the table is empty.
                return GetVariablesByGUIDs(request_guids);
            }
            // Out-of-range input gives an empty list here, while the other overloads return null
            // on an unexpected reply.
            return new VariableImageList();
        }

        /// <summary>
        /// Nastavi nove hodnoty vo vypocte.
        /// </summary>
        /// <param name="new_values">Zoznam nových hodnôt premenných.</param>
        /// <param name="remoteVersion">Verzia protokolu vzdialenej strany.</param>
        public void SetVariables(VariableImageList new_values, RemoteVersion remoteVersion)
        {
            // If the resend of older values fails, the new values are stored as well before the
            // exception is rethrown, so neither set is dropped.
            SetValuesRequest request = ProcessUnsettableItemsAndPrepareRequest(new_values, ref remoteVersion);

            try
            {
                m_socket_client.SendObject(request, true);
            }
            catch (SocketClientException sce_exc)
            {
                // The failed values are kept for the next read or write, and the caller still sees
                // the exception.
                StoreUnsettableVariables(new_values);

                throw sce_exc;
            }
        }

        /// <summary>
        /// Sends older pending values ahead of the new ones, which keeps their order on the server.
        /// </summary>
        private SetValuesRequest ProcessUnsettableItemsAndPrepareRequest(
            VariableImageList new_values, ref RemoteVersion remoteVersion)
        {
            try
            {
                ProcessUnsettableItems();
            }
            catch (SocketClientException sce_exc)
            {
                StoreUnsettableVariables(new_values);
                throw sce_exc;
            }

            SetValuesRequest request = new SetValuesRequest(null, new_values, remoteVersion);
            return request;
        }

        public async Task SetVariablesAsync(VariableImageList new_values, RemoteVersion remoteVersion)
        {
            SetValuesRequest request = ProcessUnsettableItemsAndPrepareRequest(new_values, ref remoteVersion);

            try
            {
                await m_socket_client.SendObjectAsync(request, true);
            }
            catch (SocketClientException sce_exc)
            {
                StoreUnsettableVariables(new_values);

                throw sce_exc;
            }
        }

        /// <summary>
        /// Returns at once when nothing is pending. Otherwise it sends the pending images in
        /// batches of at most 20, removing a batch's GUIDs only after its send returns. It loops
        /// while a full batch of 20 was sent and the 60 s limit is not reached. Example: 45 pending
        /// values go out as 20, 20 and 5, and the batch of 5 ends the loop. If a send throws, that
        /// batch stays in the table and the exception reaches the caller.
        /// </summary>
        private void ProcessUnsettableItems()
        {
            lock (m_UnsettableItems)
            {
                if (m_UnsettableItems.Count == 0) return;
            }

            // Limits how long one call can spend resending a large backlog.
            DateTime timeIsRunOut = DateTime.UtcNow + TimeSpan.FromSeconds(60);

            VariableImageList varImages;

            do
            {
                varImages = new VariableImageList();

                lock (m_UnsettableItems)
                {
                    foreach (DictionaryEntry de in m_UnsettableItems)
                    {
                        var varImage = de.Value as UnsettableVariableItem;
                        // Entries without an item or image are not sent, so they are never removed
                        // from the table.
                        if (varImage != null && varImage.VarImage != null)
                        {
                            varImages.AddVariable(varImage.VarImage);
                        }
                        // Stops collecting at 20 values. Removal waits for the second lock below,
                        // because a Hashtable cannot be changed while it is being enumerated.
                        if (varImages.Count >= 20) break;
                    }
                }

                if (varImages.Count > 0)
                {
                    var request = new SetValuesRequest(null, varImages, new RemoteVersion(0, 6, 0, 0));
                    m_socket_client.SendObject(request, true);

                    lock (m_UnsettableItems)
                    {
                        for (int i = 0; i < varImages.Count; i++)
                        {
                            // Only values whose send returned without an exception leave the
                            // table.
                            m_UnsettableItems.Remove(varImages[i].GUID);
                        }
                    }
                }
            }
            while (varImages.Count >= 20 && DateTime.UtcNow < timeIsRunOut);
        }

        public void SetEverythingToAutomat()
        {
            // Unlike the value reads and writes, this does not resend pending values first.
            SetEverythingToAutomatRequest request = new SetEverythingToAutomatRequest(null, m_socket_client.ConnectedVersion);
            m_socket_client.SendObject(request, true);
        }
    }
}
