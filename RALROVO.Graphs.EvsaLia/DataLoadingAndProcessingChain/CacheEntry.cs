#region

using System;
using System.Collections;
using System.Collections.Generic;
using RALROVO.Graphs.JalmeDorDataProvider.Temp;

#endregion

namespace RALROVO.Graphs.EvsaLia.DataLoadingAndProcessingChain
{
    /// <summary>
    /// A loaded result kept by DataLoader for the data points it was loaded for. Its time range
    /// runs from the earliest to the latest value in the result.
    /// </summary>
    public class CacheEntry
    {
        private List<DataPointInfo> m_DataPoints;
        private ResultClass m_ResultData;
        private TimeStamp m_TimeStamp;

        public List<DataPointInfo> DataPoints
        {
            get { return m_DataPoints; }
        }

        public ResultClass ResultData
        {
            get { return m_ResultData; }
        }

        /// <summary>
        /// The time range of the values (UTC), or null when the result holds no value.
        /// </summary>
        public TimeStamp TimeStamp
        {
            get { return m_TimeStamp; }
        }

        public CacheEntry(List<DataPointInfo> dataPoints, ResultClass resultData)
        {
            m_DataPoints = dataPoints;
            m_ResultData = resultData;
            if (resultData == null)
            {
                return;
            }
            foreach (IDictionary history in resultData.Values)
            {
                foreach (DateTime time in history.Keys)
                {
                    if (m_TimeStamp == null)
                    {
                        m_TimeStamp = new TimeStamp(time, time);
                    }
                    if (time < m_TimeStamp.From)
                    {
                        m_TimeStamp.From = time;
                    }
                    if (time > m_TimeStamp.To)
                    {
                        m_TimeStamp.To = time;
                    }
                }
            }
        }

        /// <summary>
        /// True when the entry was loaded for exactly these data points, in any order.
        /// </summary>
        public bool IsCurrentEntryForProvidedDataPoints(List<DataPointInfo> dataPoints)
        {
            if (dataPoints.Count != DataPoints.Count)
            {
                return false;
            }
            HashSet<Guid> ids = new HashSet<Guid>();
            foreach (DataPointInfo dataPoint in DataPoints)
            {
                ids.Add(dataPoint.Id);
            }
            foreach (DataPointInfo dataPoint in dataPoints)
            {
                if (!ids.Contains(dataPoint.Id))
                {
                    return false;
                }
            }
            return true;
        }
    }
}
