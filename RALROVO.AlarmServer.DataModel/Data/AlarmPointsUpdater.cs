/*
 * Keeps a client connection to an alarm server in step with local state. A background thread
 * repeatedly uploads queued alarm record changes and metadata changes, then polls the server for
 * changed alarm states and raises AlarmRecordUpdatedEvent for each one. Callers put outgoing work
 * into SetRecordsQueue and SetMetadataQueue, and the thread drains them by taking a snapshot under
 * each collection's SyncRoot lock. Start and Stop toggle the active flag inherited from
 * DataModelBase, which the loop checks on each pass together with whether it is still the current
 * update thread. History queries run separately through the client's async calls, and their
 * completions feed the same event with the History update type.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Threading;

using RALROVO.Core.Access.Server;
using RALROVO.Core.Collections.Tree;

using RALROVO.AlarmServer.ServerAccess;
using RALROVO.AlarmServer.Shared;
using RALROVO.AlarmServer.Shared.Data;

using RALROVO.DataModel;

namespace RALROVO.AlarmServer.DataModel.Data
{
	public class AlarmPointsUpdater : DataModelBase, IDisposable
	{
		#region private Members

		private const string UPDATE_THREAD_NAME = "AlarmPointsUpdater - refresh thread";
		/// <summary>
		/// Pause between polling passes in milliseconds, passed straight to Thread.Sleep; 1000
		/// gives one pass per second plus the time the pass itself takes.
		/// </summary>
		private const Int32 DEFAULT_REFRESH_PERIOD = 1000;
		private const Int32 RECONNECT_TIMEOUT = 5000;
		private const Boolean DEFAULT_RECONNECT = true;

		private Int32 m_RefreshPeriod = DEFAULT_REFRESH_PERIOD;
		private Boolean m_Reconnect = DEFAULT_RECONNECT;

		private ConnectionState m_ConnectionState;
		private ObservableCollection<SetMetadataItemCouple> m_SetMetadataQueue = new ObservableCollection<SetMetadataItemCouple>();
		private ObservableCollection<AlarmRecord> m_SetRecordsQueue = new ObservableCollection<AlarmRecord>();

		private Thread m_UpdateThread;
		private AlarmServerClient m_AlarmServerClient;
		#endregion //-> Private Members

		#region Public Properties

		/// <summary>
		/// The update thread reads this on every sleep, so a new value takes effect from the next
		/// pause without a restart.
		/// </summary>
		public Int32 RefreshPeriod
		{
			get
			{
				return m_RefreshPeriod;
			}
			set
			{
				Object pv = m_RefreshPeriod;
				m_RefreshPeriod = value;
				RaisePropertyChanged("RefreshPeriod", pv);
			}
		}
		public Boolean Reconnect
		{
			get
			{
				return m_Reconnect;
			}
			set
			{
				Object pv = m_Reconnect;
				m_Reconnect = value;
				RaisePropertyChanged("Reconnect", pv);
			}
		}
		/// <summary>
		/// Assigned from the update thread as well as from the constructor, so change notifications
		/// can be raised on the background thread.
		/// </summary>
		public ConnectionState ConnectionState
		{
			get
			{
				return m_ConnectionState;
			}
			set
			{
				Object pv = m_ConnectionState;
				m_ConnectionState = value;
				RaisePropertyChanged("ConnectionState", pv);
			}
		}

		#endregion //-> Public Properties

		#region Public Constructors

		/// <summary>
		/// Only builds the client and reports Disconnected; nothing contacts the server until
		/// Start.
		/// </summary>
		public AlarmPointsUpdater(ServerIdentity alarmServerIdentity)
		{
			InitializeAlarmServerClient(alarmServerIdentity);
			SetConnectionState(false, Resources.AlarmPointsRecordUpdater.Disconnected);
		}

		#endregion //--> Public Constructors

		#region Init.

		private void InitializeAlarmServerClient(ServerIdentity alarmServerIdentity)
		{
			m_AlarmServerClient = new AlarmServerClient("AlarmServerAccess", new Uri(alarmServerIdentity.Uri), true);
			// The credentials are set on the client before any call is made, and the password text
			// is sent with plain-text encoding.
			RALROVO.Core.Access.Client.ServerCredentials credentials = new RALROVO.Core.Access.Client.ServerCredentials()
			{
				Name = alarmServerIdentity.Name,
				Password = alarmServerIdentity.Password.Text,
				PasswordEncoding = RALROVO.Core.Access.Server.PasswordEncoding.PlainText,
			};
			m_AlarmServerClient.Credentials = credentials;

			m_AlarmServerClient.GetHistoryOfAlarmPointCompleted += new EventHandler<CompleteGetChangedItemsCompletedEventArgs<AlarmRecord>>(m_AlarmServerClient_GetHistoryOfAlarmPointCompleted);
			m_AlarmServerClient.GetHistoryOnPathCompleted += new EventHandler<CompleteGetChangedItemsCompletedEventArgs<AlarmRecord>>(m_AlarmServerClient_GetHistoryOnPathCompleted);
		}

		/// <summary>
		/// When a history call fails, its result is not read and no record events are raised for
		/// it.
		/// </summary>
		private void m_AlarmServerClient_GetHistoryOnPathCompleted(object sender, CompleteGetChangedItemsCompletedEventArgs<AlarmRecord> e)
		{
			if (e.Error != null)
			{
				return;
			}
			GetHistoryCallbackHandler(e.Result);
		}

		private void m_AlarmServerClient_GetHistoryOfAlarmPointCompleted(object sender, CompleteGetChangedItemsCompletedEventArgs<AlarmRecord> e)
		{
			if (e.Error != null)
			{
				return;
			}
			GetHistoryCallbackHandler(e.Result);
		}

		#endregion //-> Init.

		#region Public Methods

		/// <summary>
		/// Does nothing when already active. Otherwise it creates a fresh thread each time, which
		/// makes any older thread that is still finishing a pass exit at its next loop check.
		/// </summary>
		public void Start()
		{
			if (IsActive)
			{
				return;
			}
			Activate();
			InitializeUpdateThread();
			m_UpdateThread.Start();
		}

		public void Stop()
		{
			if (!IsActive)
			{
				return;
			}
			Deactivate();
		}

		#endregion //-> Public Methods

		#region Private Threading Methods

		private void InitializeUpdateThread()
		{
			m_UpdateThread = new Thread(updateThread_DoWork);
			m_UpdateThread.Name = UPDATE_THREAD_NAME;
			// A background thread does not keep the process alive at exit.
			m_UpdateThread.IsBackground = true;
		}

		private void updateThread_DoWork()
		{
			try
			{
				// Both conditions are checked again once per pass. After Stop, or after a later
				// Start has replaced m_UpdateThread, the thread leaves only once its current
				// uploads, poll and sleep are done.
				while (IsActive && m_UpdateThread == Thread.CurrentThread)
				{
					//Upload...
					UploadRecords(m_AlarmServerClient);
					UploadMetadata(m_AlarmServerClient);

					//Get Alarms
					DownloadRecords(m_AlarmServerClient);

					// This line runs only after a pass that threw no exception, so Updating means
					// the last round trip succeeded.
					SetConnectionState(true, Resources.AlarmPointsRecordUpdater.Updating);
					Thread.Sleep(m_RefreshPeriod);
				}
			}
			catch
			{
				// Any exception from the uploads or the poll ends the loop; the upload methods
				// have already put the unsent items back in their queues.
				SetConnectionState(false, Resources.AlarmPointsRecordUpdater.ConnectionError);
			}
			// This runs after a normal stop and after an error, so the final state is always
			// Disconnected, unless a later Start has replaced this thread.
			if (m_UpdateThread == Thread.CurrentThread)
			{
				SetConnectionState(false, Resources.AlarmPointsRecordUpdater.Disconnected);
				Stop();
			}
		}

		private void SetConnectionState(Boolean isConnected, String message)
		{
			ConnectionState = new ConnectionState(isConnected, message); 
		}

		#endregion //-> Private Threading Methods

		#region Public Methods

		/// <summary>
		/// Stops polling and clears the pending record uploads; the history handlers stay attached
		/// to the client.
		/// </summary>
		public void Dispose()
		{
			Stop();
			SetRecordsQueue.Clear();
		}

		/// <summary>
		/// Both GetHistory overloads return at once, and their results arrive later through the
		/// completed handlers as History updates.
		/// </summary>
		public void GetHistory(String treeId, String path, DateTime from, DateTime to)
		{
			TreeHistoryDefinition alarmPointHistoryDefinition = new TreeHistoryDefinition(new PathDefinition(treeId, path), from, to);
			m_AlarmServerClient.GetHistoryOnPathAsync(alarmPointHistoryDefinition);
		}

		public void GetHistory(String id, DateTime from, DateTime to)
		{
			AlarmPointHistoryDefinition alarmPointHistoryDefinition = new AlarmPointHistoryDefinition(id, from, to);
			m_AlarmServerClient.GetHistoryOfAlarmPointAsync(alarmPointHistoryDefinition);
		}

		/// <summary>
		/// Raises one event per record and stops after the first record's event if the updater is
		/// not active. Pacing: count reaches 100 at the 101st record, so the first 100 ms pause
		/// comes after 101 events and later pauses come after every 100.
		/// </summary>
		private void GetHistoryCallbackHandler(AlarmRecord[] alarmRecords)
		{
			if (alarmRecords.Length > 0)
			{
				Int32 count = 0;
				foreach (AlarmRecord alarmRecord in alarmRecords)
				{
					// SpecifyKind marks the server timestamps as UTC without shifting their
					// values, so later local-time conversions treat them correctly.
					alarmRecord.ClientChangeTime = DateTime.SpecifyKind(alarmRecord.ClientChangeTime, DateTimeKind.Utc);
					alarmRecord.ServerReceptionTime = DateTime.SpecifyKind(alarmRecord.ServerReceptionTime, DateTimeKind.Utc);

					OnAlarmRecordUpdated(new AlarmRecordUpdatedEventArgs(alarmRecord, AlarmRecordUpdateType.History));
					if (!IsActive)
					{
						return;
					}
					if (count == 100) //let process UI commands..
					{
						Thread.Sleep(100);
						count = 0;
					}
					count++;
				}
			}
		}

		#endregion Public Methods

		#region SetMetadata Queue..

		public ObservableCollection<SetMetadataItemCouple> SetMetadataQueue
		{
			get
			{
				return m_SetMetadataQueue;
			}
		}

		public event EventHandler<MetadataUpdatedEventArgs> MetadataUpdatedEvent;
		private void OnMetadataUpdated(MetadataUpdatedEventArgs e)
		{
			if (MetadataUpdatedEvent != null)
			{
				MetadataUpdatedEvent(this, e);
			}
		}

		private void UploadMetadata(AlarmServerClient alarmServerClient)
		{
			// The Count check runs outside the lock, so an empty queue costs no locking.
			if (SetMetadataQueue.Count > 0)
			{
				System.Console.WriteLine("[UPLOAD METADATA CHANGES] - UploadChanges");

				List<SetMetadataItemCouple> list = null;
				// The copy and the clear happen inside one lock, so items added by code that holds
				// the same SyncRoot lock are neither lost nor sent twice.
				lock (((System.Collections.ICollection)this.SetMetadataQueue).SyncRoot)
				{
					list = new List<SetMetadataItemCouple>(this.SetMetadataQueue);
					this.SetMetadataQueue.Clear();
				}
				if (list != null)
				{
					int sent = 0;
					try
					{
						foreach (SetMetadataItemCouple item in list)
						{
							// One call per queued item. If a call throws, that item is dropped and
							// the rest of this snapshot goes back to the front of the queue.
							sent++;
							alarmServerClient.SetMetadata(item.PathDefinition, item.MetadataItems.ToArray());
						}
					}
					catch
					{
						lock (((System.Collections.ICollection)this.SetMetadataQueue).SyncRoot)
						{
							// Example: with five items where the third call throws, sent is 3, so
							// indices 4 and then 3 are inserted at position 0. This leaves the
							// fourth and fifth items at the front in their original order, ahead
							// of anything queued in the meantime.
							for (int i = list.Count - 1; i >= sent; i--)
							{
								this.SetMetadataQueue.Insert(0, list[i]);
							}
						}
						// Rethrowing ends the update loop, so the later uploads and the poll are
						// skipped for this pass.
						throw;
					}
				}
			}
		}
		#endregion //-> SetMetadata Queue..

		#region SetRecords Queue..

		public ObservableCollection<AlarmRecord> SetRecordsQueue
		{
			get
			{
				return m_SetRecordsQueue;
			}
		}

		public event EventHandler<AlarmRecordUpdatedEventArgs> AlarmRecordUpdatedEvent;
		private void OnAlarmRecordUpdated(AlarmRecordUpdatedEventArgs e)
		{
			if (AlarmRecordUpdatedEvent != null)
			{
				AlarmRecordUpdatedEvent(this, e);
			}
		}
	
		/// <summary>
		/// Records are sent before metadata and before the poll, with one synchronous
		/// SetAlarmChange call per record.
		/// </summary>
		private void UploadRecords(AlarmServerClient alarmServerClient)
		{
			if (SetRecordsQueue.Count > 0)
			{
				List<AlarmRecord> list = null;
				lock (((System.Collections.ICollection)this.SetRecordsQueue).SyncRoot)
				{
					list = new List<AlarmRecord>(this.SetRecordsQueue);
					this.SetRecordsQueue.Clear();
				}
				if (list != null)
				{
					int sent = 0;
					try
					{
						foreach (AlarmRecord module in list)
						{
							// As with metadata: a record that throws is dropped and the rest of
							// this snapshot goes back to the front of the queue.
							sent++;
							alarmServerClient.SetAlarmChange(module);
						}
					}
					catch
					{
						lock (((System.Collections.ICollection)this.SetRecordsQueue).SyncRoot)
						{
							for (int i = list.Count - 1; i >= sent; i--)
							{
								this.SetRecordsQueue.Insert(0, list[i]);
							}
						}
						throw;
					}
				}
			}
		}

		private void DownloadRecords(AlarmServerClient alarmServerClient)
		{
			// This is a synchronous call on the update thread, so a slow server delays the next
			// pass by the full length of the call.
			IList<AlarmRecord> alarmRecords = alarmServerClient.GetChangedStates((AdditionalParameter[])null);
			if (alarmRecords.Count > 0)
			{
				Int32 count = 0;
				foreach (AlarmRecord alarmRecord in alarmRecords)
				{
					alarmRecord.ClientChangeTime = DateTime.SpecifyKind(alarmRecord.ClientChangeTime, DateTimeKind.Utc);
					alarmRecord.ServerReceptionTime = DateTime.SpecifyKind(alarmRecord.ServerReceptionTime, DateTimeKind.Utc);

					OnAlarmRecordUpdated(new AlarmRecordUpdatedEventArgs(alarmRecord, AlarmRecordUpdateType.Online));
					if (!IsActive)
					{
						return;
					}
					// Same pacing as the history handler but with 10 ms pauses: the first comes
					// after 101 events, then one after every 100.
					if (count >= 100) //let process UI commands..
					{
						Thread.Sleep(10);
						count = 0;
					}
					count++;
				}
			}
		}

		#endregion //-> SetRecords Queue..
	}
}
