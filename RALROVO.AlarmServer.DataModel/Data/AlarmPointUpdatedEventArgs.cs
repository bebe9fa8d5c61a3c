/*
 * Event data that wraps a single AlarmPoint; unlike the record event data, the point can be
 * replaced after construction through its setter.
 */
using System;

namespace RALROVO.AlarmServer.DataModel.Data
{
	public class AlarmPointUpdatedEventArgs : EventArgs
	{
		private AlarmPoint m_AlarmPoint;

		public AlarmPoint AlarmPoint
		{
			get
			{
				return m_AlarmPoint;
			}
			set
			{
				m_AlarmPoint = value;
			}
		}

		public AlarmPointUpdatedEventArgs(AlarmPoint alarmPoint)
		{
			m_AlarmPoint = alarmPoint;
		}
	}
}
