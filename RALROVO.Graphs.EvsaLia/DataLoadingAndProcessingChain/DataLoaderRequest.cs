/*
 * Pairs a set of data points with a time range to fetch for them. RequestCache and its helpers
 * remove, split and rebuild lists of these in place, and LoadData makes one loader call per
 * remaining request.
 */
#region

using System.Collections.Generic;
using RALROVO.Graphs.JalmeDorDataProvider.Temp;

#endregion

namespace RALROVO.Graphs.EvsaLia.DataLoadingAndProcessingChain
{
    public class DataLoaderRequest
    {
        private TimeStamp m_TimeStamp;
        private List<DataPointInfo> m_DataPoints;

        public TimeStamp TimeStamp
        {
            get { return m_TimeStamp; }
            set { m_TimeStamp = value; }
        }

        public List<DataPointInfo> DataPoints
        {
            get { return m_DataPoints; }
            set { m_DataPoints = value; }
        }

        public DataLoaderRequest(List<DataPointInfo> dataPoints,TimeStamp timeStamp)
        {
            TimeStamp = timeStamp;
            DataPoints = dataPoints;
        }
    }
}
