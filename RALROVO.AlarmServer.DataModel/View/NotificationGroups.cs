/*
 * Keeps one NotificationGroup per status bar notification group in the current application
 * configuration, and refreshes all of them against an alarm server configuration.
 * SetAlarmServerConfiguration stores the configuration, subscribes to changes in its alarm point
 * collection, and runs an immediate refresh. Each later change to the alarm points refreshes every
 * group again.
 */
using System.Collections.ObjectModel;
using RALROVO.AlarmServer.Browser;
using RALROVO.AlarmServer.DataModel.AppConfig;
using RALROVO.AlarmServer.DataModel.Data;

namespace RALROVO.AlarmServer.DataModel.View
{
    public class NotificationGroups
    {
        private ObservableCollection<NotificationGroup> m_Groups;
        private Data.AlarmServerConfiguration m_AlarmServerConfiguration;

        public ObservableCollection<NotificationGroup> Groups
        {
            get { return m_Groups; }
            private set { m_Groups = value; }
        }

        public NotificationGroups()
        {
            Groups = new ObservableCollection<NotificationGroup>();

            // If the application configuration reports an error, Groups stays empty and later
            // refreshes do nothing.
            if (RALROVO.AlarmServer.Browser.AppConfig.Current.Error == true) return;

            foreach (StatusBarNotificationGroup group in RALROVO.AlarmServer.Browser.AppConfig.Current.StatusBarSettings.NotificationGroups)
            {
                Groups.Add(new NotificationGroup(group));
            }
        }

        public void SetAlarmServerConfiguration(Data.AlarmServerConfiguration alarmServerConfiguration)
        {
            m_AlarmServerConfiguration = alarmServerConfiguration;

            alarmServerConfiguration.AlarmPoints.CollectionChanged += AlarmPoints_CollectionChanged;

            // update groups
            UpdateGroups();
        }

        #region Event Handlers

        private void AlarmPoints_CollectionChanged(object sender, System.Collections.Specialized.NotifyCollectionChangedEventArgs e)
        {
            UpdateGroups();
        }

        /// <summary>
        /// Only reached after SetAlarmServerConfiguration has stored a configuration, since that
        /// method and the handler it subscribes are the only callers.
        /// </summary>
        private void UpdateGroups()
        {
            foreach (NotificationGroup group in Groups)
            {
                group.Update(m_AlarmServerConfiguration);
            }
        }

        #endregion
    }
}
