/*
 * Tells history-sourced alarm record updates apart from online ones.
 */
namespace RALROVO.AlarmServer.DataModel.Data
{
    public enum AlarmRecordUpdateType
    {
        History,
        Online
    }
}
