/*
 * Two work items move persistent data, keyed by a DataId, between this program and a server
 * through a ServerClient that each one casts to GenericServerClient<IServer>, and a static helper
 * groups downloads and turns documents into bytes. A download runs on its own thread, which begins
 * the transfer, blocks until it ends and then keeps the returned metadata and content. An upload
 * begins on the caller's thread, and its completion callback ends the transfer. On every path,
 * errors go to ReportError before DoCancelOrFinish is called, and AfterCancelOrFinish then picks
 * the final state text depending on whether Error is set.
 */
using System;
using System.Collections.Generic;
using System.Xml.Linq;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using RALROVO.AlarmServer.Shared;
using RALROVO.ApplicationModel;
using RALROVO.Core.Access.Client;
using RALROVO.Core.Access.Server;
using RALROVO.Core.Persistence.Storage;
using Resources = RALROVO.AlarmServer.DataModel.Resources;

namespace RALROVO.AlarmServer.ApplicationModel
{
    /// <summary>
    /// Work item that fetches one data entry from the server and exposes its content and metadata
    /// once the work has finished.
    /// </summary>
    public class ServerClientDownloadWorker : WorkItemBase
    {
        private ServerClient m_ServerClient = null;
        private Content m_DownloadedData = null;
        private Metadata m_Metadata = null;
        private DataId m_DataId = null;

        public ServerClient ServerClient { get { return m_ServerClient; } protected set { m_ServerClient = value; } }
        public Content DownloadedData { get { return m_DownloadedData; } protected set { m_DownloadedData = value; } }
        public Metadata DownloadedDataMetadata { get { return m_Metadata; } protected set { m_Metadata = value; } }
        public DataId DownloadedDataId { get { return m_DataId; } protected set { m_DataId = value; } }

        public ServerClientDownloadWorker(ServerClient client, DataId id)
        {
            ServerClient = client;
            m_DataId = id;
            WorkItemName = Resources.ServerClientDownloadWorker.DownloadDataFromServer;
            WorkItemStateDescription = Resources.ServerClientDownloadWorker.DownloadingDataFromServer;
        }

        /// <summary>
        /// Maps the server's 0 to 100 percentage onto the 0 to 1 Progress scale, so 45 becomes
        /// 0.45, and asks the server to stop when the item is being cancelled.
        /// </summary>
        private void ProgressCallback(IAsyncResult sender, double percentDone, out bool cancelTransfer)
        {
            // The transfer is told to stop only while the work status is Cancelling.
            cancelTransfer = WorkStatus == WorkItemStatus.Cancelling;
            Progress = percentDone / 100;
            if (cancelTransfer) ((GenericServerClient<IServer>)ServerClient).CancelAsyncOperation(sender);
        }

        private void CompletedCallback(IAsyncResult result)
        {
            try
            {
                ((GenericServerClient<IServer>)ServerClient).EndDownloadPersistentData(result, out Metadata meta, out Content data);
                DownloadedData = data;
                DownloadedDataMetadata = meta;
            }
            catch (Exception ex)
            {
                ReportError(ex);
            }
            Progress = 1;
            DoCancelOrFinish();
        }
        /// <summary>
        /// This version of downloading data is a synchronous call of download data action from server.
        /// </summary>
        protected void DoWork()
        {
            try
            {
                // The description is set again here because an earlier run may have left the
                // success or error text from AfterCancelOrFinish.
                WorkItemStateDescription = Resources.ServerClientDownloadWorker.DownloadingDataFromServer;
                // No completion callback is passed, because this thread waits for the result
                // itself on the next lines.
                IAsyncResult value = ((GenericServerClient<IServer>)ServerClient).BeginDownloadPersistentData(DownloadedDataId, new AsyncActionProgressCallback(ProgressCallback), null, null);
                try
                {
                    // Blocks this worker thread until the server operation completes, so
                    // EndDownloadPersistentData below does not wait for the transfer.
                    value.AsyncWaitHandle.WaitOne();
                    ((GenericServerClient<IServer>)ServerClient).EndDownloadPersistentData(value, out Metadata meta, out Content data);
                    DownloadedDataMetadata = meta;
                    DownloadedData = data;
                    // Progress reaches 1 only on success, and after a failure it keeps the last
                    // value from ProgressCallback.
                    Progress = 1;
                }
                catch (Exception ex)
                {
                    // A failure while waiting or ending the download is reported here, and the
                    // item is still finished by the call below.
                    ReportError(ex);
                }
                DoCancelOrFinish();
            }
            catch (Exception faultEx)
            {
                // Catches failures that happen before the transfer starts, such as a failed cast
                // or a failing begin call.
                ReportError(faultEx);
                DoCancelOrFinish();
            }
        }

        /// <summary>
        /// Starts this <see cref="ServerClientDownloadWorker"/> on a seperate thread
        /// </summary>
        protected override void StartCore()
        {
            System.Threading.Thread thread = new System.Threading.Thread(DoWork);
            thread.Start();
        }

        /// <summary>
        /// Chooses the final state text from Error, so any error reported during the run wins over
        /// the success text.
        /// </summary>
        protected override void AfterCancelOrFinish()
        {
            if (Error != null)
                WorkItemStateDescription = Resources.ServerClientDownloadWorker.AnErrorOccuredDuringDownload;
            else
                WorkItemStateDescription = Resources.ServerClientDownloadWorker.DataDownloadedFromServer;
        }
    }

    /// <summary>
    /// Work item that sends one data entry, with its metadata and content, to the server under the
    /// given id.
    /// </summary>
    public class ServerClientUploadWorker : WorkItemBase
    {
        private ServerClient m_ServerClient = null;
		private Content m_DataToUpload = null;
        private Metadata m_Metadata = null;
		private DataId m_DataId = null;
		
