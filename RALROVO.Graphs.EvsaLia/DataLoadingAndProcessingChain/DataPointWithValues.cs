/*
 * Ties a data point's Guid and template definition to its list of samples. The list starts empty;
 * DataLoader fills it, DigitalAnalogFilter builds new series from it and NormalizeFilter rescales
 * it in place.
 */
#region

using System;
using System.Collections.Generic;
using RALROVO.Graphs.EvsaLia.TemplateDataModel;

#endregion

namespace RALROVO.Graphs.EvsaLia.DataLoadingAndProcessingChain
{
    public class DataPointWithValues<T>
    {
        private Guid m_Guid;
        private DataPoint m_DataPoint;
        private IList<DataPointValue<T>> m_Values;

        public Guid Guid
        {
            get { return m_Guid; }
            private set { m_Guid = value; }
        }

        public DataPoint DataPoint
        {
            get { return m_DataPoint; }
            private set { m_DataPoint = value; }
        }

        public IList<DataPointValue<T>> Values
        {
            get { return m_Values; }
            private set { m_Values = value; }
        }

        public DataPointWithValues(Guid guid,DataPoint dataPoint)
        {
            Values = new List<DataPointValue<T>>();
            Guid = guid;
            DataPoint = dataPoint;
        }
    }
}
