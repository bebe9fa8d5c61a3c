/*
 * Carries one alarm record to AlarmRecordUpdatedEvent handlers, together with an update type that
 * tells whether the record came from the live poll (Online) or from a history query (History);
 * both values are fixed at construction.
 */
using System;

using RALROVO.AlarmServer.Shared;

namespace RALROVO.AlarmServer.DataModel.Data
{
	public class AlarmRecordUpdatedEventArgs : EventArgs
	{
		private AlarmRecord m_AlarmRecord;
		private AlarmRecordUpdateType m_UpdateType;

		public AlarmRecord AlarmRecord
		{
			get
			{
				return m_AlarmRecord;
			}
		}
		public AlarmRecordUpdateType UpdateType
		{
			get
			{
				return m_UpdateType;
			}
		}

		public AlarmRecordUpdatedEventArgs(AlarmRecord alarmRecord, AlarmRecordUpdateType updateType)
		{
			m_AlarmRecord = alarmRecord;
			m_UpdateType = updateType;
		}
	}
}
