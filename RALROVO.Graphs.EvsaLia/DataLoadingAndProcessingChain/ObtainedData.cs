/*
 * Carries the loaded series from stage to stage of the chain, with analog series as doubles and
 * digital series as strings. Both lists are created empty, and the filters add to them or clear
 * them.
 */
#region

using System;
using System.Collections.Generic;

#endregion

namespace RALROVO.Graphs.EvsaLia.DataLoadingAndProcessingChain
{
    public class ObtainedData
    {
        private IList<DataPointWithValues<double>> m_AnalogData;
        private IList<DataPointWithValues<string>> m_DigitalData;
        /// <summary>
        /// TimeStamps and TimeStampsDelta are not set here; they stay null and zero until a caller
        /// assigns them.
        /// </summary>
        private List<TimeStamp> m_TimeStamps;
        private TimeSpan m_TimeStampsDelta;


        public IList<DataPointWithValues<double>> AnalogData
        {
            get { return m_AnalogData; }
            private set { m_AnalogData = value; }
        }

        public IList<DataPointWithValues<string>> DigitalData
        {
            get { return m_DigitalData; }
            private set { m_DigitalData = value; }
        }

        public List<TimeStamp> TimeStamps
        {
            get { return m_TimeStamps; }
            set { m_TimeStamps = value; }
        }

        public TimeSpan TimeStampsDelta
        {
            get { return m_TimeStampsDelta; }
            set { m_TimeStampsDelta = value; }
        }

        public ObtainedData()
        {
            AnalogData = new List<DataPointWithValues<double>>();
            DigitalData = new List<DataPointWithValues<string>>();
        }
    }
}
