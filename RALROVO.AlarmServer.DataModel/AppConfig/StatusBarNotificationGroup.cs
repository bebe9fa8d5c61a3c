/*
 * Turns a configuration group element into a name plus a new list with one AlarmPoint copy for
 * each configured alarm point.
 */
using System.Collections.Generic;

namespace RALROVO.AlarmServer.DataModel.AppConfig
{
    public class StatusBarNotificationGroup
    {
        private string m_Name;
        private List<AlarmPoint> m_AlarmPoints;

        public string Name 
        { 
            get { return m_Name; }
            set { m_Name = value; }
        }

        public List<AlarmPoint> AlarmPoints
        {
            get { return m_AlarmPoints; }
            // The private setter means callers can edit the list's contents but cannot replace the
            // list.
            private set { m_AlarmPoints = value; }
        }

        public StatusBarNotificationGroup(RALROVO.AlarmServer.DataModel.AppConfig.ConfigElements.StatusBarNotificationGroup notificationGroup)
        {
            Name = notificationGroup.Name;

            AlarmPoints = new List<AlarmPoint>();
            // The explicit loop type casts each enumerated configuration element; the copies keep
            // the collection's enumeration order.
            foreach (RALROVO.AlarmServer.DataModel.AppConfig.ConfigElements.AlarmPoint alarmPoint in notificationGroup.AlarmPoints)
            {
                AlarmPoints.Add(new AlarmPoint(alarmPoint));
            }
        }
    }
}
