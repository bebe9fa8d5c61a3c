/*
 * Runs as a work item that downloads a domain server configuration on a background task. It
 * exposes the raw result as Data and a parsed form, built on first use, as ParsedData. StartCore
 * must run before either property is read. A continuation reports any failure and finishes the
 * work item, and AfterCancelOrFinish then picks the status text from whether an error was
 * reported.
 */
using System;
using System.Threading.Tasks;
using RALROVO.ApplicationModel;
using RALROVO.AlarmServer.DataModel.Resources;
using RALROVO.Dialogs.Wpf;
using System.ServiceModel;

namespace RALROVO.AlarmServer.ApplicationModel
{
	public class DomainServerConfigurationDownloadWorker : WorkItemBase
	{

		public DomainServerConfigurationDownloadWorker(ServerIdentity identity)
		{
            this.ServerIdentity = identity;

            // Passing true makes the Lazy thread-safe, so the parse from Data runs only once, on
            // the first read of ParsedData.
            this.m_ParsedData = new Lazy<DataModel.Data.DomainServerConfiguration>(() => { return new DataModel.Data.DomainServerConfiguration(Data); }, true);
			WorkItemName = ServerClientWorker.UsersDefinitions;
			WorkItemStateDescription = DataModel.Resources.ServerClientDownloadWorker.DownloadingDataFromServer;
		}

		public DataModel.Core.DomainServerConfiguration Data
		{
			get
			{
				// Task.Result blocks until the download task ends and throws an AggregateException
				// if the task faulted.
				return m_Task.Result;
			}
		}

		public DataModel.Data.DomainServerConfiguration ParsedData
		{
			get
			{
				return m_ParsedData.Value;
			}
		}

        public ServerIdentity ServerIdentity { get; private set; }

		private Task<DataModel.Core.DomainServerConfiguration> m_Task;
		private Lazy<DataModel.Data.DomainServerConfiguration> m_ParsedData;

		protected override void StartCore()
		{
			TaskFactory<DataModel.Core.DomainServerConfiguration> taskFactory = new TaskFactory<DataModel.Core.DomainServerConfiguration>();
            
            m_Task = taskFactory.StartNew(() => 
			{
                NetTcpBinding binding = new NetTcpBinding();
                binding.Security.Mode = SecurityMode.None;

                var configuration = DataModel.Core.DomainServerConfiguration.DownloadData(
                    ServerIdentity.Address,
                    ServerIdentity.UserName, 
                    ServerIdentity.Password);
				// A null result is reported as an error but still returned, so Data is null
				// afterwards.
				if (configuration == null)
				{
					ReportError(new ApplicationException("cannot download domain server information"));
				}

				return configuration;
			});

			// The continuation catches exceptions thrown inside the task, which the task body
			// itself does not handle. It finishes the work once the task has ended, so a finish
			// listener can read Data.
			m_Task.ContinueWith((task) =>
			{
				if (task.Exception != null)
				{
					ReportError(task.Exception);
				}

				// Runs whether or not the task failed, so the work item always reaches its
				// finished state.
				DoCancelOrFinish();
			});
		}

		protected override void AfterCancelOrFinish()
		{
			// Relies on the Error that ReportError recorded, either from a null result or from the
			// task's exception.
			if (Error != null)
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
