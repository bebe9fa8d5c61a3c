/*
 * Reports every pair of alarm points as equal, so sorting with it imposes no order of its own.
 */
using System.Collections.Generic;
using RALROVO.AlarmServer.DataModel.Data;

namespace RALROVO.AlarmServer.UserControls
{
    public class AlarmPointComparer : IComparer<AlarmPoint>
    {
        public int Compare(AlarmPoint x, AlarmPoint y)
        {
            return 0;
        }
    }
}
