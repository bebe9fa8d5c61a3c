/*
 * Orders alarm sequences by the generic state of their last alarm point, then by last change time,
 * then Name, then FullName, and negates the result so every key sorts descending.
 */
using System;
using System.Collections.Generic;
using RALROVO.AlarmServer.DataModel.Data;

namespace RALROVO.AlarmServer.UserControls
{
    public class ActualAlarmsGroupSortTypeComparer : IComparer<AlarmSequence>
    {
        public int Compare(AlarmSequence x, AlarmSequence y)
        {
            //nejvyssi priorita je ve stupu alarmu
            int result = x.LastAlarmPoint.GenericState.CompareTo(y.LastAlarmPoint.GenericState);

            if (result == 0)
                result = x.LastChangeDateTime.CompareTo(y.LastChangeDateTime);

            if (result == 0)
                result = x.Name.CompareTo(y.Name);

            if (result == 0)
                result = x.FullName.CompareTo(y.FullName);

            // Negating flips all four keys together: of two sequences in the same state, the one
            // changed later sorts first.
            return -result;
        }
    }
}
