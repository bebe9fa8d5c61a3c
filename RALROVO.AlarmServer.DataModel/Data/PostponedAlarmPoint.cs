/*
 * Records an alarm point together with the UTC time at which it should be raised again, a time
 * fixed when the object is created.
 */
using System;

namespace RALROVO.AlarmServer.DataModel.Data
{
    public class PostponedAlarmPoint
    {
        #region properties

        private DateTime m_NextRaiseTime;

        public DateTime NextRaiseTime
        {
            get { return m_NextRaiseTime; }
            private set { m_NextRaiseTime = value; }
        }

        private AlarmPoint m_AlarmPoint;

        public AlarmPoint AlarmPoint
        {
            get { return m_AlarmPoint; }
            private set { m_AlarmPoint = value; }
        }
        #endregion properties

        #region Constructors

        public PostponedAlarmPoint(AlarmPoint alarmPoint, PostponeTime postponeTime)
        {
            AlarmPoint = alarmPoint;


            // The offset is added to DateTime.UtcNow at construction; for example, TenMinutes at
            // 12:00 UTC gives 12:10 UTC. Any other PostponeTime value leaves NextRaiseTime at
            // default(DateTime), which is DateTime.MinValue.
            switch (postponeTime)
            {
                case PostponeTime.FiveMinutes:
                    NextRaiseTime = DateTime.UtcNow.AddMinutes(5);
                    break;
                case PostponeTime.TenMinutes:
                    NextRaiseTime = DateTime.UtcNow.AddMinutes(10);
                    break;
                case PostponeTime.FifteenMinutes:
                    NextRaiseTime = DateTime.UtcNow.AddMinutes(15);
                    break;
                case PostponeTime.ThirtyMinutes:
                    NextRaiseTime = DateTime.UtcNow.AddMinutes(30);
                    break;
                case PostponeTime.OneHour:
                    NextRaiseTime = DateTime.UtcNow.AddHours(1);
                    break;
                default:
                    break;
            }
        }
        #endregion Constructors
    }
}
