/*
 * Carries one request for chart data: the requesting ChartWindow, the template listing the data
 * points, the time range and a time resolution. DataLoader reads Template, From and To and
 * converts the range to UTC itself.
 */
#region

using System;
using System.Collections.Generic;
using RALROVO.Graphs.EvsaLia.TemplateDataModel;

#endregion

namespace RALROVO.Graphs.EvsaLia.DataLoadingAndProcessingChain
{
    public class DataRequestedEventArgs : EventArgs
    {
        private ChartWindow m_Sender;
        private Template m_Template;
        private DateTime m_From;
        private DateTime m_To;
        private TimeResolution m_TimeResolution;
        /// <summary>
        /// Not set by the constructor, so it stays null until a caller assigns it.
        /// </summary>
        List<TimeStamp> m_TimeStamps;

        /// <summary>
        /// Sender stays settable after construction, unlike the template, range and resolution.
        /// </summary>
        public ChartWindow Sender
        {
            get { return m_Sender; }
            set { m_Sender = value; }
        }

        public Template Template
        {
            get { return m_Template; }
            private set { m_Template = value; }
        }

        public DateTime From
        {
            get { return m_From; }
            private set { m_From = value; }
        }

        public DateTime To
        {
            get { return m_To; }
            private set { m_To = value; }
        }

        public TimeResolution TimeResolution
        {
            get { return m_TimeResolution; }
            private set { m_TimeResolution = value; }
        }

        public List<TimeStamp> TimeStamps
        {
            get { return m_TimeStamps; }
            set { m_TimeStamps = value; }
        }

        public DataRequestedEventArgs(ChartWindow sender, Template template, DateTime from, DateTime to, TimeResolution timeResolution)
        {
            Sender = sender;
            Template = template;
            From = from;
            To = to;
            TimeResolution = timeResolution;
        }
    }
}
