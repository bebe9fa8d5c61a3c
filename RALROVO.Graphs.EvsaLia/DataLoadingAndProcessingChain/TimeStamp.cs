#region

using System;

#endregion

namespace RALROVO.Graphs.EvsaLia.DataLoadingAndProcessingChain
{
    /// <summary>
    /// A time range, both ends included: in UTC where data is loaded and cached, in local time
    /// where the chart shows it.
    /// </summary>
    public class TimeStamp
    {
        private DateTime m_From;
        private DateTime m_To;
        private bool m_IsLocalTime;

        public DateTime From
        {
            get { return m_From; }
            set { m_From = value; }
        }

        public DateTime To
        {
            get { return m_To; }
            set { m_To = value; }
        }

        /// <summary>
        /// True when From and To are local times, false when they are UTC.
        /// </summary>
        public bool IsLocalTime
        {
            get { return m_IsLocalTime; }
            set { m_IsLocalTime = value; }
        }

        /// <summary>
        /// A range in UTC.
        /// </summary>
        public TimeStamp(DateTime from, DateTime to)
            : this(from, to, false)
        {
        }

        public TimeStamp(DateTime from, DateTime to, bool isLocalTime)
        {
            From = from;
            To = to;
            IsLocalTime = isLocalTime;
        }

        public override string ToString()
        {
            return From + " - " + To + (IsLocalTime ? "" : " UTC");
        }
    }
}
