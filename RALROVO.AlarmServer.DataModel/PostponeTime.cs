/*
 * Lists the fixed postpone durations, from five minutes to one hour.
 */
using RALROVO.Core.Extensions;

namespace RALROVO.AlarmServer.DataModel
{
    public enum PostponeTime
    {
        FiveMinutes,
        TenMinutes,
        FifteenMinutes,
        ThirtyMinutes,
        OneHour
    }
}
