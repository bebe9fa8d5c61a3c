/*
 * Uploads or downloads the whole ServerConfiguration as work items, with no caller-supplied
 * serializer or parser. StartCore calls DoWork, which attaches a self-removing handler to the
 * client's configuration completion event and then starts the async call with the worker itself as
 * user state. A progress callback copies the reported percentage into Progress, using 0.5 when
 * none is reported, and returns whether cancelling was requested. When the matching completion
 * arrives, any error is reported, Progress is set to 1 and the item finishes. AfterCancelOrFinish
 * then picks the status text.
 */
using System;
using System.Linq;
using System.ServiceModel;
using RALROVO.ApplicationModel;
using System.Configuration;
using RALROVO.Core.Persistence.Storage;
using RALROVO.Core.RemoteAccess;
using RALROVO.AlarmServer.DataModel;
using RALROVO.AlarmServer.ServerAccess;
using RALROVO.AlarmServer.Shared.Configuration;

namespace RALROVO.AlarmServer.ApplicationModel
{
    //Configuration Upload Worker
    public class AlarmServerConfigurationUploadWorker : WorkItemBase
    {
        public AlarmServerClient ServerClient
        {
            get;
            protected set;
        }

        public ServerConfiguration DataToUpload
        {
            get;
            protected set;
        }
        
        /// <summary>
        /// Keeps the configuration to send. Both configuration workers use the same fixed item
        /// name.
        /// </summary>
        public AlarmServerConfigurationUploadWorker(AlarmServerClient client, ServerConfiguration configuration)
        {
            this.ServerClient = client;
            this.DataToUpload = configuration;
            WorkItemName = DataModel.Resources.ServerClientWorker.AlarmServerConfiguration;
            WorkItemStateDescription = DataModel.Resources.ServerClientUploadWorker.UploadingDataToServer;
        }

        protected void DoWork()
        {
            //Handle the ConfigurationUploadCompleted event to get notified when the configuration 
            //has been uploaded to the server
            EventHandler<DataTransferCompletedEventArgs> hnd = null;
            // Removes itself after the first completion that belongs to this worker, so a worker
            // that is started again does not stack handlers.
            hnd = (sender, args) =>
            {
                // The client raises this event for every configuration upload. The reference check
                // against the user state passed to UploadConfigurationAsync filters out the
                // others.
                if (args.UserState != this)
                {
                    return;
                }

                this.ServerClient.ConfigurationUploadCompleted -= hnd;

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
            this.ServerClient.ConfigurationUploadCompleted += hnd;
            // The handler is subscribed before the call, so an early completion still reaches it.
            this.ServerClient.UploadConfigurationAsync(this.DataToUpload,
                new DataTransferProgressAndCancellationDelegate((dd) =>
                {
                    bool cancel = (this.WorkStatus == WorkItemStatus.Cancelling);
                    this.Progress = dd.TransferredPercentage ?? 0.5;

                    // A cancel request finishes the item here, and returning true asks the upload
                    // to stop.
                    if (cancel)
                    {
                        this.DoCancelOrFinish();
                    }
                    return cancel;
                }), this);
        }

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
    }

    //Configuration Download Worker
    public class AlarmServerConfigurationDownloadWorker : WorkItemBase
    {
        public AlarmServerClient ServerClient
        {
            get;
            private set;
        }

        public ServerConfiguration Data
        {
            get;
            private set;
        }

        #region Constructor 
        
      
        /// <summary>
        /// Creates a configuration download worker item.
        /// </summary>
        /// <param name="client">A connected client used for downloading</param> 
        public AlarmServerConfigurationDownloadWorker(AlarmServerClient client)
        {
            this.ServerClient = client;

            WorkItemName = DataModel.Resources.ServerClientWorker.AlarmServerConfiguration;
            WorkItemStateDescription = DataModel.Resources.ServerClientDownloadWorker.DownloadingDataFromServer;
        }
        #endregion DefaultConstructor


        protected void DoWork()
        {
            // An exception while subscribing or starting the download is reported, and the item is
            // finished at once.
            try
            {
                //Handle the ConfigurationDownloadCompleted event to get notified when the file 
                //has been downloaded from the server
                EventHandler<ConfigurationDownloadCompletedEventArgs> hnd = null;
                hnd = (sender, args) =>
                {
                    if (args.UserState != this)
                    {
                        return;
                    }

                    this.ServerClient.ConfigurationDownloadCompleted -= hnd;

                    if (args.Error != null)
                    {
                        this.ReportError(args.Error);
                    }

                    // Data is taken from the event even when an error was reported.
                    this.Data = args.Configuration;
                    this.Progress = 1;
                    this.DoCancelOrFinish();
                };

                //Subscribe to server event and start the actual download
                this.ServerClient.ConfigurationDownloadCompleted += hnd;
                // Passes this worker as user state so the completion handler can tell its own
                // download apart from others.
                this.ServerClient.DownloadConfigurationAsync(
                    new DataTransferProgressAndCancellationDelegate((dd) => 
                    {
                        // Only reports the cancel request and does not finish the item itself.
                        bool cancel = this.WorkStatus == WorkItemStatus.Cancelling;
                        Progress = dd.TransferredPercentage ?? 0.5;
                        return cancel;
                    }), this);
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
    }
 
}
