/*
 * Orders alarm sequences by RiseDateTime, then Name, then FullName, each descending.
 */
using System;
using System.Collections.Generic;
using RALROVO.AlarmServer.DataModel.Data;

namespace RALROVO.AlarmServer.UserControls
{
    public class HistoryGroupSortTypeComparer : IComparer<AlarmSequence>
    {
        public int Compare(AlarmSequence x, AlarmSequence y)
        {
            int result = x.RiseDateTime.CompareTo(y.RiseDateTime);

            if (result == 0)
                result = x.Name.CompareTo(y.Name);

            if (result == 0)
                result = x.FullName.CompareTo(y.FullName);

            // Negation reverses every key: a sequence that rose later comes first, and equal rise
            // times fall to reverse alphabetical Name.
            return -result;
        }
    }
}
