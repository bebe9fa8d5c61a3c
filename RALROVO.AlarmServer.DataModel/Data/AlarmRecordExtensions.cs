/*
 * Builds a record key by appending the client change time in ticks directly to the record's Id.
 */
using RALROVO.AlarmServer.Shared;

namespace RALROVO.AlarmServer.DataModel.Data
{
	public static class AlarmRecordExtensions
	{
		public static string GetUniqueId(this AlarmRecord alarmRecord)
		{
			return alarmRecord.Id + alarmRecord.ClientChangeTime.Ticks.ToString();
		}
	}
}
