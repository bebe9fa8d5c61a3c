/*
 * Time range choices: an explicit from-to range, an open start, or a recent period.
 */
namespace RALROVO.AlarmServer.DataModel
{
    public enum TimePeriod
    {
        FromTo,
        From,
        LastHour,
        LastDay,
        LastWeek,
        LastMonth,
        LastYear 
    }
}
