/*
 * Runs one asynchronous AlarmServerClient transfer of arbitrary data as a work item, in either
 * direction, and offers static factories that build these workers. StartCore calls DoWork, which
 * subscribes a self-removing handler to the client's completion event and then starts the
 * transfer. It passes the worker itself as user state, so the handler can ignore completions of
 * other transfers on the same client. While data moves, a progress callback copies the reported
 * percentage into Progress and returns the cancel request. On completion any error is reported,
 * Progress is set to 1 and the item finishes; the caller supplies the serializer or parser for the
 * payload stream.
 */
using System;
using System.Linq;
using System.ServiceModel;
using RALROVO.ApplicationModel;
using RALROVO.Core.Persistence.Storage;
using RALROVO.Core.RemoteAccess;
using System.IO;
using RALROVO.AlarmServer.DataModel;
using RALROVO.AlarmServer.ServerAccess;

namespace RALROVO.AlarmServer.ApplicationModel
{
    //General Upload Worker
    public class AlarmServerClientUploadWorker<T> : WorkItemBase
    {
        public AlarmServerClient ServerClient
        {
            get;
            protected set;
        }

        public T DataToUpload
        {
            get;
            protected set;
        }

        public RALROVO.Core.Persistence.Storage.Metadata DataToUploadMetadata
        {
            get;
            protected set;
        }

        public RALROVO.Core.Persistence.Storage.DataId DataToUploadId
        {
            get;
            protected set;
        }

        /// <summary>
        /// Only stores what DoWork needs; nothing is sent until the item is started. A null
        /// itemName falls back to the resource text for data uploads.
        /// </summary>
        public AlarmServerClientUploadWorker(AlarmServerClient client, RALROVO.Core.Persistence.Storage.DataId id, RALROVO.Core.Persistence.Storage.MetadataClientPart metadata,
            T data, Action <T,Stream> serializer, string itemName = null)
        {
            this.ServerClient = client;
            this.DataToUploadId = id;
            this.DataToUpload = data;
            this.m_Serializer = serializer;
            this.m_Metadata = metadata;

            WorkItemName = itemName ?? DataModel.Resources.ServerClientUploadWorker.DataUploadToServer;
            WorkItemStateDescription = DataModel.Resources.ServerClientUploadWorker.UploadingDataToServer;
        }

        protected void DoWork()
        {
            //Handle the ClientDataUploadCompleted event to get notified when the data 
            //has been uploaded to the server
            EventHandler<DataTransferCompletedEventArgs> hnd = null;
            // The handler is set to null first so the lambda can refer to itself and unsubscribe
            // after the first matching completion.
            hnd = (sender, args) =>
            {
                // The client raises this event for every upload it runs. Only the event whose user
                // state is this worker belongs here, because the worker passes itself as the last
                // argument of UploadClientDataAsync.
                if (args.UserState != this)
                {
                    return;
                }

                this.ServerClient.ClientDataUploadCompleted -= hnd;

                // The error is only recorded and the item still finishes below, so
                // AfterCancelOrFinish can choose the error text.
                if (args.Error != null)
                {
                    this.ReportError(args.Error);
                }

                //!!DoCancelOrFinish hat direkten Event-Aufruf, aus diesem Grund muss
                //das Progress am Server höher gesetzt werden. (ansonsten Recursion Error
                //mit Start/Status 
                this.Progress = 1; 
                this.DoCancelOrFinish();
            };

            //Subscribe to server event and start the actual upload
            this.ServerClient.ClientDataUploadCompleted += hnd;
            // The handler is attached before the call, so a completion raised early cannot be
            // missed.
            this.ServerClient.UploadClientDataAsync(this.DataToUploadId, this.m_Metadata,
                new AsyncWriteToStreamDelegate((stream, workitem) =>
                {
                    // The transfer hands its stream to this callback, and the caller's serializer
                    // writes DataToUpload into it; compression is requested for the transfer.
                    m_Serializer(DataToUpload, stream);
                }),
                new DataTransferProgressAndCancellationDelegate((dd) =>
                {
                    bool cancel = (this.WorkStatus == WorkItemStatus.Cancelling);
                    // When no percentage is reported, a fixed midpoint is shown. For example, a
                    // null TransferredPercentage gives Progress 0.5, while 0.3 passes through
                    // unchanged.
                    this.Progress = dd.TransferredPercentage ?? 0.5;

                    // When cancelling, the item is finished here at once, and true is returned to
                    // ask the transfer to stop.
                    if (cancel)
                    {
                        this.DoCancelOrFinish();
                    }
                    return cancel;
                }), TransferCompression.Compress, this);
        }

        /// <summary>
        /// Picks the final status text according to whether an error was reported before the item
        /// finished.
        /// </summary>
        protected override void  AfterCancelOrFinish()
        {
 	        if (this.Error != null)
            {
                this.WorkItemStateDescription = DataModel.Resources.ServerClientUploadWorker.AnErrorOccuredDuringUpload;
            }
            else
            {
                this.WorkItemStateDescription = DataModel.Resources.ServerClientUploadWorker.DataUploadedToServer;
            }
        }