		public ServerClient ServerClient { get { return m_ServerClient; } protected set { m_ServerClient = value; } }
		public Content DataToUpload { get { return m_DataToUpload; } protected set { m_DataToUpload = value; } }
        public Metadata DataToUploadMetadata { get { return m_Metadata; } protected set { m_Metadata = value; } }
		public DataId DataToUploadId { get { return m_DataId; } protected set { m_DataId = value; } }
		
		public ServerClientUploadWorker(ServerClient client, DataId id, Metadata metadata, Content content)
		{
			ServerClient = client;
			DataToUploadId = id;
			DataToUpload = content;
            DataToUploadMetadata = metadata;
            WorkItemName = Resources.ServerClientUploadWorker.DataUploadToServer;
            WorkItemStateDescription = Resources.ServerClientUploadWorker.UploadingDataToServer;
        }

        /// <summary>
        /// Converts the server's percentage to the 0 to 1 Progress scale, and on cancellation
        /// finishes the item instead of waiting for completion.
        /// </summary>
        private void ProgressCallback(IAsyncResult sender, double percentDone, out bool cancelTransfer)
        {
            cancelTransfer = WorkStatus == WorkItemStatus.Cancelling;
            Progress = percentDone / 100;
            if (cancelTransfer) DoCancelOrFinish();
        }

        /// <summary>
        /// Runs when the server finishes the upload, and ends the call so that failures show up as
        /// exceptions and get reported.
        /// </summary>
        private void CompletedCallback(IAsyncResult result)
        {
            try
            {
                ((GenericServerClient<IServer>)ServerClient).EndUploadPersistentData(result);
            }
            catch (Exception ex)
            {
                ReportError(ex);
            }
            // Progress is set to 1 even when ending the upload failed, and Error then tells the
            // two cases apart.
            Progress = 1;
            DoCancelOrFinish();
        }


        /// <summary>
        /// Only starts the asynchronous upload and returns, while CompletedCallback finishes the
        /// item later.
        /// </summary>
        protected void DoWork()
        {
            try
            {
                WorkItemStateDescription = "Uploading of data to server";
                ((GenericServerClient<IServer>)ServerClient).BeginUploadPersistentData(this.DataToUploadId, this.DataToUploadMetadata, this.DataToUpload, new AsyncActionProgressCallback(ProgressCallback), new AsyncCallback(CompletedCallback), null);
            }
            catch (Exception faultEx)
            {
                // A failure to start the upload finishes the item at once, since CompletedCallback
                // will not run in that case.
                ReportError(faultEx);
                DoCancelOrFinish();
            }
        }

        protected override void AfterCancelOrFinish()
        {
            if (Error != null)
                WorkItemStateDescription = Resources.ServerClientUploadWorker.AnErrorOccuredDuringUpload;
            else
                WorkItemStateDescription = Resources.ServerClientUploadWorker.DataUploadedToServer;
        }

        /// <summary>
        /// Unlike the download, no thread is created here, because the begin call returns without
        /// waiting for the transfer.
        /// </summary>
        protected override void StartCore()
        {
            DoWork();
        }
	}

    /// <summary>
    /// Gives helper methods for uploading and downloading data from Alarmserver
    /// </summary>
    public static class ServerClientHelper
    {
        /// <summary>
        /// Download collection of persistent data (use it for group download)
        /// </summary>
        public static GroupWorkItem CreateCompoundDownload(ServerIdentity asc, IEnumerable<DataId> ids)
        {
            // All workers in the group share this single client.
            ServerClient theClient = new ServerClient(asc);
            // Select is deferred, so the workers are created only when the group enumerates the
            // sequence, one per id, and an empty id list gives an empty group.
            IEnumerable<IWorkItem> cdownload = ids.Select(x => (IWorkItem)new ServerClientDownloadWorker(theClient, x));
            return new GroupWorkItem(cdownload);
        }
        /// <summary>
        /// Converts data content to binary (byte[]) form depending on its data class type.
        /// Only <see cref="XDocument"/> and byte[] are supported.
        /// </summary>
        /// <param name="obj">The data object to convert into binary form.</param>
        /// <returns>binary (byte[])form of data <paramref name="obj"/>. You need then to create <see cref="Content"/> from returned data.</returns>
        public static byte[] ToBytes(this object obj)
        {
            // As an extension on object this applies to any value, and null matches no branch, so
            // it ends in NotImplementedException.
            byte[] data = null;
            if (obj is XDocument)
            {
                using (MemoryStream docBytes = new MemoryStream())
                {
                    System.Xml.XmlWriterSettings settings = new System.Xml.XmlWriterSettings();
                    // CloseOutput makes the writer close the MemoryStream when it is disposed, and
                    // ToArray still works on a closed MemoryStream.
                    settings.CloseOutput = true;
                    settings.Indent = true;
                    // Disposing the writer at the end of this block writes out its buffered XML
                    // before the bytes are copied.
                    using (var xwriter = System.Xml.XmlWriter.Create(docBytes, settings))
                    {
                        ((XDocument)obj).Save(xwriter);
                    }
                    docBytes.Flush();
                    // ToArray copies the stream's contents into a new array sized to the written
                    // length.
                    data = docBytes.ToArray();
                }
            }
            else if (obj is System.Xml.XmlDocument)
                throw new NotImplementedException();
            else if (obj is byte[])
                data = obj as byte[];
            else
                throw new NotImplementedException();
            // A byte array input comes back as the same array instance, not a copy.
            return data;
        }
    }
}
