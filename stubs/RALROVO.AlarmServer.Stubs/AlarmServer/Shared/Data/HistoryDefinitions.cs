// Stand-in for the alarm server's shared contracts (RALROVO.AlarmServer.Shared.Data), a host library that is not rebuilt.

using System;
using RALROVO.Core.Collections.Tree;

namespace RALROVO.AlarmServer.Shared.Data
{
    /// <summary>
    /// Asks for the records of the alarm points at a place in an alarm tree between two times (UTC, both included).
    /// </summary>
    public class TreeHistoryDefinition
    {
        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="pathDefinition">the tree and the path in it</param>
        /// <param name="from">first time</param>
        /// <param name="to">last time</param>
        public TreeHistoryDefinition(PathDefinition pathDefinition, DateTime from, DateTime to)
        {
            PathDefinition = pathDefinition;
            From = from;
            To = to;
        }

        /// <summary>
        /// The tree and the path in it.
        /// </summary>
        public PathDefinition PathDefinition { get; private set; }

        /// <summary>
        /// First time.
        /// </summary>
        public DateTime From { get; private set; }

        /// <summary>
        /// Last time.
        /// </summary>
        public DateTime To { get; private set; }
    }

    /// <summary>
    /// Asks for the records of one alarm point between two times (UTC, both included).
    /// </summary>
    public class AlarmPointHistoryDefinition
    {
        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="alarmPointId">the alarm point's id</param>
        /// <param name="from">first time</param>
        /// <param name="to">last time</param>
        public AlarmPointHistoryDefinition(string alarmPointId, DateTime from, DateTime to)
        {
            AlarmPointId = alarmPointId;
            From = from;
            To = to;
        }

        /// <summary>
        /// The alarm point's id.
        /// </summary>
        public string AlarmPointId { get; private set; }

        /// <summary>
        /// First time.
        /// </summary>
        public DateTime From { get; private set; }

        /// <summary>
        /// Last time.
        /// </summary>
        public DateTime To { get; private set; }
    }

    /// <summary>
    /// An extra parameter of a request for changed states. The callers pass none, and the stand-in takes none.
    /// </summary>
    public class AdditionalParameter
    {
    }
}
