/*
 * Builds the run-time status bar settings by wrapping each configured notification group in a
 * StatusBarNotificationGroup, which in turn copies its alarm points. The result is a two-level
 * tree of plain lists.
 */
using System.Collections.Generic;
namespace RALROVO.AlarmServer.DataModel.AppConfig
{
    public class StatusBarSettings
    {
        private List<StatusBarNotificationGroup> m_NotificationGroups;

        public List<StatusBarNotificationGroup> NotificationGroups
        {
            get { return m_NotificationGroups; }
            // The private setter keeps the list fixed after construction, while callers may still
            // add or remove groups.
            private set { m_NotificationGroups = value; }
        }

        public StatusBarSettings(RALROVO.AlarmServer.DataModel.AppConfig.ConfigElements.StatusBarSettings statusBarSettings)
        {
            NotificationGroups = new List<StatusBarNotificationGroup>();

            foreach (RALROVO.AlarmServer.DataModel.AppConfig.ConfigElements.StatusBarNotificationGroup notificationGroup in statusBarSettings.NotificationGroups)
            {
                NotificationGroups.Add(new StatusBarNotificationGroup(notificationGroup));
            }
        }
    }
}
