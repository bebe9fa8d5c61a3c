/*
 * Tracks the alarm points listed in one StatusBarNotificationGroup and condenses their states into
 * a single SummaryAlarmState. Update resolves the group's configured point ids against the server
 * configuration. It then moves event subscriptions from the previous points to the current ones
 * and computes an initial summary. After that, every AlarmPointUpdatedEvent from any member point
 * recomputes the summary over the whole list, so the summary always reflects the most severe
 * member state.
 */
using System;
using System.ComponentModel;
using RALROVO.AlarmServer.DataModel.AppConfig;
using RALROVO.AlarmServer.DataModel.Data;
using System.Collections.ObjectModel;
using State = RALROVO.AlarmServer.Shared.Data.State;

namespace RALROVO.AlarmServer.DataModel.View
{
    public class NotificationGroup : INotifyPropertyChanged
    {
        private StatusBarNotificationGroup m_NotificationGroup;
		private ObservableCollection<Data.AlarmPoint> m_AlarmPoints;
		/// <summary>
		/// Replaced wholesale on each recalculation and raised through PropertyChanged.
		/// </summary>
		private AlarmState m_SummaryAlarmState;

		public string Name
		{
			get { return m_NotificationGroup.Name; }
		}

		public ObservableCollection<Data.AlarmPoint> AlarmPoints
		{
			get { return m_AlarmPoints;	}
			private set
			{
				m_AlarmPoints = value;
				RaisePropertyChanged("AlarmPoints");
			}
		}

		public AlarmState SummaryAlarmState
		{
			get { return m_SummaryAlarmState; }
			private set
			{
				m_SummaryAlarmState = value;
				RaisePropertyChanged("SummaryAlarmState");
			}
		}

		public NotificationGroup(StatusBarNotificationGroup notificationGroup)
		{
			m_NotificationGroup = notificationGroup;
		}

		/// <summary>
		/// Call again whenever the configuration changes; each call builds a fresh list and swaps
		/// it in.
		/// </summary>
		public void Update(Data.AlarmServerConfiguration alarmServerConfiguration)
		{
			ObservableCollection<Data.AlarmPoint> alarmPoints = new ObservableCollection<Data.AlarmPoint>();

			// Unsubscribes every point of the previous list first, so points dropped from the
			// group no longer trigger recalculation.
			if (m_AlarmPoints != null)
			{
				foreach (Data.AlarmPoint oldAlarmPoint in m_AlarmPoints)
				{
					oldAlarmPoint.AlarmPointUpdatedEvent -= ap_AlarmPointUpdatedEvent;
				}
			}

			foreach (AppConfig.AlarmPoint guiAlarmPoint in m_NotificationGroup.AlarmPoints)
			{
				// Configured ids missing from the server configuration are skipped silently, so
				// the list can be shorter than the group definition.
				if (alarmServerConfiguration.AlarmPoints.ContainsKey(guiAlarmPoint.Id))
				{
					Data.AlarmPoint dataAlarmPoint = alarmServerConfiguration.AlarmPoints.GetValue(guiAlarmPoint.Id);
					alarmPoints.Add(dataAlarmPoint);
                    // Any earlier subscription is removed first, so the handler runs once for each update.
                    dataAlarmPoint.AlarmPointUpdatedEvent -= new EventHandler<AlarmPointUpdatedEventArgs>(ap_AlarmPointUpdatedEvent);
                    dataAlarmPoint.AlarmPointUpdatedEvent += ap_AlarmPointUpdatedEvent;
				}
			}
			AlarmPoints = alarmPoints;
			// Invokes the handler directly with null event arguments to compute the summary once
			// for the new list, since no point event may arrive for a while.
			ap_AlarmPointUpdatedEvent(this, null);
		}

        /// <summary>
        /// Starts from ok and raises the running state whenever a point's priority is higher,
        /// mapping the winning priority back to a state. Example: a memory point (111) lifts ok (0)
        /// to memory, and a later active unacknowledged point (666) lifts it to active; an unknown
        /// point (7) afterwards changes nothing. An empty list leaves the summary at ok.
        /// </summary>
        private void ap_AlarmPointUpdatedEvent(object sender, AlarmPointUpdatedEventArgs e)
        {
            AlarmState newGlobalState = AlarmState.GetWrapper(State.Ok);
            foreach (Data.AlarmPoint ap in AlarmPoints)
            {
                int curApStatePriority = GetAlarmStatePriority(ap.GenericState);
                // The running state is ranked by the same priority function as the points, so only
                // a strictly higher priority replaces it.
                if (GetAlarmStatePriority(newGlobalState) < curApStatePriority)
                {
                    switch (curApStatePriority)
                    {
                        case 666:
                            newGlobalState = AlarmState.GetWrapper(State.Active);
                            break;
                        case 333:
                            newGlobalState = AlarmState.GetWrapper(State.Acknowledged);
                            break;
                        case 111:
                            newGlobalState = AlarmState.GetWrapper(State.Memory);
                            break;
                        case 7:
                            newGlobalState = AlarmState.GetWrapper(State.Unknown);
                            break;
                        default:
                            newGlobalState = AlarmState.GetWrapper(State.Ok);
                            break;

                    }
                }
            }

            SummaryAlarmState = newGlobalState;

        }

        /// <summary>
        /// Maps a state to a rank: active and unacknowledged 666, active and acknowledged 333,
        /// memory 111, unknown 7, otherwise 0. Only the order of these values matters; the switch
        /// above maps each back to its state. The checks run top down, so an active state ranks by
        /// its acknowledgement whatever its other flags are.
        /// </summary>
        private int GetAlarmStatePriority(AlarmState alarmState)
        {
            if (alarmState.IsActive && !alarmState.IsAcknowledged)
            {
                return 666;
            }
            else if (alarmState.IsActive && alarmState.IsAcknowledged)
            {
                return 333;
            }
            else if (alarmState.IsMemory)
            {
                return 111;
            }
            else if (alarmState.IsUnknown)
            {
                return 7;
            }
            else
            {
                return 0;
            }
        }

		#region INotifyPropertyChanged Member

		public event PropertyChangedEventHandler PropertyChanged;

		/// <summary>
		/// Copies nothing; the event is raised only when at least one handler is attached.
		/// </summary>
		private void RaisePropertyChanged(string propertyName)
		{
			if (PropertyChanged != null)
			{
				PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
			}
		}

		#endregion
    }
}