        protected override void StartCore()
        {
            this.DoWork();
        }

        /// <summary>
        /// Caller-supplied writer of DataToUpload into the upload stream; m_Metadata is the
        /// client-side metadata sent with the upload.
        /// </summary>
        Action<T, Stream> m_Serializer;
        RALROVO.Core.Persistence.Storage.MetadataClientPart m_Metadata;
    }

    //General Download Worker
    public class AlarmServerClientDownloadWorker<T> : WorkItemBase
        where T : class
    {
        public AlarmServerClient ServerClient
        {
            get;
            private set;
        }

        public T Data
        {
            get;
            private set;
        }

        public RALROVO.Core.Persistence.Storage.Metadata Metadata
        {
            get;
            private set;
        }

        public DataId Id
        {
            get;
            private set;
        }

        #region Constructor 
        
      
        /// <summary>
        /// Creates a download worker item.
        /// </summary>
        /// <param name="client">A connected client used for downloading</param> 
        public AlarmServerClientDownloadWorker(AlarmServerClient client, DataId id, Func<Stream,T> dataParser, string itemName = null)
        {
            // The parser is kept for the transfer callback. A null itemName falls back to the
            // resource text for downloads.
            this.ServerClient = client;
            this.Id = id;
            this.m_Parser = dataParser;

            WorkItemName = itemName ?? DataModel.Resources.ServerClientDownloadWorker.DownloadDataFromServer;
            WorkItemStateDescription = DataModel.Resources.ServerClientDownloadWorker.DownloadingDataFromServer;
        }
        #endregion DefaultConstructor


        protected void DoWork()
        {
            // If subscribing or starting the download throws, the exception is reported and the
            // item is finished at once, so it does not stay running.
            try
            {
                //Handle the ClientDataDownloadCompleted event to get notified when the data 
                //has been downloaded from the server
                EventHandler<ClientDataDownloadCompletedEventArgs> hnd = null;
                hnd = (sender, args) =>
                {
                    if (args.UserState != this)
                    {
                        return;
                    }

                    this.ServerClient.ClientDataDownloadCompleted -= hnd;

                    if (args.Error != null)
                    {
                        this.ReportError(args.Error);
                    }
                    // The cast runs even when Error is set. Because T is a reference type, a null
                    // Data yields null rather than an exception.
                    this.Data = (T)args.Data;
                    this.Progress = 1;
                    this.DoCancelOrFinish();
                };

                //Subscribe to server event and start the actual download
                this.ServerClient.ClientDataDownloadCompleted += hnd;
                // The parser reads the received stream into an object of type T.
                this.ServerClient.DownloadClientDataAsync(this.Id, new AsyncReadFromStreamDelegate((stream, workitem) => 
                    m_Parser(stream)),
                    new DataTransferProgressAndCancellationDelegate((dd) => 
                    {
                        // Unlike the upload callback, this one only returns the cancel request and
                        // does not finish the item itself.
                        bool cancel = this.WorkStatus == WorkItemStatus.Cancelling;
                        Progress = dd.TransferredPercentage ?? 0.5;
                        return cancel;
                    }),TransferCompression.Compress, this);
            }
            catch (Exception ex)
            {
                ReportError(ex);
                this.DoCancelOrFinish();
            }
        }

        protected override void StartCore()
        {
            this.DoWork();
        }

        protected override void AfterCancelOrFinish()
        {
            if (this.Error != null)
            {
                WorkItemStateDescription = DataModel.Resources.ServerClientDownloadWorker.AnErrorOccuredDuringDownload;
            }
            else
            {
                WorkItemStateDescription = DataModel.Resources.ServerClientDownloadWorker.DataDownloadedFromServer;
            }
        }

        Func<Stream,T> m_Parser = null;
    }

    /// <summary>
    /// Builds workers without naming the generic type. CreateUpload is an extension method on
    /// AlarmServerClient and CreateDownload is not; both restrict T to reference types.
    /// </summary>
    public static class AlarmServerWorker
    {
        //Create Any Download Worker
        public static AlarmServerClientDownloadWorker<T> CreateDownload<T>(AlarmServerClient client, RALROVO.Core.Persistence.Storage.DataId id, Func<Stream,T> parser, string itemname = null)
            where T : class
        {
            return new AlarmServerClientDownloadWorker<T>(client, id, parser,itemname);
        }

        //Create Any Upload Worker
        public static AlarmServerClientUploadWorker<T> CreateUpload<T>(this AlarmServerClient client, RALROVO.Core.Persistence.Storage.DataId id, RALROVO.Core.Persistence.Storage.MetadataClientPart metadata, T data, Action<T, Stream> serializer, string itemName = null)
            where T : class
        {
            return new AlarmServerClientUploadWorker<T>(client, id, metadata, data, serializer, itemName);
        }
    }
}
